/*
 * Defines the function objects that the VendorUserFbIr module hands to F# routines expecting
 * FSharpFunc values. The two builders hold the shared code-generation state: name sets, symbol and
 * statement lists, lookup dictionaries, and FSharpRef counters and flags. Their Invoke forwards
 * all of that state to BuildEnableTrees and returns a tuple of two bool trees, two bool-tree
 * thunks and a string list. DeferredFaultTreeBuilder identifies its work through workSid and the
 * work itself. CallCheckBuilder reads the owner sid and name from ref cells only when it is
 * invoked. The remaining classes are small selectors, predicates and an AND combiner over IR
 * works, API rounds and bool trees.
 */
namespace Melronor.Codegen {
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

using Melronor.Core;                            // ParsedIoSummary

using Melronor.Ir;

// Module: VendorUserFbIr
public static partial class VendorUserFbIr
{
    internal sealed partial class DeferredFaultTreeBuilder : FSharpFunc<Unit, Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>>
    {
        /// <summary>
        /// Stores every argument as given and evaluates nothing. The collections and FSharpRef
        /// cells are reference types, so this builder shares them with its caller. Any change
        /// BuildEnableTrees makes to them, such as advancing a counter or appending a statement, is
        /// visible to the caller and to any other builder that holds the same objects. The builder
        /// keeps the whole workSid dictionary rather than the looked-up sid, so the lookup waits
        /// until Invoke.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        internal DeferredFaultTreeBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, string> workSid, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> inputChannelSyms, Dictionary<string, string> sampleValidByInSym, Dictionary<string, string> sampleValidVarByInSym, List<Tuple<string, string>> sampleValidDeferredInit, Dictionary<string, string> prevSampleValidByInSym, Dictionary<string, string> prevRawValByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> nextAutoInBoolIdx, FSharpRef<int> nextAutoInWordIdx, FSharpRef<int> nextAutoOutBoolIdx, FSharpRef<int> nextAutoOutWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, IrWork w, Melronor.Core.ParsedIoSummary parsedW)
        {
            this.policy = policy;
            this.enforceVendorNumericProfile = enforceVendorNumericProfile;
            this.ir = ir;
            this.isXgiReadable = isXgiReadable;
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.mainStmts = mainStmts;
            this.workSid = workSid;
            this.productFieldsByName = productFieldsByName;
            this.tokMeasByName = tokMeasByName;
            this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
            this.tokValSymToMeasSym = tokValSymToMeasSym;
            this.wFinishSnap = wFinishSnap;
            this.inputChannelSyms = inputChannelSyms;
            this.sampleValidByInSym = sampleValidByInSym;
            this.sampleValidVarByInSym = sampleValidVarByInSym;
            this.sampleValidDeferredInit = sampleValidDeferredInit;
            this.prevSampleValidByInSym = prevSampleValidByInSym;
            this.prevRawValByInSym = prevRawValByInSym;
            this.deferredScanEndUpdates = deferredScanEndUpdates;
            this.allEntries = allEntries;
            this.obsArrCache = obsArrCache;
            this.cmdEffTokByWorkField = cmdEffTokByWorkField;
            this.effTokByWorkField = effTokByWorkField;
            this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
            this.edgeMemMap = edgeMemMap;
            // The cells themselves are kept, not their current integers. If nextHmiBoolIdx holds 3
            // now and another builder advances it to 5 first, this builder's Invoke sees 5.
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.nextAutoInBoolIdx = nextAutoInBoolIdx;
            this.nextAutoInWordIdx = nextAutoInWordIdx;
            this.nextAutoOutBoolIdx = nextAutoOutBoolIdx;
            this.nextAutoOutWordIdx = nextAutoOutWordIdx;
            this.scratchIdx = scratchIdx;
            this.snap16Emitted = snap16Emitted;
            this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
            this.useCmdTokenView = useCmdTokenView;
            this.totalMathTrapCount = totalMathTrapCount;
            this.activeTrapBucketOpt = activeTrapBucketOpt;
            // The work is read only inside Invoke, where it supplies its Id for the workSid
            // lookup, its SourceName and its input scope.
            this.w = w;
            // Of the parsed summary, only its Inputs are passed on.
            this.parsedW = parsedW;
        }
        /// <summary>
        /// The unit argument is ignored. Each call runs BuildEnableTrees again and nothing is
        /// stored here. A caller that needs one consistent result should call once and keep the
        /// tuple.
        /// </summary>
        public override Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>> Invoke(Unit unitVar0)
        {
            // The arguments are positional and must match BuildEnableTrees exactly; workSid itself
            // is not forwarded. The indexer throws KeyNotFoundException if w.Id has no entry when
            // Invoke runs, even if it was absent at construction and added later. The last four
            // arguments are the work's input scope, its sid, its source name and the parsed
            // inputs.
            return VendorUserFbIr.BuildEnableTrees(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, inputChannelSyms, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, Melronor.Ir.IrInputBindings.workScope(w), workSid[w.Id], w.SourceName, parsedW.Inputs);
        }
    }

