/*
 * Builds an operator-screen scaffold from DSL source. complete analyzes the source and returns
 * UNAVAILABLE if any diagnostic is an error; otherwise it parses the source, lowers it to IR,
 * derives a binding plan and passes that plan to describe. Any exception also yields UNAVAILABLE,
 * with the exception message as the note.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir {
  public static class HmiScaffold {

  /// <summary>
  /// Status is always DERIVED and the item list is empty; only warning-level plan checks survive,
  /// each formatted as "code: message".
  /// </summary>
  public static HmiScaffoldResult describe(string source, HmiBindingPlan plan) => new HmiScaffoldResult(
    "DERIVED", plan.controller, source, FSharpList<HmiScaffoldItem>.Empty,
    ListModule.Map(FSharpFunc<HmiPlanCheck, string>.FromConverter(check => check.code + ": " + check.message),
      ListModule.Filter(FSharpFunc<HmiPlanCheck, bool>.FromConverter(check => string.Equals(check.level, "warning")), plan.checks)),
    ListModule.OfArray(new string[]{"Automatic generation preserves the DSL and its causal Work/Call DAG. Undeclared motion commands remain unavailable."}),
    "The operator screen is generated from the existing model. Session simulation is separate from physical PLC control.");

  public static HmiScaffoldResult complete(string source) { try {
    var analysis = AuthoringEngine.analyze(source);
    // Only an exact, case-sensitive "error" severity blocks generation, so warnings still produce
    // a scaffold.
    bool errors = Array.Exists(analysis.diagnostics, diagnostic => string.Equals(diagnostic.severity, "error"));
    if (errors) return new HmiScaffoldResult("UNAVAILABLE", "", source, FSharpList<HmiScaffoldItem>.Empty, FSharpList<string>.Empty, FSharpList<string>.Empty, "Fix DSL errors before generating the operator screen.");
    var document = CoreEngine.parseDs2ToSdf(source);
    var ir = IrLowering.lowerSdfToIrForTargets(document, null, 10);
    return describe(source, HmiBinding.lower(analysis, document, ir));
  } catch (Exception ex) {
    return new HmiScaffoldResult("UNAVAILABLE", "", source, FSharpList<HmiScaffoldItem>.Empty, FSharpList<string>.Empty, FSharpList<string>.Empty, ex.Message);
  } }
  }
}
