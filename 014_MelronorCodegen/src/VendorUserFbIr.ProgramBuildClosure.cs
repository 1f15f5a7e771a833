/*
 * Turns parsed call specs into deferred builders of enable logic, plus small reusable operators
 * over VendorBoolTree values. IoSummaryMapper parses a call's IO specs and keeps the call only if
 * the parsed summary has inputs. ProgramBuildClosure and CallSensorFactory hold, by reference, the
 * generator state shared by one program build: counters, symbol tables, statement lists and
 * caches. Nothing is built until Invoke(unit) runs, and then each forwards all that state to
 * BuildEnableTrees. The stateless singletons supply AND, OR and positive-atom functions in F#
 * closure form, so F# collection functions such as folds can take them directly.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        internal sealed partial class IoSummaryMapper : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, FSharpOption<Tuple<IrWork, IrCallSpec, ParsedIoSummary, string, string>>>
        {
            /// <summary>
            /// Reads only Item1, Item2, Item6 and Item7 of the incoming tuple and ignores the rest.
            /// Returns Some of (work, call spec, parsed summary, Item6, Item7) when the parse
            /// yields at least one input, otherwise None.
            /// </summary>
            public override FSharpOption<Tuple<IrWork, IrCallSpec, ParsedIoSummary, string, string>> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
            {
                IrWork work = tupledArg.Item1;
                IrCallSpec callSpec = tupledArg.Item2;
                // Item6 and Item7 are passed through unchanged as the last two elements of the
                // result, in the same order.
                string firstName = tupledArg.Item6;
                string secondName = tupledArg.Item7;
                // The parse runs on every call, and the empty-input check can only happen after
                // it. A spec list with no inputs gives None, even if it declares other entries.
                ParsedIoSummary parsed = StructuredIoSpec.parseSpecs(callSpec.IoSpecs);
                if (parsed.Inputs.IsEmpty)
                {
                    // None means this call contributes no entry downstream; the parse result is
                    // thrown away.
                    return FSharpOption<Tuple<IrWork, IrCallSpec, ParsedIoSummary, string, string>>.None;
                }
                // The parsed summary goes into the result so that later stages can read its Inputs
                // without parsing IoSpecs again.
                return FSharpOption<Tuple<IrWork, IrCallSpec, ParsedIoSummary, string, string>>.Some(new Tuple<IrWork, IrCallSpec, ParsedIoSummary, string, string>(work, callSpec, parsed, firstName, secondName));
            }

            /// <summary>
            /// Holds no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly IoSummaryMapper Instance = new IoSummaryMapper();
        }

        /// <summary>
        /// Captures one work's slice of the shared build state and defers the call to
        /// BuildEnableTrees until Invoke(unit). Building this object does no work and takes no
        /// counter values. Its result is a tuple of two trees, two deferred tree producers and a
        /// string list, returned unchanged from BuildEnableTrees.
        /// </summary>
        [Serializable]
        internal sealed class ProgramBuildClosure : FSharpFunc<Unit, Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>>
        {
            /// <summary>
            /// Every field from here to edgeMemMap is a reference to an object shared with the rest
            /// of the build. Changes made through any of them during Invoke can be seen by every
            /// other holder of the same object.
            /// </summary>
            public VendorSymbolPolicy policy;
            public bool enforceVendorNumericProfile;
            public ControlProjectIr ControlIr;
            public bool isXgiReadable;
            public IoBindingPlanV2 ioPlan;
            public HashSet<string> usedNames;
            public List<VendorGlobalSym> globals;
            public HashSet<string> externalsUsed;
            public List<VendorNetStmt> mainStmts;
            /// <summary>
            /// These are F# ref cells, so the closure holds the same cell as the code that created
            /// it. A value written through .Value in one invocation is what the next closure
            /// sharing the cell reads. The order in which closures are invoked therefore decides
            /// which values each one sees.
            /// </summary>
            public FSharpRef<int> nextHmiBoolIdx;
            public FSharpRef<int> nextHmiWordIdx;
            public FSharpRef<int> nextAutoInBoolIdx;
            public FSharpRef<int> nextAutoInWordIdx;
            public FSharpRef<int> nextAutoOutBoolIdx;
            public FSharpRef<int> nextAutoOutWordIdx;
            public FSharpRef<int> scratchIdx;
            /// <summary>
            /// Lookup tables keyed by name or symbol, handed to BuildEnableTrees as they are.
            /// Entries added in one invocation are present for later ones because the dictionaries
            /// are shared, not copied.
            /// </summary>
            public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
            public Dictionary<string, string> tokMeasByName;
            public HashSet<string> notApplicableOrUnmeasuredFields;
            public Dictionary<string, string> tokValSymToMeasSym;
            public Dictionary<string, string> wFinishSnap;
            public Dictionary<string, string> inputChannelSyms;
            public Dictionary<string, string> sampleValidByInSym;
            public Dictionary<string, string> sampleValidVarByInSym;
            public List<Tuple<string, string>> sampleValidDeferredInit;
            public Dictionary<string, string> prevSampleValidByInSym;
            public Dictionary<string, string> prevRawValByInSym;
            /// <summary>
            /// Work queued here as Unit-to-Unit functions is stored, not run, during the build.
            /// Whoever owns the list decides when it runs.
            /// </summary>
            public List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates;
            /// <summary>
            /// An immutable F# list, so the closure keeps the list as it stood at construction.
            /// Later prepends elsewhere make new lists and are not seen here.
            /// </summary>
            public FSharpList<SymRefEntry> allEntries;
            public FSharpRef<bool> snap16Emitted;
            /// <summary>
            /// Keyed by a (bool, string) pair, so entries with the same string but a different flag
            /// are stored separately.
            /// </summary>
            public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
            public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
            public FSharpRef<bool> useCmdTokenView;
            public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
            public Dictionary<Tuple<string, string>, string> effTokByWorkField;
            public FSharpRef<int> totalMathTrapCount;
            /// <summary>
            /// A ref cell holding an optional list. Which list, if any, is active can change
            /// between invocations, and the list inside can also be changed in place.
            /// </summary>
            public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
            public List<VendorBoolTree> b1ImmediateFaultTerms;
            public Dictionary<string, string> edgeMemMap;
            /// <summary>
            /// The per-work values start here. Work supplies SourceName, and parsedC supplies
            /// Inputs, at invoke time rather than at construction.
            /// </summary>
            public IrWork Work;
            public string SourceId;
            /// <summary>
            /// Comes from a summary whose Inputs is known to be non-empty when it was produced by
            /// IoSummaryMapper.
            /// </summary>
            public ParsedIoSummary parsedC;
            public string cScope;

            /// <summary>
            /// Stores every argument as given, with no copying and no checks. A null argument is
            /// stored as null and only shows up once BuildEnableTrees uses it.
            /// </summary>
            internal ProgramBuildClosure(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr controlIr, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> nextAutoInBoolIdx, FSharpRef<int> nextAutoInWordIdx, FSharpRef<int> nextAutoOutBoolIdx, FSharpRef<int> nextAutoOutWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> inputChannelSyms, Dictionary<string, string> sampleValidByInSym, Dictionary<string, string> sampleValidVarByInSym, List<Tuple<string, string>> sampleValidDeferredInit, Dictionary<string, string> prevSampleValidByInSym, Dictionary<string, string> prevRawValByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, IrWork work, string sourceId, ParsedIoSummary parsedC, string cScope)
            {
                this.policy = policy;
                this.enforceVendorNumericProfile = enforceVendorNumericProfile;
                this.ControlIr = controlIr;
                this.isXgiReadable = isXgiReadable;
                this.ioPlan = ioPlan;
                this.usedNames = usedNames;
                this.globals = globals;
                this.externalsUsed = externalsUsed;
                this.mainStmts = mainStmts;
                this.nextHmiBoolIdx = nextHmiBoolIdx;
                this.nextHmiWordIdx = nextHmiWordIdx;
                this.nextAutoInBoolIdx = nextAutoInBoolIdx;
                this.nextAutoInWordIdx = nextAutoInWordIdx;
                this.nextAutoOutBoolIdx = nextAutoOutBoolIdx;
                this.nextAutoOutWordIdx = nextAutoOutWordIdx;
                this.scratchIdx = scratchIdx;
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
                this.snap16Emitted = snap16Emitted;
                this.obsArrCache = obsArrCache;
                this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
                this.useCmdTokenView = useCmdTokenView;
                this.cmdEffTokByWorkField = cmdEffTokByWorkField;
                this.effTokByWorkField = effTokByWorkField;
                this.totalMathTrapCount = totalMathTrapCount;
                this.activeTrapBucketOpt = activeTrapBucketOpt;
                this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
                this.edgeMemMap = edgeMemMap;
                this.Work = work;
                this.SourceId = sourceId;
                this.parsedC = parsedC;
                this.cScope = cScope;
            }

            /// <summary>
            /// Each call runs BuildEnableTrees again with the same captured objects. Invoking twice
            /// can therefore update the shared counters and tables twice.
            /// </summary>
            public override Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>> Invoke(Unit unitVar0)
            {
                // The argument order differs from the field order, so changing either list means
                // checking this call by position. The last four arguments are cScope, SourceId,
                // Work.SourceName and parsedC.Inputs, read now rather than at construction.
                return BuildEnableTrees(policy, enforceVendorNumericProfile, ControlIr, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, inputChannelSyms, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, cScope, SourceId, Work.SourceName, parsedC.Inputs);
            }
        }

        /// <summary>
        /// A two-argument F# closure that combines two trees with vbAnd. Deriving from
        /// OptimizedClosures lets callers pass both arguments in one Invoke instead of building a
        /// partial application.
        /// </summary>
        [Serializable]
        internal sealed class BoolTreeAndOp : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolTreeAndOp()
            {
            }

            /// <summary>
            /// Both trees go to vbAnd in the order given; any simplification is up to vbAnd.
            /// </summary>
            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return vbAnd(a, b);
            }

            /// <summary>
            /// Stateless, so one shared instance is enough.
            /// </summary>
            internal static readonly BoolTreeAndOp Instance = new BoolTreeAndOp();
        }

        /// <summary>
        /// A two-argument F# closure that combines two trees with OrTrees, for reductions over
        /// lists of trees.
        /// </summary>
        [Serializable]
        internal sealed class BoolTreeOrOp : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolTreeOrOp()
            {
            }

            /// <summary>
            /// The argument order is kept when calling OrTrees.
            /// </summary>
            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return OrTrees(a, b);
            }

            internal static readonly BoolTreeOrOp Instance = new BoolTreeOrOp();
        }

        /// <summary>
        /// Maps a string to an atom whose flag is always true. Used as a mapping function over
        /// lists of symbol names.
        /// </summary>
        [Serializable]
        internal sealed class PositiveAtomFactory : FSharpFunc<string, VendorBoolTree>
        {
            internal PositiveAtomFactory()
            {
            }

            public override VendorBoolTree Invoke(string s)
            {
                // The string is used as the atom's symbol with no check, so an empty or null
                // string goes into the atom unchanged.
                return VendorBoolTree.NewVBAtom(true, s);
            }

            internal static readonly PositiveAtomFactory Instance = new PositiveAtomFactory();
        }

        /// <summary>
        /// Works like ProgramBuildClosure but for a call from one work into another. It also
        /// captures the callee work and a stem string, and builds a combined name from both works
        /// when invoked.
        /// </summary>
        [Serializable]
        internal sealed class CallSensorFactory : FSharpFunc<Unit, Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>>
        {
            public VendorSymbolPolicy policy;
            public bool enforceVendorNumericProfile;
            public ControlProjectIr ControlIr;
            public bool isXgiReadable;
            public IoBindingPlanV2 ioPlan;
            public HashSet<string> usedNames;
            public List<VendorGlobalSym> globals;
            public HashSet<string> externalsUsed;
            public List<VendorNetStmt> mainStmts;
            public FSharpRef<int> nextHmiBoolIdx;
            public FSharpRef<int> nextHmiWordIdx;
            public FSharpRef<int> nextAutoInBoolIdx;
            public FSharpRef<int> nextAutoInWordIdx;
            public FSharpRef<int> nextAutoOutBoolIdx;
            public FSharpRef<int> nextAutoOutWordIdx;
            public FSharpRef<int> scratchIdx;
            public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
            public Dictionary<string, string> tokMeasByName;
            public HashSet<string> notApplicableOrUnmeasuredFields;
            public Dictionary<string, string> tokValSymToMeasSym;
            public Dictionary<string, string> wFinishSnap;
            public Dictionary<string, string> inputChannelSyms;
            public Dictionary<string, string> sampleValidByInSym;
            public Dictionary<string, string> sampleValidVarByInSym;
            public List<Tuple<string, string>> sampleValidDeferredInit;
            public Dictionary<string, string> prevSampleValidByInSym;
            public Dictionary<string, string> prevRawValByInSym;
            public List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates;
            public FSharpList<SymRefEntry> allEntries;
            public FSharpRef<bool> snap16Emitted;
            public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
            public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
            public FSharpRef<bool> useCmdTokenView;
            public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
            public Dictionary<Tuple<string, string>, string> effTokByWorkField;
            public FSharpRef<int> totalMathTrapCount;
            public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
            public List<VendorBoolTree> b1ImmediateFaultTerms;
            public Dictionary<string, string> edgeMemMap;
            public IrWork Work;
            /// <summary>
            /// The called work. Only its SourceName is read, as the first part of the combined
            /// name.
            /// </summary>
            public IrWork CalleeWork;
            public ParsedIoSummary parsedC;
            public string cScope;
            /// <summary>
            /// Passed to BuildEnableTrees where ProgramBuildClosure passes its SourceId.
            /// </summary>
            public string cStem;

            /// <summary>
            /// Only stores its arguments. Each reference is shared with the caller, just as in
            /// ProgramBuildClosure.
            /// </summary>
            internal CallSensorFactory(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr controlIr, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> nextAutoInBoolIdx, FSharpRef<int> nextAutoInWordIdx, FSharpRef<int> nextAutoOutBoolIdx, FSharpRef<int> nextAutoOutWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> inputChannelSyms, Dictionary<string, string> sampleValidByInSym, Dictionary<string, string> sampleValidVarByInSym, List<Tuple<string, string>> sampleValidDeferredInit, Dictionary<string, string> prevSampleValidByInSym, Dictionary<string, string> prevRawValByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, IrWork work, IrWork calleeWork, ParsedIoSummary parsedC, string cScope, string cStem)
            {
                this.policy = policy;
                this.enforceVendorNumericProfile = enforceVendorNumericProfile;
                this.ControlIr = controlIr;
                this.isXgiReadable = isXgiReadable;
                this.ioPlan = ioPlan;
                this.usedNames = usedNames;
                this.globals = globals;
                this.externalsUsed = externalsUsed;
                this.mainStmts = mainStmts;
                this.nextHmiBoolIdx = nextHmiBoolIdx;
                this.nextHmiWordIdx = nextHmiWordIdx;
                this.nextAutoInBoolIdx = nextAutoInBoolIdx;
                this.nextAutoInWordIdx = nextAutoInWordIdx;
                this.nextAutoOutBoolIdx = nextAutoOutBoolIdx;
                this.nextAutoOutWordIdx = nextAutoOutWordIdx;
                this.scratchIdx = scratchIdx;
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
                this.snap16Emitted = snap16Emitted;
                this.obsArrCache = obsArrCache;
                this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
                this.useCmdTokenView = useCmdTokenView;
                this.cmdEffTokByWorkField = cmdEffTokByWorkField;
                this.effTokByWorkField = effTokByWorkField;
                this.totalMathTrapCount = totalMathTrapCount;
                this.activeTrapBucketOpt = activeTrapBucketOpt;
                this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
                this.edgeMemMap = edgeMemMap;
                this.Work = work;
                this.CalleeWork = calleeWork;
                this.parsedC = parsedC;
                this.cScope = cScope;
                this.cStem = cStem;
            }

            /// <summary>
            /// Runs BuildEnableTrees with the shared state, this call's scope and stem, a combined
            /// work name and the callee summary's inputs. Repeat calls repeat any changes to the
            /// shared state.
            /// </summary>
            public override Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>> Invoke(Unit unitVar0)
            {
                // The combined name is the callee's SourceName, an underscore, then this work's
                // SourceName. For example, "Feed" called from "Main" gives "Feed_Main".
                // string.Concat treats null as empty, so a null callee name gives "_Main".
                return BuildEnableTrees(policy, enforceVendorNumericProfile, ControlIr, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, inputChannelSyms, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, cScope, cStem, string.Concat(CalleeWork.SourceName, "_", Work.SourceName), parsedC.Inputs);
            }
        }

        /// <summary>
        /// Same behaviour as BoolTreeAndOp, with vbAnd applied to both arguments in order. It is a
        /// separate singleton for its own call sites.
        /// </summary>
        [Serializable]
        internal sealed class AndFold : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal AndFold()
            {
            }

            /// <summary>
            /// The first argument is the accumulated tree in a fold, and the second is the next
            /// element.
            /// </summary>
            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return vbAnd(a, b);
            }

            internal static readonly AndFold Instance = new AndFold();
        }

        /// <summary>
        /// Same behaviour as BoolTreeOrOp: OrTrees applied to both arguments in order.
        /// </summary>
        [Serializable]
        internal sealed class BoolTreeOrPairOp : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolTreeOrPairOp()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return OrTrees(a, b);
            }

            internal static readonly BoolTreeOrPairOp Instance = new BoolTreeOrPairOp();
        }

        /// <summary>
        /// Same mapping as PositiveAtomFactory: each string becomes an atom with its flag set to
        /// true.
        /// </summary>
        [Serializable]
        internal sealed class PositiveAtomFactoryAlt : FSharpFunc<string, VendorBoolTree>
        {
            internal PositiveAtomFactoryAlt()
            {
            }

            public override VendorBoolTree Invoke(string s)
            {
                return VendorBoolTree.NewVBAtom(true, s);
            }

            /// <summary>
            /// Stateless, so this single instance is reused everywhere.
            /// </summary>
            internal static readonly PositiveAtomFactoryAlt Instance = new PositiveAtomFactoryAlt();
        }
    }
}
