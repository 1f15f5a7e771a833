/*
 * Turns one IR work into a JSON inspection object and, along the way, appends records for that
 * work to shared lists: a source-map entry, condition expressions, state slots and scheduled
 * operations. The constructor captures those lists and the lookup inputs, and each Invoke handles
 * one work. Invoke runs in a fixed order: source range, declared expressions, interlocks, slots,
 * guards, operations, token operations, then the result object. Later steps use ids made by
 * earlier ones, such as expression ids becoming guards and slot ids becoming operation inputs and
 * outputs. Every work handled by the same instance adds to the same lists.
 */
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Text.Json.Nodes;
namespace Melronor.Ir;
public static partial class ControlInspection {
  internal sealed partial class WorkToJson : FSharpFunc<IrWork, JsonNode> {
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal WorkToJson(string source, ControlProjectIr ir, Melronor.Core.AuthoringResult authoring, FSharpList<ScalarBinding> scalarBindings, int[] starts, Melronor.Core.CoreEngine.SourceToken[] sourceTokens, System.Collections.Generic.List<JsonNode> expressions, System.Collections.Generic.List<JsonNode> sourceMap, System.Collections.Generic.List<StateSlot> slots, System.Collections.Generic.List<Operation> operations, FSharpMap<string, Melronor.Core.WorkDecl> declaredByUid, FSharpFunc<string, string> symbolSlot) {
      this.source = source;
      this.ir = ir;
      this.authoring = authoring;
      this.scalarBindings = scalarBindings;
      this.starts = starts;
      this.sourceTokens = sourceTokens;
      this.expressions = expressions;
      this.sourceMap = sourceMap;
      this.slots = slots;
      this.operations = operations;
      this.declaredByUid = declaredByUid;
      this.symbolSlot = symbolSlot;
    }

