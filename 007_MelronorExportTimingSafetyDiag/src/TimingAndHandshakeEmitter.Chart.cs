using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>
/// chart: the IR-derived scenario of one segment (its work handshakes, interlock guards and an
/// optional injected DS2-HS fault), with the small closures and helpers it and the renderers use.
/// </summary>
public static partial class TimingAndHandshakeEmitter
{
    /// <summary>
    /// Builds the scenario of a segment. Each work runs the four-phase handshake: command output
    /// at its start, feedback input after its nominal duration, Finish one scan later. Works of a
    /// segment run one after another (a zone runs up to its capacity together); a Call target
    /// inside a flow is drawn as one delegated row. The fault, if any, is injected into the first
    /// handshake of the segment.
    /// </summary>
    internal static Chart chart(ControlProjectIr ir, string fault, Segment s)
    {
        double scan = Math.Max(1, ir.ScanPeriodMs);
        var traces = new List<Trace>();
        var limits = new JsonObject();
        limits["scanPeriodMs"] = JsonValue.Create(scan);
        string faultDiagnosis = null;
        bool watchdogExceeded = false;
        bool first = true;
        var callTargets = new HashSet<string>(StringComparer.Ordinal);
        foreach (var w in ir.Works)
            foreach (var c in w.CallBindings) callTargets.Add(c.TargetWorkId);

        double RunWork(IrWork w, double start)
        {
            string faultHere = first ? fault : "NONE";
            if (first)
            {
                limits["actionMs"] = JsonValue.Create(SharedCpmEngine.effectiveWorkNominalDurationMs(w));
                limits["watchdogMs"] = JsonValue.Create(w.ResolvedWatchdogMs);
                limits["sensingMs"] = JsonValue.Create(w.SensingMs);
            }
            first = false;
            var done = AddHandshake(ir, traces, w, start, scan, faultHere, out var text);
            if (text != null && faultDiagnosis == null) faultDiagnosis = text;
            if (double.IsPositiveInfinity(done) && string.Equals(faultHere, "NONE")) watchdogExceeded = true;
            return done;
        }

        double t = scan;
        switch (s.kind)
        {
            case "CALL_DEVICE_HS":
            {
                var caller = s.works.Head;
                AddTrace(traces, caller.QualifiedId + ".Going", "PLAN", Events((0.0, true)));
                double done = RunWork(s.works.Tail.Head, t);
                if (!double.IsPositiveInfinity(done)) AddTrace(traces, caller.QualifiedId + ".CallDone", "PLAN", Events((done + scan, true)));
                break;
            }
            case "ZONE_MUTEX_HS":
            {
                int capacity = Math.Max(1, s.zone.Value.Capacity);
                foreach (var batch in ListModule.ChunkBySize(capacity, s.works))
                {
                    double end = t;
                    foreach (var w in batch) end = Math.Max(end, RunWork(w, t));
                    if (double.IsPositiveInfinity(end)) break;
                    t = end + scan;
                }
                break;
            }
            default:
            {
                foreach (var w in s.works)
                {
                    double done;
                    if (string.Equals(s.kind, "FLOW_CYCLE_HS") && (callTargets.Contains(w.Id) || callTargets.Contains(w.QualifiedId)))
                    {
                        done = t + SharedCpmEngine.effectiveWorkNominalDurationMs(w);
                        AddTrace(traces, w.QualifiedId + " [delegated Call target]", "PLAN", Events((t, true), (done, false)));
                    }
                    else done = RunWork(w, t);
                    if (double.IsPositiveInfinity(done)) break;
                    t = done + scan;
                }
                break;
            }
        }
        foreach (var label in InterlockLabels(ir, InterlockLabelFormatter.Instance, s))
            AddTrace(traces, label, "SAFETY", Events((0.0, true)));

        double last = scan;
        foreach (var tr in traces)
            foreach (var ev in tr.EventList) last = Math.Max(last, ev.Item1);
        double window = Math.Max(10.0 * scan, Math.Ceiling((last + 2.0 * scan) / scan) * scan);

        string diagnosis;
        if (!string.Equals(fault, "NONE") && faultDiagnosis != null) diagnosis = faultDiagnosis;
        else if (watchdogExceeded) diagnosis = "Nominal feedback exceeds the IR watchdog; timeout blocks completion. Check the source timing contract.";
        else if (string.Equals(s.kind, "ZONE_MUTEX_HS")) diagnosis = s.description;
        else if (string.Equals(s.kind, "CALL_DEVICE_HS")) diagnosis = "Four-phase nominal engineering scenario; action latch/pulse behavior is preserved. Runtime and physical acceptance NOT_RUN.";
        else if (string.Equals(s.kind, "FLOW_CYCLE_HS") && HasResetIntoWorks(ir, s.works)) diagnosis = "Cycle-1 unrolled engineering scenario delimited at =|> reset-to-entry boundary. Software execution and physical acceptance: NOT_RUN.";
        else diagnosis = "Source-derived engineering scenario. Software execution and physical acceptance: NOT_RUN.";
        return new Chart(s, SeqModule.ToList(traces), window, fault, diagnosis, limits);
    }

