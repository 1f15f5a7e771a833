/*
 * Generates PLC ladder rungs and provides ordering, hashing and equality helpers for the code
 * generator. The call and channel helpers find the work that a call or an I/O channel writer
 * belongs to. They look a call id up in callRecordById, then read the calls aimed at that work
 * from callsByTarget. EmitApiRoundResponses and EmitCycleCompletion append ASSIGN rungs in block
 * "B6" to the shared rungs list. They read signal names from per-work dictionaries keyed by work
 * id, so those dictionaries must already hold every work they touch. The comparison, hashing and
 * equality members all walk the same nine fields of CanonicalWorkHmiSymbolRow, and FindRoleVarName
 * picks a variable name by owner, role and optional suffix.
 */
namespace Melronor.Codegen
{
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using Melronor.Ir;
    using System.Collections.Generic;
    using System;

    public static partial class TypedPlcIr
    { 
    
    /// <summary>
    /// Returns the hold symbol already recorded for callId in callOwnerHoldSyms. On a miss it hands
    /// every argument, including that same dictionary, to BuildCallOutputHoldSymbol and returns
    /// whatever the builder produces.
    /// </summary>
    internal static string ResolveCallOwnerHoldSym(global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string hmiPbEstop, global::System.Collections.Generic.Dictionary<string, string> workSid, global::System.Collections.Generic.Dictionary<string, string> wGoing, global::System.Collections.Generic.Dictionary<string, string> wStartedAcc, global::System.Collections.Generic.Dictionary<string, string> wOutputIntent, global::System.Collections.Generic.Dictionary<string, string> wLatchMem, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> callsByTarget, global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> callRecordById, global::System.Collections.Generic.Dictionary<string, string> callOwnerHoldSyms, string callId)
    {
        string v;
        if (callOwnerHoldSyms.TryGetValue(callId, out v))
        {
            return v;
        }
        // The trailing null fills the builder's final parameter, and the builder gets the same
        // usedNames, vars and rungs collections that this method received.
        return global::Melronor.Codegen.TypedPlcIr.BuildCallOutputHoldSymbol(usedNames, vars, rungs, hmiPbEstop, workSid, wGoing, wStartedAcc, wOutputIntent, wLatchMem, callsByTarget, callRecordById, callOwnerHoldSyms, callId, null);
    }

    /// <summary>
    /// Decides whether a channel writer may act. It returns true when the writer names no call or
    /// no calls target its scope; otherwise every call targeting that scope must pass
    /// ChannelWriterCheck built from ch and wr. The scope is the third work of the call's record
    /// when the call id is found, and the writer's own WriterWorkId when it is not.
    /// </summary>
    internal static bool IsChannelWriterReady(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> callsByTarget, global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> callRecordById, global::Melronor.Ir.IoChannelBindingV2 ch, global::Melronor.Ir.IoChannelWriterSpecV2 wr)
    {
        global::Microsoft.FSharp.Core.FSharpOption<string> callIdOpt = wr.CallIdOpt;
        // An F# None option is represented as null, so a writer with no call id is ready straight
        // away.
        if (callIdOpt is null) {
            return true;
        }
        global::Microsoft.FSharp.Core.FSharpOption<string> callIdOpt2 = callIdOpt;
        string value = callIdOpt2.Value;
        // The record tuple's third item is an IrWork, and its Id becomes the key into
        // callsByTarget.
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> pcallAfter = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>>(value, callRecordById);
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> endOpt = pcallAfter;
        string scopeKey;
        // A call id that is not in callRecordById falls back to the writer's own work id instead
        // of failing.
        if (endOpt is null) {
            scopeKey = wr.WriterWorkId;
        }
        else {
            global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> ucall = endOpt;
            scopeKey = ucall.Value.Item3.Id;
        }
        // callsByTarget maps a work id to the list of call tuples aimed at it, so a missing key
        // means nothing constrains the writer.
        global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> callsInScope = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>>(scopeKey, callsByTarget);
        if (callsInScope is null) {
            return true;
        }
        global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> resultOpt = callsInScope;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>> vCallsInScope = resultOpt.Value;
        // An F# list node whose tail is null is the empty list, so an empty call list also yields
        // true; ListModule.ForAll would return true for it as well.
        if (vCallsInScope.TailOrNull is null) {
            return true;
        }
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>> vCallsInScope2 = resultOpt.Value;
        // ForAll stops at the first call whose check returns false. For example, with three calls
        // in scope where the second fails, the result is false and the third is never evaluated.
        return global::Microsoft.FSharp.Collections.ListModule.ForAll<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>(new global::Melronor.Codegen.TypedPlcIr.ChannelWriterCheck(ch, wr), vCallsInScope2);
    }

