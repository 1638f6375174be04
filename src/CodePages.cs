/*
 * Wraps the engine's output code-page settings for one SettingCollection. Instance members pass
 * its settingID to native calls that get or set the output code page by name, report the
 * characters it lacks, and convert single characters between code-page bytes and Unicode.
 * GetCodePageInfo and CodePageNames are static and use no settings. Enumerating an instance walks
 * the supported code-page names. Every native status is passed to CSDKException.Check.
 */
using System;
using System.Collections;
using System.Security;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.Objects
{
	/// <summary>
	/// Localization-dependent character encodings (ANSI, OEM, EBCDIC, etc.)
	/// </summary>
	/// Introduced by the Recognition mdule. It encapsulate a code page table indicating standard correspondences between numeric 
	/// codes (bytes) and displayable characters (glyph). The CodePage object that OCREngine creates specifically specifies the type of code page and sorting method 
	/// that apply to this session of OCREngine.
	public class CodePages : IEnumerable
	{
		// \details Creates a CodePages instance and associates it with a setting collection.
		// \param settings The Setting collection to associate with the CodePages instance.
		[SecuritySafeCritical]
		public CodePages(SettingCollection settings = null)
		{
			// Going through the property replaces a null argument with a new SettingCollection, so
			// members that read Settings.settingID always find an object.
			Settings = settings;
		}

		// \details Gets or Sets the setting ID of the Settings object as a handle to determine 
		// the setting class to use in the call. The Setting ID values are:
		// • RIDL_ACTIVE: gets or sets the active settings.
		// • RIDL_RECO: gets or sets the current reco settings.
		// • RIDL_RETRY: gets or sets the retry reco settings.
		// • RIDL_CORRECT: gets or sets the current correction settings.
		// • RIDL_LEARN: The learning settings.
		[EditorBrowsable(EditorBrowsableState.Never), DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SettingCollection settings;
		public SettingCollection Settings
		{
			[SecuritySafeCritical]
			get { return settings; }
			[SecuritySafeCritical]
			set { settings = value == null ? new SettingCollection() : value; }
		}

		#region public members
		
		// \details Gets or sets the current code page to use for output for the active OCR Settings. 
		public string Current
		{
			[SecuritySafeCritical]
			get
			{
				string name = null;
				CSDKException.Check(CAPI.RecAPI.kRecGetCodePage(Settings.settingID, out name));
				return name;
			}
			[SecuritySafeCritical]
			set
			{
				// value is a code page name, for example one taken from CodePageNames, and the
				// engine's status for it goes to Check.
				CSDKException.Check(CAPI.RecAPI.kRecSetCodePage(Settings.settingID, value));
			}
		}

		// \details Retrieves information about the given code page.
		// \param[in] codepagename NULL-terminated string that specifies the name of the code page to retrieve.
		// \param[out] description NULL-terminated string that contains the user-rendering representation of the code page name.
		// \param[out] type The specified code page's character encoding (RCP_UNICODE or RCP_SBCS).
		[SecuritySafeCritical]
		static public void GetCodePageInfo(string codepagename, out string description, out OUTCODEPAGETYPE type)
		{
			CSDKException.Check(CAPI.RecAPI.kRecGetCodePageInfo(codepagename, out description, out type));
		}

		// \details Checks all characters in the output text for availability in the code page.
		// \param[out] missingchars Receives all characters in the output text for availability in the code page.
		// \par Remarks
		// Returns the missing characters in the output text.
		// A missing character may cause the OCR to return an incorrect (but harmless) substitution for the missing
		// character (ASCII 26). For more information about character substitution by the OCR, see kRecGetText.
		[SecuritySafeCritical]
		public void CheckCodePage(out string missingchars)
		{
			// The builder starts empty and the native call fills it with the characters the
			// current code page cannot represent. If none are added, missingchars is an empty
			// string.
			StringBuilder msbuilder = new StringBuilder();
			CSDKException.Check(CAPI.RecAPI.kRecCheckCodePage(Settings.settingID, msbuilder));
			missingchars = msbuilder.ToString();
		}

		// \details Interface-required iterator that provides typed access to elements in the collection.
		public IEnumerator GetEnumerator()
		{
			// Each enumeration fetches the list again through the static CodePageNames, so it
			// yields every supported name rather than the current one and ignores Settings.
			return CodePageNames.GetEnumerator();
		}
		

		// \details Gets all supported code pages.
		static public string[] CodePageNames
		{
			[SecuritySafeCritical]
			get
			{
				string[] codepagenames = null;
				CSDKException.Check(CAPI.RecAPI.kRecGetAllCodePages(out codepagenames));
				return codepagenames;
			}
		}
		
		// \details Converts a byte string into its equivalent Unicode character.
		// \param[in] chars Specifies an array of byte code points, UTF8 ordered, chars[0] is LBS, chars[len-1] is HEM/MSB.
		// \param[in,out] bufflen bufflen On output = number of bytes consumed by conversion.
		// \param[out] unicode Unicode buffer receiving the Unicode character.
		[SecuritySafeCritical]
		public void ConvertCodePageToUnicode(byte[] chars, ref UIntPtr bufflen, out char unicode)
		{
			// bufflen is passed by reference so the call can report how many bytes of chars it
			// consumed. A caller stepping through a byte string advances by that count: if it
			// reports 2, the next character starts at chars[2].
			CSDKException.Check(CAPI.RecAPI.kRecConvertCodePage2Unicode(Settings.settingID, chars, ref bufflen, out unicode));
		}

		// \details Converts a Unicode character into its equivalent byte string.
		// \param unicode The Unicode character to convert to a byte string.
		// \param[out] chars The output buffer, preallocated to at least 4 bytes.
		// \par Remarks
		// The Unicode character is output as a UTF8-encoded byte string in the output buffer. ASCII characters are output as a single 7-bit character.
		[SecuritySafeCritical]
		public void ConvertUnicodeToCodePage(char unicode, out byte[] chars)
		{
			// chars is an out parameter, so any array the caller held in that variable is replaced
			// by the one the call returns.
			CSDKException.Check(CAPI.RecAPI.kRecConvertUnicode2CodePage(Settings.settingID, unicode, out chars));
		}
		#endregion
	}
}
