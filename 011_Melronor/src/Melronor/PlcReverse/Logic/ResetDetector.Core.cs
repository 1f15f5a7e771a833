using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Logic
{
    public static partial class ResetDetector
    {
        /// POU 단위 RST→target Arrow: 코일 렁의 양성 leaf 중 (resolveName 을 거친) 이름이 리셋
        /// 패턴(RST/RESET/CLR/CLEAR 접미, 한·일 리셋 키워드)에 맞는 분류 비트를 코일로 잇는다.
        /// 같은 (원인, 코일) 쌍은 한 번만; 신뢰도는 두 비트 중 낮은 값.
        internal static Arrow[] extractPouCore(
            FSharpFunc<string, string> resolveName,
            string pouName,
            IEnumerable<Rung> rungs,
            Dictionary<string, ClassifiedBit> classified)
        {
            var result = new List<Arrow>();
            var seen = new HashSet<(string, string)>();
            int rungIdx = -1;
            foreach (Rung rung in rungs)
            {
                rungIdx++;
                if (!(rung is Rung.CoilRung coil) || !classified.TryGetValue(coil._bit, out ClassifiedBit target))
                    continue;
                var vars = new HashSet<string>(StringComparer.Ordinal);
                collectPositiveLeafVars(vars, coil._cond);
                foreach (string v in vars.OrderBy(x => x, StringComparer.Ordinal))
                {
                    string name = resolveName.Invoke(v);
                    if (!(resetSuffixRx.IsMatch(name) || resetKorJpRx.IsMatch(name)))
                        continue;
                    if (!classified.TryGetValue(v, out ClassifiedBit src) || string.Equals(src.bitText, target.bitText, StringComparison.Ordinal))
                        continue;
                    if (seen.Add((src.bitText, target.bitText)))
                    {
                        double confidence = src.confidenceValue < target.confidenceValue ? src.confidenceValue : target.confidenceValue;
                        result.Add(new Arrow(src, target, EdgeKind.Reset, new Evidence(pouName, rungIdx, "Reset"), confidence));
                    }
                }
            }
            return result.ToArray();
        }
    }
}