    /// <summary>
    /// Returns the scope a writer belongs to. When wr names a call found in callRecordById, it is
    /// the workScope of the record's first item; otherwise it is the workScope of wObj. Unlike
    /// IsChannelWriterReady, which keys by the record's third item, this reads Item1.
    /// </summary>
    internal static string GetWriterScope(global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> callRecordById, global::Melronor.Ir.IoChannelWriterSpecV2 wr, global::Melronor.Ir.IrWork wObj)
    {
        global::Microsoft.FSharp.Core.FSharpOption<string> callIdOpt = wr.CallIdOpt;
        // The conditional skips the lookup when CallIdOpt is None. A missing id and an unknown id
        // both leave callRecordOpt null.
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> callRecordOpt = ((callIdOpt is null) ? null : global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>>(callIdOpt.Value, callRecordById));
        if (callRecordOpt is null) {
            // With no resolvable call, the writer's scope is that of the work passed in.
            return global::Melronor.Ir.IrInputBindings.workScope(wObj);
        }
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> callOpt = callRecordOpt;
        // callOpt is non-null here, so .Value is the record tuple and Item1 is its first IrWork.
        return global::Melronor.Ir.IrInputBindings.workScope(callOpt.Value.Item1);
    }

    /// <summary>
    /// For each API round whose (SystemName, ApiName) pair has both a busy and a done output
    /// variable registered, appends two ASSIGN rungs in block B6. Busy follows the going signal of
    /// the command work, ORed with the observe work's going signal when the two works differ. Done
    /// follows the finish signal of the observe work.
    /// </summary>
    internal static void EmitApiRoundResponses(global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, global::System.Collections.Generic.Dictionary<string, string> wGoing, global::System.Collections.Generic.Dictionary<string, string> wFinish, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> apiBusyOutByRound, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> apiDoneOutByRound, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrApiRound> apiRounds;
        apiRounds = ir.ApiRounds;
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrApiRound> remainingRounds;
        // An F# list ends in an empty node whose TailOrNull is null. Pairing the current node with
        // its tail visits each element's head exactly once and skips the loop for an empty list.
        // For [r1; r2], r1 is processed, then r2, then the loop stops when the empty node's tail
        // is null.
        remainingRounds = apiRounds.TailOrNull;
        while (remainingRounds is not null)
        {
            global::Melronor.Ir.IrApiRound apiRound;
            apiRound = apiRounds.HeadOrDefault;
            string systemName;
            systemName = apiRound.SystemName;
            string apiName;
            apiName = apiRound.ApiName;
            global::System.Tuple<string, string> apiKey;
            // Tuple<string,string> compares by value, so this freshly built key matches entries
            // added with equal system and API names.
            apiKey = new global::System.Tuple<string, string>(systemName, apiName);
            string busyVar;
            bool hasBusy;
            hasBusy = apiBusyOutByRound.TryGetValue(apiKey, out busyVar);
            string doneVar;
            bool hasDone;
            hasDone = apiDoneOutByRound.TryGetValue(apiKey, out doneVar);
            // Both outputs are required, so a round with only a busy or only a done variable gets
            // no rungs at all.
            if (hasBusy && hasDone)
            {
                global::Melronor.Ir.ScalarExpression busyExpr;
                // When command and observe are the same work, a single reference avoids ORing a
                // signal with itself. wGoing must hold every work id used here, because its
                // indexer throws KeyNotFoundException on a missing key.
                if (string.Equals(apiRound.CommandWorkId, apiRound.ObserveWorkId))
                {
                    busyExpr = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wGoing[apiRound.CommandWorkId], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
                }
                else
                {
                    // For example, command work W1 and observe work W2 give busy = going(W1) OR
                    // going(W2), so busy is true while either work is going.
                    busyExpr = global::Melronor.Codegen.TypedPlcIr.SimplifyOr(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wGoing[apiRound.CommandWorkId], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wGoing[apiRound.ObserveWorkId], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
                }
                global::Melronor.Ir.ScalarExpression and;
                and = busyExpr;
                // The description string joins the system and API names with a dot, so the rung
                // can be traced back to its round.
                global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B6", busyVar, and, null, "ASSIGN", null, string.Concat(apiRound.SystemName, ".", apiRound.ApiName, " 상위 BUSY 응답"));
                // Done is read from wFinish for the observe work, not the command work, so it
                // reports completion only when the observing work finishes.
                global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B6", doneVar, global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wFinish[apiRound.ObserveWorkId], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", null, string.Concat(apiRound.SystemName, ".", apiRound.ApiName, " 상위 DONE 응답"));
            }
            // Advance one node; remainingRounds becomes null only once apiRounds is the empty
            // terminating node.
            apiRounds = remainingRounds;
            remainingRounds = apiRounds.TailOrNull;
        }
    }

