/*
 * Base of SettingCollection: holds the handle of the engine settings collection that its calls
 * pass. A new node holds 0, the engine's default collection. Indexing a node by name gives the
 * node of that named setting in the same collection; a dotted name reaches a nested setting.
 */
using System.Security;
using Normenex.OmniPage.CSDK.CAPI;

namespace Normenex.OmniPage.CSDK.Objects
{
    public class SettingNode
    {
        /// <summary>
        /// Handle of the engine settings collection.
        /// </summary>
        internal int settingID;

        /// <summary>
        /// Full dotted name of the setting, or null for the collection itself.
        /// </summary>
        internal string name;

        /// <summary>
        /// The node of a named setting below this one.
        /// </summary>
        public SettingNode this[string name]
        {
            get { return new SettingNode { settingID = settingID, name = this.name == null ? name : this.name + "." + name }; }
        }

        /// <summary>
        /// Value of the setting as a bool.
        /// </summary>
        public bool BoolValue
        {
            [SecuritySafeCritical]
            get { int value; CSDKException.Check(RecAPI.kRecSettingGetInt(settingID, name, out value), true); return value != 0; }
            [SecuritySafeCritical]
            set { CSDKException.Check(RecAPI.kRecSettingSetInt(settingID, name, value ? 1 : 0), true); }
        }
    }
}
