/*
 * Parses expression source, resolves its references against scalar bindings, evaluates it, and
 * applies token assignments to fields. Parsing runs the lexer and then a parser that advances a
 * shared cursor. Binding and evaluation results are carried as F# Results, so errors flow on to
 * the caller instead of throwing. assignOperation is one fold step over assignment operations: it
 * threads an accumulated field map, skips work once an earlier step has failed, and evaluates
 * every expression against one fixed snapshot.
 */
using System;
using System.Linq;
using System.Text.Json;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
  public static partial class TypedInput
  {
    /// <summary>
    /// Kept as delegates so that assignOperation can take a different compiler or evaluator with
    /// the same shape.
    /// </summary>
    internal static readonly Func<string, FSharpList<ScalarBinding>, string, FSharpResult<ScalarExpression, TypedInputError>> defaultCompiler = compile;

    internal static readonly Func<FSharpMap<string, ScalarValue>, ScalarExpression, FSharpResult<ScalarValue, TypedInputError>> defaultEvaluator = evaluate;

    /// <summary>
    /// Blank or whitespace-only source throws with an empty reference. Otherwise the top-level
    /// expression must use up every lexeme up to End, or the call throws TYPED_INPUT_UNSUPPORTED.
    /// </summary>
    internal static ScalarExpression parseSource(bool allowModulo, string source)
    {
      if (string.IsNullOrWhiteSpace(source))
      {
        throw new InputFailure(new TypedInputError("TYPED_INPUT_PARSE", "An expression is required", "", ""));
      }
      Lexeme[] lexemes = lex(allowModulo, source);
      // Passed by reference so that every nested parse call moves the same cursor, and the final
      // position shows where parsing stopped.
      FSharpRef<int> position = new FSharpRef<int>(0);
      ScalarExpression expression = parseExpression(allowModulo, source, lexemes, position, 0);
      if (!lexemes[position.Value].Equals(Lexeme.End))
      {
        throw new InputFailure(new TypedInputError("TYPED_INPUT_UNSUPPORTED", "Trailing input or function calls are unsupported", source, ""));
      }
      return expression;
    }

    /// <summary>
    /// An empty context returns the name unchanged. Otherwise the two are dot-joined, so name "x"
    /// in context "a.b" gives "a.b.x".
    /// </summary>
    internal static string qualify(string name, string context)
    {
      if (string.Equals(context, ""))
      {
        return name;
      }
      return context + "." + name;
    }

    /// <summary>
    /// Keeps the bindings whose reference names for this language version include the candidate,
    /// then drops duplicates. An empty match list gives null, which is F# None, so callers can tell
    /// no match apart from a list of matches.
    /// </summary>
    internal static FSharpOption<FSharpList<ScalarBinding>> bindingsNamed(string languageVersion, FSharpList<ScalarBinding> bindings, bool preferNonVar, string candidate)
    {
      FSharpList<ScalarBinding> matches = ListModule.Distinct(
        ListModule.Filter(
          FuncConvert.FromFunc<ScalarBinding, bool>(binding => ListModule.Contains(candidate, referenceNames(languageVersion, preferNonVar, binding))),
          bindings));
      if (matches.IsEmpty)
      {
        return null;
      }
      return FSharpOption<FSharpList<ScalarBinding>>.Some(matches);
    }

    /// <summary>
    /// All three tests are exact, case-sensitive string comparisons, and a binding whose category
    /// is not "observe" never matches.
    /// </summary>
    internal static bool isObserveBinding(string sysScope, string name, ScalarBinding b)
    {
      if (string.Equals(b.Category, "observe") && string.Equals(b.Scope, sysScope))
      {
        return string.Equals(b.Name, name);
      }
      return false;
    }

    internal static bool isWorkBinding(string scope, string name, ScalarBinding b)
    {
      if (string.Equals(b.Category, "work") && string.Equals(b.Scope, scope))
      {
        return string.Equals(b.Name, name);
      }
      return false;
    }

    internal static ScalarExpression bindFromRoot(string languageVersion, string scope, FSharpList<ScalarBinding> bindings, ScalarExpression expression)
    {
      // Only the text before the first dot is used as the root, so "plant.line.cell" binds from
      // "plant". A scope with no dot, or one that starts with a dot (dot == 0), is used whole.
      int dot = scope.IndexOf('.');
      string root = dot > 0 ? scope.Substring(0, dot) : scope;
      return bindReferences(languageVersion, scope, bindings, root, expression);
    }

    internal static ScalarKind kindOfExpression(bool allowModulo, ScalarExpression expression)
    {
      return kindAllowing(allowModulo, expression);
    }

    internal static ScalarValue evaluateWith(bool allowModulo, bool allowNaKleene, FSharpMap<string, ScalarValue> environment, ScalarExpression expression)
    {
      return evaluateNode(allowModulo, allowNaKleene, environment, expression);
    }

    internal static ScalarObservation observeExpression(string scope, FSharpList<ScalarBinding> bindings, FSharpMap<string, ScalarValue> environment, ScalarExpression expression)
    {
      // Taken from the unbound expression, so the observation shows the source form and not the
      // resolved one.
      string text = expressionText(expression);
      // The language version is fixed here, whatever version callers use elsewhere.
      FSharpResult<ScalarExpression, TypedInputError> bound = bindWithLanguage("ds2/v1", scope, bindings, expression);
      FSharpResult<ScalarValue, TypedInputError> result = bound.IsOk
        ? evaluate(environment, bound.ResultValue)
        : FSharpResult<ScalarValue, TypedInputError>.NewError(bound.ErrorValue);
      if (result.IsOk)
      {
        return new ScalarObservation(text, FSharpOption<ScalarValue>.Some(result.ResultValue), null);
      }
      TypedInputError error = result.ErrorValue;
      // A binding or evaluation failure is returned inside the observation instead of being
      // thrown. The error keeps its code, message and reference, but its last field is replaced
      // with the expression text.
      return new ScalarObservation(text, null, FSharpOption<TypedInputError>.Some(new TypedInputError(error.Code, error.Message, error.Reference, text)));
    }

    internal static ScalarValue checkedFieldValue(IrScalarField field, ScalarValue value)
    {
      ScalarValue result = known(field.Name, value);
      FSharpOption<ScalarKind> declared = field.Kind;
      FSharpOption<ScalarKind> actual = kindOf(result);
      // If either kind is absent, the check fails just as it does on a mismatch, so a field with
      // no declared kind rejects every value.
      if (declared != null && actual != null && declared.Value.Equals(actual.Value))
      {
        return result;
      }
      throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Value does not match the declared field type", field.Name, ""));
    }

    internal static Func<ScalarExpression, FSharpResult<ScalarValue, TypedInputError>> evaluatorFor(FSharpMap<string, ScalarValue> environment)
    {
      return expression => evaluate(environment, expression);
    }

    /// <summary>
    /// True only for counts above one, so ("x", 2) is repeated and ("x", 1) is not.
    /// </summary>
    internal static bool isRepeated(Tuple<string, int> entry)
    {
      return entry.Item2 > 1;
    }

    internal static string assignedField(TokenAssignOp op)
    {
      return op.Field;
    }

    internal static FSharpMap<string, ScalarValue> addToken(FSharpMap<string, ScalarValue> env, string name, ScalarValue value)
    {
      // Uses the same "token." prefix that assignOperation uses to spot reads of other assigned
      // fields.
      return env.Add("token." + name, value);
    }

    internal static FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError> assignOperation(
      Func<string, FSharpList<ScalarBinding>, string, FSharpResult<ScalarExpression, TypedInputError>> compileExpression,
      Func<FSharpMap<string, ScalarValue>, ScalarExpression, FSharpResult<ScalarValue, TypedInputError>> evaluateExpression,
      string scope,
      FSharpList<ScalarBinding> bindings,
      FSharpList<IrScalarField> fields,
      FSharpList<TokenAssignOp> operations,
      FSharpMap<string, ScalarValue> snapshot,
      FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError> state,
      TokenAssignOp operation)
    {
      // Once an earlier step has failed, its error passes through unchanged, and later operations
      // are neither compiled nor evaluated.
      if (state.IsError)
      {
        return FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError>.NewError(state.ErrorValue);
      }
      FSharpMap<string, ScalarValue> current = state.ResultValue;
      FSharpList<IrScalarField> matches = ListModule.Filter(
        FuncConvert.FromFunc<IrScalarField, bool>(field => string.Equals(field.Name, operation.Field)),
        fields);
      // The target must match exactly one field by name, and that field must carry no errors of
      // its own.
      if (matches.IsEmpty || !matches.Tail.IsEmpty || !matches.Head.Errors.IsEmpty)
      {
        return FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError>.NewError(
          new TypedInputError("TYPED_INPUT_UNKNOWN_FIELD", "Assignment field is absent, ambiguous or invalid", operation.Field, operation.ExprText));
      }
      IrScalarField target = matches.Head;

      FSharpResult<ScalarExpression, TypedInputError> compiled = compileExpression(scope, bindings, operation.ExprText);
      if (compiled.IsOk)
      {
        // Holds "token." plus the field of every operation on a different field. Operations on
        // this same field, including this one, are left out, so self-references are allowed.
        FSharpSet<string> otherWrites = new FSharpSet<string>(
          ListModule.Map(
            FuncConvert.FromFunc<TokenAssignOp, string>(other => "token." + other.Field),
            ListModule.Filter(
              FuncConvert.FromFunc<TokenAssignOp, bool>(other => !string.Equals(other.Field, operation.Field)),
              operations)));
        // For example, with x := token.y + 1 and y := 2, x's expression yields token.y, which is
        // in the set, so x fails because its result would depend on the order of the steps.
        if (ListModule.Exists(FuncConvert.FromFunc<string, bool>(name => SetModule.Contains(name, otherWrites)), dry(compiled.ResultValue)))
        {
          compiled = FSharpResult<ScalarExpression, TypedInputError>.NewError(
            new TypedInputError("TYPED_INPUT_ASSIGNMENT_SEQUENCE_UNSUPPORTED", "Cross-field assignment ordering needs an explicit supported sequence policy", operation.Field, operation.ExprText));
        }
      }

      // Evaluates against the snapshot, not current, so values written by earlier steps are never
      // visible here. current only collects the results.
      FSharpResult<ScalarValue, TypedInputError> evaluated = compiled.IsOk
        ? evaluateExpression(snapshot, compiled.ResultValue)
        : FSharpResult<ScalarValue, TypedInputError>.NewError(compiled.ErrorValue);
      FSharpResult<ScalarValue, TypedInputError> validated = evaluated.IsOk
        ? validateFieldValue(target, evaluated.ResultValue)
        : FSharpResult<ScalarValue, TypedInputError>.NewError(evaluated.ErrorValue);
      if (validated.IsError)
      {
        return FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError>.NewError(validated.ErrorValue);
      }
      // Map.Add replaces an existing key, so a later assignment to the same field overwrites the
      // earlier value.
      return FSharpResult<FSharpMap<string, ScalarValue>, TypedInputError>.NewOk(current.Add(operation.Field, validated.ResultValue));
    }

    internal static FSharpMap<string, ScalarValue> addValue(FSharpMap<string, ScalarValue> current, string name, ScalarValue value)
    {
      return current.Add(name, value);
    }

    internal static string entryName(Tuple<string, ScalarValue> entry)
    {
      return entry.Item1;
    }

    internal static Func<string, FSharpList<ScalarBinding>, string, FSharpResult<ScalarExpression, TypedInputError>> executionCompiler(string languageVersion)
    {
      // Captures the language version so that the returned delegate has the same shape as the
      // compileExpression parameter of assignOperation.
      return (scope, bindings, source) => compileExecution(languageVersion, scope, bindings, source);
    }

    internal static Tuple<string, string> fieldSignature(IrScalarField f)
    {
      return new Tuple<string, string>(f.Name, f.RawTypeName);
    }
  }
}
