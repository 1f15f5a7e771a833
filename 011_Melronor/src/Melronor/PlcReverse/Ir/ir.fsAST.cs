/*
 * Boolean coil conditions are analysed, simplified, rendered as text and searched for variable
 * names here, alongside small helpers that order conditions, turn PLC addresses into text and map
 * IEC elementary types to names, bit widths and value specs. Each recursive walk over a
 * CoilCondition tree starts through a public wrapper at depth 0, passes depth + 1 to every child,
 * and stops past depth 200 with a fixed fallback instead of descending further. simplify relies on
 * isAlwaysTrue and isAlwaysFalse to drop neutral operands and to detect absorbing ones, and those
 * two call each other through Not nodes. The PlcAddress and IecType helpers are plain switches on
 * the union tag, and PlcAddressModule.value hands out one cached function object.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Aas;
using System.Collections.Concurrent;

namespace Melronor.PlcReverse.Ir {
  /// <summary>
  /// 継板ツ妨AND/OR/NOT板ヲ惷夛ｿｽ・舌クツゾ慊鳴・ｽ・ｶ・ｯ隶主ｼ取・｡・ｨ・冀ツ敕つ鳶会ｿｽ・ｽ・｢髦門ｼ包ｿｽ・・ｽ・ｶ・ｷ
  /// 隲幢ｽｳ雜｣譎・ｿｽ・ｶ・｣繝ｻ・ｽ・ｽ`AlwaysTrue`) / `AlwaysFalse`) 隰有・・ｽ闌ｨ・ｼ・ｻ・・按鬮ｯ・・ｽ超・・・邵ｺ・・ｽ・・・鬮｣・ｾ・ｼ・ｽ・・ｽ・ｨ・昴・邵ｺ・・ｽ・・・陷ag繝ｻ・夲ｽｦ・ｱ繝ｻ・ｳ・懶ｿｽ・ｽ・ｽ
  /// 遶企亭・夲ｽｦ・ｱ郢晢ｿｽ・ｽ・ｼ邵ｺ・｣陷ｷ・ｿ・・隶千筮・ｽ・ｭ繝ｻ・ｽ・ｽ・・
  /// </summary>
  [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class CoilConditionModule
  {
    /// <summary>
    /// Decides from structure alone whether c is true for every input: the TRUE constant, an And
    /// whose operands all qualify (an empty And counts as true), or a Not of something
    /// isAlwaysFalseD accepts. Anything else, including Var, Or and Raw, gives false, so false
    /// means only "not proven true". Example: And[TRUE, Not(FALSE)] makes ForAll check TRUE (true)
    /// and Not(FALSE) through isAlwaysFalseD(FALSE) (true), so the result is true.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static bool isAlwaysTrueD(int depth, CoilCondition c)
    {
      while (true)
      {
        // Depth guard: past 200 nested levels the answer is "not provably true" rather than
        // another level of recursion, which keeps the result conservative.
        if (depth > 200)
        {
          return false;
        }
        switch (c.Tag)
        {
          case 2:
            {
              return true;
            }
          case 4:
            {
              CoilCondition.And and = (CoilCondition.And)(object)c;
              CoilCondition[] operands = and._operands;
              // And[] is the identity of conjunction, so it is always true.
              if ((operands != null) && (operands.Length == 0))
              {
                return true;
              }
              CoilCondition[] operands1 = and._operands;
              // A one-operand And means the same as its operand, so the loop continues on that
              // operand in the same frame instead of recursing, still counting one level of depth.
              if ((operands1 != null) && (operands1.Length == 1))
              {
                CoilCondition t = and._operands[0];
                int depth1 = (depth + 1) | 0;
                c = t;
                depth = depth1;
                continue;
              }
              CoilCondition[] operands2 = and._operands;
              int depth2 = (depth + 1) | 0;
              // With two or more operands every one must be provably true; AlwaysTrueFilter
              // carries depth + 1 so each operand check keeps counting toward the same 200 limit.
              return ArrayModule.ForAll<CoilCondition>(new CoilConditionModule.AlwaysTrueFilter(depth2), operands2);
            }
          case 6:
            {
              CoilCondition.Not @not = (CoilCondition.Not)(object)c;
              CoilCondition operand = @not._operand;
              // Not x is always true exactly when x is always false, so the check moves to the
              // mirror function one level deeper.
              return CoilConditionModule.isAlwaysFalseD((depth + 1) | 0, operand);
            }
          default:
            {
              return false;
            }
        }
      }
    }

    /// <summary>
    /// Mirror of isAlwaysTrueD with And/TRUE and Or/FALSE swapped: FALSE, an Or whose operands are
    /// all provably false (the empty Or included), or a Not of a provably true condition. Other
    /// cases, and depth over 200, give false, meaning only "not proven false". Example: Or[FALSE,
    /// Or[]] has both operands pass, so the result is true.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static bool isAlwaysFalseD(int depth, CoilCondition c)
    {
      while (true)
      {
        if (depth > 200)
        {
          return false;
        }
        switch (c.Tag)
        {
          case 3:
            {
              return true;
            }
          case 5:
            {
              CoilCondition.Or or = (CoilCondition.Or)(object)c;
              CoilCondition[] operands = or._operands;
              if ((operands != null) && (operands.Length == 0))
              {
                return true;
              }
              CoilCondition[] operands1 = or._operands;
              // A single-operand Or collapses to its operand; the loop continues on it with depth
              // increased by one.
              if ((operands1 != null) && (operands1.Length == 1))
              {
                CoilCondition t = or._operands[0];
                int depth1 = (depth + 1) | 0;
                c = t;
                depth = depth1;
                continue;
              }
              CoilCondition[] operands2 = or._operands;
              int depth2 = (depth + 1) | 0;
              // Every operand must be provably false, each checked at depth + 1 through
              // AlwaysFalseFilter.
              return ArrayModule.ForAll<CoilCondition>(new CoilConditionModule.AlwaysFalseFilter(depth2), operands2);
            }
          case 6:
            {
              CoilCondition.Not @not = (CoilCondition.Not)(object)c;
              CoilCondition operand = @not._operand;
              return CoilConditionModule.isAlwaysTrueD((depth + 1) | 0, operand);
            }
          default:
            {
              return false;
            }
        }
      }
    }

    /// <summary>
    /// Rewrites c bottom-up into an equivalent, smaller condition. And and Or drop operands that
    /// are neutral for them (TRUE inside And, FALSE inside Or), splice in nested operands of the
    /// same kind, collapse to the single remaining operand, and turn into the absorbing constant
    /// when one remains in the list. Not folds constants and removes double negation. Any other
    /// case comes back as the same object, and past depth 200 the subtree is returned untouched.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static CoilCondition simplifyD(int depth, CoilCondition c)
    {
      while (true)
      {
        if (depth > 200)
        {
          // Depth guard: a deeper subtree is left exactly as it is rather than partly simplified.
          return c;
        }
        switch (c.Tag)
        {
          case 4:
            {
              CoilCondition.And and = (CoilCondition.And)(object)c;
              CoilCondition[] operands = and._operands;
              if ((operands != null) && (operands.Length == 0))
              {
                // An empty conjunction is true.
                return CoilCondition.AlwaysTrue;
              }
              CoilCondition[] operands1 = and._operands;
              if ((operands1 != null) && (operands1.Length == 1))
              {
                CoilCondition t = and._operands[0];
                int depth1 = (depth + 1) | 0;
                c = t;
                depth = depth1;
                continue;
              }
              CoilCondition[] operands2 = and._operands;
              // flattenList gathers the simplified operands in their original order. The capacity
              // is only a starting size, because splicing in nested Ands can add more items.
              List<CoilCondition> flattenList = new List<CoilCondition>(operands2.Length);
              int i_mut = 0;
              while (true)
              {
                int i = i_mut;
                int count = operands2.Length;
                if (i < count)
                {
                  CoilCondition t_1 = operands2[i];
                  // Each operand is simplified first, so an And it returns is already flat and
                  // free of neutral operands at its own level.
                  CoilCondition d = CoilConditionModule.simplifyD((depth + 1) | 0, t_1);
                  // A simplified operand that is itself an And has its operands spliced in: And[a,
                  // And[b, c]] becomes the list [a, b, c]. The spliced operands are screened for
                  // TRUE once more before they are added.
                  if (d.Tag == 4)
                  {
                    CoilCondition.And and1 = (CoilCondition.And)(object)d;
                    CoilCondition[] operands3 = and1._operands;
                    int operandsLength = operands3.Length;
                    int i_1_mut = 0;
                    while (true)
                    {
                      int i_1 = i_1_mut;
                      if (i_1 < operandsLength)
                      {
                        CoilCondition d_1 = operands3[i_1];
                        if (CoilConditionModule.isAlwaysTrue(d_1))
                        {
                        }
                        else
                        {
                          flattenList.Add(d_1);
                        }
                        i_1_mut = (i_1 + 1) | 0;
                        continue;
                      }
                      break;
                    }
                  }
                  else if (CoilConditionModule.isAlwaysTrue(d))
                  {
                  }
                  else
                  {
                    // Only operands that are not provably true reach this point; TRUE-like
                    // operands were skipped just above because they add nothing to a conjunction.
                    flattenList.Add(d);
                  }
                  i_mut = (i + 1) | 0;
                  continue;
                }
                break;
              }
              // The number of remaining operands decides the shape. Zero means every operand was
              // neutral, so the result is TRUE, and a single operand stands alone. Example: And[x,
              // TRUE] leaves [x] and returns x.
              int adding = flattenList.Count;
              switch (adding)
              {
                case 0:
                  {
                    return CoilCondition.AlwaysTrue;
                  }
                case 1:
                  {
                    return flattenList[0];
                  }
                default:
                  {
                    // With two or more operands, any provably false one makes the conjunction
                    // FALSE: And[x, FALSE] leaves [x, FALSE] and returns AlwaysFalse. The scan
                    // covers the whole list without stopping early and checks only the list's own
                    // items.
                    bool hasAlwaysFalse = false;
                    IEnumerator<CoilCondition> enumerator = flattenList.GetEnumerator();
                    try
                    {
                      while (enumerator.MoveNext())
                      {
                        CoilCondition t_2 = enumerator.Current;
                        if (CoilConditionModule.isAlwaysFalse(t_2))
                        {
                          hasAlwaysFalse = true;
                        }
                      }
                    }
                    finally
                    {
                      enumerator.Dispose();
                    }
                    if (hasAlwaysFalse)
                    {
                      return CoilCondition.AlwaysFalse;
                    }
                    // With no absorbing operand, the kept operands form a new And in input order
                    // with duplicates retained, so And[a, a] stays a two-operand And.
                    return CoilCondition.NewAnd(flattenList.ToArray());
                  }
              }
            }
          // Or is the dual of And: Or[] is FALSE, FALSE operands are dropped, nested Ors are
          // spliced in, and a provably true operand makes the whole Or TRUE.
          case 5:
            {
              CoilCondition.Or or = (CoilCondition.Or)(object)c;
              CoilCondition[] operands = or._operands;
              if ((operands != null) && (operands.Length == 0))
              {
                return CoilCondition.AlwaysFalse;
              }
              CoilCondition[] operands1 = or._operands;
              if ((operands1 != null) && (operands1.Length == 1))
              {
                CoilCondition t_3 = or._operands[0];
                int depth1 = (depth + 1) | 0;
                c = t_3;
                depth = depth1;
                continue;
              }
              CoilCondition[] operands2 = or._operands;
              List<CoilCondition> flattenList = new List<CoilCondition>(operands2.Length);
              int i_mut = 0;
              while (true)
              {
                int i = i_mut;
                int count = operands2.Length;
                if (i < count)
                {
                  CoilCondition t_4 = operands2[i];
                  CoilCondition d = CoilConditionModule.simplifyD((depth + 1) | 0, t_4);
                  // Traced example: Or[a, Or[b, c]] simplifies the inner Or to a two-operand Or,
                  // then splices b and c in after a, giving [a, b, c] and the text (a OR b OR c).
                  if (d.Tag == 5)
                  {
                    CoilCondition.Or or1 = (CoilCondition.Or)(object)d;
                    CoilCondition[] operands3 = or1._operands;
                    int operandsLength = operands3.Length;
                    int i_1_mut = 0;
                    while (true)
                    {
                      int i_1 = i_1_mut;
                      if (i_1 < operandsLength)
                      {
                        CoilCondition d_1 = operands3[i_1];
                        if (CoilConditionModule.isAlwaysFalse(d_1))
                        {
                        }
                        else
                        {
                          flattenList.Add(d_1);
                        }
                        i_1_mut = (i_1 + 1) | 0;
                        continue;
                      }
                      break;
                    }
                  }
                  else if (CoilConditionModule.isAlwaysFalse(d))
                  {
                  }
                  else
                  {
                    flattenList.Add(d);
                  }
                  i_mut = (i + 1) | 0;
                  continue;
                }
                break;
              }
              // Zero remaining operands means each one was provably false, so the Or is FALSE; a
              // single remaining operand is returned by itself.
              int adding_1 = flattenList.Count;
              switch (adding_1)
              {
                case 0:
                  {
                    return CoilCondition.AlwaysFalse;
                  }
                case 1:
                  {
                    return flattenList[0];
                  }
                default:
                  {
                    bool hasAlwaysTrue = false;
                    IEnumerator<CoilCondition> enumerator_1 = flattenList.GetEnumerator();
                    try
                    {
                      while (enumerator_1.MoveNext())
                      {
                        CoilCondition t_5 = enumerator_1.Current;
                        if (CoilConditionModule.isAlwaysTrue(t_5))
                        {
                          hasAlwaysTrue = true;
                        }
                      }
                    }
                    finally
                    {
                      enumerator_1.Dispose();
                    }
                    // Or[x, TRUE] reaches this point with the list [x, TRUE] and returns
                    // AlwaysTrue.
                    if (hasAlwaysTrue)
                    {
                      return CoilCondition.AlwaysTrue;
                    }
                    return CoilCondition.NewOr(flattenList.ToArray());
                  }
              }
            }
          case 6:
            {
              CoilCondition.Not @not = (CoilCondition.Not)(object)c;
              CoilCondition operand = @not._operand;
              // The operand's tag is inspected before the operand is simplified; NOT TRUE and NOT
              // FALSE fold to the opposite constant.
              switch (operand.Tag)
              {
                case 2:
                  {
                    return CoilCondition.AlwaysFalse;
                  }
                case 3:
                  {
                    return CoilCondition.AlwaysTrue;
                  }
                // Double negation: Not(Not x) continues the loop on x one level deeper, so
                // Not(Not(Not y)) ends as Not(simplify y).
                case 6:
                  {
                    CoilCondition innerOperand = ((CoilCondition.Not)(object)@not._operand)._operand;
                    int depth1_1 = (depth + 1) | 0;
                    c = innerOperand;
                    depth = depth1_1;
                    continue;
                  }
                default:
                  {
                    CoilCondition nn = @not._operand;
                    // Any other operand is simplified and wrapped in a new Not. No De Morgan
                    // rewriting is done, so Not(And[...]) stays a Not over an And.
                    return CoilCondition.NewNot(CoilConditionModule.simplifyD((depth + 1) | 0, nn));
                  }
              }
            }
          default:
            {
              // Var, NegVar, TRUE, FALSE, Rising, Falling and Raw cannot be reduced further and
              // are returned as they are.
              CoilCondition v = c;
              return v;
            }
        }
      }
    }

    /// <summary>
    /// Renders c as text: names unchanged, NegVar as NOT name, TRUE/FALSE, fully parenthesised
    /// AND/OR lists, NOT (…) around a negated subtree, R_TRIG(name)/F_TRIG(name) for edges, and Raw
    /// expressions verbatim. Example: And[a, Not(b)] gives (a AND NOT (b)).
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static string toStD(int depth, CoilCondition c)
    {
      // Past depth 200 the whole subtree prints as ..., which keeps the output finite even for
      // very deep trees.
      if (depth > 200)
      {
        return "...";
      }
      switch (c.Tag)
      {
        case 0:
          {
            CoilCondition.Var v = (CoilCondition.Var)(object)c;
            return v._name;
          }
        case 1:
          {
            CoilCondition.NegVar nv = (CoilCondition.NegVar)(object)c;
            return "NOT " + nv._name;
          }
        case 2:
          {
            return "TRUE";
          }
        case 3:
          {
            return "FALSE";
          }
        case 4:
          {
            CoilCondition.And a = (CoilCondition.And)(object)c;
            CoilCondition[] operands = a._operands;
            int n = operands.Length;
            // n * 15 is only an initial capacity, and the builder grows as needed. An empty And
            // prints as ().
            System.Text.StringBuilder sb = new System.Text.StringBuilder(n * 15);
            System.Text.StringBuilder r = sb.Append('(');
            int i_mut = 0;
            while (true)
            {
              int i = i_mut;
              int n_1 = (n - 1) | 0;
              if (i <= n_1)
              {
                System.Text.StringBuilder sb_1;
                // The separator goes before every operand except the first, so [a, b, c] yields (a
                // AND b AND c).
                if (i > 0)
                {
                  sb_1 = sb.Append(" AND ");
                }
                CoilCondition c_1 = operands[i];
                sb_1 = sb.Append(CoilConditionModule.toStD((depth + 1) | 0, c_1));
                i_mut = (i + 1) | 0;
                continue;
              }
              break;
            }
            System.Text.StringBuilder first = sb.Append(')');
            return ((object)sb).ToString();
          }
        case 5:
          {
            CoilCondition.Or o = (CoilCondition.Or)(object)c;
            CoilCondition[] operands = o._operands;
            int n = operands.Length;
            System.Text.StringBuilder sb = new System.Text.StringBuilder(n * 15);
            System.Text.StringBuilder r = sb.Append('(');
            int i_mut = 0;
            while (true)
            {
              int i = i_mut;
              int n_1 = (n - 1) | 0;
              if (i <= n_1)
              {
                System.Text.StringBuilder sb_1;
                if (i > 0)
                {
                  sb_1 = sb.Append(" OR ");
                }
                CoilCondition c_1 = operands[i];
                sb_1 = sb.Append(CoilConditionModule.toStD((depth + 1) | 0, c_1));
                i_mut = (i + 1) | 0;
                continue;
              }
              break;
            }
            System.Text.StringBuilder first = sb.Append(')');
            return ((object)sb).ToString();
          }
        case 6:
          {
            CoilCondition.Not x = (CoilCondition.Not)(object)c;
            CoilCondition inner = x._operand;
            return "NOT (" + CoilConditionModule.toStD((depth + 1) | 0, inner) + ")";
          }
        case 7:
          {
            CoilCondition.Rising r = (CoilCondition.Rising)(object)c;
            return "R_TRIG(" + r._name + ")";
          }
        case 8:
          {
            CoilCondition.Falling w = (CoilCondition.Falling)(object)c;
            return "F_TRIG(" + w._name + ")";
          }
        // Any tag not listed above is treated as Raw, and its expression text is emitted
        // unchanged.
        default:
          {
            CoilCondition.Raw raw = (CoilCondition.Raw)(object)c;
            return raw._expr;
          }
      }
    }

    /// <summary>
    /// Appends to acc every variable name the tree mentions, depth-first and left to right. Var,
    /// NegVar, Rising and Falling contribute their name, And and Or visit all operands, Not
    /// descends into its operand, and constants and Raw add nothing. Duplicates are kept: Or[a,
    /// Not(a)] appends a twice. Subtrees past depth 200 are not visited, so the list can be
    /// incomplete for very deep trees.
    /// </summary>
    internal static void CollectVariableNames(List<string> acc, int depth, CoilCondition node)
    {
      while (true)
      {
        if (depth > 200)
        {
          return;
        }
        switch (node.Tag)
        {
          case 0:
            {
              CoilCondition.Var v = (CoilCondition.Var)(object)node;
              string item = v._name;
              acc.Add(item);
              return;
            }
          case 1:
            {
              CoilCondition.NegVar nv = (CoilCondition.NegVar)(object)node;
              string item_1 = nv._name;
              acc.Add(item_1);
              return;
            }
          case 4:
            {
              CoilCondition.And a = (CoilCondition.And)(object)node;
              CoilCondition[] operands = a._operands;
              int n = operands.Length;
              int i_mut = 0;
              while (true)
              {
                int i = i_mut;
                if (i < n)
                {
                  CoilCondition c = operands[i];
                  CoilConditionModule.CollectVariableNames(acc, (depth + 1) | 0, c);
                  i_mut = (i + 1) | 0;
                  continue;
                }
                break;
              }
              return;
            }
          case 5:
            {
              CoilCondition.Or o = (CoilCondition.Or)(object)node;
              CoilCondition[] operands = o._operands;
              int n = operands.Length;
              int i_mut = 0;
              while (true)
              {
                int i = i_mut;
                if (i < n)
                {
                  CoilCondition c = operands[i];
                  CoilConditionModule.CollectVariableNames(acc, (depth + 1) | 0, c);
                  i_mut = (i + 1) | 0;
                  continue;
                }
                break;
              }
              return;
            }
          // Not carries no name of its own, so the loop moves to the operand at depth + 1 instead
          // of making a recursive call.
          case 6:
            {
              CoilCondition.Not x = (CoilCondition.Not)(object)node;
              List<string> acc_1 = acc;
              int depth_1 = (depth + 1) | 0;
              node = x._operand;
              depth = depth_1;
              acc = acc_1;
              continue;
            }
          case 7:
            {
              CoilCondition.Rising r = (CoilCondition.Rising)(object)node;
              string item_2 = r._name;
              acc.Add(item_2);
              return;
            }
          case 8:
            {
              CoilCondition.Falling w = (CoilCondition.Falling)(object)node;
              string item_3 = w._name;
              acc.Add(item_3);
              return;
            }
          default:
            {
              return;
            }
        }
      }
    }

    /// <summary>
    /// The public entry points start each depth-limited walk at depth 0.
    /// </summary>
    public static bool isAlwaysTrue(CoilCondition c) => isAlwaysTrueD(0, c);

    public static bool isAlwaysFalse(CoilCondition c) => isAlwaysFalseD(0, c);

    public static CoilCondition simplify(CoilCondition c) => simplifyD(0, c);

    public static string toSt(CoilCondition c) => toStD(0, c);

    /// <summary>
    /// Returns the text of simplify applied to Or[a, Or[b, c]]; flattening produces (a OR b OR c).
    /// </summary>
    public static string simplifyOrFlattenTest()
    {
      return toSt(simplify(CoilCondition.NewOr(new CoilCondition[] { CoilCondition.NewVar("a"), CoilCondition.NewOr(new CoilCondition[] { CoilCondition.NewVar("b"), CoilCondition.NewVar("c") }) })));
    }

    /// <summary>
    /// And[And[a, b], c] is simplified by splicing the first operand's a and b ahead of c, so the
    /// returned text is (a AND b AND c).
    /// </summary>
    public static string simplifyAndFlattenTest()
    {
      return toSt(simplify(CoilCondition.NewAnd(new CoilCondition[] { CoilCondition.NewAnd(new CoilCondition[] { CoilCondition.NewVar("a"), CoilCondition.NewVar("b") }), CoilCondition.NewVar("c") })));
    }

    /// <summary>
    /// simplify rebuilds And[a, a] as a new And that keeps both a operands. The result is whether
    /// that rebuilt value equals the input under F# generic equality, so it depends on that
    /// equality comparing contents rather than references.
    /// </summary>
    public static bool simplifyIdempotentPreservationTest()
    {
      CoilCondition original = CoilCondition.NewAnd(new CoilCondition[] { CoilCondition.NewVar("a"), CoilCondition.NewVar("a") });
      return CoilConditionModule.simplify(original).Equals(original, LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Function object that isAlwaysTrueD passes to ArrayModule.ForAll. It holds the depth reached
    /// at the parent, so each operand check continues the same depth count.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysTrueFilter : FSharpFunc<CoilCondition, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AlwaysTrueFilter(int depth)
      {
        this.depth = depth;
      }

      public override bool Invoke(CoilCondition c)
      {
        return CoilConditionModule.isAlwaysTrueD(this.depth, c);
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int depth;
    }

    /// <summary>
    /// Counterpart that isAlwaysFalseD uses for Or operands; it carries the parent's depth + 1 in
    /// the same way.
    /// </summary>
    [Serializable]
    internal sealed class AlwaysFalseFilter : FSharpFunc<CoilCondition, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AlwaysFalseFilter(int depth)
      {
        this.depth = depth;
      }

      public override bool Invoke(CoilCondition c)
      {
        return CoilConditionModule.isAlwaysFalseD(this.depth, c);
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int depth;
    }
  }
}
namespace Patterns
{
  internal static class CoilConditionSupport
  {
    internal static int CompareConditions(Melronor.PlcReverse.Ir.CoilCondition @this, Melronor.PlcReverse.Ir.CoilCondition obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      switch (@this.Tag)
      {
        case 0:
          {
            Melronor.PlcReverse.Ir.CoilCondition.Var a = (Melronor.PlcReverse.Ir.CoilCondition.Var)(object)@this;
            Melronor.PlcReverse.Ir.CoilCondition.Var other = (Melronor.PlcReverse.Ir.CoilCondition.Var)(object)obj;
            IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // Ordinal comparison looks only at character codes and ignores culture, so "B" sorts
            // before "a" because uppercase letters have lower code points.
            return string.CompareOrdinal(a._name, other._name);
          }
        case 1:
          {
            Melronor.PlcReverse.Ir.CoilCondition.NegVar a = (Melronor.PlcReverse.Ir.CoilCondition.NegVar)(object)@this;
            Melronor.PlcReverse.Ir.CoilCondition.NegVar other = (Melronor.PlcReverse.Ir.CoilCondition.NegVar)(object)obj;
            IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            return string.CompareOrdinal(a._name, other._name);
          }
        case 4:
          {
            Melronor.PlcReverse.Ir.CoilCondition.And a = (Melronor.PlcReverse.Ir.CoilCondition.And)(object)@this;
            Melronor.PlcReverse.Ir.CoilCondition.And other = (Melronor.PlcReverse.Ir.CoilCondition.And)(object)obj;
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Melronor.PlcReverse.Ir.CoilCondition[]>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, a._operands, other._operands);
          }
        case 5:
          {
            Melronor.PlcReverse.Ir.CoilCondition.Or a = (Melronor.PlcReverse.Ir.CoilCondition.Or)(object)@this;
            Melronor.PlcReverse.Ir.CoilCondition.Or other = (Melronor.PlcReverse.Ir.CoilCondition.Or)(object)obj;
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Melronor.PlcReverse.Ir.CoilCondition[]>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, a._operands, other._operands);
          }
        case 6:
          {
            Melronor.PlcReverse.Ir.CoilCondition.Not a = (Melronor.PlcReverse.Ir.CoilCondition.Not)(object)@this;
            Melronor.PlcReverse.Ir.CoilCondition.Not other = (Melronor.PlcReverse.Ir.CoilCondition.Not)(object)obj;
            IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            Melronor.PlcReverse.Ir.CoilCondition _operand = a._operand;
            Melronor.PlcReverse.Ir.CoilCondition operand = other._operand;
            // Not nodes are ordered by their operands, using the operand's own CompareTo with the
            // F# generic comparer passed along.
            return _operand.CompareTo((object)operand, genericComparer);
          }
        case 7:
          {
            Melronor.PlcReverse.Ir.CoilCondition.Rising a = (Melronor.PlcReverse.Ir.CoilCondition.Rising)(object)@this;
            Melronor.PlcReverse.Ir.CoilCondition.Rising other = (Melronor.PlcReverse.Ir.CoilCondition.Rising)(object)obj;
            IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            return string.CompareOrdinal(a._name, other._name);
          }
        case 8:
          {
            Melronor.PlcReverse.Ir.CoilCondition.Falling a = (Melronor.PlcReverse.Ir.CoilCondition.Falling)(object)@this;
            Melronor.PlcReverse.Ir.CoilCondition.Falling other = (Melronor.PlcReverse.Ir.CoilCondition.Falling)(object)obj;
            IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            return string.CompareOrdinal(a._name, other._name);
          }
        case 9:
          {
            Melronor.PlcReverse.Ir.CoilCondition.Raw a = (Melronor.PlcReverse.Ir.CoilCondition.Raw)(object)@this;
            Melronor.PlcReverse.Ir.CoilCondition.Raw other = (Melronor.PlcReverse.Ir.CoilCondition.Raw)(object)obj;
            IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            return string.CompareOrdinal(a._expr, other._expr);
          }
        // Tags 2 and 3 are the TRUE and FALSE constants, which carry no data, so two of the same
        // kind compare equal.
        default:
          {
            return 0;
          }
      }
    }

    /// <summary>
    /// Holds space, comma and semicolon, set once by the static constructor below.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly char[] Separators;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Regex ComparisonPattern;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int ReservedCounter;

    static CoilConditionSupport()
    {
      CoilConditionSupport.Separators = new char[]
      {
        ' ',
        ',',
        ';'
      };
      // Matches a whole text that starts with LD, AND or OR, continues with any letters or $, then
      // has one or two of <, >, = or !, and ends with a parenthesised part. Case is ignored, so
      // ld<>(x) matches just like LD<>(x). The Compiled option builds the matcher once for faster
      // repeated use.
      CoilConditionSupport.ComparisonPattern = new Regex("^(LD|AND|OR)[A-Z$]*[<>=!]{1,2}\\(.*\\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }
  }
}
namespace Melronor.PlcReverse.PlcCore {
  /// <summary>
  /// PLC 裔､縺擾ｿｽ・ｽ・ｿ繧ｽ・ｽ・ｽ莠包ｿｽ・ｽ・｣驛・ｽ・ｽ・ｽ縺倬劼繝ｻ・ｿ・ｽ・ｽ・ｶ邵ｺ蜷ｶ・ｽ莨懶ｽｽ・ｺ邵ｺ貅俶・邵ｺ・ｯ陋ｹ・ｹ陷ｷ闊鯉ｽｽ・ｻ郢晢ｿｽ・ｽ・ｻ驍擾ｽｦ陷ｷ閧ｲ・ｽ・ｻ隰包ｽｹ陷上・繝・ｽ・ｻ隴趣ｽｴ郢晢ｽｻ
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class PlcAddressModule
  {
    /// <summary>
    /// Exposes toString as a function value; every read returns the same cached ToStringFunction
    /// instance held in o.ad.PlcAddress.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<PlcAddress, string> value {
      get {
        return o.ad.PlcAddress.ToStringFunction;
      }
    }
    /// <summary>
    /// PLC裔､縺薙・逵ｪ蜿ｷ蟆丞・鬩怜干まChiUjevte譌ｧ陞ゅｅtrtDecod郢ｧ蜑・ｽｽ・ｽ郢晢ｽｻ
    /// PLCs1200窶零31-MDT7: I0.0, I0.1, O0.0, O0.1邵ｺ貅俶ｪ・ｽｹ郢晢ｿｽ鬩搾ｽｴ邵ｺ髦ｪ竊楢崔諛ｶ蟶晉ｸｺ・ｮ窶ｻ繝ｻInputA/OutputA邵ｺ蜉ｱﾎ劉髫ｪ・ｰ闔医・・ｽ・ｽ・ｽ闔蛹ｻ笳・匱ﾂ陜具ｽｾ郢ｧ螳夲ｿｽ・ｹ郢晢ｽｻ
    /// </summary>
    public static string toString(PlcAddress _arg1) {
      // Auto, Manual and Skipped addresses carry their text in item and return it; tags 0 and 4,
      // and any other tag, produce an empty string.
      switch (_arg1.Tag) {
        case 1: 
            return ((PlcAddress.Auto)_arg1).item;
        case 2: 
            return ((PlcAddress.Manual)_arg1).item;
        case 3: 
            return ((PlcAddress.Skipped)_arg1).item;
        default: 
            return "";
      }
    }
    /// <summary>
    /// 隴鯉ｽｦ陟・ｰｻ・ｯ・ｽ・ｽ蛟ｩ・ｦ謔ｶ繝ｻ隴ｬ鄙ｫ・ｮ・夲ｿｽ・ｽ・ｽ繝ｻ・ｽ竊楢崔諛ｶ蟶晉ｸｺ・ｧ騾・ｽｴ・｣陞ｳ蠕｡・ｽ・ｺ隴幢ｽｴ邵ｺ・ｯ false
    /// </summary>
    public static bool isAssigned(PlcAddress _arg1) {
      // Only tags 0 and 4 report false; every other tag, Skipped included, reports true.
      switch (_arg1.Tag) {
        case 0:
        case 4: 
            return false;
        default: 
            return true;
      }
    }

    /// <summary>
    /// Singleton function object wrapping toString, so callers that need an FSharpFunc share
    /// Instance instead of allocating a new one.
    /// </summary>
    [Serializable]
    internal sealed class ToStringFunction : FSharpFunc<PlcAddress, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ToStringFunction()
      {
      }

      public override string Invoke(PlcAddress _arg1)
      {
        return PlcAddressModule.toString(_arg1);
      }

      internal static readonly PlcAddressModule.ToStringFunction Instance = new PlcAddressModule.ToStringFunction();
    }
  }
}
namespace o.ad
{
  internal static class PlcAddress
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Microsoft.FSharp.Core.FSharpFunc<Melronor.PlcReverse.PlcCore.PlcAddress, string> ToStringFunction;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int InitCount;

    /// <summary>
    /// The static constructor stores the shared ToStringFunction.Instance, which
    /// PlcAddressModule.value returns.
    /// </summary>
    static PlcAddress()
    {
      PlcAddress.ToStringFunction = Melronor.PlcReverse.PlcCore.PlcAddressModule.ToStringFunction.Instance;
    }
  }
}
namespace Melronor.PlcReverse.PlcCore {
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class IecTypeModule
  {
    /// <summary>
    /// ValueSpec 縺九ｉ荵苓ｪ儕EC陷ｿ雜｣・ｰ・ｼ騾・・謖溽ｹ晢ｽｻ/// Logic 邵ｺ・ｪ邵ｺ・ｩ邵ｲ竏壹・繝ｻ繝ｻ・BOOL邵ｲ竏ｫ繝ｻ郢ｧ蜑・ｽｽ・ｽ郢晢ｽｻ
    /// </summary>
    public static IecType fromValueSpec(ValueSpec spec) {
      // ValueSpec tags 1 to 12 map in order onto BOOL, the signed SINT to LINT, the unsigned USINT
      // to ULINT, then REAL, LREAL and STRING. Tag 0 and any unlisted tag fall back to BOOL.
      switch (spec.Tag) {
        case 1: 
            return IecType.BOOL;
        case 2: 
            return IecType.SINT;
        case 3: 
            return IecType.INT;
        case 4: 
            return IecType.DINT;
        case 5: 
            return IecType.LINT;
        case 6: 
            return IecType.USINT;
        case 7: 
            return IecType.UINT;
        case 8: 
            return IecType.UDINT;
        case 9: 
            return IecType.ULINT;
        case 10: 
            return IecType.REAL;
        case 11: 
            return IecType.LREAL;
        case 12: 
            return IecType.STRING;
        default: 
            return IecType.BOOL;
      }
    }

    public static string toString(IecType _arg1) {
      // Tag 0 (BOOL) falls to the default branch, so any unlisted tag also prints BOOL. These
      // names match what tryParse accepts for BOOL through LINT.
      switch (_arg1.Tag) {
        case 1: {
            return "SINT";
          }
        case 2: {
            return "INT";
          }
        case 3: {
            return "DINT";
          }
        case 4: {
            return "LINT";
          }
        case 5: {
            return "USINT";
          }
        case 6: {
            return "UINT";
          }
        case 7: {
            return "UDINT";
          }
        case 8: {
            return "ULINT";
          }
        case 9: {
            return "REAL";
          }
        case 10: {
            return "LREAL";
          }
        case 11: {
            return "STRING";
          }
        default: {
            return "BOOL";
          }
      }
    }

    /// <summary>
    /// AUTO-RST 窶・AUTO-QRST 邵ｺ・ｧ邵ｺ貊灘現髫補摎ﾂ遶冗､よ隼邵ｺ・ｿ陟包ｽｦ郢ｧ蠕・ｽｽ・ｽ郢晢ｽｻŵ遶乗ｨ堺i_module_spec邵ｺ・ｮ隰・・繝ｻ邵ｺ・ｯ闔ｨ竏ｫ・ｮ貅伜ｹ・ｸｲ竏槭・郢ｧ・ｹ郢晢ｽｻrray[*] of BYTE 邵ｲ竏ｫ・ｳ霈披・邵ｺ・ｪ邵ｺ・ｩ郢ｧ雋・ｽｸ隧ｦ・ｼ諢ｯ・ｽ郢晢ｽｻ
    /// </summary>
    public static string toArrayElementName(IecType _arg1) {
      // Unsigned types are named by the bit-string type of the same width: USINT gives BYTE, UINT
      // gives WORD, UDINT gives DWORD and ULINT gives LWORD. Every other type keeps its toString
      // name, so INT stays INT.
      switch (_arg1.Tag) {
        case 5: {
            return "BYTE";
          }
        case 6: {
            return "WORD";
          }
        case 7: {
            return "DWORD";
          }
        case 8: {
            return "LWORD";
          }
        default: {
            return global::Melronor.PlcReverse.PlcCore.IecTypeModule.toString(_arg1);
          }
      }
    }

    /// <summary>
    /// Widths by type: SINT and USINT are 8 bits, INT and UINT 16, DINT, UDINT and REAL 32, LINT,
    /// ULINT and LREAL 64, and STRING 16; BOOL, through the default branch, is 1. Example: UDINT is
    /// tag 7, so it gives 32.
    /// </summary>
    public static int bitsOf(IecType _arg1) {
      switch (_arg1.Tag) {
        case 1:
        case 5: {
            return 8;
          }
        case 2:
        case 6: {
            return 16;
          }
        case 3:
        case 7:
        case 9: {
            return 32;
          }
        case 4:
        case 8:
        case 10: {
            return 64;
          }
        case 11: {
            return 16;
          }
        default: {
            return 1;
          }
      }
    }

    /// <summary>
    /// Parses a type name after trimming, matching case-insensitively with ordinal comparison, so "
    /// dint " gives Some DINT.
    /// </summary>
    public static FSharpOption<IecType> tryParse(string s) {
      // Null, empty or whitespace-only input gives None, which F# represents as null.
      if (string.IsNullOrWhiteSpace(s)) {
        return null;
      }
      else {
        string s_1 = s.Trim();
        if (s_1.Equals("BOOL", global::System.StringComparison.OrdinalIgnoreCase)) {
          return FSharpOption<IecType>.Some(IecType.BOOL);
        }
        else {
          if (s_1.Equals("SINT", global::System.StringComparison.OrdinalIgnoreCase)) {
            return FSharpOption<IecType>.Some(IecType.SINT);
          }
          else {
            if (s_1.Equals("INT", global::System.StringComparison.OrdinalIgnoreCase)) {
              return FSharpOption<IecType>.Some(IecType.INT);
            }
            else {
              if (s_1.Equals("DINT", global::System.StringComparison.OrdinalIgnoreCase)) {
                return FSharpOption<IecType>.Some(IecType.DINT);
              }
              else {
                if (s_1.Equals("LINT", global::System.StringComparison.OrdinalIgnoreCase)) {
                  return FSharpOption<IecType>.Some(IecType.LINT);
                }
                else {
                  // BOOL and the signed integer names are matched above; any other trimmed text
                  // goes to tryParseRest with a null second argument, and its result is returned
                  // unchanged.
                  return IecTypeModule.tryParseRest(s_1, null);
                }
              }
            }
          }
        }
      }
    }
  }
}