    /// <summary>
    /// Builds the one-scan cycle-done pulse and the cycle counter for the first work in
    /// leafCandidates. The pulse is that work's complete pulse ORed with a completion condition:
    /// started-accumulator AND NOT skip, plus either the mid-start instant and NOT mid-going (V2
    /// fractal call kernel) or the zero-scan completion guard (all other cases). A second rung adds
    /// 1 to the DINT counter, gated by that pulse. Every dictionary read here must contain the leaf
    /// work's id.
    /// </summary>
    internal static void EmitCycleCompletion(global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string hmiCycleDonePulse, string hmiCycleCount, global::System.Collections.Generic.Dictionary<string, string> wMidGoing, global::System.Collections.Generic.Dictionary<string, string> wSkipWhen, global::System.Collections.Generic.Dictionary<string, string> wSenseQual, global::System.Collections.Generic.Dictionary<string, string> wCallsDone, global::System.Collections.Generic.Dictionary<string, string> wCompletePulse, global::System.Collections.Generic.Dictionary<string, string> wStartedAcc, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork,IrCallSpec,IrWork,IrWork,string,string,string,global::System.Tuple<string>>>> callsByTarget, bool isV2FractalCallKernel, global::System.Collections.Generic.Dictionary<string, string> wMidStartInstant, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> leafCandidates, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        global::Melronor.Ir.IrWork leafCandidate;
        // Only the head of leafCandidates is used; this method ignores any further candidates.
        leafCandidate = leafCandidates.HeadOrDefault;
        string skipCond;
        global::Melronor.Ir.ScalarExpression skipCondRef;
        global::Melronor.Ir.ScalarExpression skipCondExpr;
        // A work with no skip condition gets the literal FALSE, so the NOT skip term below is TRUE
        // and never blocks completion.
        if (wSkipWhen.TryGetValue(leafCandidate.Id, out skipCond))
        {
            skipCondExpr = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(skipCond, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
        }
        else
        {
            skipCondExpr = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(false));
        }
        skipCondRef = skipCondExpr;
        global::Melronor.Ir.ScalarExpression completeCoil;
        if (isV2FractalCallKernel)
        {
            // V2 kernel: complete when the work has started, the mid-start instant is set,
            // mid-going is off and the skip condition is false. All four terms must hold.
            completeCoil = global::Melronor.Codegen.TypedPlcIr.sAndAll(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wStartedAcc[leafCandidate.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wMidStartInstant[leafCandidate.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Codegen.TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wMidGoing[leafCandidate.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Codegen.TypedPlcIr.sNot(skipCondRef), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty)))));
        }
        else
        {
            // Other kernels use BuildZeroScanCompletionGuard in place of the two mid-start terms.
            // The guard receives this work's sensing qualifiers, calls-done flags and calls by
            // target.
            completeCoil = global::Melronor.Codegen.TypedPlcIr.sAndAll(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wStartedAcc[leafCandidate.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Codegen.TypedPlcIr.BuildZeroScanCompletionGuard(ir, wSenseQual, wCallsDone, callsByTarget, leafCandidate), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Codegen.TypedPlcIr.sNot(skipCondRef), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty))));
        }
        global::Melronor.Ir.ScalarExpression compCoilRef;
        compCoilRef = completeCoil;
        // ORing the per-work complete pulse with the computed coil lets either path raise the HMI
        // done pulse. The leaf work is passed as the rung's work option.
        global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B6", hmiCycleDonePulse, global::Melronor.Codegen.TypedPlcIr.SimplifyOr(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wCompletePulse[leafCandidate.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), compCoilRef), null, "ASSIGN", global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(leafCandidate), string.Concat(leafCandidate.SourceName, " 사이클 완료 1스캔 펄스"));
        // This rung is added after the pulse rung, so in list order the counter reads the pulse
        // assigned just above. The increment is gated by the done pulse passed as the optional
        // expression argument. For example, a count of 41 with the pulse true for one scan becomes
        // 42 and stays 42 while the pulse is false.
        global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B6", hmiCycleCount, global::Melronor.Ir.ScalarExpression.NewScalarBinary("+", global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(hmiCycleCount, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(1))), global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(hmiCycleDonePulse, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(leafCandidate), "완료 사이클 누적 수량 증가");
    }

    /// <summary>
    /// Orders two rows on the trailing five fields (tokenRoot, fault, whileOk, ilkOk, jogReq) and
    /// returns the first nonzero result. CompareSymbolRowsNullable calls this after its four
    /// leading fields tie.
    /// </summary>
    internal static int CompareSymbolRows(global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow @this, global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        int tokenRootCmp;
        // CompareOrdinal compares UTF-16 code units without culture rules and sorts a null string
        // before any non-null one.
        tokenRootCmp = string.CompareOrdinal(@this.tokenRootValue, obj.tokenRootValue);
        if (tokenRootCmp < 0)
        {
            return tokenRootCmp;
        }
        if (tokenRootCmp > 0)
        {
            return tokenRootCmp;
        }
        int faultCmp;
        faultCmp = string.CompareOrdinal(@this.faultValue, obj.faultValue);
        if (faultCmp < 0)
        {
            return faultCmp;
        }
        if (faultCmp > 0)
        {
            return faultCmp;
        }
        int whileOkCmp;
        // The option fields use F#'s generic comparer, under which None sorts before any Some and
        // two Somes compare by their strings.
        whileOkCmp = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.whileOkOptValue, obj.whileOkOptValue);
        if (whileOkCmp < 0)
        {
            return whileOkCmp;
        }
        if (whileOkCmp > 0)
        {
            return whileOkCmp;
        }
        int ilkOkCmp;
        ilkOkCmp = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.ilkOkOptValue, obj.ilkOkOptValue);
        if (ilkOkCmp < 0)
        {
            return ilkOkCmp;
        }
        if (ilkOkCmp > 0)
        {
            return ilkOkCmp;
        }
        // The last field's result is returned as is, so 0 here means all five fields are equal.
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.jogReqOptValue, obj.jogReqOptValue);
    }

    /// <summary>
    /// Full ordering of two rows: going, finish, elapsedMs and phase are compared ordinally in that
    /// order, then the rest through CompareSymbolRows. For example, rows with equal going but
    /// finish values "A" and "B" return a negative value at the finish step.
    /// </summary>
    internal static int CompareSymbolRowsNullable(global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow @this, global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        // All field reads below go through obj, so this test guards them.
        if (obj != null)
        {
            int goingCmp;
            goingCmp = string.CompareOrdinal(@this.goingValue, obj.goingValue);
            if (goingCmp < 0)
            {
                return goingCmp;
            }
            if (goingCmp > 0)
            {
                return goingCmp;
            }
            int finishCmp;
            finishCmp = string.CompareOrdinal(@this.finishValue, obj.finishValue);
            if (finishCmp < 0)
            {
                return finishCmp;
            }
            if (finishCmp > 0)
            {
                return finishCmp;
            }
            int elapsedCmp;
            elapsedCmp = string.CompareOrdinal(@this.elapsedMsValue, obj.elapsedMsValue);
            if (elapsedCmp < 0)
            {
                return elapsedCmp;
            }
            if (elapsedCmp > 0)
            {
                return elapsedCmp;
            }
            int phaseCmp;
            phaseCmp = string.CompareOrdinal(@this.phaseValue, obj.phaseValue);
            if (phaseCmp < 0)
            {
                return phaseCmp;
            }
            if (phaseCmp > 0)
            {
                return phaseCmp;
            }
            // Reached only when the four leading fields are equal.
            return global::Melronor.Codegen.TypedPlcIr.CompareSymbolRows(@this, obj, null);
        }
        // A non-null row compared with a null obj sorts after it.
        return 1;
    }

    /// <summary>
    /// Uses the same field order as CompareSymbolRows, but compares the option fields with the
    /// caller's IComparer. The string fields stay ordinal regardless of comp.
    /// </summary>
    internal static int CompareSymbolRowsWithComparer(global::System.Collections.IComparer comp, global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow @this, global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        int tokenRootCmp;
        tokenRootCmp = string.CompareOrdinal(@this.tokenRootValue, objTemp.tokenRootValue);
        if (tokenRootCmp < 0)
        {
            return tokenRootCmp;
        }
        if (tokenRootCmp > 0)
        {
            return tokenRootCmp;
        }
        int faultCmp;
        faultCmp = string.CompareOrdinal(@this.faultValue, objTemp.faultValue);
        if (faultCmp < 0)
        {
            return faultCmp;
        }
        if (faultCmp > 0)
        {
            return faultCmp;
        }
        int c0;
        // comp takes the place of the GenericComparer used in CompareSymbolRows, so the two
        // methods give the same order when comp is that comparer.
        c0 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.whileOkOptValue, objTemp.whileOkOptValue);
        if (c0 < 0)
        {
            return c0;
        }
        if (c0 > 0)
        {
            return c0;
        }
        int c1;
        c1 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.ilkOkOptValue, objTemp.ilkOkOptValue);
        if (c1 < 0)
        {
            return c1;
        }
        if (c1 > 0)
        {
            return c1;
        }
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.jogReqOptValue, objTemp.jogReqOptValue);
    }

    /// <summary>
    /// Takes the other row both as object and already cast. The null test is on obj while every
    /// field is read from objTemp, so the caller passes the same row in both. The ordering matches
    /// CompareSymbolRowsNullable, with comp used for the option fields.
    /// </summary>
    internal static int CompareSymbolRowsBoxed(global::System.Collections.IComparer comp, global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow @this, object obj, global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        if (obj != null)
        {
            int goingCmp;
            goingCmp = string.CompareOrdinal(@this.goingValue, objTemp.goingValue);
            if (goingCmp < 0)
            {
                return goingCmp;
            }
            if (goingCmp > 0)
            {
                return goingCmp;
            }
            int finishCmp;
            finishCmp = string.CompareOrdinal(@this.finishValue, objTemp.finishValue);
            if (finishCmp < 0)
            {
                return finishCmp;
            }
            if (finishCmp > 0)
            {
                return finishCmp;
            }
            int elapsedCmp;
            elapsedCmp = string.CompareOrdinal(@this.elapsedMsValue, objTemp.elapsedMsValue);
            if (elapsedCmp < 0)
            {
                return elapsedCmp;
            }
            if (elapsedCmp > 0)
            {
                return elapsedCmp;
            }
            int phaseCmp;
            phaseCmp = string.CompareOrdinal(@this.phaseValue, objTemp.phaseValue);
            if (phaseCmp < 0)
            {
                return phaseCmp;
            }
            if (phaseCmp > 0)
            {
                return phaseCmp;
            }
            // Delegates the trailing five fields and passes comp on.
            return global::Melronor.Codegen.TypedPlcIr.CompareSymbolRowsWithComparer(comp, @this, objTemp, null);
        }
        // A null obj places this row after it.
        return 1;
    }

    /// <summary>
    /// Combines all nine field hashes, starting from 0, in the reverse of the comparison order:
    /// jogReq, ilkOk, whileOk, fault, tokenRoot, phase, elapsedMs, finish, going. Rows equal under
    /// SymbolRowsEqualWithComparer with the same comp hash alike, because both read exactly these
    /// fields. String hashes come from string.GetHashCode, which .NET randomizes per process, so
    /// the value differs between runs.
    /// </summary>
    internal static int GetSymbolRowHashCode(global::System.Collections.IEqualityComparer comp, global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        int hash;
        hash = 0;
        int hashWithComparerIntrinsic;
        hashWithComparerIntrinsic = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.jogReqOptValue);
        // Each step shifts the previous hash left by 6 and right by 2, adds those, then adds the
        // field hash and a fixed constant. Starting from 0, the first step yields the constant
        // plus the jogReq hash, since both shifts of 0 are 0.
        hash = -1640531527 + hashWithComparerIntrinsic + ((hash << 6) + (hash >> 2));
        int hashWithComparerIntrinsic2;
        hashWithComparerIntrinsic2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.ilkOkOptValue);
        hash = -1640531527 + hashWithComparerIntrinsic2 + ((hash << 6) + (hash >> 2));
        int hashWithComparerIntrinsic3;
        hashWithComparerIntrinsic3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.whileOkOptValue);
        hash = -1640531527 + hashWithComparerIntrinsic3 + ((hash << 6) + (hash >> 2));
        int genHash;
        // A null string contributes 0 instead of throwing.
        if (@this.faultValue == null)
        {
            genHash = 0;
        }
        else
        {
            genHash = @this.faultValue.GetHashCode();
        }
        hash = -1640531527 + genHash + ((hash << 6) + (hash >> 2));
        int genHash2;
        if (@this.tokenRootValue == null)
        {
            genHash2 = 0;
        }
        else
        {
            genHash2 = @this.tokenRootValue.GetHashCode();
        }
        hash = -1640531527 + genHash2 + ((hash << 6) + (hash >> 2));
        int genHash3;
        if (@this.phaseValue == null)
        {
            genHash3 = 0;
        }
        else
        {
            genHash3 = @this.phaseValue.GetHashCode();
        }
        hash = -1640531527 + genHash3 + ((hash << 6) + (hash >> 2));
        int genHash4;
        if (@this.elapsedMsValue == null)
        {
            genHash4 = 0;
        }
        else
        {
            genHash4 = @this.elapsedMsValue.GetHashCode();
        }
        hash = -1640531527 + genHash4 + ((hash << 6) + (hash >> 2));
        int genHash5;
        if (@this.finishValue == null)
        {
            genHash5 = 0;
        }
        else
        {
            genHash5 = @this.finishValue.GetHashCode();
        }
        hash = -1640531527 + genHash5 + ((hash << 6) + (hash >> 2));
        int genHash6;
        if (@this.goingValue == null)
        {
            genHash6 = 0;
        }
        else
        {
            genHash6 = @this.goingValue.GetHashCode();
        }
        // The final combine is returned directly instead of being stored.
        return -1640531527 + genHash6 + ((hash << 6) + (hash >> 2));
    }

    /// <summary>
    /// Compares the same nine fields one by one and stops at the first mismatch. Strings use
    /// ordinal string.Equals and options use comp. obj is dereferenced without a null test, so
    /// callers pass a non-null row.
    /// </summary>
    internal static bool SymbolRowsEqualWithComparer(global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow @this, global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        if (string.Equals(@this.goingValue, obj.goingValue))
        {
            if (string.Equals(@this.finishValue, obj.finishValue))
            {
                if (string.Equals(@this.elapsedMsValue, obj.elapsedMsValue))
                {
                    if (string.Equals(@this.phaseValue, obj.phaseValue))
                    {
                        if (string.Equals(@this.tokenRootValue, obj.tokenRootValue))
                        {
                            if (string.Equals(@this.faultValue, obj.faultValue))
                            {
                                // Under the comparer, two None options are equal, and two Somes
                                // are equal when their strings are equal.
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.whileOkOptValue, obj.whileOkOptValue))
                                {
                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.ilkOkOptValue, obj.ilkOkOptValue))
                                    {
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.jogReqOptValue, obj.jogReqOptValue);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Makes the same checks as SymbolRowsEqualWithComparer, but uses F#'s default equality for the
    /// options.
    /// </summary>
    internal static bool SymbolRowsEqual(global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow @this, global::Melronor.Codegen.TypedPlcIr.CanonicalWorkHmiSymbolRow obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        // A null obj is never equal, so this returns false instead of throwing.
        if (obj != null)
        {
            if (string.Equals(@this.goingValue, obj.goingValue))
            {
                if (string.Equals(@this.finishValue, obj.finishValue))
                {
                    if (string.Equals(@this.elapsedMsValue, obj.elapsedMsValue))
                    {
                        if (string.Equals(@this.phaseValue, obj.phaseValue))
                        {
                            if (string.Equals(@this.tokenRootValue, obj.tokenRootValue))
                            {
                                if (string.Equals(@this.faultValue, obj.faultValue))
                                {
                                    // GenericEqualityERIntrinsic applies F#'s equivalence-relation
                                    // equality, under which None equals None and two Somes are
                                    // equal when their strings are equal.
                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(@this.whileOkOptValue, obj.whileOkOptValue))
                                    {
                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(@this.ilkOkOptValue, obj.ilkOkOptValue))
                                        {
                                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(@this.jogReqOptValue, obj.jogReqOptValue);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Returns Some with the name of the first variable in ownerId's list that RoleSuffixMatch
    /// accepts for role and suffixOpt. It returns None (null) when the owner has no list or nothing
    /// matches. With several matches, list order decides, so the order of each list in byOwnerRole
    /// matters.
    /// </summary>
    internal static global::Microsoft.FSharp.Core.FSharpOption<string> FindRoleVarName(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec>> byOwnerRole, string ownerId, string role, global::Microsoft.FSharp.Core.FSharpOption<string> suffixOpt)
    {
        global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec>> variablesInOwner;
        // A missing owner returns None without scanning anything.
        variablesInOwner = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec>>(ownerId, byOwnerRole);
        if (variablesInOwner is null)
        {
            return null;
        }
        global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec>> ownerVarsOpt;
        ownerVarsOpt = variablesInOwner;
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> ownerVars;
        ownerVars = ownerVarsOpt.Value;
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> match;
        // ListModule.TryFind scans from the head and stops at the first variable the predicate
        // accepts.
        match = global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec>(new global::Melronor.Codegen.TypedPlcIr.RoleSuffixMatch(role, suffixOpt), ownerVars);
        if (match is null)
        {
            return null;
        }
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> matchedOpt;
        matchedOpt = match;
        global::Melronor.Codegen.TypedPlcIr.PlcVarSpec v;
        v = matchedOpt.Value;
        // Only the matched variable's name is returned; the rest of its spec is dropped.
        return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(v.name);
    }

    }

}
