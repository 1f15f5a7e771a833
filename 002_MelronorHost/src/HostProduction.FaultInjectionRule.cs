/*
 * Holds one fault injection rule (a FromScan..ToScan range, kind, target work id, detail text and
 * an optional double) and a chain of curried function wrappers that end in a string.
 * FaultInjectionRule gets F#-record behaviour: equality checks all six fields, while ordering
 * compares FromScan first and passes ties to the HostProduction helpers CompareFaultRules or
 * CompareFaultRulesWith. Hashing is done by HashFaultRule, and ToString prints through F# "%+A"
 * formatting. Each wrapper class applies one argument of a nine-argument function (five ints, two
 * longs, two optional doubles). It then wraps the partly applied result in the next smaller
 * wrapper until a string is returned.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProduction
    {
        /// <summary>
        /// Marked as an F# record type, so F# reflection and %A printing treat it as a record.
        /// Callers read it only through the get-only properties, while code in the same assembly
        /// can still write the internal backing fields.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class FaultInjectionRule : IEquatable<FaultInjectionRule>, IStructuralEquatable, IComparable<FaultInjectionRule>, IComparable, IStructuralComparable
        {
            internal int FromScanValue;
            internal int ToScanValue;
            internal string KindText;
            internal string TargetWorkIdText;
            internal string DetailText;
            /// <summary>
            /// None means no value was given. Equality compares this option by value rather than by
            /// reference.
            /// </summary>
            internal FSharpOption<double> SoftOmegaOptionValue;

            public int FromScan => FromScanValue;
            public int ToScan => ToScanValue;
            public string Kind => KindText;
            public string TargetWorkId => TargetWorkIdText;
            public string Detail => DetailText;
            public FSharpOption<double> SoftOmegaOpt => SoftOmegaOptionValue;

            /// <summary>
            /// Tells the trimmer to keep every field and property of this type, because "%+A"
            /// printing in ToString reads them through reflection.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FaultInjectionRule))]
            public FaultInjectionRule(int fromScan, int toScan, string kind, string targetWorkId, string detail, FSharpOption<double> softOmegaOpt)
            {
                // The constructor stores each argument exactly as given and does no checks. A null
                // string, a FromScan above ToScan or a null option (F# None) are all accepted.
                FromScanValue = fromScan;
                ToScanValue = toScan;
                KindText = kind;
                TargetWorkIdText = targetWorkId;
                DetailText = detail;
                SoftOmegaOptionValue = softOmegaOpt;
            }

            /// <summary>
            /// "%+A" prints the record in F# structural form with field names, so the output
            /// depends on F# printing and not on an override here.
            /// </summary>
            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FaultInjectionRule, string>>(
                    new PrintfFormat<FSharpFunc<FaultInjectionRule, string>, Unit, string, string, FaultInjectionRule>("%+A")).Invoke(this);

            public int CompareTo(FaultInjectionRule obj)
            {
                // Any instance sorts after null, so a null compares as the smallest value.
                if (obj == null)
                {
                    return 1;
                }
                // FromScan is the primary sort key. For example, a rule starting at scan 3 against
                // one starting at scan 5 gives a negative result from 3.CompareTo(5), so the
                // earlier-starting rule sorts first.
                int result = FromScanValue.CompareTo(obj.FromScanValue);
                if (result != 0)
                {
                    return result;
                }
                // Only rules with equal FromScan get here, and the outcome then rests entirely on
                // CompareFaultRules.
                return CompareFaultRules(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                // A non-null object of another type makes the cast throw InvalidCastException. A
                // null object casts to null and the typed overload returns 1.
                return CompareTo((FaultInjectionRule)obj);
            }

            /// <summary>
            /// Used by structural comparison. It follows the same order as the typed CompareTo, but
            /// passes the caller's comparer down so nested values are compared with it.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                FaultInjectionRule other = (FaultInjectionRule)obj;
                if (other == null)
                {
                    return 1;
                }
                int result = FromScanValue.CompareTo(other.FromScanValue);
                if (result != 0)
                {
                    return result;
                }
                return CompareFaultRulesWith(comp, this, other, null);
            }

            /// <summary>
            /// Hashing is delegated to HashFaultRule with the caller's comparer, so equal rules
            /// under a given comparer should hash alike through that helper.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return HashFaultRule(comp, this, null);
            }

            public override int GetHashCode()
            {
                // Uses F#'s generic equality comparer, so the hash follows the structural hashing
                // used by F# collections.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Fields are checked in declaration order and stop at the first mismatch. The strings
            /// use ordinal string.Equals, where two nulls count as equal. Only the option is
            /// compared through comp, so the caller's comparer decides how the doubles inside
            /// match.
            /// </summary>
            public bool Equals(FaultInjectionRule obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                return FromScanValue == obj.FromScanValue
                    && ToScanValue == obj.ToScanValue
                    && string.Equals(KindText, obj.KindText)
                    && string.Equals(TargetWorkIdText, obj.TargetWorkIdText)
                    && string.Equals(DetailText, obj.DetailText)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, SoftOmegaOptionValue, obj.SoftOmegaOptionValue);
            }

            /// <summary>
            /// An object that is null or not a FaultInjectionRule fails the as-cast and yields
            /// false instead of throwing.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                FaultInjectionRule other = obj as FaultInjectionRule;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Same field checks as the comparer overload, but the option uses F#
            /// equivalence-relation equality. Under that equality two Some NaN values count as
            /// equal, so a rule equals itself even with a NaN value.
            /// </summary>
            public bool Equals(FaultInjectionRule obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return FromScanValue == obj.FromScanValue
                    && ToScanValue == obj.ToScanValue
                    && string.Equals(KindText, obj.KindText)
                    && string.Equals(TargetWorkIdText, obj.TargetWorkIdText)
                    && string.Equals(DetailText, obj.DetailText)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(SoftOmegaOptionValue, obj.SoftOmegaOptionValue);
            }

            /// <summary>
            /// Backs Dictionary and HashSet lookups. Any other type, or null, gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                FaultInjectionRule other = obj as FaultInjectionRule;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// The last wrapper in the chain. It holds a function awaiting one more optional double and
        /// returns the final string.
        /// </summary>
        [Serializable]
        internal sealed class SoftOmegaFormatter : FSharpFunc<FSharpOption<double>, string>
        {
            public FSharpFunc<FSharpOption<double>, string> InnerFunction;

            internal SoftOmegaFormatter(FSharpFunc<FSharpOption<double>, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            /// <summary>
            /// Passes the argument straight through, so the string comes entirely from the wrapped
            /// function.
            /// </summary>
            public override string Invoke(FSharpOption<double> argument)
            {
                return InnerFunction.Invoke(argument);
            }
        }

        /// <summary>
        /// Wraps a function that takes the first of the two optional doubles.
        /// </summary>
        [Serializable]
        internal sealed class SoftOmegaFormatterFactory : FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>
        {
            public FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>> InnerFunction;

            internal SoftOmegaFormatterFactory(FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<FSharpOption<double>, string> Invoke(FSharpOption<double> argument)
            {
                // Applies the first option and wraps the partly applied function, so the next call
                // takes the second option.
                return new SoftOmegaFormatter(InnerFunction.Invoke(argument));
            }
        }

        /// <summary>
        /// Wraps a function that needs the second long, then both options.
        /// </summary>
        [Serializable]
        internal sealed class LongSoftOmegaFormatterFactory : FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>
        {
            public FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>> InnerFunction;

            internal LongSoftOmegaFormatterFactory(FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>> Invoke(long argument)
            {
                // For example, Invoke(7L) applies 7 to the inner function and returns a
                // SoftOmegaFormatterFactory that still needs two options.
                return new SoftOmegaFormatterFactory(InnerFunction.Invoke(argument));
            }
        }

        /// <summary>
        /// Takes the first of the two longs.
        /// </summary>
        [Serializable]
        internal sealed class LongPairFormatterFactory : FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>
        {
            public FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>> InnerFunction;

            internal LongPairFormatterFactory(FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>> Invoke(long argument)
            {
                // The result still needs one long, then two options.
                return new LongSoftOmegaFormatterFactory(InnerFunction.Invoke(argument));
            }
        }

        /// <summary>
        /// Takes the last of the five ints. After it, the chain moves on to the long arguments.
        /// </summary>
        [Serializable]
        internal sealed class IntLongPairFormatterFactory : FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>
        {
            public FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>> InnerFunction;

            internal IntLongPairFormatterFactory(FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>> Invoke(int argument)
            {
                // Applies the fifth int and hands off to the long stage.
                return new LongPairFormatterFactory(InnerFunction.Invoke(argument));
            }
        }

        /// <summary>
        /// Takes the fourth int.
        /// </summary>
        [Serializable]
        internal sealed class IntPairFormatterFactory : FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>> InnerFunction;

            internal IntPairFormatterFactory(FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>> Invoke(int argument)
            {
                // Each step peels exactly one argument. Four more Invoke calls after this one
                // produce the string.
                return new IntLongPairFormatterFactory(InnerFunction.Invoke(argument));
            }
        }

        /// <summary>
        /// Takes the third int.
        /// </summary>
        [Serializable]
        internal sealed class IntTripleFormatterFactory : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>> InnerFunction;

            internal IntTripleFormatterFactory(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>> Invoke(int argument)
            {
                // Applies the third int, leaving two ints, two longs and two options.
                return new IntPairFormatterFactory(InnerFunction.Invoke(argument));
            }
        }

        /// <summary>
        /// Takes the second int in the chain.
        /// </summary>
        [Serializable]
        internal sealed class IntQuadFormatterFactory : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>> InnerFunction;

            internal IntQuadFormatterFactory(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>> Invoke(int argument)
            {
                // Applies the second int and returns the wrapper for the remaining seven
                // arguments.
                return new IntTripleFormatterFactory(InnerFunction.Invoke(argument));
            }
        }

        [Serializable]
        internal sealed partial class IntQuintFormatterFactory : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>
        {
            /// <summary>
            /// Holds the full nine-argument curried function, starting with the first of the five
            /// ints.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>> Closure;

            internal IntQuintFormatterFactory(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>> closure)
            {
                // Stores the reference given without copying or checking it for null.
                Closure = closure;
            }
        }
    }
}
