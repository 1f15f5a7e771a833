/*
 * Supplies the function objects that the I/O BOM workbook emitter hands to F# list operations.
 * Channel rows and module sizings each become either an ordered JSON object or an ordered list of
 * text cells. Predicates pick out the bound channels of a sizing's kind and the backplane slot
 * that carries a given channel. Wrapper classes forward curried string and int functions
 * unchanged. Stateless mappers share one static Instance, while matchers and wrappers keep the
 * value or inner function they capture in a public field set by their constructor.
 */
namespace Melronor.Export.Electrical;

using System;
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using static Melronor.Export.Abstractions.IoChannelPlan;
using static Melronor.Export.Abstractions.OoxmlWorkbookWriter;

public static partial class IoBomWorkbookEmitter {
    /// <summary>
    /// One proposal channel as its design-JSON object.
    /// </summary>
    internal sealed partial class ChannelRowJsonFunction : FSharpFunc<IoChannelRow, JsonNode> {
        /// <summary>
        /// Builds the object from an ordered list of name/value pairs, so keys appear in the order
        /// of this array; Owners is the one field passed through ReportHelpers.strings instead of
        /// being wrapped as a single JsonValue.
        /// </summary>
        public override JsonNode Invoke(IoChannelRow c) =>
            EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("channelId", (JsonNode)JsonValue.Create(c.Id)),
                Tuple.Create("kind", (JsonNode)JsonValue.Create(c.Kind)),
                Tuple.Create("logicalPath", (JsonNode)JsonValue.Create(c.Logical)),
                Tuple.Create("address", (JsonNode)JsonValue.Create(c.Address)),
                Tuple.Create("dataType", (JsonNode)JsonValue.Create(c.DataType)),
                Tuple.Create("writers", (JsonNode)ReportHelpers.strings(c.Owners)),
                Tuple.Create("safeValue", (JsonNode)JsonValue.Create(c.Safe)),
                Tuple.Create("releaseValue", (JsonNode)JsonValue.Create(c.Release)),
                Tuple.Create("initialValue", (JsonNode)JsonValue.Create(c.Initial)),
                Tuple.Create("plcSymbol", (JsonNode)JsonValue.Create(c.Symbol)),
                Tuple.Create("polarity", (JsonNode)JsonValue.Create(c.Polarity)),
                Tuple.Create("direction", (JsonNode)JsonValue.Create(c.Direction)),
                Tuple.Create("controller", (JsonNode)JsonValue.Create(c.Controller)),
                Tuple.Create("scale", (JsonNode)JsonValue.Create(c.Scale)),
                Tuple.Create("offset", (JsonNode)JsonValue.Create(c.Offset)),
                Tuple.Create("logicalUnit", (JsonNode)JsonValue.Create(c.Unit)),
                Tuple.Create("bound", (JsonNode)JsonValue.Create(c.Bound))
            }));

        /// <summary>
        /// Holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly ChannelRowJsonFunction Instance = new ChannelRowJsonFunction();
    }

    /// <summary>
    /// One module sizing as its design-JSON object.
    /// </summary>
    internal sealed class SizingToJsonMapper : FSharpFunc<IoModuleSizing, JsonNode> {
        internal SizingToJsonMapper() {
        }

        /// <summary>
        /// Percent of used channels that are spare, for example Spare 4 and Used 16 give 4 / 16 *
        /// 100 = 25.0; the Used == 0 guard yields 0.0 instead of the Infinity or NaN that double
        /// division by zero would produce.
        /// </summary>
        public override JsonNode Invoke(IoModuleSizing s) =>
            EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("kind", (JsonNode)JsonValue.Create(s.Kind)),
                Tuple.Create("usedChannels", (JsonNode)JsonValue.Create(s.Used)),
                Tuple.Create("targetChannels", (JsonNode)JsonValue.Create(s.Target)),
                Tuple.Create("channelsPerModule", (JsonNode)JsonValue.Create(s.Width)),
                Tuple.Create("moduleCount", (JsonNode)JsonValue.Create(s.Count)),
                Tuple.Create("capacity", (JsonNode)JsonValue.Create(s.Capacity)),
                Tuple.Create("spareChannels", (JsonNode)JsonValue.Create(s.Spare)),
                Tuple.Create("actualSparePercentOfUsed", (JsonNode)JsonValue.Create(
                    s.Used == 0 ? 0.0 : (double)s.Spare / s.Used * 100.0)),
                Tuple.Create("partNumber", (JsonNode)JsonValue.Create(s.Part)),
                Tuple.Create("manufacturer", (JsonNode)JsonValue.Create(s.Manufacturer))
            }));

        /// <summary>
        /// Holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly SizingToJsonMapper Instance = new SizingToJsonMapper();
    }

    /// <summary>
    /// One project-matrix row per channel.
    /// </summary>
    internal sealed class RowToCellsMapper : FSharpFunc<IoChannelRow, FSharpList<string>> {
        internal RowToCellsMapper() {
        }

        /// <summary>
        /// Produces eleven text cells in a fixed order; owners are joined with semicolons, so
        /// owners A and B become "A;B", and Bound prints as "True" or "False".
        /// </summary>
        public override FSharpList<string> Invoke(IoChannelRow c) => ListModule.OfArray(new[] {
            c.Id, c.Kind, c.Logical, c.Address, c.DataType, c.Symbol, c.Polarity,
            string.Join(";", c.Owners), c.Safe, c.Release, c.Bound.ToString()
        });

        /// <summary>
        /// Holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly RowToCellsMapper Instance = new RowToCellsMapper();
    }

    /// <summary>
    /// One module-count row per sizing.
    /// </summary>
    internal sealed class SizingToCellsMapper : FSharpFunc<IoModuleSizing, FSharpList<string>> {
        internal SizingToCellsMapper() {
        }

        /// <summary>
        /// Counts are formatted with the invariant culture, so the current locale cannot change
        /// their text; Kind, Part and Manufacturer pass through as they are.
        /// </summary>
        public override FSharpList<string> Invoke(IoModuleSizing s) => ListModule.OfArray(new[] {
            s.Kind, s.Used.ToString(CultureInfo.InvariantCulture),
            s.Target.ToString(CultureInfo.InvariantCulture),
            s.Width.ToString(CultureInfo.InvariantCulture),
            s.Count.ToString(CultureInfo.InvariantCulture),
            s.Capacity.ToString(CultureInfo.InvariantCulture),
            s.Spare.ToString(CultureInfo.InvariantCulture), s.Part, s.Manufacturer
        });

        /// <summary>
        /// Holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly SizingToCellsMapper Instance = new SizingToCellsMapper();
    }

    /// <summary>
    /// A bound channel of the sizing's kind.
    /// </summary>
    internal sealed class BoundRowMatcher : FSharpFunc<IoChannelRow, bool> {
        /// <summary>
        /// The sizing whose Kind the predicate compares against; it is captured once and read on
        /// every call.
        /// </summary>
        public IoModuleSizing Sizing;

        internal BoundRowMatcher(IoModuleSizing sizing) {
            this.Sizing = sizing;
        }

        /// <summary>
        /// Both conditions must hold, so an unbound channel of the right kind is rejected, as is a
        /// bound channel of another kind; the string comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool Invoke(IoChannelRow c) => c.Kind == Sizing.Kind && c.Bound;
    }

    /// <summary>
    /// Forwards each int argument to Inner and returns its result unchanged.
    /// </summary>
    internal sealed class IntClosureWrapper : FSharpFunc<int, string> {
        public FSharpFunc<int, string> Inner;

        internal IntClosureWrapper(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    internal sealed class StringIntClosureBinder : FSharpFunc<string, FSharpFunc<int, string>> {
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        internal StringIntClosureBinder(FSharpFunc<string, FSharpFunc<int, string>> inner) {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies Inner to the string and wraps the resulting int function, so calling this binder
        /// and then the wrapper gives the same text as calling Inner directly.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string text) => new IntClosureWrapper(Inner.Invoke(text));
    }

    internal sealed class IntToStringWrapper : FSharpFunc<int, string> {
        public FSharpFunc<int, string> Inner;

        internal IntToStringWrapper(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }

        /// <summary>
        /// Forwards each int argument to Inner and returns its result unchanged.
        /// </summary>
        public override string Invoke(int value) => Inner.Invoke(value);
    }

    internal sealed class StringToIntFunctionBinder : FSharpFunc<string, FSharpFunc<int, string>> {
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        internal StringToIntFunctionBinder(FSharpFunc<string, FSharpFunc<int, string>> inner) {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies Inner to the string and wraps the resulting int function in an
        /// IntToStringWrapper, which behaves exactly like that function.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string text) => new IntToStringWrapper(Inner.Invoke(text));
    }

    internal sealed class StringFunctionWrapper : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal StringFunctionWrapper(FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }

        /// <summary>
        /// Forwards each string argument to Inner and returns its result unchanged.
        /// </summary>
        public override string Invoke(string text) => Inner.Invoke(text);
    }

    internal sealed class IntToStringFunctionBinder : FSharpFunc<int, FSharpFunc<string, string>> {
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal IntToStringFunctionBinder(FSharpFunc<int, FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies Inner to the int first and wraps the string function it returns, which keeps the
        /// int-then-string order of the curried call.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(int value) => new StringFunctionWrapper(Inner.Invoke(value));
    }

    /// <summary>
    /// A backplane slot that carries the given channel.
    /// </summary>
    internal sealed class PositionRowMatcher : FSharpFunc<ChannelPosition, bool> {
        /// <summary>
        /// The channel whose slot is being looked for; only its Id is read.
        /// </summary>
        public IoChannelRow row;

        internal PositionRowMatcher(IoChannelRow row) {
            this.row = row;
        }

        /// <summary>
        /// A slot with a null rowValue never matches; otherwise slots match by channel Id alone, so
        /// any slot holding a row with that Id counts.
        /// </summary>
        public override bool Invoke(ChannelPosition c) =>
            c.rowValue != null && c.rowValue.Value.Id == row.Id;
    }

    /// <summary>
    /// The slots of one allocated module, in the slot order.
    /// </summary>
    internal sealed class ModuleChannelsSelector : FSharpFunc<ModuleAllocation, FSharpList<ChannelPosition>> {
        internal ModuleChannelsSelector() {
        }

        /// <summary>
        /// Returns the module's own slot list rather than a copy, in the order it is stored.
        /// </summary>
        public override FSharpList<ChannelPosition> Invoke(ModuleAllocation m) => m.channelsValue;

        internal static readonly ModuleChannelsSelector Instance = new ModuleChannelsSelector();
    }

    internal sealed partial class DeviceRowMapper : FSharpFunc<InfrastructureModule, FSharpList<XlCell>> {
        /// <summary>
        /// The rack allocation captured by the constructor and kept in a public, assignable field.
        /// </summary>
        public RackAllocation Allocation;

        internal DeviceRowMapper(RackAllocation allocation) {
            this.Allocation = allocation;
        }
    }
}
