using Microsoft.FSharp.Core;
using System;
using System.Buffers.Binary;
using System.Numerics;

namespace Melronor.Rt
{
	// Wire frame codec, CRC and the core-plan / wire-map readers used by the plan decoders and the
	// HILS engine above.
	//
	// PDO frame: the HeaderBytes header (magic u32, version u16, message kind, flags, io hash prefix
	// u64, frame sequence u64, sender time i64, payload length u32), then the payload (one valid bit
	// per channel, the reals and ints as 4-byte little-endian values, the bools packed eight to a
	// byte), then a CRC32C over everything before it.
	public static partial class RtHils
	{
		/// <summary>
		/// CRC-32C (Castagnoli polynomial, reflected), starting from all ones and inverted at the
		/// end.
		/// </summary>
		internal static uint computeCrc32C(ReadOnlySpan<byte> data)
		{
			uint crc = 0xFFFFFFFFU;
			for (var i = 0; i < data.Length; i++)
			{
				crc = BitOperations.Crc32C(crc, data[i]);
			}
			return ~crc;
		}

		/// <summary>
		/// Sizes of a frame that carries the given number of real, int and bool channels.
		/// </summary>
		public static WireChannelLayout createWireLayout(int realCount, int intCount, int boolCount)
		{
			int total = realCount + intCount + boolCount;
			int validMaskBytes = (total + 7) / 8;
			int boolPackBytes = (boolCount + 7) / 8;
			int payload = validMaskBytes + (realCount * 4) + (intCount * 4) + boolPackBytes;
			return new WireChannelLayout(total, realCount, intCount, boolCount, validMaskBytes, boolPackBytes, payload, HeaderBytes + payload + CrcBytes);
		}

		/// <summary>
		/// Writes one frame into dst and returns its length, or 0 when dst is too short. It
		/// allocates nothing, so it can run inside the scan.
		/// </summary>
		internal static int encodePdoFrame(WireChannelLayout layout, byte messageKind, byte flags, ulong ioHashPrefix, ulong frameSeq, long senderMonoNs, ReadOnlySpan<byte> valid, ReadOnlySpan<float> reals, ReadOnlySpan<int> ints, ReadOnlySpan<byte> bools, Span<byte> dst)
		{
			int total = layout.TotalFrameBytes;
			if (dst.Length < total)
			{
				return 0;
			}
			var frame = dst.Slice(0, total);
			frame.Clear();
			BinaryPrimitives.WriteUInt32LittleEndian(frame.Slice(0, 4), WireMagic);
			BinaryPrimitives.WriteUInt16LittleEndian(frame.Slice(4, 2), WireVersion);
			frame[6] = messageKind;
			frame[7] = flags;
			BinaryPrimitives.WriteUInt64LittleEndian(frame.Slice(8, 8), ioHashPrefix);
			BinaryPrimitives.WriteUInt64LittleEndian(frame.Slice(16, 8), frameSeq);
			BinaryPrimitives.WriteInt64LittleEndian(frame.Slice(24, 8), senderMonoNs);
			BinaryPrimitives.WriteUInt32LittleEndian(frame.Slice(32, 4), (uint)layout.PayloadBytes);
			int off = HeaderBytes;
			for (var c = 0; c < layout.TotalChannels; c++)
			{
				if (valid[c] != 0)
				{
					frame[off + (c >> 3)] |= (byte)(1 << (c & 7));
				}
			}
			off = off + layout.ValidMaskBytes;
			for (var i = 0; i < layout.RealCount; i++)
			{
				BinaryPrimitives.WriteSingleLittleEndian(frame.Slice(off, 4), reals[i]);
				off = off + 4;
			}
			for (var i = 0; i < layout.IntCount; i++)
			{
				BinaryPrimitives.WriteInt32LittleEndian(frame.Slice(off, 4), ints[i]);
				off = off + 4;
			}
			for (var i = 0; i < layout.BoolCount; i++)
			{
				if (bools[i] != 0)
				{
					frame[off + (i >> 3)] |= (byte)(1 << (i & 7));
				}
			}
			off = off + layout.BoolPackBytes;
			BinaryPrimitives.WriteUInt32LittleEndian(frame.Slice(off, 4), computeCrc32C(frame.Slice(0, off)));
			return total;
		}

