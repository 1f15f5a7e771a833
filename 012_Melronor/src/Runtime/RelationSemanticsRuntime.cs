/*
 * Defines two immutable records for the runtime. One holds a scalar expression, a list of named
 * scalar values and a flag. The other holds two strings and a list of named scalar signals. Values
 * are set once in the constructor and read through read-only properties. Equality, hashing and
 * ordering all work field by field in declaration order, and the first field that differs decides
 * the result. The overloads that take an IEqualityComparer or IComparer pass the caller's comparer
 * down to the nested fields.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

#nullable disable

namespace Melronor.Runtime
{
    /// <summary>
    /// Record of an expression, ordered name/value pairs and a flag. Two instances are equal only
    /// when all three fields match.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MilsGuardTerm : IEquatable<MilsGuardTerm>, IStructuralEquatable, IComparable<MilsGuardTerm>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// First sort key in both CompareTo paths, so differing terms decide the order before
        /// values or the flag are looked at.
        /// </summary>
        internal readonly ScalarExpression term;

        /// <summary>
        /// Ordered (name, value) pairs. Equality and comparison walk the list in order, so the same
        /// pairs in a different order make a different record.
        /// </summary>
        internal readonly FSharpList<Tuple<string, ScalarValue>> values;

        /// <summary>
        /// Last tiebreaker: false orders before true in both comparison paths.
        /// </summary>
        internal readonly bool unavailable;

        /// <summary>
        /// Keeps this type's fields and properties from being trimmed, because reflection-based
        /// formatting such as the %+A printing in ToString reads them at run time.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsGuardTerm))]
        public MilsGuardTerm(ScalarExpression term, FSharpList<Tuple<string, ScalarValue>> values, bool unavailable)
        {
            // Stores the arguments as given, with no validation. The list reference is kept as
            // passed.
            this.term = term;
            this.values = values;
            this.unavailable = unavailable;
        }

        /// <summary>
        /// Field index 0 marks Term as the first record field for F# reflection and structured
        /// printing. Values and Unavailable carry indexes 1 and 2.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public ScalarExpression Term
        {
            [DebuggerNonUserCode]
            get
            {
                return term;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<Tuple<string, ScalarValue>> Values
        {
            [DebuggerNonUserCode]
            get
            {
                return values;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool Unavailable
        {
            [DebuggerNonUserCode]
            get
            {
                return unavailable;
            }
        }

        /// <summary>
        /// Uses F#'s %+A format, which prints the record structurally with field names and their
        /// values.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsGuardTerm, string>>((PrintfFormat<FSharpFunc<MilsGuardTerm, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<MilsGuardTerm, string>, Unit, string, string, MilsGuardTerm>((string)"%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares term, then values, then unavailable with F#'s generic comparer and returns the
        /// first nonzero result. For example, with equal terms and values, this.unavailable = false
        /// against true gives a negative result.
        /// </summary>
        public int CompareTo(MilsGuardTerm obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = LanguagePrimitives.GenericComparer.Compare(term, obj.term);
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
                        int num2 = LanguagePrimitives.GenericComparer.Compare(values, obj.values);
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
                            return LanguagePrimitives.GenericComparer.Compare(unavailable, obj.unavailable);
                        }
                    }
                }
                else
                {
                    // A null argument sorts below any instance.
                    return 1;
                }
            }
            else
            {
                // Two nulls compare as 0, and a null against an instance gives -1. Together with
                // the branch above, null always sorts lowest.
                return (obj != null) ? -1 : 0;
            }
        }

        /// <summary>
        /// Uses a direct cast, so a non-null object of another type throws InvalidCastException
        /// instead of returning an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((MilsGuardTerm)obj);
        }

        /// <summary>
        /// Structural comparison: comp is passed into the term's own CompareTo and into the values
        /// comparison, so the caller's comparer decides how nested scalar values order.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // milsGuardTerm is null when obj has another type. The check below still casts
            // directly, so such an obj throws InvalidCastException before any field is read.
            MilsGuardTerm milsGuardTerm = (MilsGuardTerm)((obj is MilsGuardTerm) ? obj : null);
            if (this != null)
            {
                if ((MilsGuardTerm)obj != null)
                {
                    int num = term.CompareTo(milsGuardTerm.term, comp);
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
                        int num2 = comp.Compare(values, milsGuardTerm.values);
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
                            // Turns each flag into 0 or 1 and subtracts, giving -1, 0 or 1. For
                            // example, this true and other false gives 1 - 0 = 1.
                            return (unavailable ? 1 : 0) - (milsGuardTerm.unavailable ? 1 : 0);
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return (!((MilsGuardTerm)obj != null)) ? 0 : (-1);
            }
        }

        /// <summary>
        /// Mixes the fields in reverse declaration order: unavailable, then values, then term. Each
        /// step adds the constant, the field's hash and two shifted copies of the running value.
        /// Starting from 0, an unavailable record's first step gives -1640531527 + 1 = -1640531526.
        /// The sums can exceed the int range and wrap.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + ((unavailable ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (values.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (term.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Hashes with F#'s generic equality comparer so the parameterless hash lines up with the
        /// parameterless Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Short-circuits in declaration order (term, values, unavailable). Both nested comparisons
        /// receive comp, matching the comparer used in GetHashCode(comp).
        /// </summary>
        public bool Equals(MilsGuardTerm obj, IEqualityComparer comp)
        {
            bool flag = this != null;
            if (flag)
            {
                bool flag2 = obj != null;
                if (flag2)
                {
                    MilsGuardTerm milsGuardTerm = (MilsGuardTerm)obj;
                    bool flag3 = term.Equals(milsGuardTerm.term, comp);
                    if (flag3)
                    {
                        bool flag4 = values.Equals(milsGuardTerm.values, comp);
                        if (flag4)
                        {
                            return unavailable == milsGuardTerm.unavailable;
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
            else
            {
                // Two nulls are equal, and null never equals an instance.
                bool flag5 = obj == null;
                return flag5;
            }
        }

        /// <summary>
        /// Any obj that is null or not a MilsGuardTerm is unequal. Comparing against a null-typed
        /// argument does not throw.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            MilsGuardTerm localOther = this;
            MilsGuardTerm milsGuardTerm = (MilsGuardTerm)((obj is MilsGuardTerm) ? obj : null);
            bool flag = milsGuardTerm != null;
            if (flag)
            {
                return localOther.Equals(milsGuardTerm, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same field order as the comparer overload, but term uses its own Equals and
        /// values uses F#'s ER generic equality, which matches list elements pairwise in order.
        /// </summary>
        public bool Equals(MilsGuardTerm obj)
        {
            bool flag = this != null;
            if (flag)
            {
                bool flag2 = obj != null;
                if (flag2)
                {
                    bool flag3 = term.Equals(obj.term);
                    if (flag3)
                    {
                        bool flag4 = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, ScalarValue>>>(values, obj.values);
                        if (flag4)
                        {
                            return unavailable == obj.unavailable;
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
            else
            {
                bool flag5 = obj == null;
                return flag5;
            }
        }

        /// <summary>
        /// Returns false for null or other types instead of throwing, unlike CompareTo(object).
        /// </summary>
        public override bool Equals(object obj)
        {
            MilsGuardTerm milsGuardTerm = (MilsGuardTerm)((obj is MilsGuardTerm) ? obj : null);
            bool flag = milsGuardTerm != null;
            if (flag)
            {
                MilsGuardTerm obj2 = milsGuardTerm;
                return Equals(obj2);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Record of two strings and an ordered list of named scalar signals. It has the same
    /// structural equality and ordering shape as MilsGuardTerm, but its text fields use ordinal
    /// string rules.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class OperatorStopTerm : IEquatable<OperatorStopTerm>, IStructuralEquatable, IComparable<OperatorStopTerm>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Primary sort key, compared ordinally.
        /// </summary>
        internal readonly string term;

        /// <summary>
        /// Secondary key, consulted only when the terms are equal.
        /// </summary>
        internal readonly string kind;

        /// <summary>
        /// Ordered (name, value) pairs. This list is the last key and is compared element by
        /// element.
        /// </summary>
        internal readonly FSharpList<Tuple<string, ScalarValue>> signals;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(OperatorStopTerm))]
        public OperatorStopTerm(string term, string kind, FSharpList<Tuple<string, ScalarValue>> signals)
        {
            this.term = term;
            this.kind = kind;
            this.signals = signals;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Term
        {
            [DebuggerNonUserCode]
            get
            {
                return term;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Kind
        {
            [DebuggerNonUserCode]
            get
            {
                return kind;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpList<Tuple<string, ScalarValue>> Signals
        {
            [DebuggerNonUserCode]
            get
            {
                return signals;
            }
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<OperatorStopTerm, string>>((PrintfFormat<FSharpFunc<OperatorStopTerm, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<OperatorStopTerm, string>, Unit, string, string, OperatorStopTerm>((string)"%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by term, then kind, with string.CompareOrdinal, which compares UTF-16 code units
        /// and ignores culture. For example, "B" (66) sorts before "a" (97). The ordinal result is
        /// returned unchanged and can be any nonzero number, so callers should test only its sign.
        /// </summary>
        public int CompareTo(OperatorStopTerm obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = string.CompareOrdinal(term, obj.term);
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
                        int num2 = string.CompareOrdinal(kind, obj.kind);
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
                            // Only when both strings tie does the signal list decide, compared
                            // with F#'s generic comparer.
                            return signals.CompareTo(obj.signals, LanguagePrimitives.GenericComparer);
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return (obj != null) ? -1 : 0;
            }
        }

        /// <summary>
        /// Uses a direct cast, so objects of another type throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((OperatorStopTerm)obj);
        }

        /// <summary>
        /// Keeps the same ordinal string keys as above. Only the signal-list comparison uses the
        /// supplied comp.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // operatorStopTerm is null for a foreign type, but the check below casts obj directly,
            // so a foreign type throws first.
            OperatorStopTerm operatorStopTerm = (OperatorStopTerm)((obj is OperatorStopTerm) ? obj : null);
            if (this != null)
            {
                if ((OperatorStopTerm)obj != null)
                {
                    int num = string.CompareOrdinal(term, operatorStopTerm.term);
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
                        int num2 = string.CompareOrdinal(kind, operatorStopTerm.kind);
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
                            return comp.Compare(signals, operatorStopTerm.signals);
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return (!((OperatorStopTerm)obj != null)) ? 0 : (-1);
            }
        }

        /// <summary>
        /// Hashes signals, then kind, then term, which is the reverse of declaration order. A null
        /// string adds 0, so missing text still hashes. string.GetHashCode is ordinal, which
        /// matches the string.Equals used in equality. On .NET Core it is randomized per process,
        /// so these hashes should not be persisted.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (signals.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((kind == null) ? 0 : kind.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((term == null) ? 0 : term.GetHashCode()) + ((num << 6) + (num >> 2)));
                return num;
            }
            else
            {
                return 0;
            }
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(OperatorStopTerm obj, IEqualityComparer comp)
        {
            bool flag = this != null;
            if (flag)
            {
                bool flag2 = obj != null;
                if (flag2)
                {
                    OperatorStopTerm operatorStopTerm = (OperatorStopTerm)obj;
                    // string.Equals is ordinal and case-sensitive, and two null strings compare
                    // equal. This keeps equality in line with the ordinal hash.
                    bool flag3 = string.Equals(term, operatorStopTerm.term);
                    if (flag3)
                    {
                        bool flag4 = string.Equals(kind, operatorStopTerm.kind);
                        if (flag4)
                        {
                            // Only the signal list uses comp. The strings ignore it.
                            return signals.Equals(operatorStopTerm.signals, comp);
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
            else
            {
                bool flag5 = obj == null;
                return flag5;
            }
        }

        /// <summary>
        /// Any obj that is null or not an OperatorStopTerm is unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            OperatorStopTerm localOther = this;
            OperatorStopTerm operatorStopTerm = (OperatorStopTerm)((obj is OperatorStopTerm) ? obj : null);
            bool flag = operatorStopTerm != null;
            if (flag)
            {
                return localOther.Equals(operatorStopTerm, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the strings ordinally, then compares signals with F#'s ER generic equality
        /// element by element in order.
        /// </summary>
        public bool Equals(OperatorStopTerm obj)
        {
            bool flag = this != null;
            if (flag)
            {
                bool flag2 = obj != null;
                if (flag2)
                {
                    bool flag3 = string.Equals(term, obj.term);
                    if (flag3)
                    {
                        bool flag4 = string.Equals(kind, obj.kind);
                        if (flag4)
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, ScalarValue>>>(signals, obj.signals);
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
            else
            {
                bool flag5 = obj == null;
                return flag5;
            }
        }

        /// <summary>
        /// Returns false for null or other types instead of throwing.
        /// </summary>
        public override bool Equals(object obj)
        {
            OperatorStopTerm operatorStopTerm = (OperatorStopTerm)((obj is OperatorStopTerm) ? obj : null);
            bool flag = operatorStopTerm != null;
            if (flag)
            {
                OperatorStopTerm obj2 = operatorStopTerm;
                return Equals(obj2);
            }
            else
            {
                return false;
            }
        }
    }
}
