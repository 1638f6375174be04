/*
 * Holds a native image-file handle, opened in the constructor, and forwards page queries and edits
 * to the native library through it. Most page operations also pass the settingID of Settings,
 * whose setter keeps it non-null, so callers need not supply settings. Pages can be copied or
 * replaced from another ImageFile's handle. Image objects are written in by handing this handle to
 * their page object. Pack and IsMultipageFormat are static and need no open file.
 */
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security;

namespace Normenex.OmniPage.CSDK.Objects
{
    public class ImageFile : IDisposable
    {
        [EditorBrowsable(EditorBrowsableState.Never), DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SettingCollection settings; 
        [SecuritySafeCritical()]
        public ImageFile(string filename, FILEOPENMODE mode, IMF_FORMAT filetype, SettingCollection settings = null)
        {
            himagefile = IntPtr.Zero;
            // Settings is assigned through the property before the file is opened, so a null
            // argument becomes a fresh SettingCollection.
            Settings = settings;
            CSDKException.Check(RecAPI.kRecOpenImgFile(filename, out himagefile, mode, filetype));
            // The name is recorded only after the open call has been checked, and the setter is
            // internal, so outside code cannot change it.
            FileName = filename;
        }
        [EditorBrowsable(EditorBrowsableState.Never), DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IntPtr himagefile;

        public SettingCollection Settings
        {
            [SecuritySafeCritical()]
            get
            {
                return settings;
            }
            [SecuritySafeCritical()]
            set
            {
                // Null is replaced by a new collection so that every settingID use below has an
                // object to read.
                settings = (value == null ? new SettingCollection() : value);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SecuritySafeCritical()]
        protected virtual void Dispose(bool disposing)
        {
            // Zeroing the handle after closing it makes a repeated Dispose a no-op instead of a
            // second close.
            if (himagefile != IntPtr.Zero)
            {
                RecAPI.kRecCloseImgFile(himagefile);
            }
            himagefile = IntPtr.Zero;

        }

        ~ImageFile()
        {
            Dispose(false);
        }

        public int PageCount
        {
            [SecuritySafeCritical()]
            get
            {
                int pagecount = 0;
                CSDKException.Check(RecAPI.kRecGetImgFilePageCount(himagefile, out pagecount));
                return pagecount;
            }
        }

        public int PageIndex
        {
            [SecuritySafeCritical()]
            get
            {
                int pageindex = 0;
                CSDKException.Check(RecAPI.kRecGetImgFilePageIndex(himagefile, ref pageindex));
                return pageindex;
            }
        }

        private string _filename;
        public string FileName
        {
            [SecuritySafeCritical()]
            get
            {
                return _filename;
            }
            [SecuritySafeCritical()]
            internal set
            {
                _filename = value;
            }
        }



        public ENCRYPT_LEVEL PDFEncryptionLevel
        {
            [SecuritySafeCritical()]
            get
            {
                // kNoEncrypt is only the starting value of the by-reference argument that the
                // native call fills with the file's level.
                ENCRYPT_LEVEL level = ENCRYPT_LEVEL.kNoEncrypt;
                CSDKException.Check(RecAPI.kRecGetPDFEncLevel(himagefile, ref level));
                return level;
            }
        }

        public string PDFPassword
        {
            [SecuritySafeCritical()]
            set
            {
                // This property is write-only. Unlike SetPassword, it takes no mode and passes no
                // settings.
                CSDKException.Check(RecAPI.kRecSetPdfPassword(himagefile, value));
            }
        }

        [SecuritySafeCritical()]
        public void SetPassword(string password, PDF_PASSWORD_MODE mode)
        {
            CSDKException.Check(RecAPI.kRecSetPdfPasswordEx(Settings.settingID, himagefile, password, mode));
        }

        [SecuritySafeCritical()]
        public void GetPageInfo(
            int index,
            out IMG_INFO info,
            out IMF_FORMAT format)
        {
            CSDKException.Check(RecAPI.kRecGetImgFilePageInfo(Settings.settingID, himagefile, index, out info, out format));
        }

        [SecuritySafeCritical()]
        public void DeletePage(int index)
        {
            CSDKException.Check(RecAPI.kRecDeleteImgFilePage(Settings.settingID, himagefile, index));
        }

        [SecuritySafeCritical()]
        public static bool IsMultipageFormat(IMF_FORMAT format)
        {
            bool ismultipage = false;
            CSDKException.Check(RecAPI.kRecIsMultipageImgFileFormat(format, ref ismultipage));
            return ismultipage;
        }
        [SecuritySafeCritical()]
        public void CopyPage(int index, ImageFile sourcefile, int sourceindex)
        {
            // This file is the target at index, and sourcefile supplies only its handle, read at
            // sourceindex.
            CSDKException.Check(RecAPI.kRecCopyImgFilePage(Settings.settingID, himagefile, index, sourcefile.himagefile, sourceindex));
        }
        [SecuritySafeCritical()]
        public void ReplacePage(int index, ImageFile sourcefile, int sourceindex)
        {
            // The arguments follow the same layout as CopyPage: first the destination index in
            // this file, then the source file and its page index.
            CSDKException.Check(RecAPI.kRecReplaceImgFilePage(Settings.settingID, himagefile, index, sourcefile.himagefile, sourceindex));
        }
        [SecuritySafeCritical()]
        public static void Pack(string filename)
        {
            // Works on a file by name rather than an open handle, so it can be called without an
            // ImageFile.
            CSDKException.Check(RecAPI.kRecPackImgFile(0, filename));
        }

        [SecuritySafeCritical()]
        public PDF_RESTRICTIONS GetPDFRestrictions(PDF_PASSWORD_MODE mode)
        {
            PDF_RESTRICTIONS res;
            CSDKException.Check(RecAPI.kRecGetPDFRestrictions(Settings.settingID, himagefile, mode, out res));
            return res;
        }

        [SecuritySafeCritical()]
        public void InsertImage(Image image, int index, IMF_FORMAT format)
        {
            // The image's own page object performs the insert, given the image's index within that
            // page and this file's handle as the target.
            image.page.InsertImgFilePage(image.imageindex, himagefile, index, format);
        }

        [SecuritySafeCritical()]
        public void ReplaceImage(Image image, int index, IMF_FORMAT format)
        {
            // Takes the same route as InsertImage, but through the page's update call for the page
            // at index.
            image.page.UpdateImgFilePage(image.imageindex, himagefile, index, format);
        }
    }
}
