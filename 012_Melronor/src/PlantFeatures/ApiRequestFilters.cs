/*
 * Helpers for an operator session that decide whether a scan must stop, plus the small function
 * objects the session hands to F# collection functions. Guard terms are classified by how they
 * test a signal. Interlocks are evaluated through the session's mils guard evaluator, and an
 * evaluation error is reported rather than ignored. Checks are tried in list order, and the first
 * one that yields a stop tuple wins. The nested FSharpFunc subclasses are selectors and predicates
 * over works, calls, API bindings, scoped variables and observes; stateless ones share a static
 * Instance, while the rest carry the session or a captured value in a field and read session maps
 * such as worksById, effectiveInterlocksByWorkId, displayedId and variables at call time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;

namespace PlantFeatures
{
    internal static partial class ApiRequestFilters
    {
        // Classifies a guard term: "lost" when the term itself is a signal reference, "present"/"lost" for a
        // signal compared (== / !=) against a boolean literal, "present" for "not <signal>", otherwise "unmet".
        internal static string ResolveGuardStatus(OperatorSession @this, MilsGuardTerm term, Unit unitVar)
        {
            // Only the term's expression is inspected; the session is used solely to decide what
            // counts as a signal reference.
            ScalarExpression expression = term.term;
            if (IsSignalReference(@this, expression))
            {
                return "lost";
            }

            // Handles either operand order, so both "sig == true" and "true == sig" are
            // recognised; comparisons whose operands are neither a signal nor a boolean literal
            // fall through to the later checks.
            if (expression is ScalarExpression.ScalarBinary binary
                && (string.Equals(binary.Item1, "==") || string.Equals(binary.Item1, "!=")))
            {
                bool? enabled = null;
                if (binary.Item3 is ScalarExpression.ScalarLiteral rightLiteral
                    && rightLiteral.Item is ScalarValue.BooleanValue rightValue
                    && IsSignalReference(@this, binary.Item2))
                {
                    enabled = rightValue.Item;
                }
                else if (binary.Item2 is ScalarExpression.ScalarLiteral leftLiteral
                    && leftLiteral.Item is ScalarValue.BooleanValue leftValue
                    && IsSignalReference(@this, binary.Item3))
                {
                    enabled = leftValue.Item;
                }

                if (enabled.HasValue)
                {
                    // Worked example: "sig == false" gives enabled=false and breached=false, so
                    // "present"; "sig != false" gives breached=!false=true, so "lost".
                    bool breached = string.Equals(binary.Item1, "==") ? enabled.Value : !enabled.Value;
                    return breached ? "lost" : "present";
                }
            }

            if (expression is ScalarExpression.ScalarUnary unary
                && string.Equals(unary.Item1, "not")
                && IsSignalReference(@this, unary.Item2))
            {
                return "present";
            }

            return "unmet";
        }

        /// <summary>
        /// Adds nothing when wid is not a key of worksById, so unknown ids are silently skipped;
        /// the HashSet drops repeated (system, flow) pairs.
        /// </summary>
        internal static void CollectFlowPairs(OperatorSession @this, HashSet<Tuple<string, string>> flows, string wid)
        {
            OperatorSession session = @this;
            FSharpOption<IrWork> w = MapModule.TryFind<string, IrWork>(wid, session.worksById);
            if (w != null)
            {
                IrWork work = w.Value;
                SystemKind kind = work.SystemKind;
                SystemKind passive = SystemKind.PassiveSystem;
                // Same condition as PassiveFlowPredicate: only passive-system works with a
                // non-empty flow name contribute a pair.
                if (kind.Equals(passive, LanguagePrimitives.GenericEqualityComparer) && !string.Equals(work.FlowName, ""))
                {
                    flows.Add(new Tuple<string, string>(work.SystemName, work.FlowName));
                }
            }
        }

        /// <summary>
        /// Builds the guard terms for the work and optional expression through session.mils, then
        /// converts them with the session's stopTerms.
        /// </summary>
        internal static FSharpList<OperatorStopTerm> GetStopTerms(OperatorSession @this, IrWork work, MilsScanInput input, FSharpOption<string> expression)
        {
            OperatorSession session = @this;
            return session.stopTerms(session.mils.GuardTerms(input, work, expression));
        }

        // One safety interlock, evaluated against the observed state; an evaluation error counts as unmeasured.
        // Returns Some (tag, breach, terms) if the scan must be stopped, None otherwise.
        internal static FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> EvaluateInterlock(OperatorSession @this, MilsScanInput input, IrWork sw, IrInterlockSpec ilk)
        {
            OperatorSession session = @this;
            FSharpOption<string> expression = FSharpOption<string>.Some(ilk.Expr);
            // The terms are computed before the guard is evaluated, so the false case and the
            // error case both report the same term list.
            FSharpList<OperatorStopTerm> items = session.stopTerms(session.mils.GuardTerms(input, sw, expression));
            FSharpResult<bool, string> guardResult = session.mils.TryGuard(input, sw, true, expression);
            if (guardResult.Tag == FSharpResult<bool, string>.Tags.Ok)
            {
                if (!guardResult.ResultValue)
                {
                    FSharpOption<string> reasonOpt = ilk.ReasonOpt;
                    string breach;
                    // A null or whitespace-only reason falls back to the shorter message; e.g.
                    // SourceExpr "p < 10" with reason "overpressure" yields "interlock p < 10 is
                    // false (overpressure)".
                    if (reasonOpt != null && !string.IsNullOrWhiteSpace(reasonOpt.Value))
                    {
                        breach = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("interlock %s is false (%s)")).Invoke(ilk.SourceExpr).Invoke(reasonOpt.Value);
                    }
                    else
                    {
                        breach = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("interlock %s is false")).Invoke(ilk.SourceExpr);
                    }
                    return FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>.Some(new Tuple<string, string, FSharpList<OperatorStopTerm>>("INTERLOCK", breach, items));
                }
                // A null FSharpOption is F# None: the interlock held, so this interlock does not
                // stop the scan.
                return null;
            }
            else
            {
                // An error result still stops the scan, with the message prefixed "unmeasured: "
                // instead of being treated as a pass.
                string reason = guardResult.ErrorValue;
                return FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>.Some(new Tuple<string, string, FSharpList<OperatorStopTerm>>("INTERLOCK", $"unmeasured: {reason}", items));
            }
        }

        /// <summary>
        /// Walks the F# list cell by cell; the empty list is the cell whose TailOrNull is null, so
        /// each real element is compared by ordinal string equality and an empty list returns
        /// false.
        /// </summary>
        internal static bool ContainsValue2<T>(string value, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(value, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }

            return false;
        }

        /// <summary>
        /// Same walk as ContainsValue2, comparing id against each element; the first match returns
        /// true.
        /// </summary>
        internal static bool ContainsId2<T>(string id, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(id, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }

            return false;
        }

        /// <summary>
        /// Wraps a check that yields only (tag, reason) so it fits the three-element shape
        /// FirstFailedCheck expects.
        /// </summary>
        internal static FSharpFunc<Unit, FSharpOption<Tuple<TTag, TReason, FSharpList<TTerm>>>> CreateCheck<TTag, TReason, TTerm>(FSharpFunc<Unit, FSharpOption<Tuple<TTag, TReason>>> check)
        {
            return new CheckAdapter<TTag, TReason, TTerm>(check);
        }

        /// <summary>
        /// Captures the binding, the wanted value and the session in an ApiBindingFinder, which
        /// runs as a deferred check when invoked with unit.
        /// </summary>
        internal static FSharpFunc<Unit, FSharpOption<Tuple<string, string>>> CreateApiFinder(OperatorSession @this, HmiApiBinding api, string wanted)
        {
            OperatorSession session = @this;
            return new ApiBindingFinder(api, wanted, session);
        }

        /// <summary>
        /// List.tryPick applies the chooser to each check in order and stops at the first Some, so
        /// later checks are never run; an empty list or all-None results give None.
        /// </summary>
        internal static FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> FirstFailedCheck(FSharpList<FSharpFunc<Unit, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>> checks)
        {
            return ListModule.TryPick<FSharpFunc<Unit, FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>>>, Tuple<string, string, FSharpList<OperatorStopTerm>>>(
                IdentityCheck.Instance,
                checks);
        }

        /// <summary>
        /// Pairs each work with its Id, the shape needed to build a map keyed by work id;
        /// stateless, so the single Instance is shared.
        /// </summary>
        [Serializable]
        internal sealed class WorkByIdSelector : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            internal WorkByIdSelector()
            {
            }

            public override Tuple<string, IrWork> Invoke(IrWork w)
            {
                return new Tuple<string, IrWork>(w.Id, w);
            }

            internal static readonly WorkByIdSelector Instance = new WorkByIdSelector();
        }

        /// <summary>
        /// Projects a work to its (system, flow) pair.
        /// </summary>
        [Serializable]
        internal sealed class SystemFlowSelector : FSharpFunc<IrWork, Tuple<string, string>>
        {
            internal SystemFlowSelector()
            {
            }

            public override Tuple<string, string> Invoke(IrWork w)
            {
                return new Tuple<string, string>(w.SystemName, w.FlowName);
            }

            internal static readonly SystemFlowSelector Instance = new SystemFlowSelector();
        }

        /// <summary>
        /// True for any flow name other than the empty string.
        /// </summary>
        [Serializable]
        internal sealed class HasFlowNamePredicate : FSharpFunc<IrWork, bool>
        {
            internal HasFlowNamePredicate()
            {
            }

            public override bool Invoke(IrWork w)
            {
                return !string.Equals(w.FlowName, "");
            }

            internal static readonly HasFlowNamePredicate Instance = new HasFlowNamePredicate();
        }

        /// <summary>
        /// Produces the same (SystemName, FlowName) pair as SystemFlowSelector.
        /// </summary>
        [Serializable]
        internal sealed class SystemFlowKeySelector : FSharpFunc<IrWork, Tuple<string, string>>
        {
            internal SystemFlowKeySelector()
            {
            }

            public override Tuple<string, string> Invoke(IrWork w)
            {
                return new Tuple<string, string>(w.SystemName, w.FlowName);
            }

            internal static readonly SystemFlowKeySelector Instance = new SystemFlowKeySelector();
        }

        /// <summary>
        /// Matches only passive-system works with a non-empty flow name, the same rule
        /// CollectFlowPairs applies to a single work id.
        /// </summary>
        [Serializable]
        internal sealed class PassiveFlowPredicate : FSharpFunc<IrWork, bool>
        {
            internal PassiveFlowPredicate()
            {
            }

            public override bool Invoke(IrWork w)
            {
                SystemKind kind = w.SystemKind;
                SystemKind passive = SystemKind.PassiveSystem;
                if (kind.Equals(passive, LanguagePrimitives.GenericEqualityComparer))
                {
                    return !string.Equals(w.FlowName, "");
                }
                return false;
            }

            internal static readonly PassiveFlowPredicate Instance = new PassiveFlowPredicate();
        }

        /// <summary>
        /// Projects a call to its caller name.
        /// </summary>
        [Serializable]
        internal sealed class CallNameSelector : FSharpFunc<MilsCall, string>
        {
            internal CallNameSelector()
            {
            }

            public override string Invoke(MilsCall c)
            {
                return c.callerName;
            }

            internal static readonly CallNameSelector Instance = new CallNameSelector();
        }

        /// <summary>
        /// Pairs a call with its identifier, so calls can be keyed by identifier.
        /// </summary>
        [Serializable]
        internal sealed class CallKeySelector : FSharpFunc<MilsCall, Tuple<string, MilsCall>>
        {
            internal CallKeySelector()
            {
            }

            public override Tuple<string, MilsCall> Invoke(MilsCall c)
            {
                return new Tuple<string, MilsCall>(c.identifier, c);
            }

            internal static readonly CallKeySelector Instance = new CallKeySelector();
        }

        /// <summary>
        /// Pairs a work id with the watchdog time in milliseconds that CodegenEngine computes for
        /// that work.
        /// </summary>
        [Serializable]
        internal sealed class WorkWatchdogSelector : FSharpFunc<IrWork, Tuple<string, int>>
        {
            internal WorkWatchdogSelector()
            {
            }

            public override Tuple<string, int> Invoke(IrWork w)
            {
                return new Tuple<string, int>(w.Id, CodegenEngine.getWorkWatchdogMs(w));
            }

            internal static readonly WorkWatchdogSelector Instance = new WorkWatchdogSelector();
        }

        /// <summary>
        /// Pairs a work id with the interlocks IrSafetyInterlock reports as effective for that work
        /// in the session's IR.
        /// </summary>
        [Serializable]
        internal sealed class EffectiveInterlocksSelector : FSharpFunc<IrWork, Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>>
        {
            /// <summary>
            /// Has no constructor, so this field must be assigned before Invoke runs or the IR
            /// lookup dereferences null.
            /// </summary>
            public OperatorSession @this;

            public override Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> Invoke(IrWork w)
            {
                return new Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(w.Id, IrSafetyInterlock.effectiveWorkInterlocks(this.@this.ir, w));
            }
        }

        /// <summary>
        /// Keeps API bindings whose owner system equals the plan's controller, compared ordinally
        /// and case-sensitively.
        /// </summary>
        [Serializable]
        internal sealed class ControllerOwnedApiPredicate : FSharpFunc<HmiApiBinding, bool>
        {
            public OperatorSession @this;

            public override bool Invoke(HmiApiBinding api)
            {
                return string.Equals(api.OwnerSystem, this.@this.plan.Controller);
            }
        }

        /// <summary>
        /// Decides whether a call involves any interlock, first through its own list and then
        /// through its target work.
        /// </summary>
        [Serializable]
        internal sealed class PendingInterlockCallPredicate : FSharpFunc<MilsCall, bool>
        {
            public OperatorSession @this;

            public override bool Invoke(MilsCall mc)
            {
                // A non-empty interlockList on the call itself is enough, so the target lookup is
                // skipped.
                if (mc.interlockList.TailOrNull != null)
                {
                    return true;
                }

                FSharpOption<IrWork> target = MapModule.TryFind<string, IrWork>(mc.targetName, this.@this.worksById);
                // A target name that is not in worksById means no interlocks can be found, so
                // false.
                if (target == null)
                {
                    return false;
                }

                // Looks up by the found work's Id, not by targetName; a missing entry counts as an
                // empty list, so a target without effective interlocks gives false.
                FSharpOption<FSharpList<Tuple<IrWork, IrInterlockSpec>>> found = MapModule.TryFind<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(target.Value.Id, this.@this.effectiveInterlocksByWorkId);
                FSharpList<Tuple<IrWork, IrInterlockSpec>> interlocks = found != null ? found.Value : FSharpList<Tuple<IrWork, IrInterlockSpec>>.Empty;
                return interlocks.TailOrNull != null;
            }
        }

        /// <summary>
        /// Binds a variable environment once so expressions can be evaluated repeatedly against it;
        /// failures come back as an Error result rather than an exception from this wrapper.
        /// </summary>
        [Serializable]
        internal sealed class EnvironmentEvaluator : FSharpFunc<ScalarExpression, FSharpResult<ScalarValue, TypedInputError>>
        {
            public FSharpMap<string, ScalarValue> environment;

            internal EnvironmentEvaluator(FSharpMap<string, ScalarValue> environment)
            {
                this.environment = environment;
            }

            public override FSharpResult<ScalarValue, TypedInputError> Invoke(ScalarExpression expression)
            {
                return TypedInput.evaluate(environment, expression);
            }
        }

        /// <summary>
        /// Membership test against a captured set of names.
        /// </summary>
        [Serializable]
        internal sealed class NameSetMembership : FSharpFunc<string, bool>
        {
            public FSharpSet<string> names;

            internal NameSetMembership(FSharpSet<string> names)
            {
                this.names = names;
            }

            public override bool Invoke(string name)
            {
                return names.Contains(name);
            }
        }

        /// <summary>
        /// Strictly greater than: with afterScan 5, a directive at scan 5 is rejected and one at
        /// scan 6 is kept.
        /// </summary>
        [Serializable]
        internal sealed class ScanAfterDirectivePredicate : FSharpFunc<PlcStepDirective, bool>
        {
            public int afterScan;

            internal ScanAfterDirectivePredicate(int afterScan)
            {
                this.afterScan = afterScan;
            }

            public override bool Invoke(PlcStepDirective d)
            {
                return d.scanValue > afterScan;
            }
        }

        /// <summary>
        /// Gives None for units the session reports as at the origin and Some device otherwise, so
        /// choosing over units yields only the devices of the other units.
        /// </summary>
        [Serializable]
        internal sealed class RemoteUnitDeviceSelector : FSharpFunc<HmiUnit, FSharpOption<string>>
        {
            public OperatorSession session;

            internal RemoteUnitDeviceSelector(OperatorSession session)
            {
                this.session = session;
            }

            public override FSharpOption<string> Invoke(HmiUnit u)
            {
                if (session.unitAtOrigin(u))
                {
                    return null;
                }
                return FSharpOption<string>.Some(u.Device);
            }
        }

        /// <summary>
        /// Reports works that are latched, waiting for a resume, or blocked, and skips idle ones.
        /// </summary>
        [Serializable]
        internal sealed class ActiveWorkSummarySelector : FSharpFunc<IrWork, FSharpOption<Tuple<string, string, int, bool, bool, bool>>>
        {
            public OperatorSession session;

            internal ActiveWorkSummarySelector(OperatorSession session)
            {
                this.session = session;
            }

            public override FSharpOption<Tuple<string, string, int, bool, bool, bool>> Invoke(IrWork w)
            {
                // Indexes the runtime state with no lookup guard, so each work passed in needs an
                // entry in works.
                WorkRuntimeState state = session.mils.state.works[w.Id];
                // Example: blockGenValue 0 with both latch flags false yields None; blockGenValue
                // 2 alone is enough to report.
                if (state.latchMemFlag || state.latchResumeRequiredFlag || state.blockGenValue > 0)
                {
                    FSharpOption<string> displayed = MapModule.TryFind<string, string>(w.Id, session.displayedId);
                    // Falls back to the internal id when no display id is mapped.
                    string shownId = displayed != null ? displayed.Value : w.Id;
                    // Tuple order: shown id, internal id, block count, resume-required flag,
                    // output-intent flag, latch-memory flag.
                    return FSharpOption<Tuple<string, string, int, bool, bool, bool>>.Some(new Tuple<string, string, int, bool, bool, bool>(shownId, w.Id, state.blockGenValue, state.latchResumeRequiredFlag, state.outputIntentFlag, state.latchMemFlag));
                }
                return null;
            }
        }

        /// <summary>
        /// Resolves each scoped variable to its current value for reporting, by qualified name.
        /// </summary>
        [Serializable]
        internal sealed class ScopedVariableValueSelector : FSharpFunc<IrScopedVariable, Tuple<string, ScalarValue>>
        {
            public OperatorSession session;

            internal ScopedVariableValueSelector(OperatorSession session)
            {
                this.session = session;
            }

            public override Tuple<string, ScalarValue> Invoke(IrScopedVariable variable)
            {
                string name = variable.QualifiedName;
                ScalarValue stored = null;
                ScalarValue value;
                // A value stored in the session takes precedence over both fallbacks below.
                if (session.variables.TryGetValue(variable.QualifiedName, out stored))
                {
                    value = stored;
                }
                else if (variable.Declaration.AddressOpt != null)
                {
                    // A variable declared with an address but no stored value is reported as
                    // unmeasured, not given its field default.
                    value = ScalarValue.UnmeasuredValue;
                }
                else
                {
                    // Only address-less variables use the field default, and they are unmeasured
                    // if none is declared.
                    value = Operators.DefaultArg<ScalarValue>(variable.Field.DefaultValue, ScalarValue.UnmeasuredValue);
                }
                return new Tuple<string, ScalarValue>(name, value);
            }
        }

        /// <summary>
        /// Exact ordinal match on the observe's qualified name.
        /// </summary>
        [Serializable]
        internal sealed class QualifiedObserveMatcher : FSharpFunc<IrScopedObserve, bool>
        {
            public string name;

            internal QualifiedObserveMatcher(string name)
            {
                this.name = name;
            }

            public override bool Invoke(IrScopedObserve o)
            {
                return string.Equals(o.QualifiedName, name);
            }
        }

        [Serializable]
        internal sealed class ObserveNameMatcher : FSharpFunc<IrScopedObserve, bool>
        {
            public string name;

            internal ObserveNameMatcher(string name)
            {
                this.name = name;
            }

            public override bool Invoke(IrScopedObserve o)
            {
                // Accepts "System.Name" or the bare declaration name; e.g. an observe "temp" in
                // system "Boiler" matches both "Boiler.temp" and "temp", and a bare name matches
                // that declaration in any system.
                if (string.Equals(string.Concat(o.SystemName, ".", o.Declaration.Name), name) || string.Equals(o.Declaration.Name, name))
                {
                    return true;
                }
                // Finally compares against the address HmiBinding derives for the declaration.
                return string.Equals(HmiBinding.observeAddress(o.Declaration), name);
            }
        }

        [Serializable]
        internal sealed partial class ExternalObserveMatcher : FSharpFunc<IrScopedObserve, bool>
        {
            public string key;
        }
    }
}
