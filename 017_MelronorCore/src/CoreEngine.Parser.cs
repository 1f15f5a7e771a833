/*
 * Parses a product declaration from a token array and provides helpers for recording initializer
 * spans and reporting variable diagnostics. dgx reads the product name, then an optional braced
 * list of fields. Each field may have an exclude modifier, a type before its name or after ':',
 * and an '= value' initializer, and is stored as a ProductField holding a name string and a
 * combined type string. All parsing steps share the FSharpRef pos cursor and advance it through
 * the tokens in order, and problems are added to syntaxDiags, with some paths throwing when
 * recoverOnError is false. dgz records the span of a plain numeric variable initializer, dhb
 * reports a missing variable initializer, and dgy, dhc and dhd test whether a string is in an F#
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core;

public static partial class CoreEngine
{
    internal static ProductDecl dgx(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, List<Tuple<Tuple<int, int>, Tuple<int, int, int, int>>> productInitializerSpans, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, string projectName, int productIndex)
    {
        var name = parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null);
        var fields = new List<ProductField>();
        // Peeked right after the name, so the empty-block diagnostic below can use the position of
        // the token that opens the block.
        var firstTok = tryPeekToken(toks, pos, null);
        if (tryExpectQuiet(toks, pos, "{"))
        {
            // Fields are read until a closing '}' is matched or the tokens run out.
            while (!tryExpectQuiet(toks, pos, "}") && pos.contents < toks.Length)
            {
                var hadExclude = tryExpectQuiet(toks, pos, "exclude");
                bool typeFirst = false;
                var next = tryPeekToken(toks, pos, null);
                if (next != null)
                {
                    var t = next.Value;
                    // A scalar type word is read as a leading type only when the next token is not
                    // ':', '=' or ';'. For example, "int32 x;" gives typeFirst true, while "int32
                    // = 5;" gives false, so int32 is then parsed as the field name.
                    if (string.Equals(t.dup, "bool") || string.Equals(t.dup, "int32") || string.Equals(t.dup, "float32") || string.Equals(t.dup, "string"))
                    {
                        if (pos.contents + 1 < toks.Length)
                        {
                            var following = toks[pos.contents + 1].dup;
                            typeFirst = !(string.Equals(following, ":") || string.Equals(following, "=") || string.Equals(following, ";"));
                        }
                        else
                        {
                            // With no token after the type word there is no name to follow it, so
                            // the word is still read as a type.
                            typeFirst = true;
                        }
                    }
                }

                FSharpOption<string> typeName = null;
                if (typeFirst)
                {
                    typeName = FSharpOption<string>.Some(readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup);
                }
                else
                {
                    var candidate = tryPeekToken(toks, pos, null);
                    if (candidate != null)
                    {
                        var candidateTok = candidate.Value;
                        // An identifier followed by a known-name token is checked with
                        // tryCanonicalScalarType. If it maps to a type, a diagnostic is added,
                        // recovery continues with the canonical type, and without recovery the
                        // parse throws.
                        if (string.Equals(candidateTok.duo, "IDENT") && pos.contents + 1 < toks.Length && isKnownNameToken(toks[pos.contents + 1]))
                        {
                            var knownType = tryCanonicalScalarType(candidateTok.dup);
                            if (knownType != null)
                            {
                                var body = knownType.Value;
                                var tok = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
                                var srcLine = sourceLines;
                                // After readToken, toks[pos.contents] is the token that follows
                                // the type, so it names the field in the diagnostic path.
                                var diag = scalarTypeDiagnostic(srcLine, $"{projectName}.{name}.{toks[pos.contents].dup}", tok, body);
                                syntaxDiags.Add(diag);
                                if (!recoverOnError)
                                {
                                    throw new Ds2SyntaxException("DS2-E001", diag.Message);
                                }
                                typeName = FSharpOption<string>.Some(body);
                            }
                        }
                    }
                }

                var nameTok = tryPeekToken(toks, pos, null);
                var rawName = parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null);
                // The exclude modifier is later stored by prefixing "exclude " to the name. A
                // quoted name that already starts with that prefix would then look like an
                // excluded field, so it is rejected unless the _invalid_ value came back.
                if (!hadExclude && !string.Equals(rawName, "_invalid_") && rawName.StartsWith("exclude ", StringComparison.Ordinal))
                {
                    var tt = new Tok("STR", rawName, 1, 1, 1, 1);
                    // The position comes from the peeked name token, or from a token built from
                    // rawName when nothing was peeked.
                    var tk = nameTok != null ? nameTok.Value : tt;
                    syntaxDiags.Add(new Diagnostic("DS2-E002", defaultSpecCodeFor("DS2-E002"), "error", $"{projectName}.{name}.{rawName}", tk.duq, tk.dur, tk.dus, tk.dut, $"Product field name '{rawName}' cannot start with reserved prefix 'exclude '", "Use the 'exclude' modifier keyword before the field declaration instead of starting the quoted field name with 'exclude '."));
                    if (!recoverOnError)
                    {
                        throw new Ds2StaticValidationException(SeqModule.ToList(syntaxDiags));
                    }
                }

                // A ": type" suffix is read only when no leading type was found.
                if (typeName == null && tryExpectQuiet(toks, pos, ":"))
                {
                    typeName = FSharpOption<string>.Some(dgt(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, $"{projectName}.{name}.{rawName}"));
                }

                FSharpOption<string> lit = null;
                if (tryExpectQuiet(toks, pos, "="))
                {
                    // vStart marks the first value token, so dgw and the span below see the value
                    // range from vStart up to the cursor after parsing.
                    var vStart = pos.contents;
                    lit = FSharpOption<string>.Some(parseUntilSemicolonOrBrace(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, null));
                    dgw(syntaxDiags, toks, projectName, name, rawName, vStart, pos.contents);
                    // A span is recorded only when the last consumed token is the ';' operator and
                    // at least one value token came before it. For "= 5 ;" with vStart 10 and pos
                    // ending at 12, toks[11] is ';', so the span runs from toks[10] to toks[10].
                    if (pos.contents > vStart + 1 && pos.contents <= toks.Length && string.Equals(toks[pos.contents - 1].duo, "OP") && string.Equals(toks[pos.contents - 1].dup, ";"))
                    {
                        var firstValTok = toks[vStart];
                        var lastVal = toks[pos.contents - 2];
                        // The key is (productIndex, fields.Count), and fields.Count equals the
                        // index this field gets when it is added below.
                        productInitializerSpans.Add(new Tuple<Tuple<int, int>, Tuple<int, int, int, int>>(new Tuple<int, int>(productIndex, fields.Count), new Tuple<int, int, int, int>(firstValTok.duq, firstValTok.dur, lastVal.dus, lastVal.dut)));
                    }
                }
                else if (tryExpectQuiet(toks, pos, ";"))
                {
                }
                else
                {
                    // A missing ';' is only reported here. Nothing is thrown and the cursor is not
                    // moved.
                    var offending = tryPeekToken(toks, pos, null);
                    if (offending != null)
                    {
                        dgr(syntaxDiags, $"{projectName}.{name}.{rawName}", offending.Value, $"Missing ';' after product field '{rawName}'", "Terminate every product field with ';', including a field without an initializer. Do not merge adjacent declarations.");
                    }
                }

                // The exclude modifier is encoded into the stored name instead of being kept as a
                // separate flag.
                var fieldName = hadExclude ? "exclude " + rawName : rawName;
                string fieldType;
                // The type string combines the parts, for example "int32 = 5", "int32", or "= 5".
                // A field with neither a type nor an initializer gets "bool".
                if (typeName != null && lit != null)
                {
                    fieldType = $"{typeName.Value} = {lit.Value}";
                }
                else if (typeName != null)
                {
                    fieldType = typeName.Value;
                }
                else if (lit != null)
                {
                    fieldType = $"= {lit.Value}";
                }
                else
                {
                    fieldType = "bool";
                }
                fields.Add(new ProductField(fieldName, fieldType));
            }

            // A braced block with no fields is an error, whereas a declaration ending in ';' with
            // no braces is allowed.
            if (fields.Count == 0)
            {
                var braceTok = new Tok("PUNCT", "{", 1, 1, 1, 2);
                var tk = firstTok != null ? firstTok.Value : braceTok;
                syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", $"{projectName}.{name}", tk.duq, tk.dur, tk.dus, tk.dut, $"Empty product block '{name}' is not allowed", "Declare at least one field in the product block or terminate an empty declaration with ';'."));
                if (!recoverOnError)
                {
                    throw new Ds2SyntaxException("DS2-E001", $"Empty product block '{name}' is not allowed");
                }
            }
        }
        else
        {
            // Without a block, a trailing ';' is consumed if it is present.
            tryExpectQuiet(toks, pos, ";");
        }

        return new ProductDecl(name, SeqModule.ToList(fields));
    }

    /// <summary>
    /// Walks the F# list and returns true at the first element equal to value by string.Equals. An
    /// empty list gives false.
    /// </summary>
    internal static bool dgy<T>(string value, T state, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            else
            {
                var rest = xs1.TailOrNull;
                var head = xs1.HeadOrDefault;
                if (string.Equals(value, head))
                {
                    return true;
                }
                else
                {
                    xs1 = rest;
                }
            }
        }
    }

    /// <summary>
    /// Records a span only when the initializer is a single unsigned or signed numeric literal that
    /// is directly followed by ';' or '{' before finish.
    /// </summary>
    internal static void dgz(Tok[] toks, List<Tuple<Tuple<int, int>, Tuple<int, int, int, int>>> variableInitializerSpans, int systemIndex, int variableIndex, int first, int finish, Unit unitVar)
    {
        int literalLength;
        // The regex accepts digits with an optional fractional part. "42" and "3.5" match, while
        // ".5", "1." and "1e3" do not.
        if (Regex.IsMatch(toks[first].dup, "^[0-9]+(?:\\.[0-9]+)?$"))
        {
            literalLength = 1;
        }
        else if ((string.Equals(toks[first].dup, "+") || string.Equals(toks[first].dup, "-")) && first + 1 < finish && Regex.IsMatch(toks[first + 1].dup, "^[0-9]+(?:\\.[0-9]+)?$"))
        {
            // A leading '+' or '-' token followed by a number token counts as a two-token literal,
            // so "- 3.5 ;" gives literalLength 2.
            literalLength = 2;
        }
        else
        {
            literalLength = 0;
        }

        // The token after the literal must lie before finish. In "3 + 4 ;" that token is '+',
        // which is not a terminator, so no span is added.
        if (literalLength > 0 && first + literalLength < finish)
        {
            var t = toks[first + literalLength].dup;
            var terminators = FSharpList<string>.Cons(";", FSharpList<string>.Cons("{", FSharpList<string>.Empty));
            if (dgy<string>(t, t, terminators))
            {
                var firstTok = toks[first];
                var lastVal = toks[first + literalLength - 1];
                // The span runs from the first literal token (its duq, dur) to the last literal
                // token (its dus, dut), keyed by (systemIndex, variableIndex).
                variableInitializerSpans.Add(new Tuple<Tuple<int, int>, Tuple<int, int, int, int>>(new Tuple<int, int>(systemIndex, variableIndex), new Tuple<int, int, int, int>(firstTok.duq, firstTok.dur, lastVal.dus, lastVal.dut)));
            }
        }
    }

    /// <summary>
    /// Reports the missing initializer at the current token, naming what was found there. At the
    /// end of the tokens nothing is added, and the cursor is never advanced.
    /// </summary>
    internal static void dhb(List<Diagnostic> syntaxDiags, Tok[] toks, string sysPath, FSharpRef<int> pos, string vName)
    {
        var tk = tryPeekToken(toks, pos, null);
        if (tk != null)
        {
            var tok = tk.Value;
            syntaxDiags.Add(new Diagnostic("DS2-E001", defaultSpecCodeFor("DS2-E001"), "error", $"{sysPath}.{vName}", tok.duq, tok.dur, tok.dus, tok.dut, $"Missing initializer for logical variable '{vName}': expected '=' followed by a ValueLit, found '{tok.dup}'", "Declare a logical variable with '= <bool, signed numeric or string literal>' before ';' or its attribute block. Only a product field may omit its initializer under the ProductField rule."));
        }
    }

    /// <summary>
    /// Same membership test as dgy: true at the first element equal to value, false once the list
    /// is exhausted.
    /// </summary>
    internal static bool dhc<T>(string value, T state, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            else
            {
                var rest = xs1.TailOrNull;
                var head = xs1.HeadOrDefault;
                if (string.Equals(value, head))
                {
                    return true;
                }
                else
                {
                    xs1 = rest;
                }
            }
        }
    }

    /// <summary>
    /// Same membership test as dgy and dhc, using ordinal string.Equals against each element in
    /// turn.
    /// </summary>
    internal static bool dhd<T>(string value, T state, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull == null)
            {
                return false;
            }
            else
            {
                var rest = xs1.TailOrNull;
                var head = xs1.HeadOrDefault;
                if (string.Equals(value, head))
                {
                    return true;
                }
                else
                {
                    xs1 = rest;
                }
            }
        }
    }
}
