/*
 * Type-checks guard expressions from a token array and, where it can, folds constant arithmetic to
 * a value. The parsers share a cursor and the known and valid flags as mutable references. Parsing
 * descends from ParseUnaryNot through ParseEdgeFunction to ParseComparison. ParseOperand reads a
 * single literal, while EvaluateArithmetic and EvaluateLogical combine two typed operands. Each
 * result pairs a GuardArithmeticType with an optional double, which stays empty for strings,
 * booleans and anything not computed. In this code, kind mismatches clear valid, values that
 * cannot be parsed or computed clear known, and failures return NotChecked instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core;

public static partial class CoreEngine {
  /// <summary>
  /// True only for exactly six tokens where positions 1 and 4 are "." operators and dju accepts
  /// positions 0, 2, 3 and 5. Any other length returns false before an index is read, so short
  /// arrays cannot go out of range.
  /// </summary>
  internal static bool IsDottedVersionPattern(CoreEngine.Tok[] tokens) {
    if (((tokens.Length == 6) && (string.Equals(tokens[1].duo, "OP") && (string.Equals(tokens[1].dup, ".") && (string.Equals(tokens[4].duo, "OP") && (string.Equals(tokens[4].dup, ".") && (dju(tokens[0]) && (dju(tokens[2]) && dju(tokens[3]))))))))) {
      return dju(tokens[5]);
    }

    return false;
  }

  /// <summary>
  /// Bounds-checks the shared cursor before reading, so a cursor at or past the end gives false
  /// rather than an index error. Only the token text is compared, not its kind, and the cursor is
  /// not moved.
  /// </summary>
  internal static bool IsTokenValueAt(CoreEngine.Tok[] tokens, FSharpRef<int> cursor, string value) {
    if (cursor.contents < tokens.Length) {
      return string.Equals(tokens[cursor.contents].dup, value);
    }

    return false;
  }

  /// <summary>
  /// Turns literal text into a typed operand: integer text must fit a 32-bit int, and other text
  /// must be a finite float. Either value is widened to double. On failure known is cleared and
  /// NotChecked with no value is returned. For example "-5" gives IntOperand with -5.0, while
  /// "2147483648" fails int parsing and clears known.
  /// </summary>
  internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> ParseNumericLiteral(FSharpRef<bool> known, string text, bool isInteger) {
    if (isInteger) {
      int intValue;
      // AllowLeadingSign lets the sign that ParseOperand prepends, as in "+7" or "-7", parse. The
      // invariant culture keeps the result independent of machine settings.
      if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out intValue)) {
        return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.IntOperand, FSharpOption<double>.Some((double)intValue));
      }

      known.contents = false;
      return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
    }

    float floatValue;
    // Text beyond float range parses to infinity, and the IsFinite check rejects it, so such a
    // literal clears known instead of carrying an infinite value.
    if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue) && float.IsFinite(floatValue)) {
      return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.FloatOperand, FSharpOption<double>.Some((double)floatValue));
    }

    known.contents = false;
    return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
  }

  /// <summary>
  /// Integer literals come as INT tokens, while decimal literals are recognised as OP tokens whose
  /// text is digits, a dot and digits, such as "1.5". A bare "1." or ".5" does not match.
  /// </summary>
  internal static bool IsNumericToken(CoreEngine.Tok token) {
    if (string.Equals(token.duo, "INT")) {
      return true;
    }

    if (string.Equals(token.duo, "OP")) {
      return Regex.IsMatch(token.dup, "^\\d+\\.\\d+$");
    }

    return false;
  }

  /// <summary>
  /// Walks the F# list by hand: the empty list is the node whose TailOrNull is null, so the loop
  /// stops there without reading its head. Only the string argument is compared, using ordinal
  /// equality.
  /// </summary>
  internal static bool ContainsLiteral<T>(string value, T element, FSharpList<string> list) {
    while (list.TailOrNull != null) {
      if (string.Equals(value, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  /// <summary>
  /// Reads one operand after an optional sign and consumes one token after the sign check, even
  /// when that operand is rejected. Numeric tokens go through ParseNumericLiteral. Otherwise only
  /// two unsigned forms are accepted, both with no value: a string without a backslash
  /// (StringOperand) or the identifier true or false (BoolOperand). Neither is accepted when
  /// numericOnly is set. Anything else clears known and yields NotChecked.
  /// </summary>
  internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> ParseOperand(CoreEngine.Tok[] tokens, FSharpRef<int> cursor, FSharpRef<bool> known, bool numericOnly) {
    // The "+" check runs first: the sign is "+" if djy accepts "+", otherwise "-" if it accepts
    // "-", otherwise empty.
    string sign = ((!djy(tokens, cursor, "+")) ? (djy(tokens, cursor, "-") ? "-" : "") : "+");
    // Running out of tokens, for example after a trailing "-", clears known.
    if (cursor.contents >= tokens.Length) {
      known.contents = false;
      return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
    }

    CoreEngine.Tok tok = tokens[cursor.contents];
    cursor.contents++;
    if (IsNumericToken(tok)) {
      // The sign is joined to the token text, so "-" then INT "3" parses "-3" as IntOperand -3.0,
      // and "+" then OP "1.5" parses "+1.5" as FloatOperand 1.5.
      return ParseNumericLiteral(known, sign + tok.dup, string.Equals(tok.duo, "INT"));
    }

    // A sign before a non-numeric token, as in "-true", is rejected. So is any non-numeric token
    // when numericOnly is set.
    if (!string.Equals(sign, "") || numericOnly) {
      known.contents = false;
      return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
    }

    // Strings containing a backslash are not classified and fall through to the NotChecked result.
    if (string.Equals(tok.duo, "STR") && !tok.dup.Contains("\\")) {
      return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.StringOperand, null);
    }

    // Only the exact lowercase identifiers true and false count as booleans; other identifiers
    // clear known.
    if (string.Equals(tok.duo, "IDENT")) {
      string identifier = tok.dup;
      var list = ListModule.OfArray(new string[2] { "true", "false" });
      if (ContainsLiteral(identifier, identifier, list)) {
        return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.BoolOperand, null);
      }
    }

    known.contents = false;
    return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
  }

  /// <summary>
  /// Compares two kinds with F# structural equality, for the list walk in ContainsKind.
  /// </summary>
  internal static bool KindEquals(CoreEngine.GuardArithmeticType leftKind, CoreEngine.GuardArithmeticType listElement) {
    return leftKind.Equals(listElement, LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Same hand-walk as ContainsLiteral, over GuardArithmeticType values.
  /// </summary>
  internal static bool ContainsKind<T>(CoreEngine.GuardArithmeticType leftKind, T element, FSharpList<CoreEngine.GuardArithmeticType> list) {
    while (list.TailOrNull != null) {
      if (KindEquals(leftKind, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  /// <summary>
  /// Same ordinal list walk as ContainsLiteral; EvaluateArithmetic uses it to single out "/" and
  /// "%".
  /// </summary>
  internal static bool ContainsDivisionOp<T>(string op, T element, FSharpList<string> list) {
    while (list.TailOrNull != null) {
      if (string.Equals(op, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  /// <summary>
  /// Combines two typed operands with a binary arithmetic operator. Both kinds must match and be
  /// IntOperand or FloatOperand, and "%" needs integers; breaking either rule clears valid. Results
  /// that cannot be computed, such as division by zero or int overflow, clear known instead. The
  /// arithmetic runs in double and is then checked against the range of the operand kind.
  /// </summary>
  internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> EvaluateArithmetic(FSharpRef<bool> known, FSharpRef<bool> valid, string op, CoreEngine.GuardArithmeticType leftKind, FSharpOption<double> leftValue, CoreEngine.GuardArithmeticType rightKind, FSharpOption<double> rightValue) {
    bool isInt = leftKind.Equals(CoreEngine.GuardArithmeticType.IntOperand, LanguagePrimitives.GenericEqualityComparer);
    bool isFloat = leftKind.Equals(CoreEngine.GuardArithmeticType.FloatOperand, LanguagePrimitives.GenericEqualityComparer);
    if (!leftKind.Equals(rightKind, LanguagePrimitives.GenericEqualityComparer) || !ContainsKind(leftKind, leftKind, ListModule.OfArray(new CoreEngine.GuardArithmeticType[2] {
          CoreEngine.GuardArithmeticType.IntOperand,
          CoreEngine.GuardArithmeticType.FloatOperand
        })) || (string.Equals(op, "%") && !isInt)) {
      valid.contents = false;
      return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
    }

    // Division and remainder are undefined for a missing or zero divisor. For integers,
    // int.MinValue divided by -1 would be 2147483648, one past int.MaxValue. That case is also
    // undefined, as is a missing left value with divisor -1.
    if (ContainsDivisionOp(op, op, ListModule.OfArray(new string[2] { "/", "%" }))) {
      bool undefined;
      if (rightValue == null || rightValue.Value == 0.0) {
        undefined = true;
      } else if (isInt && rightValue.Value == -1.0) {
        undefined = leftValue == null || leftValue.Value == int.MinValue;
      } else {
        undefined = false;
      }

      if (undefined) {
        known.contents = false;
        return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
      }
    }

    // If either value is missing, or the operator is not one of the five listed, the result stays
    // empty but the kind is still returned. Integer division truncates toward zero, so -7 / 2
    // gives -3.5, then -3. The double remainder keeps the dividend's sign, so -7 % 2 gives -1.
    FSharpOption<double> result = ((leftValue != null && rightValue != null) ? op switch {
      "+" => FSharpOption<double>.Some(leftValue.Value + rightValue.Value),
      "-" => FSharpOption<double>.Some(leftValue.Value - rightValue.Value),
      "*" => FSharpOption<double>.Some(leftValue.Value * rightValue.Value),
      "/" => FSharpOption<double>.Some(isInt ? Math.Truncate(leftValue.Value / rightValue.Value) : (leftValue.Value / rightValue.Value)),
      "%" => FSharpOption<double>.Some(leftValue.Value % rightValue.Value),
      _ => null,
    } : null);
    if (result != null) {
      double value = result.Value;
      // Integer results must fit 32 bits. For example, 2147483647 + 1 computes 2147483648.0 in
      // double and clears known.
      if (isInt && (value < int.MinValue || value > int.MaxValue)) {
        known.contents = false;
        return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
      }

      // Float results must stay finite at float precision. For example, 3e38 * 10 is finite as a
      // double but becomes infinity once cast to float, which clears known.
      if (isFloat && !float.IsFinite((float)value)) {
        known.contents = false;
        return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
      }

      if (isFloat) {
        // Rounds the double result to float precision, matching how float literals were parsed.
        return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.FloatOperand, FSharpOption<double>.Some((double)(float)value));
      }
    }

    // Integer results and empty results come back with the left kind unchanged.
    return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(leftKind, result);
  }

  /// <summary>
  /// Requires both operands of a logical operator to be booleans and clears valid otherwise. It
  /// always returns BoolOperand with no value, so boolean results are never folded and the operator
  /// itself is never needed.
  /// </summary>
  internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<T>> EvaluateLogical<T>(FSharpRef<bool> valid, CoreEngine.GuardArithmeticType leftKind, FSharpOption<double> leftValue, CoreEngine.GuardArithmeticType rightKind, FSharpOption<double> rightValue) {
    if (!leftKind.Equals(CoreEngine.GuardArithmeticType.BoolOperand, LanguagePrimitives.GenericEqualityComparer) || !rightKind.Equals(CoreEngine.GuardArithmeticType.BoolOperand, LanguagePrimitives.GenericEqualityComparer)) {
      valid.contents = false;
    }

    return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<T>>(CoreEngine.GuardArithmeticType.BoolOperand, null);
  }

  internal static bool UnaryKindEquals(CoreEngine.GuardArithmeticType kind, CoreEngine.GuardArithmeticType listElement) {
    return kind.Equals(listElement, LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Same kind list walk as ContainsKind; ParseUnaryNot uses it to spot numeric and string
  /// operands.
  /// </summary>
  internal static bool ContainsUnaryKind<T>(CoreEngine.GuardArithmeticType kind, T element, FSharpList<CoreEngine.GuardArithmeticType> list) {
    while (list.TailOrNull != null) {
      if (UnaryKindEquals(kind, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  /// <summary>
  /// Handles any run of prefix "not" by recursing on itself at depth + 1, and otherwise hands off
  /// to ParseEdgeFunction. A not always yields BoolOperand with no value, even over a wrong-kind
  /// operand, so parsing continues past the error.
  /// </summary>
  internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> ParseUnaryNot(CoreEngine.Tok[] tokens, List<CoreEngine.Tok> unaryNotErrors, List<CoreEngine.Tok> stringOrderingErrors, FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> resolve, FSharpRef<int> cursor, FSharpRef<bool> known, FSharpRef<bool> valid, FSharpRef<bool> waiverEligible, FSharpRef<int> steps, int depth) {
    // dka decides from known, steps and depth whether parsing may go on. When it refuses, known is
    // cleared and no token is consumed.
    if (!dka(known, steps, depth)) {
      known.contents = false;
      return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.NotChecked, null);
    }

    // The IDENT kind check keeps a token of another kind whose text is "not" from counting as the
    // operator, since IsTokenValueAt compares text only.
    if (((cursor.contents < tokens.Length) && string.Equals(tokens[cursor.contents].duo, "IDENT")) && IsTokenValueAt(tokens, cursor, "not")) {
      CoreEngine.Tok notToken = tokens[cursor.contents];
      cursor.contents++;
      Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple = ParseUnaryNot(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth + 1);
      CoreEngine.GuardArithmeticType operandKind = tuple.Item1;
      // Any non-boolean operand clears valid, including a NotChecked one.
      if (!operandKind.Equals(CoreEngine.GuardArithmeticType.BoolOperand, LanguagePrimitives.GenericEqualityComparer)) {
        valid.contents = false;
      }

      var nonBoolKinds = ListModule.OfArray(new CoreEngine.GuardArithmeticType[3] {
        CoreEngine.GuardArithmeticType.IntOperand,
        CoreEngine.GuardArithmeticType.FloatOperand,
        CoreEngine.GuardArithmeticType.StringOperand
      });
      // Only concrete int, float or string operands record the not token in unaryNotErrors. A
      // NotChecked operand clears valid but adds no entry. In "not not 5", only the inner not is
      // recorded, since the outer one sees a boolean.
      if (ContainsUnaryKind(operandKind, operandKind, nonBoolKinds)) {
        unaryNotErrors.Add(notToken);
      }

      return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.BoolOperand, null);
    }

    return ParseEdgeFunction(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
  }

  internal static bool ContainsEdgeKeyword<T>(string value, T element, FSharpList<string> list) {
    while (list.TailOrNull != null) {
      if (string.Equals(value, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  /// <summary>
  /// Recognises rise(...) and fall(...): the argument is parsed by dkk at depth + 1 between "(" and
  /// ")" read through djz. The argument must be boolean, else valid is cleared, and the result is
  /// BoolOperand with no value. Any other token goes on to ParseComparison.
  /// </summary>
  internal static Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> ParseEdgeFunction(CoreEngine.Tok[] tokens, List<CoreEngine.Tok> unaryNotErrors, List<CoreEngine.Tok> stringOrderingErrors, FSharpFunc<FSharpList<CoreEngine.Tok>, FSharpOption<Tuple<CoreEngine.GuardArithmeticType, bool>>> resolve, FSharpRef<int> cursor, FSharpRef<bool> known, FSharpRef<bool> valid, FSharpRef<bool> waiverEligible, FSharpRef<int> steps, int depth) {
    if ((cursor.contents < tokens.Length) && string.Equals(tokens[cursor.contents].duo, "IDENT")) {
      string identifier = tokens[cursor.contents].dup;
      var list = ListModule.OfArray(new string[2] { "rise", "fall" });
      // The lookahead for "(" keeps a plain rise or fall identifier from being taken here; it
      // falls through to ParseComparison instead.
      if (ContainsEdgeKeyword(identifier, identifier, list) && (cursor.contents + 1 < tokens.Length) && string.Equals(tokens[cursor.contents + 1].dup, "(")) {
        // Steps over the keyword only; the "(" is left for djz to read.
        cursor.contents++;
        djz(tokens, cursor, known, "(");
        Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple = dkk(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth + 1);
        CoreEngine.GuardArithmeticType argumentKind = tuple.Item1;
        djz(tokens, cursor, known, ")");
        if (!argumentKind.Equals(CoreEngine.GuardArithmeticType.BoolOperand, LanguagePrimitives.GenericEqualityComparer)) {
          valid.contents = false;
        }

        return new Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>>(CoreEngine.GuardArithmeticType.BoolOperand, null);
      }
    }

    return ParseComparison(tokens, unaryNotErrors, stringOrderingErrors, resolve, cursor, known, valid, waiverEligible, steps, depth);
  }

  /// <summary>
  /// Same ordinal list walk as ContainsLiteral.
  /// </summary>
  internal static bool ContainsValue<T>(string value, T element, FSharpList<string> list) {
    while (list.TailOrNull != null) {
      if (string.Equals(value, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  /// <summary>
  /// Same ordinal list walk as ContainsLiteral.
  /// </summary>
  internal static bool ContainsOperator<T>(string op, T element, FSharpList<string> list) {
    while (list.TailOrNull != null) {
      if (string.Equals(op, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  internal static bool LeftKindEquals(CoreEngine.GuardArithmeticType leftKind, CoreEngine.GuardArithmeticType listElement) {
    return leftKind.Equals(listElement, LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Same kind list walk as ContainsKind, for a left operand's kind.
  /// </summary>
  internal static bool ContainsLeftKind<T>(CoreEngine.GuardArithmeticType leftKind, T element, FSharpList<CoreEngine.GuardArithmeticType> list) {
    while (list.TailOrNull != null) {
      if (LeftKindEquals(leftKind, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  internal static bool RightKindEquals(CoreEngine.GuardArithmeticType rightKind, CoreEngine.GuardArithmeticType listElement) {
    return rightKind.Equals(listElement, LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Same kind list walk as ContainsKind, for a right operand's kind.
  /// </summary>
  internal static bool ContainsRightKind<T>(CoreEngine.GuardArithmeticType rightKind, T element, FSharpList<CoreEngine.GuardArithmeticType> list) {
    while (list.TailOrNull != null) {
      if (RightKindEquals(rightKind, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  /// <summary>
  /// Same ordinal list walk as ContainsLiteral, for comparison operators.
  /// </summary>
  internal static bool ContainsComparisonOperator<T>(string op, T element, FSharpList<string> list) {
    while (list.TailOrNull != null) {
      if (string.Equals(op, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  internal static bool OperandKindEquals(CoreEngine.GuardArithmeticType leftKind, CoreEngine.GuardArithmeticType listElement) {
    return leftKind.Equals(listElement, LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Same kind list walk as ContainsKind.
  /// </summary>
  internal static bool ContainsOperandKind<T>(CoreEngine.GuardArithmeticType leftKind, T element, FSharpList<CoreEngine.GuardArithmeticType> list) {
    while (list.TailOrNull != null) {
      if (OperandKindEquals(leftKind, list.HeadOrDefault)) {
        return true;
      }

      list = list.TailOrNull;
    }

    return false;
  }

  /// <summary>
  /// Parses the next operand as a right side, discards its value, and clears valid when it is
  /// NotChecked or differs in kind from leftKind. For example, IntOperand on the left with a string
  /// on the right clears valid. A right side that cannot be parsed also clears known inside
  /// ParseOperand.
  /// </summary>
  internal static void CheckRightOperand(CoreEngine.Tok[] tokens, CoreEngine.GuardArithmeticType leftKind, FSharpRef<int> cursor, FSharpRef<bool> known, FSharpRef<bool> valid, Unit unit) {
    Tuple<CoreEngine.GuardArithmeticType, FSharpOption<double>> tuple = ParseOperand(tokens, cursor, known, numericOnly: false);
    CoreEngine.GuardArithmeticType rightKind = tuple.Item1;
    if (rightKind.Equals(CoreEngine.GuardArithmeticType.NotChecked, LanguagePrimitives.GenericEqualityComparer) || !rightKind.Equals(leftKind, LanguagePrimitives.GenericEqualityComparer)) {
      valid.contents = false;
    }
  }
}
