/*
 * Supports mapping of PLC bit names with a check for an empty coil-write index, a character trie
 * for exact word lookup, and config-discovery helpers. The helpers split bit names at their last
 * underscore, turn wildcard patterns into segments matched as case-insensitive substrings, and
 * wrap bit lists and (label, position) comparisons as F# function objects. Builders such as
 * BitListBuilder take a ClassifiedBit array and return a function that yields the first n bit
 * names. Static state shared by every caller lives in the Patterns statics: one empty index
 * instance, two concurrent regex caches and the wildcard separator array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Melronor.PlcReverse;
using Melronor.PlcReverse.Classifier;

namespace Melronor.PlcReverse.Mapper
{
    // ========== 模块 1: 预累积索引 (RungLogicIndex) ==========

    public static class RungLogicIndexModule
    {
        /// <summary>
        /// Returns the same static instance on every call, so every caller shares one object and
        /// changes made to its collections would be seen by all of them.
        /// </summary>
        public static RungLogicIndex empty => Patterns.RungLogicStatics.EmptyIndex;

        /// <summary>An index with no coil write site (the shared empty index or one built from no rungs).</summary>
        public static bool isEmpty(RungLogicIndex idx) => object.ReferenceEquals(idx, null) || idx.writeSites.Count == 0;
    }

    // ========== 模块 2: Trie 前缀树加速 (PrefixTrie) ==========

    public static class PrefixTrie
    {
        /// <summary>
        /// One trie level keyed by character. A node is terminal only when a complete inserted word
        /// ends exactly there, so an inner node on the path of a longer word stays non-terminal.
        /// </summary>
        [Serializable]
        public class TrieNode
        {
            internal Dictionary<char, TrieNode> childMap = new Dictionary<char, TrieNode>();
            internal bool terminalFlag = false;
            /// <summary>
            /// Holds the full inserted word on terminal nodes and stays empty on inner nodes.
            /// </summary>
            internal string storedWord = "";
            public bool IsTerminal { get => terminalFlag; set => terminalFlag = value; }
            public string Word { get => storedWord; set => storedWord = value; }
            public Dictionary<char, TrieNode> Children => childMap;
        }

        /// <summary>
        /// Walks the word one character at a time, reusing existing children and creating missing
        /// ones, then marks the last node reached. Inserting "ab" then "abc" shares nodes a and b,
        /// and both the b node and the c node become terminal. An empty word marks the root itself
        /// as terminal. Inserting a duplicate just marks the same node again.
        /// </summary>
        public static void insert(TrieNode root, string word)
        {
            var node = root;
            for (int i = 0; i < word.Length; i++)
            {
                var ch = word[i];
                TrieNode childOut;
                if (node.Children.TryGetValue(ch, out childOut))
                    node = childOut;
                else
                {
                    var child = new TrieNode();
                    node.Children[ch] = child;
                    node = child;
                }
            }
            node.IsTerminal = true;
            node.Word = word;
        }

        /// <summary>
        /// Succeeds only on an exact match, not a prefix match. With only "abc" inserted, "ab"
        /// walks to a non-terminal node and returns false, and "abd" stops at the missing 'd' and
        /// returns false. An empty word returns the root's terminal flag.
        /// </summary>
        public static bool contains(TrieNode root, string word)
        {
            var node = root;
            bool found = true;
            int i = 0;
            int n = word.Length;
            while (found && i < n)
            {
                TrieNode childOut;
                if (node.Children.TryGetValue(word[i], out childOut))
                {
                    node = childOut;
                    i = i + 1;
                }
                else
                    found = false;
            }
            if (found == false) return false;
            return node.IsTerminal;
        }
    }

    // ========== 模块 3: Config 发现器 (ConfigDiscoverer) ==========

    public static partial class ConfigDiscoverer
    {
        /// <summary>
        /// Returns the text after position idx when its first character is an ASCII letter, a
        /// Hangul syllable (U+AC00 to U+D7A3), a CJK unified ideograph (U+4E00 to U+9FFF) or a CJK
        /// Extension A ideograph (U+3400 to U+4DBF). Otherwise it returns null, which is F#'s None.
        /// Example: "M100_Start" with idx 4 gives Some("Start"), while "X_01" with idx 1 gives null
        /// because '0' is a digit.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<string>? TryReadIdentifier(string bit, int idx, Microsoft.FSharp.Core.Unit unitVar)
        {
            var next = idx + 1;
            var start = next >= 0 ? next : 0;
            var len = bit.Length - start;
            var suffix = len <= 0 ? "" : bit.Substring(start, len);
            // Requires at least one character after idx. lastSuffix makes sure of this by
            // rejecting a trailing underscore.
            var first = suffix[0];
            if (char.IsAsciiLetter(first)
                || (first >= 0xAC00 && first <= 0xD7A3)
                || (first >= 0x4E00 && first <= 0x9FFF)
                || (first >= 0x3400 && first <= 0x4DBF))
            {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some(suffix);
            }
            else
                return null;
        }

        /// <summary>
        /// Looks only at the text after the last underscore. "A_B_Run" yields "Run", and "Run" on
        /// its own yields null because it has no underscore.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<string>? lastSuffix(string bit)
        {
            if (string.IsNullOrEmpty(bit)) return null;
            var idx = bit.LastIndexOf('_');
            // A missing underscore or one in the final position leaves no suffix to read, so the
            // result is None.
            if (idx < 0 || idx == bit.Length - 1) return null;
            return TryReadIdentifier(bit, idx, null);
        }

        /// <summary>
        /// Returns everything before the last underscore. "M100_Start" gives "M100" and "A_B_C"
        /// gives "A_B".
        /// </summary>
        internal static string prefixOf(string bit)
        {
            var idx = bit.LastIndexOf('_');
            // When idx is 0 or below (no underscore, or one only at the start, as in "_X"), the
            // whole name comes back. Otherwise the length expression reduces to idx.
            return idx <= 0 ? bit : bit.Substring(0, (idx - 1) - 0 + 1 <= 0 ? 0 : (idx - 1) - 0 + 1);
        }

        internal static char[] s_wildcardSeps => Patterns.WildcardStatics.WildcardSeparators;

        /// <summary>
        /// Splits a wildcard pattern on '*' and '?' and drops empty pieces. A pattern without
        /// wildcards stays whole. "Motor*Run?" gives ["Motor", "Run"], while "*" gives an empty
        /// array, which ContainsAllSegments accepts for any name.
        /// </summary>
        internal static string[] toSegs(string pattern)
        {
            return pattern.Contains('*') || pattern.Contains('?') ? pattern.Split(s_wildcardSeps, StringSplitOptions.RemoveEmptyEntries) : new[] { pattern };
        }

        /// <summary>
        /// Wraps the bits without copying them. Each call of the returned function enumerates the
        /// sequence again.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> CreateBitNameLister(IEnumerable<ClassifiedBit> bits)
        {
            return new BitListFunction(bits);
        }

        [Serializable]
        internal sealed partial class BitListFunction : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>>
        {
            public IEnumerable<ClassifiedBit> bits;
            [System.Diagnostics.DebuggerNonUserCode]
            internal BitListFunction(IEnumerable<ClassifiedBit> bits)
            {
                this.bits = bits;
            }

            /// <summary>The names of the first n bits, in the order given.</summary>
            public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(int n)
            {
                // Take yields nothing for n of 0 or less and stops at the end of the sequence when
                // n exceeds the count.
                return Microsoft.FSharp.Collections.ListModule.OfSeq(System.Linq.Enumerable.Select(System.Linq.Enumerable.Take(bits, n), b => b.bitText));
            }
        }

        /// <summary>
        /// True when every segment occurs somewhere in bitName, ignoring case. It stops at the
        /// first miss. The order of segments is not checked, so ["Run", "Motor"] matches
        /// "MotorRun". An empty segment array matches everything.
        /// </summary>
        internal static bool ContainsAllSegments(string[] segs, string bitName)
        {
            bool allSegMatch = true;
            int i = 0;
            while (allSegMatch && i < segs.Length)
            {
                if (!bitName.Contains(segs[i], StringComparison.OrdinalIgnoreCase))
                    allSegMatch = false;
                i = i + 1;
            }
            return allSegMatch;
        }

        /// <summary>
        /// The comparison half of a curried comparer, holding one (label, position) pair. Invoke
        /// compares the argument's position with the stored one first. Only on a tie does it
        /// compare the stored label with the argument's label by ordinal order.
        /// </summary>
        [Serializable]
        internal sealed class SuffixPairComparer : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, int>, int>
        {
            public string Label;
            public int Position;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SuffixPairComparer(string label, int position)
            {
                this.Label = label;
                this.Position = position;
            }
            public override int Invoke(Tuple<string, int> tupledArg)
            {
                var b = tupledArg.Item1;
                var c = tupledArg.Item2;
                // Example: with a stored pair ("B", 2), the argument ("A", 5) gives 5.CompareTo(2)
                // = 1, so 1 is returned. The argument ("A", 2) ties on position and falls through
                // to CompareOrdinal("B", "A"), which is positive.
                var d = c.CompareTo(Position);
                if (d != 0)
                    return d;
                else
                    return string.CompareOrdinal(Label, b);
            }
        }

        /// <summary>
        /// Takes the first pair and returns a SuffixPairComparer waiting for the second pair.
        /// Instance is a single shared object with no state of its own.
        /// </summary>
        [Serializable]
        internal sealed class SuffixPairComparerFactory : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, int>, Microsoft.FSharp.Core.FSharpFunc<Tuple<string, int>, int>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal SuffixPairComparerFactory()
            {
            }
            public override Microsoft.FSharp.Core.FSharpFunc<Tuple<string, int>, int> Invoke(Tuple<string, int> tupledArg)
            {
                var a = tupledArg.Item1;
                var b = tupledArg.Item2;
                return new SuffixPairComparer(a, b);
            }

            internal static readonly SuffixPairComparerFactory Instance = new SuffixPairComparerFactory();
        }

        /// <summary>
        /// Has the same logic as SuffixPairComparer: position first, then the stored label against
        /// the argument's label by ordinal order.
        /// </summary>
        [Serializable]
        internal sealed class PrefixPairComparer : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, int>, int>
        {
            public string Label;
            public int Position;
            [System.Diagnostics.DebuggerNonUserCode]
            internal PrefixPairComparer(string label, int position)
            {
                this.Label = label;
                this.Position = position;
            }
            public override int Invoke(Tuple<string, int> tupledArg)
            {
                var b = tupledArg.Item1;
                var c = tupledArg.Item2;
                var d = c.CompareTo(Position);
                if (d != 0)
                    return d;
                else
                    return string.CompareOrdinal(Label, b);
            }
        }

        [Serializable]
        internal sealed class PrefixPairComparerFactory : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, int>, Microsoft.FSharp.Core.FSharpFunc<Tuple<string, int>, int>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal PrefixPairComparerFactory()
            {
            }
            public override Microsoft.FSharp.Core.FSharpFunc<Tuple<string, int>, int> Invoke(Tuple<string, int> tupledArg)
            {
                var a = tupledArg.Item1;
                var b = tupledArg.Item2;
                return new PrefixPairComparer(a, b);
            }

            internal static readonly PrefixPairComparerFactory Instance = new PrefixPairComparerFactory();
        }

        /// <summary>
        /// Forwards every call unchanged to the wrapped lister.
        /// </summary>
        [Serializable]
        internal sealed class SegmentListLazy : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> inner;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SegmentListLazy(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> inner)
            {
                this.inner = inner;
            }
            public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(int arg10)
            {
                return inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Takes a ClassifiedBit array and returns a lister over it, wrapped in SegmentListLazy, so
        /// names are produced only when the result is invoked with a count.
        /// </summary>
        [Serializable]
        internal sealed class BitListBuilder : Microsoft.FSharp.Core.FSharpFunc<ClassifiedBit[], Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal BitListBuilder()
            {
            }
            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> Invoke(ClassifiedBit[] arg00)
            {
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> inner = CreateBitNameLister(arg00);
                return new SegmentListLazy(inner);
            }

            internal static readonly BitListBuilder Instance = new BitListBuilder();
        }

        /// <summary>
        /// Behaves the same as SegmentListLazy.
        /// </summary>
        [Serializable]
        internal sealed class SegmentListLazyCopy : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> inner;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SegmentListLazyCopy(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> inner)
            {
                this.inner = inner;
            }
            public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(int arg10)
            {
                return inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// Behaves the same as BitListBuilder but wraps the lister in SegmentListLazyCopy.
        /// </summary>
        [Serializable]
        internal sealed class BitListBuilderCopy : Microsoft.FSharp.Core.FSharpFunc<ClassifiedBit[], Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal BitListBuilderCopy()
            {
            }
            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> Invoke(ClassifiedBit[] arg00)
            {
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<string>> inner = CreateBitNameLister(arg00);
                return new SegmentListLazyCopy(inner);
            }

            internal static readonly BitListBuilderCopy Instance = new BitListBuilderCopy();
        }
    }
}

namespace Patterns
{
    internal static partial class RungLogicStatics
    {
        /// <summary>
        /// Every collection starts with capacity 0 and no entries, and the integer argument is 0.
        /// </summary>
        internal static readonly Melronor.PlcReverse.Mapper.RungLogicIndex EmptyIndex =
            new Melronor.PlcReverse.Mapper.RungLogicIndex(
                new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Melronor.PlcReverse.Mapper.CoilWriteSite>>(0),
                new System.Collections.Generic.Dictionary<string, string[]>(0),
                new System.Collections.Generic.Dictionary<string, int>(0),
                0,
                new System.Collections.Generic.HashSet<string>(0));

        /// <summary>
        /// A concurrency level of 1 keeps a single lock stripe. The capacity of 64 here, or 32 for
        /// the small cache, is only a starting size, and both caches grow as entries are added.
        /// </summary>
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, System.Text.RegularExpressions.Regex> RegexCacheLarge =
            new System.Collections.Concurrent.ConcurrentDictionary<string, System.Text.RegularExpressions.Regex>(1, 64);

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, System.Text.RegularExpressions.Regex> RegexCacheSmall =
            new System.Collections.Concurrent.ConcurrentDictionary<string, System.Text.RegularExpressions.Regex>(1, 32);
    }

    internal static class WildcardStatics
    {
        /// <summary>
        /// Both characters serve only as split points in toSegs, so '?' does not stand for exactly
        /// one character there.
        /// </summary>
        internal static readonly char[] WildcardSeparators = new[] { '*', '?' };
    }
}
