/*
 * Owns an engine document handle, opened or created through RecAPIPlus, and passes the settingID
 * of its SettingCollection to each engine call that takes one. Constructors assign Settings before
 * calling the engine, so a null collection is replaced first. Dispose, or the finalizer, closes
 * the handle. Page operations use 0-based indices and go straight to the engine. InsertPage and
 * UpdatePage force one setting to false around their call. Text hands out search objects bound to
 * this document, and SETDialog and ExecuteSET exchange extraction templates as XML strings.
 */
using System;
using Normenex.OmniPage.CSDK.CAPI;
using Normenex.OmniPage.CSDK.ArgTypes;
using System.Security.Permissions;
using System.Security;
using System.ComponentModel;
using System.Diagnostics;

namespace Normenex.OmniPage.CSDK.Objects
{

    /// <summary>
    /// A class representing an OCR Document handle
    /// </summary>
    public class Document : IDisposable
    {
        /// <summary>
        /// Engine document handle. It is set to zero at the start of each constructor and again
        /// after Dispose.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IntPtr hdoc;
        /// <summary>
        /// Backing field of Settings. It is never null after construction, because the setter swaps
        /// null for a new collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SettingCollection settings;

        /// <summary>
        /// Create a new document handle
        /// </summary>
        /// <param name="newfilename">
        /// The name of the created document file, if the specified file name already exists 
        /// the specified file will be overwritten. This value may contain a path to the location that the file should be created. no  If no path is present in contains no path information the file is created in the current working directory, createdlocation will not be modified when this function returns if the DOMOVERWRITE flag is passed. When contains a path, the full path to the new file can be obtained by passing the argument to the RecGetDocInfo API
        /// </param>
        /// <param name="mode">
        /// Specify the desired document type to create: Use DOCOPEN.IMAGECONTAINER for image only document
        /// (*.sti), use DOCOPEN.IMAGETEXT for image and text document (*.opd), use DOCOPEN.IMAGETEXTSUIT for image
        /// and text document supporting attributes(*.opa). 
        /// </param>
        [SecuritySafeCritical]
        public Document(string newfilename, DOCOPENMODE mode, SettingCollection settings = null)
        {
            hdoc = IntPtr.Zero;
            // Settings is assigned first because its setter turns a null argument into a new
            // SettingCollection, whose settingID the create call then uses.
            Settings = settings;
            CSDKException.Check(RecAPIPlus.RecCreateDoc(Settings.settingID, newfilename, ref this.hdoc, mode));
        }

        /// <summary>
        /// Opens an existing document.
        /// </summary>
        /// <param name="existingfilename">
        /// The name of the existing document file to open.
        /// </param>
        /// <param name="settings">Setting collection for the document.</param>
        [SecuritySafeCritical]
        public Document(string existingfilename, SettingCollection settings = null)
        {
            hdoc = IntPtr.Zero;
            Settings = settings;
            // Same order as the create constructor: the settings are fixed before RecOpenDoc
            // receives their settingID.
            CSDKException.Check(RecAPIPlus.RecOpenDoc(Settings.settingID, existingfilename, ref this.hdoc));
        }

