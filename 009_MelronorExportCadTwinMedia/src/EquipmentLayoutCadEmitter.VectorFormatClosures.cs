/*
 * Supplies hand-written F# function objects so that F# library calls, such as map lookups, list
 * projections and curried string builders, can run C# logic inside the equipment layout CAD
 * emitter. Each curried adapter takes one argument, passes it to its inner function, and wraps the
 * partial result in the next-smaller adapter. A multi-argument function is therefore consumed one
 * value at a time until a string comes out. The geometric closures capture a shared occupied-box
 * list or plan bounds, and they test or clamp candidate label positions against them. The
 * projection closures turn scene instances, or index/instance pairs, into ids, rounded keys, row
 * numbers and scaled heights.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Export.CadTwinMedia
{
    public static partial class EquipmentLayoutCadEmitter
    {
        internal sealed partial class PlacedInstancesLookup : FSharpFunc<string, FSharpList<SceneInstance>>
        {
            /// <summary>
            /// Stores the map by reference; F# maps are immutable, so every later lookup sees the
            /// same contents.
            /// </summary>
            internal PlacedInstancesLookup(FSharpMap<string, FSharpList<SceneInstance>> placedByWorkId)
            {
                this.placedByWorkId = placedByWorkId;
            }

            /// <summary>
            /// Returns the instances placed under the given work id, or an empty list when the id
            /// has no entry, so callers can iterate the result without an existence check.
            /// </summary>
            public override FSharpList<SceneInstance> Invoke(string wid)
            {
                // TryFind yields None, which F# represents as null, when wid is absent; a key
                // stored with an empty list also yields an empty result.
                var o = MapModule.TryFind(wid, placedByWorkId);
                return o != null ? o.Value : FSharpList<SceneInstance>.Empty;
            }
        }

        /// <summary>
        /// Projects a scene instance to its instance id; the shared static Instance lets callers
        /// reuse one object instead of allocating a new closure each time.
        /// </summary>
        internal sealed class InstanceNameSelector2 : FSharpFunc<SceneInstance, string>
        {
            internal static readonly InstanceNameSelector2 Instance = new InstanceNameSelector2();

            internal InstanceNameSelector2()
            {
            }

            public override string Invoke(SceneInstance m) => m.instanceIdValue;
        }

        /// <summary>
        /// Last link of the two-int chain: forwards the final int to the already partially applied
        /// inner function and returns its string unchanged.
        /// </summary>
        internal sealed class IntToStringWrapper : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringWrapper(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Two-int curried adapter: a call f 3 4 runs Inner.Invoke(3), wraps that result in an
        /// IntToStringWrapper, and then that wrapper's Invoke(4) produces the string.
        /// </summary>
        internal sealed class CurriedIntToString : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal CurriedIntToString(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value) => new IntToStringWrapper(Inner.Invoke(value));
        }

        /// <summary>
        /// Last link of each double chain: hands the final double to the partially applied inner
        /// function.
        /// </summary>
        internal sealed class DoubleToStringWrapper : FSharpFunc<double, string>
        {
            public FSharpFunc<double, string> Inner;

            internal DoubleToStringWrapper(FSharpFunc<double, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(double value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Two-double adapter: applying the first double returns a DoubleToStringWrapper around the
        /// inner partial result.
        /// </summary>
        internal sealed class CurriedDoubleToString : FSharpFunc<double, FSharpFunc<double, string>>
        {
            public FSharpFunc<double, FSharpFunc<double, string>> Inner;

            internal CurriedDoubleToString(FSharpFunc<double, FSharpFunc<double, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(double value) => new DoubleToStringWrapper(Inner.Invoke(value));
        }

        /// <summary>
        /// Three-double step: arguments (1.0, 2.0, 3.0) pass through this class, then
        /// CurriedDoubleToString, then DoubleToStringWrapper, and only the last Invoke produces the
        /// string.
        /// </summary>
        internal sealed class CurriedDoubleToStringThreeArg : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>
        {
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> Inner;

            internal CurriedDoubleToStringThreeArg(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(double value) => new CurriedDoubleToString(Inner.Invoke(value));
        }

        /// <summary>
        /// Entry point of the four-double chain; each Invoke peels off one double and returns the
        /// adapter one level shorter.
        /// </summary>
        internal sealed class CurriedDoubleToStringFourArg : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>
        {
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> Inner;

            internal CurriedDoubleToStringFourArg(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> Invoke(double value) => new CurriedDoubleToStringThreeArg(Inner.Invoke(value));
        }

        /// <summary>
        /// Final link of the vector chain: the optional vector, which may be None (null), is passed
        /// through untouched, so the inner function decides how an absent vector is handled.
        /// </summary>
        internal sealed class OptionVector3ToStringWrapper : FSharpFunc<FSharpOption<SceneVector3>, string>
        {
            public FSharpFunc<FSharpOption<SceneVector3>, string> Inner;

            internal OptionVector3ToStringWrapper(FSharpFunc<FSharpOption<SceneVector3>, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(FSharpOption<SceneVector3> value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Takes the last double before the optional vector and returns an
        /// OptionVector3ToStringWrapper.
        /// </summary>
        internal sealed class DoubleOptionVector3ToString : FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>
        {
            public FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>> Inner;

            internal DoubleOptionVector3ToString(FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<FSharpOption<SceneVector3>, string> Invoke(double value) => new OptionVector3ToStringWrapper(Inner.Invoke(value));
        }

        /// <summary>
        /// Second-to-last double step of the string-doubles-vector chain.
        /// </summary>
        internal sealed class CurriedDoubleOptionVector3ToString : FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>>
        {
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>> Inner;

            internal CurriedDoubleOptionVector3ToString(FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>> Invoke(double value) => new DoubleOptionVector3ToString(Inner.Invoke(value));
        }

        /// <summary>
        /// Consumes the first of three doubles and hands back the two-double-plus-vector adapter.
        /// </summary>
        internal sealed class CurriedDoubleOptionVector3ToStringThreeArg : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>>>
        {
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>>> Inner;

            internal CurriedDoubleOptionVector3ToStringThreeArg(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>> Invoke(double value) => new CurriedDoubleOptionVector3ToString(Inner.Invoke(value));
        }

        /// <summary>
        /// Entry point of a five-argument chain (a string, three doubles, then an optional vector);
        /// the applications pass in order through CurriedDoubleOptionVector3ToStringThreeArg,
        /// CurriedDoubleOptionVector3ToString, DoubleOptionVector3ToString and
        /// OptionVector3ToStringWrapper.
        /// </summary>
        internal sealed class CurriedStringOptionVector3ToString : FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>>>>
        {
            public FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>>>> Inner;

            internal CurriedStringOptionVector3ToString(FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<FSharpOption<SceneVector3>, string>>>> Invoke(string value) => new CurriedDoubleOptionVector3ToStringThreeArg(Inner.Invoke(value));
        }

        /// <summary>
        /// Projects an (a, b) pair of doubles to a; the shared Instance avoids per-use allocation.
        /// </summary>
        internal sealed class TupleFirstDoubleSelector : FSharpFunc<Tuple<double, double>, double>
        {
            internal static readonly TupleFirstDoubleSelector Instance = new TupleFirstDoubleSelector();

            internal TupleFirstDoubleSelector()
            {
            }

            public override double Invoke(Tuple<double, double> tupledArg) => tupledArg.Item1;
        }

        /// <summary>
        /// Projects an (a, b) pair of doubles to b.
        /// </summary>
        internal sealed class TupleSecondDoubleSelector : FSharpFunc<Tuple<double, double>, double>
        {
            internal static readonly TupleSecondDoubleSelector Instance = new TupleSecondDoubleSelector();

            internal TupleSecondDoubleSelector()
            {
            }

            public override double Invoke(Tuple<double, double> tupledArg) => tupledArg.Item2;
        }

        /// <summary>
        /// Last link of the two-string chain.
        /// </summary>
        internal sealed class StringToStringWrapper : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringToStringWrapper(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Two-string curried adapter: the first string partially applies Inner, and the result is
        /// wrapped in a StringToStringWrapper.
        /// </summary>
        internal sealed class CurriedStringToString : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedStringToString(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value) => new StringToStringWrapper(Inner.Invoke(value));
        }

        /// <summary>
        /// Predicate over a candidate label point: true when the box that RightSpanLabelBox builds
        /// from the point and rightSpan passes IsClearOfOccupied against the occupied list.
        /// </summary>
        internal sealed class RightSpanOverlapTest : FSharpFunc<Tuple<double, double>, bool>
        {
            /// <summary>
            /// Held by reference, so boxes appended to this list after construction are seen by
            /// later Invoke calls.
            /// </summary>
            public List<Tuple<double, double, double, double>> occupied;
            public double rightSpan;

            internal RightSpanOverlapTest(List<Tuple<double, double, double, double>> occupied, double rightSpan)
            {
                this.occupied = occupied;
                this.rightSpan = rightSpan;
            }

            public override bool Invoke(Tuple<double, double> pt)
            {
                // The four components of the returned box are passed to the clearance test in the
                // same order they come back.
                var box = RightSpanLabelBox(rightSpan, pt.Item1, pt.Item2);
                return IsClearOfOccupied(occupied, box.Item1, box.Item2, box.Item3, box.Item4);
            }
        }

        /// <summary>
        /// Maps an offset (dx, dy) to an absolute point near the anchor (ax, ay), kept within the
        /// captured x and y bounds.
        /// </summary>
        internal sealed class ClampedOffsetPoint : FSharpFunc<Tuple<double, double>, Tuple<double, double>>
        {
            public double ax;
            public double ay;
            public double minBx;
            public double maxBx;
            public double minBy;
            public double maxBy;

            internal ClampedOffsetPoint(double ax, double ay, double minBx, double maxBx, double minBy, double maxBy)
            {
                this.ax = ax;
                this.ay = ay;
                this.minBx = minBx;
                this.maxBx = maxBx;
                this.minBy = minBy;
                this.maxBy = maxBy;
            }

            public override Tuple<double, double> Invoke(Tuple<double, double> tupledArg)
            {
                double dx = tupledArg.Item1;
                double dy = tupledArg.Item2;
                // Each axis is handled independently: with ax = 10 and dx = 5 the x value is 15
                // before clamp applies minBx and maxBx, and y is treated the same way with ay,
                // minBy and maxBy.
                return new Tuple<double, double>(clamp(minBx, maxBx, ax + dx), clamp(minBy, maxBy, ay + dy));
            }
        }

        /// <summary>
        /// Same clearance rule as RightSpanOverlapTest: a candidate point is accepted only if its
        /// right-span label box passes IsClearOfOccupied.
        /// </summary>
        internal sealed class RightSpanOverlapCheck : FSharpFunc<Tuple<double, double>, bool>
        {
            public List<Tuple<double, double, double, double>> occupied;
            public double rightSpan;

            internal RightSpanOverlapCheck(List<Tuple<double, double, double, double>> occupied, double rightSpan)
            {
                this.occupied = occupied;
                this.rightSpan = rightSpan;
            }

            public override bool Invoke(Tuple<double, double> pt)
            {
                var box = RightSpanLabelBox(rightSpan, pt.Item1, pt.Item2);
                return IsClearOfOccupied(occupied, box.Item1, box.Item2, box.Item3, box.Item4);
            }
        }

        /// <summary>
        /// Predicate for a banner of width lw and height h whose corner is at the candidate point;
        /// the box is padded before the occupancy test.
        /// </summary>
        internal sealed class BannerOverlapTest : FSharpFunc<Tuple<double, double>, bool>
        {
            public List<Tuple<double, double, double, double>> occupied;
            public double h;
            public double lw;

            internal BannerOverlapTest(List<Tuple<double, double, double, double>> occupied, double h, double lw)
            {
                this.occupied = occupied;
                this.h = h;
                this.lw = lw;
            }

            public override bool Invoke(Tuple<double, double> tupledArg)
            {
                double x = tupledArg.Item1;
                double y = tupledArg.Item2;
                // The padding is 0.8 on both x sides, 0.5 on the low-y side and 0.6 past the top.
                // For example, x = 10, y = 20, lw = 30 and h = 4 test the box (9.2, 19.5, 40.8,
                // 24.6).
                return IsClearOfOccupied(occupied, x - 0.8, y - 0.5, x + lw + 0.8, y + h + 0.6);
            }
        }

        /// <summary>
        /// Keeps a banner position inside the plan area and below bannerY, using the emitter's
        /// planX, planY and planW.
        /// </summary>
        internal sealed class BannerPositionClamp : FSharpFunc<Tuple<double, double>, Tuple<double, double>>
        {
            public double bannerY;
            public double h;
            public double lw;

            internal BannerPositionClamp(double bannerY, double h, double lw)
            {
                this.bannerY = bannerY;
                this.h = h;
                this.lw = lw;
            }

            public override Tuple<double, double> Invoke(Tuple<double, double> tupledArg)
            {
                double x = tupledArg.Item1;
                double y = tupledArg.Item2;
                // X is bounded by planX + 4.0 and planX + planW - lw - 3.5, and y by planY + 2.5
                // and bannerY - h - 1.5. For example, planX = 0, planW = 200 and lw = 30 give the
                // x range 4 to 166.5, while planY = 0, bannerY = 50 and h = 4 give the y range 2.5
                // to 44.5.
                return new Tuple<double, double>(
                    clamp(planX + 4.0, planX + planW - lw - 3.5, x),
                    clamp(planY + 2.5, bannerY - h - 1.5, y));
            }
        }

        /// <summary>
        /// Builds an integer key from an instance's X and Y on a grid of 1/50 units, so positions
        /// that round to the same cell get equal keys; the int in the pair is ignored.
        /// </summary>
        internal sealed class ScaledRoundingSelector : FSharpFunc<Tuple<int, SceneInstance>, Tuple<int, int>>
        {
            internal static readonly ScaledRoundingSelector Instance = new ScaledRoundingSelector();

            internal ScaledRoundingSelector()
            {
            }

            public override Tuple<int, int> Invoke(Tuple<int, SceneInstance> tupledArg)
            {
                var inst = tupledArg.Item2;
                // Math.Round uses round-half-to-even by default. For example, X = 1.234 scales to
                // 61.7 and becomes 62, while X = 0.01 scales to 0.5 and becomes 0.
                return new Tuple<int, int>(
                    (int)Math.Round(inst.positionValue.X * 50.0),
                    (int)Math.Round(inst.positionValue.Y * 50.0));
            }
        }

        /// <summary>
        /// Two-argument closure that pairs each instance with the row number RowNumberFor resolves
        /// from the IR and the work-path map. It derives from OptimizedClosures.FSharpFunc so it
        /// can be invoked with both arguments in one call.
        /// </summary>
        internal sealed class RowNumberedInstancePairer : OptimizedClosures.FSharpFunc<int, SceneInstance, Tuple<int, SceneInstance>>
        {
            public ControlProjectIr ir;
            public FSharpMap<string, int> rowNoByWorkPath;

            internal RowNumberedInstancePairer(ControlProjectIr ir, FSharpMap<string, int> rowNoByWorkPath)
            {
                this.ir = ir;
                this.rowNoByWorkPath = rowNoByWorkPath;
            }

            /// <summary>
            /// The index is shifted by one before it is passed, so index 0 goes to RowNumberFor as
            /// 1.
            /// </summary>
            public override Tuple<int, SceneInstance> Invoke(int idx, SceneInstance inst) =>
                new Tuple<int, SceneInstance>(RowNumberFor(ir, rowNoByWorkPath, idx + 1, inst), inst);
        }

        /// <summary>
        /// Extracts the row number from an (index, instance) pair.
        /// </summary>
        internal sealed class TupleIndexSelector : FSharpFunc<Tuple<int, SceneInstance>, int>
        {
            internal static readonly TupleIndexSelector Instance = new TupleIndexSelector();

            internal TupleIndexSelector()
            {
            }

            public override int Invoke(Tuple<int, SceneInstance> tupledArg) => tupledArg.Item1;
        }

        /// <summary>
        /// Forwards an int to the inner function and returns its string as-is.
        /// </summary>
        internal sealed class IntToStringDelegate : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringDelegate(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Returns the instance's Y position plus its Y half-extent, both scaled by 1000; an
        /// instance without half-extents contributes only its position.
        /// </summary>
        internal sealed class HeightSumSelector : FSharpFunc<Tuple<int, SceneInstance>, double>
        {
            internal static readonly HeightSumSelector Instance = new HeightSumSelector();

            internal HeightSumSelector()
            {
            }

            public override double Invoke(Tuple<int, SceneInstance> tupledArg)
            {
                var inst = tupledArg.Item2;
                double baseMm = inst.positionValue.Y * 1000.0;
                var halfExtents = inst.halfExtentsOptValue;
                // For example, Y = 1.2 with a half-extent Y of 0.3 gives 1200 + 300 = 1500; with
                // no half-extents the result is 1200.
                double extraMm = halfExtents != null ? halfExtents.Value.Y * 1000.0 : 0.0;
                return baseMm + extraMm;
            }
        }

        /// <summary>
        /// Last link of the second two-string chain.
        /// </summary>
        internal sealed class StringToStringDelegate : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringToStringDelegate(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Applying the first string returns a StringToStringDelegate wrapping Inner's partial
        /// result.
        /// </summary>
        internal sealed class CurriedStringToStringDelegate : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedStringToStringDelegate(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value) => new StringToStringDelegate(Inner.Invoke(value));
        }

        internal sealed partial class BoxClearPredicate : FSharpFunc<Tuple<double, double, double, double>, bool>
        {
            /// <summary>
            /// Values captured for the predicate over four-double boxes; these fields are public
            /// and are set directly by whoever creates the predicate.
            /// </summary>
            public double TotalWidth;
            public double CenterX;
            public double CenterY;
        }
    }
}
