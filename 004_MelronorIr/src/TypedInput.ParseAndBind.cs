/*
 * Turns expression source text into ScalarExpression trees, then replaces the name references in
 * those trees with bound references taken from a list of ScalarBinding records. The parser climbs
 * precedence over a lexeme array and advances one shared position cell. When allowModulo is set,
 * which parseExecution does for ds2/v2 by passing the flag to parseRaw, it also accepts 'x in [lo,
 * hi]' ranges and 'x in {a, b}' sets and rewrites them into comparisons joined by and/or. Parser
 * and resolver failures are thrown as InputFailure, and the public entry points run the work
 * through protect so callers get an FSharpResult. Undotted names are first tried as direct
 * sys-scope and current-scope lookups, and other names go through candidate spellings built from
 * the scope chain, which must match exactly one binding.
 */
#pragma warning disable 1591

namespace Melronor.Ir {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Control;
  using System.Text.Json;
  using System.Numerics;
  using static Melronor.Ir.TypedInput;
  
  public static partial class TypedInput
  {
    /// <summary>
    /// Precedence-climbing parser. It reads one primary and then folds in infix operators whose
    /// precedence from precedence is at least the minimum. The shared position is advanced in place, so a
    /// caller sees where parsing stopped. Errors are raised as InputFailure and turned into results
    /// by the public entry points.
    /// </summary>
    internal static global::Melronor.Ir.ScalarExpression parseExpression(bool allowModulo, string source, global::Melronor.Ir.TypedInput.Lexeme[] tokens, FSharpRef<int> position, int minimum)
    {
      FSharpRef<global::Melronor.Ir.ScalarExpression> left;
      // The first lexeme is always consumed to form the primary. Its tag picks the branch: number,
      // text, name, prefix operator or parenthesized group.
      var matchValue = nextLexeme(tokens, position, null);
      string value;
      global::Melronor.Ir.ScalarExpression expression;
      switch (matchValue.Tag) {
        case 0:
          {
            value = ((global::Melronor.Ir.TypedInput.Lexeme.Number)matchValue).item;
            expression = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(parseNumber(value));
            break;
          }
        case 1:
          {
            value = ((global::Melronor.Ir.TypedInput.Lexeme.Text)matchValue).item;
            expression = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewStringValue(value));
            break;
          }
        case 2:
          {
            var token = (global::Melronor.Ir.TypedInput.Lexeme.Name)matchValue;
            // Only the exact lowercase words true and false become boolean literals, by ordinal
            // comparison. Any other name, including 'True', stays an unresolved reference for
            // bindReferences to look up later.
            if (string.Equals(token.item, "true")) {
              expression = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(true));
            }
            else if (string.Equals(token.item, "false")) {
              expression = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(false));
            }
            else {
              value = token.item;
              expression = global::Melronor.Ir.ScalarExpression.NewScalarReference(value);
            }

            break;
          }
        case 3:
          {
            var token = (global::Melronor.Ir.TypedInput.Lexeme.Operator)matchValue;
            // 'not' parses its operand at minimum 3, so precedence-3 comparisons and anything
            // tighter bind inside it. For example, 'not a = b' becomes not(a = b).
            if (string.Equals(token.item, "not")) {
              value = token.item;
              expression = global::Melronor.Ir.ScalarExpression.NewScalarUnary(value, parseExpression(allowModulo, source, tokens, position, 3));
            }
            else if (string.Equals(token.item, "-")) {
              value = token.item;
              // Peeks at the next lexeme without consuming it. If it is the number 2147483648,
              // with any leading zeros ignored, the sign and the number are folded into
              // int.MinValue. That magnitude is one above int.MaxValue, so '-2147483648' yields
              // the integer minimum directly rather than negating an out-of-range positive
              // literal.
              var matchValue_1 = tokens[position.contents];
              if (matchValue_1.Tag == 0 ? string.Equals(((global::Melronor.Ir.TypedInput.Lexeme.Number)matchValue_1).item.TrimStart('0'), "2147483648") : false) {
                nextLexeme(tokens, position, null);
                expression = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(int.MinValue));
              }
              else {
                // Other negations parse their operand at minimum 7, so only operators of
                // precedence 7 or higher bind inside the sign. Lower operators are folded by this
                // call's loop, with the negated value as their left side.
                expression = global::Melronor.Ir.ScalarExpression.NewScalarUnary(value, parseExpression(allowModulo, source, tokens, position, 7));
              }
            }
            else if (string.Equals(token.item, "+")) {
              value = token.item;
              expression = global::Melronor.Ir.ScalarExpression.NewScalarUnary(value, parseExpression(allowModulo, source, tokens, position, 7));
            }
            else {
              // Any other operator in primary position cannot start an expression and is rejected.
              throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_PARSE", "Expected a scalar, reference or parenthesized expression", source, ""));
            }

