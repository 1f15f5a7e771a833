/*
 * Gives ConceptEntry its equality test, builds two F# function objects over concept data, and
 * defines three immutable record types for property values: a single typed value, a range with
 * optional bounds, and a list of typed values. ConceptFilterFunction turns an entry's value note
 * into a name and a set of enumeration literals. ConceptMatchFunction pairs a member with its
 * container only when conceptDictionary holds a suitable entry for the member type.
 * SmlFormatClosure and StringFunctionAdapter wrap a curried two-string function so that each
 * partial application stays an FSharpFunc. The records order themselves field by field in
 * declaration order with ordinal string comparison, and their hashes fold the same fields in
 * reverse order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class Ds2AasSubmodel1
{
    public sealed partial class ConceptEntry : IEquatable<ConceptEntry>, IStructuralEquatable, IComparable<ConceptEntry>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Only Kind2, Category and Description take part, each by ordinal string equality, so two
        /// entries that differ in any other member, such as Values, still count as equal here.
        /// </summary>
        public bool Equals(ConceptEntry obj)
        {
            var this1 = this;
            if (this1 != null)
            {
                // A null argument makes the result false. The last branch returns true only when
                // both sides are null.
                if (obj != null)
                {
                    // The checks short-circuit in field order. For example, two entries with Kind2
                    // "SMC" but different Category values return false without reading
                    // Description.
                    return string.Equals(this1.Kind2, obj.Kind2) ? string.Equals(this1.Category, obj.Category) ? string.Equals(this1.Description, obj.Description) : false : false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// The as-cast turns an object of any other type into null, so such a comparison falls to
        /// the null branch and yields false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return (this.Equals(obj as ConceptEntry));
        }
    }

    [Serializable]
    internal sealed partial class ConceptFilterFunction : FSharpFunc<Tuple<string, ConceptEntry>, FSharpOption<Tuple<string, FSharpSet<string>>>>
    {
        /// <summary>
        /// Holds no state, so the single shared Instance below serves every caller.
        /// </summary>
        internal ConceptFilterFunction()
        {
        }

        internal static readonly ConceptFilterFunction Instance = new ConceptFilterFunction();
        /// <summary>
        /// A concept whose value note is an enumeration ("열거: `a` `b`") gives its name with the set of
        /// back-quoted values; every other concept gives None.
        /// </summary>
        public override FSharpOption<Tuple<string, FSharpSet<string>>> Invoke(Tuple<string, ConceptEntry> entry)
        {
            // A null note is treated as empty text, so it fails the prefix test and yields None
            // rather than throwing.
            string values = entry.Item2.Values ?? "";
            // The match is ordinal and anchored at the start, so a note that holds the 열거 marker
            // later in its text is not treated as an enumeration.
            if (!values.StartsWith("열거", StringComparison.Ordinal))
            {
                // null is how FSharpOption represents None.
                return null;
            }
            // Each back-quoted pair yields the text between its quotes. For "열거: `On` `Off`" this
            // gives "On" and "Off". An empty pair gives an empty string, and an unpaired final
            // back-quote is ignored. The sequence is lazy and is enumerated by SetModule.OfSeq.
            var items = System.Text.RegularExpressions.Regex.Matches(values, "`([^`]*)`").Select(m => m.Groups[1].Value);
            // The set drops duplicates, so "`a` `a`" gives a single "a". The returned name comes
            // from the tuple's first item, not from the entry itself. A note with the marker but
            // no quoted values gives Some with an empty set.
            return FSharpOption<Tuple<string, FSharpSet<string>>>.Some(Tuple.Create(entry.Item1, SetModule.OfSeq(items)));
        }
    }

    [Serializable]
    internal sealed class ConceptMatchFunction : FSharpFunc<Tuple<string, string, string, string>, FSharpOption<Tuple<Tuple<string, string>, string>>>
    {
        /// <summary>
        /// Stateless, reached through the shared Instance.
        /// </summary>
        internal ConceptMatchFunction()
        {
        }

        /// <summary>
        /// The input tuple holds container, parent container, member type and a fourth string. The
        /// output pairs (container, parent container) with the member type.
        /// </summary>
        public override FSharpOption<Tuple<Tuple<string, string>, string>> Invoke(Tuple<string, string, string, string> tupledArg)
        {
            var container = tupledArg.Item1;
            var parentContainer = tupledArg.Item2;
            var memberType = tupledArg.Item3;
            var relations = tupledArg.Item4;
            // Looks up the member type as a key in conceptDictionary. A missing key falls through
            // to None at the end.
            var lookup = MapModule.TryFind<string, ConceptEntry>(memberType, conceptDictionary);
            if (lookup != null)
            {
                var found = lookup;
                var entry = found.Value;
                var name = memberType;
                var customType = parentContainer;
                // A member whose type name equals the parent container's name yields None. For
                // example, memberType "Motor" with parentContainer "Motor" gives None even when
                // "Motor" is in the dictionary.
                if (name != customType)
                {
                    // Entries whose Kind2 is "SMC" are excluded from matching.
                    if (entry.Kind2 == "SMC")
                    {
                        return null;
                    }
                    else
                    {
                        entry = found.Value;
                        var containerTuple = new Tuple<string, string>(container, parentContainer);
                        // Worked case: ("Line1", "Cell", "Motor", _) with a "Motor" entry whose
                        // Kind2 is not "SMC" gives Some((("Line1", "Cell")), "Motor").
                        return FSharpOption<Tuple<Tuple<string, string>, string>>.Some(new Tuple<Tuple<string, string>, string>(containerTuple, memberType));
                    }
                }
            }

            return null;
        }

        internal static readonly ConceptMatchFunction Instance = new ConceptMatchFunction();
    }

    [Serializable]
    internal sealed class StringFunctionAdapter : FSharpFunc<string, string>
    {
        /// <summary>
        /// The wrapped single-argument function. Every Invoke forwards to it unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal StringFunctionAdapter(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Represents a curried two-argument string function. Applying the first argument runs Outer
    /// and wraps the partial result in a StringFunctionAdapter, and the second argument then goes
    /// through that adapter to Outer's inner function.
    /// </summary>
    [Serializable]
    internal sealed class SmlFormatClosure : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal SmlFormatClosure(FSharpFunc<string, FSharpFunc<string, string>> outer)
        {
            this.Outer = outer;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // Outer runs on every first-argument application, and this closure does not cache its
            // result.
            var inner = this.Outer.Invoke(arg10);
            return new StringFunctionAdapter(inner);
        }
    }

    /// <summary>
    /// An immutable triple of value type name, value text and DS2 type name. The fields are written
    /// only by the constructor.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class TypedPropVal : IEquatable<TypedPropVal>, IStructuralEquatable, IComparable<TypedPropVal>, IComparable, IStructuralComparable
    {
#pragma warning disable 649
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ValueTypeName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ValueText;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Ds2TypeName;
#pragma warning restore 649
        public string ValueType => this.ValueTypeName;

        public string Value => this.ValueText;

        public string Ds2Type => this.Ds2TypeName;

        /// <summary>
        /// DynamicDependency keeps these fields and properties from being trimmed, so
        /// reflection-based printing such as the %+A format in ToString can still read them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypedPropVal))]
        public TypedPropVal(string valueType, string value, string ds2Type)
        {
            this.ValueTypeName = valueType;
            this.ValueText = value;
            this.Ds2TypeName = ds2Type;
        }

        public override string ToString()
        {
            // The %+A format prints the record with its field names. The format object is built
            // again on every call.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TypedPropVal, string>, Unit, string, string, TypedPropVal>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by ValueTypeName, then ValueText, then Ds2TypeName, all ordinally. Text is not
        /// read as a number, so ("int", "10") sorts before ("int", "9") because '1' precedes '9'. A
        /// null field sorts before any string. A non-null instance compared with null returns 1.
        /// </summary>
        public int CompareTo(TypedPropVal obj)
        {
            var this1 = this;
            if (this1 != null)
            {
                if (obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(this1.ValueTypeName, obj.ValueTypeName);
                    // The raw ordinal difference is returned, not just -1 or 1, so callers must
                    // test only the sign.
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num = string.CompareOrdinal(this1.ValueText, obj.ValueText);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    return string.CompareOrdinal(this1.Ds2TypeName, obj.Ds2TypeName);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Any other type makes the cast throw InvalidCastException. A null argument passes through
        /// the cast and reaches the branch that returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((TypedPropVal)obj);
        }

        /// <summary>
        /// Uses the same field order and ordinal string comparison as the typed overload above.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var this1 = this;
            var typedObj = (TypedPropVal)obj;
            if (this1 != null)
            {
                if (typedObj != null)
                {
                    int num = string.CompareOrdinal(this1.ValueTypeName, typedObj.ValueTypeName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num = string.CompareOrdinal(this1.ValueText, typedObj.ValueText);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    return string.CompareOrdinal(this1.Ds2TypeName, typedObj.Ds2TypeName);
                }
                return 1;
            }
            if (typedObj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds the fields in reverse declaration order, starting from Ds2TypeName. Each step adds
        /// the constant, the field's hash, and the running hash shifted left by 6 plus shifted
        /// right by 2. A null field contributes 0. Instances that are equal under Equals read the
        /// same three strings and so get the same hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            var this1 = this;
            if (this1 != null)
            {
                int hash = 0;
                hash = -1640531527 + ((this1.Ds2TypeName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((this1.ValueText?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((this1.ValueTypeName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            // F#'s generic equality comparer hands back to the IStructuralEquatable overload
            // above, so both hash paths agree.
            return LanguagePrimitives.GenericEqualityComparer.GetHashCode(this);
        }

        public bool Equals(TypedPropVal obj, IEqualityComparer comp)
        {
            var this1 = this;
            if (this1 != null)
            {
                if (obj != null)
                {
                    // The same short-circuit chain as the typed Equals below, comparing the fields
                    // ordinally in declaration order.
                    return string.Equals(this1.ValueTypeName, obj.ValueTypeName) ? string.Equals(this1.ValueText, obj.ValueText) ? string.Equals(this1.Ds2TypeName, obj.Ds2TypeName) : false : false;
                }

                return false;
            }

            return obj == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var this1 = this;
            var tmpObj = obj as TypedPropVal;
            // A null argument or one of another type gives false without comparing any fields.
            return (tmpObj != null) ? this1.Equals(tmpObj, comp) : false;
        }

        public bool Equals(TypedPropVal obj)
        {
            var this1 = this;
            if (this1 != null)
            {
                if (obj != null)
                {
                    return string.Equals(this1.ValueTypeName, obj.ValueTypeName) ? string.Equals(this1.ValueText, obj.ValueText) ? string.Equals(this1.Ds2TypeName, obj.Ds2TypeName) : false : false;
                }

                return false;
            }

            return obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            // A non-TypedPropVal argument becomes null through the as-cast and compares unequal.
            return (this.Equals(obj as TypedPropVal));
        }
    }

    /// <summary>
    /// A value type and DS2 type with optional lower and upper bounds kept as literal strings. None
    /// means that bound is absent.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class RangeVal : IEquatable<RangeVal>, IStructuralEquatable, IComparable<RangeVal>, IComparable, IStructuralComparable
    {
#pragma warning disable 649
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ValueTypeName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Ds2TypeName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> MinLiteral;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> MaxLiteral;
#pragma warning restore 649
        public string ValueType => this.ValueTypeName;

        public string Ds2Type => this.Ds2TypeName;

        public FSharpOption<string> MinOpt => this.MinLiteral;

        public FSharpOption<string> MaxOpt => this.MaxLiteral;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RangeVal))]
        public RangeVal(string valueType, string ds2Type, FSharpOption<string> minOpt, FSharpOption<string> maxOpt)
        {
            this.ValueTypeName = valueType;
            this.Ds2TypeName = ds2Type;
            this.MinLiteral = minOpt;
            this.MaxLiteral = maxOpt;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RangeVal, string>, Unit, string, string, RangeVal>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by ValueTypeName, then Ds2TypeName, then the minimum, then the maximum. For the
        /// options, None sorts before any Some, and two Some values compare their strings
        /// ordinally. For example, a range with min None sorts before an otherwise equal range with
        /// min Some "0".
        /// </summary>
        public int CompareTo(RangeVal obj)
        {
            var this1 = this;
            if (this1 != null)
            {
                if (obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(this1.ValueTypeName, obj.ValueTypeName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num = string.CompareOrdinal(this1.Ds2TypeName, obj.Ds2TypeName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // The typed overload always uses F#'s default generic comparer for the bounds.
                    // The IComparer overload below passes its own comparer.
                    num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, this1.MinLiteral, obj.MinLiteral);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, this1.MaxLiteral, obj.MaxLiteral);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((RangeVal)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var this1 = this;
            var typedObj = (RangeVal)obj;
            if (this1 != null)
            {
                if (typedObj != null)
                {
                    int num = string.CompareOrdinal(this1.ValueTypeName, typedObj.ValueTypeName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num = string.CompareOrdinal(this1.Ds2TypeName, typedObj.Ds2TypeName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this1.MinLiteral, typedObj.MinLiteral);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this1.MaxLiteral, typedObj.MaxLiteral);
                }
                return 1;
            }
            if (typedObj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds in the reverse order of the comparison: maximum, minimum, Ds2TypeName, then
        /// ValueTypeName. The option bounds are hashed through the supplied comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            var this1 = this;
            if (this1 != null)
            {
                int hash = 0;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this1.MaxLiteral) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this1.MinLiteral) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((this1.Ds2TypeName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((this1.ValueTypeName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return LanguagePrimitives.GenericEqualityComparer.GetHashCode(this);
        }

        public bool Equals(RangeVal obj, IEqualityComparer comp)
        {
            var this1 = this;
            if (this1 != null)
            {
                if (obj != null)
                {
                    // Both strings are compared ordinally first, and the bounds only if those
                    // match. Two None bounds count as equal.
                    return string.Equals(this1.ValueTypeName, obj.ValueTypeName) ? string.Equals(this1.Ds2TypeName, obj.Ds2TypeName) ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this1.MinLiteral, obj.MinLiteral) ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this1.MaxLiteral, obj.MaxLiteral) : false : false : false;
                }

                return false;
            }

            return obj == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var this1 = this;
            var tmpObj = obj as RangeVal;
            return (tmpObj != null) ? this1.Equals(tmpObj, comp) : false;
        }

        public bool Equals(RangeVal obj)
        {
            var this1 = this;
            if (this1 != null)
            {
                if (obj != null)
                {
                    // Uses F# equivalence-relation equality for the bounds. For string options
                    // this means equal contents, or both None.
                    return string.Equals(this1.ValueTypeName, obj.ValueTypeName) ? string.Equals(this1.Ds2TypeName, obj.Ds2TypeName) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this1.MinLiteral, obj.MinLiteral) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this1.MaxLiteral, obj.MaxLiteral) : false : false : false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Routes through the typed Equals. Any other type compares unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return (this.Equals(obj as RangeVal));
        }
    }

    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class PropListVal : IEquatable<PropListVal>, IStructuralEquatable, IComparable<PropListVal>, IComparable, IStructuralComparable
    {
#pragma warning disable 649
        /// <summary>
        /// The element type name shared by every item in the list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ElementTypeName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Ds2TypeName;

        /// <summary>
        /// The list items in order. Their order matters to the comparison.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<TypedPropVal> ItemList;
#pragma warning restore 649
        public string ValueTypeListElement => this.ElementTypeName;

        public string Ds2Type => this.Ds2TypeName;

        public FSharpList<TypedPropVal> Items => this.ItemList;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PropListVal))]
        public PropListVal(string valueTypeListElement, string ds2Type, FSharpList<TypedPropVal> items)
        {
            this.ElementTypeName = valueTypeListElement;
            this.Ds2TypeName = ds2Type;
            this.ItemList = items;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PropListVal, string>, Unit, string, string, PropListVal>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by element type name, then Ds2TypeName, then the item lists. The lists compare
        /// lexicographically, item by item, using TypedPropVal's ordering, and a list that is a
        /// strict prefix of another sorts first.
        /// </summary>
        public int CompareTo(PropListVal obj)
        {
            var this1 = this;
            if (this1 != null)
            {
                if (obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(this1.ElementTypeName, obj.ElementTypeName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num = string.CompareOrdinal(this1.Ds2TypeName, obj.Ds2TypeName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // Item comparison goes through F#'s default generic comparer, which applies
                    // TypedPropVal's field order to each pair of items.
                    return this1.ItemList.CompareTo(obj.ItemList, LanguagePrimitives.GenericComparer);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        public int CompareTo(object obj)
        {
            // Any other type makes the cast throw InvalidCastException.
            return this.CompareTo((PropListVal)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var this1 = this;
            var typedObj = (PropListVal)obj;
            if (this1 != null)
            {
                if (typedObj != null)
                {
                    int num = string.CompareOrdinal(this1.ElementTypeName, typedObj.ElementTypeName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num = string.CompareOrdinal(this1.Ds2TypeName, typedObj.Ds2TypeName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // Unlike the typed overload, this passes the caller's comparer on to the item
                    // comparison.
                    return this1.ItemList.CompareTo(typedObj.ItemList, comp);
                }
                return 1;
            }
            if (typedObj != null)
            {
                return -1;
            }

            return 0;
        }
    }

}
