/*
 * Holds the function objects that ClosedInitialGuard passes to F# list, map and option helpers.
 * Most are name predicates over fields, products, bindings, variables, inputs and works, and a few
 * are adapters that turn key/value pairs into tuples. The fold steps build a map of
 * "token."-prefixed scalar values from env.GuardIr.InputSnapshot, and they treat Unmeasured and
 * NotApplicable values as unusable. The chained FormatStep classes feed string arguments one at a
 * time into a wrapped curried function. ResolveDynamicRef turns a reference name into a dynamic
 * reference or a TypedInputError. Each class keeps its inputs in fields set by its constructor and
 * does its work in Invoke.
 */
namespace Melronor.Ir {
  using System;
  using System.Collections.Generic;
  using System.Text.Json;
  using System.Text.Json.Nodes;
  using System.Security.Cryptography;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;

  public static partial class ClosedInitialGuard {
    internal sealed partial class FieldNameMatch : FSharpFunc<IrScalarField, bool> {
      /// <summary>
      /// Keeps the name that Invoke compares with each field's Name, using ordinal, case-sensitive
      /// string equality.
      /// </summary>
      internal FieldNameMatch(string name) {
        this.name = name;
      }

      public override bool Invoke(IrScalarField field) {
        return string.Equals(field.Name, name);
      }
    }

    /// <summary>
    /// Predicate over names that is true when the captured list holds a field whose Name equals the
    /// given name; an empty list always gives false.
    /// </summary>
    internal sealed class FieldListHasName : FSharpFunc<string, bool> {
      public FSharpList<IrScalarField> fields;

      internal FieldListHasName(FSharpList<IrScalarField> fields) {
        this.fields = fields;
      }

      /// <summary>
      /// Builds a fresh FieldNameMatch on each call so the tested name is captured for
      /// ListModule.Exists, which stops at the first matching field.
      /// </summary>
      public override bool Invoke(string name) {
        return ListModule.Exists<IrScalarField>(new FieldNameMatch(name), fields);
      }
    }

    /// <summary>
    /// Behaves exactly like FieldNameMatch and serves as the predicate inside
    /// FieldListHasNameSecond.
    /// </summary>
    internal sealed class FieldNameMatchSecond : FSharpFunc<IrScalarField, bool> {
      public string name;

      internal FieldNameMatchSecond(string name) {
        this.name = name;
      }

      public override bool Invoke(IrScalarField field) {
        return string.Equals(field.Name, name);
      }
    }

    /// <summary>
    /// Same test as FieldListHasName, built over FieldNameMatchSecond.
    /// </summary>
    internal sealed class FieldListHasNameSecond : FSharpFunc<string, bool> {
      public FSharpList<IrScalarField> fields;

      internal FieldListHasNameSecond(FSharpList<IrScalarField> fields) {
        this.fields = fields;
      }

      public override bool Invoke(string name) {
        return ListModule.Exists<IrScalarField>(new FieldNameMatchSecond(name), fields);
      }
    }

    /// <summary>
    /// Copies a KeyValuePair into a Tuple with the same key and value, so map or dictionary entries
    /// can be passed to code that takes tuples; the shared Instance holds no state.
    /// </summary>
    internal sealed class ScalarPairToTuple : FSharpFunc<KeyValuePair<string, ScalarValue>, Tuple<string, ScalarValue>> {
      internal static readonly ScalarPairToTuple Instance = new ScalarPairToTuple();

      internal ScalarPairToTuple() {
      }

      public override Tuple<string, ScalarValue> Invoke(KeyValuePair<string, ScalarValue> pair) {
        return new Tuple<string, ScalarValue>(pair.Key, pair.Value);
      }
    }

    /// <summary>
    /// String-to-string counterpart of ScalarPairToTuple, again stateless behind a shared Instance.
    /// </summary>
    internal sealed class StringPairToTuple : FSharpFunc<KeyValuePair<string, string>, Tuple<string, string>> {
      internal static readonly StringPairToTuple Instance = new StringPairToTuple();

      internal StringPairToTuple() {
      }

