/*
 * Defines two immutable value types: a record bundling a program's project name, scan period,
 * globals, used externals, user function block specs and instances, main statements and four rung
 * statistics, and a two-case union choosing a symbol policy. Both implement the generic and
 * non-generic equality, hashing and ordering interfaces, which F# structural equality and
 * comparison rely on. The record checks its first three fields itself and hands the remaining
 * fields, and its whole hash, to PlcExportCache.VendorComparers. The union compares, hashes and
 * equates only by its integer tag.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen {
[System.Serializable]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class VendorUserFbProgram : IEquatable<VendorUserFbProgram>, System.Collections.IStructuralEquatable, IComparable<VendorUserFbProgram>, IComparable, System.Collections.IStructuralComparable {
    /// <summary>
    /// Backing fields are hidden from the debugger so it shows the properties instead; no setters
    /// exist, so outside the assembly only the constructor writes them, while internal access still
    /// lets code in this assembly change them.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string projectName;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int scanPeriodMs;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<VendorGlobalSym> globals;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpSet<string> externalsUsed;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<VendorUserFbSpec> userFbs;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<VendorFbInstance> fbInstances;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<VendorNetStmt> mainStmts;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int flatRungCount;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int minimizedRungCount;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int userFbBodyRungCount;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double rungReductionPct;
    
    /// <summary>
    /// The CompilationMapping Field indexes 0 to 10 fix the field order that F# reflection and %A
    /// printing use, and they match the constructor's parameter order.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string ProjectName {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.projectName; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public int ScanPeriodMs {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.scanPeriodMs; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public FSharpList<VendorGlobalSym> Globals {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.globals; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public FSharpSet<string> ExternalsUsed {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.externalsUsed; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public FSharpList<VendorUserFbSpec> UserFbs {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.userFbs; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public FSharpList<VendorFbInstance> FbInstances {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.fbInstances; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public FSharpList<VendorNetStmt> MainStmts {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.mainStmts; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public int FlatRungCount {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.flatRungCount; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public int MinimizedRungCount {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.minimizedRungCount; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public int UserFbBodyRungCount {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.userFbBodyRungCount; }
    }
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public double RungReductionPct {
      [System.Diagnostics.DebuggerNonUserCode]
      get{ return this.rungReductionPct; }
    }
    
    /// <summary>
    /// DynamicDependency keeps every field and property of the type when trimming, because
    /// reflection-based printing reads them; the constructor stores each argument as given, with no
    /// null or range checks, so null lists or negative counts are accepted.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorUserFbProgram))]
    public VendorUserFbProgram(string projectName, int scanPeriodMs, FSharpList<VendorGlobalSym> globals, FSharpSet<string> externalsUsed, FSharpList<VendorUserFbSpec> userFbs, FSharpList<VendorFbInstance> fbInstances, FSharpList<VendorNetStmt> mainStmts, int flatRungCount, int minimizedRungCount, int userFbBodyRungCount, double rungReductionPct) {
      this.projectName = projectName;
      this.scanPeriodMs = scanPeriodMs;
      this.globals = globals;
      this.externalsUsed = externalsUsed;
      this.userFbs = userFbs;
      this.fbInstances = fbInstances;
      this.mainStmts = mainStmts;
      this.flatRungCount = flatRungCount;
      this.minimizedRungCount = minimizedRungCount;
      this.userFbBodyRungCount = userFbBodyRungCount;
      this.rungReductionPct = rungReductionPct;
    }
    
    /// <summary>
    /// Formats with F# "%+A", which prints the record structurally with each field named.
    /// </summary>
    public override string ToString() {
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<VendorUserFbProgram, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<VendorUserFbProgram, string>, Microsoft.FSharp.Core.Unit, string, string, VendorUserFbProgram>("%+A")).Invoke(this);
    }
    
    /// <summary>
    /// Typed ordering: a null on either side is settled here, where null sorts before any instance
    /// and two nulls are equal; otherwise the whole ordering is delegated to
    /// CompareUserFbProgramsOrdinal, while the IComparer overload below checks three fields itself
    /// before delegating.
    /// </summary>
    public int CompareTo(VendorUserFbProgram obj) {
      if (this == null) {
        if (obj == null) {
          return 0;
        }
        else {
          return -1;
        }
      }
      else {
        if (obj == null) {
          return 1;
        }
        else {
          return PlcExportCache.VendorComparers.CompareUserFbProgramsOrdinal(this, obj, null);
        }
      }
    }
    
    /// <summary>
    /// The cast throws InvalidCastException for an argument of another type; a null argument passes
    /// the cast and yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((VendorUserFbProgram)obj);
    }
    
    /// <summary>
    /// Lexicographic order with a caller-supplied comparer: projectName, then scanPeriodMs, then
    /// globals, and only on a tie in all three are the remaining fields compared through
    /// VendorComparers.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
      VendorUserFbProgram other = (VendorUserFbProgram)obj;
      if (this == null) {
        if (other == null) {
          return 0;
        }
        else {
          return -1;
        }
      }
      else {
        if (other == null) {
          return 1;
        }
        else {
          // Ordinal comparison is case-sensitive and culture-independent, and it can return any
          // negative or positive value, not only -1 or 1, which is returned unchanged, so callers
          // must test the sign and never compare the result with -1.
          int c = string.CompareOrdinal(this.projectName, other.projectName);
          if (c < 0) { return c; }
          if (c > 0) { return c; }
          // Explicit comparisons give -1, 0 or 1 without subtraction, so a pair such as
          // int.MinValue and 1 cannot overflow into a wrong sign.
          c = (this.scanPeriodMs > other.scanPeriodMs) ? 1 : ((this.scanPeriodMs < other.scanPeriodMs) ? (-1) : 0);
          if (c < 0) { return c; }
          if (c > 0) { return c; }
          FSharpList<VendorGlobalSym> l = this.globals;
          // The global lists are compared through IStructuralComparable with the same comp, so a
          // custom comparer also reaches each element.
          c = l.CompareTo((object)other.globals, comp);
          if (c < 0) { return c; }
          if (c > 0) { return c; }
          return PlcExportCache.VendorComparers.CompareUserFbProgramsWithComparer(comp, this, other, null);
        }
      }
    }
    
    /// <summary>
    /// The hash is computed entirely by HashUserFbProgram, with comp passed through; any change to
    /// which fields Equals inspects must be matched there, or equal records could hash differently
    /// and break dictionaries and sets.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return 0;
      }
      else {
        return PlcExportCache.VendorComparers.HashUserFbProgram(comp, this, null);
      }
    }
    
    /// <summary>
    /// Uses F#'s generic equality comparer, so nested lists and sets are hashed by content rather
    /// than by reference.
    /// </summary>
    public sealed override int GetHashCode() {
      return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }
    
    /// <summary>
    /// Comparer-aware equality stops at the first mismatch: projectName, then scanPeriodMs, then
    /// globals via comp, then the remaining fields via UserFbProgramEqualsWithComparer.
    /// </summary>
    public bool Equals(VendorUserFbProgram obj, System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return obj == null;
      }
      else {
        if (obj == null) {
          return false;
        }
        else {
          // String.Equals on two strings is ordinal and case-sensitive, and two null names count
          // as equal.
          if (!System.String.Equals(this.projectName, obj.projectName)) {
            return false;
          }
          else {
            if (!(this.scanPeriodMs == obj.scanPeriodMs)) {
              return false;
            }
            else {
              FSharpList<VendorGlobalSym> l = this.globals;
              if (!(l.Equals((object)obj.globals, comp))) {
                return false;
              }
              else {
                return PlcExportCache.VendorComparers.UserFbProgramEqualsWithComparer(this, obj, comp, null);
              }
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Anything that is not a VendorUserFbProgram, null included, yields false instead of throwing,
    /// unlike CompareTo(object).
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      VendorUserFbProgram self = this;
      VendorUserFbProgram candidate;
      if ((obj is VendorUserFbProgram)) {
        candidate = ((VendorUserFbProgram)obj);
      }
      else {
        candidate = null;
      }
      if (candidate != null) {
        VendorUserFbProgram other = candidate;
        return self.Equals(other, comp);
      }
      else {
        return false;
      }
    }
    
    /// <summary>
    /// Plain equality runs the same three checks in the same order, but the globals use F# ER
    /// equality and the rest goes to UserFbProgramEquals without a comparer.
    /// </summary>
    public bool Equals(VendorUserFbProgram obj) {
      if (this == null) {
        return obj == null;
      }
      else {
        if (obj == null) {
          return false;
        }
        else {
          if (System.String.Equals(this.projectName, obj.projectName)) {
            if (this.scanPeriodMs == obj.scanPeriodMs) {
              // ER (equivalence relation) semantics treat a floating NaN as equal to itself, so
              // two lists holding NaN in the same place compare equal here.
              if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<VendorGlobalSym>>(this.globals, obj.globals)) {
                return PlcExportCache.VendorComparers.UserFbProgramEquals(this, obj, null);
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
      }
    }
    
    /// <summary>
    /// Used by .NET collections together with GetHashCode(); a null or foreign object yields false.
    /// </summary>
    public sealed override bool Equals(object obj) {
      VendorUserFbProgram candidate;
      if ((obj is VendorUserFbProgram)) {
        candidate = ((VendorUserFbProgram)obj);
      }
      else {
        candidate = null;
      }
      if (candidate != null) {
        VendorUserFbProgram other = candidate;
        return this.Equals(other);
      }
      else {
        return false;
      }
    }
}

/// <summary>
/// Each case is a single shared instance held in a static field, and RequireQualifiedAccess makes
/// F# callers write VendorSymbolPolicy.AsciiUniversal; every comparison goes by tag, never by
/// reference.
/// </summary>
[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
[Microsoft.FSharp.Core.RequireQualifiedAccess]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public sealed class VendorSymbolPolicy : IEquatable<VendorSymbolPolicy>, System.Collections.IStructuralEquatable, IComparable<VendorSymbolPolicy>, IComparable, System.Collections.IStructuralComparable {
    /// <summary>
    /// 0 means AsciiUniversal and 1 means LsXgiHumanReadable; the field is readonly and set only by
    /// the constructor.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int _tag;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly VendorSymbolPolicy _unique_AsciiUniversal = new VendorSymbolPolicy(0);
    
    /// <summary>
    /// The constructor is internal, so outside the assembly only the two static properties produce
    /// values; the tag is stored without any range check.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorSymbolPolicy))]
    [System.Diagnostics.DebuggerNonUserCode]
    internal VendorSymbolPolicy(int _tag) {
      this._tag = _tag;
    }
    
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static VendorSymbolPolicy AsciiUniversal {
      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      [System.Diagnostics.DebuggerNonUserCode]
      get { return VendorSymbolPolicy._unique_AsciiUniversal; }
    }
    
    /// <summary>
    /// Tests the tag, not the reference, so any instance carrying tag 0 reports true.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsAsciiUniversal {
      [System.Diagnostics.DebuggerNonUserCode]
      get { return this._tag == 0; }
    }
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly VendorSymbolPolicy _unique_LsXgiHumanReadable = new VendorSymbolPolicy(1);
    
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static VendorSymbolPolicy LsXgiHumanReadable {
      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      [System.Diagnostics.DebuggerNonUserCode]
      get { return VendorSymbolPolicy._unique_LsXgiHumanReadable; }
    }
    
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsLsXgiHumanReadable {
      [System.Diagnostics.DebuggerNonUserCode]
      get { return this._tag == 1; }
    }
    
    /// <summary>
    /// Exposes the raw case number, 0 or 1, so callers can switch on the case.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag {
      [System.Diagnostics.DebuggerNonUserCode]
      get { return this._tag; }
    }
    
    /// <summary>
    /// Called by the DebuggerDisplay attribute on the type to show the case in debugger windows.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerNonUserCode]
    internal object __DebugDisplay() {
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<VendorSymbolPolicy, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<VendorSymbolPolicy, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }
    
    public override string ToString() {
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<VendorSymbolPolicy, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<VendorSymbolPolicy, string>, Microsoft.FSharp.Core.Unit, string, string, VendorSymbolPolicy>("%+A")).Invoke(this);
    }
    
    /// <summary>
    /// Orders by tag, so AsciiUniversal (0) sorts before LsXgiHumanReadable (1); null sorts before
    /// either.
    /// </summary>
    public int CompareTo(VendorSymbolPolicy obj) {
      if (this == null) {
        if (obj == null) {
          return 0;
        }
        else {
          return -1;
        }
      }
      else {
        if (obj == null) {
          return 1;
        }
        else {
          return System.Collections.Generic.Comparer<int>.Default.Compare(this._tag, obj._tag);
        }
      }
    }
    
    /// <summary>
    /// A non-union argument throws InvalidCastException from the cast; null yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((VendorSymbolPolicy)obj);
    }
    
    /// <summary>
    /// The comparer is ignored, so the result always matches the typed CompareTo.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
      VendorSymbolPolicy other = (VendorSymbolPolicy)obj;
      if (this == null) {
        if (other == null) {
          return 0;
        }
        else {
          return -1;
        }
      }
      else {
        if (other == null) {
          return 1;
        }
        else {
          return System.Collections.Generic.Comparer<int>.Default.Compare(this._tag, other._tag);
        }
      }
    }
    
    /// <summary>
    /// The hash is the tag itself, 0 or 1, and comp is ignored; it stays consistent with Equals,
    /// which also compares only the tag.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return 0;
      }
      else {
        return this._tag;
      }
    }
    
    public sealed override int GetHashCode() {
      return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }
    
    /// <summary>
    /// The comparer is ignored; two values are equal exactly when their tags match.
    /// </summary>
    public bool Equals(VendorSymbolPolicy obj, System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return obj == null;
      }
      else {
        if (obj == null) {
          return false;
        }
        else {
          return System.Collections.Generic.EqualityComparer<int>.Default.Equals(this._tag, obj._tag);
        }
      }
    }
    
    /// <summary>
    /// A null or foreign object yields false rather than throwing.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      VendorSymbolPolicy self = this;
      VendorSymbolPolicy candidate;
      if ((obj is VendorSymbolPolicy)) {
        candidate = ((VendorSymbolPolicy)obj);
      }
      else {
        candidate = null;
      }
      if (candidate != null) {
        VendorSymbolPolicy other = candidate;
        return self.Equals(other, comp);
      }
      else {
        return false;
      }
    }
    
    public bool Equals(VendorSymbolPolicy obj) {
      if (this == null) {
        return obj == null;
      }
      else {
        if (obj == null) {
          return false;
        }
        else {
          // Equality by tag means two separately constructed instances with the same tag are
          // equal, even though they are different references.
          return this._tag == obj._tag;
        }
      }
    }
    
    /// <summary>
    /// Routes through the typed Equals after a type test, so non-union arguments are never cast.
    /// </summary>
    public sealed override bool Equals(object obj) {
      VendorSymbolPolicy candidate;
      if ((obj is VendorSymbolPolicy)) {
        candidate = ((VendorSymbolPolicy)obj);
      }
      else {
        candidate = null;
      }
      if (candidate != null) {
        VendorSymbolPolicy other = candidate;
        return this.Equals(other);
      }
      else {
        return false;
      }
    }
}
}
