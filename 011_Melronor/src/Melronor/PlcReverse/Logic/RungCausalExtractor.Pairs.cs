namespace Melronor.PlcReverse.Logic {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Melronor.PlcReverse.Classifier;
  using Melronor.PlcReverse.Ir;
  using Microsoft.FSharp.Core;

  public static partial class RungCausalExtractor {
    /// <summary>
    /// 각 코일 렁에서 (원인 비트, 코일 비트) 쌍을 찾아 edge 에 넘깁니다. 원인은 코일을 켜는 쪽의
    /// 리프(collectPositiveCausalVars)이며, 타이머/카운터 접점은 대응 코일 키로 바꿔 찾습니다.
    /// 분류되지 않은 비트와 자기 자신은 건너뜁니다. 이름은 ordinal 순으로 넘겨 결과가 일정합니다.
    /// Evidence 는 (POU, 렁 번호 0부터, source).
    /// </summary>
    internal static void iterCausalPairs(
      string pouName,
      string source,
      IEnumerable<Rung> rungs,
      Dictionary<string, ClassifiedBit> classified,
      FSharpFunc<ClassifiedBit, FSharpFunc<ClassifiedBit, FSharpFunc<Evidence, Unit>>> edge) {
      int rungIdx = -1;
      foreach (Rung rung in rungs) {
        rungIdx++;
        if (!(rung is Rung.CoilRung coil)) {
          continue;
        }
        ClassifiedBit target;
        if (!classified.TryGetValue(coil._bit, out target)) {
          continue;
        }
        var vars = new HashSet<string>(StringComparer.Ordinal);
        collectPositiveCausalVars(vars, coil._cond);
        foreach (string v in vars.OrderBy(x => x, StringComparer.Ordinal)) {
          ClassifiedBit src;
          if (!classified.TryGetValue(v, out src) && !classified.TryGetValue(timerContactToCoilKey(v), out src)) {
            continue;
          }
          if (string.Equals(src.bitText, target.bitText, StringComparison.Ordinal)) {
            continue;
          }
          FSharpFunc<ClassifiedBit, ClassifiedBit>.InvokeFast<Evidence, Unit>(edge, src, target, new Evidence(pouName, rungIdx, source));
        }
      }
    }
  }
}
