/*
 * Supplies small function objects, all but the StExprTok union part derived from FSharpFunc, for
 * the parser to pass to F# list and option functions. Cell projections read a Fb67Cell's column,
 * row, FB type or instance name, and the last two become options in which blank text is None.
 * Condition transformers take the running CoilCondition and do one of four things: keep it,
 * replace it with AlwaysFalse, negate it, or AND it through combineAnd with a Var, NegVar, Rising,
 * Falling, negated edge or Raw operand. Pin closures first pair a cell's pins with the cell's row,
 * then filter those pairs by direction byte and pin name to resolve an input condition or an
 * output argument. Closures needing no data expose a shared Instance; the rest take names, cells,
 * box info or the parser's (int, int)-keyed dictionaries through their constructors and keep
 * references to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class XgwxDirectParser
    {
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
        internal partial class StExprTok : IEquatable<XgwxDirectParser.StExprTok>, IStructuralEquatable, IComparable<XgwxDirectParser.StExprTok>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Integer tag naming which union case this token holds; it is readonly, so a token's
            /// case cannot change after construction.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;
        }

        /// <summary>
        /// Maps a triple to a zero-based group index from its first item alone, ignoring the second
        /// int and the string.
        /// </summary>
        [Serializable]
        internal sealed class CellIndexOfEntry : FSharpFunc<Tuple<int, int, string>, int>
        {
            [DebuggerNonUserCode]
            internal CellIndexOfEntry()
            {
            }

            public override int Invoke(Tuple<int, int, string> tupledArg)
            {
                // Subtract one, then divide by three: first items 1, 2 and 3 give 0, and 4, 5 and
                // 6 give 1. Integer division truncates toward zero, so 0 gives (0 - 1) / 3 = 0,
                // the same as 1, while -2 gives -1.
                return (tupledArg.Item1 - 1) / 3;
            }

            /// <summary>
            /// Shared instance; the closure holds no fields, so one object can serve every caller.
            /// </summary>
            internal static readonly CellIndexOfEntry Instance = new CellIndexOfEntry();
        }

        /// <summary>
        /// Function object that reads a cell's CellColumn, so the column can go wherever an F#
        /// function from cell to int is expected.
        /// </summary>
        [Serializable]
        internal sealed class CellColumnSelector : FSharpFunc<Fb67Cell, int>
        {
            [DebuggerNonUserCode]
            internal CellColumnSelector()
            {
            }

            public override int Invoke(Fb67Cell c)
            {
                return c.CellColumn;
            }

            internal static readonly CellColumnSelector Instance = new CellColumnSelector();
        }

        /// <summary>
        /// Same projection as CellColumnSelector, giving the same result for any cell; it is a
        /// separate type with its own singleton.
        /// </summary>
        [Serializable]
        internal sealed class CellColumnSelector2 : FSharpFunc<Fb67Cell, int>
        {
            [DebuggerNonUserCode]
            internal CellColumnSelector2()
            {
            }

            public override int Invoke(Fb67Cell c)
            {
                return c.CellColumn;
            }

            internal static readonly CellColumnSelector2 Instance = new CellColumnSelector2();
        }

        /// <summary>
        /// Reads a cell's CellRow, the same value that AnchorPinToRow pairs with each of the cell's
        /// pins.
        /// </summary>
        [Serializable]
        internal sealed class CellRowSelector : FSharpFunc<Fb67Cell, int>
        {
            [DebuggerNonUserCode]
            internal CellRowSelector()
            {
            }

            public override int Invoke(Fb67Cell c)
            {
                return c.CellRow;
            }

            internal static readonly CellRowSelector Instance = new CellRowSelector();
        }

        /// <summary>
        /// Turns a cell's FB type string into an option. Null, empty or whitespace-only text gives
        /// None, returned as null because that is how F# represents None. Anything else gives Some
        /// of the string.
        /// </summary>
        [Serializable]
        internal sealed class CellFbTypeOption : FSharpFunc<Fb67Cell, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal CellFbTypeOption()
            {
            }

            public override FSharpOption<string> Invoke(Fb67Cell c)
            {
                // The test does not trim: "  " yields None, while " ABC" yields Some(" ABC") with
                // its leading space kept.
                if (string.IsNullOrWhiteSpace(c.CellFbType))
                {
                }
                else
                {
                    return FSharpOption<string>.Some(c.CellFbType);
                }
                return null;
            }

            internal static readonly CellFbTypeOption Instance = new CellFbTypeOption();
        }

        /// <summary>
        /// Applies the CellFbTypeOption rule to CellInstName, so a blank instance name becomes None
        /// rather than Some of an empty or whitespace string.
        /// </summary>
        [Serializable]
        internal sealed class CellInstNameOption : FSharpFunc<Fb67Cell, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal CellInstNameOption()
            {
            }

            public override FSharpOption<string> Invoke(Fb67Cell c)
            {
                if (string.IsNullOrWhiteSpace(c.CellInstName))
                {
                }
                else
                {
                    return FSharpOption<string>.Some(c.CellInstName);
                }
                return null;
            }

            internal static readonly CellInstNameOption Instance = new CellInstNameOption();
        }

        /// <summary>
        /// Identity transformer: the incoming condition passes through untouched.
        /// </summary>
        [Serializable]
        internal sealed class KeepCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal KeepCondition()
            {
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                return inC;
            }

            internal static readonly KeepCondition Instance = new KeepCondition();
        }

        /// <summary>
        /// Discards its input and yields CoilCondition.AlwaysFalse, so the result can never be true
        /// whatever condition reached this step.
        /// </summary>
        [Serializable]
        internal sealed class AlwaysFalseCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal AlwaysFalseCondition()
            {
            }

            public override CoilCondition Invoke(CoilCondition _arg3)
            {
                return CoilCondition.AlwaysFalse;
            }

            internal static readonly AlwaysFalseCondition Instance = new AlwaysFalseCondition();
        }

        /// <summary>
        /// Holds one resolved operand name and, when invoked, ANDs the incoming condition with a
        /// plain Var condition on that name through combineAnd.
        /// </summary>
        [Serializable]
        internal sealed class AndVarCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            /// <summary>
            /// Fixed at construction and reused on every call, so one instance applies the same
            /// operand to any incoming condition.
            /// </summary>
            public string resolved;

            [DebuggerNonUserCode]
            internal AndVarCondition(string resolved)
            {
                this.resolved = resolved;
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                // The incoming condition is the left argument and the new variable the right one.
                // With input Var A and resolved B, the call is combineAnd(Var A, Var B).
                return XgwxDirectParser.combineAnd(inC, CoilCondition.NewVar(resolved));
            }
        }

        /// <summary>
        /// Behaves exactly as AlwaysFalseCondition: a distinct type with its own singleton.
        /// </summary>
        [Serializable]
        internal sealed class AlwaysFalseCondition2 : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal AlwaysFalseCondition2()
            {
            }

            public override CoilCondition Invoke(CoilCondition _arg4)
            {
                return CoilCondition.AlwaysFalse;
            }

            internal static readonly AlwaysFalseCondition2 Instance = new AlwaysFalseCondition2();
        }

        /// <summary>
        /// Identity transformer, the same behavior as KeepCondition.
        /// </summary>
        [Serializable]
        internal sealed class KeepCondition2 : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal KeepCondition2()
            {
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                return inC;
            }

            internal static readonly KeepCondition2 Instance = new KeepCondition2();
        }

        /// <summary>
        /// Works as AndVarCondition does, except the right operand is NegVar of the captured name,
        /// not Var.
        /// </summary>
        [Serializable]
        internal sealed class AndNegVarCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            public string resolved;

            [DebuggerNonUserCode]
            internal AndNegVarCondition(string resolved)
            {
                this.resolved = resolved;
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                return XgwxDirectParser.combineAnd(inC, CoilCondition.NewNegVar(resolved));
            }
        }

        /// <summary>
        /// ANDs the incoming condition with a Rising condition on the captured name.
        /// </summary>
        [Serializable]
        internal sealed class AndRisingCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            public string resolved;

            [DebuggerNonUserCode]
            internal AndRisingCondition(string resolved)
            {
                this.resolved = resolved;
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                return XgwxDirectParser.combineAnd(inC, CoilCondition.NewRising(resolved));
            }
        }

        /// <summary>
        /// ANDs the incoming condition with a Falling condition on the captured name.
        /// </summary>
        [Serializable]
        internal sealed class AndFallingCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            public string resolved;

            [DebuggerNonUserCode]
            internal AndFallingCondition(string resolved)
            {
                this.resolved = resolved;
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                return XgwxDirectParser.combineAnd(inC, CoilCondition.NewFalling(resolved));
            }
        }

        /// <summary>
        /// ANDs the incoming condition with the simplified negation of a Rising condition on the
        /// captured name.
        /// </summary>
        [Serializable]
        internal sealed class AndNotRisingCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            public string resolved;

            [DebuggerNonUserCode]
            internal AndNotRisingCondition(string resolved)
            {
                this.resolved = resolved;
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                // The steps run in order: NewRising, then NewNot, then simplify, then combineAnd.
                // So combineAnd receives whatever form simplify returns for Not(Rising name), not
                // the bare Not wrapper.
                return XgwxDirectParser.combineAnd(
                    inC,
                    CoilConditionModule.simplify(CoilCondition.NewNot(
                        CoilCondition.NewRising(resolved))));
            }
        }

        /// <summary>
        /// Mirror of AndNotRisingCondition for Falling: the incoming condition is ANDed with
        /// simplify(Not(Falling name)).
        /// </summary>
        [Serializable]
        internal sealed class AndNotFallingCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            public string resolved;

            [DebuggerNonUserCode]
            internal AndNotFallingCondition(string resolved)
            {
                this.resolved = resolved;
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                return XgwxDirectParser.combineAnd(
                    inC,
                    CoilConditionModule.simplify(CoilCondition.NewNot(
                        CoilCondition.NewFalling(resolved))));
            }
        }

        /// <summary>
        /// Identity function on conditions; PassCondition2 through PassCondition5 behave the same
        /// way.
        /// </summary>
        [Serializable]
        internal sealed class PassCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal PassCondition()
            {
            }

            public override CoilCondition Invoke(CoilCondition x)
            {
                return x;
            }

            internal static readonly PassCondition Instance = new PassCondition();
        }

        /// <summary>
        /// Negates any condition by wrapping it in Not and running it through simplify. The result
        /// is the simplified form, not a bare Not node.
        /// </summary>
        [Serializable]
        internal sealed class NegateCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal NegateCondition()
            {
            }

            public override CoilCondition Invoke(CoilCondition c)
            {
                return CoilConditionModule.simplify(CoilCondition.NewNot(c));
            }

            internal static readonly NegateCondition Instance = new NegateCondition();
        }

        /// <summary>
        /// Identity, same as PassCondition.
        /// </summary>
        [Serializable]
        internal sealed class PassCondition2 : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal PassCondition2()
            {
            }

            public override CoilCondition Invoke(CoilCondition x)
            {
                return x;
            }

            internal static readonly PassCondition2 Instance = new PassCondition2();
        }

        [Serializable]
        internal sealed class PassCondition3 : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal PassCondition3()
            {
            }

            public override CoilCondition Invoke(CoilCondition x)
            {
                return x;
            }

            internal static readonly PassCondition3 Instance = new PassCondition3();
        }

        [Serializable]
        internal sealed class PassCondition4 : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal PassCondition4()
            {
            }

            public override CoilCondition Invoke(CoilCondition x)
            {
                return x;
            }

            internal static readonly PassCondition4 Instance = new PassCondition4();
        }

        [Serializable]
        internal sealed class PassCondition5 : FSharpFunc<CoilCondition, CoilCondition>
        {
            [DebuggerNonUserCode]
            internal PassCondition5()
            {
            }

            public override CoilCondition Invoke(CoilCondition x)
            {
                return x;
            }

            internal static readonly PassCondition5 Instance = new PassCondition5();
        }

        /// <summary>
        /// ANDs the incoming condition with a Raw condition built from the captured string exactly
        /// as given; the text is not parsed here.
        /// </summary>
        [Serializable]
        internal sealed class AndRawCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            public string resolved;

            [DebuggerNonUserCode]
            internal AndRawCondition(string resolved)
            {
                this.resolved = resolved;
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                return XgwxDirectParser.combineAnd(inC, CoilCondition.NewRaw(resolved));
            }
        }

        /// <summary>
        /// Holds a Box22Info and ANDs the incoming condition with a Raw condition made from its
        /// textFull field. The field is read each time the closure is invoked, not when it is
        /// built.
        /// </summary>
        [Serializable]
        internal sealed class AndTimerTextCondition : FSharpFunc<CoilCondition, CoilCondition>
        {
            public Box22Info b22;

            [DebuggerNonUserCode]
            internal AndTimerTextCondition(Box22Info b22)
            {
                this.b22 = b22;
            }

            public override CoilCondition Invoke(CoilCondition inC)
            {
                return XgwxDirectParser.combineAnd(
                    inC,
                    CoilCondition.NewRaw(b22.textFull));
            }
        }

        /// <summary>
        /// Flattens a (row, pin) pair into a (row, pin name, pin direction) triple by copying the
        /// two pin fields out.
        /// </summary>
        [Serializable]
        internal sealed class PinTripleSelector : FSharpFunc<Tuple<int, FbPinDesc>, Tuple<int, string, byte>>
        {
            [DebuggerNonUserCode]
            internal PinTripleSelector()
            {
            }

            public override Tuple<int, string, byte> Invoke(
                Tuple<int, FbPinDesc> tupledArg)
            {
                int a = tupledArg.Item1;
                FbPinDesc b = tupledArg.Item2;
                return new Tuple<int, string, byte>(a, b.PinName, b.PinDirection);
            }

            internal static readonly PinTripleSelector Instance = new PinTripleSelector();
        }

        /// <summary>
        /// Holds one cell and pairs any pin given to it with that cell's row, tagging the pin with
        /// the row it belongs to.
        /// </summary>
        [Serializable]
        internal sealed class AnchorPinToRow : FSharpFunc<FbPinDesc, Tuple<int, FbPinDesc>>
        {
            public Fb67Cell c;

            [DebuggerNonUserCode]
            internal AnchorPinToRow(Fb67Cell c)
            {
                this.c = c;
            }

            public override Tuple<int, FbPinDesc> Invoke(FbPinDesc p)
            {
                return new Tuple<int, FbPinDesc>(c.CellRow, p);
            }
        }

        /// <summary>
        /// Maps every pin in a cell's CellPins to a (CellRow, pin) pair, building a fresh
        /// AnchorPinToRow on each call. An empty pin list gives an empty list, and all pairs from
        /// one cell carry the same row.
        /// </summary>
        [Serializable]
        internal sealed class CellAnchoredPins : FSharpFunc<Fb67Cell,
            FSharpList<Tuple<int, FbPinDesc>>>
        {
            [DebuggerNonUserCode]
            internal CellAnchoredPins()
            {
            }

            public override FSharpList<Tuple<int, FbPinDesc>> Invoke(Fb67Cell c)
            {
                return ListModule.Map<FbPinDesc, Tuple<int, FbPinDesc>>(
                    new AnchorPinToRow(c), c.CellPins);
            }

            internal static readonly CellAnchoredPins Instance = new CellAnchoredPins();
        }

        /// <summary>
        /// Resolves the condition for a (row, pin) pair only when the pin's direction byte is 1 and
        /// its name is IN in any letter case; every other pin gives None.
        /// </summary>
        [Serializable]
        internal sealed class InputPinCondition : FSharpFunc<Tuple<int, FbPinDesc>,
            FSharpOption<CoilCondition>>
        {
            /// <summary>
            /// Dictionaries are reference types, so this field and the three below share the
            /// caller's tables rather than copies.
            /// </summary>
            public Dictionary<
                ValueTuple<int, int>, string> pinArgs;

            public Dictionary<
                ValueTuple<int, int>, ValueTuple<int, int>> parent;

            public Dictionary<
                ValueTuple<int, int>, List<CoilCondition>> incomingByRoot;

            /// <summary>
            /// Shared by reference, so an entry written to it by one call is visible to later calls
            /// and to other closures holding the same dictionary.
            /// </summary>
            public Dictionary<
                ValueTuple<int, int>,
                FSharpOption<CoilCondition>> evaluatedByRoot;

            /// <summary>
            /// The box whose pins are being resolved; it is passed on to ResolveFbCoilCondition.
            /// </summary>
            public Fb67Box fb;

            [DebuggerNonUserCode]
            internal InputPinCondition(Dictionary<
                ValueTuple<int, int>, string> pinArgs,
                Dictionary<
                    ValueTuple<int, int>, ValueTuple<int, int>> parent,
                Dictionary<
                    ValueTuple<int, int>, List<CoilCondition>> incomingByRoot,
                Dictionary<
                    ValueTuple<int, int>,
                    FSharpOption<CoilCondition>> evaluatedByRoot,
                Fb67Box fb)
            {
                this.pinArgs = pinArgs;
                this.parent = parent;
                this.incomingByRoot = incomingByRoot;
                this.evaluatedByRoot = evaluatedByRoot;
                this.fb = fb;
            }

            public override FSharpOption<CoilCondition> Invoke(
                Tuple<int, FbPinDesc> tupledArg)
            {
                int anchor = tupledArg.Item1;
                FbPinDesc p = tupledArg.Item2;
                // Direction is checked before the name, so a pin named IN with another direction
                // byte is skipped. The name test is ordinal and case-insensitive, so "in" and "In"
                // both match.
                if (p.PinDirection == (byte)1)
                {
                    if (p.PinName.Equals("IN", StringComparison.OrdinalIgnoreCase))
                    {
                        // Hands over all four tables, the box and the pin's row, and returns the
                        // resolver's option as is, so None from the resolver is None here too.
                        return XgwxDirectParser.ResolveFbCoilCondition(
                            pinArgs, parent, incomingByRoot, evaluatedByRoot,
                            fb, anchor);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// For a pin with direction byte 3 named OUT in any case, looks up the argument string at
        /// the box's end column and the pin's row; other pins give None.
        /// </summary>
        [Serializable]
        internal sealed class OutputPinArgument : FSharpFunc<Tuple<int, FbPinDesc>, FSharpOption<string>>
        {
            public Dictionary<
                ValueTuple<int, int>, string> pinArgs;

            public Fb67Box fb;

            [DebuggerNonUserCode]
            internal OutputPinArgument(Dictionary<
                ValueTuple<int, int>, string> pinArgs, Fb67Box fb)
            {
                this.pinArgs = pinArgs;
                this.fb = fb;
            }

            public override FSharpOption<string> Invoke(
                Tuple<int, FbPinDesc> tupledArg)
            {
                int a = tupledArg.Item1;
                FbPinDesc b = tupledArg.Item2;
                if (b.PinDirection == (byte)3)
                {
                    // The column comes from the box, not the pin. A box ending at column 5 with
                    // the pin on row 2 passes 5 and 2 to TryGetPinArgument.
                    if (b.PinName.Equals("OUT", StringComparison.OrdinalIgnoreCase))
                        return XgwxDirectParser.TryGetPinArgument(pinArgs, fb.BoxColEnd, a);
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Same test and resolution as InputPinCondition, written as one combined condition; it
        /// gives the same result for any pin.
        /// </summary>
        [Serializable]
        internal sealed class InputPinCondition2 : FSharpFunc<Tuple<int, FbPinDesc>, FSharpOption<CoilCondition>>
        {
            public Dictionary<ValueTuple<int, int>, string> pinArgs;
            public Dictionary<ValueTuple<int, int>, ValueTuple<int, int>> parent;
            public Dictionary<ValueTuple<int, int>, List<CoilCondition>> incomingByRoot;
            public Dictionary<ValueTuple<int, int>, FSharpOption<CoilCondition>> evaluatedByRoot;
            public Fb67Box fb;

            [DebuggerNonUserCode]
            internal InputPinCondition2(
                Dictionary<ValueTuple<int, int>, string> pinArgs,
                Dictionary<ValueTuple<int, int>, ValueTuple<int, int>> parent,
                Dictionary<ValueTuple<int, int>, List<CoilCondition>> incomingByRoot,
                Dictionary<ValueTuple<int, int>, FSharpOption<CoilCondition>> evaluatedByRoot,
                Fb67Box fb)
            {
                this.pinArgs = pinArgs;
                this.parent = parent;
                this.incomingByRoot = incomingByRoot;
                this.evaluatedByRoot = evaluatedByRoot;
                this.fb = fb;
            }

            public override FSharpOption<CoilCondition> Invoke(
                Tuple<int, FbPinDesc> tupledArg)
            {
                int anchor = tupledArg.Item1;
                FbPinDesc p = tupledArg.Item2;
                // The && short-circuits, so the name is compared only when the direction byte is
                // 1.
                if (p.PinDirection == (byte)1 && p.PinName.Equals("IN", StringComparison.OrdinalIgnoreCase))
                    return XgwxDirectParser.ResolveFbCoilCondition(pinArgs, parent, incomingByRoot, evaluatedByRoot, fb, anchor);
                else
                    return null;
            }
        }

        /// <summary>
        /// Same selection and lookup as OutputPinArgument.
        /// </summary>
        [Serializable]
        internal sealed class OutputPinArgument2 : FSharpFunc<Tuple<int, FbPinDesc>, FSharpOption<string>>
        {
            public Dictionary<ValueTuple<int, int>, string> pinArgs;
            public Fb67Box fb;

            [DebuggerNonUserCode]
            internal OutputPinArgument2(Dictionary<ValueTuple<int, int>, string> pinArgs, Fb67Box fb)
            {
                this.pinArgs = pinArgs;
                this.fb = fb;
            }

            public override FSharpOption<string> Invoke(
                Tuple<int, FbPinDesc> tupledArg)
            {
                int a = tupledArg.Item1;
                FbPinDesc b = tupledArg.Item2;
                if (b.PinDirection == (byte)3 && b.PinName.Equals("OUT", StringComparison.OrdinalIgnoreCase))
                    return XgwxDirectParser.TryGetPinArgument(pinArgs, fb.BoxColEnd, a);
                else
                    return null;
            }
        }

        /// <summary>
        /// Predicate true for a pin with direction byte 1 named IN or CU, ignoring case; the row in
        /// the pair is never consulted.
        /// </summary>
        [Serializable]
        internal sealed class IsInOrCountUpPin : FSharpFunc<Tuple<int, FbPinDesc>, bool>
        {
            [DebuggerNonUserCode]
            internal IsInOrCountUpPin()
            {
            }

            public override bool Invoke(Tuple<int, FbPinDesc> tupledArg)
            {
                int a = tupledArg.Item1;
                FbPinDesc b = tupledArg.Item2;
                if (b.PinDirection == (byte)1)
                {
                    // Pins {CU, 1} and {cu, 1} both give true. Pin {IN, 3} gives false because the
                    // direction check fails first.
                    return b.PinName.Equals("IN", StringComparison.OrdinalIgnoreCase)
                        || b.PinName.Equals("CU", StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }

            internal static readonly IsInOrCountUpPin Instance = new IsInOrCountUpPin();
        }

        /// <summary>
        /// Works as OutputPinArgument does but matches a pin named Q instead of OUT. It still
        /// requires direction byte 3 and reads the argument at the box's end column on the pin's
        /// row.
        /// </summary>
        [Serializable]
        internal sealed class QPinArgument : FSharpFunc<Tuple<int, FbPinDesc>, FSharpOption<string>>
        {
            public Dictionary<ValueTuple<int, int>, string> pinArgs;
            public Fb67Box fb;

            [DebuggerNonUserCode]
            internal QPinArgument(Dictionary<ValueTuple<int, int>, string> pinArgs, Fb67Box fb)
            {
                this.pinArgs = pinArgs;
                this.fb = fb;
            }

            public override FSharpOption<string> Invoke(
                Tuple<int, FbPinDesc> tupledArg)
            {
                int a = tupledArg.Item1;
                FbPinDesc b = tupledArg.Item2;
                if (b.PinDirection == (byte)3)
                {
                    if (b.PinName.Equals("Q", StringComparison.OrdinalIgnoreCase))
                        return XgwxDirectParser.TryGetPinArgument(pinArgs, fb.BoxColEnd, a);
                    else
                        return null;
                }
                else
                    return null;
            }
        }
    }
}
