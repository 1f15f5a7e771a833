/*
 * Represents a coil's switching condition as a tree of cases. The cases are a named signal, its
 * negation, constant true or false, And and Or over arrays of nested conditions, Not, a rising or
 * falling edge on a named signal, and an unparsed raw expression text. Each instance carries an
 * integer tag that the base constructor sets once, and the Is… properties, the hashing switch and
 * the ordering all branch on that tag. Each case that holds data is a nested subclass built
 * through a New… factory, while the two constant cases are shared singletons with no subclass. The
 * nested proxy classes only shape what a debugger shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using Operators = Microsoft.FSharp.Core.Operators;
using PrintfModule = Microsoft.FSharp.Core.PrintfModule;

#nullable enable

namespace Melronor.PlcReverse.Ir
{
    /// <summary>
    /// Simplified condition expression for coil assignments.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public partial class CoilCondition : IEquatable<CoilCondition>, IStructuralEquatable, IComparable<CoilCondition>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case discriminator, fixed at construction and never changed afterwards. Its values match
        /// the Tags constants, and every Is… property, Tag, GetHashCode and CompareTo read it
        /// instead of testing the runtime type.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Named constants for the values Tag can return. The subclass and singleton constructors
        /// pass the same numbers as literals, so renumbering a case means changing the literal,
        /// this constant, the hashing switch and the tag-order sorting together.
        /// </summary>
        public static class Tags
        {
            public const int Var = 0;
            public const int NegVar = 1;
            /// <summary>
            /// AlwaysTrue and AlwaysFalse carry no data, which is why they have no subclass and why
            /// GetHashCode falls through to the bare tag for them.
            /// </summary>
            public const int AlwaysTrue = 2;
            public const int AlwaysFalse = 3;
            public const int And = 4;
            public const int Or = 5;
            public const int Not = 6;
            public const int Rising = 7;
            public const int Falling = 8;
            public const int Raw = 9;
        }

        /// <summary>
        /// Single shared instance returned by AlwaysTrue, created with the base constructor because
        /// this case has no fields.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly CoilCondition _unique_AlwaysTrue = new CoilCondition(2);

        /// <summary>
        /// Single shared instance returned by AlwaysFalse, built the same way with tag 3.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly CoilCondition _unique_AlwaysFalse = new CoilCondition(3);

        /// <summary>
        /// DynamicDependency keeps the listed fields, properties and nested types of CoilCondition
        /// when the assembly is trimmed, so reflection over the cases still finds them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
        [DebuggerNonUserCode]
        internal CoilCondition(int _tag)
        {
            // Only the tag is stored here; each subclass stores its own case data after this base
            // constructor has run.
            this._tag = _tag;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static CoilCondition NewVar(string _name)
        {
            // No validation happens here: a null name is stored as is and later hashes as 0.
            return new Var(_name);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsVar
        {
            [DebuggerNonUserCode]
            get
            {
                // A tag test rather than a type check; it agrees with a Var type test as long as
                // every subclass passes its own tag to the base constructor.
                return _tag == 0;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        public static CoilCondition NewNegVar(string _name)
        {
            // Same as NewVar but with tag 1, so a Var and a NegVar with equal names still differ
            // in hash and in order.
            return new NegVar(_name);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsNegVar
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 1;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static CoilCondition AlwaysTrue
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get
            {
                // Returns the same object on every read, so two values read from this property are
                // reference-equal; IsAlwaysTrue still decides by tag, not by reference.
                return _unique_AlwaysTrue;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAlwaysTrue
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 2;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static CoilCondition AlwaysFalse
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            get
            {
                // Shared instance with tag 3; like AlwaysTrue it has no data to compare or hash
                // beyond its tag.
                return _unique_AlwaysFalse;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAlwaysFalse
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 3;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [DebuggerNonUserCode]
        public static CoilCondition NewAnd(CoilCondition[] _operands)
        {
            // The array is kept by reference and not copied. Later writes to its elements show
            // through operands and change the results of hashing and comparison.
            return new And(_operands);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAnd
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 4;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        [DebuggerNonUserCode]
        public static CoilCondition NewOr(CoilCondition[] _operands)
        {
            // Same storage rule as NewAnd: the caller's array becomes the operand list without a
            // copy or a null check.
            return new Or(_operands);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOr
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 5;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        [DebuggerNonUserCode]
        public static CoilCondition NewNot(CoilCondition _operand)
        {
            // The operand is stored directly. Nesting Not inside Not builds a deeper tree, because
            // nothing here simplifies or flattens it.
            return new Not(_operand);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsNot
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 6;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
        [DebuggerNonUserCode]
        public static CoilCondition NewRising(string _name)
        {
            // Holds only the signal name, with tag 7; the factory does no check on the name.
            return new Rising(_name);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRising
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 7;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
        [DebuggerNonUserCode]
        public static CoilCondition NewFalling(string _name)
        {
            // Holds only the signal name, with tag 8, and is otherwise the same as Rising.
            return new Falling(_name);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFalling
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 8;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
        [DebuggerNonUserCode]
        public static CoilCondition NewRaw(string _expr)
        {
            // Keeps the expression as opaque text, with tag 9; nothing here parses or validates
            // it.
            return new Raw(_expr);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRaw
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 9;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                // Exposes the discriminator for switch-based matching; the values it returns are
                // the ones listed in Tags.
                return _tag;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Builds the debugger's display string through F# Core's printf formatting of this
            // value, with a different format specifier than the one ToString uses.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CoilCondition, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Formats through F# Core's structured %A printing, so the text follows the case and
            // its fields rather than any hand-written layout.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CoilCondition, string>, Unit, string, string, CoilCondition>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by null, then by case tag, and only for the same case by the case contents.
        /// </summary>
        public int CompareTo(CoilCondition obj)
        {
            // A null reference sorts before any instance, and two nulls compare equal.
            if (this == null)
            {
                if (obj == null)
                {
                    return 0;
                }

                return -1;
            }
            else if (obj == null)
            {
                return 1;
            }

            int num = _tag;
            int tag = obj._tag;
            // For the same case, ordering within the case is delegated to CompareConditions with a
            // null third argument, and its result is returned unchanged.
            if (num == tag)
            {
                return global::Patterns.CoilConditionSupport.CompareConditions(this, obj, null);
            }

            // Different cases order by tag number. For example, Var (0) against Or (5) gives -5,
            // and Raw (9) against Not (6) gives 3. With tags from 0 to 9 the subtraction cannot
            // overflow.
            return num - tag;
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj has another type. A null obj becomes a
            // null CoilCondition, which the typed overload ranks below this instance by returning
            // 1.
            return CompareTo((CoilCondition)obj);
        }

        /// <summary>
        /// Each case hash is a fixed seed plus the case's data hash plus (tag &lt;&lt; 6) plus (tag
        /// &gt;&gt; 2). For Or, tag 5 gives 320 + 1 = 321 added to the operand hash. For Var both
        /// shift terms are 0, so the result is the seed plus the hash of the name.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            // A null reference hashes to 0.
            if (this != null)
            {
                int num = 0;
                switch (Tag)
                {
                    case 0:
                    {
                        Var var = (Var)this;
                        num = 0;
                        // string.GetHashCode is called directly, so the comp argument has no
                        // effect on the name-based cases, and a null name contributes 0. The
                        // additions wrap silently in the default unchecked context.
                        num = -1640531527 + ((var.name == null ? 0 : var.name.GetHashCode()) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    case 1:
                    {
                        NegVar negVar = (NegVar)this;
                        num = 1;
                        // For tag 1 the shift terms add 64 + 0 = 64, which is what separates a
                        // NegVar from a Var with the same name.
                        num = -1640531527 + ((negVar.name == null ? 0 : negVar.name.GetHashCode()) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    case 4:
                    {
                        And and = (And)this;
                        num = 4;
                        // The comparer is passed on to F# Core's generic hasher for the operand
                        // array, so the nested conditions are hashed with the same comparer. For
                        // tag 4 the shift terms add 256 + 1 = 257.
                        num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, and._operands) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    case 5:
                    {
                        Or or = (Or)this;
                        num = 5;
                        // Same as And, but tag 5 adds 321, so And and Or over the same array hash
                        // differently.
                        num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, or._operands) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    case 6:
                    {
                        Not not = (Not)this;
                        num = 6;
                        // Recurses into the single operand with the same comparer; for tag 6 the
                        // shift terms add 384 + 1 = 385.
                        num = -1640531527 + (not._operand.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    case 7:
                    {
                        Rising rising = (Rising)this;
                        num = 7;
                        // Hashes the name like Var; for tag 7 the shift terms add 448 + 1 = 449.
                        num = -1640531527 + ((rising.name == null ? 0 : rising.name.GetHashCode()) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    case 8:
                    {
                        Falling falling = (Falling)this;
                        num = 8;
                        // From tag 8 on, tag >> 2 becomes 2, so Falling adds 512 + 2 = 514.
                        num = -1640531527 + ((falling.name == null ? 0 : falling.name.GetHashCode()) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    case 9:
                    {
                        Raw raw = (Raw)this;
                        num = 9;
                        // Hashes the expression text, ignoring comp; for tag 9 the shift terms add
                        // 576 + 2 = 578.
                        num = -1640531527 + ((raw.expr == null ? 0 : raw.expr.GetHashCode()) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    default:
                        // Tags without a case above hash to the tag value itself; among the listed
                        // cases these are AlwaysTrue and AlwaysFalse, which hash to 2 and 3.
                        return _tag;
                }
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Routes through the comparer overload with F# Core's generic equality comparer, so
            // both hashing entry points share one path.
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Null or any non-CoilCondition argument is unequal; a match is passed to the typed
            // overload that takes the comparer.
            if (obj is CoilCondition other)
            {
                return Equals(other, comp);
            }

            return false;
        }

        public sealed override bool Equals(object obj)
        {
            // Same type filter as above, after which the IEquatable<CoilCondition> overload
            // decides equality.
            if (obj is CoilCondition other)
            {
                return Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Case for a plain named signal. The constructor is internal, so code outside the assembly
        /// creates instances through NewVar.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(VarDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Var : CoilCondition
        {
            /// <summary>
            /// Backing field for the name, read both by the name property and by VarDebugProxy.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _name;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            internal Var(string _name) : base(0)
            {
                // Stored as given; a null name is accepted and hashes as 0.
                this._name = _name;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string name
            {
                [DebuggerNonUserCode]
                get
                {
                    return _name;
                }
            }
        }

        /// <summary>
        /// Case for a negated named signal. It has the same single name field as Var but tag 1.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(NegVarDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class NegVar : CoilCondition
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _name;

            [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            internal NegVar(string _name) : base(1)
            {
                this._name = _name;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string name
            {
                [DebuggerNonUserCode]
                get
                {
                    return _name;
                }
            }
        }

        /// <summary>
        /// Conjunction over the operand array. Empty, single and many-element arrays are all
        /// accepted, because the constructor checks nothing.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AndDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class And : CoilCondition
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly CoilCondition[] _operands;

            [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            internal And(CoilCondition[] _operands) : base(4)
            {
                this._operands = _operands;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public CoilCondition[] operands
            {
                [DebuggerNonUserCode]
                get
                {
                    // Returns the stored array itself, so callers that write into it change this
                    // condition in place.
                    return _operands;
                }
            }
        }

        /// <summary>
        /// Disjunction over the operand array, with the same storage and exposure rules as And and
        /// tag 5.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(OrDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Or : CoilCondition
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly CoilCondition[] _operands;

            [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            internal Or(CoilCondition[] _operands) : base(5)
            {
                this._operands = _operands;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public CoilCondition[] operands
            {
                [DebuggerNonUserCode]
                get
                {
                    return _operands;
                }
            }
        }

        /// <summary>
        /// Negation of any nested condition, unlike NegVar, which negates a name only.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(NotDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Not : CoilCondition
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly CoilCondition _operand;

            [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            internal Not(CoilCondition _operand) : base(6)
            {
                this._operand = _operand;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public CoilCondition operand
            {
                [DebuggerNonUserCode]
                get
                {
                    return _operand;
                }
            }
        }

        /// <summary>
        /// Case for a rising edge on a named signal, with tag 7.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(RisingDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Rising : CoilCondition
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _name;

            [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            internal Rising(string _name) : base(7)
            {
                this._name = _name;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
            [DebuggerNonUserCode]
            public string name
            {
                [DebuggerNonUserCode]
                get
                {
                    return _name;
                }
            }
        }

        /// <summary>
        /// Case for a falling edge on a named signal, with tag 8.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(FallingDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Falling : CoilCondition
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _name;

            [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            internal Falling(string _name) : base(8)
            {
                this._name = _name;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
            [DebuggerNonUserCode]
            public string name
            {
                [DebuggerNonUserCode]
                get
                {
                    return _name;
                }
            }
        }

        /// <summary>
        /// Fallback case that carries a condition as uninterpreted expression text, with tag 9.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(RawDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Raw : CoilCondition
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _expr;

            [DynamicDependencyAttribute(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            internal Raw(string _expr) : base(9)
            {
                this._expr = _expr;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public string expr
            {
                [DebuggerNonUserCode]
                get
                {
                    return _expr;
                }
            }
        }

        /// <summary>
        /// Debugger view for Var. The debugger shows this class's properties in place of the case's
        /// own members, and each proxy reads the case's private field directly.
        /// </summary>
        [SpecialName]
        internal class VarDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal CoilCondition.Var _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            public VarDebugProxy(CoilCondition.Var obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string name
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._name;
                }
            }
        }

        /// <summary>
        /// Debugger view for NegVar that exposes only its name.
        /// </summary>
        [SpecialName]
        internal class NegVarDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal CoilCondition.NegVar _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            public NegVarDebugProxy(CoilCondition.NegVar obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string name
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._name;
                }
            }
        }

        /// <summary>
        /// Debugger view for And that exposes the operand array.
        /// </summary>
        [SpecialName]
        internal class AndDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal CoilCondition.And _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            public AndDebugProxy(CoilCondition.And obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public CoilCondition[] operands
            {
                [DebuggerNonUserCode]
                get
                {
                    // This is the live array, so edits made through a debugger watch change the
                    // condition itself.
                    return _obj._operands;
                }
            }
        }

        /// <summary>
        /// Debugger view for Or that exposes the operand array, with the same live-array behaviour
        /// as AndDebugProxy.
        /// </summary>
        [SpecialName]
        internal class OrDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal CoilCondition.Or _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            public OrDebugProxy(CoilCondition.Or obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public CoilCondition[] operands
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._operands;
                }
            }
        }

        /// <summary>
        /// Debugger view for Not that exposes the nested operand, which the debugger can expand
        /// through its own proxy.
        /// </summary>
        [SpecialName]
        internal class NotDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal CoilCondition.Not _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            public NotDebugProxy(CoilCondition.Not obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public CoilCondition operand
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._operand;
                }
            }
        }

        /// <summary>
        /// Debugger view for Rising that exposes only the signal name.
        /// </summary>
        [SpecialName]
        internal class RisingDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal CoilCondition.Rising _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            public RisingDebugProxy(CoilCondition.Rising obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
            [DebuggerNonUserCode]
            public string name
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._name;
                }
            }
        }

        /// <summary>
        /// Debugger view for Falling that exposes only the signal name.
        /// </summary>
        [SpecialName]
        internal class FallingDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal CoilCondition.Falling _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            public FallingDebugProxy(CoilCondition.Falling obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
            [DebuggerNonUserCode]
            public string name
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._name;
                }
            }
        }

        /// <summary>
        /// Debugger view for Raw that exposes the expression text.
        /// </summary>
        [SpecialName]
        internal class RawDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal CoilCondition.Raw _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Ir.CoilCondition))]
            [DebuggerNonUserCode]
            public RawDebugProxy(CoilCondition.Raw obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public string expr
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._expr;
                }
            }
        }
    }
}