		/// <summary>
		/// Checks one plant frame (length, magic, version, CRC, io hash, kind and payload length,
		/// then a sequence newer than lastRxSeq) and only then unpacks it into the rx buffers and
		/// hdr. A rejected frame leaves the buffers untouched.
		/// </summary>
		internal static WireDecodeStatus decodePdoFrame(WireChannelLayout layout, ulong ioHashPrefix, ulong lastRxSeq, ReadOnlySpan<byte> frame, ref WireHeader hdr, Span<byte> valid, Span<float> reals, Span<int> ints, Span<byte> bools)
		{
			if (frame.Length != layout.TotalFrameBytes)
			{
				return WireDecodeStatus.WireBadLength;
			}
			if (BinaryPrimitives.ReadUInt32LittleEndian(frame.Slice(0, 4)) != WireMagic)
			{
				return WireDecodeStatus.WireBadMagic;
			}
			if (BinaryPrimitives.ReadUInt16LittleEndian(frame.Slice(4, 2)) != WireVersion)
			{
				return WireDecodeStatus.WireBadVersion;
			}
			int crcOff = frame.Length - CrcBytes;
			if (BinaryPrimitives.ReadUInt32LittleEndian(frame.Slice(crcOff, 4)) != computeCrc32C(frame.Slice(0, crcOff)))
			{
				return WireDecodeStatus.WireCrcMismatch;
			}
			var h = new WireHeader(frame[6], frame[7], BinaryPrimitives.ReadUInt64LittleEndian(frame.Slice(8, 8)), BinaryPrimitives.ReadUInt64LittleEndian(frame.Slice(16, 8)), BinaryPrimitives.ReadInt64LittleEndian(frame.Slice(24, 8)), BinaryPrimitives.ReadUInt32LittleEndian(frame.Slice(32, 4)));
			if (h.IoHashPrefix != ioHashPrefix)
			{
				return WireDecodeStatus.WireHashMismatch;
			}
			if (h.MessageKind != MsgPlantToCtrl || h.PayloadBytes != (uint)layout.PayloadBytes)
			{
				return WireDecodeStatus.WireInvalidPayload;
			}
			if (h.FrameSeq <= lastRxSeq)
			{
				return WireDecodeStatus.WireStaleSeq;
			}
			hdr = h;
			int off = HeaderBytes;
			for (var c = 0; c < layout.TotalChannels; c++)
			{
				valid[c] = (byte)((frame[off + (c >> 3)] >> (c & 7)) & 1);
			}
			off = off + layout.ValidMaskBytes;
			for (var i = 0; i < layout.RealCount; i++)
			{
				reals[i] = BinaryPrimitives.ReadSingleLittleEndian(frame.Slice(off, 4));
				off = off + 4;
			}
			for (var i = 0; i < layout.IntCount; i++)
			{
				ints[i] = BinaryPrimitives.ReadInt32LittleEndian(frame.Slice(off, 4));
				off = off + 4;
			}
			for (var i = 0; i < layout.BoolCount; i++)
			{
				bools[i] = (byte)((frame[off + (i >> 3)] >> (i & 7)) & 1);
			}
			return WireDecodeStatus.WireOk;
		}

		/// <summary>
		/// Reads a count of items that are itemBytes long each, and checks that they all fit before
		/// the CRC, so no array is sized from a count the buffer cannot hold.
		/// </summary>
		internal static int readSizedCountSpan(ReadOnlySpan<byte> src, int crcOff, ref int off, ref FSharpOption<string> errOpt, string tag, int itemBytes)
		{
			int cnt = readCountSpan(src, crcOff, ref off, ref errOpt, tag);
			if (errOpt is null && ((long)cnt * itemBytes) > (crcOff - off))
			{
				errOpt = FSharpOption<string>.Some("RT_CORE_PLAN_TRUNCATED_FIELD");
			}
			return (errOpt is null) ? cnt : 0;
		}

