/*
 * Defines immutable F# record types for ladder logic read from XGI XML: a parsed rung, a user
 * function block definition, and the equality members of a box call. Each type has structural
 * equality, ordering and hashing that walk its fields in a fixed order. The function objects that
 * follow form a pipeline. XgiElemConverter turns each XML element into an XgiElem and splits its
 * Coordinate into grid parts. Three selectors keep only one ElementTypeValue each and reshape the
 * kept elements to match the TermLookup, Coils and Boxes fields of XgiParsedRung. Small closures
 * then wrap scalar and string formatting functions.
 */
namespace Melronor.ArtifactScan;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Melronor.Core;
using Melronor.Ir;

public static partial class ArtifactScanVendor
{
    internal sealed partial class XgiBoxCall : IEquatable<XgiBoxCall>, IStructuralEquatable, IComparable<XgiBoxCall>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Compares fields in a fixed order and returns false at the first mismatch: ColValue,
        /// Row2, ColPropValue, IsNegated, then BoxType and Argument with the static ordinal
        /// string.Equals, where two nulls count as equal. The pin type lists are compared last.
        /// </summary>
        public bool Equals(XgiBoxCall obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.ColValue == obj.ColValue)
                    {
                        if (this.Row2 == obj.Row2)
                        {
                            if (this.ColPropValue == obj.ColPropValue)
                            {
                                if (this.IsNegated == obj.IsNegated)
                                {
                                    if (string.Equals(this.BoxType, obj.BoxType))
                                    {
                                        if (string.Equals(this.Argument, obj.Argument))
                                        {
                                            // Both pin lists of (string, string) pairs are
                                            // compared element by element with F# ER generic
                                            // equality. Lists of different length or order are
                                            // unequal. Out-pins are checked only once the in-pins
                                            // match.
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(this.InPinTypesValue, obj.InPinTypesValue))
                                            {
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(this.OutPinTypesValue, obj.OutPinTypesValue);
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

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Null and objects of any other type are unequal, because the as cast yields null for
        /// them. Otherwise the typed overload decides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            XgiBoxCall xgiBoxCall;
            if ((xgiBoxCall = obj as XgiBoxCall) != null)
            {
                return this.Equals(xgiBoxCall);
            }

            return false;
        }
    }

    /// <summary>
    /// Immutable record with four fields, set only in the constructor and exposed through getters.
    /// The last three fields match, element for element, the outputs of TermLookupSelector,
    /// CoilSelector and BoxCallSelector below.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class XgiParsedRung : IEquatable<XgiParsedRung>, IStructuralEquatable, IComparable<XgiParsedRung>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing field for Elements. Equality, hashing and ToString all read it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<XgiElem> rungElements;

        /// <summary>
        /// Keyed by an (int, int) pair. A map holds at most one string per key, unlike the lists
        /// beside it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpMap<Tuple<int, int>, string> termLookupMap;

        /// <summary>
        /// Triples of two ints and a text, the shape CoilSelector emits. List order is kept and
        /// duplicate entries are allowed.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<int, int, string>> coilList;

        /// <summary>
        /// Box calls whose equality is the field-by-field XgiBoxCall.Equals shown above.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<XgiBoxCall> boxList;

        /// <summary>
        /// The F# field index 0 fixes this property's place in the record's field order, which F#
        /// reflection and %A printing follow.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        internal FSharpList<XgiElem> Elements
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.rungElements;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        internal FSharpMap<Tuple<int, int>, string> TermLookup
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.termLookupMap;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        internal FSharpList<Tuple<int, int, string>> Coils
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.coilList;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        internal FSharpList<XgiBoxCall> Boxes
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.boxList;
            }
        }

        /// <summary>
        /// Stores the four references exactly as given, with no null checks. The F# lists and maps
        /// they hold are immutable, so callers cannot change a rung after it is built.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(XgiParsedRung))]
        internal XgiParsedRung(FSharpList<XgiElem> elements, FSharpMap<Tuple<int, int>, string> termLookup, FSharpList<Tuple<int, int, string>> coils, FSharpList<XgiBoxCall> boxes)
        {
            this.rungElements = elements;
            this.termLookupMap = termLookup;
            this.coilList = coils;
            this.boxList = boxes;
        }

        /// <summary>
        /// Uses F# "%+A" structured printing, which writes every field name and recurses into the
        /// lists and the map. For a rung with many elements the output gets long and costly to
        /// build.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XgiParsedRung, string>>(new PrintfFormat<FSharpFunc<XgiParsedRung, string>, Unit, string, string, XgiParsedRung>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Adds only null handling; the ordering itself is the result of ArtifactScanVendor.khq,
        /// called with a null third argument. Unlike XgiUserFbDef.CompareTo, a null obj is not
        /// caught here and goes straight to khq.
        /// </summary>
        public int CompareTo(XgiParsedRung obj)
        {
            if (this != null)
            {
                return ArtifactScanVendor.khq(this, obj, null);
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        public int CompareTo(object obj)
        {
            // The direct cast throws InvalidCastException for an object of another type. A null
            // casts to null and reaches the typed overload.
            return this.CompareTo((XgiParsedRung)obj);
        }

        /// <summary>
        /// Casts obj once, then hands khr the comparer, this, both the raw and the cast argument,
        /// and null. Any other type throws at the cast before khr runs.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            XgiParsedRung xgiParsedRung = (XgiParsedRung)obj;
            if (this != null)
            {
                return ArtifactScanVendor.khr(comp, this, obj, xgiParsedRung, null);
            }

            if ((XgiParsedRung)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds the field hashes in reverse declaration order, using the supplied comparer for
        /// each field. Every step sets num = -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num
        /// &gt;&gt; 2)), so the result depends on which field holds which value, not only on the
        /// set of values.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Starting from num = 0, both shifts are 0, so after this line num is -1640531527
                // + boxHash. The shifts matter only from the coils step onward.
                num = -1640531527 + (this.boxList.GetHashCode(comp) + (num << 6) + (num >> 2));
                num = -1640531527 + (this.coilList.GetHashCode(comp) + (num << 6) + (num >> 2));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<Tuple<int, int>, string>>(comp, this.termLookupMap) + (num << 6) + (num >> 2));
                return -1640531527 + (this.rungElements.GetHashCode(comp) + (num << 6) + (num >> 2));
            }

            return 0;
        }

        /// <summary>
        /// Hashes with LanguagePrimitives.GenericEqualityComparer through the comparer overload, so
        /// both hash paths share one mixing routine.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares fields in declaration order, elements, term map, coils, then boxes, with the
        /// given comparer, and stops at the first mismatch. The lists use their own comparer-aware
        /// Equals, and the map goes through generic equality with the same comparer.
        /// </summary>
        internal bool Equals(XgiParsedRung obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    FSharpList<XgiElem> fSharpList = this.rungElements;
                    FSharpList<XgiElem> fSharpList2 = obj.rungElements;
                    if (fSharpList.Equals(fSharpList2, comp))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<Tuple<int, int>, string>>(comp, this.termLookupMap, obj.termLookupMap))
                        {
                            FSharpList<Tuple<int, int, string>> fSharpList3 = this.coilList;
                            FSharpList<Tuple<int, int, string>> fSharpList4 = obj.coilList;
                            if (fSharpList3.Equals(fSharpList4, comp))
                            {
                                FSharpList<XgiBoxCall> fSharpList5 = this.boxList;
                                FSharpList<XgiBoxCall> fSharpList6 = obj.boxList;
                                return fSharpList5.Equals(fSharpList6, comp);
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

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            // The as cast on this always yields this. Only the obj cast can fail, and a null or
            // foreign obj gives false.
            XgiParsedRung xgiParsedRung = this as XgiParsedRung;
            XgiParsedRung xgiParsedRung2;
            if ((xgiParsedRung2 = obj as XgiParsedRung) != null)
            {
                return xgiParsedRung.Equals(xgiParsedRung2, comp);
            }

            return false;
        }

        /// <summary>
        /// Same field order as the comparer overload, but each field is checked with F# ER generic
        /// equality instead of a supplied comparer.
        /// </summary>
        public bool Equals(XgiParsedRung obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<XgiElem>>(this.rungElements, obj.rungElements))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<Tuple<int, int>, string>>(this.termLookupMap, obj.termLookupMap))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<int, int, string>>>(this.coilList, obj.coilList))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<XgiBoxCall>>(this.boxList, obj.boxList);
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

        /// <summary>
        /// Null and non-XgiParsedRung objects are unequal. A matching type goes to the typed
        /// ER-based overload.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            XgiParsedRung xgiParsedRung;
            if ((xgiParsedRung = obj as XgiParsedRung) != null)
            {
                return this.Equals(xgiParsedRung);
            }

            return false;
        }
    }

    /// <summary>
    /// Immutable record for a user function block: a name, three lists of (string, string,
    /// ScalarValue) triples for input, output and internal pins, and the block's parsed rungs.
    /// Equality and hashing cover all five fields, and ordering tries the name first.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class XgiUserFbDef : IEquatable<XgiUserFbDef>, IStructuralEquatable, IComparable<XgiUserFbDef>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing field for Name. It is compared ordinally in CompareTo and Equals, and it is the
        /// last field mixed into the hash.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string fbName3;

        /// <summary>
        /// Input pin triples. List order counts, so the same pins in another order make a
        /// definition unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string, ScalarValue>> inPinList;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string, ScalarValue>> outPinList;

        /// <summary>
        /// Internal variable triples. They have the same shape as the pin lists and take part in
        /// equality and hashing the same way.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string, ScalarValue>> internalList;

        /// <summary>
        /// Parsed rungs. Comparing two definitions compares these lists deeply through
        /// XgiParsedRung equality.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<XgiParsedRung> rungList;

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        internal string Name
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.fbName3;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        internal FSharpList<Tuple<string, string, ScalarValue>> InPins
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.inPinList;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        internal FSharpList<Tuple<string, string, ScalarValue>> OutPins
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.outPinList;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        internal FSharpList<Tuple<string, string, ScalarValue>> Internals
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.internalList;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        internal FSharpList<XgiParsedRung> Rungs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.rungList;
            }
        }

        /// <summary>
        /// Stores the five references as given. There is no validation, so a null name is kept and
        /// later hashes as 0.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(XgiUserFbDef))]
        internal XgiUserFbDef(string name, FSharpList<Tuple<string, string, ScalarValue>> inPins, FSharpList<Tuple<string, string, ScalarValue>> outPins, FSharpList<Tuple<string, string, ScalarValue>> internals, FSharpList<XgiParsedRung> rungs)
        {
            this.fbName3 = name;
            this.inPinList = inPins;
            this.outPinList = outPins;
            this.internalList = internals;
            this.rungList = rungs;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XgiUserFbDef, string>>(new PrintfFormat<FSharpFunc<XgiUserFbDef, string>, Unit, string, string, XgiUserFbDef>("%+A")).Invoke(this);
        }

        /// <summary>
        /// The ordinal name comparison decides unless the names are equal, and its raw result is
        /// returned, which can be any negative or positive number, not just -1 or 1. A null obj
        /// against a non-null this gives 1. On a name tie the result of ArtifactScanVendor.khs is
        /// returned.
        /// </summary>
        public int CompareTo(XgiUserFbDef obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Compares by character code and ignores culture. For example, "B" (code 66)
                    // sorts before "a" (code 97). A null name sorts before any non-null name.
                    int num = string.CompareOrdinal(this.fbName3, obj.fbName3);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    return ArtifactScanVendor.khs(this, obj, null);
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
            return this.CompareTo((XgiUserFbDef)obj);
        }

        /// <summary>
        /// Here only a negative name comparison returns early. A zero or positive num is passed on
        /// to kht together with the comparer, and kht's result is returned. Objects of another type
        /// throw at the cast.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            XgiUserFbDef xgiUserFbDef = (XgiUserFbDef)obj;
            if (this != null)
            {
                if ((XgiUserFbDef)obj != null)
                {
                    int num = string.CompareOrdinal(this.fbName3, xgiUserFbDef.fbName3);
                    if (num < 0)
                    {
                        return num;
                    }

                    return ArtifactScanVendor.kht(comp, this, xgiUserFbDef, num, null);
                }

                return 1;
            }

            if ((XgiUserFbDef)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Mixes rungs, internals, out-pins and in-pins in that order with the supplied comparer,
        /// then the name last. It uses the same formula as XgiParsedRung: each step adds
        /// -1640531527 to the field hash plus num &lt;&lt; 6 and num &gt;&gt; 2.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (this.rungList.GetHashCode(comp) + (num << 6) + (num >> 2));
                num = -1640531527 + (this.internalList.GetHashCode(comp) + (num << 6) + (num >> 2));
                num = -1640531527 + (this.outPinList.GetHashCode(comp) + (num << 6) + (num >> 2));
                num = -1640531527 + (this.inPinList.GetHashCode(comp) + (num << 6) + (num >> 2));
                // The name is hashed with string.GetHashCode rather than the comparer, and a null
                // name adds 0.
                return -1640531527 + ((this.fbName3 == null ? 0 : this.fbName3.GetHashCode()) + (num << 6) + (num >> 2));
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the name first with the static ordinal string.Equals, where two nulls are equal.
        /// Then it checks in-pins, out-pins, internals and rungs with the supplied comparer, and
        /// returns false at the first difference. The one local pair is reused for all three pin
        /// lists because they share a type.
        /// </summary>
        internal bool Equals(XgiUserFbDef obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.fbName3, obj.fbName3))
                    {
                        FSharpList<Tuple<string, string, ScalarValue>> fSharpList = this.inPinList;
                        FSharpList<Tuple<string, string, ScalarValue>> fSharpList2 = obj.inPinList;
                        if (fSharpList.Equals(fSharpList2, comp))
                        {
                            fSharpList = this.outPinList;
                            fSharpList2 = obj.outPinList;
                            if (fSharpList.Equals(fSharpList2, comp))
                            {
                                fSharpList = this.internalList;
                                fSharpList2 = obj.internalList;
                                if (fSharpList.Equals(fSharpList2, comp))
                                {
                                    FSharpList<XgiParsedRung> fSharpList3 = this.rungList;
                                    FSharpList<XgiParsedRung> fSharpList4 = obj.rungList;
                                    return fSharpList3.Equals(fSharpList4, comp);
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

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            // The as cast on this always yields this. A null or foreign obj gives false before any
            // field is checked.
            XgiUserFbDef xgiUserFbDef = this as XgiUserFbDef;
            XgiUserFbDef xgiUserFbDef2;
            if ((xgiUserFbDef2 = obj as XgiUserFbDef) != null)
            {
                return xgiUserFbDef.Equals(xgiUserFbDef2, comp);
            }

            return false;
        }

        /// <summary>
        /// Same field order as the comparer overload: an ordinal name check, then F# ER generic
        /// equality on each list.
        /// </summary>
        public bool Equals(XgiUserFbDef obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.fbName3, obj.fbName3))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, ScalarValue>>>(this.inPinList, obj.inPinList))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, ScalarValue>>>(this.outPinList, obj.outPinList))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, ScalarValue>>>(this.internalList, obj.internalList))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<XgiParsedRung>>(this.rungList, obj.rungList);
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

        /// <summary>
        /// Null and non-XgiUserFbDef objects are unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            XgiUserFbDef xgiUserFbDef;
            if ((xgiUserFbDef = obj as XgiUserFbDef) != null)
            {
                return this.Equals(xgiUserFbDef);
            }

            return false;
        }
    }

    /// <summary>
    /// F# function object that turns one XML element into an XgiElem. It is stateless and shared
    /// through Instance, so callers can map it over many elements.
    /// </summary>
    [global::System.Serializable]
    internal sealed class XgiElemConverter : FSharpFunc<XElement, XgiElem>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal XgiElemConverter()
        {
        }

        public override XgiElem Invoke(XElement e)
        {
            // The "1" default applies only when xAttr yields null for an absent attribute. Text
            // that is present but not a number makes ParseInt32 throw instead of falling back to
            // the default.
            int coordinate = LanguagePrimitives.ParseInt32(xAttr(e, "Coordinate")?.Value ?? "1");

            // A missing ElementType attribute becomes 63, which matches none of the type codes the
            // selectors below test, so no selector picks such an element.
            int num = LanguagePrimitives.ParseInt32(xAttr(e, "ElementType")?.Value ?? "63");
            // Turns the 1-based Coordinate into a 0-based index, splits it into 1024-wide blocks,
            // then splits the offset within a block by 3. For example, Coordinate 2055 gives index
            // 2054, block 2, offset 6, quotient 2 and remainder 0. Coordinate 1 gives all zeros.
            int num2 = coordinate - 1;
            int range = num2 / 1024;
            int num3 = num2 % 1024;
            // Keeps the original coordinate as the first argument and passes the Param attribute
            // result unchanged. It uses the element's concatenated text with whitespace trimmed.
            // Because C# division truncates toward zero, Coordinate 0 gives index -1, block 0,
            // offset -1, quotient 0 and remainder -1.
            return new XgiElem(coordinate, num3 / 3, range, num3 % 3, num, xAttr(e, "Param"), e.Value.Trim());
        }

        internal static readonly XgiElemConverter Instance = new XgiElemConverter();
    }

    /// <summary>
    /// Chooser-style function. It returns Some only for elements whose ElementTypeValue is 70, and
    /// null, which is F# None, for the rest.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TermLookupSelector : FSharpFunc<XgiElem, FSharpOption<Tuple<Tuple<int, int>, string>>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TermLookupSelector()
        {
        }

        public override FSharpOption<Tuple<Tuple<int, int>, string>> Invoke(XgiElem e)
        {
            if (e.ElementTypeValue == 70)
            {
                // Key (ColValue, RowValue) with TextValue as the value. This is the entry shape of
                // XgiParsedRung.TermLookup.
                return FSharpOption<Tuple<Tuple<int, int>, string>>.Some(new Tuple<Tuple<int, int>, string>(new Tuple<int, int>(e.ColValue, e.RowValue), e.TextValue));
            }

            return null;
        }

        internal static readonly TermLookupSelector Instance = new TermLookupSelector();
    }

    /// <summary>
    /// Chooser-style function that keeps only elements with ElementTypeValue 14 and returns null,
    /// which is None, for all others.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CoilSelector : FSharpFunc<XgiElem, FSharpOption<Tuple<int, int, string>>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CoilSelector()
        {
        }

        public override FSharpOption<Tuple<int, int, string>> Invoke(XgiElem e)
        {
            if (e.ElementTypeValue == 14)
            {
                // Yields a (ColValue, RowValue, TextValue) triple, the element shape of
                // XgiParsedRung.Coils.
                return FSharpOption<Tuple<int, int, string>>.Some(new Tuple<int, int, string>(e.ColValue, e.RowValue, e.TextValue));
            }

            return null;
        }

        internal static readonly CoilSelector Instance = new CoilSelector();
    }

    /// <summary>
    /// Chooser-style function that keeps only elements with ElementTypeValue 102 and turns each one
    /// into an XgiBoxCall through parseXgiBoxParam.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoxCallSelector : FSharpFunc<XgiElem, FSharpOption<XgiBoxCall>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoxCallSelector()
        {
        }

        public override FSharpOption<XgiBoxCall> Invoke(XgiElem e)
        {
            if (e.ElementTypeValue == 102)
            {
                int bank = e.ColValue;
                int offset = e.RowValue;
                string text = e.TextValue;
                FSharpOption<string> paramOpt = e.ParamOptValue;
                // A missing Param (None) and a Some holding null both become the empty string, so
                // parseXgiBoxParam never receives null for it.
                string text2 = ((paramOpt?.Value) ?? "");
                // Passes the column, row and text through unchanged and wraps the result in Some.
                // Any exception from parseXgiBoxParam propagates to the caller of Invoke.
                return FSharpOption<XgiBoxCall>.Some(parseXgiBoxParam(bank, offset, text, text2));
            }

            return null;
        }

        internal static readonly BoxCallSelector Instance = new BoxCallSelector();
    }

    /// <summary>
    /// Forwards every call to Inner and returns its result unchanged. Inner is a public,
    /// non-readonly field, so reassigning it changes the behavior of closures already handed out.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ScalarFormatClosure : FSharpFunc<ScalarValue, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<ScalarValue, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ScalarFormatClosure(FSharpFunc<ScalarValue, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(ScalarValue value)
        {
            return this.Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Curried formatter in two steps: a string picks a ScalarValue-to-string function, which is
    /// then applied to values.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ScalarFormatFactory : FSharpFunc<string, FSharpFunc<ScalarValue, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<ScalarValue, string>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ScalarFormatFactory(FSharpFunc<string, FSharpFunc<ScalarValue, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<ScalarValue, string> Invoke(string text)
        {
            // Calls Inner once per Invoke and wraps its result in a new ScalarFormatClosure. Two
            // calls with the same text therefore return distinct wrapper objects, even if Inner
            // returns the same function.
            FSharpFunc<ScalarValue, string> formatter = this.Inner.Invoke(text);
            return new ScalarFormatClosure(formatter);
        }
    }

    [global::System.Serializable]
    internal sealed partial class StringFuncAdapter : FSharpFunc<string, string>
    {
        /// <summary>
        /// The wrapped string-to-string function. It is public and not readonly, so it can be
        /// replaced after construction.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
    }
}
