/*
 * Stand-in of the native OCR engine's C API (no OCR, no scanner hardware). It keeps its state in
 * memory and in the files it is given. This part holds what every area shares: the handle table,
 * the last-error state, the per-collection settings store, engine start and shutdown and the
 * scanner source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.CAPI
{
    public static partial class RecAPI
    {
        internal static readonly object sync = new object();
        static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        static long nextHandle = 0x100;
        static RECERR lastCode;
        static int lastExtended;
        static string lastInfo;
        static bool started;
        static int scanners;

        /// <summary>Stores an object under a fresh non-zero handle.</summary>
        internal static IntPtr NewHandle(object o)
        {
            lock (sync)
            {
                IntPtr h = new IntPtr(++nextHandle);
                handles[h] = o;
                return h;
            }
        }

        /// <summary>The object behind a handle, or null when the handle is unknown or of another kind.</summary>
        internal static T Get<T>(IntPtr h) where T : class
        {
            lock (sync)
            {
                object o;
                return handles.TryGetValue(h, out o) ? o as T : null;
            }
        }

        internal static bool Drop(IntPtr h)
        {
            lock (sync)
            {
                return handles.Remove(h);
            }
        }

        /// <summary>Records a failure for the last-error calls and returns its code.</summary>
        internal static RECERR Fail(RECERR code, string info)
        {
            lastCode = code;
            lastExtended = (int)code;
            lastInfo = info;
            return code;
        }

        internal static RECERR BadHandle(IntPtr h)
        {
            return Fail(RECERR.ERR_INVALID_HANDLE, "unknown handle 0x" + h.ToString("X"));
        }

        internal static RECERR NoFile(string name)
        {
            return Fail(RECERR.ERR_FILE, "cannot open file: " + name);
        }

        /// <summary>Records a success and returns REC_OK.</summary>
        internal static RECERR Ok()
        {
            lastCode = RECERR.REC_OK;
            return RECERR.REC_OK;
        }

        public static RECERR kRecInit(string company, string product)
        {
            if (string.IsNullOrEmpty(company) || string.IsNullOrEmpty(product))
                return Fail(RECERR.ERR_PARAMETER, "company and product names are required");
            started = true;
            return Ok();
        }

        public static RECERR kRecQuit()
        {
            if (!started)
                return Fail(RECERR.ERR_NOT_INITIALIZED, "engine not started");
            started = false;
            return Ok();
        }

        internal static bool Started
        {
            get { return started; }
        }

        public static RECERR kRecScanInit()
        {
            if (!started)
                return Fail(RECERR.ERR_NOT_INITIALIZED, "engine not started");
            scanners++;
            return Ok();
        }

        public static RECERR kRecScanQuit()
        {
            if (scanners == 0)
                return Fail(RECERR.ERR_NOT_INITIALIZED, "scanning not started");
            scanners--;
            return Ok();
        }

        /// <summary>Marks the scanner as the source of the collection's next IMGF_SCANNER load.</summary>
        public static RECERR kRecSelectScanner(int sid, bool selected)
        {
            if (scanners == 0)
                return Fail(RECERR.ERR_NOT_INITIALIZED, "scanning not started");
            return SetSetting(sid, "ScannerSelected", selected);
        }

        internal static bool ScannerReady(int sid)
        {
            return scanners > 0 && GetSetting(sid, "ScannerSelected", false);
        }

        public static RECERR kRecGetLastError()
        {
            return lastCode;
        }

        public static RECERR kRecGetLastError(ref int extended, ref string info, ref string xml)
        {
            extended = lastExtended;
            info = lastInfo;
            xml = lastInfo == null ? null : "<error code=\"" + (int)lastCode + "\">" + System.Security.SecurityElement.Escape(lastInfo) + "</error>";
            return lastCode;
        }

        public static RECERR kRecGetLastError(ref int extended)
        {
            extended = lastExtended;
            return lastCode;
        }

        public static RECERR kRecGetLastError(ref string info)
        {
            info = lastInfo;
            return lastCode;
        }

        public static RECERR kRecGetLastErrorEx(ref string xml)
        {
            int extended = 0;
            string info = null;
            return kRecGetLastError(ref extended, ref info, ref xml);
        }

        public static RECERR kRecGetErrorUIText(RECERR error, int extended, string info, ref string text)
        {
            text = error + " (" + (int)error + ")" + (extended != 0 ? ", extended " + extended : "") + (string.IsNullOrEmpty(info) ? "" : ": " + info);
            return RECERR.REC_OK;
        }

        public static RETCODEINFO kRecGetErrorInfo(RECERR error, out string symbol)
        {
            symbol = error.ToString();
            return error < 0 ? RETCODEINFO.RCI_ERROR : error > 0 ? RETCODEINFO.RCI_WARNING : RETCODEINFO.RCI_OK;
        }

        // Settings: collection 0 is the engine's default collection; a new collection copies its
        // parent's values.
        static readonly Dictionary<int, Dictionary<string, object>> settings = new Dictionary<int, Dictionary<string, object>> { { 0, new Dictionary<string, object>() } };
        static int nextSetting;

        public static int kRecCreateSettingsCollection(int parent)
        {
            lock (sync)
            {
                Dictionary<string, object> values;
                if (!started)
                {
                    Fail(RECERR.ERR_NOT_INITIALIZED, "engine not started");
                    return 0;
                }
                if (!settings.TryGetValue(parent, out values))
                {
                    Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + parent);
                    return 0;
                }
                settings[++nextSetting] = new Dictionary<string, object>(values);
                Ok();
                return nextSetting;
            }
        }

        public static RECERR kRecDeleteSettingsCollection(int sid)
        {
            lock (sync)
            {
                if (sid == 0 || !settings.Remove(sid))
                    return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
                return Ok();
            }
        }

        /// <summary>The values of a collection, or null when it is unknown.</summary>
        internal static Dictionary<string, object> Settings(int sid)
        {
            lock (sync)
            {
                Dictionary<string, object> values;
                return settings.TryGetValue(sid, out values) ? values : null;
            }
        }

        internal static RECERR SetSetting(int sid, string name, object value)
        {
            Dictionary<string, object> values = Settings(sid);
            if (values == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            lock (sync)
                values[name] = value;
            return Ok();
        }

        /// <summary>A setting's value, or the given default when it was never set.</summary>
        internal static T GetSetting<T>(int sid, string name, T def)
        {
            Dictionary<string, object> values = Settings(sid);
            object o;
            if (values != null && values.TryGetValue(name, out o) && o is T)
                return (T)o;
            return def;
        }

        /// <summary>Reads a setting into value, keeping the caller's value when it was never set.</summary>
        internal static RECERR GetSetting<T>(int sid, string name, ref T value)
        {
            if (Settings(sid) == null)
                return Fail(RECERR.ERR_INVALID_HANDLE, "unknown settings collection " + sid);
            value = GetSetting(sid, name, value);
            return Ok();
        }

        /// <summary>Reads a named setting as an integer; 0 when it was never set.</summary>
        public static RECERR kRecSettingGetInt(int sid, string name, out int value)
        {
            value = 0;
            if (string.IsNullOrEmpty(name))
                return Fail(RECERR.ERR_PARAMETER, "no setting name");
            return GetSetting(sid, name, ref value);
        }

        /// <summary>Writes a named setting as an integer.</summary>
        public static RECERR kRecSettingSetInt(int sid, string name, int value)
        {
            if (string.IsNullOrEmpty(name))
                return Fail(RECERR.ERR_PARAMETER, "no setting name");
            return SetSetting(sid, name, value);
        }
    }

    public static partial class RecAPIPlus
    {
        static bool started;

        internal static bool Started
        {
            get { return started; }
        }

        public static RECERR RecInitPlus(string company, string product)
        {
            if (!RecAPI.Started)
                return RecAPI.Fail(RECERR.ERR_NOT_INITIALIZED, "engine not started");
            started = true;
            return RecAPI.Ok();
        }

        public static RECERR RecQuitPlus()
        {
            if (!started)
                return RecAPI.Fail(RECERR.ERR_NOT_INITIALIZED, "document layer not started");
            started = false;
            return RecAPI.Ok();
        }
    }

    /// <summary>
    /// A page of the stand-in: each area adds its own parts to this class in its own file.
    /// </summary>
    internal partial class StubPage
    {
        internal int SettingID;
        /// <summary>The image as loaded (IMAGEINDEX.ORIGINALIMAGE).</summary>
        internal Bitmap Original;
        /// <summary>The image after the page's processing (IMAGEINDEX.IMAGE).</summary>
        internal Bitmap Current;

        internal Bitmap Image(IMAGEINDEX index)
        {
            return index == IMAGEINDEX.ORIGINALIMAGE ? Original : Current;
        }

        /// <summary>A deep copy: each area copies its own parts.</summary>
        internal StubPage Clone()
        {
            StubPage copy = (StubPage)MemberwiseClone();
            CloneImageParts(copy);
            CloneZoneParts(copy);
            CloneTextParts(copy);
            return copy;
        }

        void CloneImageParts(StubPage copy)
        {
            copy.Original = Original == null ? null : (Bitmap)Original.Clone();
            copy.Current = Current == null ? null : (Bitmap)Current.Clone();
        }

        partial void CloneZoneParts(StubPage copy);
        partial void CloneTextParts(StubPage copy);

        internal static StubPage Of(IntPtr h)
        {
            return RecAPI.Get<StubPage>(h);
        }
    }
}
