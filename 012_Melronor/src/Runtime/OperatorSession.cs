/*
 * Holds one operator's session over a compiled control project: it indexes the project's works,
 * calls, interlocks and observed signals once in the constructor, then keeps the mutable state a
 * panel drives, namely mode and estop flags, input and variable values, the request list, the
 * ledger, receipts and PLC directives. Panel actions enter through Invoke, SetAutoFeed,
 * ModelStart, Command, SetInput and WriteVariable, and each settles as a request state change or a
 * receipt stamped with the engine session's scan count. Request state changes go through
 * setStateWith, which also appends the ledger entry, counts completions and stops an auto feed
 * whose round was refused. Admission is decided by admissionFor, which chains role-specific checks
 * ending in guardOf. roundWorks and flowWorks work out which works a round touches and memoize the
 * answer.
 */
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;
using System;
using System.Collections.Generic;
using System.Linq;
using Unit = Microsoft.FSharp.Core.Unit;
using Verdict = System.Tuple<string, string, Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.OperatorStopTerm>>;
using AdmissionCheck = Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.FSharpOption<System.Tuple<string, string, Microsoft.FSharp.Collections.FSharpList<Melronor.Runtime.OperatorStopTerm>>>>;

namespace Melronor.Runtime
{
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public partial class OperatorSession
    {
        /// <summary>
        /// The binding plan the session was built from; its Apis, PassiveApis, Units and Controller
        /// feed api lookup, rejection notes and origin checks.
        /// </summary>
        internal HmiBindingPlan plan;

        /// <summary>
        /// Scan period, added to a work's watchdog milliseconds when a fault is injected, so it is
        /// counted in the same unit.
        /// </summary>
        internal int period;

        /// <summary>
        /// The engine session that holds the runtime state of works (mils.state.works), the scan
        /// counter and the call list; this class reads from it and hands steps and forced watchdogs
        /// to it.
        /// </summary>
        internal MilsEngine.MilsSession mils;

        /// <summary>
        /// Maps an IR work id to the name shown on the panel; lookups that miss fall back to the IR
        /// id itself.
        /// </summary>
        internal FSharpMap<string, string> displayedId;

        /// <summary>
        /// Maps an authoring id to its IR work; irIdOf resolves every authoring reference of an api
        /// binding through it, and a miss makes that reference count as absent.
        /// </summary>
        internal FSharpMap<string, IrWork> byAuthoringId;

        /// <summary>
        /// The compiled project, taken from mils.ir so the indexes below and the engine see the
        /// same works.
        /// </summary>
        internal ControlProjectIr ir;

        /// <summary>
        /// Works by id, built with Map.ofList, so if two works shared an id the later one would be
        /// kept.
        /// </summary>
        internal FSharpMap<string, IrWork> worksById;

        /// <summary>
        /// Works that have a flow name, grouped by their (system, flow) pair; roundWorks uses it to
        /// pull in the sibling works of a called work's flow.
        /// </summary>
        internal FSharpMap<Tuple<string, string>, FSharpList<IrWork>> worksBySysFlow;

        /// <summary>
        /// Same grouping as worksBySysFlow, but over the works the passive-flow predicate keeps.
        /// </summary>
        internal FSharpMap<Tuple<string, string>, FSharpList<IrWork>> passiveWorksBySysFlow;

        /// <summary>
        /// The engine's calls grouped by caller, so each work id finds the calls it makes; a work
        /// with no calls has no entry, which readers treat as an empty list.
        /// </summary>
        internal FSharpMap<string, FSharpList<MilsCall>> callsByCaller;

        /// <summary>
        /// Watchdog limit per work id, read by faulted; an id missing here is never reported as
        /// faulted.
        /// </summary>
        internal Dictionary<string, int> watchdogMsDict;

        /// <summary>
        /// For each work, the interlocks that apply to it, each paired with the work it belongs to;
        /// guardOf checks these before anything else.
        /// </summary>
        internal FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId;

        /// <summary>
        /// The plan's apis owned by the panel's controller; only these can be invoked or fed
        /// automatically, and a name found only in the wider plan.Apis is reported as belonging to
        /// another system.
        /// </summary>
        internal FSharpList<HmiApiBinding> controllerApis;

        internal Tuple<string, string>[] unitOutputWorks;

        internal HashSet<string> worksWithHoldChecks;

        /// <summary>
        /// Memo for flowWorks, keyed by the api's flow and the flow of its observe work, the only
        /// two inputs the answer depends on.
        /// </summary>
        internal Dictionary<Tuple<string, string>, FSharpList<string>> flowWorksCache;

        /// <summary>
        /// Memo for roundWorks, keyed by every api field the walk reads: id, pattern, role, flow,
        /// command work and observe work.
        /// </summary>
        internal Dictionary<Tuple<string, string, string, string, string, string>, FSharpList<string>> roundWorksCache;

        internal FSharpMap<string, string> workMode;

        /// <summary>
        /// Current operating mode; SetAutoFeed switches it to "auto" when no request is running or
        /// held.
        /// </summary>
        internal string mode;

        /// <summary>
        /// Physical estop switch state; the reset role's admission checks it instead of the latch.
        /// </summary>
        internal bool estopSwitch;

        /// <summary>
        /// Latched estop; while set, ModelStart answers HELD, and most admission chains open with a
        /// check on it.
        /// </summary>
        internal bool estopLatched;

        /// <summary>
        /// Hold permit; like the estop latch it makes ModelStart refuse, and the "other" role
        /// checks it just before its guards.
        /// </summary>
        internal bool holdPermit;

        /// <summary>
        /// Starts true, while the estop flags and the hold permit start false.
        /// </summary>
        internal bool alarmAcked;

        internal int doneCount;

        internal int lastCycleScans;

        internal int productSeq;

        /// <summary>
        /// Sequence for ledger entries; it only grows, so entry numbers stay unique after the
        /// ledger is trimmed to 4096.
        /// </summary>
        internal int ledgerSeq;

        /// <summary>
        /// Left at its default of zero by the constructor, so the first generated receipt id is
        /// C0001.
        /// </summary>
        internal int receiptSeq;

        /// <summary>
        /// Current value of each writable observed input by qualified name; SetInput writes it and
        /// inputsMap together.
        /// </summary>
        internal Dictionary<string, ScalarValue> inputs;

        /// <summary>
        /// Immutable twin of inputs, replaced by a new map on every write rather than mutated.
        /// </summary>
        internal FSharpMap<string, ScalarValue> inputsMap;

        /// <summary>
        /// Variable values by qualified name; WriteVariable updates this dictionary and
        /// variablesMap together.
        /// </summary>
        internal Dictionary<string, ScalarValue> variables;

        internal FSharpMap<string, ScalarValue> variablesMap;

        /// <summary>
        /// Every request created, in creation order; invoke finds an existing request by id here,
        /// so a repeated request id returns the first request instead of making a new one.
        /// </summary>
        internal List<OperatorRequest> requests;

        /// <summary>
        /// Ledger of request state changes, oldest first, trimmed from the front to 4096 entries.
        /// </summary>
        internal List<OperatorLedgerEntry> ledger;

        /// <summary>
        /// Receipts of settled actions, oldest first, trimmed from the front to 4096; CommitReceipt
        /// rewrites entries in place.
        /// </summary>
        internal List<OperatorReceipt> receipts;

        internal List<OperatorOutputEvent> outputEvents;

        /// <summary>
        /// Queued PLC step directives, oldest at the head; FirstRetainedPlcDirectiveScan reads the
        /// head's scan.
        /// </summary>
        internal Queue<PlcStepDirective> plcDirectives;

        internal int plcDirectivesDropped;

        /// <summary>
        /// Completed requests per api id; incremented only when a request moves into DONE from
        /// another status.
        /// </summary>
        internal Dictionary<string, int> apiDoneCounts;

        internal List<Tuple<string, string, string>> pendingAborts;

        /// <summary>
        /// Api ids with auto feed on, in the order they were switched on; SetAutoFeed checks
        /// membership before adding, so an id appears once.
        /// </summary>
        internal List<string> autoFeed;

        /// <summary>
        /// A verdict-shaped wait entry per api id; switching the feed off or stopping it removes
        /// the entry.
        /// </summary>
        internal Dictionary<string, Tuple<string, string, FSharpList<OperatorStopTerm>>> autoWait;

        internal int autoSerial;

        internal bool autoRunActive;

        /// <summary>
        /// Set when a model entry is submitted; cleared again if that submission's first step
        /// reports a blocked input.
        /// </summary>
        internal bool modelPreviewActive;

        /// <summary>
        /// Works suspended by an estop; while any are listed, ModelStart answers BUSY.
        /// </summary>
        internal HashSet<string> estopSuspendedWorks;

        internal HashSet<string> estopSuspendedRequests;

        /// <summary>
        /// Model entries submitted by ModelStart, added before the session steps.
        /// </summary>
        internal HashSet<string> pendingModelStarts;

        internal Dictionary<string, string> pendingWorkAborts;

        internal Dictionary<string, int> pendingLatchResumes;

        /// <summary>
        /// Qualified observe name to the name shown on the panel, built in the constructor.
        /// </summary>
        internal FSharpMap<string, string> signalNames;

        /// <summary>
        /// Membership test over the qualified names of all observes.
        /// </summary>
        internal FSharpFunc<string, bool> isSignal;

        internal FSharpOption<FSharpSet<string>> lastPassiveSeed;

        internal HashSet<Tuple<string, string>> lastPassiveFlows;

        /// <summary>
        /// Builds every index once from the engine session's IR, then starts with no requests, no
        /// inputs, counters at zero, estop and hold off, and the given mode. The maps built with
        /// Map.ofList keep the last entry for a repeated key.
        /// </summary>
        public OperatorSession(HmiBindingPlan plan, MilsEngine.MilsSession mils, FSharpMap<string, IrWork> byAuthoringId, FSharpMap<string, string> displayedId, int period, string mode)
        {
            this.plan = plan;
            this.period = period;
            this.mils = mils;
            this.displayedId = displayedId;
            this.byAuthoringId = byAuthoringId;
            this.ir = mils.ir;
            this.worksById = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(ApiRequestFilters.WorkByIdSelector.Instance, this.ir.Works));
            this.worksBySysFlow = MapModule.OfList<Tuple<string, string>, FSharpList<IrWork>>(ListModule.GroupBy<IrWork, Tuple<string, string>>(ApiRequestFilters.SystemFlowSelector.Instance, ListModule.Filter<IrWork>(ApiRequestFilters.HasFlowNamePredicate.Instance, this.ir.Works)));
            this.passiveWorksBySysFlow = MapModule.OfList<Tuple<string, string>, FSharpList<IrWork>>(ListModule.GroupBy<IrWork, Tuple<string, string>>(ApiRequestFilters.SystemFlowKeySelector.Instance, ListModule.Filter<IrWork>(ApiRequestFilters.PassiveFlowPredicate.Instance, this.ir.Works)));
            // Keyed by the calling work name, which is what the hold-check loop below looks up
            // with each work's id.
            this.callsByCaller = MapModule.OfList<string, FSharpList<MilsCall>>(ListModule.GroupBy<MilsCall, string>(ApiRequestFilters.CallNameSelector.Instance, mils.calls));
            this.watchdogMsDict = new Dictionary<string, int>(StringComparer.Ordinal);
            // A later pair for the same id overwrites an earlier one, the same way worksById
            // resolves duplicates.
            foreach (Tuple<string, int> pair in ListModule.Map<IrWork, Tuple<string, int>>(ApiRequestFilters.WorkWatchdogSelector.Instance, this.ir.Works))
            {
                this.watchdogMsDict[pair.Item1] = pair.Item2;
            }
            this.effectiveInterlocksByWorkId = MapModule.OfList<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(ListModule.Map<IrWork, Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>>(new ApiRequestFilters.EffectiveInterlocksSelector { @this = this }, this.ir.Works));
            this.controllerApis = ListModule.Filter<HmiApiBinding>(new ApiRequestFilters.ControllerOwnedApiPredicate { @this = this }, plan.Apis);
            this.unitOutputWorks = new Tuple<string, string>[0];
            // A work has hold checks when it has effective interlocks, a loop condition, or a
            // call that carries or reaches interlocks; only those are re-checked while held.
            this.worksWithHoldChecks = new HashSet<string>(StringComparer.Ordinal);
            // Created once and reused for every work in the loop below.
            ApiRequestFilters.PendingInterlockCallPredicate pendingInterlockCall = new ApiRequestFilters.PendingInterlockCallPredicate { @this = this };
            foreach (IrWork w in this.ir.Works)
            {
                FSharpOption<FSharpList<Tuple<IrWork, IrInterlockSpec>>> effective = MapModule.TryFind<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(w.Id, this.effectiveInterlocksByWorkId);
                FSharpOption<FSharpList<MilsCall>> calls = MapModule.TryFind<string, FSharpList<MilsCall>>(w.Id, this.callsByCaller);
                // A non-null TailOrNull means the list is non-empty, so a work that is in the map
                // with an empty interlock list does not count on that ground.
                if ((effective != null && effective.Value.TailOrNull != null) || w.WhileExpr != null || (calls != null && ListModule.Exists<MilsCall>(pendingInterlockCall, calls.Value)))
                {
                    this.worksWithHoldChecks.Add(w.Id);
                }
            }
            // Both memos start empty and fill on the first use of each key.
            this.flowWorksCache = new Dictionary<Tuple<string, string>, FSharpList<string>>();
            this.roundWorksCache = new Dictionary<Tuple<string, string, string, string, string, string>, FSharpList<string>>();
            this.workMode = MapModule.Empty<string, string>();
            this.mode = mode;
            this.estopSwitch = false;
            this.estopLatched = false;
            this.holdPermit = false;
            // A new session starts with the alarm acknowledged and both estop flags and the hold
            // permit clear.
            this.alarmAcked = true;
            this.doneCount = 0;
            this.lastCycleScans = 0;
            this.productSeq = 0;
            this.ledgerSeq = 0;
            // Ordinal comparers: names match by exact characters, case-sensitive.
            this.inputs = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
            this.inputsMap = MapModule.Empty<string, ScalarValue>();
            this.variables = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
            this.variablesMap = MapModule.Empty<string, ScalarValue>();
            this.requests = new List<OperatorRequest>();
            this.ledger = new List<OperatorLedgerEntry>();
            this.receipts = new List<OperatorReceipt>();
            this.outputEvents = new List<OperatorOutputEvent>();
            this.plcDirectives = new Queue<PlcStepDirective>();
            this.plcDirectivesDropped = 0;
            this.apiDoneCounts = new Dictionary<string, int>(StringComparer.Ordinal);
            this.pendingAborts = new List<Tuple<string, string, string>>();
            this.autoFeed = new List<string>();
            this.autoWait = new Dictionary<string, Tuple<string, string, FSharpList<OperatorStopTerm>>>(StringComparer.Ordinal);
            this.autoSerial = 0;
            this.autoRunActive = false;
            this.modelPreviewActive = false;
            this.estopSuspendedWorks = new HashSet<string>(StringComparer.Ordinal);
            this.estopSuspendedRequests = new HashSet<string>(StringComparer.Ordinal);
            this.pendingModelStarts = new HashSet<string>(StringComparer.Ordinal);
            this.pendingWorkAborts = new Dictionary<string, string>(StringComparer.Ordinal);
            this.pendingLatchResumes = new Dictionary<string, int>(StringComparer.Ordinal);
            // Signals are the observed inputs: shown by their system-qualified declaration name.
            this.signalNames = MapModule.OfList<string, string>(ListModule.Map<IrScopedObserve, Tuple<string, string>>(FuncConvert.FromFunc<IrScopedObserve, Tuple<string, string>>(o => new Tuple<string, string>(o.QualifiedName, o.SystemName + "." + o.Declaration.Name)), this.ir.Observes));
            // Built from the same observe list as signalNames, so every name this test accepts
            // also has a displayed form.
            this.isSignal = new ApiRequestFilters.NameSetMembership(new FSharpSet<string>(ListModule.Map<IrScopedObserve, string>(FuncConvert.FromFunc<IrScopedObserve, string>(o => o.QualifiedName), this.ir.Observes)));
            this.lastPassiveSeed = null;
            this.lastPassiveFlows = new HashSet<Tuple<string, string>>();
        }

