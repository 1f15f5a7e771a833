/*
 * Prepares diagnostics for repair and renders declaration references back into source text.
 * enrichDiagnosticForRepair normalises line breaks, blanks comments and collects the declared
 * observe and variable names. It then either replaces the fix hint for two known DS2-E001 shapes
 * or hands everything to dsf. syntaxExceptionToDiagnostics pulls a position out of an exception
 * message and passes the diagnostic it builds through the same enrichment. Reference rendering
 * first looks for a recorded source origin, then falls back to tryResolveReference.
 * normalizeWorkGuard reparses and reformats work guards, but only under the ds2/v2 schema.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Blanks '//' and '/* */' comments (outside string literals) with spaces, keeping line
        /// breaks, so positions in the result match the source.
        /// </summary>
        internal static string maskSourceComments(string source)
        {
            // The method works on a copy of the characters and only overwrites them with spaces,
            // so the length and every index stay the same as in source.
            char[] chars = source.ToCharArray();
            int i = 0;
            while (i < chars.Length)
            {
                // String literal contents are skipped without masking, so a '//' inside quotes is
                // not treated as a comment. A backslash skips the next character as well, so an
                // escaped quote does not end the literal. A literal also ends at a line break,
                // which stops an unterminated string from running on to the next line.
                if (chars[i] == '"')
                {
                    i++;
                    while (i < chars.Length && chars[i] != '"' && chars[i] != '\n')
                        i += chars[i] == '\\' && i + 1 < chars.Length ? 2 : 1;
                    // This steps past the closing quote, or past the newline when the literal was
                    // unterminated, and that newline is left as it is.
                    i++;
                }
                else if (chars[i] == '/' && i + 1 < chars.Length && chars[i + 1] == '/')
                {
                    while (i < chars.Length && chars[i] != '\n') chars[i++] = ' ';
                }
                else if (chars[i] == '/' && i + 1 < chars.Length && chars[i + 1] == '*')
                {
                    int close = source.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    int end = close < 0 ? chars.Length : close + 2;
                    // Newlines inside block comments are kept so that d.Line still selects the
                    // same line after masking.
                    for (; i < end; i++)
                        if (chars[i] != '\n') chars[i] = ' ';
                }
                else
                {
                    i++;
                }
            }
            return new string(chars);
        }

        /// <summary>The names the pattern captures, from its first group or else its second.</summary>
        internal static FSharpSet<string> drz(string text, string pattern)
        {
            // Group 1 holds the quoted spelling and group 2 the bare identifier, so whichever
            // group matched supplies the name. For example 'observe "Door Open"' yields Door Open
            // and 'observe Ready' yields Ready. Because the result is a set, duplicate
            // declarations collapse to one entry.
            return SetModule.OfSeq(Regex.Matches(text, pattern).Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value));
        }

        public static Diagnostic enrichDiagnosticForRepair(string source, Diagnostic d)
        {
            // A null source is treated as empty, and CRLF is folded to LF so that the split below
            // and the masking agree on line boundaries.
            string normalized = source == null ? "" : source.Replace("\r\n", "\n");
            string[] lines = normalized.Split('\n');
            // d.Line is 1-based. A line outside the range gives an empty string, so the line-based
            // patterns below cannot match.
            string line = d.Line >= 1 && d.Line <= lines.Length ? lines[d.Line - 1] : "";
            string masked = maskSourceComments(normalized);
            // Names are read from the masked text, so declarations that sit inside comments are
            // not collected.
            FSharpSet<string> observeNames = drz(masked, "\\bobserve\\s+(?:\"([^\"\\\\]+)\"|([^\\W\\d][\\w]*))");
            // The type may be one of the listed keywords or any identifier, followed by a quoted
            // or bare name. For example 'variable int32 Floor = 1' collects Floor.
            FSharpSet<string> variableNames = drz(masked, "\\bvariable\\s+(?:bool|int32|float32|string|[^\\W\\d][\\w]*)\\s+(?:\"([^\"\\\\]+)\"|([^\\W\\d][\\w]*))");
            string message = d.Message ?? "";

            // Either the parser message or the offending source line can trigger this rule. Only
            // the fix hint changes, and every other field is copied unchanged.
            if (string.Equals(d.Code, "DS2-E001")
                && (Regex.IsMatch(message, "Expected ';', got '(?:observe|command|product)'")
                    || Regex.IsMatch(line, "^\\s*api\\b.*=.*\\b(?:observe|command|product)\\b")))
            {
                return new Diagnostic(d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    "Two-ended or product-bound API declarations require block syntax: 'api Name { command Flow.Start; observe Flow.End; }' (with optional 'product Item;'). Shortcut '=' syntax only supports 'api Name = Flow.Work;' or 'api Name = reset Flow.Work;' without 'observe'.");
            }

            // This check runs after the api rule, so a diagnostic that matches both rules gets the
            // api hint.
            if (string.Equals(d.Code, "DS2-E001")
                && (message.Contains("Invalid variable attribute", StringComparison.Ordinal)
                    || message.Contains("found 'range'", StringComparison.Ordinal)
                    || Regex.IsMatch(line, "\\bvariable\\b.*\\{[^}]*\\brange\\b")))
            {
                return new Diagnostic(d.Code, d.SpecCode, d.Severity, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.Message,
                    "Variable attribute blocks accept ONLY 'writable <bool>;', 'min <Number>;', and 'max <Number>;' (e.g. 'variable int32 Floor = 1 { min 1; max 20; writable false; }'). Keywords such as 'range' are prohibited, and the '= <ValueLit>' initial literal must satisfy min <= initial <= max.");
            }

            // Every other diagnostic goes to dsf together with the source line, the collected name
            // sets and the message.
            return dsf(d, line, observeNames, variableNames, message, null);
        }

        public static FSharpList<Diagnostic> syntaxExceptionToDiagnostics(string source, string code, string message)
        {
            string text = message ?? "";
            Match position = Regex.Match(text, "\\bline\\s+(\\d+),\\s*col(?:umn)?\\s+(\\d+)\\b", RegexOptions.IgnoreCase);
            int line;
            int column;
            if (position.Success)
            {
                int parsedLine;
                int parsedColumn;
                int.TryParse(position.Groups[1].Value, out parsedLine);
                int.TryParse(position.Groups[2].Value, out parsedColumn);
                line = Math.Max(1, parsedLine);
                column = Math.Max(1, parsedColumn);
            }
            else
            {
                line = 1;
                column = 1;
            }

            // The diagnostic is a zero-width span at one point on the path "source". Its default
            // fix hint may then be replaced by the enrichment step.
            Diagnostic diagnostic = new Diagnostic(code, defaultSpecCodeFor(code), "error", "source", line, column, line, column, text, defaultFixHintFor(code));
            return FSharpList<Diagnostic>.Cons(enrichDiagnosticForRepair(source, diagnostic), FSharpList<Diagnostic>.Empty);
        }

        /// <summary>
        /// A name is accepted only if it is non-empty and contains no backslash, double quote or
        /// any other control character, so it can sit between double quotes without escaping.
        /// </summary>
        internal static bool isQuotableName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            if (name.Contains('\\') || name.Contains('"') || name.Contains('\r') || name.Contains('\n'))
            {
                return false;
            }
            return !name.Any(char.IsControl);
        }

        /// <summary>
        /// A two-segment reference that starts with the identifier 'variable' is accepted when its
        /// second token is a known name token with a quotable name. Any reference that fails that
        /// special case falls through to the general rule, which requires every segment to be a
        /// known name token.
        /// </summary>
        internal static FSharpOption<FSharpList<CoreEngine.Tok>> tryObserveNameSegments(CoreEngine.Tok[] tokens, Unit unitVar)
        {
            FSharpOption<FSharpList<CoreEngine.Tok>> segments = observeReferenceSegments(tokens);
            if (segments == null)
            {
                return null;
            }

            FSharpList<CoreEngine.Tok> list = segments.Value;
            if (list.Length == 2)
            {
                CoreEngine.Tok head = list.Head;
                CoreEngine.Tok name = list.Tail.Head;
                if (string.Equals(head.Kind, "IDENT") && string.Equals(head.Val, "variable")
                    && isKnownNameToken(name) && isQuotableName(observeSegmentName(name)))
                {
                    return FSharpOption<FSharpList<CoreEngine.Tok>>.Some(
                        FSharpList<CoreEngine.Tok>.Cons(head, FSharpList<CoreEngine.Tok>.Cons(name, FSharpList<CoreEngine.Tok>.Empty)));
                }
            }

            if (!list.All(isKnownNameToken))
            {
                return null;
            }
            return FSharpOption<FSharpList<CoreEngine.Tok>>.Some(list);
        }

        /// <summary>
        /// The original reference text is returned only when all of these hold: the profile is on,
        /// the observe name is quotable, the text does not start with '{', it tokenizes without
        /// diagnostics, and it yields valid segments. Its resolved scalar type must also equal the
        /// declared type. Any failure returns None.
        /// </summary>
        internal static FSharpOption<string> trySourceBackedObserveReference(SdfDocument sdf, bool sourceBackedObserveProfile, int systemIndex, ObserveDecl observe)
        {
            if (observe.SourceExprOpt == null)
            {
                return null;
            }

            string reference = observe.SourceExprOpt.Value;
            if (!sourceBackedObserveProfile || !isQuotableName(observe.Name) || reference.StartsWith("{", StringComparison.Ordinal))
            {
                return null;
            }

            List<Diagnostic> diagnostics = new List<Diagnostic>();
            // Tokenizer diagnostics go into a local list, and a single entry is enough to reject
            // the reference.
            CoreEngine.Tok[] tokens = tokenizeInternal(reference, true, diagnostics);
            FSharpOption<FSharpList<CoreEngine.Tok>> segments = diagnostics.Count != 0 ? null : tryObserveNameSegments(tokens, null);
            if (segments == null)
            {
                return null;
            }

            // Each segment carries its name, its dup value and an empty index list. The position
            // of the whole reference is taken from the first token.
            GuardExpressions.Reference target = new GuardExpressions.Reference(
                ListModule.Map(FuncConvert.FromFunc<CoreEngine.Tok, GuardExpressions.Segment>(tok => new GuardExpressions.Segment(observeSegmentName(tok), tok.dup, FSharpList<string>.Empty, expressionToken(tok))), segments.Value),
                expressionToken(tokens[0]));
            FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> resolved =
                expressionResolveWithObserveTypes(true, sdf.Project, systemIndex, null, FSharpList<string>.Empty, target);
            FSharpOption<GuardExpressions.ScalarType> declared = expressionScalarType(observe.TypeName);

            // Resolved and declared types are compared with F# structural equality, and a
            // resolution error never matches.
            if (resolved.IsOk && declared != null
                && resolved.ResultValue.Equals(declared.Value, LanguagePrimitives.GenericEqualityComparer))
            {
                return FSharpOption<string>.Some(reference);
            }
            return null;
        }

        /// <summary>
        /// Names in the keyword set are reserved under every schema, 'origin' only under ds2/v2,
        /// and 'exit' in any letter case.
        /// </summary>
        internal static bool isReservedName(SdfDocument sdf, string name)
        {
            if (SetModule.Contains(name, reservedNameKeywords))
            {
                return true;
            }
            if (string.Equals(sdf.Schema, "ds2/v2") && string.Equals(name, "origin"))
            {
                return true;
            }
            return string.Equals(name, "exit", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Dots inside brackets do not split, so "Line.Arm[a.b].Go" gives the parts "Line",
        /// "Arm[a.b]" and "Go". Each part goes through dsm and the parts are joined again with
        /// dots. A stray ']' cannot drive the depth below zero.
        /// </summary>
        internal static string renderQualifiedReference(SdfDocument sdf, string qref)
        {
            List<string> parts = new List<string>();
            StringBuilder current = new StringBuilder();
            int depth = 0;
            foreach (char ch in qref)
            {
                if (ch == '[')
                {
                    depth = depth + 1;
                    current.Append(ch);
                }
                else if (ch == ']')
                {
                    depth = Math.Max(0, depth - 1);
                    current.Append(ch);
                }
                else if (ch == '.' && depth == 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(ch);
                }
            }
            parts.Add(current.ToString());
            return string.Join(".", parts.Select(part => dsm(sdf, part)));
        }

        /// <summary>
        /// The lookup searches the source context's DeclaredProject, not sdf.Project. It needs
        /// exactly one system with the name, exactly one api with the name that is structurally
        /// equal to the given api, and exactly one recorded origin for that owner and name. Any
        /// duplicate or miss returns None.
        /// </summary>
        internal static FSharpOption<CoreEngine.ApiDeclarationOrigin> tryApiDeclarationOrigin(bool sourceBackedObserveProfile, FSharpRef<CoreEngine.SdfSourceContext> sourceContext, SystemDecl system, ApiDecl api)
        {
            if (!sourceBackedObserveProfile)
            {
                return null;
            }

            List<SystemDecl> systems = sourceContext.Value.DeclaredProject.Systems.Where(s => string.Equals(s.Name, system.Name)).ToList();
            if (systems.Count != 1)
            {
                return null;
            }

            List<ApiDecl> apis = systems[0].Apis.Where(a => string.Equals(a.Name, api.Name)).ToList();
            if (apis.Count != 1 || !apis[0].Equals(api, LanguagePrimitives.GenericEqualityComparer))
            {
                return null;
            }

            ApiDecl declared = apis[0];
            List<CoreEngine.ApiDeclarationOrigin> origins = sourceContext.Value.ApiDeclarationOrigins
                .Where(o => string.Equals(o.Owner.Item1, system.Name) && string.Equals(o.Declaration.Name, declared.Name))
                .ToList();
            if (origins.Count != 1)
            {
                return null;
            }
            return FSharpOption<CoreEngine.ApiDeclarationOrigin>.Some(origins[0]);
        }

        internal static FSharpOption<Tuple<string, FSharpList<string>>> tryApiReferenceOrigin(bool sourceBackedObserveProfile, FSharpRef<CoreEngine.SdfSourceContext> sourceContext, SystemDecl system, ApiDecl api, CoreEngine.ApiReferenceRole role, string reference)
        {
            FSharpOption<CoreEngine.ApiDeclarationOrigin> declaration = tryApiDeclarationOrigin(sourceBackedObserveProfile, sourceContext, system, api);
            if (declaration == null)
            {
                return null;
            }

            CoreEngine.ApiDeclarationOrigin origin = declaration.Value;
            FSharpOption<string> expected = FSharpOption<string>.Some(reference);
            bool declared;
            // A shortcut-form declaration accepts only the shortcut role, with ShortcutRef equal
            // to the reference. Block and range forms accept the command role against CommandRef
            // and the observe role against StatusExprOpt, and only when there is no shortcut.
            // Every other combination is not declared.
            if (origin.Form.IsApiShortcutForm)
            {
                declared = role.IsApiShortcutRole && Equals(api.ShortcutRef, expected);
            }
            else if (origin.Form.IsApiBlockForm || origin.Form.IsApiRangeForm)
            {
                if (role.IsApiCommandRole)
                {
                    declared = api.ShortcutRef == null && Equals(api.CommandRef, expected);
                }
                else if (role.IsApiObserveRole)
                {
                    declared = api.ShortcutRef == null && Equals(api.StatusExprOpt, expected);
                }
                else
                {
                    declared = false;
                }
            }
            else
            {
                declared = false;
            }

            // Exactly one recorded reference with the same role and text must exist, and the role
            // must also have passed the declared check above.
            List<CoreEngine.ApiReferenceOrigin> matches = origin.References
                .Where(r => r.Role.Equals(role, LanguagePrimitives.GenericEqualityComparer) && string.Equals(r.Reference, reference))
                .ToList();
            if (matches.Count != 1 || !declared)
            {
                return null;
            }

            CoreEngine.ApiReferenceOrigin match = matches[0];
            FSharpOption<FSharpList<CoreEngine.Tok>> segments = observeReferenceSegments(match.Tokens);
            if (segments == null || !segments.Value.All(isKnownNameToken))
            {
                return null;
            }

            FSharpList<string> names = ListModule.Map(FuncConvert.FromFunc<CoreEngine.Tok, string>(observeSegmentName), segments.Value);
            // The result pairs the concatenated token values, which keep the source spelling, with
            // the list of segment names. An observe reference in a block form is returned without
            // further checks. Every other case requires the names joined with dots to equal the
            // reference.
            if (origin.Form.IsApiBlockForm && role.IsApiObserveRole)
            {
                return FSharpOption<Tuple<string, FSharpList<string>>>.Some(new Tuple<string, FSharpList<string>>(string.Concat(match.Tokens.Select(t => t.Val)), names));
            }

            if (string.Equals(string.Join(".", names), reference))
            {
                string text = string.Concat(match.Tokens.Select(t => t.Val));
                return FSharpOption<Tuple<string, FSharpList<string>>>.Some(new Tuple<string, FSharpList<string>>(text, names));
            }
            return null;
        }

        /// <summary>
        /// The candidate is tried as an exact name first and then with one trailing bracket index
        /// removed. For example "Motor[2]" with "Motor" known renders as dsm of "Motor" followed by
        /// "[2]". The final index must not contain nested brackets.
        /// </summary>
        internal static FSharpOption<string> tryResolveKnownName(SdfDocument sdf, FSharpSet<string> known, string cand)
        {
            if (SetModule.Contains(cand, known))
            {
                return FSharpOption<string>.Some(dsm(sdf, cand));
            }

            Match indexed = Regex.Match(cand, "^(.+)(\\[[^\\[\\]]+\\])$");
            if (indexed.Success && SetModule.Contains(indexed.Groups[1].Value, known))
            {
                return FSharpOption<string>.Some(dsm(sdf, indexed.Groups[1].Value) + indexed.Groups[2].Value);
            }
            return null;
        }

        /// <summary>
        /// This follows the same two steps as tryResolveKnownName, but matches against the names of
        /// the system's works.
        /// </summary>
        internal static FSharpOption<string> tryResolveWorkName(SdfDocument sdf, FSharpList<WorkDecl> works, string cand)
        {
            if (works.Any(w => string.Equals(w.Name, cand)))
            {
                return FSharpOption<string>.Some(dsm(sdf, cand));
            }

            Match indexed = Regex.Match(cand, "^(.+)(\\[[^\\[\\]]+\\])$");
            if (indexed.Success && works.Any(w => string.Equals(w.Name, indexed.Groups[1].Value)))
            {
                return FSharpOption<string>.Some(dsm(sdf, indexed.Groups[1].Value) + indexed.Groups[2].Value);
            }
            return null;
        }

        /// <summary>
        /// The checks run in a fixed order and the first hit wins: a quoted literal is returned
        /// unchanged, then come local names, api names, work names, flow prefixes and finally
        /// system prefixes across the whole project. None is returned when nothing matches.
        /// </summary>
        internal static FSharpOption<string> tryResolveReference(SdfDocument sdf, SystemDecl sys, FSharpSet<string> localNames, string reference)
        {
            if (reference.StartsWith("\"") && reference.EndsWith("\""))
            {
                return FSharpOption<string>.Some(reference);
            }

            FSharpOption<string> local = tryResolveKnownName(sdf, localNames, reference);
            if (local != null)
            {
                return FSharpOption<string>.Some(local.Value);
            }

            if (sys.Apis.Any(a => string.Equals(a.Name, reference)))
            {
                return FSharpOption<string>.Some(dsm(sdf, reference));
            }

            FSharpOption<string> work = tryResolveWorkName(sdf, sys.Works, reference);
            if (work != null)
            {
                return FSharpOption<string>.Some(work.Value);
            }

            // Longer flow names are tried first, so for "Line.A.Go" a flow named "Line.A" wins
            // over one named "Line".
            FSharpOption<string> flowReference = sys.Flows
                .OrderByDescending(f => f.Name.Length)
                .Select(f => reference.StartsWith(f.Name + ".", StringComparison.Ordinal)
                    ? FSharpOption<string>.Some(renderQualifiedReference(sdf, reference))
                    : null)
                .FirstOrDefault(r => r != null);
            if (flowReference != null)
            {
                return FSharpOption<string>.Some(flowReference.Value);
            }

            return sdf.Project.Systems
                .OrderByDescending(s => s.Name.Length)
                .Select(s => reference.StartsWith(s.Name + ".", StringComparison.Ordinal)
                    ? FSharpOption<string>.Some(renderQualifiedReference(sdf, reference))
                    : null)
                .FirstOrDefault(r => r != null);
        }

        /// <summary>
        /// A recorded source origin supplies the exact source text. Without one, the reference is
        /// resolved with no local names, and if that also fails the raw reference is returned.
        /// </summary>
        internal static string renderApiReference(SdfDocument sdf, bool sourceBackedObserveProfile, FSharpRef<CoreEngine.SdfSourceContext> sourceContext, SystemDecl system, ApiDecl api, CoreEngine.ApiReferenceRole role, string reference)
        {
            FSharpOption<Tuple<string, FSharpList<string>>> origin = tryApiReferenceOrigin(sourceBackedObserveProfile, sourceContext, system, api, role, reference);
            if (origin != null)
            {
                return origin.Value.Item1;
            }
            return Operators.DefaultArg(tryResolveReference(sdf, system, SetModule.Empty<string>(), reference), reference);
        }

        /// <summary>
        /// The returned function captures its arguments and leaves unresolved references unchanged.
        /// </summary>
        internal static FSharpFunc<string, string> referenceRenderer(SdfDocument sdf, SystemDecl sys, FSharpSet<string> localNames)
        {
            return FuncConvert.FromFunc<string, string>(reference => Operators.DefaultArg(tryResolveReference(sdf, sys, localNames, reference), reference));
        }

        internal static string renderEndpoint(SdfDocument sdf, SystemDecl sys, FSharpSet<string> localNames, Endpoint ep)
        {
            FSharpFunc<string, string> render = referenceRenderer(sdf, sys, localNames);

            // A single endpoint may get a 'drop ' or 'clone ' prefix. A group renders as "(a, b)",
            // and any other endpoint case renders as "exit".
            if (ep is Endpoint.SingleEndpoint single)
            {
                EndpointItem item = single.Item;
                string name = render.Invoke(item.Ref);
                if (item.Role.IsDropRole)
                {
                    return "drop " + name;
                }
                if (item.Role.IsCloneRole)
                {
                    return "clone " + name;
                }
                return name;
            }

            if (ep is Endpoint.GroupEndpoint group)
            {
                IEnumerable<string> names = group.Item.Select(i => render.Invoke(i.Ref));
                return "(" + string.Join(", ", names) + ")";
            }

            return "exit";
        }

        /// <summary>
        /// Under any schema other than ds2/v2 the text is returned untouched. A parse failure
        /// throws Ds2StaticValidationException carrying one diagnostic tied to the work's name.
        /// </summary>
        internal static string normalizeWorkGuard(SdfDocument sdf, WorkDecl w, string text)
        {
            if (!string.Equals(sdf.Schema, "ds2/v2"))
            {
                return text;
            }

            FSharpResult<GuardExpressions.Parsed, GuardExpressions.Problem> parsed = GuardExpressions.parse(false, text);
            if (parsed.IsError)
            {
                throw new Ds2StaticValidationException(
                    FSharpList<Diagnostic>.Cons(expressionDiagnosticFor(sdf.Schema, w.Name, parsed.ErrorValue), FSharpList<Diagnostic>.Empty));
            }

            string formatted = GuardExpressions.format(false, parsed.ResultValue.Expression);
            // Output is always parenthesised once; for example "a and b" becomes "(a and b)".
            // Formatted text already wrapped whole in one outer pair of parentheses is left as is.
            if (isWhollyParenthesised(formatted))
            {
                return formatted;
            }
            return "(" + formatted + ")";
        }

        /// <summary>
        /// Parentheses inside double quotes are ignored. If the depth returns to zero before the
        /// last character, the opening parenthesis does not enclose the whole text. For example
        /// "(a) and (b)" gives false, while "((a) and b)" gives true.
        /// </summary>
        private static bool isWhollyParenthesised(string text)
        {
            if (!text.StartsWith("(", StringComparison.Ordinal) || !text.EndsWith(")", StringComparison.Ordinal))
            {
                return false;
            }
            int depth = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && ch == '(')
                {
                    depth = depth + 1;
                }
                else if (!quoted && ch == ')')
                {
                    depth = depth - 1;
                    if (depth == 0 && i < text.Length - 1)
                    {
                        return false;
                    }
                }
            }
            // Text whose parentheses are unbalanced outside quotes is not treated as wholly
            // parenthesised.
            return depth == 0;
        }
    }
}
