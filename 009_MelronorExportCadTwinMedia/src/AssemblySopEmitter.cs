/*
 * Turns each work of a ControlProjectIr into an SopStep and renders a step's start condition and
 * actuator line as text for operators. CreateSopStep is the hub: it asks SceneCoordinateProjector
 * for the work's I/O facts once, passes them to category, and gathers edge, interlock, mutex and
 * zone-mutex identifiers from the IR into lists. The text side reads only the finished SopStep.
 * startConditionFor picks a Korean, English, German or Japanese label set. normalizeLang reduces
 * free-form language input to the codes startConditionFor matches, with Korean as the fallback for
 * blank or unknown input.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PrintfModule = Microsoft.FSharp.Core.PrintfModule;

namespace Melronor.Export.CadTwinMedia;

/// <summary>
/// Assembly SOP emitter — a STEP list usable by operators on the line.
/// 조립작업표(assembly SOP/work instruction) — 라인에서 작업자가 읽는 STEP 서열.
///
///  - Input: ControlProjectIr.
///  - 입력: ControlProjectIr.
///
///  - One SOP step per work.
///  - work 하나 = SOP STEP 하나.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class AssemblySopEmitter
{
    internal static CultureInfo InvariantCulture => CultureInfo.InvariantCulture;
    /// <summary>
    /// Linear scan of an F# list using ordinal string equality; a node whose TailOrNull is null is
    /// the empty end, so an empty list returns false without reading any head.
    /// </summary>
    internal static bool ContainsString<T>(string value, T equality, FSharpList<string> items) {
        while (items.TailOrNull is not null) {
            if (string.Equals(value, items.HeadOrDefault)) {
                return true;
            }
            items = items.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Picks the first matching rule in a fixed order, so an API command work that is also an
    /// origin work reports API_COMMAND.
    /// </summary>
    internal static string category(Melronor.Ir.ControlProjectIr ir, Melronor.Ir.IrWork w, WorkIoFacts io) {
        // Any work with at least one call is CALL, whatever its id, origin flag or duration; the
        // other categories apply only when Calls is empty.
        if (w.Calls.TailOrNull is null) {
            var id = w.Id;
            if (ContainsString<string>(id, id, ir.ApiCommandWorkIds)) {
                return "API_COMMAND";
            }
            else if (w.IsOriginWork) {
                return "ORIGIN";
            }
            else if (w.DurationMs == 0 && io.SensorInputValue == "LOGICAL_UNBOUND" && io.ActuatorOutputValue == "LOGICAL_UNBOUND") {
                return "LOGICAL";
            }
            else {
                return "SEQUENCE";
            }
        }
        else {
            return "CALL";
        }
    }

    /// <summary>
    /// Removes the project name and its dot only once, and only at the very start. With ProjectName
    /// "P", "P.A.B" becomes "A.B", while "PX.A" and "Q.P.A" are returned unchanged because the
    /// ordinal prefix test fails.
    /// </summary>
    internal static string strip(Melronor.Ir.ControlProjectIr ir, string qualified) {
        string prefix = ir.ProjectName + ".";
        if (qualified.StartsWith(prefix, StringComparison.Ordinal)) {
            return qualified.Substring(prefix.Length);
        }
        else {
            return qualified;
        }
    }

    /// <summary>
    /// True when EndpointIdMatcher built from id accepts any item; an empty list gives false.
    /// </summary>
    internal static bool contains(Microsoft.FSharp.Collections.FSharpList<EndpointItem> items, string id) {
        return ListModule.Exists((Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>)new AssemblySopEmitter.EndpointIdMatcher(id), items);
    }
    /// <summary>
    /// Same ordinal linear scan as ContainsString, returning true on the first equal head.
    /// </summary>
    internal static bool ContainsStringAlt<T>(string value, T equality, FSharpList<string> items) {
        while (items.TailOrNull is not null) {
            if (string.Equals(value, items.HeadOrDefault)) {
                return true;
            }
            items = items.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// The I/O facts are computed once and shared with category, so the category and the actuator
    /// and sensor fields of the step always come from the same lookup.
    /// </summary>
    internal static SopStep CreateSopStep(Melronor.Ir.ControlProjectIr ir, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IoChannelBindingV2> typed, int index, Melronor.Ir.IrWork w) {
        WorkIoFacts it = SceneCoordinateProjector.workIoFacts(ir, typed, w);

        // The index is stored as given. Optional when, while and skip-when expressions become ""
        // so that startCondition can leave those segments out. The first list comes from edges
        // passing EdgeTargetsWorkFilter. The second list appends the results of two edge filters
        // before Distinct, so an id found by both appears once. Distinct keeps the first
        // occurrence order. The zone-mutex list is filtered and mapped without Distinct. Kind is
        // ACTIVE only for SystemKind.ActiveSystem; every other kind is PASSIVE.
        return new SopStep(index, w.Id, strip(ir, w.QualifiedId), category(ir, w, it), (w.SystemKind.Equals(SystemKind.ActiveSystem) ? "ACTIVE" : "PASSIVE"), w.DurationMs, w.ActionPolicy.PolicyName, Melronor.Codegen.CodegenEngine.getWorkSensingMs(w), Melronor.Codegen.CodegenEngine.getWorkWatchdogMs(w), Operators.DefaultArg<string>(w.WhenExpr, ""), Operators.DefaultArg<string>(w.WhileExpr, ""), Operators.DefaultArg<string>(w.SkipWhenExpr, ""), ListModule.Distinct<string>(ListModule.Collect<Melronor.Ir.IrEdgeGroup, string>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, FSharpList<string>>)AssemblySopEmitter.EdgeSourceLabels.Instance, ListModule.Filter<Melronor.Ir.IrEdgeGroup>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>)new AssemblySopEmitter.EdgeTargetsWorkFilter(w), ir.Edges))), ListModule.Distinct<string>(Operators.op_Append<string>(ListModule.Collect<Melronor.Ir.IrEdgeGroup, string>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, FSharpList<string>>)AssemblySopEmitter.EdgeSourceSelector.Instance, ListModule.Filter<Melronor.Ir.IrEdgeGroup>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>)new AssemblySopEmitter.EdgeSourceFilter(w), ir.Edges)), ListModule.Collect<Melronor.Ir.IrEdgeGroup, string>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, FSharpList<string>>)AssemblySopEmitter.EdgeSecondarySelector.Instance, ListModule.Filter<Melronor.Ir.IrEdgeGroup>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>)new AssemblySopEmitter.EdgeSecondaryFilter(w), ir.Edges)))), ListModule.Distinct<string>(ListModule.Map<Melronor.Ir.IrInterlockSpec, string>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrInterlockSpec, string>)AssemblySopEmitter.InterlockExprSelector.Instance, w.Interlocks)), ListModule.Distinct<string>(ListModule.Collect<Melronor.Ir.IrMutex, string>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrMutex, FSharpList<string>>)new AssemblySopEmitter.MutexPartnerSelector(w), ir.Mutexes)), ListModule.Map<Melronor.Ir.IrZoneMutex, string>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrZoneMutex, string>)AssemblySopEmitter.ZoneMutexFormatter.Instance, ListModule.Filter<Melronor.Ir.IrZoneMutex>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrZoneMutex, bool>)new AssemblySopEmitter.ZoneMutexFilter(w), ir.ZoneMutexes)), w.Calls, it.ActuatorOutputValue, it.ActuatorBasisValue, it.SensorInputValue, it.SensorBasisValue, it.CoreSensorSymbolValue, it.CoreActuatorSymbolValue, w.IsOriginWork);
    }
    /// <summary>
    /// Null, empty or whitespace input gives "ko"; other input is trimmed and lower-cased before
    /// matching. For example, " EN " gives "en", while "fr" or "en-US" gives "ko".
    /// </summary>
    internal static string normalizeLang(string raw) {
        if (string.IsNullOrWhiteSpace(raw)) {
            return "ko";
        }
        var d = raw.Trim().ToLowerInvariant();
        if (d == "en") {
            return d;

        }
        else if (d == "de") {
            return d;

        }
        else if (d == "ja") {
            return d;

        }
        else {
            return "ko";
        }
    }
    /// <summary>
    /// Builds the Korean label set. Segments are joined with " · " in a fixed order: when, skip
    /// when, predecessors, interlocks, while, mutex peers, zone_mutex. Empty strings and empty
    /// lists drop their segment, except the predecessor segment, which is always present. For
    /// example, when "X", no predecessors and interlocks [I1] give "when: X · 선행: 없음(진입/명령) · 인터록:
    /// I1".
    /// </summary>
    public static string startCondition(SopStep s) {
        return string.Join(" · ", Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(s.whenCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("when: " + s.whenCondition, FSharpList<string>.Empty), s.skipWhenCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("skip when: " + s.skipWhenCondition, FSharpList<string>.Empty)), s.predecessorIds.TailOrNull is null ? FSharpList<string>.Cons("선행: 없음(진입/명령)", FSharpList<string>.Empty) : FSharpList<string>.Cons("선행 완료: " + join(s.predecessorIds), FSharpList<string>.Empty)), s.interlockIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("인터록: " + join(s.interlockIds), FSharpList<string>.Empty)), s.whileCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("while: " + s.whileCondition, FSharpList<string>.Empty)), s.mutexPeerIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("상호배타: " + join(s.mutexPeerIds), FSharpList<string>.Empty)), s.zoneMutexIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("zone_mutex: " + join(s.zoneMutexIds), FSharpList<string>.Empty)));
    }
    /// <summary>
    /// Same segment order and omission rules as startCondition, with English labels for
    /// predecessors, interlocks and mutex peers. The when, skip when, while and zone_mutex labels
    /// stay as they are.
    /// </summary>
    internal static string StartConditionEn(SopStep s, Microsoft.FSharp.Core.Unit unitVar) {
        return string.Join(" · ", Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(s.whenCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("when: " + s.whenCondition, FSharpList<string>.Empty), s.skipWhenCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("skip when: " + s.skipWhenCondition, FSharpList<string>.Empty)), s.predecessorIds.TailOrNull is null ? FSharpList<string>.Cons("Pred: none (entry/cmd)", FSharpList<string>.Empty) : FSharpList<string>.Cons("Pred done: " + join(s.predecessorIds), FSharpList<string>.Empty)), s.interlockIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("Interlock: " + join(s.interlockIds), FSharpList<string>.Empty)), s.whileCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("while: " + s.whileCondition, FSharpList<string>.Empty)), s.mutexPeerIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("Mutex: " + join(s.mutexPeerIds), FSharpList<string>.Empty)), s.zoneMutexIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("zone_mutex: " + join(s.zoneMutexIds), FSharpList<string>.Empty)));
    }
    /// <summary>
    /// German labels for the predecessor, interlock and mutex segments; the segment order and the
    /// rules for empty fields match startCondition.
    /// </summary>
    internal static string StartConditionDe(SopStep s, Microsoft.FSharp.Core.Unit unitVar) {
        return string.Join(" · ", Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(s.whenCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("when: " + s.whenCondition, FSharpList<string>.Empty), s.skipWhenCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("skip when: " + s.skipWhenCondition, FSharpList<string>.Empty)), s.predecessorIds.TailOrNull is null ? FSharpList<string>.Cons("Vorg.: keine (Eintritt/Befehl)", FSharpList<string>.Empty) : FSharpList<string>.Cons("Vorg. fertig: " + join(s.predecessorIds), FSharpList<string>.Empty)), s.interlockIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("Verriegelung: " + join(s.interlockIds), FSharpList<string>.Empty)), s.whileCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("while: " + s.whileCondition, FSharpList<string>.Empty)), s.mutexPeerIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("Ausschluss: " + join(s.mutexPeerIds), FSharpList<string>.Empty)), s.zoneMutexIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("zone_mutex: " + join(s.zoneMutexIds), FSharpList<string>.Empty)));
    }
    /// <summary>
    /// Japanese labels for the predecessor, interlock and mutex segments; the other labels and the
    /// segment order match startCondition.
    /// </summary>
    internal static string StartConditionJa(SopStep s, Microsoft.FSharp.Core.Unit unitVar) {
        return string.Join(" · ", Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(Operators.op_Append<string>(s.whenCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("when: " + s.whenCondition, FSharpList<string>.Empty), s.skipWhenCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("skip when: " + s.skipWhenCondition, FSharpList<string>.Empty)), s.predecessorIds.TailOrNull is null ? FSharpList<string>.Cons("先行: なし(入口/指令)", FSharpList<string>.Empty) : FSharpList<string>.Cons("先行完了: " + join(s.predecessorIds), FSharpList<string>.Empty)), s.interlockIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("インターロック: " + join(s.interlockIds), FSharpList<string>.Empty)), s.whileCondition == "" ? (FSharpList<string>.Empty) : FSharpList<string>.Cons("while: " + s.whileCondition, FSharpList<string>.Empty)), s.mutexPeerIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("相互排他: " + join(s.mutexPeerIds), FSharpList<string>.Empty)), s.zoneMutexIds.TailOrNull is null ? FSharpList<string>.Empty : FSharpList<string>.Cons("zone_mutex: " + join(s.zoneMutexIds), FSharpList<string>.Empty)));
    }
    /// <summary>
    /// Matches exact lower-case codes only, so input should first go through normalizeLang. A raw
    /// "EN" falls through to the Korean text.
    /// </summary>
    public static string startConditionFor(string lang, SopStep s) {
        if (lang == "en") {
            // The unit argument is passed as null, which is how F# represents unit at run time.
            return StartConditionEn(s, null);

        }
        else if (lang == "de") {
            return StartConditionDe(s, null);

        }
        else if (lang == "ja") {
            return StartConditionJa(s, null);

        }
        else {
            return startCondition(s);
        }
    }
    public static string actuatorText(SopStep s) {
        // Logical, unbound outputs are reported by the marker alone, with no ON or basis text.
        if (s.actuatorOutputName == "LOGICAL_UNBOUND") {
            return "LOGICAL_UNBOUND";
        }
        else {
            // Builds the F# printf format "%s = ON (%s)" and fills its two placeholders with the
            // output name and then the basis name through ActuatorFormatter.
            var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("%s = ON (%s)"));
            return FSharpFunc<string, string>.InvokeFast<string>(new AssemblySopEmitter.ActuatorFormatter(format), s.actuatorOutputName, s.actuatorBasisName);
        }
    }
}
