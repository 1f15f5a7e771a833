/*
 * Turns acceptance-test items, IR works, I/O channels and mutex pairs into rows and lookup keys
 * for the safety export, as F# function objects that callers pass to list and map operations. The
 * two cell-row builders map one FatItem to a fixed, ordered list of styled workbook cells, and
 * FatItemChannelTextRowMapper maps one to a plain-text row. The keyer classes produce (key, value)
 * pairs so callers can build maps by work id, channel id or channel address. The resolver and
 * text-row mapper then read those maps through the fields set in their constructors. Stateless
 * classes expose one Singleton, created in a static constructor; the formatter wrapper classes
 * only pass each argument through to the function they hold.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using static Melronor.Export.Abstractions.IoChannelPlan;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class SafetyFmeaAndFatEmitter
{
    internal sealed partial class EditableRowBuilder : FSharpFunc<FatItem, FSharpList<OoxmlWorkbookWriter.XlCell>>
    {
        /// <summary>
        /// Builds a 12-cell row whose column order is set by the nesting of the Cons calls. The
        /// status cell starts as "NOT_RUN" with an editable style, and the class's editable cell
        /// fills the last three columns.
        /// </summary>
        public override FSharpList<OoxmlWorkbookWriter.XlCell> Invoke(FatItem item)
        {

            string text;
            // An empty F# list has a null TailOrNull, so an item with no links shows "(system
            // scope)"; links ["W1"; "W2"] become "W1, W2".
            if (item.Links.TailOrNull == null)
            {
                text = "(system scope)";
            }
            else
            {
                IEnumerable<string> strings = item.Links;
                text = global::Microsoft.FSharp.Core.StringModule.Concat(", ", strings);
            }

            string str = text;
            // Reordering or adding Cons calls shifts every later column in the sheet, so any
            // header or column-width list built for this row must change with it.
            return FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewInt(item.ItemNo, OoxmlWorkbookWriter.XlStyle.BodyInt), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(item.TestIdValue, OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(item.Description, OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(str, OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(item.AddressValue, OoxmlWorkbookWriter.XlStyle.BodyMono), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(item.Device2, OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(item.FailureMode, OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(item.Construct2, OoxmlWorkbookWriter.XlStyle.BodyText), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr("NOT_RUN", OoxmlWorkbookWriter.XlStyle.InputEditable), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(editable, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(editable, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(editable, FSharpList<OoxmlWorkbookWriter.XlCell>.Empty))))))))))));
        }
    }

    /// <summary>
    /// Builds the 14-cell FMEA-style row for a FatItem. The three rating columns and the initial
    /// RPN are copied from the item as integers, not computed here.
    /// </summary>
    internal sealed class FatItemRowBuilder : FSharpFunc<FatItem, FSharpList<OoxmlWorkbookWriter.XlCell>>
    {
        /// <summary>
        /// Holds no state, so one shared instance built by the static constructor is enough for
        /// every call.
        /// </summary>
        internal static readonly FatItemRowBuilder Singleton;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FatItemRowBuilder()
        {
        }
        public override FSharpList<OoxmlWorkbookWriter.XlCell> Invoke(FatItem item)
        {

            string text;
            // Same links rule as the editable builder: no links gives "(system scope)", otherwise
            // the links are joined with ", ".
            if (item.Links.TailOrNull == null)
            {
                text = "(system scope)";
            }
            else
            {
                IEnumerable<string> strings = item.Links;
                text = global::Microsoft.FSharp.Core.StringModule.Concat(", ", strings);
            }

            string str = text;
            // The local names do not describe what they hold. Read each value from its right-hand
            // side: the first cell holds the test id, the second ConstructValue and the third
            // DeviceValue.
            OoxmlWorkbookWriter.XlCell expected = OoxmlWorkbookWriter.XlCell.NewStr(item.TestIdValue, OoxmlWorkbookWriter.XlStyle.BodyMono);
            OoxmlWorkbookWriter.XlCell achieved = OoxmlWorkbookWriter.XlCell.NewStr(item.ConstructValue, OoxmlWorkbookWriter.XlStyle.BodyMono);
            OoxmlWorkbookWriter.XlCell address = OoxmlWorkbookWriter.XlCell.NewStr(item.DeviceValue, OoxmlWorkbookWriter.XlStyle.BodyMono);
            OoxmlWorkbookWriter.XlCell name = OoxmlWorkbookWriter.XlCell.NewStr(str, OoxmlWorkbookWriter.XlStyle.BodyText);
            OoxmlWorkbookWriter.XlCell data_type = OoxmlWorkbookWriter.XlCell.NewStr(item.Device2, OoxmlWorkbookWriter.XlStyle.BodyText);
            OoxmlWorkbookWriter.XlCell severity = OoxmlWorkbookWriter.XlCell.NewInt(item.Severity2, OoxmlWorkbookWriter.XlStyle.BodyInt);
            OoxmlWorkbookWriter.XlCell occurrence = OoxmlWorkbookWriter.XlCell.NewInt(item.Occurrence2, OoxmlWorkbookWriter.XlStyle.BodyInt);
            OoxmlWorkbookWriter.XlCell detection = OoxmlWorkbookWriter.XlCell.NewInt(item.Detection2, OoxmlWorkbookWriter.XlStyle.BodyInt);
            OoxmlWorkbookWriter.XlCell initial_rpn = OoxmlWorkbookWriter.XlCell.NewInt(item.InitialRpnValue, OoxmlWorkbookWriter.XlStyle.BodyInt);
            // Column 10 is always the literal "TEMPLATE_ESTIMATE" and column 12 is always
            // "NOT_ASSESSED" with a warning style, whatever the item holds.
            OoxmlWorkbookWriter.XlCell injection_method = OoxmlWorkbookWriter.XlCell.NewStr("TEMPLATE_ESTIMATE", OoxmlWorkbookWriter.XlStyle.BodyText);
            OoxmlWorkbookWriter.XlCell judgement_criteria = OoxmlWorkbookWriter.XlCell.NewStr(item.Construct2, OoxmlWorkbookWriter.XlStyle.BodyText);
            OoxmlWorkbookWriter.XlCell assessment = OoxmlWorkbookWriter.XlCell.NewStr("NOT_ASSESSED", OoxmlWorkbookWriter.XlStyle.StatusWarn);
            string str1 = item.Mitigation2;
            OoxmlWorkbookWriter.XlStyle s;
            // The status style depends on an ordinal, case-sensitive match. "REPORTED_PASS" gets
            // the good style and "REPORTED_FAIL" the bad one. Any other text, including null or
            // "reported_pass", gets the warning style.
            if (string.Equals(item.Mitigation2, "REPORTED_PASS"))
            {
                s = OoxmlWorkbookWriter.XlStyle.StatusGood;
            }
            else if (string.Equals(item.Mitigation2, "REPORTED_FAIL"))
            {
                s = OoxmlWorkbookWriter.XlStyle.StatusBad;
            }
            else
            {
                s = OoxmlWorkbookWriter.XlStyle.StatusWarn;
            }

            // The final order is: test id, construct, device, links, Device2, severity,
            // occurrence, detection, initial RPN, injection method, criteria, assessment,
            // Mitigation2 with its computed style, and evidence count.
            return FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(expected, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(achieved, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(address, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(name, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(data_type, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(severity, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(occurrence, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(detection, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(initial_rpn, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(injection_method, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(judgement_criteria, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(assessment, FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewStr(str1, s), FSharpList<OoxmlWorkbookWriter.XlCell>.Cons(OoxmlWorkbookWriter.XlCell.NewInt(item.EvidenceCount, OoxmlWorkbookWriter.XlStyle.BodyInt), FSharpList<OoxmlWorkbookWriter.XlCell>.Empty))))))))))))));
        }

        static FatItemRowBuilder()
        {
            Singleton = new FatItemRowBuilder();
        }
    }

    /// <summary>
    /// Pairs each work with its Id so a caller can build the id-to-work map that
    /// WorkDisplayNameResolver reads.
    /// </summary>
    internal sealed class WorkIdKeyer : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal static readonly WorkIdKeyer Singleton;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WorkIdKeyer()
        {
        }
        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }

        static WorkIdKeyer()
        {
            Singleton = new WorkIdKeyer();
        }
    }

    internal sealed class WorkDisplayNameResolver : FSharpFunc<string, string>
    {
        /// <summary>
        /// The id-to-work map supplied at construction; it is only read, never changed here.
        /// </summary>
        public FSharpMap<string, IrWork> workById;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WorkDisplayNameResolver(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        /// <summary>
        /// Turns a work id into "SystemName.SourceName". For example, id "W7" whose work has
        /// SystemName "Line1" and SourceName "Press" gives "Line1.Press".
        /// </summary>
        public override string Invoke(string wid)
        {
            FSharpOption<IrWork> s = MapModule.TryFind(wid, workById);
            // F# None is a null reference, so an id not in the map comes back unchanged. A
            // dangling link therefore still shows its raw id instead of failing.
            if (s == null)
            {
                return wid;
            }
            FSharpOption<IrWork> ss = s;
            IrWork ww = ss.Value;
            return ww.SystemName + "." + ww.SourceName;
        }
    }

    /// <summary>
    /// Forwards each int to the formatter it holds and returns that formatter's result unchanged.
    /// </summary>
    internal sealed class BoundInt32Formatter : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFormatter;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoundInt32Formatter(FSharpFunc<int, string> innerFormatter)
        {
            this.InnerFormatter = innerFormatter;
        }

        public override string Invoke(int value)
        {
            return InnerFormatter.Invoke(value);
        }
    }

    /// <summary>
    /// Wraps a curried string-then-int formatter. Each string argument applies the inner factory
    /// once and wraps the partial result, so the int is supplied later through BoundInt32Formatter.
    /// </summary>
    internal sealed class BoundStringFormatterFactory : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> InnerFactory;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoundStringFormatterFactory(FSharpFunc<string, FSharpFunc<int, string>> innerFactory)
        {
            this.InnerFactory = innerFactory;
        }
        public override FSharpFunc<int, string> Invoke(string text)
        {
            var inner = InnerFactory.Invoke(text);
            return new BoundInt32Formatter(inner);
        }
    }

    /// <summary>
    /// Sort key for acceptance-test items: the kind order from fatKindOrder, then ItemNo.
    /// </summary>
    internal sealed class FatItemSortKeyFunc : FSharpFunc<FatItem, Tuple<int, int>>
    {
        internal static readonly FatItemSortKeyFunc Singleton;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FatItemSortKeyFunc()
        {
        }
        public override Tuple<int, int> Invoke(FatItem item)
        {
            // Tuples compare component by component, so (0, 9) sorts before (1, 2). ItemNo only
            // breaks ties between items of the same kind.
            return new Tuple<int, int>(SafetyFmeaAndFatEmitter.fatKindOrder(item.Description), item.ItemNo);
        }

        static FatItemSortKeyFunc()
        {
            Singleton = new FatItemSortKeyFunc();
        }
    }

    /// <summary>
    /// Multiplies a width by a fixed scale and rounds the product to two decimals.
    /// </summary>
    internal sealed class ScaleRounder : FSharpFunc<double, double>
    {
        public double scale;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ScaleRounder(double scale)
        {
            this.scale = scale;
        }

        public override double Invoke(double cw)
        {
            // Math.Round with a digit count rounds midpoints to even by default. For example, cw
            // 20 with scale 0.75 gives 15, and a product landing exactly on a .xx5 midpoint rounds
            // toward the even last digit.
            return Math.Round(cw * scale, 2);
        }
    }

    /// <summary>
    /// Forwards each int to the formatter it holds and returns that formatter's result unchanged.
    /// </summary>
    internal sealed class ForwardingInt32Formatter : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFormatter;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ForwardingInt32Formatter(FSharpFunc<int, string> innerFormatter)
        {
            this.InnerFormatter = innerFormatter;
        }
        public override string Invoke(int value)
        {
            return InnerFormatter.Invoke(value);
        }
    }

    /// <summary>
    /// Applies the string argument to the inner factory and wraps the resulting int formatter in
    /// ForwardingInt32Formatter.
    /// </summary>
    internal sealed class ForwardingStringFormatterFactory : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> InnerFactory;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ForwardingStringFormatterFactory(FSharpFunc<string, FSharpFunc<int, string>> innerFactory)
        {
            this.InnerFactory = innerFactory;
        }
        public override FSharpFunc<int, string> Invoke(string text)
        {
            var inner = InnerFactory.Invoke(text);
            return new ForwardingInt32Formatter(inner);
        }
    }

    /// <summary>
    /// Outermost layer of a three-argument curried formatter (string, string, int). Each level
    /// applies one argument and wraps what is left, until the int is applied.
    /// </summary>
    internal sealed class StringPairFormatterFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> InnerFactory;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringPairFormatterFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> innerFactory)
        {
            this.InnerFactory = innerFactory;
        }

        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string text)
        {
            var inner = InnerFactory.Invoke(text);
            return new ForwardingStringFormatterFactory(inner);
        }
    }

    internal sealed partial class FatRowTextClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, FatItem, FSharpList<string>>
    {
        /// <summary>
        /// The project IR, language and A3 flag are captured once at construction and stay fixed
        /// for the closure's lifetime. The closure itself takes two arguments: an int and a
        /// FatItem.
        /// </summary>
        public ControlProjectIr ir;
        public string lang;
        public bool isA3;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FatRowTextClosure(ControlProjectIr ir, string lang, bool isA3)
        {
            this.ir = ir;
            this.lang = lang;
            this.isA3 = isA3;
        }
    }

    /// <summary>
    /// Pairs each channel with its Id. FatItemChannelTextRowMapper uses the resulting id map for
    /// its first data-type lookup.
    /// </summary>
    internal sealed class ChannelIdKeyer : FSharpFunc<IoChannelRow, Tuple<string, IoChannelRow>>
    {
        internal static readonly ChannelIdKeyer Singleton;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ChannelIdKeyer()
        {
        }
        public override Tuple<string, IoChannelRow> Invoke(IoChannelRow c)
        {
            return new Tuple<string, IoChannelRow>(c.Id, c);
        }

        static ChannelIdKeyer()
        {
            Singleton = new ChannelIdKeyer();
        }
    }

    /// <summary>
    /// Pairs each channel with its Address. It feeds the address map that
    /// FatItemChannelTextRowMapper falls back to when the id lookup fails.
    /// </summary>
    internal sealed class ChannelAddressKeyer : FSharpFunc<IoChannelRow, Tuple<string, IoChannelRow>>
    {
        internal static readonly ChannelAddressKeyer Singleton;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ChannelAddressKeyer()
        {
        }
        public override Tuple<string, IoChannelRow> Invoke(IoChannelRow c)
        {
            return new Tuple<string, IoChannelRow>(c.Address, c);
        }

        static ChannelAddressKeyer()
        {
            Singleton = new ChannelAddressKeyer();
        }
    }

    internal sealed class BoundChannelPredicate : FSharpFunc<IoChannelRow, bool>
    {
        internal static readonly BoundChannelPredicate Singleton;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoundChannelPredicate()
        {
        }
        /// <summary>
        /// A channel passes only when both conditions hold: Bound is true and Address is not the
        /// exact string "UNBOUND". An unbound channel is rejected without checking its address.
        /// </summary>
        public override bool Invoke(IoChannelRow c)
        {

            if (c.Bound)
            {
                return !string.Equals(c.Address, "UNBOUND");
            }
            return false;
        }

        static BoundChannelPredicate()
        {
            Singleton = new BoundChannelPredicate();
        }
    }

    internal sealed class FatItemChannelTextRowMapper : FSharpFunc<FatItem, FSharpList<string>>
    {
        /// <summary>
        /// Primary lookup map, keyed by the channel id taken from the item's ConstructValue.
        /// </summary>
        public FSharpMap<string, IoChannelRow> channelById;
        /// <summary>
        /// Fallback lookup map, keyed by the item's DeviceValue when no channel is found by id.
        /// </summary>
        public FSharpMap<string, IoChannelRow> channelByAddress;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FatItemChannelTextRowMapper(FSharpMap<string, IoChannelRow> channelById, FSharpMap<string, IoChannelRow> channelByAddress)
        {
            this.channelById = channelById;
            this.channelByAddress = channelByAddress;
        }

        /// <summary>
        /// Builds a 14-column text row and resolves the channel data type through two map lookups.
        /// </summary>
        public override FSharpList<string> Invoke(FatItem item)
        {

            string text;
            string text1;
            // The label depends on an exact, case-sensitive match on Description. Only "INPUT" and
            // "OUTPUT" get channel labels; every other value, including null, is labelled as
            // application logic.
            if (string.Equals(item.Description, "INPUT"))
            {
                text1 = "INPUT (sensor channel)";
            }
            else if (string.Equals(item.Description, "OUTPUT"))
            {
                text1 = "OUTPUT (actuator channel)";
            }
            else
            {
                text1 = "LOGIC (application program)";
            }

            text = text1;
            FSharpOption<string> fSharpOption1 = null;
            // The channel id is the rest of ConstructValue after the prefix. Substring(6) skips
            // "INPUT:" and Substring(7) skips "OUTPUT:", so "INPUT:ch3" gives "ch3". Any other
            // prefix gives no id.
            if (item.ConstructValue.StartsWith("INPUT:", StringComparison.Ordinal))
            {
                fSharpOption1 = FSharpOption<string>.Some(item.ConstructValue.Substring(6));
            }
            else if (item.ConstructValue.StartsWith("OUTPUT:", StringComparison.Ordinal))
            {
                fSharpOption1 = FSharpOption<string>.Some(item.ConstructValue.Substring(7));
            }
            FSharpOption<string> channelId = fSharpOption1;
            string safetyFunctionKind = item.Description;
            string text2;
            // Only the two channel kinds look up a data type. Logic items always report "BOOL
            // (program state)", even if their ConstructValue carries a channel prefix.
            if (!string.Equals(safetyFunctionKind, "INPUT") && !string.Equals(safetyFunctionKind, "OUTPUT"))
            {
                text2 = "BOOL (program state)";
            }
            else
            {
                FSharpOption<IoChannelRow> s;
                // Without a parsed id the id lookup is skipped and the code goes straight to the
                // address fallback.
                if (channelId == null)
                {
                    s = null;
                }
                else
                {
                    FSharpOption<string> fSharpOption2 = channelId;
                    s = MapModule.TryFind(fSharpOption2.Value, channelById);
                }
                FSharpOption<IoChannelRow> sS = s;
                if (sS != null)
                {
                    FSharpOption<IoChannelRow> i_s = sS;
                    text2 = i_s.Value.DataType;
                }
                else
                {
                    // Second chance: DeviceValue is matched against channel addresses. If that
                    // also misses, the column reads "UNKNOWN" instead of failing.
                    FSharpOption<IoChannelRow> s1 = MapModule.TryFind(item.DeviceValue, channelByAddress);
                    if (s1 != null)
                    {
                        FSharpOption<IoChannelRow> fSharpOption3 = s1;
                        text2 = fSharpOption3.Value.DataType;
                    }
                    else
                    {
                        text2 = "UNKNOWN";
                    }
                }
            }

            // Links are joined with "; " here, and an empty list gives an empty string rather than
            // "(system scope)". The assessment columns and the two notes are fixed literals for
            // every item.
            return FSharpList<string>.Cons(item.TestIdValue, FSharpList<string>.Cons(item.Device2, FSharpList<string>.Cons(text, FSharpList<string>.Cons(item.ConstructValue, FSharpList<string>.Cons(global::Microsoft.FSharp.Core.StringModule.Concat("; ", item.Links), FSharpList<string>.Cons(item.AddressValue, FSharpList<string>.Cons(text2, FSharpList<string>.Cons("NOT_ASSESSED", FSharpList<string>.Cons("REQUIRES_HW_DESIGN", FSharpList<string>.Cons("NOT_SUPPLIED", FSharpList<string>.Cons("NOT_SUPPLIED", FSharpList<string>.Cons("NOT_SUPPLIED", FSharpList<string>.Cons("SafeDemand (guard drop -> declared safe state) is kept separate from DiscrepancyFault (dual-channel mismatch -> fault lock, restart inhibited); SPEC-02 §6.2", FSharpList<string>.Cons("Model-derived inventory for SISTEMA reference only; PL/SIL NOT_ASSESSED; hardware category, MTTFd, DCavg and CCF must come from the actual safety hardware design; physicalAcceptance NOT_RUN", FSharpList<string>.Empty))))))))))))));
        }
    }

    /// <summary>
    /// Maps a mutex to a two-column text row: Left, then Right.
    /// </summary>
    internal sealed class MutexPairRowMapper : FSharpFunc<IrMutex, FSharpList<string>>
    {
        internal static readonly MutexPairRowMapper Singleton;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal MutexPairRowMapper()
        {
        }
        public override FSharpList<string> Invoke(IrMutex m)
        {
            return FSharpList<string>.Cons(m.Left, FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty));
        }

        static MutexPairRowMapper()
        {
            Singleton = new MutexPairRowMapper();
        }
    }

    /// <summary>
    /// Forwards each int to the formatter it holds and returns that formatter's result unchanged.
    /// </summary>
    internal sealed class PassthroughInt32Formatter : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFormatter;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal PassthroughInt32Formatter(FSharpFunc<int, string> innerFormatter)
        {
            this.InnerFormatter = innerFormatter;
        }
        public override string Invoke(int value)
        {
            return InnerFormatter.Invoke(value);
        }
    }

    internal sealed partial class UnusedStringFormatterFactory : FSharpFunc<string, FSharpFunc<int, string>>
    {
        /// <summary>
        /// The wrapped string-to-int-formatter function.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;
    }
}
