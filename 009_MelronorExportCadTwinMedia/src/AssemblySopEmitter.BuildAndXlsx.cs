/*
 * Turns an export snapshot into an SOP document and renders that document as an xlsx workbook.
 * build groups the IR works by a pair of string keys and makes one flow sheet per group. It
 * gathers all steps from those sheets and derives coverage rows for interlocks, mutexes, zone
 * mutexes and watchdogs, then sets a PASS/FAIL verdict. topoSortFlowWorks orders works so that
 * edge constraints are respected wherever possible, starting from declaration order. renderXlsx
 * chooses localized headers from the document's language, falling back to Korean, and writes
 * summary, per-flow, safety and coverage sheets in that order.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using JsonObject = System.Text.Json.Nodes.JsonObject;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.CadTwinMedia;

public static partial class AssemblySopEmitter
{
    /// <summary>
    /// Orders works one at a time, starting from declaration order. Each pass keeps the remaining
    /// works that pass WorkEdgesRemainingCheck against the edge list and the ids still remaining,
    /// and moves the earliest of them to the output. If no remaining work passes, the loop stops
    /// and the leftovers are appended in declaration order. No work is dropped or duplicated, so
    /// the result has the same length as the input. Example: for A, B, C, if only A ever passes,
    /// the result is [A] followed by [B; C].
    /// </summary>
    internal static FSharpList<IrWork> topoSortFlowWorks(ControlProjectIr ir, FSharpList<IrWork> works)
    {
        var cronological = ListModule.SortBy<IrWork, Tuple<int, string>>(WorkDeclOrderKey.WorkDeclOrderKeyInstance, works);
        // Zero or one work needs no ordering and is returned as sorted.
        if (cronological.Length <= 1)
        {
            return cronological;
        }
        // Maps each work id to its position in the declaration-sorted list, for use by the edge
        // mapper.
        var ordIdx = MapModule.OfList<string, int>(ListModule.MapIndexed<IrWork, Tuple<string, int>>(IndexedIdPair.IndexedIdPairInstance, cronological));
        var worksAvailable = new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdMapper.WorkIdMapperInstance, cronological));

        // Edge groups rejected by NonResetEdgeFilter are skipped. Distinct collapses repeated id
        // pairs so each constraint is counted once.
        var edges = ListModule.Distinct(ListModule.Collect<IrEdgeGroup, Tuple<string, string>>(new DeclIndexEdgeMapper(ordIdx, worksAvailable), ListModule.Filter<IrEdgeGroup>(NonResetEdgeFilter.NonResetEdgeFilterInstance, ir.Edges)));
        var remaining = cronological;
        var ordered = new List<IrWork>();
        bool progressing = true;
        // An F# list is non-empty exactly when TailOrNull is not null. The loop ends when every
        // work is placed or when a pass finds nothing ready.
        while (remaining.TailOrNull != null && progressing)
        {
            // Rebuilt on each pass because remaining shrinks by one work per iteration, and the
            // readiness check depends on the current set.
            var remFs = new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdExtractor.WorkIdExtractorInstance, remaining));
            var readyList = ListModule.Filter<IrWork>(new WorkEdgesRemainingCheck(edges, remFs), remaining);
            if (readyList.TailOrNull == null)
            {
                progressing = false;
                continue;
            }
            // Filter keeps the order of remaining, so the head is the earliest-declared ready
            // work, and ties resolve by declaration order.
            var first = readyList.HeadOrDefault;
            ordered.Add(first);
            // Removes the chosen work from remaining so it cannot be picked again.
            remaining = ListModule.Filter<IrWork>(new NotFirstWorkPredicate(first), remaining);
        }
        // Leftover works that never became ready are placed after the ordered ones.
        return Operators.op_Append(SeqModule.ToList(ordered), remaining);
    }

    /// <summary>
    /// Iterative linear scan that returns true as soon as expr equals an element under ordinal
    /// string equality, and false for an empty list or no match.
    /// </summary>
    internal static bool ContainsExpression<T>(string expr, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
                FSharpList<string> xs = xs1;
                FSharpList<string> ys = xs.TailOrNull;
                string x = xs.HeadOrDefault;
                if (string.Equals(expr, x))
                {
                    return true;
                }
                else
                {
                    string expr_ = expr;
                    T e_ = e;
                    xs1 = ys;
                    e = e_;
                    expr = expr_;
                    continue;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Same scan as ContainsExpression: true at the first element equal to value, false once the
    /// list is exhausted.
    /// </summary>
    internal static bool ContainsValue<T>(string value, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
                FSharpList<string> xs = xs1;
                FSharpList<string> ys = xs.TailOrNull;
                string x = xs.HeadOrDefault;
                if (string.Equals(value, x))
                {
                    return true;
                }
                else
                {
                    string value_ = value;
                    T e_ = e;
                    xs1 = ys;
                    e = e_;
                    value = value_;
                    continue;
                }
            }
            else
            {
                return false;
            }
        }
    }

    public static SopDocument build(ExportSnapshot snapshot, JsonObject options)
    {
        var ir = snapshot.Ir;
        // A null options object becomes an empty one, so every getText below returns its default.
        var opts = options ?? new JsonObject();
        // Works are grouped by SystemFlowKeySelector's string pair. FlowSheetBuilder turns each
        // group and its index into an (int, int, sheet) triple, the triples are sorted on their
        // two ints, and only the sheets are kept.
        var sheets = ListModule.Map<Tuple<int, int, SopFlowSheet>, SopFlowSheet>(SheetFromTupleSelector.SheetFromTupleSelectorInstance, ListModule.SortBy<Tuple<int, int, SopFlowSheet>, Tuple<int, int>>(GroupKeySelector.GroupKeySelectorInstance, ListModule.MapIndexed<Tuple<Tuple<string, string>, FSharpList<IrWork>>, Tuple<int, int, SopFlowSheet>>(new FlowSheetBuilder(snapshot, ir), ListModule.GroupBy<IrWork, Tuple<string, string>>(SystemFlowKeySelector.SystemFlowKeySelectorInstance, ir.Works))));
        // Steps from all sheets are concatenated in sheet order, and the counts and coverage below
        // rely on this single list.
        var steps = ListModule.Collect<SopFlowSheet, SopStep>(SheetStepsSelector.SheetStepsSelectorInstance, sheets);
        FSharpFunc<SopStep, string> label = StepLabelFormatter.StepLabelFormatterInstance;
        // Produces one interlock row for each distinct requirement string found across all steps.
        var interlockRows = ListModule.Map<string, SopCoverageRow>(new InterlockCoverageRowBuilder(steps, label), ListModule.Distinct(ListModule.Collect<SopStep, string>(StepRequirementsSelector.StepRequirementsSelectorInstance, steps)));
        var mutexRows = ListModule.Map<IrMutex, SopCoverageRow>(new MutexCoverageBuilder(steps, label), ir.Mutexes);
        var zoneRows = ListModule.Map<IrZoneMutex, SopCoverageRow>(new ZoneCoverageBuilder(steps, label), ir.ZoneMutexes);
        // Counts the steps accepted by PositiveStepFilter.
        int watched = ListModule.Filter<SopStep>(PositiveStepFilter.Instance, steps).Length;
        // Example: 7 accepted out of 10 steps gives "7 Works with a resolved watchdog" and "7 / 10
        // steps".
        var watchdogRow = new SopCoverageRow("Watchdog", string.Concat(watched.ToString(), " Works with a resolved watchdog"), string.Concat(watched.ToString(), " / ", steps.Length.ToString(), " steps"));
        // Coverage order is interlocks, then mutexes, then zone mutexes, with the single watchdog
        // row last.
        var coverage = Operators.op_Append(interlockRows, Operators.op_Append(mutexRows, Operators.op_Append(zoneRows, FSharpList<SopCoverageRow>.Cons(watchdogRow, FSharpList<SopCoverageRow>.Empty))));
        var stepNames = ListModule.Distinct(ListModule.Map<SopStep, string>(StepNameSelector.Instance, steps));
        // Every distinct string from StepListSelector must be found in the coverage rows by
        // CoverageExprExists. With no steps the test is vacuously true.
        bool allCovered = ListModule.ForAll<string>(new CoverageExprExists(coverage), ListModule.Distinct(ListModule.Collect<SopStep, string>(StepListSelector.Instance, steps)));
        string verdict;
        // PASS needs one step per work and distinct step names. Example: 5 works yield 5 steps,
        // but if two share a name there are only 4 distinct names, so the verdict is FAIL.
        if (steps.Length == ir.Works.Length && stepNames.Length == ir.Works.Length && allCovered)
        {
            verdict = "PASS";
        }
        else
        {
            verdict = "FAIL";
        }
        // The tuple holds standard, estimated and blown times in Item1 to Item3 and the basis text
        // in Item4. Note that the constructor below takes them in a different order.
        var times = cycleTimes(snapshot);
        int estimatedMs = times.Item2;
        int blownMs = times.Item3;
        int standardMs = times.Item1;
        string estimateBasis = times.Item4;
        // Each title field falls back to its literal default when the option is absent. The issue
        // date default is a fixed text, not the current date.
        var titleBlock = new LayoutTitleBlock(ReportHelpers.getText(opts, "drawing_no", "MELRONOR-SOP"), ReportHelpers.getText(opts, "revision", "0"), ReportHelpers.getText(opts, "owner", ""), ReportHelpers.getText(opts, "drawn_by", ""), ReportHelpers.getText(opts, "checked_by", ""), ReportHelpers.getText(opts, "approved_by", ""), ReportHelpers.getText(opts, "issue_date", "DETERMINISTIC"));
        // Keeps the entries of the "utilitySpec" option object that NonBlankJsonEntry accepts,
        // sorted by their first string.
        var utilitySpec = SeqModule.ToList(SeqModule.SortBy<Tuple<string, string>, string>(TupleFirstSelector.Instance, SeqModule.Choose<KeyValuePair<string, System.Text.Json.Nodes.JsonNode>, Tuple<string, string>>(NonBlankJsonEntry.Instance, ReportHelpers.getObj(opts, "utilitySpec"))));
        // Language defaults to "ko" before normalizeLang, and that value drives every localized
        // choice at render time.
        return new SopDocument(ir.ProjectName, ir.ProjectUid, ir.LanguageVersion, ir.ScanPeriodMs, snapshot.NormalizedSourceHash, snapshot.SourceCommitSha, snapshot.BuildCommit, snapshot.SealDigest, standardMs, estimatedMs, blownMs, estimateBasis, ListModule.Map<IrProductSchema, string>(ProductSchemaDescriber.Instance, ir.Products), sheets, originOrder(ir), coverage, verdict, titleBlock, utilitySpec, normalizeLang(ReportHelpers.getText(opts, "language", "ko")));
    }

    public static FSharpList<string> stepHeaders => App.Lookup.StructuralOperations.StepHeaders;

    /// <summary>
    /// Exact, case-sensitive match. Only "en", "de" and "ja" have inline ten-column lists, and any
    /// other value uses stepHeaders.
    /// </summary>
    public static FSharpList<string> stepHeadersFor(string lang)
    {
        switch (lang)
        {
            case "en":
                return new FSharpList<string>("Step", new FSharpList<string>("Work ID", new FSharpList<string>("Category", new FSharpList<string>("System", new FSharpList<string>("Std. Time(ms)", new FSharpList<string>("Watchdog(ms)", new FSharpList<string>("Start Condition (when / pred / interlock)", new FSharpList<string>("Actuator Output (%QX)", new FSharpList<string>("Completion Check (%IX · sense)", new FSharpList<string>("Abnormal Checkpoints", FSharpList<string>.Empty))))))))));
            case "de":
                return new FSharpList<string>("Schritt", new FSharpList<string>("Work ID", new FSharpList<string>("Kategorie", new FSharpList<string>("System", new FSharpList<string>("Std.-Zeit(ms)", new FSharpList<string>("Watchdog(ms)", new FSharpList<string>("Startbedingung (when / Vorg. / Verrieg.)", new FSharpList<string>("Aktorausgang (%QX)", new FSharpList<string>("Abschlussprüfung (%IX · Erf.)", new FSharpList<string>("Prüfpunkte bei Störung", FSharpList<string>.Empty))))))))));
            case "ja":
                return new FSharpList<string>("工程番号(Step)", new FSharpList<string>("作業名称(Work ID)", new FSharpList<string>("動作区分", new FSharpList<string>("システム", new FSharpList<string>("標準時間(ms)", new FSharpList<string>("監視限界(ms)", new FSharpList<string>("開始許可条件(when / 先行完了 / インターロック)", new FSharpList<string>("駆動出力(%QX · 動作状態)", new FSharpList<string>("完了確認基準(%IX · 検知時間)", new FSharpList<string>("異常発生時の確認ポイント", FSharpList<string>.Empty))))))))));
            default:
                return stepHeaders;
        }
    }

    /// <summary>
    /// Builds the summary's field/value pairs in the document's language, with Korean as the
    /// fallback.
    /// </summary>
    internal static FSharpList<Tuple<string, string>> headerPairs(SopDocument document)
    {
        string mng;
        // An empty product list shows as NOT_DECLARED. Otherwise the specs are joined, for example
        // ["A"; "B"] becomes "A; B".
        if (document.productSpecs.TailOrNull == null)
        {
            mng = "NOT_DECLARED";
        }
        else
        {
            mng = string.Join("; ", document.productSpecs);
        }
        string sourceSha;
        // An empty source hash is replaced by a placeholder so the cell is never blank.
        if (string.Equals(document.sourceSha, ""))
        {
            sourceSha = "UNAVAILABLE_NOT_INFERRED";
        }
        else
        {
            sourceSha = document.sourceSha;
        }
        switch (document.language)
        {
            case "en":
                return EnglishHeaderPairs(document, mng, sourceSha, null);
            case "de":
                return GermanHeaderPairs(document, mng, sourceSha, null);
            case "ja":
                return JapaneseHeaderPairs(document, mng, sourceSha, null);
            default:
                return KoreanHeaderPairs(document, mng, sourceSha, null);
        }
    }

    public static byte[] renderXlsx(SopDocument document)
    {
        string language = document.language;
        FSharpList<string> summaryHeaders;
        string titleBanner;
        FSharpList<string> sectionHeaders;
        FSharpList<string> coverageHeaders;
        // A ref cell that holds the per-language flow-sheet formatter. The switch below fills it,
        // and FlowSheetBuilder2 receives it for every flow sheet.
        var ss = new FSharpRef<FSharpFunc<SopFlowSheet, string>>(null);
        switch (language)
        {
            case "en":
                summaryHeaders = new FSharpList<string>("Field", new FSharpList<string>("Value", FSharpList<string>.Empty));
                titleBanner = "Standard Operation Sheet SOP · " + document.projectName;
                sectionHeaders = new FSharpList<string>("Phase", new FSharpList<string>("Safety Check Item", new FSharpList<string>("Basis", FSharpList<string>.Empty)));
                coverageHeaders = new FSharpList<string>("Kind", new FSharpList<string>("Declared Item", new FSharpList<string>("Mapped Steps", FSharpList<string>.Empty)));
                ss.contents = new EnglishFlowSheetFormatter(document);
                break;
            case "de":
                summaryHeaders = new FSharpList<string>("Feld", new FSharpList<string>("Wert", FSharpList<string>.Empty));
                titleBanner = "Arbeitsanweisung SOP · " + document.projectName;
                sectionHeaders = new FSharpList<string>("Phase", new FSharpList<string>("Sicherheitsprüfpunkt", new FSharpList<string>("Grundlage", FSharpList<string>.Empty)));
                coverageHeaders = new FSharpList<string>("Art", new FSharpList<string>("Deklariertes Element", new FSharpList<string>("Zugeordnete Schritte", FSharpList<string>.Empty)));
                ss.contents = new GermanFlowSheetFormatter(document);
                break;
            case "ja":
                summaryHeaders = new FSharpList<string>("項目", new FSharpList<string>("値", FSharpList<string>.Empty));
                titleBanner = "標準作業指導書 SOP · " + document.projectName;
                sectionHeaders = new FSharpList<string>("時点", new FSharpList<string>("安全点検項目", new FSharpList<string>("根拠", FSharpList<string>.Empty)));
                coverageHeaders = new FSharpList<string>("種別", new FSharpList<string>("宣言項目", new FSharpList<string>("マッピング工程", FSharpList<string>.Empty)));
                ss.contents = new JapaneseSummaryFormatter(document);
                break;
            default:
                summaryHeaders = new FSharpList<string>("항목", new FSharpList<string>("값", FSharpList<string>.Empty));
                titleBanner = "표준작업지도서 SOP · " + document.projectName;
                sectionHeaders = new FSharpList<string>("시점", new FSharpList<string>("점검 항목", new FSharpList<string>("근거", FSharpList<string>.Empty)));
                coverageHeaders = new FSharpList<string>("종류", new FSharpList<string>("항목", new FSharpList<string>("매핑된 단계", FSharpList<string>.Empty)));
                ss.contents = new KoreanSummaryFormatter(document);
                break;
        }
        // Summary rows come from headerPairs, one name/value row per pair.
        var s0 = OoxmlWorkbookWriter.sheet("SOP Summary", summaryHeaders, ListModule.Map<Tuple<string, string>, FSharpList<OoxmlWorkbookWriter.XlCell>>(NameValueRowMapper.Instance, headerPairs(document)));
        // Rebuilds the summary sheet with one title row holding the banner in TitleBanner style.
        // All other fields are copied from s0 except the sixth, which is passed as false.
        var s1 = new OoxmlWorkbookWriter.XlSheet(s0.Name, new FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>(new FSharpList<OoxmlWorkbookWriter.XlCell>(OoxmlWorkbookWriter.XlCell.NewStr(titleBanner, OoxmlWorkbookWriter.XlStyle.TitleBanner), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty), FSharpList<FSharpList<OoxmlWorkbookWriter.XlCell>>.Empty), s0.Headers, s0.Rows, s0.FreezeHeader, false, s0.Validations, s0.Landscape, s0.PaperSize, s0.ColumnWidthOverrides);
        // Builds one workbook sheet per flow, with its index, in the document's flow order.
        var sectionSheets = ListModule.MapIndexed<SopFlowSheet, OoxmlWorkbookWriter.XlSheet>(new FlowSheetBuilder2(language, ss), document.flows);
        // Safety rows come from the three-column entries returned by lotoRows.
        var safety0 = OoxmlWorkbookWriter.sheet("Safety & Origin", sectionHeaders, ListModule.Map<Tuple<string, string, string>, FSharpList<OoxmlWorkbookWriter.XlCell>>(TripleRowMapper.Instance, lotoRows(document)));
        // Same copy pattern as the summary: every field is kept except the sixth, which is set to
        // false.
        var safety = new OoxmlWorkbookWriter.XlSheet(safety0.Name, safety0.TitleRows, safety0.Headers, safety0.Rows, safety0.FreezeHeader, false, safety0.Validations, safety0.Landscape, safety0.PaperSize, safety0.ColumnWidthOverrides);
        var cover = OoxmlWorkbookWriter.sheet("Coverage", coverageHeaders, ListModule.Map<SopCoverageRow, FSharpList<OoxmlWorkbookWriter.XlCell>>(CoverageSheetRowMapper.Instance, document.coverage));
        // Workbook sheet order is summary, then each flow sheet, then safety, then coverage.
        return OoxmlWorkbookWriter.build(Operators.op_Append(new FSharpList<OoxmlWorkbookWriter.XlSheet>(s1, sectionSheets), new FSharpList<OoxmlWorkbookWriter.XlSheet>(safety, new FSharpList<OoxmlWorkbookWriter.XlSheet>(cover, FSharpList<OoxmlWorkbookWriter.XlSheet>.Empty))));
    }
}
