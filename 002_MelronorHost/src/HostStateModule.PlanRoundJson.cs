/*
 * Small function objects, each an FSharpFunc subclass that can be handed to F# list functions such
 * as ListModule.Map. Some build JsonObject nodes from tuples that describe conflicts, planned
 * commands and round summaries. Others pick tuple fields, pair works with their ids, filter works
 * and edge groups, or expand an edge group into its (source, target) reference pairs. The
 * Forwarding and PartialApplier classes wrap curried functions, so that applying one argument
 * returns the next wrapper, down to a final string. Classes with a static Instance hold no state,
 * while ControlProjectWorkFilter and ApiRoundIndexFinder keep the value passed to their
 * constructor.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Core;
using System.Collections.Generic;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// Reads a conflict tuple laid out as (system, api, command work id, product, conflicting
        /// products) and writes each element under a fixed JSON property name.
        /// </summary>
        internal sealed class ConflictWorkJsonBuilder : FSharpFunc<Tuple<string, string, string, string, FSharpList<string>>, JsonNode>
        {
            internal ConflictWorkJsonBuilder()
            {
            }

            public override JsonNode Invoke(Tuple<string, string, string, string, FSharpList<string>> conflict)
            {
                var json = new JsonObject();
                json["system"] = JsonValue.Create(conflict.Item1);
                json["api"] = JsonValue.Create(conflict.Item2);
                json["commandWorkId"] = JsonValue.Create(conflict.Item3);
                json["product"] = JsonValue.Create(conflict.Item4);
                // Each conflicting product goes through WrapTextAsJson and the results are copied
                // into an array in list order, so an empty list yields an empty JSON array rather
                // than a missing property.
                json["conflictingProducts"] = new JsonArray(
                    ListModule.ToArray(
                        ListModule.Map<string, JsonNode>(WrapTextAsJson.WrapTextAsJsonInstance, conflict.Item5)));
                return json;
            }

            /// <summary>
            /// Shared stateless instance, so callers can reuse it instead of allocating a new
            /// closure per call.
            /// </summary>
            internal static readonly ConflictWorkJsonBuilder Instance = new ConflictWorkJsonBuilder();
        }

        /// <summary>
        /// Returns Item3 of the same five-element conflict tuple, the value ConflictWorkJsonBuilder
        /// writes as commandWorkId.
        /// </summary>
        internal sealed class SelectCommandWorkId : FSharpFunc<Tuple<string, string, string, string, FSharpList<string>>, string>
        {
            internal SelectCommandWorkId()
            {
            }

            public override string Invoke(Tuple<string, string, string, string, FSharpList<string>> conflict)
            {
                return conflict.Item3;
            }

            internal static readonly SelectCommandWorkId Instance = new SelectCommandWorkId();
        }

        /// <summary>
        /// Passes its argument straight to Inner and returns the result unchanged; it is the last
        /// stage of the chain PartialStringFuncApplier builds.
        /// </summary>
        internal sealed class ForwardingStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal ForwardingStringFunc(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Wraps a curried two-string function: Invoke("a") applies Inner to "a" and wraps the
        /// partial result, so a later Invoke("b") on that wrapper returns Inner "a" "b".
        /// </summary>
        internal sealed class PartialStringFuncApplier : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal PartialStringFuncApplier(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new ForwardingStringFunc(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Builds a label from the api (Item2) and product (Item4); for example api "Open" with
        /// product "Y" gives "Open(product Y)", with no space before the parenthesis.
        /// </summary>
        internal sealed class ProductLabelFormatter : FSharpFunc<Tuple<string, string, string, string, FSharpList<string>>, string>
        {
            internal ProductLabelFormatter()
            {
            }

            public override string Invoke(Tuple<string, string, string, string, FSharpList<string>> conflict)
            {
                return $"{conflict.Item2}(product {conflict.Item4})";
            }

            internal static readonly ProductLabelFormatter Instance = new ProductLabelFormatter();
        }

        /// <summary>
        /// Same forwarding behaviour as ForwardingStringFunc; this type is the final stage returned
        /// by PartialStringFuncApplier2.
        /// </summary>
        internal sealed class ForwardingStringFunc2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal ForwardingStringFunc2(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Second stage of a three-string chain: it applies one string to Inner and wraps what it
        /// returns in ForwardingStringFunc2.
        /// </summary>
        internal sealed class PartialStringFuncApplier2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal PartialStringFuncApplier2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new ForwardingStringFunc2(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// First stage of a curried function of three strings; the chain runs
        /// PartialStringFuncApplier3, then PartialStringFuncApplier2, then ForwardingStringFunc2,
        /// and the third argument produces the string from Inner.
        /// </summary>
        internal sealed class PartialStringFuncApplier3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal PartialStringFuncApplier3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                return new PartialStringFuncApplier2(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Forwards an int argument to Inner and returns its string unchanged; it ends the chain
        /// built by PartialIntStringFuncApplier.
        /// </summary>
        internal sealed class ForwardingIntStringFunc : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal ForwardingIntStringFunc(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Wraps a curried function of two ints: applying the first int returns a
        /// ForwardingIntStringFunc that waits for the second.
        /// </summary>
        internal sealed class PartialIntStringFuncApplier : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal PartialIntStringFuncApplier(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                return new ForwardingIntStringFunc(Inner.Invoke(value));
            }
        }

        internal sealed class ForwardingIntStringFunc2 : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal ForwardingIntStringFunc2(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Middle stage of a (string, int, int) chain: it applies the first int to Inner and hands
        /// the rest to ForwardingIntStringFunc2.
        /// </summary>
        internal sealed class PartialIntStringFuncApplier2 : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal PartialIntStringFuncApplier2(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                return new ForwardingIntStringFunc2(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// First stage of a curried function taking a string and then two ints, returning a string;
        /// each Invoke applies one argument and wraps the partial result for the next.
        /// </summary>
        internal sealed class PartialIntStringFuncApplier3 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal PartialIntStringFuncApplier3(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value)
            {
                return new PartialIntStringFuncApplier2(Inner.Invoke(value));
            }
        }

        internal sealed class ForwardingIntStringFunc3 : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal ForwardingIntStringFunc3(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies a string to Inner and wraps the resulting int-to-string function in
        /// ForwardingIntStringFunc3, which takes the last argument.
        /// </summary>
        internal sealed class PartialIntStringFuncApplier4 : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal PartialIntStringFuncApplier4(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string value)
            {
                return new ForwardingIntStringFunc3(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Second stage of a (string, int, string, int) chain: it applies the int and passes the
        /// result to PartialIntStringFuncApplier4.
        /// </summary>
        internal sealed class PartialStringIntFuncApplier : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            internal PartialStringIntFuncApplier(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int value)
            {
                return new PartialIntStringFuncApplier4(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Entry of a curried function of string, int, string and int that returns a string; the
        /// chain runs PartialStringIntFuncApplier2, PartialStringIntFuncApplier,
        /// PartialIntStringFuncApplier4, then ForwardingIntStringFunc3.
        /// </summary>
        internal sealed class PartialStringIntFuncApplier2 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> Inner;

            internal PartialStringIntFuncApplier2(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string value)
            {
                return new PartialStringIntFuncApplier(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Turns a work into an (id, work) pair, the key/value shape for collections keyed by work
        /// id.
        /// </summary>
        internal sealed class WorkIdPairer : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            internal WorkIdPairer()
            {
            }

            public override Tuple<string, IrWork> Invoke(IrWork work)
            {
                return new Tuple<string, IrWork>(work.Id, work);
            }

            internal static readonly WorkIdPairer Instance = new WorkIdPairer();
        }

        /// <summary>
        /// A two-argument closure, so callers can pass the key and the value in one call rather
        /// than applying them one at a time.
        /// </summary>
        internal sealed class ControlProjectWorkFilter : OptimizedClosures.FSharpFunc<string, IrWork, bool>
        {
            /// <summary>
            /// The project IR held at construction; every call checks works against this same IR.
            /// </summary>
            public ControlProjectIr ir;

            internal ControlProjectWorkFilter(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            /// <summary>
            /// The workId key is ignored, so only IsWorkInitiallyGuarded for the captured IR
            /// decides whether the entry passes.
            /// </summary>
            public override bool Invoke(string workId, IrWork work)
            {
                return IsWorkInitiallyGuarded(ir, work);
            }
        }

        /// <summary>
        /// Returns the second element of a pair; on the (source, target) pairs
        /// EdgeGroupPairsSelector builds, that is the target reference.
        /// </summary>
        internal sealed class SecondItemSelector : FSharpFunc<Tuple<string, string>, string>
        {
            internal SecondItemSelector()
            {
            }

            public override string Invoke(Tuple<string, string> pair)
            {
                return pair.Item2;
            }

            internal static readonly SecondItemSelector Instance = new SecondItemSelector();
        }

        /// <summary>
        /// Keeps a group's key and reduces its pair list to the second elements in order; for
        /// example ("A", [("A","B"); ("A","C")]) becomes ("A", ["B"; "C"]).
        /// </summary>
        internal sealed class EdgeGroupKeyMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
        {
            internal EdgeGroupKeyMapper()
            {
            }

            public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> group)
            {
                return new Tuple<string, FSharpList<string>>(
                    group.Item1,
                    ListModule.Map<Tuple<string, string>, string>(SecondItemSelector.Instance, group.Item2));
            }

            internal static readonly EdgeGroupKeyMapper Instance = new EdgeGroupKeyMapper();
        }

        /// <summary>
        /// Returns the first element of a (source, target) pair, the source reference, which
        /// matches the key form in the groups EdgeGroupKeyMapper takes.
        /// </summary>
        internal sealed class EdgeSourceKeySelector : FSharpFunc<Tuple<string, string>, string>
        {
            internal EdgeSourceKeySelector()
            {
            }

            public override string Invoke(Tuple<string, string> pair)
            {
                return pair.Item1;
            }

            internal static readonly EdgeSourceKeySelector Instance = new EdgeSourceKeySelector();
        }

        internal sealed partial class EdgeGroupPairsSelector : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
        {
            internal EdgeGroupPairsSelector()
            {
            }

            /// <summary>
            /// Builds the cross product of the group's sources and targets.
            /// </summary>
            public override FSharpList<Tuple<string, string>> Invoke(IrEdgeGroup edgeGroup)
            {
                // One (source ref, target ref) pair for every source and target of the group.
                var pairs = new List<Tuple<string, string>>();
                // Pairs come out source by source: two sources and three targets give six pairs,
                // the first three for the first source, and either side being empty gives an empty
                // list.
                foreach (EndpointItem source in edgeGroup.Sources)
                    foreach (EndpointItem target in edgeGroup.Targets)
                        pairs.Add(new Tuple<string, string>(source.Ref, target.Ref));
                // Copies the collected pairs into an F# list in the same order.
                return ListModule.OfSeq(pairs);
            }

            internal static readonly EdgeGroupPairsSelector Instance = new EdgeGroupPairsSelector();
        }

        internal sealed class EdgeGroupActiveFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            internal EdgeGroupActiveFilter()
            {
            }

            /// <summary>
            /// Keeps only groups that are neither explicit resets nor self cycles; either flag
            /// being set excludes the group.
            /// </summary>
            public override bool Invoke(IrEdgeGroup edgeGroup)
            {
                return !edgeGroup.IsExplicitReset && !edgeGroup.IsSelfCycle;
            }

            internal static readonly EdgeGroupActiveFilter Instance = new EdgeGroupActiveFilter();
        }

        /// <summary>
        /// Reads a row laid out as (api, planned command count, observed normal completion count)
        /// and writes each value under its own property.
        /// </summary>
        internal sealed class PlanCommandsJsonBuilder : FSharpFunc<Tuple<string, int, int>, JsonNode>
        {
            internal PlanCommandsJsonBuilder()
            {
            }

            public override JsonNode Invoke(Tuple<string, int, int> row)
            {
                var json = new JsonObject();
                json["api"] = JsonValue.Create(row.Item1);
                json["plannedCommands"] = JsonValue.Create(row.Item2);
                json["observeNormalCompletions"] = JsonValue.Create(row.Item3);
                return json;
            }

            internal static readonly PlanCommandsJsonBuilder Instance = new PlanCommandsJsonBuilder();
        }

        /// <summary>
        /// Reads a row laid out as (api, planned commands, rounds completed, rejected receipts);
        /// for example ("Open", 3, 2, 0) becomes an object with those four properties.
        /// </summary>
        internal sealed class RoundSummaryJsonBuilder : FSharpFunc<Tuple<string, int, int, int>, JsonNode>
        {
            internal RoundSummaryJsonBuilder()
            {
            }

            public override JsonNode Invoke(Tuple<string, int, int, int> row)
            {
                var json = new JsonObject();
                json["api"] = JsonValue.Create(row.Item1);
                json["plannedCommands"] = JsonValue.Create(row.Item2);
                json["roundsCompleted"] = JsonValue.Create(row.Item3);
                json["rejectedReceipts"] = JsonValue.Create(row.Item4);
                return json;
            }

            internal static readonly RoundSummaryJsonBuilder Instance = new RoundSummaryJsonBuilder();
        }

        /// <summary>
        /// Wraps an api name as a JSON string value, so a list of names can be mapped into a
        /// JsonArray.
        /// </summary>
        internal sealed class ApiJsonValueCreator : FSharpFunc<string, JsonNode>
        {
            internal ApiJsonValueCreator()
            {
            }

            public override JsonNode Invoke(string api)
            {
                return JsonValue.Create(api);
            }

            internal static readonly ApiJsonValueCreator Instance = new ApiJsonValueCreator();
        }

        internal sealed partial class ApiRoundIndexFinder : FSharpFunc<Tuple<IrApiRound, int, int, bool, bool>, FSharpOption<int>>
        {
            /// <summary>
            /// The round whose row this finder looks for, captured when the finder is built.
            /// </summary>
            public IrApiRound ApiRound;

            internal ApiRoundIndexFinder(IrApiRound apiRound)
            {
                ApiRound = apiRound;
            }

            /// <summary>
            /// The row of the same round gives its completed round count; other rows give None.
            /// </summary>
            public override FSharpOption<int> Invoke(Tuple<IrApiRound, int, int, bool, bool> row)
            {
                // Only Item1 and Item2 are read; matching uses IrApiRound.Equals, and if several
                // rows equal ApiRound, each of them yields Some with its own Item2.
                return row.Item1.Equals(ApiRound)
                    ? FSharpOption<int>.Some(row.Item2)
                    : FSharpOption<int>.None;
            }
        }
    }
}
