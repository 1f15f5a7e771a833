/*
 * Defines an immutable rung record (number, optional comment, text) that compares, orders and
 * hashes by value, and a set of curried function wrappers used by the AOI emitter. Records order
 * by rung number first, then by comment, then by ordinal text, and the equality and hash members
 * read the same three fields. Each formatter class holds an inner curried function; applying one
 * argument forwards it to that function and wraps the partial result in the next wrapper class,
 * down to a one-argument wrapper that returns the final string. The key/value mapper turns
 * dictionary entries into tuples through a shared stateless instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors.RockwellL5x;
using Melronor.Ir;
using Melronor.Codegen;
using Microsoft.FSharp.Core;
namespace Melronor.Export.PlcVendors.RockwellL5x;
public static partial class RockwellL5xAoiEmitter
{
    /// <summary>
    /// Immutable value record for one rung: a number, an optional comment and the rung text. It
    /// implements generic and non-generic equality and comparison so that records can be sorted,
    /// deduplicated or used as keys by value rather than by reference.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class RllRungRecord : IEquatable<RockwellL5xAoiEmitter.RllRungRecord>, IStructuralEquatable, IComparable<RockwellL5xAoiEmitter.RllRungRecord>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing field for Number; readonly, so it is fixed once the constructor has run.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int RungNumber;

        /// <summary>
        /// Backing field for CommentOpt. It is an F# option, so an absent comment is None rather
        /// than an empty string.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<string> RungComment;

        /// <summary>
        /// Backing field for Text, the rung body stored as given; the constructor does not check it
        /// for null.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string RungText;

        /// <summary>
        /// The CompilationMapping index gives this field position 0 in the record, ahead of the
        /// comment (1) and the text (2).
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        internal int Number
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return RungNumber;
            }
        }

        /// <summary>
        /// Field position 1. Comparison and equality look at it only after the rung numbers match.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        internal FSharpOption<string> CommentOpt
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return RungComment;
            }
        }

        /// <summary>
        /// Field position 2, the last tie-breaker, compared ordinally in CompareTo and with
        /// string.Equals in Equals.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        internal string Text
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return RungText;
            }
        }

        /// <summary>
        /// DynamicDependency tells the trimmer to keep this type's public and non-public fields and
        /// properties. The "%+A" printer in ToString reads them by reflection.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RockwellL5xAoiEmitter.RllRungRecord))]
        internal RllRungRecord(int number, FSharpOption<string> commentOpt, string text)
        {
            this.RungNumber = number;
            this.RungComment = commentOpt;
            this.RungText = text;
        }

        /// <summary>
        /// Renders the record with F#'s structured "%+A" format, which lists each field by name, so
        /// the result suits debugging and logs rather than parsing.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RockwellL5xAoiEmitter.RllRungRecord, string>>(new PrintfFormat<FSharpFunc<RockwellL5xAoiEmitter.RllRungRecord, string>, Unit, string, string, RockwellL5xAoiEmitter.RllRungRecord>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders records by RungNumber, then RungComment through the F# generic comparer, then
        /// RungText by ordinal char codes. The first field that differs decides the result. A null
        /// argument sorts below a non-null record.
        /// </summary>
        public int CompareTo(RockwellL5xAoiEmitter.RllRungRecord obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    RockwellL5xAoiEmitter.RllRungRecord obj2 = obj;
                    int result;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    int num = RungNumber;
                    int num2 = obj2.RungNumber;
                    // Yields -1, 0 or 1 without subtracting the two ints, so extreme values cannot
                    // overflow. For example, 5 against 2 gives 1 - 0 = 1, and 2 against 5 gives 0
                    // - 1 = -1.
                    result = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
                    int num3;
                    if ((num3 = result) == 0)
                    {
                        // Reached only when the rung numbers are equal. The F# generic comparer
                        // handles the None and Some cases of the two options.
                        int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, RungComment, obj2.RungComment);
                        if ((num3 = num4) == 0)
                        {
                            IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
                            // Ordinal comparison is culture-independent, so "B" sorts before "a"
                            // because uppercase letters have lower char codes.
                            return string.CompareOrdinal(RungText, obj2.RungText);
                        }
                        return num3;
                    }

                    return num3;
                }

                // A non-null record compared with a null one reports itself as greater.
                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any object that is not an RllRungRecord. A null
        /// object casts to null and so compares as 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((RockwellL5xAoiEmitter.RllRungRecord)obj);
        }

        /// <summary>
        /// Same ordering as the typed CompareTo, except that the supplied comparer is used for the
        /// comment option only. The rung number is still compared directly, and the text ordinally.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            RockwellL5xAoiEmitter.RllRungRecord rllRungRecord = (RockwellL5xAoiEmitter.RllRungRecord)obj;
            if (this != null)
            {
                if ((RockwellL5xAoiEmitter.RllRungRecord)obj != null)
                {
                    int num;
                    int num3;
                    int num2 = RungNumber;
                    int num4 = rllRungRecord.RungNumber;
                    num = ((num2 > num4) ? 1 : 0) - ((num2 < num4) ? 1 : 0);
                    if ((num3 = num) == 0)
                    {
                        // This is the only step that uses the caller's comparer.
                        int num5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, RungComment, rllRungRecord.RungComment);
                        if ((num3 = num5) == 0)
                        {
                            // Text stays ordinal whatever comparer is passed in.
                            return string.CompareOrdinal(RungText, rllRungRecord.RungText);
                        }
                        return num3;
                    }

                    return num3;
                }

                return 1;
            }

            if ((RockwellL5xAoiEmitter.RllRungRecord)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Combines the three field hashes in reverse field order: text first, then comment, then
        /// number. Each step adds a fixed constant, the new hash, and the previous total shifted
        /// left by 6 and right by 2. Fields that compare equal hash equally, which keeps the hash
        /// in line with Equals.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            // Seed of 0, so the first step reduces to the constant plus the text hash, because
            // both shifts of 0 are 0.
            int result = 0;
            int num = -1640531527;
            string text = RungText;
            // A null text hashes as 0 instead of throwing.
            int num2 = ((text != null) ? text.GetHashCode() : 0);
            // For example, with a text hash of 10 this is -1640531527 + 10 + (0 + 0) =
            // -1640531517. That total feeds the next step's shifts.
            int num3 = num + (num2 + ((result << 6) + (result >> 2)));
            int num4 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, RungComment);
            // The comment option is hashed through the supplied equality comparer, the same
            // comparer Equals(obj, comp) uses for this field.
            int num5 = -1640531527 + (num4 + ((num3 << 6) + (num3 >> 2)));
            // The rung number is mixed in last, unhashed, so records that differ only in number
            // still spread across different hash values.
            int num6 = -1640531527 + (RungNumber + ((num5 << 6) + (num5 >> 2)));
            return (this != null) ? num6 : 0;
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so this matches the typed Equals(RllRungRecord)
        /// and the record can serve as a dictionary or set key.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the number first because it is the cheapest field, then the comment under the
        /// given comparer, then the text with ordinal string.Equals. It stops at the first
        /// mismatch.
        /// </summary>
        internal bool Equals(RockwellL5xAoiEmitter.RllRungRecord obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    RockwellL5xAoiEmitter.RllRungRecord rllRungRecord = obj;
                    if (RungNumber == rllRungRecord.RungNumber)
                    {
                        // The text is compared only after the comments are found equal.
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, RungComment, rllRungRecord.RungComment) ? string.Equals(RungText, rllRungRecord.RungText) : false;
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Any argument that is not an RllRungRecord, null included, fails the "as" test and gives
        /// false without throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            RockwellL5xAoiEmitter.RllRungRecord rllRungRecord = this;
            RockwellL5xAoiEmitter.RllRungRecord rllRungRecord2;
            return ((rllRungRecord2 = obj as RockwellL5xAoiEmitter.RllRungRecord) != null) && rllRungRecord.Equals(rllRungRecord2, comp);
        }

        /// <summary>
        /// Same field order as the comparer-taking overload, but the comment is checked with F#
        /// generic equality, and no comparer is passed in.
        /// </summary>
        public bool Equals(RockwellL5xAoiEmitter.RllRungRecord obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    RockwellL5xAoiEmitter.RllRungRecord rllRungRecord = obj;
                    if (RungNumber == rllRungRecord.RungNumber)
                    {
                        // Two None comments are equal, and two Some comments are equal when their
                        // strings match.
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(RungComment, rllRungRecord.RungComment) ? string.Equals(RungText, rllRungRecord.RungText) : false;
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Type-tests with "as", so a null argument or one of another type returns false. Otherwise
        /// it defers to the typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            RockwellL5xAoiEmitter.RllRungRecord rllRungRecord;
            return ((rllRungRecord = obj as RockwellL5xAoiEmitter.RllRungRecord) != null) && Equals(rllRungRecord);
        }
    }

    /// <summary>
    /// One-argument end of the curried chain started by BoolCapacityErrorFormatter. It receives the
    /// last int and returns the finished string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringWrapper : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntStringWrapper(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Forwards the final argument to the wrapped function unchanged. This wrapper adds no
        /// logic of its own.
        /// </summary>
        public override string Invoke(int arg)
        {
            return this.Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle step of the BoolCapacityErrorFormatter chain. It takes one int and returns an
    /// IntStringWrapper over the remaining one-int function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntIntStringClosure : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntIntStringClosure(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Each call allocates a new wrapper, so applying the same partial function twice yields
        /// two separate objects.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg)
        {
            FSharpFunc<int, string> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.IntStringWrapper(result);
        }
    }

    /// <summary>
    /// Takes the first of three ints after the string argument and passes the rest to
    /// IntIntStringClosure.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntIntIntStringClosure : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntIntIntStringClosure(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
        {
            FSharpFunc<int, FSharpFunc<int, string>> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.IntIntStringClosure(result);
        }
    }

    /// <summary>
    /// Entry point of a four-argument curried function (string, int, int, int) returning string.
    /// For example, applying "x", 1, 2, 3 creates an IntIntIntStringClosure, an IntIntStringClosure
    /// and an IntStringWrapper, then returns the inner function's string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolCapacityErrorFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolCapacityErrorFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Inner is a public mutable field, so it must be set before the first Invoke; the
        /// constructor assigns it.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.IntIntIntStringClosure(result);
        }
    }

    /// <summary>
    /// Final one-int step of the BoolPointTagFormatter chain. It returns the wrapped function's
    /// string as is.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringForwarder : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntStringForwarder(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return this.Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle step of BoolPointTagFormatter. It applies the string argument and wraps the one-int
    /// remainder in an IntStringForwarder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntStringClosure : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringIntStringClosure(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.IntStringForwarder(result);
        }
    }

    /// <summary>
    /// Entry point of an (int, string, int) to string curried function. The first int yields a
    /// StringIntStringClosure, the string then yields an IntStringForwarder, and the last int
    /// produces the text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolPointTagFormatter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolPointTagFormatter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<int, string>> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.StringIntStringClosure(result);
        }
    }

    /// <summary>
    /// Last one-int step of the AnalogCapacityErrorFormatter chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringAdapter : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntStringAdapter(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return this.Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Takes one int and wraps what remains in an IntStringAdapter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntIntStringAdapter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntIntStringAdapter(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg)
        {
            FSharpFunc<int, string> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.IntStringAdapter(result);
        }
    }

    /// <summary>
    /// Takes the first int after the string and hands the two-int remainder to IntIntStringAdapter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntIntIntStringAdapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntIntIntStringAdapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
        {
            FSharpFunc<int, FSharpFunc<int, string>> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.IntIntStringAdapter(result);
        }
    }

    /// <summary>
    /// Same shape as BoolCapacityErrorFormatter, (string, int, int, int) to string, but built from
    /// its own adapter classes. Changing one chain does not touch the other.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AnalogCapacityErrorFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal AnalogCapacityErrorFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.IntIntIntStringAdapter(result);
        }
    }

    /// <summary>
    /// Final one-int step of the AnalogPointTagFormatter chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringRelay : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntStringRelay(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return this.Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the string argument and wraps the one-int remainder in an IntStringRelay.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntStringRelay : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringIntStringRelay(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.IntStringRelay(result);
        }
    }

    /// <summary>
    /// Same shape as BoolPointTagFormatter, (int, string, int) to string, built from the relay
    /// classes.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AnalogPointTagFormatter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal AnalogPointTagFormatter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<int, string>> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.StringIntStringRelay(result);
        }
    }

    /// <summary>
    /// Final one-int step of the AddressCollisionFormatter chain, returning the wrapped function's
    /// string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringBridge : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntStringBridge(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return this.Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the third string and leaves one int to go, wrapped in an IntStringBridge.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntStringBridge : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringIntStringBridge(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.IntStringBridge(result);
        }
    }

    /// <summary>
    /// Applies the second string and wraps the (string, int) remainder in a StringIntStringBridge.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringStringIntStringClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringStringIntStringClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, string>> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.StringIntStringBridge(result);
        }
    }

    /// <summary>
    /// Entry point of a (string, string, string, int) to string curried function. For example, "a",
    /// "b", "c", 7 passes through StringStringIntStringClosure, StringIntStringBridge and
    /// IntStringBridge, one allocation per applied argument, before the inner function returns the
    /// string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AddressCollisionFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal AddressCollisionFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Only the first string is applied here; the other three arguments reach Inner through the
        /// wrappers that follow.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> result = this.Inner.Invoke(arg);
            return new RockwellL5xAoiEmitter.StringStringIntStringClosure(result);
        }
    }

    /// <summary>
    /// Stateless mapper that turns a string-to-string key/value pair into a two-string tuple,
    /// suited to mapping over dictionary entries.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyValueToTupleMapper : FSharpFunc<KeyValuePair<string, string>, Tuple<string, string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KeyValueToTupleMapper()
        {
        }

        /// <summary>
        /// Key goes to Item1 and Value to Item2. Null keys or values are copied as they are.
        /// </summary>
        public override Tuple<string, string> Invoke(KeyValuePair<string, string> kv)
        {
            return new Tuple<string, string>(kv.Key, kv.Value);
        }

        /// <summary>
        /// One shared instance serves every caller, which is possible because the mapper holds no
        /// state.
        /// </summary>
        internal static readonly RockwellL5xAoiEmitter.KeyValueToTupleMapper Instance = new RockwellL5xAoiEmitter.KeyValueToTupleMapper();
    }

    [global::System.Serializable]
    internal sealed partial class BoolTreeAtomRenderer : FSharpFunc<VendorBoolTree, string>
    {
        /// <summary>
        /// Public mutable string carried by each renderer instance. Being a plain field, it can be
        /// reassigned after construction, and the new value is what any later read on that instance
        /// sees.
        /// </summary>
        public string alwaysOnSym;
    }
}
