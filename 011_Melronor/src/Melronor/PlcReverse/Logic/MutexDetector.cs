/*
 * Infers pairs of command bits that must not be on together and links each pair with ResetReset
 * arrows in both directions. The suffix pairs come from the tag normalizer. findPairs sorts the
 * bits by ordinal text and, for each suffix pair, matches a bit ending in the first suffix with a
 * bit ending in the second whose base name and trailing number agree, using the cached suffix
 * regexes. detectCore keeps only pairs where both bits are commands, drops repeated directed
 * arrows and writes a count to standard error.
 */
namespace Melronor.PlcReverse.Logic {
  using System;
  using System.Collections.Generic;
  using Melronor.PlcReverse.Classifier;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  /// <summary>
  /// 모순된 상태(A=1 AND B=1)를 차단하기 위해, 상호 배제 쌍을 자동으로 추론하여 ResetReset 화살표를 생성합니다.
  /// </summary>
  [RequireQualifiedAccess]
  public static partial class MutexDetector {
    /// <summary>
    /// findPairs reads each tuple as (A-side suffix, B-side suffix).
    /// </summary>
    internal static Tuple<string, string>[] pairs {
      get { return Patterns.TagNormalizer.TagTranslationPairs; }
    }

    internal static FSharpFunc<string, FSharpFunc<string, FSharpOption<string>>> stripSuffix {
      get { return StripSuffixClosure.StripSuffixInstance; }
    }

    /// <summary>
    /// Curried form of SuffixRegex.stripSuffixWithNum: given a bit name and a suffix, it yields the
    /// base name with an optional index, or None when the name does not end in that suffix.
    /// </summary>
    internal static FSharpFunc<string, FSharpFunc<string, FSharpOption<Tuple<string, FSharpOption<string>>>>> stripSuffixWithNum {
      get { return StripSuffixWithNumClosure.StripSuffixWithNumInstance; }
    }

    internal static string[] bSufs {
      get { return ArrayModule.Map(FSharpFunc<Tuple<string, string>, string>.FromConverter(p => p.Item2), pairs); }
    }

    /// <summary>
    /// A new case-insensitive set of the B-side suffixes is built on every read, so suffixes that
    /// differ only in case collapse into one entry.
    /// </summary>
    internal static HashSet<string> DedupSet {
      get { return new HashSet<string>(bSufs, StringComparer.OrdinalIgnoreCase); }
    }

    /// <summary>
    /// 통합 뮤텍스 탐지 핵심 로직
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    internal static Arrow[] detectCore(
      FSharpFunc<string, string> resolveName,
      Dictionary<string, ClassifiedBit> classified) {
      var tupledArg = findPairs(resolveName, classified.Values);
      // Each found pair yields at most two arrows, so the buffer never overflows; unused slots are
      // cut off by GetSubArray below.
      int cap = 2 * tupledArg.Length;
      // The key is the directed (source text, target text, kind). A bit pair found again, through
      // another suffix pair or a second A-side bit, adds no arrows, and the evidence of its first
      // match is kept.
      var seen = new HashSet<Tuple<string, string, EdgeKind>>(cap);
      var buf = new Arrow[cap];
      int idx = 0;

      for (var i = 0; i <= tupledArg.Length - 1; i++) {
        var tupledArg_1 = tupledArg[i];
        var pairKey = tupledArg_1.Item1;
        var b = tupledArg_1.Item3;
        var a = tupledArg_1.Item2;

        // Only command (coil) bits take part; a pair where either side is another kind adds no
        // arrows.
        if (a.bitKind.IsCommand && b.bitKind.IsCommand) {
          string srcPath = a.bitText;
          string tgtPath = b.bitText;
          // Both directions share one Evidence whose text names the pair key, e.g.
          // "Mutex(CYL2:A/B)". Confidence is fixed at 0.9.
          var ev = new Evidence("(global)", -1, "Mutex(" + pairKey + ")");

          // 1. srcPath -> tgtPath 의 ResetReset 화살표 생성
          if (seen.Add(Tuple.Create(srcPath, tgtPath, EdgeKind.ResetReset))) {
            buf[idx] = new Arrow(a, b, EdgeKind.ResetReset, ev, 0.9);
            idx = idx + 1;
          }

          // 2. tgtPath -> srcPath 의 ResetReset 화살표 생성 (대칭성 보장)
          if (seen.Add(Tuple.Create(tgtPath, srcPath, EdgeKind.ResetReset))) {
            buf[idx] = new Arrow(b, a, EdgeKind.ResetReset, ev, 0.9);
            idx = idx + 1;
          }
        }
      }
      // When no pair qualifies, the result is an empty array and nothing is logged.
      Arrow[] arr = ArrayModule.GetSubArray(buf, 0, idx);
      if (idx > 0) {
        // 진단 로그 기록
        var tupledArg_2 = (idx / 2, idx);
        FSharpFunc<int, FSharpFunc<int, string>> clo3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>((new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("[MutexDetector] 뮤텍스 쌍 %d건 발견, ResetReset 화살표 %d개")));
        FSharpFunc<int, FSharpFunc<int, string>> clo5 = clo3;
        int arg109 = tupledArg_2.Item1;
        FSharpFunc<int, string> clo7 = clo5.Invoke(arg109);
        FSharpFunc<int, string> clo9 = clo7;
        int arg209 = tupledArg_2.Item2;
        string arg31 = clo9.Invoke(arg209);
        var arg000 = Console.Error;
        arg000.WriteLine(arg31);
      }
      return arr;
    }

