/*
 * Parses parts of a statement from a shared token array, using one position cell, pos, and turns
 * unary array-chain statements into causal links. dev skips the rest of a statement or a brace
 * block. dew and dex read a dotted, bracketed reference and record the source text it came from.
 * dez builds a group, single or exit Endpoint from such references and uses dey to take a clone
 * marker. dfc checks the shape of a statement's tokens and hands W[a=>b] forms to dfb, which
 * checks the bounds against the declared Work and emits one link per step. dfe, dff and dfg are
 * text and lookahead tests over the same tokens.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Moves pos past the rest of a statement. A lone ';' ends it at once and a leading '{'
        /// skips a balanced brace block. Otherwise tokens are read until a ';' (taken), a '}' (left
        /// in place) or a nested brace block (skipped) ends the statement.
        /// </summary>
        internal static void dev(bool recoverOnError, List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, Unit unitVar0)
        {
            if (tryExpectQuiet(toks, pos, ";"))
            {
                return;
            }
            if (tryExpectQuiet(toks, pos, "{"))
            {
                // Depth starts at 1 for the brace already matched. For example, the tokens 'a { b
                // } }' raise it to 2 and then drop it to 1 and 0, so the loop stops after the
                // outer '}'. An unbalanced block stops at the end of toks instead.
                int depth = 1;
                while (pos.contents < toks.Length && depth > 0)
                {
                    string text = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup;
                    if (string.Equals(text, "{"))
                    {
                        depth++;
                    }
                    else if (string.Equals(text, "}"))
                    {
                        depth--;
                    }
                }
                return;
            }
            // done is set by a terminator token; the length check stops the loop on input that has
            // no terminator.
            bool done = false;
            while (!done && pos.contents < toks.Length)
            {
                FSharpOption<CoreEngine.Tok> next = tryPeekToken(toks, pos, null);
                if (next != null)
                {
                    CoreEngine.Tok tok = next.Value;
                    if (string.Equals(tok.dup, ";"))
                    {
                        pos.contents++;
                        done = true;
                        continue;
                    }
                    // The '}' is only peeked, not consumed, so a reader for the enclosing block
                    // still sees its own closing brace.
                    if (string.Equals(tok.dup, "}"))
                    {
                        done = true;
                        continue;
                    }
                    // A brace block inside the statement is skipped whole and ends the statement,
                    // so no ';' is needed after it.
                    if (string.Equals(tok.dup, "{"))
                    {
                        pos.contents++;
                        int depth = 1;
                        while (pos.contents < toks.Length && depth > 0)
                        {
                            string text = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup;
                            if (string.Equals(text, "{"))
                            {
                                depth++;
                            }
                            else if (string.Equals(text, "}"))
                            {
                                depth--;
                            }
                        }
                        done = true;
                        continue;
                    }
                }
                // Any other token, and the case where no token could be peeked, goes through
                // readToken with its result dropped.
                readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
            }
        }

        /// <summary>
        /// Reads a name followed by any mix of '[...]' index lists and '.name' members and returns
        /// the rebuilt text, such as 'W[1=&gt;3].x'. The raw text of the tokens it covered is added
        /// to referenceOrigins, keyed by the current referenceOwner and the rebuilt name.
        /// </summary>
        internal static string dew(bool recoverOnError, List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, List<System.Tuple<System.Tuple<System.Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<System.Tuple<string, FSharpOption<string>>> referenceOwner, Unit unitVar0)
        {
            int start = pos.contents;
            StringBuilder builder = new StringBuilder(parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null));
            bool more = true;
            while (more)
            {
                if (tryExpectQuiet(toks, pos, "["))
                {
                    builder.Append("[");
                    bool first = true;
                    // The loop ends at ']' or at the end of toks. Every element after the first
                    // asks tryExpect for a ',', and a ',' is appended to the text whether or not
                    // one was present.
                    while (!tryExpectQuiet(toks, pos, "]") && pos.contents < toks.Length)
                    {
                        if (!first)
                        {
                            tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ",");
                            builder.Append(",");
                        }
                        first = false;
                        string part = readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup;
                        builder.Append(part);
                        FSharpOption<CoreEngine.Tok> next = tryPeekToken(toks, pos, null);
                        if (next != null)
                        {
                            CoreEngine.Tok tok = next.Value;
                            // After each element, a '..', '=>' or ':' pulls in two more tokens,
                            // the separator and the second bound. The range is therefore kept as
                            // written with no spaces: '[1=>3]' stays '[1=>3]'.
                            bool isRangeSeparator;
                            if (!string.Equals(tok.dup, "..") && !string.Equals(tok.dup, "=>"))
                            {
                                isRangeSeparator = string.Equals(tok.dup, ":");
                            }
                            else
                            {
                                isRangeSeparator = true;
                            }
                            if (isRangeSeparator)
                            {
                                builder.Append(readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup);
                                builder.Append(readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup);
                            }
                        }
                    }
                    // The closing ']' is added to the name even when the loop stopped at the end
                    // of toks without finding one.
                    builder.Append("]");
                }
                else if (tryExpectQuiet(toks, pos, "."))
                {
                    builder.Append(".");
                    builder.Append(parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null));
                }
                else
                {
                    more = false;
                }
            }
            string name = builder.ToString();
            // The slice covers start through pos-1 inclusive, so origin is the token texts of
            // everything this call read, joined with no separator.
            string origin = StringModule.Concat("", (from CoreEngine.Tok t in Microsoft.FSharp.Core.Operators.OperatorIntrinsics.GetArraySlice<CoreEngine.Tok>(toks, new FSharpOption<int>(start), new FSharpOption<int>(pos.contents - 1)) select t.dup).ToArray());
            referenceOrigins.Add(new System.Tuple<System.Tuple<System.Tuple<string, FSharpOption<string>>, string>, string>(new System.Tuple<System.Tuple<string, FSharpOption<string>>, string>(referenceOwner.contents, name), origin));
            return name;
        }

        /// <summary>
        /// Reads a reference through dew and returns a name paired with its source text. When
        /// exactly one token was consumed and its duo is "STR", that token's dup becomes the name
        /// instead of dew's rebuilt text. dew has already added its own entry to referenceOrigins
        /// in both cases.
        /// </summary>
        internal static System.Tuple<string, string> dex(bool recoverOnError, List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, List<System.Tuple<System.Tuple<System.Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<System.Tuple<string, FSharpOption<string>>> referenceOwner, Unit unitVar0)
        {
            int start = pos.contents;
            string reference = dew(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null);
            string name = (pos.contents != start + 1 || !string.Equals(toks[start].duo, "STR")) ? reference : toks[start].dup;
            string origin = StringModule.Concat("", (from CoreEngine.Tok t in Microsoft.FSharp.Core.Operators.OperatorIntrinsics.GetArraySlice<CoreEngine.Tok>(toks, new FSharpOption<int>(start), new FSharpOption<int>(pos.contents - 1)) select t.dup).ToArray());
            return new System.Tuple<string, string>(name, origin);
        }

        /// <summary>
        /// Takes a 'clone' marker only when it is an IDENT followed by a STR or by an IDENT that is
        /// not reserved, and then moves pos past it. So 'clone x' marks x, while 'clone.' or
        /// 'clone;' leave 'clone' in place to be read as a plain name. Every other case returns
        /// false without moving pos.
        /// </summary>
        internal static bool dey(CoreEngine.Tok[] toks, FSharpRef<string> sourceLanguageVersion, FSharpRef<int> pos, Unit unitVar0)
        {
            FSharpOption<CoreEngine.Tok> next = tryPeekToken(toks, pos, null);
            if (next != null)
            {
                CoreEngine.Tok tok = next.Value;
                // When 'clone' is the last token there is nothing after it, so it is not taken as
                // a marker.
                if (string.Equals(tok.duo, "IDENT") && string.Equals(tok.dup, "clone") && pos.contents + 1 < toks.Length)
                {
                    CoreEngine.Tok following = toks[pos.contents + 1];
                    if (string.Equals(following.duo, "STR") || (string.Equals(following.duo, "IDENT") && !isReservedKeyword(sourceLanguageVersion.contents, following.dup)))
                    {
                        pos.contents++;
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses an Endpoint in one of three forms: a parenthesised, comma-separated group, the
        /// bare word 'exit', or a single reference. For each group or single item, the role comes
        /// from a leading 'drop', else a clone marker through dey, else NormalRole. The item's
        /// source text is then stored in endpointOrigins.
        /// </summary>
        internal static Endpoint dez(bool recoverOnError, List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, List<System.Tuple<System.Tuple<System.Tuple<string, FSharpOption<string>>, string>, string>> referenceOrigins, Dictionary<EndpointItem, string> endpointOrigins, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, FSharpRef<System.Tuple<string, FSharpOption<string>>> referenceOwner, Unit unitVar0)
        {
            if (tryExpectQuiet(toks, pos, "("))
            {
                List<EndpointItem> items = new List<EndpointItem>();
                bool more = true;
                while (more && pos.contents < toks.Length)
                {
                    // Only one role marker is taken. After 'drop', dey is not asked, so a
                    // following 'clone' is read by dex as part of the reference.
                    EndpointRole role = (!tryExpectQuiet(toks, pos, "drop")) ? ((!dey(toks, sourceLanguageVersion, pos, null)) ? EndpointRole.NormalRole : EndpointRole.CloneRole) : EndpointRole.DropRole;
                    System.Tuple<string, string> reference = dex(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null);
                    string name = reference.Item1;
                    string origin = reference.Item2;
                    EndpointItem endpointItem = new EndpointItem(name, role);
                    // Endpoint items are keys in endpointOrigins; an item met again (in this
                    // statement or another scope) keeps the origin text seen last.
                    endpointOrigins[endpointItem] = origin;
                    items.Add(endpointItem);
                    // The group ends at the first item that has no comma after it. The ')' is then
                    // asked of tryExpect.
                    more = tryExpectQuiet(toks, pos, ",");
                }
                tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ")");
                return Endpoint.NewGroupEndpoint(SeqModule.ToList<EndpointItem>(items));
            }
            // 'exit' counts as an endpoint only when it is the last token or is not followed by
            // '.' or '['. So 'exit.x' and 'exit[1]' fall through and are read as ordinary
            // references.
            FSharpOption<CoreEngine.Tok> next = tryPeekToken(toks, pos, null);
            bool isExit = false;
            if (next != null)
            {
                CoreEngine.Tok tok = next.Value;
                if (string.Equals(tok.duo, "IDENT") && string.Equals(tok.dup, "exit"))
                {
                    if (pos.contents + 1 < toks.Length)
                    {
                        bool continuesReference;
                        if (!string.Equals(toks[pos.contents + 1].dup, "."))
                        {
                            continuesReference = string.Equals(toks[pos.contents + 1].dup, "[");
                        }
                        else
                        {
                            continuesReference = true;
                        }
                        isExit = !continuesReference;
                    }
                    else
                    {
                        isExit = true;
                    }
                }
            }
            if (isExit)
            {
                // Only the 'exit' token itself is consumed.
                pos.contents++;
                return Endpoint.ExitEndpoint;
            }
            // The single form applies the same role order as each group item: 'drop' first, then
            // clone, then NormalRole.
            EndpointRole singleRole = (!tryExpectQuiet(toks, pos, "drop")) ? ((!dey(toks, sourceLanguageVersion, pos, null)) ? EndpointRole.NormalRole : EndpointRole.CloneRole) : EndpointRole.DropRole;
            System.Tuple<string, string> singleReference = dex(recoverOnError, syntaxDiags, toks, sourceLines, referenceOrigins, sourceLanguageVersion, knownNameSources, pos, referenceOwner, null);
            string singleName = singleReference.Item1;
            string singleOrigin = singleReference.Item2;
            EndpointItem singleItem = new EndpointItem(singleName, singleRole);
            endpointOrigins[singleItem] = singleOrigin;
            return Endpoint.NewSingleEndpoint(singleItem);
        }

        /// <summary>
        /// Expands a statement shaped work '[' lower '=&gt;' upper ']' into a chain of TokenStart
        /// links between neighbouring elements. Both bounds must be INT tokens that parse. The work
        /// must be declared in works with exactly one dimension. Both bounds must lie in 1..Size.
        /// Each failed check returns dfa's result under its own DS2 code.
        /// </summary>
        internal static FSharpList<CausalLink> dfb(bool recoverOnError, List<Diagnostic> syntaxDiags, string scopePath, FSharpList<WorkDecl> works, CoreEngine.Tok[] statement, CoreEngine.Tok token, EndpointItem item, FSharpRef<string> sourceLanguageVersion, Unit unitVar)
        {
            ListCollector<CausalLink> links = default(ListCollector<CausalLink>);
            int lower;
            int upper;
            if (!string.Equals(statement[2].duo, "INT") || !string.Equals(statement[4].duo, "INT") || !int.TryParse(statement[2].dup, out lower) || !int.TryParse(statement[4].dup, out upper))
            {
                return dfa<CausalLink>(recoverOnError, syntaxDiags, scopePath, token, "DS2-E001", "Unary array-chain bounds must be integer literals.", "Use a declared one-dimensional Work with numeric bounds, e.g. W[1=>3]; within work W[3];. Use explicit causal statements for other selector shapes.");
            }
            // A work name that came as a quoted STR token is matched after its double quotes are
            // trimmed.
            string work = statement[0].dup.Trim('"');
            FSharpOption<WorkDecl> found = ListModule.TryFind<WorkDecl>(FSharpFunc<WorkDecl, bool>.FromConverter((WorkDecl d) => string.Equals(d.Name, work)), works);
            if (found == null)
            {
                return dfa<CausalLink>(recoverOnError, syntaxDiags, scopePath, token, "DS2-E005", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, System.Tuple<string, string>>("Unresolved work reference '%s' in unary array chain '%s'.")).Invoke(work)
                    .Invoke(item.Ref), recoveryHintFor(sourceLanguageVersion, "DS2-E005"));
            }
            WorkDecl workDecl = found.Value;
            if (workDecl.Dimensions.Length != 1)
            {
                return dfa<CausalLink>(recoverOnError, syntaxDiags, scopePath, token, "DS2-E013", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, System.Tuple<string, string, int>>("Unary array chain '%s' requires a 1-dimensional Work, but '%s' has %d dimension(s).")).Invoke(item.Ref).Invoke(work).Invoke(workDecl.Dimensions.Length), recoveryHintFor(sourceLanguageVersion, "DS2-E013"));
            }
            // Bounds are 1-based and inclusive at both ends. With Size 3, for example, W[0=>2] and
            // W[1=>4] stop here.
            if (lower < 1 || upper < 1 || lower > workDecl.Dimensions.Head.Size || upper > workDecl.Dimensions.Head.Size)
            {
                return dfa<CausalLink>(recoverOnError, syntaxDiags, scopePath, token, "DS2-E014", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>, Unit, string, string, System.Tuple<string, int, int, string, int>>("Unary array chain '%s' index bounds [%d..%d] exceed '%s' dimension bounds [1..%d].")).Invoke(item.Ref).Invoke(lower).Invoke(upper).Invoke(work)
                    .Invoke(workDecl.Dimensions.Head.Size), recoveryHintFor(sourceLanguageVersion, "DS2-E014"));
            }
            // The bounds set the direction. W[1=>3] yields links W[1] to W[2] and W[2] to W[3];
            // W[3=>1] yields W[3] to W[2] and W[2] to W[1]. Equal bounds yield no links, because
            // the loop condition index != upper is false at once.
            int step = (lower > upper) ? (-1) : 1;
            for (int index = lower; index != upper; index += step)
            {
                string fromName = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, System.Tuple<string, int>>("%s[%d]")).Invoke(work)
                    .Invoke(index);
                string toName = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, System.Tuple<string, int>>("%s[%d]")).Invoke(work)
                    .Invoke(index + step);
                // Both endpoints of every link carry the parsed item's role.
                links.Add(new CausalLink(CausalOp.TokenStart, Endpoint.NewSingleEndpoint(new EndpointItem(fromName, item.Role)), Endpoint.NewSingleEndpoint(new EndpointItem(toName, item.Role))));
            }
            return links.Close();
        }

        /// <summary>
        /// Treats the tokens from startPos to endPos-1 as a possible unary array chain for the
        /// already-parsed endpoint ep. A statement with no unquoted '=&gt;' yields an empty list.
        /// Otherwise, only a single NormalRole endpoint whose tokens match the exact range shape
        /// goes on to dfb. Every other shape gets dfa's DS2-E001 result.
        /// </summary>
        internal static FSharpList<CausalLink> dfc(bool recoverOnError, List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, FSharpRef<string> sourceLanguageVersion, string scopePath, FSharpList<WorkDecl> works, int startPos, int endPos, Endpoint ep)
        {
            CoreEngine.Tok[] statement = Microsoft.FSharp.Core.Operators.OperatorIntrinsics.GetArraySlice<CoreEngine.Tok>(toks, new FSharpOption<int>(startPos), new FSharpOption<int>(endPos - 1));
            bool hasArrow = false;
            for (int index = 0; !hasArrow && index < statement.Length; index++)
            {
                CoreEngine.Tok tok = statement[index];
                // A STR token whose text is '=>' does not count, so quoted text alone cannot make
                // a statement a chain.
                hasArrow = !string.Equals(tok.duo, "STR") && string.Equals(tok.dup, "=>");
            }
            if (!hasArrow)
            {
                return FSharpList<CausalLink>.Empty;
            }
            CoreEngine.Tok first = statement[0];
            Endpoint.SingleEndpoint singleEndpoint = ep as Endpoint.SingleEndpoint;
            if (singleEndpoint != null)
            {
                EndpointItem item = singleEndpoint.item;
                // Exactly six tokens are required, as in W [ 1 => 3 ]. A dotted work name, an
                // index with more tokens, or a clone or drop role falls through to the error
                // below.
                bool isRangeChain = item.Role.Equals(EndpointRole.NormalRole, LanguagePrimitives.GenericEqualityComparer)
                    && statement.Length == 6
                    && (string.Equals(statement[0].duo, "IDENT") || string.Equals(statement[0].duo, "STR"))
                    && string.Equals(statement[1].dup, "[")
                    && string.Equals(statement[3].dup, "=>")
                    && string.Equals(statement[5].dup, "]");
                if (isRangeChain)
                {
                    return dfb(recoverOnError, syntaxDiags, scopePath, works, statement, first, item, sourceLanguageVersion, null);
                }
            }
            return dfa<CausalLink>(recoverOnError, syntaxDiags, scopePath, first, "DS2-E001", "Unsupported unary array-chain selector; use a single local Work and one numeric range.", "Use a declared one-dimensional Work with numeric bounds, e.g. W[1=>3]; within work W[3];. Use explicit causal statements for other selector shapes.");
        }

        /// <summary>
        /// True for exactly seven arrow-like texts: '&gt;', '=&gt;', '|&gt;', '&gt;|', '=|&gt;',
        /// '&lt;|&gt;' and '-&gt;'. The comparisons are exact and case sensitive.
        /// </summary>
        internal static bool dfe(string v)
        {
            if (string.Equals(v, ">") || string.Equals(v, "=>") || string.Equals(v, "|>") || string.Equals(v, ">|") || string.Equals(v, "=|>") || string.Equals(v, "<|>"))
            {
                return true;
            }
            return string.Equals(v, "->");
        }

        /// <summary>
        /// Adds '.', '[' and ';' to the texts that dfe accepts.
        /// </summary>
        internal static bool dff(string v)
        {
            if (string.Equals(v, ".") || string.Equals(v, "[") || string.Equals(v, ";"))
            {
                return true;
            }
            return dfe(v);
        }

        /// <summary>
        /// Looks ahead from the token after startIdx to the first '=', ';', '{' or '}' that lies
        /// outside any '[' or '(' nesting. It returns true when that token is ';' or '{'. It
        /// returns false when it is '=' or '}', or when the tokens run out first.
        /// </summary>
        internal static bool dfg(CoreEngine.Tok[] toks, int startIdx, Unit unitVar)
        {
            int index = startIdx + 1;
            int depth = 0;
            bool foundAssignment = false;
            bool stopped = false;
            while (!stopped && index < toks.Length)
            {
                string text = toks[index].dup;
                // '[' and '(' share one counter and are not matched by kind, so a '(' can be
                // closed by ']'.
                if (string.Equals(text, "[") || string.Equals(text, "("))
                {
                    depth++;
                    index++;
                }
                else if (string.Equals(text, "]") || string.Equals(text, ")"))
                {
                    // Depth never drops below 0, so a stray ')' or ']' at the top level does not
                    // hide a later stop token.
                    depth = global::System.Math.Max(0, depth - 1);
                    index++;
                }
                else
                {
                    // Stop tokens and '=' inside brackets are stepped over, so in 'a[x=1];' the
                    // '=' is ignored and the ';' decides the result.
                    if (depth == 0 && (string.Equals(text, ";") || string.Equals(text, "{") || string.Equals(text, "}")))
                    {
                        stopped = true;
                    }
                    else if (depth == 0 && string.Equals(text, "="))
                    {
                        foundAssignment = true;
                        stopped = true;
                    }
                    else
                    {
                        index++;
                    }
                }
            }
            // Here stopped without an '=' means the stop token is ';', '{' or '}', and only '}'
            // gives false.
            if (!foundAssignment && stopped && index < toks.Length)
            {
                return !string.Equals(toks[index].dup, "}");
            }
            return false;
        }
    }
}
