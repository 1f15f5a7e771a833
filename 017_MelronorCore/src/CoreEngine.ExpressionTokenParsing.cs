/*
 * Helpers for turning a token array into statement and expression text, and for reporting what
 * goes wrong along the way. The callers share a few pieces of state through reference cells: the
 * token cursor `pos`, the `sourceLanguageVersion` string and the `syntaxDiags` list. The matching,
 * name and expression readers move `pos` forward. `parseRawExpression` builds on
 * `parseUntilSemicolonOrBrace`, which ends by calling `tryExpect` for ";". The condition helpers
 * do not use `pos`; they index into an already collected token list `accToks`, and
 * `recordGuardOperatorDiagnostic` stores diagnostics under the expression's start position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Melronor.Core {
  public static partial class CoreEngine {
    /// <summary>
    /// Consumes the token `v` at `pos`, or reports DS2-E001 and tries to keep the cursor somewhere
    /// useful for further parsing. When `v` is ";" and the statement has plainly ended, the message
    /// also carries a repair sentence that appends ";" to the previous token.
    /// </summary>
    internal static void tryExpect(bool recoverOnError, System.Collections.Generic.List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, Microsoft.FSharp.Core.FSharpRef<string> sourceLanguageVersion, Microsoft.FSharp.Core.FSharpRef<int> pos, string v) {
      Microsoft.FSharp.Core.FSharpOption<CoreEngine.Tok> option = tryPeekToken(toks, pos, null);
      if (option == null) {
        // With no token left, the cursor is not moved and the hint simply suggests inserting `v`.
        reportSyntaxError(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, "DS2-E001", defaultSpecCodeFor("DS2-E001"), "source", Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string> ("Expected \'%s\', got end of input")).Invoke(v), Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string> ("Insert \'%s\'.")).Invoke(v));
        return ;
      } else {
        CoreEngine.Tok current = option.Value;
        if (string.Equals(current.Val, v)) {
          // A match is the only case that advances by exactly one token with no diagnostic.
          pos.contents = pos.contents + 1;
          return ;
        } else {
          // Identifiers that can open a new statement. Seeing one of these where `v` was expected
          // suggests the previous statement lacked its terminator.
          Microsoft.FSharp.Collections.FSharpSet<string> statementKeywords = new Microsoft.FSharp.Collections.FSharpSet<string> ((System.Collections.Generic.IEnumerable<string>) Microsoft.FSharp.Collections.FSharpList<string>.Cons ("work", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("flow", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("system", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("api", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("observe", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("variable", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("product", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("active", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("passive", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("origin", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("when", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("while", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("skip", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("duration", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("interlock", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("sensing", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("action", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("contact", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("input", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("output", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("token", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("zone_mutex", Microsoft.FSharp.Collections.FSharpList<string>.Cons ("const", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))))))))))))))))))));
          bool atStatementBoundary;
          // A boundary needs a previous token, so at position 0 it is always false. Otherwise any
          // one of three things counts: a closing "}", a token starting on a later line than the
          // previous token ends, or a statement keyword.
          if (pos.contents > 0) {
            if (string.Equals(current.Val, "}")) {
              atStatementBoundary = true;
            } else {
              if (current.Line > toks[pos.contents - 1].EndLine) {
                atStatementBoundary = true;
              } else {
                if (string.Equals(current.Kind, "IDENT")) {
                  atStatementBoundary = statementKeywords.Contains(current.Val);
                } else {
                  atStatementBoundary = false;
                }
              }
            }
          } else {
            atStatementBoundary = false;
          }
          string repairHint;
          // The repair is offered only for a missing ";". It is skipped if an earlier diagnostic
          // matches `suppressesSemicolonRepair`, or if the previous token already is ";" or "{".
          // The boundary test comes before the `toks[pos.contents - 1]` reads, so short-circuiting
          // keeps the index at least 0.
          if (string.Equals(v, ";") && !Microsoft.FSharp.Collections.SeqModule.Exists<Diagnostic>(CoreEngine.suppressesSemicolonRepair, (System.Collections.Generic.IEnumerable<Diagnostic>)syntaxDiags) && atStatementBoundary && !string.Equals(toks[pos.contents - 1].Val, ";") && !string.Equals(toks[pos.contents - 1].Val, "{")) {
            CoreEngine.Tok previous = toks[pos.contents - 1];
            string lineText = sourceLineAt(sourceLines, previous.Line);
            string previousText;
            // Columns are 1-based with an exclusive end. A single-line token with Column 5 and
            // EndColumn 8 gives `Substring(4, 3)`. The `EndColumn - 1 <= lineText.Length` test
            // keeps that slice inside the line. Otherwise the token's stored value is used instead
            // of its source spelling.
            if (previous.Line == previous.EndLine && previous.Column >= 1 && previous.EndColumn - 1 <= lineText.Length && previous.EndColumn > previous.Column) {
              previousText = lineText.Substring(previous.Column - 1, previous.EndColumn - previous.Column);
            } else {
              previousText = previous.Val;
            }
            // The replacement text is the previous token's text with ";" appended, anchored at
            // that token's line and column.
            var repair = repairForToken(lineText, previous.Column, previousText, $"{previousText};");
            repairHint = $" {repairSentence(previous.Line, repair.Item1, repair.Item2)}";
          } else {
            repairHint = "";
          }
          string message = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, int, int, string>> ("Expected \'%s\', got \'%s\' at line %d, column %d.%s")).Invoke(v).Invoke(current.Val)
            .Invoke(current.Line)
            .Invoke(current.Column)
            .Invoke(repairHint);
          // The hint text differs from the end-of-input case because here the current token might
          // be the one that should be replaced.
          reportSyntaxError(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, "DS2-E001", defaultSpecCodeFor("DS2-E001"), "source", message, Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string> ("Insert or replace with \'%s\'.")).Invoke(v));
          // On a mismatch, any token other than "}" or ";" is skipped so parsing can move on. A
          // "}" is left in place so the enclosing block can still close, and a ";" is left for the
          // statement that follows.
          if (!string.Equals(current.Val, "}")) {
            if (!string.Equals(current.Val, ";")) {
              pos.contents = pos.contents + 1;
              return ;
            } else {
              return ;
            }
          } else {
            return ;
          }
        }
      }
    }
    /// <summary>
    /// Same match-and-advance as `tryExpect`, but with no diagnostic. It returns false, with `pos`
    /// unchanged, on a mismatch or at end of input, so callers can probe for optional tokens.
    /// </summary>
    internal static bool tryExpectQuiet(CoreEngine.Tok[] toks, Microsoft.FSharp.Core.FSharpRef<int> pos, string v) {
      Microsoft.FSharp.Core.FSharpOption<CoreEngine.Tok> option = tryPeekToken(toks, pos, null);
      if (option != null) {
        var current = option.Value;
        if (string.Equals(current.Val, v)) {
          pos.contents = pos.contents + 1;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Reads one token through `readToken` and turns it into a name. A quoted string gives its text
    /// without the quotes, and a plain identifier gives its value. Reserved words, `origin` under
    /// ds2/v2, blank quoted names and any other token kind produce DS2-E001.
    /// </summary>
    internal static string parseName(bool recoverOnError, System.Collections.Generic.List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, Microsoft.FSharp.Core.FSharpRef<string> sourceLanguageVersion, Microsoft.FSharp.Core.FSharpRef<bool> knownNameSources, Microsoft.FSharp.Core.FSharpRef<int> pos, Microsoft.FSharp.Core.Unit unitVar0) {
      CoreEngine.Tok tok = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
      bool isOriginKeyword;
      // `origin` is rejected only when it is unquoted and the source language version is ds2/v2.
      // In other versions it is checked only against the general reserved set.
      if (string.Equals(sourceLanguageVersion.contents, "ds2/v2") && string.Equals(tok.Kind, "IDENT")) {
        isOriginKeyword = string.Equals(tok.Val, "origin");
      } else {
        isOriginKeyword = false;
      }
      bool isReservedKeyword;
      if (string.Equals(tok.Kind, "IDENT")) {
        isReservedKeyword = Microsoft.FSharp.Collections.SetModule.Contains<string>(tok.Val, CoreEngine.reservedNameKeywords);
      } else {
        isReservedKeyword = false;
      }
      Microsoft.FSharp.Core.FSharpOption<string> quotedName;
      if (string.Equals(tok.Kind, "STR")) {
        // `Trim('"')` strips every leading and trailing double quote. A token `"abc"` yields abc,
        // and `""` yields an empty string, which the blank check below rejects.
        quotedName = Microsoft.FSharp.Core.FSharpOption<string>.Some(tok.Val.Trim('"'));
      } else {
        quotedName = null;
      }
      bool isBlankName;
      if (quotedName != null) {
        isBlankName = string.IsNullOrWhiteSpace(quotedName.Value);
      } else {
        isBlankName = false;
      }
      // `knownNameSources` is only ever cleared here, never set. Once one name in a run is
      // unknown, reserved or blank, the flag stays false for the callers that read it.
      if (!isKnownNameToken(tok) || isOriginKeyword || isReservedKeyword || isBlankName) {
        knownNameSources.contents = false;
      }
      // Quoted names are accepted first, so a quoted reserved word such as "origin" is a valid
      // name.
      if (quotedName != null && !isBlankName) {
        return quotedName.Value;
      }
      if (string.Equals(tok.Kind, "IDENT") && !isOriginKeyword && !isReservedKeyword) {
        return tok.Val;
      }
      string message;
      // Message priority is blank name, then `origin`, then another reserved keyword, then the
      // generic "Expected identifier". A token that fits more than one case gets the earliest
      // message.
      if (isBlankName) {
        message = "Identifier name cannot be empty or whitespace-only";
      } else {
        if (isOriginKeyword) {
          message = "Reserved keyword \'origin\' cannot be used as an unquoted identifier in \'ds2 v2;\' — wrap it in quotes (\"origin\") or choose another name";
        } else {
          if (isReservedKeyword) {
            message = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>> ("Reserved keyword \'%s\' cannot be used as an unquoted identifier — wrap it in quotes (\"%s\") or choose another name")).Invoke(tok.Val).Invoke(tok.Val);
          } else {
            message = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string> ("Expected identifier, got \'%s\'")).Invoke(tok.Val);
          }
        }
      }
      syntaxDiags.Add(new Diagnostic("DS2-E001", "DS2-E001", "error", "source", tok.Line, tok.Column, tok.EndLine, tok.EndColumn, message, "Provide a valid identifier or quoted string name."));
      // Unlike `tryExpect`, the diagnostic is added here directly. Strict mode throws after
      // recording it, while recovery mode returns the placeholder "_invalid_" so the caller still
      // receives a string.
      if (!recoverOnError) {
        throw new Ds2SyntaxException("DS2-E001", message);
      }
      return "_invalid_";
    }
    /// <summary>
    /// Rebuilds readable text from token strings by putting one space between neighbours, except
    /// where a spacing rule glues them together. Reading `arr[0]` requires a non-empty array.
    /// </summary>
    internal static string joinExprParts(string[] arr, Microsoft.FSharp.Core.Unit unitVar) {
      StringBuilder builder = new StringBuilder(arr[0]);
      int index = 1;
      while (index < arr.Length) {
        string previous = arr[index - 1];
        string value = arr[index];
        bool noSpace;
        // Tokens are glued around "." and after "%", "[" or "(". They are also glued before "[",
        // "]", ",", ";" or ")".
        if (string.Equals(value, ".")) {
          noSpace = true;
        } else {
          if (string.Equals(previous, ".")) {
            noSpace = true;
          } else {
            if (string.Equals(previous, "%")) {
              noSpace = true;
            } else {
              if (string.Equals(value, "[")) {
                noSpace = true;
              } else {
                if (string.Equals(previous, "[")) {
                  noSpace = true;
                } else {
                  if (string.Equals(value, "]")) {
                    noSpace = true;
                  } else {
                    if (string.Equals(value, ",")) {
                      noSpace = true;
                    } else {
                      if (string.Equals(value, ";")) {
                        noSpace = true;
                      } else {
                        if (string.Equals(value, ")")) {
                          noSpace = true;
                        } else {
                          if (string.Equals(previous, "(")) {
                            noSpace = true;
                          } else {
                            // An opening "(" is glued only after `rise`, `fall` or `not`. So
                            // ["not","(","x",")"] joins as not(x), while ["f","(","x",",","y",")"]
                            // joins as f (x, y).
                            if (string.Equals(value, "(")) {
                              if (string.Equals(previous, "rise") || string.Equals(previous, "fall")) {
                                noSpace = true;
                              } else {
                                noSpace = string.Equals(previous, "not");
                              }
                            } else {
                              noSpace = false;
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        if (!noSpace) {
          builder.Append(" ");
        }
        builder.Append(value);
        index = index + 1;
      }
      return builder.ToString();
    }
    /// <summary>
    /// Ordinal membership test that walks the F# list from its head. An empty list, whose
    /// `TailOrNull` is null, returns false.
    /// </summary>
    internal static bool listContainsForNormalize<T>(string value, T comparer, Microsoft.FSharp.Collections.FSharpList<string> items) {
      while (true) {
        if (items.TailOrNull == null) {
          return false;
        } else {
          var tail = items.TailOrNull;
          string head = items.HeadOrDefault;
          if (string.Equals(value, head)) {
            return true;
          } else {
            items = tail;
          }
        }
      }
    }
    /// <summary>
    /// Rewrites an expression's tokens into a list of parts before `normalizeExprText` produces the
    /// final text. Two token pairs are merged into single parts, and every other token passes
    /// through unchanged.
    /// </summary>
    internal static string normalizeExprTokens(Microsoft.FSharp.Core.FSharpRef<string> sourceLanguageVersion, CoreEngine.Tok[] tokens) {
      System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
      int index = 0;
      while (index < tokens.Length) {
        CoreEngine.Tok tok = tokens[index];
        // Under ds2/v2, a "<" immediately followed by ">" with no gap becomes one "<>" part. The
        // previous token must end exactly where the next one starts, so "< >" with a space stays
        // as two parts.
        if (string.Equals(sourceLanguageVersion.contents, "ds2/v2") && index + 1 < tokens.Length && string.Equals(tok.Kind, "OP") && string.Equals(tok.Val, "<") && string.Equals(tokens[index + 1].Kind, "OP") && string.Equals(tokens[index + 1].Val, ">") && tok.EndLine == tokens[index + 1].Line && tok.EndColumn == tokens[index + 1].Column) {
          list.Add("<>");
          index += 2;
        } else {
          if (index + 1 < tokens.Length && string.Equals(tok.Kind, "OP")) {
            bool isSign;
            if (string.Equals(tok.Val, "-")) {
              isSign = true;
            } else {
              isSign = string.Equals(tok.Val, "+");
            }
            // A "+" or "-" before a numeric text such as 3, 2.5 or 1e-3 may be folded into a
            // signed literal. The regex tests the following token's value regardless of its kind.
            if (isSign && Regex.IsMatch(tokens[index + 1].Val, "^\\d+(?:\\.\\d+)?(?:[eE][+-]?\\d+)?$")) {
              bool isUnarySign;
              // The sign counts as unary at the start, or after an opening bracket, a comma, a
              // comparison or assignment, or the words `release` or `safe`. The check looks at the
              // last emitted part, so a merged "<>" counts. For example, x = - 3 becomes x, =, -3,
              // while a - 3 keeps "-" as a binary operator.
              if (list.Count != 0) {
                string previous = list[list.Count - 1];
                var source = Microsoft.FSharp.Collections.FSharpList<string>.Cons("[", Microsoft.FSharp.Collections.FSharpList<string>.Cons("{", Microsoft.FSharp.Collections.FSharpList<string>.Cons(",", Microsoft.FSharp.Collections.FSharpList<string>.Cons("(", Microsoft.FSharp.Collections.FSharpList<string>.Cons("==", Microsoft.FSharp.Collections.FSharpList<string>.Cons("!=", Microsoft.FSharp.Collections.FSharpList<string>.Cons("<>", Microsoft.FSharp.Collections.FSharpList<string>.Cons("<=", Microsoft.FSharp.Collections.FSharpList<string>.Cons(">=", Microsoft.FSharp.Collections.FSharpList<string>.Cons("<", Microsoft.FSharp.Collections.FSharpList<string>.Cons(">", Microsoft.FSharp.Collections.FSharpList<string>.Cons("=", Microsoft.FSharp.Collections.FSharpList<string>.Cons("release", Microsoft.FSharp.Collections.FSharpList<string>.Cons("safe", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))))))))));
                isUnarySign = listContainsForNormalize<string>(previous, previous, source);
              } else {
                isUnarySign = true;
              }
              if (isUnarySign) {
                list.Add($"{tok.Val}{tokens[index + 1].Val}");
                // Both tokens are consumed, and `continue` skips the single-token append below.
                index += 2;
                continue;
              }
            }
          }
          list.Add(tok.Val);
          index = index + 1;
        }
      }
      return normalizeExprText(list);
    }
    /// <summary>
    /// Collects token values up to the first ";" or "}" found outside brackets, then requires a
    /// ";". It returns the collected parts normalised by `normalizeExprText`.
    /// </summary>
    internal static string parseUntilSemicolonOrBrace(bool recoverOnError, System.Collections.Generic.List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, Microsoft.FSharp.Core.FSharpRef<string> sourceLanguageVersion, Microsoft.FSharp.Core.FSharpRef<int> pos, Microsoft.FSharp.Core.Unit unitVar0) {
      System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
      int depth = 0;
      while (pos.contents < toks.Length) {
        // Terminators are only checked at depth 0, so a ";" or "}" inside (...), [...] or {...}
        // becomes part of the expression.
        if (depth == 0) {
          string next = toks[pos.contents].Val;
          bool atEnd;
          if (string.Equals(next, ";")) {
            atEnd = true;
          } else {
            atEnd = string.Equals(next, "}");
          }
          if (atEnd) {
            break;
          }
        }
        string part = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).Val;
        // All three bracket kinds share one counter, so nesting is counted without checking that
        // the pairs match. For example, "(" closed by "]" returns to depth 0.
        if (string.Equals(part, "{")) {
          depth = depth + 1;
        } else {
          if (string.Equals(part, "(")) {
            depth = depth + 1;
          } else {
            if (string.Equals(part, "[")) {
              depth = depth + 1;
            } else {
              if (string.Equals(part, "}")) {
                // The counter is floored at 0, so a stray ")" or "]" at the top level cannot make
                // the depth negative and hide a later terminator.
                depth = Math.Max(0, depth - 1);
              } else {
                if (string.Equals(part, ")")) {
                  depth = Math.Max(0, depth - 1);
                } else {
                  if (string.Equals(part, "]")) {
                    depth = Math.Max(0, depth - 1);
                  }
                }
              }
            }
          }
        }
        list.Add(part);
      }
      // Stopping at "}" or at end of input still reports a missing ";". `tryExpect` leaves a "}"
      // in place for the enclosing block to consume.
      tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
      return normalizeExprText(list);
    }
    /// <summary>
    /// Parses an expression like `parseUntilSemicolonOrBrace` and also records the exact token
    /// slice it covered. The slice and the `qualifiedNameOnly` flag are appended to
    /// `rawNameProofSources` for later use.
    /// </summary>
    internal static string parseRawExpression(bool recoverOnError, System.Collections.Generic.List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, System.Collections.Generic.List<System.Tuple<bool, CoreEngine.Tok[]>> rawNameProofSources, Microsoft.FSharp.Core.FSharpRef<string> sourceLanguageVersion, Microsoft.FSharp.Core.FSharpRef<int> pos, bool qualifiedNameOnly) {
      int startPos = pos.contents;
      string text = parseUntilSemicolonOrBrace(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, null);
      int endPos;
      // Excludes a consumed trailing ";" from the slice. The `pos > startPos` test stops a ";"
      // that came before the expression from being mistaken for its end. For example, start 10
      // with ";" consumed at 13 leaves `pos` at 14, so `endPos` is 13 and the slice holds tokens
      // 10 to 12.
      if (pos.contents > startPos && string.Equals(toks[pos.contents - 1].Val, ";")) {
        endPos = pos.contents - 1;
      } else {
        endPos = pos.contents;
      }
      // The length is floored at 0, so an empty expression records an empty slice.
      rawNameProofSources.Add(new System.Tuple<bool, CoreEngine.Tok[]> (qualifiedNameOnly, Microsoft.FSharp.Collections.ArrayModule.GetSubArray<CoreEngine.Tok> (toks, startPos, Math.Max(0, endPos - startPos))));
      return text;
    }
    /// <summary>
    /// True for the comparison operators (==, !=, &lt;, &lt;=, &gt;, &gt;=), the arithmetic
    /// operators (+, -, *, /, %) and the logical operators &amp;&amp;, ||, and, or. A single "="
    /// and "&lt;&gt;" are not in this set.
    /// </summary>
    internal static bool isBinaryGuardOperator(string v) {
      if (string.Equals(v, "==")) {
        return true;
      } else {
        if (string.Equals(v, "!=")) {
          return true;
        } else {
          if (string.Equals(v, "<")) {
            return true;
          } else {
            if (string.Equals(v, "<=")) {
              return true;
            } else {
              if (string.Equals(v, ">")) {
                return true;
              } else {
                if (string.Equals(v, ">=")) {
                  return true;
                } else {
                  if (string.Equals(v, "+")) {
                    return true;
                  } else {
                    if (string.Equals(v, "-")) {
                      return true;
                    } else {
                      if (string.Equals(v, "*")) {
                        return true;
                      } else {
                        if (string.Equals(v, "/")) {
                          return true;
                        } else {
                          if (string.Equals(v, "%")) {
                            return true;
                          } else {
                            if (string.Equals(v, "&&")) {
                              return true;
                            } else {
                              if (string.Equals(v, "||")) {
                                return true;
                              } else {
                                if (string.Equals(v, "and")) {
                                  return true;
                                } else {
                                  return string.Equals(v, "or");
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Decides whether the token at `index` stands alone as a literal value. String, integer and
    /// true/false tokens count, as does an OP token whose text is a decimal like 2.5. A token with
    /// a "." directly before or after it is part of a dotted path and never counts.
    /// </summary>
    internal static bool isLiteralOperandAt(System.Collections.Generic.List<CoreEngine.Tok> accToks, int index) {
      CoreEngine.Tok current = accToks[index];
      bool nextToDot;
      // The left neighbour is checked only when `index > 0`, and the right only when one exists.
      // The ends of the list therefore never index out of range.
      if (index > 0 && string.Equals(accToks[index - 1].Val, ".")) {
        nextToDot = true;
      } else {
        if (index + 1 < accToks.Count) {
          nextToDot = string.Equals(accToks[index + 1].Val, ".");
        } else {
          nextToDot = false;
        }
      }
      if (nextToDot) {
        return false;
      }
      if (string.Equals(current.Kind, "STR") || string.Equals(current.Kind, "INT")) {
        return true;
      }
      bool isBoolean;
      if (string.Equals(current.Kind, "IDENT")) {
        if (string.Equals(current.Val, "true")) {
          isBoolean = true;
        } else {
          isBoolean = string.Equals(current.Val, "false");
        }
      } else {
        isBoolean = false;
      }
      if (isBoolean) {
        return true;
      }
      if (string.Equals(current.Kind, "OP")) {
        return Regex.IsMatch(current.Val, "^\\d+\\.\\d+$");
      }
      return false;
    }
    /// <summary>
    /// Adds a diagnostic to a list keyed by the line and column of the first accumulated token,
    /// creating the list on first use. Several diagnostics for one expression stay together in the
    /// order they were recorded. `accToks` must be non-empty.
    /// </summary>
    internal static void recordGuardOperatorDiagnostic(System.Collections.Generic.Dictionary<System.Tuple<int, int>, System.Collections.Generic.List<System.Tuple<Diagnostic, string>>> deferredGuardOperators, System.Collections.Generic.List<CoreEngine.Tok> accToks, Diagnostic diagnostic, string legacyMessage) {
      int line = accToks[0].Line;
      int column = accToks[0].Column;
      System.Tuple<int, int> key = new System.Tuple<int, int> (line, column);
      System.Collections.Generic.List<System.Tuple<Diagnostic, string>> existing;
      System.Collections.Generic.List<System.Tuple<Diagnostic, string>> entries;
      if (deferredGuardOperators.TryGetValue(key, out existing)) {
        entries = existing;
      } else {
        System.Collections.Generic.List<System.Tuple<Diagnostic, string>> created = new System.Collections.Generic.List<System.Tuple<Diagnostic, string>> ();
        deferredGuardOperators[key] = created;
        entries = created;
      }
      entries.Add(new System.Tuple<Diagnostic, string> (diagnostic, legacyMessage));
    }
    /// <summary>
    /// True when the token follows a "." and is an identifier or a quoted string, as in `a.b` or
    /// `a."b"`. Index 0 has no predecessor and returns false.
    /// </summary>
    internal static bool isMemberAccessAt(System.Collections.Generic.List<CoreEngine.Tok> accToks, int index) {
      bool isMemberAccess;
      if (index > 0 && string.Equals(accToks[index - 1].Val, ".")) {
        if (string.Equals(accToks[index].Kind, "IDENT")) {
          isMemberAccess = true;
        } else {
          isMemberAccess = string.Equals(accToks[index].Kind, "STR");
        }
      } else {
        isMemberAccess = false;
      }
      return isMemberAccess;
    }
    /// <summary>
    /// An index at or past the end returns false, so callers can probe one position ahead. Integer
    /// tokens and decimal-text OP tokens count as numeric.
    /// </summary>
    internal static bool isNumericLiteralAt(System.Collections.Generic.List<CoreEngine.Tok> accToks, int index) {
      if (index < accToks.Count) {
        if (string.Equals(accToks[index].Kind, "INT")) {
          return true;
        } else {
          if (string.Equals(accToks[index].Kind, "OP")) {
            return Regex.IsMatch(accToks[index].Val, "^\\d+\\.\\d+$");
          } else {
            return false;
          }
        }
      } else {
        return false;
      }
    }
    /// <summary>
    /// Same ordinal walk as `listContainsForNormalize`, used for the condition keyword list.
    /// </summary>
    internal static bool listContainsForCondition<T>(string value, T comparer, Microsoft.FSharp.Collections.FSharpList<string> items) {
      while (true) {
        if (items.TailOrNull == null) {
          return false;
        } else {
          var tail = items.TailOrNull;
          string head = items.HeadOrDefault;
          if (string.Equals(value, head)) {
            return true;
          } else {
            items = tail;
          }
        }
      }
    }
    /// <summary>
    /// Reports whether the token at `index` can close an operand. That is true for literals, member
    /// names, ordinary identifiers, ")" , "]" and decimal numbers. A negative index returns false,
    /// but an index past the end is not guarded.
    /// </summary>
    internal static bool isConditionOperandBoundaryAt(System.Collections.Generic.List<CoreEngine.Tok> accToks, int index) {
      if (index < 0) {
        return false;
      } else {
        CoreEngine.Tok tok = accToks[index];
        string kind = tok.Kind;
        if (string.Equals(kind, "STR") || string.Equals(kind, "INT")) {
          return true;
        } else {
          if (string.Equals(kind, "IDENT")) {
            if (CoreEngine.isMemberAccessAt(accToks, index)) {
              return true;
            } else {
              string text = tok.Val;
              // Bare identifiers count unless they are one of these condition keywords, which
              // start or join operands rather than end them.
              var source = Microsoft.FSharp.Collections.FSharpList<string>.Cons("not", Microsoft.FSharp.Collections.FSharpList<string>.Cons("rise", Microsoft.FSharp.Collections.FSharpList<string>.Cons("fall", Microsoft.FSharp.Collections.FSharpList<string>.Cons("in", Microsoft.FSharp.Collections.FSharpList<string>.Cons("and", Microsoft.FSharp.Collections.FSharpList<string>.Cons("or", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))));
              return !CoreEngine.listContainsForCondition<string>(text, text, source);
            }
          } else {
            // Of the OP tokens, only closing brackets and decimal texts end an operand. Every
            // other kind returns false.
            if (string.Equals(kind, "OP")) {
              if (!string.Equals(tok.Val, ")")) {
                if (!string.Equals(tok.Val, "]")) {
                  return Regex.IsMatch(tok.Val, "^\\d+\\.\\d+$");
                } else {
                  return true;
                }
              } else {
                return true;
              }
            } else {
              return false;
            }
          }
        }
      }
    }
    /// <summary>
    /// Classifies the inclusive token span `first..last` as an operand. Some(false) means a numeric
    /// literal, with or without a sign. Some(true) means a single string or true/false, or an
    /// odd-length span that the alternating predicate accepts. None means the span fits no pattern.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<bool> classifyConditionOperands(System.Collections.Generic.List<CoreEngine.Tok> accToks, int first, int last, Microsoft.FSharp.Core.Unit unitVar) {
      Microsoft.FSharp.Core.CompilerServices.ListCollector<int> indices = default;
      bool isNumericOperand;
      if (first == last && isNumericLiteralAt(accToks, first)) {
        isNumericOperand = true;
      } else {
        // A two-token span is numeric only when a leading "+" or "-" is followed by a numeric
        // literal, as in - 3.
        if (last == first + 1 && string.Equals(accToks[first].Kind, "OP") && (string.Equals(accToks[first].Val, "+") || string.Equals(accToks[first].Val, "-"))) {
          isNumericOperand = isNumericLiteralAt(accToks, last);
        } else {
          isNumericOperand = false;
        }
      }
      if (isNumericOperand) {
        return Microsoft.FSharp.Core.FSharpOption<bool>.Some(false);
      } else {
        // Only a single-token span can be a string or boolean literal. Longer spans fall through
        // to the pattern test.
        if (first == last) {
          bool isTextOrBoolean;
          if (string.Equals(accToks[first].Kind, "STR")) {
            isTextOrBoolean = true;
          } else {
            if (string.Equals(accToks[first].Kind, "IDENT")) {
              if (string.Equals(accToks[first].Val, "true")) {
                isTextOrBoolean = true;
              } else {
                isTextOrBoolean = string.Equals(accToks[first].Val, "false");
              }
            } else {
              isTextOrBoolean = false;
            }
          }
          if (isTextOrBoolean) {
            return Microsoft.FSharp.Core.FSharpOption<bool>.Some(true);
          }
        }
        // Requires at least three tokens and an odd count. For example, first 4 and last 8 cover
        // indices 4 to 8, which is five tokens.
        if (last >= first + 2 && (last - first) % 2 == 0) {
          CoreEngine.AlternatingOperandPredicate operandPattern = new CoreEngine.AlternatingOperandPredicate (accToks, first);
          long count;
          if (last < first) {
            count = 0L;
          } else {
            count = last - first + 1L;
          }
          ulong total = (ulong)count;
          ulong added = 0uL;
          int current = first;
          // Builds the list of indices from `first` to `last`, which `ForAll` then checks one by
          // one with `operandPattern`.
          while (added < total) {
            indices.Add(current);
            current = current + 1;
            added += 1uL;
          }
          var source = indices.Close();
          if (Microsoft.FSharp.Collections.ListModule.ForAll<int>(operandPattern, source)) {
            return Microsoft.FSharp.Core.FSharpOption<bool>.Some(true);
          }
        }
        // None tells the caller the operand kind could not be determined from this span alone.
        return null;
      }
    }
    /// <summary>
    /// Ordinal membership walk over an F# list, returning false on an empty list.
    /// </summary>
    internal static bool listContainsForArguments<T>(string value, T comparer, Microsoft.FSharp.Collections.FSharpList<string> items) {
      while (true) {
        if (items.TailOrNull == null) {
          return false;
        } else {
          var tail = items.TailOrNull;
          string head = items.HeadOrDefault;
          if (string.Equals(value, head)) {
            return true;
          } else {
            items = tail;
          }
        }
      }
    }
    /// <summary>
    /// Ordinal membership walk over an F# list, returning false on an empty list.
    /// </summary>
    internal static bool listContainsForTerminator<T>(string value, T comparer, Microsoft.FSharp.Collections.FSharpList<string> items) {
      while (true) {
        if (items.TailOrNull == null) {
          return false;
        } else {
          var tail = items.TailOrNull;
          string head = items.HeadOrDefault;
          if (string.Equals(value, head)) {
            return true;
          } else {
            items = tail;
          }
        }
      }
    }
  }
}
