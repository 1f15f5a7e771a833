/*
 * Tells whether two arrows join the same source and the same target bit by ordinal, case-sensitive
 * bit text, so a reversed arrow does not count as equal; kind, evidence and confidence are
 * ignored.
 */
namespace Melronor.PlcReverse.Logic {
  using Microsoft.FSharp.Core;

  /// <summary>
  /// 에지(Arrow) 모듈 상등성 헬퍼
  /// </summary>
  [RequireQualifiedAccess]
  public static class ArrowModule {
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    public static bool sameEndpoints(Arrow a, Arrow b) {
      if (string.Equals(a.SourceBit.bitText, b.SourceBit.bitText)) {
        return string.Equals(a.TargetBit.bitText, b.TargetBit.bitText);
      }
      return false;
    }
  }
}
