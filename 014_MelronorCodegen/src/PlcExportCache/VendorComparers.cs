/*
 * Provides the ordering, equality and hashing routines for the tagged union and record types of
 * the vendor model: address bindings, global symbols, boolean trees, network statements, user
 * function-block specs and whole programs. Each ordering walks a fixed sequence of fields and
 * returns at the first nonzero result. Strings are always compared with String.CompareOrdinal, and
 * bools are compared as 0/1, so false sorts before true. The WithComparer variants pass their
 * IComparer or IEqualityComparer down to nested list comparisons. Long key sequences are split
 * between a head method and a Tail or Scalars helper that the head calls once its own keys tie. A
 * case-insensitive reserved-word set sits beside them.
 */
using System.Diagnostics;
using Melronor.Codegen;

namespace PlcExportCache;

/// <summary>
/// Holds only static members and no instance state. Every ordering here returns a sign-significant
/// int whose magnitude can exceed 1, because String.CompareOrdinal and tag subtraction pass their
/// raw differences through. Callers must therefore test the result against zero rather than against
/// -1 or 1.
/// </summary>
internal static class VendorComparers {
    internal static int CompareAddressBindings(VendorAddressBinding @this, VendorAddressBinding obj, Microsoft.FSharp.Core.Unit unitVar) {
        switch (@this.Tag) {
        case 1: {
                var _func = (VendorAddressBinding.ExplicitHardware)@this;
                var objTemp = (VendorAddressBinding.ExplicitHardware)obj;
                int c;
                System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // The first key for ExplicitHardware is the raw address. CompareOrdinal compares
                // UTF-16 code units with no culture rules, and a null string sorts before any
                // non-null one. For example, "A1" against "B1" gives 65 - 66 = -1 at the first
                // character.
                c = System.String.CompareOrdinal(_func._rawAddr, objTemp._rawAddr);
                if (c < 0)
                    return c;
                else if (c > 0)
                    return c;
                else {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int n;
                    bool thisVal = _func._isOutput;
                    bool thatVal = objTemp._isOutput;
                    // The bool is mapped to 0 or 1 and the two values are subtracted. For example,
                    // true against false gives 1 - 0 = 1, so output bindings sort after input
                    // bindings that share the same address.
                    n = (thisVal ? 1 : 0) - (thatVal ? 1 : 0);
                    if (n < 0)
                        return n;
                    else if (n > 0)
                        return n;
                    else {
                        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        // The data type is the last tiebreaker. Two ExplicitHardware bindings
                        // compare 0 only when address, direction and data type all match
                        // ordinally.
                        return System.String.CompareOrdinal(_func._dataType, objTemp._dataType);
                    }
                }
            }
        // AutoTemplateIo bindings order by slot index, then direction, then data type.
        case 2: {
                var thisCastu = (VendorAddressBinding.AutoTemplateIo)@this;
                var thatCastu = (VendorAddressBinding.AutoTemplateIo)obj;
                int n;
                System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                n = thisCastu._slotIdx;
                int v = thatCastu._slotIdx;
                // Slot indexes are compared as (n > v) - (n < v) rather than n - v, which keeps
                // the result in -1..1 and prevents wraparound. For example, n = int.MaxValue and v
                // = -1 would wrap n - v to a negative number, while this form gives 1 - 0 = 1.
                int c = ((n > v) ? 1 : 0) - ((n < v) ? 1 : 0);
                if (c < 0)
                    return c;
                else if (c > 0)
                    return c;
                else {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    bool thisValu = thisCastu._isOutput;
                    bool thatValu = thatCastu._isOutput;
                    n = (thisValu ? 1 : 0) - (thatValu ? 1 : 0);
                    if (n < 0)
                        return n;
                    else if (n > 0)
                        return n;
                    else {
                        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        return System.String.CompareOrdinal(thisCastu._dataType, thatCastu._dataType);
                    }
                }
            }
        // HmiMailboxSlot bindings have only two keys: the mailbox index, then the data type. No
        // direction flag is compared for this case.
        case 3: {
                var thisCastud = (VendorAddressBinding.HmiMailboxSlot)@this;
                var thatCastud = (VendorAddressBinding.HmiMailboxSlot)obj;
                int n;
                System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                n = thisCastud._hmiIdx;
                int v = thatCastud._hmiIdx;
                int c = ((n > v) ? 1 : 0) - ((n < v) ? 1 : 0);
                if (c < 0)
                    return c;
                else if (c > 0)
                    return c;
                else {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    return System.String.CompareOrdinal(thisCastud._dataType, thatCastud._dataType);
                }
            }
        // Any tag other than 1, 2 or 3, including 0, returns 0 without reading any field.
        default: {
                return 0;
            }
        }
    }

    internal static int CompareAddressBindingsOrdinal(VendorAddressBinding @this, VendorAddressBinding objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        switch (@this.Tag) {
        case 1: {
                var _func = (VendorAddressBinding.ExplicitHardware)@this;
                var objTemped = (VendorAddressBinding.ExplicitHardware)objTemp;
                int c = System.String.CompareOrdinal(_func._rawAddr, objTemped._rawAddr);
                if (c < 0)
                    return c;
                else if (c > 0)
                    return c;
                else {
                    int n;
                    bool thisVal = _func._isOutput;
                    bool thatVal = objTemped._isOutput;
                    n = (thisVal ? 1 : 0) - (thatVal ? 1 : 0);
                    if (n < 0)
                        return n;
                    else if (n > 0)
                        return n;
                    else {
                        return System.String.CompareOrdinal(_func._dataType, objTemped._dataType);
                    }
                }
            }
        case 2: {
                var thisCastu = (VendorAddressBinding.AutoTemplateIo)@this;
                var thatCastu = (VendorAddressBinding.AutoTemplateIo)objTemp;
                int n = thisCastu._slotIdx;
                int v = thatCastu._slotIdx;
                // The index is compared in the same overflow-free three-way form as the other
                // index keys in this class, so the result is always -1, 0 or 1.
                int c = ((n > v) ? 1 : 0) - ((n < v) ? 1 : 0);
                if (c < 0)
                    return c;
                else if (c > 0)
                    return c;
                else {
                    bool thisVal = thisCastu._isOutput;
                    bool thatVal = thatCastu._isOutput;
                    n = (thisVal ? 1 : 0) - (thatVal ? 1 : 0);
                    if (n < 0)
                        return n;
                    else if (n > 0)
                        return n;
                    else {
                        return System.String.CompareOrdinal(thisCastu._dataType, thatCastu._dataType);
                    }
                }
            }
        case 3: {
                var thisCastud = (VendorAddressBinding.HmiMailboxSlot)@this;
                var thatCastud = (VendorAddressBinding.HmiMailboxSlot)objTemp;
                int n = thisCastud._hmiIdx;
                int v = thatCastud._hmiIdx;
                int c = ((n > v) ? 1 : 0) - ((n < v) ? 1 : 0);
                if (c < 0)
                    return c;
                else if (c > 0)
                    return c;
                else {
                    return System.String.CompareOrdinal(thisCastud._dataType, thatCastud._dataType);
                }
            }
        // Bindings whose tag is outside 1..3 compare equal here, just as they do in
        // CompareAddressBindings.
        default: {
                return 0;
            }
        }
    }

