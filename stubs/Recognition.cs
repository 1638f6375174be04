/*
 * Stand-in of the native OCR engine's C API (no OCR, no scanner hardware). It keeps its state in
 * memory and in the files it is given. This part holds recognition: a page gets its letters from
 * kRecSetLetters, and recognition keeps them; zone text, cell text and DTXT output read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    internal partial class StubPage
    {
        /// <summary>The page's letters, in reading order (never null).</summary>
        internal LETTER[] Letters = new LETTER[0];
        internal bool Recognized;

        /// <summary>Font faces that LETTER.fontFace indexes.</summary>
        internal static readonly string[] FontFaces = { "Times New Roman", "Arial", "Courier New" };

        partial void CloneTextParts(StubPage copy)
        {
            copy.Letters = (LETTER[])Letters.Clone();
        }

        /// <summary>The letters as text: words separated by spaces, lines by \n.</summary>
        internal string Text()
        {
            return Text(null, Letters);
        }

        /// <summary>
        /// The given letters as text; map (if given) receives for each character the index of its
        /// letter, or -1 for the blanks and line breaks between letters.
        /// </summary>
        internal static string Text(List<int> map, LETTER[] letters)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < letters.Length; i++)
            {
                sb.Append(letters[i].code);
                map?.Add(i);
                if (i == letters.Length - 1)
                    break;
                bool newline = letters[i].lineEnd != 0 || letters[i].zone != letters[i + 1].zone;
                int n = newline ? 1 : letters[i].spaces;
                sb.Append(newline ? '\n' : ' ', n);
                for (int k = 0; k < n; k++)
                    map?.Add(-1);
            }
            return sb.ToString();
        }

        /// <summary>Counts of the page's letters.</summary>
        internal STATISTIC Statistic()
        {
            STATISTIC s = new STATISTIC { nPages = 1, nLetters = Letters.Length };
            string text = Text();
            s.nWords = text.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
            s.nLines = text.Split('\n').Count(l => l.Trim().Length > 0);
            s.nZones = Letters.Select(l => l.zone).Distinct().Count();
            s.nSuspicious = Letters.Count(l => l.err >= 50);
            return s;
        }

        /// <summary>Whether a letter's center lies in a rectangle.</summary>
        internal static bool Inside(LETTER l, RECT r)
        {
            int x = l.left + l.width / 2, y = l.top + l.height / 2;
            return x >= r.left && x <= r.right && y >= r.top && y <= r.bottom;
        }

        /// <summary>
        /// The letters of OCR zone index: those whose center lies in the zone, or, for an index past
        /// the zone list, those with that zone index. Null when there is no such zone.
        /// </summary>
        internal LETTER[] ZoneLetters(int index)
        {
            if (OcrZoneList != null && index >= 0 && index < OcrZoneList.Count)
                return Letters.Where(l => Inside(l, OcrZoneList[index].rectBound)).ToArray();
            LETTER[] found = Letters.Where(l => l.zone == index).ToArray();
            return found.Length == 0 ? null : found;
        }
    }

    public static partial class RecAPI
    {
        public static RECERR kRecSetLetters(LETTERSTRENGTH towhere, IntPtr hPage, IMAGEINDEX iiImg, LETTER[] letters)
        {
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            if (letters == null || page.Image(iiImg) == null)
                return Fail(RECERR.ERR_PARAMETER, "no letters or no image " + iiImg);
            page.Letters = towhere == LETTERSTRENGTH.LETTERS_STRONG ? (LETTER[])letters.Clone() : page.Letters.Concat(letters).ToArray();
            return Ok();
        }

        public static RECERR kRecGetLetters(IntPtr hPage, IMAGEINDEX iiImg, out LETTER[] letters)
        {
            letters = null;
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            if (page.Image(iiImg) == null)
                return Fail(RECERR.ERR_PARAMETER, "page has no image " + iiImg);
            letters = (LETTER[])page.Letters.Clone();
            return Ok();
        }

        public static RECERR kRecGetLetterPalette(IntPtr hPage, out uint[] palette)
        {
            palette = null;
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            palette = page.Letters.Select(l => l.color).Distinct().ToArray();
            return Ok();
        }

        /// <summary>
        /// Recognition without OCR: keeps the page's letters, makes an OCR zone for each zone index
        /// of the letters when the page has no OCR zones, marks the page recognized and adds its
        /// counts to the collection's statistics.
        /// </summary>
        public static RECERR kRecRecognize(int sid, IntPtr hPage)
        {
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            RECERR rc = Progress(sid, 0);
            if (rc < 0)
                return rc;
            if (page.OcrZoneList == null)
                page.OcrZoneList = new List<ZONE>();
            if (page.OcrZoneList.Count == 0)
            {
                foreach (IGrouping<int, LETTER> g in page.Letters.GroupBy(l => l.zone).OrderBy(g => g.Key))
                {
                    ZONE z = new ZONE();
                    z.rectBound = new RECT(g.Min(l => l.left), g.Min(l => l.top), g.Max(l => l.left + l.width), g.Max(l => l.top + l.height));
                    page.OcrZoneList.Add(z);
                }
            }
            page.Recognized = true;
            STATISTIC total = GetSetting(sid, "Statistics", default(STATISTIC)), s = page.Statistic();
            total.nPages += s.nPages;
            total.nZones += s.nZones;
            total.nLines += s.nLines;
            total.nWords += s.nWords;
            total.nLetters += s.nLetters;
            total.nSuspicious += s.nSuspicious;
            SetSetting(sid, "Statistics", total);
            rc = Progress(sid, 100);
            return rc < 0 ? rc : Ok();
        }

        /// <summary>Recognizes the page and writes it (size and letters) to a one-page document file.</summary>
        public static RECERR kRecRecognize(int sid, IntPtr hPage, string filename)
        {
            RECERR rc = kRecRecognize(sid, hPage);
            if (rc < 0)
                return rc;
            StubDoc doc = new StubDoc { File = filename, Mode = DOCOPENMODE.IMAGETEXT };
            doc.Pages.Add(StubPage.Of(hPage).Clone());
            return doc.Write(filename) ? Ok() : NoFile(filename);
        }

        public static RECERR kRecFreeRecognitionData(IntPtr hPage)
        {
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            page.Letters = new LETTER[0];
            page.Recognized = false;
            page.OcrZoneList?.Clear();
            return Ok();
        }

        public static RECERR kRecGetOCRZoneText(int sid, IntPtr hPage, int zone, out string text)
        {
            text = null;
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            LETTER[] letters = page.ZoneLetters(zone);
            if (letters == null)
                return Fail(RECERR.ERR_PARAMETER, "no OCR zone " + zone);
            text = StubPage.Text(null, letters);
            return Ok();
        }

        public static RECERR kRecGetOCRTableCellText(int sid, IntPtr hPage, int zone, int cell, out string text)
        {
            text = null;
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            LETTER[] letters = page.ZoneLetters(zone);
            if (letters == null)
                return Fail(RECERR.ERR_PARAMETER, "no OCR zone " + zone);
            if (cell < 0 || cell > 0 && !letters.Any(l => l.cell >= cell))
                return Fail(RECERR.ERR_PARAMETER, "no cell " + cell + " in zone " + zone);
            text = StubPage.Text(null, letters.Where(l => l.cell == cell).ToArray());
            return Ok();
        }

        /// <summary>Marks each language of the page's letters as enabled in langs.</summary>
        public static RECERR kRecGetPageLanguages(IntPtr hPage, LANG_ENA[] langs)
        {
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            if (langs == null)
                return Fail(RECERR.ERR_PARAMETER, "no language array");
            Array.Clear(langs, 0, langs.Length);
            foreach (LETTER l in page.Letters)
            {
                if ((int)l.lang >= 0 && (int)l.lang < langs.Length)
                    langs[(int)l.lang] = (LANG_ENA)1;
            }
            return Ok();
        }

        /// <summary>The font faces the page's letters use, each ended by a zero.</summary>
        public static RECERR kRecGetFontFaceStr(IntPtr hPage, out char[] fontface)
        {
            fontface = null;
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            fontface = string.Concat(page.Letters.Select(l => StubPage.FontFaces[l.fontFace % StubPage.FontFaces.Length]).Distinct().Select(f => f + "\0")).ToCharArray();
            return Ok();
        }

        /// <summary>The choices of each letter: without OCR a letter's only choice is itself.</summary>
        public static RECERR kRecGetChoiceStr(IntPtr hPage, out char[] choice)
        {
            choice = null;
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            choice = page.Letters.Select(l => l.code).ToArray();
            return Ok();
        }

        /// <summary>The words holding a suspicious letter, each ended by a zero.</summary>
        public static RECERR kRecGetSuggestionStr(IntPtr hPage, out char[] suggestion)
        {
            suggestion = null;
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            List<int> map = new List<int>();
            string text = StubPage.Text(map, page.Letters);
            StringBuilder sb = new StringBuilder();
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i < text.Length && map[i] >= 0 && text[i] != ' ')
                    continue;
                if (Enumerable.Range(start, i - start).Any(k => page.Letters[map[k]].err >= 50))
                    sb.Append(text, start, i - start).Append('\0');
                start = i + 1;
            }
            suggestion = sb.ToString().ToCharArray();
            return Ok();
        }

        public static RECERR kRecConvert2DTXT(int sid, IntPtr hPage, string filename)
        {
            return kRecConvert2DTXTEx(sid, hPage, IMAGEINDEX.IMAGE, filename);
        }

        /// <summary>Writes the page text in the collection's DTXTFormat: plain text, or HTML/XML.</summary>
        public static RECERR kRecConvert2DTXTEx(int sid, IntPtr hPage, IMAGEINDEX iiImg, string filename)
        {
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            if (page.Image(iiImg) == null)
                return Fail(RECERR.ERR_PARAMETER, "page has no image " + iiImg);
            object format = GetSetting<object>(sid, "DTXTFormat", null);
            string name = format == null ? "" : format.ToString().ToUpperInvariant();
            string kind = name.Contains("XML") ? "xml" : name == "" || name == "0" || name.Contains("DEFAULT") || name.Contains("TEXT") ? "" : "html";
            return WriteText(filename, kind, new[] { page }, iiImg);
        }

        /// <summary>Writes the pages' texts as plain text (pages split by form feeds), HTML or XML.</summary>
        internal static RECERR WriteText(string filename, string kind, IList<StubPage> pages, IMAGEINDEX iiImg)
        {
            StringBuilder sb = new StringBuilder();
            if (kind == "html")
                sb.Append("<html><body>\n");
            else if (kind == "xml")
                sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<document>\n");
            for (int i = 0; i < pages.Count; i++)
            {
                string t = kind == "" ? pages[i].Text() : System.Security.SecurityElement.Escape(pages[i].Text());
                System.Drawing.Bitmap bmp = pages[i].Image(iiImg);
                string size = bmp == null ? "" : bmp.Width + "x" + bmp.Height;
                if (kind == "html")
                    sb.Append("<div class=\"page\" title=\"" + size + "\"><pre>" + t + "</pre></div>\n");
                else if (kind == "xml")
                    sb.Append("<page size=\"" + size + "\">" + t + "</page>\n");
                else
                    sb.Append(i > 0 ? "\f" : "").Append(t);
            }
            sb.Append(kind == "html" ? "</body></html>\n" : kind == "xml" ? "</document>\n" : "");
            try
            {
                File.WriteAllText(filename, sb.ToString(), new UTF8Encoding(false));
            }
            catch (Exception e)
            {
                return Fail(RECERR.ERR_FILE, "cannot write " + filename + ": " + e.Message);
            }
            return Ok();
        }

        /// <summary>
        /// Puts the page (image at iiImg and letters) at position fromPage of the document file
        /// filename, which is created when missing; an existing page there is replaced.
        /// </summary>
        public static RECERR kRecMakePagesSearchable(int sid, string filename, int fromPage, IntPtr hPage, IMAGEINDEX iiImg)
        {
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            if (page.Image(iiImg) == null)
                return Fail(RECERR.ERR_PARAMETER, "page has no image " + iiImg);
            StubDoc doc = File.Exists(filename) ? StubDoc.Read(filename) : new StubDoc { File = filename, Mode = DOCOPENMODE.IMAGETEXT };
            if (doc == null)
                return Fail(RECERR.ERR_FILE, "not a document file: " + filename);
            if (fromPage < 0 || fromPage > doc.Pages.Count)
                return Fail(RECERR.ERR_PARAMETER, "page " + fromPage + " out of range");
            StubPage copy = page.Clone();
            copy.Original = copy.Image(iiImg);
            copy.Current = copy.Image(iiImg);
            if (fromPage < doc.Pages.Count)
                doc.Pages[fromPage] = copy;
            else
                doc.Pages.Add(copy);
            return doc.Write(filename) ? Ok() : Fail(RECERR.ERR_FILE, "cannot write " + filename);
        }
    }
}
