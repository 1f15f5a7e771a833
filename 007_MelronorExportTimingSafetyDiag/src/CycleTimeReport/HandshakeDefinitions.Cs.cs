/*
 * Supplies ordering, equality and hash functions for two TimingSafetyDiag records, WorkTimingParam
 * and TimingPackage, as static methods that take the instance as @this. It also holds fixed lists
 * of title-block field names, fault codes and output formats, and a set of known option keys. Each
 * ordering walks a fixed key sequence and returns at the first key that differs. It hands the
 * trailing numeric timings or package output fields to a helper method. Each hash folds in the
 * same fields that its matching equality method compares, so equal values hash alike. The static
 * constructor fills the shared lists and set once, before first use.
 */
namespace CycleTimeReport
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using System.Collections.Generic;
    using System.Diagnostics;
    using TimingSafetyDiag = Melronor.Export.TimingSafetyDiag;

    /// <summary>
    /// Has no instance state. The only shared data are the static fields below, which the static
    /// constructor sets. Counter, unlike the others, is not readonly.
    /// </summary>
    internal static class TimingComparers
    {
        /// <summary>
        /// DebuggerBrowsableState.Never hides this field and the ones after it from debugger
        /// variable windows, so their contents must be read through code or an immediate-window
        /// expression.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpSet<string> KnownKeys;

        /// <summary>
        /// Holds eighteen field names, kept in the order the static constructor lists them, from
        /// action through buildCommit.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> TitleBlockFields;

        /// <summary>
        /// Holds six codes: NONE at the head, then five DS2-HS codes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> FaultCodes;

        /// <summary>
        /// Holds eight format names, with all at the head.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> OutputFormats;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Counter;

        /// <summary>
        /// Orders two parameters by tActMs, then tSenseMs, then tWdMs, then tResetMs, and returns
        /// -1, 0 or 1 from the first field that differs. The string keys and workId are left to
        /// callers such as CompareWorkParamsChecked. Both arguments must be non-null, because their
        /// fields are read directly, and the Unit argument is never read.
        /// </summary>
        internal static int CompareWorkParamNumbers(TimingSafetyDiag.WorkTimingParam @this, TimingSafetyDiag.WorkTimingParam obj, Unit unitVar)
        {
            int result;
            int left = @this.tActMs;
            int right = obj.tActMs;
            // Takes the sign from two comparisons instead of computing left - right, which could
            // overflow: for left = int.MinValue and right = 1 the subtraction wraps to a positive
            // number. Example: left 3 and right 7 give 0 - 1 = -1, and equal values give 0.
            int order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
            if (order < 0)
            {
                result = order;
            }
            else
            {
                if (order > 0)
                {
                    result = order;
                }
                else
                {
                    // Reached only when tActMs ties (for example both are 20), so tSenseMs decides
                    // next.
                    left = @this.tSenseMs;
                    right = obj.tSenseMs;
                    order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                    if (order < 0)
                    {
                        result = order;
                    }
                    else
                    {
                        if (order > 0)
                        {
                            result = order;
                        }
                        else
                        {
                            // Both tActMs and tSenseMs tie at this point.
                            left = @this.tWdMs;
                            right = obj.tWdMs;
                            order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                            if (order < 0)
                            {
                                result = order;
                            }
                            else
                            {
                                if (order > 0)
                                {
                                    result = order;
                                }
                                else
                                {
                                    // Last key. Its sign is returned as is, so 0 here means all
                                    // four timings match.
                                    left = @this.tResetMs;
                                    right = obj.tResetMs;
                                    result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gives a full ordering in this key order: system, sensorInputAddress,
        /// actuatorOutputAddress, tCycleMs, the four timings in CompareWorkParamNumbers, and then
        /// workId. Two parameters that differ only in workId therefore do not compare as 0,
        /// matching EqualsWorkTimingParam.
        /// </summary>
        internal static int CompareWorkParamsChecked(TimingSafetyDiag.WorkTimingParam @this, TimingSafetyDiag.WorkTimingParam obj, Unit unitVar)
        {
            int result;
            // CompareOrdinal treats null as less than any non-null string and two nulls as equal.
            // It may return any negative or positive number, not only -1 or 1, so callers must
            // test only the sign.
            int systemOrder = string.CompareOrdinal(@this.system, obj.system);
            if (systemOrder < 0)
            {
                result = systemOrder;
            }
            else
            {
                if (systemOrder > 0)
                {
                    result = systemOrder;
                }
                else
                {
                    // Reached only when the two system strings are equal under ordinal comparison.
                    int sensorOrder = string.CompareOrdinal(@this.sensorInputAddress, obj.sensorInputAddress);
                    if (sensorOrder < 0)
                    {
                        result = sensorOrder;
                    }
                    else
                    {
                        if (sensorOrder > 0)
                        {
                            result = sensorOrder;
                        }
                        else
                        {
                            int actuatorOrder = string.CompareOrdinal(@this.actuatorOutputAddress, obj.actuatorOutputAddress);
                            if (actuatorOrder < 0)
                            {
                                result = actuatorOrder;
                            }
                            else
                            {
                                if (actuatorOrder > 0)
                                {
                                    result = actuatorOrder;
                                }
                                else
                                {
                                    // tCycleMs sits between the string keys and the four timings.
                                    // Two parameters with equal addresses but tCycleMs 10 and 20
                                    // therefore order on tCycleMs alone, before tActMs is looked
                                    // at.
                                    int left = @this.tCycleMs;
                                    int right = obj.tCycleMs;
                                    int order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                                    if (order < 0)
                                    {
                                        result = order;
                                    }
                                    else
                                    {
                                        if (order > 0)
                                        {
                                            result = order;
                                        }
                                        else
                                        {
                                            // The string keys and tCycleMs are all tied at this
                                            // point, so the remaining numeric timings, then
                                            // workId, decide the result.
                                            result = CompareWorkParamNumbers(@this, obj, null);
                                            if (result == 0)
                                            {
                                                // workId is compared ordinally, so a case difference
                                                // is enough to keep two otherwise identical
                                                // parameters apart. For example, "W1" sorts before
                                                // "w1" because 'W' has a lower code unit than 'w'.
                                                result = string.CompareOrdinal(@this.workId, obj.workId);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same key order and sign rule as CompareWorkParamNumbers (tActMs, tSenseMs,
        /// tWdMs, tResetMs) and serves CompareWorkParamsWithSeed. objTemp must be non-null.
        /// </summary>
        internal static int CompareWorkParamNumbersFallback(TimingSafetyDiag.WorkTimingParam @this, TimingSafetyDiag.WorkTimingParam objTemp, Unit unitVar)
        {
            int result;
            int left = @this.tActMs;
            int right = objTemp.tActMs;
            // Example: tActMs 15 against 15 gives order 0, so control falls through to tSenseMs.
            int order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
            if (order < 0)
            {
                result = order;
            }
            else
            {
                if (order > 0)
                {
                    result = order;
                }
                else
                {
                    left = @this.tSenseMs;
                    right = objTemp.tSenseMs;
                    order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                    if (order < 0)
                    {
                        result = order;
                    }
                    else
                    {
                        if (order > 0)
                        {
                            result = order;
                        }
                        else
                        {
                            left = @this.tWdMs;
                            right = objTemp.tWdMs;
                            order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                            if (order < 0)
                            {
                                result = order;
                            }
                            else
                            {
                                if (order > 0)
                                {
                                    result = order;
                                }
                                else
                                {
                                    left = @this.tResetMs;
                                    right = objTemp.tResetMs;
                                    // Returned unchanged. The caller reads 0 as a tie on all four
                                    // timings and then moves on to workId.
                                    result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Compares in the same key order as CompareWorkParamsChecked, but checks n first. A
        /// positive n is returned unchanged without reading either parameter. A zero or negative n
        /// lets the full key walk run, and n plays no further part. Example: n = 3 returns 3, while
        /// n = -2 returns the result of the system, address, tCycleMs, timing and workId
        /// comparison.
        /// </summary>
        internal static int CompareWorkParamsWithSeed(TimingSafetyDiag.WorkTimingParam @this, TimingSafetyDiag.WorkTimingParam objTemp, int n, Unit unitVar)
        {
            int result;
            if (n > 0)
            {
                result = n;
            }
            else
            {
                // From here on both parameters must be non-null, because their fields are read
                // without a check.
                int systemOrder = string.CompareOrdinal(@this.system, objTemp.system);
                if (systemOrder < 0)
                {
                    result = systemOrder;
                }
                else
                {
                    if (systemOrder > 0)
                    {
                        result = systemOrder;
                    }
                    else
                    {
                        // Reached only when system ties, so the sensor address is the next key.
                        int sensorOrder = string.CompareOrdinal(@this.sensorInputAddress, objTemp.sensorInputAddress);
                        if (sensorOrder < 0)
                        {
                            result = sensorOrder;
                        }
                        else
                        {
                            if (sensorOrder > 0)
                            {
                                result = sensorOrder;
                            }
                            else
                            {
                                // The actuator address is compared only after both system and
                                // sensor address tie.
                                int actuatorOrder = string.CompareOrdinal(@this.actuatorOutputAddress, objTemp.actuatorOutputAddress);
                                if (actuatorOrder < 0)
                                {
                                    result = actuatorOrder;
                                }
                                else
                                {
                                    if (actuatorOrder > 0)
                                    {
                                        result = actuatorOrder;
                                    }
                                    else
                                    {
                                        // Example: tCycleMs 50 against 40 gives order 1, so the
                                        // four timings and workId are never compared.
                                        int left = @this.tCycleMs;
                                        int right = objTemp.tCycleMs;
                                        int order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                                        if (order < 0)
                                        {
                                            result = order;
                                        }
                                        else
                                        {
                                            if (order > 0)
                                            {
                                                result = order;
                                            }
                                            else
                                            {
                                                // All the string keys and tCycleMs tie at this
                                                // point, so the comparison finishes on tActMs,
                                                // tSenseMs, tWdMs, tResetMs and then workId.
                                                result = CompareWorkParamNumbersFallback(@this, objTemp, null);
                                                if (result == 0)
                                                {
                                                    result = string.CompareOrdinal(@this.workId, objTemp.workId);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Folds nine fields into one int. Each step takes the running value h and produces
        /// -1640531527 + (field + ((h &lt;&lt; 6) + (h &gt;&gt; 2))), so changing the folding order
        /// changes every hash. The fields are exactly those EqualsWorkTimingParam compares, which
        /// is what lets equal parameters produce equal hashes.
        /// </summary>
        internal static int HashWorkTimingParam(TimingSafetyDiag.WorkTimingParam @this, Unit unitVar)
        {
            int num = 0;
            // Starts from 0. With tResetMs = 5 the first step gives -1640531527 + (5 + (0 + 0)) =
            // -1640531522, and that value feeds the shifts of the tWdMs step. The >> operator on
            // an int keeps the sign bit.
            num = -1640531527 + (@this.tResetMs + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.tWdMs + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.tSenseMs + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.tActMs + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.tCycleMs + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            string text = @this.actuatorOutputAddress;
            int num3;
            // A null address contributes 0 instead of throwing. On .NET Core and later, string
            // hash codes vary from one process to the next, so these hashes are meaningful only
            // within a single run.
            if (text != null)
            {
                num3 = ((object)text).GetHashCode();
            }
            else
            {
                num3 = 0;
            }
            // Folds in the actuator address after tCycleMs, then the sensor address and system
            // follow in that order.
            num = num2 + (num3 + ((num << 6) + (num >> 2)));
            int num4 = -1640531527;
            text = @this.sensorInputAddress;
            int num5;
            if (text != null)
            {
                num5 = ((object)text).GetHashCode();
            }
            else
            {
                num5 = 0;
            }
            num = num4 + (num5 + ((num << 6) + (num >> 2)));
            int num6 = -1640531527;
            text = @this.system;
            int num7;
            if (text != null)
            {
                num7 = ((object)text).GetHashCode();
            }
            else
            {
                num7 = 0;
            }
            num = num6 + (num7 + ((num << 6) + (num >> 2)));
            int num8 = -1640531527;
            // workId is folded in last. It is part of the hash, of equality and, as the final
            // tiebreak, of the ordering comparers.
            text = @this.workId;
            int num9;
            if (text != null)
            {
                num9 = ((object)text).GetHashCode();
            }
            else
            {
                num9 = 0;
            }
            num = num8 + (num9 + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Compares workId, system, both addresses and the five timings, stopping at the first
        /// mismatch. Strings use the static string.Equals, which is ordinal and treats two nulls as
        /// equal. obj must not be null, because its fields are read without a check;
        /// EqualsWorkTimingParamNullable returns false for a null obj instead.
        /// </summary>
        internal static bool EqualsWorkTimingParam(TimingSafetyDiag.WorkTimingParam @this, TimingSafetyDiag.WorkTimingParam obj, Unit unitVar)
        {
            bool result;
            // workId is tested first, so parameters with different workIds are rejected before any
            // other field is read.
            if (string.Equals(@this.workId, obj.workId))
            {
                if (string.Equals(@this.system, obj.system))
                {
                    if (string.Equals(@this.sensorInputAddress, obj.sensorInputAddress))
                    {
                        if (string.Equals(@this.actuatorOutputAddress, obj.actuatorOutputAddress))
                        {
                            // The five timing fields are compared with ==, in the order tCycleMs,
                            // tActMs, tSenseMs, tWdMs, tResetMs.
                            if (@this.tCycleMs == obj.tCycleMs)
                            {
                                if (@this.tActMs == obj.tActMs)
                                {
                                    if (@this.tSenseMs == obj.tSenseMs)
                                    {
                                        if (@this.tWdMs == obj.tWdMs)
                                        {
                                            result = @this.tResetMs == obj.tResetMs;
                                        }
                                        else
                                        {
                                            result = false;
                                        }
                                    }
                                    else
                                    {
                                        result = false;
                                    }
                                }
                                else
                                {
                                    result = false;
                                }
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        internal static bool EqualsWorkTimingParamNullable(TimingSafetyDiag.WorkTimingParam @this, TimingSafetyDiag.WorkTimingParam obj, Unit unitVar)
        {
            bool result;
            // A null obj yields false rather than an exception.
            if (obj != null)
            {
                if (string.Equals(@this.workId, obj.workId))
                {
                    if (string.Equals(@this.system, obj.system))
                    {
                        if (string.Equals(@this.sensorInputAddress, obj.sensorInputAddress))
                        {
                            if (string.Equals(@this.actuatorOutputAddress, obj.actuatorOutputAddress))
                            {
                                if (@this.tCycleMs == obj.tCycleMs)
                                {
                                    if (@this.tActMs == obj.tActMs)
                                    {
                                        if (@this.tSenseMs == obj.tSenseMs)
                                        {
                                            if (@this.tWdMs == obj.tWdMs)
                                            {
                                                result = @this.tResetMs == obj.tResetMs;
                                            }
                                            else
                                            {
                                                result = false;
                                            }
                                        }
                                        else
                                        {
                                            result = false;
                                        }
                                    }
                                    else
                                    {
                                        result = false;
                                    }
                                }
                                else
                                {
                                    result = false;
                                }
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Orders packages by their output fields only: timingParameters by structural comparison
        /// under F#'s GenericComparer, then svg, wavedromJson, asciiWaveform and mermaidSequence
        /// ordinally. serviceId, standard, scanPeriodMs and handshakes are not read here;
        /// CompareTimingPackageFull compares those first and calls this method only when they tie.
        /// </summary>
        internal static int CompareTimingPackage(TimingSafetyDiag.TimingPackage @this, TimingSafetyDiag.TimingPackage obj, Unit unitVar)
        {
            System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int result;
            // Uses timingParameters' structural CompareTo, passing the generic comparer. Only the
            // sign of the result is acted on below.
            int paramsOrder = @this.timingParameters.CompareTo((object)obj.timingParameters, genericComparer);
            if (paramsOrder < 0)
            {
                result = paramsOrder;
            }
            else
            {
                if (paramsOrder > 0)
                {
                    result = paramsOrder;
                }
                else
                {
                    // svg is consulted only when timingParameters tie.
                    int svgOrder = string.CompareOrdinal(@this.svg, obj.svg);
                    if (svgOrder < 0)
                    {
                        result = svgOrder;
                    }
                    else
                    {
                        if (svgOrder > 0)
                        {
                            result = svgOrder;
                        }
                        else
                        {
                            int wavedromOrder = string.CompareOrdinal(@this.wavedromJson, obj.wavedromJson);
                            if (wavedromOrder < 0)
                            {
                                result = wavedromOrder;
                            }
                            else
                            {
                                if (wavedromOrder > 0)
                                {
                                    result = wavedromOrder;
                                }
                                else
                                {
                                    // asciiWaveform is consulted only after svg and wavedromJson
                                    // both tie.
                                    int asciiOrder = string.CompareOrdinal(@this.asciiWaveform, obj.asciiWaveform);
                                    if (asciiOrder < 0)
                                    {
                                        result = asciiOrder;
                                    }
                                    else
                                    {
                                        if (asciiOrder > 0)
                                        {
                                            result = asciiOrder;
                                        }
                                        else
                                        {
                                            // mermaidSequence is the last key: packages that tie
                                            // on every earlier key and have the same
                                            // mermaidSequence compare as 0.
                                            result = string.CompareOrdinal(@this.mermaidSequence, obj.mermaidSequence);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the full package ordering: serviceId, standard, scanPeriodMs and handshakes first,
        /// then the output fields through CompareTimingPackage. The generic comparer fetched here
        /// is used only for handshakes; CompareTimingPackage fetches its own for timingParameters.
        /// </summary>
        internal static int CompareTimingPackageFull(TimingSafetyDiag.TimingPackage @this, TimingSafetyDiag.TimingPackage obj, Unit unitVar)
        {
            System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int result;
            int serviceOrder = string.CompareOrdinal(@this.serviceId, obj.serviceId);
            if (serviceOrder < 0)
            {
                result = serviceOrder;
            }
            else
            {
                if (serviceOrder > 0)
                {
                    result = serviceOrder;
                }
                else
                {
                    // standard decides only between packages whose serviceId strings are equal
                    // under ordinal comparison.
                    int standardOrder = string.CompareOrdinal(@this.standard, obj.standard);
                    if (standardOrder < 0)
                    {
                        result = standardOrder;
                    }
                    else
                    {
                        if (standardOrder > 0)
                        {
                            result = standardOrder;
                        }
                        else
                        {
                            int left = @this.scanPeriodMs;
                            int right = obj.scanPeriodMs;
                            // Uses the same sign test as the work-parameter comparers. For
                            // example, scanPeriodMs 10 against 25 gives -1 and ends the
                            // comparison.
                            int order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                            if (order < 0)
                            {
                                result = order;
                            }
                            else
                            {
                                if (order > 0)
                                {
                                    result = order;
                                }
                                else
                                {
                                    // handshakes is compared structurally, as timingParameters is
                                    // in CompareTimingPackage.
                                    int handshakeOrder = @this.handshakes.CompareTo((object)obj.handshakes, genericComparer);
                                    if (handshakeOrder < 0)
                                    {
                                        result = handshakeOrder;
                                    }
                                    else
                                    {
                                        if (handshakeOrder > 0)
                                        {
                                            result = handshakeOrder;
                                        }
                                        else
                                        {
                                            // All four header keys tie at this point, so the
                                            // output fields settle the order.
                                            result = CompareTimingPackage(@this, obj, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the same output-field order as CompareTimingPackage, except that timingParameters
        /// is compared with the caller's comp instead of the generic comparer. That is how a
        /// comparer passed to CompareTimingPackageWithComparer reaches the nested parameter
        /// elements.
        /// </summary>
        internal static int CompareTimingPackageTail(System.Collections.IComparer comp, TimingSafetyDiag.TimingPackage @this, TimingSafetyDiag.TimingPackage objTemp, Unit unitVar)
        {
            int result;
            // comp is used as given; no default is substituted, so it must be usable by
            // timingParameters' CompareTo.
            int paramsOrder = @this.timingParameters.CompareTo((object)objTemp.timingParameters, comp);
            if (paramsOrder < 0)
            {
                result = paramsOrder;
            }
            else
            {
                if (paramsOrder > 0)
                {
                    result = paramsOrder;
                }
                else
                {
                    int svgOrder = string.CompareOrdinal(@this.svg, objTemp.svg);
                    if (svgOrder < 0)
                    {
                        result = svgOrder;
                    }
                    else
                    {
                        if (svgOrder > 0)
                        {
                            result = svgOrder;
                        }
                        else
                        {
                            int wavedromOrder = string.CompareOrdinal(@this.wavedromJson, objTemp.wavedromJson);
                            if (wavedromOrder < 0)
                            {
                                result = wavedromOrder;
                            }
                            else
                            {
                                if (wavedromOrder > 0)
                                {
                                    result = wavedromOrder;
                                }
                                else
                                {
                                    int asciiOrder = string.CompareOrdinal(@this.asciiWaveform, objTemp.asciiWaveform);
                                    if (asciiOrder < 0)
                                    {
                                        result = asciiOrder;
                                    }
                                    else
                                    {
                                        if (asciiOrder > 0)
                                        {
                                            result = asciiOrder;
                                        }
                                        else
                                        {
                                            result = string.CompareOrdinal(@this.mermaidSequence, objTemp.mermaidSequence);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the key order of CompareTimingPackageFull but uses the caller's comp for both
        /// structural comparisons: handshakes here and timingParameters in
        /// CompareTimingPackageTail. Calling CompareTimingPackage instead would ignore comp for
        /// timingParameters.
        /// </summary>
        internal static int CompareTimingPackageWithComparer(System.Collections.IComparer comp, TimingSafetyDiag.TimingPackage @this, TimingSafetyDiag.TimingPackage objTemp, Unit unitVar)
        {
            int result;
            int serviceOrder = string.CompareOrdinal(@this.serviceId, objTemp.serviceId);
            if (serviceOrder < 0)
            {
                result = serviceOrder;
            }
            else
            {
                if (serviceOrder > 0)
                {
                    result = serviceOrder;
                }
                else
                {
                    int standardOrder = string.CompareOrdinal(@this.standard, objTemp.standard);
                    if (standardOrder < 0)
                    {
                        result = standardOrder;
                    }
                    else
                    {
                        if (standardOrder > 0)
                        {
                            result = standardOrder;
                        }
                        else
                        {
                            // Example: scanPeriodMs 100 against 100 gives 0, so handshakes are
                            // compared next.
                            int left = @this.scanPeriodMs;
                            int right = objTemp.scanPeriodMs;
                            int order = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                            if (order < 0)
                            {
                                result = order;
                            }
                            else
                            {
                                if (order > 0)
                                {
                                    result = order;
                                }
                                else
                                {
                                    // comp, not the generic comparer, decides how handshake
                                    // elements compare.
                                    int handshakeOrder = @this.handshakes.CompareTo((object)objTemp.handshakes, comp);
                                    if (handshakeOrder < 0)
                                    {
                                        result = handshakeOrder;
                                    }
                                    else
                                    {
                                        if (handshakeOrder > 0)
                                        {
                                            result = handshakeOrder;
                                        }
                                        else
                                        {
                                            // Passes comp on so the tail keys are compared with
                                            // the same comparer as handshakes.
                                            result = CompareTimingPackageTail(comp, @this, objTemp, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Folds nine package fields with the same step as HashWorkTimingParam, beginning with the
        /// output fields: mermaidSequence, asciiWaveform, wavedromJson and svg. Then come
        /// timingParameters and handshakes hashed with comp, then scanPeriodMs, standard and
        /// serviceId. These are exactly the fields EqualsTimingPackage compares, so packages that
        /// are equal under comp hash alike as long as comp's hashing agrees with its equality.
        /// </summary>
        internal static int HashTimingPackage(System.Collections.IEqualityComparer comp, TimingSafetyDiag.TimingPackage @this, Unit unitVar)
        {
            int num = 0;
            int num2 = -1640531527;
            string text = @this.mermaidSequence;
            int num3;
            // A null mermaidSequence contributes 0, giving a running value of -1640531527 + (0 +
            // (0 + 0)) = -1640531527 after the first step.
            if (text != null)
            {
                num3 = ((object)text).GetHashCode();
            }
            else
            {
                num3 = 0;
            }
            num = num2 + (num3 + ((num << 6) + (num >> 2)));
            int num4 = -1640531527;
            text = @this.asciiWaveform;
            int num5;
            if (text != null)
            {
                num5 = ((object)text).GetHashCode();
            }
            else
            {
                num5 = 0;
            }
            num = num4 + (num5 + ((num << 6) + (num >> 2)));
            int num6 = -1640531527;
            text = @this.wavedromJson;
            int num7;
            if (text != null)
            {
                num7 = ((object)text).GetHashCode();
            }
            else
            {
                num7 = 0;
            }
            num = num6 + (num7 + ((num << 6) + (num >> 2)));
            int num8 = -1640531527;
            text = @this.svg;
            int num9;
            if (text != null)
            {
                num9 = ((object)text).GetHashCode();
            }
            else
            {
                num9 = 0;
            }
            num = num8 + (num9 + ((num << 6) + (num >> 2)));
            // Both collections are hashed structurally with comp, matching the comp-based Equals
            // calls in EqualsTimingPackage. The next step folds in scanPeriodMs as its raw int
            // value.
            num = -1640531527 + (@this.timingParameters.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.handshakes.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.scanPeriodMs + ((num << 6) + (num >> 2)));
            int num10 = -1640531527;
            text = @this.standard;
            int num11;
            if (text != null)
            {
                num11 = ((object)text).GetHashCode();
            }
            else
            {
                num11 = 0;
            }
            num = num10 + (num11 + ((num << 6) + (num >> 2)));
            int num12 = -1640531527;
            // serviceId goes into the hash, and EqualsTimingPackage compares it as well.
            text = @this.serviceId;
            int num13;
            if (text != null)
            {
                num13 = ((object)text).GetHashCode();
            }
            else
            {
                num13 = 0;
            }
            num = num12 + (num13 + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Checks equality using the given comparer for handshakes and timingParameters. serviceId
        /// is checked as well, as in EqualsTimingPackageNullable. obj is not checked for null.
        /// </summary>
        internal static bool EqualsTimingPackage(TimingSafetyDiag.TimingPackage @this, TimingSafetyDiag.TimingPackage obj, System.Collections.IEqualityComparer comp, Unit unitVar)
        {
            bool result;
            // serviceId and standard share one condition. && stops at the first mismatch, so the
            // result is the same as checking them in two nested ifs.
            if (string.Equals(@this.serviceId, obj.serviceId) && string.Equals(@this.standard, obj.standard))
            {
                if (@this.scanPeriodMs == obj.scanPeriodMs)
                {
                    // handshakes and timingParameters use their structural Equals with comp. The
                    // strings after them use ordinal string.Equals, where two nulls count as
                    // equal.
                    if (@this.handshakes.Equals((object)obj.handshakes, comp))
                    {
                        if (@this.timingParameters.Equals((object)obj.timingParameters, comp))
                        {
                            if (string.Equals(@this.svg, obj.svg))
                            {
                                if (string.Equals(@this.wavedromJson, obj.wavedromJson))
                                {
                                    if (string.Equals(@this.asciiWaveform, obj.asciiWaveform))
                                    {
                                        result = string.Equals(@this.mermaidSequence, obj.mermaidSequence);
                                    }
                                    else
                                    {
                                        result = false;
                                    }
                                }
                                else
                                {
                                    result = false;
                                }
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Checks the same fields in the same order as EqualsTimingPackage, but tests obj for null
        /// first. For handshakes and timingParameters it uses F#'s built-in generic equality
        /// instead of a caller-supplied comparer.
        /// </summary>
        internal static bool EqualsTimingPackageNullable(TimingSafetyDiag.TimingPackage @this, TimingSafetyDiag.TimingPackage obj, Unit unitVar)
        {
            bool result;
            // A null obj gives false; @this is not checked.
            if (obj != null)
            {
                if (string.Equals(@this.serviceId, obj.serviceId))
                {
                    if (string.Equals(@this.standard, obj.standard))
                    {
                        if (@this.scanPeriodMs == obj.scanPeriodMs)
                        {
                            // GenericEqualityERIntrinsic is F#'s structural equality in
                            // equivalence-relation mode, under which a floating-point NaN equals
                            // itself.
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.handshakes, obj.handshakes))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.timingParameters, obj.timingParameters))
                                {
                                    if (string.Equals(@this.svg, obj.svg))
                                    {
                                        if (string.Equals(@this.wavedromJson, obj.wavedromJson))
                                        {
                                            if (string.Equals(@this.asciiWaveform, obj.asciiWaveform))
                                            {
                                                result = string.Equals(@this.mermaidSequence, obj.mermaidSequence);
                                            }
                                            else
                                            {
                                                result = false;
                                            }
                                        }
                                        else
                                        {
                                            result = false;
                                        }
                                    }
                                    else
                                    {
                                        result = false;
                                    }
                                }
                                else
                                {
                                    result = false;
                                }
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Runs once, before the first access to any static member of this class. Each list is
        /// built from nested Cons calls, so the outermost string becomes the head and the innermost
        /// sits just before Empty. TitleBlockFields, for example, starts with action and ends with
        /// buildCommit.
        /// </summary>
        static TimingComparers()
        {
            TitleBlockFields = FSharpList<string>.Cons("action", FSharpList<string>.Cons("segment_id", FSharpList<string>.Cons("fault_code", FSharpList<string>.Cons("format", FSharpList<string>.Cons("layout_mode", FSharpList<string>.Cons("paper_size", FSharpList<string>.Cons("drawing_no", FSharpList<string>.Cons("revision", FSharpList<string>.Cons("owner", FSharpList<string>.Cons("title", FSharpList<string>.Cons("drawn_by", FSharpList<string>.Cons("checked_by", FSharpList<string>.Cons("approved_by", FSharpList<string>.Cons("issue_date", FSharpList<string>.Cons("language", FSharpList<string>.Cons("sourceHash", FSharpList<string>.Cons("sourceSha", FSharpList<string>.Cons("buildCommit", FSharpList<string>.Empty))))))))))))))))));
            // Reads TimingAndHandshakeEmitter.TimingOptionKeyList, so that type's static data must
            // be ready at this point. The F# set drops repeated keys and keeps the rest in sorted
            // order, not in list order.
            KnownKeys = new FSharpSet<string>((IEnumerable<string>)TimingSafetyDiag.TimingAndHandshakeEmitter.TimingOptionKeyList);
            // Puts NONE at the head, ahead of the five DS2-HS codes.
            FaultCodes = FSharpList<string>.Cons("NONE", FSharpList<string>.Cons("DS2-HS01", FSharpList<string>.Cons("DS2-HS02", FSharpList<string>.Cons("DS2-HS03", FSharpList<string>.Cons("DS2-HS04", FSharpList<string>.Cons("DS2-HS05", FSharpList<string>.Empty))))));
            // Puts all at the head, followed by seven single formats from json to mermaid.
            OutputFormats = FSharpList<string>.Cons("all", FSharpList<string>.Cons("json", FSharpList<string>.Cons("html", FSharpList<string>.Cons("svg", FSharpList<string>.Cons("pdf", FSharpList<string>.Cons("ascii", FSharpList<string>.Cons("wavedrom", FSharpList<string>.Cons("mermaid", FSharpList<string>.Empty))))))));
        }
    }
}
