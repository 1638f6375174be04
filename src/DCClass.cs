/*
 * Wraps an engine document-class handle and forwards each property and method to RecAPI calls on
 * hClass. Attribute and document listings are built by asking the engine for the item after the
 * previous one until none comes back. N-grams travel as XML. GetNGrams parses the engine's string
 * into DCClassNGram objects, and SetNGrams writes them back with the same element and attribute
 * names, so a list read for one language can be edited and written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;
using System.ComponentModel;
using System.Xml.Linq;

namespace Normenex.OmniPage.CSDK.Objects
{
    /// <summary>
    /// A reference to a document class.
    /// </summary>
    public class DCClass
    {
        /// <summary>
        /// Engine handle that every member passes to RecAPI. It is set only by the internal
        /// constructor, and this class never frees it.
        /// </summary>
        internal IntPtr hClass = IntPtr.Zero;

        /// <summary>
        /// Constructs a document class from the provided internal handle.
        /// </summary>
        /// <param name="handle">An internal handle to a Document Class returned from another API function</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal DCClass(IntPtr handle)
        {
            // The handle is stored as given and the engine is not called here.
            this.hClass = handle;
        }

        #region Operator Equality Overrides
        /// <summary>
        /// Compares two Document Class objects.
        /// </summary>
        /// <param name="c1">Object 1.</param>
        /// <param name="c2">Object 2.</param>
        public static bool operator ==(DCClass c1, DCClass c2)
        {
            // Casting to object forces a reference comparison, which keeps this operator from
            // calling itself. The same instance, or two nulls, count as equal.
            if ((c1 as object) == (c2 as object))
            {
                return true;
            }
            // When exactly one side is null the result is false, and this check also keeps the
            // handle reads below from dereferencing null.
            if ((c1 as object) == null || (c2 as object) == null)
            {
                return false;
            }
            // Two different wrapper objects are equal when they hold the same engine handle value,
            // compared as 64-bit integers.
            return (Int64)c1.hClass == (Int64)c2.hClass;
        }

        /// <summary>
        /// Compares two Document Class objects.
        /// </summary>
        /// <param name="c1">Object 1.</param>
        /// <param name="c2">Object 2.</param>
        public static bool operator !=(DCClass c1, DCClass c2)
        {
            return !(c1 == c2);
        }

        /// <summary>
        /// Compares DocumentClass to an object.
        /// </summary>
        /// <param name="obj">Object to compare to this document class</param>
        /// <returns>True if the objects are equal</returns>
        public override bool Equals(object obj)
        {
            return this == (obj as DCClass);
        }

        /// <summary>
        /// Hash of the engine handle, so that equal classes hash alike
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return hClass.GetHashCode();
        }
        #endregion

        /// <summary>
        /// Name of the Document Class
        /// </summary>
        public String Name
        {
            [SecuritySafeCritical]
            get
            {
                string namebuffer;
                // The engine fills the string through the out parameter. A failing return code
                // throws from Check before any value is returned.
                CSDKException.Check(RecAPI.kRecGetDCClassName(hClass, out namebuffer));
                return namebuffer;
            }
            [SecuritySafeCritical]
            set
            {
                // The name is not cached here, so the getter reads the new name from the engine on
                // its next call.
                CSDKException.Check(RecAPI.kRecSetDCClassName(hClass, value));
            }
        }

        /// <summary>
        /// Name of the Document Class' folder.
        /// </summary>
        public String Folder
        {
            [SecuritySafeCritical]
            get
            {
                string namebuffer;
                // Read-only: the folder can be read through this wrapper but not changed.
                CSDKException.Check(RecAPI.kRecGetDCClassFolder(hClass, out namebuffer));
                return namebuffer;
            }
        }

        /// <summary>
        /// Attributes of the Document Class as a Dictionary.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            [SecuritySafeCritical]
            get
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // Enumeration works like a cursor. Passing a null previous name asks for the first
                // attribute, and each later call passes the name just read to get the one after
                // it.
                string attributename = null;
                string previousattributename = null;
                string value = null;

                RecAPI.kRecGetNextDCClassAttribute(hClass, previousattributename, ref attributename, ref value);
                // The loop ends when the engine leaves the name null or empty. attributename is
                // reset to null before each call, so a call that writes nothing ends the loop
                // instead of repeating the last name.
                while (!String.IsNullOrEmpty(attributename))
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, so this listing
                    // depends on each attribute name being returned once.
                    dictionary.Add(attributename, value);
                    previousattributename = attributename;
                    attributename = null;
                    RecAPI.kRecGetNextDCClassAttribute(hClass, previousattributename, ref attributename, ref value);
                }
                return dictionary;
            }
        }

        /// <summary>
        /// Sets an attribute for this class
        /// </summary>
        /// <param name="key">Key of the attribute</param>
        /// <param name="value">Value of the attribute</param>
        [SecuritySafeCritical]
        public void SetAttribute(String key, String value)
        {
            CSDKException.Check(RecAPI.kRecSetDCClassAttribute(hClass, key, value));
        }

        /// <summary>
        /// Retrieves an atribute for this class
        /// </summary>
        /// <param name="key">Key of the attribute</param>
        /// <returns>Value of the attribute</returns>
        [SecuritySafeCritical]
        public String GetAttribute(String key)
        {
            string retvalue = String.Empty;
            CSDKException.Check(RecAPI.kRecGetDCClassAttribute(hClass, key, ref retvalue));
            return retvalue;
        }

        /// <summary>
        /// Gets or Sets whether this class is hidden.
        /// </summary>
        public bool IsHidden
        {
            [SecuritySafeCritical]
            get
            {
                bool hidden = false;
                CSDKException.Check(RecAPI.kRecIsDCClassHidden(hClass, ref hidden));
                return hidden;
            }
            [SecuritySafeCritical]
            set
            {
                RECERR err = RECERR.REC_OK;
                // True maps to kRecHideDCClass and false to kRecUnhideDCClass. Both branches share
                // the single Check call below.
                if (!value)
                {
                    err = RecAPI.kRecUnhideDCClass(hClass);
                }
                else
                {
                    err = RecAPI.kRecHideDCClass(hClass);
                }
                CSDKException.Check(err);
            }
        }

        /// <summary>
        /// Gets all documents of this class.
        /// </summary>
        public List<DCDocument> Documents
        {
            [SecuritySafeCritical]
            get
            {
                List<DCDocument> Documents = new List<DCDocument>();

                IntPtr hdocument = IntPtr.Zero;

                // Documents form a chain. The first handle comes from the class, each next handle
                // comes from the previous document, and a zero handle ends the walk. A class with
                // no documents gives an empty list.
                RecAPI.kRecGetFirstDCDocument(hClass, ref hdocument);
                while (hdocument != IntPtr.Zero)
                {
                    // New wrappers are created on every read of this property, so two reads give
                    // distinct DCDocument objects for the same handles.
                    Documents.Add(new DCDocument(hdocument));
                    RecAPI.kRecGetNextDCDocument(hdocument, ref hdocument);
                }

                return Documents;
            }
        }

        /// <summary>
        /// Deletes a documents from this class.
        /// </summary>
        /// <param name="document">Document to be deleted.</param>
        [SecuritySafeCritical]
        public void DeleteDocument(DCDocument document)
        {
            // Only the document's own handle is passed; hClass takes no part in the call.
            CSDKException.Check(RecAPI.kRecDeleteDCDocument(document.hDocument));
        }

        /// <summary>
        /// Gets the n-grams for this class for the specified language.
        /// </summary>
        /// <param name="lang">A valid language for this document class.</param>
        /// <returns>The language's N-grams, or an empty list if they cannot be read.</returns>
        [SecuritySafeCritical]
        public List<DCClassNGram> GetNGrams(LANGUAGES lang)
        {
            string xmlgrams = string.Empty;
            // An engine error throws from Check here, before the try block, so only failures while
            // parsing are turned into an empty list.
            CSDKException.Check(RecAPI.kRecGetDCClassNGrams(hClass, lang, ref xmlgrams));
            try
            {
                XElement xelem = DCProject.GetWordXElement(xmlgrams);
                List<DCClassNGram> ngrams = new List<DCClassNGram>();
                // The foreach casts each child node to XElement, so a child that is not an element
                // throws InvalidCastException and ends in the catch.
                foreach (XElement xnode in xelem.Nodes())
                {
                    // Attributes are looked up by exact name. A missing one causes a null
                    // reference and an unparsable number causes a FormatException; either discards
                    // every n-gram parsed so far, because the catch returns a new empty list. The
                    // weight is parsed as Int32 and cast straight to DCNGramWeight, so "2" becomes
                    // (DCNGramWeight)2.
                    DCClassNGram ngram = new DCClassNGram() 
                    {
                        Words = xnode.Attribute("words").Value,
                        Value = xnode.Attribute("value").Value,
                        Weight = (DCNGramWeight)(Int32.Parse(xnode.Attribute("weight").Value)),
                        GroupId = Int32.Parse(xnode.Attribute("groupId").Value),
                        Left =  Int64.Parse(xnode.Attribute("bbox_left").Value),
		                Top =  Int64.Parse(xnode.Attribute("bbox_top").Value),
		                Right =  Int64.Parse(xnode.Attribute("bbox_right").Value),
		                Bottom =  Int64.Parse(xnode.Attribute("bbox_bottom").Value),
		                DriftCX =  Int64.Parse(xnode.Attribute("drift_cx").Value),
		                DriftCY =  Int64.Parse(xnode.Attribute("drift_cy").Value)
                    };
                    ngrams.Add(ngram);
                }
                return ngrams;
            }
            catch
            {
                return new List<DCClassNGram>();
            }
        }

        /// <summary>
        /// Deletes the specified language from n-grams for this class.
        /// </summary>
        /// <param name="lang">A valid language for this document class.</param>
        [SecuritySafeCritical]
        public void ClearNGram(LANGUAGES lang)
        {
            // Only lang is passed to kRecClearDCClassNGrams, so the clearing is limited to that
            // language.
            CSDKException.Check(RecAPI.kRecClearDCClassNGrams(hClass, lang));
        }

        /// <summary>
        /// Sets the n-grams for this class for the specified language.
        /// </summary>
        /// <param name="lang">A valid language for this document class.</param>
        /// <param name="list">The language's N-grams.</param>
        [SecuritySafeCritical]
        public void SetNGrams(LANGUAGES lang, List<DCClassNGram> list)
        {
            // Builds a ClassNgrams root with one ClassNgram child per list item, using the
            // attribute names GetNGrams reads, with Weight written as its integer value. An empty
            // list gives a root with no children. A null list throws ArgumentNullException from
            // the LINQ Select.
            string xml = DCProject.GetInnerXml(new XElement("ClassNgrams", from i in list
                                       select new XElement("ClassNgram",
                                           new XAttribute("value", i.Value),
                                           new XAttribute("words", i.Words),
                                           new XAttribute("weight", (int)i.Weight),
                                           new XAttribute("groupId", i.GroupId),
                                           new XAttribute("bbox_left", i.Left),
                                           new XAttribute("bbox_top", i.Top),
                                           new XAttribute("bbox_right", i.Right),
                                           new XAttribute("bbox_bottom", i.Bottom),
                                           new XAttribute("drift_cx", i.DriftCX),
                                           new XAttribute("drift_cy", i.DriftCY))));
                                              
            // The engine receives for lang the string produced by DCProject.GetInnerXml, replacing
            // nothing else on the class through this call.
            CSDKException.Check(RecAPI.kRecSetDCClassNGrams(hClass, lang, xml));
        }

        /// <summary>
        /// Get any warnings for this document class.
        /// </summary>
        public string Warnings
        {
            [SecuritySafeCritical]
            get
            {
                string warns = string.Empty;
                // The engine returns all warnings as one string through the ref parameter.
                CSDKException.Check(RecAPI.kRecGetDCClassWarnings(hClass, ref warns));
                return warns;
            }
        }
    }
}
