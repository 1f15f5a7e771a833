/*
 * Classifies PLC bit names by suffix, returning an API kind, a bit kind and the matched text, or
 * null (the F# None value) when nothing fits. A name is first rejected if null or empty, then
 * tried against exclusion regexes (which always yield NoApi), then against command regexes, and
 * finally, in tryMatchWithExtras, against caller-supplied suffixes. Each table is read from
 * SignalPatternTables through a forwarding property, so order and content come from there. ApiKind
 * is a closed set of sixteen shared instances identified only by an integer tag. The two
 * length-comparer classes form a curried comparison that orders suffix entries longest first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Classifier {
  /// <summary>
  /// Suffix dictionary and classifier for PLC tag names.
  /// </summary>
  public static partial class SuffixDictionary {
    [Serializable]
    public sealed class ApiKind : IEquatable<ApiKind>, IStructuralEquatable, IComparable<ApiKind>, IComparable, IStructuralComparable {
      /// <summary>
      /// Tag from 0 to 15; equality, hashing, ordering and both text conversions all depend on it
      /// alone.
      /// </summary>
      internal readonly int _tag;
      /// <summary>
      /// Each kind is one shared instance created here; the internal constructor lets other tags be
      /// built, but Equals compares tags, so reference identity is not required.
      /// </summary>
      internal static readonly ApiKind UniqueAdv = new ApiKind(0);
      internal static readonly ApiKind UniqueRet = new ApiKind(1);
      internal static readonly ApiKind UniqueUp = new ApiKind(2);
      internal static readonly ApiKind UniqueDown = new ApiKind(3);
      internal static readonly ApiKind UniqueOpen = new ApiKind(4);
      internal static readonly ApiKind UniqueClose = new ApiKind(5);
      internal static readonly ApiKind UniqueClp = new ApiKind(6);
      internal static readonly ApiKind UniqueUnclp = new ApiKind(7);
      internal static readonly ApiKind UniqueOn = new ApiKind(8);
      internal static readonly ApiKind UniqueOff = new ApiKind(9);
      internal static readonly ApiKind UniqueCmd = new ApiKind(10);
      internal static readonly ApiKind UniqueSet = new ApiKind(11);
      internal static readonly ApiKind UniqueRst = new ApiKind(12);
      internal static readonly ApiKind UniqueFb = new ApiKind(13);
      internal static readonly ApiKind UniqueOk = new ApiKind(14);
      internal static readonly ApiKind UniqueNoApi = new ApiKind(15);

      public static ApiKind Adv { get { return UniqueAdv; } }
      public static ApiKind Ret { get { return UniqueRet; } }
      public static ApiKind Up { get { return UniqueUp; } }
      public static ApiKind Down { get { return UniqueDown; } }
      public static ApiKind Open { get { return UniqueOpen; } }
      public static ApiKind Close { get { return UniqueClose; } }
      public static ApiKind Clp { get { return UniqueClp; } }
      public static ApiKind Unclp { get { return UniqueUnclp; } }
      public static ApiKind On { get { return UniqueOn; } }
      public static ApiKind Off { get { return UniqueOff; } }
      public static ApiKind Cmd { get { return UniqueCmd; } }
      public static ApiKind Set { get { return UniqueSet; } }
      public static ApiKind Rst { get { return UniqueRst; } }
      public static ApiKind Fb { get { return UniqueFb; } }
      public static ApiKind Ok { get { return UniqueOk; } }
      public static ApiKind NoApi { get { return UniqueNoApi; } }

      public bool IsAdv { get { return _tag == 0; } }
      public bool IsRet { get { return _tag == 1; } }
      public bool IsUp { get { return _tag == 2; } }
      public bool IsDown { get { return _tag == 3; } }
      public bool IsOpen { get { return _tag == 4; } }
      public bool IsClose { get { return _tag == 5; } }
      public bool IsClp { get { return _tag == 6; } }
      public bool IsUnclp { get { return _tag == 7; } }
      public bool IsOn { get { return _tag == 8; } }
      public bool IsOff { get { return _tag == 9; } }
      public bool IsCmd { get { return _tag == 10; } }
      public bool IsSet { get { return _tag == 11; } }
      public bool IsRst { get { return _tag == 12; } }
      public bool IsFb { get { return _tag == 13; } }
      public bool IsOk { get { return _tag == 14; } }
      public bool IsNoApi { get { return _tag == 15; } }
      public int Tag { get { return _tag; } }

      internal ApiKind(int tag) { _tag = tag; }

      /// <summary>
      /// Returns the mixed-case case name, which differs from apiToString: NoApi prints as "NoApi"
      /// here but as "DO" there, and an unknown tag gives an empty string.
      /// </summary>
      public override string ToString() {
        switch (_tag) {
          case 0: return "Adv";
          case 1: return "Ret";
          case 2: return "Up";
          case 3: return "Down";
          case 4: return "Open";
          case 5: return "Close";
          case 6: return "Clp";
          case 7: return "Unclp";
          case 8: return "On";
          case 9: return "Off";
          case 10: return "Cmd";
          case 11: return "Set";
          case 12: return "Rst";
          case 13: return "Fb";
          case 14: return "Ok";
          case 15: return "NoApi";
          default: return "";
        }
      }

      public int CompareTo(ApiKind obj) {
        // A null argument ranks below every kind, so nulls sort first.
        if (obj == null) return 1;
        // Subtraction cannot overflow because tags stay within 0 to 15. For example, Up (2)
        // compared with Close (5) gives -3.
        return _tag == obj._tag ? 0 : _tag - obj._tag;
      }

      public int CompareTo(object obj) {
        // Any argument that is not an ApiKind makes this cast throw InvalidCastException; a null
        // argument falls through to the null rule above.
        return CompareTo((ApiKind)obj);
      }

      public int CompareTo(object obj, IComparer comp) {
        var other = (ApiKind)obj;
        if (other == null) return 1;
        return _tag == other._tag ? 0 : _tag - other._tag;
      }

      /// <summary>
      /// The hash is the tag itself, matching Equals, which also compares tags only.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) { return _tag; }

      public sealed override int GetHashCode() { return _tag; }

      public bool Equals(ApiKind obj, IEqualityComparer comp) {
        return obj != null && _tag == obj._tag;
      }

      public bool Equals(object obj, IEqualityComparer comp) {
        var other = obj as ApiKind;
        return other != null && Equals(other, comp);
      }

      public bool Equals(ApiKind obj) {
        return obj != null && _tag == obj._tag;
      }

      public sealed override bool Equals(object obj) {
        if (obj is ApiKind o) return _tag == o._tag;
        return false;
      }
    }

    /// <summary>
    /// Convert the API kind to its upper-case suffix text.
    /// </summary>
    public static string apiToString(ApiKind a) {
      // Every tag outside 0 to 14 falls to the default, so NoApi and any unknown tag both produce
      // "DO".
      switch (a.Tag) {
        case 0:  return "ADV";
        case 1:  return "RET";
        case 2:  return "UP";
        case 3:  return "DOWN";
        case 4:  return "OPEN";
        case 5:  return "CLOSE";
        case 6:  return "CLP";
        case 7:  return "UNCLP";
        case 8:  return "ON";
        case 9:  return "OFF";
        case 10: return "CMD";
        case 11: return "SET";
        case 12: return "RST";
        case 13: return "FB";
        case 14: return "OK";
        default: return "DO"; // NoApi
      }
    }

    /// <summary>
    /// Command suffix entries as text, paired with their API kind and bit kind; MatchBit uses the
    /// compiled form below.
    /// </summary>
    internal static Tuple<string, ApiKind, BitKind>[] mappings {
      get { return global::Patterns.SignalPatternTables.CommandPatterns; }
    }

    /// <summary>
    /// Compiled command regexes, tried in array order, so an earlier pattern wins over a later one
    /// that also matches.
    /// </summary>
    internal static Tuple<Regex, ApiKind, BitKind, string>[] compiledMappings {
      get { return global::Patterns.SignalPatternTables.CompiledCommandPatterns; }
    }

    internal static Tuple<string, BitKind>[] exclusionMappings {
      get { return global::Patterns.SignalPatternTables.InternalSuffixPatterns; }
    }

    /// <summary>
    /// Compiled exclusion regexes; a match here overrides any command pattern.
    /// </summary>
    internal static Tuple<Regex, BitKind>[] compiledExclusions {
      get { return global::Patterns.SignalPatternTables.CompiledInternalPatterns; }
    }

    internal static Tuple<string, BitKind>[] ExtraExclusionMappings {
      get { return global::Patterns.SignalPatternTables.ExclusionPatterns; }
    }

    internal static Tuple<Regex, BitKind>[] CompiledExtraExclusions {
      get { return global::Patterns.SignalPatternTables.CompiledBitPatterns; }
    }

    /// <summary>
    /// Exclusions are tried first and yield NoApi; then the suffix mappings in order.
    /// </summary>
    internal static FSharpOption<Tuple<ApiKind, BitKind, string>> MatchBit(string bit) {
      // Exclusions run first, so a name matching both tables is reported as NoApi. The returned
      // text is the regex match, m.Value, not the whole name.
      foreach (var rule in compiledExclusions) {
        var m = rule.Item1.Match(bit);
        if (m.Success)
          return FSharpOption<Tuple<ApiKind, BitKind, string>>.Some(
            new Tuple<ApiKind, BitKind, string>(ApiKind.NoApi, rule.Item2, m.Value));
      }
      foreach (var rule in compiledMappings) {
        var m = rule.Item1.Match(bit);
        if (m.Success)
          return FSharpOption<Tuple<ApiKind, BitKind, string>>.Some(
            new Tuple<ApiKind, BitKind, string>(rule.Item2, rule.Item3, m.Value));
      }
      // Returning null yields the F# None value to F# callers.
      return null;
    }

    /// <summary>
    /// Single-bit classifier: apply suffix dictionary to one bit.
    /// </summary>
    public static FSharpOption<Tuple<ApiKind, BitKind, string>> tryMatch(string bit) {
      // Rejects null and empty names before any regex runs, because Regex.Match throws on null.
      if (string.IsNullOrEmpty(bit)) return null;
      return MatchBit(bit);
    }

    /// <summary>Classify with caller-supplied extra suffixes as fallback.</summary>
    public static FSharpOption<Tuple<ApiKind, BitKind, string>> tryMatchWithExtras(
      Tuple<string, ApiKind, BitKind>[] extras, string bit) {
      // The built-in tables always take priority, so extras can only classify names that both
      // regex tables miss.
      var v = tryMatch(bit);
      if (v != null) return v;
      if (string.IsNullOrEmpty(bit)) return null;
      // The extras array must be non-null once the built-in tables miss and the name is non-empty,
      // otherwise the foreach throws. The first matching entry in array order wins.
      foreach (var e in extras) {
        // This is a plain case-insensitive suffix test, not a regex. For example, name "Cyl1_adv"
        // matches an extra entry "ADV", and the reported text is the entry's own "ADV", not "adv"
        // from the name.
        if (bit.EndsWith(e.Item1, StringComparison.OrdinalIgnoreCase))
          return FSharpOption<Tuple<ApiKind, BitKind, string>>.Some(
            new Tuple<ApiKind, BitKind, string>(e.Item2, e.Item3, e.Item1));
      }
      return null;
    }

    /// <summary>
    /// Compares an entry's suffix length with the captured suffix, so entries sort longest first.
    /// </summary>
    [Serializable]
    internal sealed class LengthComparer : FSharpFunc<Tuple<string, ApiKind, BitKind>, int> {
      public string TargetText;

      internal LengthComparer(string targetText) { TargetText = targetText; }

      /// <summary>
      /// Compares the entry's suffix length with the captured suffix length, giving a negative,
      /// zero or positive result.
      /// </summary>
      public override int Invoke(Tuple<string, ApiKind, BitKind> entry) {
        return entry.Item1.Length.CompareTo(TargetText.Length);
      }
    }

    [Serializable]
    internal sealed class LengthComparerFactory
      : FSharpFunc<Tuple<string, ApiKind, BitKind>, FSharpFunc<Tuple<string, ApiKind, BitKind>, int>> {
      internal static readonly LengthComparerFactory Instance = new LengthComparerFactory();

      internal LengthComparerFactory() { }

      public override FSharpFunc<Tuple<string, ApiKind, BitKind>, int> Invoke(Tuple<string, ApiKind, BitKind> entry) {
        // Curried use compare(a)(b) captures a's suffix and then returns b's length compared with
        // a's. For example, a = "UP" and b = "CLOSE" gives 5 compared with 2, which is positive,
        // so "CLOSE" sorts before "UP".
        return new LengthComparer(entry.Item1);
      }
    }
  }
}