    /// <summary>
    /// Calls BuildEnableTrees with the same shared state as DeferredFaultTreeBuilder, but without
    /// workSid. The sid and name come from the ownerSid and ownerName cells, and only the work's
    /// scope comes from CurrentWork. This lets the owner identity differ from the work whose scope
    /// is used.
    /// </summary>
    [Serializable]
    internal sealed class CallCheckBuilder : FSharpFunc<Unit, Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>>
    {
        /// <summary>
        /// Each captured field is hidden from debugger variable windows. Its value is still read
        /// normally by Invoke.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public VendorSymbolPolicy policy;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool enforceVendorNumericProfile;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Melronor.Ir.ControlProjectIr ir;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool isXgiReadable;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Melronor.Ir.IoBindingPlanV2 ioPlan;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public HashSet<string> usedNames;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<VendorGlobalSym> globals;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public HashSet<string> externalsUsed;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<VendorNetStmt> mainStmts;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> tokMeasByName;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public HashSet<string> notApplicableOrUnmeasuredFields;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> tokValSymToMeasSym;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> wFinishSnap;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> inputChannelSyms;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> sampleValidByInSym;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> sampleValidVarByInSym;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<Tuple<string, string>> sampleValidDeferredInit;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> prevSampleValidByInSym;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> prevRawValByInSym;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates;
        /// <summary>
        /// An FSharpList is immutable, so the entries seen by Invoke are exactly those present when
        /// the builder was created. This differs from the mutable lists and dictionaries alongside
        /// it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpList<VendorUserFbIr.SymRefEntry> allEntries;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<Tuple<string, string>, string> effTokByWorkField;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public List<VendorBoolTree> b1ImmediateFaultTerms;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<string, string> edgeMemMap;
        /// <summary>
        /// These counters are shared cells. Two builders created from the same cells draw indexes
        /// from one sequence, so the order in which builders are invoked decides which indexes each
        /// one receives.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextHmiBoolIdx;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextHmiWordIdx;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoInBoolIdx;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoInWordIdx;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoOutBoolIdx;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> nextAutoOutWordIdx;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> scratchIdx;
        /// <summary>
        /// The flag lives in a shared cell, so a change made during one Invoke is what every later
        /// Invoke sees.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<bool> snap16Emitted;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<bool> useCmdTokenView;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<int> totalMathTrapCount;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
        /// <summary>
        /// Only used to compute the input scope passed to BuildEnableTrees. Its Id and SourceName
        /// are not read here; those roles fall to the ref cells below.
        /// </summary>
        public IrWork CurrentWork;
        /// <summary>
        /// Only the Inputs member is forwarded.
        /// </summary>
        public Melronor.Core.ParsedIoSummary parsedC;
        /// <summary>
        /// Dereferenced only at Invoke time, so the caller may set or replace the contents after
        /// construction. For example, if ownerSid holds "A" when the builder is made and "B" when
        /// it is invoked, "B" is passed. If the cell is never filled, whatever it holds then, null
        /// included, goes through unchecked.
        /// </summary>
        public FSharpRef<string> ownerSid;
        public FSharpRef<string> ownerName;
        /// <summary>
        /// The parameter cw is stored under the field name CurrentWork; the other parameters keep
        /// their names.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        internal CallCheckBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> inputChannelSyms, Dictionary<string, string> sampleValidByInSym, Dictionary<string, string> sampleValidVarByInSym, List<Tuple<string, string>> sampleValidDeferredInit, Dictionary<string, string> prevSampleValidByInSym, Dictionary<string, string> prevRawValByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> nextAutoInBoolIdx, FSharpRef<int> nextAutoInWordIdx, FSharpRef<int> nextAutoOutBoolIdx, FSharpRef<int> nextAutoOutWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, IrWork cw, Melronor.Core.ParsedIoSummary parsedC, FSharpRef<string> ownerSid, FSharpRef<string> ownerName)
        {
            this.policy = policy;
            this.enforceVendorNumericProfile = enforceVendorNumericProfile;
            this.ir = ir;
            this.isXgiReadable = isXgiReadable;
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.mainStmts = mainStmts;
            this.productFieldsByName = productFieldsByName;
            this.tokMeasByName = tokMeasByName;
            this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
            this.tokValSymToMeasSym = tokValSymToMeasSym;
            this.wFinishSnap = wFinishSnap;
            this.inputChannelSyms = inputChannelSyms;
            this.sampleValidByInSym = sampleValidByInSym;
            this.sampleValidVarByInSym = sampleValidVarByInSym;
            this.sampleValidDeferredInit = sampleValidDeferredInit;
            this.prevSampleValidByInSym = prevSampleValidByInSym;
            this.prevRawValByInSym = prevRawValByInSym;
            this.deferredScanEndUpdates = deferredScanEndUpdates;
            this.allEntries = allEntries;
            this.obsArrCache = obsArrCache;
            this.cmdEffTokByWorkField = cmdEffTokByWorkField;
            this.effTokByWorkField = effTokByWorkField;
            this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
            this.edgeMemMap = edgeMemMap;
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.nextAutoInBoolIdx = nextAutoInBoolIdx;
            this.nextAutoInWordIdx = nextAutoInWordIdx;
            this.nextAutoOutBoolIdx = nextAutoOutBoolIdx;
            this.nextAutoOutWordIdx = nextAutoOutWordIdx;
            this.scratchIdx = scratchIdx;
            this.snap16Emitted = snap16Emitted;
            this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
            this.useCmdTokenView = useCmdTokenView;
            this.totalMathTrapCount = totalMathTrapCount;
            this.activeTrapBucketOpt = activeTrapBucketOpt;
            this.CurrentWork = cw;
            this.parsedC = parsedC;
            this.ownerSid = ownerSid;
            this.ownerName = ownerName;
        }
        /// <summary>
        /// Ignores its unit argument and reruns BuildEnableTrees on every call with no caching,
        /// exactly as in the deferred builder.
        /// </summary>
        public override Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>> Invoke(Unit unitVar0)
        {
            // The argument order matches the deferred builder up to the last four. Here the scope
            // comes from CurrentWork, the sid and name from the current contents of the two ref
            // cells, and the inputs from parsedC.
            return VendorUserFbIr.BuildEnableTrees(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, inputChannelSyms, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, Melronor.Ir.IrInputBindings.workScope(CurrentWork), ownerSid.contents, ownerName.contents, parsedC.Inputs);
        }
    }

