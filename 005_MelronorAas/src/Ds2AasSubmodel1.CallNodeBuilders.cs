/*
 * Builds model nodes for calls inside a work and for the causal links between them. Each
 * node-producing class is a function object that takes unit and returns nodes, and
 * NodeBuilderCollection runs a list of them in order. The builders share mutable state:
 * callUidByApiUid maps an API uid to a call uid, and callCounter numbers calls that are created on
 * demand. A call uid comes from the work's qualified id with the project prefix removed, plus
 * ".call" and an index. The small wrapper classes adapt curried printf functions so that two or
 * three arguments can be applied in one step.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas {
  public static partial class Ds2AasSubmodel1 {

    internal sealed partial class CallNodeBuilder : FSharpFunc<Unit, FSharpList<ModelNode>> {
      /// <summary>
      /// Captures everything needed to emit one explicit Call node, with its nested nodes, when
      /// invoked later; qname is the query that names the called API, and callIdx is this call's
      /// fixed position within its work.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      internal CallNodeBuilder(string projectName, System.Collections.Generic.Dictionary<string, string> workQidsByUid, System.Collections.Generic.Dictionary<Tuple<string, string>, string> apiUidBySysAndName, string sysInstName, FSharpOption<string> workUidOpt, FSharpMap<string, int> workBindings, System.Collections.Generic.Dictionary<string, string> callUidByApiUid, FSharpList<QuerySegment> qname, bool reuse, FSharpOption<FSharpFunc<Unit, FSharpList<ModelNode>>> subBuilderOpt, int callIdx) {
        this.projectName = projectName;
        this.workQidsByUid = workQidsByUid;
        this.apiUidBySysAndName = apiUidBySysAndName;
        this.sysInstName = sysInstName;
        this.workUidOpt = workUidOpt;
        this.workBindings = workBindings;
        this.callUidByApiUid = callUidByApiUid;
        this.qname = qname;
        this.reuse = reuse;
        this.subBuilderOpt = subBuilderOpt;
        this.callIdx = callIdx;
      }
      public override FSharpList<ModelNode> Invoke(Unit unitVar0) {
        // The API uid is resolved from the query against this system's API table and the work's
        // bindings; the Call node refers to it through ApiRef.
        string flagUid = ResolveCallApiUid(apiUidBySysAndName, sysInstName, workBindings, qname);
        // workUidOpt must be Some here: None is null, so .Value throws, and a call outside a work
        // cannot be built.
        string workUid = workUidOpt.Value;
        string workQid = workQidsByUid[workUid];
        string prefix = projectName + ".";
        // Strips "project." only when it is an ordinal prefix. With projectName "P", the id
        // "P.S.F.W" becomes "S.F.W", and "Q.S.F.W" stays as it is.
        string localWorkQid = (workQid.StartsWith(prefix, StringComparison.Ordinal))?(workQid.Substring(prefix.Length)):(workQid);
        // Formats "%s.call%d". For "S.F.W" and callIdx 2 this gives "S.F.W.call2", which is passed
        // with the kind "call" to computeUid.
        string callUid = Melronor.Core.CoreEngine.computeUid("call", FSharpFunc<string, int>.InvokeFast<string>(new IntCurryWrapper(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s.call%d"))), localWorkQid, callIdx));
        // The entry is registered, overwriting any earlier one, before the sub-builder runs. Any
        // CallEndpointBuilder that later resolves the same API then points at this call instead of
        // creating a new one.
        callUidByApiUid[flagUid] = callUid;
        // A null option means there are no nested nodes. Otherwise the nested builder runs now, so
        // its side effects on the shared dictionaries happen during this Invoke.
        FSharpList<ModelNode> subNodes = (subBuilderOpt == null)?(FSharpList<ModelNode>.Empty):(subBuilderOpt.Value.Invoke(null));
        ModelNode callBase = mkNode("Call", FSharpOption<string>.Some(callUid), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("ApiRef", ModelValue.NewMRef(flagUid)), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("ReuseCompleted", ModelValue.NewMBool(reuse)), FSharpList<Tuple<string, ModelValue>>.Empty)));
        // Always returns a one-element list holding the ordered Call node.
        return FSharpList<ModelNode>.Cons(ordered(callBase, subNodes, guardLists), FSharpList<ModelNode>.Empty);
      }
    }
    [Serializable]
    internal sealed class CallUidFormatter : FSharpFunc<int, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal CallUidFormatter(FSharpFunc<int, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(int arg20) {
        return Inner.Invoke(arg20);
      }
    }
    [Serializable]
    internal sealed class CallUidFormatterFactory : FSharpFunc<string, FSharpFunc<int, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal CallUidFormatterFactory(FSharpFunc<string, FSharpFunc<int, string>> inner) {
        this.Inner = inner;
      }
      public override FSharpFunc<int, string> Invoke(string arg10) {
        FSharpFunc<int, string> next = Inner.Invoke(arg10);
        return new CallUidFormatter(next);
      }
    }
    [Serializable]
    internal sealed class CallEndpointBuilder : FSharpFunc<FSharpList<QuerySegment>, ModelNode> {
      public string projectName;
      public System.Collections.Generic.Dictionary<string, string> workQidsByUid;
      public System.Collections.Generic.Dictionary<Tuple<string, string>, string> apiUidBySysAndName;
      public string sysInstName;
      public FSharpOption<string> workUidOpt;
      public FSharpMap<string, int> workBindings;
      /// <summary>
      /// Shared with other builders. It decides whether an endpoint reuses an existing call or
      /// causes a new one to be synthesized.
      /// </summary>
      public System.Collections.Generic.Dictionary<string, string> callUidByApiUid;
      /// <summary>
      /// A shared reference cell, so every builder that holds it draws indexes from the same
      /// sequence and sees the others' increments.
      /// </summary>
      public FSharpRef<int> callCounter;
      /// <summary>
      /// Collects the Call nodes synthesized by this builder. The caller emits them alongside the
      /// endpoints that refer to them.
      /// </summary>
      public System.Collections.Generic.List<ModelNode> synthCalls;
      [System.Diagnostics.DebuggerNonUserCode]
      internal CallEndpointBuilder(string projectName, System.Collections.Generic.Dictionary<string, string> workQidsByUid, System.Collections.Generic.Dictionary<Tuple<string, string>, string> apiUidBySysAndName, string sysInstName, FSharpOption<string> workUidOpt, FSharpMap<string, int> workBindings, System.Collections.Generic.Dictionary<string, string> callUidByApiUid, FSharpRef<int> callCounter, System.Collections.Generic.List<ModelNode> synthCalls) {
        this.projectName = projectName;
        this.workQidsByUid = workQidsByUid;
        this.apiUidBySysAndName = apiUidBySysAndName;
        this.sysInstName = sysInstName;
        this.workUidOpt = workUidOpt;
        this.workBindings = workBindings;
        this.callUidByApiUid = callUidByApiUid;
        this.callCounter = callCounter;
        this.synthCalls = synthCalls;
      }
      public override ModelNode Invoke(FSharpList<QuerySegment> qn) {
        string flagUid = ResolveCallApiUid(apiUidBySysAndName, sysInstName, workBindings, qn);
        string usedCallUid;
        string callUid = null;
        // If an explicit or earlier synthesized call exists for this API, it is reused. Repeated
        // mentions of one API therefore yield one Call.
        if (callUidByApiUid.TryGetValue(flagUid, out callUid)) {
          usedCallUid = callUid;
        } else {
          // Takes the current index and then increments it. With the counter at 3, this call gets
          // index 3 and the counter becomes 4.
          int callIdx = callCounter.contents;
          callCounter.contents = (callCounter.contents + 1);
          string workUid = workUidOpt.Value;
          string workQid = workQidsByUid[workUid];
          string prefix = projectName + ".";
          string localWorkQid = (workQid.StartsWith(prefix, StringComparison.Ordinal))?(workQid.Substring(prefix.Length)):(workQid);
          // Uses the same "%s.call%d" scheme as CallNodeBuilder, so both kinds of call share one
          // numbering format per work.
          string ucallUid = Melronor.Core.CoreEngine.computeUid("call", FSharpFunc<string, int>.InvokeFast<string>(new CallUidFormatterFactory(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s.call%d"))), localWorkQid, callIdx));
          // Registered at once, so a second endpoint for the same API within the same hop list
          // reuses this uid.
          callUidByApiUid[flagUid] = ucallUid;
          // Synthesized calls have no nested nodes, and ReuseCompleted is always false.
          ModelNode callBase = mkNode("Call", FSharpOption<string>.Some(ucallUid), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("ApiRef", ModelValue.NewMRef(flagUid)), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("ReuseCompleted", ModelValue.NewMBool(false)), FSharpList<Tuple<string, ModelValue>>.Empty)));
          synthCalls.Add(ordered(callBase, FSharpList<ModelNode>.Empty, guardLists));
          usedCallUid = ucallUid;
        }
        string callUid1 = usedCallUid;
        // The endpoint itself has no uid; it only refers to the call.
        return mkNode("CallEndpoint", null, FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("CallRef", ModelValue.NewMRef(callUid1)), FSharpList<Tuple<string, ModelValue>>.Empty));
      }
    }
    [Serializable]
    internal sealed class CausalCallBuilder : FSharpFunc<Unit, FSharpList<ModelNode>> {
      public string projectName;
      public System.Collections.Generic.Dictionary<string, string> workQidsByUid;
      public System.Collections.Generic.Dictionary<Tuple<string, string>, string> apiUidBySysAndName;
      public string sysInstName;
      public FSharpOption<string> workUidOpt;
      public FSharpMap<string, int> workBindings;
      public System.Collections.Generic.Dictionary<string, string> callUidByApiUid;
      public FSharpRef<int> callCounter;
      /// <summary>
      /// The outer list holds the hops in order, each hop holds query names, and each query name is
      /// a list of segments.
      /// </summary>
      public FSharpList<FSharpList<FSharpList<QuerySegment>>> hopList;
      [System.Diagnostics.DebuggerNonUserCode]
      internal CausalCallBuilder(string projectName, System.Collections.Generic.Dictionary<string, string> workQidsByUid, System.Collections.Generic.Dictionary<Tuple<string, string>, string> apiUidBySysAndName, string sysInstName, FSharpOption<string> workUidOpt, FSharpMap<string, int> workBindings, System.Collections.Generic.Dictionary<string, string> callUidByApiUid, FSharpRef<int> callCounter, FSharpList<FSharpList<FSharpList<QuerySegment>>> hopList) {
        this.projectName = projectName;
        this.workQidsByUid = workQidsByUid;
        this.apiUidBySysAndName = apiUidBySysAndName;
        this.sysInstName = sysInstName;
        this.workUidOpt = workUidOpt;
        this.workBindings = workBindings;
        this.callUidByApiUid = callUidByApiUid;
        this.callCounter = callCounter;
        this.hopList = hopList;
      }
      public override FSharpList<ModelNode> Invoke(Unit unitVar0) {
        System.Collections.Generic.List<ModelNode> synthCalls = new System.Collections.Generic.List<ModelNode>();
        // One endpoint builder is shared by every hop. It writes into the local synthCalls list
        // that is returned below.
        FSharpFunc<FSharpList<QuerySegment>, ModelNode> callEndpointForHop = new CallEndpointBuilder(projectName, workQidsByUid, apiUidBySysAndName, sysInstName, workUidOpt, workBindings, callUidByApiUid, callCounter, synthCalls);
        FSharpList<ModelNode> causalEdges;
        Microsoft.FSharp.Core.CompilerServices.ListCollector<ModelNode> collector = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<ModelNode>);
        // Yields one edge fewer than there are hops. An empty hop list gives -1 and a single hop
        // gives 0; in both cases the loop does not run and no endpoints or calls are made.
        int hopCount = hopList.Length - 1;
        for (int hop = 0; hop < hopCount; hop++) {
          // Every inner hop is mapped twice, first as targets and then as sources. The second pass
          // finds its calls in callUidByApiUid, so nothing is synthesized twice.
          FSharpList<ModelNode> sources = Microsoft.FSharp.Collections.ListModule.Map(callEndpointForHop, hopList[hop]);
          FSharpList<ModelNode> targets = Microsoft.FSharp.Collections.ListModule.Map(callEndpointForHop, hopList[hop + 1]);
          // For the hops [[a]; [b; c]; [d]], this emits a > b,c and then b,c > d.
          collector.Add(mkNode("CallCausal", null, FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Operator", ModelValue.NewMString(">")), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Sources", ModelValue.NewMNodeList(sources)), FSharpList<Tuple<string, ModelValue>>.Cons(new Tuple<string, ModelValue>("Targets", ModelValue.NewMNodeList(targets)), FSharpList<Tuple<string, ModelValue>>.Empty)))));
        }
        causalEdges = collector.Close();
        // Synthesized Call nodes come before the edges, so each call appears ahead of the
        // endpoints that refer to it.
        return Microsoft.FSharp.Core.Operators.op_Append(Microsoft.FSharp.Collections.SeqModule.ToList<ModelNode>(synthCalls), causalEdges);
      }
    }
    [Serializable]
    internal sealed class NodeBuilderCollection : FSharpFunc<Unit, FSharpList<ModelNode>> {
      public System.Collections.Generic.List<FSharpFunc<Unit, FSharpList<ModelNode>>> builders;
      [System.Diagnostics.DebuggerNonUserCode]
      internal NodeBuilderCollection(System.Collections.Generic.List<FSharpFunc<Unit, FSharpList<ModelNode>>> builders) {
        this.builders = builders;
      }
        /// <summary>Runs every builder in order and joins their nodes.</summary>
        public override FSharpList<ModelNode> Invoke(Unit unitVar)
        {
            // Builders may share mutable state, such as the call map and the counter. Running them
            // in list order makes the uids and reuse decisions repeatable.
            var all = new System.Collections.Generic.List<ModelNode>();
            foreach (var b in this.builders)
            {
                all.AddRange(b.Invoke(null));
            }
            return ListModule.OfSeq(all);
        }
    }
    [Serializable]
    internal sealed class StringMapper : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringMapper(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg20) {
        return Inner.Invoke(arg20);
      }
    }
    [Serializable]
    internal sealed class StringMapperFactory : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringMapperFactory(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> next = Inner.Invoke(arg10);
        return new StringMapper(next);
      }
    }
    [Serializable]
    internal sealed class QualifiedSegmentFormatter : FSharpFunc<FSharpList<string>, string> {
      public QuerySegment seg;
      [System.Diagnostics.DebuggerNonUserCode]
      internal QualifiedSegmentFormatter(QuerySegment seg) {
        this.seg = seg;
      }
      public override string Invoke(FSharpList<string> coords) {
        FSharpFunc<string, FSharpFunc<string, string>> k = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s[%s]"));
        // The coordinates are joined with ", ". The segment "Tank" with ["1"; "2"] gives "Tank[1,
        // 2]", and with no coordinates it gives "Tank[]".
        return FSharpFunc<string, string>.InvokeFast<string>(new StringMapperFactory(k), seg.SegmentName, string.Join(", ", coords));
      }
    }
    [Serializable]
    internal sealed class StringMapperStage : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringMapperStage(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg30) {
        return Inner.Invoke(arg30);
      }
    }
    [Serializable]
    internal sealed class StringMapperStageFactory : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringMapperStageFactory(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> next = Inner.Invoke(arg20);
        return new StringMapperStage(next);
      }
    }
    [Serializable]
    internal sealed class StringMapperPipeFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringMapperPipeFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg10);
        return new StringMapperStageFactory(next);
      }
    }
    [Serializable]
    internal sealed class WorkUidResolver : FSharpFunc<string, string> {
      public System.Collections.Generic.Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public string sysInstName;
      public string flName;
      [System.Diagnostics.DebuggerNonUserCode]
      internal WorkUidResolver(System.Collections.Generic.Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, string flName) {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.sysInstName = sysInstName;
        this.flName = flName;
      }
      public override string Invoke(string wName) {
        string result;
        // The key order is (system, flow, work). A work with the same name in another flow does
        // not match.
        if (workUidBySysFlowName.TryGetValue(new Tuple<string, string, string>(sysInstName, flName, wName), out result)) {
          return result;
        }
        // The arguments are filled in as flow, work and system. For flow "F", work "W" and system
        // "S", the message reads "Unknown Work 'F.W' in 'S'".
        string s = FSharpFunc<string, string>.InvokeFast<string, string>(new StringMapperPipeFactory(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("Unknown Work '%s.%s' in '%s'"))), flName, wName, sysInstName);
        throw new System.InvalidOperationException(s);
      }
    }
    [Serializable]
    internal sealed class WorkBindingFilter : FSharpFunc<System.Collections.Generic.KeyValuePair<Tuple<string, string, string>, string>, FSharpOption<string>> {
      public string sysInstName;
      public string wName;
      [System.Diagnostics.DebuggerNonUserCode]
      internal WorkBindingFilter(string sysInstName, string wName) {
        this.sysInstName = sysInstName;
        this.wName = wName;
      }
        /// <summary>The uid of a work with this name in this system, in any flow.</summary>
        public override FSharpOption<string> Invoke(System.Collections.Generic.KeyValuePair<Tuple<string, string, string>, string> kv)
        {
            // The flow part of the key is ignored, and both comparisons are ordinal and
            // case-sensitive. When several flows hold the same work name, each of their entries
            // matches.
            if (string.Equals(kv.Key.Item1, this.sysInstName) && string.Equals(kv.Key.Item3, this.wName))
            {
                return FSharpOption<string>.Some(kv.Value);
            }
            // A null result is the F# None.
            return null;
        }
    }
    [Serializable]
    internal sealed class StringCurryResult : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryResult(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg20) {
        return Inner.Invoke(arg20);
      }
    }
    [Serializable]
    internal sealed partial class PartialStringMapper : FSharpFunc<string, FSharpFunc<string, string>> {
      /// <summary>
      /// Curried two-string function; the first argument gives a function that takes the second.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [System.Diagnostics.DebuggerNonUserCode]
      internal PartialStringMapper(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
    }
  }
}
