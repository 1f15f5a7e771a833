/*
 * Compiles a control-project IR into an ExecPlan, a set of flat per-work, per-edge and per-call
 * arrays plus an instruction stream for the scan kernel, and measures that kernel. Before any
 * tables are built, requireCallExecutionSupported checks the calls: resolveCallSpecs resolves each
 * caller's typed bindings into (binding, target Id, predecessor slots), and VisitCallDag rejects
 * predecessor cycles. Rejections throw InvalidOperationException with the CALL-E422_UNSUPPORTED
 * prefix. compileIrToExecPlan then indexes everything by IR position, emits the instructions
 * through BuildExecutionInstructions, lowers guards and token assignments into integer stack
 * programs with EmitScalarCode, and fills the reachability and join tables. runZeroAllocGate
 * compiles a plan, runs it under a shared lock while counting this thread's allocations, then
 * replays it on a second kernel.
 */
using Melronor.Ir;
using Melronor.Core;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melronor.Rt {

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class RtEngine {

  /// <summary>
  /// Never returns; it always throws with the CALL-E422_UNSUPPORTED prefix. The generic T lets a
  /// caller use it in a position that expects a value of any type.
  /// </summary>
  internal static T unsupportedCall<T>(string detail) =>
    throw new InvalidOperationException("CALL-E422_UNSUPPORTED: " + detail);

  /// <summary>
  /// Depth-first walk over one caller's resolved call slots that follows each slot's predecessor
  /// indices (Item3). visiting holds the slots on the current path and visited holds the finished
  /// ones. For example, with slot 0 having predecessors [1] and slot 1 having [0], visiting grows
  /// to {0,1} and the walk then meets 0 again, so it throws.
  /// </summary>
  internal static void VisitCallDag(IrWork callerWork, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> resolved, HashSet<int> visiting, HashSet<int> visited, int index) {
    // A slot that is still on the current path means a predecessor chain has led back to it, so
    // the call graph has a cycle.
    if (visiting.Contains(index)) {
      var arg0 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s has a cyclic Call DAG")).Invoke(callerWork.QualifiedId);
      throw new InvalidOperationException("CALL-E422_UNSUPPORTED: " + arg0);
    };
    // Finished slots are not expanded again, so across all roots each slot is expanded at most
    // once.
    if (visited.Contains(index)) {
      return;
    };
    var u0 = visiting.Add(index);
    var cb = resolved[index];
    var t06 = cb.Item3;
    // The loop stops at the list's empty terminal node, whose TailOrNull is null, so every
    // predecessor index is visited.
    for (var rs07 = t06; rs07.TailOrNull != null; rs07 = rs07.TailOrNull) {
      var p = rs07.HeadOrDefault;
      VisitCallDag(callerWork, resolved, visiting, visited, p);
    };
    // The slot leaves the path before it is marked finished. A slot reached through two branches
    // (a diamond) is then seen as visited, not as a cycle.
    var u1 = visiting.Remove(index);
    var u2 = visited.Add(index);
  }

  /// <summary>
  /// For each typed binding of callerWork, in binding order, returns the binding, the Id of its
  /// single target work, and its predecessors as slot positions within the same binding list. It
  /// checks in this order: bindings are present, CallIds are unique, caller identity, target,
  /// predecessors, and finally that the predecessor graph has no cycle. A work with no Calls and no
  /// CallBindings yields an empty list.
  /// </summary>
  [CompilationArgumentCounts(new int[]{ 1, 1 })]
  public static FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> resolveCallSpecs(ControlProjectIr ir, IrWork callerWork) {
    FSharpList<IrCallSpec> bindings;
    var a41 = callerWork.CallBindings;
    // Untyped Calls with no typed CallBindings are rejected. When both lists are empty, the method
    // goes on and returns an empty list.
    if ((a41.TailOrNull == null) && (callerWork.Calls.TailOrNull != null)) {
      string arg00;
      string arg0 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s has Calls without typed CallBindings")).Invoke(callerWork.QualifiedId);
      arg00 = "CALL-E422_UNSUPPORTED: " + arg0;
      throw new InvalidOperationException(arg00);
    };
    bindings = a41;
    // Maps each CallId to its position among the bindings. The comparison is ordinal, so ids that
    // differ only in case are distinct.
    var callIndexById = new Dictionary<string, int>(StringComparer.Ordinal);
    var i = 0;
    for (var rs0 = bindings; rs0.TailOrNull != null; rs0 = rs0.TailOrNull) {
      var cb = rs0.HeadOrDefault;
      var idx = i;
      // A blank or repeated id throws before it is recorded, so a duplicate can never overwrite
      // the index of its first occurrence.
      if ((string.IsNullOrWhiteSpace(cb.CallId)) || (callIndexById.ContainsKey(cb.CallId))) {
        string arg00;
        string arg0 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s has an absent/duplicate CallId")).Invoke(callerWork.QualifiedId);
        arg00 = "CALL-E422_UNSUPPORTED: " + arg0;
        throw new InvalidOperationException(arg00);
      };
      callIndexById[cb.CallId] = idx;
      i += 1;
    };
    // Each binding must name this caller as its owner; a binding copied from another work fails
    // here.
    var resolved = ListModule.Map<IrCallSpec, Tuple<IrCallSpec, string, FSharpList<int>>>(FuncConvert.FromFunc<IrCallSpec, Tuple<IrCallSpec, string, FSharpList<int>>>(cb => {
      if (!(string.Equals(cb.CallerWorkId, callerWork.Id))) {
        string arg00_1;
        string arg0_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s caller identity differs from its owner")).Invoke(cb.CallId);
        arg00_1 = "CALL-E422_UNSUPPORTED: " + arg0_1;
        throw new InvalidOperationException(arg00_1);
      };
      // Collects every IR work whose Id equals the binding's TargetWorkId exactly. The match does
      // not try QualifiedId or source names.
      var targets = ListModule.Filter<IrWork>(FuncConvert.FromFunc<IrWork, bool>(target => (string.Equals(target.Id, cb.TargetWorkId))), ir.Works);
      IrWork t;
      var t09 = targets;
      int re10;
      // The case code is 0 only when there is exactly one match, it is not the caller itself, and
      // its SystemName equals the declared TargetSystemName. h0 and h1 are the same single head.
      // No match, two works sharing the Id, a self-call, or a system mismatch all reach the error
      // branch.
      if (t09.TailOrNull != null) {
        FSharpList<IrWork> t10 = t09;
        var t11 = t10.TailOrNull;
        if (t11.TailOrNull == null) {
          var h0 = t10.HeadOrDefault;
          var h1 = t10.HeadOrDefault;
          if ((!(string.Equals(h0.Id, callerWork.Id))) && (string.Equals(h1.SystemName, cb.TargetSystemName))) {
            re10 = 0;
          } else {
            re10 = 1;
          }
        } else {
          re10 = 1;
        }
      } else {
        re10 = 1;
      };
      switch (re10) {
        case 0:
          var h = t09.HeadOrDefault;
          t = h;
          break;
        default:
          string arg00_1;
          string arg0_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s has no exact, unique bound target/owner: %s")).Invoke(cb.CallId).Invoke(cb.TargetWorkId);
          arg00_1 = "CALL-E422_UNSUPPORTED: " + arg0_1;
          throw new InvalidOperationException(arg00_1);
      };
      // Turns each predecessor CallId into its slot position, keeping the declared order. An id
      // that is not among this caller's bindings throws.
      var predecessorIndices = ListModule.Map<string, int>(FuncConvert.FromFunc<string, int>(predecessor => {
        int tmp;
        int idx;
        if (callIndexById.TryGetValue(predecessor, out tmp)) {
          idx = tmp;
        } else {
          string arg00_1;
          string arg0_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s has an unresolved predecessor %s")).Invoke(cb.CallId).Invoke(predecessor);
          arg00_1 = "CALL-E422_UNSUPPORTED: " + arg0_1;
          throw new InvalidOperationException(arg00_1);
        };
        var idx_1 = idx;
        return idx_1;
      }), cb.PredecessorCallIds);
      // The resolved indices must have no repeats and, after sorting, must equal the declared
      // PredecessorCallIndices. For example, ids resolving to [2,0] against declared [0,2] pass.
      // Declared [0,1] fails, and a repeated id giving [2,2] fails the distinct check.
      if ((!(predecessorIndices.Length == ListModule.Distinct<int>(predecessorIndices).Length)) || (!(ListModule.Sort<int>(predecessorIndices).Equals(ListModule.Sort<int>(cb.PredecessorCallIndices), LanguagePrimitives.GenericEqualityComparer)))) {
        string arg00_1;
        string arg0_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s has inconsistent predecessor identities/indices")).Invoke(cb.CallId);
        arg00_1 = "CALL-E422_UNSUPPORTED: " + arg0_1;
        throw new InvalidOperationException(arg00_1);
      };
      // t.Id equals cb.TargetWorkId here, because the target was found by exact Id.
      return new Tuple<IrCallSpec, string, FSharpList<int>>(cb, t.Id, predecessorIndices);
    }), bindings);
    // Both sets are shared by every root, so a slot finished from one root is skipped from later
    // roots.
    HashSet<int> visiting = new(), visited = new();
    var i_1 = 0;
    // Every slot is used as a root in order, so predecessor chains that are not reachable from
    // slot 0 are checked too. An empty list gives loopEnd -1 and no visits.
    for (var loopEnd = resolved.Length - 1; i_1 <= loopEnd; i_1++) VisitCallDag(callerWork, resolved, visiting, visited, i_1);
    return resolved;
  }

  /// <summary>
  /// Gives a work's action policy after call lifting. Only a ds2/v2 IR with a work whose own policy
  /// is ActionNormal with no payload is affected. Such a work takes the ActionOpt of calls that
  /// target it from systems allowed to lift to its system. A latch among them wins; otherwise the
  /// first found, in work order then binding order, is used. With no lifted policy, the work's own
  /// policy stands. Example: a pulse from work A and a latch from work B give a latch.
  /// </summary>
  [CompilationArgumentCounts(new int[]{ 1, 1 })]
  internal static ActionPolicy effectiveWorkActionPolicy(ControlProjectIr ir, IrWork w) {
    // Any other language version, or any other own policy, returns the work's declared policy
    // unchanged.
    if (!(string.Equals(ir.LanguageVersion, "ds2/v2") && w.ActionPolicy.Equals(ActionPolicy.NewActionNormal(null), LanguagePrimitives.GenericEqualityComparer))) {
      return w.ActionPolicy;
    };
    // A binding counts as targeting w by Id, by QualifiedId, or by SourceName when the target
    // system names match. A binding without ActionOpt contributes nothing, and callers whose
    // system cannot lift to w's system contribute an empty list.
    var liftedPolicies = ListModule.Collect<IrWork, ActionPolicy>(FuncConvert.FromFunc<IrWork, FSharpList<ActionPolicy>>(cw =>
      (IrCutRoles.canCallLiftToTargetWork(ir, cw.SystemName, w.SystemName))
        ? (ListModule.Choose<IrCallSpec, ActionPolicy>(FuncConvert.FromFunc<IrCallSpec, FSharpOption<ActionPolicy>>(cb =>
            ((string.Equals(w.Id, cb.TargetWorkId)) || (string.Equals(w.QualifiedId, cb.TargetWorkId)) || ((string.Equals(w.SystemName, cb.TargetSystemName)) && (string.Equals(w.SourceName, cb.TargetWorkId)))) ? (cb.ActionOpt) : (null)), cw.CallBindings))
        : (FSharpList<ActionPolicy>.Empty)), ir.Works);
    // A latch is chosen before position, so one latching call overrides earlier pulse or normal
    // ones.
    var latch = ListModule.TryFind<ActionPolicy>(FuncConvert.FromFunc<ActionPolicy, bool>(policy => policy is ActionPolicy.ActionLatch), liftedPolicies);
    if (latch != null) {
      return latch.Value;
    };
    // With no latch, the first lifted policy is used. With none at all, the declared policy is
    // used.
    var first = ListModule.TryHead<ActionPolicy>(liftedPolicies);
    return (first != null) ? (first.Value) : (w.ActionPolicy);
  }

  /// <summary>
  /// Rejects an IR whose calls the runtime cannot execute. Token assignments are checked first.
  /// Only works whose system lies in the execution cut are then inspected, each through
  /// resolveCallSpecs, so binding, target and predecessor errors surface here too. For each binding
  /// the checks run in order: declared unsupported reasons, metadata with no consumer outside
  /// ds2/v2, pulse in ds2/v2, a repeated target within one caller, an edge-versus-call ownership
  /// conflict, and the call guard's initial value.
  /// </summary>
  public static void requireCallExecutionSupported(ControlProjectIr ir) {
    ClosedInitialGuard.requireTokenAssignmentsSupported(ir);
    var isDs2V2 = string.Equals(ir.LanguageVersion, "ds2/v2");
    foreach (IrWork w in ir.Works) {
      if (!(IrCutRoles.isCallerInExecutionCut(ir, w.SystemName))) {
        continue;
      };
      // A fresh set per caller, so two different callers may target the same work; only a repeat
      // inside one caller is rejected.
      HashSet<string> acceptedTargets = new(StringComparer.Ordinal);
      foreach (Tuple<IrCallSpec, string, FSharpList<int>> tupledArg in resolveCallSpecs(ir, w)) {
        string targetId = tupledArg.Item2;
        IrCallSpec cb = tupledArg.Item1;
        // All declared reasons are reported together in one message, joined with "; ".
        if (cb.ExecutionUnsupportedReasons.TailOrNull != null) {
          FSharpFunc<string, string> arg00 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s: %s")).Invoke(cb.CallId);
          string arg1 = StringModule.Concat("; ", cb.ExecutionUnsupportedReasons);
          string arg0 = arg00.Invoke(arg1);
          throw new InvalidOperationException("CALL-E422_UNSUPPORTED: " + arg0);
        };
        // 1 when the call's action is a pulse, otherwise 0. Latch and normal actions give 0.
        var pulse = ((cb.ActionOpt != null) && (cb.ActionOpt.Value is ActionPolicy.ActionPulse)) ? (1) : (0);
        // Outside ds2/v2, any action, sensing, contact, IO spec or sensor/actuator address on a
        // call is refused.
        if ((!(isDs2V2)) && ((cb.ActionOpt != null) || (cb.SensingOpt != null) || (cb.ContactOpt != null) || (cb.IoSpecs.TailOrNull != null) || (cb.SensorInputAddressOpt != null) || (cb.ActuatorOutputAddressOpt != null))) {
          string arg00_1;
          string arg0_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s Call action/sensing/contact/IO metadata has no execution consumer")).Invoke(cb.CallId);
          arg00_1 = "CALL-E422_UNSUPPORTED: " + arg0_1;
          throw new InvalidOperationException(arg00_1);
        };
        // In ds2/v2, latch and normal call actions pass, but a pulse action is refused.
        if ((isDs2V2) && (pulse != 0)) {
          string arg00_1;
          string arg0_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s Call pulse metadata requires the PLC/HILS closed-loop runtime profile")).Invoke(cb.CallId);
          arg00_1 = "CALL-E422_UNSUPPORTED: " + arg0_1;
          throw new InvalidOperationException(arg00_1);
        };
        // HashSet.Add returns false on the second binding that resolves to the same target.
        if (!(acceptedTargets.Add(targetId))) {
          FSharpFunc<string, string> arg00_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s repeats target %s within one parent without a supported ownership/receipt ledger")).Invoke(cb.CallId);
          string arg0_1 = arg00_1.Invoke(targetId);
          throw new InvalidOperationException("CALL-E422_UNSUPPORTED: " + arg0_1);
        };
        // A call target must not also be the target of an edge. In ds2/v2, explicit reset edges
        // are exempt; before ds2/v2, every edge counts. Example: in ds2/v2, an explicit reset
        // pointing at the target passes, but a causal edge pointing at it throws.
        if (ListModule.Exists<IrEdgeGroup>(FuncConvert.FromFunc<IrEdgeGroup, bool>(edge => ((!(isDs2V2)) || (!(edge.IsExplicitReset))) && ListModule.Exists<EndpointItem>(FuncConvert.FromFunc<EndpointItem, bool>(endpoint => (String.Equals(endpoint.Ref, targetId))), edge.Targets)), ir.Edges)) {
          FSharpFunc<string, string> arg00_1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s has a causal/direct-call target ownership conflict (%s)")).Invoke(cb.CallId);
          string arg0_1 = arg00_1.Invoke(targetId);
          throw new InvalidOperationException("CALL-E422_UNSUPPORTED: " + arg0_1);
        };
        // The returned measurement is not kept.
        var unusedGuardMeasurement = ClosedInitialGuard.requireCallGuardInitialValue(ir, w, cb);
      };
    };
  }

  /// <summary>
  /// Always throws a GuardInputUnavailableException whose message carries the reference in brackets
  /// and the detail. The reference is also passed as its own argument. The generic T lets it stand
  /// where an int is expected, as in the operator chain of EmitScalarCode.
  /// </summary>
  internal static T ThrowGuardUnsupported<T>(string reference, string detail) => throw new GuardInputUnavailableException(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("GUARD-E422_UNSUPPORTED_OR_UNMEASURED: GUARD_EXPRESSION_UNSUPPORTED [%s] %s.")).Invoke(reference).Invoke(detail), reference, "");

  /// <summary>
  /// Resolves a guard name to a work Id. An alias in env.GuardWorkAliases is tried first and wins;
  /// otherwise a work whose QualifiedId equals the name gives its Id. A bare Id without an alias
  /// yields None (null).
  /// </summary>
  internal static FSharpOption<string> ResolveGuardWorkAlias(
    ControlProjectIr ir,
    GuardEnvironment env,
    string name
  ) {
    var alias = MapModule.TryFind<string, string>(name, env.GuardWorkAliases);
    if (alias != null) {
      return FSharpOption<string>.Some(alias.Value);
    };
    var work = ListModule.TryFind<IrWork>(FuncConvert.FromFunc<IrWork, bool>(candidate => String.Equals(candidate.QualifiedId, name)), ir.Works);
    return (work != null) ? (FSharpOption<string>.Some(work.Value.Id)) : (null);
  }

  /// <summary>
  /// Records one pushed value: the depth goes up by one and the deepest depth seen follows it.
  /// </summary>
  internal static void jg(FSharpRef<int> depth, FSharpRef<int> maxDepth, Unit unitVar) {
    depth.contents = depth.contents + 1;
    if (depth.contents > maxDepth.contents) {
      maxDepth.contents = depth.contents;
    };
  }

  /// <summary>
  /// Lowers a scalar expression tree into postfix (opcode, operand) int pairs appended to code.
  /// Literals push opcode 0, works opcode 1 with the work index, own token fields opcode 2 with the
  /// field register, and fields of another work opcode 3. Operators follow their operands. depth is
  /// the stack height at emit time and maxDepth the deepest seen, shared across programs. Example
  /// with a at work 3 and b at work 5: a and not b emits [1,3, 1,5, 10,0, 11,0], and depth runs
  /// 1,2,2,1.
  /// </summary>
  internal static void EmitScalarCode(
    ControlProjectIr ir,
    GuardEnvironment env,
    FSharpMap<string, int> workIdxMap,
    FSharpMap<string, int> tokenIndex,
    int fStride,
    FSharpOption<int> crossWorkIdxOpt,
    string reference,
    List<int> code,
    FSharpRef<int> depth,
    FSharpRef<int> maxDepth,
    ScalarExpression node
  ) {
    switch (node) {
      case ScalarExpression.ScalarLiteral lit:
        switch (lit.Item) {
          case ScalarValue.BooleanValue bv:
            // Booleans push 1 or 0 and integers push their own value, both under opcode 0.
            code.Add(0);
            code.Add((bv.Item) ? (1) : (0));
            jg(depth, maxDepth, null);
            return;
          case ScalarValue.IntegerValue iv:
            code.Add(0);
            code.Add(iv.Item);
            jg(depth, maxDepth, null);
            return;
          default:
            // Any other literal kind throws; the return after it is never reached.
            ThrowGuardUnsupported<Unit>(reference, "only bool and int32 literals are lowered");
            return;
        }
      case ScalarExpression.ScalarBoundReference bound:
        string s = bound.Item1;
        // Work names and aliases are tried before the token prefix, so a name that resolves to a
        // work is always lowered as a work read.
        var si = ResolveGuardWorkAlias(ir, env, s);
        if (si != null) {
          code.Add(1);
          code.Add(workIdxMap[si.Value]);
          jg(depth, maxDepth, null);
          return;
        };
        // A name that is not a work must be of the form token.<field>.
        if (!(s.StartsWith("token.", StringComparison.Ordinal))) {
          ThrowGuardUnsupported<Unit>(reference, s + " is not a Work, observe alias or written token field");
          return;
        };
        // Substring(6) removes the six-character "token." prefix, so token.color looks up the
        // register named color.
        var tokenIdx = MapModule.TryFind<string, int>(s.Substring(6), tokenIndex);
        if (tokenIdx == null) {
          // A field only has a register if it was materialized into tokenIndex; other fields are
          // refused.
          ThrowGuardUnsupported<Unit>(reference, s + " is not a materialized token field");
          return;
        };
        // With a cross-work index, the operand addresses a flat block of fStride registers per
        // work. For example, stride 4, work 2 and field 1 give 2*4+1 = 9.
        if (crossWorkIdxOpt != null) {
          code.Add(3);
          code.Add(crossWorkIdxOpt.Value * fStride + tokenIdx.Value);
          jg(depth, maxDepth, null);
          return;
        };
        code.Add(2);
        code.Add(tokenIdx.Value);
        jg(depth, maxDepth, null);
        return;
      // A reference left unbound by the typed binding step cannot be lowered.
      case ScalarExpression.ScalarReference unbound:
        ThrowGuardUnsupported<Unit>(reference, unbound.Item + " is unbound");
        return;
      case ScalarExpression.ScalarUnary unary:
        var n = unary.Item1;
        // The only unary operator lowered is "not".
        if (!(string.Equals(n, "not"))) {
          ThrowGuardUnsupported<Unit>(reference, "unary operator " + n);
          return;
        };
        var arg = unary.Item2;
        EmitScalarCode(ir, env, workIdxMap, tokenIndex, fStride, crossWorkIdxOpt, reference, code, depth, maxDepth, arg);
        // The not opcode follows its operand and carries operand 0. It pops one value and pushes
        // one, so depth does not change.
        code.Add(10);
        code.Add(0);
        return;
      case ScalarExpression.ScalarBinary binary:
        var op = binary.Item1;
        var left = binary.Item2;
        var right = binary.Item3;
        // Left and right are emitted before the operator, so at run time the right value sits on
        // top of the stack.
        EmitScalarCode(ir, env, workIdxMap, tokenIndex, fStride, crossWorkIdxOpt, reference, code, depth, maxDepth, left);
        EmitScalarCode(ir, env, workIdxMap, tokenIndex, fStride, crossWorkIdxOpt, reference, code, depth, maxDepth, right);
        int opc;
        // Operator names are compared exactly. The opcodes fall into groups: 11–12 logical, 20–25
        // comparisons, 30–32 arithmetic. Any other operator, such as "*" or "/", throws.
        if (string.Equals(op, "and")) {
          opc = 11;
        } else if (string.Equals(op, "or")) {
          opc = 12;
        } else if (string.Equals(op, "==")) {
          opc = 20;
        } else if (string.Equals(op, "!=")) {
          opc = 21;
        } else if (string.Equals(op, "<")) {
          opc = 22;
        } else if (string.Equals(op, "<=")) {
          opc = 23;
        } else if (string.Equals(op, ">")) {
          opc = 24;
        } else if (string.Equals(op, ">=")) {
          opc = 25;
        } else if (string.Equals(op, "+")) {
          opc = 30;
        } else if (string.Equals(op, "-")) {
          opc = 31;
        } else if (string.Equals(op, "%")) {
          opc = 32;
        } else {
          opc = ThrowGuardUnsupported<int>(reference, "operator " + op);
        };
        code.Add(opc);
        code.Add(0);
        // A binary operator pops two values and pushes one, so the stack height drops by one.
        depth.contents = depth.contents - 1;
        return;
    };
  }

  /// <summary>
  /// Encodes a scalar into one register int: true as 1, false as 0, integers as themselves. Other
  /// kinds go to the join-register encoding.
  /// </summary>
  internal static int EncodeScalarValue(ControlProjectIr ir, ScalarValue v) {
    switch (v) {
      case ScalarValue.BooleanValue bv:
        return (bv.Item) ? (1) : (0);
      case ScalarValue.IntegerValue iv:
        return iv.Item;
    };
    return ClosedInitialGuard.encodeScalarForJoinRegister(ir, v);
  }

  /// <summary>
  /// 1 when the work at position i is a product command work, that is, a key of productCommandMap;
  /// otherwise 0.
  /// </summary>
  internal static byte IsProductCommandWork(string[] workIds, FSharpMap<string, string> productCommandMap, int i) {
    if (MapModule.ContainsKey<string, string>(workIds[i], productCommandMap)) {
      return 1;
    };
    return 0;
  }

  /// <summary>
  /// 1 when the work at position i is in the product sink set; otherwise 0.
  /// </summary>
  internal static byte IsProductSinkWork(string[] workIds, FSharpSet<string> productSinkSet, int i) {
    if (productSinkSet.Contains(workIds[i])) {
      return 1;
    };
    return 0;
  }

  /// <summary>
  /// 1 when the work at position i is in the product scrap set; otherwise 0.
  /// </summary>
  internal static byte IsProductScrapWork(string[] workIds, FSharpSet<string> productScrapSet, int i) {
    if (productScrapSet.Contains(workIds[i])) {
      return 1;
    };
    return 0;
  }

  /// <summary>
  /// The product spec of the command work at position i, or 0 when it has none.
  /// </summary>
  internal static int GetProductCommandSpec(string[] workIds, FSharpMap<string, int> productCommandSpecs, int i) {
    var spec = MapModule.TryFind<string, int>(workIds[i], productCommandSpecs);
    return (spec != null) ? (spec.Value) : (0);
  }

  /// <summary>
  /// Gives an edge's rank from work Uid ranks. A self-cycle takes the rank of its first source. Any
  /// other edge takes the smallest rank among its non-exit targets; targets ranked 7 and 3 plus an
  /// exit give 3. A self-cycle with no sources, or an edge whose targets are all exits, gives
  /// int.MaxValue.
  /// </summary>
  internal static int GetEdgeRank(
    FSharpMap<string, int> workIdxMap,
    IrEdgeGroup[] validEdges,
    int[] workUidRank,
    int e
  ) {
    var edge = validEdges[e];
    if (edge.IsSelfCycle) {
      var t04 = edge.Sources;
      if (t04.TailOrNull != null) {
        return workUidRank[workIdxMap[t04.HeadOrDefault.Ref]];
      };
      return 2147483647;
    };
    var minTargetRank = 2147483647;
    var t09 = edge.Targets;
    for (var rs010 = t09; rs010.TailOrNull != null; rs010 = rs010.TailOrNull) {
      var tp = rs010.HeadOrDefault;
      if (!(tp.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))) {
        var rk = workUidRank[workIdxMap[tp.Ref]];
        if (rk < minTargetRank) {
          minTargetRank = rk;
        };
      };
    };
    return minTargetRank;
  }

  /// <summary>
  /// Gives an edge's reset kind for edgeIsReset. The explicit reset flag is tested first, so an
  /// explicit reset is kind 1 even on a self-cycle or in ds2/v2.
  /// </summary>
  internal static byte GetEdgeResetKind(IrEdgeGroup[] validEdges, bool isDs2V2, int e) {
    var edge = validEdges[e];
    if (edge.IsExplicitReset) {
      return 1;
    };
    // Kind 1 is an explicit reset or a non-ds2/v2 token (or pure) reset, and kind 2 is a ds2/v2
    // one. Token resets on self-cycles get kind 0.
    if ((edge.Op.Equals(CausalOp.TokenReset, LanguagePrimitives.GenericEqualityComparer) || edge.Op.IsPureReset) && (!(edge.IsSelfCycle))) {
      if (isDs2V2) {
        return 2;
      };
      return 1;
    };
    return 0;
  }

  /// <summary>
  /// Gives a work's height in the call graph and memoises it. A work that calls nothing has height
  /// 0; otherwise its height is 1 plus the largest height over its calls' targets and observe
  /// works. heightMemo -1 means not yet computed, and heightVisiting marks the works on the current
  /// recursion path. Example: A calls B observing C, and B calls D. Then D and C are 0, B is 1, and
  /// A is 2.
  /// </summary>
  internal static int ComputeCallHeight(List<int> callCallerList, List<int> callTargetList, List<int> callObserveList, int[] heightMemo, byte[] heightVisiting, int wi) {
    int resolveMemo(int wi_1) {
      var v = heightMemo[wi_1];
      if (v >= 0) {
        return v;
      };
      // Reaching a work already on the path returns 0 instead of recursing, so a cycle among calls
      // still ends.
      if (heightVisiting[wi_1] == 1) {
        return 0;
      };
      heightVisiting[wi_1] = 1;
      var best = -1;
      var k = 0;
      // Every call slot is scanned, and only the slots whose caller is this work contribute.
      for (var loopEnd = callCallerList.Count - 1; k <= loopEnd; k++) {
        if (callCallerList[k] == wi_1) {
          var h1 = resolveMemo(callTargetList[k]);
          if (h1 > best) {
            best = h1;
          };
          var h2 = resolveMemo(callObserveList[k]);
          if (h2 > best) {
            best = h2;
          };
        };
      };
      heightVisiting[wi_1] = 0;
      int tmp;
      // best stays -1 when the work is the caller of no slot, which gives height 0.
      tmp = ((best < 0)) ? (0) : (1 + best);
      var cH = tmp;
      heightMemo[wi_1] = cH;
      return cH;
    };
    return resolveMemo(wi);
  }

  /// <summary>
  /// Appends the scan's instruction stream to instrs in a fixed order of stages. Each Instr carries
  /// an opcode and four int operands. The stages are: per-work system setup; per-call steps by
  /// ascending call height, each caller closed with 18; marker 34; mutexes; zones; edges; marker
  /// 24; mutex releases; reset edges; marker 28; height strata of call steps, highest first;
  /// per-work action kinds; per-edge steps; and a closing 11 with the work and edge counts.
  /// </summary>
  internal static void BuildExecutionInstructions(
    ControlProjectIr ir,
    FSharpMap<string, int> workIdxMap,
    int nw,
    byte[] actionKind,
    IrEdgeGroup[] validEdges,
    int ne,
    byte[] edgeIsExplicitReset,
    int[] edgeTgtStart,
    int[] edgeTgtLen,
    int nMtx,
    int[] mutexLeft,
    int[] mutexRight,
    int[] mutexLoser,
    int nZm,
    int[] zmCap,
    int[] zmMemStart,
    int[] zmMemLen,
    List<int> callCallerList,
    List<int> callTargetList,
    List<int> callObserveList,
    FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork,
    int[] callBaseSlotByWorkIdx,
    bool isDs2V2,
    List<Instr> instrs,
    Unit unitVar
  ) {
    // System names are numbered in order of first appearance among the works. Works in systems
    // [S,T,S] get system indices [0,1,0].
    var systemIdsOrdinal = ListModule.Distinct<string>(ListModule.Map<IrWork, string>(FuncConvert.FromFunc<IrWork, string>(work => work.SystemName), ir.Works));
    var sysIdxByName = MapModule.OfList<string, int>(ListModule.MapIndexed<string, Tuple<string, int>>(FuncConvert.FromFunc<int, string, Tuple<string, int>>((idx, s) => new Tuple<string, int>(s, idx)), systemIdsOrdinal));
    var sysIdxArr = ListModule.ToArray<int>(ListModule.Map<IrWork, int>(FuncConvert.FromFunc<IrWork, int>(work => sysIdxByName[work.SystemName]), ir.Works));
    for (var fi = 0; fi < nw; fi++) {
      instrs.Add(new Instr(16, fi, sysIdxArr[fi], 0, 0));
    };
    // Heights for all works are computed before the sorts below, because both sort keys read
    // heightMemo. The returned value is not needed.
    var heightMemo = ArrayModule.Create<int>(nw, -1);
    var heightVisiting = ArrayModule.ZeroCreate<byte>(nw);
    for (var fi = 0; fi < nw; fi++) {
      var hh = ComputeCallHeight(callCallerList, callTargetList, callObserveList, heightMemo, heightVisiting, fi);
    };
    var workIndices = ListModule.OfSeq<int>(System.Linq.Enumerable.Range(0, Math.Max(nw, 0)));
    // Ascending puts the lowest heights first, so callers of leaf works are stepped before their
    // own callers. Ties are ordered by Uid, then Id. sortedWorks reverses only the height.
    var ascendingWorks = ListModule.SortBy<int, Tuple<int, string, string>>(FuncConvert.FromFunc<int, Tuple<int, string, string>>(wi => new Tuple<int, string, string>(heightMemo[wi], ir.Works[wi].Uid, ir.Works[wi].Id)), workIndices);
    var sortedWorks = ListModule.SortBy<int, Tuple<int, string, string>>(FuncConvert.FromFunc<int, Tuple<int, string, string>>(wi => new Tuple<int, string, string>(-heightMemo[wi], ir.Works[wi].Uid, ir.Works[wi].Id)), workIndices);
    // Every work gets its closing opcode 18, even a work with no call slots.
    foreach (var callerIdx in ascendingWorks) {
      for (var k = 0; k < callCallerList.Count; k++) {
        if (callCallerList[k] == callerIdx) {
          instrs.Add(new Instr(17, callerIdx, callTargetList[k], callObserveList[k], k));
        };
      };
      instrs.Add(new Instr(18, callerIdx, 0, 0, callerIdx));
    };
    instrs.Add(new Instr(34, nw, ne, 0, 0));
    for (var fm = 0; fm < nMtx; fm++) {
      instrs.Add(new Instr(21, mutexLeft[fm], mutexRight[fm], mutexLoser[fm], fm));
    };
    for (var fm = 0; fm < nZm; fm++) {
      instrs.Add(new Instr(22, fm, zmMemStart[fm], zmMemLen[fm], zmCap[fm]));
    };
    for (var fe = 0; fe < ne; fe++) {
      instrs.Add(new Instr(23, fe, edgeTgtStart[fe], edgeTgtLen[fe], fe));
    };
    instrs.Add(new Instr(24, nw, 0, 0, 0));
    for (var fm = 0; fm < nMtx; fm++) {
      instrs.Add(new Instr(25, mutexLeft[fm], mutexRight[fm], 0, fm));
    };
    // Only reset kinds 1 and 2 emit opcode 26. A token or pure reset on a self-cycle emits nothing
    // here.
    for (var fe = 0; fe < ne; fe++) {
      var edge = validEdges[fe];
      // Explicit resets emit the reset instruction with operand 0, and non-self-cycle token (and
      // pure) resets use operand 1 with a ds2/v2 flag. This follows the split made in GetEdgeResetKind.
      if (edgeIsExplicitReset[fe] == 1) {
        instrs.Add(new Instr(26, fe, 0, 0, fe));
        continue;
      };
      if ((edge.Op.Equals(CausalOp.TokenReset, LanguagePrimitives.GenericEqualityComparer) || edge.Op.IsPureReset) && (!(edge.IsSelfCycle))) {
        instrs.Add(new Instr(26, fe, 1, (isDs2V2) ? (1) : (0), fe));
      };
    };
    instrs.Add(new Instr(28, nw, 0, 0, 0));
    // Groups keep their order of first appearance, so the strata run from the greatest height
    // down. Inside a group, works keep the Uid then Id order.
    for (var t0 = ListModule.GroupBy<int, int>(FuncConvert.FromFunc<int, int>(wi => heightMemo[wi]), sortedWorks); t0.TailOrNull != null; t0 = t0.TailOrNull) {
      var gr = t0.HeadOrDefault;
      var fk2 = gr.Item2;
      // Only works with at least one resolved call take part in a stratum; a group without callers
      // is skipped.
      var callersInTE = ListModule.Filter<IrWork>(FuncConvert.FromFunc<IrWork, bool>(cw => resolvedCallsByWork[cw.Id].TailOrNull != null), ListModule.Map<int, IrWork>(FuncConvert.FromFunc<int, IrWork>(wi => ir.Works[wi]), fk2));
      if (callersInTE.TailOrNull == null) {
        continue;
      };
      // When no stratum schedule is returned (null), each caller's slots are emitted in slot
      // order, each followed by its own 30. When a schedule is returned, its (caller, local call
      // index) pairs are emitted first and all the 30 closings follow.
      var sa1 = CallArbitration.fractalStratumSchedule(ir, callersInTE, resolvedCallsByWork);
      if (sa1 == null) {
        for (var rh3 = callersInTE; rh3.TailOrNull != null; rh3 = rh3.TailOrNull) {
          var caller = rh3.HeadOrDefault;
          var wIdx = workIdxMap[caller.Id];
          for (var k = 0; k < callCallerList.Count; k++) {
            if (callCallerList[k] == wIdx) {
              instrs.Add(new Instr(29, wIdx, callTargetList[k], callObserveList[k], k));
            };
          };
          instrs.Add(new Instr(30, wIdx, 0, 0, wIdx));
        };
        continue;
      };
      var schedule = sa1.Value;
      for (var rh1 = schedule; rh1.TailOrNull != null; rh1 = rh1.TailOrNull) {
        var t = rh1.HeadOrDefault;
        var caller = t.Item1;
        var callIdx = t.Item2;
        var wIdx = workIdxMap[caller.Id];
        // The global slot is the caller's base slot plus its local binding index. A caller based
        // at 6 with local index 1 uses slot 7.
        var ci = callBaseSlotByWorkIdx[wIdx] + callIdx;
        instrs.Add(new Instr(29, wIdx, callTargetList[ci], callObserveList[ci], ci));
      };
      for (var rh2 = callersInTE; rh2.TailOrNull != null; rh2 = rh2.TailOrNull) {
        var caller = rh2.HeadOrDefault;
        var wIdx = workIdxMap[caller.Id];
        instrs.Add(new Instr(30, wIdx, 0, 0, wIdx));
      };
    };
    // Each work's action kind is written once, in work order.
    for (var fw = 0; fw < nw; fw++) {
      instrs.Add(new Instr(31, fw, actionKind[fw], 0, fw));
    };
    for (var fe = 0; fe < ne; fe++) {
      instrs.Add(new Instr(32, fe, 0, 0, fe));
    };
    // The stream ends with opcode 11, carrying the work and edge counts.
    instrs.Add(new Instr(11, nw, ne, 0, 0));
  }

  /// <summary>
  /// Breadth-first walk from every origin work across three kinds of links: call targets, call
  /// observe works, and non-explicit-reset edges from the current work to their non-exit targets.
  /// Works never reached get workNeedsAutoPermit 1. The method also records the origin sink indices
  /// and the reached scope in the plan.
  /// </summary>
  internal static void MarkReachableWorks(
    ControlProjectIr ir,
    string[] workIds,
    FSharpMap<string, int> workIdxMap,
    int nw,
    IrEdgeGroup[] validEdges,
    int ne,
    FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork,
    ExecPlan plan,
    byte[] workNeedsAutoPermit,
    Unit unitVar
  ) {
    HashSet<int> visited = new();
    var queue = new Queue<int>();
    for (var oi0 = 0; oi0 < nw; oi0++) {
      // visited.Add succeeds only once per work, so each work is enqueued at most once, origins
      // included.
      if ((ir.Works[oi0].IsOriginWork) && (visited.Add(oi0))) {
        queue.Enqueue(oi0);
      };
    };
    while (queue.Count > 0) {
      var wi = queue.Dequeue();
      var calls1 = resolvedCallsByWork[workIds[wi]];
      for (var rh = calls1; rh.TailOrNull != null; rh = rh.TailOrNull) {
        var patternInput = rh.HeadOrDefault;
        var cb = patternInput.Item1;
        var targetId = patternInput.Item2;
        // A target or observe Id that is not a work of this IR is skipped.
        var t14 = MapModule.TryFind<string, int>(targetId, workIdxMap);
        if (t14 != null) {
          var ti = t14;
          if (visited.Add(ti.Value)) {
            var ti1 = ti.Value;
            queue.Enqueue(ti1);
          };
        };
        FSharpOption<string> v = cb.ObserveWorkIdOpt;
        if (v != null) {
          var observeWorkId = v.Value;
          var t24 = MapModule.TryFind<string, int>(observeWorkId, workIdxMap);
          if (t24 != null) {
            var oi = t24;
            if (visited.Add(oi.Value)) {
              var oi1 = oi.Value;
              queue.Enqueue(oi1);
            };
          };
        };
      };
      // Every valid edge is scanned for each dequeued work. Explicit reset edges never spread
      // reachability.
      for (var j = 0; j < ne; j++) {
        var ed = validEdges[j];
        if (ed.IsExplicitReset) {
          continue;
        };
        // Edge sources are looked up by indexer. validEdges only holds edges whose sources are all
        // works of this IR.
        if (ListModule.Exists<EndpointItem>(FuncConvert.FromFunc<EndpointItem, bool>(s => workIdxMap[s.Ref] == wi), ed.Sources)) {
          for (var t = ed.Targets; t.TailOrNull != null; t = t.TailOrNull) {
            if (!(t.HeadOrDefault.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))) {
              var targetIdx = workIdxMap[t.HeadOrDefault.Ref];
              if (visited.Add(targetIdx)) {
                queue.Enqueue(targetIdx);
              };
            };
          };
        };
      };
    };
    // Only works outside the reached scope are flagged; reached works keep 0.
    for (var i = 0; i < nw; i++) {
      if (!(visited.Contains(i))) {
        workNeedsAutoPermit[i] = 1;
      };
    };
    // OriginSinkWorkIds is used when it is non-empty; otherwise OriginEntryWorkIds is used. Ids
    // that name no work of this IR are dropped.
    var srcIds = (ir.OriginSinkWorkIds.TailOrNull != null) ? (ir.OriginSinkWorkIds) : (ir.OriginEntryWorkIds);
    plan.OriginSinkIdxsData = ListModule.ToArray<int>(ListModule.Choose<string, int>(FuncConvert.FromFunc<string, FSharpOption<int>>(id => MapModule.TryFind<string, int>(id, workIdxMap)), srcIds));
    plan.OriginScopeIdxsData = SeqModule.ToArray<int>(visited);
  }

  /// <summary>
  /// 1 when the work's own policy is ActionNormal with no payload and more than one call slot
  /// targets it; otherwise 0.
  /// </summary>
  internal static byte NeedsJoinGate(ControlProjectIr ir, int[][] incomingSlots, int w) {
    if (ir.Works[w].ActionPolicy.Equals(ActionPolicy.NewActionNormal(null), LanguagePrimitives.GenericEqualityComparer) && (incomingSlots[w].Length > 1)) {
      return 1;
    };
    return 0;
  }

  /// <summary>
  /// 1 when the work's own policy is ActionNormal with no payload and its incoming call slots carry
  /// two or more distinct action kinds. For example, kinds [0,1] give 1 and kinds [1,1] give 0. A
  /// work with no incoming slots gives 0.
  /// </summary>
  internal static byte NeedsMixedActionJoin(ControlProjectIr ir, List<byte> callActionList, int[][] incomingSlots, int w) {
    if (ir.Works[w].ActionPolicy.Equals(ActionPolicy.NewActionNormal(null), LanguagePrimitives.GenericEqualityComparer)) {
      var actions = ArrayModule.Map<int, byte>(FuncConvert.FromFunc<int, byte>(x => callActionList[x]), incomingSlots[w]);
      if (ArrayModule.Distinct<byte>(actions).Length > 1) {
        return 1;
      };
    };
    return 0;
  }

  /// <summary>
  /// The call slots whose target is work w, in slot order.
  /// </summary>
  internal static int[] jw(List<int> callTargetList, int w) {
    var slots = new List<int>();
    for (var k = 0; k < callTargetList.Count; k++) {
      if (callTargetList[k] == w) {
        slots.Add(k);
      };
    };
    return slots.ToArray();
  }

  /// <summary>
  /// Builds the incoming call slot lists once and derives both per-work join flags from them.
  /// </summary>
  internal static void FillExecPlanTables(ControlProjectIr ir, int nw, List<int> callTargetList, List<byte> callActionList, ExecPlan plan, Unit unitVar) {
    var incomingSlots = ArrayModule.Initialize<int[]>(nw, FuncConvert.FromFunc<int, int[]>(i => jw(callTargetList, i)));
    plan.IncomingCallSlotsData = incomingSlots;
    plan.MultiIncomingV2CallsData = ArrayModule.Initialize<byte>(nw, FuncConvert.FromFunc<int, byte>(i => NeedsJoinGate(ir, incomingSlots, i)));
    plan.MixedCallActionData = ArrayModule.Initialize<byte>(nw, FuncConvert.FromFunc<int, byte>(i => NeedsMixedActionJoin(ir, callActionList, incomingSlots, i)));
  }

  /// <summary>
  /// runZeroAllocGate locks on this value, which resolves to ScanHelpers.SyncRoot. A measured run
  /// therefore never overlaps other code that holds the same lock.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  internal static object rtMeasurementGate => RuntimePlans.ScanHelpers.SyncRoot;

  /// <summary>
  /// Compiles the IR into the flat tables and the instruction stream the scan kernel runs. Works,
  /// edges, calls, mutexes and zones keep their IR order; resetTag, when given, names the work the
  /// first scan starts (by Id or QualifiedId), scan0Starts, when given, every work it starts.
  /// When, skip and while guards and token assignments are lowered (constants, work finishes and
  /// the work's token fields), so no work runs with a guard it does not evaluate.
  /// </summary>
  [CompilationArgumentCounts(new int[]{ 1, 1, 1, 1 })]
  public static ExecPlan compileIrToExecPlan(ControlProjectIr ir, FSharpMap<string, int> initialTokens, FSharpOption<string> resetTag, FSharpSet<string> scan0Starts = null) {
    // Call validation runs before any table is built, so an unsupported call fails with its
    // CALL-E422 error and no plan is made.
    requireCallExecutionSupported(ir);
    var isDs2V2 = string.Equals(ir.LanguageVersion, "ds2/v2");
    var works = ListModule.ToArray<IrWork>(ir.Works);
    var nw = works.Length;
    var workIds = ArrayModule.Map<IrWork, string>(FuncConvert.FromFunc<IrWork, string>(w => w.Id), works);
    // Maps each work Id to its position in ir.Works. Every per-work array below uses that
    // position.
    var workIdxMap = MapModule.OfArray<string, int>(ArrayModule.MapIndexed<string, Tuple<string, int>>(FuncConvert.FromFunc<int, string, Tuple<string, int>>((i, id) => new Tuple<string, int>(id, i)), workIds));
    // Only edges whose every endpoint names a work of this IR, or is an exit target (edgeTgtIsExit,
    // no work: -1), are compiled.
    var validEdges = ListModule.ToArray<IrEdgeGroup>(ListModule.Filter<IrEdgeGroup>(FuncConvert.FromFunc<IrEdgeGroup, bool>(ed =>
      ListModule.ForAll<EndpointItem>(FuncConvert.FromFunc<EndpointItem, bool>(p => workIdxMap.ContainsKey(p.Ref)), ed.Sources) && ListModule.ForAll<EndpointItem>(FuncConvert.FromFunc<EndpointItem, bool>(p => p.Role.IsExitRole || workIdxMap.ContainsKey(p.Ref)), ed.Targets)), ir.Edges));
    // Edge indices from here on are positions in validEdges, not in ir.Edges.
    var ne = validEdges.Length;
    List<int> srcIdx = new(), tgtIdx = new();
    List<byte> srcDrop = new(), tgtExit = new();
    int[] edgeSrcStart = new int[ne], edgeSrcLen = new int[ne], edgeTgtStart = new int[ne], edgeTgtLen = new int[ne];
    byte[] edgeIsTransfer = new byte[ne], edgeIsSelfCycle = new byte[ne], edgeIsReset = new byte[ne], edgeIsExplicitReset = new byte[ne];
    // Sources and targets are stored flat. Edge e's sources occupy srcIdx from edgeSrcStart[e] for
    // edgeSrcLen[e] entries, and targets work the same way. An edge with two sources followed by
    // one with one source gives starts 0,2 and lengths 2,1.
    for (var e = 0; e < ne; e++) {
      var ed = validEdges[e];
      edgeSrcStart[e] = srcIdx.Count;
      for (var rs = ed.Sources; rs.TailOrNull != null; rs = rs.TailOrNull) {
        srcIdx.Add(workIdxMap[rs.HeadOrDefault.Ref]);
        srcDrop.Add((rs.HeadOrDefault.Role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer)) ? ((byte)1) : ((byte)0));
      };
      edgeSrcLen[e] = srcIdx.Count - edgeSrcStart[e];
      edgeTgtStart[e] = tgtIdx.Count;
      for (var rt = ed.Targets; rt.TailOrNull != null; rt = rt.TailOrNull) {
        // An exit target stores -1 so that tgtIdx stays index-aligned with tgtExit.
        tgtIdx.Add((rt.HeadOrDefault.Role.IsExitRole) ? (-1) : (workIdxMap[rt.HeadOrDefault.Ref]));
        tgtExit.Add((rt.HeadOrDefault.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer)) ? ((byte)1) : ((byte)0));
      };
      edgeTgtLen[e] = tgtIdx.Count - edgeTgtStart[e];
      edgeIsTransfer[e] = (ed.IsTransfer) ? ((byte)1) : ((byte)0);
      edgeIsSelfCycle[e] = (ed.IsSelfCycle) ? ((byte)1) : ((byte)0);
      // Holds 0 for no reset, 1 for an explicit or pre-ds2/v2 reset, and 2 for a ds2/v2 token or
      // pure reset.
      edgeIsReset[e] = GetEdgeResetKind(validEdges, isDs2V2, e);
      edgeIsExplicitReset[e] = (ed.IsExplicitReset) ? ((byte)1) : ((byte)0);
    };
    // Ranks order works and edges by Uid (then Id / position), and the by-uid order arrays are
    // their inverse permutations.
    var workByUidOrder = ArrayModule.SortBy<int, Tuple<string, string>>(FuncConvert.FromFunc<int, Tuple<string, string>>(i => new Tuple<string, string>(works[i].Uid, works[i].Id)), ArrayModule.Initialize<int>(nw, FuncConvert.FromFunc<int, int>(i => i)));
    var workUidRank = new int[nw];
    // The rank array inverts the sort. An order of [2,0,1] gives rank[2]=0, rank[0]=1 and
    // rank[1]=2.
    for (var r = 0; r < nw; r++) workUidRank[workByUidOrder[r]] = r;
    // Edges tie on Uid by their position, so the ordering is total.
    var edgeByUidOrder = ArrayModule.SortBy<int, Tuple<string, int>>(FuncConvert.FromFunc<int, Tuple<string, int>>(e => new Tuple<string, int>(validEdges[e].Uid, e)), ArrayModule.Initialize<int>(ne, FuncConvert.FromFunc<int, int>(e => e)));
    var edgeUidRank = new int[ne];
    for (var r = 0; r < ne; r++) edgeUidRank[edgeByUidOrder[r]] = r;
    // A mutex with either side outside this IR is dropped entirely.
    var mutexes = ListModule.ToArray<IrMutex>(ListModule.Filter<IrMutex>(FuncConvert.FromFunc<IrMutex, bool>(m => workIdxMap.ContainsKey(m.Left) && workIdxMap.ContainsKey(m.Right)), ir.Mutexes));
    var nMtx = mutexes.Length;
    int[] mutexLeft = new int[nMtx], mutexRight = new int[nMtx], mutexLoser = new int[nMtx];
    for (var m = 0; m < nMtx; m++) {
      mutexLeft[m] = workIdxMap[mutexes[m].Left];
      mutexRight[m] = workIdxMap[mutexes[m].Right];
      // On a tie the pair member with the later Uid rank yields, as in the arbitration order.
      mutexLoser[m] = (workUidRank[mutexLeft[m]] > workUidRank[mutexRight[m]]) ? (mutexLeft[m]) : (mutexRight[m]);
    };
    // Every zone is kept with its capacity. Members that name no work of this IR are left out, so
    // a zone's member count can be lower than declared.
    var zones = ListModule.ToArray<IrZoneMutex>(ir.ZoneMutexes);
    var nZm = zones.Length;
    int[] zmCap = new int[nZm], zmMemStart = new int[nZm], zmMemLen = new int[nZm];
    var zmMembers = new List<int>();
    for (var z = 0; z < nZm; z++) {
      zmCap[z] = zones[z].Capacity;
      zmMemStart[z] = zmMembers.Count;
      zmMembers.AddRange(ListModule.Choose<string, int>(FuncConvert.FromFunc<string, FSharpOption<int>>(id => MapModule.TryFind<string, int>(id, workIdxMap)), zones[z].Members));
      zmMemLen[z] = zmMembers.Count - zmMemStart[z];
    };
    // Call slots are numbered caller by caller in work order, each caller's bindings in order.
    var resolvedCallsByWork = MapModule.OfArray<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>(ArrayModule.Map<IrWork, Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>>(FuncConvert.FromFunc<IrWork, Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>>(w =>
      new Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>(w.Id, (IrCutRoles.isCallerInExecutionCut(ir, w.SystemName)) ? (resolveCallSpecs(ir, w)) : (FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>.Empty))), works));
    List<int> callCallerList = new(), callTargetList = new(), callObserveList = new(), callOrderList = new(), callPredStart = new(), callPredLen = new(), callPredSlots = new();
    var callActionList = new List<byte>();
    var callBaseSlotByWorkIdx = new int[nw];
    // callBaseSlotByWorkIdx[wi] is the first global slot of work wi. callOrderList keeps the local
    // binding index used to find a slot's binding again.
    for (var wi = 0; wi < nw; wi++) {
      callBaseSlotByWorkIdx[wi] = callCallerList.Count;
      var local = 0;
      for (var rc = resolvedCallsByWork[workIds[wi]]; rc.TailOrNull != null; rc = rc.TailOrNull) {
        var cb = rc.HeadOrDefault.Item1;
        var ti = workIdxMap[rc.HeadOrDefault.Item2];
        // An observe Id that names no work of this IR behaves like a missing one.
        var oi = (cb.ObserveWorkIdOpt != null) ? (MapModule.TryFind<string, int>(cb.ObserveWorkIdOpt.Value, workIdxMap)) : (null);
        callCallerList.Add(wi);
        callTargetList.Add(ti);
        // A call without an observe work of this IR observes its own target.
        callObserveList.Add((oi != null) ? (oi.Value) : (ti));
        callOrderList.Add(local);
        callPredStart.Add(callPredSlots.Count);
        // Local predecessor positions are shifted by the caller's base slot. A caller based at 5
        // with predecessors [0,2] stores slots 5 and 7.
        foreach (var p in rc.HeadOrDefault.Item3) callPredSlots.Add(callBaseSlotByWorkIdx[wi] + p);
        // The length is the number of predecessor slots just appended for this call.
        callPredLen.Add(callPredSlots.Count - callPredStart[callPredStart.Count - 1]);
        // The scan kernel reads action kind 1 as latch and 2 as pulse.
        callActionList.Add(((cb.ActionOpt != null) && (cb.ActionOpt.Value is ActionPolicy.ActionLatch)) ? ((byte)1) : (((cb.ActionOpt != null) && (cb.ActionOpt.Value is ActionPolicy.ActionPulse)) ? ((byte)2) : ((byte)0)));
        local += 1;
      };
    };
    var nc = callCallerList.Count;
    // Per-work action kind from the lifted policy, encoded as calls are: 1 latch, 2 pulse, 0
    // otherwise.
    var actionKind = ArrayModule.Map<IrWork, byte>(FuncConvert.FromFunc<IrWork, byte>(w => {
      var policy = effectiveWorkActionPolicy(ir, w);
      return (policy is ActionPolicy.ActionLatch) ? ((byte)1) : ((policy is ActionPolicy.ActionPulse) ? ((byte)2) : ((byte)0));
    }), works);
    var instrs = new List<Instr>();
    BuildExecutionInstructions(ir, workIdxMap, nw, actionKind, validEdges, ne, edgeIsExplicitReset, edgeTgtStart, edgeTgtLen, nMtx, mutexLeft, mutexRight, mutexLoser, nZm, zmCap, zmMemStart, zmMemLen, callCallerList, callTargetList, callObserveList, resolvedCallsByWork, callBaseSlotByWorkIdx, isDs2V2, instrs, null);
    // Passive resource pairs are appended after the closing opcode 11. Each pair holds two work
    // indices and its boolean flag as 1 or 0.
    foreach (var pr in PassiveSystemResources.pairs(ir)) instrs.Add(new Instr(RtLimits.OP_B3_PASSIVE_RESOURCE_PAIR, workIdxMap[pr.Item2], workIdxMap[pr.Item3], (pr.Item4) ? (1) : (0), 0));
    var code = instrs.ToArray();
    // Passive resource pairs are the pair steps of the stream; each work gets its peers from them.
    var passivePairs = ArrayModule.Filter<Instr>(RuntimePlans.ScanHelpers.MarkerPredicate.Instance, code);
    // For each work, its peer works and their flags come from the pair instructions.
    var peerPairs = ArrayModule.Initialize<Tuple<int, byte>[]>(nw, FuncConvert.FromFunc<int, Tuple<int, byte>[]>(w => RuntimePlans.ScanHelpers.ChoosePairs(passivePairs, w)));
    // A work absent from initialTokens starts with token 0.
    var defaultInitialTokens = ArrayModule.Map<string, int>(FuncConvert.FromFunc<string, int>(id => {
      var t = MapModule.TryFind<string, int>(id, initialTokens);
      return (t != null) ? (t.Value) : (0);
    }), workIds);
    // The token fields a guard reads or a work assigns are materialized (materializedTokenFields),
    // one register a field in every work's block; tokenIndex names their slots.
    // Parts of two or more product kinds meeting at a multi-source transfer join are compared on
    // their join-match fields, which get registers as well (as the ST's token plan gives them).
    bool heteroJoin = ClosedInitialGuard.hasMultiSourceTransferJoin(ir) && ClosedInitialGuard.productKindOfCommandWork(ir).Select(kv => kv.Value).Distinct().Count() >= 2;
    // The guard environment is built at this point only when some work or call has a guard or
    // token op, or a hetero join exists. Otherwise it stays null and is built lazily at first use.
    GuardEnvironment guardEnv = heteroJoin || ArrayModule.Exists<IrWork>(FuncConvert.FromFunc<IrWork, bool>(w => (w.WhenExpr != null) || (w.SkipWhenExpr != null) || (w.WhileExpr != null) || (w.TokenOps.TailOrNull != null) || ListModule.Exists<IrCallSpec>(FuncConvert.FromFunc<IrCallSpec, bool>(c => c.WhenExpr != null), w.CallBindings)), works) ? (ClosedInitialGuard.environment(ir)) : (null);
    var tokenRegs = (guardEnv != null) ? (ListModule.ToArray<Tuple<string, ScalarKind, ScalarValue>>(ClosedInitialGuard.materializedTokenFields(guardEnv))) : (Array.Empty<Tuple<string, ScalarKind, ScalarValue>>());
    // For a hetero join, the registers become the product fields that are either already planned
    // or not excluded from matching, in GuardProductFields order, each expanded to its slots.
    if (heteroJoin) {
      var planned = new HashSet<string>(tokenRegs.Select(r => r.Item1), StringComparer.Ordinal);
      tokenRegs = guardEnv.GuardProductFields.Where(f => planned.Contains(f.Name) || !f.ExcludedFromMatch).SelectMany(f => ClosedInitialGuard.tokenFieldSlot(guardEnv, f, null)).ToArray();
    };
    var nf = tokenRegs.Length;
    // Field name to register position within a work's block of nf registers.
    var tokenIndex = MapModule.OfArray<string, int>(ArrayModule.MapIndexed<Tuple<string, ScalarKind, ScalarValue>, Tuple<string, int>>(FuncConvert.FromFunc<int, Tuple<string, ScalarKind, ScalarValue>, Tuple<string, int>>((i, r) => new Tuple<string, int>(r.Item1, i)), tokenRegs));
    // A when, skip or while guard folds to a constant (whenOk / skipWhen / whileOk) or is lowered
    // to a stack program over the works' finish and the work's token fields.
    byte[] whenOk = ArrayModule.Create<byte>(nw, 1), whileOk = ArrayModule.Create<byte>(nw, 1), skipWhen = new byte[nw];
    int[][] guardWhenCode = ArrayModule.Create<int[]>(nw, Array.Empty<int>()), guardWhileCode = ArrayModule.Create<int[]>(nw, Array.Empty<int>()), guardSkipCode = ArrayModule.Create<int[]>(nw, Array.Empty<int>());
    // One depth tracker is shared by every program, so the final depth fits the deepest work
    // guard, call guard and assignment program.
    var guardMaxDepth = new FSharpRef<int>(0);
    for (var i = 0; i < nw; i++) {
      // For each guard kind the tuple gives its fallback, the array for a static result, and the
      // array for dynamic code. when and while fall back to true, skip to false.
      foreach (var (expr, fallback, ok, guardCode) in new[] { (works[i].WhenExpr, true, whenOk, guardWhenCode), (works[i].SkipWhenExpr, false, skipWhen, guardSkipCode), (works[i].WhileExpr, true, whileOk, guardWhileCode) }) {
        if (expr == null) continue;
        // The environment is built once, at the first guard, when it was not built above.
        guardEnv ??= ClosedInitialGuard.environment(ir);
        switch (ClosedInitialGuard.requireWorkProgram(guardEnv, works[i], fallback, expr)) {
          case GuardProgram.StaticGuard sg:
            ok[i] = (sg.Item) ? ((byte)1) : ((byte)0);
            break;
          case GuardProgram.DynamicGuard dg:
            var gc = new List<int>();
            // Each program starts from depth 0. A null cross-work index keeps token reads on the
            // work's own fields (opcode 2). The QualifiedId names the work in any error.
            EmitScalarCode(ir, guardEnv, workIdxMap, tokenIndex, nf, null, works[i].QualifiedId, gc, new FSharpRef<int>(0), guardMaxDepth, dg.expression);
            guardCode[i] = gc.ToArray();
            break;
        };
      };
    };
    // The first work whose Id or QualifiedId equals resetTag. With no tag, or no match,
    // defaultStimWorkIdx becomes -1.
    var stim = (resetTag != null) ? (ArrayModule.TryFindIndex<IrWork>(FuncConvert.FromFunc<IrWork, bool>(w => string.Equals(w.Id, resetTag.Value) || string.Equals(w.QualifiedId, resetTag.Value)), works)) : (null);
    // Millisecond values become nanoseconds through a long product, so 10 ms is 10,000,000 ns and
    // large values do not overflow int. pulseNs reads the work's declared policy, not the lifted
    // one. scan0Starts matches by Id or QualifiedId; when null, no work is listed. Per-call tables
    // start neutral: previous target -1, reuse 0, guard ok 1. callTargetHasMutexPeer is 1 when the
    // target appears on either side of any kept mutex.
    var plan = new ExecPlan {
      projectName = ir.ProjectName,
      scanPeriodNs = (long)ir.ScanPeriodMs * 1000000L,
      workIds = workIds,
      whenOk = whenOk,
      whileOk = whileOk,
      skipWhen = skipWhen,
      watchdogNs = ArrayModule.Map<IrWork, long>(FuncConvert.FromFunc<IrWork, long>(w => (long)w.ResolvedWatchdogMs * 1000000L), works),
      durationNs = ArrayModule.Map<IrWork, long>(FuncConvert.FromFunc<IrWork, long>(w => (long)w.DurationMs * 1000000L), works),
      pulseNs = ArrayModule.Map<IrWork, long>(FuncConvert.FromFunc<IrWork, long>(w => (w.ActionPolicy is ActionPolicy.ActionPulse) ? ((long)w.ActionPolicy.DurationMs * 1000000L) : (0L)), works),
      initialPhase = ArrayModule.Map<IrWork, byte>(FuncConvert.FromFunc<IrWork, byte>(w => (byte)w.InitialPhase.Tag), works),
      initialFinished = ArrayModule.Map<IrWork, byte>(FuncConvert.FromFunc<IrWork, byte>(w => (w.InitialFinished) ? ((byte)1) : ((byte)0)), works),
      actionKind = actionKind,
      defaultInitialTokens = defaultInitialTokens,
      defaultStimWorkIdx = (stim != null) ? (stim.Value) : (-1),
      defaultStimWorkIdxs = ArrayModule.Filter<int>(FuncConvert.FromFunc<int, bool>(i => (scan0Starts != null) && (scan0Starts.Contains(works[i].Id) || scan0Starts.Contains(works[i].QualifiedId))), ArrayModule.Initialize<int>(nw, FuncConvert.FromFunc<int, int>(i => i))),
      edgeSrcWorkIdx = srcIdx.ToArray(), edgeSrcIsDrop = srcDrop.ToArray(), edgeSrcStart = edgeSrcStart, edgeSrcLen = edgeSrcLen,
      edgeTgtWorkIdx = tgtIdx.ToArray(), edgeTgtIsExit = tgtExit.ToArray(), edgeTgtStart = edgeTgtStart, edgeTgtLen = edgeTgtLen,
      edgeIsTransfer = edgeIsTransfer, edgeIsSelfCycle = edgeIsSelfCycle, edgeIsReset = edgeIsReset, edgeIsExplicitReset = edgeIsExplicitReset,
      mutexLeft = mutexLeft, mutexRight = mutexRight, mutexLoser = mutexLoser,
      zmCap = zmCap, zmMemStart = zmMemStart, zmMemLen = zmMemLen, zmMembers = zmMembers.ToArray(),
      code = code,
      callCallerIdx = callCallerList.ToArray(), callTargetIdx = callTargetList.ToArray(), callOrderIdx = callOrderList.ToArray(),
      callPredStart = callPredStart.ToArray(), callPredLen = callPredLen.ToArray(), callPredSlots = callPredSlots.ToArray(),
      callPrevTargetIdx = ArrayModule.Create<int>(nc, -1),
      callTargetHasMutexPeer = ArrayModule.Map<int, byte>(FuncConvert.FromFunc<int, byte>(t => (Array.IndexOf(mutexLeft, t) >= 0 || Array.IndexOf(mutexRight, t) >= 0) ? ((byte)1) : ((byte)0)), callTargetList.ToArray()),
      callReuseCompleted = new byte[nc],
      callGuardOk = ArrayModule.Create<byte>(nc, 1),
      passivePeers = ArrayModule.Map<Tuple<int, byte>[], int[]>(FuncConvert.FromFunc<Tuple<int, byte>[], int[]>(ps => ArrayModule.Map<Tuple<int, byte>, int>(FuncConvert.FromFunc<Tuple<int, byte>, int>(p => p.Item1), ps)), peerPairs),
      passiveHoldHandoff = ArrayModule.Map<Tuple<int, byte>[], byte[]>(FuncConvert.FromFunc<Tuple<int, byte>[], byte[]>(ps => ArrayModule.Map<Tuple<int, byte>, byte>(FuncConvert.FromFunc<Tuple<int, byte>, byte>(p => p.Item2), ps)), peerPairs),
    };
    plan.CallActionKind = callActionList.ToArray();
    plan.CallObserveIdx = callObserveList.ToArray();
    plan.CallWhileOk = ArrayModule.Create<byte>(nc, 1);
    plan.CallWhileUsesTok = new byte[nc];
    // Call while state starts at ok and token-free, and call guard code starts empty, before call
    // guards are lowered.
    plan.CallGuardCode = ArrayModule.Create<int[]>(nc, Array.Empty<int>());
    // A call's own when guard is lowered as a work guard is, in its caller's scope.
    for (var k = 0; k < nc; k++) {
      // callOrderList[k] is the slot's local index, so the binding is found again by position in
      // its caller's resolved list.
      var cw = works[callCallerList[k]];
      var cb = ListModule.Item<Tuple<IrCallSpec, string, FSharpList<int>>>(callOrderList[k], resolvedCallsByWork[cw.Id]).Item1;
      if (cb.WhenExpr == null) continue;
      guardEnv ??= ClosedInitialGuard.environment(ir);
      // The call guard program is built in the caller's scope and passed through requireIn before
      // its result is used.
      switch (ClosedInitialGuard.requireIn<GuardProgram>(guardEnv, ClosedInitialGuard.callGuardProgram(guardEnv, cw, cb))) {
        case GuardProgram.StaticGuard sg:
          plan.callGuardOk[k] = (sg.Item) ? ((byte)1) : ((byte)0);
          break;
        case GuardProgram.DynamicGuard dg:
          var gc = new List<int>();
          EmitScalarCode(ir, guardEnv, workIdxMap, tokenIndex, nf, null, cw.QualifiedId, gc, new FSharpRef<int>(0), guardMaxDepth, dg.expression);
          plan.CallGuardCode[k] = gc.ToArray();
          break;
      };
    };
    // A work's own sensor and a call's own input are lowered with their sensing config and raw
    // snapshot (workEffectiveSensingConfig, callEffectiveSensingConfig): an input nothing measures
    // is not valid (WorkSensorSv 0, CallSensorSnapMode 0; 1 reads false, 2 true). A call's input
    // is listed under the work it observes (ObsCallSlots).
    plan.WorkHasOwnSensor = new byte[nw]; plan.WorkSensorSv = new byte[nw]; plan.WorkSensorRaw = new byte[nw];
    plan.WorkSenseContact = new byte[nw]; plan.WorkSenseKind = new byte[nw]; plan.WorkSenseDelayMs = new int[nw];
    for (var i = 0; i < nw; i++) {
      if (!ClosedInitialGuard.workHasOwnSensorInput(works[i])) continue;
      var cfg = ClosedInitialGuard.workEffectiveSensingConfig(works[i]);
      var raw = ClosedInitialGuard.evaluateWorkRawSensorInput(ir, works[i]);
      plan.WorkHasOwnSensor[i] = 1; plan.WorkSenseContact[i] = cfg.Item1; plan.WorkSenseKind[i] = cfg.Item2; plan.WorkSenseDelayMs[i] = cfg.Item3;
      // Sv is 1 only when a raw value was evaluated, and Raw is 1 only when that value is true.
      plan.WorkSensorSv[i] = (raw != null) ? ((byte)1) : ((byte)0); plan.WorkSensorRaw[i] = (raw != null && raw.Value) ? ((byte)1) : ((byte)0);
    };
    // A work the IR bars from finishing in its start scan (workForbidsZeroScanInstantCompleteWithIr).
    plan.WorkForbidInstant = ArrayModule.Map<IrWork, byte>(FuncConvert.FromFunc<IrWork, byte>(w => (ClosedInitialGuard.workForbidsZeroScanInstantCompleteWithIr(ir, w)) ? ((byte)1) : ((byte)0)), works);
    plan.CallHasSensor = new byte[nc]; plan.CallSensorSnapMode = new byte[nc];
    plan.CallSenseContact = new byte[nc]; plan.CallSenseKind = new byte[nc]; plan.CallSenseDelayMs = new int[nc];
    for (var k = 0; k < nc; k++) {
      // Each slot's binding is recovered as for call guards, by caller Id and local index.
      var cb = ListModule.Item<Tuple<IrCallSpec, string, FSharpList<int>>>(callOrderList[k], resolvedCallsByWork[workIds[callCallerList[k]]]).Item1;
      if (!ClosedInitialGuard.callHasSensorInput(cb)) continue;
      // The call's sensing config also receives its target work.
      var cfg = ClosedInitialGuard.callEffectiveSensingConfig(ir, cb, works[callTargetList[k]]);
      var raw = ClosedInitialGuard.evaluateCallRawSensorSnapshotOverride(ir, cb);
      plan.CallHasSensor[k] = 1; plan.CallSenseContact[k] = cfg.Item1; plan.CallSenseKind[k] = cfg.Item2; plan.CallSenseDelayMs[k] = cfg.Item3;
      plan.CallSensorSnapMode[k] = (raw == null) ? ((byte)0) : ((raw.Value) ? ((byte)2) : ((byte)1));
    };
    // For each work, the sensor-bearing call slots that observe it, in ascending slot order.
    var obsSlots = ArrayModule.Initialize<int[]>(nw, FuncConvert.FromFunc<int, int[]>(w => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Range(0, nc), k => callObserveList[k] == w && plan.CallHasSensor[k] == 1))));
    plan.WorkObsCallLen = ArrayModule.Map<int[], int>(FuncConvert.FromFunc<int[], int>(s => s.Length), obsSlots);
    plan.WorkObsCallStart = new int[nw];
    // Prefix sums of the lengths; lengths [2,0,1] give starts [0,2,2]. After concatenation, work
    // w's slots sit in ObsCallSlots from its start for its length.
    for (var i = 1; i < nw; i++) plan.WorkObsCallStart[i] = plan.WorkObsCallStart[i - 1] + plan.WorkObsCallLen[i - 1];
    plan.ObsCallSlots = ArrayModule.Concat<int>(obsSlots);
    plan.CallWhileCode = ArrayModule.Create<int[]>(nc, Array.Empty<int>());
    plan.GuardWhenCode = guardWhenCode;
    plan.GuardSkipCode = guardSkipCode;
    plan.GuardWhileCode = guardWhileCode;
    // No edge is marked as resetting its target on start; every entry is 0.
    plan.EdgeIsTargetResetOnStart = new byte[ne];
    plan.WorkUidRank = workUidRank;
    plan.WorkByUidOrder = workByUidOrder;
    plan.EdgeUidRank = edgeUidRank;
    plan.EdgeByUidOrder = edgeByUidOrder;
    // An edge ranks after every work, so at one eligibility stamp the scan's direct starts go
    // before the edge starts, as in the IR's start stage; edges with a work to start then go by
    // EdgeIndex, as the ST ties them (CompareEdgeGroupKeys) and the IR walks them.
    plan.EdgeMinUidRank = ArrayModule.Initialize<int>(ne, FuncConvert.FromFunc<int, int>(e => {
      var r = GetEdgeRank(workIdxMap, validEdges, workUidRank, e);
      return (r == int.MaxValue) ? (r) : (nw + validEdges[e].EdgeIndex);
    }));
    // Every work's block starts at the fields' initial values, measured (a guard reads the
    // initial value of a field its work holds none of); a work holding a token at start owns them.
    // A work's token assignments are lowered in its scope and applied when it finishes. The
    // product flows are indexed (a transfer's source there must hold its part, as the IR's
    // FlowTransferPredicateAlt reads it); the product command, sink and scrap works are marked.
    plan.TokenFieldInit = ArrayModule.Map<Tuple<string, ScalarKind, ScalarValue>, int>(FuncConvert.FromFunc<Tuple<string, ScalarKind, ScalarValue>, int>(r => EncodeScalarValue(ir, r.Item3)), tokenRegs);
    // A product command work's block starts at its product's declared values (as the ST seeds a
    // part, EmitTokenRootSeed), so parts of two kinds differ where their products do.
    var kindOfCmd = ClosedInitialGuard.productKindOfCommandWork(ir);
    // A flat nw*nf array in which entry x belongs to work x/nf and field x%nf. With nf 3, x 7 is
    // work 2, field 1. When nf is 0, the array is empty and no division happens.
    plan.WorkInitTokenFields = ArrayModule.Initialize<int>(nw * nf, FuncConvert.FromFunc<int, int>(x => {
      // Only product command works read their product's declared value. A field the product does
      // not declare falls back to TokenFieldInit.
      var v = kindOfCmd.ContainsKey(works[x / nf].Id) ? MapModule.TryFind(tokenRegs[x % nf].Item1, ClosedInitialGuard.productRawFieldInitialMap(ir, kindOfCmd[works[x / nf].Id])) : null;
      return (v != null) ? EncodeScalarValue(ir, v.Value) : plan.TokenFieldInit[x % nf];
    }));
    // Every field of a work whose default initial token is above 0 is marked owned.
    plan.WorkInitFieldOwn = ArrayModule.Initialize<byte>(nw * nf, FuncConvert.FromFunc<int, byte>(x => (defaultInitialTokens[x / nf] > 0) ? ((byte)1) : ((byte)0)));
    plan.WorkInitFieldMeas = ArrayModule.Create<byte>(nw * nf, 1);
    // A register is a join-match field when a product field of that name is not excluded from
    // matching.
    plan.FieldIsJoinMatch = ArrayModule.Map<Tuple<string, ScalarKind, ScalarValue>, byte>(FuncConvert.FromFunc<Tuple<string, ScalarKind, ScalarValue>, byte>(r => ListModule.Exists<IrScalarField>(FuncConvert.FromFunc<IrScalarField, bool>(f => string.Equals(f.Name, r.Item1) && !f.ExcludedFromMatch), guardEnv.GuardProductFields) ? ((byte)1) : ((byte)0)), tokenRegs);
    // 1 when at least one register is a join-match field.
    plan.HasHeteroJoinCheck = ArrayModule.Contains<byte>(1, plan.FieldIsJoinMatch) ? ((byte)1) : ((byte)0);
    List<int> assignWork = new(), assignField = new();
    var assignCode = new List<int[]>();
    // Each token op is compiled in its work's scope, folded, and lowered like a guard. The three
    // lists stay index-aligned, one entry per assignment, in work order and then op order.
    for (var i = 0; i < nw; i++) {
      foreach (var op in works[i].TokenOps) {
        var compiled = TypedInput.compileExecution(ir.LanguageVersion, IrInputBindings.workScope(works[i]), guardEnv.GuardBindings, op.ExprText);
        var folded = (compiled.IsError) ? (FSharpResult<ScalarExpression, TypedInputError>.NewError(compiled.ErrorValue)) : (ClosedInitialGuard.foldExpression(guardEnv, ir.LanguageVersion, compiled.ResultValue));
        var field = MapModule.TryFind<string, int>(op.Field, tokenIndex);
        // A compile or fold error, or a target field without a register, throws here, so the
        // values used below are only read after success.
        if (folded.IsError || (field == null)) {
          ThrowGuardUnsupported<Unit>(works[i].QualifiedId, "token." + op.Field + " = " + op.ExprText + " is not lowered into the zero-allocation plan");
        };
        var ac = new List<int>();
        EmitScalarCode(ir, guardEnv, workIdxMap, tokenIndex, nf, null, works[i].QualifiedId, ac, new FSharpRef<int>(0), guardMaxDepth, folded.ResultValue);
        assignWork.Add(i);
        assignField.Add(field.Value);
        assignCode.Add(ac.ToArray());
      };
    };
    // Written only after every guard and assignment program is lowered, so the depth covers all of
    // them.
    plan.GuardStackDepth = guardMaxDepth.contents;
    plan.TokenAssignWork = assignWork.ToArray();
    plan.TokenAssignField = assignField.ToArray();
    plan.TokenAssignCode = assignCode.ToArray();
    var productCommandMap = ClosedInitialGuard.productKindOfCommandWork(ir);
    var productSinkSet = ClosedInitialGuard.productCompleteSinkWorks(ir);
    var productScrapSet = ClosedInitialGuard.productScrapSinkWorks(ir);
    var productCommandSpecs = ClosedInitialGuard.productSpecOfCommandWork(ir);
    plan.WorkIsProductCommand = ArrayModule.Initialize<byte>(nw, FuncConvert.FromFunc<int, byte>(i => IsProductCommandWork(workIds, productCommandMap, i)));
    plan.WorkIsProductSink = ArrayModule.Initialize<byte>(nw, FuncConvert.FromFunc<int, byte>(i => IsProductSinkWork(workIds, productSinkSet, i)));
    plan.WorkIsProductScrap = ArrayModule.Initialize<byte>(nw, FuncConvert.FromFunc<int, byte>(i => IsProductScrapWork(workIds, productScrapSet, i)));
    plan.WorkCommandSpec = ArrayModule.Initialize<int>(nw, FuncConvert.FromFunc<int, int>(i => GetProductCommandSpec(workIds, productCommandSpecs, i)));
    var productFlows = SetModule.ToArray(ClosedInitialGuard.productFlows(ir));
    // -1 when the work's (system, flow) pair is not among the product flows. The pair is found by
    // tuple equality.
    plan.WorkFlowIdx = ArrayModule.Initialize<int>(nw, FuncConvert.FromFunc<int, int>(i => Array.IndexOf(productFlows, Tuple.Create(works[i].SystemName, works[i].FlowName))));
    // Every listed flow is a product flow.
    plan.FlowIsProduct = ArrayModule.Create<byte>(productFlows.Length, 1);
    plan.FlowCount = productFlows.Length;
    // Expected specs start at 0, and the chosen source ranges reuse the edges' source tables.
    plan.EdgeExpectedSpec = new int[ne];
    plan.EdgeChosenStart = edgeSrcStart;
    plan.EdgeChosenLen = edgeSrcLen;
    plan.EdgeChosenWorkIdx = plan.edgeSrcWorkIdx;
    // A transfer's targets are admitted on the fields it hands over.
    plan.EdgeTgtCarriesTf = new byte[tgtIdx.Count];
    // A target carries transfer fields only when its edge is a transfer and the target is not an
    // exit. The array is indexed like edgeTgtWorkIdx.
    for (var e = 0; e < ne; e++) {
      for (var k = edgeTgtStart[e]; k < edgeTgtStart[e] + edgeTgtLen[e]; k++) {
        plan.EdgeTgtCarriesTf[k] = ((edgeIsTransfer[e] == 1) && (tgtExit[k] == 0)) ? ((byte)1) : ((byte)0);
      };
    };
    // No sink has fork peers: every flag and range is 0, and the peer list is empty.
    plan.SinkHasForkPeers = new byte[nw];
    plan.SinkPeerStart = new int[nw];
    plan.SinkPeerLen = new int[nw];
    plan.SinkPeerWorks = Array.Empty<int>();
    // New token ids start one past the largest initial token. Tokens [0,3,1] give 4; no positive
    // token gives 1.
    var maxToken = 0;
    foreach (var t in defaultInitialTokens) maxToken = Math.Max(maxToken, t);
    plan.InitialNextTokenId = 1 + maxToken;
    FillExecPlanTables(ir, nw, callTargetList, callActionList, plan, null);
    var workNeedsAutoPermit = new byte[nw];
    // Reachability runs last and writes the origin sink and scope arrays straight into the plan.
    MarkReachableWorks(ir, workIds, workIdxMap, nw, validEdges, ne, resolvedCallsByWork, plan, workNeedsAutoPermit, null);
    plan.WorkNeedsAutoPermit = workNeedsAutoPermit;
    return plan;
  }

  /// <summary>
  /// Nearest-rank percentile taken at the floor index (n-1)*num/den of an ascending array. With n
  /// 10, p99 reads index 9*99/100 = 8. An empty sample gives 0.
  /// </summary>
  internal static long percentileOf(long[] sorted, int n, long num, long den) => (n > 0) ? (sorted[(int)(((long)(n - 1) * num) / den)]) : (0L);

  /// <summary>
  /// Compiles the plan and runs numScans kernel scans under the measurement lock, counting the
  /// bytes this thread allocates and the collections that happen meanwhile. The latency figures
  /// come from the last sampleWindow scans. The run is then replayed on a second kernel, and the
  /// shadow check passes when both runs give the same phases and outputs on every scan.
  /// </summary>
  public static ZeroAllocGateReport runZeroAllocGate(ControlProjectIr ir, FSharpMap<string, int> initialTokens, FSharpOption<string> resetTag, int numScans, int sampleWindow, FSharpSet<string> scan0Starts = null) {
    var plan = compileIrToExecPlan(ir, initialTokens, resetTag, scan0Starts);
    // A negative scan count is treated as 0.
    var scans = Math.Max(numScans, 0);
    var nw = plan.WorkCount;
    // A ring of min(sampleWindow, scans) latencies, at least one entry. Scan s writes slot s mod
    // length, so with 1000 scans and a window of 100, the ring ends holding scans 900 to 999.
    var window = new long[Math.Max(Math.Min(sampleWindow, scans), 1)];
    // Two bytes per work per scan, phase then output, at offset (s*nw+w)*2.
    var trace = new byte[scans * nw * 2];
    // Both kernels are created from the same plan before the lock, so their construction is not
    // counted in the measurement.
    var kernel = RtScanKernel.create(plan);
    var shadow = RtScanKernel.create(plan);
    long allocDelta;
    int gen0, gen1, gen2;
    lock (rtMeasurementGate) {
      // Allocation and collection counts are read just before the loop and again just after it.
      // Only the scans and the trace writes into preallocated arrays fall between the readings.
      var alloc0 = GC.GetAllocatedBytesForCurrentThread();
      int c0 = GC.CollectionCount(0), c1 = GC.CollectionCount(1), c2 = GC.CollectionCount(2);
      for (var s = 0; s < scans; s++) {
        var t0 = System.Diagnostics.Stopwatch.GetTimestamp();
        kernel.stepScan();
        // Stopwatch ticks are converted to nanoseconds by scaling with 1e9 divided by
        // Stopwatch.Frequency.
        var ns = (long)((System.Diagnostics.Stopwatch.GetTimestamp() - t0) * (1.0e9 / System.Diagnostics.Stopwatch.Frequency));
        window[s % window.Length] = ns;
        for (var w = 0; w < nw; w++) {
          trace[(s * nw + w) * 2] = kernel.ReadPhase(w);
          trace[(s * nw + w) * 2 + 1] = kernel.ReadOutput(w);
        };
      };
      allocDelta = GC.GetAllocatedBytesForCurrentThread() - alloc0;
      gen0 = GC.CollectionCount(0) - c0;
      gen1 = GC.CollectionCount(1) - c1;
      gen2 = GC.CollectionCount(2) - c2;
    };
    // The replay runs outside the lock and checks every scan and work without stopping at the
    // first mismatch.
    var equivalent = true;
    for (var s = 0; s < scans; s++) {
      shadow.stepScan();
      for (var w = 0; w < nw; w++) {
        if ((shadow.ReadPhase(w) != trace[(s * nw + w) * 2]) || (shadow.ReadOutput(w) != trace[(s * nw + w) * 2 + 1])) {
          equivalent = false;
        };
      };
    };
    // Only slots that were actually written count. With 0 scans the window still has one entry,
    // but n is 0.
    var n = Math.Min(scans, window.Length);
    var sorted = ArrayModule.GetSubArray<long>(window, 0, n);
    // GetSubArray returns a separate array, which is sorted ascending for the percentiles.
    Array.Sort(sorted);
    var total = 0L;
    foreach (var v in sorted) total += v;
    // The mean is an integer average that rounds down, and 0 when there are no samples.
    var mean = (n > 0) ? (total / n) : (0L);
    // The zero-allocation flag is true only when this thread allocated no bytes during the scans.
    // The latency figures are p50, p99, p99.99, the maximum and the mean.
    return new ZeroAllocGateReport(plan.ProjectName, scans, allocDelta, gen0, gen1, gen2, allocDelta == 0L, equivalent, plan.Code.Length,
      percentileOf(sorted, n, 50L, 100L), percentileOf(sorted, n, 99L, 100L), percentileOf(sorted, n, 9999L, 10000L), (n > 0) ? (sorted[n - 1]) : (0L), mean);
  }
}
}
