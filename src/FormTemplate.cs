/*
 * Loads form templates for the engine and frees them on disposal. FormTemplatePage holds one
 * template handle. It is loaded either from a file path, or from a byte buffer that is written to
 * a temporary engine file, loaded from it and then removed; GetInfo reads back the template's
 * name, form path and page. FormTemplateLibrary holds the handle array filled from a library file
 * and frees it as a whole. Both replace a null SettingCollection with a new one before any engine
 * call reads its settingID.
 */
using System;
using System.Linq;
using System.Security;
using Normenex.OmniPage.CSDK.CAPI;
using Normenex.OmniPage.CSDK.ArgTypes;
using System.ComponentModel;

namespace Normenex.OmniPage.CSDK.Objects
{
    public class FormTemplatePage : IDisposable
    {
        /// <summary>
        /// Template handle. It is zero at the start of construction and again after Dispose.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal IntPtr hformtemplatepage;
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal SettingCollection settings;

        /// <summary>
        /// Creates a single FormTemplatePage from a file (.sft or .apt)
        /// </summary>
        /// <param name="filename">The filename (including path) of the .sft or .apt file come the form template page.</param>
        /// <param name="settings">Setting collection for the form template.</param>
        [SecuritySafeCritical]
        public FormTemplatePage(string filename, SettingCollection settings = null)
        {
            hformtemplatepage = IntPtr.Zero;
            Settings = settings;
            CSDKException.Check(RecAPI.kRecLoadFormTemplate(Settings.settingID, ref hformtemplatepage, filename));
        }

        public SettingCollection Settings
        {
            [SecuritySafeCritical]
            get
            {
                return settings;
            }
            [SecuritySafeCritical]
            set
            {
                // The setter is public, but it only stores the collection; replacing it later does
                // not reload the template.
                settings = value == null ? new SettingCollection() : value;
            }
        }

        /// <summary>
        /// Creates a FormTemplatePage from a byte buffer
        /// </summary>
        /// <param name="buffer">
        ///  A buffer containing the form template page data. (The result of reading the file)
        /// </param>
        /// <param name="settings">
        /// Setting collection for the form template.
        /// </param>
        [SecuritySafeCritical]
        public FormTemplatePage(byte[] buffer, SettingCollection settings = null)
        {
            hformtemplatepage = IntPtr.Zero;
            Settings = settings;
            RECERR err = RECERR.REC_OK;
            IntPtr pByteBuffer = IntPtr.Zero;
            IntPtr pByteBufferSize = IntPtr.Zero;
            IntPtr pWritten = IntPtr.Zero;
            UInt32 written = 0;
            // The temporary name is built from this object's hash code, so buffers loaded by
            // different instances at the same time normally get different names.
            string filename = string.Format("*file{0}", GetHashCode());
            // Each later step runs only while err still reports success. Check(err, false) is used
            // as a bool test instead of throwing, so err ends up holding the first failure.
            err = Engine.kRecOpenW(filename, Engine.FILEOPENFLAGS.RC_CREATE | Engine.FILEOPENFLAGS.RC_WRITE, out pWritten);
            if (CSDKException.Check(err, false))
            {
                err = Engine.kRecWrite(pWritten, buffer, (UInt32)buffer.Length, out written);
            }
            // The file is closed whenever it was opened. After an earlier failure the close result
            // is ignored, so the first error is kept.
            if (pWritten != IntPtr.Zero)
            {
                if (CSDKException.Check(err, false))
                {
                    err = Engine.kRecClose(pWritten);
                }
                else
                {
                    Engine.kRecClose(pWritten);
                }
            }
            if (CSDKException.Check(err, false))
            {
                // The template is loaded from the engine file by name, exactly as the file-path
                // constructor loads it.
                err = RecAPI.kRecLoadFormTemplate(Settings.settingID, ref hformtemplatepage, filename);
            }
            // Removal depends on the file having been opened, not on the load succeeding, so the
            // temporary file is also removed after a failed load. Its result replaces err only
            // while err still reports success.
            if (pWritten != IntPtr.Zero)
            {
                if (CSDKException.Check(err, false))
                {
                    err = Engine.kRecRemoveW(filename, out pByteBuffer, out pByteBufferSize);
                }
                else
                {
                    Engine.kRecRemoveW(filename, out pByteBuffer, out pByteBufferSize);
                }
                // The buffer that kRecRemoveW returns through pByteBuffer is released here whether
                // or not the removal succeeded.
                Engine.kRecFree(pByteBuffer);
            }
            // The first recorded failure is thrown only here, after all cleanup has run.
            CSDKException.Check(err);
        }

        /// <summary>
        /// Unmanaged resources are released.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unmanaged resources are released.
        /// </summary>
        [SecuritySafeCritical]
        protected virtual void Dispose(Boolean disposing)
        {
            // The handle is freed once and then zeroed, so Dispose and the finalizer can both run
            // without a second free.
            if (hformtemplatepage != IntPtr.Zero)
                RecAPI.kRecFreeFormTemplate(hformtemplatepage);
            hformtemplatepage = IntPtr.Zero;
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~FormTemplatePage()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Gets information about this form template page.
        /// </summary>
        /// <param name="fullname"></param>
        /// <param name="formpath"></param>
        /// <param name="page"></param>
        [SecuritySafeCritical]
        public void GetInfo(out string fullname, out string formpath, out int page)
        {
            // All three values are filled by the engine through out parameters, after Check has
            // passed.
            CSDKException.Check(RecAPI.kRecGetFormTemplateInfo(hformtemplatepage, out fullname, out formpath, out page));
        }
    }

    public class FormTemplateLibrary : IDisposable
    {
        /// <summary>
        /// Array of template handles filled by the engine from the library file. It is null before
        /// loading and after Dispose.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal IntPtr[] hformtemplatepages;
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal SettingCollection settings;

        /// <summary>
        /// Creates a FormTemplageLibrary from a .sftl file.
        /// </summary>
        /// <param name="filename">
        ///    The filename (including path) of the .sftl file containing the form template library.
        /// </param> 
        /// <param name="settings">
        ///    Setting collection for the form template.
        /// </param> 
        /// <param name="loadsettings">
        ///  If TRUE, the engine settings stored in the file are loaded, along with the form template library.
        /// </param>
        [SecuritySafeCritical]
        public FormTemplateLibrary(string filename, SettingCollection settings = null, bool loadsettings = true)
        {
            Settings = settings;
            // hformtemplatepages is still null here and is passed by ref for the engine to fill.
            // Settings is assigned first so its settingID exists.
            CSDKException.Check(RecAPI.kRecLoadFormTemplateLibrary(Settings.settingID, filename, loadsettings, ref hformtemplatepages));
        }

        public SettingCollection Settings
        {
            [SecuritySafeCritical]
            get
            {
                return settings;
            }
            [SecuritySafeCritical]
            set
            {
                settings = value == null ? new SettingCollection() : value;
            }
        }

        /// <summary>
        /// Unmanaged resources are released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unmanaged resources are released.
        /// </summary>
        [SecuritySafeCritical]
        protected virtual void Dispose(Boolean disposing)
        {
            // The whole array is released in one call and then set to null, so a second Dispose or
            // the finalizer does nothing.
            if (hformtemplatepages != null)
                RecAPI.kRecFreeFormTemplateArray(hformtemplatepages);
            hformtemplatepages = null;
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~FormTemplateLibrary()
        {
            Dispose(false);
        }
    }


}
