/*
 * Reads and sets the vertical dictionaries selected in one setting collection, and lists the ones
 * the engine offers. Current goes straight to RecAPI calls keyed by the collection's settingID,
 * and each result code is checked by CSDKException.Check. kRecGetAllVerticalDicts returns two
 * parallel arrays, names and languages, where entries at the same position belong together.
 * Dictionaries keeps only the names, and the private indexer uses both arrays to map a name to its
 * language.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Security;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;

namespace Normenex.OmniPage.CSDK.Objects {
  /// <summary>
  /// Query and select vertical (specialist) dictionaries.
  /// </summary>
  public class VerticalDictionaries : IEnumerable {
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SettingCollection settings;
    /// <summary>
    /// Create VerticalDictionaries object.
    /// </summary>
    [SecuritySafeCritical]
    public VerticalDictionaries(SettingCollection settings = null) {
      Settings = settings;
    }
    /// <summary>
    /// Assign setting collection.
    /// </summary>
    public SettingCollection Settings {
      [SecuritySafeCritical]
      get {
        return settings;
      }
      [SecuritySafeCritical]
      set {
        // null becomes a new SettingCollection, so Settings.settingID can be read without a null
        // check.
        settings = (value == null) ? new SettingCollection() : value;
      }
    }
    /// <summary>
    /// Currently selected vertical dictionaries.
    /// </summary>
    public string[] Current {
      [SecuritySafeCritical]
      get {
        string[] dictionaries = null;
        CSDKException.Check(RecAPI.kRecGetVerticalDictionaries(Settings.settingID, ref dictionaries));
        return dictionaries;
      }
      [SecuritySafeCritical]
      set {
        CSDKException.Check(RecAPI.kRecSetVerticalDictionaries(Settings.settingID, value));
      }
    }
    /// <summary>
    /// Enumerate all vertical dictionaries.
    /// </summary>
    public IEnumerator GetEnumerator() {
      // Enumerates the static list of available dictionaries, not the selection held in Current.
      return VerticalDictionaries.Dictionaries.GetEnumerator();
    }
    /// <summary>
    /// Available vertical dictionaries.
    /// </summary>
    public static string[] Dictionaries {
      [SecuritySafeCritical]
      get {
        string[] dictionaries = null;
        LANGUAGES[] languages = null;
        CSDKException.Check(RecAPI.kRecGetAllVerticalDicts(ref languages, ref dictionaries));
        return dictionaries;
      }
    }
    /// <summary>
    /// Language of a vertical dictionary.
    /// </summary>
    private LANGUAGES this[string dictionary] {
      [SecuritySafeCritical]
      get {
        string[] dictionaries = null;
        LANGUAGES[] languages = null;
        CSDKException.Check(RecAPI.kRecGetAllVerticalDicts(ref languages, ref dictionaries));
        // Finds the name's position in the names array and reads the language at the same
        // position. A name that is not present gives IndexOf -1, and reading languages[-1] throws
        // IndexOutOfRangeException.
        return languages[Array.IndexOf<string>(dictionaries, dictionary)];
      }
    }
  }
}
