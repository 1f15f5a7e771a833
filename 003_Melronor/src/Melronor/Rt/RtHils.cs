/*
 * Encodes and decodes a binary execution plan and runs it in RtHilsEngine. The plan is a
 * little-endian container with a CRC trailer and an embedded core plan, which holds slot initial
 * values, an RPN instruction tape and compiled rungs. A host builds an engine with FromPlanBytes.
 * Each cycle it passes the received frame to IngestPlantFrame, or calls MarkInputSampleInvalid
 * when no frame arrived, and then calls StepScanAndEncodeOutput to run the rungs and fill the
 * reply frame. Ingest copies mapped wire channels into typed slot arrays, and each rung evaluates
 * tape slices on four typed stacks to write one slot. Staleness, link, math and overrun flags
 * force mapped outputs to per-map safe values.
 */
using Microsoft.FSharp.Core;
using RuntimePlans;
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Diagnostics;
using System.Globalization;

namespace Melronor.Rt
{
	// HILS engine layer: decodes the exec plan and its embedded rt-core plan, decodes wire frames,
	// evaluates bounded RPN and emits wire frames. Unmapped input slots retain their prior values.
	//
	// Fail-safe: on stale or invalid input, a math fault or a scan overrun, outputs are forced to their
	// safe values. Valid wire RX does NOT clear scanOverrunLatched or mathFaultActive.

	public static partial class RtHils
	{
		#region Wire protocol lock
		// -------------------------------------------------------------------------
		public const uint WireMagic = 0x4C494844U; // "DHIL" little-endian u32
		public const ushort WireVersion = 1;
		/// <summary>
		/// Message kind codes for the header kind byte; StepScanAndEncodeOutput always stamps its
		/// frames with MsgCtrlToPlant.
		/// </summary>
		public const byte MsgPlantToCtrl = 1;
		public const byte MsgCtrlToPlant = 2;
		public const byte MsgHeartbeatSync = 3;
		public const byte MsgFaultAbort = 255;

		/// <summary>
		/// Single-bit flags OR-ed into the header flags byte by StepScanAndEncodeOutput. Because
		/// each uses its own bit, a combined byte such as 0x06 (safe fallback plus stale sample)
		/// can be split back into its causes.
		/// </summary>
		public const byte FlagScanOverrunFault = (byte)0x01U;
		public const byte FlagSafeFallback = (byte)0x02U;
		public const byte FlagStaleSample = (byte)0x04U;
		public const byte FlagGlobalGate = (byte)0x08U;

		/// Wire header size in bytes.
		public const int HeaderBytes = (((((4 + 2) + 1) + 1) + 8) + 8) + 8 + 4; // 36

		/// <summary>
		/// Width of the little-endian u32 CRC trailer at the end of both the core and the exec plan
		/// encodings. It is also counted into the minimum exec plan length.
		/// </summary>
		public const int CrcBytes = 4;

