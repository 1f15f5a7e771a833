/*
 * Defines the F# closure objects the runtime engine uses to read a snapshot of per-work runtime
 * state, to index resolved calls by target, and to evaluate interlock guards. Most readers hold a
 * snapshot map keyed by work id and return one field of that work's WorkRuntimeState, taking a
 * (work id, bool) pair and ignoring the bool. The call-mapping closures turn each work's resolved
 * call list into (target, (work id, call index)) entries, and selector singletons then take those
 * entries apart. InterlockCheck chooses a transfer-field map for a work and hands it, along with
 * shared mutable ref cells, to EvaluateGuard. The currying adapters apply one argument at a time
 * and wrap what remains in another adapter.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        internal sealed partial class CurriedMapper7 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
        {
            /// <summary>
            /// Applies the first string argument to Inner, which yields a function expecting six
            /// more strings. That result is wrapped in CurriedMapper6, so each later argument
            /// removes one layer until the final string result is produced.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> next = Inner.Invoke(arg10);
                // The wrapper keeps each remaining step an adapter instance, so partial
                // application goes through this closure chain rather than through Inner directly.
                return new CurriedMapper6(next);
            }
        }

        /// <summary>
        /// Final stage of the int currying chain: it holds a one-argument int-to-string function
        /// and forwards calls to it unchanged.
        /// </summary>
        internal sealed class IntToStringAdapter2 : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringAdapter2(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument int-to-string function in curried form: applying the first int gives a
        /// function that still needs the second int.
        /// </summary>
        internal sealed class CurriedIntToStringAdapter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal CurriedIntToStringAdapter(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int arg10)
            {
                // For an Inner that concatenates, Invoke(3) returns Inner's partial function for
                // 3, and a later Invoke(4) on the wrapper forwards 4 to it.
                FSharpFunc<int, string> next = Inner.Invoke(arg10);
                return new IntToStringAdapter2(next);
            }
        }

        /// <summary>
        /// Predicate over a (work, interlock spec) pair that reports whether the spec's guard
        /// expression passes for that work. All captured state is set once in the constructor and
        /// shared by every Invoke on this instance.
        /// </summary>
        internal sealed class InterlockCheck : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ScanState state;
            public GuardEnvironment guardEnv;
            public FSharpFunc<string, bool> finishOf;
            /// <summary>
            /// Both are mutable ref cells mapping work id to a field-name/value map. They go to
            /// WorkTransferFields as cells, so any change made through them can be seen by later
            /// checks and by the code that created this closure.
            /// </summary>
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            /// <summary>
            /// Passed to EvaluateGuard as the same cell on every call, so any advance of the
            /// counter carries over from one guard evaluation to the next.
            /// </summary>
            public FSharpRef<int> observationOrdinal;
            /// <summary>
            /// Optional (owner work id, transfer fields) pair. When it is present and matches the
            /// checked work, its map replaces the computed transfer fields.
            /// </summary>
            public FSharpOption<Tuple<string, FSharpMap<string, ScalarValue>>> ownerTfOpt;

            internal InterlockCheck(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ScanState state, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, FSharpOption<Tuple<string, FSharpMap<string, ScalarValue>>> ownerTfOpt)
            {
                this.observer = observer;
                this.state = state;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.ownerTfOpt = ownerTfOpt;
            }

            public override bool Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
            {
                IrWork work = tupledArg.Item1;
                IrInterlockSpec spec = tupledArg.Item2;
                // An F# None option is represented as null, so the null test is the None case. The
                // id comparison is ordinal and case-sensitive.
                bool ownsTransferFields = ownerTfOpt != null && string.Equals(work.Id, ownerTfOpt.Value.Item1);
                // Example: with ownerTfOpt = Some("W1", m), checking work "W1" uses m directly.
                // Checking "W2" computes the map from state and the two ref cells for "W2".
                FSharpMap<string, ScalarValue> transferFields = ownsTransferFields
                    ? ownerTfOpt.Value.Item2
                    : RuntimeEngine.WorkTransferFields(state, workTf, pendingEdgeTf, work.Id);
                // The guard is labeled "interlock", the bool argument is passed as true, and the
                // spec's expression is wrapped in Some. The bool returned by EvaluateGuard is
                // returned unchanged.
                return RuntimeEngine.EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, transferFields, work, "interlock", true, FSharpOption<string>.Some(spec.Expr));
            }
        }

        /// <summary>
        /// Drops the target from a (target, (work id, call index)) entry and keeps the (work id,
        /// call index) pair.
        /// </summary>
        internal sealed class TupleSecondSelector : FSharpFunc<Tuple<string, Tuple<string, int>>, Tuple<string, int>>
        {
            internal TupleSecondSelector()
            {
            }

            public override Tuple<string, int> Invoke(Tuple<string, Tuple<string, int>> tupledArg)
            {
                return tupledArg.Item2;
            }

            /// <summary>
            /// The selector captures no state, so one shared instance serves every use.
            /// </summary>
            internal static readonly TupleSecondSelector Instance = new TupleSecondSelector();
        }

        /// <summary>
        /// Keeps the key of a (key, entry list) pair and replaces each entry with its (work id,
        /// call index) part. Example: ("T1", [("T1", ("W1", 0)), ("T1", ("W2", 2))]) becomes ("T1",
        /// [("W1", 0), ("W2", 2)]).
        /// </summary>
        internal sealed class ReceiptListProjector : FSharpFunc<Tuple<string, FSharpList<Tuple<string, Tuple<string, int>>>>, Tuple<string, FSharpList<Tuple<string, int>>>>
        {
            internal ReceiptListProjector()
            {
            }

            public override Tuple<string, FSharpList<Tuple<string, int>>> Invoke(Tuple<string, FSharpList<Tuple<string, Tuple<string, int>>>> tupledArg)
            {
                string key = tupledArg.Item1;
                FSharpList<Tuple<string, Tuple<string, int>>> entries = tupledArg.Item2;
                // List order is preserved, so the pairs stay in the order of the input entries. An
                // empty list gives an empty list.
                return new Tuple<string, FSharpList<Tuple<string, int>>>(key, ListModule.Map<Tuple<string, Tuple<string, int>>, Tuple<string, int>>(TupleSecondSelector.Instance, entries));
            }

            internal static readonly ReceiptListProjector Instance = new ReceiptListProjector();
        }

        /// <summary>
        /// Returns the target of a (target, (work id, call index)) entry. It returns the key that
        /// ReceiptListProjector keeps.
        /// </summary>
        internal sealed class TupleFirstSelector : FSharpFunc<Tuple<string, Tuple<string, int>>, string>
        {
            internal TupleFirstSelector()
            {
            }

            public override string Invoke(Tuple<string, Tuple<string, int>> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly TupleFirstSelector Instance = new TupleFirstSelector();
        }

        /// <summary>
        /// Indexed mapping function that captures the owning work id, so each resolved call records
        /// which work issued it and its position in that work's list.
        /// </summary>
        internal sealed class IndexedCallResolver : OptimizedClosures.FSharpFunc<int, Tuple<IrCallSpec, string, FSharpList<int>>, Tuple<string, Tuple<string, int>>>
        {
            public string cwid;

            internal IndexedCallResolver(string cwid)
            {
                this.cwid = cwid;
            }

            public override Tuple<string, Tuple<string, int>> Invoke(int idxC, Tuple<IrCallSpec, string, FSharpList<int>> tupledArg)
            {
                // The target is the middle tuple item. The IrCallSpec and the int list are not
                // used here.
                string target = tupledArg.Item2;
                return new Tuple<string, Tuple<string, int>>(target, new Tuple<string, int>(cwid, idxC));
            }
        }

        /// <summary>
        /// Turns a (work id, resolved calls) pair into one (target, (work id, index)) entry per
        /// call. Indexes are zero-based positions in the list.
        /// </summary>
        internal sealed class ResolvedCallMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>, FSharpList<Tuple<string, Tuple<string, int>>>>
        {
            internal ResolvedCallMapper()
            {
            }

            public override FSharpList<Tuple<string, Tuple<string, int>>> Invoke(Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> tupledArg)
            {
                string workId = tupledArg.Item1;
                FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> calls = tupledArg.Item2;
                // Example: ("W1", [(s1, "T1", l1), (s2, "T2", l2)]) yields [("T1", ("W1", 0)),
                // ("T2", ("W1", 1))]. An empty call list yields an empty list.
                return ListModule.MapIndexed<Tuple<IrCallSpec, string, FSharpList<int>>, Tuple<string, Tuple<string, int>>>(new IndexedCallResolver(workId), calls);
            }

            internal static readonly ResolvedCallMapper Instance = new ResolvedCallMapper();
        }

        /// <summary>
        /// A work counts here when its tokenRootIdValue in the snapshot is above zero. Zero or
        /// negative values count as not active.
        /// </summary>
        internal sealed class ActiveWorkPredicate : FSharpFunc<IrWork, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal ActiveWorkPredicate(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(IrWork w)
            {
                // The F# Map indexer throws KeyNotFoundException when the work id is absent, so
                // every work passed in must have a snapshot entry.
                return snap[w.Id].tokenRootIdValue > 0;
            }
        }

        /// <summary>
        /// Maps a (string pair key, work list) entry to the key plus whether any listed work passes
        /// ActiveWorkPredicate.
        /// </summary>
        internal sealed class WorkExistsMapper : FSharpFunc<Tuple<Tuple<string, string>, FSharpList<IrWork>>, Tuple<Tuple<string, string>, bool>>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal WorkExistsMapper(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override Tuple<Tuple<string, string>, bool> Invoke(Tuple<Tuple<string, string>, FSharpList<IrWork>> tupledArg)
            {
                Tuple<string, string> key = tupledArg.Item1;
                FSharpList<IrWork> works = tupledArg.Item2;
                // List.exists stops at the first matching work and returns false for an empty
                // list. A key with no works therefore maps to false.
                return new Tuple<Tuple<string, string>, bool>(key, ListModule.Exists<IrWork>(new ActiveWorkPredicate(snap), works));
            }
        }

        /// <summary>
        /// Two-argument predicate that keeps a work id only if it is in the externalStarts set. The
        /// bool argument does not affect the result.
        /// </summary>
        internal sealed class ExternalStartFilter : OptimizedClosures.FSharpFunc<string, bool, bool>
        {
            public FSharpSet<string> externalStarts;

            internal ExternalStartFilter(FSharpSet<string> externalStarts)
            {
                this.externalStarts = externalStarts;
            }

            public override bool Invoke(string wid, bool _arg3)
            {
                return SetModule.Contains<string>(wid, externalStarts);
            }
        }

        /// <summary>
        /// Returns the snapshot's tokenRootIdValue for the work id. Like every reader below, it
        /// throws when the id has no snapshot entry.
        /// </summary>
        internal sealed class StepCountReader : OptimizedClosures.FSharpFunc<string, bool, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal StepCountReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid, bool _arg4)
            {
                return snap[wid].tokenRootIdValue;
            }
        }

        /// <summary>
        /// Returns the snapshot's tokenSpecIdValue for the work id.
        /// </summary>
        internal sealed class OutputCountReader : OptimizedClosures.FSharpFunc<string, bool, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal OutputCountReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid, bool _arg5)
            {
                return snap[wid].tokenSpecIdValue;
            }
        }

        /// <summary>
        /// Reads the work's callPhasesValues through copyReceipts. Unlike the command readers, no
        /// call count is passed.
        /// </summary>
        internal sealed class ReceiptArrayReader : OptimizedClosures.FSharpFunc<string, bool, int[]>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal ReceiptArrayReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int[] Invoke(string wid, bool _arg6)
            {
                return RuntimeEngine.copyReceipts(snap[wid].callPhasesValues);
            }
        }

        internal sealed class AltReceiptArrayReader : OptimizedClosures.FSharpFunc<string, bool, int[]>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal AltReceiptArrayReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int[] Invoke(string wid, bool _arg7)
            {
                // Same shape as ReceiptArrayReader, but the source is callTargetExecIdValues.
                return RuntimeEngine.copyReceipts(snap[wid].callTargetExecIdValues);
            }
        }

        /// <summary>
        /// Reads callCommandExecIdValues through copyCommandReceipts, passing the number of
        /// resolved calls for the work. The work id must therefore be present in both
        /// resolvedCallsByWork and the snapshot.
        /// </summary>
        internal sealed class CommandReceiptReader : OptimizedClosures.FSharpFunc<string, bool, int[]>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;

            internal CommandReceiptReader(FSharpMap<string, WorkRuntimeState> snap, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork)
            {
                this.snap = snap;
                this.resolvedCallsByWork = resolvedCallsByWork;
            }

            public override int[] Invoke(string wid, bool _arg8)
            {
                // Example: a work with three resolved calls passes 3 as the count along with its
                // stored array. FSharpList.Length walks the list, so the cost grows with the
                // number of calls.
                return RuntimeEngine.copyCommandReceipts(resolvedCallsByWork[wid].Length, snap[wid].callCommandExecIdValues);
            }
        }

        /// <summary>
        /// Byte counterpart of the command readers: it passes the resolved call count and
        /// callSenseFlagValues to copyByteReceipts.
        /// </summary>
        internal sealed class ByteReceiptReader : OptimizedClosures.FSharpFunc<string, bool, byte[]>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;

            internal ByteReceiptReader(FSharpMap<string, WorkRuntimeState> snap, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork)
            {
                this.snap = snap;
                this.resolvedCallsByWork = resolvedCallsByWork;
            }

            public override byte[] Invoke(string wid, bool _arg9)
            {
                return RuntimeEngine.copyByteReceipts(resolvedCallsByWork[wid].Length, snap[wid].callSenseFlagValues);
            }
        }

        /// <summary>
        /// Reads callSenseTonMsValues through copyCommandReceipts, using the work's resolved call
        /// count.
        /// </summary>
        internal sealed class SecondaryCommandReceiptReader : OptimizedClosures.FSharpFunc<string, bool, int[]>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;

            internal SecondaryCommandReceiptReader(FSharpMap<string, WorkRuntimeState> snap, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork)
            {
                this.snap = snap;
                this.resolvedCallsByWork = resolvedCallsByWork;
            }

            public override int[] Invoke(string wid, bool _arg10)
            {
                return RuntimeEngine.copyCommandReceipts(resolvedCallsByWork[wid].Length, snap[wid].callSenseTonMsValues);
            }
        }

        /// <summary>
        /// Reads callSenseExecPrevValues through copyCommandReceipts, using the work's resolved
        /// call count.
        /// </summary>
        internal sealed class TertiaryCommandReceiptReader : OptimizedClosures.FSharpFunc<string, bool, int[]>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;

            internal TertiaryCommandReceiptReader(FSharpMap<string, WorkRuntimeState> snap, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork)
            {
                this.snap = snap;
                this.resolvedCallsByWork = resolvedCallsByWork;
            }

            public override int[] Invoke(string wid, bool _arg11)
            {
                return RuntimeEngine.copyCommandReceipts(resolvedCallsByWork[wid].Length, snap[wid].callSenseExecPrevValues);
            }
        }

        /// <summary>
        /// Returns the work's senseFlagsValue byte.
        /// </summary>
        internal sealed class ByteStatusReader : OptimizedClosures.FSharpFunc<string, bool, byte>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal ByteStatusReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override byte Invoke(string wid, bool _arg12)
            {
                return snap[wid].senseFlagsValue;
            }
        }

        /// <summary>
        /// Returns the work's senseTonMsValue.
        /// </summary>
        internal sealed class FirstIndexReader : OptimizedClosures.FSharpFunc<string, bool, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal FirstIndexReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid, bool _arg13)
            {
                return snap[wid].senseTonMsValue;
            }
        }

        /// <summary>
        /// Returns the work's senseExecPrevValue.
        /// </summary>
        internal sealed class LastIndexReader : OptimizedClosures.FSharpFunc<string, bool, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal LastIndexReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid, bool _arg14)
            {
                return snap[wid].senseExecPrevValue;
            }
        }

        /// <summary>
        /// Single-argument predicate that is true only when the work's snapshot phase is
        /// Phase.Finish.
        /// </summary>
        internal sealed class IsFinishedPredicate : FSharpFunc<string, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal IsFinishedPredicate(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(string wid)
            {
                Phase phase = snap[wid].phaseValue;
                // Uses F# generic structural equality on the phase value, so any other phase gives
                // false.
                return phase.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Returns the work's phaseValue from the snapshot.
        /// </summary>
        internal sealed class PhaseReader : OptimizedClosures.FSharpFunc<string, bool, Phase>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal PhaseReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override Phase Invoke(string wid, bool _arg15)
            {
                return snap[wid].phaseValue;
            }
        }

        /// <summary>
        /// Returns the work's elapsedMsValue field.
        /// </summary>
        internal sealed class RetryCountReader : OptimizedClosures.FSharpFunc<string, bool, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal RetryCountReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid, bool _arg16)
            {
                return snap[wid].elapsedMsValue;
            }
        }

        /// <summary>
        /// Returns the work's initialFinishedFlag.
        /// </summary>
        internal sealed class FlagReader : OptimizedClosures.FSharpFunc<string, bool, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal FlagReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(string wid, bool _arg17)
            {
                return snap[wid].initialFinishedFlag;
            }
        }

        /// <summary>
        /// Returns the work's execIdValue.
        /// </summary>
        internal sealed class StepIndexReader : OptimizedClosures.FSharpFunc<string, bool, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal StepIndexReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid, bool _arg18)
            {
                return snap[wid].execIdValue;
            }
        }

        /// <summary>
        /// Reads tokenRootIdValue, the same field as StepCountReader.
        /// </summary>
        internal sealed class EventCountReader : OptimizedClosures.FSharpFunc<string, bool, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal EventCountReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid, bool _arg19)
            {
                return snap[wid].tokenRootIdValue;
            }
        }

        /// <summary>
        /// Reads tokenSpecIdValue, the same field as OutputCountReader.
        /// </summary>
        internal sealed class TotalOutputReader : OptimizedClosures.FSharpFunc<string, bool, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal TotalOutputReader(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string wid, bool _arg20)
            {
                return snap[wid].tokenSpecIdValue;
            }
        }
    }
}
