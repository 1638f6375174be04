/*
 * Recognition results passed to and from the engine: the letters of a page, how letters given to
 * a page combine with the ones it has, the statistics of recognized text, and the kind of document
 * a new document file holds.
 */
using System.Runtime.InteropServices;

namespace Normenex.OmniPage.CSDK.ArgTypes
{
    /// <summary>
    /// One recognized character with its place on the page. The text of a page is rebuilt from its
    /// letters in order: spaces follow a letter as counted by spaces, and lineEnd closes a line.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LETTER
    {
        public int left;
        public int top;
        public int width;
        public int height;
        /// <summary>Index of the OCR zone the letter belongs to.</summary>
        public int zone;
        /// <summary>Index of the table cell in its zone (0 outside tables).</summary>
        public int cell;
        /// <summary>The character.</summary>
        public char code;
        /// <summary>Number of blanks following the letter.</summary>
        public byte spaces;
        /// <summary>Non-zero when the letter is the last of its line.</summary>
        public byte lineEnd;
        /// <summary>Uncertainty, 0 (sure) to 100; 50 and more marks the letter suspicious.</summary>
        public byte err;
        /// <summary>Index of the font face (see the page's font face string).</summary>
        public byte fontFace;
        /// <summary>Bits (1 &lt;&lt; FindTextAction) of the text actions applied to the letter.</summary>
        public int makeup;
        /// <summary>Color of the letter as 0x00RRGGBB.</summary>
        public uint color;
        /// <summary>Language of the word the letter is in.</summary>
        public LANGUAGES lang;
    }

    /// <summary>How letters given to a page combine with the letters it already has.</summary>
    public enum LETTERSTRENGTH
    {
        /// <summary>The letters are added after the page's letters.</summary>
        LETTERS_WEAK = 0,
        /// <summary>The letters replace the page's letters.</summary>
        LETTERS_STRONG = 1,
    }

    /// <summary>Counts of recognized text.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STATISTIC
    {
        public int nPages;
        public int nZones;
        public int nLines;
        public int nWords;
        public int nLetters;
        /// <summary>Letters whose err is 50 or more.</summary>
        public int nSuspicious;
    }

    /// <summary>Kind of document a new document file holds.</summary>
    public enum DOCOPENMODE
    {
        /// <summary>Images only: the pages' letters are not kept.</summary>
        IMAGECONTAINER = 0,
        /// <summary>Images and text.</summary>
        IMAGETEXT = 1,
        /// <summary>Images and text with attributes.</summary>
        IMAGETEXTSUIT = 2,
    }
}
