/*
 * Wraps pieces of code generation as F# function objects, so they can be passed wherever the
 * partial VendorUserFbIr class expects FSharpFunc values. DeferredPrevRawUpdate holds its
 * arguments until it is invoked with unit, then emits either a contact network or a guarded move
 * into a target symbol. AndCombiner2 and OrCombiner2 are stateless two-argument folders over
 * VendorBoolTree values. EqualityTermBuilder compiles a value expression string and lowers an "=="
 * comparison against a fixed input symbol. The objects hold HashSets, Lists, Dictionaries and
 * FSharpRef cells by reference, so any mutation made through one object is seen by every other
 * holder of the same instance.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Delays a single update of prSym from inSym until Invoke runs, so the caller decides
        /// where in the emission sequence the update lands. Constructing the object emits nothing.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DeferredPrevRawUpdate : FSharpFunc<Unit, Unit>
        {
            /// <summary>
            /// Only the BOOL branch of Invoke reads policy, isXgiReadable, usedNames and globals,
            /// which it forwards to EmitContactsToTarget; the move branch ignores them.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public VendorSymbolPolicy policy;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool isXgiReadable;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public HashSet<string> usedNames;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public List<VendorGlobalSym> globals;

            /// <summary>
            /// Forwarded to both EmitContactsToTarget and EmitGuardedMove, so either branch can add
            /// to the same shared set the creator passed in.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public HashSet<string> externalsUsed;

            /// <summary>
            /// Also given to both branches; because the list is held by reference, whatever the
            /// emit helpers do to it is visible to the creator after Invoke returns.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public List<VendorNetStmt> mainStmts;

            /// <summary>
            /// The three FSharpRef counters are shared cells, not copies, so an increment made
            /// during Invoke carries over to every other closure built with the same refs. Only the
            /// BOOL branch passes them on.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiBoolIdx;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiWordIdx;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> scratchIdx;

            /// <summary>
            /// Source symbol; in the BOOL branch it becomes the single entry of the contact list,
            /// and in the other branch it is the move source.
            /// </summary>
            public string inSym;

            /// <summary>
            /// Compared with "BOOL" by the static string.Equals, which is ordinal and
            /// case-sensitive: "bool" or a null iDt takes the EmitGuardedMove branch.
            /// </summary>
            public string iDt;

            /// <summary>
            /// Destination for both branches: the contact target in the BOOL case and the move
            /// destination otherwise.
            /// </summary>
            public string prSym;

            /// <summary>
            /// Stores every argument as given, with no checks or copies; a null here only shows up
            /// when Invoke forwards it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DeferredPrevRawUpdate(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string inSym, string iDt, string prSym)
            {
                this.policy = policy;
                this.isXgiReadable = isXgiReadable;
                this.usedNames = usedNames;
                this.globals = globals;
                this.externalsUsed = externalsUsed;
                this.mainStmts = mainStmts;
                this.nextHmiBoolIdx = nextHmiBoolIdx;
                this.nextHmiWordIdx = nextHmiWordIdx;
                this.scratchIdx = scratchIdx;
                this.inSym = inSym;
                this.iDt = iDt;
                this.prSym = prSym;
            }

            /// <summary>
            /// Returns null because F# represents the unit value as null, and callers only use the
            /// side effects of the emit calls.
            /// </summary>
            public override Unit Invoke(Unit unitVar0)
            {
                // Example: with iDt "BOOL", inSym "A" and prSym "P", EmitContactsToTarget gets the
                // list [(true, "A")] and target "P"; with iDt "INT" it becomes
                // EmitGuardedMove(..., [], "INT", "A", "P").
                if (string.Equals(this.iDt, "BOOL"))
                {
                    // Builds a one-element F# list by consing (true, inSym) onto Empty, and passes
                    // prSym as the target.
                    VendorUserFbIr.EmitContactsToTarget(this.policy, this.isXgiReadable, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, FSharpList<Tuple<bool, string>>.Cons(new Tuple<bool, string>(true, this.inSym), FSharpList<Tuple<bool, string>>.Empty), this.prSym);
                    return null;
                }
                // Passes an empty condition list, unlike the one-element list in the BOOL branch,
                // together with the data type, source and destination.
                VendorUserFbIr.EmitGuardedMove(this.externalsUsed, this.mainStmts, FSharpList<Tuple<bool, string>>.Empty, this.iDt, this.inSym, this.prSym);
                return null;
            }
        }

        /// <summary>
        /// Stateless two-argument function that combines two trees with vbAnd. It derives from
        /// OptimizedClosures.FSharpFunc, so it can be applied to both arguments in one call instead
        /// of through a partial application.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AndCombiner2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal AndCombiner2() { }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                // Argument order is kept as given, so a left fold over [t1; t2; t3] produces
                // vbAnd(vbAnd(t1, t2), t3).
                return VendorUserFbIr.vbAnd(a, b);
            }

            /// <summary>
            /// Single shared instance; the class has no fields, so reusing it across callers
            /// carries no state between calls.
            /// </summary>
            internal static readonly VendorUserFbIr.AndCombiner2 Instance = new VendorUserFbIr.AndCombiner2();
        }

        /// <summary>
        /// The OR counterpart of AndCombiner2; it has the same shape and a single shared Instance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class OrCombiner2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OrCombiner2() { }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                // Delegates to OrTrees with a kept first and b kept second, so the nesting of a
                // fold result follows the fold direction.
                return VendorUserFbIr.OrTrees(a, b);
            }

            internal static readonly VendorUserFbIr.OrCombiner2 Instance = new VendorUserFbIr.OrCombiner2();
        }

        /// <summary>
        /// Maps a value expression string to a boolean tree testing inSym == that value. All the
        /// surrounding lowering context is captured, so the builder can be mapped over a list of
        /// candidate values.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EqualityTermBuilder : FSharpFunc<string, VendorBoolTree>
        {
            /// <summary>
            /// Fields from policy through activeTrapBucketOpt are forwarded, in this order, to both
            /// CompileValueExpression and LowerComparison. A change to either callee's leading
            /// parameters has to be made in both argument lists in Invoke.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public VendorSymbolPolicy policy;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool enforceVendorNumericProfile;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ControlProjectIr ir;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool isXgiReadable;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public IoBindingPlanV2 ioPlan;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public HashSet<string> usedNames;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public List<VendorGlobalSym> globals;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public HashSet<string> externalsUsed;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public List<VendorNetStmt> mainStmts;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> tokMeasByName;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public HashSet<string> notApplicableOrUnmeasuredFields;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> tokValSymToMeasSym;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> wFinishSnap;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpList<SymRefEntry> allEntries;

            /// <summary>
            /// Dictionaries such as obsArrCache are shared by reference, so entries added while one
            /// value is compiled are already present when the next value is compiled by this or any
            /// other builder holding the same dictionary.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<Tuple<string, string>, string> effTokByWorkField;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public List<VendorBoolTree> b1ImmediateFaultTerms;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> edgeMemMap;

            /// <summary>
            /// Mutable FSharpRef cells shared with the creator; counters advanced during one Invoke
            /// are seen by the next Invoke and by any other closure built with the same refs.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiBoolIdx;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiWordIdx;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> scratchIdx;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<bool> snap16Emitted;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<bool> useCmdTokenView;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> totalMathTrapCount;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;

            /// <summary>
            /// Passed only to CompileValueExpression; LowerComparison receives null in the matching
            /// position.
            /// </summary>
            public string evalScope;

            /// <summary>
            /// The scalar kind is given only to CompileValueExpression, so the value text is
            /// compiled against the input's kind.
            /// </summary>
            public ScalarKind iKind;

            /// <summary>
            /// The data type goes only to LowerComparison, next to the "==" operator.
            /// </summary>
            public string iDt;

            /// <summary>
            /// Left operand of the comparison; the compiled value is the right operand.
            /// </summary>
            public string inSym;

            /// <summary>
            /// Copies each captured argument into its field without validation or copying of the
            /// collections.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EqualityTermBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string evalScope, ScalarKind iKind, string iDt, string inSym)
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
                this.iKind = iKind;
                this.iDt = iDt;
                this.inSym = inSym;
            }

            /// <summary>
            /// C# evaluates arguments left to right, so CompileValueExpression finishes before
            /// LowerComparison runs, and anything it adds to mainStmts or the counters comes first.
            /// Only Item1 of its tuple result is used; the rest of the tuple is discarded. Example:
            /// for it = "5", the compiled Item1 of "5" becomes the last argument of
            /// LowerComparison(..., null, "==", iDt, inSym, item1).
            /// </summary>
            public override VendorBoolTree Invoke(string it)
            {
                return VendorUserFbIr.LowerComparison(this.policy, this.enforceVendorNumericProfile, this.ir, this.isXgiReadable, this.ioPlan, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.productFieldsByName, this.tokMeasByName, this.notApplicableOrUnmeasuredFields, this.tokValSymToMeasSym, this.wFinishSnap, this.allEntries, this.obsArrCache, this.cmdEffTokByWorkField, this.effTokByWorkField, this.b1ImmediateFaultTerms, this.edgeMemMap, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, this.snap16Emitted, this.currentTokenWorkIdOpt, this.useCmdTokenView, this.totalMathTrapCount, this.activeTrapBucketOpt, null, "==", this.iDt, this.inSym, VendorUserFbIr.CompileValueExpression(this.policy, this.enforceVendorNumericProfile, this.ir, this.isXgiReadable, this.ioPlan, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.productFieldsByName, this.tokMeasByName, this.notApplicableOrUnmeasuredFields, this.tokValSymToMeasSym, this.wFinishSnap, this.allEntries, this.obsArrCache, this.cmdEffTokByWorkField, this.effTokByWorkField, this.b1ImmediateFaultTerms, this.edgeMemMap, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, this.snap16Emitted, this.currentTokenWorkIdOpt, this.useCmdTokenView, this.totalMathTrapCount, this.activeTrapBucketOpt, this.evalScope, this.iKind, it).Item1);
            }
        }

        [global::System.Serializable]
        internal sealed partial class IndexedInputMapper : OptimizedClosures.FSharpFunc<int, AstInputSpec, VendorBoolTree>
        {
            /// <summary>
            /// Holds the same shared lowering context as EqualityTermBuilder, plus the per-input
            /// bookkeeping below, for a two-argument function taking an index and an AstInputSpec
            /// and returning a VendorBoolTree.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public VendorSymbolPolicy policy;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool enforceVendorNumericProfile;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public ControlProjectIr ir;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool isXgiReadable;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public IoBindingPlanV2 ioPlan;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public HashSet<string> usedNames;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public List<VendorGlobalSym> globals;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public HashSet<string> externalsUsed;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public List<VendorNetStmt> mainStmts;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> tokMeasByName;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public HashSet<string> notApplicableOrUnmeasuredFields;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> tokValSymToMeasSym;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> wFinishSnap;

            /// <summary>
            /// These maps are keyed by input symbol strings and held by reference, so entries
            /// written during mapping remain in the creator's dictionaries afterwards.
            /// </summary>
            public Dictionary<string, string> inputChannelSyms;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> sampleValidByInSym;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> sampleValidVarByInSym;

            /// <summary>
            /// A list of string pairs shared with the creator; any pairs added during mapping are
            /// still there after mapping ends.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public List<Tuple<string, string>> sampleValidDeferredInit;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpList<SymRefEntry> allEntries;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<Tuple<string, string>, string> effTokByWorkField;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public List<VendorBoolTree> b1ImmediateFaultTerms;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Dictionary<string, string> edgeMemMap;

            /// <summary>
            /// Shared FSharpRef counters, so indices taken while one input is mapped are not handed
            /// out again to a later input that uses the same refs.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiBoolIdx;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiWordIdx;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> scratchIdx;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<bool> snap16Emitted;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<bool> useCmdTokenView;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<int> totalMathTrapCount;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;

            /// <summary>
            /// Scope string stored alongside the shared context for the value compilation path.
            /// </summary>
            public string evalScope;

            /// <summary>
            /// Curried function taking an int, then a ScalarKind, then a string, and returning a
            /// string symbol name. Applying it takes three successive Invoke calls unless a caller
            /// uses an optimized adapter.
            /// </summary>
            public FSharpFunc<int, FSharpFunc<ScalarKind, FSharpFunc<string, string>>> allocFallbackSym;

            /// <summary>
            /// List of boolean trees held by reference; trees added here stay available to the
            /// creator after the mapper runs.
            /// </summary>
            public List<VendorBoolTree> svTerms;

            /// <summary>
            /// Four-field tuples of string, string, ScalarKind and string, kept in a shared list so
            /// the creator can read them after mapping.
            /// </summary>
            public List<Tuple<string, string, ScalarKind, string>> inputInfos;
        }
    }
}
