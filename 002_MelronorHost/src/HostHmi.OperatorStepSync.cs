/*
 * Turns one operator step, given as JSON, into a call on the HMI session's OperatorSession, chosen
 * by the step's "kind", and returns either the receipt JSON or a rejection object. It also builds
 * the live JSON snapshot of a LivePanel and compares panels field by field. The snapshot path runs
 * liveJson, then SyncPlcObserver, then AddInstructionObservation. Those three share the panel's
 * PLC observer and its cached normalized overlay, so the observer must be brought up to the
 * current scan before an overlay is read or cached.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Unit = Microsoft.FSharp.Core.Unit;
using static Melronor.Host.HostMils;

namespace Melronor.Host
{
	public static partial class HostHmi
	{
		/// <summary>
		/// Kinds are matched in order with case-sensitive ordinal comparison, and any kind not
		/// listed ends in UNKNOWN_STEP. Most command kinds follow the same pattern: build a
		/// receipt, advance the session one Step only when it is ACCEPTED, then return the
		/// committed receipt.
		/// </summary>
		internal static JsonObject applyOperatorStep(HmiSession hmi, JsonObject step)
		{
			OperatorSession operatorSession = hmi.operatorSession;
			string kind = strictText(step, "kind", "");
			string stepId = strictText(step, "id", "");
			if (string.Equals(kind, "API_REQUEST"))
			{
				string api = strictText(step, "api", "");
				string requestId = requiredId(step, "request_id");
				// A request ID seen before must name the same API, matched either by ApiId or by
				// Name, or the step gets ID_CONFLICT. A new ID, or a matching one, goes on to the
				// receipt.
				FSharpOption<OperatorRequest> existing = ListModule.TryFind<OperatorRequest>(new RequestIdMatcher(requestId), operatorSession.Requests);
				if (existing != null)
				{
					OperatorRequest request = existing.Value;
					if (!string.Equals(request.Api.ApiId, api) && !string.Equals(request.Api.Name, api))
					{
						return rejected(kind, requestId, "ID_CONFLICT", "This request ID belongs to a different API.");
					}
				}
				return BuildRequestReceipt(step, operatorSession, kind, api, requestId, null);
			}
			if (string.Equals(kind, "MODEL_START"))
			{
				// When any plan API binding satisfies ControllerBindingMatcher, this step throws
				// Unsupported instead of returning a rejection object.
				if (ListModule.Exists<HmiApiBinding>(new ControllerBindingMatcher(hmi), hmi.plan.Apis))
				{
					throw new Unsupported("HMI-EPREVIEW", "Use the declared API to operate this model.");
				}
				string entryWorkId = strictText(step, "entry_work_id", "");
				FSharpOption<IrWork> work = MapModule.TryFind<string, IrWork>(entryWorkId, hmi.preparation.WorksByAuthoringId);
				if (work != null)
				{
					IrWork found = work.Value;
					bool declaredEntry;
					// Only an active-system work can be an entry, and its compiled Id must also
					// appear in EntryWorkIdList. An unknown authoring ID and a non-entry work both
					// fall through to the ENTRY rejection below.
					if (found.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer))
					{
						string workId = found.Id;
						declaredEntry = ListContainsKey<string>(workId, workId, hmi.preparation.EntryWorkIdList);
					}
					else
					{
						declaredEntry = false;
					}
					if (declaredEntry)
					{
						return receiptJson(operatorSession.ModelStart(stepId, found.Id));
					}
				}
				return rejected(kind, stepId, "ENTRY", "Choose a compiler-declared model entry.");
			}
			// Both input kinds share one resolution. ResolveInput returning None covers both an
			// unknown name and an ambiguous one.
			if (string.Equals(kind, "SET_INPUT") || string.Equals(kind, "HOLD_INPUT"))
			{
				string input = strictText(step, "input", "");
				FSharpOption<string> resolved = operatorSession.ResolveInput(input);
				if (resolved == null)
				{
					return rejected(kind, stepId, "UNKNOWN_INPUT", "The declared input is unknown or ambiguous.");
				}
				return ApplyInputUpdate(hmi, step, operatorSession, kind, stepId, input, resolved, null);
			}
			if (string.Equals(kind, "VARIABLE_WRITE"))
			{
				string variableName = strictText(step, "variable", "");
				FSharpOption<IrScopedVariable> resolved = operatorSession.ResolveVariable(variableName);
				if (resolved == null)
				{
					return rejected(kind, stepId, "UNKNOWN_VARIABLE", "The declared variable is unknown or ambiguous.");
				}
				IrScopedVariable variable = resolved.Value;
				// Only items 2 to 4 of the attribute tuple are used here: writable, type and unit.
				Tuple<string, bool, string, string> attributes = HmiBinding.variableAttributes(variable.Declaration);
				bool writable = attributes.Item2;
				string varType = attributes.Item3;
				string varUnit = attributes.Item4;
				// The writability check runs before the type check. A read-only variable given a
				// badly typed value therefore reports NOT_WRITABLE, not INVALID_TYPE.
				if (!writable)
				{
					return rejected(kind, stepId, "NOT_WRITABLE", "The DSL variable is read-only.");
				}
				// The raw "value" node is converted against the field's declared kind. None means
				// the JSON value does not fit that kind.
				FSharpOption<ScalarValue> value = typedScalar(variable.Field.Kind, step["value"]);
				if (value == null)
				{
					return rejected(kind, stepId, "INVALID_TYPE", "Use the declared bool, int32, float32 or string type.");
				}
				return WriteVariableStep(operatorSession, kind, stepId, variable, varType, varUnit, value, null);
			}
			if (string.Equals(kind, "SET_MODE"))
			{
				OperatorReceipt receipt = operatorSession.Command(stepId, kind, strictText(step, "mode", ""), false);
				if (string.Equals(receipt.Status, "ACCEPTED"))
				{
					operatorSession.Step();
				}
				return receiptJson(operatorSession.CommitReceipt(receipt));
			}
			if (string.Equals(kind, "SAFETY_INVALIDATE"))
			{
				bool on = strictBool(step, "on", false);
				OperatorReceipt receipt = operatorSession.Command(stepId, kind, "", on);
				// Unlike the other commands, SAFETY_INVALIDATE steps the session whatever the
				// receipt status is.
				operatorSession.Step();
				return receiptJson(operatorSession.CommitReceipt(receipt));
			}
			if (string.Equals(kind, "CANCEL_ROUND"))
			{
				OperatorReceipt receipt = operatorSession.Command(stepId, kind, "", false);
				// A cancel only advances the session when it is accepted with an empty code. An
				// accepted receipt that carries a code is committed without a step.
				if (string.Equals(receipt.Status, "ACCEPTED") && string.Equals(receipt.Code, ""))
				{
					operatorSession.Step();
				}
				return receiptJson(operatorSession.CommitReceipt(receipt));
			}
			if (string.Equals(kind, "HOLD_PERMIT") || string.Equals(kind, "RELEASE") || string.Equals(kind, "ALARM_ACK"))
			{
				OperatorReceipt receipt = operatorSession.Command(stepId, kind, "", false);
				if (string.Equals(receipt.Status, "ACCEPTED"))
				{
					operatorSession.Step();
				}
				return receiptJson(operatorSession.CommitReceipt(receipt));
			}
			if (string.Equals(kind, "LATCH_RESUME"))
			{
				string target = strictText(step, "target", "");
				FSharpOption<int> blockGen;
				// "blockGen" takes precedence over "block_gen" when both are present. A key
				// holding JSON null counts as absent, which leaves blockGen as None.
				if (step.ContainsKey("blockGen") && step["blockGen"] != null)
				{
					blockGen = FSharpOption<int>.Some(strictInt(step, "blockGen", 0, 1, int.MaxValue));
				}
				else if (step.ContainsKey("block_gen") && step["block_gen"] != null)
				{
					blockGen = FSharpOption<int>.Some(strictInt(step, "block_gen", 0, 1, int.MaxValue));
				}
				else
				{
					blockGen = null;
				}
				OperatorReceipt receipt = operatorSession.Command(stepId, kind, "", false, target, blockGen);
				if (string.Equals(receipt.Status, "ACCEPTED"))
				{
					operatorSession.Step();
				}
				return receiptJson(operatorSession.CommitReceipt(receipt));
			}
			if (string.Equals(kind, "AUTO_FEED"))
			{
				bool on = strictBool(step, "on", false);
				OperatorReceipt receipt = operatorSession.SetAutoFeed(stepId, strictText(step, "api", ""), on);
				// Turning auto-feed off never steps the session. Only an accepted switch-on does.
				if (string.Equals(receipt.Status, "ACCEPTED") && on)
				{
					operatorSession.Step();
				}
				return receiptJson(operatorSession.CommitReceipt(receipt));
			}
			return rejected(kind, stepId, "UNKNOWN_STEP", "Unknown step.");
		}

		/// <summary>
		/// Compares Speed2 and Carry2 with ==, so a NaN carry makes two panels unequal here.
		/// PanelEquals instead treats two NaN carries as equal and skips Speed2. Neither method
		/// compares Playing2 or Session2.
		/// </summary>
		internal static bool PanelEqualsWithComparer(LivePanel @this, LivePanel obj, IEqualityComparer comp, Unit unitVar)
		{
			return @this.Speed2 == obj.Speed2
				&& @this.Carry2 == obj.Carry2
				&& @this.LastTickTicks2 == obj.LastTickTicks2
				&& @this.Revision2 == obj.Revision2
				&& DateTime.Equals(@this.LastUsed2, obj.LastUsed2)
				&& string.Equals(@this.Error2, obj.Error2)
				&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<PlcInstructionObserver>>(comp, @this.PlcObserver2, obj.PlcObserver2)
				&& @this.overlayFlag == obj.overlayFlag
				&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<Tuple<int, string, JsonObject>>>(comp, @this.cachedNormalizedOverlay, obj.cachedNormalizedOverlay);
		}

		internal static bool PanelEquals(LivePanel @this, LivePanel obj, Unit unitVar)
		{
			double left = @this.Carry2;
			double right = obj.Carry2;
			bool carryEqual;
			// NaN == NaN is false, so this branch ladder makes a NaN carry equal only to another
			// NaN carry.
			if (left == right)
			{
				carryEqual = true;
			}
			else if (double.IsNaN(left))
			{
				carryEqual = double.IsNaN(right);
			}
			else
			{
				carryEqual = false;
			}
			return carryEqual
				&& @this.LastTickTicks2 == obj.LastTickTicks2
				&& @this.Revision2 == obj.Revision2
				&& DateTime.Equals(@this.LastUsed2, obj.LastUsed2)
				&& string.Equals(@this.Error2, obj.Error2)
				&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<PlcInstructionObserver>>(@this.PlcObserver2, obj.PlcObserver2)
				&& @this.overlayFlag == obj.overlayFlag
				&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<Tuple<int, string, JsonObject>>>(@this.cachedNormalizedOverlay, obj.cachedNormalizedOverlay);
		}

		/// <summary>
		/// The value is read from Timeouts.PollInterval on every access, not captured once.
		/// </summary>
		internal static TimeSpan holdLease => global::Serialization.Timeouts.PollInterval;

		/// <summary>
		/// Builds a cache key for a network filter. None gives "*", an empty array gives "f:", and
		/// [3, 7] gives "f:3,7". No filter and an empty filter stay distinct, and [7, 3] gives a
		/// different key from [3, 7].
		/// </summary>
		internal static string observeFilterKey(FSharpOption<int[]> filterOpt)
		{
			if (filterOpt == null)
			{
				return "*";
			}
			int[] ids = filterOpt.Value;
			if (ids.Length == 0)
			{
				return "f:";
			}
			return "f:" + string.Join<int>(",", ids);
		}

		/// <summary>
		/// Creates the observer lazily, either when the caller wants the last directive observed or
		/// when 2048 or more directives are pending. A failed creation sets PlcObserverFailed and
		/// leaves no observer, so the method then returns early.
		/// </summary>
		internal static void SyncPlcObserver(bool observeLast, FSharpOption<int[]> filterOpt, LivePanel panel, int curScan, Unit unitVar)
		{
			if (panel.PlcObserver2 == null)
			{
				if (observeLast || panel.Session2.operatorSession.PlcDirectivesPendingCount >= 2048)
				{
					FSharpOption<PlcInstructionObserver> created = PlcInstructionObserver.TryCreate(panel.Source2, panel.Session2.operatorSession.Period, panel.PanelId);
					if (created != null)
					{
						panel.PlcObserver = FSharpOption<PlcInstructionObserver>.Some(created.Value);
					}
					else
					{
						panel.PlcObserverFailed = true;
					}
				}
			}
			FSharpOption<PlcInstructionObserver> current = panel.PlcObserver2;
			if (current == null)
			{
				return;
			}
			PlcInstructionObserver observer = current.Value;
			// An observer already at or past the current scan has nothing new to read.
			if (observer.LastScan >= curScan)
			{
				return;
			}
			// With observeLast the whole batch is advanced and its last directive is observed
			// through the filter. Otherwise every directive except the last is advanced
			// unobserved, so of 5 directives the first 4 are consumed. A single directive leaves
			// nothing to advance.
			PlcStepDirective[] directives = panel.Session2.operatorSession.ReadPlcDirectivesAfter(observer.LastScan);
			if (directives.Length > 0)
			{
				if (observeLast)
				{
					observer.AdvanceBatchAndObserveLastFiltered(directives, filterOpt);
					return;
				}
				if (directives.Length > 1)
				{
					PlcStepDirective[] prefix = ArrayModule.GetSubArray<PlcStepDirective>(directives, 0, directives.Length - 1);
					observer.AdvanceBatchUnobserved(prefix);
				}
				return;
			}
			// No new directives while the session reports drops means some were lost. The gap is
			// passed along: LastScan 10 with curScan 15 reports a gap of 5.
			if (panel.Session2.operatorSession.PlcDirectivesDropped > 0)
			{
				observer.MarkDirectiveOverflow(curScan, curScan - observer.LastScan);
			}
		}

		internal static TimeSpan ttl => global::Serialization.Timeouts.LeaseDuration;

		/// <summary>
		/// matchValue must be Some, because .Value is read at once. A cached overlay is reused only
		/// when both the scan and the filter key match. The result always receives a deep clone, so
		/// later edits to the result cannot change the cache.
		/// </summary>
		internal static void AddInstructionObservation(LivePanel panel, FSharpOption<int[]> observeNetworkIdsOpt, JsonObject result, int curScan, string filterKey, FSharpOption<PlcInstructionObserver> matchValue, Unit unitVar)
		{
			PlcInstructionObserver observer = matchValue.Value;
			FSharpOption<Tuple<int, string, JsonObject>> cached = panel.cachedNormalizedOverlay;
			if (cached != null)
			{
				Tuple<int, string, JsonObject> entry = cached.Value;
				if (entry.Item1 == curScan && string.Equals(entry.Item2, filterKey))
				{
					result["instructionObservation"] = entry.Item3.DeepClone();
					return;
				}
			}
			FSharpOption<JsonObject> overlay = observer.TryGetOverlayForScan(curScan, observeNetworkIdsOpt);
			// When the observer has no overlay for this scan, the result gets no
			// instructionObservation key and the cache keeps its old entry.
			if (overlay == null)
			{
				return;
			}
			// Panel "p1" at scan 42 gives "p1:scan:42". Invariant culture keeps the digits the
			// same whatever the locale.
			string cacheKey = string.Concat(panel.PanelId, ":scan:", curScan.ToString(CultureInfo.InvariantCulture));
			JsonObject normalized = ControlMonitorRuntime.normalizeInstructionObservationOverlayInPlace(cacheKey, observer.ManifestSha256, observer.ScanPeriodMs, overlay.Value);
			panel.CachedNormalizedOverlay = FSharpOption<Tuple<int, string, JsonObject>>.Some(new Tuple<int, string, JsonObject>(curScan, filterKey, normalized));
			result["instructionObservation"] = normalized.DeepClone();
		}

		/// <summary>
		/// history_limit and the clock block are fixed values written into every snapshot.
		/// clock_error appears only when the panel holds a non-empty error, and the plan is
		/// deep-cloned so the panel's copy stays separate.
		/// </summary>
		internal static JsonObject liveJson(LivePanel panel, int after, bool observePlc, FSharpOption<int[]> observeNetworkIdsOpt, bool includePlan)
		{
			JsonObject live = stateJson(panel.Session2);
			live["schema"] = JsonValue.Create("melronor-hmi-live/1");
			live["run_id"] = JsonValue.Create(panel.PanelId);
			live["source_hash"] = JsonValue.Create(panel.Session2.analysisResult.sourceHash);
			live["scan"] = JsonValue.Create(panel.Session2.operatorSession.Scan);
			live["playing"] = JsonValue.Create(panel.Playing2);
			live["speed"] = JsonValue.Create(panel.Speed2);
			live["revision"] = JsonValue.Create(panel.Revision2);
			live["history_limit"] = JsonValue.Create(2048);
			live["clock"] = ToJsonObject(ListModule.OfArray(new[]
			{
				new Tuple<string, JsonNode>("authority", JsonValue.Create("HOST_PERIODIC")),
				new Tuple<string, JsonNode>("tickMs", JsonValue.Create(100)),
				new Tuple<string, JsonNode>("maxScans", JsonValue.Create(1000000))
			}));
			if (!string.Equals(panel.Error2, ""))
			{
				live["clock_error"] = JsonValue.Create(panel.Error2);
			}
			JsonObject trace = traceJson(panel.Session2, after);
			trace["runId"] = JsonValue.Create(panel.PanelId);
			trace["sourceHash"] = JsonValue.Create(panel.Session2.analysisResult.sourceHash);
			live["trace"] = trace;
			if (includePlan)
			{
				live["plan"] = panel.PlanJson2.DeepClone();
			}
			int curScan = panel.Session2.operatorSession.Scan;
			// No instruction observation is attempted at scan 0, even when observePlc is set.
			if (observePlc && curScan > 0)
			{
				string filterKey = observeFilterKey(observeNetworkIdsOpt);
				SyncPlcObserver(true, observeNetworkIdsOpt, panel, curScan, null);
				FSharpOption<PlcInstructionObserver> observer = panel.PlcObserver2;
				if (observer != null)
				{
					AddInstructionObservation(panel, observeNetworkIdsOpt, live, curScan, filterKey, observer, null);
				}
			}
			return live;
		}

		internal static JsonObject UnsupportedJson(string methodName, string code, string reason)
		{
			// Only "hmiDescribe" gets the document schema. Every other method name is reported
			// under the live schema.
			string schema = string.Equals(methodName, "hmiDescribe") ? "melronor-hmi-document/1" : "melronor-hmi-live/1";
			return ToJsonObject(ListModule.OfArray(new[]
			{
				new Tuple<string, JsonNode>("schema", JsonValue.Create(schema)),
				new Tuple<string, JsonNode>("status", JsonValue.Create("unsupported")),
				new Tuple<string, JsonNode>("code", JsonValue.Create(code)),
				new Tuple<string, JsonNode>("reason", JsonValue.Create(reason))
			}));
		}

		/// <summary>
		/// Walks the F# list cell by cell and stops at the empty sentinel, whose TailOrNull is
		/// null. An empty list returns false. Each head is compared with op using ordinal equality,
		/// and e takes no part in the result.
		/// </summary>
		internal static bool ListContains<T>(string op, T e, FSharpList<string> xs1)
		{
			while (xs1.TailOrNull != null)
			{
				if (string.Equals(op, xs1.HeadOrDefault))
				{
					return true;
				}
				xs1 = xs1.TailOrNull;
			}
			return false;
		}
	}
}
