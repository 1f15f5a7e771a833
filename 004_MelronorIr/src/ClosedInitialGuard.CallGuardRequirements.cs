/*
 * Compiles and evaluates a Call's guard and while guard for a caller work, and checks the
 * project's token (product field) assignments. The guard paths share one pattern: compile a
 * GuardProgram, hand any compile error to raiseFor, evaluate it with the finish predicate and
 * token values, and hand any evaluation error to raiseEvaluation along with the guard's expression
 * text. Errors without a reference take the Call id. Other helpers collect token fields read by
 * guards, seed token slots from initial values, walk successor maps, and fold constant
 * assignments. Two ConditionalWeakTable caches hold results per ControlProjectIr instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

public static partial class ClosedInitialGuard
{
    /// <summary>
    /// Returns the Call guard's boolean for the given finish predicate and token values. A failure
    /// to compile or to evaluate is passed to raiseFor or raiseEvaluation, and that call's result
    /// is returned.
    /// </summary>
    public static bool requireCallGuardAt(GuardEnvironment env, FSharpFunc<string, bool> finishOf, FSharpMap<string, ScalarValue> tokens, IrWork callerWork, IrCallSpec call)
    {
        var compiled = callGuardProgram(env, callerWork, call);
        if (compiled.IsError) return raiseFor<bool>(FSharpOption<GuardEnvironment>.Some(env), contextualizeError(call, compiled.ErrorValue));
        var program = compiled.ResultValue;
        var evaluated = evaluateProgram(env, finishOf, tokens, program);
        if (evaluated.IsOk) return evaluated.ResultValue;
        // For the error text, a static guard is shown as its boolean literal and a dynamic guard
        // as its stored expression, so the message shows what was evaluated.
        var expression = program is GuardProgram.StaticGuard staticGuard ? ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(staticGuard.Item)) : ((GuardProgram.DynamicGuard)program)._expression;
        return raiseEvaluation<bool>(env, "the Call guard", call.CallId, TypedInput.expressionText(expression), contextualizeError(call, evaluated.ErrorValue));
    }

    /// <summary>
    /// Compiles the Call guard without evaluating it. A compile error keeps its code, message and
    /// expression, and its reference becomes the Call id when it is null or empty.
    /// </summary>
    public static GuardProgram requireCallGuardProgram(GuardEnvironment env, IrWork callerWork, IrCallSpec call)
    {
        var compiled = callGuardProgram(env, callerWork, call);
        if (compiled.IsOk) return compiled.ResultValue;
        var error = compiled.ErrorValue;
        return raiseFor<GuardProgram>(FSharpOption<GuardEnvironment>.Some(env), new TypedInputError(error.Code, error.Message, string.IsNullOrEmpty(error.Reference) ? call.CallId : error.Reference, error.Expression));
    }

    /// <summary>
    /// Keeps the error's code, message and expression. A null or empty reference is replaced by the
    /// Call id, so a message names at least the Call.
    /// </summary>
    internal static TypedInputError callWhileGuardError(IrCallSpec call, TypedInputError error) => new TypedInputError(error.Code, error.Message, string.IsNullOrEmpty(error.Reference) ? call.CallId : error.Reference, error.Expression);

    /// <summary>
    /// Works like requireCallGuardAt but for the Call's while guard, and every error goes through
    /// callWhileGuardError.
    /// </summary>
    public static bool requireCallWhileGuardAt(GuardEnvironment env, FSharpFunc<string, bool> finishOf, FSharpMap<string, ScalarValue> tokens, IrWork callerWork, IrCallSpec call)
    {
        var compiled = callWhileGuardProgram(env, callerWork, call);
        if (compiled.IsError) return raiseFor<bool>(FSharpOption<GuardEnvironment>.Some(env), callWhileGuardError(call, compiled.ErrorValue));
        var program = compiled.ResultValue;
        var evaluated = evaluateProgram(env, finishOf, tokens, program);
        if (evaluated.IsOk) return evaluated.ResultValue;
        var expression = program is GuardProgram.StaticGuard staticGuard ? ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(staticGuard.Item)) : ((GuardProgram.DynamicGuard)program)._expression;
        return raiseEvaluation<bool>(env, "the Call while guard", call.CallId, TypedInput.expressionText(expression), callWhileGuardError(call, evaluated.ErrorValue));
    }

    public static GuardProgram requireCallWhileGuardProgram(GuardEnvironment env, IrWork callerWork, IrCallSpec call)
    {
        var compiled = callWhileGuardProgram(env, callerWork, call);
        if (compiled.IsOk) return compiled.ResultValue;
        var error = compiled.ErrorValue;
        return raiseFor<GuardProgram>(FSharpOption<GuardEnvironment>.Some(env), new TypedInputError(error.Code, error.Message, string.IsNullOrEmpty(error.Reference) ? call.CallId : error.Reference, error.Expression));
    }

    /// <summary>
    /// A Call is rejected if it has I/O specs or a contact, or if it overrides action or sensing
    /// policy. ActionNormal or SensingNormal with no duration is not an override. ActionNormal with
    /// a duration set, or any other policy case, is one.
    /// </summary>
    public static void requireCallSupported(IrCallSpec cb)
    {
        var actionOverride = cb.ActionOpt != null && (!(cb.ActionOpt.Value is ActionPolicy.ActionNormal action) || action.durationMsOpt != null);
        var sensingOverride = cb.SensingOpt != null && (!(cb.SensingOpt.Value is SensingPolicy.SensingNormal sensing) || sensing.durationMsOpt != null);
        if (!cb.IoSpecs.IsEmpty || cb.ContactOpt != null || actionOverride || sensingOverride)
            throw new GuardInputUnavailableException($"GUARD-E422_UNSUPPORTED_OR_UNMEASURED: CALL_GUARD_IO_UNSUPPORTED [{cb.CallId}] Call physical I/O, contact, or action/sensing policy override requires an explicit physical I/O binding and runtime driver; closed SILS cannot execute unmeasured Call I/O overrides.");
    }

    /// <summary>
    /// The location is the error's own reference, or "token.&lt;field&gt;" when that is empty. The
    /// message adds the work id and the assignment's source text.
    /// </summary>
    internal static GuardInputUnavailableException tokenOperationError(IrWork work, TokenAssignOp operation, TypedInputError error)
    {
        var location = string.IsNullOrEmpty(error.Reference) ? "token." + operation.Field : error.Reference;
        return new GuardInputUnavailableException($"GUARD-E422_UNSUPPORTED_OR_UNMEASURED: TOKEN_ASSIGN_{error.Code} [{location}] {error.Message} (work {work.Id}: token.{operation.Field} = {operation.ExprText}).", location, "");
    }

    /// <summary>
    /// Each work is checked for repeated fields before any of its assignments is compiled. Fields
    /// [a, b, a] count to (a,2),(b,1), so the error names token.a. Then each assignment must name a
    /// declared product field, compile in the work's scope, and infer a kind equal to the field's
    /// kind.
    /// </summary>
    public static void validateTokenAssignments(GuardEnvironment env)
    {
        foreach (var work in env.GuardIr.Works)
        {
            var scope = IrInputBindings.workScope(work);
            var repeated = ListModule.Filter(FSharpFunc<Tuple<string, int>, bool>.FromConverter(count => count.Item2 > 1), ListModule.CountBy(FSharpFunc<TokenAssignOp, string>.FromConverter(assign => assign.Field), work.TokenOps));
            if (!repeated.IsEmpty)
            {
                var repeatedField = repeated.Head.Item1;
                throw new GuardInputUnavailableException($"GUARD-E422_UNSUPPORTED_OR_UNMEASURED: TOKEN_ASSIGN_SEQUENCE_UNSUPPORTED [token.{repeatedField}] Work {work.Id} assigns the same product field more than once; ordered repeated-field assignment has no supported sequence policy.", $"token.{repeatedField}", "");
            }
            foreach (var operation in work.TokenOps)
            {
                var found = ListModule.TryFind(FSharpFunc<IrScalarField, bool>.FromConverter(candidate => operation.Field == candidate.Name), env.GuardProductFields);
                if (found == null)
                    throw tokenOperationError(work, operation, new TypedInputError("UNKNOWN_FIELD", "The assigned field is not declared by the product bound to this project's apis", $"token.{operation.Field}", ""));
                var field = found.Value;
                var compiled = TypedInput.compileExecution(env.GuardIr.LanguageVersion, scope, env.GuardBindings, operation.ExprText);
                if (compiled.IsError) throw tokenOperationError(work, operation, compiled.ErrorValue);
                // Runs on the compiled expression, with the work's qualified id, before the kind
                // is inferred.
                dec(work.QualifiedId, compiled.ResultValue);
                var inferred = TypedInput.inferExecutionKind(env.GuardIr.LanguageVersion, compiled.ResultValue);
                if (inferred.IsError) throw tokenOperationError(work, operation, inferred.ErrorValue);
                var kind = inferred.ResultValue;
                // A field with no declared kind compares None with Some(kind), so its assignment
                // always fails with a TYPE error.
                if (!FSharpOption<ScalarKind>.Some(kind).Equals(field.Kind))
                    throw tokenOperationError(work, operation, new TypedInputError("TYPE", $"Expression type {typeNameOf(FSharpOption<ScalarKind>.Some(kind))} does not match the declared field type {typeNameOf(field.Kind)}", $"token.{operation.Field}", ""));
            }
        }
    }

    /// <summary>
    /// Throws only when the language version is exactly "ds2/v2" and some work has token
    /// operations. Other versions pass whatever assignments they hold.
    /// </summary>
    public static void requireTokenAssignmentsAbsent(ControlProjectIr ir)
    {
        if (string.Equals(ir.LanguageVersion, "ds2/v2") && ir.Works.Any(work => work.TokenOps.Length > 0)) throw new GuardInputUnavailableException("TOKEN_ASSIGNMENT_EXECUTION_UNSUPPORTED: v2 product field writes are applied by melronor.verify.run closed execution only; this profile does not execute them.");
    }

    /// <summary>
    /// Static guards add nothing. For a dynamic guard, only token field references add their field
    /// names, and the HashSet absorbs repeats.
    /// </summary>
    internal static void collectReferencedFields(HashSet<string> referenced, GuardProgram program)
    {
        if (program is GuardProgram.DynamicGuard dynamicGuard)
        {
            foreach (var reference in dynamicGuard._references)
            {
                if (reference.Item2 is GuardDynamicRef.TokenFieldRef tokenField) referenced.Add(tokenField._field);
            }
        }
    }

    /// <summary>
    /// Returns no slot for a field with no kind. Boolean and integer fields take their initial
    /// value from "token.&lt;name&gt;", or false or 0 if it is absent. Any other kind is stored as
    /// an integer, using encodeScalarForJoinRegister on the initial value or 0 if it is absent. The
    /// slot is keyed by the bare field name, not the "token." key.
    /// </summary>
    internal static IEnumerable<Tuple<string, ScalarKind, ScalarValue>> tokenFieldSlot(GuardEnvironment env, IrScalarField field, Unit unitVar)
    {
        var key = $"token.{field.Name}";
        if (field.Kind == null) return SeqModule.Empty<Tuple<string, ScalarKind, ScalarValue>>();
        var kind = field.Kind.Value;
        if (kind.IsBooleanKind || kind.IsIntegerKind)
        {
            var value = env.GuardTokenInitial.TryGetValue(key, out var current) ? current : (kind.IsBooleanKind ? ScalarValue.NewBooleanValue(false) : ScalarValue.NewIntegerValue(0));
            return SeqModule.Singleton(new Tuple<string, ScalarKind, ScalarValue>(field.Name, kind, value));
        }
        var encoded = env.GuardTokenInitial.TryGetValue(key, out var stored) ? ScalarValue.NewIntegerValue(encodeScalarForJoinRegister(env.GuardIr, stored)) : ScalarValue.NewIntegerValue(0);
        return SeqModule.Singleton(new Tuple<string, ScalarKind, ScalarValue>(field.Name, ScalarKind.IntegerKind, encoded));
    }

    /// <summary>
    /// Same collection as collectReferencedFields, applied to a compile result: an error result
    /// adds nothing.
    /// </summary>
    internal static void collectGuardFields<TError>(HashSet<string> fields, FSharpResult<GuardProgram, TError> result)
    {
        if (result.IsOk && result.ResultValue is GuardProgram.DynamicGuard dynamicGuard)
        {
            foreach (var reference in dynamicGuard._references)
            {
                if (reference.Item2 is GuardDynamicRef.TokenFieldRef tokenField) fields.Add(tokenField._field);
            }
        }
    }

    /// <summary>
    /// Worklist walk that fills seen with everything reachable from frontier. Successors are placed
    /// ahead of the rest, so the walk goes depth first. With successors {A:[B,C], B:[A]} and
    /// frontier [A], it visits A, then B, skips A as already seen, then visits C. The seen check
    /// stops cycles. Ids with no successor entry end their path.
    /// </summary>
    internal static void markReachable(FSharpMap<string, FSharpList<string>> successors, HashSet<string> seen, FSharpList<string> frontier)
    {
        while (!frontier.IsEmpty)
        {
            var item = frontier.Head;
            var rest = frontier.Tail;
            if (seen.Contains(item))
            {
                frontier = rest;
            }
            else
            {
                seen.Add(item);
                frontier = ListModule.Append(successors.TryGetValue(item, out var next) ? next : FSharpList<string>.Empty, rest);
            }
        }
    }

    /// <summary>
    /// Gives the assigned value only when the expression compiles and folds to a single literal. A
    /// compile or fold error, or a non-literal result, gives None instead of an error.
    /// </summary>
    internal static FSharpOption<ScalarValue> constantAssignment(GuardEnvironment env, IrWork work, TokenAssignOp operation)
    {
        var compiled = TypedInput.compileExecution(env.GuardIr.LanguageVersion, IrInputBindings.workScope(work), env.GuardBindings, operation.ExprText);
        if (compiled.IsError) return FSharpOption<ScalarValue>.None;
        var folded = foldExpression(env, env.GuardIr.LanguageVersion, compiled.ResultValue);
        if (folded.IsOk && folded.ResultValue is ScalarExpression.ScalarLiteral literal) return FSharpOption<ScalarValue>.Some(literal.Item);
        return FSharpOption<ScalarValue>.None;
    }

    /// <summary>
    /// Holds the fork profile per ControlProjectIr instance, by reference. An entry lives only as
    /// long as its IR object.
    /// </summary>
    internal static ConditionalWeakTable<ControlProjectIr, Tuple<FSharpOption<Tuple<string, IrWork, IrWork, string>>, FSharpList<ForkWriteTrack>>> forkProfileCache { get; } = new ConditionalWeakTable<ControlProjectIr, Tuple<FSharpOption<Tuple<string, IrWork, IrWork, string>>, FSharpList<ForkWriteTrack>>>();

    /// <summary>
    /// Ids missing from byId are dropped. The order follows the set's sorted enumeration.
    /// </summary>
    internal static FSharpList<IrWork> branchWorks(FSharpMap<string, IrWork> byId, FSharpSet<string> branch) => SeqModule.ToList(SeqModule.Choose(FSharpFunc<string, FSharpOption<IrWork>>.FromConverter(branchWork => byId.TryFind(branchWork)), branch));

    /// <summary>
    /// The profile is built once per IR with the first caller's env. Later calls with another env
    /// over the same IR get that cached result.
    /// </summary>
    internal static Tuple<FSharpOption<Tuple<string, IrWork, IrWork, string>>, FSharpList<ForkWriteTrack>> forkWriteProfile(GuardEnvironment env) => forkProfileCache.GetValue(env.GuardIr, key => ClosedInitialGuard.buildForkProfile(env.GuardIr, env));

    /// <summary>
    /// Returns None unless the version is "ds2/v2", some work assigns tokens, and materialized is
    /// non-empty. Beyond that, the contents of materialized are not used.
    /// </summary>
    internal static FSharpOption<Tuple<string, IrWork, IrWork>> sameScanHandoverRead(GuardEnvironment env, FSharpSet<string> materialized)
    {
        ControlProjectIr project = env.GuardIr;
        if (!string.Equals(project.LanguageVersion, "ds2/v2") || !project.Works.Any(work => work.TokenOps.Length > 0) || materialized.IsEmpty) return FSharpOption<Tuple<string, IrWork, IrWork>>.None;
        // OfList keeps the last work when ids repeat. Below, only groups with exactly one source
        // and one target qualify, and the result is (source id, source work, target work).
        FSharpMap<string, IrWork> byWork = MapModule.OfList(ListModule.Map(FSharpFunc<IrWork, Tuple<string, IrWork>>.FromConverter(work => new Tuple<string, IrWork>(work.Id, work)), project.Works));
        // Picks the first normal (transfer, non-reset) edge group whose two ends are both works in this project; edges
        // with unknown ends are skipped.
        return ListModule.TryPick(FSharpFunc<IrEdgeGroup, FSharpOption<Tuple<string, IrWork, IrWork>>>.FromConverter(edge => (edge.Sources.Length == 1 && edge.Targets.Length == 1 && byWork.TryGetValue(edge.Sources.Head.Ref, out var source) && byWork.TryGetValue(edge.Targets.Head.Ref, out var target)) ? FSharpOption<Tuple<string, IrWork, IrWork>>.Some(new Tuple<string, IrWork, IrWork>(source.Id, source, target)) : FSharpOption<Tuple<string, IrWork, IrWork>>.None), ListModule.Filter(FSharpFunc<IrEdgeGroup, bool>.FromConverter(group => group.IsTransfer && !group.IsReset), project.Edges));
    }

    /// <summary>
    /// Holds a mutable cell per IR instance whose optional exception can be stored once and read by
    /// later checks of the same IR.
    /// </summary>
    internal static ConditionalWeakTable<ControlProjectIr, FSharpRef<FSharpOption<Exception>>> tokenProfileCache { get; } = new ConditionalWeakTable<ControlProjectIr, FSharpRef<FSharpOption<Exception>>>();
}
