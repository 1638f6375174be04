/*
 * Stand-in of the native OCR engine's C API (no OCR, no scanner hardware). It keeps its state in
 * memory and in the files it is given. This part holds document classification: projects, classes
 * and documents in memory under fresh handles, saved to and opened from a plain XML file.
 * Training keeps each class's words from the text of its documents; classifying scores the
 * classes by the share of the input's words that a class knows (confidence = share x 1000).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    /// <summary>Named values kept in the order they were first set.</summary>
    internal class DCAttributes
    {
        internal readonly List<KeyValuePair<string, string>> Items = new List<KeyValuePair<string, string>>();

        internal void Set(string key, string value)
        {
            int i = Items.FindIndex(p => p.Key == key);
            if (string.IsNullOrEmpty(value))
            {
                if (i >= 0)
                    Items.RemoveAt(i);
            }
            else if (i >= 0)
                Items[i] = new KeyValuePair<string, string>(key, value);
            else
                Items.Add(new KeyValuePair<string, string>(key, value));
        }

        internal RECERR Get(string key, ref string value)
        {
            int i = Items.FindIndex(p => p.Key == key);
            if (i < 0)
                return RecAPI.Fail(RECERR.ERR_NOT_FOUND, "no attribute " + key);
            value = Items[i].Value;
            return RecAPI.Ok();
        }

        /// <summary>The item after lastKey (the first one for a null lastKey); key null at the end.</summary>
        internal RECERR Next(string lastKey, ref string key, ref string value)
        {
            int i = lastKey == null ? 0 : Items.FindIndex(p => p.Key == lastKey) + 1;
            key = null;
            value = null;
            if (i > 0 || lastKey == null)
            {
                if (i < Items.Count)
                {
                    key = Items[i].Key;
                    value = Items[i].Value;
                }
            }
            return RecAPI.Ok();
        }

        internal void Write(XElement e)
        {
            foreach (var p in Items)
                e.Add(new XElement("Attribute", new XAttribute("key", p.Key), new XAttribute("value", p.Value)));
        }

        internal void Read(XElement e)
        {
            foreach (var a in e.Elements("Attribute"))
                Set((string)a.Attribute("key"), (string)a.Attribute("value"));
        }
    }

    internal class DCProjectData
    {
        internal string File;
        internal uint Flags;
        internal bool Changed;
        internal bool Trained;
        internal int Threshold = 500;
        internal int Classifier = (int)DOCCLASSIFIER.DOCCLASSIFIER_TEXT;
        internal readonly List<DCClassData> Classes = new List<DCClassData>();
        internal DCClassData Alien;
        /// <summary>Meta words and stop words per language, as the elements the caller gave.</summary>
        internal readonly Dictionary<int, List<XElement>> MetaWords = new Dictionary<int, List<XElement>>();
        internal readonly Dictionary<int, List<XElement>> StopWords = new Dictionary<int, List<XElement>>();

        internal IEnumerable<DCClassData> AllClasses()
        {
            return Classes.Concat(new[] { Alien });
        }

        internal void Touch()
        {
            Changed = true;
            Trained = false;
        }

        internal HashSet<string> StopWordSet()
        {
            return new HashSet<string>(StopWords.Values.SelectMany(l => l).Select(e => ((string)e.Attribute("value") == null ? "" : (string)e.Attribute("value")).ToLowerInvariant()));
        }

        /// <summary>The words classification uses: lower case, each once, without stop words.</summary>
        internal HashSet<string> Words(string text)
        {
            var words = new HashSet<string>(Regex.Matches((text == null ? "" : text).ToLowerInvariant(), @"\w+").Cast<Match>().Select(m => m.Value));
            words.ExceptWith(StopWordSet());
            return words;
        }
    }

    internal class DCClassData
    {
        internal DCProjectData Project;
        internal IntPtr Handle;
        internal string Name;
        internal bool Hidden;
        internal readonly DCAttributes Attributes = new DCAttributes();
        internal readonly Dictionary<int, List<XElement>> NGrams = new Dictionary<int, List<XElement>>();
        internal readonly List<DCDocumentData> Documents = new List<DCDocumentData>();
        /// <summary>The words of the class's documents when the project was last trained.</summary>
        internal HashSet<string> Words = new HashSet<string>();
    }

    internal class DCDocumentData
    {
        internal DCClassData Class;
        internal IntPtr Handle;
        internal string Path;
        internal int Page;
        internal string Text;
        internal bool Hidden;
        internal readonly DCAttributes Attributes = new DCAttributes();
    }

    public static partial class RecAPI
    {
        static RECERR DCProjectOf(IntPtr h, out DCProjectData p)
        {
            p = Get<DCProjectData>(h);
            return p == null ? BadHandle(h) : Ok();
        }

        static RECERR DCClassOf(IntPtr h, out DCClassData c)
        {
            c = Get<DCClassData>(h);
            return c == null ? BadHandle(h) : Ok();
        }

        static RECERR DCDocumentOf(IntPtr h, out DCDocumentData d)
        {
            d = Get<DCDocumentData>(h);
            return d == null ? BadHandle(h) : Ok();
        }

        static DCClassData NewDCClass(DCProjectData p, string name)
        {
            var c = new DCClassData { Project = p, Name = name };
            c.Handle = NewHandle(c);
            return c;
        }

        static DCDocumentData NewDCDocument(DCClassData c, string path, int page, string text)
        {
            var d = new DCDocumentData { Class = c, Path = path, Page = page, Text = text };
            d.Handle = NewHandle(d);
            c.Documents.Add(d);
            return d;
        }

        /// <summary>The image of a page of an image file, or null when it cannot be read.</summary>
        static Bitmap DCPageImage(string fileName, int page)
        {
            try
            {
                using (var img = System.Drawing.Image.FromFile(fileName))
                {
                    if (page < 0 || page >= img.GetFrameCount(FrameDimension.Page))
                        return null;
                    img.SelectActiveFrame(FrameDimension.Page, page);
                    return new Bitmap(img);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The text of a page of a file: a .txt file holds pages separated by form feeds; an image
        /// file has no letters, so its text is empty.
        /// </summary>
        static RECERR DCFileText(string fileName, int page, out string text)
        {
            text = null;
            if (!File.Exists(fileName))
                return NoFile(fileName);
            if (string.Equals(Path.GetExtension(fileName), ".txt", StringComparison.OrdinalIgnoreCase))
            {
                string[] pages = File.ReadAllText(fileName).Split('\f');
                if (page < 0 || page >= pages.Length)
                    return Fail(RECERR.ERR_PARAMETER, "no page " + page + " in " + fileName);
                text = pages[page];
                return Ok();
            }
            using (Bitmap bmp = DCPageImage(fileName, page))
            {
                if (bmp == null)
                    return Fail(RECERR.ERR_FILE, "no image page " + page + " in " + fileName);
            }
            text = "";
            return Ok();
        }

        // Projects

        public static RECERR kRecCreateDCProject(int sid, string projectFile, uint flags, ref IntPtr hProject)
        {
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            if (string.IsNullOrEmpty(projectFile))
                return Fail(RECERR.ERR_PARAMETER, "a project file is required");
            var p = new DCProjectData { File = projectFile, Flags = flags, Changed = true };
            p.Alien = NewDCClass(p, "Alien");
            hProject = NewHandle(p);
            return Ok();
        }

        public static RECERR kRecOpenDCProject(int sid, string projectFile, ref IntPtr hProject)
        {
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            if (!File.Exists(projectFile))
                return NoFile(projectFile);
            try
            {
                hProject = NewHandle(ReadDCProject(projectFile));
            }
            catch (Exception e)
            {
                return Fail(RECERR.ERR_FILE, "not a project file: " + projectFile + " (" + e.Message + ")");
            }
            return Ok();
        }

        static DCProjectData ReadDCProject(string projectFile)
        {
            XElement root = XElement.Load(projectFile);
            var p = new DCProjectData
            {
                File = projectFile,
                Flags = (uint)root.Attribute("flags"),
                Trained = (bool)root.Attribute("trained"),
                Threshold = (int)root.Attribute("threshold"),
                Classifier = (int)root.Attribute("classifier"),
            };
            DCReadLists(root, "MetaWords", p.MetaWords);
            DCReadLists(root, "StopWords", p.StopWords);
            foreach (var ce in root.Elements("Class"))
            {
                var c = NewDCClass(p, (string)ce.Attribute("name"));
                c.Hidden = (bool)ce.Attribute("hidden");
                c.Attributes.Read(ce);
                DCReadLists(ce, "NGrams", c.NGrams);
                c.Words = new HashSet<string>(((string)ce.Element("Words") == null ? "" : (string)ce.Element("Words")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                foreach (var de in ce.Elements("Document"))
                {
                    var d = NewDCDocument(c, (string)de.Attribute("path"), (int)de.Attribute("page"), (string)de.Element("Text"));
                    d.Hidden = (bool)de.Attribute("hidden");
                    d.Attributes.Read(de);
                }
                if ((bool?)ce.Attribute("alien") == true)
                    p.Alien = c;
                else
                    p.Classes.Add(c);
            }
            return p;
        }

        static void DCReadLists(XElement parent, string name, Dictionary<int, List<XElement>> lists)
        {
            foreach (var e in parent.Elements(name))
                lists[(int)e.Attribute("lang")] = e.Elements().Select(x => new XElement(x)).ToList();
        }

        static void DCWriteLists(XElement parent, string name, Dictionary<int, List<XElement>> lists)
        {
            foreach (var l in lists)
                parent.Add(new XElement(name, new XAttribute("lang", l.Key), l.Value));
        }

        static RECERR WriteDCProject(DCProjectData p, string file)
        {
            var root = new XElement("DCProject",
                new XAttribute("flags", p.Flags),
                new XAttribute("trained", p.Trained),
                new XAttribute("threshold", p.Threshold),
                new XAttribute("classifier", p.Classifier));
            DCWriteLists(root, "MetaWords", p.MetaWords);
            DCWriteLists(root, "StopWords", p.StopWords);
            foreach (var c in p.AllClasses())
            {
                var ce = new XElement("Class", new XAttribute("name", c.Name), new XAttribute("hidden", c.Hidden), new XAttribute("alien", c == p.Alien));
                c.Attributes.Write(ce);
                DCWriteLists(ce, "NGrams", c.NGrams);
                ce.Add(new XElement("Words", string.Join(" ", c.Words)));
                foreach (var d in c.Documents)
                {
                    var de = new XElement("Document", new XAttribute("path", d.Path), new XAttribute("page", d.Page), new XAttribute("hidden", d.Hidden));
                    d.Attributes.Write(de);
                    de.Add(new XElement("Text", d.Text));
                    ce.Add(de);
                }
                root.Add(ce);
            }
            try
            {
                root.Save(file);
            }
            catch (Exception e)
            {
                return Fail(RECERR.ERR_FILE, "cannot write " + file + " (" + e.Message + ")");
            }
            return Ok();
        }

        public static RECERR kRecSaveDCProject(int sid, IntPtr hProject)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK)
                return rc;
            rc = WriteDCProject(p, p.File);
            if (rc == RECERR.REC_OK)
                p.Changed = false;
            return rc;
        }

        public static RECERR kRecExportDCProject(int sid, IntPtr hProject, string exportFile)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            return rc != RECERR.REC_OK ? rc : WriteDCProject(p, exportFile);
        }

        public static RECERR kRecCloseDCProject(IntPtr hProject)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK)
                return rc;
            foreach (var c in p.AllClasses())
            {
                foreach (var d in c.Documents)
                    Drop(d.Handle);
                Drop(c.Handle);
            }
            Drop(hProject);
            return Ok();
        }

        public static RECERR kRecIsDCProjectChanged(IntPtr hProject, ref bool changed)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK)
                changed = p.Changed;
            return rc;
        }

        public static RECERR kRecIsDCProjectTrained(IntPtr hProject, ref bool trained)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK)
                trained = p.Trained;
            return rc;
        }

        /// <summary>Keeps each class's words from the text of its documents that are not hidden.</summary>
        public static RECERR kRecTrainDCProject(int sid, IntPtr hProject)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK)
                return rc;
            var classes = p.AllClasses().ToList();
            for (int i = 0; i < classes.Count; i++)
            {
                rc = Progress(sid, i * 100 / classes.Count);
                if (rc != RECERR.REC_OK)
                    return Fail(rc, "training stopped");
                classes[i].Words = new HashSet<string>(classes[i].Documents.Where(d => !d.Hidden).SelectMany(d => p.Words(d.Text)));
            }
            p.Trained = true;
            p.Changed = true;
            Progress(sid, 100);
            return Ok();
        }

        public static RECERR kRecGetDCConfidenceThreshold(IntPtr hProject, ref int threshold)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK)
                threshold = p.Threshold;
            return rc;
        }

        public static RECERR kRecSetDCConfidenceThreshold(IntPtr hProject, int threshold)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK)
                return rc;
            if (threshold < 0 || threshold > 1000)
                return Fail(RECERR.ERR_PARAMETER, "threshold out of 0..1000: " + threshold);
            p.Threshold = threshold;
            p.Changed = true;
            return Ok();
        }

        public static RECERR kRecGetDCClassifier(IntPtr hProject, out int mask)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            mask = p == null ? 0 : p.Classifier;
            return rc;
        }

        public static RECERR kRecSetDCClassifier(IntPtr hProject, int mask)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK)
                return rc;
            p.Classifier = mask;
            p.Touch();
            return Ok();
        }

        public static RECERR kRecSetDCCacheMode(IntPtr hProject, int mode)
        {
            // The cache mode is ignored in this stub: after the handle check, nothing is stored or
            // changed, whereas the engine applies the mode to the project.
            DCProjectData p;
            return DCProjectOf(hProject, out p);
        }

        /// <summary>Lists of problems: classes without documents, documents without words.</summary>
        public static RECERR kRecGetDCProjectWarnings(IntPtr hProject, ref string warnings)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK)
                return rc;
            var list = new List<string>();
            if (!p.Trained)
                list.Add("project is not trained");
            foreach (var c in p.Classes)
                list.AddRange(DCClassWarnings(c));
            warnings = DCWarningsXml(list);
            return Ok();
        }

        static IEnumerable<string> DCClassWarnings(DCClassData c)
        {
            if (c.Documents.Count == 0)
                yield return "class " + c.Name + " has no documents";
            foreach (var d in c.Documents)
                foreach (var w in DCDocWarnings(d))
                    yield return w;
        }

        static IEnumerable<string> DCDocWarnings(DCDocumentData d)
        {
            if (d.Class.Project.Words(d.Text).Count == 0)
                yield return "document " + d.Path + " page " + d.Page + " has no words";
        }

        static string DCWarningsXml(List<string> list)
        {
            return list.Count == 0 ? string.Empty : new XElement("Warnings", list.Select(w => new XElement("Warning", w))).ToString(SaveOptions.DisableFormatting);
        }

        // Meta words and stop words: the caller sends the elements without a root and reads
        // them back under one root.

        static RECERR DCSetList(Dictionary<int, List<XElement>> lists, LANGUAGES lang, string xml)
        {
            try
            {
                lists[(int)lang] = XElement.Parse("<r>" + xml + "</r>").Elements().ToList();
            }
            catch (Exception e)
            {
                return Fail(RECERR.ERR_PARAMETER, "bad XML: " + e.Message);
            }
            return Ok();
        }

        static string DCGetList(Dictionary<int, List<XElement>> lists, LANGUAGES lang, string root)
        {
            List<XElement> l;
            return new XElement(root, lists.TryGetValue((int)lang, out l) ? l : null).ToString(SaveOptions.DisableFormatting);
        }

        public static RECERR kRecGetDCMetaWords(IntPtr hProject, LANGUAGES lang, ref string xml)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK)
                xml = DCGetList(p.MetaWords, lang, "MetaWords");
            return rc;
        }

        public static RECERR kRecSetDCMetaWords(IntPtr hProject, LANGUAGES lang, string xml)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK && (rc = DCSetList(p.MetaWords, lang, xml)) == RECERR.REC_OK)
                p.Touch();
            return rc;
        }

        public static RECERR kRecClearDCMetaWords(IntPtr hProject, LANGUAGES lang)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK && p.MetaWords.Remove((int)lang))
                p.Touch();
            return rc;
        }

        public static RECERR kRecGetDCStopWords(IntPtr hProject, LANGUAGES lang, ref string xml)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK)
                xml = DCGetList(p.StopWords, lang, "StopWords");
            return rc;
        }

        public static RECERR kRecSetDCStopWords(IntPtr hProject, LANGUAGES lang, string xml)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK && (rc = DCSetList(p.StopWords, lang, xml)) == RECERR.REC_OK)
                p.Touch();
            return rc;
        }

        public static RECERR kRecClearDCStopWords(IntPtr hProject, LANGUAGES lang)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK && p.StopWords.Remove((int)lang))
                p.Touch();
            return rc;
        }

        // Classes

        public static RECERR kRecGetFirstDCClass(IntPtr hProject, ref IntPtr hClass)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK)
                hClass = p.Classes.Count == 0 ? IntPtr.Zero : p.Classes[0].Handle;
            return rc;
        }

        public static RECERR kRecGetNextDCClass(IntPtr hClass, ref IntPtr hNext)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc != RECERR.REC_OK)
                return rc;
            int i = c.Project.Classes.IndexOf(c) + 1;
            hNext = i == 0 || i >= c.Project.Classes.Count ? IntPtr.Zero : c.Project.Classes[i].Handle;
            return Ok();
        }

        public static RECERR kRecGetDCAlienClassHandle(IntPtr hProject, ref IntPtr hClass)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc == RECERR.REC_OK)
                hClass = p.Alien.Handle;
            return rc;
        }

        public static RECERR kRecAddDCClass(IntPtr hProject, string className, ref IntPtr hClass)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK)
                return rc;
            var c = NewDCClass(p, className);
            p.Classes.Add(c);
            p.Touch();
            hClass = c.Handle;
            return Ok();
        }

        public static RECERR kRecDeleteDCClass(IntPtr hClass)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc != RECERR.REC_OK)
                return rc;
            if (c == c.Project.Alien)
                return Fail(RECERR.ERR_PARAMETER, "the alien class cannot be deleted");
            foreach (var d in c.Documents)
                Drop(d.Handle);
            c.Project.Classes.Remove(c);
            c.Project.Touch();
            Drop(hClass);
            return Ok();
        }

        public static RECERR kRecGetDCClassName(IntPtr hClass, out string name)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            name = c == null ? null : c.Name;
            return rc;
        }

        public static RECERR kRecSetDCClassName(IntPtr hClass, string name)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc == RECERR.REC_OK)
            {
                c.Name = name;
                c.Project.Changed = true;
            }
            return rc;
        }

        /// <summary>The folder of a class: a folder named after it next to the project file.</summary>
        public static RECERR kRecGetDCClassFolder(IntPtr hClass, out string folder)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            folder = c == null ? null : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(c.Project.File)), c.Name);
            return rc;
        }

        public static RECERR kRecSetDCClassAttribute(IntPtr hClass, string key, string value)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc == RECERR.REC_OK)
            {
                c.Attributes.Set(key, value);
                c.Project.Changed = true;
            }
            return rc;
        }

        public static RECERR kRecGetDCClassAttribute(IntPtr hClass, string key, ref string value)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            return rc != RECERR.REC_OK ? rc : c.Attributes.Get(key, ref value);
        }

        public static RECERR kRecGetNextDCClassAttribute(IntPtr hClass, string lastKey, ref string key, ref string value)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            return rc != RECERR.REC_OK ? rc : c.Attributes.Next(lastKey, ref key, ref value);
        }

        public static RECERR kRecIsDCClassHidden(IntPtr hClass, ref bool hidden)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc == RECERR.REC_OK)
                hidden = c.Hidden;
            return rc;
        }

        static RECERR HideDCClass(IntPtr hClass, bool hidden)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc == RECERR.REC_OK && c.Hidden != hidden)
            {
                c.Hidden = hidden;
                c.Project.Touch();
            }
            return rc;
        }

        public static RECERR kRecHideDCClass(IntPtr hClass)
        {
            return HideDCClass(hClass, true);
        }

        public static RECERR kRecUnhideDCClass(IntPtr hClass)
        {
            return HideDCClass(hClass, false);
        }

        public static RECERR kRecGetDCClassNGrams(IntPtr hClass, LANGUAGES lang, ref string xml)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc == RECERR.REC_OK)
                xml = DCGetList(c.NGrams, lang, "ClassNgrams");
            return rc;
        }

        public static RECERR kRecSetDCClassNGrams(IntPtr hClass, LANGUAGES lang, string xml)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc == RECERR.REC_OK && (rc = DCSetList(c.NGrams, lang, xml)) == RECERR.REC_OK)
                c.Project.Changed = true;
            return rc;
        }

        public static RECERR kRecClearDCClassNGrams(IntPtr hClass, LANGUAGES lang)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc == RECERR.REC_OK && c.NGrams.Remove((int)lang))
                c.Project.Changed = true;
            return rc;
        }

        public static RECERR kRecGetDCClassWarnings(IntPtr hClass, ref string warnings)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc == RECERR.REC_OK)
                warnings = DCWarningsXml(DCClassWarnings(c).ToList());
            return rc;
        }

        // Documents

        public static RECERR kRecAddDCDocument(int sid, IntPtr hClass, string fileName, int page, ref IntPtr hDocument)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc != RECERR.REC_OK)
                return rc;
            string text;
            rc = DCFileText(fileName, page, out text);
            if (rc != RECERR.REC_OK)
                return rc;
            hDocument = NewDCDocument(c, Path.GetFullPath(fileName), page, text).Handle;
            c.Project.Touch();
            return Ok();
        }

        public static RECERR kRecDeleteDCDocument(IntPtr hDocument)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            d.Class.Documents.Remove(d);
            d.Class.Project.Touch();
            Drop(hDocument);
            return Ok();
        }

        public static RECERR kRecMoveDCDocument(IntPtr hDocument, IntPtr hClass)
        {
            DCDocumentData d;
            DCClassData c;
            RECERR rc = DCDocumentOf(hDocument, out d);
            if (rc != RECERR.REC_OK || (rc = DCClassOf(hClass, out c)) != RECERR.REC_OK)
                return rc;
            if (c.Project != d.Class.Project)
                return Fail(RECERR.ERR_PARAMETER, "the class is of another project");
            d.Class.Documents.Remove(d);
            d.Class = c;
            c.Documents.Add(d);
            c.Project.Touch();
            return Ok();
        }

        public static RECERR kRecGetFirstDCDocument(IntPtr hClass, ref IntPtr hDocument)
        {
            DCClassData c;
            RECERR rc = DCClassOf(hClass, out c);
            if (rc == RECERR.REC_OK)
                hDocument = c.Documents.Count == 0 ? IntPtr.Zero : c.Documents[0].Handle;
            return rc;
        }

        public static RECERR kRecGetNextDCDocument(IntPtr hDocument, ref IntPtr hNext)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            int i = d.Class.Documents.IndexOf(d) + 1;
            hNext = i >= d.Class.Documents.Count ? IntPtr.Zero : d.Class.Documents[i].Handle;
            return Ok();
        }

        public static RECERR kRecGetDCDocumentOriginalPath(IntPtr hDocument, ref string path, ref int page)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            if (rc == RECERR.REC_OK)
            {
                path = d.Path;
                page = d.Page;
            }
            return rc;
        }

        public static RECERR kRecSetDCDocumentAttribute(IntPtr hDocument, string key, string value)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            if (rc == RECERR.REC_OK)
            {
                d.Attributes.Set(key, value);
                d.Class.Project.Changed = true;
            }
            return rc;
        }

        public static RECERR kRecGetDCDocumentAttribute(IntPtr hDocument, string key, ref string value)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            return rc != RECERR.REC_OK ? rc : d.Attributes.Get(key, ref value);
        }

        public static RECERR kRecGetNextDCDocumentAttribute(IntPtr hDocument, string lastKey, ref string key, ref string value)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            return rc != RECERR.REC_OK ? rc : d.Attributes.Next(lastKey, ref key, ref value);
        }

        public static RECERR kRecIsDCDocumentHidden(IntPtr hDocument, ref bool hidden)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            if (rc == RECERR.REC_OK)
                hidden = d.Hidden;
            return rc;
        }

        static RECERR HideDCDocument(IntPtr hDocument, bool hidden)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            if (rc == RECERR.REC_OK && d.Hidden != hidden)
            {
                d.Hidden = hidden;
                d.Class.Project.Touch();
            }
            return rc;
        }

        public static RECERR kRecHideDCDocument(IntPtr hDocument)
        {
            return HideDCDocument(hDocument, true);
        }

        public static RECERR kRecUnhideDCDocument(IntPtr hDocument)
        {
            return HideDCDocument(hDocument, false);
        }

        public static RECERR kRecGetDCDocumentWarnings(IntPtr hDocument, ref string warnings)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            if (rc == RECERR.REC_OK)
                warnings = DCWarningsXml(DCDocWarnings(d).ToList());
            return rc;
        }

        /// <summary>A page with the image of the document's file page.</summary>
        public static RECERR kRecLoadDCImg(int sid, IntPtr hDocument, ref IntPtr hPage)
        {
            DCDocumentData d;
            RECERR rc = DCDocumentOf(hDocument, out d);
            if (rc != RECERR.REC_OK)
                return rc;
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            if (!File.Exists(d.Path))
                return NoFile(d.Path);
            Bitmap bmp = DCPageImage(d.Path, d.Page);
            if (bmp == null)
                return Fail(RECERR.ERR_FILE, "no image page " + d.Page + " in " + d.Path);
            hPage = NewHandle(new StubPage { SettingID = sid, Original = bmp, Current = (Bitmap)bmp.Clone() });
            return Ok();
        }

        // Classification

        /// <summary>Scores the project's visible classes for a text, best first.</summary>
        static RECERR DCClassify(IntPtr hProject, string text, ref IntPtr hBest, ref uint confidence, ref CLASSIFY_INFO[] matches, ref bool confident)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK)
                return rc;
            if (!p.Trained)
                return Fail(RECERR.ERR_NOT_INITIALIZED, "project is not trained");
            matches = DCScores(p, text);
            hBest = matches.Length == 0 || matches[0].confidency == 0 ? IntPtr.Zero : matches[0].classhandle;
            confidence = matches.Length == 0 ? 0 : matches[0].confidency;
            confident = hBest != IntPtr.Zero && confidence >= p.Threshold;
            return Ok();
        }

        static CLASSIFY_INFO[] DCScores(DCProjectData p, string text)
        {
            HashSet<string> words = p.Words(text);
            // This stub scores by word share alone and never reads the project's Classifier mask,
            // meta words or class n-grams, while in the engine the classifier setting decides how
            // a page is classified.
            return p.Classes.Where(c => !c.Hidden)
                .Select(c => new CLASSIFY_INFO
                {
                    classhandle = c.Handle,
                    confidency = words.Count == 0 ? 0 : (uint)(words.Count(c.Words.Contains) * 1000 / words.Count)
                })
                .OrderByDescending(m => m.confidency).ToArray();
        }

        public static RECERR kRecClassifyText(int sid, IntPtr hProject, string text, ref IntPtr hClass, ref uint confidence, ref CLASSIFY_INFO[] matches, ref bool confident)
        {
            return DCClassify(hProject, text, ref hClass, ref confidence, ref matches, ref confident);
        }

        /// <summary>Classifies a page by its letters' text.</summary>
        public static RECERR kRecClassifyPage(int sid, IntPtr hProject, IntPtr hPage, out IntPtr hClass, out uint confidence, out CLASSIFY_INFO[] matches, out bool confident)
        {
            hClass = IntPtr.Zero;
            confidence = 0;
            matches = new CLASSIFY_INFO[0];
            confident = false;
            StubPage page = StubPage.Of(hPage);
            if (page == null)
                return BadHandle(hPage);
            return DCClassify(hProject, page.Text(), ref hClass, ref confidence, ref matches, ref confident);
        }

        public static RECERR kRecClassifyDocument(int sid, IntPtr hProject, string fileName, int page, ref IntPtr hClass, ref uint confidence, ref CLASSIFY_INFO[] matches, ref bool confident)
        {
            string text;
            RECERR rc = DCFileText(fileName, page, out text);
            return rc != RECERR.REC_OK ? rc : DCClassify(hProject, text, ref hClass, ref confidence, ref matches, ref confident);
        }

        /// <summary>The text of a file page as read (DCTP_INPUT) or as the words classification uses.</summary>
        public static RECERR kRecGetDCTextProcessorResult(IntPtr hProject, string fileName, int page, int phase, ref string text)
        {
            DCProjectData p;
            string input;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK || (rc = DCFileText(fileName, page, out input)) != RECERR.REC_OK)
                return rc;
            if (phase == (int)DCTextProcessorPhase.DCTP_INPUT)
                text = input;
            else if (phase == (int)DCTextProcessorPhase.DCTP_WORDS)
                text = string.Join(" ", p.Words(input));
            else
                return Fail(RECERR.ERR_PARAMETER, "unknown text processor phase " + phase);
            return Ok();
        }

        /// <summary>Classifies a file page and writes the scores to a log file next to the project; gives its name.</summary>
        public static RECERR kRecGetDCLogFileName(IntPtr hProject, string fileName, int page, ref string logFile)
        {
            DCProjectData p;
            string text;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK || (rc = DCFileText(fileName, page, out text)) != RECERR.REC_OK)
                return rc;
            string log = Path.ChangeExtension(Path.GetFullPath(p.File), null) + "_" + Path.GetFileNameWithoutExtension(fileName) + "_" + page + ".log.xml";
            var xe = new XElement("DCLog", new XAttribute("file", fileName), new XAttribute("page", page),
                DCScores(p, text).Select(m => new XElement("Match", new XAttribute("class", Get<DCClassData>(m.classhandle).Name), new XAttribute("confidence", m.confidency))));
            try
            {
                xe.Save(log);
            }
            catch (Exception e)
            {
                return Fail(RECERR.ERR_FILE, "cannot write " + log + " (" + e.Message + ")");
            }
            logFile = log;
            return Ok();
        }

        /// <summary>
        /// The class chosen for a prediction (the alien class when the confidence is under the
        /// threshold, except in separation projects) and how it compares with the target class.
        /// </summary>
        static DCMatchDecision DCDecide(DCProjectType type, DCClassData predicted, int confidence, DCClassData target, int threshold, out DCClassData selected)
        {
            DCClassData alien = predicted != null ? predicted.Project.Alien : target != null ? target.Project.Alien : null;
            selected = predicted != null && (confidence >= threshold || type == DCProjectType.DCPT_SEPARATION) ? predicted : alien;
            bool targetAlien = target == null || target == alien;
            if (selected == null || selected == alien)
                return targetAlien ? DCMatchDecision.DCMD_CORRECT : DCMatchDecision.DCMD_FALSE_NEGATIVE;
            if (targetAlien)
                return DCMatchDecision.DCMD_FALSE_POSITIVE;
            return selected == target ? DCMatchDecision.DCMD_CORRECT : DCMatchDecision.DCMD_MISCLASSIFIED;
        }

        public static RECERR kRecEvalDCMatchInfo(int projectType, IntPtr hPredicted, int confidence, IntPtr hTarget, int threshold, out int decision, out IntPtr hSelected)
        {
            decision = (int)DCMatchDecision.DCMD_UNDEFINED;
            hSelected = IntPtr.Zero;
            DCClassData predicted = Get<DCClassData>(hPredicted), target = Get<DCClassData>(hTarget), selected;
            if (hPredicted != IntPtr.Zero && predicted == null)
                return BadHandle(hPredicted);
            if (hTarget != IntPtr.Zero && target == null)
                return BadHandle(hTarget);
            decision = (int)DCDecide((DCProjectType)projectType, predicted, confidence, target, threshold, out selected);
            hSelected = selected == null ? IntPtr.Zero : selected.Handle;
            return Ok();
        }

        /// <summary>
        /// The threshold (0..1000) with the least weighted cost of misclassified, false negative
        /// and false positive decisions over the project's visible training documents.
        /// </summary>
        public static RECERR kRecCalculateBestDCConfidence(int sid, IntPtr hProject, double wMisClassified, double wFalseNegative, double wFalsePositive, ref int confidenceLevel)
        {
            DCProjectData p;
            RECERR rc = DCProjectOf(hProject, out p);
            if (rc != RECERR.REC_OK)
                return rc;
            if (!p.Trained)
                return Fail(RECERR.ERR_NOT_INITIALIZED, "project is not trained");
            var results = p.AllClasses().Where(c => !c.Hidden).SelectMany(c => c.Documents.Where(d => !d.Hidden).Select(d => new { Target = c, Scores = DCScores(p, d.Text) })).ToList();
            double best = double.MaxValue;
            for (int t = 0; t <= 1000; t++)
            {
                double cost = 0;
                foreach (var r in results)
                {
                    DCClassData selected;
                    DCClassData predicted = r.Scores.Length == 0 || r.Scores[0].confidency == 0 ? null : Get<DCClassData>(r.Scores[0].classhandle);
                    int conf = r.Scores.Length == 0 ? 0 : (int)r.Scores[0].confidency;
                    switch (DCDecide(DCProjectType.DCPT_CLASSIFICATION, predicted, conf, r.Target, t, out selected))
                    {
                        case DCMatchDecision.DCMD_MISCLASSIFIED: cost += wMisClassified; break;
                        case DCMatchDecision.DCMD_FALSE_NEGATIVE: cost += wFalseNegative; break;
                        case DCMatchDecision.DCMD_FALSE_POSITIVE: cost += wFalsePositive; break;
                    }
                }
                if (cost < best)
                {
                    best = cost;
                    confidenceLevel = t;
                }
            }
            return Ok();
        }

        /// <summary>The extensions of the image file formats set in format, separated by ';'.</summary>
        public static RECERR kRecGetImgFileExtensions(IMF_FORMAT format, out string extensions)
        {
            var list = new List<string>();
            foreach (IMF_FORMAT f in Enum.GetValues(typeof(IMF_FORMAT)))
            {
                long v = Convert.ToInt64(f);
                if (v == 0 || (Convert.ToInt64(format) & v) != v || !f.ToString().StartsWith("RF_"))
                    continue;
                string ext = f.ToString().Substring(3).ToLowerInvariant();
                list.Add("*." + ext);
                if (ext == "jpeg")
                    list.Add("*.jpg");
                if (ext == "tif")
                    list.Add("*.tiff");
            }
            extensions = string.Join(";", list);
            return list.Count == 0 ? Fail(RECERR.ERR_PARAMETER, "no image file format in " + format) : Ok();
        }
    }
}
