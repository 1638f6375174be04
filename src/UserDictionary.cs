/*
 * Wraps a native user-dictionary session tied to one private setting collection, whose settingID
 * every native call passes along. The constructor points that setting at a dictionary file and
 * opens it for maintenance. Properties and methods then query or edit the open dictionary through
 * that ID. Dispose, or the finalizer, closes the session and frees the settings, after which no
 * other member can be used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Security;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;

namespace Normenex.OmniPage.CSDK.Objects
{
	/// <summary>Represents a user dictionary.</summary>
	public class UserDictionary : IDisposable, System.Collections.IEnumerable
	{
		#region Variables

		/// <summary>
		/// Holds the setting whose settingID identifies the open dictionary to the engine; it is
		/// null once the object has been disposed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SettingCollection settings;

		#endregion

		/// <summary>Initializes a new instance of the <see cref="UserDictionary"/> class.</summary>
		/// <param name="userdictionary">The user dictionary.</param>
		[SecuritySafeCritical]
		public UserDictionary( string userdictionary )
		{
			// If either native step fails, Dispose runs before the rethrow so the half-built
			// setting is released. Its null check also copes with a failure before settings was
			// assigned.
			try
			{
				settings = new SettingCollection( new SettingCollection() );

				// The dictionary must be attached to the setting before maintenance is opened on
				// it, so these two calls stay in this order.
				CSDKException.Check( RecAPI.kRecSetUserDictionary( settings.settingID, userdictionary ), true );
				CSDKException.Check( RecAPI.kRecOpenMaintenanceUD( settings.settingID ), true );
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		/// <summary>Releases the resources used by this <see cref="UserDictionary"/>.</summary>
		public void Dispose()
		{
			Dispose( true );
		}
		/// <summary>Releases unmanaged and - optionally - managed resources</summary>
		[SecuritySafeCritical]
		protected virtual void Dispose( bool disposing )
		{
			// Clearing settings afterwards makes a second Dispose, or a later finalizer run, do
			// nothing.
			if( settings != null )
			{
				// Close the user dictionary
				RecAPI.kRecCloseMaintenanceUD( settings.settingID );

				// Free the setting collection
				settings.Dispose();
				settings = null;
			}
			// Only an explicit Dispose call skips finalization; the finalizer path passes false.
			if( disposing )
				GC.SuppressFinalize( this );
		}
		/// <summary> 
		/// Releases unmanaged resources and performs other cleanup operations before the <see cref="UserDictionary"/> instance is reclaimed by garbage collection. 
		/// </summary>
		~UserDictionary()
		{
			Dispose( false );
		}
		/// <summary>Gets a value indicating whether the User Dictionary has been modified since last being saved.</summary>
		/// <value><c>true</c> if the User Dictionary has been changed; otherwise, <c>false</c>.</value>
		public bool Changed
		{
			[SecuritySafeCritical]
			get
			{
				// Keeps a defined default in case the native call leaves the reference untouched.
				bool status = false;
				CSDKException.Check( RecAPI.kRecGetUDState( settings.settingID, ref status), true );
				return status;
			}
		}
		/// <summary>Saves this <see cref="UserDictionary"/>.</summary>
		/// <param name="userdictionary">Path to where to save the user dictionary.</param>
		/// <param name="style">Style of user dictionary to save.</param>
		[SecuritySafeCritical]
		public void Save( string userdictionary, UDSAVESTYLE style )
		{
			CSDKException.Check( RecAPI.kRecSaveUD( settings.settingID, userdictionary, style ), true );
		}
		/// <summary>Imports the specified <see cref="UserDictionary"/>.</summary>
		/// <param name="userdictionary">Path to where to load the user dictionary from.</param>
		[SecuritySafeCritical]
		public void Import( string userdictionary )
		{
			CSDKException.Check( RecAPI.kRecAddListUD( settings.settingID, userdictionary, null, false ), true );
		}
		/// <summary>Gets the count of items in the <see cref="UserDictionary"/>.</summary>
		public int Count
		{
			[SecuritySafeCritical]
			get
			{
				UIntPtr count = UIntPtr.Zero;
				CSDKException.Check( RecAPI.kRecGetItemCount( settings.settingID, ref count ), true );
				// Narrows the native size value first to uint and then to int.
				return ( int )( uint )count;
			}
		}
		/// <summary>
		/// Builds a new list on every read, so enumeration sees a snapshot and later Add or Delete
		/// calls do not alter it.
		/// </summary>
		internal List<UserDictionaryItem> Items
		{
			[SecuritySafeCritical]
			get
			{
				List<UserDictionaryItem> list = new List<UserDictionaryItem>();

				string[] strings = null;
				UInt32[] ints = null;
				CSDKException.Check( RecAPI.kRecGetAllItemsUD( settings.settingID, out strings, out ints ), true );
				// Pairs words with attributes by index and stops at the shorter array; for
				// example, 3 strings and 2 attributes yield 2 items.
				for( int i = 0; i < strings.Length && i < ints.Length; i++ )
					list.Add( new UserDictionaryItem( strings[ i ], ints[ i ] ) );

				return list;
			}
		}
		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator GetEnumerator()
		{
			// Each call reloads all entries from the engine.
			return Items.GetEnumerator();
		}
		/// <summary>Adds the specified <see cref="UserDictionaryItem"/>.</summary>
		/// <param name="item">The item to add.</param>
		/// <param name="itemattrib">The <see cref="UserDictionaryItem"/> attributes to attach to the item.</param>
		[SecuritySafeCritical]
		public void Add( string item, UInt32 itemattrib )
		{
			CSDKException.Check( RecAPI.kRecAddItemUD( settings.settingID, item, itemattrib ), true );
		}
		/// <summary>Deletes the specified <see cref="UserDictionaryItem"/>.</summary>
		/// <param name="item">The item to delete.</param>
		/// <param name="itemattrib">The <see cref="UserDictionaryItem"/> attributes of the item to delete.</param>
		[SecuritySafeCritical]
		public void Delete( string item, UInt32 itemattrib )
		{
			// The attribute value is passed along with the word, so the entry is identified by
			// both.
			CSDKException.Check( RecAPI.kRecDeleteItemUD( settings.settingID, item, itemattrib ), true );
		}
	}
}
