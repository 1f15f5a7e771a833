/*
 * Maps a Fuji PLC bit name to a BitKind with a device name and a confidence, using regexes
 * supplied by FujiPatterns2 plus an optional internal-memory prefix carried in Options.
 * classifyBit runs its tests in a fixed order and the first match wins, so a name that fits both
 * an output and a memory pattern is reported as a Command. Only output and input matches carry a
 * device, which is the bit name itself, and the third tuple element is always None.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Classifier;

/// Fuji: IEC direct addresses + internal memory areas.
public static partial class FujiClassifier
{
    /// <summary>
    /// Value-type settings ordered ordinally by series and then prefix, with case-sensitive
    /// equality; a null field sorts before any string and hashes as zero.
    /// </summary>
    public struct Options : IEquatable<Options>, IComparable<Options>, IComparable
    {
        internal string series;
        internal string internalPrefix;

        public Options(string series, string internalPrefix)
        {
            this.series = series;
            this.internalPrefix = internalPrefix;
        }

        public readonly string Series => series;
        public readonly string InternalPrefix => internalPrefix;

        public int CompareTo(Options obj)
        {
            int c = string.CompareOrdinal(series, obj.series);
            if (c != 0) return c;
            return string.CompareOrdinal(internalPrefix, obj.internalPrefix);
        }

        /// <summary>
        /// Unboxes directly, so passing anything other than a boxed Options throws.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((Options)obj);

        public bool Equals(Options obj) =>
            string.Equals(series, obj.series) && string.Equals(internalPrefix, obj.internalPrefix);

        public override bool Equals(object obj) => obj is Options other && Equals(other);

        public override int GetHashCode()
        {
            int hash = 0;
            hash = Mix(hash, internalPrefix == null ? 0 : internalPrefix.GetHashCode());
            hash = Mix(hash, series == null ? 0 : series.GetHashCode());
            return hash;
        }

        private static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }

    internal static Regex iecOutRx => FujiPatterns2.OutputRelayRx;
    internal static Regex iecInRx => FujiPatterns2.InputRelayRx;
    internal static Regex fujiInternalRx => FujiPatterns2.InternalRelayRx;
    internal static Regex iecMemRx => FujiPatterns2.MemoryRx;

    internal static bool isIecOutput(string bit) => iecOutRx.IsMatch(bit);
    internal static bool isIecInput(string bit) => iecInRx.IsMatch(bit);
    internal static bool isIecMemory(string bit) => iecMemRx.IsMatch(bit);

    public static Options defaultOptions => FujiPatterns2.FujiOptions;

    /// <summary>
    /// The built-in pattern is tried first, and the prefix test ignores case, so with prefix "M"
    /// both "M100" and "m100" count. A null or empty prefix turns the prefix test off rather than
    /// matching everything. bit must not be null here, because IsMatch throws on null.
    /// </summary>
    public static bool isInternalMemory(Options opts, string bit)
    {
        if (fujiInternalRx.IsMatch(bit)) return true;
        if (string.IsNullOrEmpty(opts.internalPrefix)) return false;
        return bit.StartsWith(opts.internalPrefix, StringComparison.OrdinalIgnoreCase);
    }

    public static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> classifyBit(Options opts, string bit)
    {
        // Null and empty names return Unknown with zero confidence before any regex runs.
        if (string.IsNullOrEmpty(bit)) return MakeResult(BitKind.Unknown, FSharpOption<string>.None, 0.0);
        if (isIecOutput(bit)) return MakeResult(BitKind.Command, FSharpOption<string>.Some(bit), 1.0);
        if (isIecInput(bit)) return MakeResult(BitKind.Observe, FSharpOption<string>.Some(bit), 1.0);
        if (isInternalMemory(opts, bit)) return MakeResult(BitKind.Memory, FSharpOption<string>.None, 1.0);
        if (isIecMemory(bit)) return MakeResult(BitKind.Memory, FSharpOption<string>.None, 1.0);
        return MakeResult(BitKind.Unknown, FSharpOption<string>.None, 0.0);
    }

    private static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> MakeResult(
        BitKind kind, FSharpOption<string> device, double confidence) =>
        Tuple.Create(kind, device, FSharpOption<string>.None, confidence);
}