		/// <summary>
		/// Decodes a core plan written by encodeCorePlanV2 and checks that every slot, constant and
		/// tape slice it names exists. The tuple holds the gate slot, the HMI slot, the five init
		/// and constant arrays, then the edge-sync rungs, the stability-reset slots, the tape and the
		/// rungs.
		/// </summary>
		internal static FSharpResult<Tuple<int, int, byte[], int[], float[], double[], double[], Tuple<int[], int[], RtRpnInstr[], RtCompiledRung[]>>, string> decodeCorePlanSlice(ReadOnlySpan<byte> src)
		{
			if (src.Length < 20 + 4 + 4 + (9 * 4) + CrcBytes)
			{
				return FSharpResult<Tuple<int, int, byte[], int[], float[], double[], double[], Tuple<int[], int[], RtRpnInstr[], RtCompiledRung[]>>, string>.NewError("RT_CORE_PLAN_TRUNCATED");
			}
			if (src.Slice(0, 20).SequenceEqual((ReadOnlySpan<byte>)corePlanMagicBytes) == false)
			{
				return FSharpResult<Tuple<int, int, byte[], int[], float[], double[], double[], Tuple<int[], int[], RtRpnInstr[], RtCompiledRung[]>>, string>.NewError("RT_CORE_PLAN_BAD_MAGIC");
			}
			int crcOff = src.Length - CrcBytes;
			if (BinaryPrimitives.ReadUInt32LittleEndian(src.Slice(crcOff, 4)) != computeCrc32C(src.Slice(0, crcOff)))
			{
				return FSharpResult<Tuple<int, int, byte[], int[], float[], double[], double[], Tuple<int[], int[], RtRpnInstr[], RtCompiledRung[]>>, string>.NewError("RT_CORE_PLAN_CRC_MISMATCH");
			}
			int off = 20;
			FSharpOption<string> err = null;
			int gate = readI32Span(src, crcOff, ref off, ref err);
			int hmi = readI32Span(src, crcOff, ref off, ref err);
			var boolInit = new byte[readSizedCountSpan(src, crcOff, ref off, ref err, "BOOL_INIT", 1)];
			for (var i = 0; i < boolInit.Length; i++)
			{
				boolInit[i] = src[off];
				off = off + 1;
			}
			var intInit = new int[readSizedCountSpan(src, crcOff, ref off, ref err, "INT_INIT", 4)];
			for (var i = 0; i < intInit.Length; i++)
			{
				intInit[i] = readI32Span(src, crcOff, ref off, ref err);
			}
			var realInit = new float[readSizedCountSpan(src, crcOff, ref off, ref err, "REAL_INIT", 4)];
			for (var i = 0; i < realInit.Length; i++)
			{
				realInit[i] = BinaryPrimitives.ReadSingleLittleEndian(src.Slice(off, 4));
				off = off + 4;
			}
			var lrealInit = new double[readSizedCountSpan(src, crcOff, ref off, ref err, "LREAL_INIT", 8)];
			for (var i = 0; i < lrealInit.Length; i++)
			{
				lrealInit[i] = BinaryPrimitives.ReadDoubleLittleEndian(src.Slice(off, 8));
				off = off + 8;
			}
			var lrealConsts = new double[readSizedCountSpan(src, crcOff, ref off, ref err, "LREAL_CONSTS", 8)];
			for (var i = 0; i < lrealConsts.Length; i++)
			{
				lrealConsts[i] = BinaryPrimitives.ReadDoubleLittleEndian(src.Slice(off, 8));
				off = off + 8;
			}
			var edgeSync = new int[readSizedCountSpan(src, crcOff, ref off, ref err, "EDGE_SYNC_RUNGS", 4)];
			for (var i = 0; i < edgeSync.Length; i++)
			{
				edgeSync[i] = readI32Span(src, crcOff, ref off, ref err);
			}
			var stab = new int[readSizedCountSpan(src, crcOff, ref off, ref err, "STABILITY_RESET_SLOTS", 4)];
			for (var i = 0; i < stab.Length; i++)
			{
				stab[i] = readI32Span(src, crcOff, ref off, ref err);
			}
			var tape = new RtRpnInstr[readSizedCountSpan(src, crcOff, ref off, ref err, "RPN_TAPE", 9)];
			for (var i = 0; i < tape.Length; i++)
			{
				var op = (RtOpCode)src[off];
				off = off + 1;
				int intArg = readI32Span(src, crcOff, ref off, ref err);
				tape[i] = new RtRpnInstr(op, intArg, BinaryPrimitives.ReadSingleLittleEndian(src.Slice(off, 4)));
				off = off + 4;
			}
			var rungs = new RtCompiledRung[readSizedCountSpan(src, crcOff, ref off, ref err, "RUNGS", 1 + 4 + 1 + 4 + 4 + 4 + 4)];
			for (var i = 0; i < rungs.Length; i++)
			{
				var kind = (RtSlotKind)src[off];
				off = off + 1;
				int slot = readI32Span(src, crcOff, ref off, ref err);
				byte hasGuard = src[off];
				off = off + 1;
				int gs = readI32Span(src, crcOff, ref off, ref err);
				int gl = readI32Span(src, crcOff, ref off, ref err);
				int es = readI32Span(src, crcOff, ref off, ref err);
				int el = readI32Span(src, crcOff, ref off, ref err);
				rungs[i] = new RtCompiledRung(kind, slot, hasGuard, gs, gl, es, el);
			}
			if (err is null && off != crcOff)
			{
				err = FSharpOption<string>.Some("RT_CORE_PLAN_TRAILING_BYTES");
			}
			if (err is null && ((gate < -1 || gate >= boolInit.Length) || (hmi < -1 || hmi >= intInit.Length)))
			{
				err = FSharpOption<string>.Some("RT_CORE_PLAN_SLOT_OUT_OF_RANGE");
			}
			for (var i = 0; err is null && i < tape.Length; i++)
			{
				var ins = tape[i];
				int limit = ins.Op switch
				{
					RtOpCode.PushBoolVar => boolInit.Length,
					RtOpCode.PushIntVar => intInit.Length,
					RtOpCode.PushRealVar => realInit.Length,
					RtOpCode.PushLRealVar => lrealInit.Length,
					RtOpCode.PushLRealLit => lrealConsts.Length,
					_ => -1
				};
				if (!isValidOpCode(ins.Op))
				{
					err = FSharpOption<string>.Some("RT_CORE_PLAN_BAD_OPCODE");
				}
				else if (limit >= 0 && (ins.IntArg < 0 || ins.IntArg >= limit))
				{
					err = FSharpOption<string>.Some("RT_CORE_PLAN_SLOT_OUT_OF_RANGE");
				}
			}
			for (var i = 0; err is null && i < rungs.Length; i++)
			{
				var r = rungs[i];
				int limit = r.TargetKind switch
				{
					RtSlotKind.RtBoolSlot => boolInit.Length,
					RtSlotKind.RtIntSlot => intInit.Length,
					RtSlotKind.RtRealSlot => realInit.Length,
					RtSlotKind.RtLRealSlot => lrealInit.Length,
					_ => 0
				};
				bool exprOk = r.ExprStart >= 0 && r.ExprLen >= 0 && (long)r.ExprStart + r.ExprLen <= tape.Length;
				bool guardOk = r.HasGuard == 0 || (r.GuardStart >= 0 && r.GuardLen >= 0 && (long)r.GuardStart + r.GuardLen <= tape.Length);
				if (r.TargetSlot < 0 || r.TargetSlot >= limit)
				{
					err = FSharpOption<string>.Some("RT_CORE_PLAN_RUNG_TARGET_OUT_OF_RANGE");
				}
				else if (!exprOk || !guardOk)
				{
					err = FSharpOption<string>.Some("RT_CORE_PLAN_RUNG_SLICE_OUT_OF_RANGE");
				}
			}
			if (err is not null)
			{
				return FSharpResult<Tuple<int, int, byte[], int[], float[], double[], double[], Tuple<int[], int[], RtRpnInstr[], RtCompiledRung[]>>, string>.NewError(err.Value);
			}
			return FSharpResult<Tuple<int, int, byte[], int[], float[], double[], double[], Tuple<int[], int[], RtRpnInstr[], RtCompiledRung[]>>, string>.NewOk(
				new Tuple<int, int, byte[], int[], float[], double[], double[], Tuple<int[], int[], RtRpnInstr[], RtCompiledRung[]>>(gate, hmi, boolInit, intInit, realInit, lrealInit, lrealConsts, new Tuple<int[], int[], RtRpnInstr[], RtCompiledRung[]>(edgeSync, stab, tape, rungs)));
		}

