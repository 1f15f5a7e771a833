/*
 * Turns DSL source into a SILS runtime bundle, picks entry and terminal works from a control
 * project IR, and supplies equality, hashing, ordering, JSON and lookup helpers for the related
 * record types. compileSilsBundleForPlants wraps compileSilsBundleForPlantsInner, which rejects
 * bad input before parsing and only hands the document to CompileBundleFromDocument when the error
 * filter keeps no diagnostics. resolveWorkOpt yields an entry work that
 * resolveDefaultTerminalWorkWithLoopTarget can take, and that method walks edge groups through
 * CollectReachableWorks. Every method here is static and works only on its arguments, so no state
 * is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using static Melronor.Codegen.TypedPlcIr;

namespace Melronor.Runtime
{
public static partial class DsRtSilsRuntime
{
    /// <summary>
    /// Checks nine fields in a fixed order and returns false at the first mismatch;
    /// EqualRunSummaryDetails runs only after all nine match. The static string.Equals is ordinal
    /// and treats two null strings as equal.
    /// </summary>
    internal static bool RunSummariesEqual(DsRtSilsRunSummary _this, DsRtSilsRunSummary obj, Unit unitVar0)
    {
        if (string.Equals(_this.verdict, obj.verdict))
        {
            // Two None reasons count as equal, and two Some values are equal only when their
            // strings are equal.
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(_this.failureReason, obj.failureReason))
            {
                if (string.Equals(_this.programName, obj.programName))
                {
                    if (string.Equals(_this.corePlanSha256, obj.corePlanSha256))
                    {
                        if (string.Equals(_this.loadedArtifactSha256, obj.loadedArtifactSha256))
                        {
                            if (string.Equals(_this.artifactDirectory, obj.artifactDirectory))
                            {
                                if (_this.stepCount == obj.stepCount)
                                {
                                    if (_this.elapsedTicks == obj.elapsedTicks)
                                    {
                                        if (_this.completed == obj.completed)
                                        {
                                            return DsRtSilsRuntime.EqualRunSummaryDetails(_this, obj, null);
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

        /// <summary>
        /// Builds a JSON object from key/value pairs in list order. An empty list gives {}, a null
        /// value is stored as JSON null, and a repeated key is overwritten, so [("a",1);("a",2)]
        /// yields {"a":2}. A node that already has a parent elsewhere cannot be added and makes
        /// System.Text.Json throw.
        /// </summary>
        internal static JsonObject record(FSharpList<Tuple<string, JsonNode?>> fields)
        {
            JsonObject _result;
            JsonNodeOptions? _arg1_1 = null;
            _result = new JsonObject(_arg1_1);
            FSharpList<Tuple<string, JsonNode?>> xs = fields;
            // The empty F# list has a null tail, so the loop runs exactly once per element and
            // stops at the end-of-list node.
            FSharpList<Tuple<string, JsonNode?>> _unmatchedVar0 = xs.TailOrNull;
            while (_unmatchedVar0 != null)
            {
                Tuple<string, JsonNode?> _testVar_key_value = xs.HeadOrDefault;
                _result[_testVar_key_value.Item1] = _testVar_key_value.Item2;
                xs = _unmatchedVar0;
                _unmatchedVar0 = xs.TailOrNull;
            }

            return _result;
        }

        /// <summary>
        /// The number is written as a JSON string, not a JSON number, using invariant culture: -42
        /// becomes "-42", so readers must parse it back.
        /// </summary>
        internal static JsonNode? ToJsonNode(long n)
        {
            return JsonSerializer.SerializeToNode<string>(n.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Only 1, 2 and 99 have their own names; 0, negatives and any other value all map to
        /// "Ready".
        /// </summary>
        internal static string phaseStringOfCode(int code)
        {
            switch (code)
            {
            case 1:
                return "Going";
            case 2:
                return "Finish";
            case 99:
                return "Fault";
            default:
                return "Ready";
            }
        }

        /// <summary>
        /// Maps a call phase code to its name; 0 and any code outside 1..8 give "Unissued".
        /// </summary>
        internal static string callPhaseStringOfCode(int code)
        {
            int _arg1;
            // Codes outside 0..8 are clamped to 0 first, so 12 or -3 become 0 and then fall to
            // "Unissued".
            if (code >= 0 && code <= 8)
            {
                _arg1 = code;
            }

            else
            {
                _arg1 = 0;
            }

            switch (_arg1)
            {
            case 1:
                return "Running";
            case 2:
                return "Succeeded";
            case 3:
                return "Pending";
            case 4:
                return "Bypassed";
            case 5:
                return "Failed";
            case 6:
                return "Cancelled";
            case 7:
                return "Interrupted";
            case 8:
                return "Unsupported";
            default:
                return "Unissued";
            }
        }

        /// <summary>
        /// Ds2 -> IR (DS library rvelteria) -> TypedPLC -> MCx v3 bytes -> manifest, using the planned station slice only.
        /// </summary>
        internal static FSharpResult<CompiledSilsRtBundle, Tuple<string, string>> compileSilsBundleForPlantsInner(string ds2Source, int scanPeriodMs, FSharpList<PlantProgram> plants)
        {
            // Checks run in order and the first failure wins: blank source, then size, then scan
            // period, then parse diagnostics. Only when all pass is the parsed document compiled.
            FSharpResult<CompiledSilsRtBundle, Tuple<string, string>> _result;
            // Null, empty and whitespace-only sources all count as empty.
            if (string.IsNullOrWhiteSpace(ds2Source))
            {
                _result = FSharpResult<CompiledSilsRtBundle, Tuple<string, string>>.NewError(new Tuple<string, string>("RT_SILS_EMPTY_SOURCE", "DSL source text is empty."));
            }

            else
            {
            // The limit counts UTF-8 bytes, not characters: 600,000 characters that each take two
            // bytes come to 1,200,000 bytes and are rejected, while exactly 1,048,576 bytes still
            // passes.
            if (Encoding.UTF8.GetByteCount(ds2Source) > 1048576)
            {
                // The %d placeholder is filled with 1048576, so the message states the limit in
                // bytes.
                _result = FSharpResult<CompiledSilsRtBundle, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E413_SOURCE_TOO_LARGE", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("DS2 source size exceeds the 1 MiB (%d byte) limit.")).Invoke(1048576)));
            }

            else
            {
            // The range is inclusive: 0 and 1001 are rejected, while 1 and 1000 are accepted.
            if (scanPeriodMs < 1 ? true : scanPeriodMs > 1000)
            {
                _result = FSharpResult<CompiledSilsRtBundle, Tuple<string, string>>.NewError(new Tuple<string, string>("RT_SILS_INVALID_PERIOD", "scanPeriodMs must be between 1 and 1000 ms."));
            }

            else
            {
            // Parsing returns the document together with all diagnostics; only the diagnostics
            // that the error filter keeps block compilation.
            Tuple<SdfDocument, FSharpList<Diagnostic>> _cvs3 = CoreEngine.parseAndAnalyzeDs2(ds2Source);
            SdfDocument _doc = _cvs3.Item1;
            FSharpList<Diagnostic> _diags = _cvs3.Item2;
            FSharpList<Diagnostic> _errs = ListModule.Filter<Diagnostic>(DiagnosticErrorFilter.Instance, _diags);
            // A null tail means the error list is empty, so the document goes on to bundle
            // compilation.
            var _unmatchedVar0 = _errs.TailOrNull;
            if (_unmatchedVar0 == null)
            {
                _result = DsRtSilsRuntime.CompileBundleFromDocument(ds2Source, scanPeriodMs, plants, _doc, null);
            }

            else
            {
            // All errors are formatted and joined with "; " into one message under a single error
            // code.
            FSharpList<string> _pairs = ListModule.Map<Diagnostic, string>(DiagnosticFormatter.Instance, _errs);
            string _msg = StringModule.Concat("; ", (IEnumerable<string>)_pairs);
            _result = FSharpResult<CompiledSilsRtBundle, Tuple<string, string>>.NewError(new Tuple<string, string>("RT_SILS_DSL_ERROR", _msg));
            }
            }
            }
            }

            return _result;
        }

        /// <summary>
        /// Ds2 -> IR (DS library rvelteria) -> TypedPLC -> MCx v3 bytes -> manifest, using the planned station slice only.
        /// </summary>
        public static FSharpResult<CompiledSilsRtBundle, Tuple<string, string>> compileSilsBundleForPlants(string ds2Source, int scanPeriodMs, FSharpList<PlantProgram> plants)
        {
            FSharpResult<CompiledSilsRtBundle, Tuple<string, string>> _result;
            // Converts the two DSL exception types into Error results; any other exception escapes
            // to the caller.
            try
            {
                _result = DsRtSilsRuntime.compileSilsBundleForPlantsInner(ds2Source, scanPeriodMs, plants);
            }

            catch (Exception ex)
            {
                // A RuntimeWrappedException carries an object thrown that was not an Exception; it
                // is unwrapped before the type checks.
                object matchValue = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
                Exception _ex = (Exception)matchValue;
                FSharpResult<CompiledSilsRtBundle, Tuple<string, string>> _result0;
                if (_ex is Ds2SyntaxException)
                {
                    // For an oversized source the size code replaces the parser's code while the
                    // parser's message is kept; otherwise both come from the exception.
                    _result0 = FSharpResult<CompiledSilsRtBundle, Tuple<string, string>>.NewError(new Tuple<string, string>((ds2Source != null ? Encoding.UTF8.GetByteCount(ds2Source) > 1048576 : false) ? "HOST-E413_SOURCE_TOO_LARGE" : ((Ds2SyntaxException)(object)_ex).code, ((Ds2SyntaxException)(object)_ex).message));
                }

                else
                {
                if (_ex is Ds2StaticValidationException)
                {
                    // All diagnostic messages are joined with "; ", and the error code comes from
                    // the first diagnostic in the list.
                    FSharpList<Diagnostic> _diags = ((Ds2StaticValidationException)(object)_ex).diagnostics;
                    FSharpList<string> _pairs = ListModule.Map<Diagnostic, string>(DiagnosticMessageSelector.Instance, _diags);
                    string _msg = StringModule.Concat("; ", (IEnumerable<string>)_pairs);
                    string _code;
                    // With no diagnostics the message is empty and the generic DSL error code is
                    // used.
                    var _unmatchedVar0 = _diags.TailOrNull;
                    if (_unmatchedVar0 == null)
                    {
                        _code = "RT_SILS_DSL_ERROR";
                    }

                    else
                    {
                    FSharpList<Diagnostic> _cons = _diags;
                    _code = _cons.HeadOrDefault.Code;
                    }

                    _result0 = FSharpResult<CompiledSilsRtBundle, Tuple<string, string>>.NewError(new Tuple<string, string>(_code, _msg));
                }

                else
                {
                // The bare throw rethrows the original exception and keeps its stack trace.
                throw;
                }
                }

                _result = _result0;
            }

            return _result;
        }

        /// <summary>
        /// Used by the control generator v2: use explicit ref, else public entry, else first named work.
        /// </summary>
        public static FSharpOption<IrWork> resolveWorkOpt(ControlProjectIr ir, string wref)
        {
            // A blank ref chooses among entry works. Entry ids that WorkByIdFinder cannot resolve
            // are dropped, and edge targets are gathered from the filtered edge groups into a set.
            // The first entry that OutgoingSourceFilter accepts for that set wins; failing that
            // the first entry, then the first work in ir.Works, and None when there are no works.
            if (string.IsNullOrWhiteSpace(wref))
            {
                FSharpList<IrWork> _entries = ListModule.Choose<string, IrWork>(new WorkByIdFinder(ir), ir.EntryWorkIds);
                FSharpList<IrEdgeGroup> _cons = ListModule.Filter<IrEdgeGroup>(EdgeGroupFilter.Instance, ir.Edges);
                FSharpList<string> _pairs = ListModule.Collect<IrEdgeGroup, string>(EdgeTargetSelector.Instance, _cons);
                FSharpSet<string> _zippedVar0 = new FSharpSet<string>((IEnumerable<string>)_pairs);
                FSharpOption<IrWork> _zippedVar0_1 = ListModule.TryFind<IrWork>(new OutgoingSourceFilter(_zippedVar0), _entries);
                FSharpOption<IrWork> _testVar0 = _zippedVar0_1;
                if (_testVar0 != null)
                {
                    FSharpOption<IrWork> _cons0 = _zippedVar0_1;
                    return FSharpOption<IrWork>.Some(_cons0.Value);
                }

                else
                {
                var _unmatchedVar1 = _entries.TailOrNull;
                if (_unmatchedVar1 != null)
                {
                FSharpList<IrWork> _cons1 = _entries;
                return FSharpOption<IrWork>.Some(_cons1.HeadOrDefault);
                }

                else
                {
                return ListModule.TryHead<IrWork>(ir.Works);
                }
                }
            }

            else
            {
            // A non-blank ref never falls back to entry works: it yields None when WorkRefMatcher
            // accepts no work.
            return ListModule.TryFind<IrWork>(new WorkRefMatcher(wref), ir.Works);
            }
        }

        /// <summary>
        /// Depth-first walk with an explicit stack. Each popped id not yet seen is marked, and its
        /// successors are taken from the edges EdgeSourceFilter accepts, minus ids absent from
        /// byId. Example with A-&gt;B, B-&gt;A, A-&gt;C from [A]: seen {A}, pending [B;C]; seen
        /// {A,B}, pending [A;C]; A is skipped; seen {A,B,C}. Cycles end because seen ids are
        /// skipped.
        /// </summary>
        internal static FSharpSet<string> CollectReachableWorks(ControlProjectIr ir, FSharpMap<string, IrWork> byId, FSharpSet<string> seen, FSharpList<string> pending)
        {
            while (true)
            {
                // An empty pending list ends the walk and returns everything visited.
                if (pending.TailOrNull == null)
                {
                return seen;
                }

                FSharpList<string> _cons = pending.TailOrNull;
                string _n = pending.HeadOrDefault;
                if (SetModule.Contains<string>(_n, seen))
                {
                pending = _cons;
                continue;
                }

                FSharpList<IrEdgeGroup> _transitions = ListModule.Filter<IrEdgeGroup>(new EdgeSourceFilter(_n), ir.Edges);
                FSharpList<string> _succ = ListModule.Collect<IrEdgeGroup, string>(EdgeTargetList.Instance, _transitions);
                FSharpList<string> _succFiltered = ListModule.Filter<string>(new ContainsIdPredicate(byId), _succ);
                // The popped id is marked even when it is absent from byId, so a starting id that
                // is not a known work still lands in the result.
                seen = seen.Add(_n);
                // Successors go in front of the rest of the stack, which makes the walk
                // depth-first; an id pushed twice is skipped the second time.
                pending = ListModule.Append<string>(_succFiltered, _cons);
            }
        }

        /// <summary>
        /// Prefer terminal works (no outgoing transitions) that are reachable from the entry; otherwise fall back to a reachable
        /// work that loops back to the entry, and report the loop target as the second tuple item.
        /// </summary>
        public static FSharpOption<Tuple<IrWork, FSharpOption<IrWork>>> resolveDefaultTerminalWorkWithLoopTarget(ControlProjectIr ir, IrWork entryWork)
        {
            // When two works share an id, MapModule.OfList keeps the later one.
            FSharpMap<string, IrWork> byId = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkIdPairing.Instance, ir.Works));
            FSharpSet<string> _arg1 = DsRtSilsRuntime.CollectReachableWorks(ir, byId, SetModule.Empty<string>(), FSharpList<string>.Cons(entryWork.Id, FSharpList<string>.Empty));
            // Terminal candidates are the reachable ids accepted by UnreferencedIdPredicate and
            // resolved through byId, then sorted with WorkOrderComparer; the first one is returned
            // with no loop target.
            FSharpList<IrWork> terminals = ListModule.SortWith<IrWork>(WorkOrderComparer.Instance, ListModule.Choose<string, IrWork>(new WorkLookup(byId), ListModule.Filter<string>(new UnreferencedIdPredicate(ir, byId), SetModule.ToList<string>(_arg1))));
            var _unmatchedVar0 = terminals.TailOrNull;
            if (_unmatchedVar0 != null)
            {
            FSharpList<IrWork> _cons = terminals;
            IrWork _term = _cons.HeadOrDefault;
            return FSharpOption<Tuple<IrWork, FSharpOption<IrWork>>>.Some(new Tuple<IrWork, FSharpOption<IrWork>>(_term, null));
            }

            else
            {
            // With no terminal, every reachable work is sorted by WorkPriorityComparer, and the
            // first one HasEdgeForWork accepts for the entry is returned with the entry as loop
            // target.
            FSharpList<IrWork> _arg1_1 = ListModule.SortWith<IrWork>(WorkPriorityComparer.Instance, ListModule.Choose<string, IrWork>(new WorkLookupByIdFunc(byId), SetModule.ToList<string>(_arg1)));
            FSharpOption<IrWork> _pattern_matching_result = ListModule.TryFind<IrWork>(new HasEdgeForWork(ir, entryWork), _arg1_1);
            if (_pattern_matching_result != null)
            {
            FSharpOption<IrWork> _cons0 = _pattern_matching_result;
            IrWork _term0 = _cons0.Value;
            return FSharpOption<Tuple<IrWork, FSharpOption<IrWork>>>.Some(new Tuple<IrWork, FSharpOption<IrWork>>(_term0, FSharpOption<IrWork>.Some(entryWork)));
            }

            else
            {
            // Otherwise the first reachable work is used, and its loop target is the first work
            // resolved from edges that CycleEndSourceEdgeFilter accepts for it, or the entry when
            // none resolve.
            var _unmatchedVar1 = _arg1_1.TailOrNull;
            if (_unmatchedVar1 != null)
            {
            FSharpList<IrWork> _cons1 = _arg1_1;
            IrWork _term1 = _cons1.HeadOrDefault;
            FSharpList<IrWork> _arg2_1 = ListModule.Collect<IrEdgeGroup, IrWork>(new EdgeWorkSelector(byId), ListModule.Filter<IrEdgeGroup>(new CycleEndSourceEdgeFilter(_term1), ir.Edges));
            FSharpOption<IrWork> _arg2_2 = ListModule.TryHead<IrWork>(_arg2_1);
            return FSharpOption<Tuple<IrWork, FSharpOption<IrWork>>>.Some(new Tuple<IrWork, FSharpOption<IrWork>>(_term1, _arg2_2 != null ? _arg2_2 : FSharpOption<IrWork>.Some(entryWork)));
            }

            else
            {
            // Reached only when no reachable id resolves to a work; the entry is returned as both
            // result and loop target, so this method never returns None.
            return FSharpOption<Tuple<IrWork, FSharpOption<IrWork>>>.Some(new Tuple<IrWork, FSharpOption<IrWork>>(entryWork, FSharpOption<IrWork>.Some(entryWork)));
            }
            }
            }
        }

        /// <summary>
        /// Folds ten fields in a fixed order, each step taking constant + (field hash + (r &lt;&lt;
        /// 6) + (r &gt;&gt; 2)), starting with r = 0. Changing the field order changes every hash,
        /// and any field added to equality must be added here too. In an unchecked context the
        /// additions wrap on overflow.
        /// </summary>
        internal static int WorkSlotRefsHash(System.Collections.IEqualityComparer comp, WorkSlotRefs _this, Unit unitVar0)
        {
            int _result = 0;
            _result = -1640531527 + (_this.declaredOutChannelsValue.GetHashCode(comp) + ((_result << 6) + (_result >> 2)));
            _result = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<FSharpOption<int>>(comp, _this.faultHs03SlotValue) + ((_result << 6) + (_result >> 2)));
            _result = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<FSharpOption<int>>(comp, _this.outputIntentSlotValue) + ((_result << 6) + (_result >> 2)));
            _result = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<FSharpOption<int>>(comp, _this.tokenRootSlotValue) + ((_result << 6) + (_result >> 2)));
            _result = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<FSharpOption<int>>(comp, _this.execIdSlotValue) + ((_result << 6) + (_result >> 2)));
            _result = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<FSharpOption<int>>(comp, _this.elapsedSlotValue) + ((_result << 6) + (_result >> 2)));
            _result = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<FSharpOption<int>>(comp, _this.phaseSlotValue) + ((_result << 6) + (_result >> 2)));
            _result = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<FSharpOption<int>>(comp, _this.finishSlotValue) + ((_result << 6) + (_result >> 2)));
            _result = -1640531527 + (LanguagePrimitives.GenericHashWithComparer<FSharpOption<int>>(comp, _this.ExecSlot) + ((_result << 6) + (_result >> 2)));
            _result = -1640531527 + (_this.Work2.GetHashCode(comp) + ((_result << 6) + (_result >> 2)));
            return _result;
        }

        /// <summary>
        /// Lexicographic order over five keys: CallerWorkKey (ordinal), CallerExecKey,
        /// CallSpecData, PhaseSlotValue, then TargetExecKey; the first non-zero result decides.
        /// Ordinal comparison puts "B" before "a", and F# generic comparison puts None before Some.
        /// </summary>
        internal static int CompareCallSlotRefs(CallSlotRefs _this, CallSlotRefs obj, Unit unitVar0)
        {
            int _arg1 = string.CompareOrdinal(_this.CallerWorkKey, obj.CallerWorkKey);
            if (_arg1 != 0)
            {
                return _arg1;
            }

            int _n1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, _this.CallerExecKey, obj.CallerExecKey);
            if (_n1 != 0)
            {
                return _n1;
            }

            IrCallSpec _unboxed = _this.CallSpecData;
            IrCallSpec _other = obj.CallSpecData;
            int _arg1_1 = _unboxed.CompareTo(_other, LanguagePrimitives.GenericComparer);
            if (_arg1_1 != 0)
            {
                return _arg1_1;
            }

            int _n1_1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, _this.PhaseSlotValue, obj.PhaseSlotValue);
            if (_n1_1 != 0)
            {
                return _n1_1;
            }

            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, _this.TargetExecKey, obj.TargetExecKey);
        }

        /// <summary>
        /// Uses the same key order as CompareCallSlotRefs but passes comp to the option and call
        /// spec comparisons; CallerWorkKey stays ordinal whatever comp is. The two methods must be
        /// kept in step.
        /// </summary>
        internal static int CompareCallSlotRefsWith(System.Collections.IComparer comp, CallSlotRefs _this, CallSlotRefs objTemp, Unit unitVar0)
        {
            int _arg1 = string.CompareOrdinal(_this.CallerWorkKey, objTemp.CallerWorkKey);
            if (_arg1 != 0)
            {
                return _arg1;
            }

            int _n1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, _this.CallerExecKey, objTemp.CallerExecKey);
            if (_n1 != 0)
            {
                return _n1;
            }

            IrCallSpec _unboxed = _this.CallSpecData;
            IrCallSpec _other = objTemp.CallSpecData;
            int _arg1_1 = _unboxed.CompareTo(_other, comp);
            if (_arg1_1 != 0)
            {
                return _arg1_1;
            }

            int _n1_1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, _this.PhaseSlotValue, objTemp.PhaseSlotValue);
            if (_n1_1 != 0)
            {
                return _n1_1;
            }

            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, _this.TargetExecKey, objTemp.TargetExecKey);
        }

        /// <summary>
        /// Only the first variable PlcRoleVarMatcher accepts is used; its name is then looked up in
        /// bMap. None means either no variable matched or its name has no slot, and a later
        /// variable matching the same role and work is never tried.
        /// </summary>
        internal static FSharpOption<int> FindVarSlot(FSharpList<PlcVarSpec> vars, FSharpMap<string, int> bMap, string role, string wid)
        {
            FSharpOption<PlcVarSpec> _pattern_matching_result = ListModule.TryFind<PlcVarSpec>(new PlcRoleVarMatcher(role, wid), vars);
            if (_pattern_matching_result != null)
            {
            FSharpOption<PlcVarSpec> _cons = _pattern_matching_result;
            PlcVarSpec _v = _cons.Value;
            return MapModule.TryFind<string, int>(_v.Name, bMap);
            }

            else
            {
            return null;
            }
        }

        /// <summary>
        /// Same lookup as FindVarSlot, except that variables are matched with PlcIndexVarMatcher
        /// and names are resolved through iMap.
        /// </summary>
        internal static FSharpOption<int> FindVarIndex(FSharpList<PlcVarSpec> vars, FSharpMap<string, int> iMap, string role, string wid)
        {
            FSharpOption<PlcVarSpec> _pattern_matching_result = ListModule.TryFind<PlcVarSpec>(new PlcIndexVarMatcher(role, wid), vars);
            if (_pattern_matching_result != null)
            {
            FSharpOption<PlcVarSpec> _cons = _pattern_matching_result;
            PlcVarSpec _v = _cons.Value;
            return MapModule.TryFind<string, int>(_v.Name, iMap);
            }

            else
            {
            return null;
            }
        }
    }
}