    /// <summary>
    /// Produces a hash consistent with AddressBindingEquals. It feeds in exactly the fields that
    /// method compares, using String.GetHashCode, which agrees with the ordinal String.Equals. Each
    /// case starts from its own seed (1, 2 or 3), so equal field values in different cases still
    /// start from different states. Fields are folded in the reverse of the comparison order.
    /// </summary>
    internal static int HashAddressBinding(VendorAddressBinding @this, Microsoft.FSharp.Core.Unit unitVar) {
        int hash = 0;
        switch (@this.Tag) {
        case 1: {
                var _func = (VendorAddressBinding.ExplicitHardware)@this;
                hash = 1;
                // Each mixing step computes hash = -1640531527 + ((hash << 6) + (hash >> 2) +
                // fieldHash). With seed 1 and a null data type: (1 << 6) + (1 >> 2) + 0 = 64, so
                // hash becomes -1640531527 + 64 = -1640531463. Later steps overflow freely, which
                // relies on C#'s default unchecked integer arithmetic.
                hash = -1640531527 + ((((hash << 6) + (hash >> 2)) + (_func._dataType == null ? 0 : _func._dataType.GetHashCode())));
                hash = -1640531527 + ((((hash << 6) + (hash >> 2)) + (_func._isOutput ? 1 : 0)));
                hash = -1640531527 + ((((hash << 6) + (hash >> 2)) + (_func._rawAddr == null ? 0 : _func._rawAddr.GetHashCode())));
                return hash;
            }
        case 2: {
                var thisCastu = (VendorAddressBinding.AutoTemplateIo)@this;
                hash = 2;
                hash = -1640531527 + ((((hash << 6) + (hash >> 2)) + (thisCastu._dataType == null ? 0 : thisCastu._dataType.GetHashCode())));
                hash = -1640531527 + ((((hash << 6) + (hash >> 2)) + (thisCastu._isOutput ? 1 : 0)));
                // The slot index is added as a raw int with no hashing of its own. Its value
                // shifts the result directly.
                hash = -1640531527 + ((((hash << 6) + (hash >> 2)) + thisCastu._slotIdx));
                return hash;
            }
        case 3: {
                var thisCastud = (VendorAddressBinding.HmiMailboxSlot)@this;
                hash = 3;
                hash = -1640531527 + ((((hash << 6) + (hash >> 2)) + (thisCastud._dataType == null ? 0 : thisCastud._dataType.GetHashCode())));
                hash = -1640531527 + ((((hash << 6) + (hash >> 2)) + thisCastud._hmiIdx));
                return hash;
            }
        default: {
                // For any tag outside 1..3, the tag number itself is the hash. This matches
                // AddressBindingEquals treating all such values as equal.
                return @this._tag;
            }
        }
    }

