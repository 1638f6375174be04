/*
 * Wraps a native handle to the form templates that matched a page, along with the first match,
 * which the constructor receives already built. FindInfo asks the native library for a string of
 * search details. MatchingTemplateIDs follows the native next-match chain, starting from that
 * first match. Dispose or the finalizer frees the handle once and then clears it.
 */
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Security;

namespace Normenex.OmniPage.CSDK.Objects
{
    public class FormTemplateCollection : IDisposable
    {
        [EditorBrowsable(EditorBrowsableState.Never),DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal MatchingFormTemplate firstid; 
        [SecuritySafeCritical()]
        internal FormTemplateCollection(MatchingFormTemplate id,IntPtr collection)
        {
            hformtemplatecollection = IntPtr.Zero;
            hformtemplatecollection = collection;
            // The first match is kept separately because the next-match chain is reached through
            // this entry's own handle, not through the collection handle.
            firstid = id;
        }

        [EditorBrowsable(EditorBrowsableState.Never), DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IntPtr hformtemplatecollection;

        public string FindInfo
        {
            [SecuritySafeCritical()]
            get
            {
                string info;
                CSDKException.Check(RecAPI.kRecGetFindFormTemplateInfo(hformtemplatecollection, out info));
                return info;
            }
        }

        public MatchingFormTemplate[] MatchingTemplateIDs
        {
            [SecuritySafeCritical()]
            get
            {
                List<MatchingFormTemplate> ids = new List<MatchingFormTemplate>();
                // With no first match the result is an empty array and no native call is made.
                if(firstid != null)
                {
                    ids.Add(firstid);
                    IntPtr id = firstid.formtemplatematchingid;
                    IntPtr nextid = IntPtr.Zero;
                    int score = 0;
					RECERR errCode = RecAPI.kRecGetNextMatchingTemplate(id, out nextid, out score);
					// The chain is walked until the library returns a zero next handle or Check
					// reports a failure. For example, matches A, B and C give [A, B, C] when C's
					// successor is zero. Each read of the property walks the chain again and
					// builds a new array.
					while (CSDKException.Check(errCode)
                        && nextid != IntPtr.Zero)
                    {
                        ids.Add(new MatchingFormTemplate(nextid,score));
                        IntPtr oldid = nextid;
                        nextid = IntPtr.Zero;
                        errCode = RecAPI.kRecGetNextMatchingTemplate(oldid, out nextid, out score);
                    }
                }
                return ids.ToArray();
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
            // Clearing the handle after freeing it stops a second Dispose or the finalizer from
            // freeing it again. The first-match object is not freed here.
            if (hformtemplatecollection != IntPtr.Zero)
            {
                RecAPI.kRecFreeFormTemplateCollection(hformtemplatecollection);
            }
            hformtemplatecollection = IntPtr.Zero;

        }

        ~FormTemplateCollection()
        {
            Dispose(false);
        }
    }
}
