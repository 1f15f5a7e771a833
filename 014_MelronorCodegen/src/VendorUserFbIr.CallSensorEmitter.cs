/*
 * Generates the per-scan logic that qualifies one call's sensor condition for a work item. It
 * declares latch and timer globals, emits statements, and returns a VendorBoolTree for the caller
 * to combine further. CallSensorEmitter is a function object whose constructor captures shared
 * generator state: name sets, global and statement lists, counter reference cells and lookup
 * tables. Its Invoke handles one call site: in the limit path it builds an edge-and-seen latch
 * with a clear window and an optional counter filter, and otherwise it either passes the gated
 * condition through or adds a consecutive-scan debounce. Statements that read previous-scan
 * latches are emitted before the statements that overwrite them, so the call order in Invoke must
 * be kept. AndCombiner7 and CallSiteOrderKeySelector are small function objects, the first
 * conjoining two trees and the second holding the state for an (int, int) call-site key.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    internal sealed partial class CallSensorEmitter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::System.String, global::System.String, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Melronor.Codegen.VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Melronor.Codegen.VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpOption<global::System.String>, global::System.Int32, global::System.Boolean>>, global::Melronor.Codegen.VendorBoolTree>
    {
        /// <summary>
        /// Stores every argument by reference and computes nothing. The collections and FSharpRef
        /// cells belong to the caller, so each declaration, emitted statement and counter advance
        /// made while Invoke runs lands directly in the caller's structures and is seen by any
        /// other holder of the same objects.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal CallSensorEmitter(
            global::Melronor.Codegen.VendorSymbolPolicy policy, 
            global::System.Boolean enforceVendorNumericProfile, 
            global::Melronor.Ir.ControlProjectIr ir, 
            global::System.Boolean isXgiReadable, 
            global::Melronor.Ir.IoBindingPlanV2 ioPlan, 
            global::System.Collections.Generic.HashSet<global::System.String> usedNames, 
            global::System.Collections.Generic.List<global::Melronor.Codegen.VendorGlobalSym> globals, 
            global::System.Collections.Generic.HashSet<global::System.String> externalsUsed, 
            global::System.Collections.Generic.List<global::Melronor.Codegen.VendorNetStmt> mainStmts, 
            global::Microsoft.FSharp.Core.FSharpRef<global::System.Int32> nextHmiBoolIdx, 
            global::Microsoft.FSharp.Core.FSharpRef<global::System.Int32> nextHmiWordIdx, 
            global::Microsoft.FSharp.Core.FSharpRef<global::System.Int32> scratchIdx, 
            global::System.String scanDtSym, 
            global::System.String hmiPbReset, 
            global::System.Collections.Generic.Dictionary<global::System.String, global::System.Tuple<global::Melronor.Ir.ScalarKind, global::System.String>> productFieldsByName, 
            global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> tokMeasByName, 
            global::System.Collections.Generic.HashSet<global::System.String> notApplicableOrUnmeasuredFields, 
            global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> tokValSymToMeasSym, 
            global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> wGoingSnap, 
            global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> wFinishSnap, 
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorUserFbIr.SymRefEntry> allEntries, 
            global::Microsoft.FSharp.Core.FSharpRef<global::System.Boolean> snap16Emitted, 
            global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.Boolean, global::System.String>, global::System.Tuple<global::System.String, global::Melronor.Ir.ScalarKind>> obsArrCache, 
            global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.String>> currentTokenWorkIdOpt, 
            global::Microsoft.FSharp.Core.FSharpRef<global::System.Boolean> useCmdTokenView, 
            global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.String, global::System.String>, global::System.String> cmdEffTokByWorkField, 
            global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.String, global::System.String>, global::System.String> effTokByWorkField, 
            global::Microsoft.FSharp.Core.FSharpRef<global::System.Int32> totalMathTrapCount, 
            global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.Collections.Generic.List<global::System.String>>> activeTrapBucketOpt, 
            global::System.Collections.Generic.List<global::Melronor.Codegen.VendorBoolTree> b1ImmediateFaultTerms, 
            global::System.Collections.Generic.Dictionary<global::System.String, global::System.String> edgeMemMap, 
            global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.String, global::System.Int32>, global::System.String> callStemBySite, 
            global::System.String tid)
        {
            this.policy = policy;
            this.enforceVendorNumericProfile = enforceVendorNumericProfile;
            this.ir = ir;
            this.isXgiReadable = isXgiReadable;
            this.ioPlan = ioPlan;
            // usedNames, globals and externalsUsed go to every DeclareGlobalSymbol and
            // ResolveBoolTreeToSymbol call in Invoke, so every symbol this emitter declares
            // accumulates in the same caller-owned collections.
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            // mainStmts is the list every emitting helper in Invoke receives, so the order of
            // those helper calls is the order of the generated scan logic; the latch writes at the
            // end of the limit path depend on that order.
            this.mainStmts = mainStmts;
            // The three index counters are FSharpRef cells rather than plain ints, so advances
            // made inside the helpers persist between calls and are shared with whoever built this
            // emitter.
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.scratchIdx = scratchIdx;
            // scanDtSym names the DINT value added to a filter counter on each accumulating scan;
            // hmiPbReset is the symbol whose atoms gate the seen latch, the clear window and the
            // qualified flag in the limit path.
            this.scanDtSym = scanDtSym;
            this.hmiPbReset = hmiPbReset;
            this.productFieldsByName = productFieldsByName;
            this.tokMeasByName = tokMeasByName;
            this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
            this.tokValSymToMeasSym = tokValSymToMeasSym;
            // wGoingSnap is indexed with tid on every Invoke, while wFinishSnap is only forwarded
            // to LowerComparison.
            this.wGoingSnap = wGoingSnap;
            this.wFinishSnap = wFinishSnap;
            this.allEntries = allEntries;
            // snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView,
            // totalMathTrapCount and activeTrapBucketOpt are only forwarded to LowerComparison;
            // Invoke neither reads nor writes them itself.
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
            // callStemBySite maps a (work id, call index) pair to the stem used in every symbol
            // name this emitter composes, so it needs an entry for each call site Invoke is given.
            this.callStemBySite = callStemBySite;
            // tid is fixed for the emitter's lifetime and selects which wGoingSnap entry forms the
            // going half of gatedG.
            this.tid = tid;
        }

        /// <summary>
        /// Unpacks one call site: the work and call spec, the q and p symbol names with their trees
        /// qR and pR, the previous gate, two thunks that build match trees, an optional control
        /// keyword, the filter minimum and the limit flag. Side effects go only to the captured
        /// collections. The returned tree ORs the sensor result with the negation of the p and q
        /// atoms.
        /// </summary>
        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::System.String, global::System.String, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Melronor.Codegen.VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Melronor.Codegen.VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpOption<global::System.String>, global::System.Int32, global::System.Boolean>> tupledArg)
        {
            global::Melronor.Ir.IrWork w = tupledArg.Item1;
            global::Melronor.Ir.IrCallSpec cs = tupledArg.Item2;
            global::System.String q = tupledArg.Item3;
            global::System.String p = tupledArg.Item4;
            global::Melronor.Codegen.VendorBoolTree qR = tupledArg.Item5;
            global::Melronor.Codegen.VendorBoolTree pR = tupledArg.Item6;
            global::Melronor.Codegen.VendorBoolTree prevGate = tupledArg.Item7;
            // Both thunks are invoked only in the limit path, each once, and their trees are
            // reused by every term that needs them.
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Melronor.Codegen.VendorBoolTree> buildMatchR = tupledArg.Rest.Item1;
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Melronor.Codegen.VendorBoolTree> buildNextMatch = tupledArg.Rest.Item2;
            // ctrlOpt is null for None; only the values nc and fall change anything, by inverting
            // prevGate in the limit path.
            global::Microsoft.FSharp.Core.FSharpOption<global::System.String> ctrlOpt = tupledArg.Rest.Item3;
            // A filteredMin of zero or less disables the counter filter in both paths. A positive
            // value becomes a DINT literal compared with the accumulated counter.
            global::System.Int32 filteredMin = tupledArg.Rest.Item4;
            global::System.Boolean isLimit = tupledArg.Rest.Item5;
            // This lookup, and the wGoingSnap lookup below, throw KeyNotFoundException on a
            // missing key. That aborts the call before any symbol is declared or statement
            // emitted.
            global::System.String callStem = this.callStemBySite[new global::System.Tuple<global::System.String, global::System.Int32>(w.Id, cs.CallIndex)];
            // gatedP needs both call conditions. gatedG needs the work's going snapshot for this
            // tid together with the p atom, and it enables every latch in the limit path.
            global::Melronor.Codegen.VendorBoolTree gatedP = global::Melronor.Codegen.VendorUserFbIr.vbAnd(pR, qR);
            global::Melronor.Codegen.VendorBoolTree gatedG = global::Melronor.Codegen.VendorUserFbIr.vbAnd(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, this.wGoingSnap[this.tid]), global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, p));
            // resBool is the sensor result of whichever path runs; the return statement wraps it
            // with the p/q term.
            global::Melronor.Codegen.VendorBoolTree resBool;
            // Limit path: a latch that records a fresh match edge while the work is going, a clear
            // window for the counter, and filterQual as the value handed back.
            if (isLimit)
                {
                    // QUAL, GP, RMP, SEEN and MS are declared work-internal and read-only with
                    // initial FALSE or 0. On the first scan every previous-value latch therefore
                    // reads false and the counter starts at zero.
                    global::System.String filterQual = global::Melronor.Codegen.VendorUserFbIr.DeclareGlobalSymbol(this.policy, this.usedNames, this.globals, this.externalsUsed, this.nextHmiBoolIdx, this.nextHmiWordIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_QUAL"), "BOOL", "FALSE", null, w.SourceName + " Call Sensor Qual", false, "RO", "WORK_INTERNAL", false);
                    // pTerm feeds both the raw-edge condition and the reset expression; matchTreeR
                    // is used only in the clear window.
                    global::Melronor.Codegen.VendorBoolTree pTerm = buildNextMatch.Invoke(null);
                    global::Melronor.Codegen.VendorBoolTree matchTreeR = buildMatchR.Invoke(null);
                    global::Melronor.Codegen.VendorBoolTree activeExpr;
                    // With ctrl nc or fall, the active sense is the inverse of prevGate; any other
                    // keyword, or none, keeps prevGate. For example, ctrl fall with prevGate true
                    // gives an activeTree that is false.
                    if (ctrlOpt != null)
                        {
                            FSharpOption<global::System.String> ctrlVOpt = ctrlOpt;
                            if (global::System.String.Equals(ctrlVOpt.Value, "nc") || global::System.String.Equals(ctrlVOpt.Value, "fall"))
                                activeExpr = global::Melronor.Codegen.VendorUserFbIr.vbNot(prevGate);
                            else
                                activeExpr = prevGate;
                        }
                    else
                        activeExpr = prevGate;
                    global::Melronor.Codegen.VendorBoolTree activeTree = activeExpr;
                    // hmiResetTree pairs gatedG with the false-flagged hmiPbReset atom. It appears
                    // in rawEdgeNext, in the set term of nextSeen, and, next to the false-flagged
                    // prevExec atom, in reset.
                    global::Melronor.Codegen.VendorBoolTree hmiResetTree = global::Melronor.Codegen.VendorUserFbIr.vbAnd(gatedG, global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, this.hmiPbReset));
                    // prevExec, prevMatch and latchSeen hold this scan's gatedG, activeTree and
                    // nextSeen for the next scan. They are written only at the end of this branch.
                    global::System.String prevExec = global::Melronor.Codegen.VendorUserFbIr.DeclareGlobalSymbol(this.policy, this.usedNames, this.globals, this.externalsUsed, this.nextHmiBoolIdx, this.nextHmiWordIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_GP"), "BOOL", "FALSE", null, w.SourceName + " Call Latch PrevExec", false, "RO", "WORK_INTERNAL", false);
                    global::System.String prevMatch = global::Melronor.Codegen.VendorUserFbIr.DeclareGlobalSymbol(this.policy, this.usedNames, this.globals, this.externalsUsed, this.nextHmiBoolIdx, this.nextHmiWordIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_RMP"), "BOOL", "FALSE", null, w.SourceName + " Call Latch PrevMatch", false, "RO", "WORK_INTERNAL", false);
                    global::System.String latchSeen = global::Melronor.Codegen.VendorUserFbIr.DeclareGlobalSymbol(this.policy, this.usedNames, this.globals, this.externalsUsed, this.nextHmiBoolIdx, this.nextHmiWordIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_SEEN"), "BOOL", "FALSE", null, w.SourceName + " Call Latch Seen", false, "RO", "WORK_INTERNAL", false);
                    // bufVar is the DINT counter for the filter. It is cleared by the clear window
                    // and advanced by the scan delta only when filteredMin is positive.
                    global::System.String bufVar = global::Melronor.Codegen.VendorUserFbIr.DeclareGlobalSymbol(this.policy, this.usedNames, this.globals, this.externalsUsed, this.nextHmiBoolIdx, this.nextHmiWordIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_MS"), "DINT", "0", null, w.SourceName + " Call Sensor Filter ms", false, "RO", "WORK_INTERNAL", false);
                    // prevExec is read here before it is overwritten with gatedG at the end of
                    // this branch, so it still carries the previous scan's going state. rawEdge
                    // thus needs the work going both now and on the last scan.
                    global::System.String rawEdge = global::Melronor.Codegen.VendorUserFbIr.ResolveBoolTreeToSymbol(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_HC"), "Call Latch HistCont", global::Melronor.Codegen.VendorUserFbIr.vbAnd(gatedG, global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, prevExec)));
                    // Joins the listed terms with a left fold seeded with VBTrue, so the list
                    // order is the order of combination. Placing the false-flagged prevMatch atom
                    // beside activeTree compares last scan's active sense with this scan's, which
                    // turns the level into an edge.
                    global::System.String rawEdgeNext = global::Melronor.Codegen.VendorUserFbIr.ResolveBoolTreeToSymbol(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_RE"), "Call Latch RawEdge", Microsoft.FSharp.Collections.ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.AndPairJoinTwo.Instance, global::Melronor.Codegen.VendorBoolTree.VBTrue, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, rawEdge), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(pTerm, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(pR, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, prevExec), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(hmiResetTree, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, prevMatch), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(activeTree, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty)))))))));
                    // Self-holding latch: it stays set through last scan's latchSeen, or is set by
                    // rawEdgeNext under hmiResetTree. It holds only while gatedG and the
                    // false-flagged hmiPbReset atom hold, so losing gatedG drops it on that scan.
                    global::System.String nextSeen = global::Melronor.Codegen.VendorUserFbIr.ResolveBoolTreeToSymbol(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_NS"), "Call Latch NextSeen", Microsoft.FSharp.Collections.ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.AndPairJoinThree.Instance, global::Melronor.Codegen.VendorBoolTree.VBTrue, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(gatedG, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, this.hmiPbReset), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorUserFbIr.OrTrees(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, latchSeen), global::Melronor.Codegen.VendorUserFbIr.vbAnd(hmiResetTree, global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, rawEdgeNext))), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty)))));
                    // reset combines two cases: the next match tree failing while pR holds, or the
                    // false-flagged prevExec atom together with hmiResetTree.
                    global::Melronor.Codegen.VendorBoolTree reset = global::Melronor.Codegen.VendorUserFbIr.OrTrees(global::Melronor.Codegen.VendorUserFbIr.vbAnd(global::Melronor.Codegen.VendorUserFbIr.vbNot(pTerm), pR), global::Melronor.Codegen.VendorUserFbIr.vbAnd(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, prevExec), hmiResetTree));
                    // Clear window, folded from VBFalse, so any single term zeroes the counter.
                    // The terms are the false-flagged rawEdge and nextSeen atoms, pR failing, the
                    // hmiPbReset atom, reset, a current match, and the scan where nextSeen is set
                    // while the previous latchSeen is false-flagged.
                    global::System.String clrVar = global::Melronor.Codegen.VendorUserFbIr.ResolveBoolTreeToSymbol(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_RW"), "Call Latch ResetWin", Microsoft.FSharp.Collections.ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.OrPairJoinTwo.Instance, global::Melronor.Codegen.VendorBoolTree.VBFalse, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, rawEdge), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, nextSeen), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorUserFbIr.vbNot(pR), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, hmiPbReset), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(reset, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(matchTreeR, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorUserFbIr.vbAnd(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, latchSeen), global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, nextSeen)), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty)))))))));
                    // A clear that resolves to FALSE emits no statement. TRUE emits an
                    // unconditional move through an empty condition list, and any other symbol
                    // becomes the single positive guard of moving 0 into bufVar.
                    if (!global::System.String.Equals(clrVar, "FALSE"))
                        {
                            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>> condV;
                            if (global::System.String.Equals(clrVar, "TRUE"))
                                condV = FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Empty;
                            else
                                condV = FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Cons(new global::System.Tuple<global::System.Boolean, global::System.String>(true, clrVar), FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Empty);
                            // The clear is emitted before the run and qualify statements, so on a
                            // clearing scan those statements see a counter of 0.
                            global::Melronor.Codegen.VendorUserFbIr.EmitGuardedMove(this.externalsUsed, this.mainStmts, condV, "DINT", "0", bufVar);
                        }
                    // With a positive minimum the counter runs while it is below the limit and not
                    // cleared, adding the scan delta each time. Example: filteredMin 250 and a
                    // delta of 15 give 240 after 16 adds; the 17th add brings the counter to 255.
                    // From then on the < test stops the run and the >= test lets filterQual turn
                    // true.
                    if (filteredMin > 0)
                        {
                            // Invariant culture keeps the literal free of locale group separators,
                            // so 1500 becomes the text 1500 on any machine.
                            global::System.String minLimitC = filteredMin.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
                            // LowerComparison gets null as its first operand context and the
                            // counter symbol and literal as operands. It is called separately for
                            // the < and >= tests, each time with the full shared state.
                            global::System.String matched = global::Melronor.Codegen.VendorUserFbIr.ResolveBoolTreeToSymbol(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_RUN"), "Call Sensor Filter Run", Microsoft.FSharp.Collections.ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.AndPairJoinFour.Instance, global::Melronor.Codegen.VendorBoolTree.VBTrue, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, clrVar), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorUserFbIr.LowerComparison(this.policy, this.enforceVendorNumericProfile, this.ir, this.isXgiReadable, this.ioPlan, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.productFieldsByName, this.tokMeasByName, this.notApplicableOrUnmeasuredFields, this.tokValSymToMeasSym, this.wFinishSnap, this.allEntries, this.obsArrCache, this.cmdEffTokByWorkField, this.effTokByWorkField, this.b1ImmediateFaultTerms, this.edgeMemMap, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, this.snap16Emitted, this.currentTokenWorkIdOpt, this.useCmdTokenView, this.totalMathTrapCount, this.activeTrapBucketOpt, null, "<", "DINT", bufVar, minLimitC), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty))));
                            // Same constant handling as the clear: FALSE drops the add, TRUE adds
                            // unconditionally, and any other symbol guards bufVar := bufVar +
                            // scanDtSym.
                            if (!global::System.String.Equals(matched, "FALSE"))
                                {
                                    global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>> condM;
                                    if (global::System.String.Equals(matched, "TRUE"))
                                        condM = FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Empty;
                                    else
                                        condM = FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Cons(new global::System.Tuple<global::System.Boolean, global::System.String>(true, matched), FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Empty);
                                    // The add is emitted before filterQual is computed, so the >=
                                    // comparison sees the counter value accumulated on this scan.
                                    global::Melronor.Codegen.VendorUserFbIr.EmitGuardedOp2(this.externalsUsed, this.mainStmts, condM, global::Melronor.Codegen.VendorSysOp2.VAdd, "DINT", bufVar, this.scanDtSym, "DINT", bufVar);
                                }
                            // filterQual needs the work going with p, the false-flagged hmiPbReset
                            // and clrVar atoms, the seen latch, pR, and the counter at or above
                            // the minimum, all folded from VBTrue.
                            global::Melronor.Codegen.VendorUserFbIr.EmitBoolTreeToTarget(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, Microsoft.FSharp.Collections.ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.AndPairJoinFive.Instance, global::Melronor.Codegen.VendorBoolTree.VBTrue, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(gatedG, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, this.hmiPbReset), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, nextSeen), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(pR, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, clrVar), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorUserFbIr.LowerComparison(this.policy, this.enforceVendorNumericProfile, this.ir, this.isXgiReadable, this.ioPlan, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.productFieldsByName, this.tokMeasByName, this.notApplicableOrUnmeasuredFields, this.tokValSymToMeasSym, this.wFinishSnap, this.allEntries, this.obsArrCache, this.cmdEffTokByWorkField, this.effTokByWorkField, this.b1ImmediateFaultTerms, this.edgeMemMap, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, this.snap16Emitted, this.currentTokenWorkIdOpt, this.useCmdTokenView, this.totalMathTrapCount, this.activeTrapBucketOpt, null, ">=", "DINT", bufVar, minLimitC), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty))))))), filterQual);
                        }
                    else
                        {
                            // Without a filter, filterQual is the same conjunction minus the
                            // counter comparison; bufVar is still declared and may be cleared, but
                            // it is never advanced.
                            global::Melronor.Codegen.VendorUserFbIr.EmitBoolTreeToTarget(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, Microsoft.FSharp.Collections.ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.AndPairJoinSix.Instance, global::Melronor.Codegen.VendorBoolTree.VBTrue, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(gatedG, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, this.hmiPbReset), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, nextSeen), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(pR, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, clrVar), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty)))))), filterQual);
                        }
                    // The three previous-value latches are written last, after every statement
                    // that reads them. Moved earlier, rawEdge, rawEdgeNext and nextSeen would
                    // compare a value with itself within one scan instead of with the last scan.
                    global::Melronor.Codegen.VendorUserFbIr.EmitBoolTreeToTarget(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, nextSeen), latchSeen);
                    global::Melronor.Codegen.VendorUserFbIr.EmitBoolTreeToTarget(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, gatedG, prevExec);
                    global::Melronor.Codegen.VendorUserFbIr.EmitBoolTreeToTarget(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, activeTree, prevMatch);
                    // The caller gets the qualified flag as a single atom rather than the tree
                    // that drives it.
                    resBool = global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, filterQual);
                }
            else
                {
                    // Without a limit and without a filter, nothing is declared or emitted and
                    // gatedP passes straight through as the result.
                    if (filteredMin <= 0)
                        {
                            resBool = gatedP;
                        }
                    else
                        {
                            // Debounce path: QUAL, MS and PG use the same name pattern as the
                            // limit path. PG records whether gatedG and gatedP both held on the
                            // previous scan.
                            global::System.String confVar = global::Melronor.Codegen.VendorUserFbIr.DeclareGlobalSymbol(this.policy, this.usedNames, this.globals, this.externalsUsed, this.nextHmiBoolIdx, this.nextHmiWordIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_QUAL"), "BOOL", "FALSE", null, w.SourceName + " Call Sensor Qual", false, "RO", "WORK_INTERNAL", false);
                            global::System.String hcVar = global::Melronor.Codegen.VendorUserFbIr.DeclareGlobalSymbol(this.policy, this.usedNames, this.globals, this.externalsUsed, this.nextHmiBoolIdx, this.nextHmiWordIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_MS"), "DINT", "0", null, w.SourceName + " Call Sensor Filter ms", false, "RO", "WORK_INTERNAL", false);
                            global::System.String pgVar = global::Melronor.Codegen.VendorUserFbIr.DeclareGlobalSymbol(this.policy, this.usedNames, this.globals, this.externalsUsed, this.nextHmiBoolIdx, this.nextHmiWordIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_PG"), "BOOL", "FALSE", null, w.SourceName + " Call Sensor Prev Gate", false, "RO", "WORK_INTERNAL", false);
                            // The counter clears when gatedG, gatedP or last scan's PG is false.
                            // Because PG is written later in this branch, the first scan on which
                            // both gates turn true still clears, so counting starts on the
                            // following scan and the condition must hold on consecutive scans.
                            global::System.String clrVar = global::Melronor.Codegen.VendorUserFbIr.ResolveBoolTreeToSymbol(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_CLR"), "Call Sensor Filter Clr", global::Melronor.Codegen.VendorUserFbIr.OrTrees(global::Melronor.Codegen.VendorUserFbIr.vbNot(gatedG), global::Melronor.Codegen.VendorUserFbIr.OrTrees(global::Melronor.Codegen.VendorUserFbIr.vbNot(gatedP), global::Melronor.Codegen.VendorUserFbIr.vbNot(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, pgVar)))));
                            if (!global::System.String.Equals(clrVar, "FALSE"))
                                {
                                    global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>> cond;
                                    if (global::System.String.Equals(clrVar, "TRUE"))
                                        cond = FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Empty;
                                    else
                                        cond = FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Cons(new global::System.Tuple<global::System.Boolean, global::System.String>(true, clrVar), FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Empty);
                                    // Emitted ahead of the run statement, so a clearing scan adds
                                    // nothing on top of the reset value.
                                    global::Melronor.Codegen.VendorUserFbIr.EmitGuardedMove(this.externalsUsed, this.mainStmts, cond, "DINT", "0", hcVar);
                                }
                            // The counter runs only while both gates and PG hold and it is still
                            // below the minimum; the minimum is rendered with invariant culture as
                            // in the limit path.
                            global::System.String runVar = global::Melronor.Codegen.VendorUserFbIr.ResolveBoolTreeToSymbol(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, global::Melronor.Codegen.VendorUserFbIr.ComposeBoundedName("CALL_", callStem + "_SNS_RUN"), "Call Sensor Filter Run", Microsoft.FSharp.Collections.ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.AndPairJoinSeven.Instance, global::Melronor.Codegen.VendorBoolTree.VBTrue, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(gatedG, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(gatedP, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, pgVar), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorUserFbIr.LowerComparison(this.policy, this.enforceVendorNumericProfile, this.ir, this.isXgiReadable, this.ioPlan, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.productFieldsByName, this.tokMeasByName, this.notApplicableOrUnmeasuredFields, this.tokValSymToMeasSym, this.wFinishSnap, this.allEntries, this.obsArrCache, this.cmdEffTokByWorkField, this.effTokByWorkField, this.b1ImmediateFaultTerms, this.edgeMemMap, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, this.snap16Emitted, this.currentTokenWorkIdOpt, this.useCmdTokenView, this.totalMathTrapCount, this.activeTrapBucketOpt, null, "<", "DINT", hcVar, filteredMin.ToString(global::System.Globalization.CultureInfo.InvariantCulture)), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty))))));
                            // FALSE drops the add, TRUE makes it unconditional, and any other
                            // symbol guards hcVar := hcVar + scanDtSym.
                            if (!global::System.String.Equals(runVar, "FALSE"))
                                {
                                    global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>> cond2;
                                    if (global::System.String.Equals(runVar, "TRUE"))
                                        cond2 = FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Empty;
                                    else
                                        cond2 = FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Cons(new global::System.Tuple<global::System.Boolean, global::System.String>(true, runVar), FSharpList<global::System.Tuple<global::System.Boolean, global::System.String>>.Empty);
                                    global::Melronor.Codegen.VendorUserFbIr.EmitGuardedOp2(this.externalsUsed, this.mainStmts, cond2, global::Melronor.Codegen.VendorSysOp2.VAdd, "DINT", hcVar, this.scanDtSym, "DINT", hcVar);
                                }
                            // PG is updated only after clrVar and runVar have been resolved from
                            // its old value, which gives the one-scan history the clear depends
                            // on.
                            global::Melronor.Codegen.VendorUserFbIr.EmitBoolTreeToTarget(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, global::Melronor.Codegen.VendorUserFbIr.vbAnd(gatedG, gatedP), pgVar);
                            // Confirmation checks the gates and the counter but not PG. Example
                            // with minimum 100 and delta 10: the rising scan clears, ten adds on
                            // the following scans bring the counter to 100, and confVar turns true
                            // on the tenth of those scans.
                            global::Melronor.Codegen.VendorBoolTree condExpr = Microsoft.FSharp.Collections.ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.AndPairJoinEight.Instance, global::Melronor.Codegen.VendorBoolTree.VBTrue, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(gatedG, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(gatedP, FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorUserFbIr.LowerComparison(this.policy, this.enforceVendorNumericProfile, this.ir, this.isXgiReadable, this.ioPlan, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.productFieldsByName, this.tokMeasByName, this.notApplicableOrUnmeasuredFields, this.tokValSymToMeasSym, this.wFinishSnap, this.allEntries, this.obsArrCache, this.cmdEffTokByWorkField, this.effTokByWorkField, this.b1ImmediateFaultTerms, this.edgeMemMap, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, this.snap16Emitted, this.currentTokenWorkIdOpt, this.useCmdTokenView, this.totalMathTrapCount, this.activeTrapBucketOpt, null, ">=", "DINT", hcVar, filteredMin.ToString(global::System.Globalization.CultureInfo.InvariantCulture)), FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty))));
                            global::Melronor.Codegen.VendorUserFbIr.EmitBoolTreeToTarget(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, condExpr, confVar);
                            // As in the limit path, the result is an atom of the confirmed flag
                            // rather than its tree.
                            resBool = global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, confVar);
                        }
                }
            // The sensor result matters only while p or q is set. With both atoms false, the
            // negated OR is true and so is the returned tree, whatever resBool holds.
            return global::Melronor.Codegen.VendorUserFbIr.OrTrees(global::Melronor.Codegen.VendorUserFbIr.vbNot(global::Melronor.Codegen.VendorUserFbIr.OrTrees(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, p), global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, q))), resBool);
        }
    }

    /// <summary>
    /// Two-argument function object that conjoins two trees through vbAnd and captures no state, so
    /// it suits a list fold seeded with VBTrue.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AndCombiner7 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>
    {
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal AndCombiner7()
        {
        }

        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::Melronor.Codegen.VendorBoolTree a, global::Melronor.Codegen.VendorBoolTree b)
        {
            return global::Melronor.Codegen.VendorUserFbIr.vbAnd(a, b);
        }

        /// <summary>
        /// A single shared instance is enough because the combiner holds no fields.
        /// </summary>
        internal static readonly global::Melronor.Codegen.VendorUserFbIr.AndCombiner7 Instance = new global::Melronor.Codegen.VendorUserFbIr.AndCombiner7();
    }

    [global::System.Serializable]
    internal sealed partial class CallSiteOrderKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, global::System.String, global::System.String, global::System.String, global::System.Tuple<global::System.String, global::System.String, global::System.String>>, global::System.Tuple<global::System.Int32, global::System.Int32>>
    {
        /// <summary>
        /// Function object from a call-site tuple to an (int, int) key. Its only captured state is
        /// these three public fields: a flag, a dictionary keyed by (string, int), and an immutable
        /// string-to-int map.
        /// </summary>
        public global::System.Boolean isV2FractalCallKernel;
        public global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.String, global::System.Int32>, global::System.Int32> v2ScheduledSiteOrder;
        public global::Microsoft.FSharp.Collections.FSharpMap<global::System.String, global::System.Int32> orderIndex;

        /// <summary>
        /// The constructor only stores its arguments. The dictionary is the caller's mutable
        /// instance shared by reference, while the FSharpMap cannot change after construction.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal CallSiteOrderKeySelector(
            global::System.Boolean isV2FractalCallKernel, 
            global::System.Collections.Generic.Dictionary<global::System.Tuple<global::System.String, global::System.Int32>, global::System.Int32> v2ScheduledSiteOrder, 
            global::Microsoft.FSharp.Collections.FSharpMap<global::System.String, global::System.Int32> orderIndex)
        {
            this.isV2FractalCallKernel = isV2FractalCallKernel;
            this.v2ScheduledSiteOrder = v2ScheduledSiteOrder;
            this.orderIndex = orderIndex;
        }
    }
}
