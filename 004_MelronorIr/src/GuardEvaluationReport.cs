/*
 * Bundles a string, an F# Result that holds either a bool or a TypedInputError, and an F# list of
 * ScalarObservation values into one immutable record, and gives that record structural ordering,
 * equality and hashing. The constructor stores the three values as given, and the properties only
 * read them back. Ordering and equality visit the fields in declaration order, text first, and
 * stop at the first difference. Hashing folds the same fields in reverse order. The overloads that
 * take an IComparer or IEqualityComparer pass it to the Result and the list, while the plain
 * overloads use F#'s default generic comparison or equality.
 */
namespace Melronor.Ir
{
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class GuardEvaluationReport : global::System.IEquatable<global::Melronor.Ir.GuardEvaluationReport>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Ir.GuardEvaluationReport>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The backing fields are hidden from the debugger so that only the public properties show.
        /// All three are readonly and are set only by the constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _sourceText;

        /// <summary>
        /// Ok holds the boolean result and Error holds a TypedInputError. F# declares Ok before
        /// Error, so under generic comparison every Ok outcome sorts before every Error outcome,
        /// and Ok false sorts before Ok true.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Core.FSharpResult<bool, global::Melronor.Ir.TypedInputError> _outcome;

        /// <summary>
        /// An empty list is a valid value. List comparison is lexicographic, so a list that is a
        /// strict prefix of another sorts first.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarObservation> _observations;

        /// <summary>
        /// The Field index on each property, 0 to 2, fixes its position in the record, and F#
        /// reflection and printing use that position as the field order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string SourceText
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _sourceText;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public global::Microsoft.FSharp.Core.FSharpResult<bool, global::Melronor.Ir.TypedInputError> Outcome
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _outcome;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarObservation> Observations
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _observations;
            }
        }

        /// <summary>
        /// DynamicDependency keeps this type's fields and properties when the app is trimmed,
        /// because the %+A printing in ToString reaches them through reflection. No argument is
        /// checked, so a null text is stored as null.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.GuardEvaluationReport))]
        public GuardEvaluationReport(string sourceText, global::Microsoft.FSharp.Core.FSharpResult<bool, global::Melronor.Ir.TypedInputError> outcome, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarObservation> observations)
        {
            _sourceText = sourceText;
            _outcome = outcome;
            _observations = observations;
        }

        /// <summary>
        /// Returns F#'s structured %+A rendering of the whole record, so the nested Result, list
        /// and observations print as their contents rather than as type names.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.GuardEvaluationReport, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.GuardEvaluationReport>("%+A")).Invoke((global::Melronor.Ir.GuardEvaluationReport)this);
        }

        /// <summary>
        /// Orders by text, then outcome, then observations, and returns the first non-zero result.
        /// For example, the texts "B" and "a" settle the order at once: ordinal comparison puts 'B'
        /// (66) before 'a' (97), so the reports' outcomes and lists are never compared. A non-null
        /// instance sorts after null.
        /// </summary>
        public int CompareTo(global::Melronor.Ir.GuardEvaluationReport obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    global::System.Collections.IComparer genericComparer;
                    int num;
                    // Ordinal comparison uses raw UTF-16 code units with no culture rules, and it
                    // treats a null string as smaller than any non-null string.
                    num = string.CompareOrdinal(_sourceText, obj._sourceText);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // The default comparer is fetched only once the texts tie, and it then serves
                    // both the Result comparison and the list comparison.
                    genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int num2 = _outcome.CompareTo((object)obj._outcome, genericComparer);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // When the text and outcome tie, the lists decide the order element by
                    // element, so observations [x] sort before [x; y].
                    return _observations.CompareTo((object)obj._observations, genericComparer);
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
        /// The direct cast means that any argument other than null or a GuardEvaluationReport
        /// throws InvalidCastException instead of returning an order.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((global::Melronor.Ir.GuardEvaluationReport)obj);
        }

        /// <summary>
        /// Gives the same ordering as the typed CompareTo, except that the caller's comparer
        /// replaces F#'s default for the Result and list fields. The text field is always compared
        /// ordinally.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::Melronor.Ir.GuardEvaluationReport other = (global::Melronor.Ir.GuardEvaluationReport)obj;
            if ((object)this != null)
            {
                if (!((object)((global::Melronor.Ir.GuardEvaluationReport)obj) == null))
                {
                    int num = string.CompareOrdinal(_sourceText, other._sourceText);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = _outcome.CompareTo((object)other._outcome, comp);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return _observations.CompareTo((object)other._observations, comp);
                }
                return 1;
            }
            if (!((object)((global::Melronor.Ir.GuardEvaluationReport)obj) == null))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds each field into an accumulator that starts at 0. Each step adds a fixed constant,
        /// the field's hash, and the accumulator shifted left by 6 and right by 2. If the
        /// observations hash to h, the first step leaves exactly the constant plus h, because both
        /// shifts of 0 give 0. The outcome and then the text are mixed in after that.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                int num = 0;
                num = -1640531527 + (_observations.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                num = num2 + (_outcome.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                int num3 = -1640531527;
                object obj = _sourceText;
                int hashCode;
                // A null text adds 0 to the hash, which fits Equals treating two null texts as
                // equal. String hashes are randomized per process on modern .NET, so these codes
                // should not be stored across runs.
                if (obj != null)
                {
                    hashCode = ((object)obj).GetHashCode();
                }
                else
                {
                    int num4 = 0;
                    hashCode = num4;
                }
                num = num3 + (hashCode + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Passes F#'s default generic equality comparer, so a plain GetHashCode gives the same
        /// number as a structural hash taken with that comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the text with ordinal string equality, then the Result and the list with the
        /// caller's comparer, and stops at the first mismatch. A non-null instance never equals
        /// null.
        /// </summary>
        public bool Equals(global::Melronor.Ir.GuardEvaluationReport obj, global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                if (!((object)obj == null))
                {
                    if (string.Equals(_sourceText, obj._sourceText))
                    {
                        global::Microsoft.FSharp.Core.FSharpResult<bool, global::Melronor.Ir.TypedInputError> fSharpResult = _outcome;
                        if (fSharpResult.Equals((object)obj._outcome, comp))
                        {
                            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarObservation> fSharpList = _observations;
                            return fSharpList.Equals((object)obj._observations, comp);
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
        /// Returns false for any argument that is not a GuardEvaluationReport, including null,
        /// whereas CompareTo(object) throws for a wrong type.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is global::Melronor.Ir.GuardEvaluationReport other)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses the same field order as the comparer overload, but compares the Result and the list
        /// with F#'s built-in generic equality instead of a supplied comparer.
        /// </summary>
        public bool Equals(global::Melronor.Ir.GuardEvaluationReport obj)
        {
            if ((object)this != null)
            {
                if (!((object)obj == null))
                {
                    if (string.Equals(_sourceText, obj._sourceText))
                    {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpResult<bool, global::Melronor.Ir.TypedInputError>>(_outcome, obj._outcome))
                        {
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarObservation>>(_observations, obj._observations);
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

        public sealed override bool Equals(object obj)
        {
            if (obj is global::Melronor.Ir.GuardEvaluationReport other)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