    /// <summary>
    /// One work's handshake from start: command output, feedback input, Finish (one commit scan
    /// after the feedback). A latched action keeps its output; any other drops it at Finish. The
    /// watchdog (ResolvedWatchdogMs, when positive) blocks completion of a longer feedback. Returns
    /// the Finish time, or +infinity when completion is blocked; faultText tells the injected fault.
    /// </summary>
    internal static double AddHandshake(ControlProjectIr ir, List<Trace> traces, IrWork w, double start, double scan, string fault, out string faultText)
    {
        double act = SharedCpmEngine.effectiveWorkNominalDurationMs(w);
        double wd = w.ResolvedWatchdogMs > 0 ? w.ResolvedWatchdogMs : double.PositiveInfinity;
        double timeout = double.IsPositiveInfinity(wd) ? start + 2.0 * Math.Max(act, scan) : start + wd;
        string q = w.QualifiedId;
        string outName = q + "_Out [" + ResolveIoAddress(ir, w, true) + "]";
        string inName = q + "_In [" + ResolveIoAddress(ir, w, false) + "]";
        double fb = start + act;
        double finish = fb + scan;
        bool latch = w.ActionPolicy != null && w.ActionPolicy.IsActionLatch;
        faultText = null;
        switch (fault)
        {
            case "DS2-HS01":
                faultText = "Injected pre-lit completion sensor: start permission blocked.";
                AddTrace(traces, outName, "ACTION_OUT", Events());
                AddTrace(traces, inName, "ACTION_IN", Events((0.0, true)));
                AddTrace(traces, q + ".StartBlocked", "DIAG", Events((start, true)));
                return double.PositiveInfinity;
            case "DS2-HS02":
            {
                faultText = "Injected opposing sensors simultaneously ON: exclusion fault; commands cut off.";
                double tf = start + Math.Max(scan, act / 2.0);
                AddTrace(traces, outName, "ACTION_OUT", Events((start, true), (tf + scan, false)));
                AddTrace(traces, inName, "ACTION_IN", Events((tf, true)));
                AddTrace(traces, q + "_In.Opposing", "ACTION_IN", Events((0.0, true)));
                AddTrace(traces, q + ".ExclusionFault", "DIAG", Events((tf + scan, true)));
                return double.PositiveInfinity;
            }
            case "DS2-HS03":
                faultText = "Injected absent feedback: watchdog timeout; completion and handover blocked.";
                AddTrace(traces, outName, "ACTION_OUT", Events((start, true), (timeout, false)));
                AddTrace(traces, inName, "ACTION_IN", Events());
                AddTrace(traces, q + ".WatchdogTimeout", "DIAG", Events((timeout, true)));
                return double.PositiveInfinity;
            case "DS2-HS04":
            {
                faultText = "Injected feedback loss after Finish: position-loss diagnostic and permission removed.";
                double loss = finish + 2.0 * scan;
                AddTrace(traces, outName, "ACTION_OUT", latch ? Events((start, true)) : Events((start, true), (finish, false)));
                AddTrace(traces, inName, "ACTION_IN", Events((fb, true), (loss, false)));
                AddTrace(traces, q + ".Finish", "PLAN", Events((finish, true), (loss + scan, false)));
                AddTrace(traces, q + ".PositionLoss", "DIAG", Events((loss + scan, true)));
                AddTrace(traces, q + ".Permission", "SAFETY", Events((0.0, true), (loss + scan, false)));
                return finish;
            }
            case "DS2-HS05":
                faultText = "Injected handshake re-entry collision: target device work remained Finish without 'reuse completed'; re-entry call blocked (DS2-HS05).";
                AddTrace(traces, outName, "ACTION_OUT", Events());
                AddTrace(traces, q + ".Finish", "PLAN", Events((0.0, true)));
                AddTrace(traces, q + ".ReentryBlocked", "DIAG", Events((start, true)));
                return double.PositiveInfinity;
        }
        if (act > wd)
        {
            AddTrace(traces, outName, "ACTION_OUT", Events((start, true), (timeout, false)));
            AddTrace(traces, inName, "ACTION_IN", Events());
            AddTrace(traces, q + ".WatchdogTimeout", "DIAG", Events((timeout, true)));
            return double.PositiveInfinity;
        }
        AddTrace(traces, outName, "ACTION_OUT", latch ? Events((start, true)) : Events((start, true), (finish, false)));
        AddTrace(traces, inName, "ACTION_IN", Events((fb, true)));
        AddTrace(traces, q + ".Finish", "PLAN", Events((finish, true)));
        return finish;
    }

