/*
 * Holds small projections and predicates over IR works, edges, endpoints, call specs and
 * token-assignment tuples for the closed-initial guard. An assignment tuple carries a label, an
 * index, the owning work and the operation, and several helpers each pick out one part of it.
 * tryValidate builds the guard environment, then validates token assignments, and reports any
 * failure as an option instead of throwing.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Ir;

public static partial class ClosedInitialGuard
{
    static Tuple<string, IrWork> workEntry(IrWork work) => Tuple.Create(work.Id, work);

    static string sourceRef(EndpointItem source) => source.Ref;

    /// <summary>
    /// Scans the branches in order and returns the zero-based position of the first set that
    /// contains source.Ref; e.g. with branches [{a}; {b, c}] and Ref "c" the result is Some 1.
    /// Returning null gives F#'s None when no branch matches.
    /// </summary>
    static FSharpOption<int> branchIndex(FSharpList<FSharpSet<string>> branches, EndpointItem source)
    {
        var index = 0;
        foreach (var branch in branches)
        {
            if (branch.Contains(source.Ref)) return FSharpOption<int>.Some(index);
            index++;
        }
        return null;
    }

    static string assignmentLabel(Tuple<string, int, IrWork, TokenAssignOp> assignment) => assignment.Item1;

    static int assignmentIndex(Tuple<string, int, IrWork, TokenAssignOp> assignment) => assignment.Item2;

    /// <summary>
    /// Passes the tuple's work and operation to constantAssignment; the label and index do not
    /// affect the result.
    /// </summary>
    static FSharpOption<ScalarValue> assignmentConstant(GuardEnvironment env, Tuple<string, int, IrWork, TokenAssignOp> assignment) =>
        constantAssignment(env, assignment.Item3, assignment.Item4);

    /// <summary>
    /// A null F# option is None, so this is true exactly for Some.
    /// </summary>
    static bool isConstant(FSharpOption<ScalarValue> option) => option != null;

    static FSharpOption<ScalarValue> constantOrNone(FSharpOption<ScalarValue> x) => x;

    static Tuple<string, int> assignmentSite(Tuple<string, int, IrWork, TokenAssignOp> assignment) =>
        Tuple.Create(assignment.Item3.Id, assignment.Item2);

    static bool hasLinkedItems(IrWork work) => !work.CallBindings.IsEmpty;

    static bool isMaterialized(FSharpSet<string> materialized, string value) => materialized.Contains(value);

    static bool isOpenEdge(IrEdgeGroup edge) => !edge.IsExplicitReset;

    static bool hasAssignments(IrWork work) => !work.TokenOps.IsEmpty;

    static bool hasNoAssignments(IrWork work) => work.TokenOps.IsEmpty;

    static FSharpRef<FSharpOption<Exception>> tryValidate(ControlProjectIr ir)
    {
        FSharpOption<Exception> failure;
        try
        {
            var env = environment(ir);
            validateTokenAssignments(env);
            failure = null;
        }
        catch (Exception ex)
        {
            // Unwraps a RuntimeWrappedException so the failure holds its WrappedException cast to
            // Exception, not the wrapper.
            var inner = ex is RuntimeWrappedException wrapped ? (Exception)wrapped.WrappedException : ex;
            failure = FSharpOption<Exception>.Some(inner);
        }
        // The cell holds None when both environment construction and validation finished without
        // throwing.
        return new FSharpRef<FSharpOption<Exception>>(failure);
    }

    static string scalarName(Tuple<string, ScalarKind, ScalarValue> scalar) => scalar.Item1;

    static Tuple<string, FSharpList<TokenAssignOp>> workOps(IrWork work) => Tuple.Create(work.Id, work.TokenOps);

    /// <summary>
    /// Unlike isOpenEdge, this also rejects self-cycle edges.
    /// </summary>
    static bool isPlainEdge(IrEdgeGroup e) => !e.IsExplicitReset && !e.IsSelfCycle;

    static bool belongsTo(string oid, IrWork w) => string.Equals(w.QualifiedId, oid);

    static bool refersTo(string cur, EndpointItem s) => string.Equals(s.Ref, cur);

    static Tuple<string, IrCallSpec> callEntry(IrCallSpec pcb) => Tuple.Create(pcb.CallId, pcb);

    static bool sameField(TokenAssignOp operation, TokenAssignOp keptOp) => string.Equals(keptOp.Field, operation.Field);

    static bool keptInSource(FSharpMap<string, FSharpList<TokenAssignOp>> keptById, TokenAssignOp operation, string sid)
    {
        // A source id missing from the map counts as not kept; otherwise one kept operation with
        // the same Field is enough.
        if (!keptById.TryGetValue(sid, out var ops)) return false;
        return ops.Any(keptOp => sameField(operation, keptOp));
    }

    static bool notYetFired(FSharpSet<Tuple<int, int>> firedSet, Tuple<int, string, int, int> hoisted, ForkBranchWrite write)
    {
        // Only the fork (Item1) and root (Item3) form the lookup key, so hoisted entries that
        // differ only in Item2 or Item4 give the same answer.
        var fork = hoisted.Item1;
        var root = hoisted.Item3;
        return !firedSet.Contains(Tuple.Create(fork, root));
    }
}
