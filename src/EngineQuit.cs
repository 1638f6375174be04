/*
 * Shuts the engine down when this object is finalized. It is a SafeHandle wrapping no real handle:
 * IsInvalid is always false and ReleaseHandle does no work, so the shutdown calls are all in the
 * finalizer. The finalizer first calls kRecScanQuit once per count in scanquit, under a lock, then
 * calls RecQuitPlus if the object was created with apiplus true, and finally calls kRecQuit.
 */
using System;
using Normenex.OmniPage.CSDK.CAPI;
using System.Runtime.InteropServices;
using System.Security;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.Objects
{
    [SecurityCritical]
    internal class EngineQuit : SafeHandle
    {
        internal bool full;
        public EngineQuit(bool apiplus)
            : base(IntPtr.Zero, true)
        {
            full = apiplus;
        }
        internal int scanquit;
        public override bool IsInvalid
        {
            [SecurityCritical]
            get
            {
                return false;
            }
        }
        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            return true;
        }
        [SecuritySafeCritical]
        ~EngineQuit()
        {
            lock (this)
            {
                while (scanquit > 0)
                {
                    RecAPI.kRecScanQuit();
                    scanquit--;
                }
            }
            if (full)
            {
                RecAPIPlus.RecQuitPlus();
            }
            RecAPI.kRecQuit();
        }
    }
}
