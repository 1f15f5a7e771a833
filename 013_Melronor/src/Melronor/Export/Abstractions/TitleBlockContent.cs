/*
 * Two immutable records used by PDF export: title-block text fields and an RGB colour, each with
 * structural equality, ordering and hashing in the F# style. The title block compares its leading
 * fields itself with ordinal string rules, in the order project, drawing title, drawing number and
 * revision, and hands the remaining work to PdfHelpers, passing along the revision result. The
 * colour delegates its ordering to PdfHelpers and builds its hash by folding its three channels.
 * Both print through the F# "%+A" formatter. Different equality overloads can disagree on NaN
 * channels and on which title fields are checked directly.
 */
using System;
using System.Collections;
using AddressParsing;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    /// <summary>
    /// Title-block fields as plain text.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PdfTitleBlock : IEquatable<PdfTitleBlock>, IStructuralEquatable, IComparable<PdfTitleBlock>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// These fields are internal, so code in the same assembly can read them. Within this class
        /// they are assigned only in the constructor, which keeps instances unchanged after
        /// construction.
        /// </summary>
        internal string project;
        internal string drawingTitle;
        internal string drawingNo;
        internal string revision;
        internal string scale;
        internal string unit;
        internal string owner;
        internal string drawnBy;
        internal string checkedBy;
        internal string approvedBy;
        internal string issueDate;
        internal string sourceHash;
        internal string sealDigest;

        /// <summary>
        /// Each argument is stored as given, with no null or format check, so any field may be
        /// null. string.CompareOrdinal and string.Equals below both accept null, and null sorts
        /// before any string.
        /// </summary>
        public PdfTitleBlock(string project, string drawingTitle, string drawingNo, string revision, string scale, string unit, string owner, string drawnBy, string checkedBy, string approvedBy, string issueDate, string sourceHash, string sealDigest)
        {
            this.project = project;
            this.drawingTitle = drawingTitle;
            this.drawingNo = drawingNo;
            this.revision = revision;
            this.scale = scale;
            this.unit = unit;
            this.owner = owner;
            this.drawnBy = drawnBy;
            this.checkedBy = checkedBy;
            this.approvedBy = approvedBy;
            this.issueDate = issueDate;
            this.sourceHash = sourceHash;
            this.sealDigest = sealDigest;
        }

        public string Project { get { return project; } }
        public string DrawingTitle { get { return drawingTitle; } }
        public string DrawingNo { get { return drawingNo; } }
        public string Revision { get { return revision; } }
        public string Scale { get { return scale; } }
        public string Unit { get { return unit; } }
        public string Owner { get { return owner; } }
        public string DrawnBy { get { return drawnBy; } }
        public string CheckedBy { get { return checkedBy; } }
        public string ApprovedBy { get { return approvedBy; } }
        public string IssueDate { get { return issueDate; } }
        public string SourceHash { get { return sourceHash; } }
        public string SealDigest { get { return sealDigest; } }

        public override string ToString()
        {
            // The format object is rebuilt on every call, and "%+A" prints the record field by
            // field.
            var format = new PrintfFormat<FSharpFunc<PdfTitleBlock, string>, Microsoft.FSharp.Core.Unit, string, string, PdfTitleBlock>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PdfTitleBlock, string>>(format).Invoke(this);
        }

        /// <summary>
        /// A null argument sorts below this instance, so the method returns 1. Otherwise the first
        /// non-zero ordinal result wins: a project of "A" against "B" gives a negative value
        /// whatever the later fields hold.
        /// </summary>
        public int CompareTo(PdfTitleBlock obj)
        {
            if (obj == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(project, obj.project);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(drawingTitle, obj.drawingTitle);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(drawingNo, obj.drawingNo);
            if (result != 0)
            {
                return result;
            }
            // For revision, only a negative result returns at once. A zero or positive result is
            // handed, with both records, to PdfHelpers.CompareTitleBlockUpper, which produces the
            // final value.
            result = string.CompareOrdinal(revision, obj.revision);
            if (result < 0)
            {
                return result;
            }
            return PdfHelpers.CompareTitleBlockUpper(this, obj, result, null);
        }

        /// <summary>
        /// This is a plain cast with no type test. An argument of another type throws
        /// InvalidCastException, while null passes through and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((PdfTitleBlock)obj);
        }

        /// <summary>
        /// This runs the same ordinal chain as CompareTo(PdfTitleBlock), but its tail goes to
        /// CompareTitleBlockFieldsWithCount instead of CompareTitleBlockUpper.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            PdfTitleBlock other = (PdfTitleBlock)obj;
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(project, other.project);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(drawingTitle, other.drawingTitle);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(drawingNo, other.drawingNo);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(revision, other.revision);
            if (result < 0)
            {
                return result;
            }
            return PdfHelpers.CompareTitleBlockFieldsWithCount(this, other, result, null);
        }

        /// <summary>
        /// The hash comes entirely from PdfHelpers.GetTitleBlockHashCode. comp is not forwarded, so
        /// the comparer given does not change the result.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return PdfHelpers.GetTitleBlockHashCode(this, null);
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The first four text fields are checked with ordinal string.Equals, stopping at the first
        /// mismatch, and TitleBlockUpperEquals decides the rest.
        /// </summary>
        public bool Equals(PdfTitleBlock obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(project, obj.project)
                && string.Equals(drawingTitle, obj.drawingTitle)
                && string.Equals(drawingNo, obj.drawingNo)
                && string.Equals(revision, obj.revision)
                && PdfHelpers.TitleBlockUpperEquals(this, obj, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            PdfTitleBlock other = obj as PdfTitleBlock;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Revision is not compared directly here. Once project, title and number match,
        /// TitleBlockFullEquals decides.
        /// </summary>
        public bool Equals(PdfTitleBlock obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(project, obj.project)
                && string.Equals(drawingTitle, obj.drawingTitle)
                && string.Equals(drawingNo, obj.drawingNo)
                && PdfHelpers.TitleBlockFullEquals(this, obj, null);
        }

        /// <summary>
        /// The as-cast turns null or a value of another type into false instead of throwing.
        /// </summary>
        public override bool Equals(object obj)
        {
            PdfTitleBlock other = obj as PdfTitleBlock;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>Simple RGB colour.</summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PdfColor : IEquatable<PdfColor>, IStructuralEquatable, IComparable<PdfColor>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Channels are stored without clamping, so any double, including NaN, is kept.
        /// </summary>
        internal double red;
        internal double green;
        internal double blue;

        public PdfColor(double r, double g, double b)
        {
            red = r;
            green = g;
            blue = b;
        }

        public double R { get { return red; } }
        public double G { get { return green; } }
        public double B { get { return blue; } }

        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<PdfColor, string>, Microsoft.FSharp.Core.Unit, string, string, PdfColor>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PdfColor, string>>(format).Invoke(this);
        }

        /// <summary>
        /// A null argument ranks below this colour. Otherwise ordering comes from
        /// PdfHelpers.ComparePdfColor.
        /// </summary>
        public int CompareTo(PdfColor obj)
        {
            if (obj == null)
            {
                return 1;
            }
            return PdfHelpers.ComparePdfColor(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((PdfColor)obj);
        }

        /// <summary>
        /// Unlike CompareTo(PdfColor), this path forwards the supplied comparer to
        /// ComparePdfColorWithComparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            PdfColor other = (PdfColor)obj;
            if (other == null)
            {
                return 1;
            }
            return PdfHelpers.ComparePdfColorWithComparer(comp, this, other, null);
        }

        /// <summary>
        /// Starting from 0, the channels are mixed in the order blue, green, red. Each step adds
        /// the channel's comparer hash and the shifted previous hash to the constant, so equal
        /// channel values in swapped positions usually give different hashes.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, blue) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, green) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, red) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// This overload uses ==, so a colour with a NaN channel is unequal even to itself here.
        /// Equals(PdfColor) below treats NaN as equal to NaN, so for new PdfColor(double.NaN, 0, 0)
        /// the two overloads disagree.
        /// </summary>
        public bool Equals(PdfColor obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return red == obj.red && green == obj.green && blue == obj.blue;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            PdfColor other = obj as PdfColor;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(PdfColor obj)
        {
            if (obj == null)
            {
                return false;
            }
            return SameValue(red, obj.red)
                && SameValue(green, obj.green)
                && SameValue(blue, obj.blue);
        }

        public override bool Equals(object obj)
        {
            PdfColor other = obj as PdfColor;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// This returns true for numerically equal values, so 0.0 matches -0.0, and also when both
        /// values are NaN.
        /// </summary>
        private static bool SameValue(double a, double b)
        {
            return a == b || (double.IsNaN(a) && double.IsNaN(b));
        }
    }
}
