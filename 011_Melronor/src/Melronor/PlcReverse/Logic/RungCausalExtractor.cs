/*
 * Turns the coil conditions of rungs into cause-and-effect data between bits. Three walkers read a
 * CoilCondition tree into a caller-supplied name set, so their results build up across calls.
 * collectLeafVars takes every leaf name regardless of polarity, while collectPositiveCausalVars
 * and CollectSignedVars keep a name by the polarity at which it appears. ResolveCoilBit and
 * timerContactToCoilKey map contact names onto coil bits. extractPou hands an ArrowCollector to
 * iterCausalPairs, and that collector turns each reported (source, target, evidence) into a Seq
 * arrow; DedupArrowCollector differs from it only in dropping repeated directed pairs.
 */
namespace Melronor.PlcReverse.Logic {
  using System;
  using System.Collections.Generic;
  using Melronor.PlcReverse.Classifier;
  using Melronor.PlcReverse.Ir;
  using Microsoft.FSharp.Core;

  /// <summary>
  /// Rung 단위 인과 관계 추출기
  /// </summary>
  [RequireQualifiedAccess]
  public static partial class RungCausalExtractor {
    /// <summary>
    /// CoilCondition 트리를 스택으로 순회하며 리프 변수 이름을 수집합니다.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    internal static void collectLeafVars(HashSet<string> acc, CoilCondition cond) {
      // This is an iterative depth-first walk with an explicit stack: operands are pushed rather
      // than recursed into, so a deep tree does not grow the call stack. Polarity is ignored, so
      // And[Var X, Not(NegVar Y), Or[Rising Z]] gives {X, Y, Z}.
      var stk = new Stack<CoilCondition>(8);
      stk.Push(cond);
      while (stk.Count > 0) {
        var cur = stk.Pop();
        string nm;
        switch (cur) {
          case CoilCondition.NegVar negVar: {
            nm = negVar._name;
            break;
          }
          case CoilCondition.Rising rising: {
            nm = rising._name;
            break;
          }
          case CoilCondition.Falling falling: {
            nm = falling._name;
            break;
          }
          case CoilCondition.Var varCond: {
            nm = varCond._name;
            break;
          }
          case CoilCondition.Or orCond: {
            var arr2 = orCond._operands;
            int i_1 = 0;
            while (i_1 < arr2.Length) {
              var op_1 = arr2[i_1];
              stk.Push(op_1);
              i_1 = i_1 + 1;
            }
            continue;
          }
          case CoilCondition.And andCond: {
            var arr2 = andCond._operands;
            int i_1 = 0;
            while (i_1 < arr2.Length) {
              var op_1 = arr2[i_1];
              stk.Push(op_1);
              i_1 = i_1 + 1;
            }
            continue;
          }
          case CoilCondition.Not notCond: {
            var op = notCond._operand;
            stk.Push(op);
            continue;
          }
          default:
            // 그 밖의 조건은 스킵
            continue;
        }
        bool added = acc.Add(nm);
      }
    }

