/*
 * Closures that let the timing emitter pass its project data and helpers into F# list and map
 * functions. ChartBuilder binds the project IR and a fault string so each segment becomes a Chart.
 * ProjectionLookupFactory and WorkByQualifiedIdBuilder are unit thunks that build lookup maps, and
 * maps of the same types reach ChartLabelCollector through Lazy wrappers. ChartLabelCollector
 * creates one TraceDisplayNamer per chart to label that chart's traces. The numeric helpers
 * compute a maximum, a text width and a chart height. The remaining classes are curried wrappers:
 * each takes one argument, applies its Inner function to it, and wraps the partial result in the
 * next wrapper until a string is returned.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Export.Abstractions;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class TimingAndHandshakeEmitter {
    /// <summary>
    /// Maps a segment to its id2 string. Invoke reads only its argument, so the one shared Instance
    /// serves every caller.
    /// </summary>
    [Serializable]
    internal sealed class SegmentNameSelector : FSharpFunc<Segment, string> {
        [DebuggerNonUserCode]
        internal SegmentNameSelector() {
        }
        public override string Invoke(Segment sg) {
            return sg.id2;
        }
        internal static readonly SegmentNameSelector Instance = new SegmentNameSelector();
    }

    /// <summary>
    /// Partially applied chart function that binds the project IR and fault once, so mapping it
    /// over a segment list gives one Chart per segment, all built from the same IR and fault value.
    /// </summary>
    [Serializable]
    internal sealed class ChartBuilder : FSharpFunc<Segment, Chart> {
        public ControlProjectIr ProjectIr;

        public string fault;

        [DebuggerNonUserCode]
        internal ChartBuilder(ControlProjectIr projectIr, string fault) {
            this.ProjectIr = projectIr;
            this.fault = fault;
        }
        /// <summary>
        /// The segment is passed last to chart, after the IR and fault, because it is the only
        /// argument that changes from one list element to the next.
        /// </summary>
        public override Chart Invoke(Segment seg) {
            return chart(ProjectIr, fault, seg);
        }
    }

    /// <summary>
    /// Unit thunk that runs IoChannelPlan.resolveWorkBoundIo on the bound IR only when invoked. It
    /// caches nothing, so every Invoke recomputes the map. Its result type is the value type held
    /// by the workIo Lazy fields below.
    /// </summary>
    [Serializable]
    internal sealed class ProjectionLookupFactory : FSharpFunc<Unit, FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>> {
        public ControlProjectIr ProjectIr;

        [DebuggerNonUserCode]
        internal ProjectionLookupFactory(ControlProjectIr projectIr) {
            this.ProjectIr = projectIr;
        }
        public override FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> Invoke(Unit unitVar) {
            return IoChannelPlan.resolveWorkBoundIo(ProjectIr);
        }
    }

    /// <summary>
    /// Turns a work into a (QualifiedId, work) tuple, the key-value shape that MapModule.OfList
    /// expects.
    /// </summary>
    [Serializable]
    internal sealed class QualifiedWorkPairer : FSharpFunc<IrWork, Tuple<string, IrWork>> {
        [DebuggerNonUserCode]
        internal QualifiedWorkPairer() {
        }
        public override Tuple<string, IrWork> Invoke(IrWork wk) {
            return new Tuple<string, IrWork>(wk.QualifiedId, wk);
        }
        internal static readonly QualifiedWorkPairer Instance = new QualifiedWorkPairer();
    }

    /// <summary>
    /// Unit thunk that builds a map from each work's QualifiedId to the work. Like
    /// ProjectionLookupFactory, it computes nothing until invoked and recomputes on every call.
    /// </summary>
    [Serializable]
    internal sealed class WorkByQualifiedIdBuilder : FSharpFunc<Unit, FSharpMap<string, IrWork>> {
        public ControlProjectIr ProjectIr;

        [DebuggerNonUserCode]
        internal WorkByQualifiedIdBuilder(ControlProjectIr projectIr) {
            this.ProjectIr = projectIr;
        }
        public override FSharpMap<string, IrWork> Invoke(Unit unitVar) {
            // Pairs are added in ProjectIr.Works order, so if two works share a QualifiedId the
            // later one replaces the earlier and only one is kept. An empty Works list gives an
            // empty map.
            return MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(QualifiedWorkPairer.Instance, ProjectIr.Works));
        }
    }

    /// <summary>
    /// Per-chart naming closure that holds the two lazy lookup maps plus the chart whose traces it
    /// labels.
    /// </summary>
    [Serializable]
    internal sealed class TraceDisplayNamer : FSharpFunc<Trace, string> {
        public Lazy<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>> workIo;

        public Lazy<FSharpMap<string, IrWork>> workByQual;

        /// <summary>
        /// Bound when the closure is created, so the SegmentData seen by every Invoke belongs to
        /// this one chart.
        /// </summary>
        public Chart CurrentChart;

        [DebuggerNonUserCode]
        internal TraceDisplayNamer(Lazy<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>> workIo, Lazy<FSharpMap<string, IrWork>> workByQual, Chart c) {
            this.workIo = workIo;
            this.workByQual = workByQual;
            this.CurrentChart = c;
        }

        /// <summary>
        /// The Lazy wrappers are passed on as they are; this method forces neither. Only Item1 of
        /// the returned tuple is kept, and the second element is dropped.
        /// </summary>
        public override string Invoke(Trace t) {
            // Rvelteria is scoped to the chart's own segment data, so the same trace name can
            // resolve to different display text in different charts.
            return resolveTraceDisplayAndAddr(workIo, workByQual, CurrentChart.SegmentData, t.NameText).Item1;
        }
    }

    /// <summary>
    /// Maps a chart to its trace labels, one label per trace in TraceList order. The same two Lazy
    /// instances are handed to every chart's namer, so all charts share whatever value each one
    /// caches once it is forced.
    /// </summary>
    [Serializable]
    internal sealed class ChartLabelCollector : FSharpFunc<Chart, FSharpList<string>> {
        public Lazy<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>> workIo;

        public Lazy<FSharpMap<string, IrWork>> workByQual;

        [DebuggerNonUserCode]
        internal ChartLabelCollector(Lazy<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>> workIo, Lazy<FSharpMap<string, IrWork>> workByQual) {
            this.workIo = workIo;
            this.workByQual = workByQual;
        }

        public override FSharpList<string> Invoke(Chart c) {
            // A new namer is created for each chart so that the chart's segment data is bound. A
            // chart with an empty TraceList yields an empty label list.
            return ListModule.Map<Trace, string>(new TraceDisplayNamer(workIo, workByQual, c), c.TraceList);
        }
    }

    /// <summary>
    /// Two-argument maximum as an optimized F# closure, so a fold or reduce can pass both arguments
    /// in one call without building an intermediate closure. Math.Max returns NaN if either input
    /// is NaN, so a single NaN in a fold makes the result NaN.
    /// </summary>
    [Serializable]
    internal sealed class MaxDoubleOperator2 : OptimizedClosures.FSharpFunc<double, double, double> {
        [DebuggerNonUserCode]
        internal MaxDoubleOperator2() {
        }
        public override double Invoke(double e1, double e2) {
            return Math.Max(e1, e2);
        }
        internal static readonly MaxDoubleOperator2 Instance = new MaxDoubleOperator2();
    }

    /// <summary>
    /// Binds 12.0 as the first argument of estimateCjkSvgPx, giving a one-argument function that
    /// can be mapped over label strings. The result is whatever that function returns for each
    /// text.
    /// </summary>
    [Serializable]
    internal sealed class CjkTextWidthEstimator : FSharpFunc<string, double> {
        [DebuggerNonUserCode]
        internal CjkTextWidthEstimator() {
        }
        public override double Invoke(string text) {
            return estimateCjkSvgPx(12d, text);
        }
        internal static readonly CjkTextWidthEstimator Instance = new CjkTextWidthEstimator();
    }

    /// <summary>
    /// Computes a chart's height as 74 + rows × 28 + 16, where rows is the trace count with a
    /// minimum of 1.
    /// </summary>
    [Serializable]
    internal sealed class ChartHeightCalculator : FSharpFunc<Chart, int> {
        [DebuggerNonUserCode]
        internal ChartHeightCalculator() {
        }
        public override int Invoke(Chart c) {
            int header = 74;
            // The F# list Length property walks the list, so this step costs time in proportion to
            // the number of traces.
            int traceCount = c.TraceList.Length;
            int rows;
            // The floor of one row keeps an empty chart at the same height as a one-trace chart.
            // With 0 or 1 trace the height is 74 + 28 + 16 = 118, and with 3 traces it is 74 + 84
            // + 16 = 174. Without the floor, an empty chart would collapse to 90.
            if (1 < traceCount) {
                rows = traceCount;
            } else {
                rows = 1;
            }
            return header + rows * 28 + 16;
        }
        internal static readonly ChartHeightCalculator Instance = new ChartHeightCalculator();
    }

    /// <summary>
    /// Last link of a three-int curry chain. It passes the final int to Inner and returns Inner's
    /// string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder2 : FSharpFunc<int, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntToStringForwarder2(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }
        public override string Invoke(int arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle link of the chain. It applies Inner to one int and wraps the resulting function in
    /// IntToStringForwarder2.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringCurryBinder : FSharpFunc<int, FSharpFunc<int, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringCurryBinder(FSharpFunc<int, FSharpFunc<int, string>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, string> Invoke(int arg) {
            // Inner is called at once for each argument rather than waiting for the last one, so
            // any work Inner does at an intermediate step runs at that step.
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntToStringForwarder2(next);
        }
    }

    /// <summary>
    /// Outer link of the chain. Applying it to a, then b, then c calls Inner with a, its result
    /// with b, and that result with c, so the final string equals Inner applied to all three. Each
    /// partial application allocates a new wrapper object.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringCurryOuterBinder : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringCurryOuterBinder(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg) {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg);
            return new IntToStringCurryBinder(next);
        }
    }

    /// <summary>
    /// Final forwarder of a second three-int chain, with the same behaviour as
    /// IntToStringForwarder2.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringSecondForwarder : FSharpFunc<int, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntToStringSecondForwarder(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }
        public override string Invoke(int arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle link of the second chain. It applies Inner to one int and wraps the result in
    /// IntToStringSecondForwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringSecondCurryBinder : FSharpFunc<int, FSharpFunc<int, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringSecondCurryBinder(FSharpFunc<int, FSharpFunc<int, string>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, string> Invoke(int arg) {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntToStringSecondForwarder(next);
        }
    }

    /// <summary>
    /// Outer link of the second three-int chain. It adds no text of its own: the string produced
    /// after three ints is exactly what Inner yields for those ints.
    /// </summary>
    [Serializable]
    internal sealed class GermanSummaryFormat : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [DebuggerNonUserCode]
        internal GermanSummaryFormat(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg) {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg);
            return new IntToStringSecondCurryBinder(next);
        }
    }

    /// <summary>
    /// Final forwarder of a third three-int chain. It passes the last int through to Inner.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringThirdForwarder : FSharpFunc<int, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntToStringThirdForwarder(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }
        public override string Invoke(int arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle link of the third chain. It applies Inner and wraps the result in
    /// IntToStringThirdForwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringThirdCurryBinder : FSharpFunc<int, FSharpFunc<int, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringThirdCurryBinder(FSharpFunc<int, FSharpFunc<int, string>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, string> Invoke(int arg) {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntToStringThirdForwarder(next);
        }
    }

    /// <summary>
    /// Outer link of the third chain. Like the other outer binders, it applies Inner to the first
    /// int and hands the partial result to its middle link.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringThirdOuterBinder : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringThirdOuterBinder(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg) {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg);
            return new IntToStringThirdCurryBinder(next);
        }
    }

    /// <summary>
    /// Final forwarder of a fourth three-int chain.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringFourthForwarder : FSharpFunc<int, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntToStringFourthForwarder(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }
        public override string Invoke(int arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle link of the fourth chain. It applies Inner and wraps the result in
    /// IntToStringFourthForwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringFourthCurryBinder : FSharpFunc<int, FSharpFunc<int, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringFourthCurryBinder(FSharpFunc<int, FSharpFunc<int, string>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, string> Invoke(int arg) {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntToStringFourthForwarder(next);
        }
    }

    /// <summary>
    /// Outer link of the fourth three-int chain. As with GermanSummaryFormat, the output string
    /// comes entirely from Inner.
    /// </summary>
    [Serializable]
    internal sealed class EnglishSummaryFormat : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [DebuggerNonUserCode]
        internal EnglishSummaryFormat(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg) {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg);
            return new IntToStringFourthCurryBinder(next);
        }
    }

    /// <summary>
    /// Final link of a string, string, int, string chain. It passes the last string to Inner.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder2 : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringForwarder2(FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }
        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Third link of that chain. It applies Inner to the int and wraps the remaining
    /// string-to-string function in StringForwarder2.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringPairBinder : FSharpFunc<int, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal IntToStringPairBinder(FSharpFunc<int, FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(int arg) {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringForwarder2(next);
        }
    }

    /// <summary>
    /// Second link. It applies Inner to the second string and wraps the result in
    /// IntToStringPairBinder.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntPairBinder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringToIntPairBinder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new IntToStringPairBinder(next);
        }
    }

    /// <summary>
    /// Outer link of a four-argument chain taking string, string, int, string. This class consumes
    /// the first string, StringToIntPairBinder the second, IntToStringPairBinder the int, and
    /// StringForwarder2 the last string, and Inner is applied at every step.
    /// </summary>
    [Serializable]
    internal sealed class KoreanCycleFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal KoreanCycleFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg) {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new StringToIntPairBinder(next);
        }
    }

    /// <summary>
    /// Final link of a parallel string, string, int, string chain. It passes the last string to
    /// Inner.
    /// </summary>
    [Serializable]
    internal sealed class StringStringForwarder : FSharpFunc<string, string> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringStringForwarder(FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }
        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Third link of the parallel chain. It applies Inner to the int and wraps the result in
    /// StringStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntStringPairForwarder : FSharpFunc<int, FSharpFunc<string, string>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal IntStringPairForwarder(FSharpFunc<int, FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(int arg) {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringStringForwarder(next);
        }
    }

    /// <summary>
    /// Second link of the parallel chain. It applies Inner to a string and wraps the result in
    /// IntStringPairForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringIntPairBinder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringIntPairBinder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg) {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new IntStringPairForwarder(next);
        }
    }

    [Serializable]
    internal sealed partial class EnglishCycleFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> {
        /// <summary>
        /// Curried four-argument function taking string, string, int and string. Its shape matches
        /// what StringIntPairBinder, IntStringPairForwarder and StringStringForwarder unwrap one
        /// argument at a time.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;
    }
}
