using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using BannerFormat = Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>;

namespace Melronor.Export.CadTwinMedia;

public static partial class AssemblySopEmitter
{
    /// <summary>Ids joined with ", "; an empty list gives "".</summary>
    internal static string join(FSharpList<string> ids)
    {
        return string.Join(", ", ids);
    }

    internal sealed partial class FormatPartialStage3
    {
        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string value) => new StringIntCurryChain(Outer.Invoke(value));
    }

    internal sealed partial class OriginSequenceJsonMapper
    {
        internal OriginSequenceJsonMapper()
        {
        }

        public override JsonNode Invoke(string workId) => JsonValue.Create(workId);
    }

    internal sealed partial class JapaneseSummaryFormatter
    {
        public SopDocument document;

        internal JapaneseSummaryFormatter(SopDocument document)
        {
            this.document = document;
        }
    }

    /// English flow banner, same arguments as the Korean one.
    internal sealed class EnglishFlowSheetFormatter : FSharpFunc<SopFlowSheet, string>
    {
        public SopDocument document;

        internal EnglishFlowSheetFormatter(SopDocument document)
        {
            this.document = document;
        }

        public override string Invoke(SopFlowSheet f)
        {
            BannerFormat banner = PrintfModule.PrintFormatToStringThen<BannerFormat>(
                new PrintfFormat<BannerFormat, Unit, string, string, Tuple<string, string, string, string, int, int>>(
                    "%s · %s (%s) · Process flow %s · NominalPhysicalCT %d ms / ScanQuantizedCT %d ms"));
            return FSharpFunc<string, string>.InvokeFast<string, string, int, FSharpFunc<int, string>>(
                banner, document.projectName, f.systemNameText, f.systemKindText, f.flowNameText, document.nominalPhysicalCtMs).Invoke(document.scanQuantizedCtMs);
        }
    }

    /// German flow banner, same arguments as the Korean one.
    internal sealed class GermanFlowSheetFormatter : FSharpFunc<SopFlowSheet, string>
    {
        public SopDocument document;

        internal GermanFlowSheetFormatter(SopDocument document)
        {
            this.document = document;
        }

        public override string Invoke(SopFlowSheet f)
        {
            BannerFormat banner = PrintfModule.PrintFormatToStringThen<BannerFormat>(
                new PrintfFormat<BannerFormat, Unit, string, string, Tuple<string, string, string, string, int, int>>(
                    "%s · %s (%s) · Prozessablauf %s · NominalPhysicalCT %d ms / ScanQuantizedCT %d ms"));
            return FSharpFunc<string, string>.InvokeFast<string, string, int, FSharpFunc<int, string>>(
                banner, document.projectName, f.systemNameText, f.systemKindText, f.flowNameText, document.nominalPhysicalCtMs).Invoke(document.scanQuantizedCtMs);
        }
    }
}

public static partial class AssemblySopEmitter
{
    static FSharpList<Tuple<string, string>> HeaderPairsWith(string[] labels, SopDocument document, string mng, string sourceSha)
    {
        var values = new[] { document.projectName, document.projectUid, document.languageVersion, document.scanPeriodMs + " ms", mng, document.nominalPhysicalCtMs + " ms", document.scanQuantizedCtMs + " ms", document.scanOverheadMs + " ms", document.ctBasis, document.completenessStatus, document.sourceHash, sourceSha, document.buildCommit, document.sealDigest };
        var pairs = new Tuple<string, string>[labels.Length];
        for (int i = 0; i < labels.Length; i++) pairs[i] = Tuple.Create(labels[i], values[i]);
        return ListModule.OfArray(pairs);
    }

    internal static FSharpList<Tuple<string, string>> KoreanHeaderPairs(SopDocument document, string mng, string sourceSha, Unit unitVar) =>
        HeaderPairsWith(new[] { "프로젝트", "프로젝트 UID", "언어 버전", "스캔 주기", "제품 사양", "NominalPhysicalCT", "ScanQuantizedCT", "ScanOverhead", "CT 근거", "완전성", "sourceHash", "sourceSha", "buildCommit", "sealDigest" }, document, mng, sourceSha);

    internal static FSharpList<Tuple<string, string>> EnglishHeaderPairs(SopDocument document, string mng, string sourceSha, Unit unitVar) =>
        HeaderPairsWith(new[] { "Project", "Project UID", "Language version", "Scan period", "Product specs", "NominalPhysicalCT", "ScanQuantizedCT", "ScanOverhead", "CT basis", "Completeness", "sourceHash", "sourceSha", "buildCommit", "sealDigest" }, document, mng, sourceSha);

    internal static FSharpList<Tuple<string, string>> GermanHeaderPairs(SopDocument document, string mng, string sourceSha, Unit unitVar) =>
        HeaderPairsWith(new[] { "Projekt", "Projekt-UID", "Sprachversion", "Zykluszeit Scan", "Produktspezifikation", "NominalPhysicalCT", "ScanQuantizedCT", "ScanOverhead", "CT-Grundlage", "Vollständigkeit", "sourceHash", "sourceSha", "buildCommit", "sealDigest" }, document, mng, sourceSha);

    internal static FSharpList<Tuple<string, string>> JapaneseHeaderPairs(SopDocument document, string mng, string sourceSha, Unit unitVar) =>
        HeaderPairsWith(new[] { "プロジェクト", "プロジェクトUID", "言語バージョン", "スキャン周期", "製品仕様", "NominalPhysicalCT", "ScanQuantizedCT", "ScanOverhead", "CT根拠", "完全性", "sourceHash", "sourceSha", "buildCommit", "sealDigest" }, document, mng, sourceSha);

