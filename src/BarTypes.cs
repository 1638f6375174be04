/*
 * Wraps the engine's barcode-type settings for one SettingCollection: instance members pass that
 * collection's settingID to native calls that read or write which barcode types are enabled. The
 * native side uses a 41-slot BAR_ENA table where the slot at a BAR_TYPE's integer value is TRUE
 * when that type is on, while callers see BAR_TYPE arrays. The two Convert overloads translate
 * between these forms on every call. GetName and GetBarInfo are static and do not use Settings.
 */
using System;
using Normenex.OmniPage.CSDK.ArgTypes;
using System.Security;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
namespace Normenex.OmniPage.CSDK.Objects
{
	/// <summary>
	/// Types of bar (BAR_TYPE):
	/// UPC Variant A and UPC Variant E. 
	/// UPC versions B, C, and D are used internally, but are 
	/// not available to the user.
	/// The UPC Variant A barcode (unit product code) is a popular barcode used
	/// in the retail industry. It encodes a 12 digit unit product number. The first digit
	/// identifies the linear code version/type, eg. Type “0” for a normal type EAN barcode
	/// (standard), “2” for a weighted percentage included barcode variant and “3” for a
	/// pharmaceutical barcode variant. The last sum number is a modulus 10 check sum.
	/// Each digit is represented by 7 modules in black/white.
	/// UPC Variant E encodes only the most essential digits of a UPC Variant A barcode.
	/// It assumes that the missing digits are zero, and the check digit is algorithmically
	/// determined by repetition of the 6 data digits.
	/// See Also
	/// EAN 8 and EAN 13, UPC 8 and UPC 9, NW7, Code 128, 93, 39, Interleaved 2 of 5, and Matrix.
	/// </summary>
	public class BarTypes
	{
		// \details Creates a BarTypes instance and associates it with a setting collection.
		// \param settings The Setting collection to associate with the BarTypes instance.
		[SecuritySafeCritical]
		public BarTypes(SettingCollection settings = null)
		{
			// Assigning through the property turns a null argument into a new SettingCollection,
			// so every later Settings.settingID read has an object behind it.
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

		// \details Convert to a list of BAR_TYPE
		// \param barena The array of BAR_ENA to convert.
		// \return A BAR_TYPE array.
		[SecuritySafeCritical]
		static internal BAR_TYPE[] Convert(BAR_ENA[] barena)
		{
			List<BAR_TYPE> bartypes = new List<BAR_TYPE>();
			// Only slots 0 to 40 are read, so barena needs at least 41 entries. Types come out in
			// ascending integer order, so a table with slots 2 and 9 TRUE yields { (BAR_TYPE)2,
			// (BAR_TYPE)9 }.
			for (int i = 0; i < 41; ++i)
				if (barena[i] == BAR_ENA.TRUE)
					bartypes.Add((BAR_TYPE)i);
			return bartypes.ToArray();
		}

		// \details Convert to an array of BAR_ENA
		// \param bartypes The list of BAR_TYPE to convert.
		// \return A BAR_ENA array.
		[SecuritySafeCritical]
		static internal BAR_ENA[] Convert(BAR_TYPE[] bartypes)
		{
			// Slots for types not listed keep the enum's default value. Listing a type twice just
			// sets its slot again, and each type's integer value must be below 41 to index the
			// table. For example, { (BAR_TYPE)9, (BAR_TYPE)2 } sets slots 2 and 9.
			BAR_ENA[] barena = new BAR_ENA[41];
			foreach (BAR_TYPE type in bartypes)
				barena[(int)type] = BAR_ENA.TRUE;
			return barena;
		}

		#region public members
		// \details gets all automatically supported bar settings for current OCR engine.
		public BAR_TYPE[] Auto
		{
			[SecuritySafeCritical]
			get
			{
				BAR_ENA[] value = null;
				// The native call fills the table for the bound settingID, and Check sees the
				// status before Convert reads the table.
				CSDKException.Check(CAPI.RecAPI.kRecGetAutoBarTypes(Settings.settingID, out value));
				return Convert(value);
			}
		}

		// \details gets or sets list of barcode to be recognized
		public BAR_TYPE[] Current
		{
			[SecuritySafeCritical]
			get
			{
				BAR_ENA[] value = null;
				// Unlike Auto, this reads the table of types currently enabled for the bound
				// settingID.
				CSDKException.Check(CAPI.RecAPI.kRecGetBarTypes(Settings.settingID, out value));
				return Convert(value);
			}
			[SecuritySafeCritical]
			set
			{
				// A full table is sent, with absent types left at the default value, so pass the
				// complete desired list rather than only additions.
				CSDKException.Check(CAPI.RecAPI.kRecSetBarTypes(Settings.settingID, Convert(value)));
			}
		}

		// \details Retrieves the title of barcode columns in DOCUMENT::KEYVALUE.
		// \param type Barcode type
		// \return Receives the title of barcode columns in DOCUMENT::KEYVALUE.
		[SecuritySafeCritical]
		static public string GetName(BAR_TYPE type)
		{
			string name = null;
			CSDKException.Check(CAPI.RecAPI.kRecGetBarTypeName(type, out name));
			return name;
		}

		// \details Retrieves information about barcode according to type and options.
		// \param type Barcode type.
		// \return The information about the barcode according to requested attributes.
		// \par Remarks
		// For best results, pass RECOPTION returned by kRecGetOption for barOptions.
		[SecuritySafeCritical]
		static public BAR_INFO GetBarInfo(BAR_TYPE type)
		{
			BAR_INFO info = new BAR_INFO();
			CSDKException.Check(CAPI.RecAPI.kRecGetBarInfo(type, out info));
			return info;
		}

		// \details Checks compatibility between barcode , preventing incorrect searches within OCR.
		// \param check The barcode types to check.
		// \return TRUE if all barcode types are compatible.
		/// \b see CheckCompatiblity(BAR_TYPE[], out BAR_TYPE[], BAR_TYPE[]).
		[SecuritySafeCritical]
		public bool CheckCompatibility(BAR_TYPE[] check)
		{
			// Passing null for the output table and the previous list asks only for the overall
			// status. True is returned only when that status is RECERR.OK.
			RECERR res = CAPI.RecAPI.kRecCheckBarTypes(Settings.settingID, Convert(check), null, null);
			CSDKException.Check(res, false);
			return res == RECERR.OK;
		}

		// \details Checks compatibility between barcode, preventing incorrect searches within OCR.
		// \param check The barcode types to check.
		// \param[out] result Result of the compatiblity check, true if all the barcode type options can be used together.
		// \param[in] previous Optionnal diff list.
		// \return TRUE if all barcode type options can be used together.
		// \par Remarks
		// This function receives a list of barcode, an optional list of barcode, and an output
		// list of the corresponding results of the function. Each barcode type in the
		// input list is checked for compatibility the other barcode in the input list.
		// If all the barcode types can be used together it returns TRUE, otherwise it returns FALSE.
		// See also: kRecGetBarTypes
		[SecuritySafeCritical]
		public bool CheckCompatibility(BAR_TYPE[] check, out BAR_TYPE[] result, BAR_TYPE[] previous = null)
		{
			// The output table is preallocated with 41 slots for the native call to mark. previous
			// is converted only when supplied, and null is passed otherwise.
			BAR_ENA[] enaout = new BAR_ENA[41];
			RECERR res = CAPI.RecAPI.kRecCheckBarTypes(Settings.settingID, Convert(check), enaout, previous == null ? null : Convert(previous));
			// result is built from enaout before the status check, so on any path that returns it
			// lists the slots marked TRUE as ascending BAR_TYPE values.
			result = Convert(enaout);
			CSDKException.Check(res, false);
			return res == RECERR.OK;
		}
		#endregion
	}
}
