/*
 * Holds the F# function objects that the vendor code generator passes around while lifting calls
 * and declaring symbols. They include filters and selectors over call tuples, a curried name
 * formatter, a closure that declares input symbols, small predicates over endpoints and works, a
 * bool-tree AND combiner, and the captured state of a deferred fault-tree builder. Every call
 * tuple has ten elements: a work, a call spec, two more works, then six strings, the last three
 * nested in Rest; the classes that take one read only some of its elements. CallLiftContext makes
 * in one pass the checks that LiftReachabilityFilter, ActionOptSelector and ActionLatchTest make
 * separately. Several closures keep sets, lists, dictionaries and FSharpRef cells by reference, so
 * a change made through one closure is seen by every other holder of the same objects.
 */
namespace Melronor.Codegen;

using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

public static partial class VendorUserFbIr
{
    internal sealed partial class CallLiftContext : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, bool>
    {
        /// <summary>
        /// Keeps the project IR and the target work w, which are reused by every Invoke; w's
        /// SystemName is the lift target tested against each call tuple.
        /// </summary>
        internal CallLiftContext(ControlProjectIr ir, IrWork w)
        {
            this.ir = ir;
            this.w = w;
        }

        /// <summary>
        /// Returns true only when two conditions both hold: the caller work (Item1) may lift to w's
        /// system, and the call spec (Item2) has ActionOpt set to the ActionLatch case. For
        /// example, an allowed lift whose spec has no action gives false, and a latch action whose
        /// lift is not allowed also gives false.
        /// </summary>
        public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
        {
            var aw = tupledArg.Item1;
            var acs = tupledArg.Item2;
            var irWork = tupledArg.Item3;
            var aw2 = tupledArg.Item4;
            var item = tupledArg.Item5;
            var item2 = tupledArg.Item6;
            var item3 = tupledArg.Item7;
            var item4 = tupledArg.Rest.Item1;
            var item5 = tupledArg.Rest.Item2;
            var item6 = tupledArg.Rest.Item3;
            // The lift test runs first, so the action option is read only for calls that may be
            // lifted at all.
            if (IrCutRoles.canCallLiftToTargetWork(ir, aw.SystemName, w.SystemName))
            {
                FSharpOption<ActionPolicy> actionOpt = acs.ActionOpt;
                // F# represents None as null for FSharpOption, so this null check is the None case
                // and the branch handles Some.
                if (actionOpt != null)
                {
                    FSharpOption<ActionPolicy> action = actionOpt;
                    // Every ActionPolicy case other than ActionLatch falls through to the false
                    // below.
                    if (action.Value is ActionPolicy.ActionLatch)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Applies only the target-system lift test from CallLiftContext and ignores the call spec, so
    /// it accepts calls with any action policy or with none.
    /// </summary>
    [Serializable]
    internal sealed class LiftReachabilityFilter : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, bool>
    {
        /// <summary>
        /// Project IR passed to canCallLiftToTargetWork on each call.
        /// </summary>
        public ControlProjectIr ir;

        /// <summary>
        /// Target work; only its SystemName is read.
        /// </summary>
        public IrWork w;

        internal LiftReachabilityFilter(ControlProjectIr ir, IrWork w)
        {
            this.ir = ir;
            this.w = w;
        }

        public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
        {
            var aw = tupledArg.Item1;
            var acs = tupledArg.Item2;
            var irWork = tupledArg.Item3;
            var aw2 = tupledArg.Item4;
            var item = tupledArg.Item5;
            var item2 = tupledArg.Item6;
            var item3 = tupledArg.Item7;
            var item4 = tupledArg.Rest.Item1;
            var item5 = tupledArg.Rest.Item2;
            var item6 = tupledArg.Rest.Item3;
            // The source system is taken from the first tuple element, the same one
            // CallLiftContext uses.
            return IrCutRoles.canCallLiftToTargetWork(ir, aw.SystemName, w.SystemName);
        }
    }

    /// <summary>
    /// Projects the ActionOpt of a call tuple's spec (Item2) and keeps no state, so the single
    /// shared Instance serves every caller.
    /// </summary>
    [Serializable]
    internal sealed class ActionOptSelector : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, FSharpOption<ActionPolicy>>
    {

        public override FSharpOption<ActionPolicy> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
        {
            var aw = tupledArg.Item1;
            var irCallSpec = tupledArg.Item2;
            var aw2 = tupledArg.Item3;
            var irWork = tupledArg.Item4;
            var item = tupledArg.Item5;
            var item2 = tupledArg.Item6;
            var item3 = tupledArg.Item7;
            var item4 = tupledArg.Rest.Item1;
            var item5 = tupledArg.Rest.Item2;
            var item6 = tupledArg.Rest.Item3;
            // Gives null, which is None, when the spec carries no action; callers must treat that
            // as a missing value and not as an error.
            return irCallSpec.ActionOpt;
        }

        internal static readonly ActionOptSelector Instance = new ActionOptSelector();
    }

    /// <summary>
    /// Predicate over a bare ActionPolicy that is true only for the ActionLatch case; it matches
    /// the second half of CallLiftContext's test.
    /// </summary>
    [Serializable]
    internal sealed class ActionLatchTest : FSharpFunc<ActionPolicy, bool>
    {

        /// <summary>
        /// Pattern-tests the union case directly, so any data the ActionLatch case may carry does
        /// not affect the result.
        /// </summary>
        public override bool Invoke(ActionPolicy actionPolicy)
        {
            if (actionPolicy is ActionPolicy.ActionLatch)
            {
                return true;
            }
            return false;
        }

        internal static readonly ActionLatchTest Instance = new ActionLatchTest();
    }

    /// <summary>
    /// Chooses the work id that a call may reuse, and gives it only for calls whose completion is
    /// marked reusable.
    /// </summary>
    [Serializable]
    internal sealed class ReuseTargetIdSelector : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, FSharpOption<string>>
    {

        public override FSharpOption<string> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
        {
            var aw = tupledArg.Item1;
            var irCallSpec = tupledArg.Item2;
            var irWork = tupledArg.Item3;
            var aw2 = tupledArg.Item4;
            var item = tupledArg.Item5;
            var item2 = tupledArg.Item6;
            var item3 = tupledArg.Item7;
            var item4 = tupledArg.Rest.Item1;
            var item5 = tupledArg.Rest.Item2;
            var item6 = tupledArg.Rest.Item3;
            // Both conditions must hold. For example, ReuseCompleted true with Item3.FlowName
            // "Main" gives Some(Item4.Id), while the same call with FlowName "__api_boundary__",
            // or with ReuseCompleted false, gives None. string.Equals compares ordinally, and a
            // null FlowName counts as not equal, so it passes the test.
            if (irCallSpec.ReuseCompleted && !string.Equals(irWork.FlowName, "__api_boundary__"))
            {
                // The id comes from the fourth tuple element, not from the third element whose
                // flow name was tested.
                return FSharpOption<string>.Some(aw2.Id);
            }
            return null;
        }

        internal static readonly ReuseTargetIdSelector Instance = new ReuseTargetIdSelector();
    }

    /// <summary>
    /// Holds the second stage of a string-then-int formatter once the string has been applied, and
    /// forwards the int to it.
    /// </summary>
    [Serializable]
    internal sealed class IndexNameClosure : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        internal IndexNameClosure(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int arg20)
        {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Wraps a two-stage formatter as a curried FSharpFunc so that FSharpFunc.InvokeFast can apply
    /// the name and then the index in one call.
    /// </summary>
    [Serializable]
    internal sealed class NameIndexCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Outer;

        internal NameIndexCurry(FSharpFunc<string, FSharpFunc<int, string>> outer)
        {
            this.Outer = outer;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            // Applies the string first; the IndexNameClosure returned then waits for the int.
            FSharpFunc<int, string> inner = Outer.Invoke(arg10);
            return new IndexNameClosure(inner);
        }
    }

    /// <summary>
    /// Three-argument optimized closure that declares one physical input global symbol per call,
    /// from an index, a scalar kind and a data-type string.
    /// </summary>
    [Serializable]
    internal sealed class InputBindingContext : OptimizedClosures.FSharpFunc<int, ScalarKind, string, string>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public VendorSymbolPolicy policy;

        /// <summary>
        /// Only its StringTable is read, to format the initial value for the given kind.
        /// </summary>
        public IoBindingPlanV2 ioPlan;

        /// <summary>
        /// Name set, global list and externals set are shared collections passed straight into
        /// DeclareGlobalSymbol, so whatever it adds to them stays for later calls and other
        /// holders.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public HashSet<string> usedNames;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<VendorGlobalSym> globals;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public HashSet<string> externalsUsed;

        /// <summary>
        /// The six index counters are FSharpRef cells, so any change made by the helpers they are
        /// passed to is visible to every holder of the same cells.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextHmiBoolIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextHmiWordIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoInBoolIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoInWordIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoOutBoolIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoOutWordIdx;

        /// <summary>
        /// ownerSid becomes the middle part of the symbol name; ownerName starts the description
        /// text.
        /// </summary>
        public string ownerSid;

        public string ownerName;

        internal InputBindingContext(VendorSymbolPolicy policy, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> nextAutoInBoolIdx, FSharpRef<int> nextAutoInWordIdx, FSharpRef<int> nextAutoOutBoolIdx, FSharpRef<int> nextAutoOutWordIdx, string ownerSid, string ownerName)
        {
            this.policy = policy;
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.nextAutoInBoolIdx = nextAutoInBoolIdx;
            this.nextAutoInWordIdx = nextAutoInWordIdx;
            this.nextAutoOutBoolIdx = nextAutoOutBoolIdx;
            this.nextAutoOutWordIdx = nextAutoOutWordIdx;
            this.ownerSid = ownerSid;
            this.ownerName = ownerName;
        }

        /// <summary>
        /// Builds the name "IO_IN_&lt;ownerSid&gt;_&lt;idx&gt;", so ownerSid "S3" with idx 2 gives
        /// "IO_IN_S3_2". It then declares a global with that name, data type iDt, an initial value
        /// formatted from iKind, an auto-allocated I/O binding, the description "&lt;ownerName&gt;
        /// Sensor", and the markers "RO" and "PHYS_IN".
        /// </summary>
        public override string Invoke(int idx, ScalarKind iKind, string iDt)
        {
            VendorSymbolPolicy policy2 = this.policy;
            HashSet<string> usedNames2 = this.usedNames;
            List<VendorGlobalSym> globals2 = this.globals;
            HashSet<string> externalsUsed2 = this.externalsUsed;
            FSharpRef<int> nextHmiBoolIdx2 = this.nextHmiBoolIdx;
            FSharpRef<int> nextHmiWordIdx2 = this.nextHmiWordIdx;
            // The format string takes %s then %d, which matches the Tuple<string, int> type
            // argument and the string-then-int order used by NameIndexCurry.
            FSharpFunc<string, FSharpFunc<int, string>> formatter = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("IO_IN_%s_%d"));
            // The auto binding is requested with the flag false and the same iDt as the symbol. It
            // receives all four auto-index cells, while the two HMI cells go to
            // DeclareGlobalSymbol itself.
            return VendorUserFbIr.DeclareGlobalSymbol(policy2, usedNames2, globals2, externalsUsed2, nextHmiBoolIdx2, nextHmiWordIdx2, FSharpFunc<string, int>.InvokeFast(new NameIndexCurry(formatter), ownerSid, idx), iDt, TypedPlcIr.formatInitial(ioPlan.StringTable, iKind, null), FSharpOption<VendorAddressBinding>.Some(VendorUserFbIr.AllocateAutoIoBinding(nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, false, iDt)), ownerName + " Sensor", false, "RO", "PHYS_IN", false);
        }
    }

    /// <summary>
    /// True when an endpoint's Ref is a member of the captured reach set; it tests Ref alone and
    /// not any other endpoint field.
    /// </summary>
    [Serializable]
    internal sealed class EndpointInSetPredicate : FSharpFunc<EndpointItem, bool>
    {
        /// <summary>
        /// Reach set held by reference, so ids added to it after construction affect later calls.
        /// </summary>
        public HashSet<string> reach;

        internal EndpointInSetPredicate(HashSet<string> reach)
        {
            this.reach = reach;
        }

        public override bool Invoke(EndpointItem irEndpointItem)
        {
            return reach.Contains(irEndpointItem.Ref);
        }
    }

    /// <summary>
    /// Maps a work to its Id through one shared stateless instance.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector2 : FSharpFunc<IrWork, string>
    {

        public override string Invoke(IrWork irWork)
        {
            return irWork.Id;
        }

        internal static readonly WorkIdSelector2 Instance = new WorkIdSelector2();
    }

    /// <summary>
    /// Keeps works whose Id is in the reach set, but never origin works, even when they are
    /// reachable.
    /// </summary>
    [Serializable]
    internal sealed class ReachableNonOriginFilter : FSharpFunc<IrWork, bool>
    {
        public HashSet<string> reach;

        internal ReachableNonOriginFilter(HashSet<string> reach)
        {
            this.reach = reach;
        }

        public override bool Invoke(IrWork irWork)
        {
            // The origin test runs before the set lookup, so an origin work gives false whatever
            // the set holds.
            if (irWork.IsOriginWork)
            {
                return false;
            }
            return reach.Contains(irWork.Id);
        }
    }

    /// <summary>
    /// Maps a work id to a one-atom bool tree over its finish-snapshot symbol. With wFinishSnap
    /// {"W1" → "snapA"}, "W1" gives Some(VBAtom(true, "snapA")) and "W2" gives None.
    /// </summary>
    [Serializable]
    internal sealed class FinishSnapLookup : FSharpFunc<string, FSharpOption<VendorBoolTree>>
    {
        public Dictionary<string, string> wFinishSnap;

        internal FinishSnapLookup(Dictionary<string, string> wFinishSnap)
        {
            this.wFinishSnap = wFinishSnap;
        }

        public override FSharpOption<VendorBoolTree> Invoke(string id)
        {
            if (wFinishSnap.TryGetValue(id, out string value))
            {
                // The atom is built with true as its first argument and the stored symbol name as
                // its second.
                return FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(true, value));
            }
            return null;
        }
    }

