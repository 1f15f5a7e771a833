/*
 * Supplies the function objects that a call-arbitration pass passes to F# list and sequence
 * operations. They record each call's grant symbol under its target work, sort calls per target,
 * rank works by a memoized height and list each work's mutex partners. A call record is an
 * eight-slot tuple: caller work, call spec, target work, observed work and four symbols, with the
 * last symbol in the nested Rest tuple. Several selectors share mutable state with their callers:
 * the incomingCallGrants dictionary, and the heightMemo dictionary and heightVisiting set handed
 * to ComputeHeight. The height keys index heightMemo directly, so heights for every sorted work
 * must exist before those keys are taken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;

#nullable enable

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Closure used as a delayed sequence body. Each time it runs, it records the call's grant
    /// symbol against its target and yields the call as one eight-slot tuple.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallGrantRecorder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::System.Collections.Generic.IEnumerable<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>>
    {
      /// <summary>
      /// Shared with the caller and mutated by Invoke. It maps a target work Id to the (grant
      /// symbol, reuse flag) pairs of the calls aimed at that target.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<global::System.Tuple<string, bool>>> incomingCallGrants;
      /// <summary>
      /// Caller work; it is kept only to be returned as the first slot of the record.
      /// </summary>
      public global::Melronor.Ir.IrWork Work;
      /// <summary>
      /// Call spec whose ReuseCompleted flag is stored next to the grant symbol.
      /// </summary>
      public global::Melronor.Ir.IrCallSpec CallSpec6;
      /// <summary>
      /// Work whose Id selects which list in incomingCallGrants receives the grant.
      /// </summary>
      public global::Melronor.Ir.IrWork targetCmd;
      /// <summary>
      /// Observed work, passed through unchanged to the fourth slot of the record.
      /// </summary>
      public global::Melronor.Ir.IrWork obsWork;
      /// <summary>
      /// The four symbols go unchanged into the yielded tuple. A .NET tuple holds seven items
      /// before Rest, so doneSym lands in the nested Rest slot.
      /// </summary>
      public string reqSym;
      public string grantSym;
      public string actSym;
      public string doneSym;
      /// <summary>
      /// Captures the shared grant dictionary by reference, along with the call's works and
      /// symbols. Nothing is recorded until Invoke runs.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallGrantRecorder(global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<global::System.Tuple<string, bool>>> incomingCallGrants, global::Melronor.Ir.IrWork w, global::Melronor.Ir.IrCallSpec cb, global::Melronor.Ir.IrWork targetCmd, global::Melronor.Ir.IrWork obsWork, string reqSym, string grantSym, string actSym, string doneSym) : base()
      {
        this.incomingCallGrants = incomingCallGrants;
        this.Work = w;
        this.CallSpec6 = cb;
        this.targetCmd = targetCmd;
        this.obsWork = obsWork;
        this.reqSym = reqSym;
        this.grantSym = grantSym;
        this.actSym = actSym;
        this.doneSym = doneSym;
      }
      public override global::System.Collections.Generic.IEnumerable<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar)
      {
        // The indexer throws KeyNotFoundException unless a list already exists for targetCmd.Id,
        // so the dictionary must be seeded for every target first. Each invocation appends again,
        // so evaluating the sequence twice records the grant twice.
        incomingCallGrants[targetCmd.Id].Add(new global::System.Tuple<string, bool>(grantSym, CallSpec6.ReuseCompleted));
        // Yields exactly one record. Its slot order (caller, spec, target, observed work, request,
        // grant, act, done) is the layout every selector below takes apart.
        return global::Microsoft.FSharp.Collections.SeqModule.Singleton<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>(new global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>(Work, CallSpec6, targetCmd, obsWork, reqSym, grantSym, actSym, new global::System.Tuple<string>(doneSym)));
      }
    }
    /// <summary>
    /// Forwards each int argument unchanged to the wrapped int-to-string function. It serves as the
    /// second stage of StringIntStringCurry.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2) : base()
      {
        this.Inner = clo2;
      }
      public override string Invoke(int arg20)
      {
        return Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-stage string-then-int function. Applying it to a string invokes OuterFunc once and wraps
    /// the function it returns, so the string step runs at partial application, not at the final
    /// call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntStringCurry : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> OuterFunc;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringIntStringCurry(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1) : base()
      {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        // Whatever OuterFunc does with the string happens here, once per partial application. The
        // wrapper returned on the next line only forwards.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2 = OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.IntStringAdapter(clo2);
      }
    }
    /// <summary>
    /// Forwarding wrapper for a string-to-string function, returned by StringPairCurry as its
    /// second stage.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) : base()
      {
        this.Inner = clo2;
      }
      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-stage string-then-string function built like StringIntStringCurry. OuterFunc runs on the
    /// first string, and its result is wrapped in a StringAdapter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairCurry : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringPairCurry(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) : base()
      {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringAdapter(clo2);
      }
    }
    /// <summary>
    /// Forwards int arguments to the wrapped function. It pairs with StringIntStringMapper the way
    /// IntStringAdapter pairs with StringIntStringCurry.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2) : base()
      {
        this.Inner = clo2;
      }
      public override string Invoke(int arg20)
      {
        return Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Same shape as StringIntStringCurry, but its second stage is wrapped in IntStringWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntStringMapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> OuterFunc;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringIntStringMapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1) : base()
      {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2 = OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.IntStringWrapper(clo2);
      }
    }
    /// <summary>
    /// Forwarding wrapper for a string-to-string function, created by StringPairMapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringMapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringMapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) : base()
      {
        this.Inner = clo2;
      }
      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Same shape as StringPairCurry, but its second stage is wrapped in StringMapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairMapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringPairMapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) : base()
      {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2 = OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringMapper(clo2);
      }
    }
    /// <summary>
    /// Predicate that matches a work by exact, case-sensitive Id. string.Equals also returns true
    /// when both Ids are null.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool>
    {
      public string tid;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkIdMatcher(string tid) : base()
      {
        this.tid = tid;
      }
      public override bool Invoke(global::Melronor.Ir.IrWork x)
      {
        return string.Equals(x.Id, tid);
      }
    }
    /// <summary>
    /// Maps a (target Id, calls) group to the target work's (Uid, Id), found by searching the
    /// project's works.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkUidLookup : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>>, global::System.Tuple<string, string>>
    {
      public global::Melronor.Ir.ControlProjectIr ControlProject;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkUidLookup(global::Melronor.Ir.ControlProjectIr ir) : base()
      {
        this.ControlProject = ir;
      }
      public override global::System.Tuple<string, string> Invoke(global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>> tupledArg)
      {
        string tid = tupledArg.Item1;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>> callspecs = tupledArg.Item2;
        // ListModule.Find throws KeyNotFoundException when no work has Id tid, so each group key
        // must name a work in ControlProject.Works. If several works share the Id, the first match
        // wins.
        global::Melronor.Ir.IrWork tc = global::Microsoft.FSharp.Collections.ListModule.Find<global::Melronor.Ir.IrWork>((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool>)new global::Melronor.Codegen.TypedPlcIr.WorkIdMatcher(tid), ControlProject.Works);
        return new global::System.Tuple<string, string>(tc.Uid, tc.Id);
      }
    }
    /// <summary>
    /// Same Id-equality predicate as WorkIdMatcher, used by SortedCallsByWork.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool>
    {
      public string tid;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkIdPredicate(string tid) : base()
      {
        this.tid = tid;
      }
      public override bool Invoke(global::Melronor.Ir.IrWork x)
      {
        return string.Equals(x.Id, tid);
      }
    }
    /// <summary>
    /// Builds the sort key for one call in a target's group: target Uid, target Id, the third item
    /// from CallArbitration.order, caller Uid, caller Id and call index.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallSortKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::System.Tuple<string, string, string, string, string, int>>
    {
      public global::Melronor.Ir.ControlProjectIr ControlProject;
      public string tid;
      /// <summary>
      /// Target work already resolved from tid by SortedCallsByWork, so each key reuses it instead
      /// of searching the works again.
      /// </summary>
      public global::Melronor.Ir.IrWork TargetCmd2;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallSortKeySelector(global::Melronor.Ir.ControlProjectIr ir, string tid, global::Melronor.Ir.IrWork tc) : base()
      {
        this.ControlProject = ir;
        this.tid = tid;
        this.TargetCmd2 = tc;
      }
      public override global::System.Tuple<string, string, string, string, string, int> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg)
      {
        global::Melronor.Ir.IrWork w = tupledArg.Item1;
        global::Melronor.Ir.IrCallSpec cb = tupledArg.Item2;
        global::Melronor.Ir.IrWork targetCmd = tupledArg.Item3;
        global::Melronor.Ir.IrWork obsWork = tupledArg.Item4;
        string __ = tupledArg.Item5;
        string ___ = tupledArg.Item6;
        string ____ = tupledArg.Item7;
        string doneSym = tupledArg.Rest.Item1;
        // Only the third item of the arbitration result goes into the key.
        global::System.Tuple<string, string, string> arbitration = global::Melronor.Ir.CallArbitration.order(ControlProject, tid, cb);
        // Within one group the target parts are equal, so order is set by the arbitration item,
        // then caller Uid and Id, then CallIndex. F# compares tuples item by item and strings
        // ordinally. For arbitration items "B" and "A", the "A" call sorts first; with equal
        // items, caller Uid "u1" comes before "u2"; calls from the same caller fall back to
        // CallIndex, 0 before 1.
        return new global::System.Tuple<string, string, string, string, string, int>(TargetCmd2.Uid, TargetCmd2.Id, arbitration.Item3, w.Uid, w.Id, cb.CallIndex);
      }
    }
    /// <summary>
    /// Turns a (target Id, calls) group into the same Id paired with its calls sorted by
    /// CallSortKeySelector. The target work is resolved once per group and shared by every key.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SortedCallsByWork : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>>, global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>>>
    {
      public global::Melronor.Ir.ControlProjectIr ControlProject;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SortedCallsByWork(global::Melronor.Ir.ControlProjectIr ir) : base()
      {
        this.ControlProject = ir;
      }
      public override global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>> Invoke(global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>> tupledArg)
      {
        string tid = tupledArg.Item1;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>> callspecs = tupledArg.Item2;
        // Throws KeyNotFoundException if tid matches no work, before any sorting starts.
        global::Melronor.Ir.IrWork tc = global::Microsoft.FSharp.Collections.ListModule.Find<global::Melronor.Ir.IrWork>((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool>)new global::Melronor.Codegen.TypedPlcIr.WorkIdPredicate(tid), ControlProject.Works);
        // ListModule.SortBy returns a new list and leaves callspecs unchanged; an empty group
        // stays empty.
        return new global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>>(tid, global::Microsoft.FSharp.Collections.ListModule.SortBy<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::System.Tuple<string, string, string, string, string, int>>((global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::System.Tuple<string, string, string, string, string, int>>) new global::Melronor.Codegen.TypedPlcIr.CallSortKeySelector(ControlProject, tid, tc), callspecs));
      }
    }
    /// <summary>
    /// Projects a call record to its target work's Id, the same key CallGrantRecorder uses for
    /// incomingCallGrants.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdSelector7 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkIdSelector7() : base()
      {
      }
      public override string Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg)
      {
        global::Melronor.Ir.IrWork pw = tupledArg.Item1;
        global::Melronor.Ir.IrCallSpec cb = tupledArg.Item2;
        global::Melronor.Ir.IrWork targetCmd = tupledArg.Item3;
        global::Melronor.Ir.IrWork obsWork = tupledArg.Item4;
        string reqSym = tupledArg.Item5;
        string grantSym = tupledArg.Item6;
        string actSym = tupledArg.Item7;
        string doneSym = tupledArg.Rest.Item1;
        return targetCmd.Id;
      }
      /// <summary>
      /// The selector holds no state, so this one shared instance serves every use.
      /// </summary>
      internal static readonly global::Melronor.Codegen.TypedPlcIr.WorkIdSelector7 IdSelectorInstance = new global::Melronor.Codegen.TypedPlcIr.WorkIdSelector7();
    }
    /// <summary>
    /// Pairs a work's Id with its resolved call specs. Each spec is a (call spec, callee string,
    /// int list) triple as returned by CodegenEngine.resolveCallSpecs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkCallSpecsMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>>>>>
    {
      public global::Melronor.Ir.ControlProjectIr ControlProject;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkCallSpecsMapper(global::Melronor.Ir.ControlProjectIr ir) : base()
      {
        this.ControlProject = ir;
      }
      public override global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>>>> Invoke(global::Melronor.Ir.IrWork w)
      {
        return new global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>>>>(w.Id, global::Melronor.Codegen.CodegenEngine.resolveCallSpecs(ControlProject, w));
      }
    }
    /// <summary>
    /// Adapts ComputeHeight into a one-argument function of a work Id. It captures the two lookup
    /// maps plus the shared memo and visiting set.
    /// </summary>
    [global::System.Serializable]
    internal sealed class HeightCalculator : global::Microsoft.FSharp.Core.FSharpFunc<string, int>
    {
      /// <summary>
      /// Map from work Id to work, handed to ComputeHeight unchanged.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> byWorkId;
      /// <summary>
      /// Map from work Id to resolved calls, in the triple shape that WorkCallSpecsMapper produces.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>>>> rCalls;
      /// <summary>
      /// The same dictionary instance is used on every invocation. Whatever ComputeHeight stores in
      /// it is visible to later calls and to the height key selectors below.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, int> heightMemo;
      /// <summary>
      /// Passed by reference with the memo, so every ComputeHeight call made through this closure
      /// works on one set.
      /// </summary>
      public global::System.Collections.Generic.HashSet<string> heightVisiting;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal HeightCalculator(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> byWorkId, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>>>> rCalls, global::System.Collections.Generic.Dictionary<string, int> heightMemo, global::System.Collections.Generic.HashSet<string> heightVisiting) : base()
      {
        this.byWorkId = byWorkId;
        this.rCalls = rCalls;
        this.heightMemo = heightMemo;
        this.heightVisiting = heightVisiting;
      }
      public override int Invoke(string wid)
      {
        // Every argument except wid is captured state, so repeated calls, for the same Id or
        // different ones, share one memo.
        return global::Melronor.Codegen.TypedPlcIr.ComputeHeight(this.byWorkId, this.rCalls, this.heightMemo, this.heightVisiting, wid);
      }
    }
    /// <summary>
    /// Maps a resolved call to the two work Ids it involves. The first is the callee; the second is
    /// the observed work when one is named and known, otherwise the callee again.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallSourceIds : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>>, global::Microsoft.FSharp.Collections.FSharpList<string>>
    {
      /// <summary>
      /// Decides whether an observed work Id counts; only Ids present as keys are used.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> byWorkId;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallSourceIds(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> byWorkId) : base()
      {
        this.byWorkId = byWorkId;
      }
      public override global::Microsoft.FSharp.Collections.FSharpList<string> Invoke(global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, global::Microsoft.FSharp.Collections.FSharpList<int>> tupledArg)
      {
        global::Melronor.Ir.IrCallSpec cb = tupledArg.Item1;
        string calleeUid = tupledArg.Item2;
        global::Microsoft.FSharp.Collections.FSharpList<int> __ = tupledArg.Item3;
        string obsDomainId;
        global::Microsoft.FSharp.Core.FSharpOption<string> observeWorkIdOpt = cb.ObserveWorkIdOpt;
        global::Microsoft.FSharp.Core.FSharpOption<string> current;
        // An absent F# option is represented as null, which this test detects.
        if (observeWorkIdOpt != null)
        {
          string x = observeWorkIdOpt.Value;
          // An observed Id that is not a key of byWorkId is treated as if no observed work were
          // named.
          if (byWorkId.ContainsKey(x))
          {
            current = global::Microsoft.FSharp.Core.FSharpOption<string>.Some(x);
          }
          else
          {
            current = null;
          }
        }
        else
        {
          current = null;
        }
        string results;
        if (current != null)
        {
          results = current.Value;
        }
        else
        {
          results = calleeUid;
        }
        obsDomainId = results;
        // Always two elements, possibly equal. With callee "c1" and observed "w2" present in
        // byWorkId the result is [c1; w2]. With no observed Id, or with "w2" missing from the map,
        // it is [c1; c1].
        return global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(calleeUid, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(obsDomainId, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty));
      }
    }
    /// <summary>
    /// Ascending sort key (height, Uid, Id): lower heights come first, and ties are broken by Uid
    /// and then Id.
    /// </summary>
    [global::System.Serializable]
    internal sealed class HeightKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<int, string, string>>
    {
      public global::System.Collections.Generic.Dictionary<string, int> heightMemo;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal HeightKeySelector(global::System.Collections.Generic.Dictionary<string, int> heightMemo) : base()
      {
        this.heightMemo = heightMemo;
      }
      public override global::System.Tuple<int, string, string> Invoke(global::Melronor.Ir.IrWork w)
      {
        // The indexer throws KeyNotFoundException when w.Id has no memoized height. Heights must
        // therefore be computed for every work before sorting with this key.
        return new global::System.Tuple<int, string, string>(heightMemo[w.Id], w.Uid, w.Id);
      }
    }
    /// <summary>
    /// Sort key that puts higher heights first by negating the height. Uid and Id still break ties
    /// in ascending order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReverseHeightKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<int, string, string>>
    {
      public global::System.Collections.Generic.Dictionary<string, int> heightMemo;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ReverseHeightKeySelector(global::System.Collections.Generic.Dictionary<string, int> heightMemo) : base()
      {
        this.heightMemo = heightMemo;
      }
      public override global::System.Tuple<int, string, string> Invoke(global::Melronor.Ir.IrWork w)
      {
        // Heights 5 and 2 become -5 and -2, so the height-5 work sorts first; equal heights are
        // then compared by Uid.
        return new global::System.Tuple<int, string, string>(-heightMemo[w.Id], w.Uid, w.Id);
      }
    }
    /// <summary>
    /// Reads a work's memoized height. Like the key selectors, it throws if that height has not
    /// been computed.
    /// </summary>
    [global::System.Serializable]
    internal sealed class HeightSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, int>
    {
      public global::System.Collections.Generic.Dictionary<string, int> heightMemo;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal HeightSelector(global::System.Collections.Generic.Dictionary<string, int> heightMemo) : base()
      {
        this.heightMemo = heightMemo;
      }
      public override int Invoke(global::Melronor.Ir.IrWork w)
      {
        return heightMemo[w.Id];
      }
    }
    /// <summary>
    /// Pairs each call record with a (caller Id, CallIndex) key and leaves the record itself
    /// unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallKeyPairer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::System.Tuple<global::System.Tuple<string, int>, global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallKeyPairer() : base()
      {
      }
      public override global::System.Tuple<global::System.Tuple<string, int>, global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tup)
      {
        global::Melronor.Ir.IrWork w = tup.Item1;
        global::Melronor.Ir.IrCallSpec cb = tup.Item2;
        // Two calls from the same caller with the same CallIndex get equal keys.
        return new global::System.Tuple<global::System.Tuple<string, int>, global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>(new global::System.Tuple<string, int>(w.Id, cb.CallIndex), tup);
      }
      internal static readonly global::Melronor.Codegen.TypedPlcIr.CallKeyPairer CallKeyPairerInstance = new global::Melronor.Codegen.TypedPlcIr.CallKeyPairer();
    }
    /// <summary>
    /// Key of (Uid, Id), which orders works by Uid with Id as the tie-breaker.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UidIdSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<string, string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal UidIdSelector() : base()
      {
      }
      public override global::System.Tuple<string, string> Invoke(global::Melronor.Ir.IrWork w)
      {
        return new global::System.Tuple<string, string>(w.Uid, w.Id);
      }
      internal static readonly global::Melronor.Codegen.TypedPlcIr.UidIdSelector UidIdSelectorInstance = new global::Melronor.Codegen.TypedPlcIr.UidIdSelector();
    }
    /// <summary>
    /// Two-argument closure for indexed list functions that maps position idx and work w to (w.Id,
    /// idx). For example, index 2 with a work whose Id is "w" gives ("w", 2).
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedIdPairer : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Melronor.Ir.IrWork, global::System.Tuple<string, int>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IndexedIdPairer() : base()
      {
      }
      public override global::System.Tuple<string, int> Invoke(int idx, global::Melronor.Ir.IrWork w)
      {
        return new global::System.Tuple<string, int>(w.Id, idx);
      }
      internal static readonly global::Melronor.Codegen.TypedPlcIr.IndexedIdPairer IndexedIdPairerInstance = new global::Melronor.Codegen.TypedPlcIr.IndexedIdPairer();
    }
    /// <summary>
    /// Returns the other side of a mutex pair that contains the captured work, or None when the
    /// work is on neither side.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MutexPartnerSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrMutex, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
      public global::Melronor.Ir.IrWork Work;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MutexPartnerSelector(global::Melronor.Ir.IrWork w) : base()
      {
        this.Work = w;
      }
      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Melronor.Ir.IrMutex pair)
      {
        // Left is checked first, so a pair that names the work on both sides yields the work's own
        // Id.
        if (string.Equals(pair.Left, this.Work.Id))
        {
          return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(pair.Right);
        }
        else if (string.Equals(pair.Right, this.Work.Id))
        {
          return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(pair.Left);
        }
        else
        {
          return null;
        }
      }
    }
    /// <summary>
    /// Pairs a work Id with the distinct Ids of every work that shares a mutex with it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkMutexPartners : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<string>>>
    {
      public global::Melronor.Ir.ControlProjectIr ControlProject;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkMutexPartners(global::Melronor.Ir.ControlProjectIr ir) : base()
      {
        this.ControlProject = ir;
      }
      public override global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<string>> Invoke(global::Melronor.Ir.IrWork w)
      {
        // Choose keeps pair order and Distinct keeps first occurrences. For work a with mutexes
        // (a,b), (c,a), (b,a), the partners are [b; c; b], reduced to [b; c]. A work in no mutex
        // gets an empty list.
        return new global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<string>>(w.Id, global::Microsoft.FSharp.Collections.ListModule.Distinct<string>(global::Microsoft.FSharp.Collections.ListModule.Choose<global::Melronor.Ir.IrMutex, string>((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrMutex, global::Microsoft.FSharp.Core.FSharpOption<string>>)new global::Melronor.Codegen.TypedPlcIr.MutexPartnerSelector(w), ControlProject.Mutexes)));
      }
    }
    [global::System.Serializable]
    internal sealed partial class PeersByWorkSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork>>>
    {
      /// <summary>
      /// Project IR captured by the selector, the same kind of reference the other selectors hold
      /// in their ControlProject field.
      /// </summary>
      public global::Melronor.Ir.ControlProjectIr ControlProject;
    }
  }
}