		/// <summary>
		/// Reads one wire-map table of an exec plan (IN or OUT). Each map must name a bool, int or
		/// real slot that exists; the layout counts the maps of each kind, and every wire index and
		/// valid bit must fall inside it. The first error is kept in errOpt.
		/// </summary>
		internal static Tuple<RtWireSlotMap[], WireChannelLayout> readWireMapsSpan(ReadOnlySpan<byte> src, int crcOff, int boolCount, int intCount, int realCount, ref int off, ref FSharpOption<string> errOpt, string tag)
		{
			var maps = new RtWireSlotMap[readSizedCountSpan(src, crcOff, ref off, ref errOpt, "WIRE_MAPS_" + tag, 1 + 4 + 4 + 4 + 1 + 4 + 4)];
			int nReal = 0, nInt = 0, nBool = 0;
			for (var i = 0; errOpt is null && i < maps.Length; i++)
			{
				var kind = (RtSlotKind)src[off];
				off = off + 1;
				int slot = readI32Span(src, crcOff, ref off, ref errOpt);
				int wire = readI32Span(src, crcOff, ref off, ref errOpt);
				int vbit = readI32Span(src, crcOff, ref off, ref errOpt);
				byte safeBool = src[off];
				off = off + 1;
				int safeInt = readI32Span(src, crcOff, ref off, ref errOpt);
				float safeReal = BinaryPrimitives.ReadSingleLittleEndian(src.Slice(off, 4));
				off = off + 4;
				int slotCount;
				switch (kind)
				{
					case RtSlotKind.RtBoolSlot: slotCount = boolCount; nBool++; break;
					case RtSlotKind.RtIntSlot: slotCount = intCount; nInt++; break;
					case RtSlotKind.RtRealSlot: slotCount = realCount; nReal++; break;
					default: slotCount = 0; break;
				}
				if (slot < 0 || slot >= slotCount)
				{
					errOpt = FSharpOption<string>.Some("RT_EXEC_PLAN_WIRE_MAP_SLOT_OUT_OF_RANGE:" + tag);
				}
				maps[i] = new RtWireSlotMap(kind, slot, wire, vbit, safeBool, safeInt, safeReal);
			}
			var layout = createWireLayout(nReal, nInt, nBool);
			for (var i = 0; errOpt is null && i < maps.Length; i++)
			{
				var m = maps[i];
				int wireCount = m.SlotKind == RtSlotKind.RtBoolSlot ? nBool : (m.SlotKind == RtSlotKind.RtIntSlot ? nInt : nReal);
				if (m.WireTypeIndex < 0 || m.WireTypeIndex >= wireCount || m.ValidBitIndex < 0 || m.ValidBitIndex >= layout.TotalChannels)
				{
					errOpt = FSharpOption<string>.Some("RT_EXEC_PLAN_WIRE_MAP_INDEX_OUT_OF_RANGE:" + tag);
				}
			}
			return new Tuple<RtWireSlotMap[], WireChannelLayout>(maps, layout);
		}

