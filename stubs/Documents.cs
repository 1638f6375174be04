/*
 * Stand-in of the native OCR engine's C API (no OCR, no scanner hardware). It keeps its state in
 * memory and in the files it is given. This part holds the document layer: documents of page
 * copies kept in memory and in their file (a plain text format: images as PNG, then letters),
 * conversion to an output file, extraction templates, text search and redaction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.Objects;

namespace Normenex.OmniPage.CSDK.CAPI
{
    /// <summary>A document: its file, kind, pages, template and queued redactions.</summary>
    internal class StubDoc
    {
        internal string File;
        internal DOCOPENMODE Mode;
        internal List<StubPage> Pages = new List<StubPage>();
        internal string Template;
        /// <summary>Letters queued for redaction: page and letter index.</summary>
        internal List<KeyValuePair<StubPage, int>> Marks = new List<KeyValuePair<StubPage, int>>();

        /// <summary>
        /// Documents are written as plain text with base64 PNG images. The real engine's document
        /// file is its own binary format, so Read gives null, and RecOpenDoc gives ERR_FILE, for
        /// any file without the STUBDOC and TEMPLATE header lines.
        /// </summary>
        internal bool Write(string filename)
        {
            StringBuilder sb = new StringBuilder("STUBDOC " + (int)Mode + "\n");
            sb.Append("TEMPLATE " + (Template == null ? "-" : Convert.ToBase64String(Encoding.UTF8.GetBytes(Template))) + "\n");
            foreach (StubPage p in Pages)
            {
                sb.Append("PAGE\nORIG " + Png(p.Original) + "\nCUR " + Png(p.Current) + "\n");
                if (Mode != DOCOPENMODE.IMAGECONTAINER)
                {
                    foreach (LETTER l in p.Letters)
                        sb.Append(string.Join(" ", "L", l.left, l.top, l.width, l.height, l.zone, l.cell, (int)l.code, l.spaces, l.lineEnd, l.err, l.fontFace, l.makeup, l.color, (int)l.lang) + "\n");
                }
            }
            try
            {
                System.IO.File.WriteAllText(filename, sb.ToString());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Reads a document file, or gives null when it is not one.</summary>
        internal static StubDoc Read(string filename)
        {
            try
            {
                string[] lines = System.IO.File.ReadAllLines(filename);
                if (lines.Length < 2 || !lines[0].StartsWith("STUBDOC ") || !lines[1].StartsWith("TEMPLATE "))
                    return null;
                StubDoc doc = new StubDoc { File = filename, Mode = (DOCOPENMODE)int.Parse(lines[0].Substring(8)) };
                string t = lines[1].Substring(9);
                doc.Template = t == "-" ? null : Encoding.UTF8.GetString(Convert.FromBase64String(t));
                StubPage page = null;
                List<LETTER> letters = new List<LETTER>();
                foreach (string line in lines.Skip(2).Concat(new[] { "PAGE" }))
                {
                    if (line == "PAGE")
                    {
                        if (page != null)
                        {
                            page.Letters = letters.ToArray();
                            doc.Pages.Add(page);
                        }
                        page = new StubPage { UserZoneList = new List<ZONE>(), OcrZoneList = new List<ZONE>() };
                        letters.Clear();
                    }
                    else if (line.StartsWith("ORIG "))
                        page.Original = Bmp(line.Substring(5));
                    else if (line.StartsWith("CUR "))
                        page.Current = Bmp(line.Substring(4));
                    else
                    {
                        long[] v = line.Substring(2).Split(' ').Select(s => long.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                        letters.Add(new LETTER { left = (int)v[0], top = (int)v[1], width = (int)v[2], height = (int)v[3], zone = (int)v[4], cell = (int)v[5], code = (char)v[6], spaces = (byte)v[7], lineEnd = (byte)v[8], err = (byte)v[9], fontFace = (byte)v[10], makeup = (int)v[11], color = (uint)v[12], lang = (LANGUAGES)v[13] });
                    }
                }
                return doc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        static string Png(Bitmap bmp)
        {
            if (bmp == null)
                return "-";
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        static Bitmap Bmp(string s)
        {
            // The stream stays open: the bitmap reads from it for its lifetime.
            return s == "-" ? null : new Bitmap(new MemoryStream(Convert.FromBase64String(s)));
        }

        /// <summary>The copy of a page that a document keeps; an image container drops the letters.</summary>
        internal StubPage Copy(StubPage page)
        {
            StubPage copy = page.Clone();
            if (Mode == DOCOPENMODE.IMAGECONTAINER)
                copy.Letters = new LETTER[0];
            return copy;
        }

        /// <summary>The letter indices that a match covers.</summary>
        internal static List<int> Covered(StubPage page, FoundText ft)
        {
            List<int> map = new List<int>();
            StubPage.Text(map, page.Letters);
            return map.Skip(ft.Position).Take(ft.Length).Where(i => i >= 0).ToList();
        }
    }

    /// <summary>A find session: its document handle and the matches still to give.</summary>
    internal class StubFind
    {
        internal IntPtr Doc;
        internal Queue<FoundText> Hits;
    }

    public static partial class RecAPIPlus
    {
        static StubDoc Doc(IntPtr hDoc)
        {
            return RecAPI.Get<StubDoc>(hDoc);
        }

        static RECERR BadIndex(int index)
        {
            return RecAPI.Fail(RECERR.ERR_PARAMETER, "page index " + index + " out of range");
        }

        public static RECERR RecCreateDoc(int sid, string filename, ref IntPtr hDoc, DOCOPENMODE mode)
        {
            if (RecAPI.Settings(sid) == null)
                return RecAPI.Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            StubDoc doc = new StubDoc { File = filename, Mode = mode };
            if (filename == null || !doc.Write(filename))
                return RecAPI.Fail(RECERR.ERR_FILE, "cannot create " + filename);
            hDoc = RecAPI.NewHandle(doc);
            return RecAPI.Ok();
        }

        public static RECERR RecOpenDoc(int sid, string filename, ref IntPtr hDoc)
        {
            if (filename == null || !File.Exists(filename))
                return RecAPI.NoFile(filename);
            StubDoc doc = StubDoc.Read(filename);
            if (doc == null)
                return RecAPI.Fail(RECERR.ERR_FILE, "not a document file: " + filename);
            foreach (StubPage p in doc.Pages)
                p.SettingID = sid;
            hDoc = RecAPI.NewHandle(doc);
            return RecAPI.Ok();
        }

        public static RECERR RecSaveDoc(int sid, IntPtr hDoc, string filename)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            return filename != null && doc.Write(filename) ? RecAPI.Ok() : RecAPI.Fail(RECERR.ERR_FILE, "cannot write " + filename);
        }

        /// <summary>Writes the document to its file and closes the handle.</summary>
        public static RECERR RecCloseDoc(int sid, IntPtr hDoc)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            RecAPI.Drop(hDoc);
            return doc.Write(doc.File) ? RecAPI.Ok() : RecAPI.Fail(RECERR.ERR_FILE, "cannot write " + doc.File);
        }

        public static RECERR RecDeleteDoc(string filename)
        {
            if (filename == null || !File.Exists(filename))
                return RecAPI.NoFile(filename);
            File.Delete(filename);
            return RecAPI.Ok();
        }

        public static RECERR RecGetPageCount(int sid, IntPtr hDoc, ref int count)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            count = doc.Pages.Count;
            return RecAPI.Ok();
        }

        /// <summary>Inserts a copy of the page (index -1: at the end); frees the page handle when
        /// the collection's APIPlus.FreehPageAfterInsert is true.</summary>
        public static RECERR RecInsertPage(int sid, IntPtr hDoc, IntPtr hPage, int index)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return RecAPI.BadHandle(hPage);
            if (index < -1 || index > doc.Pages.Count)
                return BadIndex(index);
            doc.Pages.Insert(index == -1 ? doc.Pages.Count : index, doc.Copy(page));
            if (RecAPI.GetSetting(sid, "APIPlus.FreehPageAfterInsert", 0) != 0)
                RecAPI.Drop(hPage);
            return RecAPI.Ok();
        }

        /// <summary>Replaces a page by a copy of the given one (index -1: the last page).</summary>
        public static RECERR RecUpdatePage(int sid, IntPtr hDoc, int index, IntPtr hPage)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return RecAPI.BadHandle(hPage);
            if (index == -1)
                index = doc.Pages.Count - 1;
            if (index < 0 || index >= doc.Pages.Count)
                return BadIndex(index);
            doc.Pages[index] = doc.Copy(page);
            if (RecAPI.GetSetting(sid, "APIPlus.FreehPageAfterInsert", 0) != 0)
                RecAPI.Drop(hPage);
            return RecAPI.Ok();
        }

        public static RECERR RecDeletePage(int sid, IntPtr hDoc, int index)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            if (index < 0 || index >= doc.Pages.Count)
                return BadIndex(index);
            doc.Pages.RemoveAt(index);
            return RecAPI.Ok();
        }

        public static RECERR RecMovePage(int sid, IntPtr hDoc, int from, int to)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            if (from < 0 || from >= doc.Pages.Count)
                return BadIndex(from);
            if (to < 0 || to >= doc.Pages.Count)
                return BadIndex(to);
            StubPage page = doc.Pages[from];
            doc.Pages.RemoveAt(from);
            doc.Pages.Insert(to, page);
            return RecAPI.Ok();
        }

        /// <summary>Gives a new page handle holding a copy of the document's page.</summary>
        public static RECERR RecGetPage(int sid, IntPtr hDoc, int index, ref IntPtr hPage)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            if (index < 0 || index >= doc.Pages.Count)
                return BadIndex(index);
            StubPage copy = doc.Pages[index].Clone();
            copy.SettingID = sid;
            hPage = RecAPI.NewHandle(copy);
            return RecAPI.Ok();
        }

        public static RECERR RecGetPageStatistics(int sid, IntPtr hDoc, int index, out STATISTIC statistic)
        {
            statistic = default(STATISTIC);
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            if (index < 0 || index >= doc.Pages.Count)
                return BadIndex(index);
            statistic = doc.Pages[index].Statistic();
            return RecAPI.Ok();
        }

        /// <summary>Writes the document's text in the collection's OutputFormat (HTML, XML or text).</summary>
        public static RECERR RecConvert2Doc(int sid, IntPtr hDoc, string filename)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            if (filename == null)
                return RecAPI.Fail(RECERR.ERR_PARAMETER, "no output file");
            string format = Convert.ToString(RecAPI.GetSetting<object>(sid, "OutputFormat", null)).ToUpperInvariant();
            string kind = format.Contains("HTM") ? "html" : format.Contains("XML") ? "xml" : "";
            // The real engine converts to many output formats, PDF among them. This stub writes
            // only the letters' text: an OutputFormat naming neither HTM nor XML gives plain text,
            // whatever format it names.
            return RecAPI.WriteText(filename, kind, doc.Pages, IMAGEINDEX.IMAGE);
        }

        /// <summary>The pages that a page list names (duplicates, such as a terminating 0, once).</summary>
        static RECERR PageList(StubDoc doc, int[] pageindices, out int[] pages)
        {
            pages = (pageindices == null ? Enumerable.Range(0, doc.Pages.Count).ToArray() : pageindices).Distinct().ToArray();
            foreach (int i in pages)
            {
                if (i < 0 || i >= doc.Pages.Count)
                    return BadIndex(i);
            }
            return RecAPI.Ok();
        }

        /// <summary>
        /// No dialog: the template given (or the document's, or a new one naming the pages with
        /// their sizes) is accepted as is, kept on the document and returned.
        /// </summary>
        public static RECERR RecSETDialog(IntPtr hWnd, int sid, IntPtr hDoc, int[] pageindices, string template, out string newtemplate)
        {
            newtemplate = null;
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            int[] pages;
            RECERR rc = PageList(doc, pageindices, out pages);
            if (rc < 0)
                return rc;
            newtemplate = template != null ? template : doc.Template != null ? doc.Template : "<template>" + string.Concat(pages.Select(i => "<form page=\"" + i + "\" width=\"" + (doc.Pages[i].Current == null ? 0 : doc.Pages[i].Current.Width) + "\" height=\"" + (doc.Pages[i].Current == null ? 0 : doc.Pages[i].Current.Height) + "\"/>")) + "</template>";
            doc.Template = newtemplate;
            return RecAPI.Ok();
        }

        /// <summary>Keeps the template on the document for the named pages.</summary>
        public static RECERR RecExecuteSET(int sid, IntPtr hDoc, int[] pageindices, string template)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            if (string.IsNullOrEmpty(template))
                return RecAPI.Fail(RECERR.ERR_PARAMETER, "no template");
            int[] pages;
            RECERR rc = PageList(doc, pageindices, out pages);
            if (rc < 0)
                return rc;
            doc.Template = template;
            return RecAPI.Ok();
        }

        /// <summary>
        /// Finds the word list in the pages' texts from pageindex (and offset position in it) on.
        /// Consecutive words may be joined by any non-alphanumeric characters or none; an empty
        /// entry stands for such characters.
        /// </summary>
        public static RECERR RecFindTextFirst(IntPtr hDoc, int pageindex, int position, string[] wordlist, FindTextFlags flags, int envlength, out IntPtr hFind, out FoundText foundtext)
        {
            hFind = IntPtr.Zero;
            foundtext = null;
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            if (pageindex < 0 || pageindex > doc.Pages.Count)
                return BadIndex(pageindex);
            string[] words = (wordlist == null ? new string[0] : wordlist).TakeWhile(w => w != null).ToArray();
            if (!words.Any(w => w.Length > 0))
                return RecAPI.Fail(RECERR.ERR_PARAMETER, "no word to find");
            const string sep = @"[^\p{L}\p{N}]*";
            StringBuilder re = new StringBuilder((flags & FindTextFlags.RC_OPT_WHOLE_WORD) != 0 ? @"(?<![\p{L}\p{N}])" : "");
            for (int i = 0; i < words.Length; i++)
            {
                if (words[i].Length == 0)
                    re.Append(sep);
                else
                    re.Append(i > 0 && words[i - 1].Length > 0 ? sep : "").Append(Regex.Escape(words[i]));
            }
            if ((flags & FindTextFlags.RC_OPT_WHOLE_WORD) != 0)
                re.Append(@"(?![\p{L}\p{N}])");
            Regex regex = new Regex(re.ToString(), (flags & FindTextFlags.RC_OPT_MATCH_CASE) != 0 ? RegexOptions.None : RegexOptions.IgnoreCase);
            Queue<FoundText> hits = new Queue<FoundText>();
            for (int p = pageindex; p < doc.Pages.Count; p++)
            {
                LETTER[] letters = doc.Pages[p].Letters;
                List<int> map = new List<int>();
                string text = StubPage.Text(map, letters);
                foreach (Match m in regex.Matches(text))
                {
                    if (m.Length == 0 || p == pageindex && m.Index < position)
                        continue;
                    int[] covered = map.Skip(m.Index).Take(m.Length).Where(i => i >= 0).ToArray();
                    if (covered.Length == 0)
                        continue;
                    RECT r = new RECT(covered.Min(i => letters[i].left), covered.Min(i => letters[i].top), covered.Max(i => letters[i].left + letters[i].width), covered.Max(i => letters[i].top + letters[i].height));
                    string env = null;
                    if ((flags & FindTextFlags.RC_OPT_TEXT_ENV) != 0)
                    {
                        int start = Math.Max(0, m.Index - envlength);
                        env = text.Substring(start, Math.Min(text.Length, m.Index + m.Length + envlength) - start);
                    }
                    hits.Enqueue(new FoundText(p, m.Index, m.Value, r, env));
                }
            }
            hFind = RecAPI.NewHandle(new StubFind { Doc = hDoc, Hits = hits });
            return RecFindTextNext(hFind, ref foundtext);
        }

        /// <summary>Gives the next match as a new FoundText, or RCWRN_FINDTEXT_EOF.</summary>
        public static RECERR RecFindTextNext(IntPtr hFind, ref FoundText foundtext)
        {
            StubFind find = RecAPI.Get<StubFind>(hFind);
            if (find == null)
                return RecAPI.BadHandle(hFind);
            if (Doc(find.Doc) == null)
                return RecAPI.BadHandle(find.Doc);
            if (find.Hits.Count == 0)
            {
                foundtext = null;
                RecAPI.Ok();
                return RECERR.RCWRN_FINDTEXT_EOF;
            }
            foundtext = find.Hits.Dequeue();
            return RecAPI.Ok();
        }

        public static RECERR RecFindTextClose(IntPtr hFind)
        {
            if (RecAPI.Get<StubFind>(hFind) == null)
                return RecAPI.BadHandle(hFind);
            RecAPI.Drop(hFind);
            return RecAPI.Ok();
        }

        /// <summary>Queues the letters of a match for RecExecuteRedaction.</summary>
        public static RECERR RecRedactText(IntPtr hFind, FoundText foundtext)
        {
            return RecProcessText(hFind, foundtext, FindTextAction.REDACT, true);
        }

        /// <summary>Replaces every queued letter by a blank and empties the queue.</summary>
        public static RECERR RecExecuteRedaction(IntPtr hDoc)
        {
            StubDoc doc = Doc(hDoc);
            if (doc == null)
                return RecAPI.BadHandle(hDoc);
            foreach (KeyValuePair<StubPage, int> mark in doc.Marks)
            {
                if (mark.Value < mark.Key.Letters.Length)
                    mark.Key.Letters[mark.Value].code = ' ';
            }
            doc.Marks.Clear();
            return RecAPI.Ok();
        }

        /// <summary>
        /// Sets (or clears) an action on the letters of a match: REDACT queues (or unqueues) them
        /// for redaction, the others set (or clear) bit 1 &lt;&lt; action of the letters' makeup.
        /// </summary>
        public static RECERR RecProcessText(IntPtr hFind, FoundText foundtext, FindTextAction action, bool set)
        {
            StubFind find = RecAPI.Get<StubFind>(hFind);
            if (find == null)
                return RecAPI.BadHandle(hFind);
            StubDoc doc = Doc(find.Doc);
            if (doc == null)
                return RecAPI.BadHandle(find.Doc);
            if (foundtext == null || foundtext.PageIndex >= doc.Pages.Count)
                return RecAPI.Fail(RECERR.ERR_PARAMETER, "no such match in the document");
            StubPage page = doc.Pages[foundtext.PageIndex];
            foreach (int i in StubDoc.Covered(page, foundtext))
            {
                KeyValuePair<StubPage, int> mark = new KeyValuePair<StubPage, int>(page, i);
                if (action != FindTextAction.REDACT)
                    page.Letters[i].makeup = set ? page.Letters[i].makeup | 1 << (int)action : page.Letters[i].makeup & ~(1 << (int)action);
                else if (!set)
                    doc.Marks.Remove(mark);
                else if (!doc.Marks.Contains(mark))
                    doc.Marks.Add(mark);
            }
            return RecAPI.Ok();
        }
    }
}
