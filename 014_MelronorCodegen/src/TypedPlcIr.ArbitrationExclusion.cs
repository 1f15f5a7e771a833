/*
 * Function objects for the arbitration and exclusion logic of the typed PLC IR. Most of them work
 * on an eight-element call tuple: IrWork, IrCallSpec, IrWork, IrWork, three strings, and a nested
 * one-string tuple that holds the eighth value. Others work on groups that pair a work id with a
 * list of such tuples. Filters keep or drop call tuples by their fifth string or by the call
 * spec's ReuseCompleted flag. Other objects turn the sixth or eighth string into a BOOL bound
 * reference. For groups, ArbitrationCompositeCheck runs ArbitrationPeerPredicate against every
 * group of a composite, and ExclusionConditionFactory builds an exclusion term for each peer group
 * other than a given task. The label binders wrap curried string-to-int-to-string functions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Predicate over call tuples that is true when the fifth element differs from reqSym.
        /// string.Equals compares ordinally and treats two nulls as equal. For example, with reqSym
        /// "X", a tuple whose fifth element is "X" gives false, while "Y" gives true, so under a
        /// filter only the tuples not naming reqSym survive.
        /// </summary>
        [Serializable]
        internal sealed class RequiredSymbolFilter : FSharpFunc<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>, bool>
        {
            /// <summary>
            /// The symbol to exclude, fixed when the object is built and read on every Invoke.
            /// </summary>
            public string reqSym;
            [DebuggerNonUserCode]
            internal RequiredSymbolFilter(string reqSym)
            {
                this.reqSym = reqSym;
            }
            public override bool Invoke(Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>> tupledArg)
            {
                // Only the fifth element matters here; the works, the call spec and the other
                // strings are ignored.
                string e = tupledArg.Item5;
                return !string.Equals(e, reqSym);
            }
        }

        /// <summary>
        /// Passes the int straight to InnerFunc and returns its string unchanged; it adds no logic
        /// beyond giving the partial application its own type.
        /// </summary>
        [Serializable]
        internal sealed class BoundLabelFunc : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;
            [DebuggerNonUserCode]
            internal BoundLabelFunc(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override string Invoke(int arg20)
            {
                return InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried adapter: applying a string calls InnerFunc once with that string and wraps the
        /// resulting int-to-string function in a BoundLabelFunc. Any work InnerFunc does on its
        /// string argument therefore runs once per binding, not once per int later passed in.
        /// </summary>
        [Serializable]
        internal sealed class LabelBinder : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
            [DebuggerNonUserCode]
            internal LabelBinder(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                // The string is applied here, before any int is known, so the returned function
                // carries that string for every later call.
                FSharpFunc<int, string> bound = InnerFunc.Invoke(arg10);
                return new BoundLabelFunc(bound);
            }
        }

        /// <summary>
        /// Same forwarding shape as BoundLabelFunc; SlotLabelBinder returns it after fixing the
        /// string argument.
        /// </summary>
        [Serializable]
        internal sealed class SlotLabelFunc : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;
            [DebuggerNonUserCode]
            internal SlotLabelFunc(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override string Invoke(int arg20)
            {
                return InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Fixes the string argument of InnerFunc and returns the partial result wrapped as a
        /// SlotLabelFunc; each call to Invoke yields a fresh wrapper.
        /// </summary>
        [Serializable]
        internal sealed class SlotLabelBinder : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
            [DebuggerNonUserCode]
            internal SlotLabelBinder(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> bound = InnerFunc.Invoke(arg10);
                return new SlotLabelFunc(bound);
            }
        }

        /// <summary>
        /// Forwards the int to the row-label function already bound by RowLabelBinder and returns
        /// its result as is.
        /// </summary>
        [Serializable]
        internal sealed class RowLabelFunc : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;
            [DebuggerNonUserCode]
            internal RowLabelFunc(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override string Invoke(int arg20)
            {
                return InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Binds the string to InnerFunc and wraps the int-to-string result in a RowLabelFunc, so
        /// the final label depends on both the bound string and the later int.
        /// </summary>
        [Serializable]
        internal sealed class RowLabelBinder : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
            [DebuggerNonUserCode]
            internal RowLabelBinder(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> bound = InnerFunc.Invoke(arg10);
                return new RowLabelFunc(bound);
            }
        }

        /// <summary>
        /// Forwards the int to the cell-label function bound by CellLabelBinder, with no change to
        /// argument or result.
        /// </summary>
        [Serializable]
        internal sealed class CellLabelFunc : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;
            [DebuggerNonUserCode]
            internal CellLabelFunc(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override string Invoke(int arg20)
            {
                return InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Applies InnerFunc to the string and returns a CellLabelFunc around the partial result;
        /// the same string bound twice gives two separate wrappers.
        /// </summary>
        [Serializable]
        internal sealed class CellLabelBinder : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
            [DebuggerNonUserCode]
            internal CellLabelBinder(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> bound = InnerFunc.Invoke(arg10);
                return new CellLabelFunc(bound);
            }
        }

        /// <summary>
        /// Forwards the int to the tag-label function fixed by TagLabelBinder and returns its
        /// string unchanged.
        /// </summary>
        [Serializable]
        internal sealed class TagLabelFunc : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;
            [DebuggerNonUserCode]
            internal TagLabelFunc(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override string Invoke(int arg20)
            {
                return InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Fixes the string argument of the tag-label function and wraps the rest as a
        /// TagLabelFunc.
        /// </summary>
        [Serializable]
        internal sealed class TagLabelBinder : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
            [DebuggerNonUserCode]
            internal TagLabelBinder(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> bound = InnerFunc.Invoke(arg10);
                return new TagLabelFunc(bound);
            }
        }

        /// <summary>
        /// Forwards the int to the name-label function fixed by NameLabelBinder and returns its
        /// result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class NameLabelFunc : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;
            [DebuggerNonUserCode]
            internal NameLabelFunc(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override string Invoke(int arg20)
            {
                return InnerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Fixes the string argument of the name-label function and returns a NameLabelFunc over
        /// the partial result.
        /// </summary>
        [Serializable]
        internal sealed class NameLabelBinder : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
            [DebuggerNonUserCode]
            internal NameLabelBinder(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }
            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> bound = InnerFunc.Invoke(arg10);
                return new NameLabelFunc(bound);
            }
        }

        /// <summary>
        /// Maps an index to a group in callTargetArr, where each group is a work id with its call
        /// tuples. The array is held by reference, so later writes to it are seen by later calls.
        /// An index outside 0 to length minus 1 throws IndexOutOfRangeException. For example, idx 0
        /// returns the first group.
        /// </summary>
        [Serializable]
        internal sealed class CallTargetIndexer : FSharpFunc<int, Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>>>
        {
            /// <summary>
            /// The groups to index into, in the array's own order.
            /// </summary>
            public Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>>[] callTargetArr;
            [DebuggerNonUserCode]
            internal CallTargetIndexer(Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>>[] callTargetArr)
            {
                this.callTargetArr = callTargetArr;
            }
            public override Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>> Invoke(int idx)
            {
                return callTargetArr[idx];
            }
        }

        /// <summary>
        /// Turns the sixth element of a call tuple into a boolean bound reference typed "BOOL". It
        /// holds no state, so the single shared Instance serves every caller.
        /// </summary>
        [Serializable]
        internal sealed class SecondBoolReference : FSharpFunc<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>, Melronor.Ir.ScalarExpression>
        {
            [DebuggerNonUserCode]
            internal SecondBoolReference()
            {
            }
            public override Melronor.Ir.ScalarExpression Invoke(Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>> tupledArg)
            {
                // The sixth element is the signal name; the other elements are not read.
                string f = tupledArg.Item6;
                return Melronor.Ir.ScalarExpression.NewScalarBoundReference(f, Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
            }
            internal static readonly SecondBoolReference Instance = new SecondBoolReference();
        }

        /// <summary>
        /// Projects a group to its work id, the first component; the list of call tuples is
        /// dropped.
        /// </summary>
        [Serializable]
        internal sealed class FirstItemSelector : FSharpFunc<Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>>, string>
        {
            [DebuggerNonUserCode]
            internal FirstItemSelector()
            {
            }
            public override string Invoke(Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>> tupledArg)
            {
                return tupledArg.Item1;
            }
            internal static readonly FirstItemSelector Instance = new FirstItemSelector();
        }

        /// <summary>
        /// Tests one group against a fixed target work. The result is true when the group is the
        /// target itself, or when WorkConflictsStrict reports a strict conflict between the two
        /// works under the mutex peers, passive peers and indexed zones.
        /// </summary>
        [Serializable]
        internal sealed class ArbitrationPeerPredicate : FSharpFunc<Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>>, bool>
        {
            public FSharpMap<string, Melronor.Ir.IrWork> byWorkId;
            public FSharpMap<string, FSharpList<string>> mutexPeersById;
            public FSharpMap<string, FSharpList<Melronor.Ir.IrWork>> passivePeersById;
            public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;
            /// <summary>
            /// The work id every group is compared with; set per use by ArbitrationCompositeCheck.
            /// </summary>
            public string TargetWorkId;
            [DebuggerNonUserCode]
            internal ArbitrationPeerPredicate(FSharpMap<string, Melronor.Ir.IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<Melronor.Ir.IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, string targetWorkId)
            {
                this.byWorkId = byWorkId;
                this.mutexPeersById = mutexPeersById;
                this.passivePeersById = passivePeersById;
                this.zonesIndexedForArb = zonesIndexedForArb;
                this.TargetWorkId = targetWorkId;
            }
            public override bool Invoke(Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>> tupledArg)
            {
                string a = tupledArg.Item1;
                // A work is always counted as compatible with itself. This check also keeps the
                // conflict test and the two map lookups from running when both ids are the same.
                if (string.Equals(TargetWorkId, a))
                {
                    return true;
                }
                // Both ids must be keys of byWorkId, or the map indexer throws
                // KeyNotFoundException. The target work is passed first and the group's work
                // second.
                return TypedPlcIr.WorkConflictsStrict(mutexPeersById, passivePeersById, zonesIndexedForArb, byWorkId[TargetWorkId], byWorkId[a]);
            }
        }

        /// <summary>
        /// True when the group's work, taken as target, passes ArbitrationPeerPredicate against
        /// every group in comp, meaning it strictly conflicts with each other member. An empty comp
        /// gives true, because ForAll holds on an empty list. For example, with comp [A, B] and
        /// group A, A against A is true, so the result is WorkConflictsStrict for A then B.
        /// </summary>
        [Serializable]
        internal sealed class ArbitrationCompositeCheck : FSharpFunc<Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>>, bool>
        {
            public FSharpMap<string, Melronor.Ir.IrWork> byWorkId;
            public FSharpMap<string, FSharpList<string>> mutexPeersById;
            public FSharpMap<string, FSharpList<Melronor.Ir.IrWork>> passivePeersById;
            public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;
            /// <summary>
            /// The composite whose members are each checked against the group passed to Invoke.
            /// </summary>
            public FSharpList<Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>>> comp;
            [DebuggerNonUserCode]
            internal ArbitrationCompositeCheck(FSharpMap<string, Melronor.Ir.IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<Melronor.Ir.IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, FSharpList<Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>>> comp)
            {
                this.byWorkId = byWorkId;
                this.mutexPeersById = mutexPeersById;
                this.passivePeersById = passivePeersById;
                this.zonesIndexedForArb = zonesIndexedForArb;
                this.comp = comp;
            }
            public override bool Invoke(Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>> tupledArg)
            {
                string a = tupledArg.Item1;
                // A new predicate is built on each call, with the group's id as target, so no
                // state carries over between groups.
                return ListModule.ForAll(new ArbitrationPeerPredicate(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, a), comp);
            }
        }

        /// <summary>
        /// Turns the eighth element of a call tuple, held as Rest.Item1 of the nested one-string
        /// tuple, into a BOOL bound reference. It holds no state, so one shared Instance is used.
        /// </summary>
        [Serializable]
        internal sealed class RestBoolReference : FSharpFunc<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>, Melronor.Ir.ScalarExpression>
        {
            [DebuggerNonUserCode]
            internal RestBoolReference()
            {
            }
            public override Melronor.Ir.ScalarExpression Invoke(Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>> tupledArg)
            {
                string h = tupledArg.Rest.Item1;
                return Melronor.Ir.ScalarExpression.NewScalarBoundReference(h, Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
            }
            internal static readonly RestBoolReference Instance = new RestBoolReference();
        }

        /// <summary>
        /// For a group whose id differs from TaskId, builds Some of the AND of two terms. The first
        /// is the peer's BOOL flag named by anyPreByTid; the second is mutexEligibilityExpr for
        /// that peer and TaskId. The task's own group yields no term. A peer id missing from
        /// anyPreByTid makes the Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        [Serializable]
        internal sealed class ExclusionConditionFactory : FSharpFunc<Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>>, FSharpOption<Melronor.Ir.ScalarExpression>>
        {
            public FSharpMap<string, Melronor.Ir.IrWork> byWorkId;
            /// <summary>
            /// Signal names keyed by task id, passed through to mutexEligibilityExpr and not read
            /// here directly.
            /// </summary>
            public Dictionary<string, string> b2EligByTid;
            /// <summary>
            /// Maps each task id to the name of its BOOL signal, which becomes the left operand of
            /// the AND.
            /// </summary>
            public Dictionary<string, string> anyPreByTid;
            public string TaskId;
            [DebuggerNonUserCode]
            internal ExclusionConditionFactory(FSharpMap<string, Melronor.Ir.IrWork> byWorkId, Dictionary<string, string> b2EligByTid, Dictionary<string, string> anyPreByTid, string taskId)
            {
                this.byWorkId = byWorkId;
                this.b2EligByTid = b2EligByTid;
                this.anyPreByTid = anyPreByTid;
                this.TaskId = taskId;
            }
            public override FSharpOption<Melronor.Ir.ScalarExpression> Invoke(Tuple<string, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>> tupledArg)
            {
                string a = tupledArg.Item1;
                // The string comparison is ordinal, so ids that differ only in case count as
                // different tasks.
                if (!string.Equals(a, TaskId))
                {
                    return FSharpOption<Melronor.Ir.ScalarExpression>.Some(
                      TypedPlcIr.sAnd(
                        Melronor.Ir.ScalarExpression.NewScalarBoundReference(
                          anyPreByTid[a], Melronor.Ir.ScalarKind.BooleanKind, "BOOL"),
                        TypedPlcIr.mutexEligibilityExpr(byWorkId, b2EligByTid, a, TaskId)));
                }
                // A null FSharpOption is None, so the task never gets an exclusion term against
                // itself.
                return null;
            }
        }

        /// <summary>
        /// True for call tuples whose call spec, the second element, has ReuseCompleted set; only
        /// that flag is read.
        /// </summary>
        [Serializable]
        internal sealed class ReuseCompletedPredicate2 : FSharpFunc<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>, bool>
        {
            [DebuggerNonUserCode]
            internal ReuseCompletedPredicate2()
            {
            }
            public override bool Invoke(Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>> tupledArg)
            {
                Melronor.Ir.IrCallSpec b = tupledArg.Item2;
                return b.ReuseCompleted;
            }
            internal static readonly ReuseCompletedPredicate2 Instance = new ReuseCompletedPredicate2();
        }

        /// <summary>
        /// The exact negation of ReuseCompletedPredicate2. Filtering one list by each of the two
        /// predicates splits it into two parts with no overlap that together cover every tuple.
        /// </summary>
        [Serializable]
        internal sealed class ReuseNotCompletedPredicate : FSharpFunc<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>, bool>
        {
            [DebuggerNonUserCode]
            internal ReuseNotCompletedPredicate()
            {
            }
            public override bool Invoke(Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>> tupledArg)
            {
                Melronor.Ir.IrCallSpec b = tupledArg.Item2;
                return !b.ReuseCompleted;
            }
            internal static readonly ReuseNotCompletedPredicate Instance = new ReuseNotCompletedPredicate();
        }
    }
}
