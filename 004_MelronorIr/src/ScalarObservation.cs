/*
 * Pairs an expression string with an optional ScalarValue and an optional TypedInputError in one
 * immutable record, and gives the record structural ordering, equality and hashing. The
 * constructor stores all three values unchanged, and nothing here ties the two options to each
 * other, so either one, both or neither may be Some. Ordering and equality check the expression
 * first, then the value, then the error. The options go through F#'s generic comparison, equality
 * and hash helpers, which also handle None. Hashing folds the fields in reverse order, the error
 * first and the expression last.
 */
namespace Melronor.Ir
{
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ScalarObservation : global::System.IEquatable<global::Melronor.Ir.ScalarObservation>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Ir.ScalarObservation>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The backing fields are hidden from the debugger so that only the properties show. They
        /// are readonly and are set only by the constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _expression;

        /// <summary>
        /// In F#, None for an option is represented at runtime by null. That is why every member
        /// reaches this field and the error through the generic helpers rather than by calling
        /// instance methods on it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> _value;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.TypedInputError> _error;

        /// <summary>
        /// The Field indexes 0 to 2 on these properties fix the record's field order for F#
        /// reflection and for printing.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Expression
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _expression;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> Value
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _value;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.TypedInputError> Error
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _error;
            }
        }

        /// <summary>
        /// DynamicDependency keeps the fields and properties when the app is trimmed, since the %+A
        /// printing in ToString reads them by reflection. A null expression is accepted as is.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.ScalarObservation))]
        public ScalarObservation(string expression, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> value, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.TypedInputError> error)
        {
            _expression = expression;
            _value = value;
            _error = error;
        }

        /// <summary>
        /// Returns F#'s structured %+A rendering, in which each option prints as None or as Some
        /// with its content.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarObservation, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.ScalarObservation>("%+A")).Invoke((global::Melronor.Ir.ScalarObservation)this);
        }

        /// <summary>
        /// Orders by the expression (ordinal), then the value, then the error, and returns the
        /// first non-zero result. For example, with equal expressions, an observation whose value
        /// is None sorts before one whose value is Some, so the errors are never compared. A
        /// non-null instance sorts after null.
        /// </summary>
        public int CompareTo(global::Melronor.Ir.ScalarObservation obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(_expression, obj._expression);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // F#'s generic comparison puts None before Some. Two Some values are ordered
                    // by the ScalarValue they hold, using the default generic comparer.
                    int num2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, _value, obj._value);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // The error option is the last tie-break. Its result is returned directly, so
                    // the method gives 0 only when all three fields tie.
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.TypedInputError>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, _error, obj._error);
                }
                return 1;
            }
            if ((object)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The direct cast throws InvalidCastException for any non-null argument that is not a
        /// ScalarObservation.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((global::Melronor.Ir.ScalarObservation)obj);
        }

        /// <summary>
        /// Gives the same ordering as the typed CompareTo, but passes the caller's comparer to both
        /// option comparisons. The expression is still compared ordinally.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Ir.ScalarObservation other = (global::Melronor.Ir.ScalarObservation)obj;
            if ((object)this != null)
            {
                if (!((object)((global::Melronor.Ir.ScalarObservation)obj) == null))
                {
                    int num = string.CompareOrdinal(_expression, other._expression);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>(comp, _value, other._value);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.TypedInputError>>(comp, _error, other._error);
                }
                return 1;
            }
            if (!((object)((global::Melronor.Ir.ScalarObservation)obj) == null))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Starts the accumulator at 0 and folds in the error, the value and then the expression.
        /// Each step adds a fixed constant, the field's hash, and the running value shifted left by
        /// 6 plus shifted right by 2. If the error hashes to e, the first step leaves exactly the
        /// constant plus e, because both shifts of 0 give 0. The two options are hashed with the
        /// supplied comparer.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                int num = 0;
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.TypedInputError>>(comp, _error) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>(comp, _value) + ((num << 6) + (num >> 2)));
                int num3 = -1640531527;
                object obj = _expression;
                int hashCode;
                // A null expression adds 0. A non-null expression uses string.GetHashCode, which
                // modern .NET randomizes per process, so the result should not be persisted.
                if (obj != null)
                {
                    hashCode = ((object)obj).GetHashCode();
                }
                else
                {
                    int num2 = 0;
                    hashCode = num2;
                }
                num = num3 + (hashCode + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Hashes with F#'s default generic equality comparer, so the plain hash matches a
        /// structural hash taken with that comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the expression with ordinal string equality, then the value and the error with
        /// the caller's comparer, and stops at the first mismatch. None equals only None. A
        /// non-null instance never equals null.
        /// </summary>
        public bool Equals(global::Melronor.Ir.ScalarObservation obj, global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                if (!((object)obj == null))
                {
                    if (string.Equals(_expression, obj._expression))
                    {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>(comp, _value, obj._value))
                        {
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.TypedInputError>>(comp, _error, obj._error);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            if (obj != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any argument that is not a ScalarObservation, null included, gives false rather than an
        /// exception.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is global::Melronor.Ir.ScalarObservation other)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Checks the same fields in the same order as the comparer overload, but compares the
        /// options with F#'s built-in generic equality instead of a supplied comparer.
        /// </summary>
        public bool Equals(global::Melronor.Ir.ScalarObservation obj)
        {
            if ((object)this != null)
            {
                if (!((object)obj == null))
                {
                    if (string.Equals(_expression, obj._expression))
                    {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>(_value, obj._value))
                        {
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.TypedInputError>>(_error, obj._error);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            if (obj != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Object equality goes through the typed Equals, so it keeps the same field rules as
        /// IEquatable.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is global::Melronor.Ir.ScalarObservation other)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