    /// <summary>True when a reset edge (=|>) leads into one of the works.</summary>
    internal static bool HasResetIntoWorks(ControlProjectIr ir, FSharpList<IrWork> works)
    {
        foreach (var e in ir.Edges)
        {
            if (!e.IsReset) continue;
            foreach (var target in e.Targets)
                foreach (var w in works)
                    if (string.Equals(target.Ref, w.Id) || string.Equals(target.Ref, w.QualifiedId)) return true;
        }
        return false;
    }

    internal static FSharpList<Tuple<double, bool>> Events(params (double, bool)[] events)
    {
        var list = FSharpList<Tuple<double, bool>>.Empty;
        for (int i = events.Length - 1; i >= 0; i--) list = FSharpList<Tuple<double, bool>>.Cons(Tuple.Create(events[i].Item1, events[i].Item2), list);
        return list;
    }

    /// <summary>
    /// Display name and bound address of a trace: a "qual_Out [addr]" / "qual_In [addr]" name is
    /// split (an unbound address looked up through the Call and the work bindings); any other
    /// name is shown as it is, without an address.
    /// </summary>
    internal static Tuple<string, FSharpOption<string>> resolveTraceDisplayAndAddr(Lazy<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>> workIo, Lazy<FSharpMap<string, IrWork>> workByQual, Segment seg, string rawName)
    {
        var output = TrySplitBracketAddress(workIo, workByQual, seg, rawName, "_Out", true);
        if (output != null) return output.Value;
        var input = TrySplitBracketAddress(workIo, workByQual, seg, rawName, "_In", false);
        if (input != null) return input.Value;
        return Tuple.Create(rawName, (FSharpOption<string>)null);
    }

    /// <summary>X position of time t on a wave area starting at left, width wide, spanning the chart window.</summary>
    internal static double axisX(double left, double width, Chart c, double t) =>
        left + t / Math.Max(1e-9, c.WindowDurationMs) * width;