        /// <summary>
        /// Disposes of any resources owned by this document
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes of resources owned by this document
        /// </summary>
        [SecuritySafeCritical]
        protected virtual void Dispose(bool disposing)
        {
            // The handle is closed at most once. It is zeroed right after, so later Dispose calls
            // and the finalizer do nothing.
            if (this.hdoc != IntPtr.Zero)
            {
                // The current Settings.settingID is passed along with the handle when closing.
                RecAPIPlus.RecCloseDoc(Settings.settingID, this.hdoc);
            }
            this.hdoc = IntPtr.Zero;
            if (disposing)
            {
                // Finalization is suppressed only on an explicit Dispose, so the finalizer still
                // closes the handle when the caller never disposes.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~Document()
        {
            Dispose(false);
        }

        /// <summary>
        /// Gets the setting collection for this document
        /// </summary>
        public SettingCollection Settings
        {
            [SecuritySafeCritical]
            get
            {
                return settings;
            }
            [SecuritySafeCritical]
            internal set
            {
                // Null becomes a new SettingCollection so that every engine call can read
                // settingID. The setter is internal, so outside code can only read the collection.
                settings = value == null ? new SettingCollection() : value;
            }
        }

        /// <summary>
        /// Saves the document under a new name
        /// </summary>
        /// <param name="filename">File name</param>
        [SecuritySafeCritical]
        public void Save(string filename)
        {
            CSDKException.Check(RecAPIPlus.RecSaveDoc(Settings.settingID, this.hdoc, filename));
        }

        /// <summary>
        /// Deletes the specified document.
        /// </summary>
        /// <param name="filename">File name of the document to delete</param>
        [SecuritySafeCritical]
        public static void Delete(string filename)
        {
            // Static because it works on a file name alone and needs no open handle.
            CSDKException.Check(RecAPIPlus.RecDeleteDoc(filename));
        }

        /// <summary>
        /// Gets the number of pages in the document
        /// </summary>
        public int PageCount
        {
            [SecuritySafeCritical]
            get 
            {
                int pcount = 0;
                // The count is read from the engine on every access, so it reflects inserts and
                // deletes made through this object at once.
                CSDKException.Check(RecAPIPlus.RecGetPageCount(Settings.settingID, this.hdoc, ref pcount));
                return pcount;
            }
        }

        /// <summary>
        /// Delete a page in this document.
        /// </summary>
        /// <param name="index">The 0-based index of the page</param>
        [SecuritySafeCritical]
        public void DeletePage(int index)
        {
            CSDKException.Check(RecAPIPlus.RecDeletePage(Settings.settingID, this.hdoc, index));
        }

        /// <summary>
        /// Moves a document page from one position to another. The page at the originating
        /// position is deleted and the display of pages is adjusted accordingly.
        /// </summary>
        /// <param name="indexfrom">The page number of the page to be moved; Pages are numbered starting 
        ///     with 0 for the first page of the document.</param>
        /// <param name="indexto">The page number where the page will be inserted; Pages are numbered starting 
        ///     with 0 for the first page of the document.</param>
        [SecuritySafeCritical]
        public void MovePage(int indexfrom, int indexto)
        {
            CSDKException.Check(RecAPIPlus.RecMovePage(Settings.settingID, this.hdoc, indexfrom, indexto));
        }

        /// <summary>
        /// Adds a page to a document and sets its contents to the new page at the given position. 
        /// </summary>
        /// <param name="page">PageHandle from RecGetPage or RecNewPage. The function will lock and unlock the PageHandle.</param>
        /// <param name="index">index of the insertion; Pages are numbered starting with 0 for the first page of a document; 
        ///     Use -1 to add a page at the end</param>
        [SecuritySafeCritical]
        public void InsertPage(Page page, int index)
        {
            // Locking the Page object keeps two threads from inserting or updating the same page
            // at the same time through these methods; locking Settings keeps the save, force and
            // restore of its shared value below from interleaving between pages.
            lock (page)
            lock (Settings)
            {
                // The current value of APIPlus.FreehPageAfterInsert is saved, forced to false for
                // the engine call, and restored in finally. The caller's value is therefore back
                // in place even when Check throws.
                bool freehpage = Settings["APIPlus.FreehPageAfterInsert"].BoolValue;
                Settings["APIPlus.FreehPageAfterInsert"].BoolValue = false;
                try
                {
                    CSDKException.Check(RecAPIPlus.RecInsertPage(Settings.settingID, this.hdoc, page.Handle, index));
                }
                finally
                {
                    Settings["APIPlus.FreehPageAfterInsert"].BoolValue = freehpage;
                }
            }
        }

        /// <summary>
        /// Adds a page to a document and sets its contents to the new page at the given position.
        /// </summary>
        /// <param name="page">PageHandle from RecGetPage or RecNewPage. The function will lock and unlock the PageHandle.</param>
        /// <param name="index">index of the insertion; Pages are numbered starting with 0 for the first page of a document; 
        ///     Use -1 to overwrite a page at the end</param>
        [SecuritySafeCritical]
        public void UpdatePage(Page page, int index)
        {
            lock (page)
            lock (Settings)
            {
                bool freehpage = Settings["APIPlus.FreehPageAfterInsert"].BoolValue;
                Settings["APIPlus.FreehPageAfterInsert"].BoolValue = false;
                try
                {
                    // Unlike RecInsertPage, RecUpdatePage takes the index before the page handle.
                    CSDKException.Check(RecAPIPlus.RecUpdatePage(Settings.settingID, this.hdoc, index, page.Handle));
                }
                finally
                {
                    Settings["APIPlus.FreehPageAfterInsert"].BoolValue = freehpage;
                }
            }
        }

        /// <summary>
        /// Gets the statistics for the specified page.
        /// </summary>
        /// <param name="index">
        ///  The 0-based index of the page to gather stats for
        /// </param>
        /// <returns>
        /// Structure containing the statistics associated with the given page.
        /// </returns>
        [SecuritySafeCritical]
        public STATISTIC GetPageStatistics(int index)
        {
            STATISTIC statistic;
            // Each call asks the engine again; nothing is cached between calls.
            CSDKException.Check(RecAPIPlus.RecGetPageStatistics(Settings.settingID, hdoc, index, out statistic));
            return statistic;
        }

        /// <summary>
        /// Gets the specified page from the engine.
        /// </summary>
        /// <param name="index">
        /// 0-based index into the page collection of this document
        /// </param>
        [SecuritySafeCritical]
        public Page GetPage(int index)
        {
            IntPtr ppage = IntPtr.Zero;
            // The engine fills ppage with a page handle. Page.CreatePage wraps it together with
            // this document's Settings, so the page uses the same collection.
            CSDKException.Check(RecAPIPlus.RecGetPage(Settings.settingID, hdoc, index, ref ppage));
            return Page.CreatePage(ppage, Settings);
        }

        /// <summary>
        /// Converts the document to another document type. 
        /// </summary>
        /// <param name="filename">
        /// File name to write the converted data to
        /// </param>
        [SecuritySafeCritical]
        public void Convert(string filename)
        {
            CSDKException.Check(RecAPIPlus.RecConvert2Doc(Settings.settingID, this.hdoc, filename));
        }

        /// <summary>
        /// Gets a find interface for this collection
        /// </summary>
        public Text Text
        {
            [SecuritySafeCritical]
            get
            {
                // A new Text is created on every read, each with its own find session. A search
                // and the Redact or Process calls on its results must therefore go through one
                // stored Text instance.
                return new Text(this);
            }
        }

        /// <summary>
        /// The Structured Extraction Template (SET) Dialog provides interactive operations that you can use to work with extraction templates for a collection of Documents. Templates, Form Definitions, and Zones can be selected, added, deleted, and have their attributes modified by the user. When the user presses the OK (Valid) button, the SET dialog updates the template and returns it
        /// </summary>
        /// <param name="windowhandle">optional parent window of the SET dialog. Pass NULL if not needed.</param>
        /// <param name="pageindices">A zero-terminated list of page indices to be used in the SET Dialog. Additional pages may be included (based on the setting in the SET Dialog) to find form definitions.</param>
        /// <param name="template">The XML representation of a template to modify. Pass NULL if no template is pre-selected in the SET Dialog.</param>
        /// <param name="newtemplate">The XML representation of the modified template. RecExecuteSET() can be used to process the template, and the same document. If SET Dialog was canceled, the template is not modified.</param>
        [SecuritySafeCritical]
        public void SETDialog(IntPtr windowhandle, int[] pageindices, string template, out string newtemplate)
        {
            // pageindices is passed as given, so any terminator the engine expects must already be
            // in the array.
            CSDKException.Check(RecAPIPlus.RecSETDialog(windowhandle, Settings.settingID, this.hdoc, pageindices, template, out newtemplate));
        }

        /// <summary>
        /// Executes a Structured Extraction Template to recognize elements of a Document that are defined by a template. 
        /// This operation requires the Pro Version of the Engine. 
        /// Results can be retrieved in XML format with the RecGetDocInfo API.
        /// Pointers to extracted image fields (e.g. images, signatures, check fronts, and check backs) in the XML are 
        /// created by the RecExecuteSET() and are only valid while the original document remains open.
        /// </summary>
        /// <param name="pageindices">A list of zero-terminated page indices to be used to identify available form definitions. Additional pages may be included (based on the setting in the SET Dialog) to find form definitions.</param>
        /// <param name="template">The XML representation of the template to execute.</param>
        [SecuritySafeCritical]
        public void ExecuteSET(int[] pageindices, string template)
        {
            // As in SETDialog, the page array is passed without a terminator being added.
            CSDKException.Check(RecAPIPlus.RecExecuteSET(Settings.settingID, this.hdoc, pageindices, template));
        }
    }
}
