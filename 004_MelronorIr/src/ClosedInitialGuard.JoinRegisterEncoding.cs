using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

public static partial class ClosedInitialGuard
{
    /// <summary>
    /// Refuses a project whose token assignments the closed execution cannot apply: each
    /// assignment must name a declared product field and compile to its type. A project without
    /// assignments passes without building the guard environment.
    /// </summary>
    public static void requireTokenAssignmentsSupported(ControlProjectIr ir)
    {
        if (ListModule.ForAll(FSharpFunc<IrWork, bool>.FromConverter(hasNoAssignments), ir.Works))
            return;
        FSharpOption<Exception> failure = tokenProfileCache.GetValue(ir, tryValidate).contents;
        if (failure != null)
            ExceptionDispatchInfo.Capture(failure.Value).Throw();
    }

    /// <summary>
    /// The value of a Call guard in the initial state (initial Work facts and initial token
    /// values); a guard that cannot be compiled or evaluated there throws.
    /// </summary>
    public static bool requireCallGuardInitialValue(ControlProjectIr ir, IrWork callerWork, IrCallSpec call)
    {
        GuardEnvironment env = environment(ir);
        return requireCallGuardAt(env, FSharpFunc<string, bool>.FromConverter(workId => initialFinishOf(env, workId)), env.GuardTokenInitial, callerWork, call);
    }

    /// <summary>
    /// A scalar as the integer a join register holds: booleans as 1/0, integers as themselves,
    /// REAL by its bits, and STRING/LREAL values by their code in the project's symbol table.
    /// Codes start at 1 (0 is the empty register) and follow the ordinal order of the literals
    /// the project names; a value met only at run time gets the next free code.
    /// </summary>
    public static int encodeScalarForJoinRegister(ControlProjectIr ir, ScalarValue value)
    {
        switch (value)
        {
            case ScalarValue.BooleanValue b:
                return b.Item ? 1 : 0;
            case ScalarValue.IntegerValue i:
                return i.Item;
            case ScalarValue.RealValue r:
                return BitConverter.SingleToInt32Bits(r.Item);
        }
        Tuple<object, Dictionary<string, int>, Dictionary<long, int>> symbols = joinSymbolCache.GetValue(ir, joinSymbols);
        var strings = new HashSet<string>(StringComparer.Ordinal);
        var lreals = new HashSet<long>();
        collectStringLiteralsInScalarValue(strings, lreals, value);
        lock (symbols.Item1)
        {
            foreach (string s in strings)
            {
                if (!symbols.Item2.TryGetValue(s, out int code))
                {
                    code = symbols.Item2.Count + 1;
                    symbols.Item2[s] = code;
                }
                return code;
            }
            foreach (long bits in lreals)
            {
                if (!symbols.Item3.TryGetValue(bits, out int code))
                {
                    code = symbols.Item3.Count + 1;
                    symbols.Item3[bits] = code;
                }
                return code;
            }
        }
        throw new InvalidOperationException("Scalar value has no join register encoding");
    }

    /// <summary>
    /// The string and LREAL literals of a project: field defaults, input snapshot values, and the
    /// literals of its guards, interlocks and token assignments.
    /// </summary>
    internal static Tuple<object, Dictionary<string, int>, Dictionary<long, int>> joinSymbols(ControlProjectIr ir)
    {
        var strings = new HashSet<string>(StringComparer.Ordinal);
        var lreals = new HashSet<long>();
        void field(IrScalarField f)
        {
            if (f.DefaultValue != null)
                collectStringLiteralsInScalarValue(strings, lreals, f.DefaultValue.Value);
        }
        void expression(string text)
        {
            FSharpResult<ScalarExpression, TypedInputError> parsed = TypedInput.parseExecution(ir.LanguageVersion, text);
            if (parsed.IsOk)
                collectStringLiteralsInScalarExpression(strings, lreals, parsed.ResultValue);
        }
        foreach (IrProductSchema product in ir.Products)
            foreach (IrScalarField f in product.Fields)
                field(f);
        foreach (IrScopedVariable variable in ir.Variables)
            field(variable.Field);
        foreach (KeyValuePair<string, ScalarValue> input in ir.InputSnapshot)
            collectStringLiteralsInScalarValue(strings, lreals, input.Value);
        foreach (IrWork work in ir.Works)
        {
            foreach (FSharpOption<string> guard in new[] { work.WhenExpr, work.SkipWhenExpr, work.WhileExpr })
                if (guard != null)
                    expression(guard.Value);
            foreach (IrInterlockSpec interlock in work.Interlocks)
                expression(interlock.Expr);
            foreach (TokenAssignOp operation in work.TokenOps)
                expression(operation.ExprText);
            foreach (IrCallSpec call in work.CallBindings)
            {
                foreach (FSharpOption<string> guard in new[] { call.WhenExpr, call.WhileExpr })
                    if (guard != null)
                        expression(guard.Value);
                foreach (IrInterlockSpec interlock in call.Interlocks)
                    expression(interlock.Expr);
            }
        }
        var stringCodes = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (string s in strings.OrderBy(s => s, StringComparer.Ordinal))
            stringCodes[s] = stringCodes.Count + 1;
        var lrealCodes = new Dictionary<long, int>();
        foreach (long bits in lreals.OrderBy(BitConverter.Int64BitsToDouble))
            lrealCodes[bits] = lrealCodes.Count + 1;
        return Tuple.Create(new object(), stringCodes, lrealCodes);
    }
}
