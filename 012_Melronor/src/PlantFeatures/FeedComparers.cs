/*
 * Orders, compares for equality and hashes the call, call-state, frame, feed and step-outcome
 * records, and holds an empty starting MilsFeedState. Each comparison checks fields in a fixed
 * order and returns the first nonzero result, so the field order is the sort priority. Strings
 * compare ordinally, flags and ints reduce to -1, 0 or 1, and F# lists, options and sets compare
 * structurally. The "With" variants pass a caller's comparer into those nested list and option
 * comparisons, while strings and flags ignore it. Hashes start at 0 and fold each field in through
 * Mix.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PlantFeatures {
  internal static class FeedComparers {
    /// <summary>
    /// Starting feed state whose eight components are all empty F# maps, lists and sets. The
    /// attribute hides it from debugger variable windows.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly MilsFeedState InitialFeedState = new MilsFeedState(MapModule.Empty<string, int>(), MapModule.Empty<string, string>(), MapModule.Empty<string, string>(), FSharpList<MilsFeedRound>.Empty, FSharpList<MilsFeedReceipt>.Empty, MapModule.Empty<string, FSharpSet<Tuple<string, int>>>(), SetModule.Empty<string>(), SetModule.Empty<string>());

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int RevisionCounter;

    /// <summary>
    /// Maps each flag to 0 or 1 and subtracts, so false sorts before true: (true, false) gives 1,
    /// (false, true) gives -1, and equal flags give 0.
    /// </summary>
    private static int CompareFlags(bool left, bool right) {
      return (left ? 1 : 0) - (right ? 1 : 0);
    }

    /// <summary>
    /// Builds -1, 0 or 1 from two tests instead of subtracting, so extremes cannot overflow:
    /// (int.MinValue, 1) gives 0 - 1 = -1, where left - right would wrap to a positive value.
    /// </summary>
    private static int CompareInts(int left, int right) {
      return (left > right ? 1 : 0) - (left < right ? 1 : 0);
    }

    /// <summary>
    /// Null hashes to 0 rather than throwing. string.GetHashCode need not match across processes,
    /// so every hash built on it is only for in-memory use.
    /// </summary>
    private static int StringHash(string value) {
      return value == null ? 0 : value.GetHashCode();
    }

    /// <summary>
    /// Folds one value into a running hash as constant + value + (hash &lt;&lt; 6) + (hash &gt;&gt;
    /// 2). The right shift keeps the sign of a negative hash. Example: Mix(0, 1) = -1640531527 + 1
    /// + 0 + 0 = -1640531526.
    /// </summary>
    private static int Mix(int hash, int value) {
      return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Second half of the MilsCall ordering, used by CompareCalls after identifier, names and
    /// predecessors tie. It checks reuseFlag, then both conditions, then interlocks, and
    /// arbitrationId breaks the last tie. Callers pass null for the Unit argument.
    /// </summary>
    internal static int CompareCallDetails(MilsCall left, MilsCall right, Unit unitVar) {
      int result = CompareFlags(left.reuseFlag, right.reuseFlag);
      if (result != 0) { return result; }
      // Under F# generic comparison an absent option (None) sorts before any present one, and two
      // present ones compare by their strings.
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, left.whenCondition, right.whenCondition);
      if (result != 0) { return result; }
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, left.whileCondition, right.whileCondition);
      if (result != 0) { return result; }
      // F# lists compare element by element, and a list that is a prefix of the other sorts first:
      // [a; b] is below [a; b; c].
      result = left.interlockList.CompareTo(right.interlockList, LanguagePrimitives.GenericComparer);
      if (result != 0) { return result; }
      return string.CompareOrdinal(left.arbitrationId, right.arbitrationId);
    }

    /// <summary>
    /// Full MilsCall ordering: identifier, callerName, targetName and predecessorList first, then
    /// the fields in CompareCallDetails. Null strings sort before any non-null string under
    /// CompareOrdinal.
    /// </summary>
    internal static int CompareCalls(MilsCall left, MilsCall right, Unit unitVar) {
      int result = string.CompareOrdinal(left.identifier, right.identifier);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.callerName, right.callerName);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.targetName, right.targetName);
      if (result != 0) { return result; }
      result = left.predecessorList.CompareTo(right.predecessorList, LanguagePrimitives.GenericComparer);
      if (result != 0) { return result; }
      return CompareCallDetails(left, right, null);
    }

    /// <summary>
    /// Same field order as CompareCallDetails, but the option and list comparisons use comp instead
    /// of the generic comparer. The flag and arbitrationId comparisons do not use comp.
    /// </summary>
    internal static int CompareCallDetailsWith(IComparer comp, MilsCall left, MilsCall right, Unit unitVar) {
      int result = CompareFlags(left.reuseFlag, right.reuseFlag);
      if (result != 0) { return result; }
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, left.whenCondition, right.whenCondition);
      if (result != 0) { return result; }
      result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, left.whileCondition, right.whileCondition);
      if (result != 0) { return result; }
      result = left.interlockList.CompareTo(right.interlockList, comp);
      if (result != 0) { return result; }
      return string.CompareOrdinal(left.arbitrationId, right.arbitrationId);
    }

    /// <summary>
    /// obj is only null-checked: when it is null the result is 1. Otherwise the fields compared
    /// come from left and right, in the same order as CompareCalls, with comp passed into the list
    /// and option comparisons.
    /// </summary>
    internal static int CompareCallsWith(IComparer comp, MilsCall left, object obj, MilsCall right, Unit unitVar) {
      // The cast throws InvalidCastException when obj is non-null and not a MilsCall. A null obj
      // passes the cast and takes the return-1 path.
      if ((MilsCall)obj != null) {
        int result = string.CompareOrdinal(left.identifier, right.identifier);
        if (result != 0) { return result; }
        result = string.CompareOrdinal(left.callerName, right.callerName);
        if (result != 0) { return result; }
        result = string.CompareOrdinal(left.targetName, right.targetName);
        if (result != 0) { return result; }
        result = left.predecessorList.CompareTo(right.predecessorList, comp);
        if (result != 0) { return result; }
        return CompareCallDetailsWith(comp, left, right, null);
      }
      return 1;
    }

    /// <summary>
    /// Mixes the nine call fields in the reverse of the comparison order, from arbitrationId
    /// through identifier. comp hashes the nested lists and options, and reuseFlag enters as 0 or
    /// 1.
    /// </summary>
    internal static int HashCall(IEqualityComparer comp, MilsCall call, Unit unitVar) {
      int hash = 0;
      hash = Mix(hash, StringHash(call.arbitrationId));
      hash = Mix(hash, call.interlockList.GetHashCode(comp));
      hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, call.whileCondition));
      hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, call.whenCondition));
      hash = Mix(hash, call.reuseFlag ? 1 : 0);
      hash = Mix(hash, call.predecessorList.GetHashCode(comp));
      hash = Mix(hash, StringHash(call.targetName));
      hash = Mix(hash, StringHash(call.callerName));
      hash = Mix(hash, StringHash(call.identifier));
      return hash;
    }

    /// <summary>
    /// Checks every call field except identifier. &amp;&amp; stops at the first mismatch, and the
    /// option and list checks use comp.
    /// </summary>
    internal static bool EqualsCallDetails(MilsCall left, MilsCall right, IEqualityComparer comp, Unit unitVar) {
      return string.Equals(left.callerName, right.callerName)
        && string.Equals(left.targetName, right.targetName)
        && left.predecessorList.Equals(right.predecessorList, comp)
        && left.reuseFlag == right.reuseFlag
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, left.whenCondition, right.whenCondition)
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, left.whileCondition, right.whileCondition)
        && left.interlockList.Equals(right.interlockList, comp)
        && string.Equals(left.arbitrationId, right.arbitrationId);
    }

    /// <summary>
    /// Returns false for a null right, but left is dereferenced unguarded and must be non-null.
    /// Nested lists and options use F# ER generic equality with no comparer, and identifier is
    /// checked first.
    /// </summary>
    internal static bool EqualsCall(MilsCall left, MilsCall right, Unit unitVar) {
      return right != null
        && string.Equals(left.identifier, right.identifier)
        && string.Equals(left.callerName, right.callerName)
        && string.Equals(left.targetName, right.targetName)
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(left.predecessorList, right.predecessorList)
        && left.reuseFlag == right.reuseFlag
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(left.whenCondition, right.whenCondition)
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(left.whileCondition, right.whileCondition)
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<IrInterlockSpec>>(left.interlockList, right.interlockList)
        && string.Equals(left.arbitrationId, right.arbitrationId);
    }

    /// <summary>
    /// A positive n is returned unchanged, so a result already found upstream passes through. Zero
    /// or negative n goes on to the fields. callerWork is not among them; CompareCallStateDetails
    /// checks it first.
    /// </summary>
    internal static int CompareCallStates(MilsCallState left, MilsCallState right, int n, Unit unitVar) {
      if (n > 0) { return n; }
      int result = string.CompareOrdinal(left.targetWork, right.targetWork);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.phaseName, right.phaseName);
      if (result != 0) { return result; }
      result = CompareInts(left.callerExec, right.callerExec);
      if (result != 0) { return result; }
      return CompareInts(left.targetExec, right.targetExec);
    }

    /// <summary>
    /// Five-field MilsCallState ordering: callerWork, targetWork, phaseName, then both exec counts
    /// through CompareInts.
    /// </summary>
    internal static int CompareCallStateDetails(MilsCallState left, MilsCallState right, Unit unitVar) {
      int result = string.CompareOrdinal(left.callerWork, right.callerWork);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.targetWork, right.targetWork);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.phaseName, right.phaseName);
      if (result != 0) { return result; }
      result = CompareInts(left.callerExec, right.callerExec);
      if (result != 0) { return result; }
      return CompareInts(left.targetExec, right.targetExec);
    }

    /// <summary>
    /// Mixes targetExec first and callKey last. callKey enters the hash, but neither call-state
    /// comparison reads it.
    /// </summary>
    internal static int HashCallState(MilsCallState state, Unit unitVar) {
      int hash = 0;
      hash = Mix(hash, state.targetExec);
      hash = Mix(hash, state.callerExec);
      hash = Mix(hash, StringHash(state.phaseName));
      hash = Mix(hash, StringHash(state.targetWork));
      hash = Mix(hash, StringHash(state.callerWork));
      hash = Mix(hash, StringHash(state.callKey));
      return hash;
    }

    /// <summary>
    /// The positive-n guard works as in CompareCallStates. Frames then order by the full flag, the
    /// works and calls collections, and the fired edge indices.
    /// </summary>
    internal static int CompareFrames(MilsFrame left, MilsFrame right, int n, Unit unitVar) {
      if (n > 0) { return n; }
      // A full frame sorts after one that is not full, because CompareFlags(true, false) is 1.
      int result = CompareFlags(left.full, right.full);
      if (result != 0) { return result; }
      result = left.works.CompareTo(right.works, LanguagePrimitives.GenericComparer);
      if (result != 0) { return result; }
      result = left.calls.CompareTo(right.calls, LanguagePrimitives.GenericComparer);
      if (result != 0) { return result; }
      return left.firedEdgeIndices.CompareTo(right.firedEdgeIndices, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// Same n guard and field order as CompareFrames, with comp used for the three collection
    /// comparisons.
    /// </summary>
    internal static int CompareFramesWith(IComparer comp, MilsFrame left, MilsFrame right, int n, Unit unitVar) {
      if (n > 0) { return n; }
      int result = CompareFlags(left.full, right.full);
      if (result != 0) { return result; }
      result = left.works.CompareTo(right.works, comp);
      if (result != 0) { return result; }
      result = left.calls.CompareTo(right.calls, comp);
      if (result != 0) { return result; }
      return left.firedEdgeIndices.CompareTo(right.firedEdgeIndices, comp);
    }

    /// <summary>
    /// Orders endpoints by apiName, commandWorkId, the observeWorkIds collection, selfLooping and
    /// commandLabel. All string steps are ordinal and null-first.
    /// </summary>
    internal static int CompareFeedEndpoints(MilsFeedApi left, MilsFeedApi right, Unit unitVar) {
      int result = string.CompareOrdinal(left.apiName, right.apiName);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.commandWorkId, right.commandWorkId);
      if (result != 0) { return result; }
      result = left.observeWorkIds.CompareTo(right.observeWorkIds, LanguagePrimitives.GenericComparer);
      if (result != 0) { return result; }
      result = CompareFlags(left.selfLooping, right.selfLooping);
      if (result != 0) { return result; }
      return string.CompareOrdinal(left.commandLabel, right.commandLabel);
    }

    /// <summary>
    /// Differs from CompareFeedEndpoints only in using comp for observeWorkIds.
    /// </summary>
    internal static int CompareFeedEndpointsWith(IComparer comp, MilsFeedApi left, MilsFeedApi right, Unit unitVar) {
      int result = string.CompareOrdinal(left.apiName, right.apiName);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.commandWorkId, right.commandWorkId);
      if (result != 0) { return result; }
      result = left.observeWorkIds.CompareTo(right.observeWorkIds, comp);
      if (result != 0) { return result; }
      result = CompareFlags(left.selfLooping, right.selfLooping);
      if (result != 0) { return result; }
      return string.CompareOrdinal(left.commandLabel, right.commandLabel);
    }

    /// <summary>
    /// Receipts order by API name, origin, status and reason, with RoundNumber breaking the final
    /// tie. ScanIndex is not compared.
    /// </summary>
    internal static int CompareFeedReceipts(MilsFeedReceipt left, MilsFeedReceipt right, Unit unitVar) {
      int result = string.CompareOrdinal(left.ApiNameValue, right.ApiNameValue);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.OriginValue, right.OriginValue);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.StatusValue, right.StatusValue);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.ReasonValue, right.ReasonValue);
      if (result != 0) { return result; }
      return CompareInts(left.RoundNumber, right.RoundNumber);
    }

    /// <summary>
    /// Compares the same five fields in the same order as CompareFeedReceipts.
    /// </summary>
    internal static int CompareFeedReceiptDetails(MilsFeedReceipt left, MilsFeedReceipt right, Unit unitVar) {
      int result = string.CompareOrdinal(left.ApiNameValue, right.ApiNameValue);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.OriginValue, right.OriginValue);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.StatusValue, right.StatusValue);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.ReasonValue, right.ReasonValue);
      if (result != 0) { return result; }
      return CompareInts(left.RoundNumber, right.RoundNumber);
    }

    /// <summary>
    /// Mixes RoundNumber first and ScanIndex last. ScanIndex enters the hash but neither receipt
    /// comparison reads it.
    /// </summary>
    internal static int HashFeedReceipt(MilsFeedReceipt receipt, Unit unitVar) {
      int hash = 0;
      hash = Mix(hash, receipt.RoundNumber);
      hash = Mix(hash, StringHash(receipt.ReasonValue));
      hash = Mix(hash, StringHash(receipt.StatusValue));
      hash = Mix(hash, StringHash(receipt.OriginValue));
      hash = Mix(hash, StringHash(receipt.ApiNameValue));
      hash = Mix(hash, receipt.ScanIndex);
      return hash;
    }

    /// <summary>
    /// After the positive-n guard, rounds order by RoundNumber, origin, accepted scan count and
    /// completed scan. ApiNameValue is not compared here; CompareFeedRoundsWith checks it first.
    /// </summary>
    internal static int CompareFeedRounds(MilsFeedRound left, MilsFeedRound right, int n, Unit unitVar) {
      if (n > 0) { return n; }
      int result = CompareInts(left.RoundNumber, right.RoundNumber);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.OriginValue, right.OriginValue);
      if (result != 0) { return result; }
      result = CompareInts(left.AcceptedScanCount, right.AcceptedScanCount);
      if (result != 0) { return result; }
      // A round with no completed scan (None) sorts before one that has a value.
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, left.CompletedScanValue, right.CompletedScanValue);
    }

    /// <summary>
    /// This variant takes no n argument and puts ApiNameValue before the round-number step. comp
    /// applies only to the completed-scan option.
    /// </summary>
    internal static int CompareFeedRoundsWith(IComparer comp, MilsFeedRound left, MilsFeedRound right, Unit unitVar) {
      int result = string.CompareOrdinal(left.ApiNameValue, right.ApiNameValue);
      if (result != 0) { return result; }
      result = CompareInts(left.RoundNumber, right.RoundNumber);
      if (result != 0) { return result; }
      result = string.CompareOrdinal(left.OriginValue, right.OriginValue);
      if (result != 0) { return result; }
      result = CompareInts(left.AcceptedScanCount, right.AcceptedScanCount);
      if (result != 0) { return result; }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, left.CompletedScanValue, right.CompletedScanValue);
    }

    /// <summary>
    /// Reports compare their rounds, in-flight, queued and waiting collections in that order, using
    /// the generic comparer. This variant takes no n guard.
    /// </summary>
    internal static int CompareFeedReports(MilsFeedReport left, MilsFeedReport right, Unit unitVar) {
      int result = left.rounds.CompareTo(right.rounds, LanguagePrimitives.GenericComparer);
      if (result != 0) { return result; }
      result = left.inFlight.CompareTo(right.inFlight, LanguagePrimitives.GenericComparer);
      if (result != 0) { return result; }
      result = left.queued.CompareTo(right.queued, LanguagePrimitives.GenericComparer);
      if (result != 0) { return result; }
      return left.waiting.CompareTo(right.waiting, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// Returns a positive n unchanged, then compares the same four collections as
    /// CompareFeedReports, using comp.
    /// </summary>
    internal static int CompareFeedReportsWith(IComparer comp, MilsFeedReport left, MilsFeedReport right, int n, Unit unitVar) {
      if (n > 0) { return n; }
      int result = left.rounds.CompareTo(right.rounds, comp);
      if (result != 0) { return result; }
      result = left.inFlight.CompareTo(right.inFlight, comp);
      if (result != 0) { return result; }
      result = left.queued.CompareTo(right.queued, comp);
      if (result != 0) { return result; }
      return left.waiting.CompareTo(right.waiting, comp);
    }

    /// <summary>
    /// Mixes the fields in reverse declaration order, with the scan mixed last. Flags enter as 0
    /// or 1.
    /// </summary>
    internal static int HashStepOutcome(IEqualityComparer comp, MilsStepOutcome outcome, Unit unitVar) {
      // Trace of the first step: with UnreturnedDevice false, Mix(0, 0) leaves hash = -1640531527
      // before Fired is mixed in.
      int hash = 0;
      hash = Mix(hash, outcome.UnreturnedDevice ? 1 : 0);
      hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpList<int>>(comp, outcome.Fired));
      hash = Mix(hash, outcome.StateTransition ? 1 : 0);
      hash = Mix(hash, outcome.AnotherExecutionProgressing ? 1 : 0);
      hash = Mix(hash, outcome.RetainedRequests ? 1 : 0);
      hash = Mix(hash, outcome.PendingEdges ? 1 : 0);
      hash = Mix(hash, outcome.TerminalFinished ? 1 : 0);
      hash = Mix(hash, outcome.Running ? 1 : 0);
      hash = Mix(hash, outcome.Changed ? 1 : 0);
      hash = Mix(hash, outcome.BudgetHit ? 1 : 0);
      hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, outcome.Blocked));
      hash = Mix(hash, outcome.Scan);
      return hash;
    }
  }
}
