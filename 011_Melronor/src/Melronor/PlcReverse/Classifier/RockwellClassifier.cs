/*
 * Classifies Logix tag names and Studio 5000 addresses into a BitKind with a device part, an API
 * part and a confidence. classifyBit rejects empty names and checks the dot-member command
 * pattern, then hands off to ClassifyBitWithConfidence. That method tries dot-member feedback,
 * then IEC and Local output and input addresses, and last the configured name prefixes. The
 * confidence shows which rule fired: 1.0 for addresses, 0.95 for dot-member patterns, 0.85 for a
 * prefix match and 0 for Unknown. Tag results take their two parts from splitDeviceApi, while
 * address results keep the whole name as the device.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Patterns;
using static Melronor.PlcReverse.Classifier.SymbolNormalizer;

namespace Melronor.PlcReverse.Classifier;

/// Rockwell (Logix): dot-member tags + Studio 5000 address I/O.
public static partial class RockwellClassifier
{
    /// <summary>
    /// Equality and hashing compare the prefix arrays by content, so two separately built arrays
    /// holding the same strings give equal options.
    /// </summary>
    public struct Options : IEquatable<Options>, IComparable<Options>, IComparable
    {
        internal string[] commandPrefixes;
        internal string[] feedbackPrefixes;
        internal string addressMode;

        public Options(string[] commandPrefixes, string[] feedbackPrefixes, string addressMode)
        {
            this.commandPrefixes = commandPrefixes;
            this.feedbackPrefixes = feedbackPrefixes;
            this.addressMode = addressMode;
        }

        public readonly string[] CommandPrefixes => commandPrefixes;
        public readonly string[] FeedbackPrefixes => feedbackPrefixes;
        public readonly string AddressMode => addressMode;

        public int CompareTo(Options obj)
        {
            int c = CompareArrays(commandPrefixes, obj.commandPrefixes);
            if (c != 0) return c;
            c = CompareArrays(feedbackPrefixes, obj.feedbackPrefixes);
            if (c != 0) return c;
            return string.CompareOrdinal(addressMode, obj.addressMode);
        }

        public int CompareTo(object obj) => CompareTo((Options)obj);

        public bool Equals(Options obj) =>
            StructuralComparisons.StructuralEqualityComparer.Equals(commandPrefixes, obj.commandPrefixes)
            && StructuralComparisons.StructuralEqualityComparer.Equals(feedbackPrefixes, obj.feedbackPrefixes)
            && string.Equals(addressMode, obj.addressMode);

        public override bool Equals(object obj) => obj is Options other && Equals(other);

        public override int GetHashCode()
        {
            int hash = 0;
            hash = Mix(hash, addressMode == null ? 0 : addressMode.GetHashCode());
            hash = Mix(hash, StructuralComparisons.StructuralEqualityComparer.GetHashCode(feedbackPrefixes));
            hash = Mix(hash, StructuralComparisons.StructuralEqualityComparer.GetHashCode(commandPrefixes));
            return hash;
        }

        private static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        /// <summary>
        /// Puts null before any array and a shorter array before a longer one; otherwise it orders
        /// by the first ordinally different element. For example, ["B_"] sorts before ["B_","C_"]
        /// on length alone.
        /// </summary>
        private static int CompareArrays(string[] x, string[] y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            if (x.Length != y.Length) return x.Length < y.Length ? -1 : 1;
            for (int i = 0; i < x.Length; i++)
            {
                int c = string.CompareOrdinal(x[i], y[i]);
                if (c != 0) return c;
            }
            return 0;
        }
    }

    internal static Regex abDotOutRx => ClassifierPatterns.AbDotOutPattern;
    internal static Regex abDotInRx => ClassifierPatterns.AbDotInPattern;
    internal static Regex iecOutRx => ClassifierPatterns.IecOutPattern;
    internal static Regex iecInRx => ClassifierPatterns.IecInPattern;
    internal static Regex localIoOutRx => ClassifierPatterns.LocalIoOutPattern;
    internal static Regex localIoInRx => ClassifierPatterns.LocalIoInPattern;

    public static Options defaultOptions => ClassifierPatterns.DefaultOptions;

    internal static bool isDotCommand(string bit) => abDotOutRx.IsMatch(bit);
    internal static bool isDotFeedback(string bit) => abDotInRx.IsMatch(bit);
    internal static bool isIecOutput(string bit) => iecOutRx.IsMatch(bit);
    internal static bool isIecInput(string bit) => iecInRx.IsMatch(bit);
    internal static bool isLocalOutput(string bit) => localIoOutRx.IsMatch(bit);
    internal static bool isLocalInput(string bit) => localIoInRx.IsMatch(bit);

    /// <summary>Configured prefixes are tested on the last member of a dotted tag (the whole tag when it has no dot).</summary>
    internal static FSharpOption<BitKind> matchCustomPrefixes(Options opts, string bit) => MatchPrefixAt(opts, bit, bit.LastIndexOf('.'));

    /// <summary>
    /// Takes the text after idx, so idx -1 (no dot) tests the whole name. For "Conv1.B_Start", idx
    /// is 5 and "B_Start" matches the default "B_" prefix. Command prefixes are tried before
    /// feedback ones and the first hit is kept, so a name matching both is a Command. Returns null,
    /// which is F#'s None, when nothing matches; an empty prefix matches every name.
    /// </summary>
    internal static FSharpOption<BitKind> MatchPrefixAt(Options opts, string bit, int idx)
    {
        int start = Math.Max(idx + 1, 0);
        int count = bit.Length - start;
        string after = count > 0 ? bit.Substring(start, count) : string.Empty;
        FSharpOption<BitKind> res = null;
        foreach (string p in opts.commandPrefixes)
        {
            if (res is null && after.StartsWith(p, StringComparison.OrdinalIgnoreCase)) res = FSharpOption<BitKind>.Some(BitKind.Command);
        }
        foreach (string p in opts.feedbackPrefixes)
        {
            if (res is null && after.StartsWith(p, StringComparison.OrdinalIgnoreCase)) res = FSharpOption<BitKind>.Some(BitKind.Observe);
        }
        return res;
    }

    /// <summary>
    /// Drops the character at idx, because headCount works out to min(idx, length). For "Motor.Run"
    /// with idx 5 the head is "Motor" and the tail "Run"; with idx -1 the head is empty and the
    /// tail is the whole name. Both parts are Some even when empty.
    /// </summary>
    internal static Tuple<FSharpOption<string>, FSharpOption<string>> SplitAroundIndex(string bit, int idx)
    {
        int headCount = Math.Min(idx - 1, bit.Length - 1) + 1;
        string head = headCount > 0 ? bit.Substring(0, headCount) : string.Empty;
        int start = Math.Max(idx + 1, 0);
        int tailCount = bit.Length - start;
        string tail = tailCount > 0 ? bit.Substring(start, tailCount) : string.Empty;
        return Tuple.Create(FSharpOption<string>.Some(head), FSharpOption<string>.Some(tail));
    }

    internal static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> ClassifyBitWithConfidence(Options opts, string bit)
    {
        if (isDotFeedback(bit))
        {
            var parts = splitDeviceApi(bit);
            return MakeResult(BitKind.Observe, parts.Item1, parts.Item2, 0.95);
        }
        // Address forms keep the full name as the device and report no API part, at full
        // confidence.
        if (isIecOutput(bit) || isLocalOutput(bit))
            return MakeResult(BitKind.Command, FSharpOption<string>.Some(bit), FSharpOption<string>.None, 1.0);
        if (isIecInput(bit) || isLocalInput(bit))
            return MakeResult(BitKind.Observe, FSharpOption<string>.Some(bit), FSharpOption<string>.None, 1.0);

        // Only names that match no pattern reach the prefix check. A tag like "B_Start" has no
        // dot, so the dot-member pattern rejects it, and it becomes a Command here at the lower
        // 0.85 confidence.
        FSharpOption<BitKind> custom = matchCustomPrefixes(opts, bit);
        if (custom is null)
            return MakeResult(BitKind.Unknown, FSharpOption<string>.None, FSharpOption<string>.None, 0.0);

        BitKind kind = custom.Value;
        if (kind.Equals(BitKind.Command))
        {
            var parts = splitDeviceApi(bit);
            return MakeResult(BitKind.Command, parts.Item1, parts.Item2, 0.85);
        }
        if (kind.Equals(BitKind.Observe))
        {
            var parts = splitDeviceApi(bit);
            return MakeResult(BitKind.Observe, parts.Item1, parts.Item2, 0.85);
        }
        return MakeResult(kind, FSharpOption<string>.None, FSharpOption<string>.None, 0.8);
    }

    public static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> classifyBit(Options opts, string bit)
    {
        if (string.IsNullOrEmpty(bit))
            return MakeResult(BitKind.Unknown, FSharpOption<string>.None, FSharpOption<string>.None, 0.0);
        // This is checked ahead of everything else, so "Conv1.B_Start" gets 0.95 from the pattern
        // instead of 0.85 from the default B_ prefix.
        if (isDotCommand(bit))
        {
            var parts = splitDeviceApi(bit);
            return MakeResult(BitKind.Command, parts.Item1, parts.Item2, 0.95);
        }
        return ClassifyBitWithConfidence(opts, bit);
    }

    private static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> MakeResult(
        BitKind kind, FSharpOption<string> device, FSharpOption<string> api, double confidence) =>
        Tuple.Create(kind, device, api, confidence);
}
