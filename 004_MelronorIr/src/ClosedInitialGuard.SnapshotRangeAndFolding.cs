/*
 * Checks inputSnapshot entries and folds guard expressions. A snapshot name is resolved to exactly
 * one guard binding, then its value is checked for kind and for the min/max range parsed from the
 * variable's initializer attribute block. Guard expressions are folded bottom-up: bound references
 * go through classifyReference and become literals when a value is known, literal-only subtrees
 * are evaluated with an empty environment, and and/or are simplified by their identities.
 * resolveDynamicReference maps a name to a Work finish reference or a token field reference. When
 * it can do neither, it fails with an unmeasured-input diagnostic built by describeUnmeasured.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class ClosedInitialGuard
{
  [CompilationArgumentCounts(new int[] { 1, 1 })]
  public static FSharpResult<ScalarBinding, TypedInputError> resolveSnapshotName(
    ControlProjectIr ir,
    string name)
  {
    // Work bindings are filtered out before matching. Distinct then folds duplicate entries for
    // the same binding into one, so only truly different declarations count as ambiguous.
    GuardEnvironment env = environment(ir);
    // A null name becomes an empty string rather than throwing, and surrounding whitespace is
    // removed before comparison, so " Tank.Level " matches "Tank.Level".
    string name1 = name == null ? "" : name.Trim();
    FSharpList<ScalarBinding> matches = ListModule.Distinct<ScalarBinding>(
      ListModule.Filter<ScalarBinding>(
        FSharpFunc<ScalarBinding, bool>.FromConverter((Converter<ScalarBinding, bool>)(binding => Operators.Equals(binding.QualifiedName, name1))),
        ListModule.Filter<ScalarBinding>(
          IsNotWorkBinding.Instance,
          env.GuardBindings)));
    // For an F# list, TailOrNull is null only on the empty list, so this branch means at least one
    // match. A non-null second tail below means two or more matches.
    if (matches.TailOrNull != null)
    {
      FSharpList<ScalarBinding> tailOrNull = matches.TailOrNull;
      if (tailOrNull.TailOrNull != null)
        return FSharpResult<ScalarBinding, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_AMBIGUOUS_REFERENCE", "inputSnapshot name matches more than one declaration; use System.variable.Name or System.observe.Name", name1, ""));
      ScalarBinding binding = matches.HeadOrDefault;
      return FSharpResult<ScalarBinding, TypedInputError>.NewOk(binding);
    }
    return FSharpResult<ScalarBinding, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_UNKNOWN_REFERENCE", "inputSnapshot names a variable, observe or token field that is not declared (use System.Name, System.variable.Name, System.observe.Name or token.Field)", name1, ""));
  }

  /// <summary>
  /// Matches the attribute name as a whole word, whitespace, a decimal literal with optional sign,
  /// fraction and exponent, then a semicolon. For example, "min -5.5;" captures "-5.5" and "max 1e3
  /// ;" captures "1e3". "min .5;" does not match, because a digit must come before the dot. The
  /// name is inserted into the pattern unescaped.
  /// </summary>
  internal static Regex rangeAttribute(string name) => new Regex("\\b" + name + "\\s+(?<value>[-+]?[0-9]+(?:\\.[0-9]+)?(?:[eE][-+]?[0-9]+)?)\\s*;", RegexOptions.Compiled);

  [CompilationMapping(SourceConstructFlags.Value)]
  internal static Regex minAttribute { get; } = rangeAttribute("min");

  [CompilationMapping(SourceConstructFlags.Value)]
  internal static Regex maxAttribute { get; } = rangeAttribute("max");

  internal static FSharpOption<double> rangeBound(Match attributes, Regex pattern)
  {
    // Searches only the "attrs" group of the attribute-block match and uses the first occurrence
    // of the attribute. A missing attribute or a value that does not parse as an invariant-culture
    // double gives None.
    Match match = pattern.Match(attributes.Groups["attrs"].Value);
    if (!match.Success)
      return null;
    double result;
    return double.TryParse(match.Groups["value"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? FSharpOption<double>.Some(result) : null;
  }

  [CompilationArgumentCounts(new int[] { 1, 1 })]
  internal static Tuple<FSharpOption<double>, FSharpOption<double>> declaredRange(
    ControlProjectIr ir,
    string qualifiedName)
  {
    // The range comes only from a variable in ir.Variables whose qualified name matches exactly.
    // Any other binding, such as a token field, gets (None, None) and so passes every range check.
    FSharpOption<IrScopedVariable> fsharpOption = ListModule.TryFind<IrScopedVariable>(FSharpFunc<IrScopedVariable, bool>.FromConverter((Converter<IrScopedVariable, bool>)(variable => Operators.Equals(variable.QualifiedName, qualifiedName))), ir.Variables);
    if (fsharpOption == null)
      return new Tuple<FSharpOption<double>, FSharpOption<double>>(null, null);
    // A declaration without an initializer is searched as an empty string, and the lack of an
    // attribute block likewise gives no bounds.
    string defaultArg = Operators.DefaultArg<string>(fsharpOption.Value.Declaration.InitialValueOpt, "");
    Match match = attributeBlock.Match(defaultArg);
    return !match.Success ? new Tuple<FSharpOption<double>, FSharpOption<double>>(null, null) : new Tuple<FSharpOption<double>, FSharpOption<double>>(rangeBound(match, minAttribute), rangeBound(match, maxAttribute));
  }

  [CompilationArgumentCounts(new int[] { 1, 1 })]
  public static FSharpResult<ScalarValue, TypedInputError> checkSnapshotValue(
    ScalarBinding binding,
    ScalarValue value)
  {
    // Acceptance needs kindOf to give a kind and that kind to equal the binding's kind exactly;
    // this method performs no widening between kinds. A value with no kind always fails with
    // TYPED_INPUT_TYPE.
    FSharpOption<ScalarKind> fsharpOption = TypedInput.kindOf(value);
    if (fsharpOption != null)
    {
      ScalarKind scalarKind = fsharpOption.Value;
      ScalarKind other = binding.Kind;
      if (scalarKind.Equals(other, LanguagePrimitives.GenericEqualityComparer))
        return FSharpResult<ScalarValue, TypedInputError>.NewOk(value);
    }
    string qualifiedName = binding.QualifiedName;
    string diagnostic = "inputSnapshot value " + scalarJson(value) + " does not match the declared type " + binding.DeclaredTypeName + " of " + binding.QualifiedName;
    return FSharpResult<ScalarValue, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_TYPE", diagnostic, qualifiedName, ""));
  }

  internal static string formatBound(FSharpOption<double> b)
  {
    if (b != null)
    {
      double num = b.Value;
      // "R" prints a round-trippable form, so the bound in the message reads back as the same
      // double.
      return num.ToString("R", CultureInfo.InvariantCulture);
    }
    // An absent bound prints as "-". With min 0 and no max, the message shows "[min 0, max -]".
    return "-";
  }

  [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
  public static FSharpResult<ScalarValue, TypedInputError> checkSnapshotRange(
    ControlProjectIr ir,
    ScalarBinding binding,
    ScalarValue value)
  {
    FSharpOption<double> fsharpOption;
    // Only integer (tag 1), REAL (tag 2) and LREAL (tag 3) values are widened to double for the
    // check. Every other kind, such as a boolean, is returned Ok without consulting the declared
    // range.
    switch (value.Tag)
    {
      case 1:
        int integer = ((ScalarValue.IntegerValue) value).item;
        fsharpOption = FSharpOption<double>.Some((double) integer);
        break;
      case 2:
        float real = ((ScalarValue.RealValue) value).item;
        fsharpOption = FSharpOption<double>.Some((double) real);
        break;
      case 3:
        double lreal = ((ScalarValue.LRealValue) value).item;
        fsharpOption = FSharpOption<double>.Some(lreal);
        break;
      default:
        fsharpOption = null;
        break;
    }
    if (fsharpOption == null)
      return FSharpResult<ScalarValue, TypedInputError>.NewOk(value);
    double number = fsharpOption.Value;
    Tuple<FSharpOption<double>, FSharpOption<double>> tuple = declaredRange(ir, binding.QualifiedName);
    FSharpOption<double> min = tuple.Item1;
    FSharpOption<double> max = tuple.Item2;
    bool lessThanMin;
    // Both bounds are inclusive, and a missing bound never rejects. With min 0 and max 100, the
    // value 100 passes, while 100.5 fails with "[min 0, max 100]".
    if (min != null)
      lessThanMin = number < min.Value;
    else
      lessThanMin = false;
    bool greaterThanMax;
    if (max != null)
      greaterThanMax = number > max.Value;
    else
      greaterThanMax = false;
    if (lessThanMin || greaterThanMax)
    {
      string qualifiedName = binding.QualifiedName;
      string JsScalarJson = scalarJson(value);
      string JsMin = formatBound(min);
      string JsMax = formatBound(max);
      string variable = binding.QualifiedName;
      string diagnostic = "inputSnapshot value " + JsScalarJson + " is outside the declared range [min " + JsMin + ", max " + JsMax + "] of " + variable;
      return FSharpResult<ScalarValue, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_RANGE", diagnostic, qualifiedName, ""));
    }
    return FSharpResult<ScalarValue, TypedInputError>.NewOk(value);
  }

  [CompilationArgumentCounts(new int[] { 1, 1 })]
  internal static Tuple<string, string> describeUnmeasured(GuardEnvironment env, string name)
  {
    // The record is looked up by GuardValue equal to the raw name. The snapshot text comes from
    // GuardHints, or is empty when no hint exists; it is both inserted into the message and
    // returned as the second item.
    FSharpOption<GuardInputRecord> match = ListModule.TryFind<GuardInputRecord>(FSharpFunc<GuardInputRecord, bool>.FromConverter((Converter<GuardInputRecord, bool>)(record => Operators.Equals(record.GuardValue, name))), env.GuardInputs);
    string snapshot = MapModule.TryFind<string, string>(name, env.GuardHints) is FSharpOption<string> fsharpOption ? fsharpOption.Value : "";
    string reason;
    if (match != null)
    {
      GuardInputRecord guardInputRecord = match.Value;
      bool flag;
      // The physical-address-plus-observe case is tested first, because it is a narrower form of
      // UNMEASURED_PHYSICAL_INPUT and must win over the generic physical-address reason in the
      // switch.
      if (string.Equals(guardInputRecord.GuardSource, "UNMEASURED_PHYSICAL_INPUT"))
        flag = string.Equals(guardInputRecord.GuardCategory, "observe");
      else
        flag = false;
      if (!flag)
      {
        switch (guardInputRecord.GuardSource)
        {
          case "UNMEASURED_PHYSICAL_INPUT":
            reason = "the variable is bound to a physical address";
            break;
          case "UNMEASURED_WRITABLE_LEGACY_PROFILE":
            reason = "the ds2 v1 legacy profile does not evaluate a writable variable from its declaration (ds2 v2 does and reports it in assumedInputs)";
            break;
          default:
            // UNMEASURED_NO_INITIAL gets a token-specific wording when the category is "token" and
            // a generic wording otherwise. Any unlisted source falls back to the same text used
            // when no record exists.
            if (string.Equals(guardInputRecord.GuardSource, "UNMEASURED_NO_INITIAL") && string.Equals(guardInputRecord.GuardCategory, "token"))
            {
              reason = "the product field declares no initial value";
              break;
            }
            reason = string.Equals(guardInputRecord.GuardSource, "UNMEASURED_NO_INITIAL") ? "the declaration has no initial literal" : "no declared initial value or snapshot exists";
            break;
        }
      }
      else
        reason = "the observe is a physical sensor (no `observe X = Flow.Work;` alias to a Work of its System)";
    }
    else
      reason = "no declared initial value or snapshot exists";
    // The message uses the record's short name when a record was found, otherwise the name exactly
    // as passed in.
    string displayName = match == null ? name : match.Value.GuardShortName;
    string diagnostic = reason + "; pass inputSnapshot " + snapshot + " to melronor.verify.run / melronor.ai.probe / melronor.scene.render (the value of " + displayName + " is held fixed for every scan; a time-varying scenario is out of scope)";
    return new Tuple<string, string>(diagnostic, snapshot);
  }

  /// <summary>
  /// Walks the right spine of binary nodes and the bodies of unary nodes in a loop, and recurses
  /// only into left operands. Tags 1 and 2 (the two reference forms) make the whole expression
  /// non-literal; tag 0 and any other tag count as literal. For example, not (1 + 2) is
  /// literal-only, but 1 + x is not.
  /// </summary>
  internal static bool literalOnly(ScalarExpression expression)
  {
    while (true)
    {
      switch (expression.Tag)
      {
        case 1:
        case 2:
          return false;
        case 3:
          ScalarExpression.ScalarUnary scalarUnary = (ScalarExpression.ScalarUnary) expression;
          expression = scalarUnary.item2;
          continue;
        case 4:
          ScalarExpression.ScalarBinary scalarBinary = (ScalarExpression.ScalarBinary) expression;
          ScalarExpression right = scalarBinary.item3;
          ScalarExpression left = scalarBinary.item2;
          if (!literalOnly(left))
            return false;
          expression = right;
          continue;
        default:
          return true;
      }
    }
  }

  /// <summary>
  /// Collects referenced names left to right and keeps duplicates. For example, "a and (b or a)"
  /// gives [a; b; a].
  /// </summary>
  internal static FSharpList<string> dynamicReferences(ScalarExpression expression)
  {
    switch (expression.Tag)
    {
      case 0:
        return FSharpList<string>.Empty;
      case 1:
        return FSharpList<string>.Cons(((ScalarExpression.ScalarReference) expression).item, FSharpList<string>.Empty);
      case 3:
        ScalarExpression.ScalarUnary scalarUnary = (ScalarExpression.ScalarUnary) expression;
        // Peels chains of unary operators iteratively, so "not not x" reaches x without recursing
        // once per operator.
        while (true)
        {
          if (scalarUnary.item2.Tag != 3)
            return dynamicReferences(scalarUnary.item2);
          scalarUnary = (ScalarExpression.ScalarUnary) scalarUnary.item2;
        }
      case 4:
        ScalarExpression.ScalarBinary scalarBinary = (ScalarExpression.ScalarBinary) expression;
        ScalarExpression right = scalarBinary.item3;
        ScalarExpression left = scalarBinary.item2;
        return Operators.op_Append<string>(dynamicReferences(left), dynamicReferences(right));
      default:
        return FSharpList<string>.Cons(((ScalarExpression.ScalarBoundReference) expression).item1, FSharpList<string>.Empty);
    }
  }

  internal static FSharpResult<Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>, TypedInputError> resolveDynamicReference(
    GuardEnvironment env,
    string name,
    Unit unitVar)
  {
    // The lookup order matters: a Work alias wins over a Work whose QualifiedId equals the name.
    // The Work case stores the Work's Id, not its qualified id. Both cases return no literal
    // value.
    FSharpOption<string> finishRef = MapModule.TryFind<string, string>(name, env.GuardWorkAliases);
    if (finishRef != null)
      return FSharpResult<Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>, TypedInputError>.NewOk(new Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>(FSharpOption<GuardDynamicRef>.Some(GuardDynamicRef.NewWorkFinishRef(finishRef.Value)), null));
    FSharpOption<IrWork> irWork = ListModule.TryFind<IrWork>(FSharpFunc<IrWork, bool>.FromConverter((Converter<IrWork, bool>)(work => Operators.Equals(work.QualifiedId, name))), env.GuardIr.Works);
    if (irWork != null)
      return FSharpResult<Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>, TypedInputError>.NewOk(new Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>(FSharpOption<GuardDynamicRef>.Some(GuardDynamicRef.NewWorkFinishRef(irWork.Value.Id)), null));
    // "token." is 6 characters, so Substring(6) yields the bare field name. GuardTokenInitial is
    // keyed by the full prefixed name, while the dynamic and not-applicable field sets are keyed
    // by the bare name. A dynamic field that has neither an initial value nor a not-applicable
    // entry falls through to the unmeasured error.
    if (name.StartsWith("token.", StringComparison.Ordinal) && env.GuardDynamicTokenFields.Contains(name.Substring(6)))
    {
      if (env.GuardTokenInitial.ContainsKey(name) || env.GuardNotApplicableTokenFields.Contains(name.Substring(6)))
        return FSharpResult<Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>, TypedInputError>.NewOk(new Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>(FSharpOption<GuardDynamicRef>.Some(GuardDynamicRef.NewTokenFieldRef(name.Substring(6))), null));
    }
    Tuple<string, string> tuple = describeUnmeasured(env, name);
    string qualifiedName = name;
    string diagnostic = "Value is unmeasured: " + tuple.Item1;
    return FSharpResult<Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_UNMEASURED", diagnostic, qualifiedName, ""));
  }

  internal static ScalarExpression foldLiteral(string language, ScalarExpression node)
  {
    // Called only on nodes that passed literalOnly, so an empty variable map is enough. If
    // evaluation returns an error, the original node is kept unfolded rather than turning the fold
    // into an error.
    FSharpResult<ScalarValue, TypedInputError> result = TypedInput.evaluateExecution(language, MapModule.Empty<string, ScalarValue>(), node);
    return result.Tag != 1 ? ScalarExpression.NewScalarLiteral(result.ResultValue) : node;
  }

  internal static FSharpResult<ScalarExpression, TypedInputError> foldExpression(
    GuardEnvironment env,
    string language,
    ScalarExpression expression)
  {
    switch (expression.Tag)
    {
      case 0:
        return FSharpResult<ScalarExpression, TypedInputError>.NewOk(expression);
      case 1:
      {
        string name1 = ((ScalarExpression.ScalarReference) expression).item;
        // A plain reference (tag 1) is expected to have been bound before folding, so reaching it
        // here is reported as an unknown reference.
        return FSharpResult<ScalarExpression, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_UNKNOWN_REFERENCE", "Reference was not bound before folding", name1, ""));
      }
      case 3:
      {
        ScalarExpression.ScalarUnary scalarUnary = (ScalarExpression.ScalarUnary) expression;
        ScalarExpression body = scalarUnary.item2;
        string op = scalarUnary.item1;
        // The operand is folded first, and the unary node is evaluated only when the folded
        // operand contains no references. For example, "-(2 * 3)" becomes the literal -6.
        FSharpResult<ScalarExpression, TypedInputError> fsharpResult1 = foldExpression(env, language, body);
        if (fsharpResult1.Tag != 0)
          return FSharpResult<ScalarExpression, TypedInputError>.NewError(fsharpResult1.ErrorValue);
        ScalarExpression node = fsharpResult1.ResultValue;
        ScalarExpression expression1 = ScalarExpression.NewScalarUnary(op, node);
        return FSharpResult<ScalarExpression, TypedInputError>.NewOk(!literalOnly(node) ? expression1 : foldLiteral(language, expression1));
      }
      case 4:
      {
        ScalarExpression.ScalarBinary scalarBinary = (ScalarExpression.ScalarBinary) expression;
        ScalarExpression scalarExpression = scalarBinary.item3;
        string op = scalarBinary.item1;
        ScalarExpression left = scalarBinary.item2;
        // The left side is folded before the right, and the first error is returned without
        // folding the right side.
        FSharpResult<ScalarExpression, TypedInputError> fsharpResult2 = foldExpression(env, language, left);
        if (fsharpResult2.Tag != 0)
          return FSharpResult<ScalarExpression, TypedInputError>.NewError(fsharpResult2.ErrorValue);
        ScalarExpression left1 = fsharpResult2.ResultValue;
        FSharpResult<ScalarExpression, TypedInputError> fsharpResult3 = foldExpression(env, language, scalarExpression);
        if (fsharpResult3.Tag != 0)
          return FSharpResult<ScalarExpression, TypedInputError>.NewError(fsharpResult3.ErrorValue);
        ScalarExpression right = fsharpResult3.ResultValue;
        ScalarExpression scalarBinary1 = ScalarExpression.NewScalarBinary(op, left1, right);
        // Full evaluation is tried before the boolean identities, so "true and false" is computed
        // by foldLiteral rather than simplified here.
        if (literalOnly(left1) && literalOnly(right))
          return FSharpResult<ScalarExpression, TypedInputError>.NewOk(foldLiteral(language, scalarBinary1));
        bool? leftBoolean = booleanLiteral(left1);
        bool? rightBoolean = booleanLiteral(right);
        // Operator names are compared exactly and case-sensitively. A false operand makes "and"
        // false even when the other side still holds references, and a true operand is dropped.
        // For example, "true and r" folds to r, and "r and false" folds to false.
        if (op == "and")
        {
          if (leftBoolean == false || rightBoolean == false)
            return FSharpResult<ScalarExpression, TypedInputError>.NewOk(ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)));
          if (leftBoolean == true)
            return FSharpResult<ScalarExpression, TypedInputError>.NewOk(right);
          if (rightBoolean == true)
            return FSharpResult<ScalarExpression, TypedInputError>.NewOk(left1);
        }
        else if (op == "or")
        {
          // These are the mirror rules for "or": a true operand makes the result true, and a false
          // operand is dropped, so "false or r" folds to r.
          if (leftBoolean == true || rightBoolean == true)
            return FSharpResult<ScalarExpression, TypedInputError>.NewOk(ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)));
          if (leftBoolean == false)
            return FSharpResult<ScalarExpression, TypedInputError>.NewOk(right);
          if (rightBoolean == false)
            return FSharpResult<ScalarExpression, TypedInputError>.NewOk(left1);
        }
        // This is reached for any other operator, or when neither side is a boolean literal; the
        // rebuilt node keeps its folded operands.
        return FSharpResult<ScalarExpression, TypedInputError>.NewOk(scalarBinary1);
      }
      default:
      {
        // Bound references (tag 2 and any other tag) are classified. When classification supplies
        // a value, the reference becomes that literal. Otherwise the reference stays in place for
        // evaluation per scan, and a classification error ends the fold.
        string userFunctionName = ((ScalarExpression.ScalarBoundReference) expression).item1;
        FSharpResult<Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>, TypedInputError> fsharpResult4 = classifyReference(env, userFunctionName);
        if (fsharpResult4.Tag != 1)
        {
          FSharpOption<ScalarValue> literalValue = fsharpResult4.ResultValue.Item2;
          return literalValue != null ? FSharpResult<ScalarExpression, TypedInputError>.NewOk(ScalarExpression.NewScalarLiteral(literalValue.Value)) : FSharpResult<ScalarExpression, TypedInputError>.NewOk(expression);
        }
        return FSharpResult<ScalarExpression, TypedInputError>.NewError(fsharpResult4.ErrorValue);
      }
    }

    // Yields the boolean held by a boolean literal. Non-literals and literals of other kinds yield
    // null, which never equals true or false in the checks above.
    static bool? booleanLiteral(ScalarExpression node) =>
      node is ScalarExpression.ScalarLiteral literal && literal.item is ScalarValue.BooleanValue boolean ? boolean.item : (bool?) null;
  }
}
