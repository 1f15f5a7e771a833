/*
 * Lowers each input condition of a block into a VendorBoolTree. IndexedInputMapper takes an
 * input's position and spec, resolves the PLC symbol the input reads, registers a sample-valid
 * flag for that symbol, and turns its range, set or comparison condition into a boolean tree. Each
 * lowering step goes through VendorUserFbIr helpers that receive the same long list of shared
 * collections and FSharpRef cells, so symbol names, globals, emitted statements and index counters
 * stay consistent across inputs. svTerms and inputInfos act as outputs, and each mapped input
 * appends one entry to each. InputFoldClosure holds the same captured state plus the input list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Unit = Microsoft.FSharp.Core.Unit;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    internal sealed partial class IndexedInputMapper : OptimizedClosures.FSharpFunc<int, AstInputSpec, VendorBoolTree>
    {
      /// <summary>
      /// Stores references, not copies. The sets, dictionaries, lists and FSharpRef cells passed in
      /// are the caller's own objects, so every Add, dictionary write or cell update made while
      /// mapping is visible to the caller and to any other closure built over the same objects.
      /// </summary>
      [DebuggerNonUserCode]
      internal IndexedInputMapper(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> inputChannelSyms, Dictionary<string, string> sampleValidByInSym, Dictionary<string, string> sampleValidVarByInSym, List<Tuple<string, string>> sampleValidDeferredInit, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string evalScope, FSharpFunc<int, FSharpFunc<ScalarKind, FSharpFunc<string, string>>> allocFallbackSym, List<VendorBoolTree> svTerms, List<Tuple<string, string, ScalarKind, string>> inputInfos)
      {
        this.policy = policy;
        this.enforceVendorNumericProfile = enforceVendorNumericProfile;
        this.ir = ir;
        this.isXgiReadable = isXgiReadable;
        this.ioPlan = ioPlan;
        this.usedNames = usedNames;
        this.globals = globals;
        this.externalsUsed = externalsUsed;
        this.mainStmts = mainStmts;
        this.productFieldsByName = productFieldsByName;
        this.tokMeasByName = tokMeasByName;
        this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
        this.tokValSymToMeasSym = tokValSymToMeasSym;
        this.wFinishSnap = wFinishSnap;
        this.inputChannelSyms = inputChannelSyms;
        this.sampleValidByInSym = sampleValidByInSym;
        this.sampleValidVarByInSym = sampleValidVarByInSym;
        this.sampleValidDeferredInit = sampleValidDeferredInit;
        this.allEntries = allEntries;
        this.obsArrCache = obsArrCache;
        this.cmdEffTokByWorkField = cmdEffTokByWorkField;
        this.effTokByWorkField = effTokByWorkField;
        this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
        this.edgeMemMap = edgeMemMap;
        // The FSharpRef cells carry counters and flags that must advance across all inputs.
        // Sharing the cell rather than copying its value keeps an index allocated for one input
        // from being handed out again for the next.
        this.nextHmiBoolIdx = nextHmiBoolIdx;
        this.nextHmiWordIdx = nextHmiWordIdx;
        this.scratchIdx = scratchIdx;
        this.snap16Emitted = snap16Emitted;
        this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
        this.useCmdTokenView = useCmdTokenView;
        this.totalMathTrapCount = totalMathTrapCount;
        this.activeTrapBucketOpt = activeTrapBucketOpt;
        this.evalScope = evalScope;
        this.allocFallbackSym = allocFallbackSym;
        this.svTerms = svTerms;
        this.inputInfos = inputInfos;
      }

      /// <summary>
      /// Maps one input. idx is consulted only when no channel symbol is found and a fallback must
      /// be allocated. The order is fixed: resolve the symbol, register its sample-valid flag and
      /// bookkeeping, then lower the condition. As a result, both output lists receive their entry
      /// before any condition branch runs.
      /// </summary>
      public override VendorBoolTree Invoke(int idx, AstInputSpec inp)
      {
          // The PLC type name is derived from the scalar kind rather than from inp.DataType
          // directly, so different data type names that map to one kind share a plcTy. plcTy is
          // later compared against "BOOL" to pick the boolean shortcuts.
          ScalarKind kind = IoBindingBuilderV2.scalarKindOfTypeName(inp.DataType);
          string plcTy = TypedPlcIr.plcTypeOfKind(kind);
          // Only channels that start with "%" are upper-cased, using the invariant culture. For
          // example, "%abc" becomes "%ABC" while "abc" stays as written.
          FSharpOption<string> chOpt = inp.ChannelOpt == null ? null : FSharpOption<string>.Some((inp.ChannelOpt.Value.StartsWith("%", StringComparison.Ordinal) ? inp.ChannelOpt.Value.ToUpperInvariant() : inp.ChannelOpt.Value));
          // The channel exactly as written is looked up first, so a registry key that keeps the
          // original casing takes priority over the normalized form.
          FSharpOption<string> stationSymOpt = inp.ChannelOpt == null ? null : (inputChannelSyms.TryGetValue(inp.ChannelOpt.Value, out var x1Inner) ? FSharpOption<string>.Some(x1Inner) : null);
          // Falls back to the normalized channel only when the raw lookup missed: "%abc"
          // registered as "%ABC" is found by this second lookup. Channels without "%" repeat the
          // same key here, and an input with no channel skips both lookups.
          FSharpOption<string> regSymOpt = stationSymOpt != null ? stationSymOpt : (chOpt == null ? null : (inputChannelSyms.TryGetValue(chOpt.Value, out var x2Inner) ? FSharpOption<string>.Some(x2Inner) : null));
          // With no registered symbol, allocFallbackSym is applied to idx, kind and plcTy in one
          // curried call, and the name it returns becomes the input's symbol.
          string sym = regSymOpt != null ? regSymOpt.Value : FSharpFunc<int, ScalarKind>.InvokeFast(allocFallbackSym, idx, kind, plcTy);
          // Gets or creates the sample-valid variable tied to sym. It threads through the naming
          // policy, the symbol sets and the HMI index cells, and the channel-token test is passed
          // as a flag computed from the raw ChannelOpt.
          string sampleValidVarName = VendorUserFbIr.GetOrCreateSampleValidSymbol(policy, usedNames, globals, externalsUsed, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, nextHmiBoolIdx, nextHmiWordIdx, sym, isSyntheticInputChannelToken(inp.ChannelOpt));
          // Each input contributes one atom, with its flag set to true, over its sample-valid
          // variable, so svTerms grows by exactly one entry per mapped input.
          svTerms.Add(VendorBoolTree.NewVBAtom(true, sampleValidVarName));
          // Records symbol, sample-valid name, kind and PLC type in step with svTerms, so the nth
          // entry of each list describes the same input.
          inputInfos.Add(new Tuple<string, string, ScalarKind, string>(sym, sampleValidVarName, kind, plcTy));
          // Marks sym as used externally whether it came from the channel registry or from the
          // fallback allocator.
          VendorUserFbIr.RecordExternalSymbol(externalsUsed, sym);
          AstInputCondition condition = inp.Condition;
          AstInputCondition condition2 = condition;
          AstInputCondition.InputCompare InputCompare_;
          // Conditions are tested as a range first, then as a set. Any other case is treated as a
          // comparison and cast to InputCompare, and that cast throws if the condition is of
          // another kind.
          if (condition2.IsInputRange)
          {
              AstInputCondition.InputRange iR_ = (AstInputCondition.InputRange)condition;
              string item3_3 = iR_.lo;
              string item4_3 = iR_.hi;
              // A range becomes the conjunction of sym >= lo and sym <= hi, with both bounds
              // compiled against kind and evalScope. For lo 10 and hi 20 the tree reads (sym >=
              // 10) AND (sym <= 20). C# evaluates the arguments left to right, so the lower bound
              // is compiled and lowered before the upper one, and any effects on the shared state
              // happen in that order.
              return VendorUserFbIr.vbAnd(VendorUserFbIr.LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, ">=", plcTy, sym, VendorUserFbIr.CompileValueExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, evalScope, kind, item3_3).Item1), VendorUserFbIr.LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, "<=", plcTy, sym, VendorUserFbIr.CompileValueExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, evalScope, kind, item4_3).Item1));
          }
          else
          {
              if (condition2.IsInputSet)
              {
                  AstInputCondition.InputSet inputSet_ = (AstInputCondition.InputSet)condition;
                  FSharpList<string> item4_4 = inputSet_.items;
                  // Each listed item is turned into a term by EqualityTermBuilder, then the terms
                  // are folded left by OrCombiner2 starting from VBFalse, with the accumulator
                  // passed first. An empty item list therefore yields VBFalse. Items "1" and "2"
                  // give OrCombiner2 over (OrCombiner2 over VBFalse and the term for "1") and the
                  // term for "2".
                  return ListModule.Fold((FSharpFunc<VendorBoolTree, FSharpFunc<VendorBoolTree, VendorBoolTree>>)OrCombiner2.Instance, VendorBoolTree.VBFalse, ListModule.Map((FSharpFunc<string, VendorBoolTree>)new EqualityTermBuilder(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, evalScope, kind, plcTy, sym), item4_4));
              }
              else
              {
                  InputCompare_ = (AstInputCondition.InputCompare)condition;
                  string item2_6 = InputCompare_.rhs;
                  string item4_2 = InputCompare_.op;
                  // rhs is compiled once, before the operator is inspected, so the boolean
                  // shortcuts and the general lowering all reuse the same text.
                  string rhsLit = VendorUserFbIr.CompileValueExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, evalScope, kind, item2_6).Item1;
                  // For BOOL inputs, "=" and "==" are handled together. The checks against "TRUE"
                  // and "FALSE" are ordinal and case-sensitive, so only those exact spellings take
                  // the shortcut.
                  if (string.Equals(plcTy, "BOOL") && (string.Equals(item4_2, "=") || string.Equals(item4_2, "==")))
                  {
                      if (string.Equals(rhsLit, "TRUE"))
                      {
                          // Equality with TRUE needs no comparison: the input symbol itself
                          // becomes the atom, with its flag set to true.
                          return VendorBoolTree.NewVBAtom(true, sym);
                      }
                      else
                      {
                          if (string.Equals(rhsLit, "FALSE"))
                          {
                              // Equality with FALSE yields the same atom with its flag set to
                              // false, the same form that "!=" TRUE produces below.
                              return VendorBoolTree.NewVBAtom(false, sym);
                          }
                          else
                          {
                              // Any other right-hand side is sent to the general lowering with the
                              // operator normalized to "==". For BOOL, "=" and "==" therefore
                              // reach LowerComparison identically.
                              return VendorUserFbIr.LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, "==", plcTy, sym, rhsLit);
                          }
                      }
                  }
                  else
                  {
                      // Mirrors the equality branch for "<>" and "!=", with the atom flags
                      // swapped.
                      if (string.Equals(plcTy, "BOOL") && (string.Equals(item4_2, "<>") || string.Equals(item4_2, "!=")))
                      {
                          if (string.Equals(rhsLit, "TRUE"))
                          {
                              // Not-equal to TRUE gives the false-flag atom, matching equality
                              // with FALSE.
                              return VendorBoolTree.NewVBAtom(false, sym);
                          }
                          else
                          {
                              if (string.Equals(rhsLit, "FALSE"))
                              {
                                  // Not-equal to FALSE gives the true-flag atom, matching equality
                                  // with TRUE.
                                  return VendorBoolTree.NewVBAtom(true, sym);
                              }
                              else
                              {
                                  // Right-hand sides other than the two literals are lowered with
                                  // the operator normalized to "!=".
                                  return VendorUserFbIr.LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, "!=", plcTy, sym, rhsLit);
                              }
                          }
                      }
                      else
                      {
                          // Every other case passes the operator through unchanged, including "="
                          // and "<>" on non-BOOL inputs, so how those spellings are treated is
                          // left to LowerComparison.
                          return VendorUserFbIr.LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, item4_2, plcTy, sym, rhsLit);
                      }
                  }
              }
          }
      }
    }

    [Serializable]
    internal sealed partial class InputFoldClosure : FSharpFunc<Unit, VendorBoolTree>
    {
      /// <summary>
      /// The public fields mirror the constructor parameters one to one. As with the mapper, the
      /// collection and FSharpRef fields point at the caller's objects rather than copies.
      /// </summary>
      public VendorSymbolPolicy policy;

      public bool enforceVendorNumericProfile;

      public ControlProjectIr ir;

      public bool isXgiReadable;

      public IoBindingPlanV2 ioPlan;

      public HashSet<string> usedNames;

      public List<VendorGlobalSym> globals;

      public HashSet<string> externalsUsed;

      public List<VendorNetStmt> mainStmts;

      public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

      public Dictionary<string, string> tokMeasByName;

      public HashSet<string> notApplicableOrUnmeasuredFields;

      public Dictionary<string, string> tokValSymToMeasSym;

      public Dictionary<string, string> wFinishSnap;

      public Dictionary<string, string> inputChannelSyms;

      public Dictionary<string, string> sampleValidByInSym;

      public Dictionary<string, string> sampleValidVarByInSym;

      public List<Tuple<string, string>> sampleValidDeferredInit;

      public FSharpList<SymRefEntry> allEntries;

      public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;

      public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;

      public Dictionary<Tuple<string, string>, string> effTokByWorkField;

      public List<VendorBoolTree> b1ImmediateFaultTerms;

      public Dictionary<string, string> edgeMemMap;

      /// <summary>
      /// These FSharpRef fields are mutable cells: reading Value later sees any update made through
      /// another holder of the same cell.
      /// </summary>
      public FSharpRef<int> nextHmiBoolIdx;

      public FSharpRef<int> nextHmiWordIdx;

      public FSharpRef<int> scratchIdx;

      public FSharpRef<bool> snap16Emitted;

      public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

      public FSharpRef<bool> useCmdTokenView;

      public FSharpRef<int> totalMathTrapCount;

      public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;

      public string evalScope;

      /// <summary>
      /// A curried three-step function taking an int, a ScalarKind and a string and returning a
      /// symbol name, with the same shape the mapper invokes for fallback symbols.
      /// </summary>
      public FSharpFunc<int, FSharpFunc<ScalarKind, FSharpFunc<string, string>>> allocFallbackSym;

      /// <summary>
      /// This immutable F# list of input specs has no counterpart among the mapper's constructor
      /// parameters.
      /// </summary>
      public FSharpList<AstInputSpec> inputs;

      /// <summary>
      /// svTerms and inputInfos have the same types as the mapper's output lists, so one instance
      /// of each can be shared between them.
      /// </summary>
      public List<VendorBoolTree> svTerms;

      public List<Tuple<string, string, ScalarKind, string>> inputInfos;

      /// <summary>
      /// Assigns every parameter to its matching field without validation, so null arguments are
      /// stored as given.
      /// </summary>
      [DebuggerNonUserCode]
      internal InputFoldClosure(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> inputChannelSyms, Dictionary<string, string> sampleValidByInSym, Dictionary<string, string> sampleValidVarByInSym, List<Tuple<string, string>> sampleValidDeferredInit, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string evalScope, FSharpFunc<int, FSharpFunc<ScalarKind, FSharpFunc<string, string>>> allocFallbackSym, FSharpList<AstInputSpec> inputs, List<VendorBoolTree> svTerms, List<Tuple<string, string, ScalarKind, string>> inputInfos)
      {
        this.policy = policy;
        this.enforceVendorNumericProfile = enforceVendorNumericProfile;
        this.ir = ir;
        this.isXgiReadable = isXgiReadable;
        this.ioPlan = ioPlan;
        this.usedNames = usedNames;
        this.globals = globals;
        this.externalsUsed = externalsUsed;
        this.mainStmts = mainStmts;
        this.productFieldsByName = productFieldsByName;
        this.tokMeasByName = tokMeasByName;
        this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
        this.tokValSymToMeasSym = tokValSymToMeasSym;
        this.wFinishSnap = wFinishSnap;
        this.inputChannelSyms = inputChannelSyms;
        this.sampleValidByInSym = sampleValidByInSym;
        this.sampleValidVarByInSym = sampleValidVarByInSym;
        this.sampleValidDeferredInit = sampleValidDeferredInit;
        this.allEntries = allEntries;
        this.obsArrCache = obsArrCache;
        this.cmdEffTokByWorkField = cmdEffTokByWorkField;
        this.effTokByWorkField = effTokByWorkField;
        this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
        this.edgeMemMap = edgeMemMap;
        this.nextHmiBoolIdx = nextHmiBoolIdx;
        this.nextHmiWordIdx = nextHmiWordIdx;
        this.scratchIdx = scratchIdx;
        this.snap16Emitted = snap16Emitted;
        this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
        this.useCmdTokenView = useCmdTokenView;
        this.totalMathTrapCount = totalMathTrapCount;
        this.activeTrapBucketOpt = activeTrapBucketOpt;
        this.evalScope = evalScope;
        this.allocFallbackSym = allocFallbackSym;
        // inputs sits between allocFallbackSym and svTerms in the parameter order, and positional
        // callers must keep that order because several neighbouring parameters share types.
        this.inputs = inputs;
        this.svTerms = svTerms;
        this.inputInfos = inputInfos;
      }
    }
}
