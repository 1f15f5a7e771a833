/*
 * Holds one typed-input error as an immutable record of four strings (code, message, reference,
 * expression) and gives it value semantics. Equality, ordering and hashing all work field by field
 * over the strings, so two instances built from the same four values are interchangeable as keys
 * or in sorted collections. Ordering goes code, then message, then reference, then expression, and
 * stops at the first field that differs. The record attributes and the FSharp.Core helpers let F#
 * tooling treat the class as a record, including its structured text form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TypedInputError : IEquatable<TypedInputError>, IStructuralEquatable, IComparable<TypedInputError>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are hidden from the debugger so that only the properties show. In
        /// this file they are assigned only in the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string code;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string message;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string reference;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string expression;

        /// <summary>
        /// The index in each CompilationMapping attribute (0 to 3) gives the field's position in
        /// the record and matches the constructor's argument order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Code
        {
            [DebuggerNonUserCode]
            get { return code; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Message
        {
            [DebuggerNonUserCode]
            get { return message; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Reference
        {
            [DebuggerNonUserCode]
            get { return reference; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string Expression
        {
            [DebuggerNonUserCode]
            get { return expression; }
        }

        /// <summary>
        /// DynamicDependency keeps every field and property of the type when trimming, so
        /// reflection-based formatting such as ToString can still find them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypedInputError))]
        public TypedInputError(string code, string message, string reference, string expression)
        {
            // The values are stored as given, with no checks, so null or empty strings are
            // accepted and are handled by the comparison, equality and hash members below.
            this.code = code;
            this.message = message;
            this.reference = reference;
            this.expression = expression;
        }

        public override string ToString()
        {
            // The "%+A" format prints the record in structured form with field names, so the text
            // follows the current field values.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TypedInputError, string>>(new PrintfFormat<FSharpFunc<TypedInputError, string>, Unit, string, string, TypedInputError>("%+A")).Invoke(this);
        }

        /// <summary>
        /// CompareOrdinal compares UTF-16 code units, so the order is culture-independent and
        /// case-sensitive, and a null string sorts before any non-null one. The result is the raw
        /// difference, not just -1/0/1; for example code "A" against code "C" returns a negative
        /// value without looking at message.
        /// </summary>
        public int CompareTo(TypedInputError obj)
        {
            // A null side orders before a non-null one, and two nulls compare equal.
            if (this == (TypedInputError)null)
            {
                if (obj == (TypedInputError)null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if (obj == (TypedInputError)null)
            {
                return 1;
            }
            else
            {
                int num;
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                // Later fields are compared only when every earlier one is equal.
                num = string.CompareOrdinal(code, obj.code);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = string.CompareOrdinal(message, obj.message);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        genericComparer = LanguagePrimitives.GenericComparer;
                        int num3 = string.CompareOrdinal(reference, obj.reference);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        else if (num3 > 0)
                        {
                            return num3;
                        }
                        else
                        {
                            genericComparer = LanguagePrimitives.GenericComparer;
                            return string.CompareOrdinal(expression, obj.expression);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null argument casts to a null record and yields 1. An argument of another type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((TypedInputError)obj);
        }

        /// <summary>
        /// The comp argument plays no part. The field order and ordinal rules are the same as in
        /// CompareTo(TypedInputError), so both overloads always agree.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            TypedInputError typedInputError = (TypedInputError)obj;
            if (this == (TypedInputError)null)
            {
                if ((TypedInputError)obj == (TypedInputError)null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if ((TypedInputError)obj == (TypedInputError)null)
            {
                return 1;
            }
            else
            {
                int num = string.CompareOrdinal(code, typedInputError.code);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    int num2 = string.CompareOrdinal(message, typedInputError.message);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        int num3 = string.CompareOrdinal(reference, typedInputError.reference);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        else if (num3 > 0)
                        {
                            return num3;
                        }
                        else
                        {
                            return string.CompareOrdinal(expression, typedInputError.expression);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The fields are folded in reverse order (expression, reference, message, code) with num =
        /// seed + (h + ((num &lt;&lt; 6) + (num &gt;&gt; 2))), where a null field contributes h =
        /// 0. With all four fields null, the first step gives num = -1640531527 + (0 + (0 + 0)) =
        /// -1640531527, and each later step mixes that running value again. Equal records hash
        /// equally, because Equals also compares these same four strings.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != (TypedInputError)null)
            {
                int num = 0;
                // Each step adds the same seed constant, so even null fields change the running
                // value.
                int num2 = -1640531527;
                string obj = expression;
                int hashCode;
                if (obj == null)
                {
                    hashCode = 0;
                }
                else
                {
                    hashCode = obj.GetHashCode();
                }
                num = num2 + (hashCode + ((num << 6) + (num >> 2)));
                int num3 = -1640531527;
                obj = reference;
                int hashCode2;
                if (obj == null)
                {
                    hashCode2 = 0;
                }
                else
                {
                    hashCode2 = obj.GetHashCode();
                }
                num = num3 + (hashCode2 + ((num << 6) + (num >> 2)));
                int num4 = -1640531527;
                obj = message;
                int hashCode3;
                if (obj == null)
                {
                    hashCode3 = 0;
                }
                else
                {
                    hashCode3 = obj.GetHashCode();
                }
                num = num4 + (hashCode3 + ((num << 6) + (num >> 2)));
                int num5 = -1640531527;
                obj = code;
                int hashCode4;
                if (obj == null)
                {
                    hashCode4 = 0;
                }
                else
                {
                    hashCode4 = obj.GetHashCode();
                }

                return num5 + (hashCode4 + ((num << 6) + (num >> 2)));
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The hash is delegated to the structural overload with F#'s generic equality comparer.
        /// That overload ignores the comparer, so the result depends only on the four strings.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return ((IStructuralEquatable)this).GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// string.Equals is static and ordinal, so two null fields count as equal and no null check
        /// is needed before calling it. The comparer argument is not used.
        /// </summary>
        public bool Equals(TypedInputError obj, IEqualityComparer comp)
        {
            if (this == (TypedInputError)null)
            {
                return obj == (TypedInputError)null;
            }
            else if (obj == (TypedInputError)null)
            {
                return false;
            }
            else if (string.Equals(code, obj.code))
            {
                if (string.Equals(message, obj.message))
                {
                    if (string.Equals(reference, obj.reference))
                    {
                        return string.Equals(expression, obj.expression);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // A null or a non-TypedInputError argument gives false before the typed overload runs.
            TypedInputError objB = obj as TypedInputError;
            if (objB != null)
            {
                return Equals(objB, comp);
            }
            return false;
        }

        /// <summary>
        /// This uses the same field-by-field ordinal comparison as the structural overload, so the
        /// typed and structural paths always agree.
        /// </summary>
        public bool Equals(TypedInputError obj)
        {
            if (this == (TypedInputError)null)
            {
                return obj == (TypedInputError)null;
            }
            else if (obj == (TypedInputError)null)
            {
                return false;
            }
            else if (string.Equals(code, obj.code))
            {
                if (string.Equals(message, obj.message))
                {
                    if (string.Equals(reference, obj.reference))
                    {
                        return string.Equals(expression, obj.expression);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public sealed override bool Equals(object obj)
        {
            // The `as` cast turns any other type into null, and the typed overload then returns
            // false for it.
            return Equals(obj as TypedInputError);
        }
    }
}
