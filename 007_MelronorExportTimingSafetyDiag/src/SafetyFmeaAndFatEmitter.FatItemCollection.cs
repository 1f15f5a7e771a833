/*
 * Orders, hashes and compares FatItem records field by field, reads text and integers out of JSON
 * nodes, and builds the item list from a report's "fmeaRows" array. Comparison is split into
 * helpers that each handle a run of fields and pass the rest of the tie-break to the next helper.
 * Strings are compared ordinally and Links through an F# comparer. fatItems loads channel rows
 * from the IR, indexes them by id, resolves work-bound IO, and hands each JSON object in the
 * array, with its position, to a factory that builds one item.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Export.Abstractions;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class SafetyFmeaAndFatEmitter {
    /// <summary>
    /// Continues an ordering whose earlier result is passed in as n. A positive n is returned as
    /// is; otherwise AddressValue, Device2, FailureMode and Construct2 decide, in that order, and a
    /// full tie goes to CompareFatItems. When CompareLeadingFields calls this, n is never negative,
    /// because it returns negative results itself.
    /// </summary>
    internal static System.Int32 CompareStringKeys(SafetyFmeaAndFatEmitter.FatItem _arg, SafetyFmeaAndFatEmitter.FatItem obj, System.Int32 n, Unit unitVar) {
        // Only a positive n short-circuits, so a zero from the caller means "still tied" and the
        // string keys below take over.
        if (n > 0) {
            return n;
        }
        else {
            System.Int32 i;
            System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
            // Ordinal comparison gives the same order under any culture, and a null string sorts
            // before any non-null one.
            i = string.CompareOrdinal(_arg.AddressValue, obj.AddressValue);
            if (i < 0) {
                return i;
            }
            else if (i > 0) {
                return i;
            }
            else {
                comp = LanguagePrimitives.GenericComparer;
                System.Int32 i2 = string.CompareOrdinal(_arg.Device2, obj.Device2);
                if (i2 < 0) {
                    return i2;
                }
                else if (i2 > 0) {
                    return i2;
                }
                else {
                    comp = LanguagePrimitives.GenericComparer;
                    System.Int32 i3 = string.CompareOrdinal(_arg.FailureMode, obj.FailureMode);
                    if (i3 < 0) {
                        return i3;
                    }
                    else if (i3 > 0) {
                        return i3;
                    }
                    else {
                        comp = LanguagePrimitives.GenericComparer;
                        System.Int32 i4 = string.CompareOrdinal(_arg.Construct2, obj.Construct2);
                        if (i4 < 0) {
                            return i4;
                        }
                        else if (i4 > 0) {
                            return i4;
                        }
                        else {
                            // All four string keys are equal, so CompareFatItems supplies the rest
                            // of the tie-break.
                            return SafetyFmeaAndFatEmitter.CompareFatItems(_arg, obj, null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the ordering with ItemNo, then TestIdValue, Description and Links. Only a negative
    /// Links result returns here; zero or positive goes to CompareStringKeys, which returns a
    /// positive result unchanged.
    /// </summary>
    internal static System.Int32 CompareLeadingFields(SafetyFmeaAndFatEmitter.FatItem _arg, SafetyFmeaAndFatEmitter.FatItem obj, Unit unitVar) {
        System.Int32 i;
        System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
        System.Int32 item = _arg.ItemNo;
        System.Int32 item2 = obj.ItemNo;
        // Two boolean tests give the sign without subtracting the values, so extreme inputs cannot
        // overflow. For example, ItemNo 5 against 3 gives 1 − 0 = 1, and 3 against 5 gives 0 − 1 =
        // −1.
        i = ((item > item2) ? 1 : 0) - ((item < item2) ? 1 : 0);
        if (i < 0) {
            return i;
        }
        else if (i > 0) {
            return i;
        }
        else {
            comp = LanguagePrimitives.GenericComparer;
            System.Int32 i2 = string.CompareOrdinal(_arg.TestIdValue, obj.TestIdValue);
            if (i2 < 0) {
                return i2;
            }
            else if (i2 > 0) {
                return i2;
            }
            else {
                comp = LanguagePrimitives.GenericComparer;
                System.Int32 i3 = string.CompareOrdinal(_arg.Description, obj.Description);
                if (i3 < 0) {
                    return i3;
                }
                else if (i3 > 0) {
                    return i3;
                }
                else {
                    comp = LanguagePrimitives.GenericComparer;
                    FSharpList<string> other = _arg.Links;
                    FSharpList<string> obj2 = obj.Links;
                    // The F# list compares element by element with the generic comparer, and a
                    // list that is a prefix of the other sorts first. For example, ["a"] sorts
                    // before ["a";"b"].
                    System.Int32 i4 = other.CompareTo(obj2, comp);
                    // A positive or zero result is left to CompareStringKeys, which returns it
                    // when positive and otherwise compares the string keys.
                    if (i4 < 0) {
                        return i4;
                    }
                    else {
                        return SafetyFmeaAndFatEmitter.CompareStringKeys(_arg, obj, i4, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Final stage of the ordering: Detection2, InitialRpnValue, DeviceValue, ConstructValue and
    /// EvidenceCount. The last field's sign (−1, 0 or 1) is the answer, so two items equal on all
    /// five return 0.
    /// </summary>
    internal static System.Int32 CompareTailFields(SafetyFmeaAndFatEmitter.FatItem _arg, SafetyFmeaAndFatEmitter.FatItem objTemp, Unit unitVar) {
        System.Int32 i;
        System.Int32 item = _arg.Detection2;
        System.Int32 item2 = objTemp.Detection2;
        i = ((item > item2) ? 1 : 0) - ((item < item2) ? 1 : 0);
        if (i < 0) {
            return i;
        }
        else if (i > 0) {
            return i;
        }
        else {
            System.Int32 item3 = _arg.InitialRpnValue;
            System.Int32 item4 = objTemp.InitialRpnValue;
            System.Int32 i2 = ((item3 > item4) ? 1 : 0) - ((item3 < item4) ? 1 : 0);
            if (i2 < 0) {
                return i2;
            }
            else if (i2 > 0) {
                return i2;
            }
            else {
                System.Int32 i3 = string.CompareOrdinal(_arg.DeviceValue, objTemp.DeviceValue);
                if (i3 < 0) {
                    return i3;
                }
                else if (i3 > 0) {
                    return i3;
                }
                else {
                    System.Int32 i4 = string.CompareOrdinal(_arg.ConstructValue, objTemp.ConstructValue);
                    if (i4 < 0) {
                        return i4;
                    }
                    else if (i4 > 0) {
                        return i4;
                    }
                    else {
                        System.Int32 item5 = _arg.EvidenceCount;
                        System.Int32 item6 = objTemp.EvidenceCount;
                        // This is the last field, so its sign is returned directly and equal
                        // counts give 0.
                        return ((item5 > item6) ? 1 : 0) - ((item5 < item6) ? 1 : 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Middle stage: Construct2, Mitigation2, Severity2 and Occurrence2, in that order, then
    /// CompareTailFields for whatever is still tied.
    /// </summary>
    internal static System.Int32 CompareMiddleFields(SafetyFmeaAndFatEmitter.FatItem _arg, SafetyFmeaAndFatEmitter.FatItem objTemp, Unit unitVar) {
        System.Int32 i = string.CompareOrdinal(_arg.Construct2, objTemp.Construct2);
        if (i < 0) {
            return i;
        }
        else if (i > 0) {
            return i;
        }
        else {
            System.Int32 i2 = string.CompareOrdinal(_arg.Mitigation2, objTemp.Mitigation2);
            if (i2 < 0) {
                return i2;
            }
            else if (i2 > 0) {
                return i2;
            }
            else {
                System.Int32 i3;
                System.Int32 item = _arg.Severity2;
                System.Int32 item2 = objTemp.Severity2;
                i3 = ((item > item2) ? 1 : 0) - ((item < item2) ? 1 : 0);
                if (i3 < 0) {
                    return i3;
                }
                else if (i3 > 0) {
                    return i3;
                }
                else {
                    System.Int32 item3 = _arg.Occurrence2;
                    System.Int32 item4 = objTemp.Occurrence2;
                    System.Int32 i4 = ((item3 > item4) ? 1 : 0) - ((item3 < item4) ? 1 : 0);
                    if (i4 < 0) {
                        return i4;
                    }
                    else if (i4 > 0) {
                        return i4;
                    }
                    else {
                        return SafetyFmeaAndFatEmitter.CompareTailFields(_arg, objTemp, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same short-circuit as CompareStringKeys: a positive n wins. Otherwise the order is Links
    /// (using the supplied comparer), AddressValue, Device2 and FailureMode, and
    /// CompareMiddleFields continues from Construct2 onward.
    /// </summary>
    internal static System.Int32 CompareListThenKeys(System.Collections.IComparer comp, SafetyFmeaAndFatEmitter.FatItem _arg, SafetyFmeaAndFatEmitter.FatItem objTemp, System.Int32 n, Unit unitVar) {
        if (n > 0) {
            return n;
        }
        else {
            System.Int32 i;
            FSharpList<string> other = _arg.Links;
            FSharpList<string> obj = objTemp.Links;
            // The comparer is passed in rather than fixed, so the caller controls how list
            // elements are ordered.
            i = other.CompareTo(obj, comp);
            if (i < 0) {
                return i;
            }
            else if (i > 0) {
                return i;
            }
            else {
                System.Int32 i2 = string.CompareOrdinal(_arg.AddressValue, objTemp.AddressValue);
                if (i2 < 0) {
                    return i2;
                }
                else if (i2 > 0) {
                    return i2;
                }
                else {
                    System.Int32 i3 = string.CompareOrdinal(_arg.Device2, objTemp.Device2);
                    if (i3 < 0) {
                        return i3;
                    }
                    else if (i3 > 0) {
                        return i3;
                    }
                    else {
                        System.Int32 i4 = string.CompareOrdinal(_arg.FailureMode, objTemp.FailureMode);
                        if (i4 < 0) {
                            return i4;
                        }
                        else if (i4 > 0) {
                            return i4;
                        }
                        else {
                            // After FailureMode the chain carries on through the middle and tail
                            // fields, so every remaining field is reached before 0 is returned.
                            return SafetyFmeaAndFatEmitter.CompareMiddleFields(_arg, objTemp, null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Folds every field into one hash, starting from EvidenceCount and ending with ItemNo. Each
    /// step adds the constant, the field's hash and the previous value shifted left by 6 and right
    /// by 2. Both equality helpers compare only fields included here, so items they report equal
    /// get the same hash.
    /// </summary>
    internal static System.Int32 GetItemHashCode(System.Collections.IEqualityComparer comp, SafetyFmeaAndFatEmitter.FatItem _arg, Unit unitVar) {
        System.Int32 num = 0;
        // With num starting at 0, both shifts are 0. For example, EvidenceCount 2 gives
        // −1640531527 + 2 = −1640531525, which seeds the following steps.
        num = -1640531527 + (_arg.EvidenceCount + ((num << 6) + (num >> 2)));
        System.Int32 num2 = -1640531527;
        string item = _arg.ConstructValue;
        System.Int32 value;
        // A null string counts as 0, so null fields hash without throwing and all nulls hash
        // alike.
        if (item == null) {
            value = 0;
        }
        else {
            value = ((object)item).GetHashCode();
        }
        num = num2 + (value + ((num << 6) + (num >> 2)));
        System.Int32 num3 = -1640531527;
        item = _arg.DeviceValue;
        System.Int32 value2;
        if (item == null) {
            value2 = 0;
        }
        else {
            value2 = ((object)item).GetHashCode();
        }
        num = num3 + (value2 + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_arg.InitialRpnValue + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_arg.Detection2 + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_arg.Occurrence2 + ((num << 6) + (num >> 2)));
        num = -1640531527 + (_arg.Severity2 + ((num << 6) + (num >> 2)));
        System.Int32 num4 = -1640531527;
        item = _arg.Mitigation2;
        System.Int32 value3;
        if (item == null) {
            value3 = 0;
        }
        else {
            value3 = ((object)item).GetHashCode();
        }
        num = num4 + (value3 + ((num << 6) + (num >> 2)));
        System.Int32 num5 = -1640531527;
        item = _arg.Construct2;
        System.Int32 value4;
        if (item == null) {
            value4 = 0;
        }
        else {
            value4 = ((object)item).GetHashCode();
        }
        num = num5 + (value4 + ((num << 6) + (num >> 2)));
        System.Int32 num6 = -1640531527;
        item = _arg.FailureMode;
        System.Int32 value5;
        if (item == null) {
            value5 = 0;
        }
        else {
            value5 = ((object)item).GetHashCode();
        }
        num = num6 + (value5 + ((num << 6) + (num >> 2)));
        System.Int32 num7 = -1640531527;
        item = _arg.Device2;
        System.Int32 value6;
        if (item == null) {
            value6 = 0;
        }
        else {
            value6 = ((object)item).GetHashCode();
        }
        num = num7 + (value6 + ((num << 6) + (num >> 2)));
        System.Int32 num8 = -1640531527;
        item = _arg.AddressValue;
        System.Int32 value7;
        if (item == null) {
            value7 = 0;
        }
        else {
            value7 = ((object)item).GetHashCode();
        }
        num = num8 + (value7 + ((num << 6) + (num >> 2)));
        // Links is hashed through the supplied comparer, so its contribution depends on the list's
        // elements.
        num = -1640531527 + (_arg.Links.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        System.Int32 num9 = -1640531527;
        item = _arg.Description;
        System.Int32 value8;
        if (item == null) {
            value8 = 0;
        }
        else {
            value8 = ((object)item).GetHashCode();
        }
        num = num9 + (value8 + ((num << 6) + (num >> 2)));
        System.Int32 num10 = -1640531527;
        item = _arg.TestIdValue;
        System.Int32 value9;
        if (item == null) {
            value9 = 0;
        }
        else {
            value9 = ((object)item).GetHashCode();
        }
        num = num10 + (value9 + ((num << 6) + (num >> 2)));
        // ItemNo is mixed in last, so a change to it alone changes the hash by exactly that
        // difference.
        num = -1640531527 + (_arg.ItemNo + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// True only when Construct2, Mitigation2, the three integer scores, InitialRpnValue,
    /// DeviceValue, ConstructValue and EvidenceCount all match. It stops at the first mismatch.
    /// </summary>
    internal static System.Boolean EqualsSecondaryFields(SafetyFmeaAndFatEmitter.FatItem _arg, SafetyFmeaAndFatEmitter.FatItem obj, Unit unitVar) {
        // Static string.Equals compares ordinally and treats two nulls as equal, so null fields
        // need no special case.
        if (string.Equals(_arg.Construct2, obj.Construct2)) {
            if (string.Equals(_arg.Mitigation2, obj.Mitigation2)) {
                if (_arg.Severity2 == obj.Severity2) {
                    if (_arg.Occurrence2 == obj.Occurrence2) {
                        if (_arg.Detection2 == obj.Detection2) {
                            if (_arg.InitialRpnValue == obj.InitialRpnValue) {
                                if (string.Equals(_arg.DeviceValue, obj.DeviceValue)) {
                                    if (string.Equals(_arg.ConstructValue, obj.ConstructValue)) {
                                        return _arg.EvidenceCount == obj.EvidenceCount;
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Same checks as EqualsSecondaryFields with FailureMode tested first. It ignores ItemNo,
    /// TestIdValue, Description, Links, AddressValue and Device2.
    /// </summary>
    internal static System.Boolean EqualsPrimaryFields(SafetyFmeaAndFatEmitter.FatItem _arg, SafetyFmeaAndFatEmitter.FatItem obj, Unit unitVar) {
        if (string.Equals(_arg.FailureMode, obj.FailureMode)) {
            if (string.Equals(_arg.Construct2, obj.Construct2)) {
                if (string.Equals(_arg.Mitigation2, obj.Mitigation2)) {
                    if (_arg.Severity2 == obj.Severity2) {
                        if (_arg.Occurrence2 == obj.Occurrence2) {
                            if (_arg.Detection2 == obj.Detection2) {
                                if (_arg.InitialRpnValue == obj.InitialRpnValue) {
                                    if (string.Equals(_arg.DeviceValue, obj.DeviceValue)) {
                                        if (string.Equals(_arg.ConstructValue, obj.ConstructValue)) {
                                            return _arg.EvidenceCount == obj.EvidenceCount;
                                        }
                                        else {
                                            return false;
                                        }
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Gives a display string for any node. A missing node or a JSON null gives "", a JSON string
    /// gives its unquoted value, and any other node gives its serialized JSON text.
    /// </summary>
    internal static System.String nodeText(JsonNode node) {
        if (node != null) {
            JsonValueKind valueKind = node.GetValueKind();
            switch (valueKind) {
                case JsonValueKind.String:
                    return node.GetValue<string>();
                case JsonValueKind.Null:
                    return "";
                default:
                    // Numbers, booleans, objects and arrays come back as JSON text. For example, a
                    // number 42 gives "42" and an object gives text such as {"a":1}.
                    return node.ToJsonString(null);
            }
        }
        else {
            return "";
        }
    }

    /// <summary>
    /// Returns 0 for a missing node, any non-number kind (including a string such as "5"), and any
    /// number that does not parse as an Int32.
    /// </summary>
    internal static System.Int32 nodeInt(JsonNode node) {
        if (node != null ? node.GetValueKind() == JsonValueKind.Number : false) {
            System.Int32 num = 0;
            // The JSON text is parsed with integer-only, culture-invariant rules. So 7 gives 7,
            // but 3.5, 1e3 or a value beyond the Int32 range fails and falls to 0.
            if (int.TryParse(node.ToJsonString(null), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out num)) {
                return num;
            }
            else {
                return 0;
            }
        }
        else {
            return 0;
        }
    }

    /// <summary>
    /// Linear membership test on an F# list using ordinal equality. Despite the name, it matches
    /// whole strings only, not prefixes, and an empty list gives false.
    /// </summary>
    internal static System.Boolean ContainsPrefix<T>(System.String prefix, T e, FSharpList<string> xs1) {
        while (true) {
            // The empty F# list is the only node whose tail is null, so this test marks the end of
            // the walk.
            if (xs1.TailOrNull != null) {
                FSharpList<string> item = xs1;
                FSharpList<string> tailOrNull = item.TailOrNull;
                System.String headOrDefault = item.HeadOrDefault;
                if (string.Equals(prefix, headOrDefault)) {
                    return true;
                }
                else {
                    System.String prefix2 = prefix;
                    // e is never read; it is only carried through each loop pass unchanged.
                    T value = e;
                    xs1 = tailOrNull;
                    e = value;
                    prefix = prefix2;
                }
            }
            else {
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// Maps a construct string to its kind. The kind is the text before the first ':', kept only
    /// when it appears in fatKinds; otherwise the kind is "OTHER".
    /// </summary>
    internal static System.String kindOf(System.String construct) {
        // The first segment is the whole string when there is no colon. For example, "IO:Pump1"
        // gives "IO", "IO" gives "IO", and "" gives "". A null construct throws here.
        System.String kind = construct.Split(':', StringSplitOptions.None)[0];
        // The kind is passed twice only because the helper's unused second argument is generic.
        if (SafetyFmeaAndFatEmitter.ContainsPrefix<System.String>(kind, kind, fatKinds)) {
            return kind;
        }
        else {
            return "OTHER";
        }
    }

    /// <summary>
    /// Same ordinal walk as ContainsPrefix: true at the first element equal to o, false on the
    /// empty list. e is passed along unread.
    /// </summary>
    internal static System.Boolean ContainsText<T>(System.String o, T e, FSharpList<string> xs1) {
        while (true) {
            if (xs1.TailOrNull != null) {
                FSharpList<string> item = xs1;
                FSharpList<string> tailOrNull = item.TailOrNull;
                System.String headOrDefault = item.HeadOrDefault;
                if (string.Equals(o, headOrDefault)) {
                    return true;
                }
                else {
                    System.String item2 = o;
                    T value = e;
                    xs1 = tailOrNull;
                    e = value;
                    o = item2;
                }
            }
            else {
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// Identical walk again: true at the first element equal to value, false once the list runs
    /// out.
    /// </summary>
    internal static System.Boolean ContainsValue2<T>(System.String value, T e, FSharpList<string> xs1) {
        while (true) {
            if (xs1.TailOrNull != null) {
                FSharpList<string> item = xs1;
                FSharpList<string> tailOrNull = item.TailOrNull;
                System.String headOrDefault = item.HeadOrDefault;
                if (string.Equals(value, headOrDefault)) {
                    return true;
                }
                else {
                    System.String value2 = value;
                    T value3 = e;
                    xs1 = tailOrNull;
                    e = value3;
                    value = value2;
                }
            }
            else {
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps the channel rows accepted by the RowBoundToWorkIds predicate built from workIds,
    /// projects each one with AddressSelector, and drops repeats. Distinct keeps the first
    /// occurrence of each value in list order.
    /// </summary>
    internal static FSharpList<string> boundAddresses(FSharpList<IoChannelPlan.IoChannelRow> channels, FSharpList<string> workIds) {
        return ListModule.Distinct(ListModule.Map(AddressSelector.Instance, ListModule.Filter(new RowBoundToWorkIds(workIds), channels)));
    }

    /// <summary>
    /// Builds one FatItem for each object in report["fmeaRows"]. The channel list, the id-to-row
    /// map and the resolved work-bound IO map are all computed once and shared by every call of the
    /// factory.
    /// </summary>
    internal static FSharpList<SafetyFmeaAndFatEmitter.FatItem> fatItems(ControlProjectIr ir, JsonObject report) {
        FSharpList<IoChannelPlan.IoChannelRow> list = IoChannelPlan.channelsWithResolvedOwners(ir);
        // Map.ofList keeps the last row for a repeated id, so a later row replaces an earlier one
        // with the same key.
        FSharpMap<string, IoChannelPlan.IoChannelRow> rowsById = MapModule.OfList(ListModule.Map(IdRowTupler.Instance, list));
        FSharpMap<string, System.Tuple<FSharpList<string>, FSharpList<string>>> map = IoChannelPlan.resolveWorkBoundIo(ir);
        // The indexer yields null when the property is absent, and the cast below then fails, so a
        // missing or non-array "fmeaRows" gives an empty list.
        JsonNode jsonNode = ((JsonNode)report)["fmeaRows"];
        JsonArray jsonArray = jsonNode as JsonArray;
        if (jsonArray != null) {
            JsonArray array = jsonArray;
            // Choose drops the elements that JsonObjectCaster rejects before MapIndexed numbers
            // them. The indices run 0, 1, 2… over the kept elements only. ToList forces the lazy
            // sequence once, and that is when the factory runs.
            return SeqModule.ToList(SeqModule.MapIndexed(new FatItemFactory(list, rowsById, map), SeqModule.Choose(JsonObjectCaster.Instance, array)));
        }
        else {
            return FSharpList<SafetyFmeaAndFatEmitter.FatItem>.Empty;
        }
    }
}
