/*
 * Reads a TrueType face from its bytes into an immutable TrueTypeFont record, and offers the
 * lookups a subsetter needs: character to glyph id, advance widths, raw table bytes,
 * composite-glyph component references and table checksums. parse walks the table directory into a
 * tag-to-(offset, length) map and requires the core tables. It then reads the metrics, picks one
 * Unicode cmap subtable and builds a PDF-safe PostScript name; its reads go through ReadByte's
 * bounds check, and any failure surfaces as fail's InvalidOperationException. tryLoadFont wraps
 * parse and turns every failure into None, and ResolveDefaultFontFunc tries candidatePaths in
 * order until one of them loads. The small FSharpFunc classes are function objects that let these
 * helpers be passed to F# collection functions such as ListModule.TryPick and SeqModule.Filter.
 * SubsetFont is the result record, with field-by-field equality, hashing and ordering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

/// <summary>
/// Embedded simple TrueType faces (ISO 32000-1) need their metrics.
/// This parses the source face's tables and derives units-per-em, the cmap (char to glyph),
/// ascender/descender, capHeight and italicAngle.
/// The face is looked up among candidate paths at runtime, once per process, and is never
/// assumed to exist.
/// Every parser here fails closed on malformed data.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class Iso7200TrueTypeSubset
{
    /// <summary>
    /// Predicate that readPostScriptName passes to SeqModule.Filter. It keeps only printable ASCII
    /// from '!' to '~', which drops space, control characters, DEL and anything non-ASCII. It then
    /// also drops the characters in the literal set, which are the PDF name delimiters and the '#'
    /// escape. Example: "My Font (Bold)" filters to "MyFontBold".
    /// </summary>
    [Serializable]
    internal sealed class PostScriptCharFilter : FSharpFunc<char, bool>
    {
        /// <summary>
        /// One shared stateless instance, so no new predicate object is allocated for each name.
        /// </summary>
        internal static readonly PostScriptCharFilter Instance = new PostScriptCharFilter();

        [System.Diagnostics.DebuggerNonUserCode]
        internal PostScriptCharFilter()
        {
        }

        public override bool Invoke(char c)
        {
            if (c > ' ' && c < '\u007F')
            {
                return !"/()<>[]{}%#".Contains(c);
            }

            return false;
        }
    }

    /// <summary>
    /// Function object over tryLoadFont, so the loader can be handed to ListModule.TryPick.
    /// </summary>
    [Serializable]
    internal sealed class TryLoadFontFunc : FSharpFunc<string, FSharpOption<TrueTypeFont>>
    {
        internal static readonly TryLoadFontFunc Instance = new TryLoadFontFunc();

        [System.Diagnostics.DebuggerNonUserCode]
        internal TryLoadFontFunc()
        {
        }

        public override FSharpOption<TrueTypeFont> Invoke(string path)
        {
            return Iso7200TrueTypeSubset.tryLoadFont(path);
        }
    }

    /// <summary>
    /// Tries each entry of candidatePaths in list order and returns the first font that loads.
    /// Later paths are not read once one path succeeds. The result is None when every path is
    /// rejected or fails to parse.
    /// </summary>
    [Serializable]
    internal sealed class ResolveDefaultFontFunc : FSharpFunc<Unit, FSharpOption<TrueTypeFont>>
    {
        internal static readonly ResolveDefaultFontFunc Instance = new ResolveDefaultFontFunc();

        [System.Diagnostics.DebuggerNonUserCode]
        internal ResolveDefaultFontFunc()
        {
        }

        public override FSharpOption<TrueTypeFont> Invoke(Unit unitVar)
        {
            return ListModule.TryPick<string, TrueTypeFont>(TryLoadFontFunc.Instance, Iso7200TrueTypeSubset.candidatePaths);
        }
    }

    /// <summary>
    /// Second stage of a curried comparison. It holds the first pair's table tag and compares it
    /// with another pair's tag in ordinal code-unit order, ignoring both byte arrays. Ordinal order
    /// puts uppercase tags first: "OS/2" sorts before "cmap" because 'O' is below 'c'.
    /// </summary>
    [Serializable]
    internal sealed class NameOrdinalComparer : FSharpFunc<Tuple<string, byte[]>, int>
    {
        public string Name;

        [System.Diagnostics.DebuggerNonUserCode]
        internal NameOrdinalComparer(string name)
        {
            Name = name;
        }

        public override int Invoke(Tuple<string, byte[]> tupledArg)
        {
            string otherName = tupledArg.Item1;
            return string.CompareOrdinal(Name, otherName);
        }
    }

    /// <summary>
    /// First stage of the comparison. It takes one (tag, bytes) pair and returns a
    /// NameOrdinalComparer bound to that tag, so a full comparison is Instance.Invoke(a).Invoke(b),
    /// which gives a negative, zero or positive result.
    /// </summary>
    [Serializable]
    internal sealed class NameComparerFactory : FSharpFunc<Tuple<string, byte[]>, FSharpFunc<Tuple<string, byte[]>, int>>
    {
        internal static readonly NameComparerFactory Instance = new NameComparerFactory();

        [System.Diagnostics.DebuggerNonUserCode]
        internal NameComparerFactory()
        {
        }

        public override FSharpFunc<Tuple<string, byte[]>, int> Invoke(Tuple<string, byte[]> tupledArg)
        {
            string name = tupledArg.Item1;
            return new NameOrdinalComparer(name);
        }
    }

    /// <summary>
    /// Maps a table tag to the pair (tag, that table's bytes in the captured font). Through
    /// ReadTableBytes, a tag the font lacks yields an empty array rather than an error.
    /// </summary>
    [Serializable]
    internal sealed class FontTableReader : FSharpFunc<string, Tuple<string, byte[]>>
    {
        public TrueTypeFont font;

        [System.Diagnostics.DebuggerNonUserCode]
        internal FontTableReader(TrueTypeFont font)
        {
            this.font = font;
        }

        public override Tuple<string, byte[]> Invoke(string name)
        {
            return new Tuple<string, byte[]>(name, Iso7200TrueTypeSubset.ReadTableBytes(font, name));
        }
    }

    /// <summary>
    /// Tells whether the captured font's table directory holds the given tag. The match is exact
    /// and case-sensitive, as for any string key of an FSharpMap.
    /// </summary>
    [Serializable]
    internal sealed class FontHasTable : FSharpFunc<string, bool>
    {
        public TrueTypeFont font;

        [System.Diagnostics.DebuggerNonUserCode]
        internal FontHasTable(TrueTypeFont font)
        {
            this.font = font;
        }

        public override bool Invoke(string name)
        {
            return font.tables.ContainsKey(name);
        }
    }

    /// <summary>A source TrueType face with its parsed metric tables.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TrueTypeFont : IEquatable<TrueTypeFont>, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// The path that was passed to parse. It takes part in equality and hashing, so the same
        /// bytes loaded from two different paths compare unequal.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string path;

        /// <summary>
        /// The whole font file. tables holds offsets into this array, and ReadTableBytes,
        /// advanceWidth and the cmap and name readers all read from it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly byte[] data;

        /// <summary>
        /// Maps each table tag to its (offset, length) in data. parse only admits entries whose
        /// range fits inside data. When a tag appears twice in the directory, the later entry
        /// replaces the earlier one.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpMap<string, Tuple<int, int>> tables;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int unitsPerEm;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int numGlyphs;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int ascender;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int descender;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int capHeight;

        /// <summary>
        /// Italic angle in degrees, decoded from the post table's 16.16 fixed-point value. It is
        /// 0.0 when post is absent or shorter than 8 bytes.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly double italicAngle;

        /// <summary>
        /// Font bounding box as (xMin, yMin, xMax, yMax) in font units, read as signed 16-bit
        /// values from head.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly Tuple<int, int, int, int> bBox;

        /// <summary>
        /// True when head's index-to-loc format field is 1, meaning loca holds 32-bit offsets. Any
        /// other value counts as 16-bit.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly bool locaLong;

        /// <summary>
        /// Count of full (advance, side bearing) records in hmtx. advanceWidth clamps glyph ids
        /// against this count.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int numHMetrics;

        /// <summary>
        /// Maps a code point of at most 0xFFFF to a glyph id, as built by parseCmap. Glyph 0 never
        /// appears as a value. When several segments map the same code, the first one read is kept.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly Dictionary<int, int> charToGlyph;

        /// <summary>
        /// Already reduced to the PostScriptCharFilter character set, or else the fixed fallback
        /// name, so it is never empty.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string postScriptName;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Path
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return path;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public byte[] Data
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return data;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpMap<string, Tuple<int, int>> Tables
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return tables;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int UnitsPerEm
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return unitsPerEm;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int NumGlyphs
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return numGlyphs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int Ascender
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ascender;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int Descender
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return descender;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int CapHeight
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return capHeight;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public double ItalicAngle
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return italicAngle;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public Tuple<int, int, int, int> BBox
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return bBox;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public bool LocaLong
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return locaLong;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public int NumHMetrics
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return numHMetrics;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public Dictionary<int, int> CharToGlyph
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return charToGlyph;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public string PostScriptName
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return postScriptName;
            }
        }

        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Iso7200TrueTypeSubset.TrueTypeFont))]
        public TrueTypeFont(string path, byte[] data, FSharpMap<string, Tuple<int, int>> tables, int unitsPerEm, int numGlyphs, int ascender, int descender, int capHeight, double italicAngle, Tuple<int, int, int, int> bBox, bool locaLong, int numHMetrics, Dictionary<int, int> charToGlyph, string postScriptName)
        {
            this.path = path;
            this.data = data;
            this.tables = tables;
            this.unitsPerEm = unitsPerEm;
            this.numGlyphs = numGlyphs;
            this.ascender = ascender;
            this.descender = descender;
            this.capHeight = capHeight;
            this.italicAngle = italicAngle;
            this.bBox = bBox;
            this.locaLong = locaLong;
            this.numHMetrics = numHMetrics;
            this.charToGlyph = charToGlyph;
            this.postScriptName = postScriptName;
        }

        public override string ToString()
        {
            // Formats with F#'s "%+A" structural printer, which prints every field, the data array
            // included.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Iso7200TrueTypeSubset.TrueTypeFont, string>, Unit, string, string, Iso7200TrueTypeSubset.TrueTypeFont>("%+A")).Invoke(this);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            return Iso7200TrueTypeSubset.ComputeFontHash(comp, this, null);
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// With a null argument the result is false. Otherwise EqualFontContent checks the fields
        /// in declaration order and uses comp for data, tables and charToGlyph.
        /// </summary>
        public bool Equals(TrueTypeFont obj, System.Collections.IEqualityComparer comp)
        {
            if ((object)obj == null)
            {
                return false;
            }

            return Iso7200TrueTypeSubset.EqualFontContent(this, obj, comp, null);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            TrueTypeFont trueTypeFont = this;
            if (obj is TrueTypeFont y)
            {
                return trueTypeFont.Equals(y, comp);
            }

            return false;
        }

        /// <summary>
        /// Checks path first, then data, tables and the first integer metrics, then hands the rest,
        /// from descender on, to EqualLayoutMetrics. It stops at the first field that differs.
        /// </summary>
        public bool Equals(TrueTypeFont obj)
        {
            if ((object)obj == null)
            {
                return false;
            }

            if (string.Equals(path, obj.path))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(data, obj.data))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(tables, obj.tables))
                    {
                        if (unitsPerEm == obj.unitsPerEm)
                        {
                            if (numGlyphs == obj.numGlyphs)
                            {
                                if (ascender == obj.ascender)
                                {
                                    return Iso7200TrueTypeSubset.EqualLayoutMetrics(this, obj, null);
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

        /// <summary>
        /// Any argument that is not a TrueTypeFont, null included, compares unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is TrueTypeFont y)
            {
                return Equals(y);
            }

            return false;
        }
    }

    /// <summary>A subset font program with its /Widths, base font name and glyph count.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SubsetFont : IEquatable<SubsetFont>, System.Collections.IStructuralEquatable, IComparable<SubsetFont>, IComparable, System.Collections.IStructuralComparable
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly byte[] fontBytes;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<int> widths;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string baseFont;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int glyphCount;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public byte[] FontBytes
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return fontBytes;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<int> Widths
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return widths;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string BaseFont
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return baseFont;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int GlyphCount
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return glyphCount;
            }
        }

        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Iso7200TrueTypeSubset.SubsetFont))]
        public SubsetFont(byte[] fontBytes, FSharpList<int> widths, string baseFont, int glyphCount)
        {
            this.fontBytes = fontBytes;
            this.widths = widths;
            this.baseFont = baseFont;
            this.glyphCount = glyphCount;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Iso7200TrueTypeSubset.SubsetFont, string>, Unit, string, string, Iso7200TrueTypeSubset.SubsetFont>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by fontBytes, then widths, then baseFont in ordinal order, then glyphCount. Each
        /// later field only breaks ties left by all the earlier ones. A null argument yields 1, so
        /// this instance sorts after null.
        /// </summary>
        public int CompareTo(SubsetFont obj)
        {
            if ((object)obj == null)
            {
                return 1;
            }

            int bytesOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, fontBytes, obj.fontBytes);
            if (bytesOrder < 0)
            {
                return bytesOrder;
            }

            if (bytesOrder > 0)
            {
                return bytesOrder;
            }

            FSharpList<int> other = obj.widths;
            int widthsOrder = widths.CompareTo(other, LanguagePrimitives.GenericComparer);
            if (widthsOrder < 0)
            {
                return widthsOrder;
            }

            if (widthsOrder > 0)
            {
                return widthsOrder;
            }

            string strB = obj.baseFont;
            int nameOrder = string.CompareOrdinal(baseFont, strB);
            if (nameOrder < 0)
            {
                return nameOrder;
            }

            if (nameOrder > 0)
            {
                return nameOrder;
            }

            return glyphCount.CompareTo(obj.glyphCount);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an argument of another type. A null argument
        /// passes the cast and gets 1 from CompareTo.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SubsetFont)obj);
        }

        /// <summary>
        /// Uses the same field order as CompareTo(SubsetFont), but compares fontBytes and widths
        /// through the supplied comparer. baseFont is compared ordinally whatever comp is.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            SubsetFont subsetFont = (SubsetFont)obj;
            if ((object)subsetFont == null)
            {
                return 1;
            }

            int bytesOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, fontBytes, subsetFont.fontBytes);
            if (bytesOrder < 0)
            {
                return bytesOrder;
            }

            if (bytesOrder > 0)
            {
                return bytesOrder;
            }

            int widthsOrder = widths.CompareTo((object)subsetFont.widths, comp);
            if (widthsOrder < 0)
            {
                return widthsOrder;
            }

            if (widthsOrder > 0)
            {
                return widthsOrder;
            }

            string strB = subsetFont.baseFont;
            int nameOrder = string.CompareOrdinal(baseFont, strB);
            if (nameOrder < 0)
            {
                return nameOrder;
            }

            if (nameOrder > 0)
            {
                return nameOrder;
            }

            return glyphCount.CompareTo(subsetFont.glyphCount);
        }

        /// <summary>
        /// Folds the fields in reverse declaration order (glyphCount, baseFont, widths, fontBytes)
        /// with hash = C + (value + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)) for a fixed constant C.
        /// Because of the shifts, the same values in a different order give a different hash. A
        /// null baseFont contributes 0.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (glyphCount + ((hash << 6) + (hash >> 2)));
            string text = baseFont;
            int nameHash;
            if ((object)text != null)
            {
                nameHash = text.GetHashCode();
            }
            else
            {
                nameHash = 0;
            }

            hash = -1640531527 + (nameHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (widths.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, fontBytes) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Uses the same field order as Equals(SubsetFont), but compares the byte array and the
        /// width list through comp.
        /// </summary>
        public bool Equals(SubsetFont obj, System.Collections.IEqualityComparer comp)
        {
            if ((object)obj == null)
            {
                return false;
            }

            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, fontBytes, obj.fontBytes))
            {
                FSharpList<int> x = widths;
                FSharpList<int> y = obj.widths;
                if (x.Equals(y, comp))
                {
                    if (string.Equals(baseFont, obj.baseFont))
                    {
                        return glyphCount == obj.glyphCount;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            SubsetFont subsetFont = this;
            if (obj is SubsetFont y)
            {
                return subsetFont.Equals(y, comp);
            }

            return false;
        }

        /// <summary>
        /// Stops at the first unequal field, in the order fontBytes, widths, baseFont, glyphCount.
        /// baseFont uses ordinal string equality.
        /// </summary>
        public bool Equals(SubsetFont obj)
        {
            if ((object)obj == null)
            {
                return false;
            }

            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(fontBytes, obj.fontBytes))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(widths, obj.widths))
                {
                    if (string.Equals(baseFont, obj.baseFont))
                    {
                        return glyphCount == obj.glyphCount;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        public sealed override bool Equals(object obj)
        {
            if (obj is SubsetFont y)
            {
                return Equals(y);
            }

            return false;
        }
    }

    /// <summary>
    /// Hashes a TrueTypeFont with the same fold step as SubsetFont.GetHashCode, taking the fields
    /// from postScriptName back to path. The box's four values are first merged into one number
    /// with (x &lt;&lt; 5) + x followed by XOR, so swapping xMin and yMin usually changes the
    /// result. Null strings contribute 0.
    /// </summary>
    internal static int ComputeFontHash(System.Collections.IEqualityComparer comp, TrueTypeFont @this, Unit unitVar)
    {
        int hash = 0;
        string text = @this.postScriptName;
        int nameHash;
        if ((object)text != null)
        {
            nameHash = text.GetHashCode();
        }
        else
        {
            nameHash = 0;
        }

        hash = -1640531527 + (nameHash + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.charToGlyph) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.numHMetrics + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.locaLong ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        Tuple<int, int, int, int> box = @this.bBox;
        int lower = ((box.Item1 << 5) + box.Item1) ^ box.Item2;
        int boxHash = ((lower << 5) + lower) ^ (((box.Item3 << 5) + box.Item3) ^ box.Item4);
        hash = -1640531527 + (boxHash + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.italicAngle) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.capHeight + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.descender + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.ascender + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.numGlyphs + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.unitsPerEm + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.tables) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.data) + ((hash << 6) + (hash >> 2)));
        text = @this.path;
        int pathHash;
        if ((object)text != null)
        {
            pathHash = text.GetHashCode();
        }
        else
        {
            pathHash = 0;
        }

        hash = -1640531527 + (pathHash + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Final stage of EqualFontContent. It compares bBox item by item, then locaLong and
    /// numHMetrics, then charToGlyph through comp, and finally postScriptName with ordinal string
    /// equality.
    /// </summary>
    internal static bool EqualGlyphIndexing(TrueTypeFont @this, TrueTypeFont obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        Tuple<int, int, int, int> item = @this.bBox;
        Tuple<int, int, int, int> item2 = obj.bBox;
        if (item.Item1 == item2.Item1 && item.Item2 == item2.Item2 && item.Item3 == item2.Item3 && item.Item4 == item2.Item4)
        {
            if (@this.locaLong == obj.locaLong)
            {
                if (@this.numHMetrics == obj.numHMetrics)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.charToGlyph, obj.charToGlyph))
                    {
                        return string.Equals(@this.postScriptName, obj.postScriptName);
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Compares the fields in declaration order through comp and returns false at the first
    /// difference. Everything from bBox on is delegated to EqualGlyphIndexing.
    /// </summary>
    internal static bool EqualFontContent(TrueTypeFont @this, TrueTypeFont obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        if (string.Equals(@this.path, obj.path))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.data, obj.data))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.tables, obj.tables))
                {
                    if (@this.unitsPerEm == obj.unitsPerEm)
                    {
                        if (@this.numGlyphs == obj.numGlyphs)
                        {
                            if (@this.ascender == obj.ascender)
                            {
                                if (@this.descender == obj.descender)
                                {
                                    if (@this.capHeight == obj.capHeight)
                                    {
                                        if (@this.italicAngle == obj.italicAngle)
                                        {
                                            return Iso7200TrueTypeSubset.EqualGlyphIndexing(@this, obj, comp, null);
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

        return false;
    }

    /// <summary>
    /// Second half of Equals(TrueTypeFont), covering descender onward. The angle test counts two
    /// NaN angles as equal: when angle != angle, which only holds for NaN, the result is whether
    /// the other angle is NaN too. Otherwise plain == decides, so 12.0 and -12.0 differ.
    /// </summary>
    internal static bool EqualLayoutMetrics(TrueTypeFont @this, TrueTypeFont obj, Unit unitVar)
    {
        if (@this.descender == obj.descender)
        {
            if (@this.capHeight == obj.capHeight)
            {
                double angle = @this.italicAngle;
                double otherAngle = obj.italicAngle;
                bool sameAngle;
                if (angle == otherAngle)
                {
                    sameAngle = true;
                }
                else if (angle != angle)
                {
                    sameAngle = !(otherAngle == otherAngle);
                }
                else
                {
                    sameAngle = false;
                }

                if (sameAngle)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.bBox, obj.bBox))
                    {
                        if (@this.locaLong == obj.locaLong)
                        {
                            if (@this.numHMetrics == obj.numHMetrics)
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.charToGlyph, obj.charToGlyph))
                                {
                                    return string.Equals(@this.postScriptName, obj.postScriptName);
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

    /// <summary>
    /// Always throws. The generic return type lets a call stand wherever a value of any type is
    /// expected, as in return fail&lt;int&gt;(...). Every message is the shared prefix followed by
    /// the detail.
    /// </summary>
    internal static T fail<T>(string detail)
    {
        string message = "EXPORT-E500_PDF_FONT_PARSE: " + detail;
        throw new InvalidOperationException(message);
    }

    /// <summary>
    /// The one bounds check behind u16, s16 and u32. An offset below 0, or at or past the end of d,
    /// fails, so a truncated table throws the font-parse error instead of IndexOutOfRangeException.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static int ReadByte(byte[] d, int o)
    {
        if (o < 0 || o >= d.Length)
        {
            return fail<int>("offset outside font data");
        }

        return d[o];
    }

    /// <summary>
    /// Big-endian unsigned 16-bit read, bounds-checked through ReadByte.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static int u16(byte[] d, int o)
    {
        // Example: bytes 0x01 0x2C at o give 300.
        return (ReadByte(d, o) << 8) | ReadByte(d, o + 1);
    }

    /// <summary>
    /// Big-endian signed 16-bit read.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static int s16(byte[] d, int o)
    {
        // The short cast sign-extends. Example: bytes 0xFF 0xF6 give u16 65526, which becomes -10.
        return (short)u16(d, o);
    }

    /// <summary>
    /// Big-endian unsigned 32-bit read.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static uint u32(byte[] d, int o)
    {
        // Example: bytes 00 01 00 00 give 65536. The result is unsigned, so callers that cast it
        // to int turn values of 2^31 or more negative.
        return ((uint)u16(d, o) << 16) | (uint)u16(d, o + 2);
    }

    /// <summary>
    /// Stores code → gid only when gid is nonzero and code has no entry yet. So glyph 0 never
    /// enters the map, and the first entry read for a code wins over later segments or groups.
    /// </summary>
    internal static void AddCmapEntry(Dictionary<int, int> map, int code, int gid)
    {
        if (gid != 0 && !map.ContainsKey(code))
        {
            map[code] = gid;
        }
    }

    /// <summary>
    /// Ranks each 8-byte encoding record that follows the 4-byte cmap header. Platform 3 encoding 1
    /// format 4 ranks 0, platform 0 format 4 ranks 1, platform 3 encoding 10 format 12 ranks 2,
    /// platform 0 format 12 ranks 3, and anything else is unranked. The lowest rank wins and the
    /// first record wins a tie. Example: records (0,3,format 4) and (3,1,format 4) pick the second.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static Dictionary<int, int> parseCmap(byte[] d, int cmapO)
    {
        int numTables = u16(d, cmapO + 2);
        int best = -1;
        int bestRank = int.MaxValue;
        int lastTable = numTables - 1;
        for (int i = 0; i <= lastTable; i++)
        {
            int record = cmapO + 4 + 8 * i;
            int platformId = u16(d, record);
            int encodingId = u16(d, record + 2);
            int offset = (int)u32(d, record + 4);
            // The format is read at the record's offset from the cmap start, so an offset that
            // points outside the data fails the whole parse instead of skipping that record.
            int format = u16(d, cmapO + offset);
            int rank = ((platformId == 0 && format == 4) ? 1 : ((platformId == 0 && format == 12) ? 3 : ((platformId == 3 && encodingId == 1 && format == 4) ? 0 : ((platformId == 3 && encodingId == 10 && format == 12) ? 2 : int.MaxValue))));
            if (rank < bestRank)
            {
                bestRank = rank;
                best = cmapO + offset;
            }
        }

        // fail throws, so the decoding below never runs without a chosen subtable.
        if (best < 0)
        {
            fail<Unit>("no Unicode cmap subtable (format 4 or 12)");
        }

        Dictionary<int, int> dictionary = new Dictionary<int, int>();
        // Format 4 layout, counted from best: segCountX2 at +6, the endCode array at +14, a 2-byte
        // pad, then the startCode, idDelta and idRangeOffset arrays, each segCountX2 bytes long.
        if (u16(d, best) == 4)
        {
            int segCountX2 = u16(d, best + 6);
            int endCodes = best + 14;
            int startCodes = endCodes + segCountX2 + 2;
            int idDeltas = startCodes + segCountX2;
            int idRangeOffsets = idDeltas + segCountX2;
            int lastSegment = segCountX2 / 2 - 1;
            for (int i = 0; i <= lastSegment; i++)
            {
                int endCode = u16(d, endCodes + 2 * i);
                int startCode = u16(d, startCodes + 2 * i);
                int idDelta = u16(d, idDeltas + 2 * i);
                int idRangeOffset = u16(d, idRangeOffsets + 2 * i);
                // Skips segments whose start lies above their end, and the closing segment that
                // starts at 0xFFFF.
                if (startCode <= endCode && startCode != 65535)
                {
                    int code = startCode;
                    int lastCode = endCode;
                    if (lastCode >= code)
                    {
                        do
                        {
                            // idDelta is read unsigned and the sum is masked to 16 bits, which
                            // gives addition modulo 65536. Example: code 65 with idDelta 65507
                            // gives (65 + 65507) & 0xFFFF = 36.
                            if (idRangeOffset == 0)
                            {
                                AddCmapEntry(dictionary, code, (code + idDelta) & 0xFFFF);
                            }
                            else
                            {
                                // idRangeOffset counts bytes from its own slot, so the glyph index
                                // sits at the slot address plus idRangeOffset plus 2 for each code
                                // past startCode. Example: slot at 500, idRangeOffset 40, code
                                // startCode + 3 reads at 546.
                                int glyphOffset = idRangeOffsets + 2 * i + idRangeOffset + 2 * (code - startCode);
                                // An address past the data skips that code rather than failing. A
                                // zero read there leaves the code unmapped, and idDelta is not
                                // applied to it.
                                if (glyphOffset + 1 < d.Length)
                                {
                                    int glyph = u16(d, glyphOffset);
                                    if (glyph != 0)
                                    {
                                        AddCmapEntry(dictionary, code, (glyph + idDelta) & 0xFFFF);
                                    }
                                }
                            }

                            // The loop ends right after lastCode. lastCode is at most 65535, so
                            // lastCode + 1 cannot overflow an int.
                            code++;
                        }
                        while (code != lastCode + 1);
                    }
                }
            }
        }
        else
        {
            // Format 12 layout: the group count at +12, then 12-byte groups of start code, end
            // code and start glyph from +16.
            int numGroups = (int)u32(d, best + 12);
            int lastGroup = numGroups - 1;
            for (int i = 0; i <= lastGroup; i++)
            {
                int group = best + 16 + 12 * i;
                int startCode = (int)u32(d, group);
                int endCode = (int)u32(d, group + 4);
                int startGlyph = (int)u32(d, group + 8);
                // Only codes up to 0xFFFF are kept. Groups that start above that are skipped and
                // group ends are clamped to it, so supplementary-plane characters never enter the
                // map. Example: a group from 0xFFF0 to 0x10010 contributes only 0xFFF0 to 0xFFFF.
                if (startCode <= 65535 && startCode <= endCode)
                {
                    int code = startCode;
                    int lastCode = ((endCode >= 65535) ? 65535 : endCode);
                    if (lastCode >= code)
                    {
                        do
                        {
                            // Glyph ids rise by one per code within a group, so code startCode + 5
                            // maps to startGlyph + 5.
                            AddCmapEntry(dictionary, code, startGlyph + (code - startCode));
                            code++;
                        }
                        while (code != lastCode + 1);
                    }
                }
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Scans every record (12 bytes each, after a 6-byte header) and returns the first one with
    /// platform 3, encoding 0 or 1, the wanted name id, and a string lying wholly inside the name
    /// table. It returns None when no record matches. The string is decoded as big-endian UTF-16
    /// from stringsO plus the record's offset.
    /// </summary>
    internal static FSharpOption<string> FindNameRecord(byte[] d, int nameO, int nameLen, int count, int stringsO, int nameId)
    {
        FSharpOption<string> found = null;
        int lastRecord = count - 1;
        for (int i = 0; i <= lastRecord; i++)
        {
            int record = nameO + 6 + 12 * i;
            int platformId = u16(d, record);
            int encodingId = u16(d, record + 2);
            int recordNameId = u16(d, record + 6);
            int length = u16(d, record + 8);
            int offset = u16(d, record + 10);
            // The found == null test keeps the first match even though the loop still visits the
            // remaining records.
            if ((object)found == null && platformId == 3 && (encodingId == 0 || encodingId == 1) && recordNameId == nameId && stringsO + offset + length <= nameO + nameLen)
            {
                found = FSharpOption<string>.Some(Encoding.BigEndianUnicode.GetString(d, stringsO + offset, length));
            }
        }

        return found;
    }

    /// <summary>
    /// Picks a name by priority: id 6, then id 4, then id 1, then the fixed fallback, which is also
    /// used when there is no name table. The chosen string is filtered through
    /// PostScriptCharFilter, and if nothing is left the fallback is returned. Example: "My
    /// Font-Bold" becomes "MyFont-Bold".
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static string readPostScriptName(byte[] d, FSharpMap<string, Tuple<int, int>> tables)
    {
        FSharpOption<Tuple<int, int>> nameTable = MapModule.TryFind("name", tables);
        if (nameTable == null)
        {
            return "EmbeddedTrueType";
        }

        int nameO = nameTable.Value.Item1;
        int nameLen = nameTable.Value.Item2;
        int count = u16(d, nameO + 2);
        // The string-storage offset at +4 is relative to the table start, so it is added to nameO.
        int stringsO = nameO + u16(d, nameO + 4);
        string name;
        FSharpOption<string> postScript = FindNameRecord(d, nameO, nameLen, count, stringsO, 6);
        if (postScript == null)
        {
            FSharpOption<string> fullName = FindNameRecord(d, nameO, nameLen, count, stringsO, 4);
            if (fullName == null)
            {
                name = Operators.DefaultArg(FindNameRecord(d, nameO, nameLen, count, stringsO, 1), "EmbeddedTrueType");
            }
            else
            {
                name = fullName.Value;
            }
        }
        else
        {
            name = postScript.Value;
        }

        string filtered = new string(SeqModule.ToArray(SeqModule.Filter<char>(PostScriptCharFilter.Instance, name)));
        if (filtered.Length == 0)
        {
            return "EmbeddedTrueType";
        }

        return filtered;
    }

    /// <summary>
    /// Fails unless the tag is present with at least minLength bytes, and otherwise returns
    /// (offset, length). parse's minimums cover its fixed-offset reads; for example, head needs 54
    /// bytes so the 2-byte field at +50 fits.
    /// </summary>
    internal static Tuple<int, int> RequireTable(FSharpMap<string, Tuple<int, int>> tables, string name, int minLength)
    {
        FSharpOption<Tuple<int, int>> entry = MapModule.TryFind(name, tables);
        if (entry != null)
        {
            if (entry.Value.Item2 >= minLength)
            {
                int offset = entry.Value.Item1;
                int length = entry.Value.Item2;
                return new Tuple<int, int>(offset, length);
            }
        }

        return fail<Tuple<int, int>>("missing or short table: " + name);
    }

    /// <summary>
    /// Reads the table directory and the head, maxp, hhea, OS/2, post, cmap and name tables into a
    /// TrueTypeFont. Only TrueType outlines (loca and glyf) are accepted; anything missing or
    /// short fails with the font-parse error.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static TrueTypeFont parse(string path, byte[] d)
    {
        // Only the two accepted version values pass. Any other leading value fails before the
        // directory is read.
        uint version = u32(d, 0);
        if (version != 0x00010000u && version != 0x74727565u)
        {
            return fail<TrueTypeFont>("not a TrueType font");
        }

        int numTables = u16(d, 4);
        FSharpMap<string, Tuple<int, int>> tables = MapModule.Empty<string, Tuple<int, int>>();
        for (int i = 0; i < numTables; i++)
        {
            // Directory records start after the 12-byte header and are 16 bytes each: a 4-byte
            // tag, a 4-byte checksum that is not read, a 4-byte offset and a 4-byte length.
            int record = 12 + 16 * i;
            string tag = Encoding.ASCII.GetString(new[] { (byte)ReadByte(d, record), (byte)ReadByte(d, record + 1), (byte)ReadByte(d, record + 2), (byte)ReadByte(d, record + 3) });
            int offset = (int)u32(d, record + 8);
            int length = (int)u32(d, record + 12);
            // Offsets or lengths of 2^31 or more turn negative in the int cast and are rejected.
            // The sum is taken as long, so offset + length cannot overflow before the comparison.
            if (offset < 0 || length < 0 || (long)offset + length > d.Length)
            {
                return fail<TrueTypeFont>("table outside font data: " + tag);
            }

            tables = tables.Add(tag, new Tuple<int, int>(offset, length));
        }

        int head = RequireTable(tables, "head", 54).Item1;
        int maxp = RequireTable(tables, "maxp", 6).Item1;
        int hhea = RequireTable(tables, "hhea", 36).Item1;
        int cmap = RequireTable(tables, "cmap", 4).Item1;
        // These three tables are only checked for presence and size here. Their offsets are looked
        // up again where they are used.
        RequireTable(tables, "hmtx", 4);
        RequireTable(tables, "loca", 2);
        RequireTable(tables, "glyf", 1);
        int unitsPerEm = u16(d, head + 18);
        // After this check, every TrueTypeFont that parse returns has a nonzero UnitsPerEm.
        if (unitsPerEm == 0)
        {
            return fail<TrueTypeFont>("unitsPerEm is zero");
        }

        var bBox = new Tuple<int, int, int, int>(s16(d, head + 36), s16(d, head + 38), s16(d, head + 40), s16(d, head + 42));
        bool locaLong = s16(d, head + 50) == 1;
        int numGlyphs = u16(d, maxp + 4);
        int ascender = s16(d, hhea + 4);
        int descender = s16(d, hhea + 6);
        int numHMetrics = u16(d, hhea + 34);
        // Without an OS/2 version 2 table the cap height is taken as 70% of the ascender.
        int capHeight = (int)Math.Round(ascender * 0.7);
        // Example of the fallback: an ascender of 905 gives 633.5, which Math.Round rounds to the
        // even value 634. The OS/2 value replaces it only when the table is version 2 or later and
        // at least 90 bytes long, which is enough for the 2-byte field at +88.
        FSharpOption<Tuple<int, int>> os2 = MapModule.TryFind("OS/2", tables);
        if (os2 != null && os2.Value.Item2 >= 90 && u16(d, os2.Value.Item1) >= 2)
        {
            capHeight = s16(d, os2.Value.Item1 + 88);
        }

        double italicAngle = 0.0;
        FSharpOption<Tuple<int, int>> post = MapModule.TryFind("post", tables);
        if (post != null && post.Value.Item2 >= 8)
        {
            // The int cast makes the 16.16 value signed. Example: stored 0xFFF40000 becomes
            // -786432, which divided by 65536 gives -12.0 degrees.
            italicAngle = (int)u32(d, post.Value.Item1 + 4) / 65536.0;
        }

        // parseCmap and readPostScriptName run last, so a bad cmap or name table still fails the
        // whole parse after all the metrics have been read.
        return new TrueTypeFont(path, d, tables, unitsPerEm, numGlyphs, ascender, descender, capHeight, italicAngle, bBox, locaLong, numHMetrics, parseCmap(d, cmap), readPostScriptName(d, tables));
    }

    /// <summary>
    /// The raw bytes of one table, or an empty array when the font has no such table.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static byte[] ReadTableBytes(TrueTypeFont font, string name)
    {
        // For a font built by parse, the range was already checked against data, so BlockCopy
        // stays inside it. The result is a fresh array, so changing it does not touch font.data.
        FSharpOption<Tuple<int, int>> entry = MapModule.TryFind(name, font.tables);
        if (entry == null)
        {
            return Array.Empty<byte>();
        }

        byte[] result = new byte[entry.Value.Item2];
        Buffer.BlockCopy(font.data, entry.Value.Item1, result, 0, entry.Value.Item2);
        return result;
    }

    /// <summary>
    /// Advance width of a glyph in font units from hmtx. Glyphs past the last full metric share
    /// the last advance, as the format prescribes.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static int advanceWidth(TrueTypeFont font, int glyphId)
    {
        // Looks hmtx up again on each call. Records are 4 bytes with the advance first. The index
        // is clamped to 0..numHMetrics-1, and a count of 0 is treated as 1. Example: with
        // numHMetrics 3, glyph 10 reads record 2 at hmtx + 8, and glyph -4 reads record 0.
        int hmtx = RequireTable(font.tables, "hmtx", 4).Item1;
        int index = Math.Min(Math.Max(0, glyphId), Math.Max(1, font.numHMetrics) - 1);
        return u16(font.data, hmtx + 4 * index);
    }

    /// <summary>
    /// Returns None for a blank path, a name that does not end in ".ttf" (case is ignored, so
    /// ".TTF" passes), a missing file, or any exception from reading or parsing, fail's
    /// InvalidOperationException included. It never throws.
    /// </summary>
    public static FSharpOption<TrueTypeFont> tryLoadFont(string path)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(path) || !path.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            if (!File.Exists(path))
            {
                return null;
            }

            return new FSharpOption<TrueTypeFont>(Iso7200TrueTypeSubset.parse(path, File.ReadAllBytes(path)));
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the list held by AddressParsing.PdfHelpers. ResolveDefaultFontFunc tries these paths
    /// in order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> candidatePaths
    {
        get
        {
            return AddressParsing.PdfHelpers.FontCandidatePaths;
        }
    }

    /// <summary>
    /// Because this is a Lazy, whatever it computes runs on the first access to Value, and that
    /// result, None included, is reused afterwards.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<FSharpOption<TrueTypeFont>> resolved
    {
        get
        {
            return AddressParsing.PdfHelpers.CachedFont;
        }
    }

    /// <summary>
    /// The char widens to its UTF-16 code unit, which is used as the key. The result is 0 when the
    /// code is unmapped or its id falls outside 1..numGlyphs-1. Example: 'A' mapped to 36 in a
    /// 500-glyph font gives 36; mapped to 600, it gives 0.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static int glyphIdOf(TrueTypeFont font, char c)
    {
        if (font.charToGlyph.TryGetValue(c, out var value) && value > 0 && value < font.numGlyphs)
        {
            return value;
        }

        return 0;
    }

    /// <summary>
    /// Has no bounds check of its own. ReadComponentRecords only calls it at offsets it has already
    /// checked against the glyph length.
    /// </summary>
    internal static int ReadUInt16(byte[] glyph, int o)
    {
        return (glyph[o] << 8) | glyph[o + 1];
    }

    /// <summary>
    /// Walks composite component records from byte 10, just past the glyph header. Each record has
    /// 2-byte flags and a 2-byte glyph index, then 4 bytes of arguments when bit 0x1 is set or 2
    /// otherwise, then 2, 4 or 8 transform bytes for bit 0x8, 0x40 or 0x80. Each result pair is
    /// (offset of the glyph-index field, that glyph id).
    /// </summary>
    internal static FSharpList<Tuple<int, int>> ReadComponentRecords(byte[] glyph, Unit unitVar)
    {
        List<Tuple<int, int>> list = new List<Tuple<int, int>>();
        int offset = 10;
        bool more = true;
        // offset + 4 <= Length guarantees that the flag and glyph-index reads fit. A truncated
        // record ends the walk, keeping the records read so far.
        while (more && offset + 4 <= glyph.Length)
        {
            int flags = ReadUInt16(glyph, offset);
            list.Add(new Tuple<int, int>(offset + 2, ReadUInt16(glyph, offset + 2)));
            int argumentSize = (flags & 1) != 0 ? 4 : 2;
            // Example: flags 0x0021 give 4 argument bytes and no transform, so the next record
            // starts 8 bytes later, and bit 0x20 keeps the walk going.
            offset = offset + 4 + argumentSize + (((flags & 8) != 0) ? 2 : (((flags & 0x40) != 0) ? 4 : (((flags & 0x80) != 0) ? 8 : 0)));
            more = (flags & 0x20) != 0;
        }

        return SeqModule.ToList(list);
    }

    /// <summary>glyf offsets of every composite-glyph component reference (ordered).</summary>
    public static FSharpList<Tuple<int, int>> componentReferences(byte[] glyph)
    {
        // A negative contour count in the first two bytes marks a composite glyph. A simple glyph,
        // or a buffer under 10 bytes, yields an empty list.
        if (glyph.Length < 10 || (short)((glyph[0] << 8) | glyph[1]) >= 0)
        {
            return FSharpList<Tuple<int, int>>.Empty;
        }

        return ReadComponentRecords(glyph, null);
    }

    /// <summary>
    /// Reads the byte k places past the position held in the ref cell, without moving that
    /// position. Bytes past the end count as 0, which zero-pads the final word.
    /// </summary>
    internal static uint ReadByteAt(byte[] data, FSharpRef<int> i, int k)
    {
        int contents = i.contents;
        if (contents + k < data.Length)
        {
            return data[contents + k];
        }

        return 0u;
    }

    /// <summary>sfnt table checksum: 32-bit wrap-around word sum, zero-padded final word.</summary>
    internal static uint checksum(byte[] data)
    {
        // Example: bytes 1,2,3,4,5 give 0x01020304 + 0x05000000 = 0x06020304. Empty data gives 0.
        uint sum = 0u;
        FSharpRef<int> position = new FSharpRef<int>(0);
        while (position.contents < data.Length)
        {
            sum += (ReadByteAt(data, position, 0) << 24) | (ReadByteAt(data, position, 1) << 16) | (ReadByteAt(data, position, 2) << 8) | ReadByteAt(data, position, 3);
            position.contents += 4;
        }

        return sum;
    }

    /// <summary>
    /// Always appends, but the map keeps the first index for each original id. Example: adding 5,
    /// 7, 5 gives glyphs [5, 7, 5] and map {5→0, 7→1}.
    /// </summary>
    internal static void AddGlyph(List<int> glyphs, Dictionary<int, int> originalToNew, int original)
    {
        glyphs.Add(original);
        if (!originalToNew.ContainsKey(original))
        {
            originalToNew[original] = glyphs.Count - 1;
        }
    }

    /// <summary>A subset tag letter (A to Z) taken from one digest byte.</summary>
    internal static char DigestLetter(byte[] digest, int i)
    {
        // Example: byte 200 gives 200 % 26 = 18, and 65 + 18 is 'S'. An index past the digest
        // throws IndexOutOfRangeException.
        return (char)(65 + digest[i] % 26);
    }
}
