/*
 * Models a guard as one of two shapes: a fixed true/false answer, or a symbolic scalar expression
 * paired with a list of input descriptors. Callers build values through the two static factories,
 * read the shape through Tag or the Is properties, and read the payload from the nested case
 * class. The typed, object and structural versions of ordering, equality and hashing all decide
 * first by case and then by payload. A constant orders before a symbolic guard, and two symbolic
 * guards are ordered by expression and then by inputs. Instances are immutable once built.
 */
namespace Melronor.Ir
{
    /// <summary>
    /// Abstract base of the closed pair ExportConstant and ExportSymbolic; code that switches on
    /// Tag or type-tests the cases assumes no other subclass exists.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public abstract class ExportGuardProgram : global::System.IEquatable<ExportGuardProgram>, global::System.Collections.IStructuralEquatable, global::System.IComparable<ExportGuardProgram>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The internal constructor means only code in this assembly can derive from the base,
        /// which is what keeps the two nested cases the only shapes.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ExportGuardProgram))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ExportGuardProgram()
        {
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Ir.ExportGuardProgram NewExportConstant(bool item)
        {
            return new global::Melronor.Ir.ExportGuardProgram.ExportConstant(item);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsExportConstant
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is global::Melronor.Ir.ExportGuardProgram.ExportConstant;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Ir.ExportGuardProgram NewExportSymbolic(global::Melronor.Ir.ScalarExpression _expression, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> _inputs)
        {
            return new global::Melronor.Ir.ExportGuardProgram.ExportSymbolic(_expression, _inputs);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsExportSymbolic
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                int tag;
                if (this is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)
                {
                    tag = 1;
                }
                else
                {
                    tag = 0;
                }

                return tag;
            }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ExportGuardProgram, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Renders the case name and payload with F#'s structured %A printer, so the text follows
        /// the nested data (expression and inputs list) rather than the object identity.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ExportGuardProgram, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.ExportGuardProgram>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Total order: first by case number (constant before symbolic), then by payload. For
        /// example, Constant(true) against Symbolic(...) gives 0 - 1 = -1, and Constant(false)
        /// against Constant(true) gives 0.CompareTo(1), a negative value.
        /// </summary>
        public int CompareTo(global::Melronor.Ir.ExportGuardProgram obj)
        {
            // A null argument sorts before any instance, and the method returns 1 in that case.
            if (this == null)
            {
                if (obj == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if (obj == null)
            {
                return 1;
            }
            else
            {
                int num;
                // Recomputes the case number inline for both sides with the same rule as Tag: 1
                // for ExportSymbolic, 0 otherwise.
                global::Melronor.Ir.ExportGuardProgram thisProgram = this;
                int result;
                if (thisProgram is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }

                num = result;
                int num2;
                global::Melronor.Ir.ExportGuardProgram otherProgram = obj;
                int result2;
                if (otherProgram is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)
                {
                    result2 = 1;
                }
                else
                {
                    result2 = 0;
                }

                num2 = result2;
                // Payloads are inspected only when both sides are the same case, so the casts
                // below cannot mismatch.
                if (num == num2)
                {
                    if (this is global::Melronor.Ir.ExportGuardProgram.ExportConstant thisConstant)
                    {
                        global::Melronor.Ir.ExportGuardProgram.ExportConstant otherConstant = (global::Melronor.Ir.ExportGuardProgram.ExportConstant)obj;
                        global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        bool item = thisConstant.item;
                        bool item2 = otherConstant.item;
                        // Maps false to 0 and true to 1 before comparing, so false sorts before
                        // true.
                        return (item ? 1 : 0).CompareTo(item2 ? 1 : 0);
                    }
                    else
                    {
                        // Symbolic guards compare by expression first; the inputs list only breaks
                        // ties when the expressions compare equal.
                        global::Melronor.Ir.ExportGuardProgram.ExportSymbolic thisSymbolic = (global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)this;
                        global::Melronor.Ir.ExportGuardProgram.ExportSymbolic otherSymbolic = (global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)obj;
                        global::System.Collections.IComparer genericComparer2 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        global::Melronor.Ir.ScalarExpression _expression = thisSymbolic._expression;
                        global::Melronor.Ir.ScalarExpression _expression2 = otherSymbolic._expression;
                        // The expression comparison receives F#'s generic comparer, so nested
                        // values are ordered structurally.
                        int num3 = _expression.CompareTo(_expression2, genericComparer2);
                        if (num3 < 0)
                        {
                            return num3;
                        }

                        if (num3 > 0)
                        {
                            return num3;
                        }

                        genericComparer2 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> _inputs = thisSymbolic._inputs;
                        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> _inputs2 = otherSymbolic._inputs;
                        // F# list comparison runs element by element, comparing each tuple field
                        // in order (the two strings, then the kind, then the optional value); if
                        // one list is a prefix of the other, the shorter one sorts first.
                        return _inputs.CompareTo(_inputs2, genericComparer2);
                    }
                }
                else
                {
                    // Case numbers are only 0 or 1, so this difference is -1 or 1 and cannot
                    // overflow.
                    return num - num2;
                }
            }
        }

        /// <summary>
        /// Casts the argument, so a non-null object of another type throws InvalidCastException,
        /// while null becomes a null guard and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::Melronor.Ir.ExportGuardProgram)obj);
        }

        /// <summary>
        /// Structural version used by F# generic comparison: same order as the typed CompareTo, but
        /// the caller's comparer is passed down to the expression and inputs comparisons.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast happens before the null checks, so an argument of the wrong type throws
            // before any comparison is made.
            global::Melronor.Ir.ExportGuardProgram obj2 = (global::Melronor.Ir.ExportGuardProgram)obj;
            if (this == null)
            {
                if ((global::Melronor.Ir.ExportGuardProgram)obj == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if ((global::Melronor.Ir.ExportGuardProgram)obj == null)
            {
                return 1;
            }
            else
            {
                int num;
                global::Melronor.Ir.ExportGuardProgram thisProgram = this;
                int result;
                if (thisProgram is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }

                num = result;
                int num2;
                global::Melronor.Ir.ExportGuardProgram otherProgram = obj2;
                int result2;
                if (otherProgram is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)
                {
                    result2 = 1;
                }
                else
                {
                    result2 = 0;
                }

                num2 = result2;
                if (num == num2)
                {
                    if (this is global::Melronor.Ir.ExportGuardProgram.ExportConstant thisConstant)
                    {
                        global::Melronor.Ir.ExportGuardProgram.ExportConstant otherConstant = (global::Melronor.Ir.ExportGuardProgram.ExportConstant)obj2;
                        bool item = thisConstant.item;
                        bool item2 = otherConstant.item;
                        // The boolean payload is compared directly, as in the typed overload; the
                        // supplied comparer is not consulted for this case.
                        return (item ? 1 : 0).CompareTo(item2 ? 1 : 0);
                    }
                    else
                    {
                        global::Melronor.Ir.ExportGuardProgram.ExportSymbolic thisSymbolic = (global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)this;
                        global::Melronor.Ir.ExportGuardProgram.ExportSymbolic otherSymbolic = (global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)obj2;
                        global::Melronor.Ir.ScalarExpression _expression = thisSymbolic._expression;
                        global::Melronor.Ir.ScalarExpression _expression2 = otherSymbolic._expression;
                        // Passing comp down keeps the whole traversal under one comparison policy
                        // chosen by the caller.
                        int num3 = _expression.CompareTo(_expression2, comp);
                        if (num3 < 0)
                        {
                            return num3;
                        }

                        if (num3 > 0)
                        {
                            return num3;
                        }

                        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> _inputs = thisSymbolic._inputs;
                        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> _inputs2 = otherSymbolic._inputs;
                        // The inputs list is compared with the same comparer, tie-breaking only
                        // when the expressions are equal.
                        return _inputs.CompareTo(_inputs2, comp);
                    }
                }
                else
                {
                    return num - num2;
                }
            }
        }

        /// <summary>
        /// Combines the case number and payload with a shift-and-add mix on a fixed constant; the
        /// arithmetic wraps on overflow under C#'s default unchecked context.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            else
            {
                int num = 0;
                if (this is global::Melronor.Ir.ExportGuardProgram.ExportConstant constant)
                {
                    bool item = constant.item;
                    num = 0;
                    // With num = 0 the shift terms vanish, so Constant(true) hashes to -1640531527
                    // + 1 = -1640531526 and Constant(false) to -1640531527.
                    return -1640531527 + ((item ? 1 : 0) + ((num << 6) + (num >> 2)));
                }
                else
                {
                    global::Melronor.Ir.ExportGuardProgram.ExportSymbolic symbolic = (global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)this;
                    // Starting from num = 1, the first step adds (1 << 6) + (1 >> 2) = 64 to the
                    // inputs hash; that result is then shifted and folded together with the
                    // expression hash.
                    num = 1;
                    // The inputs list is hashed before the expression; changing this order changes
                    // every symbolic hash, so any stored hash values would stop matching.
                    num = -1640531527 + (symbolic._inputs.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (symbolic._expression.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    return num;
                }
            }
        }

        /// <summary>
        /// Sealed so subclasses cannot break the link with Equals; it delegates to the structural
        /// overload with F#'s generic equality comparer.
        /// </summary>
        public override sealed int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality: the case and payload must both match, and the supplied comparer is
        /// used for the expression and the inputs list.
        /// </summary>
        public bool Equals(global::Melronor.Ir.ExportGuardProgram obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                // A null argument matches only when this side is null as well.
                return obj == null;
            }
            else if (obj == null)
            {
                return false;
            }
            else
            {
                int num;
                global::Melronor.Ir.ExportGuardProgram thisProgram = this;
                int result;
                if (thisProgram is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }

                num = result;
                int num2;
                global::Melronor.Ir.ExportGuardProgram otherProgram = obj;
                int result2;
                if (otherProgram is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)
                {
                    result2 = 1;
                }
                else
                {
                    result2 = 0;
                }

                num2 = result2;
                // Different cases are never equal, which matches CompareTo never returning 0 for
                // mixed cases.
                if (num == num2)
                {
                    if (this is global::Melronor.Ir.ExportGuardProgram.ExportConstant thisConstant)
                    {
                        global::Melronor.Ir.ExportGuardProgram.ExportConstant otherConstant = (global::Melronor.Ir.ExportGuardProgram.ExportConstant)obj;
                        // Constants are equal exactly when their flags match.
                        return thisConstant.item == otherConstant.item;
                    }
                    else
                    {
                        global::Melronor.Ir.ExportGuardProgram.ExportSymbolic thisSymbolic = (global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)this;
                        global::Melronor.Ir.ExportGuardProgram.ExportSymbolic otherSymbolic = (global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)obj;
                        global::Melronor.Ir.ScalarExpression _expression = thisSymbolic._expression;
                        global::Melronor.Ir.ScalarExpression _expression2 = otherSymbolic._expression;
                        // The inputs list is only checked after the expressions match, so a
                        // mismatch in the expression skips walking the list.
                        if (_expression.Equals(_expression2, comp))
                        {
                            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> _inputs = thisSymbolic._inputs;
                            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> _inputs2 = otherSymbolic._inputs;
                            return _inputs.Equals(_inputs2, comp);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Uses an as-cast, so a null argument or an object of another type gives false instead of
        /// throwing, unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Ir.ExportGuardProgram self = this;
            global::Melronor.Ir.ExportGuardProgram other = obj as global::Melronor.Ir.ExportGuardProgram;
            if (other != null)
            {
                return self.Equals(other, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Typed equality with the same case-then-payload rule, but without a supplied comparer;
        /// F#'s default equality is used for the nested values.
        /// </summary>
        public bool Equals(global::Melronor.Ir.ExportGuardProgram obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            else if (obj == null)
            {
                return false;
            }
            else
            {
                int num;
                global::Melronor.Ir.ExportGuardProgram thisProgram = this;
                int result;
                if (thisProgram is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }

                num = result;
                int num2;
                global::Melronor.Ir.ExportGuardProgram otherProgram = obj;
                int result2;
                if (otherProgram is global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)
                {
                    result2 = 1;
                }
                else
                {
                    result2 = 0;
                }

                num2 = result2;
                if (num == num2)
                {
                    if (this is global::Melronor.Ir.ExportGuardProgram.ExportConstant thisConstant)
                    {
                        global::Melronor.Ir.ExportGuardProgram.ExportConstant otherConstant = (global::Melronor.Ir.ExportGuardProgram.ExportConstant)obj;
                        return thisConstant.item == otherConstant.item;
                    }
                    else
                    {
                        global::Melronor.Ir.ExportGuardProgram.ExportSymbolic thisSymbolic = (global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)this;
                        global::Melronor.Ir.ExportGuardProgram.ExportSymbolic otherSymbolic = (global::Melronor.Ir.ExportGuardProgram.ExportSymbolic)obj;
                        // The expression is checked with its own Equals, and the inputs list is
                        // only walked when that returns true.
                        if (thisSymbolic._expression.Equals(otherSymbolic._expression))
                        {
                            // Compares the two input lists structurally, tuple by tuple and field
                            // by field, through F#'s core equality routine.
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>>>(thisSymbolic._inputs, otherSymbolic._inputs);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Sealed override so that Equals, GetHashCode and == checks in collections agree for all
        /// cases; a null argument or a foreign type returns false.
        /// </summary>
        public override sealed bool Equals(object obj)
        {
            global::Melronor.Ir.ExportGuardProgram other = obj as global::Melronor.Ir.ExportGuardProgram;
            if (other != null)
            {
                return this.Equals(other);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Case 0: a guard whose outcome is a single stored boolean.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::Melronor.Ir.ExportGuardProgram.ExportConstantDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ExportConstant : global::Melronor.Ir.ExportGuardProgram
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly bool item;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.ExportGuardProgram))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ExportConstant(bool item)
                : base()
            {
                this.item = item;
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public bool Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }

        /// <summary>
        /// Case 1: a guard given as a scalar expression together with its input descriptors.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::Melronor.Ir.ExportGuardProgram.ExportSymbolicDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ExportSymbolic : global::Melronor.Ir.ExportGuardProgram
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly global::Melronor.Ir.ScalarExpression _expression;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> _inputs;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.ExportGuardProgram))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ExportSymbolic(global::Melronor.Ir.ScalarExpression _expression, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> _inputs)
                : base()
            {
                // Both fields are taken exactly as passed to NewExportSymbolic.
                this._expression = _expression;
                this._inputs = _inputs;
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::Melronor.Ir.ScalarExpression expression
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._expression;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> inputs
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._inputs;
                }
            }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal class ExportConstantDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Melronor.Ir.ExportGuardProgram.ExportConstant _obj;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.ExportGuardProgram))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public ExportConstantDebugView(global::Melronor.Ir.ExportGuardProgram.ExportConstant obj)
            {
                this._obj = obj;
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public bool Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal class ExportSymbolicDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal global::Melronor.Ir.ExportGuardProgram.ExportSymbolic _obj;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.ExportGuardProgram))]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public ExportSymbolicDebugView(global::Melronor.Ir.ExportGuardProgram.ExportSymbolic obj)
            {
                this._obj = obj;
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::Melronor.Ir.ScalarExpression expression
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj._expression;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, global::Melronor.Ir.ScalarKind, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>> inputs
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj._inputs;
                }
            }
        }
    }
}
