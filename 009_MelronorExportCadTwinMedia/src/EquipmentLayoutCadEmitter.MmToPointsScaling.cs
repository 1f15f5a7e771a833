/*
 * Supplies small F# function objects for the equipment layout CAD emitter. They convert
 * millimetres to points, map layout coordinates through a fixed origin, a ratio and an offset,
 * scale widths, and turn schedule rows and code/spec pairs into cell lists and JSON nodes. Each
 * class overrides Invoke so it can be passed wherever an F# function value is expected. Classes
 * without parameters expose a shared static instance. PointMapper reads its axis mappers through
 * references on every call, so changing those references later changes its results.
 */
using System;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

public static partial class EquipmentLayoutCadEmitter
{
    /// <summary>
    /// Takes the first of five curried int arguments and wraps the remaining four-argument function
    /// in PartialLabelSeventeen, so the remaining arguments pass through that wrapper rather than
    /// straight to the wrapped function.
    /// </summary>
    internal sealed class CurriedColumnFactory : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
    {
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> wrappedFunction;

        internal CurriedColumnFactory(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> wrappedFunction) {
            this.wrappedFunction = wrappedFunction;
        }

        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int argument) {
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> next = wrappedFunction.Invoke(argument);
            return new PartialLabelSeventeen(next);
        }
    }

    internal sealed class MmToPointsConverter : FSharpFunc<double, double>
    {
        internal MmToPointsConverter() {
        }

        public override double Invoke(double mmValue) {
            // A point is 1/72 inch and an inch is 25.4 mm, so 25.4 mm gives 72 points and 10 mm
            // gives about 28.35 points.
            return mmValue * 72d / 25.4;
        }

        internal static readonly MmToPointsConverter MmToPointsConverterInstance = new MmToPointsConverter();
    }

    internal sealed class MmToPointsScaler : FSharpFunc<double, double>
    {
        internal MmToPointsScaler() {
        }

        public override double Invoke(double mmValue) {
            // Uses the same 72/25.4 factor as MmToPointsConverter, so both return equal values for
            // equal input.
            return mmValue * 72d / 25.4;
        }

        internal static readonly MmToPointsScaler MmToPointsScalerInstance = new MmToPointsScaler();
    }

    internal sealed class MmToPointsMeasure : FSharpFunc<double, double>
    {
        internal MmToPointsMeasure() {
        }

        public override double Invoke(double mmValue) {
            // Uses the same factor as the other two millimetre-to-point classes.
            return mmValue * 72d / 25.4;
        }

        internal static readonly MmToPointsMeasure MmToPointsMeasureInstance = new MmToPointsMeasure();
    }

    internal sealed class XCoordinateMapper : FSharpFunc<double, double>
    {
        public double ratio;
        public double offX;

        internal XCoordinateMapper(double ratio, double offX) {
            this.ratio = ratio;
            this.offX = offX;
        }

        public override double Invoke(double x) {
            // Layout x = 20 lands exactly on offX. For example, with ratio 2 and offX 100, x = 25
            // maps to 100 + 5 * 2 = 110.
            return offX + (x - 20d) * ratio;
        }
    }

    internal sealed class YCoordinateMapper : FSharpFunc<double, double>
    {
        public double ratio;
        public double offY;

        internal YCoordinateMapper(double ratio, double offY) {
            this.ratio = ratio;
            this.offY = offY;
        }

        public override double Invoke(double y) {
            // Layout y = 70 lands on offY. The axis is not flipped, so with a positive ratio a
            // larger y still maps to a larger result.
            return offY + (y - 70d) * ratio;
        }
    }

    internal sealed class RatioScaler : FSharpFunc<double, double>
    {
        public double ratio;

        internal RatioScaler(double ratio) {
            this.ratio = ratio;
        }

        public override double Invoke(double s) {
            // Scales a length without any origin shift, so sizes follow the same ratio as the
            // coordinate mappers without picking up their offsets.
            return s * ratio;
        }
    }

    internal sealed class PointMapper : FSharpFunc<Tuple<double, double>, Tuple<double, double>>
    {
        /// <summary>
        /// The mappers are held in F# refs and read through contents on each Invoke, so assigning
        /// new contents after construction affects every later call.
        /// </summary>
        public FSharpRef<FSharpFunc<double, double>> XMapper;
        public FSharpRef<FSharpFunc<double, double>> YMapper;

        internal PointMapper(FSharpRef<FSharpFunc<double, double>> xMapper, FSharpRef<FSharpFunc<double, double>> yMapper) {
            this.XMapper = xMapper;
            this.YMapper = yMapper;
        }

        public override Tuple<double, double> Invoke(Tuple<double, double> point) {
            double x = point.Item1;
            double y = point.Item2;
            // Each axis is mapped independently and a new tuple is returned, so the input point is
            // left as it was.
            return new Tuple<double, double>(XMapper.contents.Invoke(x), YMapper.contents.Invoke(y));
        }
    }

    internal sealed class ColumnWidthScaler : FSharpFunc<double, double>
    {
        public double colScale;

        internal ColumnWidthScaler(double colScale) {
            this.colScale = colScale;
        }

        public override double Invoke(double w) {
            // Multiplies a column width by colScale. For example, colScale 0.5 turns a width of 40
            // into 20.
            return w * colScale;
        }
    }

    internal sealed class RowCellsSelector : FSharpFunc<LayoutScheduleRow, FSharpList<string>>
    {
        internal RowCellsSelector() {
        }

        public override FSharpList<string> Invoke(LayoutScheduleRow row) {
            // Passes the row to scheduleCells, so the cell list and its order are whatever that
            // method produces.
            return EquipmentLayoutCadEmitter.scheduleCells(row);
        }

        internal static readonly RowCellsSelector Instance = new RowCellsSelector();
    }

    internal sealed class CodeSpecNodeBuilder : FSharpFunc<Tuple<string, string>, JsonNode>
    {
        internal CodeSpecNodeBuilder() {
        }

        public override JsonNode Invoke(Tuple<string, string> codeAndSpec) {
            string code = codeAndSpec.Item1;
            string spec = codeAndSpec.Item2;
            JsonNodeOptions? options = default;
            // Builds a JSON object whose first entry is "code" and whose second is "spec", in the
            // order of the consed list below.
            Tuple<string, JsonNode> codeEntry = new Tuple<string, JsonNode>("code", (JsonNode)JsonValue.Create(code, options));
            // Sets the options back to null, so the spec value is also created with no node
            // options.
            options = default(JsonNodeOptions?);
            Tuple<string, JsonNode> specEntry = new Tuple<string, JsonNode>("spec", (JsonNode)JsonValue.Create(spec, options));
            return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(codeEntry, FSharpList<Tuple<string, JsonNode>>.Cons(specEntry, FSharpList<Tuple<string, JsonNode>>.Empty)));
        }

        internal static readonly CodeSpecNodeBuilder CodeSpecNodeBuilderInstance = new CodeSpecNodeBuilder();
    }

    internal sealed class StringToJsonNode : FSharpFunc<string, JsonNode>
    {
        internal StringToJsonNode() {
        }

        public override JsonNode Invoke(string value) {
            JsonNodeOptions? options = default;
            return JsonValue.Create(value, options);
        }

        internal static readonly StringToJsonNode StringToJsonNodeInstance = new StringToJsonNode();
    }
}