    /// <summary>
    /// Safety and origin rows (phase, check item, basis) in the document language: LOTO release
    /// before start with the declared interlock count, the origin (homing) order, LOTO after stop.
    /// </summary>
    internal static FSharpList<Tuple<string, string, string>> lotoRows(SopDocument document)
    {
        var interlocks = ListModule.Filter(FSharpFunc<SopCoverageRow, bool>.FromConverter(r => r.kind == "Interlock"), document.coverage).Length;
        var origin = document.originSequence.IsEmpty ? "-" : string.Join(" → ", document.originSequence);
        string[] t = document.language switch
        {
            "en" => new[] { "Before start", "Release LOTO, check guards and interlocks", "After stop", "Apply LOTO", "Origin return order" },
            "de" => new[] { "Vor Start", "LOTO aufheben, Schutz und Verriegelungen prüfen", "Nach Stopp", "LOTO anwenden", "Reihenfolge Grundstellung" },
            "ja" => new[] { "運転前", "LOTO解除・安全柵とインターロック確認", "停止後", "LOTO適用", "原点復帰順序" },
            _ => new[] { "운전 전", "LOTO 해제, 방호 및 인터록 확인", "운전 후", "LOTO 적용", "원점복귀 순서" },
        };
        return ListModule.OfArray(new[]
        {
            Tuple.Create(t[0], t[1], $"{interlocks} interlock(s)"),
            Tuple.Create(t[0], t[4], origin),
            Tuple.Create(t[2], t[3], "physicalAcceptance = NOT_RUN"),
        });
    }

    static FSharpList<string> CoverageCells(SopCoverageRow row) => ListModule.OfArray(new[] { row.kind, row.item, row.mappedSteps });

    static FSharpList<string> StepCells(string lang, SopStep st)
    {
        string callTargetsText = st.callTargets.IsEmpty ? "" : " → " + join(st.callTargets);
        return ListModule.OfArray(new[] { st.stepIndex.ToString(), st.workIdentifier, st.categoryName + callTargetsText, st.systemKindName, st.durationMillis.ToString(), st.watchdogMillis.ToString(), startConditionFor(lang, st), actuatorText(st), sensorTextFor(lang, st), abnormalTextFor(lang, st) });
    }

    internal sealed class CoverageSheetRowMapper : FSharpFunc<SopCoverageRow, FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>>
    {
        internal static readonly CoverageSheetRowMapper Instance = new CoverageSheetRowMapper();

        public override FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell> Invoke(SopCoverageRow row) =>
            ListModule.Map(FSharpFunc<string, Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>.FromConverter(v => Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.NewStr(v, Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.BodyText)), CoverageCells(row));
    }

    internal sealed class CoverageRowMapper : FSharpFunc<SopCoverageRow, FSharpList<string>>
    {
        public override FSharpList<string> Invoke(SopCoverageRow row) => CoverageCells(row);
    }

    internal sealed class CoverageHtmlRowMapper : FSharpFunc<SopCoverageRow, FSharpList<string>>
    {
        public override FSharpList<string> Invoke(SopCoverageRow row) => CoverageCells(row);
    }

    internal sealed class HeaderPairRowMapper : FSharpFunc<Tuple<string, string>, FSharpList<string>>
    {
        public override FSharpList<string> Invoke(Tuple<string, string> pair) => ListModule.OfArray(new[] { pair.Item1, pair.Item2 });
    }

    internal sealed class LotoRowMapper : FSharpFunc<Tuple<string, string, string>, FSharpList<string>>
    {
        public override FSharpList<string> Invoke(Tuple<string, string, string> row) => ListModule.OfArray(new[] { row.Item1, row.Item2, row.Item3 });
    }

    internal sealed class HeaderLabelMapper : FSharpFunc<string, string>
    {
        public override string Invoke(string header) => "<th>" + System.Net.WebUtility.HtmlEncode(header) + "</th>";
    }

    /// One step as an HTML table row, the same ten cells as the workbook row.
    internal sealed class StepRowMapper : FSharpFunc<SopStep, string>
    {
        public string lang;

        internal StepRowMapper(string lang)
        {
            this.lang = lang;
        }

        public override string Invoke(SopStep st) =>
            "<tr>" + string.Concat(ListModule.Map(FSharpFunc<string, string>.FromConverter(c => "<td>" + System.Net.WebUtility.HtmlEncode(c) + "</td>"), StepCells(lang, st))) + "</tr>";
    }

    /// One flow as an HTML panel: "system.flow (kind)" heading over its step table.
    internal sealed class FlowSheetRowRenderer : FSharpFunc<SopFlowSheet, string>
    {
        public string lang;

        internal FlowSheetRowRenderer(string lang)
        {
            this.lang = lang;
        }

        public override string Invoke(SopFlowSheet f) =>
            "<section class=\"panel\"><h2>" + System.Net.WebUtility.HtmlEncode($"{f.systemNameText}.{f.flowNameText} ({f.systemKindText})") + "</h2>" + BuildStepTableHtml(lang, f.stepList) + "</section>";
    }

    /// The PDF step rows of one flow: "system.flow" then the ten step cells.
    internal sealed class FlowRowsMapper : FSharpFunc<SopFlowSheet, FSharpList<FSharpList<string>>>
    {
        public SopDocument document;

        internal FlowRowsMapper(SopDocument document)
        {
            this.document = document;
        }

        public override FSharpList<FSharpList<string>> Invoke(SopFlowSheet f) =>
            ListModule.Map(FSharpFunc<SopStep, FSharpList<string>>.FromConverter(st => FSharpList<string>.Cons(f.systemNameText + "." + f.flowNameText, StepCells(document.language, st))), f.stepList);
    }
}
