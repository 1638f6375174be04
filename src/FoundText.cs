/*
 * A match of a text search on a Document (see Text), the flags that tune the search and the
 * actions that Text.Process runs on a match.
 */
using System;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.Objects
{
    /// <summary>
    /// Flags of a text search.
    /// </summary>
    [Flags]
    public enum FindTextFlags
    {
        RC_OPT_NONE = 0,
        /// <summary>Letters must match in case.</summary>
        RC_OPT_MATCH_CASE = 1,
        /// <summary>The match must not start or end inside a word.</summary>
        RC_OPT_WHOLE_WORD = 2,
        /// <summary>Fill FoundText.Envelope with the match and up to envlength characters around it.</summary>
        RC_OPT_TEXT_ENV = 4,
    }

    /// <summary>
    /// Actions that Text.Process sets on (or clears from) the letters of a match.
    /// </summary>
    public enum FindTextAction
    {
        /// <summary>Queue the match for Text.Redact().</summary>
        REDACT = 0,
        HIGHLIGHT = 1,
        UNDERLINE = 2,
        STRIKEOUT = 3,
    }

    /// <summary>
    /// A match of a text search: where it is in the document and the text it covers.
    /// </summary>
    public class FoundText
    {
        internal FoundText(int pageindex, int position, string text, RECT rect, string envelope)
        {
            PageIndex = pageindex;
            Position = position;
            Text = text;
            Rect = rect;
            Envelope = envelope;
        }

        /// <summary>0-based index of the page of the match.</summary>
        public int PageIndex { get; private set; }

        /// <summary>Offset of the match in the page's text.</summary>
        public int Position { get; private set; }

        /// <summary>The matched text.</summary>
        public string Text { get; private set; }

        /// <summary>Number of characters matched.</summary>
        public int Length
        {
            get { return Text.Length; }
        }

        /// <summary>Bounding rectangle of the matched letters on the page.</summary>
        public RECT Rect { get; private set; }

        /// <summary>The match with its surrounding text, or null without RC_OPT_TEXT_ENV.</summary>
        public string Envelope { get; private set; }
    }
}