    internal static bool AddressBindingEquals(VendorAddressBinding @this, VendorAddressBinding obj, Microsoft.FSharp.Core.Unit unitVar) {
        switch (@this.Tag) {
        case 1: {
                var _func = (VendorAddressBinding.ExplicitHardware)@this;
                var objTemp = (VendorAddressBinding.ExplicitHardware)obj;
                // Address first, then direction, then data type. This is the same field set
                // HashAddressBinding mixes, which keeps equal values on equal hashes.
                if (System.String.Equals(_func._rawAddr, objTemp._rawAddr)) {
                    if (_func._isOutput == objTemp._isOutput) {
                        return System.String.Equals(_func._dataType, objTemp._dataType);
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
        case 2: {
                var thisCastu = (VendorAddressBinding.AutoTemplateIo)@this;
                var thatCastu = (VendorAddressBinding.AutoTemplateIo)obj;
                // AutoTemplateIo equality needs the same slot index, direction and data type.
                if (thisCastu._slotIdx == thatCastu._slotIdx) {
                    if (thisCastu._isOutput == thatCastu._isOutput) {
                        return System.String.Equals(thisCastu._dataType, thatCastu._dataType);
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
        case 3: {
                var thisCastud = (VendorAddressBinding.HmiMailboxSlot)@this;
                var thatCastud = (VendorAddressBinding.HmiMailboxSlot)obj;
                // HmiMailboxSlot equality needs only the mailbox index and the data type.
                if (thisCastud._hmiIdx == thatCastud._hmiIdx) {
                    return System.String.Equals(thisCastud._dataType, thatCastud._dataType);
                }
                else
                    return false;
            }
        // Bindings with a tag outside 1..3 are always equal to each other.
        default: {
                return true;
            }
        }
    }

    /// <summary>
    /// Checks the two _tag fields first and returns false when they differ, so the casts below
    /// never see a mismatched case. For example, an ExplicitHardware (tag 1) against an
    /// AutoTemplateIo (tag 2) returns false before any field is read. Same-tag values then go
    /// through the same per-case checks as AddressBindingEquals.
    /// </summary>
    internal static bool AddressBindingStructurallyEquals(VendorAddressBinding @this, VendorAddressBinding obj, Microsoft.FSharp.Core.Unit unitVar) {
        int thisTag = @this._tag;
        int objTag = obj._tag;
        if (thisTag == objTag) {
            switch (@this.Tag) {
            case 1: {
                    var _func = (VendorAddressBinding.ExplicitHardware)@this;
                    var objTemp = (VendorAddressBinding.ExplicitHardware)obj;
                    if (System.String.Equals(_func._rawAddr, objTemp._rawAddr)) {
                        if (_func._isOutput == objTemp._isOutput) {
                            return System.String.Equals(_func._dataType, objTemp._dataType);
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
            case 2: {
                    var thisCastu = (VendorAddressBinding.AutoTemplateIo)@this;
                    var thatCastu = (VendorAddressBinding.AutoTemplateIo)obj;
                    if (thisCastu._slotIdx == thatCastu._slotIdx) {
                        if (thisCastu._isOutput == thatCastu._isOutput) {
                            return System.String.Equals(thisCastu._dataType, thatCastu._dataType);
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
            case 3: {
                    var thisCastud = (VendorAddressBinding.HmiMailboxSlot)@this;
                    var thatCastud = (VendorAddressBinding.HmiMailboxSlot)obj;
                    if (thisCastud._hmiIdx == thatCastud._hmiIdx) {
                        return System.String.Equals(thisCastud._dataType, thatCastud._dataType);
                    }
                    else
                        return false;
                }
            // Same-tag values outside 1..3 are equal.
            default: {
                    return true;
                }
            }
        }
        else
            return false;
    }
    /// <summary>
    /// Orders global symbols by tagComment, then tagIsHmi, then tagHmiAccess, then tagHmiCategory,
    /// then tagIsPhysicalOutput. Strings use ordinal order and bools sort false before true. The
    /// final bool difference is returned directly, so two symbols compare 0 only when all five
    /// fields match.
    /// </summary>
    internal static int CompareGlobalSyms(VendorGlobalSym @this, VendorGlobalSym obj, Microsoft.FSharp.Core.Unit unitVar) {
        int c;
        System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        c = System.String.CompareOrdinal(@this.tagComment, obj.tagComment);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int c2;
            bool thisVal = @this.tagIsHmi;
            bool thatVal = obj.tagIsHmi;
            // A symbol with tagIsHmi = false sorts before one with true when the comments are
            // equal: 0 - 1 = -1.
            c2 = (thisVal ? 1 : 0) - (thatVal ? 1 : 0);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int c3 = System.String.CompareOrdinal(@this.tagHmiAccess, obj.tagHmiAccess);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int c4 = System.String.CompareOrdinal(@this.tagHmiCategory, obj.tagHmiCategory);
                    if (c4 < 0)
                        return c4;
                    else if (c4 > 0)
                        return c4;
                    else {
                        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        bool thisVal2 = @this.tagIsPhysicalOutput;
                        bool thatVal2 = obj.tagIsPhysicalOutput;
                        // Only the physical-output flag is left to decide. Its 0/1 difference of
                        // -1, 0 or 1 is the final result.
                        c = (thisVal2 ? 1 : 0) - (thatVal2 ? 1 : 0);
                        return c;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Applies the same five keys in the same order as CompareGlobalSyms and returns identical
    /// results, without a comparer local.
    /// </summary>
    internal static int CompareGlobalSymsOrdinal(VendorGlobalSym @this, VendorGlobalSym objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        int c = System.String.CompareOrdinal(@this.tagComment, objTemp.tagComment);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            int c2;
            bool thisVal = @this.tagIsHmi;
            bool thatVal = objTemp.tagIsHmi;
            c2 = (thisVal ? 1 : 0) - (thatVal ? 1 : 0);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                int c3 = System.String.CompareOrdinal(@this.tagHmiAccess, objTemp.tagHmiAccess);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    int c4 = System.String.CompareOrdinal(@this.tagHmiCategory, objTemp.tagHmiCategory);
                    if (c4 < 0)
                        return c4;
                    else if (c4 > 0)
                        return c4;
                    else {
                        bool thisVal2 = @this.tagIsPhysicalOutput;
                        bool thatVal2 = objTemp.tagIsPhysicalOutput;
                        int c5 = (thisVal2 ? 1 : 0) - (thatVal2 ? 1 : 0);
                        return c5;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Orders bool trees. Different cases order by tag difference, so a VBAtom (tag 0) sorts before
    /// VBAnd (3) and VBOr (4). Atoms order by the _isNo flag first, then by symbol ordinal.
    /// </summary>
    internal static int CompareBoolTrees(VendorBoolTree @this, VendorBoolTree obj, Microsoft.FSharp.Core.Unit unitVar) {
        // Equal tags fall through to a field comparison. Unequal tags return the raw tag
        // difference.
        int thisTag = @this._tag;
        int objTag = obj._tag;
        if (thisTag == objTag) {
            switch (@this.Tag) {
            case 0: {
                    var _func = (VendorBoolTree.VBAtom)@this;
                    var objTemp = (VendorBoolTree.VBAtom)obj;
                    int n;
                    System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    bool thisVal = _func._isNo;
                    bool thatVal = objTemp._isNo;
                    // Atoms whose _isNo is false sort before atoms whose _isNo is true. Only atoms
                    // that agree on the flag are ordered by symbol.
                    n = (thisVal ? 1 : 0) - (thatVal ? 1 : 0);
                    if (n < 0)
                        return n;
                    else if (n > 0)
                        return n;
                    else {
                        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        return System.String.CompareOrdinal(_func._sym, objTemp._sym);
                    }
                }
            case 3: {
                    var thisCastu = (VendorBoolTree.VBAnd)@this;
                    var thatCastu = (VendorBoolTree.VBAnd)obj;
                    var comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    var thisItem = thisCastu.item;
                    var thatItem = thatCastu.item;
                    // For VBAnd, the whole ordering comes from the payload's own CompareTo, called
                    // with F#'s GenericComparer.
                    return thisItem.CompareTo((object)thatItem, comp);
                }
            case 4: {
                    var thisCastud = (VendorBoolTree.VBOr)@this;
                    var thatCastud = (VendorBoolTree.VBOr)obj;
                    System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    var thisItem = thisCastud.item;
                    var thatItem = thatCastud.item;
                    return thisItem.CompareTo((object)thatItem, comp);
                }
            // Any same-tag pair outside 0, 3 and 4 compares 0.
            default: {
                    return 0;
                }
            }
        }
        else
            return thisTag - objTag;
    }
    /// <summary>
    /// The comparer-aware form of CompareBoolTrees. It forwards comp to the VBAnd and VBOr
    /// payloads, while atoms are still compared directly on _isNo and then _sym. A null obj returns
    /// 1, so any tree sorts after null. Only obj is null-tested, while every later read goes
    /// through objTemp, so objTemp must be non-null whenever obj is.
    /// </summary>
    internal static int CompareBoolTreesWithComparer(System.Collections.IComparer comp, VendorBoolTree @this, object obj, VendorBoolTree objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        // The cast throws InvalidCastException if obj is a non-null object that is not a
        // VendorBoolTree. A null obj passes the cast and takes the else branch.
        if ((VendorBoolTree)obj != null) {
            int thisTag = @this._tag;
            int objTag = objTemp._tag;
            if (thisTag == objTag) {
                switch (@this.Tag) {
                case 0: {
                        var _func = (VendorBoolTree.VBAtom)@this;
                        var objTempu = (VendorBoolTree.VBAtom)objTemp;
                        int n;
                        bool thisVal = _func._isNo;
                        bool thatVal = objTempu._isNo;
                        n = (thisVal ? 1 : 0) - (thatVal ? 1 : 0);
                        if (n < 0)
                            return n;
                        else if (n > 0)
                            return n;
                        else {
                            return System.String.CompareOrdinal(_func._sym, objTempu._sym);
                        }
                    }
                case 3: {
                        var thisCastu = (VendorBoolTree.VBAnd)@this;
                        var thatCastu = (VendorBoolTree.VBAnd)objTemp;
                        var thisItem = thisCastu.item;
                        var thatItem = thatCastu.item;
                        return thisItem.CompareTo((object)thatItem, comp);
                    }
                case 4: {
                        var thisCastud = (VendorBoolTree.VBOr)@this;
                        var thatCastud = (VendorBoolTree.VBOr)objTemp;
                        var thisItem = thisCastud.item;
                        var thatItem = thatCastud.item;
                        return thisItem.CompareTo((object)thatItem, comp);
                    }
                default: {
                        return 0;
                    }
                }
            }
            else
                return thisTag - objTag;
        }
        else
            return 1;
    }
    /// <summary>
    /// Orders two VSysFunc2 statements by input data type, first input, second input, output data
    /// type and output symbol, all ordinally. The first nonzero CompareOrdinal result is returned
    /// as is. The Unit parameter is unused.
    /// </summary>
    internal static int CompareSysFunc2(VendorNetStmt.VSysFunc2 thisCastu, VendorNetStmt.VSysFunc2 objCastu, Microsoft.FSharp.Core.Unit unitVar) {
        int c;
        System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        c = System.String.CompareOrdinal(thisCastu._inDt, objCastu._inDt);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int c2 = System.String.CompareOrdinal(thisCastu._in1, objCastu._in1);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int c3 = System.String.CompareOrdinal(thisCastu._in2, objCastu._in2);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int c4 = System.String.CompareOrdinal(thisCastu._outDt, objCastu._outDt);
                    if (c4 < 0)
                        return c4;
                    else if (c4 > 0)
                        return c4;
                    else {
                        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        // The output symbol is the last key. Two statements compare 0 only when
                        // all five strings are ordinally equal, or are both null.
                        return System.String.CompareOrdinal(thisCastu._outSym, objCastu._outSym);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Orders user function-block calls by block name, instance name, comment, input bindings and
    /// output bindings. Both arguments are cast to VUserFbCall without a tag check, so any other
    /// statement case makes the cast throw.
    /// </summary>
    internal static int CompareUserFbCalls(VendorNetStmt @this, VendorNetStmt obj, Microsoft.FSharp.Core.Unit unitVar) {
        {
            var thisCastu = (VendorNetStmt.VUserFbCall)@this;
            var thatCastu = (VendorNetStmt.VUserFbCall)obj;
            int n;
            System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            n = System.String.CompareOrdinal(thisCastu._fbName, thatCastu._fbName);
            if (n < 0)
                return n;
            else if (n > 0)
                return n;
            else {
                comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int c = System.String.CompareOrdinal(thisCastu._instName, thatCastu._instName);
                if (c < 0)
                    return c;
                else if (c > 0)
                    return c;
                else {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int c2 = System.String.CompareOrdinal(thisCastu._comment, thatCastu._comment);
                    if (c2 < 0)
                        return c2;
                    else if (c2 > 0)
                        return c2;
                    else {
                        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        int c3;
                        var thisItem = thisCastu._inBindings;
                        var thatItem = thatCastu._inBindings;
                        // Binding lists are compared through their own CompareTo with F#'s
                        // GenericComparer. Output bindings are consulted only when the input
                        // bindings tie.
                        c3 = thisItem.CompareTo((object)thatItem, comp);
                        if (c3 < 0)
                            return c3;
                        else if (c3 > 0)
                            return c3;
                        else {
                            comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            var thisItem2 = thisCastu._outBindings;
                            var thatItem2 = thatCastu._outBindings;
                            return thisItem2.CompareTo((object)thatItem2, comp);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Gives the same five-key ordinal order as CompareSysFunc2 and the same results, without
    /// touching a comparer.
    /// </summary>
    internal static int CompareSysFunc2Ordinal(VendorNetStmt.VSysFunc2 thisCastu, VendorNetStmt.VSysFunc2 thatCastu, Microsoft.FSharp.Core.Unit unitVar) {
        int c = System.String.CompareOrdinal(thisCastu._inDt, thatCastu._inDt);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            int c2 = System.String.CompareOrdinal(thisCastu._in1, thatCastu._in1);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                int c3 = System.String.CompareOrdinal(thisCastu._in2, thatCastu._in2);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    int c4 = System.String.CompareOrdinal(thisCastu._outDt, thatCastu._outDt);
                    if (c4 < 0)
                        return c4;
                    else if (c4 > 0)
                        return c4;
                    else {
                        return System.String.CompareOrdinal(thisCastu._outSym, thatCastu._outSym);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Applies the same keys as CompareUserFbCalls, but uses the caller's comp for the two
    /// binding-list comparisons. The three string keys stay ordinal whatever comp is. The same
    /// unchecked VUserFbCall casts apply.
    /// </summary>
    internal static int CompareUserFbCallsWithComparer(System.Collections.IComparer comp, VendorNetStmt @this, VendorNetStmt objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        var thisCastu = (VendorNetStmt.VUserFbCall)@this;
        var thatCastu = (VendorNetStmt.VUserFbCall)objTemp;
        int n = System.String.CompareOrdinal(thisCastu._fbName, thatCastu._fbName);
        if (n < 0)
            return n;
        else if (n > 0)
            return n;
        else {
            int n2 = System.String.CompareOrdinal(thisCastu._instName, thatCastu._instName);
            if (n2 < 0)
                return n2;
            else if (n2 > 0)
                return n2;
            else {
                int n3 = System.String.CompareOrdinal(thisCastu._comment, thatCastu._comment);
                if (n3 < 0)
                    return n3;
                else if (n3 > 0)
                    return n3;
                else {
                    int n4;
                    var thisItem = thisCastu._inBindings;
                    var thatItem = thatCastu._inBindings;
                    // Only when the names and comments are all equal does comp come into play,
                    // here for the input bindings.
                    n4 = thisItem.CompareTo((object)thatItem, comp);
                    if (n4 < 0)
                        return n4;
                    else if (n4 > 0)
                        return n4;
                    else {
                        var thisItem2 = thisCastu._outBindings;
                        var thatItem2 = thatCastu._outBindings;
                        return thisItem2.CompareTo((object)thatItem2, comp);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Compares the body part of two specs: internal declarations, statements, logic rung count and
    /// body lines, in that order. It does not look at block number, comment, inputs, outputs or
    /// name. CompareUserFbSpecsByHeader checks the header keys first and then calls this method for
    /// the rest.
    /// </summary>
    internal static int CompareUserFbSpecs(VendorUserFbSpec @this, VendorUserFbSpec obj, Microsoft.FSharp.Core.Unit unitVar) {
        int c;
        System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        var thisItem = @this.specInternals;
        var thatItem = obj.specInternals;
        c = thisItem.CompareTo((object)thatItem, comp);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int c2;
            var thisItem2 = @this.specStmts;
            var thatItem2 = obj.specStmts;
            c2 = thisItem2.CompareTo((object)thatItem2, comp);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int c3;
                var thisVal = @this.specLogicRungs;
                var thatVal = obj.specLogicRungs;
                // The rung count is compared in overflow-free three-way form, giving -1, 0 or 1.
                c3 = (thisVal > thatVal ? 1 : 0) - (thisVal < thatVal ? 1 : 0);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    var thisItem3 = @this.specBodyLines;
                    var thatItem3 = obj.specBodyLines;
                    return thisItem3.CompareTo((object)thatItem3, comp);
                }
            }
        }
    }
    /// <summary>
    /// Orders specs by block number, then comment, inputs and outputs. When all of these tie, it
    /// continues with the body keys through CompareUserFbSpecs. For example, block numbers 10 and
    /// 12 return -1 at once without reading anything else. specName is not among the keys.
    /// </summary>
    internal static int CompareUserFbSpecsByHeader(VendorUserFbSpec @this, VendorUserFbSpec obj, Microsoft.FSharp.Core.Unit unitVar) {
        int c;
        System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int c2;
        var thisVal = @this.specBlockNumber;
        var thatVal = obj.specBlockNumber;
        c = (thisVal > thatVal ? 1 : 0) - (thisVal < thatVal ? 1 : 0);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            c2 = System.String.CompareOrdinal(@this.specComment, obj.specComment);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int c3;
                var thisItem = @this.specInputs;
                var thatItem = obj.specInputs;
                c3 = thisItem.CompareTo((object)thatItem, comp);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    var thisItem2 = @this.specOutputs;
                    var thatItem2 = obj.specOutputs;
                    int c4 = thisItem2.CompareTo((object)thatItem2, comp);
                    if (c4 < 0)
                        return c4;
                    else if (c4 > 0)
                        return c4;
                    else {
                        // Header keys are all equal here, so the body comparison decides the
                        // result. null fills the unused Unit slot.
                        return CompareUserFbSpecs(@this, obj, null);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Finishes a spec comparison started elsewhere. A positive n is returned unchanged. Any other
    /// n leads to the body keys (internals, statements, rung count, body lines), with the given
    /// comp used for the list comparisons.
    /// </summary>
    internal static int CompareUserFbSpecsTail(System.Collections.IComparer comp, VendorUserFbSpec @this, VendorUserFbSpec objTemp, int n, Microsoft.FSharp.Core.Unit unitVar) {
        if (n > 0)
            return n;
        else {
            int c;
            var thisItem = @this.specInternals;
            var thatItem = objTemp.specInternals;
            c = thisItem.CompareTo((object)thatItem, comp);
            if (c < 0)
                return c;
            else if (c > 0)
                return c;
            else {
                int c2;
                var thisItem2 = @this.specStmts;
                var thatItem2 = objTemp.specStmts;
                c2 = thisItem2.CompareTo((object)thatItem2, comp);
                if (c2 < 0)
                    return c2;
                else if (c2 > 0)
                    return c2;
                else {
                    int c3;
                    var thisVal = @this.specLogicRungs;
                    var thatVal = objTemp.specLogicRungs;
                    c3 = (thisVal > thatVal ? 1 : 0) - (thisVal < thatVal ? 1 : 0);
                    if (c3 < 0)
                        return c3;
                    else if (c3 > 0)
                        return c3;
                    else {
                        var thisItem3 = @this.specBodyLines;
                        var thatItem3 = objTemp.specBodyLines;
                        return thisItem3.CompareTo((object)thatItem3, comp);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Uses the same key order as CompareUserFbSpecsByHeader, but every list comparison goes
    /// through the caller's comp, including those in the tail. Block number and comment are
    /// compared without comp.
    /// </summary>
    internal static int CompareUserFbSpecsWithComparer(System.Collections.IComparer comp, VendorUserFbSpec @this, VendorUserFbSpec objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        int c;
        int c2;
        var thisVal = @this.specBlockNumber;
        var thatVal = objTemp.specBlockNumber;
        c = (thisVal > thatVal ? 1 : 0) - (thisVal < thatVal ? 1 : 0);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            c2 = System.String.CompareOrdinal(@this.specComment, objTemp.specComment);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                int c3;
                var thisItem = @this.specInputs;
                var thatItem = objTemp.specInputs;
                c3 = thisItem.CompareTo((object)thatItem, comp);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    var thisItem2 = @this.specOutputs;
                    var thatItem2 = objTemp.specOutputs;
                    int c4 = thisItem2.CompareTo((object)thatItem2, comp);
                    if (c4 < 0)
                        return c4;
                    else if (c4 > 0)
                        return c4;
                    else {
                        // c4 is 0 at this point, since both signed cases returned above.
                        // CompareUserFbSpecsTail therefore always goes on to the body keys.
                        return CompareUserFbSpecsTail(comp, @this, objTemp, c4, null);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Hashes a spec by folding nine fields with the same mixing step as HashAddressBinding, in
    /// reverse of the header-then-body order. List fields hash through comp. specName is mixed in
    /// last, so two specs differing only in name normally hash differently.
    /// </summary>
    internal static int HashUserFbSpec(System.Collections.IEqualityComparer comp, VendorUserFbSpec @this, Microsoft.FSharp.Core.Unit unitVar) {
        int n = 0;
        var lst = @this.specBodyLines;
        // Starting from n = 0, the shift terms are both 0, so after this line n = -1640531527 +
        // the hash of the body-lines list.
        n = -1640531527 + ((((n << 6) + (n >> 2)) + lst.GetHashCode(comp)));
        int n2 = @this.specLogicRungs;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + n2));
        var lst2 = @this.specStmts;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + lst2.GetHashCode(comp)));
        var lst3 = @this.specInternals;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + lst3.GetHashCode(comp)));
        var lst4 = @this.specOutputs;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + lst4.GetHashCode(comp)));
        var lst5 = @this.specInputs;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + lst5.GetHashCode(comp)));
        // A null comment contributes 0, the same as an empty contribution, so the hash does not
        // fail on missing comments.
        n = -1640531527 + ((((n << 6) + (n >> 2)) + (@this.specComment == null ? 0 : @this.specComment.GetHashCode())));
        int n3 = @this.specBlockNumber;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + n3));
        n = -1640531527 + ((((n << 6) + (n >> 2)) + (@this.specName == null ? 0 : @this.specName.GetHashCode())));
        return n;
    }
    /// <summary>
    /// Tests equality in the order comment, inputs, outputs, internals, statements, rung count and
    /// body lines, passing comp to every list Equals. Name and block number are not checked here.
    /// It stops at the first mismatch.
    /// </summary>
    internal static bool UserFbSpecEqualsWithComparer(VendorUserFbSpec @this, VendorUserFbSpec obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar) {
        if (System.String.Equals(@this.specComment, obj.specComment)) {
            var thisVal = @this.specInputs;
            var thatVal = obj.specInputs;
            if (thisVal.Equals((object)thatVal, comp)) {
                var thisVal2 = @this.specOutputs;
                var thatVal2 = obj.specOutputs;
                if (thisVal2.Equals((object)thatVal2, comp)) {
                    var thisVal3 = @this.specInternals;
                    var thatVal3 = obj.specInternals;
                    if (thisVal3.Equals((object)thatVal3, comp)) {
                        var thisVal4 = @this.specStmts;
                        var thatVal4 = obj.specStmts;
                        if (thisVal4.Equals((object)thatVal4, comp)) {
                            var thisVal5 = @this.specLogicRungs;
                            var thatVal5 = obj.specLogicRungs;
                            if (thisVal5 == thatVal5) {
                                var thisVal6 = @this.specBodyLines;
                                var thatVal6 = obj.specBodyLines;
                                return thisVal6.Equals((object)thatVal6, comp);
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }
        else
            return false;
    }
    /// <summary>
    /// Full equality over name, block number, comment, the four lists, rung count and body lines.
    /// The `is` test makes a null obj return false instead of throwing.
    /// </summary>
    internal static bool UserFbSpecEquals(VendorUserFbSpec @this, VendorUserFbSpec obj, Microsoft.FSharp.Core.Unit unitVar) {
        if (obj is VendorUserFbSpec) {
            if (System.String.Equals(@this.specName, obj.specName)) {
                int thisVal = @this.specBlockNumber;
                int thatVal = obj.specBlockNumber;
                if (thisVal == thatVal) {
                    if (System.String.Equals(@this.specComment, obj.specComment)) {
                        // The lists are compared with F#'s generic structural equality in its
                        // equivalence-relation mode, element by element.
                        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<VendorPinDecl>>(@this.specInputs, obj.specInputs)) {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<VendorPinDecl>>(@this.specOutputs, obj.specOutputs)) {
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<VendorLocalDecl>>(@this.specInternals, obj.specInternals)) {
                                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<VendorNetStmt>>(@this.specStmts, obj.specStmts)) {
                                        int thisVal2 = @this.specLogicRungs;
                                        int thatVal2 = obj.specLogicRungs;
                                        if (thisVal2 == thatVal2) {
                                            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<string>>(@this.specBodyLines, obj.specBodyLines);
                                        }
                                        else
                                            return false;
                                    }
                                    else
                                        return false;
                                }
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }
        else
            return false;
    }
    /// <summary>
    /// Finishes a program comparison once the earlier keys tie. A positive n is returned unchanged.
    /// Otherwise it compares minimizedRungCount, then userFbBodyRungCount, then rungReductionPct.
    /// </summary>
    internal static int CompareUserFbProgramTail(VendorUserFbProgram @this, VendorUserFbProgram obj, int n, Microsoft.FSharp.Core.Unit unitVar) {
        if (n > 0)
            return n;
        else {
            int c;
            int c2;
            System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int thisVal = @this.minimizedRungCount;
            int thatVal = obj.minimizedRungCount;
            c = (thisVal > thatVal ? 1 : 0) - (thisVal < thatVal ? 1 : 0);
            if (c < 0)
                return c;
            else if (c > 0)
                return c;
            else {
                comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int thisVal2 = @this.userFbBodyRungCount;
                int thatVal2 = obj.userFbBodyRungCount;
                c2 = (thisVal2 > thatVal2 ? 1 : 0) - (thisVal2 < thatVal2 ? 1 : 0);
                if (c2 < 0)
                    return c2;
                else if (c2 > 0)
                    return c2;
                else {
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int c3;
                    double thisVal3 = @this.rungReductionPct;
                    double thatVal3 = obj.rungReductionPct;
                    // The percentage uses an explicit three-way test. For example, 12.5 against
                    // 30.0 gives -1. Every relational test with NaN is false, so the last branch
                    // runs only when at least one side is NaN. That case is handed to F#'s generic
                    // comparison with GenericComparer.
                    if (thisVal3 < thatVal3)
                        c3 = -1;
                    else if (thisVal3 > thatVal3)
                        c3 = 1;
                    else if (thisVal3 == thatVal3)
                        c3 = 0;
                    else
                        c3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisVal3, thatVal3);
                    return c3;
                }
            }
        }
    }
    /// <summary>
    /// Orders programs by userFbs, fbInstances, mainStmts and flatRungCount, then hands off to
    /// CompareUserFbProgramTail for the remaining counts and the percentage. It does not read
    /// projectName, scanPeriodMs, globals or externalsUsed. CompareUserFbProgramsOrdinal checks
    /// those first.
    /// </summary>
    internal static int CompareUserFbPrograms(VendorUserFbProgram @this, VendorUserFbProgram obj, Microsoft.FSharp.Core.Unit unitVar) {
        int c;
        System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        var thisItem = @this.userFbs;
        var thatItem = obj.userFbs;
        c = thisItem.CompareTo((object)thatItem, comp);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int c2;
            var thisItem2 = @this.fbInstances;
            var thatItem2 = obj.fbInstances;
            c2 = thisItem2.CompareTo((object)thatItem2, comp);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int c3;
                var thisItem3 = @this.mainStmts;
                var thatItem3 = obj.mainStmts;
                c3 = thisItem3.CompareTo((object)thatItem3, comp);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    int c4;
                    comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int c5;
                    int thisVal = @this.flatRungCount;
                    int thatVal = obj.flatRungCount;
                    c5 = (thisVal > thatVal ? 1 : 0) - (thisVal < thatVal ? 1 : 0);
                    if (c5 < 0)
                        c4 = c5;
                    else if (c5 > 0)
                        c4 = c5;
                    else {
                        // c5 is 0 in this branch, so the tail always compares its own keys.
                        c4 = CompareUserFbProgramTail(@this, obj, c5, null);
                    }
                    return c4;
                }
            }
        }
    }
    /// <summary>
    /// Orders programs by projectName, then scanPeriodMs, then globals, then externalsUsed. When
    /// all four tie, it defers to CompareUserFbPrograms. The full key sequence is therefore: name,
    /// scan period, globals, externals, FB lists, statements, then the four numeric fields.
    /// </summary>
    internal static int CompareUserFbProgramsOrdinal(VendorUserFbProgram @this, VendorUserFbProgram obj, Microsoft.FSharp.Core.Unit unitVar) {
        int c;
        System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        c = System.String.CompareOrdinal(@this.projectName, obj.projectName);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int c2;
            int thisVal = @this.scanPeriodMs;
            int thatVal = obj.scanPeriodMs;
            // The scan period uses the overflow-free three-way form, so 10 against 100 gives -1.
            c2 = (thisVal > thatVal ? 1 : 0) - (thisVal < thatVal ? 1 : 0);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int c3;
                var thisItem = @this.globals;
                var thatItem = obj.globals;
                c3 = thisItem.CompareTo((object)thatItem, comp);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    int c4;
                    var thisVal2 = @this.externalsUsed;
                    var thatVal2 = obj.externalsUsed;
                    // The externals set is compared through F#'s generic comparison with
                    // GenericComparer.
                    c4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, thisVal2, thatVal2);
                    if (c4 < 0)
                        return c4;
                    else if (c4 > 0)
                        return c4;
                    else {
                        return CompareUserFbPrograms(@this, obj, null);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Compares the four numeric program fields in the order flatRungCount, minimizedRungCount,
    /// userFbBodyRungCount, rungReductionPct. The caller's comp is used only for the NaN fallback
    /// on the percentage.
    /// </summary>
    internal static int CompareUserFbProgramScalars(System.Collections.IComparer comp, VendorUserFbProgram @this, VendorUserFbProgram objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        int c;
        int c2;
        int thisVal = @this.flatRungCount;
        int thatVal = objTemp.flatRungCount;
        c = (thisVal > thatVal ? 1 : 0) - (thisVal < thatVal ? 1 : 0);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            int thisVal2 = @this.minimizedRungCount;
            int thatVal2 = objTemp.minimizedRungCount;
            c2 = (thisVal2 > thatVal2 ? 1 : 0) - (thisVal2 < thatVal2 ? 1 : 0);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                int c3;
                int thisVal3 = @this.userFbBodyRungCount;
                int thatVal3 = objTemp.userFbBodyRungCount;
                c3 = (thisVal3 > thatVal3 ? 1 : 0) - (thisVal3 < thatVal3 ? 1 : 0);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    int c4;
                    double thisVal4 = @this.rungReductionPct;
                    double thatVal4 = objTemp.rungReductionPct;
                    // Ordinary values settle here. A NaN on either side falls to the last branch,
                    // as in CompareUserFbProgramTail, but there it uses the supplied comp.
                    if (thisVal4 < thatVal4)
                        c4 = -1;
                    else if (thisVal4 > thatVal4)
                        c4 = 1;
                    else if (thisVal4 == thatVal4)
                        c4 = 0;
                    else
                        c4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisVal4, thatVal4);
                    return c4;
                }
            }
        }
    }
    /// <summary>
    /// Orders programs by externalsUsed, then userFbs, fbInstances and mainStmts, using the
    /// caller's comp throughout. When those tie, it defers to CompareUserFbProgramScalars.
    /// projectName, scanPeriodMs and globals are not among these keys.
    /// </summary>
    internal static int CompareUserFbProgramsWithComparer(System.Collections.IComparer comp, VendorUserFbProgram @this, VendorUserFbProgram objTemp, Microsoft.FSharp.Core.Unit unitVar) {
        int c;
        var thisVal = @this.externalsUsed;
        var thatVal = objTemp.externalsUsed;
        c = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisVal, thatVal);
        if (c < 0)
            return c;
        else if (c > 0)
            return c;
        else {
            int c2;
            var thisItem = @this.userFbs;
            var thatItem = objTemp.userFbs;
            c2 = thisItem.CompareTo((object)thatItem, comp);
            if (c2 < 0)
                return c2;
            else if (c2 > 0)
                return c2;
            else {
                int c3;
                var thisItem2 = @this.fbInstances;
                var thatItem2 = objTemp.fbInstances;
                c3 = thisItem2.CompareTo((object)thatItem2, comp);
                if (c3 < 0)
                    return c3;
                else if (c3 > 0)
                    return c3;
                else {
                    int c4;
                    var thisItem3 = @this.mainStmts;
                    var thatItem3 = objTemp.mainStmts;
                    c4 = thisItem3.CompareTo((object)thatItem3, comp);
                    if (c4 < 0)
                        return c4;
                    else if (c4 > 0)
                        return c4;
                    else {
                        return CompareUserFbProgramScalars(comp, @this, objTemp, null);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Folds eleven program fields with the same mixing step as the other hashes, starting from the
    /// percentage and ending with projectName. The percentage and the externals set hash through
    /// F#'s generic hashing with comp. The lists use their own GetHashCode(comp). A null project
    /// name adds 0.
    /// </summary>
    internal static int HashUserFbProgram(System.Collections.IEqualityComparer comp, VendorUserFbProgram @this, Microsoft.FSharp.Core.Unit unitVar) {
        int n = 0;
        double thisVal = @this.rungReductionPct;
        // With n starting at 0, the first step is simply -1640531527 + the percentage's hash.
        n = -1640531527 + ((((n << 6) + (n >> 2)) + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, thisVal)));
        int thisVal2 = @this.userFbBodyRungCount;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + thisVal2));
        int thisVal3 = @this.minimizedRungCount;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + thisVal3));
        int thisVal4 = @this.flatRungCount;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + thisVal4));
        var lst = @this.mainStmts;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + lst.GetHashCode(comp)));
        var lst2 = @this.fbInstances;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + lst2.GetHashCode(comp)));
        var lst3 = @this.userFbs;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + lst3.GetHashCode(comp)));
        var lst4 = @this.externalsUsed;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, lst4)));
        var lst5 = @this.globals;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + lst5.GetHashCode(comp)));
        int thisVal5 = @this.scanPeriodMs;
        n = -1640531527 + ((((n << 6) + (n >> 2)) + thisVal5));
        n = -1640531527 + ((((n << 6) + (n >> 2)) + (@this.projectName == null ? 0 : @this.projectName.GetHashCode())));
        return n;
    }
    /// <summary>
    /// Tests equality over externalsUsed, the three lists and the four numeric fields, passing comp
    /// to the set and list checks. The final percentage test uses ==, so two NaN percentages make
    /// this method return false.
    /// </summary>
    internal static bool UserFbProgramEqualsWithComparer(VendorUserFbProgram @this, VendorUserFbProgram obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar) {
        var thisVal = @this.externalsUsed;
        var thatVal = obj.externalsUsed;
        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisVal, thatVal)) {
            var thisVal2 = @this.userFbs;
            var thatVal2 = obj.userFbs;
            if (thisVal2.Equals((object)thatVal2, comp)) {
                var thisVal3 = @this.fbInstances;
                var thatVal3 = obj.fbInstances;
                if (thisVal3.Equals((object)thatVal3, comp)) {
                    var thisVal4 = @this.mainStmts;
                    var thatVal4 = obj.mainStmts;
                    if (thisVal4.Equals((object)thatVal4, comp)) {
                        var thisVal5 = @this.flatRungCount;
                        var thatVal5 = obj.flatRungCount;
                        if (thisVal5 == thatVal5) {
                            var thisVal6 = @this.minimizedRungCount;
                            var thatVal6 = obj.minimizedRungCount;
                            if (thisVal6 == thatVal6) {
                                var thisVal7 = @this.userFbBodyRungCount;
                                var thatVal7 = obj.userFbBodyRungCount;
                                if (thisVal7 == thatVal7) {
                                    var thisVal8 = @this.rungReductionPct;
                                    var thatVal8 = obj.rungReductionPct;
                                    return thisVal8 == thatVal8;
                                }
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }
        else
            return false;
    }
    /// <summary>
    /// Tests equality over the same fields as UserFbProgramEqualsWithComparer, using F#'s
    /// equivalence-relation generic equality for the set and lists. projectName, scanPeriodMs and
    /// globals are not checked.
    /// </summary>
    internal static bool UserFbProgramEquals(VendorUserFbProgram @this, VendorUserFbProgram obj, Microsoft.FSharp.Core.Unit unitVar) {
        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpSet<string>>(@this.externalsUsed, obj.externalsUsed)) {
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<VendorUserFbSpec>>(@this.userFbs, obj.userFbs)) {
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<VendorFbInstance>>(@this.fbInstances, obj.fbInstances)) {
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<VendorNetStmt>>(@this.mainStmts, obj.mainStmts)) {
                        int thisVal = @this.flatRungCount;
                        int thatVal = obj.flatRungCount;
                        if (thisVal == thatVal) {
                            int thisVal2 = @this.minimizedRungCount;
                            int thatVal2 = obj.minimizedRungCount;
                            if (thisVal2 == thatVal2) {
                                int thisVal3 = @this.userFbBodyRungCount;
                                int thatVal3 = obj.userFbBodyRungCount;
                                if (thisVal3 == thatVal3) {
                                    var thisVal4 = @this.rungReductionPct;
                                    var thatVal4 = obj.rungReductionPct;
                                    // The NaN branch makes two NaN percentages equal. For example,
                                    // NaN against NaN fails ==, IsNaN(thisVal4) is true, and
                                    // IsNaN(thatVal4) returns true. NaN against 5.0 returns false.
                                    if (thisVal4 == thatVal4) {
                                        return true;
                                    }
                                    else if (System.Double.IsNaN(thisVal4)) {
                                        return System.Double.IsNaN(thatVal4);
                                    }
                                    else
                                        return false;
                                }
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }
        else
            return false;
    }
    /// <summary>
    /// The reserved-word set is built once at type initialization and hidden from debugger variable
    /// windows. Because it uses StringComparer.OrdinalIgnoreCase, Contains("end_if") matches
    /// "END_IF", and any casing of an entry counts as reserved. Membership is exact-word only, so a
    /// string that merely contains an entry does not match.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly System.Collections.Generic.HashSet<string> ReservedWords = new System.Collections.Generic.HashSet<string>(new[] {
        "ABS", "ACOS", "ACTION", "ADD", "ALMD", "ALMA", "AND", "ANDN", "ANY", "AOI",
        "ARRAY", "ASIN", "AT", "ATAN", "BEGIN", "BIT", "BLOCK_DB", "BLOCK_FB", "BLOCK_FC", "BOOL",
        "BST", "BY", "BYTE", "CAL", "CALC", "CALCN", "CASE", "CD", "CDT", "CLK",
        "CLR", "CMP", "CONCAT", "CONFIGURATION", "CONST", "CONSTANT", "CONTINUE", "COP", "COS", "CPT",
        "CTD", "CTU", "CTUD", "CU", "CV", "D", "DATA_BLOCK", "DATE", "DATE_AND_TIME", "DB",
        "DELETE", "DINT", "DIV", "DO", "DS", "DT", "DWORD", "ELSE", "ELSIF", "EN",
        "ENABLEIN", "ENABLEOUT", "END_ACTION", "END_CASE", "END_CONFIGURATION", "END_DATA_BLOCK", "END_FOR", "END_FUNCTION", "END_FUNCTION_BLOCK", "END_IF",
        "END_LABEL", "END_ORGANIZATION_BLOCK", "END_PROGRAM", "END_REPEAT", "END_RESOURCE", "END_STEP", "END_STRUCT", "END_TRANSITION", "END_TYPE", "END_VAR",
        "END_WHILE", "ENO", "EQ", "EQU", "ET", "EXIT", "EXP", "EXPT", "FALSE", "FB",
        "FC", "F_EDGE", "F_TRIG", "FIND", "FOR", "FROM", "FUNCTION", "FUNCTION_BLOCK", "GE", "GEQ",
        "GOTO", "GRT", "GT", "IF", "IN", "INITIAL_STEP", "INOUT", "INSERT", "INT", "INTERVAL",
        "JMP", "JMPC", "JMPCN", "JSR", "L", "LABEL", "LD", "LDN", "LE", "LEFT",
        "LEN", "LEQ", "LES", "LIMIT", "LINT", "LN", "LOCAL", "LOG", "LREAL", "LT",
        "LTIME", "LWORD", "MAX", "MID", "MIN", "MOD", "MOV", "MOVE", "MSG", "MUL",
        "MUX", "N", "NE", "NEQ", "NEX", "NIL", "NON_RETAIN", "NOP", "NOT", "NXB",
        "OB", "OF", "OK", "ON", "ONS", "OR", "ORGANIZATION_BLOCK", "ORN", "OSF", "OSR",
        "OTE", "OTL", "OTU", "OUT", "P", "P_CY", "P_FIRST_RUN", "P_OFF", "P_ON", "PID",
        "PRIORITY", "PROGRAM", "PT", "PV", "Q", "Q1", "QD", "QU", "R", "R1",
        "R_EDGE", "R_TRIG", "READ_ONLY", "READ_WRITE", "REAL", "RELEASE", "REPEAT", "REPLACE", "RESOURCE", "RET",
        "RETAIN", "RETC", "RETCN", "RETURN", "RIGHT", "ROL", "ROR", "ROUTINE", "RS", "RTO",
        "RTC", "S", "S1", "SBR", "SD", "SEL", "SEMA", "SHL", "SHR", "SIN",
        "SINGLE", "SINT", "SL", "SM400", "SM401", "SM402", "SQRT", "SR", "ST", "STEP",
        "STN", "STRING", "STRUCT", "SUB", "TAG", "TAN", "TASK", "THEN", "TIME", "TIME_OF_DAY",
        "TIMER", "TO", "TOD", "TOF", "TON", "TP", "TRANSITION", "TRUE", "TYPE", "UDINT",
        "UINT", "ULINT", "UNTIL", "USINT", "VAR", "VAR_ACCESS", "VAR_CONFIG", "VAR_EXTERNAL", "VAR_GLOBAL", "VAR_IN_OUT",
        "VAR_INPUT", "VAR_OUTPUT", "VAR_TEMP", "VERSION", "VOID", "WHILE", "WITH", "WORD", "WSTRING", "XIC",
        "XIO", "XOR", "XORN"
    }, System.StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// A shared static counter, hidden from the debugger like ReservedWords. Its default value is
    /// 0, and it is a plain int field with no synchronization of its own.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int CompareCount;
}
