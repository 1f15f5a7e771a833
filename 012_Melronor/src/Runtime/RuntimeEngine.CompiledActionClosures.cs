/*
 * Closure classes that make up a tree of F# functions evaluated at run time. Integer expressions
 * are FSharpFunc<Unit,int> nodes (constants, register reads, subtraction, modulo, array sums), and
 * actions are FSharpFunc<Unit,Unit> nodes (assignments, conditional blocks, first-match branch
 * chains, sequences). Registers are shared through one FSharpRef<int[]> and addressed by fixed
 * slot indices. Each closure reads `contents` when it is invoked, so an array later stored in the
 * ref is used by every closure built earlier. ParseAssignment and WorkRecordBuilder turn names
 * into slots through GetOrAddSlot, and the small singletons select, pair or filter IrWork and
 * IrApiRound records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    internal sealed partial class ArrayElementSelectorTemplate : OptimizedClosures.FSharpFunc<FSharpFunc<Unit, int>[], int, FSharpFunc<Unit, int>>
    {
      /// <summary>
      /// Returns the element closure without invoking it. Overriding the two-argument Invoke lets
      /// SequenceSum's InvokeFast call this directly and then apply unit, with no intermediate
      /// partial-application closure.
      /// </summary>
      public override FSharpFunc<Unit, int> Invoke(FSharpFunc<Unit, int>[] source, int index)
      {
        return source[index];
      }

      /// <summary>
      /// Stateless, so one shared instance serves every SequenceSum.
      /// </summary>
      internal static readonly RuntimeEngine.ArrayElementSelectorTemplate Instance = new RuntimeEngine.ArrayElementSelectorTemplate();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class SequenceSum : FSharpFunc<Unit, int>
    {
      /// <summary>
      /// Operand closures, evaluated and added in array order.
      /// </summary>
      public FSharpFunc<Unit, int>[] compiled;

      [DebuggerNonUserCode]
      internal SequenceSum(FSharpFunc<Unit, int>[] compiled)
      {
        this.compiled = compiled;
      }

      /// <summary>
      /// Evaluates every element in order and adds the values, so an empty array gives 0. Example:
      /// elements [ConstOne, ConstOne, ReadSlot of a slot holding 5] give 1 + 1 + 5 = 7.
      /// </summary>
      public override int Invoke(Unit unitVar0)
      {
        int num = 0;
        int index = 0;
        while (index < this.compiled.Length)
        {
          // Picks compiled[index] through the selector singleton and applies unit to it in a
          // single call.
          num += FSharpFunc<FSharpFunc<Unit, int>[], int>.InvokeFast<Unit, int>(RuntimeEngine.ArrayElementSelectorTemplate.Instance, this.compiled, index, (Unit) null);
          ++index;
        }
        return num;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ModuloOp : FSharpFunc<Unit, int>
    {
      /// <summary>
      /// Left operand, evaluated first.
      /// </summary>
      public FSharpFunc<Unit, int> Dividend;
      /// <summary>
      /// Right operand. A result of 0 here makes Invoke return 0.
      /// </summary>
      public FSharpFunc<Unit, int> Divisor;

      [DebuggerNonUserCode]
      internal ModuloOp(FSharpFunc<Unit, int> l, FSharpFunc<Unit, int> r)
      {
        this.Dividend = l;
        this.Divisor = r;
      }

      /// <summary>
      /// Both operands are always evaluated, dividend first, even when the divisor turns out to be
      /// zero. A zero divisor yields 0 instead of a DivideByZeroException.
      /// </summary>
      public override int Invoke(Unit unitVar0)
      {
        int num1 = this.Dividend.Invoke((Unit) null);
        int num2 = this.Divisor.Invoke((Unit) null);
        if (num2 == 0)
          return 0;
        // The remainder is taken in 64 bits so that int.MinValue % -1, which throws in 32-bit
        // arithmetic, gives 0. The result always fits back into int because its magnitude is below
        // the divisor's. The sign follows the dividend: -7 and 3 give -1.
        return (int) ((long) num1 % (long) num2);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class SubtractOp : FSharpFunc<Unit, int>
    {
      /// <summary>
      /// Left operand. C# evaluates it before Subtrahend, so any side effects happen in that order.
      /// </summary>
      public FSharpFunc<Unit, int> Minuend;
      public FSharpFunc<Unit, int> Subtrahend;

      [DebuggerNonUserCode]
      internal SubtractOp(FSharpFunc<Unit, int> l, FSharpFunc<Unit, int> r)
      {
        this.Minuend = l;
        this.Subtrahend = r;
      }

      /// <summary>
      /// Plain int subtraction of the two evaluated operands, for example 5 and 8 give -3.
      /// </summary>
      public override int Invoke(Unit unitVar0)
      {
        return this.Minuend.Invoke((Unit) null) - this.Subtrahend.Invoke((Unit) null);
      }
    }

    /// <summary>
    /// Constant 1 node. It holds no state, so the single Instance can be shared.
    /// </summary>
    [CompilerGenerated]
    [Serializable]
    internal sealed class ConstOne : FSharpFunc<Unit, int>
    {
      [DebuggerNonUserCode]
      internal ConstOne()
      {
      }

      public override int Invoke(Unit unitVar0)
      {
        return 1;
      }

      internal static readonly RuntimeEngine.ConstOne Instance = new RuntimeEngine.ConstOne();
    }

    /// <summary>
    /// Constant 0 node, shared through Instance like ConstOne.
    /// </summary>
    [CompilerGenerated]
    [Serializable]
    internal sealed class ConstZero : FSharpFunc<Unit, int>
    {
      [DebuggerNonUserCode]
      internal ConstZero()
      {
      }

      public override int Invoke(Unit unitVar0)
      {
        return 0;
      }

      internal static readonly RuntimeEngine.ConstZero Instance = new RuntimeEngine.ConstZero();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ReadRef : FSharpFunc<Unit, int>
    {
      /// <summary>
      /// Shared mutable cell. Invoke reads it on each call, so writes made after construction are
      /// seen.
      /// </summary>
      public FSharpRef<int> Cell;

      [DebuggerNonUserCode]
      internal ReadRef(FSharpRef<int> v)
      {
        this.Cell = v;
      }

      public override int Invoke(Unit unitVar0)
      {
        return this.Cell.contents;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ReadSlot : FSharpFunc<Unit, int>
    {
      /// <summary>
      /// Reference to the register array. It is dereferenced on every call, so a replacement array
      /// stored in it is read, provided `slot` is still inside it.
      /// </summary>
      public FSharpRef<int[]> regs;
      /// <summary>
      /// Fixed at construction. It does not change if names are later remapped.
      /// </summary>
      public int slot;

      [DebuggerNonUserCode]
      internal ReadSlot(FSharpRef<int[]> regs, int slot)
      {
        this.regs = regs;
        this.slot = slot;
      }

      public override int Invoke(Unit unitVar0)
      {
        // Throws IndexOutOfRangeException if the current array is shorter than slot + 1.
        return this.regs.contents[this.slot];
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ParseAssignment : FSharpFunc<string, FSharpOption<Tuple<int, FSharpFunc<Unit, int>>>>
    {
      /// <summary>
      /// Name-to-slot table shared with GetOrAddSlot and CompileExpression. It is updated when new
      /// names are met.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, int> slotByName;
      public FSharpRef<int[]> regs;

      [DebuggerNonUserCode]
      internal ParseAssignment(Dictionary<string, int> slotByName, FSharpRef<int[]> regs)
      {
        this.slotByName = slotByName;
        this.regs = regs;
      }

      /// <summary>
      /// Turns one "target := expression" text into a (slot, compiled right side) pair. The left
      /// name gets its slot before the right side is compiled. Example: "A := B - 1" splits into "A
      /// " and " B - 1"; the slot of "A" is paired with the compilation of " B - 1", passed
      /// untrimmed.
      /// </summary>
      public override FSharpOption<Tuple<int, FSharpFunc<Unit, int>>> Invoke(string rawStmt)
      {
        string[] strArray = rawStmt.Split(new string[1]
        {
          ":="
        }, StringSplitOptions.None);
        // Exactly one ":=" is required. Text without it, or with two or more occurrences such as
        // "a := b := c", falls through to None.
        if (((IEnumerable<string>) strArray).Count<string>() == 2)
        {
          int slot = RuntimeEngine.GetOrAddSlot(this.slotByName, this.regs, ((IEnumerable<string>) strArray).First<string>().Trim());
          FSharpFunc<Unit, int> cik = RuntimeEngine.CompileExpression(this.slotByName, this.regs, ((IEnumerable<string>) strArray).Last<string>());
          return FSharpOption<Tuple<int, FSharpFunc<Unit, int>>>.Some(new Tuple<int, FSharpFunc<Unit, int>>(slot, cik));
        }
        // A null FSharpOption is F# None, so a caller using Option functions treats the text as
        // not an assignment.
        return (FSharpOption<Tuple<int, FSharpFunc<Unit, int>>>) null;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ConditionalBlock : FSharpFunc<Unit, Unit>
    {
      /// <summary>
      /// Register array that the statements write into. It is dereferenced per statement.
      /// </summary>
      public FSharpRef<int[]> regs;
      /// <summary>
      /// Condition where any nonzero value counts as true.
      /// </summary>
      public FSharpFunc<Unit, int> condFn;
      /// <summary>
      /// (target slot, value closure) pairs, applied in array order.
      /// </summary>
      public Tuple<int, FSharpFunc<Unit, int>>[] stmts;

      [DebuggerNonUserCode]
      internal ConditionalBlock(FSharpRef<int[]> regs, FSharpFunc<Unit, int> condFn, Tuple<int, FSharpFunc<Unit, int>>[] stmts)
      {
        this.regs = regs;
        this.condFn = condFn;
        this.stmts = stmts;
      }

      /// <summary>
      /// When the condition is nonzero, each statement is evaluated and stored before the next one
      /// runs. A later right side that reads an earlier target therefore sees the new value: "A :=
      /// 1" followed by "B := A" leaves B at 1. A zero condition does nothing.
      /// </summary>
      public override Unit Invoke(Unit unitVar0)
      {
        if (this.condFn.Invoke((Unit) null) != 0)
        {
          int index = 0;
          while (index < this.stmts.Length)
          {
            Tuple<int, FSharpFunc<Unit, int>> stmt = this.stmts[index];
            FSharpFunc<Unit, int> fsharpFunc2 = stmt.Item2;
            int num = stmt.Item1;
            this.regs.contents[num] = fsharpFunc2.Invoke((Unit) null);
            ++index;
          }
          return (Unit) null;
        }
        return (Unit) null;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class BranchChain : FSharpFunc<Unit, Unit>
    {
      /// <summary>
      /// Ordered (condition, action) pairs. A None condition marks an unconditional branch.
      /// </summary>
      public Tuple<FSharpOption<FSharpFunc<Unit, int>>, FSharpFunc<Unit, Unit>>[] compiledBranches;

      [DebuggerNonUserCode]
      internal BranchChain(Tuple<FSharpOption<FSharpFunc<Unit, int>>, FSharpFunc<Unit, Unit>>[] compiledBranches)
      {
        this.compiledBranches = compiledBranches;
      }

      /// <summary>
      /// First match wins. Branches are scanned in order, and a None condition or a condition that
      /// evaluates nonzero runs its action and ends the scan. Conditions after the match are never
      /// evaluated. Example: [(Some c1, a1), (None, a2), (Some c3, a3)] with c1 = 0 runs a2 only.
      /// Branches after an unconditional one are unreachable, and if nothing matches nothing runs.
      /// </summary>
      public override Unit Invoke(Unit unitVar0)
      {
        int index = 0;
        bool flag = false;
        while (index < this.compiledBranches.Length && !flag)
        {
          Tuple<FSharpOption<FSharpFunc<Unit, int>>, FSharpFunc<Unit, Unit>> compiledBranch = this.compiledBranches[index];
          FSharpOption<FSharpFunc<Unit, int>> tag = compiledBranch.Item1;
          FSharpFunc<Unit, Unit> fsharpFunc = compiledBranch.Item2;
          // F# represents None as null, so this test identifies the unconditional branch.
          if (tag == null)
          {
            fsharpFunc.Invoke((Unit) null);
            flag = true;
          }
          else if (tag.Value.Invoke((Unit) null) != 0)
          {
            fsharpFunc.Invoke((Unit) null);
            flag = true;
          }
          // Index still advances after a match. The flag is what stops the loop.
          ++index;
        }
        return (Unit) null;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class AssignmentAction : FSharpFunc<Unit, Unit>
    {
      /// <summary>
      /// Shared register array, dereferenced at call time.
      /// </summary>
      public FSharpRef<int[]> regs;
      /// <summary>
      /// Destination slot, fixed when the action is built.
      /// </summary>
      public int lhsSlot;
      public FSharpFunc<Unit, int> rhsFn;

      [DebuggerNonUserCode]
      internal AssignmentAction(FSharpRef<int[]> regs, int lhsSlot, FSharpFunc<Unit, int> rhsFn)
      {
        this.regs = regs;
        this.lhsSlot = lhsSlot;
        this.rhsFn = rhsFn;
      }

      /// <summary>
      /// Evaluates the right side first, then stores the value. A right side that reads lhsSlot
      /// sees the old value, so "X := X - 1" decrements X.
      /// </summary>
      public override Unit Invoke(Unit unitVar0)
      {
        this.regs.contents[this.lhsSlot] = this.rhsFn.Invoke((Unit) null);
        return (Unit) null;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ActionIndexer : OptimizedClosures.FSharpFunc<FSharpFunc<Unit, Unit>[], int, FSharpFunc<Unit, Unit>>
    {
      [DebuggerNonUserCode]
      internal ActionIndexer()
      {
      }

      /// <summary>
      /// Stateless element selector used by ActionSequence through InvokeFast, in the same way
      /// ArrayElementSelectorTemplate serves SequenceSum.
      /// </summary>
      public override FSharpFunc<Unit, Unit> Invoke(FSharpFunc<Unit, Unit>[] source, int index)
      {
        return source[index];
      }

      internal static readonly RuntimeEngine.ActionIndexer Instance = new RuntimeEngine.ActionIndexer();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ActionSequence : FSharpFunc<Unit, Unit>
    {
      public FSharpFunc<Unit, Unit>[] opArr;

      [DebuggerNonUserCode]
      internal ActionSequence(FSharpFunc<Unit, Unit>[] opArr)
      {
        this.opArr = opArr;
      }

      /// <summary>
      /// Runs every action in array order with no early exit, and later actions see register writes
      /// made by earlier ones. An empty array does nothing.
      /// </summary>
      public override Unit Invoke(Unit unitVar0)
      {
        int index = 0;
        while (index < this.opArr.Length)
        {
          FSharpFunc<FSharpFunc<Unit, Unit>[], int>.InvokeFast<Unit, Unit>(RuntimeEngine.ActionIndexer.Instance, this.opArr, index, (Unit) null);
          ++index;
        }
        return (Unit) null;
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class IsGateSnapLine : FSharpFunc<string, bool>
    {
      [DebuggerNonUserCode]
      internal IsGateSnapLine()
      {
      }

      /// <summary>
      /// Requires the exact prefix, including the single spaces around ":=". A line such as
      /// "GLOBAL_GATE_SNAP:=1" or one with leading whitespace does not match.
      /// </summary>
      public override bool Invoke(string l)
      {
        return l.StartsWith("GLOBAL_GATE_SNAP :=");
      }

      internal static readonly RuntimeEngine.IsGateSnapLine Instance = new RuntimeEngine.IsGateSnapLine();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class NoOp : FSharpFunc<Unit, Unit>
    {
      [DebuggerNonUserCode]
      internal NoOp()
      {
      }

      /// <summary>
      /// Empty action. It is shared through Instance wherever an action is needed but nothing
      /// should happen.
      /// </summary>
      public override Unit Invoke(Unit unitVar0)
      {
        return (Unit) null;
      }

      internal static readonly RuntimeEngine.NoOp Instance = new RuntimeEngine.NoOp();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class WorkRecordBuilder : FSharpFunc<IrWork, Tuple<string, FSharpOption<int>, int, int, int, int, int, Tuple<int, int>>>
    {
      /// <summary>
      /// Names known to be declared. Only the START_SIG name is checked against it.
      /// </summary>
      public HashSet<string> declaredVars;
      public Dictionary<string, int> slotByName;
      public FSharpRef<int[]> regs;

      [DebuggerNonUserCode]
      internal WorkRecordBuilder(HashSet<string> declaredVars, Dictionary<string, int> slotByName, FSharpRef<int[]> regs)
      {
        this.declaredVars = declaredVars;
        this.slotByName = slotByName;
        this.regs = regs;
      }

      /// <summary>
      /// Builds one work item's register layout. The item id is passed through safeStId and
      /// inserted into names of the form W_&lt;id&gt;_&lt;SUFFIX&gt;. The START_SIG slot is looked
      /// up only when that name is declared, otherwise it is None and no slot is requested for it.
      /// The other six names always get a slot, requested in the fixed order PHASE, OUTPUT_INTENT,
      /// TOKEN_ROOT, ELAPSED_MS, EXEC_ID, PULSE_EXP, TAIL_ACTIVE.
      /// </summary>
      public override Tuple<string, FSharpOption<int>, int, int, int, int, int, Tuple<int, int>> Invoke(IrWork w)
      {
        string id = CodegenEngine.safeStId(w.Id);
        string varName1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_START_SIG")).Invoke(id);
        // The unmodified w.Id is returned as the record key, not the sanitized form used inside
        // the names.
        string itemId = w.Id;
        FSharpOption<int> slotOrNone;
        if (declaredVars.Contains(varName1))
          slotOrNone = (FSharpOption<int>) new FSharpOption<int>(RuntimeEngine.GetOrAddSlot(this.slotByName, this.regs, varName1));
        else
          slotOrNone = (FSharpOption<int>) null;
        int phaseIdx = RuntimeEngine.GetOrAddSlot(this.slotByName, this.regs, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_PHASE")).Invoke(id));
        int outputIntentIdx = RuntimeEngine.GetOrAddSlot(this.slotByName, this.regs, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_OUTPUT_INTENT")).Invoke(id));
        int tokenRootIdx = RuntimeEngine.GetOrAddSlot(this.slotByName, this.regs, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_TOKEN_ROOT")).Invoke(id));
        int elapsedMsIdx = RuntimeEngine.GetOrAddSlot(this.slotByName, this.regs, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_ELAPSED_MS")).Invoke(id));
        int execIdIdx = RuntimeEngine.GetOrAddSlot(this.slotByName, this.regs, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_EXEC_ID")).Invoke(id));
        string varName2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_PULSE_EXP")).Invoke(id);
        string varName3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("W_%s_TAIL_ACTIVE")).Invoke(id);
        // System.Tuple carries at most seven items plus a nested rest, so the PULSE_EXP and
        // TAIL_ACTIVE slots travel together as the eighth element.
        return new Tuple<string, FSharpOption<int>, int, int, int, int, int, Tuple<int, int>>(itemId, slotOrNone, phaseIdx, outputIntentIdx, tokenRootIdx, elapsedMsIdx, execIdIdx, new Tuple<int, int>(RuntimeEngine.GetOrAddSlot(this.slotByName, this.regs, varName2), RuntimeEngine.GetOrAddSlot(this.slotByName, this.regs, varName3)));
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class AlwaysFalse : FSharpFunc<ScanSnapshot, bool>
    {
      [DebuggerNonUserCode]
      internal AlwaysFalse()
      {
      }

      /// <summary>
      /// Predicate that rejects every snapshot, whatever it holds.
      /// </summary>
      public override bool Invoke(ScanSnapshot _arg1)
      {
        return false;
      }

      internal static readonly RuntimeEngine.AlwaysFalse Instance = new RuntimeEngine.AlwaysFalse();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class RepeatDeclaredFilter : FSharpFunc<Tuple<IrApiRound, bool>, FSharpOption<IrApiRound>>
    {
      [DebuggerNonUserCode]
      internal RepeatDeclaredFilter()
      {
      }

      /// <summary>
      /// Keeps a round only when it declares repetition and the paired flag is false, for example
      /// (round with RepeatDeclared, false) gives Some round. Shaped to be used as a choose
      /// function.
      /// </summary>
      public override FSharpOption<IrApiRound> Invoke(Tuple<IrApiRound, bool> tupledArg)
      {
        IrApiRound irApiRound = tupledArg.Item1;
        bool flag = tupledArg.Item2;
        if (irApiRound.RepeatDeclared && !flag)
          return FSharpOption<IrApiRound>.Some(irApiRound);
        return (FSharpOption<IrApiRound>) null;
      }

      internal static readonly RuntimeEngine.RepeatDeclaredFilter Instance = new RuntimeEngine.RepeatDeclaredFilter();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class RoundKeySelector : FSharpFunc<IrApiRound, Tuple<Tuple<string, string>, IrApiRound>>
    {
      [DebuggerNonUserCode]
      internal RoundKeySelector()
      {
      }

      /// <summary>
      /// Keys a round by the (SystemName, ApiName) pair, the same key SelfLoopLookup uses in its
      /// map.
      /// </summary>
      public override Tuple<Tuple<string, string>, IrApiRound> Invoke(IrApiRound r)
      {
        return new Tuple<Tuple<string, string>, IrApiRound>(new Tuple<string, string>(r.SystemName, r.ApiName), r);
      }

      internal static readonly RuntimeEngine.RoundKeySelector Instance = new RuntimeEngine.RoundKeySelector();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class CommandIdSelector : FSharpFunc<IrApiRound, string>
    {
      [DebuggerNonUserCode]
      internal CommandIdSelector()
      {
      }

      /// <summary>
      /// Projects a round to the id of its command work.
      /// </summary>
      public override string Invoke(IrApiRound r)
      {
        return r.CommandWorkId;
      }

      internal static readonly RuntimeEngine.CommandIdSelector Instance = new RuntimeEngine.CommandIdSelector();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class WorkIdPairer2 : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
      [DebuggerNonUserCode]
      internal WorkIdPairer2()
      {
      }

      /// <summary>
      /// Pairs a work item with its raw Id, for example to build an id-keyed map.
      /// </summary>
      public override Tuple<string, IrWork> Invoke(IrWork w)
      {
        return new Tuple<string, IrWork>(w.Id, w);
      }

      internal static readonly RuntimeEngine.WorkIdPairer2 Instance = new RuntimeEngine.WorkIdPairer2();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class ReachableWorkFilter : FSharpFunc<IrWork, bool>
    {
      /// <summary>
      /// System names that work items are matched against.
      /// </summary>
      public HashSet<string> visitedSys;

      [DebuggerNonUserCode]
      internal ReachableWorkFilter(HashSet<string> visitedSys)
      {
        this.visitedSys = visitedSys;
      }

      /// <summary>
      /// Keeps a work item only if its SystemName is in the set. Matching follows the set's
      /// comparer.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        return this.visitedSys.Contains(w.SystemName);
      }
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class CmdGroupKeyPairer : FSharpFunc<RuntimeEngine.DefaultCmdGroup, Tuple<string, RuntimeEngine.DefaultCmdGroup>>
    {
      [DebuggerNonUserCode]
      internal CmdGroupKeyPairer()
      {
      }

      public override Tuple<string, RuntimeEngine.DefaultCmdGroup> Invoke(RuntimeEngine.DefaultCmdGroup g)
      {
        // Pairs a group with its commandWorkId so groups can be keyed by command.
        return new Tuple<string, RuntimeEngine.DefaultCmdGroup>(g.commandWorkId, g);
      }

      internal static readonly RuntimeEngine.CmdGroupKeyPairer Instance = new RuntimeEngine.CmdGroupKeyPairer();
    }

    [CompilerGenerated]
    [Serializable]
    internal sealed class SelfLoopLookup : FSharpFunc<IrApiRound, FSharpOption<Tuple<IrApiRound, bool, bool>>>
    {
      /// <summary>
      /// Per (SystemName, ApiName) flag. Keys that are absent count as false.
      /// </summary>
      public FSharpMap<Tuple<string, string>, bool> selfLooping;
      /// <summary>
      /// Command work id that rounds are matched against.
      /// </summary>
      public string cmdId;

      [DebuggerNonUserCode]
      internal SelfLoopLookup(FSharpMap<Tuple<string, string>, bool> selfLooping, string cmdId)
      {
        this.selfLooping = selfLooping;
        this.cmdId = cmdId;
      }

      /// <summary>
      /// Rounds of other commands give None, compared with an ordinal string.Equals. A matching
      /// round is returned with its self-loop flag from the map, or false when its key is absent,
      /// plus a third element that is always false. Example: a round of cmdId with key ("S", "A")
      /// mapped to true gives Some(round, true, false).
      /// </summary>
      public override FSharpOption<Tuple<IrApiRound, bool, bool>> Invoke(IrApiRound r)
      {
        if (!string.Equals(r.CommandWorkId, this.cmdId))
          return (FSharpOption<Tuple<IrApiRound, bool, bool>>) null;
        IrApiRound r1 = r;
        FSharpOption<bool> fsharpOption = MapModule.TryFind<Tuple<string, string>, bool>(new Tuple<string, string>(r.SystemName, r.ApiName), this.selfLooping);
        bool flag;
        if (fsharpOption != null)
          flag = fsharpOption.Value;
        else
          flag = false;
        return FSharpOption<Tuple<IrApiRound, bool, bool>>.Some(new Tuple<IrApiRound, bool, bool>(r1, flag, false));
      }
    }
  }
}
