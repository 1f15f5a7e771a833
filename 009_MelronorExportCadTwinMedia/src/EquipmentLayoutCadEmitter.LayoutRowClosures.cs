/*
 * Builds the rows of an equipment layout schedule by pairing each IR work with the scene instances
 * placed for it, plus helper function objects for sorting, filtering, grouping and numbering those
 * rows and instances. LayoutRowBuilder turns a work and its original index into a triple of index,
 * non-logical instances and a row whose number is still 0. FirstSortedPlacement and
 * InstanceRowChooser split those triples by whether the instance list is empty. KeySelector and
 * RowExtractor sort and unwrap the placed rows, and RowIndexRenumberer replaces the 0 with a
 * 1-based number. LookupKeysProjector, PairKeySelector and GroupByKeyBuilder index instances under
 * several forms of their work id.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Export.CadTwinMedia;

public static partial class EquipmentLayoutCadEmitter
{
    internal sealed partial class LayoutRowBuilder : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow>>
    {
        /// <summary>
        /// Reads the captured ControlIr, typedChannels and byWork fields. The returned candidates
        /// list holds only non-logical instances for the work, so later steps can tell unplaced
        /// works by an empty list.
        /// </summary>
        public override Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow> Invoke(int origIndex, IrWork w)
        {
            // Sensor and actuator facts come from here and are copied unchanged into the row's
            // last two columns.
            WorkIoFacts io = SceneCoordinateProjector.workIoFacts(ControlIr, typedChannels, w);

            // A work with no entry in byWork ends up with an empty candidate list, the same as a
            // work whose instances are all logical.
            FSharpOption<FSharpList<SceneInstance>> found = MapModule.TryFind<string, FSharpList<SceneInstance>>(w.Id, byWork);
            FSharpList<SceneInstance> candidates = found != null
                ? ListModule.Filter<SceneInstance>(NonLogicalAssetFilter.Instance, found.Value)
                : FSharpList<SceneInstance>.Empty;

            // Asset id source: the first non-logical candidate when there is one, otherwise the
            // first instance of any grade, so a logical-only work can still report an asset id.
            FSharpOption<SceneInstance> madeBy;
            if (!candidates.IsEmpty)
            {
                madeBy = FSharpOption<SceneInstance>.Some(candidates.Head);
            }
            else
            {
                // Repeats the lookup without the grade filter, for the fallback described above.
                FSharpOption<FSharpList<SceneInstance>> all = MapModule.TryFind<string, FSharpList<SceneInstance>>(w.Id, byWork);
                madeBy = all != null && !all.Value.IsEmpty
                    ? FSharpOption<SceneInstance>.Some(all.Value.Head)
                    : null;
            }

            // Location text depends on candidate count: none gives the work's scene node id, one
            // gives its unit id, and more gives the first unit id plus the number of others, e.g.
            // three candidates on unit U1 give "U1 (+2)".
            string locus;
            if (candidates.IsEmpty)
            {
                locus = w.MintedIds.SceneNodeId;
            }
            else if (candidates.Tail.IsEmpty)
            {
                locus = candidates.Head.unitIdValue;
            }
            else
            {
                locus = $"{candidates.Head.unitIdValue} (+{candidates.Tail.Length})";
            }

            // The equipment column uses the qualified id after strip, not the raw id.
            string equipmentId = EquipmentLayoutCadEmitter.strip(ControlIr, w.QualifiedId);

            FSharpOption<string> assetOpt = madeBy != null ? madeBy.Value.assetIdOptValue : null;
            // With no asset id, or no instance at all, the column reads "NOT_PROVIDED".
            string assetId = assetOpt != null ? assetOpt.Value : "NOT_PROVIDED";

            // A work with no non-logical instance is labelled LOGICAL; otherwise the first
            // candidate's grade decides.
            string model;
            if (candidates.IsEmpty)
            {
                model = "LOGICAL";
            }
            else
            {
                SceneAssetGrade grade = candidates.Head.gradeValue;
                model = grade.IsLogicalAsset ? "LOGICAL" : grade.IsDisplayPreviewAsset ? "DISPLAY_PREVIEW" : "PHYSICAL";
            }

            // Positions are multiplied by 1000 and rounded to one decimal, e.g. X = 1.23456
            // becomes 1234.56 then 1234.6. Math.Round's default midpoint rule is
            // round-half-to-even. With no candidates the position stays None.
            FSharpOption<Tuple<double, double, double>> pos;
            if (candidates.IsEmpty)
            {
                pos = null;
            }
            else
            {
                SceneInstance head = candidates.Head;
                pos = FSharpOption<Tuple<double, double, double>>.Some(new Tuple<double, double, double>(
                    Math.Round(head.positionValue.X * 1000.0, 1),
                    Math.Round(head.positionValue.Y * 1000.0, 1),
                    Math.Round(head.positionValue.Z * 1000.0, 1)));
            }

            // Row number 0 is a placeholder that RowIndexRenumberer overwrites after the rows are
            // ordered.
            return new Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow>(origIndex, candidates,
                new LayoutScheduleRow(0, locus, equipmentId, assetId, model, pos, w.DurationMs, io.SensorInputValue, io.ActuatorOutputValue));
        }
    }

    /// <summary>
    /// Drops the sort key from a key/row pair once ordering is done.
    /// </summary>
    internal sealed class RowExtractor : FSharpFunc<Tuple<Tuple<double, double, string, int>, LayoutScheduleRow>, LayoutScheduleRow>
    {
        public override LayoutScheduleRow Invoke(Tuple<Tuple<double, double, string, int>, LayoutScheduleRow> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly RowExtractor Instance = new RowExtractor();
    }

    /// <summary>
    /// Returns the composite key (X, Z, instance id, original index). Under F# structural
    /// comparison this sorts lexicographically, so the original index only breaks ties between
    /// identical positions and ids.
    /// </summary>
    internal sealed class KeySelector : FSharpFunc<Tuple<Tuple<double, double, string, int>, LayoutScheduleRow>, Tuple<double, double, string, int>>
    {
        public override Tuple<double, double, string, int> Invoke(Tuple<Tuple<double, double, string, int>, LayoutScheduleRow> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly KeySelector Instance = new KeySelector();
    }

    /// <summary>
    /// Orders instances by X, then Z, then instance id. Y is not part of the key.
    /// </summary>
    internal sealed class PositionLabelProjector : FSharpFunc<SceneInstance, Tuple<double, double, string>>
    {
        public override Tuple<double, double, string> Invoke(SceneInstance i)
        {
            return new Tuple<double, double, string>(i.positionValue.X, i.positionValue.Z, i.instanceIdValue);
        }

        internal static readonly PositionLabelProjector Instance = new PositionLabelProjector();
    }

    /// <summary>
    /// Produces a sort key for a work's row from its first instance in (X, Z, id) order. Returns
    /// None only when the candidate list is empty, which is exactly when InstanceRowChooser returns
    /// Some, so the two split the triples with no overlap.
    /// </summary>
    internal sealed class FirstSortedPlacement : FSharpFunc<Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow>, FSharpOption<Tuple<Tuple<double, double, string, int>, LayoutScheduleRow>>>
    {
        public override FSharpOption<Tuple<Tuple<double, double, string, int>, LayoutScheduleRow>> Invoke(Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow> tupledArg)
        {
            int origIndex = tupledArg.Item1;
            FSharpList<SceneInstance> candidates = tupledArg.Item2;
            LayoutScheduleRow row = tupledArg.Item3;
            FSharpList<SceneInstance> sorted = ListModule.SortBy<SceneInstance, Tuple<double, double, string>>(PositionLabelProjector.Instance, candidates);
            if (sorted.IsEmpty)
            {
                return null;
            }

            SceneInstance first = sorted.Head;
            return FSharpOption<Tuple<Tuple<double, double, string, int>, LayoutScheduleRow>>.Some(
                new Tuple<Tuple<double, double, string, int>, LayoutScheduleRow>(
                    new Tuple<double, double, string, int>(first.positionValue.X, first.positionValue.Z, first.instanceIdValue, origIndex), row));
        }

        internal static readonly FirstSortedPlacement Instance = new FirstSortedPlacement();
    }

    /// <summary>
    /// Builds a row for a scene instance without a work. The work path is "(unmapped:&lt;instance
    /// id&gt;)", duration is 0, both I/O columns are "LOGICAL_UNBOUND", and the position is always
    /// present, converted and rounded as in LayoutRowBuilder.
    /// </summary>
    internal sealed class InstanceRowMapper : FSharpFunc<SceneInstance, LayoutScheduleRow>
    {
        public override LayoutScheduleRow Invoke(SceneInstance i)
        {
            string workPath = $"(unmapped:{i.instanceIdValue})";
            string assetId = Operators.DefaultArg<string>(i.assetIdOptValue, "NOT_PROVIDED");
            SceneAssetGrade grade = i.gradeValue;
            string model = grade.IsLogicalAsset ? "LOGICAL" : grade.IsDisplayPreviewAsset ? "DISPLAY_PREVIEW" : "PHYSICAL";
            return new LayoutScheduleRow(0, i.unitIdValue, workPath, assetId, model,
                FSharpOption<Tuple<double, double, double>>.Some(new Tuple<double, double, double>(
                    Math.Round(i.positionValue.X * 1000.0, 1),
                    Math.Round(i.positionValue.Y * 1000.0, 1),
                    Math.Round(i.positionValue.Z * 1000.0, 1))),
                0, "LOGICAL_UNBOUND", "LOGICAL_UNBOUND");
        }

        internal static readonly InstanceRowMapper Instance = new InstanceRowMapper();
    }

    /// <summary>
    /// Same (X, Z, instance id) ordering as PositionLabelProjector.
    /// </summary>
    internal sealed class InstanceSortKey : FSharpFunc<SceneInstance, Tuple<double, double, string>>
    {
        public override Tuple<double, double, string> Invoke(SceneInstance i)
        {
            return new Tuple<double, double, string>(i.positionValue.X, i.positionValue.Z, i.instanceIdValue);
        }

        internal static readonly InstanceSortKey Instance = new InstanceSortKey();
    }

    /// <summary>
    /// Passes only instances whose work id is the empty string and whose grade is not LogicalAsset.
    /// It is the opposite of HasIdFilter on the id test, with logical instances also removed.
    /// </summary>
    internal sealed class LedgerInstanceFilter : FSharpFunc<SceneInstance, bool>
    {
        public override bool Invoke(SceneInstance i)
        {
            if (string.Equals(i.workIdValue, ""))
            {
                return !i.gradeValue.Equals(SceneAssetGrade.LogicalAsset, LanguagePrimitives.GenericEqualityComparer);
            }

            return false;
        }

        internal static readonly LedgerInstanceFilter Instance = new LedgerInstanceFilter();
    }

    /// <summary>
    /// Keeps the row only for works with no non-logical candidates. Rows with candidates go through
    /// FirstSortedPlacement instead.
    /// </summary>
    internal sealed class InstanceRowChooser : FSharpFunc<Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow>, FSharpOption<LayoutScheduleRow>>
    {
        public override FSharpOption<LayoutScheduleRow> Invoke(Tuple<int, FSharpList<SceneInstance>, LayoutScheduleRow> tupledArg)
        {
            FSharpList<SceneInstance> candidates = tupledArg.Item2;
            LayoutScheduleRow row = tupledArg.Item3;
            if (candidates.IsEmpty)
            {
                return FSharpOption<LayoutScheduleRow>.Some(row);
            }

            return null;
        }

        internal static readonly InstanceRowChooser Instance = new InstanceRowChooser();
    }

    /// <summary>
    /// Turns a zero-based position into the row number, e.g. idx 0 gives row 1. All other columns
    /// are copied into a new row.
    /// </summary>
    internal sealed class RowIndexRenumberer : OptimizedClosures.FSharpFunc<int, LayoutScheduleRow, LayoutScheduleRow>
    {
        public override LayoutScheduleRow Invoke(int idx, LayoutScheduleRow row)
        {
            return new LayoutScheduleRow(idx + 1, row.unitId, row.workPath, row.assetId, row.kind, row.positionMm, row.durationMs, row.sensorInput, row.actuatorOutput);
        }

        internal static readonly RowIndexRenumberer Instance = new RowIndexRenumberer();
    }

    /// <summary>
    /// Keeps every instance whose grade is anything other than LogicalAsset.
    /// </summary>
    internal sealed class NonLogicalAssetFilter : FSharpFunc<SceneInstance, bool>
    {
        public override bool Invoke(SceneInstance i)
        {
            return !i.gradeValue.Equals(SceneAssetGrade.LogicalAsset, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static readonly NonLogicalAssetFilter Instance = new NonLogicalAssetFilter();
    }

    /// <summary>
    /// Pairs each row's work path with its number, e.g. for finding which rows share a label.
    /// </summary>
    internal sealed class RowLabelCountSelector : FSharpFunc<LayoutScheduleRow, Tuple<string, int>>
    {
        public override Tuple<string, int> Invoke(LayoutScheduleRow r)
        {
            return new Tuple<string, int>(r.workPath, r.rowNo);
        }

        internal static readonly RowLabelCountSelector Instance = new RowLabelCountSelector();
    }

    internal sealed partial class OverlapTest : FSharpFunc<Tuple<double, double, double, double>, bool>
    {
        /// <summary>
        /// Bounds of a rectangle captured when the test is built.
        /// </summary>
        public double MinX;
        public double MinY;
        public double MaxX;
        public double MaxY;

        internal OverlapTest(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }
    }

    /// <summary>
    /// Same (X, Z, instance id) ordering used for the layout rows.
    /// </summary>
    internal sealed class PlanLabelProjector : FSharpFunc<SceneInstance, Tuple<double, double, string>>
    {
        public override Tuple<double, double, string> Invoke(SceneInstance i)
        {
            return new Tuple<double, double, string>(i.positionValue.X, i.positionValue.Z, i.instanceIdValue);
        }

        internal static readonly PlanLabelProjector Instance = new PlanLabelProjector();
    }

    /// <summary>
    /// Fold step that collects X positions in millimetres, newest first. A value within 1 mm of the
    /// most recently kept one is skipped. Only the head is compared, so a value near an older entry
    /// is kept again. Example: 0.1000, 0.1005 and 0.1020 m give 100, then 100.5 is skipped, then
    /// 102, leaving [102; 100].
    /// </summary>
    internal sealed class DistinctXAccumulator : OptimizedClosures.FSharpFunc<FSharpList<double>, SceneInstance, FSharpList<double>>
    {
        public override FSharpList<double> Invoke(FSharpList<double> acc, SceneInstance i)
        {
            double x = i.positionValue.X * 1000.0;
            if (!acc.IsEmpty && Math.Abs(x - acc.Head) <= 1.0)
            {
                return acc;
            }

            return FSharpList<double>.Cons(x, acc);
        }

        internal static readonly DistinctXAccumulator Instance = new DistinctXAccumulator();
    }

    /// <summary>
    /// Identity used to remove the same instance listed twice under one key.
    /// </summary>
    internal sealed class GroupNameSelector : FSharpFunc<SceneInstance, string>
    {
        public override string Invoke(SceneInstance x)
        {
            return x.instanceIdValue;
        }

        internal static readonly GroupNameSelector Instance = new GroupNameSelector();
    }

    internal sealed class InstanceFromPairSelector : FSharpFunc<Tuple<string, SceneInstance>, SceneInstance>
    {
        public override SceneInstance Invoke(Tuple<string, SceneInstance> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly InstanceFromPairSelector Instance = new InstanceFromPairSelector();
    }

    /// <summary>
    /// Turns one group of (key, instance) pairs into the key and its instances, with duplicates by
    /// instance id removed and the first occurrence kept. Duplicates arise because
    /// LookupKeysProjector can emit one instance under equal keys, e.g. when the stripped qualified
    /// id equals the work id.
    /// </summary>
    internal sealed class GroupByKeyBuilder : FSharpFunc<Tuple<string, FSharpList<Tuple<string, SceneInstance>>>, Tuple<string, FSharpList<SceneInstance>>>
    {
        public override Tuple<string, FSharpList<SceneInstance>> Invoke(Tuple<string, FSharpList<Tuple<string, SceneInstance>>> tupledArg)
        {
            string key = tupledArg.Item1;
            FSharpList<Tuple<string, SceneInstance>> pairs = tupledArg.Item2;
            return new Tuple<string, FSharpList<SceneInstance>>(key,
                ListModule.DistinctBy<SceneInstance, string>(GroupNameSelector.Instance,
                    ListModule.Map<Tuple<string, SceneInstance>, SceneInstance>(InstanceFromPairSelector.Instance, pairs)));
        }

        internal static readonly GroupByKeyBuilder Instance = new GroupByKeyBuilder();
    }

    /// <summary>
    /// Grouping key for the pairs made by LookupKeysProjector.
    /// </summary>
    internal sealed class PairKeySelector : FSharpFunc<Tuple<string, SceneInstance>, string>
    {
        public override string Invoke(Tuple<string, SceneInstance> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly PairKeySelector Instance = new PairKeySelector();
    }

    /// <summary>
    /// Lists each instance three times, under its work id, its qualified work id and the stripped
    /// qualified id, so a lookup by any of these forms finds it. ControlIr is captured because
    /// strip needs it.
    /// </summary>
    internal sealed class LookupKeysProjector : FSharpFunc<SceneInstance, FSharpList<Tuple<string, SceneInstance>>>
    {
        public ControlProjectIr ControlIr;

        internal LookupKeysProjector(ControlProjectIr ir)
        {
            ControlIr = ir;
        }

        public override FSharpList<Tuple<string, SceneInstance>> Invoke(SceneInstance i)
        {
            return ListModule.OfArray(new[]
            {
                new Tuple<string, SceneInstance>(i.workIdValue, i),
                new Tuple<string, SceneInstance>(i.workQualifiedIdValue, i),
                new Tuple<string, SceneInstance>(EquipmentLayoutCadEmitter.strip(ControlIr, i.workQualifiedIdValue), i)
            });
        }
    }

    internal sealed class HasIdFilter : FSharpFunc<SceneInstance, bool>
    {
        public override bool Invoke(SceneInstance i)
        {
            // Keeps only instances whose work id is non-empty, the ones that can be indexed by
            // work.
            return !string.Equals(i.workIdValue, "");
        }

        internal static readonly HasIdFilter Instance = new HasIdFilter();
    }

    /// <summary>
    /// Instance id used as a key.
    /// </summary>
    internal sealed class InstanceNameSelector : FSharpFunc<SceneInstance, string>
    {
        public override string Invoke(SceneInstance m)
        {
            return m.instanceIdValue;
        }

        internal static readonly InstanceNameSelector Instance = new InstanceNameSelector();
    }

    internal sealed partial class PlanXOffsetMeasure : FSharpFunc<SceneInstance, double>
    {
        /// <summary>
        /// Scale and plan origin are captured when the object is built. fenceMinX is a mutable
        /// reference cell, so every object holding the same cell sees later writes to it.
        /// </summary>
        public double Scale;
        public double planOx;
        public FSharpRef<double> fenceMinX;

        internal PlanXOffsetMeasure(double scale, double planOx, FSharpRef<double> fenceMinX)
        {
            Scale = scale;
            this.planOx = planOx;
            this.fenceMinX = fenceMinX;
        }
    }

    internal sealed partial class FenceMinXClamp : FSharpFunc<SceneInstance, double>
    {
        /// <summary>
        /// Holds the same kinds of values as PlanXOffsetMeasure. The fenceMinX cell may be shared
        /// with other objects built from it.
        /// </summary>
        public double Scale;
        public double planOx;
        public FSharpRef<double> fenceMinX;

        internal FenceMinXClamp(double scale, double planOx, FSharpRef<double> fenceMinX)
        {
            Scale = scale;
            this.planOx = planOx;
            this.fenceMinX = fenceMinX;
        }
    }

    internal sealed partial class PlanYOffsetMeasure : FSharpFunc<SceneInstance, double>
    {
        /// <summary>
        /// Counterpart of PlanXOffsetMeasure for the Y axis, holding planOy and a shared fenceMaxZ
        /// reference cell.
        /// </summary>
        public double Scale;
        public double planOy;
        public FSharpRef<double> fenceMaxZ;

        internal PlanYOffsetMeasure(double scale, double planOy, FSharpRef<double> fenceMaxZ)
        {
            Scale = scale;
            this.planOy = planOy;
            this.fenceMaxZ = fenceMaxZ;
        }
    }

    internal sealed partial class FenceMaxZClamp : FSharpFunc<SceneInstance, double>
    {
        /// <summary>
        /// Holds the same kinds of values as PlanYOffsetMeasure. The fenceMaxZ cell may be shared,
        /// so writes through it are seen by every holder.
        /// </summary>
        public double Scale;
        public double planOy;
        public FSharpRef<double> fenceMaxZ;

        internal FenceMaxZClamp(double scale, double planOy, FSharpRef<double> fenceMaxZ)
        {
            Scale = scale;
            this.planOy = planOy;
            this.fenceMaxZ = fenceMaxZ;
        }
    }

    /// <summary>
    /// Instance id used as a key.
    /// </summary>
    internal sealed class InstanceNameKeySelector : FSharpFunc<SceneInstance, string>
    {
        public override string Invoke(SceneInstance m)
        {
            return m.instanceIdValue;
        }

        internal static readonly InstanceNameKeySelector Instance = new InstanceNameKeySelector();
    }

    internal sealed partial class PlacedInstancesLookup : FSharpFunc<string, FSharpList<SceneInstance>>
    {
        /// <summary>
        /// Scene instances grouped by work id, looked up by the string this function receives.
        /// </summary>
        public FSharpMap<string, FSharpList<SceneInstance>> placedByWorkId;
    }
}
