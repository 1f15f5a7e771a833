using System;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Classifier
{
    public static partial class LsClassifier
    {
        /// <summary>
        /// LS addresses after the %Q/%I short-cut of classifyBit: other IEC areas are memory, XGK
        /// raw P/U points go through classifyXgkRawIo (name prefixes, then slots, then the symbol
        /// chain), decimal/hex memory areas are memory, F is a system flag, T/C timers and
        /// counters; anything else (a symbolic variable) goes through the symbol chain.
        /// </summary>
        internal static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> classifyLs(Options opts, string bit)
        {
            if (iecOutRx.IsMatch(bit))
                return Tuple.Create(BitKind.Command, FSharpOption<string>.Some(bit), (FSharpOption<string>)null, 1.0);
            if (iecInRx.IsMatch(bit))
                return Tuple.Create(BitKind.Observe, FSharpOption<string>.Some(bit), (FSharpOption<string>)null, 1.0);
            if (isIecMemory(bit))
                return Tuple.Create(BitKind.Memory, (FSharpOption<string>)null, (FSharpOption<string>)null, 1.0);
            string symbol = getSymbol(opts, bit);
            if (xgkPRx.IsMatch(bit) || xgkURx.IsMatch(bit))
            {
                Tuple<BitKind, bool, double> raw = classifyXgkRawIo(opts, bit, symbol);
                return Tuple.Create(raw.Item1, FSharpOption<string>.Some(bit), (FSharpOption<string>)null, raw.Item3);
            }
            if (xgkMemDecRx.IsMatch(bit) || xgkMemHexRx.IsMatch(bit))
                return Tuple.Create(BitKind.Memory, (FSharpOption<string>)null, (FSharpOption<string>)null, 1.0);
            if (xgkFlagRx.IsMatch(bit))
                return Tuple.Create(BitKind.Internal, (FSharpOption<string>)null, (FSharpOption<string>)null, 1.0);
            if (tcRx.IsMatch(bit))
                return Tuple.Create(BitKind.TimerCounter, (FSharpOption<string>)null, (FSharpOption<string>)null, 1.0);
            Tuple<BitKind, bool, double> bySymbol = ClassifyWithSymbol(opts, bit, string.IsNullOrEmpty(symbol) ? bit : symbol);
            return Tuple.Create(bySymbol.Item1, (FSharpOption<string>)null, (FSharpOption<string>)null, bySymbol.Item3);
        }
    }

    public static partial class MitsuClassifier
    {
        /// <summary>
        /// MELSEC device letters: Y outputs and X inputs (hex numbered) with their address, the
        /// relay, link, latch, system, index and step areas as memory, data registers as data,
        /// timers and counters; anything else is unknown.
        /// </summary>
        internal static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> classifyCore(string bit, Unit unitVar)
        {
            string b = bit.Trim();
            if (mitsuOutRx.IsMatch(b))
                return Tuple.Create(BitKind.Command, FSharpOption<string>.Some(b), (FSharpOption<string>)null, 1.0);
            if (mitsuInRx.IsMatch(b))
                return Tuple.Create(BitKind.Observe, FSharpOption<string>.Some(b), (FSharpOption<string>)null, 1.0);
            if (timerRx.IsMatch(b) || counterRx.IsMatch(b))
                return Tuple.Create(BitKind.TimerCounter, (FSharpOption<string>)null, (FSharpOption<string>)null, 1.0);
            if (memDRBitRx.IsMatch(b) || memWDBitRx.IsMatch(b) || memMRx.IsMatch(b) || memLRx.IsMatch(b) || memFRx.IsMatch(b) || memBRx.IsMatch(b)
                || sysMemRx.IsMatch(b) || memZComplexRx.IsMatch(b) || memZVBroadRx.IsMatch(b) || memZRx.IsMatch(b) || memSARx.IsMatch(b)
                || memVRx.IsMatch(b) || memVComplexRx.IsMatch(b) || memSRx.IsMatch(b) || memGRx.IsMatch(b) || memSWHexRx.IsMatch(b)
                || memLBRx.IsMatch(b) || memLWRx.IsMatch(b) || stepRelayRx.IsMatch(b))
                return Tuple.Create(BitKind.Memory, (FSharpOption<string>)null, (FSharpOption<string>)null, 1.0);
            if (dataRx.IsMatch(b) || memWHexRx.IsMatch(b))
                return Tuple.Create(BitKind.Data, (FSharpOption<string>)null, (FSharpOption<string>)null, 1.0);
            return Tuple.Create(BitKind.Unknown, (FSharpOption<string>)null, (FSharpOption<string>)null, 0.0);
        }
    }
}

namespace Melronor.PlcReverse.Classifier
{
    public static partial class Step7Classifier
    {
        /// <summary>
        /// STEP 7 address and name patterns: Q/%Q outputs and I/%I inputs with the address; data
        /// block members on a DQ/AQ or DI/AI path as command/observation split at their last dot
        /// (device, member); M/L memory; GRAPH steps and transitions internal; else unknown.
        /// </summary>
        internal static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> classifyByPatterns(string bit, Unit unitVar)
        {
            if (step7OutRx.IsMatch(bit) || iecOutRx.IsMatch(bit))
                return Tuple.Create(BitKind.Command, FSharpOption<string>.Some(bit), (FSharpOption<string>)null, 1.0);
            if (step7InRx.IsMatch(bit) || iecInRx.IsMatch(bit))
                return Tuple.Create(BitKind.Observe, FSharpOption<string>.Some(bit), (FSharpOption<string>)null, 1.0);
            if (dbOutRx.IsMatch(bit) || dbInRx.IsMatch(bit))
            {
                Tuple<FSharpOption<string>, FSharpOption<string>> parts = SplitNeighbours(bit, bit.LastIndexOf('.'), null);
                BitKind kind = dbOutRx.IsMatch(bit) ? BitKind.Command : BitKind.Observe;
                return Tuple.Create(kind, parts.Item1, parts.Item2, 0.9);
            }
            if (memRx.IsMatch(bit))
                return Tuple.Create(BitKind.Memory, (FSharpOption<string>)null, (FSharpOption<string>)null, 1.0);
            if (sfcStepRx.IsMatch(bit) || sfcTransRx.IsMatch(bit))
                return Tuple.Create(BitKind.Internal, (FSharpOption<string>)null, (FSharpOption<string>)null, 0.9);
            return Tuple.Create(BitKind.Unknown, (FSharpOption<string>)null, (FSharpOption<string>)null, 0.0);
        }
    }
}
