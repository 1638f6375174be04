/*
 * The recognition languages view of one SettingCollection, and the conversion of the engine's
 * 127-slot LANG_ENA table into the LANGUAGES values whose slots are TRUE.
 */
using System.Collections.Generic;
using System.Security;
using Normenex.OmniPage.CSDK.ArgTypes;

namespace Normenex.OmniPage.CSDK.Objects
{
	/// <summary>Recognition languages of a setting collection.</summary>
	public class Languages
	{
		/// <summary>Creates a Languages view bound to a setting collection.</summary>
		[SecuritySafeCritical]
		public Languages(SettingCollection settings = null)
		{
			Settings = settings;
		}

		internal SettingCollection settings;
		/// <summary>The setting collection this view reads and writes.</summary>
		public SettingCollection Settings
		{
			[SecuritySafeCritical]
			get { return settings; }
			[SecuritySafeCritical]
			set { settings = value == null ? new SettingCollection() : value; }
		}

		// \details Converts an enable table to the languages whose slots are TRUE, in ascending order.
		static internal LANGUAGES[] Convert(LANG_ENA[] langena)
		{
			List<LANGUAGES> languages = new List<LANGUAGES>();
			for (int i = 0; i < langena.Length; ++i)
				if (langena[i] == LANG_ENA.TRUE)
					languages.Add((LANGUAGES)i);
			return languages.ToArray();
		}
	}
}
