/*
 * Turns a row's declared address text, already matched against several regex forms by the caller,
 * into an AddressRvelteria outcome for placing the channel in a single-rack plan. Two entry
 * points, ResolveChannelAddress and ResolveMelsecDeviceAddress, pick a form from which matches
 * succeeded and whether the row is digital, then hand off to the slot resolvers here or to
 * ResolveLogixAddress. Every resolver ends in one of three outcomes: a provisional unconfirmed
 * warning when numbers cannot be parsed or the form is unsupported, a hard conflict for a nonzero
 * rack or base, a reserved slot, a direction mismatch or a bad bit offset, or a placement. A
 * placement is either a slot/pin pair sent through checkPinWidth or a relative group/pin split of
 * a flat index by the channel width.
 */
using Microsoft.FSharp.Core;
using System.Globalization;
using System.Text.RegularExpressions;
using static Melronor.Export.Abstractions.IoChannelPlan;

namespace Melronor.Export.Electrical;

public static partial class RackSlotChannelAllocator
{
    /// <summary>
    /// Reads chassis, slot and pin from groups 2 to 4 of the digital slot match. Since tryParseInt
    /// returns an F# option, whose None is null in C#, a null test means the text did not parse.
    /// The chassis check runs before the slot check, so chassis 1 with slot 0 reports
    /// MULTI_BASE_UNSUPPORTED rather than the slot conflict. Slot 0 and below are rejected, so
    /// accepted slots start at 1 and are used without shifting.
    /// </summary>
    internal static AddressRvelteria ResolveDigitalSlotAddress(string vendorKey, string kind, int width, IoChannelRow row, Match mI3b, Unit unitVar)
    {
        FSharpOption<int> oChassis = tryParseInt(mI3b.Groups[2].Value);
        FSharpOption<int> oSlot = tryParseInt(mI3b.Groups[3].Value);
        FSharpOption<int> oPin = tryParseInt(mI3b.Groups[4].Value);
        if (oChassis is null || oSlot is null || oPin is null)
            return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));

        int slot = oSlot.Value;
        int pin = oPin.Value;
        int chassis = oChassis.Value;
        if (chassis != 0)
            return AddressRvelteria.NewHardConflictUnplaced("MULTI_BASE_UNSUPPORTED",
                string.Create(InvariantCulture, $"{row.Logical} declares rack/chassis {chassis} ({row.Address}); single-rack plan models rack 0 only."), null);
        if (slot <= 0)
            return AddressRvelteria.NewHardConflictUnplaced("CPU_SLOT_0_CONFLICT",
                string.Create(InvariantCulture, $"{row.Logical} targets chassis slot {slot}, which is reserved for the Logix controller."), null);
        return checkPinWidth(kind, width, row, FSharpOption<int>.Some(slot), pin, new ChannelRvelteriaFactory(slot, pin));
    }

    /// <summary>
    /// Follows the same steps as ResolveDigitalSlotAddress, but reads groups 3 to 5. In the word
    /// match, group 2 holds the size letter that ResolveChannelAddress checks before calling here.
    /// </summary>
    internal static AddressRvelteria ResolveWordSlotAddress(string vendorKey, string kind, int width, IoChannelRow row, Match mI3w, Unit unitVar)
    {
        FSharpOption<int> oChassis = tryParseInt(mI3w.Groups[3].Value);
        FSharpOption<int> oSlot = tryParseInt(mI3w.Groups[4].Value);
        FSharpOption<int> oPin = tryParseInt(mI3w.Groups[5].Value);
        if (oChassis is null || oSlot is null || oPin is null)
            return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));

        int slot = oSlot.Value;
        int pin = oPin.Value;
        int chassis = oChassis.Value;
        if (chassis != 0)
            return AddressRvelteria.NewHardConflictUnplaced("MULTI_BASE_UNSUPPORTED",
                string.Create(InvariantCulture, $"{row.Logical} declares rack/chassis {chassis} ({row.Address}); single-rack plan models rack 0 only."), null);
        if (slot <= 0)
            return AddressRvelteria.NewHardConflictUnplaced("CPU_SLOT_0_CONFLICT",
                string.Create(InvariantCulture, $"{row.Logical} targets chassis slot {slot}, which is reserved for the Logix controller."), null);
        return checkPinWidth(kind, width, row, FSharpOption<int>.Some(slot), pin, new ChannelRvelteriaFactory(slot, pin));
    }

    /// <summary>
    /// Order sets precedence: a Logix-form match wins over a slot-form match for the same row.
    /// isDigital picks which pair of matches counts, so a successful word match is ignored for a
    /// digital row and the reverse.
    /// </summary>
    internal static AddressRvelteria ResolveChannelAddress(string vendorKey, string kind, int width, IoChannelRow row, bool isDigital, Match mI3b, Match mI3w, Match mLogB, Match mLogA, Unit unitVar)
    {
        if (isDigital && mLogB.Success)
            return ResolveLogixAddress(vendorKey, kind, width, row, mLogB.Groups[1].Value, mLogB.Groups[2].Value, mLogB.Groups[3].Value);
        if (!isDigital && mLogA.Success)
            return ResolveLogixAddress(vendorKey, kind, width, row, mLogA.Groups[1].Value, mLogA.Groups[2].Value, mLogA.Groups[3].Value);
        if (isDigital && mI3b.Success)
            return ResolveDigitalSlotAddress(vendorKey, kind, width, row, mI3b, null);
        // Only the W and D word sizes reach slot rvelteria. Any other size letter falls through
        // to the unconfirmed warning.
        if (!isDigital && mI3w.Success && (mI3w.Groups[2].Value == "W" || mI3w.Groups[2].Value == "D"))
            return ResolveWordSlotAddress(vendorKey, kind, width, row, mI3w, null);
        return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));
    }

    /// <summary>
    /// Takes the three numbers from whichever slot match succeeded, preferring the digital one. The
    /// address slot is zero-based, so it is shifted up by one: slot 0 becomes plan slot 1 and slot
    /// 3 becomes plan slot 4. Both the option and the factory get the shifted value. A nonzero base
    /// is rejected before any shift.
    /// </summary>
    internal static AddressRvelteria ResolveBaseSlotAddress(string vendorKey, string kind, int width, IoChannelRow row, Match mI3b, Match mI3w, Unit unitVar)
    {
        var (baseText, slotText, pinText) = mI3b.Success
            ? (mI3b.Groups[2].Value, mI3b.Groups[3].Value, mI3b.Groups[4].Value)
            : (mI3w.Groups[3].Value, mI3w.Groups[4].Value, mI3w.Groups[5].Value);
        FSharpOption<int> oBase = tryParseInt(baseText);
        FSharpOption<int> oSlot = tryParseInt(slotText);
        FSharpOption<int> oPin = tryParseInt(pinText);
        if (oBase is null || oSlot is null || oPin is null)
            return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));

        int slot = oSlot.Value;
        int pin = oPin.Value;
        int baseNo = oBase.Value;
        if (baseNo != 0)
            return AddressRvelteria.NewHardConflictUnplaced("MULTI_BASE_UNSUPPORTED",
                string.Create(InvariantCulture, $"{row.Logical} declares base {baseNo} ({row.Address}); single-rack plan models base 0 only."), null);
        int planSlot = slot + 1;
        return checkPinWidth(kind, width, row, FSharpOption<int>.Some(planSlot), pin, new ChannelRvelteriaFactory(planSlot, pin));
    }

    /// <summary>
    /// A successful MELSEC device match on a digital row is handled here and never falls through to
    /// the slot forms, even when the device number cannot be parsed.
    /// </summary>
    internal static AddressRvelteria ResolveMelsecDeviceAddress(string vendorKey, string kind, int width, IoChannelRow row, bool isDigital, Match mI3b, Match mI3w, Match mMel, Unit unitVar)
    {
        if (isDigital && mMel.Success)
        {
            string device = mMel.Groups[1].Value;
            // Any direction other than "INPUT" expects a Y device, so only exact "INPUT" rows may
            // use X.
            string expected = row.Direction == "INPUT" ? "X" : "Y";
            if (device != expected)
                return AddressRvelteria.NewHardConflictUnplaced("ADDRESS_DIRECTION_MISMATCH",
                    $"{row.Logical} is {row.Direction} ({kind}) but declares MELSEC device {row.Address}.", null);
            // The device number is read as hex and split by width. For example, "1A" is 26, and
            // with width 16 that gives group 1, pin 10. Text that fails the hex parse falls to the
            // warning below.
            if (int.TryParse(mMel.Groups[2].Value, NumberStyles.HexNumber, InvariantCulture, out int index))
                return AddressRvelteria.NewRelativeGroupPin(index / width, index % width);
            return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));
        }

        // The same slot-form test as ResolveChannelAddress applies: any digital slot match, or a
        // word match only with size W or D.
        bool slotForm = isDigital
            ? mI3b.Success
            : mI3w.Success && (mI3w.Groups[2].Value == "W" || mI3w.Groups[2].Value == "D");
        if (slotForm)
            return ResolveBaseSlotAddress(vendorKey, kind, width, row, mI3b, mI3w, null);
        return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));
    }

    /// <summary>
    /// Mirrors ResolveBaseSlotAddress: the rack number must be 0, and the zero-based slot is
    /// shifted up by one into the plan numbering. Only the conflict message wording differs.
    /// </summary>
    internal static AddressRvelteria ResolveCouplerSlotAddress(string vendorKey, string kind, int width, IoChannelRow row, Match mI3b, Match mI3w, Unit unitVar)
    {
        var (rackText, slotText, pinText) = mI3b.Success
            ? (mI3b.Groups[2].Value, mI3b.Groups[3].Value, mI3b.Groups[4].Value)
            : (mI3w.Groups[3].Value, mI3w.Groups[4].Value, mI3w.Groups[5].Value);
        FSharpOption<int> oRack = tryParseInt(rackText);
        FSharpOption<int> oSlot = tryParseInt(slotText);
        FSharpOption<int> oPin = tryParseInt(pinText);
        if (oRack is null || oSlot is null || oPin is null)
            return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));

        int slot = oSlot.Value;
        int pin = oPin.Value;
        int rack = oRack.Value;
        if (rack != 0)
            return AddressRvelteria.NewHardConflictUnplaced("MULTI_BASE_UNSUPPORTED",
                string.Create(InvariantCulture, $"{row.Logical} declares coupler/rack {rack} ({row.Address}); single-rack plan models rack 0 only."), null);
        int planSlot = slot + 1;
        return checkPinWidth(kind, width, row, FSharpOption<int>.Some(planSlot), pin, new ChannelRvelteriaFactory(planSlot, pin));
    }

    /// <summary>
    /// Resolves addresses given as offsets into a flat I/O image rather than as slots. Each result
    /// is relative: a group index and a pin within it, with no slot attached.
    /// </summary>
    internal static AddressRvelteria ResolveBitOffsetAddress(string vendorKey, int width, IoChannelRow row, bool isDigital, Match mI2b, Match mI1w, Unit unitVar)
    {
        if (isDigital && mI2b.Success)
        {
            FSharpOption<int> oByte = tryParseInt(mI2b.Groups[2].Value);
            FSharpOption<int> oBit = tryParseInt(mI2b.Groups[3].Value);
            if (oByte is not null && oBit is not null)
            {
                int byteOffset = oByte.Value;
                int bit = oBit.Value;
                // Bit 8 or above cannot sit inside a byte, so it is a hard conflict rather than
                // being carried into the next byte.
                if (bit > 7)
                    return AddressRvelteria.NewHardConflictUnplaced("BIT_OFFSET_OUT_OF_BYTE_RANGE",
                        string.Create(InvariantCulture, $"{row.Logical} declares bit offset {bit} (> 7) in {row.Address}."), null);
                // Flattens byte and bit into one bit index. For example, byte 3, bit 5 gives 29,
                // which for width 16 is group 1, pin 13, and for width 8 is group 3, pin 5.
                int index = byteOffset * 8 + bit;
                return AddressRvelteria.NewRelativeGroupPin(index / width, index % width);
            }
            return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));
        }

        if (!isDigital && mI1w.Success && (mI1w.Groups[2].Value == "W" || mI1w.Groups[2].Value == "D"))
        {
            FSharpOption<int> oWord = tryParseInt(mI1w.Groups[3].Value);
            if (oWord is not null)
            {
                // The word number is used directly as the flat channel index, without the byte
                // scaling. For example, word 5 with width 4 gives group 1, pin 1.
                int index = oWord.Value;
                return AddressRvelteria.NewRelativeGroupPin(index / width, index % width);
            }
            return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));
        }

        // This is reached by any digital row without a bit-offset match, and by any word row whose
        // match failed or whose size is not W or D.
        return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey, row, null));
    }
}
