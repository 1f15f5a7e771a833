/*
 * Classifies one device address string, giving the compiled patterns held by MitsuPatterns short
 * internal names for the rest of the class. classifyBit answers null or empty input itself with an
 * Unknown result and hands any other string to classifyCore. Options is a four-field settings
 * value whose equality, hashing and ordering all work over Series, UseHexIo, OutputOffset and
 * InputOffset. defaultOptions exposes the preset built in MitsuPatterns.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Classifier;

public static partial class MitsuClassifier
{
    /// <summary>
    /// Each property reads a static readonly field of MitsuPatterns, so every call returns the same
    /// compiled Regex instance instead of building a new one.
    /// </summary>
    internal static Regex mitsuOutRx => MitsuPatterns.outputHexRx;
    internal static Regex mitsuInRx => MitsuPatterns.inputHexRx;
    internal static Regex memMRx => MitsuPatterns.internalRelayRx;
    internal static Regex memLRx => MitsuPatterns.latchRelayRx;
    internal static Regex memFRx => MitsuPatterns.annunciatorRx;
    internal static Regex memBRx => MitsuPatterns.linkRelayRx;
    internal static Regex memDRBitRx => MitsuPatterns.dataBitRx;
    internal static Regex memWDBitRx => MitsuPatterns.wordBitRx;
    internal static Regex sysMemRx => MitsuPatterns.systemMemoryRx;
    internal static Regex dataRx => MitsuPatterns.dataRegisterRx;
    internal static Regex memZComplexRx => MitsuPatterns.indexedMemoryRx;
    internal static Regex memZVBroadRx => MitsuPatterns.indexedBroadRx;
    internal static Regex memZRx => MitsuPatterns.indexRegisterRx;
    internal static Regex memSARx => MitsuPatterns.systemAlarmRx;
    internal static Regex memVRx => MitsuPatterns.indexValueRx;
    internal static Regex memVComplexRx => MitsuPatterns.indexedValueRx;
    internal static Regex memSRx => MitsuPatterns.stepRx;
    internal static Regex memGRx => MitsuPatterns.globalRx;
    internal static Regex memSWHexRx => MitsuPatterns.systemWordHexRx;
    internal static Regex memLBRx => MitsuPatterns.latchBitHexRx;
    internal static Regex memLWRx => MitsuPatterns.latchWordHexRx;
    internal static Regex memWHexRx => MitsuPatterns.wordHexRx;
    internal static Regex timerRx => MitsuPatterns.timerRx;
    internal static Regex counterRx => MitsuPatterns.counterRx;
    internal static Regex stepRelayRx => MitsuPatterns.stepRelayRx;

    /// <summary>
    /// The preset has series "Q", hex I/O on and both offsets zero; as a struct it is copied on
    /// each read.
    /// </summary>
    public static Options defaultOptions => MitsuPatterns.defaultOptions;

    public static Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double> classifyBit(Options opts, string bit)
    {
        // Null and empty strings stop here, so classifyCore only sees strings with at least one
        // character.
        if (string.IsNullOrEmpty(bit))
        {
            // A null FSharpOption is F#'s None, so both optional slots come back empty and the
            // number is 0.0.
            return new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Unknown, null, null, 0.0);
        }

        return classifyCore(bit, null);
    }

    [Serializable]
    public struct Options : IEquatable<Options>, System.Collections.IStructuralEquatable, IComparable<Options>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Internal fields can be set directly by code in the same assembly; outside code reaches
        /// them only through the read-only properties below.
        /// </summary>
        internal string series;
        internal bool useHexIo;
        internal int outputOffset;
        internal int inputOffset;

        public Options(string series, bool useHexIo, int outputOffset, int inputOffset)
        {
            this.series = series;
            this.useHexIo = useHexIo;
            this.outputOffset = outputOffset;
            this.inputOffset = inputOffset;
        }

        public readonly string Series => series;
        public readonly bool UseHexIo => useHexIo;
        public readonly int OutputOffset => outputOffset;
        public readonly int InputOffset => inputOffset;

        public override string ToString()
        {
            // Uses F# printf formatting with the %+A pattern, so the text follows F#'s structured
            // printing of the value.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Options, string>, Unit, string, string, Options>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by Series using ordinal comparison, then UseHexIo with false before true, then
        /// OutputOffset, then InputOffset, and the first field that differs decides. Only the
        /// Series step can return something other than -1, 0 or 1.
        /// </summary>
        public int CompareTo(Options obj)
        {
            int num;
            num = string.CompareOrdinal(Series, obj.Series);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            bool a = UseHexIo;
            bool b = obj.UseHexIo;
            num = (a ? 1 : 0) - (b ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = OutputOffset;
            int num3 = obj.OutputOffset;
            // Taking the difference of two comparisons avoids int overflow. For 5 against 3 this
            // gives 1 - 0 = 1. For int.MinValue against 1 it gives 0 - 1 = -1, whereas plain
            // subtraction would wrap to a positive number.
            num = (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            num2 = InputOffset;
            num3 = obj.InputOffset;
            return (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
        }

        /// <summary>
        /// Unboxing means a null argument throws NullReferenceException and any other type throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((Options)obj);
        }

        /// <summary>
        /// Repeats the four-step ordering of CompareTo(Options) inline on the unboxed argument,
        /// with the same null and type-mismatch behaviour.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            Options obj2 = (Options)obj;
            int num = string.CompareOrdinal(Series, obj2.Series);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            bool a = UseHexIo;
            bool b = obj2.UseHexIo;
            num = (a ? 1 : 0) - (b ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = OutputOffset;
            int num3 = obj2.OutputOffset;
            num = (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            num2 = InputOffset;
            num3 = obj2.InputOffset;
            return (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
        }

        /// <summary>
        /// Folds the fields in reverse order, InputOffset first and Series last, each step adding
        /// one field to a shifted mix of the running value plus a fixed constant. These are the
        /// same fields Equals compares, and string hashing matches the ordinal string.Equals, so
        /// equal Options hash alike.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (InputOffset + ((num << 6) + (num >> 2)));
            num = -1640531527 + (OutputOffset + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((UseHexIo ? 1 : 0) + ((num << 6) + (num >> 2)));
            // A null Series contributes 0, which agrees with Equals treating two null Series as
            // equal.
            num = -1640531527 + ((Series != null ? Series.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            return num;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(Options obj, System.Collections.IEqualityComparer comp)
        {
            return Equals(obj);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            // Any object that is not an Options, including null, is unequal. A boxed Options is
            // unboxed and compared field by field.
            if (obj is Options)
            {
                Options other = (Options)obj;
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(Options obj)
        {
            // string.Equals is ordinal and case-sensitive, so "Q" and "q" count as different
            // series.
            if (!string.Equals(Series, obj.Series))
            {
                return false;
            }
            if (UseHexIo != obj.UseHexIo)
            {
                return false;
            }
            if (OutputOffset != obj.OutputOffset)
            {
                return false;
            }
            return InputOffset == obj.InputOffset;
        }

        public override bool Equals(object obj)
        {
            if (obj is Options)
            {
                return Equals((Options)obj);
            }
            return false;
        }
    }
}