      public override Tuple<string, string> Invoke(KeyValuePair<string, string> pair) {
        return new Tuple<string, string>(pair.Key, pair.Value);
      }
    }

    /// <summary>
    /// Predicate that is true for a product schema whose Name equals productName exactly, including
    /// case.
    /// </summary>
    internal sealed class ProductNamed : FSharpFunc<IrProductSchema, bool> {
      public string productName;

      internal ProductNamed(string productName) {
        this.productName = productName;
      }

      public override bool Invoke(IrProductSchema p) {
        return string.Equals(p.Name, productName);
      }
    }

    internal sealed class ProductNamedSecond : FSharpFunc<IrProductSchema, bool> {
      public string productName;

      internal ProductNamedSecond(string productName) {
        this.productName = productName;
      }

      public override bool Invoke(IrProductSchema p) {
        return string.Equals(p.Name, productName);
      }
    }

    /// <summary>
    /// Tests whether a product field pf has the same Name as the captured guard field gf;
    /// AddTokenFieldOrDefault uses it to skip guard fields the product already defines.
    /// </summary>
    internal sealed class SameFieldName : FSharpFunc<IrScalarField, bool> {
      public IrScalarField gf;

      internal SameFieldName(IrScalarField gf) {
        this.gf = gf;
      }

      public override bool Invoke(IrScalarField pf) {
        return string.Equals(pf.Name, gf.Name);
      }
    }

    /// <summary>
    /// Fold step over guard fields that gives each guard field missing from the product a
    /// "token."-keyed entry. Example: gf.Name "speed" gives key "token.speed". If acc already has
    /// that key, or the product has a field named "speed", acc comes back unchanged. Otherwise a
    /// usable snapshot value is added, and a missing, Unmeasured or NotApplicable snapshot value
    /// becomes NotApplicable.
    /// </summary>
    internal sealed class AddTokenFieldOrDefault : OptimizedClosures.FSharpFunc<FSharpMap<string, ScalarValue>, IrScalarField, FSharpMap<string, ScalarValue>> {
      public GuardEnvironment env;
      public IrProductSchema product;

      internal AddTokenFieldOrDefault(GuardEnvironment env, IrProductSchema product) {
        this.env = env;
        this.product = product;
      }

