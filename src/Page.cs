/** @file Page.cs
 * @brief Stores an image along with settings to recognize and zone the image
 * 
 * Defines Page, the main class for doing recognition.
 **/

using System;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using Normenex.OmniPage.CSDK;
using Normenex.OmniPage.CSDK.ArgTypes;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Normenex.OmniPage.CSDK.Objects
{
    /**
     * @brief Stores an image along with settings to recognize and zone the image
     */ 
        public class Page : object, IDisposable
    {
        /// <summary>
        /// Backing field for Settings. Its settingID is passed to most native calls in this class.
        /// The Settings setter replaces null with a new SettingCollection, so after a constructor
        /// has assigned Settings the field is never null until Dispose clears it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
                    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal SettingCollection settings;
        /// <summary>
        /// Event wrapper returned by OCRZones. InitCommon creates it, and the Fire methods below
        /// use it to announce changes to recognized zones. The zone objects themselves live in
        /// listOCRZones, not here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
                    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal OCRZones ocrZones;
        /// <summary>
        /// Event wrapper returned by UserZones. InitCommon creates it; FireUserZoneChanged,
        /// FireUserZoneAdded, FireUserZoneDeleted and FireAllUserZonesInvalid call through it. The
        /// user zone objects themselves are kept in listUserZones.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
                    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal UserZones userZones;

        /// <summary>
        /// Second stage shared by every constructor. It runs once the constructor has put a live
        /// native image in hpage. It writes that image into a page file at tempFileName and builds
        /// the managed zone lists from it. It then closes the file, frees the native image, zeroes
        /// hpage and registers with PageCache. After this, native calls get the image only through
        /// Handle.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected internal void InitCommon()
        {
            
            // Both wrappers must exist before any Fire method runs, because those methods
            // dereference userZones and ocrZones without a null check.
            ocrZones = new OCRZones(this);
                    
userZones = new UserZones(this);
                                                                        // Uses the temp path each constructor reserved
                                                                        // before its try block. A failure throws here, and
                                                                        // the constructor's catch then disposes and deletes
                                                                        // that path.
                                                                        CSDKException.Check(Engine.kRecCreatePageFile(Settings.settingID, this.hpage, tempFileName), true);
            // Letters and frames are flagged for serialization on this handle before the page file
            // is closed below. Both calls pass true to Check, so a failure aborts construction.
            CSDKException.Check(Engine.kRecSetSerializationFlag(hpage, Engine.PAGE_SFLAGS.SFLAGS_SAVELETTERS, true), true);
            CSDKException.Check(Engine.kRecSetSerializationFlag(hpage, Engine.PAGE_SFLAGS.SFLAGS_SAVEFRAMES, true), true);
                    
// The lists were created empty by the constructor. The Collect methods leave them empty when the
// native count is zero, and otherwise fill one managed object per native zone.
CollectUserZones(hpage);
CollectOCRZones(hpage);
            
            // The plain close is used here, while Dispose uses the NoSave variant on a still-open
            // page file. Closing comes after the zone lists are collected because the handle is
            // freed next.
            CSDKException.Check(Engine.kRecClosePageFile(Settings.settingID, this.hpage), true);
            CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecFreeImg(hpage), true);
            // Zeroed right after the free so that Dispose, whether from a later failure or normal
            // cleanup, does not free the same image twice.
            this.hpage = System.IntPtr.Zero;
            // From here on, Handle calls PageCache.Register before every read of hpage, and
            // Dispose calls PageCache.Unregister.
            PageCache.Register(this);
        }

        /// <summary>
        /// The finalizer runs only for a Page whose Dispose was never called; explicit disposal
        /// suppresses it. Dispose(false) still closes any live image and deletes the temp file.
        /// </summary>
        ~Page()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }
        
        /// <summary>
        /// Cleanup shared by Dispose() and the finalizer. A repeat call finds hpage zero and
        /// tempFileName null, so the close, free and delete steps are skipped. Only the
        /// PageCache.Unregister call is repeated. Every constructor's catch block also calls this,
        /// so it must cope with a partly built page whose settings may still be null.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        protected virtual void Dispose(bool disposing)
        {
            // Unregister happens outside the page lock, before any native state is torn down.
            PageCache.Unregister(this);
            lock (this)
            {
                // hpage is non-zero when a constructor failed after loading but before InitCommon
                // freed the image, or whenever it has been set again since then. In those cases
                // the page file is abandoned without saving and the image is freed.
                if (this.hpage != System.IntPtr.Zero)
                {
                    Engine.kRecClosePageFileNoSave(Settings.settingID, this.hpage);
                    Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecFreeImg(hpage);
                }
                // Errors from deleting the temp file are swallowed so that disposal never throws,
                // whether it comes from the finalizer, from Dispose() or from a failing
                // constructor. File.Delete does not throw when the file is already missing.
                try
                {
                    if (this.tempFileName != null)
                    {
                        System.IO.File.Delete(this.tempFileName);
                    }
                }
                catch
                {
                }
                // Clearing the handle, path and settings makes later calls to Dispose skip the
                // native and file work.
                this.hpage = System.IntPtr.Zero;
                this.tempFileName = null;
                
this.settings = null;
            }
            // Finalization is suppressed only on the explicit Dispose path. In the finalizer it is
            // unnecessary.
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        /** 
         * @overload public Page (string filename, int index, SettingCollection settings = null, bool datastream = false)
         * @brief Loads an image from a file
         * @param filename The file containing the image
         * @param index Index of the image to load, or -1 if the whole file
         * @param settings Collection of settings to use when recognizing, or null to use defaults
         * @param datastream Flag to indicate keeping the raw image data in memory
         * @note Index is ignored when datastream is true.
         * @throws CSDKException If there is a problem loading the image from the file.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(string filename, int index, SettingCollection settings = null, bool datastream = false)
        {
            // Each constructor follows the same order. It reserves the temp path first, so that
            // the catch block's Dispose can delete it. It creates both lists before InitCommon,
            // because CollectUserZones and CollectOCRZones read their Count. It assigns Settings
            // before loading, because settingID is needed for the native call.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                // A null argument becomes a fresh default SettingCollection through the Settings
                // setter.
                Settings = settings;
                // The datastream flag picks the DataStream loader, which fills hpage by ref,
                // instead of the ordinary loader, which fills it by out. Both receive the same
                // index argument.
                if (datastream)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadImgDataStreamF(Settings.settingID, filename, ref this.hpage, index), true);
                }
                else
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadImgF(Settings.settingID, filename, out this.hpage, index), true);
                }
                // InitCommon saves the loaded image into the page file and frees the handle.
                InitCommon();
            }
            catch
            {
                // Dispose releases any loaded image and the temp file before the original
                // exception is rethrown unchanged with "throw;". Because Dispose() suppresses
                // finalization, a failed constructor leaves no finalizer work behind.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Path of the page file that holds this page's image between native calls. Every
        /// constructor sets it before its try block, and Dispose deletes the file and sets the
        /// field to null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
                    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal string tempFileName;

        /// <summary>
        /// Native image handle. It is live from a constructor's load until InitCommon frees it.
        /// After that, native calls read it only through the Handle getter, which registers with
        /// PageCache first.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
                    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal IntPtr hpage;

        /// <summary>
        /// Managed mirror of the native user zones. The zone at list position i is identified by
        /// native index i, because GetUserZoneIndex returns the list position and every zone call
        /// passes that position to the engine. CollectUserZones replaces the whole list, and
        /// earlier zone objects then no longer resolve to an index.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
                    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal List<UserZone> listUserZones;

        /// <summary>
        /// Managed mirror of the native OCR zones, matched to native indexes by position in the
        /// same way. CollectOCRZones rebuilds it after most edits and recognition runs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
                    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal List<OCRZone> listOCRZones;

        /** 
         * @overload public Page (byte[] bitmap, IMG_INFO imageinfo, SettingCollection settings = null)
         * @brief Loads an image from memory 
         * @param bitmap Raw data of the image to load
         * @param imageinfo Information about the image to load
         * @param settings Collection of settings to use when recognizing, or null to use defaults
         * @throws CSDKException If there is a problem loading the image from memory.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(byte[] bitmap, IMG_INFO imageinfo, SettingCollection settings = null)
        {
            // Builds the page from uncompressed image data held in memory, with imageinfo
            // describing its layout. The order of steps, and the cleanup on failure, match the
            // file-loading constructor.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                Settings = settings;
                // The byte array and imageinfo are handed to the engine as is. Only the handle
                // returned by ref is kept.
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadImgM(Settings.settingID, bitmap, imageinfo, ref this.hpage), true);
                InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        
        /** 
         * @overload public Page (Bitmap bitmap, IMG_INFO imageinfo, SettingCollection settings = null)
         * @brief Creates an image from a .Net Bitmap
         * @param bitmap Bitmap object
         * @param imageinfo Information about the image to load
         * @param settings Collection of settings to use when recognizing, or null to use defaults
         * @note The bitmap parameter is used to copy the image into this Page object; a reference to it is not retained in this Page.
         * @throws CSDKException If there is a problem loading the image from memory.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(Bitmap bitmap, IMG_INFO imageinfo, SettingCollection settings = null)
        {
            // Builds the page from a System.Drawing Bitmap. It first creates a blank native image,
            // then copies the bitmap into it.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                Settings = settings;
                // The blank image takes its width and height from imageinfo.Size and its
                // resolution from imageinfo.DPI, so those values must describe the bitmap. For
                // example, Size 1700x2200 at DPI 200x200 creates a page of that size before any
                // pixels are copied.
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCreateImg(Settings.settingID, imageinfo.Size.cx, imageinfo.Size.cy, imageinfo.DPI.cx, imageinfo.DPI.cy, imageinfo.BitsPerPixel, out this.hpage), true);
                // The bitmap is copied with its top-left corner at (0,0) of the new image. No
                // reference to it is kept.
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecPutImgArea(Settings.settingID, bitmap, this.hpage, 0, 0), true);
                    
InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        
        /** 
         * @overload public Page (byte[] bitmap, COMPRESSED_IMG_INFO imageinfo, SettingCollection settings = null, bool datastream = false)
         * @brief Loads an image from memory 
         * @param bitmap Raw data of the image to load
         * @param imageinfo Information about the encoding of the image to load
         * @param settings Collection of settings to use when recognizing, or null to use defaults
         * @param datastream Flag to indicate keeping the raw image data in memory.
         * @throws CSDKException If there is a problem loading the image from memory.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(byte[] bitmap, COMPRESSED_IMG_INFO imageinfo, SettingCollection settings = null, bool datastream = false)
        {
            // Builds the page from an encoded image held in a byte array. imageinfo describes the
            // encoding. The datastream flag again chooses the DataStream loader.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                Settings = settings;
                if (datastream)
                {
                    // bitmap.Length is passed as the data size, so the whole array is treated as
                    // one encoded image. A null array throws at .Length inside the try, so the
                    // page is disposed before the exception propagates.
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadImgDataStreamMC(Settings.settingID, bitmap, bitmap.Length, imageinfo, ref this.hpage), true);
                }
                else
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadImgMC(Settings.settingID, bitmap, bitmap.Length, imageinfo, ref this.hpage), true);
                }
                    
InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /** 
         * @overload public Page (ImageFile file, int index, SettingCollection settings = null, bool datastream = false)
         * @brief Loads an image from an ImageFile
         * @param file The file containing the image
         * @param index Index of the image to load, or -1 for the whole file
         * @param settings Collection of settings to use when recognizing, or null to use defaults
         * @param datastream Flag to indicate keeping the raw image data in memory
         * @note The index parameter is ignored when datastream is true.
         * @throws CSDKException If there is a problem loading the image from the file.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(ImageFile file, int index, SettingCollection settings = null, bool datastream = false)
        {
            // Same as the filename constructor, but reads from an already opened ImageFile through
            // its himagefile handle instead of opening a path.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                Settings = settings;
                if (datastream)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadImgDataStream(Settings.settingID, file.himagefile, ref this.hpage, index), true);
                }
                else
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadImg(Settings.settingID, file.himagefile, out this.hpage, index), true);
                }
                    
InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }
                /** 
         * @brief Initializes a Page using a Scanner to grab from hardware
         * @param scanner The scanner to grab from.
         * @throws CSDKException If there is a problem starting the scan        
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(Scanner scanner)
        {
            // Acquires one image from a scanner. It uses the scanner's own settings collection, so
            // this page and the scanner share that object.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                Settings = scanner.Settings;
                // The scanner is marked selected before the load call, which then reads from it.
                scanner.Selected = true;
                // The IMGF_SCANNER constant stands in for an image file handle. The index -1 is
                // passed as the image index.
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadImg(Settings.settingID, Normenex.OmniPage.CSDK.CAPI.RecAPI.IMGF_SCANNER, out this.hpage, -1), true);
                    
InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /** 
         * @overload public Page (Page page, SettingCollection settings = null)
         * @brief Copies an existing page, making a new instance of it
         * @param page The page to copy
         * @param settings Collection of settings to use when recognizing, or null to use default settings
         * @throws CSDKException If there is a problem copying the page.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(Page page, SettingCollection settings = null)
        {
            // Duplicates another page's current image into a new, independent page with its own
            // temp file and zone objects. The settings argument does not inherit from the source
            // page: null gives a fresh default collection.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                Settings = settings;
                // The source page is locked during duplication, so no other thread can run a
                // native call on it at the same time. page.Handle also registers the source with
                // PageCache.
                lock (page)
                {
                    CSDKException.Check(Engine.kRecDuplicateImg(Settings.settingID, page.Handle, out this.hpage), true);
                }
                InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /** 
         * @overload public Page (int sizex, int sizey, int dpix, int dpiy, ushort bitsperpixel, SettingCollection settings = null)
         * @brief Creates a blank image that can be written to
         * @param sizex Width of the created image, in pixels.
         * @param sizey Height of the created image, in pixels.
         * @param dpix Horizontal DPI resolution of the created image.
         * @param dpiy Vertical DPI resolution of the created image.
         * @param bitsperpixel Color depth of the created image.
         * @param settings Collection of settings to use when recognizing, or null to use default settings
         * @throws CSDKException If there is a problem creating the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(int sizex, int sizey, int dpix, int dpiy, ushort bitsperpixel, SettingCollection settings = null)
        {
            // Creates an empty image of the given size, resolution and depth. For example, sizex
            // 2480, sizey 3508, dpix and dpiy 300 and bitsperpixel 1 gives a blank page of that
            // size.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                Settings = settings;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCreateImg(Settings.settingID, sizex, sizey, dpix, dpiy, bitsperpixel, out this.hpage), true);
                InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /** 
         * @overload public Page (IMG_INFO info, START_CONV flags, byte[] palette, byte[][] lines, SettingCollection settings = null)
         * @brief Creates a page with no initial image data, allowing you to write your own data.
         *
         * This method can be used to programmatically create an image by specifying lines of image data.
         * @param info IMG_INFO specifying the properties of the created image.
         * @param flags START_CONV
         * @param palette Optional color palette. Only for images with less than 8 bits per pixel.
         * @param lines An array of arrays. Each sub-array must contain a single line of native data of the image created.
         * @param settings Collection of settings to use when recognizing, or null to use default settings
         * @throws CSDKException If there is a problem writing to the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(IMG_INFO info, START_CONV flags, byte[] palette, byte[][] lines, SettingCollection settings = null)
        {
            // Builds an image line by line through a write stream that the engine opens with info,
            // flags and an optional palette.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                Settings = settings;
                // The stream starts at zero and is filled by kRecStartWriteImgEx. Every write and
                // the final stop go through this stream.
                IntPtr stream = System.IntPtr.Zero;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecStartWriteImgEx(Settings.settingID, info, flags, palette, ref stream), true);
                // Lines are written in array order, one kRecWriteImgEx call per sub-array. For
                // example, lines with 3 elements gives three writes, then the stop. The first
                // failed write throws and skips the stop call.
                for (int i = 0; i < lines.Length; ++i)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecWriteImgEx(stream, lines[i]), true);
                }
                // Stopping the stream hands back the finished image as hpage, which InitCommon
                // then saves and frees.
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecStopWriteImgEx(stream, out this.hpage), true);
                InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /** 
         * @overload public Page (IMG_INFO info, START_CONV flags, byte[][] lines)
         * @brief Creates a page with no initial image data, allowing you to write your own data.
         *
         * This method can be used to programmatically create an image by specifying lines of image data.
         * @param info IMG_INFO specifying the properties of the created image.
         * @param flags START_CONV
         * @param lines An array of arrays. Each sub-array must contain a single line of native data of the image created.
         * @throws CSDKException If there is a problem writing to the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page(IMG_INFO info, START_CONV flags, byte[][] lines)
        {
            // Same as the previous constructor but without a palette or settings parameter.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                // No settings parameter exists here, so this reads the field, which is still null.
                // The setter therefore installs a new default SettingCollection.
                Settings = settings;
                IntPtr stream = System.IntPtr.Zero;
                // This overload of kRecStartWriteImgEx takes no palette and returns the stream by
                // out.
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecStartWriteImgEx(Settings.settingID, info, flags, out stream), true);
                for (int i = 0; i < lines.Length; ++i)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecWriteImgEx(stream, lines[i]), true);
                }
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecStopWriteImgEx(stream, out this.hpage), true);
                InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        
        /** 
         * @brief Constructor for creating a page around an existing image handle
         * @param page Handle to an existing image
         * @param settings Collection of settings to use when recognizing, or null to use default settings
         */ 
        [System.Security.SecuritySafeCritical]
        protected Page(IntPtr page, SettingCollection settings = null)
        {
            // Wraps a native image handle created elsewhere, as ConvertToBW, TransformImg and
            // CreateBookPages do. InitCommon frees the passed handle after saving it into this
            // page's file, so the caller must neither use nor free it afterwards. If construction
            // fails, Dispose frees it instead.
            this.tempFileName = Engine.GetTempFileName(null, null);
            this.hpage = System.IntPtr.Zero;
            this.listUserZones = new List<UserZone>();
            this.listOCRZones = new List<OCRZone>();
            try
            {
                Settings = settings;
                // The handle is adopted directly, with no load call. This Page now owns it.
                this.hpage = page;
                InitCommon();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Internal factory for code outside this class that holds a raw image handle. Ownership of
        /// the handle passes to the new Page just as with the protected constructor.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static Page CreatePage(IntPtr page, SettingCollection settings = null)
        {
            return new Page(page, settings);
        }

        /** 
         * @brief Settings collection to use when recognizing this Page.
         */ 
        public SettingCollection Settings
        {
            [System.Security.SecuritySafeCritical]
            get { return settings; }
            // Null is never stored. For example, setting Settings = null leaves the page with a
            // new default SettingCollection, not with no settings.
            [System.Security.SecuritySafeCritical]
            set { this.settings = value == null ? new SettingCollection() : value; }
            
        }

        /// <summary>
        /// Backing flag for Dirty. A new Page starts with false because the field is not set by any
        /// constructor. Inside this class it is only ever set to true: by zone edits, template and
        /// recognition operations, and FireImageChanged.
        /// </summary>
        private bool dirty;
        /** 
         * @brief Flag indicating whether or not this Page has been modified from its contents when loaded from a source.
         * Set to false after loaded from any source, set to true when modifed.
         */ 
        public bool Dirty
        {
            [System.Security.SecuritySafeCritical]
            get { return dirty; }
            [System.Security.SecuritySafeCritical]
            set { dirty = value; }
        }

        /** 
         * @brief Raw handle to the page
         */ 
        protected internal IntPtr Handle
        {
            // Each read locks the page and calls PageCache.Register before returning hpage.
            // InitCommon leaves hpage zero, so callers rely on this step rather than on the field.
            // Methods that already hold lock(this) can use Handle freely, because a .NET monitor
            // can be re-entered by the thread that holds it.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    PageCache.Register(this);
                    return this.hpage;
                }
            }
        }

        /** 
         * @brief List of user-defined zones
         */ 
        public UserZones UserZones
        {
            // Returns the event wrapper created in InitCommon, not a copy of listUserZones. The
            // zone objects come from GetUserZones and related methods.
            [System.Security.SecuritySafeCritical]
            get { return userZones; }
            
        }

        /** 
         * @brief List of OCR-generated zones
         */ 
        public OCRZones OCRZones
        {
            [System.Security.SecuritySafeCritical]
            get { return ocrZones; }
            
        }
        
        /// <summary>
        /// Called by the Set and Update methods after a successful native edit. When fireocrzones
        /// is true, the OCR list was rebuilt during the edit, so listeners of OCR zones are told
        /// their old objects are invalid.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void FireUserZoneChanged(UserZone zone, bool fireocrzones)
        {
            this.userZones.FireZoneChanged(zone);
            if (fireocrzones)
            {
                FireAllOCRZonesInvalid();
            }
        }

        /// <summary>
        /// Used by the Insert methods once the new zone object is in listUserZones, so listeners
        /// can find it right away.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void FireUserZoneAdded(UserZone zone, bool fireocrzones)
        {
            this.userZones.FireZoneAdded(zone);
            if (fireocrzones)
            {
                FireAllOCRZonesInvalid();
            }
        }

        /// <summary>
        /// Used by DeleteUserZone after the zone object has left listUserZones.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void FireUserZoneDeleted(UserZone zone, bool fireocrzones)
        {
            this.userZones.FireZoneDeleted(zone);
            if (fireocrzones)
            {
                FireAllOCRZonesInvalid();
            }
        }

        /// <summary>
        /// Used after any operation that re-collected user zones, such as template application,
        /// zone loading, preprocessing or image changes. Every earlier user zone object is then
        /// stale.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void FireAllUserZonesInvalid(bool fireocrzones)
        {
            this.userZones.FireAllZonesInvalid();
            if (fireocrzones)
            {
                FireAllOCRZonesInvalid();
            }
        }

        /// <summary>
        /// Only SetOCRZoneName and SetOCRZoneFormFieldName raise this. Other OCR edits either
        /// rebuild the whole list or raise nothing.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void FireOCRZoneChanged(OCRZone zone)
        {
            this.ocrZones.FireZoneChanged(zone);
        }
                
        /// <summary>
        /// Raised whenever CollectOCRZones has replaced listOCRZones, so earlier OCR zone objects
        /// no longer map to any index.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void FireAllOCRZonesInvalid()
        {
            this.ocrZones.FireAllZonesInvalid();
        }

        /// <summary>
        /// Rebuilds listUserZones from the native zones of handle and reports whether it did. It
        /// returns false only when both the old and new counts are zero. In every other case it
        /// creates fresh objects and returns true, even if the count is unchanged. For example,
        /// with 2 zones before and 2 after, it still returns true and the two old objects become
        /// stale.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal bool CollectUserZones(IntPtr handle)
        {
            lock (this)
            {
                int oldCount = this.listUserZones.Count;
                int newCount = 0;
                // The count call's result is not checked. newCount keeps whatever the out
                // parameter receives.
                Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetZoneCount(handle, out newCount);

                if ((newCount == oldCount) && (newCount == 0))
                {
                    // no zones - don't change anything
                    return false;
                }
                // The new list replaces the old one, so objects handed out earlier are no longer
                // found by GetUserZoneIndex.
                this.listUserZones = new List<UserZone>();
                for (int i = 0; i < newCount; i++)
                {
                    // Both values start at NONE and are filled by kRecGetAnchorInfo for zone i.
                    ANCHORCONTENT content = ANCHORCONTENT.ANCHORCONTENT_NONE;
                    ANCHORTYPE type = ANCHORTYPE.ANCHORTYPE_NONE;
                    // Check with false reports success as a bool without throwing. On the first
                    // failure the loop stops, so the list can end up shorter than newCount while
                    // the method still returns true.
                    if (!CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetAnchorInfo(handle, i, ref content, ref type), false))
                    {
                        break;
                    }
                    // A zone with no anchor content becomes an InputZone, and any other content
                    // becomes an AnchorZone. The type value is read but does not affect the
                    // choice.
                    if (content == ANCHORCONTENT.ANCHORCONTENT_NONE)
                    {
                        listUserZones.Add(new InputZone(this));
                    }
                    else
                    {
                        listUserZones.Add(new AnchorZone(this));
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Rebuilds listOCRZones with one fresh OCRZone per native OCR zone. It returns false only
        /// when the old and new counts are both zero. Callers use the result to decide whether to
        /// raise FireAllOCRZonesInvalid.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal bool CollectOCRZones(IntPtr handle)
        {
            lock (this)
            {
                int oldCount = this.listOCRZones.Count;
                int newCount = 0;
                Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneCount(handle, out newCount);

                // For example, a page never recognized has 0 OCR zones before and after an edit.
                // That returns false, and no OCR invalidation fires.
                if ((newCount == oldCount) && (newCount == 0))
                {
                    // no zones - don't change anything
                    return false;
                }
                this.listOCRZones = new List<OCRZone>();
                for (int i = 0; i < newCount; i++)
                {
                    listOCRZones.Add(new OCRZone(this));
                }
                return true;
            }
        }

        /// <summary>
        /// Returns a copy made under the lock. A later CollectUserZones replaces the field, but the
        /// copy the caller holds stays unchanged.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal List<UserZone> GetUserZones()
        {
            lock (this)
            {
                return new List<UserZone>(this.listUserZones);
            }
        }

        /// <summary>
        /// Returns a snapshot of the OCR zone list under the same rule as GetUserZones.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal List<OCRZone> GetOCRZones()
        {
            lock (this)
            {
                return new List<OCRZone>(this.listOCRZones);
            }
        }

        [System.Security.SecuritySafeCritical]
        internal int GetUserZoneCount()
        {
            lock (this)
            {
                return this.listUserZones.Count;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal int GetOCRZoneCount()
        {
            lock (this)
            {
                return this.listOCRZones.Count;
            }
        }

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from List&lt;T&gt;.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal UserZone GetUserZone(int index)
        {
            lock (this)
            {
                return this.listUserZones[index];
            }
        }

        [System.Security.SecuritySafeCritical]
        internal OCRZone GetOCRZone(int index)
        {
            lock (this)
            {
                return this.listOCRZones[index];
            }
        }

        /// <summary>
        /// Maps a zone object to its native index, which is its position in listUserZones. The cast
        /// to object makes this a reference comparison even if Zone overloads ==.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal int GetUserZoneIndex(Zone zone)
        {
            lock (this)
            {
                int result = this.listUserZones.FindIndex(delegate(UserZone z) { return (object)z == zone; });
                // A zone missing from the list, for example one from before a re-collect, yields
                // Int32.MinValue instead of -1. That value is passed straight on to the engine by
                // every caller.
                return (result == -1) ? Int32.MinValue : result;
            }            
        }

        /// <summary>
        /// The OCR counterpart of GetUserZoneIndex: a reference match on position in listOCRZones,
        /// with Int32.MinValue when the zone is absent.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal int GetOCRZoneIndex(Zone zone)
        {
            lock (this)
            {
                int result = this.listOCRZones.FindIndex(delegate(OCRZone z) { return (object)z == zone; });
                return (result == -1) ? Int32.MinValue : result;
            }            
        }

        /// <summary>
        /// Looks up the zone's native index, then reads its ZONE record for the image chosen by
        /// imageindex. Any failure throws.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal ZONE GetUserZoneInfo(IMAGEINDEX imageindex, Zone zone)
        {
            lock (this)
            {
                ZONE info;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetZoneInfo(Handle, imageindex, out info, GetUserZoneIndex(zone)), true);
                return info;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal ZONE GetOCRZoneInfo(IMAGEINDEX imageindex, OCRZone zone)
        {
            lock (this)
            {
                ZONE info;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneInfo(Handle, imageindex, out info, GetOCRZoneIndex(zone)), true);
                return info;
            }
        }

        /// <summary>
        /// Returns the rectangles that make up the zone's area in the chosen image's coordinates.
        /// The array comes back through the out parameter.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal RECT[] GetUserZoneLayout(IMAGEINDEX imageindex, Zone zone)
        {
            lock (this)
            {
                RECT[] rects;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetZoneLayout(Handle, imageindex, out rects, GetUserZoneIndex(zone)), true);
                return rects;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal RECT[] GetOCRZoneLayout(IMAGEINDEX imageindex, OCRZone zone)
        {
            lock (this)
            {
                RECT[] rects;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneLayout(Handle, imageindex, out rects, GetOCRZoneIndex(zone)), true);
                return rects;
            }
        }

        /// <summary>
        /// Returns the zone's outline as points rather than rectangles, for the chosen image.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal POINT[] GetUserZoneNodeArray(IMAGEINDEX imageindex, Zone zone)
        {
            lock (this)
            {
                POINT[] points;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetZoneNodeArray(Handle, imageindex, out points, GetUserZoneIndex(zone)), true);
                return points;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal POINT[] GetOCRZoneNodeArray(IMAGEINDEX imageindex, OCRZone zone)
        {
            lock (this)
            {
                POINT[] points;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneNodeArray(Handle, imageindex, out points, GetOCRZoneIndex(zone)), true);
                return points;
            }
        }

        /// <summary>
        /// Reads one named attribute of a user zone. The native index is resolved on every call.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal string GetUserZoneAttribute(string key, Zone zone)
        {
            lock (this)
            {
                String value;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetZoneAttribute(Handle, GetUserZoneIndex(zone), key, out value), true);
                return value;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal string GetOCRZoneAttribute(string key, OCRZone zone)
        {
            lock (this)
            {
                String value;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneAttribute(Handle, GetOCRZoneIndex(zone), key, out value), true);
                return value;
            }
        }

        /// <summary>
        /// Enumerates all attributes of a user zone by passing the previous key back to the engine.
        /// For example, with attributes a=1 and b=2: null gives a, a gives b, and b gives an empty
        /// key, so the result is {a:1, b:2}.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal Dictionary<String, String> GetUserZoneAttributes(Zone zone)
        {
            lock (this)
            {
                Dictionary<String, String> dict = new Dictionary<String, String>();
                int index = GetUserZoneIndex(zone);
                string key = null;
                string newKey;
                string value;
                IntPtr ptr = this.Handle;
                // The first call passes a null key to get the first attribute. Later calls pass
                // the key just read.
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetNextZoneAttribute(ptr, index, key, out newKey, out value), true);
                // A null or empty newKey ends the enumeration, including on the very first call
                // when the zone has no attributes.
                while (!String.IsNullOrEmpty(newKey))
                {
                    key = newKey;
                    newKey = null;
                    // Dictionary.Add throws ArgumentException if the engine returns the same key
                    // twice.
                    dict.Add(key, value);
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetNextZoneAttribute(ptr, index, key, out newKey, out value), true);
                }
                return dict;
            }
        }

        /// <summary>
        /// OCR zone counterpart of GetUserZoneAttributes, using the same previous-key enumeration.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal Dictionary<String, String> GetOCRZoneAttributes(OCRZone zone)
        {
            lock (this)
            {
                Dictionary<String, String> dict = new Dictionary<String, String>();
                int index = GetOCRZoneIndex(zone);
                string key = null;
                string newKey;
                string value;
                IntPtr ptr = this.Handle;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetNextOCRZoneAttribute(ptr, index, key, out newKey, out value), true);
                while (!String.IsNullOrEmpty(newKey))
                {
                    key = newKey;
                    newKey = null;
                    dict.Add(key, value);
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetNextOCRZoneAttribute(ptr, index, key, out newKey, out value), true);
                }
                return dict;
            }
        }

        /// <summary>
        /// Returns the enabled barcode types for a user zone, plus the barbinary and zonelevel
        /// flags. Unlike most getters, it also passes settingID.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal BAR_ENA[] GetUserZoneBarTypes(Zone zone, out bool barbinary, out bool zonelevel)
        {
            lock (this)
            {
                BAR_ENA[] types;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetZoneBarTypes(Settings.settingID, Handle, GetUserZoneIndex(zone), out types, out barbinary, out zonelevel), true);
                return types;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal BAR_ENA[] GetOCRZoneBarTypes(OCRZone zone, out bool barbinary, out bool zonelevel)
        {
            lock (this)
            {
                BAR_ENA[] types;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneBarTypes(Settings.settingID, Handle, GetOCRZoneIndex(zone), out types, out barbinary, out zonelevel), true);
                return types;
            }
        }

        /// <summary>
        /// Reads the zone's native name by its current list position.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal string GetUserZoneName(UserZone zone)
        {
            lock (this)
            {
                String name;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetZoneName(Handle, GetUserZoneIndex(zone), out name), true);
                return name;
            }
        }

        /// <summary>
        /// Template for the editing methods that follow. The native call and CollectOCRZones run
        /// under the lock and the result is only stored. Events fire after the lock is released, so
        /// handlers run without holding the page. The error is thrown last, after listeners have
        /// heard about any rebuilt OCR list.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetUserZoneName(string name, UserZone zone)
        {
            // Both locals are declared outside the lock so the event and error steps after it can
            // read them.
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                // Dirty is set before the native call, so it stays true even when the call fails.
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetZoneName(ptr, GetUserZoneIndex(zone), name);
                // The OCR list is re-collected after every zone edit, whether or not the edit
                // succeeded, since the engine may have altered OCR zones either way.
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            // On success, the changed zone is announced, together with OCR invalidation if the OCR
            // list was rebuilt.
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            // Throws the stored error, if any, only after the events above have run.
            CSDKException.Check(result, true);
        }

        [System.Security.SecuritySafeCritical]
        internal string GetOCRZoneName(OCRZone zone)
        {
            lock (this)
            {
                String name;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneName(Handle, GetOCRZoneIndex(zone), out name), true);
                return name;
            }
        }

        /// <summary>
        /// Renames an OCR zone. Unlike the user zone setters, it does not re-collect any list. A
        /// failure throws inside the lock, before any event.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetOCRZoneName(string name, OCRZone zone)
        {
            lock (this)
            {
                this.Dirty = true;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetOCRZoneName(Handle, GetOCRZoneIndex(zone), name), true);
            }
            // Reached only when the rename succeeded.
            FireOCRZoneChanged(zone);
        }

        [System.Security.SecuritySafeCritical]
        internal string GetUserZoneFormFieldName(UserZone zone)
        {
            lock (this)
            {
                String name;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetZoneFormFieldName(Handle, GetUserZoneIndex(zone), out name), true);
                return name;
            }
        }

        /// <summary>
        /// Same sequence as SetUserZoneName: edit and OCR re-collect under the lock, events outside
        /// it, error thrown last.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetUserZoneFormFieldName(string name, UserZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetZoneFormFieldName(ptr, GetUserZoneIndex(zone), name);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        [System.Security.SecuritySafeCritical]
        internal string GetOCRZoneFormFieldName(OCRZone zone)
        {
            lock (this)
            {
                String name;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneFormFieldName(Handle, GetOCRZoneIndex(zone), out name), true);
                return name;
            }
        }

        /// <summary>
        /// Same shape as SetOCRZoneName: no re-collect, and an event only on success.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetOCRZoneFormFieldName(string name, OCRZone zone)
        {
            lock (this)
            {
                this.Dirty = true;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetOCRZoneFormFieldName(Handle, GetOCRZoneIndex(zone), name), true);
            }
            FireOCRZoneChanged(zone);
        }

        /// <summary>
        /// Writes one attribute on a user zone, using the same lock, re-collect, event and error
        /// order as SetUserZoneName.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetUserZoneAttribute(string key, string value, UserZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetZoneAttribute(ptr, GetUserZoneIndex(zone), key, value);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Sets barcode types on a user zone through the same edit pattern. This native call takes
        /// no settingID, unlike its getter.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetZoneBarTypes(BAR_ENA[] types, UserZone zone, bool barbinary)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetZoneBarTypes(ptr, GetUserZoneIndex(zone), types, barbinary);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Deletes a user zone from the engine and from listUserZones. The native index is resolved
        /// before the object is removed, so the engine deletes the right zone. Zones after it move
        /// one position down in the list.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void DeleteUserZone(UserZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                // GetUserZoneIndex is evaluated while the zone is still in the list.
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDeleteZone(Handle, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
                // The object is removed from the managed list whatever result the native delete
                // returned.
                listUserZones.Remove(zone);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneDeleted(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Replaces a user zone's definition for the chosen image, then follows the same event
        /// order as SetUserZoneName.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void UpdateUserZone(IMAGEINDEX imageindex, ZONE zoneinfo, InputZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecUpdateZone(ptr, imageindex, zoneinfo, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Updates an OCR zone's definition. It raises no event and does not re-collect. A failure
        /// throws inside the lock.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void UpdateOCRZone(IMAGEINDEX imageindex, ZONE zoneinfo, OCRZone zone)
        {
            lock (this)
            {
                this.Dirty = true;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecUpdateOCRZone(Handle, imageindex, zoneinfo, GetOCRZoneIndex(zone)), true);
            }
        }

        /// <summary>
        /// Adds a rectangle to a user zone's area, then re-collects OCR zones and notifies
        /// listeners as in SetUserZoneName.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void AddUserZoneRect(IMAGEINDEX imageindex, RECT rect, InputZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecAddZoneRect(ptr, imageindex, rect, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Subtracts a rectangle from a user zone's area, with the same re-collect and event order
        /// as AddUserZoneRect.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SubUserZoneRect(IMAGEINDEX imageindex, RECT rect, InputZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSubZoneRect(ptr, imageindex, rect, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Replaces a user zone's whole area with the given rectangles, following the same pattern.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetUserZoneLayout(IMAGEINDEX imageindex, RECT[] rects, InputZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetZoneLayout(ptr, imageindex, rects, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Returns the anchor zones this input zone refers to. The engine returns native indexes,
        /// and they are turned back into zone objects by list position.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal UserZone[] GetUserZoneRefAnchors(InputZone zone)
        {
            lock (this)
            {
                int[] indexes;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetZoneRefAnchors(Handle, GetUserZoneIndex(zone), out indexes), true);
                UserZone[] result = new UserZone[indexes.Length];
                for (int i = 0; i < indexes.Length; ++i)
                {
                    // An index outside listUserZones throws ArgumentOutOfRangeException from
                    // List<T>.
                    result[i] = listUserZones[indexes[i]];
                }
                return result;
            }
        }

        /// <summary>
        /// Converts each anchor object to its native index under the lock, then stores the
        /// references.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetUserZoneRefAnchors(REF_ANCHOR_MODE mode, UserZone[] anchors, InputZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                int[] intanchors = new int[anchors.Length];
                for (int i = 0; i < anchors.Length; ++i)
                {
                    // An anchor that is not in listUserZones becomes Int32.MinValue in the array
                    // sent to the engine.
                    intanchors[i] = GetUserZoneIndex(anchors[i]);
                }
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetZoneRefAnchors(ptr, GetUserZoneIndex(zone), intanchors);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Returns the user zone the engine reports as the drop-out color zone, or null when there
        /// is none.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal UserZone GetDropOutColorZone()
        {
            lock (this)
            {
                int index = -1;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetDropOutColorZoneIndex(Handle, out index), true);
                // A negative index, including the initial -1 if the out value stays so, returns
                // null instead of calling GetUserZone.
                if (index >= 0)
                {
                    return GetUserZone(index);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Has the engine locate comb structure inside the zone using this page's settings. Events
        /// follow the SetUserZoneName order.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void LocateComb(InputZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLocateComb(this.settings.settingID, ptr, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Creates comb information for the zone from the top-border flag and splitter height, then
        /// re-collects and notifies.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void CreateCombInfo(InputZone zone, bool hastopborder, COMB_SPLITTER_HEIGHT splitterHeight)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCreateCombInfo(ptr, GetUserZoneIndex(zone), hastopborder, splitterHeight);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Removes the zone's comb information, with the same re-collect, event and error order.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void DeleteCombInfo(InputZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDeleteCombInfo(ptr, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Reports whether the engine treats the zone as a comb field. This read does not touch the
        /// lists.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal bool IsComb(InputZone zone)
        {
            lock (this)
            {
                bool result;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecIsComb(Handle, GetUserZoneIndex(zone), out result), true);
                return result;
            }
        }

        /// <summary>
        /// Reads the number of comb cells the engine holds for the zone.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal int GetCombCellCount(InputZone zone)
        {
            lock (this)
            {
                int result;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetCombCellCount(Handle, GetUserZoneIndex(zone), out result), true);
                return result;
            }
        }

        /// <summary>
        /// Changes the comb's top-border flag and splitter height, following the same edit pattern
        /// as CreateCombInfo.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetCombInfo(InputZone zone, bool hastopborder, COMB_SPLITTER_HEIGHT splitterHeight)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetCombInfo(ptr, GetUserZoneIndex(zone), hastopborder, splitterHeight);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Returns the comb's top-border flag and splitter height through out parameters. Any
        /// failure throws.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void GetCombInfo(InputZone zone, out bool hastopborder, out COMB_SPLITTER_HEIGHT splitterHeight)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetCombInfo(Handle, GetUserZoneIndex(zone), out hastopborder, out splitterHeight), true);
            }
        }

        /// <summary>
        /// Replaces the comb's cells for the chosen image, then re-collects OCR zones and notifies.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetCombCells(InputZone zone, IMAGEINDEX imageindex, COMB_CELL_INFO[] cells)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetCombCells(ptr, imageindex, GetUserZoneIndex(zone), cells);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Returns the comb cells for the chosen image. The count returned by the engine is
        /// discarded, and the array length is used instead.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal COMB_CELL_INFO[] GetCombCells(InputZone zone, IMAGEINDEX imageindex)
        {
            lock (this)
            {
                COMB_CELL_INFO[] cells;
                int count;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetCombCells(Handle, imageindex, GetUserZoneIndex(zone), out cells, out count), true);
                return cells;
            }
        }

        /// <summary>
        /// Runs table detection on the zone with this page's settings. The force flag is passed to
        /// the engine unchanged.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void LocateTable(InputZone zone, bool force)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLocateTable(this.settings.settingID, ptr, GetUserZoneIndex(zone), force);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Detects table columns in the zone with this page's settings, following the same edit
        /// pattern.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void LocateTableColumns(InputZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLocateTableColumns(this.settings.settingID, ptr, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Creates table information for the zone, then re-collects OCR zones and notifies
        /// listeners.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void CreateTableInfo(InputZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCreateTableInfo(ptr, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Returns the user zone's table cell count from kRecGetCellCount.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal int GetTableCellCount(InputZone zone)
        {
            lock (this)
            {
                int result;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetCellCount(Handle, GetUserZoneIndex(zone), out result), true);
                return result;
            }
        }

        /// <summary>
        /// The OCR variant fills count by ref, so count starts at zero before the call.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal int GetOCRTableCellCount(OCRZone zone)
        {
            lock (this)
            {
                int count = 0;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRCellCount(Handle, GetOCRZoneIndex(zone), ref count), true);
                return count;
            }
        }

        /// <summary>
        /// Returns row and column counts for a user zone's table through out parameters.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void GetTableDimensions(InputZone zone, out int rows, out int columns)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetTableDimensions(Handle, GetUserZoneIndex(zone), out rows, out columns), true);
            }
        }

        /// <summary>
        /// Same as GetTableDimensions, for a recognized table zone.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void GetOCRTableDimensions(OCRZone zone, out int rows, out int columns)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRTableDimensions(Handle, GetOCRZoneIndex(zone), out rows, out columns), true);
            }
        }

        /// <summary>
        /// Reads the recognized text of one cell of an OCR table, using this page's settings.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal string GetOCRTableCellText(OCRZone zone, int cell)
        {
            lock (this)
            {
                string text;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRTableCellText(this.settings.settingID, Handle, GetOCRZoneIndex(zone), cell, out text), true);
                return text;
            }
        }

        /// <summary>
        /// Reads the name of one table cell in a user zone. cell is a cell index, for example one
        /// below GetTableCellCount.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void GetTableCellName(InputZone zone, int cell, out string name)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetCellName(Handle, GetUserZoneIndex(zone), cell, out name), true);
            }
        }

        /// <summary>
        /// Names a table cell. It sets Dirty but raises no event and does not re-collect, unlike
        /// most table edits.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetTableCellName(InputZone zone, int cell, string name)
        {
            lock (this)
            {
                this.Dirty = true;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetCellName(Handle, GetUserZoneIndex(zone), cell, name), true);
            }

        }

        /// <summary>
        /// Reads the name of a recognized table cell by cell index.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void GetOCRTableCellName(OCRZone zone, int cell, out string name)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRCellName(Handle, GetOCRZoneIndex(zone), cell, out name), true);
            }
        }

        /// <summary>
        /// Names a recognized table cell. It sets Dirty but raises no event.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetOCRTableCellName(OCRZone zone, int cell, string name)
        {
            lock (this)
            {
                this.Dirty = true;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetOCRCellName(Handle, GetOCRZoneIndex(zone), cell, name), true);
            }
        }

        /// <summary>
        /// Replaces a user zone's table cells for the chosen image, then follows the
        /// SetUserZoneName order.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetTableCells(InputZone zone, IMAGEINDEX imageindex, CELL_INFO[] cells)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetCells(ptr, imageindex, GetUserZoneIndex(zone), cells);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Builds the cell array one native call per cell. It first asks for the count, then reads
        /// cells 0 to count-1. For example, a count of 4 gives four kRecGetCellInfo calls and a
        /// 4-element array.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal CELL_INFO[] GetTableCells(InputZone zone, IMAGEINDEX imageindex)
        {
            lock (this)
            {
                List<CELL_INFO> cells = new List<CELL_INFO>();
                int count;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetCellCount(Handle, GetUserZoneIndex(zone), out count), true);
                for (int i = 0; i < count; ++i)
                {
                    CELL_INFO info;
                    // GetUserZoneIndex is evaluated again on every iteration. The lock keeps the
                    // list from changing between calls.
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetCellInfo(Handle, imageindex, GetUserZoneIndex(zone), i, out info), true);
                    cells.Add(info);
                }
                return cells.ToArray();
            }
        }

        /// <summary>
        /// OCR table counterpart of GetTableCells, with the count and each CELL_INFO passed by ref.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal CELL_INFO[] GetOCRTableCells(OCRZone zone, IMAGEINDEX imageindex)
        {
            lock (this)
            {
                List<CELL_INFO> cells = new List<CELL_INFO>();
                int count = 0;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRCellCount(Handle, GetOCRZoneIndex(zone), ref count), true);
                for (int i = 0; i < count; ++i)
                {
                    // Each record starts as default(CELL_INFO) because the native call takes it by
                    // ref.
                    CELL_INFO info = default(CELL_INFO);
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRCellInfo(Handle, imageindex, GetOCRZoneIndex(zone), i, ref info), true);
                    cells.Add(info);
                }
                return cells.ToArray();
            }
        }

        /// <summary>
        /// Splits table cells inside rect, vertically or horizontally, at the given position. The
        /// new divider line gets the given width, style and color. Then the usual re-collect and
        /// events follow.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SplitTableCells(InputZone zone, IMAGEINDEX imageindex, bool vertical, RECT rect, POINT position, int linewidth, RLSTYLE linestyle, int linecolor)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSplitCells(ptr, imageindex, GetUserZoneIndex(zone), vertical, rect, position, linewidth, linestyle, linecolor);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Merges the table cells covered by rect into one, then re-collects OCR zones and
        /// notifies.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void MergeTableCells(InputZone zone, IMAGEINDEX imageindex, RECT rect)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecMergeCells(ptr, imageindex, GetUserZoneIndex(zone), rect);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Hit-tests a point against the table. It returns the cell and border near the point
        /// within the xdist and ydist tolerances.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void GetPointInfoFromTable(InputZone zone, IMAGEINDEX imageindex, POINT point, int xdist, int ydist, out int cellindex, out BORDERINDEX borderindex)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetPointInfoFromTable(Handle, imageindex, GetUserZoneIndex(zone), point, xdist, ydist, out cellindex, out borderindex), true);
            }
        }

        /// <summary>
        /// Returns the tab position the engine computes for a point in the table.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal POINT GetTabPositionInTable(InputZone zone, IMAGEINDEX imageindex, POINT point)
        {
            lock (this)
            {
                POINT position;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetTabPositionInTable(Handle, imageindex, GetUserZoneIndex(zone), point, out position), true);
                return position;
            }
        }

        /// <summary>
        /// Sets one cell's color value through the usual edit pattern.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetTableCellColor(InputZone zone, int cellindex, uint color)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetCellColor(ptr, GetUserZoneIndex(zone), cellindex, color);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Reads a cell's color value, which starts at 0 before the call.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal uint GetTableCellColor(InputZone zone, int cellindex)
        {
            lock (this)
            {
                uint color = 0;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetCellColor(Handle, GetUserZoneIndex(zone), cellindex, out color), true);
                return color;
            }
        }

        /// <summary>
        /// Returns the positions of the table's horizontal splitters for the chosen image.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal int[] GetTableHSplitters(InputZone zone, IMAGEINDEX imageindex)
        {
            lock (this)
            {
                int[] hsplitters;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetHSplitters(Handle, imageindex, GetUserZoneIndex(zone), out hsplitters), true);
                return hsplitters;
            }
        }

        /// <summary>
        /// Returns the positions of the vertical splitters, the counterpart of GetTableHSplitters.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal int[] GetTableVSplitters(InputZone zone, IMAGEINDEX imageindex)
        {
            lock (this)
            {
                int[] vsplitters;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetVSplitters(Handle, imageindex, GetUserZoneIndex(zone), out vsplitters), true);
                return vsplitters;
            }
        }

        /// <summary>
        /// Moves one border of a cell to newposition, then re-collects OCR zones and notifies.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void MoveTableCellBorder(InputZone zone, IMAGEINDEX imageindex, int cellindex, BORDERINDEX borderindex, POINT newposition)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecMoveCellBorder(ptr, imageindex, GetUserZoneIndex(zone), cellindex, borderindex, newposition);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Only queries the engine and does not modify the table. It returns the drag point, the
        /// border's endpoints and the allowed min and max positions through out parameters.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void DragTableCellBorder(InputZone zone, IMAGEINDEX imageindex, int cellindex, BORDERINDEX borderindex, out POINT xy, out POINT from, out POINT to, out POINT mmin, out POINT mmax)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDragCellBorder(Handle, imageindex, GetUserZoneIndex(zone), cellindex, borderindex, out xy, out from, out to, out mmin, out mmax), true);
            }
        }

        /// <summary>
        /// Redefines an anchor zone's rectangle. The engine receives this page's settings, since
        /// anchor content may be re-read from the image. Events follow the usual order.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void UpdateAnchorZone(IMAGEINDEX imageindex, RECT rect, AnchorZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecUpdateAnchorZone(this.settings.settingID, ptr, imageindex, rect, GetUserZoneIndex(zone));
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Reads one anchor flag for the zone.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal bool GetAnchorZoneFlag(ANCHORFLAG flag, AnchorZone zone)
        {
            lock (this)
            {
                bool result;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetAnchorFlag(Handle, GetUserZoneIndex(zone), flag, out result), true);
                return result;
            }
        }

        /// <summary>
        /// Sets one anchor flag through the usual edit pattern.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetAnchorZoneFlag(ANCHORFLAG flag, bool value, AnchorZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetAnchorFlag(ptr, GetUserZoneIndex(zone), flag, value);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Reads the anchor zone's text.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal string GetAnchorZoneText(AnchorZone zone)
        {
            lock (this)
            {
                String zonetext;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetAnchorText(Handle, GetUserZoneIndex(zone), out zonetext), true);
                return zonetext;
            }
        }

        /// <summary>
        /// Sets the anchor zone's text, then re-collects OCR zones and notifies.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetAnchorZoneText(string zonetext, AnchorZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetAnchorText(ptr, GetUserZoneIndex(zone), zonetext);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Reads the anchor's regular expression string. The local variable is named zonetext but
        /// holds the pattern.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal string GetAnchorZoneRegExp(AnchorZone zone)
        {
            lock (this)
            {
                String zonetext;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetAnchorRegExp(Handle, GetUserZoneIndex(zone), out zonetext), true);
                return zonetext;
            }
        }

        /// <summary>
        /// Stores a regular expression string for the anchor through the usual edit pattern.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetAnchorZoneRegExp(string zonetext, AnchorZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetAnchorRegExp(ptr, GetUserZoneIndex(zone), zonetext);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Returns the anchor's allowed drift as a SIZE for the chosen image.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal SIZE GetAnchorZoneDrift(IMAGEINDEX imageindex, AnchorZone zone)
        {
            lock (this)
            {
                SIZE size;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetAnchorDrift(Handle, imageindex, GetUserZoneIndex(zone), out size), true);
                return size;
            }
        }

        /// <summary>
        /// Sets the anchor's allowed drift, then re-collects and notifies.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetAnchorZoneDrift(IMAGEINDEX imageindex, SIZE size, AnchorZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetAnchorDrift(ptr, imageindex, GetUserZoneIndex(zone), size);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Reads the anchor's reference point, which starts at ANCHOR_REF_POINT_NULL before the
        /// call.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal ANCHOR_REF_POINT GetAnchorZoneRefPoint(AnchorZone zone)
        {
            lock (this)
            {
                ANCHOR_REF_POINT refpoint = ANCHOR_REF_POINT.ANCHOR_REF_POINT_NULL;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetAnchorRefPoint(Handle, GetUserZoneIndex(zone), out refpoint), true);
                return refpoint;
            }
        }

        /// <summary>
        /// Changes the anchor's reference point through the usual edit pattern.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetAnchorZoneRefPoint(ANCHOR_REF_POINT refpoint, AnchorZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetAnchorRefPoint(ptr, GetUserZoneIndex(zone), refpoint);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Fills both ref arguments and returns content, so callers wanting only the content can
        /// use the return value.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal ANCHORCONTENT GetUserZoneAnchorInfo(AnchorZone zone, ref ANCHORCONTENT content, ref ANCHORTYPE type)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetAnchorInfo(Handle, GetUserZoneIndex(zone), ref content, ref type), true);
                return content;
            }
        }

        /// <summary>
        /// Changes what the anchor matches, then re-collects OCR zones and notifies.
        /// CollectUserZones is not called, so the object stays an AnchorZone even if the content
        /// becomes NONE.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetUserZoneAnchorContent(ANCHORCONTENT content, AnchorZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetAnchorContent(ptr, GetUserZoneIndex(zone), content);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Changes what the anchor does on a match, through the same edit pattern.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetUserZoneAnchorType(ANCHORTYPE type, AnchorZone zone)
        {
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetAnchorType(ptr, GetUserZoneIndex(zone), type);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneChanged(zone, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Reads the recognized text of an OCR zone using this page's settings.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal string GetOCRZoneText(OCRZone zone)
        {
            lock (this)
            {
                string text;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneText(this.settings.settingID, Handle, GetOCRZoneIndex(zone), out text), true);
                return text;
            }
        }

        /// <summary>
        /// Returns the recognized data record of an OCR zone for the chosen image.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal ZONEDATA GetOCRZoneData(OCRZone zone, IMAGEINDEX imageindex)
        {
            lock (this)
            {
                ZONEDATA data;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetOCRZoneData(Handle, imageindex, out data, GetOCRZoneIndex(zone)), true);
                return data;
            }
        }

        /** 
         * @brief Locates all zones with the given name.
         * @param name Name to match zones with.
         * @return An array of zones having the given name, or an empty array if none have the given name.
         */ 
        [System.Security.SecuritySafeCritical]
        internal UserZone[] GetUserZonesByName(string name)
        {
            lock (this)
            {
                // Compares every zone's Name to name under the page lock. Reading Name may
                // re-enter this lock, which the monitor allows. The result is an empty array when
                // nothing matches.
                return this.listUserZones.FindAll(delegate(UserZone item) { return item.Name == name; }).ToArray();
            }
        }

        /** 
         * @brief Inserts a user zone into the page
         * @param imageindex Which image the zone corresponds to
         * @param zone Zone definition to use
         * @param index Where in the collection of user zones to add the new zone to.
         * @return The created input zone
         * @throws CSDKException If there is a problem creating the new zone
         */ 
        [System.Security.SecuritySafeCritical]
        internal InputZone InsertInputZone(IMAGEINDEX imageindex, ZONE zone, int index)
        {
            // zoneObj stays null unless the insert succeeds. After a failure the method throws
            // before the null could be returned.
            InputZone zoneObj = null;
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                // The engine receives the caller's index unchanged. Only the managed insertion
                // position is clamped below.
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecInsertZone(ptr, imageindex, zone, index);
                ocrzonesupdate = CollectOCRZones(ptr);
                // An index below zero or past the end appends. For example, with 3 zones, -1 and 7
                // both become 3, while 1 inserts before the current second zone.
                if ((index < 0) || (index > listUserZones.Count))
                {
                    index = listUserZones.Count;
                }
                // The managed object is added only on success, so the list keeps matching the
                // native count.
                if (CSDKException.Check(result, false))
                {
                    zoneObj = new InputZone(this);
                    listUserZones.Insert(index, zoneObj);
                }
            }
            // The added event fires outside the lock, once the object is already in the list.
            if (CSDKException.Check(result, false))
            {
                FireUserZoneAdded(zoneObj, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
            return zoneObj;
        }

        /** 
         * @brief Inserts a drop out color zone into the page
         * @param imageindex Which image the zone corresponds to
         * @param rect Rectangle defining the zone
         * @param index Where in the collection of user zones to add the new zone to.
         * @return The created input zone
         * @throws CSDKException If there is a problem creating the new zone
         */ 
        [System.Security.SecuritySafeCritical]
        internal InputZone InsertDropOutColorZone(IMAGEINDEX imageindex, RECT rect, int index)
        {
            // Same flow as InsertInputZone, for a drop-out color zone defined only by a rectangle.
            InputZone zoneObj = null;
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                // rect is passed by ref, so the engine can adjust the local copy. The caller's
                // value is not affected.
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecInsertDropOutColorZone(ptr, imageindex, ref rect, index);
                ocrzonesupdate = CollectOCRZones(ptr);
                if ((index < 0) || (index > listUserZones.Count))
                {
                    index = listUserZones.Count;
                }
                if (CSDKException.Check(result, false))
                {
                    zoneObj = new InputZone(this);
                    listUserZones.Insert(index, zoneObj);
                }
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneAdded(zoneObj, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
            return zoneObj;
        }

        /** 
         * @brief Inserts an anchor zone into the page
         * @param content The content that will be matched by the anchor zone, independent of reference image.
         * @param type The instructions for what to do when a match is found by the anchor zone.
         * @param index Where in the collection of user zones to add the new zone to.
         * @return The created anchor zone
         * @throws CSDKException If there is a problem creating the new zone
         */ 
        [System.Security.SecuritySafeCritical]
        internal AnchorZone InsertAnchorZone(ANCHORCONTENT content, ANCHORTYPE type, int index)
        {
            // Same flow as InsertInputZone, but creates an AnchorZone from content and type and
            // passes this page's settings.
            AnchorZone zoneObj = null;
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecInsertAnchorZone(this.settings.settingID, ptr, content, type, index);
                ocrzonesupdate = CollectOCRZones(ptr);
                if ((index < 0) || (index > listUserZones.Count))
                {
                    index = listUserZones.Count;
                }
                if (CSDKException.Check(result, false))
                {
                    zoneObj = new AnchorZone(this);
                    listUserZones.Insert(index, zoneObj);
                }
            }
            if (CSDKException.Check(result, false))
            {
                FireUserZoneAdded(zoneObj, ocrzonesupdate);
            }
            else if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
            return zoneObj;
        }

        /** 
         * @brief Deletes all user defined zones from the page. OCR Zones are unaffected.
         * @throws CSDKException If there is a problem deleting the user zones
         */ 
        [System.Security.SecuritySafeCritical]
        internal void DeleteAllUserZones()
        {
            // Clears all native user zones, then rebuilds both lists and raises invalidation only
            // for lists that were replaced.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDeleteAllZones(ptr);
                // Re-collecting user zones leaves the list empty. It returns false only if the
                // list was already empty, and then no user event fires.
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            // When the user list changed, one call covers both lists. The OCR flag is passed along
            // so the OCR invalidation is not raised twice.
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @brief Converts all OCR zones into user zones, then deletes all OCR zones.
         * This can be used to perform an analysis from external tables, then convert them into
         * user zones that can be edited.
         * @throws CSDKException If there is a problem converting the data.
         */ 
        [System.Security.SecuritySafeCritical]
        internal void CopyOCRZones()
        {
            // Asks the engine to turn OCR zones into user zones, then rebuilds listUserZones.
            // listOCRZones is not re-collected here.
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCopyOCRZones(ptr);
                CollectUserZones(ptr);
            }
            // User listeners are always told their zones are invalid, even when CollectUserZones
            // found no zones.
            FireAllUserZonesInvalid(false);
            CSDKException.Check(result, true);
        }

        /** 
         * @brief Saves a collection of OCR zones to the specified file.
         * @param filename File to write OCR zones to
         * @throws CSDKException If there is a problem writing the zones to the file
         */ 
        [System.Security.SecuritySafeCritical]
        internal void SaveOCRZones(string filename)
        {
            // Writes OCR zones to a file. It does not touch Dirty or either list.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveOCRZones(Handle, filename), true);
            }
        }

        /// <summary>
        /// Frees any OCR data recognized for this page.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public void FreeRecognitionData()
        {
            // Drops recognition results for this page and rebuilds only the OCR zone list.
            bool ocrzonesupdate = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecFreeRecognitionData(ptr);
                ocrzonesupdate = CollectOCRZones(ptr);
            }
            // The invalidation event fires only if the OCR list was actually replaced, before any
            // error is thrown.
            if (ocrzonesupdate)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @brief Occurs when the underlying image changes. 
         * @note This does not fire when image objects change.
         */ 
        public event Action ImageChanged;
        
        /// <summary>
        /// Common follow-up after every image edit. It marks the page dirty and rebuilds both zone
        /// lists. It invalidates stale zone objects, notifies the given Image object if any, and
        /// finally raises ImageChanged. Callers invoke it after their own lock is released.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void FireImageChanged(Image image)
        {
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            lock (this)
            {
                this.Dirty = true;
                IntPtr ptr = this.Handle;
                // Zones are re-collected because image edits may have changed them. Both lists are
                // rebuilt under one lock.
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            // Only some callers pass an Image. Every caller in this class passes null.
            if (image != null)
            {
                image.FireImageChanged();
            }
            // Raised last, after zone invalidation, so handlers see the rebuilt lists.
            if (ImageChanged != null)
            {
                ImageChanged();
            }
        }

        /**
         * @overload public Image this[IMAGEINDEX imageindex]
         * @brief Gets the Image object corresponding to the imageindex passed.
         * Note: A new image object is created per call to this method.
         * @param imageindex Index of the image being accessed
         * @return Image object corresponding to imageindex
         */
        public Image this[IMAGEINDEX imageindex]
        {
            // Every access builds a new Image, so two reads of the same index return different
            // objects.
            [System.Security.SecuritySafeCritical]
            get { return new Image(this, imageindex); }
        }

        /**
         * @brief Removes an image from the page.
         * @param imageindex Image to remove
         * @throws CSDKException If there is a problem removing the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void DropImage(IMAGEINDEX imageindex)
        {
            // Removes an image from the page, then runs the full FireImageChanged sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDropImg(Handle, imageindex), true);
            }
            FireImageChanged(null);
        }

        /// <summary>
        /// The force flag selects the Force variant of the save. Otherwise both paths receive the
        /// same arguments.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SaveImgF(string filename, IMF_FORMAT format, IMAGEINDEX index, bool append, bool force)
        {
            lock (this)
            {
                if (force)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveImgForceF(this.settings.settingID, filename, format, Handle, index, append), true);
                }
                else
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveImgF(this.settings.settingID, filename, format, Handle, index, append), true);
                }
            }
        }

        /// <summary>
        /// Saves only rect of the chosen image to a file.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SaveImgAreaF(string filename, RECT rect, IMF_FORMAT format, IMAGEINDEX index, bool append)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveImgAreaF(this.settings.settingID, filename, format, Handle, index, rect, append), true);
            }
        }

        /// <summary>
        /// Internal variant that removes lines from one image within rect. It raises no change
        /// event, unlike the public RemoveLines overloads.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void RemoveLines(IMAGEINDEX index, RECT rect)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRemoveLines(this.settings.settingID, Handle, index, rect), true);
            }
        }

        /// <summary>
        /// Same as SaveImgF but writes into an open ImageFile through its himagefile handle.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SaveImg(ImageFile file, IMF_FORMAT format, IMAGEINDEX index, bool append, bool force)
        {
            lock (this)
            {
                if (force)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveImgForce(this.settings.settingID, file.himagefile, format, Handle, index, append), true);
                }
                else
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveImg(this.settings.settingID, file.himagefile, format, Handle, index, append), true);
                }
            }
        }

        /// <summary>
        /// Saves part of an image into an open ImageFile.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SaveImgArea(ImageFile file, RECT rect, IMF_FORMAT format, IMAGEINDEX index, bool append)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveImgArea(this.settings.settingID, file.himagefile, format, Handle, index, rect, append), true);
            }
        }

        /// <summary>
        /// Asks the engine whether the chosen image can be saved in the given format without
        /// changes.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal bool MatchImgFileFormat(IMAGEINDEX imageindex, IMF_FORMAT format)
        {
            lock (this)
            {
                bool result = false;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecMatchImgFileFormat(this.settings.settingID, Handle, imageindex, format, out result), true);
                return result;
            }
        }

        /// <summary>
        /// Returns width, height, resolution and depth details of the chosen image.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal IMG_INFO GetImgInfo(IMAGEINDEX imageindex)
        {
            lock (this)
            {
                IMG_INFO info;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgInfo(this.settings.settingID, Handle, imageindex, out info), true);
                return info;
            }
        }

        /// <summary>
        /// Reads rect of the image scaled to size as a Bitmap. The other GetImgArea overloads drop
        /// rect, size or both.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal Bitmap GetImgArea(IMAGEINDEX imageindex, RECT rect, SIZE size, out IMG_INFO info)
        {
            lock (this)
            {
                Bitmap bitmap = null;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgArea(this.settings.settingID, Handle, imageindex, rect, size, out info, out bitmap), true);
                return bitmap;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal Bitmap GetImgArea(IMAGEINDEX imageindex, SIZE size, out IMG_INFO info)
        {
            lock (this)
            {
                Bitmap bitmap = null;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgArea(this.settings.settingID, Handle, imageindex, size, out info, out bitmap), true);
                return bitmap;
            }
        }

        /// <summary>
        /// This overload takes info and bitmap by ref, so info is set to default before the call to
        /// satisfy the out contract.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal Bitmap GetImgArea(IMAGEINDEX imageindex, RECT rect, out IMG_INFO info)
        {
            lock (this)
            {
                Bitmap bitmap = null;
                info = default(IMG_INFO);
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgArea(this.settings.settingID, Handle, imageindex, rect, ref info, ref bitmap), true);
                return bitmap;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal Bitmap GetImgArea(IMAGEINDEX imageindex, out IMG_INFO info)
        {
            lock (this)
            {
                Bitmap bitmap = null;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgArea(this.settings.settingID, Handle, imageindex, out info, out bitmap), true);
                return bitmap;
            }
        }

        /// <summary>
        /// Like GetImgArea but with stretch mode, line order, RGB order, strictness and padding
        /// control. The overloads again vary by rect and size.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal Bitmap GetImgAreaEx(IMAGEINDEX imageindex, RECT rect, SIZE size, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info)
        {
            lock (this)
            {
                Bitmap bitmap = null;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgAreaEx(this.settings.settingID, Handle, imageindex, rect, size, stretchmode, lineorder, rgborder, strict, padding, out info, out bitmap), true);
                return bitmap;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal Bitmap GetImgAreaEx(IMAGEINDEX imageindex, SIZE size, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info)
        {
            lock (this)
            {
                Bitmap bitmap = null;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgAreaEx(this.settings.settingID, Handle, imageindex, size, stretchmode, lineorder, rgborder, strict, padding, out info, out bitmap), true);
                return bitmap;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal Bitmap GetImgAreaEx(IMAGEINDEX imageindex, RECT rect, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info)
        {
            lock (this)
            {
                Bitmap bitmap = null;
                // As in the matching GetImgArea overload, info is initialized because the native
                // call takes it by ref.
                info = default(IMG_INFO);
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgAreaEx(this.settings.settingID, Handle, imageindex, rect, stretchmode, lineorder, rgborder, strict, padding, ref info, ref bitmap), true);
                return bitmap;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal Bitmap GetImgAreaEx(IMAGEINDEX imageindex, IMG_STRETCHMODE stretchmode, IMG_LINEORDER lineorder, IMG_RGBORDER rgborder, bool strict, IMG_PADDING padding, out IMG_INFO info)
        {
            lock (this)
            {
                Bitmap bitmap = null;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgAreaEx(this.settings.settingID, Handle, imageindex, stretchmode, lineorder, rgborder, strict, padding, out info, out bitmap), true);
                return bitmap;
            }
        }

        /// <summary>
        /// Reports whether the chosen image uses a palette.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal bool IsImgPalette(IMAGEINDEX imageindex)
        {
            lock (this)
            {
                bool ispalette = false;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecIsImgPalette(this.settings.settingID, Handle, imageindex, out ispalette), true);
                return ispalette;
            }
        }
        
        /** 
         * @brief Performs auto enhancement on the image of this Page
         * @param blackpointred Equalization black point of red channel.
         * @param whitepointred Equalization white point of red channel.
         * @param blackpointgreen Equalization black point of green channel.
         * @param whitepointgreen Equalization white point of green channel.
         * @param blackpointblue Equalization black point of blue channel.
         * @param whitepointblue Equalization white point of blue channel.
         * @throws CSDKException If there is a problem performing auto enhancement
         */ 
        [System.Security.SecuritySafeCritical]
        public void AutoEnhance(byte blackpointred, byte whitepointred, byte blackpointgreen, byte whitepointgreen, byte blackpointblue, byte whitepointblue)
        {
            // Equalizes each color channel between its black and white points, each a byte from 0
            // to 255. The change event runs after the lock is released.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecImgAutoEnhance(Handle, blackpointred, whitepointred, blackpointgreen, whitepointgreen, blackpointblue, whitepointblue), true);
            }
            FireImageChanged(null);
        }

        /// <summary>
        /// Fills red, green and blue weights measured from rect. rect is by ref, so the engine may
        /// adjust it.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void DetectDropoutColorWeights(IMAGEINDEX imageindex, ref RECT rect, out int red, out int green, out int blue)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDetectDropoutColorWeights(this.settings.settingID, Handle, imageindex, ref rect, out red, out green, out blue), true);
            }
        }

        /// <summary>
        /// Converts points in place from imageindexsrc coordinates to imageindexdest coordinates.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void TransformCoordinates(IMAGEINDEX imageindexdest, IMAGEINDEX imageindexsrc, POINT[] points)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformCoordinates(Handle, imageindexdest, imageindexsrc, points), true);
            }
        }

        /** 
         * @brief Rotates the image of this Page by the rotation specified.
         * @param rotation Amount of rotation to perform on the image
         * @throws CSDKException If there is a problem rotating the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void Rotate(IMG_ROTATE rotation)
        {
            // Rotates the page image, then runs the full FireImageChanged sequence, which rebuilds
            // both zone lists.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRotateImg(this.settings.settingID, Handle, rotation), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Converts the image of this Page to black and white and returns the black and white version
         * @param conversion Conversion algorithm to use
         * @param brightness Brightness for the conversion
         * @param threshold Threshold between black and white
         * @param resolenh Resolution enhancement level to use
         * @return A Page containing the image of this Page converted to black and white
         * @throws CSDKException If there is a problem converting the image or creating a new Page to contain it.
         */ 
        [System.Security.SecuritySafeCritical]
        public Page ConvertToBW(IMG_CONVERSION conversion, int brightness, int threshold, IMG_RESENH resolenh)
        {
            // Leaves this page unchanged and returns a new Page that owns the black and white
            // result.
            lock (this)
            {
                System.IntPtr bwpage = System.IntPtr.Zero;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecConvertImg2BW(this.settings.settingID, Handle, conversion, brightness, threshold, resolenh, out bwpage), true);
                // The new Page adopts and frees bwpage through InitCommon and shares this page's
                // settings object.
                return new Page(bwpage, this.settings);
            }
        }

        /** 
         * @overload public void CopyTo(RECT rect, Page destpage, RECT destrect)
         * @brief Copies the image of this page to another page at the specified rectangle locations
         * @param rect Rectangle of this page's image to copy
         * @param destpage Page to copy this page's image to
         * @param destrect Rectangle of the destination Page to copy this page's image to, or null to copy to the same rectangle as rect
         * @throws CSDKException If there is a problem copying the image to the destination Page
         */ 
        [System.Security.SecuritySafeCritical]
        public void CopyTo(RECT rect, Page destpage, RECT destrect)
        {
            // The source is locked first, then the destination, for the native copy. The
            // destination's event fires after its lock is released but while this page is still
            // locked.
            lock (this)
            {
                lock (destpage)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCopyImgArea(this.settings.settingID, destpage.Handle, destrect, Handle, rect), true);
                }
                // Only the destination's zones and listeners are refreshed, since the source image
                // is unchanged.
                destpage.FireImageChanged(null);
            }
        }

        /** 
         * @overload public void CopyTo(RECT rect, Page destpage)
         * @brief Copies the image of this page to another page at the specified rectangle locations
         * @param rect Rectangle of this page's image to copy
         * @param destpage Page to copy this page's image to
         * @throws CSDKException If there is a problem copying the image to the destination Page
         */ 
        [System.Security.SecuritySafeCritical]
        public void CopyTo(RECT rect, Page destpage)
        {
            // Copies rect of this image to the same position in destpage, with the same locking
            // and event order as the first CopyTo.
            lock (this)
            {
                lock (destpage)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCopyImgArea(this.settings.settingID, destpage.Handle, Handle, rect), true);
                }
                destpage.FireImageChanged(null);
            }
        }

        /** 
         * @overload public void CopyTo(Page destpage, RECT destrect)
         * @brief Copies the image of this page to another page at the specified rectangle locations
         * @param destpage Page to copy this page's image to
         * @param destrect Rectangle of the destination Page to copy this page's image to, or null to copy to the same rectangle as rect
         * @throws CSDKException If there is a problem copying the image to the destination Page
         */ 
        [System.Security.SecuritySafeCritical]
        public void CopyTo(Page destpage, RECT destrect)
        {
            // Copies the whole image of this page into destrect of destpage.
            lock (this)
            {
                lock (destpage)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCopyImgArea(this.settings.settingID, destpage.Handle, destrect, Handle), true);
                }
                destpage.FireImageChanged(null);
            }
        }

        /** 
         * @overload public void CopyTo(Page destpage)
         * @brief Copies the image of this page to another page at the specified rectangle locations
         * @param destpage Page to copy this page's image to
         * @throws CSDKException If there is a problem copying the image to the destination Page
         */ 
        [System.Security.SecuritySafeCritical]
        public void CopyTo(Page destpage)
        {
            // Copies the whole image into destpage without a rectangle argument.
            lock (this)
            {
                lock (destpage)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCopyImgArea(this.settings.settingID, destpage.Handle, Handle), true);
                }
                destpage.FireImageChanged(null);
            }
        }

        /** 
         * @overload public void MergeTo(RECT rect, Page destpage, RECT destrect, uint color)
         * @brief Copies this page's image to destpage with dropout
         * @param rect Rectangle of this page's image to use as the source image
         * @param destpage Page to copy image data to
         * @param destrect Rectangle of the destination Page to copy this page's image to, or null to copy to the same rectangle as rect
         * @param color Color to dropout when copying image data.
         * @throws CSDKException If there is a problem copying the image to the destination Page
         */ 
        [System.Security.SecuritySafeCritical]
        public void MergeTo(RECT rect, Page destpage, RECT destrect, uint color)
        {
            // Like CopyTo with both rectangles, but color is passed as the drop-out color for the
            // merge.
            lock (this)
            {
                lock (destpage)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecMergeImgArea(this.settings.settingID, destpage.Handle, destrect, Handle, rect, color), true);
                }
                destpage.FireImageChanged(null);
            }
        }

        /** 
         * @overload public void MergeTo(RECT rect, Page destpage, uint color)
         * @brief Copies this page's image to destpage with dropout at the same source and destination rectangles
         * @param rect Rectangle of this page's image to use as the source image
         * @param destpage Page to copy image data to
         * @param color Color to dropout when copying image data.
         * @throws CSDKException If there is a problem copying the image to the destination Page
         */ 
        [System.Security.SecuritySafeCritical]
        public void MergeTo(RECT rect, Page destpage, uint color)
        {
            // Merges rect into the same rectangle of destpage using the drop-out color.
            lock (this)
            {
                lock (destpage)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecMergeImgArea(this.settings.settingID, destpage.Handle, Handle, rect, color), true);
                }
                destpage.FireImageChanged(null);
            }
        }

        /** 
         * @overload public void MergeTo(Page destpage, RECT destrect, uint color)
         * @brief Copies this page's image to destpage with dropout and merge with the same source and destination rectangles
         * @param destpage Page to copy image data to
         * @param destrect Rectangle of the destination Page to copy this page's image to, or null to copy to the same rectangle as rect
         * @param color Color to dropout when copying image data.
         * @throws CSDKException If there is a problem copying the image to the destination Page
         */ 
        [System.Security.SecuritySafeCritical]
        public void MergeTo(Page destpage, RECT destrect, uint color)
        {
            // Merges the whole image into destrect of destpage.
            lock (this)
            {
                lock (destpage)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecMergeImgArea(this.settings.settingID, destpage.Handle, destrect, Handle, color), true);
                }
                destpage.FireImageChanged(null);
            }
        }

        /** 
         * @overload public void MergeTo(Page destpage, uint color)
         * @brief Copies this page's image to destpage with dropout and merge
         * @param destpage Page to copy image data to
         * @param color Color to dropout when copying image data.
         * @throws CSDKException If there is a problem copying the image to the destination Page
         */ 
        [System.Security.SecuritySafeCritical]
        public void MergeTo(Page destpage, uint color)
        {
            // Merges the whole image into destpage with only a drop-out color.
            lock (this)
            {
                lock (destpage)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecMergeImgArea(this.settings.settingID, destpage.Handle, Handle, color), true);
                }
                destpage.FireImageChanged(null);
            }
        }

        /** 
         * @brief Converts this page's image to the specified bpp
         * @param bitsperpixel Desired color depth
         * @param flags Conversion options
         * @throws CSDKException If there is a problem converting the page.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Convert(ushort bitsperpixel, CONVIMG_FLAGS flags)
        {
            // Changes the page's color depth in place, then refreshes zones and listeners.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecConvertImg(this.settings.settingID, Handle, bitsperpixel, flags), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload internal Page TransformImg(IMAGEINDEX imageindex, RECT sourcerect, SIZE destsize, ushort bitsperpixel)
         * @brief Transforms an image of this page, creating a new page containing the transformed image
         * @param imageindex The image within this Page to be transformed.
         * @param sourcerect The rectangle in this page to use as the source image to transform
         * @param destsize The size of the transformed image
         * @param bitsperpixel Desired color depth of the transformed image.
         * @return Page containing the transformed image
         * @throws CSDKException If there is a problem transforming the image.
         */ 
        [System.Security.SecuritySafeCritical]
        internal Page TransformImg(IMAGEINDEX imageindex, RECT sourcerect, SIZE destsize, ushort bitsperpixel)
        {
            // Produces a new Page holding sourcerect of the chosen image scaled to destsize at the
            // requested depth. This page is not changed.
            lock (this)
            {
                System.IntPtr transformedpage;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImg(this.settings.settingID, Handle, imageindex, sourcerect, destsize, bitsperpixel, out transformedpage), true);
                // The new Page owns transformedpage and shares this page's settings.
                return new Page(transformedpage, this.settings);
            }
        }

        /** 
         * @overload internal Page TransformImg(IMAGEINDEX imageindex, SIZE destsize, ushort bitsperpixel)
         * @brief Transforms an image of this page, creating a new page containing the transformed image
         * @param imageindex The image within this Page to be transformed.
         * @param destsize The size of the transformed image
         * @param bitsperpixel Desired color depth of the transformed image.
         * @return Page containing the transformed image
         * @throws CSDKException If there is a problem transforming the image or creating a new Page for the transformed image
         */ 
        [System.Security.SecuritySafeCritical]
        internal Page TransformImg(IMAGEINDEX imageindex, SIZE destsize, ushort bitsperpixel)
        {
            // Transforms the whole chosen image to destsize and the given depth, returning a new
            // Page.
            lock (this)
            {
                System.IntPtr transformedpage;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImg(this.settings.settingID, Handle, imageindex, destsize, bitsperpixel, out transformedpage), true);
                return new Page(transformedpage, this.settings);
            }
        }

        /** 
         * @overload internal Page TransformImg(IMAGEINDEX imageindex, RECT sourcerect, ushort bitsperpixel)
         * @brief Transforms an image of this page, creating a new page containing the transformed image
         * @param imageindex The image within this Page to be transformed.
         * @param sourcerect The rectangle in this page to use as the source image to transform
         * @param bitsperpixel Desired color depth of the transformed image.
         * @return Page containing the transformed image
         * @throws CSDKException If there is a problem transforming the image or creating a new Page for the transformed image
         */ 
        [System.Security.SecuritySafeCritical]
        internal Page TransformImg(IMAGEINDEX imageindex, RECT sourcerect, ushort bitsperpixel)
        {
            lock (this)
            {
                // Initialized to zero because this native overload takes the handle by ref.
                System.IntPtr transformedpage = System.IntPtr.Zero;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImg(this.settings.settingID, Handle, imageindex, sourcerect, bitsperpixel, ref transformedpage), true);
                return new Page(transformedpage, this.settings);
            }
        }

        /** 
         * @overload internal Page TransformImg(IMAGEINDEX imageindex, ushort bitsperpixel)
         * @brief Transforms an image of this page, creating a new page containing the transformed image
         * @param imageindex The image within this Page to be transformed.
         * @param bitsperpixel Desired color depth of the transformed image.
         * @return Page containing the transformed image
         * @throws CSDKException If there is a problem transforming the image or creating a new Page for the transformed image
         */ 
        [System.Security.SecuritySafeCritical]
        internal Page TransformImg(IMAGEINDEX imageindex, ushort bitsperpixel)
        {
            // Converts only the depth of the whole chosen image into a new Page.
            lock (this)
            {
                System.IntPtr transformedpage;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImg(this.settings.settingID, Handle, imageindex, bitsperpixel, out transformedpage), true);
                return new Page(transformedpage, this.settings);
            }
        }

        /** 
         * @overload internal Page TransformImgPalette(IMAGEINDEX imageindex, RECT sourcerect, SIZE destsize)
         * @brief Transforms the palette of an image of this page, creating a new page containing the transformed palette image
         * @param imageindex The image within this Page to be transformed.
         * @param sourcerect The rectangle in this page to use as the source image to transform
         * @param destsize The size of the transformed image
         * @return Page containing the transformed image
         * @throws CSDKException If there is a problem transforming the image palette or creating a new Page for the transformed image
         */ 
        [System.Security.SecuritySafeCritical]
        internal Page TransformImgPalette(IMAGEINDEX imageindex, RECT sourcerect, SIZE destsize)
        {
            // Palette variant of TransformImg that takes sourcerect and destsize and returns a new
            // Page. This page is not changed.
            lock (this)
            {
                System.IntPtr transformedpage;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImgPalette(this.settings.settingID, Handle, imageindex, sourcerect, destsize, out transformedpage), true);
                return new Page(transformedpage, this.settings);
            }
        }

        /** 
         * @overload internal Page TransformImgPalette(IMAGEINDEX imageindex, SIZE destsize)
         * @brief Transforms the palette of an image of this page, creating a new page containing the transformed palette image
         * @param imageindex The image within this Page to be transformed.
         * @param destsize The size of the transformed image
         * @return Page containing the transformed image
         * @throws CSDKException If there is a problem transforming the image palette or creating a new Page for the transformed image
         */ 
        [System.Security.SecuritySafeCritical]
        internal Page TransformImgPalette(IMAGEINDEX imageindex, SIZE destsize)
        {
            // Palette transform of the whole image scaled to destsize.
            lock (this)
            {
                System.IntPtr transformedpage;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImgPalette(this.settings.settingID, Handle, imageindex, destsize, out transformedpage), true);
                return new Page(transformedpage, this.settings);
            }
        }

        /** 
         * @overload internal Page TransformImgPalette(IMAGEINDEX imageindex, RECT sourcerect)
         * @brief Transforms the palette of an image of this page, creating a new page containing the transformed palette image
         * @param imageindex The image within this Page to be transformed.
         * @param sourcerect The rectangle in this page to use as the source image to transform
         * @return Page containing the transformed image
         * @throws CSDKException If there is a problem transforming the image palette or creating a new Page for the transformed image
         */ 
        [System.Security.SecuritySafeCritical]
        internal Page TransformImgPalette(IMAGEINDEX imageindex, RECT sourcerect)
        {
            lock (this)
            {
                // This overload takes the output handle by ref, so it starts at zero.
                System.IntPtr transformedpage = System.IntPtr.Zero;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImgPalette(this.settings.settingID, Handle, imageindex, sourcerect, ref transformedpage), true);
                return new Page(transformedpage, this.settings);
            }
        }

        /** 
         * @overload internal Page TransformImgPalette(IMAGEINDEX imageindex)
         * @brief Transforms the palette of an image of this page, creating a new page containing the transformed palette image
         * @param imageindex The image within this Page to be transformed.
         * @return Page containing the transformed image
         * @throws CSDKException If there is a problem transforming the image palette or creating a new Page for the transformed image
         */ 
        [System.Security.SecuritySafeCritical]
        internal Page TransformImgPalette(IMAGEINDEX imageindex)
        {
            // Palette transform of the whole chosen image with no resize.
            lock (this)
            {
                System.IntPtr transformedpage;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImgPalette(this.settings.settingID, Handle, imageindex, out transformedpage), true);
                return new Page(transformedpage, this.settings);
            }
        }

        /** 
         * @brief Preprocess information defined for this page.
         * @throws CSDKException If there is a problem getting the preprocess information.
         */ 
        public PREPROC_INFO PreprocessInfo
        {
            // Each read queries the engine again. No value is cached.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    PREPROC_INFO info;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetPreprocessInfo(Handle, out info), true);
                    return info;
                }
            }
        }

        /** 
         * @brief Specifies the layout of the Page, to be used when creating new Pages for left and right page spreads.
         * @return Defines layout of the Page, consisting of a single rectangle for the page content, and rotation for the optimal orientation.
         * @throws CSDKException If there is a problem detecting the book layout.
         */ 
        [System.Security.SecuritySafeCritical]
        public CUT_INFO DetectBook()
        {
            // Detects the book spread layout. The result can be passed to CreateBookPages.
            lock (this)
            {
                CUT_INFO info;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDetectBook(this.settings.settingID, Handle, out info), true);
                return info;
            }
        }

        /** 
         * @brief Creates two pages, each containing half of the content described in the passed in CUT_INFO.
         * @param page1 The left hand side Page
         * @param page2 The right hand side Page
         * @param info The content definition to build each page with. For multiple pages on the left, use algormultiplepage options
         * when passing to DetectBook
         * @throws CSDKException If there is a problem creating the pages.
         */ 
        [System.Security.SecuritySafeCritical]
        public void CreateBookPages(out Page page1, out Page page2, CUT_INFO info)
        {
            // Splits the image according to info into two new Pages that share this page's
            // settings. This page is not changed.
            lock (this)
            {
                System.IntPtr page1handle = System.IntPtr.Zero;
                System.IntPtr page2handle = System.IntPtr.Zero;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCreateBookPages(this.settings.settingID, Handle, out page1handle, out page2handle, info), true);
                // Each returned Page adopts and frees its handle. If the second constructor
                // throws, page1 has already been built.
                page1 = new Page(page1handle, this.settings);
                page2 = new Page(page2handle, this.settings);
            }
        }

        /** 
         * @brief Detects the skew of the image of this page.
         * @param slope The skew angle of the image
         * @param rotate The optimal rotation for the image.
         * @throws CSDKException If there is a problem detecting skew.
         */ 
        [System.Security.SecuritySafeCritical]
        public void DetectSkew(out int slope, out IMG_ROTATE rotate)
        {
            // Only detects and does not change the image. slope can be passed to Deskew, and
            // rotate to Rotate.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDetectImgSkew(this.settings.settingID, Handle, out slope, out rotate), true);
            }
        }

        /** 
         * @brief Corrects skew of the image of this page.
         * @param slope Skew angle to correct
         * @throws CSDKException If there is a problem removing skew.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Deskew(int slope)
        {
            // Corrects the given skew, then refreshes zones and listeners.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDeskewImg(this.settings.settingID, Handle, slope), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Performs image fixups on the image of this page.
         * @throws CSDKException If there is a problem despeckling
         */ 
        [System.Security.SecuritySafeCritical]
        public void Despeckle()
        {
            // Cleans the image with this page's settings, then runs the change sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDespeckleImg(this.settings.settingID, Handle), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void PutImageArea(IMG_INFO info, byte[] bitmap, int xdest, int ydest, SIZE destsize)
         * @brief Puts bitmap data into the image of this page
         * @param info Information about the data to put in
         * @param bitmap The bitmap data to put in
         * @param xdest The horizontal destination of the image to put in
         * @param ydest The vertical destination of the image to put in
         * @param destsize Takes the size of the input bitmap and expands or contracts it to fit the destsize, determining the destination area.
         * @throws CSDKException If there is a problem putting the bitmap data into the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void PutImageArea(IMG_INFO info, byte[] bitmap, int xdest, int ydest, SIZE destsize)
        {
            // Writes raw image data at (xdest, ydest), scaled to destsize, then refreshes zones
            // and listeners.
            lock(this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecPutImgArea(this.settings.settingID, info, bitmap, Handle, xdest, ydest, destsize), true);
            }
            FireImageChanged(null);
        }
        
        /** 
         * @overload public void PutImageArea(IMG_INFO info, byte[] bitmap, int xdest, int ydest)
         * @brief Puts bitmap data into the image of this page
         * @param info Information about the data to put in
         * @param bitmap The bitmap data to put in
         * @param xdest The horizontal destination of the image to put in
         * @param ydest The vertical destination of the image to put in
         * @throws CSDKException If there is a problem putting the bitmap data into the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void PutImageArea(IMG_INFO info, byte[] bitmap, int xdest, int ydest)
        {
            // Writes the raw data at (xdest, ydest) without scaling.
            lock(this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecPutImgArea(this.settings.settingID, info, bitmap, Handle, xdest, ydest), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void PutImageArea(IMG_INFO info, Bitmap bitmap, int xdest, int ydest, SIZE destsize)
         * @brief Puts bitmap data into the image of this page
         * @param info Ignored
         * @param bitmap The bitmap data to put in
         * @param xdest The horizontal destination of the image to put in
         * @param ydest The vertical destination of the image to put in
         * @param destsize Takes the size of the input bitmap and expands or contracts it to fit the destsize, determining the destination area.
         * @throws CSDKException If there is a problem putting the bitmap data into the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void PutImageArea(IMG_INFO info, Bitmap bitmap, int xdest, int ydest, SIZE destsize)
        {
            // Writes a Bitmap at (xdest, ydest) scaled to destsize. The info argument is not
            // passed to the engine.
            lock(this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecPutImgArea(this.settings.settingID, bitmap, Handle, xdest, ydest, destsize), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void PutImageArea(IMG_INFO info, Bitmap bitmap, int xdest, int ydest)
         * @brief Puts bitmap data into the image of this page
         * @param info Ignored
         * @param bitmap The bitmap data to put in
         * @param xdest The horizontal destination of the image to put in
         * @param ydest The vertical destination of the image to put in
         * @throws CSDKException If there is a problem putting the bitmap data into the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void PutImageArea(IMG_INFO info, Bitmap bitmap, int xdest, int ydest)
        {
            // Writes a Bitmap at (xdest, ydest) without scaling. info is again not used.
            lock(this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecPutImgArea(this.settings.settingID, bitmap, Handle, xdest, ydest), true);
            }
            FireImageChanged(null);
        }

        /// <summary>
        /// Returns a rotated copy of sourcerect as raw bytes and info. The page image itself is not
        /// changed and no event fires.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void RotateImgArea(IMAGEINDEX imageindex, RECT sourcerect, IMG_ROTATE rotation, out IMG_INFO info, out byte[] bitmap)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRotateImgArea(this.settings.settingID, Handle, imageindex, sourcerect, rotation, out info, out bitmap), true);
            }
        }

        /// <summary>
        /// Rotates the whole chosen image into a byte array without touching the page.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void RotateImgArea(IMAGEINDEX imageindex, IMG_ROTATE rotation, out IMG_INFO info, out byte[] bitmap)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRotateImgArea(this.settings.settingID, Handle, imageindex, rotation, out info, out bitmap), true);
            }
        }

        /// <summary>
        /// Same as the byte-array form but returns a Bitmap.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void RotateImgArea(IMAGEINDEX imageindex, RECT sourcerect, IMG_ROTATE rotation, out IMG_INFO info, out Bitmap bitmap)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRotateImgArea(this.settings.settingID, Handle, imageindex, sourcerect, rotation, out info, out bitmap), true);
            }
        }

        /// <summary>
        /// Whole-image rotation returned as a Bitmap.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void RotateImgArea(IMAGEINDEX imageindex, IMG_ROTATE rotation, out IMG_INFO info, out Bitmap bitmap)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRotateImgArea(this.settings.settingID, Handle, imageindex, rotation, out info, out bitmap), true);
            }
        }

        /** 
         * @overload public void InvertImageArea(RECT rect)
         * @brief Inverts the image of this page
         * @param rect Rectangle of the image to invert
         * @throws CSDKException If there is a problem inverting the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void InvertImageArea(RECT rect)
        {
            // Inverts only rect, then runs the change sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecInvertImgArea(this.settings.settingID , Handle, rect), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void InvertImageArea()
         * @brief Inverts the image of this page
         * @throws CSDKException If there is a problem inverting the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void InvertImageArea()
        {
            // Inverts the whole image. Invert below makes the same native call.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecInvertImgArea(this.settings.settingID , Handle), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Inverts the image of this page
         * @throws CSDKException If there is a problem inverting the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void Invert()
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecInvertImgArea(this.settings.settingID , Handle), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void ClearImageArea(RECT rect)
         * @brief Sets the image of this page to white
         * @param rect Rectangle of the image to clear
         * @throws CSDKException If there is a problem clearing the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void ClearImageArea(RECT rect)
        {
            // Clears rect of the image, then refreshes zones and listeners.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecClearImgArea(this.settings.settingID , Handle, rect), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void Clear()
         * @brief Sets the image of this page to white
         * @throws CSDKException If there is a problem clearing the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void Clear()
        {
            // Clears the whole image through the rect-less overload.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecClearImgArea(this.settings.settingID, Handle), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void TransformByMatrix(SIZE newsize, double[] matrix)
         * @brief Transforms this page's image using a transform matrix
         * @param newsize New size to use for the transformed image
         * @param matrix 3x3 transformation matrix, with values in the first two columns of each row, and 0 0 1 in the third column
         *    of each row.
         * @throws CSDKException If there is a problem transforming the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void TransformByMatrix(SIZE newsize, double[] matrix)
        {
            // matrix is passed straight to the engine together with the output size. The change
            // sequence follows.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImgByMatrix(this.settings.settingID, Handle, newsize, matrix), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void TransformByMatrix(double[] matrix)
         * @brief Transforms this page's image using a transform matrix
         * @param matrix 3x3 transformation matrix, with values in the first two columns of each row, and 0 0 1 in the third column
         *    of each row.
         * @throws CSDKException If there is a problem transforming the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void TransformByMatrix(double[] matrix)
        {
            // Matrix transform without an explicit output size.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImgByMatrix(this.settings.settingID, Handle, matrix), true);
            }
            FireImageChanged(null);
        }
        /** 
         * @overload public void TransformByPoints(SIZE newsize, POINT[] original, POINT[] transformed)
         * @brief Transforms this page's image by passing an array of points and their locations in the transformed image
         * @param newsize New size to use, or null to doesn't change the size
         * @param original Array of points to transform
         * @param transformed Points to transform to, corresponding to the "original" element in the same array location
         * @throws CSDKException If there is a problem transforming the image. 
         */ 
        [System.Security.SecuritySafeCritical]
        public void TransformByPoints(SIZE newsize, POINT[] original, POINT[] transformed)
        {
            // Maps each original[i] to transformed[i], so both arrays are expected to line up
            // index by index.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImgByPoints(this.settings.settingID, Handle, newsize, original, transformed), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void TransformByPoints(POINT[] original, POINT[] transformed)
         * @brief Transforms this page's image by passing an array of points and their locations in the transformed image, keeping the images at the same size
         * @param original Array of points to transform
         * @param transformed Points to transform to, corresponding to the "original" element in the same array location
         * @throws CSDKException If there is a problem transforming the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void TransformByPoints(POINT[] original, POINT[] transformed)
        {
            // Point-based transform without a new size.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecTransformImgByPoints(this.settings.settingID, Handle, original, transformed), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Attempts to correct the perspective of this page's image.
         * @throws CSDKException If there is a problem correcting perspective.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Deskew3D()
        {
            // Runs perspective correction, then refreshes zones and listeners.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRec3DDeskewImg(this.settings.settingID, Handle), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Flag indicating whether or not the image in this page is blank
         * @throws CSDKException If there is a problem performing the blank check
         */ 
        public bool IsBlank
        {
            // Blank detection runs again on every read.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    bool isblank;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDetectBlankPage(this.settings.settingID, Handle, out isblank), true);
                    return isblank;
                }
            }
        }

        /// <summary>
        /// Returns the chosen image's palette bytes.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal byte[] GetImgPalette(IMAGEINDEX imageindex)
        {
            lock (this)
            {
                byte[] palette;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgPalette(this.settings.settingID, Handle, imageindex, out palette), true);
                return palette;
            }
        }

        /** 
         * @brief Sets the palette for this page's image
         * @param palette Array of RGBA data to use for this image's palette
         * @throws CSDKException If there is a problem setting the palette
         */ 
        [System.Security.SecuritySafeCritical]
        public void SetPalette(byte[] palette)
        {
            // Replaces the palette. It takes no settingID, then runs the change sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetImgPalette(Handle, palette), true);
            }
            FireImageChanged(null);
        }

        /**
         * @overload public bool this[IMG_FLAGS flag]
         * @brief Gets or sets an image flag for this image
         * @param flag The flag to be accessed
         * @return Value of the flag when get is called
         * @throws CSDKException If there is a problem accessing the flag
         */
        public bool this[IMG_FLAGS flag]
        {
            // Reads a single image flag.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    bool value;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgFlags(Handle, flag, out value), true);
                    return value;
                }
            }
            // Setting a flag raises no change event and does not set Dirty.
            [System.Security.SecuritySafeCritical]
            set
            {
                lock (this)
                {
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetImgFlags(Handle, flag, value), true);
                }
            }
        }

        /** 
         * @brief TIFF metadata tag stored for this page
         */ 
        public IntPtr MetaData
        {
            // Returns the engine's raw metadata pointer. The page does not free it.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    IntPtr src;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetImgMetaData(Handle, out src), true);
                    return src;
                }
            }
        }

        /** 
         * @brief Number of frames in this image
         */ 
        public int FrameCount
        {
            // Returns the number of frames the engine reports.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    int count = 0;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetFrameCount(Handle, out count), true);
                    return count;
                }
            }
        }

        /// <summary>
        /// Frame i is read as a CELL_INFO, where i runs from 0 to FrameCount-1.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal CELL_INFO GetFrameInfo(IMAGEINDEX imageindex, int index)
        {
            lock (this)
            {
                CELL_INFO info;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetFrameInfo(Handle, imageindex, out info, index), true);
                return info;
            }
        }

        /** 
         * @brief Number of lines in this image
         */ 
        public int LineCount
        {
            // Returns the number of lines the engine reports.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    int count = 0;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetLineCount(Handle, out count), true);
                    return count;
                }
            }
        }

        /// <summary>
        /// Reads line i as an RLINE for the chosen image.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal RLINE GetLineInfo(IMAGEINDEX imageindex, int index)
        {
            lock (this)
            {
                RLINE info;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetLineInfo(Handle, imageindex, out info, index), true);
                return info;
            }
        }

        /** 
         * @overload public void RemoveLines(RECT rect)
         * @brief Removes lines on the image of this page
         * @param rect Rectangle of this image to perform line removal on.
         * @throws CSDKException If there is a problem removing lines
         */ 
        [System.Security.SecuritySafeCritical]
        public void RemoveLines(RECT rect)
        {
            // Removes lines inside rect with this page's settings, then refreshes zones and
            // listeners. It uses a different native call from the internal RemoveLines overload.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLineRemoval(this.settings.settingID, this.Handle, rect), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void RemoveLines()
         * @brief Removes lines on the image of this page
         * @throws CSDKException If there is a problem removing lines
         */ 
        [System.Security.SecuritySafeCritical]
        public void RemoveLines()
        {
            // Line removal over the whole image.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLineRemoval(this.settings.settingID, this.Handle), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Determines the filling method for lines defined in this page
         * @return Filling method to use for line removal
         * @throws CSDKException If there is a problem determining the filling method
         */ 
        [System.Security.SecuritySafeCritical]
        public FILLINGMETHOD DetectFillingMethod()
        {
            // FILL_DEFAULT is the value kept only if the engine leaves the out value unset.
            FILLINGMETHOD fillMethod = FILLINGMETHOD.FILL_DEFAULT;
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDetectFillingMethod(this.settings.settingID, Handle, out fillMethod), true);
            }
            // The change sequence also runs after this detection, so Dirty becomes true and both
            // zone lists are re-collected.
            FireImageChanged(null);
            return fillMethod;
        }

        /** 
         * @brief Sets the resolution for the image of this page to the specified horizontal and vertical DPI resolution
         * @param dpi Resolution to set the image to
         * @throws CSDKException If there is a problem setting the resolution.
         */ 
        [System.Security.SecuritySafeCritical]
        public void SetResolution(SIZE dpi)
        {
            // Changes the resolution, then refreshes zones and listeners.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetImgResolution(Handle, dpi), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Removes red eye on the image of this page
         * @param rect Rectangle of this image to perform red eye removal on.
         * @throws CSDKException If there is a problem removing red eye
         */ 
        [System.Security.SecuritySafeCritical]
        public void RemoveRedEye(RECT rect)
        {
            // Removes red eye inside rect, then runs the change sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRemoveRedEye(Handle, rect), true);
            }
            FireImageChanged(null);
        }

        /// <summary>
        /// Gives direct access to the chosen image's pixel buffer. The page monitor is held only
        /// during this call and during UnlockBitmap, not between them.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void LockBitmap(IMAGEINDEX iamgeindex, bool forwrite, out IMG_INFO info, out IntPtr bitmap)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLockBitmap(Handle, iamgeindex, forwrite, out info, out bitmap), true);
            }
        }

        /// <summary>
        /// Counterpart of LockBitmap for the same image index.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void UnlockBitmap(IMAGEINDEX iamgeindex)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecUnlockBitmap(Handle, iamgeindex), true);
            }
        }

        /** 
         * @overload public void ForceDespeckle(RECT rect, DESPECKLE_METHOD method, int level)
         * @brief Performs a forced image fixup on this page
         * @param rect Rectangle defining area to despeckle
         * @param method Algorithm to use for despeckling
         * @param level Strength of despeckle to apply, or DESPECKLE_SUGGESTED for an ssuggested value
         * @throws CSDKException If there is a problem despeckling the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void ForceDespeckle(RECT rect, DESPECKLE_METHOD method, int level)
        {
            // Despeckles rect with the chosen method and level, then refreshes zones and
            // listeners.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecForceDespeckleImg(this.settings.settingID, Handle, rect, method, level), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void ForceDespeckle(DESPECKLE_METHOD method, int level)
         * @brief Performs a forced image fixup on this page
         * @param method Algorithm to use for despeckling
         * @param level Strength of despeckle to apply, or DESPECKLE_SUGGESTED for an suggested value
         * @throws CSDKException If there is a problem despeckling the image
         */ 
        [System.Security.SecuritySafeCritical]
        public void ForceDespeckle(DESPECKLE_METHOD method, int level)
        {
            // Despeckles the whole image.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecForceDespeckleImg(this.settings.settingID, Handle, method, level), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void Fill(RECT rect, uint color, FILLAREA_FLAGS flags)
         * @brief Fills the image of this page at the given rectangle using the specified color
         * @param rect Rectangle of this image to fill
         * @param color Color to use for filling
         * @param flags Controls how to fill the area.
         * @throws CSDKException If there is a problem filling the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Fill(RECT rect, uint color, FILLAREA_FLAGS flags)
        {
            // Fills rect with color as flags direct, then runs the change sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecFillImgArea(this.settings.settingID, Handle, rect, color, flags), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @overload public void Fill(uint color, FILLAREA_FLAGS flags)
         * @brief Fills the image of this page at the given rectangle using the specified color
         * @param color Color to use for filling
         * @param flags Controls how to fill the area.
         * @throws CSDKException If there is a problem filling the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Fill(uint color, FILLAREA_FLAGS flags)
        {
            // Fills the whole image.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecFillImgArea(this.settings.settingID, Handle, color, flags), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Automatically crops the image of this page with the specified margins
         * @param lrmargin Left and right margins
         * @param tbmargin Top and bottom margins
         * @param flags Determine content to crop
         * @throws CSDKException If there is a problem cropping the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void AutoCrop(int lrmargin, int tbmargin, CROP_FLAGS flags)
        {
            // Crops using the left/right and top/bottom margins, then refreshes zones and
            // listeners.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecAutoCropImg(this.settings.settingID, Handle, lrmargin, tbmargin, flags), true); 
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Performs erosion on the image of this page
         * @param type Specifies whether to erode for zone locking or symbol classification
         * @throws CSDKException If there is a problem erodiong the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Erode(ERO_DIL_TYPE type)
        {
            // Erodes the image according to type, then runs the change sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecImgErosion(this.settings.settingID, Handle, type), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Performs dilation on the image of this page
         * @param type Specifies whether to erode for zone locking or symbol classification
         * @throws CSDKException If there is a problem erodiong the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Dilate(ERO_DIL_TYPE type)
        {
            // Dilates the image according to type, then runs the change sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecImgDilatation(this.settings.settingID, Handle, type), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Replaces punch holes in the image of this page with background color
         * @param holes List of rectangles defining recognized punch holes
         * @throws CSDKException If there is a problem removing the punch holes.
         */ 
        [System.Security.SecuritySafeCritical]
        public void RemovePunchHoles(RECT[] holes)
        {
            // Each rectangle in holes is passed as is. DetectPunchHoles can supply them.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRemovePunchHoles(this.settings.settingID, Handle, holes), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Searches the image of this page for punch holes
         * @param rois Regions to search in the image
         * @param mindiameter Minimum diameter of hole to detect
         * @param maxdiameter Maximum diameter of hole to detect
         * @return List of rectangles defining recognized punch holes
         * @throws CSDKException If there is a problem detecting punch holes.
         */ 
        [System.Security.SecuritySafeCritical]
        public RECT[] DetectPunchHoles(RECT[] rois, uint mindiameter, uint maxdiameter)
        {
            // Searches only inside rois for holes whose diameter lies between mindiameter and
            // maxdiameter. It does not change the image.
            lock (this)
            {
                RECT[] holes = null;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDetectPunchHoles(this.settings.settingID, Handle, rois, out holes, mindiameter, maxdiameter), true);
                return holes;
            }
        }

        /** 
         * @overload public RECT[] DetectPunchHoles(uint mindiameter, uint maxdiameter)
         * @brief Searches the image of this page for punch holes
         * @param mindiameter Minimum diameter of hole to detect
         * @param maxdiameter Maximum diameter of hole to detect
         * @return List of rectangles defining recognized punch holes
         * @throws CSDKException If there is a problem detecting punch holes.
         */ 
        [System.Security.SecuritySafeCritical]
        public RECT[] DetectPunchHoles(uint mindiameter, uint maxdiameter)
        {
            // Searches the whole image for holes in the diameter range.
            lock (this)
            {
                RECT[] holes = null;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDetectPunchHoles(this.settings.settingID, Handle, out holes, mindiameter, maxdiameter), true);
                return holes;
            }
        }

        /** 
         * @brief Replaces borders in the image of this page with white.
         * @param maxwidth Maximum width of borders to remove.
         * @throws CSDKException If there is a problem removing the borders.
         */ 
        [System.Security.SecuritySafeCritical]
        public void RemoveBorders(uint maxwidth)
        {
            // Removes borders up to maxwidth wide, then refreshes zones and listeners.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRemoveBorders(this.settings.settingID, Handle, maxwidth), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Erases objects fully encompassed by a rectangle defined on the image of this page
         * @param rects Rectangles defining the outer edges of objects to erase
         * @throws CSDKException If there is a problem erasing the outer zones.
         */ 
        [System.Security.SecuritySafeCritical]
        public void EraseOuterObjects(RECT[] rects)
        {
            // Erases objects according to rects, then runs the change sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecEraseOuterObjects(this.settings.settingID, Handle, rects), true);
            }
            FireImageChanged(null);
        }

        /** 
         * @brief Detects lines on the image of this page, selecting a possibly better write to read in handwriting using binarization and strikethrough removal techniques.
         * @throws CSDKException If there is a problem enhancing the whiteboard image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void EnhanceWhiteboard()
        {
            // Calls the whiteboard enhancement with no settingID, then runs the change sequence.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecEnhanceWhiteboardImg(Handle), true);
            }
            FireImageChanged(null);
        }

        /// <summary>
        /// Returns the letters stored for the chosen image.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal LETTER[] GetLetters(IMAGEINDEX imageindex)
        {
            lock (this)
            {
                LETTER[] letters;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetLetters(Handle, imageindex, out letters), true);
                return letters;
            }
        }

        /// <summary>
        /// Stores letters for the chosen image. towhere is passed as the first argument. No event
        /// fires.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void SetLetters(LETTERSTRENGTH towhere, IMAGEINDEX imageindex, LETTER[] letters)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetLetters(towhere, Handle, imageindex, letters), true);
            }
        }

        /** 
         * @brief Color pallete of letters recognized on the image of this page
         */ 
        public uint[] LetterPalette
        {
            // Each read asks the engine for the letter color palette again.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    uint[] letterPalette;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetLetterPalette(Handle, out letterPalette), true);
                    return letterPalette;
                }
            }
        }

        /// <summary>
        /// Inserts the chosen image into the image file handle file at index, in the given format.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void InsertImgFilePage(IMAGEINDEX imageindex, IntPtr file, int index, IMF_FORMAT format)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecInsertImgFilePage(this.settings.settingID, Handle, imageindex, file, index, format), true);
            }
        }

        /// <summary>
        /// Replaces the image at index in file with the chosen image.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void UpdateImgFilePage(IMAGEINDEX imageindex, IntPtr file, int index, IMF_FORMAT format)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecUpdateImgFilePage(this.settings.settingID, Handle, imageindex, file, index, format), true);
            }
        }

        /** 
         * @brief Name of the form template this page was created with.
         */ 
        public string FormTemplateName
        {
            // Read through Handle on every access.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    string templatename;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetFormTemplateName(Handle, out templatename), true);
                    return templatename;
                }
            }
            // Setting the name marks the page dirty. LoadZones and SaveZones use this setter to
            // put the name back after their native calls.
            [System.Security.SecuritySafeCritical]
            set
            {
                lock (this)
                {
                    this.Dirty = true;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetFormTemplateName(Handle, value), true);
                }
            }
        }
        
        /** 
         * @brief Loads user zones from the specified file into this page
         * @param filename File to load zones from
         * @throws CSDKException If there is a problem loading the zones.
         */ 
        [System.Security.SecuritySafeCritical]
        public void LoadZones(string filename)
        {
            // Loads zones from a file and keeps FormTemplateName as it was before. It then
            // rebuilds both lists and raises invalidation. Any error is thrown last.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                // The name is captured first, because the Set call below restores it after
                // kRecLoadZones.
                String templatename = this.FormTemplateName;
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadZones(ptr, filename);
                // Restored even when the load failed.
                this.FormTemplateName = templatename;
                // User zones are rebuilt first and then OCR zones. Their two flags decide the
                // events raised outside the lock.
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @overload public void LoadZones(byte[] buffer)
         * @brief Loads user zones from the provided buffer objects
         * @param buffer Buffer object to load zones from
         * @throws CSDKException If there is a problem loading the zones.
         */ 
        [System.Security.SecuritySafeCritical]
        public void LoadZones(byte[] buffer)
        {
            // Loads zones from a byte buffer by writing it into a named engine stream and then
            // loading from that name. Each step runs only if the previous one succeeded. Cleanup
            // still runs on failure, and result keeps the first error.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                // The template name is kept for the same reason as in the file overload.
                String templatename = this.FormTemplateName;
                IntPtr data = System.IntPtr.Zero;
                IntPtr total = System.IntPtr.Zero;
                IntPtr stream = System.IntPtr.Zero;
                IntPtr ptr = this.Handle;
                uint written = 0;
                // The stream name comes from this object's hash code. For example, a hash code of
                // 1234 gives "*file1234".
                string fileid = string.Format("*file{0}", this.GetHashCode());
                // Opening for create and write fills stream. A zero stream means nothing was
                // opened, and both cleanup blocks below are skipped.
                result = Engine.kRecOpenW(fileid, Engine.FILEOPENFLAGS.RC_CREATE | Engine.FILEOPENFLAGS.RC_WRITE, out stream);
                if (CSDKException.Check(result, false))
                {
                    // The whole buffer is written. written receives the count but is not compared
                    // with buffer.Length.
                    result = Engine.kRecWrite(stream, buffer, (uint)buffer.Length, out written);
                }
                // After a success the close result is kept, so a failed close stops the load.
                // After a failure the close still runs, but its result is ignored so the first
                // error survives.
                if (stream != System.IntPtr.Zero)
                {
                    if (CSDKException.Check(result, false))
                    {
                        result = Engine.kRecClose(stream);
                    }
                    else
                    {
                        Engine.kRecClose(stream);
                    }
                }
                // Loading runs only if open, write and close all succeeded.
                if (CSDKException.Check(result, false))
                {
                    result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLoadZones(ptr, fileid);
                }
                // The named stream is removed in every case where it was opened. The removal
                // result is kept only if everything before it succeeded.
                if (stream != System.IntPtr.Zero)
                {
                    if (CSDKException.Check(result, false))
                    {
                        result = Engine.kRecRemoveW(fileid, out data, out total);
                    }
                    else
                    {
                        Engine.kRecRemoveW(fileid, out data, out total);
                    }
                    // kRecRemoveW hands back a data pointer, which is released here.
                    Engine.kRecFree(data);
                }
                // Dirty and the restored template name are applied whatever the outcome.
                this.Dirty = true;
                this.FormTemplateName = templatename;
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @brief Saves user zones to the specified file
         * @param filename File to write user zones to
         * @throws CSDKException If there is a problem writing zones.
         */ 
        [System.Security.SecuritySafeCritical]
        public void SaveZones(string filename)
        {
            // Saves zones to a file and puts FormTemplateName back afterwards. It sets Dirty
            // through that setter.
            lock (this)
            {
                String templatename = this.FormTemplateName;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveZones(Handle, filename), true);
                this.FormTemplateName = templatename;
            }
        }

        /** 
         * @overload public byte[] SaveZones()
         * @brief Saves user zones to a buffer and returns the result
         * @return Buffer containing zone information saved
         * @throws CSDKException If there is a problem saving zones.
         */ 
        [System.Security.SecuritySafeCritical]
        public byte[] SaveZones()
        {
            // Saves zones into a named engine stream, detaches it with kRecRemoveW and copies the
            // bytes into a managed array.
            lock (this)
            {
                String templatename = this.FormTemplateName;
                IntPtr data = System.IntPtr.Zero;
                IntPtr total = System.IntPtr.Zero;
                // Uses the same hash-based name as LoadZones(byte[]), so the two cannot safely run
                // at once on one page. The page lock prevents that.
                string fileid = string.Format("*file{0}", this.GetHashCode());
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveZones(Handle, fileid), true);
                // Removing the named stream returns its data pointer and byte count.
                CSDKException.Check(Engine.kRecRemoveW(fileid, out data, out total), true);
                // The managed array is sized from total. For example, a total of 512 gives a
                // 512-byte array filled by Marshal.Copy.
                byte[] local = new byte[total.ToInt32()];
                Marshal.Copy(data, local, 0, total.ToInt32());
                // The native data is released once it has been copied into the managed array.
                Engine.kRecFree(data);
                this.FormTemplateName = templatename;
                return local;
            }
        }

        /** 
         * @brief Creates a Form Template using the zones defined on this page
         * @throws CSDKException If there is a problem creating the form template.
         */ 
        [System.Security.SecuritySafeCritical]
        public void CreateFormTemplate()
        {
            // Builds a form template from the current zones, then rebuilds both lists and raises
            // invalidation before any error is thrown.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCreateFormTemplate(this.settings.settingID, ptr);
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @overload public void ApplyFormTemplate(FormTemplatePage template)
         * @brief Applies a set of zones and layout information to the image.
         * @param template Template to apply
         * @throws CSDKException If there is a problem applying the form template.
         */ 
        [System.Security.SecuritySafeCritical]
        public void ApplyFormTemplate(FormTemplatePage template)
        {
            // Applies a template page, rebuilds both lists because the template brings its own
            // zones, then throws any stored error.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecApplyFormTemplate(this.settings.settingID, ptr, template.hformtemplatepage);
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @overload public void ApplyFormTemplate(string templatefile)
         * @brief Applies a set of zones and layout information to the image.
         * @param templatefile File containing template to apply
         * @throws CSDKException If there is a problem applying the form template.
         */ 
        [System.Security.SecuritySafeCritical]
        public void ApplyFormTemplate(string templatefile)
        {
            // Same as applying a template page, but the template is read from a file.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecApplyFormTemplateFile(this.settings.settingID, ptr, templatefile);
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /// <summary>
        /// Applies the template that FindFormTemplate matched, identified by its matching id.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public void ApplyFormTemplate(MatchingFormTemplate id)
        {
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecApplyFormTemplateEx(this.settings.settingID, ptr, id.formtemplatematchingid);
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @brief Checks the quality of the zones
         * @throws CSDKException If there is a problem checking zones.
         */ 
        [System.Security.SecuritySafeCritical]
        public void CheckFormTemplate()
        {
            // Only checks the template and raises no events.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecCheckFormTemplate(this.settings.settingID, Handle), true);
            }
        }

        /** 
         * @brief Finds and uses the best fitting form template from the given library to the image on this page
         * @param library Library to use to match against this Page's image
         * @param collection FormTemplateCollection containing all form templates in the library
         * @param confidence Confidence value indicating how well the page matches the given library
         * @param matching Number of fields matched
         * @return MatchingFormTemplate indicating which form template from the library best matches the image of this Page
         * @throws CSDKException If there is a problem finding or applying the best form template.
         */ 
        [System.Security.SecuritySafeCritical]
        public MatchingFormTemplate FindFormTemplate(FormTemplateLibrary library, out FormTemplateCollection collection, out int confidence, out int matching)
        {
            // Finds the best matching template in library, rebuilds both zone lists and builds the
            // result objects. It throws on an error only when nothing matched.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            IntPtr formcollptr = System.IntPtr.Zero;
            IntPtr maptemp = System.IntPtr.Zero;
            // matching starts at 0, so it keeps a defined value after the call whatever the engine
            // does.
            matching = 0;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                // Both lists are rebuilt after the search, because a match may have changed the
                // page's zones.
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecFindFormTemplate(this.settings.settingID, ptr, library.hformtemplatepages, out formcollptr, out maptemp, out confidence, out matching);
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            MatchingFormTemplate id = null;
            collection = null;
            // A MatchingFormTemplate is built only when at least one field matched. Otherwise id
            // stays null.
            if (matching > 0)
            {
                id = new MatchingFormTemplate(maptemp, confidence);
            }
            // A collection is built whenever the engine returned one, even when id is null.
            if (formcollptr != System.IntPtr.Zero)
            {
                collection = new FormTemplateCollection(id, formcollptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            // The error is raised only if matching is 0. For example, an error result with
            // matching 2 still returns the matched id without throwing.
            CSDKException.Check(result, (matching == 0));
            return id;
        }

        /** 
         * @brief Saves the Form Template for this Page to the given file
         * @param filename File to save to
         * @throws CSDKException If there is a problem saving form template information.
         */ 
        [System.Security.SecuritySafeCritical]
        public void SaveFormTemplate(string filename)
        {
            // Saves the template for this page to a file. It does not touch Dirty or the lists.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveFormTemplate(this.settings.settingID, Handle, filename), true);
            }
        }

        /** 
         * @overload public byte[] SaveFormTemplate()
         * @brief Saves the Form Template for this Page to a buffer, and returns the buffer
         * @return Buffer containing form template data
         * @throws CSDKException If there is a problem saving form template data.
         */ 
        [System.Security.SecuritySafeCritical]
        public byte[] SaveFormTemplate()
        {
            // Same stream round trip as SaveZones(), except that FormTemplateName is not saved and
            // restored.
            lock (this)
            {
                IntPtr data = System.IntPtr.Zero;
                IntPtr total = System.IntPtr.Zero;
                string fileid = string.Format("*file{0}", this.GetHashCode());
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSaveFormTemplate(this.settings.settingID, Handle, fileid), true);
                CSDKException.Check(Engine.kRecRemoveW(fileid, out data, out total), true);
                // The byte count from kRecRemoveW sizes the array. For example, 2048 gives a
                // 2048-byte array.
                byte[] local = new byte[total.ToInt32()];
                Marshal.Copy(data, local, 0, total.ToInt32());
                Engine.kRecFree(data);
                return local;
            }
        }

        /** 
         * @brief Preprocesses the image on this page.
         * @throws CSDKException If there is a problem preprocessing the image.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Preprocess()
        {
            // Preprocesses the image with this page's settings, then rebuilds both lists because
            // zones may change.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecPreprocessImg(this.settings.settingID, ptr);
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @brief Processes any user-defined zones over the image of this page.
         * @throws CSDKException If there is a problem processing user-defined zones.
         */ 
        [System.Security.SecuritySafeCritical]
        public void LocateZones()
        {
            // Locates zones with this page's settings. It rebuilds both lists and throws any error
            // after the events.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecLocateZones(this.settings.settingID, ptr);
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @overload public void Recognize()
         * @brief Recognizes the image stored in this page
         * @throws CSDKException If there is a problem recognizing
         */ 
        [System.Security.SecuritySafeCritical]
        public void Recognize()
        {
            // Recognizes the page and then rebuilds only the OCR zone list. User zones are not
            // re-collected.
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRecognize(this.settings.settingID, ptr);
                // OCR zone objects from before recognition become stale whenever the engine
                // reports any OCR zones.
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @overload public void Recognize(string filename)
         * @brief Recognizes the image and stores the result in the send file
         * @param filename Send file to store the page's recognition data in
         * @throws CSDKException If there is a problem recognizing or writing to the send file.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Recognize(string filename)
        {
            // Recognition variant that also writes results to filename. Only the OCR list is
            // re-collected.
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecRecognize(this.settings.settingID, ptr, filename);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @brief Gets the languages this page's image is recognizing
         */ 
        public LANGUAGES[] Languages
        {
            [System.Security.SecuritySafeCritical]
            get 
            {
                lock (this)
                {
                    // A fixed buffer of 127 LANG_ENA entries is passed for the engine to fill,
                    // then converted into LANGUAGES values.
                    LANG_ENA[] langs = new LANG_ENA[127];
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetPageLanguages(Handle, langs), true);
                    return Normenex.OmniPage.CSDK.Objects.Languages.Convert(langs);
                }
            }
        }

        /** 
         * @brief Gets the font face this page's image is recognizing.
         */ 
        public char[] FontFace
        {
            // Returns the font face string as a char array.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    char[] fontface;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetFontFaceStr(Handle, out fontface), true);
                    return fontface;
                }
            }
        }

        /** 
         * @brief Gets the choice that is being recognized on this page.
         */ 
        public char[] Choice
        {
            // Returns the choice string as a char array.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    char[] choice;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetChoiceStr(Handle, out choice), true);
                    return choice;
                }
            }
        }

        /** 
         * @brief Gets the suggestion associated with this page's image
         */ 
        public char[] Suggestion
        {
            // Returns the suggestion string as a char array.
            [System.Security.SecuritySafeCritical]
            get
            {
                lock (this)
                {
                    char[] suggestion;
                    CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetSuggestionStr(Handle, out suggestion), true);
                    return suggestion;
                }
            }
        }

        /** 
         * @overload public void Convert2DTXT(string filename)
         * @brief Converts the recognized image zones to text, and writes the text data to a file
         * @param filename File to write text data to
         * @throws CSDKException If there is a problem writing text to the file.
         */ 
        [System.Security.SecuritySafeCritical]
        public void Convert2DTXT(string filename)
        {
            // Writes text for the recognized zones to filename. It does not touch Dirty or the
            // lists.
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecConvert2DTXT(this.settings.settingID, Handle, filename), true);
            }
        }
        
        /// <summary>
        /// Internal variant that uses the Ex call with an explicit image index.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void Convert2DTXT(string filename, IMAGEINDEX imageindex)
        {
            lock (this)
            {
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecConvert2DTXTEx(this.settings.settingID, Handle, imageindex, filename), true);
            }
        }

        /** 
         * @brief Defines the writing order of the zones defined in this page. The default is to order left to right, top to bottom; this defines a specific order instead.
         * @param order Array of integers defining the indexes of the user zones in this page to output in the defined order.
         * @throws CSDKException If there is a problem changing the order.
         */ 
        [System.Security.SecuritySafeCritical]
        public void SetZoneOrder(int[] order)
        {
            // Sets the output order of zones. It re-collects both lists, since a new order changes
            // which native index each zone object stands for.
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetZoneOrder(ptr, order);
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }

        /** 
         * @brief Retrieves the attribute specified by the given key from the page
         * @param key Attribute name to retrieve
         * @return Value of the attribute
         * @throws CSDKException If there is a problem retrieving the attribute.
         */ 
        [System.Security.SecuritySafeCritical]
        public string GetTemplateAttribute(string key)
        {
            // Reads one page-level template attribute.
            lock (this)
            {
                string value;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetTemplateAttribute(Handle, key, out value), true);
                return value;
            }
        }

        /** 
         * @brief Sets the attribute specified by the given key to the given value for this page
         * @param key Attribute name to modify
         * @param value Value to set to
         * @throws CSDKException If there is a problem setting the page attribute.
         */ 
        [System.Security.SecuritySafeCritical]
        public string SetTemplateAttribute(string key, string value)
        {
            // Writes a page-level attribute and marks the page dirty. It always returns null.
            lock (this)
            {
                this.Dirty = true;
                CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecSetTemplateAttribute(Handle, key, value), true);
                return null;
            }
        }

        /** 
         * @brief Gets all the attributes set for this page
         * @return Dictionary containing attributes for this page
         * @throws CSDKException If there is a problem retrieving attributes.
         */ 
        [System.Security.SecuritySafeCritical]
        public Dictionary<string, string> GetTemplateAttributes()
        {
            // Enumerates page-level attributes by passing the previous key back to the engine, as
            // GetUserZoneAttributes does for zones.
            lock (this)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                string key = null;
                string newKey;
                string value;
                IntPtr ptr = this.Handle;
                RECERR result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetNextTemplateAttribute(ptr, key, out newKey, out value);
                // Check with true throws on any error during the enumeration and otherwise returns
                // true. The loop therefore ends only when the key is null or empty.
                while (CSDKException.Check(result, true) && (newKey != null && newKey.Length > 0))
                {
                    key = newKey;
                    newKey = null;
                    // Dictionary.Add throws if the engine reports the same key twice.
                    dict.Add(key, value);
                    result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecGetNextTemplateAttribute(ptr, key, out newKey, out value);
                }
                return dict;
            }
        }

        /// <summary>
        /// Writes searchable output to filename starting at fromPage. It then rebuilds both zone
        /// lists and raises invalidation before any error is thrown.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void MakeSearchable(string filename, IMAGEINDEX imageindex, int fromPage)
        {
            bool usercontentchanged = false;
            bool ocrcontentchanged = false;
            RECERR result = RECERR.REC_OK;
            lock (this)
            {
                IntPtr ptr = this.Handle;
                this.Dirty = true;
                result = Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecMakePagesSearchable(this.settings.settingID, filename, fromPage, ptr, imageindex);
                usercontentchanged = CollectUserZones(ptr);
                ocrcontentchanged = CollectOCRZones(ptr);
            }
            if (usercontentchanged)
            {
                FireAllUserZonesInvalid(ocrcontentchanged);
            }
            else if (ocrcontentchanged)
            {
                FireAllOCRZonesInvalid();
            }
            CSDKException.Check(result, true);
        }
        
        /** 
         * @brief Decompresses the data stream on this image
         * @throws CSDKException If there is a problem decompressing the data stream
         */
        [System.Security.SecuritySafeCritical]
        public void DecompressDataStream()
        {
            // No lock(this) surrounds this call. Handle takes the lock only while it reads the
            // handle.
            CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecDecompressImgDataStream(this.settings.settingID, this.Handle), true);
        }

        /** 
         * @brief Frees the data stream on this image,
         * @throws CSDKException If there is a problem freeing the data stream
         */
        [System.Security.SecuritySafeCritical]
        public void FreeDataStream()
        {
            // Releases the image data stream kept by the datastream load options. Like
            // DecompressDataStream, it holds the page lock only inside Handle.
            CSDKException.Check(Normenex.OmniPage.CSDK.CAPI.RecAPI.kRecFreeImgDataStream(this.settings.settingID, this.Handle), true);
        }
    }
}