    /// <summary>
    /// A two-argument function built on OptimizedClosures, so a caller that supplies both trees at
    /// once reaches Invoke(a, b) directly instead of going through a partial application. That
    /// makes it suitable as the folder when reducing a sequence of trees with vbAnd.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeAndCombiner3 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        internal BoolTreeAndCombiner3()
        {
        }
        /// <summary>
        /// The trees are passed to vbAnd in the order received, so in a left fold the accumulated
        /// tree is a and the next element is b.
        /// </summary>
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            return VendorUserFbIr.vbAnd(a, b);
        }
        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly VendorUserFbIr.BoolTreeAndCombiner3 Instance = new VendorUserFbIr.BoolTreeAndCombiner3();
    }

    /// <summary>
    /// Maps a work to its Id, for example to key a map or set of works by id.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector3 : FSharpFunc<IrWork, string>
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        internal WorkIdSelector3()
        {
        }
        /// <summary>
        /// Returns Id unchanged. Two works with the same Id therefore produce equal keys.
        /// </summary>
        public override string Invoke(IrWork w)
        {
            return w.Id;
        }
        internal static readonly VendorUserFbIr.WorkIdSelector3 Instance = new VendorUserFbIr.WorkIdSelector3();
    }

    /// <summary>
    /// Keeps only works whose IsOriginWork flag is set, for use with filter-style collection
    /// functions.
    /// </summary>
    [Serializable]
    internal sealed class OriginWorkPredicate : FSharpFunc<IrWork, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        internal OriginWorkPredicate()
        {
        }
        public override bool Invoke(IrWork w)
        {
            return w.IsOriginWork;
        }
        internal static readonly VendorUserFbIr.OriginWorkPredicate Instance = new VendorUserFbIr.OriginWorkPredicate();
    }

    /// <summary>
    /// Maps an API round to the pair of system name and API name. Tuple uses structural equality,
    /// so rounds with equal names give equal keys for grouping or distinct.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundNameSelector : FSharpFunc<IrApiRound, Tuple<string, string>>
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        internal ApiRoundNameSelector()
        {
        }
        /// <summary>
        /// The pair is ordered system name first, then API name. Code that unpacks the tuple relies
        /// on this order.
        /// </summary>
        public override Tuple<string, string> Invoke(IrApiRound r)
        {
            return new Tuple<string, string>(r.SystemName, r.ApiName);
        }
        internal static readonly VendorUserFbIr.ApiRoundNameSelector Instance = new VendorUserFbIr.ApiRoundNameSelector();
    }

    /// <summary>
    /// Tests whether a round's CommandWorkId belongs to the origin entries of the summary given at
    /// construction. The summary is held as given, and its OriginEntries is read on each call.
    /// </summary>
    [Serializable]
    internal sealed class OriginSummaryWorkPredicate : FSharpFunc<IrApiRound, bool>
    {
        public TypedPlcIr.OriginPostureSummary originSummary;
        [System.Diagnostics.DebuggerNonUserCode()]
        internal OriginSummaryWorkPredicate(TypedPlcIr.OriginPostureSummary originSummary)
        {
            this.originSummary = originSummary;
        }
        /// <summary>
        /// For example, with OriginEntries {"W1", "W2"}, a round whose CommandWorkId is "W2" yields
        /// true and one with "W3" yields false.
        /// </summary>
        public override bool Invoke(IrApiRound r)
        {
            // SetModule.Contains uses the set's ordering comparison. Matching is therefore exact
            // and case-sensitive on the id string.
            return SetModule.Contains<string>(r.CommandWorkId, originSummary.OriginEntries);
        }
    }

    /// <summary>
    /// Builds the same (SystemName, ApiName) pair as ApiRoundNameSelector. Keys from either
    /// selector compare equal for the same round.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundKeySelector : FSharpFunc<IrApiRound, Tuple<string, string>>
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        internal ApiRoundKeySelector()
        {
        }
        public override Tuple<string, string> Invoke(IrApiRound r)
        {
            return new Tuple<string, string>(r.SystemName, r.ApiName);
        }
        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly VendorUserFbIr.ApiRoundKeySelector Instance = new VendorUserFbIr.ApiRoundKeySelector();
    }

    /// <summary>
    /// Tests whether a round's CommandWorkId is in a set captured at construction. FSharpSet is
    /// immutable, so for a given round the answer never changes over the predicate's lifetime.
    /// </summary>
    [Serializable]
    internal sealed class OriginWorkIdSetPredicate : FSharpFunc<IrApiRound, bool>
    {
        public FSharpSet<string> originWorkIdSet;
        [System.Diagnostics.DebuggerNonUserCode()]
        internal OriginWorkIdSetPredicate(FSharpSet<string> originWorkIdSet)
        {
            this.originWorkIdSet = originWorkIdSet;
        }
        public override bool Invoke(IrApiRound r)
        {
            // Membership is a lookup in the ordered set. With originWorkIdSet {"W1"}, a round
            // commanding "W1" passes and every other id is rejected.
            return SetModule.Contains<string>(r.CommandWorkId, originWorkIdSet);
        }
    }
}
}
