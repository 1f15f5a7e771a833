using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

public static partial class ClosedInitialGuard
{
    internal sealed partial class FieldNameMatch
    {
        public string name;
    }

    internal sealed partial class aeq
    {
        public ForkWriteTrack track;
        public int root;
    }

    /// <summary>
    /// A scalar as JSON text, for messages: booleans and numbers as JSON literals, strings quoted,
    /// and the unmeasured / not-applicable markers as null.
    /// </summary>
    internal static string scalarJson(ScalarValue value)
    {
        switch (value)
        {
            case ScalarValue.BooleanValue b:
                return b.Item ? "true" : "false";
            case ScalarValue.IntegerValue i:
                return JsonSerializer.Serialize(i.Item, readableJson);
            case ScalarValue.RealValue r:
                return JsonSerializer.Serialize(r.Item, readableJson);
            case ScalarValue.LRealValue l:
                return JsonSerializer.Serialize(l.Item, readableJson);
            case ScalarValue.StringValue s:
                return JsonSerializer.Serialize(s.Item, readableJson);
            default:
                return "null";
        }
    }

    /// <summary>
    /// The guard environment of a project, built once per project instance.
    /// </summary>
    public static GuardEnvironment environment(ControlProjectIr ir) => environmentCache.GetValue(ir, BuildEnvironmentEntry.Invoke);

