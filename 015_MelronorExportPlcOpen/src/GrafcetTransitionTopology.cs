/*
 * Models the eight ways a GRAFCET transition can be wired between steps as a closed set of cases,
 * each with an integer tag from 0 to 7 and one shared instance per case. Callers pick a case
 * through the static properties, test it with the Is… properties or Tag, and turn it into an
 * upper-case code string through Code for export. Equality, ordering and hashing all look only at
 * the tag, so two instances with the same tag behave as the same value. ToString and the debugger
 * view format the value through FSharp.Core's printf machinery.
 */
using System;
using System.Collections;

namespace Melronor.Export.PlcOpen
{
    /// <summary>
    /// The CompilationMapping SumType attribute, with the UnionCase attributes on each case getter,
    /// marks this class as an F# union. FSharp.Core's formatting and equality helpers read these
    /// marks, so they must stay in step with the tags.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class GrafcetTransitionTopology :
        IEquatable<GrafcetTransitionTopology>,
        IComparable<GrafcetTransitionTopology>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>Case tags, in the order the cases are declared.</summary>
        public static class Tags
        {
            /// <summary>
            /// Each constant equals the tag passed to that case's constructor call and tested by
            /// its Is… property; changing one number here without the matching field initialiser
            /// and switch case would make Tags disagree with the instances.
            /// </summary>
            public const int StandardLink = 0;
            public const int SelectionBranch = 1;
            public const int SelectionMerge = 2;
            public const int SimultaneousFork = 3;
            public const int SimultaneousJoin = 4;
            public const int SimultaneousForkJoin = 5;
            public const int SourceTransition = 6;
            public const int PitTransition = 7;
        }

