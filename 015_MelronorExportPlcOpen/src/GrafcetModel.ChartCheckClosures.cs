/*
 * Supplies F# function objects for GrafcetModel: membership tests over shared HashSet<string>
 * sets, per-work selectors that return a work id only when a transfer edge lists that work as a
 * source, projections of charts and transitions to their lists, and keyers that pair GOING or
 * FINISH steps with their owner work id. The formatting classes build Printf formatters for
 * patterns such as "%s:%s(%d)" and "Z%d_%s_cnt". They feed curried arguments through chains of
 * wrapper stages, where each stage invokes the function it holds and wraps the result in the next
 * stage. Selectors return null, which F# reads as None, to signal no result. The singletons in
 * static fields are shared by every caller.
 */
using System;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetModel
    {
        /// <summary>
        /// Middle stage of the "%s:%s(%d)" chain: it holds the formatter already given the scope
        /// and, once given the name, wraps the remaining int-to-string function in
        /// IntStringFuncWrapper.
        /// </summary>
        internal sealed class BoundFormatterOuter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            /// <summary>
            /// Formatter already applied to its first string; Invoke supplies the second.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<int, string>> boundFormatter;

            internal BoundFormatterOuter(FSharpFunc<string, FSharpFunc<int, string>> boundFormatter)
            {
                this.boundFormatter = boundFormatter;
            }

            /// <summary>
            /// Applies the name and wraps the result, so the capacity is the last argument
            /// supplied; a new wrapper is allocated on every call.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string name)
            {
                return new IntStringFuncWrapper(boundFormatter.Invoke(name));
            }
        }

        internal sealed class FormatClosureStage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> outerFormatter;

            internal FormatClosureStage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> outerFormatter)
            {
                this.outerFormatter = outerFormatter;
            }

            /// <summary>
            /// Calls the raw Printf formatter with the scope and leaves the name and capacity to
            /// the returned stage.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string scope)
            {
                return new BoundFormatterOuter(outerFormatter.Invoke(scope));
            }
        }

        // Formats a zone mutex key as "scope:name(capacity)".
        internal sealed class ZoneMutexLabelFormatter : FSharpFunc<IrZoneMutex, string>
        {
            /// <summary>
            /// The class has no fields, so this one shared object serves every caller.
            /// </summary>
            internal static readonly ZoneMutexLabelFormatter LabelFormatterInstance = new ZoneMutexLabelFormatter();

            internal ZoneMutexLabelFormatter()
            {
            }

            public override string Invoke(IrZoneMutex z)
            {
                // The format string and the type arguments must agree: two %s and one %d give the
                // curried type string -> string -> int -> string, and the tuple type lists the
                // same three values in that order.
                var format = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("%s:%s(%d)");
                // PrintFormatToStringThen returns the curried formatter; nothing is formatted
                // until all three arguments have been supplied.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> formatter =
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(format);
                // InvokeFast feeds scope, name and capacity through the wrapper chain in that
                // order; for scope A, name M1 and capacity 2 the result is A:M1(2).
                return FSharpFunc<string, string>.InvokeFast<int, string>(new FormatClosureStage(formatter), z.Scope, z.Name, z.Capacity);
            }
        }

        /// <summary>
        /// Membership test over a set of work ids; the set is held by reference, so ids added to it
        /// after construction are seen by the test.
        /// </summary>
        internal sealed class WorkIdFilter : FSharpFunc<string, bool>
        {
            public System.Collections.Generic.HashSet<string> mappedWorkIds;

            internal WorkIdFilter(System.Collections.Generic.HashSet<string> mappedWorkIds)
            {
                this.mappedWorkIds = mappedWorkIds;
            }

            /// <summary>
            /// Returns true only for items present in the set, using whatever comparer the set was
            /// created with.
            /// </summary>
            public override bool Invoke(string item)
            {
                return mappedWorkIds.Contains(item);
            }
        }

        /// <summary>
        /// Same membership test as WorkIdFilter, over a set of edge uids held by reference.
        /// </summary>
        internal sealed class EdgeUidFilter : FSharpFunc<string, bool>
        {
            public System.Collections.Generic.HashSet<string> mappedEdgeUids;

            internal EdgeUidFilter(System.Collections.Generic.HashSet<string> mappedEdgeUids)
            {
                this.mappedEdgeUids = mappedEdgeUids;
            }

            public override bool Invoke(string item)
            {
                return mappedEdgeUids.Contains(item);
            }
        }

        /// <summary>
        /// Same membership test as WorkIdFilter, over a set of call ids held by reference.
        /// </summary>
        internal sealed class CallIdFilter : FSharpFunc<string, bool>
        {
            public System.Collections.Generic.HashSet<string> mappedCallIds;

            internal CallIdFilter(System.Collections.Generic.HashSet<string> mappedCallIds)
            {
                this.mappedCallIds = mappedCallIds;
            }

            public override bool Invoke(string item)
            {
                return mappedCallIds.Contains(item);
            }
        }

        /// <summary>
        /// Same membership test as WorkIdFilter, over a set of mutex keys held by reference.
        /// </summary>
        internal sealed class MutexKeyFilter : FSharpFunc<string, bool>
        {
            public System.Collections.Generic.HashSet<string> mappedMutexKeys;

            internal MutexKeyFilter(System.Collections.Generic.HashSet<string> mappedMutexKeys)
            {
                this.mappedMutexKeys = mappedMutexKeys;
            }

            public override bool Invoke(string item)
            {
                return mappedMutexKeys.Contains(item);
            }
        }

        /// <summary>
        /// Same membership test as WorkIdFilter, over a set of zone keys held by reference.
        /// </summary>
        internal sealed class ZoneKeyFilter : FSharpFunc<string, bool>
        {
            public System.Collections.Generic.HashSet<string> mappedZoneKeys;

            internal ZoneKeyFilter(System.Collections.Generic.HashSet<string> mappedZoneKeys)
            {
                this.mappedZoneKeys = mappedZoneKeys;
            }

            public override bool Invoke(string item)
            {
                return mappedZoneKeys.Contains(item);
            }
        }

        /// <summary>
        /// Matches an endpoint whose Ref equals the captured work's Id; static string.Equals
        /// compares ordinally and tolerates null, so two null values also match.
        /// </summary>
        internal sealed class EndpointRefMatcher : FSharpFunc<EndpointItem, bool>
        {
            public IrWork w;

            internal EndpointRefMatcher(IrWork w)
            {
                this.w = w;
            }

            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, w.Id);
            }
        }

        /// <summary>
        /// True for an edge group that is a transfer and lists the captured work among its sources;
        /// IsTransfer is checked first, so non-transfer groups never scan their sources.
        /// </summary>
        internal sealed class TransferEdgeMatcher : FSharpFunc<IrEdgeGroup, bool>
        {
            public IrWork w;

            internal TransferEdgeMatcher(IrWork w)
            {
                this.w = w;
            }

            public override bool Invoke(IrEdgeGroup e)
            {
                // Exists stops at the first matching source; an empty Sources list gives false.
                return e.IsTransfer && ListModule.Exists<EndpointItem>(new EndpointRefMatcher(w), e.Sources);
            }
        }

        // Yields the work id of an action-latch work that is the source of a transfer edge.
        internal sealed class LatchActionSelector : FSharpFunc<IrWork, FSharpOption<string>>
        {
            /// <summary>
            /// Project IR whose Edges list is scanned once for each work passed in.
            /// </summary>
            public ControlProjectIr ir;

            internal LatchActionSelector(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            /// <summary>
            /// Both conditions must hold, and because &amp;&amp; short-circuits, the edge scan runs
            /// only for action-latch works. The cost per work grows with the number of edge groups
            /// times their source counts.
            /// </summary>
            public override FSharpOption<string> Invoke(IrWork w)
            {
                if (w.ActionPolicy.IsActionLatch && ListModule.Exists<IrEdgeGroup>(new TransferEdgeMatcher(w), ir.Edges))
                {
                    return FSharpOption<string>.Some(w.Id);
                }
                // Null is F# None, so a work that fails either test contributes no id.
                return null;
            }
        }

        /// <summary>
        /// Same ordinal Ref-to-Id test as EndpointRefMatcher; TransferSourceMatcher uses it.
        /// </summary>
        internal sealed class EndpointRefEquals : FSharpFunc<EndpointItem, bool>
        {
            public IrWork w;

            internal EndpointRefEquals(IrWork w)
            {
                this.w = w;
            }

            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, w.Id);
            }
        }

        /// <summary>
        /// Same transfer-source test as TransferEdgeMatcher; InitialFinishedSelector uses it.
        /// </summary>
        internal sealed class TransferSourceMatcher : FSharpFunc<IrEdgeGroup, bool>
        {
            public IrWork w;

            internal TransferSourceMatcher(IrWork w)
            {
                this.w = w;
            }

            public override bool Invoke(IrEdgeGroup e)
            {
                return e.IsTransfer && ListModule.Exists<EndpointItem>(new EndpointRefEquals(w), e.Sources);
            }
        }

        // Yields the work id of an initially finished work that is the source of a transfer edge.
        internal sealed class InitialFinishedSelector : FSharpFunc<IrWork, FSharpOption<string>>
        {
            public ControlProjectIr ir;

            internal InitialFinishedSelector(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override FSharpOption<string> Invoke(IrWork w)
            {
                // InitialFinished is tested before the edge scan, so works that are not initially
                // finished skip the scan. Example: a work with InitialFinished true whose id
                // appears in the Sources of one transfer group yields Some(id). If the id appears
                // only in non-transfer groups, the result is None.
                if (w.InitialFinished && ListModule.Exists<IrEdgeGroup>(new TransferSourceMatcher(w), ir.Edges))
                {
                    return FSharpOption<string>.Some(w.Id);
                }
                return null;
            }
        }

        /// <summary>
        /// Final stage of an int -&gt; string -&gt; string chain: it forwards the string to the
        /// function left after the int was applied.
        /// </summary>
        internal sealed class StringMapApplier : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerMap;

            internal StringMapApplier(FSharpFunc<string, string> innerMap)
            {
                this.innerMap = innerMap;
            }

            public override string Invoke(string value)
            {
                return innerMap.Invoke(value);
            }
        }

        internal sealed class IndexedStringMapper : FSharpFunc<int, FSharpFunc<string, string>>
        {
            public FSharpFunc<int, FSharpFunc<string, string>> outerMap;

            internal IndexedStringMapper(FSharpFunc<int, FSharpFunc<string, string>> outerMap)
            {
                this.outerMap = outerMap;
            }

            public override FSharpFunc<string, string> Invoke(int index)
            {
                return new StringMapApplier(outerMap.Invoke(index));
            }
        }

        // Builds the zone counter entry (counter name, zone name, capacity, members).
        internal sealed class ZoneCountTupleBuilder : OptimizedClosures.FSharpFunc<int, IrZoneMutex, Tuple<string, string, int, FSharpList<string>>>
        {
            /// <summary>
            /// Stateless, so one shared instance serves every caller.
            /// </summary>
            internal static readonly ZoneCountTupleBuilder TupleBuilderInstance = new ZoneCountTupleBuilder();

            internal ZoneCountTupleBuilder()
            {
            }

            /// <summary>
            /// zi is the zero-based position of the mutex; the counter name shifts it to one-based.
            /// </summary>
            public override Tuple<string, string, int, FSharpList<string>> Invoke(int zi, IrZoneMutex zm)
            {
                var format = new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("Z%d_%s_cnt");
                FSharpFunc<int, FSharpFunc<string, string>> formatter =
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(format);
                // The counter name uses zi + 1 and the token that cleanChartToken returns for the
                // name. For example, zi 0 and a name cleaned to Pick give Z1_Pick_cnt.
                string counterName = FSharpFunc<int, string>.InvokeFast<string>(new IndexedStringMapper(formatter), zi + 1, GrafcetModel.cleanChartToken(zm.Name));
                // The second element is zm.Name as given, not the cleaned token; Capacity and
                // Members are passed through unchanged.
                return new Tuple<string, string, int, FSharpList<string>>(counterName, zm.Name, zm.Capacity, zm.Members);
            }
        }

        /// <summary>
        /// Projects a partial chart to its step list; the list itself is returned, which is
        /// harmless because F# lists are immutable.
        /// </summary>
        internal sealed class ChartStepsSelector : FSharpFunc<GrafcetPartialChart, FSharpList<GrafcetStep>>
        {
            internal static readonly ChartStepsSelector StepsSelectorInstance = new ChartStepsSelector();

            internal ChartStepsSelector()
            {
            }

            public override FSharpList<GrafcetStep> Invoke(GrafcetPartialChart c)
            {
                return c.stepsValue;
            }
        }

        /// <summary>
        /// Projects a partial chart to its transition list, returned as is like the step list.
        /// </summary>
        internal sealed class ChartTransitionsSelector : FSharpFunc<GrafcetPartialChart, FSharpList<GrafcetTransition>>
        {
            internal static readonly ChartTransitionsSelector TransitionsSelectorInstance = new ChartTransitionsSelector();

            internal ChartTransitionsSelector()
            {
            }

            public override FSharpList<GrafcetTransition> Invoke(GrafcetPartialChart c)
            {
                return c.transitionsValue;
            }
        }

        /// <summary>
        /// Keys a step by its owner work id only when its role is exactly GOING; the ordinal
        /// comparison is case-sensitive, so going or Going does not match.
        /// </summary>
        internal sealed class GoingStepKeyer : FSharpFunc<GrafcetStep, FSharpOption<Tuple<string, GrafcetStep>>>
        {
            internal static readonly GoingStepKeyer GoingSelectorInstance = new GoingStepKeyer();

            internal GoingStepKeyer()
            {
            }

            public override FSharpOption<Tuple<string, GrafcetStep>> Invoke(GrafcetStep s)
            {
                if (string.Equals(s.role, "GOING"))
                {
                    // A GOING step with no owner yields None rather than a pair, so it gets no
                    // key.
                    FSharpOption<string> owner = s.ownerWorkIdOpt;
                    if (owner == null)
                    {
                        return null;
                    }
                    return FSharpOption<Tuple<string, GrafcetStep>>.Some(new Tuple<string, GrafcetStep>(owner.Value, s));
                }
                return null;
            }
        }

        internal sealed class FinishStepKeyer : FSharpFunc<GrafcetStep, FSharpOption<Tuple<string, GrafcetStep>>>
        {
            internal static readonly FinishStepKeyer FinishSelectorInstance = new FinishStepKeyer();

            internal FinishStepKeyer()
            {
            }

            /// <summary>
            /// Same shape as GoingStepKeyer for role FINISH; a FINISH step without an owner also
            /// yields None.
            /// </summary>
            public override FSharpOption<Tuple<string, GrafcetStep>> Invoke(GrafcetStep s)
            {
                if (string.Equals(s.role, "FINISH"))
                {
                    FSharpOption<string> owner = s.ownerWorkIdOpt;
                    if (owner == null)
                    {
                        return null;
                    }
                    return FSharpOption<Tuple<string, GrafcetStep>>.Some(new Tuple<string, GrafcetStep>(owner.Value, s));
                }
                return null;
            }
        }

        /// <summary>
        /// Final stage of a curried string -&gt; string -&gt; string function: it forwards the
        /// second string to the function the first one produced.
        /// </summary>
        internal sealed class StringFuncApplier : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerMapper;

            internal StringFuncApplier(FSharpFunc<string, string> innerMapper)
            {
                this.innerMapper = innerMapper;
            }

            public override string Invoke(string value)
            {
                return innerMapper.Invoke(value);
            }
        }

        /// <summary>
        /// Wraps a curried string -&gt; string -&gt; string function so that applying the first
        /// string returns a StringFuncApplier for the second.
        /// </summary>
        internal sealed class GoingInitialStepMessage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> outerMapper;

            internal GoingInitialStepMessage(FSharpFunc<string, FSharpFunc<string, string>> outerMapper)
            {
                this.outerMapper = outerMapper;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new StringFuncApplier(outerMapper.Invoke(value));
            }
        }

        /// <summary>
        /// Last stage of a string -&gt; bool -&gt; bool -&gt; string chain; it forwards the second
        /// flag.
        /// </summary>
        internal sealed class BoolStringApplier : FSharpFunc<bool, string>
        {
            public FSharpFunc<bool, string> innerBoolFunc;

            internal BoolStringApplier(FSharpFunc<bool, string> innerBoolFunc)
            {
                this.innerBoolFunc = innerBoolFunc;
            }

            public override string Invoke(bool flag)
            {
                return innerBoolFunc.Invoke(flag);
            }
        }

        /// <summary>
        /// Middle stage: applies the first flag and wraps the result so the second flag can follow.
        /// </summary>
        internal sealed class BoolPairFuncOuter : FSharpFunc<bool, FSharpFunc<bool, string>>
        {
            public FSharpFunc<bool, FSharpFunc<bool, string>> innerBoolPair;

            internal BoolPairFuncOuter(FSharpFunc<bool, FSharpFunc<bool, string>> innerBoolPair)
            {
                this.innerBoolPair = innerBoolPair;
            }

            public override FSharpFunc<bool, string> Invoke(bool flag)
            {
                return new BoolStringApplier(innerBoolPair.Invoke(flag));
            }
        }

        /// <summary>
        /// Entry stage of a string -&gt; bool -&gt; bool -&gt; string chain: the string is applied
        /// first, then the two flags in order through BoolPairFuncOuter and BoolStringApplier.
        /// </summary>
        internal sealed class InitialFinishMismatchMessage : FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>
        {
            public FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>> outerBoolPair;

            internal InitialFinishMismatchMessage(FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>> outerBoolPair)
            {
                this.outerBoolPair = outerBoolPair;
            }

            public override FSharpFunc<bool, FSharpFunc<bool, string>> Invoke(string value)
            {
                return new BoolPairFuncOuter(outerBoolPair.Invoke(value));
            }
        }

        internal sealed class IncomingTransitionIds : FSharpFunc<GrafcetTransition, FSharpList<string>>
        {
            internal static readonly IncomingTransitionIds AngSelectorInstance = new IncomingTransitionIds();

            internal IncomingTransitionIds()
            {
            }

            /// <summary>
            /// Returns the transition's toStepsValue list as stored.
            /// </summary>
            public override FSharpList<string> Invoke(GrafcetTransition t)
            {
                return t.toStepsValue;
            }
        }

        internal sealed class OutgoingTransitionIds : FSharpFunc<GrafcetTransition, FSharpList<string>>
        {
            internal static readonly OutgoingTransitionIds AnfSelectorInstance = new OutgoingTransitionIds();

            internal OutgoingTransitionIds()
            {
            }

            /// <summary>
            /// Returns the transition's fromStepsValue list as stored.
            /// </summary>
            public override FSharpList<string> Invoke(GrafcetTransition t)
            {
                return t.fromStepsValue;
            }
        }

        internal sealed class WorkHasCallsPredicate : FSharpFunc<IrWork, bool>
        {
            internal static readonly WorkHasCallsPredicate HasCallsInstance = new WorkHasCallsPredicate();

            internal WorkHasCallsPredicate()
            {
            }

            /// <summary>
            /// True when the work has at least one call binding; an empty CallBindings gives false.
            /// </summary>
            public override bool Invoke(IrWork w)
            {
                return !w.CallBindings.IsEmpty;
            }
        }

        /// <summary>
        /// Last stage of the int-and-three-strings chain; it forwards the third string.
        /// </summary>
        internal sealed class StringTransformApplier : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerTransform;

            internal StringTransformApplier(FSharpFunc<string, string> innerTransform)
            {
                this.innerTransform = innerTransform;
            }

            public override string Invoke(string value)
            {
                return innerTransform.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the second string and wraps the result for the third.
        /// </summary>
        internal sealed class StringPairApplier : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> middleTransform;

            internal StringPairApplier(FSharpFunc<string, FSharpFunc<string, string>> middleTransform)
            {
                this.middleTransform = middleTransform;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new StringTransformApplier(middleTransform.Invoke(value));
            }
        }

        /// <summary>
        /// Applies the first string and wraps the result in a StringPairApplier.
        /// </summary>
        internal sealed class StringTripleOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> middleTransformPair;

            internal StringTripleOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> middleTransformPair)
            {
                this.middleTransformPair = middleTransformPair;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                return new StringPairApplier(middleTransformPair.Invoke(value));
            }
        }

        /// <summary>
        /// Entry stage of an int -&gt; string -&gt; string -&gt; string -&gt; string chain: the
        /// index is applied first, then three strings through StringTripleOuter, StringPairApplier
        /// and StringTransformApplier. Each stage wraps the function returned by the one it holds.
        /// </summary>
        internal sealed class IndexedStringTripleOuter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> outerTriple;

            internal IndexedStringTripleOuter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> outerTriple)
            {
                this.outerTriple = outerTriple;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(int index)
            {
                return new StringTripleOuter(outerTriple.Invoke(index));
            }
        }
    }
}
