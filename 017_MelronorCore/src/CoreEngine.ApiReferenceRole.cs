/*
 * Orders, hashes and equates roles purely by their integer _tag, so two roles with the same tag
 * are interchangeable for every member here. Comparisons return only -1, 0 or 1. The comparer
 * arguments are accepted for the structural interfaces but are never read. ApiReferenceOrigin uses
 * these members as the first step of its ordering and equality, and as the last field it folds
 * into its hash.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core {

public static partial class CoreEngine {

    /// <summary>
    /// ApiReferenceRole
    /// </summary>
    internal sealed partial class ApiReferenceRole: System.IEquatable<ApiReferenceRole>, System.Collections.IStructuralEquatable, System.IComparable<ApiReferenceRole>, System.IComparable, System.Collections.IStructuralComparable {
        /// <summary>
        /// Builds debugger text with F#'s structured formatter using the %+0.8A format, whereas
        /// ToString uses plain %+A.
        /// </summary>
        internal object __DebugDisplay() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<ApiReferenceRole, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<ApiReferenceRole, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<ApiReferenceRole, string>, global::Microsoft.FSharp.Core.Unit, string, string, ApiReferenceRole>("%+0.8A")).Invoke(this);

        public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiReferenceRole, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiReferenceRole, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiReferenceRole, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.CoreEngine.ApiReferenceRole>("%+A")).Invoke(this);

        /// <summary>
        /// A null argument gives 1. Otherwise the tags decide, so tags 2 and 0 give 1 and equal
        /// tags give 0.
        /// </summary>
        public int CompareTo(ApiReferenceRole obj) {
            if (this == null) {
                return !(obj == null) ? -1 : 0;
            }
            if (obj == null) {
                return 1;
            }
            int x1 = this._tag;
            int x2 = obj._tag;
            int ix = x1;
            int iy = x2;
            return ix == iy ? 0 : (ix < iy ? -1 : 1);
        }

        public int CompareTo(object obj) => this.CompareTo((ApiReferenceRole)obj);

        /// <summary>
        /// The comparer is ignored, and the cast throws InvalidCastException when obj is not an
        /// ApiReferenceRole.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) {
            if (this == null) {
                return !(obj == null) ? -1 : 0;
            }
            if (obj == null) {
                return 1;
            }
            int r1 = this._tag;
            int r2 = ((ApiReferenceRole)obj)._tag;
            return r1 == r2 ? 0 : (r1 < r2 ? -1 : 1);
        }
        /// <summary>
        /// The hash is the tag itself, so roles that are equal hash alike and roles with different
        /// tags never collide.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this == null) return 0;
            else return this._tag;
        }
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        internal bool Equals(ApiReferenceRole obj, System.Collections.IEqualityComparer comp) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            int a1 = this._tag;
            int a2 = obj._tag;
            return a1 == a2;
        }

        /// <summary>
        /// Here this as ApiReferenceRole is always this instance. A null argument, or one of
        /// another type, returns false before the tag check.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            var a1 = this as ApiReferenceRole;
            var a2 = obj as ApiReferenceRole;
            if (a2 == null) return false;
            bool ret = a1.Equals(a2, comp);
            return ret;
        }

        /// <summary>
        /// Two roles are equal exactly when their tags match.
        /// </summary>
        public bool Equals(ApiReferenceRole obj) {
            if (this == null) {
                return obj == null;
            }
            if (obj == null) {
                return false;
            }
            int a1 = this._tag;
            int a2 = obj._tag;
            return a1 == a2;
        }
        public sealed override bool Equals(object obj) {
            var a1 = this as ApiReferenceRole;
            var a2 = obj as ApiReferenceRole;
            if (a2 == null) return false;
            bool ret = a1.Equals(a2);
            return ret;
        }
    }
}

}