    /// <summary>
    /// Bindings, product fields, fixed values, observe aliases, token initial values and the
    /// description of every guard input of a project.
    /// </summary>
    internal static GuardEnvironment buildEnvironment(ControlProjectIr ir)
    {
        FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bound = !ir.Products.IsEmpty
            ? IrInputBindings.createWithAllProducts(ir)
            : IrInputBindings.create(ir, null);
        FSharpList<ScalarBinding> bindings = require(bound);
        FSharpList<IrScalarField> productFields = ListModule.DistinctBy(FuncConvert.FromFunc<IrScalarField, string>(fieldName), ListModule.Collect(FuncConvert.FromFunc<IrProductSchema, FSharpList<IrScalarField>>(ClosedInitialGuard.productFields), selectedProducts(ir)));
        bool isV1 = string.Equals(ir.LanguageVersion, "ds2/v1");
        var statics = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
        var aliases = new Dictionary<string, string>(StringComparer.Ordinal);
        var hints = new Dictionary<string, string>(StringComparer.Ordinal);
        var inputs = new List<GuardInputRecord>();
        FSharpOption<ScalarValue> snapshotOf(string name)
        {
            FSharpOption<ScalarValue> found = MapModule.TryFind(name, ir.InputSnapshot);
            return found != null && !found.Value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer) ? found : null;
        }
        foreach (IrScopedVariable variable in ir.Variables)
        {
            Tuple<FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool> decoded = decodeVariable(variable);
            string name = variable.QualifiedName;
            string hint = snapshotHint(name, decoded.Item1);
            hints[name] = hint;
            FSharpOption<ScalarValue> snapshot = snapshotOf(name);
            string source;
            FSharpOption<ScalarValue> value;
            if (snapshot != null)
            {
                source = "INPUT_SNAPSHOT";
                value = snapshot;
            }
            else if (variable.Declaration.AddressOpt != null)
            {
                source = "UNMEASURED_PHYSICAL_INPUT";
                value = null;
            }
            else if (decoded.Item3 && isV1)
            {
                source = "UNMEASURED_WRITABLE_LEGACY_PROFILE";
                value = null;
            }
            else if (decoded.Item2 == null)
            {
                source = "UNMEASURED_NO_INITIAL";
                value = null;
            }
            else
            {
                source = "DECLARED_INITIAL";
                value = decoded.Item2;
            }
            if (value != null)
                statics[name] = value.Value;
            inputs.Add(new GuardInputRecord(name, variable.Declaration.Name, "variable", variable.Declaration.TypeName, source, value, decoded.Item3 && value != null && source == "DECLARED_INITIAL", decoded.Item3, false, null, hint));
        }
        foreach (IrScopedObserve observe in ir.Observes)
        {
            string name = observe.QualifiedName;
            string hint = snapshotHint(name, observe.Field.Kind);
            hints[name] = hint;
            FSharpOption<IrWork> target = aliasTarget(ir, observe);
            FSharpOption<ScalarValue> snapshot = snapshotOf(name);
            if (target != null)
                aliases[name] = target.Value.Id;
            else if (snapshot != null)
                statics[name] = snapshot.Value;
            string source = target != null ? "WORK_ALIAS" : snapshot != null ? "INPUT_SNAPSHOT" : "UNMEASURED_PHYSICAL_INPUT";
            inputs.Add(new GuardInputRecord(name, observe.Declaration.Name, "observe", observe.Declaration.TypeName, source, snapshot, false, false, false, target == null ? null : FSharpOption<string>.Some(target.Value.Id), hint));
        }
        var tokenInitial = new Dictionary<string, ScalarValue>(StringComparer.Ordinal);
        var notApplicable = new HashSet<string>(StringComparer.Ordinal);
        foreach (IrScalarField field in productFields)
        {
            string name = "token." + field.Name;
            string hint = snapshotHint(name, field.Kind);
            hints[name] = hint;
            FSharpOption<ScalarValue> recorded = MapModule.TryFind(name, ir.InputSnapshot);
            FSharpOption<ScalarValue> value = null;
            string source;
            if (recorded != null && recorded.Value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer))
            {
                notApplicable.Add(field.Name);
                source = "NOT_APPLICABLE";
            }
            else if (recorded != null && !recorded.Value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer))
            {
                value = recorded;
                source = "INPUT_SNAPSHOT";
            }
            else if (field.DefaultValue != null && field.Errors.IsEmpty)
            {
                value = field.DefaultValue;
                source = "DECLARED_INITIAL";
            }
            else
            {
                source = "UNMEASURED_NO_INITIAL";
            }
            if (value != null)
                tokenInitial[name] = value.Value;
            inputs.Add(new GuardInputRecord(name, field.Name, "token", field.RawTypeName, source, value, false, true, false, null, hint));
        }
        return new GuardEnvironment(ir, bindings, productFields,
            MapModule.OfSeq(statics.Select(p => Tuple.Create(p.Key, p.Value))),
            MapModule.OfSeq(aliases.Select(p => Tuple.Create(p.Key, p.Value))),
            new FSharpSet<string>(productFields.Select(fieldName)),
            new FSharpSet<string>(notApplicable),
            MapModule.OfSeq(tokenInitial.Select(p => Tuple.Create(p.Key, p.Value))),
            ListModule.OfSeq(inputs),
            MapModule.OfSeq(hints.Select(p => Tuple.Create(p.Key, p.Value))),
            new Dictionary<string, FSharpResult<GuardProgram, TypedInputError>>(StringComparer.Ordinal));
    }

    /// <summary>
    /// A reference as the guard reads it: a fixed value (static input) or a dynamic reference
    /// (Work finish or token field); anything else is unmeasured.
    /// </summary>
    internal static FSharpResult<Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>, TypedInputError> classifyReference(GuardEnvironment env, string name)
    {
        FSharpOption<ScalarValue> fixedValue = MapModule.TryFind(name, env.GuardStatics);
        if (fixedValue != null)
            return FSharpResult<Tuple<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>, TypedInputError>.NewOk(Tuple.Create<FSharpOption<GuardDynamicRef>, FSharpOption<ScalarValue>>(null, fixedValue));
        return resolveDynamicReference(env, name, null);
    }

    /// <summary>
    /// An evaluation error of a guard: arithmetic faults are model faults, anything else is an
    /// unavailable input.
    /// </summary>
    internal static T raiseEvaluation<T>(GuardEnvironment env, string role, string workId, string expression, TypedInputError error) =>
        isArithmeticFault(error) ? raiseArithmeticFault<T>(role, workId, expression, error) : raiseFor<T>(FSharpOption<GuardEnvironment>.Some(env), error);

    /// <summary>
    /// Compiles a guard in a Work's scope, folds its fixed inputs and classifies the rest; no
    /// expression is the constant fallback. Results are kept per scope and expression.
    /// </summary>
    internal static FSharpResult<GuardProgram, TypedInputError> guardProgram(GuardEnvironment env, string scope, bool fallback, FSharpOption<string> expression)
    {
        if (expression == null || string.IsNullOrWhiteSpace(expression.Value))
            return FSharpResult<GuardProgram, TypedInputError>.NewOk(GuardProgram.NewStaticGuard(fallback));
        string key = scope + "\n" + expression.Value;
        lock (env.GuardPrograms)
        {
            if (env.GuardPrograms.TryGetValue(key, out FSharpResult<GuardProgram, TypedInputError> cached))
                return cached;
        }
        string language = env.GuardIr.LanguageVersion;
        FSharpResult<ScalarExpression, TypedInputError> compiled = TypedInput.compileExecutionGuard(language, scope, env.GuardBindings, expression.Value);
        FSharpResult<GuardProgram, TypedInputError> result;
        if (compiled.IsError)
            result = FSharpResult<GuardProgram, TypedInputError>.NewError(compiled.ErrorValue);
        else
        {
            FSharpResult<ScalarExpression, TypedInputError> folded = foldExpression(env, language, compiled.ResultValue);
            result = folded.IsError ? FSharpResult<GuardProgram, TypedInputError>.NewError(folded.ErrorValue) : classify(env, folded.ResultValue);
        }
        lock (env.GuardPrograms)
            env.GuardPrograms[key] = result;
        return result;
    }

    internal static FSharpResult<GuardProgram, TypedInputError> workProgram(GuardEnvironment env, IrWork work, bool fallback, FSharpOption<string> expression) =>
        guardProgram(env, IrInputBindings.workScope(work), fallback, expression);

    public static GuardProgram requireWorkProgram(GuardEnvironment env, IrWork work, bool fallback, FSharpOption<string> expression) =>
        requireIn(env, workProgram(env, work, fallback, expression));

    /// <summary>
    /// The value of a Work guard in the initial state (initial Work facts and initial token values).
    /// </summary>
    public static bool requireWorkInitialValue(ControlProjectIr ir, IrWork work, bool fallback, FSharpOption<string> expression)
    {
        GuardEnvironment env = environment(ir);
        return evaluateRequired(env, FSharpFunc<string, bool>.FromConverter(workId => initialFinishOf(env, workId)), env.GuardTokenInitial, work, fallback, expression);
    }

    internal static FSharpResult<GuardProgram, TypedInputError> callGuardProgram(GuardEnvironment env, IrWork callerWork, IrCallSpec call) =>
        guardProgram(env, IrInputBindings.workScope(callerWork), true, call.WhenExpr);

    internal static FSharpResult<GuardProgram, TypedInputError> callWhileGuardProgram(GuardEnvironment env, IrWork callerWork, IrCallSpec call) =>
        guardProgram(env, IrInputBindings.workScope(callerWork), true, call.WhileExpr);

    /// <summary>
    /// One (field, kind, initial) per token register: the product fields that a guard reads or a
    /// Work assigns, in declaration order.
    /// </summary>
    public static FSharpList<Tuple<string, ScalarKind, ScalarValue>> materializedTokenFields(GuardEnvironment env)
    {
        var fields = new HashSet<string>(StringComparer.Ordinal);
        foreach (IrWork work in env.GuardIr.Works)
        {
            foreach (FSharpOption<string> guard in new[] { work.WhenExpr, work.SkipWhenExpr, work.WhileExpr })
                collectGuardFields(fields, workProgram(env, work, true, guard));
            foreach (IrInterlockSpec interlock in work.Interlocks)
                collectGuardFields(fields, workProgram(env, work, true, FSharpOption<string>.Some(interlock.Expr)));
            foreach (IrCallSpec call in work.CallBindings)
            {
                collectGuardFields(fields, callGuardProgram(env, work, call));
                collectGuardFields(fields, callWhileGuardProgram(env, work, call));
            }
            foreach (string field in assignedFields(work))
                fields.Add(field);
            // A field an assignment reads needs its register too (the value it reads).
            foreach (TokenAssignOp op in work.TokenOps)
            {
                FSharpResult<ScalarExpression, TypedInputError> read = TypedInput.compileExecution(env.GuardIr.LanguageVersion, IrInputBindings.workScope(work), env.GuardBindings, op.ExprText);
                if (read.IsOk) foreach (string name in TypedInput.dry(read.ResultValue)) if (name.StartsWith("token.", StringComparison.Ordinal)) fields.Add(name.Substring(6));
            }
        }
        return ListModule.OfSeq(env.GuardProductFields.Where(field => fields.Contains(field.Name)).SelectMany(field => tokenFieldSlot(env, field, null)));
    }

    public static bool workHasOwnSensorInput(IrWork work) =>
        ListModule.Exists(FuncConvert.FromFunc<AstInputSpec, bool>(hasChannel), StructuredIoSpec.parseSpecs(work.IoSpecs).Inputs);

    public static bool workHasOwnActuatorOutput(IrWork work) =>
        ListModule.Exists(FuncConvert.FromFunc<AstOutputSpec, bool>(hasChannel), StructuredIoSpec.parseSpecs(work.IoSpecs).Outputs);

    public static bool callHasSensorInput(IrCallSpec cb) =>
        ListModule.Exists(FuncConvert.FromFunc<AstInputSpec, bool>(hasChannel), StructuredIoSpec.parseSpecs(cb.IoSpecs).Inputs);

    public static bool callHasActuatorOutput(IrCallSpec cb) =>
        ListModule.Exists(FuncConvert.FromFunc<AstOutputSpec, bool>(hasChannel), StructuredIoSpec.parseSpecs(cb.IoSpecs).Outputs);

    /// <summary>
    /// A Work may not complete on scan zero when it needs a scan of its own, or when a Call drives
    /// it through an actuator output or observes it through a sensor input.
    /// </summary>
    public static bool workForbidsZeroScanInstantCompleteWithIr(ControlProjectIr ir, IrWork work) =>
        workForbidsZeroScanInstantComplete(work) || (effectiveClosedDurationMs(work) <= 0 && (workHasIncomingCallActuatorOutput(ir, work) || workHasIncomingCallSensorInput(ir, work)));
}
