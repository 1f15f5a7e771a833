/*
 * These F# function objects feed a runtime stall check for a control project, and every captured
 * value is set once in a constructor. Two binders take a project IR and call
 * CreateFeedbackSelector with their captured values. Each returns a function that takes a list or
 * an array of scan snapshots and yields an optional function from int to name/value pairs. Other
 * predicates sort works by origin, passive or cold-input status, or test each ScanSnapshot of an
 * IR trace for phase, output-flag, token and exec-count conditions. The rest rewrite origin-stall
 * findings and pass curried formatter arguments one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        internal sealed partial class SnapshotFeedbackClosure : FSharpFunc<List<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>>
        {
            /// <summary>
            /// Hands the List straight to the captured selector, which takes an
            /// IReadOnlyList&lt;ScanSnapshot&gt;; List&lt;T&gt; implements that interface, so no
            /// conversion step is needed.
            /// </summary>
            public override FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>> Invoke(List<ScanSnapshot> snapshots)
            {
                return this.Inner.Invoke(snapshots);
            }
        }

        /// <summary>
        /// Binds the selector to a project IR. The four captured values are the fixed part, and
        /// Invoke supplies the project IR. The result accepts a List&lt;ScanSnapshot&gt;, while
        /// SnapshotArrayBinder builds the same selector for arrays.
        /// </summary>
        [Serializable]
        internal sealed class ControlProjectBinder : FSharpFunc<Ir.ControlProjectIr, FSharpFunc<List<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>>>
        {
            /// <summary>
            /// The four fields are stored by the constructor and passed unchanged, together with
            /// the project IR, to CreateFeedbackSelector on every Invoke call.
            /// </summary>
            public Ir.ControlProjectIr cutIr;
            public Codegen.PlcProgram.CanonicalStVerificationProgram canonProg;
            public FSharpSet<string> inputVarNames;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpMap<string, string> ioInputChannelByPlant;
            [DebuggerNonUserCode]
            internal ControlProjectBinder(Ir.ControlProjectIr cutIr, Codegen.PlcProgram.CanonicalStVerificationProgram canonProg, FSharpSet<string> inputVarNames, FSharpMap<string, string> ioInputChannelByPlant)
            {
                this.cutIr = cutIr;
                this.canonProg = canonProg;
                this.inputVarNames = inputVarNames;
                this.ioInputChannelByPlant = ioInputChannelByPlant;
            }
            public override FSharpFunc<List<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>> Invoke(Ir.ControlProjectIr projectIr)
            {
                // A new selector is built on each Invoke, so binding two project IRs gives two
                // independent selectors over the same captured cut IR, program and name sets.
                FSharpFunc<IReadOnlyList<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>> selector = RuntimeEngine.CreateFeedbackSelector(cutIr, canonProg, inputVarNames, ioInputChannelByPlant, projectIr);
                return new RuntimeEngine.SnapshotFeedbackClosure(selector);
            }
        }

        /// <summary>
        /// A stateless predicate, shared through the Instance singleton, that accepts a work when
        /// it is an origin work or when its SystemKind equals PassiveSystem.
        /// </summary>
        [Serializable]
        internal sealed class IsPassiveOrOriginWork : FSharpFunc<Ir.IrWork, bool>
        {
            [DebuggerNonUserCode]
            internal IsPassiveOrOriginWork()
            {
            }
            public override bool Invoke(Ir.IrWork w)
            {
                // Origin works are accepted before SystemKind is checked, so an origin work passes
                // whatever its system kind is.
                if (w.IsOriginWork)
                {
                    return true;
                }
                // Uses F# structural equality through GenericEqualityComparer, so a SystemKind
                // value equal to PassiveSystem matches even if it is a different object.
                return w.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer);
            }
            internal static readonly RuntimeEngine.IsPassiveOrOriginWork Instance = new RuntimeEngine.IsPassiveOrOriginWork();
        }

        /// <summary>
        /// Returns the command-start name of a work when that name is in coldInputSet, and
        /// otherwise None. For example, if CmdStartByWorkId maps "W1" to "cmdA" and coldInputSet
        /// contains "cmdA", Invoke("W1") gives Some "cmdA".
        /// </summary>
        [Serializable]
        internal sealed class FindColdInputWork : FSharpFunc<string, FSharpOption<string>>
        {
            public Codegen.PlcProgram.CanonicalStVerificationProgram canonProg;
            public FSharpSet<string> coldInputSet;
            [DebuggerNonUserCode]
            internal FindColdInputWork(Codegen.PlcProgram.CanonicalStVerificationProgram canonProg, FSharpSet<string> coldInputSet)
            {
                this.canonProg = canonProg;
                this.coldInputSet = coldInputSet;
            }
            public override FSharpOption<string> Invoke(string wid)
            {
                // A work id with no entry in CmdStartByWorkId gives None here, and the method
                // returns None without consulting coldInputSet.
                FSharpOption<string> cmdStart = MapModule.TryFind<string, string>(wid, canonProg.CmdStartByWorkId);
                // F# represents None as null, so the non-null test means the work id had a
                // command-start entry.
                if (cmdStart != null)
                {
                    if (coldInputSet.Contains(cmdStart.Value))
                    {
                        string cmd = cmdStart.Value;
                        return FSharpOption<string>.Some(cmd);
                    }
                }
                // Reached both for an unmapped work id and for a command start that is not in the
                // cold-input set; callers cannot tell these two cases apart.
                return null;
            }
        }

        /// <summary>
        /// The boolean form of FindColdInputWork, using the same lookup and set test. It is true
        /// exactly when FindColdInputWork would return Some.
        /// </summary>
        [Serializable]
        internal sealed class IsColdInputWork : FSharpFunc<string, bool>
        {
            public Codegen.PlcProgram.CanonicalStVerificationProgram canonProg;
            public FSharpSet<string> coldInputSet;
            [DebuggerNonUserCode]
            internal IsColdInputWork(Codegen.PlcProgram.CanonicalStVerificationProgram canonProg, FSharpSet<string> coldInputSet)
            {
                this.canonProg = canonProg;
                this.coldInputSet = coldInputSet;
            }
            public override bool Invoke(string wid)
            {
                FSharpOption<string> cmdStart = MapModule.TryFind<string, string>(wid, canonProg.CmdStartByWorkId);
                // An unmapped work id counts as not cold, in the same way FindColdInputWork
                // returns None for it.
                if (cmdStart == null)
                {
                    return false;
                }
                return coldInputSet.Contains(cmdStart.Value);
            }
        }

        /// <summary>
        /// Lets the shared IReadOnlyList-based selector be called with a ScanSnapshot array; arrays
        /// implement IReadOnlyList&lt;T&gt;, so Invoke passes the array straight through.
        /// </summary>
        [Serializable]
        internal sealed class SnapshotArrayAdapter : FSharpFunc<ScanSnapshot[], FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<IReadOnlyList<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>> Inner;
            [DebuggerNonUserCode]
            internal SnapshotArrayAdapter(FSharpFunc<IReadOnlyList<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>> Invoke(ScanSnapshot[] snapshots)
            {
                return this.Inner.Invoke(snapshots);
            }
        }

        /// <summary>
        /// Works like ControlProjectBinder, but the function it returns takes ScanSnapshot[]
        /// instead of List&lt;ScanSnapshot&gt;. Both binders build the selector through the same
        /// CreateFeedbackSelector call.
        /// </summary>
        [Serializable]
        internal sealed class SnapshotArrayBinder : FSharpFunc<Ir.ControlProjectIr, FSharpFunc<ScanSnapshot[], FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>>>
        {
            public Ir.ControlProjectIr cutIr;
            public Codegen.PlcProgram.CanonicalStVerificationProgram canonProg;
            public FSharpSet<string> inputVarNames;
            public FSharpMap<string, string> ioInputChannelByPlant;
            [DebuggerNonUserCode]
            internal SnapshotArrayBinder(Ir.ControlProjectIr cutIr, Codegen.PlcProgram.CanonicalStVerificationProgram canonProg, FSharpSet<string> inputVarNames, FSharpMap<string, string> ioInputChannelByPlant)
            {
                this.cutIr = cutIr;
                this.canonProg = canonProg;
                this.inputVarNames = inputVarNames;
                this.ioInputChannelByPlant = ioInputChannelByPlant;
            }
            public override FSharpFunc<ScanSnapshot[], FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>> Invoke(Ir.ControlProjectIr projectIr)
            {
                FSharpFunc<IReadOnlyList<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, Ir.ScalarValue>>>>> selector = RuntimeEngine.CreateFeedbackSelector(cutIr, canonProg, inputVarNames, ioInputChannelByPlant, projectIr);
                return new RuntimeEngine.SnapshotArrayAdapter(selector);
            }
        }

        /// <summary>
        /// A constant predicate that rejects every snapshot, shared through Instance. An Exists
        /// over it is always false, and a filter over it always gives an empty result.
        /// </summary>
        [Serializable]
        internal sealed class NeverMatchSnapshot : FSharpFunc<ScanSnapshot, bool>
        {
            [DebuggerNonUserCode]
            internal NeverMatchSnapshot()
            {
            }
            public override bool Invoke(ScanSnapshot snapshot)
            {
                return false;
            }
            internal static readonly RuntimeEngine.NeverMatchSnapshot Instance = new RuntimeEngine.NeverMatchSnapshot();
        }

        /// <summary>
        /// The innermost link of a curried formatter string -&gt; int -&gt; bool -&gt; bool -&gt;
        /// string; it applies the last bool and returns the finished text.
        /// </summary>
        [Serializable]
        internal sealed class BoolStringFormatter : FSharpFunc<bool, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<bool, string> Inner;
            [DebuggerNonUserCode]
            internal BoolStringFormatter(FSharpFunc<bool, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(bool value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first bool argument and wraps the remaining one-argument function in a
        /// BoolStringFormatter.
        /// </summary>
        [Serializable]
        internal sealed class BoolPartialFormatter : FSharpFunc<bool, FSharpFunc<bool, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<bool, FSharpFunc<bool, string>> Inner;
            [DebuggerNonUserCode]
            internal BoolPartialFormatter(FSharpFunc<bool, FSharpFunc<bool, string>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<bool, string> Invoke(bool value)
            {
                FSharpFunc<bool, string> next = this.Inner.Invoke(value);
                return new RuntimeEngine.BoolStringFormatter(next);
            }
        }

        /// <summary>
        /// Applies the int argument and wraps the remaining bool -&gt; bool -&gt; string function
        /// in a BoolPartialFormatter.
        /// </summary>
        [Serializable]
        internal sealed class IntBoolPartialFormatter : FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, string>>> Inner;
            [DebuggerNonUserCode]
            internal IntBoolPartialFormatter(FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, string>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<bool, FSharpFunc<bool, string>> Invoke(int value)
            {
                FSharpFunc<bool, FSharpFunc<bool, string>> next = this.Inner.Invoke(value);
                return new RuntimeEngine.BoolPartialFormatter(next);
            }
        }

        /// <summary>
        /// The outermost wrapper of the chain. After the string argument, each Invoke applies one
        /// argument and wraps the rest, so f "W" 3 true false flows through
        /// IntBoolPartialFormatter, BoolPartialFormatter and BoolStringFormatter to a string.
        /// </summary>
        [Serializable]
        internal sealed class StringIntPartialFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, string>>>> Inner;
            [DebuggerNonUserCode]
            internal StringIntPartialFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, string>>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, string>>> Invoke(string value)
            {
                FSharpFunc<int, FSharpFunc<bool, FSharpFunc<bool, string>>> next = this.Inner.Invoke(value);
                return new RuntimeEngine.IntBoolPartialFormatter(next);
            }
        }

        /// <summary>
        /// Replaces the message of origin-stall findings and keeps their workKey and stallCode. It
        /// is stateless and shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class OriginStallMessageRewriter : FSharpFunc<StallFinding, StallFinding>
        {
            [DebuggerNonUserCode]
            internal OriginStallMessageRewriter()
            {
            }
            public override StallFinding Invoke(StallFinding f)
            {
                // string.Equals is ordinal and case-sensitive, so only this exact code triggers
                // the rewrite.
                if (string.Equals(f.stallCode, "DS2-ORIGIN-STALL"))
                {
                    // The %s placeholder receives f.workKey, so the new message names the stalled
                    // work. A new StallFinding is built rather than the input being changed.
                    return new StallFinding(f.workKey, f.stallCode, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Origin flow work '%s' stalled in closed-execution IR verification (shipped ST cold-boot reached 30(AUTO_READY); check whether an origin Call invokes an initially 'finished' device without 'reuse completed' or physical level 'input').")).Invoke(f.workKey));
                }
                // Findings with any other stall code are returned as the same object, unchanged.
                return f;
            }
            internal static readonly RuntimeEngine.OriginStallMessageRewriter Instance = new RuntimeEngine.OriginStallMessageRewriter();
        }

        /// <summary>
        /// True when the snapshot shows work w outside phase "Ready", or in "Ready" with its output
        /// flag set. It is false only when the work is Ready and its output flag is off.
        /// </summary>
        [Serializable]
        internal sealed class WorkNotReadyInSnapshot : FSharpFunc<ScanSnapshot, bool>
        {
            public Ir.IrWork w;
            [DebuggerNonUserCode]
            internal WorkNotReadyInSnapshot(Ir.IrWork w)
            {
                this.w = w;
            }
            public override bool Invoke(ScanSnapshot r)
            {
                // The phase test comes first, so the output flag is read only for works that are
                // still in "Ready".
                if (!string.Equals(r.phaseMap[w.Id], "Ready"))
                {
                    return true;
                }
                return r.outputFlags[w.Id];
            }
        }

        /// <summary>
        /// True if at least one snapshot in irTrace passes WorkNotReadyInSnapshot for the work,
        /// meaning the work left Ready or raised its output at some point. An empty trace gives
        /// false.
        /// </summary>
        [Serializable]
        internal sealed class WorkAppearsInTrace : FSharpFunc<Ir.IrWork, bool>
        {
            public FSharpList<ScanSnapshot> irTrace;
            [DebuggerNonUserCode]
            internal WorkAppearsInTrace(FSharpList<ScanSnapshot> irTrace)
            {
                this.irTrace = irTrace;
            }
            public override bool Invoke(Ir.IrWork w)
            {
                // ListModule.Exists stops at the first matching snapshot, so later snapshots are
                // not examined once one matches.
                return ListModule.Exists<ScanSnapshot>(new RuntimeEngine.WorkNotReadyInSnapshot(w), irTrace);
            }
        }

        /// <summary>
        /// Reads the output flag of a work id within one fixed snapshot. ComparedWorkStalled uses
        /// it to test whether any compared work has its flag set in that snapshot.
        /// </summary>
        [Serializable]
        internal sealed class WorkCompletedLookup : FSharpFunc<string, bool>
        {
            public ScanSnapshot r;
            [DebuggerNonUserCode]
            internal WorkCompletedLookup(ScanSnapshot r)
            {
                this.r = r;
            }
            public override bool Invoke(string wid)
            {
                return this.r.outputFlags[wid];
            }
        }

        /// <summary>
        /// Matches only the work whose Id equals wid4 and returns that work's InitialFinished;
        /// every other work gives false. Run through Exists over a list, it asks whether wid4 is
        /// listed there as initially finished.
        /// </summary>
        [Serializable]
        internal sealed class WorkInitiallyFinished : FSharpFunc<Ir.IrWork, bool>
        {
            public string wid4;
            [DebuggerNonUserCode]
            internal WorkInitiallyFinished(string wid4)
            {
                this.wid4 = wid4;
            }
            public override bool Invoke(Ir.IrWork w)
            {
                if (string.Equals(w.Id, this.wid4))
                {
                    return w.InitialFinished;
                }
                return false;
            }
        }

        /// <summary>
        /// The per-snapshot test for one compared work. It is true if any id in compareWorkIds has
        /// its output flag set. Otherwise it is true only when wid4 has left "Ready" and is not an
        /// initially finished work in compareWorks. For example, with all flags off, wid4 in
        /// "Going" and not initially finished, the result is true; if wid4 is initially finished,
        /// it is false.
        /// </summary>
        [Serializable]
        internal sealed class ComparedWorkStalled : FSharpFunc<ScanSnapshot, bool>
        {
            public FSharpList<Ir.IrWork> compareWorks;
            public FSharpList<string> compareWorkIds;
            public string wid4;
            [DebuggerNonUserCode]
            internal ComparedWorkStalled(FSharpList<Ir.IrWork> compareWorks, FSharpList<string> compareWorkIds, string wid4)
            {
                this.compareWorks = compareWorks;
                this.compareWorkIds = compareWorkIds;
                this.wid4 = wid4;
            }
            public override bool Invoke(ScanSnapshot r)
            {
                // Any completed compared work decides the result at once, so the phase of wid4 is
                // not consulted in that case.
                if (ListModule.Exists<string>(new RuntimeEngine.WorkCompletedLookup(r), this.compareWorkIds))
                {
                    return true;
                }
                if (!string.Equals(r.phaseMap[wid4], "Ready"))
                {
                    // A wid4 that starts as finished is allowed to be outside Ready without
                    // counting as a match. If wid4 is not in compareWorks at all, Exists gives
                    // false, so the result is true.
                    return !ListModule.Exists<Ir.IrWork>(new RuntimeEngine.WorkInitiallyFinished(wid4), this.compareWorks);
                }
                return false;
            }
        }

        /// <summary>
        /// Works the same way as WorkInitiallyFinished, but for wid5; it yields true only for the
        /// work with that id whose InitialFinished is set.
        /// </summary>
        [Serializable]
        internal sealed class WorkInitiallyFinishedById : FSharpFunc<Ir.IrWork, bool>
        {
            public string wid5;
            [DebuggerNonUserCode]
            internal WorkInitiallyFinishedById(string wid5)
            {
                this.wid5 = wid5;
            }
            public override bool Invoke(Ir.IrWork w)
            {
                if (string.Equals(w.Id, this.wid5))
                {
                    return w.InitialFinished;
                }
                return false;
            }
        }

        /// <summary>
        /// True when work wid5 has started or finished in this snapshot. "Going" always counts.
        /// "Finish" counts only when the work did not start finished. Otherwise its execution count
        /// must go past a baseline of 1 for an initially finished work, or 0 for any other work.
        /// </summary>
        [Serializable]
        internal sealed class WorkStartedOrCounted : FSharpFunc<ScanSnapshot, bool>
        {
            public string wid5;
            public bool initFin5;
            [DebuggerNonUserCode]
            internal WorkStartedOrCounted(string wid5, bool initFin5)
            {
                this.wid5 = wid5;
                this.initFin5 = initFin5;
            }
            public override bool Invoke(ScanSnapshot r)
            {
                // A "Going" phase skips every later check and returns true.
                if (!string.Equals(r.phaseMap[wid5], "Going"))
                {
                    bool finished;
                    if (!this.initFin5)
                    {
                        // For a work that starts finished, the "Finish" phase is already present
                        // at startup, so it is not taken as evidence of progress.
                        finished = string.Equals(r.phaseMap[wid5], "Finish");
                    }
                    else
                    {
                        finished = false;
                    }
                    if (!finished)
                    {
                        // Examples: with initFin5 false, phase "Ready" and an exec count of 1, 1 >
                        // 0 gives true. With initFin5 true, phase "Finish" and an exec count of 1,
                        // 1 > 1 gives false; a count of 2 would give true.
                        return r.execIdMap[wid5] > (this.initFin5 ? 1 : 0);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// True unless work wid is in "Ready" with its output flag off and zero tokens. Any one of
        /// the three conditions being present makes the work count as pending.
        /// </summary>
        [Serializable]
        internal sealed class ReadyWorkPending : FSharpFunc<ScanSnapshot, bool>
        {
            public string wid;
            [DebuggerNonUserCode]
            internal ReadyWorkPending(string wid)
            {
                this.wid = wid;
            }
            public override bool Invoke(ScanSnapshot r)
            {
                // The phase and flag tests run first, so tokenCounts is read only for a Ready work
                // whose output flag is off.
                if (!string.Equals(r.phaseMap[wid], "Ready") || r.outputFlags[wid]) return true;
                return r.tokenCounts[wid] > 0;
            }
        }

        /// <summary>
        /// True when work wid1 is exactly in phase "Ready"; the comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        [Serializable]
        internal sealed class IsWorkReady : FSharpFunc<ScanSnapshot, bool>
        {
            public string wid1;
            [DebuggerNonUserCode]
            internal IsWorkReady(string wid1)
            {
                this.wid1 = wid1;
            }
            public override bool Invoke(ScanSnapshot r)
            {
                return string.Equals(r.phaseMap[wid1], "Ready");
            }
        }

        /// <summary>
        /// True when work wid1 is exactly in phase "Going", with the same exact-match comparison as
        /// IsWorkReady.
        /// </summary>
        [Serializable]
        internal sealed class IsWorkGoing : FSharpFunc<ScanSnapshot, bool>
        {
            public string wid1;
            [DebuggerNonUserCode]
            internal IsWorkGoing(string wid1)
            {
                this.wid1 = wid1;
            }
            public override bool Invoke(ScanSnapshot r)
            {
                return string.Equals(r.phaseMap[wid1], "Going");
            }
        }

        /// <summary>
        /// The inner link of a two-argument string function; it applies the second string and
        /// returns the result.
        /// </summary>
        [Serializable]
        internal sealed class StringPipeFunc : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal StringPipeFunc(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first string argument and wraps the remaining one-argument function in a
        /// StringPipeFunc.
        /// </summary>
        [Serializable]
        internal sealed class StringPairFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal StringPairFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new RuntimeEngine.StringPipeFunc(next);
            }
        }

        /// <summary>
        /// Has the same shape as StringPipeFunc and forms the inner link for StringCurryFunc.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapper : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal StringFuncWrapper(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Works like StringPairFunc, but wraps the partly applied function in a StringFuncWrapper.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal StringCurryFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new RuntimeEngine.StringFuncWrapper(next);
            }
        }

        [Serializable]
        internal sealed partial class ForcedGoingRewriter : FSharpFunc<System.Text.RegularExpressions.Match, string>
        {
            /// <summary>
            /// The canonical work symbols that are available when each regular-expression Match is
            /// turned into its replacement text.
            /// </summary>
            public Codegen.PlcProgram.CanonicalWorkSymbolSet WorkSymbols;
            /// <summary>
            /// A per-instance flag for the rewrite, stored by the constructor and not changed
            /// afterward. Two rewriters over the same symbols can therefore differ only in this
            /// value.
            /// </summary>
            public bool wid1NeedForcedGoing;
            [DebuggerNonUserCode]
            internal ForcedGoingRewriter(Codegen.PlcProgram.CanonicalWorkSymbolSet workSymbols, bool wid1NeedForcedGoing)
            {
                this.WorkSymbols = workSymbols;
                this.wid1NeedForcedGoing = wid1NeedForcedGoing;
            }
        }
    }
}
