/*
 * Defines the RllAoiDef record and several curried function relays, and begins the
 * RockwellL5xScanRunner scan state with one XML default-value helper. RllAoiDef bundles a name,
 * three lists of (string, string, ScalarValue) entries and a list of rung rows. It supports
 * structural equality, hashing and ordering over all five of those values. Each relay class holds
 * an inner F# function and forwards calls to it, wrapping every partial result so that
 * multi-argument application still yields FSharpFunc objects. The runner keeps its definitions,
 * routines and committed and pending values in F# maps and lists, which are immutable, so updating
 * any of them means assigning a new map or list to the field.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using Microsoft.FSharp.Reflection;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
  /// <summary>
  /// Record whose five fields are set once by the constructor and read through the properties
  /// below; equality, hashing and ordering all walk those same five fields. Each parameter or tag
  /// entry is a tuple of two strings and a ScalarValue, and each rung row is a list of RllNode.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class RllAoiDef : IEquatable<RllAoiDef>, IStructuralEquatable, IComparable<RllAoiDef>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string AoiName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Tuple<string, string, ScalarValue>> InParamItems;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Tuple<string, string, ScalarValue>> OutParamItems;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Tuple<string, string, ScalarValue>> LocalTagItems;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<FSharpList<RllNode>> RungRows;

    /// <summary>
    /// The CompilationMapping index gives this property's position among the record fields, and F#
    /// reflection and "%+A" printing follow that position: Name is 0, then InParams, OutParams,
    /// LocalTags and Rungs as 1 to 4.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string Name
    {
      [DebuggerNonUserCode]
      get
      {
        return AoiName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal FSharpList<Tuple<string, string, ScalarValue>> InParams
    {
      [DebuggerNonUserCode]
      get
      {
        return InParamItems;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal FSharpList<Tuple<string, string, ScalarValue>> OutParams
    {
      [DebuggerNonUserCode]
      get
      {
        return OutParamItems;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    internal FSharpList<Tuple<string, string, ScalarValue>> LocalTags
    {
      [DebuggerNonUserCode]
      get
      {
        return LocalTagItems;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    internal FSharpList<FSharpList<RllNode>> Rungs
    {
      [DebuggerNonUserCode]
      get
      {
        return RungRows;
      }
    }

    /// <summary>
    /// DynamicDependency tells the trimmer to keep this type's public and non-public fields and
    /// properties, because reflection-based printing and comparison reach them without any direct
    /// reference.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields, typeof(RllAoiDef))]
    internal RllAoiDef(string name, FSharpList<Tuple<string, string, ScalarValue>> inParams, FSharpList<Tuple<string, string, ScalarValue>> outParams, FSharpList<Tuple<string, string, ScalarValue>> localTags, FSharpList<FSharpList<RllNode>> rungs)
    {
      AoiName = name;
      InParamItems = inParams;
      OutParamItems = outParams;
      LocalTagItems = localTags;
      RungRows = rungs;
    }

    public override string ToString()
    {
      // "%+A" is F# structured formatting, so the result lists every field with its name, and the
      // nested lists and ScalarValues are rendered recursively.
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RllAoiDef, string>, Unit, string, string>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Ordering puts null before any instance. Names are compared first with ordinal,
    /// case-sensitive character codes, so "Alpha" against "Beta" is negative because 'A' is less
    /// than 'B'. Only equal names fall through to compareRllAoiDefRest for the remaining fields.
    /// </summary>
    public int CompareTo(RllAoiDef obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num = 0;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          num = string.CompareOrdinal(AoiName, obj.AoiName);
          if (num < 0)
          {
            return num;
          }
          else if (num > 0)
          {
            return num;
          }
          else
          {
            return ArtifactScanVendor.compareRllAoiDefRest(this, obj, null);
          }
        }
        else
        {
          return 1;
        }
      }
      else if (obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    public int CompareTo(object obj)
    {
      // The explicit cast throws InvalidCastException for an argument of another type. A null
      // argument casts to null and takes the "obj is null" branch, giving 1.
      return CompareTo((RllAoiDef)obj);
    }

    /// <summary>
    /// The comparer-aware ordering returns at once only when the name comparison is negative. A
    /// zero or positive name result b is handed, together with comp, to compareRllAoiDefRestWith,
    /// which produces the final value.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      RllAoiDef a = (RllAoiDef)obj;
      if (this != null)
      {
        if ((RllAoiDef)obj != null)
        {
          int b = string.CompareOrdinal(AoiName, a.AoiName);
          if (b < 0)
          {
            return b;
          }
          else
          {
            return ArtifactScanVendor.compareRllAoiDefRestWith(comp, this, a, b, null);
          }
        }
        else
        {
          return 1;
        }
      }
      else if ((RllAoiDef)obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Folds the field hashes in reverse declaration order, starting from 0: RungRows,
    /// LocalTagItems, OutParamItems, InParamItems, then AoiName. Each step computes constant +
    /// (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)), so the first step is simply the constant
    /// plus the RungRows hash. The int arithmetic is unchecked and wraps on overflow instead of
    /// throwing.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        // The lists are hashed through comp, so every nested tuple and ScalarValue is hashed with
        // the same comparer.
        num = -1640531527 + (RungRows.GetHashCode(comp) + ((((num << 6) + (num >> 2)))));
        num = -1640531527 + (LocalTagItems.GetHashCode(comp) + ((((num << 6) + (num >> 2)))));
        num = -1640531527 + (OutParamItems.GetHashCode(comp) + ((((num << 6) + (num >> 2)))));
        num = -1640531527 + (InParamItems.GetHashCode(comp) + ((((num << 6) + (num >> 2)))));
        int arg00 = -1640531527;
        string arg10 = AoiName;
        int arg20;
        // A null name contributes 0 instead of throwing.
        if (arg10 == null)
        {
          arg20 = 0;
        }
        else
        {
          arg20 = (arg10).GetHashCode();
        }

        num = arg00 + (arg20 + ((((num << 6) + (num >> 2)))));
        return num;
      }
      else
      {
        return 0;
      }
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
      // The default hash uses F#'s GenericEqualityComparer, so nested values hash structurally
      // rather than by reference.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the fields in the same order as the hash (name, then inputs, outputs, local tags and
    /// rungs) and returns false at the first mismatch. Names use string.Equals, which is ordinal
    /// and case-sensitive. Two nulls are equal.
    /// </summary>
    internal bool Equals(RllAoiDef obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(AoiName, obj.AoiName))
          {
            FSharpList<Tuple<string, string, ScalarValue>> arg00_ = InParamItems;
            FSharpList<Tuple<string, string, ScalarValue>> arg10_ = obj.InParamItems;
            if (arg00_.Equals(arg10_, comp))
            {
              arg00_ = OutParamItems;
              arg10_ = obj.OutParamItems;
              if (arg00_.Equals(arg10_, comp))
              {
                arg00_ = LocalTagItems;
                arg10_ = obj.LocalTagItems;
                if (arg00_.Equals(arg10_, comp))
                {
                  FSharpList<FSharpList<RllNode>> arg00 = RungRows;
                  FSharpList<FSharpList<RllNode>> arg10 = obj.RungRows;
                  return arg00.Equals(arg10, comp);
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return !(obj != null);
      }
    }

    [DebuggerHidden]
    public bool Equals(object obj, IEqualityComparer comp)
    {
      // The "as" cast turns a null argument or one of another type into a plain false instead of
      // an exception.
      RllAoiDef a = obj as RllAoiDef;
      if (a != null)
      {
        return Equals(a, comp);
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Same field order and short-circuiting as the comparer overload. The lists are compared with
    /// GenericEqualityERIntrinsic, whose equivalence-relation semantics treat a floating NaN nested
    /// anywhere inside as equal to itself.
    /// </summary>
    [DebuggerHidden]
    public bool Equals(RllAoiDef obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(AoiName, obj.AoiName))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, ScalarValue>>>(InParamItems, obj.InParamItems))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, ScalarValue>>>(OutParamItems, obj.OutParamItems))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, ScalarValue>>>(LocalTagItems, obj.LocalTagItems))
                {
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<FSharpList<RllNode>>>(RungRows, obj.RungRows);
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return !(obj != null);
      }
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
      RllAoiDef a = obj as RllAoiDef;
      if (a != null)
      {
        return Equals(a);
      }
      else
      {
        return false;
      }
    }
  }

  /// <summary>
  /// Pure relay: holds a string-to-string function and returns its result unchanged.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncWrapper3 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncWrapper3(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Two-argument string function. Applying the first string asks Outer for a closure and wraps it
  /// in StringFuncWrapper3, so f.Invoke("a").Invoke("b") yields exactly
  /// Outer.Invoke("a").Invoke("b").
  /// </summary>
  [Serializable]
  internal sealed class AoiTagScopeFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Outer;

    [DebuggerNonUserCode]
    internal AoiTagScopeFormatter(FSharpFunc<string, FSharpFunc<string, string>> outer)
    {
      this.Outer = outer;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> closure = Outer.Invoke(arg10);
      return new StringFuncWrapper3(closure);
    }
  }

  /// <summary>
  /// Holds a string-to-string function and passes each call straight through to it, like
  /// StringFuncWrapper3.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapter3 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncAdapter3(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Same two-stage shape as AoiTagScopeFormatter, but the partial result is wrapped in
  /// StringFuncAdapter3.
  /// </summary>
  [Serializable]
  internal sealed class AoiOutputScopeFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Outer;

    [DebuggerNonUserCode]
    internal AoiOutputScopeFormatter(FSharpFunc<string, FSharpFunc<string, string>> outer)
    {
      this.Outer = outer;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> closure = Outer.Invoke(arg10);
      return new StringFuncAdapter3(closure);
    }
  }

  /// <summary>
  /// Forwards a ScalarValue to the wrapped function and returns its string.
  /// </summary>
  [Serializable]
  internal sealed class ScalarToStringWrapper : FSharpFunc<ScalarValue, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<ScalarValue, string> Inner;

    [DebuggerNonUserCode]
    internal ScalarToStringWrapper(FSharpFunc<ScalarValue, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(ScalarValue arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Applies Outer to a string and wraps the resulting ScalarValue formatter, so
  /// f.Invoke(s).Invoke(v) equals Outer.Invoke(s).Invoke(v).
  /// </summary>
  [Serializable]
  internal sealed class StringToScalarFormatFactory : FSharpFunc<string, FSharpFunc<ScalarValue, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<ScalarValue, string>> Outer;

    [DebuggerNonUserCode]
    internal StringToScalarFormatFactory(FSharpFunc<string, FSharpFunc<ScalarValue, string>> outer)
    {
      this.Outer = outer;
    }

    public override FSharpFunc<ScalarValue, string> Invoke(string arg10)
    {
      FSharpFunc<ScalarValue, string> closure = Outer.Invoke(arg10);
      return new ScalarToStringWrapper(closure);
    }
  }

  /// <summary>
  /// ScalarValue-to-string relay with no added behaviour; StringToScalarFormatAdapter returns it.
  /// </summary>
  [Serializable]
  internal sealed class ScalarToStringAdapter : FSharpFunc<ScalarValue, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<ScalarValue, string> Inner;

    [DebuggerNonUserCode]
    internal ScalarToStringAdapter(FSharpFunc<ScalarValue, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(ScalarValue arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Same string-then-ScalarValue staging as StringToScalarFormatFactory, with
  /// ScalarToStringAdapter as the wrapper.
  /// </summary>
  [Serializable]
  internal sealed class StringToScalarFormatAdapter : FSharpFunc<string, FSharpFunc<ScalarValue, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<ScalarValue, string>> Outer;

    [DebuggerNonUserCode]
    internal StringToScalarFormatAdapter(FSharpFunc<string, FSharpFunc<ScalarValue, string>> outer)
    {
      this.Outer = outer;
    }

    public override FSharpFunc<ScalarValue, string> Invoke(string arg10)
    {
      FSharpFunc<ScalarValue, string> closure = Outer.Invoke(arg10);
      return new ScalarToStringAdapter(closure);
    }
  }

  /// <summary>
  /// Another plain ScalarValue-to-string relay; StringScalarFormatFactory returns it.
  /// </summary>
  [Serializable]
  internal sealed class ScalarFormatWrapper : FSharpFunc<ScalarValue, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<ScalarValue, string> Inner;

    [DebuggerNonUserCode]
    internal ScalarFormatWrapper(FSharpFunc<ScalarValue, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(ScalarValue arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Applies Outer to the string and returns the closure wrapped in ScalarFormatWrapper.
  /// </summary>
  [Serializable]
  internal sealed class StringScalarFormatFactory : FSharpFunc<string, FSharpFunc<ScalarValue, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<ScalarValue, string>> Outer;

    [DebuggerNonUserCode]
    internal StringScalarFormatFactory(FSharpFunc<string, FSharpFunc<ScalarValue, string>> outer)
    {
      this.Outer = outer;
    }

    public override FSharpFunc<ScalarValue, string> Invoke(string arg10)
    {
      FSharpFunc<ScalarValue, string> closure = Outer.Invoke(arg10);
      return new ScalarFormatWrapper(closure);
    }
  }

  /// <summary>
  /// Last stage of the string-int-int chain: forwards the final int to the wrapped function.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringWrapper2 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;

    [DebuggerNonUserCode]
    internal IntToStringWrapper2(FSharpFunc<int, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(int arg30)
    {
      return Inner.Invoke(arg30);
    }
  }

  /// <summary>
  /// Middle stage: applies Inner to the first int and wraps the closure in IntToStringWrapper2.
  /// </summary>
  [Serializable]
  internal sealed class IntCurryStringFactory : FSharpFunc<int, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;

    [DebuggerNonUserCode]
    internal IntCurryStringFactory(FSharpFunc<int, FSharpFunc<int, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<int, string> Invoke(int arg20)
    {
      FSharpFunc<int, string> closure = Inner.Invoke(arg20);
      return new IntToStringWrapper2(closure);
    }
  }

  /// <summary>
  /// Three-argument chain. Invoke(s) wraps Outer(s) in IntCurryStringFactory, whose Invoke(i) wraps
  /// the next closure in turn, so f.Invoke(s).Invoke(1).Invoke(2) returns
  /// Outer.Invoke(s).Invoke(1).Invoke(2).
  /// </summary>
  [Serializable]
  internal sealed class StringIntFormatFactory : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Outer;

    [DebuggerNonUserCode]
    internal StringIntFormatFactory(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> outer)
    {
      this.Outer = outer;
    }

    public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
    {
      FSharpFunc<int, FSharpFunc<int, string>> closure = Outer.Invoke(arg10);
      return new IntCurryStringFactory(closure);
    }
  }

  /// <summary>
  /// Forwards a string to the wrapped function; StringCurryRelay returns it.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncRelay2 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncRelay2(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string arg20)
    {
      return Inner.Invoke(arg20);
    }
  }

  /// <summary>
  /// Two-string relay with the same staging as AoiTagScopeFormatter, ending in StringFuncRelay2.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryRelay : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Outer;

    [DebuggerNonUserCode]
    internal StringCurryRelay(FSharpFunc<string, FSharpFunc<string, string>> outer)
    {
      this.Outer = outer;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> closure = Outer.Invoke(arg10);
      return new StringFuncRelay2(closure);
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  internal partial class RockwellL5xScanRunner : IArtifactScanRunner
  {
    /// <summary>
    /// RllAoiDef values keyed by string, held in an immutable FSharpMap.
    /// </summary>
    internal FSharpMap<string, RllAoiDef> aoiDefs;

    /// <summary>
    /// Unlike the F# maps around it, this is a mutable .NET Dictionary whose List values can be
    /// changed in place.
    /// </summary>
    internal Dictionary<string, List<string>> logixPtToValidTags;

    internal FSharpMap<string, string> globalTypes;

    internal string progName;

    /// <summary>
    /// Rung lists per string key, with the same list-of-rows shape as mainRungs and
    /// RllAoiDef.Rungs.
    /// </summary>
    internal FSharpMap<string, FSharpList<FSharpList<RllNode>>> routines;

    internal FSharpList<FSharpList<RllNode>> mainRungs;

    /// <summary>
    /// ScalarValues keyed by string in an immutable map, so changing one value means replacing the
    /// whole field.
    /// </summary>
    internal FSharpMap<string, ScalarValue> committedGlobals;

    /// <summary>
    /// Each string key maps to a tuple of a string and its own ScalarValue map.
    /// </summary>
    internal FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> committedAois;

    /// <summary>
    /// Same shape as committedAois, wrapped in an F# option; a null field value is None.
    /// </summary>
    internal FSharpOption<FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>> pendingAoiSnap;

    /// <summary>
    /// 64-bit counter field.
    /// </summary>
    internal long scanIdx;

    internal object gate;

    string IArtifactScanRunner.ProgramName
    {
      [DebuggerNonUserCode]
      get
      {
        return progName;
      }
    }

    /// <summary>
    /// Constant reported to IArtifactScanRunner callers; it is the same string for every instance.
    /// </summary>
    string IArtifactScanRunner.BackendKind
    {
      [DebuggerNonUserCode]
      get
      {
        return "ROCKWELL_L5X_RLL_SCAN";
      }
    }

    /// <summary>
    /// Constant 0 for every instance of this runner.
    /// </summary>
    int IArtifactScanRunner.UsesModelStep
    {
      [DebuggerNonUserCode]
      get
      {
        return 0;
      }
    }

    /// <summary>
    /// CompilationArgumentCounts marks the two parameters as separate curried groups for F#
    /// callers. Takes the first "DataValue" descendant of parentEl, reads its "Value" attribute and
    /// passes that text, or None, to parseOptionalInitScalar together with dt.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal ScalarValue parseDecoratedDefault(XElement parentEl, string dt)
    {
      FSharpOption<XElement> dataValueEl = ListModule.TryHead(ArtifactScanVendor.xDesc(parentEl, "DataValue"));
      FSharpOption<string> rawValue;
      // F# None is null at runtime, so a null here means parentEl has no "DataValue" descendant.
      if (dataValueEl != null)
      {
        rawValue = ArtifactScanVendor.xAttr(dataValueEl.Value, "Value");
      }
      else
      {
        rawValue = null;
      }

      // An empty string-to-int map is passed, so parsing has no entries from that map to draw on.
      return ArtifactScanVendor.parseOptionalInitScalar(dt, MapModule.Empty<string, int>(), rawValue);
    }
  }

  [Serializable]
  internal sealed partial class InputParameterReader : FSharpFunc<XElement, Tuple<string, string, ScalarValue>>
  {
    /// <summary>
    /// Runner instance captured by this XElement-to-tuple function; the tuple it produces has the
    /// same (string, string, ScalarValue) shape as RllAoiDef.InParams entries.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RockwellL5xScanRunner @this;
  }
}
