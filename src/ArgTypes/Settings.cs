/*
 * Values of the settings that SettingCollection reads and writes, the structs its calls pass, and
 * the callback types through which the engine reports page processing and progress.
 */
using System.Runtime.InteropServices;

namespace Normenex.OmniPage.CSDK.ArgTypes
{
    /// <summary>Character filter of recognition.</summary>
    public enum CHR_FILTER
    {
        DEFAULT_FILTER = 0,
    }

    /// <summary>Trade-off between size and quality of compressed output.</summary>
    public enum COMPRESSION_TRADEOFF
    {
        AUTO = 0,
    }

    /// <summary>Output format of DTXT conversion.</summary>
    public enum DTXTOUTPUTFORMATS
    {
        DTXTOUTPUT_DEFAULT = 0,
    }

    /// <summary>Page decomposition method.</summary>
    public enum IMG_DECOMP
    {
        DECOMP_AUTO = 0,
    }

    /// <summary>Deskew mode of image loading.</summary>
    public enum IMG_DESKEW
    {
        DESKEW_NONE = 0,
    }

    /// <summary>Inversion mode of image loading.</summary>
    public enum IMG_INVERT
    {
        INVERT_NONE = 0,
    }

    /// <summary>Flags of JPEG coding.</summary>
    public enum JPG_CODING_FLAGS
    {
        JPG_BASELINE = 0,
    }

    /// <summary>Frame kind of OMR zones.</summary>
    public enum OMR_FRAME
    {
    }

    /// <summary>Sensitivity of OMR recognition.</summary>
    public enum OMR_SENSE
    {
    }

    /// <summary>Page layout description used by decomposition.</summary>
    public enum PAGEDESCRIPTION
    {
        RECDESC_DEFAULT = 0,
    }

    /// <summary>Recognition module.</summary>
    public enum RECOGNITIONMODULE
    {
        UNIVERSAL_OMNIFONT = 0,
    }

    /// <summary>Which colours output keeps.</summary>
    public enum RETAINCOLOR
    {
        COLOR_RETAIN_NONE = 0,
    }

    /// <summary>Trade-off between speed and accuracy of recognition.</summary>
    public enum RMTRADEOFF
    {
        RM_NORMAL = 0,
    }

    /// <summary>Style of handprint zones.</summary>
    public enum HNR_STYLE
    {
        RECHNR_ANNOTATION = 0,
    }

    /// <summary>Box data of handprint recognition.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HNR_BOXDATA
    {
    }

    /// <summary>A progress report of the engine.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PROGRESSMONITOR
    {
        /// <summary>Share of the work done, 0 to 100.</summary>
        public int percent;
    }

    /// <summary>An image file that page processing could not process.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RPPERROR
    {
        public string fileName;
        public RECERR error;
    }

    /// <summary>Called for each page processed: bMore tells whether more pages follow; the
    /// result tells whether to go on, and fileName may name a further image file.</summary>
    public abstract class ONETOUCH_CB
    {
        public abstract bool CallBack(bool bMore, out string fileName);
    }

    /// <summary>Called while the engine works; another result than REC_OK stops it.</summary>
    public abstract class PROGMON_CB
    {
        public abstract RECERR CallBack(PROGRESSMONITOR monitor);
    }
}
