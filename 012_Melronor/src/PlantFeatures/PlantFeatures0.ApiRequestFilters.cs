/*
 * Builds the F# closure objects an operator session uses to pick out works and requests and to
 * decide whether an api request may start. Filters are FSharpFunc predicates over IrWork or
 * OperatorRequest. Checks are unit thunks returning an optional (code, message); null means pass,
 * and Some means refusal with a code such as ESTOP, FAULT, MODE, BUSY or NOT_AT_ORIGIN.
 * CheckAdapter widens these to the (code, message, stop terms) shape that GuardCheck returns, and
 * IdentityCheck runs any thunk of that shape. Most closures hold the OperatorSession and read its
 * state when invoked, not when built. The StringFunc binder and adapter chains let curried printf
 * formatters take one string per call.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using Unit = Microsoft.FSharp.Core.Unit;
using Melronor.Runtime;
using System;

namespace PlantFeatures
{
    internal static partial class ApiRequestFilters
    {
        internal sealed partial class ActiveTargetFilter
            : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// Accepts a work only when its SystemKind is PassiveSystem, it counts as a target, and
            /// it is either in the Going phase or listed in the session's estopSuspendedWorks. Any
            /// other kind returns false before any target or phase lookup.
            /// </summary>
            public override bool Invoke(IrWork work)
            {
                SystemKind kind = work.SystemKind;

                SystemKind passive = SystemKind.PassiveSystem;

                // F#'s generic equality comparer is used, so the test follows SystemKind's own
                // equality rather than reference identity.
                if (kind.Equals(passive, LanguagePrimitives.GenericEqualityComparer))
                {
                    bool isTarget;

                    // A work whose SystemName equals the device string is a target without
                    // consulting the list. string.Equals is ordinal and case-sensitive, and two
                    // nulls compare equal.
                    if (string.Equals(work.SystemName, this.device))
                    {
                        isTarget = true;
                    }
                    else
                    {
                        string id = work.Id;

                        // Otherwise membership in the targets list decides, with the work's Id
                        // passed as both arguments.
                        isTarget = ApiRequestFilters.ContainsValue2<string>(id, id, this.targets);
                    }

                    if (isTarget)
                    {
                        // The phase is looked up by work Id on the session, and only for works
                        // already known to be targets.
                        Phase phase = this.@this.phase(work.Id);

                        Phase going = Phase.Going;

                        if (phase.Equals(going, LanguagePrimitives.GenericEqualityComparer))
                        {
                            return true;
                        }

                        // A target that is not Going still passes while its Id is in
                        // estopSuspendedWorks, so a work in that set stays selected whatever its
                        // phase.
                        return this.@this.estopSuspendedWorks.Contains(work.Id);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Predicate over work Ids that tests membership in the captured targets list.
        /// RunningTargetFilter builds one per call and hands it to ListModule.Exists.
        /// </summary>
        [Serializable]
        internal sealed class TargetMembership
            : FSharpFunc<string, bool>
        {
            public FSharpList<string> targets;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TargetMembership(FSharpList<string> targets)
            {
                this.targets = targets;
            }

            public override bool Invoke(string id)
            {
                // ContainsId2 receives the id twice, mirroring the ContainsValue2 call in
                // ActiveTargetFilter.
                return ApiRequestFilters.ContainsId2<string>(id, id, this.targets);
            }
        }

        /// <summary>
        /// Selects requests whose status is RUNNING or HELD and whose api's round works include at
        /// least one Id from targets.
        /// </summary>
        [Serializable]
        internal sealed class RunningTargetFilter
            : FSharpFunc<OperatorRequest, bool>
        {
            internal RunningTargetFilter(OperatorSession @this, FSharpList<string> targets)
            {
                this.@this = @this;
                this.targets = targets;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public FSharpList<string> targets;

            public override bool Invoke(OperatorRequest request)
            {
                // Status strings are compared exactly, so any other status, including a different
                // casing, is rejected before roundWorks is called.
                if (string.Equals(request.StatusField, "RUNNING") || string.Equals(request.StatusField, "HELD"))
                {
                    // Exists stops at the first matching work. An empty round-works list gives
                    // false.
                    return ListModule.Exists<string>(new ApiRequestFilters.TargetMembership(this.targets), this.@this.roundWorks(request.apiField));
                }

                return false;
            }
        }

        /// <summary>
        /// Widens a check that returns an optional (code, message) into one that returns (code,
        /// message, stop terms). This lets two-field checks sit beside GuardCheck, whose result
        /// already carries a list of OperatorStopTerm.
        /// </summary>
        [Serializable]
        internal sealed class CheckAdapter<TCode, TMessage, TTerm>
            : FSharpFunc<Unit, FSharpOption<Tuple<TCode, TMessage, FSharpList<TTerm>>>>
        {
            public FSharpFunc<Unit, FSharpOption<Tuple<TCode, TMessage>>> check;

            [System.Diagnostics.DebuggerNonUserCode]
            internal CheckAdapter(FSharpFunc<Unit, FSharpOption<Tuple<TCode, TMessage>>> check)
            {
                this.check = check;
            }

            public override FSharpOption<Tuple<TCode, TMessage, FSharpList<TTerm>>> Invoke(Unit unit)
            {
                // F# represents unit as null, so null is the unit argument here.
                FSharpOption<Tuple<TCode, TMessage>> result = this.check.Invoke(null);

                // A null option is F# None. The wrapped check passed, so the adapted check passes
                // too.
                if (result == null)
                {
                    return null;
                }

                Tuple<TCode, TMessage> pair = result.Value;

                // Adapted checks always carry an empty stop-term list. For example, Some("ESTOP",
                // "emergency stop is latched") becomes Some("ESTOP", "emergency stop is latched",
                // []).
                return new FSharpOption<Tuple<TCode, TMessage, FSharpList<TTerm>>>(new Tuple<TCode, TMessage, FSharpList<TTerm>>(pair.Item1, pair.Item2, FSharpList<TTerm>.Empty));
            }
        }

        /// <summary>
        /// Refuses with code ESTOP while the session's estopLatched flag is set.
        /// </summary>
        [Serializable]
        internal sealed class EstopLatchedCheck
            : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            internal EstopLatchedCheck(OperatorSession @this)
            {
                this.@this = @this;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                // The flag is read on every call, so a check built earlier still sees the
                // session's current state.
                if (this.@this.estopLatched)
                {
                    return new FSharpOption<Tuple<string, string>>(new Tuple<string, string>("ESTOP", "emergency stop is latched"));
                }

                return null;
            }
        }

        /// <summary>
        /// Refuses with code FAULT while the session reports any fault, and lists all faults in the
        /// message.
        /// </summary>
        [Serializable]
        internal sealed class FaultsCheck
            : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            internal FaultsCheck(OperatorSession @this)
            {
                this.@this = @this;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                // faults() is called afresh each time the check runs, not captured at
                // construction.
                FSharpList<string> faults = this.@this.faults();

                // In an F# list only the empty list has a null tail, so this is the emptiness
                // test, and an empty fault list passes.
                if (faults.TailOrNull == null)
                {
                    return null;
                }

                // Faults are joined with comma and space. For example, faults ["A"; "B"] yield
                // ("FAULT", "fault on A, B").
                return new FSharpOption<Tuple<string, string>>(
                    new Tuple<string, string>("FAULT", "fault on " + string.Join<string>(", ", faults)));
            }
        }

        /// <summary>
        /// Last link of the three-argument formatter chain. It forwards the final string to the
        /// innermost curried function and returns the finished message.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapter3
            : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter3(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class StringFuncBinder
            : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncBinder(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the second argument to the inner curried function and wraps what remains in
            /// StringFuncAdapter3.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = this.Inner.Invoke(value);
                return new ApiRequestFilters.StringFuncAdapter3(next);
            }
        }

        [Serializable]
        internal sealed class StringFuncBinder3
            : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncBinder3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Consumes the first of three arguments and hands the rest to StringFuncBinder.
            /// Invoke(a).Invoke(b).Invoke(c) therefore fills the three %s slots in order.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                var next = this.Inner.Invoke(value);
                return new ApiRequestFilters.StringFuncBinder(next);
            }
        }

        /// <summary>
        /// Mode check for one api. It passes when the session's mode equals wanted and otherwise
        /// refuses with code MODE.
        /// </summary>
        [Serializable]
        internal sealed class ApiBindingFinder
            : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            internal ApiBindingFinder(HmiApiBinding api, string wanted, OperatorSession @this)
            {
                this.api = api;
                this.wanted = wanted;
                this.@this = @this;
            }

            public HmiApiBinding api;

            public string wanted;

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                // The comparison is ordinal, so a mode that differs only in case is refused.
                if (!string.Equals(this.@this.mode, this.wanted))
                {
                    // The three %s slots take the session mode, the api's Role and wanted, in that
                    // order. With mode "A", Role "R" and wanted "B", the message is "mode is A, R
                    // api needs B".
                    return new FSharpOption<Tuple<string, string>>(new Tuple<string, string>("MODE", new ApiRequestFilters.StringFuncBinder3(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("mode is %s, %s api needs %s"))).Invoke(this.@this.mode).Invoke(api.Role).Invoke(this.wanted)));
                }

                return null;
            }
        }

        /// <summary>
        /// Final link of the two-argument chain used by BusyRunningCheck. It returns the formatted
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapter22
            : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter22(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class StringFuncBinder2
            : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncBinder2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Binds the first of two format arguments and wraps the remaining function in
            /// StringFuncAdapter22.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = this.Inner.Invoke(value);
                return new ApiRequestFilters.StringFuncAdapter22(next);
            }
        }

        /// <summary>
        /// Refuses with BUSY while activelyRunning() reports a request. Unlike BusyOrHeldCheck, it
        /// does not look at running() or at estopSuspendedWorks.
        /// </summary>
        [Serializable]
        internal sealed class BusyRunningCheck
            : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            internal BusyRunningCheck(OperatorSession @this)
            {
                this.@this = @this;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                FSharpOption<OperatorRequest> active = this.@this.activelyRunning();

                if (active != null)
                {
                    OperatorRequest request = active.Value;

                    // The two slots take the request's api Name, then its request id. For example,
                    // Name "N" and id "7" give "N is running (7)".
                    return new FSharpOption<Tuple<string, string>>(new Tuple<string, string>("BUSY", new ApiRequestFilters.StringFuncBinder2(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s is running (%s)"))).Invoke(request.apiField.Name).Invoke(request.requestIdField)));
                }

                return null;
            }
        }

        /// <summary>
        /// Final link of the chain that formats BusyOrHeldCheck's running message.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapter32
          : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter32(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class StringFuncBinder4
            : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncBinder4(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Binds the api name and wraps the rest in StringFuncAdapter32, which then takes the
            /// request id.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = this.Inner.Invoke(value);
                return new ApiRequestFilters.StringFuncAdapter32(next);
            }
        }

        /// <summary>
        /// Final link of the chain that formats BusyOrHeldCheck's held message.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapter4
            : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter4(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class StringFuncBinder5
            : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncBinder5(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Binds the api name and wraps the rest in StringFuncAdapter4, which then takes the
            /// request id.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = this.Inner.Invoke(value);
                return new ApiRequestFilters.StringFuncAdapter4(next);
            }
        }

        /// <summary>
        /// A stricter busy check than BusyRunningCheck. It tests activelyRunning(), then running(),
        /// then estopSuspendedWorks, and returns the first refusal it finds.
        /// </summary>
        [Serializable]
        internal sealed class BusyOrHeldCheck
            : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            internal BusyOrHeldCheck(OperatorSession @this)
            {
                this.@this = @this;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                FSharpOption<OperatorRequest> active = this.@this.activelyRunning();

                // This test comes first, so when activelyRunning() reports a request, its running
                // message wins over any held message.
                if (active != null)
                {
                    OperatorRequest request = active.Value;

                    return new FSharpOption<Tuple<string, string>>(new Tuple<string, string>("BUSY", new ApiRequestFilters.StringFuncBinder4(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s is running (%s)"))).Invoke(request.apiField.Name).Invoke(request.requestIdField)));
                }

                // running() is consulted only when nothing is actively running. The message treats
                // the request it returns as held and names release, cancel or home as ways to
                // clear it.
                FSharpOption<OperatorRequest> held = this.@this.running();

                if (held != null)
                {
                    OperatorRequest request = held.Value;

                    return new FSharpOption<Tuple<string, string>>(new Tuple<string, string>("BUSY", new ApiRequestFilters.StringFuncBinder5(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s is held (%s); release, cancel or home first"))).Invoke(request.apiField.Name).Invoke(request.requestIdField)));
                }

                // Even with no request reported, a non-empty estopSuspendedWorks set still blocks.
                // The message is fixed and names no request id.
                if (this.@this.estopSuspendedWorks.Count > 0)
                {
                    return new FSharpOption<Tuple<string, string>>(new Tuple<string, string>("BUSY", "interrupted execution is still held; cancel or home first"));
                }

                return null;
            }
        }

        /// <summary>
        /// Passes when originForApi is true for the captured api. Otherwise it refuses with
        /// NOT_AT_ORIGIN and a fixed message that does not name the device.
        /// </summary>
        [Serializable]
        internal sealed class OriginCheck : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            internal OriginCheck(OperatorSession @this, HmiApiBinding api)
            {
                this.@this = @this;
                this.api = api;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public HmiApiBinding api;

            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                if (this.@this.originForApi(this.api))
                {
                    return null;
                }

                return new FSharpOption<Tuple<string, string>>(new Tuple<string, string>("NOT_AT_ORIGIN", "a device is not at its origin"));
            }
        }

        /// <summary>
        /// Returns guardOf(api) unchanged. That result already has the three-field shape with stop
        /// terms, so it needs no CheckAdapter.
        /// </summary>
        [Serializable]
        internal sealed class GuardCheck
            : FSharpFunc<Unit, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>
        {
            internal GuardCheck(OperatorSession @this, HmiApiBinding api)
            {
                this.@this = @this;
                this.api = api;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public HmiApiBinding api;

            public override FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> Invoke(Unit unit)
            {
                return this.@this.guardOf(this.api);
            }
        }

        /// <summary>
        /// Runs a three-field check thunk by passing unit, and returns its result as is. It holds
        /// no state, so the shared Instance can serve every caller.
        /// </summary>
        [Serializable]
        internal sealed class IdentityCheck
            : FSharpFunc<FSharpFunc<Unit, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal IdentityCheck()
            {
            }

            public override FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> Invoke(FSharpFunc<Unit, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>> check)
            {
                // Unit is passed as null, the F# representation of ().
                return check.Invoke(null);
            }

            internal static readonly ApiRequestFilters.IdentityCheck Instance = new ApiRequestFilters.IdentityCheck();
        }

        /// <summary>
        /// Refuses with ESTOP while the session's estopSwitch flag is set. It shares the code with
        /// EstopLatchedCheck but reads a different flag and gives its own message.
        /// </summary>
        [Serializable]
        internal sealed class EstopSwitchCheck
            : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            internal EstopSwitchCheck(OperatorSession @this)
            {
                this.@this = @this;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                if (this.@this.estopSwitch)
                {
                    return new FSharpOption<Tuple<string, string>>(new Tuple<string, string>("ESTOP", "the emergency stop switch is still pressed"));
                }

                return null;
            }
        }

        /// <summary>
        /// Selects RUNNING or HELD requests whose api has the same Flow as the captured api.
        /// </summary>
        [Serializable]
        internal sealed class ApiFlowFilter
            : FSharpFunc<OperatorRequest, bool>
        {
            public HmiApiBinding api;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ApiFlowFilter(HmiApiBinding api)
            {
                this.api = api;
            }

            public override bool Invoke(OperatorRequest request)
            {
                if (string.Equals(request.StatusField, "RUNNING") || string.Equals(request.StatusField, "HELD"))
                {
                    // Flow strings are compared ordinally. Two null Flows count as equal.
                    return string.Equals(request.apiField.Flow, this.api.Flow);
                }

                return false;
            }
        }

        /// <summary>
        /// Final link of a two-argument formatter chain. It returns the formatted string.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapter5
          : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncAdapter5(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class StringFuncBinder6
            : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringFuncBinder6(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Binds the first of two format arguments and wraps the rest in StringFuncAdapter5.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = this.Inner.Invoke(value);
                return new ApiRequestFilters.StringFuncAdapter5(next);
            }
        }

        [Serializable]
        internal sealed partial class ApiSessionCheck
            : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            /// <summary>
            /// Captures the session and the api whose live request is checked when the thunk runs.
            /// </summary>
            internal ApiSessionCheck(OperatorSession @this, HmiApiBinding api)
            {
                this.@this = @this;
                this.api = api;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public OperatorSession @this;

            public HmiApiBinding api;
            /// <summary>Refuses while the api already has a live request.</summary>
            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                // liveOf is asked only about the captured api.
                FSharpOption<OperatorRequest> live = this.@this.liveOf(this.api);
                if (live != null)
                    return new FSharpOption<Tuple<string, string>>(new Tuple<string, string>("BUSY", this.api.Name + " is running (" + live.Value.requestIdField + ")"));
                // Null is F# None, so the check passes when liveOf reports nothing.
                return null;
            }
        }
    }
}
