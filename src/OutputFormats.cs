/*
 * The output formats view of one SettingCollection.
 */
using System.Security;

namespace Normenex.OmniPage.CSDK.Objects
{
	/// <summary>Output formats of a setting collection.</summary>
	public class OutputFormats
	{
		/// <summary>Creates an OutputFormats view bound to a setting collection.</summary>
		[SecuritySafeCritical]
		public OutputFormats(SettingCollection settings = null)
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
	}
}
