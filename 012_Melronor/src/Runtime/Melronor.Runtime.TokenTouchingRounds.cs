/*
 * Function objects nested in RuntimeEngine, passed to F# list, set and map operations as
 * selectors, filters, choosers, comparers and curried wrappers. Stateless ones expose one shared
 * static Instance. The others take their inputs in the constructor, keep them in public fields,
 * and read those fields again on every Invoke. Together they turn edge groups into source/target
 * id pairs, test interlocks and calls for token syntax, pick API rounds and records by work id,
 * name or reachability, and match command kinds. The shown code writes the captured fields only in
 * constructors.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        internal sealed partial class PairListProjection : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
        {
            /// <summary>
            /// Keeps the key and maps each pair of the list through SecondItemSelector3.Instance.
            /// ListModule.Map keeps list order, so ("k", [p1; p2]) becomes ("k", [sel p1; sel p2]),
            /// and an empty list stays empty.
            /// </summary>
            public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
            {
                string key = tupledArg.Item1;
                FSharpList<Tuple<string, string>> pairs = tupledArg.Item2;
                return new Tuple<string, FSharpList<string>>(key, ListModule.Map<Tuple<string, string>, string>(SecondItemSelector3.Instance, pairs));
            }

            /// <summary>
            /// The projection holds no state, so every caller can share this one instance.
            /// </summary>
            internal static readonly PairListProjection Instance = new PairListProjection();
        }

        [Serializable]
        internal sealed class FirstItemSelector7 : FSharpFunc<Tuple<string, string>, string>
        {
            internal FirstItemSelector7()
            {
            }

            /// <summary>
            /// Returns the first component and drops the second, so ("a", "b") gives "a".
            /// </summary>
            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly FirstItemSelector7 Instance = new FirstItemSelector7();
        }

        [Serializable]
        internal sealed partial class EdgeGroupPairsSelector2 : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
        {
            internal EdgeGroupPairsSelector2()
            {
            }

            internal static readonly EdgeGroupPairsSelector2 Instance = new EdgeGroupPairsSelector2();
            /// <summary>Every source of the group paired with every target that is not an exit.</summary>
            public override global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> Invoke(global::Melronor.Ir.IrEdgeGroup ed)
            {
                // Builds into a mutable List first, because the nested loops append one pair at a
                // time, and converts to an immutable F# list only at the end.
                var pairs = new global::System.Collections.Generic.List<global::System.Tuple<string, string>>();
                // Order is source-major: with sources [A; B] and targets [X; E; Y], where only E
                // passes IsExitFilter, the result is (A,X), (A,Y), (B,X), (B,Y). If either side is
                // empty the result is empty, and repeated refs give repeated pairs.
                foreach (global::Melronor.Core.EndpointItem s in ed.Sources)
                    foreach (global::Melronor.Core.EndpointItem t in ed.Targets)
                        if (!RuntimeEngine.IsExitFilter.Shared.Invoke(t)) pairs.Add(global::System.Tuple.Create(s.Ref, t.Ref));
                // OfSeq keeps the order in which pairs were added.
                return global::Microsoft.FSharp.Collections.ListModule.OfSeq(pairs);
            }
        }

        [Serializable]
        internal sealed class NonResetEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            internal NonResetEdgeFilter()
            {
            }

            /// <summary>
            /// Keeps a group only when it is not flagged IsExplicitReset, so explicit reset edges
            /// drop out of whatever list this filters.
            /// </summary>
            public override bool Invoke(IrEdgeGroup e)
            {
                return !e.IsExplicitReset;
            }

            internal static readonly NonResetEdgeFilter Instance = new NonResetEdgeFilter();
        }

        [Serializable]
        internal sealed class InterlockSpecFilter : FSharpFunc<IrInterlockSpec, bool>
        {
            /// <summary>
            /// The flag is set once at construction and passed unchanged to the token-syntax check
            /// on every call.
            /// </summary>
            public bool isV1;

            internal InterlockSpecFilter(bool isV1)
            {
                this.isV1 = isV1;
            }

            /// <summary>
            /// The decision rests only on the interlock's Expr; no other member of the spec is
            /// read.
            /// </summary>
            public override bool Invoke(IrInterlockSpec ilk)
            {
                return ClosedInitialGuard.exprReferencesAnyTokenSyntax(isV1, ilk.Expr);
            }
        }

        [Serializable]
        internal sealed class InterlockTokenSyntaxPredicate : FSharpFunc<IrInterlockSpec, bool>
        {
            public bool isV1;

            internal InterlockTokenSyntaxPredicate(bool isV1)
            {
                this.isV1 = isV1;
            }

            /// <summary>
            /// Same test as InterlockSpecFilter. CallSpecFilter builds this one to scan a call's
            /// interlocks.
            /// </summary>
            public override bool Invoke(IrInterlockSpec ilk)
            {
                return ClosedInitialGuard.exprReferencesAnyTokenSyntax(isV1, ilk.Expr);
            }
        }

        [Serializable]
        internal sealed class CallSpecFilter : FSharpFunc<IrCallSpec, bool>
        {
            public bool isV1;

            internal CallSpecFilter(bool isV1)
            {
                this.isV1 = isV1;
            }

            /// <summary>
            /// A call counts if its WhenExpr, its WhileExpr or any of its interlocks references
            /// token syntax under the captured isV1 flag.
            /// </summary>
            public override bool Invoke(IrCallSpec cb)
            {
                // || short-circuits, so WhileExpr is checked only when WhenExpr fails, and the
                // interlocks are scanned only when both fail.
                if (RuntimeEngine.ReferencesTokenSyntax(isV1, cb.WhenExpr) || RuntimeEngine.ReferencesTokenSyntax(isV1, cb.WhileExpr))
                {
                    return true;
                }
                // Exists stops at the first matching interlock and returns false for an empty
                // Interlocks list. A new predicate is allocated on each call that gets this far.
                return ListModule.Exists<IrInterlockSpec>(new InterlockTokenSyntaxPredicate(isV1), cb.Interlocks);
            }
        }

        [Serializable]
        internal sealed class RootKindLookup : FSharpFunc<int, string>
        {
            /// <summary>
            /// Root number to kind. Only read here, never changed.
            /// </summary>
            public Dictionary<int, string> rootKindMap;

            internal RootKindLookup(Dictionary<int, string> rootKindMap)
            {
                this.rootKindMap = rootKindMap;
            }

            /// <summary>
            /// Returns the mapped kind, or "" when the root has no entry, so callers must treat ""
            /// as no kind. With {3 -&gt; "x"}, Invoke(3) gives "x" and Invoke(7) gives "".
            /// </summary>
            public override string Invoke(int root)
            {
                string kind;
                if (rootKindMap.TryGetValue(root, out kind))
                {
                    return kind;
                }
                return "";
            }
        }

        [Serializable]
        internal sealed class WatchedWorkIdMapper : FSharpFunc<string, FSharpOption<string>>
        {
            /// <summary>
            /// The six captured values are forwarded unchanged to ResolveCommandKind and
            /// ReachesDynamicWork on each call.
            /// </summary>
            public ControlProjectIr ir;
            public FSharpSet<string> commandIds;
            public FSharpMap<string, IrWork> worksByIdForWatch;
            public FSharpMap<string, string> kindOfCommand;
            public FSharpList<string> boundKinds;
            public FSharpMap<string, FSharpList<string>> forwardAdj;

            internal WatchedWorkIdMapper(ControlProjectIr ir, FSharpSet<string> commandIds, FSharpMap<string, IrWork> worksByIdForWatch, FSharpMap<string, string> kindOfCommand, FSharpList<string> boundKinds, FSharpMap<string, FSharpList<string>> forwardAdj)
            {
                this.ir = ir;
                this.commandIds = commandIds;
                this.worksByIdForWatch = worksByIdForWatch;
                this.kindOfCommand = kindOfCommand;
                this.boundKinds = boundKinds;
                this.forwardAdj = forwardAdj;
            }

            /// <summary>
            /// Chooser over work ids. It returns Some(kind) when the id should be watched and None
            /// otherwise, so List.choose-style callers keep only watched ids together with their
            /// kinds.
            /// </summary>
            public override FSharpOption<string> Invoke(string wid)
            {
                // The resolved kind is computed for every id, whether or not the reach test is
                // needed later.
                string kind = RuntimeEngine.ResolveCommandKind(commandIds, kindOfCommand, boundKinds, wid);
                // ReachesDynamicWork runs only when the resolved kind is "". An id with no kind
                // that still reaches dynamic work yields Some(""), not None, so a kept entry can
                // carry an empty kind.
                if (!string.Equals(kind, "") || RuntimeEngine.ReachesDynamicWork(ir, worksByIdForWatch, kindOfCommand, forwardAdj, wid, null))
                {
                    return FSharpOption<string>.Some(kind);
                }
                // null is the F# None value for an option, so this id is dropped.
                return null;
            }
        }

        [Serializable]
        internal sealed class CommandWorkIdSelector : FSharpFunc<IrApiRound, string>
        {
            internal CommandWorkIdSelector()
            {
            }

            /// <summary>
            /// Projects a round to the work id of its command. The other selectors and predicates
            /// over IrApiRound also test this id.
            /// </summary>
            public override string Invoke(IrApiRound r)
            {
                return r.CommandWorkId;
            }

            internal static readonly CommandWorkIdSelector Instance = new CommandWorkIdSelector();
        }

        [Serializable]
        internal sealed class WatchedRoundPredicate : FSharpFunc<IrApiRound, bool>
        {
            /// <summary>
            /// The same map, lookup and adjacency values that WatchedWorkIdMapper forwards, minus
            /// the command id set and bound kinds.
            /// </summary>
            public ControlProjectIr ir;
            public FSharpMap<string, IrWork> worksByIdForWatch;
            public FSharpMap<string, string> kindOfCommand;
            public FSharpMap<string, FSharpList<string>> forwardAdj;

            internal WatchedRoundPredicate(ControlProjectIr ir, FSharpMap<string, IrWork> worksByIdForWatch, FSharpMap<string, string> kindOfCommand, FSharpMap<string, FSharpList<string>> forwardAdj)
            {
                this.ir = ir;
                this.worksByIdForWatch = worksByIdForWatch;
                this.kindOfCommand = kindOfCommand;
                this.forwardAdj = forwardAdj;
            }

            /// <summary>
            /// Applies the same reach test as WatchedWorkIdMapper to the round's command work id,
            /// but ignores the command kind, so a round with a resolved kind that does not reach
            /// dynamic work fails here.
            /// </summary>
            public override bool Invoke(IrApiRound r)
            {
                return RuntimeEngine.ReachesDynamicWork(ir, worksByIdForWatch, kindOfCommand, forwardAdj, r.CommandWorkId, null);
            }
        }

        [Serializable]
        internal sealed class ApiNameSelector2 : FSharpFunc<IrApiRound, string>
        {
            internal ApiNameSelector2()
            {
            }

            /// <summary>
            /// Projects a round to its API name, for example as the key when grouping or when
            /// collecting names into a set.
            /// </summary>
            public override string Invoke(IrApiRound r)
            {
                return r.ApiName;
            }

            internal static readonly ApiNameSelector2 Instance = new ApiNameSelector2();
        }

        [Serializable]
        internal sealed class TokenTouchingRoundPredicate : FSharpFunc<IrApiRound, bool>
        {
            public FSharpSet<string> tokenTouchingCommandIds;

            internal TokenTouchingRoundPredicate(FSharpSet<string> tokenTouchingCommandIds)
            {
                this.tokenTouchingCommandIds = tokenTouchingCommandIds;
            }

            /// <summary>
            /// Set membership on CommandWorkId: a round passes only when its command work id is in
            /// the captured set, compared as an exact string match.
            /// </summary>
            public override bool Invoke(IrApiRound r)
            {
                return tokenTouchingCommandIds.Contains(r.CommandWorkId);
            }
        }

        [Serializable]
        internal sealed class TokenTouchingRecordPredicate : FSharpFunc<ApiRoundRecord, bool>
        {
            public FSharpSet<string> tokenTouchingApiNames;

            internal TokenTouchingRecordPredicate(FSharpSet<string> tokenTouchingApiNames)
            {
                this.tokenTouchingApiNames = tokenTouchingApiNames;
            }

            /// <summary>
            /// Tests the record's apiLabel against a set of API names, so a record passes only when
            /// its label equals one of those names exactly.
            /// </summary>
            public override bool Invoke(ApiRoundRecord r)
            {
                return tokenTouchingApiNames.Contains(r.apiLabel);
            }
        }

        [Serializable]
        internal sealed class TokenTouchingFilter : FSharpFunc<string, bool>
        {
            public FSharpSet<string> tokenTouchingCommandIds;

            internal TokenTouchingFilter(FSharpSet<string> tokenTouchingCommandIds)
            {
                this.tokenTouchingCommandIds = tokenTouchingCommandIds;
            }

            /// <summary>
            /// The same membership test as TokenTouchingRoundPredicate, applied to a bare id string
            /// instead of a round.
            /// </summary>
            public override bool Invoke(string value)
            {
                return tokenTouchingCommandIds.Contains(value);
            }
        }

        [Serializable]
        internal sealed class NameOfTupleSelector : FSharpFunc<Tuple<string, int>, string>
        {
            internal NameOfTupleSelector()
            {
            }

            /// <summary>
            /// Returns the string component of a (string, int) pair and drops the count, so
            /// ("Start", 2) gives "Start".
            /// </summary>
            public override string Invoke(Tuple<string, int> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly NameOfTupleSelector Instance = new NameOfTupleSelector();
        }

        [Serializable]
        internal sealed class LabelOfTupleSelector : FSharpFunc<Tuple<string, int>, string>
        {
            internal LabelOfTupleSelector()
            {
            }

            /// <summary>
            /// Same projection as NameOfTupleSelector: the first item, with the int ignored.
            /// </summary>
            public override string Invoke(Tuple<string, int> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly LabelOfTupleSelector Instance = new LabelOfTupleSelector();
        }

        [Serializable]
        internal sealed class KeyOfTupleSelector : FSharpFunc<Tuple<string, int>, string>
        {
            internal KeyOfTupleSelector()
            {
            }

            /// <summary>
            /// Same projection again, for use where the string acts as a key.
            /// </summary>
            public override string Invoke(Tuple<string, int> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly KeyOfTupleSelector Instance = new KeyOfTupleSelector();
        }

        [Serializable]
        internal sealed class KindMatchPredicate : FSharpFunc<string, bool>
        {
            public FSharpSet<string> commandIds;
            public FSharpMap<string, string> kindOfCommand;
            public FSharpList<string> boundKinds;
            public string kind;

            internal KindMatchPredicate(FSharpSet<string> commandIds, FSharpMap<string, string> kindOfCommand, FSharpList<string> boundKinds, string kind)
            {
                this.commandIds = commandIds;
                this.kindOfCommand = kindOfCommand;
                this.boundKinds = boundKinds;
                this.kind = kind;
            }

            /// <summary>
            /// Resolves the id's kind the same way WatchedWorkIdMapper does and compares it
            /// ordinally with the captured kind. A captured "" therefore matches every id whose
            /// resolved kind is "".
            /// </summary>
            public override bool Invoke(string wid)
            {
                return string.Equals(RuntimeEngine.ResolveCommandKind(commandIds, kindOfCommand, boundKinds, wid), kind);
            }
        }

        [Serializable]
        internal sealed class BoundKindMatcher : OptimizedClosures.FSharpFunc<string, string, bool>
        {
            public string kind;

            internal BoundKindMatcher(string kind)
            {
                this.kind = kind;
            }

            /// <summary>
            /// Two-argument form, so map-style callers can pass key and value in one call with no
            /// intermediate closure. The key is ignored and only the bound value is compared with
            /// the captured kind.
            /// </summary>
            public override bool Invoke(string key, string bound)
            {
                return string.Equals(bound, kind);
            }
        }

        [Serializable]
        internal sealed class ApiRoundOrdinalComparer2 : OptimizedClosures.FSharpFunc<IrApiRound, IrApiRound, int>
        {
            internal ApiRoundOrdinalComparer2()
            {
            }

            /// <summary>
            /// Orders rounds ordinally by SystemName and then by ApiName, returning negative, zero
            /// or positive.
            /// </summary>
            public override int Invoke(IrApiRound a, IrApiRound b)
            {
                // Ordinal comparison uses character codes and ignores culture, so "B" sorts before
                // "a" (66 < 97) and ties fall through to the API name.
                int c = StringComparer.Ordinal.Compare(a.SystemName, b.SystemName);
                if (c != 0)
                {
                    return c;
                }
                // Reached only when the system names are equal. Two rounds with the same system
                // and API name compare as 0.
                return StringComparer.Ordinal.Compare(a.ApiName, b.ApiName);
            }

            internal static readonly ApiRoundOrdinalComparer2 Instance = new ApiRoundOrdinalComparer2();
        }

        [Serializable]
        internal sealed class PartiallyAppliedStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> MiddleFunc;

            internal PartiallyAppliedStringFunc(FSharpFunc<string, string> middleFunc)
            {
                this.MiddleFunc = middleFunc;
            }

            /// <summary>
            /// Forwards the last string argument to the function captured at construction.
            /// </summary>
            public override string Invoke(string arg)
            {
                return MiddleFunc.Invoke(arg);
            }
        }

        [Serializable]
        internal sealed class CurriedStringFunc2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> LeadingFunc;

            internal CurriedStringFunc2(FSharpFunc<string, FSharpFunc<string, string>> leadingFunc)
            {
                this.LeadingFunc = leadingFunc;
            }

            /// <summary>
            /// Applies the wrapped curried function to the first argument and wraps the partial
            /// result. For f applied as Invoke("a") and then Invoke("b"), the second step calls
            /// f("a")("b").
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                // The first argument is applied once, here. The returned wrapper reuses that
                // partial result for every later second argument.
                FSharpFunc<string, string> next = LeadingFunc.Invoke(arg);
                return new PartiallyAppliedStringFunc(next);
            }
        }

        [Serializable]
        internal sealed class SlotActivePredicate : FSharpFunc<int, bool>
        {
            public WorkRuntimeState ws;

            internal SlotActivePredicate(WorkRuntimeState ws)
            {
                this.ws = ws;
            }

            /// <summary>
            /// Tests whether the entry at index p of the state's callPhasesValues equals 2. The
            /// array is read on each call, so the answer tracks the current contents of ws.
            /// </summary>
            public override bool Invoke(int p)
            {
                // Only the upper bound is checked: an index at or past the end counts as false, so
                // p must not be negative.
                if (p < ws.callPhasesValues.Length)
                {
                    return ws.callPhasesValues[p] == 2;
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class ClosedStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> MiddleFunc;

            internal ClosedStringFunc(FSharpFunc<string, string> middleFunc)
            {
                this.MiddleFunc = middleFunc;
            }

            /// <summary>
            /// Same forwarding as PartiallyAppliedStringFunc: the last argument goes to the
            /// captured function.
            /// </summary>
            public override string Invoke(string arg)
            {
                return MiddleFunc.Invoke(arg);
            }
        }

        [Serializable]
        internal sealed class ClosedCurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> LeadingFunc;

            internal ClosedCurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> leadingFunc)
            {
                this.LeadingFunc = leadingFunc;
            }

            /// <summary>
            /// Same two-step application as CurriedStringFunc2, wrapping the partial result in
            /// ClosedStringFunc.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = LeadingFunc.Invoke(arg);
                return new ClosedStringFunc(next);
            }
        }

        [Serializable]
        internal sealed class EndpointWorkMatcher : FSharpFunc<EndpointItem, bool>
        {
            public IrWork Work;

            internal EndpointWorkMatcher(IrWork work)
            {
                this.Work = work;
            }

            /// <summary>
            /// Matches an endpoint whose Ref equals the captured work's Id, compared ordinally.
            /// Work.Id is read on every call.
            /// </summary>
            public override bool Invoke(EndpointItem source)
            {
                return string.Equals(source.Ref, Work.Id);
            }
        }

        [Serializable]
        internal sealed class TripleStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> TrailingFunc;

            internal TripleStringFunc(FSharpFunc<string, string> trailingFunc)
            {
                this.TrailingFunc = trailingFunc;
            }

            /// <summary>
            /// Innermost step of a three-argument chain; it hands the final string to the function
            /// from the two earlier steps.
            /// </summary>
            public override string Invoke(string arg)
            {
                return TrailingFunc.Invoke(arg);
            }
        }

        [Serializable]
        internal sealed class CurriedSecondStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> MiddleFunc;

            internal CurriedSecondStringFunc(FSharpFunc<string, FSharpFunc<string, string>> middleFunc)
            {
                this.MiddleFunc = middleFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                // Middle step: applies the second argument and wraps the result, so the third
                // argument reaches TripleStringFunc.
                FSharpFunc<string, string> next = MiddleFunc.Invoke(arg);
                return new TripleStringFunc(next);
            }
        }

        [Serializable]
        internal sealed class CurriedTripleStringFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> LeadingFunc;

            internal CurriedTripleStringFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> leadingFunc)
            {
                this.LeadingFunc = leadingFunc;
            }

            /// <summary>
            /// Outer step of a three-argument curried function: f applied to "a", then "b", then
            /// "c" runs as f("a")("b")("c"), one wrapper per step.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = LeadingFunc.Invoke(arg);
                return new CurriedSecondStringFunc(next);
            }
        }

        [Serializable]
        internal sealed class EndpointRefMatcher : FSharpFunc<EndpointItem, bool>
        {
            public IrWork Work;

            internal EndpointRefMatcher(IrWork work)
            {
                this.Work = work;
            }

            /// <summary>
            /// Same test as EndpointWorkMatcher: an endpoint matches when its Ref equals the
            /// captured work's Id.
            /// </summary>
            public override bool Invoke(EndpointItem source)
            {
                return string.Equals(source.Ref, Work.Id);
            }
        }

        [Serializable]
        internal sealed class ForwardStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> TrailingFunc;

            internal ForwardStringFunc(FSharpFunc<string, string> trailingFunc)
            {
                this.TrailingFunc = trailingFunc;
            }

            /// <summary>
            /// Innermost forwarding step for ForwardCurriedTripleFunc.
            /// </summary>
            public override string Invoke(string arg)
            {
                return TrailingFunc.Invoke(arg);
            }
        }

        [Serializable]
        internal sealed class ForwardCurriedFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> MiddleFunc;

            internal ForwardCurriedFunc(FSharpFunc<string, FSharpFunc<string, string>> middleFunc)
            {
                this.MiddleFunc = middleFunc;
            }

            /// <summary>
            /// Middle step: applies the second argument and wraps the result in ForwardStringFunc.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = MiddleFunc.Invoke(arg);
                return new ForwardStringFunc(next);
            }
        }

        [Serializable]
        internal sealed class ForwardCurriedTripleFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> LeadingFunc;

            internal ForwardCurriedTripleFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> leadingFunc)
            {
                this.LeadingFunc = leadingFunc;
            }

            /// <summary>
            /// Same three-step currying as CurriedTripleStringFunc, built from the Forward*
            /// wrappers.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = LeadingFunc.Invoke(arg);
                return new ForwardCurriedFunc(next);
            }
        }

        [Serializable]
        internal sealed class ApiStartFilter : FSharpFunc<Tuple<string, string>, bool>
        {
            public FSharpMap<string, IrWork> worksByIdForWatch;
            public FSharpMap<string, FSharpList<string>> forwardAdj;
            /// <summary>
            /// The target work id that each pair's first item is tested against.
            /// </summary>
            public string wid;

            internal ApiStartFilter(FSharpMap<string, IrWork> worksByIdForWatch, FSharpMap<string, FSharpList<string>> forwardAdj, string wid)
            {
                this.worksByIdForWatch = worksByIdForWatch;
                this.forwardAdj = forwardAdj;
                this.wid = wid;
            }

            /// <summary>
            /// Keeps a pair whose first item, taken as an accepting work id, passes
            /// IsReachableOrSame toward the captured wid; the second item plays no part in the
            /// test.
            /// </summary>
            public override bool Invoke(Tuple<string, string> tupledArg)
            {
                string accWid = tupledArg.Item1;
                // Argument order is accWid first, then wid, so the test is made from the pair's
                // work toward the captured id.
                return RuntimeEngine.IsReachableOrSame(worksByIdForWatch, forwardAdj, accWid, wid);
            }
        }

        [Serializable]
        internal sealed class AccWidPairMatcher : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
        {
            public string accWid;

            internal AccWidPairMatcher(string accWid)
            {
                this.accWid = accWid;
            }

            /// <summary>
            /// Chooser for TryPick: returns the second item of a pair whose first item equals
            /// accWid ordinally, and None otherwise.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
            {
                string key = tupledArg.Item1;
                string value = tupledArg.Item2;
                if (string.Equals(key, accWid))
                {
                    return FSharpOption<string>.Some(value);
                }
                // null is F# None, so TryPick moves on to the next pair.
                return null;
            }
        }

        [Serializable]
        internal sealed class AcceptedStartPicker : FSharpFunc<string, FSharpOption<string>>
        {
            public FSharpList<Tuple<string, string>> reaching;

            internal AcceptedStartPicker(FSharpList<Tuple<string, string>> reaching)
            {
                this.reaching = reaching;
            }

            /// <summary>
            /// Returns the second item of the first pair in reaching whose first item equals
            /// accWid. Later pairs with the same first item are ignored, and an empty or
            /// non-matching list gives None. With [(w1,s1); (w2,s2); (w1,s3)], Invoke("w1") gives
            /// Some s1.
            /// </summary>
            public override FSharpOption<string> Invoke(string accWid)
            {
                return ListModule.TryPick<Tuple<string, string>, string>(new AccWidPairMatcher(accWid), reaching);
            }
        }

        [Serializable]
        internal sealed partial class ApiWorkPicker : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
        {
            /// <summary>
            /// Work lookup by id, captured together with Work for this picker's Invoke.
            /// </summary>
            public FSharpMap<string, IrWork> worksByIdForWatch;
            public IrWork Work;
        }
    }
}
