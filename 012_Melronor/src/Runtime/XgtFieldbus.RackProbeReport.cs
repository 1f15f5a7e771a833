namespace Melronor.Runtime
{
    using System;
    using System.Diagnostics;
    using System.Net.Sockets;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    public static partial class XgtFieldbus
    {
        public sealed partial class XgtRackProbeReport : IEquatable<XgtRackProbeReport>, global::System.Collections.IStructuralEquatable, IComparable<XgtRackProbeReport>, IComparable, global::System.Collections.IStructuralComparable
        {
            internal string EndpointUsedValue;
            internal string TransportUsedValue;
            internal bool FallbackActivatedFlag;
            internal string PreflightModeValue;
            internal int WriteFramesSentCount;
            internal bool RestoreVerifiedFlag;
            internal long RttNanoseconds;
            internal XgtFieldbus.XgtHeaderDiag HeaderValue;
            internal FSharpOption<int> ScanTimeUsOption;
            internal FSharpOption<ushort> SlotModuleMaskOption;
            internal byte[] InputBytesBuffer;
            internal byte[] OutputBytesBuffer;
            internal FSharpList<string> ActiveInputList;
            internal FSharpList<string> ActiveOutputList;
            internal FSharpList<XgtFieldbus.XgtSlotContentionItem> ContentionResultList;

            public XgtRackProbeReport(string endpointUsed, string transportUsed, bool fallbackActivated, string preflightMode, int writeFramesSent, bool restoreVerified, long rttNs, XgtFieldbus.XgtHeaderDiag header, FSharpOption<int> scanTimeUsOpt, FSharpOption<ushort> slotModuleMaskOpt, byte[] inputBytes0To15, byte[] outputBytes0To15, FSharpList<string> activeInputs, FSharpList<string> activeOutputs, FSharpList<XgtFieldbus.XgtSlotContentionItem> contentionResults)
            {
                EndpointUsedValue = endpointUsed;
                TransportUsedValue = transportUsed;
                FallbackActivatedFlag = fallbackActivated;
                PreflightModeValue = preflightMode;
                WriteFramesSentCount = writeFramesSent;
                RestoreVerifiedFlag = restoreVerified;
                RttNanoseconds = rttNs;
                HeaderValue = header;
                ScanTimeUsOption = scanTimeUsOpt;
                SlotModuleMaskOption = slotModuleMaskOpt;
                InputBytesBuffer = inputBytes0To15;
                OutputBytesBuffer = outputBytes0To15;
                ActiveInputList = activeInputs;
                ActiveOutputList = activeOutputs;
                ContentionResultList = contentionResults;
            }

            public string EndpointUsed => EndpointUsedValue;
            public string TransportUsed => TransportUsedValue;
            public bool FallbackActivated => FallbackActivatedFlag;
            public string PreflightMode => PreflightModeValue;
            public int WriteFramesSent => WriteFramesSentCount;
            public bool RestoreVerified => RestoreVerifiedFlag;
            public long RttNs => RttNanoseconds;
            public XgtFieldbus.XgtHeaderDiag Header => HeaderValue;
            public FSharpOption<int> ScanTimeUsOpt => ScanTimeUsOption;
            public FSharpOption<ushort> SlotModuleMaskOpt => SlotModuleMaskOption;
            public byte[] InputBytes0To15 => InputBytesBuffer;
            public byte[] OutputBytes0To15 => OutputBytesBuffer;
            public FSharpList<string> ActiveInputs => ActiveInputList;
            public FSharpList<string> ActiveOutputs => ActiveOutputList;
            public FSharpList<XgtFieldbus.XgtSlotContentionItem> ContentionResults => ContentionResultList;

            /// <summary>
            /// Orders reports field by field: endpoint, transport, fallback flag, preflight mode,
            /// write frames sent, restore flag, RTT, header, scan time, slot mask, input bytes. The
            /// first nonzero result decides. Callers must test only the sign, because
            /// CompareOrdinal can return magnitudes other than 1. A null argument sorts first, so
            /// any report compares greater than null.
            /// </summary>
            public int CompareTo(XgtRackProbeReport obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        global::System.Collections.IComparer comparer = LanguagePrimitives.GenericComparer;
                        int endpointCompare;
                        // CompareOrdinal compares UTF-16 code units without culture rules. That
                        // matches the ordinal string.Equals used by Equals, so both methods agree
                        // on whether two strings match. A null endpoint sorts before any non-null
                        // one.
                        endpointCompare = string.CompareOrdinal(EndpointUsedValue, obj.EndpointUsedValue);
                        if (endpointCompare < 0)
                        {
                            return endpointCompare;
                        }
                        else if (endpointCompare > 0)
                        {
                            return endpointCompare;
                        }
                        else
                        {
                            comparer = LanguagePrimitives.GenericComparer;
                            int transportCompare;
                            transportCompare = string.CompareOrdinal(TransportUsedValue, obj.TransportUsedValue);
                            if (transportCompare < 0)
                            {
                                return transportCompare;
                            }
                            else if (transportCompare > 0)
                            {
                                return transportCompare;
                            }
                            else
                            {
                                comparer = LanguagePrimitives.GenericComparer;
                                int fallbackCompare;
                                // False sorts before true. This report true and the other false
                                // gives 1, the reverse gives -1, and equal flags give 0.
                                fallbackCompare = (FallbackActivatedFlag == true) ? ((obj.FallbackActivatedFlag == true) ? 0 : 1) : ((obj.FallbackActivatedFlag == true) ? -1 : 0);
                                if (fallbackCompare < 0)
                                {
                                    return fallbackCompare;
                                }
                                else if (fallbackCompare > 0)
                                {
                                    return fallbackCompare;
                                }
                                else
                                {
                                    comparer = LanguagePrimitives.GenericComparer;
                                    int modeCompare;
                                    modeCompare = string.CompareOrdinal(PreflightModeValue, obj.PreflightModeValue);
                                    if (modeCompare < 0)
                                    {
                                        return modeCompare;
                                    }
                                    else if (modeCompare > 0)
                                    {
                                        return modeCompare;
                                    }
                                    else
                                    {
                                        comparer = LanguagePrimitives.GenericComparer;
                                        int framesCompare;
                                        // Compared with relational operators rather than by
                                        // subtraction. Subtracting the counts and narrowing the
                                        // result to int could overflow and flip the sign; this
                                        // form cannot.
                                        framesCompare = (WriteFramesSentCount > obj.WriteFramesSentCount) ? 1 : ((WriteFramesSentCount < obj.WriteFramesSentCount) ? -1 : 0);
                                        if (framesCompare < 0)
                                        {
                                            return framesCompare;
                                        }
                                        else if (framesCompare > 0)
                                        {
                                            return framesCompare;
                                        }
                                        else
                                        {
                                            comparer = LanguagePrimitives.GenericComparer;
                                            int restoreCompare;
                                            restoreCompare = (RestoreVerifiedFlag == true) ? ((obj.RestoreVerifiedFlag == true) ? 0 : 1) : ((obj.RestoreVerifiedFlag == true) ? -1 : 0);
                                            if (restoreCompare < 0)
                                            {
                                                return restoreCompare;
                                            }
                                            else if (restoreCompare > 0)
                                            {
                                                return restoreCompare;
                                            }
                                            else
                                            {
                                                comparer = LanguagePrimitives.GenericComparer;
                                                int rttCompare;
                                                // Uses the same relational form as the frame count,
                                                // so large RTT differences cannot overflow into the
                                                // wrong sign.
                                                rttCompare = (RttNanoseconds > obj.RttNanoseconds) ? 1 : ((RttNanoseconds < obj.RttNanoseconds) ? -1 : 0);
                                                if (rttCompare < 0)
                                                {
                                                    return rttCompare;
                                                }
                                                else if (rttCompare > 0)
                                                {
                                                    return rttCompare;
                                                }
                                                else
                                                {
                                                    comparer = LanguagePrimitives.GenericComparer;
                                                    int headerCompare;
                                                    XgtFieldbus.XgtHeaderDiag header = HeaderValue;
                                                    XgtFieldbus.XgtHeaderDiag otherHeader = obj.HeaderValue;
                                                    // This overload orders the header with F#'s generic
                                                    // comparer, while the IComparer overload passes the
                                                    // caller's comparer. The two overloads can therefore
                                                    // disagree only from this field onward.
                                                    headerCompare = header.CompareTo(otherHeader, comparer);
                                                    if (headerCompare < 0)
                                                    {
                                                        return headerCompare;
                                                    }
                                                    else if (headerCompare > 0)
                                                    {
                                                        return headerCompare;
                                                    }
                                                    else
                                                    {
                                                        int scanTimeCompare;
                                                        // F# generic comparison puts None before any Some
                                                        // and otherwise compares the carried values. A
                                                        // report with no scan time therefore sorts ahead of
                                                        // one that has a scan time.
                                                        scanTimeCompare = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(LanguagePrimitives.GenericComparer, ScanTimeUsOption, obj.ScanTimeUsOption);
                                                        if (scanTimeCompare < 0)
                                                        {
                                                            return scanTimeCompare;
                                                        }
                                                        else if (scanTimeCompare > 0)
                                                        {
                                                            return scanTimeCompare;
                                                        }
                                                        else
                                                        {
                                                            int slotMaskCompare;
                                                            // Follows the same None-before-Some rule for the
                                                            // slot mask.
                                                            slotMaskCompare = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<ushort>>(LanguagePrimitives.GenericComparer, SlotModuleMaskOption, obj.SlotModuleMaskOption);
                                                            if (slotMaskCompare < 0)
                                                            {
                                                                return slotMaskCompare;
                                                            }
                                                            else if (slotMaskCompare > 0)
                                                            {
                                                                return slotMaskCompare;
                                                            }
                                                            else
                                                            {
                                                                int inputCompare;
                                                                // F# generic comparison on arrays compares lengths
                                                                // first and bytes only after that. So a 1-byte
                                                                // buffer [9] sorts before a 2-byte buffer [0, 0].
                                                                inputCompare = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(LanguagePrimitives.GenericComparer, InputBytesBuffer, obj.InputBytesBuffer);
                                                                if (inputCompare < 0)
                                                                {
                                                                    return inputCompare;
                                                                }
                                                                else
                                                                {
                                                                    // A negative input result returns at once. A zero or
                                                                    // positive result is passed on to
                                                                    // CompareRackProbeReports together with that value.
                                                                    // Output bytes, the active point lists and the
                                                                    // contention results are not compared anywhere else
                                                                    // in this method.
                                                                    return XgtFieldbus.CompareRackProbeReports(this, obj, inputCompare, null);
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
                        }
                    }
                    else
                    {
                        // A non-null report always sorts after a null one.
                        return 1;
                    }
                }
                else
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            /// <summary>
            /// The cast throws InvalidCastException for an object of another type. A null argument
            /// passes the cast and returns 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((XgtRackProbeReport)obj);
            }

            /// <summary>
            /// Uses the same field order as CompareTo(XgtRackProbeReport). Here the caller's
            /// comparer replaces F#'s generic comparer for the header, the option fields, the byte
            /// buffers and the helper call. Strings, flags and numbers ignore comp. The cast throws
            /// InvalidCastException for an object of another type.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                XgtRackProbeReport other = (XgtRackProbeReport)obj;
                if (this != null)
                {
                    if ((XgtRackProbeReport)obj != null)
                    {
                        int endpointCompare;
                        endpointCompare = string.CompareOrdinal(EndpointUsedValue, other.EndpointUsedValue);
                        if (endpointCompare < 0)
                        {
                            return endpointCompare;
                        }
                        else if (endpointCompare > 0)
                        {
                            return endpointCompare;
                        }
                        else
                        {
                            int transportCompare;
                            transportCompare = string.CompareOrdinal(TransportUsedValue, other.TransportUsedValue);
                            if (transportCompare < 0)
                            {
                                return transportCompare;
                            }
                            else if (transportCompare > 0)
                            {
                                return transportCompare;
                            }
                            else
                            {
                                int flagCompare;
                                flagCompare = (FallbackActivatedFlag == true) ? ((other.FallbackActivatedFlag == true) ? 0 : 1) : ((other.FallbackActivatedFlag == true) ? -1 : 0);
                                if (flagCompare < 0)
                                {
                                    return flagCompare;
                                }
                                else if (flagCompare > 0)
                                {
                                    return flagCompare;
                                }
                                else
                                {
                                    int modeCompare;
                                    modeCompare = string.CompareOrdinal(PreflightModeValue, other.PreflightModeValue);
                                    if (modeCompare < 0)
                                    {
                                        return modeCompare;
                                    }
                                    else if (modeCompare > 0)
                                    {
                                        return modeCompare;
                                    }
                                    else
                                    {
                                        int countCompare;
                                        countCompare = (WriteFramesSentCount > other.WriteFramesSentCount) ? 1 : ((WriteFramesSentCount < other.WriteFramesSentCount) ? -1 : 0);
                                        if (countCompare < 0)
                                        {
                                            return countCompare;
                                        }
                                        else if (countCompare > 0)
                                        {
                                            return countCompare;
                                        }
                                        else
                                        {
                                            flagCompare = (RestoreVerifiedFlag == true) ? ((other.RestoreVerifiedFlag == true) ? 0 : 1) : ((other.RestoreVerifiedFlag == true) ? -1 : 0);
                                            if (flagCompare < 0)
                                            {
                                                return flagCompare;
                                            }
                                            else if (flagCompare > 0)
                                            {
                                                return flagCompare;
                                            }
                                            else
                                            {
                                                countCompare = (RttNanoseconds > other.RttNanoseconds) ? 1 : ((RttNanoseconds < other.RttNanoseconds) ? -1 : 0);
                                                if (countCompare < 0)
                                                {
                                                    return countCompare;
                                                }
                                                else if (countCompare > 0)
                                                {
                                                    return countCompare;
                                                }
                                                else
                                                {
                                                    int headerCompare;
                                                    XgtFieldbus.XgtHeaderDiag header = HeaderValue;
                                                    XgtFieldbus.XgtHeaderDiag otherHeader = other.HeaderValue;
                                                    headerCompare = header.CompareTo(otherHeader, comp);
                                                    if (headerCompare < 0)
                                                    {
                                                        return headerCompare;
                                                    }
                                                    else if (headerCompare > 0)
                                                    {
                                                        return headerCompare;
                                                    }
                                                    else
                                                    {
                                                        int scanTimeCompare;
                                                        scanTimeCompare = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, ScanTimeUsOption, other.ScanTimeUsOption);
                                                        if (scanTimeCompare < 0)
                                                        {
                                                            return scanTimeCompare;
                                                        }
                                                        else if (scanTimeCompare > 0)
                                                        {
                                                            return scanTimeCompare;
                                                        }
                                                        else
                                                        {
                                                            int slotMaskCompare;
                                                            slotMaskCompare = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<ushort>>(comp, SlotModuleMaskOption, other.SlotModuleMaskOption);
                                                            if (slotMaskCompare < 0)
                                                            {
                                                                return slotMaskCompare;
                                                            }
                                                            else if (slotMaskCompare > 0)
                                                            {
                                                                return slotMaskCompare;
                                                            }
                                                            else
                                                            {
                                                                int inputCompare;
                                                                inputCompare = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, InputBytesBuffer, other.InputBytesBuffer);
                                                                if (inputCompare < 0)
                                                                {
                                                                    return inputCompare;
                                                                }
                                                                else
                                                                {
                                                                    // Passes comp on, so the remaining fields follow the
                                                                    // same comparer as the rest of this overload.
                                                                    return XgtFieldbus.CompareRackProbeReportsWith(comp, this, other, inputCompare, null);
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
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if ((XgtRackProbeReport)obj != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            /// <summary>
            /// Each field mixed in here is also compared by Equals, so equal reports always get
            /// equal hashes. A field that is hashed here but left out of Equals would break that
            /// rule. The fields are mixed in the reverse of the order Equals checks them, from the
            /// contention list up to the endpoint. That order changes the hash value but does not
            /// affect correctness.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hash;
                    hash = 0;
                    // Each step adds a fixed constant, the field's hash, and (hash << 6) + (hash
                    // >> 2) of the running value. Starting from 0, the first step is just the
                    // constant plus the contention hash. With a running value of 4, the mix term
                    // is 256 + 1 = 257. These sums overflow routinely and must wrap, as they do in
                    // the default unchecked context; a checked build would throw here.
                    hash = -1640531527 + (ContentionResultList.GetHashCode(comp) + (((hash << 6) + (hash >> 2))));
                    hash = -1640531527 + (ActiveOutputList.GetHashCode(comp) + (((hash << 6) + (hash >> 2))));
                    hash = -1640531527 + (ActiveInputList.GetHashCode(comp) + (((hash << 6) + (hash >> 2))));
                    // F# generic hashing covers the bytes of the array, not its reference, which
                    // matches the element-wise array equality in Equals. Changing a buffer's bytes
                    // while the report is a key in a hashed collection changes its hash, so the
                    // report can no longer be found.
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, OutputBytesBuffer) + (((hash << 6) + (hash >> 2))));
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, InputBytesBuffer) + (((hash << 6) + (hash >> 2))));
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<ushort>>(comp, SlotModuleMaskOption) + (((hash << 6) + (hash >> 2))));
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, ScanTimeUsOption) + (((hash << 6) + (hash >> 2))));
                    hash = -1640531527 + (HeaderValue.GetHashCode(comp) + (((hash << 6) + (hash >> 2))));
                    // Folds the 64-bit value to 32 bits by xoring its two halves. For example,
                    // 4294967297 has low and high halves of 1 and 1, so it folds to 0.
                    hash = -1640531527 + (((int)RttNanoseconds ^ (int)(RttNanoseconds >> 32)) + (((hash << 6) + (hash >> 2))));
                    hash = -1640531527 + ((RestoreVerifiedFlag ? 1 : 0) + (((hash << 6) + (hash >> 2))));
                    hash = -1640531527 + (((int)WriteFramesSentCount ^ (int)(WriteFramesSentCount >> 32)) + (((hash << 6) + (hash >> 2))));
                    // String hashes ignore comp and use string.GetHashCode. .NET randomizes that
                    // hash per process, so these hashes must not be stored or compared across
                    // runs. A null string contributes 0.
                    hash = -1640531527 + ((((PreflightModeValue != null) ? (PreflightModeValue.GetHashCode()) : (0)) + (((hash << 6) + (hash >> 2)))));
                    hash = -1640531527 + ((FallbackActivatedFlag ? 1 : 0) + (((hash << 6) + (hash >> 2))));
                    hash = -1640531527 + ((((TransportUsedValue != null) ? (TransportUsedValue.GetHashCode()) : (0)) + (((hash << 6) + (hash >> 2)))));
                    hash = -1640531527 + ((((EndpointUsedValue != null) ? (EndpointUsedValue.GetHashCode()) : (0)) + (((hash << 6) + (hash >> 2)))));
                    return hash;
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// Uses F#'s generic equality comparer, so the hash follows the same structural rules
            /// as Equals(XgtRackProbeReport), where arrays and lists are compared by content.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Checks scalars and strings first and the lists last, so unequal reports are usually
            /// rejected before any list is walked. comp applies only to the header, the options,
            /// the buffers and the lists. Strings use ordinal string.Equals, consistent with
            /// CompareOrdinal in CompareTo.
            /// </summary>
            public bool Equals(XgtRackProbeReport obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(EndpointUsedValue, obj.EndpointUsedValue))
                        {
                            if (string.Equals(TransportUsedValue, obj.TransportUsedValue))
                            {
                                if (FallbackActivatedFlag == obj.FallbackActivatedFlag)
                                {
                                    if (string.Equals(PreflightModeValue, obj.PreflightModeValue))
                                    {
                                        if (WriteFramesSentCount == obj.WriteFramesSentCount)
                                        {
                                            if (RestoreVerifiedFlag == obj.RestoreVerifiedFlag)
                                            {
                                                if (RttNanoseconds == obj.RttNanoseconds)
                                                {
                                                    XgtFieldbus.XgtHeaderDiag header = HeaderValue;
                                                    XgtFieldbus.XgtHeaderDiag otherHeader = obj.HeaderValue;
                                                    if (header.Equals(otherHeader, comp))
                                                    {
                                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, ScanTimeUsOption, obj.ScanTimeUsOption))
                                                        {
                                                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<ushort>>(comp, SlotModuleMaskOption, obj.SlotModuleMaskOption))
                                                            {
                                                                // F# generic equality compares byte arrays element
                                                                // by element, not by reference, so two distinct
                                                                // buffers holding the same bytes are equal.
                                                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, InputBytesBuffer, obj.InputBytesBuffer))
                                                                {
                                                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, OutputBytesBuffer, obj.OutputBytesBuffer))
                                                                    {
                                                                        global::Microsoft.FSharp.Collections.FSharpList<string> list = ActiveInputList;
                                                                        global::Microsoft.FSharp.Collections.FSharpList<string> otherList = obj.ActiveInputList;
                                                                        // List equality is element-wise and sensitive to
                                                                        // order. The same points in a different order make
                                                                        // two reports unequal.
                                                                        if (list.Equals(otherList, comp))
                                                                        {
                                                                            list = ActiveOutputList;
                                                                            otherList = obj.ActiveOutputList;
                                                                            if (list.Equals(otherList, comp))
                                                                            {
                                                                                global::Microsoft.FSharp.Collections.FSharpList<XgtFieldbus.XgtSlotContentionItem> contention = ContentionResultList;
                                                                                global::Microsoft.FSharp.Collections.FSharpList<XgtFieldbus.XgtSlotContentionItem> otherContention = obj.ContentionResultList;
                                                                                return contention.Equals(otherContention, comp);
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
                    return obj == null;
                }
            }

            /// <summary>
            /// An object of another type, or null, gives false rather than an exception, unlike
            /// CompareTo(object).
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                XgtRackProbeReport self = this;
                XgtRackProbeReport other = obj as XgtRackProbeReport;
                if (other != null)
                {
                    return self.Equals(other, comp);
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Checks the fields in the same order as the comparer overload, but uses F#'s ER
            /// equality, under which every value equals itself, as IEquatable requires. The
            /// comparer overload leaves that to comp.
            /// </summary>
            public bool Equals(XgtRackProbeReport obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(EndpointUsedValue, obj.EndpointUsedValue))
                        {
                            if (string.Equals(TransportUsedValue, obj.TransportUsedValue))
                            {
                                if (FallbackActivatedFlag == obj.FallbackActivatedFlag)
                                {
                                    if (string.Equals(PreflightModeValue, obj.PreflightModeValue))
                                    {
                                        if (WriteFramesSentCount == obj.WriteFramesSentCount)
                                        {
                                            if (RestoreVerifiedFlag == obj.RestoreVerifiedFlag)
                                            {
                                                if (RttNanoseconds == obj.RttNanoseconds)
                                                {
                                                    if (HeaderValue.Equals(obj.HeaderValue))
                                                    {
                                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(ScanTimeUsOption, obj.ScanTimeUsOption))
                                                        {
                                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<ushort>>(SlotModuleMaskOption, obj.SlotModuleMaskOption))
                                                            {
                                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(InputBytesBuffer, obj.InputBytesBuffer))
                                                                {
                                                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(OutputBytesBuffer, obj.OutputBytesBuffer))
                                                                    {
                                                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(ActiveInputList, obj.ActiveInputList))
                                                                        {
                                                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(ActiveOutputList, obj.ActiveOutputList))
                                                                            {
                                                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<XgtFieldbus.XgtSlotContentionItem>>(ContentionResultList, obj.ContentionResultList);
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
                    return obj == null;
                }
            }

            /// <summary>
            /// Any object that is not a report, including null, returns false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                XgtRackProbeReport other = obj as XgtRackProbeReport;
                if (other != null)
                {
                    return this.Equals(other);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Forwards each int to Inner and returns its string unchanged. It is the last stage of the
        /// AreaFormatter chain.
        /// </summary>
        [Serializable]
        internal sealed class ForwardIntToString : FSharpFunc<int, string>
        {
            /// <summary>
            /// Hides Inner from debugger variable windows. Inner is still a public, writable field
            /// that Invoke reads on every call, so replacing it changes later calls.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            /// <summary>
            /// DebuggerNonUserCode makes the debugger step over this constructor when Just My Code
            /// is on.
            /// </summary>
            [DebuggerNonUserCode]
            internal ForwardIntToString(FSharpFunc<int, string> inner)

            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// The middle stage of the AreaFormatter chain. It applies the string to Inner and wraps
        /// the function that comes back.
        /// </summary>
        [Serializable]
        internal sealed class ForwardStringToIntFunc : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;
            [DebuggerNonUserCode]
            internal ForwardStringToIntFunc(FSharpFunc<string, FSharpFunc<int, string>> inner)

            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string text)
            {
                FSharpFunc<int, string> next = Inner.Invoke(text);
                return new ForwardIntToString(next);
            }
        }

        /// <summary>
        /// A curried function taking a string, a string and an int. Each partial application wraps
        /// its result, so a full call goes through this class, then ForwardStringToIntFunc, then
        /// ForwardIntToString before Inner's final string comes back. [Serializable] covers only
        /// the wrapper; serializing succeeds only if Inner is serializable too.
        /// </summary>
        [Serializable]
        internal sealed class AreaFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;
            [DebuggerNonUserCode]
            internal AreaFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)

            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string text)
            {
                FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(text);
                return new ForwardStringToIntFunc(next);
            }
        }

        [Serializable]
        internal sealed class ForwardIntToStringAlt : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            [DebuggerNonUserCode]
            internal ForwardIntToStringAlt(FSharpFunc<int, string> inner)

            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// A curried function taking a string and then an int. The partial result is wrapped in
        /// ForwardIntToStringAlt.
        /// </summary>
        [Serializable]
        internal sealed class BitOffsetFormatter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;
            [DebuggerNonUserCode]
            internal BitOffsetFormatter(FSharpFunc<string, FSharpFunc<int, string>> inner)

            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string text)
            {
                FSharpFunc<int, string> next = Inner.Invoke(text);
                return new ForwardIntToStringAlt(next);
            }
        }

        [Serializable]
        internal sealed class ForwardStringToStringA : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal ForwardStringToStringA(FSharpFunc<string, string> inner)

            {
                this.Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        [Serializable]
        internal sealed class ForwardDataSizeStringFunc : FSharpFunc<XgtDataSize, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<XgtDataSize, FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal ForwardDataSizeStringFunc(FSharpFunc<XgtDataSize, FSharpFunc<string, string>> inner)

            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(XgtDataSize size)
            {
                FSharpFunc<string, string> next = Inner.Invoke(size);
                return new ForwardStringToStringA(next);
            }
        }

        [Serializable]
        internal sealed class ForwardIntDataSizeFunc : FSharpFunc<int, FSharpFunc<XgtDataSize, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<XgtDataSize, FSharpFunc<string, string>>> Inner;
            [DebuggerNonUserCode]
            internal ForwardIntDataSizeFunc(FSharpFunc<int, FSharpFunc<XgtDataSize, FSharpFunc<string, string>>> inner)

            {
                this.Inner = inner;
            }

            public override FSharpFunc<XgtDataSize, FSharpFunc<string, string>> Invoke(int value)
            {
                FSharpFunc<XgtDataSize, FSharpFunc<string, string>> next = Inner.Invoke(value);
                return new ForwardDataSizeStringFunc(next);
            }
        }

        /// <summary>
        /// A curried function taking two ints, an XgtDataSize and a string. Its stages are this
        /// class, ForwardIntDataSizeFunc, ForwardDataSizeStringFunc and ForwardStringToStringA, so
        /// a full call allocates three wrappers.
        /// </summary>
        [Serializable]
        internal sealed class ChannelRangeFormatter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<XgtDataSize, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<XgtDataSize, FSharpFunc<string, string>>>> Inner;
            [DebuggerNonUserCode]
            internal ChannelRangeFormatter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<XgtDataSize, FSharpFunc<string, string>>>> inner)

            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<XgtDataSize, FSharpFunc<string, string>>> Invoke(int value)
            {
                FSharpFunc<int, FSharpFunc<XgtDataSize, FSharpFunc<string, string>>> next = Inner.Invoke(value);
                return new ForwardIntDataSizeFunc(next);
            }
        }

        [Serializable]
        internal sealed class ForwardStringToStringB : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal ForwardStringToStringB(FSharpFunc<string, string> inner)

            {
                this.Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// A curried function taking two strings. The second stage is ForwardStringToStringB.
        /// </summary>
        [Serializable]
        internal sealed class BitIndexErrorFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal BitIndexErrorFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)

            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new ForwardStringToStringB(next);
            }
        }

        [Serializable]
        internal sealed class ForwardStringToStringC : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal ForwardStringToStringC(FSharpFunc<string, string> inner)

            {
                this.Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        /// <summary>
        /// A curried function taking two strings. The second stage is ForwardStringToStringC.
        /// </summary>
        [Serializable]
        internal sealed class UnsupportedSchemeFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal UnsupportedSchemeFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)

            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new ForwardStringToStringC(next);
            }
        }

        [Serializable]
        internal sealed partial class QueryParameterParser : FSharpFunc<string, FSharpOption<int>>
        {
            /// <summary>
            /// Maps a string to an FSharpOption&lt;int&gt;. F# represents None as null, so a result
            /// must be tested, for example with IsSome, before its Value is read.
            /// </summary>
            [DebuggerNonUserCode]
            internal QueryParameterParser()

            {
            }
        }
    }
}
