namespace Melronor.PlcReverse.Logic {
  using System;
  using System.Collections.Concurrent;
  using System.Text.RegularExpressions;
  using Microsoft.FSharp.Core;

  /// <summary>
  /// 접미사별 정규식 캐시 및 숫자 보존 감지
  /// </summary>
  [RequireQualifiedAccess]
  public static class SuffixRegex {
    /// <summary>
    /// 접미사별 사전 컴파일된 정규식을 캐싱합니다. 접미사는 대소문자를 구분하지 않으며,
    /// 캐시 항목이 500개를 초과하면 전량 비운 뒤 다시 채웁니다.
    /// </summary>
    internal static ConcurrentDictionary<string, Regex> cache = new ConcurrentDictionary<string, Regex>(1, 64, StringComparer.OrdinalIgnoreCase);

    internal static Regex getOrAdd(string suffix) {
      Regex hit = null;
      // The lookup runs first, so a cached pattern needs no new Regex and no size check.
      if (cache.TryGetValue(suffix, out hit)) {
        return hit;
      }
      // Once over 500 entries the whole cache is dropped, keeping memory bounded; later calls
      // rebuild the patterns they need.
      if (cache.Count > 500) {
        cache.Clear();
      }
      // The key is the suffix, compared ignoring case, and the pattern also ignores case; the lazy
      // form is not used, so a Regex may be built and then discarded when another thread adds the
      // same key first.
      return cache.GetOrAdd(suffix, new Regex("^(.+)_" + Regex.Escape(suffix) + "(\\d+)?$", RegexOptions.IgnoreCase | RegexOptions.Compiled));
    }

    /// <summary>
    /// bit 이름이 "_" + suffix(뒤따르는 숫자 허용)로 끝나면 기본명을 반환합니다.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    public static FSharpOption<string> stripSuffix(string bit, string suffix) {
      var re = getOrAdd(suffix);
      var m = re.Match(bit);
      // Group 1 is greedy but must be followed by "_" and the suffix, so for "A_ON_ON" with suffix
      // "ON" the base is "A_ON".
      return m.Success ? FSharpOption<string>.Some(m.Groups[1].Value) : null;
    }

    /// <summary>
    /// 접미사별 숫자 보존 정규식을 사용하여 기본명과 끝의 숫자 인덱스를 분리합니다.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    public static FSharpOption<Tuple<string, FSharpOption<string>>> stripSuffixWithNum(string bit, string suffix) {
      var re = getOrAdd(suffix);
      var m = re.Match(bit);
      if (m.Success) {
        string baseName = m.Groups[1].Value;
        var grp = m.Groups[2];
        FSharpOption<string> idx = null;
        if (grp.Success) {
          // Leading zeros are removed so that "_ON01" and "_ON1" give the same index "1"; an
          // all-zero number such as "00" becomes "0".
          var raw = grp.Value.TrimStart('0');
          var clean = raw == string.Empty ? "0" : raw;
          idx = FSharpOption<string>.Some(clean);
        }
        return FSharpOption<Tuple<string, FSharpOption<string>>>.Some(Tuple.Create(baseName, idx));
      }
      return null;
    }
  }
}
