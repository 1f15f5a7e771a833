/*
 * Walks a guard expression tree recursively and returns either a scalar type with an optional
 * constant value or the first Problem found. Each Problem is tied to the Token of the node that
 * caused it. Literals carry their value, while references get only a type from the caller's
 * resolver. Operators combine the checked results of their children. Each child is checked by a
 * checker built from the same maxDepth and resolver at one greater depth, and a call whose depth
 * exceeds maxDepth returns a budget problem. Token records the kind, the text and the start and
 * end positions that these problems report.
 */
namespace Melronor.Core
{
  using System;
  using System.Collections;
  using System.Diagnostics.CodeAnalysis;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Control;
  using Microsoft.FSharp.Core;

  /// <summary>
  ///  Scalar expression type checker and constant evaluator.
  /// 
  ///  Literals retain scalar type plus value, whereas references are resolved
  ///  exclusively by the caller-supplied resolver.
  /// </summary>
  public static partial class GuardExpressions
  {
    /// <summary>
    /// Dispatches on the Expr case, checks the children first and then applies the operator's
    /// typing rule. On success the option is Some only when the value is known without resolving
    /// any reference, and None (null) otherwise.
    /// </summary>
    internal static FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem> esn(int maxDepth, FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>> resolve, int depth, GuardExpressions.Expr expression) {
      // go is rebuilt from maxDepth and resolve on every call, so every recursive check uses the
      // same budget and the same resolver.
      FSharpFunc<int, FSharpFunc<GuardExpressions.Expr, FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>>> go = new GuardExpressions.CheckAtDepth(maxDepth, resolve);
      GuardExpressions.Token token;
      // For example, with maxDepth 2 and the root checked at depth 0, children run at 1 and
      // grandchildren at 2, and a node at depth 3 fails here with its own token.
      if (depth > maxDepth) {
        token = GuardExpressions.tokenOf(expression);
        return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Expression exceeds the type-check budget."));
      }
      // recur is the checker that go gives for depth + 1, and every child below is checked through
      // it.
      var recur = go.Invoke(depth + 1);
      if (expression.IsLiteral) {
        var lit = (GuardExpressions.Expr.Literal)expression;
        // Integer and Real literals go through Int32Result and Float32Result with their token
        // rather than being returned directly.
        if (lit.Item2.IsInteger) {
          var k = (GuardExpressions.Value.Integer)lit.Item2;
          var n = k.Item;
          token = lit.Item1;
          return GuardExpressions.Int32Result(token, n);
        }
        if (lit.Item2.IsReal) {
          var r = (GuardExpressions.Value.Real)lit.Item2;
          var f = r.Item;
          token = lit.Item1;
          return GuardExpressions.Float32Result(token, f);
        }
        // Any other literal keeps its value and takes the type that valueType gives it.
        var value = lit.Item2;
        return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewOk(Tuple.Create(GuardExpressions.valueType(value), FSharpOption<GuardExpressions.Value>.Some(value)));
      }
      if (expression.IsRef) {
        var reference = ((GuardExpressions.Expr.Ref)expression).Item;
        // A reference never yields a constant: its type comes only from resolve, and a resolver
        // error is returned unchanged.
        var scalarType = resolve.Invoke(reference);
        if (scalarType.IsError) {
          return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(scalarType.ErrorValue);
        } else {
          var t = scalarType.ResultValue;
          // The null cast is how F# represents None for an option.
          return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewOk(Tuple.Create(t, (FSharpOption<GuardExpressions.Value>)null));
        }
      }
      if (expression.IsUnary) {
        var unary = (GuardExpressions.Expr.Unary)expression;
        string op;
        GuardExpressions.Expr operand;
        // A minus applied straight to an integer literal is folded here, so the literal's
        // magnitude is negated before it is typed on its own.
        if (string.Equals(unary.Item2, "-")) {
          var rhs = unary.Item3;
          if (rhs.IsLiteral) {
            var lit = (GuardExpressions.Expr.Literal)rhs;
            if (lit.Item2.IsInteger) {
              var k = (GuardExpressions.Value.Integer)lit.Item2;
              // 2147483648 is one more than Int32.MaxValue, so it fits int32 only once negated.
              // The result is Int32.MinValue, built directly without Int32Result.
              if (k.Item == 2147483648L) {
                return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewOk(Tuple.Create(GuardExpressions.ScalarType.Int32, FSharpOption<GuardExpressions.Value>.Some(GuardExpressions.Value.NewInteger(-2147483648L))));
              } else {
                var n = k.Item;
                token = unary.Item1;
                // For example, - 5 becomes Int32Result with -5 and the unary token, not the
                // literal's token.
                return GuardExpressions.Int32Result(token, -n);
              }
            }
          }
          // Any other minus operand, such as a real literal, a reference or a nested expression,
          // falls through to the general path below.
          token = unary.Item1;
          op = unary.Item2;
          operand = unary.Item3;
        } else {
          token = unary.Item1;
          op = unary.Item2;
          operand = unary.Item3;
        }
        // The operand is checked at the next depth, and its error wins over any operator-level
        // type error.
        var valueResult = recur.Invoke(operand);
        if (valueResult.IsError) {
          var error = valueResult.ErrorValue;
          return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(error);
        } else {
          var value = valueResult.ResultValue.Item2;
          var scalarType = valueResult.ResultValue.Item1;
          // Any operator other than NOT is treated as numeric negation below.
          if (string.Equals(op, "NOT")) {
            if (!scalarType.Equals(GuardExpressions.ScalarType.Bool)) {
              return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "NOT requires a BOOL operand."));
            } else {
              // The value stays None when the operand is not constant. A constant Boolean is
              // inverted, so Some true gives Some false, and any other constant passes through
              // unchanged.
              return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewOk(Tuple.Create(GuardExpressions.ScalarType.Bool, value != null ? FSharpOption<GuardExpressions.Value>.Some(value.Value.IsBoolean ? GuardExpressions.Value.NewBoolean(!((GuardExpressions.Value.Boolean)value.Value).Item) : value.Value) : null));
            }
          } else {
            var ok = scalarType.IsInt32 || scalarType.IsFloat32;
            if (!ok) {
              return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Unary '-' requires a numeric operand."));
            } else if (value != null) {
              var operandValue = value.Value;
              if (operandValue.IsInteger) {
                var n = ((GuardExpressions.Value.Integer)operandValue).Item;
                return GuardExpressions.Int32Result(token, -n);
              } else if (operandValue.IsReal) {
                var f = ((GuardExpressions.Value.Real)operandValue).Item;
                return GuardExpressions.Float32Result(token, -f);
              } else {
                // A constant that is neither Integer nor Real keeps the scalar type but loses its
                // value.
                return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewOk(Tuple.Create(scalarType, (FSharpOption<GuardExpressions.Value>)null));
              }
            } else {
              return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewOk(Tuple.Create(scalarType, (FSharpOption<GuardExpressions.Value>)null));
            }
          }
        }
      }
      if (expression.IsBinary) {
        var binary = (GuardExpressions.Expr.Binary)expression;
        // Both sides are checked before either result is looked at, and when both fail the left
        // problem is the one returned.
        var left = recur.Invoke(binary.Item3);
        var right = recur.Invoke(binary.Item4);
        GuardExpressions.Problem problem;
        if (left.IsError) {
          problem = left.ErrorValue;
        } else if (right.IsError) {
          problem = right.ErrorValue;
        } else {
          var rval = right.ResultValue.Item2;
          var rType = right.ResultValue.Item1;
          var lval = left.ResultValue.Item2;
          var lType = left.ResultValue.Item1;
          token = binary.Item1;
          var op = binary.Item2;
          // AND and OR need BOOL on both sides, whatever the values are.
          if (ContainsOperator1<string>(op, op, ListModule.OfArray(new string[]{"AND", "OR"}))) {
            if (lType.Equals(GuardExpressions.ScalarType.Bool) && rType.Equals(GuardExpressions.ScalarType.Bool)) {
              Value rightValue, leftValue;
              FSharpOption<GuardExpressions.Value> result;
              // Folding happens only when both sides are constant Booleans. If either side is
              // unknown, the result is BOOL with no value, even for false AND x.
              if (lval != null && (leftValue = lval.Value).IsBoolean && rval != null && (rightValue = rval.Value).IsBoolean) {
                var b2 = ((GuardExpressions.Value.Boolean)rightValue).Item;
                var b1 = ((GuardExpressions.Value.Boolean)leftValue).Item;
                // For instance, true AND false folds to Some false, and false OR true folds to
                // Some true.
                var b = string.Equals(op, "AND") ? (b1 ? b2 : false) : (b1 || b2);
                result = FSharpOption<GuardExpressions.Value>.Some(GuardExpressions.Value.NewBoolean(b));
              } else {
                result = null;
              }
              return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewOk(Tuple.Create(GuardExpressions.ScalarType.Bool, result));
            } else {
              return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "AND/OR require BOOL operands."));
            }
          } else {
            var comparison = op;
            // Comparisons require identical scalar types, so comparing an Int32 with a Float32
            // fails and no conversion is tried.
            if (ContainsOperator2<string>(op, op, ListModule.OfArray(new string[]{"=", "<>", "<", "<=", ">", ">="}))) {
              if (!lType.Equals(rType)) {
                return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Comparison operands require the same scalar type."));
              }
              // Only the ordering operators <, <=, > and >= are limited to numeric types. The
              // operators = and <> accept any matching pair, such as two BOOL operands.
              if (!ContainsOperator3<string>(comparison, comparison, ListModule.OfArray(new string[]{"=", "<>"}))) {
                if (!lType.IsInt32 && !lType.IsFloat32) {
                  return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Ordering requires numeric operands."));
                }
              }
              // A comparison is typed BOOL but never folded, even when both sides are constants.
              return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewOk(Tuple.Create(GuardExpressions.ScalarType.Bool, (FSharpOption<GuardExpressions.Value>)null));
            } else {
              // Any operator that is neither logical nor a comparison lands here as arithmetic,
              // and both sides must share Int32 or Float32.
              if (!lType.Equals(rType) || !(lType.IsInt32 || lType.IsFloat32)) {
                return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Arithmetic requires same-type numeric operands, without implicit conversion."));
              }
              if (string.Equals(op, "MOD")) {
                if (!lType.Equals(GuardExpressions.ScalarType.Int32)) {
                  return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "MOD requires int32 operands."));
                }
              }
              // The zero check only sees a constant right operand. A divisor that comes from a
              // reference has no value and passes here.
              if (ContainsOperator4<string>(op, op, ListModule.OfArray(new string[]{"/", "MOD"}))) {
                // Structural option equality matches Some Integer 0 or Some Real 0, so both x / 0
                // and x MOD 0 fail here.
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<GuardExpressions.Value>>(rval, FSharpOption<GuardExpressions.Value>.Some(GuardExpressions.Value.NewInteger(0L))) || LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<GuardExpressions.Value>>(rval, FSharpOption<GuardExpressions.Value>.Some(GuardExpressions.Value.NewReal(0f)))) {
                  return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Division or MOD by zero."));
                }
              }
              // FoldArithmetic receives the right value before the left one, together with the
              // shared operand type.
              return GuardExpressions.FoldArithmetic(token, op, rval, lval, lType, null);
            }
          }
        }
        // Reached only when one of the operands failed, since every successful path above returns
        // directly.
        return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(problem);
      }
      if (expression.IsEdge) {
        var edge = (GuardExpressions.Expr.Edge)expression;
        token = edge.Item1;
        var operand = edge.Item3;
        // Only the operand in the third position is checked. The result is BOOL with no value, and
        // a non-BOOL operand gives a type problem at the edge token.
        var legacy = recur.Invoke(operand);
        if (legacy.IsError) {
          return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(legacy.ErrorValue);
        } else {
          if (legacy.ResultValue.Item1.IsBool) {
            return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewOk(Tuple.Create(GuardExpressions.ScalarType.Bool, (FSharpOption<GuardExpressions.Value>)null));
          } else {
            return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Legacy edge operand requires BOOL."));
          }
        }
      }
      if (expression.IsRange) {
        var range = (GuardExpressions.Expr.Range)expression;
        // All three operands are checked before any error is chosen, and errors are reported in
        // the order of the second, third and then fourth position.
        var bindings = recur.Invoke(range.Item2);
        var first = recur.Invoke(range.Item3);
        var second = recur.Invoke(range.Item4);
        GuardExpressions.Problem problem;
        if (bindings.IsError) {
          problem = bindings.ErrorValue;
        } else if (first.IsError) {
          problem = first.ErrorValue;
        } else if (second.IsError) {
          problem = second.ErrorValue;
        } else {
          var firstType = first.ResultValue.Item1;
          var value0 = first.ResultValue.Item2;
          var value1 = second.ResultValue.Item2;
          var type1 = second.ResultValue.Item1;
          var type0 = bindings.ResultValue.Item1;
          token = range.Item1;
          // All three types must be equal and numeric, and both kinds of failure share one
          // message.
          if (type0.Equals(firstType) && type0.Equals(type1)) {
            if (type0.IsInt32 || type0.IsFloat32) {
              // Only the two bound values are passed on; the value in the second position is not
              // used.
              return GuardExpressions.CheckRangeBounds(token, value0, value1, null);
            } else {
              problem = new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Range operands require the same numeric type.");
            }
          } else {
            problem = new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Range operands require the same numeric type.");
          }
        }
        return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(problem);
      }
      if (expression.IsSet) {
        var set = (GuardExpressions.Expr.Set)expression;
        var expressions = set.Item3;
        token = set.Item1;
        // The left side is checked first, and its error returns before any set element is checked.
        var lhs = recur.Invoke(set.Item2);
        if (lhs.IsError) {
          return FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(lhs.ErrorValue);
        } else {
          var scalarType = lhs.ResultValue.Item1;
          // Every element is checked at the next depth before any of them is inspected.
          var evaluated = ListModule.Map(recur, expressions);
          // The first element error in list order is the one reported.
          var problem = ListModule.TryPick<FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>, GuardExpressions.Problem>(GuardExpressions.CheckError.Instance, evaluated);
          FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem> result;
          if (problem != null) {
            result = FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(problem.Value);
          } else if (ListModule.Exists<FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>>((FSharpFunc<FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>, bool>)(new GuardExpressions.HasOtherType(scalarType)), evaluated)) {
            result = FSharpResult<Tuple<GuardExpressions.ScalarType, FSharpOption<GuardExpressions.Value>>, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Type, token, "Set values require the same scalar type."));
          } else {
            // An empty element list passes both checks above and still reaches
            // CheckDistinctSetValues.
            result = GuardExpressions.CheckDistinctSetValues(expressions, evaluated, null);
          }
          return result;
        }
      }
      // Any Expr case not handled above ends in a match failure.
      throw new MatchFailureException("src/Melronor.Core/Melronor.fs", 475, 4);
    }

    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class Token : IEquatable<GuardExpressions.Token>, IStructuralEquatable, IComparable<GuardExpressions.Token>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Token stores the kind and text of a lexeme with its start and end line and column, which
      /// place each Problem. The fields are exposed read-only through the properties below.
      /// </summary>
      internal string kind;
      internal string text;
      internal int line;
      internal int column;
      internal int endLine;
      internal int endColumn;

      public string Kind {
        get {
          return kind;
        }
      }

      public string Text {
        get {
          return text;
        }
      }

      public int Line {
        get {
          return line;
        }
      }

      public int Column {
        get {
          return column;
        }
      }

      public int EndLine {
        get {
          return endLine;
        }
      }

      public int EndColumn {
        get {
          return endColumn;
        }
      }

      /// <summary>
      /// The constructor stores all six values exactly as given, with no validation.
      /// </summary>
      public Token(string kind, string text, int line, int column, int endLine, int endColumn) {
        this.kind = kind;
        this.text = text;
        this.line = line;
        this.column = column;
        this.endLine = endLine;
        this.endColumn = endColumn;
      }

      /// <summary>
      /// ToString uses the F# structured %+A format on the whole record.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GuardExpressions.Token, string>>(new PrintfFormat<FSharpFunc<GuardExpressions.Token, string>, Unit, string, string, GuardExpressions.Token>("%+A")).Invoke(this);
      }
    }
  }
}
