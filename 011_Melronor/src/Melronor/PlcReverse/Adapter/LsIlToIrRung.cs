/*
 * Replays one program unit's IL instruction list on an explicit condition stack and turns each
 * coil-writing instruction into a CoilRung whose condition is the CoilCondition tree built up to
 * that point. convertPou drives the work. splitNot normalises each opcode, load and combine cases
 * push or fold conditions through mkBoundedAnd and mkBoundedOr, and coil cases pop the top
 * condition into a rung. flattenConditionLeaves and condNodeCountBounded walk trees with their own
 * stacks and iteration limits rather than recursion. The caller's seenOps set and warnings list
 * are written during conversion, so sharing one set makes each per-op warning appear once across
 * all units converted with it.
 */
namespace Melronor.PlcReverse.Adapter;

using System;
using System.Collections.Generic;
using Melronor.PlcReverse.Ir;

/// <summary>
/// LS IL 명령열 → PLC-IR 래더 rung 변환. LOAD·AND·OR(+N/P/NOT) · AND LOAD/OR LOAD · MPUSH/MLOAD/MPOP 스택 ·
/// OUT/OUTP/SET/RST 코일 · R_EDGE/F_EDGE. 데이터op·미인식 op 는 경고 후 skip, FB op 는 텍스트 rung 으로 내보냄.
/// 조건 AST 는 노드/leaf 상한으로 제한.
/// </summary>
public static partial class LsIlToIrRung
{
    internal const int MaxConditionAstNodes = 64;

    internal const int MaxCompactedLeaves = 24;

    /// <summary>
    /// Separates a negation marker from an instruction, returning (bare opcode, negated flag,
    /// remaining operands). Negation is recognised in two spellings: as a " NOT" suffix on the
    /// opcode itself, or as a first operand that is exactly "NOT". Only the first matching spelling
    /// is used; a suffixed opcode keeps all its operands, while the operand form drops the leading
    /// "NOT" from the list. Everything in convertPou reads its opcode, negOp and operands from this
    /// tuple, so the switch only ever sees the bare opcode.
    /// </summary>
    internal static Tuple<string, bool, Microsoft.FSharp.Collections.FSharpList<string>> splitNot(
        string op, Microsoft.FSharp.Collections.FSharpList<string> operands)
    {
        if (op.EndsWith(" NOT"))
        {
            // Keeps the first Length-4 characters, which cuts exactly the four-character " NOT"
            // suffix; e.g. "AND NOT" (length 7) gives stop2 = 3 and "AND", so "AND NOT X" later
            // becomes an AND of NegVar X. An opcode that is only " NOT" gives stop2 = 0 and an
            // empty opcode, which then falls to the default branch of the switch.
            int stop = op.Length - 5;
            int stop2 = stop - 0 + 1;
            string trimmedStr = (stop2 <= 0) ? string.Empty : op.Substring(0, stop2);
            // Trim removes any extra spaces left before the suffix, such as in "LOAD  NOT".
            return new Tuple<string, bool, Microsoft.FSharp.Collections.FSharpList<string>>(trimmedStr.Trim(), true, operands);
        }
        // A non-null TailOrNull means the F# list has at least one element, so HeadOrDefault is a
        // real operand here rather than a default value.
        int match = 0;
        if (operands.TailOrNull != null)
        {
            var tl = operands;
            if (string.Equals(tl.HeadOrDefault, "NOT"))
            {
                match = 1;
            }
        }
        if (match != 0)
        {
            string op2 = op;
            bool flag = true;
            Microsoft.FSharp.Collections.FSharpList<string> restOfTuple;
            // The list is known to be non-empty at this point, so the tail is taken; the Empty
            // fallback only covers the case where it is not.
            if (operands.TailOrNull != null)
            {
                restOfTuple = operands.TailOrNull;
            }
            else
            {
                restOfTuple = Microsoft.FSharp.Collections.FSharpList<string>.Empty;
            }
            return new Tuple<string, bool, Microsoft.FSharp.Collections.FSharpList<string>>(op2, flag, restOfTuple);
        }
        // No negation found: the opcode and operands pass through unchanged with the flag cleared.
        return new Tuple<string, bool, Microsoft.FSharp.Collections.FSharpList<string>>(op, false, operands);
    }

    /// <summary>
    /// Classifies an opcode as a data-handling instruction by name pattern: prefixes for moves,
    /// comparisons, arithmetic, shifts and conversions, a few exact string-function names, and type
    /// suffixes such as "_INT" or "_BOOL". convertPou consults it only in its default branch, after
    /// every named case and the comparison check, so named cases like MOVE_BOOL or NOT_BOOL, which
    /// also end in "_BOOL", never reach it. A true result makes the instruction produce no rung and
    /// only a one-time warning. Because the tests are loose prefixes, e.g. "EQ" or "LT" match any
    /// opcode that starts with those letters.
    /// </summary>
    internal static bool isDataOp(string op)
    {
        if (op.Contains("MOV")
            || op.StartsWith("ARY_") || op.StartsWith("GROUP_") || op.StartsWith("ANY_")
            || op.StartsWith("ST_") || op.StartsWith("EQ") || op.StartsWith("NE") || op.StartsWith("LT")
            || op.StartsWith("LE") || op.StartsWith("GT") || op.StartsWith("GE") || op.StartsWith("ADD")
            || op.StartsWith("SUB") || op.StartsWith("MUL") || op.StartsWith("DIV") || op.StartsWith("DADD")
            || op.StartsWith("DSUB") || op.StartsWith("DMUL") || op.StartsWith("DDIV") || op.StartsWith("INC")
            || op.StartsWith("DEC") || op.StartsWith("BSFT") || op.StartsWith("SFT") || op.StartsWith("DECO")
            || op.StartsWith("ENCO") || op.StartsWith("ROT") || op.StartsWith("WTOB") || op.StartsWith("BTOW")
            || op.StartsWith("VAL") || op.StartsWith("BCD") || op.StartsWith("BIN") || op.StartsWith("XT")
            || op.StartsWith("XS") || op.StartsWith("XI") || string.Equals(op, "MID") || string.Equals(op, "RIGHT")
            || string.Equals(op, "LEFT") || string.Equals(op, "DELETE") || string.Equals(op, "INSERT") || string.Equals(op, "FF")
            || string.Equals(op, "BRST") || op.StartsWith("XO") || op.StartsWith("XC") || op.Contains("_TO_")
            || op.Contains("BYTE") || op.EndsWith("_WORD") || op.EndsWith("_DWORD") || op.EndsWith("_INT")
            || op.EndsWith("_DINT") || op.EndsWith("_UINT") || op.EndsWith("_LWORD") || op.EndsWith("_REAL")
            || op.EndsWith("_STRING") || op.EndsWith("_BOOL"))
        {
            return true;
        }
        // Last pattern checked; any opcode ending in "_BCD" also counts as data.
        return op.EndsWith("_BCD");
    }

