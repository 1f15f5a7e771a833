/*
 * Defines two immutable record types with F#-style structural equality, ordering and hashing.
 * OperatorApiLamp holds an API identifier, string state, code, note and request id, and two
 * integer counters; OperatorAutoFeed pairs an API identifier with an optional waiting tuple that
 * ends in a list of OperatorStopTerm. Fields are set once by each constructor and exposed through
 * getter-only properties. Both types order first by ordinal API identifier and compare every field
 * for equality. The object-typed overloads reach the typed ones after a cast or an 'as' test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;

namespace Melronor.Runtime
{
    /// <summary>
    /// Record whose ordering uses apiId, then state, then code, and then defers to
    /// PlantFeatures.ApiRequestFilters for the final decision, while equality compares all seven
    /// fields directly.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class OperatorApiLamp : IEquatable<OperatorApiLamp>, System.Collections.IStructuralEquatable, IComparable<OperatorApiLamp>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// First ordering key, compared with string.CompareOrdinal, so case and culture do not fold
        /// together.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string apiId;

        /// <summary>
        /// Second ordering key, consulted only when the apiId values are ordinally equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string state;

        /// <summary>
        /// Third ordering key in the typed CompareTo; the IComparer overload does not compare it
        /// before delegating.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string note;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string requestId;

        /// <summary>
        /// Counters take part in equality by plain integer comparison; no comparison here reads
        /// them directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int doneCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int queued;

        public string ApiId
        {
            [DebuggerNonUserCode]
            get
            {
                return apiId;
            }
        }

        public string State
        {
            [DebuggerNonUserCode]
            get
            {
                return state;
            }
        }

        public string Code
        {
            [DebuggerNonUserCode]
            get
            {
                return code;
            }
        }

        public string Note
        {
            [DebuggerNonUserCode]
            get
            {
                return note;
            }
        }

        public string RequestId
        {
            [DebuggerNonUserCode]
            get
            {
                return requestId;
            }
        }

        public int DoneCount
        {
            [DebuggerNonUserCode]
            get
            {
                return doneCount;
            }
        }

        public int Queued
        {
            [DebuggerNonUserCode]
            get
            {
                return queued;
            }
        }

        /// <summary>
        /// Stores arguments as given with no validation, so null strings are allowed.
        /// CompareOrdinal ranks null below any string, and string.Equals treats two nulls as equal.
        /// The DynamicDependency attribute keeps the fields and properties from being trimmed.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields, typeof(OperatorApiLamp))]
        public OperatorApiLamp(string apiId, string state, string code, string note, string requestId, int doneCount, int queued)
        {
            this.apiId = apiId;
            this.state = state;
            this.code = code;
            this.note = note;
            this.requestId = requestId;
            this.doneCount = doneCount;
            this.queued = queued;
        }

        public override string ToString()
        {
            // Uses F# "%+A" structured formatting, which prints the record with its field names
            // and values.
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<OperatorApiLamp, string>, Microsoft.FSharp.Core.Unit, string, string, OperatorApiLamp>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Returns the first nonzero ordinal difference among apiId and state. For example, apiId
        /// "a" against "b" yields a negative number at once, and state is never read.
        /// </summary>
        public int CompareTo(OperatorApiLamp obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(apiId, obj.apiId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(state, obj.state);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    int num3 = string.CompareOrdinal(code, obj.code);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    // Reached when code compares equal or greater, so num3 is zero or positive;
                    // both records and that value go to CompareApiLampsFrom, whose result is
                    // returned unchanged.
                    return PlantFeatures.ApiRequestFilters.CompareApiLampsFrom(this, obj, num3, null);
                }
                // A non-null record compared with null returns 1, so nulls sort first.
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // A direct cast, so an argument of another type throws InvalidCastException, while
            // null becomes a null record and the typed overload returns 1.
            return CompareTo((OperatorApiLamp)obj);
        }

        /// <summary>
        /// Structural comparison: comp is not used in the steps shown. After apiId and state tie,
        /// both records go straight to CompareApiLamps, without the code comparison that the typed
        /// overload makes first.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            OperatorApiLamp operatorApiLamp = (OperatorApiLamp)obj;
            if (this != null)
            {
                if ((OperatorApiLamp)obj != null)
                {
                    int num = string.CompareOrdinal(apiId, operatorApiLamp.apiId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(state, operatorApiLamp.state);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return PlantFeatures.ApiRequestFilters.CompareApiLamps(this, operatorApiLamp, null);
                }
                return 1;
            }
            else if ((OperatorApiLamp)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The hash comes from PlantFeatures.ApiRequestFilters.HashApiLamp; comp is not passed on,
        /// so every comparer gives the same hash.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return PlantFeatures.ApiRequestFilters.HashApiLamp(this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Routes through F#'s generic equality comparer; since the structural overload ignores
            // it, the result matches GetHashCode(comp) for any comparer.
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks fields in declaration order and stops at the first mismatch; strings use ordinal
        /// string.Equals and comp is never consulted, so this matches the comparer-free Equals.
        /// </summary>
        public bool Equals(OperatorApiLamp obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(apiId, obj.apiId))
                    {
                        if (string.Equals(state, obj.state))
                        {
                            if (string.Equals(code, obj.code))
                            {
                                if (string.Equals(note, obj.note))
                                {
                                    if (string.Equals(requestId, obj.requestId))
                                    {
                                        if (doneCount == obj.doneCount)
                                        {
                                            return queued == obj.queued;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            else if (obj != null)
            {
                return false;
            }
            return true;
        }
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            // The 'as' test turns null or an object of another type into false before the typed
            // overload runs.
            OperatorApiLamp operatorApiLamp = this;
            OperatorApiLamp operatorApiLamp2 = obj as OperatorApiLamp;
            if (operatorApiLamp2 != null)
            {
                return operatorApiLamp.Equals(operatorApiLamp2, comp);
            }
            return false;
        }

        /// <summary>
        /// Typed equality used by Equals(object); two records with identical strings and counters
        /// are equal even when they are separate instances.
        /// </summary>
        public bool Equals(OperatorApiLamp obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(apiId, obj.apiId))
                    {
                        if (string.Equals(state, obj.state))
                        {
                            if (string.Equals(code, obj.code))
                            {
                                if (string.Equals(note, obj.note))
                                {
                                    if (string.Equals(requestId, obj.requestId))
                                    {
                                        if (doneCount == obj.doneCount)
                                        {
                                            return queued == obj.queued;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            else if (obj != null)
            {
                return false;
            }
            return true;
        }

        public sealed override bool Equals(object obj)
        {
            // Null or a different type yields false instead of throwing, unlike CompareTo(object),
            // which casts.
            OperatorApiLamp operatorApiLamp = obj as OperatorApiLamp;
            if (operatorApiLamp != null)
            {
                return Equals(operatorApiLamp);
            }
            return false;
        }
    }

    /// <summary>
    /// Record pairing an API identifier with an optional waiting entry. Ordering, equality and
    /// hashing use only these two fields, with apiId checked first and the option compared through
    /// F# generic comparison and equality.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class OperatorAutoFeed : IEquatable<OperatorAutoFeed>, System.Collections.IStructuralEquatable, IComparable<OperatorAutoFeed>, IComparable, System.Collections.IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string apiId;

        /// <summary>
        /// A null reference here is F#'s None; when present, the option holds two strings and a
        /// list of OperatorStopTerm, all compared structurally.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<Tuple<string, string, Microsoft.FSharp.Collections.FSharpList<OperatorStopTerm>>> waiting;

        public string ApiId
        {
            [DebuggerNonUserCode]
            get
            {
                return apiId;
            }
        }

        public Microsoft.FSharp.Core.FSharpOption<Tuple<string, string, Microsoft.FSharp.Collections.FSharpList<OperatorStopTerm>>> Waiting
        {
            [DebuggerNonUserCode]
            get
            {
                return waiting;
            }
        }

        /// <summary>
        /// Stores both arguments unchanged; passing null for waiting produces a record whose
        /// Waiting is None.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields, typeof(OperatorAutoFeed))]
        public OperatorAutoFeed(string apiId, Microsoft.FSharp.Core.FSharpOption<Tuple<string, string, Microsoft.FSharp.Collections.FSharpList<OperatorStopTerm>>> waiting)
        {
            this.apiId = apiId;
            this.waiting = waiting;
        }

        public override string ToString()
        {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<OperatorAutoFeed, string>, Microsoft.FSharp.Core.Unit, string, string, OperatorAutoFeed>("%+A")).Invoke(this);
        }

        public int CompareTo(OperatorAutoFeed obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    // A difference in apiId decides the order alone, without inspecting waiting.
                    num = string.CompareOrdinal(apiId, obj.apiId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // F# generic comparison puts None before Some and compares Some tuples element
                    // by element, with the list compared lexicographically.
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, waiting, obj.waiting);
                }
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // A direct cast: a non-OperatorAutoFeed argument throws InvalidCastException, and null
            // returns 1 through the typed overload.
            return CompareTo((OperatorAutoFeed)obj);
        }

        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            OperatorAutoFeed operatorAutoFeed = (OperatorAutoFeed)obj;
            if (this != null)
            {
                if ((OperatorAutoFeed)obj != null)
                {
                    int num = string.CompareOrdinal(apiId, operatorAutoFeed.apiId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // Unlike the typed CompareTo, the caller's comparer is passed through for the
                    // comparison of waiting.
                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, waiting, operatorAutoFeed.waiting);
                }
                return 1;
            }
            else if ((OperatorAutoFeed)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds two hashes into one accumulator, waiting first and then apiId, as num =
        /// -1640531527 + (h + ((num &lt;&lt; 6) + (num &gt;&gt; 2))) in unchecked int arithmetic
        /// that wraps on overflow.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num;
                string obj;
                int hashCode;
                num = 0;
                // Starting from num 0, the shift terms are 0, so this step gives -1640531527 plus
                // the hash of waiting. A None waiting hashes as 0 and leaves num at -1640531527.
                num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, waiting) + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                obj = apiId;
                // A null apiId contributes 0 instead of throwing. A non-null string uses
                // string.GetHashCode, which .NET may randomize per process, so hashes should not
                // be stored across runs.
                if (obj == null)
                {
                    hashCode = 0;
                }
                else
                {
                    hashCode = obj.GetHashCode();
                }
                // Mixes the apiId hash with the shifted accumulator, so swapping the two inputs'
                // hashes generally gives a different result.
                num = num2 + (hashCode + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Default hashing uses F#'s generic equality comparer for the waiting option, matching
            // the comparer-free equality semantics.
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(OperatorAutoFeed obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(apiId, obj.apiId))
                    {
                        // Compares waiting only after apiId matches, using the supplied comparer
                        // for the option and the tuple and list inside it.
                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, waiting, obj.waiting);
                    }
                    return false;
                }
                return false;
            }
            else if (obj != null)
            {
                return false;
            }
            return true;
        }
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            // Null or a foreign type yields false; otherwise the comparer-aware typed overload
            // decides.
            OperatorAutoFeed operatorAutoFeed = obj as OperatorAutoFeed;
            if (operatorAutoFeed != null)
            {
                return Equals(operatorAutoFeed, comp);
            }
            return false;
        }

        public bool Equals(OperatorAutoFeed obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(apiId, obj.apiId))
                    {
                        // Without a comparer, waiting is compared with F#'s equivalence-relation
                        // equality. Two None values are equal, and Some values must match in both
                        // strings and in every list element.
                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(waiting, obj.waiting);
                    }
                    return false;
                }
                return false;
            }
            else if (obj != null)
            {
                return false;
            }
            return true;
        }

        public sealed override bool Equals(object obj)
        {
            // Used by collections and by object-level equality; it delegates to the comparer-free
            // typed overload.
            OperatorAutoFeed operatorAutoFeed = obj as OperatorAutoFeed;
            if (operatorAutoFeed != null)
            {
                return Equals(operatorAutoFeed);
            }
            return false;
        }
    }
}
