/*
 * Turns one I/O row's address text, already matched by the Regex objects passed in, into an
 * AddressRvelteria outcome: a slot-and-pin placement, a relative group and pin, a provisional
 * "WARNING" that placement is unconfirmed, or a hard conflict with a code, a message and an
 * optional slot hint. ResolveSlotAddress, ResolveAnalogWordAddress and ResolveLogixAddress each
 * handle one address family. They share tryParseInt for every numeric field, checkPinWidth as the
 * final range check before a placement is built, and DescribeUnconfirmedAddress for every
 * fallback. The hash and equality helpers give the four union cases value semantics. Everything is
 * static and stateless.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;

namespace Melronor.Export.Electrical {
    public static partial class RackSlotChannelAllocator {
        /// <summary>
        /// Seeds the hash with the case tag and folds in each field with a = -1640531527 + (field +
        /// (a&lt;&lt;6) + (a&gt;&gt;2)), so the same field values under different cases hash apart.
        /// Example: RelativeGroupPin starts at 1, and (1&lt;&lt;6)+(1&gt;&gt;2) is 64, so the first
        /// step gives -1640531527 + pin + 64.
        /// </summary>
        internal static int ComputeRvelteriaHash(IEqualityComparer comp,AddressRvelteria @this,Unit unitVar) {
            int a = 0;
            switch (@this.Tag) {
                // The default branch serves tag 0, which is ExactChassisSlot; any other unlisted
                // tag would fail the cast.
                default: {
                    var b = ((AddressRvelteria.ExactChassisSlot)(object)@this);
                    a = 0;
                    // Fields are folded pin first, then slot, so swapping the two values changes
                    // the hash.
                    a = -1640531527 + (b.pin+((a<<6)+(a>>2)));
                    a = -1640531527 + (b.slot+((a<<6)+(a>>2)));
                    return a;
                }
                case 1: {
                    var b = ((AddressRvelteria.RelativeGroupPin)(object)@this);
                    a = 1;
                    a = -1640531527 + (b.pin+((a<<6)+(a>>2)));
                    a = -1640531527 + (b.groupIndex+((a<<6)+(a>>2)));
                    return a;
                }
                case 2: {
                    var b = ((AddressRvelteria.ProvisionalUnconfirmed)(object)@this);
                    a = 2;
                    // Null strings count as 0 here, which matches the equality helpers, where two
                    // null strings compare equal.
                    a = -1640531527 + (((b.message is null) ? (0) : b.message.GetHashCode())+((a<<6)+(a>>2)));
                    a = -1640531527 + (((b.severity is null) ? (0) : b.severity.GetHashCode())+((a<<6)+(a>>2)));
                    a = -1640531527 + (((b.subcode is null) ? (0) : b.subcode.GetHashCode())+((a<<6)+(a>>2)));
                    return a;
                }
                case 3: {
                    var b = ((AddressRvelteria.HardConflictUnplaced)(object)@this);
                    a = 3;
                    // The optional slot hint is hashed through the supplied comparer so it stays
                    // consistent with RvelteriasEqualWithComparer.
                    a = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp,b.slotHintOpt)+((a<<6)+(a>>2)));
                    a = -1640531527 + (((b.message is null) ? (0) : b.message.GetHashCode())+((a<<6)+(a>>2)));
                    a = -1640531527 + (((b.subcode is null) ? (0) : b.subcode.GetHashCode())+((a<<6)+(a>>2)));
                    return a;
                }
            }
        }

        internal static bool RvelteriasEqualWithComparer(AddressRvelteria @this,AddressRvelteria obj,IEqualityComparer comp,Unit unitVar) {
            switch (@this.Tag) {
                default: {
                    var a = ((AddressRvelteria.ExactChassisSlot)(object)@this);
                    var b = ((AddressRvelteria.ExactChassisSlot)(object)obj);
                    // Slot is compared before pin, so placements in different slots never get as
                    // far as the pin check.
                    if (a.slot==b.slot) return a.pin==b.pin;
                    return false;
                }
                case 1: {
                    var a = ((AddressRvelteria.RelativeGroupPin)(object)@this);
                    var b = ((AddressRvelteria.RelativeGroupPin)(object)obj);
                    if (a.groupIndex==b.groupIndex) return a.pin==b.pin;
                    return false;
                }
                case 2: {
                    var a = ((AddressRvelteria.ProvisionalUnconfirmed)(object)@this);
                    var b = ((AddressRvelteria.ProvisionalUnconfirmed)(object)obj);
                    // Static string.Equals is ordinal and treats two nulls as equal, so cases with
                    // missing text still compare equal.
                    if (string.Equals(a.subcode,b.subcode)) {
                        if (string.Equals(a.severity,b.severity)) return string.Equals(a.message,b.message);
                        else return false;
                    }
                    else return false;
                }
                case 3: {
                    var a = ((AddressRvelteria.HardConflictUnplaced)(object)@this);
                    var b = ((AddressRvelteria.HardConflictUnplaced)(object)obj);
                    if (string.Equals(a.subcode,b.subcode)) {
                        // Only this case uses the comparer, for the int option slot hint. Two
                        // absent hints (null) are equal.
                        if (string.Equals(a.message,b.message)) return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp,a.slotHintOpt,b.slotHintOpt);
                        else return false;
                    }
                    else return false;
                }
            }
        }

        /// <summary>
        /// Applies the same field-by-field rules as RvelteriasEqualWithComparer, with the same
        /// same-Tag precondition. The only difference is that the slot hint uses F#
        /// equivalence-relation equality instead of a caller's comparer.
        /// </summary>
        internal static bool RvelteriasEqualDefault(AddressRvelteria @this,AddressRvelteria obj,Unit unitVar) {
            switch (@this.Tag) {
                default: {
                    var a = ((AddressRvelteria.ExactChassisSlot)(object)@this);
                    var b = ((AddressRvelteria.ExactChassisSlot)(object)obj);
                    if (a.slot==b.slot) return a.pin==b.pin;
                    return false;
                }
                case 1: {
                    var a = ((AddressRvelteria.RelativeGroupPin)(object)@this);
                    var b = ((AddressRvelteria.RelativeGroupPin)(object)obj);
                    if (a.groupIndex==b.groupIndex) return a.pin==b.pin;
                    return false;
                }
                case 2: {
                    var a = ((AddressRvelteria.ProvisionalUnconfirmed)(object)@this);
                    var b = ((AddressRvelteria.ProvisionalUnconfirmed)(object)obj);
                    if (string.Equals(a.subcode,b.subcode)) {
                        if (string.Equals(a.severity,b.severity)) return string.Equals(a.message,b.message);
                        else return false;
                    }
                    else return false;
                }
                case 3: {
                    var a = ((AddressRvelteria.HardConflictUnplaced)(object)@this);
                    var b = ((AddressRvelteria.HardConflictUnplaced)(object)obj);
                    if (string.Equals(a.subcode,b.subcode)) {
                        // Equivalence-relation equality is used here because no comparer is
                        // available in this overload.
                        if (string.Equals(a.message,b.message)) return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(a.slotHintOpt,b.slotHintOpt);
                        else return false;
                    }
                    else return false;
                }
            }
        }

        /// <summary>
        /// Returns null (F# None) when the text isn't a plain decimal number, so callers fall back
        /// to a provisional result instead of throwing.
        /// </summary>
        internal static FSharpOption<int> tryParseInt(string s) {
            // NumberStyles.None allows only digits: a sign, whitespace, an empty string or a value
            // above int.MaxValue all fail. For example "-1" and " 5" give null, and "07" gives 7.
            var flag = int.TryParse(s,System.Globalization.NumberStyles.None,InvariantCulture,out var parsed);
            if (flag) return FSharpOption<int>.Some(parsed);
            else return null;
        }

        /// <summary>
        /// Final gate for any placement: a pin in [0, width) is accepted and mkOk builds the
        /// success value only then. Anything else becomes CHANNEL_EXCEEDS_MODULE_WIDTH, keeping
        /// slotOpt as a hint. Example: with width 16, pin 15 passes and pin 16 conflicts. A width
        /// of 0 rejects every pin.
        /// </summary>
        internal static AddressRvelteria checkPinWidth(string kind,int width,IoChannelPlan.IoChannelRow row,FSharpOption<int> slotOpt,int pin,FSharpFunc<Unit, AddressRvelteria> mkOk) {
            if (pin<0 || pin>=width) {
                var code = "CHANNEL_EXCEEDS_MODULE_WIDTH";
                var msg = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>,Unit,string,string,Tuple<string,string,int,string,int>>("%s address %s resolves to bit/channel %d, which exceeds %s module width (%d channels)."));
                return AddressRvelteria.NewHardConflictUnplaced(code, FSharpFunc<string, string>.InvokeFast(msg,row.Logical,row.Address,pin,kind,width), slotOpt);
            }
            // mkOk is invoked with null because its input is F# unit.
            return mkOk.Invoke(null);
        }

        /// <summary>
        /// Shared text for every ADDRESS_FORM_NOT_SLOT_RESOLVABLE warning, naming the address, the
        /// logical signal and the vendor profile.
        /// </summary>
        internal static string DescribeUnconfirmedAddress(string vendorKey,IoChannelPlan.IoChannelRow row,Unit unitVar0) {
            var msg = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,Unit,string,string,Tuple<string,string,string>>("Address %s on %s does not match the \'%s\' PLC rack/slot/channel profile; placement is unconfirmed."));
            return FSharpFunc<string, string>.InvokeFast(msg,row.Address,row.Logical,vendorKey);
        }

        /// <summary>
        /// Digital rows read groups 2 to 4 of mI3b. Other rows read groups 3 to 5 of mI3w, but only
        /// when group 2 is "W" or "D". The three captures are base, slot and point, in that order.
        /// </summary>
        internal static AddressRvelteria ResolveSlotAddress(string vendorKey,string kind,int width,IoChannelPlan.IoChannelRow row,bool isDigital,Match mI3b,Match mI3w,Unit unitVar) {
            FSharpOption<Tuple<string, string, string, bool>> ciRpOpt;
            if ((isDigital) && (mI3b.Success)) ciRpOpt = FSharpOption<Tuple<string, string, string, bool>>.Some(new System.Tuple<string,string,string,bool>(mI3b.Groups[2].Value,mI3b.Groups[3].Value,mI3b.Groups[4].Value,true));
            else if ((!(isDigital)) && (((mI3w.Success) && ((string.Equals(mI3w.Groups[2].Value,"W")) || (string.Equals(mI3w.Groups[2].Value,"D")))))) ciRpOpt = FSharpOption<Tuple<string, string, string, bool>>.Some(new System.Tuple<string,string,string,bool>(mI3w.Groups[3].Value,mI3w.Groups[4].Value,mI3w.Groups[5].Value,true));
            else ciRpOpt = null;
            // If no regex applies or any capture fails to parse, the row becomes a provisional
            // warning, not a conflict.
            var a = ciRpOpt;
            if (a is not null) {
                var ciRp = a;
                var rpTxt = ciRp.Value.Item3;
                var slotTxt1 = ciRp.Value.Item2;
                var ioTxt1 = ciRp.Value.Item1;
                // Item1 is the base and Item2 the slot, so pSlot holds the base number despite its
                // name, and the base check below reads it through s.
                var pSlot = tryParseInt(ioTxt1);
                var pIo = tryParseInt(slotTxt1);
                var pPt = tryParseInt(rpTxt);
                if (pSlot is not null) {
                    var s = pSlot;
                    if (pIo is not null) {
                        var i1 = pIo;
                        if (pPt is not null) {
                            var p1 = pPt;
                            var ioN = i1.Value;
                            var ptN = p1.Value;
                            var baseN = s.Value;
                            // Only base 0 is placed. The slot from the second capture becomes the
                            // slot hint and the third capture becomes the pin checked against
                            // width. Example: captures "0","3","5" with width 16 give slot 3, pin
                            // 5.
                            if (baseN==0) return checkPinWidth(kind,width,row,FSharpOption<int>.Some(ioN),ptN,new ChannelRvelteriaFactory(ioN,ptN));
                            else {
                                // Any nonzero base is a hard conflict with no slot hint, because
                                // this plan models a single rack.
                                var codetwo = "MULTI_BASE_UNSUPPORTED";
                                var msgtwo = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>,Unit,string,string,Tuple<string,int,string>>("%s declares LS XGI base %d (%s); single-rack plan models base 0 only."));
                                return AddressRvelteria.NewHardConflictUnplaced(codetwo, FSharpFunc<string, int>.InvokeFast(msgtwo,row.Logical,baseN,row.Address), null);
                            }
                        }
                        else return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey,row,null));
                    }
                    else return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey,row,null));
                }
                else return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey,row,null));
            }
            // Reached when neither regex case applied (ciRpOpt is null).
            return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey,row,null));
        }

        /// <summary>
        /// Converts an analog byte offset into a word index and then into a group and pin, using
        /// width as the number of channels per group.
        /// </summary>
        internal static AddressRvelteria ResolveAnalogWordAddress(string vendorKey,int width,IoChannelPlan.IoChannelRow row,bool isDigital,Match mI1w,Unit unitVar) {
            if ((!(isDigital)) && (((mI1w.Success) && ((string.Equals(mI1w.Groups[2].Value,"W")) || (string.Equals(mI1w.Groups[2].Value,"D")))))) {
                // "W" words span 2 bytes and "D" words span 4. The guard above admits only these
                // two letters.
                var wordBytes = ((string.Equals(mI1w.Groups[2].Value,"W")) ? (2) : (((string.Equals(mI1w.Groups[2].Value,"D"))) ? (4) : (2)));
                var offs = tryParseInt(mI1w.Groups[3].Value);
                if (offs is not null) {
                    var o = offs;
                    var v = o.Value;
                    // The offset must fall on a word boundary. Example: "D" with offset 6 gives 6
                    // % 4 = 2, which is UNALIGNED_WORD_OFFSET.
                    if ((v)%(wordBytes)==0) {
                        // Example: "D" with offset 40 gives word index 10. With width 8 that
                        // becomes group 1, pin 2.
                        var gi = (v)/(wordBytes);
                        return AddressRvelteria.NewRelativeGroupPin(gi/width,gi%width);
                    }
                    else {
                        // Unaligned offsets carry no slot hint because no group can be derived
                        // from them.
                        var codethree = "UNALIGNED_WORD_OFFSET";
                        var msgthree = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>,Unit,string,string,Tuple<string,string,int>>("%s declares unaligned S7 analog byte offset %s (expected multiple of %d)."));
                        return AddressRvelteria.NewHardConflictUnplaced(codethree, FSharpFunc<string, string>.InvokeFast(msgthree,row.Logical,row.Address,wordBytes), null);
                    }
                }
                else return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey,row,null));
            }
            else return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey,row,null));
        }

        /// <summary>
        /// Checks that the declared I/O letter matches the row's direction, then that the slot is a
        /// usable module slot, then that the point fits within width.
        /// </summary>
        internal static AddressRvelteria ResolveLogixAddress(string vendorKey,string kind,int width,IoChannelPlan.IoChannelRow row,string slotTxt,string ioTxt,string ptTxt) {
            // Only a Direction of exactly "INPUT" expects "I". Every other value, including a
            // different case or null, expects "O".
            var sioTxt = ((string.Equals(row.Direction,"INPUT")) ? ("I") : ("Q"));
            var exp = ((string.Equals(sioTxt,"I")) ? ("I") : ("O"));
            // The letter comparison is ordinal and case-sensitive, so "i" does not match "I".
            if (string.Equals(ioTxt,exp)) {
                var pSl = tryParseInt(slotTxt);
                var pP = tryParseInt(ptTxt);
                if (pSl is not null) {
                    var s = pSl;
                    if (pP is not null) {
                        var p = pP;
                        var sN = s.Value;
                        var pN = p.Value;
                        // Slot 0 is refused as the controller's slot. tryParseInt rejects signs,
                        // so 0 is the only value that can reach this branch.
                        if (sN<=0) {
                            var code = "CPU_SLOT_0_CONFLICT";
                            var msg = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>,Unit,string,string,Tuple<string,int>>("%s targets chassis slot %d, which is reserved for the Logix controller."));
                            return AddressRvelteria.NewHardConflictUnplaced(code, FSharpFunc<string, int>.InvokeFast(msg,row.Logical,sN), null);
                        }
                        else return checkPinWidth(kind,width,row,FSharpOption<int>.Some(sN),pN,new ChannelRvelteriaFactory(sN,pN));
                    }
                    else return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey,row,null));
                }
                else return AddressRvelteria.NewProvisionalUnconfirmed("ADDRESS_FORM_NOT_SLOT_RESOLVABLE", "WARNING", DescribeUnconfirmedAddress(vendorKey,row,null));
            }
            else {
                // A direction mismatch is reported before any numbers are parsed, so it wins even
                // when the slot or point text is malformed.
                var codetwo = "ADDRESS_DIRECTION_MISMATCH";
                var msgtwo = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>,Unit,string,string,Tuple<string,string,string,string,string>>("%s is %s (%s) but declares Logix direction \'%s\' (%s)."));
                return AddressRvelteria.NewHardConflictUnplaced(codetwo, FSharpFunc<string, string>.InvokeFast(msgtwo,row.Logical,row.Direction,kind,ioTxt,row.Address), null);
            }
        }
    }
}
