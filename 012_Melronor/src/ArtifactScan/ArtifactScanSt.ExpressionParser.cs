/*
 * Turns an array of ST tokens into a typed ScalarExpression tree for the load step. All methods
 * share one cursor, the FSharpRef<int> pos: NextToken advances it, and ParseExpression also peeks
 * at tokens[pos.contents] without consuming. ParseExpression first parses a prefix item (literal,
 * variable, parenthesis, unary operator or one of two built-in calls) and then folds binary
 * operators by precedence climbing. Binary operands are unified by alignBinaryTypes before a node
 * is built. Every error goes through failLoad with the token's line, and the array must end with a
 * TokEof token, which every lookahead relies on.
 */
using Melronor.Ir;
using Microsoft.FSharp.Core;
using System;
using System.Globalization;
using System.Collections.Generic;
namespace Melronor.ArtifactScan;

public static partial class ArtifactScanSt {
  /// <summary>
  /// Returns the token at pos and moves past it. The closing TokEof is never passed, so reading at
  /// the end keeps returning it.
  /// </summary>
  internal static ArtifactScanSt.StToken NextToken(ArtifactScanSt.StToken[] tokens, FSharpRef<int> pos, Unit unitVar0) {
    ArtifactScanSt.StToken tok = tokens[pos.contents];
    // Keeping pos on the TokEof token keeps every later peek at tokens[pos.contents] inside the
    // array, so lookahead never needs a bounds check.
    if (tok.Kind != ArtifactScanSt.StTokenKind.TokEof) pos.contents = pos.contents + 1;
    return tok;
  }

  /// <summary>
  /// Consumes the next token, which must be the given word or operator (case-insensitive).
  /// </summary>
  internal static void ExpectWord(ArtifactScanSt.StToken[] tokens, FSharpRef<int> pos, string word) {
    ArtifactScanSt.StToken tok = NextToken(tokens, pos, null);
    // The token is consumed even when it does not match, so the error reports the token that was
    // actually found and its line.
    if (!string.Equals(tok.Text, word, StringComparison.OrdinalIgnoreCase))
      failLoad<Unit>(string.Format(CultureInfo.InvariantCulture, "Expected {0}, got '{1}' at line {2}", word, tok.Text, tok.Line));
  }

