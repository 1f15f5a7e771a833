/*
 * Provides F# function objects that select, filter and evaluate works and calls while scanning
 * runtime state. All of them read a shared OperatorSession for phases, lookup maps and the call
 * ledger. The main path is WorkHoldLostResolver, which answers for one work id with an optional
 * tuple of a reason label, an optional string and a list of stop terms. It builds the interlock
 * evaluators and call finders below, checks the work's effective interlocks first, then its active
 * calls, then its while guard. It stores each answer in a dictionary passed in at construction, so
 * later lookups of the same id reuse it.
 */
namespace PlantFeatures
{
    internal static partial class ApiRequestFilters
    {
        /// <summary>
        /// Turns a KeyValuePair into a two-item Tuple with the same key and value, so dictionary or
        /// map entries can be fed to F# code that expects tuples.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class PairToTupleConverter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, int>, global::System.Tuple<string, int>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal PairToTupleConverter()
            {
            }

            public override global::System.Tuple<string, int> Invoke(global::System.Collections.Generic.KeyValuePair<string, int> kv)
            {
                return new global::System.Tuple<string, int>(kv.Key, kv.Value);
            }

            /// <summary>
            /// Has no state, so one shared instance serves every caller and no object is allocated
            /// per use.
            /// </summary>
            internal static readonly global::PlantFeatures.ApiRequestFilters.PairToTupleConverter Instance = new global::PlantFeatures.ApiRequestFilters.PairToTupleConverter();
        }

