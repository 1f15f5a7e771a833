/*
 * Wraps F# curried functions and supplies the predicates and key projections that F# list, set and
 * sort functions take, all as FSharpFunc subclasses so C# code can pass them in. Each curried
 * wrapper applies one argument to its Inner function and wraps the partial result in the next
 * wrapper, so a chain is fed one argument per Invoke until a plain value comes out. The rest are
 * single-step closures over CPM rows, segments, works, charts and traces. Wrappers with no
 * captured state share one static Instance; the others hold whatever their constructor was given
 * in public fields.
 */
using System;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class TimingAndHandshakeEmitter
{
    /// <summary>
    /// First link of a five-argument string, string, int, string, string chain; it applies the
    /// first string and hands the partial function to StringIntCurryAdapter4 for the remaining four
    /// arguments.
    /// </summary>
    internal sealed class CurriedLoadPageStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        internal CurriedLoadPageStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string text) =>
            new StringIntCurryAdapter4(Inner.Invoke(text));
    }

    /// <summary>
    /// Last link of the CpmSummaryFormatter chain: it applies the final string and returns Inner's
    /// string result as is.
    /// </summary>
    internal sealed class StringForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringForwarder(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string text) => Inner.Invoke(text);
    }

    /// <summary>
    /// Fourth link: applies the first of the last two strings and wraps the one-argument remainder
    /// in StringForwarder.
    /// </summary>
    internal sealed class StringPairCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairCurry(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string text) =>
            new StringForwarder(Inner.Invoke(text));
    }

    /// <summary>
    /// Third link: applies the int argument, then wraps the two-string remainder in
    /// StringPairCurry.
    /// </summary>
    internal sealed class IntCurry : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal IntCurry(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int value) =>
            new StringPairCurry(Inner.Invoke(value));
    }

    /// <summary>
    /// Second link: applies the second string and wraps the int-first remainder in IntCurry.
    /// </summary>
    internal sealed class StringIntCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal StringIntCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string text) =>
            new IntCurry(Inner.Invoke(text));
    }

    /// <summary>
    /// Entry of the five-argument chain. Traced: Invoke("a") gives StringIntCurry, Invoke("b") on
    /// that gives IntCurry, Invoke(3) gives StringPairCurry, Invoke("c") gives StringForwarder, and
    /// Invoke("d") finally returns Inner's string. Each wrapper keeps only the partial function
    /// from its own step, so one partly applied stage can be invoked again with different later
    /// arguments.
    /// </summary>
    internal sealed class CpmSummaryFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        internal CpmSummaryFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string text) =>
            new StringIntCurry(Inner.Invoke(text));
    }

    /// <summary>
    /// Sort key of earliest start, then WorkId as a tie-break, so rows that start together keep a
    /// stable order; two rows at 0 ms with ids "A" and "B" give (0, "A") before (0, "B").
    /// </summary>
    internal sealed class RowSortKeyProvider : FSharpFunc<SharedCpmRow, Tuple<double, string>>
    {
        internal RowSortKeyProvider()
        {
        }

        public override Tuple<double, string> Invoke(SharedCpmRow r) =>
            new Tuple<double, string>(r.EarliestStartMs, r.WorkId);

        /// <summary>
        /// The projection captures nothing, so one shared instance serves every caller.
        /// </summary>
        internal static readonly RowSortKeyProvider Instance = new RowSortKeyProvider();
    }

    /// <summary>
    /// Sort key that puts rows in critSet ahead of all others and orders each group by earliest
    /// start.
    /// </summary>
    internal sealed class CriticalFlagAndStart : FSharpFunc<SharedCpmRow, Tuple<int, double>>
    {
        public FSharpSet<string> critSet;

        internal CriticalFlagAndStart(FSharpSet<string> critSet)
        {
            this.critSet = critSet;
        }

        public override Tuple<int, double> Invoke(SharedCpmRow r)
        {
            // Critical rows get 0 and the rest 1, so as an ascending key a critical row at 50 ms,
            // (0, 50), sorts before a non-critical row at 10 ms, (1, 10).
            int flag = SetModule.Contains(r.WorkId, critSet) ? 0 : 1;
            return new Tuple<int, double>(flag, r.EarliestStartMs);
        }
    }

    /// <summary>
    /// Final link of the two-string RangeLabelFormatter chain, returning Inner's result for the
    /// second string.
    /// </summary>
    internal sealed class StringPassThrough : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringPassThrough(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string text) => Inner.Invoke(text);
    }

    /// <summary>
    /// Two-string curried wrapper: the first Invoke applies one string and the second, through
    /// StringPassThrough, yields the label.
    /// </summary>
    internal sealed class RangeLabelFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal RangeLabelFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string text) =>
            new StringPassThrough(Inner.Invoke(text));
    }

    /// <summary>
    /// One-int tail of the IntPairCurryOuter chain; it only forwards the second int to Inner.
    /// </summary>
    internal sealed class IntToStringForwarder : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringForwarder(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Two-int curried wrapper; the German, English, bridge, sink and overflow formatters below
    /// share this same shape and differ only in which tail type they return.
    /// </summary>
    internal sealed class IntPairCurryOuter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal IntPairCurryOuter(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int value) =>
            new IntToStringForwarder(Inner.Invoke(value));
    }

    internal sealed class IntToStringRelay : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringRelay(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Applies the first int and leaves the second to IntToStringRelay.
    /// </summary>
    internal sealed class GermanSegmentIndexFormatter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal GermanSegmentIndexFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int value) =>
            new IntToStringRelay(Inner.Invoke(value));
    }

    internal sealed class IntToStringBridge : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringBridge(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Applies the first int and leaves the second to IntToStringBridge.
    /// </summary>
    internal sealed class IntPairCurryBridge : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal IntPairCurryBridge(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int value) =>
            new IntToStringBridge(Inner.Invoke(value));
    }

    internal sealed class IntToStringGate : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringGate(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Applies the first int and leaves the second to IntToStringGate.
    /// </summary>
    internal sealed class EnglishSegmentIndexFormatter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal EnglishSegmentIndexFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int value) =>
            new IntToStringGate(Inner.Invoke(value));
    }

    internal sealed class IntToStringSink : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringSink(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Applies the first int and leaves the second to IntToStringSink.
    /// </summary>
    internal sealed class IntPairCurrySink : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal IntPairCurrySink(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int value) =>
            new IntToStringSink(Inner.Invoke(value));
    }

    internal sealed class IntToStringTap : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringTap(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Applies the first int and leaves the second to IntToStringTap.
    /// </summary>
    internal sealed class EnglishOverflowFormatter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal EnglishOverflowFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int value) =>
            new IntToStringTap(Inner.Invoke(value));
    }

    /// <summary>
    /// Maps a work to a JSON string value holding its Id, for building JSON arrays of work ids.
    /// </summary>
    internal sealed class WorkIdToJsonNode : FSharpFunc<IrWork, JsonNode>
    {
        internal WorkIdToJsonNode()
        {
        }

        /// <summary>
        /// The null-forgiving operator only silences the nullable warning; it does no runtime
        /// check.
        /// </summary>
        public override JsonNode Invoke(IrWork w) => JsonValue.Create(w.Id)!;

        internal static readonly WorkIdToJsonNode Instance = new WorkIdToJsonNode();
    }

    /// <summary>
    /// Keeps segments whose id2 equals selectedId; the static string.Equals compares ordinally and
    /// case-sensitively, and a null selectedId matches only segments whose id2 is also null.
    /// </summary>
    internal sealed class SegmentIdMatcher : FSharpFunc<Segment, bool>
    {
        public string selectedId;

        internal SegmentIdMatcher(string selectedId)
        {
            this.selectedId = selectedId;
        }

        public override bool Invoke(Segment seg) => string.Equals(seg.id2, selectedId);
    }

    /// <summary>
    /// Captures the IR and fault text once so a per-segment map can call chart with the same pair
    /// for every segment.
    /// </summary>
    internal sealed class SegmentChartMapper : FSharpFunc<Segment, Chart>
    {
        public ControlProjectIr ir;
        public string fault;

        internal SegmentChartMapper(ControlProjectIr ir, string fault)
        {
            this.ir = ir;
            this.fault = fault;
        }

        public override Chart Invoke(Segment seg) => chart(ir, fault, seg);
    }

    /// <summary>
    /// Stateless adapter that passes each Chart to chartJson.
    /// </summary>
    internal sealed class ChartJsonConverter : FSharpFunc<Chart, JsonNode>
    {
        internal ChartJsonConverter()
        {
        }

        public override JsonNode Invoke(Chart x) => chartJson(x);

        internal static readonly ChartJsonConverter Instance = new ChartJsonConverter();
    }

    /// <summary>
    /// Projects a trace to its NameText, for use as a label or key.
    /// </summary>
    internal sealed class TraceLabelSelector : FSharpFunc<Trace, string>
    {
        internal TraceLabelSelector()
        {
        }

        public override string Invoke(Trace t) => t.NameText;

        internal static readonly TraceLabelSelector Instance = new TraceLabelSelector();
    }

    /// <summary>
    /// Same ordinal id2 test as SegmentIdMatcher, held as a separate closure type.
    /// </summary>
    internal sealed class SegmentIdFilter : FSharpFunc<Segment, bool>
    {
        public string selectedId;

        internal SegmentIdFilter(string selectedId)
        {
            this.selectedId = selectedId;
        }

        public override bool Invoke(Segment seg) => string.Equals(seg.id2, selectedId);
    }

    /// <summary>
    /// A third copy of the ordinal id2 test, with the same null behaviour.
    /// </summary>
    internal sealed class SegmentIdFilter2 : FSharpFunc<Segment, bool>
    {
        public string selectedId;

        internal SegmentIdFilter2(string selectedId)
        {
            this.selectedId = selectedId;
        }

        public override bool Invoke(Segment seg) => string.Equals(seg.id2, selectedId);
    }

    /// <summary>
    /// True when the work's SystemName is in activeSet; an empty set rejects every work.
    /// </summary>
    internal sealed class ActiveSystemFilter : FSharpFunc<IrWork, bool>
    {
        public FSharpSet<string> activeSet;

        internal ActiveSystemFilter(FSharpSet<string> activeSet)
        {
            this.activeSet = activeSet;
        }

        public override bool Invoke(IrWork wk) => SetModule.Contains(wk.SystemName, activeSet);
    }

    /// <summary>
    /// Selects flow-cycle handshake segments that belong to an active system.
    /// </summary>
    internal sealed class ActiveSystemFilter2 : FSharpFunc<Segment, bool>
    {
        public ControlProjectIr ir;
        public FSharpSet<string> activeSet;

        internal ActiveSystemFilter2(ControlProjectIr ir, FSharpSet<string> activeSet)
        {
            this.ir = ir;
            this.activeSet = activeSet;
        }

        public override bool Invoke(Segment sg)
        {
            // Any other kind is rejected before the active-system test is reached.
            if (!string.Equals(sg.kind, "FLOW_CYCLE_HS"))
                return false;
            // With no active systems in the IR, every flow-cycle segment passes, whatever
            // activeSet holds.
            if (ir.ActiveSystems.IsEmpty)
                return true;
            // Otherwise at least one work must be in an active system, so a segment with an empty
            // works list is rejected.
            return ListModule.Exists(new ActiveSystemFilter(activeSet), sg.works);
        }
    }

    /// <summary>
    /// Matches only the call-device handshake kind, by exact ordinal comparison.
    /// </summary>
    internal sealed class CallDeviceHandshakeCheck : FSharpFunc<Segment, bool>
    {
        internal CallDeviceHandshakeCheck()
        {
        }

        public override bool Invoke(Segment sg) => string.Equals(sg.kind, "CALL_DEVICE_HS");

        internal static readonly CallDeviceHandshakeCheck Instance = new CallDeviceHandshakeCheck();
    }

    /// <summary>
    /// Matches both mutex kinds, pairwise and zone, so callers can treat them as one group.
    /// </summary>
    internal sealed class MutexHandshakeCheck : FSharpFunc<Segment, bool>
    {
        internal MutexHandshakeCheck()
        {
        }

        public override bool Invoke(Segment sg) =>
            string.Equals(sg.kind, "MUTEX_PAIR_HS") || string.Equals(sg.kind, "ZONE_MUTEX_HS");

        internal static readonly MutexHandshakeCheck Instance = new MutexHandshakeCheck();
    }
}
