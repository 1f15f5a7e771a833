/*
 * Works out how a work's guard expression behaves before execution, and answers which references a
 * guard text mentions. describeWorkGuard compiles the guard against the work's scope and collects
 * its distinct dynamic references. It then reports a static value, a starting value evaluated
 * against the token-initial bindings, and one description per reference. dec walks a compiled
 * scalar expression and throws through deb on anything outside the bool/int32 subset, while ded
 * and guardExprRefs pull reference texts out of a parsed guard for the two token checks. The
 * nested sealed FSharpFunc subclasses hold captured values as fields and serve as formatting
 * curriers, projections and IrWork predicates matching works by scope, system and API declaration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.Core;
using static Melronor.Core.GuardExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Ir
{
  public static partial class ClosedInitialGuard
  {
    /// <summary>
    /// Returns None only when no expression is given; otherwise Some of (static value, starting
    /// value, reference descriptions), where either value may be None when it cannot be determined.
    /// </summary>
    public static FSharpOption<Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>> 
      describeWorkGuard(ControlProjectIr ir, IrWork work, FSharpOption<string> expression)
    {
      // An F# None option arrives as null here, so a work without a guard yields None rather than
      // Some of empty parts.
      if (expression == null) return null;
      var guardExpr = expression.Value;
      var env0 = environment(ir);
      FSharpList<string> dynamicRefs;
      // A compile failure is not reported; it only leaves the reference list empty, so the
      // descriptions come back empty while the static and starting values are still computed from
      // workProgram.
      var sr = TypedInput.compileExecutionGuard(ir.LanguageVersion, IrInputBindings.workScope(work), env0.GuardBindings, guardExpr);
      if (sr.IsOk) {
        var scalar = sr.ResultValue;
        // Distinct keeps the first occurrence of each reference, so a name used twice in the guard
        // is described once, in order of first appearance.
        dynamicRefs = ListModule.Distinct(dynamicReferences(scalar));
      } else {
        dynamicRefs = FSharpList<string>.Empty;
      }
      FSharpFunc<string, Tuple<string, string, string>> closedInitial = new DescribeName(env0);
      FSharpOption<bool> staticValue;
      var wprog = workProgram(env0, work, true, expression);
      // staticValue is set only when workProgram succeeds and folds to a constant; a dynamic guard
      // leaves it None.
      if (wprog.IsOk && wprog.ResultValue is GuardProgram.StaticGuard sg)
        staticValue = FSharpOption<bool>.Some(sg.item);
      else
        staticValue = null;
      FSharpOption<bool> initialValue;
      // A failed workProgram leaves both values None, yet the method still returns Some with
      // whatever descriptions were collected.
      if (!wprog.IsOk) {
        initialValue = null;
      } else if (wprog.ResultValue is GuardProgram.DynamicGuard dynGuard) {
        // The starting value is only evaluated when every dynamic reference passes the IsNotTokenFieldRef.Instance
        // check; if any one fails, the starting value stays None instead of being guessed.
        if (!ListModule.ForAll(IsNotTokenFieldRef.Instance, dynGuard._references)) {
          initialValue = null;
        } else {
          // Evaluation uses the environment's token-initial bindings together with Never.Instance;
          // an evaluation error turns into None rather than an exception.
          var r = evaluateProgram(env0, Never.Instance, env0.GuardTokenInitial, wprog.ResultValue);
          initialValue = r.IsOk ? FSharpOption<bool>.Some(r.ResultValue) : null;
        }
      } else {
        // For a static guard the starting value equals the folded constant, so both tuple slots
        // carry the same bool.
        initialValue = FSharpOption<bool>.Some(((GuardProgram.StaticGuard)wprog.ResultValue).item);
      }
      var results = ListModule.Map(closedInitial, dynamicRefs);
      return FSharpOption<Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>>.Some(
        new Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>(
          staticValue,
          initialValue,
          results));
    }

    /// <summary>
    /// Always throws, so it never returns a T; the generic return type lets callers use it where a
    /// value is expected. The message puts the reference in brackets before the detail, and %% in
    /// the format yields a literal percent sign.
    /// </summary>
    internal static T deb<T>(string reference, string detail) {
      var fmt = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<
            FSharpFunc<string, FSharpFunc<string, string>>>(
              new Microsoft.FSharp.Core.PrintfFormat<
                FSharpFunc<string, FSharpFunc<string, string>>,
                Unit, string, string,
                Tuple<string, string>>(
                  "GUARD-E422_UNSUPPORTED_OR_UNMEASURED: GUARD_EXPRESSION_UNSUPPORTED [%s] %s; the finite verification targets evaluate NOT/AND/OR, comparisons and int32 +, -, %% over bool and int32 operands."));
      // xe curries the two-argument formatter so InvokeFast can supply reference and detail; the
      // exception also carries the reference and an empty string.
      throw new GuardInputUnavailableException(FSharpFunc<string, string>.InvokeFast(new xe(fmt), reference, detail), reference, "");
    }
    /// <summary>
    /// Checks that a compiled scalar expression stays within bool/int32 literals, bound bool or int
    /// references, "not" and the listed binary operators, throwing on the first violation. Unary
    /// operands and right operands are handled by reassigning _arg1 and continuing, so only left
    /// operands recurse.
    /// </summary>
    internal static void dec(string reference, ScalarExpression _arg1) {
      for (;;) switch (_arg1.Tag) {
        // Tag 1 is an unbound reference, which is always rejected with its name.
        case 1: { var name = ((ScalarExpression.ScalarReference)_arg1).item;
                  deb<Unit>(reference, Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<
                    FSharpFunc<string, string>>(
                      new Microsoft.FSharp.Core.PrintfFormat<
                        FSharpFunc<string, string>, Unit, string, string, string>(
                          "%s is unbound")).Invoke(name));
                  return; }
        // A bound reference passes only when its kind is BooleanKind or IntegerKind; any other
        // kind is reported with the reference name and its type name.
        case 2: { var _arg3=(ScalarExpression.ScalarBoundReference)_arg1;
          var kind = _arg3.item2;
          if (kind.Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer) ||
              kind.Equals(ScalarKind.IntegerKind, LanguagePrimitives.GenericEqualityComparer))
            return;
          var hasType = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<
                       FSharpFunc<string, FSharpFunc<string, string>>>(
                         new Microsoft.FSharp.Core.PrintfFormat<
                           FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(
                             "%s has type %s"));
          deb<Unit>(reference, FSharpFunc<string, string>.InvokeFast(new xe(hasType), _arg3.item1, typeNameOf(FSharpOption<ScalarKind>.Some(kind))));
          return; }
        case 3: { var _arg4=(ScalarExpression.ScalarUnary)_arg1;
                  // Only the exact ordinal text "not" is accepted, so "NOT" or "-" as a unary
                  // operator is rejected.
                  if (!string.Equals(_arg4.item1, "not")) {
                    deb<Unit>(reference, Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<
                      FSharpFunc<string, string>>(
                        new Microsoft.FSharp.Core.PrintfFormat<
                          FSharpFunc<string, string>, Unit, string, string, string>(
                            "unary operator %s")).Invoke(_arg4.item1));
                    return;
                  }
                  _arg1=_arg4.item2; continue; }
        case 4: { var _arg5=(ScalarExpression.ScalarBinary)_arg1;
                  // Only the operator text is checked here, not whether operand types suit it;
                  // "and" over two int32 operands passes this check.
                  switch (_arg5.item1) { case "and": case "or": case "==": case "!=":
                    case "<": case "<=": case ">": case ">=": case "+": case "-": case "%":
                      break;
                    default: deb<Unit>(reference, Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<
                         FSharpFunc<string, string>>(
                           new Microsoft.FSharp.Core.PrintfFormat<
                             FSharpFunc<string, string>, Unit, string, string, string>(
                               "operator %s")).Invoke(_arg5.item1));
                      return; }
                  // Example: for `a and (b < 3)` the left operand `a` is checked by recursion,
                  // then the loop moves on to `b < 3` and checks `b` and `3` the same way.
                  dec(reference, _arg5.item2);
                  _arg1 = _arg5.item3; continue; }
        case 0:
        // Tag 0 and any unrecognised tag are treated as a literal; literal tags 0 and 1 pass, and
        // any other literal is reported using its JSON text.
        default: { var _arg2=(ScalarExpression.ScalarLiteral)_arg1;
          switch (_arg2.item.Tag) {
            case 0: case 1: return;
            default: var literal = _arg2.item;
                     deb<Unit>(reference, Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<
                       FSharpFunc<string, string>>(
                         new Microsoft.FSharp.Core.PrintfFormat<
                           FSharpFunc<string, string>, Unit, string, string, string>(
                             "literal %s is not bool or int32")).Invoke(scalarJson(literal)));
                     return; } } }
    }
    /// <summary>
    /// Appends every reference text in the parsed guard to refs, left operand before right, keeping
    /// duplicates. Tag 0 and unrecognised tags add nothing.
    /// </summary>
    internal static void ded(List<string> refs, Expr _arg1) {
      for (;;) { switch (_arg1.Tag) { case 0: return;
        case 1: { refs.Add(referenceText(((Expr.Ref)_arg1).Item)); return; }
        case 2: { var inner = ((Expr.Unary)_arg1).Item3; _arg1 = inner; continue; }
        // Binary recurses into Item3 and iterates on Item4, so deep right-leaning chains do not
        // grow the stack.
        case 3: { var _arg4=(Expr.Binary)_arg1; ded(refs, _arg4.Item3); _arg1 = _arg4.Item4; continue; }
        // Range visits Item2, then Item3, then continues with Item4, keeping textual order.
        case 4: { var _arg2=(Expr.Range)_arg1; ded(refs, _arg2.Item2); ded(refs, _arg2.Item3); _arg1 = _arg2.Item4; continue; }
        // Set visits Item2 and then each element of Item3 in order before stopping.
        case 5: { var _arg3=(Expr.Set)_arg1; ded(refs, _arg3.Item2); foreach (var e in _arg3.Item3) ded(refs, e); return; }
        case 6: { var inner = ((Expr.Edge)_arg1).Item3; _arg1 = inner; continue; }
        default: return; }; }
    }
    /// <summary>
    /// Tries the preferred dialect first and falls back to the other one, so a v1 text passed with
    /// isV1 false still yields its references. When neither dialect parses, the result is an empty
    /// list instead of an error.
    /// </summary>
    internal static FSharpList<string> guardExprRefs(bool isV1, string exprText) {
      Expr expr;
      { var _scrut = Melronor.Core.GuardExpressions.parse(isV1, exprText);
        if (_scrut.IsOk) expr = _scrut.ResultValue.Expression;
        else { var _scrut2 = Melronor.Core.GuardExpressions.parse(!isV1, exprText);
          expr = _scrut2.IsOk ? _scrut2.ResultValue.Expression : null; } }
      if (expr == null) return FSharpList<string>.Empty;
      var refs = new List<string>();
      ded(refs, expr);
      return SeqModule.ToList(refs);
    }
    /// <summary>
    /// The substring check is case-insensitive, so "Token.Count" passes it and goes on to a full
    /// parse. Empty, whitespace-only or token-free text returns false without parsing.
    /// </summary>
    public static bool exprReferencesAnyTokenSyntax(bool isV1, string exprText) {
      if (string.IsNullOrWhiteSpace(exprText) || exprText.IndexOf("token.", StringComparison.OrdinalIgnoreCase) < 0) return false;
      return ListModule.Exists(IsTokenNameIgnoreCase.Instance, guardExprRefs(isV1, exprText));
    }
    /// <summary>
    /// Unlike exprReferencesAnyTokenSyntax, both the prefilter and IsTokenName are case-sensitive.
    /// A match counts only when the environment has at least one guard product field; TailOrNull is
    /// null only for an empty F# list.
    /// </summary>
    public static bool exprReferencesBoundToken(ControlProjectIr ir, string exprText) {
      if (string.IsNullOrWhiteSpace(exprText) || exprText.IndexOf("token.", StringComparison.Ordinal) < 0) return false;
      // Only the exact text "ds2/v1" makes v1 the first dialect tried; guardExprRefs falls back to
      // the other dialect either way.
      var isV1 = string.Equals(ir.LanguageVersion, "ds2/v1");
      if (!ListModule.Exists(IsTokenName.Instance, guardExprRefs(isV1, exprText))) return false;
      return !(environment(ir).GuardProductFields.TailOrNull == null);
    }

    [Serializable]
    internal sealed class xd : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;
      [DebuggerNonUserCode]
      internal xd(FSharpFunc<string, string> clo2) { this.clo2 = clo2; }
      public override string Invoke(string arg20) => clo2.Invoke(arg20);
    }
    [Serializable]
    internal sealed class xe : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;
      [DebuggerNonUserCode]
      internal xe(FSharpFunc<string, FSharpFunc<string, string>> clo1) { this.clo1 = clo1; }
      public override FSharpFunc<string, string> Invoke(string arg10) {
        var clo2 = clo1.Invoke(arg10);
        return new xd(clo2);
      }
    }
    [Serializable]
    internal sealed class xf : FSharpFunc<Segment, string> {
      [DebuggerNonUserCode]
      internal xf() { }
      public override string Invoke(Segment segment) {
        return Melronor.Core.GuardExpressions.segmentCanonicalText(segment);
      }
      internal static readonly xf dee = new xf();
    }
    [Serializable]
    internal sealed class xg : FSharpFunc<IrWork, bool> {
      public IrScopedObserve observe;
      [DebuggerNonUserCode]
      internal xg(IrScopedObserve observe) { this.observe = observe; }
      public override bool Invoke(IrWork a) {
        IrWork irWork = a;
        if (string.Equals(irWork.SystemInstanceId, observe.SystemName)) {
          return !string.Equals(irWork.SystemName, observe.SystemName);
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class xh : FSharpFunc<IrWork, bool> {
      public IrScopedObserve observe;
      public FSharpList<string> segTexts;
      public string reference;
      public bool isInstanceScope;
      public string qualified;
      public string projectQualified;
      [DebuggerNonUserCode]
      internal xh(IrScopedObserve observe, FSharpList<string> segTexts, string reference, bool isInstanceScope, string qualified, string projectQualified) {
        this.observe = observe;
        this.segTexts = segTexts;
        this.reference = reference;
        this.isInstanceScope = isInstanceScope;
        this.qualified = qualified;
        this.projectQualified = projectQualified;
      }
      public override bool Invoke(IrWork b) {
        IrWork instanceWork = b;
        string text = ClosedInitialGuard.localSourceName(instanceWork);
        if (ClosedInitialGuard.scopeMatches(observe, isInstanceScope, instanceWork)) {
          return ClosedInitialGuard.workMatchesReference(segTexts, reference, qualified, projectQualified, instanceWork, text, null);
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class xi : FSharpFunc<IrWork, string> {
      [DebuggerNonUserCode]
      internal xi() { }
      public override string Invoke(IrWork irWork) {
        return irWork.Id;
      }
      internal static readonly xi def = new xi();
    }
    [Serializable]
    internal sealed class xj : FSharpFunc<IrWork, bool> {
      public IrScopedObserve observe;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool isInstanceScope;
      public FSharpOption<string> sysOpt;
      public ApiDecl api;
      public string apiShort;
      [DebuggerNonUserCode]
      internal xj(IrScopedObserve observe, bool isInstanceScope, FSharpOption<string> sysOpt, ApiDecl api, string apiShort) {
        this.observe = observe;
        this.isInstanceScope = isInstanceScope;
        this.sysOpt = sysOpt;
        this.api = api;
        this.apiShort = apiShort;
      }
      public override bool Invoke(IrWork a) {
        IrWork irWork = a;
        string text = ClosedInitialGuard.localSourceName(irWork);
        if (ClosedInitialGuard.scopeMatches(observe, isInstanceScope, irWork)) {
          // None for sysOpt accepts every system; Some requires an exact SystemName match.
          bool flag = sysOpt == null || string.Equals(irWork.SystemName, sysOpt.Value);
          if (flag && irWork.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal)) {
            // Example: with api.Name "Start", apiShort "Start" and observe.SystemName "Obs", a
            // work with Id "Obs.Start" matches through the last comparison even when its source
            // names differ.
            return string.Equals(irWork.SourceName, api.Name) || string.Equals(irWork.SourceName, apiShort) ||
                   string.Equals(text, api.Name) || string.Equals(text, apiShort) ||
                   string.Equals(irWork.Id, api.Name) ||
                   string.Equals(irWork.Id, observe.SystemName + "." + api.Name);
          }
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class xk : FSharpFunc<Tuple<FSharpOption<string>, ApiDecl>, FSharpList<IrWork>> {
      public ControlProjectIr ir;
      public IrScopedObserve observe;
      public string reference;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool isInstanceScope;
      public string qualified;
      public string projectQualified;
      [DebuggerNonUserCode]
      internal xk(ControlProjectIr ir, IrScopedObserve observe, string reference, bool isInstanceScope, string qualified, string projectQualified) {
        this.ir = ir;
        this.observe = observe;
        this.reference = reference;
        this.isInstanceScope = isInstanceScope;
        this.qualified = qualified;
        this.projectQualified = projectQualified;
      }
      public override FSharpList<IrWork> Invoke(Tuple<FSharpOption<string>, ApiDecl> tupledArg2) {
        Tuple<FSharpOption<string>, ApiDecl> tuple = tupledArg2;
        FSharpOption<string> item = tuple.Item1;
        ApiDecl item2 = tuple.Item2;
        if (ClosedInitialGuard.referenceMatches(reference, qualified, projectQualified, item2.CommandRef) ||
            ClosedInitialGuard.referenceMatches(reference, qualified, projectQualified, item2.ShortcutRef) ||
            ClosedInitialGuard.referenceMatches(reference, qualified, projectQualified, item2.StatusExprOpt)) {
          // The short API name is the text after the last dot: "Pump.Start" gives "Start", and
          // "Start" with no dot stays "Start".
          int num = item2.Name.LastIndexOf('.');
          string arg;
          if (num >= 0) {
            arg = item2.Name.Substring(num + 1);
          } else {
            arg = item2.Name;
          }
          return ListModule.Filter(new xj(observe, isInstanceScope, item, item2, arg), ir.Works);
        }
        return FSharpList<IrWork>.Empty;
      }
    }
    [Serializable]
    internal sealed class xl : FSharpFunc<Tuple<string, ApiDecl>, Tuple<FSharpOption<string>, ApiDecl>> {
      [DebuggerNonUserCode]
      internal xl() { }
      public override Tuple<FSharpOption<string>, ApiDecl> Invoke(Tuple<string, ApiDecl> tupledArg1) {
        string item = tupledArg1.Item1;
        ApiDecl item2 = tupledArg1.Item2;
        return new Tuple<FSharpOption<string>, ApiDecl>(FSharpOption<string>.Some(item), item2);
      }
      internal static readonly xl deg = new xl();
    }
    [Serializable]
    internal sealed class xm : FSharpFunc<ApiDecl, Tuple<FSharpOption<string>, ApiDecl>> {
      [DebuggerNonUserCode]
      internal xm() { }
      public override Tuple<FSharpOption<string>, ApiDecl> Invoke(ApiDecl a) {
        ApiDecl irApi = a;
        return new Tuple<FSharpOption<string>, ApiDecl>((FSharpOption<string>)null, irApi);
      }
      internal static readonly xm deh = new xm();
    }
    [Serializable]
    internal sealed class xn : FSharpFunc<IrWork, bool> {
      public string reference;
      public string projectQualified;
      public string targetSys;
      public FSharpList<string> restSegs;
      public string rest;
      [DebuggerNonUserCode]
      internal xn(string reference, string projectQualified, string targetSys, FSharpList<string> restSegs, string rest) {
        this.reference = reference;
        this.projectQualified = projectQualified;
        this.targetSys = targetSys;
        this.restSegs = restSegs;
        this.rest = rest;
      }
      public override bool Invoke(IrWork b) {
        IrWork irWork = b;
        string text = ClosedInitialGuard.localSourceName(irWork);
        if (string.Equals(irWork.SystemName, targetSys) || string.Equals(irWork.SystemInstanceId, targetSys)) {
          return ClosedInitialGuard.workMatchesRest(reference, projectQualified, restSegs, rest, irWork, text, null);
        }
        return false;
      }
    }
  }
}
