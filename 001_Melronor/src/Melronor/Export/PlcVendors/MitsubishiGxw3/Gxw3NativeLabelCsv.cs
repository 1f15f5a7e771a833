/*
 * Holds one immutable F# record of four values: a list of Gxw3LabelRow entries, a text string, a
 * byte array and a string named Sha256. The constructor sets all four once, and matching
 * properties read them back. Equality, hashing and ordering all run over the four values, so two
 * instances are equal only when every field matches. The plain IEquatable route uses F# ER
 * equality, while the IStructuralEquatable route passes a caller-supplied comparer into the row
 * list and byte array checks. Nothing here checks that the text, bytes and digest agree with one
 * another; callers supply them together.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcVendors.MitsubishiGxw3
{
    /// <summary>
    /// Marked as an F# record, so F# structural printing and helpers treat the four fields below as
    /// its contents, in the order given by Field indices 0 to 3.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class Gxw3NativeLabelCsv : global::System.IEquatable<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Row list. It is the first key in both ordering and equality, so it decides sort order
        /// before any other field is looked at.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3LabelRow> rowList;
        /// <summary>
        /// Text value. It is compared with ordinal string rules, so case matters: "a" and "A" are
        /// not equal here.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string textValue;
        /// <summary>
        /// Byte content. The array is kept as passed, with no copy, so the caller and this record
        /// hold the same array.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly byte[] byteContent;
        /// <summary>
        /// Digest string. It is compared last in ordering and equality, but it is hashed first in
        /// GetHashCode.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string sha256Digest;
        /// <summary>
        /// Field 0. Returns the stored list reference; an F# list cannot be changed through it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3LabelRow> Rows
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.rowList;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Text
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.textValue;
            }
        }

        /// <summary>
        /// Returns the stored array itself, not a copy. Writing into it changes what Equals,
        /// CompareTo and GetHashCode report for this record, so it must not be written to while the
        /// record sits in a hash set or a sorted collection.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public byte[] Bytes
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.byteContent;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string Sha256
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.sha256Digest;
            }
        }

        /// <summary>
        /// DynamicDependency keeps every field and property of this type when trimming, because the
        /// reflection-based "%+A" formatting in ToString reads them.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv))]
        public Gxw3NativeLabelCsv(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3LabelRow> rows, string text, byte[] bytes, string sha256)
        {
            // The four arguments are stored as given, with no null check. The rows argument must
            // not be null, because CompareTo, GetHashCode(comp) and Equals(obj, comp) all call
            // methods on it.
            this.rowList = rows;
            this.textValue = text;
            this.byteContent = bytes;
            this.sha256Digest = sha256;
        }

        /// <summary>
        /// Prints the record with the F# "%+A" pattern, which shows each field by name and value,
        /// including the row list and the byte array.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by Rows, then Text, then Bytes, then Sha256, and stops at the first field that
        /// differs. A null argument sorts before this instance, so the result is 1.
        /// </summary>
        public int CompareTo(global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    // Rows are compared structurally through F#'s generic comparer, element by
                    // element, using Gxw3LabelRow's own ordering.
                    global::System.Collections.IComparer instance = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3LabelRow> val = this.rowList;
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3LabelRow> obj2 = obj.rowList;
                    num = ((global::System.Collections.IStructuralComparable)val).CompareTo((object)obj2, instance);
                    if (num < 0) return num;
                    if (num > 0) return num;

                    instance = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // The ordinal result is passed back unchanged, so its size can be more than 1.
                    // For example, CompareOrdinal("A", "C") returns a negative number that is not
                    // limited to -1.
                    int num2 = global::System.String.CompareOrdinal(this.textValue, obj.textValue);
                    if (num2 < 0) return num2;
                    if (num2 > 0) return num2;

                    // Byte arrays go through F# generic comparison, not reference comparison. Two
                    // separate arrays with the same contents therefore tie here, and the
                    // comparison moves on to Sha256.
                    int num3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.byteContent, obj.byteContent);
                    if (num3 < 0) return num3;
                    if (num3 > 0) return num3;

                    instance = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // This is the last tie-breaker, returned as is; a result of 0 here means all
                    // four fields tie.
                    return global::System.String.CompareOrdinal(this.sha256Digest, obj.sha256Digest);
                }

                return 1;
            }
            if (obj != null) return -1;
            return 0;
        }

        /// <summary>
        /// Casts without a type check. An argument of any other type throws InvalidCastException,
        /// while null casts without error and gets 1 from the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv)obj);
        }

        /// <summary>
        /// Uses the same field order as the typed overload. The supplied comparer is passed to the
        /// row list and byte array steps, but both strings still use ordinal comparison whatever
        /// comp is.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            var obj2 = (global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv)obj;
            if (this != null)
            {
                if ((global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv)obj != null)
                {
                    int num;
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3LabelRow> val = this.rowList;
                    global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3LabelRow> obj3 = obj2.rowList;
                    num = ((global::System.Collections.IStructuralComparable)val).CompareTo((object)obj3, comp);
                    if (num < 0) return num;
                    if (num > 0) return num;

                    int num2 = global::System.String.CompareOrdinal(this.textValue, obj2.textValue);
                    if (num2 < 0) return num2;
                    if (num2 > 0) return num2;

                    int num3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, this.byteContent, obj2.byteContent);
                    if (num3 < 0) return num3;
                    if (num3 > 0) return num3;

                    return global::System.String.CompareOrdinal(this.sha256Digest, obj2.sha256Digest);
                }

                return 1;
            }
            if ((global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv)obj != null) return -1;
            return 0;
        }

        /// <summary>
        /// Mixes field hashes in reverse declaration order: Sha256, Bytes, Text, then Rows. Each
        /// step adds a fixed constant, the field's hash and a shift mix of the running value. For
        /// example, with a null Sha256 the first step gives -1640531527 + (0 + 0 + 0) =
        /// -1640531527, and that value feeds the Bytes step.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // A null digest adds 0 instead of throwing; the same rule applies to Text two
                // steps later.
                num = -1640531527 + (((this.sha256Digest != null) ? this.sha256Digest.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                // The byte array is hashed by content through the comparer, which matches the
                // content-based equality below, so equal arrays give equal hashes.
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, this.byteContent) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((this.textValue != null) ? this.textValue.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                // The row list is hashed with the same comparer, so each row's own hash feeds into
                // the final value.
                num = -1640531527 + (this.rowList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so the parameterless hash agrees with the
        /// structural Equals.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the fields in declaration order and returns false at the first mismatch. The
        /// strings use String.Equals (ordinal), while the row list and byte array use the supplied
        /// comparer.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    var x = this.rowList;
                    var y = obj.rowList;
                    if (x.Equals((object)y, comp))
                    {
                        if (global::System.String.Equals(this.textValue, obj.textValue))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, this.byteContent, obj.byteContent))
                            {
                                return global::System.String.Equals(this.sha256Digest, obj.sha256Digest);
                            }
                        }
                    }
                    return false;
                }

                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Any argument that is not a Gxw3NativeLabelCsv, including null, gives false rather than
        /// an exception.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            var a = this;
            global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv b = obj as global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv;
            if (b != null)
            {
                return a.Equals(b, comp);
            }
            return false;
        }

        /// <summary>
        /// Makes the same checks as the comparer overload, but uses F# ER equality for the row list
        /// and byte array, under which NaN counts as equal to itself.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3LabelRow>>(this.rowList, obj.rowList))
                    {
                        if (global::System.String.Equals(this.textValue, obj.textValue))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(this.byteContent, obj.byteContent))
                            {
                                return global::System.String.Equals(this.sha256Digest, obj.sha256Digest);
                            }
                        }
                    }

                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Sends Object.Equals through the typed overload, so both give the same answer; null or
        /// another type gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv a = obj as global::Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsv;
            if (a != null)
            {
                return this.Equals(a);
            }
            return false;
        }
    }
}