        public HmiBindingPlan Plan
        {
            get
            {
                return this.plan;
            }
        }

        public MilsEngine.MilsSession Mils
        {
            get
            {
                return this.mils;
            }
        }

        public int Period
        {
            get
            {
                return this.period;
            }
        }

        public int Scan
        {
            get
            {
                OperatorSession self = this;
                // Reads the engine's scan counter; the session keeps no counter of its own.
                return self.scan();
            }
        }

        public string Mode
        {
            get
            {
                return this.mode;
            }
        }

        public bool EstopSwitch
        {
            get
            {
                return this.estopSwitch;
            }
        }

        public bool EstopLatched
        {
            get
            {
                return this.estopLatched;
            }
        }

        public bool HoldPermit
        {
            get
            {
                return this.holdPermit;
            }
        }

        public bool AlarmAcked
        {
            get
            {
                return this.alarmAcked;
            }
        }

        public int DoneCount
        {
            get
            {
                return this.doneCount;
            }
        }

        // Copies: the session mutates its own lists.
        public FSharpList<OperatorRequest> Requests
        {
            get
            {
                return SeqModule.ToList<OperatorRequest>(this.requests);
            }
        }

        public FSharpList<OperatorLedgerEntry> Ledger
        {
            get
            {
                return SeqModule.ToList<OperatorLedgerEntry>(this.ledger);
            }
        }

