/*
 * Represents one declaration together with its owner, its source form and the reference origins
 * attached to it, as an immutable value with structural ordering, equality and hashing over all
 * four fields. Ordering and equality walk the fields in the same sequence (Owner, Declaration,
 * Form, References) and stop at the first difference. Hashing folds the same fields in the reverse
 * sequence. Each field step delegates to that field's own comparer-aware CompareTo, Equals or
 * GetHashCode, so ApiReferenceOrigin and ApiReferenceRole set the element-level rules for the
 * References list. Overloads that take an IComparer or IEqualityComparer pass it down, and the
 * others use F#'s default generic comparer or equivalence-relation equality.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core {

public static partial class CoreEngine {

    /// <summary>
    /// ApiDeclarationOrigin
    /// </summary>
    [Serializable]
    internal sealed class ApiDeclarationOrigin: System.IEquatable<ApiDeclarationOrigin>, System.Collections.IStructuralEquatable, System.IComparable<ApiDeclarationOrigin>, System.IComparable, System.Collections.IStructuralComparable {
        /// <summary>
        /// Stores the four values as given, without checks. Comparison, hashing and equality
        /// dereference Owner, Declaration, Form and References, so callers are expected to pass
        /// non-null values.
        /// </summary>
        internal ApiDeclarationOrigin(Tuple<String, FSharpOption<String>> owner, ApiDecl declaration,
            ApiSourceForm form, FSharpList<ApiReferenceOrigin> references) {
            this.Owner = owner;
            this.Declaration = declaration;
            this.Form = form;
            this.References = references;
        }
        /// <summary>
        /// Pairs a required string with an optional string. The string is compared ordinally, and
        /// the option only breaks ties.
        /// </summary>
        internal Tuple<String, FSharpOption<String>> Owner { get; }
        internal ApiDecl Declaration { get; }
        internal ApiSourceForm Form { get; }

        /// <summary>
        /// An immutable F# list, so the order of references matters for both equality and ordering.
        /// </summary>
        internal FSharpList<ApiReferenceOrigin> References { get; }

        /// <summary>
        /// Renders every field through F#'s %+A structured formatter, so the text includes field
        /// names and nested values.
        /// </summary>
        public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiDeclarationOrigin, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiDeclarationOrigin, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiDeclarationOrigin, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.CoreEngine.ApiDeclarationOrigin>("%+A")).Invoke(this);
        /// <summary>
        /// Orders by Owner, then Declaration, then Form, then References, and returns the first
        /// nonzero result. A null argument sorts before any instance, so the result is 1.
        /// </summary>
        public int CompareTo(ApiDeclarationOrigin obj) {
            if (this == null) {
                return !(obj == null) ? -1 : 0;
            }
            if (obj == null) {
                return 1;
            }

            int num1;
            Tuple<String, Microsoft.FSharp.Core.FSharpOption<string>> local1;
            Tuple<String, Microsoft.FSharp.Core.FSharpOption<string>> local2;
            // The default F# generic comparer decides the owner option, Declaration, Form and
            // References in this overload.
            System.Collections.IComparer gcomp = LanguagePrimitives.GenericComparer;
            local1 = this.Owner;
            local2 = obj.Owner;
            var local1Item1 = local1.Item1;
            var local1Item2 = local1.Item2;
            var local2Item1 = local2.Item1;
            var local2Item2 = local2.Item2;
            // Ordinal comparison uses UTF-16 code units and ignores culture. For example "B"
            // (0x42) sorts before "a" (0x61), so ("A", Some "z") sorts before ("B", None) without
            // the options being examined.
            var local3 = String.CompareOrdinal(local1Item1, local2Item1);
            var local4 = local3;
            int local5;
            if (local4 != 0)
            {
                local5 = local4;
            }
            else
            {
                // Reached only when the owner strings match. Under F# generic comparison None
                // sorts before Some, and two Some values are decided by their strings.
                local5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<System.String>>(gcomp, local1Item2, local2Item2);
            }
            num1 = local5;
            bool local6 = num1 < 0;
            if (local6)
            {
                return num1;
            }

            bool flag1 = num1 > 0;
            if (flag1)
            {
                return num1;
            }
            else
            {
                if (gcomp == null)
                {
                    gcomp = LanguagePrimitives.GenericComparer;
                }

                var local7 = this.Declaration;
                var local8 = obj.Declaration;
                // A tie on Owner falls through to Declaration's own comparer-aware CompareTo.
                var ix = local7.CompareTo(local8, gcomp);
                var ix1 = ix;
                if (ix1 < 0)
                {
                    return ix1;
                }

                if (ix1 > 0)
                {
                    return ix1;
                }

                if (gcomp == null)
                {
                    gcomp = LanguagePrimitives.GenericComparer;
                }

                ApiSourceForm local13;
                ApiSourceForm local14;
                local13 = this.Form;
                local14 = obj.Form;
                // Form is only consulted when Owner and Declaration both tie.
                int num3 = local13.CompareTo(local14, gcomp);
                int local15 = num3;

                var num4 = local15;
                bool local18 = num4 < 0;
                if (local18)
                {
                    return num4;
                }

                bool local19 = num4 > 0;
                if (local19)
                {
                    return num4;
                }
                else
                {
                    if (gcomp == null)
                    {
                        gcomp = LanguagePrimitives.GenericComparer;
                    }

                    // This is the final tie-breaker. F# list comparison goes pair by pair, with
                    // ApiReferenceOrigin.CompareTo deciding each pair, and a list that is a prefix
                    // of the other sorts first.
                    return this.References.CompareTo(obj.References, gcomp);
                }
            }
        }
        /// <summary>
        /// A null argument reaches the typed overload and yields 1. An object of another type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) => this.CompareTo((ApiDeclarationOrigin)obj);
        /// <summary>
        /// Uses the same field order as the typed overload, but the caller's comparer decides the
        /// owner option, Declaration, Form and References. The owner string stays ordinal
        /// regardless of the comparer.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) {
            if (this == null) {
                return !(obj == null) ? -1 : 0;
            }
            if (obj == null) {
                return 1;
            }

            // The cast runs only after the null check, so only a type mismatch can throw here.
            var other = (ApiDeclarationOrigin)obj;
            int num1;
            System.Collections.IComparer gcomp = comp;
            Tuple<String, Microsoft.FSharp.Core.FSharpOption<string>> local1 = this.Owner;
            Tuple<String, Microsoft.FSharp.Core.FSharpOption<string>> local2 = other.Owner;
            var local1Item1 = local1.Item1;
            var local1Item2 = local1.Item2;
            var local2Item1 = local2.Item1;
            var local2Item2 = local2.Item2;
            var local3 = String.CompareOrdinal(local1Item1, local2Item1);
            var local4 = local3;
            int local5;
            if (local4 != 0)
            {
                local5 = local4;
            }
            else
            {
                local5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<System.String>>(gcomp, local1Item2, local2Item2);
            }
            num1 = local5;
            bool local6 = num1 < 0;
            if (local6)
            {
                return num1;
            }

            bool flag1 = num1 > 0;
            if (flag1)
            {
                return num1;
            }
            else
            {
                var local7 = this.Declaration;
                var local8 = other.Declaration;
                var ix = local7.CompareTo(local8, gcomp);
                var ix1 = ix;
                if (ix1 < 0)
                {
                    return ix1;
                }

                if (ix1 > 0)
                {
                    return ix1;
                }
                else
                {
                    int local12 = this.Form.CompareTo(other.Form, gcomp);

                    var num4 = local12;
                    bool local13 = num4 < 0;
                    if (local13)
                    {
                        return num4;
                    }

                    bool local14 = num4 > 0;
                    if (local14)
                    {
                        return num4;
                    }
                    else
                    {
                        return this.References.CompareTo(other.References, gcomp);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from 0 and folds References, Form, Declaration and finally Owner. Each step adds
        /// the constant -1640531527 to the field hash plus the running value shifted left 6 and
        /// right 2. For example, the first step is just -1640531527 + References' hash, because
        /// both shifts of 0 are 0.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            var num1 = 0;
            var local1 = -1640531527;
            var local2 = this.References;
            var local3 = local2.GetHashCode(comp);
            var num3 = local1 + (local3 + ((num1 << 6) + (num1 >> 2)));
            var local4 = -1640531527;
            var local5 = this.Form;
            var local6 = local5.GetHashCode(comp);
            var num5 = local4 + (local6 + ((num3 << 6) + (num3 >> 2)));
            var local7 = -1640531527;
            var local8 = this.Declaration;
            var local9 = local8.GetHashCode(comp);
            var num7 = local7 + (local9 + ((num5 << 6) + (num5 >> 2)));
            var local10 = -1640531527;
            var num8 = this.Owner;
            var itemI = num8.Item1;
            var itemI1 = num8.Item2;
            int ix;
            // A null owner string hashes as 0, which lines up with string.Equals treating two
            // nulls as equal.
            if (itemI == null) {
                ix = 0;
            }
            else {
                var int32 = ((object)itemI).GetHashCode();
                ix = int32;
            }
            // The owner's hash multiplies the string hash by 33 (ix << 5 plus ix) and XORs in the
            // option's hash before mixing with the running value like the other fields. For
            // example, a string hash of 2 becomes 66 before the XOR.
            var ix1 = ((ix << 5) + ix ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<System.String>>(comp, itemI1)) + ((num7 << 6) + (num7 >> 2));
            var iy = local10 + ix1;
            return iy;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so the result matches GetHashCode(comp) called with
        /// that same comparer.
        /// </summary>
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Checks the owner string with string.Equals, then the owner option, Declaration, Form and
        /// References, and returns false at the first mismatch. The supplied comparer decides every
        /// part except the owner string.
        /// </summary>
        internal bool Equals(ApiDeclarationOrigin obj, System.Collections.IEqualityComparer comp) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            var num1 = this.Owner;
            var local1 = obj.Owner;
            var num1Item1 = num1.Item1;
            var num1Item2 = num1.Item2;
            var local1Item1 = local1.Item1;
            var local1Item2 = local1.Item2;
            var local2 = string.Equals(num1Item1, local1Item1);
            bool ix;
            if (local2) {
                var local3 = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Core.FSharpOption<System.String>>(comp, num1Item2, local1Item2);
                ix = local3;
            }
            else {
                ix = false;
            }
            if (ix) {
                bool local5;
                var local6 = this.Declaration;
                var local7 = obj.Declaration;
                var local8 = local6.Equals(local7, comp);
                if (local8) {
                    var local9 = this.Form;
                    var local10 = obj.Form;
                    var local11 = local9.Equals(local10, comp);
                    if (local11) {
                        var local12 = this.References;
                        var local13 = obj.References;
                        var iy = local12.Equals(local13, comp);
                        local5 = iy;
                    }
                    else {
                        local5 = false;
                    }
                }
                else {
                    local5 = false;
                }
                return local5;
            }
            else {
                return false;
            }
        }
        /// <summary>
        /// Entry point for IStructuralEquatable. A null argument, or one of another type, is
        /// unequal.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            var local1 = obj as ApiDeclarationOrigin;
            if (local1 == null) {
                return false;
            }
            var ix = Equals(local1, comp);
            return ix;
        }

        /// <summary>
        /// Compares Owner and References with F#'s equivalence-relation generic equality, and
        /// Declaration and Form with their own Equals. It short-circuits in the same field order as
        /// the comparison.
        /// </summary>
        public bool Equals(ApiDeclarationOrigin obj) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            bool local4;
            var local1 = this.Owner;
            var local2 = obj.Owner;
            var local3 = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(local1, local2);
            if (local3) {
                var local5 = this.Declaration;
                var local6 = local5.Equals(obj.Declaration);
                if (local6) {
                    var local7 = this.Form;
                    var local8 = local7.Equals(obj.Form);
                    if (local8) {
                        var local9 = this.References;
                        var local10 = obj.References;
                        var local11 = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(local9, local10);
                        local4 = local11;
                    }
                    else {
                        local4 = false;
                    }
                }
                else {
                    local4 = false;
                }
            }
            else {
                local4 = false;
            }
            return local4;
        }
        /// <summary>
        /// A null argument, or one of another type, yields false before the typed overload runs.
        /// </summary>
        public override bool Equals(object obj) {
            var local1 = obj as ApiDeclarationOrigin;
            if (local1 == null) {
                return false;
            }
            var ix = Equals(local1);
            return ix;
        }
    }

}

}
