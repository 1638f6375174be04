/*
 * Runs text searches on an open Document and redacts or processes the matches. FindOne or FindAll
 * opens an engine find session and keeps its handle in hfind. Redact(FoundText) and Process use
 * that same handle, so they must be called on the same Text instance after a search. Redact() then
 * applies the queued redactions to the document. Starting a new search, calling Dispose or
 * finalization closes the session.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Normenex.OmniPage.CSDK.CAPI;
using Normenex.OmniPage.CSDK.ArgTypes;
using System.Security.Permissions;
using System.ComponentModel;
using System.Security;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Diagnostics;

namespace Normenex.OmniPage.CSDK.Objects
{
    /// <summary>
    /// A class providing text search and redaction within an OCR Document
    /// </summary>
    public class Text : IDisposable 
    {
        #region Fields
        /// <summary>
        /// The Document whose hdoc is searched. This class does not open or close it, so the
        /// document must stay open while this object is used.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Document doc;
        /// <summary>
        /// Find session handle. It is zero when no session is open, is set by RecFindTextFirst and
        /// is closed by Dispose.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IntPtr hfind;
        #endregion

        #region Construction
        [SecuritySafeCritical]
        internal Text(Document doc)
        {
            // No session is opened yet; the first FindOne or FindAll creates one.
            this.hfind = IntPtr.Zero;
            this.doc = doc;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unmanaged resources are released.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Unmanaged resources are released.
        /// </summary>
        [SecuritySafeCritical]
        protected virtual void Dispose(Boolean disposing)
        {
            // Only a non-zero handle is closed, and the handle is zeroed afterwards, so repeated
            // calls do nothing. FindOne and FindAll rely on this when they call Dispose(false)
            // before each search.
            if (this.hfind != IntPtr.Zero)
            {
                RecAPIPlus.RecFindTextClose(this.hfind);
            }
            this.hfind = IntPtr.Zero;
            if (disposing)
            {
                // Only the public Dispose suppresses finalization. The Dispose(false) calls made
                // before each search leave the finalizer registered, so the session opened next is
                // still closed if the caller never disposes.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~Text()
        {
            this.Dispose(false);
        }
        #endregion

        /// <summary>
        /// Find the first occurance of a list of words.
        /// </summary>
        /// <param name="pageindex">
        /// Begin the search at the given page.
        /// </param>
        /// <param name="position">
        /// Begin the search after the given locator and ignore text
        /// that occurs after the given locator. Use zero to ignore
        /// </param>
        /// <param name="wordlist">
        ///  A list of words for which to find. 
        ///  
        /// Searching for the zero-terminated list of {"up", "stairs", NULL}, 
        ///  will search for "upstairs" with all forms of hypens (including no hyphen) and punctuation 
        /// (unless the flags specify otherwise).
        ///  
        /// Use an empty list entry to include non-alphanumeric characters anywhere 
        /// in the list entry. For instance, searching for the zero-terminated list of 
        ///  {"left", "", "right", NULL} will match the string "left&right" or 
        /// "left-/-/-right". Similarly, you could search for phone numbers 
        /// with varying separation characters with a zero-terminated list of 
        /// {"", "415", "", "333", "", "4444", "" ,NULL}.Notice that punctuation spaces hyphens are optional.
        /// </param>
        /// <param name="flags">
        /// Set the desired flags
        /// </param>
        /// <param name="envlength">
        /// Returns the reconstructed length of a text envelope containing the returned text in Foundtext if you
        /// specify the RC_OPT_TEXT_ENV flag in flags. Useful for building a search and 
        /// replace utility. Use NULL if the RC_OPT_TEXT_ENV is not specified.
        /// </param>
        /// <returns>
        /// Return FoundText object that contains the find results.
        /// </returns>
        [SecuritySafeCritical]
        public FoundText FindOne(int pageindex, int position, string[] wordlist, FindTextFlags flags, int envlength)
        {
            // Closes the session from any earlier search, so its handle is not overwritten and
            // lost by the out parameter below.
            Dispose(false);
            FoundText foundtext = null;
            RECERR err = RecAPIPlus.RecFindTextFirst(this.doc.hdoc, pageindex, position, wordlist, flags, envlength, out this.hfind, out foundtext);
            CSDKException.Check(err);
            // This comparison is reached only after Check has returned. RCWRN_FINDTEXT_EOF then
            // means there was no match, and null is returned. The session stays open in both
            // cases.
            if (err != RECERR.RCWRN_FINDTEXT_EOF)
            {
                return foundtext;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Search for the first match of the given list of search words in a document. 
        /// Return zero or more found matches as FoundTexts. 
        /// </summary>
        /// <param name="pageindex">
        /// Begin the search at the given page.
        /// </param>
        /// <param name="position">
        /// Begin the search after the given locator and ignore text
        /// that occurs after the given locator. Use zero to ignore
        /// </param>
        /// <param name="wordlist">
        ///  A list of words for which to find. 
        ///  
        /// Searching for the zero-terminated list of {"up", "stairs", NULL}, 
        ///  will search for "upstairs" with all forms of hypens (including no hyphen) and punctuation 
        /// (unless the flags specify otherwise).
        ///  
        /// Use an empty list entry to include non-alphanumeric characters anywhere 
        /// in the list entry. For instance, searching for the zero-terminated list of 
        ///  {"left", "", "right", NULL} will match the string "left&right" or 
        /// "left-/-/-right". Similarly, you could search for phone numbers 
        /// with varying separation characters with a zero-terminated list of 
        /// {"", "415", "", "333", "", "4444", "" ,NULL}.Notice that punctuation spaces hyphens are optional.
        /// </param>
        /// <param name="flags">
        /// Set the desired flags
        /// </param>
        /// <param name="envlength">
        /// Returns the reconstructed length of a text envelope containing the returned text in Foundtext if you
        /// specify the RC_OPT_TEXT_ENV flag in flags. Useful for building a search and 
        /// replace utility. Use NULL if the RC_OPT_TEXT_ENV is not specified.
        /// </param>
        /// <returns>
        /// Return list of FoundText object that contains the find results.
        /// </returns>
        [SecuritySafeCritical]
        public FoundText[] FindAll(int pageindex, int position, string[] wordlist, FindTextFlags flags, int envlength)
        {
            Dispose(false);
            RECERR err;
            FoundText foundtext = null;
            List<FoundText> findResult = new List<FoundText>();
            err = RecAPIPlus.RecFindTextFirst(doc.hdoc, pageindex, position, wordlist, flags, envlength, out this.hfind, out foundtext);
            CSDKException.Check(err);
            // The first match is added before the loop asks for the next one. The array therefore
            // keeps engine order and is empty when the first call already reports EOF. The session
            // stays open afterwards for Redact or Process.
            while (err != RECERR.RCWRN_FINDTEXT_EOF)
            {
                findResult.Add(foundtext);
                // foundtext is passed by ref and reassigned with the next match on each call.
                err = RecAPIPlus.RecFindTextNext(this.hfind, ref foundtext);
                CSDKException.Check(err);
            }
            return findResult.ToArray();
        }

        /// <summary>
        /// Redact the matching text, page layout overtyping, or OCR annotations for the found text.
        /// </summary>
        /// <param name="foundtext"></param>
        [SecuritySafeCritical]
        public void Redact(FoundText foundtext)
        {
            // Uses the session handle from the last FindOne or FindAll on this instance, which is
            // zero if no search has run yet.
            CSDKException.Check(RecAPIPlus.RecRedactText(hfind, foundtext));
        }

        /// <summary>
        /// Execute the redaction operation that was specified with multiple RecRedactText() operation
        /// </summary>
        [SecuritySafeCritical]
        public void Redact()
        {
            // Only doc.hdoc is passed; the find session handle plays no part in this call.
            CSDKException.Check(RecAPIPlus.RecExecuteRedaction(doc.hdoc));
        }

        /// <summary>
        /// Runs action on the found text within the current find session, and passes set to
        /// RecProcessText unchanged.
        /// </summary>
        [SecuritySafeCritical]
        public void Process(FoundText foundtext, FindTextAction action, bool set)
        {
            CSDKException.Check(RecAPIPlus.RecProcessText(hfind, foundtext, action, set));
        }
    }
}
