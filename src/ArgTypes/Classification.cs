/*
 * Types of document classification: match decisions, n-gram weights, project types, text
 * processor phases, classifier flags and the per-class result of a classification.
 */
using System;
using System.Runtime.InteropServices;

namespace Normenex.OmniPage.CSDK.ArgTypes
{
    /// <summary>How a classification result compares with the class the document belongs to.</summary>
    public enum DCMatchDecision
    {
        DCMD_UNDEFINED = 0,
        /// <summary>The selected class is the target class (or both are the alien class).</summary>
        DCMD_CORRECT = 1,
        /// <summary>Another class than the target class was selected.</summary>
        DCMD_MISCLASSIFIED = 2,
        /// <summary>The document was rejected although it belongs to a class.</summary>
        DCMD_FALSE_NEGATIVE = 3,
        /// <summary>A class was selected for a document that belongs to none.</summary>
        DCMD_FALSE_POSITIVE = 4,
    }

    /// <summary>Weight of an n-gram (written and read as its integer value).</summary>
    public enum DCNGramWeight
    {
        DCNGW_LOW = 0,
        DCNGW_NORMAL = 1,
        DCNGW_HIGH = 2,
    }

    /// <summary>Kind of a classification project.</summary>
    public enum DCProjectType
    {
        /// <summary>Each document is given one class.</summary>
        DCPT_CLASSIFICATION = 0,
        /// <summary>A document not confidently classified stays with the predicted class.</summary>
        DCPT_SEPARATION = 1,
    }

    /// <summary>Stage of the text processor whose result is asked for.</summary>
    public enum DCTextProcessorPhase
    {
        /// <summary>The document's text as read.</summary>
        DCTP_INPUT = 0,
        /// <summary>The words that classification uses: lower case, without stop words.</summary>
        DCTP_WORDS = 1,
    }

    /// <summary>Classifiers of a project (flags).</summary>
    [Flags]
    public enum DOCCLASSIFIER
    {
        DOCCLASSIFIER_TEXT = 1,
        DOCCLASSIFIER_LAYOUT = 2,
    }

    /// <summary>One class of a classification result and its confidence (share x 1000).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CLASSIFY_INFO
    {
        public IntPtr classhandle;
        public uint confidency;
    }
}
