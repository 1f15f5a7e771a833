using System;
using System.Collections.Generic;
using System.Linq;

namespace Melronor.PlcReverse.Ingestion;

internal static partial class GxwParser
{
    internal static Microsoft.FSharp.Core.FSharpOption<ProgramUnitDef> ParsePouBody(byte[] data, string pouName, List<string> warnings, int headerEnd)
    {
        var instructions = new List<IlInstruction>(64);
        var addr = headerEnd;
        var index = 0;
        var running = true;
        var exitSeen = false;
        // 진단 카운터
        var unexpectedSkipCount = 0;
        var unexpectedSkipFirstOffset = -1;
        var resyncCount = 0;
        var resyncDroppedBytes = 0;
        var unknownOps = new HashSet<byte>();


        while (running && addr < data.Length)
        {
            // Skip 0x05 delimiters
            while (addr < data.Length && data[addr] == 0x05) addr++;
            if (addr >= data.Length)
            {
                running = false;
                continue;
            }

            var firstByte = data[addr];

            // 0x00 → 명령 영역 종료
            if (firstByte == 0x00)
            {
                running = false;
                continue;
            }

            // 예상되는 opcode 스타트(0x03) 이외의 바이트는 스킵.
            if (firstByte != 0x03)
            {
                if (unexpectedSkipFirstOffset < 0)
                    unexpectedSkipFirstOffset = addr;
                unexpectedSkipCount++;
                addr++;
                continue;
            }

            addr++;  // 0x03 소비
            if (addr >= data.Length)
            {
                running = false;
                continue;
            }

            byte opcode = data[addr];
            addr++;

            // Opcode 0x34 is END. It does not advance the index, and it stops parsing even if more
            // bytes follow.
            if (opcode == 0x34)  // END
            {
                instructions.Add(new IlInstruction(index, "END", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
                exitSeen = true;
                running = false;
                continue;
            }

            var mnemonic = opcodeTable.TryGetValue(opcode, out var tableName) ? tableName : $"OP{opcode:X2}";

            // Check if this opcode has no operands (lookup table)
            bool noOperands = noOperandOpcodes.Contains(opcode);
            if (noOperands)
            {
                instructions.Add(new IlInstruction(index, mnemonic,
                    Microsoft.FSharp.Collections.FSharpList<string>.Empty));
                index++;
                continue;
            }

            // Unknown opcode: emit as-is and skip to next marker within this POU
            if (!opcodeTable.ContainsKey(opcode))
            {
                unknownOps.Add(opcode);
                instructions.Add(new IlInstruction(index, mnemonic,
                    Microsoft.FSharp.Collections.FSharpList<string>.Empty));
                index++;
                // Skip to next potential opcode marker within this POU only (do NOT break POU entirely)
                int unknownScanStart = addr;
                bool unknownFoundNextMarker = false;
                while (!unknownFoundNextMarker && addr < data.Length)
                {
                    if (data[addr] == 0x05)
                        unknownFoundNextMarker = true;
                    else if (data[addr] == 0x03 && addr + 1 < data.Length && opcodeTable.ContainsKey(data[addr + 1]))
                        unknownFoundNextMarker = true;
                    else
                        addr++;
                }
                resyncCount++;
                resyncDroppedBytes += addr - unknownScanStart;
                continue;
            }

            // Operand: 0x03 marker + 1 byte + device (u8 dev + u16 addr LE)
            if (addr + 4 >= data.Length)
            {
                running = false;
                continue;
            }

            // Check for 0x03 operand marker directly
            if (data[addr] != 0x03)
            {
                // Not a valid operand format — skip to next marker within POU
                int scanStart = addr;
                bool foundNextMarker = false;
                while (!foundNextMarker && addr < data.Length)
                {
                    if (data[addr] == 0x05)
                        foundNextMarker = true;
                    else if (data[addr] == 0x03 && addr + 1 < data.Length && opcodeTable.ContainsKey(data[addr + 1]))
                        foundNextMarker = true;
                    else
                        addr++;
                }
                resyncCount++;
                resyncDroppedBytes += addr - scanStart;
                continue;
            }

            addr++;  // skip 0x03 directly

            // Operand: device addr (1 byte skipped, then u8 dev + u16 addr LE)
            if (addr + 3 >= data.Length)
                continue;
            addr++;
            byte dev1 = data[addr]; addr++;
            // The device address is a 16-bit little-endian value, so operands here never exceed
            // 0xFFFF.
            uint addr1U32 = (uint)(data[addr] | (data[addr + 1] << 8)); addr += 2;
            string addr1 = formatAddress(dev1, addr1U32);

            instructions.Add(new IlInstruction(index, mnemonic,
                Microsoft.FSharp.Collections.FSharpList<string>.Cons(addr1, Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
            index++;

            // Check for 0x04 constant marker after device address (for timer/counter set values)
            if (addr + 2 < data.Length && data[addr] == 0x04)
            {
                addr++;  // skip 0x04
                byte clo = data[addr]; addr++;
                byte chi = data[addr]; addr++;
                int kv = clo | (chi << 8);
                // Append K constant to the last instruction operands
                var lastInst = instructions[instructions.Count - 1];
                instructions[instructions.Count - 1] = new IlInstruction(lastInst.rung, lastInst.op,
                    Microsoft.FSharp.Core.Operators.op_Append(lastInst.operands, Microsoft.FSharp.Collections.FSharpList<string>.Cons($"K{kv}", Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
            }
        }


        // 끝 진단 — 부분 파싱된 POU 식별용
        if (unexpectedSkipCount > 0)
            warnings.Add($"[GxwParser] {pouName}: unexpected-byte skip {unexpectedSkipCount}B (첫 offset 0x{unexpectedSkipFirstOffset:X})");
        if (resyncCount > 0)
            warnings.Add($"[GxwParser] {pouName}: resync {resyncCount}회, drop ~{resyncDroppedBytes}B");
        if (unknownOps.Count > 0)
        {
            var unknownList = String.Join("/", unknownOps.OrderBy(b => b).Select(b => $"OP{b:X2}"));
            warnings.Add($"[GxwParser] {pouName}: 미지 opcode {unknownList}");
        }

        // 조기 종료 진단 — END 없이 멈췄고 잔여 바이트가 0이 아니면 명령 수+offset을 기록.
        if (!exitSeen && addr < data.Length)
        {
            int leftoverLen = data.Length - addr;
            var leftover = data.Skip(addr).ToArray();
            bool trailingZero = leftover.All(b => b == 0x00);
            if (!trailingZero)
            {
                warnings.Add($"[GxwParser] {pouName}: 0x{addr:X} 조기 종료 (0x{data[addr]:X2}) — 잔여 {leftoverLen}B 미파싱, 명령 {instructions.Count}개만 추출");
            }
        }

        // A POU that yields no instructions is dropped, and the result is null, not an empty unit.
        if (instructions.Count == 0)
        {
            warnings.Add($"[GxwParser] {pouName}: headerEnd 0x{headerEnd:X} 이후 명령 0건 — POU 폐기");
            return null;
        }

        return Microsoft.FSharp.Core.FSharpOption<ProgramUnitDef>.Some(new ProgramUnitDef(pouName, Microsoft.FSharp.Collections.SeqModule.ToList(instructions)));

    }
}
