/*
 * Holds one language's captions as an immutable record: a language code, fifteen field labels
 * (owner, project, title, drawing number, revision, sheet and others), a normative citation text
 * and a default document type. All eighteen strings arrive through the single constructor and are
 * only read afterwards through matching properties. Equality, ordering and hashing hand most of
 * their work to SheetUtilities, passing this instance, the other instance and a null argument. The
 * typed Equals first checks eight captions inline before deferring. The object-based and
 * comparer-based overloads route to SheetUtilities either directly or through the typed overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using AddressParsing;
using Microsoft.FSharp.Core;
namespace Melronor.Export.Abstractions
{
    /// <summary>
    /// Serializable lets runtime serializers persist the eighteen fields. The CompilationMapping
    /// RecordType marker, together with the field indexes 0 to 17 on the properties, lets
    /// FSharp.Core reflection and the %A printer treat the class as a record whose fields follow
    /// constructor order.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Iso7200LocalizedCaptions : IEquatable<Iso7200LocalizedCaptions>, IStructuralEquatable, IComparable<Iso7200LocalizedCaptions>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are hidden from the debugger so that only the properties appear there.
        /// They are internal and readonly, assigned once in the constructor, and the Equals methods
        /// read another instance's copies directly rather than through its properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string languageCodeValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string ownerLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string projectLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string titleLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string documentTypeLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string drawingNoLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string revisionLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sheetLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string languageFieldLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string drawnByLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string checkedByLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string approvedByLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string issueDateLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string scaleLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string unitLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string semanticSourceLabelValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string normativeCitationValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string defaultDocumentTypeValue;

        /// <summary>
        /// Each property returns its backing field unchanged. The number in its CompilationMapping
        /// attribute is its position in the constructor's parameter list, so adding or reordering a
        /// caption means updating these indexes, the constructor and the equality code together.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string LanguageCode
        {
            [DebuggerNonUserCode]
            get
            {
                return languageCodeValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string OwnerLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return ownerLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string ProjectLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return projectLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string TitleLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return titleLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string DocumentTypeLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return documentTypeLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string DrawingNoLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return drawingNoLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string RevisionLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return revisionLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string SheetLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return sheetLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string LanguageFieldLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return languageFieldLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public string DrawnByLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return drawnByLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public string CheckedByLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return checkedByLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public string ApprovedByLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return approvedByLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public string IssueDateLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return issueDateLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public string ScaleLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return scaleLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public string UnitLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return unitLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public string SemanticSourceLabel
        {
            [DebuggerNonUserCode]
            get
            {
                return semanticSourceLabelValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public string NormativeCitation
        {
            [DebuggerNonUserCode]
            get
            {
                return normativeCitationValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public string DefaultDocumentType
        {
            [DebuggerNonUserCode]
            get
            {
                return defaultDocumentTypeValue;
            }
        }

        /// <summary>
        /// DynamicDependency keeps all public and non-public fields and properties of this type
        /// when the app is trimmed, so reflection-based formatting such as ToString still finds
        /// them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Iso7200LocalizedCaptions))]
        public Iso7200LocalizedCaptions(string languageCode, string ownerLabel, string projectLabel, string titleLabel, string documentTypeLabel, string drawingNoLabel, string revisionLabel, string sheetLabel, string languageFieldLabel, string drawnByLabel, string checkedByLabel, string approvedByLabel, string issueDateLabel, string scaleLabel, string unitLabel, string semanticSourceLabel, string normativeCitation, string defaultDocumentType)
        {
            // Arguments are stored exactly as given, with no null, empty or length checks. A null
            // caption is kept, and the typed Equals below counts it as equal to another null.
            languageCodeValue = languageCode;
            ownerLabelValue = ownerLabel;
            projectLabelValue = projectLabel;
            titleLabelValue = titleLabel;
            documentTypeLabelValue = documentTypeLabel;
            drawingNoLabelValue = drawingNoLabel;
            revisionLabelValue = revisionLabel;
            sheetLabelValue = sheetLabel;
            languageFieldLabelValue = languageFieldLabel;
            drawnByLabelValue = drawnByLabel;
            checkedByLabelValue = checkedByLabel;
            approvedByLabelValue = approvedByLabel;
            issueDateLabelValue = issueDateLabel;
            scaleLabelValue = scaleLabel;
            unitLabelValue = unitLabel;
            semanticSourceLabelValue = semanticSourceLabel;
            normativeCitationValue = normativeCitation;
            defaultDocumentTypeValue = defaultDocumentType;
        }

        public override string ToString()
        {
            // Builds a formatter from the %+A pattern and applies it to this instance. The result
            // is FSharp.Core's structured text form of the record rather than the bare type name
            // that object.ToString would return.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Iso7200LocalizedCaptions, string>>(new PrintfFormat<FSharpFunc<Iso7200LocalizedCaptions, string>, Unit, string, string, Iso7200LocalizedCaptions>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordering is decided by SheetUtilities.CompareCaptionsAtoE, given this instance, the
        /// other one (possibly null) and a null third argument. The sign convention of the result
        /// is whatever that helper returns.
        /// </summary>
        public int CompareTo(Iso7200LocalizedCaptions obj)
        {
            if (this != null)
            {
                return SheetUtilities.CompareCaptionsAtoE(this, obj, null);
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // The cast turns a null argument into a null captions reference but throws
            // InvalidCastException for an object of any other type, so comparing against a
            // different type fails instead of returning an order.
            return CompareTo((Iso7200LocalizedCaptions)obj);
        }

        /// <summary>
        /// Casts once up front, so a wrong type fails before any comparison runs, then passes both
        /// the untyped object and its cast copy to SheetUtilities.CompareCaptionsAtoEDirect.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            var obj2 = (Iso7200LocalizedCaptions)obj;
            if (this != null)
            {
                return SheetUtilities.CompareCaptionsAtoEDirect(this, obj, obj2, null);
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The hash comes from SheetUtilities.GetCaptionsHashCode, while the typed Equals checks
        /// fields itself. Anyone changing which captions count toward equality must keep this
        /// helper's result identical for any two instances that Equals treats as equal, or
        /// dictionaries and hash sets keyed on captions will miss entries.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return SheetUtilities.GetCaptionsHashCode(this, null);
            }
            return 0;
        }

        public override int GetHashCode()
        {
            // Routes the parameterless hash through the structural overload with FSharp.Core's
            // generic equality comparer, so both entry points yield the same value.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// A null other instance gives false. Otherwise SheetUtilities.CaptionsEqualAtoE alone
        /// decides, without the eight inline string checks that the single-argument Equals performs
        /// first.
        /// </summary>
        public bool Equals(Iso7200LocalizedCaptions obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return SheetUtilities.CaptionsEqualAtoE(this, obj, null);
                }
                return false;
            }
            return obj == null;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var iso7200LocalizedCaptions = this;
            // The as cast yields null both for a null argument and for an object of another type,
            // and either case returns false without calling the helper.
            var iso7200LocalizedCaptions2 = obj as Iso7200LocalizedCaptions;
            if (iso7200LocalizedCaptions2 != null)
            {
                return iso7200LocalizedCaptions.Equals(iso7200LocalizedCaptions2, comp);
            }
            return false;
        }

        /// <summary>
        /// Checks run in declaration order from language code to sheet label and stop at the first
        /// mismatch. Only when all eight match is the decision handed to
        /// SheetUtilities.CaptionsEqualInOrder.
        /// </summary>
        public bool Equals(Iso7200LocalizedCaptions obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // string.Equals on two strings compares ordinally and case-sensitively, and
                    // two nulls count as equal. For example, a language code of de against DE
                    // returns false here before any label is examined.
                    if (string.Equals(languageCodeValue, obj.languageCodeValue))
                    {
                        if (string.Equals(ownerLabelValue, obj.ownerLabelValue))
                        {
                            if (string.Equals(projectLabelValue, obj.projectLabelValue))
                            {
                                if (string.Equals(titleLabelValue, obj.titleLabelValue))
                                {
                                    if (string.Equals(documentTypeLabelValue, obj.documentTypeLabelValue))
                                    {
                                        if (string.Equals(drawingNoLabelValue, obj.drawingNoLabelValue))
                                        {
                                            if (string.Equals(revisionLabelValue, obj.revisionLabelValue))
                                            {
                                                if (string.Equals(sheetLabelValue, obj.sheetLabelValue))
                                                {
                                                    // All eight leading captions matched, so whatever
                                                    // CaptionsEqualInOrder returns becomes the result.
                                                    return SheetUtilities.CaptionsEqualInOrder(this, obj, null);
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
            return obj == null;
        }

        public override bool Equals(object obj)
        {
            // Follows the same pattern as the structural overload: null or another type gives
            // false, while a captions instance goes through the typed Equals with its inline field
            // checks.
            var obj2 = obj as Iso7200LocalizedCaptions;
            if (obj2 != null)
            {
                return Equals(obj2);
            }
            return false;
        }
    }
}
