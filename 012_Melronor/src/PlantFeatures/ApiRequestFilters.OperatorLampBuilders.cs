/*
 * Builds the per-unit and per-API lamp records for an operator display, as F# function objects
 * that ListModule, SeqModule and MapModule calls can take. OperatorUnitLampBuilder reads the
 * phases of a unit's advance, mid and return works from the captured OperatorSession and derives
 * which position the unit rests at, what is moving and what is faulted. ApiLampBuilder picks one
 * request per API binding from Session.requests to show its status and counts the queued ones. The
 * smaller classes are predicates, projections and curried string wrappers handed to those library
 * calls. Stateless ones are shared through a static Instance; the others keep the session or a
 * target value in a field.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;

namespace PlantFeatures;

internal static partial class ApiRequestFilters
{
    /// <summary>
    /// Applies Inner to the first string and wraps the resulting one-argument function in
    /// StringEndoWrapper, so the second argument goes through that type rather than straight to
    /// Inner's result.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringCombiner : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringCombiner(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string first)
        {
            FSharpFunc<string, string> next = Inner.Invoke(first);
            return new StringEndoWrapper(next);
        }
    }

    [Serializable]
    internal sealed class StopTermPairMapper : FSharpFunc<OperatorStopTerm, Tuple<string, string>>
    {
        internal StopTermPairMapper()
        {
        }

        /// <summary>
        /// Projects a stop term to its (term, kind) pair, dropping the signal values that
        /// StopTermBuilder attaches.
        /// </summary>
        public override Tuple<string, string> Invoke(OperatorStopTerm t)
        {
            return new Tuple<string, string>(t.term, t.kind);
        }

        /// <summary>
        /// Stateless, so one shared instance serves every caller.
        /// </summary>
        internal static readonly StopTermPairMapper Instance = new StopTermPairMapper();
    }

    [Serializable]
    internal sealed class StopTermPairProjector : FSharpFunc<OperatorStopTerm, Tuple<string, string>>
    {
        internal StopTermPairProjector()
        {
        }

        public override Tuple<string, string> Invoke(OperatorStopTerm t)
        {
            // Same projection as StopTermPairMapper, kept as a separate type.
            return new Tuple<string, string>(t.term, t.kind);
        }

        internal static readonly StopTermPairProjector Instance = new StopTermPairProjector();
    }

    [Serializable]
    internal sealed class WorkGoingPredicate : FSharpFunc<string, bool>
    {
        public OperatorSession Session;

        internal WorkGoingPredicate(OperatorSession session)
        {
            Session = session;
        }

        /// <summary>
        /// An empty name marks an unused slot in a unit, so it is rejected before phaseOf is asked
        /// about it.
        /// </summary>
        public override bool Invoke(string w)
        {
            if (string.Equals(w, ""))
            {
                return false;
            }
            return Session.phaseOf(w).Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    [Serializable]
    internal sealed class WorkFlagPairMapper : FSharpFunc<string, Tuple<string, bool>>
    {
        public OperatorSession Session;

        internal WorkFlagPairMapper(OperatorSession session)
        {
            Session = session;
        }

        /// <summary>
        /// Yields (name, flag) for one work. F# None arrives as null here, so an unresolvable IR id
        /// or an id absent from mils.state.works both give false instead of throwing.
        /// </summary>
        public override Tuple<string, bool> Invoke(string w)
        {
            FSharpOption<string> irId = Session.irIdOf(w);
            FSharpOption<WorkRuntimeState> state = irId == null
                ? null
                : MapModule.TryFind<string, WorkRuntimeState>(irId.Value, Session.mils.state.works);
            bool flag = state != null && state.Value.outputIntentFlag;
            return new Tuple<string, bool>(w, flag);
        }
    }

    [Serializable]
    internal sealed class NonEmptyWorkPredicate : FSharpFunc<string, bool>
    {
        internal NonEmptyWorkPredicate()
        {
        }

        public override bool Invoke(string w)
        {
            // Keeps only filled work slots, so an unused slot never reaches WorkFlagPairMapper.
            return !string.Equals(w, "");
        }

        internal static readonly NonEmptyWorkPredicate Instance = new NonEmptyWorkPredicate();
    }

    [Serializable]
    internal sealed class FaultedWorkPredicate2 : FSharpFunc<string, bool>
    {
        public OperatorSession Session;

        internal FaultedWorkPredicate2(OperatorSession session)
        {
            Session = session;
        }

        /// <summary>
        /// A work counts as faulted only if its name is non-empty, resolves to an IR id and the
        /// session reports that id faulted; failing any step gives false.
        /// </summary>
        public override bool Invoke(string w)
        {
            if (string.Equals(w, ""))
            {
                return false;
            }
            FSharpOption<string> irId = Session.irIdOf(w);
            return irId != null && Session.faulted(irId.Value);
        }
    }

    [Serializable]
    internal sealed class OperatorUnitLampBuilder : FSharpFunc<HmiUnit, OperatorUnitLamp>
    {
        public OperatorSession Session;

        internal OperatorUnitLampBuilder(OperatorSession session)
        {
            Session = session;
        }

        /// <summary>
        /// The slot order advance, mid, return matters: TryFind takes the first going work in that
        /// order, so if two were going the advance one would be reported.
        /// </summary>
        public override OperatorUnitLamp Invoke(HmiUnit u)
        {
            FSharpList<string> works = FSharpList<string>.Cons(u.AdvanceWork,
                FSharpList<string>.Cons(u.MidWork,
                    FSharpList<string>.Cons(u.ReturnWork, FSharpList<string>.Empty)));

            // An empty slot name is never finished, which keeps unused slots out of the settled
            // position and out of atHome.
            bool finished(string work) =>
                !string.Equals(work, "")
                && Session.phaseOf(work).Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer);

            FSharpOption<string> goingOption = ListModule.TryFind<string>(new WorkGoingPredicate(Session), works);
            // An empty string stands for "nothing moving" and drives the idle test below.
            string going = goingOption == null ? "" : goingOption.Value;

            // Only the advance and mid works can become the settled position, advance first. If
            // both are in Finish, settled is the advance work. A finished return work is expressed
            // through atHome rather than through settled.
            string settled;
            if (finished(u.AdvanceWork))
            {
                settled = u.AdvanceWork;
            }
            else if (finished(u.MidWork))
            {
                settled = u.MidWork;
            }
            else
            {
                settled = "";
            }

            // The label prefers the API bound to the settled work. Otherwise it falls back to the
            // text after the last dot, e.g. "Cell.Flow.Clamp" gives "Clamp". A name without a dot
            // gives LastIndexOf -1, so Substring(0) returns the whole name.
            string label;
            if (string.Equals(settled, ""))
            {
                label = "";
            }
            else if (string.Equals(settled, u.AdvanceWork) && !string.Equals(u.AdvanceApi, ""))
            {
                label = u.AdvanceApi;
            }
            else if (string.Equals(settled, u.MidWork) && !string.Equals(u.MidApi, ""))
            {
                label = u.MidApi;
            }
            else
            {
                label = settled.Substring(settled.LastIndexOf('.') + 1);
            }

            // One (name, flag) pair per non-empty slot, in slot order, so a unit with no mid work
            // yields two entries.
            FSharpList<Tuple<string, bool>> flags = ListModule.Map<string, Tuple<string, bool>>(
                new WorkFlagPairMapper(Session),
                ListModule.Filter<string>(NonEmptyWorkPredicate.Instance, works));
            // The unit is faulted if any of its three works is.
            bool faulted = ListModule.Exists<string>(new FaultedWorkPredicate2(Session), works);

            bool idle = string.Equals(going, "");
            bool atHome = finished(u.ReturnWork) && idle;
            // The non-empty check matters when AdvanceWork is "": settled would also be "" and the
            // equality alone would wrongly report the unit as advanced.
            bool advanced = string.Equals(settled, u.AdvanceWork) && !string.Equals(settled, "") && idle;
            // Example: advance and mid both in Finish with nothing going gives settled = advance,
            // so advanced is true and atMid is false, because advance wins the settled choice.
            bool atMid = !string.Equals(u.MidWork, "") && string.Equals(settled, u.MidWork) && idle;

            return new OperatorUnitLamp(u.Device, atHome, advanced, atMid, going, settled, label, faulted, flags);
        }
    }

    [Serializable]
    internal sealed class ApiBindingMatcher2 : FSharpFunc<OperatorRequest, bool>
    {
        public HmiApiBinding Binding;

        internal ApiBindingMatcher2(HmiApiBinding binding)
        {
            Binding = binding;
        }

        public override bool Invoke(OperatorRequest r)
        {
            // Requests belong to a binding by ordinal equality of API id.
            return string.Equals(r.apiField.ApiId, Binding.ApiId);
        }
    }

    [Serializable]
    internal sealed class LiveRequestPredicate : FSharpFunc<OperatorRequest, bool>
    {
        public OperatorSession Session;

        internal LiveRequestPredicate(OperatorSession session)
        {
            Session = session;
        }

        public override bool Invoke(OperatorRequest request)
        {
            // Delegates to the session's own test of whether a request is still live.
            return Session.live(request);
        }
    }

    [Serializable]
    internal sealed class NotQueuedPredicate : FSharpFunc<OperatorRequest, bool>
    {
        internal NotQueuedPredicate()
        {
        }

        public override bool Invoke(OperatorRequest r)
        {
            // Status comparison is ordinal and case-sensitive, so any spelling other than exactly
            // "QUEUED" counts as not queued.
            return !string.Equals(r.StatusField, "QUEUED");
        }

        internal static readonly NotQueuedPredicate Instance = new NotQueuedPredicate();
    }

    [Serializable]
    internal sealed class QueuedPredicate : FSharpFunc<OperatorRequest, bool>
    {
        internal QueuedPredicate()
        {
        }

        public override bool Invoke(OperatorRequest r)
        {
            return string.Equals(r.StatusField, "QUEUED");
        }

        internal static readonly QueuedPredicate Instance = new QueuedPredicate();
    }

    [Serializable]
    internal sealed class ApiLampBuilder : FSharpFunc<HmiApiBinding, OperatorApiLamp>
    {
        public OperatorSession Session;

        internal ApiLampBuilder(OperatorSession session)
        {
            Session = session;
        }

        public override OperatorApiLamp Invoke(HmiApiBinding binding)
        {
            // Filter keeps the order of Session.requests, and the choices below depend on that
            // order: "last" means latest in that sequence.
            FSharpList<OperatorRequest> forApi = SeqModule.ToList<OperatorRequest>(
                SeqModule.Filter<OperatorRequest>(new ApiBindingMatcher2(binding), Session.requests));

            // TryFindBack takes the last live request for this API, not the first.
            FSharpOption<OperatorRequest> live =
                ListModule.TryFindBack<OperatorRequest>(new LiveRequestPredicate(Session), forApi);
            FSharpOption<OperatorRequest> lastSettled = ListModule.TryLast<OperatorRequest>(
                ListModule.Filter<OperatorRequest>(NotQueuedPredicate.Instance, forApi));
            // Precedence: latest live request, else latest non-queued one, else latest request at
            // all. Once the first two are absent, every remaining request is queued. The ?? chain
            // works because F# None is null in C#.
            FSharpOption<OperatorRequest> chosen = live ?? lastSettled ?? ListModule.TryLast<OperatorRequest>(forApi);

            // With no requests for this API the lamp shows "IDLE" and empty code, note and request
            // id.
            string status = chosen == null ? "IDLE" : chosen.Value.StatusField;
            string code = chosen == null ? "" : chosen.Value.CodeField;
            string note = chosen == null ? "" : chosen.Value.NoteField;
            string requestId = chosen == null ? "" : chosen.Value.requestIdField;

            // APIs with no entry in apiDoneCounts show a done count of 0.
            int doneCount = Session.apiDoneCounts.TryGetValue(binding.ApiId, out int count) ? count : 0;
            // Counts every queued request for this API, independent of which request was chosen
            // above.
            int queued = ListModule.Filter<OperatorRequest>(QueuedPredicate.Instance, forApi).Length;

            return new OperatorApiLamp(binding.ApiId, status, code, note, requestId, doneCount, queued);
        }
    }

    [Serializable]
    internal sealed class GoingWorkPredicate : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
    {
        internal GoingWorkPredicate()
        {
        }

        /// <summary>
        /// A two-argument closure for map-style iteration over (id, state) pairs; only the state's
        /// phase is tested and the key is ignored.
        /// </summary>
        public override bool Invoke(string id, WorkRuntimeState work)
        {
            return work.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static readonly GoingWorkPredicate Instance = new GoingWorkPredicate();
    }

    [Serializable]
    internal sealed class NonEmptyStringPredicate : FSharpFunc<string, bool>
    {
        internal NonEmptyStringPredicate()
        {
        }

        public override bool Invoke(string f)
        {
            return !string.Equals(f, "");
        }

        internal static readonly NonEmptyStringPredicate Instance = new NonEmptyStringPredicate();
    }

    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
    {
        internal WorkIdSelector()
        {
        }

        /// <summary>
        /// Projects a work to its Id for mapping a work list to an id list.
        /// </summary>
        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdSelector Instance = new WorkIdSelector();
    }

    [Serializable]
    internal sealed class ActiveControllerWorkPredicate : FSharpFunc<IrWork, bool>
    {
        internal ActiveControllerWorkPredicate(OperatorSession Session, FSharpList<string> flows)
        {
            this.Session = Session;
            this.flows = flows;
        }

        public OperatorSession Session;
        public FSharpList<string> flows;

        /// <summary>
        /// True only when all three hold: the work belongs to the plan's controller system, its
        /// flow is found in flows by ContainsValue, and its system kind is ActiveSystem.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.SystemName, Session.plan.Controller))
            {
                string flowName = w.FlowName;
                if (ContainsValue<string>(flowName, flowName, flows))
                {
                    return w.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
                }
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class NotOwnedIdPredicate : FSharpFunc<string, bool>
    {
        public FSharpList<string> OwnedIds;

        internal NotOwnedIdPredicate(FSharpList<string> ownedIds)
        {
            OwnedIds = ownedIds;
        }

        public override bool Invoke(string id)
        {
            // Negates ContainsId over OwnedIds, so filtering with this keeps only ids not already
            // owned.
            return !ContainsId<string>(id, id, OwnedIds);
        }
    }

    [Serializable]
    internal sealed class QualifiedWorkMatcher : FSharpFunc<IrWork, bool>
    {
        public string Target;

        internal QualifiedWorkMatcher(string target)
        {
            Target = target;
        }

        /// <summary>
        /// Accepts three spellings of the target: the full QualifiedId, "System.Flow.Source" and
        /// "Flow.Source". The last ignores the system, so with target "Flow.Src" works of that flow
        /// and source in two systems both match.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.QualifiedId, Target)
                || string.Equals(string.Concat(new[] { w.SystemName, ".", w.FlowName, ".", w.SourceName }), Target))
            {
                return true;
            }
            return string.Equals(string.Concat(w.FlowName, ".", w.SourceName), Target);
        }
    }

    [Serializable]
    internal sealed class SourceNameMatcher : FSharpFunc<IrWork, bool>
    {
        public string Target;

        internal SourceNameMatcher(string target)
        {
            Target = target;
        }

        public override bool Invoke(IrWork w)
        {
            // Matches on the bare source name alone, so works in different flows or systems that
            // share a source name all match.
            return string.Equals(w.SourceName, Target);
        }
    }

    [Serializable]
    internal sealed class StringPassThrough : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringPassThrough(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            // Forwards the argument to Inner unchanged.
            return Inner.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class CurriedStringBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringBinder(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first argument to Inner and wraps the one-argument function it returns in
        /// StringPassThrough.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringPassThrough(next);
        }
    }

    [Serializable]
    internal sealed class CurriedStringChain : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStringChain(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// The three-argument form of the same wrapping: after the first argument the rest is
        /// handed to CurriedStringBinder, which wraps the next level in turn.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
            return new CurriedStringBinder(next);
        }
    }

    [Serializable]
    internal sealed class SignalNameMapper : FSharpFunc<Tuple<string, ScalarValue>, Tuple<string, ScalarValue>>
    {
        internal SignalNameMapper(OperatorSession Session)
        {
            this.Session = Session;
        }

        public OperatorSession Session;

        /// <summary>
        /// Renames the signal through Session.signalName and keeps its value unchanged.
        /// </summary>
        public override Tuple<string, ScalarValue> Invoke(Tuple<string, ScalarValue> pair)
        {
            return new Tuple<string, ScalarValue>(Session.signalName(pair.Item1), pair.Item2);
        }
    }

    [Serializable]
    internal sealed class StopTermBuilder : FSharpFunc<MilsGuardTerm, OperatorStopTerm>
    {
        internal StopTermBuilder(OperatorSession Session)
        {
            this.Session = Session;
        }

        public OperatorSession Session;

        /// <summary>
        /// stopKind receives the whole guard term while termText receives only its inner term. The
        /// values keep their list order because List.map preserves order.
        /// </summary>
        public override OperatorStopTerm Invoke(MilsGuardTerm t)
        {
            return new OperatorStopTerm(
                Session.termText(t.term),
                Session.stopKind(t),
                ListModule.Map<Tuple<string, ScalarValue>, Tuple<string, ScalarValue>>(new SignalNameMapper(Session), t.values));
        }
    }

    [Serializable]
    internal sealed class StringRelay : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringRelay(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Forwards the argument to Inner unchanged.
        /// </summary>
        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class CurriedStringLifter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringLifter(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first argument and wraps the resulting one-argument function in StringRelay.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringRelay(next);
        }
    }

    [Serializable]
    internal sealed partial class StopTermLabel : FSharpFunc<OperatorStopTerm, string>
    {
        internal StopTermLabel()
        {
        }
    }
}
