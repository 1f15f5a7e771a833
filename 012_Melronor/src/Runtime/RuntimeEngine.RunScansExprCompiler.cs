/*
 * Runs a fixed number of control scans and compiles small text conditions into closures that read
 * integer registers. runScans starts from the boot state, feeds each scan the stimulus seeds for
 * its index and threads the returned state into the next scan while collecting snapshots.
 * CompileExpression is the entry point of a recursive-descent compiler: OR binds loosest, then
 * AND, then NOT and parentheses, then comparisons, then arithmetic, then atoms. Every variable
 * named in an expression gets a slot in slotByName, and its value lives at that index in the
 * shared regs array.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    public static FSharpList<ScanSnapshot> runScans(ControlProjectIr ir, int numScans, FSharpMap<int, FSharpSet<string>> stimulus, FSharpMap<string, int> initialTokens)
    {
      ScanState scanState = initScanStateWithOriginBoot(ir, initialTokens, false);
      List<ScanSnapshot> scans = new List<ScanSnapshot>();
      int scanIndex = 0;
      // Scan indices run from 0 to numScans - 1, so zero or a negative count gives an empty list
      // and no step is taken.
      int lastScan = numScans - 1;
      while (scanIndex <= lastScan)
      {
        FSharpOption<FSharpSet<string>> found = MapModule.TryFind<int, FSharpSet<string>>(scanIndex, stimulus);
        FSharpSet<string> noSeeds = SetModule.Empty<string>();
        FSharpSet<string> seeds;
        // A scan with no entry in the stimulus map still runs, but with an empty seed set.
        if (found != null)
        {
          seeds = found.Value;
        }
        else
        {
          seeds = noSeeds;
        }
        Tuple<ScanState, ScanSnapshot> tuple = stepScan1(ir, scanState, seeds, true);
        ScanState item = tuple.Item1;
        ScanSnapshot item2 = tuple.Item2;
        // Each step consumes the previous scan's state, so scans must run in index order.
        scanState = item;
        scans.Add(item2);
        scanIndex++;
      }
      return SeqModule.ToList<ScanSnapshot>(scans);
    }

    internal static bool ContainsText<T>(string value, T e, FSharpList<string> xs1)
    {
      while (true)
      {
        // An F# list's empty node has a null tail, so this is the end-of-list test; the head is
        // read only after it passes.
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<string> tailOrNull = xs1.TailOrNull;
        string headOrDefault = xs1.HeadOrDefault;
        if (string.Equals(value, headOrDefault))
        {
          return true;
        }
        xs1 = tailOrNull;
      }
    }

    internal static bool ContainsInt2<T>(int r, T e, FSharpList<int> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<int> tailOrNull = xs1.TailOrNull;
        int headOrDefault = xs1.HeadOrDefault;
        if (r == headOrDefault)
        {
          return true;
        }
        xs1 = tailOrNull;
      }
    }

    internal static bool ContainsIntValue2<T>(int r, T e, FSharpList<int> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull == null)
        {
          return false;
        }
        FSharpList<int> tailOrNull = xs1.TailOrNull;
        int headOrDefault = xs1.HeadOrDefault;
        if (r == headOrDefault)
        {
          return true;
        }
        xs1 = tailOrNull;
      }
    }

    /// <summary>
    /// Maps each source endpoint to an int via snap and keeps only positive root ids.
    /// Duplicates are removed and the result is ascending, so callers get a stable order.
    /// </summary>
    internal static FSharpList<int> CollectSortedRootIds(FSharpMap<string, WorkRuntimeState> snap, FSharpList<EndpointItem> sources)
    {
      // The pipeline maps, keeps positives, then deduplicates before sorting.
      return ListModule.Sort<int>(ListModule.Distinct<int>(ListModule.Filter<int>(RootPositivityCheck.Default, ListModule.Map<EndpointItem, int>(new EndpointTokenProjection(snap), sources))));
    }

    internal static void AppendScanTrace(ScanState state, List<PartTraceEvent> traceEvents, IrEdgeGroup ed, FSharpList<int> droppedRoots, FSharpList<int> sourceRoots, FSharpList<int> retainedRoots, FSharpList<int> mergedRoots, FSharpList<string> targetWorks, FSharpList<int> exitedRoots, FSharpList<int> sourceExecIds, FSharpRef<FSharpMap<int, FSharpList<int>>> mergedSubRoots, FSharpRef<FSharpMap<int, FSharpList<int>>> batchSubRoots, FSharpRef<int> primaryRoot, string kind)
    {
      // The label packs scan index, edge uid, edge index, comma-joined exec ids and the event
      // kind; scan 3, uid E1, edge 0, exec ids [4; 7] and kind TRANSFER give
      // "scan:3|edge:E1:0|exec:4,7|TRANSFER".
      FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<int, string, int, string, string>>("scan:%d|edge:%s:%d|exec:%s|%s"));
      IntStringIntCurriedFunc formatter = new IntStringIntCurriedFunc(format);
      int scanIndex = state.scanIndex;
      string uid = ed.Uid;
      int edgeIndex = ed.EdgeIndex;
      FSharpList<string> execIds = ListModule.Map<int, string>(IntToStringFunc.Instance, sourceExecIds);
      string label = FSharpFunc<int, string>.InvokeFast<int, string, string, string>(formatter, scanIndex, uid, edgeIndex, StringModule.Concat(",", execIds), kind);
      string symbol = ed.Op.Symbol;
      FSharpList<string> sourceNames = ListModule.Map<EndpointItem, string>(EndpointKeySelector.Instance, ed.Sources);
      FSharpList<int> transferRoots;
      // Each kind-specific root list is filled only when kind matches (TRANSFER, DROP or EXIT) and
      // is empty otherwise, so one event carries roots for its own kind alone.
      if (string.Equals(kind, "TRANSFER"))
      {
        transferRoots = mergedRoots;
      }
      else
      {
        transferRoots = FSharpList<int>.Empty;
      }
      FSharpList<int> dropRoots;
      if (string.Equals(kind, "DROP"))
      {
        dropRoots = droppedRoots;
      }
      else
      {
        dropRoots = FSharpList<int>.Empty;
      }
      FSharpList<int> droppedSubRoots;
      if (string.Equals(kind, "DROP"))
      {
        droppedSubRoots = MergedSubRootsOf(mergedSubRoots, droppedRoots);
      }
      else
      {
        droppedSubRoots = FSharpList<int>.Empty;
      }
      FSharpList<int> exitRoots;
      if (string.Equals(kind, "EXIT"))
      {
        exitRoots = exitedRoots;
      }
      else
      {
        exitRoots = FSharpList<int>.Empty;
      }
      FSharpList<int> exitedSubRoots;
      if (string.Equals(kind, "EXIT"))
      {
        exitedSubRoots = MergedSubRootsOf(mergedSubRoots, exitedRoots);
      }
      else
      {
        exitedSubRoots = FSharpList<int>.Empty;
      }
      int primary = primaryRoot.contents;
      FSharpList<int> exitedBatchSubRoots;
      if (string.Equals(kind, "EXIT"))
      {
        exitedBatchSubRoots = BatchSubRootsOf(batchSubRoots, exitedRoots);
      }
      else
      {
        exitedBatchSubRoots = FSharpList<int>.Empty;
      }
      traceEvents.Add(new PartTraceEvent(label, scanIndex, uid, edgeIndex, symbol, kind, primary, sourceNames, targetWorks, sourceExecIds, sourceRoots, retainedRoots, transferRoots, dropRoots, droppedSubRoots, exitRoots, exitedBatchSubRoots, exitedSubRoots, FSharpList<int>.Empty));
    }

    internal static ActionPolicy ResolveActionPolicy(IrWork wIr, FSharpList<Tuple<string, int, IrCallSpec>> incomingV2Calls, bool heteroV2Calls, ActionPolicy baseEffPol, FSharpRef<FSharpMap<string, int[]>> nextCallPhases, FSharpRef<FSharpMap<string, int[]>> nextCallTgtExec, int execMatch)
    {
      // Without mixed incoming calls the base policy is used as is; otherwise the first call the
      // selector accepts decides, with the base policy as fallback.
      if (!heteroV2Calls)
      {
        return baseEffPol;
      }
      FSharpOption<ActionPolicy> picked = ListModule.TryPick<Tuple<string, int, IrCallSpec>, ActionPolicy>(new CallActionSelector(wIr, nextCallPhases, nextCallTgtExec, execMatch), incomingV2Calls);
      if (picked == null)
      {
        return baseEffPol;
      }
      return picked.Value;
    }

    internal static int GetOrAddSlot(Dictionary<string, int> slotByName, FSharpRef<int[]> regs, string name)
    {
      int res = 0;
      if (slotByName.TryGetValue(name, out res))
      {
        return res;
      }
      // New slots are numbered by insertion count, so indices stay dense from 0 and a name keeps
      // its index for the dictionary's lifetime.
      res = slotByName.Count;
      slotByName[name] = res;
      if (res >= regs.contents.Length)
      {
        int[] grown = regs.contents;
        // Growth doubles the array but by at least res + 16: an empty array grows to 16 and a full
        // 16-slot array to 32.
        Array.Resize<int>(ref grown, Math.Max(regs.contents.Length * 2, res + 16));
        // The resized array is stored back into the shared ref rather than returned, so every
        // holder of the ref reaches the new array.
        regs.contents = grown;
      }
      // A new slot always starts at 0, even if the array already held a value at that index.
      regs.contents[res] = 0;
      return res;
    }

    internal static bool IsParenthesized(string s)
    {
      // True only when the first '(' is closed by the final ')'. The loop skips the last char; if
      // depth reaches zero earlier, the outer pair does not wrap everything.
      if (s.Length >= 2 && s[0] == '(' && s[s.Length - 1] == ')')
      {
        int depth = 0;
        bool result = true;
        int i = 0;
        int last = s.Length - 2;
        while (i <= last)
        {
          if (s[i] == '(')
          {
            depth++;
          }
          else if (s[i] == ')')
          {
            depth--;
            if (depth == 0)
            {
              // For "(a)+(b)" depth returns to zero at index 2, so it is not wrapped; "((a))"
              // stays above zero until the end and is.
              result = false;
            }
          }
          i++;
        }
        return result;
      }
      return false;
    }

    internal static string[] SplitTopLevel(string s, string delim)
    {
      List<string> list = new List<string>();
      int depth = 0;
      int start = 0;
      int i = 0;
      // Stopping delim.Length before the end keeps the ordinal compare in range; the tail after
      // the last match is added after the loop, so at least one piece is always returned.
      while (i <= s.Length - delim.Length)
      {
        char c = s[i];
        if (c == '(')
        {
          depth++;
        }
        else if (c == ')')
        {
          // An unmatched ')' is clamped to depth 0 so later top-level delimiters are still found.
          depth = Math.Max(0, depth - 1);
        }
        // Delimiters count only outside parentheses: "a AND (b AND c)" split on " AND " gives "a"
        // and "(b AND c)".
        if (depth == 0)
        {
          if (string.CompareOrdinal(s, i, delim, 0, delim.Length) == 0)
          {
            list.Add(s.Substring(start, i - start));
            i += delim.Length;
            start = i;
          }
          else
          {
            i++;
          }
        }
        else
        {
          i++;
        }
      }
      list.Add(s.Substring(start));
      return list.ToArray();
    }

    internal static FSharpFunc<Unit, int> CompileExpression(Dictionary<string, int> slotByName, FSharpRef<int[]> regs, string expr)
    {
      string trimmed;
      while (true)
      {
        // Redundant outer parentheses are peeled one layer at a time, so "((x))" compiles as x.
        trimmed = expr.Trim();
        if (!IsParenthesized(trimmed))
        {
          break;
        }
        expr = trimmed.Substring(1, trimmed.Length - 2);
      }
      return CompileOr(slotByName, regs, trimmed);
    }

    internal static FSharpFunc<Unit, int> CompileOr(Dictionary<string, int> slotByName, FSharpRef<int[]> regs, string s)
    {
      // Operators must be uppercase and surrounded by single spaces to be recognised, as the split
      // text includes those spaces.
      string[] array = SplitTopLevel(s, " OR ");
      if (array.Length > 1)
      {
        var compiled = new FSharpFunc<Unit, int>[array.Length];
        int i = 0;
        while (i < compiled.Length)
        {
          compiled[i] = CompileAnd(slotByName, regs, array[i]);
          i++;
        }
        return new AnyNonZeroChecker(compiled);
      }
      else
      {
        return CompileAnd(slotByName, regs, s);
      }
    }

    internal static FSharpFunc<Unit, int> CompileAnd(Dictionary<string, int> slotByName, FSharpRef<int[]> regs, string s)
    {
      string[] array = SplitTopLevel(s, " AND ");
      if (array.Length > 1)
      {
        var compiled = new FSharpFunc<Unit, int>[array.Length];
        int i = 0;
        while (i < compiled.Length)
        {
          compiled[i] = CompileUnary(slotByName, regs, array[i]);
          i++;
        }
        return new AllNonZeroChecker(compiled);
      }
      else
      {
        return CompileUnary(slotByName, regs, s);
      }
    }

    internal static FSharpFunc<Unit, int> CompileUnary(Dictionary<string, int> slotByName, FSharpRef<int[]> regs, string s)
    {
      string text = s.Trim();
      // NOT applies to the following unary, so "NOT NOT x" recurses twice; the four characters
      // removed are "NOT ".
      if (text.StartsWith("NOT "))
      {
        FSharpFunc<Unit, int> cond = CompileUnary(slotByName, regs, text.Substring(4));
        return new LogicalNotInvoker(cond);
      }
      else if (IsParenthesized(text))
      {
        // A fully wrapped operand restarts at the OR level, which is how grouping overrides
        // precedence.
        return CompileExpression(slotByName, regs, text.Substring(1, text.Length - 2));
      }
      else
      {
        return CompileNotEqual(slotByName, regs, text);
      }
    }

    internal static FSharpFunc<Unit, int> CompileComparison(Dictionary<string, int> slotByName, string t, FSharpRef<int[]> regs, Unit unitVar)
    {
      int pos;
      FSharpFunc<Unit, int> left;
      FSharpFunc<Unit, int> right;
      // Two-character operators are tested first; otherwise "a >= b" would match "=" and leave "a
      // >" as the left operand. Each test splits at the first occurrence anywhere in the text,
      // parentheses included.
      if (t.Contains(">="))
      {
        pos = t.IndexOf(">=");
        left = CompileArithmetic(slotByName, regs, t.Substring(0, pos));
        right = CompileArithmetic(slotByName, regs, t.Substring(pos + 2));
        return new GreaterOrEqualComparer(left, right);
      }
      else if (t.Contains("<="))
      {
        pos = t.IndexOf("<=");
        left = CompileArithmetic(slotByName, regs, t.Substring(0, pos));
        right = CompileArithmetic(slotByName, regs, t.Substring(pos + 2));
        return new LessOrEqualComparer(left, right);
      }
      else if (t.Contains("="))
      {
        pos = t.IndexOf("=");
        left = CompileArithmetic(slotByName, regs, t.Substring(0, pos));
        right = CompileArithmetic(slotByName, regs, t.Substring(pos + 1));
        return new EqualComparer(left, right);
      }
      else if (t.Contains(">"))
      {
        pos = t.IndexOf(">");
        left = CompileArithmetic(slotByName, regs, t.Substring(0, pos));
        right = CompileArithmetic(slotByName, regs, t.Substring(pos + 1));
        return new GreaterThanComparer(left, right);
      }
      else if (t.Contains("<"))
      {
        pos = t.IndexOf("<");
        left = CompileArithmetic(slotByName, regs, t.Substring(0, pos));
        right = CompileArithmetic(slotByName, regs, t.Substring(pos + 1));
        return new LessThanComparer(left, right);
      }
      // With no comparison operator the text is a plain arithmetic value, so "x" or "x + 1" is
      // accepted as a condition.
      return CompileArithmetic(slotByName, regs, t);
    }

    internal static FSharpFunc<Unit, int> CompileNotEqual(Dictionary<string, int> slotByName, FSharpRef<int[]> regs, string s)
    {
      string text = s.Trim();
      // "<>" is handled before CompileComparison, where its characters would match ">" and give a
      // left operand of "a <".
      if (text.Contains("<>"))
      {
        int pos = text.IndexOf("<>");
        FSharpFunc<Unit, int> left = CompileArithmetic(slotByName, regs, text.Substring(0, pos));
        FSharpFunc<Unit, int> right = CompileArithmetic(slotByName, regs, text.Substring(pos + 2));
        return new NotEqualComparer(left, right);
      }
      return CompileComparison(slotByName, text, regs, null);
    }

    internal static FSharpFunc<Unit, int> CompileArithmetic(Dictionary<string, int> slotByName, FSharpRef<int[]> regs, string s)
    {
      string text = s.Trim();
      // "+" may join any number of terms, but each term compiles as an atom, so a "%" or "-"
      // inside a sum needs parentheses.
      string[] terms = SplitTopLevel(text, " + ");
      if (terms.Length > 1)
      {
        var compiled = new FSharpFunc<Unit, int>[terms.Length];
        int i = 0;
        while (i < compiled.Length)
        {
          compiled[i] = CompileAtom(slotByName, regs, terms[i]);
          i++;
        }
        return new SequenceSum(compiled);
      }
      string[] moduloParts = SplitTopLevel(text, " % ");
      FSharpFunc<Unit, int> left;
      FSharpFunc<Unit, int> right;
      // "%" and "-" are compiled only for an exact two-way split; any other piece count sends the
      // whole text to CompileAtom.
      if (moduloParts.Length == 2)
      {
        left = CompileAtom(slotByName, regs, moduloParts[0]);
        right = CompileAtom(slotByName, regs, moduloParts[1]);
        return new ModuloOp(left, right);
      }
      string[] differenceParts = SplitTopLevel(text, " - ");
      if (differenceParts.Length == 2)
      {
        left = CompileAtom(slotByName, regs, differenceParts[0]);
        right = CompileAtom(slotByName, regs, differenceParts[1]);
        return new SubtractOp(left, right);
      }
      return CompileAtom(slotByName, regs, text);
    }

    internal static FSharpFunc<Unit, int> CompileAtom(Dictionary<string, int> slotByName, FSharpRef<int[]> regs, string s)
    {
      string text = s.Trim();
      // Unlike CompileUnary this checks only the outer characters, not whether they form one
      // matching pair.
      if (text.StartsWith("(") && text.EndsWith(")"))
      {
        return CompileExpression(slotByName, regs, text.Substring(1, text.Length - 2));
      }
      else if (string.Equals(text, "TRUE"))
      {
        return ConstOne.Instance;
      }
      else if (string.Equals(text, "FALSE"))
      {
        return ConstZero.Instance;
      }
      else
      {
        FSharpRef<int> cell = new FSharpRef<int>(0);
        int parsed;
        // Integer literals are held in their own ref cell rather than a named slot, so they never
        // enter slotByName.
        if (int.TryParse(text, out parsed))
        {
          cell.contents = parsed;
          return new ReadRef(cell);
        }
        // Any other text is treated as a variable name: compiling "x >= 3 AND y" registers x and
        // then y, each starting at 0 if new.
        int idx = GetOrAddSlot(slotByName, regs, text);
        return new ReadSlot(regs, idx);
      }
    }
  }
}
