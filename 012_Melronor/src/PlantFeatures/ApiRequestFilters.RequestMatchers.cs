/*
 * Predicates, selectors and curried-function wrappers written as F# function values: each class
 * derives from FSharpFunc or OptimizedClosures.FSharpFunc, so an instance can be passed wherever
 * F# code expects a one- or two-argument function. Captured values are stored in public fields by
 * the constructor and read again on every Invoke, so reassigning a field changes the answers of
 * later calls. The predicates test observations, variables, API bindings, operator requests and
 * per-work runtime state, mostly by ordinal, case-sensitive string.Equals on ids, names, roles and
 * the status strings "REQUESTED" and "QUEUED". The adapter classes rewrap each partial application
 * of a curried string function, so every later argument still passes through a wrapper. Each class
 * without captured state exposes one shared static Instance.
 */
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PlantFeatures
{
    internal static partial class ApiRequestFilters
    {
        internal sealed partial class ExternalObserveMatcher : FSharpFunc<IrScopedObserve, bool>
        {
            internal ExternalObserveMatcher(string key)
            {
                this.key = key;
            }

            /// <summary>
            /// Matches only when both conditions hold. The qualified name must equal key exactly,
            /// and only then is HmiBinding.isExternalObserve called on the declaration, so
            /// observations with other names never reach that call.
            /// </summary>
            public override bool Invoke(IrScopedObserve observation)
            {
                if (string.Equals(observation.QualifiedName, key))
                {
                    return HmiBinding.isExternalObserve(observation.Declaration);
                }
                return false;
            }
        }

        /// <summary>
        /// Matches a scoped variable only by its full QualifiedName, unlike VariableNameMatcher,
        /// which also accepts the bare declaration name.
        /// </summary>
        internal sealed class QualifiedVariableMatcher : FSharpFunc<IrScopedVariable, bool>
        {
            public string name;

            internal QualifiedVariableMatcher(string name)
            {
                this.name = name;
            }

            public override bool Invoke(IrScopedVariable variable)
            {
                return string.Equals(variable.QualifiedName, name);
            }
        }

        internal sealed class VariableNameMatcher : FSharpFunc<IrScopedVariable, bool>
        {
            public string name;

            internal VariableNameMatcher(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Accepts two spellings. With SystemName "Press" and declaration name "Clamp", both
            /// "Press.Clamp" and "Clamp" match, while "Press" alone does not. Because the bare form
            /// ignores the system, one bare name can match same-named variables in several systems.
            /// </summary>
            public override bool Invoke(IrScopedVariable variable)
            {
                if (string.Equals(string.Concat(variable.SystemName, ".", variable.Declaration.Name), name))
                {
                    return true;
                }
                return string.Equals(variable.Declaration.Name, name);
            }
        }

        internal sealed class ApiBindingMatcher : FSharpFunc<HmiApiBinding, bool>
        {
            public string apiName;

            internal ApiBindingMatcher(string apiName)
            {
                this.apiName = apiName;
            }

            /// <summary>
            /// Treats the search text as either an API id or a display name. The id is compared
            /// first, and the name only when the id differs; ApiIdMatcher keeps only the id test.
            /// </summary>
            public override bool Invoke(HmiApiBinding binding)
            {
                if (string.Equals(binding.ApiId, apiName))
                {
                    return true;
                }
                return string.Equals(binding.Name, apiName);
            }
        }

        internal sealed class StringFuncAdapter : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncAdapter(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Adapts a two-argument curried string function. For arguments a and b, the end result is
        /// the same as Inner.Invoke(a).Invoke(b), but the intermediate function is wrapped in a
        /// StringFuncAdapter rather than returned directly.
        /// </summary>
        internal sealed class StringCurryAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurryAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Applies only the first argument; the second is supplied later to the returned
            /// StringFuncAdapter.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> applied = Inner.Invoke(value);
                return new StringFuncAdapter(applied);
            }
        }

        /// <summary>
        /// Two-argument work-state predicate that receives the work id and its state as separate
        /// arguments.
        /// </summary>
        internal sealed class IsWorkGoingByName : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            internal IsWorkGoingByName()
            {
            }

            /// <summary>
            /// The workId argument is ignored; only a phase of Going gives true.
            /// IsWorkGoingByNameAlt and IsWorkGoingStateFilter return the same results for the same
            /// inputs.
            /// </summary>
            public override bool Invoke(string workId, WorkRuntimeState work)
            {
                return work.phaseValue.Equals(Phase.Going);
            }

            internal static readonly IsWorkGoingByName Instance = new IsWorkGoingByName();
        }

        internal sealed class IsWorkGoingByNameAlt : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            internal IsWorkGoingByNameAlt()
            {
            }

            public override bool Invoke(string workId, WorkRuntimeState work)
            {
                return work.phaseValue.Equals(Phase.Going);
            }

            internal static readonly IsWorkGoingByNameAlt Instance = new IsWorkGoingByNameAlt();
        }

        internal sealed class IsRequestQueued : FSharpFunc<OperatorRequest, bool>
        {
            internal IsRequestQueued()
            {
            }

            public override bool Invoke(OperatorRequest request)
            {
                return string.Equals(request.StatusField, "QUEUED");
            }

            internal static readonly IsRequestQueued Instance = new IsRequestQueued();
        }

        /// <summary>
        /// Chooser over (workId, state) pairs that keeps the id of each work in the Going phase.
        /// </summary>
        internal sealed class GoingWorkIdSelector : FSharpFunc<System.Tuple<string, WorkRuntimeState>, FSharpOption<string>>
        {
            internal GoingWorkIdSelector()
            {
            }

            public override FSharpOption<string> Invoke(System.Tuple<string, WorkRuntimeState> entry)
            {
                string workId = entry.Item1;
                WorkRuntimeState work = entry.Item2;
                if (work.phaseValue.Equals(Phase.Going))
                {
                    return FSharpOption<string>.Some(workId);
                }
                // A null FSharpOption is the F# None value, so works that are not Going yield None
                // rather than an empty string.
                return null;
            }

            internal static readonly GoingWorkIdSelector Instance = new GoingWorkIdSelector();
        }

        internal sealed class StringFuncAdapterAlt : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncAdapterAlt(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Middle layer of the int-int-string chain. Applying the int gives a string function,
        /// which is wrapped in StringFuncAdapterAlt.
        /// </summary>
        internal sealed class IntStringCurryAdapter : FSharpFunc<int, FSharpFunc<string, string>>
        {
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;

            internal IntStringCurryAdapter(FSharpFunc<int, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(int value)
            {
                FSharpFunc<string, string> applied = Inner.Invoke(value);
                return new StringFuncAdapterAlt(applied);
            }
        }

        /// <summary>
        /// Outermost adapter for a three-argument curried function. Each call wraps its partial
        /// result one level deeper: IntIntStringCurryAdapter, then IntStringCurryAdapter, then
        /// StringFuncAdapterAlt. For arguments 1, 2 and "x", the result equals
        /// Inner.Invoke(1).Invoke(2).Invoke("x").
        /// </summary>
        internal sealed class IntIntStringCurryAdapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

            internal IntIntStringCurryAdapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int value)
            {
                FSharpFunc<int, FSharpFunc<string, string>> applied = Inner.Invoke(value);
                return new IntStringCurryAdapter(applied);
            }
        }

        internal sealed class IntStringFuncAdapter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntStringFuncAdapter(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Curried adapter whose first argument is a string and second an int. The partial result
        /// is wrapped in IntStringFuncAdapter.
        /// </summary>
        internal sealed class StringIntCurryAdapter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal StringIntCurryAdapter(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string value)
            {
                FSharpFunc<int, string> applied = Inner.Invoke(value);
                return new IntStringFuncAdapter(applied);
            }
        }

        internal sealed class SessionWorkGoingMatcher : FSharpFunc<IrWork, bool>
        {
            public OperatorSession Session;
            public string device;

            internal SessionWorkGoingMatcher(OperatorSession session, string device)
            {
                Session = session;
                this.device = device;
            }

            /// <summary>
            /// The SystemName test runs first, so Session.phase is looked up by work.Id only for
            /// works whose system equals device. Works in other systems give false without any
            /// session lookup.
            /// </summary>
            public override bool Invoke(IrWork work)
            {
                if (string.Equals(work.SystemName, device))
                {
                    return Session.phase(work.Id).Equals(Phase.Going);
                }
                return false;
            }
        }

        internal sealed class ApiIdMatcher : FSharpFunc<HmiApiBinding, bool>
        {
            public string apiId;

            internal ApiIdMatcher(string apiId)
            {
                this.apiId = apiId;
            }

            /// <summary>
            /// Exact ApiId comparison only; Name is not consulted here.
            /// </summary>
            public override bool Invoke(HmiApiBinding binding)
            {
                return string.Equals(binding.ApiId, apiId);
            }
        }

        /// <summary>
        /// Selects requests for one API that are still pending or active in the given session.
        /// </summary>
        internal sealed class ApiRequestMatcher : FSharpFunc<OperatorRequest, bool>
        {
            public OperatorSession Session;
            public string apiId;

            internal ApiRequestMatcher(OperatorSession session, string apiId)
            {
                Session = session;
                this.apiId = apiId;
            }

            /// <summary>
            /// A request must have the matching api id and then satisfy at least one of three
            /// tests. Session.live is evaluated first; if it returns false, status "REQUESTED",
            /// then "QUEUED", is checked. For example, a non-live request with status "QUEUED"
            /// matches, while a non-live request with any other status does not.
            /// </summary>
            public override bool Invoke(OperatorRequest request)
            {
                if (string.Equals(request.apiField.ApiId, apiId))
                {
                    if (Session.live(request) || string.Equals(request.StatusField, "REQUESTED"))
                    {
                        return true;
                    }
                    return string.Equals(request.StatusField, "QUEUED");
                }
                return false;
            }
        }

        /// <summary>
        /// Shares the same id-ignoring Going test as IsWorkGoingByName, as a separate shared
        /// Instance.
        /// </summary>
        internal sealed class IsWorkGoingStateFilter : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            internal IsWorkGoingStateFilter()
            {
            }

            public override bool Invoke(string workId, WorkRuntimeState work)
            {
                return work.phaseValue.Equals(Phase.Going);
            }

            internal static readonly IsWorkGoingStateFilter Instance = new IsWorkGoingStateFilter();
        }

        internal sealed class IsRequestedOrQueued : FSharpFunc<OperatorRequest, bool>
        {
            internal IsRequestedOrQueued()
            {
            }

            /// <summary>
            /// Status test with "REQUESTED" checked before "QUEUED". Any other value, including
            /// null, gives false.
            /// </summary>
            public override bool Invoke(OperatorRequest request)
            {
                if (string.Equals(request.StatusField, "REQUESTED"))
                {
                    return true;
                }
                return string.Equals(request.StatusField, "QUEUED");
            }

            internal static readonly IsRequestedOrQueued Instance = new IsRequestedOrQueued();
        }

        internal sealed class HomingAdmissionMatcher : FSharpFunc<HmiApiBinding, bool>
        {
            public OperatorSession Session;

            internal HomingAdmissionMatcher(OperatorSession session)
            {
                Session = session;
            }

            /// <summary>
            /// Only bindings whose Role is exactly "homing" are considered, and they match only
            /// when Session.admissionFor returns null for them. The cast to object makes this a
            /// reference comparison with null.
            /// </summary>
            public override bool Invoke(HmiApiBinding binding)
            {
                if (string.Equals(binding.Role, "homing"))
                {
                    return (object)Session.admissionFor(binding) == null;
                }
                return false;
            }
        }

        internal sealed class StringFuncAdapterBeta : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncAdapterBeta(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringCurryAdapterBeta : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurryAdapterBeta(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> applied = Inner.Invoke(value);
                return new StringFuncAdapterBeta(applied);
            }
        }

        /// <summary>
        /// Same test as IsRequestQueued: true only for status "QUEUED".
        /// </summary>
        internal sealed class IsQueuedOnly : FSharpFunc<OperatorRequest, bool>
        {
            internal IsQueuedOnly()
            {
            }

            public override bool Invoke(OperatorRequest request)
            {
                return string.Equals(request.StatusField, "QUEUED");
            }

            internal static readonly IsQueuedOnly Instance = new IsQueuedOnly();
        }

        internal sealed class SameFixRequestMatcher : FSharpFunc<OperatorRequest, bool>
        {
            public OperatorRequest Reference;

            internal SameFixRequestMatcher(OperatorRequest reference)
            {
                Reference = reference;
            }

            /// <summary>
            /// This is not an equality test between two request ids. It compares the candidate's
            /// own id with the reference request's WaitsForField, so it selects the request that
            /// the reference waits for.
            /// </summary>
            public override bool Invoke(OperatorRequest request)
            {
                return string.Equals(request.requestIdField, Reference.WaitsForField);
            }
        }

        internal sealed class StringFuncAdapterGamma : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncAdapterGamma(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringCurryAdapterGamma : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurryAdapterGamma(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> applied = Inner.Invoke(value);
                return new StringFuncAdapterGamma(applied);
            }
        }

        /// <summary>
        /// True only for status "REQUESTED"; a "QUEUED" request gives false.
        /// </summary>
        internal sealed class IsRequestedOnly : FSharpFunc<OperatorRequest, bool>
        {
            internal IsRequestedOnly()
            {
            }

            public override bool Invoke(OperatorRequest request)
            {
                return string.Equals(request.StatusField, "REQUESTED");
            }

            internal static readonly IsRequestedOnly Instance = new IsRequestedOnly();
        }

        internal sealed class RequestApiMatcher : FSharpFunc<OperatorRequest, bool>
        {
            public HmiApiBinding api;

            internal RequestApiMatcher(HmiApiBinding api)
            {
                this.api = api;
            }

            /// <summary>
            /// Compares api ids taken from both sides, the candidate request's apiField and the
            /// captured binding, so two bindings with the same ApiId are treated as the same API.
            /// </summary>
            public override bool Invoke(OperatorRequest request)
            {
                return string.Equals(request.apiField.ApiId, api.ApiId);
            }
        }

        internal sealed class StringFuncAdapterDelta : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncAdapterDelta(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringCurryAdapterDelta : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurryAdapterDelta(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> applied = Inner.Invoke(value);
                return new StringFuncAdapterDelta(applied);
            }
        }

        internal sealed class IsNotGoingState : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            internal IsNotGoingState()
            {
            }

            /// <summary>
            /// Negation of the Going test. Every phase other than Going gives true, and the workId
            /// argument is ignored.
            /// </summary>
            public override bool Invoke(string workId, WorkRuntimeState work)
            {
                return !work.phaseValue.Equals(Phase.Going);
            }

            internal static readonly IsNotGoingState Instance = new IsNotGoingState();
        }

        internal sealed class FinishedIrIdMatcher : FSharpFunc<string, bool>
        {
            public OperatorSession Session;

            internal FinishedIrIdMatcher(OperatorSession session)
            {
                Session = session;
            }

            /// <summary>
            /// Resolves the work id through Session.irIdOf before checking the phase. A work with
            /// no mapped id gives false, not an exception. Otherwise the phase is read under the
            /// mapped id, and only Finish gives true.
            /// </summary>
            public override bool Invoke(string workId)
            {
                FSharpOption<string> irId = Session.irIdOf(workId);
                if ((object)irId == null)
                {
                    return false;
                }
                return Session.phase(irId.Value).Equals(Phase.Finish);
            }
        }

        internal sealed class SameRequestReference : FSharpFunc<OperatorRequest, bool>
        {
            public OperatorRequest Reference;

            internal SameRequestReference(OperatorRequest reference)
            {
                Reference = reference;
            }

            /// <summary>
            /// Matches by object identity, not by request id. A distinct OperatorRequest object
            /// carrying the same requestIdField does not match; use RequestIdMatcher for id
            /// matching.
            /// </summary>
            public override bool Invoke(OperatorRequest request)
            {
                return object.ReferenceEquals(request, Reference);
            }
        }

        internal sealed class RequestIdMatcher : FSharpFunc<OperatorRequest, bool>
        {
            public string requestId;

            internal RequestIdMatcher(string requestId)
            {
                this.requestId = requestId;
            }

            /// <summary>
            /// Ordinal match on requestIdField; a null requestId matches requests whose id is also
            /// null.
            /// </summary>
            public override bool Invoke(OperatorRequest request)
            {
                return string.Equals(request.requestIdField, requestId);
            }
        }

        internal sealed class TupleRequestIdMatcher : FSharpFunc<System.Tuple<OperatorRequest, string, string>, bool>
        {
            public OperatorRequest Request;

            internal TupleRequestIdMatcher(OperatorRequest request)
            {
                Request = request;
            }

            /// <summary>
            /// Only the first tuple item is examined, and its request id is compared with the
            /// captured request's id. The two string items play no part in the result.
            /// </summary>
            public override bool Invoke(System.Tuple<OperatorRequest, string, string> entry)
            {
                OperatorRequest candidate = entry.Item1;
                return string.Equals(candidate.requestIdField, Request.requestIdField);
            }
        }

        internal sealed class TupleRequestIdMatcherAlt : FSharpFunc<System.Tuple<OperatorRequest, string, string>, bool>
        {
            public OperatorRequest Request;

            internal TupleRequestIdMatcherAlt(OperatorRequest request)
            {
                Request = request;
            }

            /// <summary>
            /// Gives the same result as TupleRequestIdMatcher for the same inputs.
            /// </summary>
            public override bool Invoke(System.Tuple<OperatorRequest, string, string> entry)
            {
                OperatorRequest candidate = entry.Item1;
                return string.Equals(candidate.requestIdField, Request.requestIdField);
            }
        }

        /// <summary>
        /// The captured FSharpSet is immutable, so membership is fixed at construction unless the
        /// set field itself is reassigned. Compare AbortedWorkPredicate, which reads through a
        /// reference cell on every call.
        /// </summary>
        internal sealed class SetMembershipMatcher : FSharpFunc<string, bool>
        {
            public FSharpSet<string> set;

            internal SetMembershipMatcher(FSharpSet<string> set)
            {
                this.set = set;
            }

            public override bool Invoke(string value)
            {
                return set.Contains(value);
            }
        }

        internal sealed class AbortedWorkPredicate : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
        {
            /// <summary>
            /// Reference cell read on every Invoke, so replacing aborts.contents elsewhere changes
            /// the outcome of later calls on this same instance.
            /// </summary>
            public FSharpRef<FSharpSet<string>> aborts;

            internal AbortedWorkPredicate(FSharpRef<FSharpSet<string>> aborts)
            {
                this.aborts = aborts;
            }

            /// <summary>
            /// True for any work that is not Going, and for a Going work whose id is in the current
            /// aborts set. Only a Going work absent from the set gives false; for example, wid "W1"
            /// Going with aborts {"W2"} gives false.
            /// </summary>
            public override bool Invoke(string wid, WorkRuntimeState work)
            {
                if (!work.phaseValue.Equals(Phase.Going))
                {
                    return true;
                }
                return aborts.contents.Contains(wid);
            }
        }

        internal sealed class ProductionOrCycleRequest : FSharpFunc<OperatorRequest, bool>
        {
            public OperatorSession Session;

            internal ProductionOrCycleRequest(OperatorSession session)
            {
                Session = session;
            }

            /// <summary>
            /// Roles "production" and "cycle" are accepted in any session mode. Role "other" is
            /// accepted only while Session.mode is exactly "auto", so the same "other" request
            /// gives false in mode "manual". All other roles give false.
            /// </summary>
            public override bool Invoke(OperatorRequest request)
            {
                if (string.Equals(request.apiField.Role, "production") || string.Equals(request.apiField.Role, "cycle"))
                {
                    return true;
                }
                if (string.Equals(Session.mode, "auto"))
                {
                    return string.Equals(request.apiField.Role, "other");
                }
                return false;
            }
        }
    }
}