        public FSharpList<OperatorReceipt> Receipts
        {
            get
            {
                return SeqModule.ToList<OperatorReceipt>(this.receipts);
            }
        }

        // Snapshot of the queued PLC directives after `afterScan`.
        public PlcStepDirective[] ReadPlcDirectivesAfter(int afterScan)
        {
            // Filters without dequeuing, so reading leaves the queue intact and keeps its
            // oldest-first order.
            return SeqModule.ToArray<PlcStepDirective>(SeqModule.Filter<PlcStepDirective>(new ApiRequestFilters.ScanAfterDirectivePredicate(afterScan), this.plcDirectives));
        }

        public int PlcDirectivesPendingCount
        {
            get
            {
                return this.plcDirectives.Count;
            }
        }

        public int PlcDirectivesDropped
        {
            get
            {
                return this.plcDirectivesDropped;
            }
        }

        public int FirstRetainedPlcDirectiveScan
        {
            get
            {
                OperatorSession self = this;
                // With an empty queue the answer is one past the current scan: at scan 40 with
                // nothing retained it returns 41.
                return this.plcDirectives.Count > 0 ? this.plcDirectives.Peek().scanValue : self.scan() + 1;
            }
        }

        public FSharpList<OperatorOutputEvent> OutputEvents
        {
            get
            {
                return SeqModule.ToList<OperatorOutputEvent>(this.outputEvents);
            }
        }

        public FSharpList<string> Faults
        {
            get
            {
                OperatorSession self = this;
                // Names of works that are Going past their watchdog, shown by displayed id where
                // one is mapped.
                return self.faults();
            }
        }

        public bool AtOrigin
        {
            get
            {
                OperatorSession self = this;
                // True when every unit of the plan passes unitAtOrigin; a plan with no units
                // counts as at origin.
                return self.atOrigin();
            }
        }

        public FSharpList<string> NonOriginUnits
        {
            get
            {
                return ListModule.Choose<HmiUnit, string>(new ApiRequestFilters.RemoteUnitDeviceSelector(this), this.plan.Units);
            }
        }

        // The latch arithmetic a Work shows as the HMI's progress line.
        public FSharpList<Tuple<string, string, int, bool, bool, bool>> LatchStates
        {
            get
            {
                return ListModule.Choose<IrWork, Tuple<string, string, int, bool, bool, bool>>(new ApiRequestFilters.ActiveWorkSummarySelector(this), this.ir.Works);
            }
        }

        // The authored block's Variables, carrying their current values.
        public FSharpList<Tuple<string, ScalarValue>> Variables
        {
            get
            {
                return ListModule.Map<IrScopedVariable, Tuple<string, ScalarValue>>(new ApiRequestFilters.ScopedVariableValueSelector(this), this.ir.Variables);
            }
        }

        /// <summary>
        /// Re-stamps a receipt with the current scan and puts it in place of the newest stored
        /// receipt with the same id and kind. The search runs from the newest end and stops at the
        /// first match, so older receipts sharing that id and kind are left alone. If none matches,
        /// nothing is stored and the stamped copy is only returned.
        /// </summary>
        public OperatorReceipt CommitReceipt(OperatorReceipt value)
        {
            OperatorSession self = this;
            // The scan is taken now rather than from value, so the commit time replaces the time
            // the receipt was first made.
            OperatorReceipt committed = new OperatorReceipt(value.id, value.kind, value.status, value.code, value.note, self.scan());
            int index = this.receipts.Count - 1;
            bool replaced = false;
            // For example, with five receipts and a match at index 3, the loop checks 4, then 3,
            // replaces it and stops.
            while (index >= 0 && !replaced)
            {
                if (string.Equals(this.receipts[index].id, value.id) && string.Equals(this.receipts[index].kind, value.kind))
                {
                    this.receipts[index] = committed;
                    // Replacing the previous settlement of the same receipt: a
                    // second settlement is a corrected fact.
                    replaced = true;
                }
                index = index - 1;
            }
            return committed;
        }

        /// <summary>
        /// Resolves a panel name to one observe's qualified name. Matches on the qualified name
        /// win, and only when none match does it fall back to the looser name match. A result is
        /// given only for exactly one match: no match, or two observes sharing a short name in
        /// different systems, both give None.
        /// </summary>
        public FSharpOption<string> ResolveInput(string name)
        {
            FSharpList<IrScopedObserve> qualified = ListModule.Filter<IrScopedObserve>(new ApiRequestFilters.QualifiedObserveMatcher(name), this.ir.Observes);
            FSharpList<IrScopedObserve> loose = qualified.TailOrNull == null ? ListModule.Filter<IrScopedObserve>(new ApiRequestFilters.ObserveNameMatcher(name), this.ir.Observes) : qualified;
            if (loose.TailOrNull != null)
            {
                FSharpList<IrScopedObserve> single = loose;
                // A null tail of the tail means the list holds exactly one element.
                if (single.TailOrNull.TailOrNull == null)
                {
                    IrScopedObserve observe = single.HeadOrDefault;
                    return FSharpOption<string>.Some(observe.QualifiedName);
                }
            }
            return null;
        }

        /// <summary>
        /// Writes an input only if the name resolves and the external-observe matcher accepts that
        /// observe; otherwise returns None and changes nothing. On success it returns the qualified
        /// name that was written.
        /// </summary>
        public FSharpOption<string> SetInput(string name, ScalarValue value)
        {
            OperatorSession self = this;
            FSharpOption<string> resolved = self.ResolveInput(name);
            if (resolved != null)
            {
                string qualified = resolved.Value;
                if (ListModule.Exists<IrScopedObserve>(new ApiRequestFilters.ExternalObserveMatcher(qualified), this.ir.Observes))
                {
                    this.inputs[qualified] = value;
                    // The compiled scan runs on an immutable map; keep it in step
                    // with the imperative cell the contract checks run on.
                    this.inputsMap = this.inputsMap.Add(qualified, value);
                    return FSharpOption<string>.Some(qualified);
                }
            }
            return null;
        }

