/*
 * Decides whether node labels look like raw PLC device addresses, and measures a causal graph's
 * quality against threshold gates. runCore walks the classified bits to count nodes, unknown kinds
 * and raw-address labels. It then counts the arrows whose evidence source is in the special
 * block-name set, turns the counts into percentages, builds a metric map and fails one gate per
 * missed threshold. The raw-address test starts at isRawAddress and IsDeviceAddressLabel, which
 * trim the label, strip a leading '@' and a K-digit prefix, and try two regexes. After that, a
 * chain of checks runs in turn: IsDeviceAddress, IsRegisterAddress, IsDeviceBitAddress and
 * IsDecimalAddress, each handling some leading letters and passing the rest to the next.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Graph;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Quality;

public static partial class GraphQuality
{
    /// <summary>
    /// Set of evidence-source keys that make an arrow count as evidenced in runCore; it is read
    /// from AddressQuality on each access.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpSet<string> logicSourcesConst =>
        AddressQuality.SpecialBlockNames;

    /// <summary>
    /// Regex that IsDeviceAddressLabel tries on the stripped label before the hand-written checks;
    /// a match alone makes the label raw.
    /// </summary>
    internal static Regex rxRawMelsecUJ => AddressQuality.ExtendedAddressRegex;

    internal static Regex rxRawOmron => AddressQuality.StandardAddressRegex;

        /// <summary>
        /// Accepts 0-9, A-F and a-f. Because 'B' and 'D' are hex letters, the checks below accept
        /// them wherever hex digits are allowed.
        /// </summary>
        internal static bool isHexDigit(char c) =>
            char.IsDigit(c) || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
    // ── 生アドレス判定

    internal static bool IsDecimalAddress(string s, int sLen, Microsoft.FSharp.Core.Unit unitVar)
    {
        // Last check in the chain. For 'D' or 'R' labels, the part after the letter may hold
        // digits, 'D' and 'Z', then at most one '.' followed by at most two hex digits: "D100.F"
        // passes, "D1.2.3" fails at the second dot and "D1.ABC" fails at the third hex digit. Any
        // other first letter accepts digits, '.', 'D' and 'Z' in any order, so "M100" passes and
        // "MAIN" fails at 'A'. Labels shorter than two characters fail.
        if (s[0] == 'D' || s[0] == 'R')
        {
            if (sLen >= 2)
            {
                // flag1 is the running verdict and never returns to true once cleared; flag2
                // records that the dot was seen; num1 counts characters after the dot.
                var flag1 = true;
                var flag2 = false;
                var num1  = 0;
                var num3  = 1;
                var num4  = sLen - 1;
                // The loop visits indices 1 to sLen-1; after a failure it keeps walking but no
                // longer changes the verdict.
                if (num4 >= num3)
                    do
                    {
                        var ch = s[num3];
                        if (flag1)
                        {
                            if (ch == '.')
                            {
                                if (flag2) flag1 = false;
                                else flag2 = true;
                            }
                            else if (flag2)
                            {
                                ++num1;
                                if (num1 > 2 || !isHexDigit(ch))
                                    flag1 = false;
                            }
                            else if (!char.IsDigit(ch) && ch != 'D' && ch != 'Z')
                                flag1 = false;
                        }
                        ++num3;
                    } while (num3 != num4 + 1);
                return flag1;
            }
            return false;
        }
        if (sLen >= 2)
        {
            var flag  = true;
            var num1  = 1;
            var num3  = sLen - 1;
            if (num3 >= num1)
                do
                {
                    var ch = s[num1];
                    if (flag)
                    {
                        if (!char.IsDigit(ch) && ch != '.' && ch != 'D' && ch != 'Z')
                            flag = false;
                    }
                    ++num1;
                } while (num1 != num3 + 1);
            return flag;
        }
        return false;
    }

    /// <summary>
    /// 'B' labels take hex digits and 'Z' after the letter. 'X' and 'Y' labels also take '.', with
    /// no limit on how many, so "X1F.0" and "Y10" pass. A bare letter fails, and other letters go
    /// on to IsDecimalAddress.
    /// </summary>
    internal static bool IsDeviceBitAddress(string s, int sLen, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (s[0] == 'B')
        {
            if (sLen >= 2)
            {
                var flag  = true;
                var num1  = 1;
                var num3  = sLen - 1;
                if (num3 >= num1)
                    do
                    {
                        var ch = s[num1];
                        if (flag && !isHexDigit(ch) && ch != 'Z')
                            flag = false;
                        ++num1;
                    } while (num1 != num3 + 1);
                return flag;
            }
            return false;
        }
        if (s[0] == 'X' || s[0] == 'Y')
        {
            if (sLen >= 2)
            {
                var flag  = true;
                var num1  = 1;
                var num3  = sLen - 1;
                if (num3 >= num1)
                    do
                    {
                        var ch = s[num1];
                        if (flag && !isHexDigit(ch) && ch != '.' && ch != 'Z')
                            flag = false;
                        ++num1;
                    } while (num1 != num3 + 1);
                return flag;
            }
            return false;
        }
        return IsDecimalAddress(s, sLen, null);
    }

    /// <summary>
    /// 'P' labels need at least five characters, all hex after the letter, so "P1000" passes but
    /// "P10" fails. 'W' labels take hex digits, then optionally one '.' and up to two hex digits,
    /// as in "W1A.F". Any other letter goes to IsDeviceBitAddress.
    /// </summary>
    internal static bool IsRegisterAddress(string s, int sLen, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (s[0] == 'P')
        {
            if (sLen >= 5)
            {
                var flag  = true;
                var num1  = 1;
                var num3  = sLen - 1;
                if (num3 >= num1)
                    do
                    {
                        var ch = s[num1];
                        if (flag && !isHexDigit(ch))
                            flag = false;
                        ++num1;
                    } while (num1 != num3 + 1);
                return flag;
            }
            return false;
        }
        if (s[0] == 'W')
        {
            if (sLen >= 2)
            {
                var flag1 = true;
                var flag2 = false;
                var num1  = 0;
                var num3  = 1;
                var num4  = sLen - 1;
                if (num4 >= num3)
                    do
                    {
                        var ch = s[num3];
                        if (flag1)
                        {
                            if (ch == '.')
                            {
                                if (flag2) flag1 = false;
                                else flag2 = true;
                            }
                            else if (flag2)
                            {
                                ++num1;
                                if (num1 > 2 || !isHexDigit(ch))
                                    flag1 = false;
                            }
                            else if (!isHexDigit(ch))
                                flag1 = false;
                        }
                        ++num3;
                    } while (num3 != num4 + 1);
                return flag1;
            }
            return false;
        }
        return IsDeviceBitAddress(s, sLen, null);
    }

    /// <summary>
    /// The two-letter prefixes ZR, SM, SD, SB, ST, SA, SW, LB and LW are checked with the same
    /// hex-and-single-dot rule as 'W', starting at index 2. Such a label of three or more
    /// characters gets its verdict here and never reaches the later checks: "SM400" passes, while
    /// "STOP" fails at 'O'.
    /// </summary>
    internal static bool IsDeviceAddress(string s, int sLen, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (sLen >= 3)
        {
            var isS = (s[0] == 'Z' && s[1] == 'R') ||
                      (s[0] == 'S' && (s[1] == 'M' || s[1] == 'D' || s[1] == 'B' || s[1] == 'T' || s[1] == 'A' || s[1] == 'W'));
            var isL = (s[0] == 'L' && s[1] == 'B') ||
                      (s[0] == 'L' && s[1] == 'W');
            if (isS || isL)
            {
                var flag1 = true;
                var flag2 = false;
                var num1  = 0;
                var num3  = 2;
                var num4  = sLen - 1;
                if (num4 >= num3)
                    do
                    {
                        var ch = s[num3];
                        if (flag1)
                        {
                            if (ch == '.')
                            {
                                if (flag2) flag1 = false;
                                else flag2 = true;
                            }
                            else if (flag2)
                            {
                                ++num1;
                                if (num1 > 2 || !isHexDigit(ch))
                                    flag1 = false;
                            }
                            else if (!isHexDigit(ch))
                                flag1 = false;
                        }
                        ++num3;
                    } while (num3 != num4 + 1);
                return flag1;
            }
        }
        // Only labels starting with an upper-case ASCII letter reach the register, bit and
        // decimal checks. Labels of two characters or fewer that fail the first check fall
        // through to here.
        if (sLen != 0 && s[0] >= 'A' && s[0] <= 'Z')
            return IsRegisterAddress(s, sLen, null);
        return false;
    }

    internal static bool IsDeviceAddressLabel(string label, Microsoft.FSharp.Core.Unit unitVar)
    {
        var s    = label.Trim();
        var s2   = s.Length > 1 && s[0] == '@'
            ? s.Substring(1, s.Length - 2 + 1)  // 先頭の '@' 除去
            : s;

        Microsoft.FSharp.Core.FSharpOption<int> opt;
        int raw;
        if (s2.Length >= 2 && s2[0] == 'K' && char.IsDigit(s2[1]))
        {
            var num3 = 1;
            while (true)
            {
                char ch;
                bool isDigit;
                if (num3 < s2.Length)
                {
                    ch = s2[num3];
                    isDigit = char.IsDigit(ch);
                }
                else isDigit = false;
                if (!isDigit) break;
                ++num3;
            }
            if (num3 == s2.Length)
            {
                // すべて数字 → 生アドレス
                return true;
            }
            // num3 now indexes the first non-digit after the K and becomes the start of the
            // remaining content.
            opt = Microsoft.FSharp.Core.FSharpOption<int>.Some(num3);
        }
        else
        {
            opt = null;
        }

        int num4;
        if (opt != null && opt.Value >= 0)
        {
            raw = opt.Value;
            num4 = raw;
        }
        else
            num4 = 0;
        // Without a K prefix num4 is 0 and content is the whole stripped label; an empty label
        // gives empty content, which IsDeviceAddress rejects.
        var num5 = s2.Length - num4;
        var content = num5 <= 0 ? string.Empty : s2.Substring(num4, num5);

        var len = content.Length;
        // Either regex match decides the label is raw without running the hand-written checks.
        if (rxRawMelsecUJ.IsMatch(content))  return true;
        if (rxRawOmron.IsMatch(content))     return true;
        return IsDeviceAddress(content, len, null);
    }
    /// <summary>
    /// Null, empty and whitespace-only labels are never counted as raw addresses.
    /// </summary>
    internal static bool isRawAddress(string label)
    {
        if (string.IsNullOrWhiteSpace(label)) return false;
        return IsDeviceAddressLabel(label, null);
    }

    /// <summary>
    /// Uses the caller's thresholds; like run, it passes a key function that returns the source
    /// unchanged.
    /// </summary>
    public static QualityResult runWithConfig(
        GraphQualityConfig             cfg,
        Melronor.PlcReverse.Graph.CausalGraph          graph,
        IEnumerable<ClassifiedBit>     classifiedAll,
        bool                           hasIoDevices) =>
        runCore(cfg, ConfigKeyIdentity.Instance, graph, classifiedAll, hasIoDevices);

    /// <summary>公開エントリ。デフォルト設定で検査する。</summary>
    public static QualityResult run(
        Melronor.PlcReverse.Graph.CausalGraph      graph,
        IEnumerable<ClassifiedBit> classifiedAll,
        bool                       hasIoDevices) =>
        runCore(GraphQualityConfigModule.defaults, DefaultKeyIdentity.Instance, graph, classifiedAll, hasIoDevices);

    /// <summary>
    /// Returns whatever AddressQuality.EmptyQualityResult gives.
    /// </summary>
    public static QualityResult emptyResult => AddressQuality.EmptyQualityResult;

    /// <summary>
    /// Percentage of part in total, 0.0 when total is zero so empty inputs do not divide by zero;
    /// for example, Pct(3, 12) is 25.0.
    /// </summary>
    internal static double Pct(int part, int total) => total == 0 ? 0.0 : part * 100.0 / total;

    /// <summary>
    /// Measures the graph and fails a gate for each threshold it misses, in gate-tag order:
    /// NoCore (no nodes or no arrows), TooNoisy (unknown_pct over the limit), AddressOnly
    /// (raw_addr_pct over the limit), TooLarge (the mode's caps dropped arrows or nodes),
    /// NoPassive (I/O devices exist but no passive device was found), NoActive (no calls in the
    /// active system) and NoEvidence (evidence_pct under the limit). An arrow counts as evidenced
    /// when its evidence source, up to any '(', keyed through keyOf, is one of the extractor
    /// names in logicSourcesConst.
    /// </summary>
    internal static QualityResult runCore(GraphQualityConfig cfg, FSharpFunc<string, string> keyOf, CausalGraph graph, IEnumerable<ClassifiedBit> classifiedAll, bool hasIoDevices)
    {
        // nodes counts every classified bit, not the graph's own node list, so unknown_pct and
        // raw_addr_pct are shares of the classified bits.
        int nodes = 0, unknown = 0, raw = 0;
        foreach (ClassifiedBit b in classifiedAll)
        {
            nodes++;
            if (b.bitKind.IsUnknown) unknown++;
            if (isRawAddress(b.bitText)) raw++;
        }
        Melronor.PlcReverse.Logic.Arrow[] arrows = graph.arrows;
        int evidenced = 0;
        foreach (Melronor.PlcReverse.Logic.Arrow a in arrows)
        {
            // A missing evidence item or source counts as an empty string. Text from the first '('
            // on is dropped, so a source "abc(3)" is looked up as "abc".
            string src = a.EvidenceItem == null || a.EvidenceItem.source == null ? "" : a.EvidenceItem.source;
            int paren = src.IndexOf('(');
            if (logicSourcesConst.Contains(keyOf.Invoke(paren < 0 ? src : src.Substring(0, paren)))) evidenced++;
        }
        // First item of the graph statistics, reported as active_calls and used for the NoActive
        // gate.
        int calls = CausalGraphModule.stats(graph).Item1;
        int passive = graph.passiveDevices.Length;
        // The evidence share is taken over arrows, the other two over classified bits. With no
        // arrows, evidencePct is 0.0, so NoEvidence fails whenever its limit is above zero.
        double unknownPct = Pct(unknown, nodes), rawPct = Pct(raw, nodes), evidencePct = Pct(evidenced, arrows.Length);
        var metrics = new Microsoft.FSharp.Collections.FSharpMap<string, double>(new[]
        {
            Tuple.Create("nodes", (double)nodes), Tuple.Create("arrows", (double)arrows.Length),
            Tuple.Create("truncated_arrows", (double)graph.truncatedArrowCount), Tuple.Create("truncated_nodes", (double)graph.truncatedNodeCount),
            Tuple.Create("passive_count", (double)passive), Tuple.Create("active_calls", (double)calls),
            Tuple.Create("unknown_pct", unknownPct), Tuple.Create("raw_addr_pct", rawPct), Tuple.Create("evidence_pct", evidencePct),
        });
        // Gates are appended in a fixed order, so the failed array keeps that order, and the
        // result passes only when the list stays empty. TooNoisy and AddressOnly use strict
        // greater-than and NoEvidence strict less-than, so a value equal to its limit passes.
        var failed = new List<Gate>();
        if (nodes == 0 || arrows.Length == 0) failed.Add(Gate.NoCore);
        if (unknownPct > cfg.tooNoisyPct) failed.Add(Gate.TooNoisy);
        if (rawPct > cfg.addressOnlyPct) failed.Add(Gate.AddressOnly);
        if (graph.truncatedArrowCount > 0 || graph.truncatedNodeCount > 0) failed.Add(Gate.TooLarge);
        if (hasIoDevices && passive == 0) failed.Add(Gate.NoPassive);
        if (calls == 0) failed.Add(Gate.NoActive);
        if (evidencePct < cfg.noEvidencePct) failed.Add(Gate.NoEvidence);
        return new QualityResult(failed.Count == 0, failed.ToArray(), metrics);
    }

    /// <summary>
    /// Key function that returns its input unchanged; Instance is the object runWithConfig passes
    /// to runCore.
    /// </summary>
    [Serializable]
    internal sealed class ConfigKeyIdentity : FSharpFunc<string, string>
    {
        internal ConfigKeyIdentity()
        {
        }

        public override string Invoke(string x) => x;

        internal static readonly ConfigKeyIdentity Instance = new ConfigKeyIdentity();
    }

    /// <summary>
    /// Key function that returns its input unchanged; Instance is the object run passes to runCore
    /// with the default configuration.
    /// </summary>
    [Serializable]
    internal sealed class DefaultKeyIdentity : FSharpFunc<string, string>
    {
        internal DefaultKeyIdentity()
        {
        }

        public override string Invoke(string x) => x;

        internal static readonly DefaultKeyIdentity Instance = new DefaultKeyIdentity();
    }
}
