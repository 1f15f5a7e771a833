/*
 * Holds two value-like F# records for a Grafcet layout export: a verification summary of hit lists
 * and counts, and a drawing document that bundles paper data, sheets and that summary. Each stores
 * its constructor arguments in internal fields and exposes them through read-only properties. Both
 * implement generic, structural and comparer-driven equality, ordering and hashing. The
 * verification record checks its passed flag first and hands the remaining fields to
 * GrafcetComparers2. The document compares its own fields in declaration order and defers to the
 * nested verification last.
 */
namespace Melronor.Export.PlcOpen;

using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ExportConstants;
using Melronor.Export.Abstractions;
using ExportConstants;

/// <summary>
/// Verification result for deterministic Grafcet template layout checks.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class GrafcetLayoutVerification :
    IEquatable<GrafcetLayoutVerification>,
    IStructuralEquatable,
    IComparable<GrafcetLayoutVerification>,
    IComparable,
    IStructuralComparable
{
    /// <summary>
    /// Checked first by both CompareTo overloads and by the comparer-taking Equals before any other
    /// field is consulted.
    /// </summary>
    internal bool passed;
    /// <summary>
    /// The constructor assigns these list references without checking for null.
    /// </summary>
    internal FSharpList<string> outOfBoundsHitList;
    internal FSharpList<string> titleBlockHitList;
    internal FSharpList<string> labelOverlapList;
    internal FSharpList<string> unpairedConnectorList;
    /// <summary>
    /// The three totals are stored as given and are not derived from the lengths of the hit lists.
    /// </summary>
    internal int sheetTotal;
    internal int placedGroupTotal;
    internal int connectorTotal;
    internal string ruleSet;

    /// <summary>
    /// Takes values in field order and stores each unchanged, so keeping passed, the hit lists and
    /// the totals consistent rests with the caller.
    /// </summary>
    public GrafcetLayoutVerification(
        bool passed,
        FSharpList<string> outOfBoundsHits,
        FSharpList<string> titleBlockCollisionHits,
        FSharpList<string> labelOverlapHits,
        FSharpList<string> unpairedConnectorIds,
        int totalSheets,
        int totalPlacedGroups,
        int totalConnectors,
        string ruleSetId)
    {
        this.passed = passed;
        outOfBoundsHitList = outOfBoundsHits;
        titleBlockHitList = titleBlockCollisionHits;
        labelOverlapList = labelOverlapHits;
        unpairedConnectorList = unpairedConnectorIds;
        sheetTotal = totalSheets;
        placedGroupTotal = totalPlacedGroups;
        connectorTotal = totalConnectors;
        ruleSet = ruleSetId;
    }

    public bool Passed => passed;

    public FSharpList<string> OutOfBoundsHits => outOfBoundsHitList;

    public FSharpList<string> TitleBlockCollisionHits => titleBlockHitList;

    public FSharpList<string> LabelOverlapHits => labelOverlapList;

    public FSharpList<string> UnpairedConnectorIds => unpairedConnectorList;

    public int TotalSheets => sheetTotal;

    public int TotalPlacedGroups => placedGroupTotal;

    public int TotalConnectors => connectorTotal;

    public string RuleSetId => ruleSet;

    public override string ToString()
    {
        // The %+A format prints the record structurally, with field names and values, so ToString
        // shows content rather than the type name.
        var format = new PrintfFormat<FSharpFunc<GrafcetLayoutVerification, string>, Unit, string, string, GrafcetLayoutVerification>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GrafcetLayoutVerification, string>>(format).Invoke(this);
    }

    private static int ComparePassed(bool left, bool right)
    {
        // Maps false to 0 and true to 1 and subtracts, giving -1, 0 or 1; for example left true
        // and right false yields 1, so a passing result sorts after a failing one.
        return (left ? 1 : 0) - (right ? 1 : 0);
    }

    public int CompareTo(GrafcetLayoutVerification obj)
    {
        // Any instance sorts after null, and the non-generic overload forwards here.
        if (obj == null)
        {
            return 1;
        }

        int result = ComparePassed(passed, obj.passed);
        if (result != 0)
        {
            return result;
        }

        // Only reached when both flags match; GrafcetComparers2 orders the remaining fields, with
        // null as its last argument.
        return GrafcetComparers2.CompareLayoutVerifications(this, obj, null);
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException for another type, while a null argument casts to
        // null and returns 1.
        return CompareTo((GrafcetLayoutVerification)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        var other = (GrafcetLayoutVerification)obj;
        if (other == null)
        {
            return 1;
        }

        int result = ComparePassed(passed, other.passed);
        if (result != 0)
        {
            return result;
        }

        // Unlike the generic CompareTo, this path passes the supplied comparer on for the
        // remaining fields.
        return GrafcetComparers2.CompareLayoutVerificationsWithComparer(comp, this, other, null);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        return GrafcetComparers2.LayoutVerificationHash(comp, this, null);
    }

    public override int GetHashCode()
    {
        // Uses the F# generic equality comparer so the plain hash agrees with the comparer-based
        // one.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(GrafcetLayoutVerification obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }

        // Differing flags settle inequality without delegating the rest.
        if (passed != obj.passed)
        {
            return false;
        }

        return GrafcetComparers2.LayoutVerificationsEqualWithComparer(this, obj, comp, null);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is GrafcetLayoutVerification other && Equals(other, comp);
    }

    public bool Equals(GrafcetLayoutVerification obj)
    {
        // Passes obj straight to GrafcetComparers2, with no null or flag check of its own.
        return GrafcetComparers2.LayoutVerificationEquals(this, obj, null);
    }

    public override bool Equals(object obj)
    {
        return obj is GrafcetLayoutVerification other && Equals(other);
    }
}

/// <summary>
/// Finalized drawing document returned by Grafcet-FB pipeline entrypoints.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class GrafcetDrawingDocument :
    IEquatable<GrafcetDrawingDocument>,
    IStructuralEquatable,
    IComparable<GrafcetDrawingDocument>,
    IComparable,
    IStructuralComparable
{
    /// <summary>
    /// Paper code, millimetre dimensions and the PdfPaper value are stored separately, and the
    /// constructor does not check that they agree.
    /// </summary>
    internal string paperCodeValue;
    internal double widthMillimetres;
    internal double heightMillimetres;
    internal PdfPaper paperSize;
    internal string layoutVariant;
    internal string languageCode;
    /// <summary>
    /// Compared and equated as an F# list, element by element, through each GrafcetSheet's own
    /// structural members.
    /// </summary>
    internal FSharpList<GrafcetSheet> sheetList;
    internal GrafcetLayoutVerification verificationResult;

    public GrafcetDrawingDocument(
        string paperCode,
        double widthMm,
        double heightMm,
        PdfPaper pdfPaper,
        string layoutVariantId,
        string language,
        FSharpList<GrafcetSheet> sheets,
        GrafcetLayoutVerification verification)
    {
        paperCodeValue = paperCode;
        widthMillimetres = widthMm;
        heightMillimetres = heightMm;
        paperSize = pdfPaper;
        layoutVariant = layoutVariantId;
        languageCode = language;
        sheetList = sheets;
        verificationResult = verification;
    }

    public string PaperCode => paperCodeValue;

    public double WidthMm => widthMillimetres;

    public double HeightMm => heightMillimetres;

    public PdfPaper PdfPaper => paperSize;

    public string LayoutVariantId => layoutVariant;

    public string Language => languageCode;

    public FSharpList<GrafcetSheet> Sheets => sheetList;

    public GrafcetLayoutVerification Verification => verificationResult;

    public override string ToString()
    {
        var format = new PrintfFormat<FSharpFunc<GrafcetDrawingDocument, string>, Unit, string, string, GrafcetDrawingDocument>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GrafcetDrawingDocument, string>>(format).Invoke(this);
    }

    /// <summary>
    /// Orders by &lt; and &gt;, then ==; only when a side is NaN do all three tests fail and the
    /// supplied comparer decides, as with NaN against 210.0.
    /// </summary>
    private static int CompareDoubles(IComparer comp, double left, double right)
    {
        if (left < right)
        {
            return -1;
        }

        if (left > right)
        {
            return 1;
        }

        if (left == right)
        {
            return 0;
        }

        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
    }

    /// <summary>
    /// Treats two NaN values as equal, which == alone does not; only Equals(GrafcetDrawingDocument)
    /// uses it.
    /// </summary>
    private static bool DoublesEqual(double left, double right)
    {
        if (left == right)
        {
            return true;
        }

        return double.IsNaN(left) && double.IsNaN(right);
    }

    private static int CombineHash(int accumulated, int value)
    {
        // Adds the next value to the running hash shifted left by 6 and right by 2, plus a fixed
        // constant; for example, accumulated 0 and value 5 give -1640531522.
        return -1640531527 + (value + ((accumulated << 6) + (accumulated >> 2)));
    }

    /// <summary>
    /// Returns the first non-zero field result, so the paper code dominates and the verification
    /// only breaks full ties. Strings are compared ordinally, independent of culture.
    /// </summary>
    private int CompareWith(GrafcetDrawingDocument other, IComparer comp)
    {
        if (other == null)
        {
            return 1;
        }

        int result = string.CompareOrdinal(paperCodeValue, other.paperCodeValue);
        if (result != 0)
        {
            return result;
        }

        result = CompareDoubles(comp, widthMillimetres, other.widthMillimetres);
        if (result != 0)
        {
            return result;
        }

        result = CompareDoubles(comp, heightMillimetres, other.heightMillimetres);
        if (result != 0)
        {
            return result;
        }

        // PdfPaper, the sheet list and the verification use their own structural CompareTo with
        // the same comparer.
        result = paperSize.CompareTo((object)other.paperSize, comp);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(layoutVariant, other.layoutVariant);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(languageCode, other.languageCode);
        if (result != 0)
        {
            return result;
        }

        result = sheetList.CompareTo((object)other.sheetList, comp);
        if (result != 0)
        {
            return result;
        }

        // Calling CompareTo on the field means it must be non-null whenever every earlier field
        // ties.
        return verificationResult.CompareTo((object)other.verificationResult, comp);
    }

    public int CompareTo(GrafcetDrawingDocument obj)
    {
        // The F# generic comparer is also passed into the nested PdfPaper, sheet list and
        // verification comparisons.
        return CompareWith(obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((GrafcetDrawingDocument)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        return CompareWith((GrafcetDrawingDocument)obj, comp);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Folds fields in reverse declaration order starting from zero; null strings contribute 0,
        // and string hashes ignore the comparer.
        int hash = 0;
        hash = CombineHash(hash, verificationResult.GetHashCode(comp));
        hash = CombineHash(hash, sheetList.GetHashCode(comp));
        hash = CombineHash(hash, languageCode?.GetHashCode() ?? 0);
        hash = CombineHash(hash, layoutVariant?.GetHashCode() ?? 0);
        hash = CombineHash(hash, paperSize.GetHashCode(comp));
        hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, heightMillimetres));
        hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, widthMillimetres));
        hash = CombineHash(hash, paperCodeValue?.GetHashCode() ?? 0);
        return hash;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(GrafcetDrawingDocument obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }

        // Dimensions use ==, so two NaN widths are unequal here while
        // Equals(GrafcetDrawingDocument) treats them as equal.
        return string.Equals(paperCodeValue, obj.paperCodeValue)
            && widthMillimetres == obj.widthMillimetres
            && heightMillimetres == obj.heightMillimetres
            && paperSize.Equals((object)obj.paperSize, comp)
            && string.Equals(layoutVariant, obj.layoutVariant)
            && string.Equals(languageCode, obj.languageCode)
            && sheetList.Equals((object)obj.sheetList, comp)
            && verificationResult.Equals(obj.verificationResult, comp);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is GrafcetDrawingDocument other && Equals(other, comp);
    }

    public bool Equals(GrafcetDrawingDocument obj)
    {
        if (obj == null)
        {
            return false;
        }

        // DoublesEqual lets NaN match NaN, and F# ER equality on the sheet list likewise treats
        // NaN inside sheets as equal.
        return string.Equals(paperCodeValue, obj.paperCodeValue)
            && DoublesEqual(widthMillimetres, obj.widthMillimetres)
            && DoublesEqual(heightMillimetres, obj.heightMillimetres)
            && paperSize.Equals(obj.paperSize)
            && string.Equals(layoutVariant, obj.layoutVariant)
            && string.Equals(languageCode, obj.languageCode)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(sheetList, obj.sheetList)
            && verificationResult.Equals(obj.verificationResult);
    }

    public override bool Equals(object obj)
    {
        // Any argument that is not a GrafcetDrawingDocument, including null, yields false.
        return obj is GrafcetDrawingDocument other && Equals(other);
    }
}
