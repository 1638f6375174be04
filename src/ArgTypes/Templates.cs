/*
 * Argument types of the user dictionary calls.
 */
namespace Normenex.OmniPage.CSDK.ArgTypes
{
    /// <summary>How kRecSaveUD writes a user dictionary: one item per line with its attribute.</summary>
    public enum UDSAVESTYLE
    {
        /// <summary>Items in the order they were added.</summary>
        UDSAVE_TEXT = 0,
        /// <summary>Items sorted by their text.</summary>
        UDSAVE_SORTED = 1,
    }
}
