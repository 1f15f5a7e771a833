/*
 * Assigns PLC bits a BitKind (Command, Observe or Memory) from several separate signals.
 * classifyWords reduces the coil and cond bit sets to words with tryWord and builds a word-to-kind
 * table. kindOf then looks up a bit's word in that table. Other helpers give fallback signals: the
 * slot of a U address matched against a module slot map, a _O/_I name suffix, and the leading
 * symbol of a variable name. The patterns and prefix set come from RegexTables, and each lookup
 * returns None when its signal is absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Classifier
{
    /// LS カード種別で bit を分類する（Command / Observe / Memory）。
    /// 補助分類：
    ///  - coil / cond の出現語（coil 優先）
    ///  - U アドレスの slot からモジュール種別を引く
    ///  - 変数名の _O / _I 接尾
    ///  - 変数名の先頭シンボル（IX / QX / OX / MX / I / Q）と短メモリ接頭辞
    public static partial class LsCardClassifier
    {
        /// <summary>
        /// Shared compiled pattern: group 1 lazily takes the hex digits between P and the last
        /// digit, and group 2 takes that final hex digit.
        /// </summary>
        internal static Regex pWordBitRx => RegexTables.WordBitPattern;

        /// "P3C" → Some "3"、"P0" → Some "0"、それ以外 None。
        public static FSharpOption<string> tryWord(string bit)
        {
            if (string.IsNullOrEmpty(bit))
                return FSharpOption<string>.None;
            var m = pWordBitRx.Match(bit);
            if (m.Success)
            {
                // Group 1 is the word. For "P3C" it is "3", since the trailing "C" is the bit. For
                // "P0" it is empty, so the word defaults to "0".
                var hi = m.Groups[1].Value;
                return FSharpOption<string>.Some(string.IsNullOrEmpty(hi) ? "0" : hi);
            }
            return FSharpOption<string>.None;
        }

        /// <summary>The words (tryWord) of the given bits, case-insensitive, each once.</summary>
        internal static HashSet<string> CollectWords(FSharpSet<string> bits)
        {
            var words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var b in bits)
            {
                var w = tryWord(b);
                // FSharpOption None is represented as null, so this test skips bits that are not P
                // addresses.
                if (w != null)
                    words.Add(w.Value);
            }
            return words;
        }

        /// parts（coil と cond）から bit_kind を割り当てる。
        /// coil 側を Command、cond 側を Observe とし、coil 優勢で重複を解決する。
        public static Dictionary<string, BitKind> classifyWords(FSharpSet<string> coilSet, FSharpSet<string> condSet)
        {
            var cCoils = CollectWords(coilSet);
            var cCond = CollectWords(condSet);
            // With a case-insensitive comparer, words that differ only in letter case share one
            // entry. The capacity is an upper bound, since coil and cond words can overlap.
            var cards = new Dictionary<string, BitKind>(cCoils.Count + cCond.Count, StringComparer.OrdinalIgnoreCase);
            // Coil words are written first so the later TryAdd cannot replace them. For example,
            // coil P3C and cond P3A both give word "3", which stays Command.
            foreach (var w in cCoils)
                cards[w] = BitKind.Command;
            foreach (var w in cCond)
            {
                // 同一語で coil/cond の両方に出現した場合は Command 優先
                cards.TryAdd(w, BitKind.Observe);
            }
            return cards;
        }

        /// parts の bit から語を抽出して kind を引く。残りは None
        public static FSharpOption<BitKind> kindOf(Dictionary<string, BitKind> cards, string bit)
        {
            var w = tryWord(bit);
            if (w == null)
                return FSharpOption<BitKind>.None;
            // A P bit whose word is in neither set gives None, as does any bit that is not a P
            // address.
            if (cards.TryGetValue(w.Value, out var k))
                return FSharpOption<BitKind>.Some(k);
            return FSharpOption<BitKind>.None;
        }

        // ------------------------------------------------------------------
        // U アドレス由来の補助分類
        // ------------------------------------------------------------------

        internal static Regex uAddrRx => RegexTables.UAddressPattern;

        /// "U30.01.0" / "U30_25_F" → slot 番号 (30)
        public static FSharpOption<int> tryUSlot(string bit)
        {
            if (string.IsNullOrEmpty(bit))
                return FSharpOption<int>.None;
            var m = uAddrRx.Match(bit);
            if (m.Success)
                return FSharpOption<int>.Some(int.Parse(m.Groups[1].ValueSpan, NumberStyles.Integer));
            return FSharpOption<int>.None;
        }

        /// "U30.01.0" / "U30_33_2" → slotMap から kind を引く（同一 slot 内の bno 最小のモジュールを優先）
        public static FSharpOption<BitKind> lookupBySlotMap(Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> slotMap, string bit)
        {
            var slotOpt = tryUSlot(bit);
            if (slotOpt == null)
                return FSharpOption<BitKind>.None;
            var slot = slotOpt.Value;
            // The map is keyed by (bno, slot) and cannot be indexed by slot alone, so every entry
            // is scanned. The smallest bno wins: keys (2,30) and (1,30) pick bno 1.
            var bestBno = int.MaxValue;
            FSharpOption<BitKind> best = FSharpOption<BitKind>.None;
            foreach (var kvp in slotMap)
            {
                var (bno, s) = kvp.Key;
                if (s == slot && bno < bestBno)
                {
                    bestBno = bno;
                    // The result is whatever kindToBitKind returns, which may itself be None; a
                    // slot with no entries leaves None.
                    best = XgwxModuleParser.kindToBitKind(kvp.Value.moduleKind);
                }
            }
            return best;
        }

        /// _O / _I 接尾語（大文字小文字無視）。
        public static FSharpOption<BitKind> tryNameSuffix(string name)
        {
            if (string.IsNullOrEmpty(name))
                return FSharpOption<BitKind>.None;
            // Both letter cases are tested explicitly. "Valve_O" gives Command, "Sensor_i" gives
            // Observe, and any other ending gives None.
            if (name.EndsWith("_O") || name.EndsWith("_o"))
                return FSharpOption<BitKind>.Some(BitKind.Command);
            if (name.EndsWith("_I") || name.EndsWith("_i"))
                return FSharpOption<BitKind>.Some(BitKind.Observe);
            return FSharpOption<BitKind>.None;
        }

        // ------------------------------------------------------------------
        // XG 変数名（_O / _I なし）由来の弱シグナル
        // 変数名の先頭シンボル（最初の '_' より前）から判定する。
        // ------------------------------------------------------------------

        /// 短メモリ接頭辞（T / C / TS / TL / TC / M / K / L / F / S / D / Z / N）。
        internal static HashSet<string> memPrefixSet => RegexTables.MemoryPrefixes;

        internal static bool MatchesShortMemoryPrefix(string name)
        {
            var head = name.IndexOf('_');
            // The base is the text before the first '_'. A name with no '_', or one starting with
            // '_', is taken whole. So "TS_01" gives "TS" (true), while "MX_1" gives "MX", which is
            // not in the set (false).
            var baseName = head > 0 ? name.Substring(0, head) : name;
            // 1-2 文字の英字のみの接頭辞が短メモリ接頭辞集合に含まれるか
            return baseName.Length <= 2 &&
                   baseName.All(char.IsLetter) &&
                   memPrefixSet.Contains(baseName);
        }

        /// 1-2 文字の短メモリ接頭辞で始まる変数名か
        public static bool isShortMemoryPrefix(string name)
        {
            // Guards the null and empty cases, which MatchesShortMemoryPrefix does not check
            // before calling IndexOf.
            if (string.IsNullOrEmpty(name))
                return false;
            return MatchesShortMemoryPrefix(name);
        }

        internal static FSharpOption<BitKind> MatchNamePrefixKind(string name)
        {
            // 先頭シンボル "IX" / "QX" / "OX" / "MX" / "I" / "Q" のみ調べる
            var head = name.IndexOf('_');
            // Uses the same base extraction as MatchesShortMemoryPrefix, with case-insensitive
            // comparisons. "ix_start" gives Observe, "Q" alone gives Command, and "IXA_1" gives
            // None.
            var baseName = head > 0 ? name.Substring(0, head) : name;
            if (baseName.Equals("IX", StringComparison.OrdinalIgnoreCase))
                return FSharpOption<BitKind>.Some(BitKind.Observe);
            if (baseName.Equals("QX", StringComparison.OrdinalIgnoreCase) || baseName.Equals("OX", StringComparison.OrdinalIgnoreCase))
                return FSharpOption<BitKind>.Some(BitKind.Command);
            if (baseName.Equals("MX", StringComparison.OrdinalIgnoreCase))
                return FSharpOption<BitKind>.Some(BitKind.Memory);
            if (baseName.Equals("I", StringComparison.OrdinalIgnoreCase))
                return FSharpOption<BitKind>.Some(BitKind.Observe);
            if (baseName.Equals("Q", StringComparison.OrdinalIgnoreCase))
                return FSharpOption<BitKind>.Some(BitKind.Command);
            return FSharpOption<BitKind>.None;
        }

        /// <summary>
        /// Public entry for the name-prefix signal: null or empty names give None, and all others
        /// go to MatchNamePrefixKind.
        /// </summary>
        public static FSharpOption<BitKind> tryNamePrefixIo(string name)
        {
            if (string.IsNullOrEmpty(name))
                return FSharpOption<BitKind>.None;
            return MatchNamePrefixKind(name);
        }
    }
}
