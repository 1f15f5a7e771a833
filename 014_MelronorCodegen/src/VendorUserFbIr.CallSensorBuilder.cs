/*
 * Builds the boolean sensor expression that confirms one call made by a work. It also returns the
 * call's gate, raw sensor, deferred checks, contact mode, sensing duration and latch flag.
 * CallSensorBuilder.Invoke picks the contact and sensing policy in a fixed order: the call spec
 * first, then the parsed IO summary, then a default. It then reuses a precompiled call-in check or
 * builds one under RunWithPlainTokenView. Fault reasons go into a shared list of immediate fault
 * terms; edge contacts declare two global bits and emit their update statements into the shared
 * main statement list. EmitContextCapture carries a similar set of shared generation state.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// A function object over a five-item tuple. Each Invoke reads and writes the collections
        /// and counter cells stored in its fields, so many invocations, and other builders holding
        /// the same objects, add to one common set of globals, statements and lookup tables.
        /// </summary>
        [Serializable]
        internal sealed class CallSensorBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Core.ParsedIoSummary, string, string>, global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpOption<string>, int, bool>>>
        {
            /// <summary>
            /// Apart from Work, every field is either a setting (policy, ir, flags) or a reference
            /// to a collection or FSharpRef cell. Because these are shared, the symbols, statements
            /// and counter advances made here are seen by every other holder of the same objects.
            /// </summary>
            public VendorSymbolPolicy policy;
            public bool enforceVendorNumericProfile;
            public global::Melronor.Ir.ControlProjectIr ir;
            public bool isXgiReadable;
            public global::Melronor.Ir.IoBindingPlanV2 ioPlan;
            public global::System.Collections.Generic.HashSet<string> usedNames;
            public global::System.Collections.Generic.List<VendorGlobalSym> globals;
            public global::System.Collections.Generic.HashSet<string> externalsUsed;
            public global::System.Collections.Generic.List<VendorNetStmt> mainStmts;
            /// <summary>
            /// The index counters are passed as the FSharpRef cells themselves to
            /// DeclareGlobalSymbol, EmitBoolTreeToTarget and the check factory. Any advance those
            /// calls make is therefore stored in the cell and carries over to the next call.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx;
            public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx;
            public global::Microsoft.FSharp.Core.FSharpRef<int> nextAutoInBoolIdx;
            public global::Microsoft.FSharp.Core.FSharpRef<int> nextAutoInWordIdx;
            public global::Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutBoolIdx;
            public global::Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutWordIdx;
            public global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx;
            public global::System.Collections.Generic.Dictionary<string, global::System.Tuple<global::Melronor.Ir.ScalarKind, string>> productFieldsByName;
            public global::System.Collections.Generic.Dictionary<string, string> tokMeasByName;
            public global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields;
            public global::System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym;
            /// <summary>
            /// Read with Work.Id on the fault and edge paths of Invoke. The indexer throws
            /// KeyNotFoundException if Work has no entry, so the map must already hold it before
            /// such a call is built.
            /// </summary>
            public global::System.Collections.Generic.Dictionary<string, string> wGoingSnap;
            public global::System.Collections.Generic.Dictionary<string, string> wFinishSnap;
            public global::System.Collections.Generic.Dictionary<string, string> inputChannelSyms;
            public global::System.Collections.Generic.Dictionary<string, string> sampleValidByInSym;
            public global::System.Collections.Generic.Dictionary<string, string> sampleValidVarByInSym;
            public global::System.Collections.Generic.List<global::System.Tuple<string, string>> sampleValidDeferredInit;
            public global::System.Collections.Generic.Dictionary<string, string> prevSampleValidByInSym;
            public global::System.Collections.Generic.Dictionary<string, string> prevRawValByInSym;
            public global::System.Collections.Generic.List<global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit>> deferredScanEndUpdates;
            public global::Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries;
            public global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted;
            public global::System.Collections.Generic.Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, global::Melronor.Ir.ScalarKind>> obsArrCache;
            /// <summary>
            /// Together with useCmdTokenView, this mutable cell is handed to RunWithPlainTokenView
            /// along with the caller's id whenever a call-in check has to be built rather than
            /// taken from the cache.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt;
            public global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView;
            public global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField;
            public global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField;
            public global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount;
            public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.Collections.Generic.List<string>>> activeTrapBucketOpt;
            /// <summary>
            /// Receives one conjunction per call whose call-in check reports at least one fault
            /// reason; calls with an empty reason list add nothing.
            /// </summary>
            public global::System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms;
            public global::System.Collections.Generic.Dictionary<string, string> edgeMemMap;
            /// <summary>
            /// Keyed by the caller work's Id and the call spec's CallIndex. Every site passed to
            /// Invoke must be present, or the lookup throws.
            /// </summary>
            public global::System.Collections.Generic.Dictionary<global::System.Tuple<string, int>, string> callStemBySite;
            /// <summary>
            /// Keyed by call id. In the tuple, Item1 is the raw sensor, Item2 the gate, Item3 and
            /// Item4 the deferred checks and Item5 the fault reasons. A hit here skips building the
            /// check entirely.
            /// </summary>
            public global::System.Collections.Generic.Dictionary<string, global::System.Tuple<VendorBoolTree, VendorBoolTree, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Collections.FSharpList<string>>> precompiledCallInChecks;
            /// <summary>
            /// Written by Invoke only for calls without a rise or fall contact. The indexer
            /// assignment replaces any earlier entry for the same call id rather than throwing.
            /// </summary>
            public global::System.Collections.Generic.Dictionary<string, VendorBoolTree> callLevelSensorTree;
            /// <summary>
            /// This is distinct from the callerWork item of the Invoke argument. Its SensingPolicy
            /// is the fallback default, and its Id selects the going snapshot used in fault and
            /// edge terms.
            /// </summary>
            public global::Melronor.Ir.IrWork Work;
            /// <summary>
            /// Stores each argument in the field of the same name. Collections and FSharpRef cells
            /// are kept by reference, which is what lets later mutations be shared.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CallSensorBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, global::Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, global::Melronor.Ir.IoBindingPlanV2 ioPlan, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<VendorGlobalSym> globals, global::System.Collections.Generic.HashSet<string> externalsUsed, global::System.Collections.Generic.List<VendorNetStmt> mainStmts, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextAutoInBoolIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextAutoInWordIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutBoolIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutWordIdx, global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, global::System.Collections.Generic.Dictionary<string, global::System.Tuple<global::Melronor.Ir.ScalarKind, string>> productFieldsByName, global::System.Collections.Generic.Dictionary<string, string> tokMeasByName, global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, global::System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::System.Collections.Generic.Dictionary<string, string> inputChannelSyms, global::System.Collections.Generic.Dictionary<string, string> sampleValidByInSym, global::System.Collections.Generic.Dictionary<string, string> sampleValidVarByInSym, global::System.Collections.Generic.List<global::System.Tuple<string, string>> sampleValidDeferredInit, global::System.Collections.Generic.Dictionary<string, string> prevSampleValidByInSym, global::System.Collections.Generic.Dictionary<string, string> prevRawValByInSym, global::System.Collections.Generic.List<global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.Unit>> deferredScanEndUpdates, global::Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, global::System.Collections.Generic.Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, global::Melronor.Ir.ScalarKind>> obsArrCache, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField, global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.Collections.Generic.List<string>>> activeTrapBucketOpt, global::System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms, global::System.Collections.Generic.Dictionary<string, string> edgeMemMap, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, int>, string> callStemBySite, global::System.Collections.Generic.Dictionary<string, global::System.Tuple<VendorBoolTree, VendorBoolTree, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Collections.FSharpList<string>>> precompiledCallInChecks, global::System.Collections.Generic.Dictionary<string, VendorBoolTree> callLevelSensorTree, global::Melronor.Ir.IrWork work)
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
                this.wGoingSnap = wGoingSnap;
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
                this.callStemBySite = callStemBySite;
                this.precompiledCallInChecks = precompiledCallInChecks;
                this.callLevelSensorTree = callLevelSensorTree;
                this.Work = work;
            }

            /// <summary>
            /// Unpacks the call, resolves contact and sensing, obtains the call-in check, records
            /// faults, and shapes the final sensor tree by contact type. It returns the caller
            /// work, call spec, tag, symbol, sensor tree, gate and raw sensor, nested with the two
            /// deferred checks, contact option, duration and latch flag.
            /// </summary>
            public override global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpOption<string>, int, bool>> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Core.ParsedIoSummary, string, string> tupledArg)
            {
                global::Melronor.Ir.IrWork callerWork = tupledArg.Item1;
                global::Melronor.Ir.IrCallSpec callSpec = tupledArg.Item2;
                global::Melronor.Core.ParsedIoSummary ioSummary = tupledArg.Item3;
                string callTag = tupledArg.Item4;
                string callSym = tupledArg.Item5;
                // The scope is used only as an input to the check factory below.
                string scope = global::Melronor.Ir.IrInputBindings.workScope(callerWork);
                // The stem names this call site's generated symbols, for example CALL_ plus the
                // stem plus _SNS_PREV on the edge path.
                string callStem = callStemBySite[new global::System.Tuple<string, int>(callerWork.Id, callSpec.CallIndex)];

                // An absent F# option is null here, so the call spec's own contact wins and the IO
                // summary's contact is used only when the spec has none; both may be absent.
                global::Microsoft.FSharp.Core.FSharpOption<string> contactOpt = callSpec.ContactOpt != null ? callSpec.ContactOpt : ioSummary.ContactOpt;

                global::Melronor.Core.SensingPolicy defaultSensing;
                // Under language version "ds2/v2", when the IO summary has at least one parsed
                // input, the default is normal sensing with no duration. Otherwise the default is
                // Work's own policy.
                if (string.Equals(ir.LanguageVersion, "ds2/v2") && !ioSummary.Inputs.IsEmpty)
                {
                    defaultSensing = global::Melronor.Core.SensingPolicy.NewSensingNormal(global::Microsoft.FSharp.Core.FSharpOption<int>.None);
                }
                else
                {
                    defaultSensing = Work.SensingPolicy;
                }

                // The sensing choice follows the same precedence as the contact: call spec, then
                // IO summary, then the default computed above.
                global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> sensingOpt = callSpec.SensingOpt != null ? callSpec.SensingOpt : ioSummary.SensingOpt;
                global::Melronor.Core.SensingPolicy sensing = sensingOpt != null ? sensingOpt.Value : defaultSensing;

                // Only a positive duration is kept. For example, SensingPulse 50 gives 50,
                // SensingNormal with None or 0 gives 0, and a latch of -5 gives 0; any other
                // policy case also leaves 0.
                int durationMs = 0;
                if (sensing is global::Melronor.Core.SensingPolicy.SensingNormal normal)
                {
                    if (normal.durationMsOpt != null && normal.durationMsOpt.Value > 0)
                    {
                        durationMs = normal.durationMsOpt.Value;
                    }
                }
                else if (sensing is global::Melronor.Core.SensingPolicy.SensingPulse pulse)
                {
                    if (pulse.durationMs > 0)
                    {
                        durationMs = pulse.durationMs;
                    }
                }
                else if (sensing is global::Melronor.Core.SensingPolicy.SensingLatch latch)
                {
                    if (latch.durationMs > 0)
                    {
                        durationMs = latch.durationMs;
                    }
                }
                // The latch flag matters below: it stops a rise or fall contact from getting the
                // edge memory bits.
                bool isLatch = sensing is global::Melronor.Core.SensingPolicy.SensingLatch;

                global::System.Tuple<VendorBoolTree, VendorBoolTree, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Collections.FSharpList<string>> callInCheck;
                global::System.Tuple<VendorBoolTree, VendorBoolTree, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Collections.FSharpList<string>> cached = null;
                // A cached check is reused as is, so the factory, and any symbols or statements it
                // would emit, is not run again for that call id.
                if (precompiledCallInChecks.TryGetValue(callSpec.CallId, out cached))
                {
                    callInCheck = cached;
                }
                else
                {
                    // Builds the check through CallSensorFactory with the shared state, the caller
                    // work, IO summary, scope and stem. The call runs under RunWithPlainTokenView,
                    // which is given the token view cells and the caller's id wrapped in Some.
                    callInCheck = VendorUserFbIr.RunWithPlainTokenView<global::System.Tuple<VendorBoolTree, VendorBoolTree, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(currentTokenWorkIdOpt, useCmdTokenView, global::Microsoft.FSharp.Core.FSharpOption<string>.Some(callerWork.Id), new VendorUserFbIr.CallSensorFactory(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, inputChannelSyms, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, Work, callerWork, ioSummary, scope, callStem));
                }

                // These items are named to match the tuple layout described on
                // precompiledCallInChecks.
                VendorBoolTree sensorGate = callInCheck.Item2;
                global::Microsoft.FSharp.Collections.FSharpList<string> faultReasons = callInCheck.Item5;
                VendorBoolTree rawSensor = callInCheck.Item1;
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree> deferredCheckA = callInCheck.Item3;
                global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree> deferredCheckB = callInCheck.Item4;

                // With fault reasons present, the term folds together three parts: the going
                // snapshot of Work, the call symbol, and an OR of one tree per reason. The OR
                // starts from VBFalse and the outer AND fold starts from VBTrue. For reasons [r1;
                // r2], the OR part combines r1 and r2 with VBFalse.
                if (!faultReasons.IsEmpty)
                {
                    b1ImmediateFaultTerms.Add(global::Microsoft.FSharp.Collections.ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.AndFold.Instance, VendorBoolTree.VBTrue, global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, wGoingSnap[Work.Id]), global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, callSym), global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(global::Microsoft.FSharp.Collections.ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolTreeOrPairOp.Instance, VendorBoolTree.VBFalse, global::Microsoft.FSharp.Collections.ListModule.Map<string, VendorBoolTree>(VendorUserFbIr.PositiveAtomFactoryAlt.Instance, faultReasons)), global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Empty)))));
                }

                // Null stands for no contact, so the string comparisons below simply fail instead
                // of throwing.
                string contact = contactOpt != null ? contactOpt.Value : null;
                // Only the exact lowercase strings "rise" and "fall" count as edge contacts.
                bool isEdgeContact = string.Equals(contact, "rise") || string.Equals(contact, "fall");
                VendorBoolTree sensorTree;
                // A normally closed contact senses the inverse of the raw sensor, whether or not
                // sensing is latched.
                if (contactOpt != null && string.Equals(contact, "nc"))
                {
                    sensorTree = VendorUserFbIr.vbNot(rawSensor);
                }
                else if (contactOpt != null && isEdgeContact && !isLatch)
                {
                    string prevSym = VendorUserFbIr.DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, VendorUserFbIr.ComposeBoundedName("CALL_", string.Concat(callStem, "_SNS_PREV")), "BOOL", "FALSE", global::Microsoft.FSharp.Core.FSharpOption<VendorAddressBinding>.None, string.Concat(callerWork.SourceName, " Call Sensor Edge Mem"), false, "RO", "WORK_INTERNAL", false);
                    string edgeSym = VendorUserFbIr.DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, VendorUserFbIr.ComposeBoundedName("CALL_", string.Concat(callStem, "_SNS_EDGE")), "BOOL", "FALSE", global::Microsoft.FSharp.Core.FSharpOption<VendorAddressBinding>.None, string.Concat(callerWork.SourceName, " Call Sensor Edge Latched"), false, "RO", "WORK_INTERNAL", false);
                    VendorBoolTree edgeTrigger;
                    // Both cases require the gate. Rise pairs the raw sensor with the prevSym atom
                    // flagged false, while fall pairs the inverted raw sensor with the atom
                    // flagged true, comparing this evaluation against the remembered one.
                    if (string.Equals(contact, "rise"))
                    {
                        edgeTrigger = VendorUserFbIr.vbAnd(sensorGate, VendorUserFbIr.vbAnd(rawSensor, VendorBoolTree.NewVBAtom(false, prevSym)));
                    }
                    else
                    {
                        edgeTrigger = VendorUserFbIr.vbAnd(sensorGate, VendorUserFbIr.vbAnd(VendorUserFbIr.vbNot(rawSensor), VendorBoolTree.NewVBAtom(true, prevSym)));
                    }
                    // This statement makes edgeSym self-holding: it becomes true when the trigger
                    // fires, then holds through its own atom as long as Work's going snapshot is
                    // true, and drops once the snapshot is false.
                    VendorUserFbIr.EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorUserFbIr.vbAnd(VendorBoolTree.NewVBAtom(true, wGoingSnap[Work.Id]), VendorUserFbIr.OrTrees(edgeTrigger, VendorBoolTree.NewVBAtom(true, edgeSym))), edgeSym);
                    // When the gate is true, prevSym copies the raw sensor; when the gate is
                    // false, it holds its value. This statement is emitted after the edge
                    // statement so the trigger compares against the previous sample, not the one
                    // just stored.
                    VendorUserFbIr.EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorUserFbIr.OrTrees(VendorUserFbIr.vbAnd(sensorGate, rawSensor), VendorUserFbIr.vbAnd(VendorUserFbIr.vbNot(sensorGate), VendorBoolTree.NewVBAtom(true, prevSym))), prevSym);
                    // The call is confirmed by the latched edge bit rather than by the live
                    // sensor.
                    sensorTree = VendorBoolTree.NewVBAtom(true, edgeSym);
                }
                else if (contactOpt != null && string.Equals(contact, "fall"))
                {
                    sensorTree = VendorUserFbIr.vbNot(rawSensor);
                }
                else
                {
                    // This covers no contact, a latched rise contact, and any contact string not
                    // matched above: the raw sensor is used unchanged.
                    sensorTree = rawSensor;
                }

                // Rise and fall contacts, latched or not, are left out of callLevelSensorTree; all
                // other calls store the gated sensor tree under their call id.
                if (!(contactOpt != null && isEdgeContact))
                {
                    callLevelSensorTree[callSpec.CallId] = VendorUserFbIr.vbAnd(sensorGate, sensorTree);
                }

                // The contact option is returned as resolved, even when absent, and durationMs is
                // 0 whenever no positive duration was found.
                return new global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpOption<string>, int, bool>>(callerWork, callSpec, callTag, callSym, sensorTree, sensorGate, rawSensor, new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, VendorBoolTree>, global::Microsoft.FSharp.Core.FSharpOption<string>, int, bool>(deferredCheckA, deferredCheckB, contactOpt, durationMs, isLatch));
            }
        }

        [Serializable]
        internal sealed partial class EmitContextCapture : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Collections.FSharpList<global::Microsoft.FSharp.Core.FSharpChoice<global::System.Tuple<string, string, VendorBoolTree, global::Microsoft.FSharp.Collections.FSharpList<string>>, global::System.Tuple<string, string, string, string, global::Microsoft.FSharp.Collections.FSharpList<string>>>>>
        {
            /// <summary>
            /// This captured state matches CallSensorBuilder's but lacks the auto input and output
            /// counters and the going snapshots. It adds the observation validity trees, the
            /// effective measure map and a token measure resolver. The type is a function from unit
            /// to a list of two-way choices between a four-item and a five-item tuple.
            /// </summary>
            public VendorSymbolPolicy policy;
            public bool enforceVendorNumericProfile;
            public global::Melronor.Ir.ControlProjectIr ir;
            public bool isXgiReadable;
            public global::Melronor.Ir.IoBindingPlanV2 ioPlan;
            public global::System.Collections.Generic.HashSet<string> usedNames;
            public global::System.Collections.Generic.List<VendorGlobalSym> globals;
            public global::System.Collections.Generic.HashSet<string> externalsUsed;
            public global::System.Collections.Generic.List<VendorNetStmt> mainStmts;
            public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx;
            public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx;
            public global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx;
            public global::System.Collections.Generic.Dictionary<string, global::System.Tuple<global::Melronor.Ir.ScalarKind, string>> productFieldsByName;
            public global::System.Collections.Generic.Dictionary<string, string> tokMeasByName;
            public global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields;
            public global::System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym;
            public global::System.Collections.Generic.Dictionary<string, string> wFinishSnap;
            /// <summary>
            /// Maps a snapshot symbol name to a boolean tree.
            /// </summary>
            public global::System.Collections.Generic.Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;
            public global::Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries;
            public global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted;
            public global::System.Collections.Generic.Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, global::Melronor.Ir.ScalarKind>> obsArrCache;
            public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt;
            public global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView;
            public global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField;
            public global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField;
            /// <summary>
            /// Keyed like effTokByWorkField by a pair of strings.
            /// </summary>
            public global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> effMeasByWorkField;
            public global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount;
            public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.Collections.Generic.List<string>>> activeTrapBucketOpt;
            public global::System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms;
            public global::System.Collections.Generic.Dictionary<string, string> edgeMemMap;
            /// <summary>
            /// A function from a string to a boolean tree, held here so it can be called later with
            /// the rest of this captured state.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom;
            public global::Melronor.Ir.IrWork w;
            public string scope;
        }
    }
}
