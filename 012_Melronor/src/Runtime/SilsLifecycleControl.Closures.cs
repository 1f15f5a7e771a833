using System;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsLifecycleControl
{
    /// <summary>
    /// An absent expression holds; a present one is evaluated as an execution guard.
    /// </summary>
    internal static bool ExpressionHolds(SilsProgram p, FSharpMap<string, ScalarValue> env, FSharpOption<ScalarExpression> expression) =>
        expression == null || require(TypedInput.evaluateExecutionGuard(p.Ir.LanguageVersion, env, expression.Value));

    /// <summary>The deferred guard of one work, evaluated through the program's compiled guards.</summary>
    [Serializable]
    internal sealed class WorkGateThunk : FSharpFunc<Unit, bool>
    {
        public SilsProgram p;
        public FSharpMap<string, ScalarValue> env;
        public IrWork w;
        public bool fallback;
        public FSharpOption<string> expression;

        internal WorkGateThunk(SilsProgram p, FSharpMap<string, ScalarValue> env, IrWork w, bool fallback, FSharpOption<string> expression)
        {
            this.p = p;
            this.env = env;
            this.w = w;
            this.fallback = fallback;
            this.expression = expression;
        }

        public override bool Invoke(Unit _) => SilsIrCompiler.guard(p, env, w, fallback, expression);
    }

    /// <summary>One call interlock, which must hold.</summary>
    [Serializable]
    internal sealed class ScalarExpressionPredicate : FSharpFunc<ScalarExpression, bool>
    {
        public SilsProgram p;
        public FSharpMap<string, ScalarValue> env;

        internal ScalarExpressionPredicate(SilsProgram p, FSharpMap<string, ScalarValue> env)
        {
            this.p = p;
            this.env = env;
        }

        public override bool Invoke(ScalarExpression e) => ExpressionHolds(p, env, FSharpOption<ScalarExpression>.Some(e));
    }

    /// <summary>
    /// A binding can be cleared only while its target still runs the bound execution and holds no
    /// token, which is what ClearBindingFold requires.
    /// </summary>
    [Serializable]
    internal sealed class BindingEligibilityFilter : FSharpFunc<SilsCallLifecycle.Binding, bool>
    {
        public SilsControlState s;

        internal BindingEligibilityFilter(SilsControlState s)
        {
            this.s = s;
        }

        public override bool Invoke(SilsCallLifecycle.Binding b) =>
            MapModule.TryFind(b.targetWorkId, s.KernelState.works) is { } cur
                && cur.Value.execIdValue == b.targetExecId && cur.Value.tokenRootIdValue == 0;
    }
}