    /// <summary>
    /// Exact-match list of fourteen control-flow, subroutine, master-control and remark opcodes. In
    /// convertPou's default branch these are dropped silently, before the data-op and FB checks, so
    /// they add no rung and no warning. Matching is case-sensitive and whole-string, so a variant
    /// spelling or a negated form that splitNot did not reduce will not match.
    /// </summary>
    internal static bool isControlSkip(string op)
    {
        if (string.Equals(op, "FOR")
            || string.Equals(op, "NEXT") || string.Equals(op, "BREAK") || string.Equals(op, "JMP")
            || string.Equals(op, "LABEL") || string.Equals(op, "CALL") || string.Equals(op, "SBRT")
            || string.Equals(op, "RET") || string.Equals(op, "RETURN") || string.Equals(op, "MCS")
            || string.Equals(op, "MCSCLR") || string.Equals(op, "REM") || string.Equals(op, "OUTCMT")
            || string.Equals(op, "SCALE"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reports whether the opcode contains at least one precomposed Hangul syllable. convertPou
    /// treats such opcodes as function-block calls and emits a text rung for them. The loop scans
    /// every character without stopping early, and an empty string returns false.
    /// </summary>
    internal static bool hasHangul(string op)
    {
        bool found = false;
        int last = op.Length - 1;
        for (int i = 0; i <= last; i++)
        {
            char c = op[i];
            // 44032..55203 is the Unicode Hangul Syllables block (U+AC00..U+D7A3); jamo and
            // compatibility jamo outside that range do not count.
            if (c >= 44032 && c <= 55203)
            {
                found = true;
            }
        }
        return found;
    }

    /// <summary>
    /// Counts nodes of a condition tree in pre-order with an explicit stack, giving up once the
    /// count passes limit. The result is therefore exact for trees with at most limit nodes and
    /// limit+1 for any larger tree, which is all a caller needs to test "cnt &lt;= limit". Leaf
    /// tags such as Var, NegVar, AlwaysTrue or edge conditions count one and push nothing; And and
    /// Or push all operands and Not pushes its single operand. Example with limit 8 on a 20-node
    /// tree: the loop stops when count reaches 9 and returns 9.
    /// </summary>
    internal static int condNodeCountBounded(int limit, CoilCondition c)
    {
        int count = 0;
        var worklist = new Stack<CoilCondition>();
        worklist.Push(c);
        // The count <= limit check stops the walk early, so a huge tree costs at most limit+1 pops
        // instead of a full traversal.
        while (worklist.Count > 0 && (count <= limit))
        {
            var cur = worklist.Pop();
            count = count + 1;
            switch (cur.Tag)
            {
                default:
                    {
                        break;
                    }
                case CoilCondition.Tags.And:
                    {
                        var a = (CoilCondition.And)cur;
                        CoilCondition[] ops = a._operands;
                        // Operands are pushed last-to-first so they pop in source order; the count
                        // does not depend on order, but the walk matches the one in
                        // flattenConditionLeaves.
                        for (int i = ops.Length - 1; i >= 0; i--)
                        {
                            worklist.Push(ops[i]);
                        }
                        break;
                    }
                case CoilCondition.Tags.Or:
                    {
                        var o = (CoilCondition.Or)cur;
                        CoilCondition[] ops = o._operands;
                        for (int i = ops.Length - 1; i >= 0; i--)
                        {
                            worklist.Push(ops[i]);
                        }
                        break;
                    }
                case CoilCondition.Tags.Not:
                    {
                        var n = (CoilCondition.Not)cur;
                        worklist.Push(n._operand);
                        break;
                    }
            }
        }
        return count;
    }

    /// <summary>
    /// Collapses a condition tree into one flat And (isOr false) or Or (isOr true) of at most
    /// maxLeaves distinct leaves. It walks the tree with a stack: And and Or nodes alike are opened
    /// and their operands pushed, constants are dropped, Not over a variable is folded into the
    /// opposite variable form, small Not subtrees are kept whole, and every other node becomes a
    /// leaf. Duplicates are dropped through a hash set. The walk ends when the stack empties,
    /// maxLeaves leaves are gathered, or 512 nodes have been popped, whichever comes first, so
    /// extra nodes beyond those limits are left out of the result.
    /// </summary>
    internal static CoilCondition flattenConditionLeaves(int maxLeaves, bool isOr, CoilCondition root)
    {
        // Only the list's starting capacity is limited to 32; the list can still grow to maxLeaves
        // if that is larger.
        int cap = (maxLeaves < 32) ? maxLeaves : 32;
        var acc = new List<CoilCondition>(cap);
        // Dedupes leaves through CoilCondition's Equals and GetHashCode, so a repeated leaf such
        // as Var "X" reached on two paths is added once.
        var seen = new HashSet<CoilCondition>();
        var work = new Stack<CoilCondition>();
        work.Push(root);
        int guard = 0;
        // The guard counts pops, not leaves, so a tree with many internal nodes or constants can
        // end the walk after 512 steps with fewer than maxLeaves leaves gathered.
        while (work.Count > 0 && acc.Count < maxLeaves && guard < 512)
        {
            guard = guard + 1;
            var cur = work.Pop();
            switch (cur.Tag)
            {
                // Constants contribute nothing as leaves; if every leaf is a constant the
                // empty-list case below decides the result.
                case CoilCondition.Tags.AlwaysTrue:
                case CoilCondition.Tags.AlwaysFalse:
                    {
                        break;
                    }
                case CoilCondition.Tags.And:
                case CoilCondition.Tags.Or:
                    {
                        // Both combinator kinds are opened the same way regardless of isOr, so a
                        // nested node's operands join the outer list directly.
                        CoilCondition[] ops = (cur is CoilCondition.And tAnd) ? tAnd._operands : ((CoilCondition.Or)cur)._operands;
                        for (int i = ops.Length - 1; i >= 0; i--)
                        {
                            work.Push(ops[i]);
                        }
                        break;
                    }
                // Negations are handled by looking one level in, so double negation of a plain
                // variable never appears as a leaf.
                case CoilCondition.Tags.Not:
                    {
                        var inner = ((CoilCondition.Not)cur)._operand;
                        switch (inner.Tag)
                        {
                            // Not(Var x) is stored as the single leaf NegVar x.
                            case CoilCondition.Tags.Var:
                                {
                                    var v = (CoilCondition.Var)inner;
                                    string name = v._name;
                                    CoilCondition leaf = CoilCondition.NewNegVar(name);
                                    if (acc.Count < maxLeaves && seen.Add(leaf))
                                    {
                                        acc.Add(leaf);
                                    }
                                    break;
                                }
                            // Not(NegVar x) is stored as Var x, cancelling the two negations.
                            case CoilCondition.Tags.NegVar:
                                {
                                    var v = (CoilCondition.NegVar)inner;
                                    string name = v._name;
                                    CoilCondition leaf = CoilCondition.NewVar(name);
                                    if (acc.Count < maxLeaves && seen.Add(leaf))
                                    {
                                        acc.Add(leaf);
                                    }
                                    break;
                                }
                            default:
                                {
                                    var innerCond = ((CoilCondition.Not)cur)._operand;
                                    // Uses the bounded count with limit 8: a subtree of up to 8
                                    // nodes returns its exact size, anything larger returns 9
                                    // after nine pops.
                                    int cnt = condNodeCountBounded(8, innerCond);
                                    if (cnt <= 8)
                                    {
                                        // Small negated subtrees are kept as one opaque Not leaf
                                        // instead of being opened.
                                        CoilCondition leaf = CoilCondition.NewNot(innerCond);
                                        if (acc.Count < maxLeaves && seen.Add(leaf))
                                        {
                                            acc.Add(leaf);
                                        }
                                    }
                                    else
                                    {
                                        // A larger subtree is opened like any other node; its
                                        // contents are walked without the surrounding Not.
                                        work.Push(innerCond);
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                // Remaining tags (Var, NegVar, Rising, Falling and any other leaf kind) are taken
                // as they are, subject to the leaf limit and the duplicate check.
                default:
                    {
                        var location = cur;
                        if (acc.Count < maxLeaves && seen.Add(location))
                        {
                            acc.Add(location);
                        }
                        break;
                    }
            }
        }
        // An empty result returns the identity of the chosen operator: AlwaysFalse for Or,
        // AlwaysTrue for And.
        if (acc.Count == 0)
        {
            return isOr ? CoilCondition.AlwaysFalse : CoilCondition.AlwaysTrue;
        }
        // A single leaf is returned bare rather than wrapped in a one-element And or Or.
        if (acc.Count == 1)
        {
            return acc[0];
        }
        return isOr ? CoilCondition.NewOr(acc.ToArray()) : CoilCondition.NewAnd(acc.ToArray());
    }

    /// <summary>
    /// Builds the AND of two conditions with simplification and flattening, then passes the result
    /// to capConditionAst with isOr false. AlwaysFalse on either side absorbs and is returned
    /// directly without going through capConditionAst; AlwaysTrue on one side is dropped and the
    /// other side is returned through the same call. Operand arrays of And nodes are spliced one
    /// level deep so chains stay flat: e.g. And[a,b] with And[c] gives And[a,b,c], and And[a,b]
    /// with c gives And[a,b,c]. Operand order is kept, a before b.
    /// </summary>
    internal static CoilCondition mkBoundedAnd(CoilCondition a, CoilCondition b)
    {
        // AlwaysFalse is checked before AlwaysTrue, so AlwaysFalse AND AlwaysTrue yields
        // AlwaysFalse.
        if (a.Tag == CoilCondition.Tags.AlwaysFalse || b.Tag == CoilCondition.Tags.AlwaysFalse)
        {
            return CoilCondition.AlwaysFalse;
        }
        if (a.Tag == CoilCondition.Tags.AlwaysTrue)
        {
            return capConditionAst(false, b);
        }
        if (b.Tag == CoilCondition.Tags.AlwaysTrue)
        {
            return capConditionAst(false, a);
        }
        // Only the top level is flattened; an And nested inside an Or operand is left as it is.
        if ((a.Tag == CoilCondition.Tags.And) && (b.Tag == CoilCondition.Tags.And))
        {
            CoilCondition[] xs2 = ((CoilCondition.And)b)._operands;
            CoilCondition[] xs1 = ((CoilCondition.And)a)._operands;
            return capConditionAst(false, CoilCondition.NewAnd(Microsoft.FSharp.Collections.ArrayModule.Append(xs1, xs2)));
        }
        else if (a.Tag == CoilCondition.Tags.And)
        {
            CoilCondition[] xs1 = ((CoilCondition.And)a)._operands;
            return capConditionAst(false, CoilCondition.NewAnd(Microsoft.FSharp.Collections.ArrayModule.Append(xs1, new CoilCondition[] { b })));
        }
        else if (b.Tag == CoilCondition.Tags.And)
        {
            CoilCondition[] xs2 = ((CoilCondition.And)b)._operands;
            return capConditionAst(false, CoilCondition.NewAnd(Microsoft.FSharp.Collections.ArrayModule.Append(new CoilCondition[] { a }, xs2)));
        }
        else
        {
            // Neither side is an And, so a fresh two-operand And is built, e.g. Var a with NegVar
            // b gives And[Var a, NegVar b].
            return capConditionAst(false, CoilCondition.NewAnd(new CoilCondition[] { a, b }));
        }
    }

    /// <summary>
    /// Mirror of mkBoundedAnd for OR: AlwaysTrue absorbs and is returned directly, AlwaysFalse is
    /// the identity, Or operand arrays are spliced one level deep, and the result goes through
    /// capConditionAst with isOr true. Example: Or[a,b] with Var c gives Or[a,b,c]; AlwaysFalse
    /// with x gives x passed through capConditionAst.
    /// </summary>
    internal static CoilCondition mkBoundedOr(CoilCondition a, CoilCondition b)
    {
        // AlwaysTrue wins over AlwaysFalse when both sides are constants.
        if (a.Tag == CoilCondition.Tags.AlwaysTrue || b.Tag == CoilCondition.Tags.AlwaysTrue)
        {
            return CoilCondition.AlwaysTrue;
        }
        if (a.Tag == CoilCondition.Tags.AlwaysFalse)
        {
            return capConditionAst(true, b);
        }
        if (b.Tag == CoilCondition.Tags.AlwaysFalse)
        {
            return capConditionAst(true, a);
        }
        // Both sides are Or nodes: their operand arrays are concatenated, a's operands first.
        if ((a.Tag == CoilCondition.Tags.Or) && (b.Tag == CoilCondition.Tags.Or))
        {
            CoilCondition[] xs2 = ((CoilCondition.Or)b)._operands;
            CoilCondition[] xs1 = ((CoilCondition.Or)a)._operands;
            return capConditionAst(true, CoilCondition.NewOr(Microsoft.FSharp.Collections.ArrayModule.Append(xs1, xs2)));
        }
        else if (a.Tag == CoilCondition.Tags.Or)
        {
            CoilCondition[] xs1 = ((CoilCondition.Or)a)._operands;
            return capConditionAst(true, CoilCondition.NewOr(Microsoft.FSharp.Collections.ArrayModule.Append(xs1, new CoilCondition[] { b })));
        }
        else if (b.Tag == CoilCondition.Tags.Or)
        {
            CoilCondition[] xs2 = ((CoilCondition.Or)b)._operands;
            return capConditionAst(true, CoilCondition.NewOr(Microsoft.FSharp.Collections.ArrayModule.Append(new CoilCondition[] { a }, xs2)));
        }
        else
        {
            return capConditionAst(true, CoilCondition.NewOr(new CoilCondition[] { a, b }));
        }
    }

    /// <summary>
    /// Converts one program unit into (unit name, rungs) by walking its instructions once, in
    /// order. condStack is the rung's condition stack (head is the top), valueStack holds
    /// conditions saved by MPUSH for later branches, and pendingComment carries the latest CMT text
    /// until a coil consumes it. Coil instructions pop a condition and emit a CoilRung; combine
    /// instructions pop, merge and push; unrecognised opcodes are sorted into silent skips, data
    /// ops, function-block text rungs or unknown ops, warning once per key in seenOps. Warnings are
    /// appended to the caller's list and seenOps is updated in place.
    /// </summary>
    internal static Tuple<string, Rung[]> convertPou(
        ProgramUnitDef pou, HashSet<string> seenOps, List<string> warnings)
    {
        string pouName = pou.name;
        // Each instruction adds at most one rung, so an array as long as the instruction list can
        // never overflow; it is trimmed to count after the loop.
        Rung[] collected = new Rung[pou.instructions.Length];
        int count = 0;
        // Immutable F# list used as a stack: Cons pushes a new head and TailOrNull pops, so
        // earlier values are not modified.
        Microsoft.FSharp.Collections.FSharpList<CoilCondition> condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Empty;
        // null is the F# None for this option type; a null pendingComment means the next coil
        // carries no comment text.
        Microsoft.FSharp.Core.FSharpOption<string> pendingComment = null;
        // Saved branch conditions for MPUSH/MLOAD/MPOP; rung-start markers do not clear it.
        Microsoft.FSharp.Collections.FSharpList<CoilCondition> valueStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Empty;
        var instrs = pou.instructions;
        // Loops while the list is non-empty; an empty instruction list skips the loop and yields
        // an empty rung array.
        while (instrs.TailOrNull != null)
        {
            var ins = instrs.HeadOrDefault;
            // Every case below works on the bare opcode and the negation flag from splitNot, not
            // on ins.op directly.
            var fn = splitNot(ins.op, ins.operands);
            var opnds = fn.Item3;
            var op = fn.Item1;
            bool negOp = fn.Item2;
            // Computed once per instruction from the NOT-stripped operands; the MOVE_BOOL path
            // reads ins.operands instead.
            string firstOp = firstOperand(opnds);
            switch (op)
            {
                // A rung-start marker clears the condition stack and any comment collected so far,
                // so conditions and comments from a previous rung cannot leak into this one.
                case "XGRUNGSTART":
                case "XGSTRUNGSTART":
                    {
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Empty;
                        pendingComment = null;
                        break;
                    }
                // A comment instruction replaces any earlier pending comment; the text is held
                // until the next coil rung uses it.
                case "CMT":
                    {
                        string body;
                        if (opnds.TailOrNull == null)
                        {
                            body = "";
                        }
                        else
                        {
                            // Operands are joined with single spaces, e.g. operands ["Pump",
                            // "start"] give "Pump start".
                            body = Microsoft.FSharp.Core.StringModule.Concat(" ", opnds);
                        }
                        string annotation;
                        annotation = body;
                        Microsoft.FSharp.Core.FSharpOption<string> value;
                        // Empty text is stored as None so a rung does not get an empty comment.
                        if (string.Equals(annotation, ""))
                        {
                            value = null;
                        }
                        else
                        {
                            value = Microsoft.FSharp.Core.FSharpOption<string>.Some(annotation);
                        }
                        pendingComment = value;
                        break;
                    }
                // LOAD starts a new condition block by pushing a variable leaf, NegVar when the
                // instruction was negated.
                case "LOAD":
                case "LD":
                    {
                        // Both branches push the same leaf; they differ only in whether the
                        // pending comment survives.
                        if (condStack.TailOrNull == null)
                        {
                            CoilCondition qq;
                            if (negOp)
                            {
                                qq = CoilCondition.NewNegVar(firstOp);
                            }
                            else
                            {
                                qq = CoilCondition.NewVar(firstOp);
                            }
                            condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(qq, condStack);
                        }
                        else
                        {
                            // Loading onto a non-empty stack opens an inner block within a rung,
                            // and the pending comment is dropped; only a LOAD at the start of an
                            // empty stack keeps it for the coil.
                            pendingComment = null;
                            CoilCondition qq;
                            if (negOp)
                            {
                                qq = CoilCondition.NewNegVar(firstOp);
                            }
                            else
                            {
                                qq = CoilCondition.NewVar(firstOp);
                            }
                            condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(qq, condStack);
                        }
                        break;
                    }
                // AND pops the top block, ANDs the operand's leaf into it with mkBoundedAnd and
                // pushes the result back, so the stack depth stays the same.
                case "AND":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        // Pop step: on a non-empty stack the head is taken and condStack becomes
                        // its tail; otherwise value stays None.
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var qq = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(qq);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        if (tmpValue != null)
                        {
                            Microsoft.FSharp.Core.FSharpOption<CoilCondition> b_;
                            b_ = tmpValue;
                            CoilCondition b_a = b_.Value;
                            var b = b_a;
                            var item = b;
                            CoilCondition b_a2;
                            if (negOp)
                            {
                                b_a2 = CoilCondition.NewNegVar(firstOp);
                            }
                            else
                            {
                                b_a2 = CoilCondition.NewVar(firstOp);
                            }
                            var item2 = b_a2;
                            // Existing block first, new leaf second, e.g. top Var a with "AND NOT
                            // B" gives And[Var a, NegVar B] before capping.
                            CoilCondition qq = mkBoundedAnd(item, item2);
                            condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(qq, condStack);
                        }
                        else
                        {
                            // Empty-stack AND: the key includes the unit name, so this warning
                            // appears once per unit for a shared seenOps, and the leaf is pushed
                            // alone as if it were a LOAD.
                            if (seenOps.Add("AND_UNDERFLOW:" + pouName))
                            {
                                warnings.Add("[LsIlToIrRung] AND 빈 스택 폴백(언더플로) — POU=" + pouName + "(G-42)");
                            }
                            CoilCondition qq;
                            if (negOp)
                            {
                                qq = CoilCondition.NewNegVar(firstOp);
                            }
                            else
                            {
                                qq = CoilCondition.NewVar(firstOp);
                            }
                            condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(qq, condStack);
                        }
                        break;
                    }
                // Same pop-combine-push shape as AND, using mkBoundedOr; on an empty stack it
                // warns once per unit and pushes the leaf alone.
                case "OR":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var qq = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(qq);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        if (tmpValue != null)
                        {
                            Microsoft.FSharp.Core.FSharpOption<CoilCondition> b_;
                            b_ = tmpValue;
                            CoilCondition b_a = b_.Value;
                            var b = b_a;
                            var item = b;
                            CoilCondition b_a2;
                            if (negOp)
                            {
                                b_a2 = CoilCondition.NewNegVar(firstOp);
                            }
                            else
                            {
                                b_a2 = CoilCondition.NewVar(firstOp);
                            }
                            var item2 = b_a2;
                            // Example: top Var a with "OR B" pushes Or[Var a, Var B] before
                            // capping.
                            CoilCondition qq = mkBoundedOr(item, item2);
                            condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(qq, condStack);
                        }
                        else
                        {
                            if (seenOps.Add("OR_UNDERFLOW:" + pouName))
                            {
                                warnings.Add("[LsIlToIrRung] OR 빈 스택 폴백(언더플로) — POU=" + pouName + "(G-42)");
                            }
                            CoilCondition qq;
                            if (negOp)
                            {
                                qq = CoilCondition.NewNegVar(firstOp);
                            }
                            else
                            {
                                qq = CoilCondition.NewVar(firstOp);
                            }
                            condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(qq, condStack);
                        }
                        break;
                    }
                // OUT consumes the top condition and emits a coil rung for the first operand; the
                // popped block is gone, so a second OUT right after reads whatever was below it,
                // or AlwaysTrue.
                case "OUT":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var qq = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(qq);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        CoilCondition leaf;
                        // An empty stack means an unconditional coil, so the rung condition
                        // becomes AlwaysTrue.
                        leaf = ((tmpValue == null) ? CoilCondition.AlwaysTrue : tmpValue.Value);
                        CoilCondition tmp25;
                        // A negated OUT wraps the whole condition in Not, e.g. "OUT NOT Y" with
                        // top Var a gives Not(Var a); with an empty stack it gives
                        // Not(AlwaysTrue).
                        if (negOp)
                        {
                            tmp25 = CoilCondition.NewNot(leaf);
                        }
                        else
                        {
                            tmp25 = leaf;
                        }
                        var condX = tmp25;
                        // The pending comment, if any, is attached to this rung and then cleared
                        // so it is used by exactly one coil.
                        collected[count] = Rung.NewCoilRung(firstOp, condX, pendingComment);
                        count = count + 1;
                        pendingComment = null;
                        break;
                    }
                // SET pops and negates exactly like OUT but marks the rung so a set coil can be
                // told apart from a plain output in the IR.
                case "SET":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var qq = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(qq);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        CoilCondition leaf;
                        leaf = ((tmpValue == null) ? CoilCondition.AlwaysTrue : tmpValue.Value);
                        CoilCondition condX;
                        if (negOp)
                        {
                            condX = CoilCondition.NewNot(leaf);
                        }
                        else
                        {
                            condX = leaf;
                        }
                        Microsoft.FSharp.Core.FSharpOption<string> commentS;
                        // The rung comment is "[SET]" on its own, or "[SET] " followed by the
                        // pending CMT text, e.g. "[SET] Pump start".
                        commentS = pendingComment;
                        string ann;
                        if (commentS != null)
                        {
                            var s = commentS;
                            ann = "[SET] " + s.Value;
                        }
                        else
                        {
                            ann = "[SET]";
                        }
                        Microsoft.FSharp.Core.FSharpOption<string> pendingComment2;
                        pendingComment2 = Microsoft.FSharp.Core.FSharpOption<string>.Some(ann);
                        // The comment is always Some here, even with no pending CMT, so SET rungs
                        // always carry the marker.
                        collected[count] = Rung.NewCoilRung(firstOp, condX, pendingComment2);
                        count = count + 1;
                        pendingComment = null;
                        break;
                    }
                // RST and RESET behave like SET but mark the rung "[RST]", with pending comment
                // text appended after a space when present.
                case "RST":
                case "RESET":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var qq = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(qq);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        CoilCondition leaf;
                        leaf = ((tmpValue == null) ? CoilCondition.AlwaysTrue : tmpValue.Value);
                        CoilCondition condX;
                        if (negOp)
                        {
                            condX = CoilCondition.NewNot(leaf);
                        }
                        else
                        {
                            condX = leaf;
                        }
                        Microsoft.FSharp.Core.FSharpOption<string> commentS;
                        commentS = pendingComment;
                        string ann;
                        if (commentS != null)
                        {
                            var s = commentS;
                            ann = "[RST] " + s.Value;
                        }
                        else
                        {
                            ann = "[RST]";
                        }
                        Microsoft.FSharp.Core.FSharpOption<string> metaS;
                        metaS = Microsoft.FSharp.Core.FSharpOption<string>.Some(ann);
                        collected[count] = Rung.NewCoilRung(firstOp, condX, metaS);
                        count = count + 1;
                        pendingComment = null;
                        break;
                    }
                // AND LOAD merges the two topmost blocks: the top (latest) is popped into value,
                // the one below into value2, and the AND of the older and newer block is pushed.
                case "AND LOAD":
                case "ANDL":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var qq = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(qq);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue2;
                        tmpCatchValue2 = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value2;
                        if (tmpCatchValue2.TailOrNull != null)
                        {
                            var tmp32 = tmpCatchValue2;
                            var restofTuple = tmp32.TailOrNull;
                            CoilCondition a = tmp32.HeadOrDefault;
                            condStack = restofTuple;
                            value2 = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(a);
                        }
                        else
                        {
                            value2 = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue2;
                        tmpValue2 = value2;
                        // With a single block on the stack it is pushed back unchanged; with an
                        // empty stack nothing happens and no warning is given.
                        if (tmpValue != null)
                        {
                            if (tmpValue2 != null)
                            {
                                Microsoft.FSharp.Core.FSharpOption<CoilCondition> a_;
                                a_ = tmpValue;
                                Microsoft.FSharp.Core.FSharpOption<CoilCondition> b_;
                                b_ = tmpValue2;
                                CoilCondition b_a = b_.Value;
                                var item = b_a;
                                CoilCondition a_a;
                                a_a = a_.Value;
                                var item2 = a_a;
                                // Older block first: for LOAD a; AND b; LOAD c; OR d; ANDL the
                                // stack holds Or[c,d] over And[a,b], and mkBoundedAnd splices them
                                // into And[a,b,Or[c,d]] before capping.
                                CoilCondition qq = mkBoundedAnd(item, item2);
                                condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(qq, condStack);
                            }
                            else
                            {
                                Microsoft.FSharp.Core.FSharpOption<CoilCondition> a_;
                                a_ = tmpValue;
                                CoilCondition a_a;
                                a_a = a_.Value;
                                var item = a_a;
                                condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(item, condStack);
                            }
                        }
                        break;
                    }
                // OR LOAD is the OR counterpart of AND LOAD: pop two blocks, push
                // mkBoundedOr(older, newer), or push back a lone block.
                case "OR LOAD":
                case "ORL":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var qq = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(qq);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue2;
                        tmpCatchValue2 = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value2;
                        if (tmpCatchValue2.TailOrNull != null)
                        {
                            var tmp32 = tmpCatchValue2;
                            var restofTuple = tmp32.TailOrNull;
                            CoilCondition a = tmp32.HeadOrDefault;
                            condStack = restofTuple;
                            value2 = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(a);
                        }
                        else
                        {
                            value2 = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue2;
                        tmpValue2 = value2;
                        if (tmpValue != null)
                        {
                            if (tmpValue2 != null)
                            {
                                Microsoft.FSharp.Core.FSharpOption<CoilCondition> a_;
                                a_ = tmpValue;
                                Microsoft.FSharp.Core.FSharpOption<CoilCondition> b_;
                                b_ = tmpValue2;
                                CoilCondition b_a = b_.Value;
                                var item = b_a;
                                CoilCondition a_a;
                                a_a = a_.Value;
                                var item2 = a_a;
                                // Example: LOAD a; LOAD b; ORL leaves one block Or[Var a, Var b]
                                // before capping.
                                CoilCondition qq = mkBoundedOr(item, item2);
                                condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(qq, condStack);
                            }
                            else
                            {
                                Microsoft.FSharp.Core.FSharpOption<CoilCondition> a_;
                                a_ = tmpValue;
                                CoilCondition a_a;
                                a_a = a_.Value;
                                var item = a_a;
                                condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(item, condStack);
                            }
                        }
                        break;
                    }
                // END carries no condition and emits nothing; the loop just continues with any
                // following instruction.
                case "END":
                    {
                        break;
                    }
                // MPUSH copies the current top block onto valueStack without popping it, so the
                // main stack keeps building on it.
                case "MPUSH":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            CoilCondition item = tmp19.HeadOrDefault;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(item);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        CoilCondition tmpCatchValue2;
                        // With an empty condition stack AlwaysTrue is saved, so a later MLOAD or
                        // MPOP still has something to restore.
                        tmpCatchValue2 = ((tmpValue == null) ? CoilCondition.AlwaysTrue : tmpValue.Value);
                        valueStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(tmpCatchValue2, valueStack);
                        break;
                    }
                // MLOAD copies the saved branch condition back onto condStack but leaves it on
                // valueStack for further branches; with nothing saved it does nothing. Example:
                // LOAD a; MPUSH; AND b; OUT Y1; MLOAD; AND c; OUT Y2 makes Y1 depend on a and b,
                // and Y2 on a and c.
                case "MLOAD":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = valueStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            CoilCondition item = tmp19.HeadOrDefault;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(item);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        if (tmpValue != null)
                        {
                            Microsoft.FSharp.Core.FSharpOption<CoilCondition> b_;
                            b_ = tmpValue;
                            CoilCondition b_a = b_.Value;
                            var b = b_a;
                            var x16 = b;
                            condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x16, condStack);
                        }
                        break;
                    }
                // MPOP restores the saved condition like MLOAD but also removes it from
                // valueStack, ending that branch group; with an empty valueStack it does nothing.
                case "MPOP":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = valueStack;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            var item = tmp19.HeadOrDefault;
                            var x16 = item;
                            valueStack = restofTuple;
                            condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x16, condStack);
                        }
                        break;
                    }
                // LOAD_ON pushes an always-true block; like LOAD, it drops the pending comment
                // only when the stack already holds something.
                case "LOAD_ON":
                case "LOAD ON":
                    {
                        if (condStack.TailOrNull != null)
                        {
                            pendingComment = null;
                        }
                        CoilCondition item = CoilCondition.AlwaysTrue;
                        var x16 = item;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x16, condStack);
                        break;
                    }
                // LOADP pushes a rising-edge leaf for its operand; the negated form pushes NegVar
                // of the operand instead of an edge condition.
                case "LOADP":
                case "LDP":
                    {
                        if (condStack.TailOrNull != null)
                        {
                            pendingComment = null;
                        }
                        CoilCondition item;
                        if (negOp)
                        {
                            item = CoilCondition.NewNegVar(firstOp);
                        }
                        else
                        {
                            item = CoilCondition.NewRising(firstOp);
                        }
                        var x16 = item;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x16, condStack);
                        break;
                    }
                // ANDP ANDs a rising-edge leaf into the top block; unlike AND, an empty stack
                // gives no warning and the edge leaf is pushed alone. The negation flag is not
                // read here.
                case "ANDP":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var x16 = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(x16);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpCatchValue2;
                        tmpCatchValue2 = value;
                        CoilCondition item2;
                        if (tmpCatchValue2 != null)
                        {
                            var tmp30 = tmpCatchValue2;
                            var b = tmp30.Value;
                            var x16 = b;
                            var b_ = x16;
                            item2 = mkBoundedAnd(b_, CoilCondition.NewRising(firstOp));
                        }
                        else
                        {
                            item2 = CoilCondition.NewRising(firstOp);
                        }
                        var x162 = item2;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x162, condStack);
                        break;
                    }
                // ORP is the OR counterpart of ANDP, with the same silent empty-stack case; the
                // negation flag is not read here.
                case "ORP":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var x16 = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(x16);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpCatchValue2;
                        tmpCatchValue2 = value;
                        CoilCondition item2;
                        if (tmpCatchValue2 != null)
                        {
                            var tmp30 = tmpCatchValue2;
                            CoilCondition a = tmp30.Value;
                            var x16 = a;
                            var a_ = x16;
                            item2 = mkBoundedOr(a_, CoilCondition.NewRising(firstOp));
                        }
                        else
                        {
                            item2 = CoilCondition.NewRising(firstOp);
                        }
                        var x162 = item2;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x162, condStack);
                        break;
                    }
                // OUTP emits a coil rung from the popped condition like OUT, but it reads no
                // negation flag and adds no marker to the comment.
                case "OUTP":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var x16 = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(x16);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        CoilCondition leaf;
                        // As with OUT, an empty stack makes the coil unconditional.
                        leaf = ((tmpValue == null) ? CoilCondition.AlwaysTrue : tmpValue.Value);
                        collected[count] = Rung.NewCoilRung(firstOp, leaf, pendingComment);
                        count = count + 1;
                        pendingComment = null;
                        break;
                    }
                // R_EDGE starts a new block with a rising-edge leaf of its operand, dropping the
                // pending comment if the stack is non-empty.
                case "R_EDGE":
                    {
                        if (condStack.TailOrNull != null)
                        {
                            pendingComment = null;
                        }
                        CoilCondition item = CoilCondition.NewRising(firstOp);
                        var x16 = item;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x16, condStack);
                        break;
                    }
                // F_EDGE is the falling-edge twin of R_EDGE.
                case "F_EDGE":
                    {
                        if (condStack.TailOrNull != null)
                        {
                            pendingComment = null;
                        }
                        CoilCondition item = CoilCondition.NewFalling(firstOp);
                        var x16 = item;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x16, condStack);
                        break;
                    }
                // NOT inverts the top block in place (pop, wrap in Not, push); on an empty stack
                // it does nothing.
                case "NOT":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var x16 = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(x16);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                        tmpValue = value;
                        if (tmpValue != null)
                        {
                            CoilCondition item = CoilCondition.NewNot(tmpValue.Value);
                            var x16 = item;
                            condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x16, condStack);
                        }
                        break;
                    }
                // LOAD_BR pushes an always-true block, handled the same way as LOAD_ON.
                case "LOAD_BR":
                    {
                        if (condStack.TailOrNull != null)
                        {
                            pendingComment = null;
                        }
                        CoilCondition item = CoilCondition.AlwaysTrue;
                        var x16 = item;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x16, condStack);
                        break;
                    }
                // LOADN starts a block with NegVar of its operand; negation comes from the opcode
                // itself, so negOp is not read.
                case "LOADN":
                case "LDN":
                    {
                        if (condStack.TailOrNull != null)
                        {
                            pendingComment = null;
                        }
                        CoilCondition item = CoilCondition.NewNegVar(firstOp);
                        var x16 = item;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x16, condStack);
                        break;
                    }
                // ANDN ANDs NegVar of the operand into the top block, or pushes it alone on an
                // empty stack without a warning.
                case "ANDN":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var x16 = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(x16);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpCatchValue2;
                        tmpCatchValue2 = value;
                        CoilCondition item2;
                        if (tmpCatchValue2 != null)
                        {
                            var tmp30 = tmpCatchValue2;
                            CoilCondition a = tmp30.Value;
                            var x16 = a;
                            var a_ = x16;
                            item2 = mkBoundedAnd(a_, CoilCondition.NewNegVar(firstOp));
                        }
                        else
                        {
                            item2 = CoilCondition.NewNegVar(firstOp);
                        }
                        var x162 = item2;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x162, condStack);
                        break;
                    }
                // ORN ORs NegVar of the operand into the top block, or pushes it alone on an empty
                // stack without a warning.
                case "ORN":
                    {
                        Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                        tmpCatchValue = condStack;
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                        if (tmpCatchValue.TailOrNull != null)
                        {
                            var tmp19 = tmpCatchValue;
                            var restofTuple = tmp19.TailOrNull;
                            CoilCondition item = tmp19.HeadOrDefault;
                            var x16 = item;
                            condStack = restofTuple;
                            value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(x16);
                        }
                        else
                        {
                            value = null;
                        }
                        Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpCatchValue2;
                        tmpCatchValue2 = value;
                        CoilCondition item2;
                        if (tmpCatchValue2 != null)
                        {
                            var tmp30 = tmpCatchValue2;
                            CoilCondition a = tmp30.Value;
                            var x16 = a;
                            var a_ = x16;
                            item2 = mkBoundedOr(a_, CoilCondition.NewNegVar(firstOp));
                        }
                        else
                        {
                            item2 = CoilCondition.NewNegVar(firstOp);
                        }
                        var x162 = item2;
                        condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(x162, condStack);
                        break;
                    }
                // MOVE_BOOL and NOT_BOOL write the popped condition to their last operand as a
                // coil. NOT_BOOL takes this same path, so its rung is labelled "[MOVE_BOOL]" and
                // its condition is not wrapped in Not.
                case "MOVE_BOOL":
                case "NOT_BOOL":
                    {
                        Microsoft.FSharp.Collections.FSharpList<string> refValue;
                        // Reads the raw operand list from the instruction, not the one returned by
                        // splitNot, so a leading "NOT" operand stays in the list.
                        refValue = ins.operands;
                        string last;
                        if (refValue.TailOrNull == null)
                        {
                            last = "";
                        }
                        else
                        {
                            last = refValue[refValue.Length - 1];
                        }
                        // An empty target or one starting with "^" emits no rung, and the
                        // condition stack is left untouched.
                        if (!(string.Equals(last, "") || last.StartsWith("^")))
                        {
                            Microsoft.FSharp.Collections.FSharpList<CoilCondition> tmpCatchValue;
                            tmpCatchValue = condStack;
                            Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                            if (tmpCatchValue.TailOrNull != null)
                            {
                                var tmp19 = tmpCatchValue;
                                var restofTuple = tmp19.TailOrNull;
                                CoilCondition item = tmp19.HeadOrDefault;
                                var qq = item;
                                condStack = restofTuple;
                                value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(qq);
                            }
                            else
                            {
                                value = null;
                            }
                            Microsoft.FSharp.Core.FSharpOption<CoilCondition> tmpValue;
                            tmpValue = value;
                            CoilCondition leaf;
                            leaf = ((tmpValue == null) ? CoilCondition.AlwaysTrue : tmpValue.Value);
                            string ann;
                            // Comment lists every raw operand joined by ", ", e.g. operands [X1,
                            // Y1] give "[MOVE_BOOL] X1, Y1"; the pending CMT text is neither used
                            // nor cleared.
                            ann = "[MOVE_BOOL] " + Microsoft.FSharp.Core.StringModule.Concat(", ", refValue);
                            Microsoft.FSharp.Core.FSharpOption<string> pendingComment2;
                            pendingComment2 = Microsoft.FSharp.Core.FSharpOption<string>.Some(ann);
                            // count advances only when a rung is written, keeping collected dense
                            // from index 0.
                            collected[count] = Rung.NewCoilRung(last, leaf, pendingComment2);
                            count = count + 1;
                        }
                        break;
                    }
                // Fallback for opcodes with no case of their own. The checks run in a fixed order:
                // control skip, comparison, data op, function block, and finally unknown, and the
                // first match decides.
                default:
                    {
                        // Control-flow and remark opcodes leave the stacks unchanged and produce
                        // no warning.
                        if (isControlSkip(op))
                        {
                            break;
                        }
                        bool isCompare;
                        // An opcode starting with LOAD, AND or OR that also contains "=", ">" or
                        // "<" is taken as a comparison contact.
                        if (op.StartsWith("LOAD") || op.StartsWith("AND") || op.StartsWith("OR"))
                        {
                            isCompare = op.Contains("=") || op.Contains(">") || op.Contains("<");
                        }
                        else
                        {
                            isCompare = false;
                        }
                        if (isCompare)
                        {
                            // Comparison contacts are not evaluated: a LOAD-style comparison
                            // pushes AlwaysTrue as a new block, e.g. "LOAD>=" becomes an
                            // always-true block.
                            if (op.StartsWith("LOAD"))
                            {
                                if (condStack.TailOrNull != null)
                                {
                                    pendingComment = null;
                                }
                                CoilCondition item = CoilCondition.AlwaysTrue;
                                condStack = Microsoft.FSharp.Collections.FSharpList<CoilCondition>.Cons(item, condStack);
                            }
                            // AND- and OR-style comparisons are dropped without touching the
                            // stack, so the block they would have narrowed or widened stays as it
                            // was.
                            break;
                        }
                        // Data ops are skipped with one warning per opcode name; the key is the
                        // bare opcode, so with a shared seenOps the warning appears once across
                        // all units, not once per unit.
                        if (isDataOp(op))
                        {
                            if (seenOps.Add(op))
                            {
                                warnings.Add($"[LsIlToIrRung] 데이터op skip(제어무관): {op} (POU={pouName})");
                            }
                            break;
                        }
                        bool isFb;
                        // Any remaining opcode with an underscore, a timer or counter prefix,
                        // exactly "TP", or Hangul in its name is handled as a function-block call.
                        if (op.Contains("_") || op.StartsWith("TON") || op.StartsWith("TOF") || op.StartsWith("CTU") || op.StartsWith("CTD") || op.StartsWith("TMR") || string.Equals(op, "TP") || op.StartsWith("CTR"))
                        {
                            isFb = true;
                        }
                        else
                        {
                            isFb = hasHangul(op);
                        }
                        if (isFb)
                        {
                            // The block's call is kept as text, e.g. op "TON" with operands [T1,
                            // 100] gives "[TON] T1, 100".
                            string text = "[" + op + "] " + Microsoft.FSharp.Core.StringModule.Concat(", ", ins.operands);
                            Microsoft.FSharp.Core.FSharpOption<string> fbComment = Microsoft.FSharp.Core.FSharpOption<string>.Some(text);
                            string coilName;
                            // Coil name is "_fb_" plus the first operand; without one the current
                            // rung index is used, e.g. "_fb_#3" when three rungs were already
                            // written.
                            if (string.Equals(firstOp, ""))
                            {
                                coilName = $"_fb_#{count}";
                            }
                            else
                            {
                                coilName = "_fb_" + firstOp;
                            }
                            Microsoft.FSharp.Core.FSharpOption<CoilCondition> value;
                            // The top condition is only read, not popped, so later coils in the
                            // same rung still see the enabling block.
                            if (condStack.TailOrNull != null)
                            {
                                value = Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(condStack.HeadOrDefault);
                            }
                            else
                            {
                                value = null;
                            }
                            CoilCondition leaf;
                            leaf = ((value == null) ? CoilCondition.AlwaysTrue : value.Value);
                            // The pending CMT text is not used here and stays pending for the next
                            // coil.
                            collected[count] = Rung.NewCoilRung(coilName, leaf, fbComment);
                            count = count + 1;
                            // The function-block rung is written every time; only the warning is
                            // limited to once per opcode name.
                            if (seenOps.Add(op))
                            {
                                warnings.Add($"[LsIlToIrRung] FB op text-emit: {op} (POU={pouName})");
                            }
                            break;
                        }
                        // Anything not matched above produces no rung and one "unrecognised op"
                        // warning per opcode name.
                        if (seenOps.Add(op))
                        {
                            warnings.Add("[LsIlToIrRung] 미인식 op: " + op + " (POU=" + pouName + ")");
                        }
                        break;
                    }
            }
            // Advances to the next instruction; every case ends with break, so each instruction is
            // processed exactly once.
            instrs = instrs.TailOrNull;
        }
        string hang = pouName;
        // The copy length is count, limited to the array size and floored at zero; since count
        // never exceeds the capacity, e.g. 10 instructions with 3 rungs gives a 3-element array,
        // and no rungs gives an empty array.
        int lastIndex = count - 1;
        int capacity = collected.Length;
        int toKey;
        if (lastIndex < capacity)
        {
            toKey = lastIndex;
        }
        else
        {
            toKey = capacity - 1;
        }
        int count2 = toKey + 1;
        int size;
        if (count2 < 0)
        {
            size = 0;
        }
        else
        {
            size = count2;
        }
        // The result holds only the written slots, so no unused null entries from collected reach
        // the caller.
        Rung[] initialized = new Rung[size];
        for (int j = 0; j < size; j++)
        {
            initialized[j] = collected[j];
        }
        // The unit name is returned with its rungs so the caller can keep them paired.
        return new Tuple<string, Rung[]>(hang, initialized);
    }

    /// <summary>
    /// Returns a coil rung's comment option; any other rung kind gives null, the F# None.
    /// </summary>
    public static Microsoft.FSharp.Core.FSharpOption<string> rungCommentTest(Rung rung)
    {
        if (rung is Rung.CoilRung)
        {
            return ((Rung.CoilRung)rung)._comment;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns Some with a coil rung's condition; any other rung kind gives None.
    /// </summary>
    public static Microsoft.FSharp.Core.FSharpOption<CoilCondition> rungCondTest(Rung rung)
    {
        if (rung is Rung.CoilRung)
        {
            var c = (Rung.CoilRung)rung;
            return Microsoft.FSharp.Core.FSharpOption<CoilCondition>.Some(c._cond);
        }
        else
        {
            return null;
        }
    }
}
