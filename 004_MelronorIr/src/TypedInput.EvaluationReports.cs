using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class TypedInput
{
    /// <summary>
    /// A binary operator with a non-applicable operand under Kleene evaluation: "and" is false
    /// when either side is false and "or" is true when either side is true; every other case, and
    /// every other operator, stays non-applicable.
    /// </summary>
    internal static ScalarValue applyMissing(bool allowModulo, string op, ScalarValue left, ScalarValue right, Unit unitVar)
    {
        if (op == "and" && (left is ScalarValue.BooleanValue { Item: false } || right is ScalarValue.BooleanValue { Item: false }))
            return ScalarValue.NewBooleanValue(false);
        if (op == "or" && (left is ScalarValue.BooleanValue { Item: true } || right is ScalarValue.BooleanValue { Item: true }))
            return ScalarValue.NewBooleanValue(true);
        return ScalarValue.NotApplicableValue;
    }

    /// <summary>Evaluation deferred for <see cref="protect{T}"/>.</summary>
    [Serializable]
    internal sealed class KleeneEvaluation : FSharpFunc<Unit, ScalarValue>
    {
        public bool allowModulo;
        public bool allowNaKleene;
        public FSharpMap<string, ScalarValue> environment;
        public ScalarExpression expression;

        internal KleeneEvaluation(bool allowModulo, bool allowNaKleene, FSharpMap<string, ScalarValue> environment, ScalarExpression expression)
        {
            this.allowModulo = allowModulo;
            this.allowNaKleene = allowNaKleene;
            this.environment = environment;
            this.expression = expression;
        }

        public override ScalarValue Invoke(Unit unitVar) => evaluateNode(allowModulo, allowNaKleene, environment, expression);
    }

    /// <summary>One observation per subexpression of a guard report.</summary>
    [Serializable]
    internal sealed class SubexpressionObservation : FSharpFunc<ScalarExpression, ScalarObservation>
    {
        public string scope;
        public FSharpList<ScalarBinding> bindings;
        public FSharpMap<string, ScalarValue> environment;

        internal SubexpressionObservation(string scope, FSharpList<ScalarBinding> bindings, FSharpMap<string, ScalarValue> environment)
        {
            this.scope = scope;
            this.bindings = bindings;
            this.environment = environment;
        }

        public override ScalarObservation Invoke(ScalarExpression expression) => observeExpression(scope, bindings, environment, expression);
    }

    /// <summary>Field value check deferred for <see cref="protect{T}"/>.</summary>
    [Serializable]
    internal sealed class FieldValueValidation : FSharpFunc<Unit, ScalarValue>
    {
        public IrScalarField field;
        public ScalarValue value;

        internal FieldValueValidation(IrScalarField field, ScalarValue value)
        {
            this.field = field;
            this.value = value;
        }

        public override ScalarValue Invoke(Unit unitVar) => checkedFieldValue(field, value);
    }
}
