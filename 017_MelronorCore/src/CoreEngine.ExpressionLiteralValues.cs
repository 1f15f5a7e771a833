/*
 * Resolves the target of a Call reference against the source-context table, and converts
 * guard-expression problems and literal operands into diagnostics and constant values.
 * resolveCallReferenceInternal looks up the document's context, then, only when both an owner Work
 * UID and a call ordinal are given, uses dbt to check that the reference still matches the
 * compiler's recorded Call binding. The resulting raw text, coordinates and named arguments go to
 * dbv. dbu settles whether a dotted reference names another System or a local Flow, and the
 * expression helpers map problem kinds to codes and fix hints and read optionally signed numeric
 * literals. Errors are carried as (code, message, flag) tuples, with the flag true for every
 * CALL-E422_UNSUPPORTED error and false for every DS2 error built here.
 */
namespace Melronor.Core;

using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using global::Melronor.Core;

public static partial class CoreEngine  {
  /// <summary>
  /// Rebuilds the binding base for one Call: the ordinal must select exactly one binding on the
  /// origin's source Work, and the reference must resolve through dbr to the same part list as that
  /// binding's TargetRef. On success it returns the origin's System coordinates and named bindings,
  /// the binding's TargetRef (not the passed reference) as the text to resolve, and a flag that is
  /// true when either the System or the Work coordinate list is non-empty. An error from resolving
  /// TargetRef is passed through unchanged.
  /// </summary>
  internal static FSharpResult<Tuple<FSharpList<int>, FSharpMap<string, int>, string, bool>, Tuple<string, string, bool>>
    dbt(string reference, int index, WorkInstanceOrigin origin, FSharpRef<SdfSourceContext> ctx, Microsoft.FSharp.Core.Unit unitVar)  {
    FSharpList<CallBindingDecl> dr = ListModule.Filter<CallBindingDecl>(new AuthoringEngine.BindingAtIndex(index), origin.SourceWork.CallBindings);
    // An F# list has a null tail only when empty, so a non-null tail whose own tail is null means
    // exactly one binding; zero or several both fall to the provenance error.
    if (dr.TailOrNull is FSharpList<CallBindingDecl> s2 && s2.TailOrNull is null) {
      CallBindingDecl call = dr.HeadOrDefault;
      FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>> dt = dbr(ctx, origin.SystemName, origin.FlowName, call.TargetRef, origin.Bindings);
      if (dt.IsError) {
        return FSharpResult<Tuple<FSharpList<int>, FSharpMap<string, int>, string, bool>, Tuple<string, string, bool>>.NewError(dt.ErrorValue);
      } else {
        FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>> target = dt.ResultValue;
        FSharpResult<FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>, Tuple<string, string, bool>> du = dbr(ctx, origin.SystemName, origin.FlowName, reference, origin.Bindings);
        // Both the ok-ness and the structural equality of the two resolved part lists are needed:
        // a reference that fails to resolve, or that resolves to different names or selectors, is
        // rejected rather than guessed.
        if (du.IsOk && du.ResultValue.Equals(target)) {
          FSharpList<int> coordinates = origin.SystemCoordinates;
          FSharpMap<string, int> namedArguments = origin.Bindings;
          string callBindingUid = call.TargetRef;
          bool indexedBinding = origin.SystemCoordinates.TailOrNull is not null || origin.WorkCoordinates.TailOrNull is not null;
          return FSharpResult<Tuple<FSharpList<int>, FSharpMap<string, int>, string, bool>, Tuple<string, string, bool>>
            .NewOk(new(coordinates, namedArguments, callBindingUid, indexedBinding));
        } else {
          return FSharpResult<Tuple<FSharpList<int>, FSharpMap<string, int>, string, bool>, Tuple<string, string, bool>>
            .NewError(new("CALL-E422_UNSUPPORTED", "Existing expansion changed non-selector reference text; no quoted-name target is guessed", true));
        }
      }
    } else {
      return FSharpResult<Tuple<FSharpList<int>, FSharpMap<string, int>, string, bool>, Tuple<string, string, bool>>
        .NewError(new("CALL-E422_UNSUPPORTED", "Call ordinal has no unique compiler declaration provenance", true));
    }
  }

