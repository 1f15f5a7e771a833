/*
 * Defines ParsedWithCallStructure, an F# record that bundles an optional SdfDocument, a list of
 * Diagnostic values and a CallStructureCapture into one value. Its equality, hashing and ordering
 * check sdf, then diagnostics, then the capture, and hand the final step to the capture's own
 * structural members. The default overloads use F# generic comparison or equality, while the
 * comparer overloads pass the caller's comparer through to every part. As a result, a comparer
 * supplied at this level reaches the capture's node, edge and issue lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core
{
  /// <summary>
  /// Record holding an optional SdfDocument, a Diagnostic list and a CallStructureCapture, with
  /// structural equality, hashing and ordering over those three fields in that order.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class ParsedWithCallStructure : IEquatable<ParsedWithCallStructure>, IStructuralEquatable, IComparable<ParsedWithCallStructure>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// None is valid here, because every member reaches sdf through the F# generic intrinsics. The
    /// diagnostics and callStructure fields have methods called on them directly when comparing and
    /// hashing, so they must be non-null there.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<SdfDocument> sdf;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Diagnostic> diagnostics;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal CallStructureCapture callStructure;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FSharpOption<SdfDocument> Sdf
    {
      [DebuggerNonUserCode]
      get
      {
        return this.sdf;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpList<Diagnostic> Diagnostics
    {
      [DebuggerNonUserCode]
      get
      {
        return this.diagnostics;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public CallStructureCapture CallStructure
    {
      [DebuggerNonUserCode]
      get
      {
        return this.callStructure;
      }
    }

    /// <summary>
    /// Keeps the given references, so the capture and its lists are the same instances the caller
    /// passed, not copies.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParsedWithCallStructure))]
    public ParsedWithCallStructure(FSharpOption<SdfDocument> sdf, FSharpList<Diagnostic> diagnostics, CallStructureCapture callStructure)
    {
      this.sdf = sdf;
      this.diagnostics = diagnostics;
      this.callStructure = callStructure;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ParsedWithCallStructure, string>, Unit, string, string, ParsedWithCallStructure>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by sdf, then diagnostics, then the capture, returning the first non-zero result. None
    /// for sdf sorts before any Some, so a value without a document precedes one with a document
    /// whatever its diagnostics hold.
    /// </summary>
    public int CompareTo(ParsedWithCallStructure obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int sdfResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SdfDocument>>(LanguagePrimitives.GenericComparer, this.sdf, obj.sdf);
          if (sdfResult < 0)
          {
            return sdfResult;
          }
          if (sdfResult > 0)
          {
            return sdfResult;
          }
          int diagnosticsResult;
          // The generic comparer is passed into the diagnostics list so that each Diagnostic is
          // compared structurally.
          IComparer comparer = LanguagePrimitives.GenericComparer;
          FSharpList<Diagnostic> ownDiagnostics = this.diagnostics;
          FSharpList<Diagnostic> otherDiagnostics = obj.diagnostics;
          diagnosticsResult = ownDiagnostics.CompareTo((object)otherDiagnostics, comparer);
          if (diagnosticsResult < 0)
          {
            return diagnosticsResult;
          }
          if (diagnosticsResult > 0)
          {
            return diagnosticsResult;
          }
          comparer = LanguagePrimitives.GenericComparer;
          CallStructureCapture ownCapture = this.callStructure;
          CallStructureCapture otherCapture = obj.callStructure;
          // Calls the capture's IStructuralComparable overload, so the generic comparer reaches
          // its node, edge and issue lists.
          return ownCapture.CompareTo((object)otherCapture, comparer);
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// The explicit cast throws InvalidCastException for another type; null passes the cast and
    /// gives 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((ParsedWithCallStructure)obj);
    }

    /// <summary>
    /// Uses the same order as the typed CompareTo, with the caller's comparer passed to sdf,
    /// diagnostics and the capture.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      ParsedWithCallStructure parsedWithCallStructure = (ParsedWithCallStructure)obj;
      if (this != null)
      {
        if ((ParsedWithCallStructure)obj != null)
        {
          int sdfResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SdfDocument>>(comp, this.sdf, parsedWithCallStructure.sdf);
          if (sdfResult < 0)
          {
            return sdfResult;
          }
          if (sdfResult > 0)
          {
            return sdfResult;
          }
          int diagnosticsResult;
          FSharpList<Diagnostic> ownDiagnostics = this.diagnostics;
          FSharpList<Diagnostic> otherDiagnostics = parsedWithCallStructure.diagnostics;
          diagnosticsResult = ownDiagnostics.CompareTo((object)otherDiagnostics, comp);
          if (diagnosticsResult < 0)
          {
            return diagnosticsResult;
          }
          if (diagnosticsResult > 0)
          {
            return diagnosticsResult;
          }
          CallStructureCapture ownCapture = this.callStructure;
          CallStructureCapture otherCapture = parsedWithCallStructure.callStructure;
          return ownCapture.CompareTo((object)otherCapture, comp);
        }
        return 1;
      }
      if ((ParsedWithCallStructure)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Hashes callStructure, then diagnostics, then sdf, which is the reverse of declaration order,
    /// using the same constant-and-shift mixing as the capture records. The comparer comp is handed
    /// to each part, so the capture hashes its own lists with it as well.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        hash = -1640531527 + (this.callStructure.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (this.diagnostics.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<SdfDocument>>(comp, this.sdf) + ((hash << 6) + (hash >> 2)));
        return hash;
      }
      return 0;
    }

    /// <summary>
    /// Passes the F# generic equality comparer into the structural overload.
    /// </summary>
    public override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks sdf, diagnostics and the capture in that order under comp and stops at the first
    /// mismatch. A null argument gives false.
    /// </summary>
    public bool Equals(ParsedWithCallStructure obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<SdfDocument>>(comp, this.sdf, obj.sdf))
          {
            FSharpList<Diagnostic> ownDiagnostics = this.diagnostics;
            FSharpList<Diagnostic> otherDiagnostics = obj.diagnostics;
            if (ownDiagnostics.Equals((object)otherDiagnostics, comp))
            {
              CallStructureCapture ownCapture = this.callStructure;
              CallStructureCapture otherCapture = obj.callStructure;
              return ownCapture.Equals(otherCapture, comp);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// The as-cast makes null or another type give false instead of throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      ParsedWithCallStructure parsedWithCallStructure = this;
      ParsedWithCallStructure parsedWithCallStructure2 = obj as ParsedWithCallStructure;
      if (parsedWithCallStructure2 != null)
      {
        return parsedWithCallStructure.Equals(parsedWithCallStructure2, comp);
      }
      return false;
    }

    /// <summary>
    /// Default equality uses F# generic equality for sdf and diagnostics and the capture's typed
    /// Equals, so the strings inside the capture are matched ordinally.
    /// </summary>
    public bool Equals(ParsedWithCallStructure obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<SdfDocument>>(this.sdf, obj.sdf))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Diagnostic>>(this.diagnostics, obj.diagnostics))
            {
              // A null callStructure on this instance would throw here, while a null one on the
              // argument gives false.
              return this.callStructure.Equals(obj.callStructure);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Routes through the typed Equals; null or another type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
      ParsedWithCallStructure parsedWithCallStructure = obj as ParsedWithCallStructure;
      if (parsedWithCallStructure != null)
      {
        return this.Equals(parsedWithCallStructure);
      }
      return false;
    }
  }
}
