/*
 * Provides structural equality, ordering and hashing for the call lifecycle's immutable records,
 * plus the small helpers that drive the lifecycle itself. Each Compare helper orders two values by
 * a fixed list of fields and returns the first non-zero result. Each Equals helper checks fields
 * in turn and stops at the first mismatch. Each Hash helper folds the same fields that its Equals
 * checks into one running integer. The lifecycle helpers throw InvalidOperationException as "code:
 * message" when a check fails, name and classify phases, derive a call's execution id from a
 * SHA-256 digest, and close an entry. Closing an entry returns a new State and Entry instead of
 * changing the ones passed in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>Runtime-owned call lifecycle over owned result receipts.</summary>
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class SilsCallLifecycle
{
    /// <summary>
    /// Public limit, fixed at 65536. Because it is a const, any assembly that references it
    /// compiles the value in, so changing it needs those callers rebuilt.
    /// </summary>
    [global::Microsoft.FSharp.Core.LiteralAttribute()]
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public const int maxRetainedRecords = 65536;

    /// <summary>
    /// Orders requests by targetWorkId, then deviceId4, deviceEpoch, issue and finally the
    /// allowedHandoffFromTargets set, returning at the first key that differs. callId, callerWorkId
    /// and callerExecId are not keys here, so two requests that differ only in those compare as 0
    /// even though EqualsRequest tells them apart.
    /// </summary>
    internal static int CompareRequests(global::Melronor.Runtime.SilsCallLifecycle.Request @this, global::Melronor.Runtime.SilsCallLifecycle.Request obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        int flag;
        var comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        // CompareOrdinal compares raw UTF-16 code units, so the order does not depend on culture.
        // Its result can be any negative or positive int, not just -1 or 1, so callers must test
        // only its sign.
        flag = String.CompareOrdinal(@this.targetWorkId, obj.targetWorkId);

        if (flag < 0)
        {
            return flag;
        }
        else if (flag > 0)
        {
            return flag;
        }
        else
        {
            comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            var num = String.CompareOrdinal(@this.deviceId4, obj.deviceId4);

            if (num < 0)
            {
                return num;
            }
            else if (num > 0)
            {
                return num;
            }
            else
            {
                comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int num2;
                var num3 = @this.deviceEpoch;
                var num4 = obj.deviceEpoch;
                // (a > b) - (a < b) gives exactly -1, 0 or 1 without subtracting the two longs, so
                // it cannot overflow. For example, epochs 3 and 5 give 0 - 1 = -1.
                num2 = (num3 > num4 ? 1 : 0) - (num3 < num4 ? 1 : 0);

                if (num2 < 0)
                {
                    return num2;
                }
                else if (num2 > 0)
                {
                    return num2;
                }
                else
                {
                    comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int num5;
                    var flag2 = @this.issue;
                    var flag3 = obj.issue;
                    // False sorts before true: issue false against true gives 0 - 1 = -1.
                    num5 = (flag2 ? 1 : 0) - (flag3 ? 1 : 0);

                    if (num5 < 0)
                    {
                        return num5;
                    }
                    else if (num5 > 0)
                    {
                        return num5;
                    }
                    else
                    {
                        // The set is compared only when every scalar key ties, using the F#
                        // generic comparer rather than a caller-supplied one.
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpSet<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.allowedHandoffFromTargets, obj.allowedHandoffFromTargets);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same key order as CompareRequests, but the caller's comparer is passed to the final
    /// set comparison, so a custom comparer changes only how that last field is ordered.
    /// </summary>
    internal static int CompareRequestsWith(global::System.Collections.IComparer comp, global::Melronor.Runtime.SilsCallLifecycle.Request @this, global::Melronor.Runtime.SilsCallLifecycle.Request objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        int flag = String.CompareOrdinal(@this.targetWorkId, objTemp.targetWorkId);

        if (flag < 0)
        {
            return flag;
        }
        else if (flag > 0)
        {
            return flag;
        }
        else
        {
            int flag2 = String.CompareOrdinal(@this.deviceId4, objTemp.deviceId4);

            if (flag2 < 0)
            {
                return flag2;
            }
            else if (flag2 > 0)
            {
                return flag2;
            }
            else
            {
                int flag3;
                var num = @this.deviceEpoch;
                var num2 = objTemp.deviceEpoch;
                // This parses as num > num2 ? 1 : (0 - (num < num2 ? 1 : 0)), so it still yields
                // 1, -1 or 0. For example, epochs 2 and 9 give 0 - 1 = -1.
                flag3 = num > num2 ? 1 : 0 - (num < num2 ? 1 - 0 : 0);

                if (flag3 < 0)
                {
                    return flag3;
                }
                else if (flag3 > 0)
                {
                    return flag3;
                }
                else
                {
                    int flag4;
                    var flag5 = @this.issue;
                    var flag6 = objTemp.issue;
                    flag4 = (flag5 ? 1 : 0) - (flag6 ? 1 : 0);

                    if (flag4 < 0)
                    {
                        return flag4;
                    }
                    else if (flag4 > 0)
                    {
                        return flag4;
                    }
                    else
                    {
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpSet<string>>(comp, @this.allowedHandoffFromTargets, objTemp.allowedHandoffFromTargets);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Folds eight fields into a running value h that starts at 0. Each step is h = K + (fieldHash
    /// + (h &lt;&lt; 6) + (h &gt;&gt; 2)) with a fixed K. The fields go in the order set, issue,
    /// deviceEpoch, deviceId4, targetWorkId, callerExecId, callerWorkId, callId. These are exactly
    /// the fields EqualsRequest checks, so requests that are equal get equal hashes.
    /// </summary>
    internal static int HashRequest(global::System.Collections.IEqualityComparer comp, global::Melronor.Runtime.SilsCallLifecycle.Request @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        var num = 0;
        var num2 = -1640531527;
        // The set's structural hash comes from comp. The result is boxed, and GetHashCode on a
        // boxed int returns the int itself.
        global::System.IComparable item = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpSet<string>>(comp, @this.allowedHandoffFromTargets);
        var num3 = num2 + (((object)item).GetHashCode() + ((num << 6) + (num >> 2)));
        var num4 = -1640531527;
        System.IComparable item2;

        // The flag is boxed so its bool hash can be folded in. bool.GetHashCode gives 1 for true
        // and 0 for false, so issue contributes 1 or 0.
        if (@this.issue)
        {
            item2 = true;
        }
        else
        {
            item2 = false;
        }

        var num5 = num4 + (((object)item2).GetHashCode() + ((num3 << 6) + (num3 >> 2)));
        var num6 = -1640531527;
        var num7 = @this.deviceEpoch;
        // A long is reduced to 32 bits as its low half XOR its high half. Epoch 5 gives 5 ^ 0 = 5,
        // and epoch 2^32 gives 0 ^ 1 = 1.
        var num8 = num6 + (((int)num7 ^ (int)(num7 >> 32)) + ((num5 << 6) + (num5 >> 2)));
        var num9 = -1640531527;
        item = @this.deviceId4;
        int hashCode;

        // A null string contributes 0, so a missing id never throws here. String hashes can differ
        // between processes, so these values must not be stored or compared across runs.
        if (item == null)
        {
            hashCode = 0;
        }
        else
        {
            hashCode = ((object)item).GetHashCode();
        }

        var num10 = num9 + (hashCode + ((num8 << 6) + (num8 >> 2)));
        var num11 = -1640531527;
        item = @this.targetWorkId;
        int hashCode2;

        if (item == null)
        {
            hashCode2 = 0;
        }
        else
        {
            hashCode2 = ((object)item).GetHashCode();
        }

        var num12 = num11 + (hashCode2 + ((num10 << 6) + (num10 >> 2)));
        var num13 = -1640531527;
        var num14 = @this.callerExecId;
        // callerExecId is an int, so its value is added in directly with no extra hashing.
        var num15 = num13 + (num14 + ((num12 << 6) + (num12 >> 2)));
        var num16 = -1640531527;
        item = @this.callerWorkId;
        int hashCode3;

        if (item == null)
        {
            hashCode3 = 0;
        }
        else
        {
            hashCode3 = ((object)item).GetHashCode();
        }

        var num17 = num16 + (hashCode3 + ((num15 << 6) + (num15 >> 2)));
        var num18 = -1640531527;
        item = @this.callId;
        int hashCode4;

        if (item == null)
        {
            hashCode4 = 0;
        }
        else
        {
            hashCode4 = ((object)item).GetHashCode();
        }

        return num18 + (hashCode4 + ((num17 << 6) + (num17 >> 2)));
    }

    /// <summary>
    /// Returns false for a null obj. Otherwise it checks callId, callerWorkId, callerExecId,
    /// targetWorkId, deviceId4, deviceEpoch and issue, then the set, returning false at the first
    /// mismatch. The static String.Equals is ordinal and case-sensitive, and treats two nulls as
    /// equal.
    /// </summary>
    internal static bool EqualsRequest(global::Melronor.Runtime.SilsCallLifecycle.Request @this, global::Melronor.Runtime.SilsCallLifecycle.Request obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        if (obj != null)
        {
            if (String.Equals(@this.callId, obj.callId))
            {
                if (String.Equals(@this.callerWorkId, obj.callerWorkId))
                {
                    if (@this.callerExecId == obj.callerExecId)
                    {
                        if (String.Equals(@this.targetWorkId, obj.targetWorkId))
                        {
                            if (String.Equals(@this.deviceId4, obj.deviceId4))
                            {
                                if (@this.deviceEpoch == obj.deviceEpoch)
                                {
                                    if (@this.issue == obj.issue)
                                    {
                                        // The set equality runs only after every scalar field has
                                        // matched, and it uses the caller's comparer.
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpSet<string>>(comp, @this.allowedHandoffFromTargets, obj.allowedHandoffFromTargets);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Takes n, a result the caller has already computed, and returns it when it is positive.
    /// Otherwise it orders by deviceId2, deviceEpoch, targetWorkId and then targetExecId.
    /// </summary>
    internal static int CompareBindings(global::Melronor.Runtime.SilsCallLifecycle.Binding @this, global::Melronor.Runtime.SilsCallLifecycle.Binding obj, int n, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }
        else
        {
            int flag;
            var comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            flag = String.CompareOrdinal(@this.deviceId2, obj.deviceId2);

            if (flag < 0)
            {
                return flag;
            }
            else if (flag > 0)
            {
                return flag;
            }
            else
            {
                comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int num;
                var num2 = @this.deviceEpoch;
                var num3 = obj.deviceEpoch;
                num = (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);

                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    var num4 = String.CompareOrdinal(@this.targetWorkId, obj.targetWorkId);

                    if (num4 < 0)
                    {
                        return num4;
                    }
                    else if (num4 > 0)
                    {
                        return num4;
                    }
                    else
                    {
                        comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        var num5 = @this.targetExecId;
                        var num6 = obj.targetExecId;
                        // This parses as 1 when num5 > num6, else 0 - (num5 < num6 ? 1 : 0), so
                        // targetExecId gives -1, 0 or 1.
                        return num5 > num6 ? 1 : 0 - (num5 < num6 ? 1 - 0 : 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives the full binding order: callExecId2, deviceId2, deviceEpoch, targetWorkId,
    /// targetExecId. runId4 takes no part in ordering. No comparer is passed in because every key
    /// is a string or a number.
    /// </summary>
    internal static int CompareBindingsWith(global::Melronor.Runtime.SilsCallLifecycle.Binding @this, global::Melronor.Runtime.SilsCallLifecycle.Binding objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        int flag = String.CompareOrdinal(@this.callExecId2, objTemp.callExecId2);

        if (flag < 0)
        {
            return flag;
        }
        else if (flag > 0)
        {
            return flag;
        }
        else
        {
            int flag2 = String.CompareOrdinal(@this.deviceId2, objTemp.deviceId2);

            if (flag2 < 0)
            {
                return flag2;
            }
            else if (flag2 > 0)
            {
                return flag2;
            }
            else
            {
                int flag3;
                var num = @this.deviceEpoch;
                var num2 = objTemp.deviceEpoch;
                flag3 = num > num2 ? 1 : 0 - (num < num2 ? 1 - 0 : 0);

                if (flag3 < 0)
                {
                    return flag3;
                }
                else if (flag3 > 0)
                {
                    return flag3;
                }
                else
                {
                    int flag4 = String.CompareOrdinal(@this.targetWorkId, objTemp.targetWorkId);

                    if (flag4 < 0)
                    {
                        return flag4;
                    }
                    else if (flag4 > 0)
                    {
                        return flag4;
                    }
                    else
                    {
                        int num3 = @this.targetExecId;
                        var num4 = objTemp.targetExecId;
                        return num3 > num4 ? 1 : 0 - (num3 < num4 ? 1 - 0 : 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Folds targetExecId, targetWorkId, deviceEpoch, deviceId2, callExecId2 and runId4 with the
    /// same step as HashRequest. Unlike the ordering, runId4 does change the hash.
    /// </summary>
    internal static int HashBinding(global::Melronor.Runtime.SilsCallLifecycle.Binding @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        var num = 0;
        var num2 = -1640531527;
        var num3 = @this.targetExecId;
        var num4 = num2 + (num3 + ((num << 6) + (num >> 2)));
        var num5 = -1640531527;
        var item = @this.targetWorkId;
        int hashCode;

        if (item == null)
        {
            hashCode = 0;
        }
        else
        {
            hashCode = ((object)item).GetHashCode();
        }

        var num6 = num5 + (hashCode + ((num4 << 6) + (num4 >> 2)));
        var num7 = -1640531527;
        var num8 = @this.deviceEpoch;
        var num9 = num7 + (((int)num8 ^ (int)(num8 >> 32)) + ((num6 << 6) + (num6 >> 2)));
        var num10 = -1640531527;
        item = @this.deviceId2;
        int hashCode2;

        if (item == null)
        {
            hashCode2 = 0;
        }
        else
        {
            hashCode2 = ((object)item).GetHashCode();
        }

        var num11 = num10 + (hashCode2 + ((num9 << 6) + (num9 >> 2)));
        var num12 = -1640531527;
        item = @this.callExecId2;
        int hashCode3;

        if (item == null)
        {
            hashCode3 = 0;
        }
        else
        {
            hashCode3 = ((object)item).GetHashCode();
        }

        var num13 = num12 + (hashCode3 + ((num11 << 6) + (num11 >> 2)));
        var num14 = -1640531527;
        item = @this.runId4;
        int hashCode4;

        if (item == null)
        {
            hashCode4 = 0;
        }
        else
        {
            hashCode4 = ((object)item).GetHashCode();
        }

        return num14 + (hashCode4 + ((num13 << 6) + (num13 >> 2)));
    }

    /// <summary>
    /// Folds the releaseOnAck, standaloneAckClearAllowed, safeOutputsApplied, stopped and ready
    /// flags, then the owner2 option, epoch2 and deviceId3. Each flag adds 1 or 0 before mixing, so
    /// flipping any one flag changes the hash.
    /// </summary>
    internal static int HashDeviceObservation(global::System.Collections.IEqualityComparer comp, global::Melronor.Runtime.SilsCallLifecycle.DeviceObservation @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        var num = 0;
        var num2 = -1640531527;
        System.IComparable item;

        if (@this.releaseOnAck)
        {
            item = true;
        }
        else
        {
            item = false;
        }

        var num3 = num2 + (((object)item).GetHashCode() + ((num << 6) + (num >> 2)));
        var num4 = -1640531527;
        System.IComparable item2;

        if (@this.standaloneAckClearAllowed)
        {
            item2 = true;
        }
        else
        {
            item2 = false;
        }

        var num5 = num4 + (((object)item2).GetHashCode() + ((num3 << 6) + (num3 >> 2)));
        var num6 = -1640531527;
        System.IComparable item3;

        if (@this.safeOutputsApplied)
        {
            item3 = true;
        }
        else
        {
            item3 = false;
        }

        var num7 = num6 + (((object)item3).GetHashCode() + ((num5 << 6) + (num5 >> 2)));
        var num8 = -1640531527;
        System.IComparable item4;

        if (@this.stopped)
        {
            item4 = true;
        }
        else
        {
            item4 = false;
        }

        var num9 = num8 + (((object)item4).GetHashCode() + ((num7 << 6) + (num7 >> 2)));
        var num10 = -1640531527;
        System.IComparable item5;

        if (@this.ready)
        {
            item5 = true;
        }
        else
        {
            item5 = false;
        }

        var num11 = num10 + (((object)item5).GetHashCode() + ((num9 << 6) + (num9 >> 2)));
        var num12 = -1640531527;
        var option = @this.owner2;
        // The optional owner binding, including an empty one, is hashed through F# generic hashing
        // with comp, which reaches the binding's own hashing when the option is present.
        global::System.IComparable item6 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.SilsCallLifecycle.Binding>>(comp, option);
        var num13 = num12 + (((object)item6).GetHashCode() + ((num11 << 6) + (num11 >> 2)));
        var num14 = -1640531527;
        var num15 = @this.epoch2;
        var num16 = num14 + (((int)num15 ^ (int)(num15 >> 32)) + ((num13 << 6) + (num13 >> 2)));
        var num17 = -1640531527;
        var item7 = @this.deviceId3;
        int hashCode;

        if (item7 == null)
        {
            hashCode = 0;
        }
        else
        {
            hashCode = ((object)item7).GetHashCode();
        }

        return num17 + (hashCode + ((num16 << 6) + (num16 >> 2)));
    }

    /// <summary>
    /// Returns false for a null obj. Otherwise it checks deviceId3 and epoch2 first, then owner2
    /// through comp, then the five flags, returning false at the first difference.
    /// </summary>
    internal static bool EqualsDeviceObservation(global::Melronor.Runtime.SilsCallLifecycle.DeviceObservation @this, global::Melronor.Runtime.SilsCallLifecycle.DeviceObservation obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        if (obj != null)
        {
            if (String.Equals(@this.deviceId3, obj.deviceId3))
            {
                if (@this.epoch2 == obj.epoch2)
                {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Runtime.SilsCallLifecycle.Binding>>(comp, @this.owner2, obj.owner2))
                    {
                        if (@this.ready == obj.ready)
                        {
                            if (@this.stopped == obj.stopped)
                            {
                                if (@this.safeOutputsApplied == obj.safeOutputsApplied)
                                {
                                    if (@this.standaloneAckClearAllowed == obj.standaloneAckClearAllowed)
                                    {
                                        return @this.releaseOnAck == obj.releaseOnAck;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Orders receipts by receiptId, receiptCallExecId and receiptStatus, all ordinal, then by the
    /// optional code and the optional accepted scan. F# option comparison puts None before any
    /// Some, so a receipt with no accepted scan sorts before one that has Some 0.
    /// </summary>
    internal static int CompareReceipts(global::Melronor.Runtime.SilsCallLifecycle.CommandReceipt @this, global::Melronor.Runtime.SilsCallLifecycle.CommandReceipt obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        int flag;
        var comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        flag = String.CompareOrdinal(@this.receiptId, obj.receiptId);

        if (flag < 0)
        {
            return flag;
        }
        else if (flag > 0)
        {
            return flag;
        }
        else
        {
            comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int num = String.CompareOrdinal(@this.receiptCallExecId, obj.receiptCallExecId);

            if (num < 0)
            {
                return num;
            }
            else if (num > 0)
            {
                return num;
            }
            else
            {
                comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int num2 = String.CompareOrdinal(@this.receiptStatus, obj.receiptStatus);

                if (num2 < 0)
                {
                    return num2;
                }
                else if (num2 > 0)
                {
                    return num2;
                }
                else
                {
                    // This is reached only when the id, exec id and status all tie. The generic
                    // comparer orders two Some codes by their strings.
                    var num3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.receiptCode, obj.receiptCode);

                    if (num3 < 0)
                    {
                        return num3;
                    }
                    else if (num3 > 0)
                    {
                        return num3;
                    }
                    else
                    {
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<long>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.receiptAcceptedScan, obj.receiptAcceptedScan);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same key order as CompareReceipts, but the caller's comparer drives both option
    /// comparisons.
    /// </summary>
    internal static int CompareReceiptsWith(global::System.Collections.IComparer comp, global::Melronor.Runtime.SilsCallLifecycle.CommandReceipt @this, global::Melronor.Runtime.SilsCallLifecycle.CommandReceipt objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        int flag = String.CompareOrdinal(@this.receiptId, objTemp.receiptId);

        if (flag < 0)
        {
            return flag;
        }
        else if (flag > 0)
        {
            return flag;
        }
        else
        {
            int flag2 = String.CompareOrdinal(@this.receiptCallExecId, objTemp.receiptCallExecId);

            if (flag2 < 0)
            {
                return flag2;
            }
            else if (flag2 > 0)
            {
                return flag2;
            }
            else
            {
                int flag3 = String.CompareOrdinal(@this.receiptStatus, objTemp.receiptStatus);

                if (flag3 < 0)
                {
                    return flag3;
                }
                else if (flag3 > 0)
                {
                    return flag3;
                }
                else
                {
                    var num = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.receiptCode, objTemp.receiptCode);

                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<long>>(comp, @this.receiptAcceptedScan, objTemp.receiptAcceptedScan);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null obj sorts first: any state compared with null gives 1. The keys are runId6,
    /// maxPendingRequests, the entries map and the admissionRejections map. A negative result on
    /// the rejections map returns at once. A zero or positive result goes, together with num5, to
    /// CompareStatesRest, which supplies the final value.
    /// </summary>
    internal static int CompareStates(global::Melronor.Runtime.SilsCallLifecycle.State @this, global::Melronor.Runtime.SilsCallLifecycle.State obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        if (obj != null)
        {
            int flag;
            var comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            flag = String.CompareOrdinal(@this.runId6, obj.runId6);

            if (flag < 0)
            {
                return flag;
            }
            else if (flag > 0)
            {
                return flag;
            }
            else
            {
                comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int num;
                var num2 = @this.maxPendingRequests;
                var num3 = obj.maxPendingRequests;
                num = (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);

                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    var num4 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsCallLifecycle.Entry>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.entries, obj.entries);

                    if (num4 < 0)
                    {
                        return num4;
                    }
                    else if (num4 > 0)
                    {
                        return num4;
                    }
                    else
                    {
                        var num5 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.admissionRejections, obj.admissionRejections);

                        if (num5 < 0)
                        {
                            return num5;
                        }
                        else
                        {
                            return CompareStatesRest(@this, obj, num5, null);
                        }
                    }
                }
            }
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Folds lastScan, nextResultSequence, nextRequestSequence, commandLedger, admissionRejections,
    /// entries, maxPendingRequests and runId6. These are the eight fields EqualsState checks, so
    /// equal states hash equally.
    /// </summary>
    internal static int HashState(global::System.Collections.IEqualityComparer comp, global::Melronor.Runtime.SilsCallLifecycle.State @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        var num = 0;
        var num2 = -1640531527;
        var option = @this.lastScan;
        // The option is hashed through comp, including when it is empty. The resulting int's
        // GetHashCode returns the same value.
        var num3 = num2 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<long>>(comp, option).GetHashCode() + ((num << 6) + (num >> 2)));
        var num4 = -1640531527;
        var num5 = @this.nextResultSequence;
        var num6 = num4 + (((int)num5 ^ (int)(num5 >> 32)) + ((num3 << 6) + (num3 >> 2)));
        var num7 = -1640531527;
        var num8 = @this.nextRequestSequence;
        var num9 = num7 + (((int)num8 ^ (int)(num8 >> 32)) + ((num6 << 6) + (num6 >> 2)));
        var num10 = -1640531527;
        var map = @this.commandLedger;
        // Every ledger value is a command paired with its receipt, and comp hashes each pair as a
        // whole.
        var num11 = num10 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<global::Melronor.Runtime.SilsCallLifecycle.Command, global::Melronor.Runtime.SilsCallLifecycle.CommandReceipt>>>(comp, map).GetHashCode() + ((num9 << 6) + (num9 >> 2)));
        var num12 = -1640531527;
        var map2 = @this.admissionRejections;
        var num13 = num12 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, string>>(comp, map2).GetHashCode() + ((num11 << 6) + (num11 >> 2)));
        var num14 = -1640531527;
        var map3 = @this.entries;
        var num15 = num14 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsCallLifecycle.Entry>>(comp, map3).GetHashCode() + ((num13 << 6) + (num13 >> 2)));
        var num16 = -1640531527;
        var num17 = @this.maxPendingRequests;
        var num18 = num16 + (num17 + ((num15 << 6) + (num15 >> 2)));
        var num19 = -1640531527;
        var item = @this.runId6;
        int hashCode;

        if (item == null)
        {
            hashCode = 0;
        }
        else
        {
            hashCode = ((object)item).GetHashCode();
        }

        return num19 + (hashCode + ((num18 << 6) + (num18 >> 2)));
    }

    /// <summary>
    /// Returns false for a null obj. It checks runId6 and maxPendingRequests first, then the three
    /// maps, then the two sequence counters and lastScan, returning false at the first mismatch.
    /// </summary>
    internal static bool EqualsState(global::Melronor.Runtime.SilsCallLifecycle.State @this, global::Melronor.Runtime.SilsCallLifecycle.State obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        if (obj != null)
        {
            if (String.Equals(@this.runId6, obj.runId6))
            {
                if (@this.maxPendingRequests == obj.maxPendingRequests)
                {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsCallLifecycle.Entry>>(comp, @this.entries, obj.entries))
                    {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, string>>(comp, @this.admissionRejections, obj.admissionRejections))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<global::Melronor.Runtime.SilsCallLifecycle.Command, global::Melronor.Runtime.SilsCallLifecycle.CommandReceipt>>>(comp, @this.commandLedger, obj.commandLedger))
                            {
                                if (@this.nextRequestSequence == obj.nextRequestSequence)
                                {
                                    if (@this.nextResultSequence == obj.nextResultSequence)
                                    {
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<long>>(comp, @this.lastScan, obj.lastScan);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Folds ResultList, CommandList, EligibleSet, RequestList, DeviceMap, ScanNumber and RunTag
    /// with the shared step. The three lists are hashed through their own structural
    /// GetHashCode(comp), and the set and map through F# generic hashing.
    /// </summary>
    internal static int HashBoundary(global::System.Collections.IEqualityComparer comp, global::Melronor.Runtime.SilsCallLifecycle.Boundary @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        var num = 0;
        var num2 = -1640531527;
        var readyCalls = @this.ResultList;
        var num3 = num2 + (readyCalls.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        var num4 = -1640531527;
        var scheduleCommands = @this.CommandList;
        var num5 = num4 + (scheduleCommands.GetHashCode(comp) + ((num3 << 6) + (num3 >> 2)));
        var num6 = -1640531527;
        var owedCalls = @this.EligibleSet;
        var num7 = num6 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpSet<string>>(comp, owedCalls).GetHashCode() + ((num5 << 6) + (num5 >> 2)));
        var num8 = -1640531527;
        var completedCalls = @this.RequestList;
        var num9 = num8 + (completedCalls.GetHashCode(comp) + ((num7 << 6) + (num7 >> 2)));
        var num10 = -1640531527;
        var bindings = @this.DeviceMap;
        var num11 = num10 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsCallLifecycle.DeviceObservation>>(comp, bindings).GetHashCode() + ((num9 << 6) + (num9 >> 2)));
        var num12 = -1640531527;
        var num13 = @this.ScanNumber;
        var num14 = num12 + (((int)num13 ^ (int)(num13 >> 32)) + ((num11 << 6) + (num11 >> 2)));
        var num15 = -1640531527;
        var item = @this.RunTag;
        int hashCode;

        if (item == null)
        {
            hashCode = 0;
        }
        else
        {
            hashCode = ((object)item).GetHashCode();
        }

        return num15 + (hashCode + ((num14 << 6) + (num14 >> 2)));
    }

    /// <summary>
    /// Checks RunTag and ScanNumber before the heavier DeviceMap. It then checks RequestList,
    /// EligibleSet, CommandList and ResultList structurally with comp, and returns false at the
    /// first difference.
    /// </summary>
    internal static bool EqualsBoundary(global::Melronor.Runtime.SilsCallLifecycle.Boundary @this, global::Melronor.Runtime.SilsCallLifecycle.Boundary obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        if (obj != null)
        {
            if (String.Equals(@this.RunTag, obj.RunTag))
            {
                if (@this.ScanNumber == obj.ScanNumber)
                {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Runtime.SilsCallLifecycle.DeviceObservation>>(comp, @this.DeviceMap, obj.DeviceMap))
                    {
                        var completedCalls = @this.RequestList;
                        var implRefCmpObj = obj.RequestList;

                        if (completedCalls.Equals(implRefCmpObj, comp))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpSet<string>>(comp, @this.EligibleSet, obj.EligibleSet))
                            {
                                var scheduleCommands = @this.CommandList;
                                var implRefCmpObj2 = obj.CommandList;

                                if (scheduleCommands.Equals(implRefCmpObj2, comp))
                                {
                                    var readyCalls = @this.ResultList;
                                    var implRefCmpObj3 = obj.ResultList;
                                    var result = readyCalls.Equals(implRefCmpObj3, comp);
                                    return result;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Always throws InvalidOperationException with the text "code: message". The generic T lets it
    /// stand wherever a value of any type is expected. For example, fail("X1", "bad") throws with
    /// "X1: bad".
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1})]
    internal static T fail<T>(string code, string message)
    {
        string message2 = code + ": " + message;
        throw new System.InvalidOperationException(message2);
    }

    /// <summary>
    /// Does nothing when condition is true. Otherwise it throws the same "code: message"
    /// InvalidOperationException as fail.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1, 1})]
    internal static void require(bool condition, string code, string message)
    {
        if (condition)
        {
        }
        else
        {
            string message2 = code + ": " + message;
            throw new System.InvalidOperationException(message2);
        }
    }

    /// <summary>
    /// Accepts a string that is not null, empty or all whitespace, has no leading or trailing
    /// whitespace, and is at most 4096 characters long. "pump" passes, while " pump", null and a
    /// 4097-character string fail. The null check comes first, so Trim is never called on null.
    /// </summary>
    internal static bool name(string value)
    {
        if (!string.IsNullOrWhiteSpace(value) && string.Equals(value.Trim(), value))
        {
            return value.Length <= 4096;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The invariant culture keeps the digits the same everywhere: 1234 always gives "1234", with
    /// no group separator.
    /// </summary>
    internal static string number(int value)
    {
        return value.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>Stable report spelling for one lifecycle phase.</summary>
    public static string phaseName(global::Melronor.Runtime.SilsCallLifecycle.Phase _arg1)
    {
        // Maps tags 1 to 7 to fixed report names. These strings are the stable spellings, so
        // changing one changes every report that uses it.
        switch (_arg1.Tag)
        {
            case 1:
                return "Pending";
            case 2:
                return "Running";
            case 3:
                return "Succeeded";
            case 4:
                return "Failed";
            case 5:
                return "Cancelled";
            case 6:
                return "Interrupted";
            case 7:
                return "Bypassed";
            default:
                // Tag 0, and any tag not listed above, is reported as "Unissued".
                return "Unissued";
        }
    }

    /// <summary>Whether no runtime work remains for this call.</summary>
    public static bool isTerminal(global::Melronor.Runtime.SilsCallLifecycle.Phase _arg1)
    {
        // Succeeded, Failed, Cancelled, Interrupted and Bypassed (tags 3 to 7) are terminal.
        // Unissued, Pending and Running are not.
        switch (_arg1.Tag)
        {
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
                return true;
            default:
                return false;
        }
    }

    /// <summary>Derive the stable owned execution identity.</summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1})]
    public static string callExecId(string runId, global::Melronor.Runtime.SilsCallLifecycle.Request request)
    {
        // The identity is built from four parts in a fixed order: runId, callerWorkId,
        // callerExecId and callId. The request's target, device, epoch, issue flag and handoff set
        // are not inputs, so requests that differ only in those get the same id.
        var head = runId;

        var head2 = request.callerWorkId;
        FSharpList<string> tail;
        var tail2 = request.callerExecId;
        // The exec id is formatted with the invariant culture, so the digest does not depend on
        // the current culture.
        tail = FSharpList<string>.Cons(head, FSharpList<string>.Cons(head2, FSharpList<string>.Cons(tail2.ToString(global::System.Globalization.CultureInfo.InvariantCulture), FSharpList<string>.Cons(request.callId, FSharpList<string>.Empty))));
        FSharpList<string> arg0;
        // Each part is mapped through LengthPrefixer before the parts are joined with an empty
        // separator. Any separation between adjacent parts therefore comes from that mapping.
        arg0 = ListModule.Map<string, string>((FSharpFunc<string, string>)LengthPrefixer.Instance, tail);
        var value = StringModule.Concat("", arg0);
        // The result is "call/" followed by the lowercase hex SHA-256 of the UTF-8 text, 69
        // characters in all. Unlike String.GetHashCode, the same inputs give the same id in every
        // process.
        return "call/" + System.Convert.ToHexStringLower(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(value)));
    }

    /// <summary>
    /// The epoch of the bound binding wins when there is one; otherwise the request's own
    /// deviceEpoch is used. For example, with binding epoch 7 and request epoch 4 the result is 7,
    /// and with no binding it is 4.
    /// </summary>
    internal static long epoch(global::Melronor.Runtime.SilsCallLifecycle.Entry entry)
    {
        FSharpOption<long> option;
        var link = entry.binding3;

        if (link != null)
        {
            var link2 = link;
            option = FSharpOption<long>.Some(link2.Value.deviceEpoch);
        }
        else
        {
            option = null;
        }

        var option2 = option;
        var num = entry.request2.deviceEpoch;

        if (option2 != null)
        {
            return option2.Value;
        }
        else
        {
            return num;
        }
    }

    /// <summary>
    /// Closes an entry without changing its inputs. It rebuilds the Entry with the given phase,
    /// Some scan, the state's current result sequence and Some source, keeping every other field.
    /// It then returns a new State whose entries map holds that Entry under callExecId4 and whose
    /// result counter has advanced by one.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1, 1, 1, 1})]
    internal static global::System.Tuple<global::Melronor.Runtime.SilsCallLifecycle.State, global::Melronor.Runtime.SilsCallLifecycle.Entry> finishEntry(long scan, global::Melronor.Runtime.SilsCallLifecycle.Phase phase, string source, global::Melronor.Runtime.SilsCallLifecycle.Entry entry, global::Melronor.Runtime.SilsCallLifecycle.State state)
    {
        global::Melronor.Runtime.SilsCallLifecycle.Entry entry2;
        var execId = entry.callExecId4;

        var request = entry.request2;

        var binding = entry.binding3;

        var queuedAt = entry.queuedAt;

        var issuedScan = entry.issuedScan;

        var completedAt = entry.completedAt;

        // The closing scan is always stored as Some, even when the entry already recorded one.
        var scannedRunIndex = FSharpOption<long>.Some(scan);

        // The pre-increment counter value becomes the entry's result sequence. With
        // nextResultSequence 41, the entry records Some 41 and the returned state holds 42.
        var runScanIndex = state.nextResultSequence;
        // queuedAt, issuedScan and completedAt are carried over unchanged, as are the four
        // acknowledgement, cancel and reset flags. Only the phase, the scan, the sequence and the
        // source change.
        entry2 = new Entry(execId, request, phase, binding, queuedAt, issuedScan, completedAt, scannedRunIndex, FSharpOption<long>.Some(runScanIndex), FSharpOption<string>.Some(source), entry.ackRequested, entry.ackConfirmed, entry.cancelRequested, entry.isReset);
        var runId = state.runId6;
        var maxPending = state.maxPendingRequests;
        // Map.Add replaces any existing value under the same key, so the closed entry overwrites
        // the old one. The checked increment throws OverflowException at Int64.MaxValue instead of
        // wrapping. Rejections, ledger, request counter and lastScan are passed through as they
        // were.
        var state2 = new State(runId, maxPending, state.entries.Add(entry.callExecId4, entry2), state.admissionRejections, state.commandLedger, state.nextRequestSequence, checked(state.nextResultSequence + 1L), state.lastScan);
        return new System.Tuple<global::Melronor.Runtime.SilsCallLifecycle.State, global::Melronor.Runtime.SilsCallLifecycle.Entry>(state2, entry2);
    }

    /// <summary>
    /// Builds a receipt that copies the command's id and exec id, together with the given status
    /// and optional code.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1, 1, 1})]
    internal static global::Melronor.Runtime.SilsCallLifecycle.CommandReceipt receipt(long scan, global::Melronor.Runtime.SilsCallLifecycle.Command command, string status, FSharpOption<string> code)
    {
        var command2 = command.commandId;
        var command3 = command.callExecId3;
        var status2 = status;
        var code2 = code;
        FSharpOption<long> acceptedScan;

        // The status match is ordinal and case-sensitive. Only "ACCEPTED" records Some scan as the
        // accepted scan, so "accepted" or any other status leaves it None.
        if (string.Equals(status, "ACCEPTED"))
        {
            acceptedScan = FSharpOption<long>.Some(scan);
        }
        else
        {
            acceptedScan = null;
        }

        return new global::Melronor.Runtime.SilsCallLifecycle.CommandReceipt(command2, command3, status2, code2, acceptedScan);
    }
}