    /// <summary>
    /// 이름 변환 없이 뮤텍스 화살표를 탐지합니다.
    /// </summary>
    public static Arrow[] detect(Dictionary<string, ClassifiedBit> classified) {
      return detectCore(IdentityResolver.ResolveIdentityInstance, classified);
    }

    /// <summary>
    /// 테스트 하네스 호출용
    /// </summary>
    public static Tuple<string, ClassifiedBit, ClassifiedBit>[] findPairsTest(IEnumerable<ClassifiedBit> bits) {
      // Returns the raw pair list, with no command filter and no dedup, so the name matching can
      // be checked on its own.
      return findPairs(IdentityPassThrough.PassThroughInstance, bits);
    }

    public static Tuple<string, string>[] pairsTest {
      get { return pairs; }
    }

    /// <summary>
    /// Finds, for each suffix pair (A, B), the bits "X_A[n]" and "X_B[n]" that share the base name
    /// X and index n; each match yields ("X[n]:A/B", bitA, bitB). Bits are visited in ordinal order.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    internal static Tuple<string, ClassifiedBit, ClassifiedBit>[] findPairs(FSharpFunc<string, string> resolveName, IEnumerable<ClassifiedBit> bits) {
      // Sorting a copy leaves the caller's collection untouched; the ordinal order by bit text
      // decides which bit wins a shared B-side key.
      var sorted = new List<ClassifiedBit>(bits);
      sorted.Sort((x, y) => BitAddressComparer.Invoke(Tuple.Create<FSharpOption<string>, ClassifiedBit>(null, x), Tuple.Create<FSharpOption<string>, ClassifiedBit>(null, y)));
      var result = new List<Tuple<string, ClassifiedBit, ClassifiedBit>>();
      foreach (var pair in pairs) {
        // Maps a base-plus-index key to a B-side bit for this suffix pair only. Keys are compared
        // ordinally, so base names that differ only in case do not match, even though the regex
        // ignores case.
        var bSide = new Dictionary<string, ClassifiedBit>(StringComparer.Ordinal);
        foreach (var bit in sorted) {
          var m = FSharpFunc<string, string>.InvokeFast(stripSuffixWithNum, resolveName.Invoke(bit.bitText), pair.Item2);
          if (m != null) {
            // The key is the base name plus the index with its leading zeros stripped. With suffix
            // "A", "CYL_A02" gives base "CYL", index "2" and key "CYL2"; "CYL_A" gives key "CYL".
            string key = m.Value.Item1 + (m.Value.Item2 == null ? "" : m.Value.Item2.Value);
            // When several B-side bits share a key, TryAdd keeps the first one in ordinal order.
            bSide.TryAdd(key, bit);
          }
        }
        // Every A-side bit with a matching key adds a row, so "CYL_A2" and "CYL_A02" both pair
        // with the same B-side bit.
        foreach (var bit in sorted) {
          var m = FSharpFunc<string, string>.InvokeFast(stripSuffixWithNum, resolveName.Invoke(bit.bitText), pair.Item1);
          if (m != null) {
            string key = m.Value.Item1 + (m.Value.Item2 == null ? "" : m.Value.Item2.Value);
            // The reference check stops a bit whose name fits both suffixes from pairing with
            // itself.
            if (bSide.TryGetValue(key, out var other) && !ReferenceEquals(other, bit))
              result.Add(Tuple.Create(key + ":" + pair.Item1 + "/" + pair.Item2, bit, other));
          }
        }
      }
      return result.ToArray();
    }

    internal sealed class StripSuffixClosure : OptimizedClosures.FSharpFunc<string, string, FSharpOption<string>> {
      internal StripSuffixClosure() {
      }

      public override FSharpOption<string> Invoke(string bit, string suffix) {
        return SuffixRegex.stripSuffix(bit, suffix);
      }

      internal static readonly StripSuffixClosure StripSuffixInstance = new StripSuffixClosure();
    }

    internal sealed class StripSuffixWithNumClosure : OptimizedClosures.FSharpFunc<string, string, FSharpOption<Tuple<string, FSharpOption<string>>>> {
      internal StripSuffixWithNumClosure() {
      }

      public override FSharpOption<Tuple<string, FSharpOption<string>>> Invoke(string bit, string suffix) {
        return SuffixRegex.stripSuffixWithNum(bit, suffix);
      }

      internal static readonly StripSuffixWithNumClosure StripSuffixWithNumInstance = new StripSuffixWithNumClosure();
    }

    internal static class BitAddressComparer {
      internal static int Invoke(Tuple<FSharpOption<string>, ClassifiedBit> left, Tuple<FSharpOption<string>, ClassifiedBit> right) {
        ClassifiedBit leftBit = left.Item2;
        ClassifiedBit rightBit = right.Item2;
        return string.CompareOrdinal(leftBit.bitText, rightBit.bitText);
      }
    }

    internal sealed class IdentityResolver : FSharpFunc<string, string> {
      internal IdentityResolver() {
      }

      public override string Invoke(string x) {
        return x;
      }

      internal static readonly IdentityResolver ResolveIdentityInstance = new IdentityResolver();
    }

    internal sealed class IdentityPassThrough : FSharpFunc<string, string> {
      internal IdentityPassThrough() {
      }

      public override string Invoke(string x) {
        return x;
      }

      internal static readonly IdentityPassThrough PassThroughInstance = new IdentityPassThrough();
    }
  }
}
