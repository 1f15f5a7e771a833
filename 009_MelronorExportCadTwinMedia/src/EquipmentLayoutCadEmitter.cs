/*
 * Helpers for a CAD sheet of equipment layout and scene schedule. They normalise language and
 * paper options, read metre-space points from JSON translator options, and turn project works plus
 * scene-ledger instances into numbered schedule rows. They also trim text to a millimetre width
 * and place labels on the plan panel without overlapping earlier ones. Layout values such as panel
 * and schedule positions are read through from CadDrawingUtil on every access. PlaceLabel keeps
 * its state in caller-owned lists, so labels placed earlier constrain those placed later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using App.Lookup;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia
{
    /// 2-D equipment layout and scene schedule CAD sheet emitter.
    public static partial class EquipmentLayoutCadEmitter
    {
        /// Culture-invariant formatter
        internal static CultureInfo InvariantCulture => CadDrawingUtil.Culture;

        /// Normalizes a language code to "en", "de", "ja", or "ko".
        internal static string normalizeLang(string raw)
        {
            // A null input becomes "", and the value is compared trimmed and lower-cased, so " DE
            // " yields "de".
            string lang = raw == null ? "" : raw.Trim().ToLowerInvariant();
            switch (lang)
            {
                case "en":
                case "de":
                case "ja":
                    return lang;
                // Every other code, including "" and "fr", falls back to "ko".
                default:
                    return "ko";
            }
        }

        /// Normalizes paper size to either "A1" or "A3".
        internal static string normalizePaper(string raw)
        {
            // Matching is trimmed and case-insensitive, so " a3 " gives "A3", while null, "" or
            // "A4" all give "A1".
            string p = raw == null ? "" : raw.Trim().ToUpperInvariant();
            if (string.Equals(p, "A3"))
            {
                return "A3";
            }
            return "A1";
        }

        /// Localized "TBD" placeholder text for missing utility data.
        internal static string tbdFor(string lang)
        {
            // Expects a code already passed through normalizeLang; the default branch serves "ko"
            // and any unrecognised code.
            switch (lang)
            {
                case "en":
                    return "See site equipment spec (TBD)";
                case "de":
                    return "Siehe Anlagenspezifikation vor Ort (TBD)";
                case "ja":
                    return "現場設備仕様書参照 (TBD)";
                default:
                    return "현장 설비 사양서 참조 (TBD)";
            }
        }

        /// Standard utility vocabulary mapping short codes to long names.
        internal static FSharpList<Tuple<string, string>> standardUtilityCodes => CadDrawingUtil.SignalLegend;

        /// Extra DXF layers of the sheet.
        public static FSharpList<DxfLayer> extraLayers => CadDrawingUtil.DxfLayers;

        /// Formats values to compact millimetre string.
        internal static string fmtMm(double value)
        {
            // Prints at most one decimal without a trailing zero, so 12.34 gives "12.3" and 2.0
            // gives "2".
            return value.ToString("0.#", InvariantCulture);
        }

        /// Remove the project prefix, keep the local path unqualified.
        internal static string strip(ControlProjectIr ir, string qualified)
        {
            // The comparison is ordinal and needs the trailing dot: with project name "P", "P.a.b"
            // becomes "a.b", while "Pa.b" is returned unchanged.
            string prefix = ir.ProjectName + ".";
            if (qualified.StartsWith(prefix, StringComparison.Ordinal))
            {
                return qualified.Substring(prefix.Length);
            }
            return qualified;
        }

        /// Read an optional model-space point from translator options.
        internal static FSharpOption<SceneVector3> readVectorOpt(JsonObject options, string key)
        {
            // In System.Text.Json both a missing key and an explicit JSON null give a null node,
            // so both mean None.
            JsonNode node = options[key];
            if (node == null)
            {
                return FSharpOption<SceneVector3>.None;
            }
            // Exactly three elements are required, and each is read as a double and passed through
            // ReportHelpers.finite with the key. A non-numeric element makes GetValue throw.
            if (node is JsonArray arr && arr.Count == 3)
            {
                return FSharpOption<SceneVector3>.Some(
                    new SceneVector3(
                        ReportHelpers.finite(key, arr[0].GetValue<double>()),
                        ReportHelpers.finite(key, arr[1].GetValue<double>()),
                        ReportHelpers.finite(key, arr[2].GetValue<double>())));
            }
            // Objects, scalars and arrays of any other length are rejected, and the key is named
            // in the message.
            throw new ArgumentException(key + " must be [x, y, z] in metres", key);
        }

        /// Read an ordered point route from translator options.
        internal static FSharpList<SceneVector3> readVectors(JsonObject options, string key)
        {
            // A missing or null entry means an empty route, not an error.
            JsonNode node = options[key];
            if (node == null)
            {
                // Elements keep their input order, and Vector3ArrayReader receives each element's
                // index along with the node.
                return FSharpList<SceneVector3>.Empty;
            }
            if (node is JsonArray arr)
            {
                return SeqModule.ToList(
                    SeqModule.MapIndexed<JsonNode, SceneVector3>(new Vector3ArrayReader(key), arr));
            }
            throw new ArgumentException(key + " must be an array of [x, y, z]", key);
        }

        /// Builds the equipment schedule table rows.
        public static FSharpList<LayoutScheduleRow> scheduleRows(ControlProjectIr ir, FSharpList<IoChannelBindingV2> typedChannels, SceneLedger ledger)
        {
            // Instances with an empty work id are filtered out before grouping, so they never
            // join a work's group.
            FSharpMap<string, FSharpList<SceneInstance>> typedByWork =
                MapModule.OfList(
                    ListModule.Map(GroupByKeyBuilder.Instance, ListModule.GroupBy<Tuple<string, SceneInstance>, string>(
                        PairKeySelector.Instance,
                        ListModule.Collect(new LookupKeysProjector(ir), ListModule.Filter<SceneInstance>(HasIdFilter.Instance, ledger.InstancesValue)))));
            // Each work yields one tuple of its index, the instances grouped under it from
            // typedByWork, and its built row. The three passes below all draw on this list.
            FSharpList<Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow>> workRows =
                ListModule.MapIndexed<IrWork, Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow>>(
                    new LayoutRowBuilder(ir, typedChannels, typedByWork),
                    ir.Works);
            // Only works for which FirstSortedPlacement returns a key are kept. They are ordered
            // by that key, and the key is then dropped. List.sortBy is stable, so equal keys keep
            // work order.
            FSharpList<LayoutScheduleRow> placedWorkRows =
                ListModule.Map<Tuple<Tuple<double, double, string, int>, LayoutScheduleRow>, LayoutScheduleRow>(
                    RowExtractor.Instance,
                    ListModule.SortBy<Tuple<Tuple<double, double, string, int>, LayoutScheduleRow>, Tuple<double, double, string, int>>(
                        KeySelector.Instance,
                        ListModule.Choose<Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow>, Tuple<Tuple<double, double, string, int>, LayoutScheduleRow>>(
                            FirstSortedPlacement.Instance,
                            workRows)));
            // Ledger instances kept by LedgerInstanceFilter get their own rows, ordered by a
            // separate sort key.
            FSharpList<LayoutScheduleRow> instanceRows =
                ListModule.Map<SceneInstance, LayoutScheduleRow>(
                    InstanceRowMapper.Instance,
                    ListModule.SortBy<SceneInstance, Tuple<double, double, string>>(
                        InstanceSortKey.Instance,
                        ListModule.Filter<SceneInstance>(LedgerInstanceFilter.Instance, ledger.InstancesValue)));
            // A second pass over the same work tuples picks the error rows through
            // InstanceRowChooser.
            FSharpList<LayoutScheduleRow> errorRows =
                ListModule.Choose<Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow>, LayoutScheduleRow>(
                    InstanceRowChooser.Instance,
                    workRows);
            // Row order is placed works, then instance rows, then error rows. Renumbering runs
            // last so the numbers follow that final order.
            return ListModule.MapIndexed<LayoutScheduleRow, LayoutScheduleRow>(
                RowIndexRenumberer.Instance,
                ListModule.Append(placedWorkRows, ListModule.Append(instanceRows, errorRows)));
        }

        /// Plan view bounds.
        internal static Tuple<double, double, double, double> PlanBounds => CadDrawingUtil.TitleBlockRect;
        /// <summary>
        /// These panel values are read from CadDrawingUtil on every access. PlaceLabel uses planX,
        /// planW and planY to keep labels inside the plan panel.
        /// </summary>
        public static double planY => CadDrawingUtil.EquipmentPanelY;
        internal static double planX => CadDrawingUtil.EquipmentPanelX;
        public static double planW => CadDrawingUtil.EquipmentPanelWidth;
        public static double planH => CadDrawingUtil.EquipmentPanelHeight;

        /// Elevation view bounds.
        internal static Tuple<double, double, double, double> ElevationBounds => CadDrawingUtil.ScheduleRect;
        /// <summary>
        /// Schedule-area values, also passed straight through from CadDrawingUtil.
        /// </summary>
        public static double elevY => CadDrawingUtil.ScheduleY;
        internal static double elevX => CadDrawingUtil.ScheduleX;
        public static double elevW => CadDrawingUtil.ScheduleWidth;
        public static double elevH => CadDrawingUtil.ScheduleHeight;

        /// Column extent.
        internal static Tuple<double, double> ColumnExtent => CadDrawingUtil.NotePosition;
        /// <summary>
        /// Read through from CadDrawingUtil's balloon values as they stand.
        /// </summary>
        internal static double colX => CadDrawingUtil.BalloonX;
        public static double colW => CadDrawingUtil.BalloonY;

        /// Fits the text input string maximum length under the defined width constraints limit.
        internal static string fitMm(double maxWidthMm, double heightMm, string text)
        {
            // Null or empty text, a non-positive width, and text that already fits are all
            // returned unchanged.
            if (string.IsNullOrEmpty(text) || maxWidthMm <= 0.0 || Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(heightMm, text) <= maxWidthMm)
            {
                return text;
            }
            string current = text;
            // Characters are dropped from the end one at a time until the text plus ".." fits, so
            // "ABCDEF" may become "ABC..". If even ".." alone is too wide, the loop ends at an
            // empty string and ".." is returned.
            while (current.Length > 0 && Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(heightMm, current + "..") > maxWidthMm)
            {
                current = current.Substring(0, current.Length - 1);
            }
            return current + "..";
        }

        /// Row number of the work an instance belongs to, or the fallback number.
        internal static int RowNumberFor(ControlProjectIr ir, FSharpMap<string, int> rowNoByWorkPath, int fallbackNo, SceneInstance inst)
        {
            // Instances with an empty work id get a "(unmapped:<instance id>)" key. Other
            // instances use their qualified work id with the project prefix stripped.
            string workPath =
                !string.Equals(inst.workIdValue, "")
                    ? strip(ir, inst.workQualifiedIdValue)
                    : "(unmapped:" + inst.instanceIdValue + ")";
            FSharpOption<int> rowNo = MapModule.TryFind(workPath, rowNoByWorkPath);
            // An F# None option is null at runtime, so this null check detects a missing key.
            if (rowNo == null)
            {
                return fallbackNo;
            }
            return rowNo.Value;
        }

        /// Checks a box against all occupied boxes.
        internal static bool IsClearOfOccupied(List<Tuple<double, double, double, double>> occupied, double b0, double b1, double b2, double b3)
        {
            // Holds only if OverlapTest passes against every recorded box, so an empty list always
            // counts as clear.
            return SeqModule.ForAll<Tuple<double, double, double, double>>(new OverlapTest(b0, b1, b2, b3), occupied);
        }

        /// Appends a text label, choosing a position around the item that is clear of occupied bounds.
        internal static void PlaceLabel(
            List<SheetPrimitive> prims,
            List<Tuple<double, double, double, double>> occupied,
            double bannerY,
            string lay,
            double mx,
            double my,
            double halfW,
            double halfH,
            double h,
            string label)
        {
            // These pads enlarge the reserved box around the placed text, so later labels keep a
            // small gap from it.
            const double hPad = 0.8;
            const double vPad = 0.5;

            double tw = Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(h, label);

            // Candidates are tried in order: right of the item, left of it, above it, then below
            // it. The left and right options drop the baseline by 0.4 of the text height to
            // roughly centre the text on the item.
            Tuple<double, double> c1 = Tuple.Create(mx + halfW + 1.8, my - h * 0.4);
            Tuple<double, double> c2 = Tuple.Create(mx - halfW - tw - 1.8, my - h * 0.4);
            // The above and below candidates are centred on the item and passed to clamp with a 4
            // mm inset from the plan panel edges.
            Tuple<double, double> c3 = Tuple.Create(clamp(planX + 4.0, planX + planW - tw - 4.0, mx - tw * 0.5), my + halfH + 1.6);
            Tuple<double, double> c4 = Tuple.Create(clamp(planX + 4.0, planX + planW - tw - 4.0, mx - tw * 0.5), my - halfH - h - 1.6);
            FSharpList<Tuple<double, double>> candidates = ListModule.OfArray(new[] { c1, c2, c3, c4 });

            // Each candidate is first adjusted by BannerPositionClamp against bannerY. The first
            // adjusted candidate that passes BannerOverlapTest against the occupied boxes wins.
            FSharpOption<Tuple<double, double>> found =
                ListModule.TryFind<Tuple<double, double>>(
                    new BannerOverlapTest(occupied, h, tw),
                    ListModule.Map<Tuple<double, double>, Tuple<double, double>>(new BannerPositionClamp(bannerY, h, tw), candidates));

            // If no candidate is clear, the label goes to the item's left, clamped to the panel
            // and below the banner, even if it overlaps.
            double fallbackX = clamp(planX + 4.0, planX + planW - tw - 3.5, mx - tw - halfW - 1.8);
            double fallbackY = clamp(planY + 2.5, bannerY - h - 1.5, my - h * 0.4);
            Tuple<double, double> best = found != null ? found.Value : Tuple.Create(fallbackX, fallbackY);

            double bx = best.Item1;
            double by = best.Item2;

            // The final box is recorded so later calls avoid it. For tw 20, h 2.5 and a position
            // of (100, 50), the box is (99.2, 49.5, 120.8, 53.1).
            occupied.Add(Tuple.Create(bx - hPad, by - vPad, bx + tw + hPad, by + h + 0.6));
            // The text is emitted on the given layer at the chosen position. Both lists are
            // mutated in place and belong to the caller.
            prims.Add(SheetPrimitive.NewSText(lay, bx, by, h, label));
        }
    }
}