  /// <summary>
  /// Brings both operands of a binary operator to one type: INT with DINT gives DINT (an INT
  /// side meeting an integer literal that fits stays INT), REAL with LREAL widens the REAL side,
  /// and an integer literal next to a REAL or LREAL becomes a literal of that type. Other pairs
  /// fail the load.
  /// </summary>
  internal static Tuple<ArtifactScanSt.StType, ScalarExpression, ScalarExpression> alignBinaryTypes(string op, ArtifactScanSt.TypedExpr lhs, ArtifactScanSt.TypedExpr rhs, int line) {
    ArtifactScanSt.StType lt = lhs.Type;
    ArtifactScanSt.StType rt = rhs.Type;
    if (lt.Equals(rt)) return Tuple.Create(lt, lhs.Expr, rhs.Expr);
    // Tags 1 and 2 are the two integer types, and tags 3 and 4 further down are REAL and LREAL.
    // The same tag numbering is used by the switches in ParseExpression.
    bool lInt = lt.Tag == 1 || lt.Tag == 2;
    bool rInt = rt.Tag == 1 || rt.Tag == 2;
    if (lInt && rInt) {
      // FlexibleInt is set only for plain integer literals, and unary '+' passes it on. A literal
      // counts as fitting when it lies in the signed 16-bit range.
      bool lFits = lhs.FlexibleInt != null && lhs.FlexibleInt.Value >= -32768L && lhs.FlexibleInt.Value <= 32767L;
      bool rFits = rhs.FlexibleInt != null && rhs.FlexibleInt.Value >= -32768L && rhs.FlexibleInt.Value <= 32767L;
      // The type is only a label here and neither expression is rewritten. Example: INT variable i
      // plus literal 100 (DINT, flexible 100) gives lt.Tag 1 with rFits true, so the result is
      // INT. The same i plus 70000 has rFits false, so the result is DINT. Two DINT literals never
      // reach this line, because their types are equal and return at the first check.
      ArtifactScanSt.StType ty = ((lt.Tag == 1 && rFits) || (rt.Tag == 1 && lFits)) ? ArtifactScanSt.StType.TyInt : ArtifactScanSt.StType.TyDint;
      return Tuple.Create(ty, lhs.Expr, rhs.Expr);
    }
    bool lReal = lt.Tag == 3 || lt.Tag == 4;
    bool rReal = rt.Tag == 3 || rt.Tag == 4;
    if (lReal && rReal) {
      // Only the REAL side is wrapped in a REAL_TO_LREAL node, so the LREAL side is left as it is
      // and both sides end up LREAL.
      ScalarExpression l = lt.Tag == 3 ? ScalarExpression.NewScalarUnary("REAL_TO_LREAL", lhs.Expr) : lhs.Expr;
      ScalarExpression r = rt.Tag == 3 ? ScalarExpression.NewScalarUnary("REAL_TO_LREAL", rhs.Expr) : rhs.Expr;
      return Tuple.Create(ArtifactScanSt.StType.TyLReal, l, r);
    }
    // The integer literal is replaced by a new literal of the REAL side's type, so no conversion
    // node is needed. Example: a REAL x with 2 gives (REAL, x, 2.0f). An integer variable without
    // FlexibleInt next to a REAL goes on to the failure below.
    if (lReal && rInt && rhs.FlexibleInt != null) return Tuple.Create(lt, lhs.Expr, ScalarExpression.NewScalarLiteral(lt.Tag == 3 ? ScalarValue.NewRealValue((float)rhs.FlexibleInt.Value) : ScalarValue.NewLRealValue((double)rhs.FlexibleInt.Value)));
    if (rReal && lInt && lhs.FlexibleInt != null) return Tuple.Create(rt, ScalarExpression.NewScalarLiteral(rt.Tag == 3 ? ScalarValue.NewRealValue((float)lhs.FlexibleInt.Value) : ScalarValue.NewLRealValue((double)lhs.FlexibleInt.Value)), rhs.Expr);
    return failLoad<Tuple<ArtifactScanSt.StType, ScalarExpression, ScalarExpression>>(string.Format(CultureInfo.InvariantCulture, "Operator '{0}' cannot combine {1} and {2} at line {3}", op, lt.Name, rt.Name, line));
  }

