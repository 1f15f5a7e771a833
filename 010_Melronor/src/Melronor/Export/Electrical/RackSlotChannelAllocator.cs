/*
 * Builds panel-drawing labels for an I/O channel from its kind string ("DI", "DO", "AI" or
 * anything else) and its slot and channel numbers: terminal strip, terminal, wire number, wire
 * spec, relay tag and module designation. It also pairs digital-output channels for each mutex in
 * the control IR. findDoPairs indexes the DO rows by their direct writers using directWritersOf,
 * then hands each mutex to PairMutexChannels. All those calls share one taken set, so a channel
 * lands in at most one pair. The remaining members order AddressRvelteria values case by case, and
 * the Regex properties forward shared patterns from ElectricalModelComparers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using App.Reporting;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;

namespace Melronor.Export.Electrical
{
    public static partial class RackSlotChannelAllocator
    {
        /// <summary>
        /// Forwards ElectricalModelComparers.Culture, so this class and the comparers format with
        /// the same culture.
        /// </summary>
        internal static CultureInfo InvariantCulture
        {
            get { return ElectricalModelComparers.Culture; }
        }

        /// <summary>
        /// Each of these Regex properties returns the pattern instance held by
        /// ElectricalModelComparers rather than building a new one.
        /// </summary>
        internal static Regex iec3Bit
        {
            get { return ElectricalModelComparers.BitAddressPattern; }
        }

        internal static Regex iec3Word
        {
            get { return ElectricalModelComparers.SizedAddressPattern; }
        }

        internal static Regex iec2Bit
        {
            get { return ElectricalModelComparers.ShortBitAddressPattern; }
        }

        internal static Regex iec2Word
        {
            get { return ElectricalModelComparers.ShortSizedAddressPattern; }
        }

        internal static Regex iec1Bit
        {
            get { return ElectricalModelComparers.SingleBitAddressPattern; }
        }

        internal static Regex iec1Word
        {
            get { return ElectricalModelComparers.SingleSizedAddressPattern; }
        }

        internal static Regex logixBit
        {
            get { return ElectricalModelComparers.LocalDataTagPattern; }
        }

        internal static Regex logixAnalog
        {
            get { return ElectricalModelComparers.LocalChannelDataPattern; }
        }

        internal static Regex melsecXY
        {
            get { return ElectricalModelComparers.HexNodePattern; }
        }

        /// <summary>
        /// Uses ordinal, case-sensitive matching. "DI" gives -X1 and "DO" gives -X2; every other
        /// value, including "AI", "AO", lowercase "di" or null, falls through to -X3.
        /// </summary>
        public static string terminalStrip(string kind)
        {
            if (!string.Equals(kind, "DI"))
            {
                if (!string.Equals(kind, "DO"))
                {
                    return "-X3";
                }

                return "-X2";
            }

            return "-X1";
        }

        /// <summary>
        /// "DI" gives I, "DO" gives Q and "AI" gives AI. Any other value, including null or a
        /// misspelt kind, is treated as analog output and gives AO.
        /// </summary>
        public static string wirePrefix(string kind)
        {
            if (!string.Equals(kind, "DI"))
            {
                if (string.Equals(kind, "DO"))
                {
                    return "Q";
                }

                if (!string.Equals(kind, "AI"))
                {
                    return "AO";
                }

                return "AI";
            }

            return "I";
        }

        /// <summary>
        /// Only "DI" and "DO" get their own specs; every other kind, analog or unknown, gets the
        /// shielded twisted-pair text.
        /// </summary>
        public static string wireSpec(string kind)
        {
            if (!string.Equals(kind, "DI"))
            {
                if (!string.Equals(kind, "DO"))
                {
                    return "0.5sq 2C twisted shielded, FG single-end ground at panel";
                }

                return "0.75sq BLU/BLK UL1007 (24VDC coil, flywheel diode at coil)";
            }

            return "0.5sq BLU UL1007 (24VDC sensor signal)";
        }

        /// <summary>
        /// The rack number is fixed at 1 and the slot is zero-padded to two digits. Slot 3 gives
        /// "=CTRL+R1-A03"; slot 123 keeps all its digits and gives "=CTRL+R1-A123".
        /// </summary>
        public static string designationOf(int slot)
        {
            FSharpFunc<int, FSharpFunc<int, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("=CTRL+R%d-A%02d"));
            // Partially applies the curried F# format with rack 1, then supplies the slot.
            return ((Func<int, string>)(arg10 => format.Invoke(1).Invoke(arg10)))(slot);
        }

        /// <summary>
        /// Joins the strip from terminalStrip with the two-digit slot and channel. For example kind
        /// "DO", slot 3, channel 7 gives "-X2:03-07".
        /// </summary>
        public static string terminalOf(string kind, int slot, int channel)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%s:%02d-%02d"));
            return ((Func<string, int, int, string>)((arg10, arg20, arg30) => format.Invoke(arg10).Invoke(arg20).Invoke(arg30)))(terminalStrip(kind), slot, channel);
        }

        /// <summary>
        /// Concatenates the wirePrefix result, the fixed rack digit 1, and the two-digit slot and
        /// channel with no separators. For example "DI", slot 3, channel 7 gives "I10307", and
        /// "AI", slot 12, channel 0 gives "AI11200".
        /// </summary>
        public static string wireNumberOf(string kind, int slot, int channel)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<string, int, int, int>>("%s%d%02d%02d"));
            return ((Func<string, int, int, int, string>)((arg11, arg21, arg31, arg40) => format.Invoke(arg11).Invoke(arg21).Invoke(arg31).Invoke(arg40)))(wirePrefix(kind), 1, slot, channel);
        }

        /// <summary>
        /// Slot and channel are each padded to two digits, so slot 3, channel 7 gives "-RY0307".
        /// </summary>
        public static string relayTagOf(int slot, int channel)
        {
            FSharpFunc<int, FSharpFunc<int, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("-RY%02d%02d"));
            return ((Func<int, int, string>)((arg10, arg20) => format.Invoke(arg10).Invoke(arg20)))(slot, channel);
        }

        /// <summary>
        /// Projects each binding in plan.Channels to a key/value string pair with
        /// BindingKindProjector and builds an F# map. Map.ofList adds the pairs in order, so when
        /// two channels project to the same key the later one wins.
        /// </summary>
        public static FSharpMap<string, string> addressBasisOf(Melronor.Ir.IoBindingPlanV2 plan)
        {
            FSharpList<Tuple<string, string>> tuples = ListModule.Map<Melronor.Ir.IoChannelBindingV2, Tuple<string, string>>(BindingKindProjector.Instance, plan.Channels);
            return MapModule.OfList(tuples);
        }

        /// <summary>
        /// Returns the work ids of the channel's writers. A row that has a binding uses that
        /// binding's writers, deduplicated with List.distinct, which keeps first-occurrence order.
        /// </summary>
        public static FSharpList<string> directWritersOf(FSharpMap<string, Melronor.Ir.IoChannelBindingV2> bindings, IoChannelPlan.IoChannelRow r)
        {
            FSharpOption<Melronor.Ir.IoChannelBindingV2> found = MapModule.TryFind(r.Id, bindings);
            // An F# option of None is null from C#, so a non-null result means the row id has a
            // binding.
            if (found != null)
            {
                Melronor.Ir.IoChannelBindingV2 value = found.Value;
                return ListModule.Distinct(ListModule.Map<Melronor.Ir.IoChannelWriterSpecV2, string>(WriterWorkIdSelector.Instance, value.Writers));
            }

            // An unbound input row has no writers. An unbound row of any other direction falls
            // back to its own Owners list.
            if (string.Equals(r.Direction, "INPUT"))
            {
                return FSharpList<string>.Empty;
            }

            return r.Owners;
        }

        /// <summary>
        /// Copies the writer's rows into an F# list. A writer with no DO rows gives an empty list,
        /// which PairMutexChannels treats as "no bound channel".
        /// </summary>
        internal static FSharpList<IoChannelPlan.IoChannelRow> RowsForWriter(Dictionary<string, List<IoChannelPlan.IoChannelRow>> byWriter, string writerId)
        {
            List<IoChannelPlan.IoChannelRow> rows;
            if (byWriter.TryGetValue(writerId, out rows))
            {
                return Microsoft.FSharp.Collections.SeqModule.ToList(rows);
            }

            return FSharpList<IoChannelPlan.IoChannelRow>.Empty;
        }

        /// <summary>
        /// Records exactly one outcome per mutex: either one entry in pairs, keyed by pairId, or
        /// one entry in unpaired with a reason code. Only a successful pair adds to taken.
        /// </summary>
        internal static void PairMutexChannels(FSharpMap<string, Melronor.Ir.IoChannelBindingV2> bindings, Dictionary<string, List<IoChannelPlan.IoChannelRow>> byWriter, HashSet<string> taken, List<Tuple<string, string, string, IoChannelPlan.IoChannelRow, IoChannelPlan.IoChannelRow>> pairs, List<Tuple<string, string, string>> unpaired, Melronor.Ir.IrMutex m, string pairId, Unit unitVar)
        {
            FSharpList<IoChannelPlan.IoChannelRow> left = RowsForWriter(byWriter, m.Left);
            FSharpList<IoChannelPlan.IoChannelRow> right = RowsForWriter(byWriter, m.Right);
            // When left has rows it is checked first: more than one row, then a missing right,
            // then a right with more than one row.
            if (!left.IsEmpty)
            {
                if (!left.Tail.IsEmpty)
                {
                    unpaired.Add(Tuple.Create(m.Left, m.Right, "MULTIPLE_DO_CHANNELS"));
                    return;
                }

                if (right.IsEmpty)
                {
                    unpaired.Add(Tuple.Create(m.Left, m.Right, "NO_SINGLE_BOUND_DO_CHANNEL"));
                    return;
                }

                if (!right.Tail.IsEmpty)
                {
                    unpaired.Add(Tuple.Create(m.Left, m.Right, "MULTIPLE_DO_CHANNELS"));
                    return;
                }

                IoChannelPlan.IoChannelRow rightRow = right.Head;
                IoChannelPlan.IoChannelRow leftRow = left.Head;
                // Both writers drive the same single channel, so there is nothing to pair.
                if (string.Equals(leftRow.Id, rightRow.Id))
                {
                    unpaired.Add(Tuple.Create(m.Left, m.Right, "SAME_CHANNEL"));
                    return;
                }

                FSharpList<string> leftWriters = directWritersOf(bindings, leftRow);
                FSharpList<string> rightWriters = directWritersOf(bindings, rightRow);
                // A channel written by more than one work can't be dedicated to one side of the
                // mutex.
                if (leftWriters.Length > 1 || rightWriters.Length > 1)
                {
                    unpaired.Add(Tuple.Create(m.Left, m.Right, "SHARED_DO_CHANNEL"));
                    return;
                }

                // taken spans every mutex in the findDoPairs call, so the first mutex to claim a
                // channel keeps it and any later one is reported instead.
                if (taken.Contains(leftRow.Id) || taken.Contains(rightRow.Id))
                {
                    unpaired.Add(Tuple.Create(m.Left, m.Right, "CHANNEL_ALREADY_PAIRED"));
                    return;
                }

                // Marks both channels only after every check has passed, so a rejected mutex never
                // blocks later mutexes.
                taken.Add(leftRow.Id);
                taken.Add(rightRow.Id);
                pairs.Add(Tuple.Create(pairId, m.Left, m.Right, leftRow, rightRow));
                return;
            }

            // With left empty, a right side with several rows is reported as MULTIPLE_DO_CHANNELS.
            // An empty right side, or a single right row, is reported as
            // NO_SINGLE_BOUND_DO_CHANNEL.
            if (!right.IsEmpty && !right.Tail.IsEmpty)
            {
                unpaired.Add(Tuple.Create(m.Left, m.Right, "MULTIPLE_DO_CHANNELS"));
                return;
            }

            unpaired.Add(Tuple.Create(m.Left, m.Right, "NO_SINGLE_BOUND_DO_CHANNEL"));
        }

        /// <summary>
        /// Returns the pairs and the unpaired entries as F# lists in the order of ir.Mutexes, with
        /// exactly one entry per mutex across the two lists.
        /// </summary>
        public static Tuple<FSharpList<Tuple<string, string, string, IoChannelPlan.IoChannelRow, IoChannelPlan.IoChannelRow>>, FSharpList<Tuple<string, string, string>>> findDoPairs(Melronor.Ir.ControlProjectIr ir, FSharpMap<string, Melronor.Ir.IoChannelBindingV2> bindings, FSharpList<IoChannelPlan.IoChannelRow> doRows, int width)
        {
            // Indexes DO rows by each direct writer using ordinal keys. A row with several writers
            // appears under each of them.
            Dictionary<string, List<IoChannelPlan.IoChannelRow>> byWriter = new Dictionary<string, List<IoChannelPlan.IoChannelRow>>(StringComparer.Ordinal);
            foreach (IoChannelPlan.IoChannelRow x in doRows)
            {
                foreach (string owner in directWritersOf(bindings, x))
                {
                    List<IoChannelPlan.IoChannelRow> existing;
                    byWriter.TryGetValue(owner, out existing);
                    // TryGetValue leaves existing null when the writer is new; the fresh list is
                    // stored in the dictionary and used in the same step.
                    List<IoChannelPlan.IoChannelRow> list = existing == null ? (byWriter[owner] = new List<IoChannelPlan.IoChannelRow>()) : existing;
                    // Skips a row that RowIdMatcher already finds in this writer's list, so one
                    // writer's list holds a row at most once.
                    if (!Microsoft.FSharp.Collections.SeqModule.Exists(new RowIdMatcher(x), list))
                    {
                        list.Add(x);
                    }
                }
            }

            // Holds the ids of channels already in a pair. It is shared by every PairMutexChannels
            // call below.
            HashSet<string> taken = new HashSet<string>(StringComparer.Ordinal);
            List<Tuple<string, string, string, IoChannelPlan.IoChannelRow, IoChannelPlan.IoChannelRow>> pairs = new List<Tuple<string, string, string, IoChannelPlan.IoChannelRow, IoChannelPlan.IoChannelRow>>();
            List<Tuple<string, string, string>> unpaired = new List<Tuple<string, string, string>>();
            int offset = 0;
            foreach (Melronor.Ir.IrMutex m in ir.Mutexes)
            {
                // The id comes from the mutex's position, not from the number of pairs made. The
                // first mutex is MX01 and the third is MX03 even if the second mutex stays
                // unpaired.
                string pairId = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("MX%02d")).Invoke(offset + 1);
                // A module narrower than two channels can't hold a pair. In that case every mutex
                // is reported with MODULE_WIDTH_BELOW_2 and no channel is taken.
                if (width < 2)
                {
                    unpaired.Add(Tuple.Create(m.Left, m.Right, "MODULE_WIDTH_BELOW_2"));
                }
                else
                {
                    PairMutexChannels(bindings, byWriter, taken, pairs, unpaired, m, pairId, null);
                }

                // Incremented for paired and unpaired mutexes alike, so pair ids follow mutex
                // order.
                offset = offset + 1;
            }

            return Tuple.Create(Microsoft.FSharp.Collections.SeqModule.ToList(pairs), Microsoft.FSharp.Collections.SeqModule.ToList(unpaired));
        }

        internal static int CompareRvelterias(AddressRvelteria @this, AddressRvelteria obj, Unit unitVar)
        {
            switch (@this.Tag)
            {
                case 1:
                {
                    AddressRvelteria.RelativeGroupPin left = (AddressRvelteria.RelativeGroupPin)@this;
                    AddressRvelteria.RelativeGroupPin right = (AddressRvelteria.RelativeGroupPin)obj;
                    // Groups are compared first and pins only break ties. For example (group 2,
                    // pin 5) against (group 2, pin 9) gives a negative result.
                    int byGroup = left.groupIndex.CompareTo(right.groupIndex);
                    if (byGroup != 0)
                    {
                        return byGroup;
                    }

                    return left.pin.CompareTo(right.pin);
                }
                case 2:
                {
                    AddressRvelteria.ProvisionalUnconfirmed left = (AddressRvelteria.ProvisionalUnconfirmed)@this;
                    AddressRvelteria.ProvisionalUnconfirmed right = (AddressRvelteria.ProvisionalUnconfirmed)obj;
                    // Ordinal comparison orders by character code, so "B" sorts before "a".
                    int bySubcode = string.CompareOrdinal(left.subcode, right.subcode);
                    if (bySubcode != 0)
                    {
                        return bySubcode;
                    }

                    int bySeverity = string.CompareOrdinal(left.severity, right.severity);
                    if (bySeverity != 0)
                    {
                        return bySeverity;
                    }

                    return string.CompareOrdinal(left.message, right.message);
                }
                case 3:
                {
                    AddressRvelteria.HardConflictUnplaced left = (AddressRvelteria.HardConflictUnplaced)@this;
                    AddressRvelteria.HardConflictUnplaced right = (AddressRvelteria.HardConflictUnplaced)obj;
                    int bySubcode = string.CompareOrdinal(left.subcode, right.subcode);
                    if (bySubcode != 0)
                    {
                        return bySubcode;
                    }

                    int byMessage = string.CompareOrdinal(left.message, right.message);
                    if (byMessage != 0)
                    {
                        return byMessage;
                    }

                    // The optional slot hint is compared last, using F#'s generic comparer.
                    return LanguagePrimitives.GenericComparisonWithComparer(LanguagePrimitives.GenericComparer, left.slotHintOpt, right.slotHintOpt);
                }
                default:
                {
                    AddressRvelteria.ExactChassisSlot left = (AddressRvelteria.ExactChassisSlot)@this;
                    AddressRvelteria.ExactChassisSlot right = (AddressRvelteria.ExactChassisSlot)obj;
                    // Slot comes first, then pin. Slot 1, pin 9 sorts before slot 2, pin 0.
                    int bySlot = left.slot.CompareTo(right.slot);
                    if (bySlot != 0)
                    {
                        return bySlot;
                    }

                    return left.pin.CompareTo(right.pin);
                }
            }
        }

        /// <summary>
        /// Same ordering as CompareRvelterias. The supplied comparer is used only for the slot
        /// hint in the HardConflictUnplaced case.
        /// </summary>
        internal static int CompareRvelteriasWith(IComparer comp, AddressRvelteria @this, AddressRvelteria objTemp, Unit unitVar)
        {
            // Has the same precondition as CompareRvelterias: objTemp must be the same case as
            // @this, or the cast throws.
            switch (@this.Tag)
            {
                case 1:
                {
                    AddressRvelteria.RelativeGroupPin left = (AddressRvelteria.RelativeGroupPin)@this;
                    AddressRvelteria.RelativeGroupPin right = (AddressRvelteria.RelativeGroupPin)objTemp;
                    int byGroup = left.groupIndex.CompareTo(right.groupIndex);
                    if (byGroup != 0)
                    {
                        return byGroup;
                    }

                    return left.pin.CompareTo(right.pin);
                }
                case 2:
                {
                    AddressRvelteria.ProvisionalUnconfirmed left = (AddressRvelteria.ProvisionalUnconfirmed)@this;
                    AddressRvelteria.ProvisionalUnconfirmed right = (AddressRvelteria.ProvisionalUnconfirmed)objTemp;
                    int bySubcode = string.CompareOrdinal(left.subcode, right.subcode);
                    if (bySubcode != 0)
                    {
                        return bySubcode;
                    }

                    int bySeverity = string.CompareOrdinal(left.severity, right.severity);
                    if (bySeverity != 0)
                    {
                        return bySeverity;
                    }

                    return string.CompareOrdinal(left.message, right.message);
                }
                case 3:
                {
                    AddressRvelteria.HardConflictUnplaced left = (AddressRvelteria.HardConflictUnplaced)@this;
                    AddressRvelteria.HardConflictUnplaced right = (AddressRvelteria.HardConflictUnplaced)objTemp;
                    int bySubcode = string.CompareOrdinal(left.subcode, right.subcode);
                    if (bySubcode != 0)
                    {
                        return bySubcode;
                    }

                    int byMessage = string.CompareOrdinal(left.message, right.message);
                    if (byMessage != 0)
                    {
                        return byMessage;
                    }

                    return LanguagePrimitives.GenericComparisonWithComparer(comp, left.slotHintOpt, right.slotHintOpt);
                }
                default:
                {
                    AddressRvelteria.ExactChassisSlot left = (AddressRvelteria.ExactChassisSlot)@this;
                    AddressRvelteria.ExactChassisSlot right = (AddressRvelteria.ExactChassisSlot)objTemp;
                    int bySlot = left.slot.CompareTo(right.slot);
                    if (bySlot != 0)
                    {
                        return bySlot;
                    }

                    return left.pin.CompareTo(right.pin);
                }
            }
        }
    }
}
