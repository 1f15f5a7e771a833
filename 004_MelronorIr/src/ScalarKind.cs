/*
 * Models a closed set of five scalar kinds (boolean, integer, real, LReal, string) as an F# union
 * whose cases carry no data. Each case is a shared instance that holds only an integer tag, and
 * every query, comparison, hash and equality test reads that tag. The Is* properties and the Tags
 * constants both test against the same tag numbers 0 to 4. Text output goes through F#
 * printf-style formatting.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

#nullable enable


namespace Melronor.Ir {
  /// <summary>
  /// The SumType mapping attribute, together with the UnionCase attributes on the case getters,
  /// lets F# code match on this class as a union.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  public sealed class ScalarKind : IEquatable<ScalarKind>, IStructuralEquatable, IComparable<ScalarKind>, IComparable, IStructuralComparable
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.ScalarKind))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ScalarKind(int _tag) {
      this._tag = _tag;
    }

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly ScalarKind _unique_BooleanKind = new ScalarKind(0);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly ScalarKind _unique_IntegerKind = new ScalarKind(1);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly ScalarKind _unique_RealKind = new ScalarKind(2);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly ScalarKind _unique_LRealKind = new ScalarKind(3);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly ScalarKind _unique_StringKind = new ScalarKind(4);

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static ScalarKind BooleanKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      get { return _unique_BooleanKind; }
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsBooleanKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return Tag == 0; }
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static ScalarKind IntegerKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      get { return _unique_IntegerKind; }
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsIntegerKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return Tag == 1; }
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static ScalarKind RealKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
      get { return _unique_RealKind; }
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsRealKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return Tag == 2; }
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static ScalarKind LRealKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
      get { return _unique_LRealKind; }
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsLRealKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return Tag == 3; }
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static ScalarKind StringKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
      get { return _unique_StringKind; }
    }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsStringKind {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return Tag == 4; }
    }

    /// <summary>
    /// The same numbers the constructor stores, so a switch on Tag can use these constants as case
    /// labels.
    /// </summary>
    public static class Tags {
      public const int BooleanKind = 0;
      public const int IntegerKind = 1;
      public const int RealKind = 2;
      public const int LRealKind = 3;
      public const int StringKind = 4;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
        return _tag;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal object __DebugDisplay() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarKind, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarKind, string>, Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.ScalarKind>("%+0.8A")).Invoke(this);
    }

    public override string ToString() {
      // Uses the same %A formatting as the debugger view, so a case prints as its name, such as
      // StringKind.
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarKind, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarKind, string>, Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.ScalarKind>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders kinds by tag, that is, in the order the cases are declared. A null argument sorts
    /// before any kind, so the result is 1.
    /// </summary>
    public int CompareTo(ScalarKind? obj) {
      if (this == null) {
        return obj == null ? 0 : -1;
      }
      else {
        if (obj == null) {
          return 1;
        }
        else {
          int objTag = obj.Tag;
          if (Tag == objTag) {
            return 0;
          }
          else {
            // The difference of two tags in the range 0 to 4 cannot overflow. For example,
            // BooleanKind compared with StringKind gives 0 - 4 = -4, which callers read only as
            // negative.
            return Tag - objTag;
          }
        }
      }
    }

    public int CompareTo(object? obj) {
      // The cast throws InvalidCastException when obj is a non-null object of another type; a null
      // obj goes through and yields 1.
      return CompareTo((ScalarKind?) obj);
    }

    public int CompareTo(object? obj, IComparer comp) {
      // This follows the same tag ordering as CompareTo(ScalarKind) and does not use comp. A
      // non-null obj of another type makes the cast throw.
      ScalarKind? objTyped = (ScalarKind?) obj;
      if (this == null) {
        return objTyped == null ? 0 : -1;
      }
      else {
        if (objTyped == null) {
          return 1;
        }
        else {
          int objTag = objTyped.Tag;
          if (Tag == objTag) {
            return 0;
          }
          else {
            return Tag - objTag;
          }
        }
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int GetHashCode(IEqualityComparer comp) {
      if (this == null) {
        return 0;
      }
      else {
        return Tag;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      // Passes the F# generic equality comparer, which gives the same tag-based hash.
      return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two kinds are equal when their tags match; the comparer is not consulted, since a case holds
    /// no fields to compare.
    /// </summary>
    public bool Equals(ScalarKind? obj, IEqualityComparer comp) {
      if (this == null) {
        return obj == null;
      }
      else {
        if (obj == null) {
          return false;
        }
        else {
          return Tag == obj.Tag;
        }
      }
    }

    public bool Equals(object? obj, IEqualityComparer comp) {
      { ScalarKind? other = obj as ScalarKind;
      if (other == null) { return false; }
      else {
        return Equals(other, comp);
      } }
    }

    /// <summary>
    /// Compares tags, so equality holds even between distinct instances of the same case and does
    /// not depend on the shared singletons.
    /// </summary>
    public bool Equals(ScalarKind? obj) {
      if (this == null) {
        return obj == null;
      }
      else {
        if (obj == null) {
          return false;
        }
        else {
          return Tag == obj.Tag;
        }
      }
    }

    public override bool Equals(object? obj) {
      { ScalarKind? other = obj as ScalarKind;
      if (other == null) { return false; }
      else {
        return Equals(other);
      } }
    }
  }
}
