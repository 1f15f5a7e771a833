/*
 * Turns the tokens of a variable's initializer into a typed scalar value, supplies the zero value
 * for each scalar type, and ranks binary operators by precedence. ParseScalarInitializer reads a
 * shared token array through a mutable position reference. It peeks at tokens[pos.contents] to
 * choose a branch and calls NextToken to step past each token it accepts, so on success the
 * position sits just after the initializer. The tag of the declared StType picks the rules: a
 * boolean, two integer widths, two floating-point widths, or text. Every error goes to failLoad
 * with the variable name and the offending token's line. Two list helpers scan an F# string list
 * for an exact match.
 */
namespace Melronor.ArtifactScan {
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class ArtifactScanSt {
    /// <summary>
    /// Parses one initializer whose first token is at pos.contents for a variable declared with
    /// type dt; varName is used only in error messages. Each branch either takes a typed literal
    /// from parseTypedLiteralToken and checks its type, or reads the literal text itself and parses
    /// it with invariant culture.
    /// </summary>
    internal static global::Melronor.Ir.ScalarValue ParseScalarInitializer(global::Melronor.ArtifactScan.ArtifactScanSt.StToken[] tokens, global::Microsoft.FSharp.Core.FSharpRef<int> pos, global::Melronor.ArtifactScan.ArtifactScanSt.StType dt, string varName) {
      // This token is only peeked at. Branches that reject it pass it to failLoad without moving
      // pos. When no sign is present, the later NextToken call returns this same token.
      var tok = tokens[pos.contents];
      var matchValue = dt;
      switch (matchValue.Tag) {
        case 0: {
          var matchValue_1 = tok.Kind;
          // Upper-casing lets TRUE, true and True all match; the digit texts 1 and 0 are not
          // changed by it.
          var upperLit = tok.Text.ToUpperInvariant();
          // Kind tag 0 accepts TRUE or FALSE, tag 1 accepts 1 or 0, and tag 3 is a typed literal.
          // Any other kind reaches the default branch without the token being consumed.
          switch (matchValue_1.Tag) {
            case 0: {
              if (string.Equals(upperLit, "TRUE")) {
                // The token is consumed only after its text has matched; NextToken's returned
                // token is not needed because the value is already known.
                var v = ((global::System.Func<global::Melronor.Ir.ScalarValue>)(() => {
                  var arg00 = NextToken(tokens, pos, null);
                  return global::Melronor.Ir.ScalarValue.NewBooleanValue(true);
                }))();
                return v;
              } else if (string.Equals(upperLit, "FALSE")) {
                var v_1 = ((global::System.Func<global::Melronor.Ir.ScalarValue>)(() => {
                  var arg00_1 = NextToken(tokens, pos, null);
                  return global::Melronor.Ir.ScalarValue.NewBooleanValue(false);
                }))();
                return v_1;
              } else {
                return failLoad<global::Melronor.Ir.ScalarValue>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid BOOL initializer '%s' for %s at line %d")), tok.Text, varName, tok.Line));
              }
            }
            // An integer-kind token 1 gives true and 0 gives false; any other number, such as 2 or
            // 01, fails the exact text comparison and is rejected.
            case 1: {
              if (string.Equals(upperLit, "1")) {
                var v_2 = ((global::System.Func<global::Melronor.Ir.ScalarValue>)(() => {
                  var arg00_2 = NextToken(tokens, pos, null);
                  return global::Melronor.Ir.ScalarValue.NewBooleanValue(true);
                }))();
                return v_2;
              } else if (string.Equals(upperLit, "0")) {
                var v_3 = ((global::System.Func<global::Melronor.Ir.ScalarValue>)(() => {
                  var arg00_3 = NextToken(tokens, pos, null);
                  return global::Melronor.Ir.ScalarValue.NewBooleanValue(false);
                }))();
                return v_3;
              } else {
                return failLoad<global::Melronor.Ir.ScalarValue>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid BOOL initializer '%s' for %s at line %d")), tok.Text, varName, tok.Line));
              }
            }
            // parseTypedLiteralToken returns a pair of the parsed value and the literal's own
            // type. Only a TyBool result passes the check below, so an integer-typed literal is
            // refused for a boolean.
            case 3: {
              var typed = NextToken(tokens, pos, null);
              var matchValue_2 = parseTypedLiteralToken(typed.Text, typed.Line);
              var v_4 = matchValue_2.Item1;
              var ty = matchValue_2.Item2;
              if (!(ty.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StType.TyBool))) {
                failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>(@"Type mismatch in BOOL initializer for %s at line %d")), varName, typed.Line));
              }
              return v_4;
            }
            // Kinds other than 0, 1 and 3 are reported using the peeked token's text, and pos is
            // left where it was.
            default: {
              return failLoad<global::Melronor.Ir.ScalarValue>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid BOOL initializer '%s' for %s at line %d")), tok.Text, varName, tok.Line));
            }
          }
        }
        // An INT initializer is either a typed literal or an optional sign token followed by an
        // integer token.
        case 1: {
          if (tok.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokTypedLit)) {
            var arg00_4 = NextToken(tokens, pos, null);
            var typed_1 = arg00_4;
            var matchValue_3 = parseTypedLiteralToken(typed_1.Text, typed_1.Line);
            var iv = matchValue_3.Item1;
            var ty_1 = matchValue_3.Item2;
            // Only TyInt passes. A DINT-typed literal is refused here even when its value would
            // fit in 16 bits.
            if (!(ty_1.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StType.TyInt))) {
              failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>(@"Type mismatch in INT initializer for %s at line %d")), varName, typed_1.Line));
            }
            return iv;
          } else {
            // The sign is kept as text and joined to the digits before parsing, rather than
            // applied by negating afterwards. This lets -32768 parse, since 32768 on its own is
            // outside the short range.
            string prefix;
            // A minus sign is a separate token: NextToken moves past it so the following call
            // yields the digits.
            if (string.Equals(tok.Text, "-")) {
              var arg00_7 = NextToken(tokens, pos, null);
              var arg00_5 = "-";
              prefix = arg00_5;
            } else if (string.Equals(tok.Text, "+")) {
              var arg00_8 = NextToken(tokens, pos, null);
              var arg00_6 = "";
              prefix = arg00_6;
            } else {
              // With no sign, nothing is consumed here, and the next NextToken call returns tok
              // itself.
              prefix = "";
            }
            var tok_3 = NextToken(tokens, pos, null);
            // Only an integer-kind token may follow the optional sign; a real such as 1.5 is
            // reported with its own text and line.
            if (!(tok_3.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokInt))) {
              failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid INT initializer '%s' for %s at line %d")), tok_3.Text, varName, tok_3.Line));
            }
            {
              short vref = 0;
              // Parsing as short enforces the 16-bit range. For example, '-' followed by '32768'
              // gives "-32768", which succeeds, while '+' followed by '32768' gives "32768", which
              // fails. The result is widened to int for IntegerValue.
              if (short.TryParse((prefix + tok_3.Text), global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture, out vref)) {
                return global::Melronor.Ir.ScalarValue.NewIntegerValue((int)vref);
              } else {
                return failLoad<global::Melronor.Ir.ScalarValue>(global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>(@"INT initializer out of range (-32768..32767) for %s at line %d")), varName, tok_3.Line));
              }
            }
          }
        }
        // DINT follows the same shape as INT, with the range check done by int instead of short.
        case 2: {
          if (tok.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokTypedLit)) {
            var arg00_9 = NextToken(tokens, pos, null);
            var typed_2 = arg00_9;
            var matchValue_4 = parseTypedLiteralToken(typed_2.Text, typed_2.Line);
            var iv_1 = matchValue_4.Item1;
            var ty_2 = matchValue_4.Item2;
            // A typed literal of type TyDint or TyInt is accepted, and its value is returned as
            // parsed. Any other type goes to failLoad as a mismatch.
            if (!(ty_2.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StType.TyDint))) {
              if (!(ty_2.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StType.TyInt))) {
                failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>(@"Type mismatch in DINT initializer for %s at line %d")), varName, typed_2.Line));
              }
            }
            return iv_1;
          } else {
            // Sign handling is the same as for INT: the minus sign becomes a text prefix and the
            // plus sign becomes nothing.
            string prefix_1;
            if (string.Equals(tok.Text, "-")) {
              var arg00_12 = NextToken(tokens, pos, null);
              var arg00_10 = "-";
              prefix_1 = arg00_10;
            } else if (string.Equals(tok.Text, "+")) {
              var arg00_13 = NextToken(tokens, pos, null);
              var arg00_11 = "";
              prefix_1 = arg00_11;
            } else {
              prefix_1 = "";
            }
            var tok_4 = NextToken(tokens, pos, null);
            if (!(tok_4.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokInt))) {
              failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid DINT initializer '%s' for %s at line %d")), tok_4.Text, varName, tok_4.Line));
            }
            {
              var vref = 0;
              // int.TryParse bounds the value to -2147483648..2147483647. For example, '-'
              // followed by '2147483648' yields the minimum, and the same digits without the sign
              // fail.
              if (int.TryParse((prefix_1 + tok_4.Text), global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture, out vref)) {
                return global::Melronor.Ir.ScalarValue.NewIntegerValue(vref);
              } else {
                return failLoad<global::Melronor.Ir.ScalarValue>(global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>(@"DINT initializer out of int32 range for %s at line %d")), varName, tok_4.Line));
              }
            }
          }
        }
        // REAL accepts a typed literal of type TyReal, or an optional sign followed by a real or
        // integer token, and stores a single-precision float.
        case 3: {
          if (tok.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokTypedLit)) {
            var arg00_14 = NextToken(tokens, pos, null);
            var typed_3 = arg00_14;
            var matchValue_5 = parseTypedLiteralToken(typed_3.Text, typed_3.Line);
            var rv = matchValue_5.Item1;
            var ty_3 = matchValue_5.Item2;
            // Only TyReal passes; a TyLReal literal is refused even if its value is representable
            // as a float.
            if (!(ty_3.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StType.TyReal))) {
              failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>(@"Type mismatch in REAL initializer for %s at line %d")), varName, typed_3.Line));
            }
            return rv;
          } else {
            string prefix_2;
            if (string.Equals(tok.Text, "-")) {
              var arg00_17 = NextToken(tokens, pos, null);
              var arg00_15 = "-";
              prefix_2 = arg00_15;
            } else if (string.Equals(tok.Text, "+")) {
              var arg00_18 = NextToken(tokens, pos, null);
              var arg00_16 = "";
              prefix_2 = arg00_16;
            } else {
              prefix_2 = "";
            }
            var tok_5 = NextToken(tokens, pos, null);
            // An integer token is accepted as well, so an initializer of 3 becomes RealValue 3.0f.
            if (!(tok_5.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokReal))) {
              if (!(tok_5.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokInt))) {
                failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid REAL initializer '%s' for %s at line %d")), tok_5.Text, varName, tok_5.Line));
              }
            }
            var vref_1 = 0f;
            // The IsFinite test rejects infinity and NaN results, which TryParse can produce for
            // text too large for a float, such as 1e39. Such input is reported the same way as
            // text that does not parse.
            if (global::System.Single.TryParse((prefix_2 + tok_5.Text), (global::System.Globalization.NumberStyles.Float | global::System.Globalization.NumberStyles.AllowLeadingSign), global::System.Globalization.CultureInfo.InvariantCulture, out vref_1) && global::System.Single.IsFinite(vref_1)) {
              return global::Melronor.Ir.ScalarValue.NewRealValue(vref_1);
            } else {
              return failLoad<global::Melronor.Ir.ScalarValue>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid or non-finite REAL initializer '%s' for %s at line %d")), tok_5.Text, varName, tok_5.Line));
            }
          }
        }
        // LREAL mirrors REAL, but parses into a double and checks for a TyLReal typed literal.
        case 4: {
          if (tok.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokTypedLit)) {
            var arg00_19 = NextToken(tokens, pos, null);
            var typed_4 = arg00_19;
            var matchValue_6 = parseTypedLiteralToken(typed_4.Text, typed_4.Line);
            var rv_1 = matchValue_6.Item1;
            var ty_4 = matchValue_6.Item2;
            // Only TyLReal passes; a TyReal literal is refused here.
            if (!(ty_4.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StType.TyLReal))) {
              failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>(@"Type mismatch in LREAL initializer for %s at line %d")), varName, typed_4.Line));
            }
            return rv_1;
          } else {
            string prefix_3;
            if (string.Equals(tok.Text, "-")) {
              var arg00_22 = NextToken(tokens, pos, null);
              var arg00_20 = "-";
              prefix_3 = arg00_20;
            } else if (string.Equals(tok.Text, "+")) {
              var arg00_23 = NextToken(tokens, pos, null);
              var arg00_21 = "";
              prefix_3 = arg00_21;
            } else {
              prefix_3 = "";
            }
            var tok_6 = NextToken(tokens, pos, null);
            // As with REAL, either a real token or an integer token may follow the sign; 7 becomes
            // LRealValue 7.0.
            if (!(tok_6.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokReal))) {
              if (!(tok_6.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokInt))) {
                failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid LREAL initializer '%s' for %s at line %d")), tok_6.Text, varName, tok_6.Line));
              }
            }
            var vref_2 = 0d;
            // Parsing into a double widens the accepted magnitude to about 1.8e308. IsFinite still
            // rejects any result that comes out as infinity or NaN.
            if (global::System.Double.TryParse((prefix_3 + tok_6.Text), (global::System.Globalization.NumberStyles.Float | global::System.Globalization.NumberStyles.AllowLeadingSign), global::System.Globalization.CultureInfo.InvariantCulture, out vref_2) && global::System.Double.IsFinite(vref_2)) {
              return global::Melronor.Ir.ScalarValue.NewLRealValue(vref_2);
            } else {
              return failLoad<global::Melronor.Ir.ScalarValue>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid or non-finite LREAL initializer '%s' for %s at line %d")), tok_6.Text, varName, tok_6.Line));
            }
          }
        }
        // Every type tag outside 0..4 is read as text. The token has to be a string token, and its
        // Text is stored as it stands.
        default: {
          // Unlike the numeric branches, this one consumes the token before checking its kind.
          var tok_7 = NextToken(tokens, pos, null);
          if (!(tok_7.Kind.Equals(global::Melronor.ArtifactScan.ArtifactScanSt.StTokenKind.TokString))) {
            failLoad<global::Microsoft.FSharp.Core.Unit>(global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<int, string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, int>>(@"Invalid STRING initializer '%s' for %s at line %d")), tok_7.Text, varName, tok_7.Line));
          }
          // The text is stored exactly as the token holds it; no quote removal or escape
          // processing happens in this method.
          return global::Melronor.Ir.ScalarValue.NewStringValue(tok_7.Text);
        }
      }
    }
    /// <summary>
    /// Gives the zero value for a type tag. Tag 3 gives a float 0, tags 1 and 2 give integer 0, tag
    /// 4 gives a double 0, and tag 5 gives an empty string. The tag determines which ScalarValue
    /// case comes back.
    /// </summary>
    internal static global::Melronor.Ir.ScalarValue DefaultScalarValue(global::Melronor.ArtifactScan.ArtifactScanSt.StType _arg1) {
      var matchValue = _arg1;
      switch (matchValue.Tag) {
        case 3: {
          return global::Melronor.Ir.ScalarValue.NewRealValue(0f);
        }
        case 1:
        case 2: {
          return global::Melronor.Ir.ScalarValue.NewIntegerValue(0);
        }
        case 4: {
          return global::Melronor.Ir.ScalarValue.NewLRealValue(0);
        }
        case 5: {
          return global::Melronor.Ir.ScalarValue.NewStringValue("");
        }
        // Tag 0, and any tag above 5, gives BooleanValue false.
        default: {
          return global::Melronor.Ir.ScalarValue.NewBooleanValue(false);
        }
      }
    }
    /// <summary>
    /// Reports whether value occurs in the list xs1, comparing each element in order and stopping
    /// at the first match.
    /// </summary>
    internal static bool ListContainsValue<T>(string value, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while (true) {
        var xs = xs1;
        var e__1 = e;
        var value__1 = value;
        var matchValue = xs;
        // An empty F# list is the node whose TailOrNull is null, so reaching it means no element
        // matched. An empty list gives false straight away.
        if ((object)matchValue.TailOrNull == null) {
          return false;
        } else {
          var matchValue_1 = xs;
          var tl = matchValue_1.TailOrNull;
          var hd = matchValue_1.HeadOrDefault;
          // string.Equals on two strings is ordinal and case-sensitive, so "and" does not match
          // "AND". Two null strings compare equal.
          if (string.Equals(value__1, hd)) {
            return true;
          } else {
            // Moving to the tail and looping, instead of calling itself, keeps stack use constant
            // however long the list is.
            xs1 = tl;
            e = e__1;
            value = value__1;
          }
        }
      }
    }
    /// <summary>
    /// Walks the list exactly as ListContainsValue does and returns true on the first ordinal,
    /// case-sensitive match. It gives the same answer for the same arguments.
    /// </summary>
    internal static bool ListHasValue<T>(string value, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while (true) {
        var xs = xs1;
        var e__1 = e;
        var value__1 = value;
        var matchValue = xs;
        // The empty-list node, whose TailOrNull is null, ends the search with false.
        if ((object)matchValue.TailOrNull == null) {
          return false;
        } else {
          var matchValue_1 = xs;
          var tl = matchValue_1.TailOrNull;
          var hd = matchValue_1.HeadOrDefault;
          if (string.Equals(value__1, hd)) {
            return true;
          } else {
            // Moving on to the tail keeps the loop iterative, so long lists do not deepen the call
            // stack.
            xs1 = tl;
            e = e__1;
            value = value__1;
          }
        }
      }
    }
    /// <summary>
    /// Ranks binary operator text from OR (1) up to the multiplicative group (6). A caller that
    /// binds the higher rank first groups a + b * c as a + (b * c), because '*' ranks 6 and '+'
    /// ranks 5.
    /// </summary>
    internal static int OperatorPrecedence(string _arg2) {
      // Matching is exact and case-sensitive, so lower-case or falls through to 0 like any unknown
      // text.
      if (string.Equals(_arg2, "OR")) {
        return 1;
      } else if (string.Equals(_arg2, "XOR")) {
        return 2;
      } else if (string.Equals(_arg2, "AND")) {
        return 3;
      } else if (string.Equals(_arg2, "=") || (string.Equals(_arg2, "==") || (string.Equals(_arg2, "<>") || (string.Equals(_arg2, "!=") || (string.Equals(_arg2, "<") || (string.Equals(_arg2, "<=") || (string.Equals(_arg2, ">") || string.Equals(_arg2, ">=")))))))) {
        return 4;
      } else if (string.Equals(_arg2, "+") || string.Equals(_arg2, "-")) {
        return 5;
      } else if (string.Equals(_arg2, "*") || (string.Equals(_arg2, "/") || (string.Equals(_arg2, "MOD") || string.Equals(_arg2, "%")))) {
        return 6;
      } else {
        // Any text that is not a known binary operator ranks 0, below OR, including an empty
        // string.
        return 0;
      }
    }
  }
}
