/*
 * Closure objects for the runtime's per-scan work evaluation. Each captures scan inputs and either
 * forwards to a RuntimeEngine method or computes a small result itself. WhileEvaluator and
 * WorkStepClosure hand a captured work to EvaluateGuardCondition and CheckWorkInterlocks.
 * CallActionSelector picks an action policy for a call from its phase code. SnapshotWorkStateFunc
 * builds a work's snapshot entry by overlaying values written during the scan onto the scan-start
 * state, and AbortWorkReset turns aborted, going works back to a ready state. The FSharpRef cells
 * are held as shared objects, so every closure given the same cell reads what was last stored in
 * it, while plain map fields stay as captured.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Runtime.CompilerServices;
using Melronor.Ir;
using Melronor.Rt;
using Melronor.Codegen;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    internal sealed partial class WhileEvaluator : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, bool>
    {
      /// <summary>
      /// Stores the captured scan context. The ref cells are kept as cells rather than their
      /// contents, so each later Invoke sees whatever the scan has stored in them by then, not
      /// their value at construction.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WhileEvaluator(global::Microsoft.FSharp.Core.FSharpOption<MilsScanSettings> inputs, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, global::Microsoft.FSharp.Core.Unit>> observer, ScanState state, global::System.Lazy<global::Melronor.Ir.GuardEnvironment> guardEnvLazy, global::Microsoft.FSharp.Core.FSharpFunc<string, bool> finishOf, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> workTf, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingEdgeTf, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingCallTf, global::Microsoft.FSharp.Core.FSharpRef<int> observationOrdinal, global::Melronor.Ir.IrWork work)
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
        this.Work = work;
      }

      /// <summary>
      /// Evaluates the captured work's while condition for the current scan and returns the guard
      /// result as a bool for F# callers that apply this closure to unit.
      /// </summary>
      public override bool Invoke(global::Microsoft.FSharp.Core.Unit unit)
      {
        // The work's optional while expression is passed on unchanged. This method does not test
        // whether it is present, so the empty case is left to EvaluateGuardCondition.
        global::Microsoft.FSharp.Core.FSharpOption<string> whileExpr = Work.WhileExpr;
        // The transfer-field map is resolved again on every call from the work-level, pending-edge
        // and pending-call cells for this work's Id, so values written earlier in the same scan
        // are seen. The label "while" and the true flag are fixed for this closure.
        return global::Melronor.Runtime.RuntimeEngine.EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, global::Melronor.Runtime.RuntimeEngine.ResolveGuardTf(state, workTf, pendingEdgeTf, pendingCallTf, Work.Id), Work, "while", true, whileExpr);
      }
    }

    /// <summary>
    /// Unit-to-bool closure that runs the interlock check for one captured work. It carries the
    /// project IR and work index in addition to the context WhileEvaluator holds.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkStepClosure : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, bool>
    {
      public global::Microsoft.FSharp.Core.FSharpOption<MilsScanSettings> inputs;

      public global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, global::Microsoft.FSharp.Core.Unit>> observer;

      public global::Melronor.Ir.ControlProjectIr ir;

      public ScanState state;

      public global::Melronor.Runtime.RuntimeEngine.WorkIndex index;

      public global::System.Lazy<global::Melronor.Ir.GuardEnvironment> guardEnvLazy;

      public global::Microsoft.FSharp.Core.FSharpFunc<string, bool> finishOf;

      /// <summary>
      /// Ref cells shared with the code that built this closure. Writes made through them elsewhere
      /// during the scan are visible here, and writes made by CheckWorkInterlocks through them are
      /// visible to other holders.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> workTf;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingEdgeTf;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingCallTf;

      public global::Microsoft.FSharp.Core.FSharpRef<int> observationOrdinal;

      public global::Melronor.Ir.IrWork Work;

      /// <summary>
      /// Stores every argument as given. No value is copied or checked, so a null reference here
      /// only surfaces when Invoke forwards it.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkStepClosure(global::Microsoft.FSharp.Core.FSharpOption<MilsScanSettings> inputs, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, global::Microsoft.FSharp.Core.Unit>> observer, global::Melronor.Ir.ControlProjectIr ir, ScanState state, global::Melronor.Runtime.RuntimeEngine.WorkIndex index, global::System.Lazy<global::Melronor.Ir.GuardEnvironment> guardEnvLazy, global::Microsoft.FSharp.Core.FSharpFunc<string, bool> finishOf, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> workTf, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingEdgeTf, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingCallTf, global::Microsoft.FSharp.Core.FSharpRef<int> observationOrdinal, global::Melronor.Ir.IrWork work)
      {
        this.inputs = inputs;
        this.observer = observer;
        this.ir = ir;
        this.state = state;
        this.index = index;
        this.guardEnvLazy = guardEnvLazy;
        this.finishOf = finishOf;
        this.workTf = workTf;
        this.pendingEdgeTf = pendingEdgeTf;
        this.pendingCallTf = pendingCallTf;
        this.observationOrdinal = observationOrdinal;
        this.Work = work;
      }

      public override bool Invoke(global::Microsoft.FSharp.Core.Unit unit)
      {
        // Forwards all captured values in CheckWorkInterlocks' parameter order, with null in the
        // slot just before the work. The bool it returns is this closure's result.
        return global::Melronor.Runtime.RuntimeEngine.CheckWorkInterlocks(inputs, observer, ir, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, null, Work);
      }
    }

    /// <summary>
    /// Decides, for a (work id, call index, call spec) tuple, whether that call is selected and, if
    /// it is, which action policy it runs with. Selection reads the current contents of the two
    /// shared call-state cells.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallActionSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int, global::Melronor.Ir.IrCallSpec>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy>>
    {
      public global::Melronor.Ir.IrWork Work;

      /// <summary>
      /// Per-work call phase codes, indexed by call position. Only codes 1 and 2 can select a call;
      /// any other code means not selected.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int[]>> nextCallPhases;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int[]>> nextCallTgtExec;

      /// <summary>
      /// Exec id that a phase-2 call's target exec id must equal for that call to be selected.
      /// </summary>
      public int execMatch;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallActionSelector(global::Melronor.Ir.IrWork work, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int[]>> nextCallPhases, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int[]>> nextCallTgtExec, int execMatch)
      {
        this.Work = work;
        this.nextCallPhases = nextCallPhases;
        this.nextCallTgtExec = nextCallTgtExec;
        this.execMatch = execMatch;
      }

      /// <summary>
      /// Example: phases [1,2,0], target execs [0,7,0], execMatch 7. Index 0 is selected because
      /// its phase is 1. Index 1 is selected because 7 equals 7. Index 2 is not, because its phase
      /// is 0. Index 3 is past the array, so None.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy> Invoke(global::System.Tuple<string, int, global::Melronor.Ir.IrCallSpec> call)
      {
        string workId = call.Item1;
        int callIndex = call.Item2;
        global::Melronor.Ir.IrCallSpec callSpec = call.Item3;
        // F# map indexing throws KeyNotFoundException when the work id is absent, so both maps
        // must already hold an entry for every work id this closure is applied to.
        int[] phases = this.nextCallPhases.contents[workId];
        int[] targetExecs = this.nextCallTgtExec.contents[workId];
        // An index at or beyond the phase array's length falls straight through to None instead of
        // throwing.
        if (callIndex < phases.Length)
        {
          bool selected;
          if (phases[callIndex] == 1)
          {
            selected = true;
          }
          else
          {
            // Phase 2 depends on the exec id. Phase 1 needs no match at all.
            if (phases[callIndex] == 2)
            {
              // The target exec array is bounds-checked on its own, because its length need not
              // equal the phase array's. A phase-2 call with no target entry is not selected.
              if (callIndex < targetExecs.Length)
              {
                selected = targetExecs[callIndex] == this.execMatch;
              }
              else
              {
                selected = false;
              }
            }
            else
            {
              selected = false;
            }
          }
          if (selected)
          {
            // The call's own action policy wins when present. Otherwise the captured Work's policy
            // is used, whatever work id the tuple carries.
            return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy>.Some(global::Microsoft.FSharp.Core.Operators.DefaultArg<global::Melronor.Core.ActionPolicy>(callSpec.ActionOpt, this.Work.ActionPolicy));
          }
        }
        // A null FSharpOption is None: the call is not selected.
        return null;
      }
    }

    /// <summary>
    /// Predicate on a work id that is true while that work's pre-sink-clear token differs from the
    /// captured exited root id.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TokenPendingPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, int> tokenNextBeforeSinkClear;

      public int exitedRoot;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TokenPendingPredicate(global::Microsoft.FSharp.Collections.FSharpMap<string, int> tokenNextBeforeSinkClear, int exitedRoot)
      {
        this.tokenNextBeforeSinkClear = tokenNextBeforeSinkClear;
        this.exitedRoot = exitedRoot;
      }

      public override bool Invoke(string u)
      {
        // The map is indexed directly, so a work id missing from tokenNextBeforeSinkClear throws
        // instead of returning false.
        return this.tokenNextBeforeSinkClear[u] != this.exitedRoot;
      }
    }

    /// <summary>
    /// Last stage of a curried int -&gt; string -&gt; int -&gt; string chain. It just applies the
    /// wrapped function to the final int.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntToStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner2)
      {
        this.inner2 = inner2;
      }

      public override string Invoke(int value)
      {
        return this.inner2.Invoke(value);
      }
    }

    /// <summary>
    /// Middle stage. It applies the wrapped function to the string and wraps the partial result
    /// again, so the next int goes through IntToStringWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToIntStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner3;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringToIntStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner3)
      {
        this.inner3 = inner3;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.inner3.Invoke(value);
        // Rewrapping at each stage keeps the result a concrete closure type from this file at
        // every level of the chain.
        return new global::Melronor.Runtime.RuntimeEngine.IntToStringWrapper(next);
      }
    }

    /// <summary>
    /// First stage. Applying an int, then a string, then an int reaches the wrapped function with
    /// all three arguments in that order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToCurriedStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner4;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntToCurriedStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner4)
      {
        this.inner4 = inner4;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = this.inner4.Invoke(value);
        // Each application builds a fresh wrapper around the partial result, so separate partial
        // applications share no state beyond the inner function.
        return new global::Melronor.Runtime.RuntimeEngine.StringToIntStringWrapper(next);
      }
    }

    /// <summary>
    /// Same shape as IntToStringWrapper. It is the last stage of a separate forwarder chain built
    /// by IntToCurriedStringForwarder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner5;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntToStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner5)
      {
        this.inner5 = inner5;
      }

      public override string Invoke(int value)
      {
        return this.inner5.Invoke(value);
      }
    }

    /// <summary>
    /// Middle stage of the forwarder chain. It applies the string and rewraps the result as
    /// IntToStringForwarder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToIntStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner6;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringToIntStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner6)
      {
        this.inner6 = inner6;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.inner6.Invoke(value);
        return new global::Melronor.Runtime.RuntimeEngine.IntToStringForwarder(next);
      }
    }

    /// <summary>
    /// Entry of the forwarder chain. It mirrors IntToCurriedStringWrapper stage for stage.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToCurriedStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner7;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntToCurriedStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner7)
      {
        this.inner7 = inner7;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = this.inner7.Invoke(value);
        return new global::Melronor.Runtime.RuntimeEngine.StringToIntStringForwarder(next);
      }
    }

    /// <summary>
    /// Maps a work id to a (work id, runtime state) pair for the end-of-scan snapshot, taking the
    /// scan-start state from snap as its base.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SnapshotWorkStateFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::System.Tuple<string, global::Melronor.Runtime.WorkRuntimeState>>
    {
      public bool emitSnapshot;

      public global::Microsoft.FSharp.Core.FSharpOption<MilsScanSettings> inputs;

      public global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, global::Microsoft.FSharp.Core.Unit>> observer;

      public global::Melronor.Ir.ControlProjectIr ir;

      public ScanState state;

      public global::Microsoft.FSharp.Collections.FSharpSet<string> aborts;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, int> latchResumes;

      /// <summary>
      /// Scan-start states keyed by work id. Invoke indexes it directly, so every work id passed in
      /// must be present.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.WorkRuntimeState> snap;

      public bool sensorInputs;

      public global::Melronor.Runtime.RuntimeEngine.WorkIndex index;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> worksById;

      public bool globalGate;

      public int effOriginStage;

      public global::System.Lazy<global::Melronor.Ir.GuardEnvironment> guardEnvLazy;

      public global::Microsoft.FSharp.Core.FSharpFunc<string, bool> finishOf;

      public global::Microsoft.FSharp.Collections.FSharpSet<string> productSinkWorks;

      public global::Microsoft.FSharp.Collections.FSharpSet<string> productScrapWorks;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<string>> forkPeersBySink;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>> lastTokenFields;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> workTf;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<string>>> workOwn;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<string>>> workWm;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingEdgeTf;

      public global::System.Collections.Generic.List<global::System.Tuple<global::Melronor.Ir.IrWork, int, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::Melronor.Ir.ScalarValue>>>> recordedWrites;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingCallTf;

      public global::Microsoft.FSharp.Core.FSharpRef<int> observationOrdinal;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> startSig;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> resetSig;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> selfRearm;

      /// <summary>
      /// Tokens assigned during the scan, read through the cell at each Invoke. A missing entry
      /// means keep the snapshot's token root id.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int>> tokenNext;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int>> tokenSpecNext;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> unlatchAuth;

      public global::Microsoft.FSharp.Core.FSharpRef<int> exitCount;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>>> mergedSubRoots;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>>> batchSubRoots;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<int>> traceExitedRoots;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<int>> traceScrappedRoots;

      public global::System.Collections.Generic.List<PartTraceEvent> traceEvents;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int[]>> nextCallPhases;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int[]>> nextCallTgtExec;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> callsDone;

      /// <summary>
      /// Held as a plain immutable map, not a ref cell, so its eligibility values are those present
      /// when this closure was built.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, int> eligScanNow;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> mutexOk;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<string>> completedThisScanV1;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<string>> skippedThisScanV1;

      /// <summary>
      /// Another plain map, so later writes elsewhere do not change what this closure holds.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, int> tokenNextBeforeSinkClear;

      /// <summary>
      /// Stores all captured scan context as given. Invoke reads only some of these fields.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SnapshotWorkStateFunc(bool emitSnapshot, global::Microsoft.FSharp.Core.FSharpOption<MilsScanSettings> inputs, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, global::Microsoft.FSharp.Core.Unit>> observer, global::Melronor.Ir.ControlProjectIr ir, ScanState state, global::Microsoft.FSharp.Collections.FSharpSet<string> aborts, global::Microsoft.FSharp.Collections.FSharpMap<string, int> latchResumes, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.WorkRuntimeState> snap, bool sensorInputs, global::Melronor.Runtime.RuntimeEngine.WorkIndex index, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> worksById, bool globalGate, int effOriginStage, global::System.Lazy<global::Melronor.Ir.GuardEnvironment> guardEnvLazy, global::Microsoft.FSharp.Core.FSharpFunc<string, bool> finishOf, global::Microsoft.FSharp.Collections.FSharpSet<string> productSinkWorks, global::Microsoft.FSharp.Collections.FSharpSet<string> productScrapWorks, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<string>> forkPeersBySink, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>> lastTokenFields, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> workTf, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<string>>> workOwn, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<string>>> workWm, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingEdgeTf, global::System.Collections.Generic.List<global::System.Tuple<global::Melronor.Ir.IrWork, int, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::Melronor.Ir.ScalarValue>>>> recordedWrites, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingCallTf, global::Microsoft.FSharp.Core.FSharpRef<int> observationOrdinal, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> startSig, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> resetSig, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> selfRearm, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int>> tokenNext, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int>> tokenSpecNext, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> unlatchAuth, global::Microsoft.FSharp.Core.FSharpRef<int> exitCount, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>>> mergedSubRoots, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>>> batchSubRoots, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<int>> traceExitedRoots, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<int>> traceScrappedRoots, global::System.Collections.Generic.List<PartTraceEvent> traceEvents, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int[]>> nextCallPhases, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int[]>> nextCallTgtExec, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> callsDone, global::Microsoft.FSharp.Collections.FSharpMap<string, int> eligScanNow, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> mutexOk, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<string>> completedThisScanV1, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<string>> skippedThisScanV1, global::Microsoft.FSharp.Collections.FSharpMap<string, int> tokenNextBeforeSinkClear)
      {
        this.emitSnapshot = emitSnapshot;
        this.inputs = inputs;
        this.observer = observer;
        this.ir = ir;
        this.state = state;
        this.aborts = aborts;
        this.latchResumes = latchResumes;
        this.snap = snap;
        this.sensorInputs = sensorInputs;
        this.index = index;
        this.worksById = worksById;
        this.globalGate = globalGate;
        this.effOriginStage = effOriginStage;
        this.guardEnvLazy = guardEnvLazy;
        this.finishOf = finishOf;
        this.productSinkWorks = productSinkWorks;
        this.productScrapWorks = productScrapWorks;
        this.forkPeersBySink = forkPeersBySink;
        this.lastTokenFields = lastTokenFields;
        this.workTf = workTf;
        this.workOwn = workOwn;
        this.workWm = workWm;
        this.pendingEdgeTf = pendingEdgeTf;
        this.recordedWrites = recordedWrites;
        this.pendingCallTf = pendingCallTf;
        this.observationOrdinal = observationOrdinal;
        this.startSig = startSig;
        this.resetSig = resetSig;
        this.selfRearm = selfRearm;
        this.tokenNext = tokenNext;
        this.tokenSpecNext = tokenSpecNext;
        this.unlatchAuth = unlatchAuth;
        this.exitCount = exitCount;
        this.mergedSubRoots = mergedSubRoots;
        this.batchSubRoots = batchSubRoots;
        this.traceExitedRoots = traceExitedRoots;
        this.traceScrappedRoots = traceScrappedRoots;
        this.traceEvents = traceEvents;
        this.nextCallPhases = nextCallPhases;
        this.nextCallTgtExec = nextCallTgtExec;
        this.callsDone = callsDone;
        this.eligScanNow = eligScanNow;
        this.mutexOk = mutexOk;
        this.completedThisScanV1 = completedThisScanV1;
        this.skippedThisScanV1 = skippedThisScanV1;
        this.tokenNextBeforeSinkClear = tokenNextBeforeSinkClear;
      }

      /// <summary>
      /// The work's state as the scan leaves it for the snapshot: the next token, eligibility and
      /// call records where the scan wrote them, else the scan-start state.
      /// </summary>
      public override global::System.Tuple<string, global::Melronor.Runtime.WorkRuntimeState> Invoke(string wid)
      {
        // The base state. Every field not overridden below is carried over from it as is.
        WorkRuntimeState s = snap[wid];
        // TryFind yields null (None) when the work has no entry, and each null falls back to the
        // base state's field.
        FSharpOption<int> token = global::Microsoft.FSharp.Collections.MapModule.TryFind(wid, tokenNext.contents);
        FSharpOption<int> spec = global::Microsoft.FSharp.Collections.MapModule.TryFind(wid, tokenSpecNext.contents);
        FSharpOption<int> elig = global::Microsoft.FSharp.Collections.MapModule.TryFind(wid, eligScanNow);
        FSharpOption<int[]> cp = global::Microsoft.FSharp.Collections.MapModule.TryFind(wid, nextCallPhases.contents);
        FSharpOption<int[]> te = global::Microsoft.FSharp.Collections.MapModule.TryFind(wid, nextCallTgtExec.contents);
        // Example: snap has token root 3 and spec 4, tokenNext maps this work to 5, and
        // tokenSpecNext has no entry. The result then has token 5, spec 4, and all other fields
        // from snap except any found eligibility or call arrays.
        return global::System.Tuple.Create(wid, WithScanFields(s, s.phaseValue, s.elapsedMsValue, s.execIdValue, s.prevExecIdValue, token != null ? token.Value : s.tokenRootIdValue, spec != null ? spec.Value : s.tokenSpecIdValue, s.latchMemFlag, s.outputIntentFlag, elig != null ? elig.Value : s.eligibleSinceScanValue, cp != null ? cp.Value : s.callPhasesValues, te != null ? te.Value : s.callTargetExecIdValues, s.callCommandExecIdValues));
      }
    }

    /// <summary>
    /// Two-argument closure, used as a map step over (work id, state) pairs, that resets works
    /// listed in aborts. Both captured collections are immutable values.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AbortWorkReset : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, global::Melronor.Runtime.WorkRuntimeState, global::Melronor.Runtime.WorkRuntimeState>
    {
      public global::Microsoft.FSharp.Collections.FSharpSet<string> aborts;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.WorkRuntimeState> snap;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AbortWorkReset(global::Microsoft.FSharp.Collections.FSharpSet<string> aborts, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.WorkRuntimeState> snap)
      {
        this.aborts = aborts;
        this.snap = snap;
      }

      /// <summary>
      /// Returns either a fresh ready state or the incoming state unchanged. It never changes the
      /// passed state.
      /// </summary>
      public override global::Melronor.Runtime.WorkRuntimeState Invoke(string wid, global::Melronor.Runtime.WorkRuntimeState work)
      {
        // Works not in the abort set pass through untouched.
        if (this.aborts.Contains(wid))
        {
          global::Melronor.Core.Phase snapPhase = this.snap[wid].phaseValue;
          global::Melronor.Core.Phase going = global::Melronor.Core.Phase.Going;
          // Reset happens only when the scan-start phase in snap, not the incoming state's phase,
          // is Going. An aborted work that started the scan in any other phase keeps its current
          // state.
          if (snapPhase.Equals(going, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
          {
            // The new exec id is derived from the scan-start exec id, so repeated resets within a
            // scan with the same snap produce the same id.
            int execId = global::Melronor.Runtime.RuntimeEngine.NextExecId(this.snap[wid].execIdValue);
            // The new state keeps the current token root and spec ids and uses the new exec id for
            // both exec fields. It clears the flags and counters and zero-fills the call arrays,
            // sized from the current state's call arrays.
            return new global::Melronor.Runtime.WorkRuntimeState(global::Melronor.Core.Phase.Ready, false, 0, execId, execId, false, work.tokenRootIdValue, work.tokenSpecIdValue, false, false, false, false, 0, -1, false, 0.0, 0, 0, 0, global::Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<int>(work.callPhasesValues.Length), global::Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<int>(work.callTargetExecIdValues.Length), global::Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<int>(work.callPhasesValues.Length), global::Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<byte>(work.callPhasesValues.Length), global::Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<int>(work.callPhasesValues.Length), global::Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<int>(work.callPhasesValues.Length), false, 0, false, false, false, false, 0);
          }
        }
        // Reached for non-aborted works and for aborted works whose scan-start phase was not
        // Going.
        return work;
      }
    }

    [global::System.Serializable]
    internal sealed partial class NextWorkPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      /// <summary>
      /// Work index captured for the predicate's lookups.
      /// </summary>
      public global::Melronor.Runtime.RuntimeEngine.WorkIndex index;

      /// <summary>
      /// Immutable map of initial work states held by value, so it stays as it was when captured.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.WorkRuntimeState> nextWorksInitial;
    }
  }
}
