/*
 * Draws a logical-only sheet for an equipment layout and builds the layout model the rest of the
 * emitter works from. buildModel reads and checks the JSON options, picks a sheet scale from the
 * ledger's placed bounding box or a logical-only placeholder when there is none, and computes
 * schedule rows and utilities once. It then passes those same values both into the LayoutModel and
 * into sheetOne. DrawLogicalSheet appends primitives to a list the caller owns: a grid of
 * logical-grade instance blocks in the plan area and a summary table of work groups in the
 * elevation area. All of its labels are chosen by language code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Lookup;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

public static partial class EquipmentLayoutCadEmitter {
    /// <summary>
    /// Appends primitives to prims and returns nothing, so the caller keeps ownership of the list
    /// and its order. Every position is measured from the shared plan and elevation frame fields.
    /// </summary>
    internal static void DrawLogicalSheet(string lang, ControlProjectIr ir, SceneLedger ledger, List<SheetPrimitive> prims, Unit unitVar)
    {
        // Language codes are compared ordinally, so matching is case-sensitive. Any code other
        // than "de", "en" or "ja", including null, gets the Korean text. The same four-way choice
        // repeats for every label below.
        string a = string.Equals(lang, "de", StringComparison.Ordinal) ? ("Keine physischen/Vorschau-Instanzen: keine lib3d-world/1 twinBinding-Option angegeben.") : (string.Equals(lang, "en", StringComparison.Ordinal) ? ("No physical/preview instances: lib3d-world/1 twinBinding not provided; no physical layout drawn.") : (string.Equals(lang, "ja", StringComparison.Ordinal) ? ("物理/プレビューインスタンスなし: lib3d-world/1 twinBinding 未指定のため物理配置を描画しない。") : ("물리/프리뷰 인스턴스 없음: lib3d-world/1 twinBinding 옵션이 없어 물리 배치를 그리지 않는다.")));
        string b = string.Equals(lang, "de", StringComparison.Ordinal) ? ("Untenstehendes Diagramm zeigt LOGISCHE Steuerblöcke, KEIN ANLAGENLAYOUT (NOT A PLANT LAYOUT).") : (string.Equals(lang, "en", StringComparison.Ordinal) ? ("Below is a LOGICAL control block diagram, NOT A PLANT LAYOUT.") : (string.Equals(lang, "ja", StringComparison.Ordinal) ? ("以下は LOGICAL 制御ブロック図であり、設備配置図ではない (NOT A PLANT LAYOUT)。") : ("아래는 LOGICAL 제어 블록 다이어그램이며 설비 배치도가 아니다 (NOT A PLANT LAYOUT).")));
        string c = string.Equals(lang, "de", StringComparison.Ordinal) ? ("LOGICAL · ohne Masse/Anker") : (string.Equals(lang, "en", StringComparison.Ordinal) ? ("LOGICAL · excluded from mass/anchors") : (string.Equals(lang, "ja", StringComparison.Ordinal) ? ("LOGICAL · 質量/アンカー集計除外") : ("LOGICAL · 질량/앵커 집계 제외")));
        // Curried formatter applied later as total instance count first, then drawn count.
        FSharpFunc<int, FSharpFunc<int, string>> d;
        if (string.Equals(lang, "de", StringComparison.Ordinal)) {
            d = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Weitere %d Instanzen ausgelassen (%d gezeichnet)."));
        } else if (string.Equals(lang, "en", StringComparison.Ordinal)) {
            d = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("%d instances in total; only the first %d are drawn."));
        } else if (string.Equals(lang, "ja", StringComparison.Ordinal)) {
            d = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("全 %d インスタンス中 %d 件のみ描画。"));
        } else {
            d = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("전체 %d 인스턴스 중 %d 개만 표시."));
        }
        string e = string.Equals(lang, "de", StringComparison.Ordinal) ? ("Vorderansicht entfällt: keine physischen Instanzen vorhanden.") : (string.Equals(lang, "en", StringComparison.Ordinal) ? ("Front elevation omitted: no placed physical instances.") : (string.Equals(lang, "ja", StringComparison.Ordinal) ? ("正面図省略: 物理配置インスタンスなし。") : ("정면도 생략: 물리 배치 인스턴스가 없다.")));
        string f = string.Equals(lang, "de", StringComparison.Ordinal) ? ("[LOGICAL FLOW ARCHITECTURE SUMMARY · Steuerungssystem-/Ablaufübersicht — KEIN PHYSIK-LAYOUT]") : (string.Equals(lang, "en", StringComparison.Ordinal) ? ("[LOGICAL FLOW ARCHITECTURE SUMMARY · Control System/Flow Overview — NOT A PHYSICAL LAYOUT]") : (string.Equals(lang, "ja", StringComparison.Ordinal) ? ("[LOGICAL FLOW ARCHITECTURE SUMMARY · 制御システム/フロー構成要約 — 物理配置ではない]") : ("[LOGICAL FLOW ARCHITECTURE SUMMARY · 제어 시스템/흐름 구성 요약 — 물리 배치 아님]")));
        // Six header labels; their order must match the six column widths in fSharpList3 and the
        // six cells built per row.
        FSharpList<string> h;
        if (string.Equals(lang, "de", StringComparison.Ordinal)) {
            h = ListModule.OfArray(new string[6] { "NR", "System.Flow", "ART(KIND)", "Works", "Sollzeit-Summe(ms)", "Verriegelung / Mutex" });
        } else if (string.Equals(lang, "en", StringComparison.Ordinal)) {
            h = ListModule.OfArray(new string[6] { "NO", "System.Flow", "KIND", "Works", "Nominal Sum(ms)", "Interlocks / Mutexes" });
        } else if (string.Equals(lang, "ja", StringComparison.Ordinal)) {
            h = ListModule.OfArray(new string[6] { "NO", "System.Flow", "区分(KIND)", "Work数", "標準時間合計(ms)", "連動/インターロック要約" });
        } else {
            h = ListModule.OfArray(new string[6] { "NO", "System.Flow", "구분(KIND)", "Work 수", "표준시간 합(ms)", "연동/인터록 요약" });
        }
        // The two notes sit 22 mm and 28.5 mm below the top of the plan area, above the first
        // block row at 45 mm.
        prims.Add(SheetPrimitive.NewSText("NOTE_TEXT", planX + 6.0, planY + planH - 22.0, 2.5, a));
        prims.Add(SheetPrimitive.NewSText("NOTE_TEXT", planX + 6.0, planY + planH - 28.5, 2.0, b));
        // Only instances of logical asset grade are listed; the count and the overflow note below
        // use this filtered list, not the whole ledger.
        FSharpList<SceneInstance> instances = ListModule.Filter<SceneInstance>(new AssetGradeFilter(SceneAssetGrade.LogicalAsset), ledger.InstancesValue);
        // Row capacity of the block grid at a 17 mm pitch, truncated toward zero. For example,
        // planH 200 gives (200 - 56) / 17 = 8.47, so 8 rows and 48 blocks. If planH is below 56
        // the result is zero or negative and no block is drawn.
        int num = (int)((planH - 56.0) / 17.0);
        int i = 0;
        for (FSharpList<SceneInstance> fSharpList = instances; !fSharpList.IsEmpty; fSharpList = fSharpList.TailOrNull) {
            SceneInstance head = fSharpList.HeadOrDefault;
            int num3 = i;
            // Six blocks per row, filled left to right and then downward: index 13 lands in row 2,
            // column 1.
            int num4 = num3 / 6;
            int num5 = num3 % 6;
            // Instances past the row capacity are still counted by i but get no primitives; the
            // note after the loop reports them.
            if (num4 < num) {
                // Columns step 92 mm for an 86 mm block plus a 6 mm gap; rows step 17 mm for a 12
                // mm block plus a 5 mm gap, going down from 45 mm below the plan top.
                double num6 = planX + 6.0 + (double)num5 * 92.0;
                double num7 = planY + planH - 45.0 - (double)num4 * 17.0;
                FSharpFunc<int, FSharpFunc<string, string>> a2 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string>("%02d %s"));
                // Label is the 1-based two-digit index and the stripped work id, for example "07 "
                // plus the id, shortened by fitMm to fit 83 mm at 1.75 mm text height inside the
                // 86 mm block.
                string text2 = fitMm(83.0, 1.75, FSharpFunc<int, string>.InvokeFast<string>(a2, num3 + 1, strip(ir, head.workQualifiedIdValue)));
                prims.Add(SheetPrimitive.NewSRect("LOGICAL_BLOCK", num6, num7, 86.0, 12.0));
                prims.Add(SheetPrimitive.NewSText("LOGICAL_BLOCK", num6 + 1.5, num7 + 6.6, 1.75, text2));
                prims.Add(SheetPrimitive.NewSText("LOGICAL_BLOCK", num6 + 1.5, num7 + 2.0, 1.35, c));
            }
            i++;
        }
        // With 8 rows the limit is 48, so 50 logical instances add a note at the plan bottom
        // formatted with 50 and 48.
        if (instances.Length > num * 6) {
            prims.Add(SheetPrimitive.NewSText("NOTE_TEXT", planX + 6.0, planY + 3.0, 1.8, FSharpFunc<int, int>.InvokeFast<string>(d, instances.Length, num * 6)));
        }
        prims.Add(SheetPrimitive.NewSText("NOTE_TEXT", elevX + 6.0, elevY + elevH - 21.0, 2.2, e));
        prims.Add(SheetPrimitive.NewSText("TITLE_TEXT", elevX + 6.0, elevY + elevH - 28.0, 2.0, f));
        // Works are grouped by the key that WorkSystemInfoSelector gives, two strings and a
        // SystemKind, in first-appearance order, and only the first 10 groups get table rows.
        FSharpList<Tuple<Tuple<string, string, SystemKind>, FSharpList<IrWork>>> fSharpList2 = ListModule.Truncate(10, ListModule.GroupBy<IrWork, Tuple<string, string, SystemKind>>(WorkSystemInfoSelector.Instance, ir.Works));
        double num8 = elevX + 6.0;
        // Table top edge, 34 mm below the elevation top, under the two notes drawn at 21 mm and 28
        // mm.
        double num9 = elevY + elevH - 34.0;
        double num10 = elevW - 12.0;
        // The first five widths sum to 451 mm, so the last column takes whatever is left of the
        // table width. For elevW 600 the table is 588 mm wide and the last column is 137 mm. If
        // num10 is below 451 the last width goes negative.
        FSharpList<double> fSharpList3 = ListModule.OfArray(new double[6] { 34.0, 185.0, 72.0, 65.0, 95.0, num10 - 451.0 });
        // Outer frame holds one 14 mm header row plus one 14 mm row per group, extending down from
        // the table top.
        prims.Add(SheetPrimitive.NewSRect("FRAME_ISO7200", num8, num9 - 14.0 * (double)(fSharpList2.Length + 1), num10, 14.0 * (double)(fSharpList2.Length + 1)));
        prims.Add(SheetPrimitive.NewSLine("FRAME_ISO7200", num8, num9 - 14.0, num8 + num10, num9 - 14.0));
        double num11 = num8;
        for (FSharpList<Tuple<string, double>> fSharpList4 = ListModule.Zip<string, double>(h, fSharpList3); !fSharpList4.IsEmpty; fSharpList4 = fSharpList4.TailOrNull) {
            Tuple<string, double> headOrDefault = fSharpList4.HeadOrDefault;
            string item = headOrDefault.Item1;
            double item2 = headOrDefault.Item2;
            // Header text starts 2 mm into its column and is fitted to the width minus 4 mm,
            // leaving a 2 mm margin on each side.
            prims.Add(SheetPrimitive.NewSText("TITLE_TEXT", num11 + 2.0, num9 - 14.0 + 4.5, 1.9, fitMm(item2 - 4.0, 1.9, item)));
            num11 += item2;
        }
        num11 = num8;
        // Only the first five widths are taken, so five dividers are drawn at the inner column
        // edges; the frame already supplies the outer edges.
        for (FSharpList<double> fSharpList5 = ListModule.Take(checked(fSharpList3.Length - 1), fSharpList3); !fSharpList5.IsEmpty; fSharpList5 = fSharpList5.TailOrNull) {
            double headOrDefault2 = fSharpList5.HeadOrDefault;
            num11 += headOrDefault2;
            prims.Add(SheetPrimitive.NewSLine("DIMENSION", num11, num9 - 14.0 * (double)(fSharpList2.Length + 1), num11, num9));
        }
        int j = 0;
        for (FSharpList<Tuple<Tuple<string, string, SystemKind>, FSharpList<IrWork>>> fSharpList6 = fSharpList2; !fSharpList6.IsEmpty; fSharpList6 = fSharpList6.TailOrNull) {
            Tuple<Tuple<string, string, SystemKind>, FSharpList<IrWork>> headOrDefault3 = fSharpList6.HeadOrDefault;
            int num12 = j;
            Tuple<string, string, SystemKind> item3 = headOrDefault3.Item1;
            FSharpList<IrWork> item4 = headOrDefault3.Item2;
            string item5 = item3.Item1;
            SystemKind item6 = item3.Item3;
            string item7 = item3.Item2;
            // Row j's bottom edge: row 0 sits directly under the header, so it is two row heights
            // below the table top.
            double num13 = num9 - 14.0 * (double)(num12 + 2);
            // The first group row needs no top separator because the header line already marks its
            // top edge.
            if (num12 > 0) {
                prims.Add(SheetPrimitive.NewSLine("DIMENSION", num8, num13 + 14.0, num8 + num10, num13 + 14.0));
            }
            int num14;
            // An empty F# list has a null tail, so an empty group sums to zero. Otherwise the loop
            // stops at the empty terminal node, visiting each work once. Checked addition throws
            // OverflowException rather than wrapping.
            if (item4.TailOrNull == null) {
                num14 = 0;
            } else {
                int num5 = 0;
                for (FSharpList<IrWork> tailOrNull = item4; tailOrNull.TailOrNull != null; tailOrNull = tailOrNull.TailOrNull) {
                    IrWork headOrDefault5 = tailOrNull.HeadOrDefault;
                    num5 = checked(num5 + headOrDefault5.DurationMs);
                }
                num14 = num5;
            }
            int num15 = num14;
            int num17;
            // Same walk as the duration sum, adding each work's interlock count instead.
            if (item4.TailOrNull == null) {
                num17 = 0;
            } else {
                int num16 = 0;
                for (FSharpList<IrWork> tailOrNull2 = item4; tailOrNull2.TailOrNull != null; tailOrNull2 = tailOrNull2.TailOrNull) {
                    IrWork headOrDefault6 = tailOrNull2.HeadOrDefault;
                    num16 = checked(num16 + headOrDefault6.Interlocks.Length);
                }
                num17 = num16;
            }
            int num18 = num17;
            // The group's work ids go into a set that MutexMembershipFilter uses to pick which
            // project mutexes are counted for this row.
            FSharpList<string> items = ListModule.Map<IrWork, string>(OfflineThreeMediaEmitter.WorkIdSelector.Instance, item4);
            FSharpSet<string> v = new FSharpSet<string>(items);
            int num19 = ListModule.Filter<IrMutex>(new MutexMembershipFilter(v), ir.Mutexes).Length;
            string text5;
            if (string.Equals(lang, "de", StringComparison.Ordinal)) {
                text5 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Verriegelung %d · Mutex %d")).Invoke(num18).Invoke(num19);
            }
            else if (string.Equals(lang, "en", StringComparison.Ordinal)) {
                text5 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Interlocks %d · Mutex %d")).Invoke(num18).Invoke(num19);
            }
            else if (string.Equals(lang, "ja", StringComparison.Ordinal)) {
                text5 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("インターロック %d · 相互排他 %d")).Invoke(num18).Invoke(num19);
            }
            else
            {
                text5 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("인터록 %d · 상호배타 %d")).Invoke(num18).Invoke(num19);
            }
            string text6 = text5;
            string text7 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string>("%02d")).Invoke(num12 + 1);
            string text8 = item5 + "." + item7;
            // Any SystemKind other than ActiveSystem is shown as PASSIVE.
            string text9 = (item6.Equals(SystemKind.ActiveSystem) ? "ACTIVE" : "PASSIVE");
            // Six cells: index, the two key strings joined by a dot, kind, work count, summed
            // duration and the interlock/mutex summary. The count and duration formats stay in
            // English for every language.
            items = ListModule.OfArray(new string[6]
            {
                text7, text8, text9, global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string>("%d Works")).Invoke(item4.Length), global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string>("%d ms")).Invoke(num15), text6
            });
            double num20 = num8;
            // List.zip needs equal lengths, so cells, headers and widths must all stay at six
            // entries. Each cell is fitted like its header, at 1.8 mm text height.
            for (FSharpList<Tuple<string, double>> fSharpList7 = ListModule.Zip<string, double>(items, fSharpList3); !fSharpList7.IsEmpty; fSharpList7 = fSharpList7.TailOrNull) {
                Tuple<string, double> headOrDefault4 = fSharpList7.HeadOrDefault;
                double item8 = headOrDefault4.Item2;
                string item9 = headOrDefault4.Item1;
                prims.Add(SheetPrimitive.NewSText("LOGICAL_BLOCK", num20 + 2.0, num13 + 4.5, 1.8, fitMm(item8 - 4.0, 1.8, item9)));
                num20 += item8;
            }
            j++;
        }
    }

    /// <summary>
    /// Counts ledger instances whose grade passes AssetGradeFilter for the given grade.
    /// </summary>
    internal static int CountInstancesOfGrade(SceneLedger ledger, SceneAssetGrade grade)
    {
        return ListModule.Filter<SceneInstance>(new AssetGradeFilter(grade), ledger.InstancesValue).Length;
    }

    /// <summary>
    /// Precondition: matchValue must hold a value, because Value is read without a check;
    /// buildModel only calls this when the placed bounding box exists. Ledger extents are in metres
    /// and are converted to millimetres, the unit of the sheet sizes.
    /// </summary>
    internal static SheetScale ComputeSheetScale(double clearance, FSharpOption<SceneVector3> envelopeOpt, FSharpOption<SceneAabb> matchValue, Unit unitVar)
    {
        SceneAabb value = matchValue.Value;
        double num = clearance * 1000.0;
        // Plan extents add the clearance on both sides. For example, a 4 m X extent with 1 m
        // clearance gives 4000 + 2 × 1000 = 6000 mm.
        double num2 = (value.MaxCorner.X - value.MinCorner.X) * 1000.0 + 2.0 * num;
        double num3 = (value.MaxCorner.Z - value.MinCorner.Z) * 1000.0 + 2.0 * num;
        // Height takes the top of the box, not its extent, kept at least 1 mm, with clearance
        // added once rather than twice.
        double num4 = Math.Max(1.0, value.MaxCorner.Y * 1000.0) + num;
        double a;
        double a2;
        double b;
        // A given envelope can only enlarge each dimension; negative components are clamped to
        // zero first. The envelope's height also gets the clearance added.
        if (envelopeOpt != null) {
            FSharpOption<SceneVector3> fSharpOption = envelopeOpt;
            SceneVector3 value2 = fSharpOption.Value;
            a = Math.Max(num2, Math.Max(0.0, value2.X) * 1000.0);
            a2 = Math.Max(num3, Math.Max(0.0, value2.Z) * 1000.0);
            b = Math.Max(num4, Math.Max(0.0, value2.Y) * 1000.0 + num);
        }
        else {
            a = num2;
            a2 = num3;
            b = num4;
        }
        // Usable drawing sizes after subtracting margins from the plan width, plan height and
        // elevation height; both views share the same width.
        double num5 = planW - 36.0;
        double num6 = planH - 67.0;
        double num7 = elevH - 59.0;
        // The plan view fits width against depth, and the elevation view fits width against
        // height.
        SheetScale sheetScale = SceneCoordinateProjector.selectScale(a, a2, num5, num6);
        SheetScale sheetScale2 = SceneCoordinateProjector.selectScale(a, b, num5, num7);
        // Returns whichever scale has the larger denominator, so one scale serves both views; on a
        // tie the plan scale wins.
        if (!(sheetScale.DenominatorValue < sheetScale2.DenominatorValue)) {
            return sheetScale;
        }
        return sheetScale2;
    }

    /// <summary>
    /// Tells F# callers that buildModel takes three separate curried arguments of one value each.
    /// </summary>
    [CompilationArgumentCounts(new int[]
    {
        1,
        1,
        1
    })]
    public static LayoutModel buildModel(ExportSnapshot snapshot, SceneLedger ledger, System.Text.Json.Nodes.JsonObject options) {
        // A null options object is treated as empty, so every option below falls back to its
        // default.
        System.Text.Json.Nodes.JsonObject obj = options ?? new System.Text.Json.Nodes.JsonObject((System.Nullable<System.Text.Json.Nodes.JsonNodeOptions>)null);
        // Language defaults to "ko" and paper to "A1" before normalisation; the normalised
        // language drives every localised label.
        string text = normalizeLang(ReportHelpers.getText(obj, "language", "ko"));
        string paperSize = normalizePaper(ReportHelpers.getText(obj, "paper_size", "A1"));
        ControlProjectIr ir = snapshot.Ir;
        // Fence clearance in metres, read through ReportHelpers.bounded with default 1.0 and range
        // 0 to 50.
        double num = ReportHelpers.bounded(obj, "fenceClearanceM", 1.0, 0.0, 50.0);
        FSharpOption<SceneVector3> envelopeOpt = readVectorOpt(obj, "envelopeMeters");
        if (envelopeOpt != null) {
            FSharpOption<SceneVector3> fSharpOption = envelopeOpt;
            SceneVector3 value = fSharpOption.Value;
            // An envelope is accepted only when all three components are strictly positive;
            // otherwise an ArgumentException names the option.
            if (value.X <= 0.0 || value.Y <= 0.0 || value.Z <= 0.0) {
                throw new ArgumentException("envelopeMeters [X, Y, Z] must have positive values in metres", "envelopeMeters");
            }
        }
        bool flag;
        // An explicit JSON true or false wins, and any other JSON kind, such as a string or
        // number, throws. When the key is absent, true-scale model space is on only when the
        // ledger has a placed bounding box.
        System.Text.Json.Nodes.JsonNode jsonNode = obj["modelSpaceTrueScale"];
        if (jsonNode != null) {
            if (jsonNode.GetValueKind() == System.Text.Json.JsonValueKind.True) {
                flag = true;
            }
            else if (jsonNode.GetValueKind() == System.Text.Json.JsonValueKind.False) {
                flag = false;
            }
            else {
                throw new ArgumentException("modelSpaceTrueScale must be a boolean", "modelSpaceTrueScale");
            }
        }
        else {
            flag = ledger.PlacedAabbValue != null;
        }
        bool modelSpaceTrueScale = flag;
        FSharpOption<SceneVector3> opPanelOpt = readVectorOpt(obj, "opPanelPositionM");
        FSharpList<SceneVector3> fSharpList = readVectors(obj, "doorInterlockPositionsM");
        // Without placed geometry there is nothing physical to scale, so a 1:1 placeholder
        // labelled as logical-only is used.
        SheetScale sheetScale = ((ledger.PlacedAabbValue != null) ? ComputeSheetScale(num, envelopeOpt, ledger.PlacedAabbValue, null) : new SheetScale(1, "N/A (LOGICAL ONLY)"));
        // Schedule rows and utilities are computed once and shared by the model and sheetOne, so
        // both see identical data.
        FSharpList<LayoutScheduleRow> scheduleRows = EquipmentLayoutCadEmitter.scheduleRows(ir, snapshot.TypedChannels, ledger);
        FSharpList<Tuple<string, string>> utilities = EquipmentLayoutCadEmitter.utilities(text, obj);
        // A null, empty or whitespace-only project name is replaced by a fixed fallback plan name.
        string planName = (String.IsNullOrWhiteSpace(ir.ProjectName) ? "MELRONOR_CONTROL_PROJECT" : ir.ProjectName);
        // The first sheet is built eagerly here from the same option values stored in the model,
        // and the ledger's diagnostics are passed through unchanged.
        return new LayoutModel(planName, text, paperSize, ledger, scheduleRows, sheetScale, num, envelopeOpt, utilities, opPanelOpt, fSharpList, titleBlockOf(obj), snapshot.NormalizedSourceHash, snapshot.SealDigest, modelSpaceTrueScale, sheetOne(text, ir, ledger, scheduleRows, sheetScale, num, envelopeOpt, utilities, opPanelOpt, fSharpList), ledger.DiagnosticsValue);
    }

    /// <summary>
    /// Exposed to F# as a module value; it returns CadDrawingUtil.ScheduleHeaders.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> scheduleHeaders => CadDrawingUtil.ScheduleHeaders;
}
