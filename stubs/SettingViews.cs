/*
 * Stand-in of the native OCR engine's C API (no OCR, no scanner hardware). It keeps its state in
 * memory and in the files it is given. This part holds the barcode type tables, the output code
 * page (conversions through System.Text.Encoding), the spell checker language and the vertical
 * dictionaries of a settings collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    public static partial class RecAPI
    {
        const int BarSlots = 41;
        static readonly string[] verticalTopics = { "Legal", "Medical", "Financial" };

        static bool KnownBar(int i)
        {
            return i > 0 && Enum.IsDefined(typeof(BAR_TYPE), i);
        }

        static bool TwoDimensional(BAR_TYPE t)
        {
            return t == BAR_TYPE.BAR_PDF417 || t == BAR_TYPE.BAR_QR || t == BAR_TYPE.BAR_DATAMATRIX;
        }

        /// <summary>The collection's table; every known type is on until a table is set.</summary>
        static BAR_ENA[] BarTable(int sid)
        {
            BAR_ENA[] table = GetSetting<BAR_ENA[]>(sid, "BarTypes", null);
            if (table == null)
            {
                table = new BAR_ENA[BarSlots];
                for (int i = 0; i < BarSlots; i++)
                    table[i] = KnownBar(i) ? BAR_ENA.TRUE : BAR_ENA.FALSE;
            }
            return (BAR_ENA[])table.Clone();
        }

        public static RECERR kRecSetBarTypes(int sid, BAR_ENA[] value)
        {
            if (value == null || value.Length < BarSlots)
                return Fail(RECERR.ERR_PARAMETER, "barcode table needs " + BarSlots + " slots");
            return SetSetting(sid, "BarTypes", value.Clone());
        }

        public static RECERR kRecGetBarTypes(int sid, out BAR_ENA[] value)
        {
            value = null;
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            value = BarTable(sid);
            return Ok();
        }

        /// <summary>The enabled types the engine finds by itself: the one-dimensional ones.</summary>
        public static RECERR kRecGetAutoBarTypes(int sid, out BAR_ENA[] value)
        {
            RECERR rc = kRecGetBarTypes(sid, out value);
            if (value != null)
                for (int i = 0; i < BarSlots; i++)
                    if (TwoDimensional((BAR_TYPE)i))
                        value[i] = BAR_ENA.FALSE;
            return rc;
        }

        public static RECERR kRecGetBarTypeName(BAR_TYPE type, out string name)
        {
            name = null;
            if (!KnownBar((int)type))
                return Fail(RECERR.ERR_PARAMETER, "unknown barcode type " + (int)type);
            name = type.ToString().Substring(4).Replace('_', '-');
            return Ok();
        }

        public static RECERR kRecGetBarInfo(BAR_TYPE type, out BAR_INFO info)
        {
            info = new BAR_INFO();
            if (!KnownBar((int)type))
                return Fail(RECERR.ERR_PARAMETER, "unknown barcode type " + (int)type);
            info.TwoDimensional = TwoDimensional(type);
            info.Checksum = info.TwoDimensional || type == BAR_TYPE.BAR_EAN || type == BAR_TYPE.BAR_UPC_A
                || type == BAR_TYPE.BAR_UPC_E || type == BAR_TYPE.BAR_CODE93 || type == BAR_TYPE.BAR_CODE128;
            return Ok();
        }

        /// <summary>
        /// Marks in result the usable types of check (together with previous): known types are
        /// usable, BAR_UNKNOWN (detect any) only when it is the only type on.
        /// </summary>
        public static RECERR kRecCheckBarTypes(int sid, BAR_ENA[] check, BAR_ENA[] result, BAR_ENA[] previous)
        {
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            if (check == null)
                return Fail(RECERR.ERR_PARAMETER, "no barcode table");
            int on = 0;
            for (int i = 0; i < check.Length; i++)
                if (check[i] == BAR_ENA.TRUE || (previous != null && i < previous.Length && previous[i] == BAR_ENA.TRUE))
                    on++;
            bool all = true;
            for (int i = 0; i < check.Length; i++)
            {
                if (check[i] != BAR_ENA.TRUE)
                    continue;
                bool ok = i == 0 ? on == 1 : KnownBar(i);
                if (result != null && i < result.Length)
                    result[i] = ok ? BAR_ENA.TRUE : BAR_ENA.FALSE;
                all &= ok;
            }
            return all ? Ok() : Fail(RECERR.ERR_PARAMETER, "barcode types cannot be used together");
        }

        internal static Encoding CodePage(int sid)
        {
            string name = GetSetting(sid, "CodePage", "windows-1252");
            return Encoding.GetEncoding(name, new EncoderReplacementFallback("\u001a"), new DecoderReplacementFallback("\u001a"));
        }

        public static RECERR kRecSetCodePage(int sid, string name)
        {
            try
            {
                Encoding.GetEncoding(name);
            }
            catch (Exception)
            {
                return Fail(RECERR.ERR_PARAMETER, "unknown code page: " + name);
            }
            return SetSetting(sid, "CodePage", name);
        }

        public static RECERR kRecGetCodePage(int sid, out string name)
        {
            name = null;
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            name = GetSetting(sid, "CodePage", "windows-1252");
            return Ok();
        }

        public static RECERR kRecGetAllCodePages(out string[] names)
        {
            names = Encoding.GetEncodings().Select(e => e.Name).ToArray();
            return Ok();
        }

        public static RECERR kRecGetCodePageInfo(string name, out string description, out OUTCODEPAGETYPE type)
        {
            description = null;
            type = OUTCODEPAGETYPE.CODEPAGE_ANSI;
            Encoding enc;
            try
            {
                enc = Encoding.GetEncoding(name);
            }
            catch (Exception)
            {
                return Fail(RECERR.ERR_PARAMETER, "unknown code page: " + name);
            }
            string web = enc.WebName.ToLowerInvariant();
            description = enc.EncodingName;
            if (web.StartsWith("utf"))
                type = OUTCODEPAGETYPE.CODEPAGE_UNICODE;
            else if (web.StartsWith("ibm") || web.StartsWith("cp") || web.StartsWith("dos-"))
                type = OUTCODEPAGETYPE.CODEPAGE_DOS;
            else if (web.StartsWith("x-mac") || web == "macintosh")
                type = OUTCODEPAGETYPE.CODEPAGE_MAC;
            return Ok();
        }

        /// <summary>Appends the characters of the collection's pages that its code page lacks.</summary>
        public static RECERR kRecCheckCodePage(int sid, StringBuilder missing)
        {
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            Encoding enc = CodePage(sid);
            List<StubPage> pages;
            lock (sync)
                pages = handles.Values.OfType<StubPage>().Where(p => p.SettingID == sid).ToList();
            foreach (char c in string.Concat(pages.Select(p => p.Text())))
            {
                string s = c.ToString();
                if (enc.GetString(enc.GetBytes(s)) != s && missing.ToString().IndexOf(c) < 0)
                    missing.Append(c);
            }
            return Ok();
        }

        public static RECERR kRecConvertCodePage2Unicode(int sid, byte[] chars, ref UIntPtr bufflen, out char unicode)
        {
            unicode = '\0';
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            Decoder decoder = CodePage(sid).GetDecoder();
            char[] buf = new char[4];
            int len = Math.Min(chars == null ? 0 : chars.Length, (int)bufflen.ToUInt32());
            for (int i = 0; i < len; i++)
            {
                if (decoder.GetChars(chars, i, 1, buf, 0, false) > 0)
                {
                    unicode = buf[0];
                    bufflen = new UIntPtr((uint)(i + 1));
                    return Ok();
                }
            }
            return Fail(RECERR.ERR_PARAMETER, "no complete character in the bytes");
        }

        public static RECERR kRecConvertUnicode2CodePage(int sid, char unicode, out byte[] chars)
        {
            chars = null;
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            chars = CodePage(sid).GetBytes(new[] { unicode });
            return Ok();
        }

        public static RECERR kRecSetSpell(int sid, bool value) => SetSetting(sid, "Spell", value);
        public static RECERR kRecGetSpell(int sid, ref bool value) => GetSetting(sid, "Spell", ref value);

        /// <summary>The languages a culture is known for (see Settings.LanguageInfo).</summary>
        static LANGUAGES[] SpellLanguages()
        {
            return Enum.GetValues(typeof(LANGUAGES)).Cast<LANGUAGES>()
                .Where(l => !Normenex.OmniPage.CSDK.CAPI.Settings.LanguageInfo(l).Equals(CultureInfo.InvariantCulture)).ToArray();
        }

        public static RECERR kRecGetAllSpellLanguages(ref LANGUAGES[] languages)
        {
            languages = SpellLanguages();
            return Ok();
        }

        public static RECERR kRecSetSpellLanguage(int sid, LANGUAGES value)
        {
            if (Array.IndexOf(SpellLanguages(), value) < 0)
                return Fail(RECERR.ERR_PARAMETER, "no spell checker for language " + (int)value);
            return SetSetting(sid, "SpellLanguage", value);
        }

        /// <summary>English until a spell language is set.</summary>
        public static RECERR kRecGetSpellLanguage(int sid, ref LANGUAGES value)
        {
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            value = GetSetting(sid, "SpellLanguage", LANGUAGES.LANG_ENG);
            return Ok();
        }

        /// <summary>Lists one dictionary per topic and spell language, named "topic (language)".</summary>
        public static RECERR kRecGetAllVerticalDicts(ref LANGUAGES[] languages, ref string[] dictionaries)
        {
            LANGUAGES[] langs = SpellLanguages();
            languages = langs.SelectMany(l => verticalTopics.Select(t => l)).ToArray();
            dictionaries = langs.SelectMany(l => verticalTopics.Select(t => t + " (" + Normenex.OmniPage.CSDK.CAPI.Settings.LanguageInfo(l).EnglishName + ")")).ToArray();
            return Ok();
        }

        public static RECERR kRecSetVerticalDictionaries(int sid, string[] value)
        {
            LANGUAGES[] langs = null;
            string[] all = null;
            kRecGetAllVerticalDicts(ref langs, ref all);
            string unknown = (value == null ? new string[0] : value).FirstOrDefault(d => Array.IndexOf(all, d) < 0);
            if (unknown != null)
                return Fail(RECERR.ERR_NOT_FOUND, "no vertical dictionary " + unknown);
            return SetSetting(sid, "VerticalDictionaries", value == null ? new string[0] : (string[])value.Clone());
        }

        public static RECERR kRecGetVerticalDictionaries(int sid, ref string[] value)
        {
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            value = (string[])GetSetting(sid, "VerticalDictionaries", new string[0]).Clone();
            return Ok();
        }
    }

    /// <summary>Language facts of the stand-in engine.</summary>
    public static class Settings
    {
        static readonly Dictionary<string, string> cultures = new Dictionary<string, string>
        {
            { "ENG", "en" }, { "GER", "de" }, { "FRE", "fr" }, { "DUT", "nl" }, { "NOR", "nb" },
            { "SWE", "sv" }, { "FIN", "fi" }, { "DAN", "da" }, { "ICE", "is" }, { "POR", "pt" },
            { "SPA", "es" }, { "CAT", "ca" }, { "GAL", "gl" }, { "ITA", "it" }, { "MAL", "ms" },
            { "GRE", "el" }, { "POL", "pl" }, { "CZH", "cs" }, { "SLK", "sk" }, { "HUN", "hu" },
            { "SLN", "sl" }, { "CRO", "hr" }, { "ROM", "ro" }, { "ALB", "sq" }, { "TUR", "tr" },
            { "EST", "et" }, { "LAT", "lv" }, { "LIT", "lt" }, { "RUS", "ru" }, { "UKR", "uk" },
            { "BUL", "bg" },
        };

        /// <summary>The culture of a recognition language; the invariant culture when unknown.</summary>
        public static CultureInfo LanguageInfo(LANGUAGES lang)
        {
            string name = lang.ToString();
            string culture;
            if (name.StartsWith("LANG_") && cultures.TryGetValue(name.Substring(5), out culture))
                return CultureInfo.GetCultureInfo(culture);
            return CultureInfo.InvariantCulture;
        }
    }
}
