/*
 * Turns Structured Text source into a flat token array and decodes typed literals such as INT#5.
 * lexSt walks the string with one index and a 1-based line counter. It skips whitespace and
 * comments and emits each token with its line and start offset, then appends a final EOF token.
 * Malformed input is reported through failLoad. Typed literal tokens keep their raw text;
 * parseTypedLiteralToken later splits that text at '#' and parses the rest according to the type
 * prefix. fitsInt32 checks whether a long lies within the Int32 range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Core;

namespace Melronor.ArtifactScan {
  // ==============================
  // ST lexer
  // ==============================

  public static partial class ArtifactScanSt {
    /// <summary>
    /// Requires non-null source of at most 8,000,000 characters. Tokens are returned in source
    /// order, and the last one is always TokEof.
    /// </summary>
    internal static StToken[] lexSt(string source) {
      if (source == null) failLoad<Unit>("ST source cannot be null");
      if (source.Length > 8_000_000) failLoad<Unit>("Generated ST exceeds the 8 MB compile budget");
      var toks = new System.Collections.Generic.List<StToken>();

      int n = source.Length;
      int i = 0;
      // Only '\n' advances the line. A '\r' is skipped as whitespace, so "\r\n" counts as one
      // line.
      int line = 1;

      while (i < n) {
        char c = source[i];

        // This check comes before IsWhiteSpace, because '\n' is also whitespace and would
        // otherwise be skipped without counting the line.
        if (c == '\n') {
          line++;
          i++;
          continue;
        }
        if (char.IsWhiteSpace(c)) {
          i++;
          continue;
        }

        // Block comment (* ... *), not nested
        if (c == '(' && i + 1 < n && source[i + 1] == '*') {
          // The comment ends at the first "*)". In "(* a (* b *) c *)", the text " c *)" is lexed
          // as code.
          i += 2;
          bool closed = false;
          while (i < n && !closed) {
            if (source[i] == '\n') { line++; i++; }
            else if (source[i] == '*' && i + 1 < n && source[i + 1] == ')') {
              i += 2;
              closed = true;
            } else {
              i++;
            }
          }
          // By this point the line counter has run to the end of the source, so the reported line
          // is the last one, not the line where the comment opened.
          if (!closed) failLoad<Unit>($"Unclosed ST block comment near line {line}");
          continue;
        }

        // Line comment // ...
        if (c == '/' && i + 1 < n && source[i + 1] == '/') {
          // The loop stops before the '\n', so the newline branch still counts that line.
          i += 2;
          while (i < n && source[i] != '\n') i++;
          continue;
        }

        // String literal, single quoted, '' escape
        if (c == '\'') {
          // The token records the offset of the opening quote and the unescaped content: 'it''s'
          // becomes it's. Both '\n' and '\r' end the literal with an error, so strings cannot span
          // lines.
          int start = i;
          int startLine = line;
          i++;
          var sb = new System.Text.StringBuilder();
          bool closed = false;
          while (i < n && !closed) {
            if (source[i] == '\n' || source[i] == '\r')
              failLoad<Unit>($"Unterminated ST string literal at line {startLine}");
            else if (source[i] == '\'') {
              if (i + 1 < n && source[i + 1] == '\'') {
                sb.Append('\'');
                i += 2;
              } else {
                closed = true;
                i++;
              }
            } else {
              sb.Append(source[i]);
              i++;
            }
          }
          if (!closed) failLoad<Unit>($"Unterminated ST string literal at line {startLine}");
          toks.Add(new StToken(StTokenKind.TokString, sb.ToString(), startLine, start));
          continue;
        }

        // % address
        if (c == '%' && i + 1 < n && char.IsLetter(source[i + 1])) {
          // The address text keeps the '%' and any dots: %IX0.1 gives "%IX0.1". A '%' not followed
          // by a letter falls through to the single-character operators.
          int start = i;
          i++;
          while (i < n && (char.IsLetterOrDigit(source[i]) || source[i] == '.')) i++;
          toks.Add(new StToken(StTokenKind.TokAddress, source.Substring(start, i - start), line, start));
          continue;
        }

        // Identifier
        if (IsIdentifierStart(c)) {
          int start = i;
          while (i < n && IsIdentifierPart(source[i])) i++;
          string baseText = source.Substring(start, i - start);
          // An identifier directly followed by '#' becomes a typed literal. The prefix is
          // upper-cased only for the checks here, while the token text keeps the original case.
          if (i < n && source[i] == '#') {
            string tyText = baseText.ToUpperInvariant();
            i++; // consume '#'
            int afterHash = i;

            bool isReal = String.Equals(tyText, "REAL") || String.Equals(tyText, "LREAL");

            if (isReal) {
              // The REAL path accepts an optional sign, digits with underscores, an optional
              // fraction and an exponent. REAL#-1.5e3 scans "-1.5e3", and REAL#.5 also works,
              // because the fraction moves i past digStart.
              if (i < n && (source[i] == '+' || source[i] == '-')) i++;

              int digStart = i;
              while (i < n && (IsDigitChar(source[i]) || source[i] == '_')) i++;

              if (i < n && source[i] == '.') {
                // allow REAL/LREAL decimal part
                i++;
                while (i < n && IsDigitChar(source[i])) i++;
              }

              // If no digits or fraction came before, any letters and digits are scanned instead,
              // for example REAL#abc. parseTypedLiteralToken then rejects that text.
              if (i > digStart && i < n && (source[i] == 'e' || source[i] == 'E')) {
                // allow REAL/LREAL exponent part
                i++;
                if (i < n && (source[i] == '+' || source[i] == '-')) i++;
                while (i < n && IsDigitChar(source[i])) i++;
              } else if (i == digStart) {
                while (i < n && (char.IsLetterOrDigit(source[i]) || source[i] == '_')) i++;
              }
            } else {
              // BOOL#TRUE / BOOL#FALSE, or [+|-]integer
              if (i < n && (source[i] == '+' || source[i] == '-')) i++;
              while (i < n && (char.IsLetterOrDigit(source[i]) || source[i] == '_')) i++;
            }
            
            // Only nothing after '#' is rejected here. INT#- passes, because the sign was
            // consumed, and fails later in parsing.
            if (i == afterHash) failLoad<Unit>($"Empty typed literal {tyText}# at line {line}");

            toks.Add(new StToken(StTokenKind.TokTypedLit, source.Substring(start, i - start), line, start));
          } else {
            toks.Add(new StToken(StTokenKind.TokWord, baseText, line, start));
          }
          continue;
        }

        // Numbers
        if (IsDigitChar(c)) {
          // This branch is reached only for digits that do not start an identifier, so plain
          // numbers carry no type prefix.
          int start = i;
          while (i < n && IsDigitChar(source[i])) i++;
          bool isReal = false;

          // Optional .digits (but not "..")
          if (i < n && source[i] == '.' && i + 1 < n && IsDigitChar(source[i + 1])) {
            isReal = true;
            i++;
            while (i < n && IsDigitChar(source[i])) i++;
          }

          // Optional exponent
          if (i < n && (source[i] == 'e' || source[i] == 'E')) {
            isReal = true;
            i++;
            if (i < n && (source[i] == '+' || source[i] == '-')) i++;
            if (i >= n || !IsDigitChar(source[i]))
              failLoad<Unit>($"Malformed exponent in numeric literal at line {line}");
            while (i < n && IsDigitChar(source[i])) i++;
          }

          // IEC literals cannot be followed by identifiers
          if (i < n && IsIdentifierStart(source[i]))
            failLoad<Unit>($"Invalid trailing identifier characters on numeric literal at line {line}");

          // Only the raw text is stored; the numeric value is not computed here.
          string raw = source.Substring(start, i - start);
          toks.Add(new StToken(isReal ? StTokenKind.TokReal : StTokenKind.TokInt, raw, line, start));
          continue;
        }

        // Two-character operators.  Must be checked before single ops.
        // Symbolic comparisons :=, <>, <=, >=, ==, != first since '<' and '>' are single operators.
        string op2 = (i + 1 < n) ? source.Substring(i, 2) : "";
        if (String.Equals(op2, ":=") || String.Equals(op2, "<>") || String.Equals(op2, "<=")
            || String.Equals(op2, ">=") || String.Equals(op2, "==") || String.Equals(op2, "!=")) {
          toks.Add(new StToken(StTokenKind.TokOp, op2, line, i));
          i += 2;
          continue;
        }

        // Any character that reaches this point and is not listed is reported as unsupported,
        // including a lone '.', '#' or '!'.
        switch (c) {
          case '(': case ')': case ';': case ':': case ',': case '+': case '-':
          case '*': case '/': case '%': case '=': case '<': case '>':
            toks.Add(new StToken(StTokenKind.TokOp, c.ToString(), line, i));
            i++;
            break;
          default:
            failLoad<Unit>($"Unsupported ST token '{c}' at line {line}");
            break;
        }
      }

      // EOF carries the final line count and offset n, one past the last character.
      toks.Add(new StToken(StTokenKind.TokEof, "<EOF>", line, n));
      return toks.ToArray();
    }
    
    // ---- typed literal eval -------------------------------------------------

    // Decode a TokTypedLit raw token into its typed value.  Fails on out-of-range
    // integer literals or unsupported type prefixes.  Returns the scalar value
    // and its corresponding type.
    internal static Tuple<ScalarValue, StType, FSharpOption<long>> parseTypedLiteralToken(string raw, int line) {
      // Assumes raw contains '#', as every TokTypedLit from lexSt does. The prefix is upper-cased,
      // so int#5 and INT#5 decode alike.
      int h = raw.IndexOf('#');
      string tyText = raw.Substring(0, h).ToUpperInvariant();
      string rest = raw.Substring(h + 1);

      if (String.Equals(tyText, "BOOL")) {
        // BOOL accepts TRUE, FALSE, 1 and 0 in any letter case. Every successful branch returns
        // null as the third tuple element.
        string b = rest.ToUpperInvariant();
        if (String.Equals(b, "TRUE") || String.Equals(b, "1")) return new Tuple<ScalarValue, StType, FSharpOption<long>>(ScalarValue.NewBooleanValue(true), StType.TyBool, null);
        if (String.Equals(b, "FALSE") || String.Equals(b, "0")) return new Tuple<ScalarValue, StType, FSharpOption<long>>(ScalarValue.NewBooleanValue(false), StType.TyBool, null);
        return failLoad<Tuple<ScalarValue, StType, FSharpOption<long>>>($"Invalid BOOL literal '{raw}' at line {line}");
      } else if (String.Equals(tyText, "INT")) {
        // Int16.TryParse limits INT to -32768..32767, so INT#40000 fails. Underscores accepted by
        // the lexer are not digits to TryParse, so INT#1_000 fails here too.
        if (Int16.TryParse(rest, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out short shortVal)) {
          int v = shortVal;
          return new Tuple<ScalarValue, StType, FSharpOption<long>>(ScalarValue.NewIntegerValue(v), StType.TyInt, null);
        }
        return failLoad<Tuple<ScalarValue, StType, FSharpOption<long>>>($"INT literal out of range (-32768..32767): '{raw}' at line {line}");
      } else if (String.Equals(tyText, "DINT")) {
        // DINT uses the full Int32 range, and its value is stored through the same integer
        // constructor as INT.
        if (Int32.TryParse(rest, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int intVal)) {
          int v = intVal;
          return new Tuple<ScalarValue, StType, FSharpOption<long>>(ScalarValue.NewIntegerValue(v), StType.TyDint, null);
        }
        return failLoad<Tuple<ScalarValue, StType, FSharpOption<long>>>($"DINT literal out of range: '{raw}' at line {line}");
      } else if (String.Equals(tyText, "REAL")) {
        // NumberStyles.Float allows a sign, a fraction and an exponent. Text that parses to
        // infinity, or to NaN, fails the IsFinite check and is reported as invalid.
        if (Single.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float floatVal)
            && Single.IsFinite(floatVal)) {
          float v = floatVal;
          return new Tuple<ScalarValue, StType, FSharpOption<long>>(ScalarValue.NewRealValue(v), StType.TyReal, null);
        }
        return failLoad<Tuple<ScalarValue, StType, FSharpOption<long>>>($"Invalid or non-finite REAL literal '{raw}' at line {line}");
      } else if (String.Equals(tyText, "LREAL")) {
        // LREAL follows the same rules as REAL but parses to a double.
        if (Double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double dv)
            && Double.IsFinite(dv)) {
          double v = dv;
          return new Tuple<ScalarValue, StType, FSharpOption<long>>(ScalarValue.NewLRealValue(v), StType.TyLReal, null);
        }
        return failLoad<Tuple<ScalarValue, StType, FSharpOption<long>>>($"Invalid or non-finite LREAL literal '{raw}' at line {line}");
      } else {
        // Any prefix other than the five handled here is rejected.
        return failLoad<Tuple<ScalarValue, StType, FSharpOption<long>>>($"Unsupported typed literal '{tyText}#' at line {line}");
      }
    }
    
    /// <summary>
    /// Both bounds are inclusive and equal Int32.MinValue and Int32.MaxValue, so 2147483648 returns
    /// false.
    /// </summary>
    internal static bool fitsInt32(long v) => v >= -2147483648L && v <= 2147483647L;
  }
}
