/*
 * Holds function objects that let IrLowering pass F# functions to list, map and set operations
 * over work and call-binding declarations. Most classes do one of two things. Some capture values
 * in public fields and forward Invoke to a helper: qualifyWorkName, resolveEndpointId or
 * callChainTiming. Others are stateless projections or predicates, reached through one shared
 * Instance. The Curry classes wrap a curried string function, so each applied argument returns
 * another wrapper until the last one reaches the wrapped function. LongestPathFrom and
 * LongestPathFromCall both reach callChainTiming over the same call-index and successor maps; they
 * differ in whether the caller supplies the visited set.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
namespace Melronor.Ir;
public static partial class IrLowering {
    internal sealed partial class QualifiedWorkName : FSharpFunc<WorkDecl, Tuple<string, string>> {
        /// <summary>
        /// Pairs a work's unqualified name with its qualified form. Only the work name changes from
        /// call to call; every other argument to qualifyWorkName is read from the instance.
        /// </summary>
        public override Tuple<string, string> Invoke(WorkDecl w) {
            return new Tuple<string, string>(w.Name, qualifyWorkName(nameCount, sysNameCount, qualifyMultiSystemV2, sysName, flowName, w.Name));
        }
    }
    /// <summary>
    /// Last stage of a two-argument curried chain. It holds the function returned after the first
    /// argument and applies the second argument to it.
    /// </summary>
    internal sealed class Curry2Inner1 : FSharpFunc<string, string> {
        public FSharpFunc<string, string> clo2;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry2Inner1(FSharpFunc<string, string> clo2) {
            this.clo2 = clo2;
        }
        public override string Invoke(string arg20) {
            return clo2.Invoke(arg20);
        }
    }
    /// <summary>
    /// Turns a curried two-argument string function into a chain of wrappers. f.Invoke(a).Invoke(b)
    /// yields the same string as clo1.Invoke(a).Invoke(b).
    /// </summary>
    internal sealed class Curry2Outer1 : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> clo1;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry2Outer1(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
            this.clo1 = clo1;
        }
        public override FSharpFunc<string, string> Invoke(string arg10) {
            // The first argument is applied here, at once, so any work clo1 does for it happens
            // now rather than when the second argument arrives.
            FSharpFunc<string, string> a = clo1.Invoke(arg10);
            return new Curry2Inner1(a);
        }
    }
    /// <summary>
    /// Behaves exactly like Curry2Inner1; only the type is different.
    /// </summary>
    internal sealed class Curry2Inner2 : FSharpFunc<string, string> {
        public FSharpFunc<string, string> clo2;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry2Inner2(FSharpFunc<string, string> clo2) {
            this.clo2 = clo2;
        }
        public override string Invoke(string arg20) {
            return clo2.Invoke(arg20);
        }
    }
    /// <summary>
    /// Behaves exactly like Curry2Outer1 but wraps its result in Curry2Inner2.
    /// </summary>
    internal sealed class Curry2Outer2 : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> clo1;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry2Outer2(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
            this.clo1 = clo1;
        }
        public override FSharpFunc<string, string> Invoke(string arg10) {
            FSharpFunc<string, string> a = clo1.Invoke(arg10);
            return new Curry2Inner2(a);
        }
    }
    /// <summary>
    /// Two-argument closure over the maps and names needed to resolve an endpoint. Deriving from
    /// OptimizedClosures.FSharpFunc lets callers pass role and reference together instead of going
    /// through an intermediate one-argument function.
    /// </summary>
    internal sealed class ResolveEndpointRef : OptimizedClosures.FSharpFunc<EndpointRole, string, string> {
        public FSharpMap<string, string> globalRefMap;
        public FSharpSet<string> allKnownWorkIds;
        public string sysName;
        public string prefix;
        public FSharpMap<string, string> localIdMap;
        [System.Diagnostics.DebuggerNonUserCode]
        internal ResolveEndpointRef(FSharpMap<string, string> globalRefMap, FSharpSet<string> allKnownWorkIds, string sysName, string prefix, FSharpMap<string, string> localIdMap) {
            this.globalRefMap = globalRefMap;
            this.allKnownWorkIds = allKnownWorkIds;
            this.sysName = sysName;
            this.prefix = prefix;
            this.localIdMap = localIdMap;
        }
        public override string Invoke(EndpointRole role, string reference) {
            // The captured values go first, in constructor order, then role and reference.
            // Swapping the two FSharpMap arguments or two of the string arguments would still
            // compile, so keep this order matched to resolveEndpointId.
            return resolveEndpointId(globalRefMap, allKnownWorkIds, sysName, prefix, localIdMap, role, reference);
        }
    }
    internal sealed class WorkNameSelector : FSharpFunc<WorkDecl, string> {
        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly WorkNameSelector Instance = new WorkNameSelector();
        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkNameSelector() {
        }
        public override string Invoke(WorkDecl x) {
            return x.Name;
        }
    }
    /// <summary>
    /// A third copy of the two-argument wrapper pair; Curry2Outer3 behaves exactly like
    /// Curry2Outer1.
    /// </summary>
    internal sealed class Curry2Inner3 : FSharpFunc<string, string> {
        public FSharpFunc<string, string> clo2;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry2Inner3(FSharpFunc<string, string> clo2) {
            this.clo2 = clo2;
        }
        public override string Invoke(string arg20) {
            return clo2.Invoke(arg20);
        }
    }
    internal sealed class Curry2Outer3 : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> clo1;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry2Outer3(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
            this.clo1 = clo1;
        }
        public override FSharpFunc<string, string> Invoke(string arg10) {
            FSharpFunc<string, string> a = clo1.Invoke(arg10);
            return new Curry2Inner3(a);
        }
    }
    /// <summary>
    /// Final stage of the four-argument chain that starts at Curry4Step1; it applies the fourth
    /// argument and returns the string.
    /// </summary>
    internal sealed class Curry4Step4 : FSharpFunc<string, string> {
        public FSharpFunc<string, string> clo4;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry4Step4(FSharpFunc<string, string> clo4) {
            this.clo4 = clo4;
        }
        public override string Invoke(string arg40) {
            return clo4.Invoke(arg40);
        }
    }
    internal sealed class Curry4Step3 : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> clo3;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry4Step3(FSharpFunc<string, FSharpFunc<string, string>> clo3) {
            this.clo3 = clo3;
        }
        public override FSharpFunc<string, string> Invoke(string arg30) {
            FSharpFunc<string, string> a = clo3.Invoke(arg30);
            return new Curry4Step4(a);
        }
    }
    internal sealed class Curry4Step2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry4Step2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2) {
            this.clo2 = clo2;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) {
            FSharpFunc<string, FSharpFunc<string, string>> a = clo2.Invoke(arg20);
            return new Curry4Step3(a);
        }
    }
    /// <summary>
    /// Entry to a four-argument curried chain. Each Invoke applies one argument to the held
    /// function and wraps the result in the next stage: Step2, then Step3, then Step4. So
    /// Step1.Invoke(a).Invoke(b).Invoke(c).Invoke(d) equals
    /// clo1.Invoke(a).Invoke(b).Invoke(c).Invoke(d).
    /// </summary>
    internal sealed class Curry4Step1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry4Step1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1) {
            this.clo1 = clo1;
        }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> a = clo1.Invoke(arg10);
            return new Curry4Step2(a);
        }
    }
    internal sealed class Curry3Step3A : FSharpFunc<string, string> {
        public FSharpFunc<string, string> clo3;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry3Step3A(FSharpFunc<string, string> clo3) {
            this.clo3 = clo3;
        }
        public override string Invoke(string arg30) {
            return clo3.Invoke(arg30);
        }
    }
    internal sealed class Curry3Step2A : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> clo2;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry3Step2A(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
            this.clo2 = clo2;
        }
        public override FSharpFunc<string, string> Invoke(string arg20) {
            FSharpFunc<string, string> a = clo2.Invoke(arg20);
            return new Curry3Step3A(a);
        }
    }
    /// <summary>
    /// Three-argument version of the same wrapping. Step1A applies the first argument and returns
    /// Step2A. Step2A applies the second and returns Step3A, which applies the third and returns
    /// the string.
    /// </summary>
    internal sealed class Curry3Step1A : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry3Step1A(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
            this.clo1 = clo1;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
            FSharpFunc<string, FSharpFunc<string, string>> a = clo1.Invoke(arg10);
            return new Curry3Step2A(a);
        }
    }
    internal sealed class Curry3Step3B : FSharpFunc<string, string> {
        public FSharpFunc<string, string> clo3;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry3Step3B(FSharpFunc<string, string> clo3) {
            this.clo3 = clo3;
        }
        public override string Invoke(string arg30) {
            return clo3.Invoke(arg30);
        }
    }
    internal sealed class Curry3Step2B : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> clo2;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry3Step2B(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
            this.clo2 = clo2;
        }
        public override FSharpFunc<string, string> Invoke(string arg20) {
            FSharpFunc<string, string> a = clo2.Invoke(arg20);
            return new Curry3Step3B(a);
        }
    }
    /// <summary>
    /// The B chain matches the A chain stage for stage; only the types differ.
    /// </summary>
    internal sealed class Curry3Step1B : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
        [System.Diagnostics.DebuggerNonUserCode]
        internal Curry3Step1B(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
            this.clo1 = clo1;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
            FSharpFunc<string, FSharpFunc<string, string>> a = clo1.Invoke(arg10);
            return new Curry3Step2B(a);
        }
    }
    /// <summary>
    /// Keys each call binding by its CallIndex, producing (index, binding) pairs. The index is read
    /// as it stands, so two bindings with the same CallIndex give two pairs with the same key.
    /// </summary>
    internal sealed class CallIndexKeyed : FSharpFunc<CallBindingDecl, Tuple<int, CallBindingDecl>> {
        internal static readonly CallIndexKeyed Instance = new CallIndexKeyed();
        [System.Diagnostics.DebuggerNonUserCode]
        internal CallIndexKeyed() {
        }
        public override Tuple<int, CallBindingDecl> Invoke(CallBindingDecl cb) {
            return new Tuple<int, CallBindingDecl>(cb.CallIndex, cb);
        }
    }
    /// <summary>
    /// Reads the second element of an (int, int) edge pair, which GroupTargets keeps as the target.
    /// </summary>
    internal sealed class EdgeTarget : FSharpFunc<Tuple<int, int>, int> {
        internal static readonly EdgeTarget Instance = new EdgeTarget();
        [System.Diagnostics.DebuggerNonUserCode]
        internal EdgeTarget() {
        }
        public override int Invoke(Tuple<int, int> tupledArg) {
            return tupledArg.Item2;
        }
    }
    /// <summary>
    /// Reshapes a (key, edge list) group into (key, target list), keeping only each edge's second
    /// element in the original order. For example, (3, [(3,5); (3,7)]) becomes (3, [5; 7]), and an
    /// empty edge list gives (key, []).
    /// </summary>
    internal sealed class GroupTargets : FSharpFunc<Tuple<int, FSharpList<Tuple<int, int>>>, Tuple<int, FSharpList<int>>> {
        internal static readonly GroupTargets Instance = new GroupTargets();
        [System.Diagnostics.DebuggerNonUserCode]
        internal GroupTargets() {
        }
        public override Tuple<int, FSharpList<int>> Invoke(Tuple<int, FSharpList<Tuple<int, int>>> tupledArg) {
            int a = tupledArg.Item1;
            FSharpList<Tuple<int, int>> b = tupledArg.Item2;
            // ListModule.Map builds a new list, so the group passed in is left as it was.
            return new Tuple<int, FSharpList<int>>(a, Microsoft.FSharp.Collections.ListModule.Map<Tuple<int, int>, int>(EdgeTarget.Instance, b));
        }
    }
    /// <summary>
    /// Counterpart to EdgeTarget: reads the first element of an edge pair.
    /// </summary>
    internal sealed class EdgeSource : FSharpFunc<Tuple<int, int>, int> {
        internal static readonly EdgeSource Instance = new EdgeSource();
        [System.Diagnostics.DebuggerNonUserCode]
        internal EdgeSource() {
        }
        public override int Invoke(Tuple<int, int> tupledArg) {
            return tupledArg.Item1;
        }
    }
    /// <summary>
    /// Two-argument closure over the timing context of one work. It hands a visited set and a call
    /// index to callChainTiming and returns its (int, long) result.
    /// </summary>
    internal sealed class LongestPathFrom : OptimizedClosures.FSharpFunc<FSharpSet<int>, int, Tuple<int, long>> {
        public SdfDocument sdf;
        public string sysName;
        public string flowName;
        public WorkDecl w;
        public long dtStep;
        public FSharpMap<int, CallBindingDecl> byIdx;
        public FSharpMap<int, FSharpList<int>> succMap;
        /// <summary>
        /// This is a reference cell rather than a plain map. Every closure built from the same cell
        /// reads whatever map the cell holds when it is called, not the map held at construction.
        /// </summary>
        public FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid;
        [System.Diagnostics.DebuggerNonUserCode]
        internal LongestPathFrom(SdfDocument sdf, string sysName, string flowName, WorkDecl w, long dtStep, FSharpMap<int, CallBindingDecl> byIdx, FSharpMap<int, FSharpList<int>> succMap, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid) {
            this.sdf = sdf;
            this.sysName = sysName;
            this.flowName = flowName;
            this.w = w;
            this.dtStep = dtStep;
            this.byIdx = byIdx;
            this.succMap = succMap;
            this.incomingCallVirtualPolicyByTargetUid = incomingCallVirtualPolicyByTargetUid;
        }
        public override Tuple<int, long> Invoke(FSharpSet<int> visited, int cIdx) {
            // visited and cIdx come last, after the captured values. visited is passed on
            // unchanged, so the caller decides which indices count as already seen.
            return callChainTiming(sdf, sysName, flowName, w, dtStep, byIdx, succMap, incomingCallVirtualPolicyByTargetUid, visited, cIdx);
        }
    }
    /// <summary>
    /// PathIndex and PathLength split an (int, long) callChainTiming result into its two parts, for
    /// places that need a selector for one part.
    /// </summary>
    internal sealed class PathIndex : FSharpFunc<Tuple<int, long>, int> {
        internal static readonly PathIndex Instance = new PathIndex();
        [System.Diagnostics.DebuggerNonUserCode]
        internal PathIndex() {
        }
        public override int Invoke(Tuple<int, long> tupledArg) {
            return tupledArg.Item1;
        }
    }
    internal sealed class PathLength : FSharpFunc<Tuple<int, long>, long> {
        internal static readonly PathLength Instance = new PathLength();
        [System.Diagnostics.DebuggerNonUserCode]
        internal PathLength() {
        }
        public override long Invoke(Tuple<int, long> tupledArg) {
            return tupledArg.Item2;
        }
    }
    /// <summary>
    /// One-argument entry to the same timing. It starts callChainTiming from the binding's
    /// CallIndex with an empty visited set, so each binding is timed on its own, apart from any
    /// earlier walk.
    /// </summary>
    internal sealed class LongestPathFromCall : FSharpFunc<CallBindingDecl, Tuple<int, long>> {
        public SdfDocument sdf;
        public FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid;
        public string sysName;
        public string flowName;
        public WorkDecl w;
        public long dtStep;
        public FSharpMap<int, CallBindingDecl> byIdx;
        public FSharpMap<int, FSharpList<int>> succMap;
        /// <summary>
        /// This constructor takes the reference cell second, while LongestPathFrom takes it last.
        /// Both store the same kinds of values, so each call site must follow its own constructor's
        /// order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal LongestPathFromCall(SdfDocument sdf, FSharpRef<FSharpMap<string, SensingPolicy>> incomingCallVirtualPolicyByTargetUid, string sysName, string flowName, WorkDecl w, long dtStep, FSharpMap<int, CallBindingDecl> byIdx, FSharpMap<int, FSharpList<int>> succMap) {
            this.sdf = sdf;
            this.incomingCallVirtualPolicyByTargetUid = incomingCallVirtualPolicyByTargetUid;
            this.sysName = sysName;
            this.flowName = flowName;
            this.w = w;
            this.dtStep = dtStep;
            this.byIdx = byIdx;
            this.succMap = succMap;
        }
        public override Tuple<int, long> Invoke(CallBindingDecl cb) {
            // SetModule.Empty gives an empty set, so no index counts as visited at the start.
            return callChainTiming(sdf, sysName, flowName, w, dtStep, byIdx, succMap, incomingCallVirtualPolicyByTargetUid, Microsoft.FSharp.Collections.SetModule.Empty<int>(), cb.CallIndex);
        }
    }
    /// <summary>
    /// Same projections as PathIndex and PathLength, as separate types.
    /// </summary>
    internal sealed class CallPathIndex : FSharpFunc<Tuple<int, long>, int> {
        internal static readonly CallPathIndex Instance = new CallPathIndex();
        [System.Diagnostics.DebuggerNonUserCode]
        internal CallPathIndex() {
        }
        public override int Invoke(Tuple<int, long> tupledArg) {
            return tupledArg.Item1;
        }
    }
    internal sealed class CallPathLength : FSharpFunc<Tuple<int, long>, long> {
        internal static readonly CallPathLength Instance = new CallPathLength();
        [System.Diagnostics.DebuggerNonUserCode]
        internal CallPathLength() {
        }
        public override long Invoke(Tuple<int, long> tupledArg) {
            return tupledArg.Item2;
        }
    }
    internal sealed class IsNonEmpty : FSharpFunc<string, bool> {
        internal static readonly IsNonEmpty Instance = new IsNonEmpty();
        [System.Diagnostics.DebuggerNonUserCode]
        internal IsNonEmpty() {
        }
        public override bool Invoke(string p) {
            // C# == on strings compares values ordinally. "" gives false and any other text gives
            // true; null also gives true, because null is not equal to "".
            return !(p == "");
        }
    }
    /// <summary>
    /// Captures one node string and tests each candidate for ordinal equality with it; when both
    /// are null the result is true.
    /// </summary>
    internal sealed class EqualsNode : FSharpFunc<string, bool> {
        public string node;
        [System.Diagnostics.DebuggerNonUserCode]
        internal EqualsNode(string node) {
            this.node = node;
        }
        public override bool Invoke(string y) {
            return node == y;
        }
    }
    [Serializable]
    internal sealed partial class apf : FSharpFunc<Tuple<string, string>, FSharpOption<string>> {
        /// <summary>
        /// Instances map a pair of strings to an optional string and carry this one node value.
        /// </summary>
        public string node;
    }
}
