/*
 * Defines the value and problem shapes used by the guard-expression layer. Value is an abstract
 * base with four case subclasses, each holding one item of a fixed .NET type and passing its
 * constant from Value.Tags to the base constructor. Debugger proxy classes expose that item when a
 * case is inspected. ProblemKind is a closed set of four data-less cases: the static properties
 * hand out one shared instance per case, and equality, hashing and ordering use the integer tag
 * alone. Problem bundles a kind, a token and a message, and compares, hashes and orders by those
 * three fields in that order, calling into ProblemKind and Token for the first two.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class GuardExpressions
    {
        // ============================================================
        // Value
        // ============================================================

        /// <summary>A boolean, integer, real or text value.</summary>
        public abstract partial class Value : IEquatable<GuardExpressions.Value>, System.Collections.IStructuralEquatable, IComparable<GuardExpressions.Value>, System.IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Tag numbers that each case constructor passes to the Value base constructor. They
            /// run 0 to 3 in the order Boolean, Integer, Real, Text. The first number in the
            /// CompilationMapping attribute on each case's Item matches them, so changing one here
            /// without the other puts the two out of step.
            /// </summary>
            public static class Tags
            {
                public const int Boolean = 0;
                public const int Integer = 1;
                public const int Real = 2;
                public const int Text = 3;
            }

            public partial class Boolean : Value
            {
                /// <summary>
                /// DynamicDependency tells the .NET trimmer to keep the public and non-public
                /// fields and properties of Value whenever this constructor is kept, so code
                /// reading them by reflection still finds them in a trimmed build. The constructor
                /// is internal, so only this assembly can make a Boolean, and it always carries
                /// Tags.Boolean.
                /// </summary>
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.Value))]
                [System.Diagnostics.DebuggerNonUserCode]
                internal Boolean(bool item) : base(Tags.Boolean) { this.item = item; }
                /// <summary>
                /// Read-only view of the item stored by the constructor. The attribute's first
                /// number matches Tags.Boolean and the second is the field's position within the
                /// case, here its only field.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public bool Item { [System.Diagnostics.DebuggerNonUserCode] get { return this.item; } }
            }

            /// <summary>
            /// The debugger shows this case through IntegerDebugView and a summary line from
            /// __DebugDisplay, printed without quotes because of the nq specifier.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(GuardExpressions.Value.IntegerDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class Integer : Value
            {
                /// <summary>
                /// 64-bit signed item, so the range runs from -9223372036854775808 to
                /// 9223372036854775807; readonly, so it is set only by the constructor.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal readonly long item;
                /// <summary>
                /// Same trimming hint as the other cases; the internal constructor means Integer
                /// values are created only inside this assembly and always carry Tags.Integer.
                /// </summary>
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.Value))]
                [System.Diagnostics.DebuggerNonUserCode]
                internal Integer(long item) : base(Tags.Integer) { this.item = item; }
                /// <summary>
                /// Returns the stored long; the mapping records case number 1, matching
                /// Tags.Integer, and field position 0.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public long Item { [System.Diagnostics.DebuggerNonUserCode] get { return this.item; } }
            }

            /// <summary>
            /// The debugger shows this case through RealDebugView.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(GuardExpressions.Value.RealDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class Real : Value
            {
                /// <summary>
                /// Single-precision float with about 7 significant decimal digits. A value such as
                /// 0.1 is kept as the nearest float, roughly 0.100000001, so a double must be
                /// narrowed to float before it reaches the constructor.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal readonly float item;
                /// <summary>
                /// Internal constructor tagging the case with Tags.Real; NaN and infinities are
                /// stored as given, since nothing here checks the value.
                /// </summary>
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.Value))]
                [System.Diagnostics.DebuggerNonUserCode]
                internal Real(float item) : base(Tags.Real) { this.item = item; }
                /// <summary>
                /// Returns the stored float; case number 2 matches Tags.Real.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public float Item { [System.Diagnostics.DebuggerNonUserCode] get { return this.item; } }
            }

            /// <summary>
            /// The debugger shows this case through TextDebugView.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(GuardExpressions.Value.TextDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class Text : Value
            {
                /// <summary>
                /// Holds the string reference passed to the constructor.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal readonly string item;
                /// <summary>
                /// No null check is made, so a Text built from null has a null Item.
                /// </summary>
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.Value))]
                [System.Diagnostics.DebuggerNonUserCode]
                internal Text(string item) : base(Tags.Text) { this.item = item; }
                /// <summary>
                /// Returns the stored string; case number 3 matches Tags.Text.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public string Item { [System.Diagnostics.DebuggerNonUserCode] get { return this.item; } }
            }

            /// <summary>
            /// Debugger proxy for a Boolean: it lists Item and hides the wrapped case object.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class BooleanDebugView
            {
                /// <summary>
                /// The case being inspected; marked Never so the debugger lists only Item.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal GuardExpressions.Value.Boolean _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.Value))]
                [System.Diagnostics.DebuggerNonUserCode]
                public BooleanDebugView(GuardExpressions.Value.Boolean obj) { this._obj = obj; }
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public bool Item { [System.Diagnostics.DebuggerNonUserCode] get { return this._obj.item; } }
            }

            /// <summary>
            /// Proxy named by Integer's DebuggerTypeProxy. The debugger constructs it with the
            /// Integer under inspection and shows Item in place of the hidden field.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class IntegerDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal GuardExpressions.Value.Integer _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.Value))]
                [System.Diagnostics.DebuggerNonUserCode]
                public IntegerDebugView(GuardExpressions.Value.Integer obj) { this._obj = obj; }
                /// <summary>
                /// Reads the internal field directly, so it always shows the same number as
                /// Integer.Item.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public long Item { [System.Diagnostics.DebuggerNonUserCode] get { return this._obj.item; } }
            }

            /// <summary>
            /// Proxy named by Real's DebuggerTypeProxy; works the same way as the Integer proxy.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class RealDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal GuardExpressions.Value.Real _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.Value))]
                [System.Diagnostics.DebuggerNonUserCode]
                public RealDebugView(GuardExpressions.Value.Real obj) { this._obj = obj; }
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public float Item { [System.Diagnostics.DebuggerNonUserCode] get { return this._obj.item; } }
            }

            /// <summary>
            /// Proxy named by Text's DebuggerTypeProxy; Item is null when the inspected Text holds
            /// null.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class TextDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal GuardExpressions.Value.Text _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.Value))]
                [System.Diagnostics.DebuggerNonUserCode]
                public TextDebugView(GuardExpressions.Value.Text obj) { this._obj = obj; }
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public string Item { [System.Diagnostics.DebuggerNonUserCode] get { return this._obj.item; } }
            }
        }

        // ============================================================
        // Problem kinds & problems (Guard-layer)
        // ============================================================

        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        public sealed class ProblemKind : IEquatable<GuardExpressions.ProblemKind>, System.Collections.IStructuralEquatable, IComparable<GuardExpressions.ProblemKind>, System.IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Ordering of problem kinds follows these numbers: Syntax before Type, Type before
            /// Unresolved, Unresolved before Bounds. Renumbering changes both sort order and hash
            /// codes.
            /// </summary>
            public static class Tags
            {
                public const int Syntax = 0;
                public const int Type = 1;
                public const int Unresolved = 2;
                public const int Bounds = 3;
            }

            /// <summary>
            /// The only state of a ProblemKind; equality, ordering and hashing all look at this
            /// number and nothing else.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal readonly int _tag;
            /// <summary>
            /// One shared instance per case, created when the class is first initialised. The
            /// static Syntax, Type, Unresolved and Bounds properties return these, so kinds
            /// obtained through them are reference-equal as well as tag-equal.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal static readonly GuardExpressions.ProblemKind _unique_Syntax = new GuardExpressions.ProblemKind(Tags.Syntax);
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal static readonly GuardExpressions.ProblemKind _unique_Type = new GuardExpressions.ProblemKind(Tags.Type);
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal static readonly GuardExpressions.ProblemKind _unique_Unresolved = new GuardExpressions.ProblemKind(Tags.Unresolved);
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal static readonly GuardExpressions.ProblemKind _unique_Bounds = new GuardExpressions.ProblemKind(Tags.Bounds);

            /// <summary>
            /// Outside the assembly, the four static properties are the only way to get a
            /// ProblemKind. The tag range is not checked, so inside the assembly a value outside
            /// 0..3 would be accepted and would match none of the Is properties.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.ProblemKind))]
            [System.Diagnostics.DebuggerNonUserCode]
            internal ProblemKind(int _tag) { this._tag = _tag; }

            /// <summary>
            /// Returns the shared Syntax instance instead of a new object on each call.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static GuardExpressions.ProblemKind Syntax { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)] [System.Diagnostics.DebuggerNonUserCode] get { return GuardExpressions.ProblemKind._unique_Syntax; } }

            /// <summary>
            /// Tests the case by comparing tags, so it also holds for a separately constructed
            /// ProblemKind with tag 0, not only the shared instance.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsSyntax { [System.Diagnostics.DebuggerNonUserCode] get { return this.Tag == GuardExpressions.ProblemKind.Tags.Syntax; } }

            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static GuardExpressions.ProblemKind Type { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)] [System.Diagnostics.DebuggerNonUserCode] get { return GuardExpressions.ProblemKind._unique_Type; } }

            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsType { [System.Diagnostics.DebuggerNonUserCode] get { return this.Tag == GuardExpressions.ProblemKind.Tags.Type; } }

            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static GuardExpressions.ProblemKind Unresolved { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)] [System.Diagnostics.DebuggerNonUserCode] get { return GuardExpressions.ProblemKind._unique_Unresolved; } }

            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsUnresolved { [System.Diagnostics.DebuggerNonUserCode] get { return this.Tag == GuardExpressions.ProblemKind.Tags.Unresolved; } }

            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static GuardExpressions.ProblemKind Bounds { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)] [System.Diagnostics.DebuggerNonUserCode] get { return GuardExpressions.ProblemKind._unique_Bounds; } }

            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsBounds { [System.Diagnostics.DebuggerNonUserCode] get { return this.Tag == GuardExpressions.ProblemKind.Tags.Bounds; } }

            /// <summary>
            /// Raw case number; for the four shared instances it equals one of the Tags constants.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag { [System.Diagnostics.DebuggerNonUserCode] get { return this._tag; } }

            /// <summary>
            /// Backs the DebuggerDisplay attribute on this class. It formats the value with F#
            /// structured printing, using a format string that differs from the one in ToString.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerNonUserCode]
            internal object __DebugDisplay() { return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<GuardExpressions.ProblemKind, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<GuardExpressions.ProblemKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this); }

            /// <summary>
            /// Renders the case with F#'s "%+A" structured formatting through PrintFormatToString.
            /// </summary>
            public override string ToString() { return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<GuardExpressions.ProblemKind, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<GuardExpressions.ProblemKind, string>, Unit, string, string, GuardExpressions.ProblemKind>("%+A")).Invoke(this); }

            /// <summary>
            /// Orders by tag difference: Syntax against Bounds gives 0 - 3 = -3, and Bounds against
            /// Type gives 3 - 1 = 2, so callers should rely on the sign only. A null argument ranks
            /// below any instance, giving 1.
            /// </summary>
            public int CompareTo(GuardExpressions.ProblemKind obj) { if (this != null) { if (obj != null) { int tag1 = this._tag; int tag2 = obj._tag; return tag1 == tag2 ? 0 : tag1 - tag2; } else return 1; } else return obj != null ? -1 : 0; }

            /// <summary>
            /// Casts first, so an argument of another type throws InvalidCastException; null casts
            /// fine and reaches the branch that returns 1.
            /// </summary>
            public int CompareTo(object obj) { return CompareTo((GuardExpressions.ProblemKind)obj); }

            /// <summary>
            /// Same tag ordering as the typed overload; the comparer argument is not consulted,
            /// because a case holds no nested values.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp) { GuardExpressions.ProblemKind other = (GuardExpressions.ProblemKind)obj; if (this != null) { if ((GuardExpressions.ProblemKind)obj != null) { int tag1 = this._tag; int tag2 = other._tag; return tag1 == tag2 ? 0 : tag1 - tag2; } else return 1; } else return (GuardExpressions.ProblemKind)obj != null ? -1 : 0; }

            /// <summary>
            /// The hash is the tag itself, 0 to 3 for the four cases, so equal kinds hash alike;
            /// the comparer is ignored.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp) { if (this != null) return this._tag; else return 0; }

            /// <summary>
            /// Delegates to the comparer overload with F#'s generic equality comparer, which yields
            /// the same tag-valued hash.
            /// </summary>
            public override sealed int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

            /// <summary>
            /// Equal exactly when the tags match; a null argument gives false.
            /// </summary>
            public bool Equals(GuardExpressions.ProblemKind obj, System.Collections.IEqualityComparer comp) { if (this != null) { if (obj != null) { int tag1 = this._tag; int tag2 = obj._tag; return tag1 == tag2; } else return false; } else return obj == null; }

            /// <summary>
            /// Any object that is not a ProblemKind, including null, is unequal; otherwise the tag
            /// comparison decides.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp) { GuardExpressions.ProblemKind tmp = this; { GuardExpressions.ProblemKind obj2 = obj as GuardExpressions.ProblemKind; if (obj2 != null) return tmp.Equals(obj2, comp); else return false; } }

            /// <summary>
            /// Typed equality for IEquatable; uses the same tag rule, so two distinct objects with
            /// one tag are equal.
            /// </summary>
            public bool Equals(GuardExpressions.ProblemKind obj) { if (this != null) { if (obj != null) { int tag1 = this._tag; int tag2 = obj._tag; return tag1 == tag2; } else return false; } else return obj == null; }

            /// <summary>
            /// Object override: a non-ProblemKind or null gives false; otherwise the typed overload
            /// decides.
            /// </summary>
            public override sealed bool Equals(object obj) { { GuardExpressions.ProblemKind obj2 = obj as GuardExpressions.ProblemKind; if (obj2 != null) return this.Equals(obj2); else return false; } }
        }

        /// <summary>A single problem instance with context.</summary>
        [System.Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class Problem : IEquatable<GuardExpressions.Problem>, System.Collections.IStructuralEquatable, IComparable<GuardExpressions.Problem>, System.IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Must be non-null for CompareTo, GetHashCode and Equals, which call members on it
            /// without a null check; the constructor does not enforce this.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal GuardExpressions.ProblemKind kind;
            /// <summary>
            /// Token kept with the problem. Like kind, it must be non-null, because comparison,
            /// hashing and equality call into it directly.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal GuardExpressions.Token token;
            /// <summary>
            /// Free text that may be null; the ordinal comparison, the hash and the string equality
            /// all handle null.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] internal string message;

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public GuardExpressions.ProblemKind Kind { [System.Diagnostics.DebuggerNonUserCode] get { return this.kind; } }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public GuardExpressions.Token Token { [System.Diagnostics.DebuggerNonUserCode] get { return this.token; } }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public string Message { [System.Diagnostics.DebuggerNonUserCode] get { return this.message; } }

            /// <summary>
            /// Stores the three arguments as given, with no validation; the trimming hint keeps
            /// Problem's fields and properties.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardExpressions.Problem))]
            public Problem(GuardExpressions.ProblemKind kind, GuardExpressions.Token token, string message) { this.kind = kind; this.token = token; this.message = message; }

            /// <summary>
            /// Renders the record with F#'s "%+A" structured formatting.
            /// </summary>
            public override string ToString() { return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<GuardExpressions.Problem, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<GuardExpressions.Problem, string>, Unit, string, string, GuardExpressions.Problem>("%+A")).Invoke(this); }

            /// <summary>
            /// Compares kind first, then token, then message, and returns the first non-zero
            /// result. A Syntax problem against a Bounds one returns -3 from the kinds without
            /// looking at tokens. With equal kinds and tokens, the messages "Apple" and "apple"
            /// compare ordinally, 'A' (65) before 'a' (97), giving a negative result. A null
            /// message sorts before any non-null one.
            /// </summary>
            public int CompareTo(GuardExpressions.Problem obj) { if (this != null) { if (((object)obj) != null) { int num; System.Collections.IComparer comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer; num = this.kind.CompareTo((object)obj.kind, comp); if (num < 0) return num; else { if (num > 0) return num; comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer; { int num3; num3 = this.token.CompareTo((object)obj.token, comp); if (num3 < 0) return num3; else { if (num3 > 0) return num3; comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer; return string.CompareOrdinal(this.message, obj.message); } } } } else return 1; } else return ((object)obj) != null ? -1 : 0; }

            /// <summary>
            /// Casts, then uses the typed overload, so F#'s generic comparer is used rather than
            /// one the caller supplies. A non-Problem argument throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj) { return CompareTo((GuardExpressions.Problem)obj); }

            /// <summary>
            /// Same field order as the typed CompareTo, but the caller's comparer goes to the kind
            /// and token steps; messages are still compared ordinally whatever the comparer.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp) { GuardExpressions.Problem other = (GuardExpressions.Problem)obj; if (this != null) { if ((GuardExpressions.Problem)obj != null) { int num; num = this.kind.CompareTo((object)other.kind, comp); if (num < 0) return num; else { if (num > 0) return num; { int num2; num2 = this.token.CompareTo((object)other.token, comp); if (num2 < 0) return num2; else { if (num2 > 0) return num2; return string.CompareOrdinal(this.message, other.message); } } } } else return 1; } else return (GuardExpressions.Problem)obj != null ? -1 : 0; }

            /// <summary>
            /// Folds message, then token, then kind into num, using num = -1640531527 + (h + (num
            /// &lt;&lt; 6) + (num &gt;&gt; 2)). Starting from 0 with a null message, the first step
            /// gives -1640531527; the token hash and the kind tag are mixed in after that. Because
            /// the order matters, swapping fields changes the hash. The message hash ignores the
            /// comparer.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp) { if (this != null) { int num = 0; { int num2 = this.message != null ? this.message.GetHashCode() : 0; num = -1640531527 + (num2 + (((num << 6) + (num >> 2)))); num = -1640531527 + (this.token.GetHashCode(comp) + (((num << 6) + (num >> 2)))); num = -1640531527 + (this.kind.GetHashCode(comp) + (((num << 6) + (num >> 2)))); return num; } } else return 0; }

            /// <summary>
            /// Default hash passes F#'s generic equality comparer to the token and kind steps.
            /// </summary>
            public override sealed int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

            /// <summary>
            /// Checks kind, then token, then message with ordinal string.Equals, and stops at the
            /// first mismatch. Two null messages count as equal, and a null argument is unequal.
            /// </summary>
            public bool Equals(GuardExpressions.Problem obj, System.Collections.IEqualityComparer comp) { if (this != null) { if (obj != null) { var a = this.kind; var b = obj.kind; if (a.Equals(b, comp)) { var c = this.token; var d = obj.token; if (c.Equals(d, comp)) { return string.Equals(this.message, obj.message); } else return false; } else return false; } else return false; } else return obj == null; }

            /// <summary>
            /// Non-Problem objects and null are unequal; otherwise the comparer-taking overload
            /// decides.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp) { GuardExpressions.Problem tmp = this; { GuardExpressions.Problem obj2 = obj as GuardExpressions.Problem; if (obj2 != null) return tmp.Equals(obj2, comp); else return false; } }
        }
    }
}
