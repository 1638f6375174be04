/*
 * Zones of a page and their parts passed to and from the engine: the zone record, data of a
 * located zone, table cells and frames, comb cells, ruling lines, and the anchor zone settings.
 */
using System.Runtime.InteropServices;

namespace Normenex.OmniPage.CSDK.ArgTypes
{
    /// <summary>A zone of a page.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ZONE
    {
        /// <summary>Bounding rectangle of the zone.</summary>
        public RECT rectBound;
    }

    /// <summary>Data of a located (OCR) zone.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ZONEDATA
    {
        /// <summary>Bounding rectangle of the zone.</summary>
        public RECT rect;
        /// <summary>Number of rectangles of the zone's layout.</summary>
        public int nRects;
        /// <summary>Number of table cells of the zone (0 when it holds no table).</summary>
        public int nCells;
        /// <summary>Number of the page's letters that lie in the zone.</summary>
        public int nLetters;
    }

    /// <summary>A table cell or a frame.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CELL_INFO
    {
        public RECT rect;
        /// <summary>Background color of the cell as 0x00RRGGBB.</summary>
        public uint cellcolor;
        /// <summary>Width of the cell's border lines.</summary>
        public int linewidth;
        public RLSTYLE linestyle;
        /// <summary>Color of the cell's border lines as 0x00RRGGBB.</summary>
        public int linecolor;
    }

    /// <summary>A cell of a comb field.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COMB_CELL_INFO
    {
        public RECT rect;
    }

    /// <summary>Height of a comb's splitters relative to the estimated cell height.</summary>
    public enum COMB_SPLITTER_HEIGHT
    {
        COMB_SPLITTER_FULL = 0,
        COMB_SPLITTER_HALF = 1,
        COMB_SPLITTER_THIRD = 2,
    }

    /// <summary>A ruling line of the page.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RLINE
    {
        public POINT start;
        public POINT end;
        public int width;
        public RLSTYLE style;
        /// <summary>Color of the line as 0x00RRGGBB.</summary>
        public int color;
    }

    /// <summary>Style of a ruling line.</summary>
    public enum RLSTYLE
    {
        RLSTYLE_NONE = 0,
        RLSTYLE_SOLID = 1,
        RLSTYLE_DASHED = 2,
        RLSTYLE_DOTTED = 3,
        RLSTYLE_DOUBLE = 4,
    }

    /// <summary>Border of a table cell.</summary>
    public enum BORDERINDEX
    {
        BORDER_NONE = -1,
        BORDER_LEFT = 0,
        BORDER_TOP = 1,
        BORDER_RIGHT = 2,
        BORDER_BOTTOM = 3,
    }

    /// <summary>What an anchor zone matches; a zone with ANCHORCONTENT_NONE is an input zone.</summary>
    public enum ANCHORCONTENT
    {
        PM_ANCHORCONTENT_UNDEFINED = -1,
        ANCHORCONTENT_NONE = 0,
        ANCHORCONTENT_TEXT = 1,
        ANCHORCONTENT_DIGITS = 2,
        ANCHORCONTENT_REGEXP = 3,
    }

    /// <summary>What is done when an anchor zone matches.</summary>
    public enum ANCHORTYPE
    {
        ANCHORTYPE_UNDEFINED = -1,
        ANCHORTYPE_NONE = 0,
        /// <summary>The anchor must match for the page to be processed.</summary>
        ANCHORTYPE_FIXED = 1,
        /// <summary>A new document starts whenever the matched number changes.</summary>
        ANCHORTYPE_FREQUENCY = 2,
    }

    /// <summary>State flags of an anchor zone (bits).</summary>
    public enum ANCHORFLAG
    {
        ANCHORFLAG_REQUIRED = 1,
        ANCHORFLAG_IGNORECASE = 2,
        ANCHORFLAG_FOUND = 4,
    }

    /// <summary>Point of an anchor zone's rectangle that its drift is measured from.</summary>
    public enum ANCHOR_REF_POINT
    {
        ANCHOR_REF_POINT_NULL = 0,
        ANCHOR_REF_POINT_TOPLEFT = 1,
        ANCHOR_REF_POINT_TOPRIGHT = 2,
        ANCHOR_REF_POINT_BOTTOMLEFT = 3,
        ANCHOR_REF_POINT_BOTTOMRIGHT = 4,
        ANCHOR_REF_POINT_CENTER = 5,
    }

    /// <summary>How the reference anchors of a zone must match.</summary>
    public enum REF_ANCHOR_MODE
    {
        REF_ANCHOR_ALL = 0,
        REF_ANCHOR_ANY = 1,
    }
}