		public partial class RtHilsEngine
		{
			/// <summary>
			/// Sizes every slot, stack and wire buffer from the plan once, so the scan itself
			/// allocates nothing, and starts from the plan's initial values. Each stack can hold the
			/// whole tape, the most one slice can push.
			/// </summary>
			internal RtHilsEngine(RtExecPlanV2 plan)
			{
				this.plan = plan;
				lrealInitArr = plan.LRealInit ?? Array.Empty<double>();
				lrealConstsArr = plan.LRealConsts ?? Array.Empty<double>();
				edgeSyncIndices = plan.EdgeSyncRungIndices ?? Array.Empty<int>();
				stabilityResetSlots = plan.StabilityResetIntSlots ?? Array.Empty<int>();
				boolSlots = new byte[plan.BoolInit.Length];
				intSlots = new int[plan.IntInit.Length];
				realSlots = new float[plan.RealInit.Length];
				lrealSlots = new double[lrealInitArr.Length];
				inValid = new byte[plan.InputWireMaps.Length];
				int depth = Math.Max(1, plan.RpnTape.Length);
				stackBool = new byte[depth];
				stackInt = new int[depth];
				stackReal = new float[depth];
				stackLReal = new double[depth];
				rxValid = new byte[plan.InputWireLayout.TotalChannels];
				rxReals = new float[plan.InputWireLayout.RealCount];
				rxInts = new int[plan.InputWireLayout.IntCount];
				rxBools = new byte[plan.InputWireLayout.BoolCount];
				txValid = new byte[plan.OutputWireLayout.TotalChannels];
				txReals = new float[plan.OutputWireLayout.RealCount];
				txInts = new int[plan.OutputWireLayout.IntCount];
				txBools = new byte[plan.OutputWireLayout.BoolCount];
				this.Reset();
			}
		}
	}
}
