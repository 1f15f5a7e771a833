/*
 * Closures for the timing and handshake PDF export. Some read channel options from IO specs.
 * Others run CPM, scan-cycle or IO-resolution work against a captured project on demand, or index
 * works by qualified id. The rest decide which charts get pages, cut each chart's traces into
 * fixed-size pages, and build passive-summary rows and TOC entries. Each type subclasses
 * FSharpFunc so F# list and map functions can call it. Stateless ones share a static Instance,
 * while those needing a project, chart, page size or TOC list get it through their constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
namespace Melronor.Export.TimingSafetyDiag
{
    public static partial class TimingAndHandshakeEmitter{
    internal abstract partial class TimingPdfSheetKind
    {
internal partial class PdfPassiveSummarySheet : TimingPdfSheetKind
    {
/// <summary>
/// Stores the tuple list as given. PassiveSummarySheetFactory builds its rows from
/// PassiveSummaryRowBuilder, where each tuple is id2, title, work count and joined source names.
/// </summary>
internal PdfPassiveSummarySheet(FSharpList<Tuple<string, string, int, string>> passiveItems)
{this._passiveItems = passiveItems;}
internal FSharpList<Tuple<string, string, int, string>> passiveItems
{    get {    return _passiveItems;
}    }
}    }
internal sealed class OutputChannelSelector : FSharpFunc<AstOutputSpec, FSharpOption<string>>
    {
internal OutputChannelSelector() { }
/// <summary>
/// Returns the output spec's channel option unchanged, so a spec with no channel yields None rather
/// than a default.
/// </summary>
public override FSharpOption<string> Invoke(AstOutputSpec o)
{    return o.ChannelOpt;
}
internal static readonly OutputChannelSelector Instance = new OutputChannelSelector();
    }
internal sealed class InputChannelSelector : FSharpFunc<AstInputSpec, FSharpOption<string>>
    {
internal InputChannelSelector() { }
public override FSharpOption<string> Invoke(AstInputSpec i)
{    return i.ChannelOpt;
}
internal static readonly InputChannelSelector Instance = new InputChannelSelector();
    }
internal sealed class StringNotPredicate : FSharpFunc<string, bool>
    {
internal StringNotPredicate() { }
/// <summary>
/// Returns true exactly when IsUnboundAddress returns false for the string.
/// </summary>
public override bool Invoke(string x)
{    return !TimingAndHandshakeEmitter.IsUnboundAddress(x);
}
internal static readonly StringNotPredicate Instance = new StringNotPredicate();
    }
internal sealed class CpmAnalysisThunk : FSharpFunc<Unit, FSharpResult<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis, Tuple<string, string>>>
    {
public Melronor.Ir.ControlProjectIr Project;
internal CpmAnalysisThunk(Melronor.Ir.ControlProjectIr ir)
{this.Project = ir;}
/// <summary>
/// Each call reruns the analysis, since nothing is cached here. The call gets an empty
/// string-to-double map and true. Failures come back as the Error case with a string pair rather
/// than as an exception.
/// </summary>
public override FSharpResult<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis, Tuple<string, string>> Invoke(Unit unitVar)
{    return CpmAndScanQuantizedTimingEngine.tryAnalyzeProductionCpm(Project,MapModule.Empty<string, double>(),true);
}    }
internal sealed class ScanCycleTimeThunk : FSharpFunc<Unit, FSharpOption<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime>>
    {
public Melronor.Ir.ControlProjectIr Project;
internal ScanCycleTimeThunk(Melronor.Ir.ControlProjectIr ir)
{this.Project = ir;}
/// <summary>
/// Computes CPM with an empty map first, then feeds that result into the scan-quantized cycle time.
/// Any exception from either step is swallowed, and null is returned, which F# reads as None.
/// Callers can't tell which step failed.
/// </summary>
public override FSharpOption<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime> Invoke(Unit unitVar)
{    try{    return FSharpOption<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime>.Some(CpmAndScanQuantizedTimingEngine.scanQuantizedCycleTime(Project,MapModule.Empty<string, double>(),Melronor.Export.Abstractions.SharedCpmEngine.calculateCpm(Project,MapModule.Empty<string, double>())));
}    catch (Exception){    return null;
}
}
}
internal sealed class TracePanelsThunk : FSharpFunc<Unit, FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>>
    {
public Melronor.Ir.ControlProjectIr Project;
internal TracePanelsThunk(Melronor.Ir.ControlProjectIr ir)
{this.Project = ir;}
/// <summary>
/// Recomputes the work-bound IO resolution on every call. The map is keyed by string, and each
/// value is a pair of string lists.
/// </summary>
public override FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> Invoke(Unit unitVar)
{    return Melronor.Export.Abstractions.IoChannelPlan.resolveWorkBoundIo(Project);
}    }
internal sealed class WorkByQualifiedIdMapper : FSharpFunc<Melronor.Ir.IrWork, Tuple<string, Melronor.Ir.IrWork>>
    {
internal WorkByQualifiedIdMapper() { }
public override Tuple<string, Melronor.Ir.IrWork> Invoke(Melronor.Ir.IrWork wk)
{    return new Tuple<string, Melronor.Ir.IrWork>(wk.QualifiedId,wk);
}
internal static readonly WorkByQualifiedIdMapper Instance = new WorkByQualifiedIdMapper();
    }
internal sealed class IrWorkMapThunk : FSharpFunc<Unit, FSharpMap<string, Melronor.Ir.IrWork>>
    {
public Melronor.Ir.ControlProjectIr Project;
internal IrWorkMapThunk(Melronor.Ir.ControlProjectIr ir)
{this.Project = ir;}
/// <summary>
/// Map.ofList keeps the last work when two works share a QualifiedId, so earlier duplicates are
/// silently dropped.
/// </summary>
public override FSharpMap<string, Melronor.Ir.IrWork> Invoke(Unit unitVar)
{    return MapModule.OfList<string, Melronor.Ir.IrWork>(ListModule.Map<Melronor.Ir.IrWork, Tuple<string, Melronor.Ir.IrWork>>(TimingAndHandshakeEmitter.WorkByQualifiedIdMapper.Instance,Project.Works));
}    }
internal sealed class NonSafetyTraceFilter : FSharpFunc<TimingAndHandshakeEmitter.Trace, bool>
    {
internal NonSafetyTraceFilter() { }
/// <summary>
/// The comparison is ordinal and case-sensitive. A role of "safety" in lower case counts as
/// non-safety and passes this filter.
/// </summary>
public override bool Invoke(TimingAndHandshakeEmitter.Trace t)
{    return !string.Equals(t.RoleText,"SAFETY");
}
internal static readonly NonSafetyTraceFilter Instance = new NonSafetyTraceFilter();
    }
internal sealed class DelegatedCallTraceFilter : FSharpFunc<TimingAndHandshakeEmitter.Trace, bool>
    {
internal DelegatedCallTraceFilter() { }
/// <summary>
/// Ordinal suffix match. A name must end exactly with the bracketed marker, including case and
/// spacing.
/// </summary>
public override bool Invoke(TimingAndHandshakeEmitter.Trace t)
{    return t.NameText.EndsWith("[delegated Call target]",StringComparison.Ordinal);
}
internal static readonly DelegatedCallTraceFilter Instance = new DelegatedCallTraceFilter();
    }
internal sealed class InactiveSystemWorkFilter : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
public Melronor.Ir.ControlProjectIr Project;
internal InactiveSystemWorkFilter(Melronor.Ir.ControlProjectIr ir)
{this.Project = ir;}
/// <summary>
/// Returns true when the work's system is not found among the project's active systems. ChartFilter
/// uses this with ForAll to detect charts made only of inactive-system works.
/// </summary>
public override bool Invoke(Melronor.Ir.IrWork wk)
{
var sysName = wk.SystemName;
// sysName is passed twice to ContainsValue. Both arguments must stay the same value for the
// membership test to match on system name alone.
var activeFirst = Project.ActiveSystems;    return !TimingAndHandshakeEmitter.ContainsValue<string>(sysName,sysName,activeFirst);
}    }
internal sealed class ChartFilter : FSharpFunc<TimingAndHandshakeEmitter.Chart, bool>
    {
public Melronor.Ir.ControlProjectIr Project;
internal ChartFilter(Melronor.Ir.ControlProjectIr ir)
{this.Project = ir;}
/// <summary>
/// FLOW_CYCLE_HS charts are kept in two cases. In the first, they have works, every trace whose
/// role is not SAFETY (the list named safety) is a delegated Call target, and at least one such
/// trace exists. In the second, the project has active systems and every work belongs to an
/// inactive one. STEP_HANDOVER_HS charts are always kept, and every other kind is dropped. For
/// example, with no active systems, a FLOW_CYCLE_HS chart is kept only through the delegated-trace
/// rule.
/// </summary>
public override bool Invoke(TimingAndHandshakeEmitter.Chart c)
{    if (string.Equals(c.SegmentData.kind,"FLOW_CYCLE_HS")) {
var safety = ListModule.Filter<TimingAndHandshakeEmitter.Trace>(TimingAndHandshakeEmitter.NonSafetyTraceFilter.Instance,c.TraceList);
// ForAll is true on an empty list, so the IsEmpty check is what stops a chart with only SAFETY
// traces from passing.
var hasSafety = !c.SegmentData.works.IsEmpty && !safety.IsEmpty && ListModule.ForAll<TimingAndHandshakeEmitter.Trace>(TimingAndHandshakeEmitter.DelegatedCallTraceFilter.Instance,safety);
// Both flags are computed before either is tested. hasActiveWork is true when every work is
// outside the active systems, and the IsEmpty guards stop ForAll from passing vacuously.
var hasActiveWork = !Project.ActiveSystems.IsEmpty && !c.SegmentData.works.IsEmpty && ListModule.ForAll<Melronor.Ir.IrWork>(new TimingAndHandshakeEmitter.InactiveSystemWorkFilter(Project),c.SegmentData.works);    if (hasSafety) {    return true;
}    return hasActiveWork;
}    else {    if (string.Equals(c.SegmentData.kind,"STEP_HANDOVER_HS")) {    return true;
}    else {    return false;
}    }
}    }
internal sealed class FlaggedTupleSelector : FSharpFunc<Tuple<double, bool>, bool>
    {
internal FlaggedTupleSelector() { }
public override bool Invoke(Tuple<double, bool> tupledArg)
{    return tupledArg.Item2;
}
internal static readonly FlaggedTupleSelector Instance = new FlaggedTupleSelector();
    }
internal sealed class DiagTraceFilter : FSharpFunc<TimingAndHandshakeEmitter.Trace, bool>
    {
internal DiagTraceFilter() { }
/// <summary>
/// The DIAG branch is tested first. A DIAG trace is kept only if at least one event carries a true
/// flag, even when it is named Origin.Verified. Any other trace named Origin.Verified is dropped,
/// and the rest are kept.
/// </summary>
public override bool Invoke(TimingAndHandshakeEmitter.Trace t)
{    if (string.Equals(t.RoleText,"DIAG")) {    return ListModule.Exists<Tuple<double, bool>>(TimingAndHandshakeEmitter.FlaggedTupleSelector.Instance,t.EventList);
}    else {    if (string.Equals(t.NameText,"Origin.Verified")) {    return false;
}    else {    return true;
}
}
}
internal static readonly DiagTraceFilter Instance = new DiagTraceFilter();
    }
internal sealed class SafetyTraceSelector : FSharpFunc<TimingAndHandshakeEmitter.Trace, bool>
    {
internal SafetyTraceSelector() { }
public override bool Invoke(TimingAndHandshakeEmitter.Trace t)
{    return string.Equals(t.RoleText,"SAFETY");
}
internal static readonly SafetyTraceSelector Instance = new SafetyTraceSelector();
    }
internal sealed class ChartRowsPairer : FSharpFunc<FSharpList<TimingAndHandshakeEmitter.Trace>, Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>
    {
public TimingAndHandshakeEmitter.Chart Chart2;
internal ChartRowsPairer(TimingAndHandshakeEmitter.Chart c)
{this.Chart2 = c;}
/// <summary>
/// Pairs the captured chart with one page of its rows, so every page keeps a reference to the chart
/// it came from.
/// </summary>
public override Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>> Invoke(FSharpList<TimingAndHandshakeEmitter.Trace> rows)
{    return new Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>(Chart2,rows);
}    }
internal sealed class ChartPageChunker : FSharpFunc<TimingAndHandshakeEmitter.Chart, FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>>
    {
public int perPage;
internal ChartPageChunker(int perPage)
{this.perPage = perPage;}
/// <summary>
/// ChunkBySize cuts the trace list into pages of perPage rows, with only the last page possibly
/// shorter. For example, 25 traces with perPage 10 give chunks of 10, 10 and 5, so three pairs
/// share the same chart. A chart with no traces gives no pages. A perPage of zero or less makes
/// ChunkBySize throw ArgumentException.
/// </summary>
public override FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>> Invoke(TimingAndHandshakeEmitter.Chart c)
{    return ListModule.Map<FSharpList<TimingAndHandshakeEmitter.Trace>, Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>(new TimingAndHandshakeEmitter.ChartRowsPairer(c),ListModule.ChunkBySize<TimingAndHandshakeEmitter.Trace>(perPage,c.TraceList));
}    }
internal sealed class SheetKindAggregator : FSharpFunc<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>, TimingPdfSheetKind>
    {
internal SheetKindAggregator() { }
/// <summary>
/// Wraps one chart-page pair in a single-element list, so each page becomes its own waveform sheet
/// rather than sharing a sheet with other pages.
/// </summary>
public override TimingPdfSheetKind Invoke(Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>> pair)
{    return TimingPdfSheetKind.NewPdfWaveformSheet(FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>.Cons(pair,FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>.Empty));
}
internal static readonly SheetKindAggregator Instance = new SheetKindAggregator();
    }
internal sealed class ChartTracePairer : FSharpFunc<TimingAndHandshakeEmitter.Chart, Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>
    {
internal ChartTracePairer() { }
/// <summary>
/// Pairs a chart with an empty trace list, giving a chart-page pair that carries no rows.
/// </summary>
public override Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>> Invoke(TimingAndHandshakeEmitter.Chart c)
{    return new Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>(c,FSharpList<TimingAndHandshakeEmitter.Trace>.Empty);
}
internal static readonly ChartTracePairer Instance = new ChartTracePairer();
    }
internal sealed class WorkSourceNameSelector : FSharpFunc<Melronor.Ir.IrWork, string>
    {
internal WorkSourceNameSelector() { }
public override string Invoke(Melronor.Ir.IrWork wk)
{    return wk.SourceName;
}
internal static readonly WorkSourceNameSelector Instance = new WorkSourceNameSelector();
    }
internal sealed class PassiveSummaryRowBuilder : FSharpFunc<TimingAndHandshakeEmitter.Chart, Tuple<string, string, int, string>>
    {
internal PassiveSummaryRowBuilder() { }
/// <summary>
/// Builds one summary row from id2, title, the full work count and the distinct source names joined
/// by ", ". Distinct keeps first-seen order. For example, works from sources A, B and A give a
/// count of 3 and the text "A, B".
/// </summary>
public override Tuple<string, string, int, string> Invoke(TimingAndHandshakeEmitter.Chart pc)
{
var sourceNames = ListModule.Distinct<string>(ListModule.Map<Melronor.Ir.IrWork, string>(TimingAndHandshakeEmitter.WorkSourceNameSelector.Instance,pc.SegmentData.works));
var sources = StringModule.Concat(", ",sourceNames);    return new Tuple<string, string, int, string>(pc.SegmentData.id2,pc.SegmentData.title,pc.SegmentData.works.Length,sources);
}
internal static readonly PassiveSummaryRowBuilder Instance = new PassiveSummaryRowBuilder();
    }
internal sealed class PassiveSummarySheetFactory : FSharpFunc<FSharpList<Tuple<string, string, int, string>>, TimingPdfSheetKind>
    {
internal PassiveSummarySheetFactory() { }
public override TimingPdfSheetKind Invoke(FSharpList<Tuple<string, string, int, string>> passiveItems)
{    return TimingPdfSheetKind.NewPdfPassiveSummarySheet(passiveItems);
}
internal static readonly PassiveSummarySheetFactory Instance = new PassiveSummarySheetFactory();
    }
internal sealed class ChartIdMatcher : FSharpFunc<Tuple<string, string, string, int>, bool>
    {
public TimingAndHandshakeEmitter.Chart Chart3;
internal ChartIdMatcher(TimingAndHandshakeEmitter.Chart c)
{this.Chart3 = c;}
/// <summary>
/// Only the first tuple item is compared with the chart's id2, ordinally. The other three items are
/// ignored.
/// </summary>
public override bool Invoke(Tuple<string, string, string, int> tupledArg)
{    return string.Equals(tupledArg.Item1,Chart3.SegmentData.id2);
}    }
internal sealed partial class TocEntryCollector : OptimizedClosures.FSharpFunc<int, FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>, Unit>
    {
/// <summary>
/// Holds the caller's List reference, not a copy, so entries added through this closure show up in
/// the caller's list.
/// </summary>
public List<Tuple<string, string, string, int>> tocEntries;
internal TocEntryCollector(List<Tuple<string, string, string, int>> tocEntries)
{this.tocEntries = tocEntries;}    }
}
}