        /// <summary>
        /// A choose-style selector over id/runtime-state entries: it yields Some(key) only when the
        /// state's phase is Phase.Finish and None for every other phase. For example, an entry
        /// ("w1", phase Finish) gives Some "w1" and ("w2", phase Going) gives None.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class FinishedIdSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Runtime.WorkRuntimeState>, global::Microsoft.FSharp.Core.FSharpOption<string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal FinishedIdSelector()
            {
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Runtime.WorkRuntimeState> kv)
            {
                global::Melronor.Core.Phase phase = kv.Value.phaseValue;
                global::Melronor.Core.Phase finish = global::Melronor.Core.Phase.Finish;
                // Phase is compared through F#'s generic equality comparer, so equality is
                // structural rather than by reference.
                if (phase.Equals(finish, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                {
                    return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(kv.Key);
                }

                // Null is how FSharpOption represents None, so callers see this as "not finished,
                // skip".
                return null;
            }

            internal static readonly global::PlantFeatures.ApiRequestFilters.FinishedIdSelector Instance = new global::PlantFeatures.ApiRequestFilters.FinishedIdSelector();
        }

        /// <summary>
        /// Holds the session and answers whether a work id is in any phase other than Going. It is
        /// a plain class with an internal Invoke, so it is called directly as a method rather than
        /// passed around as an FSharpFunc value.
        /// </summary>
        [global::System.Serializable()]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed class NotGoingPredicate
        {
            public global::Melronor.Runtime.OperatorSession Session;

            public NotGoingPredicate(global::Melronor.Runtime.OperatorSession session)
            {
                this.Session = session;
            }

            /// <summary>
            /// Example: a work whose session phase is Ready gives true, and one whose phase is
            /// Going gives false. The phase comes from Session.phase on every call, so the answer
            /// follows the current session state.
            /// </summary>
            internal bool Invoke(string wid)
            {
                global::Melronor.Core.Phase phase = Session.phase(wid);
                global::Melronor.Core.Phase going = global::Melronor.Core.Phase.Going;
                return !phase.Equals(going, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Forwards each string to the wrapped string-to-string function and returns its result
        /// unchanged. It gives the curried adapter below a separate function object to return.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class StringFuncAdapter2 : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal StringFuncAdapter2(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Adapts a curried two-string function. Invoke applies the outer function to the first
        /// string and wraps the resulting string-to-string function in StringFuncAdapter2. Calling
        /// it with "a" and then "b" therefore yields OuterFunc("a")("b"). Each Invoke allocates a
        /// new wrapper.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class CurriedStringFuncAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal CurriedStringFuncAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outerFunc)
            {
                this.OuterFunc = outerFunc;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string first)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> applied = OuterFunc.Invoke(first);
                return new global::PlantFeatures.ApiRequestFilters.StringFuncAdapter2(applied);
            }
        }

        /// <summary>
        /// A two-argument F# function that sends a work and an interlock spec to
        /// TryGetInterlockStop, together with the captured session and scan input. Because it
        /// derives from OptimizedClosures.FSharpFunc, a caller with both arguments gets the direct
        /// Invoke(sw, ilk). Applying only the work, as MilsCallLostFinder does, gives back a
        /// function that waits for the spec.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class InterlockLostEvaluator : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            /// <summary>
            /// The scan input passed unchanged to every TryGetInterlockStop call that this
            /// evaluator makes.
            /// </summary>
            public global::Melronor.Runtime.MilsScanInput input;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal InterlockLostEvaluator(global::Melronor.Runtime.OperatorSession session, global::Melronor.Runtime.MilsScanInput input)
            {
                this.Session = session;
                this.input = input;
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> Invoke(global::Melronor.Ir.IrWork sw, global::Melronor.Ir.IrInterlockSpec ilk)
            {
                return global::PlantFeatures.ApiRequestFilters.TryGetInterlockStop(Session, input, sw, ilk);
            }
        }

        /// <summary>
        /// Takes the work and interlock as one Tuple, which matches the element type of the
        /// effectiveInterlocksByWorkId lists, so it can go straight to ListModule.TryPick. Each
        /// spec is evaluated against the work carried in its own pair.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class TupledInterlockLostEvaluator : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            public global::Melronor.Runtime.MilsScanInput input;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TupledInterlockLostEvaluator(global::Melronor.Runtime.OperatorSession session, global::Melronor.Runtime.MilsScanInput input)
            {
                this.Session = session;
                this.input = input;
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec> tupledArg)
            {
                global::Melronor.Ir.IrWork work = tupledArg.Item1;
                global::Melronor.Ir.IrInterlockSpec spec = tupledArg.Item2;
                return global::PlantFeatures.ApiRequestFilters.TryGetInterlockStop(Session, input, work, spec);
            }
        }

        /// <summary>
        /// Same tupled shape and delegation as TupledInterlockLostEvaluator. MilsCallLostFinder
        /// uses it to scan a call target's effective interlocks with the session and input it was
        /// given.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class PairInterlockLostEvaluator : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            public global::Melronor.Runtime.MilsScanInput input;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal PairInterlockLostEvaluator(global::Melronor.Runtime.OperatorSession session, global::Melronor.Runtime.MilsScanInput input)
            {
                this.Session = session;
                this.input = input;
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec> tupledArg)
            {
                global::Melronor.Ir.IrWork work = tupledArg.Item1;
                global::Melronor.Ir.IrInterlockSpec spec = tupledArg.Item2;
                return global::PlantFeatures.ApiRequestFilters.TryGetInterlockStop(Session, input, work, spec);
            }
        }

        /// <summary>
        /// For one call made by Work, finds the first lost interlock. It checks the call's own
        /// interlockList against the calling work first, then the effective interlocks of the work
        /// the call targets. It returns None when neither list yields a result or when the target
        /// name is not a known work.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class MilsCallLostFinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsCall, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            public global::Melronor.Runtime.MilsScanInput input;

            /// <summary>
            /// A curried interlock evaluator. Invoke partially applies it to Work, so each spec in
            /// the call's interlockList is judged in the context of the calling work.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrInterlockSpec, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>>> evalIlkLost;

