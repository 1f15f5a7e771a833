/*
 * Supplies the F# function objects and record types used to build a canonical HMI symbol table for
 * a control project. Curried string-function wrappers apply an inner function to a first argument
 * and return a one-argument function that forwards to the result. A dictionary-backed mapper turns
 * an edge group into an optional BOOL bound reference. A set of predicates, nested inside each
 * other, tests endpoint roles, origin works and whether a work feeds any non-exit edge. Two
 * immutable records, a per-work symbol row and the table that maps work ids to rows, implement
 * structural equality, ordering and hashing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    internal sealed partial class StringCurryApplier : FSharpFunc<string, FSharpFunc<string, string>>
    {
      /// <summary>
      /// Applies the first curried argument to InnerCurriedFunc, then wraps the resulting
      /// one-argument function in a StringForwarderL. A later call with the second string therefore
      /// reaches the inner function's result.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> inner = this.InnerCurriedFunc.Invoke(arg10);
        return new TypedPlcIr.StringForwarderL(inner);
      }
    }

    /// <summary>
    /// Returned by StringCurryForwarderFactory. Each call is passed unchanged to InnerStringFunc,
    /// so this object behaves exactly like the function it wraps.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder13 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerStringFunc;
      [DebuggerNonUserCode]
      internal StringFuncForwarder13(FSharpFunc<string, string> innerStringFunc)
      {
        this.InnerStringFunc = innerStringFunc;
      }
      public override string Invoke(string arg20)
      {
        return this.InnerStringFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-step curried adapter. Invoke applies the first string to InnerCurriedFunc and returns a
    /// StringFuncForwarder13 that holds the partially applied function until the second string
    /// arrives.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryForwarderFactory : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerCurriedFunc;
      [DebuggerNonUserCode]
      internal StringCurryForwarderFactory(FSharpFunc<string, FSharpFunc<string, string>> innerCurriedFunc)
      {
        this.InnerCurriedFunc = innerCurriedFunc;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> inner = this.InnerCurriedFunc.Invoke(arg10);
        return new TypedPlcIr.StringFuncForwarder13(inner);
      }
    }

    /// <summary>
    /// Single-argument forwarder returned by StringCurryWrapperFactory. Its result is whatever
    /// InnerStringFunc returns for the same input.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerStringFunc;
      [DebuggerNonUserCode]
      internal StringFuncWrapper(FSharpFunc<string, string> innerStringFunc)
      {
        this.InnerStringFunc = innerStringFunc;
      }
      public override string Invoke(string arg20)
      {
        return this.InnerStringFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same two-step shape as StringCurryForwarderFactory, except that the partially applied
    /// function is wrapped in a StringFuncWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryWrapperFactory : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerCurriedFunc;
      [DebuggerNonUserCode]
      internal StringCurryWrapperFactory(FSharpFunc<string, FSharpFunc<string, string>> innerCurriedFunc)
      {
        this.InnerCurriedFunc = innerCurriedFunc;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> inner = this.InnerCurriedFunc.Invoke(arg10);
        return new TypedPlcIr.StringFuncWrapper(inner);
      }
    }

    /// <summary>
    /// Forwarder returned by StringCurryPassThroughFactory. It adds no behaviour beyond delegating
    /// to InnerStringFunc.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncPassThrough2 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerStringFunc;
      [DebuggerNonUserCode]
      internal StringFuncPassThrough2(FSharpFunc<string, string> innerStringFunc)
      {
        this.InnerStringFunc = innerStringFunc;
      }
      public override string Invoke(string arg20)
      {
        return this.InnerStringFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the first argument to InnerCurriedFunc and hands back a StringFuncPassThrough2
    /// around the resulting function.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryPassThroughFactory : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerCurriedFunc;
      [DebuggerNonUserCode]
      internal StringCurryPassThroughFactory(FSharpFunc<string, FSharpFunc<string, string>> innerCurriedFunc)
      {
        this.InnerCurriedFunc = innerCurriedFunc;
      }
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> inner = this.InnerCurriedFunc.Invoke(arg10);
        return new TypedPlcIr.StringFuncPassThrough2(inner);
      }
    }

    /// <summary>
    /// Maps an edge group to the boolean symbol that signals its firing, when one exists. The
    /// dictionary reference is stored rather than copied, so entries added to it after construction
    /// are still seen. For example, if edgeFireSym maps 3 to s, a group with EdgeIndex 3 yields
    /// Some BOOL reference to s, and index 4 with no entry yields None.
    /// </summary>
    [Serializable]
    internal sealed class EdgeFireConditionMapper : FSharpFunc<IrEdgeGroup, FSharpOption<ScalarExpression>>
    {
      public Dictionary<int, string> edgeFireSym;
      [DebuggerNonUserCode]
      internal EdgeFireConditionMapper(Dictionary<int, string> edgeFireSym)
      {
        this.edgeFireSym = edgeFireSym;
      }
      public override FSharpOption<ScalarExpression> Invoke(IrEdgeGroup ed)
      {
        string symbol;
        // TryGetValue makes a missing key produce None instead of throwing KeyNotFoundException.
        if (this.edgeFireSym.TryGetValue(ed.EdgeIndex, out symbol))
          return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(symbol, ScalarKind.BooleanKind, "BOOL"));
        return FSharpOption<ScalarExpression>.None;
      }
    }

    /// <summary>
    /// True only when the endpoint's Role equals ExitRole under F# generic equality, so union
    /// values are compared structurally, not by reference.
    /// </summary>
    [Serializable]
    internal sealed class IsExitRoleEndpoint : FSharpFunc<EndpointItem, bool>
    {
      /// <summary>
      /// The predicate holds no state, so a single shared instance serves every caller.
      /// </summary>
      internal static readonly TypedPlcIr.IsExitRoleEndpoint Instance = new TypedPlcIr.IsExitRoleEndpoint();
      [DebuggerNonUserCode]
      internal IsExitRoleEndpoint()
      {
      }
      public override bool Invoke(EndpointItem t)
      {
        EndpointRole role = t.Role;
        EndpointRole exitRole = EndpointRole.ExitRole;
        return role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
      }
    }

    /// <summary>
    /// True when at least one target endpoint of the edge group has the exit role. An edge with an
    /// empty Targets list yields false, because Exists over an empty list is false.
    /// </summary>
    [Serializable]
    internal sealed class HasExitTargetEdge : FSharpFunc<IrEdgeGroup, bool>
    {
      internal static readonly TypedPlcIr.HasExitTargetEdge Instance = new TypedPlcIr.HasExitTargetEdge();
      [DebuggerNonUserCode]
      internal HasExitTargetEdge()
      {
      }
      public override bool Invoke(IrEdgeGroup ed)
      {
        return ListModule.Exists<EndpointItem>(TypedPlcIr.IsExitRoleEndpoint.Instance, ed.Targets);
      }
    }

    /// <summary>
    /// Negates IsOriginWork, so filtering with it keeps every work except origin works.
    /// </summary>
    [Serializable]
    internal sealed class IsNotOriginWork : FSharpFunc<IrWork, bool>
    {
      internal static readonly TypedPlcIr.IsNotOriginWork Instance = new TypedPlcIr.IsNotOriginWork();
      [DebuggerNonUserCode]
      internal IsNotOriginWork()
      {
      }
      public override bool Invoke(IrWork w)
      {
        return !w.IsOriginWork;
      }
    }

    /// <summary>
    /// Tests whether an endpoint refers to the captured work. The static string.Equals compares
    /// ordinally and is null-tolerant, so two null ids count as a match.
    /// </summary>
    [Serializable]
    internal sealed class RefMatchesWork : FSharpFunc<EndpointItem, bool>
    {
      public IrWork Work;
      [DebuggerNonUserCode]
      internal RefMatchesWork(IrWork work)
      {
        this.Work = work;
      }
      public override bool Invoke(EndpointItem s)
      {
        return string.Equals(s.Ref, this.Work.Id);
      }
    }

    /// <summary>
    /// Exact complement of IsExitRoleEndpoint. Any role other than ExitRole passes.
    /// </summary>
    [Serializable]
    internal sealed class IsNotExitRoleEndpoint : FSharpFunc<EndpointItem, bool>
    {
      internal static readonly TypedPlcIr.IsNotExitRoleEndpoint Instance = new TypedPlcIr.IsNotExitRoleEndpoint();
      [DebuggerNonUserCode]
      internal IsNotExitRoleEndpoint()
      {
      }
      public override bool Invoke(EndpointItem t)
      {
        EndpointRole role = t.Role;
        EndpointRole exitRole = EndpointRole.ExitRole;
        return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
      }
    }

    /// <summary>
    /// True when the edge is not an explicit reset, lists the captured work among its sources, and
    /// has at least one target whose role is not exit.
    /// </summary>
    [Serializable]
    internal sealed class WorkFeedsNonExitEdge : FSharpFunc<IrEdgeGroup, bool>
    {
      public IrWork Work;
      [DebuggerNonUserCode]
      internal WorkFeedsNonExitEdge(IrWork work)
      {
        this.Work = work;
      }
      public override bool Invoke(IrEdgeGroup ed)
      {
        // The checks run in order and stop early. Reset edges are rejected first, and Targets is
        // scanned only when the source match succeeds. An edge whose only targets are exits
        // returns false even if the work is a source.
        if (!ed.IsExplicitReset && ListModule.Exists<EndpointItem>(new TypedPlcIr.RefMatchesWork(this.Work), ed.Sources))
          return ListModule.Exists<EndpointItem>(TypedPlcIr.IsNotExitRoleEndpoint.Instance, ed.Targets);
        return false;
      }
    }

    /// <summary>
    /// A work counts as unfed when no edge in ControlIr.Edges satisfies WorkFeedsNonExitEdge for
    /// it.
    /// </summary>
    [Serializable]
    internal sealed class IsUnfedWork : FSharpFunc<IrWork, bool>
    {
      public ControlProjectIr ControlIr;
      [DebuggerNonUserCode]
      internal IsUnfedWork(ControlProjectIr controlIr)
      {
        this.ControlIr = controlIr;
      }
      public override bool Invoke(IrWork w)
      {
        // A new WorkFeedsNonExitEdge is built for each work tested, and the full edge list is
        // scanned each time. With an empty Edges list, every work is reported as unfed. A work
        // whose only outgoing edge targets an exit is unfed too.
        return !ListModule.Exists<IrEdgeGroup>(new TypedPlcIr.WorkFeedsNonExitEdge(w), this.ControlIr.Edges);
      }
    }

    /// <summary>
    /// Immutable record holding the symbol names exposed for one work. It has six string fields and
    /// three optional ones. The CompilationMapping indices 0 to 8 give F# reflection and printing
    /// the field order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class CanonicalWorkHmiSymbolRow : IEquatable<TypedPlcIr.CanonicalWorkHmiSymbolRow>, IComparable<TypedPlcIr.CanonicalWorkHmiSymbolRow>, IComparable, IStructuralEquatable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string goingValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string finishValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string elapsedMsValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string phaseValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string tokenRootValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string faultValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpOption<string> whileOkOptValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpOption<string> ilkOkOptValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpOption<string> jogReqOptValue;
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string Going
      {
        [DebuggerNonUserCode]
        get
        {
          return this.goingValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string Finish
      {
        [DebuggerNonUserCode]
        get
        {
          return this.finishValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string ElapsedMs
      {
        [DebuggerNonUserCode]
        get
        {
          return this.elapsedMsValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public string Phase
      {
        [DebuggerNonUserCode]
        get
        {
          return this.phaseValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public string TokenRoot
      {
        [DebuggerNonUserCode]
        get
        {
          return this.tokenRootValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public string Fault
      {
        [DebuggerNonUserCode]
        get
        {
          return this.faultValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public FSharpOption<string> WhileOkOpt
      {
        [DebuggerNonUserCode]
        get
        {
          return this.whileOkOptValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public FSharpOption<string> IlkOkOpt
      {
        [DebuggerNonUserCode]
        get
        {
          return this.ilkOkOptValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public FSharpOption<string> JogReqOpt
      {
        [DebuggerNonUserCode]
        get
        {
          return this.jogReqOptValue;
        }
      }
      /// <summary>
      /// Stores every argument as given, with no validation. Nulls and empty strings are kept as
      /// they are.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypedPlcIr.CanonicalWorkHmiSymbolRow))]
      public CanonicalWorkHmiSymbolRow(string going, string finish, string elapsedMs, string phase, string tokenRoot, string fault, FSharpOption<string> whileOkOpt, FSharpOption<string> ilkOkOpt, FSharpOption<string> jogReqOpt)
      {
        this.goingValue = going;
        this.finishValue = finish;
        this.elapsedMsValue = elapsedMs;
        this.phaseValue = phase;
        this.tokenRootValue = tokenRoot;
        this.faultValue = fault;
        this.whileOkOptValue = whileOkOpt;
        this.ilkOkOptValue = ilkOkOpt;
        this.jogReqOptValue = jogReqOpt;
      }
      /// <summary>
      /// Formats the row with F# "%+A", which prints the record fields by name.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TypedPlcIr.CanonicalWorkHmiSymbolRow, string>>(new PrintfFormat<FSharpFunc<TypedPlcIr.CanonicalWorkHmiSymbolRow, string>, Unit, string, string, TypedPlcIr.CanonicalWorkHmiSymbolRow>("%+A")).Invoke(this);
      }
      /// <summary>
      /// The same instance compares as 0 without a field walk. Any other instance is ordered by
      /// CompareSymbolRowsNullable.
      /// </summary>
      public int CompareTo(TypedPlcIr.CanonicalWorkHmiSymbolRow obj)
      {
        return object.ReferenceEquals(this, obj) ? 0 : TypedPlcIr.CompareSymbolRowsNullable(this, obj, null);
      }
      /// <summary>
      /// The cast throws InvalidCastException for a non-null object of another type. A null
      /// argument reaches the typed overload as null.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((TypedPlcIr.CanonicalWorkHmiSymbolRow) obj);
      }
      /// <summary>
      /// Like the typed overload, but field comparison uses the caller's comparer instead of the
      /// default.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        return object.ReferenceEquals(this, obj) ? 0 : TypedPlcIr.CompareSymbolRowsBoxed(comp, this, obj, (TypedPlcIr.CanonicalWorkHmiSymbolRow) obj, null);
      }
      /// <summary>
      /// A null receiver hashes to 0. Otherwise the field hash is computed with the given comparer,
      /// so it agrees with Equals under that same comparer.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        return object.ReferenceEquals(this, (object) null) ? 0 : TypedPlcIr.GetSymbolRowHashCode(comp, this, null);
      }
      [DebuggerNonUserCode]
      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Two nulls are equal and exactly one null is unequal. Otherwise the field-by-field check
      /// uses the supplied comparer.
      /// </summary>
      public bool Equals(TypedPlcIr.CanonicalWorkHmiSymbolRow obj, IEqualityComparer comp)
      {
        return !object.ReferenceEquals(this, (object) null) ? !object.ReferenceEquals(obj, (object) null) && TypedPlcIr.SymbolRowsEqualWithComparer(this, obj, comp, null) : object.ReferenceEquals(obj, (object) null);
      }
      /// <summary>
      /// A null or non-row argument returns false. The same instance returns true without comparing
      /// fields.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (!(obj is TypedPlcIr.CanonicalWorkHmiSymbolRow equatable))
          return false;
        return object.ReferenceEquals((object) this, (object) equatable) || this.Equals(equatable, comp);
      }
      /// <summary>
      /// Default-comparer equality with the same null rules as the comparer overload, plus a
      /// reference-equality shortcut before SymbolRowsEqual.
      /// </summary>
      public bool Equals(TypedPlcIr.CanonicalWorkHmiSymbolRow obj)
      {
        return object.ReferenceEquals(this, (object) null) ? object.ReferenceEquals(obj, (object) null) : object.ReferenceEquals(this, obj) || TypedPlcIr.SymbolRowsEqual(this, obj, null);
      }
      /// <summary>
      /// Reference identity or field equality decides the result. Anything that is not a row is
      /// unequal.
      /// </summary>
      [DebuggerNonUserCode]
      public override bool Equals(object obj)
      {
        return obj is TypedPlcIr.CanonicalWorkHmiSymbolRow equatable && (object.ReferenceEquals((object) this, (object) equatable) || this.Equals(equatable));
      }
    }

    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed partial class CanonicalHmiSymbolTable : IEquatable<TypedPlcIr.CanonicalHmiSymbolTable>, IComparable<TypedPlcIr.CanonicalHmiSymbolTable>, IComparable, IStructuralEquatable, IStructuralComparable
    {
      /// <summary>
      /// Immutable record of the whole table: a row per work id, the HMI interface plan, and the
      /// set of declared variable names.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpMap<string, TypedPlcIr.CanonicalWorkHmiSymbolRow> workRows;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly HmiInterfacePlan hmiPlanValue;
      /// <summary>
      /// An F# set, so each name appears once, and equality and ordering ignore insertion order.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpSet<string> declaredNames;
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public FSharpMap<string, TypedPlcIr.CanonicalWorkHmiSymbolRow> ByWorkId
      {
        [DebuggerNonUserCode]
        get
        {
          return this.workRows;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public HmiInterfacePlan HmiPlan
      {
        [DebuggerNonUserCode]
        get
        {
          return this.hmiPlanValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public FSharpSet<string> DeclaredVariables
      {
        [DebuggerNonUserCode]
        get
        {
          return this.declaredNames;
        }
      }
      /// <summary>
      /// Keeps the three arguments by reference with no checks. An id in ByWorkId is not required
      /// to appear in DeclaredVariables.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypedPlcIr.CanonicalHmiSymbolTable))]
      public CanonicalHmiSymbolTable(
        FSharpMap<string, TypedPlcIr.CanonicalWorkHmiSymbolRow> byWorkId,
        HmiInterfacePlan hmiPlan,
        FSharpSet<string> declaredVariables)
      {
        this.workRows = byWorkId;
        this.hmiPlanValue = hmiPlan;
        this.declaredNames = declaredVariables;
      }
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TypedPlcIr.CanonicalHmiSymbolTable, string>>(new PrintfFormat<FSharpFunc<TypedPlcIr.CanonicalHmiSymbolTable, string>, Unit, string, string, TypedPlcIr.CanonicalHmiSymbolTable>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Null sorts before any table, so a null argument returns 1. Otherwise the order is
      /// lexicographic: rows map first, then plan, then declared names. The first non-zero result
      /// decides, and only 0 falls through to the next field.
      /// </summary>
      public int CompareTo(TypedPlcIr.CanonicalHmiSymbolTable obj)
      {
        if (object.ReferenceEquals((object) obj, (object) null))
          return 1;
        int rowsOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, TypedPlcIr.CanonicalWorkHmiSymbolRow>>(LanguagePrimitives.GenericComparer, this.workRows, obj.workRows);
        if (rowsOrder < 0)
          return rowsOrder;
        if (rowsOrder > 0)
          return rowsOrder;
        int planOrder = this.hmiPlanValue.CompareTo((object) obj.hmiPlanValue, LanguagePrimitives.GenericComparer);
        if (planOrder < 0)
          return planOrder;
        if (planOrder > 0)
          return planOrder;
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, this.declaredNames, obj.declaredNames);
      }
      /// <summary>
      /// The cast throws for a non-table argument. A null argument returns 1 through the typed
      /// overload.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((TypedPlcIr.CanonicalHmiSymbolTable) obj);
      }
      /// <summary>
      /// Same lexicographic order as the typed overload, but every field is compared with the
      /// caller's comparer. A wrong type fails at the cast before the null check.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        TypedPlcIr.CanonicalHmiSymbolTable other = (TypedPlcIr.CanonicalHmiSymbolTable) obj;
        if (object.ReferenceEquals((object) other, (object) null))
          return 1;
        int rowsOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, TypedPlcIr.CanonicalWorkHmiSymbolRow>>(comp, this.workRows, other.workRows);
        if (rowsOrder < 0)
          return rowsOrder;
        if (rowsOrder > 0)
          return rowsOrder;
        int planOrder = this.hmiPlanValue.CompareTo((object) other.hmiPlanValue, comp);
        if (planOrder < 0)
          return planOrder;
        if (planOrder > 0)
          return planOrder;
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, this.declaredNames, other.declaredNames);
      }
      /// <summary>
      /// Combines field hashes in the reverse of comparison order: declared names, then plan, then
      /// rows. Each step computes hash = -1640531527 + (fieldHash + (hash &lt;&lt; 6) + (hash
      /// &gt;&gt; 2)). Because hash starts at 0, the first step reduces to -1640531527 +
      /// hash(declaredNames). The sums wrap silently on overflow.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        int hash = 0;
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, this.declaredNames) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (this.hmiPlanValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, TypedPlcIr.CanonicalWorkHmiSymbolRow>>(comp, this.workRows) + ((hash << 6) + (hash >> 2)));
        return hash;
      }
      /// <summary>
      /// Routes through the F# generic equality comparer, so nested records and collections hash
      /// structurally.
      /// </summary>
      [DebuggerNonUserCode]
      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
    }
  }
}
