/*
 * Builds the safety FMEA and the staged FAT/SAT checklist for a control project, and writes a CSV
 * draft that joins FAT items to I/O channel data. generateSafetyFmeaAndFatPackage pairs seven
 * fixed FMEA rows with lists derived from the project IR: mutexes, zone mutexes, works and I/O
 * bindings. The nested function classes act as predicates, selectors and formatters passed to the
 * F# list and map functions. EvidenceFilter decides whether a piece of test evidence counts for a
 * hazard. It accepts evidence only when hash, build commit, work id, test id, status, method and
 * URI all agree.
 */
using System;
using System.Collections;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>
/// SVC-17 safety FMEA and fail-safe FAT/SAT
/// (I/O loop check, mutex interlock, manual jog, dry-run, continuous run) generator.
/// </summary>
public static partial class SafetyFmeaAndFatEmitter
{
    /// <summary>
    /// Immutable record describing one hazard: the works and device it concerns, its failure mode,
    /// the construct that mitigates it, three integer ratings and an acceptance criterion. Ordering
    /// and equality look at hazardId first with an ordinal comparison, and only on a tie defer to
    /// the shared field-by-field helpers.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    internal sealed class Hazard : IEquatable<Hazard>, IStructuralEquatable, IComparable<Hazard>, IComparable, IStructuralComparable
    {
        internal string hazardId;
        internal FSharpList<string> workIdList;
        internal string deviceName;
        internal string failureMode;
        internal string constructName;
        internal string mitigationText;
        internal int severityRating;
        internal int occurrenceRating;
        internal int detectionRating;
        internal string acceptanceCriterion;

        internal string Id => hazardId;
        internal FSharpList<string> WorkIds => workIdList;
        internal string Device => deviceName;
        internal string Failure => failureMode;
        internal string Construct => constructName;
        internal string Mitigation => mitigationText;
        internal int Severity => severityRating;
        internal int Occurrence => occurrenceRating;
        internal int Detection => detectionRating;
        internal string Acceptance => acceptanceCriterion;

        internal Hazard(string id, FSharpList<string> workIds, string device, string failure, string construct, string mitigation, int severity, int occurrence, int detection, string acceptance)
        {
            hazardId = id;
            workIdList = workIds;
            deviceName = device;
            failureMode = failure;
            constructName = construct;
            mitigationText = mitigation;
            severityRating = severity;
            occurrenceRating = occurrence;
            detectionRating = detection;
            acceptanceCriterion = acceptance;
        }

        /// <summary>
        /// Renders every field through the F# "%+A" structured formatter, so the text shows field
        /// names as well as values.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Hazard, string>>(
                new PrintfFormat<FSharpFunc<Hazard, string>, Unit, string, string, Hazard>("%+A")).Invoke(this);

