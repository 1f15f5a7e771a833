/*
 * Compares, hashes and tests equality of AlarmEntry records field by field, with each method
 * covering one run of fields and handing ties on to the next. There are two comparison chains. One
 * enters at CompareIdentityFields with an earlier result and starts at code. The other enters at
 * CompareIdentityFieldsFast and starts at alarmId. After that, both visit the remaining fields in
 * the same order and end at recoveryGuideEn. Strings are compared ordinally and watchdogMs
 * numerically, so the order follows UTF-16 code units rather than culture rules. ComputeHashCode
 * mixes all 23 fields, and the Equals methods check ordinal equality over the later runs of
 * fields.
 */
using System;
using Melronor.Export.HmiScada;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AlarmExport;

/// <summary>
/// Holds only static helpers. Each method receives both entries explicitly and also takes an F#
/// Unit argument that it never reads; callers within this class pass null for it.
/// </summary>
internal static class AlarmEntryOrdering
{
    /// <summary>
    /// Holds 20 column names in a fixed order. Their relative order matches the order in which the
    /// comparison chains visit the matching fields. There is no entry for severity, sourceName or
    /// reason.
    /// </summary>
    internal static readonly FSharpList<string> FieldNames;

    internal static int LastSortIndex;

    /// <summary>
    /// The runtime runs this once before the class is first used, so FieldNames is already filled
    /// when any member is read.
    /// </summary>
    static AlarmEntryOrdering()
    {
        // ListModule.OfArray builds an immutable F# list from the array, so the list's order is
        // exactly the array's order.
        FieldNames = ListModule.OfArray(new[]
        {
            "AlarmId",
            "Code",
            "Kind",
            "Group",
            "WorkId",
            "QualifiedId",
            "System",
            "Flow",
            "DiAddress",
            "DoAddress",
            "PeerWorkId",
            "PeerDiAddress",
            "WatchdogMs",
            "SourceExpr",
            "TriggerRole",
            "TriggerSymbol",
            "Message_KO",
            "Message_EN",
            "RecoveryGuide_KO",
            "RecoveryGuide_EN"
        });
    }

