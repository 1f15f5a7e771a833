using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class PlcProgram
    {
        /// <summary>
        /// Returns the expression token at ep and moves past it. The closing "&lt;EOF&gt;" is never
        /// passed, so reading at the end keeps returning it.
        /// </summary>
        internal static string NextExpressionToken(List<string> eToks, FSharpRef<int> ep, Unit unitVar)
        {
            string tok = eToks[ep.contents];
            if (!string.Equals(tok, "<EOF>"))
            {
                ep.contents = ep.contents + 1;
            }
            return tok;
        }

        /// <summary>
        /// Returns the statement token at pos and moves past it. The closing "&lt;END&gt;" is never
        /// passed, so reading at the end keeps returning it.
        /// </summary>
        internal static Token NextToken(List<Token> tokens, FSharpRef<int> pos, Unit unitVar)
        {
            Token tok = tokens[pos.contents];
            if (!string.Equals(tok.TokenText, "<END>"))
            {
                pos.contents = pos.contents + 1;
            }
            return tok;
        }

        /// <summary>
        /// Appends one instruction, numbered by its position and labelled with the stage its line
        /// falls in. A program may hold at most instructionLimit instructions.
        /// </summary>
        internal static void EmitInstruction(int instructionLimit, FSharpList<Tuple<int, string>> stages, int[] lineOffsets, List<Instruction> instructions, string target, ScalarExpression expr, FSharpOption<ScalarExpression> guard, string kind, int line)
        {
            if (instructions.Count >= instructionLimit)
            {
                ThrowUnsupported<Unit>("Program exceeds the instruction budget");
            }
            instructions.Add(new Instruction(instructions.Count, ResolveStageName(stages, lineOffsets, line), target, expr, guard, kind, line));
        }

        /// <summary>The guard of a nested body: the parent guard AND this arm's flag.</summary>
        internal static ScalarExpression CombineGuard(FSharpOption<ScalarExpression> parent, ScalarExpression condition)
        {
            return parent == null ? condition : ScalarExpression.NewScalarBinary("and", parent.Value, condition);
        }

        /// <summary>Folds NOT flag into the guard, so an arm runs only when no earlier arm fired.</summary>
        [Serializable]
        internal sealed class BranchGuardFolder : OptimizedClosures.FSharpFunc<FSharpOption<ScalarExpression>, ScalarExpression, FSharpOption<ScalarExpression>>
        {
            public override FSharpOption<ScalarExpression> Invoke(FSharpOption<ScalarExpression> guard, ScalarExpression flag)
            {
                return FSharpOption<ScalarExpression>.Some(CombineGuard(guard, ScalarExpression.NewScalarUnary("not", flag)));
            }

            internal static readonly BranchGuardFolder Instance = new BranchGuardFolder();
        }

        [Serializable]
        internal sealed class SymbolNameMatcher : FSharpFunc<Variable, bool>
        {
            public Token token;

            internal SymbolNameMatcher(Token token)
            {
                this.token = token;
            }

            public override bool Invoke(Variable v)
            {
                return string.Equals(v.variableName, token.TokenText);
            }
        }

        /// <summary>A stage that starts at or before the offset.</summary>
        [Serializable]
        internal sealed class IndexLimitCheck : FSharpFunc<Tuple<int, string>, bool>
        {
            public int offset;

            internal IndexLimitCheck(int offset)
            {
                this.offset = offset;
            }

            public override bool Invoke(Tuple<int, string> stage)
            {
                return stage.Item1 <= offset;
            }
        }

        /// <summary>
        /// Evaluates an expression against the scan state. Integer arithmetic is checked, and
        /// REAL/LREAL results go through the finite-value checks.
        /// </summary>
        internal static ScalarValue EvaluateExpression(FSharpRef<FSharpMap<string, ScalarValue>> state, ScalarExpression e)
        {
            switch (e)
            {
                case ScalarExpression.ScalarLiteral lit:
                    return lit.Item;
                case ScalarExpression.ScalarReference r:
                    return ReadState(state, r.Item);
                case ScalarExpression.ScalarBoundReference br:
                    return ReadState(state, br.Item1);
                case ScalarExpression.ScalarUnary u:
                    return EvaluateUnary(u.Item1, EvaluateExpression(state, u.Item2));
                case ScalarExpression.ScalarBinary b:
                    return EvaluateBinary(b.Item1, EvaluateExpression(state, b.Item2), EvaluateExpression(state, b.Item3));
                default:
                    return ThrowUnsupported<ScalarValue>("TYPED_INPUT_UNSUPPORTED: Unsupported expression");
            }
        }

        internal static ScalarValue ReadState(FSharpRef<FSharpMap<string, ScalarValue>> state, string name)
        {
            FSharpOption<ScalarValue> v = MapModule.TryFind(name, state.contents);
            return v != null ? v.Value : ThrowUnsupported<ScalarValue>("TYPED_INPUT_UNBOUND: " + name);
        }

        internal static ScalarValue EvaluateUnary(string op, ScalarValue v)
        {
            switch (op)
            {
                case "not" when v is ScalarValue.BooleanValue bv:
                    return ScalarValue.NewBooleanValue(!bv.Item);
                case "+":
                    return v;
                case "-" when v is ScalarValue.IntegerValue iv:
                    return iv.Item == int.MinValue ? ThrowUnsupported<ScalarValue>("TYPED_INPUT_RANGE: Integer overflow") : ScalarValue.NewIntegerValue(-iv.Item);
                case "-" when v is ScalarValue.RealValue rv:
                    return CheckedRealValue(-rv.Item);
                case "-" when v is ScalarValue.LRealValue lv:
                    return CheckedLRealValue(-lv.Item);
                case "ABS" when v is ScalarValue.IntegerValue iv:
                    return iv.Item == int.MinValue ? ThrowUnsupported<ScalarValue>("TYPED_INPUT_RANGE: Integer overflow") : ScalarValue.NewIntegerValue(Math.Abs(iv.Item));
                case "ABS" when v is ScalarValue.RealValue rv:
                    return ScalarValue.NewRealValue(Math.Abs(rv.Item));
                case "ABS" when v is ScalarValue.LRealValue lv:
                    return ScalarValue.NewLRealValue(Math.Abs(lv.Item));
                case "REAL_TO_LREAL" when v is ScalarValue.RealValue rv:
                    return ScalarValue.NewLRealValue((double)rv.Item);
                default:
                    return ThrowUnsupported<ScalarValue>("TYPED_INPUT_TYPE: Operator " + op + " does not apply to its operand");
            }
        }

        internal static ScalarValue EvaluateBinary(string op, ScalarValue l, ScalarValue r)
        {
            if (l is ScalarValue.BooleanValue lb && r is ScalarValue.BooleanValue rb)
            {
                switch (op)
                {
                    case "and": return ScalarValue.NewBooleanValue(lb.Item && rb.Item);
                    case "or": return ScalarValue.NewBooleanValue(lb.Item || rb.Item);
                    case "==": return ScalarValue.NewBooleanValue(lb.Item == rb.Item);
                    case "!=": return ScalarValue.NewBooleanValue(lb.Item != rb.Item);
                }
            }
            else if (l is ScalarValue.IntegerValue li && r is ScalarValue.IntegerValue ri)
            {
                long a = li.Item;
                long b = ri.Item;
                switch (op)
                {
                    case "+": return CheckedInteger(a + b);
                    case "-": return CheckedInteger(a - b);
                    case "*": return CheckedInteger(a * b);
                    case "/": return b == 0 ? ThrowUnsupported<ScalarValue>("TYPED_INPUT_DIVIDE_BY_ZERO: Division by zero") : CheckedInteger(a / b);
                    case "%": return b == 0 ? ThrowUnsupported<ScalarValue>("TYPED_INPUT_DIVIDE_BY_ZERO: Modulo by zero") : ScalarValue.NewIntegerValue((int)(a % b));
                }
                return CompareValues(op, a.CompareTo(b));
            }
            else if (l is ScalarValue.RealValue lr && r is ScalarValue.RealValue rr)
            {
                float a = lr.Item;
                float b = rr.Item;
                switch (op)
                {
                    case "+": return RealArithmeticValue(a, b, a + b);
                    case "-": return RealArithmeticValue(a, b, a - b);
                    case "*": return RealArithmeticValue(a, b, a * b);
                    case "/": return RealArithmeticValue(a, b, a / b);
                    case "==": return ScalarValue.NewBooleanValue(a == b);
                    case "!=": return ScalarValue.NewBooleanValue(a != b);
                    case "<": return ScalarValue.NewBooleanValue(a < b);
                    case "<=": return ScalarValue.NewBooleanValue(a <= b);
                    case ">": return ScalarValue.NewBooleanValue(a > b);
                    case ">=": return ScalarValue.NewBooleanValue(a >= b);
                }
            }
            else if (l is ScalarValue.LRealValue ld && r is ScalarValue.LRealValue rd)
            {
                double a = ld.Item;
                double b = rd.Item;
                switch (op)
                {
                    case "+": return LRealArithmeticValue(a, b, a + b);
                    case "-": return LRealArithmeticValue(a, b, a - b);
                    case "*": return LRealArithmeticValue(a, b, a * b);
                    case "/": return LRealArithmeticValue(a, b, a / b);
                    case "==": return ScalarValue.NewBooleanValue(a == b);
                    case "!=": return ScalarValue.NewBooleanValue(a != b);
                    case "<": return ScalarValue.NewBooleanValue(a < b);
                    case "<=": return ScalarValue.NewBooleanValue(a <= b);
                    case ">": return ScalarValue.NewBooleanValue(a > b);
                    case ">=": return ScalarValue.NewBooleanValue(a >= b);
                }
            }
            return ThrowUnsupported<ScalarValue>("TYPED_INPUT_TYPE: Operator " + op + " does not apply to its operands");
        }

        internal static ScalarValue CheckedInteger(long v)
        {
            return v < int.MinValue || v > int.MaxValue ? ThrowUnsupported<ScalarValue>("TYPED_INPUT_RANGE: Integer overflow") : ScalarValue.NewIntegerValue((int)v);
        }

        internal static ScalarValue CompareValues(string op, int c)
        {
            switch (op)
            {
                case "==": return ScalarValue.NewBooleanValue(c == 0);
                case "!=": return ScalarValue.NewBooleanValue(c != 0);
                case "<": return ScalarValue.NewBooleanValue(c < 0);
                case "<=": return ScalarValue.NewBooleanValue(c <= 0);
                case ">": return ScalarValue.NewBooleanValue(c > 0);
                case ">=": return ScalarValue.NewBooleanValue(c >= 0);
                default: return ThrowUnsupported<ScalarValue>("TYPED_INPUT_TYPE: Operator " + op + " does not apply to its operands");
            }
        }
    }
}
