/*
 * Checks two kinds of declaration for a token-based parser: call-precedence cycles within a work,
 * and product field entries. dgo walks the nodes that still have positive indegree, finds a cycle
 * and reports it at the last call occurrence inside it. dgq and dgt read from the token array
 * through the shared pos reference, which readToken advances. dgw checks bounds before dgv
 * validates a field initializer. All of them add their findings to syntaxDiags.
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
    // Walks back from a node left with positive indegree until a node repeats,
    // then reports the cycle at the last call occurrence that belongs to it.
    internal static void dgo(List<Diagnostic> syntaxDiags, Tok[] toks, string wName, string wPath, List<Tuple<int, int>> callRanges, CallBindingDecl[] occurrences, FSharpList<int>[] groups, int[] occurrenceNode, List<int>[] incoming, int[] indegree, FSharpRef<string> sourceLanguageVersion, Unit unitVar)
    {
        // Maps each visited node to its position in visited, so the first repeat shows where the
        // cycle begins. For example, with visited [3,5,7] and current 5 again, the cycle is {5,7}.
        var firstByNode = new Dictionary<int, int>();
        var visited = new List<int>();
        FSharpFunc<int, bool> stillBlocked = FSharpFunc<int, bool>.FromConverter(node => indegree[node] > 0);

        // SeqModule.Find throws when nothing matches. The walk therefore needs at least one node
        // with positive indegree, and each node it reaches needs a predecessor in incoming that
        // still has positive indegree.
        int current = SeqModule.Find(stillBlocked, Enumerable.Range(0, Math.Max(0, groups.Length)));
        while (!firstByNode.ContainsKey(current))
        {
            firstByNode.Add(current, visited.Count);
            visited.Add(current);
            current = SeqModule.Find(stillBlocked, incoming[current]);
        }

        // Drops the lead-in path before the repeated node, keeping only the nodes on the cycle
        // itself.
        var cycle = new FSharpSet<int>(visited.Skip(firstByNode[current]));
        int[] cycleOccurrences = occurrences
            .Select((occurrence, i) => new Tuple<int, bool>(i, cycle.Contains(occurrenceNode[i])))
            .Where(entry => entry.Item2)
            .Select(entry => entry.Item1)
            .ToArray();
        // Max throws on an empty sequence, so at least one occurrence must map to a node on the
        // cycle.
        int lastOccurrence = cycleOccurrences.Max();

        // The report is placed at the highest-indexed occurrence on the cycle, not at the point
        // where the walk started.
        dgn(syntaxDiags, toks, wPath, callRanges, sourceLanguageVersion, "DS2-E018", "DS2-E303", lastOccurrence,
            $"Cyclic Call precedence graph inside work '{wName}'; self edges and cross-statement cycles are not executable");
    }

    /// Reads one declaration entry up to the depth-zero ';' (or the '}' that
    /// closes the outermost bracket) and joins the collected words.
    internal static string dgq(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, Unit unitVar0)
    {
        // depth counts the brackets that are open, so a ';' inside braces, parentheses or square
        // brackets does not end the entry.
        var words = new List<string>();
        int depth = 0;
        bool done = false;
        while (pos.contents < toks.Length && !done)
        {
            // The loop also stops when pos reaches the end of toks, so an entry with no terminator
            // returns whatever words were collected.
            string text = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup;
            // The terminating ';' is consumed but left out of the words.
            if (string.Equals(text, ";") && depth == 0)
            {
                done = true;
            }
            else
            {
                if (string.Equals(text, "{") || string.Equals(text, "(") || string.Equals(text, "["))
                {
                    depth = depth + 1;
                }
                else if (string.Equals(text, "}") || string.Equals(text, ")") || string.Equals(text, "]"))
                {
                    // Clamped at zero, so a stray closer cannot push depth negative and leave
                    // later ';' tokens unrecognised.
                    depth = Math.Max(0, depth - 1);
                    // A '}' that brings depth back to zero is kept and ends the entry with no ';'.
                    // For example, '{ a ; }' collects '{', 'a', ';', '}' and then stops.
                    if (string.Equals(text, "}") && depth == 0)
                    {
                        words.Add(text);
                        done = true;
                    }
                }
                if (!done)
                {
                    words.Add(text);
                }
            }
        }
        return normalizeExprText(words);
    }

    internal static bool dgs<T>(string value, T context, FSharpList<string> candidates)
    {
        // Linear ordinal search of the F# list; an empty list gives false.
        while (!candidates.IsEmpty)
        {
            if (string.Equals(value, candidates.Head))
            {
                return true;
            }
            candidates = candidates.Tail;
        }
        return false;
    }

    /// Reads the explicit declared scalar type slot and returns its spelling.
    internal static string dgt(bool recoverOnError, List<Diagnostic> syntaxDiags, Tok[] toks, string[] sourceLines, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, string path)
    {
        Tok token = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
        // Only IDENT tokens are looked up. A Some result is treated as a spelling that is
        // reported, with its returned value used as the result.
        FSharpOption<string> rejected = string.Equals(token.duo, "IDENT") ? tryCanonicalScalarType(token.dup) : null;
        if (rejected != null)
        {
            string spelling = rejected.Value;
            Diagnostic diagnostic = scalarTypeDiagnostic(sourceLines, path, token, spelling);
            syntaxDiags.Add(diagnostic);
            if (!recoverOnError)
            {
                // Without recovery the first such diagnostic aborts parsing. With recovery the
                // returned spelling is used and parsing goes on.
                throw new Ds2SyntaxException("DS2-E001", diagnostic.Message);
            }
            return spelling;
        }

        FSharpList<string> scalarTypes = ListModule.OfArray(new[] { "bool", "int32", "float32", "string" });
        bool supported = string.Equals(token.duo, "IDENT") && dgs(token.dup, token.dup, scalarTypes);
        if (!supported)
        {
            // dgr records the problem without stopping, and the raw token text is still returned.
            dgr(syntaxDiags, path, token,
                $"Unsupported declared scalar type '{token.dup}'; expected bool, int32, float32 or string",
                "Use one unquoted lowercase scalar type: bool, int32, float32 or string. Keep field and variable names separate from the explicit type slot.");
        }
        return token.dup;
    }

    internal static bool dgu<T>(string value, T context, FSharpList<string> candidates)
    {
        // Same ordinal membership test as dgs.
        while (!candidates.IsEmpty)
        {
            if (string.Equals(value, candidates.Head))
            {
                return true;
            }
            candidates = candidates.Tail;
        }
        return false;
    }

    /// Checks that a product field initializer is exactly one literal followed by ';'.
    internal static void dgv(List<Diagnostic> syntaxDiags, Tok[] toks, string projectName, string pName, string fName, int first, int finish, Unit unitVar)
    {
        // Unsigned digits with an optional fraction: '12' and '1.5' match, but '.5', '1.' and '-3'
        // do not, so a sign is handled as a separate token.
        const string numberPattern = "^[0-9]+(?:\\.[0-9]+)?$";
        int index = first;
        FSharpOption<Tuple<int, string>> problem = null;
        // dgw's guard makes first a valid index, so reading toks[first] is within range.
        Tok token = toks[index];

        bool isLiteral = string.Equals(token.duo, "STR")
            || (string.Equals(token.duo, "IDENT") && dgu(token.dup, token.dup, ListModule.OfArray(new[] { "true", "false" })))
            || Regex.IsMatch(token.dup, numberPattern);

        if (isLiteral)
        {
            index = index + 1;
        }
        else if (string.Equals(token.dup, "+") || string.Equals(token.dup, "-"))
        {
            index = index + 1;
            // The number must come before finish. If there is none, the problem position is
            // clamped so that toks[at] stays before the ';'.
            if (index < finish && Regex.IsMatch(toks[index].dup, numberPattern))
            {
                index = index + 1;
            }
            else
            {
                problem = FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(Math.Min(index, finish - 1), "a numeric literal after the sign"));
            }
        }
        else
        {
            problem = FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(index, "a ValueLit (bool, signed number or string)"));
        }

        // finish-1 holds the ';' checked by dgw, so the literal must end right there. For example,
        // first=10 and finish=13 for '- 5 ;' ends with index 12.
        if (problem == null && index != finish - 1)
        {
            problem = FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(Math.Min(index, finish - 1), "';' immediately after the ValueLit"));
        }

        if (problem != null)
        {
            // Only one problem is ever reported per field, and it is the first one found.
            int at = problem.Value.Item1;
            string expected = problem.Value.Item2;
            Tok found = toks[at];
            syntaxDiags.Add(new Diagnostic(
                "DS2-E001",
                defaultSpecCodeFor("DS2-E001"),
                "error",
                $"{projectName}.{pName}.{fName}",
                found.duq,
                found.dur,
                found.dus,
                found.dut,
                $"Invalid initializer for product field '{fName}': expected {expected}, found '{found.dup}'",
                "Initialize a product field with one bool, signed numeric or string literal followed by ';'. Omit '=' for an unmeasured typed field; use token assignments for computed values."));
        }
    }

    internal static void dgw(List<Diagnostic> syntaxDiags, Tok[] toks, string projectName, string pName, string fName, int first, int finish)
    {
        // Rejects out-of-range spans and spans whose last token is not an OP ';'. This also
        // guarantees the terminator position that dgv relies on. A span holding only ';' fails
        // inside dgv as a non-literal.
        if (first >= 0 && first < finish && finish <= toks.Length && string.Equals(toks[finish - 1].duo, "OP") && string.Equals(toks[finish - 1].dup, ";"))
        {
            dgv(syntaxDiags, toks, projectName, pName, fName, first, finish, null);
        }
    }
}
