using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

public static partial class ClosedInitialGuard
{
    /// <summary>
    /// The token-field writes of works starting in one scan (used by the 012 SILS kernel): each
    /// work's TokenOps are applied in work order over the token fields so far (the project's
    /// statics and the held or declared token fields as the environment), giving the new token
    /// fields and the (field, value) writes each work made. An assignment that cannot be compiled or evaluated is raised.
    /// </summary>
    public static Tuple<FSharpMap<string, ScalarValue>, FSharpList<Tuple<IrWork, FSharpList<Tuple<string, ScalarValue>>>>> applyTokenAssignmentsRecorded(GuardEnvironment env, FSharpFunc<string, bool> finishOf, FSharpMap<string, ScalarValue> tokens, FSharpList<IrWork> works)
    {
        FSharpMap<string, ScalarValue> current = tokens;
        var recorded = new System.Collections.Generic.List<Tuple<IrWork, FSharpList<Tuple<string, ScalarValue>>>>();
        foreach (IrWork work in works)
        {
            if (work.TokenOps.IsEmpty)
            {
                recorded.Add(Tuple.Create(work, FSharpList<Tuple<string, ScalarValue>>.Empty));
                continue;
            }
            // The writes run one after another, each reading the fields as the writes before it left
            // them, as the ST (EmitTokenFieldUpdates), the RT (completeWorkEffects) and the PLC
            // program (AppendWorkTokenRungs) run them.
            FSharpSet<string> written = SetModule.Empty<string>();
            foreach (TokenAssignOp operation in work.TokenOps)
            {
                // The right-hand side reads token.<field> from the fields the work holds (keyed bare),
                // else the declared initial value, as a guard reads it (currentFieldValue).
                FSharpMap<string, ScalarValue> held = MapModule.Empty<string, ScalarValue>(), environment = env.GuardStatics;
                foreach (var kv in current) held = held.Add("token." + kv.Key, kv.Value);
                foreach (IrScalarField field in env.GuardProductFields) { Tuple<string, ScalarValue> read = currentFieldValue(env, held, field); environment = environment.Add("token." + read.Item1, read.Item2); }
                FSharpResult<TokenAssignmentPatch, TypedInputError> patch = TypedInput.assignmentsExecution(env.GuardIr.LanguageVersion, IrInputBindings.workScope(work), env.GuardBindings, env.GuardProductFields, FSharpList<TokenAssignOp>.Cons(operation, FSharpList<TokenAssignOp>.Empty), environment, current);
                if (patch.IsError) throw new InvalidOperationException(formatError(patch.ErrorValue));
                current = patch.ResultValue.Values;
                written = SetModule.Union(written, patch.ResultValue.WriteMask);
            }
            FSharpMap<string, ScalarValue> values = current;
            recorded.Add(Tuple.Create(work, ListModule.Map(FuncConvert.FromFunc<string, Tuple<string, ScalarValue>>(field => Tuple.Create(field, values[field])), SetModule.ToList(written))));
        }
        return Tuple.Create(current, SeqModule.ToList(recorded));
    }
}
