/*
 * Defines two immutable record types for a layout export: a drawing title block and one row of a
 * schedule. Both offer read-only properties over internal fields, a constructor that sets every
 * field, F# "%+A" text formatting, and the .NET equality, hashing and ordering interfaces. Most
 * comparisons and hashes are handed to CadDrawingUtil. The title block also compares drawing
 * number and revision itself, and tests equality field by field.
 */
using System;
using System.Collections;
using App.Lookup;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

/// <summary>
/// Seven string fields make up the title block. Equality is based on all seven, and ordering starts
/// with drawingNo and then revision.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class LayoutTitleBlock : IEquatable<LayoutTitleBlock>, IStructuralEquatable, IComparable<LayoutTitleBlock>, IComparable, IStructuralComparable
{
    internal string drawingNo;
    internal string revision;
    internal string owner;
    internal string drawnBy;
    internal string checkedBy;
    internal string approvedBy;
    internal string issueDate;

    public string DrawingNo => drawingNo;
    public string Revision => revision;
    public string Owner => owner;
    public string DrawnBy => drawnBy;
    public string CheckedBy => checkedBy;
    public string ApprovedBy => approvedBy;
    public string IssueDate => issueDate;

    public LayoutTitleBlock(
        string drawingNo,
        string revision,
        string owner,
        string drawnBy,
        string checkedBy,
        string approvedBy,
        string issueDate)
    {
        this.drawingNo = drawingNo;
        this.revision = revision;
        this.owner = owner;
        this.drawnBy = drawnBy;
        this.checkedBy = checkedBy;
        this.approvedBy = approvedBy;
        this.issueDate = issueDate;
    }

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LayoutTitleBlock, string>>(
            new PrintfFormat<FSharpFunc<LayoutTitleBlock, string>, Unit, string, string, LayoutTitleBlock>("%+A")).Invoke(this);

    public int CompareTo(LayoutTitleBlock obj)
    {
        // A null argument sorts before every instance.
        if (obj == null) return 1;
        // Ordinal comparison orders by character code, ignoring culture. For example, "B-10" sorts
        // before "B-9" because '1' precedes '9'.
        int c = string.CompareOrdinal(drawingNo, obj.drawingNo);
        if (c != 0) return c;
        c = string.CompareOrdinal(revision, obj.revision);
        if (c != 0) return c;
        // Only reached when drawingNo and revision both match.
        return CadDrawingUtil.CompareTitleBlocksGeneric(this, obj, null);
    }

    /// <summary>
    /// A non-LayoutTitleBlock argument makes the cast throw. A null argument casts to null and
    /// returns 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((LayoutTitleBlock)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        var other = (LayoutTitleBlock)obj;
        if (other == null) return 1;
        int c = string.CompareOrdinal(drawingNo, other.drawingNo);
        if (c != 0) return c;
        c = string.CompareOrdinal(revision, other.revision);
        if (c != 0) return c;
        // Unlike the typed CompareTo, this ties to CompareTitleBlocks, and the supplied comparer
        // is not passed on.
        return CadDrawingUtil.CompareTitleBlocks(this, other, null);
    }

    /// <summary>
    /// The comparer argument is ignored. The hash comes from CadDrawingUtil alone.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => CadDrawingUtil.HashTitleBlock(this, null);

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// The comparer is ignored, so this is the same as the plain field-by-field Equals.
    /// </summary>
    public bool Equals(LayoutTitleBlock obj, IEqualityComparer comp) => Equals(obj);

    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is LayoutTitleBlock other && Equals(other, comp);

    /// <summary>
    /// string.Equals on two strings is ordinal and null-tolerant: two null fields count as equal,
    /// and a null against a value does not.
    /// </summary>
    public bool Equals(LayoutTitleBlock obj) =>
        obj != null
        && string.Equals(drawingNo, obj.drawingNo)
        && string.Equals(revision, obj.revision)
        && string.Equals(owner, obj.owner)
        && string.Equals(drawnBy, obj.drawnBy)
        && string.Equals(checkedBy, obj.checkedBy)
        && string.Equals(approvedBy, obj.approvedBy)
        && string.Equals(issueDate, obj.issueDate);

    public override bool Equals(object obj) => obj is LayoutTitleBlock other && Equals(other);
}

