/*
 * Stand-in of the native OCR engine's C API (no OCR, no scanner hardware). It keeps its state in
 * memory and in the files it is given. This part holds form templates: a template is built from a
 * page (its image, user zones, template name and attributes, and the collection's settings) and
 * kept in a UTF-8 text file, one block per template:
 *     FORMTEMPLATE / Name=.. / Size=w,h / Attribute=key=value / Setting=Key=Value /
 *     Zones=(base64 XML of the zones) / Image=(base64 PNG) / END
 * (names, keys and values URI-escaped). A library file is such blocks one after another. A template
 * matches a page whose image has the same pixel size; the confidence (0-100) is the share of equal
 * pixels on a grid of samples. Names starting with '*' are engine memory files (kRecOpenW).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.Objects;

namespace Normenex.OmniPage.CSDK.CAPI
{
    /// <summary>A loaded form template.</summary>
    internal class StubFormTemplate
    {
        internal string Name;
        /// <summary>The file it was loaded from, its place (0-based) there and the file's template count.</summary>
        internal string File;
        internal int Index;
        internal int Count;
        internal List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();
        internal List<KeyValuePair<string, string>> Settings = new List<KeyValuePair<string, string>>();
        internal List<ZONE> Zones = new List<ZONE>();
        internal Bitmap Image;
    }

    /// <summary>One template that matched a page, and the handle of the next (worse) match.</summary>
    internal class StubTemplateMatch
    {
        internal StubFormTemplate Template;
        internal int Confidence;
        internal IntPtr Next;
    }

    /// <summary>The result of kRecFindFormTemplate: match handles, best first.</summary>
    internal class StubTemplateMatches
    {
        internal List<IntPtr> Matches = new List<IntPtr>();
        internal string Info;
    }

    internal partial class StubPage
    {
        /// <summary>Name of the form template the page was made with (kRecGet/SetFormTemplateName).</summary>
        internal string FormTemplateName;
        /// <summary>Template attributes in the order set; replaced on change, so clones keep their own.</summary>
        internal List<KeyValuePair<string, string>> TemplateAttributes = new List<KeyValuePair<string, string>>();
    }

    public static partial class RecAPI
    {
        static XmlSerializer zoneXml;

        static XmlSerializer ZoneXml()
        {
            lock (sync)
                return zoneXml == null ? (zoneXml = new XmlSerializer(typeof(List<ZONE>))) : zoneXml;
        }

        static string TemplateText(StubFormTemplate t)
        {
            StringBuilder sb = new StringBuilder("FORMTEMPLATE\n");
            if (t.Name != null)
                sb.Append("Name=").Append(Uri.EscapeDataString(t.Name)).Append('\n');
            sb.Append("Size=").Append(t.Image.Width).Append(',').Append(t.Image.Height).Append('\n');
            foreach (KeyValuePair<string, string> a in t.Attributes)
                sb.Append("Attribute=").Append(Uri.EscapeDataString(a.Key)).Append('=').Append(Uri.EscapeDataString(a.Value)).Append('\n');
            foreach (KeyValuePair<string, string> s in t.Settings)
                sb.Append("Setting=").Append(Uri.EscapeDataString(s.Key)).Append('=').Append(Uri.EscapeDataString(s.Value)).Append('\n');
            StringWriter zones = new StringWriter();
            ZoneXml().Serialize(zones, t.Zones);
            sb.Append("Zones=").Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(zones.ToString()))).Append('\n');
            using (MemoryStream png = new MemoryStream())
            {
                t.Image.Save(png, ImageFormat.Png);
                sb.Append("Image=").Append(Convert.ToBase64String(png.ToArray())).Append('\n');
            }
            return sb.Append("END\n").ToString();
        }

        /// <summary>The templates of a file's text, or null when it is not a template file.</summary>
        static List<StubFormTemplate> ParseTemplates(string file, string text)
        {
            List<StubFormTemplate> list = new List<StubFormTemplate>();
            StubFormTemplate t = null;
            Size size = Size.Empty;
            foreach (string line in text.Split('\n'))
            {
                if (line == "FORMTEMPLATE" && t == null)
                    t = new StubFormTemplate { File = file, Index = list.Count };
                else if (t == null && line.Trim().Length == 0)
                    continue;
                else if (t == null)
                    return null;
                else if (line == "END")
                {
                    if (t.Image == null || t.Image.Size != size)
                        return null;
                    list.Add(t);
                    t = null;
                }
                else
                {
                    int eq = line.IndexOf('=');
                    string key = eq < 0 ? line : line.Substring(0, eq), value = line.Substring(eq + 1);
                    int eq2 = value.IndexOf('=');
                    if (key == "Name")
                        t.Name = Uri.UnescapeDataString(value);
                    else if (key == "Size")
                        size = new Size(int.Parse(value.Split(',')[0], CultureInfo.InvariantCulture), int.Parse(value.Split(',')[1], CultureInfo.InvariantCulture));
                    else if ((key == "Attribute" || key == "Setting") && eq2 > 0)
                        (key == "Attribute" ? t.Attributes : t.Settings).Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(value.Substring(0, eq2)), Uri.UnescapeDataString(value.Substring(eq2 + 1))));
                    else if (key == "Zones")
                        t.Zones = (List<ZONE>)ZoneXml().Deserialize(new StringReader(Encoding.UTF8.GetString(Convert.FromBase64String(value))));
                    else if (key == "Image")
                    {
                        using (MemoryStream png = new MemoryStream(Convert.FromBase64String(value)))
                        using (Bitmap b = new Bitmap(png))
                            t.Image = new Bitmap(b);
                    }
                    else
                        return null;
                }
            }
            if (t != null || list.Count == 0)
                return null;
            foreach (StubFormTemplate each in list)
                each.Count = list.Count;
            return list;
        }

        static RECERR LoadTemplates(int sid, string filename, out List<StubFormTemplate> list)
        {
            list = null;
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            byte[] bytes = ReadFileBytes(filename);
            if (bytes == null)
                return NoFile(filename);
            try
            {
                list = ParseTemplates(filename, Encoding.UTF8.GetString(bytes));
            }
            catch (Exception)
            {
                list = null;
            }
            return list == null ? Fail(RECERR.ERR_FILE, filename + " is not a form template file") : Ok();
        }

        /// <summary>Checks the collection and the page, which must have an image.</summary>
        static RECERR TemplatePage(int sid, IntPtr hpage, out StubPage page)
        {
            page = StubPage.Of(hpage);
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            if (page == null)
                return BadHandle(hpage);
            return page.Current == null ? Fail(RECERR.ERR_PARAMETER, "the page has no image") : Ok();
        }

        /// <summary>Puts the template's zones on the page as user zones, with its name and attributes.</summary>
        static RECERR ApplyTemplate(int sid, IntPtr hpage, StubFormTemplate t)
        {
            StubPage page = StubPage.Of(hpage);
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            if (page == null)
                return BadHandle(hpage);
            page.UserZoneList.Clear();
            page.UserZoneList.AddRange(t.Zones);
            page.FormTemplateName = t.Name;
            page.TemplateAttributes = new List<KeyValuePair<string, string>>(t.Attributes);
            return Ok();
        }

        /// <summary>Makes the page's zones the template's: the OCR zones become user zones when it has none.</summary>
        public static RECERR kRecCreateFormTemplate(int sid, IntPtr hpage)
        {
            StubPage page;
            RECERR rc = TemplatePage(sid, hpage, out page);
            if (rc < 0)
                return rc;
            if (page.UserZoneList.Count == 0)
                page.UserZoneList.AddRange(page.OcrZoneList);
            return page.UserZoneList.Count == 0 ? Fail(RECERR.ERR_PARAMETER, "the page has no zones") : Ok();
        }

        /// <summary>Fails when the page has no user zones or a zone is empty or outside the image.</summary>
        public static RECERR kRecCheckFormTemplate(int sid, IntPtr hpage)
        {
            StubPage page;
            RECERR rc = TemplatePage(sid, hpage, out page);
            if (rc < 0)
                return rc;
            if (page.UserZoneList.Count == 0)
                return Fail(RECERR.ERR_PARAMETER, "the page has no zones");
            for (int i = 0; i < page.UserZoneList.Count; i++)
            {
                RECT r = page.UserZoneList[i].rectBound;
                if (r.left < 0 || r.top < 0 || r.right > page.Current.Width || r.bottom > page.Current.Height || r.left >= r.right || r.top >= r.bottom)
                    return Fail(RECERR.ERR_PARAMETER, "zone " + i + " is empty or outside the image");
            }
            return Ok();
        }

        public static RECERR kRecSaveFormTemplate(int sid, IntPtr hpage, string filename)
        {
            StubPage page;
            RECERR rc = TemplatePage(sid, hpage, out page);
            if (rc < 0)
                return rc;
            StubFormTemplate t = new StubFormTemplate { Name = page.FormTemplateName, Attributes = page.TemplateAttributes, Zones = page.UserZoneList, Image = page.Current };
            lock (sync)
                foreach (KeyValuePair<string, object> s in Settings(sid))
                {
                    Array many = s.Value as Array;
                    if (many != null)
                        t.Settings.Add(new KeyValuePair<string, string>(s.Key, string.Join(",", many.Cast<object>().Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))));
                    else if (s.Value is string || s.Value is Enum || (s.Value != null && s.Value.GetType().IsPrimitive))
                        t.Settings.Add(new KeyValuePair<string, string>(s.Key, Convert.ToString(s.Value, CultureInfo.InvariantCulture)));
                }
            return WriteFileBytes(filename, Encoding.UTF8.GetBytes(TemplateText(t)));
        }

        /// <summary>Loads the (first) template of a file.</summary>
        public static RECERR kRecLoadFormTemplate(int sid, ref IntPtr htemplate, string filename)
        {
            List<StubFormTemplate> list;
            RECERR rc = LoadTemplates(sid, filename, out list);
            if (rc < 0)
                return rc;
            htemplate = NewHandle(list[0]);
            return Ok();
        }

        /// <summary>Loads every template of a library file; loadsettings applies the settings saved with them to sid.</summary>
        public static RECERR kRecLoadFormTemplateLibrary(int sid, string filename, bool loadsettings, ref IntPtr[] htemplates)
        {
            List<StubFormTemplate> list;
            RECERR rc = LoadTemplates(sid, filename, out list);
            if (rc < 0)
                return rc;
            // Settings saved from keys that have no setter are passed over.
            if (loadsettings)
                foreach (KeyValuePair<string, string> s in list.SelectMany(t => t.Settings))
                    ApplySetting(sid, s.Key, s.Value);
            htemplates = list.Select(t => NewHandle(t)).ToArray();
            return Ok();
        }

        public static RECERR kRecFreeFormTemplate(IntPtr htemplate)
        {
            if (Get<StubFormTemplate>(htemplate) == null)
                return BadHandle(htemplate);
            Drop(htemplate);
            return Ok();
        }

        public static RECERR kRecFreeFormTemplateArray(IntPtr[] htemplates)
        {
            RECERR rc = Ok();
            foreach (IntPtr h in htemplates)
            {
                RECERR one = kRecFreeFormTemplate(h);
                if (rc == RECERR.REC_OK)
                    rc = one;
            }
            return rc < 0 ? Fail(rc, "a form template handle of the array is unknown") : Ok();
        }

        /// <summary>The template's name, the file it came from and its place (0-based) in that file.</summary>
        public static RECERR kRecGetFormTemplateInfo(IntPtr htemplate, out string name, out string formpath, out int page)
        {
            StubFormTemplate t = Get<StubFormTemplate>(htemplate);
            name = t == null ? null : t.Name;
            formpath = t == null ? null : t.File;
            page = t == null ? 0 : t.Index;
            return t == null ? BadHandle(htemplate) : Ok();
        }

        public static RECERR kRecApplyFormTemplate(int sid, IntPtr hpage, IntPtr htemplate)
        {
            StubFormTemplate t = Get<StubFormTemplate>(htemplate);
            return t == null ? BadHandle(htemplate) : ApplyTemplate(sid, hpage, t);
        }

        public static RECERR kRecApplyFormTemplateFile(int sid, IntPtr hpage, string filename)
        {
            List<StubFormTemplate> list;
            RECERR rc = LoadTemplates(sid, filename, out list);
            return rc < 0 ? rc : ApplyTemplate(sid, hpage, list[0]);
        }

        public static RECERR kRecApplyFormTemplateEx(int sid, IntPtr hpage, IntPtr hmatch)
        {
            StubTemplateMatch m = Get<StubTemplateMatch>(hmatch);
            return m == null ? BadHandle(hmatch) : ApplyTemplate(sid, hpage, m.Template);
        }

        /// <summary>Share (0-100) of equal pixels of two images of one size, on a grid of at most 100 x 100 samples.</summary>
        static int Likeness(Bitmap a, Bitmap b)
        {
            int stepX = Math.Max(1, a.Width / 100), stepY = Math.Max(1, a.Height / 100), same = 0, all = 0;
            for (int y = stepY / 2; y < a.Height; y += stepY)
                for (int x = stepX / 2; x < a.Width; x += stepX, all++)
                    if (a.GetPixel(x, y).ToArgb() == b.GetPixel(x, y).ToArgb())
                        same++;
            return all == 0 ? 0 : same * 100 / all;
        }

        /// <summary>
        /// Matches the page against the templates (same pixel size), gives the matches best first
        /// and applies the best one to the page; matching is the number of matches.
        /// </summary>
        public static RECERR kRecFindFormTemplate(int sid, IntPtr hpage, IntPtr[] htemplates, out IntPtr hcollection, out IntPtr hbest, out int confidence, out int matching)
        {
            hcollection = hbest = IntPtr.Zero;
            confidence = matching = 0;
            StubPage page;
            RECERR rc = TemplatePage(sid, hpage, out page);
            if (rc < 0)
                return rc;
            if (htemplates == null || htemplates.Length == 0)
                return Fail(RECERR.ERR_PARAMETER, "no form templates given");
            List<StubTemplateMatch> found = new List<StubTemplateMatch>();
            foreach (IntPtr h in htemplates)
            {
                StubFormTemplate t = Get<StubFormTemplate>(h);
                if (t == null)
                    return BadHandle(h);
                if (t.Image.Size == page.Current.Size)
                    found.Add(new StubTemplateMatch { Template = t, Confidence = Likeness(t.Image, page.Current) });
            }
            found = found.OrderByDescending(m => m.Confidence).ToList();
            StubTemplateMatches set = new StubTemplateMatches();
            IntPtr next = IntPtr.Zero;
            for (int i = found.Count - 1; i >= 0; i--)
            {
                found[i].Next = next;
                next = NewHandle(found[i]);
                set.Matches.Insert(0, next);
            }
            set.Info = "templates " + htemplates.Length + ", page " + page.Current.Width + "x" + page.Current.Height + ", matches " + found.Count
                + string.Concat(found.Select(m => "; " + m.Template.Name + " " + m.Confidence));
            hcollection = NewHandle(set);
            matching = found.Count;
            if (found.Count == 0)
                return Fail(RECERR.ERR_NOT_FOUND, "no form template has the page's size " + page.Current.Width + "x" + page.Current.Height);
            hbest = set.Matches[0];
            confidence = found[0].Confidence;
            return ApplyTemplate(sid, hpage, found[0].Template);
        }

        public static RECERR kRecGetFindFormTemplateInfo(IntPtr hcollection, out string info)
        {
            StubTemplateMatches set = Get<StubTemplateMatches>(hcollection);
            info = set == null ? null : set.Info;
            return set == null ? BadHandle(hcollection) : Ok();
        }

        public static RECERR kRecFreeFormTemplateCollection(IntPtr hcollection)
        {
            StubTemplateMatches set = Get<StubTemplateMatches>(hcollection);
            if (set == null)
                return BadHandle(hcollection);
            foreach (IntPtr h in set.Matches)
                Drop(h);
            Drop(hcollection);
            return Ok();
        }

        /// <summary>The match after this one (zero after the last) and its confidence.</summary>
        public static RECERR kRecGetNextMatchingTemplate(IntPtr hmatch, out IntPtr hnext, out int confidence)
        {
            StubTemplateMatch m = Get<StubTemplateMatch>(hmatch);
            StubTemplateMatch n = m == null ? null : Get<StubTemplateMatch>(m.Next);
            hnext = n == null ? IntPtr.Zero : m.Next;
            confidence = n == null ? 0 : n.Confidence;
            return m == null ? BadHandle(hmatch) : Ok();
        }

        public static RECERR kRecGetMatchingInfo(IntPtr hmatch, out string file)
        {
            string name;
            int page, count;
            return kRecGetMatchingInfo(hmatch, out file, out name, out page, out count);
        }

        public static RECERR kRecGetMatchingInfo(IntPtr hmatch, out string file, out string name, out int page)
        {
            int count;
            return kRecGetMatchingInfo(hmatch, out file, out name, out page, out count);
        }

        /// <summary>The matched template's file, name, place (0-based) in the file and the file's template count.</summary>
        public static RECERR kRecGetMatchingInfo(IntPtr hmatch, out string file, out string name, out int page, out int count)
        {
            StubTemplateMatch m = Get<StubTemplateMatch>(hmatch);
            file = m == null ? null : m.Template.File;
            name = m == null ? null : m.Template.Name;
            page = m == null ? 0 : m.Template.Index;
            count = m == null ? 0 : m.Template.Count;
            return m == null ? BadHandle(hmatch) : Ok();
        }

        public static RECERR kRecGetFormTemplateName(IntPtr hpage, out string name)
        {
            StubPage page = StubPage.Of(hpage);
            name = page == null ? null : page.FormTemplateName;
            return page == null ? BadHandle(hpage) : Ok();
        }

        public static RECERR kRecSetFormTemplateName(IntPtr hpage, string name)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            page.FormTemplateName = name;
            return Ok();
        }

        public static RECERR kRecGetTemplateAttribute(IntPtr hpage, string key, out string value)
        {
            StubPage page = StubPage.Of(hpage);
            value = null;
            if (page == null)
                return BadHandle(hpage);
            int i = page.TemplateAttributes.FindIndex(a => a.Key == key);
            if (i < 0)
                return Fail(RECERR.ERR_NOT_FOUND, "no template attribute " + key);
            value = page.TemplateAttributes[i].Value;
            return Ok();
        }

        /// <summary>Sets an attribute (a null value removes it).</summary>
        public static RECERR kRecSetTemplateAttribute(IntPtr hpage, string key, string value)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            if (string.IsNullOrEmpty(key))
                return Fail(RECERR.ERR_PARAMETER, "empty template attribute name");
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>(page.TemplateAttributes);
            int i = list.FindIndex(a => a.Key == key);
            if (value == null && i >= 0)
                list.RemoveAt(i);
            else if (value != null && i >= 0)
                list[i] = new KeyValuePair<string, string>(key, value);
            else if (value != null)
                list.Add(new KeyValuePair<string, string>(key, value));
            page.TemplateAttributes = list;
            return Ok();
        }

        /// <summary>The attribute after key (the first when key is null); newkey is null after the last.</summary>
        public static RECERR kRecGetNextTemplateAttribute(IntPtr hpage, string key, out string newkey, out string value)
        {
            StubPage page = StubPage.Of(hpage);
            newkey = value = null;
            if (page == null)
                return BadHandle(hpage);
            int i = key == null ? 0 : page.TemplateAttributes.FindIndex(a => a.Key == key) + 1;
            if (i == 0 && key != null)
                return Fail(RECERR.ERR_NOT_FOUND, "no template attribute " + key);
            if (i < page.TemplateAttributes.Count)
            {
                newkey = page.TemplateAttributes[i].Key;
                value = page.TemplateAttributes[i].Value;
            }
            return Ok();
        }
    }
}
