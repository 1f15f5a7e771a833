/*
 * Holds a compiled execution plan as flat, parallel tables: arrays indexed by work, edge, call,
 * mutex or zone position, plus some scalars and an instruction array. The class computes nothing.
 * Its fields are set through object initializers and the internal setters, and read back through
 * read-only public getters or internal get/set properties. Every accessor hands back the stored
 * array itself, so every holder of a plan shares one copy of its state and sees any write made
 * through another. The shared empty instance lets readers see zero counts instead of null tables
 * before a real plan is built.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Rt
{
  /// <summary>
  /// Marked serializable, so runtime serialization carries every instance field, jagged tables
  /// included. The static empty plan belongs to the type, not to any instance, and is not carried
  /// along. The class is sealed, so no subclass can add state or change these accessors.
  /// </summary>
  [Serializable]
  [Sealed]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public sealed class ExecPlan
  {
    /// <summary>
    /// zmCap is the zone table whose length gives ZoneMutexCount. zmMemStart, zmMemLen and
    /// zmMembers are never checked against it here, so a mismatch in their lengths only shows up in
    /// whatever reads them.
    /// </summary>
    internal int[] zmMembers;
    internal int[] zmMemStart;
    internal int[] zmMemLen;
    internal int[] zmCap;
    /// <summary>
    /// The length of workIds is WorkCount. If a plan leaves this field null, WorkCount throws
    /// NullReferenceException and WorkIds returns null.
    /// </summary>
    internal string[] workIds;
    internal byte[] whileOk;
    internal byte[] whenOk;
    internal long[] watchdogNs;
    internal byte[] skipWhen;
    /// <summary>
    /// A single scalar rather than a table. The empty plan does not set it, so there it keeps the
    /// default 0.
    /// </summary>
    internal long scanPeriodNs;
    internal long[] pulseNs;
    internal string projectName;
    /// <summary>
    /// Of the three mutex tables, only mutexLeft sets MutexCount. mutexRight and mutexLoser of
    /// another length would not change the count.
    /// </summary>
    internal int[] mutexRight;
    internal int[] mutexLoser;
    internal int[] mutexLeft;
    internal byte[] initialPhase;
    internal byte[] initialFinished;
    /// <summary>
    /// The edge tables here have no count of their own. EdgeCount is read from edgeIsExplicitReset
    /// further down, so that table must be present for EdgeCount to work, even on a plan whose
    /// other edge tables are filled in.
    /// </summary>
    internal int[] edgeTgtWorkIdx;
    internal int[] edgeTgtStart;
    internal int[] edgeTgtLen;
    internal byte[] edgeTgtIsExit;
    internal int[] edgeSrcWorkIdx;
    internal int[] edgeSrcStart;
    internal int[] edgeSrcLen;
    internal byte[] edgeSrcIsDrop;
    internal byte[] edgeIsTransfer;
    internal byte[] edgeIsSelfCycle;
    internal byte[] edgeIsReset;
    /// <summary>
    /// The length of this table alone is EdgeCount. A plan built with, say, five entries here and
    /// four in edgeSrcWorkIdx reports EdgeCount 5, and this class does not catch the difference.
    /// </summary>
    internal byte[] edgeIsExplicitReset;
    internal long[] durationNs;
    /// <summary>
    /// Holds one work index, not a list. On the empty plan it stays 0 although there is no work 0.
    /// Using it as an index into WorkIds there throws IndexOutOfRangeException, so check WorkCount
    /// first.
    /// </summary>
    internal int defaultStimWorkIdx;
    /// <summary>
    /// Every work the first scan starts (the scan-0 stimulus), the reset tag's work among them.
    /// </summary>
    internal int[] defaultStimWorkIdxs = Array.Empty<int>();
    /// <summary>
    /// defaultStimWorkIdxs above is initialized to an empty array on every new plan. This field and
    /// the other tables are not: the empty plan sets them to empty arrays, and any plan created
    /// without setting them holds null.
    /// </summary>
    internal int[] defaultInitialTokens;
    /// <summary>
    /// The instruction array, exposed by Code. On the empty plan it has zero entries.
    /// </summary>
    internal Instr[] code;
    internal int[] callTargetIdx;
    internal byte[] callTargetHasMutexPeer;
    internal byte[] callReuseCompleted;
    internal int[] callPrevTargetIdx;
    /// <summary>
    /// callPredStart, callPredSlots and callPredLen are separate tables with no count property.
    /// Their lengths are whatever the plan's builder gave them, and the empty plan makes all three
    /// zero length together.
    /// </summary>
    internal int[] callPredStart;
    internal int[] callPredSlots;
    internal int[] callPredLen;
    internal int[] callOrderIdx;
    internal byte[] callGuardOk;
    internal int[] callCallerIdx;
    internal byte[] actionKind;
    /// <summary>
    /// Jagged tables hold one inner array per index, so each entry can have its own length. The
    /// empty plan has no outer entries, so it has no inner arrays that could be null.
    /// </summary>
    internal int[][] passivePeers;
    internal byte[][] passiveHoldHandoff;
    /// <summary>
    /// From here to the end of the field list, the empty plan sets none of these fields. On it, and
    /// on any plan built without them, the arrays read null and the scalars read 0. Each has an
    /// internal property whose setter swaps the reference with no length or null check.
    /// </summary>
    internal byte[] EdgeIsTargetResetOnStartData;
    internal byte[] MixedCallActionData;
    internal byte[] CallActionKindData;
    internal int[][] IncomingCallSlotsData;
    internal int[] CallObserveIdxData;
    internal int[][] GuardWhenCodeData;
    internal int[][] GuardSkipCodeData;
    internal int[][] GuardWhileCodeData;
    internal int[][] CallGuardCodeData;
    internal byte[] CallWhileOkData;
    internal int[][] CallWhileCodeData;
    internal byte[] CallWhileUsesTokData;
    /// <summary>
    /// A single byte flag rather than a per-work table. It is the only value in this group with a
    /// public setter.
    /// </summary>
    internal byte EnforceOriginBootAutoPermitData;
    internal byte[] WorkNeedsAutoPermitData;
    internal int[] OriginSinkIdxsData;
    internal int[] OriginScopeIdxsData;
    internal int[] TokenFieldInitData;
    internal int[] TokenAssignWorkData;
    internal int[] TokenAssignFieldData;
    internal int[][] TokenAssignCodeData;
    /// <summary>
    /// An int scalar, exposed as GuardStackDepth. It is 0 unless a builder sets it, including on
    /// the empty plan.
    /// </summary>
    internal int GuardStackDepthData;
    internal int InitialNextTokenIdData;
    internal int TokenFieldCountData;
    internal int[] WorkInitTokenFieldsData;
    internal byte[] WorkIsProductCommandData;
    internal byte[] WorkIsProductSinkData;
    internal byte[] WorkIsProductScrapData;
    internal int[] WorkCommandSpecData;
    internal int[] WorkFlowIdxData;
    internal byte[] FlowIsProductData;
    /// <summary>
    /// Stored on its own rather than derived from a table length, unlike WorkCount and EdgeCount.
    /// FlowCount can therefore disagree with the length of FlowIsProductData, and this class does
    /// not check that they match.
    /// </summary>
    internal int FlowCountData;
    internal int[] EdgeExpectedSpecData;
    internal int[] EdgeChosenStartData;
    internal int[] EdgeChosenLenData;
    internal int[] EdgeChosenWorkIdxData;
    internal byte[] EdgeTgtCarriesTfData;
    internal byte[] WorkForbidInstantData;
    internal byte[] WorkWaitSensorInputData;
    internal byte[] WorkHasOwnSensorData;
    internal byte[] WorkSensorSvData;
    internal byte[] WorkSensorRawData;
    internal byte[] WorkSenseContactData;
    internal byte[] WorkSenseKindData;
    internal int[] WorkSenseDelayMsData;
    /// <summary>
    /// WorkObsCallStartData, WorkObsCallLenData and ObsCallSlotsData are three separate references.
    /// Each is replaced independently through its own setter, so a reader can see one table updated
    /// before the others.
    /// </summary>
    internal int[] WorkObsCallStartData;
    internal int[] WorkObsCallLenData;
    internal int[] ObsCallSlotsData;
    internal byte[] CallHasSensorData;
    internal byte[] CallSensorSnapModeData;
    internal byte[] CallSenseContactData;
    internal byte[] CallSenseKindData;
    internal int[] CallSenseDelayMsData;
    internal byte[] CallIsPulseFeedbackData;
    /// <summary>
    /// A byte scalar, like EnforceOriginBootAutoPermitData, rather than a per-field table.
    /// </summary>
    internal byte HasHeteroJoinCheckData;
    internal byte[] FieldIsJoinMatchData;
    internal byte[] WorkInitFieldOwnData;
    internal byte[] WorkInitFieldMeasData;
    internal byte[] SinkHasForkPeersData;
    internal int[] SinkPeerStartData;
    internal int[] SinkPeerLenData;
    internal int[] SinkPeerWorksData;
    /// <summary>
    /// The rank and order tables, both per work and per edge, are plain int arrays. Nothing here
    /// checks that an order table holds each index once.
    /// </summary>
    internal int[] WorkUidRankData;
    internal int[] EdgeUidRankData;
    internal int[] EdgeMinUidRankData;
    internal int[] WorkByUidOrderData;
    internal int[] EdgeByUidOrderData;
    internal byte[] WorkIsApiBoundaryStubData;
    internal long[] TailNsData;
    internal long[] CallPulseNsData;
    internal long[] CallTailNsData;
    /// <summary>
    /// The last stored table. Like the others from EdgeIsTargetResetOnStartData on, it is null
    /// until set.
    /// </summary>
    internal byte[] MultiIncomingV2CallsData;

    /// <summary>
    /// A plan with no works, edges, calls, mutexes or zones, held by a kernel before it is given
    /// its own. The tables that are filled in later stay null, as on any new plan.
    /// </summary>
    internal static readonly ExecPlan empty = new ExecPlan
    {
      zmMembers = Array.Empty<int>(),
      zmMemStart = Array.Empty<int>(),
      zmMemLen = Array.Empty<int>(),
      zmCap = Array.Empty<int>(),
      mutexRight = Array.Empty<int>(),
      mutexLoser = Array.Empty<int>(),
      mutexLeft = Array.Empty<int>(),
      edgeTgtWorkIdx = Array.Empty<int>(),
      edgeTgtStart = Array.Empty<int>(),
      edgeTgtLen = Array.Empty<int>(),
      edgeSrcWorkIdx = Array.Empty<int>(),
      edgeSrcStart = Array.Empty<int>(),
      edgeSrcLen = Array.Empty<int>(),
      defaultInitialTokens = Array.Empty<int>(),
      callTargetIdx = Array.Empty<int>(),
      callPrevTargetIdx = Array.Empty<int>(),
      callPredStart = Array.Empty<int>(),
      callPredSlots = Array.Empty<int>(),
      callPredLen = Array.Empty<int>(),
      callOrderIdx = Array.Empty<int>(),
      callCallerIdx = Array.Empty<int>(),
      whileOk = Array.Empty<byte>(),
      whenOk = Array.Empty<byte>(),
      skipWhen = Array.Empty<byte>(),
      initialPhase = Array.Empty<byte>(),
      initialFinished = Array.Empty<byte>(),
      edgeTgtIsExit = Array.Empty<byte>(),
      edgeSrcIsDrop = Array.Empty<byte>(),
      edgeIsTransfer = Array.Empty<byte>(),
      edgeIsSelfCycle = Array.Empty<byte>(),
      edgeIsReset = Array.Empty<byte>(),
      edgeIsExplicitReset = Array.Empty<byte>(),
      callTargetHasMutexPeer = Array.Empty<byte>(),
      callReuseCompleted = Array.Empty<byte>(),
      callGuardOk = Array.Empty<byte>(),
      actionKind = Array.Empty<byte>(),
      watchdogNs = Array.Empty<long>(),
      pulseNs = Array.Empty<long>(),
      durationNs = Array.Empty<long>(),
      workIds = Array.Empty<string>(),
      code = Array.Empty<Instr>(),
      passivePeers = Array.Empty<int[]>(),
      passiveHoldHandoff = Array.Empty<byte[]>(),
      projectName = "",
    };

    /// <summary>
    /// The getters from here on return the stored reference, not a copy. A caller writing
    /// WorkIds[0] changes that entry for every other holder of the same plan. On the shared empty
    /// plan the arrays are zero length, so no element can be written there.
    /// </summary>
    public string ProjectName { get { return this.projectName; } }
    public string[] WorkIds { get { return this.workIds; } }
    /// <summary>
    /// On the empty plan this is 0. On a plan whose workIds holds three names it is 3, whatever the
    /// lengths of the other work tables.
    /// </summary>
    public int WorkCount { get { return this.workIds.Length; } }
    /// <summary>
    /// Gives 0 on the empty plan, whose edgeIsExplicitReset is an empty array.
    /// </summary>
    public int EdgeCount { get { return this.edgeIsExplicitReset.Length; } }
    /// <summary>
    /// Counts only mutexLeft entries: 0 on the empty plan, and N for a plan with N entries there.
    /// </summary>
    public int MutexCount { get { return this.mutexLeft.Length; } }
    /// <summary>
    /// Counts zmCap entries, not zmMembers entries. A plan with two zones whose member list holds
    /// five works reports 2.
    /// </summary>
    public int ZoneMutexCount { get { return this.zmCap.Length; } }
    public long ScanPeriodNs { get { return this.scanPeriodNs; } }
    /// <summary>
    /// Returns the same instruction array the plan holds. Replacing an element through it changes
    /// the code every holder of the plan sees.
    /// </summary>
    public Instr[] Code { get { return this.code; } }
    public long[] DurationNs { get { return this.durationNs; } }
    public long[] WatchdogNs { get { return this.watchdogNs; } }
    public long[] PulseNs { get { return this.pulseNs; } }
    public byte[] InitialPhase { get { return this.initialPhase; } }
    public byte[] InitialFinished { get { return this.initialFinished; } }
    public byte[] ActionKind { get { return this.actionKind; } }
    public byte[] WhenOk { get { return this.whenOk; } }
    public byte[] SkipWhen { get { return this.skipWhen; } }
    public byte[] WhileOk { get { return this.whileOk; } }
    public byte[] EdgeIsExplicitReset { get { return this.edgeIsExplicitReset; } }
    public byte[] EdgeIsTransfer { get { return this.edgeIsTransfer; } }
    public byte[] EdgeIsReset { get { return this.edgeIsReset; } }
    public byte[] EdgeIsSelfCycle { get { return this.edgeIsSelfCycle; } }
    public int[] EdgeSrcStart { get { return this.edgeSrcStart; } }
    public int[] EdgeSrcLen { get { return this.edgeSrcLen; } }
    public int[] EdgeSrcWorkIdx { get { return this.edgeSrcWorkIdx; } }
    public byte[] EdgeSrcIsDrop { get { return this.edgeSrcIsDrop; } }
    public int[] EdgeTgtStart { get { return this.edgeTgtStart; } }
    public int[] EdgeTgtLen { get { return this.edgeTgtLen; } }
    public int[] EdgeTgtWorkIdx { get { return this.edgeTgtWorkIdx; } }
    public byte[] EdgeTgtIsExit { get { return this.edgeTgtIsExit; } }
    public int[] MutexLeft { get { return this.mutexLeft; } }
    public int[] MutexRight { get { return this.mutexRight; } }
    public int[] MutexLoser { get { return this.mutexLoser; } }
    public int[] ZmCap { get { return this.zmCap; } }
    public int[] ZmMemStart { get { return this.zmMemStart; } }
    public int[] ZmMemLen { get { return this.zmMemLen; } }
    public int[] ZmMembers { get { return this.zmMembers; } }
    public int[] CallCallerIdx { get { return this.callCallerIdx; } }
    public int[] CallTargetIdx { get { return this.callTargetIdx; } }
    public int[] CallOrderIdx { get { return this.callOrderIdx; } }
    public int[] CallPrevTargetIdx { get { return this.callPrevTargetIdx; } }
    public int[] CallPredStart { get { return this.callPredStart; } }
    public int[] CallPredLen { get { return this.callPredLen; } }
    public int[] CallPredSlots { get { return this.callPredSlots; } }
    public byte[] CallTargetHasMutexPeer { get { return this.callTargetHasMutexPeer; } }
    public byte[] CallReuseCompleted { get { return this.callReuseCompleted; } }
    public byte[] CallGuardOk { get { return this.callGuardOk; } }
    /// <summary>
    /// Returns the outer jagged array. The inner arrays it holds are shared with the plan as well,
    /// so writes into them also reach the plan.
    /// </summary>
    public int[][] PassivePeers { get { return this.passivePeers; } }
    public byte[][] PassiveHoldHandoff { get { return this.passiveHoldHandoff; } }
    /// <summary>
    /// Exposes the single index. The list in defaultStimWorkIdxs has no public getter here, so code
    /// outside the assembly cannot read it.
    /// </summary>
    public int DefaultStimWorkIdx { get { return this.defaultStimWorkIdx; } }
    public int[] DefaultInitialTokens { get { return this.defaultInitialTokens; } }

    /// <summary>
    /// The internal properties below read and write the matching Data fields directly. A setter
    /// replaces the whole table with no length or null check, so a caller that keeps the old array
    /// holds a copy the plan no longer uses.
    /// </summary>
    internal byte[] EdgeIsTargetResetOnStart { get { return this.EdgeIsTargetResetOnStartData; } set { this.EdgeIsTargetResetOnStartData = value; } }
    internal byte[] MixedCallAction { get { return this.MixedCallActionData; } set { this.MixedCallActionData = value; } }
    internal byte[] CallActionKind { get { return this.CallActionKindData; } set { this.CallActionKindData = value; } }
    internal int[][] IncomingCallSlots { get { return this.IncomingCallSlotsData; } set { this.IncomingCallSlotsData = value; } }
    internal int[] CallObserveIdx { get { return this.CallObserveIdxData; } set { this.CallObserveIdxData = value; } }
    internal int[][] GuardWhenCode { get { return this.GuardWhenCodeData; } set { this.GuardWhenCodeData = value; } }
    internal int[][] GuardSkipCode { get { return this.GuardSkipCodeData; } set { this.GuardSkipCodeData = value; } }
    internal int[][] GuardWhileCode { get { return this.GuardWhileCodeData; } set { this.GuardWhileCodeData = value; } }
    internal int[][] CallGuardCode { get { return this.CallGuardCodeData; } set { this.CallGuardCodeData = value; } }
    internal byte[] CallWhileOk { get { return this.CallWhileOkData; } set { this.CallWhileOkData = value; } }
    internal int[][] CallWhileCode { get { return this.CallWhileCodeData; } set { this.CallWhileCodeData = value; } }
    internal byte[] CallWhileUsesTok { get { return this.CallWhileUsesTokData; } set { this.CallWhileUsesTokData = value; } }
    /// <summary>
    /// The only property in this group that is public. Its public setter lets code outside the
    /// assembly change the flag on any plan it holds.
    /// </summary>
    public byte EnforceOriginBootAutoPermit { get { return this.EnforceOriginBootAutoPermitData; } set { this.EnforceOriginBootAutoPermitData = value; } }
    internal byte[] WorkNeedsAutoPermit { get { return this.WorkNeedsAutoPermitData; } set { this.WorkNeedsAutoPermitData = value; } }
    internal int[] OriginSinkIdxs { get { return this.OriginSinkIdxsData; } set { this.OriginSinkIdxsData = value; } }
    internal int[] OriginScopeIdxs { get { return this.OriginScopeIdxsData; } set { this.OriginScopeIdxsData = value; } }
    internal int[] TokenFieldInit { get { return this.TokenFieldInitData; } set { this.TokenFieldInitData = value; } }
    internal int[] TokenAssignWork { get { return this.TokenAssignWorkData; } set { this.TokenAssignWorkData = value; } }
    internal int[] TokenAssignField { get { return this.TokenAssignFieldData; } set { this.TokenAssignFieldData = value; } }
    internal int[][] TokenAssignCode { get { return this.TokenAssignCodeData; } set { this.TokenAssignCodeData = value; } }
    /// <summary>
    /// This and the two properties after it are int scalars. They read 0 on the empty plan and on
    /// any plan whose builder leaves them unset.
    /// </summary>
    internal int GuardStackDepth { get { return this.GuardStackDepthData; } set { this.GuardStackDepthData = value; } }
    internal int InitialNextTokenId { get { return this.InitialNextTokenIdData; } set { this.InitialNextTokenIdData = value; } }
    internal int TokenFieldCount { get { return this.TokenFieldCountData; } set { this.TokenFieldCountData = value; } }
    internal int[] WorkInitTokenFields { get { return this.WorkInitTokenFieldsData; } set { this.WorkInitTokenFieldsData = value; } }
    internal byte[] WorkIsProductCommand { get { return this.WorkIsProductCommandData; } set { this.WorkIsProductCommandData = value; } }
    internal byte[] WorkIsProductSink { get { return this.WorkIsProductSinkData; } set { this.WorkIsProductSinkData = value; } }
    internal byte[] WorkIsProductScrap { get { return this.WorkIsProductScrapData; } set { this.WorkIsProductScrapData = value; } }
    internal int[] WorkCommandSpec { get { return this.WorkCommandSpecData; } set { this.WorkCommandSpecData = value; } }
    internal int[] WorkFlowIdx { get { return this.WorkFlowIdxData; } set { this.WorkFlowIdxData = value; } }
    internal byte[] FlowIsProduct { get { return this.FlowIsProductData; } set { this.FlowIsProductData = value; } }
    /// <summary>
    /// Setting FlowCount does not resize FlowIsProduct or WorkFlowIdx. The count and those tables
    /// are kept in step only by whoever sets them.
    /// </summary>
    internal int FlowCount { get { return this.FlowCountData; } set { this.FlowCountData = value; } }
    internal int[] EdgeExpectedSpec { get { return this.EdgeExpectedSpecData; } set { this.EdgeExpectedSpecData = value; } }
    internal int[] EdgeChosenStart { get { return this.EdgeChosenStartData; } set { this.EdgeChosenStartData = value; } }
    internal int[] EdgeChosenLen { get { return this.EdgeChosenLenData; } set { this.EdgeChosenLenData = value; } }
    internal int[] EdgeChosenWorkIdx { get { return this.EdgeChosenWorkIdxData; } set { this.EdgeChosenWorkIdxData = value; } }
    internal byte[] EdgeTgtCarriesTf { get { return this.EdgeTgtCarriesTfData; } set { this.EdgeTgtCarriesTfData = value; } }
    internal byte[] WorkForbidInstant { get { return this.WorkForbidInstantData; } set { this.WorkForbidInstantData = value; } }
    internal byte[] WorkWaitSensorInput { get { return this.WorkWaitSensorInputData; } set { this.WorkWaitSensorInputData = value; } }
    internal byte[] WorkHasOwnSensor { get { return this.WorkHasOwnSensorData; } set { this.WorkHasOwnSensorData = value; } }
    internal byte[] WorkSensorSv { get { return this.WorkSensorSvData; } set { this.WorkSensorSvData = value; } }
    internal byte[] WorkSensorRaw { get { return this.WorkSensorRawData; } set { this.WorkSensorRawData = value; } }
    internal byte[] WorkSenseContact { get { return this.WorkSenseContactData; } set { this.WorkSenseContactData = value; } }
    internal byte[] WorkSenseKind { get { return this.WorkSenseKindData; } set { this.WorkSenseKindData = value; } }
    internal int[] WorkSenseDelayMs { get { return this.WorkSenseDelayMsData; } set { this.WorkSenseDelayMsData = value; } }
    internal int[] WorkObsCallStart { get { return this.WorkObsCallStartData; } set { this.WorkObsCallStartData = value; } }
    internal int[] WorkObsCallLen { get { return this.WorkObsCallLenData; } set { this.WorkObsCallLenData = value; } }
    /// <summary>
    /// ObsCallSlots is the flat table beside WorkObsCallStart and WorkObsCallLen. Each of the three
    /// has its own setter, so they can be replaced one at a time.
    /// </summary>
    internal int[] ObsCallSlots { get { return this.ObsCallSlotsData; } set { this.ObsCallSlotsData = value; } }
    internal byte[] CallHasSensor { get { return this.CallHasSensorData; } set { this.CallHasSensorData = value; } }
    internal byte[] CallSensorSnapMode { get { return this.CallSensorSnapModeData; } set { this.CallSensorSnapModeData = value; } }
    internal byte[] CallSenseContact { get { return this.CallSenseContactData; } set { this.CallSenseContactData = value; } }
    internal byte[] CallSenseKind { get { return this.CallSenseKindData; } set { this.CallSenseKindData = value; } }
    internal int[] CallSenseDelayMs { get { return this.CallSenseDelayMsData; } set { this.CallSenseDelayMsData = value; } }
    internal byte[] CallIsPulseFeedback { get { return this.CallIsPulseFeedbackData; } set { this.CallIsPulseFeedbackData = value; } }
    internal byte HasHeteroJoinCheck { get { return this.HasHeteroJoinCheckData; } set { this.HasHeteroJoinCheckData = value; } }
    internal byte[] FieldIsJoinMatch { get { return this.FieldIsJoinMatchData; } set { this.FieldIsJoinMatchData = value; } }
    internal byte[] WorkInitFieldOwn { get { return this.WorkInitFieldOwnData; } set { this.WorkInitFieldOwnData = value; } }
    internal byte[] WorkInitFieldMeas { get { return this.WorkInitFieldMeasData; } set { this.WorkInitFieldMeasData = value; } }
    internal byte[] SinkHasForkPeers { get { return this.SinkHasForkPeersData; } set { this.SinkHasForkPeersData = value; } }
    internal int[] SinkPeerStart { get { return this.SinkPeerStartData; } set { this.SinkPeerStartData = value; } }
    internal int[] SinkPeerLen { get { return this.SinkPeerLenData; } set { this.SinkPeerLenData = value; } }
    internal int[] SinkPeerWorks { get { return this.SinkPeerWorksData; } set { this.SinkPeerWorksData = value; } }
    internal int[] WorkUidRank { get { return this.WorkUidRankData; } set { this.WorkUidRankData = value; } }
    internal int[] EdgeUidRank { get { return this.EdgeUidRankData; } set { this.EdgeUidRankData = value; } }
    internal int[] EdgeMinUidRank { get { return this.EdgeMinUidRankData; } set { this.EdgeMinUidRankData = value; } }
    /// <summary>
    /// WorkByUidOrder and EdgeByUidOrder are settable like the rank tables above. Assigning one
    /// does not update the matching rank table.
    /// </summary>
    internal int[] WorkByUidOrder { get { return this.WorkByUidOrderData; } set { this.WorkByUidOrderData = value; } }
    internal int[] EdgeByUidOrder { get { return this.EdgeByUidOrderData; } set { this.EdgeByUidOrderData = value; } }
    internal byte[] WorkIsApiBoundaryStub { get { return this.WorkIsApiBoundaryStubData; } set { this.WorkIsApiBoundaryStubData = value; } }
    internal long[] TailNs { get { return this.TailNsData; } set { this.TailNsData = value; } }
    internal long[] CallPulseNs { get { return this.CallPulseNsData; } set { this.CallPulseNsData = value; } }
    internal long[] CallTailNs { get { return this.CallTailNsData; } set { this.CallTailNsData = value; } }
    /// <summary>
    /// Like every internal table property here, this returns null until its setter has been called
    /// on the plan.
    /// </summary>
    internal byte[] MultiIncomingV2Calls { get { return this.MultiIncomingV2CallsData; } set { this.MultiIncomingV2CallsData = value; } }
  }
}
