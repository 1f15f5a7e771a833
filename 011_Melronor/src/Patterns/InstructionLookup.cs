/*
 * Builds the byte-code-to-name lookups for device kinds and instruction mnemonics, once, when the
 * class is first touched. The static constructor fills GxwParser's dictionaries from GxwParser's
 * tuple tables. It then publishes those same dictionaries as DeviceNamesByCode and
 * InstructionNamesByCode, so code here and in GxwParser shares one instance of each. Two sets
 * complete the lookups: HexAddressedDevices holds device names and NoOperandCodes holds opcodes.
 * The table fields are readonly references, but the dictionaries and sets they point to stay
 * mutable.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;

namespace Patterns
{
    static class InstructionLookup
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Dictionary<byte,string> DeviceNamesByCode;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Dictionary<byte,string> DeviceNames;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Tuple<byte,string>[] DeviceCodeTable;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly HashSet<string> HexAddressedDevices;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Dictionary<byte,string> InstructionNamesByCode;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Dictionary<byte,string> InstructionNames;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Tuple<byte,string>[] InstructionCodeTable;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly HashSet<byte> NoOperandCodes;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Cursor;
        /// <summary>
        /// The runtime runs this before the first access to any static member. If it throws, every
        /// later access to the class throws TypeInitializationException.
        /// </summary>
        static InstructionLookup()
        {
            DeviceNames = new Dictionary<byte, string>(32);
            // Holds 24 pairs with codes rising from 144 to 202 with gaps; for example, 156 pairs
            // with X and 157 with Y.
            DeviceCodeTable = new Tuple<byte, string>[] { new Tuple<byte, string>((byte)144, "M"), new Tuple<byte, string>((byte)145, "SM"), new Tuple<byte, string>((byte)146, "L"), new Tuple<byte, string>((byte)147, "F"), new Tuple<byte, string>((byte)148, "V"), new Tuple<byte, string>((byte)156, "X"), new Tuple<byte, string>((byte)157, "Y"), new Tuple<byte, string>((byte)160, "B"), new Tuple<byte, string>((byte)161, "SB"), new Tuple<byte, string>((byte)168, "D"), new Tuple<byte, string>((byte)169, "SD"), new Tuple<byte, string>((byte)175, "R"), new Tuple<byte, string>((byte)176, "ZR"), new Tuple<byte, string>((byte)180, "W"), new Tuple<byte, string>((byte)181, "SW"), new Tuple<byte, string>((byte)192, "TC"), new Tuple<byte, string>((byte)193, "TS"), new Tuple<byte, string>((byte)194, "TN"), new Tuple<byte, string>((byte)196, "STC"), new Tuple<byte, string>((byte)197, "STS"), new Tuple<byte, string>((byte)198, "STN"), new Tuple<byte, string>((byte)200, "CC"), new Tuple<byte, string>((byte)201, "CS"), new Tuple<byte, string>((byte)202, "CN") };
            int index = 0;
            int length = Melronor.PlcReverse.Ingestion.GxwParser.deviceTupleTable.Length;
            while (index < length)
            {
                Tuple<byte, string> tuple = Melronor.PlcReverse.Ingestion.GxwParser.deviceTupleTable[index];
                // This uses indexer assignment, not Add. A code listed twice keeps its last name
                // instead of throwing, and any entry already in the dictionary for that code is
                // replaced.
                Melronor.PlcReverse.Ingestion.GxwParser.deviceDescriptionTable[tuple.Item1] = tuple.Item2;
                index++;
            }
            // This assignment keeps a reference to GxwParser's dictionary, so entries added there
            // later also appear here.
            DeviceNamesByCode = Melronor.PlcReverse.Ingestion.GxwParser.deviceDescriptionTable;
            // The Cons chain builds the F# list X, Y, B, W, SB, SW in that order. The HashSet
            // constructor only enumerates it, so six names end up in the set.
            HexAddressedDevices = new HashSet<string>(FSharpList<string>.Cons("X", FSharpList<string>.Cons("Y", FSharpList<string>.Cons("B", FSharpList<string>.Cons("W", FSharpList<string>.Cons("SB", FSharpList<string>.Cons("SW", FSharpList<string>.Empty)))))));
            InstructionNames = new Dictionary<byte, string>(24);
            InstructionCodeTable = new Tuple<byte, string>[] { new Tuple<byte, string>((byte)0, "LD"), new Tuple<byte, string>((byte)1, "LDI"), new Tuple<byte, string>((byte)6, "OR"), new Tuple<byte, string>((byte)7, "ORI"), new Tuple<byte, string>((byte)12, "AND"), new Tuple<byte, string>((byte)13, "ANI"), new Tuple<byte, string>((byte)24, "ANB"), new Tuple<byte, string>((byte)25, "ORB"), new Tuple<byte, string>((byte)26, "MPS"), new Tuple<byte, string>((byte)27, "MRD"), new Tuple<byte, string>((byte)28, "MPP"), new Tuple<byte, string>((byte)32, "OUT"), new Tuple<byte, string>((byte)34, "PLS"), new Tuple<byte, string>((byte)35, "PLF"), new Tuple<byte, string>((byte)36, "SET"), new Tuple<byte, string>((byte)37, "RST"), new Tuple<byte, string>((byte)38, "NOP"), new Tuple<byte, string>((byte)48, "FEND"), new Tuple<byte, string>((byte)52, "END") };
            index = 0;
            length = Melronor.PlcReverse.Ingestion.GxwParser.opcodeTupleTable.Length;
            while (index < length)
            {
                Tuple<byte, string> tuple = Melronor.PlcReverse.Ingestion.GxwParser.opcodeTupleTable[index];
                // The same overwrite-on-duplicate rule as the device loop applies here, keyed by
                // opcode byte.
                Melronor.PlcReverse.Ingestion.GxwParser.opcodeMnemonicTable[tuple.Item1] = tuple.Item2;
                index++;
            }
            // This shares the instance with GxwParser.opcodeMnemonicTable the same way
            // DeviceNamesByCode shares the device dictionary.
            InstructionNamesByCode = Melronor.PlcReverse.Ingestion.GxwParser.opcodeMnemonicTable;
            // Lookups must use the raw opcode byte, for example 52 for END or 24 for ANB, not the
            // mnemonic string.
            NoOperandCodes = new HashSet<byte>(new byte[] { 24, 25, 26, 27, 28, 38, 48, 52 });
        }
    }
}
