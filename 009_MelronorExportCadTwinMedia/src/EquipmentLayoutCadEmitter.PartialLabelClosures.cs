/*
 * Wraps curried label functions and a few small callbacks as FSharpFunc objects that the equipment
 * layout emitter can pass around. Each PartialLabel class holds a function expecting several int
 * arguments. Its Invoke applies one int to that function and wraps the partly applied result in
 * the next class down, until a LabelForwarder receives the last int and returns the string.
 * Alongside these chains sit a selector that keys a schedule row by its work path, a filter for
 * scene instances, and a transform that scales and then offsets a coordinate pair.
 */
namespace Melronor.Export.CadTwinMedia;

using System;
using Microsoft.FSharp.Core;

public static partial class EquipmentLayoutCadEmitter
{
    /// <summary>
    /// First of two identical two-int label wrappers; it applies the first int and leaves the
    /// second to LabelForwarderTwo.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelOne : FSharpFunc<int, FSharpFunc<int, string>>
    {
        /// <summary>
        /// Curried label function captured at construction; each Invoke reads it and never changes
        /// it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelOne(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Calls Inner with the first int before the second one exists, so any work Inner does on a
        /// partial argument happens here rather than when the string is finally produced.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            var b = this.Inner.Invoke(arg10);
            // Wrapping the partly applied function keeps the returned object a LabelForwarderTwo,
            // so the last step of this chain always runs through the same forwarder.
            return new LabelForwarderTwo(b);
        }
    }

    /// <summary>
    /// Last step shared by PartialLabelOne and PartialLabelTwo: it holds a function already given
    /// every int but one.
    /// </summary>
    [System.Serializable]
    internal sealed class LabelForwarderTwo : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Target;

        [System.Diagnostics.DebuggerNonUserCode]
        internal LabelForwarderTwo(FSharpFunc<int, string> target)
        {
            this.Target = target;
        }

        /// <summary>
        /// Applies the final int and returns Target's string unchanged; this class adds no
        /// formatting of its own.
        /// </summary>
        public override string Invoke(int arg20)
        {
            return this.Target.Invoke(arg20);
        }
    }

    /// <summary>
    /// Same behaviour as PartialLabelOne: it applies one int and hands the remainder to
    /// LabelForwarderTwo, so the two classes can be swapped without changing results.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelTwo : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelTwo(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// For example, Invoke(3) then Invoke(7) on the result yields whatever Inner gives for 3
        /// followed by 7.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            var b = this.Inner.Invoke(arg10);
            return new LabelForwarderTwo(b);
        }
    }

    /// <summary>
    /// Stateless key function that maps a schedule row to its workPath, for use wherever rows must
    /// be grouped, sorted or looked up by path.
    /// </summary>
    [System.Serializable]
    internal sealed class RowKeySelector : FSharpFunc<LayoutScheduleRow, string>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal RowKeySelector()
        {
        }

        /// <summary>
        /// Returns the field as stored, with no trimming or case change, so two paths that differ
        /// only in case produce different keys.
        /// </summary>
        public override string Invoke(LayoutScheduleRow r)
        {
            return r.workPath;
        }

        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly RowKeySelector Instance = new RowKeySelector();
    }

    /// <summary>
    /// Predicate that keeps only scene instances carrying an empty work id and the LogicalAsset
    /// grade.
    /// </summary>
    [System.Serializable]
    internal sealed class LogicalAssetFilter : FSharpFunc<SceneInstance, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal LogicalAssetFilter()
        {
        }

        public override bool Invoke(SceneInstance i)
        {
            // Static string.Equals is ordinal and returns false for null, so an instance whose
            // work id is null is rejected here just like one with a non-empty id.
            var x51 = string.Equals(i.workIdValue, "");
            if (x51)
            {
                var x52 = i.gradeValue;
                var x53 = SceneAssetGrade.LogicalAsset;
                // Grade is compared through F# generic equality rather than by reference, so a
                // grade value equal to LogicalAsset passes even if it is a different object.
                return x52.Equals(x53, LanguagePrimitives.GenericEqualityComparer);
            }
            else
            {
                // A non-empty work id rejects the instance whatever its grade, so the grade is
                // never read in this branch.
                return false;
            }
        }

        internal static readonly LogicalAssetFilter Instance = new LogicalAssetFilter();
    }

    /// <summary>
    /// Maps a point from local units into target coordinates: it multiplies both axes by one scale
    /// and then adds the origin.
    /// </summary>
    [System.Serializable]
    internal sealed class PointTransform : FSharpFunc<Tuple<double, double>, Tuple<double, double>>
    {
        /// <summary>
        /// Uniform factor for both axes; a negative value mirrors the point and zero collapses
        /// every point onto the origin.
        /// </summary>
        public double Scale;
        /// <summary>
        /// Vertical offset, added after scaling.
        /// </summary>
        public double OriginY;
        public double OriginX;

        /// <summary>
        /// Parameters run scale, originY, originX, with Y before X, so positional calls must keep
        /// that order or the offsets swap axes.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal PointTransform(double scale, double originY, double originX)
        {
            this.Scale = scale;
            this.OriginY = originY;
            this.OriginX = originX;
        }

        public override Tuple<double, double> Invoke(Tuple<double, double> tupledArg)
        {
            var x = tupledArg.Item1;
            var y = tupledArg.Item2;
            // Scaling happens before the offset, so the origin itself is never scaled. For
            // example, scale 2 with origin (10, 5) maps (3, 4) to (10 + 6, 5 + 8) = (16, 13).
            var x55 = (this.OriginX) + (x * Scale);
            var y56 = (this.OriginY) + (y * Scale);
            // Returns a new tuple, so the caller's input pair is left as it was.
            return new Tuple<double, double>(x55, y56);
        }
    }

    /// <summary>
    /// Final step of the five-int chain that starts at PartialLabelSix; it receives the fifth int.
    /// </summary>
    [System.Serializable]
    internal sealed class LabelForwarderThree : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Target;

        [System.Diagnostics.DebuggerNonUserCode]
        internal LabelForwarderThree(FSharpFunc<int, string> target)
        {
            this.Target = target;
        }

        /// <summary>
        /// The fifth argument goes straight to Target, and its string is returned without change.
        /// </summary>
        public override string Invoke(int arg50)
        {
            return this.Target.Invoke(arg50);
        }
    }

    /// <summary>
    /// Fourth stage of the PartialLabelSix chain: it applies the fourth int and wraps the rest in
    /// LabelForwarderThree.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelThree : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelThree(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg40)
        {
            var b = this.Inner.Invoke(arg40);
            return new LabelForwarderThree(b);
        }
    }

    /// <summary>
    /// Third stage of the PartialLabelSix chain: it turns a three-int function into
    /// PartialLabelThree after applying one int.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelFour : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelFour(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg30)
        {
            var b = this.Inner.Invoke(arg30);
            return new PartialLabelThree(b);
        }
    }

    /// <summary>
    /// Second stage of the PartialLabelSix chain: it applies the second int and passes the
    /// remaining three-int function to PartialLabelFour.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelFive : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelFive(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg20)
        {
            var b = this.Inner.Invoke(arg20);
            return new PartialLabelFour(b);
        }
    }

    /// <summary>
    /// Entry point of a five-int label chain. Applying a, b, c, d, e in turn runs Six, Five, Four,
    /// Three, then LabelForwarderThree, with one stage per argument.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelSix : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelSix(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Each stage calls Inner at once, so the Inner of a later stage is always the result of an
        /// earlier application, never the original function.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg10)
        {
            var b = this.Inner.Invoke(arg10);
            return new PartialLabelFive(b);
        }
    }

    /// <summary>
    /// Final step of the five-int chain that starts at PartialLabelTen.
    /// </summary>
    [System.Serializable]
    internal sealed class LabelForwarderFour : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Target;

        [System.Diagnostics.DebuggerNonUserCode]
        internal LabelForwarderFour(FSharpFunc<int, string> target)
        {
            this.Target = target;
        }

        /// <summary>
        /// Applies the fifth int and returns Target's string as is.
        /// </summary>
        public override string Invoke(int arg50)
        {
            return this.Target.Invoke(arg50);
        }
    }

    /// <summary>
    /// Fourth stage of the PartialLabelTen chain; it hands off to LabelForwarderFour.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelSeven : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelSeven(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg40)
        {
            var b = this.Inner.Invoke(arg40);
            return new LabelForwarderFour(b);
        }
    }

    /// <summary>
    /// Third stage of the PartialLabelTen chain; it hands off to PartialLabelSeven.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelEight : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelEight(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg30)
        {
            var b = this.Inner.Invoke(arg30);
            return new PartialLabelSeven(b);
        }
    }

    /// <summary>
    /// Second stage of the PartialLabelTen chain; it hands off to PartialLabelEight.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelNine : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelNine(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg20)
        {
            var b = this.Inner.Invoke(arg20);
            return new PartialLabelEight(b);
        }
    }

    /// <summary>
    /// Entry point of a second five-int chain: Ten, Nine, Eight, Seven, then LabelForwarderFour.
    /// Its shape matches the PartialLabelSix chain, but the two use separate classes, so a change
    /// to one chain leaves the other as it was.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelTen : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelTen(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg10)
        {
            var b = this.Inner.Invoke(arg10);
            return new PartialLabelNine(b);
        }
    }

    /// <summary>
    /// Final step of the five-int chain that starts at PartialLabelFourteen.
    /// </summary>
    [System.Serializable]
    internal sealed class LabelForwarderFive : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Target;

        [System.Diagnostics.DebuggerNonUserCode]
        internal LabelForwarderFive(FSharpFunc<int, string> target)
        {
            this.Target = target;
        }

        /// <summary>
        /// Applies the fifth int and returns the resulting string.
        /// </summary>
        public override string Invoke(int arg50)
        {
            return this.Target.Invoke(arg50);
        }
    }

    /// <summary>
    /// Fourth stage of the PartialLabelFourteen chain; it hands off to LabelForwarderFive.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelEleven : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelEleven(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg40)
        {
            var b = this.Inner.Invoke(arg40);
            return new LabelForwarderFive(b);
        }
    }

    /// <summary>
    /// Third stage of the PartialLabelFourteen chain; it hands off to PartialLabelEleven.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelTwelve : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelTwelve(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg30)
        {
            var b = this.Inner.Invoke(arg30);
            return new PartialLabelEleven(b);
        }
    }

    /// <summary>
    /// Second stage of the PartialLabelFourteen chain; it hands off to PartialLabelTwelve.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelThirteen : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelThirteen(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg20)
        {
            var b = this.Inner.Invoke(arg20);
            return new PartialLabelTwelve(b);
        }
    }

    /// <summary>
    /// Entry point of a third five-int chain: Fourteen, Thirteen, Twelve, Eleven, then
    /// LabelForwarderFive.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelFourteen : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelFourteen(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Since each Invoke builds a new wrapper, one partly applied stage can be reused with
        /// different later arguments, and earlier applications are not affected.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg10)
        {
            var b = this.Inner.Invoke(arg10);
            return new PartialLabelThirteen(b);
        }
    }

    /// <summary>
    /// Final step of the four-int chain that starts at PartialLabelSeventeen.
    /// </summary>
    [System.Serializable]
    internal sealed class LabelForwarderSix : FSharpFunc<int, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Target;

        [System.Diagnostics.DebuggerNonUserCode]
        internal LabelForwarderSix(FSharpFunc<int, string> target)
        {
            this.Target = target;
        }

        /// <summary>
        /// Applies the fourth and last int and returns Target's string.
        /// </summary>
        public override string Invoke(int arg50)
        {
            return this.Target.Invoke(arg50);
        }
    }

    /// <summary>
    /// Third stage of the PartialLabelSeventeen chain; it hands off to LabelForwarderSix.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelFifteen : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelFifteen(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg40)
        {
            var b = this.Inner.Invoke(arg40);
            return new LabelForwarderSix(b);
        }
    }

    /// <summary>
    /// Second stage of the PartialLabelSeventeen chain; it hands off to PartialLabelFifteen.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelSixteen : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelSixteen(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg30)
        {
            var b = this.Inner.Invoke(arg30);
            return new PartialLabelFifteen(b);
        }
    }

    /// <summary>
    /// Entry point of the only four-int chain here: Seventeen, Sixteen, Fifteen, then
    /// LabelForwarderSix. It takes one argument fewer than the three five-int chains.
    /// </summary>
    [System.Serializable]
    internal sealed class PartialLabelSeventeen : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PartialLabelSeventeen(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// For example, applying 1, 2, 3 and 4 in turn yields Inner's string for those four ints,
        /// built up one stage at a time.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg20)
        {
            var b = this.Inner.Invoke(arg20);
            return new PartialLabelSixteen(b);
        }
    }
}
