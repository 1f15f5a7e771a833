/*
 * Helpers for turning a typed control project into PLC code: a one-step widening of a reached set
 * of work ids, Boolean expression builders that fold literals and duplicate operands, a rewrite of
 * REAL equality into a tolerance test, and conversions from scalar kinds and values to PLC type
 * names, initial-value text and literal expressions. Boolean lists are joined by PairwiseCombine
 * and reduceBalanced, which halve the list on each pass so the resulting tree stays shallow, while
 * sAndAll and sOrAll supply the identity for empty input. String values never appear as text:
 * formatInitial and scalarExprOfValue both replace them with their id from the StringInternTable,
 * or 0 when the string is absent. The remaining helpers order and hash SymEntry records field by
 * field, list the dotted prefixes of a name, and turn raw names into PLC identifiers while
 * reporting whether invalid characters or doubled underscores were met.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Widens a reached set of ids. It adds the mutex partners and the passive
    /// system resource peers of every reached work. For each edge group with a
    /// reached source, it also adds every target that is not an exit role.
    /// Explicit reset groups count only when they are token resets that are not
    /// self cycles. Only ids of declared works are kept in the result.
    /// </summary>
    internal static FSharpSet<string> ExpandReachableSet(
      ControlProjectIr ir,
      FSharpSet<string> reach,
      Unit unitVar
    )
    {
      // acc collects additions, but every membership test below reads the original reach, so the
      // widening is a single hop: a work added here is not expanded again in this call, and
      // repeating the call until the set stops growing gives the closure.
      var acc = new HashSet<string>(reach, StringComparer.Ordinal);
      foreach (var mut in ir.Mutexes)
      {
        // Mutex pairs are symmetric, so reaching either side pulls in the other.
        if (reach.Contains(mut.Left))
          acc.Add(mut.Right);
        if (reach.Contains(mut.Right))
          acc.Add(mut.Left);
      }
      foreach (var work in ir.Works)
      {
        if (reach.Contains(work.Id))
        {
          // peers(ir, id) yields works linked to this one through a passive system resource, and
          // their ids are added.
          foreach (var workPeer in PassiveSystemResources.peers(ir, work.Id))
            acc.Add(workPeer.Id);
        }
      }
      foreach (var group in ir.Edges)
      {
        // Groups that are not explicit resets always count; an explicit reset group counts only
        // when its op is TokenReset and it is not a self cycle, so other explicit resets never
        // widen reach.
        if (
          (!group.IsExplicitReset)
          || (
            group.Op.Equals(CausalOp.TokenReset, LanguagePrimitives.GenericEqualityComparer)
            && (!group.IsSelfCycle)
          )
        )
        {
          // One reached source is enough to open the whole group.
          var sourceOpens = System.Linq.Enumerable.Any(
            group.Sources,
            item => reach.Contains(item.Ref)
          );
          if (sourceOpens)
          {
            foreach (var item in group.Targets)
            {
              // Exit-role targets are skipped; every other target ref is added whether or not it
              // names a declared work, because the final filter removes non-works.
              if (
                !item.Role.Equals(
                  EndpointRole.ExitRole,
                  LanguagePrimitives.GenericEqualityComparer
                )
              )
                acc.Add(item.Ref);
            }
          }
        }
      }
      // Filtering through ir.Works drops any id that is not a declared work id, including ids that
      // came from the input reach, so an edge target naming a non-work endpoint never reaches the
      // result.
      var extra = System.Linq.Enumerable
        .ToList(
          System.Linq.Enumerable.Select(
            System.Linq.Enumerable.Where(ir.Works, w => acc.Contains(w.Id)),
            w => w.Id
          )
        );
      return new FSharpSet<string>(extra);
    }

    /// <summary>
    /// Declared generic so it can stand wherever a value of any type is expected; it always throws,
    /// prefixing the message with PLC_PROGRAM_UNSUPPORTED.
    /// </summary>
    internal static T fail<T>(string msg)
    {
      var message = "PLC_PROGRAM_UNSUPPORTED: " + msg;
      throw new InvalidOperationException(message);
    }

    // REAL-EQ-TOL-1: REAL equality compares in LREAL with the runtime's absolute tolerance
    // (1e-6, as RtOpCode.RealEq does): ABS(a - b) <= 1e-6. REAL operands are widened with
    // REAL_TO_LREAL. Inequality is the exact complement, so a NaN operand makes it true.
    internal static ScalarExpression lowerRealEquality(bool isEq, ScalarExpression leftExpr, ScalarExpression rightExpr)
    {
      // Only operands whose inferred kind is REAL are widened; LREAL, integer and failed
      // inferences pass through unchanged.
      static ScalarExpression toLRealOperand(ScalarExpression expression)
      {
        var kind = TypedInput.inferExecutionKind("ds2/v2", expression);
        return (kind.IsOk && kind.ResultValue.IsRealKind) ? ScalarExpression.NewScalarUnary("REAL_TO_LREAL", expression) : expression;
      }
      // Example: a = 1.0 and b = 1.0000005 give ABS(a - b) = 5e-7, which is <= 1e-6, so == yields
      // TRUE and != yields FALSE.
      var diff = ScalarExpression.NewScalarBinary("-", toLRealOperand(leftExpr), toLRealOperand(rightExpr));
      var within = ScalarExpression.NewScalarBinary(
        "<=",
        ScalarExpression.NewScalarUnary("ABS", diff),
        ScalarExpression.NewScalarLiteral(ScalarValue.NewLRealValue(1e-06))
      );
      // within is a binary node, so sNot wraps it in a not node instead of folding it.
      return isEq ? within : sNot(within);
    }

    // Rebuilds the expression bottom-up. An equality or inequality with a REAL
    // operand on either side is lowered through lowerRealEquality.
    internal static ScalarExpression normalizeNumericProfileExpr(ScalarExpression expression)
    {
      // Unary nodes keep their operator; only the operand is rewritten.
      if (expression is ScalarExpression.ScalarUnary)
      {
        var item = (ScalarExpression.ScalarUnary)expression;
        var op = item.Item1;
        var operand = item.Item2;
        return ScalarExpression.NewScalarUnary(
          op,
          TypedPlcIr.normalizeNumericProfileExpr(operand)
        );
      }
      if (expression is ScalarExpression.ScalarBinary)
      {
        var item = (ScalarExpression.ScalarBinary)expression;
        var rightExpr = item.Item3;
        var op = item.Item1;
        var leftExpr = item.Item2;
        // Children are normalized first, so nested comparisons are lowered before this node's
        // operand kinds are inferred.
        var leftNorm = TypedPlcIr.normalizeNumericProfileExpr(leftExpr);
        var rightNorm = TypedPlcIr.normalizeNumericProfileExpr(rightExpr);
        if (
          StringComparer.Ordinal.Equals(op, "==") || StringComparer.Ordinal.Equals(op, "!=")
        )
        {
          // Only a successful REAL inference triggers lowering, so comparisons whose sides are
          // LREAL, integer or of unknown kind keep exact == and !=.
          var leftKind = TypedInput.inferExecutionKind("ds2/v2", leftNorm);
          var rightKind = TypedInput.inferExecutionKind("ds2/v2", rightNorm);
          if (leftKind.IsOk && leftKind.ResultValue.IsRealKind)
            return lowerRealEquality(
              StringComparer.Ordinal.Equals(op, "=="),
              leftNorm,
              rightNorm
            );
          // Either side being REAL is enough; both operands go to lowerRealEquality in their
          // original order.
          if (rightKind.IsOk && rightKind.ResultValue.IsRealKind)
            return lowerRealEquality(
              StringComparer.Ordinal.Equals(op, "=="),
              leftNorm,
              rightNorm
            );
        }
        // Other binary operators, and comparisons without a REAL side, are rebuilt from the
        // normalized children.
        return ScalarExpression.NewScalarBinary(op, leftNorm, rightNorm);
      }
      // Literals and any other node shapes are returned as they are.
      return expression;
    }

    internal static HashSet<string> reservedPlcWords
    {
      get
      {
        return global::PlcExportCache.VendorComparers.ReservedWords;
      }
    }

    public static ScalarExpression sNot(ScalarExpression _arg1)
    {
      // A Boolean literal is folded to its negation; a literal holding any other value type is
      // wrapped in not instead.
      if (_arg1 is ScalarExpression.ScalarLiteral)
      {
        var sv = ((ScalarExpression.ScalarLiteral)_arg1).Item;
        if (sv is ScalarValue.BooleanValue)
        {
          var flag = ((ScalarValue.BooleanValue)sv).Item;
          return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(!flag));
        }
        else
        {
          var other = _arg1;
          return ScalarExpression.NewScalarUnary("not", other);
        }
      }
      // Double negation cancels: sNot applied to not(x) returns x itself without building a new
      // node.
      if (
        (_arg1 is ScalarExpression.ScalarUnary)
        && (StringComparer.Ordinal.Equals("not", ((ScalarExpression.ScalarUnary)_arg1).Item1))
      )
      {
        var operand = ((ScalarExpression.ScalarUnary)_arg1).Item2;
        return operand;
      }
      return ScalarExpression.NewScalarUnary("not", _arg1);
    }

    public static ScalarExpression sAnd(ScalarExpression a, ScalarExpression b)
    {
      // A Boolean literal on the left decides alone: TRUE yields b unchanged, FALSE yields a FALSE
      // literal without looking at b.
      if (a is ScalarExpression.ScalarLiteral)
      {
        var svA = ((ScalarExpression.ScalarLiteral)a).Item;
        if (svA is ScalarValue.BooleanValue)
        {
          var flagA = ((ScalarValue.BooleanValue)svA).Item;
          return flagA
            ? b
            : ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
        }
      }
      // The same folding for a literal on the right, e.g. sAnd(x, TRUE) is x and sAnd(x, FALSE) is
      // FALSE.
      if (
        b is ScalarExpression.ScalarLiteral
        && ((ScalarExpression.ScalarLiteral)b).Item is ScalarValue.BooleanValue
      )
      {
        var flagB = ((ScalarValue.BooleanValue)((ScalarExpression.ScalarLiteral)b).Item).Item;
        return flagB
          ? a
          : ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
      }
      // Structurally equal operands collapse, so sAnd(x, x) is x; otherwise an and node is built.
      if (a.Equals(b, LanguagePrimitives.GenericEqualityComparer))
        return a;
      return ScalarExpression.NewScalarBinary("and", a, b);
    }

    public static ScalarExpression SimplifyOr(ScalarExpression a, ScalarExpression b)
    {
      // Dual of sAnd: a TRUE literal on either side yields TRUE, and a FALSE literal yields the
      // other operand.
      if (a is ScalarExpression.ScalarLiteral)
      {
        var svA = ((ScalarExpression.ScalarLiteral)a).Item;
        if (svA is ScalarValue.BooleanValue)
        {
          var flagA = ((ScalarValue.BooleanValue)svA).Item;
          return flagA
            ? ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true))
            : b;
        }
      }
      if (b is ScalarExpression.ScalarLiteral)
      {
        var svB = ((ScalarExpression.ScalarLiteral)b).Item;
        if (svB is ScalarValue.BooleanValue)
        {
          var flagB = ((ScalarValue.BooleanValue)svB).Item;
          return flagB
            ? ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true))
            : a;
        }
      }
      // Two structurally equal operands collapse to one, so SimplifyOr(x, x) is x.
      if (a.Equals(b, LanguagePrimitives.GenericEqualityComparer))
        return a;
      return ScalarExpression.NewScalarBinary("or", a, b);
    }

    internal static FSharpList<ScalarExpression> PairwiseCombine(
      FSharpFunc<ScalarExpression, FSharpFunc<ScalarExpression, ScalarExpression>> comb,
      FSharpList<ScalarExpression> _arg1
    )
    {
      // Takes two items per step, combines them with comb and recurses on the rest, carrying an
      // odd last item through unchanged; for example [a; b; c; d; e] becomes [comb a b; comb c d;
      // e].
      if (_arg1.TailOrNull is FSharpList<ScalarExpression> pairRest1)
      {
        if (pairRest1.TailOrNull is FSharpList<ScalarExpression> pairRest2)
        {
          var head = _arg1.HeadOrDefault;
          var h2 = pairRest1.HeadOrDefault;
          var tl = pairRest2;
          // The combined pair is consed ahead of the recursive result, so item order is kept while
          // the list roughly halves.
          return FSharpList<ScalarExpression>.Cons(
            FSharpFunc<ScalarExpression, ScalarExpression>.InvokeFast(comb, head, h2),
            TypedPlcIr.PairwiseCombine(comb, tl)
          );
        }
      }
      // Too short to pair (0 or 1 element)
      var lst = _arg1;
      return lst;
    }

    // Balanced tree reduction: O(log n) depth.
    internal static ScalarExpression reduceBalanced(
      FSharpFunc<ScalarExpression, FSharpFunc<ScalarExpression, ScalarExpression>> comb,
      FSharpList<ScalarExpression> items
    )
    {
      // With two or more items, one pairwise pass runs and the shorter list is reduced again; five
      // items go [a;b;c;d;e] to [ab; cd; e] to [comb ab cd; e] to a single expression in three
      // passes.
      if (items.TailOrNull is FSharpList<ScalarExpression> pair1) {
        if (pair1.TailOrNull is FSharpList<ScalarExpression> _)
        {
          var reduced = TypedPlcIr.PairwiseCombine(comb, items);
          return TypedPlcIr.reduceBalanced(comb, reduced);
        }
      }

      {
        // singleton
        if (items.TailOrNull == null)
          throw new InvalidOperationException("reduceBalanced requires non-empty list");
        // An empty list has a null tail and throws above, so only a one-item list gets here, and
        // its head is the result of all earlier passes.
        var singleton = items;
        return singleton.HeadOrDefault;
      }

    }

    // Empty list gives the identity: TRUE for AND, FALSE for OR.
    public static ScalarExpression sAndAll(FSharpList<ScalarExpression> items)
    {
      if (items.IsEmpty)
        return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
      // Non-empty input is reduced with the AndCombiner instance in balanced order, so eight
      // conjuncts nest three levels deep instead of seven.
      return TypedPlcIr.reduceBalanced(TypedPlcIr.AndCombiner.Instance, items);
    }

    public static ScalarExpression sOrAll(FSharpList<ScalarExpression> items)
    {
      if (items.IsEmpty)
        return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
      // The same balanced reduction with the OrCombiner instance.
      return TypedPlcIr.reduceBalanced(TypedPlcIr.OrCombiner.Instance, items);
    }

    public static string plcTypeOfKind(ScalarKind _arg1)
    {
      if (_arg1.IsBooleanKind)
        return "BOOL";
      if (_arg1.IsIntegerKind)
        return "DINT";
      if (_arg1.IsRealKind)
        return "REAL";
      if (_arg1.IsLRealKind)
        return "LREAL";
      // Any kind not matched above falls back to DINT, in line with plcScalarKind mapping it to
      // IntegerKind.
      return "DINT";
    }

    // STRING normalises to DINT (intern-id integer feeds the scan graph).
    public static ScalarKind plcScalarKind(ScalarKind _arg1)
    {
      if (_arg1.IsBooleanKind)
        return ScalarKind.BooleanKind;
      if (_arg1.IsIntegerKind)
        return ScalarKind.IntegerKind;
      if (_arg1.IsRealKind)
        return ScalarKind.RealKind;
      if (_arg1.IsLRealKind)
        return ScalarKind.LRealKind;
      return ScalarKind.IntegerKind;
    }

    public static string formatInitial(
      StringInternTable stringTable,
      ScalarKind kind,
      FSharpOption<ScalarValue> valueOpt
    )
    {
      // A present value picks the text by its own case, not by kind; kind only supplies the
      // default when the value is absent or is a non-finite REAL or LREAL, which skip their
      // branches below.
      if (valueOpt is FSharpOption<ScalarValue> found)
      {
        var valueValue = found.Value;
        if (valueValue is ScalarValue.BooleanValue)
        {
          var flag = ((ScalarValue.BooleanValue)valueValue).Item;
          return flag ? "TRUE" : "FALSE";
        }
        if (valueValue is ScalarValue.IntegerValue)
        {
          var number = ((ScalarValue.IntegerValue)valueValue).Item;
          return number.ToString(CultureInfo.InvariantCulture);
        }
        if (valueValue is ScalarValue.RealValue)
        {
          var number = ((ScalarValue.RealValue)valueValue).Item;
          if (float.IsFinite(number))
          {
            // The R format gives round-trip text; a bare integer form gets .0 appended so it reads
            // as a real, e.g. 2 becomes "2.0", while 1E+20 already holds an E and is kept.
            var raw = number.ToString("R", CultureInfo.InvariantCulture);
            return (raw.Contains('.') || raw.Contains('E')) ? raw : raw + ".0";
          }
        }
        if (valueValue is ScalarValue.LRealValue)
        {
          var number = ((ScalarValue.LRealValue)valueValue).Item;
          if (double.IsFinite(number))
          {
            var raw = number.ToString("R", CultureInfo.InvariantCulture);
            // The same round-trip text with the LREAL# prefix, e.g. 0.5 becomes LREAL#0.5 and 3
            // becomes LREAL#3.0.
            var mantissa = raw.Contains('.') || raw.Contains('E') || raw.Contains('e') ? raw : raw + ".0";
            var prefix = "LREAL#";
            return prefix + mantissa;
          }
        }
        if (valueValue is ScalarValue.StringValue)
        {
          var text = ((ScalarValue.StringValue)valueValue).Item;
          // Strings are emitted as their intern id from LiteralToId; a literal missing from the
          // table gives 0.
          var idOpt = MapModule.TryFind(text, stringTable.LiteralToId);
          int number;
          if (idOpt is FSharpOption<int> o)
            number = o.Value;
          else
            number = 0;
          return number.ToString(CultureInfo.InvariantCulture);
        }
      }
      // Defaults by kind when no usable value exists; kinds outside the four listed fall back to
      // 0.
      if (kind.IsBooleanKind)
        return "FALSE";
      if (kind.IsIntegerKind)
        return "0";
      if (kind.IsRealKind)
        return "0.0";
      if (kind.IsLRealKind)
        return "LREAL#0.0";
      return "0";
    }

    public static ScalarExpression scalarExprOfValue(StringInternTable stringTable, ScalarValue v)
    {
      // Same case split as formatInitial, but builds a literal expression instead of text.
      if (v is ScalarValue.BooleanValue)
      {
        var flag = ((ScalarValue.BooleanValue)v).Item;
        return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(flag));
      }
      if (v is ScalarValue.IntegerValue)
      {
        var number = ((ScalarValue.IntegerValue)v).Item;
        return ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(number));
      }
      if (v is ScalarValue.RealValue)
      {
        var number = ((ScalarValue.RealValue)v).Item;
        if (float.IsFinite(number))
        {
          return ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue(number));
        }
      }
      if (v is ScalarValue.LRealValue)
      {
        var number = ((ScalarValue.LRealValue)v).Item;
        if (double.IsFinite(number))
        {
          return ScalarExpression.NewScalarLiteral(ScalarValue.NewLRealValue(number));
        }
      }
      // A string becomes an integer literal holding its intern id, or 0 when the string is not in
      // the table.
      if (v is ScalarValue.StringValue)
      {
        var text = ((ScalarValue.StringValue)v).Item;
        var idOpt = MapModule.TryFind(text, stringTable.LiteralToId);
        int number;
        if (idOpt is FSharpOption<int> o)
          number = o.Value;
        else
          number = 0;
        return ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(number));
      }
      // Non-finite REAL and LREAL values, which skip their branches above, and any other case end
      // here as the integer literal 0.
      return ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0));
    }

    internal static FSharpList<string> DottedPrefixes(string current)
    {
      // Null or empty input yields the one-element list holding the empty string, which also ends
      // every recursion.
      if (string.IsNullOrEmpty(current))
        return FSharpList<string>.Cons("", FSharpList<string>.Empty);
      // Cuts at the last dot, so "a.b.c" yields ["a.b.c"; "a.b"; "a"; ""], longest first, and a
      // name without dots yields [name; ""].
      var index = current.LastIndexOf('.');
      var head = current;
      var tail = index < 0 ? "" : current.Substring(0, index);
      return FSharpList<string>.Cons(head, TypedPlcIr.DottedPrefixes(tail));
    }

    internal static int CompareSymEntries(TypedPlcIr.SymEntry _this, TypedPlcIr.SymEntry obj, Unit unitVar)
    {
      // Entries are ordered by scope2, then name, category, originalKind and plcSnapSymbol,
      // strings compared ordinally; the first nonzero field result is returned.
      var ra = String.CompareOrdinal(_this.scope2, obj.scope2);
      if (ra < 0)
        return ra;
      if (ra > 0)
        return ra;
      var rb = String.CompareOrdinal(_this.name, obj.name);
      if (rb < 0)
        return rb;
      if (rb > 0)
        return rb;
      var rc = String.CompareOrdinal(_this.category, obj.category);
      if (rc < 0)
        return rc;
      if (rc > 0)
        return rc;
      // originalKind is compared with F# generic comparison.
      int rd = _this.originalKind.CompareTo(obj.originalKind, LanguagePrimitives.GenericComparer);
      if (rd < 0)
        return rd;
      if (rd > 0)
        return rd;
      return String.CompareOrdinal(_this.plcSnapSymbol, obj.plcSnapSymbol);
    }

    internal static int CompareSymEntriesWith(IComparer comp, TypedPlcIr.SymEntry _this, TypedPlcIr.SymEntry objTemp, Unit unitVar)
    {
      var ra = String.CompareOrdinal(_this.scope2, objTemp.scope2);
      if (ra < 0)
        return ra;
      if (ra > 0)
        return ra;
      var rb = String.CompareOrdinal(_this.name, objTemp.name);
      if (rb < 0)
        return rb;
      if (rb > 0)
        return rb;
      var rc = String.CompareOrdinal(_this.category, objTemp.category);
      if (rc < 0)
        return rc;
      if (rc > 0)
        return rc;
      // Unlike CompareSymEntries, originalKind is compared with the comparer passed in; the string
      // fields stay ordinal.
      int rd = _this.originalKind.CompareTo(objTemp.originalKind, comp);
      if (rd < 0)
        return rd;
      if (rd > 0)
        return rd;
      return String.CompareOrdinal(_this.plcSnapSymbol, objTemp.plcSnapSymbol);
    }

    internal static int HashSymEntry(IEqualityComparer comp, TypedPlcIr.SymEntry _this, Unit unitVar)
    {
      // Folds six fields in the fixed order plcSnapSymbol, originalKind, category, name, scope2,
      // qualifiedName, each step adding the field hash to shifted copies of the running value, so
      // the order matters; null strings contribute 0.
      int hash = 0;
      hash = -1640531527 + ((_this.plcSnapSymbol?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      // originalKind hashes through the given comparer, while the strings use their own
      // GetHashCode.
      hash = -1640531527 + (_this.originalKind.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_this.category?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_this.name?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_this.scope2?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_this.qualifiedName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    // Sanitize identifiers into legal PLC tokens
    internal static Tuple<string, bool> SanitizeIdentifier(string raw)
    {
      // .variable. and .observe. segments turn into one underscore before single dots are
      // replaced, so "m.variable.x" becomes "m_x" rather than "m_variable_x".
      var replaced = raw
        .Replace(".variable.", "_")
        .Replace(".observe.", "_")
        .Replace('.', '_')
        .Replace('-', '_')
        .Replace(' ', '_')
        .Replace('/', '_');
      var sb = new StringBuilder();
      // Starting true drops leading underscores and separators; later runs of underscores or
      // invalid characters collapse into a single underscore.
      bool lastWasUnderscore = true;
      var hadInvalidChar = false;
      for (int index = 0, _to = replaced.Length - 1; index <= _to; index++)
      {
        var chTemp = replaced[index];
        var ch = chTemp;
        // Only ASCII letters and digits are kept; accented and other Unicode letters count as
        // invalid.
        var isLetter = (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z');
        var isDigit = (ch >= '0') && (ch <= '9');
        if (isLetter || isDigit)
        {
          sb.Append(ch);
          lastWasUnderscore = false;
        }
        else if (ch == '_')
        {
          if (!lastWasUnderscore)
          {
            sb.Append('_');
            lastWasUnderscore = true;
          }
        }
        else
        {
          // An invalid character sets the flag and adds at most one underscore, e.g. "temp°C"
          // gives "temp_C" with the flag set.
          hadInvalidChar = true;
          if (!lastWasUnderscore)
          {
            sb.Append('_');
            lastWasUnderscore = true;
          }
        }
      }
      // Trim removes a trailing underscore left by the loop; the result is empty when raw held no
      // ASCII letters or digits.
      var core = sb.ToString().Trim('_');
      // The flag is also set when the replaced text held a doubled underscore that the loop
      // merged, e.g. "a..b" becomes "a__b", giving core "a_b" with the flag true.
      var fallbackNeeded =
        hadInvalidChar || replaced.Contains("__", StringComparison.Ordinal);
      return new Tuple<string, bool>(core, fallbackNeeded);
    }
  }
}
