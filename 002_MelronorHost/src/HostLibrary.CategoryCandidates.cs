/*
 * Function objects for filtering and ranking JSON-backed records, built on FSharpFunc so they can
 * be passed to F# collection functions. Records travel as eight-item tuples. The second item is
 * the JsonObject whose "category" value is read through a key reader. The seventh and eighth items
 * are the two texts that every active word is searched in. Comparers rank records or candidate
 * tuples by a two-part integer key, highest first. Small predicates keep or drop words by set
 * membership, regex match or substring test, and a last one tests a JSON node for a given string
 * value.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostLibrary
    {
        internal sealed partial class JsonFieldSelector : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly JsonFieldSelector Instance;

            /// <summary>
            /// Runs before the first access to the class, so Instance is set before any caller can
            /// read it.
            /// </summary>
            static JsonFieldSelector()
            {
                Instance = new JsonFieldSelector();
            }
        }

        /// <summary>
        /// Predicate over one search word, bound to a single record's two texts and the two
        /// regexes; CategoryWordsPredicate creates one per record so ArrayModule.ForAll can test
        /// every active word against the same pair of texts.
        /// </summary>
        [Serializable]
        internal sealed class ActiveWordMatcher : FSharpFunc<string, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Regex equipSuffixRe;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Regex procPrefixRe;
            public string hay;
            public string hayCompact;

            [DebuggerNonUserCode]
            internal ActiveWordMatcher(Regex equipSuffixRe, Regex procPrefixRe, string hay, string hayCompact)
            {
                this.equipSuffixRe = equipSuffixRe;
                this.procPrefixRe = procPrefixRe;
                this.hay = hay;
                this.hayCompact = hayCompact;
            }

            /// <summary>
            /// Hands the captured regexes, the two texts and the word to ContainsSearchTerm in that
            /// order and returns its boolean unchanged, so all matching rules live in that one
            /// method.
            /// </summary>
            public override bool Invoke(string w)
            {
                return HostLibrary.ContainsSearchTerm(this.equipSuffixRe, this.procPrefixRe, this.hay, this.hayCompact, w);
            }
        }

        /// <summary>
        /// Filter over eight-item record tuples: a record passes only when its category matches
        /// wantedCategory and every word in activeWords is found by ContainsSearchTerm in the
        /// record's seventh and eighth items.
        /// </summary>
        [Serializable]
        internal sealed class CategoryWordsPredicate : FSharpFunc<Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Regex equipSuffixRe;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Regex procPrefixRe;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string wantedCategory;
            /// <summary>
            /// Words that must all be found; when the array is empty ArrayModule.ForAll returns
            /// true, so the category test alone decides whether a record passes.
            /// </summary>
            public string[] activeWords;

            [DebuggerNonUserCode]
            internal CategoryWordsPredicate(Regex equipSuffixRe, Regex procPrefixRe, string wantedCategory, string[] activeWords)
            {
                this.equipSuffixRe = equipSuffixRe;
                this.procPrefixRe = procPrefixRe;
                this.wantedCategory = wantedCategory;
                this.activeWords = activeWords;
            }

            public override bool Invoke(Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>> tupledArg)
            {
                // The JsonObject in the second item supplies the category, and the seventh and
                // eighth items become the texts handed to ActiveWordMatcher.
                int a = tupledArg.Item1;
                JsonObject b = tupledArg.Item2;
                string c = tupledArg.Item3;
                string d = tupledArg.Item4;
                string e = tupledArg.Item5;
                string f = tupledArg.Item6;
                string g = tupledArg.Item7;
                string h = tupledArg.Rest.Item1;
                // InvokeFast applies the curried reader to the object and the key "category" in a
                // single call, and MatchesCategory compares the result with wantedCategory; the
                // word scan runs only after this test passes, so records in other categories skip
                // it entirely.
                if (HostLibrary.MatchesCategory(this.wantedCategory, FSharpFunc<JsonObject, string>.InvokeFast<string>(HostLibrary.JsonFieldSelector.Instance, b, "category")))
                {
                    // ForAll stops at the first word that is not found, so with active words [a,
                    // b, c] where b is missing, c is never tested and the record is rejected.
                    return ArrayModule.ForAll<string>(new HostLibrary.ActiveWordMatcher(this.equipSuffixRe, this.procPrefixRe, g, h), this.activeWords);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Keeps words that procRoleWordRe does not match; IsMatch succeeds on a match anywhere in
        /// the word unless the pattern is anchored, so a word merely containing such a match is
        /// rejected too.
        /// </summary>
        [Serializable]
        internal sealed class NonRoleWordPredicate : FSharpFunc<string, bool>
        {
            public Regex procRoleWordRe;

            [DebuggerNonUserCode]
            internal NonRoleWordPredicate(Regex procRoleWordRe)
            {
                this.procRoleWordRe = procRoleWordRe;
            }

            public override bool Invoke(string w)
            {
                return !this.procRoleWordRe.IsMatch(w);
            }
        }

        /// <summary>
        /// Two-argument comparison for record tuples that ranks higher scores first; both records
        /// are scored by ScoreDocument, the first integer of the score decides and the second
        /// breaks ties.
        /// </summary>
        [Serializable]
        internal sealed class RecordOrderComparer : OptimizedClosures.FSharpFunc<Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>, Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>, int>
        {
            public Regex equipSuffixRe;
            public Regex procPrefixRe;
            /// <summary>
            /// An F# ref cell rather than a plain array, so each comparison scores with whatever
            /// array the cell holds at that moment; putting a different array into the cell after
            /// building the comparer changes later results.
            /// </summary>
            public FSharpRef<string[]> effectiveWords;

            [DebuggerNonUserCode]
            internal RecordOrderComparer(Regex equipSuffixRe, Regex procPrefixRe, FSharpRef<string[]> effectiveWords)
            {
                this.equipSuffixRe = equipSuffixRe;
                this.procPrefixRe = procPrefixRe;
                this.effectiveWords = effectiveWords;
            }

            public override int Invoke(Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>> a, Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>> b)
            {
                // b is scored first and placed on the left of every comparison, which reverses the
                // natural order: for scores a=(1,5) and b=(3,0), e=3 and g=1 give 1, so a sorts
                // after b.
                Tuple<int, int> c = HostLibrary.ScoreDocument(this.equipSuffixRe, this.procPrefixRe, this.effectiveWords, b.Item1, b.Item2, b.Item3, b.Item4, b.Item5, b.Item6, b.Item7, b.Rest.Item1);
                Tuple<int, int> d = HostLibrary.ScoreDocument(this.equipSuffixRe, this.procPrefixRe, this.effectiveWords, a.Item1, a.Item2, a.Item3, a.Item4, a.Item5, a.Item6, a.Item7, a.Rest.Item1);
                int e = c.Item1;
                int f = c.Item2;
                int g = d.Item1;
                int h = d.Item2;
                // The sign is built from two booleans instead of subtracting, so it is always -1,
                // 0 or 1 and extreme values such as int.MinValue cannot overflow into the wrong
                // sign.
                int i = ((e > g) ? 1 : 0) - ((e < g) ? 1 : 0);
                if (i != 0)
                {
                    return i;
                }
                // Reached only when the first integers are equal; equal second integers give 0,
                // leaving the pair's relative order to the sort that calls this comparer.
                return ((f > h) ? 1 : 0) - ((f < h) ? 1 : 0);
            }
        }

        /// <summary>
        /// Forwarding wrapper around a key-to-string reader: Invoke passes the key straight to
        /// Inner, so its result is exactly what the reader yields. The other numbered
        /// string-function classes here have the same shape.
        /// </summary>
        [Serializable]
        internal sealed class FirstStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal FirstStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Stateless curried reader: given a JsonObject it builds a reader with
        /// CreateNodeValueReader and wraps it, so a following call with a key returns that reader's
        /// value for the object and key.
        /// </summary>
        [Serializable]
        internal sealed class FirstFieldBinder : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            /// <summary>
            /// One shared instance is enough because the binder has no fields; the static
            /// constructor assigns it before first use.
            /// </summary>
            internal static readonly FirstFieldBinder Instance;

            static FirstFieldBinder()
            {
                Instance = new FirstFieldBinder();
            }

            [DebuggerNonUserCode]
            internal FirstFieldBinder()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                // A fresh reader is created on every call, one per object; nothing is cached here
                // between objects.
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.FirstStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class SecondStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal SecondStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Binds a JsonObject the same way as FirstFieldBinder but returns a SecondStringFunction;
        /// the value a key yields depends only on CreateNodeValueReader, not on which binder was
        /// used.
        /// </summary>
        [Serializable]
        internal sealed class SecondFieldBinder : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly SecondFieldBinder Instance;

            static SecondFieldBinder()
            {
                Instance = new SecondFieldBinder();
            }

            [DebuggerNonUserCode]
            internal SecondFieldBinder()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.SecondStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class ThirdStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ThirdStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Same binding through CreateNodeValueReader, wrapped in a ThirdStringFunction.
        /// </summary>
        [Serializable]
        internal sealed class ThirdFieldBinder : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly ThirdFieldBinder Instance;

            static ThirdFieldBinder()
            {
                Instance = new ThirdFieldBinder();
            }

            [DebuggerNonUserCode]
            internal ThirdFieldBinder()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.ThirdStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class FourthStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal FourthStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Same binding through CreateNodeValueReader, wrapped in a FourthStringFunction.
        /// </summary>
        [Serializable]
        internal sealed class FourthFieldBinder : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly FourthFieldBinder Instance;

            static FourthFieldBinder()
            {
                Instance = new FourthFieldBinder();
            }

            [DebuggerNonUserCode]
            internal FourthFieldBinder()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.FourthStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class FifthStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal FifthStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Same binding through CreateNodeValueReader, wrapped in a FifthStringFunction.
        /// </summary>
        [Serializable]
        internal sealed class FifthFieldBinder : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly FifthFieldBinder Instance;

            static FifthFieldBinder()
            {
                Instance = new FifthFieldBinder();
            }

            [DebuggerNonUserCode]
            internal FifthFieldBinder()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.FifthStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class SixthStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal SixthStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// No key is fixed by this class despite its name; the key comes from the caller's second
        /// argument, and the object is read through CreateNodeValueReader like the other binders.
        /// </summary>
        [Serializable]
        internal sealed class CamelKeyReader : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly CamelKeyReader Instance;

            static CamelKeyReader()
            {
                Instance = new CamelKeyReader();
            }

            [DebuggerNonUserCode]
            internal CamelKeyReader()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.SixthStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class SeventhStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal SeventhStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Fixes no key either; whatever key the caller passes is read from the object through
        /// CreateNodeValueReader and a SeventhStringFunction.
        /// </summary>
        [Serializable]
        internal sealed class CategorySnakeKeyReader : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly CategorySnakeKeyReader Instance;

            static CategorySnakeKeyReader()
            {
                Instance = new CategorySnakeKeyReader();
            }

            [DebuggerNonUserCode]
            internal CategorySnakeKeyReader()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.SeventhStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class EighthStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal EighthStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Fixes no key; it reads whatever key the caller passes through CreateNodeValueReader and
        /// returns the result wrapped in an EighthStringFunction.
        /// </summary>
        [Serializable]
        internal sealed class CategoryCamelKeyReader : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly CategoryCamelKeyReader Instance;

            static CategoryCamelKeyReader()
            {
                Instance = new CategoryCamelKeyReader();
            }

            [DebuggerNonUserCode]
            internal CategoryCamelKeyReader()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.EighthStringFunction(p);
            }
        }

        /// <summary>
        /// Keeps words present in qualifierSet; F# sets compare strings ordinally, so membership is
        /// exact and case-sensitive, and "Foo" does not match "foo".
        /// </summary>
        [Serializable]
        internal sealed class ProcessTermFilter : FSharpFunc<string, bool>
        {
            public FSharpSet<string> qualifierSet;

            [DebuggerNonUserCode]
            internal ProcessTermFilter(FSharpSet<string> qualifierSet)
            {
                this.qualifierSet = qualifierSet;
            }

            public override bool Invoke(string value)
            {
                return this.qualifierSet.Contains(value);
            }
        }

        /// <summary>
        /// Complement of ProcessTermFilter: a word passes only when it is absent from the set, so
        /// filtering one word list with both, given the same set, splits it into two disjoint parts
        /// that together hold every word.
        /// </summary>
        [Serializable]
        internal sealed class ProcessTermSelector : FSharpFunc<string, bool>
        {
            public FSharpSet<string> qualifierSet;

            [DebuggerNonUserCode]
            internal ProcessTermSelector(FSharpSet<string> qualifierSet)
            {
                this.qualifierSet = qualifierSet;
            }

            public override bool Invoke(string w)
            {
                return !this.qualifierSet.Contains(w);
            }
        }

        [Serializable]
        internal sealed class NinthStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal NinthStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Used by CategoryCandidateSelector with the key "category"; it binds the object through
        /// CreateNodeValueReader and wraps the reader in a NinthStringFunction.
        /// </summary>
        [Serializable]
        internal sealed class NinthFieldBinder : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly NinthFieldBinder Instance;

            static NinthFieldBinder()
            {
                Instance = new NinthFieldBinder();
            }

            [DebuggerNonUserCode]
            internal NinthFieldBinder()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.NinthStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class TenthStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal TenthStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Same binding through CreateNodeValueReader, wrapped in a TenthStringFunction.
        /// </summary>
        [Serializable]
        internal sealed class TenthFieldBinder : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly TenthFieldBinder Instance;

            static TenthFieldBinder()
            {
                Instance = new TenthFieldBinder();
            }

            [DebuggerNonUserCode]
            internal TenthFieldBinder()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.TenthStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class EleventhStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal EleventhStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Tests whether the captured text contains a value; string.Contains compares ordinally and
        /// case-sensitively, an empty value always passes, and a null value throws
        /// ArgumentNullException.
        /// </summary>
        [Serializable]
        internal sealed class ContainsSubstringPredicate : FSharpFunc<string, bool>
        {
            public string hay;

            [DebuggerNonUserCode]
            internal ContainsSubstringPredicate(string hay)
            {
                this.hay = hay;
            }

            public override bool Invoke(string value)
            {
                return this.hay.Contains(value);
            }
        }

        [Serializable]
        internal sealed class TwelfthStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal TwelfthStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Same binding through CreateNodeValueReader, wrapped in a TwelfthStringFunction.
        /// </summary>
        [Serializable]
        internal sealed class TwelfthFieldBinder : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly TwelfthFieldBinder Instance;

            static TwelfthFieldBinder()
            {
                Instance = new TwelfthFieldBinder();
            }

            [DebuggerNonUserCode]
            internal TwelfthFieldBinder()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.TwelfthStringFunction(p);
            }
        }

        [Serializable]
        internal sealed class ThirteenthStringFunction : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ThirteenthStringFunction(FSharpFunc<string, string> clo1)
            {
                this.Inner = clo1;
            }

            public override string Invoke(string arg10)
            {
                return this.Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Same binding through CreateNodeValueReader, wrapped in a ThirteenthStringFunction.
        /// </summary>
        [Serializable]
        internal sealed class ThirteenthFieldBinder : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal static readonly ThirteenthFieldBinder Instance;

            static ThirteenthFieldBinder()
            {
                Instance = new ThirteenthFieldBinder();
            }

            [DebuggerNonUserCode]
            internal ThirteenthFieldBinder()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject arg00)
            {
                FSharpFunc<string, string> p = HostLibrary.CreateNodeValueReader(arg00);
                return new HostLibrary.ThirteenthStringFunction(p);
            }
        }

        /// <summary>
        /// Chooser over record tuples: records whose category does not match wantedCategory yield
        /// None, and matching ones yield the option returned by TryMakeCandidate, which is passed
        /// through unchanged.
        /// </summary>
        [Serializable]
        internal sealed class CategoryCandidateSelector : FSharpFunc<Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>, FSharpOption<Tuple<int, string, string, string, string[]>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string wantedCategory;
            /// <summary>
            /// Passed as-is to TryMakeCandidate for every record whose category matches.
            /// </summary>
            public string[] candidateWords;

            [DebuggerNonUserCode]
            internal CategoryCandidateSelector(string wantedCategory, string[] candidateWords)
            {
                this.wantedCategory = wantedCategory;
                this.candidateWords = candidateWords;
            }

            public override FSharpOption<Tuple<int, string, string, string, string[]>> Invoke(Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>> tupledArg)
            {
                int a = tupledArg.Item1;
                JsonObject b = tupledArg.Item2;
                string c = tupledArg.Item3;
                string d = tupledArg.Item4;
                string e = tupledArg.Item5;
                string f = tupledArg.Item6;
                string g = tupledArg.Item7;
                string h = tupledArg.Rest.Item1;
                // The category is read with NinthFieldBinder and the key "category"; on a match
                // control leaves the if statement and reaches the TryMakeCandidate call below.
                if (HostLibrary.MatchesCategory(this.wantedCategory, FSharpFunc<JsonObject, string>.InvokeFast<string>(HostLibrary.NinthFieldBinder.Instance, b, "category")))
                {
                }
                else
                {
                    // A null FSharpOption is F#'s None, so a chooser such as Array.choose drops
                    // this record from its output.
                    return null;
                }
                // Only the record's JsonObject is handed on, together with the candidate words;
                // the other tuple items do not reach TryMakeCandidate.
                return HostLibrary.TryMakeCandidate(this.candidateWords, b, null);
            }
        }

        /// <summary>
        /// Orders candidate tuples by the two-part key from MakeSortKey, highest first, with the
        /// same reversed and overflow-free comparison as RecordOrderComparer; it captures nothing,
        /// so one shared instance serves every sort.
        /// </summary>
        [Serializable]
        internal sealed class CandidateOrderComparer : OptimizedClosures.FSharpFunc<Tuple<int, string, string, string, string[]>, Tuple<int, string, string, string, string[]>, int>
        {
            internal static readonly CandidateOrderComparer Instance;

            static CandidateOrderComparer()
            {
                Instance = new CandidateOrderComparer();
            }

            [DebuggerNonUserCode]
            internal CandidateOrderComparer()
            {
            }

            public override int Invoke(Tuple<int, string, string, string, string[]> a, Tuple<int, string, string, string, string[]> b)
            {
                // b's key is computed first and used on the left: for keys a=(2,7) and b=(2,9) the
                // first parts tie, then f=9 against h=7 gives 1, so b comes before a.
                Tuple<int, int> c = HostLibrary.MakeSortKey(b.Item1, b.Item2, b.Item3, b.Item4, b.Item5);
                Tuple<int, int> d = HostLibrary.MakeSortKey(a.Item1, a.Item2, a.Item3, a.Item4, a.Item5);
                int e = c.Item1;
                int f = c.Item2;
                int g = d.Item1;
                int h = d.Item2;
                int i = ((e > g) ? 1 : 0) - ((e < g) ? 1 : 0);
                if (i != 0)
                {
                    return i;
                }
                return ((f > h) ? 1 : 0) - ((f < h) ? 1 : 0);
            }
        }

        /// <summary>
        /// Predicate over JSON nodes that is true when a node's string value equals the captured
        /// value exactly.
        /// </summary>
        [Serializable]
        internal sealed class DuplicateSuggestionCheck : FSharpFunc<JsonNode, bool>
        {
            public string expectedValue;

            [DebuggerNonUserCode]
            internal DuplicateSuggestionCheck(string cw)
            {
                this.expectedValue = cw;
            }

            public override bool Invoke(JsonNode n)
            {
                // GetValue<string> throws when the node does not hold a string, for instance a
                // number or an object, so every node tested must be a string value; the static
                // string.Equals compares ordinally and does not throw on null.
                return string.Equals(n.GetValue<string>(), this.expectedValue);
            }
        }
    }
}