    /// <summary>
    /// Stateless two-argument form of vbAnd, shaped for folds or reductions that join bool trees
    /// pairwise.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeAndCombiner2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {

        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            return VendorUserFbIr.vbAnd(a, b);
        }

        internal static readonly BoolTreeAndCombiner2 Instance = new BoolTreeAndCombiner2();
    }

    [Serializable]
    internal sealed partial class DeferredFaultTreeBuilder : FSharpFunc<Unit, Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>>
    {
        /// <summary>
        /// State captured by a unit-taking function that gives two bool trees, two unit-taking
        /// bool-tree functions and a list of strings. Each field holds a reference, so the lists,
        /// dictionaries and FSharpRef cells are read and written in place.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public VendorSymbolPolicy policy;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool enforceVendorNumericProfile;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ControlProjectIr ir;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool isXgiReadable;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public IoBindingPlanV2 ioPlan;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public HashSet<string> usedNames;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<VendorGlobalSym> globals;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public HashSet<string> externalsUsed;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<VendorNetStmt> mainStmts;

        /// <summary>
        /// Maps strings to strings; unlike most fields here it stays visible in the debugger.
        /// </summary>
        public Dictionary<string, string> workSid;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> tokMeasByName;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public HashSet<string> notApplicableOrUnmeasuredFields;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> tokValSymToMeasSym;

        /// <summary>
        /// Has the same string-to-string shape that FinishSnapLookup takes for its lookups.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> wFinishSnap;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> inputChannelSyms;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> sampleValidByInSym;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> sampleValidVarByInSym;

        /// <summary>
        /// Pending pairs of strings held in a list, kept apart from the dictionaries keyed by input
        /// symbol above.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<Tuple<string, string>> sampleValidDeferredInit;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> prevSampleValidByInSym;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> prevRawValByInSym;

        /// <summary>
        /// Unit-to-unit functions collected in a list, so they can run later as a batch instead of
        /// at the point where they are added.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpList<SymRefEntry> allEntries;

        /// <summary>
        /// Keyed by a bool paired with a string, and maps to a symbol string with its scalar kind.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;

        /// <summary>
        /// This map and the next one share a key made of two strings and map it to one string.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<Tuple<string, string>, string> effTokByWorkField;

        /// <summary>
        /// Bool-tree terms collected in a list; BoolTreeAndCombiner2 or vbAnd can join such terms
        /// into one tree.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<VendorBoolTree> b1ImmediateFaultTerms;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> edgeMemMap;

        /// <summary>
        /// The same six index counters that InputBindingContext captures, each held as its own
        /// FSharpRef cell.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextHmiBoolIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextHmiWordIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoInBoolIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoInWordIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoOutBoolIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoOutWordIdx;

        /// <summary>
        /// Counter and flag cells whose values persist across every use of the same cells.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> scratchIdx;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<bool> snap16Emitted;

        /// <summary>
        /// Optional work id in a mutable cell; it holds null, meaning None, when no id is set.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<bool> useCmdTokenView;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> totalMathTrapCount;

        /// <summary>
        /// Optional list of strings in a mutable cell; None means no list is active, and Some gives
        /// a list that can be added to in place.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;

        /// <summary>
        /// The work this builder is created for, held with its parsed I/O summary below.
        /// </summary>
        public IrWork w;

        public ParsedIoSummary parsedW;
    }
}
