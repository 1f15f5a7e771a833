/*
 * Shared helpers for the HMI/SCADA exporters. They turn arbitrary text into identifier-safe ASCII
 * tokens, render scalar kinds and values as text or JSON nodes, and normalize line endings. They
 * also query the control project IR for a work's I/O channels, observes, mutex peers and PLC
 * symbol. All members are static with no mutable state. Numeric text always goes through the
 * invariant culture, so output does not change with the thread's culture. Address helpers fall
 * back to the LOGICAL_UNBOUND sentinel, and joinAddresses builds on channelAddress.
 */
namespace Melronor.Export.HmiScada;

using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

/// Shared ST-name-safety, value-text and query primitives for the HMI/SCADA
/// exporters.
public static class HmiScadaCommon {
    public static FSharpList<string> serviceCodes { get; } = ListModule.OfArray(new[] { "SVC-11-HMI", "SVC-12-SCADA" });
    public static System.Text.UTF8Encoding utf8 { get; } = Melronor.Export.Abstractions.EngineeringCommon.utf8;

    public static CultureInfo inv { get; } = CultureInfo.InvariantCulture;

    /// <summary>
    /// Keeps ASCII letters, digits and underscore, and replaces every other UTF-16 code unit with U
    /// plus four uppercase hex digits, so "a-b" becomes "aU002Db". A character outside the BMP
    /// yields two such groups, one per surrogate. Null or empty input gives "EMPTY". A result
    /// starting with a digit gets an N prefix, so "1x" becomes "N1x".
    /// </summary>
    public static string asciiToken(string raw) {
        var sb = new StringBuilder();
        var s = raw ?? "";
        for (int i = 0; i <= s.Length - 1; i++) {
            var ch = s[i];
            bool isAlpha = (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z');
            bool isDigit = ch >= '0' && ch <= '9';
            if ((isAlpha || isDigit) || (ch == '_')) {
                sb.Append(ch);
            } else {
                sb.Append("U" + ((int)ch).ToString("X4", inv));
            }
        }
        var r = sb.ToString();
        if (string.Equals(r, "")) return "EMPTY";
        else if (char.IsDigit(r[0])) return ("N" + r);
        else return r;
    }

    /// <summary>
    /// The round-trip "R" format with the invariant culture keeps full precision and always uses a
    /// dot, e.g. 0.1 prints as "0.1" even under a comma-decimal culture.
    /// </summary>
    public static string realText(double value) => value.ToString("R", inv);

    /// <summary>
    /// Maps kinds to ST type names, with integers as DINT; any kind not listed falls back to BOOL.
    /// </summary>
    public static string scalarKindName(ScalarKind kind) =>
        kind.IsBooleanKind ? "BOOL" :
        kind.IsIntegerKind ? "DINT" :
        kind.IsRealKind ? "REAL" :
        kind.IsLRealKind ? "LREAL" :
        kind.IsStringKind ? "STRING" :
        "BOOL";

    /// <summary>
    /// Booleans print lowercase, reals use round-trip text, and a null string becomes empty. The
    /// two non-measurement cases become sentinel words; any other case gives an empty string.
    /// </summary>
    public static string scalarValueText(ScalarValue value) =>
        value.IsBooleanValue ? (((ScalarValue.BooleanValue)value).Item ? "true" : "false") :
        value.IsIntegerValue ? ((ScalarValue.IntegerValue)value).Item.ToString(inv) :
        value.IsRealValue ? ((ScalarValue.RealValue)value).Item.ToString("R", inv) :
        value.IsLRealValue ? ((ScalarValue.LRealValue)value).Item.ToString("R", inv) :
        value.IsStringValue ? (((ScalarValue.StringValue)value).Item ?? "") :
        value.IsUnmeasuredValue ? "UNMEASURED" :
        value.IsNotApplicableValue ? "NOT_APPLICABLE" :
        "";

    public static JsonNode textNode(string value) => JsonValue.Create(value ?? "");
    public static JsonNode intNode(int value) => JsonValue.Create(value);
    public static JsonNode boolNode(bool value) => JsonValue.Create(value);
    public static JsonNode realNode(double value) => JsonValue.Create(value);

    /// <summary>
    /// An F# None option is null at runtime, so this check handles None and returns null. Unlike
    /// scalarValueText, numbers and booleans stay typed JSON values rather than strings.
    /// </summary>
    public static JsonNode scalarValueNodeOpt(FSharpOption<ScalarValue> valueOpt) {
        if (valueOpt is null) return null;
        var v = valueOpt.Value;
        return v.IsBooleanValue ? JsonValue.Create((bool)((ScalarValue.BooleanValue)v).Item) :
               v.IsIntegerValue ? JsonValue.Create(((ScalarValue.IntegerValue)v).Item) :
               v.IsRealValue ? JsonValue.Create((double)((ScalarValue.RealValue)v).Item) :
               v.IsLRealValue ? JsonValue.Create(((ScalarValue.LRealValue)v).Item) :
               v.IsStringValue ? textNode(((ScalarValue.StringValue)v).Item) :
               v.IsUnmeasuredValue ? textNode("UNMEASURED") :
               v.IsNotApplicableValue ? textNode("NOT_APPLICABLE") :
               null;
    }

    /// <summary>
    /// Element order follows the F# list; null entries become empty strings through textNode.
    /// </summary>
    public static JsonNode stringArray(FSharpList<string> values) =>
        new JsonArray(values.Select(v => (JsonNode)textNode(v)).ToArray());

    public static JsonNode objectArray(FSharpList<JsonObject> values) =>
        new JsonArray(values.Select(v => (JsonNode)v).ToArray());

    /// <summary>CRLF and lone CR become LF.</summary>
    public static string lf(string text) => (text ?? "").Replace("\r\n", "\n").Replace("\r", "\n");

    /// <summary>
    /// Indexer assignment means a later field with the same key replaces an earlier one. A node
    /// that already has a parent throws when attached, so each node must be fresh or detached.
    /// </summary>
    public static JsonObject jsonObject(FSharpList<Tuple<string, JsonNode>> fields) {
        var o = new JsonObject();
        foreach (var f in fields) o[f.Item1] = f.Item2;
        return o;
    }

    // ---- query primitives over the control project IR ----

    public static string channelAddress(IoChannelBindingV2 channel) {
        // The ?? works because None is null, so PlcAddressOpt wins whenever it is Some. For
        // example, None with PlantChannel "%IX0.0" gives "%IX0.0". A Some address that is blank
        // yields LOGICAL_UNBOUND without consulting PlantChannel.
        var explicitAddress = channel.PlcAddressOpt ?? channel.PlantChannel;
        return (explicitAddress is not null && !string.IsNullOrWhiteSpace(explicitAddress.Value)
            ? explicitAddress.Value
            : "LOGICAL_UNBOUND");
    }

    // Trims a channel key and upper-cases %-prefixed PLC addresses;
    // a blank key becomes empty.
    internal static string normChannelKey(string ch) {
        if (string.IsNullOrWhiteSpace(ch)) return "";
        var t = ch.Trim();
        // For example, " %ix0.1 " becomes "%IX0.1", while " tagA " becomes "tagA" with its case
        // unchanged.
        return (t.StartsWith("%", StringComparison.Ordinal) ? t.ToUpperInvariant() : t);
    }

    // A call targets a work by id, qualified id, or system name plus source
    // name. TargetApiNameOpt accepts a separately named provider API object,
    // given as the source name or SystemName.SourceName.
    internal static bool callTargetsWork(IrWork work, IrCallSpec cb) =>
        string.Equals(cb.TargetWorkId, work.Id)
        || string.Equals(cb.TargetWorkId, work.QualifiedId)
        || (string.Equals(cb.TargetSystemName, work.SystemName)
            && string.Equals(cb.TargetWorkId, work.SourceName))
        || (cb.TargetApiNameOpt is FSharpOption<string> apiOpt
            && apiOpt.Value is var api
            && string.Equals(cb.TargetSystemName, work.SystemName)
            && (string.Equals(api, work.SourceName)
                || string.Equals(api, $"{work.SystemName}.{work.SourceName}")));

    /// <summary>
    /// Inputs belong to a work when the channel's logical path equals the work's QualifiedId, not
    /// its Id. List order is kept.
    /// </summary>
    public static FSharpList<IoChannelBindingV2> inputChannelsOfWork(FSharpList<IoChannelBindingV2> channels, IrWork work) =>
        ListModule.Filter<IoChannelBindingV2>(
            FuncConvert.FromFunc<IoChannelBindingV2, bool>(
                c => c.Direction.Equals(IoDirectionV2.IoDirInput) && string.Equals(c.LogicalPath, work.QualifiedId)),
            channels);

    /// <summary>
    /// Outputs match through the writer list against work.Id, so a channel with several writers
    /// appears for each of those works.
    /// </summary>
    public static FSharpList<IoChannelBindingV2> outputChannelsOfWork(FSharpList<IoChannelBindingV2> channels, IrWork work) =>
        ListModule.Filter<IoChannelBindingV2>(
            FuncConvert.FromFunc<IoChannelBindingV2, bool>(
                c => c.Direction.Equals(IoDirectionV2.IoDirOutput)
                     && ListModule.Exists<IoChannelWriterSpecV2>(
                         FuncConvert.FromFunc<IoChannelWriterSpecV2, bool>(w => string.Equals(w.WriterWorkId, work.Id)),
                         c.Writers)),
            channels);

    /// <summary>
    /// Pairs each declared observe with the input channels whose logical path is the observe's
    /// qualified name, in observe order; an observe without such a channel is left out.
    /// </summary>
    public static FSharpList<Tuple<IrScopedObserve, IoChannelBindingV2>> resolveObserveChannels(ControlProjectIr ir, FSharpList<IoChannelBindingV2> channels) =>
        ListModule.Collect<IrScopedObserve, Tuple<IrScopedObserve, IoChannelBindingV2>>(
            FuncConvert.FromFunc<IrScopedObserve, FSharpList<Tuple<IrScopedObserve, IoChannelBindingV2>>>(o =>
                ListModule.Map<IoChannelBindingV2, Tuple<IrScopedObserve, IoChannelBindingV2>>(
                    FuncConvert.FromFunc<IoChannelBindingV2, Tuple<IrScopedObserve, IoChannelBindingV2>>(c => Tuple.Create(o, c)),
                    ListModule.Filter<IoChannelBindingV2>(
                        FuncConvert.FromFunc<IoChannelBindingV2, bool>(c => c.Direction.Equals(IoDirectionV2.IoDirInput) && string.Equals(c.LogicalPath, o.QualifiedName)),
                        channels))),
            ir.Observes);

    public static string joinAddresses(FSharpList<IoChannelBindingV2> channels) {
        // Maps channels to addresses, drops empty and unbound ones, then removes duplicates,
        // keeping the first occurrence order.
        var addrs = ListModule.Distinct<string>(
            ListModule.Filter<string>(
                FuncConvert.FromFunc<string, bool>(a => !string.Equals(a, "") && !string.Equals(a, "LOGICAL_UNBOUND")),
                ListModule.Map<IoChannelBindingV2, string>(
                    FuncConvert.FromFunc<IoChannelBindingV2, string>(channel => channelAddress(channel)), channels)));
        // A null TailOrNull means the list is empty. For example, "%IX0.0", "LOGICAL_UNBOUND",
        // "%IX0.0", "%IX0.1" gives "%IX0.0;%IX0.1".
        return (addrs.TailOrNull is null ? "LOGICAL_UNBOUND" : StringModule.Concat(";", addrs));
    }

    /// <summary>
    /// For each mutex naming the work by Id or QualifiedId on one side, the other side is taken
    /// exactly as written, unresolved (tryWork can resolve it). A mutex naming the work on both
    /// sides matches Left first and yields Right. Duplicates are removed.
    /// </summary>
    public static FSharpList<string> mutexPeers(ControlProjectIr ir, IrWork work) =>
        ListModule.Distinct<string>(
            ListModule.Collect<IrMutex, string>(FuncConvert.FromFunc<IrMutex, FSharpList<string>>(m =>
                string.Equals(m.Left, work.Id) || string.Equals(m.Left, work.QualifiedId)
                    ? FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty)
                : string.Equals(m.Right, work.Id) || string.Equals(m.Right, work.QualifiedId)
                    ? FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty)
                : FSharpList<string>.Empty), ir.Mutexes));

    /// <summary>
    /// The work's PLC symbol from a per-work symbol map, or NOT_EXPOSED_BY_PLC_PROGRAM when the
    /// program exposes none; report and tag JSON compare against that sentinel.
    /// </summary>
    public static string lookupWorkSymbol(FSharpMap<string, string> symbols, string workId) {
        // TryFind returns None, which is null here, when the work id has no entry.
        var found = MapModule.TryFind<string, string>(workId, symbols);
        return found == null ? "NOT_EXPOSED_BY_PLC_PROGRAM" : found.Value;
    }

    /// <summary>
    /// Returns the first work in ir.Works whose Id or QualifiedId equals the reference, or None if
    /// no work matches.
    /// </summary>
    public static FSharpOption<IrWork> tryWork(ControlProjectIr ir, string reference) =>
        ListModule.TryFind<IrWork>(
            FuncConvert.FromFunc<IrWork, bool>(w => string.Equals(w.Id, reference) || string.Equals(w.QualifiedId, reference)),
            ir.Works);
}
