/*
 * Runs a guard condition given as an F# function, reports its outcome to an optional observer and
 * passes the result or exception back to the caller. guard invokes the action, then calls
 * observeOption with the boolean and a GUARD_TRUE or GUARD_FALSE reason. If the action throws, it
 * reports no result with INPUT_EVALUATION_ERROR instead. observeOption builds the decision,
 * rendering environment values through the shared ObservationTextFormatter.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class SilsControlObservation
    {
        public static bool guard(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, int scan, string owner, FSharpOption<string> expression, FSharpMap<string, ScalarValue> environment, FSharpFunc<Unit, bool> action)
        {
            try
            {
                // F# represents the unit value as null, so passing null is how a Unit argument is
                // supplied.
                bool result = action.Invoke(null);
                observeOption(
                    observer,
                    scan,
                    owner,
                    expression,
                    environment,
                    FSharpOption<bool>.Some(result),
                    result ? "GUARD_TRUE" : "GUARD_FALSE");
                return result;
            }
            catch
            {
                // The failure is reported before rethrowing, and the bare throw keeps the original
                // exception and stack trace.
                observeOption(observer, scan, owner, expression, environment, FSharpOption<bool>.None, "INPUT_EVALUATION_ERROR");
                throw;
            }
        }

        /// <summary>
        /// Reports one guard outcome as a control decision, with the environment rendered as
        /// text. Without an observer nothing happens; an observer that throws cannot change the
        /// guard's result.
        /// </summary>
        internal static void observeOption(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, int scan, string owner, FSharpOption<string> expression, FSharpMap<string, ScalarValue> environment, FSharpOption<bool> result, string reason)
        {
            // An F# None option is represented as null, so this null test is the "no observer"
            // case.
            if (observer == null)
                return;
            // The identifier joins scan, owner and expression text; with scan 3, owner "M1" and no
            // expression it is "scan:3|owner:M1|guard:".
            ControlRuntimeDecision decision = new ControlRuntimeDecision(
                "scan:" + scan + "|owner:" + owner + "|guard:" + (expression == null ? "" : expression.Value),
                scan,
                owner,
                "CONDITION_EVALUATION",
                "SILS_GUARD",
                result,
                reason,
                expression,
                MapModule.OfList(ListModule.Map(ObservationTextFormatter.Instance, MapModule.ToList(environment))));
            try
            {
                observer.Value.Invoke(decision);
            }
            catch (Exception)
            {
            }
        }

        internal sealed class ObservationTextFormatter : FSharpFunc<Tuple<string, ScalarValue>, Tuple<string, string>>
        {
            internal static readonly ObservationTextFormatter Instance = new ObservationTextFormatter();

            internal ObservationTextFormatter()
            {
            }

            public override Tuple<string, string> Invoke(Tuple<string, ScalarValue> entry)
            {
                string name = entry.Item1;
                ScalarValue value = entry.Item2;
                // Each value is wrapped as a literal expression so that it is rendered the same
                // way expression text is rendered.
                return new Tuple<string, string>(name, TypedInput.expressionText(ScalarExpression.NewScalarLiteral(value)));
            }
        }
    }
}
