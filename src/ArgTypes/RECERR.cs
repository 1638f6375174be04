/*
 * Result codes of the engine's calls. Success is 0 and failures are negative, as
 * CSDKException.Check reads them; warnings are positive.
 */
namespace Normenex.OmniPage.CSDK.ArgTypes
{
    public enum RECERR
    {
        OK = 0,
        REC_OK = 0,
        kRecERR_NoErr = 0,
        /// <summary>Warning: a text search found no further hit.</summary>
        RCWRN_FINDTEXT_EOF = 1,
        /// <summary>A handle that the engine does not know, or that is closed.</summary>
        ERR_INVALID_HANDLE = -1,
        /// <summary>A file that is missing or cannot be read.</summary>
        ERR_FILE = -2,
        /// <summary>An argument out of range.</summary>
        ERR_PARAMETER = -3,
        /// <summary>An item that the engine does not hold.</summary>
        ERR_NOT_FOUND = -4,
        /// <summary>A call made before the engine was started.</summary>
        ERR_NOT_INITIALIZED = -5,
    }

    /// <summary>Kind of a result code.</summary>
    public enum RETCODEINFO
    {
        RCI_OK = 0,
        RCI_WARNING = 1,
        RCI_ERROR = 2,
    }
}
