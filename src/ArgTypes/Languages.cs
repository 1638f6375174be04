/*
 * Languages, barcode types and code page types passed to and from the engine, with the
 * enable tables that the engine fills: a LANG_ENA or BAR_ENA slot at a type's integer value
 * is TRUE when that type is on.
 */
using System.Runtime.InteropServices;

namespace Normenex.OmniPage.CSDK.ArgTypes
{
    /// <summary>Recognition languages.</summary>
    public enum LANGUAGES
    {
        LANG_ENG = 0,
        LANG_GER,
        LANG_FRE,
        LANG_DUT,
        LANG_NOR,
        LANG_SWE,
        LANG_FIN,
        LANG_DAN,
        LANG_ICE,
        LANG_POR,
        LANG_SPA,
        LANG_CAT,
        LANG_GAL,
        LANG_ITA,
        LANG_MAL,
        LANG_GRE,
        LANG_POL,
        LANG_CZH,
        LANG_SLK,
        LANG_HUN,
        LANG_SLN,
        LANG_CRO,
        LANG_ROM,
        LANG_ALB,
        LANG_TUR,
        LANG_EST,
        LANG_LAT,
        LANG_LIT,
        LANG_RUS,
        LANG_UKR,
        LANG_BUL,
    }

    /// <summary>A slot of a language enable table.</summary>
    public enum LANG_ENA
    {
        FALSE = 0,
        TRUE = 1,
    }

    /// <summary>A slot of a barcode type enable table.</summary>
    public enum BAR_ENA
    {
        FALSE = 0,
        TRUE = 1,
    }

    /// <summary>Barcode types.</summary>
    public enum BAR_TYPE
    {
        BAR_UNKNOWN = 0,
        BAR_EAN,
        BAR_UPC_A,
        BAR_UPC_E,
        BAR_CODE39,
        BAR_CODE93,
        BAR_CODE128,
        BAR_ITF,
        BAR_CODABAR,
        BAR_PDF417,
        BAR_QR,
        BAR_DATAMATRIX,
    }

    /// <summary>Properties of a barcode type.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BAR_INFO
    {
        /// <summary>True for two-dimensional barcodes.</summary>
        public bool TwoDimensional;
        /// <summary>True when the barcode holds a check digit.</summary>
        public bool Checksum;
    }

    /// <summary>Kinds of output code pages.</summary>
    public enum OUTCODEPAGETYPE
    {
        CODEPAGE_ANSI = 0,
        CODEPAGE_UNICODE,
        CODEPAGE_DOS,
        CODEPAGE_MAC,
    }
}
