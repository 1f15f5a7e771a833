/*
 * Records one reference as a value with structural ordering, equality and hashing: its role, a
 * reference string and a token array. Ordering and equality check Role, then Reference, then
 * Tokens, and stop at the first difference, while hashing folds Tokens first and Role last. Role
 * delegates to ApiReferenceRole, and Reference uses ordinal string rules. Tokens go through F#'s
 * generic comparison and equality, so the array's contents rather than its identity decide the
 * result. ApiDeclarationOrigin relies on these members to order, equate and hash its References
 * list.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core {

public static partial class CoreEngine {

    /// <summary>
    /// ApiReferenceOrigin
    /// </summary>
    [Serializable]
    internal sealed class ApiReferenceOrigin: System.IEquatable<ApiReferenceOrigin>, System.Collections.IStructuralEquatable, System.IComparable<ApiReferenceOrigin>, System.IComparable, System.Collections.IStructuralComparable {
        /// <summary>
        /// Keeps the token array that was passed in. Its contents take part in equality and
        /// hashing, so changing them after the instance serves as a key changes its hash.
        /// </summary>
        internal ApiReferenceOrigin(ApiReferenceRole role, String reference, Tok[] tokens) {
            this.Role = role;
            this.Reference = reference;
            this.Tokens = tokens;
        }
        internal Tok[] Tokens { get; }
        internal ApiReferenceRole Role { get; }

        internal string Reference { get; }

        public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<ApiReferenceOrigin, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<ApiReferenceOrigin, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<ApiReferenceOrigin, string>, global::Microsoft.FSharp.Core.Unit, string, string, ApiReferenceOrigin>("%+A")).Invoke(this);

        /// <summary>
        /// A null argument gives 1. Role decides first, then the ordinal Reference, then Tokens.
        /// For example, equal roles with "Get" and "get" return a negative value, because 'G'
        /// (0x47) is below 'g' (0x67), and Tokens are never examined in that case.
        /// </summary>
        public int CompareTo(ApiReferenceOrigin obj) {
            if (this == null) {
                return !(obj == null) ? -1 : 0;
            }
            if (obj == null) {
                return 1;
            }
            System.Collections.IComparer gcomp = LanguagePrimitives.GenericComparer;
            int byRole = this.Role.CompareTo(obj.Role, gcomp);
            if (byRole != 0) {
                return byRole;
            }
            int byReference = String.CompareOrdinal(this.Reference, obj.Reference);
            if (byReference != 0) {
                return byReference;
            }
            // Token arrays are compared structurally with the default generic comparer, each Tok
            // as F# generic comparison defines it.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Tok[]>(gcomp, this.Tokens, obj.Tokens);
        }

        public int CompareTo(object obj) => this.CompareTo((ApiReferenceOrigin)obj);

        /// <summary>
        /// Uses the same order as the typed overload, but the caller's comparer decides Role and
        /// Tokens. The cast comes first, so an object of another type throws InvalidCastException,
        /// while null casts to null and returns 1.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) {
            var other = (ApiReferenceOrigin)obj;
            if (this == null) {
                return !(other == null) ? -1 : 0;
            }
            if (other == null) {
                return 1;
            }
            int byRole = this.Role.CompareTo(other.Role, comp);
            if (byRole != 0) {
                return byRole;
            }
            int byReference = String.CompareOrdinal(this.Reference, other.Reference);
            if (byReference != 0) {
                return byReference;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Tok[]>(comp, this.Tokens, other.Tokens);
        }

        /// <summary>
        /// Starts at 0 and folds Tokens, Reference and Role in turn. Each step adds the constant
        /// -1640531527 to the field hash plus the running value shifted left 6 and right 2. A null
        /// Reference contributes 0, and Tokens hash by content through the supplied comparer.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this == null) {
                return 0;
            }
            int hash = 0;
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Tok[]>(comp, this.Tokens) + ((hash << 6) + (hash >> 2)));
            string reference = this.Reference;
            int referenceHash = reference == null ? 0 : ((object)reference).GetHashCode();
            hash = -1640531527 + (referenceHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (this.Role.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Checks Role, then the Reference string, then Tokens element by element, and returns
        /// false at the first mismatch.
        /// </summary>
        internal bool Equals(ApiReferenceOrigin obj, System.Collections.IEqualityComparer comp) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            if (!this.Role.Equals(obj.Role, comp)) {
                return false;
            }
            if (!string.Equals(this.Reference, obj.Reference)) {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Tok[]>(comp, this.Tokens, obj.Tokens);
        }

        /// <summary>
        /// A null argument, or one of another type, is unequal.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            var other = obj as ApiReferenceOrigin;
            if (other == null) {
                return false;
            }
            return Equals(other, comp);
        }

        /// <summary>
        /// Tokens use F#'s equivalence-relation equality, so two distinct array objects with equal
        /// contents count as equal.
        /// </summary>
        public bool Equals(ApiReferenceOrigin obj) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            if (!this.Role.Equals(obj.Role)) {
                return false;
            }
            if (!string.Equals(this.Reference, obj.Reference)) {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Tok[]>(this.Tokens, obj.Tokens);
        }

        public sealed override bool Equals(object obj) {
            var other = obj as ApiReferenceOrigin;
            if (other == null) {
                return false;
            }
            return Equals(other);
        }
    }
}

}
