/*
 * Sorts a PLC bit name into a BitKind (Command, Observe, Memory or Unknown), together with two
 * optional strings and a confidence. classifyBit is the entry point. It tries the PatternTable3
 * regular expressions in a fixed order: DB output and input members first, then direct output and
 * input addresses, then memory. Only when none of these match does it fall back to
 * ClassifyDeviceApi, which scans the suffix lists in the caller's Options. The DB and suffix paths
 * pass the name to splitDeviceApi and use its two parts as the strings, while direct addresses
 * return the whole name as the first string.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using static Melronor.PlcReverse.Classifier.SymbolNormalizer;

namespace Melronor.PlcReverse.Classifier
{
    [RequireQualifiedAccess]
    public static partial class SiemensClassifier
    {
        /// <summary>
        /// Settings value for the suffix fallback: two suffix lists and a flag. It has field-wise
        /// equality, hashing and ordering over all three fields.
        /// </summary>
        [Serializable]
        [Struct]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public struct Options : IEquatable<Options>, IStructuralEquatable, IComparable<Options>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Case-insensitive substrings that mark a name as a command in the fallback pass. Must
            /// be non-null, because ClassifyDeviceApi reads its Length, and default(Options) leaves
            /// it null.
            /// </summary>
            internal string[] dbOutputSuffixes;
            /// <summary>
            /// Checked only after no output suffix matched, so a name that contains suffixes from
            /// both lists is treated as output.
            /// </summary>
            internal string[] dbInputSuffixes;
            internal bool useIecAddressing;

            /// <summary>
            /// Returns the stored array itself, so changes to its elements are seen by every copy
            /// of this struct.
            /// </summary>
            public readonly string[] DbOutputSuffixes
            {
                get { return dbOutputSuffixes; }
            }

            public readonly string[] DbInputSuffixes
            {
                get { return dbInputSuffixes; }
            }

            public readonly bool UseIecAddressing
            {
                get { return useIecAddressing; }
            }

            public Options(string[] dbOutputSuffixes, string[] dbInputSuffixes, bool useIecAddressing)
            {
                this.dbOutputSuffixes = dbOutputSuffixes;
                this.dbInputSuffixes = dbInputSuffixes;
                this.useIecAddressing = useIecAddressing;
            }

            /// <summary>
            /// Formats through F# %+A printing, which shows the record's field names and values.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Options, string>>(
                    new PrintfFormat<FSharpFunc<Options, string>, Unit, string, string, Options>("%+A")).Invoke(this);
            }

            public int CompareTo(Options obj)
            {
                return CompareTo(obj, LanguagePrimitives.GenericComparer);
            }

            /// <summary>
            /// A non-Options argument throws InvalidCastException, and null throws
            /// NullReferenceException when unboxed.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((Options)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((Options)obj, comp);
            }

            /// <summary>
            /// Orders by output suffixes, then input suffixes, each compared element by element
            /// through comp. The flag decides last, with false before true: equal lists with false
            /// against true give 0 - 1 = -1.
            /// </summary>
            private int CompareTo(Options other, IComparer comp)
            {
                int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, dbOutputSuffixes, other.dbOutputSuffixes);
                if (result != 0)
                    return result;

                result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, dbInputSuffixes, other.dbInputSuffixes);
                if (result != 0)
                    return result;

                return (useIecAddressing ? 1 : 0) - (other.useIecAddressing ? 1 : 0);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                // Mixes the fields in reverse order (flag, input, output), folding the shifted
                // running hash into each step. Equal Options hash alike because Equals tests the
                // same three fields.
                hash = -1640531527 + ((useIecAddressing ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, dbInputSuffixes) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, dbOutputSuffixes) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Arrays are compared element by element through comp, so two distinct arrays holding
            /// the same strings count as equal.
            /// </summary>
            public bool Equals(Options obj, IEqualityComparer comp)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, dbOutputSuffixes, obj.dbOutputSuffixes)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, dbInputSuffixes, obj.dbInputSuffixes)
                    && useIecAddressing == obj.useIecAddressing;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is Options other && Equals(other, comp);
            }

            /// <summary>
            /// Same field-wise test using F# ER equality. Both the IEquatable path and
            /// Equals(object) go through here.
            /// </summary>
            public bool Equals(Options obj)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dbOutputSuffixes, obj.dbOutputSuffixes)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dbInputSuffixes, obj.dbInputSuffixes)
                    && useIecAddressing == obj.useIecAddressing;
            }

            public override bool Equals(object obj)
            {
                return obj is Options other && Equals(other);
            }
        }

        /// <summary>
        /// Shared compiled instances from PatternTable3; the is* helpers further down read the same
        /// objects directly.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex siemensOutRx
        {
            get { return global::Patterns.PatternTable3.SiemensOutRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex siemensInRx
        {
            get { return global::Patterns.PatternTable3.SiemensInRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex iecOutRx
        {
            get { return global::Patterns.PatternTable3.IecOutRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex iecInRx
        {
            get { return global::Patterns.PatternTable3.IecInRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex dbOutRx
        {
            get { return global::Patterns.PatternTable3.DbOutRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex dbInRx
        {
            get { return global::Patterns.PatternTable3.DbInRegex; }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex memRx
        {
            get { return global::Patterns.PatternTable3.MemoryRegex; }
        }

        /// <summary>
        /// Empty suffix lists, so with these options the fallback never matches and names no regex
        /// accepts come back Unknown.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static Options defaultOptions
        {
            get { return global::Patterns.PatternTable3.DefaultOptions; }
        }

        /// <summary>
        /// Splits bit around the character at idx, returning the text before it and the text after
        /// it. For "AB.CD" with idx 2, leftEnd is 1, giving "AB", and rightStart is 3, giving "CD".
        /// </summary>
        internal static Tuple<FSharpOption<string>, FSharpOption<string>> SplitNeighbours(string bit, int idx, Unit unitVar)
        {
            // Clamps so that an idx past the end yields the whole string on the left. An idx of 0
            // or less gives a length of 0 or less and so an empty left part.
            int leftEnd = idx - 1 < bit.Length ? idx - 1 : bit.Length - 1;
            int leftLength = leftEnd + 1;
            string left = leftLength <= 0 ? string.Empty : bit.Substring(0, leftLength);

            // A negative idx starts the right part at 0 (the whole string). An idx at or past the
            // end gives a length of 0 or less and so an empty right part.
            int rightStart = idx + 1 >= 0 ? idx + 1 : 0;
            int rightLength = bit.Length - rightStart;
            string right = rightLength <= 0 ? string.Empty : bit.Substring(rightStart, rightLength);

            // Both parts are always Some, possibly holding an empty string, never None.
            return new Tuple<FSharpOption<string>, FSharpOption<string>>(FSharpOption<string>.Some(left), FSharpOption<string>.Some(right));
        }

        /// <summary>
        /// Fallback used by classifyBit when no regex matched. The first output suffix found in bit
        /// gives Command; otherwise the first input suffix gives Observe. Either way the confidence
        /// is 0.85, below the 0.95 of the regex DB path.
        /// </summary>
        internal static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> ClassifyDeviceApi(Options opts, string bit, Unit unitVar)
        {
            bool matched = false;
            Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> res = new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Unknown, null, null, 0d);

            string[] outputSuffixes = opts.dbOutputSuffixes;
            for (int i = 0; i < outputSuffixes.Length; i++)
            {
                string sfx = outputSuffixes[i];
                // matched keeps the first hit; later suffixes are still looped over but skipped.
                // An empty suffix matches every name, because Contains returns true for an empty
                // string.
                if (!matched && bit.Contains(sfx, StringComparison.OrdinalIgnoreCase))
                {
                    var tupledArg = splitDeviceApi(bit);
                    res = new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Command, tupledArg.Item1, tupledArg.Item2, 0.85);
                    matched = true;
                }
            }

            // After an output hit, matched is already true, so no input suffix can replace that
            // result.
            string[] inputSuffixes = opts.dbInputSuffixes;
            for (int i = 0; i < inputSuffixes.Length; i++)
            {
                string sfx = inputSuffixes[i];
                if (!matched && bit.Contains(sfx, StringComparison.OrdinalIgnoreCase))
                {
                    var tupledArg = splitDeviceApi(bit);
                    res = new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Observe, tupledArg.Item1, tupledArg.Item2, 0.85);
                    matched = true;
                }
            }

            // With no hit the result stays Unknown, None, None and 0.
            return res;
        }

        /// <summary>
        /// These regexes are case-sensitive, unlike the suffix test, so "q0.0" is not a direct
        /// output.
        /// </summary>
        internal static bool isDbOutput(string bit) => global::Patterns.PatternTable3.DbOutRegex.IsMatch(bit);
        internal static bool isDbInput(string bit) => global::Patterns.PatternTable3.DbInRegex.IsMatch(bit);
        internal static bool isDirectOutput(string bit) => global::Patterns.PatternTable3.SiemensOutRegex.IsMatch(bit) || global::Patterns.PatternTable3.IecOutRegex.IsMatch(bit);
        internal static bool isDirectInput(string bit) => global::Patterns.PatternTable3.SiemensInRegex.IsMatch(bit) || global::Patterns.PatternTable3.IecInRegex.IsMatch(bit);
        internal static bool isMemory(string bit) => global::Patterns.PatternTable3.MemoryRegex.IsMatch(bit);

        /// <summary>
        /// Returns kind, two optional strings and a confidence. The checks run in order and the
        /// first hit wins, so a name that matches several patterns takes the earliest kind.
        /// </summary>
        public static global::System.Tuple<global::Melronor.PlcReverse.Classifier.BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double> classifyBit(global::Melronor.PlcReverse.Classifier.SiemensClassifier.Options opts, string bit)
        {

            // Null or empty input gives Unknown, None, None and 0, without touching the regexes or
            // opts.
            if (string.IsNullOrEmpty(bit))
                return new global::System.Tuple<global::Melronor.PlcReverse.Classifier.BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double>(global::Melronor.PlcReverse.Classifier.BitKind.Unknown, (global::Microsoft.FSharp.Core.FSharpOption<string>)null, (global::Microsoft.FSharp.Core.FSharpOption<string>)null, 0);

            // DB members are tested before direct addresses: "MyDb.DQ.Start" gives Command with
            // the two splitDeviceApi parts and 0.95.
            if (isDbOutput(bit))
            {
                var tupledArg = splitDeviceApi(bit);
                return new global::System.Tuple<global::Melronor.PlcReverse.Classifier.BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double>(global::Melronor.PlcReverse.Classifier.BitKind.Command, tupledArg.Item1, tupledArg.Item2, 0.95);
            }

            if (isDbInput(bit))
            {
                var tupledArg = splitDeviceApi(bit);
                return new global::System.Tuple<global::Melronor.PlcReverse.Classifier.BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double>(global::Melronor.PlcReverse.Classifier.BitKind.Observe, tupledArg.Item1, tupledArg.Item2, 0.95);
            }

            // "%QX0.1" or "Q0.0" gives Command, Some of the whole name, None and 1.
            if (isDirectOutput(bit))
                return new global::System.Tuple<global::Melronor.PlcReverse.Classifier.BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double>(global::Melronor.PlcReverse.Classifier.BitKind.Command, global::Microsoft.FSharp.Core.FSharpOption<string>.Some(bit), (global::Microsoft.FSharp.Core.FSharpOption<string>)null, 1);

            if (isDirectInput(bit))
                return new global::System.Tuple<global::Melronor.PlcReverse.Classifier.BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double>(global::Melronor.PlcReverse.Classifier.BitKind.Observe, global::Microsoft.FSharp.Core.FSharpOption<string>.Some(bit), (global::Microsoft.FSharp.Core.FSharpOption<string>)null, 1);

            // Memory carries no strings: "%MW10" or "L12" gives Memory, None, None and 1.
            if (isMemory(bit))
                return new global::System.Tuple<global::Melronor.PlcReverse.Classifier.BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double>(global::Melronor.PlcReverse.Classifier.BitKind.Memory, (global::Microsoft.FSharp.Core.FSharpOption<string>)null, (global::Microsoft.FSharp.Core.FSharpOption<string>)null, 1);

            // Only names no pattern accepted reach the suffix scan.
            return ClassifyDeviceApi(opts, bit, null);
        }
    }
}