        /// <summary>
        /// Same rule as ResolveInput over the IR variables: qualified match first, loose name match
        /// second, and only a single match resolves; it returns the variable itself so
        /// WriteVariable can key it.
        /// </summary>
        public FSharpOption<IrScopedVariable> ResolveVariable(string name)
        {
            FSharpList<IrScopedVariable> qualified = ListModule.Filter<IrScopedVariable>(new ApiRequestFilters.QualifiedVariableMatcher(name), this.ir.Variables);
            FSharpList<IrScopedVariable> loose = qualified.TailOrNull == null ? ListModule.Filter<IrScopedVariable>(new ApiRequestFilters.VariableNameMatcher(name), this.ir.Variables) : qualified;
            if (loose.TailOrNull != null)
            {
                FSharpList<IrScopedVariable> single = loose;
                if (single.TailOrNull.TailOrNull == null)
                {
                    IrScopedVariable v = single.HeadOrDefault;
                    return FSharpOption<IrScopedVariable>.Some(v);
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the mutable dictionary and the immutable map under the same qualified name; the
        /// two must stay equal, so any new write path has to update both.
        /// </summary>
        public void WriteVariable(IrScopedVariable variable, ScalarValue value)
        {
            this.variables[variable.QualifiedName] = value;
            OperatorSession self = this;
            string key = variable.QualifiedName;
            self.variablesMap = self.variablesMap.Add(key, value);
        }

        /// <summary>
        /// Public entry for panel requests. Sources other than empty, panel or feed are still
        /// recorded, under an empty source, and then refused. A repeated request id returns the
        /// stored request with true and is not refused again.
        /// </summary>
        public Tuple<OperatorRequest, bool> Invoke(string apiName, string requestId, string lifetime, string source)
        {
            OperatorSession self = this;
            // For example, source "script": invoke runs with source "", and if that made a new
            // request still in REQUESTED, it becomes REJECTED with code INVALID.
            if (!string.Equals(source, "") && !string.Equals(source, "panel") && !string.Equals(source, "feed"))
            {
                Tuple<OperatorRequest, bool> result = self.invoke(apiName, requestId, lifetime, "");
                OperatorRequest request = result.Item1;
                bool existing = result.Item2;
                // A request invoke already rejected, for example as undeclared, keeps that first
                // verdict instead of being overwritten.
                if (!existing && string.Equals(request.StatusField, "REQUESTED"))
                {
                    self.setState(request, "REJECTED", "INVALID", "source must be panel or feed");
                }
                return new Tuple<OperatorRequest, bool>(request, existing);
            }
            return self.invoke(apiName, requestId, lifetime, source);
        }

        /// <summary>
        /// Turns the unattended repetition of one controller api on or off and always answers with
        /// an AUTO_FEED receipt. Only production and cycle roles can be fed; another declared role
        /// is rejected as INVALID, and a name not among the controller's apis as UNDECLARED.
        /// Turning on adds the api id once; turning off removes both the feed and any wait entry.
        /// </summary>
        public OperatorReceipt SetAutoFeed(string id, string apiName, bool on)
        {
            OperatorSession self = this;
            FSharpOption<HmiApiBinding> found = ListModule.TryFind<HmiApiBinding>(new ApiRequestFilters.ApiBindingMatcher(apiName), this.controllerApis);
            if (found != null)
            {
                HmiApiBinding api = found.Value;
                // Only a production or cycle round has the command-Ready gate and
                // a self-reset boundary that an unattended loop can rely on.
                if (string.Equals(api.Role, "production") || string.Equals(api.Role, "cycle"))
                {
                    if (on)
                    {
                        // Feed declares work: request Auto when no other mode
                        // program is in charge (a Manual lesson keeps its mode).
                        if (!string.Equals(this.mode, "auto") && self.running() == null)
                        {
                            this.mode = "auto";
                        }
                        // Set even when the feed was already on, so a repeated on-request also
                        // marks the auto run active.
                        this.autoRunActive = true;
                        // A repeated on-request answers ALREADY_ON instead of adding a duplicate
                        // entry.
                        if (this.autoFeed.Contains(api.ApiId))
                        {
                            return self.receipt(id, "AUTO_FEED", "ACCEPTED", "ALREADY_ON", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("auto feed of %s is already on")).Invoke(api.Name));
                        }
                        this.autoFeed.Add(api.ApiId);
                        return self.receipt(id, "AUTO_FEED", "ACCEPTED", "", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("auto feed of %s on: the next round starts whenever the api is idle, its command work is Ready and admission passes")).Invoke(api.Name));
                    }
                    {
                        // An active cursor wait also stops. A running request is
                        // never discarded; its round simply is not re-arranged.
                        this.autoWait.Remove(api.ApiId);
                        // Reached only when on is false, because every path of the on-branch
                        // returns. List.Remove reports whether the id was present, which picks
                        // ACCEPTED with an empty code or NOT_ON.
                        if (this.autoFeed.Remove(api.ApiId))
                        {
                            return self.receipt(id, "AUTO_FEED", "ACCEPTED", "", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("auto feed of %s off; a running round finishes")).Invoke(api.Name));
                        }
                        return self.receipt(id, "AUTO_FEED", "ACCEPTED", "NOT_ON", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("auto feed of %s was off")).Invoke(api.Name));
                    }
                }
                // Reached for a found api whose role is neither production nor cycle; the note
                // names the api and its role, as in "auto feed repeats a production or cycle api;
                // Jog is manual".
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("auto feed repeats a production or cycle api; %s is %s"));
                return self.receipt(id, "AUTO_FEED", "REJECTED", "INVALID", FSharpFunc<string, string>.InvokeFast<string>(new ApiRequestFilters.StringCurryAdapter(format), api.Name, api.Role));
            }
            return self.receipt(id, "AUTO_FEED", "REJECTED", "UNDECLARED", "no Active api of the panel owner named " + apiName);
        }

        /// <summary>
        /// Submits one model entry for preview and runs a single step at once. Refusals come in a
        /// fixed order: BUSY when any work is Going or estop-suspended, ENTRY when the id is not
        /// among the IR's entry work ids, HELD when the hold permit or the estop latch is set. If
        /// the step reports a blocked input the preview flag is cleared and the receipt says
        /// INPUT_UNAVAILABLE.
        /// </summary>
        public OperatorReceipt ModelStart(string id, string entry)
        {
            OperatorSession self = this;
            if (MapModule.Exists<string, WorkRuntimeState>(ApiRequestFilters.IsWorkGoingByName.Instance, this.mils.state.works) || this.estopSuspendedWorks.Count > 0)
            {
                return self.receipt(id, "MODEL_START", "REJECTED", "BUSY", "A model execution is already running.");
            }
            FSharpList<string> entries = this.mils.ir.EntryWorkIds;
            if (!ApiRequestFilters.ContainsEntry<string>(entry, entry, entries))
            {
                return self.receipt(id, "MODEL_START", "REJECTED", "ENTRY", "Only a compiler-declared model entry may be previewed.");
            }
            if (this.holdPermit || this.estopLatched)
            {
                return self.receipt(id, "MODEL_START", "REJECTED", "HELD", "Release the model hold first.");
            }
            // The entry and the preview flag are both set before Step so that step sees them.
            this.pendingModelStarts.Add(entry);
            this.modelPreviewActive = true;
            MilsStepOutcome outcome = self.Step();
            FSharpOption<string> unavailable = outcome.Blocked;
            if (unavailable != null)
            {
                string note = unavailable.Value;
                this.modelPreviewActive = false;
                return self.receipt(id, "MODEL_START", "REJECTED", "INPUT_UNAVAILABLE", note);
            }
            return self.receipt(id, "MODEL_START", "ACCEPTED", "", "The model entry was submitted to SCAN-1.");
        }

        /// <summary>
        /// Short form that passes an empty string and None for the last two arguments of the full
        /// overload.
        /// </summary>
        public OperatorReceipt Command(string id, string kind, string a, bool on)
        {
            OperatorSession self = this;
            return self.Command(id, kind, a, on, "", null);
        }

        /// <summary>
        /// Public wrapper over receipt: an empty id gets a generated C-numbered id.
        /// </summary>
        public OperatorReceipt Receipt(string id, string kind, string status, string code, string note)
        {
            OperatorSession self = this;
            return self.receipt(id, kind, status, code, note);
        }

        /// <summary>
        /// Forces the first Going work of a device past its watchdog so the fault path can be
        /// exercised; without a Going work it answers NOT_RUNNING and changes nothing. The forced
        /// elapsed time is the watchdog plus one period: a 2000 ms watchdog with a 100 ms period
        /// forces 2100, which faulted reports because it is strictly above the limit.
        /// </summary>
        public OperatorReceipt InjectFault(string device)
        {
            OperatorSession self = this;
            FSharpList<IrWork> going = ListModule.Filter<IrWork>(new ApiRequestFilters.SessionWorkGoingMatcher(this, device), this.ir.Works);
            if (going.TailOrNull == null)
            {
                // The empty id lets receipt number this receipt itself.
                return self.receipt("", "INJECT_FAULT", "REJECTED", "NOT_RUNNING", device + " has no Going work");
            }
            IrWork w = going.HeadOrDefault;
            // Push the work past its watchdog: the monitor raises DS2-HS03 at
            // the next scan.
            this.mils.ForceWatchdog(w.Id, CodegenEngine.getWorkWatchdogMs(w) + this.period);
            FSharpFunc<string, string> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s elapsed beyond its watchdog; DS2-HS03 at the next scan"));
            FSharpOption<string> shown = MapModule.TryFind<string, string>(w.Id, this.displayedId);
            string name = shown == null ? w.Id : shown.Value;
            return self.receipt("", "INJECT_FAULT", "ACCEPTED", "", format.Invoke(name));
        }

        /// <summary>
        /// Steps the engine the given number of times; negative counts become zero, so Advance(-3)
        /// does nothing and Advance(2) steps twice. Step outcomes are not inspected here.
        /// </summary>
        public void Advance(int scans)
        {
            OperatorSession self = this;
            int count = scans < 0 ? 0 : scans;
            for (int i = 1; i <= count; i++)
            {
                self.Step();
            }
        }

        /// <summary>
        /// Maps an authoring id to its IR work id through byAuthoringId; an unknown authoring id
        /// gives None.
        /// </summary>
        internal FSharpOption<string> irIdOf(string authoringId)
        {
            FSharpOption<IrWork> found = MapModule.TryFind<string, IrWork>(authoringId, this.byAuthoringId);
            if (found != null)
            {
                IrWork work = found.Value;
                return FSharpOption<string>.Some(work.Id);
            }
            return null;
        }

        /// <summary>
        /// IR ids of the works, kept by the active-controller predicate, in the api's own flow and
        /// in its observe work's flow, memoized per flow pair. An api in flow F1 observing a work
        /// in F2 covers both; when both are the same flow it is counted once, and when both are
        /// empty the result is empty.
        /// </summary>
        internal FSharpList<string> flowWorks(HmiApiBinding api)
        {
            OperatorSession self = this;
            FSharpOption<string> observeId = self.irIdOf(api.ObserveWork);
            FSharpOption<IrWork> observed = observeId != null ? MapModule.TryFind<string, IrWork>(observeId.Value, this.worksById) : null;
            FSharpOption<string> observedFlow = observed != null ? FSharpOption<string>.Some(observed.Value.FlowName) : null;
            // An observe work that does not resolve contributes the empty flow, which the
            // non-empty filter then drops.
            string otherFlow = observedFlow != null ? observedFlow.Value : "";
            Tuple<string, string> key = new Tuple<string, string>(api.Flow, otherFlow);
            FSharpList<string> cached = null;
            if (this.flowWorksCache.TryGetValue(key, out cached))
            {
                return cached;
            }
            FSharpList<string> flows = ListModule.Distinct<string>(ListModule.Filter<string>(ApiRequestFilters.NonEmptyStringPredicate.Instance, FSharpList<string>.Cons(api.Flow, FSharpList<string>.Cons(otherFlow, FSharpList<string>.Empty))));
            FSharpList<string> works = flows.TailOrNull == null ? FSharpList<string>.Empty : ListModule.Map<IrWork, string>(ApiRequestFilters.WorkIdSelector.Instance, ListModule.Filter<IrWork>(new ApiRequestFilters.ActiveControllerWorkPredicate(this, flows), this.ir.Works));
            this.flowWorksCache[key] = works;
            return works;
        }

        /// <summary>
        /// Works a round of the api can touch. The command_observe pattern, and a command work that
        /// is an origin work, start from the whole flow; otherwise the only start is the command
        /// work, or nothing if it does not resolve. A breadth-first walk then follows calls, and
        /// the result lists the starts first, then every other work reached, memoized per api
        /// shape.
        /// </summary>
        internal FSharpList<string> roundWorks(HmiApiBinding api)
        {
            OperatorSession self = this;
            Tuple<string, string, string, string, string, string> key = new Tuple<string, string, string, string, string, string>(api.ApiId, api.Pattern, api.Role, api.Flow, api.CommandWork, api.ObserveWork);
            FSharpList<string> cached = null;
            if (this.roundWorksCache.TryGetValue(key, out cached))
            {
                return cached;
            }
            FSharpList<string> starts;
            if (string.Equals(api.Pattern, "command_observe"))
            {
                starts = self.flowWorks(api);
            }
            else
            {
                FSharpOption<string> commandId = self.irIdOf(api.CommandWork);
                FSharpOption<IrWork> command = commandId != null ? MapModule.TryFind<string, IrWork>(commandId.Value, this.worksById) : null;
                if (command != null && command.Value.IsOriginWork)
                {
                    starts = self.flowWorks(api);
                }
                else
                {
                    commandId = self.irIdOf(api.CommandWork);
                    starts = commandId == null ? FSharpList<string>.Empty : FSharpList<string>.Cons(commandId.Value, FSharpList<string>.Empty);
                }
            }
            // The start works, then every work reached through their calls: the
            // called work itself and, when a call observes another work, the
            // works of the called work's flow.
            HashSet<string> seen = new HashSet<string>(starts, StringComparer.Ordinal);
            // seen already holds the starts, so a call back into a start is not walked again and
            // cycles in the call graph end.
            Queue<string> pending = new Queue<string>(starts);
            while (pending.Count > 0)
            {
                string caller = pending.Dequeue();
                FSharpOption<FSharpList<MilsCall>> found = MapModule.TryFind<string, FSharpList<MilsCall>>(caller, this.callsByCaller);
                FSharpList<MilsCall> calls = found != null ? found.Value : FSharpList<MilsCall>.Empty;
                foreach (MilsCall call in calls)
                {
                    // A called work is walked once whatever its kind; only the flow siblings below
                    // are filtered by the origin rule.
                    if (seen.Add(call.targetName))
                    {
                        pending.Enqueue(call.targetName);
                    }
                    FSharpOption<IrCallSpec> binding = MilsEngine.tryResolveCallBinding(this.worksById, call);
                    FSharpOption<string> observeId = binding != null ? binding.Value.ObserveWorkIdOpt : null;
                    // A call whose observe work is its own target adds nothing beyond the target;
                    // only a call observing a different work pulls in the target's whole flow.
                    if (observeId != null && !string.Equals(observeId.Value, call.targetName))
                    {
                        FSharpOption<IrWork> target = MapModule.TryFind<string, IrWork>(call.targetName, this.worksById);
                        if (target != null && !string.Equals(target.Value.FlowName, ""))
                        {
                            FSharpOption<FSharpList<IrWork>> flowFound = MapModule.TryFind<Tuple<string, string>, FSharpList<IrWork>>(new Tuple<string, string>(target.Value.SystemName, target.Value.FlowName), this.worksBySysFlow);
                            FSharpList<IrWork> siblings = flowFound != null ? flowFound.Value : FSharpList<IrWork>.Empty;
                            foreach (IrWork work in siblings)
                            {
                                // An Origin work of the referenced flow is not part of
                                // this boundary; only a home round's boundary walks
                                // into another flow's origin work.
                                if ((string.Equals(api.Role, "homing") || !work.IsOriginWork) && seen.Add(work.Id))
                                {
                                    pending.Enqueue(work.Id);
                                }
                            }
                        }
                    }
                }
            }
            // The starts stay at the front in their original order; NotOwnedIdPredicate drops them
            // from seen so they are not listed twice.
            FSharpList<string> result = Operators.op_Append<string>(starts, SeqModule.ToList<string>(SeqModule.Filter<string>(new ApiRequestFilters.NotOwnedIdPredicate(starts), seen)));
            this.roundWorksCache[key] = result;
            return result;
        }

        /// <summary>
        /// Resolves an operator-typed work reference, trimmed, in a fixed order: authoring id, IR
        /// id, unique qualified-name match, unique source-name match. Blank input gives None, and a
        /// qualified or source name that matches two works falls through to the next rule and in
        /// the end to None.
        /// </summary>
        internal FSharpOption<string> resolveWorkId(string target)
        {
            OperatorSession self = this;
            if (string.IsNullOrWhiteSpace(target))
            {
                return null;
            }
            string t = target.Trim();
            FSharpOption<string> irId = self.irIdOf(t);
            if (irId != null)
            {
                return FSharpOption<string>.Some(irId.Value);
            }
            if (this.worksById.ContainsKey(t))
            {
                return FSharpOption<string>.Some(t);
            }
            FSharpList<IrWork> qualified = ListModule.Filter<IrWork>(new ApiRequestFilters.QualifiedWorkMatcher(t), this.ir.Works);
            // Exactly one match: the list has a head and an empty tail.
            if (qualified.TailOrNull != null && qualified.TailOrNull.TailOrNull == null)
            {
                IrWork work = qualified.HeadOrDefault;
                return FSharpOption<string>.Some(work.Id);
            }
            FSharpList<IrWork> named = ListModule.Filter<IrWork>(new ApiRequestFilters.SourceNameMatcher(t), this.ir.Works);
            if (named.TailOrNull != null && named.TailOrNull.TailOrNull == null)
            {
                IrWork work = named.HeadOrDefault;
                return FSharpOption<string>.Some(work.Id);
            }
            return null;
        }

        /// <summary>
        /// Receipts, ledger entries and request spans are all stamped with this engine counter.
        /// </summary>
        internal int scan()
        {
            return this.mils.scans;
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1,
        1,
        1,
        1
        })]
        internal OperatorReceipt receipt(string id, string kind, string status, string code, string note)
        {
            OperatorSession self = this;
            string receiptId;
            this.receiptSeq += 1;
            if (string.Equals(id, ""))
            {
                // Generated ids are numbered from the count of receipts created so far, which
                // keeps counting after old receipts are trimmed. For example, after 12 receipts,
                // the next generated id is "C0013".
                receiptId = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("C%04d")).Invoke(this.receiptSeq);
            }
            else
            {
                receiptId = id;
            }
            OperatorReceipt created = new OperatorReceipt(receiptId, kind, status, code, note, self.scan());
            this.receipts.Add(created);
            // Oldest receipts are dropped from the front until at most 4096 remain; with 4096
            // stored, adding one drops the first.
            while (this.receipts.Count > 4096)
            {
                this.receipts.RemoveAt(0);
            }
            return created;
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1,
        1
        })]
        internal void stopAuto(string apiId, string code, string note)
        {
            OperatorSession self = this;
            this.autoWait.Remove(apiId);
            if (this.autoFeed.Remove(apiId))
            {
                self.receipt("", "AUTO_FEED", "STOPPED", code, note);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1,
        1,
        1,
        1
        })]
        internal void addLedger(OperatorRequest request, string state, string code, string note, FSharpList<OperatorStopTerm> terms)
        {
            OperatorSession self = this;
            this.ledgerSeq += 1;
            this.ledger.Add(new OperatorLedgerEntry(this.ledgerSeq, self.scan(), request.apiField.Name, request.apiField.ApiId, request.requestIdField, request.sourceField, state, code, note, terms));
            while (this.ledger.Count > 4096)
            {
                this.ledger.RemoveAt(0);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1,
        1,
        1,
        1
        })]
        internal void setStateWith(OperatorRequest request, string state, string code, string note, FSharpList<OperatorStopTerm> terms)
        {
            OperatorSession self = this;
            if (string.Equals(state, "DONE") && !string.Equals(request.StatusField, "DONE"))
            {
                int count = 0;
                // TryGetValue leaves zero for an api not yet counted, so the first completion
                // stores 1.
                int done = this.apiDoneCounts.TryGetValue(request.apiField.ApiId, out count) ? count : 0;
                this.apiDoneCounts[request.apiField.ApiId] = done + 1;
            }
            request.Status = state;
            request.Code = code;
            request.Note = note;
            request.Terms = terms;
            self.addLedger(request, state, code, note, terms);
            // An unattended cycle stops the moment its round cannot run.
            if (string.Equals(request.sourceField, "auto"))
            {
                if (string.Equals(state, "REJECTED") || string.Equals(state, "DISCARDED"))
                {
                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("auto feed stopped: %s was %s (%s)"));
                    // The note reads, for example, "auto feed stopped: R7 was REJECTED (BUSY)",
                    // and the same code becomes the STOPPED receipt's code.
                    self.stopAuto(request.apiField.ApiId, code, FSharpFunc<string, string>.InvokeFast<string, string>(new ApiRequestFilters.CurriedStringChain(format), request.requestIdField, state, code));
                }
            }
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1,
        1,
        1
        })]
        internal void setState(OperatorRequest request, string state, string code, string note)
        {
            OperatorSession self = this;
            self.setStateWith(request, state, code, note, FSharpList<OperatorStopTerm>.Empty);
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1,
        1,
        1
        })]
        internal void refuse(OperatorRequest request, string code, string note, FSharpList<OperatorStopTerm> terms)
        {
            OperatorSession self = this;
            self.setStateWith(request, request.FromQueueField ? "DISCARDED" : "REJECTED", code, note, terms);
        }

        /// <summary>
        /// RUNNING and HELD count as live; any other status does not.
        /// </summary>
        internal bool live(OperatorRequest request)
        {
            return string.Equals(request.StatusField, "RUNNING") || string.Equals(request.StatusField, "HELD");
        }

        // A signal's displayed name, or the name itself when none is mapped.
        internal string signalName(string name)
        {
            FSharpOption<string> found = MapModule.TryFind<string, string>(name, this.signalNames);
            if (found == null)
            {
                return name;
            }
            return found.Value;
        }

        /// <summary>
        /// Renders an expression for a stop-term note, showing references by their signal display
        /// name. Tag 0 uses the generic expression text, tag 1 is a reference, tag 3 unary, tag 4
        /// binary, and any other tag is read as a bound reference; operands go through
        /// FormatExpressionTerm.
        /// </summary>
        internal string termText(ScalarExpression expression)
        {
            OperatorSession self = this;
            switch (expression.Tag)
            {
                case 0:
                {
                    return TypedInput.expressionText(expression);
                }
                case 1:
                {
                    ScalarExpression.ScalarReference reference = (ScalarExpression.ScalarReference)expression;
                    return self.signalName(reference.Item);
                }
                case 3:
                {
                    ScalarExpression.ScalarUnary unary = (ScalarExpression.ScalarUnary)expression;
                    if (string.Equals(unary.Item1, "not"))
                    {
                        // The word operator gets a space and symbolic ones do not: "not a" but
                        // "-a".
                        return "not " + ApiRequestFilters.FormatExpressionTerm(this, unary.Item2);
                    }
                    else
                    {
                        return unary.Item1 + ApiRequestFilters.FormatExpressionTerm(this, unary.Item2);
                    }
                }
                case 4:
                {
                    ScalarExpression.ScalarBinary binary = (ScalarExpression.ScalarBinary)expression;
                    // Binary terms are written infix with single spaces, as in "a > 3".
                    return ApiRequestFilters.FormatExpressionTerm(this, binary.Item2) + " " + binary.Item1 + " " + ApiRequestFilters.FormatExpressionTerm(this, binary.Item3);
                }
                default:
                {
                    ScalarExpression.ScalarBoundReference bound = (ScalarExpression.ScalarBoundReference)expression;
                    return self.signalName(bound.Item1);
                }
            }
        }

        /// <summary>
        /// An unavailable term is reported as unmeasured before anything else; otherwise the status
        /// comes from ResolveGuardStatus.
        /// </summary>
        internal string stopKind(MilsGuardTerm term)
        {
            if (term.unavailable)
            {
                return "unmeasured";
            }
            return ApiRequestFilters.ResolveGuardStatus(this, term, null);
        }

        internal FSharpList<OperatorStopTerm> stopTerms(FSharpList<MilsGuardTerm> terms)
        {
            return ListModule.Map<MilsGuardTerm, OperatorStopTerm>(new ApiRequestFilters.StopTermBuilder(this), terms);
        }

        /// <summary>
        /// Joins the labels with "; "; an empty list gives an empty string.
        /// </summary>
        internal string termsNote(FSharpList<OperatorStopTerm> terms)
        {
            return string.Join("; ", ListModule.Map<OperatorStopTerm, string>(ApiRequestFilters.StopTermLabel.Instance, terms));
        }

        /// <summary>
        /// A work the engine holds no state for reads as Ready, so an unknown id looks idle instead
        /// of failing.
        /// </summary>
        internal Phase phase(string irId)
        {
            FSharpOption<WorkRuntimeState> found = MapModule.TryFind<string, WorkRuntimeState>(irId, this.mils.state.works);
            if (found != null)
            {
                return found.Value.phaseValue;
            }
            return Phase.Ready;
        }

        /// <summary>
        /// Authoring ids that do not resolve also read as Ready.
        /// </summary>
        internal Phase phaseOf(string authoringId)
        {
            OperatorSession self = this;
            FSharpOption<Phase> found;
            FSharpOption<string> irId = self.irIdOf(authoringId);
            if (irId != null)
            {
                string id = irId.Value;
                found = FSharpOption<Phase>.Some(self.phase(id));
            }
            else
            {
                found = null;
            }
            return found != null ? found.Value : Phase.Ready;
        }

        /// <summary>
        /// Faulted only while Going and only when elapsed time is strictly above the watchdog: with
        /// a 500 ms limit, 500 passes and 501 is faulted. A work without a watchdog entry, or in
        /// any other phase, is not faulted here.
        /// </summary>
        internal bool faulted(string irId)
        {
            int watchdogMs = 0;
            FSharpOption<WorkRuntimeState> found = MapModule.TryFind<string, WorkRuntimeState>(irId, this.mils.state.works);
            if (found != null)
            {
                WorkRuntimeState st = found.Value;
                if (st.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer))
                {
                    return this.watchdogMsDict.TryGetValue(irId, out watchdogMs) ? st.elapsedMsValue > watchdogMs : false;
                }
            }
            return false;
        }

        internal FSharpList<string> faults()
        {
            return ListModule.Map<IrWork, string>(new ApiRequestFilters.DisplayedIdLookup(this), ListModule.Filter<IrWork>(new ApiRequestFilters.FaultedWorkFilter(this), this.ir.Works));
        }

        /// <summary>
        /// Analog units always count as at origin. A unit with a return work is at origin when that
        /// work is Finished and the advance work, and the mid work if any, are Ready. A unit
        /// without one only needs its advance and mid works not to be Going, so a Finished advance
        /// still counts.
        /// </summary>
        internal bool unitAtOrigin(HmiUnit u)
        {
            OperatorSession self = this;
            if (u.IsAnalog)
            {
                return true;
            }
            if (!string.Equals(u.ReturnWork, ""))
            {
                return self.phaseOf(u.ReturnWork).Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer) && self.phaseOf(u.AdvanceWork).Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer) && (string.Equals(u.MidWork, "") || self.phaseOf(u.MidWork).Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer));
            }
            return !self.phaseOf(u.AdvanceWork).Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer) && (string.Equals(u.MidWork, "") || !self.phaseOf(u.MidWork).Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer));
        }

        internal bool atOrigin()
        {
            return ListModule.ForAll<HmiUnit>(new ApiRequestFilters.OriginUnitFilter(this), this.plan.Units);
        }

        /// <summary>
        /// Origin check scoped to an api. An api with no flow, or whose flow yields no controller
        /// flow names, falls back to the plant-wide atOrigin. Otherwise it gathers the systems
        /// reached by calls from the api's own flow works and the systems of Going works in other
        /// flows, and requires every unit to pass OtherDeviceUnitFilter with those two sets.
        /// </summary>
        internal bool originForApi(HmiApiBinding api)
        {
            OperatorSession self = this;
            if (string.Equals(api.Flow, ""))
            {
                return self.atOrigin();
            }
            FSharpSet<string> flows = new FSharpSet<string>(ListModule.Choose<IrWork, string>(new ApiRequestFilters.ControllerFlowNameSelector(this, api), this.ir.Works));
            if (flows.IsEmpty)
            {
                return self.atOrigin();
            }
            FSharpSet<string> ownWorks = new FSharpSet<string>(self.flowWorks(api));
            FSharpSet<string> ownSystems = new FSharpSet<string>(ListModule.Choose<MilsCall, string>(new ApiRequestFilters.OwnWorkSystemSelector(this, ownWorks), this.mils.calls));
            FSharpSet<string> otherWorks = new FSharpSet<string>(ListModule.Choose<IrWork, string>(new ApiRequestFilters.GoingOtherFlowWorkSelector(this, flows), this.ir.Works));
            FSharpSet<string> otherSystems = new FSharpSet<string>(ListModule.Choose<MilsCall, string>(new ApiRequestFilters.OtherWorkSystemSelector(this, otherWorks), this.mils.calls));
            return ListModule.ForAll<HmiUnit>(new ApiRequestFilters.OtherDeviceUnitFilter(this, ownSystems, otherSystems), this.plan.Units);
        }

        internal FSharpList<OperatorRequest> liveRequests()
        {
            List<OperatorRequest> all = this.requests;
            return SeqModule.ToList<OperatorRequest>(SeqModule.Filter<OperatorRequest>(new ApiRequestFilters.LiveRequestFilter(this), all));
        }

        /// <summary>
        /// First request, in creation order, that is RUNNING or HELD.
        /// </summary>
        internal FSharpOption<OperatorRequest> running()
        {
            List<OperatorRequest> all = this.requests;
            return SeqModule.TryFind<OperatorRequest>(ApiRequestFilters.RunningOrHeldRequestFilter.Instance, all);
        }

        /// <summary>
        /// Like running, but a HELD request does not count.
        /// </summary>
        internal FSharpOption<OperatorRequest> activelyRunning()
        {
            List<OperatorRequest> all = this.requests;
            return SeqModule.TryFind<OperatorRequest>(ApiRequestFilters.RunningRequestFilter.Instance, all);
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1,
        1
        })]
        internal MilsScanInput scanInput(FSharpSet<string> starts, FSharpSet<string> aborts, FSharpSet<string> resets)
        {
            OperatorSession self = this;
            return self.scanInputWith(starts, aborts, resets, false, FSharpList<OperatorRequest>.Empty);
        }

        /// <summary>
        /// Decides whether the api's command work may start now, returning the first refusal as
        /// (code, note, stop terms) or None. It checks the work's effective interlocks, then for
        /// manual apis the interlocks reached through its call bindings, then its when condition
        /// and last its while condition. An api whose command work does not resolve gets None, not
        /// a refusal.
        /// </summary>
        internal FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> guardOf(HmiApiBinding api)
        {
            OperatorSession self = this;
            FSharpOption<string> commandId = self.irIdOf(api.CommandWork);
            FSharpOption<IrWork> found = commandId != null ? MapModule.TryFind<string, IrWork>(commandId.Value, this.worksById) : null;
            if (found == null)
            {
                return null;
            }
            IrWork work = found.Value;
            MilsScanInput all = self.scanInput(SetModule.Empty<string>(), SetModule.Empty<string>(), SetModule.Empty<string>());
            FSharpFunc<IrWork, FSharpFunc<IrInterlockSpec, FSharpOption<Verdict>>> scanner = new ApiRequestFilters.InterlockScanner(this, all);
            ApiRequestFilters.TupledInterlockScanner tupled = new ApiRequestFilters.TupledInterlockScanner(this, all);
            FSharpOption<FSharpList<Tuple<IrWork, IrInterlockSpec>>> interlocks = MapModule.TryFind<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(work.Id, this.effectiveInterlocksByWorkId);
            FSharpOption<Verdict> blocked = ListModule.TryPick<Tuple<IrWork, IrInterlockSpec>, Verdict>(tupled, interlocks != null ? interlocks.Value : FSharpList<Tuple<IrWork, IrInterlockSpec>>.Empty);
            // Call-binding interlocks are consulted only for the manual role and only when no own
            // interlock blocked; other roles go straight on to the when and while checks.
            FSharpOption<Verdict> verdict = blocked != null || !string.Equals(api.Role, "manual") ? blocked : ListModule.TryPick<IrCallSpec, Verdict>(new ApiRequestFilters.CallSpecInterlockFinder(this, work, all, scanner), work.CallBindings);
            if (verdict != null)
            {
                return FSharpOption<Verdict>.Some(verdict.Value);
            }
            // The command work's own guards: a false or unmeasured when or
            // while condition refuses the request.
            FSharpResult<bool, string> whenResult = this.mils.TryGuard(all, work, true, work.WhenExpr);
            // Tag 0 is Ok; any other tag means the condition could not be evaluated, which refuses
            // as unmeasured instead of passing.
            if (whenResult.Tag != 0)
            {
                return FSharpOption<Verdict>.Some(new Verdict("WHEN", "unmeasured: " + whenResult.ErrorValue, ApiRequestFilters.GetStopTerms(this, work, all, work.WhenExpr)));
            }
            if (!whenResult.ResultValue)
            {
                // DefaultArg prints an absent expression as an empty string in the note.
                return FSharpOption<Verdict>.Some(new Verdict("WHEN", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("when %s is false")).Invoke(Operators.DefaultArg<string>(work.WhenExpr, "")), ApiRequestFilters.GetStopTerms(this, work, all, work.WhenExpr)));
            }
            FSharpResult<bool, string> whileResult = this.mils.TryGuard(all, work, true, work.WhileExpr);
            if (whileResult.Tag != 0)
            {
                return FSharpOption<Verdict>.Some(new Verdict("WHILE", "unmeasured: " + whileResult.ErrorValue, ApiRequestFilters.GetStopTerms(this, work, all, work.WhileExpr)));
            }
            if (!whileResult.ResultValue)
            {
                return FSharpOption<Verdict>.Some(new Verdict("WHILE", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("while %s is false")).Invoke(Operators.DefaultArg<string>(work.WhileExpr, "")), ApiRequestFilters.GetStopTerms(this, work, all, work.WhileExpr)));
            }
            return null;
        }

        // Apis of one device never fly together.
        internal bool deviceBusy(HmiApiBinding api)
        {
            OperatorSession self = this;
            // Only the round's works kept by the passive test are compared: the api is busy when
            // the active-target filter finds a work of this device among them, or when a running
            // request's target filter matches them.
            FSharpList<string> works = ListModule.Filter<string>(new ApiRequestFilters.PassiveWorkTest(this), self.roundWorks(api));
            string device = api.Device;
            if (ListModule.Exists<IrWork>(new ApiRequestFilters.ActiveTargetFilter(this, works, device), this.ir.Works))
            {
                return true;
            }
            List<OperatorRequest> all = this.requests;
            return SeqModule.Exists<OperatorRequest>(new ApiRequestFilters.RunningTargetFilter(this, works), all);
        }

        /// <summary>
        /// Picks the admission checks by api role and returns the first failure, or None when all
        /// pass; each chain is in list order, so an earlier failing check hides later ones.
        /// </summary>
        internal FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> admissionFor(HmiApiBinding api)
        {
            FSharpFunc<Unit, FSharpOption<Tuple<string, string>>> estopCheck = new ApiRequestFilters.EstopLatchedCheck(this);
            FSharpFunc<Unit, FSharpOption<Tuple<string, string>>> faultsCheck = new ApiRequestFilters.FaultsCheck(this);
            FSharpFunc<Unit, FSharpOption<Tuple<string, string>>> busyRunningCheck = new ApiRequestFilters.BusyRunningCheck(this);
            FSharpFunc<Unit, FSharpOption<Tuple<string, string>>> busyOrHeldCheck = new ApiRequestFilters.BusyOrHeldCheck(this);
            FSharpFunc<Unit, FSharpOption<Tuple<string, string>>> originCheck = new ApiRequestFilters.OriginCheck(this, api);
            AdmissionCheck guardCheck = new ApiRequestFilters.GuardCheck(this, api);
            string role = api.Role;
            // Production and cycle: estop latch, faults, the auto-mode api finder, origin for this
            // api, nothing busy or held, then the guards.
            if (string.Equals(role, "production") || string.Equals(role, "cycle"))
            {
                return ApiRequestFilters.FirstFailedCheck(
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(estopCheck),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(faultsCheck),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(ApiRequestFilters.CreateApiFinder(this, api, "auto")),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(originCheck),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(busyOrHeldCheck),
                    FSharpList<AdmissionCheck>.Cons(guardCheck, FSharpList<AdmissionCheck>.Empty)))))));
            }
            // Homing skips the fault and origin checks: estop latch, nothing actively running,
            // then the guards.
            if (string.Equals(role, "homing"))
            {
                return ApiRequestFilters.FirstFailedCheck(
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(estopCheck),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(busyRunningCheck),
                    FSharpList<AdmissionCheck>.Cons(guardCheck, FSharpList<AdmissionCheck>.Empty))));
            }
            // Reset checks the estop switch instead of the latch, then the api session check, and
            // evaluates no guards.
            if (string.Equals(role, "reset"))
            {
                return ApiRequestFilters.FirstFailedCheck(
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(new ApiRequestFilters.EstopSwitchCheck(this)),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(new ApiRequestFilters.ApiSessionCheck(this, api)), FSharpList<AdmissionCheck>.Empty)));
            }
            // Manual replaces the session-wide busy check with the per-device one, so a request on
            // another device does not block it.
            if (string.Equals(role, "manual"))
            {
                return ApiRequestFilters.FirstFailedCheck(
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(estopCheck),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(faultsCheck),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(ApiRequestFilters.CreateApiFinder(this, api, "manual")),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(new ApiRequestFilters.DeviceBusyCheck(this, api)),
                    FSharpList<AdmissionCheck>.Cons(guardCheck, FSharpList<AdmissionCheck>.Empty))))));
            }
            // Other adds a hold-permit check just before its guards.
            if (string.Equals(role, "other"))
            {
                return ApiRequestFilters.FirstFailedCheck(
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(estopCheck),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(faultsCheck),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(busyOrHeldCheck),
                    FSharpList<AdmissionCheck>.Cons(ApiRequestFilters.CreateCheck<string, string, OperatorStopTerm>(new ApiRequestFilters.HoldPermitCheck(this)),
                    FSharpList<AdmissionCheck>.Cons(guardCheck, FSharpList<AdmissionCheck>.Empty))))));
            }
            // Any role string not listed above is refused as UNDECLARED.
            return FSharpOption<Verdict>.Some(new Verdict("UNDECLARED", "no structural role", FSharpList<OperatorStopTerm>.Empty));
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1,
        1
        })]
        internal void recordSpans(OperatorRequest request, FSharpList<string> works, ScanState before)
        {
            OperatorSession self = this;
            foreach (string irId in works)
            {
                FSharpOption<WorkRuntimeState> was = MapModule.TryFind<string, WorkRuntimeState>(irId, before.works);
                FSharpOption<WorkRuntimeState> now = MapModule.TryFind<string, WorkRuntimeState>(irId, this.mils.state.works);
                if (was != null && now != null)
                {
                    WorkRuntimeState previous = was.Value;
                    WorkRuntimeState current = now.Value;
                    FSharpOption<string> shown = MapModule.TryFind<string, string>(irId, this.displayedId);
                    string timed = shown != null ? shown.Value : irId;
                    if (current.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer) && !previous.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer))
                    {
                        // Entering Going again restarts the span, overwriting an earlier one with
                        // the same name.
                        request.spansField[timed] = new Tuple<int, int>(self.scan(), -1);
                    }
                    else if (current.phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer) && !previous.phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
                    {
                        Tuple<int, int> span = null;
                        if (request.spansField.TryGetValue(timed, out span))
                        {
                            request.spansField[timed] = new Tuple<int, int>(span.Item1, self.scan());
                        }
                        else
                        {
                            request.spansField[timed] = new Tuple<int, int>(Operators.Max<int>(self.scan() - 1, 0), self.scan());
                        }
                    }
                }
            }
        }

        internal FSharpOption<string> commandIr(HmiApiBinding api)
        {
            OperatorSession self = this;
            return self.irIdOf(api.CommandWork);
        }

        internal FSharpOption<string> observeIr(HmiApiBinding api)
        {
            OperatorSession self = this;
            return self.irIdOf(api.ObserveWork);
        }

        internal FSharpOption<OperatorRequest> liveOf(HmiApiBinding api)
        {
            List<OperatorRequest> all = this.requests;
            return SeqModule.TryFind<OperatorRequest>(new ApiRequestFilters.LiveRequestMatch(this, api), all);
        }

        internal FSharpOption<OperatorRequest> waitingOf(HmiApiBinding api)
        {
            List<OperatorRequest> all = this.requests;
            return SeqModule.TryFind<OperatorRequest>(new ApiRequestFilters.QueuedApiMatch(api), all);
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1
        })]
        internal void discardWaiting(string code, string note)
        {
            OperatorSession self = this;
            FSharpList<OperatorRequest> waiting = SeqModule.ToList<OperatorRequest>(SeqModule.Filter<OperatorRequest>(ApiRequestFilters.IsRequestQueued.Instance, this.requests));
            foreach (OperatorRequest r in waiting)
            {
                self.setState(r, "DISCARDED", code, note);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1
        })]
        internal void stopAllAuto(string code, string note)
        {
            OperatorSession self = this;
            FSharpList<string> apis = SeqModule.ToList<string>(this.autoFeed);
            foreach (string api in apis)
            {
                self.stopAuto(api, code, note);
            }
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
        {
        1,
        1,
        1,
        1
        })]
        internal Tuple<OperatorRequest, bool> invoke(string apiName, string requestId, string lifetime, string source)
        {
            OperatorSession self = this;
            List<OperatorRequest> all = this.requests;
            // The earlier request comes back unchanged, whatever api or lifetime this call names.
            FSharpOption<OperatorRequest> known = SeqModule.TryFind<OperatorRequest>(new ApiRequestFilters.RequestIdMatcher(requestId), all);
            if (known != null)
            {
                return new Tuple<OperatorRequest, bool>(known.Value, true);
            }
            FSharpOption<HmiApiBinding> found = ListModule.TryFind<HmiApiBinding>(new ApiRequestFilters.ApiBindingMatcher(apiName), this.controllerApis);
            // An unknown name still gets a placeholder binding named after it, so the rejected
            // request can be stored and logged like any other.
            HmiApiBinding api = found != null ? found.Value : new HmiApiBinding(apiName, apiName, "", "", "", "undeclared", "", "", "", "", "", "", FSharpList<string>.Empty, FSharpList<string>.Empty, "", "", "", "", "", "", FSharpList<AuthoringInterlock>.Empty, "", "", false, "", false, true);
            string lifetime1;
            if (string.Equals(lifetime, ""))
            {
                // An empty lifetime takes the one the api declares.
                lifetime1 = HmiBinding.requestLifetime(api);
            }
            else
            {
                lifetime1 = lifetime;
            }
            OperatorRequest request = new OperatorRequest(requestId, api, lifetime1, source, self.scan(), "REQUESTED", "", "", -1, -1, 0, 0, 0, "", FSharpList<OperatorStopTerm>.Empty, "", false, new Dictionary<string, Tuple<int, int>>(StringComparer.Ordinal));
            this.requests.Add(request);
            self.addLedger(request, "REQUESTED", "", "HMI → mailbox", FSharpList<OperatorStopTerm>.Empty);
            if (found == null)
            {
                // The note tells three cases apart in order: a passive api, an api of another
                // Active system, and a name not declared at all.
                bool isPassive = ListModule.Exists<HmiPassiveApi>(new ApiRequestFilters.PassiveApiIdOrNameMatch(apiName), this.plan.PassiveApis);
                bool isOtherSystem = ListModule.Exists<HmiApiBinding>(new ApiRequestFilters.ApiBindingMatcher(apiName), this.plan.Apis);
                string note;
                if (isPassive)
                {
                    note = "a passive api cannot be requested from the HMI (R-02)";
                }
                else if (isOtherSystem)
                {
                    note = "the api belongs to another Active system; the panel owner is " + this.plan.Controller;
                }
                else
                {
                    note = "no Active api with this name";
                }
                self.setState(request, "REJECTED", "UNDECLARED", note);
            }
            else if (!string.Equals(lifetime1, "SINGLE_ATTEMPT") && !string.Equals(lifetime1, "TOKENLESS_API_ROUND_1"))
            {
                self.setState(request, "REJECTED", "INVALID", "lifetime must be SINGLE_ATTEMPT or TOKENLESS_API_ROUND_1");
            }
            else if (string.Equals(lifetime1, "TOKENLESS_API_ROUND_1") && string.Equals(HmiBinding.requestLifetime(api), "SINGLE_ATTEMPT"))
            {
                // A SINGLE_ATTEMPT api is one button press of one instant: a hold
                // jog runs while held, a reset until its one-scan clear lands.
                // Neither waits in a queue.
                FSharpFunc<string, string> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("a %s api cannot wait in the queue: a hold jog runs only while held and a reset clears at the boundary (TOKENLESS_API_ROUND_1 does not apply)"));
                string kind;
                if (string.Equals(api.JogMode, "hold"))
                {
                    kind = "hold jog";
                }
                else
                {
                    kind = api.Role;
                }
                // For example, TOKENLESS_API_ROUND_1 on a SINGLE_ATTEMPT api with hold jog mode
                // gets a note naming "hold jog"; any other such api is named by its role, as in "a
                // reset api".
                self.setState(request, "REJECTED", "INVALID", format.Invoke(kind));
            }
            // A request that passed validation is returned still REQUESTED, one that failed
            // already settled; the flag is false in both cases.
            return new Tuple<OperatorRequest, bool>(request, false);
        }
    }
}