        public int CompareTo(Hazard obj)
        {
            // Any instance sorts after null, which gives a total order for sorting lists that may
            // hold nulls.
            if (obj == null) return 1;
            int byId = string.CompareOrdinal(hazardId, obj.hazardId);
            if (byId != 0) return byId;
            return CompareHazards(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((Hazard)obj);

        /// <summary>
        /// Same id-first order as the typed overload, but the caller's comparer is passed on to the
        /// field-by-field comparison.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (Hazard)obj;
            if (other == null) return 1;
            int byId = string.CompareOrdinal(hazardId, other.hazardId);
            if (byId != 0) return byId;
            return CompareHazardsWith(comp, this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp) => ComputeHazardHash(comp, this, null);

        /// <summary>
        /// Hashes with the F# generic equality comparer, so the plain hash agrees with the
        /// comparer-based overload.
        /// </summary>
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        internal bool Equals(Hazard obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            // Hazards with different ids are never equal, whatever their other fields hold.
            if (string.Equals(hazardId, obj.hazardId)) return HazardsEqual(this, obj, comp, null);
            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is Hazard other && Equals(other, comp);

        public bool Equals(Hazard obj) => obj != null && HazardsEqualGeneric(this, obj, null);

        public override bool Equals(object obj) => obj is Hazard other && Equals(other);
    }

    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<string, bool>
    {
        public string projectName;
        public string evWorkId;

        internal WorkIdMatcher(string projectName, string evWorkId)
        {
            this.projectName = projectName;
            this.evWorkId = evWorkId;
        }

        /// <summary>
        /// Matches an evidence work id of the form project-dot-work: with project "P" and work
        /// "W1", only "P.W1" matches.
        /// </summary>
        public override bool Invoke(string wid) => string.Equals(evWorkId, projectName + "." + wid);
    }

    [Serializable]
    internal sealed class EvidenceFilter : FSharpFunc<JsonObject, bool>
    {
        /// <summary>
        /// Closure state for one hazard and test: the expected source hash and SHA, the accepted
        /// work ids and device, and the options object that may pin a build commit.
        /// </summary>
        public string projectName;
        public JsonObject options;
        public FSharpList<string> workIds;
        public string device;
        public string testId;
        public string expectedHash;
        public string expectedSha;

        internal EvidenceFilter(string projectName, JsonObject options, FSharpList<string> workIds, string device, string testId, string expectedHash, string expectedSha)
        {
            this.projectName = projectName;
            this.options = options;
            this.workIds = workIds;
            this.device = device;
            this.testId = testId;
            this.expectedHash = expectedHash;
            this.expectedSha = expectedSha;
        }

        public override bool Invoke(JsonObject e)
        {
            string evidenceUri = ReportHelpers.getText(e, "evidenceUri", "");
            string method = ReportHelpers.getText(e, "method", "");
            // Only the two *_ACTUAL method names are offered to the method check.
            var allowedMethods = FSharpList<string>.Cons("SOFTWARE_ACTUAL", FSharpList<string>.Cons("PHYSICAL_ACTUAL", FSharpList<string>.Empty));
            bool methodOk = ContainsMethod<string>(method, method, allowedMethods);
            // A blank expectedHash rejects every piece of evidence. The evidence must also carry a
            // non-blank build commit before any other field is checked.
            if (!string.IsNullOrWhiteSpace(expectedHash)
                && string.Equals(ReportHelpers.getText(e, "sourceHash", ""), expectedHash)
                && string.Equals(ReportHelpers.sourceSha(e), expectedSha)
                && !string.IsNullOrWhiteSpace(ReportHelpers.buildCommit(e)))
            {
                // An options object with an empty build commit accepts any commit. Otherwise the
                // evidence commit must equal it exactly: options "abc" accepts only evidence
                // commit "abc".
                bool commitOk = string.Equals(ReportHelpers.buildCommit(options), "")
                    ? true
                    : string.Equals(ReportHelpers.buildCommit(e), ReportHelpers.buildCommit(options));
                if (commitOk
                    && MatchesEvidence(projectName, workIds, device, ReportHelpers.getText(e, "workId", ""))
                    && string.Equals(ReportHelpers.getText(e, "testId", ""), testId))
                {
                    string status = ReportHelpers.getText(e, "status", "");
                    var allowedStatuses = FSharpList<string>.Cons("PASS", FSharpList<string>.Cons("FAIL", FSharpList<string>.Empty));
                    // Both PASS and FAIL count as valid evidence, because this filter checks that
                    // evidence exists, not that the test passed. Any other status, or a method
                    // outside the two accepted ones, rejects the entry.
                    if (ContainsValue<string>(status, status, allowedStatuses) && methodOk)
                    {
                        // A record that passes every other check is still rejected when it has no
                        // evidence URI.
                        return !string.IsNullOrWhiteSpace(evidenceUri);
                    }
                }
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class FailStatusPredicate : FSharpFunc<JsonObject, bool>
    {
        internal FailStatusPredicate()
        {
        }

        /// <summary>
        /// Exact, case-sensitive match, so "fail" or " FAIL" does not count. The shared instance is
        /// reused because the predicate has no state.
        /// </summary>
        public override bool Invoke(JsonObject e) => string.Equals(ReportHelpers.getText(e, "status", ""), "FAIL");

        internal static readonly FailStatusPredicate any = new FailStatusPredicate();
    }

    [Serializable]
    internal sealed class ChannelOwnerPairing : FSharpFunc<IoChannelPlan.IoChannelRow, Tuple<string, FSharpList<string>>>
    {
        internal ChannelOwnerPairing()
        {
        }

        /// <summary>
        /// Pairs each channel id with its resolved owner list.
        /// </summary>
        public override Tuple<string, FSharpList<string>> Invoke(IoChannelPlan.IoChannelRow rc) =>
            new Tuple<string, FSharpList<string>>(rc.Id, rc.Owners);

        internal static readonly ChannelOwnerPairing OwnersSelectorInstance = new ChannelOwnerPairing();
    }

    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
    {
        internal WorkIdSelector()
        {
        }

        public override string Invoke(IrWork w) => w.Id;

        internal static readonly WorkIdSelector WorkIdSelectorInstance = new WorkIdSelector();
    }

    [Serializable]
    internal sealed class ChannelWorkMatcher : FSharpFunc<IrWork, bool>
    {
        public IoChannelPlan.IoChannelRow Row;

        internal ChannelWorkMatcher(IoChannelPlan.IoChannelRow row)
        {
            Row = row;
        }

        /// <summary>
        /// A work matches the channel's logical name through either its qualified id or its plain
        /// id, and the qualified id is tried first.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.QualifiedId, Row.Logical)) return true;
            return string.Equals(w.Id, Row.Logical);
        }
    }

    [Serializable]
    internal sealed class IndexedLabel : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IndexedLabel(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Forwards the index unchanged to the wrapped function.
        /// </summary>
        public override string Invoke(int index) => Inner.Invoke(index);
    }

    [Serializable]
    internal sealed partial class CurriedFactory : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;
    }

    /// <summary>
    /// Builds the draft CSV: a header row followed by one row per FAT item, and the output ends
    /// with a newline.
    /// </summary>
    public static string sistemaDraftCsv(ControlProjectIr ir, JsonObject report) {
        var channels = IoChannelPlan.channelsWithResolvedOwners(ir);
        // When two channels share an id, F# Map.ofList keeps the later one.
        var channelsById = MapModule.OfList(ListModule.Map(ChannelIdKeyer.Singleton, channels));
        // The address lookup holds only channels accepted by BoundChannelPredicate, so unbound
        // channels can be found by id but not by address.
        var channelsByAddress = MapModule.OfList(ListModule.Map(ChannelAddressKeyer.Singleton, ListModule.Filter(BoundChannelPredicate.Singleton, channels)));
        var rows = ListModule.Map(new FatItemChannelTextRowMapper(channelsById, channelsByAddress), fatItems(ir, report));
        return ReportHelpers.csv(FSharpList<FSharpList<string>>.Cons(sistemaHeaders, rows)) + "\n";
    }

    /// <summary>
    /// Assembles the package from fixed FMEA data and IR-derived checklists.
    /// </summary>
    public static SafetyFmeaAndFatPackage generateSafetyFmeaAndFatPackage(ControlProjectIr ir) {
        // The fourth number in each row is the product of the first three; for FM-01, 8*4*8=256.
        // The last number is the percent drop from that product to the third number after the
        // mitigation text; for FM-01, (256-32)/256 = 87.5.
        var ppsrItems = FSharpList<FmeaRow>.Cons(new FmeaRow("FM-01", "Opposite Solenoid Simultaneous Energization", "<|> (Symmetric Mutex)", 8, 4, 8, 256, "Zone 4 W_MUTEX_OK cross-inhibit + AuthorizedUnlatch", 1, 4, 32, 87.5),
                                        FSharpList<FmeaRow>.Cons(new FmeaRow("FM-02", "Shared Interference Zone Multi-Robot Collision", "zone_mutex (Capacity Semaphore)", 9, 3, 7, 189, "Zone 4 ZM_ACTIVE >= capacity deterministic tie-break block", 1, 3, 27, 85.7),
                                        FSharpList<FmeaRow>.Cons(new FmeaRow("FM-03", "End-Sensor Stuck-High Premature Step Advancement", "Barrier B0 HS01 (Stuck-High Fault)", 7, 5, 6, 210, "Phase=Ready & S_end=TRUE -> W_FAULT_HS01 lock before Going", 1, 5, 35, 83.3),
                                        FSharpList<FmeaRow>.Cons(new FmeaRow("FM-04", "Bidirectional Cylinder Dual-Sensor Short Circuit", "Barrier B0 HS02 (<|> Dual-Sensor Fault)", 8, 3, 9, 216, "Simultaneous FWD/BWD sensor ON -> W_FAULT_HS02 immediate output cutoff", 1, 3, 27, 87.5),
                                        FSharpList<FmeaRow>.Cons(new FmeaRow("FM-05", "Mechanical Jam / Actuator Overrun Timeout", "Barrier B0 HS03 (TON_WD >= W_WD_MS)", 7, 5, 8, 280, "Auto-synthesized watchdog W_WD_MS max(2*dur + sns + 300ms, 1000ms) + B-Gate 4 RUC pre-warning", 1, 5, 35, 87.5),
                                        FSharpList<FmeaRow>.Cons(new FmeaRow("FM-06", "Safety Light Curtain / Door / Interference Interlock Drop", "interlock / while (SAFETY-INTERLOCK-1 Level Guard)", 9, 4, 8, 288, "Zone 5 0-scan OutputIntent cutoff + Manual/Auto admission block + elapsed timer hold", 1, 2, 18, 93.8),
                                        FSharpList<FmeaRow>.Cons(new FmeaRow("FM-07", "Carrier Token Loss / Ghost Workpiece Transfer", "=> / =|> (Causal Token Conservation)", 7, 4, 9, 252, "Zone 4 atomic source token clear + min(posRoots) union merge", 1, 2, 14, 94.4), FSharpList<FmeaRow>.Empty)))))));

        // Collects the ids named by mutex rows into a set, and the work filter is built over that
        // set.
        var appSafeIds = new FSharpSet<string>(ListModule.Collect(MutexPairRowMapper.Singleton, ir.Mutexes));
        // Each work accepted by the filter over that id set yields one watchdog-warning line.
        var appSafetyFn = ListModule.Map(WatchdogWarningFormatter.Instance, ListModule.Filter(new UnlockedWorkFilter(appSafeIds), ir.Works));

        // Only the first six I/O bindings become loop-check cases; a shorter list gives fewer.
        var fatSignal = ListModule.Map(SensorForceOnCaseFormatter.SensorForceOnEmitter, ListModule.Truncate(6, ir.IoBindingPlan));
        // Interlock lines are collected across all works first, and only then cut to six, so the
        // sample may come from fewer than six works.
        var fatSample = ListModule.Truncate(6, ListModule.Collect(new WorkInterlockLister(ir), ir.Works));

        // Stage 2 order is fixed: mutex pair checks, then zone-mutex capacity checks, then the
        // work interlock sample, then one closing fault-injection line.
        var fatInterlock = ListModule.Append(ListModule.Map(MutexPairCheckFormatter.MutexPairCheckEmitter, ir.Mutexes),
            ListModule.Append(ListModule.Map(ZoneMutexCapacityFormatter.ZoneMutexCapacityEmitter, ir.ZoneMutexes),
            ListModule.Append(fatSample, FSharpList<string>.Cons("[B0 Fault HS01..HS04] 센서 고착/단락/워치독 주입 시 즉시 출력 차단 확인", FSharpList<string>.Empty))));
        // Jog response checks reuse the same first six bindings as stage 1.
        var fatJog = ListModule.Map(JogResponseTimeFormatter.JogResponseTimeEmitter, ListModule.Truncate(6, ir.IoBindingPlan));

        // The totals 288, 35 and 88.5 are literals and are not computed. They match the rows
        // above: the highest product, the highest after-mitigation figure, and the mean of the
        // seven percentages, 619.7/7 ≈ 88.5. Changing a row means updating them by hand.
        return new SafetyFmeaAndFatPackage("SVC-17",
            "ISO 12100 / IEC 61508 / IEC 62061",
            288, 35, 88.5, "NOT_ASSESSED",
            ppsrItems,
            appSafetyFn,
            FSharpList<FatSatStage>.Cons(new FatSatStage("STAGE_1_IO_LOOP_CHECK", "1단계: 무전원/제어전원 입출력 루프 테스트 (I/O Loop Check)", fatSignal),
            FSharpList<FatSatStage>.Cons(new FatSatStage("STAGE_2_INTERLOCK_MUTEX_TEST", "2단계: 상호배타(<|>)·간섭구역(zone_mutex)·안전가드(interlock/while) 인터록 검증", fatInterlock),
            FSharpList<FatSatStage>.Cons(new FatSatStage("STAGE_3_MANUAL_UNIT_JOG", "3단계: 단위 액추에이터 수동 조그(Manual Jog) 및 스트로크 조정", fatJog),
            FSharpList<FatSatStage>.Cons(new FatSatStage("STAGE_4_SINGLE_CYCLE_DRY_RUN", "4단계: 1사이클 무부하 공운전(Single-Cycle Dry-Run) 및 토큰/재준비(=|>) 검증",
                FSharpList<string>.Cons("진입 Work 1회 기동 후 전체 인과 사슬 완주 확인",
                FSharpList<string>.Cons("Zero-AST VerifyST 등가성(FirstDivergence == null) 및 8종 변이(8/8 Killed) 리포트 서명",
                FSharpList<string>.Empty))),
            FSharpList<FatSatStage>.Cons(new FatSatStage("STAGE_5_CONTINUOUS_TAKT_RUN", "5단계: 연속 자동운전(Continuous Run) 및 B-Gate 4 Shadow 드리프트/RUC 승인",
                FSharpList<string>.Cons("연속 100사이클 운전 중 병목([BN]) 주기시간 편차 ±15% 이내 확인",
                FSharpList<string>.Cons("AAS SM-07 SafetyVerificationEvidence 및 Type-3 Sandbox Ver03 승격 기록",
                FSharpList<string>.Empty))), FSharpList<FatSatStage>.Empty))))));
    }
}
