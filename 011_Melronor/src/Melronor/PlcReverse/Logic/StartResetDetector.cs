/*
 * Finds start/reset-type cause-to-effect arrows inside one POU.
 * RungCausalExtractor.iterCausalPairs walks the rungs and calls a recorder for each source, target
 * and evidence triple it reports. The recorder resolves both bit names and looks up each name's
 * station through a cache that lives for one extraction. It keeps a pair only when both stations
 * exist and differ, with confidence set to 0.9 times the smaller bit confidence. A stats variant
 * also counts pairs dropped for lacking a station. ParGroupDetector sorts And/Or operands into a
 * fixed order, so conditions that differ only in operand order become equal.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.PlcReverse.Ir;
using Melronor.PlcReverse.Classifier;

namespace Melronor.PlcReverse.Logic
{
    /// 기동·리셋류 인과 검출.
    [RequireQualifiedAccess]
    public static class StartResetDetector
    {
        /// POU 단위 StartReset→target Arrow.
        internal static Arrow[] extractPouCore(
            FSharpFunc<string, string> resolveName,
            string pouName,
            IEnumerable<Rung> rungs,
            Dictionary<string, ClassifiedBit> classified)
        {
            // The classified count only sets initial capacity. The list and dictionary grow as
            // needed.
            int n = classified.Count;
            var result = new List<Arrow>(n);
            // 이름별 `stationOf` 결과 캐시 (중복 계산 방지).
            var stationCache = new Dictionary<string, FSharpOption<string>>(n);
            // The recorder shares result and stationCache with this method, so arrows land in
            // result in the order the pairs are reported.
            RungCausalExtractor.iterCausalPairs(pouName, "StartReset", rungs, classified,
                new StartResetEdgeRecorder(resolveName, result, stationCache));
            return result.ToArray();
        }

        /// 추출 + 폐기 카운트(진단용).
        internal static Tuple<Arrow[], int> extractPouCoreWithStats(
            FSharpFunc<string, string> resolveName,
            string pouName,
            IEnumerable<Rung> rungs,
            Dictionary<string, ClassifiedBit> classified)
        {
            int n = classified.Count;
            var result = new List<Arrow>(n);
            var stationCache = new Dictionary<string, FSharpOption<string>>(n);
            // The counter sits in an FSharpRef cell, so increments made inside the recorder stay
            // visible here after the walk.
            var skipped = new FSharpRef<int>(0);
            RungCausalExtractor.iterCausalPairs(pouName, "StartReset", rungs, classified,
                new StartResetEdgeRecorderWithStats(resolveName, result, stationCache, skipped));
            // The count covers only pairs where either station is missing. Pairs dropped because
            // both bits share a station are not counted.
            return new Tuple<Arrow[], int>(result.ToArray(), skipped.contents);
        }

        public static Arrow[] extractPou(string pouName, IEnumerable<Rung> rungs, Dictionary<string, ClassifiedBit> classified)
        {
            // The identity resolver keeps each bit name exactly as it appears in the rung.
            return extractPouCore(IdentityNameResolver.Instance, pouName, rungs, classified);
        }

        private static FSharpOption<string> CachedStationOf(Dictionary<string, FSharpOption<string>> stationCache, string name)
        {
            // The cache also stores None results, so a name without a station is computed only
            // once. Keys are resolved names, so two bits that resolve alike share one entry.
            if (stationCache.TryGetValue(name, out var station))
                return station;
            station = SymbolNormalizer.stationOf(name);
            stationCache[name] = station;
            return station;
        }

        internal sealed class StartResetEdgeRecorder : OptimizedClosures.FSharpFunc<ClassifiedBit, ClassifiedBit, Evidence, Unit>
        {
            public FSharpFunc<string, string> resolveName;
            public List<Arrow> result;
            public Dictionary<string, FSharpOption<string>> stationCache;

            internal StartResetEdgeRecorder(FSharpFunc<string, string> resolveName, List<Arrow> result, Dictionary<string, FSharpOption<string>> stationCache)
            {
                this.resolveName = resolveName;
                this.result = result;
                this.stationCache = stationCache;
            }

            public override Unit Invoke(ClassifiedBit src, ClassifiedBit target, Evidence ev)
            {
                // Names are resolved before the station lookup. A null option here is F#'s None,
                // meaning no station was found.
                var srcSta = CachedStationOf(stationCache, resolveName.Invoke(src.bitText));
                var dstSta = CachedStationOf(stationCache, resolveName.Invoke(target.bitText));
                // Only cross-station pairs become arrows. If source and target both map to the
                // same station, the pair is dropped silently.
                if (srcSta != null && dstSta != null && !string.Equals(srcSta.Value, dstSta.Value))
                {
                    // The arrow's confidence is the smaller bit confidence cut by 10%. For
                    // example, 0.8 and 0.6 give 0.6 × 0.9 = 0.54.
                    result.Add(new Arrow(src, target, EdgeKind.StartReset, ev, Math.Min(src.confidenceValue, target.confidenceValue) * 0.9));
                }
                // Null is the F# unit value this closure type must return.
                return null;
            }
        }

        internal sealed class StartResetEdgeRecorderWithStats : OptimizedClosures.FSharpFunc<ClassifiedBit, ClassifiedBit, Evidence, Unit>
        {
            public FSharpFunc<string, string> resolveName;
            public List<Arrow> result;
            public Dictionary<string, FSharpOption<string>> stationCache;
            public FSharpRef<int> skipped;

            internal StartResetEdgeRecorderWithStats(FSharpFunc<string, string> resolveName, List<Arrow> result, Dictionary<string, FSharpOption<string>> stationCache, FSharpRef<int> skipped)
            {
                this.resolveName = resolveName;
                this.result = result;
                this.stationCache = stationCache;
                this.skipped = skipped;
            }

            public override Unit Invoke(ClassifiedBit src, ClassifiedBit target, Evidence ev)
            {
                var srcSta = CachedStationOf(stationCache, resolveName.Invoke(src.bitText));
                var dstSta = CachedStationOf(stationCache, resolveName.Invoke(target.bitText));
                // With both stations present the pair is done, and it adds an arrow only if the
                // stations differ. The counter is bumped only when a station is missing.
                if (srcSta != null && dstSta != null)
                {
                    if (!string.Equals(srcSta.Value, dstSta.Value))
                    {
                        result.Add(new Arrow(src, target, EdgeKind.StartReset, ev, Math.Min(src.confidenceValue, target.confidenceValue) * 0.9));
                    }
                    return null;
                }
                skipped.contents = skipped.contents + 1;
                return null;
            }
        }

        internal sealed class IdentityNameResolver : FSharpFunc<string, string>
        {
            internal static readonly IdentityNameResolver Instance = new IdentityNameResolver();

            internal IdentityNameResolver()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }
    }

    [RequireQualifiedAccess]
    public static class ParGroupDetector
    {
        internal const int parGroupMaxSize = 8;

        /// And/Or 피연산자를 정규 문자열 기준으로 정렬(교환 재배치 불변).
        internal static CoilCondition CanonicalizeCondition(int depth, CoilCondition c)
        {
            // Recursion stops past depth 200, and that subtree is returned unchanged. Very deep
            // parts keep their original operand order, so two such conditions may still differ
            // only by order.
            if (depth > 200)
                return c;
            switch (c)
            {
                case CoilCondition.And andCond:
                    // Commuted forms become identical: Or(B, A) and Or(A, B) both produce their
                    // operands ordered by ordinal key.
                    return CoilCondition.NewAnd(SortedOperands(depth, andCond.operands, keys => new KeyOrdinalComparer(keys)));
                case CoilCondition.Or orCond:
                    return CoilCondition.NewOr(SortedOperands(depth, orCond.operands, keys => new SecondKeyOrdinalComparer(keys)));
                case CoilCondition.Not notCond:
                    // Not keeps its single operand. Only the operand's inner And/Or nodes get
                    // reordered.
                    return CoilCondition.NewNot(CanonicalizeCondition(depth + 1, notCond.operand));
                default:
                    return c;
            }
        }

        private static CoilCondition[] SortedOperands(
            int depth,
            CoilCondition[] operands,
            Func<string[], OptimizedClosures.FSharpFunc<int, int, int>> makeComparer)
        {
            // Children are put in order first, so each key reflects the child's ordered form.
            // Without this, And(Or(B,A), C) and And(Or(A,B), C) would produce different keys.
            var ops2 = new CoilCondition[operands.Length];
            for (int i = 0; i < operands.Length; i++)
                ops2[i] = CanonicalizeCondition(depth + 1, operands[i]);
            var keys = new string[ops2.Length];
            for (int i = 0; i < ops2.Length; i++)
                keys[i] = CoilConditionModule.toSt(ops2[i]);
            // Sorting an index array means each key is rendered once. The comparer then reads keys
            // by index instead of re-rendering operands on every comparison.
            var idx = new int[ops2.Length];
            for (int i = 0; i < idx.Length; i++)
                idx[i] = i;
            // The comparer factory receives the finished key array, so the comparer sees the same
            // keys that the index sort uses.
            ArrayModule.SortInPlaceWith<int>(makeComparer(keys), idx);
            var sorted = new CoilCondition[ops2.Length];
            for (int i = 0; i < sorted.Length; i++)
                sorted[i] = ops2[idx[i]];
            return sorted;
        }

        internal sealed class KeyOrdinalComparer : OptimizedClosures.FSharpFunc<int, int, int>
        {
            public string[] keys;

            internal KeyOrdinalComparer(string[] keys)
            {
                this.keys = keys;
            }

            public override int Invoke(int i, int j)
            {
                // Keys are compared by raw character codes, so the order is the same on every
                // culture setting.
                return string.CompareOrdinal(keys[i], keys[j]);
            }
        }

        internal sealed class SecondKeyOrdinalComparer : OptimizedClosures.FSharpFunc<int, int, int>
        {
            public string[] keys;

            internal SecondKeyOrdinalComparer(string[] keys)
            {
                this.keys = keys;
            }

            public override int Invoke(int i, int j)
            {
                // This comparer gives the same ordinal order, applied to the Or operands.
                return string.CompareOrdinal(keys[i], keys[j]);
            }
        }

        internal sealed class CoilConditionDepthMapper : OptimizedClosures.FSharpFunc<int, CoilCondition, CoilCondition>
        {
            internal static readonly CoilConditionDepthMapper Instance = new CoilConditionDepthMapper();

            internal CoilConditionDepthMapper()
            {
            }

            /// <summary>
            /// This wraps CanonicalizeCondition as a two-argument F# function, taking the depth and
            /// then the condition.
            /// </summary>
            public override CoilCondition Invoke(int depth, CoilCondition c)
            {
                return CanonicalizeCondition(depth, c);
            }
        }
    }
}
