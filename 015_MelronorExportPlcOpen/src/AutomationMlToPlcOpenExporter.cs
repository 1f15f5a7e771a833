/*
 * Describes two immutable records: a placed group of drawing primitives with its bounds and DOM
 * attributes, and a numbered sheet that holds such groups, connectors, chart ids and an ISO 7200
 * title spec. Both implement F# structural equality, ordering and hashing by hand. Each checks
 * fields one at a time in a fixed order and stops at the first difference. The group type does all
 * of this work inline. The sheet type compares its number and id inline and passes the remaining
 * work to helpers in ExportConstants.GrafcetComparers2. Values are set once through the
 * constructors and read through get-only properties.
 */
using System;
using System.Collections;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    /// <summary>
    /// One placed group: an id, a CSS class, ordered DOM attribute pairs, a bounding rectangle and
    /// the primitives drawn inside it, with value equality and ordering over all five fields.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class GrafcetPlacedGroup : IEquatable<GrafcetPlacedGroup>, IStructuralEquatable, IComparable<GrafcetPlacedGroup>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are internal and assigned only by the constructor, so code in the same
        /// assembly could reassign them, and that would change equality, ordering and hash results.
        /// </summary>
        internal string groupId;
        internal string cssClass;
        /// <summary>
        /// Attribute pairs are held as an ordered list, so two groups with the same pairs in a
        /// different order are neither equal nor tied when compared.
        /// </summary>
        internal FSharpList<Tuple<string, string>> domAttributes;
        internal GrafcetRectMm bounds;
        internal FSharpList<GrafcetPrimitive> primitives;

        public string GroupId => groupId;
        public string CssClass => cssClass;
        public FSharpList<Tuple<string, string>> DomAttributes => domAttributes;
        public GrafcetRectMm Bounds => bounds;
        public FSharpList<GrafcetPrimitive> Primitives => primitives;

        /// <summary>
        /// Stores the arguments as given, with no null checks; null strings still compare and hash,
        /// because CompareOrdinal orders null first and the hash counts null as zero.
        /// </summary>
        public GrafcetPlacedGroup(
            string groupId,
            string cssClass,
            FSharpList<Tuple<string, string>> domAttributes,
            GrafcetRectMm bounds,
            FSharpList<GrafcetPrimitive> primitives)
        {
            this.groupId = groupId;
            this.cssClass = cssClass;
            this.domAttributes = domAttributes;
            this.bounds = bounds;
            this.primitives = primitives;
        }

        /// <summary>
        /// The "%+A" format prints the record through F# structured formatting, with field names,
        /// so the output follows the nested lists and can be long.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GrafcetPlacedGroup, string>>(
            new PrintfFormat<FSharpFunc<GrafcetPlacedGroup, string>, Unit, string, string, GrafcetPlacedGroup>("%+A")).Invoke(this);

        /// <summary>
        /// Orders groups lexicographically by groupId, then cssClass, then domAttributes, then
        /// bounds, then primitives, and returns at the first nonzero result.
        /// </summary>
        public int CompareTo(GrafcetPlacedGroup? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // F#'s generic comparer is handed down so that the nested lists and the bounds
                    // compare structurally, element by element.
                    IComparer COMPARER = LanguagePrimitives.GenericComparer;
                    int c = string.CompareOrdinal(this.groupId, obj.groupId);
                    // The raw CompareOrdinal value is returned, so callers get the sign of the
                    // result, not only -1 or 1; "ab" against "b" gives a negative number.
                    if (c < 0) return c; else if (c > 0) return c;
                    c = string.CompareOrdinal(this.cssClass, obj.cssClass);
                    if (c < 0) return c; else if (c > 0) return c;
                    c = this.domAttributes.CompareTo((object)obj.domAttributes, COMPARER);
                    if (c < 0) return c; else if (c > 0) return c;
                    c = this.bounds.CompareTo((object)obj.bounds, COMPARER);
                    if (c < 0) return c; else if (c > 0) return c;
                    return this.primitives.CompareTo((object)obj.primitives, COMPARER);
                }
                else
                {
                    // A non-null group sorts after a null one.
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of any other type, while a null
        /// argument becomes a null group and yields 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((GrafcetPlacedGroup) obj);

        /// <summary>
        /// Same field order as the typed CompareTo, but the caller's comparer is passed to the
        /// lists and the bounds instead of the generic one.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var that = (GrafcetPlacedGroup)obj;
            if (this != null)
            {
                if ((GrafcetPlacedGroup) obj != null)
                {
                    int c = string.CompareOrdinal(this.groupId, that.groupId);
                    if (c < 0) return c; else if (c > 0) return c;
                    c = string.CompareOrdinal(this.cssClass, that.cssClass);
                    if (c < 0) return c; else if (c > 0) return c;
                    c = this.domAttributes.CompareTo((object)that.domAttributes, comp);
                    if (c < 0) return c; else if (c > 0) return c;
                    c = this.bounds.CompareTo((object)that.bounds, comp);
                    if (c < 0) return c; else if (c > 0) return c;
                    return this.primitives.CompareTo((object)that.primitives, comp);
                }
                else
                {
                    return 1;
                }
            }
            else if ((GrafcetPlacedGroup) obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Mixes the field hashes in reverse declaration order, from primitives back to groupId.
        /// Each step adds a fixed constant, the field hash and the running value shifted left by 6
        /// and right by 2.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                var hashResult = 0;
                // With hashResult at 0, the shifted terms are 0, so the first step gives
                // -1640531527 plus the primitives hash.
                hashResult = -1640531527 + (this.primitives.GetHashCode(comp) + ((hashResult << 6) + (hashResult >> 2)));
                hashResult = -1640531527 + (this.bounds.GetHashCode(comp) + ((hashResult << 6) + (hashResult >> 2)));
                hashResult = -1640531527 + (this.domAttributes.GetHashCode(comp) + ((hashResult << 6) + (hashResult >> 2)));
                // A null string counts as 0 here, which matches Equals treating two null strings
                // as equal.
                hashResult = -1640531527 + ((this.cssClass != null ? this.cssClass.GetHashCode() : 0) + ((hashResult << 6) + (hashResult >> 2)));
                hashResult = -1640531527 + ((this.groupId != null ? this.groupId.GetHashCode() : 0) + ((hashResult << 6) + (hashResult >> 2)));
                return hashResult;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so nested lists and bounds hash structurally, in
        /// line with structural Equals.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Compares the fields in declaration order and stops at the first mismatch; the strings
        /// use ordinal string equality, and the lists and bounds use the supplied comparer.
        /// </summary>
        public bool Equals(GrafcetPlacedGroup? obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(groupId, obj.groupId))
                    {
                        if (string.Equals(cssClass, obj.cssClass))
                        {
                            var res1 = domAttributes.Equals((object)obj.domAttributes, comp);
                            if (res1)
                            {
                                var res2 = bounds.Equals(obj.bounds, comp);
                                if (res2)
                                {
                                    return primitives.Equals((object)obj.primitives, comp);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj is null;
            }
        }

        /// <summary>
        /// Returns false for null or for any object that is not a GrafcetPlacedGroup before it
        /// delegates to the typed overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is GrafcetPlacedGroup ob && this.Equals(ob, comp);
        }

        /// <summary>
        /// Same field order as the comparer overload, but without a caller-supplied comparer; the
        /// lists go through F#'s equivalence-relation generic equality and the bounds through their
        /// own Equals.
        /// </summary>
        public bool Equals(GrafcetPlacedGroup? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(groupId, obj.groupId))
                    {
                        if (string.Equals(cssClass, obj.cssClass))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(this.domAttributes, obj.domAttributes))
                            {
                                var res2 = bounds.Equals(obj.bounds);
                                if (res2)
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<GrafcetPrimitive>>(this.primitives, obj.primitives);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj is null;
            }
        }

        /// <summary>
        /// The type test makes this false for null and for objects of other types.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is GrafcetPlacedGroup ob && this.Equals(ob);
    }

    /// <summary>
    /// One numbered sheet: its id, the chart ids it shows, a title, an ISO 7200 title spec, and the
    /// placed groups and connector ends drawn on it.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class GrafcetSheet : IEquatable<GrafcetSheet>, IStructuralEquatable, IComparable<GrafcetSheet>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The sheet number is the first sort key, so sheets order by number before any other field
        /// is looked at.
        /// </summary>
        internal int sheetNumber;
        internal string sheetId;
        internal FSharpList<string> chartIds;
        internal string title;
        internal Iso7200TitleSpec titleSpec;
        internal FSharpList<GrafcetPlacedGroup> groups;
        internal FSharpList<GrafcetConnectorEnd> connectors;

        public int SheetNumber => sheetNumber;
        public string SheetId => sheetId;
        public FSharpList<string> ChartIds => chartIds;
        public string Title => title;
        public Iso7200TitleSpec TitleSpec => titleSpec;
        public FSharpList<GrafcetPlacedGroup> Groups => groups;
        public FSharpList<GrafcetConnectorEnd> Connectors => connectors;

        public GrafcetSheet(
            int sheetNumber,
            string sheetId,
            FSharpList<string> chartIds,
            string title,
            Iso7200TitleSpec titleSpec,
            FSharpList<GrafcetPlacedGroup> groups,
            FSharpList<GrafcetConnectorEnd> connectors)
        {
            this.sheetNumber = sheetNumber;
            this.sheetId = sheetId;
            this.chartIds = chartIds;
            this.title = title;
            this.titleSpec = titleSpec;
            this.groups = groups;
            this.connectors = connectors;
        }

        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GrafcetSheet, string>>(
            new PrintfFormat<FSharpFunc<GrafcetSheet, string>, Unit, string, string, GrafcetSheet>("%+A")).Invoke(this);

        /// <summary>
        /// Compares sheetNumber, then sheetId by ordinal, then chartIds, and returns any negative
        /// result at once.
        /// </summary>
        public int CompareTo(GrafcetSheet? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    IComparer COMPARER = LanguagePrimitives.GenericComparer;
                    // Subtracts two 0-or-1 flags instead of the numbers themselves, so it cannot
                    // overflow; sheet 3 against sheet 7 gives 0 - 1 = -1.
                    var i = (this.sheetNumber > obj.sheetNumber ? 1 : 0) - (this.sheetNumber < obj.sheetNumber ? 1 : 0);
                    if (i < 0) return i; else if (i > 0) return i;
                    i = string.CompareOrdinal(this.sheetId, obj.sheetId);
                    if (i < 0) return i; else if (i > 0) return i;
                    i = this.chartIds.CompareTo((object)obj.chartIds, COMPARER);
                    // Only a negative chart-list result returns here. A zero or positive result is
                    // passed with both sheets to CompareSheetsWithCount, which gives the final
                    // answer.
                    if (i < 0) return i;
                    return global::ExportConstants.GrafcetComparers2.CompareSheetsWithCount(this, obj, i, null);
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// A null argument casts to null and yields 1; an object of another type throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((GrafcetSheet) obj);

        /// <summary>
        /// Compares sheetNumber and sheetId inline. All further ordering, including chartIds, is
        /// left to CompareSheetsWithComparer with the caller's comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var that = (GrafcetSheet)obj;
            if (this != null)
            {
                if ((GrafcetSheet) obj != null)
                {
                    int i = (this.sheetNumber > that.sheetNumber ? 1 : 0) - (this.sheetNumber < that.sheetNumber ? 1 : 0);
                    if (i < 0) return i; else if (i > 0) return i;
                    i = string.CompareOrdinal(this.sheetId, that.sheetId);
                    if (i < 0) return i; else if (i > 0) return i;
                    // Reached only when number and id are both equal.
                    return global::ExportConstants.GrafcetComparers2.CompareSheetsWithComparer(comp, this, that, null);
                }
                else
                {
                    return 1;
                }
            }
            else if ((GrafcetSheet) obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The hash for a non-null sheet comes entirely from SheetHash with the given comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return global::ExportConstants.GrafcetComparers2.SheetHash(comp, this, null);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Supplies F#'s generic equality comparer to the comparer-based hash.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// After the null checks, equality under a comparer is decided entirely by SheetsEqual.
        /// </summary>
        public bool Equals(GrafcetSheet? obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return global::ExportConstants.GrafcetComparers2.SheetsEqual(this, obj, comp, null);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj is null;
            }
        }

        /// <summary>
        /// Returns false for null or for objects of other types before it delegates.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is GrafcetSheet ob && this.Equals(ob, comp);
        }

        /// <summary>
        /// Checks all seven fields in declaration order and short-circuits on the first difference;
        /// the lists use F#'s equivalence-relation generic equality.
        /// </summary>
        public bool Equals(GrafcetSheet? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (sheetNumber == obj.sheetNumber)
                    {
                        if (string.Equals(sheetId, obj.sheetId))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.chartIds, obj.chartIds))
                            {
                                if (string.Equals(title, obj.title))
                                {
                                    // The title spec decides this step through its own Equals.
                                    var res1 = titleSpec.Equals(obj.titleSpec);
                                    if (res1)
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<GrafcetPlacedGroup>>(this.groups, obj.groups))
                                        {
                                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<GrafcetConnectorEnd>>(this.connectors, obj.connectors);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj is null;
            }
        }

        /// <summary>
        /// The type test makes this false for null and for objects of other types.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is GrafcetSheet ob && this.Equals(ob);
    }
}