    /// <summary>An interlock guard row: its source expression, with the reason when one is given.</summary>
    [Serializable]
    internal sealed class InterlockLabelFormatter : FSharpFunc<IrInterlockSpec, string>
    {
        internal static readonly InterlockLabelFormatter Instance = new InterlockLabelFormatter();

        public override string Invoke(IrInterlockSpec spec) =>
            "Interlock " + spec.SourceExpr + (spec.ReasonOpt != null ? " (" + spec.ReasonOpt.Value + ")" : "");
    }

    [Serializable]
    internal sealed class FirstDoubleSelector : FSharpFunc<Tuple<double, bool>, double>
    {
        internal static readonly FirstDoubleSelector FirstDoubleSelectorInstance = new FirstDoubleSelector();

        public override double Invoke(Tuple<double, bool> ev) => ev.Item1;
    }

    [Serializable]
    internal sealed class IoBindingMatcher : FSharpFunc<IoBindingEntry, bool>
    {
        public IrWork w;

        internal IoBindingMatcher(IrWork w) { this.w = w; }

        public override bool Invoke(IoBindingEntry e) => string.Equals(e.WorkId, w.Id);
    }

    [Serializable]
    internal sealed class InterlockSpecCollector : FSharpFunc<IrCallSpec, FSharpList<IrInterlockSpec>>
    {
        internal static readonly InterlockSpecCollector WorkInterlocksSelectorInstance = new InterlockSpecCollector();

        public override FSharpList<IrInterlockSpec> Invoke(IrCallSpec c) => c.Interlocks;
    }

    /// <summary>The effective interlocks of a work (its own and the inherited ones).</summary>
    [Serializable]
    internal sealed class EffectiveInterlockMapper : FSharpFunc<IrWork, FSharpList<IrInterlockSpec>>
    {
        public ControlProjectIr ir;

        internal EffectiveInterlockMapper(ControlProjectIr ir) { this.ir = ir; }

        public override FSharpList<IrInterlockSpec> Invoke(IrWork w) =>
            ListModule.Map(FuncConvert.FromFunc((Tuple<IrWork, IrInterlockSpec> p) => p.Item2), IrSafetyInterlock.effectiveWorkInterlocks(ir, w));
    }

    /// <summary>One waveform event as JSON: {"atMs", "high"}.</summary>
    [Serializable]
    internal sealed class TimingPointJsonMapper : FSharpFunc<Tuple<double, bool>, JsonNode>
    {
        internal static readonly TimingPointJsonMapper TimingPointJsonMapperInstance = new TimingPointJsonMapper();

        public override JsonNode Invoke(Tuple<double, bool> ev) =>
            EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("atMs", (JsonNode)JsonValue.Create(ev.Item1)), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("high", (JsonNode)JsonValue.Create(ev.Item2)), FSharpList<Tuple<string, JsonNode>>.Empty)));
    }

    internal abstract partial class TimingPdfSheetKind
    {
        internal class PdfOverviewSheetProxy
        {
            internal PdfOverviewSheet _obj;
            public PdfOverviewSheetProxy(PdfOverviewSheet obj) { _obj = obj; }
            public FSharpList<Tuple<string, string, string, int>> tocEntries => _obj._tocEntries;
        }

        internal class PdfWaveformSheetProxy
        {
            internal PdfWaveformSheet _obj;
            public PdfWaveformSheetProxy(PdfWaveformSheet obj) { _obj = obj; }
            public FSharpList<Tuple<Chart, FSharpList<Trace>>> panels => _obj._panels;
        }

        internal class PdfPassiveSummarySheetProxy
        {
            internal PdfPassiveSummarySheet _obj;
            public PdfPassiveSummarySheetProxy(PdfPassiveSummarySheet obj) { _obj = obj; }
            public FSharpList<Tuple<string, string, int, string>> passiveItems => _obj._passiveItems;
        }
    }

    internal sealed partial class EnglishCycleFormat
    {
        internal EnglishCycleFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner) { Inner = inner; }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg) => new StringIntPairBinder(Inner.Invoke(arg));
    }
}
