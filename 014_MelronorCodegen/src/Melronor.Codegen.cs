/*
 * Holds F# function objects used inside VendorUserFbIr: two capture the shared emission state, and
 * the rest are small predicates, projections and folders passed to F# list, set and map
 * operations. EmitContextCapture and ChannelWriterThunk keep references to the caller's mutable
 * collections and FSharpRef cells, so any code they run reads and updates the same state as the
 * caller. ChannelWriterThunk defers CompileValueExpression until it is invoked with unit. The
 * call-record selectors break an eight-slot tuple apart to produce an id, a rank or a policy.
 * Objects with no captured state expose one static Instance.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Codegen;

namespace Melronor.Codegen {
  public static partial class VendorUserFbIr {
    internal sealed partial class EmitContextCapture : FSharpFunc<Unit,FSharpList<FSharpChoice<global::System.Tuple<string,string,VendorBoolTree,FSharpList<string>>,global::System.Tuple<string,string,string,string,FSharpList<string>>>>> {
      /// <summary>
      /// Captures the emission context as a function from unit to a list of two-way choices between
      /// (string, string, VendorBoolTree, string list) and (string, string, string, string, string
      /// list). The constructor stores each argument unchanged. Collections and FSharpRef cells are
      /// reference types, so the caller and this object share one instance of each, and mutations
      /// made through either side are visible to the other.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EmitContextCapture(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, global::Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, global::Melronor.Ir.IoBindingPlanV2 ioPlan, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<VendorGlobalSym> globals, global::System.Collections.Generic.HashSet<string> externalsUsed, global::System.Collections.Generic.List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, global::System.Collections.Generic.Dictionary<string,global::System.Tuple<global::Melronor.Ir.ScalarKind,string>> productFieldsByName, global::System.Collections.Generic.Dictionary<string,string> tokMeasByName, global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, global::System.Collections.Generic.Dictionary<string,string> tokValSymToMeasSym, global::System.Collections.Generic.Dictionary<string,string> wFinishSnap, global::System.Collections.Generic.Dictionary<string,VendorBoolTree> obsValidTreeBySnapSym, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, global::System.Collections.Generic.Dictionary<global::System.Tuple<bool,string>,global::System.Tuple<string,global::Melronor.Ir.ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, global::System.Collections.Generic.Dictionary<global::System.Tuple<string,string>,string> cmdEffTokByWorkField, global::System.Collections.Generic.Dictionary<global::System.Tuple<string,string>,string> effTokByWorkField, global::System.Collections.Generic.Dictionary<global::System.Tuple<string,string>,string> effMeasByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<global::System.Collections.Generic.List<string>>> activeTrapBucketOpt, global::System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms, global::System.Collections.Generic.Dictionary<string,string> edgeMemMap, FSharpFunc<string,VendorBoolTree> resolveTokenMeasAtom, global::Melronor.Ir.IrWork w, string scope) {
        this.policy = policy;
        this.enforceVendorNumericProfile = enforceVendorNumericProfile;
        this.ir = ir;
        this.isXgiReadable = isXgiReadable;
        this.ioPlan = ioPlan;
        this.usedNames = usedNames;
        this.globals = globals;
        this.externalsUsed = externalsUsed;
        this.mainStmts = mainStmts;
        // nextHmiBoolIdx, nextHmiWordIdx and scratchIdx are ref cells rather than ints. Writing
        // their contents through this object therefore advances the caller's counters too, instead
        // of changing a private snapshot that would be lost.
        this.nextHmiBoolIdx = nextHmiBoolIdx;
        this.nextHmiWordIdx = nextHmiWordIdx;
        this.scratchIdx = scratchIdx;
        this.productFieldsByName = productFieldsByName;
        this.tokMeasByName = tokMeasByName;
        this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
        this.tokValSymToMeasSym = tokValSymToMeasSym;
        this.wFinishSnap = wFinishSnap;
        this.obsValidTreeBySnapSym = obsValidTreeBySnapSym;
        // allEntries is an immutable F# list, so this object sees the list exactly as it was when
        // the object was built, even if the caller later binds a new list.
        this.allEntries = allEntries;
        this.snap16Emitted = snap16Emitted;
        this.obsArrCache = obsArrCache;
        // currentTokenWorkIdOpt and useCmdTokenView are ref cells, so a switch of token view or
        // current work made during emission is seen by the code that runs later through this
        // capture.
        this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
        this.useCmdTokenView = useCmdTokenView;
        this.cmdEffTokByWorkField = cmdEffTokByWorkField;
        this.effTokByWorkField = effTokByWorkField;
        this.effMeasByWorkField = effMeasByWorkField;
        this.totalMathTrapCount = totalMathTrapCount;
        // activeTrapBucketOpt holds an optional list. When it is Some, that list instance is
        // shared, so strings appended to it reach the caller's bucket.
        this.activeTrapBucketOpt = activeTrapBucketOpt;
        this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
        this.edgeMemMap = edgeMemMap;
        // resolveTokenMeasAtom is a function value taking a string and returning a VendorBoolTree.
        // It is stored as given and carries whatever state it closed over.
        this.resolveTokenMeasAtom = resolveTokenMeasAtom;
        // w and scope are the only per-call values here. Every argument before them is shared
        // context.
        this.w = w;
        this.scope = scope;
      }
    }
    /// <summary>
    /// Deferred compilation of a channel writer's value expression. Building it costs nothing, and
    /// each Invoke runs CompileValueExpression again with the captured state. It returns a string
    /// paired with a string list.
    /// </summary>
    [Serializable]
    internal sealed class ChannelWriterThunk : FSharpFunc<Unit,global::System.Tuple<string,FSharpList<string>>> {
      public VendorSymbolPolicy policy;
      public bool enforceVendorNumericProfile;
      public global::Melronor.Ir.ControlProjectIr ir;
      public bool isXgiReadable;
      public global::Melronor.Ir.IoBindingPlanV2 ioPlan;
      public global::System.Collections.Generic.HashSet<string> usedNames;
      public global::System.Collections.Generic.List<VendorGlobalSym> globals;
      public global::System.Collections.Generic.HashSet<string> externalsUsed;
      public global::System.Collections.Generic.List<VendorNetStmt> mainStmts;
      public FSharpRef<int> nextHmiBoolIdx;
      public FSharpRef<int> nextHmiWordIdx;
      public FSharpRef<int> scratchIdx;
      public global::System.Collections.Generic.Dictionary<string,global::System.Tuple<global::Melronor.Ir.ScalarKind,string>> productFieldsByName;
      public global::System.Collections.Generic.Dictionary<string,string> tokMeasByName;
      public global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields;
      public global::System.Collections.Generic.Dictionary<string,string> tokValSymToMeasSym;
      public global::System.Collections.Generic.Dictionary<string,string> wFinishSnap;
      public FSharpList<VendorUserFbIr.SymRefEntry> allEntries;
      public FSharpRef<bool> snap16Emitted;
      public global::System.Collections.Generic.Dictionary<global::System.Tuple<bool,string>,global::System.Tuple<string,global::Melronor.Ir.ScalarKind>> obsArrCache;
      public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
      public FSharpRef<bool> useCmdTokenView;
      public global::System.Collections.Generic.Dictionary<global::System.Tuple<string,string>,string> cmdEffTokByWorkField;
      public global::System.Collections.Generic.Dictionary<global::System.Tuple<string,string>,string> effTokByWorkField;
      public FSharpRef<int> totalMathTrapCount;
      public FSharpRef<FSharpOption<global::System.Collections.Generic.List<string>>> activeTrapBucketOpt;
      public global::System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms;
      public global::System.Collections.Generic.Dictionary<string,string> edgeMemMap;
      /// <summary>
      /// ch and wr supply only ch.DataType and wr.ValueExprText to the compile call in Invoke.
      /// </summary>
      public global::Melronor.Ir.IoChannelBindingV2 ch;
      public global::Melronor.Ir.IoChannelWriterSpecV2 wr;
      /// <summary>
      /// wrScope is a ref cell whose contents are read inside Invoke, not in the constructor. The
      /// scope used is therefore the value the cell holds when the thunk runs, so reassigning it
      /// between construction and invocation changes the result.
      /// </summary>
      public FSharpRef<string> wrScope;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ChannelWriterThunk(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, global::Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, global::Melronor.Ir.IoBindingPlanV2 ioPlan, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<VendorGlobalSym> globals, global::System.Collections.Generic.HashSet<string> externalsUsed, global::System.Collections.Generic.List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, global::System.Collections.Generic.Dictionary<string,global::System.Tuple<global::Melronor.Ir.ScalarKind,string>> productFieldsByName, global::System.Collections.Generic.Dictionary<string,string> tokMeasByName, global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, global::System.Collections.Generic.Dictionary<string,string> tokValSymToMeasSym, global::System.Collections.Generic.Dictionary<string,string> wFinishSnap, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, global::System.Collections.Generic.Dictionary<global::System.Tuple<bool,string>,global::System.Tuple<string,global::Melronor.Ir.ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, global::System.Collections.Generic.Dictionary<global::System.Tuple<string,string>,string> cmdEffTokByWorkField, global::System.Collections.Generic.Dictionary<global::System.Tuple<string,string>,string> effTokByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<global::System.Collections.Generic.List<string>>> activeTrapBucketOpt, global::System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms, global::System.Collections.Generic.Dictionary<string,string> edgeMemMap, global::Melronor.Ir.IoChannelBindingV2 ch, global::Melronor.Ir.IoChannelWriterSpecV2 wr, FSharpRef<string> wrScope) {
        this.policy = policy;
        this.enforceVendorNumericProfile = enforceVendorNumericProfile;
        this.ir = ir;
        this.isXgiReadable = isXgiReadable;
        this.ioPlan = ioPlan;
        this.usedNames = usedNames;
        this.globals = globals;
        this.externalsUsed = externalsUsed;
        this.mainStmts = mainStmts;
        this.nextHmiBoolIdx = nextHmiBoolIdx;
        this.nextHmiWordIdx = nextHmiWordIdx;
        this.scratchIdx = scratchIdx;
        this.productFieldsByName = productFieldsByName;
        this.tokMeasByName = tokMeasByName;
        this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
        this.tokValSymToMeasSym = tokValSymToMeasSym;
        this.wFinishSnap = wFinishSnap;
        this.allEntries = allEntries;
        this.snap16Emitted = snap16Emitted;
        this.obsArrCache = obsArrCache;
        this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
        this.useCmdTokenView = useCmdTokenView;
        this.cmdEffTokByWorkField = cmdEffTokByWorkField;
        this.effTokByWorkField = effTokByWorkField;
        this.totalMathTrapCount = totalMathTrapCount;
        this.activeTrapBucketOpt = activeTrapBucketOpt;
        this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
        this.edgeMemMap = edgeMemMap;
        this.ch = ch;
        this.wr = wr;
        this.wrScope = wrScope;
      }
      /// <summary>
      /// The argument order differs from the field order: collections come first, then the ref
      /// cells, then the scope, data type and expression text. Several parameters share a type
      /// (many Dictionary&lt;string,string&gt; and FSharpRef&lt;int&gt;), so swapping two of them
      /// would still compile but wire the wrong state. Keep this list aligned with
      /// CompileValueExpression's parameter order when adding fields.
      /// </summary>
      public override global::System.Tuple<string,FSharpList<string>> Invoke(Unit unitVar0) {
        return VendorUserFbIr.CompileValueExpression(this.policy, this.enforceVendorNumericProfile, this.ir, this.isXgiReadable, this.ioPlan, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.productFieldsByName, this.tokMeasByName, this.notApplicableOrUnmeasuredFields, this.tokValSymToMeasSym, this.wFinishSnap, this.allEntries, this.obsArrCache, this.cmdEffTokByWorkField, this.effTokByWorkField, this.b1ImmediateFaultTerms, this.edgeMemMap, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, this.snap16Emitted, this.currentTokenWorkIdOpt, this.useCmdTokenView, this.totalMathTrapCount, this.activeTrapBucketOpt, this.wrScope.contents, this.ch.DataType, this.wr.ValueExprText);
      }
    }
    /// <summary>
    /// Two-argument folder that combines two VendorBoolTree values with OrTrees. Deriving from
    /// OptimizedClosures.FSharpFunc with three type arguments lets F# call Invoke with both
    /// arguments at once instead of through a partial application. It captures nothing, so the
    /// static Instance is reused.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeOrFolder : OptimizedClosures.FSharpFunc<VendorBoolTree,VendorBoolTree,VendorBoolTree> {
      internal static readonly BoolTreeOrFolder Instance = new BoolTreeOrFolder();
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BoolTreeOrFolder() {
      }
      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
        return VendorUserFbIr.OrTrees(a, b);
      }
    }
    /// <summary>
    /// Computes the same OrTrees combination as BoolTreeOrFolder, through its own singleton
    /// Instance.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeOrPairFolder : OptimizedClosures.FSharpFunc<VendorBoolTree,VendorBoolTree,VendorBoolTree> {
      internal static readonly BoolTreeOrPairFolder Instance = new BoolTreeOrPairFolder();
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BoolTreeOrPairFolder() {
      }
      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
        return VendorUserFbIr.OrTrees(a, b);
      }
    }
    /// <summary>
    /// Projects a call record to the Id of the record's first work. The record is a System.Tuple
    /// with seven direct items plus Rest.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector4 : FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork,global::Melronor.Ir.IrCallSpec,global::Melronor.Ir.IrWork,global::Melronor.Ir.IrWork,string,string,string,global::System.Tuple<string,string,string>>,string> {
      internal static readonly WorkIdSelector4 Instance = new WorkIdSelector4();
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkIdSelector4() {
      }
      public override string Invoke(global::System.Tuple<global::Melronor.Ir.IrWork,global::Melronor.Ir.IrCallSpec,global::Melronor.Ir.IrWork,global::Melronor.Ir.IrWork,string,string,string,global::System.Tuple<string,string,string>> tupledArg) {
        global::Melronor.Ir.IrWork item = tupledArg.Item1;
        global::Melronor.Ir.IrCallSpec item2 = tupledArg.Item2;
        global::Melronor.Ir.IrWork item3 = tupledArg.Item3;
        global::Melronor.Ir.IrWork item4 = tupledArg.Item4;
        string item5 = tupledArg.Item5;
        string item6 = tupledArg.Item6;
        string item7 = tupledArg.Item7;
        // System.Tuple holds at most seven direct items, so the eighth slot is a nested triple of
        // strings. The record carries ten values in all: four objects and three strings directly,
        // plus three strings in Rest.
        global::System.Tuple<string,string,string> item8 = tupledArg.Rest;
        string item9 = item8.Item1;
        string item10 = item8.Item2;
        string item11 = item8.Item3;
        // Only the first work's Id is returned. The other destructured values do not affect the
        // result.
        return item.Id;
      }
    }
    /// <summary>
    /// Maps a call record to the larger of the ranks of its third and fourth works.
    /// callsByCallerAll, rankByWid and visiting are the same instances on every call. Anything
    /// ComputeWorkRank records in the dictionary or set therefore persists across all records this
    /// object maps.
    /// </summary>
    [Serializable]
    internal sealed class CallerRankMapper : FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork,global::Melronor.Ir.IrCallSpec,global::Melronor.Ir.IrWork,global::Melronor.Ir.IrWork,string,string,string,global::System.Tuple<string,string,string>>,int> {
      public FSharpMap<string,FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork,global::Melronor.Ir.IrCallSpec,global::Melronor.Ir.IrWork,global::Melronor.Ir.IrWork,string,string,string,global::System.Tuple<string,string,string>>>> callsByCallerAll;
      public global::System.Collections.Generic.Dictionary<string,int> rankByWid;
      public global::System.Collections.Generic.HashSet<string> visiting;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallerRankMapper(FSharpMap<string,FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork,global::Melronor.Ir.IrCallSpec,global::Melronor.Ir.IrWork,global::Melronor.Ir.IrWork,string,string,string,global::System.Tuple<string,string,string>>>> callsByCallerAll, global::System.Collections.Generic.Dictionary<string,int> rankByWid, global::System.Collections.Generic.HashSet<string> visiting) {
        this.callsByCallerAll = callsByCallerAll;
        this.rankByWid = rankByWid;
        this.visiting = visiting;
      }
      public override int Invoke(global::System.Tuple<global::Melronor.Ir.IrWork,global::Melronor.Ir.IrCallSpec,global::Melronor.Ir.IrWork,global::Melronor.Ir.IrWork,string,string,string,global::System.Tuple<string,string,string>> tupledArg) {
        global::Melronor.Ir.IrWork item = tupledArg.Item1;
        global::Melronor.Ir.IrCallSpec item2 = tupledArg.Item2;
        global::Melronor.Ir.IrWork item3 = tupledArg.Item3;
        global::Melronor.Ir.IrWork item4 = tupledArg.Item4;
        string item5 = tupledArg.Item5;
        string item6 = tupledArg.Item6;
        string item7 = tupledArg.Item7;
        global::System.Tuple<string,string,string> item8 = tupledArg.Rest;
        string item9 = item8.Item1;
        string item10 = item8.Item2;
        string item11 = item8.Item3;
        // The third work's rank is computed before the fourth's. Both calls receive the same
        // shared dictionary and set.
        int num = VendorUserFbIr.ComputeWorkRank(this.callsByCallerAll, this.rankByWid, this.visiting, item3.Id);
        int num2 = VendorUserFbIr.ComputeWorkRank(this.callsByCallerAll, this.rankByWid, this.visiting, item4.Id);
        // Returns the maximum of the two ranks. For ranks 2 and 5, 2 < 5 returns 5. For ranks 3
        // and 3 the test fails and num is returned, which is also 3.
        if (num < num2) {
          return num2;
        }
        return num;
      }
    }
    /// <summary>
    /// Resolves the ActionPolicy for a call record through TypedPlcIr.ResolveCallSitePolicy using
    /// ir and the record's first work, call spec and third work. The fourth work and the string
    /// fields are not passed.
    /// </summary>
    [Serializable]
    internal sealed class ActionPolicySelector : FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork,global::Melronor.Ir.IrCallSpec,global::Melronor.Ir.IrWork,global::Melronor.Ir.IrWork,string,string,string,global::System.Tuple<string,string,string>>,global::Melronor.Core.ActionPolicy> {
      public global::Melronor.Ir.ControlProjectIr ir;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ActionPolicySelector(global::Melronor.Ir.ControlProjectIr ir) {
        this.ir = ir;
      }
      public override global::Melronor.Core.ActionPolicy Invoke(global::System.Tuple<global::Melronor.Ir.IrWork,global::Melronor.Ir.IrCallSpec,global::Melronor.Ir.IrWork,global::Melronor.Ir.IrWork,string,string,string,global::System.Tuple<string,string,string>> tupledArg) {
        global::Melronor.Ir.IrWork item = tupledArg.Item1;
        global::Melronor.Ir.IrCallSpec item2 = tupledArg.Item2;
        global::Melronor.Ir.IrWork item3 = tupledArg.Item3;
        global::Melronor.Ir.IrWork item4 = tupledArg.Item4;
        string item5 = tupledArg.Item5;
        string item6 = tupledArg.Item6;
        string item7 = tupledArg.Item7;
        global::System.Tuple<string,string,string> item8 = tupledArg.Rest;
        string item9 = item8.Item1;
        string item10 = item8.Item2;
        string item11 = item8.Item3;
        return TypedPlcIr.ResolveCallSitePolicy(this.ir, item, item2, item3);
      }
    }
    /// <summary>
    /// Accepts only an ActionNormal whose optional duration is present and positive. For example,
    /// Some 500 gives true, while Some 0, None and any other policy case give false.
    /// </summary>
    [Serializable]
    internal sealed class NormalDurationPredicate : FSharpFunc<global::Melronor.Core.ActionPolicy,bool> {
      internal static readonly NormalDurationPredicate Instance = new NormalDurationPredicate();
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NormalDurationPredicate() {
      }
      public override bool Invoke(global::Melronor.Core.ActionPolicy _arg2) {
        if (_arg2 is global::Melronor.Core.ActionPolicy.ActionNormal) {
          global::Melronor.Core.ActionPolicy.ActionNormal actionNormal = (global::Melronor.Core.ActionPolicy.ActionNormal)_arg2;
          // An F# None option is represented as null, so this test is the None check. It has to
          // come before Value is read.
          if (actionNormal.durationMsOpt != null) {
            FSharpOption<int> durationMsOpt = actionNormal.durationMsOpt;
            if (durationMsOpt.Value > 0) {
              int value = durationMsOpt.Value;
              return true;
            }
          }
        }
        return false;
      }
    }
    /// <summary>
    /// Accepts only an ActionPulse whose durationMs is greater than zero. A duration of 0 or a
    /// negative value, and every other policy case, gives false.
    /// </summary>
    [Serializable]
    internal sealed class PulseDurationPredicate : FSharpFunc<global::Melronor.Core.ActionPolicy,bool> {
      internal static readonly PulseDurationPredicate Instance = new PulseDurationPredicate();
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PulseDurationPredicate() {
      }
      public override bool Invoke(global::Melronor.Core.ActionPolicy _arg3) {
        if (_arg3 is global::Melronor.Core.ActionPolicy.ActionPulse) {
          global::Melronor.Core.ActionPolicy.ActionPulse actionPulse = (global::Melronor.Core.ActionPolicy.ActionPulse)_arg3;
          if (actionPulse.durationMs > 0) {
            int item = actionPulse.durationMs;
            return true;
          }
        }
        return false;
      }
    }
    /// <summary>
    /// Tests whether an endpoint's Ref equals the captured work's Id. The static string.Equals used
    /// here is ordinal and case-sensitive, so "W1" and "w1" do not match.
    /// </summary>
    [Serializable]
    internal sealed class EndpointTargetMatcher : FSharpFunc<global::Melronor.Core.EndpointItem,bool> {
      public global::Melronor.Ir.IrWork w;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointTargetMatcher(global::Melronor.Ir.IrWork w) {
        this.w = w;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem t) {
        return string.Equals(t.Ref, this.w.Id);
      }
    }
    /// <summary>
    /// Tests an edge group against the captured work. Groups flagged IsExplicitReset are rejected
    /// outright; any other group matches when at least one of its target endpoints references the
    /// work.
    /// </summary>
    [Serializable]
    internal sealed class ResetEdgeTargetMatcher : FSharpFunc<global::Melronor.Ir.IrEdgeGroup,bool> {
      public global::Melronor.Ir.IrWork w;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ResetEdgeTargetMatcher(global::Melronor.Ir.IrWork w) {
        this.w = w;
      }
      public override bool Invoke(global::Melronor.Ir.IrEdgeGroup ed) {
        // The flag is checked first, so Targets is never scanned for an explicit-reset group. A
        // group with an empty target list yields false, because Exists over an empty list is
        // false.
        if (ed.IsExplicitReset) {
          return false;
        }
        return ListModule.Exists(new VendorUserFbIr.EndpointTargetMatcher(this.w), ed.Targets);
      }
    }
    /// <summary>
    /// Selects API rounds that belong to the captured work and have a registered command input. All
    /// three conditions below must hold, and evaluation stops at the first one that fails.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundMatcher : FSharpFunc<global::Melronor.Ir.IrApiRound,bool> {
      public TypedPlcIr.OriginPostureSummary originSummary;
      public bool hasOriginFlow;
      public global::System.Collections.Generic.Dictionary<global::System.Tuple<string,string>,string> apiCmdInByRound;
      public global::Melronor.Ir.IrWork w;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ApiRoundMatcher(TypedPlcIr.OriginPostureSummary originSummary, bool hasOriginFlow, global::System.Collections.Generic.Dictionary<global::System.Tuple<string,string>,string> apiCmdInByRound, global::Melronor.Ir.IrWork w) {
        this.originSummary = originSummary;
        this.hasOriginFlow = hasOriginFlow;
        this.apiCmdInByRound = apiCmdInByRound;
        this.w = w;
      }
      public override bool Invoke(global::Melronor.Ir.IrApiRound r) {
        // The round's CommandWorkId must equal the work's Id, using ordinal comparison.
        if (!string.Equals(r.CommandWorkId, this.w.Id)) {
          return false;
        }
        bool flag;
        // When an origin flow exists, a work listed in originSummary.OriginEntries is excluded.
        // Without an origin flow no work is excluded at this step.
        if (this.hasOriginFlow) {
          flag = !SetModule.Contains(this.w.Id, this.originSummary.OriginEntries);
        } else {
          flag = true;
        }
        if (!flag) {
          return false;
        }
        // The lookup key is a (SystemName, ApiName) System.Tuple, which compares by value. A
        // freshly built tuple with equal strings therefore finds the stored entry.
        return this.apiCmdInByRound.ContainsKey(new global::System.Tuple<string,string>(r.SystemName, r.ApiName));
      }
    }
    /// <summary>
    /// Projects a work to its Id. It captures nothing, so the static Instance is shared.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdProjector2 : FSharpFunc<global::Melronor.Ir.IrWork,string> {
      internal static readonly WorkIdProjector2 Instance = new WorkIdProjector2();
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkIdProjector2() {
      }
      public override string Invoke(global::Melronor.Ir.IrWork w) {
        return w.Id;
      }
    }
    /// <summary>
    /// Applies the same ordinal Ref-to-Id comparison as EndpointTargetMatcher. It is used by
    /// TransferEdgeMatcher.
    /// </summary>
    [Serializable]
    internal sealed class EndpointTransferMatcher : FSharpFunc<global::Melronor.Core.EndpointItem,bool> {
      public global::Melronor.Ir.IrWork w;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointTransferMatcher(global::Melronor.Ir.IrWork w) {
        this.w = w;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem t) {
        return string.Equals(t.Ref, this.w.Id);
      }
    }
    /// <summary>
    /// Matches edge groups flagged IsTransfer that have at least one target endpoint referencing
    /// the captured work. Non-transfer groups are rejected without scanning their targets.
    /// </summary>
    [Serializable]
    internal sealed class TransferEdgeMatcher : FSharpFunc<global::Melronor.Ir.IrEdgeGroup,bool> {
      public global::Melronor.Ir.IrWork w;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TransferEdgeMatcher(global::Melronor.Ir.IrWork w) {
        this.w = w;
      }
      public override bool Invoke(global::Melronor.Ir.IrEdgeGroup ed) {
        if (ed.IsTransfer) {
          return ListModule.Exists(new VendorUserFbIr.EndpointTransferMatcher(this.w), ed.Targets);
        }
        return false;
      }
    }
    /// <summary>
    /// Decides whether a work qualifies under three rules. An origin work is always rejected.
    /// Otherwise the work qualifies if its Id is in tokenSeedEntrySet, productSinkWorks or
    /// productScrapWorks, or if any transfer edge group in ir.Edges targets it.
    /// </summary>
    [Serializable]
    internal sealed class TokenSeedWorkPredicate : FSharpFunc<global::Melronor.Ir.IrWork,bool> {
      public global::Melronor.Ir.ControlProjectIr ir;
      public FSharpSet<string> productSinkWorks;
      public FSharpSet<string> productScrapWorks;
      public FSharpSet<string> tokenSeedEntrySet;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TokenSeedWorkPredicate(global::Melronor.Ir.ControlProjectIr ir, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<string> tokenSeedEntrySet) {
        this.ir = ir;
        this.productSinkWorks = productSinkWorks;
        this.productScrapWorks = productScrapWorks;
        this.tokenSeedEntrySet = tokenSeedEntrySet;
      }
      public override bool Invoke(global::Melronor.Ir.IrWork w) {
        // This test runs before the set lookups, so an origin work is rejected even when its Id
        // appears in one of the three sets.
        if (w.IsOriginWork) {
          return false;
        }
        // Set membership short-circuits left to right. For example, a non-origin work found in
        // productScrapWorks returns true without touching ir.Edges.
        if (SetModule.Contains(w.Id, this.tokenSeedEntrySet) || SetModule.Contains(w.Id, this.productSinkWorks) || SetModule.Contains(w.Id, this.productScrapWorks)) {
          return true;
        }
        // This fallback scans every edge group and each group's targets on each call, so the cost
        // grows with the size of ir.Edges.
        return ListModule.Exists(new VendorUserFbIr.TransferEdgeMatcher(w), this.ir.Edges);
      }
    }
    /// <summary>
    /// Returns the other side of a mutex that involves the captured work. The result is a
    /// one-element list or an empty list, a shape that can be flattened directly by a collect over
    /// all mutexes.
    /// </summary>
    [Serializable]
    internal sealed class MutexPartnerSelector : FSharpFunc<global::Melronor.Ir.IrMutex,FSharpList<string>> {
      public global::Melronor.Ir.IrWork w;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MutexPartnerSelector(global::Melronor.Ir.IrWork w) {
        this.w = w;
      }
      public override FSharpList<string> Invoke(global::Melronor.Ir.IrMutex m) {
        // Left is checked before Right. For a mutex whose Left and Right both equal the work's Id,
        // the result is Right, which is the work itself.
        if (string.Equals(m.Left, this.w.Id)) {
          return FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty);
        }
        if (string.Equals(m.Right, this.w.Id)) {
          return FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty);
        }
        return FSharpList<string>.Empty;
      }
    }
    /// <summary>
    /// Returns true for every string that differs from the captured x under ordinal comparison, so
    /// filtering with it removes all occurrences of x. For example, filtering ["a"; "b"; "a"] with
    /// x = "a" leaves ["b"].
    /// </summary>
    [Serializable]
    internal sealed class StringInequalityPredicate : FSharpFunc<string,bool> {
      /// <summary>
      /// DebuggerBrowsable with Never hides this field from the debugger's variable views. It has
      /// no effect at run time.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public string x;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringInequalityPredicate(string x) {
        this.x = x;
      }
      public override bool Invoke(string y) {
        return !string.Equals(this.x, y);
      }
    }
    /// <summary>
    /// Projects a predecessor work to its Id. The stateless singleton Instance is reused.
    /// </summary>
    [Serializable]
    internal sealed class PredecessorIdProjector : FSharpFunc<global::Melronor.Ir.IrWork,string> {
      internal static readonly PredecessorIdProjector Instance = new PredecessorIdProjector();
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PredecessorIdProjector() {
      }
      public override string Invoke(global::Melronor.Ir.IrWork pw) {
        return pw.Id;
      }
    }
    /// <summary>
    /// Applies the same ordinal inequality test as StringInequalityPredicate. Filtering a list with
    /// it drops every element equal to x and keeps the rest.
    /// </summary>
    [Serializable]
    internal sealed class StringExclusionPredicate : FSharpFunc<string,bool> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public string x;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringExclusionPredicate(string x) {
        this.x = x;
      }
      public override bool Invoke(string y) {
        return !string.Equals(this.x, y);
      }
    }
    [Serializable]
    internal sealed partial class EndpointWorkLookup : FSharpFunc<global::Melronor.Core.EndpointItem,FSharpOption<string>> {
      /// <summary>
      /// Map from work Id to work used by this function from EndpointItem to an optional string.
      /// FSharpMap is immutable, so lookups see the map exactly as it was when this object was
      /// built.
      /// </summary>
      public FSharpMap<string,global::Melronor.Ir.IrWork> workById;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointWorkLookup(FSharpMap<string,global::Melronor.Ir.IrWork> workById) {
        this.workById = workById;
      }
    }
  }
}
