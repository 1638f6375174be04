/*
 * Arguments of SettingCollection's ProcessEvent and ProgressEvent. Handlers may change them, and
 * the values go back to the engine.
 */
using System;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.Objects
{
    /// <summary>
    /// Raised for each page the engine processes.
    /// </summary>
    public class ProcessEventArgs : EventArgs
    {
        /// <summary>
        /// Whether processing goes on; seeded with whether more pages follow.
        /// </summary>
        public bool Continue { get; set; }

        /// <summary>
        /// File name handed back to the engine, or null.
        /// </summary>
        public string FileName { get; set; }
    }

    /// <summary>
    /// Raised while the engine works on a page.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// The engine's progress report.
        /// </summary>
        public PROGRESSMONITOR Monitor { get; set; }

        /// <summary>
        /// Result handed back to the engine; another code than REC_OK stops it.
        /// </summary>
        public RECERR Error { get; set; }
    }
}
