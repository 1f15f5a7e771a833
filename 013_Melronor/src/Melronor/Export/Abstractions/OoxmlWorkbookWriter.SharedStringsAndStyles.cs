/*
 * Supplies value equality, hashing and ordering for sheet and cell-format records, a table that
 * maps each distinct string to a stable index, and small function objects that build XML elements,
 * turn column letters into numbers, decide CSV quoting and pass curried string arguments along.
 * SharedStrings is stateful: every Add bumps a counter, and the index it returns points into
 * Items, so an index stays valid only for the instance that issued it. XfSpec compares its six
 * fields; any two specs with equal fields are equal and hash alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.Abstractions;

public static partial class OoxmlWorkbookWriter
{
    public sealed partial class XlSheet : IEquatable<XlSheet>, IStructuralEquatable, IComparable<XlSheet>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Casting first means an object that is not an XlSheet throws InvalidCastException, while
        /// null gives 1 so a missing sheet sorts first; names are compared ordinally and only equal
        /// names go on to CompareSheetData.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (XlSheet)obj;
            if (other == null) return 1;
            int result = string.CompareOrdinal(Name2, other.Name2);
            // Any nonzero ordinal difference settles the order, so two sheets named "B" and "a"
            // order by character code, not by culture.
            if (result < 0) return result;
            if (result > 0) return result;
            return CompareSheetData(comp, this, other, null);
        }

        /// <summary>
        /// Hashing is handed to HashSheet with the caller's comparer, so it should stay in step
        /// with Equals(XlSheet, IEqualityComparer).
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return HashSheet(comp, this, null);
        }

        /// <summary>
        /// Uses the F# generic equality comparer so the parameterless hash matches the
        /// comparer-based one used by F# collections.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks run cheapest first and stop at the first mismatch: ordinal name, then Rows2
        /// through the comparer, then EqualSheetsWithComparer.
        /// </summary>
        public bool Equals(XlSheet obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            if (!string.Equals(Name2, obj.Name2)) return false;
            if (!Rows2.Equals((object)obj.Rows2, comp)) return false;
            return EqualSheetsWithComparer(this, obj, comp, null);
        }

        /// <summary>
        /// The as-cast makes null and any other type simply unequal rather than throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as XlSheet;
            if (other != null) return Equals(other, comp);
            return false;
        }

        /// <summary>
        /// Skips the name and Rows2 checks done above and leaves the whole comparison to
        /// EqualSheets.
        /// </summary>
        public bool Equals(XlSheet obj)
        {
            if (obj == null) return false;
            return EqualSheets(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            var other = obj as XlSheet;
            if (other != null) return Equals(other);
            return false;
        }
    }

    internal static class UnderscoreEscaper
    {
        /// <summary>
        /// Replaces the first character of the match with "_x005F_" and keeps the rest, e.g.
        /// "_x0041_" becomes "_x005F_x0041_"; a zero-length match would make Substring(1) throw.
        /// </summary>
        internal static string Invoke(Match m)
        {
            return "_x005F_" + m.Value.Substring(1);
        }
    }

    /// <summary>
    /// Holds one HashSet by reference, so every call made through the same instance sees the same
    /// set.
    /// </summary>
    [Serializable]
    internal sealed class SheetNameDeduplicator : FSharpFunc<string, string>
    {
        public HashSet<string> seen;

        internal SheetNameDeduplicator(HashSet<string> seen)
        {
            this.seen = seen;
        }

        public override string Invoke(string name)
        {
            // Passes the set, the name twice and a starting value of 2 to bat, which produces the
            // returned name.
            return bat(seen, name, name, 2);
        }
    }

    /// <summary>
    /// Interns strings: each distinct value gets the next zero-based index, while references counts
    /// every request, duplicates included.
    /// </summary>
    [Serializable]
    internal class SharedStrings
    {
        /// <summary>
        /// Ordinal comparison keeps "a" and "A" as separate entries; a null key makes the
        /// dictionary throw ArgumentNullException.
        /// </summary>
        internal Dictionary<string, int> indexes = new Dictionary<string, int>(StringComparer.Ordinal);
        internal List<string> items = new List<string>();
        internal int references;

        internal int Add(string value)
        {
            // Counted before the lookup so repeats add to the total: Add("x"), Add("y"), Add("x")
            // returns 0, 1, 0 and leaves references at 3 with two items.
            references = references + 1;
            var existing = 0;
            if (indexes.TryGetValue(value, out existing)) return existing;
            // Taking Count before appending keeps each stored index equal to the value's position
            // in items.
            var index = items.Count;
            indexes[value] = index;
            items.Add(value);
            return index;
        }

        /// <summary>
        /// Builds an F# list in insertion order, so position n holds the string whose index is n.
        /// </summary>
        internal Microsoft.FSharp.Collections.FSharpList<string> Items
        {
            get { return Microsoft.FSharp.Collections.SeqModule.ToList(items); }
        }

        internal int References
        {
            get { return references; }
        }
    }

    /// <summary>
    /// Six fields that together identify one cell format; equality, hashing and ordering all use
    /// them.
    /// </summary>
    [Serializable]
    internal sealed class XfSpec : IEquatable<XfSpec>, IStructuralEquatable, IComparable<XfSpec>, IComparable, IStructuralComparable
    {
        internal int numFmtCode;
        internal int fontIndex;
        internal int fillIndex;
        internal int borderIndex;
        internal FSharpOption<string> horizontalAlign;
        internal bool wrapText;

        internal XfSpec(int numFmtId, int fontId, int fillId, int borderId, Microsoft.FSharp.Core.FSharpOption<string> horizontal, bool wrap)
        {
            numFmtCode = numFmtId;
            fontIndex = fontId;
            fillIndex = fillId;
            borderIndex = borderId;
            horizontalAlign = horizontal;
            wrapText = wrap;
        }

        internal int NumFmtId => numFmtCode;

        internal int FontId => fontIndex;

        internal int FillId => fillIndex;

        internal int BorderId => borderIndex;

        internal Microsoft.FSharp.Core.FSharpOption<string> Horizontal => horizontalAlign;

        internal bool Wrap => wrapText;

        /// <summary>
        /// "%+A" prints the record in F# structured form, field names included.
        /// </summary>
        public override string ToString()
        {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<XfSpec, string>>(
                new Microsoft.FSharp.Core.PrintfFormat<
                    Microsoft.FSharp.Core.FSharpFunc<XfSpec, string>,
                    Unit,
                    string,
                    string,
                    XfSpec>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by number format, then font; a negative font difference returns at once,
        /// otherwise it is handed with both specs to CompareXfSpecs to finish.
        /// </summary>
        public int CompareTo(XfSpec obj)
        {
            if (obj == null) return 1;
            int result = numFmtCode.CompareTo(obj.numFmtCode);
            if (result < 0) return result;
            if (result > 0) return result;
            int fontResult = fontIndex.CompareTo(obj.fontIndex);
            if (fontResult < 0) return fontResult;
            return CompareXfSpecs(this, obj, fontResult, null);
        }

        /// <summary>
        /// A non-XfSpec argument throws InvalidCastException; null reaches the typed overload and
        /// yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((XfSpec)obj);
        }

        /// <summary>
        /// Same first key as the typed overload, but the remaining fields are left to
        /// CompareXfSpecsWithComparer with the caller's comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (XfSpec)obj;
            if (other == null) return 1;
            int result = numFmtCode.CompareTo(other.numFmtCode);
            if (result < 0) return result;
            if (result > 0) return result;
            return CompareXfSpecsWithComparer(comp, this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Folds each value in with shifts and a fixed constant; int arithmetic wraps silently
            // on overflow.
            static int Combine(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

            // Fields go in reverse declaration order starting from 0; with wrapText true the first
            // step gives -1640531527 + 1 = -1640531526.
            int hash = 0;
            hash = Combine(hash, wrapText ? 1 : 0);
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, horizontalAlign));
            hash = Combine(hash, borderIndex);
            hash = Combine(hash, fillIndex);
            hash = Combine(hash, fontIndex);
            hash = Combine(hash, numFmtCode);
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The option alignment goes through the comparer, so two None values count as equal.
        /// </summary>
        internal bool Equals(XfSpec obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            return numFmtCode == obj.numFmtCode
                && fontIndex == obj.fontIndex
                && fillIndex == obj.fillIndex
                && borderIndex == obj.borderIndex
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, horizontalAlign, obj.horizontalAlign)
                && wrapText == obj.wrapText;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as XfSpec;
            if (other != null) return Equals(other, comp);
            return false;
        }

        /// <summary>
        /// Uses F# ER equality for the option, so None equals None and Some values compare by their
        /// strings.
        /// </summary>
        public bool Equals(XfSpec obj)
        {
            if (obj == null) return false;
            return numFmtCode == obj.numFmtCode
                && fontIndex == obj.fontIndex
                && fillIndex == obj.fillIndex
                && borderIndex == obj.borderIndex
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(horizontalAlign, obj.horizontalAlign)
                && wrapText == obj.wrapText;
        }

        public override bool Equals(object obj)
        {
            var other = obj as XfSpec;
            if (other != null) return Equals(other);
            return false;
        }
    }

    /// <summary>
    /// Builds a solid pattern fill whose foreground colour comes from the argument and whose
    /// background is indexed 64; a null argument makes XAttribute throw.
    /// </summary>
    [Serializable]
    internal sealed class FillElementFactory<T> : FSharpFunc<T, XElement>
    {
        internal FillElementFactory()
        {
        }

        public override XElement Invoke(T rgb)
        {
            return new XElement(mainNs + "fill",
                new XElement(mainNs + "patternFill",
                    new XAttribute("patternType", "solid"),
                    new XElement(mainNs + "fgColor", new XAttribute("rgb", rgb)),
                    new XElement(mainNs + "bgColor", new XAttribute("indexed", "64"))));
        }

        /// <summary>
        /// One shared instance per type argument T.
        /// </summary>
        internal static readonly FillElementFactory<T> Instance = new FillElementFactory<T>();
    }

    [Serializable]
    internal sealed class EmptyBorderSideWriter : FSharpFunc<string, XElement>
    {
        internal EmptyBorderSideWriter()
        {
        }

        /// <summary>
        /// Gives a bare element named by the side, e.g. "left" gives an empty left element in
        /// mainNs.
        /// </summary>
        public override XElement Invoke(string side)
        {
            return new XElement(mainNs + side);
        }

        internal static readonly EmptyBorderSideWriter Instance = new EmptyBorderSideWriter();
    }

    [Serializable]
    internal sealed class ThinBorderSideWriter : FSharpFunc<string, XElement>
    {
        internal ThinBorderSideWriter()
        {
        }

        /// <summary>
        /// Every side gets the same thin style and fixed ARGB colour; only the element name changes
        /// with the argument.
        /// </summary>
        public override XElement Invoke(string side)
        {
            return new XElement(mainNs + side,
                new XAttribute("style", "thin"),
                new XElement(mainNs + "color", new XAttribute("rgb", "FFCBD5E1")));
        }

        internal static readonly ThinBorderSideWriter Instance = new ThinBorderSideWriter();
    }

    [Serializable]
    internal sealed partial class StyleXmlConverter : FSharpFunc<XlStyle, XElement>
    {
        internal StyleXmlConverter()
        {
        }

        /// <summary>
        /// Stateless, so a single shared instance serves every call.
        /// </summary>
        internal static readonly StyleXmlConverter Instance = new StyleXmlConverter();
    }

    [Serializable]
    internal sealed partial class TupleElementConverter : FSharpFunc<Tuple<int, string>, XElement>
    {
        internal TupleElementConverter()
        {
        }

        internal static readonly TupleElementConverter Instance = new TupleElementConverter();
    }

    [Serializable]
    internal sealed class ColumnLetterAccumulator : OptimizedClosures.FSharpFunc<int, char, int>
    {
        internal ColumnLetterAccumulator()
        {
        }

        /// <summary>
        /// One fold step in base 26 with digits 1 to 26; starting from 0, "AB" goes 0 to 1, then 1
        /// * 26 + 2 = 28. Only uppercase A to Z stay in that digit range.
        /// </summary>
        public override int Invoke(int acc, char c)
        {
            return acc * 26 + (c - 'A' + 1);
        }

        internal static readonly ColumnLetterAccumulator Instance = new ColumnLetterAccumulator();
    }

    [Serializable]
    internal sealed class BoundStringFunction : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> innerFunc;

        internal BoundStringFunction(FSharpFunc<string, string> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        /// <summary>
        /// Forwards the argument unchanged to the wrapped function.
        /// </summary>
        public override string Invoke(string arg)
        {
            return innerFunc.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFunction : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

        internal CurriedStringFunction(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        /// <summary>
        /// Applies the first argument at once and wraps the partial function, so the caller
        /// supplies the second string later.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new BoundStringFunction(innerFunc.Invoke(arg));
        }
    }

    [Serializable]
    internal sealed class XmlSafeTrimmer : FSharpFunc<string, string>
    {
        internal XmlSafeTrimmer()
        {
        }

        public override string Invoke(string v)
        {
            // Sanitises first and trims afterwards, so the trim acts on the text xmlSafe returns.
            return xmlSafe(v).Trim();
        }

        internal static readonly XmlSafeTrimmer Instance = new XmlSafeTrimmer();
    }

    [Serializable]
    internal sealed class NeedsQuotingCheck : FSharpFunc<string, bool>
    {
        internal NeedsQuotingCheck()
        {
        }

        public override bool Invoke(string v)
        {
            // True for the empty string, a comma or a double quote: "" and "a,b" are quoted, "abc"
            // is not.
            if (v.Length == 0 || v.Contains(',')) return true;
            return v.Contains('"');
        }

        internal static readonly NeedsQuotingCheck Instance = new NeedsQuotingCheck();
    }

    /// <summary>
    /// Behaves like BoundStringFunction and simply forwards to innerFunc.
    /// </summary>
    [Serializable]
    internal sealed class BoundStringFunctionAlt : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> innerFunc;

        internal BoundStringFunctionAlt(FSharpFunc<string, string> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return innerFunc.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFunctionAlt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

        internal CurriedStringFunctionAlt(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        /// <summary>
        /// Same partial application as CurriedStringFunction, but wraps in BoundStringFunctionAlt.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            return new BoundStringFunctionAlt(innerFunc.Invoke(arg));
        }
    }

    [Serializable]
    internal sealed class BoundIntToString : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> innerFunc;

        internal BoundIntToString(FSharpFunc<int, string> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        /// <summary>
        /// Passes the int straight to innerFunc.
        /// </summary>
        public override string Invoke(int arg)
        {
            return innerFunc.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedStringIntFunction : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> innerFunc;

        internal CurriedStringIntFunction(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        /// <summary>
        /// Binds the string argument and returns a function still waiting for the int.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg)
        {
            return new BoundIntToString(innerFunc.Invoke(arg));
        }
    }

    [Serializable]
    internal sealed class CurriedStringStringIntFunction : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> innerFunc;

        internal CurriedStringStringIntFunction(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        /// <summary>
        /// Binds the first of two strings; the next call binds the second, leaving the int for
        /// last.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg)
        {
            return new CurriedStringIntFunction(innerFunc.Invoke(arg));
        }
    }

    [Serializable]
    internal sealed partial class BuiltSheet : IEquatable<BuiltSheet>, IStructuralEquatable
    {
        /// <summary>
        /// Results of building one sheet: its XML, header row number and flags, and an optional
        /// pair of strings in filterRange.
        /// </summary>
        internal XElement sheetXml;
        internal int headerRow;
        internal bool hasHeaders;
        internal bool hasFormulaCells;
        internal FSharpOption<Tuple<string, string>> filterRange;

        internal XElement Xml => sheetXml;

        internal int HeaderRow => headerRow;

        internal bool HasHeaders => hasHeaders;
    }
}
