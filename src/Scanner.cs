/*
 * A scanner source. Creating it starts the engine's scanning, which the engine's shutdown stops
 * again; a Page made from it loads one image from the scanner once it is selected.
 */
using System.Security;
using Normenex.OmniPage.CSDK.CAPI;

namespace Normenex.OmniPage.CSDK.Objects
{
    public class Scanner
    {
        SettingCollection settings;
        bool selected;

        /// <summary>
        /// Starts scanning with the given settings, or a fresh default collection when null.
        /// </summary>
        [SecuritySafeCritical]
        public Scanner(SettingCollection settings = null)
        {
            CSDKException.Check(RecAPI.kRecScanInit(), true);
            Engine.ScannerStarted();
            this.settings = settings == null ? new SettingCollection() : settings;
        }

        /// <summary>
        /// The settings collection the scanner and its pages use.
        /// </summary>
        public SettingCollection Settings
        {
            [SecuritySafeCritical]
            get { return settings; }
        }

        /// <summary>
        /// Whether this scanner is the source of the settings collection's next scan.
        /// </summary>
        public bool Selected
        {
            [SecuritySafeCritical]
            get { return selected; }
            [SecuritySafeCritical]
            set
            {
                CSDKException.Check(RecAPI.kRecSelectScanner(settings.settingID, value), true);
                selected = value;
            }
        }
    }
}
