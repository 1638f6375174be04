/*
 * Holds one user dictionary entry as a word or pattern plus a numeric attribute value. The setters
 * and the constructor are internal, so code outside this assembly can read entries but cannot
 * create or change them.
 */
using System.Security;

namespace Normenex.OmniPage.CSDK.Objects {
  /// <summary>
  /// Class to wrap user dictionary driver data.
  /// </summary>
  public class UserDictionaryItem {
    string _Word;
    uint _Attrib;
    /// <summary>
    /// User word or pattern.
    /// </summary>
    public string Text {
      [SecuritySafeCritical]
      get {
        return _Word;
      }
      [SecuritySafeCritical]
      internal set {
        _Word = value;
      }
    }

    /// <summary>
    /// Word attributes
    /// </summary>
    public uint Attrib {
      [SecuritySafeCritical]
      get {
        return _Attrib;
      }
      [SecuritySafeCritical]
      internal set {
        _Attrib = value;
      }
    }

    [SecuritySafeCritical]
    internal UserDictionaryItem(string text, uint attrib) {
      Text = text;
      Attrib = attrib;
    }

  }
}