            /// <summary>
            /// The calling work. It is fixed per finder, because each finder is built inside
            /// WorkHoldLostResolver for a single work.
            /// </summary>
            public global::Melronor.Ir.IrWork Work;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal MilsCallLostFinder(global::Melronor.Runtime.OperatorSession session, global::Melronor.Runtime.MilsScanInput input, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrInterlockSpec, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>>> evalIlkLost, global::Melronor.Ir.IrWork work)
            {
                this.Session = session;
                this.input = input;
                this.evalIlkLost = evalIlkLost;
                this.Work = work;
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> Invoke(global::Melronor.Runtime.MilsCall mc)
            {
                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrInterlockSpec> interlocks = mc.interlockList;
                // TryPick stops at the first spec for which the evaluator returns Some, so list
                // order decides which reason is reported. For example, with [a; b; c], if a gives
                // None and b gives Some x, the result is x and c is never evaluated.
                global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> callLost = global::Microsoft.FSharp.Collections.ListModule.TryPick<global::Melronor.Ir.IrInterlockSpec, global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>(evalIlkLost.Invoke(Work), interlocks);
                if (callLost != null)
                {
                    // Wraps the found value in a new Some, so the caller receives a fresh option
                    // with the same tuple.
                    return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>.Some(callLost.Value);
                }

                // The call names its target by a string key into worksById. If that name is not in
                // the map, the call adds no further reasons.
                global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> targetOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Ir.IrWork>(mc.targetName, Session.worksById);
                if (targetOpt == null)
                {
                    return null;
                }

                global::Melronor.Ir.IrWork target = targetOpt.Value;
                // Pairs in the target's effective list carry their own work, so those specs are
                // evaluated against that work and not against the calling Work.
                global::PlantFeatures.ApiRequestFilters.PairInterlockLostEvaluator evaluator = new global::PlantFeatures.ApiRequestFilters.PairInterlockLostEvaluator(Session, input);
                global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>>> effectiveOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>>>(target.Id, Session.effectiveInterlocksByWorkId);
                // A target with no entry in effectiveInterlocksByWorkId is treated as having an
                // empty list, and TryPick over an empty list gives None.
                global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>> effective = effectiveOpt != null
                    ? effectiveOpt.Value
                    : global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>>.Empty;
                return global::Microsoft.FSharp.Collections.ListModule.TryPick<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>, global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>(evaluator, effective);
            }
        }

        /// <summary>
        /// Keeps only calls that the ledger knows about and whose phaseName is exactly "Pending" or
        /// "Running". string.Equals is ordinal and case-sensitive, so "running" does not count. A
        /// call with no ledger entry counts as inactive.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class IsActiveCallPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.MilsCall, bool>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal IsActiveCallPredicate(global::Melronor.Runtime.OperatorSession session)
            {
                this.Session = session;
            }

