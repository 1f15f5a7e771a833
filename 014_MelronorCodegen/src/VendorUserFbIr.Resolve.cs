using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Expr = Melronor.Core.GuardExpressions.Expr;

namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    /// <summary>
    /// Adds a math trap flag to the immediate fault terms, and to the active trap bucket when a
    /// compile is collecting its traps.
    /// </summary>
    internal static void RegisterMathTrap(List<VendorBoolTree> b1ImmediateFaultTerms, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string trapSym)
    {
      b1ImmediateFaultTerms.Add(VendorBoolTree.NewVBAtom(true, trapSym));
      if (activeTrapBucketOpt.contents != null)
      {
        activeTrapBucketOpt.contents.Value.Add(trapSym);
      }
    }

    /// <summary>
    /// Overflow of a DINT multiply with no literal operand: the wrapped product divided by r must
    /// give l back. Division is skipped for r = 0 (never overflows) and r = -1 (overflows only for
    /// l = MIN, checked apart).
    /// </summary>
    internal static VendorBoolTree BuildDintGenericOverflowTree(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string lOp, string rOp, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Unit unitVar)
    {
      string rNz = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.NotEqual, "MUL_RNZ", rOp, "0");
      string rNm1 = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.NotEqual, "MUL_RNM1", rOp, "-1");
      string prod = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "MUL_P", "DINT");
      string quot = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "MUL_Q", "DINT");
      EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Empty, VendorSysOp2.VMul, "DINT", lOp, rOp, "DINT", prod);
      EmitGuardedMove(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Empty, "DINT", lOp, quot);
      EmitGuardedOp2(externalsUsed, mainStmts, ListModule.OfArray(new[] { Tuple.Create(true, rNz), Tuple.Create(true, rNm1) }), VendorSysOp2.VDiv, "DINT", prod, rOp, "DINT", quot);
      string qNe = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.NotEqual, "MUL_QNE", quot, lOp);
      string lMin = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.Equal, "MUL_LMIN", lOp, "-2147483648");
      return OrTrees(VendorBoolTree.NewVBAtom(true, qNe), vbAnd(VendorBoolTree.NewVBAtom(false, rNm1), VendorBoolTree.NewVBAtom(true, lMin)));
    }

    /// <summary>An entry of the category, in one of the scopes, whose name matches the reference.</summary>
    [Serializable]
    internal sealed class ScopedRefMatcher : FSharpFunc<SymRefEntry, bool>
    {
      public string rawRef;
      public string normRaw;
      public string cat;
      public FSharpList<string> scopes;

      internal ScopedRefMatcher(string rawRef, string normRaw, string cat, FSharpList<string> scopes)
      {
        this.rawRef = rawRef;
        this.normRaw = normRaw;
        this.cat = cat;
        this.scopes = scopes;
      }

      public override bool Invoke(SymRefEntry e)
      {
        return string.Equals(e.Category, cat) && ListModule.Contains(e.Scope, scopes) && MatchesSymRef(rawRef, normRaw, e);
      }
    }

    /// <summary>
    /// First entry named by the candidate: its qualified name, "scope.category.name", or for
    /// non-variable entries "scope.name".
    /// </summary>
    [Serializable]
    internal sealed class AllEntriesFirstMatch : FSharpFunc<string, FSharpOption<SymRefEntry>>
    {
      public FSharpList<SymRefEntry> allEntries;

      internal AllEntriesFirstMatch(FSharpList<SymRefEntry> allEntries)
      {
        this.allEntries = allEntries;
      }

      public override FSharpOption<SymRefEntry> Invoke(string cand)
      {
        foreach (SymRefEntry e in allEntries)
        {
          bool scoped = !string.Equals(e.Scope, "");
          if (string.Equals(e.QualifiedName, cand)
              || (scoped && string.Equals(e.Scope + "." + e.Category + "." + e.Name, cand))
              || (scoped && !string.Equals(e.Category, "variable") && string.Equals(e.Scope + "." + e.Name, cand)))
          {
            return FSharpOption<SymRefEntry>.Some(e);
          }
        }
        return null;
      }
    }

    /// <summary>Second pass for variables, which the first pass leaves out of the "scope.name" form.</summary>
    [Serializable]
    internal sealed class VariableCandidateLookup : FSharpFunc<string, FSharpOption<SymRefEntry>>
    {
      public FSharpList<SymRefEntry> allEntries;

      internal VariableCandidateLookup(FSharpList<SymRefEntry> allEntries)
      {
        this.allEntries = allEntries;
      }

      public override FSharpOption<SymRefEntry> Invoke(string cand)
      {
        foreach (SymRefEntry e in allEntries)
        {
          if (string.Equals(e.Category, "variable") && !string.Equals(e.Scope, "") && string.Equals(e.Scope + "." + e.Name, cand))
          {
            return FSharpOption<SymRefEntry>.Some(e);
          }
        }
        return null;
      }
    }

    /// <summary>A reference with its bracketed indexes dropped: "Sys[2].Sensor" gives "Sys.Sensor".</summary>
    [Serializable]
    internal sealed class RefBaseNameSelector : FSharpFunc<string, string>
    {
      public override string Invoke(string r)
      {
        return Regex.Replace(r, @"\[[^\]]*\]", "");
      }

      internal static readonly RefBaseNameSelector Instance = new RefBaseNameSelector();
    }

    [Serializable]
    internal sealed class EntryKeySelector : FSharpFunc<SymRefEntry, string>
    {
      public override string Invoke(SymRefEntry e)
      {
        return e.QualifiedName;
      }

      internal static readonly EntryKeySelector Instance = new EntryKeySelector();
    }

    /// <summary>
    /// Every entry whose index-free name is the index-free reference, so one reference to an
    /// indexed element collects all its instances. Under ds2/v2 a variable answers only to its
    /// qualified name, as in the first pass, not to "scope.name".
    /// </summary>
    [Serializable]
    internal sealed class EntryCollector : FSharpFunc<string, FSharpList<SymRefEntry>>
    {
      public ControlProjectIr ir;
      public FSharpList<SymRefEntry> allEntries;

      internal EntryCollector(ControlProjectIr ir, FSharpList<SymRefEntry> allEntries)
      {
        this.ir = ir;
        this.allEntries = allEntries;
      }

      public override FSharpList<SymRefEntry> Invoke(string baseRef)
      {
        bool noVariables = string.Equals(ir.LanguageVersion, "ds2/v2", StringComparison.Ordinal);
        var hits = new List<SymRefEntry>();
        foreach (SymRefEntry e in allEntries)
        {
          string scopeBase = RefBaseNameSelector.Instance.Invoke(e.Scope);
          if (string.Equals(RefBaseNameSelector.Instance.Invoke(e.QualifiedName), baseRef)
              || (!string.Equals(e.Scope, "") && !(noVariables && string.Equals(e.Category, "variable")) && string.Equals(scopeBase + "." + e.Name, baseRef)))
          {
            hits.Add(e);
          }
        }
        return ListModule.OfSeq(hits);
      }
    }

    /// <summary>A work named by the reference, directly or through its index-free names.</summary>
    [Serializable]
    internal sealed class WorkRefFilter : FSharpFunc<IrWork, bool>
    {
      public string rawRef;
      public FSharpList<string> candidateVarRefs;
      public string rawRefOnly;

      internal WorkRefFilter(string rawRef, FSharpList<string> candidateVarRefs, string rawRefOnly)
      {
        this.rawRef = rawRef;
        this.candidateVarRefs = candidateVarRefs;
        this.rawRefOnly = rawRefOnly;
      }

      public override bool Invoke(IrWork w)
      {
        if (string.Equals(w.Id, rawRef) || string.Equals(w.SourceName, rawRef))
        {
          return true;
        }
        FSharpList<string> keys = FSharpList<string>.Cons(w.SourceName, FSharpList<string>.Cons(w.SystemName + "." + w.SourceName, TypedPlcIr.WorkFlowlessAliases(w)));
        foreach (string k in keys)
        {
          string baseKey = RefBaseNameSelector.Instance.Invoke(k);
          if (string.Equals(baseKey, rawRefOnly) || ListModule.Contains(baseKey, candidateVarRefs))
          {
            return true;
          }
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class EntryKeyKindTupler : FSharpFunc<SymRefEntry, Tuple<string, ScalarKind>>
    {
      public override Tuple<string, ScalarKind> Invoke(SymRefEntry e)
      {
        return Tuple.Create(e.Value, e.Kind);
      }

      internal static readonly EntryKeyKindTupler Instance = new EntryKeyKindTupler();
    }

    /// <summary>A work read as a boolean through its finish snapshot.</summary>
    [Serializable]
    internal sealed class FinishSnapshotMapper : FSharpFunc<IrWork, Tuple<string, ScalarKind>>
    {
      public Dictionary<string, string> wFinishSnap;

      internal FinishSnapshotMapper(Dictionary<string, string> wFinishSnap)
      {
        this.wFinishSnap = wFinishSnap;
      }

      public override Tuple<string, ScalarKind> Invoke(IrWork w)
      {
        return Tuple.Create(wFinishSnap[w.Id], ScalarKind.BooleanKind);
      }
    }

    [Serializable]
    internal sealed class AllBooleanSymbolsCheck : FSharpFunc<Tuple<string, ScalarKind>, bool>
    {
      public override bool Invoke(Tuple<string, ScalarKind> hit)
      {
        return hit.Item2.IsBooleanKind;
      }

      internal static readonly AllBooleanSymbolsCheck Instance = new AllBooleanSymbolsCheck();
    }

    [Serializable]
    internal sealed class SymbolNameSelector : FSharpFunc<Tuple<string, ScalarKind>, string>
    {
      public override string Invoke(Tuple<string, ScalarKind> hit)
      {
        return hit.Item1;
      }

      internal static readonly SymbolNameSelector Instance = new SymbolNameSelector();
    }

    [Serializable]
    internal sealed class BoolAtomFactory3 : FSharpFunc<Tuple<string, ScalarKind>, VendorBoolTree>
    {
      public override VendorBoolTree Invoke(Tuple<string, ScalarKind> hit)
      {
        return VendorBoolTree.NewVBAtom(true, hit.Item1);
      }

      internal static readonly BoolAtomFactory3 Instance = new BoolAtomFactory3();
    }

    /// <summary>The work that owns the channel (its logical path is the owner's qualified id).</summary>
    [Serializable]
    internal sealed class ChannelPathFilter : FSharpFunc<IrWork, bool>
    {
      public IoChannelBindingV2 ch;

      internal ChannelPathFilter(IoChannelBindingV2 ch)
      {
        this.ch = ch;
      }

      public override bool Invoke(IrWork w)
      {
        return string.Equals(w.QualifiedId, ch.LogicalPath);
      }
    }

    [Serializable]
    internal sealed class WorkObserveFilter : FSharpFunc<IrWork, bool>
    {
      public IrApiRound Round;

      internal WorkObserveFilter(IrApiRound round)
      {
        this.Round = round;
      }

      public override bool Invoke(IrWork w)
      {
        return string.Equals(w.Id, Round.ObserveWorkId);
      }
    }

    [Serializable]
    internal sealed class NotApplicableFieldFinder : FSharpFunc<Expr, FSharpList<string>>
    {
      public HashSet<string> notApplicableOrUnmeasuredFields;

      internal NotApplicableFieldFinder(HashSet<string> notApplicableOrUnmeasuredFields)
      {
        this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
      }

      public override FSharpList<string> Invoke(Expr e)
      {
        return CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, e);
      }
    }

    /// <summary>CollectBoolTrees for the elements of a Set node, curried on the scope.</summary>
    [Serializable]
    internal sealed class BoolTreeBuilder : OptimizedClosures.FSharpFunc<string, Expr, FSharpList<VendorBoolTree>>
    {
      public VendorSymbolPolicy policy;
      public ControlProjectIr ir;
      public bool isXgiReadable;
      public HashSet<string> usedNames;
      public List<VendorGlobalSym> globals;
      public HashSet<string> externalsUsed;
      public List<VendorNetStmt> mainStmts;
      public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
      public Dictionary<string, string> tokMeasByName;
      public HashSet<string> notApplicableOrUnmeasuredFields;
      public Dictionary<string, string> tokValSymToMeasSym;
      public Dictionary<string, string> wFinishSnap;
      public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;
      public FSharpList<SymRefEntry> allEntries;
      public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
      public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
      public Dictionary<Tuple<string, string>, string> effTokByWorkField;
      public FSharpRef<int> nextHmiBoolIdx;
      public FSharpRef<int> nextHmiWordIdx;
      public FSharpRef<int> scratchIdx;
      public FSharpRef<bool> snap16Emitted;
      public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
      public FSharpRef<bool> useCmdTokenView;

      internal BoolTreeBuilder(VendorSymbolPolicy policy, ControlProjectIr ir, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView)
      {
        this.policy = policy;
        this.ir = ir;
        this.isXgiReadable = isXgiReadable;
        this.usedNames = usedNames;
        this.globals = globals;
        this.externalsUsed = externalsUsed;
        this.mainStmts = mainStmts;
        this.productFieldsByName = productFieldsByName;
        this.tokMeasByName = tokMeasByName;
        this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
        this.tokValSymToMeasSym = tokValSymToMeasSym;
        this.wFinishSnap = wFinishSnap;
        this.obsValidTreeBySnapSym = obsValidTreeBySnapSym;
        this.allEntries = allEntries;
        this.obsArrCache = obsArrCache;
        this.cmdEffTokByWorkField = cmdEffTokByWorkField;
        this.effTokByWorkField = effTokByWorkField;
        this.nextHmiBoolIdx = nextHmiBoolIdx;
        this.nextHmiWordIdx = nextHmiWordIdx;
        this.scratchIdx = scratchIdx;
        this.snap16Emitted = snap16Emitted;
        this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
        this.useCmdTokenView = useCmdTokenView;
      }

      public override FSharpList<VendorBoolTree> Invoke(string scope, Expr e)
      {
        return CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, e);
      }
    }

    /// <summary>Folds one more set element into "v == a or v == b ...".</summary>
    [Serializable]
    internal sealed class OrEqualityFolder : OptimizedClosures.FSharpFunc<Expr, Expr, Expr>
    {
      public Expr v0;
      public GuardExpressions.Token st0;

      internal OrEqualityFolder(Expr v0, GuardExpressions.Token st0)
      {
        this.v0 = v0;
        this.st0 = st0;
      }

      public override Expr Invoke(Expr acc, Expr item)
      {
        return Expr.NewBinary(st0, "or", acc, Expr.NewBinary(st0, "==", v0, item));
      }
    }
  }
}
