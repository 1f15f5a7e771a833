/*
 * Supplies structural equality, hashing and ordering for four record types: an API admission
 * report, a joint frame state, a device pose frame state and a token frame state. Each equality
 * method checks fields in a fixed order through nested ifs and returns false at the first
 * mismatch. Each comparison method works the same way and returns the first nonzero result, so
 * earlier keys outrank later ones. The two hash methods fold their fields into one int with a
 * shared shift-and-add step, so reordering those lines changes every hash value. The device pose
 * ordering is split over three methods that hand off to one another, passing the last comparison
 * result along as a parameter; the Unit parameters are never read, and the internal calls here
 * pass null! for them.
 */
using System;
using System.Collections.Generic;

#nullable enable
namespace PlantFeatures
{
    internal static partial class ComparisonHelpers
    {
        /// <summary>
        /// Hashes an admission report by folding fourteen fields into a running int, in the order
        /// written below. Option, map and list fields are hashed with the supplied comparer. Each
        /// step computes constant + fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2), where
        /// &gt;&gt; on an int is an arithmetic shift that keeps the sign. Additions wrap silently
        /// in C#'s default unchecked context, so large sums overflow without an exception.
        /// </summary>
        internal static int GetAdmissionReportHashCode(System.Collections.IEqualityComparer comp, Melronor.Runtime.ApiAdmissionReport @this, Microsoft.FSharp.Core.Unit unitVar)
        {
            // Starting from zero means the first step reduces to the constant plus the first
            // field's hash, because both shifts of 0 give 0.
            int hash = 0;
            // Option fields go through F#'s generic hash with comp, so the comparer decides how
            // the wrapped value contributes.
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<Melronor.Runtime.OriginColdBootVerification>>(comp, @this.originVerificationValue) + ((hash << 6) + (hash >> 2))));
            // Lists hash themselves through the structural GetHashCode overload that takes comp,
            // so element order affects the result.
            hash = -1640531527 + ((@this.appliedPatchList.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.executedStHash) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((@this.stallFindingList.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.stallReasonText) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(comp, @this.stallScanIndex) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.stallApiName) + ((hash << 6) + (hash >> 2))));
            // The int-to-string-set map is hashed structurally, covering both its keys and the
            // nested sets.
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<int, Microsoft.FSharp.Collections.FSharpSet<string>>>(comp, @this.effectiveStimulusMap) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((@this.roundRecordList.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((@this.receiptList.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, @this.plannedProductRoundsByApi) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, @this.plannedRoundsByApi) + ((hash << 6) + (hash >> 2))));
            // The int round count is added as its own hash value. Worked step: if hash were 4
            // before this line and defaultRoundCount were 10, the new value is -1640531527 + 10 +
            // 256 + 1 = -1640531260.
            hash = -1640531527 + ((@this.defaultRoundCount + ((hash << 6) + (hash >> 2))));
            // The profile name uses string.GetHashCode directly rather than comp, and a null name
            // contributes 0 instead of throwing.
            hash = -1640531527 + ((((object)@this.profileName) != null ? ((object)@this.profileName).GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
            return hash;
        }
        /// <summary>
        /// Compares two reports field by field with the supplied comparer. It returns true only
        /// when all eight checked fields match, in this order: stimulus map, stall API name, stall
        /// scan index, stall reason, stall findings, executed hash, applied patches and origin
        /// verification.
        /// </summary>
        internal static bool AdmissionReportEqualsWithComparer(Melronor.Runtime.ApiAdmissionReport @this, Melronor.Runtime.ApiAdmissionReport obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
        {
            // The map is checked first; a mismatch here returns false from the outermost else
            // without reading any other field.
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<int, Microsoft.FSharp.Collections.FSharpSet<string>>>(comp, @this.effectiveStimulusMap, obj.effectiveStimulusMap))
            {
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.stallApiName, obj.stallApiName))
                {
                    // The scan index is an int option, so None against Some never matches and two
                    // Some values compare their ints.
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(comp, @this.stallScanIndex, obj.stallScanIndex))
                    {
                        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.stallReasonText, obj.stallReasonText))
                        {
                            // The finding lists are read into locals and compared through the
                            // structural Equals overload that takes comp, which requires equal
                            // length and matching elements in order.
                            var findings = @this.stallFindingList;
                            var otherFindings = obj.stallFindingList;
                            if (findings.Equals(otherFindings, comp))
                            {
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.executedStHash, obj.executedStHash))
                                {
                                    var patches = @this.appliedPatchList;
                                    var otherPatches = obj.appliedPatchList;
                                    // Patch lists use the same comp-based structural Equals as the
                                    // findings.
                                    if (patches.Equals(otherPatches, comp))
                                    {
                                        // Reaching this line means the first seven fields matched,
                                        // so origin verification alone decides the result.
                                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<Melronor.Runtime.OriginColdBootVerification>>(comp, @this.originVerificationValue, obj.originVerificationValue);
                                    }
                                    else
                                    {
                                        // Each else branch in this ladder returns false for the
                                        // field tested at its matching if; no later field is
                                        // evaluated.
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
        /// Compares two reports with F#'s equivalence-relation generic equality, which takes no
        /// comparer and counts NaN as equal to NaN for any floats found inside the fields. It
        /// checks ten fields, from the receipt list through origin verification, and returns false
        /// at the first mismatch.
        /// </summary>
        internal static bool AdmissionReportEquals(Melronor.Runtime.ApiAdmissionReport @this, Melronor.Runtime.ApiAdmissionReport obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            // Receipt lists are compared first and round records second; both are F# lists, so
            // length and element order must match.
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.ApiAdmissionReceipt>>(@this.receiptList, obj.receiptList))
            {
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.ApiRoundRecord>>(@this.roundRecordList, obj.roundRecordList))
                {
                    // The stimulus map matches only when both maps hold the same keys with equal
                    // string sets.
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpMap<int, Microsoft.FSharp.Collections.FSharpSet<string>>>(@this.effectiveStimulusMap, obj.effectiveStimulusMap))
                    {
                        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(@this.stallApiName, obj.stallApiName))
                        {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(@this.stallScanIndex, obj.stallScanIndex))
                            {
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(@this.stallReasonText, obj.stallReasonText))
                                {
                                    // Stall findings are compared element by element in ER mode.
                                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.StallFinding>>(@this.stallFindingList, obj.stallFindingList))
                                    {
                                        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(@this.executedStHash, obj.executedStHash))
                                        {
                                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<string>>(@this.appliedPatchList, obj.appliedPatchList))
                                            {
                                                // With the nine earlier fields equal, the origin
                                                // verification option decides the result; two None
                                                // values compare equal.
                                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<Melronor.Runtime.OriginColdBootVerification>>(@this.originVerificationValue, obj.originVerificationValue);
                                            }
                                            else
                                            {
                                                // Every else in this ladder returns false for its
                                                // own field check and skips all later fields.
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
        /// <summary>
        /// Orders joint frame states by qValue, then qCommittedValue, then stationPositions,
        /// returning as soon as one key differs. phaseName and alphaValue play no part in this
        /// ordering. The fallback comparer is F#'s GenericComparer.
        /// </summary>
        internal static int CompareJointFrameStates(Melronor.Runtime.JointFrameState @this, Melronor.Runtime.JointFrameState obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            // The comparer is only consulted when none of <, > and == holds for the two doubles,
            // which happens only when at least one of them is NaN.
            var comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // Worked trace: qValue 1.5 against 2.0 gives -1 at the first test, 2.0 against 1.5
            // gives 1, and 2.0 against 2.0 gives 0, so the next key is tried.
            result = ((@this.qValue < obj.qValue) ? -1 : ((@this.qValue > obj.qValue) ? 1 : ((@this.qValue == obj.qValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, @this.qValue, obj.qValue))));
            // A negative or positive result ends the comparison here, so qCommittedValue is only
            // looked at when qValue ties.
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    var comparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // Same three-way double test for qCommittedValue, reusing result and again
                    // reaching the comparer only for NaN.
                    result = ((@this.qCommittedValue < obj.qCommittedValue) ? -1 : ((@this.qCommittedValue > obj.qCommittedValue) ? 1 : ((@this.qCommittedValue == obj.qCommittedValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer2, @this.qCommittedValue, obj.qCommittedValue))));
                    if (result < 0)
                    {
                        return result;
                    }
                    else
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        else
                        {
                            var comparer3 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            // With both doubles tied, the station position lists decide through
                            // their structural CompareTo with the generic comparer.
                            return @this.stationPositions.CompareTo(obj.stationPositions, comparer3);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same key order as CompareJointFrameStates, but the caller's comp replaces
        /// GenericComparer. It is used both for the NaN fallback and inside the station position
        /// list comparison, so a custom comparer also changes how list elements order.
        /// </summary>
        internal static int CompareJointFrameStatesWithComparer(System.Collections.IComparer comp, Melronor.Runtime.JointFrameState @this, Melronor.Runtime.JointFrameState objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            // qValue is compared first, with comp consulted only when one side is NaN.
            result = ((@this.qValue < objTemp.qValue) ? -1 : ((@this.qValue > objTemp.qValue) ? 1 : ((@this.qValue == objTemp.qValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.qValue, objTemp.qValue))));
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    int nextResult;
                    // The second key is held in nextResult and follows the same three-way pattern.
                    nextResult = ((@this.qCommittedValue < objTemp.qCommittedValue) ? -1 : ((@this.qCommittedValue > objTemp.qCommittedValue) ? 1 : ((@this.qCommittedValue == objTemp.qCommittedValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.qCommittedValue, objTemp.qCommittedValue))));
                    if (nextResult < 0)
                    {
                        return nextResult;
                    }
                    else
                    {
                        if (nextResult > 0)
                        {
                            return nextResult;
                        }
                        else
                        {
                            // Both doubles tied, so the station lists decide, with comp passed
                            // into their comparison.
                            return @this.stationPositions.CompareTo(objTemp.stationPositions, comp);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Equality for joint frame states over phaseName, alphaValue, qValue, qCommittedValue and
        /// stationPositions. Each double counts as equal when == holds or when both sides are NaN,
        /// so a state holding NaN still equals itself. 0.0 and -0.0 are equal through ==.
        /// </summary>
        internal static bool JointFrameStateEquals(Melronor.Runtime.JointFrameState @this, Melronor.Runtime.JointFrameState obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            // Static String.Equals accepts nulls: two null names are equal, null against a
            // non-null name is not, and the comparison is ordinal.
            if (System.String.Equals(@this.phaseName, obj.phaseName))
            {
                // Worked case: alphaValue NaN on both sides fails == but passes the IsNaN pair,
                // while NaN against 1.0 fails both tests and returns false.
                if (@this.alphaValue == obj.alphaValue || (double.IsNaN(@this.alphaValue) && double.IsNaN(obj.alphaValue)))
                {
                    if (@this.qValue == obj.qValue || (double.IsNaN(@this.qValue) && double.IsNaN(obj.qValue)))
                    {
                        if (@this.qCommittedValue == obj.qCommittedValue || (double.IsNaN(@this.qCommittedValue) && double.IsNaN(obj.qCommittedValue)))
                        {
                            // The station position lists use F# ER equality, which matches the NaN
                            // handling of the explicit checks above.
                            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<double>>(@this.stationPositions, obj.stationPositions);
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
        /// Compares only the stroke part of a device pose state: StrokeMetersValue, then
        /// StrokeTargetMetersValue, then SyncStateValue. It is the last stage of the ordered chain,
        /// reached through CompareDevicePoseFrameStatesFromResult.
        /// </summary>
        internal static int CompareDevicePoseFrameStates(Melronor.Runtime.DevicePoseFrameState @this, Melronor.Runtime.DevicePoseFrameState obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            var comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // Worked trace: stroke 0.25 against 0.5 returns -1 immediately, while two NaN strokes
            // fail all three tests and fall through to GenericComparer.
            result = ((@this.StrokeMetersValue < obj.StrokeMetersValue) ? -1 : ((@this.StrokeMetersValue > obj.StrokeMetersValue) ? 1 : ((@this.StrokeMetersValue == obj.StrokeMetersValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, @this.StrokeMetersValue, obj.StrokeMetersValue))));
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    var comparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    result = ((@this.StrokeTargetMetersValue < obj.StrokeTargetMetersValue) ? -1 : ((@this.StrokeTargetMetersValue > obj.StrokeTargetMetersValue) ? 1 : ((@this.StrokeTargetMetersValue == obj.StrokeTargetMetersValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer2, @this.StrokeTargetMetersValue, obj.StrokeTargetMetersValue))));
                    if (result < 0)
                    {
                        return result;
                    }
                    else
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        else
                        {
                            var comparer3 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            // CompareOrdinal compares UTF-16 code units and puts null before any
                            // non-null string. Its magnitude is not limited to 1, so only its sign
                            // carries meaning.
                            return String.CompareOrdinal(@this.SyncStateValue, obj.SyncStateValue);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Middle stage of the device pose ordering. n is the qCommitted result from
        /// CompareDevicePoseFrameStatesOrdered, which calls here only after ruling out negative
        /// values, so n is zero or positive. A positive n is returned unchanged. At zero, the
        /// method compares QAnchorValue, then QTargetValue, then hands off to the stroke
        /// comparison.
        /// </summary>
        internal static int CompareDevicePoseFrameStatesFromResult(Melronor.Runtime.DevicePoseFrameState @this, Melronor.Runtime.DevicePoseFrameState obj, int n, Microsoft.FSharp.Core.Unit unitVar)
        {
            // A positive n means the earlier key already ordered the pair; for example, qCommitted
            // 2.0 against 1.0 arrives as n = 1 and is returned.
            if (n > 0)
            {
                return n;
            }
            else
            {
                int result;
                var comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // QAnchorValue uses the same three-way double test, with GenericComparer only for
                // NaN.
                result = ((@this.QAnchorValue < obj.QAnchorValue) ? -1 : ((@this.QAnchorValue > obj.QAnchorValue) ? 1 : ((@this.QAnchorValue == obj.QAnchorValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, @this.QAnchorValue, obj.QAnchorValue))));
                if (result < 0)
                {
                    return result;
                }
                else
                {
                    if (result > 0)
                    {
                        return result;
                    }
                    else
                    {
                        var comparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        // QTargetValue is tried only when the anchors tie.
                        result = ((@this.QTargetValue < obj.QTargetValue) ? -1 : ((@this.QTargetValue > obj.QTargetValue) ? 1 : ((@this.QTargetValue == obj.QTargetValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer2, @this.QTargetValue, obj.QTargetValue))));
                        if (result < 0)
                        {
                            return result;
                        }
                        else
                        {
                            if (result > 0)
                            {
                                return result;
                            }
                            else
                            {
                                // All anchor and target keys tied, so the stroke fields and the
                                // sync state decide.
                                return CompareDevicePoseFrameStates(@this, obj, null!);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Full ordering for device pose states, by key: PhaseValue, QValue, QCommittedValue,
        /// QAnchorValue, QTargetValue, StrokeMetersValue, StrokeTargetMetersValue, SyncStateValue.
        /// DeviceIdValue, SystemNameValue and ActiveWorkIdValue do not affect order. This method
        /// compares the first three keys and the rest follow through the two methods it chains
        /// into.
        /// </summary>
        internal static int CompareDevicePoseFrameStatesOrdered(Melronor.Runtime.DevicePoseFrameState @this, Melronor.Runtime.DevicePoseFrameState obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            var comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // Phase is compared ordinally first, so phase "A" sorts before "B" whatever the
            // numeric fields hold.
            result = String.CompareOrdinal(@this.PhaseValue, obj.PhaseValue);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    int nextResult;
                    var comparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // QValue is the second key and is reached only on equal phases.
                    nextResult = ((@this.QValue < obj.QValue) ? -1 : ((@this.QValue > obj.QValue) ? 1 : ((@this.QValue == obj.QValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer2, @this.QValue, obj.QValue))));
                    if (nextResult < 0)
                    {
                        return nextResult;
                    }
                    else
                    {
                        if (nextResult > 0)
                        {
                            return nextResult;
                        }
                        else
                        {
                            int lastResult;
                            var comparer3 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            // Worked trace: with equal phase and QValue 3.0 on both sides,
                            // QCommittedValue 1.0 against 2.0 returns -1 here, while 2.0 against
                            // 1.0 gives lastResult 1, which the next stage returns unchanged.
                            lastResult = ((@this.QCommittedValue < obj.QCommittedValue) ? -1 : ((@this.QCommittedValue > obj.QCommittedValue) ? 1 : ((@this.QCommittedValue == obj.QCommittedValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer3, @this.QCommittedValue, obj.QCommittedValue))));
                            if (lastResult < 0)
                            {
                                return lastResult;
                            }
                            else
                            {
                                // lastResult is zero or positive at this point and is passed on,
                                // so the next stage either returns it or continues the tie-break.
                                return CompareDevicePoseFrameStatesFromResult(@this, obj, lastResult, null!);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Comparer-taking counterpart of CompareDevicePoseFrameStates, with the same stroke,
        /// stroke target and sync state order. comp is used only when a stroke double is NaN; the
        /// sync state is still compared ordinally, not through comp.
        /// </summary>
        internal static int CompareDevicePoseFrameStatesWithComparer(System.Collections.IComparer comp, Melronor.Runtime.DevicePoseFrameState @this, Melronor.Runtime.DevicePoseFrameState objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            // Stroke meters first; for example, 1.0 against 1.0 gives 0 and moves on to the stroke
            // target.
            result = ((@this.StrokeMetersValue < objTemp.StrokeMetersValue) ? -1 : ((@this.StrokeMetersValue > objTemp.StrokeMetersValue) ? 1 : ((@this.StrokeMetersValue == objTemp.StrokeMetersValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.StrokeMetersValue, objTemp.StrokeMetersValue))));
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    int nextResult;
                    nextResult = ((@this.StrokeTargetMetersValue < objTemp.StrokeTargetMetersValue) ? -1 : ((@this.StrokeTargetMetersValue > objTemp.StrokeTargetMetersValue) ? 1 : ((@this.StrokeTargetMetersValue == objTemp.StrokeTargetMetersValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.StrokeTargetMetersValue, objTemp.StrokeTargetMetersValue))));
                    if (nextResult < 0)
                    {
                        return nextResult;
                    }
                    else
                    {
                        if (nextResult > 0)
                        {
                            return nextResult;
                        }
                        else
                        {
                            // Final key: ordinal sync state comparison, with a null sync state
                            // sorting first.
                            return System.String.CompareOrdinal(@this.SyncStateValue, objTemp.SyncStateValue);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Comparer-taking middle stage: it returns a positive n unchanged. Otherwise it compares
        /// QAnchorValue and QTargetValue, with comp as the NaN fallback, and then defers to
        /// CompareDevicePoseFrameStatesWithComparer.
        /// </summary>
        internal static int CompareDevicePoseFrameStatesFromResultWithComparer(System.Collections.IComparer comp, Melronor.Runtime.DevicePoseFrameState @this, Melronor.Runtime.DevicePoseFrameState objTemp, int n, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            else
            {
                int result;
                // Anchor comparison, with comp reached only for NaN.
                result = ((@this.QAnchorValue < objTemp.QAnchorValue) ? -1 : ((@this.QAnchorValue > objTemp.QAnchorValue) ? 1 : ((@this.QAnchorValue == objTemp.QAnchorValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.QAnchorValue, objTemp.QAnchorValue))));
                if (result < 0)
                {
                    return result;
                }
                else
                {
                    if (result > 0)
                    {
                        return result;
                    }
                    else
                    {
                        int nextResult;
                        nextResult = ((@this.QTargetValue < objTemp.QTargetValue) ? -1 : ((@this.QTargetValue > objTemp.QTargetValue) ? 1 : ((@this.QTargetValue == objTemp.QTargetValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.QTargetValue, objTemp.QTargetValue))));
                        if (nextResult < 0)
                        {
                            return nextResult;
                        }
                        else
                        {
                            if (nextResult > 0)
                            {
                                return nextResult;
                            }
                            else
                            {
                                // Anchor and target tied, so the comparer-taking stroke stage
                                // decides.
                                return CompareDevicePoseFrameStatesWithComparer(comp, @this, objTemp, null!);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Comparer-taking entry point for the full device pose ordering, with the same eight-key
        /// order as CompareDevicePoseFrameStatesOrdered. comp only matters for NaN doubles, since
        /// both strings go through CompareOrdinal.
        /// </summary>
        internal static int CompareDevicePoseFrameStatesOrderedWithComparer(System.Collections.IComparer comp, Melronor.Runtime.DevicePoseFrameState @this, Melronor.Runtime.DevicePoseFrameState objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            int result;
            result = System.String.CompareOrdinal(@this.PhaseValue, objTemp.PhaseValue);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    int nextResult;
                    nextResult = ((@this.QValue < objTemp.QValue) ? -1 : ((@this.QValue > objTemp.QValue) ? 1 : ((@this.QValue == objTemp.QValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.QValue, objTemp.QValue))));
                    if (nextResult < 0)
                    {
                        return nextResult;
                    }
                    else
                    {
                        if (nextResult > 0)
                        {
                            return nextResult;
                        }
                        else
                        {
                            int lastResult;
                            // QCommittedValue result; a negative value returns here and anything
                            // else goes to the middle stage.
                            lastResult = ((@this.QCommittedValue < objTemp.QCommittedValue) ? -1 : ((@this.QCommittedValue > objTemp.QCommittedValue) ? 1 : ((@this.QCommittedValue == objTemp.QCommittedValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, @this.QCommittedValue, objTemp.QCommittedValue))));
                            if (lastResult < 0)
                            {
                                return lastResult;
                            }
                            else
                            {
                                // lastResult is zero or positive here and is forwarded together
                                // with comp.
                                return CompareDevicePoseFrameStatesFromResultWithComparer(comp, @this, objTemp, lastResult, null!);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hashes eleven device pose fields, from SyncStateValue through DeviceIdValue, with the
        /// same shift-and-add step as the admission report hash. Doubles and the optional work id
        /// go through comp, while the four plain strings use their own GetHashCode and contribute 0
        /// when null.
        /// </summary>
        internal static int GetDevicePoseFrameStateHashCode(System.Collections.IEqualityComparer comp, Melronor.Runtime.DevicePoseFrameState @this, Microsoft.FSharp.Core.Unit unitVar)
        {
            int hash = 0;
            // Starting from hash 0, this first step is just the constant plus the sync state's
            // hash, or the constant alone for a null sync state.
            hash = -1640531527 + ((((object)@this.SyncStateValue) != null ? ((object)@this.SyncStateValue).GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
            // Each double is hashed through comp, so the comparer decides how values such as NaN
            // or -0.0 contribute.
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.StrokeTargetMetersValue) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.StrokeMetersValue) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.QTargetValue) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.QAnchorValue) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.QCommittedValue) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.QValue) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((((object)@this.PhaseValue) != null ? ((object)@this.PhaseValue).GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
            // ActiveWorkIdValue is an option, so it is hashed through comp like the doubles rather
            // than with string.GetHashCode.
            hash = -1640531527 + ((Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.ActiveWorkIdValue) + ((hash << 6) + (hash >> 2))));
            hash = -1640531527 + ((((object)@this.SystemNameValue) != null ? ((object)@this.SystemNameValue).GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
            // DeviceIdValue is added last and goes through no further shift step.
            hash = -1640531527 + ((((object)@this.DeviceIdValue) != null ? ((object)@this.DeviceIdValue).GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
            return hash;
        }
        /// <summary>
        /// Comparer-based equality for device pose states over ActiveWorkIdValue, PhaseValue, the
        /// six doubles and SyncStateValue. Only the work id goes through comp; the doubles are
        /// compared with plain ==.
        /// </summary>
        internal static bool DevicePoseFrameStateEqualsWithComparer(Melronor.Runtime.DevicePoseFrameState @this, Melronor.Runtime.DevicePoseFrameState obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
        {
            // The work id option is compared first through comp.
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.ActiveWorkIdValue, obj.ActiveWorkIdValue))
            {
                // Phase uses static String.Equals, so two null phases match.
                if (System.String.Equals(@this.PhaseValue, obj.PhaseValue))
                {
                    // Plain == on doubles: 0.0 against -0.0 matches, and a mismatch falls to the
                    // matching else, which returns false.
                    if (@this.QValue == obj.QValue)
                    {
                        if (@this.QCommittedValue == obj.QCommittedValue)
                        {
                            if (@this.QAnchorValue == obj.QAnchorValue)
                            {
                                if (@this.QTargetValue == obj.QTargetValue)
                                {
                                    if (@this.StrokeMetersValue == obj.StrokeMetersValue)
                                    {
                                        if (@this.StrokeTargetMetersValue == obj.StrokeTargetMetersValue)
                                        {
                                            // Sync state is the final check, with static
                                            // String.Equals treating two nulls as equal.
                                            return System.String.Equals(@this.SyncStateValue, obj.SyncStateValue);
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
        /// Tail of DevicePoseFrameStateEquals covering QAnchorValue, QTargetValue,
        /// StrokeMetersValue, StrokeTargetMetersValue and SyncStateValue. Doubles match when ==
        /// holds or both are NaN, so 0.0 against -0.0 matches and NaN against 1.0 does not.
        /// </summary>
        internal static bool DevicePoseFrameStateNumericEquals(Melronor.Runtime.DevicePoseFrameState @this, Melronor.Runtime.DevicePoseFrameState obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (@this.QAnchorValue == obj.QAnchorValue || (double.IsNaN(@this.QAnchorValue) && double.IsNaN(obj.QAnchorValue)))
            {
                if (@this.QTargetValue == obj.QTargetValue || (double.IsNaN(@this.QTargetValue) && double.IsNaN(obj.QTargetValue)))
                {
                    if (@this.StrokeMetersValue == obj.StrokeMetersValue || (double.IsNaN(@this.StrokeMetersValue) && double.IsNaN(obj.StrokeMetersValue)))
                    {
                        if (@this.StrokeTargetMetersValue == obj.StrokeTargetMetersValue || (double.IsNaN(@this.StrokeTargetMetersValue) && double.IsNaN(obj.StrokeTargetMetersValue)))
                        {
                            // All four doubles matched, so the sync strings decide, with null
                            // equal to null.
                            return System.String.Equals(@this.SyncStateValue, obj.SyncStateValue);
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
        /// Full equality for device pose states across all eleven fields that
        /// GetDevicePoseFrameStateHashCode also hashes. This method checks the device id, system
        /// name, work id, phase and the two q values. The remaining numeric fields and the sync
        /// state are checked through DevicePoseFrameStateNumericEquals. Each double treats NaN as
        /// equal to NaN.
        /// </summary>
        internal static bool DevicePoseFrameStateEquals(Melronor.Runtime.DevicePoseFrameState @this, Melronor.Runtime.DevicePoseFrameState obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (System.String.Equals(@this.DeviceIdValue, obj.DeviceIdValue))
            {
                if (System.String.Equals(@this.SystemNameValue, obj.SystemNameValue))
                {
                    // The optional work id uses ER equality, so None matches None and Some values
                    // compare their strings.
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<string>>(@this.ActiveWorkIdValue, obj.ActiveWorkIdValue))
                    {
                        if (System.String.Equals(@this.PhaseValue, obj.PhaseValue))
                        {
                            if (@this.QValue == obj.QValue || (double.IsNaN(@this.QValue) && double.IsNaN(obj.QValue)))
                            {
                                if (@this.QCommittedValue == obj.QCommittedValue || (double.IsNaN(@this.QCommittedValue) && double.IsNaN(obj.QCommittedValue)))
                                {
                                    // With the first six fields equal, the numeric tail decides.
                                    return DevicePoseFrameStateNumericEquals(@this, obj, null!);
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
        /// Orders token frame states by TokenRootIdValue, then HostWorkIdValue ordinally, then
        /// WorldPositionValue, then AttachedSubTokensValue, stopping at the first nonzero result. A
        /// null obj sorts before any instance, so this method returns 1 for it.
        /// </summary>
        internal static int CompareTokenFrameStates(Melronor.Runtime.TokenFrameState @this, Melronor.Runtime.TokenFrameState obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (obj != null)
            {
                int result;
                var comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // The difference of two 0/1 flags yields exactly -1, 0 or 1, without subtracting
                // the ids themselves: ids 7 and 3 give 1 - 0 = 1, 3 and 7 give 0 - 1 = -1, and
                // equal ids give 0.
                result = ((@this.TokenRootIdValue > obj.TokenRootIdValue) ? 1 : 0) - ((@this.TokenRootIdValue < obj.TokenRootIdValue) ? 1 : 0);
                if (result < 0)
                {
                    return result;
                }
                else
                {
                    if (result > 0)
                    {
                        return result;
                    }
                    else
                    {
                        int nextResult;
                        var comparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        // Host work ids compare by UTF-16 code unit, and a null id sorts first.
                        nextResult = System.String.CompareOrdinal(@this.HostWorkIdValue, obj.HostWorkIdValue);
                        if (nextResult < 0)
                        {
                            return nextResult;
                        }
                        else
                        {
                            if (nextResult > 0)
                            {
                                return nextResult;
                            }
                            else
                            {
                                int lastResult;
                                var comparer3 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                // The world position is compared through its own structural
                                // CompareTo with GenericComparer.
                                lastResult = @this.WorldPositionValue.CompareTo(obj.WorldPositionValue, comparer3);
                                if (lastResult < 0)
                                {
                                    return lastResult;
                                }
                                else
                                {
                                    if (lastResult > 0)
                                    {
                                        return lastResult;
                                    }
                                    else
                                    {
                                        var comparer4 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                        // All earlier keys tied, so the attached sub-token value
                                        // decides, again through its structural CompareTo.
                                        return @this.AttachedSubTokensValue.CompareTo(obj.AttachedSubTokensValue, comparer4);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached only for a null obj: the instance is treated as greater.
                return 1;
            }
        }
        /// <summary>
        /// Comparer-taking counterpart of CompareTokenFrameStates with the same four-key order,
        /// passing comp into the world position and sub-token comparisons. The null test looks at
        /// obj, while every field is read from objTemp.
        /// </summary>
        internal static int CompareTokenFrameStatesWithComparer(System.Collections.IComparer comp, Melronor.Runtime.TokenFrameState @this, object obj, Melronor.Runtime.TokenFrameState objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            // Casting obj to TokenFrameState throws InvalidCastException when obj is a non-null
            // object of another type; a null obj skips straight to returning 1.
            if ((Melronor.Runtime.TokenFrameState)obj != null)
            {
                int result;
                // Same flag-difference trick as in CompareTokenFrameStates, giving -1, 0 or 1 for
                // the root ids.
                result = ((@this.TokenRootIdValue > objTemp.TokenRootIdValue) ? 1 : 0) - ((@this.TokenRootIdValue < objTemp.TokenRootIdValue) ? 1 : 0);
                if (result < 0)
                {
                    return result;
                }
                else
                {
                    if (result > 0)
                    {
                        return result;
                    }
                    else
                    {
                        int nextResult;
                        // Ordinal comparison of host work ids, which comp does not affect.
                        nextResult = System.String.CompareOrdinal(@this.HostWorkIdValue, objTemp.HostWorkIdValue);
                        if (nextResult < 0)
                        {
                            return nextResult;
                        }
                        else
                        {
                            if (nextResult > 0)
                            {
                                return nextResult;
                            }
                            else
                            {
                                int lastResult;
                                // World position compared structurally with the caller's comp.
                                lastResult = @this.WorldPositionValue.CompareTo(objTemp.WorldPositionValue, comp);
                                if (lastResult < 0)
                                {
                                    return lastResult;
                                }
                                else
                                {
                                    if (lastResult > 0)
                                    {
                                        return lastResult;
                                    }
                                    else
                                    {
                                        // Sub-tokens decide only when root id, host work id and
                                        // world position all tie.
                                        return @this.AttachedSubTokensValue.CompareTo(objTemp.AttachedSubTokensValue, comp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A null obj makes this instance compare greater.
                return 1;
            }
        }
    }
}
