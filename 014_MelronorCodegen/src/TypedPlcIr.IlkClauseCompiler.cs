/*
 * Compiles the interlock clauses of one target command into boolean PLC expressions, one call per
 * clause, and supplies the curried-function wrappers that the name and comment formatting runs
 * through. IlkClauseCompiler.Invoke takes a clause index and an (interlock spec, guard expression)
 * pair. A guard containing arithmetic gets its own BOOL local variable and a guarded-assignment
 * rung, gated by the shared interlock gate ANDed with every clause result produced so far. Any
 * other guard resolves to a precomputed symbol, a TRUE literal, or the guard itself. Each result
 * is appended to the shared prevs list, so calls must run in ascending index order over a single
 * clause sequence. The adapter classes each take one argument of a curried function and wrap the
 * remainder, so printf-style formats can be applied one argument at a time.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen {
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Wraps a three-string curried function. Invoke applies the first string and hands the
    /// remaining two-string function to StringFuncAdapterF, so a full application passes through
    /// both wrappers in turn.
    /// </summary>
    [Serializable]
    internal sealed class StringCurry3Closure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      /// <summary>
      /// The curried function that every Invoke delegates to; only the constructor assigns it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal StringCurry3Closure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
        this.Inner = inner;
      }
      /// <summary>
      /// Consumes one string only; the remaining two arguments are supplied later through the
      /// returned wrapper.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> tupledArg = this.Inner.Invoke(arg);
        return new global::Melronor.Codegen.TypedPlcIr.StringFuncAdapterF(tupledArg);
      }
    }
    /// <summary>
    /// Predicate over (interlock spec, guard) pairs that returns true when the guard contains
    /// arithmetic. This is the same HasArithmetic test IlkClauseCompiler.Invoke uses to choose its
    /// variable-and-rung branch. The spec half is unpacked but does not affect the answer.
    /// </summary>
    [Serializable]
    internal sealed class InterlockExistsPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression>, bool>
    {
      [DebuggerNonUserCode]
      internal InterlockExistsPredicate() {}
      public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression> tupledArg) {
        global::Melronor.Ir.IrInterlockSpec spec = tupledArg.Item1;
        global::Melronor.Ir.ScalarExpression g = tupledArg.Item2;
        return global::Melronor.Codegen.TypedPlcIr.HasArithmetic(g);
      }
      /// <summary>
      /// The predicate holds no state, so this one shared object serves every caller.
      /// </summary>
      internal static readonly global::Melronor.Codegen.TypedPlcIr.InterlockExistsPredicate Instance = new global::Melronor.Codegen.TypedPlcIr.InterlockExistsPredicate();
    }
    /// <summary>
    /// Last link of the four-argument chain that builds the TILK symbol name: it forwards the int
    /// clause index to the wrapped function and returns the finished string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringAdapter4 : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      [DebuggerNonUserCode]
      internal IntToStringAdapter4(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
        this.Inner = inner;
      }
      /// <summary>
      /// By the time this runs, the three strings have already been bound by the outer adapters, so
      /// the int is the final format argument.
      /// </summary>
      public override string Invoke(int arg) {
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Third link of the TILK-name chain: applies one string and wraps the resulting int-to-string
    /// function in IntToStringAdapter4.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      [DebuggerNonUserCode]
      internal StringToIntStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg);
        return new global::Melronor.Codegen.TypedPlcIr.IntToStringAdapter4(tupledArg);
      }
    }
    /// <summary>
    /// Second link of the TILK-name chain: applies one string and wraps the remaining
    /// string-then-int function in StringToIntStringAdapter.
    /// </summary>
    [Serializable]
    internal sealed class StringStringIntStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
      [DebuggerNonUserCode]
      internal StringStringIntStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> tupledArg = this.Inner.Invoke(arg);
        return new global::Melronor.Codegen.TypedPlcIr.StringToIntStringAdapter(tupledArg);
      }
    }
    /// <summary>
    /// Head of the chain Invoke builds around the "C_%s_%s_%s_TILK_%d" formatter. Each link
    /// consumes one argument and wraps the rest: this adapter, then StringStringIntStringAdapter,
    /// then StringToIntStringAdapter, then IntToStringAdapter4, which turns the int into the final
    /// name.
    /// </summary>
    [Serializable]
    internal sealed class StringStringStringIntStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
      [DebuggerNonUserCode]
      internal StringStringStringIntStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner) {
        this.Inner = inner;
      }
      /// <summary>
      /// Applying tSid here leaves a function of rTag, rTagSuffix and the index.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> tupledArg = this.Inner.Invoke(arg);
        return new global::Melronor.Codegen.TypedPlcIr.StringStringIntStringAdapter(tupledArg);
      }
    }
    /// <summary>
    /// End link of the chain for the variable comment: forwards the clause index and returns the
    /// formatted text.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringPartialA : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      [DebuggerNonUserCode]
      internal IntToStringPartialA(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(int arg) {
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Wraps the "%s · B2 …#%d" formatter used for the new variable's comment. Invoke binds the
    /// command's SourceName and passes the int step on to IntToStringPartialA.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntStringPartialB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      [DebuggerNonUserCode]
      internal StringToIntStringPartialB(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg);
        return new global::Melronor.Codegen.TypedPlcIr.IntToStringPartialA(tupledArg);
      }
    }
    /// <summary>
    /// End link of the chain for the rung comment: forwards the clause index and returns the text.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringPartialC : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      [DebuggerNonUserCode]
      internal IntToStringPartialC(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(int arg) {
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Wraps the "%s B2 …#%d" formatter used for the rung comment. Invoke binds the SourceName and
    /// hands the int step to IntToStringPartialC. The format text differs from the variable comment
    /// only in lacking the middle dot.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntStringPartialD : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      [DebuggerNonUserCode]
      internal StringToIntStringPartialD(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg);
        return new global::Melronor.Codegen.TypedPlcIr.IntToStringPartialC(tupledArg);
      }
    }
    /// <summary>
    /// Two-argument function from (clause index, spec/guard pair) to the compiled clause
    /// expression. Each field is captured context set once by the constructor. usedNames, vars,
    /// rungs, prevs and the two FSharpRef cells are mutable objects shared with the caller, so
    /// every call's side effects accumulate in them and are visible after the compiler is
    /// discarded.
    /// </summary>
    [Serializable]
    internal sealed class IlkClauseCompiler : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression>, global::Melronor.Ir.ScalarExpression>
    {
      /// <summary>
      /// Forwarded unchanged to EmitGuardedAssign for arithmetic clauses.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Melronor.Ir.IoBindingPlanV2 ioPlan;
      /// <summary>
      /// Names already taken, handed to both AddPlcVariable and EmitGuardedAssign so new symbols
      /// are chosen against the same set.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.HashSet<string> usedNames;
      /// <summary>
      /// Variable declaration list, handed to AddPlcVariable for the TILK variable and to
      /// EmitGuardedAssign.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars;
      /// <summary>
      /// Rung list, read here only to be passed into EmitGuardedAssign.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs;
      /// <summary>
      /// This field and the next three are math-error symbols forwarded unchanged to
      /// EmitGuardedAssign; Invoke never inspects them itself.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public string errMathDiv0Sym;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public string errMathOverflowSym;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public string errMathNonFiniteSym;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public string errMathFaultSym;
      /// <summary>
      /// Forwarded to EmitGuardedAssign together with mathResMeasGate below.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, string> tokSymToMeasSym;
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> mathResMeasGate;
      /// <summary>
      /// Keyed by tid and read only when useCmdTok is set and the guard has no arithmetic. The
      /// value is one symbol that then stands for every non-arithmetic clause of this target,
      /// whatever the index.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> wCmdIlkOk;
      /// <summary>
      /// Keyed by tid and indexed by clause index; an index at or past the list's length falls back
      /// to the raw guard.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<string>> wIlkClauseSyms;
      /// <summary>
      /// Key into both lookup dictionaries, and also the origin and node key of the declared TILK
      /// variable.
      /// </summary>
      public string tid;
      /// <summary>
      /// Second part of the TILK symbol name, between tSid and rTagSuffix.
      /// </summary>
      public string rTag;
      /// <summary>
      /// Supplies SourceName for both comments, and is passed to EmitGuardedAssign wrapped in Some.
      /// </summary>
      public global::Melronor.Ir.IrWork targetCmd;
      /// <summary>
      /// First part of the TILK symbol name, right after the "C_" prefix.
      /// </summary>
      public string tSid;
      /// <summary>
      /// Shared counter cell. It is passed as the reference itself, so changes EmitGuardedAssign
      /// makes carry over to later clauses and to the caller.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpRef<int> mathStepSeq;
      /// <summary>
      /// Shared optional-symbol cell, passed by reference to EmitGuardedAssign like mathStepSeq.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> globalGateSymbolOpt;
      /// <summary>
      /// Chooses the wCmdIlkOk lookup over the per-clause wIlkClauseSyms lookup for guards without
      /// arithmetic; it has no effect on arithmetic guards.
      /// </summary>
      public bool useCmdTok;
      /// <summary>
      /// Symbol renaming applied to arithmetic guards before they are emitted; other guards are
      /// returned or replaced without remapping.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, string> tokMap;
      /// <summary>
      /// Third part of the TILK symbol name, just before "_TILK_".
      /// </summary>
      public string rTagSuffix;
      /// <summary>
      /// First conjunct of every combined gate built for an arithmetic clause.
      /// </summary>
      public global::Melronor.Ir.ScalarExpression ilkGate;
      /// <summary>
      /// Results of the clauses already compiled, in index order; it grows by exactly one entry per
      /// Invoke, whichever branch runs.
      /// </summary>
      public global::System.Collections.Generic.List<global::Melronor.Ir.ScalarExpression> prevs;
      [DebuggerNonUserCode]
      internal IlkClauseCompiler(global::Melronor.Ir.IoBindingPlanV2 ioPlan, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, global::System.Collections.Generic.Dictionary<string, string> tokSymToMeasSym, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> mathResMeasGate, global::System.Collections.Generic.Dictionary<string, string> wCmdIlkOk, global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<string>> wIlkClauseSyms, string tid, string rTag, global::Melronor.Ir.IrWork targetCmd, string tSid, global::Microsoft.FSharp.Core.FSharpRef<int> mathStepSeq, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> globalGateSymbolOpt, bool useCmdTok, global::Microsoft.FSharp.Collections.FSharpMap<string, string> tokMap, string rTagSuffix, global::Melronor.Ir.ScalarExpression ilkGate, global::System.Collections.Generic.List<global::Melronor.Ir.ScalarExpression> prevs) {
        this.ioPlan = ioPlan;
        this.usedNames = usedNames;
        this.vars = vars;
        this.rungs = rungs;
        this.errMathDiv0Sym = errMathDiv0Sym;
        this.errMathOverflowSym = errMathOverflowSym;
        this.errMathNonFiniteSym = errMathNonFiniteSym;
        this.errMathFaultSym = errMathFaultSym;
        this.tokSymToMeasSym = tokSymToMeasSym;
        this.mathResMeasGate = mathResMeasGate;
        this.wCmdIlkOk = wCmdIlkOk;
        this.wIlkClauseSyms = wIlkClauseSyms;
        this.tid = tid;
        this.rTag = rTag;
        this.targetCmd = targetCmd;
        this.tSid = tSid;
        this.mathStepSeq = mathStepSeq;
        this.globalGateSymbolOpt = globalGateSymbolOpt;
        this.useCmdTok = useCmdTok;
        this.tokMap = tokMap;
        this.rTagSuffix = rTagSuffix;
        this.ilkGate = ilkGate;
        this.prevs = prevs;
      }
      /// <summary>
      /// Returns one boolean expression per clause. The arithmetic branch has side effects: it
      /// declares a variable and hands a guarded assignment to EmitGuardedAssign. The other
      /// branches only look up or return expressions. Every branch ends by recording its result in
      /// prevs.
      /// </summary>
      public override global::Melronor.Ir.ScalarExpression Invoke(int idx, global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression> tupledArg) {
        global::Melronor.Ir.IrInterlockSpec spec = tupledArg.Item1;
        global::Melronor.Ir.ScalarExpression g = tupledArg.Item2;
        global::Melronor.Ir.ScalarExpression result;
        global::Melronor.Ir.ScalarExpression result1;
        // Arithmetic guards get a captured variable, so later clauses and callers read a stored
        // BOOL instead of re-evaluating the math.
        if (global::Melronor.Codegen.TypedPlcIr.HasArithmetic(g)) {
          global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> fmt = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string, int>>("C_%s_%s_%s_TILK_%d"));
          // Applies tSid, rTag, rTagSuffix and idx in that order. For example, "S1", "R", "X" and
          // 3 give "C_S1_R_X_TILK_3".
          string fIlk = global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, int, string>(new global::Melronor.Codegen.TypedPlcIr.StringStringStringIntStringAdapter(fmt), this.tSid, this.rTag, this.rTagSuffix, idx);
          global::System.Collections.Generic.HashSet<string> usedVar = this.usedNames;
          global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars = this.vars;
          string symbol = fIlk;
          // The variable is a local BOOL initialised TRUE and tagged BRANCH_CAPTURE, with tid as
          // both its origin and its node key, and no log option.
          string type = "BOOL";
          string init = "TRUE";
          string section = "local";
          string origin = this.tid;
          global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> fmt1 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>("%s · B2 피호출 인터록#%d"));
          string comment = global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(new global::Melronor.Codegen.TypedPlcIr.StringToIntStringPartialB(fmt1), this.targetCmd.SourceName, idx);
          string plcKind = "BRANCH_CAPTURE";
          global::Microsoft.FSharp.Core.FSharpOption<string> log = null;
          string nodeKey = origin;
          // From here on the code uses the name AddPlcVariable returns, not fIlk; both the emitted
          // assignment and the returned reference use declaredName.
          string declaredName = global::Melronor.Codegen.TypedPlcIr.AddPlcVariable(usedVar, vars, symbol, type, init, section, origin, comment, plcKind, log, nodeKey);
          // Locals copied from the fields so they can be passed positionally to EmitGuardedAssign.
          global::Melronor.Ir.IoBindingPlanV2 ioPlan = this.ioPlan;
          global::System.Collections.Generic.HashSet<string> usedNames = this.usedNames;
          global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars1 = this.vars;
          global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs = this.rungs;
          string errMathDiv0Sym = this.errMathDiv0Sym;
          string errMathOverflowSym = this.errMathOverflowSym;
          string errMathNonFiniteSym = this.errMathNonFiniteSym;
          string errMathFaultSym = this.errMathFaultSym;
          global::System.Collections.Generic.Dictionary<string, string> tokSymToMeasSym = this.tokSymToMeasSym;
          global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> mathResMeasGate = this.mathResMeasGate;
          global::Microsoft.FSharp.Core.FSharpRef<int> mathStepSeq = this.mathStepSeq;
          global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> globalGateSymbolOpt = this.globalGateSymbolOpt;
          string bridgeId = "B2";
          string symbol1 = declaredName;
          // The guard is remapped through tokMap before emission; the unmapped g is never emitted
          // on this path.
          global::Melronor.Ir.ScalarExpression condExpr = global::Melronor.Codegen.TypedPlcIr.RemapSymbols(this.tokMap, g);
          // The gate is ilkGate ANDed with every earlier clause result. For idx 2, prevs holds the
          // results of clauses 0 and 1, giving sAndAll [ilkGate; r0; r1]. This clause's own result
          // is not included, because it is added to prevs only after this point.
          global::Melronor.Ir.ScalarExpression combinedGate = global::Melronor.Codegen.TypedPlcIr.sAndAll(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(this.ilkGate, global::Microsoft.FSharp.Collections.SeqModule.ToList<global::Melronor.Ir.ScalarExpression>(this.prevs)));
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> targetCmd = global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(this.targetCmd);
          // The rung comment uses the same arguments as the variable comment but a format without
          // the middle dot.
          global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> fmt2 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>("%s B2 피호출 인터록#%d"));
          string comment1 = global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(new global::Melronor.Codegen.TypedPlcIr.StringToIntStringPartialD(fmt2), this.targetCmd.SourceName, idx);
          // Hands the declared symbol, the remapped guard and the combined gate to
          // EmitGuardedAssign with bridge id "B2", together with the shared math-error symbols and
          // state cells.
          global::Melronor.Codegen.TypedPlcIr.EmitGuardedAssign(ioPlan, usedNames, vars1, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, bridgeId, symbol1, condExpr, combinedGate, targetCmd, comment1);
          // The clause now evaluates to the captured variable, typed as a boolean "BOOL"
          // reference.
          result1 = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(declaredName, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
        }
        else if (this.useCmdTok) {
          // With useCmdTok set, every non-arithmetic clause of this target resolves to the same
          // wCmdIlkOk entry, so idx is ignored here.
          string iIlk = null;
          if (this.wCmdIlkOk.TryGetValue(this.tid, out iIlk)) {
            result1 = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(iIlk, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
          }
          else {
            // With no entry for tid, a TRUE literal is used. As a conjunct in later gates it
            // leaves the other terms unchanged.
            result1 = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(true));
          }
        }
        else {
          global::Microsoft.FSharp.Collections.FSharpList<string> iIlk1;
          // Per-clause symbols for this target, looked up by tid.
          if (this.wIlkClauseSyms.TryGetValue(this.tid, out iIlk1)) {
            int idx1 = iIlk1.Length;
            // Only indexes inside the list are used. For example, with two symbols, idx 0 and 1
            // map to them and idx 2 returns g.
            if (idx < idx1) {
              global::Microsoft.FSharp.Collections.FSharpList<string> iIlk2 = iIlk1;
              result1 = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(iIlk2[idx], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
            }
            else {
              // Past the end of the list, the guard is returned as given, without tokMap
              // remapping.
              result1 = g;
            }
          }
          else {
            // With no list for tid, the raw guard is returned unchanged.
            result1 = g;
          }
        }
        result = result1;
        // Recording the result after the gate was built means each clause's gate sees only the
        // clauses before it. Calling out of order, or reusing this instance for a second clause
        // sequence, would change the gates produced.
        this.prevs.Add(result);
        return result;
      }
    }
    /// <summary>
    /// End link of the OkNameFormatter chain: forwards the last string and returns the formatted
    /// result.
    /// </summary>
    [Serializable]
    internal sealed class StringMapAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringMapAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg) {
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Middle link of the OkNameFormatter chain: applies one string and wraps the remaining
    /// one-string function in StringMapAdapter.
    /// </summary>
    [Serializable]
    internal sealed class StringPairMapAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal StringPairMapAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg);
        return new global::Melronor.Codegen.TypedPlcIr.StringMapAdapter(tupledArg);
      }
    }
    /// <summary>
    /// Head of a three-string formatting chain: Invoke applies the first string and wraps the rest
    /// in StringPairMapAdapter, which in turn hands the last step to StringMapAdapter.
    /// </summary>
    [Serializable]
    internal sealed class OkNameFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal OkNameFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> tupledArg = this.Inner.Invoke(arg);
        return new global::Melronor.Codegen.TypedPlcIr.StringPairMapAdapter(tupledArg);
      }
    }
    /// <summary>
    /// End link of the StringPairMapAdapterB chain: forwards the final string to the wrapped
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class StringMapAdapterB : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringMapAdapterB(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string arg) {
        return this.Inner.Invoke(arg);
      }
    }
    /// <summary>
    /// Two-string chain head: applies the first string and wraps the remaining function in
    /// StringMapAdapterB.
    /// </summary>
    [Serializable]
    internal sealed class StringPairMapAdapterB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal StringPairMapAdapterB(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg);
        return new global::Melronor.Codegen.TypedPlcIr.StringMapAdapterB(tupledArg);
      }
    }
    internal sealed partial class CurriedStringFunc3Adapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      /// <summary>
      /// Three-string curried function held by this adapter, assigned once by the constructor.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
      /// <summary>
      /// Stores the function without applying any arguments.
      /// </summary>
      [DebuggerNonUserCode]
      internal CurriedStringFunc3Adapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
        this.Inner = inner;
      }
    }
  }
}
