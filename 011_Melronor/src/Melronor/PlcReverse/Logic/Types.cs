/*
 * Defines two immutable types with structural equality and ordering, marked through FSharp.Core
 * mapping attributes as an F# union and an F# record. EdgeKind is a five-case tag with no payload,
 * and Evidence holds a pou string, a rung index and a source string. Equality, hashing and
 * ordering depend only on field values, never on reference identity, so equal values behave alike
 * as keys in hashed or sorted collections. EdgeKind orders by its numeric tag, Evidence by pou,
 * then rung index, then source, and both produce text through F#'s structured %A formatting.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;


namespace Melronor.PlcReverse.Logic{
  /// <summary>
  /// A closed set of five cases, told apart only by the integer in _tag. Each case is read through
  /// a static property, and every comparison goes through that integer.
  /// </summary>
  [Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  public sealed class EdgeKind : global::System.IEquatable<EdgeKind>, global::System.Collections.IStructuralEquatable, global::System.IComparable<EdgeKind>, global::System.IComparable, global::System.Collections.IStructuralComparable
  {
      /// <summary>
      /// Case number from 0 to 4, matching the constants in Tags. It is the only instance state, so
      /// it alone drives Equals, GetHashCode and CompareTo.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      /// <summary>
      /// Shared instance that the Seq property returns each time. The same pattern holds for every
      /// case below.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly EdgeKind _unique_Seq = new EdgeKind(0);

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly EdgeKind _unique_StartReset = new EdgeKind(1);

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly EdgeKind _unique_Reset = new EdgeKind(2);

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly EdgeKind _unique_ResetReset = new EdgeKind(3);

      /// <summary>
      /// Integer constants equal to each case's Tag, so callers can switch on Tag without comparing
      /// instances. Changing a value here without changing the matching _unique_ field would break
      /// that correspondence.
      /// </summary>
      public static class Tags
      {
          public const int Seq = 0;
          public const int StartReset = 1;
          public const int Reset = 2;
          public const int ResetReset = 3;
          public const int ParGroup = 4;
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly EdgeKind _unique_ParGroup = new EdgeKind(4);

      /// <summary>
      /// Internal, so outside callers reach cases only through the static properties. Equality
      /// still compares tags rather than references, so a second instance built here with an
      /// existing tag equals the shared one.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Logic.EdgeKind))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeKind(int _tag)
      {
          this._tag = _tag;
      }

      /// <summary>
      /// Returns the single shared Seq instance. The CompilationMapping on the getter records it as
      /// union case 0 for F# reflection.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static EdgeKind Seq
      {
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return _unique_Seq;
          }
      }
      /// <summary>
      /// True when Tag is 0. The other Is properties test their own tag numbers in the same way.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsSeq
      {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return this.Tag == 0;
          }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static EdgeKind StartReset
      {
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return _unique_StartReset;
          }
      }
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsStartReset
      {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return this.Tag == 1;
          }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static EdgeKind Reset
      {
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return _unique_Reset;
          }
      }
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsReset
      {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return this.Tag == 2;
          }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static EdgeKind ResetReset
      {
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return _unique_ResetReset;
          }
      }
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsResetReset
      {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return this.Tag == 3;
          }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static EdgeKind ParGroup
      {
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return _unique_ParGroup;
          }
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsParGroup
      {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return this.Tag == 4;
          }
      }
      /// <summary>
      /// Exposes _tag unchanged. The Is properties read through this property, while the comparison
      /// methods read the field directly.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public int Tag
      {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return this._tag;
          }
      }
      /// <summary>
      /// Supplies the text named in the class's DebuggerDisplay attribute, formatting the case
      /// through F#'s structured %A printer.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
          return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Logic.EdgeKind, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Logic.EdgeKind, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
      }
      
      /// <summary>
      /// Formats with F#'s %+A printer, which for a case with no fields prints the case name, such
      /// as ParGroup.
      /// </summary>
      public override string ToString()
      {
          return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Logic.EdgeKind, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Logic.EdgeKind, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.PlcReverse.Logic.EdgeKind>("%+A")).Invoke(this);
      }
      
      /// <summary>
      /// Orders cases by tag, so the declaration order Seq, StartReset, Reset, ResetReset, ParGroup
      /// is also the sort order. A null argument sorts before any instance.
      /// </summary>
      public int CompareTo(global::Melronor.PlcReverse.Logic.EdgeKind obj)
      {
          if (this != null) {
              if (obj != null) {
                  int thisTag = this._tag;
                  int objTag = obj._tag;
                  if (thisTag == objTag) {
                      return 0;
                  }
                  // Tags lie between 0 and 4, so the difference cannot overflow and its sign gives
                  // the order. For example, Seq against ParGroup gives 0 - 4 = -4.
                  return thisTag - objTag;
              }
              return 1;
          }
          // Reached only when the receiver is null. That cannot happen on an ordinary instance
          // call, so in practice this is the null-against-null and null-against-instance ordering.
          if (obj != null) {
              return -1;
          }
          return 0;
      }

      /// <summary>
      /// Casts without a type check, so a non-null argument of another type throws
      /// InvalidCastException. A null argument goes to the typed overload, which returns 1.
      /// </summary>
      public int CompareTo(object obj)
      {
          return this.CompareTo((global::Melronor.PlcReverse.Logic.EdgeKind)obj);
      }

      /// <summary>
      /// Same ordering as CompareTo(EdgeKind). The comparer argument is not consulted because a tag
      /// needs no nested comparison.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
          global::Melronor.PlcReverse.Logic.EdgeKind edgeKind = (global::Melronor.PlcReverse.Logic.EdgeKind)obj;
          if (this != null) {
              if (edgeKind != null) {
                  int thisTag = this._tag;
                  int objTag = edgeKind._tag;
                  if (thisTag == objTag) {
                      return 0;
                  }
                  return thisTag - objTag;
              }
              return 1;
          }
          if (edgeKind != null) {
              return -1;
          }
          return 0;
      }
      
      /// <summary>
      /// The hash is the tag itself, from 0 to 4. That is consistent with Equals, which also
      /// compares only tags, and the comparer argument is ignored.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
          if (this != null) {
              return this._tag;
          }
          return 0;
      }

      /// <summary>
      /// Routes through the structural overload with F#'s generic equality comparer, so both hash
      /// paths give the same value.
      /// </summary>
      public sealed override int GetHashCode()
      {
          return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Two instances are equal exactly when their tags match, regardless of which instance object
      /// each one is.
      /// </summary>
      public bool Equals(global::Melronor.PlcReverse.Logic.EdgeKind obj, global::System.Collections.IEqualityComparer comp)
      {
          if (this != null) {
              if (obj != null) {
                  return this._tag == obj._tag;
              }
              return false;
          }
          // Null-receiver branch: equal only when the argument is also null.
          return !(obj != null);
      }

      /// <summary>
      /// Any argument that is not an EdgeKind, including null, yields false instead of throwing.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
          EdgeKind edgeKind = this;
          var edgeKind2 = obj as EdgeKind;
          if (edgeKind2 != null) {
              return edgeKind.Equals(edgeKind2, comp);
          }
          return false;
      }

      /// <summary>
      /// Same tag test as the structural overload. IEquatable&lt;EdgeKind&gt; callers such as
      /// Dictionary keys use this one.
      /// </summary>
      public bool Equals(global::Melronor.PlcReverse.Logic.EdgeKind obj)
      {
          if (this != null) {
              if (obj != null) {
                  return this._tag == obj._tag;
              }
              return false;
          }
          return !(obj != null);
      }

      /// <summary>
      /// Non-EdgeKind or null arguments return false. Otherwise it defers to the typed Equals,
      /// keeping object equality in line with the tag hash.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
          var edgeKind = obj as EdgeKind;
          if (edgeKind != null) {
              return this.Equals(edgeKind);
          }
          return false;
      }
  }
  /// <summary>
  /// Immutable record of three values compared field by field. Two Evidence values with the same
  /// pou, rung index and source are interchangeable in equality, hashing and ordering.
  /// </summary>
  [Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class Evidence : global::System.IEquatable<Evidence>, global::System.Collections.IStructuralEquatable, global::System.IComparable<Evidence>, global::System.IComparable, global::System.Collections.IStructuralComparable
  {
      /// <summary>
      /// May be null. Comparison, hashing and equality each handle a null string without throwing.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly string pou;

      /// <summary>
      /// Compared numerically, second after pou in the ordering.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int rungIdx;

      /// <summary>
      /// May be null. It is the last tiebreaker in ordering and the first field folded into the
      /// hash.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly string source;

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string Pou
      {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return this.pou;
          }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public int RungIdx
      {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return this.rungIdx;
          }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public string Source
      {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
              return this.source;
          }
      }
      /// <summary>
      /// Stores the three arguments as given, with no validation, so null strings and any integer
      /// rung index are accepted.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Logic.Evidence))]

      public Evidence(string pou, int rungIdx, string source)
      {
          this.pou = pou;
          this.rungIdx = rungIdx;
          this.source = source;
      }
      /// <summary>
      /// Prints the record with F#'s %+A structured formatter, showing each field name and value.
      /// </summary>
      public override string ToString()
      {
          return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Logic.Evidence, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Logic.Evidence, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.PlcReverse.Logic.Evidence>("%+A")).Invoke(this);
      }
      
      /// <summary>
      /// Orders by pou, then rung index, then source, and stops at the first field that differs.
      /// For example, ("A", 3, "x") against ("A", 5, "a") returns a negative value from the rung
      /// index step, and source is never looked at.
      /// </summary>
      public int CompareTo(global::Melronor.PlcReverse.Logic.Evidence obj)
      {
          if (this != null) {
              if (obj != null) {
                  int num;
                  // Ordinal comparison is culture-independent and sorts by character codes, so
                  // uppercase letters sort before lowercase. A null pou sorts before any non-null
                  // one.
                  num = string.CompareOrdinal(this.pou, obj.pou);
                  if (num < 0) {
                      return num;
                  }
                  if (num > 0) {
                      return num;
                  }
                  int num2;
                  int num3 = this.rungIdx;
                  int num4 = obj.rungIdx;
                  // F#'s Compare on integers yields only the sign of the difference, so no
                  // subtraction overflow can occur for extreme rung indexes.
                  num2 = Operators.Compare(num3, num4);
                  if (num2 < 0) {
                      return num2;
                  }
                  if (num2 > 0) {
                      return num2;
                  }
                  // Source decides only when pou and rung index are both equal. A zero result here
                  // means all three fields match.
                  return string.CompareOrdinal(this.source, obj.source);
              }
              return 1;
          }
          if (obj != null) {
              return -1;
          }
          return 0;
      }

      /// <summary>
      /// Casts without a type check, so an argument of another type throws InvalidCastException.
      /// </summary>
      public int CompareTo(object obj)
      {
          return this.CompareTo((global::Melronor.PlcReverse.Logic.Evidence)obj);
      }

      /// <summary>
      /// Same field order as the typed CompareTo, and the comparer argument is unused. The null
      /// test is on obj, so a null argument returns 1 before the cast result is dereferenced.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
          Evidence evidence = (Evidence)obj;
          if (this != null) {
              if (obj != null) {
                  int num = string.CompareOrdinal(this.pou, evidence.pou);
                  if (num < 0) {
                      return num;
                  }
                  if (num > 0) {
                      return num;
                  }
                  int num2;
                  int num3 = this.rungIdx;
                  int num4 = evidence.rungIdx;
                  num2 = Operators.Compare(num3, num4);
                  if (num2 < 0) {
                      return num2;
                  }
                  if (num2 > 0) {
                      return num2;
                  }
                  return string.CompareOrdinal(this.source, evidence.source);
              }
              return 1;
          }
          if (obj != null) {
              return -1;
          }
          return 0;
      }
      
      /// <summary>
      /// Folds the fields in the order source, rungIdx, pou, starting from 0. Each step adds the
      /// constant, the field's hash and a shifted mix of the running value. Overflow simply wraps
      /// because the code is unchecked. A null string contributes 0, so hashing never throws on
      /// null fields.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
          if (this != null) {
              int num = 0;
              // With the running value at 0, the shift term is 0, so after this step num is
              // -1640531527 plus the source hash.
              num = -1640531527 + ((this.source == null ? 0 : this.source.GetHashCode()) + ((num << 6) + (num >> 2)));
              num = -1640531527 + (this.rungIdx + ((num << 6) + (num >> 2)));
              // Pou is folded last and its result is returned directly. Equal records hash equally
              // because every field that Equals compares is included here.
              return -1640531527 + ((this.pou == null ? 0 : this.pou.GetHashCode()) + ((num << 6) + (num >> 2)));
          }
          return 0;
      }

      /// <summary>
      /// Uses F#'s generic equality comparer, although the structural overload ignores its comparer
      /// argument anyway.
      /// </summary>
      public sealed override int GetHashCode()
      {
          return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Field-by-field equality with the cheap short circuits first. A pou mismatch returns false
      /// before rungIdx or source is read.
      /// </summary>
      public bool Equals(global::Melronor.PlcReverse.Logic.Evidence obj, global::System.Collections.IEqualityComparer comp)
      {
          if (this != null) {
              if (obj != null) {
                  // Static string.Equals compares ordinally and treats two nulls as equal, so
                  // records with null fields can still be equal.
                  if (string.Equals(this.pou, obj.pou)) {
                      if (this.rungIdx == obj.rungIdx) {
                          return string.Equals(this.source, obj.source);
                      }
                      return false;
                  }
                  return false;
              }
              return false;
          }
          return !(obj != null);
      }

      /// <summary>
      /// An argument that is not an Evidence, including null, returns false rather than throwing.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
          Evidence evidence = this;
          var evidence2 = obj as Evidence;
          if (evidence2 != null) {
              return evidence.Equals(evidence2, comp);
          }
          return false;
      }

      /// <summary>
      /// Same checks as the structural overload. This is the method that IEquatable&lt;Evidence&gt;
      /// users such as HashSet call.
      /// </summary>
      public bool Equals(global::Melronor.PlcReverse.Logic.Evidence obj)
      {
          if (this != null) {
              if (obj != null) {
                  if (string.Equals(this.pou, obj.pou)) {
                      if (this.rungIdx == obj.rungIdx) {
                          return string.Equals(this.source, obj.source);
                      }
                      return false;
                  }
                  return false;
              }
              return false;
          }
          return !(obj != null);
      }

      /// <summary>
      /// Non-Evidence or null arguments return false. Otherwise the typed Equals decides,
      /// consistent with the field-based hash.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
          var evidence = obj as Evidence;
          if (evidence != null) {
              return this.Equals(evidence);
          }
          return false;
      }
  }
}
