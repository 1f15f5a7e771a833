using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using RH = Melronor.Export.Abstractions.ReportHelpers;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>The banner and label/value rows above the shadow workbook tables.</summary>
public static partial class ShadowDurationDiagnosticsEmitter
{
    internal static FSharpList<OoxmlWorkbookWriter.XlCell> ShadowTitleRow(string title) =>
        FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(title, OoxmlWorkbookWriter.XlStyle.TitleBanner), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty);

    internal static FSharpList<OoxmlWorkbookWriter.XlCell> ShadowPairRow(string label, string value) =>
        FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(label, OoxmlWorkbookWriter.XlStyle.SectionHeader), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(value, OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty));

    internal sealed partial class CulpritRankHeaderCells
    {
        /// <summary>A ranking table row: rank, work, NG / products, impact index, dominant entropy, action.</summary>
        public override FSharpList<string> Invoke(QualityDppCorrelation.CulpritWorkRank r) =>
            ListModule.OfArray(new[] {
                r.Rank.ToString(RH.inv), r.WorkId, r.NgProductCount.ToString(RH.inv) + " / " + r.ParticipatedProductCount.ToString(RH.inv),
                r.StratifiedQualityNgImpactIndex.ToString("0.###", RH.inv), r.DominantEntropyComponent, r.RecommendedMaintenanceAction });
    }
}
