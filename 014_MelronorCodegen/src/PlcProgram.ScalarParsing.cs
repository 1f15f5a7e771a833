/*
 * Parses Structured Text expressions and statements into guarded assignment instructions, and runs
 * an instruction list for one scan. Expression text is checked for size and nesting, split into
 * tokens by a regular expression, and parsed by ParseScalarExpression, a precedence-climbing
 * parser that shares its token position through an FSharpRef. ParseStatements builds assignments
 * and IF/ELSIF/ELSE branches from a statement token list, passing each expression's tokens back
 * through ParseScalarText. EmitStatements flattens branches into BOOL slot variables and guarded
 * instructions, and evaluateScan runs a program's instruction list in order against a state map.
 * The real-arithmetic helpers turn non-finite results into errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class PlcProgram
    {
        /// <summary>
        /// Parses one operand, then keeps absorbing binary operators whose OperatorPrecedence is at
        /// least minP, advancing ep past every token it uses. Callers start with minP 1; the
        /// recursion raises it so that tighter operators bind first.
        /// </summary>
        internal static ScalarExpression ParseScalarExpression(FSharpMap<string, ScalarBinding> bindingMap, string text, List<string> eToks, FSharpRef<int> ep, int minP)
        {
            string a = NextExpressionToken(eToks, ep, null);
            // Keywords are compared through the upper-case copy b, so TRUE, NOT or lreal# match in
            // any case; + and - are compared on the raw token a.
            string b = a.ToUpperInvariant();
            ScalarExpression c;
            if (string.Equals(b, "("))
            {
                // A parenthesised group starts over at minP 1, so any operator may appear inside
                // it until the closing ')' stops the loop below.
                ScalarExpression d = ParseScalarExpression(bindingMap, text, eToks, ep, 1);
                if (!string.Equals(NextExpressionToken(eToks, ep, null), ")"))
                {
                    ThrowUnsupported<Unit>(string.Concat("Expected ')' in ", text));
                }
                c = d;
            }
            else if (string.Equals(b, "TRUE"))
            {
                c = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
            }
            else if (string.Equals(b, "FALSE"))
            {
                c = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
            }
            else if (string.Equals(b, "NOT"))
            {
                // The operand is parsed with minP 7, so binary operators with lower precedence are
                // left to the enclosing loop and apply to the whole negation.
                c = ScalarExpression.NewScalarUnary("not", ParseScalarExpression(bindingMap, text, eToks, ep, 7));
            }
            else if (string.Equals(a, "+"))
            {
                c = ScalarExpression.NewScalarUnary("+", ParseScalarExpression(bindingMap, text, eToks, ep, 7));
            }
            else if (string.Equals(a, "-"))
            {
                // Peeks without consuming: the next token decides whether the minus is folded into
                // an integer literal.
                string str = eToks[ep.contents];
                // Folding the sign lets the int32 minimum parse: "-2147483648" fits, while
                // "2147483648" alone fails the unsigned parse further down. A minus before a real
                // literal stays a unary node.
                if (str.Length > 0 && char.IsDigit(str[0]) && !str.Contains('.') && !str.Contains('e') && !str.Contains('E'))
                {
                    string s = string.Concat("-", NextExpressionToken(eToks, ep, null));
                    int i = 0;
                    if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    {
                        c = ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(i));
                    }
                    else
                    {
                        c = ThrowUnsupported<ScalarExpression>(string.Concat("Integer literal out of int32 range: ", s));
                    }
                }
                else
                {
                    c = ScalarExpression.NewScalarUnary("-", ParseScalarExpression(bindingMap, text, eToks, ep, 7));
                }
            }
            else if (b.StartsWith("LREAL#", StringComparison.Ordinal))
            {
                // Skips the six characters of the LREAL# prefix; the tokenizer allows an optional
                // sign after it, which NumberStyles.Float accepts.
                string str1 = a.Substring(6);
                double num1 = 0;
                // On current .NET an overflowing value parses as infinity rather than failing, so
                // the IsFinite check is what rejects something like LREAL#1e400.
                if (double.TryParse(str1, NumberStyles.Float, CultureInfo.InvariantCulture, out num1) && double.IsFinite(num1))
                {
                    double num2 = num1;
                    c = ScalarExpression.NewScalarLiteral(ScalarValue.NewLRealValue(num2));
                }
                else
                {
                    c = ThrowUnsupported<ScalarExpression>(string.Concat("Invalid LREAL literal: ", a));
                }
            }
            else if (a.Length > 0 && char.IsDigit(a[0]))
            {
                // A digit-led token with a fraction or exponent becomes a float32 REAL value;
                // there is no other suffix for choosing LREAL.
                if (a.Contains('.') || a.Contains('e') || a.Contains('E'))
                {
                    float num3 = 0f;
                    // "1e39" parses to float infinity and is rejected here as out of range.
                    if (float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out num3) && float.IsFinite(num3))
                    {
                        float num4 = num3;
                        c = ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue(num4));
                    }
                    else
                    {
                        c = ThrowUnsupported<ScalarExpression>(string.Concat("Real literal out of float32 range: ", a));
                    }
                }
                else
                {
                    int j = 0;
                    // NumberStyles.None accepts digits only; signs never reach here because the
                    // tokenizer emits them as separate tokens.
                    if (int.TryParse(a, NumberStyles.None, CultureInfo.InvariantCulture, out j))
                    {
                        c = ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(j));
                    }
                    else
                    {
                        c = ThrowUnsupported<ScalarExpression>(string.Concat("Integer literal out of int32 range: ", a));
                    }
                }
            }
            else
            {
                // Only these two names are accepted as calls, and only when the next token is '(';
                // the node keeps the upper-case name b as its operator.
                if ((string.Equals(b, "REAL_TO_LREAL") || string.Equals(b, "ABS")) && string.Equals(eToks[ep.contents], "("))
                {
                    // Consumes the '(' that was just peeked.
                    string str2 = NextExpressionToken(eToks, ep, null);
                    ScalarExpression g = ParseScalarExpression(bindingMap, text, eToks, ep, 1);
                    if (!string.Equals(NextExpressionToken(eToks, ep, null), ")"))
                    {
                        ThrowUnsupported<Unit>(string.Concat("Expected ')' after ", b));
                    }
                    c = ScalarExpression.NewScalarUnary(b, g);
                }
                else
                {
                    // Any other identifier followed by '(' is a call to an unsupported function,
                    // rejected before the binding lookup.
                    if (string.Equals(eToks[ep.contents], "("))
                    {
                        ThrowUnsupported<Unit>(string.Concat("Unsupported function call ", a));
                    }
                    // The lookup uses the raw token a, so symbol names are matched
                    // case-sensitively, unlike keywords.
                    FSharpOption<ScalarBinding> fSharpOption = MapModule.TryFind<string, ScalarBinding>(a, bindingMap);
                    if (fSharpOption != null)
                    {
                        ScalarBinding value = fSharpOption.Value;
                        c = ScalarExpression.NewScalarBoundReference(value.QualifiedName, value.Kind, value.DeclaredTypeName);
                    }
                    else
                    {
                        c = ThrowUnsupported<ScalarExpression>(string.Concat("Unknown symbol ", a, " in ", text));
                    }
                }
            }
            ScalarExpression d1 = c;
            while (true)
            {
                // Tokens that are not operators, such as ')' and the <EOF> sentinel, must give
                // precedence 0 so the loop stops at them.
                string token = eToks[ep.contents];
                string upperInvariant = token.ToUpperInvariant();
                int num = OperatorPrecedence(upperInvariant);
                if (num < minP || num == 0)
                {
                    break;
                }
                NextExpressionToken(eToks, ep, null);
                // Parsing the right side at num + 1 makes equal-precedence operators
                // left-associative: "a - b - c" becomes (a - b) - c, because the inner call stops
                // at the second '-'.
                ScalarExpression scalarExpression = ParseScalarExpression(bindingMap, text, eToks, ep, num + 1);
                // Operator spellings are normalised: AND/OR become "and"/"or", =/== become "==",
                // <>/!= become "!=", MOD/% become "%". XOR becomes (l and not r) or (not l and r),
                // which places each operand subtree twice in the result. Other operators keep
                // their token text.
                d1 = (string.Equals(upperInvariant, "AND") ? ScalarExpression.NewScalarBinary("and", d1, scalarExpression)
                    : (string.Equals(upperInvariant, "OR") ? ScalarExpression.NewScalarBinary("or", d1, scalarExpression)
                    : (string.Equals(upperInvariant, "XOR") ? ScalarExpression.NewScalarBinary("or", ScalarExpression.NewScalarBinary("and", d1, ScalarExpression.NewScalarUnary("not", scalarExpression)), ScalarExpression.NewScalarBinary("and", ScalarExpression.NewScalarUnary("not", d1), scalarExpression))
                    : (string.Equals(upperInvariant, "=") || string.Equals(upperInvariant, "==") ? ScalarExpression.NewScalarBinary("==", d1, scalarExpression)
                    : (string.Equals(upperInvariant, "<>") || string.Equals(upperInvariant, "!=") ? ScalarExpression.NewScalarBinary("!=", d1, scalarExpression)
                    : (string.Equals(upperInvariant, "MOD") || string.Equals(upperInvariant, "%") ? ScalarExpression.NewScalarBinary("%", d1, scalarExpression)
                    : ScalarExpression.NewScalarBinary(token, d1, scalarExpression)))))));
            }
            return d1;
        }

        /// <summary>
        /// Checks, tokenizes and parses one complete expression string; every token must be
        /// consumed or the text is rejected.
        /// </summary>
        internal static ScalarExpression ParseScalarText(FSharpMap<string, ScalarBinding> bindingMap, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                ThrowUnsupported<Unit>("An expression is required");
            }
            // Caps the input at 65536 characters before the per-character scans and the regex
            // pass.
            if (text.Length > 65536)
            {
                ThrowUnsupported<Unit>("Expression exceeds the 64 KB budget");
            }
            int num = 0;
            int num1 = text.Length - 1;
            // Tracks raw parenthesis depth; a ')' before its '(' drives the depth below zero and
            // is rejected right away, as is depth above 128, which bounds parser recursion through
            // groups.
            for (int i = 0; i <= num1; i++)
            {
                char chr = text[i];
                if (chr == '(')
                {
                    num = num + 1;
                }
                else if (chr == ')')
                {
                    num = num - 1;
                }
                if (num > 128 || num < 0)
                {
                    ThrowUnsupported<Unit>("Expression nesting exceeds the supported budget");
                }
            }
            if (num != 0)
            {
                ThrowUnsupported<Unit>("Unbalanced parentheses in ST expression");
            }
            // Matches are tried left to right: whitespace, LREAL literals, identifiers, numbers,
            // then two-character operators ahead of single ones so "<=" is not split into "<" and
            // "=". IgnoreCase also lets "lreal#" match.
            Regex regex = new Regex("\\s+|LREAL#[+-]?[0-9]+(?:\\.[0-9]+)?(?:[eE][+-]?[0-9]+)?|(?:[\\p{L}_][\\p{L}\\p{N}_]*)|(?:[0-9]+(?:\\.[0-9]+)?(?:[eE][+-]?[0-9]+)?)|<>|<=|>=|==|!=|[()+*/=<>%-]", RegexOptions.IgnoreCase);
            var eToks = new List<string>();
            for (int j = 0; j < text.Length;)
            {
                Match match = regex.Match(text, j);
                // Each match must begin exactly at j; a character that no alternative matches
                // there aborts tokenizing instead of being skipped.
                if (!match.Success || match.Index != j)
                {
                    ThrowUnsupported<Unit>(string.Concat("Unsupported ST expression token in ", text));
                }
                // Whitespace matches only advance the position and produce no token.
                if (!string.IsNullOrWhiteSpace(match.Value))
                {
                    eToks.Add(match.Value);
                }
                j = j + match.Length;
            }
            // The sentinel lets the parser peek eToks[ep] after the last real token without
            // indexing past the list.
            eToks.Add("<EOF>");
            // Prefix operators recurse like parentheses, so the prefix operators still open in
            // every enclosing group share one budget.
            Stack<int> prefixRuns = new Stack<int>();
            int prefixRun = 0;
            int prefixTotal = 0;
            // Worked example for "- - ( NOT ( - x ) )": the total rises to 2, then 3 after NOT,
            // then 4; x subtracts the inner run, leaving 3; each ')' subtracts the run pushed at
            // its '(', giving 2, then 0.
            foreach (string tok in eToks)
            {
                if (string.Equals(tok.ToUpperInvariant(), "NOT") || string.Equals(tok, "+") || string.Equals(tok, "-"))
                {
                    prefixRun = prefixRun + 1;
                    prefixTotal = prefixTotal + 1;
                    if (prefixTotal > 128)
                    {
                        ThrowUnsupported<Unit>("Expression nesting exceeds the supported budget");
                    }
                }
                else if (string.Equals(tok, "("))
                {
                    prefixRuns.Push(prefixRun);
                    prefixRun = 0;
                }
                else
                {
                    // Any non-prefix token closes the current run; a ')' also closes the run saved
                    // when its group opened, because those operators apply to the finished group.
                    prefixTotal = prefixTotal - prefixRun - (string.Equals(tok, ")") ? prefixRuns.Pop() : 0);
                    prefixRun = 0;
                }
            }
            FSharpRef<int> i1 = new FSharpRef<int>(0);
            // Parsing starts at token 0 with minP 1, the loosest level.
            ScalarExpression scalarExpression = ParseScalarExpression(bindingMap, text, eToks, i1, 1);
            // The parser stops at the first token it cannot extend the expression with, so
            // leftovers such as "a b" are caught here.
            if (!string.Equals(eToks[i1.contents], "<EOF>"))
            {
                ThrowUnsupported<Unit>(string.Concat("Unexpected token '", eToks[i1.contents], "' in ", text));
            }
            ScalarKind scalarKind = expressionKind(scalarExpression);
            return scalarExpression;
        }

        /// <summary>
        /// Consumes one token and requires its text to equal value exactly.
        /// </summary>
        internal static void ExpectToken(List<Token> tokens, FSharpRef<int> pos, string value)
        {
            if (!string.Equals(NextToken(tokens, pos, null).TokenText, value))
            {
                ThrowUnsupported<Unit>("Expected " + value);
            }
        }

        /// <summary>
        /// Collects token texts up to the terminal, leaves the terminal unconsumed for the caller's
        /// ExpectToken, and parses them as one expression.
        /// </summary>
        internal static ScalarExpression ParseExpressionUntil(FSharpMap<string, ScalarBinding> bindingMap, List<Token> tokens, FSharpRef<int> pos, string terminal)
        {
            List<string> strs = new List<string>();
            // The terminal is matched at any nesting depth; <END> stops the scan so a missing
            // terminal cannot run past the token list.
            while (!string.Equals(tokens[pos.contents].TokenText, terminal) && !string.Equals(tokens[pos.contents].TokenText, "<END>"))
            {
                strs.Add(NextToken(tokens, pos, null).TokenText);
            }
            if (!string.Equals(tokens[pos.contents].TokenText, terminal))
            {
                ThrowUnsupported<Unit>(string.Concat("Missing expression terminator ", terminal));
            }
            // Joining with spaces means the text is tokenized again by ParseScalarText's regex,
            // not by the statement tokenizer.
            return ParseScalarText(bindingMap, StringModule.Concat(" ", strs));
        }

        /// <summary>
        /// Walks the F# list node by node; a node whose TailOrNull is null is the empty end, so an
        /// empty list gives false.
        /// </summary>
        internal static bool ListContains<a>(string value, a e, FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull != null)
                {
                    FSharpList<string> tailOrNull = xs1;
                    FSharpList<string> strs = tailOrNull.TailOrNull;
                    string headOrDefault = tailOrNull.HeadOrDefault;
                    if (!string.Equals(value, headOrDefault))
                    {
                        xs1 = strs;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parses statements until a token in stops or &lt;END&gt; is reached, leaving that token
        /// unconsumed; nested IF bodies call it again with their own stop words.
        /// </summary>
        internal static FSharpList<Statement> ParseStatements(List<Variable> vars, HashSet<string> names, FSharpMap<string, ScalarBinding> bindingMap, List<Token> tokens, FSharpRef<int> pos, FSharpList<string> stops)
        {
            List<Statement> statements = new List<Statement>();
            while (!ListContains<string>(tokens[pos.contents].TokenText, tokens[pos.contents].TokenText, stops) && !string.Equals(tokens[pos.contents].TokenText, "<END>"))
            {
                if (!string.Equals(tokens[pos.contents].TokenText, "IF"))
                {
                    Token token = NextToken(tokens, pos, null);
                    // The target must already be declared; the expression's symbols are checked
                    // separately through bindingMap.
                    if (!names.Contains(token.TokenText))
                    {
                        ThrowUnsupported<Unit>(string.Concat("Assignment to undeclared variable ", token.TokenText));
                    }
                    ExpectToken(tokens, pos, ":=");
                    ScalarExpression scalarExpression = ParseExpressionUntil(bindingMap, tokens, pos, ";");
                    ExpectToken(tokens, pos, ";");
                    Variable variable = SeqModule.Find<Variable>(new SymbolNameMatcher(token), vars);
                    // The expression's kind must equal the kind derived from the declared data
                    // type; no conversion is inserted.
                    if (!expressionKind(scalarExpression).Equals(ParseScalarKind(variable.variableDataType), LanguagePrimitives.GenericEqualityComparer))
                    {
                        ThrowUnsupported<Unit>(string.Concat("Assignment type mismatch ", token.TokenText));
                    }
                    // Input-direction variables are rejected as targets, but only after the type
                    // check has passed.
                    if (string.Equals(variable.directionValue, "input"))
                    {
                        ThrowUnsupported<Unit>(string.Concat("Cannot write external input ", token.TokenText));
                    }
                    statements.Add(Statement.NewAssign(token.TokenText, scalarExpression, token.TokenLine));
                }
                else
                {
                    // The line of the IF token is kept for the whole Branch statement.
                    int num = NextToken(tokens, pos, null).TokenLine;
                    List<Tuple<ScalarExpression, FSharpList<Statement>>> tuples = new List<Tuple<ScalarExpression, FSharpList<Statement>>>();
                    ScalarExpression scalarExpression1 = ParseExpressionUntil(bindingMap, tokens, pos, "THEN");
                    if (!expressionKind(scalarExpression1).Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer))
                    {
                        ThrowUnsupported<Unit>("IF requires BOOL");
                    }
                    ExpectToken(tokens, pos, "THEN");
                    // The body stops at ELSIF, ELSE or END_IF, and the code after it decides which
                    // one was reached.
                    tuples.Add(new Tuple<ScalarExpression, FSharpList<Statement>>(scalarExpression1, ParseStatements(vars, names, bindingMap, tokens, pos, FSharpList<string>.Cons("ELSIF", FSharpList<string>.Cons("ELSE", FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty))))));
                    while (string.Equals(tokens[pos.contents].TokenText, "ELSIF"))
                    {
                        NextToken(tokens, pos, null);
                        ScalarExpression scalarExpression2 = ParseExpressionUntil(bindingMap, tokens, pos, "THEN");
                        if (!expressionKind(scalarExpression2).Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer))
                        {
                            ThrowUnsupported<Unit>("ELSIF requires BOOL");
                        }
                        ExpectToken(tokens, pos, "THEN");
                        tuples.Add(new Tuple<ScalarExpression, FSharpList<Statement>>(scalarExpression2, ParseStatements(vars, names, bindingMap, tokens, pos, FSharpList<string>.Cons("ELSIF", FSharpList<string>.Cons("ELSE", FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty))))));
                    }
                    FSharpList<Statement> statements1;
                    // The ELSE body stops only at END_IF; without ELSE the else list is empty.
                    if (string.Equals(tokens[pos.contents].TokenText, "ELSE"))
                    {
                        NextToken(tokens, pos, null);
                        statements1 = ParseStatements(vars, names, bindingMap, tokens, pos, FSharpList<string>.Cons("END_IF", FSharpList<string>.Empty));
                    }
                    else
                    {
                        statements1 = FSharpList<Statement>.Empty;
                    }
                    FSharpList<Statement> strs = statements1;
                    // The block must close with END_IF followed by ';'.
                    ExpectToken(tokens, pos, "END_IF");
                    ExpectToken(tokens, pos, ";");
                    statements.Add(Statement.NewBranch(SeqModule.ToList<Tuple<ScalarExpression, FSharpList<Statement>>>(tuples), strs, num));
                }
            }
            return SeqModule.ToList<Statement>(statements);
        }

        /// <summary>
        /// Converts a 1-based line to an offset through lineOffsets, keeps the stages
        /// IndexLimitCheck accepts for that offset, and returns the name of the last one kept.
        /// </summary>
        internal static string ResolveStageName(FSharpList<Tuple<int, string>> stages, int[] lineOffsets, int line)
        {
            int num = (line > 0 && line <= lineOffsets.Length ? lineOffsets[line - 1] : 0);
            int num1 = num;
            FSharpOption<Tuple<int, string>> fSharpOption = ListModule.TryLast<Tuple<int, string>>(ListModule.Filter<Tuple<int, string>>(new IndexLimitCheck(num1), stages));
            if (fSharpOption == null)
            {
                // With no matching stage, "B0" is returned.
                return "B0";
            }
            FSharpOption<Tuple<int, string>> fSharpOption1 = fSharpOption;
            Tuple<int, string> value = fSharpOption1.Value;
            return value.Item2;
        }

        /// <summary>
        /// Returns a reference to a new BOOL local named PLC_BRANCH_n, skipping taken names.
        /// Example: ordinal 3 with PLC_BRANCH_3 already in names gives PLC_BRANCH_4 and leaves
        /// ordinal at 5.
        /// </summary>
        internal static ScalarExpression CreateBranchSlot(List<Variable> vars, HashSet<string> names, FSharpRef<int> ordinal, Unit unitVar0)
        {
            string str = string.Concat("PLC_BRANCH_", ordinal.contents.ToString(CultureInfo.InvariantCulture));
            while (names.Contains(str))
            {
                ordinal.contents = ordinal.contents + 1;
                str = string.Concat("PLC_BRANCH_", ordinal.contents.ToString(CultureInfo.InvariantCulture));
            }
            // Advancing past the chosen number keeps later calls, which share ordinal across the
            // recursion, from reusing it.
            ordinal.contents = ordinal.contents + 1;
            bool flag = names.Add(str);
            // The slot is registered in names and vars, so a later assignment to the same name
            // passes the declaration check.
            vars.Add(new Variable(str, "BOOL", "FALSE", "local", null));
            return ScalarExpression.NewScalarBoundReference(str, ScalarKind.BooleanKind, "BOOL");
        }

        /// <summary>
        /// Flattens statements in order into instructions; parent is the guard that must hold for
        /// them to run, and branches become BOOL slots written earlier in the same scan.
        /// </summary>
        internal static void EmitStatements(int instructionLimit, List<Variable> vars, HashSet<string> names, FSharpList<Tuple<int, string>> stages, int[] lineOffsets, List<Instruction> instructions, FSharpRef<int> ordinal, FSharpOption<ScalarExpression> parent, FSharpList<Statement> statements)
        {
            FSharpList<Statement> tailOrNull = statements;
            FSharpList<Statement> statements1 = tailOrNull.TailOrNull;
            while (statements1 != null)
            {
                Statement headOrDefault = tailOrNull.HeadOrDefault;
                // Every non-Branch statement is treated as an Assign.
                if (!(headOrDefault is Statement.Branch))
                {
                    Statement.Assign fSharpOption = (Statement.Assign)headOrDefault;
                    EmitInstruction(instructionLimit, stages, lineOffsets, instructions, fSharpOption.item1, fSharpOption.item2, parent, "ASSIGN", fSharpOption.item3);
                }
                else
                {
                    Statement.Branch branch = (Statement.Branch)headOrDefault;
                    FSharpList<Statement> strs = branch.item2;
                    int num = branch.item3;
                    FSharpList<Tuple<ScalarExpression, FSharpList<Statement>>> tuples = branch.item1;
                    List<ScalarExpression> scalarExpressions = new List<ScalarExpression>();
                    FSharpList<Tuple<ScalarExpression, FSharpList<Statement>>> tuples1 = tuples;
                    FSharpList<Tuple<ScalarExpression, FSharpList<Statement>>> tailOrNull1 = tuples1.TailOrNull;
                    while (tailOrNull1 != null)
                    {
                        Tuple<ScalarExpression, FSharpList<Statement>> tuple = tuples1.HeadOrDefault;
                        ScalarExpression item1 = tuple.Item1;
                        FSharpList<Statement> item2 = tuple.Item2;
                        // The guard for this arm's capture combines parent with the slots of all
                        // earlier arms through BranchGuardFolder.
                        FSharpOption<ScalarExpression> fSharpOption1 = SeqModule.Fold<ScalarExpression, FSharpOption<ScalarExpression>>(BranchGuardFolder.Instance, parent, scalarExpressions);
                        ScalarExpression scalarExpression = CreateBranchSlot(vars, names, ordinal, null);
                        string item = scalarExpression is ScalarExpression.ScalarBoundReference boundReference
                            ? boundReference.Item1
                            : ThrowUnsupported<string>("Invalid branch slot");
                        // The reset has no guard, so the slot reads FALSE in every scan where the
                        // guarded capture below does not run, instead of keeping a value from an
                        // earlier scan.
                        EmitInstruction(instructionLimit, stages, lineOffsets, instructions, item, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), null, "BRANCH_RESET", num);
                        // The condition is evaluated once, here; the body is guarded by the slot,
                        // so assignments in the body that change the condition's variables do not
                        // cut the rest of the body short.
                        EmitInstruction(instructionLimit, stages, lineOffsets, instructions, item, item1, fSharpOption1, "BRANCH_CAPTURE", num);
                        // The arm body runs under the parent guard combined with this arm's slot;
                        // nested branches inherit it as their parent.
                        EmitStatements(instructionLimit, vars, names, stages, lineOffsets, instructions, ordinal, FSharpOption<ScalarExpression>.Some(CombineGuard(parent, scalarExpression)), item2);
                        scalarExpressions.Add(scalarExpression);
                        tuples1 = tailOrNull1;
                        tailOrNull1 = tuples1.TailOrNull;
                    }
                    // The else body runs under the fold of parent with every arm slot, built the
                    // same way as each capture guard.
                    EmitStatements(instructionLimit, vars, names, stages, lineOffsets, instructions, ordinal, SeqModule.Fold<ScalarExpression, FSharpOption<ScalarExpression>>(BranchGuardFolder.Instance, parent, scalarExpressions), strs);
                }
                tailOrNull = statements1;
                statements1 = tailOrNull.TailOrNull;
            }
        }

        /// <summary>
        /// Rejects infinity and NaN; unlike RealArithmeticValue, a NaN is never passed through.
        /// </summary>
        internal static ScalarValue CheckedRealValue(float v)
        {
            if (float.IsInfinity(v) || float.IsNaN(v))
            {
                ThrowUnsupported<Unit>("TYPED_INPUT_RANGE: Non-finite float32 arithmetic result");
            }
            return ScalarValue.NewRealValue(v);
        }

        internal static ScalarValue CheckedLRealValue(double v)
        {
            if (double.IsInfinity(v) || double.IsNaN(v))
            {
                ThrowUnsupported<Unit>("TYPED_INPUT_RANGE: Non-finite float64 arithmetic result");
            }
            return ScalarValue.NewLRealValue(v);
        }

        /// <summary>
        /// A NaN operand gives a NaN result with no error; otherwise a non-finite result is
        /// rejected. Example: 3e38f + 3e38f overflows to infinity and is rejected.
        /// </summary>
        internal static ScalarValue RealArithmeticValue(float a, float b, float v)
        {
            return (!(float.IsNaN(a) || float.IsNaN(b)) ? (float.IsFinite(v) ? ScalarValue.NewRealValue(v) : ThrowUnsupported<ScalarValue>("TYPED_INPUT_RANGE: Non-finite float32 arithmetic result")) : ScalarValue.NewRealValue(float.NaN));
        }

        internal static ScalarValue LRealArithmeticValue(double a, double b, double v)
        {
            return (!(double.IsNaN(a) || double.IsNaN(b)) ? (double.IsFinite(v) ? ScalarValue.NewLRealValue(v) : ThrowUnsupported<ScalarValue>("TYPED_INPUT_RANGE: Non-finite float64 arithmetic result")) : ScalarValue.NewLRealValue(double.NaN));
        }

        /// <summary>
        /// F# attribute that marks the two parameters as separate curried argument groups.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpMap<string, ScalarValue> evaluateScan(Program program, FSharpMap<string, ScalarValue> state)
        {
            // State is held in a ref cell so each instruction's EvaluateExpression sees writes
            // made earlier in the same scan.
            FSharpRef<FSharpMap<string, ScalarValue>> fSharpRef = new FSharpRef<FSharpMap<string, ScalarValue>>(state);
            FSharpList<Instruction> item1 = program.InstructionList;
            FSharpList<Instruction> tailOrNull = item1.TailOrNull;
            while (tailOrNull != null)
            {
                Instruction headOrDefault = item1.HeadOrDefault;
                FSharpOption<ScalarExpression> guard = headOrDefault.guardValue;
                bool flag;
                if (guard == null)
                {
                    flag = true;
                }
                else
                {
                    // A guard must evaluate to a BooleanValue; any other value is rejected instead
                    // of being treated as true or false.
                    ScalarValue guardResult = EvaluateExpression(fSharpRef, guard.Value);
                    flag = guardResult is ScalarValue.BooleanValue booleanValue
                        ? booleanValue.Item
                        : ThrowUnsupported<bool>("TYPED_INPUT_TYPE: Guard must evaluate to BOOL");
                }
                if (flag)
                {
                    ScalarValue scalar = EvaluateExpression(fSharpRef, headOrDefault.expressionValue);
                    // Add replaces an existing entry for the target; the F# map is immutable, so
                    // the caller's state map is left unchanged.
                    fSharpRef.contents = fSharpRef.contents.Add(headOrDefault.targetName, scalar);
                }
                item1 = tailOrNull;
                tailOrNull = item1.TailOrNull;
            }
            // Targets never written in this scan keep their values from the incoming state.
            return fSharpRef.contents;
        }
    }
}
