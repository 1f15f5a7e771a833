/*
 * Builds boolean condition trees for generated vendor code from IR edge groups, using closure
 * objects that carry a large context of symbol tables, caches, counters and output lists.
 * EdgeGroupTreeBuilder takes an edge group with its endpoint list and looks up the group's fire
 * tree by edge index. It lowers each endpoint into an equality comparison through
 * EndpointBoolTreeMapper and LowerComparison, then joins the pieces with OrTreeMerge3 and
 * BoolTreeAndCombiner6. The collections and FSharpRef cells are held by reference, and
 * EdgeGroupTreeBuilder hands its own instances to every mapper it creates, so counters, name sets
 * and emitted statements advance together across both closures. WorkBoolTreeBuilder holds the same
 * kind of context plus per-work lookup tables, one IrWork and its index.
 */
namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Maps one endpoint to a comparison tree. It resolves the endpoint's Ref through
        /// ResolveTokenRoot, then lowers it with LowerComparison using the fixed operator == and
        /// the type name DINT. Apart from wTokenRoot and tokSnapSym, every field only passes
        /// through to LowerComparison. Whatever LowerComparison does to the collections and cells
        /// therefore lands in the instances this closure was built with.
        /// </summary>
        internal sealed class EndpointBoolTreeMapper : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, VendorBoolTree>
        {
            /// <summary>
            /// Forwarded unchanged to LowerComparison. The fields from here to effSinkRoot match
            /// the constructor parameters one for one. They are public and mutable, so reassigning
            /// one after construction changes what the next Invoke call lowers.
            /// </summary>
            public VendorSymbolPolicy policy;
            public bool enforceVendorNumericProfile;
            public Melronor.Ir.ControlProjectIr ControlIr;
            public bool isXgiReadable;
            public Melronor.Ir.IoBindingPlanV2 ioPlan;
            /// <summary>
            /// This set, like the lists and dictionaries below it, is held by reference. Anything
            /// LowerComparison adds to it is seen by the code that built this closure and by every
            /// other closure given the same instance.
            /// </summary>
            public System.Collections.Generic.HashSet<string> usedNames;
            public System.Collections.Generic.List<VendorGlobalSym> globals;
            public System.Collections.Generic.HashSet<string> externalsUsed;
            /// <summary>
            /// A list of statements that is shared, not owned. This closure never clears or
            /// replaces it; it only hands it on to LowerComparison.
            /// </summary>
            public System.Collections.Generic.List<VendorNetStmt> mainStmts;
            /// <summary>
            /// FSharpRef cells let several closures read and advance one counter. Storing a new
            /// cell in this field, instead of writing to its contents, would detach this closure
            /// from the others.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx;
            public Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx;
            public Microsoft.FSharp.Core.FSharpRef<int> scratchIdx;
            /// <summary>
            /// Maps a name to a pair of ScalarKind and string. It is forwarded as is and not read
            /// directly here.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, System.Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName;
            public System.Collections.Generic.Dictionary<string, string> tokMeasByName;
            public System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields;
            public System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym;
            public System.Collections.Generic.Dictionary<string, string> wFinishSnap;
            public System.Collections.Generic.Dictionary<string, string> wTokenRoot;
            /// <summary>
            /// An immutable F# list. Unlike the collections around it, it cannot be grown through
            /// this reference; a changed list would have to come in through a new field value.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries;
            public Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted;
            /// <summary>
            /// A cache keyed by a (bool, string) pair that yields a (string, ScalarKind) pair. It
            /// is shared with every other closure given the same dictionary.
            /// </summary>
            public System.Collections.Generic.Dictionary<System.Tuple<bool, string>, System.Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache;
            /// <summary>
            /// A cell holding an optional string. Inside it, F# None appears as null, so code that
            /// reads the cell must handle a null value.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt;
            public Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView;
            public System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> cmdEffTokByWorkField;
            public System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> effTokByWorkField;
            /// <summary>
            /// A shared integer cell. It is passed to LowerComparison after useCmdTokenView and
            /// before activeTrapBucketOpt.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount;
            /// <summary>
            /// A cell holding an optional list of strings. As with currentTokenWorkIdOpt, an empty
            /// option is a null inside the cell.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Collections.Generic.List<string>>> activeTrapBucketOpt;
            public System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms;
            public System.Collections.Generic.Dictionary<string, string> edgeMemMap;
            /// <summary>
            /// Used in Invoke only as the second argument of ResolveTokenRoot, together with
            /// wTokenRoot. It is not forwarded to LowerComparison.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, string> tokSnapSym;
            /// <summary>
            /// A plain string, passed as the last argument of LowerComparison after the resolved
            /// token root.
            /// </summary>
            public string effSinkRoot;
            /// <summary>
            /// Each parameter goes to the field of the same name, except ir, which is stored as
            /// ControlIr. Many parameters share the type Dictionary&lt;string,string&gt; or
            /// FSharpRef&lt;int&gt;, so a call site that swaps two of them still compiles.
            /// </summary>
            internal EndpointBoolTreeMapper(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, System.Collections.Generic.HashSet<string> usedNames, System.Collections.Generic.List<VendorGlobalSym> globals, System.Collections.Generic.HashSet<string> externalsUsed, System.Collections.Generic.List<VendorNetStmt> mainStmts, Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, System.Collections.Generic.Dictionary<string, System.Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, System.Collections.Generic.Dictionary<string, string> tokMeasByName, System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, System.Collections.Generic.Dictionary<string, string> wFinishSnap, System.Collections.Generic.Dictionary<string, string> wTokenRoot, Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, System.Collections.Generic.Dictionary<System.Tuple<bool, string>, System.Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> cmdEffTokByWorkField, System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> effTokByWorkField, Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Collections.Generic.List<string>>> activeTrapBucketOpt, System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms, System.Collections.Generic.Dictionary<string, string> edgeMemMap, System.Collections.Generic.Dictionary<string, string> tokSnapSym, string effSinkRoot)
            {
                this.policy = policy;
                this.enforceVendorNumericProfile = enforceVendorNumericProfile;
                this.ControlIr = ir;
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
                this.wTokenRoot = wTokenRoot;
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
                this.tokSnapSym = tokSnapSym;
                this.effSinkRoot = effSinkRoot;
            }
            /// <summary>
            /// ListModule.Map in EdgeGroupTreeBuilder calls this once per endpoint. s.Ref is first
            /// resolved against wTokenRoot and tokSnapSym, and the resolved name goes to
            /// LowerComparison just before effSinkRoot.
            /// </summary>
            public override VendorBoolTree Invoke(Melronor.Core.EndpointItem s)
            {
                // The argument order differs from the field order. The FSharpRef cells come after
                // edgeMemMap, and null, "==" and "DINT" sit in fixed positions. A new field must
                // therefore be placed by LowerComparison's parameter list, not by the field list.
                return Melronor.Codegen.VendorUserFbIr.LowerComparison(policy, enforceVendorNumericProfile, ControlIr, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, "==", "DINT", Melronor.Codegen.VendorUserFbIr.ResolveTokenRoot(wTokenRoot, tokSnapSym, s.Ref), effSinkRoot);
            }
        }
        /// <summary>
        /// A two-argument AND step for folds. Deriving from OptimizedClosures.FSharpFunc lets
        /// ListModule.Fold call Invoke(a, b) directly rather than through a curried one-argument
        /// call.
        /// </summary>
        internal sealed class BoolTreeAndCombiner6 : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            /// <summary>
            /// One instance serves every fold, because the class holds no fields.
            /// </summary>
            internal static readonly BoolTreeAndCombiner6 Instance;
            /// <summary>
            /// An empty constructor. The static constructor below builds the one instance that is
            /// used.
            /// </summary>
            internal BoolTreeAndCombiner6()
            {
            }
            /// <summary>
            /// Runs once, before the type is first used, so Instance is set before any fold can
            /// read it.
            /// </summary>
            static BoolTreeAndCombiner6()
            {
                Instance = new BoolTreeAndCombiner6();
            }
            /// <summary>
            /// The accumulator arrives as a and the next list element as b, the order
            /// ListModule.Fold supplies them.
            /// </summary>
            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                // Folding from VBTrue over [x; y] gives vbAnd(vbAnd(VBTrue, x), y). Any nesting or
                // simplification beyond that is decided inside vbAnd.
                return Melronor.Codegen.VendorUserFbIr.vbAnd(a, b);
            }
        }
        /// <summary>
        /// Builds the optional guard tree for one edge group and its endpoints. A group whose
        /// EdgeIndex is missing from edgeFireTree yields None. Any other group yields the AND of
        /// the started atom for uIdx and PathKey, the group's fire tree after token-atom rewriting,
        /// and the OR-merge of the endpoint comparisons.
        /// </summary>
        internal sealed class EdgeGroupTreeBuilder : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Melronor.Ir.IrEdgeGroup, Microsoft.FSharp.Collections.FSharpList<Melronor.Core.EndpointItem>>, Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>>
        {
            /// <summary>
            /// The fields from policy to edgeMemMap, plus wTokenRoot, tokSnapSym and effSinkRoot,
            /// are forwarded unchanged to the EndpointBoolTreeMapper built on each Invoke. Passing
            /// the same instances keeps counters and output lists consistent between the two
            /// closures.
            /// </summary>
            public VendorSymbolPolicy policy;
            public bool enforceVendorNumericProfile;
            public Melronor.Ir.ControlProjectIr ControlIr;
            public bool isXgiReadable;
            public Melronor.Ir.IoBindingPlanV2 ioPlan;
            public System.Collections.Generic.HashSet<string> usedNames;
            public System.Collections.Generic.List<VendorGlobalSym> globals;
            public System.Collections.Generic.HashSet<string> externalsUsed;
            public System.Collections.Generic.List<VendorNetStmt> mainStmts;
            public Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx;
            public Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx;
            public Microsoft.FSharp.Core.FSharpRef<int> scratchIdx;
            public System.Collections.Generic.Dictionary<string, System.Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName;
            public System.Collections.Generic.Dictionary<string, string> tokMeasByName;
            public System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields;
            public System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym;
            public System.Collections.Generic.Dictionary<string, string> wFinishSnap;
            /// <summary>
            /// Used here only through ResolveStartedAtom. It is not forwarded to the endpoint
            /// mapper.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, string> wStarted;
            public System.Collections.Generic.Dictionary<string, string> wTokenRoot;
            public Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries;
            public Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted;
            public System.Collections.Generic.Dictionary<System.Tuple<bool, string>, System.Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache;
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt;
            public Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView;
            public System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> cmdEffTokByWorkField;
            public System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> effTokByWorkField;
            public Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount;
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Collections.Generic.List<string>>> activeTrapBucketOpt;
            public System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms;
            public System.Collections.Generic.Dictionary<string, string> edgeMemMap;
            /// <summary>
            /// Keyed by IrEdgeGroup.EdgeIndex. A missing key makes Invoke return None for that
            /// group without lowering any endpoint.
            /// </summary>
            public System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree;
            /// <summary>
            /// An immutable F# map from string to int. It is passed, together with uIdx, to both
            /// ResolveStartedAtom and RewriteTokenAtoms.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpMap<string, int> orderIndex;
            /// <summary>
            /// Read only by ResolveStartedAtom, as the argument after orderIndex.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, string> preStartSym;
            public System.Collections.Generic.Dictionary<string, string> tokSnapSym;
            /// <summary>
            /// Maps a string to a pair of strings. It is passed to RewriteTokenAtoms along with the
            /// group's fire tree.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpMap<string, System.Tuple<string, string>> hasTokSymLookup;
            /// <summary>
            /// An integer index given to both ResolveStartedAtom and RewriteTokenAtoms. It is fixed
            /// for the life of this closure unless reassigned.
            /// </summary>
            public int uIdx;
            /// <summary>
            /// Passed unchanged to the endpoint mapper, which places it last in the LowerComparison
            /// call.
            /// </summary>
            public string effSinkRoot;
            /// <summary>
            /// Set from constructor parameter p. It is the final argument of ResolveStartedAtom.
            /// </summary>
            public string PathKey;
            /// <summary>
            /// ir is stored as ControlIr and p as PathKey; every other parameter goes to the field
            /// of the same name. No other work is done during construction.
            /// </summary>
            internal EdgeGroupTreeBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, System.Collections.Generic.HashSet<string> usedNames, System.Collections.Generic.List<VendorGlobalSym> globals, System.Collections.Generic.HashSet<string> externalsUsed, System.Collections.Generic.List<VendorNetStmt> mainStmts, Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, System.Collections.Generic.Dictionary<string, System.Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, System.Collections.Generic.Dictionary<string, string> tokMeasByName, System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, System.Collections.Generic.Dictionary<string, string> wFinishSnap, System.Collections.Generic.Dictionary<string, string> wStarted, System.Collections.Generic.Dictionary<string, string> wTokenRoot, Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, System.Collections.Generic.Dictionary<System.Tuple<bool, string>, System.Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> cmdEffTokByWorkField, System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> effTokByWorkField, Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Collections.Generic.List<string>>> activeTrapBucketOpt, System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms, System.Collections.Generic.Dictionary<string, string> edgeMemMap, System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree, Microsoft.FSharp.Collections.FSharpMap<string, int> orderIndex, System.Collections.Generic.Dictionary<string, string> preStartSym, System.Collections.Generic.Dictionary<string, string> tokSnapSym, Microsoft.FSharp.Collections.FSharpMap<string, System.Tuple<string, string>> hasTokSymLookup, int uIdx, string effSinkRoot, string p)
            {
                this.policy = policy;
                this.enforceVendorNumericProfile = enforceVendorNumericProfile;
                this.ControlIr = ir;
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
                this.wStarted = wStarted;
                this.wTokenRoot = wTokenRoot;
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
                this.edgeFireTree = edgeFireTree;
                this.orderIndex = orderIndex;
                this.preStartSym = preStartSym;
                this.tokSnapSym = tokSnapSym;
                this.hasTokSymLookup = hasTokSymLookup;
                this.uIdx = uIdx;
                this.effSinkRoot = effSinkRoot;
                this.PathKey = p;
            }
            /// <summary>
            /// F# passes the group and its endpoint list as a single tuple, because the function
            /// type takes one tupled argument.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<VendorBoolTree> Invoke(System.Tuple<Melronor.Ir.IrEdgeGroup, Microsoft.FSharp.Collections.FSharpList<Melronor.Core.EndpointItem>> tupledArg)
            {
                // Item1 is the edge group and Item2 its endpoint list.
                var a = tupledArg.Item1;
                var b = tupledArg.Item2;
                // Starts as null. TryGetValue overwrites it only when the key is found, and c is
                // used only on that path.
                var c = default(VendorBoolTree);
                // The early return comes before any endpoint is lowered, so a group without a fire
                // tree adds no statements, names or counter steps. Returning null is how F#
                // represents None.
                if (!edgeFireTree.TryGetValue(a.EdgeIndex, out c))
                    return null;
                {
                    // Maps every endpoint through a freshly built EndpointBoolTreeMapper, eagerly
                    // and in list order, then folds the results with OrTreeMerge3 starting from
                    // VBFalse. For endpoints [e1; e2] with trees t1 and t2 this is
                    // OrTreeMerge3(OrTreeMerge3(VBFalse, t1), t2). An empty list leaves d as
                    // VBFalse. The mapper is rebuilt on each call, so it sees this closure's
                    // current field values.
                    var d = Microsoft.FSharp.Collections.ListModule.Fold<VendorBoolTree, VendorBoolTree>(Melronor.Codegen.VendorUserFbIr.OrTreeMerge3.Instance, VendorBoolTree.VBFalse, Microsoft.FSharp.Collections.ListModule.Map<Melronor.Core.EndpointItem, VendorBoolTree>(new Melronor.Codegen.VendorUserFbIr.EndpointBoolTreeMapper(policy, enforceVendorNumericProfile, ControlIr, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, wTokenRoot, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, tokSnapSym, effSinkRoot), b));
                    // Builds the list [started atom; rewritten fire tree; d] and ANDs it from
                    // VBTrue, giving vbAnd(vbAnd(vbAnd(VBTrue, started), rewritten), d). By this
                    // point endpoint lowering has already run. ResolveStartedAtom is then
                    // evaluated before RewriteTokenAtoms. With no endpoints, the last conjunct is
                    // VBFalse.
                    return Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>.Some(Microsoft.FSharp.Collections.ListModule.Fold<VendorBoolTree, VendorBoolTree>(BoolTreeAndCombiner6.Instance, VendorBoolTree.VBTrue, Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(Melronor.Codegen.VendorUserFbIr.ResolveStartedAtom(wStarted, orderIndex, preStartSym, uIdx, PathKey), Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(Melronor.Codegen.VendorUserFbIr.RewriteTokenAtoms(orderIndex, hasTokSymLookup, uIdx, c), Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(d, Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Empty)))));
                }
            }
        }
        internal sealed partial class WorkBoolTreeBuilder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>>
        {
            /// <summary>
            /// A function from a string to an optional tree. It carries the lowering context plus
            /// per-work data. The fields from policy to edgeMemMap match those of
            /// EdgeGroupTreeBuilder by name and type, and are likewise held by reference.
            /// </summary>
            public VendorSymbolPolicy policy;
            public bool enforceVendorNumericProfile;
            public Melronor.Ir.ControlProjectIr ControlIr;
            public bool isXgiReadable;
            public Melronor.Ir.IoBindingPlanV2 ioPlan;
            public System.Collections.Generic.HashSet<string> usedNames;
            public System.Collections.Generic.List<VendorGlobalSym> globals;
            public System.Collections.Generic.HashSet<string> externalsUsed;
            public System.Collections.Generic.List<VendorNetStmt> mainStmts;
            public Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx;
            public Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx;
            public Microsoft.FSharp.Core.FSharpRef<int> scratchIdx;
            public System.Collections.Generic.Dictionary<string, System.Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName;
            public System.Collections.Generic.Dictionary<string, string> tokMeasByName;
            public System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields;
            public System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym;
            public System.Collections.Generic.Dictionary<string, string> wFinishSnap;
            /// <summary>
            /// The same shape as the wStarted that EdgeGroupTreeBuilder passes to
            /// ResolveStartedAtom.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, string> wStarted;
            /// <summary>
            /// Appears only in this closure; neither the edge-group builder nor the endpoint mapper
            /// has it.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, string> wHasTok;
            public System.Collections.Generic.Dictionary<string, string> wTokenRoot;
            public Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries;
            public Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted;
            public System.Collections.Generic.Dictionary<System.Tuple<bool, string>, System.Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache;
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt;
            public Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView;
            public System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> cmdEffTokByWorkField;
            public System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> effTokByWorkField;
            public Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount;
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Collections.Generic.List<string>>> activeTrapBucketOpt;
            public System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms;
            public System.Collections.Generic.Dictionary<string, string> edgeMemMap;
            /// <summary>
            /// An immutable F# map from a string key to an IrWork.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> workById;
            /// <summary>
            /// An immutable F# set of strings. Membership checks against it never change it.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpSet<string> tokenReachableWorkIds;
            /// <summary>
            /// Maps each key to an F# list of IrEdgeGroup, the same element type that
            /// EdgeGroupTreeBuilder receives as Item1.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrEdgeGroup>> incomingRawByWork;
            /// <summary>
            /// Maps a string to a bool flag.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, bool> hasCmdOrCallByWork;
            /// <summary>
            /// Maps a string to an F# list of strings.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, Microsoft.FSharp.Collections.FSharpList<string>> sourceResetTargetsByWork;
            /// <summary>
            /// A cell holding an immutable set of ints. To change the set, a new one is stored in
            /// the cell, and every holder of the same cell then sees it.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<int>> arbEdgeSet;
            /// <summary>
            /// The same Dictionary&lt;int, VendorBoolTree&gt; shape as EdgeGroupTreeBuilder's
            /// edgeFireTree, keyed by an integer edge index.
            /// </summary>
            public System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree;
            public System.Collections.Generic.Dictionary<string, string> cmdEntryPinByWork;
            /// <summary>
            /// Holds the same map type that EdgeGroupTreeBuilder passes with uIdx to its atom
            /// helpers.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpMap<string, int> orderIndex;
            public System.Collections.Generic.Dictionary<string, string> preStartSym;
            public System.Collections.Generic.Dictionary<string, string> tokSnapSym;
            /// <summary>
            /// Holds the same string to string-pair map type that EdgeGroupTreeBuilder passes to
            /// RewriteTokenAtoms.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpMap<string, System.Tuple<string, string>> hasTokSymLookup;
            /// <summary>
            /// Set from constructor parameter w. It is the single IrWork this closure is built for.
            /// </summary>
            public Melronor.Ir.IrWork Work;
            /// <summary>
            /// An integer index, held alongside Work.
            /// </summary>
            public int uIdx;
            /// <summary>
            /// A plain string, of the same type as the effSinkRoot that the other two closures
            /// forward.
            /// </summary>
            public string effSinkRoot;
            /// <summary>
            /// ir is stored as ControlIr and w as Work; every other parameter goes to the field of
            /// the same name. Many parameters share types, so their order at the call site must
            /// match this list exactly.
            /// </summary>
            internal WorkBoolTreeBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, System.Collections.Generic.HashSet<string> usedNames, System.Collections.Generic.List<VendorGlobalSym> globals, System.Collections.Generic.HashSet<string> externalsUsed, System.Collections.Generic.List<VendorNetStmt> mainStmts, Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, System.Collections.Generic.Dictionary<string, System.Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, System.Collections.Generic.Dictionary<string, string> tokMeasByName, System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, System.Collections.Generic.Dictionary<string, string> wFinishSnap, System.Collections.Generic.Dictionary<string, string> wStarted, System.Collections.Generic.Dictionary<string, string> wHasTok, System.Collections.Generic.Dictionary<string, string> wTokenRoot, Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, System.Collections.Generic.Dictionary<System.Tuple<bool, string>, System.Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> cmdEffTokByWorkField, System.Collections.Generic.Dictionary<System.Tuple<string, string>, string> effTokByWorkField, Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Collections.Generic.List<string>>> activeTrapBucketOpt, System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms, System.Collections.Generic.Dictionary<string, string> edgeMemMap, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> workById, Microsoft.FSharp.Collections.FSharpSet<string> tokenReachableWorkIds, System.Collections.Generic.Dictionary<string, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrEdgeGroup>> incomingRawByWork, System.Collections.Generic.Dictionary<string, bool> hasCmdOrCallByWork, System.Collections.Generic.Dictionary<string, Microsoft.FSharp.Collections.FSharpList<string>> sourceResetTargetsByWork, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Collections.FSharpSet<int>> arbEdgeSet, System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree, System.Collections.Generic.Dictionary<string, string> cmdEntryPinByWork, Microsoft.FSharp.Collections.FSharpMap<string, int> orderIndex, System.Collections.Generic.Dictionary<string, string> preStartSym, System.Collections.Generic.Dictionary<string, string> tokSnapSym, Microsoft.FSharp.Collections.FSharpMap<string, System.Tuple<string, string>> hasTokSymLookup, Melronor.Ir.IrWork w, int uIdx, string effSinkRoot)
            {
                this.policy = policy;
                this.enforceVendorNumericProfile = enforceVendorNumericProfile;
                this.ControlIr = ir;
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
                this.wStarted = wStarted;
                this.wHasTok = wHasTok;
                this.wTokenRoot = wTokenRoot;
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
                this.workById = workById;
                this.tokenReachableWorkIds = tokenReachableWorkIds;
                this.incomingRawByWork = incomingRawByWork;
                this.hasCmdOrCallByWork = hasCmdOrCallByWork;
                this.sourceResetTargetsByWork = sourceResetTargetsByWork;
                this.arbEdgeSet = arbEdgeSet;
                this.edgeFireTree = edgeFireTree;
                this.cmdEntryPinByWork = cmdEntryPinByWork;
                this.orderIndex = orderIndex;
                this.preStartSym = preStartSym;
                this.tokSnapSym = tokSnapSym;
                this.hasTokSymLookup = hasTokSymLookup;
                this.Work = w;
                this.uIdx = uIdx;
                this.effSinkRoot = effSinkRoot;
            }
        }
    }
}
