/*
 * Generates Structured Text lines into a StringBuilder that move per-field token values between
 * works. When an edge fires, each target work's token registers take values from the edge; when a
 * work completes (DONE_NOW), its token registers take the next value computed from its
 * ProgramTable entry. EmitEdgeWhenTokenPlanned filters edges and hands them to
 * EmitGuardedEdgeAssignments, while EmitTokenFieldUpdates and EmitTokenExitBlock each write
 * statements for one work at a caller-supplied indent. None of the methods keep state of their
 * own; the plan, the work map and the builder are passed in, and every IF they emit is closed with
 * END_IF.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen {
  public static partial class CodegenEngine {
    /// <summary>
    /// For each target work of ed that ShouldEmitForWork accepts, writes one block guarded by the
    /// edge's fire flag and the work's mutex flag, and assigns every field in plan.FieldEntries
    /// inside it. The F# lists are walked by hand: the empty list has a null TailOrNull, so each
    /// loop runs once per element by testing the tail and reading the head.
    /// </summary>
    internal static void EmitGuardedEdgeAssignments(FSharpOption<CodegenEngine.StTokenPlan> tokenPlan, StringBuilder sb, FSharpMap<string, IrWork> worksById, IrEdgeGroup ed, CodegenEngine.StTokenPlan plan, Unit unitVar) {
      int index = ed.EdgeIndex;
      FSharpList<EndpointItem> list = GetTargetItems(worksById, ed);
      FSharpList<EndpointItem> list2 = GetSortedSources(ed);
      bool v;
      // More than one target or more than one source sets flag, which makes write masks be cleared
      // rather than copied from a single source. For example, 1 target and 1 source give false; 2
      // targets and 1 source give true.
      if (list.Length >= 2) {
        v = true;
      }
      else
        v = list2.Length >= 2;
      bool flag = v;
      // Computed once per edge and passed to the own and meas expression builders for every field
      // of every target.
      bool useMaskRegister = HasCyclicFeedback(tokenPlan, worksById, ed);
      // func maps a field name to the expression assigned to a target's token register.
      FSharpFunc<string, string> func = BuildTokenValueFunc(tokenPlan, worksById, ed);
      // The first of the sorted sources supplies the work id for mask registers; list2.Head
      // expects at least one source.
      string maskSid = CodegenEngine.safeStId(list2.Head.Ref);
      FSharpList<EndpointItem> current = list;
      FSharpList<EndpointItem> fsharpList = current.TailOrNull;
      while (fsharpList != null) {
        EndpointItem headOrDefault = current.HeadOrDefault;
        // The map indexer expects every target ref to be a key in worksById.
        IrWork irWork = worksById[headOrDefault.Ref];
        if (ShouldEmitForWork(ed, irWork)) {
          string sid = CodegenEngine.safeStId(headOrDefault.Ref);
          // With EdgeIndex 3 and sid M1 this writes IF E_3_FIRE AND W_M1_MUTEX_OK THEN.
          sb.AppendLine(FSharpFunc<int, string>.InvokeFast<string>(new EdgeFireLineFormat(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("IF E_%d_FIRE AND W_%s_MUTEX_OK THEN"))), index, sid));
          FSharpList<Tuple<string, ScalarKind, ScalarValue>> fsharpList2 = plan.FieldEntries;
          FSharpList<Tuple<string, ScalarKind, ScalarValue>> fsharpList3 = fsharpList2.TailOrNull;
          while (fsharpList3 != null) {
            Tuple<string, ScalarKind, ScalarValue> tuple = fsharpList2.HeadOrDefault;
            string item = tuple.Item1;
            sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string>(new RegisterAssignFormat(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("    %s := %s;"))), CodegenEngine.stWorkTokenRegister(sid, item), func.Invoke(item)));

            // Own and meas registers are written only when the plan sets OwnMeasFlag; the same
            // flag gates them in EmitTokenFieldUpdates.
            if (plan.OwnMeasFlag) {
              sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string>(new OwnRegisterAssignFormat(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("    %s := %s;"))), CodegenEngine.stWorkOwnRegister(sid, item), OwnValueExpression(index, useMaskRegister, maskSid, item)));
              sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string>(new MeasRegisterAssignFormat(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("    %s := %s;"))), CodegenEngine.stWorkMeasRegister(sid, item), MeasValueExpression(index, useMaskRegister, maskSid, item)));
            }
            if (flag) {
              sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    %s := FALSE;")).Invoke(CodegenEngine.stWorkWriteMaskRegister(sid, item)));
            }
            else {
              // With exactly one source and one target, the target's write mask for this field
              // takes the source's write mask register, so the mask travels with the token.
              sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string>(new WriteMaskAssignFormat(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("    %s := %s;"))), CodegenEngine.stWorkWriteMaskRegister(sid, item), CodegenEngine.stWorkWriteMaskRegister(maskSid, item)));
            }
            fsharpList2 = fsharpList3;
            fsharpList3 = fsharpList2.TailOrNull;
          }
          // Closes the block opened for this target after all fields, giving each accepted target
          // a single IF.
          sb.AppendLine("END_IF;");
        }
        current = fsharpList;
        fsharpList = current.TailOrNull;
      }
    }

    /// <summary>
    /// Writes nothing unless a token plan exists (an F# None option is null) and the edge is
    /// neither an explicit reset nor a self cycle.
    /// </summary>
    internal static void EmitEdgeWhenTokenPlanned(FSharpOption<CodegenEngine.StTokenPlan> tokenPlan, StringBuilder sb, FSharpMap<string, IrWork> worksById, IrEdgeGroup ed) {
      if (tokenPlan != null) {
        FSharpOption<CodegenEngine.StTokenPlan> fsharpOption = tokenPlan;
        bool shouldEmit;
        if (!ed.IsExplicitReset) {
          shouldEmit = !ed.IsSelfCycle;
        }
        else
          shouldEmit = false;
        if (shouldEmit) {
          CodegenEngine.StTokenPlan value = fsharpOption.Value;
          // Passes the option together with its unwrapped value, because the callee hands the
          // option to its helpers and reads the field list from the value.
          EmitGuardedEdgeAssignments(tokenPlan, sb, worksById, ed, value, null);
        }
      }
    }

    /// <summary>
    /// Writes DONE_NOW-guarded updates for work w from its ProgramTable entry; tokenPlan.Value
    /// expects the option to be Some. A missing or empty entry writes nothing.
    /// </summary>
    internal static void EmitTokenFieldUpdates(ControlProjectIr ir, FSharpOption<CodegenEngine.StTokenPlan> tokenPlan, StringBuilder sb, string indent, IrWork w, string sid, Unit unitVar) {
      FSharpOption<CodegenEngine.StTokenPlan> fsharpOption = tokenPlan;
      CodegenEngine.StTokenPlan value = fsharpOption.Value;
      FSharpOption<FSharpList<Tuple<string, ScalarExpression>>> fsharpOption2 = MapModule.TryFind<string, FSharpList<Tuple<string, ScalarExpression>>>(w.Id, value.ProgramTable);
      if (fsharpOption2 != null) {
        FSharpOption<FSharpList<Tuple<string, ScalarExpression>>> fsharpOption3 = fsharpOption2;
        // A non-null tail means the list holds at least one element.
        if (fsharpOption3.Value.TailOrNull != null) {
          FSharpList<Tuple<string, ScalarExpression>> fsharpList = fsharpOption3.Value;
          FSharpList<Tuple<string, ScalarExpression>> fsharpList2 = fsharpList;
          FSharpList<Tuple<string, ScalarExpression>> fsharpList3 = fsharpList2.TailOrNull;
          while (fsharpList3 != null) {
            Tuple<string, ScalarExpression> tuple = fsharpList2.HeadOrDefault;
            string item = tuple.Item1;
            ScalarExpression item2 = tuple.Item2;
            // Each field's expression is lowered in a context named token.<field>, with token
            // references resolved against this work's sid.
            string nextExpr = CodegenEngine.LowerGuardExpression(ir, value.GuardEnvironmentStore, "token." + item, new SidTokenResolver(sid), item2);
            sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string, string, string>(new DoneNowGuardWithAssignFormat(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%sIF W_%s_DONE_NOW THEN %s := %s; END_IF;"))), indent, sid, CodegenEngine.stWorkTokenRegister(sid, item), nextExpr));
            // Setting the write mask TRUE on completion pairs with the edge side, which sets it
            // FALSE or copies a source's mask.
            sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string, string>(new DoneNowSetTrueFormat(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%sIF W_%s_DONE_NOW THEN %s := TRUE; END_IF;"))), indent, sid, CodegenEngine.stWorkWriteMaskRegister(sid, item)));
            if (value.OwnMeasFlag) {
              // Unlike the edge side, which assigns computed own and meas values, completion sets
              // both registers to TRUE.
              sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string, string, string>(new DoneNowOwnMeasFormat(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%sIF W_%s_DONE_NOW THEN %s := TRUE; %s := TRUE; END_IF;"))), indent, sid, CodegenEngine.stWorkOwnRegister(sid, item), CodegenEngine.stWorkMeasRegister(sid, item)));
            }
            fsharpList2 = fsharpList3;
            fsharpList3 = fsharpList2.TailOrNull;
          }
        }
      }
    }

    // DONE_NOW chain handoff when other TOKEN_NEXT>0 peers share the wire; includes EXIT_COUNT hygiene.
    internal static void EmitTokenExitBlock(StringBuilder sb, FSharpMap<string, FSharpList<string>> forkPeersBySink, bool needTokenSpecs, string indent, IrWork w, bool clearTokenRootSnap, string sid, Unit unitVar) {
      string text;
      // Fork peers are looked up by this work's id; only a non-empty peer list adds a condition.
      FSharpOption<FSharpList<string>> fsharpOption = MapModule.TryFind<string, FSharpList<string>>(w.Id, forkPeersBySink);
      if (fsharpOption != null && fsharpOption.Value.TailOrNull != null) {
        FSharpList<string> fsharpList = fsharpOption.Value;
        FSharpList<string> source = ListModule.Map<string, string>(new SinkPeerNegationMapper(sid), fsharpList);
        // For example, two peers mapped to X and Y give " AND NOT (X OR Y)" and one peer gives "
        // AND NOT (X)"; the text is appended right after the TOKEN_NEXT test.
        text = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(" AND NOT (%s)")).Invoke(string.Join(" OR ", source.ToArray<string>()));
      }
      else {
        text = "";
      }
      string text2 = text;
      // With sid M1 and no peers this writes IF W_M1_DONE_NOW AND (W_M1_TOKEN_NEXT > 0) THEN.
      sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string, string, string>(new StringCurryFour(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%sIF W_%s_DONE_NOW AND (W_%s_TOKEN_NEXT > 0)%s THEN"))), indent, sid, sid, text2));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s    EXIT_COUNT := EXIT_COUNT + 1;")).Invoke(indent));
      // Setting TOKEN_NEXT to 0 makes the guard's TOKEN_NEXT > 0 test false on later scans until
      // it is raised again, so EXIT_COUNT is not bumped twice for the same value.
      sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string>(new StringCurryOne(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    W_%s_TOKEN_NEXT := 0;"))), indent, sid));
      // The spec register is reset only when token specs are needed.
      if (needTokenSpecs) {
        sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string>(new StringCurryThirteen(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    W_%s_TOKEN_SPEC_NEXT := 0;"))), indent, sid));
      }
      // Root clearing is optional; TOKEN_SPEC is cleared with it only when both clearTokenRootSnap
      // and needTokenSpecs are set.
      if (clearTokenRootSnap) {
        sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string>(new StringPairCurry(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    W_%s_TOKEN_ROOT := 0;"))), indent, sid));
        if (needTokenSpecs) {
          sb.AppendLine(FSharpFunc<string, string>.InvokeFast<string>(new StringCurryAdapter5(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s    W_%s_TOKEN_SPEC := 0;"))), indent, sid));
        }
      }
      // The END_IF uses the caller's indent so it lines up with the IF written above.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%sEND_IF;")).Invoke(indent));
    }
  }
}
