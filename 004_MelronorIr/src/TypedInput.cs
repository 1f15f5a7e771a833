/*
 * Checks scalar snapshot values and turns the text of a small scalar expression language into
 * lexemes, literal values and display text. Validation and lexing code reports problems by
 * throwing InputFailure, which carries a TypedInputError; protect runs such code and turns the
 * failure into an F# error result. lex walks the source with one shared FSharpRef cursor that
 * quotedText and scanNameTail also advance, and always ends the array with an End lexeme.
 * nextLexeme, collectionLiteral and negativeLiteral read literals from that array through a second
 * cursor, and precedence ranks binary operators. The allowModulo flag picks one of two lexing
 * modes: '%' is accepted only when it is set, and brackets, braces and commas become separate
 * lexemes only when it is clear.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>Validates preserved JSON scalar values and converts the bounded scalar expression grammar into typed deterministic expressions.</summary>
public static partial class TypedInput
{
    /// <summary>
    /// Runs action once and wraps its value in Ok. An InputFailure becomes an Error holding its own
    /// TypedInputError, and an OverflowException becomes a TYPED_INPUT_RANGE error with empty
    /// reference fields. Any other exception is not caught and reaches the caller.
    /// </summary>
    internal static FSharpResult<T, TypedInputError> protect<T>(FSharpFunc<Unit, T> action)
    {
        try
        {
            // F# unit is passed as null, which is how a unit argument is represented when calling
            // from C#.
            return FSharpResult<T, TypedInputError>.NewOk(action.Invoke(null));
        }
        catch (InputFailure failure)
        {
            return FSharpResult<T, TypedInputError>.NewError(failure.Data0);
        }
        catch (OverflowException)
        {
            // Checked arithmetic anywhere inside action lands here, so the error carries no
            // reference text.
            return FSharpResult<T, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_RANGE", "Integer arithmetic overflow", "", ""));
        }
    }

    /// <summary>Returns the scalar datatype of a value, or none for unmeasured and not-applicable values.</summary>
    public static FSharpOption<ScalarKind> kindOf(ScalarValue _arg1)
    {
        // Only the five measured kinds map to a ScalarKind. UnmeasuredValue, NotApplicableValue
        // and any other case fall through to the final return.
        if (_arg1.IsBooleanValue)
            return FSharpOption<ScalarKind>.Some(ScalarKind.BooleanKind);
        if (_arg1.IsIntegerValue)
            return FSharpOption<ScalarKind>.Some(ScalarKind.IntegerKind);
        if (_arg1.IsRealValue)
            return FSharpOption<ScalarKind>.Some(ScalarKind.RealKind);
        if (_arg1.IsLRealValue)
            return FSharpOption<ScalarKind>.Some(ScalarKind.LRealKind);
        if (_arg1.IsStringValue)
            return FSharpOption<ScalarKind>.Some(ScalarKind.StringKind);
        // A null FSharpOption is the F# None value.
        return null;
    }

    /// <summary>
    /// Returns the same value instance when it is usable, and throws InputFailure otherwise. The
    /// reference text is copied into the error so the caller can tell which input failed. Boolean
    /// and integer values pass without any check.
    /// </summary>
    internal static ScalarValue known(string reference, ScalarValue _arg1)
    {
        // A null ScalarValue can only come in from non-F# callers. It is reported as a missing
        // value rather than causing a null dereference further on.
        if (ReferenceEquals(_arg1, null))
            throw new InputFailure(new TypedInputError("TYPED_INPUT_MISSING_VALUE", "Scalar snapshot value is null", reference, ""));
        if (_arg1.IsStringValue)
        {
            if (((ScalarValue.StringValue)_arg1).item == null)
                throw new InputFailure(new TypedInputError("TYPED_INPUT_MISSING_VALUE", "String snapshot value is null", reference, ""));
            return _arg1;
        }
        if (_arg1.IsRealValue)
        {
            // NaN, positive infinity and negative infinity are all rejected for both float widths.
            if (!float.IsFinite(((ScalarValue.RealValue)_arg1).item))
                throw new InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Float32 value must be finite", reference, ""));
            return _arg1;
        }
        if (_arg1.IsLRealValue)
        {
            if (!double.IsFinite(((ScalarValue.LRealValue)_arg1).item))
                throw new InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Float64 value must be finite", reference, ""));
            return _arg1;
        }
        if (_arg1.IsUnmeasuredValue)
            throw new InputFailure(new TypedInputError("TYPED_INPUT_UNMEASURED", "Value is unmeasured", reference, ""));
        if (_arg1.IsNotApplicableValue)
            throw new InputFailure(new TypedInputError("TYPED_INPUT_NOT_APPLICABLE", "Value is not applicable", reference, ""));
        // Reached by BooleanValue and IntegerValue, which have no range or null rule here.
        return _arg1;
    }

    /// <summary>Renders a parsed expression in deterministic source form.</summary>
    public static string expressionText(ScalarExpression _arg1)
    {
        if (_arg1.IsScalarReference)
            return ((ScalarExpression.ScalarReference)_arg1).item;
        // Each literal kind has its own spelling. For example, 1.5f renders as 1.5, the double 1.5
        // renders as LREAL#1.5 so it stays distinct from a REAL, and the string a"b renders as the
        // JSON string "a\"b". The "R" format gives a round-trip form.
        if (_arg1.IsScalarLiteral)
        {
            ScalarValue literal = ((ScalarExpression.ScalarLiteral)_arg1).item;
            if (literal.IsBooleanValue)
                return ((ScalarValue.BooleanValue)literal).item ? "true" : "false";
            if (literal.IsIntegerValue)
                return ((ScalarValue.IntegerValue)literal).item.ToString(CultureInfo.InvariantCulture);
            if (literal.IsRealValue)
                return ((ScalarValue.RealValue)literal).item.ToString("R", CultureInfo.InvariantCulture);
            if (literal.IsLRealValue)
                return "LREAL#" + ((ScalarValue.LRealValue)literal).item.ToString("R", CultureInfo.InvariantCulture);
            if (literal.IsStringValue)
                return JsonSerializer.Serialize<string>(((ScalarValue.StringValue)literal).item, (JsonSerializerOptions)null);
            if (literal.IsUnmeasuredValue)
                return "UNMEASURED";
            return "NOT_APPLICABLE";
        }
        // Only item1 of a bound reference is printed, so its other data does not show in the text.
        if (_arg1.IsScalarBoundReference)
            return ((ScalarExpression.ScalarBoundReference)_arg1).item1;
        if (_arg1.IsScalarUnary)
        {
            ScalarExpression.ScalarUnary unary = (ScalarExpression.ScalarUnary)_arg1;
            // For example, Unary("not", Ref a) renders as "not (a)". The operand is always in
            // parentheses.
            return $"{unary.item1} ({expressionText(unary.item2)})";
        }
        ScalarExpression.ScalarBinary binary = (ScalarExpression.ScalarBinary)_arg1;
        // Every binary node is wrapped in parentheses, so nesting stays unambiguous without
        // knowing precedence. For example, a + b * c parsed as a + (b * c) renders as "(a + (b *
        // c))". Here item1 is the operator, item2 the left operand and item3 the right operand.
        return $"({expressionText(binary.item2)} {binary.item1} {expressionText(binary.item3)})";
    }

    /// <summary>
    /// Hashes the four lexeme cases that carry text by mixing a case tag from 0 to 3 with the hash
    /// of the text. Cases without text return their _tag directly. For example, a Name gets tag 2:
    /// (2 &lt;&lt; 6) + (2 &gt;&gt; 2) = 128, so its hash is -1640531527 + textHash + 128.
    /// </summary>
    internal static int lexemeHash(TypedInput.Lexeme lexeme, Unit unitVar)
    {
        string item;
        int tag;
        if (lexeme.IsNumber)
        {
            tag = 0;
            item = ((TypedInput.Lexeme.Number)lexeme).item;
        }
        else if (lexeme.IsText)
        {
            tag = 1;
            item = ((TypedInput.Lexeme.Text)lexeme).item;
        }
        else if (lexeme.IsName)
        {
            tag = 2;
            item = ((TypedInput.Lexeme.Name)lexeme).item;
        }
        else if (lexeme.IsOperator)
        {
            tag = 3;
            item = ((TypedInput.Lexeme.Operator)lexeme).item;
        }
        else
            return lexeme._tag;
        // Null text counts as hash 0, so it does not throw.
        int itemHash = item == null ? 0 : item.GetHashCode();
        return -1640531527 + (itemHash + ((tag << 6) + (tag >> 2)));
    }

    /// <summary>
    /// Reads the double-quoted text starting at i (which points at the opening quote) and moves i
    /// past the closing quote. A backslash takes the next character literally, so \" and \\ stand
    /// for a quote and a backslash. Text without a closing quote is a parse error.
    /// </summary>
    internal static string quotedText(string source, FSharpRef<int> i, Unit unitVar)
    {
        StringBuilder sb = new StringBuilder();
        // Scanning starts one character after the opening quote that i points at.
        int at = i.contents + 1;
        while (at < source.Length)
        {
            char c = source[at];
            // A backslash only escapes when another character follows it. A backslash as the final
            // character is kept as plain text, and the loop then ends with the unterminated error.
            // For example, "a\"b" yields a"b.
            if (c == '\\' && at + 1 < source.Length)
            {
                sb.Append(source[at + 1]);
                at += 2;
            }
            else if (c == '"')
            {
                // i is left just past the closing quote, ready for the caller's next character.
                i.contents = at + 1;
                return sb.ToString();
            }
            else
            {
                sb.Append(c);
                at++;
            }
        }
        // The whole source string goes into the error's reference field.
        throw new TypedInput.InputFailure(new TypedInputError("TYPED_INPUT_PARSE", "Unterminated quoted text", source, ""));
    }

    /// <summary>
    /// Extends a name in sb from position i and stops at the first character that cannot belong to
    /// it, leaving i on that character. It accepts letters, digits and '_', bracketed index parts
    /// tracked by the depth counter num, commas only while inside brackets, and '.' separators.
    /// Whitespace ends the name even inside brackets, so "a[1, 2]" stops at the space.
    /// </summary>
    internal static void scanNameTail(bool allowModulo, string source, FSharpRef<int> i, bool isUnquoted, StringBuilder sb)
    {
        bool flag = true;
        int num = 0;
        while (flag && i.contents < source.Length)
        {
            char c = source[i.contents];
            if (char.IsLetterOrDigit(c) || c == '_')
            {
                sb.Append(c);
                i.contents = i.contents + 1;
            }
            else if (c == '[')
            {
                // In non-modulo mode, an unquoted name that is exactly "in" at depth zero does not
                // take a following '['. This lets "x in[1,2]" lex as Name x, Name in and then a
                // LeftBracket, instead of one name "in[1,2]". Other names such as x[1,2] keep
                // their brackets as part of the name.
                if (isUnquoted && !allowModulo && num == 0 && string.Equals(sb.ToString(), "in"))
                    flag = false;
                else
                {
                    num = num + 1;
                    sb.Append('[');
                    i.contents = i.contents + 1;
                }
            }
            else if (c == ']' && num > 0)
            {
                // A ']' with no open bracket is not consumed here, so it ends the name.
                num = num - 1;
                sb.Append(']');
                i.contents = i.contents + 1;
            }
            else if (c == ',' && num > 0)
            {
                // Outside brackets, a comma ends the name, so "a,b" is not read as one name.
                sb.Append(',');
                i.contents = i.contents + 1;
            }
            else if (c == '.')
            {
                sb.Append('.');
                i.contents = i.contents + 1;
                // A quoted segment after a dot, as in a."b c", is appended through quotedText, which
                // moves i past it.
                if (i.contents < source.Length && source[i.contents] == '"')
                    sb.Append(TypedInput.quotedText(source, i, null));
            }
            else
                flag = false;
        }
    }

    /// <summary>
    /// Linear search: returns true when name equals any list element under ordinal equality, and
    /// false for an empty list. The e argument is not read.
    /// </summary>
    internal static bool isKeyword<T>(string name, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            // In an FSharpList, a null TailOrNull marks the empty list, which is the stopping
            // case.
            if (xs1.TailOrNull != null)
            {
                FSharpList<string> tailOrNull = xs1;
                FSharpList<string> tailOrNull1 = tailOrNull.TailOrNull;
                string headOrDefault = tailOrNull.HeadOrDefault;
                if (string.Equals(name, headOrDefault))
                {
                    break;
                }
                xs1 = tailOrNull1;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Works the same way as isKeyword: true when pair equals an element of xs1, false when the
    /// list runs out.
    /// </summary>
    internal static bool isOperatorPair<T>(string pair, T e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
                FSharpList<string> tailOrNull = xs1;
                FSharpList<string> tailOrNull1 = tailOrNull.TailOrNull;
                string headOrDefault = tailOrNull.HeadOrDefault;
                if (string.Equals(pair, headOrDefault))
                {
                    break;
                }
                xs1 = tailOrNull1;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    internal static TypedInput.Lexeme[] lex(bool allowModulo, string source)
    {
        List<TypedInput.Lexeme> lexemes = new List<TypedInput.Lexeme>();
        // This one cursor is shared with quotedText and scanNameTail, which move it forward
        // themselves.
        FSharpRef<int> fSharpRef = new FSharpRef<int>(0);
        while (fSharpRef.contents < source.Length)
        {
            char c = source[fSharpRef.contents];
            if (char.IsWhiteSpace(c))
                fSharpRef.contents = fSharpRef.contents + 1;
            else if (c == '(')
            {
                lexemes.Add(TypedInput.Lexeme.Left);
                fSharpRef.contents = fSharpRef.contents + 1;
            }
            else if (c == ')')
            {
                lexemes.Add(TypedInput.Lexeme.Right);
                fSharpRef.contents = fSharpRef.contents + 1;
            }
            else if (c == '"')
            {
                string str = TypedInput.quotedText(source, fSharpRef, null);
                // A quoted string directly followed by '.' or '[' starts a name instead of a text
                // literal. For example, "my var".x becomes Name my var.x, without the quotes.
                if (fSharpRef.contents >= source.Length || (source[fSharpRef.contents] != '.' && source[fSharpRef.contents] != '['))
                    lexemes.Add(TypedInput.Lexeme.NewText(str));
                else
                {
                    StringBuilder stringBuilder = new StringBuilder(str);
                    // isUnquoted is false here, so the "in" bracket rule in scanNameTail does not
                    // apply to quoted names.
                    TypedInput.scanNameTail(allowModulo, source, fSharpRef, false, stringBuilder);
                    lexemes.Add(TypedInput.Lexeme.NewName(stringBuilder.ToString()));
                }
            }
            else if (char.IsAsciiDigit(c) || (c == '.' && fSharpRef.contents + 1 < source.Length && char.IsAsciiDigit(source[fSharpRef.contents + 1])))
            {
                // The pattern matches digits with an optional fraction, or a fraction with a
                // leading dot, and then an optional exponent. For example, "1.5e3x" yields Number
                // "1.5e3" and x is read next. A sign is never part of the number, so '-' is lexed
                // as an operator.
                Match match = Regex.Match(source.Substring(fSharpRef.contents), "^(?:[0-9]+(?:\\.[0-9]*)?|\\.[0-9]+)(?:[eE][+-]?[0-9]+)?");
                if (!match.Success || match.Length == 0)
                    throw new TypedInput.InputFailure(new TypedInputError("TYPED_INPUT_PARSE", "Numeric lexer made no progress", source, ""));
                lexemes.Add(TypedInput.Lexeme.NewNumber(match.Value));
                fSharpRef.contents = fSharpRef.contents + match.Length;
            }
            else if (char.IsLetter(c) || c == '_')
            {
                StringBuilder stringBuilder1 = new StringBuilder();
                stringBuilder1.Append(c);
                fSharpRef.contents = fSharpRef.contents + 1;
                TypedInput.scanNameTail(allowModulo, source, fSharpRef, true, stringBuilder1);
                string str1 = stringBuilder1.ToString();
                FSharpList<string> keywords = FSharpList<string>.Cons("and", FSharpList<string>.Cons("or", FSharpList<string>.Cons("not", FSharpList<string>.Empty)));
                // Only lowercase "and", "or" and "not" become operators. "true", "false" and "in"
                // stay Names for later stages to read.
                if (TypedInput.isKeyword<string>(str1, str1, keywords))
                    lexemes.Add(TypedInput.Lexeme.NewOperator(str1));
                else
                    lexemes.Add(TypedInput.Lexeme.NewName(str1));
            }
            else
            {
                // The two-character window is checked before single characters, so "<=" is not
                // split into '<' and '='. At the last character the window is empty and matches no
                // pair. A lone '=' or '!' ends in the unsupported error.
                string operatorPair = fSharpRef.contents + 1 < source.Length ? source.Substring(fSharpRef.contents, 2) : "";
                FSharpList<string> pairs = FSharpList<string>.Cons("==", FSharpList<string>.Cons("!=", FSharpList<string>.Cons("<=", FSharpList<string>.Cons(">=", FSharpList<string>.Empty))));
                if (TypedInput.isOperatorPair<string>(operatorPair, operatorPair, pairs))
                {
                    lexemes.Add(TypedInput.Lexeme.NewOperator(operatorPair));
                    fSharpRef.contents = fSharpRef.contents + 2;
                }
                else if ("+-*/<>".Contains(c) || (allowModulo && c == '%'))
                {
                    lexemes.Add(TypedInput.Lexeme.NewOperator(c.ToString()));
                    fSharpRef.contents = fSharpRef.contents + 1;
                }
                else if (!allowModulo && c == '[')
                {
                    lexemes.Add(TypedInput.Lexeme.LeftBracket);
                    fSharpRef.contents = fSharpRef.contents + 1;
                }
                else if (!allowModulo && c == ']')
                {
                    lexemes.Add(TypedInput.Lexeme.RightBracket);
                    fSharpRef.contents = fSharpRef.contents + 1;
                }
                else if (!allowModulo && c == '{')
                {
                    lexemes.Add(TypedInput.Lexeme.LeftBrace);
                    fSharpRef.contents = fSharpRef.contents + 1;
                }
                else if (!allowModulo && c == '}')
                {
                    lexemes.Add(TypedInput.Lexeme.RightBrace);
                    fSharpRef.contents = fSharpRef.contents + 1;
                }
                else if (!allowModulo && c == ',')
                {
                    lexemes.Add(TypedInput.Lexeme.Comma);
                    fSharpRef.contents = fSharpRef.contents + 1;
                }
                else
                {
                    string str2 = c.ToString();
                    // The error's reference field holds just the offending character.
                    throw new TypedInput.InputFailure(new TypedInputError("TYPED_INPUT_UNSUPPORTED", "Unsupported expression character/operator", str2, ""));
                }
            }
        }
        // The End sentinel lets readers detect the end of input without comparing against the
        // array length.
        lexemes.Add(TypedInput.Lexeme.End);
        return lexemes.ToArray();
    }

    /// <summary>
    /// Returns the lexeme at position and advances past it. position must be inside tokens, so
    /// callers stop when they read End.
    /// </summary>
    internal static TypedInput.Lexeme nextLexeme(TypedInput.Lexeme[] tokens, FSharpRef<int> position, Unit unitVar0)
    {
        TypedInput.Lexeme lexeme = tokens[position.contents];
        position.contents = position.contents + 1;
        return lexeme;
    }

    /// <summary>
    /// Any '.', 'e' or 'E' makes a float32 REAL, and anything else is read as an int32. For
    /// example, "3.0" is Real 3, "1e40" is rejected because the parsed value is not finite, and
    /// "2147483648" is an integer range error. NumberStyles.None allows digits only, which matches
    /// what the lexer produces.
    /// </summary>
    internal static ScalarValue parseNumber(string raw)
    {
        if (raw.Contains('.') || raw.Contains('e') || raw.Contains('E'))
        {
            if (float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out float num1) && float.IsFinite(num1))
                return ScalarValue.NewRealValue(num1);
            throw new TypedInput.InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Real literal must be finite", raw, ""));
        }
        if (int.TryParse(raw, NumberStyles.None, CultureInfo.InvariantCulture, out int num3))
            return ScalarValue.NewIntegerValue(num3);
        throw new TypedInput.InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Integer literal is outside int32 range", raw, ""));
    }

    /// <summary>
    /// Called after a '-' lexeme has been consumed. It reads the next lexeme, which must be a
    /// Number, and returns the negated literal as both an expression and a value.
    /// </summary>
    internal static Tuple<ScalarExpression, ScalarValue> negativeLiteral(string source, TypedInput.Lexeme[] tokens, FSharpRef<int> position, Unit unitVar)
    {
        TypedInput.Lexeme lexeme = TypedInput.nextLexeme(tokens, position, null);
        if (lexeme.IsNumber)
        {
            string str1 = ((TypedInput.Lexeme.Number)lexeme).item;
            // 2147483648 does not fit in int32, but its negation is int.MinValue, so it is handled
            // before parseNumber. TrimStart('0') makes "002147483648" match as well.
            if (!str1.Contains('.')
                && !str1.Contains('e')
                && !str1.Contains('E')
                && string.Equals(str1.TrimStart('0'), "2147483648"))
            {
                ScalarValue scalarValue = ScalarValue.NewIntegerValue(int.MinValue);
                return new Tuple<ScalarExpression, ScalarValue>(ScalarExpression.NewScalarLiteral(scalarValue), scalarValue);
            }
            string raw = ((TypedInput.Lexeme.Number)lexeme).item;
            ScalarValue scalarValue1 = TypedInput.parseNumber(raw);
            if (scalarValue1.IsIntegerValue)
            {
                int num1 = ((ScalarValue.IntegerValue)scalarValue1).item;
                // num1 is never negative because parseNumber accepts no sign, so the checked
                // negation covers the whole int32 range.
                ScalarValue scalarValue2 = ScalarValue.NewIntegerValue(checked(-num1));
                return new Tuple<ScalarExpression, ScalarValue>(ScalarExpression.NewScalarLiteral(scalarValue2), scalarValue2);
            }
            if (scalarValue1.IsRealValue)
            {
                float num2 = ((ScalarValue.RealValue)scalarValue1).item;
                float num3 = -num2;
                // If this check fails, the error text shows the signed form, such as "-1e40".
                if (!float.IsFinite(num3))
                {
                    string str2 = "-" + raw;
                    throw new TypedInput.InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Real literal must be finite", str2, ""));
                }
                ScalarValue scalarValue3 = ScalarValue.NewRealValue(num3);
                return new Tuple<ScalarExpression, ScalarValue>(ScalarExpression.NewScalarLiteral(scalarValue3), scalarValue3);
            }
            return new Tuple<ScalarExpression, ScalarValue>(ScalarExpression.NewScalarLiteral(scalarValue1), scalarValue1);
        }
        // The reference field holds the whole source, not the lexeme that failed.
        throw new TypedInput.InputFailure(new TypedInputError("TYPED_INPUT_PARSE", "A literal sign in a collection requires a numeric literal", source, ""));
    }

    /// <summary>
    /// Reads one element of an 'in' collection. Allowed elements are a number, quoted text, the
    /// names true or false, and a number with a sign. Each is returned both as a literal expression
    /// and as its ScalarValue. For example, [ -3, "a", true ] gives Integer -3, String a and
    /// Boolean true. Any other name, such as a reference, leads to the final error.
    /// </summary>
    internal static Tuple<ScalarExpression, ScalarValue> collectionLiteral(string source, TypedInput.Lexeme[] tokens, FSharpRef<int> position, Unit unitVar0)
    {
        TypedInput.Lexeme lexeme = TypedInput.nextLexeme(tokens, position, null);
        if (lexeme.IsNumber)
        {
            string raw1 = ((TypedInput.Lexeme.Number)lexeme).item;
            ScalarValue scalarValue1 = TypedInput.parseNumber(raw1);
            return new Tuple<ScalarExpression, ScalarValue>(ScalarExpression.NewScalarLiteral(scalarValue1), scalarValue1);
        }
        if (lexeme.IsText)
        {
            string raw1 = ((TypedInput.Lexeme.Text)lexeme).item;
            ScalarValue scalarValue2 = ScalarValue.NewStringValue(raw1);
            return new Tuple<ScalarExpression, ScalarValue>(ScalarExpression.NewScalarLiteral(scalarValue2), scalarValue2);
        }
        if (lexeme.IsName)
        {
            TypedInput.Lexeme.Name raw1 = (TypedInput.Lexeme.Name)lexeme;
            if (string.Equals(raw1.item, "true"))
            {
                ScalarValue scalarValue3 = ScalarValue.NewBooleanValue(true);
                return new Tuple<ScalarExpression, ScalarValue>(ScalarExpression.NewScalarLiteral(scalarValue3), scalarValue3);
            }
            else if (string.Equals(raw1.item, "false"))
            {
                ScalarValue scalarValue4 = ScalarValue.NewBooleanValue(false);
                return new Tuple<ScalarExpression, ScalarValue>(ScalarExpression.NewScalarLiteral(scalarValue4), scalarValue4);
            }
        }
        if (lexeme.IsOperator)
        {
            TypedInput.Lexeme.Operator operatorResult = (TypedInput.Lexeme.Operator)lexeme;
            if (string.Equals(operatorResult.item, "-"))
                return TypedInput.negativeLiteral(source, tokens, position, null);
            // A '+' sign leaves the number unchanged, so "+2" gives Integer 2. "+-2" and "+x" are
            // rejected.
            if (string.Equals(operatorResult.item, "+"))
            {
                TypedInput.Lexeme lexeme1 = TypedInput.nextLexeme(tokens, position, null);
                if (lexeme1.IsNumber)
                {
                    string raw = ((TypedInput.Lexeme.Number)lexeme1).item;
                    ScalarValue scalarValue5 = TypedInput.parseNumber(raw);
                    return new Tuple<ScalarExpression, ScalarValue>(ScalarExpression.NewScalarLiteral(scalarValue5), scalarValue5);
                }
                else
                    throw new TypedInput.InputFailure(new TypedInputError("TYPED_INPUT_PARSE", "A literal sign in a collection requires a numeric literal", source, ""));
            }
        }
        throw new TypedInput.InputFailure(new TypedInputError("TYPED_INPUT_PARSE", "Expected a scalar literal inside 'in' collection", source, ""));
    }

    /// <summary>
    /// Higher numbers bind tighter: or is 1, and is 2, the comparisons are 3, + and - are 5, and *
    /// / % are 6. Any other string, including "not", gets -1. For example, in a or b and c, the and
    /// (2) outranks the or (1). This method never returns 4.
    /// </summary>
    internal static int precedence(string _arg1)
    {
        if (string.Equals(_arg1, "or"))
            return 1;
        if (string.Equals(_arg1, "and"))
            return 2;
        if (string.Equals(_arg1, "==")
            || string.Equals(_arg1, "!=")
            || string.Equals(_arg1, "<")
            || string.Equals(_arg1, "<=")
            || string.Equals(_arg1, ">")
            || string.Equals(_arg1, ">="))
            return 3;
        if (string.Equals(_arg1, "+") || string.Equals(_arg1, "-"))
            return 5;
        // '%' ranks 6 whatever the lexing mode. Outside modulo mode the lexer never produces it.
        return string.Equals(_arg1, "*") || string.Equals(_arg1, "/") || string.Equals(_arg1, "%") ? 6 : -1;
    }
}