        /// <summary>
        /// The constructor is internal, so code outside this assembly can reach instances only
        /// through the static case properties. DynamicDependency tells the IL trimmer to keep this
        /// type's fields, nested types and properties whenever the constructor is kept, which
        /// reflection-based formatting such as %A needs.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.PlcOpen.GrafcetTransitionTopology))]
        [System.Diagnostics.DebuggerNonUserCode]
        internal GrafcetTransitionTopology(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// The tag is the only instance state: Tag, the Is… properties, Code, equality, hashing and
        /// ordering all read it, and it never changes after construction.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        /// <summary>
        /// One instance is built per case during static initialisation and handed out by the
        /// matching property. Every case getter therefore returns the same object on each call, and
        /// the reference check at the start of Equals and CompareTo catches the common case
        /// cheaply.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Melronor.Export.PlcOpen.GrafcetTransitionTopology _unique_StandardLink = new GrafcetTransitionTopology(0);
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::Melronor.Export.PlcOpen.GrafcetTransitionTopology StandardLink
        {
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _unique_StandardLink;
            }
        }
        /// <summary>
        /// Each Is… property compares the tag with its case's number, so for any instance exactly
        /// one of the eight is true when the tag is in range 0 to 7.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsStandardLink
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return (this._tag == 0); }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Melronor.Export.PlcOpen.GrafcetTransitionTopology _unique_SelectionBranch = new GrafcetTransitionTopology(1);
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::Melronor.Export.PlcOpen.GrafcetTransitionTopology SelectionBranch
        {
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _unique_SelectionBranch;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsSelectionBranch
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return (this._tag == 1); }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Melronor.Export.PlcOpen.GrafcetTransitionTopology _unique_SelectionMerge = new GrafcetTransitionTopology(2);
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::Melronor.Export.PlcOpen.GrafcetTransitionTopology SelectionMerge
        {
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _unique_SelectionMerge;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsSelectionMerge
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return (this._tag == 2); }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Melronor.Export.PlcOpen.GrafcetTransitionTopology _unique_SimultaneousFork = new GrafcetTransitionTopology(3);
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::Melronor.Export.PlcOpen.GrafcetTransitionTopology SimultaneousFork
        {
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _unique_SimultaneousFork;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsSimultaneousFork
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return (this._tag == 3); }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Melronor.Export.PlcOpen.GrafcetTransitionTopology _unique_SimultaneousJoin = new GrafcetTransitionTopology(4);
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::Melronor.Export.PlcOpen.GrafcetTransitionTopology SimultaneousJoin
        {
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _unique_SimultaneousJoin;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsSimultaneousJoin
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return (this._tag == 4); }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Melronor.Export.PlcOpen.GrafcetTransitionTopology _unique_SimultaneousForkJoin = new GrafcetTransitionTopology(5);
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::Melronor.Export.PlcOpen.GrafcetTransitionTopology SimultaneousForkJoin
        {
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _unique_SimultaneousForkJoin;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsSimultaneousForkJoin
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return (this._tag == 5); }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Melronor.Export.PlcOpen.GrafcetTransitionTopology _unique_SourceTransition = new GrafcetTransitionTopology(6);
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::Melronor.Export.PlcOpen.GrafcetTransitionTopology SourceTransition
        {
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)]
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _unique_SourceTransition;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsSourceTransition
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return (this._tag == 6); }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Melronor.Export.PlcOpen.GrafcetTransitionTopology _unique_PitTransition = new GrafcetTransitionTopology(7);
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::Melronor.Export.PlcOpen.GrafcetTransitionTopology PitTransition
        {
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)]
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _unique_PitTransition;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IsPitTransition
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return (this._tag == 7); }
        }

        /// <summary>
        /// Exposes the raw tag, which is the declaration-order index listed in Tags and the key
        /// CompareTo sorts by.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int Tag
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get { return this._tag; }
        }

        /// <summary>
        /// The DebuggerDisplay attribute on the class calls this method, and the nq option drops
        /// the quotes around the string it returns. It uses the format "%+0.8A" where ToString uses
        /// "%+A", so the debugger view and ToString can print differently.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcOpen.GrafcetTransitionTopology, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcOpen.GrafcetTransitionTopology, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcOpen.GrafcetTransitionTopology>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Formats the value with FSharp.Core's %A structured printer rather than returning a fixed
        /// string per case, so the text follows FSharp.Core's rules for union values.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcOpen.GrafcetTransitionTopology, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.PlcOpen.GrafcetTransitionTopology, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.PlcOpen.GrafcetTransitionTopology>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders cases by tag, which is their declaration order. Equal references give 0 at once,
        /// and a null argument sorts before any instance, so the result is 1.
        /// </summary>
        public int CompareTo(global::Melronor.Export.PlcOpen.GrafcetTransitionTopology obj)
        {
            if ((object)this == (object)obj)
            {
                return 0;
            }
            else
            {
                if ((object)this == null)
                {
                    return -1;
                }
                else
                {
                    if ((object)obj == null)
                    {
                        return 1;
                    }
                    else
                    {
                        int tag1 = this._tag;
                        int tag2 = obj._tag;
                        if (tag1 == tag2)
                        {
                            return 0;
                        }
                        {
                            // The tags are 0 to 7, so the difference stays within -7 to 7 and
                            // can't overflow. For example, SelectionMerge (2) against
                            // PitTransition (7) gives 2 - 7 = -5, a negative result placing
                            // SelectionMerge first.
                            return tag1 - tag2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is not a GrafcetTransitionTopology. A null
        /// obj casts to null and yields 1 through the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::Melronor.Export.PlcOpen.GrafcetTransitionTopology)obj);
        }

        /// <summary>
        /// IStructuralComparable entry point; it follows the same steps as the typed CompareTo, so
        /// its result is the tag difference.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            if ((object)this == (object)obj)
            {
                return 0;
            }
            else
            {
                // As in CompareTo(object), an argument of another type throws InvalidCastException
                // here, and null becomes a null other that sorts first.
                global::Melronor.Export.PlcOpen.GrafcetTransitionTopology other = (global::Melronor.Export.PlcOpen.GrafcetTransitionTopology)obj;
                if ((object)this == null)
                {
                    return -1;
                }
                else
                {
                    if ((object)other == null)
                    {
                        return 1;
                    }
                    else
                    {
                        int tag1 = this._tag;
                        int tag2 = other._tag;
                        if (tag1 == tag2)
                        {
                            return 0;
                        }
                        {
                            return tag1 - tag2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The hash is the tag itself, 0 to 7, so equal values always hash alike, matching Equals,
        /// which compares tags only.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                return this._tag;
            }
            return 0;
        }

        /// <summary>
        /// Routes the parameterless hash through the comparer overload with FSharp.Core's
        /// GenericEqualityComparer, so both forms return the same tag-based number.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two values are equal exactly when their tags match, whatever object identity they have.
        /// An instance with tag 3 built inside the assembly equals SimultaneousFork.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcOpen.GrafcetTransitionTopology obj, global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this == (object)obj)
            {
                return true;
            }
            else
            {
                global::Melronor.Export.PlcOpen.GrafcetTransitionTopology other = (global::Melronor.Export.PlcOpen.GrafcetTransitionTopology)obj;
                if ((object)this == null)
                {
                    return false;
                }
                else
                {
                    if ((object)other == null)
                    {
                        return false;
                    }
                    else
                    {
                        int tag1 = this._tag;
                        int tag2 = other._tag;
                        return tag1 == tag2;
                    }
                }
            }
        }

        /// <summary>
        /// The as-cast turns null or any object of another type into null, so this overload returns
        /// false for them instead of throwing, unlike the CompareTo overloads.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            GrafcetTransitionTopology t = this;
            global::Melronor.Export.PlcOpen.GrafcetTransitionTopology t2 = obj as global::Melronor.Export.PlcOpen.GrafcetTransitionTopology;
            if (t2 != null)
            {
                return t.Equals(t2, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps each case to the upper-case, underscore-separated text used for export. For
        /// example, SimultaneousForkJoin has tag 5 and yields "SIMULTANEOUS_FORK_JOIN".
        /// </summary>
        public string Code
        {
            get
            {
                switch (this._tag)
                {
                    case 1:
                        {
                            return "SELECTION_BRANCH";
                        }
                    case 2:
                        {
                            return "SELECTION_MERGE";
                        }
                    case 3:
                        {
                            return "SIMULTANEOUS_FORK";
                        }
                    case 4:
                        {
                            return "SIMULTANEOUS_JOIN";
                        }
                    case 5:
                        {
                            return "SIMULTANEOUS_FORK_JOIN";
                        }
                    case 6:
                        {
                            return "SOURCE_TRANSITION";
                        }
                    case 7:
                        {
                            return "PIT_TRANSITION";
                        }
                    // Tag 0 has no case of its own and falls through to the default, which also
                    // catches any tag outside 1 to 7. A mis-tagged instance built inside the
                    // assembly would therefore come out as "STANDARD_LINK".
                    default:
                        {
                            return "STANDARD_LINK";
                        }
                }
            }
        }

        /// <summary>
        /// The typed IEquatable form gives the same answer as the comparer overload: equal
        /// references are true at once, null is false, and otherwise the tags are compared.
        /// </summary>
        public bool Equals(global::Melronor.Export.PlcOpen.GrafcetTransitionTopology obj)
        {
            if ((object)this == (object)obj)
            {
                return true;
            }
            else
            {
                if ((object)this == null)
                {
                    return false;
                }
                else
                {
                    if ((object)obj == null)
                    {
                        return false;
                    }
                    else
                    {
                        int tag1 = this._tag;
                        int tag2 = obj._tag;
                        return tag1 == tag2;
                    }
                }
            }
        }

        /// <summary>
        /// Uses an as-cast, so a null or foreign-typed argument gives false. Otherwise it defers to
        /// the typed Equals, keeping object equality consistent with GetHashCode.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::Melronor.Export.PlcOpen.GrafcetTransitionTopology t = obj as global::Melronor.Export.PlcOpen.GrafcetTransitionTopology;
            if (t != null)
            {
                return this.Equals(t);
            }
            else
            {
                return false;
            }
        }
    }
}