    /// <summary>
    /// 극성을 추적하며 변수 이름을 수집합니다. 긍정 극성에서는 Var/Rising, 부정 극성에서는 NegVar/Falling 이름을 추가합니다.
    /// NOT 연산은 극성을 반전시키며, 그 외의 연산자는 극성을 그대로 하향 전파합니다.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    internal static void collectPositiveCausalVars(HashSet<string> acc, CoilCondition cond) {
      // Each stack entry carries a node and the polarity in force at that node, starting positive
      // at the root. Example: in Not(And[Var A, NegVar B]) the Not flips to negative and the And
      // passes negative on, so A is skipped and B is added, giving {B}.
      var stk = new Stack<Tuple<CoilCondition, bool>>(8);
      stk.Push(Tuple.Create(cond, true));
      while (stk.Count > 0) {
        var matchValue = stk.Pop();
        bool pos = matchValue.Item2;
        var e = matchValue.Item1;
        string nm;
        switch (e) {
          case CoilCondition.NegVar negVar: {
            nm = negVar._name;
            if (!pos) {
              bool added_1 = acc.Add(nm);
            }
            continue;
          }
          case CoilCondition.Rising rising: {
            nm = rising._name;
            break;
          }
          case CoilCondition.Falling falling: {
            nm = falling._name;
            if (!pos) {
              bool added_2 = acc.Add(nm);
            }
            continue;
          }
          case CoilCondition.Var varCond: {
            nm = varCond._name;
            break;
          }
          case CoilCondition.Or orCond: {
            var arr2 = orCond._operands;
            int i_1 = 0;
            while (i_1 < arr2.Length) {
              var op_1 = arr2[i_1];
              stk.Push(Tuple.Create(op_1, pos));
              i_1 = i_1 + 1;
            }
            continue;
          }
          case CoilCondition.And andCond: {
            var arr2 = andCond._operands;
            int i_1 = 0;
            while (i_1 < arr2.Length) {
              var op_1 = arr2[i_1];
              stk.Push(Tuple.Create(op_1, pos));
              i_1 = i_1 + 1;
            }
            continue;
          }
          case CoilCondition.Not notCond: {
            var op = notCond._operand;
            stk.Push(Tuple.Create(op, !pos));
            continue;
          }
          default:
            // 그 밖의 조건은 스킵
            continue;
        }
        // Only Var and Rising fall through to this line, so they are added only under positive
        // polarity.
        bool added = pos ? acc.Add(nm) : false;
      }
    }

    /// <summary>
    /// 극성을 재귀적으로 추적하며, 긍정 극성의 NegVar와 부정 극성의 Var 이름을 수집합니다.
    /// AND는 긍정 극성에서만, OR는 부정 극성에서만 하위 조건으로 내려갑니다.
    /// </summary>
    internal static void CollectSignedVars(HashSet<string> acc, bool positive, CoilCondition c) {
      // A Not is handled by looping with the polarity flipped rather than by recursing; And and Or
      // recurse once per operand. Rising, Falling and other nodes add nothing at either polarity.
      // Example: Not(Or[Var A, NegVar B]) from positive flips to negative, the Or then descends, A
      // is added and B is not, giving {A}.
      while (true) {
        switch (c) {
          case CoilCondition.Var varCond: {
            if (!positive) {
              bool added = acc.Add(varCond._name);
            }
            return;
          }
          case CoilCondition.NegVar negVar: {
            if (positive) {
              bool added = acc.Add(negVar._name);
            }
            return;
          }
          case CoilCondition.Not notCond: {
            c = notCond._operand;
            positive = !positive;
            continue;
          }
          case CoilCondition.And andCond: {
            if (positive) {
              var ops = andCond._operands;
              for (int i = 0; i < ops.Length; i++) {
                CollectSignedVars(acc, true, ops[i]);
              }
            }
            // An And met under negative polarity is dropped whole, with everything beneath it; the
            // same holds for an Or under positive polarity.
            return;
          }
          case CoilCondition.Or orCond: {
            if (!positive) {
              var ops = orCond._operands;
              for (int i = 0; i < ops.Length; i++) {
                CollectSignedVars(acc, false, ops[i]);
              }
            }
            return;
          }
          default:
            return;
        }
      }
    }

    /// <summary>
    /// 원시 비트 이름을 코일 비트 집합에서 찾거나, 변환된 심볼 이름에 대응하는 비트 목록의 첫 항목으로 매칭합니다.
    /// </summary>
    internal static FSharpOption<string> ResolveCoilBit(
      FSharpFunc<string, string> resolveName,
      HashSet<string> coilBits,
      Dictionary<string, List<string>> bitsBySym,
      string raw) {
      // An exact match in the coil set wins before any name rvelteria is tried.
      if (coilBits.Contains(raw)) {
        return FSharpOption<string>.Some(raw);
      }
      List<string> lst = null;
      // resolveName runs only after the exact check misses, and an empty list counts as no match.
      // Example: if raw "X1" is not a coil, resolveName gives "S" and bitsBySym["S"] is ["Y1",
      // "Y2"], the result is Some "Y1".
      bool matched = bitsBySym.TryGetValue(resolveName.Invoke(raw), out lst) && lst.Count > 0;
      if (matched) {
        return FSharpOption<string>.Some(lst[0]);
      } else {
        return FSharpOption<string>.None;
      }
    }

    /// <summary>
    /// 단일 POU를 순회하며 규칙 단위 인과 관계(RungCausal) 화살표 목록을 추출합니다.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1, 1 })]
    public static Arrow[] extractPou(string pouName, IEnumerable<Rung> rungs, Dictionary<string, ClassifiedBit> classified) {
      var result = new List<Arrow>(classified.Count);
      // This collector keeps repeated pairs and adds one Seq arrow per report, in the order
      // iterCausalPairs gives them.
      FSharpFunc<ClassifiedBit, FSharpFunc<ClassifiedBit, FSharpFunc<Evidence, Unit>>> edge = new ArrowCollector(result);
      iterCausalPairs(pouName, "RungCausal", rungs, classified, edge);
      return result.ToArray();
    }

    /// <summary>
    /// 타이머/카운터 접점 이름(STS, LTS, TS, CS)을 대응하는 코일 키(STC, LTC, TC, CC)로 바꿉니다.
    /// </summary>
    internal static string timerContactToCoilKey(string s) {
      // The order of checks needs no special care, because "STS" and "LTS" do not start with "TS".
      // Only the prefix is checked, so "TS12" becomes "TC12" and "STS5" becomes "STC5", while any
      // other name, such as "TC3", comes back unchanged.
      if (s.StartsWith("STS")) {
        return "STC" + s.Substring(3);
      }
      if (s.StartsWith("LTS")) {
        return "LTC" + s.Substring(3);
      }
      if (s.StartsWith("TS")) {
        return "TC" + s.Substring(2);
      }
      if (s.StartsWith("CS")) {
        return "CC" + s.Substring(2);
      }
      return s;
    }

    /// <summary>
    /// Curried ordinal comparison by UTF-16 code units, so "B" sorts before "a".
    /// </summary>
    internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int> {
      internal OrdinalStringComparer() {
      }

      public override int Invoke(string a, string b) {
        return string.CompareOrdinal(a, b);
      }

      internal static readonly OrdinalStringComparer OrdinalCompareInstance = new OrdinalStringComparer();
    }

    internal sealed class ArrowCollector : OptimizedClosures.FSharpFunc<ClassifiedBit, ClassifiedBit, Evidence, Unit> {
      public List<Arrow> result;

      internal ArrowCollector(List<Arrow> result) {
        this.result = result;
      }

      public override Unit Invoke(ClassifiedBit src, ClassifiedBit target, Evidence ev) {
        // Confidence is the lower of the two bits' values: 0.8 and 0.6 give 0.6.
        double confidence = src.confidenceValue < target.confidenceValue ? src.confidenceValue : target.confidenceValue;
        result.Add(new Arrow(src, target, EdgeKind.Seq, ev, confidence));
        // Null is the runtime value of F# unit.
        return null;
      }
    }

    internal sealed class DedupArrowCollector : OptimizedClosures.FSharpFunc<ClassifiedBit, ClassifiedBit, Evidence, Unit> {
      /// <summary>
      /// Holds the directed (source text, target text, Seq) keys already emitted; a set passed to
      /// several collectors removes duplicates across all of them.
      /// </summary>
      public HashSet<(string, string, EdgeKind)> seen;
      public List<Arrow> result;

      internal DedupArrowCollector(HashSet<(string, string, EdgeKind)> seen, List<Arrow> result) {
        this.seen = seen;
        this.result = result;
      }

      public override Unit Invoke(ClassifiedBit src, ClassifiedBit target, Evidence ev) {
        double confidence = src.confidenceValue < target.confidenceValue ? src.confidenceValue : target.confidenceValue;
        // A repeat of an emitted pair is ignored, so the evidence and confidence from the first
        // call stand.
        if (seen.Add((src.bitText, target.bitText, EdgeKind.Seq))) {
          result.Add(new Arrow(src, target, EdgeKind.Seq, ev, confidence));
        }
        return null;
      }
    }

    /// <summary>
    /// Performs the same ordinal comparison as OrdinalStringComparer, held as its own singleton.
    /// </summary>
    internal sealed class OrdinalStringComparerAlt : OptimizedClosures.FSharpFunc<string, string, int> {
      internal OrdinalStringComparerAlt() {
      }

      public override int Invoke(string a, string b) {
        return string.CompareOrdinal(a, b);
      }

      internal static readonly OrdinalStringComparerAlt OrdinalCompareAltInstance = new OrdinalStringComparerAlt();
    }
  }
}
