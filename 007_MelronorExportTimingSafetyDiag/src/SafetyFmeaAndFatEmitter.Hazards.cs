using System;
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>
/// The per-hazard closures of SafetyFmeaAndFatEmitter.safety (FMEA JSON row, table row, FAT
/// worksheet line, FAT checklist entry, Markdown line) and the FAT item row/kind helpers.
/// </summary>
public static partial class SafetyFmeaAndFatEmitter
{
    /// <summary>Position of a kind in fatKinds; a kind outside the list ("OTHER") sorts last.</summary>
    internal static int fatKindOrder(string kind)
    {
        int i = 0;
        for (FSharpList<string> xs = fatKinds; xs.TailOrNull != null; xs = xs.TailOrNull)
        {
            if (string.Equals(xs.HeadOrDefault, kind)) return i;
            i++;
        }
        return i;
    }

    [Serializable]
    internal sealed class FailureModeIdSelector : FSharpFunc<Hazard, string>
    {
        internal static readonly FailureModeIdSelector IdSelectorInstance = new FailureModeIdSelector();

        public override string Invoke(Hazard h) => h.Id;
    }

    [Serializable]
    internal sealed class HazardJsonBuilder : FSharpFunc<Hazard, JsonNode>
    {
        public ControlProjectIr ir;
        public JsonObject options;

        internal HazardJsonBuilder(ControlProjectIr ir, JsonObject options)
        {
            this.ir = ir;
            this.options = options;
        }

