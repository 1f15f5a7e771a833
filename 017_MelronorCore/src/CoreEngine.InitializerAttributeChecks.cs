/*
 * Checks the initializer and optional attribute block of one variable declaration, token by token,
 * and appends error Diagnostics to a list the caller supplies. Each check receives the token array
 * and a half-open range [first, finish): first is the initializer's first token and toks[finish -
 * 1] is the declaration's last token. dhf and dhe check that a bool, an optionally signed number
 * or a string literal is followed by ';' or by a '{'...'}' block. dhl and dhk check the grammar
 * inside that block, and dhs and dhr report attributes named more than once. Apart from the
 * diagnostics list, the only shared state is the cursor and error flag that dhk passes to dhh by
 * reference.
 */
namespace Melronor.Core
{
    using System;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Security.Cryptography;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    
    public static partial class CoreEngine
    {
        /// <summary>
        /// Checks the literal at toks[first] and what follows it, and adds at most one DS2-E001
        /// diagnostic. unexpectedToken stays null while the input is valid; otherwise it holds the
        /// index to report and a description of what was expected. Assumes first is a valid index.
        /// </summary>
        internal static void dhe(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, string vName, int first, int finish, Unit unitVar)
        {
            int position = first;
            FSharpOption<Tuple<int, string>> unexpectedToken = null;
            Tok token = toks[position];
            bool isValueLit;
            // A STR token is accepted as a whole literal without looking at its text.
            if (string.Equals(token.duo, "STR"))
            {
                isValueLit = true;
            }
            else
            {
                // An IDENT token counts as a literal when dhd accepts its text against the list
                // 'true', 'false'.
                bool isBool = string.Equals(token.duo, "IDENT") && dhd<string>(token.dup, token.dup, FSharpList<string>.Cons("true", FSharpList<string>.Cons("false", FSharpList<string>.Empty)));
                // The numeric test looks only at the text: ASCII digits with an optional fraction.
                // "3" and "3.25" pass, while "3.", ".5" and "-3" do not.
                isValueLit = isBool || System.Text.RegularExpressions.Regex.IsMatch(token.dup, "^[0-9]+(?:\\.[0-9]+)?$");
            }
            if (isValueLit)
            {
                position = position + 1;
            }
            else if (string.Equals(token.dup, "+") || string.Equals(token.dup, "-"))
            {
                // A lone '+' or '-' must be followed, inside the range, by an unsigned number. For
                // "- 4" the position ends two tokens past first.
                position = position + 1;
                if (position < finish && System.Text.RegularExpressions.Regex.IsMatch(toks[position].dup, "^[0-9]+(?:\\.[0-9]+)?$"))
                {
                    position = position + 1;
                }
                else
                {
                    // The reported index is clamped to finish - 1, so a sign that is the last
                    // token of the range still points at an existing token.
                    int last = finish - 1;
                    unexpectedToken = FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(position < last ? position : last, "a numeric literal after the sign"));
                }
            }
            else
            {
                // Any other token, such as an identifier other than true or false, is reported at
                // first itself.
                unexpectedToken = FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(position, "a ValueLit (bool, signed number or string)"));
            }
            if (unexpectedToken == null)
            {
                // Accepts two shapes. One is ';' exactly at finish - 1, with nothing between
                // literal and terminator. The other is '{' right after the literal with the range
                // ending in '}'; the block's contents are left to dhk. Example: for "5 ;" with
                // first = 0 and finish = 2, position is 1, that token is ';' and 1 == finish - 1,
                // so there is no error.
                if (!(position < finish && string.Equals(toks[position].duo, "OP") && string.Equals(toks[position].dup, ";") && position == finish - 1)
                    && !(position < finish && string.Equals(toks[position].duo, "OP") && string.Equals(toks[position].dup, "{") && string.Equals(toks[finish - 1].dup, "}")))
                {
                    // If the literal used up the whole range, position equals finish, and the
                    // clamp moves the report to the last token.
                    int last = finish - 1;
                    unexpectedToken = FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(position < last ? position : last, "';' or a VarAttr block immediately after the ValueLit"));
                }
            }
            if (unexpectedToken != null)
            {
                int index = unexpectedToken.Value.Item1;
                string expected = unexpectedToken.Value.Item2;
                // The token at the reported index supplies its duq to dut fields and its text to
                // the diagnostic.
                Tok found = toks[index];
                syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", $"{sysPath}.{vName}", found.duq, found.dur, found.dus, found.dut, $"Invalid initializer for variable '{vName}': expected {expected}, found '{found.dup}'", "Initialize with one bool, signed numeric or string literal followed by ';' or a VarAttr block; compute constant expressions before writing the declaration."));
            }
        }
        
        /// <summary>
        /// Runs dhe only when the range is non-empty, lies inside the array and ends in an OP token
        /// that dhc accepts against ';' and '}'. Otherwise it returns without adding anything. The
        /// guard keeps dhe's reads of toks[first] and toks[finish - 1] inside the array.
        /// </summary>
        internal static void dhf(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, string vName, int first, int finish)
        {
            if (first >= 0 && first < finish && finish <= toks.Length && string.Equals(toks[finish - 1].duo, "OP"))
            {
                string closingOp = toks[finish - 1].dup;
                FSharpList<string> terminators = FSharpList<string>.Cons(";", FSharpList<string>.Cons("}", FSharpList<string>.Empty));
                if (dhc<string>(closingOp, closingOp, terminators))
                {
                    dhe(syntaxDiags, toks, sysPath, vName, first, finish, null);
                    return;
                }
            }
        }
        
        /// <summary>
        /// Ordinal membership test of value in values. The loop stops when TailOrNull is null,
        /// which for an F# list is the empty node, so every element is visited and an empty list
        /// gives false.
        /// </summary>
        internal static bool dhg<TValue>(string value, TValue y, FSharpList<string> values)
        {
            while (values.TailOrNull != null)
            {
                if (string.Equals(value, values.HeadOrDefault))
                {
                    return true;
                }
                values = values.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Records a block error and sets invalid, which makes dhk's loop stop after the first
        /// problem. The report goes at the cursor token, or at the closing '}' once the cursor has
        /// reached it.
        /// </summary>
        internal static void dhh(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, string vName, int closing, FSharpRef<int> cursor, FSharpRef<bool> invalid, string expected)
        {
            invalid.contents = true;
            int current = cursor.contents;
            Tok found = toks[current < closing ? current : closing];
            syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", $"{sysPath}.{vName}", found.duq, found.dur, found.dus, found.dut, $"Invalid variable attribute block for '{vName}': expected {expected}, found '{found.dup}'", "Use a non-empty block of 'writable true;' or 'writable false;' and numeric 'min'/'max' members, each terminated with ';'."));
        }
        
        /// <summary>
        /// Same ordinal list search as dhg; dhk uses it for attribute names.
        /// </summary>
        internal static bool dhi<TValue>(string value, TValue y, FSharpList<string> values)
        {
            while (values.TailOrNull != null)
            {
                if (string.Equals(value, values.HeadOrDefault))
                {
                    return true;
                }
                values = values.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Same ordinal list search; dhk uses it for the writable value.
        /// </summary>
        internal static bool dhj<TValue>(string value, TValue y, FSharpList<string> values)
        {
            while (values.TailOrNull != null)
            {
                if (string.Equals(value, values.HeadOrDefault))
                {
                    return true;
                }
                values = values.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Parses the members between '{' at blockStart and '}' at finish - 1. Each member is
        /// 'writable' with true or false, or 'min'/'max' with an optionally signed number, and each
        /// ends in ';'. Because invalid stops the walk, a block gets at most one DS2-E001. Example:
        /// with '{' at 4, "min - 3 ;" at 5..8 and '}' at 9, the cursor moves 5, 6, 7, 8, 9 and the
        /// loop ends at closing.
        /// </summary>
        internal static void dhk(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, string vName, int finish, int blockStart, Unit unitVar)
        {
            int closing = finish - 1;
            FSharpRef<int> cursor = new FSharpRef<int>(blockStart + 1);
            FSharpRef<bool> invalid = new FSharpRef<bool>(false);
            // An empty block "{ }" is reported at the '}'. Because invalid is then set, the loop
            // below does not run.
            if (cursor.contents == closing)
            {
                dhh(syntaxDiags, toks, sysPath, vName, closing, cursor, invalid, "at least one VarAttr");
            }
            while (!invalid.contents && cursor.contents < closing)
            {
                Tok token = toks[cursor.contents];
                // Each member must start with one of the three names; any other token ends parsing
                // with an error at that token.
                if (!(string.Equals(token.duo, "IDENT") && dhi<string>(token.dup, token.dup, FSharpList<string>.Cons("writable", FSharpList<string>.Cons("min", FSharpList<string>.Cons("max", FSharpList<string>.Empty))))))
                {
                    dhh(syntaxDiags, toks, sysPath, vName, closing, cursor, invalid, "'writable', 'min' or 'max'");
                    // Goes back to the loop test, which now fails because dhh has set invalid.
                    continue;
                }
                // Moves past the name. From here the cursor may reach closing, which every later
                // read checks first.
                cursor.contents = cursor.contents + 1;
                if (string.Equals(token.dup, "writable"))
                {
                    if (cursor.contents < closing && string.Equals(toks[cursor.contents].duo, "IDENT") && dhj<string>(toks[cursor.contents].dup, toks[cursor.contents].dup, FSharpList<string>.Cons("true", FSharpList<string>.Cons("false", FSharpList<string>.Empty))))
                    {
                        cursor.contents = cursor.contents + 1;
                    }
                    else
                    {
                        dhh(syntaxDiags, toks, sysPath, vName, closing, cursor, invalid, "a BoolLit ('true' or 'false')");
                    }
                }
                else
                {
                    // For 'min' and 'max' a sign is optional and is skipped even when no number
                    // follows; the number test below then reports the error.
                    if (cursor.contents < closing && (string.Equals(toks[cursor.contents].dup, "+") || string.Equals(toks[cursor.contents].dup, "-")))
                    {
                        cursor.contents = cursor.contents + 1;
                    }
                    if (cursor.contents < closing && System.Text.RegularExpressions.Regex.IsMatch(toks[cursor.contents].dup, "^[0-9]+(?:\\.[0-9]+)?$"))
                    {
                        cursor.contents = cursor.contents + 1;
                    }
                    else
                    {
                        dhh(syntaxDiags, toks, sysPath, vName, closing, cursor, invalid, "a SignedNumber");
                    }
                }
                // The ';' check runs only when the value parsed, so a member never produces two
                // errors.
                if (!invalid.contents)
                {
                    if (cursor.contents < closing && string.Equals(toks[cursor.contents].duo, "OP") && string.Equals(toks[cursor.contents].dup, ";"))
                    {
                        cursor.contents = cursor.contents + 1;
                    }
                    else
                    {
                        dhh(syntaxDiags, toks, sysPath, vName, closing, cursor, invalid, "';' after the attribute value");
                    }
                }
            }
        }
        
        /// <summary>
        /// Works out how many tokens the initializer literal spans: 1 for a string, a number or
        /// true/false, 2 for a sign and a number, and 0 otherwise. When a '{' follows the literal
        /// and the range ends in '}', it hands the block to dhk. With an offset of 0, or any other
        /// shape, nothing is checked here.
        /// </summary>
        internal static void dhl(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, string vName, int first, int finish, Unit unitVar)
        {
            Tok token = toks[first];
            int sourceOffset;
            // The numeric test is on the text alone, whatever the token kind, the same test dhe
            // applies.
            if (string.Equals(token.duo, "STR")
                || System.Text.RegularExpressions.Regex.IsMatch(token.dup, "^[0-9]+(?:\\.[0-9]+)?$")
                || (string.Equals(token.duo, "IDENT") && dhg<string>(token.dup, token.dup, FSharpList<string>.Cons("true", FSharpList<string>.Cons("false", FSharpList<string>.Empty)))))
            {
                sourceOffset = 1;
            }
            else if ((string.Equals(token.dup, "+") || string.Equals(token.dup, "-")) && first + 1 < finish && System.Text.RegularExpressions.Regex.IsMatch(toks[first + 1].dup, "^[0-9]+(?:\\.[0-9]+)?$"))
            {
                // For example, "- 2 { ... }" with first = 3 gives blockStart 5, the index that
                // must hold '{'.
                sourceOffset = 2;
            }
            else
            {
                sourceOffset = 0;
            }
            int blockStart = first + sourceOffset;
            if (sourceOffset > 0 && blockStart < finish && string.Equals(toks[blockStart].duo, "OP") && string.Equals(toks[blockStart].dup, "{") && string.Equals(toks[finish - 1].duo, "OP") && string.Equals(toks[finish - 1].dup, "}"))
            {
                dhk(syntaxDiags, toks, sysPath, vName, finish, blockStart, null);
                return;
            }
        }
        
        /// <summary>
        /// Numeric test used by dhs. An INT token passes by kind alone; any other token passes only
        /// if its text is a decimal with digits on both sides of the point, such as "0.5".
        /// </summary>
        internal static bool dhn(Tok token)
        {
            if (string.Equals(token.duo, "INT"))
            {
                return true;
            }
            else
            {
                // In .NET, \d matches any Unicode decimal digit, unlike the [0-9] class used in
                // dhe, dhk and dhl.
                return System.Text.RegularExpressions.Regex.IsMatch(token.dup, "^\\d+\\.\\d+$");
            }
        }

        /// <summary>
        /// Ordinal list search; dhr uses it for opening brackets.
        /// </summary>
        internal static bool dho<TValue>(string value, TValue y, FSharpList<string> values)
        {
            while (values.TailOrNull != null)
            {
                if (string.Equals(value, values.HeadOrDefault))
                {
                    return true;
                }
                values = values.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Ordinal list search; dhr uses it for closing brackets.
        /// </summary>
        internal static bool dhp<TValue>(string value, TValue y, FSharpList<string> values)
        {
            while (values.TailOrNull != null)
            {
                if (string.Equals(value, values.HeadOrDefault))
                {
                    return true;
                }
                values = values.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Ordinal list search; dhr uses it for attribute names.
        /// </summary>
        internal static bool dhq<TValue>(string value, TValue y, FSharpList<string> values)
        {
            while (values.TailOrNull != null)
            {
                if (string.Equals(value, values.HeadOrDefault))
                {
                    return true;
                }
                values = values.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Reports DS2-E003 for each repeat of 'writable', 'min' or 'max' among the block's
        /// top-level members. Depth starts at 1, so names inside nested brackets are not counted.
        /// Only the first top-level token after the '{' or after a ';' counts as a member name.
        /// Example: "{ min 1; max 2; min 3; }" reports the second 'min', and a third 'min' would be
        /// reported as well.
        /// </summary>
        internal static void dhr(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, string vName, int finish, int blockStart, FSharpRef<string> sourceLanguageVersion, Unit unitVar)
        {
            // Add returns false on a name's second and later occurrences, which triggers the
            // report.
            HashSet<string> seen = new HashSet<string>(System.StringComparer.Ordinal);
            int depth = 1;
            bool expectingAttr = true;
            int num = blockStart + 1;
            int lastIndex = finish - 1;
            // lastIndex is the closing '}', which is included in the scan and only lowers depth.
            // The guard skips the do-while when nothing lies between blockStart and lastIndex.
            if (lastIndex >= num) {
                do {
                    Tok token = toks[num];
                    // Brackets also clear expectingAttr, so a name right after a nested group,
                    // with no top-level ';' between, is not checked.
                    if (string.Equals(token.duo, "OP") && dho<string>(token.dup, token.dup, FSharpList<string>.Cons("{", FSharpList<string>.Cons("[", FSharpList<string>.Cons("(", FSharpList<string>.Empty)))))
                    {
                        depth = depth + 1;
                        expectingAttr = false;
                    }
                    else if (string.Equals(token.duo, "OP") && dhp<string>(token.dup, token.dup, FSharpList<string>.Cons("}", FSharpList<string>.Cons("]", FSharpList<string>.Cons(")", FSharpList<string>.Empty)))))
                    {
                        depth = depth - 1;
                        expectingAttr = false;
                    }
                    else if (depth == 1)
                    {
                        // At top level a ';' ends a member and makes the next token a name
                        // candidate again.
                        if (string.Equals(token.duo, "OP") && string.Equals(token.dup, ";"))
                        {
                            expectingAttr = true;
                        }
                        else
                        {
                            if (expectingAttr && string.Equals(token.duo, "IDENT")
                                && dhq<string>(token.dup, token.dup, FSharpList<string>.Cons("writable", FSharpList<string>.Cons("min", FSharpList<string>.Cons("max", FSharpList<string>.Empty))))
                                && !seen.Add(token.dup))
                            {
                                syntaxDiags.Add(new Diagnostic("DS2-E003", defaultSpecCodeFor("DS2-E003"), "error", $"{sysPath}.{vName}", token.duq, token.dur, token.dus, token.dut, $"Duplicate single-slot attribute '{token.dup}' in variable '{vName}'", recoveryHintFor(sourceLanguageVersion, "DS2-E003")));
                            }
                            // Any other top-level token means the rest of the member is not a
                            // name, so in "min max;" the 'max' is not counted.
                            expectingAttr = false;
                        }
                    }
                    num = num + 1;
                } while (num != lastIndex + 1);
            }
        }
        
        /// <summary>
        /// Counterpart of dhl that feeds dhr. It measures the literal with dhn, so an INT token or
        /// decimal text counts as a number. It calls dhr only when '{' follows the literal and the
        /// range ends in '}'.
        /// </summary>
        internal static void dhs(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, string vName, int first, int finish, FSharpRef<string> sourceLanguageVersion, Unit unitVar)
        {
            Tok token = toks[first];
            int sourceOffset;
            if (string.Equals(token.duo, "STR")
                || dhn(token)
                || (string.Equals(token.duo, "IDENT") && (string.Equals(token.dup, "true") || string.Equals(token.dup, "false"))))
            {
                sourceOffset = 1;
            }
            else if ((string.Equals(token.dup, "+") || string.Equals(token.dup, "-")) && first + 1 < finish && dhn(toks[first + 1]))
            {
                // A sign counts only when the next token inside the range passes dhn; "+ 7" gives
                // an offset of 2.
                sourceOffset = 2;
            }
            else
            {
                sourceOffset = 0;
            }
            int blockStart = first + sourceOffset;
            // Same block-shape test as dhl; an offset of 0 never leads to the duplicate scan.
            if (sourceOffset > 0 && blockStart < finish && string.Equals(toks[blockStart].duo, "OP") && string.Equals(toks[blockStart].dup, "{") && string.Equals(toks[finish - 1].duo, "OP") && string.Equals(toks[finish - 1].dup, "}"))
            {
                dhr(syntaxDiags, toks, sysPath, vName, finish, blockStart, sourceLanguageVersion, null);
                return;
            }
        }
    }
}