    /// <summary>
    /// Compares the last five text fields in order: triggerSymbol, messageKo, messageEn,
    /// recoveryGuideKo, recoveryGuideEn. The first non-zero result wins, and 0 means all five are
    /// equal.
    /// </summary>
    internal static int CompareTextTail(AlarmEntry @this, AlarmEntry obj, Unit unitVar)
    {
        int num;
        // CompareOrdinal accepts null: two nulls compare equal, and null sorts before any non-null
        // string, so a missing text never throws here.
        num = string.CompareOrdinal(@this.triggerSymbol, obj.triggerSymbol);
        // Passing both the check num >= 0 and the check num <= 0 means num is 0, so the chain
        // moves to the next field. A negative result returns at the outer branch, and a positive
        // one returns at the inner branch.
        if (num >= 0)
        {
            if (num <= 0)
            {
                int num2;
                num2 = string.CompareOrdinal(@this.messageKo, obj.messageKo);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        int num3;
                        num3 = string.CompareOrdinal(@this.messageEn, obj.messageEn);
                        if (num3 >= 0)
                        {
                            if (num3 <= 0)
                            {
                                int num4;
                                num4 = string.CompareOrdinal(@this.recoveryGuideKo, obj.recoveryGuideKo);
                                if (num4 >= 0)
                                {
                                    if (num4 <= 0)
                                    {
                                        // The raw CompareOrdinal value is returned, not clamped to
                                        // -1/0/1, so callers should test only its sign. For "a"
                                        // against "c" it can be -2.
                                        return string.CompareOrdinal(@this.recoveryGuideEn, obj.recoveryGuideEn);
                                    }
                                    return num4;
                                }
                                return num4;
                            }
                            return num3;
                        }
                        return num3;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Orders by watchdogMs, then sourceExpr, reason and triggerRole, and hands a full tie on to
    /// CompareTextTail. No severity field is compared here.
    /// </summary>
    internal static int CompareSeverityThenText(AlarmEntry @this, AlarmEntry obj, Unit unitVar)
    {
        int num;
        int num2 = @this.watchdogMs;
        int num3 = obj.watchdogMs;
        int num4;
        // Gives -1, 0 or 1 by taking one boolean from the other. For 500 against 1000 it is 0 - 1
        // = -1. Plain subtraction could overflow, for example int.MinValue - 1, and so give the
        // wrong sign.
        num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
        if (num >= 0)
        {
            if (num <= 0)
            {
                // num2 held watchdogMs until now and is reused for the sourceExpr result. The
                // watchdog result is already in num.
                num2 = string.CompareOrdinal(@this.sourceExpr, obj.sourceExpr);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        num4 = string.CompareOrdinal(@this.reason, obj.reason);
                        if (num4 >= 0)
                        {
                            if (num4 <= 0)
                            {
                                int num5 = string.CompareOrdinal(@this.triggerRole, obj.triggerRole);
                                if (num5 >= 0)
                                {
                                    if (num5 <= 0)
                                    {
                                        // Reached only when watchdogMs and the three strings above
                                        // are all equal.
                                        return CompareTextTail(@this, obj, null);
                                    }
                                    return num5;
                                }
                                return num5;
                            }
                            return num4;
                        }
                        return num4;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Continues a comparison whose previous step (flowName, from CompareAddressFields) produced n.
    /// A positive n is returned at once. Any other n falls through to diAddress, doAddress,
    /// peerWorkId and peerDiAddress, then CompareSeverityThenText.
    /// </summary>
    internal static int CompareRoutingFields(AlarmEntry @this, AlarmEntry obj, int n, Unit unitVar)
    {
        // A negative n is not returned here but is overwritten by the next comparison. This is why
        // the caller must return negative results itself before calling.
        if (n > 0)
        {
            return n;
        }
        int num;
        num = string.CompareOrdinal(@this.diAddress, obj.diAddress);
        if (num >= 0)
        {
            if (num <= 0)
            {
                int num2;
                num2 = string.CompareOrdinal(@this.doAddress, obj.doAddress);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        int num3;
                        num3 = string.CompareOrdinal(@this.peerWorkId, obj.peerWorkId);
                        if (num3 >= 0)
                        {
                            if (num3 <= 0)
                            {
                                int num4 = string.CompareOrdinal(@this.peerDiAddress, obj.peerDiAddress);
                                if (num4 >= 0)
                                {
                                    if (num4 <= 0)
                                    {
                                        // All four routing fields are equal, so the order is
                                        // settled by watchdogMs and the text fields.
                                        return CompareSeverityThenText(@this, obj, null);
                                    }
                                    return num4;
                                }
                                return num4;
                            }
                            return num3;
                        }
                        return num3;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Compares workId, qualifiedId, sourceName, systemName and flowName in that order, then
    /// continues through CompareRoutingFields.
    /// </summary>
    internal static int CompareAddressFields(AlarmEntry @this, AlarmEntry obj, Unit unitVar)
    {
        int num;
        num = string.CompareOrdinal(@this.workId, obj.workId);
        if (num >= 0)
        {
            if (num <= 0)
            {
                int num2;
                num2 = string.CompareOrdinal(@this.qualifiedId, obj.qualifiedId);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        int num3;
                        num3 = string.CompareOrdinal(@this.sourceName, obj.sourceName);
                        if (num3 >= 0)
                        {
                            if (num3 <= 0)
                            {
                                int num4;
                                num4 = string.CompareOrdinal(@this.systemName, obj.systemName);
                                if (num4 >= 0)
                                {
                                    if (num4 <= 0)
                                    {
                                        int num5 = string.CompareOrdinal(@this.flowName, obj.flowName);
                                        // The flowName result is split by sign. Negative returns
                                        // here. Zero or positive goes to CompareRoutingFields,
                                        // which returns a positive value unchanged and goes on
                                        // past a zero. Example: "Line1" against "Line2" returns a
                                        // negative value here, while "Line2" against "Line1" is
                                        // returned by CompareRoutingFields.
                                        if (num5 < 0)
                                        {
                                            return num5;
                                        }
                                        return CompareRoutingFields(@this, obj, num5, null);
                                    }
                                    return num4;
                                }
                                return num4;
                            }
                            return num3;
                        }
                        return num3;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Starts the first chain from an earlier result n. A positive n wins immediately. Otherwise
    /// code, kind, severity and group are compared before CompareAddressFields takes over. As in
    /// CompareRoutingFields, a negative n is not kept, so the caller must return it itself.
    /// </summary>
    internal static int CompareIdentityFields(AlarmEntry @this, AlarmEntry obj, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }
        int num;
        num = string.CompareOrdinal(@this.code, obj.code);
        if (num >= 0)
        {
            if (num <= 0)
            {
                int num2;
                num2 = string.CompareOrdinal(@this.kind, obj.kind);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        int num3;
                        num3 = string.CompareOrdinal(@this.severity, obj.severity);
                        if (num3 >= 0)
                        {
                            if (num3 <= 0)
                            {
                                int num4 = string.CompareOrdinal(@this.group, obj.group);
                                if (num4 >= 0)
                                {
                                    if (num4 <= 0)
                                    {
                                        // Reached only when code, kind, severity and group all
                                        // match ordinally.
                                        return CompareAddressFields(@this, obj, null);
                                    }
                                    return num4;
                                }
                                return num4;
                            }
                            return num3;
                        }
                        return num3;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Compares the same five fields in the same order as CompareTextTail and returns the same
    /// values. It is the last step of the chain that starts at CompareIdentityFieldsFast.
    /// </summary>
    internal static int CompareTextTailFast(AlarmEntry @this, AlarmEntry objTemp, Unit unitVar)
    {
        int num;
        num = string.CompareOrdinal(@this.triggerSymbol, objTemp.triggerSymbol);
        if (num >= 0)
        {
            if (num <= 0)
            {
                int num2;
                num2 = string.CompareOrdinal(@this.messageKo, objTemp.messageKo);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        int num3;
                        num3 = string.CompareOrdinal(@this.messageEn, objTemp.messageEn);
                        if (num3 >= 0)
                        {
                            if (num3 <= 0)
                            {
                                int num4;
                                num4 = string.CompareOrdinal(@this.recoveryGuideKo, objTemp.recoveryGuideKo);
                                if (num4 >= 0)
                                {
                                    if (num4 <= 0)
                                    {
                                        return string.CompareOrdinal(@this.recoveryGuideEn, objTemp.recoveryGuideEn);
                                    }
                                    return num4;
                                }
                                return num4;
                            }
                            return num3;
                        }
                        return num3;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Takes the peerDiAddress result from CompareMessageFields as n. A positive n is returned at
    /// once. Zero moves on to watchdogMs, sourceExpr, reason and triggerRole, then
    /// CompareTextTailFast.
    /// </summary>
    internal static int CompareSeverityThenTextFast(AlarmEntry @this, AlarmEntry objTemp, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }
        int num;
        int num2 = @this.watchdogMs;
        int num3 = objTemp.watchdogMs;
        int num4;
        // Same overflow-free sign trick as in CompareSeverityThenText: 1000 against 500 gives 1 -
        // 0 = 1.
        num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
        if (num >= 0)
        {
            if (num <= 0)
            {
                num2 = string.CompareOrdinal(@this.sourceExpr, objTemp.sourceExpr);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        num4 = string.CompareOrdinal(@this.reason, objTemp.reason);
                        if (num4 >= 0)
                        {
                            if (num4 <= 0)
                            {
                                int num5 = string.CompareOrdinal(@this.triggerRole, objTemp.triggerRole);
                                if (num5 >= 0)
                                {
                                    if (num5 <= 0)
                                    {
                                        return CompareTextTailFast(@this, objTemp, null);
                                    }
                                    return num5;
                                }
                                return num5;
                            }
                            return num4;
                        }
                        return num4;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Covers flowName, diAddress, doAddress, peerWorkId and peerDiAddress for the chain that
    /// starts at alarmId. Its flowName check comes after systemName in CompareAddressFieldsFast, so
    /// the overall field order matches the first chain.
    /// </summary>
    internal static int CompareMessageFields(AlarmEntry @this, AlarmEntry objTemp, Unit unitVar)
    {
        int num;
        num = string.CompareOrdinal(@this.flowName, objTemp.flowName);
        if (num >= 0)
        {
            if (num <= 0)
            {
                int num2;
                num2 = string.CompareOrdinal(@this.diAddress, objTemp.diAddress);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        int num3;
                        num3 = string.CompareOrdinal(@this.doAddress, objTemp.doAddress);
                        if (num3 >= 0)
                        {
                            if (num3 <= 0)
                            {
                                int num4;
                                num4 = string.CompareOrdinal(@this.peerWorkId, objTemp.peerWorkId);
                                if (num4 >= 0)
                                {
                                    if (num4 <= 0)
                                    {
                                        int num5 = string.CompareOrdinal(@this.peerDiAddress, objTemp.peerDiAddress);
                                        // A negative peerDiAddress result is returned here. Zero
                                        // or positive is passed on as n, and
                                        // CompareSeverityThenTextFast returns a positive n
                                        // unchanged.
                                        if (num5 < 0)
                                        {
                                            return num5;
                                        }
                                        return CompareSeverityThenTextFast(@this, objTemp, num5, null);
                                    }
                                    return num4;
                                }
                                return num4;
                            }
                            return num3;
                        }
                        return num3;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Receives the group result as n from CompareIdentityFieldsFast. A positive n is returned.
    /// Zero goes on to workId, qualifiedId, sourceName and systemName, then CompareMessageFields.
    /// </summary>
    internal static int CompareAddressFieldsFast(AlarmEntry @this, AlarmEntry objTemp, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }
        int num;
        num = string.CompareOrdinal(@this.workId, objTemp.workId);
        if (num >= 0)
        {
            if (num <= 0)
            {
                int num2;
                num2 = string.CompareOrdinal(@this.qualifiedId, objTemp.qualifiedId);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        int num3;
                        num3 = string.CompareOrdinal(@this.sourceName, objTemp.sourceName);
                        if (num3 >= 0)
                        {
                            if (num3 <= 0)
                            {
                                int num4;
                                num4 = string.CompareOrdinal(@this.systemName, objTemp.systemName);
                                if (num4 >= 0)
                                {
                                    if (num4 <= 0)
                                    {
                                        return CompareMessageFields(@this, objTemp, null);
                                    }
                                    return num4;
                                }
                                return num4;
                            }
                            return num3;
                        }
                        return num3;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Entry point of the comparison chain that covers every field. It starts with alarmId, so two
    /// entries compare as 0 only when all 23 fields are ordinally equal and watchdogMs matches.
    /// </summary>
    internal static int CompareIdentityFieldsFast(AlarmEntry @this, AlarmEntry objTemp, Unit unitVar)
    {
        int num;
        // alarmId is checked first, so it decides the order whenever it differs, whatever the
        // other fields hold.
        num = string.CompareOrdinal(@this.alarmId, objTemp.alarmId);
        if (num >= 0)
        {
            if (num <= 0)
            {
                int num2;
                num2 = string.CompareOrdinal(@this.code, objTemp.code);
                if (num2 >= 0)
                {
                    if (num2 <= 0)
                    {
                        int num3 = string.CompareOrdinal(@this.kind, objTemp.kind);
                        if (num3 >= 0)
                        {
                            if (num3 <= 0)
                            {
                                int num4 = string.CompareOrdinal(@this.severity, objTemp.severity);
                                if (num4 >= 0)
                                {
                                    if (num4 <= 0)
                                    {
                                        // Group results are split by sign. For group "A" against
                                        // "B" the negative value returns here. For "B" against "A"
                                        // the positive value is returned by
                                        // CompareAddressFieldsFast at its first check.
                                        int num5 = string.CompareOrdinal(@this.group, objTemp.group);
                                        if (num5 < 0)
                                        {
                                            return num5;
                                        }
                                        return CompareAddressFieldsFast(@this, objTemp, num5, null);
                                    }
                                    return num4;
                                }
                                return num4;
                            }
                            return num3;
                        }
                        return num3;
                    }
                    return num2;
                }
                return num2;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Builds one int from all 23 fields. It starts at 0 and folds the fields in reverse of the
    /// comparison order, from recoveryGuideEn to alarmId. Each step adds the field's hash and a
    /// shifted copy of the running value to a fixed constant.
    /// </summary>
    internal static int ComputeHashCode(AlarmEntry @this, Unit unitVar)
    {
        int num = 0;
        // A null string contributes 0. Arithmetic wraps, and >> is an arithmetic shift, so
        // negative values keep their sign. Example: if recoveryGuideEn is null, num becomes
        // -1640531527. If recoveryGuideKo is also null, the next step computes (num << 6) =
        // -1914802624 and (num >> 2) = -410132882. Their sum wraps to 1970031790, and adding the
        // constant gives 329500263.
        num = -1640531527 + ((@this.recoveryGuideEn?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.recoveryGuideKo?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.messageEn?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.messageKo?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.triggerSymbol?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.triggerRole?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.reason?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.sourceExpr?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        // watchdogMs is an int and cannot be null, so it is added directly without a null check.
        num = -1640531527 + ((@this.watchdogMs + ((num << 6) + (num >> 2))));
        num = -1640531527 + ((@this.peerDiAddress?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.peerWorkId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.doAddress?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.diAddress?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.flowName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.systemName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.sourceName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.qualifiedId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.workId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.group?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.severity?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.kind?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.code?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        // alarmId is folded last, so it goes through the fewest shifts of any field.
        num = -1640531527 + ((@this.alarmId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Ordinal equality over watchdogMs and the eight trailing text fields, stopping at the first
    /// mismatch. Two nulls are equal, and a null never equals a non-null, so no field can throw.
    /// </summary>
    internal static bool EqualsTextTail(AlarmEntry @this, AlarmEntry obj, Unit unitVar)
    {
        if (@this.watchdogMs == obj.watchdogMs)
        {
            if (string.Equals(@this.sourceExpr, obj.sourceExpr))
            {
                if (string.Equals(@this.reason, obj.reason))
                {
                    if (string.Equals(@this.triggerRole, obj.triggerRole))
                    {
                        if (string.Equals(@this.triggerSymbol, obj.triggerSymbol))
                        {
                            if (string.Equals(@this.messageKo, obj.messageKo))
                            {
                                if (string.Equals(@this.messageEn, obj.messageEn))
                                {
                                    if (string.Equals(@this.recoveryGuideKo, obj.recoveryGuideKo))
                                    {
                                        return string.Equals(@this.recoveryGuideEn, obj.recoveryGuideEn);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Checks workId through peerDiAddress, nine fields in comparison order, and then
    /// EqualsTextTail. Together they cover every field from workId to the end.
    /// </summary>
    internal static bool EqualsAddressFields(AlarmEntry @this, AlarmEntry obj, Unit unitVar)
    {
        if (string.Equals(@this.workId, obj.workId))
        {
            if (string.Equals(@this.qualifiedId, obj.qualifiedId))
            {
                if (string.Equals(@this.sourceName, obj.sourceName))
                {
                    if (string.Equals(@this.systemName, obj.systemName))
                    {
                        if (string.Equals(@this.flowName, obj.flowName))
                        {
                            if (string.Equals(@this.diAddress, obj.diAddress))
                            {
                                if (string.Equals(@this.doAddress, obj.doAddress))
                                {
                                    if (string.Equals(@this.peerWorkId, obj.peerWorkId))
                                    {
                                        if (string.Equals(@this.peerDiAddress, obj.peerDiAddress))
                                        {
                                            // Reached only after all nine address and routing
                                            // strings match exactly.
                                            return EqualsTextTail(@this, obj, null);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Checks peerDiAddress first, then the same fields as EqualsTextTail written out inline.
    /// Together these cover peerDiAddress to the end.
    /// </summary>
    internal static bool EqualsSeverityThenText(AlarmEntry @this, AlarmEntry obj, Unit unitVar)
    {
        if (string.Equals(@this.peerDiAddress, obj.peerDiAddress))
        {
            if (@this.watchdogMs == obj.watchdogMs)
            {
                if (string.Equals(@this.sourceExpr, obj.sourceExpr))
                {
                    if (string.Equals(@this.reason, obj.reason))
                    {
                        if (string.Equals(@this.triggerRole, obj.triggerRole))
                        {
                            if (string.Equals(@this.triggerSymbol, obj.triggerSymbol))
                            {
                                if (string.Equals(@this.messageKo, obj.messageKo))
                                {
                                    if (string.Equals(@this.messageEn, obj.messageEn))
                                    {
                                        if (string.Equals(@this.recoveryGuideKo, obj.recoveryGuideKo))
                                        {
                                            return string.Equals(@this.recoveryGuideEn, obj.recoveryGuideEn);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Checks group, then workId through peerWorkId, and ends in EqualsSeverityThenText. It
    /// therefore covers every field from group to recoveryGuideEn; alarmId, code, kind and severity
    /// are not checked here. Because both use ordinal rules, these checks return true exactly when
    /// the comparison chain over the same fields gives 0.
    /// </summary>
    internal static bool EqualsIdentityFields(AlarmEntry @this, AlarmEntry obj, Unit unitVar)
    {
        if (string.Equals(@this.group, obj.group))
        {
            if (string.Equals(@this.workId, obj.workId))
            {
                if (string.Equals(@this.qualifiedId, obj.qualifiedId))
                {
                    if (string.Equals(@this.sourceName, obj.sourceName))
                    {
                        if (string.Equals(@this.systemName, obj.systemName))
                        {
                            if (string.Equals(@this.flowName, obj.flowName))
                            {
                                if (string.Equals(@this.diAddress, obj.diAddress))
                                {
                                    if (string.Equals(@this.doAddress, obj.doAddress))
                                    {
                                        if (string.Equals(@this.peerWorkId, obj.peerWorkId))
                                        {
                                            // peerDiAddress is left for EqualsSeverityThenText,
                                            // which checks it first, so each field is checked only
                                            // once.
                                            return EqualsSeverityThenText(@this, obj, null);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }
}
