/*
 * Defines two immutable F# record types for an electrical schematic export. A SchematicModel holds
 * project-level strings and a list of SchematicSheet values, and each sheet holds its own list of
 * SchematicPrimitive values. Equality, hashing and ordering compare a few leading fields inline
 * and leave the rest to ComparisonHelpers. ComparisonHelpers therefore decides how the remaining
 * fields take part. Changing field order or adding fields means updating the constructors, the
 * CompilationMapping indices and those helper calls together.
 */
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using System;
using System.Runtime;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using App.Reporting;

#nullable enable
namespace Melronor.Export.Electrical
{
    /// <summary>
    /// One sheet of a schematic: a number, a kind, a title and drawing number, and the primitives
    /// drawn on it. All fields are readonly and set only by the constructor, so a sheet never
    /// changes after it is built.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class SchematicSheet : global::System.IEquatable<SchematicSheet>, global::System.Collections.IStructuralEquatable, global::System.IComparable<SchematicSheet>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Backing field for Index, and the only non-string scalar of the sheet; it is folded into
        /// the hash last and compared first in Equals.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int index;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string kind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string title;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string drawingNo;

        /// <summary>
        /// Immutable F# list, so sharing it between sheets cannot let one sheet change another's
        /// contents.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<SchematicPrimitive> primitives;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int Index
        {
            [DebuggerNonUserCode]
            get
            {
                return index;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Kind
        {
            [DebuggerNonUserCode]
            get
            {
                return kind;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Title
        {
            [DebuggerNonUserCode]
            get
            {
                return title;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string DrawingNo
        {
            [DebuggerNonUserCode]
            get
            {
                return drawingNo;
            }
        }

        /// <summary>
        /// Field index 4 marks this as the last record field, matching the constructor's final
        /// argument.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<SchematicPrimitive> Primitives
        {
            [DebuggerNonUserCode]
            get
            {
                return primitives;
            }
        }

        /// <summary>
        /// Stores each argument as given, with no null or range checks, so empty strings, null
        /// strings and an empty primitive list are all accepted.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SchematicSheet))]
        public SchematicSheet(int index, string kind, string title, string drawingNo, FSharpList<SchematicPrimitive> primitives)
        {
            this.index = index;
            this.kind = kind;
            this.title = title;
            this.drawingNo = drawingNo;
            this.primitives = primitives;
        }

        public override string ToString()
        {
            // Builds the text with F#'s structured %A printing of this record rather than a
            // hand-written format, so new fields appear in the output automatically.
            return PrintFormatToString(new PrintfFormat<FSharpFunc<SchematicSheet, string>, Microsoft.FSharp.Core.Unit, string, string, SchematicSheet>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordering of two sheets is decided wholly by ComparisonHelpers.CompareSheets, and no
        /// fields are compared here first.
        /// </summary>
        public int CompareTo(SchematicSheet obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return ComparisonHelpers.CompareSheets(this, obj, null);
                }
                // A non-null sheet sorts after a null one, so nulls come first in an ascending
                // sort.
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
            // A null argument casts to null and yields 1 through the overload above; an object of
            // another type throws InvalidCastException at the cast.
            return this.CompareTo((SchematicSheet)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The cast runs before any null test, so a wrong-typed argument throws here too, and
            // null passes through as a null sheet.
            SchematicSheet schematicSheet = (SchematicSheet)obj;
            if (this != null)
            {
                if ((SchematicSheet)obj != null)
                {
                    // The caller's comparer is handed on to CompareSheetsUsing, so nested values
                    // can be ordered by it instead of the default.
                    return ComparisonHelpers.CompareSheetsUsing(comp, this, schematicSheet, null);
                }
                return 1;
            }
            if ((SchematicSheet)obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Folds fields in from primitives up to index, starting from zero; each step adds
                // the field's hash plus the running value shifted left 6 and right 2 to a fixed
                // constant. With num 0, the first step is just the constant plus the list hash,
                // and later fields mix in the earlier result.
                num = -1640531527 + (primitives.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // Null strings contribute 0, so a null drawing number and a string whose hash is 0
                // feed the same value into the mix.
                num = -1640531527 + ((drawingNo?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((title?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((kind?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                // Index is added as its raw int value, so two sheets differing only in index
                // usually get different hashes.
                return -1640531527 + (index + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Uses F#'s generic equality comparer so the plain hash agrees with the structural
            // equality used by Equals.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first mismatch: index, then kind, title
        /// and drawing number by ordinal string equality, then the primitive lists.
        /// </summary>
        public bool Equals(SchematicSheet obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (index == obj.index)
                    {
                        if (string.Equals(kind, obj.kind))
                        {
                            if (string.Equals(title, obj.title))
                            {
                                if (string.Equals(drawingNo, obj.drawingNo))
                                {
                                    FSharpList<SchematicPrimitive> fSharpList = primitives;
                                    FSharpList<SchematicPrimitive> other = obj.primitives;
                                    // Only the primitive list comparison uses the supplied
                                    // comparer; the strings and the int are always compared
                                    // directly.
                                    return fSharpList.Equals(other, comp);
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
            // Reached only when this is null, in which case two nulls count as equal.
            return !(obj != null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SchematicSheet schematicSheet = this;
            // The as-cast yields null for null or any non-sheet object, and both cases return
            // false without calling the typed overload.
            SchematicSheet schematicSheet2 = obj as SchematicSheet;
            if (schematicSheet2 != null)
            {
                return schematicSheet.Equals(schematicSheet2, comp);
            }
            return false;
        }

        /// <summary>
        /// Same field order as the comparer overload, but the primitive lists are compared with
        /// F#'s equivalence-relation structural equality instead of a caller-supplied comparer.
        /// </summary>
        public bool Equals(SchematicSheet obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (index == obj.index)
                    {
                        if (string.Equals(kind, obj.kind))
                        {
                            if (string.Equals(title, obj.title))
                            {
                                if (string.Equals(drawingNo, obj.drawingNo))
                                {
                                    // Element-by-element list equality, so two sheets with equal
                                    // primitives in a different order are not equal.
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SchematicPrimitive>>(primitives, obj.primitives);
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
            return !(obj != null);
        }

        public sealed override bool Equals(object obj)
        {
            // A null or wrong-typed argument makes the as-cast null, so it returns false instead
            // of throwing.
            SchematicSheet schematicSheet = obj as SchematicSheet;
            if (schematicSheet != null)
            {
                return Equals(schematicSheet);
            }
            return false;
        }
    }

    /// <summary>
    /// Top-level export record: project identity and vendor, two hash strings, the ordered sheets,
    /// and title-block strings for language, revision, owner, people and issue date. It is
    /// immutable like SchematicSheet.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class SchematicModel : global::System.IEquatable<SchematicModel>, global::System.Collections.IStructuralEquatable, global::System.IComparable<SchematicModel>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string project;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string vendor;

        /// <summary>
        /// Kept as a plain string, and among the fields tested inline it is the third and last
        /// compared.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sourceHash;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sealDigest;

        /// <summary>
        /// The order of sheets in this list is kept as given; nothing here sorts or renumbers them
        /// by Index.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<SchematicSheet> sheets;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string language;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string revision;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string owner;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string drawnBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string checkedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string approvedBy;

        /// <summary>
        /// The issue date is held as free text, so ordinal comparison orders it by characters, not
        /// by calendar date.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string issueDate;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Project
        {
            [DebuggerNonUserCode]
            get
            {
                return project;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Vendor
        {
            [DebuggerNonUserCode]
            get
            {
                return vendor;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string SourceHash
        {
            [DebuggerNonUserCode]
            get
            {
                return sourceHash;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string SealDigest
        {
            [DebuggerNonUserCode]
            get
            {
                return sealDigest;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<SchematicSheet> Sheets
        {
            [DebuggerNonUserCode]
            get
            {
                return sheets;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string Language
        {
            [DebuggerNonUserCode]
            get
            {
                return language;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string Revision
        {
            [DebuggerNonUserCode]
            get
            {
                return revision;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string Owner
        {
            [DebuggerNonUserCode]
            get
            {
                return owner;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string DrawnBy
        {
            [DebuggerNonUserCode]
            get
            {
                return drawnBy;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public string CheckedBy
        {
            [DebuggerNonUserCode]
            get
            {
                return checkedBy;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public string ApprovedBy
        {
            [DebuggerNonUserCode]
            get
            {
                return approvedBy;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public string IssueDate
        {
            [DebuggerNonUserCode]
            get
            {
                return issueDate;
            }
        }

        /// <summary>
        /// Arguments map one to one onto fields in CompilationMapping order, and none are validated
        /// or normalised.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SchematicModel))]
        public SchematicModel(string project, string vendor, string sourceHash, string sealDigest, FSharpList<SchematicSheet> sheets, string language, string revision, string owner, string drawnBy, string checkedBy, string approvedBy, string issueDate)
        {
            this.project = project;
            this.vendor = vendor;
            this.sourceHash = sourceHash;
            this.sealDigest = sealDigest;
            this.sheets = sheets;
            this.language = language;
            this.revision = revision;
            this.owner = owner;
            this.drawnBy = drawnBy;
            this.checkedBy = checkedBy;
            this.approvedBy = approvedBy;
            this.issueDate = issueDate;
        }

        public override string ToString()
        {
            // Same structured printing as SchematicSheet, which also prints each nested sheet and
            // its primitives.
            return PrintFormatToString(new PrintfFormat<FSharpFunc<SchematicModel, string>, Microsoft.FSharp.Core.Unit, string, string, SchematicModel>("%+A")).Invoke(this);
        }

        public int CompareTo(SchematicModel obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Compares project, then vendor, then sourceHash with ordinal string
                    // comparison and returns the first non-zero result. For example, project "A"
                    // against "B" returns a negative value at once, and vendor is never looked at.
                    int num = string.CompareOrdinal(project, obj.project);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(vendor, obj.vendor);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    int num3 = string.CompareOrdinal(sourceHash, obj.sourceHash);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    // Reached only when all three leading strings are equal; the remaining fields
                    // and the sheet list are ordered by CompareModels.
                    return ComparisonHelpers.CompareModels(this, obj, null);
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
            // Null casts through to the typed overload and gives 1; any other type throws
            // InvalidCastException.
            return this.CompareTo((SchematicModel)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            SchematicModel schematicModel = (SchematicModel)obj;
            if (this != null)
            {
                if ((SchematicModel)obj != null)
                {
                    int num = string.CompareOrdinal(project, schematicModel.project);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(vendor, schematicModel.vendor);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // Here only a negative sourceHash result returns early.
                    int num3 = string.CompareOrdinal(sourceHash, schematicModel.sourceHash);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    // When the sourceHash result is zero or positive, it is passed on to
                    // CompareModelsUsing along with the comparer.
                    return ComparisonHelpers.CompareModelsUsing(comp, this, schematicModel, num3, null);
                }
                return 1;
            }
            if ((SchematicModel)obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // The whole hash, including which fields it covers, comes from GetModelHashCode
                // with the supplied comparer.
                return ComparisonHelpers.GetModelHashCode(comp, this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Same generic equality comparer as SchematicSheet, so dictionary keys built from
            // models hash consistently with Equals.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SchematicModel obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Project, vendor and sourceHash are tested inline with ordinal equality
                    // before the helper is asked about the rest.
                    if (string.Equals(project, obj.project))
                    {
                        if (string.Equals(vendor, obj.vendor))
                        {
                            if (string.Equals(sourceHash, obj.sourceHash))
                            {
                                // Only after the three strings match does EqualModelsUsing receive
                                // the comparer for the remaining fields.
                                return ComparisonHelpers.EqualModelsUsing(this, obj, comp, null);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            // As with sheets, a null this equals only a null argument.
            return !(obj != null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SchematicModel schematicModel = this;
            // A non-model or null argument yields false without reaching the comparer overload.
            SchematicModel schematicModel2 = obj as SchematicModel;
            if (schematicModel2 != null)
            {
                return schematicModel.Equals(schematicModel2, comp);
            }
            return false;
        }

        public bool Equals(SchematicModel obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Tests project and vendor inline, then hands the rest of the comparison to
                    // EqualModels, without the sourceHash check that the comparer overload makes
                    // here.
                    if (string.Equals(project, obj.project))
                    {
                        if (string.Equals(vendor, obj.vendor))
                        {
                            return ComparisonHelpers.EqualModels(this, obj, null);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        public sealed override bool Equals(object obj)
        {
            // As-cast keeps this overload from throwing; anything that is not a SchematicModel is
            // simply unequal.
            SchematicModel schematicModel = obj as SchematicModel;
            if (schematicModel != null)
            {
                return Equals(schematicModel);
            }
            return false;
        }
    }
}
