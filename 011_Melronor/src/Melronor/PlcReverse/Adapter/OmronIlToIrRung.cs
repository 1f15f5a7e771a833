/*
 * Converts Omron IL instruction lists, one program unit at a time, into IR rungs and a list of
 * warnings. Small helpers classify operand strings, turn TIM/CNT/T/C addresses into one padded
 * form, fold P_ON/P_OFF style constants into fixed conditions, and build And/Or conditions that
 * stay flat instead of nesting. convertProject walks the POU list in order and passes one seenOps
 * set and one warnings list through every convertPou call, so both collect results across the
 * whole project. It also sums per-POU counters, falls back to text rungs for units that gave none,
 * and adds summary warnings at the end. The nested FSharpFunc classes are single-instance
 * predicates and selectors handed to F# collection functions.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.PlcReverse.Ir;
using PinMapping = System.Collections.Generic.Dictionary<string, Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<string, string>>>;
namespace Melronor.PlcReverse.Adapter
{
public static partial class OmronIlToIrRung
{
    /// <summary>
    /// Case-insensitive match on the three spellings of a constant-true operand: P_ON, ON and TRUE.
    /// </summary>
    internal static bool isAlwaysOn(string s)
    {
        if (s.Equals("P_ON", StringComparison.OrdinalIgnoreCase) || s.Equals("ON", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        else
        {
            return s.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Mirror of isAlwaysOn for P_OFF, OFF and FALSE, also case-insensitive.
    /// </summary>
    internal static bool isAlwaysOff(string s)
    {
        if (s.Equals("P_OFF", StringComparison.OrdinalIgnoreCase) || s.Equals("OFF", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        else
        {
            return s.Equals("FALSE", StringComparison.OrdinalIgnoreCase);
        }
    }

    // handle NOT prefix: operands=["NOT","%M0.0"] → negated, addr.
    internal static Tuple<bool, string> extractNegated(FSharpList<string> operands)
    {
        // The "NOT" test is case-sensitive, so "not" is treated as an ordinary address. ["NOT"]
        // alone gives (true, "") and an empty list gives (false, ""); extra elements after the
        // address are ignored.
        FSharpOption<string> option;
        if (operands.TailOrNull != null && string.Equals(operands.HeadOrDefault, "NOT"))
        {
            option = ListModule.TryHead<string>(operands.TailOrNull);
            return new Tuple<bool, string>(true, (option != null) ? option.Value : "");
        }
        else if (operands.TailOrNull != null)
        {
            return new Tuple<bool, string>(false, operands.HeadOrDefault);
        }
        else
        {
            return new Tuple<bool, string>(false, "");
        }
    }

    // 숫자를 4자리로 pad (e.g. "5" → "0005")
    internal static string padNum4(string s)
    {
        // Leading zeros are removed before padding, so "00012" becomes "0012", "000" becomes
        // "0000", and longer values such as "12345" are returned unchanged rather than cut.
        string text = s.TrimStart('0');
        if (text.Length == 0)
        {
            return "0000";
        }
        else
        {
            return text.PadLeft(4, '0');
        }
    }

    // build canonical Omron default-prefix address.
    internal static string canonicalPrefixAddr(string addr)
    {
        // Only a T/C letter followed by at least one character that is all digits is rewritten:
        // "t5" becomes "T0005", while "T", "TA1" and "D100" come back untouched.
        if (addr.Length > 1 && (addr[0] == 'T' || addr[0] == 't' || addr[0] == 'C' || addr[0] == 'c'))
        {
            string digits = addr.Substring(1);
            if (SeqModule.ForAll<char>(DigitCharMatcher.DigitCharMatcherInstance, digits))
            {
                return char.ToUpper(addr[0]).ToString() + padNum4(digits);
            }
        }
        return addr;
    }

    /// <summary>
    /// Maps the long TIM/CNT spellings onto the short T/C form, e.g. "TIM12" becomes "T0012" and
    /// "cnt007" becomes "C0007"; anything else goes through canonicalPrefixAddr.
    /// </summary>
    internal static string normalizeTCAddr(string addr)
    {
        string digits;
        // Length > 3 needs at least one character after the prefix. "TIMX" fails the digit test
        // here and falls through, then canonicalPrefixAddr also leaves it as it is.
        if (addr.Length > 3 && addr.StartsWith("TIM", StringComparison.OrdinalIgnoreCase))
        {
            digits = addr.Substring(3);
            if (SeqModule.ForAll<char>(DigitCharTest.DigitCharTestInstance, digits))
            {
                return "T" + padNum4(digits);
            }
        }
        if (addr.Length > 3 && addr.StartsWith("CNT", StringComparison.OrdinalIgnoreCase))
        {
            digits = addr.Substring(3);
            if (SeqModule.ForAll<char>(DigitCharCheck.DigitCharCheckInstance, digits))
            {
                return "C" + padNum4(digits);
            }
        }
        return canonicalPrefixAddr(addr);
    }

    // P_ON → AlwaysTrue, P_OFF → AlwaysFalse, 그 외 NewVar/NewNegVar 로 분기.
    internal static CoilCondition toContact(bool negated, string addr)
    {
        // Normalization runs before the constant checks, so every Var/NegVar name built below is
        // already in the padded T/C form.
        string text = normalizeTCAddr(addr);
        if (text.Equals("P_ON", StringComparison.OrdinalIgnoreCase) || text.Equals("ON", StringComparison.OrdinalIgnoreCase) || text.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
        {
            // A negated constant is folded: NOT P_ON gives AlwaysFalse rather than a negated
            // variable.
            if (negated)
            {
                return CoilCondition.AlwaysFalse;
            }
            else
            {
                return CoilCondition.AlwaysTrue;
            }
        }
        // Same folding for the always-off spellings: NOT P_OFF gives AlwaysTrue.
        if (text.Equals("P_OFF", StringComparison.OrdinalIgnoreCase) || text.Equals("OFF", StringComparison.OrdinalIgnoreCase) || text.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
        {
            if (negated)
            {
                return CoilCondition.AlwaysTrue;
            }
            else
            {
                return CoilCondition.AlwaysFalse;
            }
        }
        if (negated)
        {
            return CoilCondition.NewNegVar(text);
        }
        else
        {
            return CoilCondition.NewVar(text);
        }
    }

    /// <summary>
    /// Returns a new array one longer than xs with c at the end; xs is not modified, so operand
    /// arrays of existing And/Or nodes stay unchanged.
    /// </summary>
    internal static CoilCondition[] appendOneCoil(CoilCondition[] xs, CoilCondition c)
    {
        int num = xs.Length;
        CoilCondition[] array = ArrayModule.ZeroCreate<CoilCondition>(num + 1);
        Array.Copy(xs, 0, array, 0, num);
        array[num] = c;
        return array;
    }

    /// <summary>
    /// Same as appendOneCoil but puts c at index 0 and shifts xs to start at index 1.
    /// </summary>
    internal static CoilCondition[] prependOneCoil(CoilCondition c, CoilCondition[] xs)
    {
        int num = xs.Length;
        CoilCondition[] array = ArrayModule.ZeroCreate<CoilCondition>(num + 1);
        array[0] = c;
        Array.Copy(xs, 0, array, 1, num);
        return array;
    }

    // merge And/Or trees 평탄화.
    internal static CoilCondition andOf(CoilCondition a, CoilCondition b)
    {
        CoilCondition.And andCoil;
        CoilCondition.And andCoil2;
        CoilCondition[] ca;
        CoilCondition[] ca2;
        int num;
        int num2;
        CoilCondition[] array;
        CoilCondition c;
        // Flattens one level on each side while keeping operand order a then b: And[A,B] with
        // And[C,D] gives And[A,B,C,D], And[A,B] with C gives And[A,B,C], and C with And[A,B] gives
        // And[C,A,B]. Duplicates are kept, and Or nodes inside are not merged.
        if (a.IsAnd)
        {
            andCoil = (CoilCondition.And)a;
            if (b.IsAnd)
            {
                andCoil2 = (CoilCondition.And)b;
                ca = andCoil2._operands;
                ca2 = andCoil._operands;
                num = ca2.Length;
                num2 = ca.Length;
                array = ArrayModule.ZeroCreate<CoilCondition>(num + num2);
                Array.Copy(ca2, 0, array, 0, num);
                Array.Copy(ca, 0, array, num, num2);
                return CoilCondition.NewAnd(array);
            }
            else
            {
                ca = andCoil._operands;
                c = b;
                return CoilCondition.NewAnd(appendOneCoil(ca, c));
            }
        }
        else if (b.IsAnd)
        {
            andCoil = (CoilCondition.And)b;
            ca = andCoil._operands;
            c = a;
            return CoilCondition.NewAnd(prependOneCoil(c, ca));
        }
        else
        {
            c = b;
            CoilCondition coilCondition = a;
            // Neither side is an And, so a fresh two-operand And is built even if a or b is a
            // constant.
            return CoilCondition.NewAnd(new CoilCondition[2] { coilCondition, c });
        }
    }

    /// <summary>
    /// Same flattening rules as andOf, applied to Or nodes, e.g. Or[A,B] with C gives Or[A,B,C].
    /// </summary>
    internal static CoilCondition orOf(CoilCondition a, CoilCondition b)
    {
        CoilCondition.Or orCoil;
        CoilCondition.Or orCoil2;
        CoilCondition[] ca;
        CoilCondition[] ca2;
        int num;
        int num2;
        CoilCondition[] array;
        CoilCondition c;
        if (a.IsOr)
        {
            orCoil = (CoilCondition.Or)a;
            if (b.IsOr)
            {
                orCoil2 = (CoilCondition.Or)b;
                ca = orCoil2._operands;
                ca2 = orCoil._operands;
                num = ca2.Length;
                num2 = ca.Length;
                array = ArrayModule.ZeroCreate<CoilCondition>(num + num2);
                Array.Copy(ca2, 0, array, 0, num);
                Array.Copy(ca, 0, array, num, num2);
                return CoilCondition.NewOr(array);
            }
            else
            {
                ca = orCoil._operands;
                c = b;
                return CoilCondition.NewOr(appendOneCoil(ca, c));
            }
        }
        else if (b.IsOr)
        {
            orCoil = (CoilCondition.Or)b;
            ca = orCoil._operands;
            c = a;
            return CoilCondition.NewOr(prependOneCoil(c, ca));
        }
        else
        {
            c = b;
            CoilCondition coilCondition = a;
            return CoilCondition.NewOr(new CoilCondition[2] { coilCondition, c });
        }
    }

    /// <summary>
    /// True for the function form "NAME(nnn)", e.g. "MOV(021)"; a '(' without a closing ')' at the
    /// end gives false.
    /// </summary>
    internal static bool isFunctionMnemonic(string op)
    {
        if (op.Contains('('))
        {
            return op.EndsWith(")");
        }

        return false;
    }

    /// <summary>
    /// Omron destination 인덱스 결정. known operand 갯수 = 0/1/2/3 + None.
    /// 미매핑 opcode → null (caller 가 정보 손실로 처리).
    /// </summary>
    internal static FSharpOption<int> omronDestIndex(string op)
    {
        // The code is read from the text after the first '(' with trailing ')' removed, so
        // "MOV(021)" and "@MOV(021)" both parse "021" to 21, which maps to Some(1). No '(' or a
        // non-numeric code gives -1 and lands in the default branch.
        int num = op.IndexOf('(');
        int code;
        if (num < 0)
        {
            code = -1;
        }
        else
        {
            string text = op.Substring(num + 1).TrimEnd(')');
            int value;
            if (int.TryParse(text, out value))
            {
                code = value;
            }
            else
            {
                code = -1;
            }
        }
        // The explicit constants are separate from the two ranges below. 450–453 map to 1 while
        // the neighbouring range 454–457 maps to 2, so a code moved between lists changes which
        // operand is taken as the destination.
        switch (code)
        {
            case 11:
            case 13:
            case 14:
            case 25:
            case 26:
            case 27:
            case 28:
            case 29:
            case 73:
            case 74:
            case 75:
            case 222:
            case 223:
            case 530:
            case 531:
            case 532:
            case 533:
            case 562:
            case 590:
            case 591:
            case 592:
            case 593:
            case 614:
            case 637:
            case 735:
            case 820:
            case 821:
                return FSharpOption<int>.Some(0);
            case 21:
            case 22:
            case 23:
            case 24:
            case 58:
            case 59:
            case 67:
            case 71:
            case 72:
            case 80:
            case 84:
            case 86:
            case 140:
            case 141:
            case 160:
            case 161:
            case 162:
            case 450:
            case 451:
            case 452:
            case 453:
            case 498:
            case 499:
            case 650:
            case 664:
            case 667:
            case 698:
                return FSharpOption<int>.Some(1);
            case 16:
            case 17:
            case 30:
            case 31:
            case 32:
            case 33:
            case 34:
            case 35:
            case 36:
            case 37:
            case 54:
            case 55:
            case 56:
            case 57:
            case 62:
            case 64:
            case 65:
            case 66:
            case 68:
            case 69:
            case 70:
            case 76:
            case 77:
            case 78:
            case 81:
            case 82:
            case 83:
            case 85:
            case 184:
            case 185:
            case 190:
            case 470:
            case 471:
            case 473:
            case 474:
            case 476:
            case 477:
            case 486:
            case 487:
            case 610:
            case 611:
            case 612:
            case 613:
            case 652:
            case 653:
            case 656:
            case 660:
            case 663:
            case 665:
            case 692:
            case 695:
            case 881:
            case 885:
                return FSharpOption<int>.Some(2);
            case 181:
            case 654:
            case 657:
            case 658:
                return FSharpOption<int>.Some(3);
            // Range patterns cover whole blocks of codes that all use operand index 2; no constant
            // listed above falls inside these ranges.
            case >= 400 and <= 439:
            case >= 454 and <= 457:
                return FSharpOption<int>.Some(2);
            default:
                return null;
        }
    }

    // 리터럴 패턴: '#' / '&' 로 시작하거나, 숫자로 시작하고 '.' 이 없는 값.
    internal static bool isOmronConstant(string s)
    {
        // Examples: "#100" and "&5" are constants, "100" is a constant, "0.01" is not because the
        // dot marks a bit address, and "D100" and "" are not.
        if (s.Length > 0)
        {
            if (s[0] != '#' && s[0] != '&')
            {
                if (char.IsDigit(s[0]))
                {
                    return !s.Contains('.');
                }
                return false;
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    // mnemonic 이 LD=/AND=/OR= 같은 비교형 접점인가.
    // ">","<","=" 포함 + LD/AND/OR prefix.
    internal static bool isCompareContact(string op)
    {
        // Prefix and operator checks are case-sensitive. "LD>=", "AND<>" and "OR=" match, while a
        // plain "LD" or "AND" does not, since it holds none of > < =.
        if (op.StartsWith("LD") || op.StartsWith("AND") || op.StartsWith("OR"))
        {
            if (!op.Contains(">") && !op.Contains("<"))
            {
                return op.Contains("=");
            }
            return true;
        }
        return false;
    }

    internal static CoilCondition toEdgeContact(bool hasEdge, bool isRising, bool neg, string addr)
    {
        // The plain contact is built first, so constants and T/C normalization behave the same as
        // for toContact.
        CoilCondition coilCondition = toContact(neg, addr);
        if (!hasEdge)
        {
            return coilCondition;
        }
        // Var and NegVar both become Rising/Falling on the bare name; the negation flag is not
        // carried into the edge node.
        if (coilCondition is CoilCondition.NegVar negVar)
        {
            string text2 = negVar._name;
            if (isRising)
            {
                return CoilCondition.NewRising(text2);
            }
            return CoilCondition.NewFalling(text2);
        }
        if (coilCondition is CoilCondition.Var varCoil)
        {
            string text = varCoil._name;
            if (isRising)
            {
                return CoilCondition.NewRising(text);
            }
            return CoilCondition.NewFalling(text);
        }
        // Constant conditions (AlwaysTrue/AlwaysFalse) are returned as they are even when an edge
        // was requested.
        return coilCondition;
    }

    /// <summary>
    /// Any op that does not start with LD or AND is reported as "OR". This is meant for ops that
    /// have already passed isCompareContact.
    /// </summary>
    internal static string compareKind(string op)
    {
        if (op.StartsWith("LD"))
        {
            return "LD";
        }
        if (op.StartsWith("AND"))
        {
            return "AND";
        }
        return "OR";
    }

    internal static bool isIntentionallySkipped(string op)
    {
        // One leading '@' or '%' modifier is removed before matching, so "@JMP(004)" is judged as
        // "JMP(004)".
        string text = ((op.Length != 0 && (op[0] == '@' || op[0] == '%')) ? op.Substring(1) : op);
        // Returns true for exact "END" or "NOP" (case-sensitive), any "END(" prefix, or
        // function-form mnemonics starting with IL, JMP, JME, FOR, NEXT, SBS, SBN, SBR or RET. A
        // bare "JMP" without parentheses is not skipped, and "ILC(003)" is skipped because it
        // starts with IL.
        if (!string.Equals(text, "END") && !string.Equals(text, "NOP") && !text.StartsWith("END(", StringComparison.OrdinalIgnoreCase) && (!isFunctionMnemonic(text) || (!text.StartsWith("IL", StringComparison.OrdinalIgnoreCase) && !text.StartsWith("JMP", StringComparison.OrdinalIgnoreCase) && !text.StartsWith("JME", StringComparison.OrdinalIgnoreCase) && !text.StartsWith("FOR", StringComparison.OrdinalIgnoreCase) && !text.StartsWith("NEXT", StringComparison.OrdinalIgnoreCase) && !text.StartsWith("SBS", StringComparison.OrdinalIgnoreCase) && !text.StartsWith("SBN", StringComparison.OrdinalIgnoreCase) && !text.StartsWith("SBR", StringComparison.OrdinalIgnoreCase) && !text.StartsWith("RET", StringComparison.OrdinalIgnoreCase))))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Adds the POU name in front of the three results of buildRungsFromInstructions; seenOps and
    /// warnings are passed through unchanged so the callee can add to the caller's shared
    /// collections.
    /// </summary>
    public static Tuple<string, FSharpList<Rung>, int, int> convertPou(ProgramUnitDef pou, HashSet<string> seenOps, List<string> warnings)
    {
        Tuple<FSharpList<Rung>, int, int> tuple = buildRungsFromInstructions(pou.instructions, seenOps, warnings);
        return new Tuple<string, FSharpList<Rung>, int, int>(pou.name, tuple.Item1, tuple.Item2, tuple.Item3);
    }

    public static Tuple<Tuple<string, FSharpList<Rung>>[], FSharpList<string>> convertProject(LsplcParseResult plc)
    {
        // Three project-wide counters: the first sums each POU's Item3 (reported as stack
        // underflows), the second sums Item4 (unconditional coils), and the third sums the number
        // of rungs made.
        FSharpRef<int> fSharpRef = new FSharpRef<int>(0);
        FSharpRef<int> fSharpRef2 = new FSharpRef<int>(0);
        FSharpRef<int> fSharpRef3 = new FSharpRef<int>(0);
        HashSet<string> seenOps = new HashSet<string>();
        List<string> list = new List<string>();
        FSharpList<ProgramUnitDef> fSharpList = plc.PouList;
        // Sized for the worst case of one entry per POU, then cut to the count actually filled
        // once the loop ends.
        Tuple<string, FSharpList<Rung>>[] array = ArrayModule.ZeroCreate<Tuple<string, FSharpList<Rung>>>(fSharpList.Length);
        int num = 0;
        FSharpList<ProgramUnitDef> fSharpList2 = fSharpList;
        FSharpList<ProgramUnitDef> tailOrNull = fSharpList2.TailOrNull;
        while (tailOrNull != null)
        {
            ProgramUnitDef headOrDefault = fSharpList2.HeadOrDefault;
            Tuple<string, FSharpList<Rung>, int, int> tuple = convertPou(headOrDefault, seenOps, list);
            int item = tuple.Item3;
            int item2 = tuple.Item4;
            FSharpList<Rung> item3 = tuple.Item2;
            string item4 = tuple.Item1;
            fSharpRef.contents += item;
            fSharpRef2.contents += item2;
            fSharpRef3.contents += item3.Length;
            // True when every instruction in the unit is an intentionally skipped op; an empty
            // instruction list also gives true.
            bool isEmpty = ListModule.ForAll<IlInstruction>(SkippedOpFilter.SkippedOpFilterInstance, headOrDefault.instructions);
            FSharpList<Rung> fSharpList3 = item3;
            FSharpList<Rung> fSharpList5;
            // Text rungs are used only when conversion gave no rungs, the unit has at least one
            // instruction, and at least one of them is not a skipped op. A unit holding only
            // END/NOP therefore stays empty.
            if (fSharpList3.TailOrNull == null && headOrDefault.instructions.TailOrNull != null && !isEmpty)
            {
                FSharpList<Rung> fSharpList4 = toTextRungs(headOrDefault);
                fSharpList5 = fSharpList4;
            }
            else
            {
                fSharpList5 = item3;
            }
            FSharpList<Rung> item5 = fSharpList5;
            // POUs that still have no rungs after the fallback are left out of the result, so
            // output positions do not match POU list positions.
            if (item5.TailOrNull != null)
            {
                array[num] = new Tuple<string, FSharpList<Rung>>(item4, item5);
                num++;
            }
            fSharpList2 = tailOrNull;
            tailOrNull = fSharpList2.TailOrNull;
        }
        // Copies only the filled prefix, e.g. 5 POUs with 2 dropped gives a 3-element array.
        Tuple<string, FSharpList<Rung>>[] item7 = new Tuple<string, FSharpList<Rung>>[num];
        Array.Copy(array, item7, num);
        ListCollector<string> listCollector = default(ListCollector<string>);
        // Per-POU warnings come first, in POU order, followed by the summary lines added below.
        listCollector.AddMany(list);
        if (fSharpRef.contents > 0)
        {
            listCollector.Add(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, int>("Omron AND LD/OR LD stack underflow %P()건 — 해당 rung condition 이 단독 처리됨 (CXT 불완전 export 또는 MACRO 패턴). 발생 빈도 낮음.", new object[1] { fSharpRef.contents }, null)));
        }
        if (fSharpRef2.contents > 0)
        {
            // Percentage of unconditional coils among all rungs, e.g. 3 out of 60 gives 5.0. The
            // zero check avoids dividing by zero when no rungs were made.
            double num9 = ((double)fSharpRef3.contents > 0.0) ? ((double)fSharpRef2.contents / (double)fSharpRef3.contents * 100.0) : 0.0;
            double item8 = num9;
            listCollector.Add(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<int, int, double>>("Omron 무조건 코일 %P()건 / 코일 렁 %P()건 (%P(F1)%%) — LD 없이 OUT 이 도착해 조건이 비었다. 해당 코일은 DS2 모델에서 인과 입력 없는 무조건 ON 노드가 된다. (#7917)", new object[3] { fSharpRef2.contents, fSharpRef3.contents, item8 }, null)));
        }
        FSharpList<string> item9 = listCollector.Close();
        return new Tuple<Tuple<string, FSharpList<Rung>>[], FSharpList<string>>(item7, item9);
    }

    /// <summary>
    /// Public wrapper so tests can reach the internal isIntentionallySkipped.
    /// </summary>
    public static bool isIntentionallySkippedTest(string op)
    {
        return isIntentionallySkipped(op);
    }

    public static bool isAlwaysOffTest(string s)
    {
        return isAlwaysOff(s);
    }

    /// <summary>
    /// Turns an array into an F# list so tests can call extractNegated with plain arrays.
    /// </summary>
    public static Tuple<bool, string> extractNegatedTest(string[] operands)
    {
        FSharpList<string> operands2 = ListModule.OfArray<string>(operands);
        return extractNegated(operands2);
    }

    /// <summary>
    /// Gives Some condition for a CoilRung and None for any other rung kind.
    /// </summary>
    public static FSharpOption<CoilCondition> getRungCondTest(Rung rung)
    {
        if (rung is Rung.CoilRung)
        {
            Rung.CoilRung coilRung = (Rung.CoilRung)rung;
            return new FSharpOption<CoilCondition>(coilRung._cond);
        }
        return null;
    }

    /// <summary>
    /// Non-coil rungs give "" rather than null.
    /// </summary>
    public static string getRungBitTest(Rung rung)
    {
        if (rung is Rung.CoilRung)
        {
            return ((Rung.CoilRung)rung)._bit;
        }
        return "";
    }

    /// <summary>
    /// Returns the coil's comment option as it is; non-coil rungs give None.
    /// </summary>
    public static FSharpOption<string> getRungCommentTest(Rung rung)
    {
        if (rung is Rung.CoilRung)
        {
            return ((Rung.CoilRung)rung)._comment;
        }
        return null;
    }

    /// <summary>
    /// Runs convertProject on a project with no POUs. The loop never runs and all counters stay
    /// zero, so the result is an empty array with an empty warning list.
    /// </summary>
    public static Tuple<Tuple<string, FSharpList<Rung>>[], FSharpList<string>> convertProjectEmptyPousTest()
    {
        LsplcParseResult plc = new LsplcParseResult("Omron", "test", FSharpList<ProgramUnitDef>.Empty, FSharpList<NormalizedTag>.Empty, FSharpList<FujiRung>.Empty, new Dictionary<string, string>(), FSharpList<string>.Empty, 0, new PinMapping(0));
        return convertProject(plc);
    }

    /// <summary>
    /// char.IsDigit predicate used for the TIM digit check in normalizeTCAddr; one shared instance
    /// is reused by every call.
    /// </summary>
    internal sealed class DigitCharTest : FSharpFunc<char, bool>
    {
        internal DigitCharTest()
        {
        }

        public override bool Invoke(char c)
        {
            return char.IsDigit(c);
        }

        internal static readonly DigitCharTest DigitCharTestInstance = new DigitCharTest();
    }

    /// <summary>
    /// Same digit predicate, used for the CNT check in normalizeTCAddr.
    /// </summary>
    internal sealed class DigitCharCheck : FSharpFunc<char, bool>
    {
        internal DigitCharCheck()
        {
        }

        public override bool Invoke(char c)
        {
            return char.IsDigit(c);
        }

        internal static readonly DigitCharCheck DigitCharCheckInstance = new DigitCharCheck();
    }

    /// <summary>
    /// Same digit predicate, used by canonicalPrefixAddr for the T/C digits.
    /// </summary>
    internal sealed class DigitCharMatcher : FSharpFunc<char, bool>
    {
        internal DigitCharMatcher()
        {
        }

        public override bool Invoke(char c)
        {
            return char.IsDigit(c);
        }

        internal static readonly DigitCharMatcher DigitCharMatcherInstance = new DigitCharMatcher();
    }

    /// <summary>
    /// Another char.IsDigit predicate with its own single instance.
    /// </summary>
    internal sealed class DigitCharProbe : FSharpFunc<char, bool>
    {
        internal DigitCharProbe()
        {
        }

        public override bool Invoke(char c)
        {
            return char.IsDigit(c);
        }

        internal static readonly DigitCharProbe DigitCharProbeInstance = new DigitCharProbe();
    }

    /// <summary>
    /// Selector that returns the key of a string-to-int pair.
    /// </summary>
    internal sealed class KeyOfPairSelector : FSharpFunc<KeyValuePair<string, int>, string>
    {
        internal KeyOfPairSelector()
        {
        }

        public override string Invoke(KeyValuePair<string, int> kv)
        {
            return kv.Key;
        }

        internal static readonly KeyOfPairSelector KeyOfPairSelectorInstance = new KeyOfPairSelector();
    }

    /// <summary>
    /// Adapts isIntentionallySkipped to an IlInstruction by testing its op. convertProject uses it
    /// to decide whether a unit has anything worth showing as text rungs.
    /// </summary>
    internal sealed class SkippedOpFilter : FSharpFunc<IlInstruction, bool>
    {
        internal SkippedOpFilter()
        {
        }

        public override bool Invoke(IlInstruction i)
        {
            return isIntentionallySkipped(i.op);
        }

        internal static readonly SkippedOpFilter SkippedOpFilterInstance = new SkippedOpFilter();
    }
}
}
