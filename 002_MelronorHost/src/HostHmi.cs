/*
 * Compiles DSL source text into operator-facing HMI data and serves it as JSON. compileSource
 * enforces a byte budget, runs cached analysis and lowering, and throws Unsupported with an error
 * code when the source has error diagnostics. createSessionRetaining builds on it: it lowers the
 * binding plan, prepares a runtime session for the plan's controller, and bundles the plan, the
 * runtime engine and an operator session into one HmiSession. planToJson and operatorScaffoldJson
 * build response objects from F# cons lists of name/node pairs and hand per-item conversion to
 * nested mapper objects. parseScalar turns raw operator text into a typed scalar, while withTerms
 * and withSource add optional fields to a response object in place.
 */
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Host.HostMils;
using static Melronor.Ir.HmiBinding;
using static Melronor.Ir.HmiScaffold;
using static Melronor.Ir.ScalarKind;
using static Melronor.Ir.ScalarValue;
using static Melronor.Ir.TypedInput;
using static Melronor.Runtime.MilsEngine;
using static Melronor.Runtime.MilsFrameRetention;
using static Melronor.Runtime.OperatorStopTerm;
using Melronor.Export.Abstractions;
namespace Melronor.Host
{
  /// <summary>Symbolic operator-session host facade: compile a source,
  /// lower the HMI binding plan, prepare a manual session with the symbolic providers,
  /// and serve JSON responses for the vendor renderers.</summary>
  public static partial class HostHmi
  {
    /// <summary>
    /// Builds the plan response as one nested cons list of (key, node) pairs handed to
    /// ToJsonObject. The pairs are listed as schema, project, source_hash, controller, apis,
    /// passive_apis, units, buttons, lamps, manual_rows, control_bar, forbidden, checks, summary.
    /// Each collection is mapped element by element and then copied into a JsonArray. The summary
    /// object holds counts computed here rather than values read from the plan.
    /// </summary>
    public static global::System.Text.Json.Nodes.JsonObject planToJson(global::Melronor.Ir.HmiBindingPlan plan) {
      // Fixes the six role names and their order for summary.by_role. The list is mapped
      // one-to-one into pairs, so by_role always gets exactly these six keys in this sequence,
      // whatever roles the plan's APIs use.
      global::Microsoft.FSharp.Collections.FSharpList<string> roleOrder = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("production", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("cycle", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("homing", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("reset", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("manual", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("other", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))))));
      // Only the API mapper and the role counter are built with the plan itself; every other
      // mapper is a shared Instance that needs no context. In summary, active and passive are
      // plain list lengths. control_bar_bound counts the ControlBar entries accepted by
      // ApiBindingFilter. The three manual_* counts are separate filter passes over ManualRows,
      // each with its own predicate.
      return ToJsonObject(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("schema", JsonValue.Create(plan.Schema, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("project", JsonValue.Create(plan.Project, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("source_hash", JsonValue.Create(plan.SourceHash, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("controller", JsonValue.Create(plan.Controller, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("apis", new JsonArray(global::Microsoft.FSharp.Collections.ListModule.ToArray(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiApiBinding, global::System.Text.Json.Nodes.JsonNode>)(new HostHmi.ApiBindingJsonMapper(plan)), plan.Apis)))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("passive_apis", new JsonArray(global::Microsoft.FSharp.Collections.ListModule.ToArray(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiPassiveApi, global::System.Text.Json.Nodes.JsonNode>)(HostHmi.PassiveApiJsonMapper.Instance), plan.PassiveApis)))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("units", new JsonArray(global::Microsoft.FSharp.Collections.ListModule.ToArray(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiUnit, global::System.Text.Json.Nodes.JsonNode>)(HostHmi.UnitJsonMapper.Instance), plan.Units)))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("buttons", new JsonArray(global::Microsoft.FSharp.Collections.ListModule.ToArray(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiButton, global::System.Text.Json.Nodes.JsonNode>)(HostHmi.ButtonJsonMapper.Instance), plan.Buttons)))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("lamps", new JsonArray(global::Microsoft.FSharp.Collections.ListModule.ToArray(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiLamp, global::System.Text.Json.Nodes.JsonNode>)(HostHmi.LampJsonMapper.Instance), plan.Lamps)))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("manual_rows", new JsonArray(global::Microsoft.FSharp.Collections.ListModule.ToArray(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiManualRow, global::System.Text.Json.Nodes.JsonNode>)(HostHmi.ManualRowJsonMapper.Instance), plan.ManualRows)))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("control_bar", new JsonArray(global::Microsoft.FSharp.Collections.ListModule.ToArray(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiControlBarBinding, global::System.Text.Json.Nodes.JsonNode>)(HostHmi.ControlBarBindingToJson.Instance), plan.ControlBar)))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("forbidden", ReportHelpers.strings(plan.Forbidden)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("checks", new JsonArray(global::Microsoft.FSharp.Collections.ListModule.ToArray(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiPlanCheck, global::System.Text.Json.Nodes.JsonNode>)(HostHmi.PlanCheckJsonMapper.Instance), plan.Checks)))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("summary", ToJsonObject(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("active", JsonValue.Create(plan.Apis.Length, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("by_role", ToJsonObject(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<string, global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>)(new HostHmi.ApiCountByRole(plan)), roleOrder))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("passive", JsonValue.Create(plan.PassiveApis.Length, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("control_bar_bound", JsonValue.Create(global::Microsoft.FSharp.Collections.ListModule.Filter<global::Melronor.Ir.HmiControlBarBinding>((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiControlBarBinding, bool>)(HostHmi.ApiBindingFilter.Instance), plan.ControlBar).Length, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("manual_bound", JsonValue.Create(global::Microsoft.FSharp.Collections.ListModule.Filter<global::Melronor.Ir.HmiManualRow>((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiManualRow, bool>)(HostHmi.BoundRowFilter.Instance), plan.ManualRows).Length, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("manual_not_applicable", JsonValue.Create(global::Microsoft.FSharp.Collections.ListModule.Filter<global::Melronor.Ir.HmiManualRow>((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiManualRow, bool>)(HostHmi.ManualNotApplicablePredicate.Instance), plan.ManualRows).Length, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("manual_unbound", JsonValue.Create(global::Microsoft.FSharp.Collections.ListModule.Filter<global::Melronor.Ir.HmiManualRow>((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiManualRow, bool>)(HostHmi.ManualUnboundPredicate.Instance), plan.ManualRows).Length, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Empty))))))))), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Empty)))))))))))))));
    }

    // ---- shared session setup -------------------------------------------

    public static global::System.Tuple<global::Melronor.Core.AuthoringResult, global::Melronor.Core.SdfDocument, global::Melronor.Ir.ControlProjectIr> compileSource(string source) {
      // Null is normalised to the empty string, so the size check and the cached compile always
      // receive a non-null string.
      string src = (object)source == null ? "" : source;
      // The budget is measured in UTF-8 bytes, not characters. For example, 600,000 characters
      // that each encode as two bytes, such as 'é', make 1,200,000 bytes and are rejected even
      // though they fit as characters.
      if (global::System.Text.Encoding.UTF8.GetByteCount(src) > 1048576)
        throw new HostHmi.Unsupported("HMI-ELIMIT", "Source exceeds the 1 MiB (1,048,576 UTF-8 bytes) budget.");
      // The result is cached on the normalised text. The 10 passed here is the same figure later
      // passed to prepareSession and to the OperatorSession constructor.
      global::System.Tuple<global::Melronor.Core.AuthoringResult, global::Melronor.Core.SdfDocument, global::Melronor.Ir.ControlProjectIr> tuple = analyzeAndLowerCached(src, 10);
      global::Melronor.Ir.ControlProjectIr proj = tuple.Item3;
      global::Melronor.Core.SdfDocument doc = tuple.Item2;
      global::Melronor.Core.AuthoringResult analysis = tuple.Item1;
      // Only diagnostics accepted by ErrorDiagnosticFilter block compilation. All other
      // diagnostics stay in analysis.diagnostics and reach the caller through the returned
      // AuthoringResult.
      global::Melronor.Core.AuthoringDiagnostic[] errors = global::Microsoft.FSharp.Collections.ArrayModule.Filter<global::Melronor.Core.AuthoringDiagnostic>((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringDiagnostic, bool>)(HostHmi.ErrorDiagnosticFilter.Instance), analysis.diagnostics);
      // Every blocking diagnostic is listed, not just the first. Each one is formatted as "code
      // message" and joined with "; ". For example, two errors give "…first: C1 m1; C2 m2".
      if (errors.Length > 0)
        throw new HostHmi.Unsupported("HMI-ESOURCE", "Resolve the DSL source diagnostics first: " + string.Join("; ", errors.Select<global::Melronor.Core.AuthoringDiagnostic, string>((global::System.Func<global::Melronor.Core.AuthoringDiagnostic, string>)((global::Melronor.Core.AuthoringDiagnostic d) => d.code + " " + d.message)).ToArray<string>()));
      // Rebuilds the tuple in the cache's own order (analysis, document, IR), so callers use Item1
      // to Item3 exactly as read above.
      return new global::System.Tuple<global::Melronor.Core.AuthoringResult, global::Melronor.Core.SdfDocument, global::Melronor.Ir.ControlProjectIr>(analysis, doc, proj);
    }

    /// <summary>The deterministic
    /// <c>melronor-hmi-operator-scaffold/2</c> completion result.</summary>
    public static global::System.Text.Json.Nodes.JsonObject operatorScaffoldJson(string source) {
      // Runs the scaffold completion and copies its status, controller and reason as scalars. The
      // remaining and skipped names are copied as string arrays. changes_source is the literal
      // false and does not depend on the result.
      global::Melronor.Ir.HmiScaffoldResult result = complete(source);
      // The schema string is written as a constant here rather than read from the result, so it
      // must match the name given in the method summary.
      return ToJsonObject(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("schema", JsonValue.Create("melronor-hmi-operator-scaffold/2", (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("status", JsonValue.Create(result.Status, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("controller", JsonValue.Create(result.Controller, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("reason", JsonValue.Create(result.Reason, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("remaining", ReportHelpers.strings(result.Remaining)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("skipped", ReportHelpers.strings(result.Skipped)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("changes_source", JsonValue.Create(false, (global::System.Nullable<JsonNodeOptions>)null)), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Empty))))))));
    }

    /// <summary>
    /// Returns None on any parse or evaluation failure, so a caller cannot tell a syntax error from
    /// an evaluation error. A None kind means no coercion is applied to the parsed value.
    /// </summary>
    internal static global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> parseScalar(global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarKind> kind, string raw) {
      // TypedInput.parse yields an expression, and Bind runs ScalarEvaluator only when parsing
      // succeeded. The evaluator is given an empty variable map, so the text is evaluated with no
      // named values bound.
      global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Ir.ScalarValue, global::Melronor.Ir.TypedInputError> evaluated = global::Microsoft.FSharp.Core.ResultModule.Bind<global::Melronor.Ir.ScalarExpression, global::Melronor.Ir.ScalarValue, global::Melronor.Ir.TypedInputError>((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarExpression, global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Ir.ScalarValue, global::Melronor.Ir.TypedInputError>>)(new HostHmi.ScalarEvaluator(MapModule.Empty<string, global::Melronor.Ir.ScalarValue>())), global::Melronor.Ir.TypedInput.parse(raw));
      // Any TypedInputError from either stage becomes None. The error detail is dropped at this
      // point.
      if (!evaluated.IsOk) return (global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>)null;
      global::Melronor.Ir.ScalarValue v = evaluated.ResultValue;
      // Widens an integer to a real only when the expected kind is real. For example, "3" with a
      // real kind evaluates to IntegerValue 3 and is returned as RealValue 3.0f. Any other kind
      // and value pairing is returned unchanged.
      if ((object)kind != (object)null && kind.Value.IsRealKind && v.IsIntegerValue) { int n = ((global::Melronor.Ir.ScalarValue.IntegerValue)v).Item; return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>.Some(global::Melronor.Ir.ScalarValue.NewRealValue(((float)(n)))); }
      // Covers a None kind, a non-real kind, and values that were already real or of another type.
      return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>.Some(v);
    }

    /// <summary>
    /// Steps run in a fixed order, and each can throw before the next one starts. Compilation may
    /// throw HMI-ELIMIT or HMI-ESOURCE. Lowering turns the compiled artifacts into the binding
    /// plan. Preparation then needs the plan's Controller, so it must come after lowering.
    /// </summary>
    internal static global::Melronor.Host.HostHmi.HmiSession createSessionRetaining(global::Melronor.Runtime.MilsFrameRetention retention, string source, string mode) {
      global::System.Tuple<global::Melronor.Core.AuthoringResult, global::Melronor.Core.SdfDocument, global::Melronor.Ir.ControlProjectIr> compiled = compileSource(source);
      // Lowering takes the analysis, document and IR from compileSource, in the order that method
      // returns them.
      global::Melronor.Ir.HmiBindingPlan plan = lower(compiled.Item1, compiled.Item2, compiled.Item3);
      // Preparation takes the caller's source argument and the controller chosen by the plan, and
      // reports failure as a Result instead of throwing.
      global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostMils.MilsSessionPreparation, global::System.Tuple<string, string>> prepared = prepareSession(source, plan.Controller, 10);
      // A preparation failure is turned into Unsupported. Item1 of the error tuple becomes the
      // code and Item2 the message, so callers see the same exception type as for compile
      // failures.
      if (prepared.IsError) { string mils = prepared.ErrorValue.Item2; string mcode = prepared.ErrorValue.Item1; throw new HostHmi.Unsupported(mcode, mils); }
      global::Melronor.Host.HostMils.MilsSessionPreparation prep = prepared.ResultValue;
      // The engine is assembled purely from preparation outputs plus the caller's retention
      // setting. The optional int is passed as None.
      global::Melronor.Runtime.MilsEngine.MilsSession engine = new global::Melronor.Runtime.MilsEngine.MilsSession(prep.ProjectIr, prep.OwnDurationMap, prep.CallList, prep.ObserveTargetMap, prep.EntryWorkIdList, prep.ActiveScopeSet, (global::Microsoft.FSharp.Core.FSharpOption<int>)null, retention);
      // The same plan instance is stored on the HmiSession and given to the OperatorSession, so
      // both see identical bindings. The operator session also receives the engine, the
      // authoring-id and displayed-id maps from preparation, and the caller's mode. The analysis
      // result is kept alongside them.
      return new global::Melronor.Host.HostHmi.HmiSession(plan, prep, new global::Melronor.Runtime.OperatorSession(plan, engine, prep.WorksByAuthoringId, prep.DisplayedIdMap, 10, mode), compiled.Item1);
    }

    /// <summary>
    /// Adds a "terms" array only when at least one stop term exists, so responses without terms
    /// leave that key out entirely. The same object is changed and returned, which lets calls be
    /// nested around a response.
    /// </summary>
    internal static JsonObject withTerms(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Runtime.OperatorStopTerm> terms, JsonObject value) { if (!terms.IsEmpty) { value["terms"] = new JsonArray(global::Microsoft.FSharp.Collections.ListModule.ToArray(ListModule.Map((global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.OperatorStopTerm, global::System.Text.Json.Nodes.JsonNode>)(HostHmi.StopTermJsonMapper.Instance), terms))); } return value; }

    /// <summary>
    /// Writes "source" for any value other than the empty string and leaves the object untouched
    /// otherwise. Like withTerms, it changes and returns the same object.
    /// </summary>
    internal static JsonObject withSource(string source, JsonObject value) { if (!string.Equals(source, "")) value["source"] = JsonValue.Create(source, (global::System.Nullable<JsonNodeOptions>)null); return value; }
  }
}
