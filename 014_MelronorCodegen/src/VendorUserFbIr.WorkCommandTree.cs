/*
 * Compiles a work's command conditions into boolean trees and records them in shared per-work
 * tables, and wraps a deferred call that builds enable trees from parsed inputs.
 * WorkCommandTreeBuilder and ParsedInputsEvaluator are closures: their constructors capture
 * generator state, and nothing is compiled until Invoke runs. The dictionaries, lists and
 * FSharpRef cells are reference types, so every closure given the same objects reads and advances
 * the same counters, caches and output tables. The order in which closures are invoked therefore
 * decides which index values each compilation consumes. OrTreeCombiner2 and AtomTreeFactory are
 * stateless singleton functions for folding and mapping VendorBoolTree values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    /// <summary>
    /// A Unit-to-Unit closure for one IrWork. When invoked, it compiles the work's when, while and
    /// skip-when expressions. It writes the results under Work.Id into the command-tree and trap
    /// dictionaries it was constructed with.
    /// </summary>
    [Serializable]
    internal sealed class WorkCommandTreeBuilder : FSharpFunc<Unit, Unit>
    {
        public VendorSymbolPolicy policy;

        public bool enforceVendorNumericProfile;

        public ControlProjectIr ProjectIr;

        public bool isXgiReadable;

        public IoBindingPlanV2 ioPlan;

        public HashSet<string> usedNames;

        public List<VendorGlobalSym> globals;

        public HashSet<string> externalsUsed;

        public List<VendorNetStmt> mainStmts;

        /// <summary>
        /// A ref cell rather than an int, so increments made inside the compile calls stay visible
        /// to the caller and to later closures sharing the same cell; the same applies to the other
        /// FSharpRef counters and flags below.
        /// </summary>
        public FSharpRef<int> nextHmiBoolIdx;

        public FSharpRef<int> nextHmiWordIdx;

        public FSharpRef<int> scratchIdx;

        public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

        public Dictionary<string, string> tokMeasByName;

        public HashSet<string> notApplicableOrUnmeasuredFields;

        public Dictionary<string, string> tokValSymToMeasSym;

        /// <summary>
        /// Not passed to CompileAliasBoolExpression here. It is only forwarded to
        /// CommandClauseBuilder when interlock terms are built.
        /// </summary>
        public FSharpSet<string> staticTokenFlowWorkIds;

        public Dictionary<string, string> wFinishSnap;

        public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;

        public FSharpList<SymRefEntry> allEntries;

        public FSharpRef<bool> snap16Emitted;

        public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;

        public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

        public FSharpRef<bool> useCmdTokenView;

        public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;

        public Dictionary<Tuple<string, string>, string> effTokByWorkField;

        public Dictionary<Tuple<string, string>, string> effMeasByWorkField;

        public FSharpRef<int> totalMathTrapCount;

        public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;

        public List<VendorBoolTree> b1ImmediateFaultTerms;

        public Dictionary<string, string> edgeMemMap;

        /// <summary>
        /// Passed unchanged into every expression compilation and into CommandClauseBuilder.
        /// </summary>
        public FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom;

        /// <summary>
        /// Output table filled by Invoke with the compiled when tree. Each invocation overwrites
        /// the entry for Work.Id.
        /// </summary>
        public Dictionary<string, VendorBoolTree> cmdWhenTreeByWork;

        /// <summary>
        /// Output table for the while tree, combined with any interlock terms that apply to the
        /// work.
        /// </summary>
        public Dictionary<string, VendorBoolTree> cmdWhileTreeByWork;

        /// <summary>
        /// Output table for the skip-when tree, which defaults to VBFalse rather than VBTrue.
        /// </summary>
        public Dictionary<string, VendorBoolTree> cmdSkipTreeByWork;

        /// <summary>
        /// Receives the when-expression trap list only when that list is non-empty, so a work with
        /// no traps has no key here.
        /// </summary>
        public Dictionary<string, FSharpList<string>> workCmdWhenTraps;

        /// <summary>
        /// Each entry pairs a guard tree with the traps raised under it. The work's own while traps
        /// are stored with a VBTrue guard.
        /// </summary>
        public Dictionary<string, FSharpList<Tuple<VendorBoolTree, FSharpList<string>>>>
            workCmdWhileClauseTraps;

        public Dictionary<string, FSharpList<string>> workCmdSkipTraps;

        /// <summary>
        /// The work whose WhenExpr, WhileExpr and SkipWhenExpr are compiled; its Id keys every
        /// output table written by Invoke.
        /// </summary>
        public IrWork Work;

        public string scope;

        /// <summary>
        /// Stores each argument in the matching field; the parameter ir becomes ProjectIr and w
        /// becomes Work.
        /// </summary>
        [DebuggerNonUserCode]
        internal WorkCommandTreeBuilder(
            VendorSymbolPolicy policy,
            bool enforceVendorNumericProfile,
            ControlProjectIr ir,
            bool isXgiReadable,
            IoBindingPlanV2 ioPlan,
            HashSet<string> usedNames,
            List<VendorGlobalSym> globals,
            HashSet<string> externalsUsed,
            List<VendorNetStmt> mainStmts,
            FSharpRef<int> nextHmiBoolIdx,
            FSharpRef<int> nextHmiWordIdx,
            FSharpRef<int> scratchIdx,
            Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName,
            Dictionary<string, string> tokMeasByName,
            HashSet<string> notApplicableOrUnmeasuredFields,
            Dictionary<string, string> tokValSymToMeasSym,
            FSharpSet<string> staticTokenFlowWorkIds,
            Dictionary<string, string> wFinishSnap,
            Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym,
            FSharpList<SymRefEntry> allEntries,
            FSharpRef<bool> snap16Emitted,
            Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache,
            FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt,
            FSharpRef<bool> useCmdTokenView,
            Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField,
            Dictionary<Tuple<string, string>, string> effTokByWorkField,
            Dictionary<Tuple<string, string>, string> effMeasByWorkField,
            FSharpRef<int> totalMathTrapCount,
            FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt,
            List<VendorBoolTree> b1ImmediateFaultTerms,
            Dictionary<string, string> edgeMemMap,
            FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom,
            Dictionary<string, VendorBoolTree> cmdWhenTreeByWork,
            Dictionary<string, VendorBoolTree> cmdWhileTreeByWork,
            Dictionary<string, VendorBoolTree> cmdSkipTreeByWork,
            Dictionary<string, FSharpList<string>> workCmdWhenTraps,
            Dictionary<string, FSharpList<Tuple<VendorBoolTree, FSharpList<string>>>>
                workCmdWhileClauseTraps,
            Dictionary<string, FSharpList<string>> workCmdSkipTraps,
            IrWork w,
            string scope)
        {
            this.policy = policy;
            this.enforceVendorNumericProfile = enforceVendorNumericProfile;
            this.ProjectIr = ir;
            this.isXgiReadable = isXgiReadable;
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.mainStmts = mainStmts;
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.scratchIdx = scratchIdx;
            this.productFieldsByName = productFieldsByName;
            this.tokMeasByName = tokMeasByName;
            this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
            this.tokValSymToMeasSym = tokValSymToMeasSym;
            this.staticTokenFlowWorkIds = staticTokenFlowWorkIds;
            this.wFinishSnap = wFinishSnap;
            this.obsValidTreeBySnapSym = obsValidTreeBySnapSym;
            this.allEntries = allEntries;
            this.snap16Emitted = snap16Emitted;
            this.obsArrCache = obsArrCache;
            this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
            this.useCmdTokenView = useCmdTokenView;
            this.cmdEffTokByWorkField = cmdEffTokByWorkField;
            this.effTokByWorkField = effTokByWorkField;
            this.effMeasByWorkField = effMeasByWorkField;
            this.totalMathTrapCount = totalMathTrapCount;
            this.activeTrapBucketOpt = activeTrapBucketOpt;
            this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
            this.edgeMemMap = edgeMemMap;
            this.resolveTokenMeasAtom = resolveTokenMeasAtom;
            this.cmdWhenTreeByWork = cmdWhenTreeByWork;
            this.cmdWhileTreeByWork = cmdWhileTreeByWork;
            this.cmdSkipTreeByWork = cmdSkipTreeByWork;
            this.workCmdWhenTraps = workCmdWhenTraps;
            this.workCmdWhileClauseTraps = workCmdWhileClauseTraps;
            this.workCmdSkipTraps = workCmdSkipTraps;
            this.Work = w;
            this.scope = scope;
        }

        /// <summary>
        /// Runs three steps in a fixed order: when, then while plus interlocks, then skip-when.
        /// Each compilation may advance the shared counters and extend mainStmts, so reordering the
        /// steps changes which indices and names each expression receives. Returns null, the .NET
        /// value of F# unit.
        /// </summary>
        public override Unit Invoke(Unit unitVar0)
        {
            // A missing when expression gives VBTrue with no traps, so the work's command
            // condition is unconditionally true as far as this tree is concerned.
            Tuple<VendorBoolTree, FSharpList<string>> item3 =
                (Work.WhenExpr != null)
                    ? VendorUserFbIr.CompileAliasBoolExpression(
                        policy,
                        enforceVendorNumericProfile,
                        ProjectIr,
                        isXgiReadable,
                        ioPlan,
                        usedNames,
                        globals,
                        externalsUsed,
                        mainStmts,
                        productFieldsByName,
                        tokMeasByName,
                        notApplicableOrUnmeasuredFields,
                        tokValSymToMeasSym,
                        wFinishSnap,
                        obsValidTreeBySnapSym,
                        allEntries,
                        obsArrCache,
                        cmdEffTokByWorkField,
                        effTokByWorkField,
                        effMeasByWorkField,
                        b1ImmediateFaultTerms,
                        edgeMemMap,
                        resolveTokenMeasAtom,
                        nextHmiBoolIdx,
                        nextHmiWordIdx,
                        scratchIdx,
                        snap16Emitted,
                        currentTokenWorkIdOpt,
                        useCmdTokenView,
                        totalMathTrapCount,
                        activeTrapBucketOpt,
                        scope,
                        Work.WhenExpr.Value)
                    : new Tuple<VendorBoolTree, FSharpList<string>>(
                        VendorBoolTree.VBTrue,
                        FSharpList<string>.Empty);
            // Item2 of the compile result is the list of trap strings and Item1 is the compiled
            // tree.
            FSharpList<string> item = item3.Item2;
            VendorBoolTree item2 = item3.Item1;
            cmdWhenTreeByWork[Work.Id] = item2;
            // TailOrNull is null only for the empty F# list, so this is a non-empty test. An empty
            // trap list leaves any existing entry for this Work.Id untouched instead of clearing
            // it.
            if (item.TailOrNull != null)
            {
                workCmdWhenTraps[Work.Id] = item;
            }
            FSharpList<string> item4;
            VendorBoolTree item5;
            // The while expression is compiled with the same shared state as the when expression,
            // after it. A missing while expression falls back to VBTrue with no traps.
            if (Work.WhileExpr != null)
            {
                Tuple<VendorBoolTree, FSharpList<string>> tuple;
                tuple = VendorUserFbIr.CompileAliasBoolExpression(
                    policy,
                    enforceVendorNumericProfile,
                    ProjectIr,
                    isXgiReadable,
                    ioPlan,
                    usedNames,
                    globals,
                    externalsUsed,
                    mainStmts,
                    productFieldsByName,
                    tokMeasByName,
                    notApplicableOrUnmeasuredFields,
                    tokValSymToMeasSym,
                    wFinishSnap,
                    obsValidTreeBySnapSym,
                    allEntries,
                    obsArrCache,
                    cmdEffTokByWorkField,
                    effTokByWorkField,
                    effMeasByWorkField,
                    b1ImmediateFaultTerms,
                    edgeMemMap,
                    resolveTokenMeasAtom,
                    nextHmiBoolIdx,
                    nextHmiWordIdx,
                    scratchIdx,
                    snap16Emitted,
                    currentTokenWorkIdOpt,
                    useCmdTokenView,
                    totalMathTrapCount,
                    activeTrapBucketOpt,
                    scope,
                    Work.WhileExpr.Value);

                Tuple<VendorBoolTree, FSharpList<string>> tuple2 = tuple;
                item4 = tuple2.Item2;
                item5 = tuple2.Item1;
            }
            else
            {
                Tuple<VendorBoolTree, FSharpList<string>> tuple2 = new Tuple<VendorBoolTree, FSharpList<string>>(
                    VendorBoolTree.VBTrue,
                    FSharpList<string>.Empty);
                item4 = tuple2.Item2;
                item5 = tuple2.Item1;
            }
            // Collects guarded trap groups for the while clause. The same list instance is handed
            // to CommandClauseBuilder below, and the count check after the interlock mapping sees
            // whatever the list holds at that point.
            List<Tuple<VendorBoolTree, FSharpList<string>>> list = new List<Tuple<VendorBoolTree, FSharpList<string>>>();
            // Only a non-empty while trap list is recorded, guarded by VBTrue because these traps
            // belong to the unguarded while expression itself.
            if (item4.TailOrNull != null)
            {
                list.Add(new Tuple<VendorBoolTree, FSharpList<string>>(VendorBoolTree.VBTrue, item4));
            }
            // Returns the interlock pairs (owning work, interlock spec) that apply to this work.
            // An empty list skips all interlock compilation.
            FSharpList<Tuple<IrWork, IrInterlockSpec>> val = IrSafetyInterlock.effectiveWorkInterlocks(ProjectIr, Work);
            // Holds a local alias of cmdWhileTreeByWork and the key. The final while tree is
            // written only after the interlock branch has chosen its value.
            Dictionary<string, VendorBoolTree> dictionary = cmdWhileTreeByWork;
            string id = Work.Id;
            VendorBoolTree item7;
            if (val.TailOrNull != null)
            {
                // Wraps the compiled while tree in a ref cell for CommandClauseBuilder.
                FSharpRef<VendorBoolTree> item8 = new FSharpRef<VendorBoolTree>(item5);
                // Maps each interlock pair to one tree through CommandClauseBuilder, in the order
                // the pairs appear. Each mapping call may consume shared counters in turn.
                FSharpList<VendorBoolTree> terms =
                    ListModule.Map<
                        Tuple<IrWork, IrInterlockSpec>,
                        VendorBoolTree>(
                        new CommandClauseBuilder(
                            policy,
                            enforceVendorNumericProfile,
                            ProjectIr,
                            isXgiReadable,
                            ioPlan,
                            usedNames,
                            globals,
                            externalsUsed,
                            mainStmts,
                            nextHmiBoolIdx,
                            nextHmiWordIdx,
                            scratchIdx,
                            productFieldsByName,
                            tokMeasByName,
                            notApplicableOrUnmeasuredFields,
                            tokValSymToMeasSym,
                            staticTokenFlowWorkIds,
                            wFinishSnap,
                            obsValidTreeBySnapSym,
                            allEntries,
                            snap16Emitted,
                            obsArrCache,
                            currentTokenWorkIdOpt,
                            useCmdTokenView,
                            cmdEffTokByWorkField,
                            effTokByWorkField,
                            effMeasByWorkField,
                            totalMathTrapCount,
                            activeTrapBucketOpt,
                            b1ImmediateFaultTerms,
                            edgeMemMap,
                            resolveTokenMeasAtom,
                            Work,
                            list,
                            item8),
                        val);
                // Folds the interlock terms with AndCombiner5, starting from VBTrue, then joins
                // the result to the while tree with vbAnd. For example, a while tree W and terms
                // [A; B] fold as AndCombiner5(AndCombiner5(VBTrue, A), B), and W is combined with
                // that result.
                item7 = VendorUserFbIr.vbAnd(item5, ListModule.Fold(AndCombiner5.Instance, VendorBoolTree.VBTrue, terms));
            }
            else
            {
                // With no interlocks, the compiled while tree is stored as is.
                item7 = item5;
            }
            dictionary[id] = item7;
            // SeqModule.ToList copies the collected pairs into an immutable F# list. Pairs added
            // to list afterwards do not reach the stored entry.
            if (list.Count > 0)
            {
                workCmdWhileClauseTraps[Work.Id] = SeqModule.ToList(list);
            }
            // The skip-when default is VBFalse, so a work without a skip-when expression is never
            // skipped by this tree. This is the opposite of the VBTrue defaults for when and
            // while.
            Tuple<VendorBoolTree, FSharpList<string>> item9 = ((Work.SkipWhenExpr != null)
                ? VendorUserFbIr.CompileAliasBoolExpression(
                    policy,
                    enforceVendorNumericProfile,
                    ProjectIr,
                    isXgiReadable,
                    ioPlan,
                    usedNames,
                    globals,
                    externalsUsed,
                    mainStmts,
                    productFieldsByName,
                    tokMeasByName,
                    notApplicableOrUnmeasuredFields,
                    tokValSymToMeasSym,
                    wFinishSnap,
                    obsValidTreeBySnapSym,
                    allEntries,
                    obsArrCache,
                    cmdEffTokByWorkField,
                    effTokByWorkField,
                    effMeasByWorkField,
                    b1ImmediateFaultTerms,
                    edgeMemMap,
                    resolveTokenMeasAtom,
                    nextHmiBoolIdx,
                    nextHmiWordIdx,
                    scratchIdx,
                    snap16Emitted,
                    currentTokenWorkIdOpt,
                    useCmdTokenView,
                    totalMathTrapCount,
                    activeTrapBucketOpt,
                    scope,
                    Work.SkipWhenExpr.Value)
                : new Tuple<VendorBoolTree, FSharpList<string>>(
                    VendorBoolTree.VBFalse,
                    FSharpList<string>.Empty));
            // Item2 holds the skip-when traps and Item1 holds the tree stored for this work.
            FSharpList<string> item10 = item9.Item2;
            VendorBoolTree item11 = item9.Item1;
            cmdSkipTreeByWork[Work.Id] = item11;
            // Skip traps follow the same rule as when traps: they are stored only when non-empty.
            // Both paths return null, the unit value.
            if (item10.TailOrNull != null)
            {
                workCmdSkipTraps[Work.Id] = item10;
                return null;
            }
            return null;
        }
    }

    /// <summary>
    /// A closure that defers one call to BuildEnableTrees. It supplies the captured generator
    /// state, SymbolId, the work's SourceName and the Inputs of parsedIo, and passes back the
    /// resulting five-part tuple unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ParsedInputsEvaluator : FSharpFunc<Unit, Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>>
    {
        public VendorSymbolPolicy policy;

        public bool enforceVendorNumericProfile;

        public ControlProjectIr ProjectIr;

        public bool isXgiReadable;

        public IoBindingPlanV2 ioPlan;

        public HashSet<string> usedNames;

        public List<VendorGlobalSym> globals;

        public HashSet<string> externalsUsed;

        public List<VendorNetStmt> mainStmts;

        public FSharpRef<int> nextHmiBoolIdx;

        public FSharpRef<int> nextHmiWordIdx;

        /// <summary>
        /// One of four extra ref-cell counters this closure carries beyond WorkCommandTreeBuilder's
        /// state. The four are forwarded to BuildEnableTrees, so any index it takes advances for
        /// every holder of the same cell.
        /// </summary>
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

        /// <summary>
        /// This and the following sample-valid and previous-value tables are shared with
        /// BuildEnableTrees. Anything it adds there is visible to other users of the same
        /// dictionaries after Invoke returns.
        /// </summary>
        public Dictionary<string, string> inputChannelSyms;

        public Dictionary<string, string> sampleValidByInSym;

        public Dictionary<string, string> sampleValidVarByInSym;

        public List<Tuple<string, string>> sampleValidDeferredInit;

        public Dictionary<string, string> prevSampleValidByInSym;

        public Dictionary<string, string> prevRawValByInSym;

        /// <summary>
        /// Collects Unit-to-Unit actions that BuildEnableTrees may append. This closure only passes
        /// the list through and never runs the actions.
        /// </summary>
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

        /// <summary>
        /// Only Work.SourceName is read from this work in Invoke.
        /// </summary>
        public IrWork Work;

        public string scope;

        /// <summary>
        /// Set from the constructor parameter sid and passed to BuildEnableTrees just before the
        /// work's SourceName.
        /// </summary>
        public string SymbolId;

        /// <summary>
        /// Only its Inputs member is used, as the last argument of BuildEnableTrees.
        /// </summary>
        public ParsedIoSummary parsedIo;

        [DebuggerNonUserCode]
        internal ParsedInputsEvaluator(
            VendorSymbolPolicy policy,
            bool enforceVendorNumericProfile,
            ControlProjectIr ir,
            bool isXgiReadable,
            IoBindingPlanV2 ioPlan,
            HashSet<string> usedNames,
            List<VendorGlobalSym> globals,
            HashSet<string> externalsUsed,
            List<VendorNetStmt> mainStmts,
            FSharpRef<int> nextHmiBoolIdx,
            FSharpRef<int> nextHmiWordIdx,
            FSharpRef<int> nextAutoInBoolIdx,
            FSharpRef<int> nextAutoInWordIdx,
            FSharpRef<int> nextAutoOutBoolIdx,
            FSharpRef<int> nextAutoOutWordIdx,
            FSharpRef<int> scratchIdx,
            Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName,
            Dictionary<string, string> tokMeasByName,
            HashSet<string> notApplicableOrUnmeasuredFields,
            Dictionary<string, string> tokValSymToMeasSym,
            Dictionary<string, string> wFinishSnap,
            Dictionary<string, string> inputChannelSyms,
            Dictionary<string, string> sampleValidByInSym,
            Dictionary<string, string> sampleValidVarByInSym,
            List<Tuple<string, string>> sampleValidDeferredInit,
            Dictionary<string, string> prevSampleValidByInSym,
            Dictionary<string, string> prevRawValByInSym,
            List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates,
            FSharpList<SymRefEntry> allEntries,
            FSharpRef<bool> snap16Emitted,
            Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache,
            FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt,
            FSharpRef<bool> useCmdTokenView,
            Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField,
            Dictionary<Tuple<string, string>, string> effTokByWorkField,
            FSharpRef<int> totalMathTrapCount,
            FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt,
            List<VendorBoolTree> b1ImmediateFaultTerms,
            Dictionary<string, string> edgeMemMap,
            IrWork w,
            string scope,
            string sid,
            ParsedIoSummary parsedIo)
        {
            this.policy = policy;
            this.enforceVendorNumericProfile = enforceVendorNumericProfile;
            this.ProjectIr = ir;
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
            this.Work = w;
            this.scope = scope;
            this.SymbolId = sid;
            this.parsedIo = parsedIo;
        }

        /// <summary>
        /// Builds nothing at construction time; all work happens here. Each invocation calls
        /// BuildEnableTrees again with no caching, so calling it twice can consume shared counters
        /// twice and add duplicate statements.
        /// </summary>
        public override Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>> Invoke(Unit unitVar0)
        {
            return VendorUserFbIr.BuildEnableTrees(
                policy,
                enforceVendorNumericProfile,
                ProjectIr,
                isXgiReadable,
                ioPlan,
                usedNames,
                globals,
                externalsUsed,
                mainStmts,
                productFieldsByName,
                tokMeasByName,
                notApplicableOrUnmeasuredFields,
                tokValSymToMeasSym,
                wFinishSnap,
                inputChannelSyms,
                sampleValidByInSym,
                sampleValidVarByInSym,
                sampleValidDeferredInit,
                prevSampleValidByInSym,
                prevRawValByInSym,
                deferredScanEndUpdates,
                allEntries,
                obsArrCache,
                cmdEffTokByWorkField,
                effTokByWorkField,
                b1ImmediateFaultTerms,
                edgeMemMap,
                nextHmiBoolIdx,
                nextHmiWordIdx,
                nextAutoInBoolIdx,
                nextAutoInWordIdx,
                nextAutoOutBoolIdx,
                nextAutoOutWordIdx,
                scratchIdx,
                snap16Emitted,
                currentTokenWorkIdOpt,
                useCmdTokenView,
                totalMathTrapCount,
                activeTrapBucketOpt,
                scope,
                SymbolId,
                Work.SourceName,
                parsedIo.Inputs);
        }
    }

    /// <summary>
    /// A two-argument closure that merges two trees with OrTrees. Deriving from
    /// OptimizedClosures.FSharpFunc lets F# list and seq functions call Invoke with both arguments
    /// at once instead of through a curried chain.
    /// </summary>
    [Serializable]
    internal sealed class OrTreeCombiner2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        /// <summary>
        /// The closure has no state, so one shared instance is reused wherever an OR reducer is
        /// needed.
        /// </summary>
        internal static readonly OrTreeCombiner2 Instance = new OrTreeCombiner2();

        [DebuggerNonUserCode]
        internal OrTreeCombiner2()
        {
        }
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            // The result depends only on OrTrees, for example when folding a list of terms [A; B]
            // into OrTrees(OrTrees(seed, A), B).
            return VendorUserFbIr.OrTrees(a, b);
        }
    }

    /// <summary>
    /// A stateless mapping from a symbol name to a single-atom tree, suitable for ListModule.Map
    /// over name lists.
    /// </summary>
    [Serializable]
    internal sealed class AtomTreeFactory : FSharpFunc<string, VendorBoolTree>
    {
        /// <summary>
        /// Reused singleton; the closure has no fields, so sharing it between callers is harmless.
        /// </summary>
        internal static readonly AtomTreeFactory Instance = new AtomTreeFactory();

        [DebuggerNonUserCode]
        internal AtomTreeFactory()
        {
        }
        public override VendorBoolTree Invoke(string s)
        {
            // Every atom is created with the first constructor argument set to true, and the input
            // string is passed as the symbol unchanged.
            return VendorBoolTree.NewVBAtom(true, s);
        }
    }

    [Serializable]
    internal sealed partial class IoSummaryMapper : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, FSharpOption<Tuple<IrWork, IrCallSpec, ParsedIoSummary, string, string>>>
    {
        /// <summary>
        /// The constructor takes no arguments, so nothing is captured through construction. Any
        /// behaviour comes from the Invoke mapping from the tuple input to an optional result.
        /// </summary>
        [DebuggerNonUserCode]
        internal IoSummaryMapper()
        {
        }
    }
}
