/*
 * Stand-in of the native OCR engine's C API (no OCR, no scanner hardware). It keeps its state in
 * memory and in the files it is given. This part holds user dictionaries: the dictionary named by
 * a collection's "UserDictionary" setting is opened for maintenance, its items (text and
 * attribute) are kept in memory while it is open, and a dictionary file is plain text with one
 * item per line: the text, a tab, the attribute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    /// <summary>A user dictionary open for maintenance.</summary>
    internal class StubUserDictionary
    {
        internal string File;
        internal List<KeyValuePair<string, uint>> Items = new List<KeyValuePair<string, uint>>();
        internal bool Changed;
    }

    public static partial class RecAPI
    {
        // Open dictionaries by settings collection.
        static readonly Dictionary<int, StubUserDictionary> userDictionaries = new Dictionary<int, StubUserDictionary>();

        public static RECERR kRecSetUserDictionary(int sid, string name) => SetSetting(sid, "UserDictionary", name);

        static RECERR OpenUD(int sid, out StubUserDictionary ud)
        {
            lock (sync)
                userDictionaries.TryGetValue(sid, out ud);
            return ud != null ? Ok() : Fail(RECERR.ERR_NOT_INITIALIZED, "no user dictionary open for collection " + sid);
        }

        /// <summary>Reads items "text[TAB attribute]" from a file; separators, when given, split lines into words.</summary>
        static RECERR ReadUDItems(string filename, string separators, List<KeyValuePair<string, uint>> items)
        {
            if (filename == null || !System.IO.File.Exists(filename))
                return NoFile(filename);
            foreach (string line in System.IO.File.ReadAllLines(filename))
            {
                int tab = line.LastIndexOf('\t');
                uint attrib = 0;
                string text = line;
                if (tab >= 0 && uint.TryParse(line.Substring(tab + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out attrib))
                    text = line.Substring(0, tab);
                string[] words = separators == null ? new[] { text } : text.Split(separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string word in words)
                    if (word.Length > 0 && !items.Contains(new KeyValuePair<string, uint>(word, attrib)))
                        items.Add(new KeyValuePair<string, uint>(word, attrib));
            }
            return Ok();
        }

        /// <summary>
        /// Opens the dictionary named by the collection's "UserDictionary" setting; a file that does
        /// not exist yet (in an existing folder) gives an empty dictionary, written by kRecSaveUD.
        /// </summary>
        public static RECERR kRecOpenMaintenanceUD(int sid)
        {
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            string name = GetSetting(sid, "UserDictionary", (string)null);
            if (string.IsNullOrEmpty(name))
                return Fail(RECERR.ERR_PARAMETER, "no user dictionary set for collection " + sid);
            StubUserDictionary ud = new StubUserDictionary { File = Path.GetFullPath(name) };
            if (System.IO.File.Exists(ud.File))
            {
                RECERR rc = ReadUDItems(ud.File, null, ud.Items);
                if (rc < 0)
                    return rc;
            }
            else if (!Directory.Exists(Path.GetDirectoryName(ud.File)))
                return NoFile(name);
            lock (sync)
            {
                if (userDictionaries.ContainsKey(sid))
                    return Fail(RECERR.ERR_PARAMETER, "a user dictionary is already open for collection " + sid);
                userDictionaries[sid] = ud;
            }
            return Ok();
        }

        /// <summary>Closes the dictionary; changes not saved are dropped.</summary>
        public static RECERR kRecCloseMaintenanceUD(int sid)
        {
            lock (sync)
                if (!userDictionaries.Remove(sid))
                    return Fail(RECERR.ERR_NOT_INITIALIZED, "no user dictionary open for collection " + sid);
            return Ok();
        }

        public static RECERR kRecGetUDState(int sid, ref bool changed)
        {
            StubUserDictionary ud;
            RECERR rc = OpenUD(sid, out ud);
            if (rc == RECERR.REC_OK)
                changed = ud.Changed;
            return rc;
        }

        /// <summary>Writes the items to filename (the dictionary's own file when null or empty).</summary>
        public static RECERR kRecSaveUD(int sid, string filename, UDSAVESTYLE style)
        {
            StubUserDictionary ud;
            RECERR rc = OpenUD(sid, out ud);
            if (rc < 0)
                return rc;
            if (style != UDSAVESTYLE.UDSAVE_TEXT && style != UDSAVESTYLE.UDSAVE_SORTED)
                return Fail(RECERR.ERR_PARAMETER, "unknown save style " + style);
            IEnumerable<KeyValuePair<string, uint>> items = ud.Items;
            if (style == UDSAVESTYLE.UDSAVE_SORTED)
                items = items.OrderBy(i => i.Key, StringComparer.Ordinal).ThenBy(i => i.Value);
            try
            {
                System.IO.File.WriteAllLines(string.IsNullOrEmpty(filename) ? ud.File : filename, items.Select(i => i.Key + "\t" + i.Value.ToString(CultureInfo.InvariantCulture)));
            }
            catch (Exception e)
            {
                return Fail(RECERR.ERR_FILE, "cannot write " + filename + ": " + e.Message);
            }
            ud.Changed = false;
            return Ok();
        }

        /// <summary>Adds the items of a dictionary file; replace drops the present items first.</summary>
        public static RECERR kRecAddListUD(int sid, string filename, string separators, bool replace)
        {
            StubUserDictionary ud;
            RECERR rc = OpenUD(sid, out ud);
            if (rc < 0)
                return rc;
            List<KeyValuePair<string, uint>> items = replace ? new List<KeyValuePair<string, uint>>() : new List<KeyValuePair<string, uint>>(ud.Items);
            rc = ReadUDItems(filename, separators, items);
            if (rc < 0)
                return rc;
            ud.Changed |= !items.SequenceEqual(ud.Items);
            ud.Items = items;
            return Ok();
        }

        public static RECERR kRecAddItemUD(int sid, string item, uint attrib)
        {
            StubUserDictionary ud;
            RECERR rc = OpenUD(sid, out ud);
            if (rc < 0)
                return rc;
            if (string.IsNullOrEmpty(item))
                return Fail(RECERR.ERR_PARAMETER, "empty user dictionary item");
            KeyValuePair<string, uint> pair = new KeyValuePair<string, uint>(item, attrib);
            if (!ud.Items.Contains(pair))
            {
                ud.Items.Add(pair);
                ud.Changed = true;
            }
            return Ok();
        }

        public static RECERR kRecDeleteItemUD(int sid, string item, uint attrib)
        {
            StubUserDictionary ud;
            RECERR rc = OpenUD(sid, out ud);
            if (rc < 0)
                return rc;
            if (!ud.Items.Remove(new KeyValuePair<string, uint>(item, attrib)))
                return Fail(RECERR.ERR_NOT_FOUND, "no user dictionary item " + item + " with attribute " + attrib);
            ud.Changed = true;
            return Ok();
        }

        public static RECERR kRecGetItemCount(int sid, ref UIntPtr count)
        {
            StubUserDictionary ud;
            RECERR rc = OpenUD(sid, out ud);
            if (rc == RECERR.REC_OK)
                count = new UIntPtr((uint)ud.Items.Count);
            return rc;
        }

        public static RECERR kRecGetAllItemsUD(int sid, out string[] items, out uint[] attribs)
        {
            StubUserDictionary ud;
            RECERR rc = OpenUD(sid, out ud);
            items = rc < 0 ? null : ud.Items.Select(i => i.Key).ToArray();
            attribs = rc < 0 ? null : ud.Items.Select(i => i.Value).ToArray();
            return rc;
        }
    }
}
