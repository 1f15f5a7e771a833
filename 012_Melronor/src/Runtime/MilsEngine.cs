/*
 * Handles feed submissions against a scan-based run state and supplies small helpers the engine
 * uses over the project IR. A submission is either recorded as an accepted attempt, queued once
 * behind a running round, or refused with a BUSY receipt. Every answer other than acceptance is
 * appended to the feed state's receipt list. The feed state is immutable and held in an FSharpRef,
 * so each change builds a new MilsFeedState and writes it back into the same reference. The other
 * members walk edge groups, split and scan scalar expressions, map abort kinds, parse
 * attribute-tagged initial values, and wrap small lambdas as FSharpFunc classes for the F# list,
 * map and set functions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime;

public static partial class MilsEngine
{
    /// <summary>
    /// Decides one submission for api from origin. A feed counts as busy when its name is in flight
    /// or waiting, or a matching attempt is already recorded. CanRewindApi is asked whether a
    /// rewind cycle is running only when none of these holds. Busy submissions get a BUSY or QUEUED
    /// receipt and never reach attempts.
    /// </summary>
    internal static void HandleFeedSubmission(FSharpMap<string, int> ownDurations, FSharpList<MilsCall> calls, FSharpMap<string, string> observeTargets, ControlProjectIr ir, FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings, MilsTokenContext tokCtx, Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled, FSharpMap<string, IrWork> byId, FSharpMap<string, string> observeByCallId, FSharpFunc<MilsCall, string> observeOf, FSharpOption<MilsFractalTopology> fractalTopoOpt, FSharpMap<string, FSharpList<MilsCall>> callGroups, FSharpMap<string, FSharpList<MilsCall>> callsByTarget, FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId, FSharpMap<string, string> passiveResourceByWorkId, FSharpMap<string, string[]> mutexPeersByWorkId, Dictionary<string, int> eligibleSince, FSharpMap<string, bool> potentialRewindByApi, FSharpMap<string, FSharpSet<string>> rewindCycleWorksByApi, FSharpMap<string, Tuple<FSharpSet<string>, FSharpList<int>, FSharpList<string>, int>> rewindConeByApi, FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt, List<Tuple<MilsFeedApi, string, string>> attempts, FSharpRef<ScanState> state, FSharpRef<FSharpMap<string, MilsCallState>> ledger, FSharpRef<int> scans, FSharpRef<MilsFeedState> feed, MilsFeedApi api, string origin)
    {
        // True when attempts already holds an entry that FeedApiSameFeedFilter matches for this
        // api.
        var _accepted = SeqModule.Exists<Tuple<MilsFeedApi, string, string>>(new FeedApiSameFeedFilter(api), attempts);
        var _inFlight = feed.contents.InFlightMap.ContainsKey(api.apiName);
        // Example: a feed that is waiting but not in flight has _work true even with no attempt. A
        // feed that is neither in flight nor waiting counts as busy only if it was already
        // accepted.
        var _work = _inFlight || feed.contents.WaitingMap.ContainsKey(api.apiName) ? true : _accepted;
        // Evaluated only when _work is false, because && short-circuits. The attempt keys passed
        // in have this api's own command work id removed.
        var _rewindCycleRunning = _work == false && CanRewindApi(ownDurations, calls, observeTargets, ir, bindings, tokCtx, compiled, byId, observeByCallId, observeOf, fractalTopoOpt, callGroups, callsByTarget, effectiveInterlocksByWorkId, passiveResourceByWorkId, mutexPeersByWorkId, eligibleSince, potentialRewindByApi, rewindCycleWorksByApi, rewindConeByApi, guardAt, feed, state.contents, ledger.contents, scans.contents, api, CollectAttemptKeys(attempts, null).Remove(api.commandWorkId));
        if (_work != false || _rewindCycleRunning)
        {
            // The gap check runs only for feeds that are in flight or rewinding. A feed that is
            // busy only because it is waiting or already accepted goes straight to the queue
            // check.
            var _gapPending = (_inFlight || _rewindCycleRunning) && IsGapPending(feed, api, _rewindCycleRunning);
            if (_gapPending)
            {
                AddFeedReceipt(feed, scans.contents, api, origin, "BUSY", "스스로 반복하는 회차가 진행 중이라 투입을 받지 않습니다.", 0);
                return;
            }

            // At most one pending submission is kept per api name, so another one arriving while
            // one is queued or waiting is refused rather than stacked.
            if (feed.contents.QueuedMap.ContainsKey(api.apiName) != false || feed.contents.WaitingMap.ContainsKey(api.apiName) != false)
            {
                AddFeedReceipt(feed, scans.contents, api, origin, "BUSY", "이미 대기 중인 투입이 1건 있어 이번 투입은 받지 않았습니다.", 0);
                return;
            }

            var _current = feed.contents;
            // Only QueuedMap changes here. The origin is stored under the api name, and every
            // other map, list and set is carried over as it was.
            feed.contents = new MilsFeedState(_current.InFlightMap, feed.contents.QueuedMap.Add(api.apiName, origin), _current.WaitingMap, _current.RoundList, _current.ReceiptList, _current.CausalRoundMap, _current.CompletedSelfLoopSet, _current.SeenSelfRestartSet);
            AddFeedReceipt(feed, scans.contents, api, origin, "QUEUED", "진행 중인 회차가 끝나고 명령 동작이 다시 준비되면 시작합니다.", 0);
            return;
        }

        // The accepted path writes no receipt. It records the api together with the status
        // ACCEPTED and the origin.
        attempts.Add(new Tuple<MilsFeedApi, string, string>(api, "ACCEPTED", origin));
    }

    /// <summary>
    /// Records the answer to one feed submission: the receipt is appended to the feed state's
    /// receipts, which stay in submission order.
    /// </summary>
    internal static void AddFeedReceipt(FSharpRef<MilsFeedState> feed, int scan, MilsFeedApi api, string origin, string status, string reason, int round)
    {
        MilsFeedState current = feed.contents;
        MilsFeedReceipt receipt = new MilsFeedReceipt(scan, api.apiName, origin, status, reason, round);
        // ListModule.Append copies the existing receipt list to put the new item at the end, so
        // each receipt costs time linear in the number already stored.
        feed.contents = new MilsFeedState(current.InFlightMap, current.QueuedMap, current.WaitingMap, current.RoundList, ListModule.Append(current.ReceiptList, FSharpList<MilsFeedReceipt>.Cons(receipt, FSharpList<MilsFeedReceipt>.Empty)), current.CausalRoundMap, current.CompletedSelfLoopSet, current.SeenSelfRestartSet);
    }

    /// <summary>
    /// Builds run options with only maxScans and sampleEveryScans taken from the caller. The other
    /// slots get null or 0, and the checkpoint callback ignores its argument.
    /// </summary>
    internal static MilsRunOptions legacy(int maxScans, FSharpOption<int> sampleEveryScans) => new MilsRunOptions(null, null, 0, maxScans, sampleEveryScans, 0, FSharpFunc<MilsCheckpoint, Unit>.FromConverter(_ => null));

    /// <summary>
    /// Depth-first closure over session.scopedEdges in which pending acts as a stack. Start nodes
    /// are included in the result, and the seen check makes cycles terminate. Example: with edges
    /// A→B, B→C and C→A and pending [A], seen grows to {A}, then {A,B}, then {A,B,C}. A is then
    /// popped, skipped, and {A,B,C} is returned.
    /// </summary>
    internal static FSharpSet<string> CollectReachableWorks(MilsSession session, FSharpSet<string> seen, FSharpList<string> pending)
    {
        while (true)
        {
            if (pending.IsEmpty)
            {
                return seen;
            }

            var _n = pending.Head;
            var _pending_2 = pending.Tail;
            // Nodes already in seen, including any passed in by the caller, are popped without
            // being expanded again.
            if (seen.Contains(_n))
            {
                pending = _pending_2;
                continue;
            }

            var _additions = ListModule.Collect<IrEdgeGroup, string>(new OutgoingTargetsSelector(_n), session.scopedEdges);
            seen = seen.Add(_n);
            // Prepending the new targets keeps the walk depth-first. The loop replaces recursion,
            // so long chains do not grow the call stack.
            pending = ListModule.Append(_additions, _pending_2);
        }
    }

    /// <summary>
    /// Flattens nested binary nodes whose operator is exactly "and" (ordinal and case-sensitive)
    /// into their operands, left before right. Example: (a and b) and (c or d) gives [a; b; c or
    /// d]. Any other expression, including one using "AND", comes back as a one-item list.
    /// </summary>
    internal static FSharpList<ScalarExpression> SplitConjuncts(ScalarExpression _arg1)
    {
        if (_arg1 is ScalarExpression.ScalarBinary _binary && string.Equals(_binary.Item1, "and"))
        {
            var _right = _binary.Item3;
            var _left = _binary.Item2;
            return ListModule.Append(SplitConjuncts(_left), SplitConjuncts(_right));
        }

        return FSharpList<ScalarExpression>.Cons(_arg1, FSharpList<ScalarExpression>.Empty);
    }

    /// <summary>
    /// Lists the names of plain and bound references by descending through unary and binary nodes,
    /// left operand first. Duplicates are kept, so x + x yields [x; x]. Any other node kind
    /// contributes nothing, which means an expression with no references gives an empty list.
    /// </summary>
    internal static FSharpList<string> CollectReferencedNames(ScalarExpression _arg2)
    {
        string _name;
        switch (_arg2)
        {
            case ScalarExpression.ScalarReference _sReference:
                _name = _sReference.Item;
                break;
            case ScalarExpression.ScalarBoundReference _boundReference:
                _name = _boundReference.Item1;
                break;
            case ScalarExpression.ScalarUnary _unary:
                return CollectReferencedNames(_unary.Item2);
            case ScalarExpression.ScalarBinary _binary:
                var _right = _binary.Item3;
                var _left = _binary.Item2;
                return ListModule.Append(CollectReferencedNames(_left), CollectReferencedNames(_right));
            default:
                return FSharpList<string>.Empty;
        }

        return FSharpList<string>.Cons(_name, FSharpList<string>.Empty);
    }

    /// <summary>
    /// Only a stored "Interrupted" or "INTERRUPTED" maps to "Interrupted". A missing wid or any
    /// other stored value, such as "interrupted", falls back to "Cancelled".
    /// </summary>
    internal static string ResolveAbortKind(FSharpRef<FSharpMap<string, string>> abortKindMap, string wid)
    {
        var _option = MapModule.TryFind<string, string>(wid, abortKindMap.contents);
        if (_option != null && (string.Equals(_option.Value, "Interrupted") || string.Equals(_option.Value, "INTERRUPTED")))
        {
            return "Interrupted";
        }

        return "Cancelled";
    }

    /// <summary>
    /// Exception that carries an owner work id. Equality and hashing look only at that id, so two
    /// instances with the same id compare equal whatever their stack traces.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Exception)]
    internal class HeldCallOwnerChanged : Exception, IStructuralEquatable
    {
        internal string ownerWorkId;

        internal HeldCallOwnerChanged(string data0)
        {
            ownerWorkId = data0;
        }

        internal HeldCallOwnerChanged()
        {
        }

        protected HeldCallOwnerChanged(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal string Data0 => ownerWorkId;

        /// <summary>
        /// The message is the exception value rendered with F# %+A structural formatting.
        /// </summary>
        public override string Message => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HeldCallOwnerChanged, string>>(new PrintfFormat<FSharpFunc<HeldCallOwnerChanged, string>, Unit, string, string, HeldCallOwnerChanged>("%+A")).Invoke(this);

        public int GetHashCode(IEqualityComparer comp)
        {
            var _hash = 0;
            var _data = Data0;
            // Because _hash starts at 0, both shift terms are 0. The result is therefore the fixed
            // seed plus the id's hash, and a null id contributes 0.
            _hash = -1640531527 + ((_data != null ? _data.GetHashCode() : 0) + ((_hash << 6) + (_hash >> 2)));
            return _hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        internal bool Equals(Exception obj, IEqualityComparer comp) => obj is HeldCallOwnerChanged _other && string.Equals(Data0, _other.Data0);

        public bool Equals(object obj, IEqualityComparer comp) => obj is Exception _exception && this.Equals(_exception, comp);

        internal bool Equals(Exception obj) => obj is HeldCallOwnerChanged _other && string.Equals(Data0, _other.Data0);

        /// <summary>
        /// Accepts any Exception and passes it on. The typed overload then returns false unless the
        /// object is a HeldCallOwnerChanged with the same id.
        /// </summary>
        public override bool Equals(object obj) => obj is Exception _exception && this.Equals(_exception);
    }

    /// <summary>
    /// Rewrites a scoped variable whose initial value ends in a brace-enclosed attribute block,
    /// recomputing its scalar field from the text that comes before the braces.
    /// </summary>
    [Serializable]
    internal sealed class ScopedVariableAttributeParser : FSharpFunc<IrScopedVariable, IrScopedVariable>
    {
        public bool isV2;

        internal ScopedVariableAttributeParser(bool isV2)
        {
            this.isV2 = isV2;
        }

        public override IrScopedVariable Invoke(IrScopedVariable variable)
        {
            // A missing initial value becomes the empty string. The empty string cannot match the
            // pattern below, so the variable is returned unchanged.
            var _x = Operators.DefaultArg<string>(variable.Declaration.InitialValueOpt, "");
            // The value group is the lazily matched text before the first '{', with surrounding
            // whitespace left outside the group. The attrs group is everything inside a single
            // brace pair. Example: " 5 { writable true; } " gives value "5" and attrs " writable
            // true; ". Nothing may follow the closing brace except whitespace.
            var _match = Regex.Match(_x, "^\\s*(?<value>[^{]*?)\\s*\\{(?<attrs>[^}]*)\\}\\s*$", RegexOptions.Singleline);
            if (!_match.Success)
            {
                return variable;
            }

            // The field metadata is rebuilt from a "Type = value" string with the attribute block
            // stripped. For example, type Int with value 5 gives "Int = 5".
            var _field = Melronor.Ir.TypedInput.fieldMetadata(variable.Declaration.Name, variable.Declaration.TypeName + " = " + _match.Groups["value"].Value.Trim());
            // The flag needs the whole word writable, whitespace, true and a semicolon. "writable
            // true;" sets it, while "writable true" without the semicolon or "writable false;"
            // does not.
            var _meta = Regex.IsMatch(_match.Groups["attrs"].Value, "\\bwritable\\s+true\\s*;");
            var _variable_1 = variable.SystemName;
            var _qualified = variable.QualifiedName;
            var _declaration = variable.Declaration;
            var _name = _field.Name;
            var _kind = _field.Kind;
            FSharpOption<ScalarValue> _defaultValue_1;
            // A writable variable outside V2 mode, or any variable with an address, starts as
            // UnmeasuredValue instead of the parsed default. Otherwise the metadata's default is
            // kept.
            if ((_meta && !isV2) || variable.Declaration.AddressOpt != null)
            {
                _defaultValue_1 = FSharpOption<ScalarValue>.Some(ScalarValue.UnmeasuredValue);
            }
            else
            {
                _defaultValue_1 = _field.DefaultValue;
            }

            // The system name, the qualified name and the original declaration are carried over,
            // and that declaration still has the braces in its initial value. Only the scalar
            // field is replaced.
            return new IrScopedVariable(_variable_1, _qualified, _declaration, new IrScalarField(_name, _kind, _defaultValue_1, _field.ExcludedFromMatch, _field.RawName, _field.RawTypeName, _field.Errors));
        }
    }

    /// <summary>
    /// Pairs each work with its Id, giving the key-value tuples that an id-keyed F# map is built
    /// from.
    /// </summary>
    [Serializable]
    internal sealed class WorkByIdMapper : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal static readonly WorkByIdMapper Instance = new WorkByIdMapper();

        public override Tuple<string, IrWork> Invoke(IrWork w) => new Tuple<string, IrWork>(w.Id, w);
    }

    /// <summary>
    /// Two-argument predicate over a key and a work, as map filters call it. The key is ignored,
    /// and the result comes from isStaticDeadRewindWork on the work alone.
    /// </summary>
    [Serializable]
    internal sealed class KnownWorkFilter : OptimizedClosures.FSharpFunc<string, IrWork, bool>
    {
        public ControlProjectIr ir;

        internal KnownWorkFilter(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        public override bool Invoke(string _arg1, IrWork w) => MilsEngine.isStaticDeadRewindWork(ir, w);
    }

    [Serializable]
    internal sealed class PairSecondSelector : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly PairSecondSelector Instance = new PairSecondSelector();

        public override string Invoke(Tuple<string, string> tupledArg) => tupledArg.Item2;
    }

    /// <summary>
    /// Drops the repeated key from grouped pairs, keeping their order: ("A", [("A","B");
    /// ("A","C")]) becomes ("A", ["B"; "C"]).
    /// </summary>
    [Serializable]
    internal sealed class GroupedEdgeMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
    {
        internal static readonly GroupedEdgeMapper Instance = new GroupedEdgeMapper();

        public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
        {
            var _forward = tupledArg.Item1;
            var _item = tupledArg.Item2;
            return new Tuple<string, FSharpList<string>>(_forward, ListModule.Map<Tuple<string, string>, string>(PairSecondSelector.Instance, _item));
        }
    }

    /// <summary>
    /// Takes the first item of a pair, which is the source in the pairs that EdgeGroupPairs builds.
    /// </summary>
    [Serializable]
    internal sealed class EdgeSourceSelector : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly EdgeSourceSelector Instance = new EdgeSourceSelector();

        public override string Invoke(Tuple<string, string> tupledArg) => tupledArg.Item1;
    }

    [Serializable]
    internal sealed partial class EdgeGroupPairs : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
    {
        /// <summary>
        /// Pairs come out grouped by source, in source order: sources [A; B] with targets [X; Y]
        /// give [(A,X); (A,Y); (B,X); (B,Y)]. An empty source or target list yields no pairs.
        /// </summary>
        internal static readonly EdgeGroupPairs Instance = new EdgeGroupPairs();

        /// <summary>Every source of the edge group paired with every target, by reference.</summary>
        public override FSharpList<Tuple<string, string>> Invoke(IrEdgeGroup edge) =>
            ListModule.Collect<EndpointItem, Tuple<string, string>>(
                FSharpFunc<EndpointItem, FSharpList<Tuple<string, string>>>.FromConverter(s =>
                    ListModule.Map<EndpointItem, Tuple<string, string>>(
                        FSharpFunc<EndpointItem, Tuple<string, string>>.FromConverter(t => new Tuple<string, string>(s.Ref, t.Ref)),
                        edge.Targets)),
                edge.Sources);

    }

    /// <summary>
    /// Keeps an edge only if it is neither an explicit reset nor a self cycle. An explicit reset is
    /// rejected whatever its self-cycle flag says.
    /// </summary>
    [Serializable]
    internal sealed class NonResetNonSelfCycleEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        internal static readonly NonResetNonSelfCycleEdgeFilter Instance = new NonResetNonSelfCycleEdgeFilter();

        public override bool Invoke(IrEdgeGroup edge) => edge.IsExplicitReset ? false : !edge.IsSelfCycle;
    }

    /// <summary>
    /// Captures the command work id, the dead-rewind work set and the forward adjacency. A list of
    /// observation ids can then be filtered by HasDeadRewindPath, with each id checked against the
    /// same command work.
    /// </summary>
    [Serializable]
    internal sealed class DeadRewindObservationFilter : FSharpFunc<string, bool>
    {
        public string commandWorkId;
        public FSharpSet<string> deadRewindWorks;
        public FSharpMap<string, FSharpList<string>> forward;

        internal DeadRewindObservationFilter(string commandWorkId, FSharpSet<string> deadRewindWorks, FSharpMap<string, FSharpList<string>> forward)
        {
            this.commandWorkId = commandWorkId;
            this.deadRewindWorks = deadRewindWorks;
            this.forward = forward;
        }

        public override bool Invoke(string obsId) => MilsEngine.HasDeadRewindPath(deadRewindWorks, forward, obsId, commandWorkId);
    }

    [Serializable]
    internal sealed class ActiveScopeSourceFilter : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> activeScope;

        internal ActiveScopeSourceFilter(FSharpSet<string> activeScope)
        {
            this.activeScope = activeScope;
        }

        public override bool Invoke(EndpointItem source) => activeScope.Contains(source.Ref);
    }

    [Serializable]
    internal sealed class ActiveScopeEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        public FSharpSet<string> activeScope;

        internal ActiveScopeEdgeFilter(FSharpSet<string> activeScope)
        {
            this.activeScope = activeScope;
        }

        /// <summary>
        /// An edge passes when it is not an explicit reset and at least one of its sources lies in
        /// activeScope. An edge with no sources never passes.
        /// </summary>
        public override bool Invoke(IrEdgeGroup edge) => edge.IsExplicitReset ? false : ListModule.Exists<EndpointItem>(new MilsEngine.ActiveScopeSourceFilter(activeScope), edge.Sources);
    }

    [Serializable]
    internal sealed class SourceRefMatcher : FSharpFunc<EndpointItem, bool>
    {
        public string id;

        internal SourceRefMatcher(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// String == is ordinal and treats two null refs as equal.
        /// </summary>
        public override bool Invoke(EndpointItem source) => source.Ref == id;
    }

    [Serializable]
    internal sealed class TargetRefSelector : FSharpFunc<EndpointItem, string>
    {
        internal static readonly TargetRefSelector Instance = new TargetRefSelector();

        public override string Invoke(EndpointItem target) => target.Ref;
    }

    [Serializable]
    internal sealed class NonExitRoleFilter : FSharpFunc<EndpointItem, bool>
    {
        internal static readonly NonExitRoleFilter Instance = new NonExitRoleFilter();

        public override bool Invoke(EndpointItem target)
        {
            var _a = target.Role;
            var _b = EndpointRole.ExitRole;
            // Drops targets whose role is ExitRole, compared with F# generic structural equality.
            return !_a.Equals(_b, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    /// <summary>
    /// Gives the non-exit target refs of an edge that lists id among its sources, and an empty list
    /// otherwise. Collecting it over all edges therefore yields the successors of id.
    /// Explicit-reset edges are not excluded, and a target reached through several edges appears
    /// once per edge.
    /// </summary>
    [Serializable]
    internal sealed class EdgeTargetsForSourceSelector : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        public string id;

        internal EdgeTargetsForSourceSelector(string id)
        {
            this.id = id;
        }

        public override FSharpList<string> Invoke(IrEdgeGroup edge)
        {
            var _value = ListModule.Exists<EndpointItem>(new MilsEngine.SourceRefMatcher(id), edge.Sources);
            return _value == false ? FSharpList<string>.Empty : ListModule.Map<EndpointItem, string>(TargetRefSelector.Instance, ListModule.Filter<EndpointItem>(NonExitRoleFilter.Instance, edge.Targets));
        }
    }

    [Serializable]
    internal sealed partial class EndpointItemNameSelector : FSharpFunc<EndpointItem, string>
    {
        /// <summary>
        /// Reads an endpoint's Ref, whatever its role.
        /// </summary>
        public override string Invoke(EndpointItem source) => source.Ref;
    }
}
