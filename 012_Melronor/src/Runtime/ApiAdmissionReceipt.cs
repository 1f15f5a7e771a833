/*
 * Holds one immutable admission record: a scan number, an API name, a command work id, status and
 * reason texts, and whether the value came from an init default. The constructor sets each field
 * once, and matching properties read them. Equality checks all six fields in this class, with
 * ordinal string matching. Ordering looks at Scan first and hands ties to ComparisonHelpers, so
 * receipts sort by scan before anything else.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using System.Diagnostics.CodeAnalysis;
using PlantFeatures;

namespace Melronor.Runtime
{
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ApiAdmissionReceipt : IEquatable<ApiAdmissionReceipt>, IComparable<ApiAdmissionReceipt>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, IComparable
    {
        internal int scan;
        internal string apiName;
        internal string commandWorkId;
        internal string status;
        internal string reason;
        internal bool fromInitDefault;

        public int Scan => scan;
        public string ApiName => apiName;
        public string CommandWorkId => commandWorkId;
        public string Status => status;
        public string Reason => reason;
        public bool FromInitDefault => fromInitDefault;

        [DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ApiAdmissionReceipt))]
        public ApiAdmissionReceipt(int scan, string apiName, string commandWorkId, string status, string reason, bool fromInitDefault)
        {
            this.scan = scan;
            this.apiName = apiName;
            this.commandWorkId = commandWorkId;
            this.status = status;
            this.reason = reason;
            this.fromInitDefault = fromInitDefault;
        }

        /// <summary>
        /// Formats with the F# %+A pattern, which prints the record's fields with their names.
        /// </summary>
        public override string ToString() => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<ApiAdmissionReceipt, string>, Unit, string, string>("%+A")).Invoke(this!);

        public int CompareTo(ApiAdmissionReceipt obj)
        {
            // A null argument sorts first: any receipt is greater than null and returns 1, and two
            // nulls compare equal.
            if (this == null) return obj is null ? 0 : -1;
            if (obj is null) return 1;
            // The three-way test gives -1, 0 or 1 without subtraction, so int.MinValue against
            // int.MaxValue still yields -1. For example, Scan 3 against Scan 7 returns -1 before
            // any other field is read.
            int c = (Scan > obj.Scan) ? 1 : (Scan < obj.Scan) ? -1 : 0;
            if (c != 0) return c;
            // Reached only when both Scan values are equal; the helper, given a null third
            // argument, decides the order.
            return ComparisonHelpers.CompareApiAdmissionReceipts(this, obj, null);
        }
        
        /// <summary>
        /// The cast throws InvalidCastException for a non-null object of another type, while null
        /// passes through and compares as less.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((( ApiAdmissionReceipt )obj));
        
        /// <summary>
        /// comp is never read, so this overload orders exactly like the typed CompareTo.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            ApiAdmissionReceipt objTyped = (ApiAdmissionReceipt)obj;
            if (this == null) return objTyped is null ? 0 : -1;
            if (objTyped is null) return 1;
            int c = (Scan > objTyped.Scan) ? 1 : (Scan < objTyped.Scan) ? -1 : 0;
            if (c != 0) return c;
            return ComparisonHelpers.CompareApiAdmissionReceipts(this, objTyped, null);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this == null) return 0;
            // comp is ignored and null is passed, so the hash does not depend on the comparer
            // supplied.
            return ComparisonHelpers.GetReceiptHashCode(this, null);
        }

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is ApiAdmissionReceipt objTyped ? Equals(objTyped, comp) : false;
        
        /// <summary>
        /// Checks the fields in constructor order and stops at the first mismatch. string.Equals is
        /// ordinal and case-sensitive, and two null strings count as equal.
        /// </summary>
        public bool Equals(ApiAdmissionReceipt obj)
        {
            if (this == null) return obj is null;
            if (obj is null) return false;
            if (Scan != obj.Scan) return false;
            if (!string.Equals(ApiName, obj.ApiName)) return false;
            if (!string.Equals(CommandWorkId, obj.CommandWorkId)) return false;
            if (!string.Equals(Status, obj.Status)) return false;
            if (!string.Equals(Reason, obj.Reason)) return false;
            if (FromInitDefault != obj.FromInitDefault) return false;
            return true;
        }

        /// <summary>
        /// Runs the same field checks as the one-argument Equals; comp is accepted for the
        /// structural interface but not used.
        /// </summary>
        public bool Equals(ApiAdmissionReceipt obj, System.Collections.IEqualityComparer comp)
        {
            ApiAdmissionReceipt objTyped = obj;
            if (this == null) return objTyped is null;
            if (objTyped is null) return false;
            if (Scan != objTyped.Scan) return false;
            if (!string.Equals(ApiName, objTyped.ApiName)) return false;
            if (!string.Equals(CommandWorkId, objTyped.CommandWorkId)) return false;
            if (!string.Equals(Status, objTyped.Status)) return false;
            if (!string.Equals(Reason, objTyped.Reason)) return false;
            if (FromInitDefault != objTyped.FromInitDefault) return false;
            return true;
        }

        /// <summary>
        /// Returns false for null or for any other type instead of throwing.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is ApiAdmissionReceipt objTyped ? Equals(objTyped) : false;

        }
}
