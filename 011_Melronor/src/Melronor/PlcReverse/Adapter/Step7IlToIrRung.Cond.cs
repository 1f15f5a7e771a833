using System;
using System.Collections.Generic;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Adapter
{
    public static partial class Step7IlToIrRung
    {
        private static CoilCondition AndOf(List<CoilCondition> terms) =>
            terms.Count == 0 ? CoilCondition.AlwaysTrue : terms.Count == 1 ? terms[0] : CoilCondition.NewAnd(terms.ToArray());

        private static CoilCondition RloOf(List<CoilCondition> orGroups, List<CoilCondition> current)
        {
            var groups = new List<CoilCondition>(orGroups);
            if (current.Count > 0)
                groups.Add(AndOf(current));
            return groups.Count == 0 ? CoilCondition.AlwaysTrue : groups.Count == 1 ? groups[0] : CoilCondition.NewOr(groups.ToArray());
        }

        /// <summary>
        /// The result of logic operation (RLO) of one output's logic steps: loads and ANDs build
        /// the current AND group, an O without operand closes it as one OR alternative (AND binds
        /// before O), a parenthesis nests a sub-RLO that joins by its opening kind (A, AN, O, ON;
        /// X joins as AND), NOT negates the RLO so far, SET/CLR replace it by a constant and FP/FN
        /// turn it into a rising/falling edge of a single contact.
        /// </summary>
        internal static CoilCondition buildCond(RlOp[] ops)
        {
            var stack = new Stack<Tuple<List<CoilCondition>, List<CoilCondition>, string>>();
            var orGroups = new List<CoilCondition>();
            var current = new List<CoilCondition>();
            foreach (RlOp op in ops)
            {
                switch (op)
                {
                    case RlOp.LoadVar v:
                        current.Add(CoilCondition.NewVar(v.item));
                        break;
                    case RlOp.LoadNeg n:
                        current.Add(CoilCondition.NewNegVar(n.item));
                        break;
                    case RlOp.OpenParen p:
                        stack.Push(Tuple.Create(orGroups, current, p.item));
                        orGroups = new List<CoilCondition>();
                        current = new List<CoilCondition>();
                        break;
                    case RlOp.SetRlo s:
                        orGroups = new List<CoilCondition>();
                        current = new List<CoilCondition> { s.item ? CoilCondition.AlwaysTrue : CoilCondition.AlwaysFalse };
                        break;
                    case RlOp.EdgeMark e:
                    {
                        CoilCondition rlo = RloOf(orGroups, current);
                        CoilCondition edge = rlo is CoilCondition.Var x ? (e.item ? CoilCondition.NewRising(x._name) : CoilCondition.NewFalling(x._name)) : rlo;
                        orGroups = new List<CoilCondition>();
                        current = new List<CoilCondition> { edge };
                        break;
                    }
                    default:
                        if (op.Tag == 3)
                        {
                            if (current.Count > 0)
                                orGroups.Add(AndOf(current));
                            current = new List<CoilCondition>();
                        }
                        else if (op.Tag == 5 && stack.Count > 0)
                        {
                            CoilCondition inner = RloOf(orGroups, current);
                            Tuple<List<CoilCondition>, List<CoilCondition>, string> frame = stack.Pop();
                            orGroups = frame.Item1;
                            current = frame.Item2;
                            string kind = frame.Item3;
                            if (kind == "AN" || kind == "ON")
                                inner = CoilCondition.NewNot(inner);
                            if (kind == "O" || kind == "ON")
                            {
                                if (current.Count > 0)
                                    orGroups.Add(AndOf(current));
                                current = new List<CoilCondition>();
                            }
                            current.Add(inner);
                        }
                        else if (op.Tag == 6)
                        {
                            CoilCondition rlo = RloOf(orGroups, current);
                            orGroups = new List<CoilCondition>();
                            current = new List<CoilCondition> { CoilCondition.NewNot(rlo) };
                        }
                        break;
                }
            }
            return RloOf(orGroups, current);
        }
    }
}