            break;
          }
        case 4:
          {
            // A parenthesized group restarts at minimum 0, so every operator is accepted inside
            // it. The recursive call keeps its own comparison flag, so 'a = (b = c)' is allowed
            // where 'a = b = c' is not.
            var left_1 = parseExpression(allowModulo, source, tokens, position, 0);
            var matchValue_2 = nextLexeme(tokens, position, null);
            var right = global::Melronor.Ir.TypedInput.Lexeme.Right;
            // The group must end with Right. Otherwise the lexeme just consumed is reported as a
            // missing closing parenthesis.
            if (!(matchValue_2.Equals(right, LanguagePrimitives.GenericEqualityComparer))) {
              throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_PARSE", "Missing closing parenthesis", source, ""));
            }

            expression = left_1;
            break;
          }
        default:
          {
            throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_PARSE", "Expected a scalar, reference or parenthesized expression", source, ""));
          }
      }
      // The running left operand is kept in a ref cell so the set-membership lambda further down
      // can read it while building its equality tests.
      left = new FSharpRef<global::Melronor.Ir.ScalarExpression>(expression);
      var looping = true;
      // Records whether a precedence-3 operator or 'in' has already been folded at this level. A
      // second one raises the non-associativity error, so 'a < b < c' fails while '(a < b) < c'
      // parses.
      var nonAssociative = false;
      while (looping) {
        // Peeks at the next lexeme. Only an operator or the name 'in' can extend the expression;
        // anything else ends the loop without consuming it.
        var matchValue_3 = tokens[position.contents];
        global::Melronor.Ir.TypedInput.Lexeme _arg5;
        switch (matchValue_3.Tag) {
          case 3:
            {
              var token_2 = (global::Melronor.Ir.TypedInput.Lexeme.Operator)matchValue_3;
              var op = token_2.item;
              // The right operand is parsed at precedence + 1, which makes operators
              // left-associative. For two operators of equal precedence p, the right-hand call
              // stops before the second one, so this loop folds it next and the tree groups as (a
              // op b) op c. An operator below minimum ends the loop and is left for an outer call.
              if (precedence(op) >= minimum) {
                if (precedence(op) == 3 ? nonAssociative : false) {
                  throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_PARSE", "Comparison operators are non-associative; use explicit parentheses", source, ""));
                }

                if (precedence(op) == 3) {
                  nonAssociative = true;
                }

                // Consumes the operator before the right operand is parsed, so the recursive call
                // starts on the operand's first lexeme.
                nextLexeme(tokens, position, null);
                var rightMinimum = precedence(op) + 1;
                var right_1 = parseExpression(allowModulo, source, tokens, position, rightMinimum);
                left.contents = global::Melronor.Ir.ScalarExpression.NewScalarBinary(op, left.contents, right_1);
              }
              else {
                looping = false;
              }

              break;
            }
          case 2:
            {
              var token_3 = (global::Melronor.Ir.TypedInput.Lexeme.Name)matchValue_3;
              // 'in' arrives as a Name lexeme, not an Operator, and is a membership test only when
              // allowModulo is true. Otherwise the loop ends and the name stays at the current
              // position for the caller.
              if (string.Equals(token_3.item, "in") ? allowModulo : false) {
                // 'in' sits at precedence 3 like comparisons and shares their flag. For example,
                // 'x in [1, 2] = y' and 'a < b in {1}' both raise the non-associativity error.
                if (3 >= minimum) {
                  if (nonAssociative) {
                    throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_PARSE", "Comparison operators are non-associative; use explicit parentheses", source, ""));
                  }

                  nonAssociative = true;
                  // The first call consumes 'in' and the second takes the lexeme that opens the
                  // collection; its tag chooses range or set.
                  nextLexeme(tokens, position, null);
                  var matchValue_4 = nextLexeme(tokens, position, null);
                  switch (matchValue_4.Tag) {
                    case 6:
                      {
                        Tuple<global::Melronor.Ir.ScalarExpression, global::Melronor.Ir.ScalarValue> tuple_1;
                        // collectionLiteral returns each bound as a pair. The constant value
                        // drives the checks below, and the expression goes into the rewritten
                        // tree.
                        tuple_1 = collectionLiteral(source, tokens, position, null);
                        var lower = tuple_1.Item2;
                        var lowerExpression = tuple_1.Item1;
                        _arg5 = nextLexeme(tokens, position, null);
                        var comma = global::Melronor.Ir.TypedInput.Lexeme.Comma;
                        if (!(_arg5.Equals(comma, LanguagePrimitives.GenericEqualityComparer))) {
                          throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_PARSE", "Expected ',' between range bounds", source, ""));
                        }

                        tuple_1 = collectionLiteral(source, tokens, position, null);
                        var upper = tuple_1.Item2;
                        var upperExpression = tuple_1.Item1;
                        _arg5 = nextLexeme(tokens, position, null);
                        var rightBracket = global::Melronor.Ir.TypedInput.Lexeme.RightBracket;
                        if (!(_arg5.Equals(rightBracket, LanguagePrimitives.GenericEqualityComparer))) {
                          throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_PARSE", "Missing closing ']' in range collection", source, ""));
                        }

                        var matchValue_5 = lower;
                        var matchValue_6 = upper;
                        // Both bounds must be integers or both must be reals. Mixing 1 and 2.5, or
                        // using strings or booleans, is a type error. Equal bounds are accepted,
                        // so 'x in [3, 3]' matches only 3.
                        if (matchValue_5.Tag == 1 ? matchValue_6.Tag == 1 : false) {
                          var lowerInteger = (global::Melronor.Ir.ScalarValue.IntegerValue)matchValue_5;
                          var upperInteger = (global::Melronor.Ir.ScalarValue.IntegerValue)matchValue_6;
                          var lowerItem = lowerInteger.item;
                          var upperItem = upperInteger.item;
                          if (lowerItem > upperItem) {
                            // Range and type errors from the collection use "in" as their
                            // reference instead of the source text.
                            throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_RANGE", "Range lower bound exceeds upper bound", "in", ""));
                          }
                        }
                        else if (matchValue_5.Tag == 2 ? matchValue_6.Tag == 2 : false) {
                          var lowerReal = (global::Melronor.Ir.ScalarValue.RealValue)matchValue_5;
                          var upperReal = (global::Melronor.Ir.ScalarValue.RealValue)matchValue_6;
                          var lowerItem_1 = lowerReal.item;
                          var upperItem_1 = upperReal.item;
                          if (lowerItem_1 > upperItem_1) {
                            throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_RANGE", "Range lower bound exceeds upper bound", "in", ""));
                          }
                        }
                        else {
                          throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_TYPE", "Range bounds require the same numeric type", "in", ""));
                        }

                        // 'x in [1, 5]' becomes (x >= 1) and (x <= 5). The same left operand value
                        // is placed in both comparisons.
                        var lowerPredicate = global::Melronor.Ir.ScalarExpression.NewScalarBinary(">=", left.contents, lowerExpression);
                        var upperPredicate = global::Melronor.Ir.ScalarExpression.NewScalarBinary("<=", left.contents, upperExpression);
                        left.contents = global::Melronor.Ir.ScalarExpression.NewScalarBinary("and", lowerPredicate, upperPredicate);
                        break;
                      }
                    case 8:
                      {
                        // One alternative is read before the comma loop, so the list is never
                        // empty and the Reduce below always has an element to start from.
                        var alternatives = new List<Tuple<global::Melronor.Ir.ScalarExpression, global::Melronor.Ir.ScalarValue>>();
                        alternatives.Add(collectionLiteral(source, tokens, position, null));
                        while (true) {
                          // Peeks for a comma. Anything else ends the list and must then be the
                          // closing brace.
                          _arg5 = tokens[position.contents];
                          var comma_1 = global::Melronor.Ir.TypedInput.Lexeme.Comma;
                          if (!(_arg5.Equals(comma_1, LanguagePrimitives.GenericEqualityComparer))) {
                            break;
                          }

                          _arg5 = nextLexeme(tokens, position, null);
                          alternatives.Add(collectionLiteral(source, tokens, position, null));
                        }

                        _arg5 = nextLexeme(tokens, position, null);
                        var rightBrace = global::Melronor.Ir.TypedInput.Lexeme.RightBrace;
                        if (!(_arg5.Equals(rightBrace, LanguagePrimitives.GenericEqualityComparer))) {
                          throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_PARSE", "Missing closing '}' in set collection", source, ""));
                        }

                        // Every alternative must report the same kind as the first, compared
                        // structurally. For example, {1, 2.5} fails with a type error.
                        var expectedKind = kindOf(alternatives[0].Item2);
                        // Duplicates are detected through a canonical text key per value, compared
                        // ordinally. Each key is prefixed by a letter for its kind.
                        var seenAlternatives = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.Ordinal);
                        foreach (var valueOnly in alternatives) {
                          var value_2 = valueOnly.Item2;
                          var kind = kindOf(value_2);
                          if (!(global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(kind, expectedKind))) {
                            throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_TYPE", "Set values require the same scalar type", "in", ""));
                          }

                          string alternative;
                          var matchValue_7 = value_2;
                          switch (matchValue_7.Tag) {
                            case 0:
                              {
                                var boolean = (global::Melronor.Ir.ScalarValue.BooleanValue)matchValue_7;
                                var item_3 = boolean.item;
                                alternative = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<bool, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<bool, string>, Unit, string, string, bool>("B:%b")).Invoke(item_3);
                                break;
                              }
                            case 1:
                              {
                                var integer = (global::Melronor.Ir.ScalarValue.IntegerValue)matchValue_7;
                                var item_4 = integer.item;
                                alternative = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Unit, string, string, int>("I:%d")).Invoke(item_4);
                                break;
                              }
                            case 2:
                              {
                                var real = (global::Melronor.Ir.ScalarValue.RealValue)matchValue_7;
                                var item_5 = real.item;
                                // Negative zero compares equal to 0f, so it is replaced by
                                // positive zero before its bits are taken. As a result, 0.0 and
                                // -0.0 produce the same key and count as duplicates, while other
                                // reals are compared by their exact 32-bit pattern.
                                var canonicalFloat = (item_5 == 0f ? true : false) ? 0f : item_5;
                                alternative = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Unit, string, string, int>("F:%d")).Invoke(global::System.BitConverter.SingleToInt32Bits(canonicalFloat));
                                break;
                              }
                            case 4:
                              {
                                var item_6 = ((global::Melronor.Ir.ScalarValue.StringValue)matchValue_7).item;
                                // Strings are keyed by their exact text, so "A" and "a" are
                                // different alternatives.
                                alternative = "S:" + item_6;
                                break;
                              }
                            default:
                              {
                                // Any other kind falls back to F# %A structured formatting as its
                                // key.
                                alternative = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>, Unit, string, string, global::Melronor.Ir.ScalarValue>("O:%A")).Invoke(value_2);
                                break;
                              }
                          }

                          var item_7 = alternative;
                          // HashSet.Add returns false for a key already seen. For example, {1, 2,
                          // 1} is rejected on the third value.
                          if (!(seenAlternatives.Add(item_7))) {
                            throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_RANGE", "Set values must not contain duplicates", "in", ""));
                          }
                        }

                        // 'x in {1, 2, 3}' becomes ((x = 1) or (x = 2)) or (x = 3): the equality
                        // tests are built here and Reduce folds them left to right. A single
                        // alternative yields just (x = 1).
                        var alternatives_1 = alternatives.Select(alternative_1 => global::Melronor.Ir.ScalarExpression.NewScalarBinary("=", left.contents, alternative_1.Item1));
                        left.contents = global::Microsoft.FSharp.Collections.SeqModule.Reduce(FuncConvert.FromFunc<global::Melronor.Ir.ScalarExpression, global::Melronor.Ir.ScalarExpression, global::Melronor.Ir.ScalarExpression>((x_1, next) => global::Melronor.Ir.ScalarExpression.NewScalarBinary("or", x_1, next)), alternatives_1);
                        break;
                      }
                    default:
                      {
                        // After 'in' only a range or a set may follow; a scalar or a name is
                        // rejected.
                        throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_PARSE", "Expected '[' or '{' after 'in'", source, ""));
                      }
                  }
                }
                else {
                  looping = false;
                }
              }
              else {
                looping = false;
              }

              break;
            }
          default:
            {
              looping = false;
              break;
            }
        }
      }
      // The position is left on the lexeme that stopped the loop, such as a closing parenthesis or
      // bracket, so the enclosing call can check or consume it.
      return left.contents;
    }

    /// <summary>
    /// Runs parseSource under protect, which turns an InputFailure into an Error result. The thrown
    /// errors carry an empty fourth field at this point.
    /// </summary>
    internal static FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError> parseRaw(bool allowModulo, string source)
    {
      return protect(FSharpFunc<Unit, global::Melronor.Ir.ScalarExpression>.FromConverter(_ => parseSource(allowModulo, source)));
    }
    
    /// <summary>
    /// Always parses with allowModulo false, so 'in' is never a membership test here. An error is
    /// rebuilt with the whole source text in its fourth field, and an Ok value passes through
    /// unchanged.
    /// </summary>
    public static FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError> parse(string source)
    {
      var legacy = parseRaw(false, source);
      FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError> result;
      if (legacy.Tag == 0) {
        result = FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError>.NewOk(legacy.ResultValue);
      }
      else {
        var error = legacy.ErrorValue;
        result = FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError>.NewError(new TypedInputError(error.Code, error.Message, error.Reference, source));
      }

      return result;
    }
    
    /// <summary>
    /// Only the exact strings "ds2/v1" and "ds2/v2" are accepted, and only ds2/v2 enables 'in'. Any
    /// other value, including null, returns an unsupported-language error whose reference is the
    /// language string.
    /// </summary>
    public static FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError> parseExecution(string languageVersion, string source)
    {
      if (string.Equals(languageVersion, "ds2/v1") ? true : string.Equals(languageVersion, "ds2/v2")) {
        var parseResult = parseRaw(string.Equals(languageVersion, "ds2/v2"), source);
        FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError> result;
        if (parseResult.Tag == 0) {
          result = FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError>.NewOk(parseResult.ResultValue);
        }
        else {
          var error = parseResult.ErrorValue;
          result = FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError>.NewError(new TypedInputError(error.Code, error.Message, error.Reference, source));
        }

        return result;
      }
      else {
        return FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_UNSUPPORTED_LANGUAGE", "Explicit ds2/v1 or ds2/v2 execution profile required", languageVersion, source));
      }
    }

    /// <summary>
    /// Lists a dotted scope from innermost to outermost and always ends with the empty root. For
    /// example, "plant.line" gives ["plant.line"; "plant"; ""], and a null or empty scope gives
    /// [""].
    /// </summary>
    internal static FSharpList<string> scopeChain(string current)
    {
      if (string.IsNullOrEmpty(current)) {
        return FSharpList<string>.Cons("", FSharpList<string>.Empty);
      }
      else {
        var separator = current.LastIndexOf('.');
        var prefix = separator < 0 ? "" : current.Substring(0, separator);
        return FSharpList<string>.Cons(current, scopeChain(prefix));
      }
    }
    
    /// <summary>
    /// Lists the spellings a binding answers to, with the qualified name always first. For scope
    /// "plant", category "sensor" and name "speed", those are the qualified name,
    /// "plant.sensor.speed" and "plant.speed". A "token" answers only to its qualified name. A
    /// "variable" loses the short "plant.speed" form when preferNonVar is set or under ds2/v2.
    /// </summary>
    internal static FSharpList<string> referenceNames(string languageVersion, bool preferNonVar, global::Melronor.Ir.ScalarBinding binding)
    {
      if (string.Equals(binding.Category, "token")) {
        return FSharpList<string>.Cons(binding.QualifiedName, FSharpList<string>.Empty);
      }
      else if (!string.Equals(binding.Category, "variable")) {
        return FSharpList<string>.Cons(binding.QualifiedName, FSharpList<string>.Cons(string.Concat(binding.Scope, ".", binding.Category, ".", binding.Name), FSharpList<string>.Cons(string.Concat(binding.Scope, ".", binding.Name), FSharpList<string>.Empty)));
      }
      else if (preferNonVar ? true : string.Equals(languageVersion, "ds2/v2")) {
        return FSharpList<string>.Cons(binding.QualifiedName, FSharpList<string>.Cons(string.Concat(binding.Scope, ".", binding.Category, ".", binding.Name), FSharpList<string>.Empty));
      }
      else {
        return FSharpList<string>.Cons(binding.QualifiedName, FSharpList<string>.Cons(string.Concat(binding.Scope, ".", binding.Category, ".", binding.Name), FSharpList<string>.Cons(string.Concat(binding.Scope, ".", binding.Name), FSharpList<string>.Empty)));
      }
    }
    
    /// <summary>
    /// Ordinal, case-sensitive scan of names for candidate. TailOrNull is null only on the empty
    /// end node, so each name is checked once and an empty list gives false.
    /// </summary>
    internal static bool containsName<T>(string candidate, T element, FSharpList<string> names)
    {
      var xs = names;
      while (xs.TailOrNull != null) {
        if (string.Equals(candidate, xs.HeadOrDefault)) {
          return true;
        }

        xs = xs.TailOrNull;
      }

      return false;
    }

    /// <summary>
    /// Tries candidates in order and stops at the first one that some binding answers to. It
    /// returns all bindings matching that candidate, so later, less specific candidates are never
    /// tried once an earlier one matches; it returns None when none match.
    /// </summary>
    internal static FSharpOption<FSharpList<global::Melronor.Ir.ScalarBinding>> tryMatchBindings(string languageVersion, FSharpList<global::Melronor.Ir.ScalarBinding> bindings, FSharpList<string> candidates, bool preferNonVar)
    {
      return ListModule.TryPick(FuncConvert.FromFunc<string, FSharpOption<FSharpList<global::Melronor.Ir.ScalarBinding>>>(candidate => {
        var matches = ListModule.Filter(FuncConvert.FromFunc<global::Melronor.Ir.ScalarBinding, bool>(binding => containsName(candidate, binding, referenceNames(languageVersion, preferNonVar, binding))), bindings);
        var value = matches.IsEmpty ? null : FSharpOption<FSharpList<global::Melronor.Ir.ScalarBinding>>.Some(matches);
        return value;
      }), candidates);
    }
    
    /// <summary>
    /// First pass uses preferNonVar, so variables cannot claim the short Scope.Name spelling. Only
    /// if nothing matches, and only outside ds2/v2, a second pass lets variables match that
    /// spelling too.
    /// </summary>
    internal static global::Melronor.Ir.ScalarBinding resolveCandidates(string languageVersion, FSharpList<global::Melronor.Ir.ScalarBinding> bindings, string name, FSharpList<string> candidates, Unit unitVar0)
    {
      FSharpOption<FSharpList<global::Melronor.Ir.ScalarBinding>> matches;
      var matchValue = tryMatchBindings(languageVersion, bindings, candidates, true);
      if (matchValue == null) {
        matches = string.Equals(languageVersion, "ds2/v2")
          ? null
          : tryMatchBindings(languageVersion, bindings, candidates, false);
      }
      else {
        matches = matchValue;
      }

      if (matches != null) {
        var matchValue_1 = matches.Value;
        // The list has exactly one element when it has a tail node and that tail is the empty
        // node. Two or more matches for the winning candidate are ambiguous; no matches at all is
        // an unknown reference.
        if (matchValue_1.TailOrNull != null ? matchValue_1.TailOrNull.TailOrNull == null : false) {
          var single = matchValue_1.HeadOrDefault;
          return single;
        }
        else {
          throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_AMBIGUOUS_REFERENCE", "Reference is ambiguous in this scope", name, ""));
        }
      }
      else {
        throw new global::Melronor.Ir.TypedInput.InputFailure(new global::Melronor.Ir.TypedInputError("TYPED_INPUT_UNKNOWN_REFERENCE", "Reference is not declared in this scope", name, ""));
      }
    }

    /// <summary>
    /// Example: scope "plant.line" and name "speed" give the candidates ["speed";
    /// "plant.line.speed"; "plant.speed"; ".speed"]. The last comes from the empty root scope.
    /// Distinct keeps the first occurrence of each.
    /// </summary>
    internal static global::Melronor.Ir.ScalarBinding resolveReference(string languageVersion, string scope, FSharpList<global::Melronor.Ir.ScalarBinding> bindings, string sysScope, string name)
    {
      // Candidates are the bare name, then the name qualified by each scope from scopeChain. A "sys"
      // owner adds the bare name, and Distinct removes that repeat.
      var candidates = ListModule.Distinct(FSharpList<string>.Cons(name, ListModule.Map(FuncConvert.FromFunc<string, string>(owner => string.Equals(owner, "sys") ? name : owner + "." + name), scopeChain(scope))));
      // An undotted name is first looked up directly. The first sys-scope binding accepted by
      // isObserveBinding wins, and after that the first current-scope binding accepted by
      // isWorkBinding; neither step checks for ambiguity. Dotted names skip both steps.
      if (!(name.Contains('.'))) {
        var sysScoped = ListModule.Filter(FuncConvert.FromFunc<global::Melronor.Ir.ScalarBinding, bool>(binding => string.Equals(binding.Scope, sysScope)), bindings);
        var value = ListModule.TryFind(FuncConvert.FromFunc<global::Melronor.Ir.ScalarBinding, bool>(binding => isObserveBinding(sysScope, name, binding)), sysScoped);
        if (value == null) {
          var scoped = ListModule.Filter(FuncConvert.FromFunc<global::Melronor.Ir.ScalarBinding, bool>(binding => string.Equals(binding.Scope, scope)), bindings);
          var value_1 = ListModule.TryFind(FuncConvert.FromFunc<global::Melronor.Ir.ScalarBinding, bool>(binding => isWorkBinding(scope, name, binding)), scoped);
          if (value_1 == null) {
            return resolveCandidates(languageVersion, bindings, name, candidates, null);
          }
          else {
            return value_1.Value;
          }
        }
        else {
          return value.Value;
        }
      }
      else {
        return resolveCandidates(languageVersion, bindings, name, candidates, null);
      }
    }

    /// <summary>
    /// Walks the tree and replaces each ScalarReference with a bound reference carrying the
    /// resolved binding's qualified name, kind and declared type name. Unary and binary nodes are
    /// rebuilt around their bound children, and every other node is returned as is. A reference
    /// that cannot be resolved throws and aborts the whole walk.
    /// </summary>
    internal static global::Melronor.Ir.ScalarExpression bindReferences(string languageVersion, string scope, FSharpList<global::Melronor.Ir.ScalarBinding> bindings, string sysScope, global::Melronor.Ir.ScalarExpression literal)
    {
      if (literal.Tag == 1) {
        var item = ((global::Melronor.Ir.ScalarExpression.ScalarReference)literal).item;
        var binding = resolveReference(languageVersion, scope, bindings, sysScope, item);
        return global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(binding.QualifiedName, binding.Kind, binding.DeclaredTypeName);
      }
      else if (literal.Tag == 3) {
        var unary3 = (global::Melronor.Ir.ScalarExpression.ScalarUnary)literal;
        var expression = unary3.item2;
        return global::Melronor.Ir.ScalarExpression.NewScalarUnary(unary3.item1, bindReferences(languageVersion, scope, bindings, sysScope, expression));
      }
      else if (literal.Tag == 4) {
        var binary3 = (global::Melronor.Ir.ScalarExpression.ScalarBinary)literal;
        var right = binary3.item3;
        var op = binary3.item1;
        var left = binary3.item2;
        return global::Melronor.Ir.ScalarExpression.NewScalarBinary(op, bindReferences(languageVersion, scope, bindings, sysScope, left), bindReferences(languageVersion, scope, bindings, sysScope, right));
      }
      else {
        return literal;
      }
    }

    /// <summary>
    /// Runs bindFromRoot under protect, so a failed or ambiguous resolution comes back as an Error
    /// result instead of an exception.
    /// </summary>
    public static FSharpResult<global::Melronor.Ir.ScalarExpression, TypedInputError> bindWithLanguage(string languageVersion, string scope, FSharpList<global::Melronor.Ir.ScalarBinding> bindings, global::Melronor.Ir.ScalarExpression expression)
    {
      return protect(FSharpFunc<Unit, global::Melronor.Ir.ScalarExpression>.FromConverter(_ => bindFromRoot(languageVersion, scope, bindings, expression)));
    }

    /// <summary>
    /// True for IntegerKind, RealKind and LRealKind, each compared with Equals, and false for every
    /// other kind.
    /// </summary>
    internal static bool isNumericKind(global::Melronor.Ir.ScalarKind kind)
    {
      if (!kind.Equals(global::Melronor.Ir.ScalarKind.IntegerKind)) {
        if (!kind.Equals(global::Melronor.Ir.ScalarKind.RealKind)) {
          return kind.Equals(global::Melronor.Ir.ScalarKind.LRealKind);
        }
        else {
          return true;
        }
      }
      else {
        return true;
      }
    }
  }
}
