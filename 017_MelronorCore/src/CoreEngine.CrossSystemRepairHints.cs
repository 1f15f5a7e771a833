/*
 * Builds diagnostics for guard expressions that reach into another system's works or variables,
 * with optional source edits attached as repair hints. CrossSystemReferenceDiagnostic reads the
 * dotted reference split into a system name (`first`) and the remaining segments (`rest`), then
 * chooses a branch. One branch is a variable message that rewrites the reference into the
 * `.variable.` form. The other is CrossSystemWorkDiagnostic, which asks CrossSystemRepairHint for
 * an observe-insertion hint. That hint passes through ObserveRepairHint into ObserveInsertionHint,
 * which yields either sentences beginning with a space or an empty string, so the caller can
 * always append it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Core.GuardExpressions;
using HeaderSpan = System.Tuple<string, Melronor.Core.SystemKind, Microsoft.FSharp.Core.FSharpOption<Melronor.Core.CoreEngine.Tok>, Microsoft.FSharp.Core.FSharpOption<Melronor.Core.CoreEngine.Tok>, Melronor.Core.CoreEngine.Tok>;

#nullable disable

namespace Melronor.Core {
public static partial class CoreEngine {
  /// <summary>
  /// Returns an insertion-plus-rewrite hint only when several conditions hold. The suffixed observe
  /// name must not clash with any observe, variable, api, work or flow in the target. Exactly one
  /// header span must belong to the target, and its header line must end in "{". The token rewrite
  /// must actually change text that occurs exactly once in the guard line. In every other case it
  /// returns "".
  /// </summary>
  internal static string ObserveInsertionHint(string[] sourceLines, List<HeaderSpan> systemHeaderSpans, SystemDecl target, string leaf, string refText, int line, int column, string flowPath, string guardLine, Unit unitVar) {
    string observeName = string.Concat(leaf, "됨");
    bool nameTaken = ListModule.Exists<ObserveDecl>(new ObserveHasName(observeName), target.Observes)
      || ListModule.Exists<VariableDecl>(new VariableHasName(observeName), target.Variables)
      || ListModule.Exists<ApiDecl>(new ApiNameMatches(observeName), target.Apis)
      || ListModule.Exists<WorkDecl>(new WorkNameMatches(observeName), target.Works)
      || ListModule.Exists<FlowDecl>(new FlowNameMatches(observeName), target.Flows);
    FSharpList<HeaderSpan> headers = ListModule.OfSeq<HeaderSpan>(SeqModule.Filter<HeaderSpan>(new SystemEntryMatchesTarget(target), systemHeaderSpans));
    // Zero matching headers or more than one leaves no single place to insert, so no hint is
    // given.
    if (!nameTaken && !headers.IsEmpty && headers.Tail.IsEmpty) {
      Tok header = headers.Head.Item5;
      if (header.Line >= 1 && sourceLineAt(sourceLines, header.Line).TrimEnd().EndsWith("{", StringComparison.Ordinal)) {
        string headerLine = sourceLineAt(sourceLines, header.Line);
        // The observe line is indented two spaces past the header. For example, a header "  system
        // B {" has indent 2, so the inserted line starts with 4 spaces.
        int indent = headerLine.Length - headerLine.TrimStart().Length;
        string observeLine = $"{new string(' ', indent + 2)}observe {observeName} = {flowPath};";
        // Item1 is the text to replace and Item2 is the qualified `<target>.<observe>` form
        // computed for the token at this column.
        Tuple<string, string> repair = repairForToken(guardLine, column, refText, string.Concat(target.Name, ".", observeName));
        string replacement = repair.Item2;
        string original = repair.Item1;
        // Requiring a single occurrence keeps the rewrite sentence unambiguous about which text in
        // the line it changes.
        if (!string.Equals(original, replacement) && OccursExactlyOnce(guardLine, original)) {
          return string.Concat(" ", insertAfterSentence(header.Line, observeLine), " ", repairSentence(line, original, replacement));
        }
        return "";
      }
    }
    return "";
  }

  /// <summary>
  /// Builds the observe's right-hand side as flow.work. For example, leaf "Pump" found in flow
  /// "Main" gives "Main.Pump". If no flow is given or found, the bare leaf is used. The guard line
  /// is the source line of the reference.
  /// </summary>
  internal static string ObserveRepairHint(string[] sourceLines, List<HeaderSpan> systemHeaderSpans, SystemDecl target, string leaf, FSharpOption<string> explicitFlowOpt, string refText, int line, int column, Unit unitVar) {
    // The observe names the work as flow.work, the same path CrossSystemWorkDiagnostic shows.
    FSharpOption<string> flowOpt = explicitFlowOpt != null ? explicitFlowOpt : TryFindFlowOfWork(target, leaf);
    string flowPath = flowOpt != null ? string.Concat(flowOpt.Value, ".", leaf) : leaf;
    return ObserveInsertionHint(sourceLines, systemHeaderSpans, target, leaf, refText, line, column, flowPath, sourceLineAt(sourceLines, line), null);
  }

  /// <summary>
  /// Gives no hint for references into the current system, into a target with dimensions, or for
  /// blank or bracketed (indexed) reference text.
  /// </summary>
  internal static string CrossSystemRepairHint(string[] sourceLines, List<HeaderSpan> systemHeaderSpans, string currentSysName, SystemDecl target, string leaf, FSharpOption<string> explicitFlowOpt, string refText, int line, int column) {
    if (string.Equals(target.Name, currentSysName) || !target.Dimensions.IsEmpty || string.IsNullOrWhiteSpace(refText) || refText.Contains("[")) {
      return "";
    }
    return ObserveRepairHint(sourceLines, systemHeaderSpans, target, leaf, explicitFlowOpt, refText, line, column, null);
  }

  internal static FSharpOption<SystemDecl> TryFindSystem(SdfDocument rawSdf, string name) {
    return ListModule.TryFind<SystemDecl>(new SystemNamed(name), rawSdf.Project.Systems);
  }

  internal static FSharpOption<string> TryFindFlowOfWork(SystemDecl system, string workName) {
    FSharpOption<FlowDecl> flow = ListModule.TryFind<FlowDecl>(new FlowContainsWork(workName), system.Flows);
    if (flow == null) {
      return null;
    }
    return FSharpOption<string>.Some(flow.Value.Name);
  }

  internal static bool HasVariable(SystemDecl system, string name) {
    return ListModule.Exists<VariableDecl>(new VariableHasName(name), system.Variables);
  }

  internal static bool HasObserve(SystemDecl system, string name) {
    return ListModule.Exists<ObserveDecl>(new ObserveHasName(name), system.Observes);
  }

  /// <summary>
  /// A work counts as present either when it is declared directly on the system or when it is
  /// contained in one of the system's flows.
  /// </summary>
  internal static bool HasWork(SystemDecl system, string name) {
    if (ListModule.Exists<WorkDecl>(new WorkNamed(name), system.Works)) {
      return true;
    }
    return TryFindFlowOfWork(system, name) != null;
  }

  internal static FSharpOption<ProductDecl> TryFindProduct(SdfDocument rawSdf, string name) {
    return ListModule.TryFind<ProductDecl>(new ProductHasName(name), rawSdf.Project.Products);
  }

  internal static bool HasProductField(ProductDecl prod, string fieldName) {
    return ListModule.Exists<ProductField>(new ProductFieldHasName(fieldName), prod.Fields);
  }

  /// <summary>
  /// Explains that another system's work cannot be read directly in a guard. The message shows the
  /// observe declaration to add and the guard form to use instead, and the insertion hint is
  /// appended at the end.
  /// </summary>
  internal static FSharpOption<Diagnostic> CrossSystemWorkDiagnostic(string[] sourceLines, List<HeaderSpan> systemHeaderSpans, ExpressionOrigin origin, SystemDecl sys, string reference, GuardExpressions.Token token, FSharpRef<string> sourceLanguageVersion, SystemDecl target, FSharpOption<string> explicitFlowOpt, string leaf) {
    FSharpOption<string> flowOpt = explicitFlowOpt != null ? explicitFlowOpt : TryFindFlowOfWork(target, leaf);
    string workPath = flowOpt != null ? string.Concat(flowOpt.Value, ".", leaf) : leaf;
    string insertionHint = CrossSystemRepairHint(sourceLines, systemHeaderSpans, sys.Name, target, leaf, explicitFlowOpt, reference, token.Line, token.Column);
    string whenClause;
    // The guard syntax in the message follows the source language version. "ds2/v1" gets the `==`
    // form and any other value gets the parenthesised `=` form.
    if (string.Equals(sourceLanguageVersion.contents, "ds2/v1")) {
      whenClause = $"when {target.Name}.{leaf}됨 == true";
    } else {
      whenClause = $"when ({target.Name}.{leaf}됨 = true)";
    }
    string message = $"다른 시스템 '{target.Name}' 의 Work '{leaf}' 는 가드에서 직접 읽을 수 없다. '{target.Name}' 에 'observe {leaf}됨 = {workPath};' 을 선언하고 이 가드를 '{whenClause}' 로 읽는다. 예: system {target.Name} {{ observe {leaf}됨 = {workPath}; ... }}  system {sys.Name} {{ work ... {{ {whenClause}; }} }}{insertionHint}";
    return dlo(origin, token, message, "'observe 이름 = 흐름.작업;' 은 그 Work 의 완료를 다른 시스템에 공개하고, 공개한 이름은 '<시스템>.이름' 으로 읽는다. 다른 시스템의 변수는 '<시스템>.variable.<이름>' 으로 읽는다.");
  }

  /// <summary>
  /// Expects `first` to name a system in rawSdf. With two segments after it, they are read as flow
  /// then work, and a diagnostic is produced only if the work exists. With one segment, a variable
  /// match takes priority over a work match. Empty `rest`, three or more segments, or unmatched
  /// names give null.
  /// </summary>
  internal static FSharpOption<Diagnostic> CrossSystemReferenceDiagnostic(string[] sourceLines, List<HeaderSpan> systemHeaderSpans, SdfDocument rawSdf, ExpressionOrigin origin, SystemDecl sys, string reference, GuardExpressions.Token token, string lineText, FSharpList<string> rest, string first, FSharpRef<string> sourceLanguageVersion, Unit unitVar) {
    SystemDecl target = TryFindSystem(rawSdf, first).Value;
    if (!rest.IsEmpty) {
      if (!rest.Tail.IsEmpty) {
        FSharpList<string> afterFlow = rest.Tail;
        if (afterFlow.Tail.IsEmpty && HasWork(target, afterFlow.Head)) {
          return CrossSystemWorkDiagnostic(sourceLines, systemHeaderSpans, origin, sys, reference, token, sourceLanguageVersion, target, FSharpOption<string>.Some(rest.Head), afterFlow.Head);
        }
      } else if (HasVariable(target, rest.Head)) {
        string name = rest.Head;
        // Rewrites `<system>.<name>` into `<system>.variable.<name>` at the token's column, and
        // the result feeds the repair sentence in the message.
        Tuple<string, string> repair = repairForToken(lineText, token.Column, string.Concat(first, ".", name), string.Concat(first, ".variable.", name));
        string replacement = repair.Item2;
        string original = repair.Item1;
        string message = $"'{name}' 은 시스템 '{first}' 의 변수다. 다른 시스템의 변수는 '{first}.variable.{name}' 로 읽는다. {repairSentence(token.Line, original, replacement)}";
        return dlo(origin, token, message, "'observe 이름 = 흐름.작업;' 은 그 Work 의 완료를 다른 시스템에 공개하고, 공개한 이름은 '<시스템>.이름' 으로 읽는다. 다른 시스템의 변수는 '<시스템>.variable.<이름>' 으로 읽는다.");
      } else if (HasWork(target, rest.Head)) {
        return CrossSystemWorkDiagnostic(sourceLines, systemHeaderSpans, origin, sys, reference, token, sourceLanguageVersion, target, null, rest.Head);
      }
    }
    return null;
  }

}
}
