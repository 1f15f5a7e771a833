/*
 * Defines closure classes for the runtime engine, each an FSharpFunc subclass that stores its
 * captured values in public fields and uses them in Invoke. Many are small selectors and
 * predicates over EndpointItem values, ints and strings. WorkRunnableGate decides for one work id
 * whether the work may be admitted: it combines the snapshot phase, signal maps held in shared
 * FSharpRef cells and an admissibility check, then hands the final decision to CanAdmitWork. The
 * guard evaluators delay evaluating a work's when or skip-when expression until they are invoked
 * with unit. Several closures capture FSharpRef cells, so each call reads whatever the cells hold
 * at that moment, and callers can update those maps between calls.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Melronor.Core;
using Melronor.Rt;
using Melronor.Ir;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
  /// <summary>
  /// Predicate that rejects exactly one captured integer. With Excluded = 5, Invoke(5) returns
  /// false and Invoke(7) returns true.
  /// </summary>
  [Serializable]
  internal sealed class NotEqualToPredicate2 : FSharpFunc<int, bool>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Excluded;

    [DebuggerNonUserCode]
    internal NotEqualToPredicate2(int excluded)
    {
      this.Excluded = excluded;
    }

    /// <summary>
    /// The comparison uses plain int equality, so every value other than Excluded passes.
    /// </summary>
    public override bool Invoke(int y)
    {
      return !(Excluded == y);
    }
  }

  /// <summary>
  /// Projects an endpoint to its Ref string. The single shared Instance is enough because the
  /// closure captures nothing.
  /// </summary>
  [Serializable]
  internal sealed class EndpointRefSelector7 : FSharpFunc<EndpointItem, string>
  {
    internal static readonly EndpointRefSelector7 Instance = new EndpointRefSelector7();

    [DebuggerNonUserCode]
    internal EndpointRefSelector7()
    {
    }

    public override string Invoke(EndpointItem t)
    {
      return t.Ref;
    }
  }

  /// <summary>
  /// Looks up an endpoint's Ref in the mutual-exclusion map held by the shared cell.
  /// </summary>
  [Serializable]
  internal sealed class MutexOkLookup2 : FSharpFunc<EndpointItem, bool>
  {
    public FSharpRef<FSharpMap<string, bool>> mutexOk;

    [DebuggerNonUserCode]
    internal MutexOkLookup2(FSharpRef<FSharpMap<string, bool>> mutexOk)
    {
      this.mutexOk = mutexOk;
    }

    /// <summary>
    /// The cell's contents are read on every call, so updates made after construction are seen. An
    /// F# Map indexer throws KeyNotFoundException when the Ref has no entry.
    /// </summary>
    public override bool Invoke(EndpointItem t)
    {
      return mutexOk.contents[t.Ref];
    }
  }

  /// <summary>
  /// Maps a root number to the list returned by descendantRoots for the captured lineage map.
  /// </summary>
  [Serializable]
  internal sealed class LineageChildLookup : FSharpFunc<int, FSharpList<int>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpMap<int, FSharpList<int>> lineage;

    [DebuggerNonUserCode]
    internal LineageChildLookup(FSharpMap<int, FSharpList<int>> lineage)
    {
      this.lineage = lineage;
    }
      public override global::Microsoft.FSharp.Collections.FSharpList<int> Invoke(int r)
      {
          return RuntimeEngine.descendantRoots(lineage, r);
      }
  }

  /// <summary>
  /// Computes its result the same way as LineageChildLookup, by calling descendantRoots with the
  /// captured lineage map and the given root.
  /// </summary>
  [Serializable]
  internal sealed class LineageParentLookup : FSharpFunc<int, FSharpList<int>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpMap<int, FSharpList<int>> lineage;

    [DebuggerNonUserCode]
    internal LineageParentLookup(FSharpMap<int, FSharpList<int>> lineage)
    {
      this.lineage = lineage;
    }
      public override global::Microsoft.FSharp.Collections.FSharpList<int> Invoke(int r)
      {
          return RuntimeEngine.descendantRoots(lineage, r);
      }
  }

  /// <summary>
  /// Selects the execIdValue recorded in the captured snapshot for an endpoint's Ref.
  /// </summary>
  [Serializable]
  internal sealed class SnapshotEtkSelector : FSharpFunc<EndpointItem, int>
  {
    public FSharpMap<string, WorkRuntimeState> snap;

    [DebuggerNonUserCode]
    internal SnapshotEtkSelector(FSharpMap<string, WorkRuntimeState> snap)
    {
      this.snap = snap;
    }

    /// <summary>
    /// The snapshot is an immutable map captured at construction, so results do not change between
    /// calls. An endpoint whose Ref has no snapshot entry makes the lookup throw.
    /// </summary>
    public override int Invoke(EndpointItem s)
    {
      return snap[s.Ref].execIdValue;
    }
  }

  /// <summary>
  /// Wraps a string-to-string function and forwards each call to it unchanged. It is the last link
  /// of the curried adapter chain below.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapter : FSharpFunc<string, string>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerStringFunc;

    [DebuggerNonUserCode]
    internal StringFuncAdapter(FSharpFunc<string, string> innerStringFunc)
    {
      this.InnerStringFunc = innerStringFunc;
    }

    public override string Invoke(string arg50)
    {
      return InnerStringFunc.Invoke(arg50);
    }
  }

  /// <summary>
  /// Applies the inner curried function to its first string and wraps the partial result in a
  /// StringFuncAdapter. The final string result is the same as calling the inner function directly.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerCurriedStringFunc;

    [DebuggerNonUserCode]
    internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> innerCurriedStringFunc)
    {
      this.InnerCurriedStringFunc = innerCurriedStringFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg40)
    {
      FSharpFunc<string, string> next = InnerCurriedStringFunc.Invoke(arg40);
      return new StringFuncAdapter(next);
    }
  }

  /// <summary>
  /// Applies the inner function to the int argument and wraps the remaining string-string-string
  /// part in a CurriedStringFunc.
  /// </summary>
  [Serializable]
  internal sealed class IntCurriedStringFunc : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> InnerIntCurriedFunc;

    [DebuggerNonUserCode]
    internal IntCurriedStringFunc(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> innerIntCurriedFunc)
    {
      this.InnerIntCurriedFunc = innerIntCurriedFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg30)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = InnerIntCurriedFunc.Invoke(arg30);
      return new CurriedStringFunc(next);
    }
  }

  /// <summary>
  /// Applies the inner function to the string argument and wraps the remaining int-first part in an
  /// IntCurriedStringFunc.
  /// </summary>
  [Serializable]
  internal sealed class StringIntCurriedFunc : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> InnerStringIntCurriedFunc;

    [DebuggerNonUserCode]
    internal StringIntCurriedFunc(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> innerStringIntCurriedFunc)
    {
      this.InnerStringIntCurriedFunc = innerStringIntCurriedFunc;
    }

    public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20)
    {
      FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = InnerStringIntCurriedFunc.Invoke(arg20);
      return new IntCurriedStringFunc(next);
    }
  }

  /// <summary>
  /// Outermost adapter for a five-argument curried function taking int, string, int, string and
  /// string. Each Invoke peels off one argument and wraps the rest in the next adapter, down to
  /// StringFuncAdapter.
  /// </summary>
  [Serializable]
  internal sealed class IntStringIntCurriedFunc : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerIntStringIntCurriedFunc;

    [DebuggerNonUserCode]
    internal IntStringIntCurriedFunc(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> innerIntStringIntCurriedFunc)
    {
      this.InnerIntStringIntCurriedFunc = innerIntStringIntCurriedFunc;
    }

    public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(int arg10)
    {
      FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> next = InnerIntStringIntCurriedFunc.Invoke(arg10);
      return new StringIntCurriedFunc(next);
    }
  }

  /// <summary>
  /// Formats an int with the invariant culture, so for example -42 always becomes "-42" whatever
  /// the current culture's number settings are.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringFunc : FSharpFunc<int, string>
  {
    internal static readonly IntToStringFunc Instance = new IntToStringFunc();

    [DebuggerNonUserCode]
    internal IntToStringFunc()
    {
    }
      public override string Invoke(int x)
      {
          return x.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
      }
  }

  /// <summary>
  /// Projects an endpoint to its Ref string for use as a key. Its result is the same as
  /// EndpointRefSelector7.
  /// </summary>
  [Serializable]
  internal sealed class EndpointKeySelector : FSharpFunc<EndpointItem, string>
  {
    internal static readonly EndpointKeySelector Instance = new EndpointKeySelector();

    [DebuggerNonUserCode]
    internal EndpointKeySelector()
    {
    }

    public override string Invoke(EndpointItem s)
    {
      return s.Ref;
    }
  }

  /// <summary>
  /// Keeps every endpoint whose Role is not EndpointRole.DropRole.
  /// </summary>
  [Serializable]
  internal sealed class IsNotDropRoleFilter : FSharpFunc<EndpointItem, bool>
  {
    internal static readonly IsNotDropRoleFilter Instance = new IsNotDropRoleFilter();

    [DebuggerNonUserCode]
    internal IsNotDropRoleFilter()
    {
    }

    /// <summary>
    /// Role equality goes through GenericEqualityComparer, so structural equality decides the match
    /// rather than reference identity.
    /// </summary>
    public override bool Invoke(EndpointItem s)
    {
      EndpointRole role = s.Role;
      EndpointRole dropRole = EndpointRole.DropRole;
      return !role.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer);
    }
  }

  /// <summary>
  /// Admission test for one work id, built from captured scan context. It is invoked as a
  /// string-to-bool function.
  /// </summary>
  [Serializable]
  internal sealed class WorkRunnableGate : FSharpFunc<string, bool>
  {
    /// <summary>
    /// Only passed through to CanAdmitWork. This class never reads it.
    /// </summary>
    public FSharpOption<MilsScanSettings> inputs;

    public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

    public ControlProjectIr ProjectIr;

    public ScanState state;

    /// <summary>
    /// Immutable per-work runtime snapshot. Only the phase of the queried work is read from it.
    /// </summary>
    public FSharpMap<string, WorkRuntimeState> snap;

    public WorkIndex index;

    public FSharpMap<string, IrWork> worksById;

    /// <summary>
    /// Passed with effOriginStage to IsWorkAdmissible for each triggered work.
    /// </summary>
    public bool globalGate;

    public int effOriginStage;

    public Lazy<GuardEnvironment> guardEnvLazy;

    public FSharpFunc<string, bool> finishOf;

    /// <summary>
    /// These three transfer maps are held by reference and handed to CanAdmitWork as cells, not as
    /// their current contents.
    /// </summary>
    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;

    /// <summary>
    /// Shared counter cell handed to CanAdmitWork along with the other context.
    /// </summary>
    public FSharpRef<int> observationOrdinal;

    /// <summary>
    /// Start, reset, self-rearm and mutex maps, all keyed by work id. Every wid queried must have
    /// an entry in each map that the evaluation reaches, or the Map indexer throws.
    /// </summary>
    public FSharpRef<FSharpMap<string, bool>> startSig;

    public FSharpRef<FSharpMap<string, bool>> resetSig;

    public FSharpRef<FSharpMap<string, bool>> selfRearm;

    public FSharpRef<FSharpMap<string, bool>> mutexOk;

    [DebuggerNonUserCode]
    internal WorkRunnableGate(FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr projectIr, ScanState state, FSharpMap<string, WorkRuntimeState> snap, WorkIndex index, FSharpMap<string, IrWork> worksById, bool globalGate, int effOriginStage, Lazy<GuardEnvironment> guardEnvLazy, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, FSharpRef<int> observationOrdinal, FSharpRef<FSharpMap<string, bool>> startSig, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpMap<string, bool>> mutexOk)
    {
      this.inputs = inputs;
      this.observer = observer;
      this.ProjectIr = projectIr;
      this.state = state;
      this.snap = snap;
      this.index = index;
      this.worksById = worksById;
      this.globalGate = globalGate;
      this.effOriginStage = effOriginStage;
      this.guardEnvLazy = guardEnvLazy;
      this.finishOf = finishOf;
      this.workTf = workTf;
      this.pendingEdgeTf = pendingEdgeTf;
      this.pendingCallTf = pendingCallTf;
      this.observationOrdinal = observationOrdinal;
      this.startSig = startSig;
      this.resetSig = resetSig;
      this.selfRearm = selfRearm;
      this.mutexOk = mutexOk;
    }

    /// <summary>
    /// Evaluation order: find the trigger, check the mutex map, check admissibility, then call
    /// CanAdmitWork for the IrWork found under wid in worksById.
    /// </summary>
    public override bool Invoke(string wid)
    {
      // A missing wid in snap throws before any signal is consulted.
      Phase phase = snap[wid].phaseValue;
      Phase ready = Phase.Ready;
      bool triggered;
      // A Ready work triggers from its start signal. A Ready work whose start signal is false
      // still falls through to the self-rearm path.
      if (phase.Equals(ready, LanguagePrimitives.GenericEqualityComparer) && startSig.contents[wid])
      {
        triggered = true;
      }
      else
      {
        // Outside the start path, a work triggers only if it is marked for self-rearm and its
        // reset signal is false. Example: a Running work with selfRearm true and resetSig true is
        // not triggered, so the method returns false.
        triggered = selfRearm.contents[wid];
        if (triggered)
        {
          triggered = !resetSig.contents[wid];
        }
      }
      // The checks are ordered cheapest first and short-circuit, so IsWorkAdmissible and the guard evaluation
      // inside CanAdmitWork run only for triggered works that pass the mutual-exclusion map.
      if (triggered && mutexOk.contents[wid] && IsWorkAdmissible(index, globalGate, effOriginStage, wid))
      {
        // worksById is read only here, so a wid that reaches this point must be present in it.
        return CanAdmitWork(inputs, observer, ProjectIr, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, worksById[wid]);
      }
      return false;
    }
  }

  /// <summary>
  /// Accepts only the codes 2 and 4. For example, 2 returns true and 3 returns false.
  /// </summary>
  [Serializable]
  internal sealed class TerminalCodeFilter : FSharpFunc<int, bool>
  {
    internal static readonly TerminalCodeFilter Instance = new TerminalCodeFilter();

    [DebuggerNonUserCode]
    internal TerminalCodeFilter()
    {
    }

    public override bool Invoke(int code)
    {
      if (code == 2)
      {
        return true;
      }
      return code == 4;
    }
  }

  /// <summary>
  /// Keeps a source endpoint only if its Ref belongs to the captured accepted-starts set.
  /// </summary>
  [Serializable]
  internal sealed class AcceptedStartSourceFilter : FSharpFunc<EndpointItem, bool>
  {
    public FSharpSet<string> acceptedStarts;

    [DebuggerNonUserCode]
    internal AcceptedStartSourceFilter(FSharpSet<string> acceptedStarts)
    {
      this.acceptedStarts = acceptedStarts;
    }

    public override bool Invoke(EndpointItem source)
    {
      return acceptedStarts.Contains(source.Ref);
    }
  }

  /// <summary>
  /// Same membership test as AcceptedStartSourceFilter, over its own captured set.
  /// </summary>
  [Serializable]
  internal sealed class AcceptedStartSourceCheck : FSharpFunc<EndpointItem, bool>
  {
    public FSharpSet<string> acceptedStarts;

    [DebuggerNonUserCode]
    internal AcceptedStartSourceCheck(FSharpSet<string> acceptedStarts)
    {
      this.acceptedStarts = acceptedStarts;
    }

    public override bool Invoke(EndpointItem source)
    {
      return acceptedStarts.Contains(source.Ref);
    }
  }

  /// <summary>
  /// Same membership test again. The set is captured when the closure is built, so later changes to
  /// the caller's variable are not seen.
  /// </summary>
  [Serializable]
  internal sealed class AcceptedStartSourceTest : FSharpFunc<EndpointItem, bool>
  {
    public FSharpSet<string> acceptedStarts;

    [DebuggerNonUserCode]
    internal AcceptedStartSourceTest(FSharpSet<string> acceptedStarts)
    {
      this.acceptedStarts = acceptedStarts;
    }

    public override bool Invoke(EndpointItem source)
    {
      return acceptedStarts.Contains(source.Ref);
    }
  }

  /// <summary>
  /// Delayed evaluation of a work's when expression. Nothing is evaluated until Invoke is called
  /// with unit.
  /// </summary>
  [Serializable]
  internal sealed class WhenGuardEvaluator : FSharpFunc<Unit, bool>
  {
    public FSharpOption<MilsScanSettings> inputs;

    public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

    public ScanState state;

    public Lazy<GuardEnvironment> guardEnvLazy;

    public FSharpFunc<string, bool> finishOf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;

    public FSharpRef<int> observationOrdinal;

    /// <summary>
    /// The work whose WhenExpr and Id are used on each invocation.
    /// </summary>
    public IrWork WorkIr;

    [DebuggerNonUserCode]
    internal WhenGuardEvaluator(FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ScanState state, Lazy<GuardEnvironment> guardEnvLazy, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, FSharpRef<int> observationOrdinal, IrWork workIr)
    {
      this.inputs = inputs;
      this.observer = observer;
      this.state = state;
      this.guardEnvLazy = guardEnvLazy;
      this.finishOf = finishOf;
      this.workTf = workTf;
      this.pendingEdgeTf = pendingEdgeTf;
      this.pendingCallTf = pendingCallTf;
      this.observationOrdinal = observationOrdinal;
      this.WorkIr = workIr;
    }

    /// <summary>
    /// ResolveGuardTf runs on every call with the current state and cells, so repeated invocations
    /// can give different results as those change. The option expression is passed as is, including
    /// when it is None.
    /// </summary>
    public override bool Invoke(Unit unitVar0)
    {
      FSharpOption<string> whenExpr = WorkIr.WhenExpr;
      return EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, ResolveGuardTf(state, workTf, pendingEdgeTf, pendingCallTf, WorkIr.Id), WorkIr, "when", true, whenExpr);
    }
  }

  /// <summary>
  /// Same as WhenGuardEvaluator except that it reads SkipWhenExpr, labels the guard "skip-when" and
  /// passes false instead of true for the boolean argument.
  /// </summary>
  [Serializable]
  internal sealed class SkipWhenGuardEvaluator : FSharpFunc<Unit, bool>
  {
    public FSharpOption<MilsScanSettings> inputs;

    public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

    public ScanState state;

    public Lazy<GuardEnvironment> guardEnvLazy;

    public FSharpFunc<string, bool> finishOf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;

    public FSharpRef<int> observationOrdinal;

    public IrWork WorkIr;

    [DebuggerNonUserCode]
    internal SkipWhenGuardEvaluator(FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ScanState state, Lazy<GuardEnvironment> guardEnvLazy, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, FSharpRef<int> observationOrdinal, IrWork workIr)
    {
      this.inputs = inputs;
      this.observer = observer;
      this.state = state;
      this.guardEnvLazy = guardEnvLazy;
      this.finishOf = finishOf;
      this.workTf = workTf;
      this.pendingEdgeTf = pendingEdgeTf;
      this.pendingCallTf = pendingCallTf;
      this.observationOrdinal = observationOrdinal;
      this.WorkIr = workIr;
    }

    /// <summary>
    /// Like the when guard, the transfer values are resolved again on every call, not once at
    /// construction.
    /// </summary>
    public override bool Invoke(Unit unitVar0)
    {
      FSharpOption<string> skipWhenExpr = WorkIr.SkipWhenExpr;
      return EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, ResolveGuardTf(state, workTf, pendingEdgeTf, pendingCallTf, WorkIr.Id), WorkIr, "skip-when", false, skipWhenExpr);
    }
  }

  [Serializable]
  internal sealed partial class WhileEvaluator : FSharpFunc<Unit, bool>
  {
    /// <summary>
    /// Captures the same context as the two guard evaluators above, but stores the work in a field
    /// named Work rather than WorkIr.
    /// </summary>
    public FSharpOption<MilsScanSettings> inputs;

    public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

    public ScanState state;

    public Lazy<GuardEnvironment> guardEnvLazy;

    public FSharpFunc<string, bool> finishOf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

    public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;

    public FSharpRef<int> observationOrdinal;

    public IrWork Work;
  }
}
