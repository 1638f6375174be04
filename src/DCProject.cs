/*
 * Wraps one native document-classification project handle and routes every project operation
 * through RecAPI calls, with each return code passed to CSDKException.Check. The public
 * constructor creates a project and Open loads one; both store the handle in hProject and attach a
 * SettingCollection whose settingID goes to the calls that take a setting ID. Classification
 * methods turn the native CLASSIFY_INFO arrays into DCMatch lists and wrap class handles in
 * DCClass objects. Meta words and stop words travel to and from the engine as XML text built and
 * parsed with LINQ to XML. Dispose and the finalizer close the handle and zero it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;
using SEC = System.Security;

namespace Normenex.OmniPage.CSDK.Objects
{
    /// <summary>
    /// Owns the native project handle; classes, documents and pages handed out by it wrap handles
    /// obtained through this project.
    /// </summary>
    public class DCProject : IDisposable
    {
        #region ctor
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SettingCollection settings;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int sid
        {
            get
            {
                if (this.settings != null)
                    return this.settings.settingID;
                else
                    return 0;
            }
        }

        [SEC.SecuritySafeCritical]
        public DCProject(string projectFile, uint flags, SettingCollection settings = null)
        {
            hProject = IntPtr.Zero;
            // Must run before the create call so that sid supplies the collection's settingID
            // rather than the 0 fallback.
            Settings = settings;
            // The engine writes the new project handle into hProject by ref.
            CSDKException.Check(RecAPI.kRecCreateDCProject(this.sid, projectFile, flags, ref hProject), true);
        }
        #endregion

        #region utils
        internal IntPtr hProject;

        [SEC.SecuritySafeCritical]
        internal DCProject(IntPtr handle, SettingCollection settings = null)
        {
            hProject = IntPtr.Zero;
            this.hProject = handle;
            Settings = settings;
        }

        [SEC.SecuritySafeCritical]
        public static string GetUILanguage(string langID)
        {
            string ret = langID;

            LANGUAGES lang;
            if (Enum.TryParse<LANGUAGES>(langID, out lang))
                ret = CAPI.Settings.LanguageInfo(lang).EnglishName;

            return ret;
        }

        [SEC.SecuritySafeCritical]
        public static void EvalDCMatchInfo(DCProjectType projectType, DCClass hDCPredictedClass, int confidenceLevel, DCClass hDCTargetClass, int confidenceThr, out DCMatchDecision DCMatchDecision, out DCClass DCSelectedClass)
        {
            // Out parameters get defaults first so they are assigned before the native call runs.
            DCMatchDecision = DCMatchDecision.DCMD_UNDEFINED;
            DCSelectedClass = null;

            IntPtr DCSelectedClassHandle = IntPtr.Zero;
            int iDCMatchDecision = 0;
            CSDKException.Check(RecAPI.kRecEvalDCMatchInfo((int)projectType, hDCPredictedClass == null ? IntPtr.Zero : hDCPredictedClass.hClass, (int)confidenceLevel, hDCTargetClass == null ? IntPtr.Zero : hDCTargetClass.hClass, confidenceThr, out iDCMatchDecision, out DCSelectedClassHandle), true);

            try
            {
                DCMatchDecision = (DCMatchDecision)iDCMatchDecision;
            }
            catch { }

            // Unlike the classify methods, the selected class is wrapped even when the handle is
            // IntPtr.Zero, so callers get a DCClass rather than null.
            DCSelectedClass = new DCClass(DCSelectedClassHandle);
        }

        [SEC.SecuritySafeCritical]
        public static DCProject Open(string projectFile, uint flags, SettingCollection settings = null)
        {
            IntPtr hproj = IntPtr.Zero;
            // A null settings argument sends setting ID 0, and the new wrapper then receives a
            // fresh SettingCollection through the Settings setter.
            CSDKException.Check(RecAPI.kRecOpenDCProject(settings == null ? 0 : settings.settingID, projectFile, ref hproj), true);
            return new DCProject(hproj, settings);
        }

        [SEC.SecuritySafeCritical]
        public static List<string> GetSupportedExtension(IMF_FORMAT format)
        {
            string ext = string.Empty;
            CSDKException.Check(RecAPI.kRecGetImgFileExtensions(format, out ext), true);

            var exts = new List<string>();
            // An empty engine string still splits into one empty entry, so the result then holds a
            // single empty string.
            ext = ext.Trim().Trim(';');
            foreach (var _ext in ext.Split(';'))
                exts.Add(_ext.Trim().ToLower());

            exts = exts.Distinct().ToList();
            // List.Sort uses the default comparer, which for strings is culture-sensitive.
            exts.Sort();

            return exts;
        }

        [SEC.SecuritySafeCritical]
        public static List<string> GetSupportedExtension()
        {
            // The four image formats are combined as a bitmask into a single query.
            return GetSupportedExtension(IMF_FORMAT.RF_BMP | IMF_FORMAT.RF_JPEG | IMF_FORMAT.RF_TIF | IMF_FORMAT.RF_PDF);
        }

        [SEC.SecuritySafeCritical]
        public void Save()
        {
            // Writes the project through its handle, using the setting ID of the attached
            // collection.
            CSDKException.Check(RecAPI.kRecSaveDCProject(this.sid, this.hProject), true);
        }

        [SEC.SecuritySafeCritical]
        public void Export(string exportFile)
        {
            // Writes the project to the given export path, using the same setting ID and handle as
            // Save.
            CSDKException.Check(RecAPI.kRecExportDCProject(this.sid, this.hProject, exportFile), true);
        }

        [SEC.SecuritySafeCritical]
        public bool IsChanged()
        {
            bool retVal = false;
            // The engine sets retVal by ref; false is only the starting value.
            CSDKException.Check(RecAPI.kRecIsDCProjectChanged(this.hProject, ref retVal), true);
            return retVal;
        }

        [SEC.SecuritySafeCritical]
        public bool IsTrained()
        {
            bool retVal = false;
            // CalculateBestConfidence checks this before asking the engine for a confidence level.
            CSDKException.Check(RecAPI.kRecIsDCProjectTrained(this.hProject, ref retVal), true);
            return retVal;
        }

        public int TrainingConfidence {[SEC.SecuritySafeCritical]get; [SEC.SecuritySafeCritical]private set; }

        [SEC.SecuritySafeCritical]
        public void Train()
        {
            var res = RecAPI.kRecTrainDCProject(this.sid, this.hProject);
            CSDKException.Check(res, true);
            CSDKException.Check(res, true);
        }


        [SEC.SecuritySafeCritical]
        public int CalculateBestConfidence(double wMisClassified, double wFalseNegative, double wFalsePositive)
        {
            int confidenceLevel = -1;

            if (!this.IsTrained())
                throw new InvalidOperationException("Project is not trained.");

            CSDKException.Check(RecAPI.kRecCalculateBestDCConfidence(settings.settingID, this.hProject, wMisClassified, wFalseNegative, wFalsePositive, ref confidenceLevel), true);
            return confidenceLevel;
        }

        public int ConfidenceThreshold
        {
            [SEC.SecuritySafeCritical]
            get
            {
                int thrVal = 0;
                CSDKException.Check(RecAPI.kRecGetDCConfidenceThreshold(this.hProject, ref thrVal), true);

                return thrVal;
            }

            [SEC.SecuritySafeCritical]
            set
            {
                CSDKException.Check(RecAPI.kRecSetDCConfidenceThreshold(this.hProject, value), true);
            }

        }

        [SEC.SecuritySafeCritical]
        public string ProcessedText(string fileName, int page, DCTextProcessorPhase phase)
        {
            string txt = string.Empty;
            CSDKException.Check(RecAPI.kRecGetDCTextProcessorResult(this.hProject, fileName, page, (int)phase, ref txt), true);
            return txt;
        }

        public void SetProgCB(PROGMON_CB cb)
        {
            CSDKException.Check(RecAPI.kRecSetCBProgMon(this.sid, cb), true);
        }

        [SEC.SecuritySafeCritical]
        public List<DCMatch> ClassifyPage(Page page,out DCClass bestClass, out uint confidence, out bool isConfident)
        {
            CLASSIFY_INFO[] matches;
            IntPtr clsHandle = IntPtr.Zero;
            // Locking on the Page serializes classification calls that share the same Page object
            // across threads.
            lock (page)
            {
                CSDKException.Check(RecAPI.kRecClassifyPage(this.sid, this.hProject, page.Handle, out clsHandle, out confidence, out matches, out isConfident), true);
            }

            if (clsHandle == IntPtr.Zero)
                bestClass = null;
            else
                bestClass = new DCClass(clsHandle);

            var list = new List<DCMatch>();
            foreach (var i in matches)
            {
                var match = new DCMatch()
                {
                    Class = new DCClass(i.classhandle),
                    Confidence = i.confidency
                };
                list.Add(match);
            }
            return list;
        }

        public DOCCLASSIFIER Classifiers
        {
            [SEC.SecuritySafeCritical]
            get
            {
                int clsMask;
                CSDKException.Check(RecAPI.kRecGetDCClassifier(this.hProject, out clsMask), true);
                return (DOCCLASSIFIER)(clsMask);
            }

            [SEC.SecuritySafeCritical]
            set
            {
                CSDKException.Check(RecAPI.kRecSetDCClassifier(this.hProject, (int)value), true);
            }
        }

        public bool IsCaching
        {
            [SEC.SecuritySafeCritical]
            get
            {
                return isCaching;
            }

            [SEC.SecuritySafeCritical]
            set
            {
                if (this.isCaching != value)
                {
                    RecAPI.kRecSetDCCacheMode(this.hProject, value ? 1 : 0);
                    this.isCaching = value;
                }

            }
        }
        private bool isCaching;

        [SEC.SecuritySafeCritical]
        public List<DCMatch> ClassifyText(string pText, out DCClass bestClass, out uint confidence, out bool isClassified)
        {
            CLASSIFY_INFO[] matches = null;
            IntPtr clshandle = IntPtr.Zero;
            confidence = 0;
            isClassified = false;
            CSDKException.Check(RecAPI.kRecClassifyText(this.sid, hProject, pText, ref clshandle, ref confidence, ref matches, ref isClassified), true); 

            if (clshandle == IntPtr.Zero)
                bestClass = null;
            else
                bestClass = new DCClass(clshandle);

            var list = new List<DCMatch>();
            foreach (var i in matches)
            {
                var match = new DCMatch()
                {
                    Class = new DCClass(i.classhandle),
                    Confidence = i.confidency
                };
                list.Add(match);
            }
            return list;

        }

        [SEC.SecuritySafeCritical]
        public List<DCMatch> ClassifyDocument(string fileName, int nPage, out DCClass bestClass, out uint confidence, out bool isConfident)
        {
            CLASSIFY_INFO[] matches = null;
            IntPtr clshandle = IntPtr.Zero;
            confidence = 0;
            isConfident = false;
            CSDKException.Check(RecAPI.kRecClassifyDocument(this.sid, hProject, fileName, nPage, ref clshandle, ref confidence, ref matches, ref isConfident), true);

            if (clshandle == IntPtr.Zero)
                bestClass = null;
            else
                bestClass = new DCClass(clshandle);

            var list = new List<DCMatch>();
            foreach (var i in matches)
            {
                var match = new DCMatch()
                {
                    Class = new DCClass(i.classhandle),
                    Confidence = i.confidency
                };
                list.Add(match);
            }
            return list;
        }

        [SEC.SecuritySafeCritical]
        public string GetLogForTestDoc(string fileName, int page)
        {
            string xml = string.Empty;
            CSDKException.Check(RecAPI.kRecGetDCLogFileName(this.hProject, fileName, page, ref xml), true);
            return xml;
        }

        public SettingCollection Settings
        {
            [SEC.SecuritySafeCritical]
            get
            {
                return settings;    
            }

            [SEC.SecuritySafeCritical]
            set
            {
                this.settings = value == null ? new SettingCollection() : value;
            }
        }
        #endregion

        #region  Typicals
        [SEC.SecuritySafeCritical]
        public List<DCMetaWord> GetMetaWords(LANGUAGES lang)
        {
            string xml = string.Empty;
            CSDKException.Check(RecAPI.kRecGetDCMetaWords(this.hProject, lang, ref xml), true);

            try
            {
                // XElement.Parse needs a single root, so root-less or empty XML lands in the
                // catch.
                var xeMetaWord = GetWordXElement(xml);
                var list = new List<DCMetaWord>();
                foreach (var x in xeMetaWord.Nodes())
                    list.Add(new DCMetaWord()
                    {
                        Value = ((XElement)x).Attribute("value").Value,
                        Pattern = ((XElement)x).Attribute("pattern").Value
                    });
                return list;
            }
            catch { return new List<DCMetaWord>(); }
        }

        [SEC.SecuritySafeCritical]
        public void ClearMetaWords(LANGUAGES lang)
        {
            // Clears the meta words stored for the given language.
            CSDKException.Check(RecAPI.kRecClearDCMetaWords(this.hProject, lang), true);
        }

        [SEC.SecuritySafeCritical]
        public void SetMetaWords(LANGUAGES lang, List<DCMetaWord> list)
        {
            var xml = GetInnerXml(new XElement("MetaWords", from i in list select new XElement("MetaWord", new XAttribute("value", i.Value), new XAttribute("pattern", i.Pattern))));
            CSDKException.Check(RecAPI.kRecSetDCMetaWords(this.hProject, lang, xml), true);
        }

        [SEC.SecuritySafeCritical]
        public List<DCStopWord> GetStopWords(LANGUAGES lang)
        {
            string xml = string.Empty;
            CSDKException.Check(RecAPI.kRecGetDCStopWords(this.hProject, lang, ref xml), true);

            try
            {
                var xeStopWord = GetWordXElement(xml);
                var list = new List<DCStopWord>();
                foreach (var x in xeStopWord.Nodes())
                    list.Add(new DCStopWord()
                    {
                        Word = ((XElement)x).Attribute("value").Value,
                    });
                return list;
            }
            catch { return new List<DCStopWord>(); }
        }

        [SEC.SecuritySafeCritical]
        public void ClearStopWords(LANGUAGES lang)
        {
            // Clears the stop words stored for the given language.
            CSDKException.Check(RecAPI.kRecClearDCStopWords(this.hProject, lang), true);
        }

        [SEC.SecuritySafeCritical]
        public void SetStopWords(LANGUAGES lang, List<DCStopWord> list)
        {
            var xml = GetInnerXml(new XElement("StopWords", from i in list select new XElement("StopWord", new XAttribute("value", i.Word))));
            CSDKException.Check(RecAPI.kRecSetDCStopWords(this.hProject, lang, xml), true);
        }
        #endregion

        #region Classes
        internal static XElement GetWordXElement(string xml)
        {
            return XElement.Parse(xml);
        }

        internal static string GetInnerXml(XElement xElement)
        {
            var rd = xElement.CreateReader();
            rd.MoveToContent();
            return rd.ReadInnerXml();
        }


        public List<DCClass> Classes
        {
            [SEC.SecuritySafeCritical]
            get
            {
                var list = new List<DCClass>();
                IntPtr hClass = IntPtr.Zero;
                CSDKException.Check(RecAPI.kRecGetFirstDCClass(this.hProject, ref hClass), true);
                while (hClass != IntPtr.Zero)
                {
                    list.Add(new DCClass(hClass));
                    CSDKException.Check(RecAPI.kRecGetNextDCClass(hClass, ref hClass), true);
                }
                return list;
            }
        }

        public DCClass AlienClass
        {
            [SEC.SecuritySafeCritical]
            get
            {
                IntPtr hClass = IntPtr.Zero;
                CSDKException.Check(RecAPI.kRecGetDCAlienClassHandle(this.hProject, ref hClass), true);
                return new DCClass(hClass);
            }
        }

        [SEC.SecuritySafeCritical]
        public DCClass AddClass(string className)
        {
            IntPtr hClass = IntPtr.Zero;
            CSDKException.Check(RecAPI.kRecAddDCClass(this.hProject, className, ref hClass), true);
            return new DCClass(hClass);
        }

        [SEC.SecuritySafeCritical]
        public void DeleteClass(DCClass dcClass)
        {
            CSDKException.Check(RecAPI.kRecDeleteDCClass(dcClass.hClass), true);
        }

        [SEC.SecuritySafeCritical]
        public DCDocument AddDocument(DCClass toClass, string fileName, int page)
        {
            IntPtr hDoc = IntPtr.Zero;
            CSDKException.Check(RecAPI.kRecAddDCDocument(this.sid, toClass.hClass, fileName, page, ref hDoc), true);
            return new DCDocument(hDoc);
        }

        [SEC.SecuritySafeCritical]
        public void MoveDocument(DCDocument document, DCClass toClass)
        {
            CSDKException.Check(RecAPI.kRecMoveDCDocument(document.hDocument, toClass.hClass), true);
        }

        [SEC.SecuritySafeCritical]
        public Page CreatePage(DCDocument document)
        {
            IntPtr hImg = IntPtr.Zero;
            var res = RecAPI.kRecLoadDCImg(this.sid, document.hDocument, ref hImg);
            CSDKException.Check(res, true);
            var page = Page.CreatePage(hImg, settings);
            CSDKException.Check(res, true);
            return page;
        }

        public string Warnings
        {
            [SEC.SecuritySafeCritical]
            get
            {
                string warnings = string.Empty;
                CSDKException.Check(RecAPI.kRecGetDCProjectWarnings(this.hProject, ref warnings), true);
                return warnings;
            }
        }
        #endregion

        #region IDisposable Members

        [SEC.SecuritySafeCritical]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SEC.SecuritySafeCritical]
        protected virtual void Dispose(bool disposing)
        {
            if (this.hProject != IntPtr.Zero)
                RecAPI.kRecCloseDCProject(this.hProject);
            this.hProject = IntPtr.Zero;
        }

        [SEC.SecuritySafeCritical]
        ~DCProject()
        {
            this.Dispose(false);
        }
        #endregion

    }
}