  /// <summary>
  /// Decides whether a reference whose first part matched a local Flow (localFlowMatch) instead, or
  /// also, names a member of the target System, then checks the first part's selector against the
  /// target's dimensions. parts must be non-empty, since its Tail is read directly. On success it
  /// returns the System, its resolved coordinates and the remaining parts with the System part
  /// removed.
  /// </summary>
  internal static FSharpResult<Tuple<SystemDecl, FSharpList<int>, FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>>, Tuple<string, string, bool>>
    dbu(string sys,
    FSharpList<int> sysCoords,
    string raw,
    FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>> parts,
    SystemDecl owner,
    bool localFlowMatch,
    SystemDecl target,
    Microsoft.FSharp.Core.Unit unitVar)  {
    bool qualifiesSystem;
    string member;
    FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>> tail = parts.Tail;
    // The System reading applies only when parts has exactly two entries and the second has no
    // selector and names one of the target's APIs, e.g. 'Clamp.Open' with an API named Open.
    if (tail.TailOrNull is not null && tail.HeadOrDefault.Item2 is null && tail.TailOrNull.TailOrNull is null) {
      member = tail.HeadOrDefault.Item1;
      qualifiesSystem = ListModule.Exists<ApiDecl>(new CoreEngine.ApiNameEquals(member), target.Apis);
    } else {
      qualifiesSystem = false;
    }
    tail = parts.Tail;
    bool qualifiesFlow;
    // The Flow reading also needs exactly two parts, but the second may carry a selector, and it
    // must name one of the target's Works.
    if (tail.TailOrNull is not null && tail.TailOrNull.TailOrNull is null) {
      member = tail.HeadOrDefault.Item1;
      qualifiesFlow = ListModule.Exists<WorkDecl>(new CoreEngine.WorkNamed(member), target.Works);
    } else {
      qualifiesFlow = false;
    }
    if (localFlowMatch) {
      // && binds tighter than ||, so this is an API match, or a Work match on a System other than
      // the caller's; either way both readings stand and DS2-E010 is raised.
      if (qualifiesSystem || (!string.Equals(target.Name, sys)) && qualifiesFlow) {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string, string>>("Ambiguous reference '%s': matches both System '%s' and local Flow '%s'"));
        string message = FSharpFunc<string, string>.InvokeFast<string, string>(format, raw, target.Name, parts.Head.Item1);
        return FSharpResult<Tuple<SystemDecl, FSharpList<int>, FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>>, Tuple<string, string, bool>>
          .NewError(new Tuple<string, string, bool>("DS2-E010", message, false));
      } else if (!qualifiesSystem && !qualifiesFlow) {
        // With neither reading, the local Flow interpretation is kept, with the caller's owner
        // System, its coordinates and the full part list.
        return FSharpResult<Tuple<SystemDecl, FSharpList<int>, FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>>, Tuple<string, string, bool>>
          .NewOk(new(owner, sysCoords, parts));
      }
    }
    // Only a reference to the caller's own System inherits the caller's coordinates as a base; any
    // other System starts from an empty base for dbs.
    FSharpList<int> qualifiedBase = string.Equals(target.Name, sys) ? sysCoords : FSharpList<int>.Empty;
    FSharpResult<FSharpList<int>, Tuple<string, string, bool>> du = dbs(target.Name, target.Dimensions, parts.Head.Item2, qualifiedBase);
    // Written coordinates that name no instance (systemInstancePrefix), as 'Clamp[01]', are out of
    // bounds as 0 is.
    if (du.IsOk && System.Text.RegularExpressions.Regex.IsMatch(raw, "^" + System.Text.RegularExpressions.Regex.Escape(target.Name) + "\\[[0-9,]+\\]\\.") && string.Equals(systemInstancePrefix(target, raw), target.Name)) {
      du = FSharpResult<FSharpList<int>, Tuple<string, string, bool>>.NewError(new("DS2-E014", String.Concat("Selector is outside declared bounds: ", target.Name), false));
    }
    if (du.IsError) {
      return FSharpResult<Tuple<SystemDecl, FSharpList<int>, FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>>, Tuple<string, string, bool>>
        .NewError(du.ErrorValue);
    } else {
      // parts.Tail drops the System segment, so later steps see only the member path inside the
      // resolved System.
      FSharpList<int> systemCoordinates = du.ResultValue;
      return FSharpResult<Tuple<SystemDecl, FSharpList<int>, FSharpList<Tuple<string, FSharpOption<FSharpList<int>>>>>, Tuple<string, string, bool>>
        .NewOk(new(target, systemCoordinates, parts.Tail));
    }
  }

  /// <summary>
  /// Entry point for Call resolution. It returns the System, optional Flow, Work, owner UID,
  /// subpath and diagnostics, or the first error met along the way. When ownerUid or callIndex is
  /// None, the reference is resolved as written, with no coordinates, no named arguments and the
  /// indexed flag off.
  /// </summary>
  internal static FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
    resolveCallReferenceInternal(SdfDocument sdf,
    string callerSystem,
    FSharpOption<string> callerFlow,
    bool apiCommand,
    string reference,
    FSharpOption<string> ownerUid,
    FSharpOption<int> callIndex)  {
    FSharpRef<SdfSourceContext> ctx = new(null);
    // Provenance lives only in the context table keyed by this document; a document missing from
    // the table cannot rebuild quoted-name boundaries, so rvelteria stops here.
    if (!(sdfContextTable.TryGetValue(sdf, out SdfSourceContext context))) {
      return FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
        .NewError(new("CALL-E422_UNSUPPORTED", "Call binding requires compiler source-reference provenance; flattened or copied SDF cannot reconstruct quoted QName boundaries", true));
    } else {
      ctx.contents = context;
      FSharpResult<Tuple<FSharpList<int>, FSharpMap<string, int>, string, bool>, Tuple<string, string, bool>> base0Result;
      // F# None is null, so both options must be Some before the expansion origin is consulted.
      if (ownerUid != null && callIndex != null) {
        string ownerWorkUid = ownerUid.Value;
        int callOrdinal = callIndex.Value;
        FSharpList<WorkInstanceOrigin> source = ListModule.Filter<WorkInstanceOrigin>(new CoreEngine.ov(ownerWorkUid), ctx.contents.WorkInstances);
        // The owner UID must match exactly one Work instance, and that instance's System and Flow
        // must equal the caller's; otherwise the binding is refused and dbt is not run.
        if (source.TailOrNull is FSharpList<WorkInstanceOrigin> rest && rest.TailOrNull is null && string.Equals(source.HeadOrDefault.SystemName, callerSystem) && object.Equals(source.HeadOrDefault.FlowName, callerFlow)) {
          WorkInstanceOrigin callerOrigin = source.HeadOrDefault;
          base0Result = dbt(reference, callOrdinal, callerOrigin, ctx, null);
        } else {
          base0Result = FSharpResult<Tuple<FSharpList<int>, FSharpMap<string, int>, string, bool>, Tuple<string, string, bool>>
            .NewError(new("CALL-E422_UNSUPPORTED", "Caller Work UID has no unique compiler expansion provenance", true));
        }
      } else {
        base0Result = FSharpResult<Tuple<FSharpList<int>, FSharpMap<string, int>, string, bool>, Tuple<string, string, bool>>
          .NewOk(new(FSharpList<int>.Empty, MapModule.Empty<string, int>(), reference, false));
      }
      if (base0Result.IsError) {
        return FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
          .NewError(base0Result.ErrorValue);
      } else {
        string raw = base0Result.ResultValue.Item3;
        bool inheritedTestProfile = base0Result.ResultValue.Item4;
        FSharpMap<string, int> namedArguments = base0Result.ResultValue.Item2;
        FSharpList<int> sourceCoordinates = base0Result.ResultValue.Item1;
        // The raw text here is the binding's TargetRef when dbt ran, so the resolved target is the
        // one the compiler recorded. dbv starts with an empty set of (System, coordinates, text)
        // triples.
        FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>> du = dbv(sdf, ctx, callerSystem, sourceCoordinates, callerFlow, apiCommand, raw, namedArguments, SetModule.Empty<Tuple<string, FSharpList<int>, string>>());
        if (du.IsError) {
          return FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
            .NewError(du.ErrorValue);
        } else {
          Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>> t = du.ResultValue;
          SystemDecl systemDecl = t.Item1;
          FSharpOption<FlowDecl> flow = t.Item2;
          WorkDecl work = t.Item3;
          FSharpOption<string> ownerUid2 = t.Item4;
          FSharpOption<string> subpath = t.Item5;
          FSharpList<string> diagnostics = t.Item6;
          // When the base came from an indexed origin, the static-only note is prepended. Distinct
          // keeps it from appearing twice if dbv already reported it, and it keeps first
          // occurrences, so the note stays at the head.
          FSharpList<string> resultDiagnostics = inheritedTestProfile ? ListModule.Distinct<string>(FSharpList<string>.Cons("Indexed Call binding is static-only; instance execution ownership/arbitration is not accepted", diagnostics)) : diagnostics;
          return FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>>
            .NewOk(new(systemDecl, flow, work, ownerUid2, subpath, resultDiagnostics));
        }
      }
    }
  }

  /// <summary>
  /// Only the pair of the ds2/v2 profile and DS2-E001 gets the inline template hint; every other
  /// code, and DS2-E001 under any other profile, falls back to defaultFixHintFor.
  /// </summary>
  [CompilationArgumentCounts(new int[]{ 1, 1 })]
  internal static string expressionFixHint(string languageVersion, string code)  {
    if (string.Equals(languageVersion, "ds2/v2") && (string.Equals(code, "DS2-E001"))) {
      return "Keep the 'ds2 v2;' source profile. Use a BOOL expression in 'when (condition);' or 'while (condition);', with ST operators '=', '<>', AND, OR, NOT and MOD. Expression functions/FB calls, including rise(), fall() and prev(), are excluded; reference a declared BOOL input pulse for an edge. Minimal valid template: ds2 v2; project MinimalLine { active Main; system Main { flow MainFlow { work Step1 { when (true); duration 20ms; } } } }";
    } else {
      return defaultFixHintFor(code);
    }
  }

  /// <summary>
  /// Builds an error Diagnostic for a guard-expression problem at its token span. The problem kind
  /// picks the code and rule, the message text splits some kinds further, and the fix hint follows
  /// the code.
  /// </summary>
  [CompilationArgumentCounts(new int[]{ 1, 1, 1 })]
  internal static Diagnostic expressionDiagnosticFor(string languageVersion, string path, GuardExpressions.Problem problem)  {
    string code;
    string rule;
    {
      string message;
      // Tag 1 yields DS2-E009/E103 if the message mentions Float32, else DS2-E020/E101. Tag 3
      // always yields DS2-E009/E103. Tag 2 yields DS2-E010 for ambiguity wording, else DS2-E005,
      // both under rule DS2-E201. Any other tag yields DS2-E001 for both.
      switch (problem.Kind.Tag) {
        case 1: {
          if (problem.Message.Contains("Float32")) {
            code = "DS2-E009";
            rule = "DS2-E103";
          } else {
            code = "DS2-E020";
            rule = "DS2-E101";
          }
          break;
        }
        case 3: {
          code = "DS2-E009";
          rule = "DS2-E103";
          break;
        }
        case 2: {
          if (problem.Message.StartsWith("Ambiguous", StringComparison.Ordinal) || problem.Message.Contains("is ambiguous", StringComparison.Ordinal)) {
            code = "DS2-E010";
            rule = "DS2-E201";
          } else {
            code = "DS2-E005";
            rule = "DS2-E201";
          }
          break;
        }
        default: {
          code= "DS2-E001";
           rule= "DS2-E001";
          break;
        }
      }
      // DS2-E010 is only reached through the same ambiguity wording, so in practice every E010
      // gets the rename hint and never reaches expressionFixHint.
      if (string.Equals(code, "DS2-E010") && (problem.Message.StartsWith("Ambiguous", StringComparison.Ordinal) || problem.Message.Contains("is ambiguous", StringComparison.Ordinal))) {
        message = "Rename the colliding local Flow or System (or qualify the reference with an unambiguous owner scope) so '<Name>.<Member>' matches only one declaration.";
      } else {
        message = expressionFixHint(languageVersion, code);
      }
      string fixHint = message;
      return new Diagnostic(code, rule, "error", path, problem.Token.Line, problem.Token.Column, problem.Token.EndLine, problem.Token.EndColumn, problem.Message, fixHint);
    }
  }

  /// <summary>
  /// Reads an integer constant from a bare literal or from one unary + or - applied directly to a
  /// literal, e.g. -5 parsed as Unary("-", Literal 5) gives Some(-5). Reals, other values, nested
  /// signs such as --5, and any other expression give None.
  /// </summary>
  internal static FSharpOption<long> dbw(GuardExpressions.Expr expr)  {
    if (expr is GuardExpressions.Expr.Literal literal) {
      if (literal.item2 is GuardExpressions.Value.Integer integer) {
        return FSharpOption<long>.Some(integer.item);
      } else {
        return null;
      }
    } else {
      // The operand must itself be a Literal; a sign over a parenthesised or signed sub-expression
      // is not folded.
      if (expr is GuardExpressions.Expr.Unary unary) {
        if (string.Equals(unary.item2, "+") && unary.item3 is GuardExpressions.Expr.Literal positiveOperand) {
          if (positiveOperand.item2 is GuardExpressions.Value.Integer positive) {
            return FSharpOption<long>.Some(positive.item);
          }
        } else if (string.Equals(unary.item2, "-") && unary.item3 is GuardExpressions.Expr.Literal negativeOperand && negativeOperand.item2 is GuardExpressions.Value.Integer negative) {
          return FSharpOption<long>.Some(-negative.item);
        }
      }
      return null;
    }
  }

  /// <summary>
  /// Same shape as dbw, but accepts only Real literals, so +2.5 gives Some(2.5), -2.5 gives
  /// Some(-2.5), and an integer literal such as 3 gives None.
  /// </summary>
  internal static FSharpOption<float> dbx(GuardExpressions.Expr expr)  {
    if (expr is GuardExpressions.Expr.Literal literal) {
      if (literal.item2 is GuardExpressions.Value.Real real) {
        return FSharpOption<float>.Some(real.item);
      } else {
        return null;
      }
    } else {
      if (expr is GuardExpressions.Expr.Unary unary) {
        if (string.Equals(unary.item2, "+") && unary.item3 is GuardExpressions.Expr.Literal positiveOperand) {
          if (positiveOperand.item2 is GuardExpressions.Value.Real positive) {
            return FSharpOption<float>.Some(positive.item);
          }
        } else if (string.Equals(unary.item2, "-") && unary.item3 is GuardExpressions.Expr.Literal negativeOperand && negativeOperand.item2 is GuardExpressions.Value.Real negative) {
          return FSharpOption<float>.Some(-negative.item);
        }
      }
      return null;
    }
  }

  /// <summary>
  /// Returns any bare literal Value unchanged, whatever its kind. Under a leading + or -, it
  /// accepts only Integer and Real, returning a new value that is negated for -, e.g. -3 gives
  /// Integer -3.
  /// </summary>
  internal static FSharpOption<GuardExpressions.Value> dby(GuardExpressions.Expr expr)  {
    if (expr is GuardExpressions.Expr.Literal literal) {
      return FSharpOption<GuardExpressions.Value>.Some(literal.item2);
    } else {
      // A signed literal of any other Value kind matches no switch case and falls through to None,
      // as does every non-literal operand.
      if (expr is GuardExpressions.Expr.Unary unary) {
        if (string.Equals(unary.item2, "+") && unary.item3 is GuardExpressions.Expr.Literal positiveOperand) {
          switch (positiveOperand.item2) {
            case GuardExpressions.Value.Integer integer: {
              return FSharpOption<GuardExpressions.Value>.Some(GuardExpressions.Value.NewInteger(integer.item));
            }
            case GuardExpressions.Value.Real real: {
              return FSharpOption<GuardExpressions.Value>.Some(GuardExpressions.Value.NewReal(real.item));
            }
          }
        } else if (string.Equals(unary.item2, "-") && unary.item3 is GuardExpressions.Expr.Literal negativeOperand) {
          switch (negativeOperand.item2) {
            case GuardExpressions.Value.Integer integer: {
              return FSharpOption<GuardExpressions.Value>.Some(GuardExpressions.Value.NewInteger(-integer.item));
            }
            case GuardExpressions.Value.Real real: {
              return FSharpOption<GuardExpressions.Value>.Some(GuardExpressions.Value.NewReal(-real.item));
            }
          }
        }
      }
      return null;
    }
  }
}