/// <summary>
/// One schedule line: row number, identifying strings, an optional three-number position, a
/// duration in an int, and sensor and actuator strings.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class LayoutScheduleRow : IEquatable<LayoutScheduleRow>, IStructuralEquatable, IComparable<LayoutScheduleRow>, IComparable, IStructuralComparable
{
    internal int rowNo;
    internal string unitId;
    internal string workPath;
    internal string assetId;
    internal string kind;
    /// <summary>
    /// An F# option, so a row can have no position at all.
    /// </summary>
    internal FSharpOption<Tuple<double, double, double>> positionMm;
    internal int durationMs;
    internal string sensorInput;
    internal string actuatorOutput;

    /// <summary>
    /// The property is named No but reads rowNo.
    /// </summary>
    public int No => rowNo;
    public string UnitId => unitId;
    public string WorkPath => workPath;
    public string AssetId => assetId;
    public string Kind => kind;
    public FSharpOption<Tuple<double, double, double>> PositionMmOpt => positionMm;
    public int DurationMs => durationMs;
    public string SensorInput => sensorInput;
    public string ActuatorOutput => actuatorOutput;

    public LayoutScheduleRow(
        int no,
        string unitId,
        string workPath,
        string assetId,
        string kind,
        FSharpOption<Tuple<double, double, double>> positionMmOpt,
        int durationMs,
        string sensorInput,
        string actuatorOutput)
    {
        rowNo = no;
        this.unitId = unitId;
        this.workPath = workPath;
        this.assetId = assetId;
        this.kind = kind;
        positionMm = positionMmOpt;
        this.durationMs = durationMs;
        this.sensorInput = sensorInput;
        this.actuatorOutput = actuatorOutput;
    }

    public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LayoutScheduleRow, string>>(
            new PrintfFormat<FSharpFunc<LayoutScheduleRow, string>, Unit, string, string, LayoutScheduleRow>("%+A")).Invoke(this);

    /// <summary>
    /// A null argument sorts first. Otherwise all field ordering is done by CompareScheduleRows.
    /// </summary>
    public int CompareTo(LayoutScheduleRow obj) =>
        obj == null ? 1 : CadDrawingUtil.CompareScheduleRows(this, obj, null);

    public int CompareTo(object obj) => CompareTo((LayoutScheduleRow)obj);

    public int CompareTo(object obj, IComparer comp)
    {
        var other = (LayoutScheduleRow)obj;
        // Passes both the original object and its cast, along with the comparer.
        return CadDrawingUtil.CompareScheduleRowsBoxed(comp, this, obj, other, null);
    }

    /// <summary>
    /// Unlike the title block, this forwards the comparer to the hash helper.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => CadDrawingUtil.HashScheduleRow(comp, this, null);

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// The comparer is forwarded here, unlike the comparer-less path below.
    /// </summary>
    public bool Equals(LayoutScheduleRow obj, IEqualityComparer comp) =>
        obj != null && CadDrawingUtil.EqualScheduleRowsWithComparer(this, obj, comp, null);

    public bool Equals(object obj, IEqualityComparer comp) =>
        obj is LayoutScheduleRow other && Equals(other, comp);

    /// <summary>
    /// No local null check. The null case is left to EqualScheduleRows.
    /// </summary>
    public bool Equals(LayoutScheduleRow obj) => CadDrawingUtil.EqualScheduleRows(this, obj, null);

    public override bool Equals(object obj) => obj is LayoutScheduleRow other && Equals(other);
}
