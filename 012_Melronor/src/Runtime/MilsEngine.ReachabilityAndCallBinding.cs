/*
 * Analyses the work graph of a ControlProjectIr and resolves which call binding and observe work a
 * MILS call refers to. It also prepares inputs that depend on the language version: parsed
 * variables, scalar bindings and a token context. Both branches of bindingsForMils and
 * buildTokenContext turn on the same test: the version must be exactly "ds2/v2" and there must be
 * at least one Product. The graph walks use immutable F# lists and sets and return new values, so
 * no state is shared between calls. Call resolution is layered: ObserveWorkIdOf calls
 * resolveObserveWorkId, which calls tryResolveCallBinding, which falls back to
 * ResolveCallSpecByIndex.
 */
using System;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class MilsEngine
    {
        internal static FSharpList<IrScopedVariable> preparedVariables(ControlProjectIr ir)
        {
            // The comparison is ordinal and case-sensitive, so "DS2/v2" or a null version yields
            // false and the parser runs in its non-v2 mode.
            bool is_semantic_v2 = string.Equals(ir.LanguageVersion, "ds2/v2");
            return ListModule.Map<IrScopedVariable, IrScopedVariable>(new ScopedVariableAttributeParser(is_semantic_v2), ir.Variables);
        }

        internal static MilsFeedState emptyFeed
        {
            get
            {
                return PlantFeatures.FeedComparers.InitialFeedState;
            }
        }

        /// <summary>
        /// Returns true when either the when guard or the while guard is statically known to be
        /// false. Any exception from describeWorkGuard counts as "unknown" rather than "false", so
        /// a guard that cannot be described never marks the work as dead.
        /// </summary>
        internal static bool isStaticDeadRewindWork(ControlProjectIr ir, IrWork w)
        {
            FSharpOption<Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>> described;
            try
            {
                described = ClosedInitialGuard.describeWorkGuard(ir, w, w.WhenExpr);
            }
            catch (Exception)
            {
                described = null;
            }
            // Item1 is the optional static truth value; only an explicit Some false counts, while
            // None (not statically decidable) or Some true leaves the flag false.
            bool when_false = described != null
                              && described.Value.Item1 != null
                              && !described.Value.Item1.Value;
            try
            {
                // The same local is reused for the while guard, so the when result must be read
                // into when_false before this call overwrites it.
                described = ClosedInitialGuard.describeWorkGuard(ir, w, w.WhileExpr);
            }
            catch (Exception)
            {
                described = null;
            }
            bool while_false = described != null
                               && described.Value.Item1 != null
                               && !described.Value.Item1.Value;
            return when_false || while_false;
        }

        /// <summary>
        /// Depth-first search over the forward adjacency map. It returns true as soon as toId is
        /// popped from the frontier. Works in deadRewindWorks are dropped without being expanded,
        /// and nodes already in seen are skipped, so cycles terminate.
        /// </summary>
        internal static bool CanReachAvoidingDeadWorks(FSharpSet<string> deadRewindWorks, FSharpMap<string, FSharpList<string>> forward, string toId,
                                                       FSharpSet<string> seen, FSharpList<string> frontier)
        {
            // For an F# list, TailOrNull is null only for the empty list, so this loops while the
            // frontier is non-empty.
            while (frontier.TailOrNull != null)
            {
                string current = frontier.HeadOrDefault;
                FSharpList<string> rest = frontier.TailOrNull;
                // The dead check runs before the target check, so a toId that is itself in
                // deadRewindWorks is never reported as reachable.
                if (SetModule.Contains<string>(current, deadRewindWorks))
                {
                    frontier = rest;
                }
                else if (string.Equals(current, toId))
                {
                    return true;
                }
                else if (SetModule.Contains<string>(current, seen))
                {
                    frontier = rest;
                }
                else
                {
                    seen = SetModule.Add<string>(current, seen);
                    FSharpOption<FSharpList<string>> next = MapModule.TryFind<string, FSharpList<string>>(current, forward);
                    FSharpList<string> items = next != null ? next.Value : FSharpList<string>.Empty;
                    // Successors are prepended to the remaining frontier, which makes the walk
                    // depth-first; a node with no entry in forward contributes nothing.
                    frontier = Operators.op_Append<string>(items, rest);
                }
            }
            return false;
        }

        /// <summary>
        /// The walk starts from fromId's successors rather than fromId itself, so fromId == toId is
        /// true only if some non-dead cycle leads back to it. fromId is not pre-marked as seen.
        /// </summary>
        internal static bool HasDeadRewindPath(FSharpSet<string> deadRewindWorks, FSharpMap<string, FSharpList<string>> forward,
                                               string fromId, string toId)
        {
            FSharpOption<FSharpList<string>> start = MapModule.TryFind<string, FSharpList<string>>(fromId, forward);
            FSharpList<string> frontier = start != null ? start.Value : FSharpList<string>.Empty;
            return CanReachAvoidingDeadWorks(deadRewindWorks, forward, toId, SetModule.Empty<string>(), frontier);
        }

        public static bool isSelfLoopingRound(ControlProjectIr ir, string commandWorkId, FSharpList<string> observeWorkIds)
        {
            // An empty observe list yields false without building any maps.
            if (observeWorkIds.TailOrNull == null) return false;
            // Map.ofList keeps the last pair for a duplicated key, so if two works share an id,
            // the later one in ir.Works is the one used.
            FSharpMap<string, IrWork> byId =
                MapModule.OfList<string, IrWork>(
                    ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByIdMapper.Instance, ir.Works));
            FSharpSet<string> inScope =
                new FSharpSet<string>(
                    MapModule.Keys<string, IrWork>(
                        MapModule.Filter<string, IrWork>(new KnownWorkFilter(ir), byId)));
            // Builds source-to-targets adjacency from the edges that pass
            // NonResetNonSelfCycleEdgeFilter. The edge pairs are grouped by source, and each group
            // is reduced by GroupedEdgeMapper.
            FSharpMap<string, FSharpList<string>> forward =
                MapModule.OfList<string, FSharpList<string>>(
                    ListModule.Map<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>(
                        GroupedEdgeMapper.Instance,
                        ListModule.GroupBy<Tuple<string, string>, string>(
                            EdgeSourceSelector.Instance,
                            ListModule.Collect<IrEdgeGroup, Tuple<string, string>>(
                                EdgeGroupPairs.Instance,
                                ListModule.Filter<IrEdgeGroup>(NonResetNonSelfCycleEdgeFilter.Instance, ir.Edges)))));
            // True if any observe work id satisfies DeadRewindObservationFilter, which is given
            // the command work id, the in-scope ids and the adjacency.
            return ListModule.Exists<string>(new DeadRewindObservationFilter(commandWorkId, inScope, forward), observeWorkIds);
        }

        /// <summary>
        /// Depth-first collection of every work reachable from the pending list, including the
        /// starting works themselves, since each popped work is added to seen. Each expansion scans
        /// all of scopedEdges to find targets of the current source.
        /// </summary>
        internal static FSharpSet<string> CollectReachableWorks(FSharpList<IrEdgeGroup> scopedEdges, FSharpSet<string> seen,
                                                                FSharpList<string> pending)
        {
            while (pending.TailOrNull != null)
            {
                string current = pending.HeadOrDefault;
                FSharpList<string> rest = pending.TailOrNull;
                if (SetModule.Contains<string>(current, seen))
                {
                    pending = rest;
                }
                else
                {
                    FSharpList<string> newNodes =
                        ListModule.Collect<IrEdgeGroup, string>(new EdgeTargetsForSourceSelector(current), scopedEdges);
                    seen = SetModule.Add<string>(current, seen);
                    pending = Operators.op_Append<string>(newNodes, rest);
                }
            }
            return seen;
        }

        public static FSharpSet<string> terminalWorks(ControlProjectIr ir, string entry, FSharpSet<string> activeScope)
        {
            FSharpList<IrEdgeGroup> scopedEdges =
                ListModule.Filter<IrEdgeGroup>(new ActiveScopeEdgeFilter(activeScope), ir.Edges);
            // Starting with only entry means entry is always in reachable, even when it has no
            // scoped edges.
            FSharpSet<string> reachable =
                CollectReachableWorks(scopedEdges, SetModule.Empty<string>(),
                                      FSharpList<string>.Cons(entry, FSharpList<string>.Empty));
            // Only edge groups passing EdgeGroupTargetFilter contribute their sources here. For
            // example, if entry A leads to B and C, and B and C appear only as targets, then the
            // result is {B, C} (intersected with activeScope), because A is a source.
            FSharpSet<string> hasOutgoingEdge =
                new FSharpSet<string>(
                    ListModule.Collect<IrEdgeGroup, string>(
                        EdgeGroupSources.Instance,
                        ListModule.Filter<IrEdgeGroup>(EdgeGroupTargetFilter.Instance, scopedEdges)));
            // Terminal works are those in the active scope that are reachable from entry and
            // absent from the set built from edge group sources; an entry outside the active scope
            // is never returned.
            return SetModule.Intersect<string>(activeScope, reachable) - hasOutgoingEdge;
        }

        /// <summary>
        /// Derives an instance index from the call identifier and tries an index-matched binding
        /// first. Failing that, it accepts a filtered binding only when exactly one matches; zero
        /// or several matches give None (null).
        /// </summary>
        internal static FSharpOption<IrCallSpec> ResolveCallSpecByIndex(MilsCall call, IrWork callerWork, Unit unitVar)
        {
            FSharpOption<int> instanceIndexOpt;
            // For "X.call3", dotIndex points at ".call" and the five characters are skipped,
            // leaving "3". If that text does not parse, for example "X.callA", the "#call" form is
            // not tried.
            int dotIndex = call.identifier.LastIndexOf(".call", StringComparison.OrdinalIgnoreCase);
            if (dotIndex >= 0)
            {
                instanceIndexOpt = int.TryParse(call.identifier.Substring(dotIndex + 5), out int parsed)
                    ? FSharpOption<int>.Some(parsed)
                    : null;
            }
            else
            {
                int hashIndex = call.identifier.LastIndexOf("#call", StringComparison.OrdinalIgnoreCase);
                if (hashIndex >= 0)
                {
                    // For "X#call2:extra", the suffix is "2:extra", and cutting at the first colon
                    // leaves "2". An empty prefix fails TryParse and gives no index.
                    string suffix = call.identifier.Substring(hashIndex + 5);
                    int colon = suffix.IndexOf(':');
                    string prefix = colon >= 0 ? suffix.Substring(0, colon) : suffix;
                    instanceIndexOpt = int.TryParse(prefix, out int parsedHash)
                        ? FSharpOption<int>.Some(parsedHash)
                        : null;
                }
                else
                {
                    instanceIndexOpt = null;
                }
            }
            FSharpOption<IrCallSpec> instanceBound;
            if (instanceIndexOpt != null)
            {
                int instanceIndex = instanceIndexOpt.Value;
                instanceBound =
                    ListModule.TryFind<IrCallSpec>(new CallIndexAndTargetMatcher(call, instanceIndex),
                                                   callerWork.CallBindings);
            }
            else
            {
                instanceBound = null;
            }
            if (instanceBound != null)
            {
                return FSharpOption<IrCallSpec>.Some(instanceBound.Value);
            }
            FSharpList<IrCallSpec> callBindingsFilter =
                ListModule.Filter<IrCallSpec>(new CallSpecFilter(call), callerWork.CallBindings);
            // A non-null TailOrNull means the list is non-empty, and a null tail of that tail
            // means it has exactly one element.
            if (callBindingsFilter.TailOrNull != null)
            {
                if (callBindingsFilter.TailOrNull.TailOrNull == null)
                {
                    IrCallSpec bound_1 = callBindingsFilter.HeadOrDefault;
                    return FSharpOption<IrCallSpec>.Some(bound_1);
                }
            }
            return null;
        }

        public static FSharpOption<IrCallSpec> tryResolveCallBinding(FSharpMap<string, IrWork> byId, MilsCall call)
        {
            // The work is looked up by the call's callerName; an unknown caller gives None before
            // any binding is examined.
            FSharpOption<IrWork> callee = MapModule.TryFind<string, IrWork>(call.callerName, byId);
            if (callee == null)
            {
                return null;
            }
            IrWork callee2 = callee.Value;
            // A binding matched by call id wins over any index-based rvelteria.
            FSharpOption<IrCallSpec> bound =
                ListModule.TryFind<IrCallSpec>(new CallIdMatcher(call), callee2.CallBindings);
            if (bound != null)
            {
                return FSharpOption<IrCallSpec>.Some(bound.Value);
            }
            return ResolveCallSpecByIndex(call, callee2, null);
        }

        /// <summary>
        /// The observe work registered for the call, or the one resolved from the work table.
        /// </summary>
        internal static string ObserveWorkIdOf(FSharpMap<string, IrWork> byId, FSharpMap<string, string> observeByCallId, MilsCall call)
        {
            // An entry keyed by the call identifier in observeByCallId takes precedence over
            // anything derived from bindings.
            FSharpOption<string> found = MapModule.TryFind<string, string>(call.identifier, observeByCallId);
            return found != null ? found.Value : resolveObserveWorkId(byId, call);
        }

        /// <summary>
        /// Uses the resolved binding's observe work id only when that id is a key in byId. If there
        /// is no binding, no observe id, or the id is unknown, it falls back to call.targetName.
        /// For example, a binding naming an unknown work "W9" yields targetName instead.
        /// </summary>
        internal static string resolveObserveWorkId(FSharpMap<string, IrWork> byId, MilsCall call)
        {
            FSharpOption<IrCallSpec> binding = tryResolveCallBinding(byId, call);
            FSharpOption<string> tmp = binding != null ? binding.Value.ObserveWorkIdOpt : null;
            FSharpOption<string> tmp3;
            if (tmp != null)
            {
                string bindIdRaw = tmp.Value;
                tmp3 = MapModule.ContainsKey<string, IrWork>(bindIdRaw, byId)
                    ? FSharpOption<string>.Some(bindIdRaw)
                    : null;
            }
            else
            {
                tmp3 = null;
            }
            return tmp3 != null ? tmp3.Value : call.targetName;
        }

        /// <summary>
        ///     Converts DS2-R505 runtime guard evidence to the existing typed MILS exceptions.
        /// </summary>
        internal static ExceptionType raiseMilsGuardError<ExceptionType>(IrWork work, string source, TypedInputError error)
        {
            if (ClosedInitialGuard.isArithmeticFault(error))
            {
                // A null or empty reference on an arithmetic fault is replaced by the guard source
                // text, and that replacement is used in both the message and the exception.
                string reference = string.IsNullOrEmpty(error.Reference) ? source : error.Reference;
                string message = string.Format(
                    "{0}: {1} [{2}] {3} while evaluating a guard of Work {4}: {5}",
                    "DS2-R505_ARITHMETIC_FAULT", error.Code, reference, error.Message, work.QualifiedId, source);
                throw new GuardArithmeticFaultException(message, reference, error.Code, source, work.QualifiedId);
            }
            // Unlike the arithmetic branch, the reference is used as given here, so it may be
            // empty in the message.
            string msg = string.Format("{0} [{1}] {2}", error.Code, error.Reference, error.Message);
            throw new GuardInputUnavailableException(msg);
        }

        internal static FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindingsForMils(ControlProjectIr ir)
        {
            // Uses the same version-and-products test as buildTokenContext, so the bindings and
            // the token context are both built in the product-aware mode or both not.
            return (string.Equals(ir.LanguageVersion, "ds2/v2") && ir.Products.TailOrNull != null)
                       ? IrInputBindings.createWithAllProducts(ir)
                       : IrInputBindings.create(ir, FSharpOption<string>.None);
        }

        /// <summary>
        ///     Prepares MILS token evidence, indexed Product initial guard values, command-work Product indices and grouped edges.
        /// </summary>
        internal static MilsTokenContext buildTokenContext(ControlProjectIr ir)
        {
            if (!(string.Equals(ir.LanguageVersion, "ds2/v2") && ir.Products.TailOrNull != null))
            {
                // Outside that mode the context is flagged false and all four maps are empty.
                return new MilsTokenContext(false, MapModule.Empty<string, ScalarValue>(),
                                            MapModule.Empty<int, FSharpMap<string, ScalarValue>>(),
                                            MapModule.Empty<string, int>(),
                                            MapModule.Empty<string, FSharpList<string>>());
            }
            else
            {
                GuardEnvironment env = ClosedInitialGuard.environment(ir);
                // Product initial guard maps are keyed by the zero-based position of each Product
                // in ir.Products. The adjacency keeps only edge groups passing
                // EdgeGroupFilter.SharedImplicitTransfer, grouped by source, with each group
                // reduced by DistinctGroupsByKey.
                MilsTokenContext guarded = new MilsTokenContext(true, env.GuardTokenInitial,
                                                                MapModule.OfList<int, FSharpMap<string, ScalarValue>>(
                                                                    ListModule.MapIndexed<IrProductSchema, Tuple<int, FSharpMap<string, ScalarValue>>>(
                                                                        new ProductInitialGuardMapper(env),
                                                                        ir.Products)),
                                                                ClosedInitialGuard.productSpecOfCommandWork(ir),
                                                                MapModule.OfList<string, FSharpList<string>>(
                                                                    ListModule.Map<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>(
                                                                        DistinctGroupsByKey.SharedDistinctGroups,
                                                                        ListModule.GroupBy<Tuple<string, string>, string>(
                                                                            EdgeSourceKey.SharedFirstOfPair,
                                                                            ListModule.Collect<IrEdgeGroup, Tuple<string, string>>(
                                                                                EdgeGroupPairs2.SharedEdgeGroupPairs,
                                                                                ListModule.Filter<IrEdgeGroup>(
                                                                                    EdgeGroupFilter.SharedImplicitTransfer, ir.Edges))))));
                return guarded;
            }
        }
    }
}
