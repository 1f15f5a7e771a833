/*
 * Builds cached boolean condition trees over a list of input tuples, and supplies the
 * work-matching predicates and curried label formatters used to wire calls. CachedRawChangeFold
 * and CachedPrevValidFold each map every input tuple to a VendorBoolTree term and fold the terms:
 * OR starting from VBFalse, or AND starting from VBTrue. Each stores its result in an FSharpRef
 * cell that its creator hands in, so the per-input closures run only while that cell is still
 * None. Those closures receive the same name sets, symbol lists, statement lists and index
 * counters, so every fold writes into shared generator state. The matchers test an IrWork against
 * a target id or an observed reference with ordinal, case-sensitive comparisons. Each formatter
 * applies its wrapped curried function to the first string and wraps the result in an adapter that
 * passes the second argument through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        internal sealed partial class CachedRawChangeFold : FSharpFunc<Unit, VendorBoolTree>
        {
            /// <summary>
            /// Copies every captured value into a field. The counters, flags and cache cell arrive
            /// as FSharpRef objects and the sets, lists and dictionaries as references, so anything
            /// this closure or the closures it creates change through them is seen by every other
            /// holder of the same objects.
            /// </summary>
            [DebuggerNonUserCode]
            internal CachedRawChangeFold(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<Melronor.Ir.ScalarKind,string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> prevSampleValidByInSym, Dictionary<string, string> prevRawValByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool,string>, Tuple<string,Melronor.Ir.ScalarKind>> obsArrCache, Dictionary<Tuple<string,string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string,string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<Tuple<string,string,Melronor.Ir.ScalarKind,string>> inputInfos, FSharpRef<FSharpOption<VendorBoolTree>> cachedRawChg)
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
                this.scratchIdx = scratchIdx;
                this.snap16Emitted = snap16Emitted;
                this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
                this.useCmdTokenView = useCmdTokenView;
                this.totalMathTrapCount = totalMathTrapCount;
                this.activeTrapBucketOpt = activeTrapBucketOpt;
                this.inputInfos = inputInfos;
                this.cachedRawChg = cachedRawChg;
            }

            /// <summary>
            /// Computes the OR of one term per input on the first call and returns the stored tree
            /// on later calls. The unit argument is ignored.
            /// </summary>
            public override VendorBoolTree Invoke(Unit unitArg)
            {
                // F# represents None as null, so a null contents value means no tree has been
                // built yet for this cell.
                FSharpOption<VendorBoolTree> optionVal = cachedRawChg.contents;
                if (optionVal != null)
                {
                    // The stored tree is returned as it is. Inputs added to inputInfos after the
                    // first build are not reflected until something resets the cell.
                    return optionVal.Value;
                }
                else
                {
                    // SeqModule.ToList takes a snapshot of inputInfos as it is now. ListModule.Map
                    // then runs InputInfoTermClosure once per tuple, in list order, so any names
                    // or statements those calls create follow that order. The fold is
                    // left-to-right from VBFalse, so inputs [a; b] give Or(Or(VBFalse, term a),
                    // term b), and an empty list gives VBFalse.
                    VendorBoolTree b = ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.OrCombiner3.OrInstance, VendorBoolTree.VBFalse, ListModule.Map<Tuple<string, string, Melronor.Ir.ScalarKind, string>, VendorBoolTree>(new VendorUserFbIr.InputInfoTermClosure(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt), SeqModule.ToList<Tuple<string, string, Melronor.Ir.ScalarKind, string>>(inputInfos)));
                    // The cell is written before returning, so any later Invoke on a closure
                    // sharing the same cell skips the mapping and does not repeat the side effects
                    // of the per-input closures.
                    cachedRawChg.contents = FSharpOption<VendorBoolTree>.Some(b);
                    return b;
                }
            }
        }
        /// <summary>
        /// Two-argument combiner for ListModule.Fold that ANDs the accumulated tree with the next
        /// term through vbAnd. It is built as an optimized two-argument closure so the fold can
        /// call it directly instead of through a curried call.
        /// </summary>
        [Serializable]
        internal sealed class AndCombiner4 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal AndCombiner4()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                // The accumulator comes first and the new term second, so a fold over [t1; t2]
                // from VBTrue calls vbAnd(vbAnd(VBTrue, t1), t2).
                return VendorUserFbIr.vbAnd(a, b);
            }

            /// <summary>
            /// The combiner captures no state, so this single instance serves every fold that uses
            /// it.
            /// </summary>
            internal static readonly VendorUserFbIr.AndCombiner4 Shared = new VendorUserFbIr.AndCombiner4();
        }
        /// <summary>
        /// Turns one input tuple into a single atom for the previous-sample-valid conjunction. It
        /// captures only the shared state that GetOrCreatePrevSampleValid needs.
        /// </summary>
        [Serializable]
        internal sealed class InputAtomMapper : FSharpFunc<Tuple<string, string, Melronor.Ir.ScalarKind, string>, VendorBoolTree>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public VendorSymbolPolicy policy;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool isXgiReadable;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HashSet<string> usedNames;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<VendorGlobalSym> globals;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HashSet<string> externalsUsed;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<VendorNetStmt> mainStmts;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, string> prevSampleValidByInSym;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiBoolIdx;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiWordIdx;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> scratchIdx;

            [DebuggerNonUserCode]
            internal InputAtomMapper(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, string> prevSampleValidByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx)
            {
                this.policy = policy;
                this.isXgiReadable = isXgiReadable;
                this.usedNames = usedNames;
                this.globals = globals;
                this.externalsUsed = externalsUsed;
                this.mainStmts = mainStmts;
                this.prevSampleValidByInSym = prevSampleValidByInSym;
                this.deferredScanEndUpdates = deferredScanEndUpdates;
                this.nextHmiBoolIdx = nextHmiBoolIdx;
                this.nextHmiWordIdx = nextHmiWordIdx;
                this.scratchIdx = scratchIdx;
            }

            /// <summary>
            /// The first two tuple items are passed to GetOrCreatePrevSampleValid together with the
            /// shared symbol state. The returned symbol name is wrapped in an atom with its flag
            /// set to true.
            /// </summary>
            public override VendorBoolTree Invoke(Tuple<string, string, Melronor.Ir.ScalarKind, string> tupledArg)
            {
                string item1 = tupledArg.Item1;
                string item2 = tupledArg.Item2;
                Melronor.Ir.ScalarKind item3 = tupledArg.Item3;
                string item4 = tupledArg.Item4;
                // The name GetOrCreate and the shared prevSampleValidByInSym dictionary suggest
                // that mapping the same input twice reuses one symbol, but this rests on a helper
                // whose body is not part of this code.
                return VendorBoolTree.NewVBAtom(true, VendorUserFbIr.GetOrCreatePrevSampleValid(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, prevSampleValidByInSym, deferredScanEndUpdates, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, item1, item2));
            }
        }
        /// <summary>
        /// Lazy, cached AND over all inputs. It is the conjunction counterpart of
        /// CachedRawChangeFold and passes a smaller slice of shared state to each input's mapper.
        /// </summary>
        [Serializable]
        internal sealed class CachedPrevValidFold : FSharpFunc<Unit, VendorBoolTree>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public VendorSymbolPolicy policy;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool isXgiReadable;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HashSet<string> usedNames;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<VendorGlobalSym> globals;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HashSet<string> externalsUsed;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<VendorNetStmt> mainStmts;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, string> prevSampleValidByInSym;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiBoolIdx;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiWordIdx;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> scratchIdx;
            /// <summary>
            /// Input tuples read when the tree is first built. Only the first two items of each
            /// tuple reach InputAtomMapper.
            /// </summary>
            public List<Tuple<string,string,Melronor.Ir.ScalarKind,string>> inputInfos;
            /// <summary>
            /// Cache cell shared with the creator. None means the conjunction has not been built
            /// yet, and Some holds the tree returned on every later call.
            /// </summary>
            public FSharpRef<FSharpOption<VendorBoolTree>> cachedPrevValid;

            [DebuggerNonUserCode]
            internal CachedPrevValidFold(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, string> prevSampleValidByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, List<Tuple<string,string,Melronor.Ir.ScalarKind,string>> inputInfos, FSharpRef<FSharpOption<VendorBoolTree>> cachedPrevValid)
            {
                this.policy = policy;
                this.isXgiReadable = isXgiReadable;
                this.usedNames = usedNames;
                this.globals = globals;
                this.externalsUsed = externalsUsed;
                this.mainStmts = mainStmts;
                this.prevSampleValidByInSym = prevSampleValidByInSym;
                this.deferredScanEndUpdates = deferredScanEndUpdates;
                this.nextHmiBoolIdx = nextHmiBoolIdx;
                this.nextHmiWordIdx = nextHmiWordIdx;
                this.scratchIdx = scratchIdx;
                this.inputInfos = inputInfos;
                this.cachedPrevValid = cachedPrevValid;
            }

            /// <summary>
            /// Returns the cached conjunction if one exists. Otherwise it builds the tree once,
            /// stores it and returns it.
            /// </summary>
            public override VendorBoolTree Invoke(Unit unitArg)
            {
                FSharpOption<VendorBoolTree> optionVal = cachedPrevValid.contents;
                if (optionVal != null)
                {
                    return optionVal.Value;
                }
                else
                {
                    // The fold is left-to-right from VBTrue with AndCombiner4.Shared. Inputs [x;
                    // y] give And(And(VBTrue, atom x), atom y), and an empty inputInfos gives
                    // VBTrue, so with no inputs the condition holds.
                    VendorBoolTree b = ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.AndCombiner4.Shared, VendorBoolTree.VBTrue, ListModule.Map<Tuple<string, string, Melronor.Ir.ScalarKind, string>, VendorBoolTree>(new VendorUserFbIr.InputAtomMapper(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, prevSampleValidByInSym, deferredScanEndUpdates, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx), SeqModule.ToList<Tuple<string, string, Melronor.Ir.ScalarKind, string>>(inputInfos)));
                    // Storing the tree before returning keeps GetOrCreatePrevSampleValid from
                    // running again for this cell on later calls.
                    cachedPrevValid.contents = FSharpOption<VendorBoolTree>.Some(b);
                    return b;
                }
            }
        }
        /// <summary>
        /// Projects a work to its (Uid, Id) pair. It holds no state, so the single Shared instance
        /// is used everywhere.
        /// </summary>
        [Serializable]
        internal sealed class WorkUidIdSelector : FSharpFunc<Melronor.Ir.IrWork, Tuple<string, string>>
        {
            [DebuggerNonUserCode]
            internal WorkUidIdSelector()
            {
            }

            public override Tuple<string, string> Invoke(Melronor.Ir.IrWork x)
            {
                // Tuple compares by item values, so two works with equal Uid and Id yield equal
                // pairs.
                return new Tuple<string, string>(x.Uid, x.Id);
            }

            internal static readonly VendorUserFbIr.WorkUidIdSelector Shared = new VendorUserFbIr.WorkUidIdSelector();
        }
        /// <summary>
        /// Predicate that decides whether a work is the target of one call spec. A work matches
        /// when it is named directly, or when it is in the target system and its source name equals
        /// the target id.
        /// </summary>
        [Serializable]
        internal sealed class CallSpecWorkMatcher : FSharpFunc<Melronor.Ir.IrWork, bool>
        {
            public Melronor.Ir.IrCallSpec CallSpec;

            [DebuggerNonUserCode]
            internal CallSpecWorkMatcher(Melronor.Ir.IrCallSpec cb)
            {
                this.CallSpec = cb;
            }

            /// <summary>
            /// Rules are checked in order. Example: TargetWorkId "Fill" and TargetSystemName "S1".
            /// A work with Id "W7", QualifiedId "F.W7", SystemName "S1" and SourceName "Fill" fails
            /// the first test and passes the second. The same work with SystemName "S2" returns
            /// false.
            /// </summary>
            public override bool Invoke(Melronor.Ir.IrWork tw)
            {
                // A direct hit on Id or QualifiedId matches whatever system the work belongs to.
                // The static string.Equals treats two nulls as equal, so a null Id matches a null
                // TargetWorkId.
                if (string.Equals(tw.Id, CallSpec.TargetWorkId, StringComparison.Ordinal) || string.Equals(tw.QualifiedId, CallSpec.TargetWorkId, StringComparison.Ordinal))
                {
                    return true;
                }
                if (string.Equals(tw.SystemName, CallSpec.TargetSystemName, StringComparison.Ordinal))
                {
                    // Inside the target system, the work's SourceName is compared with
                    // TargetWorkId, not with any system-qualified form.
                    return string.Equals(tw.SourceName, CallSpec.TargetWorkId, StringComparison.Ordinal);
                }
                return false;
            }
        }
        /// <summary>
        /// Applies the same matching rule as CallSpecWorkMatcher. The two must be changed together
        /// to keep call-target rvelteria consistent.
        /// </summary>
        [Serializable]
        internal sealed class CallSpecWorkMatcherAlt : FSharpFunc<Melronor.Ir.IrWork, bool>
        {
            /// <summary>
            /// The call spec captured at construction. Every Invoke reads it, so assigning this
            /// public field changes later results.
            /// </summary>
            public Melronor.Ir.IrCallSpec CallSpec;

            [DebuggerNonUserCode]
            internal CallSpecWorkMatcherAlt(Melronor.Ir.IrCallSpec cb)
            {
                this.CallSpec = cb;
            }

            /// <summary>
            /// The checks run in the same order and with the same ordinal comparisons as in
            /// CallSpecWorkMatcher: an identity match first, then SourceName within the target
            /// system.
            /// </summary>
            public override bool Invoke(Melronor.Ir.IrWork tw)
            {
                if (string.Equals(tw.Id, CallSpec.TargetWorkId, StringComparison.Ordinal) || string.Equals(tw.QualifiedId, CallSpec.TargetWorkId, StringComparison.Ordinal))
                {
                    return true;
                }
                if (string.Equals(tw.SystemName, CallSpec.TargetSystemName, StringComparison.Ordinal))
                {
                    return string.Equals(tw.SourceName, CallSpec.TargetWorkId, StringComparison.Ordinal);
                }
                return false;
            }
        }
        /// <summary>
        /// Predicate that finds a work by an observed id, matching either its short Id or its
        /// QualifiedId.
        /// </summary>
        [Serializable]
        internal sealed class MatchesObserveWorkId : FSharpFunc<Melronor.Ir.IrWork, bool>
        {
            public string owid;

            [DebuggerNonUserCode]
            internal MatchesObserveWorkId(string owid)
            {
                this.owid = owid;
            }

            /// <summary>
            /// Comparisons are ordinal, so "pump1" does not match a work with Id "Pump1". Unlike
            /// MatchesObserveExpr, there is no fallback on the system or source name.
            /// </summary>
            public override bool Invoke(Melronor.Ir.IrWork ow)
            {
                if (string.Equals(ow.Id, owid, StringComparison.Ordinal))
                {
                    return true;
                }
                return string.Equals(ow.QualifiedId, owid, StringComparison.Ordinal);
            }
        }
        /// <summary>
        /// Predicate that resolves an observe reference relative to a command work. Beyond a direct
        /// id match, it accepts works in the command's system that are named by "Flow.Source" or by
        /// the bare source name.
        /// </summary>
        [Serializable]
        internal sealed class MatchesObserveExpr : FSharpFunc<Melronor.Ir.IrWork, bool>
        {
            /// <summary>
            /// Only the SystemName of this command is read, and it limits the relative matches to
            /// one system.
            /// </summary>
            public Melronor.Ir.IrWork targetCmd;
            /// <summary>
            /// Reference text compared against the work. It can be an Id, a QualifiedId, a
            /// "FlowName.SourceName" pair or a bare SourceName.
            /// </summary>
            public string obsRef;

            [DebuggerNonUserCode]
            internal MatchesObserveExpr(Melronor.Ir.IrWork targetCmd, string obsRef)
            {
                this.targetCmd = targetCmd;
                this.obsRef = obsRef;
            }

            /// <summary>
            /// Example: obsRef "Line1.Start" with command system "Sys". A work with SystemName
            /// "Sys", FlowName "Line1" and SourceName "Start" matches through the concatenated
            /// form. With SystemName "Other" it matches only if its Id or QualifiedId equals
            /// "Line1.Start".
            /// </summary>
            public override bool Invoke(Melronor.Ir.IrWork ow)
            {
                if (string.Equals(ow.Id, obsRef, StringComparison.Ordinal) || string.Equals(ow.QualifiedId, obsRef, StringComparison.Ordinal))
                {
                    return true;
                }
                if (string.Equals(ow.SystemName, targetCmd.SystemName, StringComparison.Ordinal))
                {
                    // string.Concat treats a null FlowName as empty, so a work with no flow name
                    // forms ".Start" here and can still match through the bare SourceName test
                    // that follows.
                    if (string.Equals(string.Concat(ow.FlowName, ".", ow.SourceName), obsRef, StringComparison.Ordinal))
                    {
                        return true;
                    }
                    // The bare source name is accepted only after the flow-qualified form fails,
                    // and only within the command's system, so equal source names in other systems
                    // are not matched.
                    return string.Equals(ow.SourceName, obsRef, StringComparison.Ordinal);
                }
                return false;
            }
        }
        /// <summary>
        /// Forwards an int argument to the wrapped function. CallStemFormatter returns it in place
        /// of the function it wraps.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringAdapter : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal IntToStringAdapter(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg)
            {
                // Returns exactly what the wrapped function returns, so the value of Invoke(n)
                // equals Inner.Invoke(n).
                return Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Curried string-then-int formatter that delegates to Outer. formatter.Invoke(s).Invoke(n)
        /// gives the same string as Outer.Invoke(s).Invoke(n).
        /// </summary>
        [Serializable]
        internal sealed class CallStemFormatter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;

            [DebuggerNonUserCode]
            internal CallStemFormatter(FSharpFunc<string, FSharpFunc<int, string>> outer)
            {
                this.Outer = outer;
            }

            /// <summary>
            /// Outer is applied to the first argument once per call, and each call allocates a
            /// fresh adapter around the result. Work done when Outer sees the string is not shared
            /// between calls.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string arg)
            {
                FSharpFunc<int, string> inner = Outer.Invoke(arg);
                return new VendorUserFbIr.IntToStringAdapter(inner);
            }
        }
        /// <summary>
        /// Forwards the second string argument for CallRequestLabelFormatter without changing it.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapter2 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncAdapter2(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Curried two-string request label formatter. Invoke(a).Invoke(b) yields
        /// Outer.Invoke(a).Invoke(b).
        /// </summary>
        [Serializable]
        internal sealed class CallRequestLabelFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            [DebuggerNonUserCode]
            internal CallRequestLabelFormatter(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.Outer = outer;
            }

            /// <summary>
            /// The first argument goes to Outer right away, and the partial result is wrapped in a
            /// new adapter, so the second argument can be supplied later or several times.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = Outer.Invoke(arg);
                return new VendorUserFbIr.StringFuncAdapter2(inner);
            }
        }
        /// <summary>
        /// Forwards the second string argument for CallGrantLabelFormatter and returns the wrapped
        /// function's result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapper : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncWrapper(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Curried two-string grant label formatter. The finished label is whatever Outer produces
        /// for the same two arguments.
        /// </summary>
        [Serializable]
        internal sealed class CallGrantLabelFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            [DebuggerNonUserCode]
            internal CallGrantLabelFormatter(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.Outer = outer;
            }

            /// <summary>
            /// Each call applies Outer to the first string and returns a new wrapper around the
            /// partial function.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = Outer.Invoke(arg);
                return new VendorUserFbIr.StringFuncWrapper(inner);
            }
        }
        /// <summary>
        /// Forwards the second string argument for CallActiveLabelFormatter without changing it.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapterAlt : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncAdapterAlt(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Curried two-string active label formatter. Invoke(a).Invoke(b) yields
        /// Outer.Invoke(a).Invoke(b).
        /// </summary>
        [Serializable]
        internal sealed class CallActiveLabelFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            [DebuggerNonUserCode]
            internal CallActiveLabelFormatter(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.Outer = outer;
            }

            /// <summary>
            /// Outer runs once for each first argument applied. The returned adapter holds only the
            /// partial function Outer gave back, not the first string itself.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = Outer.Invoke(arg);
                return new VendorUserFbIr.StringFuncAdapterAlt(inner);
            }
        }
    }
}