  /// <summary>
  /// Parses one expression by precedence climbing and returns the tree with its ST type. minP is
  /// the lowest operator precedence this call may absorb. Callers pass 1 to take everything, 7 for
  /// unary operands and prec + 1 for right operands. depth counts recursive calls so that deep
  /// nesting fails the load instead of exhausting the stack. On return, pos rests on the first
  /// token that was not absorbed.
  /// </summary>
  internal static ArtifactScanSt.TypedExpr ParseExpression(ArtifactScanSt.StToken[] tokens, Dictionary<string, ArtifactScanSt.StVarDecl> varsByName, FSharpRef<int> pos, int minP, int depth) {
    // Every recursive call below passes depth + 1, so each nested parenthesis, unary operator or
    // right operand adds one level to this limit.
    if (depth > 128) failLoad<Unit>("ST expression nesting exceeds supported depth 128");
    ArtifactScanSt.StToken tok = NextToken(tokens, pos, null);
    // Keywords and word operators are compared against this upper-cased copy, so TRUE, true and
    // True all match. Operator tokens such as '(' are compared against the original Text.
    string word = ((tok.Text == null) ? null : tok.Text.ToUpperInvariant());
    ArtifactScanSt.TypedExpr expr;
    // The inner call uses minP 1 so the whole bracketed expression is absorbed. It stops at ')'
    // because that token is not an operator, which leaves the ')' for ExpectWord.
    if ((tok.Kind == ArtifactScanSt.StTokenKind.TokOp) && ((tok.Text == null) ? ("(" == null) : tok.Text.Equals("("))) {
      ArtifactScanSt.TypedExpr operand = ParseExpression(tokens, varsByName, pos, 1, depth + 1);
      ExpectWord(tokens, pos, ")");
      expr = operand;
    } else if ((tok.Kind == ArtifactScanSt.StTokenKind.TokWord) && ((word == null) ? ("TRUE" == null) : word.Equals("TRUE"))) {
      expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)), ArtifactScanSt.StType.TyBool, null);
    } else if ((tok.Kind == ArtifactScanSt.StTokenKind.TokWord) && ((word == null) ? ("FALSE" == null) : word.Equals("FALSE"))) {
      expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), ArtifactScanSt.StType.TyBool, null);
    } else if ((tok.Kind == ArtifactScanSt.StTokenKind.TokWord) && ((word == null) ? ("NOT" == null) : word.Equals("NOT"))) {
      // With minP 7, only operators whose OperatorPrecedence is at least 7 are folded into the
      // operand. Lower-precedence operators are left for this call's loop, which then applies them
      // to the NOT result.
      ArtifactScanSt.TypedExpr operand = ParseExpression(tokens, varsByName, pos, 7, depth + 1);
      if (!operand.Type.Equals(ArtifactScanSt.StType.TyBool))
        failLoad<Unit>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("NOT requires BOOL operand, got %s at line %d")).Invoke(operand.Type.Name).Invoke(tok.Line));
      expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarUnary("not", operand.Expr), ArtifactScanSt.StType.TyBool, null);
    } else if ((tok.Kind == ArtifactScanSt.StTokenKind.TokOp) && ((tok.Text == null) ? ("+" == null) : tok.Text.Equals("+"))) {
      ArtifactScanSt.TypedExpr operand = ParseExpression(tokens, varsByName, pos, 7, depth + 1);
      switch (operand.Type.Tag) {
        case 1: case 2: case 3: case 4: {
          // Unary '+' keeps the operand's flexible literal value, so +100 still narrows to INT in
          // alignBinaryTypes. Unary '-' on a general operand drops this value.
          expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarUnary("+", operand.Expr), operand.Type, operand.flexibleValue);
          break;
        }
        default: expr = failLoad<ArtifactScanSt.TypedExpr>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Unary \'+\' requires numeric operand, got %s at line %d")).Invoke(operand.Type.Name).Invoke(tok.Line));
          break;
      }
    } else if (((tok.Kind == ArtifactScanSt.StTokenKind.TokOp) && ((tok.Text == null) ? ("-" == null) : tok.Text.Equals("-"))) && ((tokens[pos.contents].Kind == ArtifactScanSt.StTokenKind.TokInt))) {
      ArtifactScanSt.StToken litTok = NextToken(tokens, pos, null);
      string literal = ("-" + litTok.Text);
      int intValue = 0;
      // NumberStyles.Integer accepts the leading sign added above. The result is a DINT literal
      // with a flexible value, like a positive literal.
      if (int.TryParse(literal, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
        expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(intValue)), ArtifactScanSt.StType.TyDint, FSharpOption<long>.Some((long)intValue));
      else
        expr = failLoad<ArtifactScanSt.TypedExpr>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Integer literal out of int32 range: %s at line %d")).Invoke(literal).Invoke(litTok.Line));
    } else if (((tok.Kind == ArtifactScanSt.StTokenKind.TokOp) && ((tok.Text == null) ? ("-" == null) : tok.Text.Equals("-"))) && ((tokens[pos.contents].Kind == ArtifactScanSt.StTokenKind.TokReal))) {
      ArtifactScanSt.StToken litTok = NextToken(tokens, pos, null);
      string literal = ("-" + litTok.Text);
      float parsed = 0;
      // float.TryParse can return infinity for a value beyond the float range, so the IsFinite
      // check makes such a literal fail the load instead of becoming an infinite REAL. Every real
      // literal is typed REAL, never LREAL.
      if (float.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) && float.IsFinite(parsed)) {
        float value = parsed;
        expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue(value)), ArtifactScanSt.StType.TyReal, null);
      } else {
        expr = failLoad<ArtifactScanSt.TypedExpr>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Invalid or non-finite REAL literal: %s at line %d")).Invoke(literal).Invoke(litTok.Line));
      }
    } else if ((tok.Kind == ArtifactScanSt.StTokenKind.TokOp) && ((tok.Text == null) ? ("-" == null) : tok.Text.Equals("-"))) {
      ArtifactScanSt.TypedExpr operand = ParseExpression(tokens, varsByName, pos, 7, depth + 1);
      switch (operand.Type.Tag) {
        case 1: case 2: case 3: case 4: {
          // The flexible value is set to null, so a negated variable or a negated parenthesised
          // literal is never narrowed to INT.
          expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarUnary("-", operand.Expr), operand.Type, null);
          break;
        }
        default: expr = failLoad<ArtifactScanSt.TypedExpr>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Unary \'-\' requires numeric operand, got %s at line %d")).Invoke(operand.Type.Name).Invoke(tok.Line));
          break;
      }
    } else if (tok.Kind == ArtifactScanSt.StTokenKind.TokTypedLit) {
      // The third item of the parsed tuple is ignored, so typed literals are never flexible and
      // always keep their declared type in alignBinaryTypes.
      Tuple<ScalarValue, ArtifactScanSt.StType, FSharpOption<long>> parsedLit = parseTypedLiteralToken(tok.Text, tok.Line);
      ScalarValue litValue = parsedLit.Item1;
      expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarLiteral(litValue), parsedLit.Item2, null);
    } else if (tok.Kind == ArtifactScanSt.StTokenKind.TokInt) {
      int intValue = 0;
      // NumberStyles.None allows digits only, which works because the sign is handled by the
      // negative-literal branch. Example: 40000 becomes DINT with flexible value 40000, and
      // 3000000000 fails the int32 range check.
      if (int.TryParse(tok.Text, NumberStyles.None, CultureInfo.InvariantCulture, out intValue))
        expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(intValue)), ArtifactScanSt.StType.TyDint, FSharpOption<long>.Some((long)intValue));
      else
        expr = failLoad<ArtifactScanSt.TypedExpr>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Integer literal out of int32 range: %s at line %d")).Invoke(tok.Text).Invoke(tok.Line));
    } else if (tok.Kind == ArtifactScanSt.StTokenKind.TokReal) {
      float parsed = 0;
      if (float.TryParse(tok.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) && float.IsFinite(parsed)) {
        float value = parsed;
        expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue(value)), ArtifactScanSt.StType.TyReal, null);
      } else {
        expr = failLoad<ArtifactScanSt.TypedExpr>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Real literal out of float32 range: %s at line %d")).Invoke(tok.Text).Invoke(tok.Line));
      }
    } else if (tok.Kind == ArtifactScanSt.StTokenKind.TokString) {
      expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarLiteral(ScalarValue.NewStringValue(tok.Text)), ArtifactScanSt.StType.TyString, null);
    } else if ((tok.Kind == ArtifactScanSt.StTokenKind.TokWord) && ((string.Equals(word, "REAL_TO_LREAL", StringComparison.Ordinal) || string.Equals(word, "ABS", StringComparison.Ordinal)) && ((tokens[pos.contents].Text == null) ? ("(" == null) : tokens[pos.contents].Text.Equals("(")))) {
      // The token consumed here is the '(' that was checked above. The argument is then parsed
      // with minP 1 up to the closing ')'.
      ArtifactScanSt.StToken kw = NextToken(tokens, pos, null);
      ArtifactScanSt.TypedExpr operand = ParseExpression(tokens, varsByName, pos, 1, depth + 1);
      ExpectWord(tokens, pos, ")");
      if (string.Equals(word, "REAL_TO_LREAL", StringComparison.Ordinal)) {
        if (!operand.Type.Equals(ArtifactScanSt.StType.TyReal))
          failLoad<Unit>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("REAL_TO_LREAL requires REAL operand, got %s at line %d")).Invoke(operand.Type.Name).Invoke(tok.Line));
        expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarUnary("REAL_TO_LREAL", operand.Expr), ArtifactScanSt.StType.TyLReal, null);
      } else {
        switch (operand.Type.Tag) {
          case 1: case 2: case 3: case 4: {
            expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarUnary("ABS", operand.Expr), operand.Type, null);
            break;
          }
          default: expr = failLoad<ArtifactScanSt.TypedExpr>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("ABS requires numeric operand, got %s at line %d")).Invoke(operand.Type.Name).Invoke(tok.Line));
            break;
        }
      }
    } else if (tok.Kind == ArtifactScanSt.StTokenKind.TokWord) {
      // Any other word that is directly followed by '(' is rejected as a function call, before any
      // variable lookup is tried.
      if ((tokens[pos.contents].Text == null) ? ("(" == null) : tokens[pos.contents].Text.Equals("("))
        failLoad<Unit>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Unsupported ST function call \'%s\' at line %d")).Invoke(tok.Text).Invoke(tok.Line));
      validateIecIdent("variable reference", tok.Text);
      ArtifactScanSt.StVarDecl vd = null;
      // The lookup uses tok.Text as written, not the upper-cased word.
      if (varsByName.TryGetValue(tok.Text, out vd)) {
        // Tags 1 and 2 map to IntegerKind, 3 to RealKind, 4 to LRealKind and 5 to StringKind.
        // Every other tag maps to BooleanKind.
        ScalarKind kind = ((vd.Type.Tag == 1 || vd.Type.Tag == 2) ? ScalarKind.IntegerKind : ((vd.Type.Tag == 3) ? ScalarKind.RealKind : ((vd.Type.Tag == 4) ? ScalarKind.LRealKind : ((vd.Type.Tag == 5) ? ScalarKind.StringKind : ScalarKind.BooleanKind))));
        // The reference carries the declared name and type name from the declaration, not the
        // spelling used in the source.
        expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarBoundReference(vd.Name, kind, vd.Type.Name), vd.Type, null);
      } else {
        expr = failLoad<ArtifactScanSt.TypedExpr>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Undeclared ST variable \'%s\' at line %d")).Invoke(tok.Text).Invoke(tok.Line));
      }
    } else {
      // This branch also catches TokEof and stray operators such as ')' or '*' in operand
      // position, so an empty or truncated expression fails here.
      expr = failLoad<ArtifactScanSt.TypedExpr>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Unexpected token \'%s\' in ST expression at line %d")).Invoke(tok.Text).Invoke(tok.Line));
    }
    bool more = true;
    while (more) {
      // The operator is only peeked at here and is consumed after its precedence has been checked.
      // A token that stops the loop stays in place for the caller.
      ArtifactScanSt.StToken op = tokens[pos.contents];
      string opWord = ((op.Text == null) ? null : op.Text.ToUpperInvariant());
      int prec = OperatorPrecedence(opWord);
      // A precedence of 0 marks a token that is not a binary operator, such as ')', TokEof or a
      // statement word. Such a token always ends the loop whatever minP is.
      if (prec < minP || prec == 0) {
        more = false;
      } else {
        ArtifactScanSt.StToken consumed = NextToken(tokens, pos, null);
        // Parsing the right side with prec + 1 makes operators of equal precedence
        // left-associative. Example: for a - b - c, the right call returns at the second '-',
        // because its precedence is below prec + 1. This loop then builds (a - b) and picks up the
        // second '-' with c.
        ArtifactScanSt.TypedExpr rhs = ParseExpression(tokens, varsByName, pos, (prec + 1), depth + 1);
        if (string.Equals(opWord, "AND", StringComparison.Ordinal) || string.Equals(opWord, "OR", StringComparison.Ordinal) || string.Equals(opWord, "XOR", StringComparison.Ordinal)) {
          if (!((expr.Type.Equals(ArtifactScanSt.StType.TyBool)) && (rhs.Type.Equals(ArtifactScanSt.StType.TyBool)))) {
            failLoad<Unit>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<string, string, string, int>>("Logical %s requires BOOL operands, got %s and %s at line %d")).Invoke(opWord).Invoke(expr.Type.Name).Invoke(rhs.Type.Name).Invoke(op.Line));
          }
          // AND and OR map directly to binary nodes. XOR has no node of its own and is expanded to
          // (l and not r) or (not l and r), so each operand appears twice in the tree.
          ScalarExpression combined = ((!string.Equals(opWord, "AND", StringComparison.Ordinal)) ? ((!string.Equals(opWord, "OR", StringComparison.Ordinal)) ? ScalarExpression.NewScalarBinary("or", ScalarExpression.NewScalarBinary("and", expr.Expr, ScalarExpression.NewScalarUnary("not", rhs.Expr)), ScalarExpression.NewScalarBinary("and", ScalarExpression.NewScalarUnary("not", expr.Expr), rhs.Expr)) : ScalarExpression.NewScalarBinary("or", expr.Expr, rhs.Expr)) : ScalarExpression.NewScalarBinary("and", expr.Expr, rhs.Expr));
          expr = new ArtifactScanSt.TypedExpr(combined, ArtifactScanSt.StType.TyBool, null);
        } else if ((string.Equals(opWord, "=", StringComparison.Ordinal) || string.Equals(opWord, "==", StringComparison.Ordinal)) || (string.Equals(opWord, "<>", StringComparison.Ordinal) || string.Equals(opWord, "!=", StringComparison.Ordinal))) {
          Tuple<ArtifactScanSt.StType, ScalarExpression, ScalarExpression> aligned = alignBinaryTypes(opWord, expr, rhs, op.Line);
          ScalarExpression right = aligned.Item3;
          ScalarExpression left = aligned.Item2;
          // Both spellings of each operator are normalised to "==" or "!=". Equality accepts any
          // pair that alignBinaryTypes can unify, which includes BOOL and STRING, and always
          // yields BOOL.
          string cmpOp = ((string.Equals(opWord, "=", StringComparison.Ordinal) || string.Equals(opWord, "==", StringComparison.Ordinal)) ? "==" : "!=");
          expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarBinary(cmpOp, left, right), ArtifactScanSt.StType.TyBool, null);
        } else if ((string.Equals(opWord, "<", StringComparison.Ordinal) || string.Equals(opWord, "<=", StringComparison.Ordinal)) || (string.Equals(opWord, ">", StringComparison.Ordinal) || string.Equals(opWord, ">=", StringComparison.Ordinal))) {
          Tuple<ArtifactScanSt.StType, ScalarExpression, ScalarExpression> aligned = alignBinaryTypes(opWord, expr, rhs, op.Line);
          ScalarExpression right = aligned.Item3;
          ScalarExpression left = aligned.Item2;
          ArtifactScanSt.StType ty = aligned.Item1;
          // Ordering comparisons accept only the numeric tags 1 to 4 after alignment, so BOOL or
          // STRING operands fail the load even when both sides match. The operator text is passed
          // on unchanged.
          switch (ty.Tag) {
            case 1: case 2: case 3: case 4: {
              expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarBinary(opWord, left, right), ArtifactScanSt.StType.TyBool, null);
              break;
            }
            default: failLoad<Unit>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("Comparison \'%s\' does not support %s at line %d")).Invoke(opWord).Invoke(ty.Name).Invoke(op.Line));
              break;
          }
        } else if ((string.Equals(opWord, "+", StringComparison.Ordinal) || string.Equals(opWord, "-", StringComparison.Ordinal)) || (string.Equals(opWord, "*", StringComparison.Ordinal) || string.Equals(opWord, "/", StringComparison.Ordinal))) {
          Tuple<ArtifactScanSt.StType, ScalarExpression, ScalarExpression> aligned = alignBinaryTypes(opWord, expr, rhs, op.Line);
          ScalarExpression right = aligned.Item3;
          ScalarExpression left = aligned.Item2;
          ArtifactScanSt.StType ty = aligned.Item1;
          switch (ty.Tag) {
            case 1: case 2: case 3: case 4: {
              // The result keeps the aligned type, so INT + INT stays INT, and an INT variable
              // plus a fitting literal is also INT.
              expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarBinary(opWord, left, right), ty, null);
              break;
            }
            default: failLoad<Unit>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("Arithmetic \'%s\' does not support %s at line %d")).Invoke(opWord).Invoke(ty.Name).Invoke(op.Line));
              break;
          }
        } else if (string.Equals(opWord, "MOD", StringComparison.Ordinal) || string.Equals(opWord, "%", StringComparison.Ordinal)) {
          Tuple<ArtifactScanSt.StType, ScalarExpression, ScalarExpression> aligned = alignBinaryTypes(opWord, expr, rhs, op.Line);
          ScalarExpression right = aligned.Item3;
          ScalarExpression left = aligned.Item2;
          ArtifactScanSt.StType ty = aligned.Item1;
          // MOD and '%' are both emitted as "%". They are allowed only when alignment yields an
          // integer type, so REAL operands, or an integer literal next to a REAL, fail the load.
          switch (ty.Tag) {
            case 1: case 2: {
              expr = new ArtifactScanSt.TypedExpr(ScalarExpression.NewScalarBinary("%", left, right), ty, null);
              break;
            }
            default: failLoad<Unit>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("MOD requires INT/DINT operands, got %s at line %d")).Invoke(ty.Name).Invoke(op.Line));
              break;
          }
        } else {
          // Reached by any token that has a nonzero precedence in OperatorPrecedence but is not
          // handled by one of the branches above.
          failLoad<Unit>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Unsupported binary operator \'%s\' at line %d")).Invoke(op.Text).Invoke(op.Line));
        }
      }
    }
    // Here pos points at the token that ended the loop, so callers such as the parenthesis branch
    // can check it with ExpectWord.
    return expr;
  }
}
