/*
 * Holds the closure objects the runtime engine passes into F# library calls. Some are Regex
 * replacement builders that emit structured-text assignment lines. Some are curried wrappers that
 * apply string or int arguments one at a time. Others are predicates over scan snapshots, works
 * and mutant results, plus a mutant evaluator that forwards its captured run state to
 * RuntimeEngine.EvaluateMutant. The snapshot-based closures index F# maps by work id, which throws
 * KeyNotFoundException when an id is missing, so every id they are given must appear in the
 * snapshot maps they read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using Melronor.Ir;
using Melronor.Codegen;
using System.Buffers;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    internal sealed partial class OutputNegationFormatter : FSharpFunc<Match, string>
    {
      /// <summary>
      /// Ignores the match entirely, so every match it replaces becomes the same line: the logical
      /// output symbol assigned the negation of the output intent symbol.
      /// </summary>
      public override string Invoke(Match m)
      {
        var vs7 = PrintfModule.PrintFormatToStringThen<FSharpFunc<String, FSharpFunc<String, string>>>(new PrintfFormat<FSharpFunc<String, FSharpFunc<String, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("%s := NOT (%s);"));
        // The curried printf result takes its two %s arguments in order: first the target of the
        // assignment, then the operand inside NOT.
        return vs7.Invoke(WorkSymbols.LogicalOutput).Invoke(WorkSymbols.OutputIntent);
      }
    }
    /// <summary>
    /// Applies the last string argument of a curried chain; it ends the sequence Quad to Triple to
    /// Pair to this class.
    /// </summary>
    [Serializable]
    internal sealed class PartialApplyStringFunc : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;
      [DebuggerNonUserCode]
      internal PartialApplyStringFunc(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      public override string Invoke(string value)
      {
        return innerFunc.Invoke(value);
      }
    }
    [Serializable]
    internal sealed class PartialApplyStringPair : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      [DebuggerNonUserCode]
      internal PartialApplyStringPair(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      /// <summary>
      /// Applies one argument to the inner function and rewraps the partial result, so the caller
      /// still sees a one-argument-at-a-time function.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = innerFunc.Invoke(value);
        return new RuntimeEngine.PartialApplyStringFunc(next);
      }
    }
    [Serializable]
    internal sealed class PartialApplyStringTriple : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;
      [DebuggerNonUserCode]
      internal PartialApplyStringTriple(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      /// <summary>
      /// Same step as the pair wrapper, one level deeper: after this argument, two strings remain
      /// to be supplied.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = innerFunc.Invoke(value);
        return new RuntimeEngine.PartialApplyStringPair(next);
      }
    }
    /// <summary>
    /// Outermost of the string wrappers; four successive Invoke calls, each supplying one string,
    /// yield the final string.
    /// </summary>
    [Serializable]
    internal sealed class PartialApplyStringQuad : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc;
      [DebuggerNonUserCode]
      internal PartialApplyStringQuad(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = innerFunc.Invoke(value);
        return new RuntimeEngine.PartialApplyStringTriple(next);
      }
    }
    /// <summary>
    /// Builds a two-line replacement from the captured work symbol set and the regex's first
    /// capture group.
    /// </summary>
    [Serializable]
    internal sealed class TransferAssignmentFormatter : FSharpFunc<Match, string>
    {
      public Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet workSymbols;
      [DebuggerNonUserCode]
      internal TransferAssignmentFormatter(Melronor.Codegen.PlcProgram.CanonicalWorkSymbolSet workSymbols)
      {
        this.workSymbols = workSymbols;
      }
      public override string Invoke(Match m)
      {
        var vs8 = PrintfModule.PrintFormatToStringThen<FSharpFunc<String, FSharpFunc<String, FSharpFunc<String, FSharpFunc<String, string>>>>>(new PrintfFormat<FSharpFunc<String, FSharpFunc<String, FSharpFunc<String, FSharpFunc<String, string>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string, string, string>>("%s := %s;\n%s := (%s + 999);"));
        // Arguments fill the four %s slots in order. The elapsed symbol receives the captured
        // group 1 text, and the token root symbol is assigned its own value plus 999, so the same
        // symbol fills both of the last two slots.
        return vs8.Invoke(workSymbols.ElapsedClr).Invoke(m.Groups[1].Value).Invoke(workSymbols.TokenRoot).Invoke(workSymbols.TokenRoot);
      }
    }
    /// <summary>
    /// Final stage of a string-then-int curried chain: it forwards the int to the inner function.
    /// </summary>
    [Serializable]
    internal sealed class PartialApplyIntFunc : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> innerFunc;
      [DebuggerNonUserCode]
      internal PartialApplyIntFunc(FSharpFunc<int, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      public override string Invoke(int value)
      {
        return innerFunc.Invoke(value);
      }
    }
    [Serializable]
    internal sealed class PartialApplyStringToIntFunc : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> innerFunc;
      [DebuggerNonUserCode]
      internal PartialApplyStringToIntFunc(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }
      /// <summary>
      /// Applies the string argument and wraps the remaining int-taking function in
      /// PartialApplyIntFunc.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> next = innerFunc.Invoke(value);
        return new RuntimeEngine.PartialApplyIntFunc(next);
      }
    }
    /// <summary>
    /// Adapts an F# Match-to-string function to a plain instance method with the MatchEvaluator
    /// signature that Regex.Replace expects.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class MatchReplaceDelegate
    {
      public FSharpFunc<Match, string> buildRep;
      public MatchReplaceDelegate(FSharpFunc<Match, string> buildRep)
      {
        this.buildRep = buildRep;
      }
      internal string Invoke(Match match)
      {
        return buildRep.Invoke(match);
      }
    }
    /// <summary>
    /// Tells whether one work differs between a scan snapshot and its reference snapshot.
    /// </summary>
    [Serializable]
    internal sealed class ScanSnapshotDivergence : FSharpFunc<string, bool>
    {
      public ScanSnapshot snap;
      public ScanSnapshot reference;
      [DebuggerNonUserCode]
      internal ScanSnapshotDivergence(ScanSnapshot snap, ScanSnapshot reference)
      {
        this.snap = snap;
        this.reference = reference;
      }
      public override bool Invoke(string wid)
      {
        // Compares phase, then output flag, and returns as soon as either differs. The phase and
        // output-flag lookups need wid to be present in both snapshots.
        if (
          !string.Equals(snap.phaseMap[wid], reference.phaseMap[wid]) ||
          snap.outputFlags[wid] != reference.outputFlags[wid]
        )
        {
          return true;
        }
        
        // Token counts are compared only when phase and flag agree, so a work that differs only in
        // token count still counts as divergent.
        return snap.tokenCounts[wid] != reference.tokenCounts[wid];
      }
    }
    /// <summary>
    /// Decides whether a whole scan snapshot diverges from the reference trace held in irArray.
    /// </summary>
    [Serializable]
    internal sealed class ScanDivergenceCheck : FSharpFunc<ScanSnapshot, bool>
    {
      public ScanSnapshot[] irArray;
      public FSharpList<string> compareWorkIds;
      public bool compareExitCount;
      [DebuggerNonUserCode]
      internal ScanDivergenceCheck(ScanSnapshot[] irArray, FSharpList<string> compareWorkIds, bool compareExitCount)
      {
        this.irArray = irArray;
        this.compareWorkIds = compareWorkIds;
        this.compareExitCount = compareExitCount;
      }
      public override bool Invoke(ScanSnapshot snap)
      {
        // The reference is chosen by position: scanNumber must be a valid index into irArray, so
        // the reference array must be at least as long as the scans being checked.
        ScanSnapshot reference = irArray[snap.scanNumber];
        // With an empty compareWorkIds list, Exists returns false and only the exit-count test
        // below can report divergence.
        if (ListModule.Exists<string>(new RuntimeEngine.ScanSnapshotDivergence(snap, reference), compareWorkIds))
        {
          return true;
        }
        // Exit totals count only when compareExitCount is set. For example, matching works with
        // exitTotal 3 against 4 gives true only with the flag on.
        return compareExitCount && (snap.exitTotal != reference.exitTotal);
      }
    }
    /// <summary>
    /// Holds everything one mutant run needs and hands it, with the mutant triple, to
    /// EvaluateMutant. One instance can therefore be mapped over a list of mutants.
    /// </summary>
    [Serializable]
    internal sealed class MutantEvaluator : FSharpFunc<Tuple<string, string, string>, FSharpOption<MutantResult>>
    {
      public CancellationToken ct;
      public FSharpFunc<Tuple<int, int>, Unit> onProgress;
      public FSharpMap<string, int> effectiveTokens;
      public int numScans;
      public FSharpMap<int, FSharpSet<string>> stimulus;
      public FSharpList<ScanSnapshot> irTrace;
      public ControlProjectIr cutIr;
      public PlcProgram.CanonicalStVerificationProgram canonProg;
      public FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>> plantFeedbackAtScanOpt;
      /// <summary>
      /// A single F# ref cell shared by every Invoke on this instance, so any update EvaluateMutant
      /// makes to it carries over to the next mutant.
      /// </summary>
      public FSharpRef<int> mIdx;
      public FSharpFunc<ScanSnapshot, bool> diverges;
      [DebuggerNonUserCode]
      internal MutantEvaluator(CancellationToken ct, FSharpFunc<Tuple<int, int>, Unit> onProgress, FSharpMap<string, int> effectiveTokens, int numScans, FSharpMap<int, FSharpSet<string>> stimulus, FSharpList<ScanSnapshot> irTrace, ControlProjectIr cutIr, PlcProgram.CanonicalStVerificationProgram canonProg, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>> plantFeedbackAtScanOpt, FSharpRef<int> mIdx, FSharpFunc<ScanSnapshot, bool> diverges)
      {
        this.ct = ct;
        this.onProgress = onProgress;
        this.effectiveTokens = effectiveTokens;
        this.numScans = numScans;
        this.stimulus = stimulus;
        this.irTrace = irTrace;
        this.cutIr = cutIr;
        this.canonProg = canonProg;
        this.plantFeedbackAtScanOpt = plantFeedbackAtScanOpt;
        this.mIdx = mIdx;
        this.diverges = diverges;
      }
      public override FSharpOption<MutantResult> Invoke(Tuple<string, string, string> mutant)
      {
        // The argument order differs from the field order: diverges is passed before mIdx.
        return RuntimeEngine.EvaluateMutant(ct, onProgress, effectiveTokens, numScans, stimulus, irTrace, cutIr, canonProg, plantFeedbackAtScanOpt, diverges, mIdx, mutant);
      }
    }
    /// <summary>
    /// Keeps results whose Status is exactly "Killed" or "Survived". The comparison is ordinal and
    /// case-sensitive, so any other status text, or a null status, is filtered out.
    /// </summary>
    [Serializable]
    internal sealed class KilledOrSurvivedFilter : FSharpFunc<MutantResult, bool>
    {
      [DebuggerNonUserCode]
      internal KilledOrSurvivedFilter()
      {
      }
      public override bool Invoke(MutantResult m)
      {
        return string.Equals(m.Status, "Killed") || string.Equals(m.Status, "Survived");
      }
      internal static readonly KilledOrSurvivedFilter Instance = new KilledOrSurvivedFilter();
    }
    /// <summary>
    /// Keeps only results flagged as exposed; the shared Instance avoids allocating a closure per
    /// use.
    /// </summary>
    [Serializable]
    internal sealed class ExposedMutantFilter : FSharpFunc<MutantResult, bool>
    {
      [DebuggerNonUserCode]
      internal ExposedMutantFilter()
      {
      }
      public override bool Invoke(MutantResult m)
      {
        return m.Exposed;
      }
      internal static readonly ExposedMutantFilter Instance = new ExposedMutantFilter();
    }
    /// <summary>
    /// Progress sink that discards every (done, total) pair.
    /// </summary>
    [Serializable]
    internal sealed class NoOpProgressCallback : FSharpFunc<Tuple<int, int>, Unit>
    {
      [DebuggerNonUserCode]
      internal NoOpProgressCallback()
      {
      }
      /// <summary>
      /// Returning null is how F# represents the unit value, so this satisfies the Unit return
      /// type.
      /// </summary>
      public override Unit Invoke(Tuple<int, int> progress)
      {
        return null;
      }
      internal static readonly NoOpProgressCallback Instance = new NoOpProgressCallback();
    }
    /// <summary>
    /// Same behavior as NoOpProgressCallback, exposed as a separate singleton.
    /// </summary>
    [Serializable]
    internal sealed class NoOpProgressSink : FSharpFunc<Tuple<int, int>, Unit>
    {
      [DebuggerNonUserCode]
      internal NoOpProgressSink()
      {
      }
      public override Unit Invoke(Tuple<int, int> progress)
      {
        return null;
      }
      internal static readonly NoOpProgressSink Instance = new NoOpProgressSink();
    }
    /// <summary>
    /// Two-argument closure that gives each work a seed coordinate from its index.
    /// </summary>
    [Serializable]
    internal sealed class SeedCoordinateMapper : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<string, FSharpList<double>>>
    {
      [DebuggerNonUserCode]
      internal SeedCoordinateMapper()
      {
      }
      public override Tuple<string, FSharpList<double>> Invoke(int idx, IrWork w)
      {
        // Produces [idx * 2.5; 0; 0]. For example, index 3 yields [7.5; 0; 0], spacing works 2.5
        // units apart along the first axis.
        return new Tuple<string, FSharpList<double>>(w.Id, FSharpList<double>.Cons(idx * 2.5, FSharpList<double>.Cons(0d, FSharpList<double>.Cons(0d, FSharpList<double>.Empty))));
      }
      internal static readonly SeedCoordinateMapper Instance = new SeedCoordinateMapper();
    }
    /// <summary>
    /// Pairs each work with its id, the shape needed to build a map keyed by work id.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdPairing2 : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
      [DebuggerNonUserCode]
      internal WorkIdPairing2()
      {
      }
      public override Tuple<string, IrWork> Invoke(IrWork w)
      {
        return new Tuple<string, IrWork>(w.Id, w);
      }
      internal static readonly WorkIdPairing2 Instance = new WorkIdPairing2();
    }
    [Serializable]
    internal sealed class WorkMutexMatcher : FSharpFunc<IrMutex, bool>
    {
      public string wid;
      [DebuggerNonUserCode]
      internal WorkMutexMatcher(string wid)
      {
        this.wid = wid;
      }
      /// <summary>
      /// A mutex matches when wid is on either side. Left is checked first, and Right only when
      /// Left differs.
      /// </summary>
      public override bool Invoke(IrMutex m)
      {
        if (string.Equals(m.Left, wid))
        {
          return true;
        }
        return string.Equals(m.Right, wid);
      }
    }
    /// <summary>
    /// Projects a work to its system name, for grouping or distinct-name passes.
    /// </summary>
    [Serializable]
    internal sealed class WorkSystemNameSelector : FSharpFunc<IrWork, string>
    {
      [DebuggerNonUserCode]
      internal WorkSystemNameSelector()
      {
      }
      public override string Invoke(IrWork w)
      {
        return w.SystemName;
      }
      internal static readonly WorkSystemNameSelector Instance = new WorkSystemNameSelector();
    }
    /// <summary>
    /// Selects works whose InitialFinished flag is set.
    /// </summary>
    [Serializable]
    internal sealed class FinishedWorkSelector : FSharpFunc<IrWork, bool>
    {
      [DebuggerNonUserCode]
      internal FinishedWorkSelector()
      {
      }
      public override bool Invoke(IrWork w)
      {
        return w.InitialFinished;
      }
      internal static readonly FinishedWorkSelector Instance = new FinishedWorkSelector();
    }
    /// <summary>
    /// Turns one work's state in a scan snapshot into a joint frame keyed by work id.
    /// </summary>
    [Serializable]
    internal sealed class JointFrameStateBuilder : FSharpFunc<IrWork, Tuple<string, JointFrameState>>
    {
      public FSharpMap<string, FSharpList<double>> coords;
      public ScanSnapshot snap;
      [DebuggerNonUserCode]
      internal JointFrameStateBuilder(FSharpMap<string, FSharpList<double>> coords, ScanSnapshot snap)
      {
        this.coords = coords;
        this.snap = snap;
      }
      public override Tuple<string, JointFrameState> Invoke(IrWork w)
      {
        string wid = w.Id;
        string phase = snap.phaseMap[wid];
        // Flooring the duration at 1 ms keeps the division below defined when a work has zero or
        // negative duration.
        int durationMs = Math.Max(1, w.DurationMs);
        int elapsed = snap.elapsedByPhase[wid];
        double progress;
        // Phase names are compared exactly. Ready gives progress 0, Going gives clamped
        // elapsed/duration, and any other phase text gives 1.
        if (string.Equals(phase, "Ready"))
        {
          progress = 0.0;
        }
        else if (string.Equals(phase, "Going"))
        {
          progress = Math.Min(1.0, Math.Max(0.0, (double)elapsed / (double)durationMs));
        }
        else
        {
          progress = 1.0;
        }
        // Smoothstep easing, 3p² - 2p³, maps 0 to 0 and 1 to 1 with flat ends. For example, p =
        // 0.5 gives 0.75 - 0.25 = 0.5.
        double eased = 3.0 * progress * progress - 2.0 * progress * progress * progress;
        double committed = snap.qCommittedMap[wid];
        // Only a Going work uses the eased animation value. Other phases report the committed
        // value from the snapshot, so a Ready work is not forced to position 0.
        double position = string.Equals(phase, "Going") ? eased : committed;
        // Progress, position and committed values are rounded to four decimals. coords[wid] throws
        // when the work has no seed coordinate.
        return new Tuple<string, JointFrameState>(wid, new JointFrameState(phase, Math.Round(progress, 4), Math.Round(position, 4), Math.Round(committed, 4), coords[wid]));
      }
    }
    /// <summary>
    /// Keeps works whose snapshot phase is exactly "Going"; the work id must be in the snapshot's
    /// phase map.
    /// </summary>
    [Serializable]
    internal sealed class GoingWorkFilter : FSharpFunc<IrWork, bool>
    {
      public ScanSnapshot snap;
      [DebuggerNonUserCode]
      internal GoingWorkFilter(ScanSnapshot snap)
      {
        this.snap = snap;
      }
      public override bool Invoke(IrWork w)
      {
        return string.Equals(snap.phaseMap[w.Id], "Going");
      }
    }
    [Serializable]
    internal sealed class ActiveWorkTargetFilter : FSharpFunc<IrWork, bool>
    {
      public ControlProjectIr ir;
      public FSharpMap<string, double> explicitTargets;
      public FSharpMap<string, IrWork> worksByIdMap;
      public string actWid;
      [DebuggerNonUserCode]
      internal ActiveWorkTargetFilter(ControlProjectIr ir, FSharpMap<string, double> explicitTargets, FSharpMap<string, IrWork> worksByIdMap, string actWid)
      {
        this.ir = ir;
        this.explicitTargets = explicitTargets;
        this.worksByIdMap = worksByIdMap;
        this.actWid = actWid;
      }
      /// <summary>
      /// Only the single work matching actWid can pass; for every other work, ResolveWorkTarget is
      /// not called at all.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        if (string.Equals(w.Id, actWid))
        {
          // A null result from target rvelteria means there is no target, which filters the work
          // out.
          return (object)RuntimeEngine.ResolveWorkTarget(ir, explicitTargets, worksByIdMap, w.Id) != null;
        }
        return false;
      }
    }
    /// <summary>
    /// Keeps works that have finished, are fully committed and have a resolvable target.
    /// </summary>
    [Serializable]
    internal sealed class FinishedWorkTargetFilter : FSharpFunc<IrWork, bool>
    {
      public ControlProjectIr ir;
      public FSharpMap<string, double> explicitTargets;
      public FSharpMap<string, IrWork> worksByIdMap;
      public ScanSnapshot snap;
      [DebuggerNonUserCode]
      internal FinishedWorkTargetFilter(ControlProjectIr ir, FSharpMap<string, double> explicitTargets, FSharpMap<string, IrWork> worksByIdMap, ScanSnapshot snap)
      {
        this.ir = ir;
        this.explicitTargets = explicitTargets;
        this.worksByIdMap = worksByIdMap;
        this.snap = snap;
      }
      public override bool Invoke(IrWork w)
      {
        // The committed value is looked up only for works in the Finish phase. A value of 1.0 or
        // more is treated as fully committed, so 0.99 fails the filter.
        if (string.Equals(snap.phaseMap[w.Id], "Finish") && snap.qCommittedMap[w.Id] >= 1.0)
        {
          return (object)RuntimeEngine.ResolveWorkTarget(ir, explicitTargets, worksByIdMap, w.Id) != null;
        }
        return false;
      }
    }
    /// <summary>
    /// Unlike the two filters above, this one places no phase or id condition on the work; it
    /// passes any work whose target resolves.
    /// </summary>
    [Serializable]
    internal sealed class TargetReachableFilter : FSharpFunc<IrWork, bool>
    {
      public ControlProjectIr ir;
      public FSharpMap<string, double> explicitTargets;
      public FSharpMap<string, IrWork> worksByIdMap;
      [DebuggerNonUserCode]
      internal TargetReachableFilter(ControlProjectIr ir, FSharpMap<string, double> explicitTargets, FSharpMap<string, IrWork> worksByIdMap)
      {
        this.ir = ir;
        this.explicitTargets = explicitTargets;
        this.worksByIdMap = worksByIdMap;
      }
      public override bool Invoke(IrWork w)
      {
        return (object)RuntimeEngine.ResolveWorkTarget(ir, explicitTargets, worksByIdMap, w.Id) != null;
      }
    }
    [Serializable]
    internal sealed partial class DevicePoseFrameBuilder : FSharpFunc<Tuple<string, FSharpList<IrWork>>, Tuple<string, DevicePoseFrameState>>
    {
      /// <summary>
      /// Captures the project, target and stroke maps, the sensor-verified systems and the snapshot
      /// needed to map a (key, works) group to a device pose frame.
      /// </summary>
      public ControlProjectIr ir;
      public FSharpMap<string, double> explicitTargets;
      public FSharpMap<string, double> strokeBySystem;
      public FSharpSet<string> sensorVerifiedSystems;
      public FSharpMap<string, IrWork> worksByIdMap;
      /// <summary>
      /// A mutable Dictionary shared by reference with whoever built this closure. Each entry holds
      /// four doubles and an optional string per key, so changes made through it are visible to the
      /// caller.
      /// </summary>
      public Dictionary<string, Tuple<double, double, double, double, FSharpOption<string>>> devState;
      public ScanSnapshot snap;
      [DebuggerNonUserCode]
      internal DevicePoseFrameBuilder(ControlProjectIr ir, FSharpMap<string, double> explicitTargets, FSharpMap<string, double> strokeBySystem, FSharpSet<string> sensorVerifiedSystems, FSharpMap<string, IrWork> worksByIdMap, Dictionary<string, Tuple<double, double, double, double, FSharpOption<string>>> devState, ScanSnapshot snap)
      {
        this.ir = ir;
        this.explicitTargets = explicitTargets;
        this.strokeBySystem = strokeBySystem;
        this.sensorVerifiedSystems = sensorVerifiedSystems;
        this.worksByIdMap = worksByIdMap;
        this.devState = devState;
        this.snap = snap;
      }
    }
  }
}
