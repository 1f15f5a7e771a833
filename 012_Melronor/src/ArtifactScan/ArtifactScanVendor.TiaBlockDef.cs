/*
 * Holds a block definition as an immutable record: a name, three lists of (string, string,
 * ScalarValue) triples, a list of string pairs and a list of TiaFlgNetUnit values. It gives both
 * TiaBlockDef and TiaFlgNetUnit structural equality, hashing and ordering over their fields.
 * Ordering checks fields one at a time and stops at the first difference. The rest of the file is
 * small FSharpFunc function objects: selectors that read an XElement's Name attribute through
 * xAttr, a test for the name SrcType, a parser from text to a TiaWireSrc identifier, and mappers
 * from dictionary entries to F# tuples and lists. FormatInvoker wraps each function that a curried
 * int-then-string function returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanVendor
    {
        /// <summary>
        /// The CompilationMapping attribute marks this class as an F# record type for FSharp.Core
        /// reflection, so printing with %A and other reflection-based helpers treat it as a record.
        /// All six fields are readonly and set only in the constructor, so an instance never
        /// changes after it is built.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class TiaBlockDef : IEquatable<TiaBlockDef>, IStructuralEquatable, IComparable<TiaBlockDef>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string BlockName;

            /// <summary>
            /// Inputs, outputs and statics share the element type, a triple of two strings and a
            /// ScalarValue. Equality and ordering compare these triples structurally, element by
            /// element.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string, ScalarValue>> InputPins;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string, ScalarValue>> OutputPins;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string, ScalarValue>> StaticValues;

            /// <summary>
            /// Pairs of strings with no value part. They take part in equality and hashing like the
            /// other lists.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string>> SubInstanceRefs;

            /// <summary>
            /// Each unit brings its own structural equality and ordering, defined further down,
            /// into this record's comparisons.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<TiaFlgNetUnit> UnitItems;

            /// <summary>
            /// The number in CompilationMapping gives this property's position among the record
            /// fields, 0 to 5 in constructor order. F# reflection uses that position to rebuild and
            /// print the record.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string Name
            {
                [DebuggerNonUserCode]
                get
                {
                    return BlockName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal FSharpList<Tuple<string, string, ScalarValue>> Inputs
            {
                [DebuggerNonUserCode]
                get
                {
                    return InputPins;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpList<Tuple<string, string, ScalarValue>> Outputs
            {
                [DebuggerNonUserCode]
                get
                {
                    return OutputPins;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal FSharpList<Tuple<string, string, ScalarValue>> Statics
            {
                [DebuggerNonUserCode]
                get
                {
                    return StaticValues;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal FSharpList<Tuple<string, string>> SubInstances
            {
                [DebuggerNonUserCode]
                get
                {
                    return SubInstanceRefs;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            internal FSharpList<TiaFlgNetUnit> Units
            {
                [DebuggerNonUserCode]
                get
                {
                    return UnitItems;
                }
            }

            /// <summary>
            /// DynamicDependency keeps all public and non-public fields and properties of
            /// TiaBlockDef whenever this constructor is kept, so trimming cannot remove members
            /// that reflection-based printing and comparison read.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaBlockDef))]
            internal TiaBlockDef(string name, FSharpList<Tuple<string, string, ScalarValue>> inputs, FSharpList<Tuple<string, string, ScalarValue>> outputs, FSharpList<Tuple<string, string, ScalarValue>> statics, FSharpList<Tuple<string, string>> subInstances, FSharpList<TiaFlgNetUnit> units)
            {
                BlockName = name;
                InputPins = inputs;
                OutputPins = outputs;
                StaticValues = statics;
                SubInstanceRefs = subInstances;
                UnitItems = units;
            }

            /// <summary>
            /// %+A prints the record structurally through FSharpFunc-based formatting, including
            /// every field and the nested lists and units. The cost grows with the size of the
            /// lists.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TiaBlockDef, string>, Unit, string, string, TiaBlockDef>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by BlockName first and by InputPins second, returning the first non-zero
            /// result. When both tie, the call to khz with both records decides the rest. Any
            /// non-null record sorts after null.
            /// </summary>
            public int CompareTo(TiaBlockDef obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // CompareOrdinal compares UTF-16 code units with no culture rules, so
                        // upper case sorts first. For example, "Motor" against "motor" compares
                        // 'M' (77) with 'm' (109) and gives a negative result. A null name sorts
                        // before any non-null name.
                        int result = string.CompareOrdinal(BlockName, obj.BlockName);
                        if (result < 0)
                        {
                            return result;
                        }
                        if (result > 0)
                        {
                            return result;
                        }
                        IComparer genericComparer = LanguagePrimitives.GenericComparer;
                        // F# list comparison is lexicographic: elements are compared pairwise, and
                        // a list that is a prefix of the other sorts first. Each tuple element is
                        // compared with the generic comparer, so a ScalarValue uses its own
                        // ordering.
                        int result2 = InputPins.CompareTo(obj.InputPins, genericComparer);
                        if (result2 < 0)
                        {
                            return result2;
                        }
                        if (result2 > 0)
                        {
                            return result2;
                        }
                        // Only reached when BlockName and InputPins are both equal. Everything
                        // that separates two such records comes from khz.
                        return khz(this, obj, null);
                    }
                    // A non-null instance against a null argument is treated as greater, matching
                    // the -1 returned in the mirror case below.
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The cast throws InvalidCastException for an object of another type. A null argument
            /// passes the cast and yields 1.
            /// </summary>
            int IComparable.CompareTo(object obj)
            {
                return CompareTo((TiaBlockDef)obj);
            }

            /// <summary>
            /// Same order as the typed CompareTo, but the caller's comparer is used for the list
            /// elements instead of the generic comparer. A negative list result returns at once;
            /// otherwise kia receives the comparer, both records and the list result and produces
            /// the answer.
            /// </summary>
            int IStructuralComparable.CompareTo(object obj, IComparer comp)
            {
                TiaBlockDef tiaBlockDef = (TiaBlockDef)obj;
                if (this != null)
                {
                    if ((TiaBlockDef)obj != null)
                    {
                        int result = string.CompareOrdinal(BlockName, tiaBlockDef.BlockName);
                        if (result < 0)
                        {
                            return result;
                        }
                        if (result > 0)
                        {
                            return result;
                        }
                        int result2 = InputPins.CompareTo(tiaBlockDef.InputPins, comp);
                        if (result2 < 0)
                        {
                            return result2;
                        }
                        return kia(comp, this, tiaBlockDef, result2, null);
                    }
                    return 1;
                }
                if ((TiaBlockDef)obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Folds the six field hashes into one value, from UnitItems up to BlockName, in the
            /// reverse of declaration order. Each step adds the fixed constant, the field hash, num
            /// shifted left by 6 and num shifted right by 2. Arithmetic wraps in C#'s default
            /// unchecked context instead of throwing. Example: starting from num 0, a UnitItems
            /// hash of 5 gives -1640531527 + 5 = -1640531522 after the first step.
            /// </summary>
            int IStructuralEquatable.GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    // The list hashes use the comparer passed in, so one comparer's notion of
                    // equality holds through every nested tuple and unit.
                    num = -1640531527 + (UnitItems.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (SubInstanceRefs.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (StaticValues.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (OutputPins.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (InputPins.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    int num2 = -1640531527;
                    string obj = BlockName;
                    int num3;
                    // A null name adds 0 instead of throwing, so a record with no name still
                    // hashes.
                    if (obj == null)
                    {
                        num3 = 0;
                    }
                    else
                    {
                        object obj2 = obj;
                        num3 = ((object)obj2).GetHashCode();
                    }
                    num = num2 + (num3 + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            [SpecialName]
            [DebuggerHidden]
            public sealed override int GetHashCode()
            {
                // Hashes with the generic equality comparer, which matches the structural Equals
                // below. Records that are equal on all six fields therefore get the same hash, and
                // the type is usable as a dictionary key or set member.
                return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Comparer-aware equality. The field-by-field work is done by EqualsTiaBlockDef with
            /// this record, the other record and the comparer.
            /// </summary>
            internal bool Equals(TiaBlockDef obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    return EqualsTiaBlockDef(this, obj, comp, null);
                }
                return obj == null;
            }

            /// <summary>
            /// An argument that is null or not a TiaBlockDef gives false without consulting the
            /// comparer.
            /// </summary>
            [SpecialName]
            bool IStructuralEquatable.Equals(object obj, IEqualityComparer comp)
            {
                TiaBlockDef tiaBlockDef = obj as TiaBlockDef;
                if (tiaBlockDef != null)
                {
                    return Equals(tiaBlockDef, comp);
                }
                return false;
            }

            /// <summary>
            /// Checks fields in declaration order and returns false at the first mismatch. The
            /// lists use F# structural list equality, so two lists are equal only when they have
            /// the same length and equal elements at every position.
            /// </summary>
            public bool Equals(TiaBlockDef obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // string.Equals is ordinal and case-sensitive, and it treats two null
                        // names as equal.
                        if (string.Equals(BlockName, obj.BlockName))
                        {
                            if (InputPins.Equals(obj.InputPins))
                            {
                                if (OutputPins.Equals(obj.OutputPins))
                                {
                                    if (StaticValues.Equals(obj.StaticValues))
                                    {
                                        if (SubInstanceRefs.Equals(obj.SubInstanceRefs))
                                        {
                                            return UnitItems.Equals(obj.UnitItems);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            [SpecialName]
            [DebuggerHidden]
            public sealed override bool Equals(object obj)
            {
                // The as-cast turns an object of another type into null, and Equals(null) on a
                // live instance returns false.
                return Equals(obj as TiaBlockDef);
            }
        }

        internal sealed partial class TiaFlgNetUnit : IEquatable<TiaFlgNetUnit>, IStructuralEquatable, IComparable<TiaFlgNetUnit>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Orders units by AccessSpecs, then PartList, then PinSourceMap, then IdentSinkMap,
            /// returning the first non-zero result. If all four tie, the result is 0, so this order
            /// agrees with the four-field Equals below.
            /// </summary>
            public int CompareTo(TiaFlgNetUnit obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // The generic comparer handles any F# structural type, such as maps,
                        // tuples, unions and records, by their own comparison rules.
                        int result = LanguagePrimitives.GenericComparer.Compare(AccessSpecs, obj.AccessSpecs);
                        if (result < 0)
                        {
                            return result;
                        }
                        if (result > 0)
                        {
                            return result;
                        }
                        // PartList is an F# list of TiaPartSpec and is compared lexicographically,
                        // element by element.
                        int result2 = PartList.CompareTo(obj.PartList, LanguagePrimitives.GenericComparer);
                        if (result2 < 0)
                        {
                            return result2;
                        }
                        if (result2 > 0)
                        {
                            return result2;
                        }
                        int result3 = LanguagePrimitives.GenericComparer.Compare(PinSourceMap, obj.PinSourceMap);
                        if (result3 < 0)
                        {
                            return result3;
                        }
                        if (result3 > 0)
                        {
                            return result3;
                        }
                        return LanguagePrimitives.GenericComparer.Compare(IdentSinkMap, obj.IdentSinkMap);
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
            /// Throws InvalidCastException for a foreign type. Null casts through and sorts below
            /// this instance.
            /// </summary>
            int IComparable.CompareTo(object obj)
            {
                return CompareTo((TiaFlgNetUnit)obj);
            }

            /// <summary>
            /// Mirrors the typed CompareTo, but routes every field comparison through the supplied
            /// comparer, so custom orderings reach nested values.
            /// </summary>
            int IStructuralComparable.CompareTo(object obj, IComparer comp)
            {
                TiaFlgNetUnit tiaFlgNetUnit = (TiaFlgNetUnit)obj;
                if (this != null)
                {
                    if ((TiaFlgNetUnit)obj != null)
                    {
                        int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, AccessSpecs, tiaFlgNetUnit.AccessSpecs);
                        if (result < 0)
                        {
                            return result;
                        }
                        if (result > 0)
                        {
                            return result;
                        }
                        int result2 = PartList.CompareTo(tiaFlgNetUnit.PartList, comp);
                        if (result2 < 0)
                        {
                            return result2;
                        }
                        if (result2 > 0)
                        {
                            return result2;
                        }
                        int result3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, PinSourceMap, tiaFlgNetUnit.PinSourceMap);
                        if (result3 < 0)
                        {
                            return result3;
                        }
                        if (result3 > 0)
                        {
                            return result3;
                        }
                        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, IdentSinkMap, tiaFlgNetUnit.IdentSinkMap);
                    }
                    return 1;
                }
                if ((TiaFlgNetUnit)obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Hashes the four fields from IdentSinkMap back to AccessSpecs with the same
            /// shift-and-add step as TiaBlockDef. Because every field takes part, units that are
            /// equal under the comparer hash alike.
            /// </summary>
            int IStructuralEquatable.GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, IdentSinkMap) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, PinSourceMap) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (PartList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, AccessSpecs) + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            [SpecialName]
            [DebuggerHidden]
            public sealed override int GetHashCode()
            {
                return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the four fields in the same order as CompareTo, all through the given
            /// comparer, and stops at the first mismatch. A null argument gives false.
            /// </summary>
            internal bool Equals(TiaFlgNetUnit obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, AccessSpecs, obj.AccessSpecs))
                        {
                            FSharpList<TiaPartSpec> fSharpList = PartList;
                            FSharpList<TiaPartSpec> other = obj.PartList;
                            if (fSharpList.Equals(other, comp))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, PinSourceMap, obj.PinSourceMap))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, IdentSinkMap, obj.IdentSinkMap);
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            [SpecialName]
            bool IStructuralEquatable.Equals(object obj, IEqualityComparer comp)
            {
                // A null argument or an object of another type gives false before any field is
                // compared.
                TiaFlgNetUnit tiaFlgNetUnit = obj as TiaFlgNetUnit;
                if (tiaFlgNetUnit != null)
                {
                    return Equals(tiaFlgNetUnit, comp);
                }
                return false;
            }

            /// <summary>
            /// Comparer-free equality that calls each field's own Equals. For the F# list and other
            /// structural fields this means structural equality.
            /// </summary>
            public bool Equals(TiaFlgNetUnit obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (AccessSpecs.Equals(obj.AccessSpecs))
                        {
                            if (PartList.Equals(obj.PartList))
                            {
                                if (PinSourceMap.Equals(obj.PinSourceMap))
                                {
                                    return IdentSinkMap.Equals(obj.IdentSinkMap);
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            [SpecialName]
            [DebuggerHidden]
            public sealed override bool Equals(object obj)
            {
                // Unlike TiaBlockDef, the type test is done here before delegating, so a null or
                // foreign object returns false straight away.
                TiaFlgNetUnit tiaFlgNetUnit = obj as TiaFlgNetUnit;
                if (tiaFlgNetUnit != null)
                {
                    return Equals(tiaFlgNetUnit);
                }
                return false;
            }
        }

        /// <summary>
        /// Stateless, so one static Instance is shared. The Name attribute value comes back as an
        /// option from xAttr.
        /// </summary>
        [Serializable]
        internal sealed class ElementNameSelector : FSharpFunc<XElement, FSharpOption<string>>
        {
            internal static readonly ElementNameSelector Instance = new ElementNameSelector();

            [DebuggerNonUserCode]
            internal ElementNameSelector()
            {
            }

            public override FSharpOption<string> Invoke(XElement c)
            {
                return xAttr(c, "Name");
            }
        }

        /// <summary>
        /// Same behaviour as ElementNameSelector, reading the Name attribute through xAttr.
        /// </summary>
        [Serializable]
        internal sealed class NameAttributeSelector : FSharpFunc<XElement, FSharpOption<string>>
        {
            internal static readonly NameAttributeSelector Instance = new NameAttributeSelector();

            [DebuggerNonUserCode]
            internal NameAttributeSelector()
            {
            }

            public override FSharpOption<string> Invoke(XElement n)
            {
                return xAttr(n, "Name");
            }
        }

        /// <summary>
        /// Matches elements whose Name attribute, read through xAttr, equals the text SrcType.
        /// </summary>
        [Serializable]
        internal sealed class SrcTypeAttributeTest : FSharpFunc<XElement, bool>
        {
            internal static readonly SrcTypeAttributeTest Instance = new SrcTypeAttributeTest();

            [DebuggerNonUserCode]
            internal SrcTypeAttributeTest()
            {
            }

            public override bool Invoke(XElement tv)
            {
                // Structural equality of options: the result is true only for Some "SrcType", and
                // is false for None or any other name. The match is case-sensitive.
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(xAttr(tv, "Name"), FSharpOption<string>.Some("SrcType"));
            }
        }

        /// <summary>
        /// Another shared selector returning xAttr's option for the Name attribute.
        /// </summary>
        [Serializable]
        internal sealed class ElementNameGetter : FSharpFunc<XElement, FSharpOption<string>>
        {
            internal static readonly ElementNameGetter Instance = new ElementNameGetter();

            [DebuggerNonUserCode]
            internal ElementNameGetter()
            {
            }

            public override FSharpOption<string> Invoke(XElement c)
            {
                return xAttr(c, "Name");
            }
        }

        /// <summary>
        /// Turns text into a TiaWireSrc identifier. For example, "12" gives WIdent 12.
        /// </summary>
        [Serializable]
        internal sealed class WireSourceFactory : FSharpFunc<string, TiaWireSrc>
        {
            internal static readonly WireSourceFactory Instance = new WireSourceFactory();

            [DebuggerNonUserCode]
            internal WireSourceFactory()
            {
            }

            public override TiaWireSrc Invoke(string x)
            {
                // ParseInt32 throws on text that is not an integer or does not fit in 32 bits, so
                // a malformed identifier stops the caller instead of producing a default.
                return TiaWireSrc.NewWIdent(LanguagePrimitives.ParseInt32(x));
            }
        }

        /// <summary>
        /// Turns a dictionary entry into an F# tuple of key and value, keeping both as they are, so
        /// dictionary contents can feed F# list or map functions.
        /// </summary>
        [Serializable]
        internal sealed class AccessSpecEntryToTuple : FSharpFunc<KeyValuePair<int, TiaAccessSpec>, Tuple<int, TiaAccessSpec>>
        {
            internal static readonly AccessSpecEntryToTuple Instance = new AccessSpecEntryToTuple();

            [DebuggerNonUserCode]
            internal AccessSpecEntryToTuple()
            {
            }

            public override Tuple<int, TiaAccessSpec> Invoke(KeyValuePair<int, TiaAccessSpec> kv)
            {
                return new Tuple<int, TiaAccessSpec>(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// The key stays a tuple of an int and a string, and the value passes through unchanged.
        /// </summary>
        [Serializable]
        internal sealed class WireSourcePairMapper : FSharpFunc<KeyValuePair<Tuple<int, string>, TiaWireSrc>, Tuple<Tuple<int, string>, TiaWireSrc>>
        {
            internal static readonly WireSourcePairMapper Instance = new WireSourcePairMapper();

            [DebuggerNonUserCode]
            internal WireSourcePairMapper()
            {
            }

            public override Tuple<Tuple<int, string>, TiaWireSrc> Invoke(KeyValuePair<Tuple<int, string>, TiaWireSrc> kv)
            {
                return new Tuple<Tuple<int, string>, TiaWireSrc>(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// Converts each entry's mutable List&lt;int&gt; into an immutable F# list alongside its
        /// key.
        /// </summary>
        [Serializable]
        internal sealed class SinkListPairMapper : FSharpFunc<KeyValuePair<Tuple<int, string>, List<int>>, Tuple<Tuple<int, string>, FSharpList<int>>>
        {
            internal static readonly SinkListPairMapper Instance = new SinkListPairMapper();

            [DebuggerNonUserCode]
            internal SinkListPairMapper()
            {
            }

            public override Tuple<Tuple<int, string>, FSharpList<int>> Invoke(KeyValuePair<Tuple<int, string>, List<int>> kv)
            {
                // SeqModule.ToList builds a new list in the same order, so later changes to the
                // source List<int> do not reach the returned tuple.
                return new Tuple<Tuple<int, string>, FSharpList<int>>(kv.Key, SeqModule.ToList(kv.Value));
            }
        }

        /// <summary>
        /// Forwards every call to InnerFunc unchanged. Its only job is to hand out a fresh
        /// FSharpFunc object around the function it wraps.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncAdapter2 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCode]
            internal StringFuncAdapter2(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Wraps a curried function that takes an int and then a string. Applying the int gives
        /// back a string-to-string function, which is then wrapped.
        /// </summary>
        [Serializable]
        internal sealed class FormatInvoker : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> OuterFunc;

            [DebuggerNonUserCode]
            internal FormatInvoker(FSharpFunc<int, FSharpFunc<string, string>> outerFunc)
            {
                this.OuterFunc = outerFunc;
            }

            public override FSharpFunc<string, string> Invoke(int index)
            {
                // OuterFunc runs once per call. A new StringFuncAdapter2 is created every time,
                // even for the same index.
                FSharpFunc<string, string> innerFunc = OuterFunc.Invoke(index);
                return new StringFuncAdapter2(innerFunc);
            }
        }
    }
}
