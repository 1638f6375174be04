/*
 * Reads and writes the spell-checking settings of one setting collection: the current spell
 * language and the spell mode go straight to RecAPI calls keyed by the collection's settingID, and
 * each result code is passed to CSDKException.Check before a value is returned. Nothing is cached,
 * so every read queries the engine again. Enumerating the object yields the static list of allowed
 * languages rather than the current language, so the same list comes back whichever collection is
 * assigned.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Security;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.CAPI;

namespace Normenex.OmniPage.CSDK.Objects {
  /// <summary>
  /// Query spell driver languages. You can query the currently set languages and set new languages.
  /// Spell languages can be switched during a recognition session.
  /// 
  /// You may switch different languages for a word or a sequence of words. 
  /// To hint the spell driver of a language switch the special language codes L_SPELLSWITCHNEXT or L_SPELLSWITCHPREV can be used. 
  /// After setting these languages the next accessible language will be used.
  /// </summary>
  public class SpellLanguages : IEnumerable {
    /// <summary>
    /// Backing field for Settings. The setter replaces null with a new SettingCollection, and the
    /// constructor goes through that setter, so an object made with the default argument gets its
    /// own new collection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SettingCollection settings;
    /// <summary>
    /// Create SpellLanguages object.
    /// </summary>
    [SecuritySafeCritical]
    public SpellLanguages(SettingCollection settings = null) {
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
        settings = (value == null) ? new SettingCollection() : value;
      }
    }
    /// <summary>
    /// Current spell driver language.
    /// </summary>
    public LANGUAGES Current {
      [SecuritySafeCritical]
      get {
        // Seeded with -1, which is not a named language, before being passed by ref for the engine
        // to fill.
        LANGUAGES lang = (LANGUAGES)(-1);
        CSDKException.Check(RecAPI.kRecGetSpellLanguage(Settings.settingID, ref lang));
        return lang;
      }
      [SecuritySafeCritical]
      set {
        CSDKException.Check(RecAPI.kRecSetSpellLanguage(Settings.settingID, value));
      }
    }
    /// <summary>
    /// Enumerate all spell languages.
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetEnumerator() {
      // Calls the static Languages getter, so each enumeration makes a new engine query and
      // ignores this object's Settings.
      return SpellLanguages.Languages.GetEnumerator();
    }
    /// <summary>
    /// Allowed spell languages.
    /// </summary>
    public static LANGUAGES[] Languages {
      [SecuritySafeCritical]
      get {
        LANGUAGES[] languages = null;
        CSDKException.Check(RecAPI.kRecGetAllSpellLanguages(ref languages));
        return languages;
      }
    }
    /// <summary>
    /// Query spell mode.
    /// </summary>
    public bool Spell {
      [SecuritySafeCritical]
      get {
        bool flag = false;
        CSDKException.Check(RecAPI.kRecGetSpell(this.Settings.settingID, ref flag));
        return flag;
      }
      [SecuritySafeCritical]
      set {
        CSDKException.Check(RecAPI.kRecSetSpell(this.Settings.settingID, value));
      }
    }
  }
}
