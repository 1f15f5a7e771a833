/*
 * Turns parsed Step 7 statement-list instructions into coil rungs. convertPou walks one program
 * unit and buffers every non-output instruction until an output opcode (=, S, R, timer or counter)
 * appears. It then passes the buffer through toLogicOps, which produces a flat RlOp token
 * sequence, and through buildCond, which builds a CoilCondition, and emits one coil rung per
 * output. Instructions still buffered at the end become raw text rungs. Unrecognized opcodes raise
 * one warning each through a HashSet and warning list shared by the caller. RlOp is a tagged token
 * type whose equality, ordering and hashing are delegated to the static helpers further down, and
 * the public *Test helpers expose single steps of this path.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.PlcReverse.Ir;
using Patterns;

namespace Melronor.PlcReverse.Adapter
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class Step7IlToIrRung
    {
        /// <summary>
        /// Each read builds a new array. Trim uses it to strip spaces, tabs and semicolons from
        /// both ends of an operand, so "M0.1;" becomes "M0.1".
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static char[] s_trimChars => new char[] { ' ', '\t', ';' };

        /// <summary>
        /// Logic tokens with case numbers 0 to 8 held in _tag. Cases that carry a payload are
        /// nested subclasses, while And, Or, CloseParen and NotInvert are shared payload-free
        /// instances. Equality, ordering and hashing look at the tag first and then at the payload.
        /// </summary>
        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
        internal class RlOp : IEquatable<RlOp>, IStructuralEquatable, IComparable<RlOp>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Orders tokens of different cases by tag difference, so renumbering the cases changes
            /// how RlOp values sort.
            /// </summary>
            internal readonly int _tag;

            internal RlOp(int _tag)
            {
                this._tag = _tag;
            }

            internal int Tag
            {
                get
                {
                    return _tag;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            internal static RlOp NewLoadVar(string item)
            {
                return new LoadVar(item);
            }

            internal bool IsLoadVar
            {
                get
                {
                    return Tag == 0;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            internal static RlOp NewLoadNeg(string item)
            {
                return new LoadNeg(item);
            }

            internal bool IsLoadNeg
            {
                get
                {
                    return Tag == 1;
                }
            }

            /// <summary>
            /// Every And handed out is this one instance, but Equals still compares by tag, so any
            /// RlOp built with tag 2 also counts as equal.
            /// </summary>
            internal static readonly RlOp _unique_And = new RlOp(2);

            internal static RlOp And
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
                get
                {
                    return _unique_And;
                }
            }

            internal bool IsAnd
            {
                get
                {
                    return Tag == 2;
                }
            }

            internal static readonly RlOp _unique_Or = new RlOp(3);

            internal static RlOp Or
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
                get
                {
                    return _unique_Or;
                }
            }

            internal bool IsOr
            {
                get
                {
                    return Tag == 3;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            internal static RlOp NewOpenParen(string item)
            {
                return new OpenParen(item);
            }

            internal bool IsOpenParen
            {
                get
                {
                    return Tag == 4;
                }
            }

            internal static readonly RlOp _unique_CloseParen = new RlOp(5);

            internal static RlOp CloseParen
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
                get
                {
                    return _unique_CloseParen;
                }
            }

            internal bool IsCloseParen
            {
                get
                {
                    return Tag == 5;
                }
            }

            internal static readonly RlOp _unique_NotInvert = new RlOp(6);

            internal static RlOp NotInvert
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
                get
                {
                    return _unique_NotInvert;
                }
            }

            internal bool IsNotInvert
            {
                get
                {
                    return Tag == 6;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
            internal static RlOp NewSetRlo(bool item)
            {
                return new SetRlo(item);
            }

            internal bool IsSetRlo
            {
                get
                {
                    return Tag == 7;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
            internal static RlOp NewEdgeMark(bool item)
            {
                return new EdgeMark(item);
            }

            internal bool IsEdgeMark
            {
                get
                {
                    return Tag == 8;
                }
            }

            internal object __DebugDisplay()
            {
                // Debugger text uses F# structured formatting at a limited print depth. ToString
                // uses the same formatter without that limit.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RlOp, string>>(
                    new PrintfFormat<FSharpFunc<RlOp, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RlOp, string>>(
                    new PrintfFormat<FSharpFunc<RlOp, string>, Unit, string, string, RlOp>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Passes null as the unit argument. An argument of null sorts before this token,
            /// because CompareRlOps returns 1.
            /// </summary>
            public int CompareTo(RlOp obj)
            {
                return Step7IlToIrRung.CompareRlOps(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException for non-RlOp objects. A null argument
                // reaches CompareRlOps as null and yields 1.
                return CompareTo((RlOp)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                RlOp objTemp = (RlOp)obj;
                // The supplied comparer is ignored, and strings are always compared ordinally.
                return Step7IlToIrRung.CompareRlOpsWithComparer(this, obj, objTemp, null);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // The supplied comparer is ignored, so the hash depends only on the case and its
                // payload.
                return Step7IlToIrRung.HashRlOp(this, null);
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            internal bool Equals(RlOp obj, IEqualityComparer comp)
            {
                // Ignores comp, so custom equality comparers have no effect on RlOp.
                return Equals(obj);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                RlOp other = obj as RlOp;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Compares tags first. For payload-free cases, a matching tag is enough to return
            /// true. Payload strings go through string.Equals, which is ordinal, and two null items
            /// count as equal.
            /// </summary>
            public bool Equals(RlOp obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (_tag != obj._tag)
                {
                    return false;
                }
                switch (Tag)
                {
                    case 0:
                        return string.Equals(((LoadVar)this).item, ((LoadVar)obj).item);
                    case 1:
                        return string.Equals(((LoadNeg)this).item, ((LoadNeg)obj).item);
                    case 4:
                        return string.Equals(((OpenParen)this).item, ((OpenParen)obj).item);
                    case 7:
                        return ((SetRlo)this).item == ((SetRlo)obj).item;
                    case 8:
                        return ((EdgeMark)this).item == ((EdgeMark)obj).item;
                    default:
                        return true;
                }
            }

            public sealed override bool Equals(object obj)
            {
                RlOp other = obj as RlOp;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }

            [Serializable]
            [DebuggerTypeProxy(typeof(LoadVarDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class LoadVar : RlOp
            {
                /// <summary>
                /// Variable operand after trimming, e.g. "I0.0" for an A I0.0 instruction.
                /// </summary>
                internal readonly string item;

                internal LoadVar(string item) : base(0)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                internal string Item => item;
            }

            [Serializable]
            [DebuggerTypeProxy(typeof(LoadNegDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class LoadNeg : RlOp
            {
                internal readonly string item;

                internal LoadNeg(string item) : base(1)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                internal string Item => item;
            }

            [Serializable]
            [DebuggerTypeProxy(typeof(OpenParenDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class OpenParen : RlOp
            {
                /// <summary>
                /// Holds the opcode that opened the bracket ("A", "AN", "O", "ON" or "X"), which
                /// records how the bracketed group joins the logic before it.
                /// </summary>
                internal readonly string item;

                internal OpenParen(string item) : base(4)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
                internal string Item => item;
            }

            [Serializable]
            [DebuggerTypeProxy(typeof(SetRloDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class SetRlo : RlOp
            {
                /// <summary>
                /// false for CLR and true for SET, as produced by toLogicOps.
                /// </summary>
                internal readonly bool item;

                internal SetRlo(bool item) : base(7)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
                internal bool Item => item;
            }

            [Serializable]
            [DebuggerTypeProxy(typeof(EdgeMarkDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class EdgeMark : RlOp
            {
                /// <summary>
                /// true for FP and false for FN.
                /// </summary>
                internal readonly bool item;

                internal EdgeMark(bool item) : base(8)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
                internal bool Item => item;
            }

            internal class LoadVarDebugView
            {
                /// <summary>
                /// Debugger proxies like this one expose only the payload of their case.
                /// </summary>
                internal LoadVar _obj;

                public LoadVarDebugView(LoadVar obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                public string Item => _obj.item;
            }

            internal class LoadNegDebugView
            {
                internal LoadNeg _obj;

                public LoadNegDebugView(LoadNeg obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                public string Item => _obj.item;
            }

            internal class OpenParenDebugView
            {
                internal OpenParen _obj;

                public OpenParenDebugView(OpenParen obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
                public string Item => _obj.item;
            }

            internal class SetRloDebugView
            {
                internal SetRlo _obj;

                public SetRloDebugView(SetRlo obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
                public bool Item => _obj.item;
            }

            internal class EdgeMarkDebugView
            {
                internal EdgeMark _obj;

                public EdgeMarkDebugView(EdgeMark obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
                public bool Item => _obj.item;
            }
        }

        // ── RlOp: Eq, Cmp, Hash ──

        internal static int CompareRlOps(RlOp _this, RlOp obj, Unit unitVar) {
            // A null right-hand side sorts first (result 1). Same tags compare payloads, and
            // different tags return the tag difference.
            if (obj != null) {
                int num = _this._tag, num2 = obj._tag;
                if (num == num2)
                    switch (_this.Tag) {
                        case 0: { var l=(RlOp.LoadVar)_this; var r=(RlOp.LoadVar)obj;
                            return StringComparer.Ordinal.Compare(l.item,r.item); }
                        case 1: { var l=(RlOp.LoadNeg)_this; var r=(RlOp.LoadNeg)obj;
                            return StringComparer.Ordinal.Compare(l.item,r.item); }
                        case 4: { var l=(RlOp.OpenParen)_this; var r=(RlOp.OpenParen)obj;
                            return StringComparer.Ordinal.Compare(l.item,r.item); }
                        case 7: { var l=(RlOp.SetRlo)_this; var r=(RlOp.SetRlo)obj;
                            // Booleans are mapped to 0 and 1, so SetRlo(false) compared with
                            // SetRlo(true) gives 0 - 1 = -1.
                            return Convert.ToInt32(l.item) - Convert.ToInt32(r.item); }
                        case 8: { var l=(RlOp.EdgeMark)_this; var r=(RlOp.EdgeMark)obj;
                            return Convert.ToInt32(l.item) - Convert.ToInt32(r.item); }
                        default: return 0;
                    }
                // Tokens of different cases sort by case number, e.g. And (2) against Or (3) gives
                // 2 - 3 = -1.
                return num - num2;
            }
            return 1;
        }

        internal static int CompareRlOpsWithComparer(RlOp _this, object obj, RlOp objTemp, Unit unitVar) {
            // obj is only null-checked here. Tags and payloads are read from objTemp, the already
            // cast copy passed by CompareTo.
            if ((RlOp)obj != null) {
                int num = _this._tag, num2 = objTemp._tag;
                if (num == num2)
                    switch (_this.Tag) {
                        case 0: { var l=(RlOp.LoadVar)_this; var r=(RlOp.LoadVar)objTemp;
                            return StringComparer.Ordinal.Compare(l.item,r.item); }
                        case 1: { var l=(RlOp.LoadNeg)_this; var r=(RlOp.LoadNeg)objTemp;
                            return StringComparer.Ordinal.Compare(l.item,r.item); }
                        case 4: { var l=(RlOp.OpenParen)_this; var r=(RlOp.OpenParen)objTemp;
                            return StringComparer.Ordinal.Compare(l.item,r.item); }
                        case 7: { var l=(RlOp.SetRlo)_this; var r=(RlOp.SetRlo)objTemp;
                            return Convert.ToInt32(l.item) - Convert.ToInt32(r.item); }
                        case 8: { var l=(RlOp.EdgeMark)_this; var r=(RlOp.EdgeMark)objTemp;
                            return Convert.ToInt32(l.item) - Convert.ToInt32(r.item); }
                        default: return 0;
                    }
                return num - num2;
            }
            return 1;
        }

        internal static int HashRlOp(RlOp _this, Unit unitVar) {
            int num = 0;
            switch (_this.Tag) {
                case 0: { var lv=(RlOp.LoadVar)_this; num=0;
                    // Fixed mixing constant. The case number enters through the shift terms and
                    // the payload hash is added on top.
                    int h=(-1640531527);
                    string i=lv.item;
                    int j=(i==null)?0:i.GetHashCode();
                    // For LoadVar num is 0, so the shifts add nothing and the result is the
                    // constant plus the string hash. LoadNeg (num 1) adds 64, and OpenParen (num
                    // 4) adds 256 + 1 = 257. A null item hashes as 0.
                    num=h+((j)+((num<<6)+(num>>2)));
                    return num; }
                case 1: { var ln=(RlOp.LoadNeg)_this; num=1;
                    int h=(-1640531527);
                    string i=ln.item;
                    int j=(i==null)?0:i.GetHashCode();
                    num=h+((j)+((num<<6)+(num>>2)));
                    return num; }
                case 4: { var op=(RlOp.OpenParen)_this; num=4;
                    int h=(-1640531527);
                    string i=op.item;
                    int j=(i==null)?0:i.GetHashCode();
                    num=h+((j)+((num<<6)+(num>>2)));
                    return num; }
                case 7: { var sr=(RlOp.SetRlo)_this; num=7;
                    // Worked value: SetRlo(true) gives 7<<6 = 448 and 7>>2 = 1, so -1640531527 + 1
                    // + 449 = -1640531077. For EdgeMark(false), 512 + 2 = 514 is added instead.
                    num=-1640531527+((sr.item?1:0)+((num<<6)+(num>>2)));
                    return num; }
                case 8: { var em=(RlOp.EdgeMark)_this; num=8;
                    num=-1640531527+((em.item?1:0)+((num<<6)+(num>>2)));
                    return num; }
            }
            // Payload-free cases hash to their bare tag: And 2, Or 3, CloseParen 5, NotInvert 6.
            return _this._tag;
        }

        // ── InstructionListToRungs 내부: toLogicOps ──
        // 조건 명령만 [RlOp] 시퀀스로 변환한다 (instructions, count, seenOps, warnings) -> (ops, nextIdx)

        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        internal static Tuple<RlOp[], int> toLogicOps(
            IlInstruction[] instructions, int count, HashSet<string> seenOps, List<string> warnings) {
            // Capacity 2*count is enough because only O and ON with an operand emit two tokens,
            // and no instruction emits more.
            RlOp[] ops = new RlOp[2 * count];
            int opCount = 0;
            int index = 0;
            while (index < count) {
                IlInstruction ilInstr = instructions[index];
                string opcode = ilInstr.op;
                // An empty operand list gives "". Otherwise only the first operand is looked at.
                string operand = ilInstr.operands.TailOrNull == null ? "" : ilInstr.operands.Head;
                // A bare A with no operand emits nothing.
                if (string.Equals(opcode, "A")) {
                    if (string.Equals(operand, "(")) {
                        ops[opCount] = RlOp.NewOpenParen("A"); opCount++;
                    } else if (!string.Equals(operand, "")) {
                        ops[opCount] = RlOp.NewLoadVar(operand.Trim(s_trimChars)); opCount++;
                    }
                } else if (string.Equals(opcode, "O")) {
                    if (string.Equals(operand, "(")) {
                        ops[opCount] = RlOp.NewOpenParen("O"); opCount++;
                    } else {
                        ops[opCount] = RlOp.Or; opCount++;
                        if (!string.Equals(operand, "")) {
                            ops[opCount] = RlOp.NewLoadVar(operand.Trim(s_trimChars)); opCount++;
                        }
                    }
                } else if (string.Equals(opcode, "AN")) {
                    if (string.Equals(operand, "(")) {
                        ops[opCount] = RlOp.NewOpenParen("AN"); opCount++;
                    } else {
                        // AN always emits a token, even with no operand, giving LoadNeg with an
                        // empty name.
                        ops[opCount] = RlOp.NewLoadNeg(operand.Trim(s_trimChars)); opCount++;
                    }
                } else if (string.Equals(opcode, "ON")) {
                    if (string.Equals(operand, "(")) {
                        ops[opCount] = RlOp.NewOpenParen("ON"); opCount++;
                    } else {
                        ops[opCount] = RlOp.Or; opCount++;
                        ops[opCount] = RlOp.NewLoadNeg(operand.Trim(s_trimChars)); opCount++;
                    }
                } else if (string.Equals(opcode, "X") && string.Equals(operand, "(")) {
                    ops[opCount] = RlOp.NewOpenParen("X"); opCount++;
                } else if (string.Equals(opcode, "A(")) {
                    ops[opCount] = RlOp.NewOpenParen("A"); opCount++;
                } else if (string.Equals(opcode, "AN(")) {
                    ops[opCount] = RlOp.NewOpenParen("AN"); opCount++;
                } else if (string.Equals(opcode, "O(")) {
                    ops[opCount] = RlOp.NewOpenParen("O"); opCount++;
                } else if (string.Equals(opcode, "ON(")) {
                    ops[opCount] = RlOp.NewOpenParen("ON"); opCount++;
                } else if (string.Equals(opcode, ")")) {
                    ops[opCount] = RlOp.CloseParen; opCount++;
                } else if (string.Equals(opcode, "NOT")) {
                    ops[opCount] = RlOp.NotInvert; opCount++;
                } else if (string.Equals(opcode, "CLR")) {
                    ops[opCount] = RlOp.NewSetRlo(false); opCount++;
                } else if (string.Equals(opcode, "SET")) {
                    ops[opCount] = RlOp.NewSetRlo(true); opCount++;
                } else if (string.Equals(opcode, "L") || string.Equals(opcode, "T") ||
                           string.Equals(opcode, "NOP") || string.Equals(opcode, "BLD") ||
                           string.Equals(opcode, "JU") || string.Equals(opcode, "JC") ||
                           string.Equals(opcode, "JCN") || string.Equals(opcode, "JL") ||
                           string.Equals(opcode, "JCE") || string.Equals(opcode, "JNE") ||
                           string.Equals(opcode, "JZ") || string.Equals(opcode, "JN") ||
                           string.Equals(opcode, "JP") || string.Equals(opcode, "JM") ||
                           string.Equals(opcode, "CALL") || string.Equals(opcode, "UC") ||
                           string.Equals(opcode, "CC")) {
                    // L/T/NOP/BLD/JU/JC/JCN/JL/JCE/JNE/JZ/JN/JP/JM/CALL/UC/CC 는 건너뛴다
                } else if (string.Equals(opcode, "FP")) {
                    ops[opCount] = RlOp.NewEdgeMark(true); opCount++;
                } else if (string.Equals(opcode, "FN")) {
                    ops[opCount] = RlOp.NewEdgeMark(false); opCount++;
                } else {
                    // 미인식 op → 경고 (한 번만)
                    if (seenOps.Add(opcode))
                        warnings.Add("[Step7IlToIrRung] 미인식 op: " + opcode);
                }
                index++;
            }
            // Copies only the filled slots, so the result has no null tail.
            RlOp[] result = new RlOp[opCount];
            System.Array.Copy(ops, 0, result, 0, opCount);
            // The loop always runs to the end, so the returned index equals count.
            return Tuple.Create(result, index);
        }

        // ── InstructionListToRungs 내부: convertPou ──

        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static Tuple<string, Rung[]> convertPou(
            ProgramUnitDef pou, HashSet<string> seenOps, List<string> warnings) {
            // Both buffers are sized by instruction count. That is enough because each instruction
            // adds at most one rung, either as a coil or later as leftover text.
            int instrCount = pou.instructions.Length;
            Rung[] rungs = new Rung[instrCount];
            int rungCount = 0;
            IlInstruction[] pendingInstrs = new IlInstruction[instrCount];
            int pendingCount = 0;
            // Carries the last built condition. For "A I0.0; = Q0.0; = Q0.1", both coils get the
            // same condition, because the second output finds nothing pending.
            CoilCondition currentCond = CoilCondition.AlwaysTrue;
            int index = 0;
            // -1 means no rung number has been seen yet, so the first instruction never triggers a
            // reset.
            int segmentBase = -1;
            while (index < instrCount) {
                IlInstruction[] instructions = Microsoft.FSharp.Collections.ListModule.ToArray(pou.instructions);
                IlInstruction ilInstr = instructions[index];
                string opcode = ilInstr.op;
                // On a change of rung number, the pending buffer and the carried condition are
                // cleared. Instructions left over from the earlier rung without an output are
                // dropped, and the new rung starts from AlwaysTrue.
                if (segmentBase >= 0 && ilInstr.rung != segmentBase) {
                    pendingCount = 0;
                    currentCond = CoilCondition.AlwaysTrue;
                }
                segmentBase = ilInstr.rung;
                // Only these opcodes end a condition and produce a coil. Every other opcode is
                // buffered.
                if (string.Equals(opcode, "=") || string.Equals(opcode, "S") || string.Equals(opcode, "R") ||
                    string.Equals(opcode, "SD") || string.Equals(opcode, "SE") || string.Equals(opcode, "SP") ||
                    string.Equals(opcode, "SS") || string.Equals(opcode, "SF") || string.Equals(opcode, "CU") ||
                    string.Equals(opcode, "CD")) {
                    // A missing output operand yields the bit name "?".
                    string outOp = ilInstr.operands.TailOrNull == null ? "?" : ilInstr.operands.Head;
                    CoilCondition condInResult;
                    if (pendingCount <= 0) { condInResult = currentCond; }
                    else {
                        // Warnings for unknown opcodes land in the shared list. The returned index
                        // is not used.
                        Tuple<RlOp[], int> logTuple = toLogicOps(pendingInstrs, pendingCount, seenOps, warnings);
                        RlOp[] logOps = logTuple.Item1;
                        // nextIdx not needed for convertPou (but warnings added in toLogicOps)
                        currentCond = buildCond(logOps);
                        condInResult = currentCond;
                        pendingCount = 0;
                    }
                    CoilCondition cond = condInResult;
                    FSharpOption<string> comment;
                    // S, R, timers and counters get a tag comment, e.g. "[TIMER] SE". A plain "="
                    // coil gets null, which is None for FSharpOption.
                    if (string.Equals(opcode, "S")) { comment = FSharpOption<string>.Some("[SET]"); }
                    else if (string.Equals(opcode, "R")) { comment = FSharpOption<string>.Some("[RST]"); }
                    else if (string.Equals(opcode, "SD") || string.Equals(opcode, "SE") ||
                             string.Equals(opcode, "SP") || string.Equals(opcode, "SS") ||
                             string.Equals(opcode, "SF")) { comment = FSharpOption<string>.Some("[TIMER] " + opcode); }
                    else if (string.Equals(opcode, "CU") || string.Equals(opcode, "CD")) { comment = FSharpOption<string>.Some("[COUNTER] " + opcode); }
                    else comment = null;
                    string bit = outOp.Trim(s_trimChars);
                    rungs[rungCount] = Rung.NewCoilRung(bit, cond, comment); rungCount++;
                }
                else {
                    // L, T, jumps and calls are buffered here too. toLogicOps later skips them
                    // without a warning.
                    pendingInstrs[pendingCount] = ilInstr; pendingCount++;
                }
                index++;
            }
            // Instructions after the last output of the final rung segment are kept as raw text
            // rungs rather than lost.
            if (pendingCount > 0) {
                int i = 0;
                int to_ = pendingCount - 1;
                if (to_ >= i) {
                    do {
                        int pi = i;
                        IlInstruction ilInstr = pendingInstrs[pi];
                        string opcode = ilInstr.op;
                        FSharpList<string> operands = ilInstr.operands;
                        string line;
                        // An empty F# list has a null TailOrNull. Examples: "NOP" alone, "L MW10",
                        // or "CALL FB1, DB1" when there are several operands.
                        if (operands.TailOrNull == null)
                            line = opcode;
                        else if (operands.TailOrNull.TailOrNull == null)
                            line = opcode + " " + operands.HeadOrDefault;
                        else line = opcode + " " + string.Join(", ", operands);
                        // Numbered by position in the pending buffer, not by instruction index: pi
                        // 0 gives "L001" and pi 11 gives "L012".
                        string bit = "L" + (pi + 1).ToString("D3");
                        rungs[rungCount] = Rung.NewCoilRung(bit, CoilCondition.NewRaw(line), FSharpOption<string>.Some("[TEXT]")); rungCount++;
                        i++;
                    } while (i != to_ + 1);
                }
            }
            string fbName = pou.name;
            // finish is min(rungCount-1, length-1), so the copy holds exactly rungCount rungs. For
            // example, rungCount 3 with length 10 gives count 3, and rungCount 0 gives -1 and an
            // empty array.
            int start = rungCount - 1;
            int _len = rungs.Length;
            int finish;
            if (start < 0 + _len) finish = start;
            else finish = 0 + _len - 1;
            int _end = finish;
            int _cnt = _end - 0 + 1;
            int _newLen = _cnt < 0 ? 0 : _cnt;
            Rung[] _trimmed = new Rung[_newLen];
            {
                System.Array.Copy(rungs, 0, _trimmed, 0, _newLen);
            }

            // Pairs the unit's name with its rungs in emission order.
            return Tuple.Create(fbName, _trimmed);
        }

        // ══ 공개 검증 도우미 ══

        // buildCondTest: [(opcode, operands array)] 형태로 명령 목록을 받아 CoilCondition 을 구성한다.
        public static CoilCondition buildCondTest(Tuple<string, string[]>[] instrs) {
            // Builds the instruction array by hand from (opcode, operands) pairs so conditions can
            // be checked without a full program unit.
            int n = instrs.Length;
            IlInstruction[] arr = new IlInstruction[n];
            {
                int ii = 0;
                int jj = n - 1;
                if (jj >= ii)
                    do {
                        Tuple<string, string[]> instr = instrs[ii];
                        string[] arr_op = instr.Item2;
                        string opcode = instr.Item1;
                        // Uses the position ii as the first constructor argument and turns the
                        // operand array into an F# list.
                        arr[ii] = new IlInstruction(ii, opcode, ListModule.OfArray(arr_op));
                        ii++;
                    } while (ii != jj + 1);
            }
            // Fresh collections, so any warnings raised here are discarded and only the condition
            // is returned.
            HashSet<string> seenOps = new HashSet<string>();
            List<string> warnings = new List<string>();
            // Same token-then-condition path that convertPou takes when it meets an output opcode.
            Tuple<RlOp[], int> tout = toLogicOps(arr, n, seenOps, warnings);
            RlOp[] ops = tout.Item1;
            return buildCond(ops);
        }

        // getRungBitTest: Rung 의 _bit 를 반환한다.
        public static string getRungBitTest(Rung rung) {
            // Rungs that are not coil rungs yield an empty string rather than throwing.
            if (rung is Rung.CoilRung) {
                return ((Rung.CoilRung)rung)._bit;
            }
            return "";
        }

        // getRungCondTest: Rung 의 _cond 를 반환한다.
        public static FSharpOption<CoilCondition> getRungCondTest(Rung rung) {
            // Non-coil rungs give null, which is None for FSharpOption.
            if (rung is Rung.CoilRung) {
                Rung.CoilRung cr = (Rung.CoilRung)rung;
                return FSharpOption<CoilCondition>.Some(cr._cond);
            }
            return null;
        }

        // getRungCommentTest: Rung 의 _comment 를 반환한다.
        public static FSharpOption<string> getRungCommentTest(Rung rung) {
            if (rung is Rung.CoilRung) {
                // The result can be None even for a coil rung, e.g. one produced from a plain "="
                // output.
                return ((Rung.CoilRung)rung)._comment;
            }
            return null;
        }

        // convertProjectEmptyPousTest: POU 가 없는 LsplcParseResult 를 convertProject 로 변환한다.
        public static FSharpList<Tuple<string, FSharpList<Rung>>> convertProjectEmptyPousTest(List<string> warnings) {
            // Every collection is empty and the count is 0, so convertProject sees a project with
            // no program units. Anything it reports goes into the caller's warnings list.
            LsplcParseResult empty = new LsplcParseResult(
                "Siemens-STEP7-V5", "", FSharpList<ProgramUnitDef>.Empty, FSharpList<NormalizedTag>.Empty,
                FSharpList<FujiRung>.Empty, new Dictionary<string, string>(0),
                FSharpList<string>.Empty, 0, new Dictionary<string, FSharpMap<int, Tuple<string, string>>>(0));
            return convertProject(empty, warnings);
        }
    }
}
