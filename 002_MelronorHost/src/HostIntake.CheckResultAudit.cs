/*
 * Defines immutable record types for intake results and a few small function objects that work
 * over Finding values. SheetDetail holds optional coverage, read-back and conversion-card data.
 * CheckResult pairs a Sheet model with its findings and a SheetDetail. AuditInput bundles a source
 * string, an SDF document and an IR project. The records get field-by-field equality and hashing;
 * SheetDetail and AuditInput also get ordering. The function objects are predicates and mappers
 * for list filtering and mapping, plus collectors that build a Finding through `finding` and
 * append it to a List<Finding> the caller passes in and owns, so results pile up in call order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// Immutable record whose three parts are each optional, where a null FSharpOption means None.
    /// Equality, hashing and ordering all visit coverage, then readBack, then conversionCard2, so
    /// two details are equal only when all three options match.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SheetDetail : IEquatable<SheetDetail>, System.Collections.IStructuralEquatable, IComparable<SheetDetail>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Set only by the constructor and never reassigned, which is what keeps equality and hash
        /// codes stable once an instance is used as a key.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Coverage> coverage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<FSharpList<string>> readBack;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<FSharpList<string>> conversionCard2;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FSharpOption<Coverage> Coverage
        {
            [DebuggerNonUserCode]
            get
            {
                return coverage;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<FSharpList<string>> ReadBack
        {
            [DebuggerNonUserCode]
            get
            {
                return readBack;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<FSharpList<string>> ConversionCard
        {
            [DebuggerNonUserCode]
            get
            {
                return conversionCard2;
            }
        }

        /// <summary>
        /// Stores its arguments as given, with no check or copy, so passing null for any option
        /// simply records None for that part.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SheetDetail))]
        public SheetDetail(FSharpOption<Coverage> coverage, FSharpOption<FSharpList<string>> readBack, FSharpOption<FSharpList<string>> conversionCard)
        {
            this.coverage = coverage;
            this.readBack = readBack;
            this.conversionCard2 = conversionCard;
        }

        public override string ToString()
        {
            // The "%+A" structured format prints the record with its field names, which is meant
            // for logs and debugging rather than parsing.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SheetDetail, string>, Unit, string, string, SheetDetail>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders field by field: the first field that differs decides the result. A null argument
        /// sorts before any instance, so comparing to null gives 1.
        /// </summary>
        public int CompareTo(SheetDetail obj)
        {
            if ((object)this == null)
            {
                if ((object)obj == null)
                {
                    return 0;
                }
                return -1;
            }
            if ((object)obj == null)
            {
                return 1;
            }
            // F# generic comparison orders None before any Some. A detail without coverage
            // therefore sorts ahead of one with coverage, whatever its other fields hold.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, coverage, obj.coverage);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, readBack, obj.readBack);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, conversionCard2, obj.conversionCard2);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an argument of another type, rather than
        /// returning a sign.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SheetDetail)obj);
        }

        /// <summary>
        /// Does the same walk as CompareTo(SheetDetail) but passes the caller's comparer down to
        /// each option, so a custom comparer reaches the list elements.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            SheetDetail sheetDetail = (SheetDetail)obj;
            if ((object)this == null)
            {
                if ((object)(SheetDetail)obj == null)
                {
                    return 0;
                }
                return -1;
            }
            object obj2 = (SheetDetail)obj;
            if (obj2 == null)
            {
                return 1;
            }
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, coverage, sheetDetail.coverage);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, readBack, sheetDetail.readBack);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, conversionCard2, sheetDetail.conversionCard2);
        }

        /// <summary>
        /// Folds each field's hash into a running value as hash = -1640531527 + (fieldHash + (hash
        /// &lt;&lt; 6) + (hash &gt;&gt; 2)). Starting from 0, the first step gives -1640531527 +
        /// hash(conversionCard2).
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return 0;
            }
            int hash = 0;
            // Fields are folded in reverse declaration order. Because the shifts mix in earlier
            // steps, swapping two field values changes the result.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, conversionCard2) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, readBack) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, coverage) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Short-circuits in field order, so a coverage mismatch returns false without comparing
        /// the lists.
        /// </summary>
        public bool Equals(SheetDetail obj, System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            if ((object)obj != null && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, coverage, obj.coverage) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, readBack, obj.readBack))
            {
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, conversionCard2, obj.conversionCard2);
            }
            return false;
        }

        /// <summary>
        /// Any argument that is not a SheetDetail, null included, gives false rather than an
        /// exception.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            SheetDetail obj2 = obj as SheetDetail;
            if (obj2 != null)
            {
                return Equals(obj2, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses F# ER equality, the same mode the parameterless GetHashCode matches, so equal
        /// details always hash alike.
        /// </summary>
        public bool Equals(SheetDetail obj)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            if ((object)obj != null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(coverage, obj.coverage) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(readBack, obj.readBack))
            {
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(conversionCard2, obj.conversionCard2);
            }
            return false;
        }

        /// <summary>
        /// This override and GetHashCode together let a SheetDetail act as a dictionary or set key
        /// by value.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SheetDetail obj2 = obj as SheetDetail;
            if (obj2 != null)
            {
                return Equals(obj2);
            }
            return false;
        }
    }

    /// <summary>
    /// The outcome of checking one sheet: the parsed Sheet model, the findings in list order, and
    /// the SheetDetail. It has equality and hashing but no ordering, so it cannot be sorted
    /// directly.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CheckResult : IEquatable<CheckResult>, System.Collections.IStructuralEquatable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Sheet model;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Finding> findings2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SheetDetail detail;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public Sheet Model
        {
            [DebuggerNonUserCode]
            get
            {
                return model;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<Finding> Findings
        {
            [DebuggerNonUserCode]
            get
            {
                return findings2;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public SheetDetail Detail
        {
            [DebuggerNonUserCode]
            get
            {
                return detail;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CheckResult))]
        public CheckResult(Sheet model, FSharpList<Finding> findings, SheetDetail detail)
        {
            this.model = model;
            this.findings2 = findings;
            this.detail = detail;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CheckResult, string>, Unit, string, string, CheckResult>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Uses the same fold as SheetDetail, over detail, then findings2, then model. It calls
        /// each field's own GetHashCode(comp), so the three fields are expected to be non-null
        /// here.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return 0;
            }
            int hash = 0;
            hash = -1640531527 + (detail.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (findings2.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (model.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Findings are compared as lists, so the same findings in a different order make two
        /// results unequal.
        /// </summary>
        public bool Equals(CheckResult obj, System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            if ((object)obj != null && model.Equals(obj.model, comp) && findings2.Equals((object)obj.findings2, comp))
            {
                return detail.Equals(obj.detail, comp);
            }
            return false;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            CheckResult obj2 = obj as CheckResult;
            if (obj2 != null)
            {
                return Equals(obj2, comp);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the model, the findings list and the detail all compare equal,
        /// checked in that order.
        /// </summary>
        public bool Equals(CheckResult obj)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            if ((object)obj != null && model.Equals(obj.model) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(findings2, obj.findings2))
            {
                return detail.Equals(obj.detail);
            }
            return false;
        }

        public sealed override bool Equals(object obj)
        {
            CheckResult obj2 = obj as CheckResult;
            if (obj2 != null)
            {
                return Equals(obj2);
            }
            return false;
        }
    }

    /// <summary>
    /// Stateless predicate that is true only for the two exact codes INTAKE-S101_SCHEMA and
    /// INTAKE-S105_UNKNOWN_RULE, compared ordinally and case-sensitively.
    /// </summary>
    [Serializable]
    internal sealed class SchemaOrUnknownRuleMatcher : FSharpFunc<Finding, bool>
    {
        /// <summary>
        /// A single shared instance is enough because the predicate keeps no state.
        /// </summary>
        internal static readonly SchemaOrUnknownRuleMatcher Instance = new SchemaOrUnknownRuleMatcher();

        [DebuggerNonUserCode]
        internal SchemaOrUnknownRuleMatcher()
        {
        }

        /// <summary>
        /// Any code other than the schema code falls through to the unknown-rule test, so for
        /// example "INTAKE-S102" gives false.
        /// </summary>
        public override bool Invoke(Finding f)
        {
            if (!string.Equals(f.codeText, "INTAKE-S101_SCHEMA"))
            {
                return string.Equals(f.codeText, "INTAKE-S105_UNKNOWN_RULE");
            }
            return true;
        }
    }

    /// <summary>
    /// Four-argument callback that turns (code, path, msg, fix) into a Finding through `finding`
    /// and the captured rules. The result goes into the shared list instead of being returned.
    /// </summary>
    [Serializable]
    internal sealed class FindingCollector : OptimizedClosures.FSharpFunc<string, string, string, FSharpOption<string>, Unit>
    {
        public IntakeRules Rules;

        /// <summary>
        /// This list is the caller's own, not a copy; every Invoke appends to it, and findings keep
        /// the order of the calls.
        /// </summary>
        public List<Finding> deeper;

        [DebuggerNonUserCode]
        internal FindingCollector(IntakeRules r, List<Finding> deeper)
        {
            this.Rules = r;
            this.deeper = deeper;
        }

        /// <summary>
        /// The returned null is F# unit. The call exists only for its side effect on `deeper`.
        /// </summary>
        public override Unit Invoke(string code, string path, string msg, FSharpOption<string> fix)
        {
            deeper.Add(finding(Rules, code, path, msg, fix));
            return null;
        }
    }

    /// <summary>
    /// Like FindingCollector but with a leading basis argument. After building the Finding it may
    /// swap the severity for one taken from Rules.severityOverrides.
    /// </summary>
    [Serializable]
    internal sealed class RuleOverrideCollector : OptimizedClosures.FSharpFunc<string, string, string, string, FSharpOption<string>, Unit>
    {
        public IntakeRules Rules;

        public List<Finding> deeper;

        [DebuggerNonUserCode]
        internal RuleOverrideCollector(IntakeRules r, List<Finding> deeper)
        {
            this.Rules = r;
            this.deeper = deeper;
        }

        /// <summary>
        /// The override map is keyed first by finding code, then by basis. For example, with
        /// overrides {code: {"strict": "error"}}, basis "strict" gives severity "error", while any
        /// other basis keeps the severity that `finding` chose.
        /// </summary>
        public override Unit Invoke(string basis, string code, string path, string msg, FSharpOption<string> fix)
        {
            Finding finding = HostIntake.finding(Rules, code, path, msg, fix);
            // The lookup uses finding.codeText, the code as `finding` built it, rather than the
            // raw code argument.
            FSharpOption<FSharpMap<string, string>> fSharpOption = MapModule.TryFind(finding.codeText, Rules.severityOverrides);
            FSharpOption<string> fSharpOption2;
            if ((object)fSharpOption != null)
            {
                FSharpOption<FSharpMap<string, string>> fSharpOption3 = fSharpOption;
                fSharpOption2 = MapModule.TryFind(basis, fSharpOption3.Value);
            }
            else
            {
                fSharpOption2 = null;
            }
            FSharpOption<string> fSharpOption4 = fSharpOption2;
            string severity;
            // A null option is None, so a missing code entry or a missing basis entry both fall
            // back to the default severity.
            if ((object)fSharpOption4 != null)
            {
                severity = fSharpOption4.Value;
            }
            else
            {
                severity = finding.severityText;
            }
            // Rebuilds the Finding and copies every field except severity, because the record is
            // immutable.
            deeper.Add(new Finding(finding.codeText, severity, finding.pathText, finding.messageText, finding.fixText, finding.lineNumber, finding.quickFixValue));
            return null;
        }
    }

    /// <summary>
    /// Matches a (pattern, value) pair against the captured code and yields Some value on a match,
    /// which suits a choose or tryPick over a list of pattern pairs.
    /// </summary>
    [Serializable]
    internal sealed class WildcardCodeMapper : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
    {
        public string code;

        [DebuggerNonUserCode]
        internal WildcardCodeMapper(string code)
        {
            this.code = code;
        }

        public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
        {
            string item = tupledArg.Item1;
            string item2 = tupledArg.Item2;
            // A trailing "*" turns the pattern into an ordinal prefix test. The star may only
            // appear at the end; anywhere else it is an ordinary character.
            if (item.EndsWith("*", StringComparison.Ordinal))
            {
                // For example, "INTAKE-S1*" becomes the prefix "INTAKE-S1", which matches
                // "INTAKE-S105_UNKNOWN_RULE". A pattern of just "*" becomes the empty prefix and
                // matches every code.
                string pattern = item.Substring(0, item.Length - 1);
                if (code.StartsWith(pattern, StringComparison.Ordinal))
                {
                    return FSharpOption<string>.Some(item2);
                }
                return null;
            }
            // Without a trailing star the pattern must equal the code exactly and
            // case-sensitively.
            if (string.Equals(code, item))
            {
                return FSharpOption<string>.Some(item2);
            }
            return null;
        }
    }

    /// <summary>
    /// When `partial` is true, sets each finding's severity slot to the string LookupRuleMessage
    /// returns for its code. When `partial` is false, or the lookup gives None, the finding passes
    /// through as the same instance.
    /// </summary>
    [Serializable]
    internal sealed class SeverityOverrideMapper : FSharpFunc<Finding, Finding>
    {
        public IntakeRules Rules;

        public bool @partial;

        [DebuggerNonUserCode]
        internal SeverityOverrideMapper(IntakeRules r, bool @partial)
        {
            this.Rules = r;
            this.@partial = @partial;
        }

        public override Finding Invoke(Finding f)
        {
            if (@partial)
            {
                // Only the severity position is replaced; code, path, message, fix, line number
                // and quick fix are copied over unchanged.
                FSharpOption<string> fSharpOption = LookupRuleMessage(Rules, f.codeText);
                if ((object)fSharpOption != null)
                {
                    FSharpOption<string> fSharpOption2 = fSharpOption;
                    return new Finding(f.codeText, fSharpOption2.Value, f.pathText, f.messageText, f.fixText, f.lineNumber, f.quickFixValue);
                }
                return f;
            }
            return f;
        }
    }

    /// <summary>
    /// Stateless predicate that selects findings of severity exactly "error" whose code starts with
    /// "INTAKE-S1".
    /// </summary>
    [Serializable]
    internal sealed class ErrorSchemaFindingFilter : FSharpFunc<Finding, bool>
    {
        internal static readonly ErrorSchemaFindingFilter Instance = new ErrorSchemaFindingFilter();

        [DebuggerNonUserCode]
        internal ErrorSchemaFindingFilter()
        {
        }

        public override bool Invoke(Finding f)
        {
            // Severity is checked first. A "warning" with code INTAKE-S101_SCHEMA gives false,
            // while the same code as "error" gives true. The test is case-sensitive, so "Error"
            // does not count.
            if (string.Equals(f.severityText, "error"))
            {
                return f.codeText.StartsWith("INTAKE-S1", StringComparison.Ordinal);
            }
            return false;
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class AuditInput : IEquatable<AuditInput>, System.Collections.IStructuralEquatable, IComparable<AuditInput>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Title, Document and Project back the public Source, Sdf and Ir properties. They are set
        /// once by the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Title;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SdfDocument Document;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ControlProjectIr Project;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Source
        {
            [DebuggerNonUserCode]
            get
            {
                return Title;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public SdfDocument Sdf
        {
            [DebuggerNonUserCode]
            get
            {
                return Document;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public ControlProjectIr Ir
        {
            [DebuggerNonUserCode]
            get
            {
                return Project;
            }
        }

        /// <summary>
        /// Takes the source text, the parsed SDF document and the IR project as given, with no
        /// validation.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuditInput))]
        public AuditInput(string source, SdfDocument sdf, ControlProjectIr ir)
        {
            this.Title = source;
            this.Document = sdf;
            this.Project = ir;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AuditInput, string>, Unit, string, string, AuditInput>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by ordinal comparison of the source string first, then by the document, then by
        /// the project. The first difference decides, and a null argument sorts first.
        /// </summary>
        public int CompareTo(AuditInput obj)
        {
            if ((object)this == null)
            {
                if ((object)obj == null)
                {
                    return 0;
                }
                return -1;
            }
            if ((object)obj == null)
            {
                return 1;
            }
            System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
            // CompareOrdinal compares by character code, not by culture, so "B" sorts before "a".
            int num = string.CompareOrdinal(Title, obj.Title);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            int num2 = Document.CompareTo((object)obj.Document, genericComparer);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            return Project.CompareTo((object)obj.Project, genericComparer);
        }

        /// <summary>
        /// The cast throws InvalidCastException when the argument is not an AuditInput.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((AuditInput)obj);
        }

        /// <summary>
        /// Same order as CompareTo(AuditInput), but the caller's comparer goes to the document and
        /// project comparisons instead of the default generic comparer.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            AuditInput auditInput = (AuditInput)obj;
            if ((object)this == null)
            {
                if ((object)(AuditInput)obj == null)
                {
                    return 0;
                }
                return -1;
            }
            object obj2 = (AuditInput)obj;
            if (obj2 == null)
            {
                return 1;
            }
            int num = string.CompareOrdinal(Title, auditInput.Title);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = Document.CompareTo((object)auditInput.Document, comp);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            return Project.CompareTo((object)auditInput.Project, comp);
        }

        /// <summary>
        /// Folds Project, then Document, then Title into the running hash, using the same
        /// shift-and-add step as the other records.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return 0;
            }
            int hash = 0;
            hash = -1640531527 + (Project.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (Document.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            object obj = Title;
            // A null Title contributes 0, so a missing source string still hashes without
            // throwing.
            hash = -1640531527 + (((obj == null) ? 0 : obj.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The source string is compared ordinally, then the document and the project. Comparison
        /// stops at the first mismatch.
        /// </summary>
        public bool Equals(AuditInput obj, System.Collections.IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            if ((object)obj != null && string.Equals(Title, obj.Title) && Document.Equals((object)obj.Document, comp))
            {
                return Project.Equals((object)obj.Project, comp);
            }
            return false;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            AuditInput obj2 = obj as AuditInput;
            if (obj2 != null)
            {
                return Equals(obj2, comp);
            }
            return false;
        }
    }
}
