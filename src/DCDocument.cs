/*
 * Wraps a native document handle, given through the internal constructor, and exposes its source
 * path and page, custom attributes, hidden state and validation warnings. Each member calls a
 * RecAPI function on that handle when accessed and caches nothing, so every read goes to native
 * code again. Most calls pass their error code to CSDKException.Check, but attribute enumeration
 * stops when no further key comes back.
 */
using System;
using System.Security;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;
using System.Collections.Generic;

namespace Normenex.OmniPage.CSDK.Objects
{
	public class DCDocument
	{
		/// <summary>
		/// The internal handle to an unmanaged DC document object
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal IntPtr hDocument = IntPtr.Zero;

		/// <summary>
		/// Create a dcdocument from the input handle
		/// </summary>
		/// <param name="handle">handle to the unmanaged document</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal DCDocument(IntPtr handle) { hDocument = handle; }

		/// <summary>
		/// original file path in which the document was originally loaded
		/// </summary>
		public string OriginalPath
		{
			[SecuritySafeCritical]
			get
			{
				string path = string.Empty;
				int page = 0;
				// The path and the page come from one native call. This getter keeps only the
				// path, and Page repeats the same call and keeps only the page.
				CSDKException.Check(CAPI.RecAPI.kRecGetDCDocumentOriginalPath(hDocument, ref path, ref page), true);
				return path;
			}
		}

		/// <summary>
		/// Original page in which the document was originally loaded in. (Only applicable in certain situations)
		/// </summary>
		public int Page
		{
			[SecuritySafeCritical]
			get
			{
				string path = string.Empty;
				int page = 0;
				CSDKException.Check(CAPI.RecAPI.kRecGetDCDocumentOriginalPath(hDocument, ref path, ref page), true);
				return page;
			}
		}

		/// <summary>
		/// Collection of document attributes
		/// </summary>
		public Dictionary<string, string> Attributes
		{
			[SecuritySafeCritical]
			get
			{
				// A new dictionary is built on each read, so edits to it do not reach the native
				// document; use SetAttribute to change values.
				Dictionary<string, string> attributes = new Dictionary<string,string>();

				string key = null;
				string lastKey = null;
				string value = null;

				// Enumeration works like a cursor: a null lastKey asks for the first attribute,
				// and each later call passes the previous key. For example, null gives "a", "a"
				// gives "b", and "b" gives no key, which ends the loop.
				CAPI.RecAPI.kRecGetNextDCDocumentAttribute(hDocument, lastKey, ref key, ref value);
				while (!string.IsNullOrEmpty(key))
				{
					// Dictionary.Add throws ArgumentException if the same key is returned twice.
					attributes.Add(key, value);

					lastKey = key;
					// Clearing key first means a call that writes no key ends the loop instead of
					// adding the previous key again.
					key = null;

					CAPI.RecAPI.kRecGetNextDCDocumentAttribute(hDocument, lastKey, ref key, ref value);
				}

				return attributes;
			}
		}

		/// <summary>
		/// Sets an document property key.
		/// Only use custom or gen prefixed keys. Existing keys will be overwritten.
		/// Setting a key to null or empty will remove the key
		/// </summary>
		[SecuritySafeCritical]
		public void SetAttribute(string key, string value)
		{
			CSDKException.Check(CAPI.RecAPI.kRecSetDCDocumentAttribute(hDocument, key, value), true);
		}

		/// <summary>
		/// Gets the document property key
		/// not all document properties are available. Use this method to retreieve document properties you explicitly added.
		/// </summary>
		[SecuritySafeCritical]
		public string GetAttribute(string key)
		{
			// The value starts empty and is returned as the native call fills it once Check
			// accepts the error code.
			string value = string.Empty;
			CSDKException.Check(CAPI.RecAPI.kRecGetDCDocumentAttribute(hDocument, key, ref value), true);
			return value;
		}

		/// <summary>
		/// Sets or Gets if a dcdocument is hidden
		/// Hidden documents are visible on the server but atumatically removed from the result after publish
		/// </summary>
		public bool IsHidden
		{
			[SecuritySafeCritical]
			get
			{
				bool isUnhidden = false;
				CSDKException.Check(CAPI.RecAPI.kRecIsDCDocumentHidden(hDocument, ref isUnhidden), true);
				return isUnhidden;
			}
			[SecuritySafeCritical]
			set
			{
				RECERR ret = RECERR.kRecERR_NoErr;
				// False unhides and true hides; ret always holds the chosen call's result before
				// Check sees it.
				if (!value)
				{
					ret = CAPI.RecAPI.kRecUnhideDCDocument(hDocument);
				}
				else
				{
					ret = CAPI.RecAPI.kRecHideDCDocument(hDocument);
				}

				CSDKException.Check(ret, true);
			}
		}

		/// <summary>
		/// Gets an xml string that represents the validation warnings on the dcdocument if any.
		/// Warnings are a custom feature that can be added to certain Normenex Recognition Server product layouts. Refer to product documentation for details.
		/// </summary>
		public string Warnings
		{
			[SecuritySafeCritical]
			get
			{
				string val = string.Empty;
				// val starts empty and holds the warnings XML after the call; Check handles the
				// returned error code.
				CSDKException.Check(CAPI.RecAPI.kRecGetDCDocumentWarnings(hDocument, ref val), true);
				return val;
			}
		}


	}
}
