/*
 * Starts the engine and holds the EngineQuit that shuts it down. Init starts the engine's C API
 * and, when apiplus is true, its document layer; Quit drops the EngineQuit so that its finalizer
 * makes the shutdown calls. Engine also keeps the last result code that CSDKException.Check saw,
 * and forwards the file and page-file calls that Page and FormTemplate make.
 */
using System;
using System.IO;
using System.Security;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;

namespace Normenex.OmniPage.CSDK.Objects
{
    public static class Engine
    {
        /// <summary>
        /// Flags of kRecOpenW.
        /// </summary>
        [Flags]
        public enum FILEOPENFLAGS
        {
            RC_CREATE = 1,
            RC_WRITE = 2,
        }

        /// <summary>
        /// What a page file keeps besides the image.
        /// </summary>
        public enum PAGE_SFLAGS
        {
            SFLAGS_SAVELETTERS = 1,
            SFLAGS_SAVEFRAMES = 2,
        }

        /// <summary>
        /// The last result code that CSDKException.Check saw.
        /// </summary>
        public static RECERR RECERR;

        static EngineQuit quit;

        /// <summary>
        /// Starts the engine, and its document layer when apiplus is true. A second call while the
        /// engine runs does nothing.
        /// </summary>
        [SecuritySafeCritical]
        public static void Init(string company, string product, bool apiplus = true)
        {
            lock (typeof(Engine))
            {
                if (quit != null)
                    return;
                CSDKException.Check(RecAPI.kRecInit(company, product), true);
                if (apiplus && !CSDKException.Check(RecAPIPlus.RecInitPlus(company, product), false))
                {
                    RecAPI.kRecQuit();
                    CSDKException.Check(Engine.RECERR, true);
                }
                quit = new EngineQuit(apiplus);
            }
        }

        /// <summary>
        /// Shuts the engine down through EngineQuit's finalizer.
        /// </summary>
        [SecuritySafeCritical]
        public static void Quit()
        {
            lock (typeof(Engine))
            {
                if (quit == null)
                    return;
                quit = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Counts a started scanner, so that shutdown stops it.
        /// </summary>
        internal static void ScannerStarted()
        {
            EngineQuit q = quit;
            if (q == null)
                throw new InvalidOperationException("The engine is not started.");
            lock (q)
                q.scanquit++;
        }

        /// <summary>
        /// A new, empty temporary file in dir (the system's temporary folder when null), its name
        /// starting with prefix.
        /// </summary>
        [SecuritySafeCritical]
        public static string GetTempFileName(string dir, string prefix)
        {
            dir = dir == null ? Path.GetTempPath() : dir;
            while (true)
            {
                string name = Path.Combine(dir, (prefix == null ? "csdk" : prefix) + Guid.NewGuid().ToString("N").Substring(0, 12) + ".tmp");
                try
                {
                    using (new FileStream(name, FileMode.CreateNew))
                        return name;
                }
                catch (IOException)
                {
                    if (!Directory.Exists(dir))
                        throw;
                }
            }
        }

        internal static RECERR kRecOpenW(string name, FILEOPENFLAGS flags, out IntPtr stream)
        {
            return RecAPI.kRecOpenW(name, flags, out stream);
        }

        internal static RECERR kRecWrite(IntPtr stream, byte[] buffer, uint size, out uint written)
        {
            return RecAPI.kRecWrite(stream, buffer, size, out written);
        }

        internal static RECERR kRecClose(IntPtr stream)
        {
            return RecAPI.kRecClose(stream);
        }

        internal static RECERR kRecRemoveW(string name, out IntPtr data, out IntPtr size)
        {
            return RecAPI.kRecRemoveW(name, out data, out size);
        }

        internal static RECERR kRecFree(IntPtr data)
        {
            return RecAPI.kRecFree(data);
        }

        internal static RECERR kRecCreatePageFile(int sid, IntPtr hpage, string filename)
        {
            return RecAPI.kRecCreatePageFile(sid, hpage, filename);
        }

        internal static RECERR kRecClosePageFile(int sid, IntPtr hpage)
        {
            return RecAPI.kRecClosePageFile(sid, hpage);
        }

        internal static RECERR kRecClosePageFileNoSave(int sid, IntPtr hpage)
        {
            return RecAPI.kRecClosePageFileNoSave(sid, hpage);
        }

        internal static RECERR kRecSetSerializationFlag(IntPtr hpage, PAGE_SFLAGS flag, bool value)
        {
            return RecAPI.kRecSetSerializationFlag(hpage, flag, value);
        }

        internal static RECERR kRecDuplicateImg(int sid, IntPtr hpage, out IntPtr hcopy)
        {
            return RecAPI.kRecDuplicateImg(sid, hpage, out hcopy);
        }
    }
}