            public override bool Invoke(global::Melronor.Runtime.MilsCall mc)
            {
                global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.MilsCallState> stateOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Runtime.MilsCallState>(mc.identifier, Session.mils.ledger);
                // The empty branch falls through to return false for calls that are missing from
                // the ledger.
                if (stateOpt == null)
                {
                }
                else
                {
                    global::Melronor.Runtime.MilsCallState state = stateOpt.Value;
                    if (string.Equals(state.phaseName, "Pending"))
                    {
                        return true;
                    }

                    return string.Equals(state.phaseName, "Running");
                }

                return false;
            }
        }

        /// <summary>
        /// Decides, per work id, whether a work under hold checks has lost its hold, and why. The
        /// checks run in a fixed order and the first hit wins: the work's effective interlocks,
        /// then interlocks reached through its active calls, then its while guard. An error from
        /// the guard is reported as "UNMEASURED", and a guard that is false is reported as "WHILE".
        /// </summary>
        [global::System.Serializable()]
        internal sealed class WorkHoldLostResolver : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            /// <summary>
            /// A mutable ref cell that is given to GetCachedEmptyInput each time an uncached id is
            /// resolved. It is shared by reference with whoever built this resolver.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.MilsScanInput>> cachedEmptyInputOpt;

            /// <summary>
            /// Memo from work id to resolved result. None results are stored too, so a work found
            /// to be holding is not evaluated again. The dictionary comes from the constructor and
            /// may be shared, and Dictionary has no locking of its own.
            /// </summary>
            public global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>> workHoldLostCache;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal WorkHoldLostResolver(global::Melronor.Runtime.OperatorSession session, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.MilsScanInput>> cachedEmptyInputOpt, global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>> workHoldLostCache)
            {
                this.Session = session;
                this.cachedEmptyInputOpt = cachedEmptyInputOpt;
                this.workHoldLostCache = workHoldLostCache;
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> Invoke(string id)
            {
                // Ids outside worksWithHoldChecks return None at once and are never written to the
                // cache.
                if (!Session.worksWithHoldChecks.Contains(id))
                {
                    return null;
                }

                global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> cached = null;
                // TryGetValue tells an absent key apart from a stored null, so a cached None is
                // returned here rather than being computed again.
                if (workHoldLostCache.TryGetValue(id, out cached))
                {
                    return cached;
                }

                // The input is fetched once per uncached id. The same input then feeds the
                // interlock evaluators, the call finder and the while guard, so all checks see the
                // same scan.
                global::Melronor.Runtime.MilsScanInput input = global::PlantFeatures.ApiRequestFilters.GetCachedEmptyInput(Session, cachedEmptyInputOpt, null);
                global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrInterlockSpec, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>>> evalIlkLost = new global::PlantFeatures.ApiRequestFilters.InterlockLostEvaluator(Session, input);
                // If the id is not in worksWithHoldChecks-approved worksById, the result is None,
                // and that None is still cached below.
                global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> workOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Ir.IrWork>(id, Session.worksById);
                global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> result;
                if (workOpt != null)
                {
                    global::Melronor.Ir.IrWork work = workOpt.Value;
                    global::PlantFeatures.ApiRequestFilters.TupledInterlockLostEvaluator evaluator = new global::PlantFeatures.ApiRequestFilters.TupledInterlockLostEvaluator(Session, input);
                    global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>>> effectiveOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>>>(work.Id, Session.effectiveInterlocksByWorkId);
                    global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>> effective = effectiveOpt != null
                        ? effectiveOpt.Value
                        : global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>>.Empty;
                    // First check: the work's own effective interlocks, in list order, stopping at
                    // the first one that reports a stop.
                    global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> interlockLost = global::Microsoft.FSharp.Collections.ListModule.TryPick<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>, global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>(evaluator, effective);
                    global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> callLost;
                    // Call checks run only when no effective interlock is lost, so an interlock
                    // reason always takes precedence over a call-derived one.
                    if (interlockLost != null)
                    {
                        callLost = null;
                    }
                    else
                    {
                        global::PlantFeatures.ApiRequestFilters.MilsCallLostFinder finder = new global::PlantFeatures.ApiRequestFilters.MilsCallLostFinder(Session, input, evalIlkLost, work);
                        global::PlantFeatures.ApiRequestFilters.IsActiveCallPredicate isActive = new global::PlantFeatures.ApiRequestFilters.IsActiveCallPredicate(Session);
                        global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsCall>> callsOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsCall>>(work.Id, Session.callsByCaller);
                        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsCall> calls = callsOpt != null
                            ? callsOpt.Value
                            : global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.MilsCall>.Empty;
                        // Only active calls are scanned, in the order callsByCaller lists them. A
                        // work with no entry there has no calls to check.
                        callLost = global::Microsoft.FSharp.Collections.ListModule.TryPick<global::Melronor.Runtime.MilsCall, global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>(finder, global::Microsoft.FSharp.Collections.ListModule.Filter<global::Melronor.Runtime.MilsCall>(isActive, calls));
                    }

                    // Combines the two checks with interlock results first. At most one of them is
                    // Some, because callLost is forced to None whenever interlockLost is Some.
                    global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>> lost = interlockLost != null ? interlockLost : callLost;
                    if (lost != null)
                    {
                        result = global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>.Some(lost.Value);
                    }
                    else if (work.WhileExpr == null)
                    {
                        result = null;
                    }
                    else
                    {
                        // TryGuard returns an FSharpResult, and Tag 1 is the Error case. An
                        // evaluation error is therefore reported as "UNMEASURED" instead of being
                        // taken as true or false.
                        global::Microsoft.FSharp.Core.FSharpResult<bool, string> guard = Session.mils.TryGuard(input, work, true, work.WhileExpr);
                        if (guard.Tag == 1)
                        {
                            // The stop terms come from GuardTerms for the same input, work and
                            // expression, turned into operator terms by Session.stopTerms. The
                            // optional middle element is None.
                            result = global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>.Some(new global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>("UNMEASURED", null, Session.stopTerms(Session.mils.GuardTerms(input, work, work.WhileExpr))));
                        }
                        else if (guard.ResultValue)
                        {
                            // The guard evaluated to true, so the while condition still holds and
                            // nothing is lost.
                            result = null;
                        }
                        else
                        {
                            // The guard evaluated to false. For example, a work with no lost
                            // interlocks, no active calls and a while expression that is false
                            // gives Some("WHILE", None, terms).
                            result = global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>>.Some(new global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm>>("WHILE", null, Session.stopTerms(Session.mils.GuardTerms(input, work, work.WhileExpr))));
                        }
                    }
                }
                else
                {
                    result = null;
                }

                // Every computed result, including None, is cached under the original id before it
                // is returned.
                workHoldLostCache[id] = result;
                return result;
            }
        }

        /// <summary>
        /// Passes a work id to Session.faulted and returns its answer, so the check can be used as
        /// an F# function value, for example in list filters.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class FaultedWorkPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal FaultedWorkPredicate(global::Melronor.Runtime.OperatorSession session)
            {
                this.Session = session;
            }

            public override bool Invoke(string irId)
            {
                return Session.faulted(irId);
            }
        }

        /// <summary>
        /// True only when the work's session phase equals Phase.Going. This is the exact opposite
        /// of NotGoingPredicate, but in FSharpFunc form.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class IsGoingPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal IsGoingPredicate(global::Melronor.Runtime.OperatorSession session)
            {
                this.Session = session;
            }

            public override bool Invoke(string id)
            {
                global::Melronor.Core.Phase phase = Session.phase(id);
                global::Melronor.Core.Phase going = global::Melronor.Core.Phase.Going;
                return phase.Equals(going, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// True only when the work's session phase equals Phase.Ready, read fresh from the session
        /// on each call.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class IsReadyPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal IsReadyPredicate(global::Melronor.Runtime.OperatorSession session)
            {
                this.Session = session;
            }

            public override bool Invoke(string id)
            {
                global::Melronor.Core.Phase phase = Session.phase(id);
                global::Melronor.Core.Phase ready = global::Melronor.Core.Phase.Ready;
                return phase.Equals(ready, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Tests membership in the captured HashSet using that set's own comparer. The field holds
        /// a reference to the set, so items added to or removed from it later change the answers.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class SetMembershipPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::System.Collections.Generic.HashSet<string> items;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal SetMembershipPredicate(global::System.Collections.Generic.HashSet<string> items)
            {
                this.items = items;
            }

            public override bool Invoke(string item)
            {
                return items.Contains(item);
            }
        }

        /// <summary>
        /// True only when the work has an entry in Session.workMode that differs from Session.mode,
        /// using ordinal comparison. For example, an entry of "Manual" while the session mode is
        /// "Auto" gives true. A work with no entry gives false.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class WorkModeMismatchPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::Melronor.Runtime.OperatorSession Session;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal WorkModeMismatchPredicate(global::Melronor.Runtime.OperatorSession session)
            {
                this.Session = session;
            }

            public override bool Invoke(string id)
            {
                global::Microsoft.FSharp.Core.FSharpOption<string> modeOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, string>(id, Session.workMode);
                // The empty branch falls through to return false, so works without a recorded mode
                // are never reported as mismatched.
                if (modeOpt == null)
                {
                }
                else
                {
                    return !string.Equals(modeOpt.Value, Session.mode);
                }

                return false;
            }
        }

        /// <summary>
        /// Forwards each string to the wrapped string-to-string function and returns its result
        /// unchanged.
        /// </summary>
        [global::System.Serializable()]
        internal sealed class StringEndoWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal StringEndoWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }
    }
}
