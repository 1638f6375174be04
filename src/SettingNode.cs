/*
 * Base of SettingCollection: holds the handle of the engine settings collection that its calls
 * pass. A new node holds 0, the engine's default collection.
 */
namespace Normenex.OmniPage.CSDK.Objects
{
    public class SettingNode
    {
        /// <summary>
        /// Handle of the engine settings collection.
        /// </summary>
        internal int settingID;
    }
}
