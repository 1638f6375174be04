/*
 * Stand-in of the native OCR engine's C API: the engine's named files and page files. No OCR and
 * no scanner hardware. Names starting with '*' are memory files kept by the stand-in, other names
 * are files on disk. A page file keeps a copy of a page (image, zones and, when flagged, letters)
 * that kRecLoadImgF gives back when it is asked for that file.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.Objects;

namespace Normenex.OmniPage.CSDK.CAPI
{
    public static partial class RecAPI
    {
        static readonly Dictionary<string, byte[]> memoryFiles = new Dictionary<string, byte[]>();
        static readonly Dictionary<string, StubPage> pageFiles = new Dictionary<string, StubPage>();

        class StubStream
        {
            internal string Name;
            internal MemoryStream Data = new MemoryStream();
        }

        /// <summary>The bytes of a memory or disk file, or null when it does not exist.</summary>
        internal static byte[] ReadFileBytes(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (!name.StartsWith("*"))
                return File.Exists(name) ? File.ReadAllBytes(name) : null;
            lock (sync)
            {
                byte[] bytes;
                return memoryFiles.TryGetValue(name, out bytes) ? bytes : null;
            }
        }

        internal static RECERR WriteFileBytes(string name, byte[] bytes)
        {
            if (string.IsNullOrEmpty(name))
                return Fail(RECERR.ERR_PARAMETER, "no file name");
            if (name.StartsWith("*"))
            {
                lock (sync)
                    memoryFiles[name] = bytes;
                return Ok();
            }
            try
            {
                File.WriteAllBytes(name, bytes);
            }
            catch (Exception e)
            {
                return Fail(RECERR.ERR_FILE, "cannot write " + name + ": " + e.Message);
            }
            return Ok();
        }

        public static RECERR kRecOpenW(string name, Engine.FILEOPENFLAGS flags, out IntPtr stream)
        {
            stream = IntPtr.Zero;
            StubStream s = new StubStream { Name = name };
            byte[] old = ReadFileBytes(name);
            if ((flags & Engine.FILEOPENFLAGS.RC_CREATE) == 0)
            {
                if (old == null)
                    return NoFile(name);
                s.Data.Write(old, 0, old.Length);
            }
            else if (string.IsNullOrEmpty(name))
                return Fail(RECERR.ERR_PARAMETER, "no file name");
            stream = NewHandle(s);
            return Ok();
        }

        public static RECERR kRecWrite(IntPtr stream, byte[] buffer, uint size, out uint written)
        {
            written = 0;
            StubStream s = Get<StubStream>(stream);
            if (s == null)
                return BadHandle(stream);
            if (buffer == null || size > buffer.Length)
                return Fail(RECERR.ERR_PARAMETER, "buffer shorter than size");
            s.Data.Write(buffer, 0, (int)size);
            written = size;
            return Ok();
        }

        public static RECERR kRecClose(IntPtr stream)
        {
            StubStream s = Get<StubStream>(stream);
            if (s == null)
                return BadHandle(stream);
            Drop(stream);
            return WriteFileBytes(s.Name, s.Data.ToArray());
        }

        /// <summary>Takes a memory file out of the engine and hands its bytes over in native memory.</summary>
        public static RECERR kRecRemoveW(string name, out IntPtr data, out IntPtr size)
        {
            data = IntPtr.Zero;
            size = IntPtr.Zero;
            byte[] bytes = ReadFileBytes(name);
            if (bytes == null || !name.StartsWith("*"))
                return NoFile(name);
            lock (sync)
                memoryFiles.Remove(name);
            data = Marshal.AllocHGlobal(Math.Max(bytes.Length, 1));
            Marshal.Copy(bytes, 0, data, bytes.Length);
            size = new IntPtr(bytes.Length);
            return Ok();
        }

        public static RECERR kRecFree(IntPtr data)
        {
            if (data == IntPtr.Zero)
                return Fail(RECERR.ERR_PARAMETER, "null pointer");
            Marshal.FreeHGlobal(data);
            return Ok();
        }

        /// <summary>Ties a page to a page file; kRecClosePageFile saves the page into it.</summary>
        public static RECERR kRecCreatePageFile(int sid, IntPtr hpage, string filename)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            if (string.IsNullOrEmpty(filename))
                return Fail(RECERR.ERR_PARAMETER, "no page file name");
            page.PageFile = Path.GetFullPath(filename);
            return Ok();
        }

        public static RECERR kRecClosePageFile(int sid, IntPtr hpage)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            if (page.PageFile == null)
                return Fail(RECERR.ERR_PARAMETER, "the page has no page file");
            StubPage saved = page.Clone();
            if ((page.SaveFlags & (int)Engine.PAGE_SFLAGS.SFLAGS_SAVELETTERS) == 0)
            {
                saved.Letters = new LETTER[0];
                saved.Recognized = false;
            }
            if ((page.SaveFlags & (int)Engine.PAGE_SFLAGS.SFLAGS_SAVEFRAMES) == 0)
                saved.OcrZoneList.Clear();
            try
            {
                // Only the current image reaches the disk, as PNG. The saved copy with its zones
                // and letters stays in the pageFiles dictionary for this process only, unlike the
                // real engine's page file, which keeps the page's data in the file itself.
                page.Current.Save(page.PageFile, ImageFormat.Png);
            }
            catch (Exception e)
            {
                return Fail(RECERR.ERR_FILE, "cannot write " + page.PageFile + ": " + e.Message);
            }
            lock (sync)
                pageFiles[page.PageFile] = saved;
            page.PageFile = null;
            return Ok();
        }

        public static RECERR kRecClosePageFileNoSave(int sid, IntPtr hpage)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            page.PageFile = null;
            return Ok();
        }

        public static RECERR kRecSetSerializationFlag(IntPtr hpage, Engine.PAGE_SFLAGS flag, bool value)
        {
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            page.SaveFlags = value ? page.SaveFlags | (int)flag : page.SaveFlags & ~(int)flag;
            return Ok();
        }

        /// <summary>The page saved in a page file, or null when the file is no page file or is gone.</summary>
        static StubPage SavedPage(string filename)
        {
            string path = Path.GetFullPath(filename);
            lock (sync)
            {
                StubPage page;
                if (!pageFiles.TryGetValue(path, out page))
                    return null;
                if (File.Exists(path))
                    return page;
                pageFiles.Remove(path);
                return null;
            }
        }

        public static RECERR kRecDuplicateImg(int sid, IntPtr hpage, out IntPtr hcopy)
        {
            hcopy = IntPtr.Zero;
            StubPage page = StubPage.Of(hpage);
            if (page == null)
                return BadHandle(hpage);
            StubPage copy = page.Clone();
            copy.SettingID = sid;
            copy.PageFile = null;
            hcopy = NewHandle(copy);
            return Ok();
        }
    }

    internal partial class StubPage
    {
        /// <summary>Full path of the page file the page is tied to, or null.</summary>
        internal string PageFile;
        /// <summary>Engine.PAGE_SFLAGS set with kRecSetSerializationFlag.</summary>
        internal int SaveFlags;
    }
}
