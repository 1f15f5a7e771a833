using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Adapter;

public static partial class AbIlToIrRung
{
    // ============================================================
    //  Vocabulary predicates
    // ============================================================

    /// <summary>Contact-emitting rockwell-il opcodes (bool consumers).</summary>
    internal static bool isContact(string op)
    {
        bool result;
        // XIC and XIO examine a bit, while ONS and OSF detect edges. All four feed the rung's
        // condition stack rather than ending it.
        if (op != "XIC")
        {
            if (op != "XIO")
            {
                if (op != "ONS")
                {
                    result = op == "OSF";
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }
        }
        else
        {
            result = true;
        }
        return result;
    }

    internal static bool isCoil(string op)
    {
        bool result;
        // These three opcodes end a rung by driving a bit. Any other opcode is not a coil here.
        if (op != "OTE")
        {
            if (op != "OTL")
            {
                result = op == "OTU";
            }
            else
            {
                result = true;
            }
        }
        else
        {
            result = true;
        }
        return result;
    }

    /// Implicit suffix for instruction that appear with a bare timer/counter operand.
    /// Defaults to `.DN`; keeps an explicit `.ACC`/`.PRE` operand intact.
    internal static string doneBitOf(string tag)
    {
        string result;
        // Null or empty is passed back unchanged, so no bare ".DN" tag is ever produced.
        if (string.IsNullOrEmpty(tag))
        {
            result = tag;
        }
        else if (tag.IndexOf('.') >= 0)
        {
            result = tag;
        }
        else
        {
            result = tag + ".DN";
        }
        return result;
    }

    /// For an AB arithmetic instruction, the 0-based index of the destination
    /// operand, or `None` if we don't recognize the opcode.
    internal static FSharpOption<int> abDestIndex(string op)
    {
        FSharpOption<int> result;
        // Three-operand forms write their destination in the third slot, for example ADD src A,
        // src B, dest.
        if (op == "ADD" || op == "SUB" || op == "MUL" || op == "DIV" || op == "MOD" || op == "XPY"
            || op == "AND" || op == "OR" || op == "XOR" || op == "BAND" || op == "BOR" || op == "BXOR"
            || op == "MVM" || op == "BTD")
        {
            result = FSharpOption<int>.Some(2);
        }
        else if (op == "COP" || op == "CPS" || op == "FLL" || op == "SQR"
            || op == "NEG" || op == "NOT" || op == "TOD" || op == "FRD" || op == "DEG" || op == "RAD"
            || op == "SIN" || op == "COS" || op == "TAN" || op == "LN" || op == "LOG")
        {
            result = FSharpOption<int>.Some(1);
        }
        else if (op == "CLR")
        {
            // CLR takes only the destination, so the index is 0.
            result = FSharpOption<int>.Some(0);
        }
        else
        {
            // A null FSharpOption is F# None. Callers treat the opcode as having no known
            // destination.
            result = null;
        }
        return result;
    }

    /// AB numeric literal — starts with a digit or a sign. Used to tell a
    /// literal addend apart from a tag name in ADD/SUB ambiguity rvelteria.
    internal static bool isAbLiteral(string s)
    {
        bool result;
        if (s.Length > 0)
        {
            // SAFETY: guarded by Length > 0 check above
            if (!char.IsDigit(s[0]) && s[0] != '-')
            {
                // A leading sign counts as a literal, so "-5" and "+5" are literals, but ".5" is
                // read as a tag.
                result = s[0] == '+';
            }
            else
            {
                result = true;
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    // ============================================================
    //  Conversion
    // ============================================================

    /// <summary>
    /// Map a contact opcode + operand to a coil condition. None for non-contact
    /// ops.
    /// </summary>
    internal static FSharpOption<CoilCondition> toCondition(string op, string tag)
    {
        FSharpOption<CoilCondition> result;
        if (op != "XIC")
        {
            // These branches mirror isContact, so any opcode for which isContact is true gets a
            // condition here.
            if (op != "XIO")
            {
                if (op != "ONS")
                {
                    if (op == "OSF")
                    {
                        result = FSharpOption<CoilCondition>.Some(CoilCondition.NewFalling(tag));
                    }
                    else
                    {
                        result = null;
                    }
                }
                else
                {
                    result = FSharpOption<CoilCondition>.Some(CoilCondition.NewRising(tag));
                }
            }
            else
            {
                result = FSharpOption<CoilCondition>.Some(CoilCondition.NewNegVar(tag));
            }
        }
        else
        {
            result = FSharpOption<CoilCondition>.Some(CoilCondition.NewVar(tag));
        }
        return result;
    }

    /// <summary>Concat the stack frames bottom-up into a single conjunction.</summary>
    internal static CoilCondition snapshotCondition(Stack<List<CoilCondition>> seriesStack)
    {
        var frames = seriesStack.ToArray();
        int total = 0;
        for (int frameIndex = 0; frameIndex < frames.Length; frameIndex++)
        {
            // Checked addition throws on overflow instead of wrapping to a negative size.
            total = checked(total + frames[frameIndex].Count);
        }
        CoilCondition[] items = ArrayModule.ZeroCreate<CoilCondition>(total);
        int count = 0;
        // Stack.ToArray lists the top frame first, so walking backwards puts the bottom
        // (outermost) frame's conditions first in the conjunction.
        for (int frameIndex = frames.Length - 1; frameIndex >= 0; frameIndex--)
        {
            foreach (CoilCondition item in frames[frameIndex])
            {
                items[count] = item;
                count++;
            }
        }
        CoilCondition result;
        switch (count)
        {
            // An empty stack means no contacts precede the coil, so the coil is unconditional.
            case 0:
                result = CoilCondition.AlwaysTrue;
                break;
            // A single condition is returned as is rather than wrapped in a one-element And.
            case 1:
                result = items[0];
                break;
            default:
                {
                    // Clamps the copy to the filled prefix. Here count always equals items.Length,
                    // so the whole array is copied.
                    int last = count - 1 < items.Length ? count - 1 : items.Length - 1;
                    int length = last + 1 < 0 ? 0 : last + 1;
                    CoilCondition[] conjuncts = new CoilCondition[length];
                    for (int i = 0; i < length; i++)
                    {
                        conjuncts[i] = items[i];
                    }
                    result = CoilCondition.NewAnd(conjuncts);
                    break;
                }
        }
        return result;
    }

    /// <summary>
    /// Convert one POU. For each top-level instruction group (= one rung per
    /// AB Rule of 1), drive the conditions-stack algorithm and emit a list of
    /// IR rungs.
    /// </summary>
    internal static Tuple<string, Rung[]> convertPou(ProgramUnitDef pou, HashSet<string> seenOps, List<string> warnings)
    {
        SortedDictionary<int, List<IlInstruction>> groups = new SortedDictionary<int, List<IlInstruction>>();
        // The loop stops while TailOrNull is non-null, so the empty list's terminal node is never
        // read as an instruction.
        for (FSharpList<IlInstruction> node = pou.instructions; node.TailOrNull is not null; node = node.TailOrNull)
        {
            var instruction = node.HeadOrDefault;
            int rungNumber = instruction.rung;
            List<IlInstruction> value = null;
            // Instructions are grouped by rung number. SortedDictionary makes rungs come out in
            // ascending number order, even when the source lists them out of order.
            if (!groups.TryGetValue(rungNumber, out value))
            {
                value = new List<IlInstruction>(8);
                groups[rungNumber] = value;
            }
            value.Add(instruction);
        }
        // Sized on the assumption that a group yields no more rungs than it has instructions. A
        // group that emits more would overrun this array.
        Rung[] collected = new Rung[pou.instructions.Length];
        int count = 0;
        foreach (var group in groups)
        {
            Rung[] built = buildRungsFromGroup(group.Value, seenOps, warnings);
            for (int i = 0; i < built.Length; i++)
            {
                collected[count] = built[i];
                count++;
            }
        }
        string name = pou.name;
        // Trims the oversized buffer to the rungs actually built. For example, 5 instructions
        // yielding 2 rungs gives a 2-element result, and 0 rungs gives an empty array.
        int last = count - 1 < collected.Length ? count - 1 : collected.Length - 1;
        int length = last + 1 < 0 ? 0 : last + 1;
        Rung[] rungs = new Rung[length];
        for (int j = 0; j < length; j++)
        {
            rungs[j] = collected[j];
        }
        return new Tuple<string, Rung[]>(name, rungs);
    }

    // ----------------------------------------------------------
    //  Test-only accessors (pure getters; no I/O, no mutation).
    // ----------------------------------------------------------

    /// <summary>Test accessor — returns the bit-var of a CoilRung, or "" otherwise.</summary>
    public static string getRungBitTest(Rung rung)
    {
        if (rung is Rung.CoilRung coilRung)
        {
            return coilRung._bit;
        }
        // An empty string stands for a rung that is not a CoilRung.
        return "";
    }

    /// <summary>Test accessor — returns the comment of a CoilRung, if any.</summary>
    public static FSharpOption<string> getRungCommentTest(Rung rung)
    {
        if (rung is Rung.CoilRung coilRung)
        {
            return coilRung._comment;
        }
        // Null here is F# None for non-coil rungs.
        return null;
    }

    /// <summary>Test accessor — returns the condition of a CoilRung, if any.</summary>
    public static FSharpOption<CoilCondition> getRungCondTest(Rung rung)
    {
        if (rung is Rung.CoilRung coilRung)
        {
            CoilCondition cond = coilRung._cond;
            return FSharpOption<CoilCondition>.Some(cond);
        }
        return null;
    }
}
