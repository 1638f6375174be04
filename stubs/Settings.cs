/*
 * Stand-in of the native OCR engine's C API: no OCR and no scanner hardware; it keeps its state in
 * memory and in the files it is given. This part holds the settings calls of SettingCollection:
 * each kRecSet/kRecGet pair round-trips through the core settings store under the call's name
 * without kRecSet/kRecGet, a settings file holds lines "Key=Value" (values of several-value calls
 * separated by commas), and page processing writes a plain text document listing the pages it
 * processed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    public static partial class RecAPI
    {
        // Single-value settings: the key is the call's name without kRecSet/kRecGet.
        public static RECERR kRecSetTimeOut(int sid, uint value) => SetSetting(sid, "TimeOut", value);
        public static RECERR kRecGetTimeOut(int sid, ref uint value) => GetSetting(sid, "TimeOut", ref value);
        public static RECERR kRecSetNongriddedTableDetect(int sid, bool value) => SetSetting(sid, "NongriddedTableDetect", value);
        public static RECERR kRecGetNongriddedTableDetect(int sid, ref bool value) => GetSetting(sid, "NongriddedTableDetect", ref value);
        public static RECERR kRecSetForceSingleColumn(int sid, bool value) => SetSetting(sid, "ForceSingleColumn", value);
        public static RECERR kRecGetForceSingleColumn(int sid, ref bool value) => GetSetting(sid, "ForceSingleColumn", ref value);
        public static RECERR kRecSetPageDescription(int sid, PAGEDESCRIPTION value) => SetSetting(sid, "PageDescription", value);
        public static RECERR kRecGetPageDescription(int sid, ref PAGEDESCRIPTION value) => GetSetting(sid, "PageDescription", ref value);
        public static RECERR kRecSetImgDownsample(int sid, bool value) => SetSetting(sid, "ImgDownsample", value);
        public static RECERR kRecGetImgDownsample(int sid, ref bool value) => GetSetting(sid, "ImgDownsample", ref value);
        public static RECERR kRecSetPreserveOriginalImg(int sid, bool value) => SetSetting(sid, "PreserveOriginalImg", value);
        public static RECERR kRecGetPreserveOriginalImg(int sid, ref bool value) => GetSetting(sid, "PreserveOriginalImg", ref value);
        public static RECERR kRecSetFaxCorrection(int sid, bool value) => SetSetting(sid, "FaxCorrection", value);
        public static RECERR kRecGetFaxCorrection(int sid, ref bool value) => GetSetting(sid, "FaxCorrection", ref value);
        public static RECERR kRecSetImgBinarizationMode(int sid, IMG_CONVERSION value) => SetSetting(sid, "ImgBinarizationMode", value);
        public static RECERR kRecGetImgBinarizationMode(int sid, ref IMG_CONVERSION value) => GetSetting(sid, "ImgBinarizationMode", ref value);
        public static RECERR kRecSetImgBrightness(int sid, int value) => SetSetting(sid, "ImgBrightness", value);
        public static RECERR kRecGetImgBrightness(int sid, ref int value) => GetSetting(sid, "ImgBrightness", ref value);
        public static RECERR kRecSetImgThreshold(int sid, int value) => SetSetting(sid, "ImgThreshold", value);
        public static RECERR kRecGetImgThreshold(int sid, ref int value) => GetSetting(sid, "ImgThreshold", ref value);
        public static RECERR kRecSetImgInvert(int sid, IMG_INVERT value) => SetSetting(sid, "ImgInvert", value);
        public static RECERR kRecGetImgInvert(int sid, ref IMG_INVERT value) => GetSetting(sid, "ImgInvert", ref value);
        public static RECERR kRecSetImgDeskew(int sid, IMG_DESKEW value) => SetSetting(sid, "ImgDeskew", value);
        public static RECERR kRecGetImgDeskew(int sid, ref IMG_DESKEW value) => GetSetting(sid, "ImgDeskew", ref value);
        public static RECERR kRecSetImgSlope(int sid, int value) => SetSetting(sid, "ImgSlope", value);
        public static RECERR kRecGetImgSlope(int sid, ref int value) => GetSetting(sid, "ImgSlope", ref value);
        public static RECERR kRecSetImgRotation(int sid, IMG_ROTATE value) => SetSetting(sid, "ImgRotation", value);
        public static RECERR kRecGetImgRotation(int sid, ref IMG_ROTATE value) => GetSetting(sid, "ImgRotation", ref value);
        public static RECERR kRecSetImgStretchMode(int sid, IMG_STRETCHMODE value) => SetSetting(sid, "ImgStretchMode", value);
        public static RECERR kRecGetImgStretchMode(int sid, ref IMG_STRETCHMODE value) => GetSetting(sid, "ImgStretchMode", ref value);
        public static RECERR kRecSetImgResolEnhancement(int sid, IMG_RESENH value) => SetSetting(sid, "ImgResolEnhancement", value);
        public static RECERR kRecGetImgResolEnhancement(int sid, ref IMG_RESENH value) => GetSetting(sid, "ImgResolEnhancement", ref value);
        public static RECERR kRecSetImgDespeckleMode(int sid, bool value) => SetSetting(sid, "ImgDespeckleMode", value);
        public static RECERR kRecGetImgDespeckleMode(int sid, ref bool value) => GetSetting(sid, "ImgDespeckleMode", ref value);
        public static RECERR kRecSetImgConvMode(int sid, IMG_CONVERSION value) => SetSetting(sid, "ImgConvMode", value);
        public static RECERR kRecGetImgConvMode(int sid, ref IMG_CONVERSION value) => GetSetting(sid, "ImgConvMode", ref value);
        public static RECERR kRecSetDecompMethod(int sid, IMG_DECOMP value) => SetSetting(sid, "DecompMethod", value);
        public static RECERR kRecGetDecompMethod(int sid, ref IMG_DECOMP value) => GetSetting(sid, "DecompMethod", ref value);
        public static RECERR kRecSetDefaultFilter(int sid, CHR_FILTER value) => SetSetting(sid, "DefaultFilter", value);
        public static RECERR kRecGetDefaultFilter(int sid, ref CHR_FILTER value) => GetSetting(sid, "DefaultFilter", ref value);
        public static RECERR kRecSetTrainingFileName(int sid, string value) => SetSetting(sid, "TrainingFileName", value);
        public static RECERR kRecGetTrainingFileName(int sid, ref string value) => GetSetting(sid, "TrainingFileName", ref value);
        public static RECERR kRecSetRMTradeoff(int sid, RMTRADEOFF value) => SetSetting(sid, "RMTradeoff", value);
        public static RECERR kRecGetRMTradeoff(int sid, ref RMTRADEOFF value) => GetSetting(sid, "RMTradeoff", ref value);
        public static RECERR kRecSetDefaultFillingMethod(int sid, FILLINGMETHOD value) => SetSetting(sid, "DefaultFillingMethod", value);
        public static RECERR kRecGetDefaultFillingMethod(int sid, ref FILLINGMETHOD value) => GetSetting(sid, "DefaultFillingMethod", ref value);
        public static RECERR kRecSetDTXTFormat(int sid, DTXTOUTPUTFORMATS value) => SetSetting(sid, "DTXTFormat", value);
        public static RECERR kRecGetDTXTFormat(int sid, ref DTXTOUTPUTFORMATS value) => GetSetting(sid, "DTXTFormat", ref value);
        public static RECERR kRecSetPdfTagInfo(int sid, bool value) => SetSetting(sid, "PdfTagInfo", value);
        public static RECERR kRecGetPdfTagInfo(int sid, ref bool value) => GetSetting(sid, "PdfTagInfo", ref value);
        public static RECERR kRecSetRetainColor(int sid, RETAINCOLOR value) => SetSetting(sid, "RetainColor", value);
        public static RECERR kRecGetRetainColor(int sid, ref RETAINCOLOR value) => GetSetting(sid, "RetainColor", ref value);
        public static RECERR kRecSetMorFaxed(int sid, bool value) => SetSetting(sid, "MorFaxed", value);
        public static RECERR kRecGetMorFaxed(int sid, ref bool value) => GetSetting(sid, "MorFaxed", ref value);
        public static RECERR kRecSetHnrStyle(int sid, HNR_STYLE value) => SetSetting(sid, "HnrStyle", value);
        public static RECERR kRecGetHnrStyle(int sid, ref HNR_STYLE value) => GetSetting(sid, "HnrStyle", ref value);
        public static RECERR kRecSetJPGQuality(int sid, int value) => SetSetting(sid, "JPGQuality", value);
        public static RECERR kRecGetJPGQuality(int sid, ref int value) => GetSetting(sid, "JPGQuality", ref value);
        public static RECERR kRecSetJPGCodingFlags(int sid, JPG_CODING_FLAGS value) => SetSetting(sid, "JPGCodingFlags", value);
        public static RECERR kRecGetJPGCodingFlags(int sid, ref JPG_CODING_FLAGS value) => GetSetting(sid, "JPGCodingFlags", ref value);
        public static RECERR kRecSetRejectionSymbol(int sid, char value) => SetSetting(sid, "RejectionSymbol", value);
        public static RECERR kRecGetRejectionSymbol(int sid, ref char value) => GetSetting(sid, "RejectionSymbol", ref value);
        public static RECERR kRecSetMissingSymbol(int sid, char value) => SetSetting(sid, "MissingSymbol", value);
        public static RECERR kRecGetMissingSymbol(int sid, ref char value) => GetSetting(sid, "MissingSymbol", ref value);
        public static RECERR kRecSetWMPQuality(int sid, int value) => SetSetting(sid, "WMPQuality", value);
        public static RECERR kRecGetWMPQuality(int sid, ref int value) => GetSetting(sid, "WMPQuality", ref value);
        public static RECERR kRecSetJPGGrayQualityMult(int sid, double value) => SetSetting(sid, "JPGGrayQualityMult", value);
        public static RECERR kRecGetJPGGrayQualityMult(int sid, ref double value) => GetSetting(sid, "JPGGrayQualityMult", ref value);
        public static RECERR kRecSetJP2KQualityModeIsSlopeThrBased(int sid, bool value) => SetSetting(sid, "JP2KQualityModeIsSlopeThrBased", value);
        public static RECERR kRecGetJP2KQualityModeIsSlopeThrBased(int sid, ref bool value) => GetSetting(sid, "JP2KQualityModeIsSlopeThrBased", ref value);
        public static RECERR kRecSetJP2KAlternativeCfg(int sid, bool value) => SetSetting(sid, "JP2KAlternativeCfg", value);
        public static RECERR kRecGetJP2KAlternativeCfg(int sid, ref bool value) => GetSetting(sid, "JP2KAlternativeCfg", ref value);
        public static RECERR kRecSetCompressionTradeoff(int sid, COMPRESSION_TRADEOFF value) => SetSetting(sid, "CompressionTradeoff", value);
        public static RECERR kRecGetCompressionTradeoff(int sid, ref COMPRESSION_TRADEOFF value) => GetSetting(sid, "CompressionTradeoff", ref value);
        public static RECERR kRecSetCompressionLevel(int sid, int value) => SetSetting(sid, "CompressionLevel", value);
        public static RECERR kRecGetCompressionLevel(int sid, ref int value) => GetSetting(sid, "CompressionLevel", ref value);
        public static RECERR kRecSetImfLoadFlags(int sid, uint value) => SetSetting(sid, "ImfLoadFlags", value);
        public static RECERR kRecGetImfLoadFlags(int sid, ref uint value) => GetSetting(sid, "ImfLoadFlags", ref value);

        public static RECERR kRecGetUserDictionary(int sid, ref string value) => GetSetting(sid, "UserDictionary", ref value);

        public static RECERR kRecSetFilterPlus(int sid, string value) => SetSetting(sid, "FilterPlus", value);

        /// <summary>Appends the filter to the caller's buffer.</summary>
        public static RECERR kRecGetFilterPlus(int sid, StringBuilder buffer)
        {
            if (buffer == null)
                return Fail(RECERR.ERR_PARAMETER, "no buffer for the filter");
            string value = null;
            RECERR rc = GetSetting(sid, "FilterPlus", ref value);
            buffer.Append(value);
            return rc;
        }

        /// <summary>The user interface language is engine-wide: it is kept in the default collection.</summary>
        public static RECERR kRecSetUILang(string value) => SetSetting(0, "UILang", value);
        public static RECERR kRecGetUILang(ref string value) => GetSetting(0, "UILang", ref value);

        public static RECERR kRecSetDefaultRecognitionModule(int sid, RECOGNITIONMODULE value) => SetSetting(sid, "DefaultRecognitionModule", value);

        public static RECERR kRecGetDefaultRecognitionModule(int sid, out RECOGNITIONMODULE value)
        {
            value = RECOGNITIONMODULE.UNIVERSAL_OMNIFONT;
            return GetSetting(sid, "DefaultRecognitionModule", ref value);
        }

        /// <summary>The statistics the recognition of the collection's pages stored under "Statistics".</summary>
        public static RECERR kRecGetStatistics(int sid, out STATISTIC value)
        {
            value = default(STATISTIC);
            return GetSetting(sid, "Statistics", ref value);
        }

        // Several-value settings are kept as one object[] under the call's name.
        static object[] Values(int sid, string name, int count)
        {
            object[] v = GetSetting<object[]>(sid, name, null);
            return v != null && v.Length == count ? v : null;
        }

        static RECERR NoSettings(int sid)
        {
            return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
        }

        public static RECERR kRecSetImgFormat(int sid, IMG_LINEORDER lineorder, IMG_PADDING padding, IMG_RGBORDER rgborder)
        {
            return SetSetting(sid, "ImgFormat", new object[] { lineorder, padding, rgborder });
        }

        public static RECERR kRecGetImgFormat(int sid, ref IMG_LINEORDER lineorder, ref IMG_PADDING padding, ref IMG_RGBORDER rgborder)
        {
            if (Settings(sid) == null)
                return NoSettings(sid);
            object[] v = Values(sid, "ImgFormat", 3);
            if (v != null)
            {
                lineorder = (IMG_LINEORDER)v[0];
                padding = (IMG_PADDING)v[1];
                rgborder = (IMG_RGBORDER)v[2];
            }
            return Ok();
        }

        public static RECERR kRecSetDropoutColorWeights(int sid, int red, int green, int blue)
        {
            return SetSetting(sid, "DropoutColorWeights", new object[] { red, green, blue });
        }

        public static RECERR kRecGetDropoutColorWeights(int sid, out int red, out int green, out int blue)
        {
            object[] v = Values(sid, "DropoutColorWeights", 3);
            red = v == null ? 0 : (int)v[0];
            green = v == null ? 0 : (int)v[1];
            blue = v == null ? 0 : (int)v[2];
            return Settings(sid) == null ? NoSettings(sid) : Ok();
        }

        public static RECERR kRecSetOmrParams(int sid, bool fill, OMR_FRAME frame, OMR_SENSE sensitivity)
        {
            return SetSetting(sid, "OmrParams", new object[] { fill, frame, sensitivity });
        }

        public static RECERR kRecGetOmrParams(int sid, ref bool fill, ref OMR_FRAME frame, ref OMR_SENSE sensitivity)
        {
            if (Settings(sid) == null)
                return NoSettings(sid);
            object[] v = Values(sid, "OmrParams", 3);
            if (v != null)
            {
                fill = (bool)v[0];
                frame = (OMR_FRAME)v[1];
                sensitivity = (OMR_SENSE)v[2];
            }
            return Ok();
        }

        public static RECERR kRecSetHnrParams(int sid, HNR_BOXDATA boxdata, bool spaceinclusion)
        {
            return SetSetting(sid, "HnrParams", new object[] { boxdata, spaceinclusion });
        }

        public static RECERR kRecGetHnrParams(int sid, ref HNR_BOXDATA boxdata, ref bool spaceinclusion)
        {
            if (Settings(sid) == null)
                return NoSettings(sid);
            object[] v = Values(sid, "HnrParams", 2);
            if (v != null)
            {
                boxdata = (HNR_BOXDATA)v[0];
                spaceinclusion = (bool)v[1];
            }
            return Ok();
        }

        public static RECERR kRecSetThumbnailImgInfo(int sid, IMG_INFO info, uint color)
        {
            return SetSetting(sid, "ThumbnailImgInfo", new object[] { info, color });
        }

        public static RECERR kRecGetThumbnailImgInfo(int sid, out IMG_INFO info, out uint color)
        {
            object[] v = Values(sid, "ThumbnailImgInfo", 2);
            info = v == null ? default(IMG_INFO) : (IMG_INFO)v[0];
            color = v == null ? 0 : (uint)v[1];
            return Settings(sid) == null ? NoSettings(sid) : Ok();
        }

        public static RECERR kRecSetJP2KColorSlopeThrMinMax(int sid, ushort min, ushort max)
        {
            return SetSetting(sid, "JP2KColorSlopeThrMinMax", new object[] { min, max });
        }

        public static RECERR kRecGetJP2KColorSlopeThrMinMax(int sid, out ushort min, out ushort max)
        {
            return MinMax(sid, "JP2KColorSlopeThrMinMax", out min, out max);
        }

        public static RECERR kRecSetJP2KGraySlopeThrMinMax(int sid, ushort min, ushort max)
        {
            return SetSetting(sid, "JP2KGraySlopeThrMinMax", new object[] { min, max });
        }

        public static RECERR kRecGetJP2KGraySlopeThrMinMax(int sid, out ushort min, out ushort max)
        {
            return MinMax(sid, "JP2KGraySlopeThrMinMax", out min, out max);
        }

        static RECERR MinMax(int sid, string name, out ushort min, out ushort max)
        {
            object[] v = Values(sid, name, 2);
            min = v == null ? (ushort)0 : (ushort)v[0];
            max = v == null ? (ushort)0 : (ushort)v[1];
            return Settings(sid) == null ? NoSettings(sid) : Ok();
        }

        /// <summary>Sets the compression level and keeps the speed mode the MRC settings derive from.</summary>
        public static RECERR kRecSetMRCCompressionSettingsFromLevel(int sid, int level, int speedmode)
        {
            RECERR rc = SetSetting(sid, "CompressionLevel", level);
            return rc < 0 ? rc : SetSetting(sid, "MRCCompressionSettingsFromLevel", new object[] { level, speedmode });
        }

        /// <summary>Clears the collection's settings; the scanner selection is not a setting and stays.</summary>
        public static RECERR kRecSetDefaults(int sid)
        {
            Dictionary<string, object> values = Settings(sid);
            if (values == null)
                return NoSettings(sid);
            lock (sync)
            {
                object scanner;
                bool selected = values.TryGetValue("ScannerSelected", out scanner);
                values.Clear();
                if (selected)
                    values["ScannerSelected"] = scanner;
            }
            return Ok();
        }

        /// <summary>Forgets the book size that book detection stored under "BookSize".</summary>
        public static RECERR kRecResetBookSize(int sid)
        {
            Dictionary<string, object> values = Settings(sid);
            if (values == null)
                return NoSettings(sid);
            lock (sync)
                values.Remove("BookSize");
            return Ok();
        }

        /// <summary>
        /// Reads a settings file: lines "Key=Value"; blank lines, lines starting with '#' or ';' and
        /// section lines "[...]" are skipped. Each line calls the setter of that key (kRecSet + Key).
        /// </summary>
        public static RECERR kRecSettingLoad(int sid, string filename)
        {
            if (Settings(sid) == null)
                return NoSettings(sid);
            return ReadLines(filename, (key, value) => ApplySetting(sid, key, value));
        }

        internal static RECERR ReadLines(string filename, Func<string, string, RECERR> each)
        {
            if (filename == null || !File.Exists(filename))
                return NoFile(filename);
            string[] lines = File.ReadAllLines(filename);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#' || line[0] == ';' || line[0] == '[')
                    continue;
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    return Fail(RECERR.ERR_PARAMETER, filename + ":" + (i + 1) + ": no Key=Value");
                RECERR rc = each(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                if (rc < 0)
                    return Fail(rc, filename + ":" + (i + 1) + ": " + lastInfo);
            }
            return Ok();
        }

        /// <summary>Calls the setter of a key with the value parsed into the setter's parameter types.</summary>
        internal static RECERR ApplySetting(int sid, string key, string value)
        {
            List<MethodInfo> setters = new List<MethodInfo>(typeof(RecAPI).GetMethods(BindingFlags.Public | BindingFlags.Static));
            setters.AddRange(typeof(RecAPIPlus).GetMethods(BindingFlags.Public | BindingFlags.Static));
            foreach (MethodInfo m in setters)
            {
                if (m.Name != "kRecSet" + key && m.Name != "RecSet" + key)
                    continue;
                ParameterInfo[] ps = m.GetParameters();
                int first = ps.Length > 0 && ps[0].ParameterType == typeof(int) ? 1 : 0;
                string[] parts = ps.Length - first == 1 ? new[] { value } : value.Split(',');
                if (parts.Length != ps.Length - first)
                    continue;
                object[] args = new object[ps.Length];
                args[0] = sid;
                try
                {
                    for (int i = first; i < ps.Length; i++)
                        args[i] = Parse(parts[i - first].Trim(), ps[i].ParameterType);
                }
                catch (Exception e)
                {
                    return Fail(RECERR.ERR_PARAMETER, "bad value of " + key + ": " + e.Message);
                }
                return (RECERR)m.Invoke(null, args);
            }
            return Fail(RECERR.ERR_PARAMETER, "unknown setting " + key);
        }

        static object Parse(string s, Type t)
        {
            if (t.IsEnum)
                return Enum.Parse(t, s, true);
            if (t == typeof(string))
                return s;
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        // Progress monitors by settings collection.
        static readonly Dictionary<int, PROGMON_CB> progmons = new Dictionary<int, PROGMON_CB>();

        /// <summary>Registers the collection's progress monitor; null removes it.</summary>
        public static RECERR kRecSetCBProgMon(int sid, PROGMON_CB cb)
        {
            if (Settings(sid) == null)
                return NoSettings(sid);
            lock (sync)
            {
                if (cb == null)
                    progmons.Remove(sid);
                else
                    progmons[sid] = cb;
            }
            return Ok();
        }

        /// <summary>Reports progress to the collection's monitor, if any, and returns its answer.</summary>
        internal static RECERR Progress(int sid, int percent)
        {
            PROGMON_CB cb;
            lock (sync)
                progmons.TryGetValue(sid, out cb);
            PROGRESSMONITOR monitor = new PROGRESSMONITOR();
            monitor.percent = percent;
            return cb == null ? RECERR.REC_OK : cb.CallBack(monitor);
        }

        // Image files the last page processing could not process.
        static RPPERROR[] rppErrors = new RPPERROR[0];

        public static RECERR kRecGetRPPErrorList(out RPPERROR[] errors)
        {
            lock (sync)
                errors = (RPPERROR[])rppErrors.Clone();
            return Ok();
        }

        public static RECERR kRecProcessPages(int sid, string docfile, string[] imagefiles, ONETOUCH_CB cb, string template)
        {
            return ProcessPages(sid, docfile, imagefiles, cb, template);
        }

        public static RECERR kRecProcessPagesEx(int sid, string docfile, string[] imagefiles, ONETOUCH_CB cb, string template)
        {
            return ProcessPages(sid, docfile, imagefiles, cb, template);
        }

        /// <summary>
        /// Processes every page of the image files into docfile, a text file with one line per page.
        /// After each page it reports progress and calls cb with whether more pages follow; cb stops
        /// the run by returning false and adds an image file by naming it. Unreadable image files go
        /// to the RPP error list and the call fails once the rest is written.
        /// </summary>
        internal static RECERR ProcessPages(int sid, string docfile, string[] imagefiles, ONETOUCH_CB cb, string template)
        {
            if (Settings(sid) == null)
                return NoSettings(sid);
            if (string.IsNullOrEmpty(docfile) || imagefiles == null)
                return Fail(RECERR.ERR_PARAMETER, "no document or image files");
            if (template != null && !File.Exists(template))
                return NoFile(template);
            List<string> files = new List<string>(imagefiles);
            List<RPPERROR> errors = new List<RPPERROR>();
            List<string> lines = new List<string>();
            if (template != null)
                lines.Add("template " + template);
            RECERR rc = RECERR.REC_OK;
            bool go = true;
            for (int i = 0; go && i < files.Count; i++)
            {
                System.Drawing.Size size;
                int pages = Frames(files[i], out size);
                if (pages < 0)
                {
                    RPPERROR e = new RPPERROR();
                    e.fileName = files[i];
                    e.error = RECERR.ERR_FILE;
                    errors.Add(e);
                    continue;
                }
                for (int p = 0; go && p < pages; p++)
                {
                    // Each page adds only a line naming its file and page number, and no image
                    // content is read. The engine's own call recognizes the pages and writes their
                    // text into the document.
                    lines.Add(files[i] + " page " + (p + 1) + " of " + pages);
                    rc = Progress(sid, (int)(100L * (i * pages + p + 1) / (files.Count * (long)pages)));
                    go = rc == RECERR.REC_OK;
                    string name;
                    if (go && cb != null)
                    {
                        go = cb.CallBack(p + 1 < pages || i + 1 < files.Count, out name);
                        if (!string.IsNullOrEmpty(name))
                            files.Add(name);
                    }
                }
            }
            lock (sync)
                rppErrors = errors.ToArray();
            File.WriteAllLines(docfile, lines);
            if (rc != RECERR.REC_OK)
                return Fail(rc, "stopped by the progress monitor");
            if (errors.Count > 0)
                return Fail(RECERR.ERR_FILE, errors.Count + " image file(s) could not be processed: " + errors[0].fileName);
            return Ok();
        }

        /// <summary>Page count and pixel size of an image file's first page, or -1 when it cannot be read.</summary>
        internal static int Frames(string file, out System.Drawing.Size size)
        {
            size = System.Drawing.Size.Empty;
            if (file == null || !File.Exists(file))
                return -1;
            try
            {
                using (System.Drawing.Image img = System.Drawing.Image.FromFile(file))
                {
                    size = img.Size;
                    try
                    {
                        return img.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
                    }
                    catch (Exception)
                    {
                        return 1;
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }

    public static partial class RecAPIPlus
    {
        public static RECERR RecProcessPagesEx(int sid, string docfile, string[] imagefiles, ONETOUCH_CB cb)
        {
            return RecAPI.ProcessPages(sid, docfile, imagefiles, cb, null);
        }

        public static RECERR RecGetRPPErrorList(out RPPERROR[] errors)
        {
            return RecAPI.kRecGetRPPErrorList(out errors);
        }

        public static RECERR RecSetOCRThreadCount(int sid, int count) => RecAPI.SetSetting(sid, "OCRThreadCount", count);
        public static RECERR RecGetOCRThreadCount(int sid, ref int count) => RecAPI.GetSetting(sid, "OCRThreadCount", ref count);

        /// <summary>
        /// Runs a workflow file: lines "Input=image file" (one or more), "Output=document file",
        /// optionally "Template=file"; any other line is a setting applied first, as in a settings file.
        /// </summary>
        public static RECERR RecExecuteWorkflow(int sid, string workflowfile)
        {
            if (RecAPI.Settings(sid) == null)
                return RecAPI.Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            List<string> inputs = new List<string>();
            string output = null, template = null;
            RECERR rc = RecAPI.ReadLines(workflowfile, (key, value) =>
            {
                if (key == "Input")
                    inputs.Add(value);
                else if (key == "Output")
                    output = value;
                else if (key == "Template")
                    template = value;
                else
                    return RecAPI.ApplySetting(sid, key, value);
                return RECERR.REC_OK;
            });
            if (rc < 0)
                return rc;
            if (output == null || inputs.Count == 0)
                return RecAPI.Fail(RECERR.ERR_PARAMETER, "workflow " + workflowfile + " names no Input or no Output");
            return RecAPI.ProcessPages(sid, output, inputs.ToArray(), null, template);
        }

        /// <summary>
        /// Processes the pages in pagerange ("1-3,5"; empty means all) of each filled form against the
        /// sample form; outputfile lists them, one line per page.
        /// </summary>
        public static RECERR RecProcessFormPagesPDF(int sid, string sampleform, string pagerange, string[] formfiles, string outputfile)
        {
            if (RecAPI.Settings(sid) == null)
                return RecAPI.Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            System.Drawing.Size size;
            if (sampleform == null || !File.Exists(sampleform))
                return RecAPI.NoFile(sampleform);
            List<string> lines = new List<string> { "sample " + sampleform };
            for (int i = 0; i < formfiles.Length; i++)
            {
                int pages = RecAPI.Frames(formfiles[i], out size);
                if (pages < 0)
                    return RecAPI.NoFile(formfiles[i]);
                for (int p = 1; p <= pages; p++)
                {
                    bool wanted;
                    try
                    {
                        wanted = InRange(pagerange, p);
                    }
                    catch (FormatException)
                    {
                        return RecAPI.Fail(RECERR.ERR_PARAMETER, "bad page range " + pagerange);
                    }
                    if (wanted)
                        lines.Add(formfiles[i] + " page " + p);
                }
                RECERR rc = RecAPI.Progress(sid, 100 * (i + 1) / formfiles.Length);
                if (rc != RECERR.REC_OK)
                    return RecAPI.Fail(rc, "stopped by the progress monitor");
            }
            File.WriteAllLines(outputfile, lines);
            return RecAPI.Ok();
        }

        static bool InRange(string range, int page)
        {
            if (string.IsNullOrEmpty(range))
                return true;
            foreach (string part in range.Split(','))
            {
                string[] ends = part.Split('-');
                int from = int.Parse(ends[0]);
                int to = ends.Length > 1 ? int.Parse(ends[1]) : from;
                if (page >= from && page <= to)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Matches each form file with the first template form of the same pixel size; outputfile
        /// holds one line "form -> template" (or "-> none") per form file.
        /// </summary>
        public static RECERR RecProcessFormPagesTemplate(int sid, string[] templateforms, string[] formfiles, string outputfile)
        {
            if (RecAPI.Settings(sid) == null)
                return RecAPI.Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            System.Drawing.Size[] sizes = new System.Drawing.Size[templateforms.Length];
            for (int t = 0; t < templateforms.Length; t++)
                if (RecAPI.Frames(templateforms[t], out sizes[t]) < 0)
                    return RecAPI.NoFile(templateforms[t]);
            List<string> lines = new List<string>();
            for (int i = 0; i < formfiles.Length; i++)
            {
                System.Drawing.Size size;
                if (RecAPI.Frames(formfiles[i], out size) < 0)
                    return RecAPI.NoFile(formfiles[i]);
                // Forms are matched only when the first pages have the same pixel size, which
                // Frames reads. Their content is not compared, as the engine's form template
                // matching would compare it.
                int match = Array.IndexOf(sizes, size);
                lines.Add(formfiles[i] + " -> " + (match < 0 ? "none" : templateforms[match]));
                RECERR rc = RecAPI.Progress(sid, 100 * (i + 1) / formfiles.Length);
                if (rc != RECERR.REC_OK)
                    return RecAPI.Fail(rc, "stopped by the progress monitor");
            }
            File.WriteAllLines(outputfile, lines);
            return RecAPI.Ok();
        }
    }
}
