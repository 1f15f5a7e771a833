/*
 * Supports pairing output tags with input tags by comparing and rewriting their names. matchOne
 * takes one output tag and returns a MatchResult record holding the output side, the chosen input
 * side, a MatchStrategy, a score and a list of (string, string, double) candidates. nameSim scores
 * two names by blending character-set overlap (toCharSet, jaccardCached) with a shared-prefix
 * ratio (commonPrefixUpper). RewriteWithWildcards and ReplaceTokenOccurrence derive a new name
 * from an output name and an output/input pattern pair. Compiled regexes live in two concurrent
 * caches taken from RungLogicStatics, each emptied once it holds more than 500 entries.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Patterns;

namespace Melronor.PlcReverse.Mapper
{
    [RequireQualifiedAccess]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class InputMatching
    {
        /// <summary>
        /// Immutable outcome of matching one output tag, with value equality, hashing and ordering
        /// over all seven fields. Ordering keys are outAddress, outSymbol, strategy, score,
        /// inAddress, inSymbol, then candidates, each used only when all earlier keys tie.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class MatchResult : IEquatable<MatchResult>, IStructuralEquatable, IComparable<MatchResult>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string outAddress;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string outSymbol;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal MatchStrategy strategy;

            /// <summary>
            /// Takes part in ordering after strategy; a lower score sorts first, so an ascending
            /// sort puts the best score last among otherwise equal results.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double score;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string inAddress;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string inSymbol;

            /// <summary>
            /// Each triple is compared, hashed and tested for equality structurally along with the
            /// other fields, so two results that differ only in candidate order are neither equal
            /// nor tied.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<Tuple<string, string, double>> candidates;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string OutAddress
            {
                [DebuggerNonUserCode]
                get
                {
                    return outAddress;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string OutSymbol
            {
                [DebuggerNonUserCode]
                get
                {
                    return outSymbol;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public MatchStrategy Strategy
            {
                [DebuggerNonUserCode]
                get
                {
                    return strategy;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public double Score
            {
                [DebuggerNonUserCode]
                get
                {
                    return score;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public string InAddress
            {
                [DebuggerNonUserCode]
                get
                {
                    return inAddress;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public string InSymbol
            {
                [DebuggerNonUserCode]
                get
                {
                    return inSymbol;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public FSharpList<Tuple<string, string, double>> Candidates
            {
                [DebuggerNonUserCode]
                get
                {
                    return candidates;
                }
            }

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MatchResult))]
            public MatchResult(string outAddress, string outSymbol, MatchStrategy strategy, double score, string inAddress, string inSymbol, FSharpList<Tuple<string, string, double>> candidates)
            {
                this.outAddress = outAddress;
                this.outSymbol = outSymbol;
                this.strategy = strategy;
                this.score = score;
                this.inAddress = inAddress;
                this.inSymbol = inSymbol;
                this.candidates = candidates;
            }

            public override string ToString()
            {
                // Uses F# "%+A" structured formatting, which prints the record with its field
                // names and values.
                return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<MatchResult, string>, Unit, string, string, MatchResult>)new PrintfFormat<FSharpFunc<MatchResult, string>, Unit, string, string, MatchResult>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by outAddress and then outSymbol, both ordinal (char code) comparisons, so
            /// "B" sorts before "a". Ties then go to the strategy's own comparison and, after that,
            /// to CompareMatchResults for the remaining four fields.
            /// </summary>
            public int CompareTo(MatchResult obj)
            {
                if ((this != null))
                {
                    // A null argument counts as smaller, so any instance compares greater than
                    // null and 1 is returned.
                    if (!((object)obj != null))
                    {
                        return 1;
                    }
                    int num;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    num = String.CompareOrdinal(this.outAddress, obj.outAddress);
                    if (num >= 0)
                    {
                        if (!(num > 0))
                        {
                            int num2;
                            genericComparer = LanguagePrimitives.GenericComparer;
                            num2 = String.CompareOrdinal(this.outSymbol, obj.outSymbol);
                            if (num2 >= 0)
                            {
                                if (!(num2 > 0))
                                {
                                    int num3;
                                    genericComparer = LanguagePrimitives.GenericComparer;
                                    // MatchStrategy supplies its own structural comparison; only
                                    // when it reports a tie do the score and input-side fields get
                                    // examined.
                                    num3 = this.strategy.CompareTo(obj.strategy, genericComparer);
                                    if (num3 >= 0)
                                    {
                                        if (!(num3 > 0))
                                        {
                                            // CompareMatchResults repeats the null-free comparison
                                            // of score, inAddress, inSymbol and candidates using
                                            // the default generic comparer.
                                            return CompareMatchResults(this, obj, null);
                                        }
                                        return num3;
                                    }
                                    return num3;
                                }
                                return num2;
                            }
                            return num2;
                        }
                        return num;
                    }
                    return num;
                }
                if (!((object)obj != null))
                {
                    return 0;
                }
                return -1;
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException for an object of any other type. A null
                // argument passes through the cast and compares as smaller, giving 1.
                return CompareTo((MatchResult)obj);
            }

            /// <summary>
            /// Same key order as the typed CompareTo, but the supplied comparer is passed down to
            /// the strategy, the NaN score case and the candidates list.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                MatchResult matchResult = (MatchResult)obj;
                if ((this != null))
                {
                    if (!((object)matchResult != null))
                    {
                        return 1;
                    }
                    int num = String.CompareOrdinal(this.outAddress, matchResult.outAddress);
                    if (num >= 0)
                    {
                        if (!(num > 0))
                        {
                            int num2 = String.CompareOrdinal(this.outSymbol, matchResult.outSymbol);
                            if (num2 >= 0)
                            {
                                if (!(num2 > 0))
                                {
                                    int num3 = this.strategy.CompareTo(matchResult.strategy, comp);
                                    if (num3 >= 0)
                                    {
                                        if (!(num3 > 0))
                                        {
                                            return CompareMatchResultsWithComparer(comp, this, matchResult, null);
                                        }
                                        return num3;
                                    }
                                    return num3;
                                }
                                return num2;
                            }
                            return num2;
                        }
                        return num;
                    }
                    return num;
                }
                if (!((object)matchResult != null))
                {
                    return 0;
                }
                return -1;
            }

            /// <summary>
            /// Folds the seven field hashes into one int, starting with candidates and ending with
            /// outAddress. Each step shifts the running value left by 6 and right by 2, adds both
            /// shifts and the field hash, and then adds a fixed constant.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if ((this != null))
                {
                    int num = 0;
                    num = (-1640531527 + ((this.candidates.GetHashCode(comp) + ((num << 6) + (num >> 2)))));
                    // Null strings contribute 0 instead of throwing, so a record with null input
                    // fields still hashes.
                    num = (-1640531527 + (((((object)this.inSymbol != null) ? ((object)this.inSymbol).GetHashCode() : 0) + ((num << 6) + (num >> 2)))));
                    num = (-1640531527 + (((((object)this.inAddress != null) ? ((object)this.inAddress).GetHashCode() : 0) + ((num << 6) + (num >> 2)))));
                    // The score is hashed through the supplied comparer, so this hash stays
                    // consistent with the comparer-based Equals overload.
                    num = (-1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.score) + ((num << 6) + (num >> 2)))));
                    num = (-1640531527 + ((this.strategy.GetHashCode(comp) + ((num << 6) + (num >> 2)))));
                    num = (-1640531527 + (((((object)this.outSymbol != null) ? ((object)this.outSymbol).GetHashCode() : 0) + ((num << 6) + (num >> 2)))));
                    num = (-1640531527 + (((((object)this.outAddress != null) ? ((object)this.outAddress).GetHashCode() : 0) + ((num << 6) + (num >> 2)))));
                    return num;
                }
                return 0;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Tests fields in declaration order and stops at the first difference. The score test
            /// here is plain ==, so two NaN scores are never equal through this overload.
            /// </summary>
            public bool Equals(MatchResult obj, IEqualityComparer comp)
            {
                if ((this != null))
                {
                    if (!((object)obj != null))
                    {
                        return false;
                    }
                    if (string.Equals(this.outAddress, obj.outAddress))
                    {
                        if (string.Equals(this.outSymbol, obj.outSymbol))
                        {
                            MatchStrategy matchStrategy = this.strategy;
                            MatchStrategy other = obj.strategy;
                            if (matchStrategy.Equals(other, comp))
                            {
                                if (this.score == obj.score)
                                {
                                    if (string.Equals(this.inAddress, obj.inAddress))
                                    {
                                        if (string.Equals(this.inSymbol, obj.inSymbol))
                                        {
                                            return this.candidates.Equals(obj.candidates, comp);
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
                // Reached only when the receiver is null, in which case the result is true only if
                // the argument is null as well.
                return (object)obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                MatchResult matchResult = obj as MatchResult;
                if (matchResult != null)
                {
                    // Anything that is not a MatchResult, including null, yields false instead of
                    // throwing.
                    return Equals(matchResult, comp);
                }
                return false;
            }

            /// <summary>
            /// Equality used by the IEquatable interface and by Equals(object). Unlike the comparer
            /// overload, it treats a NaN score as equal to another NaN score, so a record with a
            /// NaN score still equals itself.
            /// </summary>
            public bool Equals(MatchResult obj)
            {
                if ((this != null))
                {
                    if (!((object)obj != null))
                    {
                        return false;
                    }
                    if (string.Equals(this.outAddress, obj.outAddress))
                    {
                        if (string.Equals(this.outSymbol, obj.outSymbol))
                        {
                            if (this.strategy.Equals(obj.strategy))
                            {
                                double num = this.score;
                                double num2 = obj.score;
                                // x != x holds only for NaN, so the second clause accepts the case
                                // where both scores are NaN.
                                if (num == num2 || (num != num && num2 != num2))
                                {
                                    if (string.Equals(this.inAddress, obj.inAddress))
                                    {
                                        if (string.Equals(this.inSymbol, obj.inSymbol))
                                        {
                                            // The candidates list is compared element by element
                                            // with F# equivalence-relation semantics, matching the
                                            // NaN handling used for score above.
                                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, double>>>(this.candidates, obj.candidates);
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
                return (object)obj == null;
            }

            public override bool Equals(object obj)
            {
                MatchResult matchResult = obj as MatchResult;
                if (matchResult != null)
                {
                    // Non-MatchResult arguments and null both give false.
                    return Equals(matchResult);
                }
                return false;
            }
        }

        /// <summary>
        /// Tie-breaker for MatchResult.CompareTo once outAddress, outSymbol and strategy are equal.
        /// It compares score numerically, then inAddress and inSymbol ordinally, and finally the
        /// candidates lists.
        /// </summary>
        internal static int CompareMatchResults(MatchResult @this, MatchResult obj, Unit unitVar)
        {
            int num;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            double num2 = @this.score;
            double num3 = obj.score;
            // The three ordered tests cover every pair of ordinary numbers. When either score is
            // NaN all three fail and the final branch decides.
            if (num2 < num3)
            {
                num = -1;
            }
            else if (num2 > num3)
            {
                num = 1;
            }
            else if (num2 == num3)
            {
                num = 0;
            }
            else
            {
                // Only NaN scores reach this line; the F# generic comparer orders them instead of
                // reporting them equal.
                num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num2, num3);
            }
            int num4 = num;
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            // Ordinal comparison, so case matters: "i1" sorts after "I1".
            int num5 = String.CompareOrdinal(@this.inAddress, obj.inAddress);
            if (num5 < 0)
            {
                return num5;
            }
            if (num5 > 0)
            {
                return num5;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            int num6 = String.CompareOrdinal(@this.inSymbol, obj.inSymbol);
            if (num6 < 0)
            {
                return num6;
            }
            if (num6 > 0)
            {
                return num6;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<Tuple<string, string, double>> fSharpList = @this.candidates;
            FSharpList<Tuple<string, string, double>> other = obj.candidates;
            // The F# list comparison goes element by element, and a shorter list that is a prefix
            // of a longer one sorts first.
            return fSharpList.CompareTo((object)other, genericComparer);
        }

        /// <summary>
        /// Same key sequence as CompareMatchResults, but it uses the caller's comparer for the NaN
        /// score case and for the candidates list, serving MatchResult.CompareTo(object,
        /// IComparer).
        /// </summary>
        internal static int CompareMatchResultsWithComparer(IComparer comp, MatchResult @this, MatchResult objTemp, Unit unitVar)
        {
            int num;
            double num2 = @this.score;
            double num3 = objTemp.score;
            if (num2 < num3)
            {
                num = -1;
            }
            else if (num2 > num3)
            {
                num = 1;
            }
            else if (num2 == num3)
            {
                num = 0;
            }
            else
            {
                num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3);
            }
            int num4 = num;
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            int num5 = String.CompareOrdinal(@this.inAddress, objTemp.inAddress);
            if (num5 < 0)
            {
                return num5;
            }
            if (num5 > 0)
            {
                return num5;
            }
            int num6 = String.CompareOrdinal(@this.inSymbol, objTemp.inSymbol);
            if (num6 < 0)
            {
                return num6;
            }
            if (num6 > 0)
            {
                return num6;
            }
            FSharpList<Tuple<string, string, double>> fSharpList = @this.candidates;
            FSharpList<Tuple<string, string, double>> other = objTemp.candidates;
            return fSharpList.CompareTo((object)other, comp);
        }

        /// IndexedInputs — precomputed index of inputs.
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class IndexedInputs : IEquatable<IndexedInputs>, IStructuralEquatable
        {
            /// <summary>
            /// Symbol-to-tag dictionary over the inputs. It is stored exactly as passed in, so
            /// changes the caller makes to it later are visible through this record.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Dictionary<string, NormalizedTag> symbolToTag;

            /// <summary>
            /// Symbol/tag pairs held in an array. SymbolTagPairComparer and
            /// SymbolTagPairComparerRight order values of this exact tuple type.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Tuple<string, NormalizedTag>[] symbolPairs;

            /// <summary>
            /// Each symbol paired with a HashSet&lt;char&gt;, the shape toCharSet produces and
            /// jaccardCached consumes. A set stored here can be compared without rebuilding it from
            /// the string.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Tuple<string, HashSet<char>>[] symbolCharSets;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public Dictionary<string, NormalizedTag> SymbolToTag
            {
                [DebuggerNonUserCode]
                get
                {
                    return symbolToTag;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public Tuple<string, NormalizedTag>[] SymbolPairs
            {
                [DebuggerNonUserCode]
                get
                {
                    return symbolPairs;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public Tuple<string, HashSet<char>>[] SymbolCharSets
            {
                [DebuggerNonUserCode]
                get
                {
                    return symbolCharSets;
                }
            }

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(IndexedInputs))]
            public IndexedInputs(Dictionary<string, NormalizedTag> symbolToTag, Tuple<string, NormalizedTag>[] symbolPairs, Tuple<string, HashSet<char>>[] symbolCharSets)
            {
                this.symbolToTag = symbolToTag;
                this.symbolPairs = symbolPairs;
                this.symbolCharSets = symbolCharSets;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<IndexedInputs, string>, Unit, string, string, IndexedInputs>)new PrintfFormat<FSharpFunc<IndexedInputs, string>, Unit, string, string, IndexedInputs>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Hashes symbolCharSets, symbolPairs and symbolToTag in that order through the
            /// supplied comparer, with the same shift-and-add mixing MatchResult uses.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if ((this != null))
                {
                    int num = 0;
                    num = (-1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Tuple<string, HashSet<char>>[]>(comp, this.symbolCharSets) + ((num << 6) + (num >> 2)))));
                    num = (-1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Tuple<string, NormalizedTag>[]>(comp, this.symbolPairs) + ((num << 6) + (num >> 2)))));
                    num = (-1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dictionary<string, NormalizedTag>>(comp, this.symbolToTag) + ((num << 6) + (num >> 2)))));
                    return num;
                }
                return 0;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the dictionary, then the pairs array, then the char-set array, stopping at
            /// the first mismatch. The arrays are compared element by element by F# generic
            /// equality.
            /// </summary>
            public bool Equals(IndexedInputs obj, IEqualityComparer comp)
            {
                if ((this != null))
                {
                    if (!((object)obj != null))
                    {
                        return false;
                    }
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Dictionary<string, NormalizedTag>>(comp, this.symbolToTag, obj.symbolToTag))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Tuple<string, NormalizedTag>[]>(comp, this.symbolPairs, obj.symbolPairs))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Tuple<string, HashSet<char>>[]>(comp, this.symbolCharSets, obj.symbolCharSets);
                        }
                        return false;
                    }
                    return false;
                }
                return (object)obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                IndexedInputs indexedInputs = obj as IndexedInputs;
                if (indexedInputs != null)
                {
                    return Equals(indexedInputs, comp);
                }
                return false;
            }

            /// <summary>
            /// Same field order as the comparer overload, but it uses F# equivalence-relation
            /// equality for each field.
            /// </summary>
            public bool Equals(IndexedInputs obj)
            {
                if ((this != null))
                {
                    if (!((object)obj != null))
                    {
                        return false;
                    }
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Dictionary<string, NormalizedTag>>(this.symbolToTag, obj.symbolToTag))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Tuple<string, NormalizedTag>[]>(this.symbolPairs, obj.symbolPairs))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Tuple<string, HashSet<char>>[]>(this.symbolCharSets, obj.symbolCharSets);
                        }
                        return false;
                    }
                    return false;
                }
                return (object)obj == null;
            }

            public override bool Equals(object obj)
            {
                IndexedInputs indexedInputs = obj as IndexedInputs;
                if (indexedInputs != null)
                {
                    return Equals(indexedInputs);
                }
                return false;
            }
        }

        /// <summary>
        /// Builds the set of distinct characters in s after ToUpperInvariant, so "Ab" and "aB" give
        /// the same set {A, B}. A null or empty string gives an empty set. The set is sized to the
        /// string length up front, the most entries it can hold.
        /// </summary>
        internal static HashSet<char> toCharSet(string s)
        {
            int num;
            if (s == null)
            {
                num = 0;
            }
            else
            {
                num = s.Length;
            }
            int num2 = num;
            HashSet<char> result = new HashSet<char>(num2);
            int num3 = 0;
            int num4 = num2 - 1;
            // The bounds check skips the loop for length 0, so s is never indexed when it is null
            // or empty.
            if (num4 >= num3)
            {
                do
                {
                    bool flag = result.Add(Char.ToUpperInvariant(s[num3]));
                    num3++;
                }
                while (num3 != num4 + 1);
            }
            return result;
        }

        /// <summary>
        /// Jaccard similarity |a ∩ b| / |a ∪ b| between two character sets, in the range 0 to 1.
        /// Example: {P,U,M,1} and {P,U,M,2} share 3, their union is 4 + 4 − 3 = 5, giving 0.6.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static double jaccardCached(HashSet<char> a, HashSet<char> b)
        {
            int num = a.Count;
            int num2 = b.Count;
            // Two empty sets score 0.0 rather than 1.0, so names with no characters never count as
            // similar.
            if (num == 0 && num2 == 0)
            {
                return 0.0;
            }
            HashSet<char> hashSet;
            HashSet<char> hashSet2;
            // Only the smaller set is enumerated, with lookups in the larger one, so the count of
            // shared members costs time in proportion to the smaller set.
            if (num <= num2)
            {
                hashSet = a;
                hashSet2 = b;
            }
            else
            {
                hashSet = b;
                hashSet2 = a;
            }
            int num3 = 0;
            using (HashSet<char>.Enumerator enumerator = hashSet.GetEnumerator())
            {
                char item;
                while (enumerator.MoveNext())
                {
                    item = enumerator.Current;
                    if (hashSet2.Contains(item))
                    {
                        num3++;
                    }
                }
            }
            // Union size by inclusion-exclusion: the two set sizes added, minus the shared members
            // counted twice.
            int num4 = num + num2 - num3;
            if (num4 == 0)
            {
                return 0.0;
            }
            return (double)num3 / (double)num4;
        }

        /// <summary>
        /// Length of the common leading run divided by the shorter length, in the range 0 to 1.
        /// Characters are compared exactly, so callers uppercase both strings first, as nameSim
        /// does. Example: "AB" and "ABCD" give 2 / 2 = 1.0, and "PUMP1" and "PUMP2" give 4 / 5 =
        /// 0.8. Both arguments must be non-null.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static double commonPrefixUpper(string ua, string ub)
        {
            int num;
            int length = ua.Length;
            int length2 = ub.Length;
            int num2;
            if (length < length2)
            {
                num2 = length;
            }
            else
            {
                num2 = length2;
            }
            num = num2;
            // An empty string on either side would make the divisor zero, so that case returns
            // 0.0.
            if (num == 0)
            {
                return 0.0;
            }
            length = 0;
            while (length < num && ua[length] == ub[length])
            {
                length++;
            }
            return (double)length / (double)num;
        }

        /// <summary>
        /// Cache for wildcardToRegex, keyed by the raw wildcard pattern. It is the shared
        /// dictionary RungLogicStatics.RegexCacheLarge, so clearing it here also empties it for any
        /// other code that uses that instance.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static ConcurrentDictionary<string, Regex> regexCache
        {
            get
            {
                return RungLogicStatics.RegexCacheLarge;
            }
        }

        /// <summary>
        /// A separate cache for RewriteWithWildcards. That method builds a different regex for the
        /// same pattern text, with prefix and suffix groups, so sharing a key space with regexCache
        /// would return the wrong regex.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static ConcurrentDictionary<string, Regex> symmetryRxCache
        {
            get
            {
                return RungLogicStatics.RegexCacheSmall;
            }
        }

        /// <summary>
        /// Turns a wildcard pattern into an anchored, case-insensitive, compiled regex in which '*'
        /// matches any run of characters and '?' matches exactly one, each as a capture group.
        /// Example: "PMP*" becomes ^PMP(.*)$, which matches "pmp_12" and captures "_12".
        /// </summary>
        internal static Regex wildcardToRegex(string pattern)
        {
            Regex value = null;
            if (regexCache.TryGetValue(pattern, out value))
            {
                return value;
            }
            // The backslash is escaped first so that backslashes added by later escapes are not
            // doubled again. '*' and '?' are converted last so that the parentheses they introduce
            // are not escaped by the earlier "(" and ")" rules.
            string value2 = pattern.Replace("\\", "\\\\").Replace(".", "\\.")
                .Replace("+", "\\+")
                .Replace("(", "\\(")
                .Replace(")", "\\)")
                .Replace("[", "\\[")
                .Replace("]", "\\]")
                .Replace("|", "\\|")
                .Replace("{", "\\{")
                .Replace("}", "\\}")
                .Replace("^", "\\^")
                .Replace("$", "\\$")
                .Replace("*", "(.*)")
                .Replace("?", "(.)");
            // There is no per-entry eviction. Once more than 500 patterns are cached, the whole
            // cache is cleared and refilled from scratch. The check and the clear are not atomic
            // with respect to other threads.
            if (regexCache.Count > 500)
            {
                regexCache.Clear();
            }
            // If another thread added the same pattern first, GetOrAdd returns that instance and
            // the Regex just built here is discarded.
            return regexCache.GetOrAdd(pattern, new Regex("^" + value2 + "$", RegexOptions.IgnoreCase | RegexOptions.Compiled));
        }

        /// <summary>
        /// Matches outName against the output pattern outP and builds a name from the input pattern
        /// inP. Text around the match becomes prefix and suffix, and each wildcard capture fills
        /// the next '*' or '?' in inP. Returns None when outName does not contain the pattern.
        /// </summary>
        internal static FSharpOption<string> RewriteWithWildcards(string outName, string outP, string inP, Unit unitVar)
        {
            Regex value = null;
            Regex regex;
            if (symmetryRxCache.TryGetValue(outP, out value))
            {
                regex = value;
            }
            else
            {
                string value2 = outP.Replace("\\", "\\\\").Replace(".", "\\.")
                .Replace("+", "\\+")
                .Replace("(", "\\(")
                .Replace(")", "\\)")
                .Replace("[", "\\[")
                .Replace("]", "\\]")
                .Replace("|", "\\|")
                .Replace("{", "\\{")
                .Replace("}", "\\}")
                .Replace("^", "\\^")
                .Replace("$", "\\$")
                .Replace("*", "(.*)")
                .Replace("?", "(.)");
                if (symmetryRxCache.Count > 500)
                {
                    symmetryRxCache.Clear();
                }
                // Lazy prefix and suffix groups surround the escaped pattern. Groups are therefore
                // 0 for the whole match, 1 for the prefix, one group per wildcard, and the last
                // for the suffix. Example: outP "*_RUN" gives ^(.*?)(.*)_RUN(.*?)$.
                regex = symmetryRxCache.GetOrAdd(outP, new Regex("^(.*?)" + value2 + "(.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled));
            }
            Regex regex2 = regex;
            Match match = regex2.Match(outName);
            GroupCollection groups = match.Groups;
            int count = groups.Count;
            // Any successful match has at least the prefix and suffix groups, so count − 3 below
            // is the number of wildcard captures and is never negative.
            if (match.Success && count >= 3)
            {
                string prefix = groups[1].Value;
                string suffix = groups[count - 1].Value;
                int num = 0;
                // Example: outName "PUMP_A_RUN", outP "*_RUN", inP "*_FB". The groups are "",
                // "PUMP_A" and "", so one capture fills the '*' and the result is "PUMP_A_FB".
                // With outP "RUN" and inP "FB", "PUMP_RUN" gives prefix "PUMP_" and result
                // "PUMP_FB".
                int num2 = count - 3;
                StringBuilder stringBuilder = new StringBuilder(inP);
                int num3 = 0;
                int num4 = num2 - 1;
                if (num4 >= num3)
                {
                    do
                    {
                        string value3 = groups[num3 + 2].Value;
                        string current = stringBuilder.ToString();
                        int num5;
                        // Looks first for a '*' at or after the cursor and, only when none
                        // remains, for a '?'. If inP runs out of wildcards, the remaining captures
                        // are skipped, and wildcards left over in inP stay in the result as
                        // literal characters.
                        int num6 = current.IndexOf('*', num);
                        int num7;
                        if (num6 >= 0)
                        {
                            num7 = num6;
                        }
                        else
                        {
                            num7 = current.IndexOf('?', num);
                        }
                        num5 = num7;
                        if (num5 >= 0)
                        {
                            stringBuilder.Remove(num5, 1).Insert(num5, value3);
                            // The cursor moves past the inserted text, so a '*' or '?' inside a
                            // captured value is never replaced on a later pass.
                            num = num5 + value3.Length;
                        }
                        num3++;
                    }
                    while (num3 != num4 + 1);
                }
                // Prefix and suffix are taken from outName, so their casing is preserved even
                // though the match itself ignores case.
                return FSharpOption<string>.Some(prefix + stringBuilder.ToString() + suffix);
            }
            return null;
        }

        /// <summary>
        /// Decides whether a match ending just before afterIdx ends on a token boundary. That holds
        /// when trailingBound is set, when the match reaches the end of outName, or when the next
        /// character is neither a letter nor a digit. Example: "RUN" inside "RUN_1" qualifies
        /// because of '_'; inside "RUNNING" it does not. Only the character after the match is
        /// checked.
        /// </summary>
        internal static bool IsTokenBoundary(string outName, bool trailingBound, int afterIdx)
        {
            if (trailingBound || afterIdx >= outName.Length)
            {
                return true;
            }
            return !Char.IsLetterOrDigit(outName[afterIdx]);
        }

        /// <summary>
        /// Replaces the first case-insensitive occurrence of outP at or after `from` that ends on a
        /// token boundary, and returns None when no such occurrence exists. Example: "RUNNING_RUN"
        /// with outP "RUN" and inP "FB" skips the hit at 0, whose next character is 'N', and
        /// returns "RUNNING_FB".
        /// </summary>
        internal static FSharpOption<string> ReplaceTokenOccurrence(string outName, string outP, string inP, bool trailingBound, int from)
        {
            while (true)
            {
                int num = outName.IndexOf(outP, from, StringComparison.OrdinalIgnoreCase);
                if (num < 0)
                {
                    return null;
                }
                if (IsTokenBoundary(outName, trailingBound, num + outP.Length))
                {
                    // Span concatenation produces the result with a single allocation. Only this
                    // one occurrence is replaced, and any later occurrences are left as they are.
                    return FSharpOption<string>.Some(String.Concat(outName.AsSpan(0, num), inP.AsSpan(), outName.AsSpan(num + outP.Length)));
                }
                // Restarting one character after the rejected hit, not after its end, still finds
                // occurrences that overlap it.
                from = num + 1;
            }
        }

        /// <summary>
        /// Matches a single output tag against the indexed inputs. A null symbol is treated as
        /// empty. An empty symbol gets a NoMatch result with score 0.0, empty input fields and no
        /// candidates. Any other symbol goes to MatchLayers with the normalized symbol text.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static MatchResult matchOne(MapperConfig cfg, IndexedInputs idx, NormalizedTag outTag)
        {
            string cv = outTag.originalSymbol;
            string text;
            if (cv == null)
            {
                text = "";
            }
            else
            {
                text = cv;
            }
            string text2 = text;
            if (String.IsNullOrEmpty(text2))
            {
                // The output address is kept even on NoMatch, so the caller can still tell which
                // output tag went unmatched.
                return new MatchResult(outTag.address, text2, MatchStrategy.NoMatch, 0.0, "", "", FSharpList<Tuple<string, string, double>>.Empty);
            }
            return MatchLayers(cfg, idx, outTag, text2, null);
        }

        /// <summary>
        /// Name similarity in the range 0 to 1: 60% character-set Jaccard plus 40% common-prefix
        /// ratio, both case-insensitive. Either name null or empty gives 0.0. Example: "PUMP1" and
        /// "pump2" score 0.6 × 0.6 + 0.4 × 0.8 = 0.68.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static double nameSim(string a, string b)
        {
            if (String.IsNullOrEmpty(a) || String.IsNullOrEmpty(b))
            {
                return 0.0;
            }
            double a2 = jaccardCached(toCharSet(a), toCharSet(b));
            // Both names are uppercased here because commonPrefixUpper compares characters
            // exactly.
            double b2 = commonPrefixUpper(a.ToUpperInvariant(), b.ToUpperInvariant());
            return a2 * 0.6 + b2 * 0.4;
        }

        /// <summary>
        /// Curried comparer over (symbol, tag) pairs: invoking it with a first pair returns a
        /// function that compares that pair with a second one. The single shared Instance carries
        /// no state.
        /// </summary>
        [Serializable]
        internal sealed class SymbolTagPairComparerFactory : FSharpFunc<Tuple<string, NormalizedTag>, FSharpFunc<Tuple<string, NormalizedTag>, int>>
        {
            internal static readonly SymbolTagPairComparerFactory Instance = new SymbolTagPairComparerFactory();

            [DebuggerNonUserCode]
            internal SymbolTagPairComparerFactory()
            {
            }

            public override FSharpFunc<Tuple<string, NormalizedTag>, int> Invoke(Tuple<string, NormalizedTag> tupledArg)
            {
                string a = tupledArg.Item1;
                NormalizedTag at = tupledArg.Item2;
                return new SymbolTagPairComparer(a, at);
            }
        }

        /// <summary>
        /// Compares its fixed pair with the argument pair: symbol first and then tag address, both
        /// ordinal. A negative result means the fixed pair sorts first.
        /// </summary>
        [Serializable]
        internal sealed class SymbolTagPairComparer : FSharpFunc<Tuple<string, NormalizedTag>, int>
        {
            public string Key;

            public NormalizedTag Tag;

            [DebuggerNonUserCode]
            internal SymbolTagPairComparer(string key, NormalizedTag tag)
            {
                this.Key = key;
                this.Tag = tag;
            }

            public override int Invoke(Tuple<string, NormalizedTag> tupledArg)
            {
                string item = tupledArg.Item1;
                NormalizedTag item2 = tupledArg.Item2;
                // The address is read only when the symbols are equal, which separates several
                // inputs that share one symbol. The tag argument must not be null when that
                // happens.
                int num = String.CompareOrdinal(Key, item);
                if (num != 0)
                {
                    return num;
                }
                return String.CompareOrdinal(Tag.address, item2.address);
            }
        }

        /// <summary>
        /// Second curried factory with the same shape as SymbolTagPairComparerFactory. It produces
        /// SymbolTagPairComparerRight instances from one shared Instance.
        /// </summary>
        [Serializable]
        internal sealed class SymbolTagPairComparerRightFactory : FSharpFunc<Tuple<string, NormalizedTag>, FSharpFunc<Tuple<string, NormalizedTag>, int>>
        {
            internal static readonly SymbolTagPairComparerRightFactory Instance = new SymbolTagPairComparerRightFactory();

            [DebuggerNonUserCode]
            internal SymbolTagPairComparerRightFactory()
            {
            }

            public override FSharpFunc<Tuple<string, NormalizedTag>, int> Invoke(Tuple<string, NormalizedTag> tupledArg)
            {
                string a = tupledArg.Item1;
                NormalizedTag b = tupledArg.Item2;
                return new SymbolTagPairComparerRight(a, b);
            }
        }

        /// <summary>
        /// Uses the same ordering as SymbolTagPairComparer: ordinal symbol, then ordinal tag
        /// address, with the fixed pair on the left of each comparison.
        /// </summary>
        [Serializable]
        internal sealed class SymbolTagPairComparerRight : FSharpFunc<Tuple<string, NormalizedTag>, int>
        {
            public string Key;

            public NormalizedTag Tag;

            [DebuggerNonUserCode]
            internal SymbolTagPairComparerRight(string key, NormalizedTag tag)
            {
                this.Key = key;
                this.Tag = tag;
            }

            public override int Invoke(Tuple<string, NormalizedTag> tupledArg)
            {
                string item = tupledArg.Item1;
                NormalizedTag item2 = tupledArg.Item2;
                int num = String.CompareOrdinal(Key, item);
                if (num != 0)
                {
                    return num;
                }
                return String.CompareOrdinal(Tag.address, item2.address);
            }
        }
    }
}
