/*
 * Defines two per-frame state records: one for a device pose (identifiers, phase, several q
 * values, stroke lengths and a sync state) and one for a token (root id, host work id, world
 * position list and attached sub-token ids). Both are read-only from outside the assembly and
 * implement equality, hashing and ordering in the F# record style. Key fields are checked inline;
 * for the device pose, the remaining fields go to ComparisonHelpers. The comparer-taking overloads
 * carry a caller's comparer through nested values, while the plain overloads use the F# generic
 * comparers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Melronor.Runtime
{
    /// <summary>
    /// DevicePoseFrameState is frame-level device pose state.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class DevicePoseFrameState : IEquatable<DevicePoseFrameState>, IStructuralEquatable, IComparable<DevicePoseFrameState>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are internal with no setters exposed, so only code in this assembly
        /// can write them after construction.
        /// </summary>
        internal string DeviceIdValue;
        internal string SystemNameValue;
        /// <summary>
        /// None and Some values are compared through the F# generic comparer below, where None
        /// orders before any Some.
        /// </summary>
        internal FSharpOption<string> ActiveWorkIdValue;
        internal string PhaseValue;
        internal double QValue;
        internal double QCommittedValue;
        internal double QAnchorValue;
        internal double QTargetValue;
        internal double StrokeMetersValue;
        internal double StrokeTargetMetersValue;
        internal string SyncStateValue;

        /// <summary>
        /// Stores every argument as given, with no validation; null strings are accepted and
        /// handled by the static string.Equals and string.CompareOrdinal calls below.
        /// </summary>
        public DevicePoseFrameState(string deviceId, string systemName, FSharpOption<string> activeWorkId, string phase, double q, double qCommitted, double qAnchor, double qTarget, double strokeMeters, double strokeTargetMeters, string syncState)
        {
            DeviceIdValue = deviceId;
            SystemNameValue = systemName;
            ActiveWorkIdValue = activeWorkId;
            PhaseValue = phase;
            QValue = q;
            QCommittedValue = qCommitted;
            QAnchorValue = qAnchor;
            QTargetValue = qTarget;
            StrokeMetersValue = strokeMeters;
            StrokeTargetMetersValue = strokeTargetMeters;
            SyncStateValue = syncState;
        }

        public string DeviceId => DeviceIdValue;

        public string SystemName => SystemNameValue;

        public FSharpOption<string> ActiveWorkId => ActiveWorkIdValue;

        public string Phase => PhaseValue;

        public double Q => QValue;

        public double QCommitted => QCommittedValue;

        public double QAnchor => QAnchorValue;

        public double QTarget => QTargetValue;

        public double StrokeMeters => StrokeMetersValue;

        public double StrokeTargetMeters => StrokeTargetMetersValue;

        public string SyncState => SyncStateValue;

        public override string ToString()
        {
            // The format object is built on each call and applied to this record; the + flag makes
            // F# structured formatting include non-public members too.
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<DevicePoseFrameState, string>, Unit, string, string, DevicePoseFrameState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by DeviceId, then SystemName, then ActiveWorkId, and asks ComparisonHelpers only
        /// when all three tie; for example, device ids "A1" and "B0" give a negative result without
        /// any other field being read. A null argument sorts before this record, hence 1.
        /// </summary>
        public int CompareTo(DevicePoseFrameState obj)
        {
            if (obj == null)
            {
                return 1;
            }

            // Ordinal comparison goes by UTF-16 code units, so "a" sorts after "Z" whatever the
            // culture, and a null id sorts before any non-null id.
            int result = string.CompareOrdinal(DeviceIdValue, obj.DeviceIdValue);
            if (result != 0)
            {
                return result;
            }

            result = string.CompareOrdinal(SystemNameValue, obj.SystemNameValue);
            if (result != 0)
            {
                return result;
            }

            result = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, ActiveWorkIdValue, obj.ActiveWorkIdValue);
            if (result != 0)
            {
                return result;
            }

            return ComparisonHelpers.CompareDevicePoseFrameStatesOrdered(this, obj, null);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an argument of another type, while a null
        /// argument passes through and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((DevicePoseFrameState)obj);
        }

        /// <summary>
        /// Same field order as the typed CompareTo, except the option field and the helper receive
        /// the caller's comparer instead of the generic one.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            DevicePoseFrameState other = (DevicePoseFrameState)obj;
            if (other == null)
            {
                return 1;
            }

            int result = string.CompareOrdinal(DeviceIdValue, other.DeviceIdValue);
            if (result != 0)
            {
                return result;
            }

            result = string.CompareOrdinal(SystemNameValue, other.SystemNameValue);
            if (result != 0)
            {
                return result;
            }

            result = HashCompare.GenericComparisonWithComparerIntrinsic(comp, ActiveWorkIdValue, other.ActiveWorkIdValue);
            if (result != 0)
            {
                return result;
            }

            return ComparisonHelpers.CompareDevicePoseFrameStatesOrderedWithComparer(comp, this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            return ComparisonHelpers.GetDevicePoseFrameStateHashCode(comp, this, null);
        }

        /// <summary>
        /// Goes through the structural overload with the F# generic equality comparer, so both hash
        /// paths end in ComparisonHelpers.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Rejects early on the two string identifiers, compared ordinally, before handing the
        /// remaining fields and the caller's comparer to ComparisonHelpers.
        /// </summary>
        public bool Equals(DevicePoseFrameState obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            if (!string.Equals(DeviceIdValue, obj.DeviceIdValue))
            {
                return false;
            }

            if (!string.Equals(SystemNameValue, obj.SystemNameValue))
            {
                return false;
            }

            return ComparisonHelpers.DevicePoseFrameStateEqualsWithComparer(this, obj, comp, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Using as rather than a cast makes null or a foreign type return false instead of
            // throwing.
            DevicePoseFrameState other = obj as DevicePoseFrameState;
            if (other != null)
            {
                return Equals(other, comp);
            }

            return false;
        }

        /// <summary>
        /// Unlike the comparer overload, this does no inline string checks and leaves every field
        /// to ComparisonHelpers.
        /// </summary>
        public bool Equals(DevicePoseFrameState obj)
        {
            if (obj == null)
            {
                return false;
            }

            return ComparisonHelpers.DevicePoseFrameStateEquals(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            DevicePoseFrameState other = obj as DevicePoseFrameState;
            if (other != null)
            {
                return Equals(other);
            }

            return false;
        }
    }

    /// <summary>
    /// TokenFrameState is frame-level token state.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class TokenFrameState : IEquatable<TokenFrameState>, IStructuralEquatable, IComparable<TokenFrameState>, IComparable, IStructuralComparable
    {
        internal int TokenRootIdValue;
        internal string HostWorkIdValue;
        /// <summary>
        /// An immutable F# list; equality and hashing walk it element by element, so order matters
        /// and two empty lists are equal.
        /// </summary>
        internal FSharpList<double> WorldPositionValue;
        internal FSharpList<int> AttachedSubTokensValue;

        public TokenFrameState(int tokenRootId, string hostWorkId, FSharpList<double> worldPosition, FSharpList<int> attachedSubTokens)
        {
            TokenRootIdValue = tokenRootId;
            HostWorkIdValue = hostWorkId;
            WorldPositionValue = worldPosition;
            AttachedSubTokensValue = attachedSubTokens;
        }

        public int TokenRootId => TokenRootIdValue;

        public string HostWorkId => HostWorkIdValue;

        public FSharpList<double> WorldPosition => WorldPositionValue;

        public FSharpList<int> AttachedSubTokens => AttachedSubTokensValue;

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<TokenFrameState, string>, Unit, string, string, TokenFrameState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// All ordering work, including the handling of a null argument, is delegated to
        /// ComparisonHelpers.
        /// </summary>
        public int CompareTo(TokenFrameState obj)
        {
            return ComparisonHelpers.CompareTokenFrameStates(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((TokenFrameState)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            TokenFrameState other = (TokenFrameState)obj;
            return ComparisonHelpers.CompareTokenFrameStatesWithComparer(comp, this, obj, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Fields are folded in reverse declaration order. Each step adds a fixed constant, the
            // field hash, and the running hash shifted left by six plus shifted right by two.
            // Starting from 0, the first step is just the constant plus the AttachedSubTokens
            // hash. Reordering the steps changes every resulting hash.
            hash = -1640531527 + (AttachedSubTokensValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (WorldPositionValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            // A null host id contributes 0 instead of throwing; this uses the string's own hash,
            // not comp.
            int hostHash = HostWorkIdValue == null ? 0 : HostWorkIdValue.GetHashCode();
            hash = -1640531527 + (hostHash + ((hash << 6) + (hash >> 2)));
            // The int id serves as its own hash value.
            hash = -1640531527 + (TokenRootIdValue + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the cheap int and string fields first, then each list through its structural
        /// Equals with comp, stopping at the first difference.
        /// </summary>
        public bool Equals(TokenFrameState obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }

            if (TokenRootIdValue != obj.TokenRootIdValue)
            {
                return false;
            }

            if (!string.Equals(HostWorkIdValue, obj.HostWorkIdValue))
            {
                return false;
            }

            if (!WorldPositionValue.Equals((object)obj.WorldPositionValue, comp))
            {
                return false;
            }

            return AttachedSubTokensValue.Equals((object)obj.AttachedSubTokensValue, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Using as means null or another type yields false rather than an exception.
            TokenFrameState other = obj as TokenFrameState;
            if (other != null)
            {
                return Equals(other, comp);
            }

            return false;
        }

        public bool Equals(TokenFrameState obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (TokenRootIdValue != obj.TokenRootIdValue)
            {
                return false;
            }

            if (!string.Equals(HostWorkIdValue, obj.HostWorkIdValue))
            {
                return false;
            }

            // The ER form of F# generic equality treats NaN as equal to NaN, so a position holding
            // NaN still equals an identical copy of itself.
            if (!HashCompare.GenericEqualityERIntrinsic(WorldPositionValue, obj.WorldPositionValue))
            {
                return false;
            }

            return HashCompare.GenericEqualityERIntrinsic(AttachedSubTokensValue, obj.AttachedSubTokensValue);
        }

        public override bool Equals(object obj)
        {
            TokenFrameState other = obj as TokenFrameState;
            if (other != null)
            {
                return Equals(other);
            }

            return false;
        }
    }
}