    public override JsonNode Invoke(IrWork work) {
      // Local helper that builds an F# list from its arguments, used for the slot and dependency
      // lists below.
      static FSharpList<string> list(params string[] items) => ListModule.OfArray(items);
      static Tuple<string, JsonNode> entry(string key, JsonNode value) => new Tuple<string, JsonNode>(key, value);

      // A null option means no authoring work was found. In that case sourceRange stays null, and
      // the source-map entry and the "sourceRange" field carry no range.
      FSharpOption<AuthoringWork> authoringWork = ControlInspection.findAuthoringWork(ir, authoring, work);
      FSharpOption<AuthoringRange> sourceRange = authoringWork != null ? FSharpOption<AuthoringRange>.Some(authoringWork.Value.sourceRange) : null;
      ControlInspection.addSourceMapEntry(sourceMap, work.Id, work.Uid, "work", sourceRange);
      // A missing uid gives a null option. Each addExpression call then receives null as its
      // declared text and has only the IR expression to work with.
      FSharpOption<WorkDecl> declared = MapModule.TryFind(work.Uid, declaredByUid);
      string scope = IrInputBindings.workScope(work);

      // The three condition calls differ only in role name and expressions. Their optional ids are
      // reused below as guard candidates, and the when and while ids also serve as the conditions
      // of the admission and output operations.
      FSharpOption<string> whenId = ControlInspection.addExpression(source, ir, scalarBindings, starts, sourceTokens, expressions, sourceMap, work.Id, work.Uid, scope, "when", declared != null ? declared.Value.WhenExpr : null, work.WhenExpr, sourceRange, null);
      FSharpOption<string> whileId = ControlInspection.addExpression(source, ir, scalarBindings, starts, sourceTokens, expressions, sourceMap, work.Id, work.Uid, scope, "while", declared != null ? declared.Value.WhileExpr : null, work.WhileExpr, sourceRange, null);
      FSharpOption<string> skipId = ControlInspection.addExpression(source, ir, scalarBindings, starts, sourceTokens, expressions, sourceMap, work.Id, work.Uid, scope, "skip-when", declared != null ? declared.Value.SkipWhenExpr : null, work.SkipWhenExpr, sourceRange, null);

      FSharpList<Tuple<IrWork, IrInterlockSpec>> interlocks = IrSafetyInterlock.effectiveWorkInterlocks(ir, work);
      // MapIndexed passes each interlock's position to InterlockToJson. Each result pairs an
      // optional guard expression id with the interlock's JSON node.
      FSharpList<Tuple<FSharpOption<string>, JsonNode>> interlockEntries = ListModule.MapIndexed<Tuple<IrWork, IrInterlockSpec>, Tuple<FSharpOption<string>, JsonNode>>(new InterlockToJson(source, ir, scalarBindings, starts, sourceTokens, expressions, sourceMap, work, sourceRange), interlocks);

      // Maps the IR initial phase tag to a name: tag 1 gives "Going", tag 2 gives "Finish", and
      // any other tag, for example 0, gives "Ready".
      string initialPhase = work.InitialPhase.Tag switch {
        1 => "Going",
        2 => "Finish",
        _ => "Ready"
      };

      // Retained slots get an initial value. The phase slot starts at the name computed above, and
      // the counters start at 0. The "next" and "snapshot" slots are PER_SCAN and get no initial
      // value.
      string phaseSlot = ControlInspection.addSlot(slots, work.Id, "phase", "retain", "phase", FSharpOption<ScalarValue>.Some(ScalarValue.NewStringValue(initialPhase)), "state-commit", "RUN_LOCAL");
      string nextPhaseSlot = ControlInspection.addSlot(slots, work.Id, "next.phase", "next", "phase", null, "candidate-plan", "PER_SCAN");
      string snapshotPhaseSlot = ControlInspection.addSlot(slots, work.Id, "snapshot.phase", "snapshot", "phase", null, "freeze-inputs", "PER_SCAN");
      string execIdSlot = ControlInspection.addSlot(slots, work.Id, "execId", "retain", "int32", FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(0)), "state-commit", "RUN_LOCAL");
      string elapsedSlot = ControlInspection.addSlot(slots, work.Id, "elapsedMs", "retain", "int32", FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(0)), "duration-timer", "RUN_LOCAL");
      string outputIntentSlot = ControlInspection.addSlot(slots, work.Id, "outputIntent", "retain", "bool", FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false)), "output-gate", "RUN_LOCAL");
      // The physical output slot is "io" typed float64 and has no initial value. Only the
      // output-commit operation writes it.
      string committedSlot = ControlInspection.addSlot(slots, work.Id, "qCommitted", "io", "float64", null, "output-commit", "RUN_LOCAL");
      string tokenRootSlot = ControlInspection.addSlot(slots, work.Id, "tokenRootId", "retain", "int32", FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(0)), "token-transaction", "RUN_LOCAL");
      string permitSlot = ControlInspection.addSlot(slots, work.Id, "executionPermit", "snapshot", "bool", null, "mode-and-input-plan", "PER_SCAN");

      FSharpList<Tuple<string, FSharpOption<string>>> conditions = ListModule.OfArray(new[] {
        new Tuple<string, FSharpOption<string>>("when", whenId),
        new Tuple<string, FSharpOption<string>>("while", whileId),
        new Tuple<string, FSharpOption<string>>("skip-when", skipId)
      });
      // InterlockGuardKey gives each interlock entry, by index, a name paired with its optional
      // expression id. This lets interlocks join the same guard pipeline as when, while and
      // skip-when.
      FSharpList<Tuple<string, FSharpOption<string>>> interlockGuards = ListModule.MapIndexed<Tuple<FSharpOption<string>, JsonNode>, Tuple<string, FSharpOption<string>>>(InterlockGuardKey.Instance, interlockEntries);
      // Choose keeps only the entries for which GuardOperation yields an operation id. Condition
      // guards come first, then interlock guards. The kept ids become dependencies of the
      // completion, admission and output operations.
      FSharpList<string> guards = ListModule.Choose<Tuple<string, FSharpOption<string>>, string>(new GuardOperation(expressions, operations, symbolSlot, work), ListModule.Append(conditions, interlockGuards));

      // The last argument of addOperation lists the operation ids that must come first. The
      // snapshot freezes phase, execId, elapsed time and token root into snapshot.phase, and it
      // has no dependencies, so it is the root of this work's chain.
      string snapshotOp = ControlInspection.addOperation(operations, work.Id, "snapshot", "B0", "FREEZE_WORK_STATE", list(phaseSlot, execIdSlot, elapsedSlot, tokenRootSlot), list(snapshotPhaseSlot), null, FSharpList<string>.Empty);
      string timerOp = ControlInspection.addOperation(operations, work.Id, "timer", "B2", "ACCUMULATE_PERMITTED_TIME", list(elapsedSlot, permitSlot, snapshotPhaseSlot), list(elapsedSlot), null, list(snapshotOp));
      // The completion operation waits for the timer and every guard. Cons puts the timer id in
      // front of the guard ids.
      string completionOp = ControlInspection.addOperation(operations, work.Id, "completion", "B2", "PROPOSE_COMPLETION", list(snapshotPhaseSlot, elapsedSlot, permitSlot), list(nextPhaseSlot), null, FSharpList<string>.Cons(timerOp, guards));
      string admissionOp = ControlInspection.addOperation(operations, work.Id, "admission", "B4", "ARBITRATE_START", list(snapshotPhaseSlot, permitSlot, tokenRootSlot), list(nextPhaseSlot, execIdSlot), whenId, guards);
      // The output gate waits for both proposals (completion and admission) as well as the guards.
      // That way the output intent is decided after the next phase is proposed.
      string outputOp = ControlInspection.addOperation(operations, work.Id, "output", "B5", "GATE_OUTPUT_INTENT", list(snapshotPhaseSlot, permitSlot, outputIntentSlot), list(outputIntentSlot), whileId, FSharpList<string>.Cons(completionOp, FSharpList<string>.Cons(admissionOp, guards)));
      // The phase slot is written only after both completion and admission have proposed into
      // next.phase. This is what makes the commit a single step per scan.
      string commitOp = ControlInspection.addOperation(operations, work.Id, "commit", "B5", "COMMIT_ATOMIC_WORK_STATE", list(nextPhaseSlot), list(phaseSlot), null, list(completionOp, admissionOp));
      // The physical output is committed after both the output gate and the state commit. The ids
      // returned by these last two calls are not needed, because nothing depends on them.
      ControlInspection.addOperation(operations, work.Id, "output-commit", "B5", "COMMIT_PHYSICAL_OUTPUT", list(outputIntentSlot, permitSlot), list(committedSlot), null, list(outputOp, commitOp));
      // The watchdog reads the snapshot phase and the elapsed time after the timer update, and it
      // writes no slot.
      ControlInspection.addOperation(operations, work.Id, "watchdog", "B2", "EVALUATE_DECLARED_DEADLINE", list(snapshotPhaseSlot, elapsedSlot), FSharpList<string>.Empty, null, list(timerOp));

      // Each token assignment op is converted with the same context as the conditions, including
      // the declared work and scope, so it can add its own expressions.
      FSharpList<JsonNode> tokenOps = ListModule.Map<TokenAssignOp, JsonNode>(new TokenOpToJson(source, ir, scalarBindings, starts, sourceTokens, expressions, sourceMap, work, sourceRange, declared, scope), work.TokenOps);
      // SecondOfPair keeps only the JSON node from each interlock entry and drops the guard id.
      FSharpList<JsonNode> interlockNodes = ListModule.Map<Tuple<FSharpOption<string>, JsonNode>, JsonNode>(SecondOfPair.Instance, interlockEntries);

      // "name" repeats the work id. systemKind is "passive" only for tag 1 and "active" otherwise.
      // sourceRange becomes a JSON null when no authoring work was found.
      return ControlInspection.obj(ListModule.OfArray(new[] {
        entry("id", ControlInspection.s(work.Id)),
        entry("uid", ControlInspection.s(work.Uid)),
        entry("qualifiedId", ControlInspection.s(work.QualifiedId)),
        entry("name", ControlInspection.s(work.Id)),
        entry("systemInstanceId", ControlInspection.s(work.SystemInstanceId)),
        entry("system", ControlInspection.s(work.SystemName)),
        entry("systemKind", ControlInspection.s(work.SystemKind.Tag == 1 ? "passive" : "active")),
        entry("flow", ControlInspection.s(work.FlowName)),
        entry("initialPhase", ControlInspection.s(initialPhase)),
        entry("initialFinished", JsonValue.Create(work.InitialFinished)),
        entry("durationMs", JsonValue.Create(work.DurationMs)),
        entry("watchdogMs", JsonValue.Create(work.ResolvedWatchdogMs)),
        entry("sensingMs", JsonValue.Create(work.SensingMs)),
        entry("actionPolicy", ControlInspection.s(work.ActionPolicy.PolicyName)),
        entry("actionDurationMs", JsonValue.Create(work.ActionPolicy.DurationMs)),
        entry("sensingPolicy", ControlInspection.s(work.SensingPolicy.PolicyName)),
        entry("sensingDurationMs", JsonValue.Create(work.SensingPolicy.DurationMs)),
        entry("whenExpressionId", ControlInspection.optText(whenId)),
        entry("whileExpressionId", ControlInspection.optText(whileId)),
        entry("skipExpressionId", ControlInspection.optText(skipId)),
        entry("whenExpr", ControlInspection.optText(work.WhenExpr)),
        entry("whileExpr", ControlInspection.optText(work.WhileExpr)),
        entry("skipWhenExpr", ControlInspection.optText(work.SkipWhenExpr)),
        entry("interlocks", new JsonArray(ListModule.ToArray(interlockNodes))),
        entry("callIds", ControlInspection.strs(ListModule.Map<IrCallSpec, string>(CallName.Instance, work.CallBindings))),
        entry("ioSpecs", ControlInspection.strs(work.IoSpecs)),
        entry("tokenOps", new JsonArray(ListModule.ToArray(tokenOps))),
        entry("sourceRange", sourceRange != null ? ControlInspection.range(sourceRange.Value) : null),
        entry("declarationOrder", JsonValue.Create(work.DeclarationOrder)),
        entry("sceneNodeId", ControlInspection.s(work.MintedIds.SceneNodeId))
      }));
    }
  }
}
