/*
 * Defines two record types that carry origin data, each with structural equality, ordering and
 * hashing. WorkInstanceOrigin holds names, a pair of WorkDecl values, two integer coordinate lists
 * and a string-to-int map. ExpressionOrigin holds integer positions, several strings, a list of
 * names, optional values and a token array. Comparison and equality walk the fields in declaration
 * order and stop at the first difference, while hashing folds the fields in the reverse order. For
 * ExpressionOrigin, the later stages of comparing, equating and hashing are handed to cyc, cye,
 * cyf and cyg.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core;

public static partial class CoreEngine
{
  /// <summary>
  /// Record of seven fields. CompareTo returns 0 only when all seven fields tie under the comparer
  /// in use, and Equals is true only when all seven match.
  /// </summary>
  [Serializable, CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class WorkInstanceOrigin : IEquatable<WorkInstanceOrigin>, IStructuralEquatable, IComparable<WorkInstanceOrigin>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// First sort key, compared ordinally by character code with no culture rules, so "Z" (90)
    /// sorts before "a" (97); it is also the last value mixed into the hash.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string systemName;
    /// <summary>
    /// Optional name and the second sort key; None sorts before any Some value and equals only
    /// None.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> flowName;
    /// <summary>
    /// Third sort key, compared, equated and hashed by calling WorkDecl's own interface methods on
    /// this value directly, so it must be non-null whenever those operations run.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal WorkDecl sourceWork;
    /// <summary>
    /// Lists of ints compare element by element, and a list that is a prefix of another sorts
    /// first, e.g. [1;2] &lt; [1;2;0] &lt; [1;3].
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<int> systemCoordinates;
    /// <summary>
    /// Compared after systemCoordinates, so it only separates origins that already tie on system
    /// name, flow name, source work and system coordinates.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<int> workCoordinates;
    /// <summary>
    /// F# maps compare and equate by their key-ordered entries, so two maps built in different
    /// insertion orders with the same entries are equal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string, int> bindings;
    /// <summary>
    /// Last sort key and first value mixed into the hash; like sourceWork, its methods are called
    /// on it directly, so it must be non-null for comparison, equality and hashing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal WorkDecl work;
    /// <summary>
    /// Read-only accessors; the Field index in each CompilationMapping, 0 to 6, records the field's
    /// position, which F# reflection uses to rebuild the record's field order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string SystemName
    {
      [DebuggerNonUserCode]
      get
      {
        return this.systemName;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal FSharpOption<string> FlowName
    {
      [DebuggerNonUserCode]
      get
      {
        return this.flowName;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal WorkDecl SourceWork
    {
      [DebuggerNonUserCode]
      get
      {
        return this.sourceWork;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    internal FSharpList<int> SystemCoordinates
    {
      [DebuggerNonUserCode]
      get
      {
        return this.systemCoordinates;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    internal FSharpList<int> WorkCoordinates
    {
      [DebuggerNonUserCode]
      get
      {
        return this.workCoordinates;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    internal FSharpMap<string, int> Bindings
    {
      [DebuggerNonUserCode]
      get
      {
        return this.bindings;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    internal WorkDecl Work
    {
      [DebuggerNonUserCode]
      get
      {
        return this.work;
      }
    }
    /// <summary>
    /// Stores each argument as given, with no checks, so null WorkDecl values are accepted here and
    /// only surface when comparison, equality or hashing calls methods on them; DynamicDependency
    /// keeps the fields and properties from being trimmed for reflection-based use such as
    /// printing.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkInstanceOrigin))]
    internal WorkInstanceOrigin(string systemName, FSharpOption<string> flowName, WorkDecl sourceWork, FSharpList<int> systemCoordinates, FSharpList<int> workCoordinates, FSharpMap<string, int> bindings, WorkDecl work)
    {
      this.systemName = systemName;
      this.flowName = flowName;
      this.sourceWork = sourceWork;
      this.systemCoordinates = systemCoordinates;
      this.workCoordinates = workCoordinates;
      this.bindings = bindings;
      this.work = work;
    }
    /// <summary>
    /// Formats through F#'s structured %+A printer; the + flag makes it show the fields even though
    /// the record's representation is non-public.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkInstanceOrigin, string>>((PrintfFormat<FSharpFunc<WorkInstanceOrigin, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<WorkInstanceOrigin, string>, Unit, string, string, WorkInstanceOrigin>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Orders lexicographically over the seven fields in declaration order and returns the first
    /// nonzero result; every nested comparison uses the library's GenericComparer.
    /// </summary>
    public int CompareTo(WorkInstanceOrigin obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int res0;
          IComparer comp = LanguagePrimitives.GenericComparer;
          // The ordinal result can be any negative or positive int, not just -1 or 1, so callers
          // must test only its sign.
          res0 = string.CompareOrdinal(this.systemName, obj.systemName);
          if (res0 < 0)
          {
            return res0;
          }
          else if (res0 > 0)
          {
            return res0;
          }
          int res1;
          // Option comparison: None against Some gives a negative result, and two Some values
          // compare their strings.
          res1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this.flowName, obj.flowName);
          if (res1 < 0)
          {
            return res1;
          }
          else if (res1 > 0)
          {
            return res1;
          }
          comp = LanguagePrimitives.GenericComparer;
          int res2;
          WorkDecl x0 = this.sourceWork;
          WorkDecl y0 = obj.sourceWork;
          // Delegates to WorkDecl's structural comparison; a null y0 is passed through to it
          // unchanged.
          res2 = ((IStructuralComparable)x0).CompareTo((object)y0, comp);
          if (res2 < 0)
          {
            return res2;
          }
          else if (res2 > 0)
          {
            return res2;
          }
          comp = LanguagePrimitives.GenericComparer;
          int res3;
          FSharpList<int> x1 = this.systemCoordinates;
          FSharpList<int> y1 = obj.systemCoordinates;
          res3 = ((IStructuralComparable)x1).CompareTo((object)y1, comp);
          if (res3 < 0)
          {
            return res3;
          }
          else if (res3 > 0)
          {
            return res3;
          }
          comp = LanguagePrimitives.GenericComparer;
          int res4;
          FSharpList<int> x2 = this.workCoordinates;
          FSharpList<int> y2 = obj.workCoordinates;
          res4 = ((IStructuralComparable)x2).CompareTo((object)y2, comp);
          if (res4 < 0)
          {
            return res4;
          }
          else if (res4 > 0)
          {
            return res4;
          }
          int res5;
          // Maps compare entry by entry in key order, so the smallest differing key decides the
          // result.
          res5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(LanguagePrimitives.GenericComparer, this.bindings, obj.bindings);
          if (res5 < 0)
          {
            return res5;
          }
          else if (res5 > 0)
          {
            return res5;
          }
          comp = LanguagePrimitives.GenericComparer;
          WorkDecl x3 = this.work;
          WorkDecl y3 = obj.work;
          // Reached only when the first six fields tie, so the work comparison alone decides the
          // final ordering.
          return ((IStructuralComparable)x3).CompareTo((object)y3, comp);
        }
        else
        {
          // A null argument sorts before any instance, so a non-null record compares as greater.
          return 1;
        }
      }
      else
      {
        // Mirrors the branch above: null against an instance gives -1, and null against null gives
        // 0.
        if (obj != null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }
    }
    /// <summary>
    /// Casts without a type test, so an argument of another type throws InvalidCastException, while
    /// null reaches the typed overload and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((WorkInstanceOrigin)obj);
    }
    /// <summary>
    /// Uses the same field order as the typed CompareTo but passes the caller's comparer to the
    /// option, the WorkDecls, the lists and the map; systemName stays ordinal whatever comp is.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      // Throws InvalidCastException for an argument of another type; null is handled by the
      // branches below.
      WorkInstanceOrigin other = (WorkInstanceOrigin)obj;
      if (this != null)
      {
        if ((WorkInstanceOrigin)obj != null)
        {
          int res0;
          res0 = string.CompareOrdinal(this.systemName, other.systemName);
          if (res0 < 0)
          {
            return res0;
          }
          else if (res0 > 0)
          {
            return res0;
          }
          int res1;
          res1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.flowName, other.flowName);
          if (res1 < 0)
          {
            return res1;
          }
          else if (res1 > 0)
          {
            return res1;
          }
          int res2;
          WorkDecl x0 = this.sourceWork;
          WorkDecl y0 = other.sourceWork;
          res2 = ((IStructuralComparable)x0).CompareTo((object)y0, comp);
          if (res2 < 0)
          {
            return res2;
          }
          else if (res2 > 0)
          {
            return res2;
          }
          int res3;
          FSharpList<int> x1 = this.systemCoordinates;
          FSharpList<int> y1 = other.systemCoordinates;
          res3 = ((IStructuralComparable)x1).CompareTo((object)y1, comp);
          if (res3 < 0)
          {
            return res3;
          }
          else if (res3 > 0)
          {
            return res3;
          }
          int res4;
          FSharpList<int> x2 = this.workCoordinates;
          FSharpList<int> y2 = other.workCoordinates;
          res4 = ((IStructuralComparable)x2).CompareTo((object)y2, comp);
          if (res4 < 0)
          {
            return res4;
          }
          else if (res4 > 0)
          {
            return res4;
          }
          int res5;
          res5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.bindings, other.bindings);
          if (res5 < 0)
          {
            return res5;
          }
          else if (res5 > 0)
          {
            return res5;
          }
          WorkDecl x3 = this.work;
          WorkDecl y3 = other.work;
          return ((IStructuralComparable)x3).CompareTo((object)y3, comp);
        }
        else
        {
          return 1;
        }
      }
      else
      {
        if ((WorkInstanceOrigin)obj != null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }
    }
    /// <summary>
    /// Folds the fields into one int, starting from 0, in reverse declaration order: each step adds
    /// a fixed constant, the field's hash, and the previous value shifted left by 6 plus shifted
    /// right by 2, so each field's effect spreads into later steps.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        // Because num is 0, both shift terms are 0 and num1 is just -1640531527 plus work's hash;
        // the chain then carries that value into every later step.
        int num1 = -1640531527 + (((IStructuralEquatable)this.work).GetHashCode(comp) + (((int)num << 6) + (num >> 2)));
        int num2 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.bindings) + (((int)num1 << 6) + (num1 >> 2)));
        int num3 = -1640531527 + (((IStructuralEquatable)this.workCoordinates).GetHashCode(comp) + (((int)num2 << 6) + (num2 >> 2)));
        int num4 = -1640531527 + (((IStructuralEquatable)this.systemCoordinates).GetHashCode(comp) + (((int)num3 << 6) + (num3 >> 2)));
        int num5 = -1640531527 + (((IStructuralEquatable)this.sourceWork).GetHashCode(comp) + (((int)num4 << 6) + (num4 >> 2)));
        int num6 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.flowName) + (((int)num5 << 6) + (num5 >> 2)));
        // systemName is hashed with string.GetHashCode rather than comp, and a null name
        // contributes 0.
        int num7 = -1640531527 + ((this.systemName != null ? this.systemName.GetHashCode() : 0) + (((int)num6 << 6) + (num6 >> 2)));
        return num7;
      }
      else
      {
        return 0;
      }
    }
    /// <summary>
    /// Delegates to the comparer overload with F#'s GenericEqualityComparer.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Checks the fields in declaration order and returns false at the first mismatch; systemName
    /// uses static string.Equals, which is ordinal and case-sensitive, and the remaining fields use
    /// comp.
    /// </summary>
    internal bool Equals(WorkInstanceOrigin obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.systemName, obj.systemName))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.flowName, obj.flowName))
            {
              WorkDecl x0 = this.sourceWork;
              WorkDecl y0 = obj.sourceWork;
              // Calls Equals on this record's sourceWork, so it must be non-null; y0 may be null
              // and is passed through as is.
              if (((IStructuralEquatable)x0).Equals((object)y0, comp))
              {
                FSharpList<int> x1 = this.systemCoordinates;
                FSharpList<int> y1 = obj.systemCoordinates;
                if (((IStructuralEquatable)x1).Equals((object)y1, comp))
                {
                  FSharpList<int> x2 = this.workCoordinates;
                  FSharpList<int> y2 = obj.workCoordinates;
                  if (((IStructuralEquatable)x2).Equals((object)y2, comp))
                  {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.bindings, obj.bindings))
                    {
                      WorkDecl x3 = this.work;
                      WorkDecl y3 = obj.work;
                      return ((IStructuralEquatable)x3).Equals((object)y3, comp);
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
        return obj == null;
      }
    }
    /// <summary>
    /// Returns false for null or an object of any other type without consulting comp; otherwise it
    /// uses the typed comparer overload.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      WorkInstanceOrigin this1 = this;
      WorkInstanceOrigin other = obj as WorkInstanceOrigin;
      if (other != null)
      {
        return this1.Equals(other, comp);
      }
      else
      {
        return false;
      }
    }
    /// <summary>
    /// Same field order and short-circuit as the comparer overload, but with no comparer: the
    /// option, the lists and the map use F#'s default structural equality, and both WorkDecls use
    /// IEquatable&lt;WorkDecl&gt;.Equals.
    /// </summary>
    public bool Equals(WorkInstanceOrigin obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.systemName, obj.systemName))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.flowName, obj.flowName))
            {
              // Calls Equals on this record's sourceWork, so that value must be non-null;
              // obj.sourceWork is passed through even if it is null.
              if (((IEquatable<WorkDecl>)this.sourceWork).Equals(obj.sourceWork))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(this.systemCoordinates, obj.systemCoordinates))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(this.workCoordinates, obj.workCoordinates))
                  {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(this.bindings, obj.bindings))
                    {
                      return ((IEquatable<WorkDecl>)this.work).Equals(obj.work);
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
        return obj == null;
      }
    }
    /// <summary>
    /// Returns false for null and for objects of other types, then applies the typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      WorkInstanceOrigin obj0 = obj as WorkInstanceOrigin;
      if (obj0 != null)
      {
        return this.Equals(obj0);
      }
      else
      {
        return false;
      }
    }
  }
  [Serializable, CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed partial class ExpressionOrigin : IEquatable<ExpressionOrigin>, IStructuralEquatable, IComparable<ExpressionOrigin>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// ExpressionOrigin's first sort key, compared with the sign-only integer test in CompareTo.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int systemIndex;
    /// <summary>
    /// Second sort key; None sorts before any Some index.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<int> flowIndex;
    /// <summary>
    /// Third sort key; CompareTo handles it inline before handing the remaining work to cyc or cye.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int workOrder;
    /// <summary>
    /// In Equals it is checked right after workOrder; in CompareTo it is not compared inline, so
    /// its effect on ordering depends on cyc and cye.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<int> callOrdinal;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string kind;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string path;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string scopePath;
    /// <summary>
    /// F# list of names; it is read only by the helper methods, since no inline comparison here
    /// touches it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> boundNames;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> targetField;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<GuardExpressions.ScalarType> expectedScalarType;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<Tok> fallbackToken;
    /// <summary>
    /// Token array; the Tokens getter returns this same array, so writing through the returned
    /// reference changes this record.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Tok[] tokens;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal int SystemIndex
    {
      [DebuggerNonUserCode]
      get
      {
        return this.systemIndex;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal FSharpOption<int> FlowIndex
    {
      [DebuggerNonUserCode]
      get
      {
        return this.flowIndex;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal int WorkOrder
    {
      [DebuggerNonUserCode]
      get
      {
        return this.workOrder;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    internal FSharpOption<int> CallOrdinal
    {
      [DebuggerNonUserCode]
      get
      {
        return this.callOrdinal;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    internal string Kind
    {
      [DebuggerNonUserCode]
      get
      {
        return this.kind;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    internal string Path
    {
      [DebuggerNonUserCode]
      get
      {
        return this.path;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    internal string ScopePath
    {
      [DebuggerNonUserCode]
      get
      {
        return this.scopePath;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    internal FSharpList<string> BoundNames
    {
      [DebuggerNonUserCode]
      get
      {
        return this.boundNames;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    internal FSharpOption<string> TargetField
    {
      [DebuggerNonUserCode]
      get
      {
        return this.targetField;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    internal FSharpOption<GuardExpressions.ScalarType> ExpectedScalarType
    {
      [DebuggerNonUserCode]
      get
      {
        return this.expectedScalarType;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    internal FSharpOption<Tok> FallbackToken
    {
      [DebuggerNonUserCode]
      get
      {
        return this.fallbackToken;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    internal Tok[] Tokens
    {
      [DebuggerNonUserCode]
      get
      {
        return this.tokens;
      }
    }
    /// <summary>
    /// Stores all twelve arguments as given with no checks; DynamicDependency keeps the fields and
    /// properties from being trimmed for reflection-based use such as %+A printing.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExpressionOrigin))]
    internal ExpressionOrigin(int systemIndex, FSharpOption<int> flowIndex, int workOrder, FSharpOption<int> callOrdinal, string kind, string path, string scopePath, FSharpList<string> boundNames, FSharpOption<string> targetField, FSharpOption<GuardExpressions.ScalarType> expectedScalarType, FSharpOption<Tok> fallbackToken, Tok[] tokens)
    {
      this.systemIndex = systemIndex;
      this.flowIndex = flowIndex;
      this.workOrder = workOrder;
      this.callOrdinal = callOrdinal;
      this.kind = kind;
      this.path = path;
      this.scopePath = scopePath;
      this.boundNames = boundNames;
      this.targetField = targetField;
      this.expectedScalarType = expectedScalarType;
      this.fallbackToken = fallbackToken;
      this.tokens = tokens;
    }
    public override string ToString()
    {
      // Structured %+A output, with the + flag showing the fields of the non-public
      // representation.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ExpressionOrigin, string>>((PrintfFormat<FSharpFunc<ExpressionOrigin, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<ExpressionOrigin, string>, Unit, string, string, ExpressionOrigin>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Compares systemIndex, flowIndex and workOrder inline in that order; any later tie-breaking
    /// comes from cyc.
    /// </summary>
    public int CompareTo(ExpressionOrigin obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int res0;
          IComparer comp = LanguagePrimitives.GenericComparer;
          int x0 = this.systemIndex;
          int y0 = obj.systemIndex;
          // This yields exactly -1, 0 or 1 and cannot overflow the way x0 - y0 could; e.g. x0 = 3
          // and y0 = 7 gives 0 - 1 = -1.
          res0 = (x0 > y0 ? 1 : 0) - (x0 < y0 ? 1 : 0);
          if (res0 < 0)
          {
            return res0;
          }
          else if (res0 > 0)
          {
            return res0;
          }
          int res1;
          // Option comparison with the default GenericComparer; None sorts before Some, and two
          // Some values compare their ints.
          res1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, this.flowIndex, obj.flowIndex);
          if (res1 < 0)
          {
            return res1;
          }
          else if (res1 > 0)
          {
            return res1;
          }
          comp = LanguagePrimitives.GenericComparer;
          int res2;
          int x1 = this.workOrder;
          int y1 = obj.workOrder;
          res2 = (x1 > y1 ? 1 : 0) - (x1 < y1 ? 1 : 0);
          if (res2 < 0)
          {
            return res2;
          }
          else
          {
            // A negative workOrder result returns at once; a zero or positive res2 is passed to
            // cyc together with both records and null, so cyc produces the result in those cases.
            return cyc(this, obj, res2, null);
          }
        }
        else
        {
          // A null argument sorts first, so any instance compares as greater.
          return 1;
        }
      }
      else
      {
        if (obj != null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }
    }
    /// <summary>
    /// Casts without a type test, so an argument of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((ExpressionOrigin)obj);
    }
    /// <summary>
    /// Same inline keys as the typed CompareTo, but flowIndex uses the caller's comparer and that
    /// comparer is also handed to cye for the rest.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      ExpressionOrigin other = (ExpressionOrigin)obj;
      if (this != null)
      {
        if ((ExpressionOrigin)obj != null)
        {
          int res0;
          int x0 = this.systemIndex;
          int y0 = other.systemIndex;
          res0 = (x0 > y0 ? 1 : 0) - (x0 < y0 ? 1 : 0);
          if (res0 < 0)
          {
            return res0;
          }
          else if (res0 > 0)
          {
            return res0;
          }
          int res1;
          res1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, this.flowIndex, other.flowIndex);
          if (res1 < 0)
          {
            return res1;
          }
          else if (res1 > 0)
          {
            return res1;
          }
          int res2;
          int x1 = this.workOrder;
          int y1 = other.workOrder;
          res2 = (x1 > y1 ? 1 : 0) - (x1 < y1 ? 1 : 0);
          if (res2 < 0)
          {
            return res2;
          }
          else
          {
            // A zero or positive res2 goes to cye with comp, both records and null; its return
            // value is the final answer.
            return cye(comp, this, other, res2, null);
          }
        }
        else
        {
          return 1;
        }
      }
      else
      {
        if ((ExpressionOrigin)obj != null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }
    }
    /// <summary>
    /// The whole hash is computed by cyf from comp and this record; a null receiver gives 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return cyf(comp, this, null);
      }
      else
      {
        return 0;
      }
    }
    /// <summary>
    /// Delegates to the comparer overload with F#'s GenericEqualityComparer.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Checks systemIndex, flowIndex, workOrder and callOrdinal inline and returns false at the
    /// first mismatch; only when all four match does cyg decide the remaining fields with comp.
    /// </summary>
    internal bool Equals(ExpressionOrigin obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (this.systemIndex == obj.systemIndex)
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, this.flowIndex, obj.flowIndex))
            {
              if (this.workOrder == obj.workOrder)
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, this.callOrdinal, obj.callOrdinal))
                {
                  return cyg(this, obj, comp, null);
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
        return obj == null;
      }
    }
    /// <summary>
    /// Returns false for null or an object of any other type; otherwise it applies the typed
    /// comparer overload.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      ExpressionOrigin other = obj as ExpressionOrigin;
      if (other != null)
      {
        return Equals(other, comp);
      }
      else
      {
        return false;
      }
    }
  }
}
