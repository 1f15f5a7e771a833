/*
 * Builds the timing-diagram and handshake diagnostics data for a control project. discover turns
 * the project IR into a flat list of segments drawn from its works, filtered edge groups, mutexes,
 * zone mutexes and per-name-pair groups of works. The ordering and hashing helpers let segments
 * act as F#-style structural values. AddTrace and valueAt share one convention: each trace starts
 * low at time zero and is kept sorted by time, so reading a value only needs the last qualifying
 * event. chartJson and titleBlock then shape a chart and its drawing sheet for output, filling any
 * missing option with a fixed default.
 */
namespace Melronor.Export.TimingSafetyDiag;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Core;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

/// <summary>Supported timing-diagram and signal-handshake artifacts.</summary>
public static partial class TimingAndHandshakeEmitter
  {
    /// <summary>
    /// Orders two segments using F#'s generic comparer for the nested works, call and zone values;
    /// see CompareSegmentsWith for the key order.
    /// </summary>
    internal static int CompareSegments(Segment @this, Segment obj, Unit unitVar)
    {
        return CompareSegmentsWith(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this, obj, unitVar);
    }

    /// <summary>
    /// Compares key by key and returns the first non-zero result: title (ordinal), then works, then
    /// the optional call, then the optional zone, then description (ordinal). kind and id2 take no
    /// part, so two segments that differ only there compare as 0.
    /// </summary>
    internal static int CompareSegmentsWith(IComparer comp, Segment @this, Segment objTemp, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.title, objTemp.title);
        if (result != 0) return result;
        result = @this.works.CompareTo((object)objTemp.works, comp);
        if (result != 0) return result;
        result = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<IrCallSpec>>(comp, @this.call, objTemp.call);
        if (result != 0) return result;
        result = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<IrZoneMutex>>(comp, @this.zone, objTemp.zone);
        if (result != 0) return result;
        return string.CompareOrdinal(@this.description, objTemp.description);
    }

    /// <summary>
    /// Folds seven fields into one hash, one Mix step per field in the order below. A different
    /// field order gives a different hash.
    /// </summary>
    internal static int HashSegment(IEqualityComparer comp, Segment @this, Unit unitVar)
    {
        // Each step adds the value and a shifted spread of the running hash to a fixed constant.
        // From hash 0 with value v, the first step yields -1640531527 + v. Overflow wraps silently
        // in the default unchecked context.
        static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        // A null string hashes to 0. string.GetHashCode is randomized per process in .NET Core, so
        // these hashes are not stable across runs.
        static int TextHash(string text) => text == null ? 0 : text.GetHashCode();

        int hash = 0;
        hash = Mix(hash, TextHash(@this.description));
        hash = Mix(hash, Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<IrZoneMutex>>(comp, @this.zone));
        hash = Mix(hash, Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<IrCallSpec>>(comp, @this.call));
        hash = Mix(hash, @this.works.GetHashCode(comp));
        hash = Mix(hash, TextHash(@this.title));
        hash = Mix(hash, TextHash(@this.kind));
        hash = Mix(hash, TextHash(@this.id2));
        return hash;
    }

    /// <summary>Options supplied by tooling.</summary>
    public static FSharpSet<string> timingOptionKeys => CycleTimeReport.TimingComparers.KnownKeys;

    /// <summary>
    /// Exposes the title-block field list from the same comparer source as the option keys.
    /// </summary>
    internal static FSharpList<string> TimingOptionKeyList { get { return CycleTimeReport.TimingComparers.TitleBlockFields; } }

    /// <summary>Fault codes accepted for IR-derived scenario rendering.</summary>
    public static FSharpList<string> faultCodes => CycleTimeReport.TimingComparers.FaultCodes;

    /// <summary>Supported timing-diagram artifact formats.</summary>
    public static FSharpList<string> timingFormats => CycleTimeReport.TimingComparers.OutputFormats;

    /// <summary>Compiled checker-ready source structures. IR remains the authority for every field.</summary>
    internal static FSharpList<Segment> discover(ControlProjectIr ir)
    {
        // The work lookup is built once and shared by every mapper that resolves works by
        // reference.
        var lookup = SharedCpmEngine.workLookup(ir);
        // Each work may contribute zero or more segments from its calls, so Collect flattens them.
        var fromWorks = Microsoft.FSharp.Collections.ListModule.Collect<IrWork, Segment>(new WorkCallSegments(lookup), ir.Works);
        // Only edge groups that pass EdgeGroupFilter become segments, one per kept group.
        var fromEdges = Microsoft.FSharp.Collections.ListModule.Map<IrEdgeGroup, Segment>(new EdgeGroupSegmentMapper(lookup), Microsoft.FSharp.Collections.ListModule.Filter<IrEdgeGroup>(EdgeGroupFilter.Instance, ir.Edges));
        var fromMutexes = Microsoft.FSharp.Collections.ListModule.Map<IrMutex, Segment>(new MutexPairSegmentMapper(lookup), ir.Mutexes);
        // Zone segments receive the whole IR rather than the lookup.
        var fromZones = Microsoft.FSharp.Collections.ListModule.Map<IrZoneMutex, Segment>(new ZoneMutexSegmentMapper(ir), ir.ZoneMutexes);
        // Groups works by a string-pair key, sorts the groups by that key, and makes one segment
        // per group. The output order follows the keys, not the original work order.
        var fromArms = Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<System.Tuple<string, string>, FSharpList<IrWork>>, Segment>(FlowSegmentFactory.FlowSegmentFactoryInstance, Microsoft.FSharp.Collections.ListModule.SortBy<System.Tuple<System.Tuple<string, string>, FSharpList<IrWork>>, System.Tuple<string, string>>(FlowKeySelector.FlowKeySelectorInstance, Microsoft.FSharp.Collections.ListModule.GroupBy<IrWork, System.Tuple<string, string>>(WorkGroupKey.WorkNamePairSelectorInstance, ir.Works)));
        // Segment order is fixed: works, edges, mutexes, zones, then grouped flows.
        return Microsoft.FSharp.Core.Operators.op_Append(fromWorks, Microsoft.FSharp.Core.Operators.op_Append(fromEdges, Microsoft.FSharp.Core.Operators.op_Append(fromMutexes, Microsoft.FSharp.Core.Operators.op_Append(fromZones, fromArms))));
    }

    internal static void AddTrace(List<Trace> traces, string name, string role, FSharpList<System.Tuple<double, bool>> events)
    {
        // A low event at 0.0 is prepended before a stable sort by time. If the caller also
        // supplies (0.0, true), it stays after the seeded event, so valueAt at time 0 reads true.
        traces.Add(new Trace(name, role, Microsoft.FSharp.Collections.ListModule.SortBy<System.Tuple<double, bool>, double>(FirstDoubleSelector.FirstDoubleSelectorInstance, Microsoft.FSharp.Collections.FSharpList<System.Tuple<double, bool>>.Cons(System.Tuple.Create(0.0, false), events))));
    }

    internal static string ResolveIoAddress(ControlProjectIr ir, IrWork w, bool output)
    {
        // Takes the first binding entry the matcher accepts for this work. A null option means no
        // entry matched.
        var entry = Microsoft.FSharp.Collections.ListModule.TryFind<IoBindingEntry>(new IoBindingMatcher(w), ir.IoBindingPlan);
        if (entry == null) return "logical/unbound";
        // output picks the actuator output address, otherwise the sensor input address. An unbound
        // work and a blank address both give the same fallback text.
        var addr = output ? entry.Value.ActuatorOutputAddress : entry.Value.SensorInputAddress;
        return string.IsNullOrWhiteSpace(addr) ? "logical/unbound" : addr;
    }

    /// <summary>Distinct interlock labels for a segment's call and works.</summary>
    internal static FSharpList<string> InterlockLabels(ControlProjectIr ir, Microsoft.FSharp.Core.FSharpFunc<IrInterlockSpec, string> formatInterlockLabel, Segment s)
    {
        // An absent call contributes no steps, and a present one contributes exactly one.
        var steps = s.call != null ? FSharpList<IrCallSpec>.Cons(s.call.Value, FSharpList<IrCallSpec>.Empty) : FSharpList<IrCallSpec>.Empty;
        var fromSteps = Microsoft.FSharp.Collections.ListModule.Collect<IrCallSpec, IrInterlockSpec>(InterlockSpecCollector.WorkInterlocksSelectorInstance, steps);
        var fromBranchConditions = Microsoft.FSharp.Collections.ListModule.Collect<IrWork, IrInterlockSpec>(new EffectiveInterlockMapper(ir), s.works);
        // Labels from the call come before labels from the works. Distinct keeps the first
        // occurrence of each label, so that order is preserved.
        return Microsoft.FSharp.Collections.ListModule.Distinct(Microsoft.FSharp.Collections.ListModule.Map(formatInterlockLabel, Microsoft.FSharp.Core.Operators.op_Append(fromSteps, fromBranchConditions)));
    }

    /// <summary>Signal value at a time: the value of the last event at or before it, otherwise low.</summary>
    internal static bool valueAt(Trace trace, double time)
    {
        // TryLast relies on the event list being time-sorted, as AddTrace ensures. With events
        // (0,false), (5,true), (12,false) and time 8, the last kept event is (5,true), so the
        // result is true. An empty filter result reads as low.
        var last = Microsoft.FSharp.Collections.ListModule.TryLast<Tuple<double, bool>>(Microsoft.FSharp.Collections.ListModule.Filter<Tuple<double, bool>>(new TimeNotAfterFilter(time), trace.EventList));
        return last != null && last.Value.Item2;
    }

    internal static JsonObject chartJson(Chart c)
    {
        // The key order is fixed. evidenceScope, runtimeStatus and physicalStatus are constants,
        // marking the chart as derived from IR and not executed. Signals follow the chart's trace
        // order.
        return EngineeringCommon.CreateJsonObject(Microsoft.FSharp.Collections.ListModule.OfArray(new[] { new Tuple<string, JsonNode>("segmentId", JsonValue.Create(c.SegmentData.id2)), new Tuple<string, JsonNode>("kind", JsonValue.Create(c.SegmentData.kind)), new Tuple<string, JsonNode>("title", JsonValue.Create(c.SegmentData.title)), new Tuple<string, JsonNode>("faultCode", JsonValue.Create(c.FaultText)), new Tuple<string, JsonNode>("windowMs", JsonValue.Create(c.WindowDurationMs)), new Tuple<string, JsonNode>("evidenceScope", JsonValue.Create("IR_DERIVED_SCENARIO")), new Tuple<string, JsonNode>("runtimeStatus", JsonValue.Create("NOT_RUN")), new Tuple<string, JsonNode>("physicalStatus", JsonValue.Create("NOT_RUN")), new Tuple<string, JsonNode>("diagnosis", JsonValue.Create(c.DiagnosisText)), new Tuple<string, JsonNode>("parameters", EngineeringCommon.clone(c.LimitsJson)), new Tuple<string, JsonNode>("signals", EngineeringCommon.array(Microsoft.FSharp.Collections.SeqModule.Map<Trace, JsonNode>(TraceJsonMapper.Instance, c.TraceList))) }));
    }

    /// <summary>Title-block fields for a timing drawing sheet.</summary>
    internal static FSharpList<System.Tuple<string, string>> titleBlock<a, b>(Melronor.Ir.ControlProjectIr ir, System.Text.Json.Nodes.JsonObject options, a sheet, b total)
    {
        // paper_size defaults to A4 and is used only in the final field.
        var paper = EngineeringCommon.getText(options, "paper_size", "A4");
        // Emits seven fields in a fixed order. Title defaults to the project name, and Drawing to
        // the project name plus "-TIMING". The three sign-off names are joined with " / ". With
        // sheet 2, total 5 and no paper_size, the last field reads "A4 landscape / 2 of 5".
        return Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("Owner", EngineeringCommon.getText(options, "owner", "Unspecified")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("Title", EngineeringCommon.getText(options, "title", ir.ProjectName)), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("Drawing", EngineeringCommon.getText(options, "drawing_no", ir.ProjectName + "-TIMING")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("Revision", EngineeringCommon.getText(options, "revision", "DRAFT")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("Date", EngineeringCommon.getText(options, "issue_date", "Unspecified")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("Drawn / Checked / Approved", Microsoft.FSharp.Core.StringModule.Concat(" / ", Microsoft.FSharp.Collections.FSharpList<string>.Cons(EngineeringCommon.getText(options, "drawn_by", "Unspecified"), Microsoft.FSharp.Collections.FSharpList<string>.Cons(EngineeringCommon.getText(options, "checked_by", "Unspecified"), Microsoft.FSharp.Collections.FSharpList<string>.Cons(EngineeringCommon.getText(options, "approved_by", "Unspecified"), Microsoft.FSharp.Collections.FSharpList<string>.Empty))))), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("Paper / Sheet", $"{paper} landscape / {sheet} of {total}"), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Empty)))))));
    }
  }
