/*
 * Holds one work item's settings as an immutable record: identity strings, system and flow names,
 * timing values, policies, optional condition expressions, and lists of interlocks, token
 * operations, calls, call bindings and IO specs. The constructor takes every value once, and
 * getter-only properties expose them. All fields are readonly, so an instance keeps its values for
 * its whole life. Ordering, hashing and equality compare a few leading fields inline with ordinal
 * string operations and pass the rest of the work to IrWorkStructural. The comparer-taking
 * overloads serve the IStructuralEquatable and IStructuralComparable interfaces, while the plain
 * overloads back IEquatable, IComparable and the object overrides.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

/// <summary>
/// The CompilationMapping RecordType flag makes F# reflection and formatting treat the class as a
/// record. Its fields are the properties numbered 0 to 25 below.
/// </summary>
[global::System.Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class IrWork : global::System.IEquatable<global::Melronor.Ir.IrWork>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Ir.IrWork>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
  /// <summary>
  /// Each backing field is hidden from the debugger, which shows the matching property instead.
  /// Each field is readonly and is assigned only by the constructor.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly string sourceName;

  /// <summary>
  /// uid is the second key in both CompareTo paths and the second field tested by both Equals
  /// paths.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly string uid;

  /// <summary>
  /// id is tested by both Equals overloads but never by the CompareTo code in this class.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly string id;

  /// <summary>
  /// Only the parameterless Equals path tests qualifiedId inline; the comparer-based Equals passes
  /// straight to IrWorkStructural after id.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly string qualifiedId;

  /// <summary>
  /// An int with no range check, so zero, negative or repeated values are stored as given.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly int declarationOrder;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly string systemName;

  /// <summary>
  /// systemInstanceId is the last field that Equals(IrWork) tests inline before handing off to
  /// EqualsRemaining.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly string systemInstanceId;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Melronor.Core.SystemKind systemKind;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly string flowName;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly bool isOriginWork;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Melronor.Core.Phase initialPhase;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly bool initialFinished;

  /// <summary>
  /// This value and the next two are plain ints with no range check, so zero or negative values
  /// pass through the constructor unchanged.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly int durationMs;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly int sensingMs;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly int resolvedWatchdogMs;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Melronor.Core.ActionPolicy actionPolicy;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Melronor.Core.SensingPolicy sensingPolicy;

  /// <summary>
  /// An F# option stores None as null, so this field and the next two are null when no expression
  /// was given. Test them with FSharpOption&lt;string&gt;.get_IsSome rather than calling members on
  /// the instance.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Microsoft.FSharp.Core.FSharpOption<string> whenExpr;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Microsoft.FSharp.Core.FSharpOption<string> skipWhenExpr;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Microsoft.FSharp.Core.FSharpOption<string> whileExpr;

  /// <summary>
  /// F# lists are immutable. An empty list is the non-null FSharpList.Empty, so this field is null
  /// only if the caller passed null.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrInterlockSpec> interlocks;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.TokenAssignOp> tokenOps;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Microsoft.FSharp.Collections.FSharpList<string> calls;

  /// <summary>
  /// The constructor does not check that callBindings agrees with calls in length or content; the
  /// two lists are stored independently.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrCallSpec> callBindings;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Microsoft.FSharp.Collections.FSharpList<string> ioSpecs;

  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  internal readonly global::Melronor.Core.Minted4IdBundle mintedIds;

  /// <summary>
  /// These getter-only properties mirror the constructor parameters in order. F# record reflection
  /// and %+A printing order the fields by the CompilationMapping index, so an index that does not
  /// match its position changes that order.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string SourceName
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return sourceName;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string Uid
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return uid;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public string Id
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return id;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public string QualifiedId
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return qualifiedId;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public int DeclarationOrder
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return declarationOrder;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public string SystemName
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return systemName;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public string SystemInstanceId
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return systemInstanceId;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 7)]
  public global::Melronor.Core.SystemKind SystemKind
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return systemKind;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 8)]
  public string FlowName
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return flowName;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 9)]
  public bool IsOriginWork
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return isOriginWork;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 10)]
  public global::Melronor.Core.Phase InitialPhase
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return initialPhase;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 11)]
  public bool InitialFinished
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return initialFinished;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 12)]
  public int DurationMs
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return durationMs;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 13)]
  public int SensingMs
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return sensingMs;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 14)]
  public int ResolvedWatchdogMs
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return resolvedWatchdogMs;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 15)]
  public global::Melronor.Core.ActionPolicy ActionPolicy
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return actionPolicy;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 16)]
  public global::Melronor.Core.SensingPolicy SensingPolicy
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return sensingPolicy;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 17)]
  public global::Microsoft.FSharp.Core.FSharpOption<string> WhenExpr
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return whenExpr;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 18)]
  public global::Microsoft.FSharp.Core.FSharpOption<string> SkipWhenExpr
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return skipWhenExpr;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 19)]
  public global::Microsoft.FSharp.Core.FSharpOption<string> WhileExpr
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return whileExpr;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 20)]
  public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrInterlockSpec> Interlocks
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return interlocks;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 21)]
  public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.TokenAssignOp> TokenOps
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return tokenOps;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 22)]
  public global::Microsoft.FSharp.Collections.FSharpList<string> Calls
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return calls;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 23)]
  public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrCallSpec> CallBindings
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return callBindings;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 24)]
  public global::Microsoft.FSharp.Collections.FSharpList<string> IoSpecs
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return ioSpecs;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 25)]
  public global::Melronor.Core.Minted4IdBundle MintedIds
  {
    [DebuggerNonUserCode]
    [CompilerGenerated]
    get
    {
      return mintedIds;
    }
  }

  /// <summary>
  /// DynamicDependency keeps every public and non-public field and property of IrWork whenever this
  /// constructor survives trimming. Reflection-based formatting such as ToString's %+A needs those
  /// members.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.IrWork))]
  public IrWork(string sourceName, string uid, string id, string qualifiedId, int declarationOrder, string systemName, string systemInstanceId, global::Melronor.Core.SystemKind systemKind, string flowName, bool isOriginWork, global::Melronor.Core.Phase initialPhase, bool initialFinished, int durationMs, int sensingMs, int resolvedWatchdogMs, global::Melronor.Core.ActionPolicy actionPolicy, global::Melronor.Core.SensingPolicy sensingPolicy, global::Microsoft.FSharp.Core.FSharpOption<string> whenExpr, global::Microsoft.FSharp.Core.FSharpOption<string> skipWhenExpr, global::Microsoft.FSharp.Core.FSharpOption<string> whileExpr, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrInterlockSpec> interlocks, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.TokenAssignOp> tokenOps, global::Microsoft.FSharp.Collections.FSharpList<string> calls, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrCallSpec> callBindings, global::Microsoft.FSharp.Collections.FSharpList<string> ioSpecs, global::Melronor.Core.Minted4IdBundle mintedIds)
  {
    // Every argument is assigned exactly as passed, with no null or range check, so null strings
    // or lists reach comparison, hashing and printing unchanged.
    this.sourceName = sourceName;
    this.uid = uid;
    this.id = id;
    this.qualifiedId = qualifiedId;
    this.declarationOrder = declarationOrder;
    this.systemName = systemName;
    this.systemInstanceId = systemInstanceId;
    this.systemKind = systemKind;
    this.flowName = flowName;
    this.isOriginWork = isOriginWork;
    this.initialPhase = initialPhase;
    this.initialFinished = initialFinished;
    this.durationMs = durationMs;
    this.sensingMs = sensingMs;
    this.resolvedWatchdogMs = resolvedWatchdogMs;
    this.actionPolicy = actionPolicy;
    this.sensingPolicy = sensingPolicy;
    this.whenExpr = whenExpr;
    this.skipWhenExpr = skipWhenExpr;
    this.whileExpr = whileExpr;
    this.interlocks = interlocks;
    this.tokenOps = tokenOps;
    this.calls = calls;
    this.callBindings = callBindings;
    this.ioSpecs = ioSpecs;
    this.mintedIds = mintedIds;
  }

  public override string ToString()
  {
    // The %+A specifier prints the record with its field names and nested values, including every
    // list element. The string's length therefore grows with the size of the lists.
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Ir.IrWork, string>>(new PrintfFormat<FSharpFunc<global::Melronor.Ir.IrWork, string>, Unit, string, string, global::Melronor.Ir.IrWork>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Orders by ordinal comparison of sourceName, then uid, and then hands ties to
  /// IrWorkStructural.CompareRemaining. A non-null instance sorts after null.
  /// </summary>
  public int CompareTo(global::Melronor.Ir.IrWork obj)
  {
    if ((object)this != null)
    {
      if ((object)obj != null)
      {
        int num;
        // Ordinal comparison uses character code values, not culture. For example, sourceName "B"
        // (66) against "a" (97) gives a negative result, so that work sorts first and uid is never
        // looked at.
        num = global::System.String.CompareOrdinal(sourceName, obj.sourceName);
        if (num < 0)
        {
          return num;
        }

        if (num > 0)
        {
          return num;
        }

        int num2 = global::System.String.CompareOrdinal(uid, obj.uid);
        if (num2 < 0)
        {
          return num2;
        }

        if (num2 > 0)
        {
          return num2;
        }

        // Reached only when both sourceName and uid compare equal. The null third argument is
        // passed as is.
        return IrWorkStructural.CompareRemaining(this, obj, null);
      }

      // obj is null while this is not, so this instance sorts after it.
      return 1;
    }

    // This null-this branch returns -1 when only obj is non-null and 0 when both are null.
    if ((object)obj != null)
    {
      return -1;
    }

    return 0;
  }

  public int CompareTo(object obj)
  {
    // The explicit cast throws InvalidCastException for a non-null object that is not an IrWork. A
    // null obj casts to null, and the typed overload then returns 1.
    return CompareTo((global::Melronor.Ir.IrWork)obj);
  }

  /// <summary>
  /// This overload serves IStructuralComparable. It casts first, so a non-IrWork argument throws
  /// InvalidCastException, and then it applies the same sourceName-first ordinal order.
  /// </summary>
  public int CompareTo(object obj, global::System.Collections.IComparer comp)
  {
    global::Melronor.Ir.IrWork irWork = (global::Melronor.Ir.IrWork)obj;
    if ((object)this != null)
    {
      if ((object)irWork != null)
      {
        int num = global::System.String.CompareOrdinal(sourceName, irWork.sourceName);
        if (num < 0)
        {
          return num;
        }

        if (num > 0)
        {
          return num;
        }

        // Unlike the typed CompareTo, only a negative uid result returns here. Zero and positive
        // results both pass into CompareRemainingWith as num2, so the result in those cases comes
        // from that method.
        int num2 = global::System.String.CompareOrdinal(uid, irWork.uid);
        if (num2 < 0)
        {
          return num2;
        }

        // The caller's comparer goes to IrWorkStructural together with both instances and the uid
        // result.
        return IrWorkStructural.CompareRemainingWith(comp, this, irWork, num2, null);
      }

      return 1;
    }

    if ((object)irWork != null)
    {
      return -1;
    }

    return 0;
  }

  /// <summary>
  /// This overload serves IStructuralEquatable. The whole hash comes from IrWorkStructural.HashWith
  /// using the given comparer, and a null this hashes to 0.
  /// </summary>
  public int GetHashCode(global::System.Collections.IEqualityComparer comp)
  {
    if ((object)this != null)
    {
      return IrWorkStructural.HashWith(comp, this, null);
    }

    return 0;
  }

  public sealed override int GetHashCode()
  {
    // Uses F#'s GenericEqualityComparer, so the plain hash follows the same structural-hash path
    // as the comparer overload.
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// This overload serves IStructuralEquatable. It tests sourceName, uid and id with ordinal
  /// String.Equals, where two nulls count as equal, and stops at the first mismatch.
  /// </summary>
  public bool Equals(global::Melronor.Ir.IrWork obj, global::System.Collections.IEqualityComparer comp)
  {
    if ((object)this != null)
    {
      if ((object)obj != null)
      {
        if (global::System.String.Equals(sourceName, obj.sourceName))
        {
          if (global::System.String.Equals(uid, obj.uid))
          {
            if (global::System.String.Equals(id, obj.id))
            {
              // Only the first three strings are tested here. Note that EqualsRemainingWith takes
              // the comparer after both instances.
              return IrWorkStructural.EqualsRemainingWith(this, obj, comp, null);
            }

            return false;
          }

          return false;
        }

        return false;
      }

      return false;
    }

    // In the null-this branch, the result is true only if obj is also null.
    return (object)obj 
      == null;
  }

  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
  {
    global::Melronor.Ir.IrWork irWork = this;
    // The as-cast yields null for both null and non-IrWork arguments, so either case returns false
    // without throwing.
    global::Melronor.Ir.IrWork irWork2 = obj as global::Melronor.Ir.IrWork;
    if (irWork2 != null)
    {
      return irWork.Equals(irWork2, comp);
    }

    return false;
  }

  /// <summary>
  /// This is the IEquatable path. It tests seven fields inline, from sourceName through
  /// systemInstanceId, in declaration order, and any mismatch returns false before IrWorkStructural
  /// is called.
  /// </summary>
  public bool Equals(global::Melronor.Ir.IrWork obj)
  {
    if ((object)this != null)
    {
      if ((object)obj != null)
      {
        if (global::System.String.Equals(sourceName, obj.sourceName))
        {
          if (global::System.String.Equals(uid, obj.uid))
          {
            if (global::System.String.Equals(id, obj.id))
            {
              if (global::System.String.Equals(qualifiedId, obj.qualifiedId))
              {
                // declarationOrder is the only non-string field tested inline. Two works with
                // matching names but orders 3 and 4 are unequal at this point.
                if (declarationOrder == obj.declarationOrder)
                {
                  if (global::System.String.Equals(systemName, obj.systemName))
                  {
                    if (global::System.String.Equals(systemInstanceId, obj.systemInstanceId))
                    {
                      // Reached only when all seven leading fields match. The rest of the test
                      // belongs to EqualsRemaining.
                      return IrWorkStructural.EqualsRemaining(this, obj, null);
                    }

                    return false;
                  }

                  return false;
                }

                return false;
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return false;
      }

      return false;
    }

    return (object)obj 
      == null;
  }

  public sealed override bool Equals(object obj)
  {
    // The as-cast turns null or a foreign type into false, while another IrWork goes on to the
    // typed Equals.
    global::Melronor.Ir.IrWork irWork = obj as global::Melronor.Ir.IrWork;
    if (irWork != null)
    {
      return Equals(irWork);
    }

    return false;
  }
}
