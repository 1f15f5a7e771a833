/*
 * Defines two value-like classes, a command receipt and a frame that holds string identifiers,
 * scan counters, a status, an optional fault, a SilsControlState and a string-keyed map of
 * PlantSnapshot values. Each class sets its fields only in the constructor and exposes them
 * through read-only properties. Both classes give structural equality, hashing and ordering over
 * all their fields, using F# core helpers for the option, map and control members. Frames order
 * field by field in a fixed sequence. Receipts pass ordering to SilsComparisonHelpers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using PlantFeatures;

namespace Melronor.Runtime
{
    /// <summary>
    /// The attributes mark this class for serialization and for F# tooling to treat as a record.
    /// Equality and hashing cover all five fields, so two receipts built from the same values are
    /// interchangeable as dictionary keys.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsCommandReceipt : IEquatable<SilsCommandReceipt>, IStructuralEquatable, IComparable<SilsCommandReceipt>, IComparable, IStructuralComparable
    {
        internal string receiptId;
        internal string receiptGeneration;
        internal string receiptKind;
        internal string receiptStatus;
        /// <summary>
        /// Holds F# Some or None. Equality and hashing treat None as a real value, so a receipt
        /// with no applied scan never equals one that has any scan.
        /// </summary>
        internal FSharpOption<long> receiptAppliedScan;

        public string Id => receiptId;
        public string Generation => receiptGeneration;
        public string Kind => receiptKind;
        public string Status => receiptStatus;
        public FSharpOption<long> AppliedScan => receiptAppliedScan;

        public SilsCommandReceipt(string id, string generation, string kind, string status, FSharpOption<long> appliedScan)
        {
            receiptId = id;
            receiptGeneration = generation;
            receiptKind = kind;
            receiptStatus = status;
            receiptAppliedScan = appliedScan;
        }

        public override string ToString()
        {
            // Uses F# structured formatting, so the output lists every field by name instead of
            // showing the type name.
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<SilsCommandReceipt, string>, Unit, string, string, SilsCommandReceipt>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument returns 1, so any receipt sorts after null. The field order and rules
        /// are set by SilsComparisonHelpers and are not repeated here.
        /// </summary>
        public int CompareTo(SilsCommandReceipt obj)
        {
            if (obj == null)
            {
                return 1;
            }
            return SilsComparisonHelpers.CompareCommandReceipts(this, obj, null);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type. A null argument
        /// casts without error and takes the null branch above.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsCommandReceipt)obj);
        }

        /// <summary>
        /// The supplied comparer is passed on to the helper. Null is handled before the call,
        /// matching the generic overload.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsCommandReceipt other = (SilsCommandReceipt)obj;
            if (other == null)
            {
                return 1;
            }
            return SilsComparisonHelpers.CompareCommandReceiptsWith(comp, this, other, null);
        }

        /// <summary>
        /// Fields are folded in reverse declaration order, starting from AppliedScan. Only the
        /// option hash uses comp. Strings always use their own GetHashCode, so equal strings hash
        /// alike under any comparer. This matches Equals, which compares the same fields.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, receiptAppliedScan));
            hash = CombineHash(hash, StringHash(receiptStatus));
            hash = CombineHash(hash, StringHash(receiptKind));
            hash = CombineHash(hash, StringHash(receiptGeneration));
            hash = CombineHash(hash, StringHash(receiptId));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Strings are compared ordinally and case-sensitively by string.Equals. Only the
        /// AppliedScan option goes through comp.
        /// </summary>
        public bool Equals(SilsCommandReceipt obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(receiptId, obj.receiptId)
                && string.Equals(receiptGeneration, obj.receiptGeneration)
                && string.Equals(receiptKind, obj.receiptKind)
                && string.Equals(receiptStatus, obj.receiptStatus)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, receiptAppliedScan, obj.receiptAppliedScan);
        }

        /// <summary>
        /// Unlike CompareTo(object), a wrong type or null returns false instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsCommandReceipt other = obj as SilsCommandReceipt;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Same field checks as the comparer overload, but the option uses F# generic equality with
        /// no caller-supplied comparer.
        /// </summary>
        public bool Equals(SilsCommandReceipt obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(receiptId, obj.receiptId)
                && string.Equals(receiptGeneration, obj.receiptGeneration)
                && string.Equals(receiptKind, obj.receiptKind)
                && string.Equals(receiptStatus, obj.receiptStatus)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(receiptAppliedScan, obj.receiptAppliedScan);
        }

        public override bool Equals(object obj)
        {
            SilsCommandReceipt other = obj as SilsCommandReceipt;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// The arithmetic is unchecked by default, so overflow wraps instead of throwing. The right
        /// shift keeps the sign. For example, hash 0 and value 5 give -1640531527 + 5 =
        /// -1640531522. Feeding that result back in shifts it left by 6 and right by 2 before
        /// adding the next value, so field order changes the result.
        /// </summary>
        private static int CombineHash(int hash, int value)
        {
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        private static int StringHash(string value)
        {
            // A null string contributes 0, so Equals and GetHashCode agree when both sides hold
            // null.
            return value == null ? 0 : value.GetHashCode();
        }
    }

    /// <summary>
    /// A record-like snapshot with twelve fields. Each field takes part in equality, hashing and
    /// ordering, so changing any value, even one map entry, makes a different frame.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SilsFrame : IEquatable<SilsFrame>, IStructuralEquatable, IComparable<SilsFrame>, IComparable, IStructuralComparable
    {
        internal string frameRunId;
        internal string frameAttemptId;
        internal string frameDocumentKey;
        internal string frameManifestSha256;
        internal string frameSourceHash;
        internal long frameStateScan;
        internal long frameSequence;
        internal string frameStatus;
        internal FSharpOption<string> frameFault;
        /// <summary>
        /// Equality, hashing and comparison all call methods on this object directly, so a frame
        /// whose Control is null throws NullReferenceException in those calls.
        /// </summary>
        internal SilsControlState frameControl;
        /// <summary>
        /// An immutable F# map keyed by string. Its comparison and equality depend on its entries,
        /// not on reference identity.
        /// </summary>
        internal FSharpMap<string, PlantSnapshot> frameDevices;
        internal long frameEventWatermark;

        public string RunId => frameRunId;
        public string AttemptId => frameAttemptId;
        public string DocumentKey => frameDocumentKey;
        public string ManifestSha256 => frameManifestSha256;
        public string SourceHash => frameSourceHash;
        public long StateScan => frameStateScan;
        public long Sequence => frameSequence;
        public string Status => frameStatus;
        public FSharpOption<string> Fault => frameFault;
        public SilsControlState Control => frameControl;
        public FSharpMap<string, PlantSnapshot> Devices => frameDevices;
        public long EventWatermark => frameEventWatermark;

        public SilsFrame(string runId, string attemptId, string documentKey, string manifestSha256, string sourceHash, long stateScan, long sequence, string status, FSharpOption<string> fault, SilsControlState control, FSharpMap<string, PlantSnapshot> devices, long eventWatermark)
        {
            frameRunId = runId;
            frameAttemptId = attemptId;
            frameDocumentKey = documentKey;
            frameManifestSha256 = manifestSha256;
            frameSourceHash = sourceHash;
            frameStateScan = stateScan;
            frameSequence = sequence;
            frameStatus = status;
            frameFault = fault;
            frameControl = control;
            frameDevices = devices;
            frameEventWatermark = eventWatermark;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<SilsFrame, string>, Unit, string, string, SilsFrame>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Null sorts first. Otherwise it compares all fields with the F# generic comparer, which
        /// affects only the Fault, Control and Devices steps.
        /// </summary>
        public int CompareTo(SilsFrame obj)
        {
            if (obj == null)
            {
                return 1;
            }
            return CompareFields(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((SilsFrame)obj);
        }

        /// <summary>
        /// Same as above, but the caller's comparer is used for the Fault, Control and Devices
        /// steps.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsFrame other = (SilsFrame)obj;
            if (other == null)
            {
                return 1;
            }
            return CompareFields(other, comp);
        }

        /// <summary>
        /// Returns the first non-zero result in declaration order, so RunId outranks every later
        /// field. CompareOrdinal compares by UTF-16 code unit and puts null before any string. For
        /// example, frames that differ only in Sequence, 3 against 7, reach the Sequence step and
        /// return a negative number.
        /// </summary>
        private int CompareFields(SilsFrame other, IComparer comp)
        {
            int result = string.CompareOrdinal(frameRunId, other.frameRunId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(frameAttemptId, other.frameAttemptId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(frameDocumentKey, other.frameDocumentKey);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(frameManifestSha256, other.frameManifestSha256);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(frameSourceHash, other.frameSourceHash);
            if (result != 0)
            {
                return result;
            }
            result = frameStateScan.CompareTo(other.frameStateScan);
            if (result != 0)
            {
                return result;
            }
            result = frameSequence.CompareTo(other.frameSequence);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(frameStatus, other.frameStatus);
            if (result != 0)
            {
                return result;
            }
            // F# option comparison ranks None below Some.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, frameFault, other.frameFault);
            if (result != 0)
            {
                return result;
            }
            // The cast to object selects the non-generic IStructuralComparable overload, so comp
            // reaches the control state's own comparison.
            result = frameControl.CompareTo((object)other.frameControl, comp);
            if (result != 0)
            {
                return result;
            }
            // Map comparison walks both maps' entries in key order. A frame's whole device set can
            // therefore decide the ordering before EventWatermark is reached.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, frameDevices, other.frameDevices);
            if (result != 0)
            {
                return result;
            }
            return frameEventWatermark.CompareTo(other.frameEventWatermark);
        }

        /// <summary>
        /// Fields are folded in reverse declaration order. Strings and longs ignore comp, while
        /// Devices, Control and Fault use it. Equal frames therefore produce equal hashes whenever
        /// comp agrees with the equality comparer given to Equals.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = CombineHash(hash, LongHash(frameEventWatermark));
            hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, frameDevices));
            hash = CombineHash(hash, frameControl.GetHashCode(comp));
            hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, frameFault));
            hash = CombineHash(hash, StringHash(frameStatus));
            hash = CombineHash(hash, LongHash(frameSequence));
            hash = CombineHash(hash, LongHash(frameStateScan));
            hash = CombineHash(hash, StringHash(frameSourceHash));
            hash = CombineHash(hash, StringHash(frameManifestSha256));
            hash = CombineHash(hash, StringHash(frameDocumentKey));
            hash = CombineHash(hash, StringHash(frameAttemptId));
            hash = CombineHash(hash, StringHash(frameRunId));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Stops at the first differing field. Identifier strings are checked before the map, so
        /// frames with different ids do not compare their device maps.
        /// </summary>
        public bool Equals(SilsFrame obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(frameRunId, obj.frameRunId)
                && string.Equals(frameAttemptId, obj.frameAttemptId)
                && string.Equals(frameDocumentKey, obj.frameDocumentKey)
                && string.Equals(frameManifestSha256, obj.frameManifestSha256)
                && string.Equals(frameSourceHash, obj.frameSourceHash)
                && frameStateScan == obj.frameStateScan
                && frameSequence == obj.frameSequence
                && string.Equals(frameStatus, obj.frameStatus)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, frameFault, obj.frameFault)
                && frameControl.Equals(obj.frameControl, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, frameDevices, obj.frameDevices)
                && frameEventWatermark == obj.frameEventWatermark;
        }

        /// <summary>
        /// A wrong type or null returns false, while CompareTo(object) would throw on a wrong type.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsFrame other = obj as SilsFrame;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses F# generic equality for Fault and Devices and the control state's own Equals, with
        /// no caller-supplied comparer.
        /// </summary>
        public bool Equals(SilsFrame obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(frameRunId, obj.frameRunId)
                && string.Equals(frameAttemptId, obj.frameAttemptId)
                && string.Equals(frameDocumentKey, obj.frameDocumentKey)
                && string.Equals(frameManifestSha256, obj.frameManifestSha256)
                && string.Equals(frameSourceHash, obj.frameSourceHash)
                && frameStateScan == obj.frameStateScan
                && frameSequence == obj.frameSequence
                && string.Equals(frameStatus, obj.frameStatus)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(frameFault, obj.frameFault)
                && frameControl.Equals(obj.frameControl)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(frameDevices, obj.frameDevices)
                && frameEventWatermark == obj.frameEventWatermark;
        }

        public override bool Equals(object obj)
        {
            SilsFrame other = obj as SilsFrame;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        private static int CombineHash(int hash, int value)
        {
            // Same mixing step as in the receipt class. Because the step is not symmetric, the
            // field order in GetHashCode matters.
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        private static int StringHash(string value)
        {
            // Null maps to 0, so frames with null strings in the same places still hash equal.
            return value == null ? 0 : value.GetHashCode();
        }

        private static int LongHash(long value)
        {
            // XORs the low and high 32 bits. For example, 0x100000002 gives 2 ^ 1 = 3, and -1
            // gives -1 ^ -1 = 0. Values whose halves match therefore hash to 0.
            return (int)value ^ (int)(value >> 32);
        }
    }
}