        /// <summary>
        /// One fmeaRows entry: the fields fatItems and buildEnrichedSafetyRows read back, with the
        /// verification status and the matching evidence supplied for this failure mode.
        /// </summary>
        public override JsonNode Invoke(Hazard h)
        {
            var ev = evidenceFor(ir.ProjectName, options, h.WorkIds, h.Device, h.Id);
            return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("failureModeId", EngineeringCommon.text(h.Id)),
                Tuple.Create("construct", EngineeringCommon.text(h.Construct)),
                Tuple.Create("workIds", ReportHelpers.strings(h.WorkIds)),
                Tuple.Create("device", EngineeringCommon.text(h.Device)),
                Tuple.Create("failureMode", EngineeringCommon.text(h.Failure)),
                Tuple.Create("severity", EngineeringCommon.number(h.Severity)),
                Tuple.Create("occurrence", EngineeringCommon.number(h.Occurrence)),
                Tuple.Create("detection", EngineeringCommon.number(h.Detection)),
                Tuple.Create("initialRpn", EngineeringCommon.number(h.Severity * h.Occurrence * h.Detection)),
                Tuple.Create("scoreBasis", EngineeringCommon.text("TEMPLATE_ESTIMATE")),
                Tuple.Create("residualRpn", EngineeringCommon.text("NOT_ASSESSED")),
                Tuple.Create("mitigationToVerify", EngineeringCommon.text(h.Mitigation)),
                Tuple.Create("acceptanceCriterion", EngineeringCommon.text(h.Acceptance)),
                Tuple.Create("verificationStatus", EngineeringCommon.text(ev.Item1)),
                Tuple.Create("verificationEvidence", EngineeringCommon.array(SeqModule.Map(JsonObjectCloner.Instance, ev.Item2))),
                Tuple.Create("excludedEvidenceCount", EngineeringCommon.number(ev.Item3)) }));
        }
    }

    [Serializable]
    internal sealed class JsonObjectCloner : FSharpFunc<JsonObject, JsonNode>
    {
        internal static readonly JsonObjectCloner Instance = new JsonObjectCloner();

        public override JsonNode Invoke(JsonObject e) => EngineeringCommon.clone(e);
    }

    [Serializable]
    internal sealed class HazardRowMapper : FSharpFunc<Hazard, FSharpList<string>>
    {
        public ControlProjectIr ir;
        public JsonObject options;

        internal HazardRowMapper(ControlProjectIr ir, JsonObject options)
        {
            this.ir = ir;
            this.options = options;
        }

        /// <summary>Columns: ID / device, failure mode, S/O/D · RPN, mitigation, evidence status.</summary>
        public override FSharpList<string> Invoke(Hazard h)
        {
            var ev = evidenceFor(ir.ProjectName, options, h.WorkIds, h.Device, h.Id);
            string sod = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2} · {3}", h.Severity, h.Occurrence, h.Detection, h.Severity * h.Occurrence * h.Detection);
            return ListModule.OfArray(new[] { h.Id + " / " + h.Device, h.Failure, sod, h.Mitigation, ev.Item1 });
        }
    }

    [Serializable]
    internal sealed class HazardIndexedLineFormatter : OptimizedClosures.FSharpFunc<int, Hazard, string>
    {
        internal static readonly HazardIndexedLineFormatter PairFormatterInstance = new HazardIndexedLineFormatter();

        /// <summary>
        /// One worksheet row; the result select and the notes input carry data-index i, which
        /// the download script pairs with base.fatChecklist[i].
        /// </summary>
        public override string Invoke(int i, Hazard h)
        {
            string index = i.ToString(CultureInfo.InvariantCulture);
            string verdicts = string.Concat(SeqModule.Map(VerdictOption.Instance, fatVerdicts));
            return "<tr><td><code>" + WebUtility.HtmlEncode(h.Device) + "</code><br>" + WebUtility.HtmlEncode(h.Id) + "</td><td>" + WebUtility.HtmlEncode(h.Acceptance)
                + "</td><td><select data-field=\"result\" data-index=\"" + index + "\">" + verdicts + "</select> <input data-field=\"notes\" data-index=\"" + index + "\" maxlength=\"1000\"></td></tr>";
        }
    }

    [Serializable]
    internal sealed class VerdictOption : FSharpFunc<string, string>
    {
        internal static readonly VerdictOption Instance = new VerdictOption();

        public override string Invoke(string v) => "<option>" + WebUtility.HtmlEncode(v) + "</option>";
    }

    [Serializable]
    internal sealed class FatChecklistJsonMapper : FSharpFunc<Hazard, JsonNode>
    {
        internal static readonly FatChecklistJsonMapper BuilderInstance = new FatChecklistJsonMapper();

        public override JsonNode Invoke(Hazard h) =>
            EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("testId", EngineeringCommon.text(h.Id)),
                Tuple.Create("device", EngineeringCommon.text(h.Device)),
                Tuple.Create("workIds", ReportHelpers.strings(h.WorkIds)),
                Tuple.Create("acceptanceCriterion", EngineeringCommon.text(h.Acceptance)),
                Tuple.Create("status", EngineeringCommon.text("NOT_RUN")) }));
    }

    [Serializable]
    internal sealed class HazardMarkdownRow : FSharpFunc<Hazard, string>
    {
        internal static readonly HazardMarkdownRow RowFormatterInstance = new HazardMarkdownRow();

        public override string Invoke(Hazard h) => "- `" + h.Id + "` " + h.Device + ": " + h.Acceptance;
    }

    internal sealed partial class CurriedFactory
    {
        internal CurriedFactory(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override FSharpFunc<int, string> Invoke(int first) => new IndexedLabel(InnerFunc.Invoke(first));
    }

    internal sealed partial class FatRowTextClosure
    {
        /// <summary>
        /// The eleven PDF checklist cells of one item; the verdict, measurement and sign cells
        /// stay empty for the field record.
        /// </summary>
        public override FSharpList<string> Invoke(int i, FatItem item)
        {
            var workById = MapModule.OfList(ListModule.Map(WorkIdKeyer.Singleton, ir.Works));
            string works = item.Links.TailOrNull == null ? "(system scope)" : StringModule.Concat(", ", ListModule.Map(new WorkDisplayNameResolver(workById), item.Links));
            return ListModule.OfArray(new[] { item.ItemNo.ToString(CultureInfo.InvariantCulture), item.TestIdValue, item.Description, works, item.AddressValue, item.Device2, item.FailureMode, item.Construct2, "", "", "" });
        }
    }
}
