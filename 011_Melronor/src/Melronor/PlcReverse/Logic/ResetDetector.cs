/*
 * Detects reset logic in PLC symbols and coil conditions. Two compiled regexes recognise reset
 * wording in symbol text. Two explicit-stack walkers gather the variable names a coil condition
 * reads. extractPou builds a POU's reset arrows by giving extractPouCore an identity name
 * function. Both collectors only add to the caller's set and never clear it, so several conditions
 * can be gathered into one set, and a repeated name is stored once.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ir;
using Melronor.PlcReverse.Classifier;
using Patterns;

namespace Melronor.PlcReverse.Logic
{
    /// 리셋 검출기.
    [RequireQualifiedAccess]
    public static partial class ResetDetector
    {
        /// 심볼 suffix 의 RST/RESET/CLR/CLEAR.
        internal static Regex resetSuffixRx => ResetPatternCache.ResetSuffixPattern;

        /// 한·일 리셋 키워드.
        internal static Regex resetKorJpRx => ResetPatternCache.ResetLocalizedPattern;

        /// 조건식의 모든 leaf 변수 수집 (부정·양성 공통).
        ///
        /// 명시 스택 기반 순회라 깊게 중첩된 조건식도 스택 오버플로 없이 처리한다.
        /// 소비자가 순서 무관 집합(HashSet)이라 방문 순서 변경에 안전하다.
        internal static void collectLeafVars(HashSet<string> acc, CoilCondition cond)
        {
            var stk = new Stack<CoilCondition>(8);
            stk.Push(cond);
            while (stk.Count > 0)
            {
                // Var, NegVar, Rising and Falling are leaves, and each adds its name whatever Not
                // wraps it. And, Or and Not only push their children. A node kind not listed here
                // adds nothing and ends that branch.
                switch (stk.Pop())
                {
                    case CoilCondition.Var v:
                        acc.Add(v.name);
                        break;
                    case CoilCondition.NegVar nv:
                        acc.Add(nv.name);
                        break;
                    case CoilCondition.Rising r:
                        acc.Add(r.name);
                        break;
                    case CoilCondition.Falling f:
                        acc.Add(f.name);
                        break;
                    case CoilCondition.And andCond:
                        foreach (var o in andCond.operands) stk.Push(o);
                        break;
                    case CoilCondition.Or orCond:
                        foreach (var o in orCond.operands) stk.Push(o);
                        break;
                    case CoilCondition.Not notCond:
                        stk.Push(notCond.operand);
                        break;
                }
            }
        }

        /// 조건식의 양성(positive) leaf 변수 집합을 명시 스택 기반으로 수집.
        /// 소비자가 순서 무관 집합이라 방문 순서 변경에 안전하다.
        internal static void collectPositiveLeafVars(HashSet<string> acc, CoilCondition cond)
        {
            // Each entry pairs a node with its polarity: true when an even number of Not nodes lie
            // above it, starting with true at the root.
            var stk = new Stack<(CoilCondition, bool)>(8);
            stk.Push((cond, true));
            while (stk.Count > 0)
            {
                var (c, pos) = stk.Pop();
                switch (c)
                {
                    case CoilCondition.Var v:
                        if (pos) acc.Add(v.name);
                        break;
                    case CoilCondition.Rising r:
                        if (pos) acc.Add(r.name);
                        break;
                    case CoilCondition.NegVar nv:
                        // A negated leaf counts as positive only under an odd number of Nots.
                        // Not(NegVar X) reaches NegVar with pos false, so X is added. Not(Var Y)
                        // reaches Var with pos false, so Y is not added.
                        if (!pos) acc.Add(nv.name);
                        break;
                    case CoilCondition.Falling f:
                        if (!pos) acc.Add(f.name);
                        break;
                    case CoilCondition.Not notCond:
                        // Each Not flips the polarity for its operand, so Not(Not(Var Z)) reaches
                        // Var Z with pos true again.
                        stk.Push((notCond.operand, !pos));
                        break;
                    case CoilCondition.And andCond:
                        foreach (var o in andCond.operands) stk.Push((o, pos));
                        break;
                    case CoilCondition.Or orCond:
                        foreach (var o in orCond.operands) stk.Push((o, pos));
                        break;
                }
            }
        }

        /// POU 단위 RST→target Arrow 추출.
        public static Arrow[] extractPou(string pouName, IEnumerable<Rung> rungs, Dictionary<string, ClassifiedBit> classified)
        {
            // The identity function passes every bit name through unchanged before any further
            // lookup.
            return extractPouCore(IdentityStringFunction.Instance, pouName, rungs, classified);
        }

        internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            internal static readonly OrdinalStringComparer Instance = new OrdinalStringComparer();

            internal OrdinalStringComparer()
            {
            }

            /// <summary>
            /// The ordinal comparison orders strings by raw character codes, so the result does not
            /// depend on culture or casing rules.
            /// </summary>
            public override int Invoke(string a, string b)
            {
                return string.CompareOrdinal(a, b);
            }
        }

        internal sealed class IdentityStringFunction : FSharpFunc<string, string>
        {
            internal static readonly IdentityStringFunction Instance = new IdentityStringFunction();

            internal IdentityStringFunction()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }
    }
}

namespace Patterns
{
    internal static class ResetPatternCache
    {
        /// <summary>
        /// Matching ignores case. A letter may not sit directly before or after the keyword, and
        /// trailing digits are allowed. "MOTOR_Rst2" matches on "Rst2" because '_' is not a letter.
        /// "FIRST" does not match, because the 'I' before "RST" is a letter.
        /// </summary>
        internal static readonly Regex ResetSuffixPattern =
            new Regex(@"(?<![A-Za-z])(RST|RESET|CLR|CLEAR)\d*(?![A-Za-z])", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// This pattern is case-sensitive and has no boundary checks, so a keyword matches anywhere
        /// inside a longer name.
        /// </summary>
        internal static readonly Regex ResetLocalizedPattern =
            new Regex("리셋|초기화|원점복귀|복귀|해제|リセット|初期化|原点復帰|復帰|解除", RegexOptions.Compiled);
    }
}
