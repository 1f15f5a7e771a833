/*
 * Builds the small F# function objects used while lowering to IR: predicates and projections over
 * (name, int, flag, optional sensing policy) entries, converters from KeyValuePair to tuple, edge
 * builders for graphs of call bindings, and wrappers that pass captured context into the recursive
 * IrLowering.dln and IrLowering.dlq walks. The entry predicates test a policy Tag of 3, which
 * VirtualDurationMs shows to be the SensingVirtual case. Together they split entries into
 * virtual-with-flag, virtual-without-flag, virtual-without-duration and non-virtual groups.
 * Stateless closures are shared through a static Instance, while capturing closures copy their
 * context into public fields at construction. The walker closures keep the incoming-policy map in
 * an FSharpRef cell, so any holders given the same cell see writes made through it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir
{
  public static partial class IrLowering
  {
    [Serializable]
    internal sealed partial class HasVirtualPolicy : FSharpFunc<Tuple<string, int, bool, FSharpOption<SensingPolicy>>, bool>
    {
      /// <summary>
      /// Matches an entry only when its optional policy is present and is the virtual case; Item1
      /// to Item3 are ignored, so entries differing only in name, number or flag all pass alike.
      /// </summary>
      public override bool Invoke(Tuple<string, int, bool, FSharpOption<SensingPolicy>> entry)
      {
        // An F# None option is represented as null, so this check is the None test; without it,
        // reading policy.Value would throw on entries that carry no policy.
        if (entry.Item4 != null)
        {
          FSharpOption<SensingPolicy> policy = entry.Item4;
          // Tag 3 is the SensingVirtual union case, the same case that VirtualDurationMs casts to;
          // every other policy case falls through to false.
          if (policy.Value.Tag == 3)
          {
            return true;
          }
        }
        return false;
      }

      /// <summary>
      /// One shared instance is enough, because the closure has no fields and the same object can
      /// be passed to every filter call.
      /// </summary>
      internal static readonly HasVirtualPolicy Instance = new HasVirtualPolicy();
    }

    [Serializable]
    internal sealed class IsVirtualWithFlag : FSharpFunc<Tuple<string, int, bool, FSharpOption<SensingPolicy>>, bool>
    {
      [DebuggerNonUserCode]
      internal IsVirtualWithFlag()
      {
      }

      /// <summary>
      /// Selects virtual entries whose Item3 flag is true; for example (n, 0, true, Some virtual)
      /// gives true, while (n, 0, true, None) gives false, because a missing policy is rejected
      /// before the flag is read.
      /// </summary>
      public override bool Invoke(Tuple<string, int, bool, FSharpOption<SensingPolicy>> entry)
      {
        if (entry.Item4 != null)
        {
          FSharpOption<SensingPolicy> policy = entry.Item4;
          if (policy.Value.Tag == 3)
          {
            // The flag is consulted only after the entry is known to be virtual, so a true flag on
            // a non-virtual entry never counts.
            bool flag = entry.Item3;
            return flag;
          }
        }
        return false;
      }

      internal static readonly IsVirtualWithFlag Instance = new IsVirtualWithFlag();
    }

    [Serializable]
    internal sealed class Format2Tail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal Format2Tail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Last stage of a two-argument curried chain: it forwards its single argument to the
      /// function produced by the first stage and returns that string unchanged.
      /// </summary>
      public override string Invoke(string arg)
      {
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class Format2Closure : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal Format2Closure(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the first curried argument to the wrapped function, then wraps the partial result
      /// in Format2Tail, so the second argument can be supplied separately and the chain still
      /// yields the inner function's final string.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new Format2Tail(next);
      }
    }

    [Serializable]
    internal sealed class IsVirtualWithoutFlag : FSharpFunc<Tuple<string, int, bool, FSharpOption<SensingPolicy>>, bool>
    {
      [DebuggerNonUserCode]
      internal IsVirtualWithoutFlag()
      {
      }

      /// <summary>
      /// Complement of IsVirtualWithFlag within the virtual entries: a virtual entry with Item3
      /// false gives true, and a virtual entry with Item3 true gives false. A non-virtual entry
      /// gives false here and in IsVirtualWithFlag alike, so the two predicates together cover
      /// exactly the HasVirtualPolicy entries.
      /// </summary>
      public override bool Invoke(Tuple<string, int, bool, FSharpOption<SensingPolicy>> entry)
      {
        if (entry.Item4 != null)
        {
          FSharpOption<SensingPolicy> policy = entry.Item4;
          if (policy.Value.Tag == 3)
          {
            bool flag = entry.Item3;
            return !flag;
          }
        }
        return false;
      }

      internal static readonly IsVirtualWithoutFlag Instance = new IsVirtualWithoutFlag();
    }

    [Serializable]
    internal sealed class VirtualDurationMs : FSharpFunc<Tuple<string, int, bool, FSharpOption<SensingPolicy>>, FSharpOption<int>>
    {
      /// <summary>
      /// Fallback duration captured at construction; it is used only for virtual entries whose
      /// policy gives no duration of its own.
      /// </summary>
      public int sensedDurMs;

      [DebuggerNonUserCode]
      internal VirtualDurationMs(int sensedDurMs)
      {
        this.sensedDurMs = sensedDurMs;
      }

      /// <summary>
      /// Yields a duration only for virtual entries and None for all others, so a caller can tell
      /// "not virtual" apart from "virtual with zero duration".
      /// </summary>
      public override FSharpOption<int> Invoke(Tuple<string, int, bool, FSharpOption<SensingPolicy>> entry)
      {
        if (entry.Item4 != null)
        {
          FSharpOption<SensingPolicy> policy = entry.Item4;
          if (policy.Value.Tag == 3)
          {
            // The cast is safe only because Tag 3 was just confirmed; reading durationMsOpt needs
            // the concrete SensingVirtual case.
            SensingPolicy.SensingVirtual virtualPolicy = (SensingPolicy.SensingVirtual)(object)policy.Value;
            if (virtualPolicy.durationMsOpt != null)
            {
              // An explicit policy duration takes priority over sensedDurMs, and negative values
              // are clamped to zero: Some 250 gives Some 250, and Some -40 gives Some 0.
              return FSharpOption<int>.Some((virtualPolicy.durationMsOpt.Value > 0) ? virtualPolicy.durationMsOpt.Value : 0);
            }

            // With no explicit duration the captured sensedDurMs is used, clamped the same way:
            // sensedDurMs 120 gives Some 120, and sensedDurMs -5 gives Some 0.
            return FSharpOption<int>.Some((sensedDurMs > 0) ? sensedDurMs : 0);
          }
        }
        return null;
      }
    }

    [Serializable]
    internal sealed class IsVirtualWithoutDuration : FSharpFunc<Tuple<string, int, bool, FSharpOption<SensingPolicy>>, bool>
    {
      [DebuggerNonUserCode]
      internal IsVirtualWithoutDuration()
      {
      }

      /// <summary>
      /// True only for virtual entries whose policy has no duration, which are the entries for
      /// which VirtualDurationMs falls back to sensedDurMs.
      /// </summary>
      public override bool Invoke(Tuple<string, int, bool, FSharpOption<SensingPolicy>> entry)
      {
        if (entry.Item4 != null)
        {
          FSharpOption<SensingPolicy> policy = entry.Item4;
          if (policy.Value.Tag == 3)
          {
            SensingPolicy.SensingVirtual virtualPolicy = (SensingPolicy.SensingVirtual)(object)policy.Value;
            // A null durationMsOpt is None; a policy with Some 0 has a duration and is excluded
            // here.
            if (virtualPolicy.durationMsOpt == null)
            {
              return true;
            }
          }
        }
        return false;
      }

      internal static readonly IsVirtualWithoutDuration Instance = new IsVirtualWithoutDuration();
    }

    [Serializable]
    internal sealed class IntEntryToTupleA : FSharpFunc<KeyValuePair<string, int>, Tuple<string, int>>
    {
      [DebuggerNonUserCode]
      internal IntEntryToTupleA()
      {
      }

      /// <summary>
      /// Turns a map entry into a plain (key, value) tuple so that F# map or list functions
      /// expecting tuples can consume it.
      /// </summary>
      public override Tuple<string, int> Invoke(KeyValuePair<string, int> kv)
      {
        return new Tuple<string, int>(kv.Key, kv.Value);
      }

      internal static readonly IntEntryToTupleA Instance = new IntEntryToTupleA();
    }

    [Serializable]
    internal sealed class IntEntryToTupleB : FSharpFunc<KeyValuePair<string, int>, Tuple<string, int>>
    {
      [DebuggerNonUserCode]
      internal IntEntryToTupleB()
      {
      }

      /// <summary>
      /// Does the same key-value copy as IntEntryToTupleA and keeps its own shared instance.
      /// </summary>
      public override Tuple<string, int> Invoke(KeyValuePair<string, int> kv)
      {
        return new Tuple<string, int>(kv.Key, kv.Value);
      }

      internal static readonly IntEntryToTupleB Instance = new IntEntryToTupleB();
    }

    [Serializable]
    internal sealed class PolicyEntryToTuple : FSharpFunc<KeyValuePair<string, SensingPolicy>, Tuple<string, SensingPolicy>>
    {
      [DebuggerNonUserCode]
      internal PolicyEntryToTuple()
      {
      }

      /// <summary>
      /// Converts a name-to-policy entry into a (name, policy) tuple, keeping the policy value as
      /// stored in the entry.
      /// </summary>
      public override Tuple<string, SensingPolicy> Invoke(KeyValuePair<string, SensingPolicy> kv)
      {
        return new Tuple<string, SensingPolicy>(kv.Key, kv.Value);
      }

      internal static readonly PolicyEntryToTuple Instance = new PolicyEntryToTuple();
    }

    [Serializable]
    internal sealed class KeyedNameEntryToTuple : FSharpFunc<KeyValuePair<Tuple<string, int>, string>, Tuple<Tuple<string, int>, string>>
    {
      [DebuggerNonUserCode]
      internal KeyedNameEntryToTuple()
      {
      }

      /// <summary>
      /// The key is itself a (string, int) tuple and is carried over as the same object, giving a
      /// nested tuple ((string, int), string).
      /// </summary>
      public override Tuple<Tuple<string, int>, string> Invoke(KeyValuePair<Tuple<string, int>, string> kv)
      {
        return new Tuple<Tuple<string, int>, string>(kv.Key, kv.Value);
      }

      internal static readonly KeyedNameEntryToTuple Instance = new KeyedNameEntryToTuple();
    }

    [Serializable]
    internal sealed class CallByIndex : FSharpFunc<CallBindingDecl, Tuple<int, CallBindingDecl>>
    {
      [DebuggerNonUserCode]
      internal CallByIndex()
      {
      }

      /// <summary>
      /// Pairs each binding with its CallIndex, the shape needed to build a map from index to
      /// binding such as the byIdx value the walkers receive.
      /// </summary>
      public override Tuple<int, CallBindingDecl> Invoke(CallBindingDecl cb)
      {
        return new Tuple<int, CallBindingDecl>(cb.CallIndex, cb);
      }

      internal static readonly CallByIndex Instance = new CallByIndex();
    }

    [Serializable]
    internal sealed class SecondOfIntPair : FSharpFunc<Tuple<int, int>, int>
    {
      [DebuggerNonUserCode]
      internal SecondOfIntPair()
      {
      }

      public override int Invoke(Tuple<int, int> pair)
      {
        // Projects the second index of an edge tuple; used inside GroupToSecondIndices to drop the
        // group key that is repeated in every pair.
        return pair.Item2;
      }

      internal static readonly SecondOfIntPair Instance = new SecondOfIntPair();
    }

    [Serializable]
    internal sealed class GroupToSecondIndices : FSharpFunc<Tuple<int, FSharpList<Tuple<int, int>>>, Tuple<int, FSharpList<int>>>
    {
      [DebuggerNonUserCode]
      internal GroupToSecondIndices()
      {
      }

      /// <summary>
      /// Reduces a group of edges sharing one key to that key and the list of their second indices,
      /// keeping their order: (1, [(1,3); (1,5)]) gives (1, [3; 5]).
      /// </summary>
      public override Tuple<int, FSharpList<int>> Invoke(Tuple<int, FSharpList<Tuple<int, int>>> pair)
      {
        int key = pair.Item1;
        FSharpList<Tuple<int, int>> pairs = pair.Item2;
        return new Tuple<int, FSharpList<int>>(key, ListModule.Map<Tuple<int, int>, int>(SecondOfIntPair.Instance, pairs));
      }

      internal static readonly GroupToSecondIndices Instance = new GroupToSecondIndices();
    }

    [Serializable]
    internal sealed class FirstOfIntPair : FSharpFunc<Tuple<int, int>, int>
    {
      [DebuggerNonUserCode]
      internal FirstOfIntPair()
      {
      }

      /// <summary>
      /// Projects the first index of an edge; grouping edges by it and mapping each group through
      /// GroupToSecondIndices gives each predecessor's following call indices.
      /// </summary>
      public override int Invoke(Tuple<int, int> pair)
      {
        return pair.Item1;
      }

      internal static readonly FirstOfIntPair Instance = new FirstOfIntPair();
    }

    [Serializable]
    internal sealed class PredecessorEdge : FSharpFunc<int, Tuple<int, int>>
    {
      /// <summary>
      /// The binding whose incoming edges are being built; every edge made by this closure ends at
      /// its CallIndex.
      /// </summary>
      public CallBindingDecl cb;

      [DebuggerNonUserCode]
      internal PredecessorEdge(CallBindingDecl cb)
      {
        this.cb = cb;
      }

      /// <summary>
      /// Builds the edge (predecessor, this call), so edges point from earlier call to later call:
      /// pIdx 2 with CallIndex 7 gives (2, 7).
      /// </summary>
      public override Tuple<int, int> Invoke(int pIdx)
      {
        return new Tuple<int, int>(pIdx, cb.CallIndex);
      }
    }

    [Serializable]
    internal sealed class PredecessorEdges : FSharpFunc<CallBindingDecl, FSharpList<Tuple<int, int>>>
    {
      [DebuggerNonUserCode]
      internal PredecessorEdges()
      {
      }

      /// <summary>
      /// Expands one binding into one edge per entry in PredecessorCallIndices; a binding with no
      /// predecessors yields an empty list, so collecting over all bindings gives the whole edge
      /// list.
      /// </summary>
      public override FSharpList<Tuple<int, int>> Invoke(CallBindingDecl cb)
      {
        return ListModule.Map<int, Tuple<int, int>>(new PredecessorEdge(cb), cb.PredecessorCallIndices);
      }

      internal static readonly PredecessorEdges Instance = new PredecessorEdges();
    }

    [Serializable]
    internal sealed class CallDurationWalker : OptimizedClosures.FSharpFunc<FSharpSet<int>, int, int>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public SdfDocument sdf;

      /// <summary>
      /// Set of names carried unchanged through every call made from this closure; the closure
      /// itself never adds to it.
      /// </summary>
      public FSharpSet<string> visitedApis;

      public string sysName;

      public string flowName;

      public WorkDecl w;

      public FSharpMap<int, CallBindingDecl> byIdx;

      /// <summary>
      /// Map from call index to a list of indices, passed to dln together with byIdx so the walk
      /// can look up neighbouring calls.
      /// </summary>
      public FSharpMap<int, FSharpList<int>> succMap;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid;

      [DebuggerNonUserCode]
      internal CallDurationWalker(SdfDocument sdf, FSharpSet<string> visitedApis, string sysName, string flowName, WorkDecl w, FSharpMap<int, CallBindingDecl> byIdx, FSharpMap<int, FSharpList<int>> succMap, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid)
      {
        this.sdf = sdf;
        this.visitedApis = visitedApis;
        this.sysName = sysName;
        this.flowName = flowName;
        this.w = w;
        this.byIdx = byIdx;
        this.succMap = succMap;
        this.incomingCallVirtualPolicyByTargetUid = incomingCallVirtualPolicyByTargetUid;
      }

      /// <summary>
      /// Two-argument entry point, so the recursion can be applied with both arguments at once. The
      /// captured context is fixed and only the visited index set and the current call index change
      /// from call to call.
      /// </summary>
      public override int Invoke(FSharpSet<int> visitedIdx, int cIdx)
      {
        return IrLowering.dln(sdf, visitedApis, sysName, flowName, w, byIdx, succMap, incomingCallVirtualPolicyByTargetUid, visitedIdx, cIdx);
      }
    }

    [Serializable]
    internal sealed class CallDurationFromRoot : FSharpFunc<CallBindingDecl, int>
    {
      public SdfDocument sdf;

      public FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid;

      public FSharpSet<string> visitedApis;

      public string sysName;

      public string flowName;

      public WorkDecl w;

      public FSharpMap<int, CallBindingDecl> byIdx;

      public FSharpMap<int, FSharpList<int>> succMap;

      [DebuggerNonUserCode]
      internal CallDurationFromRoot(SdfDocument sdf, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid, FSharpSet<string> visitedApis, string sysName, string flowName, WorkDecl w, FSharpMap<int, CallBindingDecl> byIdx, FSharpMap<int, FSharpList<int>> succMap)
      {
        this.sdf = sdf;
        this.incomingCallVirtualPolicyByTargetUid = incomingCallVirtualPolicyByTargetUid;
        this.visitedApis = visitedApis;
        this.sysName = sysName;
        this.flowName = flowName;
        this.w = w;
        this.byIdx = byIdx;
        this.succMap = succMap;
      }

      public override int Invoke(CallBindingDecl cb)
      {
        // Starts a walk at the given binding with an empty visited index set, so each root is
        // walked independently of earlier roots. Only the shared policy cell can carry state
        // between walks.
        return IrLowering.dln(sdf, visitedApis, sysName, flowName, w, byIdx, succMap, incomingCallVirtualPolicyByTargetUid, SetModule.Empty<int>(), cb.CallIndex);
      }
    }

    [Serializable]
    internal sealed class Format3Tail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal Format3Tail(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Final stage of a three-argument curried chain; it forwards the last argument and returns
      /// the resulting string.
      /// </summary>
      public override string Invoke(string arg)
      {
        return inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class Format3Middle : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal Format3Middle(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Middle stage: it applies the second argument and wraps the remaining one-argument function
      /// in Format3Tail.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = inner.Invoke(arg);
        return new Format3Tail(next);
      }
    }

    [Serializable]
    internal sealed class Format3Closure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

      [DebuggerNonUserCode]
      internal Format3Closure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the first of three curried arguments, then wraps the partial result in
      /// Format3Middle, so the arguments can be supplied one at a time.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(arg);
        return new Format3Middle(next);
      }
    }

    [Serializable]
    internal sealed class WorkByName : FSharpFunc<WorkDecl, Tuple<string, WorkDecl>>
    {
      [DebuggerNonUserCode]
      internal WorkByName()
      {
      }

      public override Tuple<string, WorkDecl> Invoke(WorkDecl sw)
      {
        // Keys each work by its Name for building a name lookup; if two works share a name, a map
        // built from these pairs keeps only one of them.
        return new Tuple<string, WorkDecl>(sw.Name, sw);
      }

      internal static readonly WorkByName Instance = new WorkByName();
    }

    [Serializable]
    internal sealed class SecondOfStringPair : FSharpFunc<Tuple<string, string>, string>
    {
      [DebuggerNonUserCode]
      internal SecondOfStringPair()
      {
      }

      public override string Invoke(Tuple<string, string> pair)
      {
        // Projects the second name of a pair; used by GroupToDistinctSeconds after grouping pairs
        // by their first name.
        return pair.Item2;
      }

      internal static readonly SecondOfStringPair Instance = new SecondOfStringPair();
    }

    [Serializable]
    internal sealed class GroupToDistinctSeconds : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
    {
      [DebuggerNonUserCode]
      internal GroupToDistinctSeconds()
      {
      }

      /// <summary>
      /// Collapses a group of name pairs into the key and its distinct second names, keeping
      /// first-seen order: ("A", [("A","B"); ("A","C"); ("A","B")]) gives ("A", ["B"; "C"]). The
      /// result has the same shape as the forwardAdj map of ObservedDurationSearch.
      /// </summary>
      public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> pair)
      {
        string key = pair.Item1;
        FSharpList<Tuple<string, string>> pairs = pair.Item2;
        return new Tuple<string, FSharpList<string>>(key, ListModule.Distinct<string>(ListModule.Map<Tuple<string, string>, string>(SecondOfStringPair.Instance, pairs)));
      }

      internal static readonly GroupToDistinctSeconds Instance = new GroupToDistinctSeconds();
    }

    [Serializable]
    internal sealed class FirstOfStringPair : FSharpFunc<Tuple<string, string>, string>
    {
      [DebuggerNonUserCode]
      internal FirstOfStringPair()
      {
      }

      public override string Invoke(Tuple<string, string> pair)
      {
        return pair.Item1;
      }

      internal static readonly FirstOfStringPair Instance = new FirstOfStringPair();
    }

    [Serializable]
    internal sealed partial class CausalLinkPairs : FSharpFunc<CausalLink, FSharpList<Tuple<string, string>>>
    {
      [DebuggerNonUserCode]
      internal CausalLinkPairs()
      {
      }

      internal static readonly CausalLinkPairs Instance = new CausalLinkPairs();
    }

    [Serializable]
    internal sealed class IsNotExplicitReset : FSharpFunc<CausalLink, bool>
    {
      [DebuggerNonUserCode]
      internal IsNotExplicitReset()
      {
      }

      /// <summary>
      /// Filter that keeps every causal link whose operation is not ExplicitReset, using F#
      /// structural equality so the union cases are compared by value.
      /// </summary>
      public override bool Invoke(CausalLink lnk)
      {
        CausalOp op = lnk.Op;
        CausalOp other = CausalOp.ExplicitReset;
        return !op.Equals(other, LanguagePrimitives.GenericEqualityComparer);
      }

      internal static readonly IsNotExplicitReset Instance = new IsNotExplicitReset();
    }

    [Serializable]
    internal sealed class ObservedDurationSearch : OptimizedClosures.FSharpFunc<FSharpSet<string>, string, FSharpOption<int>>
    {

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public SdfDocument sdf;

      /// <summary>
      /// System whose flow and works are searched; it is fixed for the whole search, like the other
      /// captured fields.
      /// </summary>
      public SystemDecl targetSystem;

      /// <summary>
      /// Visited set captured once at construction, unlike the seen set that dlq receives on each
      /// call.
      /// </summary>
      public FSharpSet<string> nextVisited;

      public string tFlowName;

      public WorkDecl obsWork;

      public FSharpMap<string, WorkDecl> workByName;

      /// <summary>
      /// Adjacency from a work name to the names reachable in one step; the search moves along
      /// these lists from curName.
      /// </summary>
      public FSharpMap<string, FSharpList<string>> forwardAdj;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid;

      [DebuggerNonUserCode]
      internal ObservedDurationSearch(SdfDocument sdf, SystemDecl targetSystem, FSharpSet<string> nextVisited, string tFlowName, WorkDecl obsWork, FSharpMap<string, WorkDecl> workByName, FSharpMap<string, FSharpList<string>> forwardAdj, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid)
      {
        this.sdf = sdf;
        this.targetSystem = targetSystem;
        this.nextVisited = nextVisited;
        this.tFlowName = tFlowName;
        this.obsWork = obsWork;
        this.workByName = workByName;
        this.forwardAdj = forwardAdj;
        this.incomingCallVirtualPolicyByTargetUid = incomingCallVirtualPolicyByTargetUid;
      }

      /// <summary>
      /// Forwards one search step to dlq with the captured context, the names seen so far and the
      /// current work name. Its result is an optional int, so callers must handle None as well as
      /// Some.
      /// </summary>
      public override FSharpOption<int> Invoke(FSharpSet<string> seen, string curName)
      {
        return IrLowering.dlq(sdf, targetSystem, nextVisited, tFlowName, obsWork, workByName, forwardAdj, incomingCallVirtualPolicyByTargetUid, seen, curName);
      }
    }

    [Serializable]
    internal sealed partial class QualifiedWorkName : FSharpFunc<WorkDecl, Tuple<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpMap<string, int> nameCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpMap<Tuple<string, string>, int> sysNameCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool qualifyMultiSystemV2;

      public string sysName;

      public string flowName;

      /// <summary>
      /// All lookup tables, the qualifying switch and the system and flow names are fixed when the
      /// closure is built, so the same work always maps to the same name pair for as long as this
      /// instance lives.
      /// </summary>
      [DebuggerNonUserCode]
      internal QualifiedWorkName(FSharpMap<string, int> nameCount, FSharpMap<Tuple<string, string>, int> sysNameCount, bool qualifyMultiSystemV2, string sysName, string flowName)
      {
        this.nameCount = nameCount;
        this.sysNameCount = sysNameCount;
        this.qualifyMultiSystemV2 = qualifyMultiSystemV2;
        this.sysName = sysName;
        this.flowName = flowName;
      }
    }
  }
}
