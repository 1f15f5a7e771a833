/*
 * Gives two fieldbus value types value semantics: a resolved address and an endpoint's connection
 * settings. A header-diagnostics record gets the same. Each type compares its fields one after
 * another and returns at the first difference. Equality and hashing cover a fixed set of fields,
 * passing any supplied comparer down to the nested values. Parts of the address and
 * header-diagnostics logic are handed to XgtFieldbus helper methods. All three classes are sealed
 * and keep their state in internal fields set only by their constructors, so a value's hash stays
 * stable.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class XgtFieldbus
{
    public sealed partial class XgtResolvedAddress : IEquatable<XgtResolvedAddress>, IStructuralEquatable,
        IComparable<XgtResolvedAddress>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Orders addresses by prefix, bank, continuousByteVariable, deviceArea, series and then
        /// dataSize. Any difference in an earlier field settles the result before later fields are
        /// looked at.
        /// </summary>
        public int CompareTo(XgtResolvedAddress? obj)
        {
            if (this == null)
                return obj == null ? 0 : -1;
            if (obj == null)
                return 1;
            int cmp;
            // Ordinal comparison works on UTF-16 code units, with no culture rules. A null string
            // sorts before any non-null string, and two nulls compare equal.
            cmp = string.CompareOrdinal(prefix, obj.prefix);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            cmp = string.CompareOrdinal(bank, obj.bank);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            cmp = string.CompareOrdinal(continuousByteVariable, obj.continuousByteVariable);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            cmp = string.CompareOrdinal(deviceArea, obj.deviceArea);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            // series and dataSize are compared with the F# generic comparer, so their own
            // structural ordering is used rather than reference order.
            cmp = series.CompareTo(obj.series, LanguagePrimitives.GenericComparer);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            cmp = dataSize.CompareTo(obj.dataSize, LanguagePrimitives.GenericComparer);
            if (cmp < 0)
                return cmp;
            // When dataSize is equal or greater, the current cmp is passed to
            // XgtFieldbus.CompareResolvedAddresses along with both addresses, and that helper
            // gives the final answer.
            return XgtFieldbus.CompareResolvedAddresses(this, obj, cmp, null);
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is a non-null object of another type. A
        /// null obj reaches the typed overload, which returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((XgtResolvedAddress)obj);
        }

        /// <summary>
        /// Runs the same field sequence as the typed CompareTo. The caller's comparer is used for
        /// series and dataSize and is handed to CompareResolvedAddressesWith, so nested values
        /// follow the caller's ordering rules.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            XgtResolvedAddress other = (XgtResolvedAddress)obj;
            if (this == null)
                return other == null ? 0 : -1;
            if (other == null)
                return 1;
            int cmp;
            cmp = string.CompareOrdinal(prefix, other.prefix);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            cmp = string.CompareOrdinal(bank, other.bank);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            cmp = string.CompareOrdinal(continuousByteVariable, other.continuousByteVariable);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            cmp = string.CompareOrdinal(deviceArea, other.deviceArea);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            cmp = series.CompareTo(other.series, comp);
            if (cmp < 0)
                return cmp;
            if (cmp > 0)
                return cmp;
            cmp = dataSize.CompareTo(other.dataSize, comp);
            if (cmp < 0)
                return cmp;
            return XgtFieldbus.CompareResolvedAddressesWith(comp, this, other, cmp, null);
        }

        /// <summary>
        /// Folds ten fields into one int, starting with baseSlotIndexOpt and ending with prefix.
        /// Each step adds a constant and a shifted copy of the running hash. Unchecked arithmetic
        /// lets the sum wrap around instead of throwing.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
                return 0;
            unchecked
            {
                int hash = 0;
                // baseSlotIndexOpt is hashed through the supplied comparer, so the hash is
                // consistent with the comparer-based Equals below.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, baseSlotIndexOpt) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (bitInByte + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (byteOffset + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (bitOffset + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (dataSize.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (series.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                // A null string adds 0, so a null field and a field whose hash happens to be 0
                // feed the same value into the fold.
                hash = -1640531527 + ((deviceArea?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((continuousByteVariable?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((bank?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((prefix?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so the parameterless hash agrees with the
        /// comparer-based Equals for the same field set.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the four strings first, then series, dataSize, the three offsets and finally
        /// baseSlotIndexOpt. The &amp;&amp; chain stops at the first mismatch. Every field that
        /// feeds the hash is compared here, so equal addresses hash alike.
        /// </summary>
        public bool Equals(XgtResolvedAddress obj, IEqualityComparer comp)
        {
            return this == null ? obj == null :
                obj != null && (string.Equals(prefix, obj.prefix) && (string.Equals(bank, obj.bank) &&
                                                                      (string.Equals(continuousByteVariable, obj.continuousByteVariable) &&
                                                                       (string.Equals(deviceArea, obj.deviceArea) &&
                                                                        (series.Equals(obj.series, comp) &&
                                                                         (dataSize.Equals(obj.dataSize, comp) &&
                                                                          (bitOffset == obj.bitOffset &&
                                                                           (byteOffset == obj.byteOffset &&
                                                                            (bitInByte == obj.bitInByte &&
                                                                             LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(
                                                                                 comp, baseSlotIndexOpt, obj.baseSlotIndexOpt))))))))));
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is XgtResolvedAddress addr && this.Equals(addr, comp);
        }

        /// <summary>
        /// Same field order as the comparer overload. Nested values use their own Equals, and
        /// baseSlotIndexOpt goes through F# generic equality instead of a reference check.
        /// </summary>
        public bool Equals(XgtResolvedAddress obj)
        {
            return this == null
                ? obj == null
                : obj != null && (string.Equals(prefix, obj.prefix) && (string.Equals(bank, obj.bank) &&
                                                                        (string.Equals(continuousByteVariable, obj.continuousByteVariable) &&
                                                                         (string.Equals(deviceArea, obj.deviceArea) &&
                                                                          (series.Equals(obj.series) &&
                                                                           (dataSize.Equals(obj.dataSize) &&
                                                                            (bitOffset == obj.bitOffset &&
                                                                             (byteOffset == obj.byteOffset &&
                                                                              (bitInByte == obj.bitInByte &&
                                                                               LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
                                                                                   baseSlotIndexOpt, obj.baseSlotIndexOpt))))))))));
        }

        /// <summary>
        /// Returns false for null or any other type, so no cast exception can arise, unlike
        /// CompareTo(object).
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return obj is XgtResolvedAddress addr && Equals(addr);
        }
    }

    /// <summary>
    /// Marked as an F# record type, so F# code sees it as a record of seven fields with structural
    /// equality and ordering.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class XgtEndpointConfig : IEquatable<XgtEndpointConfig>, IStructuralEquatable,
        IComparable<XgtEndpointConfig>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The seven settings, stored as internal fields and exposed through read-only properties.
        /// They are never reassigned after construction.
        /// </summary>
        internal string host;
        internal int port;
        internal XgtTransportKind transport;
        internal XgtWireProtocol protocol;
        internal bool autoTcpToUdpFallback;
        internal int udpFallbackPort;
        internal int timeoutMs;

        public string Host => host;

        public int Port => port;

        public XgtTransportKind Transport => transport;

        public XgtWireProtocol Protocol => protocol;

        public bool AutoTcpToUdpFallback => autoTcpToUdpFallback;

        public int UdpFallbackPort => udpFallbackPort;

        public int TimeoutMs => timeoutMs;

        /// <summary>
        /// Stores each argument as given. It does no range checks on ports or timeout and no null
        /// check on host.
        /// </summary>
        public XgtEndpointConfig(string host, int port, XgtTransportKind transport, XgtWireProtocol protocol,
            bool autoTcpToUdpFallback, int udpFallbackPort, int timeoutMs)
        {
            this.host = host;
            this.port = port;
            this.transport = transport;
            this.protocol = protocol;
            this.autoTcpToUdpFallback = autoTcpToUdpFallback;
            this.udpFallbackPort = udpFallbackPort;
            this.timeoutMs = timeoutMs;
        }

        /// <summary>
        /// Formats the whole record with F# structured "%+A" printing, which lists each field by
        /// name.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XgtEndpointConfig, string>>(
                new PrintfFormat<FSharpFunc<XgtEndpointConfig, string>, Unit, string, string, XgtEndpointConfig>(
                    "%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares Host, Port, Transport, Protocol, AutoTcpToUdpFallback, UdpFallbackPort and
        /// TimeoutMs in that order. Returns 0 only when all seven match.
        /// </summary>
        public int CompareTo(XgtEndpointConfig obj)
        {
            if (this == null) return obj == null ? 0 : -1;
            if (obj == null) return 1;

            int cmp;

            cmp = string.CompareOrdinal(Host, obj.Host);
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            // Uses an explicit three-way test rather than subtracting the ports, so extreme int
            // values cannot overflow into a wrong sign.
            cmp = Port < obj.Port ? -1 : Port > obj.Port ? 1 : 0;
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = Transport.CompareTo(obj.Transport, LanguagePrimitives.GenericComparer);
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = Protocol.CompareTo(obj.Protocol, LanguagePrimitives.GenericComparer);
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            // Boolean CompareTo ranks false before true, so a config without fallback sorts before
            // an otherwise equal one that has it.
            cmp = AutoTcpToUdpFallback.CompareTo(obj.AutoTcpToUdpFallback);
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = UdpFallbackPort < obj.UdpFallbackPort ? -1 : UdpFallbackPort > obj.UdpFallbackPort ? 1 : 0;
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = TimeoutMs < obj.TimeoutMs ? -1 : TimeoutMs > obj.TimeoutMs ? 1 : 0;
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            return 0;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((XgtEndpointConfig)obj);
        }

        /// <summary>
        /// Same order as the typed CompareTo. Transport and Protocol use the supplied comparer
        /// instead of the generic one.
        /// </summary>
        public int CompareTo(object? obj, IComparer comp)
        {
            // A null obj returns 0 only when this is also null and otherwise returns 1. A non-null
            // obj of another type throws InvalidCastException at the casts below.
            switch ((XgtEndpointConfig?)obj)
            {
                case null when this == null:
                    return 0;
                case null:
                    return 1;
            }

            int cmp;

            cmp = string.CompareOrdinal(Host, ((XgtEndpointConfig)obj).Host);
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = Port < ((XgtEndpointConfig)obj).Port ? -1 : Port > ((XgtEndpointConfig)obj).Port ? 1 : 0;
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = Transport.CompareTo(((XgtEndpointConfig)obj).Transport, comp);
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = Protocol.CompareTo(((XgtEndpointConfig)obj).Protocol, comp);
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = AutoTcpToUdpFallback.CompareTo(((XgtEndpointConfig)obj).AutoTcpToUdpFallback);
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = UdpFallbackPort < ((XgtEndpointConfig)obj).UdpFallbackPort
                ? -1
                : UdpFallbackPort > ((XgtEndpointConfig)obj).UdpFallbackPort
                    ? 1
                    : 0;
            if (cmp < 0) return cmp;
            if (cmp > 0) return cmp;

            cmp = TimeoutMs < ((XgtEndpointConfig)obj).TimeoutMs
                ? -1
                : TimeoutMs > ((XgtEndpointConfig)obj).TimeoutMs
                    ? 1
                    : 0;
            // TimeoutMs is the last field, so its three-way result is returned directly as the
            // final answer.
            return cmp;
        }

        /// <summary>
        /// Folds the fields in reverse declaration order, TimeoutMs first and Host last. With hash
        /// = 0 and TimeoutMs = 1000, the first step gives -1640531527 + 1000 = -1640530527, and
        /// each later field mixes in (hash &lt;&lt; 6) + (hash &gt;&gt; 2) of that value.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
                return 0;
            unchecked
            {
                int hash = 0;
                hash = -1640531527 + (TimeoutMs + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (UdpFallbackPort + ((hash << 6) + (hash >> 2)));
                // The bool contributes 1 or 0, so configs that differ only in fallback usually
                // hash differently.
                hash = -1640531527 + ((AutoTcpToUdpFallback ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (Protocol.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (Transport.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (Port + ((hash << 6) + (hash >> 2)));
                // A null Host contributes 0 instead of throwing.
                hash = -1640531527 + ((Host?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(XgtEndpointConfig obj, IEqualityComparer comp)
        {
            // Object.Equals treats two null hosts as equal and otherwise uses string's value
            // equality. The seven fields match those in GetHashCode, which keeps the hash
            // contract.
            return this == null
                ? obj == null
                : obj != null && (Object.Equals(Host, obj.Host) && (Port == obj.Port &&
                                                                    (Transport.Equals(obj.Transport, comp) &&
                                                                     (Protocol.Equals(obj.Protocol, comp) &&
                                                                      (AutoTcpToUdpFallback == obj.AutoTcpToUdpFallback &&
                                                                       (UdpFallbackPort == obj.UdpFallbackPort &&
                                                                        TimeoutMs == obj.TimeoutMs))))));
        }

        public bool Equals(object? obj, IEqualityComparer comp)
        {
            return obj is XgtEndpointConfig _XgtEndpointConfig && Equals(_XgtEndpointConfig, comp);
        }

        /// <summary>
        /// Same checks as the comparer overload, but Transport and Protocol use their own default
        /// Equals.
        /// </summary>
        public bool Equals(XgtEndpointConfig obj)
        {
            return this == null
                ? obj == null
                : obj != null && (Object.Equals(Host, obj.Host) && (Port == obj.Port &&
                                                                    (Transport.Equals(obj.Transport) &&
                                                                     (Protocol.Equals(obj.Protocol) &&
                                                                      (AutoTcpToUdpFallback == obj.AutoTcpToUdpFallback &&
                                                                       (UdpFallbackPort == obj.UdpFallbackPort &&
                                                                        TimeoutMs == obj.TimeoutMs))))));
        }

        /// <summary>
        /// Returns false for null or a different type, never throwing.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return obj is XgtEndpointConfig _XgtEndpointConfig && Equals(_XgtEndpointConfig);
        }
    }

    public sealed partial class XgtHeaderDiag : IEquatable<XgtHeaderDiag>, IStructuralEquatable,
        IComparable<XgtHeaderDiag>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Frame header status fields; FenetSlotNumber has no public accessor among the properties
        /// here; equality, hash and ordering come from the XgtFieldbus helpers.
        /// </summary>
        internal byte CpuInfoByte2;
        /// <summary>
        /// Internal backing fields; each of the first eleven has a matching read-only property
        /// below.
        /// </summary>
        internal string CpuFamily2;
        internal byte SourceOfFrame2;
        internal ushort InvokeId2;
        internal ushort PlcInfoWord2;
        /// <summary>
        /// Run, stop and error are stored as three separate flags. Nothing here stops more than one
        /// of them from being set.
        /// </summary>
        internal bool IsRun2;
        internal bool IsStop2;
        internal bool IsError2;
        internal byte FenetPosition2;
        internal string FenetAdapterKind2;
        internal int FenetBase2;
        /// <summary>
        /// Set from the constructor's fenetSlot argument. Only the internal field and the
        /// XgtFieldbus helpers can reach it.
        /// </summary>
        internal int FenetSlotNumber;

        public byte CpuInfoByte => CpuInfoByte2;
        public string CpuFamily => CpuFamily2;
        public byte SourceOfFrame => SourceOfFrame2;
        public ushort InvokeId => InvokeId2;
        public ushort PlcInfoWord => PlcInfoWord2;
        public bool IsRun => IsRun2;
        public bool IsStop => IsStop2;
        public bool IsError => IsError2;
        public byte FenetPosition => FenetPosition2;
        public string FenetAdapterKind => FenetAdapterKind2;
        public int FenetBase => FenetBase2;

        /// <summary>
        /// Copies all twelve arguments into the fields in order. No argument is checked or derived
        /// from another.
        /// </summary>
        public XgtHeaderDiag(byte cpuInfoByte, string cpuFamily, byte sourceOfFrame, ushort invokeId, ushort plcInfoWord,
            bool isRun, bool isStop, bool isError, byte fenetPosition, string fenetAdapterKind, int fenetBase, int fenetSlot)
        {
            CpuInfoByte2 = cpuInfoByte;
            CpuFamily2 = cpuFamily;
            SourceOfFrame2 = sourceOfFrame;
            InvokeId2 = invokeId;
            PlcInfoWord2 = plcInfoWord;
            IsRun2 = isRun;
            IsStop2 = isStop;
            IsError2 = isError;
            FenetPosition2 = fenetPosition;
            FenetAdapterKind2 = fenetAdapterKind;
            FenetBase2 = fenetBase;
            FenetSlotNumber = fenetSlot;
        }

        /// <summary>
        /// After the null checks, the whole ordering comes from
        /// XgtFieldbus.CompareHeaderDiagLeadingFields, so sort order is defined there.
        /// </summary>
        public int CompareTo(XgtHeaderDiag obj)
        {
            if (this == null)
                return obj == null ? 0 : -1;
            if (obj == null)
                return 1;
            return XgtFieldbus.CompareHeaderDiagLeadingFields(this, obj);
        }

        public int CompareTo(object obj) => CompareTo((XgtHeaderDiag)obj);

        /// <summary>
        /// Same as the typed CompareTo, but routed to CompareHeaderDiagLeadingFieldsWith. The comp
        /// argument is not passed on.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            XgtHeaderDiag other = (XgtHeaderDiag)obj;
            if (this == null)
                return other == null ? 0 : -1;
            if (other == null)
                return 1;
            return XgtFieldbus.CompareHeaderDiagLeadingFieldsWith(this, other);
        }

        /// <summary>
        /// The hash is computed entirely by XgtFieldbus.HashHeaderDiag, and the supplied comparer
        /// is not used.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => this == null ? 0 : XgtFieldbus.HashHeaderDiag(this);

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Compares CpuInfoByte, CpuFamily and SourceOfFrame inline, then leaves the remaining
        /// fields to XgtFieldbus.EqualsHeaderDiag.
        /// </summary>
        public bool Equals(XgtHeaderDiag obj, IEqualityComparer comp)
        {
            return this == null
                ? obj == null
                : obj != null && CpuInfoByte2 == obj.CpuInfoByte2 && string.Equals(CpuFamily2, obj.CpuFamily2) &&
                  SourceOfFrame2 == obj.SourceOfFrame2 && XgtFieldbus.EqualsHeaderDiag(this, obj);
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is XgtHeaderDiag other && Equals(other, comp);

        /// <summary>
        /// Compares CpuInfoByte and CpuFamily inline and then calls EqualsHeaderDiagLeadingFields.
        /// Unlike the comparer overload, SourceOfFrame is not checked here.
        /// </summary>
        public bool Equals(XgtHeaderDiag obj)
        {
            return this == null
                ? obj == null
                : obj != null && CpuInfoByte2 == obj.CpuInfoByte2 && string.Equals(CpuFamily2, obj.CpuFamily2) &&
                  XgtFieldbus.EqualsHeaderDiagLeadingFields(this, obj);
        }

        /// <summary>
        /// Pattern matching returns false for null or a foreign type before the typed Equals runs.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is XgtHeaderDiag other && Equals(other);
    }
}