      public override FSharpMap<string, ScalarValue> Invoke(FSharpMap<string, ScalarValue> acc, IrScalarField gf) {
        string key = "token." + gf.Name;
        // The ContainsKey check keeps the first entry for a key, so a later guard field with the
        // same name cannot overwrite it; FSharpMap.Add would otherwise replace the value.
        if (MapModule.ContainsKey<string, ScalarValue>(key, acc) || ListModule.Exists<IrScalarField>(new SameFieldName(gf), product.Fields)) {
          return acc;
        }
        // The lookup goes only by the "token."-prefixed key; acc.Add returns a new map and leaves
        // acc itself unchanged.
        FSharpOption<ScalarValue> recorded = MapModule.TryFind<string, ScalarValue>(key, env.GuardIr.InputSnapshot);
        if (recorded != null) {
          ScalarValue value = recorded.Value;
          if (!value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer)
              && !value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer)) {
            return acc.Add(key, value);
          }
        }
        // Unlike AddRecordedTokenField, this step never leaves a field out: a missing or unusable
        // recorded value becomes a NotApplicable entry.
        return acc.Add(key, ScalarValue.NotApplicableValue);
      }
    }

    /// <summary>
    /// Fold step that adds a "token."-keyed entry for f only when a usable value exists. Unlike
    /// AddTokenFieldOrDefault it checks neither acc nor any product first, so Add replaces a value
    /// already stored under the same key.
    /// </summary>
    internal sealed class AddRecordedTokenField : OptimizedClosures.FSharpFunc<FSharpMap<string, ScalarValue>, IrScalarField, FSharpMap<string, ScalarValue>> {
      public GuardEnvironment env;

      internal AddRecordedTokenField(GuardEnvironment env) {
        this.env = env;
      }

      public override FSharpMap<string, ScalarValue> Invoke(FSharpMap<string, ScalarValue> acc, IrScalarField f) {
        string key = "token." + f.Name;
        // A usable recorded value wins over the field's own fallback in f.DefaultValue.
        FSharpOption<ScalarValue> recorded = MapModule.TryFind<string, ScalarValue>(key, env.GuardIr.InputSnapshot);
        if (recorded != null) {
          ScalarValue value = recorded.Value;
          if (!value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer)
              && !value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer)) {
            return acc.Add(key, value);
          }
        }
        // Reached when the snapshot has no entry for the key or holds Unmeasured or NotApplicable
        // there.
        FSharpOption<ScalarValue> fallback = f.DefaultValue;
        if (fallback != null) {
          ScalarValue value = fallback.Value;
          // The fallback is used only when f.Errors has no tail, that is, when it is the empty list;
          // a non-empty list drops the fallback even if it holds a usable value.
          if (f.Errors.TailOrNull == null
              && !value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer)
              && !value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer)) {
            return acc.Add(key, value);
          }
        }
        // With no usable value, acc is returned unchanged, so the field gets no entry at all
        // rather than a NotApplicable placeholder.
        return acc;
      }
    }

    /// <summary>
    /// Same name test as SameFieldName, used by AddTokenFieldOrDefaultSecond.
    /// </summary>
    internal sealed class SameFieldNameSecond : FSharpFunc<IrScalarField, bool> {
      public IrScalarField gf;

      internal SameFieldNameSecond(IrScalarField gf) {
        this.gf = gf;
      }

      public override bool Invoke(IrScalarField pf) {
        return string.Equals(pf.Name, gf.Name);
      }
    }

    /// <summary>
    /// Same rules as AddTokenFieldOrDefault: it skips keys already in acc and fields the product
    /// defines, then takes a usable recorded value, and otherwise stores NotApplicable.
    /// </summary>
    internal sealed class AddTokenFieldOrDefaultSecond : OptimizedClosures.FSharpFunc<FSharpMap<string, ScalarValue>, IrScalarField, FSharpMap<string, ScalarValue>> {
      public GuardEnvironment env;
      public IrProductSchema product;

      internal AddTokenFieldOrDefaultSecond(GuardEnvironment env, IrProductSchema product) {
        this.env = env;
        this.product = product;
      }

      public override FSharpMap<string, ScalarValue> Invoke(FSharpMap<string, ScalarValue> acc, IrScalarField gf) {
        string key = "token." + gf.Name;
        if (MapModule.ContainsKey<string, ScalarValue>(key, acc) || ListModule.Exists<IrScalarField>(new SameFieldNameSecond(gf), product.Fields)) {
          return acc;
        }
        FSharpOption<ScalarValue> recorded = MapModule.TryFind<string, ScalarValue>(key, env.GuardIr.InputSnapshot);
        if (recorded != null) {
          ScalarValue value = recorded.Value;
          if (!value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer)
              && !value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer)) {
            return acc.Add(key, value);
          }
        }
        return acc.Add(key, ScalarValue.NotApplicableValue);
      }
    }

    /// <summary>
    /// Captures the environment whose GuardIr.InputSnapshot supplies recorded values, as
    /// AddRecordedTokenField does.
    /// </summary>
    internal sealed class AddRecordedTokenFieldSecond : OptimizedClosures.FSharpFunc<FSharpMap<string, ScalarValue>, IrScalarField, FSharpMap<string, ScalarValue>> {
      public GuardEnvironment env;

      internal AddRecordedTokenFieldSecond(GuardEnvironment env) {
        this.env = env;
      }

      /// <summary>
      /// Same rules as AddRecordedTokenField: recorded value first, then the fallback only when
      /// f.Errors is empty, else no entry.
      /// </summary>
      public override FSharpMap<string, ScalarValue> Invoke(FSharpMap<string, ScalarValue> acc, IrScalarField f) {
        string key = "token." + f.Name;
        FSharpOption<ScalarValue> recorded = MapModule.TryFind<string, ScalarValue>(key, env.GuardIr.InputSnapshot);
        if (recorded != null) {
          ScalarValue value = recorded.Value;
          if (!value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer)
              && !value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer)) {
            return acc.Add(key, value);
          }
        }
        FSharpOption<ScalarValue> fallback = f.DefaultValue;
        if (fallback != null) {
          ScalarValue value = fallback.Value;
          if (f.Errors.TailOrNull == null
              && !value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer)
              && !value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer)) {
            return acc.Add(key, value);
          }
        }
        return acc;
      }
    }

    /// <summary>
    /// Static entry point that hands a ControlProjectIr to buildEnvironment and returns its
    /// GuardEnvironment as is.
    /// </summary>
    internal static class BuildEnvironmentEntry {
      internal static GuardEnvironment Invoke(ControlProjectIr ir) => buildEnvironment(ir);
    }

    /// <summary>
    /// Predicate telling whether a binding answers to the captured name; bindings in the "token"
    /// category match only by their QualifiedName.
    /// </summary>
    internal sealed class BindingMatchesName : FSharpFunc<ScalarBinding, bool> {
      public string name;

      internal BindingMatchesName(string name) {
        this.name = name;
      }

      public override bool Invoke(ScalarBinding binding) {
        // The category comparison is ordinal and case-sensitive, so a category such as "Token"
        // falls through to the broader checks below.
        if (string.Equals(binding.Category, "token")) {
          return string.Equals(binding.QualifiedName, name);
        }
        // Other bindings also match as awx.Name, for example "a.b" for awx "a" and awy "b".
        if (string.Equals(binding.QualifiedName, name) || string.Equals(binding.Scope + "." + binding.Name, name)) {
          return true;
        }
        // The last accepted form includes the category: a binding with Scope "s", Category "c" and
        // Name "n" matches "s.c.n", and the line above also accepts "s.n" or its QualifiedName.
        return string.Equals(binding.Scope + "." + binding.Category + "." + binding.Name, name);
      }
    }

    /// <summary>
    /// Filter that keeps every binding except those whose Category is exactly "work"; a null
    /// Category is kept, because it does not equal "work".
    /// </summary>
    internal sealed class IsNotWorkBinding : FSharpFunc<ScalarBinding, bool> {
      internal static readonly IsNotWorkBinding Instance = new IsNotWorkBinding();

      internal IsNotWorkBinding() {
      }

      public override bool Invoke(ScalarBinding binding) {
        return !string.Equals(binding.Category, "work");
      }
    }

    /// <summary>
    /// Predicate matching a scoped variable whose QualifiedName equals the captured name exactly.
    /// </summary>
    internal sealed class VariableNamed : FSharpFunc<IrScopedVariable, bool> {
      public string qualifiedName;

      internal VariableNamed(string qualifiedName) {
        this.qualifiedName = qualifiedName;
      }

      public override bool Invoke(IrScopedVariable variable) {
        return string.Equals(variable.QualifiedName, qualifiedName);
      }
    }

    /// <summary>
    /// Last link of a three-string chain: it hands the third string to the wrapped function and
    /// returns that function's string.
    /// </summary>
    internal sealed class FormatStepA3 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;

      internal FormatStepA3(FSharpFunc<string, string> next) {
        this.next = next;
      }

      public override string Invoke(string arg) {
        return next.Invoke(arg);
      }
    }

    /// <summary>
    /// Middle link: applies the second string and wraps the partial result in FormatStepA3.
    /// </summary>
    internal sealed class FormatStepA2 : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;

      internal FormatStepA2(FSharpFunc<string, FSharpFunc<string, string>> next) {
        this.next = next;
      }

      public override FSharpFunc<string, string> Invoke(string arg) {
        return new FormatStepA3(next.Invoke(arg));
      }
    }

    /// <summary>
    /// First link: applies one string to the wrapped curried function and wraps the partial result
    /// in FormatStepA2, so A1, A2 and A3 take three strings in turn and only the final call yields
    /// a string.
    /// </summary>
    internal sealed class FormatStepA1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next;

      internal FormatStepA1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next) {
        this.next = next;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
        return new FormatStepA2(next.Invoke(arg));
      }
    }

    /// <summary>
    /// Final link of the four-string B chain; it only forwards the last argument.
    /// </summary>
    internal sealed class FormatStepB4 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;

      internal FormatStepB4(FSharpFunc<string, string> next) {
        this.next = next;
      }

      public override string Invoke(string arg) {
        return next.Invoke(arg);
      }
    }

    internal sealed class FormatStepB3 : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;

      internal FormatStepB3(FSharpFunc<string, FSharpFunc<string, string>> next) {
        this.next = next;
      }

      public override FSharpFunc<string, string> Invoke(string arg) {
        return new FormatStepB4(next.Invoke(arg));
      }
    }

    internal sealed class FormatStepB2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next;

      internal FormatStepB2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next) {
        this.next = next;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
        return new FormatStepB3(next.Invoke(arg));
      }
    }

    /// <summary>
    /// Entry of the four-string chain: each of B1, B2 and B3 applies one string and wraps what
    /// remains, and B4 applies the fourth string.
    /// </summary>
    internal sealed class FormatStepB1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next;

      internal FormatStepB1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next) {
        this.next = next;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
        return new FormatStepB2(next.Invoke(arg));
      }
    }

    /// <summary>
    /// Predicate matching a guard input record whose GuardName equals the captured name.
    /// </summary>
    internal sealed class InputNamed : FSharpFunc<GuardInputRecord, bool> {
      public string name;

      internal InputNamed(string name) {
        this.name = name;
      }

      public override bool Invoke(GuardInputRecord input) {
        return string.Equals(input.GuardName, name);
      }
    }

    /// <summary>
    /// Final link of the three-string C chain, with the same shape as FormatStepA3.
    /// </summary>
    internal sealed class FormatStepC3 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;

      internal FormatStepC3(FSharpFunc<string, string> next) {
        this.next = next;
      }

      public override string Invoke(string arg) {
        return next.Invoke(arg);
      }
    }

    internal sealed class FormatStepC2 : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;

      internal FormatStepC2(FSharpFunc<string, FSharpFunc<string, string>> next) {
        this.next = next;
      }

      public override FSharpFunc<string, string> Invoke(string arg) {
        return new FormatStepC3(next.Invoke(arg));
      }
    }

    /// <summary>
    /// Entry of the C chain, which takes three strings through C1, C2 and C3 exactly as the A chain
    /// does.
    /// </summary>
    internal sealed class FormatStepC1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next;

      internal FormatStepC1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next) {
        this.next = next;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
        return new FormatStepC2(next.Invoke(arg));
      }
    }

    /// <summary>
    /// Predicate matching a work item by QualifiedId; the captured field is called name but is
    /// compared with the id.
    /// </summary>
    internal sealed class WorkNamed : FSharpFunc<IrWork, bool> {
      public string name;

      internal WorkNamed(string name) {
        this.name = name;
      }

      public override bool Invoke(IrWork work) {
        return string.Equals(work.QualifiedId, name);
      }
    }

    /// <summary>
    /// Maps a reference name to Ok (name, dynamic reference) or to an error, using
    /// classifyReference on the captured environment.
    /// </summary>
    internal sealed class ResolveDynamicRef : FSharpFunc<string, FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError>> {
      public GuardEnvironment env;

      internal ResolveDynamicRef(GuardEnvironment env) {
        this.env = env;
      }

      public override FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError> Invoke(string name) {
        FSharpResult<Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>, TypedInputError> classified = classifyReference(env, name);
        // Errors from classifyReference pass through unchanged and keep their own code.
        if (classified.IsError) {
          return FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError>.NewError(classified.ErrorValue);
        }
        // Item2 of the classified pair, an optional scalar value, is ignored here; only the
        // optional dynamic reference decides the outcome.
        FSharpOption<GuardDynamicRef> dynamicRef = classified.ResultValue.Item1;
        if (dynamicRef != null) {
          return FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError>.NewOk(new Tuple<string, GuardDynamicRef>(name, dynamicRef.Value));
        }
        // A name that classifies without a dynamic reference counts as a fixed input and yields
        // code "TYPED_INPUT_UNSUPPORTED", with the name as third argument and an empty string as
        // fourth.
        return FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError>.NewError(
          new TypedInputError("TYPED_INPUT_UNSUPPORTED", "Folded guard retains a fixed input", name, ""));
      }
    }
  }
}
