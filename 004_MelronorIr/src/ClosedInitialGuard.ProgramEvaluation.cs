/*
 * Turns guard expressions into guard programs, evaluates them, and converts their errors into
 * exceptions. foldAndClassify walks an expression tree and does four things: it keeps references
 * to recorded scalar inputs, replaces other bound references with the constant that
 * classifyReference supplies, short-circuits "and"/"or" over Boolean literals, and evaluates
 * subtrees whose operands are all literal. classify checks that the folded result is Boolean and
 * returns either a static guard or a dynamic guard paired with its distinct scan-dependent
 * references. conjunction ANDs programs together, and evaluateProgram resolves dynamic references
 * from Finish facts and tokens. The raise helpers format TypedInputError values into
 * GuardInputUnavailableException or GuardArithmeticFaultException messages.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    public static partial class ClosedInitialGuard
    {
        internal static FSharpResult<GuardProgram, TypedInputError> classify(GuardEnvironment env, ScalarExpression folded)
        {
            // Kind inference runs before any reference is checked, so a type error is reported
            // ahead of reference errors.
            var kind = TypedInput.inferExecutionKind(env.GuardIr.LanguageVersion, folded);
            if (kind.IsError)
            {
                return FSharpResult<GuardProgram, TypedInputError>.NewError(kind.ErrorValue);
            }
            // A well-typed expression of any non-Boolean kind is rejected here with
            // TYPED_INPUT_TYPE and empty reference and expression fields.
            if (!kind.ResultValue.Equals(ScalarKind.BooleanKind))
            {
                return FSharpResult<GuardProgram, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_TYPE",
                    "A guard must have Boolean type", "", ""));
            }
            if (folded is ScalarExpression.ScalarLiteral { item: ScalarValue.BooleanValue literal })
            {
                // Already constant: even an unmeasured field subtree is irrelevant.
                return FSharpResult<GuardProgram, TypedInputError>.NewOk(GuardProgram.NewStaticGuard(literal.item));
            }
            // Each distinct dynamic reference name is classified once. A successful classification
            // that carries no dynamic reference in Item1 becomes TYPED_INPUT_UNKNOWN_REFERENCE
            // with the name as its reference.
            var references = ListModule.Map(FuncConvert.FromFunc((string name) =>
                {
                    var classification = classifyReference(env, name);
                    if (classification.IsError)
                    {
                        return FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError>.NewError(classification.ErrorValue);
                    }
                    var dynamicReference = classification.ResultValue.Item1;
                    return dynamicReference is not null
                        ? FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError>.NewOk(
                            new Tuple<string, GuardDynamicRef>(name, dynamicReference.Value))
                        : FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError>.NewError(
                            new TypedInputError("TYPED_INPUT_UNKNOWN_REFERENCE", "Reference was not bound before folding", name, ""));
                }),
                ListModule.Distinct(dynamicReferences(folded)));
            // TryPick stops at the first Error in list order, so when several names fail only the
            // earliest distinct one is reported.
            var firstError = ListModule.TryPick(FuncConvert.FromFunc((FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError> x) =>
                x.IsError ? FSharpOption<TypedInputError>.Some(x.ErrorValue) : null), references);
            if (firstError is not null)
            {
                return FSharpResult<GuardProgram, TypedInputError>.NewError(firstError.Value);
            }
            // No Error remains at this point, so Choose keeps every name-reference pair in its
            // original order.
            return FSharpResult<GuardProgram, TypedInputError>.NewOk(GuardProgram.NewDynamicGuard(folded,
                ListModule.Choose(FuncConvert.FromFunc((FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError> x) =>
                    x.IsOk ? FSharpOption<Tuple<string, GuardDynamicRef>>.Some(x.ResultValue) : null), references)));
        }

        /// <summary>
        /// ANDs the programs in rest into acc from left to right. A static true element is skipped,
        /// while a static false element or a static false accumulator returns static false at once.
        /// Two dynamic guards merge into an "and" node. Example: acc = static true and rest =
        /// [dynamic a; dynamic b] gives dynamic (a and b). acc = dynamic a and rest = [static
        /// false] gives static false.
        /// </summary>
        internal static GuardProgram conjunction(GuardProgram acc, FSharpList<GuardProgram> rest)
        {
            while (true)
            {
                // An empty F# list has a null tail, which ends the loop and returns whatever has
                // been accumulated.
                if (rest.TailOrNull is null) { return acc; }
                var head = rest;
                if (head.HeadOrDefault is GuardProgram.StaticGuard stuck)
                {
                    if (!stuck.item) { return GuardProgram.NewStaticGuard(false); }
                    rest = head.TailOrNull;
                    continue;
                }
                // Any element that is not static is cast to a dynamic guard.
                var current = (GuardProgram.DynamicGuard)head.HeadOrDefault;
                var references = current._references;
                var expression = current._expression;
                // A static true accumulator is replaced by the first dynamic element, so "true and
                // x" never appears in the built expression.
                if (acc is GuardProgram.StaticGuard definitive)
                {
                    if (!definitive.item) { return GuardProgram.NewStaticGuard(false); }
                    rest = head.TailOrNull;
                    acc = GuardProgram.NewDynamicGuard(expression, references);
                    continue;
                }
                var accumulated = (GuardProgram.DynamicGuard)acc;
                var priorReferences = accumulated._references;
                var priorExpression = accumulated._expression;
                rest = head.TailOrNull;
                // The two reference lists are appended and deduplicated, so a pair shared by both
                // sides appears only once.
                acc = GuardProgram.NewDynamicGuard(
                    ScalarExpression.NewScalarBinary("and", priorExpression, expression),
                    ListModule.Distinct(ListModule.Append(priorReferences, references)));
            }
        }

        /// <summary>
        /// A static program returns its constant without reading env, finishOf or tokens. For a
        /// dynamic program, DynamicRefScalar turns each name-reference pair into a map entry, and
        /// the stored expression is evaluated against that map using the IR language version.
        /// </summary>
        public static FSharpResult<bool, TypedInputError> evaluateProgram(GuardEnvironment env, FSharpFunc<string, bool> finishOf, FSharpMap<string, ScalarValue> tokens, GuardProgram program)
        {
            return program is not GuardProgram.DynamicGuard guard
                ? FSharpResult<bool, TypedInputError>.NewOk(((GuardProgram.StaticGuard)program).item)
                : TypedInput.evaluateExecutionGuard(env.GuardIr.LanguageVersion,
                    MapModule.OfList(ListModule.Map(new DynamicRefScalar(env, finishOf, tokens), guard._references)),
                    guard._expression);
        }

        /// <summary>
        /// At initial state, a Work counts as finished when the Work with that id is initially
        /// finished.
        /// </summary>
        internal static bool initialFinishOf(GuardEnvironment env, string workId)
        {
            // Delegates the test for each Work to IsFinishedWork; an id that matches no Work
            // yields false.
            return ListModule.Exists(new IsFinishedWork(workId), env.GuardIr.Works);
        }

        public static FSharpResult<bool, TypedInputError> evaluateWorkAt(GuardEnvironment env, FSharpFunc<string, bool> finishOf, FSharpMap<string, ScalarValue> tokens, IrWork work, bool fallback, FSharpOption<string> expression)
        {
            // Errors from building the program and from evaluating it are both returned as Error
            // values rather than thrown.
            var checkedProgram = workProgram(env, work, fallback, expression);
            if (checkedProgram.IsError) { return FSharpResult<bool, TypedInputError>.NewError(checkedProgram.ErrorValue); }
            return evaluateProgram(env, finishOf, tokens, checkedProgram.ResultValue);
        }

        internal static FSharpResult<bool, TypedInputError> run(string languageVersion, string scope, FSharpList<ScalarBinding> bindings, FSharpMap<string, ScalarValue> environment, string source)
        {
            // A compile error is returned directly, and environment is only read once compilation
            // succeeds.
            var compiled = TypedInput.compileExecutionGuard(languageVersion, scope, bindings, source);
            return compiled.IsError
                ? FSharpResult<bool, TypedInputError>.NewError(compiled.ErrorValue)
                : TypedInput.evaluateExecutionGuard(languageVersion, environment, compiled.ResultValue);
        }

        internal static string formatError(TypedInputError error)
        {
            // For example, code C, reference r and message m produce
            // "GUARD-E422_UNSUPPORTED_OR_UNMEASURED: C [r] m."
            return $"GUARD-E422_UNSUPPORTED_OR_UNMEASURED: {error.Code} [{error.Reference}] {error.Message}.";
        }

        /// <summary>
        /// Never returns normally. The generic T lets callers use it where a value of any type is
        /// expected. The error's Reference is looked up in GuardHints only when env is Some; a
        /// missing env or a missing hint gives an empty state root URI.
        /// </summary>
        internal static T raiseFor<T>(FSharpOption<GuardEnvironment> env, TypedInputError error)
        {
            var stateRoot = env is null ? null : MapModule.TryFind(error.Reference, env.Value.GuardHints);
            var stateRootUri = stateRoot is null ? "" : stateRoot.Value;
            // Unmeasured and TOKEN_ errors get the bare formatted text, and every other code gets
            // an extra sentence about the inputs closed guards may use.
            var message = error.Code == "TYPED_INPUT_UNMEASURED" || error.Code.StartsWith("TOKEN_", StringComparison.Ordinal)
                ? formatError(error)
                : $"{formatError(error)} Closed SILS guards use declared initial values and the fixed inputSnapshot argument.";
            throw new GuardInputUnavailableException(message, error.Reference, stateRootUri);
        }

        /// <summary>
        /// SPEC-01 §4.3: int32 overflow, division/modulo by zero, and non-finite float are model faults
        /// (DS2-R505_ARITHMETIC_FAULT).
        /// </summary>
        public static bool isArithmeticFault(TypedInputError error)
        {
            // A divide-by-zero is matched by its code alone. A range error counts only when its
            // message contains "overflow" or "Non-finite", ignoring case, so for example
            // TYPED_INPUT_RANGE with "Int32 OVERFLOW" is a fault. Any other range error is not.
            return error.Code == "TYPED_INPUT_DIVIDE_BY_ZERO"
                   || (error.Code == "TYPED_INPUT_RANGE"
                       && (error.Message.IndexOf("overflow", StringComparison.OrdinalIgnoreCase) >= 0
                           || error.Message.IndexOf("Non-finite", StringComparison.OrdinalIgnoreCase) >= 0));
        }

        internal static T raiseArithmeticFault<T>(string role, string workId, string expression, TypedInputError error)
        {
            // The error's own Reference is the preferred source, and the whole expression text is
            // used when that reference is null or empty.
            var expressionSource = string.IsNullOrEmpty(error.Reference) ? expression : error.Reference;
            var message = $"DS2-R505_ARITHMETIC_FAULT: {error.Code} [{expressionSource}] {error.Message} while evaluating {role} of Work {workId}: {expression}. SPEC-01 §4.3 diagnoses int32 overflow, division/modulo by zero, and non-finite float (NaN/Inf) as a model fault; change the expression or the values that reach it.";
            // The exception carries the source, code, expression and Work id as separate values as
            // well as inside the message.
            throw new GuardArithmeticFaultException(message, expressionSource, error.Code, expression, workId);
        }

        internal static T require<T>(FSharpResult<T, TypedInputError> result)
        {
            // Passes no environment, so the raised exception gets an empty state root URI.
            return result.IsOk ? result.ResultValue : raiseFor<T>(null, result.ErrorValue);
        }

        internal static T requireIn<T>(GuardEnvironment env, FSharpResult<T, TypedInputError> result)
        {
            // Passes env, so the state root hint for the error's reference is looked up.
            return result.IsOk ? result.ResultValue : raiseFor<T>(FSharpOption<GuardEnvironment>.Some(env), result.ErrorValue);
        }

        internal static bool evaluateRequired(GuardEnvironment env, FSharpFunc<string, bool> finishOf, FSharpMap<string, ScalarValue> tokens, IrWork work, bool defaultValue, FSharpOption<string> expression)
        {
            var checkedProgram = workProgram(env, work, defaultValue, expression);
            // Errors while building the program go through raiseFor, so they surface as
            // GuardInputUnavailableException.
            if (checkedProgram.IsError) { return raiseFor<bool>(FSharpOption<GuardEnvironment>.Some(env), checkedProgram.ErrorValue); }
            var program = checkedProgram.ResultValue;
            var result = evaluateProgram(env, finishOf, tokens, program);
            // Evaluation errors go through raiseEvaluation with the role "a guard", the Work id,
            // and the expression text, which is empty when none was given.
            return result.IsOk
                ? result.ResultValue
                : raiseEvaluation<bool>(env, "a guard", work.Id,
                    FSharpOption<string>.get_IsSome(expression) ? expression.Value : "", result.ErrorValue);
        }

        /// <summary>
        /// Targets that emit only constants accept just a static guard. A dynamic guard always
        /// throws and lists every scan-dependent reference, with Finish facts written as
        /// Work(id).Finish.
        /// </summary>
        public static string compileWork(ControlProjectIr ir, IrWork work, bool defaultValue, FSharpOption<string> expression)
        {
            var env = environment(ir);
            // requireWorkProgram is expected to throw for an invalid guard, so only a built
            // program reaches the checks below.
            var program = requireWorkProgram(env, work, defaultValue, expression);
            if (program is not GuardProgram.DynamicGuard guard)
            {
                // A static program compiles to the literal text TRUE or FALSE.
                return ((GuardProgram.StaticGuard)program).item ? "TRUE" : "FALSE";
            }
            // Each reference is rendered as Work(id).Finish or token.field, and the comma-joined
            // list becomes both the bracketed message part and the exception's reference.
            var references = ListModule.Map(FuncConvert.FromFunc((Tuple<string, GuardDynamicRef> reference) => reference.Item2 is GuardDynamicRef.WorkFinishRef finish
                    ? $"Work({finish._workId}).Finish"
                    : $"token.{((GuardDynamicRef.TokenFieldRef)reference.Item2)._field}"),
                guard._references);
            var joined = string.Join(", ", references);
            throw new GuardInputUnavailableException(
                $"GUARD-E422_UNSUPPORTED_OR_UNMEASURED: GUARD_DYNAMIC_NOT_FOLDABLE [{joined}] This target folds guards to constants, but the guard reads scan-dependent state (Work Finish or a written token field).",
                joined, "");
        }

        internal static FSharpOption<GuardInputRecord> findScalarInput(GuardEnvironment env, string name)
        {
            // Takes the first input record whose GuardName equals name.
            var selected = ListModule.TryFind(FuncConvert.FromFunc((GuardInputRecord candidate) => candidate.GuardName == name), env.GuardInputs);
            if (selected is null)
            {
                return null;
            }
            var input = selected.Value;
            // A record counts only when it comes from DECLARED_INITIAL with a non-null value, or
            // from INPUT_SNAPSHOT. Any other record gives None, just as no match does.
            return (input.GuardSource == "DECLARED_INITIAL" && input.GuardValue != null) || input.GuardSource == "INPUT_SNAPSHOT"
                ? FSharpOption<GuardInputRecord>.Some(input)
                : null;
        }

        internal static FSharpOption<ScalarValue> scalarValueForReference(ControlProjectIr ir, string name)
        {
            // A variable matches by qualified name, by system name plus declaration name, or by
            // bare declaration name. The first match in list order wins, so a bare name shared
            // across systems resolves to the earliest one.
            var selected = ListModule.TryFind(FuncConvert.FromFunc((IrScopedVariable candidate) =>
                candidate.QualifiedName == name || candidate.SystemName + "." + candidate.Declaration.Name == name || candidate.Declaration.Name == name),
                ir.Variables);
            if (selected is not null)
            {
                // Returns the second item of decodeVariable, which is the variable's decoded value
                // option.
                return decodeVariable(selected.Value).Item2;
            }
            return null;
        }

        internal static ScalarExpression foldLiteral(ControlProjectIr ir, ScalarExpression node)
        {
            // Evaluates with an empty variable map, so only subtrees without references can
            // succeed.
            var folded = TypedInput.evaluateExecution(ir.LanguageVersion,
                MapModule.Empty<string, ScalarValue>(), node);
            // On success the value replaces the node as a literal. On any error the node is
            // returned unchanged, so folding itself never raises here.
            if (folded.IsOk)
            {
                return ScalarExpression.NewScalarLiteral(folded.ResultValue);
            }
            return node;
        }

        /// <summary>
        /// Folds node recursively. As a side effect it fills inputs, keyed by reference name, with
        /// each recorded scalar input's guard name, kind and declared value; those references stay
        /// in the tree.
        /// </summary>
        internal static ScalarExpression foldAndClassify(ControlProjectIr ir, string source, GuardEnvironment env,
            Dictionary<string, Tuple<string, ScalarKind, FSharpOption<ScalarValue>>> inputs, ScalarExpression node)
        {
            switch (node)
            {
                case ScalarExpression.ScalarBoundReference bound:
                    string name = bound.item1;
                    ScalarKind kind = bound.item2;
                    var input = findScalarInput(env, name);
                    if (input is not null)
                    {
                        inputs[name] = new Tuple<string, ScalarKind, FSharpOption<ScalarValue>>(
                            input.Value.GuardName, kind, scalarValueForReference(ir, name));
                        return node;
                    }
                    // A bound reference that is not an input is classified. A constant in Item2
                    // replaces the reference as a literal, and a successful classification without
                    // one means scan-dependent state, which this path rejects.
                    var classification = classifyReference(env, name);
                    if (classification.IsOk)
                    {
                        var dynamicReference = classification.ResultValue.Item2;
                        if (dynamicReference is not null) { return ScalarExpression.NewScalarLiteral(dynamicReference.Value); }
                        throw new GuardInputUnavailableException($"GUARD-E422_UNSUPPORTED_OR_UNMEASURED: GUARD_DYNAMIC_NOT_FOLDABLE [{name}] This target folds guards to constants, but the guard reads scan-dependent state (Work Finish or a written token field).", name, "");
                    }
                    // Classification errors keep their code, message and reference but gain source
                    // as the expression before being raised.
                    var error = classification.ErrorValue;
                    return raiseFor<ScalarExpression>(FSharpOption<GuardEnvironment>.Some(env),
                        new TypedInputError(error.Code, error.Message, error.Reference, source));
                // Unbound references cannot be folded and are raised as
                // TYPED_INPUT_UNKNOWN_REFERENCE.
                case ScalarExpression.ScalarReference reference:
                    name = reference.item;
                    return raiseFor<ScalarExpression>(FSharpOption<GuardEnvironment>.Some(env), new TypedInputError("TYPED_INPUT_UNKNOWN_REFERENCE",
                        "Reference was not bound before folding", name, ""));
                case ScalarExpression.ScalarLiteral:
                    return node;
                case ScalarExpression.ScalarUnary unary:
                    ScalarExpression operand = unary.item2;
                    string dynamicOperator = unary.item1;
                    ScalarExpression folded = foldAndClassify(ir, source, env, inputs, operand);
                    ScalarExpression dynamicUnary = ScalarExpression.NewScalarUnary(dynamicOperator, folded);
                    // When the folded operand satisfies literalOnly, the unary node is evaluated
                    // now; if that evaluation fails, it stays a unary node.
                    return literalOnly(folded) ? foldLiteral(ir, dynamicUnary) : dynamicUnary;
                case ScalarExpression.ScalarBinary binary:
                    operand = binary.item3;
                    dynamicOperator = binary.item1;
                    var left = binary.item2;
                    // Both sides are folded before any short-circuit, so inputs still records
                    // references from an operand that is later discarded.
                    var foldedLeft = foldAndClassify(ir, source, env, inputs, left);
                    var foldedRight = foldAndClassify(ir, source, env, inputs, operand);
                    var dynamicBinary = ScalarExpression.NewScalarBinary(dynamicOperator, foldedLeft, foldedRight);
                    if (!literalOnly(foldedLeft) || !literalOnly(foldedRight))
                    {
                        // A constant Boolean operand short-circuits a conjunction or disjunction.
                        bool isBooleanLiteral(ScalarExpression x, bool expected) { return x is ScalarExpression.ScalarLiteral { item: ScalarValue.BooleanValue cb } && cb.item == expected; }
                        // Operator names are compared exactly. For example, "x and false" folds to
                        // false and "x and true" folds to x. The "or" branch below mirrors this
                        // with the roles of true and false swapped.
                        if (string.Equals(dynamicOperator, "and"))
                        {
                            if (isBooleanLiteral(foldedLeft, false) || isBooleanLiteral(foldedRight, false))
                                return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
                            if (isBooleanLiteral(foldedLeft, true)) return foldedRight;
                            if (isBooleanLiteral(foldedRight, true)) return foldedLeft;
                        }
                        else if (string.Equals(dynamicOperator, "or"))
                        {
                            if (isBooleanLiteral(foldedLeft, true) || isBooleanLiteral(foldedRight, true))
                                return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
                            if (isBooleanLiteral(foldedLeft, false)) return foldedRight;
                            if (isBooleanLiteral(foldedRight, false)) return foldedLeft;
                        }
                        return dynamicBinary;
                    }
                    // Both sides are literal here, so the whole binary is evaluated as one node.
                    return foldLiteral(ir, dynamicBinary);
                // Any expression case not matched above throws InvalidOperationException.
                default: throw new InvalidOperationException("Unhandled execution expression.");
            }
        }

        internal static TypedInputError contextualizeError(IrCallSpec call, TypedInputError error)
        {
            // Code, message and expression are kept as they are, and a null or empty Reference is
            // replaced by the call's CallId so the error points at the call.
            return new TypedInputError(error.Code, error.Message,
                string.IsNullOrEmpty(error.Reference) ? call.CallId : error.Reference, error.Expression);
        }
    }
}
