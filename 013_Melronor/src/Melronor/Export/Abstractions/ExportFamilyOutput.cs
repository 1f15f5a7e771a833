/*
 * Immutable F# record that pairs a family id with its service codes, a status string, an optional
 * JSON report and the generated files. The constructor only stores the five values, and the
 * properties return them unchanged. Equality, hashing and printing are structural over all five
 * fields. One set of overloads takes a caller-supplied comparer, and the other uses F#'s default
 * generic rules.
 */
using System;
using System.Collections;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ExportFamilyOutput : IEquatable<ExportFamilyOutput>, IStructuralEquatable
    {
        internal string familyId;
        internal FSharpList<string> serviceCodes;
        internal string status;
        /// <summary>
        /// An F# option, so a missing report is None rather than an empty JsonObject.
        /// </summary>
        internal FSharpOption<JsonObject> reportJson;
        internal FSharpList<GeneratedFile> files;

        public ExportFamilyOutput(string familyId, FSharpList<string> serviceCodes, string status, FSharpOption<JsonObject> reportJson, FSharpList<GeneratedFile> files)
        {
            this.familyId = familyId;
            this.serviceCodes = serviceCodes;
            this.status = status;
            this.reportJson = reportJson;
            this.files = files;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string FamilyId => familyId;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<string> ServiceCodes => serviceCodes;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Status => status;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<JsonObject> ReportJson => reportJson;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<GeneratedFile> Files => files;

        /// <summary>
        /// Renders the record through F# structured formatting (%+A) instead of the default
        /// type-name string.
        /// </summary>
        public override string ToString()
        {
            var format = new PrintfFormat<FSharpFunc<ExportFamilyOutput, string>, Unit, string, string, ExportFamilyOutput>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ExportFamilyOutput, string>>(format).Invoke(this);
        }

        /// <summary>
        /// Mixes one field hash into the running value: the value plus the hash shifted left 6 plus
        /// the hash shifted right 2, offset by a fixed constant. For example, Combine(0, 5) =
        /// -1640531527 + 5 = -1640531522.
        /// </summary>
        private static int Combine(int hash, int value)
        {
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Folds the fields in reverse declaration order, files first and familyId last. The
            // two strings use their own GetHashCode, ignore comp, and count as 0 when null.
            int hash = 0;
            hash = Combine(hash, files.GetHashCode(comp));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, reportJson));
            hash = Combine(hash, status == null ? 0 : status.GetHashCode());
            hash = Combine(hash, serviceCodes.GetHashCode(comp));
            hash = Combine(hash, familyId == null ? 0 : familyId.GetHashCode());
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Strings compare by ordinal value, while the lists and the optional report go through
        /// comp. The &amp;&amp; chain stops at the first mismatch.
        /// </summary>
        public bool Equals(ExportFamilyOutput obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(familyId, obj.familyId)
                && serviceCodes.Equals(obj.serviceCodes, comp)
                && string.Equals(status, obj.status)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, reportJson, obj.reportJson)
                && files.Equals(obj.files, comp);
        }

        /// <summary>
        /// The as-cast turns a null argument or any other type into false instead of an exception.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as ExportFamilyOutput;
            return other != null && Equals(other, comp);
        }

        /// <summary>
        /// Checks fields in the same order as the comparer overload, but the lists and the option
        /// use F# equivalence-relation equality; Equals(object) routes here.
        /// </summary>
        public bool Equals(ExportFamilyOutput obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(familyId, obj.familyId)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(serviceCodes, obj.serviceCodes)
                && string.Equals(status, obj.status)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(reportJson, obj.reportJson)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(files, obj.files);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ExportFamilyOutput;
            return other != null && Equals(other);
        }
    }
}
