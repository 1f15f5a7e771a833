/*
 * Models one of four endpoint roles as a tagged value, with one shared instance per role held in
 * static fields and exposed through static properties. Every comparison, equality test and hash
 * code is computed from the integer tag alone, so two instances with the same tag behave as the
 * same role. Text comes either from F# structured printf formatting (ToString and the debugger
 * view) or from the lowercase AsString names.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    // A discriminated union representing the four endpoint roles
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    [System.Serializable]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public sealed class EndpointRole : System.IEquatable<EndpointRole>, System.Collections.IStructuralEquatable, System.IComparable<EndpointRole>, System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Internal, so outside code obtains roles only through the static properties below.
        /// </summary>
        internal EndpointRole(int _tag) { this._tag = _tag; }
        internal readonly int _tag;

        /// <summary>
        /// Each role's instance is created once here, so the properties return the same object
        /// every time and the reference checks in Equals and CompareTo usually short-circuit.
        /// </summary>
        internal static readonly EndpointRole _unique_NormalRole = new EndpointRole(0);
        internal static readonly EndpointRole _unique_DropRole = new EndpointRole(1);
        internal static readonly EndpointRole _unique_CloneRole = new EndpointRole(2);
        internal static readonly EndpointRole _unique_ExitRole = new EndpointRole(3);

        public static EndpointRole NormalRole { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)] get => _unique_NormalRole; }
        public bool IsNormalRole => Tag == 0;

        public static EndpointRole DropRole { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)] get => _unique_DropRole; }
        public bool IsDropRole => Tag == 1;

        public static EndpointRole CloneRole { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)] get => _unique_CloneRole; }
        public bool IsCloneRole => Tag == 2;

        public static EndpointRole ExitRole { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)] get => _unique_ExitRole; }
        public bool IsExitRole => Tag == 3;

        public int Tag => _tag;
        /// <summary>
        /// Integer constants match the tags passed to the constructors above, so code can switch on
        /// Tag.
        /// </summary>
        public static class Tags
        {
            public const int NormalRole = 0;
            public const int DropRole = 1;
            public const int CloneRole = 2;
            public const int ExitRole = 3;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal object __DebugDisplay() {
            // Backs the DebuggerDisplay attribute on the class, giving the debugger the same
            // printf-formatted text as ToString.
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<EndpointRole,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<EndpointRole,string>,Microsoft.FSharp.Core.Unit,string,string,string>("%+0.8A")).Invoke(this);
        }
        public override string ToString() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<EndpointRole,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<EndpointRole,string>,Microsoft.FSharp.Core.Unit,string,string,EndpointRole>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Orders roles by tag; a null argument sorts first because a non-null role returns 1
        /// against it.
        /// </summary>
        public int CompareTo(EndpointRole obj) {
            if (object.ReferenceEquals(this, obj)) {
                return 0;
            }
            if (null == obj) {
                return 1;
            }
            int num = this._tag;
            int num2 = obj._tag;
            if (num == num2) {
                return 0;
            }
            // The sign carries the order, e.g. ExitRole against DropRole gives 3 - 1 = 2, and the
            // reverse gives -2.
            return num - num2;
        }
        public int CompareTo(object obj) {
            // The cast throws for a non-role object; a null reference passes through and yields 1.
            return CompareTo((EndpointRole)obj);
        }
        /// <summary>
        /// The comparer argument is not consulted, so this matches the typed overload.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) {
            if (object.ReferenceEquals(this, obj)) {
                return 0;
            }
            if (null == obj) {
                return 1;
            }
            EndpointRole erObj = (EndpointRole)obj;
            int num = this._tag;
            int num2 = erObj._tag;
            if (num == num2) {
                return 0;
            }
            return num - num2;
        }
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this == null) {
                return 0;
            }
            // The tag doubles as the hash, giving each of the four roles its own value from 0 to
            // 3.
            return this._tag;
        }
        public sealed override int GetHashCode() {
            // Routes through the comparer overload so both hash paths agree.
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// As with hashing, the comparer is ignored and only tags are compared.
        /// </summary>
        public bool Equals(EndpointRole obj, System.Collections.IEqualityComparer comp) {
            if (object.ReferenceEquals(this, obj)) {
                return true;
            }
            if (null == obj) {
                return false;
            }
            int num = this._tag;
            int num2 = obj._tag;
            return num == num2;
        }
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            // Anything other than a role, including null, is unequal.
            if (obj is EndpointRole erObj)
            {
                return Equals(erObj, comp);
            }

            return false;
        }
        /// <summary>
        /// Checks roles in tag order, so any tag other than 0, 1 or 2 yields "exit".
        /// </summary>
        public string AsString => IsNormalRole ? "normal" : IsDropRole ? "drop" : IsCloneRole ? "clone" : "exit";
        
        public bool Equals(EndpointRole obj) {
            if (object.ReferenceEquals(this, obj)) {
                return true;
            }
            if (null == obj) {
                return false;
            }
            int num = this._tag;
            int num2 = obj._tag;
            return num == num2;
        }
        /// <summary>
        /// Delegates to the typed overload, so equality stays consistent with GetHashCode and
        /// CompareTo.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is EndpointRole erObj)
            {
                return Equals(erObj);
            }

            return false;
        }
    }
}