		/// <summary>
		/// Turns a hash string into a u64 by reading the first 16 hex digits as one big-endian
		/// hexadecimal number, after an optional prefix. Null input throws, and ulong.Parse throws
		/// FormatException if those 16 characters are not all hex digits.
		/// </summary>
		public static ulong parseHashPrefix64(string shaHex)
		{
			// The prefix is matched without regard to case, so "SHA256:" is stripped as well.
			const string shaPfx = "sha256:";
			string h = shaHex.StartsWith(shaPfx, StringComparison.OrdinalIgnoreCase)
				? shaHex.Substring(shaPfx.Length)
				: shaHex;
			// Strings with fewer than 16 hex characters left after the prefix yield 0 rather than
			// a partial value.
			if (h.Length >= 16)
			{
				// Example: "sha256:0123456789abcdef99" keeps "0123456789abcdef" and returns
				// 0x0123456789ABCDEF; characters after the 16th are ignored.
				return ulong.Parse(h.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			else
			{
				return 0U;
			}

		}


		#endregion
		#region Core plan wire constants
		// -------------------------------------------------------------------------
		internal static byte[] corePlanMagicBytes => PlanTags.CorePlanTag;

		/// <summary>
		/// The encoders copy each tag into a 20-byte field at offset 0, and the decoders compare
		/// the first 20 bytes of the input with it.
		/// </summary>
		internal static byte[] execPlanMagicBytes => PlanTags.ExecPlanTag;

		/// <summary>
		/// Upper bound (2^22) on any element count read from a core plan; readCountSpan reports
		/// counts outside 0 to this value as an error.
		/// </summary>
		internal const int MaxPlanArrayCount = 4194304;

		/// <summary>
		/// Accepts exactly the byte values declared in RtOpCode: 1-6, 10-15, 20-31, 40-51 and
		/// 60-75. These ranges must be kept in step when an opcode is added.
		/// </summary>
		internal static bool isValidOpCode(RtOpCode op)
		{
			byte v = (byte)op;
			return (v >= 1 && v <= 6)
				|| (v >= 10 && v <= 15)
				|| (v >= 20 && v <= 31)
				|| (v >= 40 && v <= 51)
				|| (v >= 60 && v <= 75);
		}
		#endregion
		#region Wire types
		// -------------------------------------------------------------------------
		/// Outcome of decoding a wire frame.
		[Serializable]
		public struct WireDecodeStatus : IEquatable<WireDecodeStatus>, IComparable<WireDecodeStatus>, IComparable
		{
			/// <summary>
			/// Case number: 0 ok, 1-7 the failure kinds listed below. Only the internal constructor
			/// sets it.
			/// </summary>
			internal int _tag;

			internal WireDecodeStatus(int _tag)
			{
				this._tag = _tag;
			}

			public int Tag => _tag;

			/// <summary>
			/// default(WireDecodeStatus) has tag 0 and therefore reads as WireOk.
			/// </summary>
			public static WireDecodeStatus WireOk => new WireDecodeStatus(0);
			public bool IsWireOk => Tag == 0;
			public static WireDecodeStatus WireBadLength => new WireDecodeStatus(1);
			public bool IsWireBadLength => Tag == 1;
			public static WireDecodeStatus WireBadMagic => new WireDecodeStatus(2);
			public bool IsWireBadMagic => Tag == 2;
			public static WireDecodeStatus WireBadVersion => new WireDecodeStatus(3);
			public bool IsWireBadVersion => Tag == 3;
			public static WireDecodeStatus WireHashMismatch => new WireDecodeStatus(4);
			public bool IsWireHashMismatch => Tag == 4;
			public static WireDecodeStatus WireCrcMismatch => new WireDecodeStatus(5);
			public bool IsWireCrcMismatch => Tag == 5;
			public static WireDecodeStatus WireStaleSeq => new WireDecodeStatus(6);
			public bool IsWireStaleSeq => Tag == 6;
			public static WireDecodeStatus WireInvalidPayload => new WireDecodeStatus(7);
			public bool IsWireInvalidPayload => Tag == 7;

			public bool Equals(WireDecodeStatus obj) => _tag == obj._tag;
			public override bool Equals(object obj) => obj is WireDecodeStatus other && Equals(other);
			public override int GetHashCode() => _tag;
			/// <summary>
			/// Subtracting tags cannot overflow because only the values 0 to 7 are created here.
			/// </summary>
			public int CompareTo(WireDecodeStatus obj) => _tag - obj._tag;
			public int CompareTo(object obj) => CompareTo((WireDecodeStatus)obj);
		}

		/// <summary>
		/// Decoded frame header. decodePdoFrame fills one by reference, and IngestPlantFrame takes
		/// FrameSeq from it as the new lastRxSeq after a good frame.
		/// </summary>
		[Serializable]
		public struct WireHeader : IEquatable<WireHeader>, IComparable<WireHeader>, IComparable
		{
			internal byte messageKind;
			internal byte flags;
			internal ulong ioHashPrefix;
			internal ulong frameSeq;
			internal long senderMonoNs;
			/// <summary>
			/// Unsigned payload length; the layout structs keep their own signed payload size.
			/// </summary>
			internal uint payloadBytes;

			public readonly byte MessageKind => messageKind;
			public readonly byte Flags => flags;
			public readonly ulong IoHashPrefix => ioHashPrefix;
			public readonly ulong FrameSeq => frameSeq;
			public readonly long SenderMonoNs => senderMonoNs;
			public readonly uint PayloadBytes => payloadBytes;

			public WireHeader(byte messageKind, byte flags, ulong ioHashPrefix, ulong frameSeq, long senderMonoNs, uint payloadBytes)
			{
				this.messageKind = messageKind;
				this.flags = flags;
				this.ioHashPrefix = ioHashPrefix;
				this.frameSeq = frameSeq;
				this.senderMonoNs = senderMonoNs;
				this.payloadBytes = payloadBytes;
			}

			public bool Equals(WireHeader obj) =>
				messageKind == obj.messageKind && flags == obj.flags && ioHashPrefix == obj.ioHashPrefix
				&& frameSeq == obj.frameSeq && senderMonoNs == obj.senderMonoNs && payloadBytes == obj.payloadBytes;
			public override bool Equals(object obj) => obj is WireHeader other && Equals(other);
			public override int GetHashCode() => HashCode.Combine(messageKind, flags, ioHashPrefix, frameSeq, senderMonoNs, payloadBytes);

			/// <summary>
			/// Orders by the fields in declaration order, stopping at the first one that differs.
			/// </summary>
			public int CompareTo(WireHeader obj)
			{
				int c;
				if ((c = messageKind.CompareTo(obj.messageKind)) != 0) return c;
				if ((c = flags.CompareTo(obj.flags)) != 0) return c;
				if ((c = ioHashPrefix.CompareTo(obj.ioHashPrefix)) != 0) return c;
				if ((c = frameSeq.CompareTo(obj.frameSeq)) != 0) return c;
				if ((c = senderMonoNs.CompareTo(obj.senderMonoNs)) != 0) return c;
				return payloadBytes.CompareTo(obj.payloadBytes);
			}
			public int CompareTo(object obj) => CompareTo((WireHeader)obj);
		}

		/// <summary>
		/// Frame geometry for one direction. The plan holds an input and an output layout, and the
		/// engine passes them to decodePdoFrame and encodePdoFrame together with its rx and tx
		/// arrays.
		/// </summary>
		[Serializable]
		public struct WireChannelLayout : IEquatable<WireChannelLayout>, IComparable<WireChannelLayout>, IComparable
		{
			internal int totalChannels;
			internal int realCount;
			internal int intCount;
			internal int boolCount;
			internal int validMaskBytes;
			internal int boolPackBytes;
			internal int payloadBytes;
			internal int totalFrameBytes;

			public readonly int TotalChannels => totalChannels;
			public readonly int RealCount => realCount;
			public readonly int IntCount => intCount;
			public readonly int BoolCount => boolCount;
			public readonly int ValidMaskBytes => validMaskBytes;
			public readonly int BoolPackBytes => boolPackBytes;
			public readonly int PayloadBytes => payloadBytes;
			public readonly int TotalFrameBytes => totalFrameBytes;

			public WireChannelLayout(int totalChannels, int realCount, int intCount, int boolCount, int validMaskBytes, int boolPackBytes, int payloadBytes, int totalFrameBytes)
			{
				this.totalChannels = totalChannels;
				this.realCount = realCount;
				this.intCount = intCount;
				this.boolCount = boolCount;
				this.validMaskBytes = validMaskBytes;
				this.boolPackBytes = boolPackBytes;
				this.payloadBytes = payloadBytes;
				this.totalFrameBytes = totalFrameBytes;
			}

			public bool Equals(WireChannelLayout obj) =>
				totalChannels == obj.totalChannels && realCount == obj.realCount && intCount == obj.intCount
				&& boolCount == obj.boolCount && validMaskBytes == obj.validMaskBytes && boolPackBytes == obj.boolPackBytes
				&& payloadBytes == obj.payloadBytes && totalFrameBytes == obj.totalFrameBytes;
			public override bool Equals(object obj) => obj is WireChannelLayout other && Equals(other);
			public override int GetHashCode() => HashCode.Combine(totalChannels, realCount, intCount, boolCount, validMaskBytes, boolPackBytes, payloadBytes, totalFrameBytes);

			/// <summary>
			/// Lexicographic order over the eight counts in declaration order.
			/// </summary>
			public int CompareTo(WireChannelLayout obj)
			{
				int c;
				if ((c = totalChannels.CompareTo(obj.totalChannels)) != 0) return c;
				if ((c = realCount.CompareTo(obj.realCount)) != 0) return c;
				if ((c = intCount.CompareTo(obj.intCount)) != 0) return c;
				if ((c = boolCount.CompareTo(obj.boolCount)) != 0) return c;
				if ((c = validMaskBytes.CompareTo(obj.validMaskBytes)) != 0) return c;
				if ((c = boolPackBytes.CompareTo(obj.boolPackBytes)) != 0) return c;
				if ((c = payloadBytes.CompareTo(obj.payloadBytes)) != 0) return c;
				return totalFrameBytes.CompareTo(obj.totalFrameBytes);
			}
			public int CompareTo(object obj) => CompareTo((WireChannelLayout)obj);
		}
		#endregion
		#region Wire payload decode policy (local slot maps)
		// -------------------------------------------------------------------------
		/// Maps one local slot to a wire channel, with its safe fallback values.
		[Serializable]
		public struct RtWireSlotMap : IEquatable<RtWireSlotMap>, IComparable<RtWireSlotMap>, IComparable
		{
			/// <summary>
			/// SlotKind chooses the engine slot array that SlotIndex addresses and the rx or tx
			/// array that WireTypeIndex addresses. ValidBitIndex addresses the rx or tx valid
			/// array.
			/// </summary>
			internal RtSlotKind slotKind;
			internal int slotIndex;
			internal int wireTypeIndex;
			internal int validBitIndex;
			/// <summary>
			/// For output maps, SafeBool, SafeInt and SafeReal are the values written on forced
			/// fallback. For input maps, the engine reads SafeBool of 1 or more as turning on a
			/// companion bool slot numbered SafeInt, set on good frames and cleared on invalid
			/// input. A SafeBool of 2 also clears the two bool slots after it.
			/// </summary>
			internal byte safeBool;
			internal int safeInt;
			internal float safeReal;
			/// <summary>Gets the value for <see cref="SlotKind"/>.</summary>
			public readonly RtSlotKind SlotKind => slotKind;
			/// <summary>Gets the value for <see cref="SlotIndex"/>.</summary>
			public readonly int SlotIndex => slotIndex;
			/// <summary>Gets the value for <see cref="WireTypeIndex"/>.</summary>
			public readonly int WireTypeIndex => wireTypeIndex;
			/// <summary>Gets the value for <see cref="ValidBitIndex"/>.</summary>
			public readonly int ValidBitIndex => validBitIndex;
			/// <summary>Gets the value for <see cref="SafeBool"/>.</summary>
			public readonly byte SafeBool => safeBool;
			/// <summary>Gets the value for <see cref="SafeInt"/>.</summary>
			public readonly int SafeInt => safeInt;
			/// <summary>Gets the value for <see cref="SafeReal"/>.</summary>
			public readonly float SafeReal => safeReal;
			public RtWireSlotMap
			(
				RtHils.RtSlotKind slotKind,
				int slotIndex,
				int wireTypeIndex,
				int validBitIndex,
				byte safeBool,
				int safeInt,
				float safeReal
			)
			{
				this.slotKind = slotKind;
				this.slotIndex = slotIndex;
				this.wireTypeIndex = wireTypeIndex;
				this.validBitIndex = validBitIndex;
				this.safeBool = safeBool;
				this.safeInt = safeInt;
				this.safeReal = safeReal;
			}

			/// <summary>
			/// SafeReal is compared with float.Equals, so two NaN safe values count as equal, which
			/// == would not do.
			/// </summary>
			public bool Equals(RtWireSlotMap obj) =>
				slotKind == obj.slotKind && slotIndex == obj.slotIndex && wireTypeIndex == obj.wireTypeIndex
				&& validBitIndex == obj.validBitIndex && safeBool == obj.safeBool && safeInt == obj.safeInt
				&& safeReal.Equals(obj.safeReal);
			public override bool Equals(object obj) => obj is RtWireSlotMap other && Equals(other);
			public override int GetHashCode() => HashCode.Combine(slotKind, slotIndex, wireTypeIndex, validBitIndex, safeBool, safeInt, safeReal);

			public int CompareTo(RtWireSlotMap obj)
			{
				int c;
				// SlotKind is compared as its byte value, then the remaining fields follow in
				// declaration order.
				if ((c = ((byte)slotKind).CompareTo((byte)obj.slotKind)) != 0) return c;
				if ((c = slotIndex.CompareTo(obj.slotIndex)) != 0) return c;
				if ((c = wireTypeIndex.CompareTo(obj.wireTypeIndex)) != 0) return c;
				if ((c = validBitIndex.CompareTo(obj.validBitIndex)) != 0) return c;
				if ((c = safeBool.CompareTo(obj.safeBool)) != 0) return c;
				if ((c = safeInt.CompareTo(obj.safeInt)) != 0) return c;
				return safeReal.CompareTo(obj.safeReal);
			}
			public int CompareTo(object obj) => CompareTo((RtWireSlotMap)obj);

		}
		#endregion

		#region Core execution plan v2 record
		// -------------------------------------------------------------------------

		[Serializable]
		public struct RtRpnInstr : IEquatable<RtRpnInstr>, IComparable<RtRpnInstr>, IComparable
		{
			/// <summary>
			/// One tape instruction, encoded as 9 bytes: op byte, IntArg i32, RealArg f32. IntArg
			/// is a slot index for the Push*Var ops, a literal for PushIntLit and PushBoolLit
			/// (nonzero is true), and an index into the lReal constants for PushLRealLit. RealArg
			/// is read only by PushRealLit.
			/// </summary>
			internal RtOpCode op;
			internal int intArg;
			internal float realArg;
			/// <summary>Gets the value for <see cref="Op"/>.</summary>
			public readonly RtOpCode Op => op;
			/// <summary>Gets the value for <see cref="IntArg"/>.</summary>
			public readonly int IntArg => intArg;
			/// <summary>Gets the value for <see cref="RealArg"/>.</summary>
			public readonly float RealArg => realArg;
			public RtRpnInstr(RtHils.RtOpCode op, int intArg, float realArg)
			{
				this.op = op;
				this.intArg = intArg;
				this.realArg = realArg;
			}

			/// <summary>
			/// RealArg uses float.Equals, so NaN literals compare equal.
			/// </summary>
			public bool Equals(RtRpnInstr obj) => op == obj.op && intArg == obj.intArg && realArg.Equals(obj.realArg);
			public override bool Equals(object obj) => obj is RtRpnInstr other && Equals(other);
			public override int GetHashCode() => HashCode.Combine(op, intArg, realArg);

			public int CompareTo(RtRpnInstr obj)
			{
				int c;
				if ((c = ((byte)op).CompareTo((byte)obj.op)) != 0) return c;
				if ((c = intArg.CompareTo(obj.intArg)) != 0) return c;
				return realArg.CompareTo(obj.realArg);
			}
			public int CompareTo(object obj) => CompareTo((RtRpnInstr)obj);

		}

		/// <summary>
		/// A rung with a nonzero HasGuard first evaluates tape range [GuardStart,
		/// GuardStart+GuardLen) and runs only if that leaves a true bool. It then evaluates
		/// [ExprStart, ExprStart+ExprLen) and stores the top of the stack matching TargetKind into
		/// TargetSlot. Each rung is encoded as 22 bytes.
		/// </summary>
		[Serializable]
		public struct RtCompiledRung : IEquatable<RtCompiledRung>, IComparable<RtCompiledRung>, IComparable
		{
			internal RtSlotKind targetKind;
			internal int targetSlot;
			internal byte hasGuard;
			internal int guardStart;
			internal int guardLen;
			internal int exprStart;
			internal int exprLen;
			/// <summary>Gets the value for <see cref="TargetKind"/>.</summary>
			public readonly RtSlotKind TargetKind => targetKind;
			/// <summary>Gets the value for <see cref="TargetSlot"/>.</summary>
			public readonly int TargetSlot => targetSlot;
			/// <summary>Gets the value for <see cref="HasGuard"/>.</summary>
			public readonly byte HasGuard => hasGuard;
			/// <summary>Gets the value for <see cref="GuardStart"/>.</summary>
			public readonly int GuardStart => guardStart;
			/// <summary>Gets the value for <see cref="GuardLen"/>.</summary>
			public readonly int GuardLen => guardLen;
			/// <summary>Gets the value for <see cref="ExprStart"/>.</summary>
			public readonly int ExprStart => exprStart;
			/// <summary>Gets the value for <see cref="ExprLen"/>.</summary>
			public readonly int ExprLen => exprLen;
			public RtCompiledRung
			(
				RtHils.RtSlotKind targetKind,
				int targetSlot,
				byte hasGuard,
				int guardStart,
				int guardLen,
				int exprStart,
				int exprLen
			)
			{
				this.targetKind = targetKind;
				this.targetSlot = targetSlot;
				this.hasGuard = hasGuard;
				this.guardStart = guardStart;
				this.guardLen = guardLen;
				this.exprStart = exprStart;
				this.exprLen = exprLen;
			}

			public bool Equals(RtCompiledRung obj) =>
				targetKind == obj.targetKind && targetSlot == obj.targetSlot && hasGuard == obj.hasGuard
				&& guardStart == obj.guardStart && guardLen == obj.guardLen && exprStart == obj.exprStart && exprLen == obj.exprLen;
			public override bool Equals(object obj) => obj is RtCompiledRung other && Equals(other);
			public override int GetHashCode() => HashCode.Combine(targetKind, targetSlot, hasGuard, guardStart, guardLen, exprStart, exprLen);

			public int CompareTo(RtCompiledRung obj)
			{
				int c;
				if ((c = ((byte)targetKind).CompareTo((byte)obj.targetKind)) != 0) return c;
				if ((c = targetSlot.CompareTo(obj.targetSlot)) != 0) return c;
				if ((c = hasGuard.CompareTo(obj.hasGuard)) != 0) return c;
				if ((c = guardStart.CompareTo(obj.guardStart)) != 0) return c;
				if ((c = guardLen.CompareTo(obj.guardLen)) != 0) return c;
				if ((c = exprStart.CompareTo(obj.exprStart)) != 0) return c;
				return exprLen.CompareTo(obj.exprLen);
			}
			public int CompareTo(object obj) => CompareTo((RtCompiledRung)obj);

		}

		/// <summary>
		/// Decoded plan. The getters return the stored arrays themselves, so writing into them
		/// changes the plan that every engine built from it reads.
		/// </summary>
		[Serializable]
		public sealed class RtExecPlanV2 : IEquatable<RtExecPlanV2>, IStructuralComparable
		{
			internal ulong ioHashPrefix;
			/// <summary>
			/// Scan period in ns. PushScanDtMs turns it into milliseconds, and it is the budget for
			/// the wall-clock overrun check; decode rejects zero or negative values.
			/// </summary>
			internal long scanPeriodNs;
			/// <summary>
			/// A sample older than this many ns at scan time marks inputs stale; decode rejects
			/// zero or negative values.
			/// </summary>
			internal long maxSampleAgeNs;
			internal byte[] boolInit;
			internal int[] intInit;
			internal float[] realInit;
			internal double[] lRealInit;
			internal double[] lRealConsts;
			/// <summary>
			/// Bool slot whose zero value forces safe outputs; a negative value turns gating off in
			/// StepScanAndEncodeOutput.
			/// </summary>
			internal int globalGateBoolSlot;
			internal int hmiHeartbeatIntSlot;
			internal RtRpnInstr[] rpnTape;
			internal RtCompiledRung[] rungs;
			/// <summary>
			/// Rung indices re-run once when inputs recover after an invalid episode; out-of-range
			/// entries are skipped.
			/// </summary>
			internal int[] edgeSyncRungIndices;
			/// <summary>
			/// Int slots zeroed at that same recovery point, before the edge-sync rungs run;
			/// out-of-range entries are skipped.
			/// </summary>
			internal int[] stabilityResetIntSlots;
			internal RtWireSlotMap[] inputWireMaps;
			internal RtWireSlotMap[] outputWireMaps;
			internal WireChannelLayout inputWireLayout;
			internal WireChannelLayout outputWireLayout;
			/// <summary>Gets the value for <see cref="IoHashPrefix"/>.</summary>
			public ulong IoHashPrefix => ioHashPrefix;
			/// <summary>Gets the value for <see cref="ScanPeriodNs"/>.</summary>
			public long ScanPeriodNs => scanPeriodNs;
			/// <summary>Gets the value for <see cref="MaxSampleAgeNs"/>.</summary>
			public long MaxSampleAgeNs => maxSampleAgeNs;
			/// <summary>Gets the value for <see cref="BoolInit"/>.</summary>
			public byte[] BoolInit => boolInit;
			/// <summary>Gets the value for <see cref="IntInit"/>.</summary>
			public int[] IntInit => intInit;
			/// <summary>Gets the value for <see cref="RealInit"/>.</summary>
			public float[] RealInit => realInit;
			/// <summary>Gets the value for <see cref="LRealInit"/>.</summary>
			public double[] LRealInit => lRealInit;
			/// <summary>Gets the value for <see cref="LRealConsts"/>.</summary>
			public double[] LRealConsts => lRealConsts;
			/// <summary>Gets the value for <see cref="GlobalGateBoolSlot"/>.</summary>
			public int GlobalGateBoolSlot => globalGateBoolSlot;
			/// <summary>Gets the value for <see cref="HmiHeartbeatIntSlot"/>.</summary>
			public int HmiHeartbeatIntSlot => hmiHeartbeatIntSlot;
			/// <summary>Gets the value for <see cref="RpnTape"/>.</summary>
			public RtRpnInstr[] RpnTape => rpnTape;
			/// <summary>Gets the value for <see cref="Rungs"/>.</summary>
			public RtCompiledRung[] Rungs => rungs;
			/// <summary>Gets the value for <see cref="EdgeSyncRungIndices"/>.</summary>
			public int[] EdgeSyncRungIndices => edgeSyncRungIndices;
			/// <summary>Gets the value for <see cref="StabilityResetIntSlots"/>.</summary>
			public int[] StabilityResetIntSlots => stabilityResetIntSlots;
			/// <summary>Gets the value for <see cref="InputWireMaps"/>.</summary>
			public RtWireSlotMap[] InputWireMaps => inputWireMaps;
			/// <summary>Gets the value for <see cref="OutputWireMaps"/>.</summary>
			public RtWireSlotMap[] OutputWireMaps => outputWireMaps;
			/// <summary>Gets the value for <see cref="InputWireLayout"/>.</summary>
			public WireChannelLayout InputWireLayout => inputWireLayout;
			/// <summary>Gets the value for <see cref="OutputWireLayout"/>.</summary>
			public WireChannelLayout OutputWireLayout => outputWireLayout;
			public RtExecPlanV2
			(
				ulong ioHashPrefix,
				long scanPeriodNs,
				long maxSampleAgeNs,
				byte[] boolInit,
				int[] intInit,
				float[] realInit,
				double[] lRealInit,
				double[] lRealConsts,
				int globalGateBoolSlot,
				int hmiHeartbeatIntSlot,
				RtRpnInstr[] rpnTape,
				RtCompiledRung[] rungs,
				int[] edgeSyncRungIndices,
				int[] stabilityResetIntSlots,
				RtWireSlotMap[] inputWireMaps,
				RtWireSlotMap[] outputWireMaps,
				WireChannelLayout inputWireLayout,
				WireChannelLayout outputWireLayout
			)
			{
				this.ioHashPrefix = ioHashPrefix;
				this.scanPeriodNs = scanPeriodNs;
				this.maxSampleAgeNs = maxSampleAgeNs;
				this.boolInit = boolInit;
				this.intInit = intInit;
				this.realInit = realInit;
				this.lRealInit = lRealInit;
				this.lRealConsts = lRealConsts;
				this.globalGateBoolSlot = globalGateBoolSlot;
				this.hmiHeartbeatIntSlot = hmiHeartbeatIntSlot;
				this.rpnTape = rpnTape;
				this.rungs = rungs;
				this.edgeSyncRungIndices = edgeSyncRungIndices;
				this.stabilityResetIntSlots = stabilityResetIntSlots;
				this.inputWireMaps = inputWireMaps;
				this.outputWireMaps = outputWireMaps;
				this.inputWireLayout = inputWireLayout;
				this.outputWireLayout = outputWireLayout;
			}

			public bool Equals(RtExecPlanV2 obj)
			{
				if (obj is null)
				{
					return false;
				}
				// The structural comparer checks arrays element by element, so two plans decoded
				// from the same bytes are equal even though their arrays are separate objects.
				var cmp = StructuralComparisons.StructuralEqualityComparer;
				return ioHashPrefix == obj.ioHashPrefix
					&& scanPeriodNs == obj.scanPeriodNs
					&& maxSampleAgeNs == obj.maxSampleAgeNs
					&& cmp.Equals(boolInit, obj.boolInit)
					&& cmp.Equals(intInit, obj.intInit)
					&& cmp.Equals(realInit, obj.realInit)
					&& cmp.Equals(lRealInit, obj.lRealInit)
					&& cmp.Equals(lRealConsts, obj.lRealConsts)
					&& globalGateBoolSlot == obj.globalGateBoolSlot
					&& hmiHeartbeatIntSlot == obj.hmiHeartbeatIntSlot
					&& cmp.Equals(rpnTape, obj.rpnTape)
					&& cmp.Equals(rungs, obj.rungs)
					&& cmp.Equals(edgeSyncRungIndices, obj.edgeSyncRungIndices)
					&& cmp.Equals(stabilityResetIntSlots, obj.stabilityResetIntSlots)
					&& cmp.Equals(inputWireMaps, obj.inputWireMaps)
					&& cmp.Equals(outputWireMaps, obj.outputWireMaps)
					&& inputWireLayout.Equals(obj.inputWireLayout)
					&& outputWireLayout.Equals(obj.outputWireLayout);
			}

			public override bool Equals(object obj) => obj is RtExecPlanV2 other && Equals(other);

			public override int GetHashCode()
			{
				var cmp = StructuralComparisons.StructuralEqualityComparer;
				// Array fields are hashed with the same structural comparer that Equals uses, so
				// equal plans give equal hashes.
				var h = new HashCode();
				h.Add(ioHashPrefix);
				h.Add(scanPeriodNs);
				h.Add(maxSampleAgeNs);
				h.Add(cmp.GetHashCode(boolInit));
				h.Add(cmp.GetHashCode(intInit));
				h.Add(cmp.GetHashCode(realInit));
				h.Add(cmp.GetHashCode(lRealInit));
				h.Add(cmp.GetHashCode(lRealConsts));
				h.Add(globalGateBoolSlot);
				h.Add(hmiHeartbeatIntSlot);
				h.Add(cmp.GetHashCode(rpnTape));
				h.Add(cmp.GetHashCode(rungs));
				h.Add(cmp.GetHashCode(edgeSyncRungIndices));
				h.Add(cmp.GetHashCode(stabilityResetIntSlots));
				h.Add(cmp.GetHashCode(inputWireMaps));
				h.Add(cmp.GetHashCode(outputWireMaps));
				h.Add(inputWireLayout);
				h.Add(outputWireLayout);
				return h.ToHashCode();
			}

			/// <summary>
			/// Orders field by field in declaration order, the arrays element by element through
			/// comp; a null other sorts first.
			/// </summary>
			public int CompareTo(object obj, IComparer comp)
			{
				// The cast throws InvalidCastException for an object of another type; a null
				// argument reaches the null check.
				var o = (RtExecPlanV2)obj;
				if (o is null) return 1;
				int c;
				if ((c = ioHashPrefix.CompareTo(o.ioHashPrefix)) != 0) return c;
				if ((c = scanPeriodNs.CompareTo(o.scanPeriodNs)) != 0) return c;
				if ((c = maxSampleAgeNs.CompareTo(o.maxSampleAgeNs)) != 0) return c;
				// FSharp.Core's generic comparison walks each array pair, passing comp through.
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, boolInit, o.boolInit)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, intInit, o.intInit)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, realInit, o.realInit)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, lRealInit, o.lRealInit)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, lRealConsts, o.lRealConsts)) != 0) return c;
				if ((c = globalGateBoolSlot.CompareTo(o.globalGateBoolSlot)) != 0) return c;
				if ((c = hmiHeartbeatIntSlot.CompareTo(o.hmiHeartbeatIntSlot)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, rpnTape, o.rpnTape)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, rungs, o.rungs)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, edgeSyncRungIndices, o.edgeSyncRungIndices)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, stabilityResetIntSlots, o.stabilityResetIntSlots)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, inputWireMaps, o.inputWireMaps)) != 0) return c;
				if ((c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, outputWireMaps, o.outputWireMaps)) != 0) return c;
				if ((c = inputWireLayout.CompareTo(o.inputWireLayout)) != 0) return c;
				return outputWireLayout.CompareTo(o.outputWireLayout);
			}

		}
		#endregion
		#region Core plan binary encode / decoder
		// -------------------------------------------------------------------------

		internal static void writeI32Span(Span<byte> dst, ref int off, int v)
		{
			// Each write helper stores a little-endian value at off and advances off by its width,
			// so callers chain writes without tracking offsets. Slice throws if the buffer is too
			// short.
			BinaryPrimitives.WriteInt32LittleEndian(dst.Slice(off, 4), v);
			off = off + 4;
		}

		internal static void writeF32Span(Span<byte> dst, ref int off, float v)
		{
			BinaryPrimitives.WriteSingleLittleEndian(dst.Slice(off, 4), v);
			off = off + 4;
		}

		internal static void writeF64Span(Span<byte> dst, ref int off, double v)
		{
			BinaryPrimitives.WriteDoubleLittleEndian(dst.Slice(off, 8), v);
			off = off + 8;
		}

		internal static void writeWireMapSpan(Span<byte> dst, ref int off, RtWireSlotMap m)
		{
			// A wire map is 22 bytes in this order: kind byte, slot index, wire type index, valid
			// bit index (i32 each), SafeBool byte, SafeInt i32, SafeReal f32.
			dst[off] = (byte)m.SlotKind;
			off = off + 1;
			BinaryPrimitives.WriteInt32LittleEndian(dst.Slice(off, 4), m.SlotIndex);
			off = off + 4;
			BinaryPrimitives.WriteInt32LittleEndian(dst.Slice(off, 4), m.WireTypeIndex);
			off = off + 4;
			BinaryPrimitives.WriteInt32LittleEndian(dst.Slice(off, 4), m.ValidBitIndex);
			off = off + 4;
			dst[off] = m.SafeBool;
			off = off + 1;
			BinaryPrimitives.WriteInt32LittleEndian(dst.Slice(off, 4), m.SafeInt);
			off = off + 4;
			BinaryPrimitives.WriteSingleLittleEndian(dst.Slice(off, 4), m.SafeReal);
			off = off + 4;
		}

		/// <summary>
		/// Reads an i32 and advances off by 4. Fields must end at or before crcOff, so the CRC
		/// trailer is never read as data.
		/// </summary>
		internal static int readI32Span(ReadOnlySpan<byte> src, int crcOff, ref int off, ref FSharpOption<string> errOpt)
		{
			// The error is sticky: once errOpt is set, every later read returns 0 without moving
			// off. A decoder can run all its reads and check errOpt once, and the first error it
			// records is the one kept.
			if (errOpt is not null || off + 4 > crcOff)
			{
				if (errOpt is null)
				{
					errOpt = FSharpOption<string>.Some("RT_CORE_PLAN_TRUNCATED_FIELD");
				}
				return 0;
			}
			int v = BinaryPrimitives.ReadInt32LittleEndian(src.Slice(off, 4));
			off = off + 4;
			return v;
		}

		/// <summary>
		/// Reads an element count and reports a value that is negative or above MaxPlanArrayCount,
		/// with tag naming the array, such as "IN".
		/// </summary>
		internal static int readCountSpan(ReadOnlySpan<byte> src, int crcOff, ref int off, ref FSharpOption<string> errOpt, string tag)
		{
			int cnt = readI32Span(src, crcOff, ref off, ref errOpt);
			// A truncation found by the read takes precedence: the range error is set only if no
			// error came before.
			if (errOpt is null && (cnt < 0 || cnt > MaxPlanArrayCount))
			{
				errOpt = FSharpOption<string>.Some("RT_CORE_PLAN_COUNT_OUT_OF_RANGE:" + tag);
				return 0;
			}
			return cnt;
		}

		/// <summary>
		/// Serialises the core part of a plan: gate and heartbeat slots, the init arrays, lReal
		/// constants, edge-sync indices, stability-reset slots, tape and rungs. Each array carries
		/// an i32 count prefix, and a CRC over everything before it closes the buffer.
		/// </summary>
		public static byte[] encodeCorePlanV2(RtExecPlanV2 plan)
		{
			// Null arrays are written as empty arrays with a count of 0, so a partly filled plan
			// still encodes.
			var boolInit = plan.BoolInit == null
				? ([])
				: plan.BoolInit;
			var intInit = plan.IntInit == null
				? ([])
				: plan.IntInit;
			var realInit = plan.RealInit == null
				? ([])
				: plan.RealInit;
			var lrealInit = plan.LRealInit == null
				? ([])
				: plan.LRealInit;
			var glmSlots = plan.LRealConsts == null
				? ([])
				: plan.LRealConsts;
			var eRun = plan.EdgeSyncRungIndices == null
				? ([])
				: plan.EdgeSyncRungIndices;
			var stab = plan.StabilityResetIntSlots == null
				? ([])
				: plan.StabilityResetIntSlots;
			var tape = plan.RpnTape == null
				? ([])
				: plan.RpnTape;
			var rungs = plan.Rungs == null
				? ([])
				: plan.Rungs;
			// magic 20B + gate slot + HMI slot + bool count
			int cb = 20 + 4 + 4 + 4 + boolInit.Length
				+ 4 + (intInit.Length * 4)
				+ 4 + (realInit.Length * 4)
				+ 4 + (lrealInit.Length * 8)
				+ 4 + (glmSlots.Length * 8)
				+ 4 + (eRun.Length * 4)
				+ 4 + (stab.Length * 4)
				+ 4 + (tape.Length * 9)
				+ 4 + (rungs.Length * (1 + 4 + 1 + 4 + 4 + 4 + 4))
				+ CrcBytes;
			// The buffer is sized exactly from the counts. Example: a plan whose arrays are all
			// empty needs 20 + 12 + 8×4 count prefixes + 4 CRC = 68 bytes.
			byte[] buffer = new byte[cb];
			Span<byte> dst = buffer.AsSpan();
			corePlanMagicBytes.AsSpan().CopyTo(dst.Slice(0, 20));
			int off = 20;
			writeI32Span(dst, ref off, plan.GlobalGateBoolSlot);
			writeI32Span(dst, ref off, plan.HmiHeartbeatIntSlot);
			writeI32Span(dst, ref off, boolInit.Length);
			foreach (var b in boolInit)
			{
				// Bool init values are normalised, so any nonzero byte is stored as 1.
				dst[off] = (b != 0) ? (byte)1 : (byte)0;
				off = off + 1;
			}
			writeI32Span(dst, ref off, intInit.Length);
			foreach (var x in intInit)
			{
				writeI32Span(dst, ref off, x);
			}
			writeI32Span(dst, ref off, realInit.Length);
			foreach (var x in realInit)
			{
				writeF32Span(dst, ref off, x);
			}
			writeI32Span(dst, ref off, lrealInit.Length);
			foreach (var x in lrealInit)
			{
				writeF64Span(dst, ref off, x);
			}
			writeI32Span(dst, ref off, glmSlots.Length);
			foreach (var x in glmSlots)
			{
				writeF64Span(dst, ref off, x);
			}
			writeI32Span(dst, ref off, eRun.Length);
			foreach (var x in eRun)
			{
				writeI32Span(dst, ref off, x);
			}
			writeI32Span(dst, ref off, stab.Length);
			foreach (var x in stab)
			{
				writeI32Span(dst, ref off, x);
			}
			writeI32Span(dst, ref off, tape.Length);
			// Each instruction takes 9 bytes: op byte, IntArg, RealArg.
			foreach (var ins in tape)
			{
				dst[off] = (byte)ins.Op;
				off = off + 1;
				writeI32Span(dst, ref off, ins.IntArg);
				writeF32Span(dst, ref off, ins.RealArg);
			}
			writeI32Span(dst, ref off, rungs.Length);
			foreach (var r in rungs)
			{
				dst[off] = (byte)r.TargetKind;
				off = off + 1;
				writeI32Span(dst, ref off, r.TargetSlot);
				// HasGuard is normalised to 0 or 1 in the same way as bool init values.
				dst[off] = (r.HasGuard != 0) ? (byte)1 : (byte)0;
				off = off + 1;
				writeI32Span(dst, ref off, r.GuardStart);
				writeI32Span(dst, ref off, r.GuardLen);
				writeI32Span(dst, ref off, r.ExprStart);
				writeI32Span(dst, ref off, r.ExprLen);
			}
			// When the size computation matches the writes, off now equals cb - 4, and the CRC
			// over bytes [0, off) fills the last four bytes.
			int crcIndex = off;
			uint crc = computeCrc32C(((ReadOnlySpan<byte>)dst.Slice(0, crcIndex)));
			BinaryPrimitives.WriteUInt32LittleEndian(dst.Slice(off, 4), crc);
			return buffer;
		}

		/// <summary>
		/// Wraps the core encoding in an exec plan: magic, IoHashPrefix, ScanPeriodNs,
		/// MaxSampleAgeNs, a length-prefixed copy of the core bytes, then the input and output wire
		/// maps with count prefixes and an outer CRC.
		/// </summary>
		public static byte[] encodeExecPlanV2(RtExecPlanV2 plan)
		{
			byte[] core = encodeCorePlanV2(plan);
			// Null wire map arrays are encoded as zero maps.
			var iw = plan.InputWireMaps == null
				? ([])
				: plan.InputWireMaps;
			var ow = plan.OutputWireMaps == null
				? ([])
				: plan.OutputWireMaps;
			// magic 20B + 2x u64 + i64 + core len
			int cb = 20 + 8 + 8 + 8 + 4
				+ core.Length
				+ 4 + (iw.Length * (1 + 4 + 4 + 4 + 1 + 4 + 4))
				+ 4 + (ow.Length * (1 + 4 + 4 + 4 + 1 + 4 + 4))
				+ CrcBytes;
			// Example: with an empty 68-byte core and no wire maps, the size is 48 + 68 + 4 + 4 +
			// 4 = 128 bytes.
			byte[] buffer = new byte[cb];
			Span<byte> dst = buffer.AsSpan();
			execPlanMagicBytes.AsSpan().CopyTo(dst.Slice(0, 20));
			int off = 20;
			BinaryPrimitives.WriteUInt64LittleEndian(dst.Slice(off, 8), plan.IoHashPrefix);
			off = (off + 8);
			BinaryPrimitives.WriteInt64LittleEndian(dst.Slice(off, 8), plan.ScanPeriodNs);
			off = (off + 8);
			BinaryPrimitives.WriteInt64LittleEndian(dst.Slice(off, 8), plan.MaxSampleAgeNs);
			off = (off + 8);
			// The decoders use this core length to find where the wire maps start (48 + coreLen).
			BinaryPrimitives.WriteInt32LittleEndian(dst.Slice(off, 4), core.Length);
			off = (off + 4);
			core.AsSpan().CopyTo(dst.Slice(off, core.Length));
			off = (off + core.Length);
			BinaryPrimitives.WriteInt32LittleEndian(dst.Slice(off, 4), iw.Length);
			off = (off + 4);
			foreach (var w in iw)
			{
				writeWireMapSpan(dst, ref off, w);
			}
			BinaryPrimitives.WriteInt32LittleEndian(dst.Slice(off, 4), ow.Length);
			off = (off + 4);
			foreach (var w in ow)
			{
				writeWireMapSpan(dst, ref off, w);
			}
			// The outer CRC covers the embedded core, including the core's own CRC.
			int crcIndex = off;
			uint crc = computeCrc32C(((ReadOnlySpan<byte>)dst.Slice(0, crcIndex)));
			BinaryPrimitives.WriteUInt32LittleEndian(dst.Slice(off, 4), crc);
			return buffer;
		}

		/// <summary>
		/// Checks a whole exec plan (length, magic, outer CRC, core bounds, full core decode) and
		/// returns only a copy of the core bytes. Timing fields and wire maps are not checked here.
		/// </summary>
		public static FSharpResult<byte[], string> extractCorePlanV2Bytes(ReadOnlySpan<byte> execPlanBytes)
		{
			// The smallest accepted size is 60 bytes: 48 bytes of header and core length, two
			// 4-byte map counts and the 4-byte CRC.
			if ((execPlanBytes.Length < ((20 + 8 + 8 + 8 + 4) + 4 + 4 + CrcBytes)))
			{
				return FSharpResult<byte[], string>.NewError("RT_EXEC_PLAN_TRUNCATED");
			}
			else if ((execPlanBytes.Slice(0, 20).SequenceEqual(((ReadOnlySpan<byte>)execPlanMagicBytes))== false))
			{
				return FSharpResult<byte[], string>.NewError("RT_EXEC_PLAN_BAD_MAGIC");
			}
			else
			{
				// The CRC is checked over everything before the trailer before any field is
				// trusted.
				int crcOff = (execPlanBytes.Length - 4);
				uint declared = BinaryPrimitives.ReadUInt32LittleEndian(execPlanBytes.Slice(crcOff, 4));
				uint computed = computeCrc32C(execPlanBytes.Slice(0, crcOff));
				if ((declared != computed))
				{
					return FSharpResult<byte[], string>.NewError("RT_EXEC_PLAN_CRC_MISMATCH");
				}
				else
				{
					int coreLen = BinaryPrimitives.ReadInt32LittleEndian(execPlanBytes.Slice((((((20 + 8) + 8) + 8))), 4));
					// The core slice starts at byte 48 and must end at or before the CRC. Example:
					// a 128-byte plan has crcOff 124, so a coreLen of 68 ends at 116 and passes,
					// while a coreLen of 80 would reach 128 and fail. Lengths under 60 are also
					// rejected.
					if ((((coreLen < 60) || (((48 + coreLen) > crcOff)))))
					{
						return FSharpResult<byte[], string>.NewError("RT_EXEC_PLAN_CORE_SLICE_OOB");
					}
					else
					{
						var coreSpan = execPlanBytes.Slice((((((20 + 8) + 8) + 8) + 4)), coreLen);
						// The core is decoded in full only to validate it; the decoded value is
						// dropped.
						var matchValue = decodeCorePlanSlice(coreSpan);
						if (matchValue.IsError)
						{
							return FSharpResult<byte[], string>.NewError(matchValue.ErrorValue);
						}
						else
						{
							// ToArray copies, so the returned bytes do not alias the caller's
							// span.
							return FSharpResult<byte[], string>.NewOk(coreSpan.ToArray());
						}

					}

				}

			}
		}

		/// <summary>
		/// Decodes and validates an exec plan. Checks run in order: length, magic, CRC, timing,
		/// core slice bounds, core decode, both wire-map blocks and trailing bytes. The first
		/// failure returns its error code and no plan.
		/// </summary>
		public static FSharpResult<RtExecPlanV2, string> decodeExecPlanV2(ReadOnlySpan<byte> src)
		{
			if ((src.Length < ((20 + 8 + 8 + 8 + 4) + 4 + 4 + CrcBytes)))
			{
				return FSharpResult<RtExecPlanV2, string>.NewError("RT_EXEC_PLAN_TRUNCATED");
			}
			else if ((src.Slice(0, 20).SequenceEqual(((ReadOnlySpan<byte>)execPlanMagicBytes))== false))
			{
				return FSharpResult<RtExecPlanV2, string>.NewError("RT_EXEC_PLAN_BAD_MAGIC");
			}
			else
			{
				int crcOff = (src.Length - 4);
				uint declared = BinaryPrimitives.ReadUInt32LittleEndian(src.Slice(crcOff, 4));
				uint computed = computeCrc32C(src.Slice(0, crcOff));
				if ((declared != computed))
				{
					return FSharpResult<RtExecPlanV2, string>.NewError("RT_EXEC_PLAN_CRC_MISMATCH");
				}
				else
				{
					ulong ioHash = BinaryPrimitives.ReadUInt64LittleEndian(src.Slice(20, 8));
					long scanNs = BinaryPrimitives.ReadInt64LittleEndian(src.Slice((20 + 8), 8));
					// HeaderBytes is 36, which is the offset just past the magic, ioHash and
					// scanNs fields, where MaxSampleAgeNs sits.
					long maxAge = BinaryPrimitives.ReadInt64LittleEndian(src.Slice(HeaderBytes, 8));
					int coreLen = BinaryPrimitives.ReadInt32LittleEndian(src.Slice((((((20 + 8) + 8) + 8))), 4));
					// Zero or negative timing is refused, because staleness and the overrun check
					// both depend on these values being positive.
					if ((((scanNs <= 0L) || ((maxAge <= 0L)))))
					{
						return FSharpResult<RtExecPlanV2, string>.NewError("RT_EXEC_PLAN_INVALID_TIMING");
					}
					else if ((((coreLen < 60)) || (((48 + coreLen) 
						> crcOff))))
					{
						return FSharpResult<RtExecPlanV2, string>.NewError("RT_EXEC_PLAN_CORE_SLICE_OOB");
					}
					else
					{
						var coreDec = decodeCorePlanSlice(src.Slice((((((20 + 8) + 8) + 8) + 4)), coreLen));
						if (coreDec.IsError)
						{
							return FSharpResult<RtExecPlanV2, string>.NewError(coreDec.ErrorValue);
						}
						else
						{
							// The core tuple gives the gate and heartbeat slots as Item1 and
							// Item2, the init arrays as Item3 to Item6 and the lReal constants as
							// Item7. Rest holds edge-sync indices, stability-reset slots, tape and
							// rungs.
							var t = coreDec.ResultValue;
							var tape = t.Rest.Item3;
							var edge = t.Rest.Item1;
							var rungs = t.Rest.Item4;
							var boolInit0 = t.Item3;
							var intInit0 = t.Item4;
							var realInit0 = t.Item5;
							var lrealInit0 = t.Item6;
							var gms = t.Item7;
							var glm = t.Item1;
							var hmi = t.Item2;
							var slur = t.Rest.Item2;
							// The wire maps start right after the core slice.
							int scanOff = 48 + coreLen;
							FSharpOption<string> wireErr = null;
							// Input maps, then output maps, are read from one shared cursor and a
							// sticky error. Both get the same slot-array lengths to check against.
							var inIo = readWireMapsSpan(src, crcOff, boolInit0.Length, intInit0.Length, realInit0.Length, ref scanOff, ref wireErr, "IN");
							var inMaps = inIo.Item1;
							var inLay = inIo.Item2;
							var outIo = readWireMapsSpan(src, crcOff, boolInit0.Length, intInit0.Length, realInit0.Length, ref scanOff, ref wireErr, "OUT");
							var outMaps = outIo.Item1;
							var outLay = outIo.Item2;
							// Every byte between the maps and the CRC must be used; a plan with
							// unused bytes is rejected.
							if (wireErr is null && scanOff != crcOff)
							{
								wireErr = FSharpOption<string>.Some("RT_EXEC_PLAN_TRAILING_BYTES");
							}
							if (wireErr is not null)
							{
								return FSharpResult<RtExecPlanV2, string>.NewError(wireErr.Value);
							}
							else
							{
								// The arguments follow the constructor's order, so the tuple items
								// are reordered here. Item7 becomes lRealConsts and Item1 becomes
								// GlobalGateBoolSlot.
								return FSharpResult<RtExecPlanV2, string>.NewOk(new RtExecPlanV2(ioHash, scanNs, maxAge, boolInit0, intInit0, realInit0, lrealInit0, gms, glm, hmi, tape, rungs, edge, slur, inMaps, outMaps, inLay, outLay));
							}

						}

					}

				}

			}

		}

		#endregion
		#region Interpreter engine
		// -------------------------------------------------------------------------
		[Serializable]
		public partial class RtHilsEngine
		{
			/// <summary>
			/// Decoded plan this engine runs; every index in its maps and rungs addresses the
			/// arrays below.
			/// </summary>
			internal RtExecPlanV2 plan;
			/// <summary>
			/// lReal init values copied into lrealSlots by Reset when not empty.
			/// </summary>
			internal double[] lrealInitArr;
			/// <summary>
			/// Table that PushLRealLit indexes by IntArg.
			/// </summary>
			internal double[] lrealConstsArr;
			internal int[] edgeSyncIndices;
			internal int[] stabilityResetSlots;
			/// <summary>
			/// Live slot values for each type. Rungs, ingest and forced fallback all write here,
			/// and the host can read or write through the slot accessors.
			/// </summary>
			internal byte[] boolSlots;
			internal int[] intSlots;
			internal float[] realSlots;
			internal double[] lrealSlots;
			/// <summary>
			/// One byte per input wire map, indexed by map position, set to 1 for each map after a
			/// good frame and cleared on any invalid input.
			/// </summary>
			internal byte[] inValid;
			/// <summary>
			/// Evaluation stacks, one per type, reused by every evalSlice call.
			/// </summary>
			internal byte[] stackBool;
			internal int[] stackInt;
			internal float[] stackReal;
			internal double[] stackLReal;
			/// <summary>
			/// Scratch arrays that decodePdoFrame fills. They are indexed by ValidBitIndex and
			/// WireTypeIndex, and their contents are copied into slots only after the frame passes
			/// the checks in IngestPlantFrame.
			/// </summary>
			internal byte[] rxValid;
			internal float[] rxReals;
			internal int[] rxInts;
			internal byte[] rxBools;
			/// <summary>
			/// Output staging arrays filled from slots or safe values each scan and handed to
			/// encodePdoFrame.
			/// </summary>
			internal byte[] txValid;
			internal float[] txReals;
			internal int[] txInts;
			internal byte[] txBools;
			/// <summary>
			/// Sequence of the last accepted frame, passed to decodePdoFrame with each new frame.
			/// </summary>
			internal ulong lastRxSeq;
			/// <summary>
			/// Monotonic time of the last accepted frame; -1 means none since Reset, which always
			/// counts as stale.
			/// </summary>
			internal long lastValidRxMonoNs;
			/// <summary>
			/// Sequence of the last frame sent; it is incremented before each encode, so the first
			/// frame after Reset carries 1.
			/// </summary>
			internal ulong txSeq;
			internal long scanCount;
			internal long crcRejectCount;
			internal long wireRejectCount;
			internal long staleTripCount;
			internal long recoverySyncCount;
			internal bool mathFaultActive;
			internal bool staleActive;
			internal bool linkInvalidActive;
			/// <summary>
			/// Set by any invalid input or stale scan; the next accepted frame runs the recovery
			/// steps once and clears it.
			/// </summary>
			internal bool hadInvalidEpisode;
			internal bool scanOverrunLatched;
			/// <summary>
			/// When true, each scan measures its own run time with Stopwatch and latches an overrun
			/// if it takes longer than ScanPeriodNs.
			/// </summary>
			internal bool enforceWallClockOverrun;
			internal long overrunCount;
			/// <summary>Gets the value for <see cref="Plan"/>.</summary>
			public RtExecPlanV2 Plan { get => plan; }
			/// <summary>Gets the value for <see cref="ScanCount"/>.</summary>
			public long ScanCount { get => scanCount; }
			/// <summary>Gets the value for <see cref="CrcRejectCount"/>.</summary>
			public long CrcRejectCount { get => crcRejectCount; }
			/// <summary>Gets the value for <see cref="WireRejectCount"/>.</summary>
			public long WireRejectCount { get => wireRejectCount; }
			/// <summary>Gets the value for <see cref="StaleTripCount"/>.</summary>
			public long StaleTripCount { get => staleTripCount; }
			/// <summary>Gets the value for <see cref="RecoverySyncCount"/>.</summary>
			public long RecoverySyncCount { get => recoverySyncCount; }
			/// <summary>Gets the value for <see cref="MathFaultActive"/>.</summary>
			public bool MathFaultActive { get => mathFaultActive; }
			/// <summary>Gets the value for <see cref="StaleActive"/>.</summary>
			public bool StaleActive { get => staleActive; }
			/// <summary>Gets the value for <see cref="LinkInvalidActive"/>.</summary>
			public bool LinkInvalidActive { get => linkInvalidActive; }
			/// <summary>Gets the value for <see cref="ScanOverrunLatched"/>.</summary>
			public bool ScanOverrunLatched { get => scanOverrunLatched; }
			/// <summary>Gets the value for <see cref="EnforceWallClockOverrun"/>.</summary>
			public bool EnforceWallClockOverrun
			{
				get => this.enforceWallClockOverrun;
				set => this.enforceWallClockOverrun = value;
			}
			/// <summary>Gets the value for <see cref="OverrunCount"/>.</summary>
			public long OverrunCount { get => overrunCount; }

			/// <summary>
			/// Lets the host latch an overrun it measured itself. Each call increments
			/// overrunCount, and only Reset clears the latch.
			/// </summary>
			public void LatchScanOverrun()
			{
				overrunCount = (overrunCount + 1L);
				this.scanOverrunLatched = true;
			}

			/// <summary>Gets the value for <see cref="AreInputsValid"/>.</summary>
			public bool AreInputsValid
			{
				// Reflects only the link and staleness flags; a math fault or overrun latch does
				// not make this false.
				get => (((!(this.staleActive)) && (!(this.linkInvalidActive))));
			}

			public bool ReadInputValid(int mapIndex)
			{
				// An index outside the input map range returns false instead of throwing.
				return ((((mapIndex >= 0)) && ((mapIndex < plan.InputWireMaps.Length)))
					? (!((inValid[mapIndex] == 0)))
					: false);
			}

			/// <summary>Gets the value for <see cref="IsSafeFallbackActive"/>.</summary>
			public bool IsSafeFallbackActive
			{
				// True when a flag forces safe outputs. A zero global gate slot also forces
				// outputs but is not counted here.
				get => ((((this.staleActive || this.linkInvalidActive) || this.mathFaultActive) || this.scanOverrunLatched));
			}

			/// <summary>
			/// The slot accessors do no checks beyond the array's own, so an out-of-range slot
			/// throws IndexOutOfRangeException. WriteBoolSlot stores 0 or 1.
			/// </summary>
			public bool ReadBoolSlot(int slot) => boolSlots[slot] != 0;

			public void WriteBoolSlot(int slot, bool v)
			{
				boolSlots[slot] = v ? (byte)1 : (byte)0;
			}

			public int ReadIntSlot(int slot) => intSlots[slot];

			public void WriteIntSlot(int slot, int v)
			{
				intSlots[slot] = v;
			}

			public float ReadRealSlot(int slot) => realSlots[slot];

			public void WriteRealSlot(int slot, float v)
			{
				realSlots[slot] = v;
			}

			public double ReadLRealSlot(int slot) => lrealSlots[slot];

			public void WriteLRealSlot(int slot, double v)
			{
				lrealSlots[slot] = v;
			}

			/// <summary>
			/// Returns the engine to its post-load state: initial slot values, no accepted frame,
			/// all counters at zero and all fault flags cleared. It does not touch
			/// enforceWallClockOverrun or the rx and tx arrays.
			/// </summary>
			public void Reset()
			{
				// Slots are cleared before the init arrays are copied in, so any slot beyond an
				// init array's length starts at zero.
				Array.Clear(boolSlots, 0, boolSlots.Length);
				Array.Clear(intSlots, 0, intSlots.Length);
				Array.Clear(realSlots, 0, realSlots.Length);
				Array.Clear(lrealSlots, 0, lrealSlots.Length);
				Array.Clear(inValid, 0, inValid.Length);
				Array.Copy(plan.BoolInit, boolSlots, plan.BoolInit.Length);
				Array.Copy(plan.IntInit, intSlots, plan.IntInit.Length);
				Array.Copy(plan.RealInit, realSlots, plan.RealInit.Length);
				if ((lrealInitArr.Length > 0))
				{
					Array.Copy(lrealInitArr, lrealSlots, lrealInitArr.Length);
				}
				// lastValidRxMonoNs of -1 makes the next scan stale until a good frame arrives.
				lastRxSeq = 0UL;
				lastValidRxMonoNs = -1L;
				txSeq = 0UL;
				scanCount = 0L;
				crcRejectCount = 0L;
				wireRejectCount = 0L;
				staleTripCount = 0L;
				recoverySyncCount = 0L;
				mathFaultActive = false;
				staleActive = false;
				linkInvalidActive = false;
				hadInvalidEpisode = false;
				scanOverrunLatched = false;
				overrunCount = 0L;
			}

			/// <summary>Gets the value for <see cref="ScanPeriodNs"/>.</summary>
			public long ScanPeriodNs
			{
				get => plan.ScanPeriodNs;
			}

			/// <summary>Gets the value for <see cref="HmiHeartbeatIntSlot"/>.</summary>
			public int HmiHeartbeatIntSlot
			{
				get => plan.HmiHeartbeatIntSlot;
			}

			/// <summary>
			/// Decodes the plan and builds an engine from it, passing any decode error code through
			/// unchanged.
			/// </summary>
			public static FSharpResult<RtHilsEngine, string> FromPlanBytes(ReadOnlySpan<byte> planBytes)
			{
				var matchValue = decodeExecPlanV2(planBytes);
				if (matchValue.IsError)
				{
					return FSharpResult<RtHilsEngine, string>.NewError(matchValue.ErrorValue);
				}
				else
				{
					var plan = matchValue.ResultValue;
					return FSharpResult<RtHilsEngine, string>.NewOk(new RtHilsEngine(plan));
				}

			}

			/// <summary>
			/// Handles one received frame. A frame is accepted only if it decodes with WireOk,
			/// every mapped valid bit is set and every mapped real is finite. Acceptance copies the
			/// channels into slots and clears the link and stale flags. Any other outcome
			/// invalidates the mapped inputs and returns a non-OK status, leaving slot values as
			/// they were.
			/// </summary>
			public WireDecodeStatus IngestPlantFrame(ReadOnlySpan<byte> frame, long rxMonoNs)
			{
				var hdr = default(WireHeader);
				// decodePdoFrame checks the frame against the input layout, the plan hash and
				// lastRxSeq, and fills hdr and the rx arrays.
				var matchValue = decodePdoFrame(plan.InputWireLayout, plan.IoHashPrefix, lastRxSeq, frame, ref hdr, rxValid.AsSpan(), rxReals.AsSpan(), rxInts.AsSpan(), rxBools.AsSpan());
				if (matchValue.IsWireOk)
				{
					var iwm = plan.InputWireMaps;
					bool okFinite = true;
					// Validates all mapped channels before any slot is written, so a frame is
					// applied completely or not at all.
					for (var i = 0; (okFinite && (i <= (iwm.Length - 1))); i++)
					{
						var m = iwm[i];
						if ((rxValid[m.ValidBitIndex] == 0))
						{
							okFinite = false;
						}
						else if (m.SlotKind == RtHils.RtSlotKind.RtRealSlot)
						{
							var f = rxReals[m.WireTypeIndex];
							if (((float.IsFinite((float)(f)) == false)))
							{
								okFinite = false;
							}
						}

					}
					// One bad channel rejects the whole frame as an invalid payload, even if the
					// other channels are good.
					if ((!(okFinite)))
					{
						this.clearMappedInputValidity();
						linkInvalidActive = true;
						hadInvalidEpisode = true;
						wireRejectCount = (wireRejectCount + 1L);
						return WireDecodeStatus.WireInvalidPayload;
					}
					else
					{
						// Sequence and receive time advance only for accepted frames, so rejected
						// frames never refresh the staleness timer.
						lastRxSeq = hdr.FrameSeq;
						lastValidRxMonoNs = rxMonoNs;
						for (var j = 0; (j <= (iwm.Length - 1)); j++)
						{
							var m = iwm[j];
							inValid[j] = 1;
							switch (m.SlotKind)
							{
								case RtSlotKind.RtBoolSlot:
									boolSlots[m.SlotIndex] = rxBools[m.WireTypeIndex];
									// A companion bool slot, if the map names one, is set to 1 to
									// mark the channel present.
									if ((((m.SafeBool >= 1) 
										&& (((m.SafeInt >= 0) 
										&& (m.SafeInt < boolSlots.Length))))))
									{
										boolSlots[m.SafeInt] = 1;
									}
									break;
								case RtSlotKind.RtIntSlot:
									intSlots[m.SlotIndex] = rxInts[m.WireTypeIndex];
									if ((((m.SafeBool >= 1) 
										&& (((m.SafeInt >= 0) 
										&& (m.SafeInt < boolSlots.Length))))))
									{
										boolSlots[m.SafeInt] = 1;
									}
									break;
								case RtSlotKind.RtRealSlot:
									var v = rxReals[m.WireTypeIndex];
									realSlots[m.SlotIndex] = v;
									if ((((m.SafeBool >= 1) 
										&& (((m.SafeInt >= 0) 
										&& (m.SafeInt < boolSlots.Length))))))
									{
										// For real channels the companion holds the finiteness of
										// the value. The check above has already required it, so
										// it is 1 here.
										boolSlots[m.SafeInt] = ((float.IsFinite((float)(v)))
											? (byte)1
											: (byte)0);
									}
									break;
								default:
									break;
							}
						}
						// Acceptance clears staleness at once, but scanOverrunLatched and
						// mathFaultActive stay as they are.
						linkInvalidActive = false;
						staleActive = false;
						// First good frame after an invalid episode: stability-reset int slots are
						// zeroed, then the edge-sync rungs run once against the fresh inputs. The
						// order matters, because those rungs may read the zeroed slots.
						if (hadInvalidEpisode)
						{
							for (var i = 0; (i <= (stabilityResetSlots.Length - 1)); i++)
							{
								var s = stabilityResetSlots[i];
								if (((s >= 0) && (s < intSlots.Length)))
								{
									intSlots[s] = 0;
								}
							}
							var rs = plan.Rungs;
							for (var i = 0; (i <= (edgeSyncIndices.Length - 1)); i++)
							{
								var ri = edgeSyncIndices[i];
								if (((ri >= 0) && (ri < rs.Length)))
								{
									// The rung's return value is not checked, so a failure here
									// does not set mathFaultActive.
									this.execSingleRung(rs[ri]);
								}
							}
							hadInvalidEpisode = false;
							recoverySyncCount = (recoverySyncCount + 1L);
						}
						return WireDecodeStatus.WireOk;
					}

				}
				else if (matchValue.IsWireCrcMismatch)
				{
					this.clearMappedInputValidity();
					linkInvalidActive = true;
					hadInvalidEpisode = true;
					crcRejectCount = (crcRejectCount + 1L);
					wireRejectCount = (wireRejectCount + 1L);
					return matchValue;
				}
				else
				{
					// Every other status (length, magic, version, hash, stale sequence) increments
					// wireRejectCount only.
					this.clearMappedInputValidity();
					linkInvalidActive = true;
					hadInvalidEpisode = true;
					wireRejectCount = (wireRejectCount + 1L);
					return matchValue;
				}

			}

			/// <summary>Marks the mapped inputs invalid when no frame arrived.</summary>
			public void MarkInputSampleInvalid()
			{
				this.clearMappedInputValidity();
				linkInvalidActive = true;
				hadInvalidEpisode = true;
			}

			/// <summary>
			/// Runs one scan and writes the output frame into txOut, returning encodePdoFrame's
			/// result. Rungs run only when inputs are fresh and no math fault or overrun is
			/// latched. Outputs are forced to safe values whenever any of those conditions holds,
			/// or when the global gate slot reads zero.
			/// </summary>
			public int StepScanAndEncodeOutput(long nowMonoNs, Span<byte> txOut)
			{
				// The entry timestamp is taken only when wall-clock enforcement is on.
				var swEntry = (enforceWallClockOverrun) 
					? Stopwatch.GetTimestamp()
					: 0L;
				// Example: with MaxSampleAgeNs 5,000,000 and the last good frame at 10,000,000, a
				// scan at 15,000,000 is fresh and one at 15,000,001 is stale.
				bool stale = (((lastValidRxMonoNs < 0L) || ((nowMonoNs - lastValidRxMonoNs)) > plan.MaxSampleAgeNs));
				bool staleNow = (stale || linkInvalidActive);
				if (staleNow)
				{
					this.clearMappedInputValidity();
					hadInvalidEpisode = true;
					// staleTripCount counts transitions into staleness, not the stale scans
					// themselves.
					if (!(staleActive))
					{
						staleTripCount = (staleTripCount + 1L);
					}
				}
				staleActive = staleNow;
				// Rungs run in plan order and stop at the first one that fails evaluation. That
				// rung latches mathFaultActive, which only Reset clears, and the later rungs are
				// skipped for this scan.
				if ((((!(staleActive)) && (!(mathFaultActive))) 
					&& (!(scanOverrunLatched))))
				{
					var rs = plan.Rungs;
					var ri = 0;
					while ((((!(mathFaultActive)) && ((ri < rs.Length)))))
					{
						if ((!(this.execSingleRung(rs[ri]))))
						{
							mathFaultActive = true;
						}
						++ri;
					}
				}
				// The time counted covers staleness handling and rung execution, but not output
				// encoding.
				if ((((enforceWallClockOverrun) && ((plan.ScanPeriodNs > 0L)))))
				{
					var elapsedTicks = (Stopwatch.GetTimestamp() - swEntry);
					var freq = Stopwatch.Frequency;
					// Ticks are split into whole seconds and remainder so that ticks × 1e9 cannot
					// overflow. Example: frequency 10,000,000 and 25,000,003 ticks give 2 × 1e9 +
					// 5,000,003 × 1e9 / 1e7 = 2,500,000,300 ns.
					var nsEntry = (((((elapsedTicks / freq) 
					* 1000000000L) + ((((elapsedTicks % freq) 
					* 1000000000L) / freq)))));
					if ((nsEntry > plan.ScanPeriodNs))
					{
						++overrunCount;
						scanOverrunLatched = true;
					}
				}
				bool force = (staleActive || mathFaultActive || scanOverrunLatched)
					|| (plan.GlobalGateBoolSlot >= 0 && boolSlots[plan.GlobalGateBoolSlot] == 0);
				// Forcing clears the gate slot itself. The next scan then sees it at zero, and
				// stays forced, unless a rung or the host sets it again.
				if (force && plan.GlobalGateBoolSlot >= 0)
				{
					boolSlots[plan.GlobalGateBoolSlot] = 0;
				}
				var ows = plan.OutputWireMaps;
				for (var i = 0; (i <= (ows.Length - 1)); i++)
				{
					var m = ows[i];
					// Output valid bits are always 1; a forced output is shown through the header
					// flags, not through invalid channels.
					txValid[m.ValidBitIndex] = 1;
					if (force)
					{
						// Safe values are written to the slots as well as the tx arrays, so rungs
						// and host reads see the forced state.
						switch (m.SlotKind)
						{
							case RtSlotKind.RtBoolSlot:
								boolSlots[m.SlotIndex] = m.SafeBool;
								txBools[m.WireTypeIndex] = m.SafeBool;
								break;
							case RtSlotKind.RtIntSlot:
								intSlots[m.SlotIndex] = m.SafeInt;
								txInts[m.WireTypeIndex] = m.SafeInt;
								break;
							case RtSlotKind.RtRealSlot:
								realSlots[m.SlotIndex] = m.SafeReal;
								txReals[m.WireTypeIndex] = m.SafeReal;
								break;
							default:
								break;
						}
					}
					else
					{
						switch (m.SlotKind)
						{
							case RtSlotKind.RtBoolSlot:
								txBools[m.WireTypeIndex] = boolSlots[m.SlotIndex];
								break;
							case RtSlotKind.RtIntSlot:
								txInts[m.WireTypeIndex] = intSlots[m.SlotIndex];
								break;
							case RtSlotKind.RtRealSlot:
								txReals[m.WireTypeIndex] = realSlots[m.SlotIndex];
								break;
							default:
								break;
						}
					}
				}
				txSeq = (txSeq + 1UL);
				scanCount = (scanCount + 1L);
				// Example: a stale scan gives 0x02 | 0x04 = 0x06; a normal scan gives 0x08. A math
				// fault on its own shows only as FlagSafeFallback.
				var flags = (byte)((force ? 0 : FlagGlobalGate)
					| (force ? FlagSafeFallback : 0)
					| (staleActive ? FlagStaleSample : 0)
					| (scanOverrunLatched ? FlagScanOverrunFault : 0));
				var written = encodePdoFrame(plan.OutputWireLayout, MsgCtrlToPlant, flags, plan.IoHashPrefix, txSeq, nowMonoNs, ((ReadOnlySpan<byte>)txValid.AsSpan()), ((ReadOnlySpan<float>)txReals.AsSpan()), ((ReadOnlySpan<int>)txInts.AsSpan()), ((ReadOnlySpan<byte>)txBools.AsSpan()), txOut);
				return written;
			}

			/// <summary>
			/// Zeros every per-map valid byte and clears the companion bool slots named by input
			/// maps.
			/// </summary>
			internal void clearMappedInputValidity()
			{
				Array.Clear(inValid, 0, inValid.Length);
				var wm = plan.InputWireMaps;
				if ((((!(ReferenceEquals(wm, null))))))
				{
					for (var i = 0; i < wm.Length; i++)
					{
						var m = wm[i];
						if (((m.SafeBool >= 1) 
							&& ((m.SafeInt >= 0) 
							&& (m.SafeInt < this.boolSlots.Length))))
						{
							this.boolSlots[m.SafeInt] = 0;
							// SafeBool of 2 clears three bool slots starting at SafeInt, but only
							// when all three lie inside the bool array.
							if (((m.SafeBool == 2) 
								&& ((m.SafeInt + 2) < this.boolSlots.Length)))
							{
								this.boolSlots[(m.SafeInt + 1)] = 0;
								this.boolSlots[(m.SafeInt + 2)] = 0;
							}
						}
					}
				}
			}

			/// <summary>
			/// Interprets tape[startIdx, startIdx+len) on four separate typed stacks that start
			/// empty on each call. Binary ops pop two operands, with the second-pushed as the
			/// right-hand one, and comparisons push a bool. On success, each typed output takes the
			/// top of its stack; an output whose stack ends empty keeps the caller's value. Returns
			/// false at the first failing op.
			/// </summary>
			internal bool evalSlice(int startIdx, int len, ref byte bOut, ref int iOut, ref float rOut, ref double lrOut)
			{
				var bi = 0;
				var ii = 0;
				var ri = 0;
				var lri = 0;
				bool evalOk = true;
				int ip = startIdx;
				int endInstr = (startIdx + len);
				var tape = plan.RpnTape;
				// Evaluation stops at the first failing op, and the outputs are not written when
				// it fails.
				while (((evalOk && ((ip < endInstr)))))
				{
					var instr = tape[ip];
					switch (instr.Op)
					{
						case RtOpCode.PushBoolVar:
							stackBool[bi] = boolSlots[instr.IntArg];
							++bi;
							break;
						case RtOpCode.PushIntVar:
							stackInt[ii] = intSlots[instr.IntArg];
							++ii;
							break;
						case RtOpCode.PushRealVar:
							stackReal[ri] = realSlots[instr.IntArg];
							++ri;
							break;
						case RtOpCode.PushBoolLit:
							stackBool[bi] = ((instr.IntArg != 0)
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.PushIntLit:
							stackInt[ii] = instr.IntArg;
							++ii;
							break;
						case RtOpCode.PushRealLit:
							stackReal[ri] = instr.RealArg;
							++ri;
							break;
						case RtOpCode.PushLRealVar:
							stackLReal[lri] = lrealSlots[instr.IntArg];
							++lri;
							break;
						case RtOpCode.PushScanDtMs:
							// The scan period in whole milliseconds, at least 1. Example:
							// 2,500,000 ns gives 2, and 500,000 ns gives 0, which is raised to 1.
							stackInt[ii] = Math.Max(1, (int)((plan.ScanPeriodNs / 1000000L)));
							++ii;
							break;
						case RtOpCode.PushLRealLit:
							// Unlike PushRealLit, the lReal literal is not stored in the
							// instruction: IntArg indexes the plan's lReal constants table.
							stackLReal[lri] = lrealConstsArr[instr.IntArg];
							++lri;
							break;
						// Unary ops replace the top of the stack in place.
						case RtOpCode.BoolNot:
							stackBool[(bi - 1)] = ((stackBool[(bi - 1)] == 0)
								? (byte)1
								: (byte)0);
							break;
						case RtOpCode.BoolAnd:
							// Pops the right operand, then overwrites the left one with the
							// result, so the bool depth drops by one.
							--bi;
							stackBool[(bi - 1)] = (((stackBool[(bi - 1)] != 0) 
							&& ((stackBool[bi] != 0)))
								? (byte)1
								: (byte)0);
							break;
						case RtOpCode.BoolOr:
							--bi;
							stackBool[(bi - 1)] = (((stackBool[(bi - 1)] != 0) 
							|| ((stackBool[bi] != 0)))
								? (byte)1
								: (byte)0);
							break;
						case RtOpCode.BoolXor:
						// On 0/1 bools exclusive-or and inequality give the same result, so both
						// ops share one branch.
						case RtOpCode.BoolNe:
							--bi;
							stackBool[(bi - 1)] = ((stackBool[(bi - 1)] != stackBool[bi])
								? (byte)1
								: (byte)0);
							break;
						case RtOpCode.BoolEq:
							--bi;
							stackBool[(bi - 1)] = ((stackBool[(bi - 1)] == stackBool[bi])
								? (byte)1
								: (byte)0);
							break;
						case RtOpCode.IntNeg:
						{
							var u = stackInt[(ii - 1)];
							// Negating int.MinValue has no int result, so it fails instead of
							// wrapping.
							if ((u == int.MinValue))
							{
								evalOk = false;
							}
							else
							{
								stackInt[(ii - 1)] = -(u);
							}
							break;
						}
						case RtOpCode.IntAdd:
						{
							--ii;
							// Operands are widened to long so that overflow can be detected.
							// Example: 2,147,483,647 + 1 gives 2,147,483,648, which is above
							// int.MaxValue, so evaluation fails instead of wrapping.
							var s = (((long)(stackInt[(ii - 1)])) + ((long)(stackInt[ii])));
							if ((((s < int.MinValue) || (s > int.MaxValue))))
							{
								evalOk = false;
							}
							else
							{
								stackInt[(ii - 1)] = (int)(s);
							}
							break;
						}
						case RtOpCode.IntSub:
						{
							--ii;
							var s = (((long)(stackInt[(ii - 1)])) - ((long)(stackInt[ii])));
							if ((((s < int.MinValue) || (s > int.MaxValue))))
							{
								evalOk = false;
							}
							else
							{
								stackInt[(ii - 1)] = (int)(s);
							}
							break;
						}
						case RtOpCode.IntMul:
						{
							--ii;
							var pr = (((long)(stackInt[(ii - 1)])) * ((long)(stackInt[ii])));
							if ((((pr < int.MinValue) || (pr > int.MaxValue))))
							{
								evalOk = false;
							}
							else
							{
								stackInt[(ii - 1)] = (int)(pr);
							}
							break;
						}
						case RtOpCode.IntDiv:
						{
							--ii;
							var n = (stackInt[(ii - 1)]);
							var d = (stackInt[ii]);
							// Division by zero, or int.MinValue / -1 (which overflows), fails
							// evaluation instead of throwing.
							if ((((d == 0) || (((n == int.MinValue) 
							&& ((d == -1)))))))
							{
								evalOk = false;
							}
							else
							{
								stackInt[(ii - 1)] = n / d;
							}
							break;
						}
						case RtOpCode.IntMod:
						{
							--ii;
							var n = (stackInt[(ii - 1)]);
							var d = (stackInt[ii]);
							// int.MinValue % -1 is taken as 0, its mathematical result, because
							// .NET would throw OverflowException for it; modulo by zero fails.
							if ((d == 0))
							{
								evalOk = false;
							}
							else if (((n == int.MinValue) 
							&& ((d == -1))))
							{
								stackInt[(ii - 1)] = 0;
							}
							else
							{
								stackInt[(ii - 1)] = n % d;
							}
							break;
						}
						case RtOpCode.IntEq:
							// Int comparisons pop both ints and push one bool; for example, 3 then
							// 5 followed by IntLt pushes 1.
							ii = (ii - 2);
							stackBool[bi] = ((stackInt[ii] == stackInt[(ii + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.IntNe:
							ii = (ii - 2);
							stackBool[bi] = ((stackInt[ii] != stackInt[(ii + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.IntLt:
							ii = (ii - 2);
							stackBool[bi] = ((stackInt[ii] < stackInt[(ii + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.IntLe:
							ii = (ii - 2);
							stackBool[bi] = ((stackInt[ii] <= stackInt[(ii + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.IntGt:
							ii = (ii - 2);
							stackBool[bi] = ((stackInt[ii] > stackInt[(ii + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.IntGe:
							ii = (ii - 2);
							stackBool[bi] = ((stackInt[ii] >= stackInt[(ii + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.RealNeg:
						{
							// Real arithmetic fails on any non-finite result, so NaN and
							// infinities never reach a real slot through a rung.
							var u = -(stackReal[(ri - 1)]);
							if (((float.IsFinite(u) == false)))
							{
								evalOk = false;
							}
							else
							{
								stackReal[(ri - 1)] = u;
							}
							break;
						}
						case RtOpCode.RealAdd:
						{
							--ri;
							var s = (stackReal[(ri - 1)] + stackReal[ri]);
							if (((float.IsFinite(s) == false)))
							{
								evalOk = false;
							}
							else
							{
								stackReal[(ri - 1)] = s;
							}
							break;
						}
						case RtOpCode.RealSub:
						{
							--ri;
							var s = (stackReal[(ri - 1)] - stackReal[ri]);
							if (((float.IsFinite(s) == false)))
							{
								evalOk = false;
							}
							else
							{
								stackReal[(ri - 1)] = s;
							}
							break;
						}
						case RtOpCode.RealMul:
						{
							--ri;
							var pr = (stackReal[(ri - 1)] * stackReal[ri]);
							if (((float.IsFinite(pr) == false)))
							{
								evalOk = false;
							}
							else
							{
								stackReal[(ri - 1)] = pr;
							}
							break;
						}
						case RtOpCode.RealDiv:
						{
							--ri;
							var d = (stackReal[ri]);
							// An exact zero divisor fails before dividing; a quotient that
							// overflows to infinity fails after.
							if ((d == 0f))
							{
								evalOk = false;
							}
							else
							{
								var q = (stackReal[(ri - 1)] / d);
								if (((float.IsFinite(q) == false)))
								{
									evalOk = false;
								}
								else
								{
									stackReal[(ri - 1)] = q;
								}
							}
							break;
						}
						case RtOpCode.RealEq:
						{
							// Tolerant comparison for plant analog values, not an exact REAL equality.
							ri = (ri - 2);
							// Example: 1.0000005f and 1.0000010f differ by about 5e-7, so they
							// compare equal; either NaN gives false.
							var a = (stackReal[ri]);
							var b = (stackReal[(ri + 1)]);
							stackBool[bi] = ((!float.IsNaN(a) 
							&& !float.IsNaN(b) 
							&& Math.Abs((double)a - (double)b) <= 1e-06)
								? (byte)1
								: (byte)0);
							++bi;
							break;
						}
						case RtOpCode.RealNe:
						{
							ri = (ri - 2);
							var a = (stackReal[ri]);
							var b = (stackReal[(ri + 1)]);
							// RealNe is the exact negation of RealEq, so a NaN operand makes it
							// true.
							stackBool[bi] = ((float.IsNaN(a) 
							|| float.IsNaN(b) 
							|| !(Math.Abs((double)a - (double)b) <= 1e-06))
								? (byte)1
								: (byte)0);
							++bi;
							break;
						}
						case RtOpCode.RealLt:
							// Ordered real comparisons are exact, and any NaN operand makes them
							// false.
							ri = (ri - 2);
							stackBool[bi] = ((stackReal[ri] < stackReal[(ri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.RealLe:
							ri = (ri - 2);
							stackBool[bi] = ((stackReal[ri] <= stackReal[(ri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.RealGt:
							ri = (ri - 2);
							stackBool[bi] = ((stackReal[ri] > stackReal[(ri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.RealGe:
							ri = (ri - 2);
							stackBool[bi] = ((stackReal[ri] >= stackReal[(ri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.RealAbs:
						{
							var a = MathF.Abs(stackReal[(ri - 1)]);
							// Fails only when the result is infinite; a NaN on the stack passes
							// through unchanged.
							if (((float.IsFinite(a) == false) 
							&& (float.IsNaN(a) == false)))
							{
								evalOk = false;
							}
							else
							{
								stackReal[(ri - 1)] = a;
							}
							break;
						}
						case RtOpCode.RealToLReal:
							// Moves the top real onto the lReal stack, widened to double.
							--ri;
							stackLReal[lri] = stackReal[ri];
							++lri;
							break;
						case RtOpCode.LRealNeg:
						{
							var r = -(stackLReal[(lri - 1)]);
							// LReal ops fail only when the result is infinite, so a NaN result is
							// kept, unlike the REAL ops.
							if ((double.IsInfinity(r)))
							{
								evalOk = false;
							}
							else
							{
								stackLReal[(lri - 1)] = r;
							}
							break;
						}
						case RtOpCode.LRealAbs:
						{
							var r = Math.Abs(stackLReal[(lri - 1)]);
							if ((double.IsInfinity(r)))
							{
								evalOk = false;
							}
							else
							{
								stackLReal[(lri - 1)] = r;
							}
							break;
						}
						case RtOpCode.LRealAdd:
						{
							--lri;
							var r = (stackLReal[(lri - 1)] + stackLReal[lri]);
							if ((double.IsInfinity(r)))
							{
								evalOk = false;
							}
							else
							{
								stackLReal[(lri - 1)] = r;
							}
							break;
						}
						case RtOpCode.LRealSub:
						{
							--lri;
							var r = (stackLReal[(lri - 1)] - stackLReal[lri]);
							if ((double.IsInfinity(r)))
							{
								evalOk = false;
							}
							else
							{
								stackLReal[(lri - 1)] = r;
							}
							break;
						}
						case RtOpCode.LRealMul:
						{
							--lri;
							var r = (stackLReal[(lri - 1)] * stackLReal[lri]);
							if ((double.IsInfinity(r)))
							{
								evalOk = false;
							}
							else
							{
								stackLReal[(lri - 1)] = r;
							}
							break;
						}
						case RtOpCode.LRealDiv:
						{
							--lri;
							var d = (stackLReal[lri]);
							// A zero divisor fails whatever the dividend, so 0/0 never produces
							// NaN here.
							if ((d == 0.0))
							{
								evalOk = false;
							}
							else
							{
								var r = (stackLReal[(lri - 1)] / d);
								if ((double.IsInfinity(r)))
								{
									evalOk = false;
								}
								else
								{
									stackLReal[(lri - 1)] = r;
								}
							}
							break;
						}
						case RtOpCode.LRealEq:
							// lReal equality is exact, with no tolerance such as RealEq uses.
							lri = (lri - 2);
							stackBool[bi] = ((stackLReal[lri] == stackLReal[(lri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.LRealNe:
							lri = (lri - 2);
							stackBool[bi] = ((stackLReal[lri] != stackLReal[(lri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.LRealLt:
							lri = (lri - 2);
							stackBool[bi] = ((stackLReal[lri] < stackLReal[(lri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.LRealLe:
							lri = (lri - 2);
							stackBool[bi] = ((stackLReal[lri] <= stackLReal[(lri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.LRealGt:
							lri = (lri - 2);
							stackBool[bi] = ((stackLReal[lri] > stackLReal[(lri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						case RtOpCode.LRealGe:
							lri = (lri - 2);
							stackBool[bi] = ((stackLReal[lri] >= stackLReal[(lri + 1)])
								? (byte)1
								: (byte)0);
							++bi;
							break;
						// Any byte outside the RtOpCode values fails evaluation.
						default:
							evalOk = false;
							break;
					}
					++ip;
				}
				if (evalOk)
				{
					if ((bi > 0))
					{
						bOut = stackBool[(bi - 1)];
					}
					if ((ii > 0))
					{
						iOut = stackInt[(ii - 1)];
					}
					if ((ri > 0))
					{
						rOut = stackReal[(ri - 1)];
					}
					if ((lri > 0))
					{
						lrOut = stackLReal[(lri - 1)];
					}
				}
				return evalOk;
			}

			/// <summary>
			/// Runs one rung and returns false only when guard or expression evaluation fails. A
			/// guard that evaluates false skips the rung but still returns true, so it never causes
			/// a math fault.
			/// </summary>
			internal bool execSingleRung(RtCompiledRung r)
			{
				// Starting at 1 means a guard slice that leaves no bool on the stack lets the rung
				// run.
				byte guardOut = 1;
				var gi = 0;
				var gf = 0f;
				var gl = 0.0;
				var guardOk = (r.HasGuard == 0)
					? true
					: this.evalSlice(r.GuardStart, r.GuardLen, ref guardOut, ref gi, ref gf, ref gl);
				if ((guardOk == false))
				{
					return false;
				}
				else if ((guardOut != 0))
				{
					// Outputs start at zero. Example: an int-target rung whose expression leaves
					// only a bool stores 0 into the target slot.
					byte exprOut = 0;
					var exprInt = 0;
					var exprReal = 0f;
					var exprL = 0.0;
					if ((this.evalSlice(r.ExprStart, r.ExprLen, ref exprOut, ref exprInt, ref exprReal, ref exprL)))
					{
						// A TargetKind other than these four writes nothing and still counts as
						// success.
						switch (r.TargetKind)
						{
							case RtSlotKind.RtBoolSlot:
								boolSlots[r.TargetSlot] = exprOut;
								break;
							case RtSlotKind.RtIntSlot:
								intSlots[r.TargetSlot] = exprInt;
								break;
							case RtSlotKind.RtRealSlot:
								realSlots[r.TargetSlot] = exprReal;
								break;
							case RtSlotKind.RtLRealSlot:
								lrealSlots[r.TargetSlot] = exprL;
								break;
						}
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return true;
				}
			}

		}

		#endregion
		#region Engine enums
		// -------------------------------------------------------------------------
		[Serializable]
		public enum RtOpCode : byte
		{
			PushBoolVar = 1,
			PushIntVar = 2,
			PushRealVar = 3,
			PushBoolLit = 4,
			PushIntLit = 5,
			PushRealLit = 6,
			BoolNot = 10,
			BoolAnd = 11,
			BoolOr = 12,
			BoolXor = 13,
			BoolEq = 14,
			BoolNe = 15,
			IntNeg = 20,
			IntAdd = 21,
			IntSub = 22,
			IntMul = 23,
			IntDiv = 24,
			IntMod = 25,
			IntEq = 26,
			IntNe = 27,
			IntLt = 28,
			IntLe = 29,
			IntGt = 30,
			IntGe = 31,
			RealNeg = 40,
			RealAdd = 41,
			RealSub = 42,
			RealMul = 43,
			RealDiv = 44,
			RealEq = 45,
			RealNe = 46,
			RealLt = 47,
			RealLe = 48,
			RealGt = 49,
			RealGe = 50,
			RealAbs = 51,
			PushLRealLit = 60,
			RealToLReal = 61,
			LRealNeg = 62,
			LRealAbs = 63,
			LRealAdd = 64,
			LRealSub = 65,
			LRealMul = 66,
			LRealDiv = 67,
			LRealEq = 68,
			LRealNe = 69,
			LRealLt = 70,
			LRealLe = 71,
			LRealGt = 72,
			LRealGe = 73,
			PushLRealVar = 74,
			PushScanDtMs = 75,
		}

		/// <summary>
		/// Slot kind byte stored in wire maps and rungs. Rungs can target all four kinds, but the
		/// wire map switches handle only bool, int and real.
		/// </summary>
		[Serializable]
		public enum RtSlotKind : byte
		{
			RtBoolSlot = 0,
			RtIntSlot = 1,
			RtRealSlot = 2,
			RtLRealSlot = 3,
		}
		#endregion
	}
}
