/*
 * Turns guard expression text into code-generation output through two deferred closures that hold
 * the caller's symbol tables, caches and ref-cell counters. BoolExprCompiler parses the text and
 * lowers it to a VendorBoolTree through BuildBoolTreePair. GuardLiteralTextFunction parses it and
 * lowers it to expression text through LowerExpression, and falls back to a literal value when no
 * parser accepts it. Both choose a parse order from the project's language version, stop at the
 * first parser that succeeds, and pass the same collection and ref-cell objects they were built
 * with to the lowering routine, not copies. Three small stateless closures wrap vbAnd and atom
 * creation as shared singletons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Diagnostics;
using Melronor.Ir;
using static Melronor.Core.GuardExpressions;
using static Microsoft.FSharp.Core.OptimizedClosures;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        internal sealed partial class BoolExprCompiler : FSharpFunc<Unit, VendorBoolTree>
        {
            /// <summary>
            /// Deferred guard-to-tree compiler: the constructor only stores its arguments, and all
            /// parsing and lowering happen when Invoke is called with unit.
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
            public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;
            public FSharpList<SymRefEntry> allEntries;
            public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
            public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
            public Dictionary<Tuple<string, string>, string> effTokByWorkField;
            public Dictionary<Tuple<string, string>, string> effMeasByWorkField;
            public List<VendorBoolTree> b1ImmediateFaultTerms;
            public Dictionary<string, string> edgeMemMap;
            public FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom;
            /// <summary>
            /// The FSharpRef cells are stored as the same objects the creator passed in. Their
            /// contents are read and written when Invoke runs, not fixed when the closure is built.
            /// </summary>
            public FSharpRef<int> nextHmiBoolIdx;
            public FSharpRef<int> nextHmiWordIdx;
            public FSharpRef<int> scratchIdx;
            public FSharpRef<bool> snap16Emitted;
            public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
            public FSharpRef<bool> useCmdTokenView;
            public FSharpRef<int> totalMathTrapCount;
            public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
            public string scope;
            /// <summary>
            /// Raw guard source. It is parsed again on every Invoke, so invoking the same closure
            /// twice parses it twice and runs BuildBoolTreePair twice against the shared state.
            /// </summary>
            public string exprText;
            [DebuggerNonUserCode]
            internal BoolExprCompiler(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string scope, string exprText)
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
                this.obsValidTreeBySnapSym = obsValidTreeBySnapSym;
                this.allEntries = allEntries;
                this.obsArrCache = obsArrCache;
                this.cmdEffTokByWorkField = cmdEffTokByWorkField;
                this.effTokByWorkField = effTokByWorkField;
                this.effMeasByWorkField = effMeasByWorkField;
                this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
                this.edgeMemMap = edgeMemMap;
                this.resolveTokenMeasAtom = resolveTokenMeasAtom;
                this.nextHmiBoolIdx = nextHmiBoolIdx;
                this.nextHmiWordIdx = nextHmiWordIdx;
                this.scratchIdx = scratchIdx;
                this.snap16Emitted = snap16Emitted;
                this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
                this.useCmdTokenView = useCmdTokenView;
                this.totalMathTrapCount = totalMathTrapCount;
                this.activeTrapBucketOpt = activeTrapBucketOpt;
                this.scope = scope;
                this.exprText = exprText;
            }

            /// <summary>
            /// Compiles the guard expression to a boolean tree by trying the parsers in turn. The
            /// first one that accepts the text is handed to BuildBoolTreePair together with every captured table
            /// and counter. If none accepts it, VendorUserFbUnsupportedException is thrown. Nothing
            /// is added to the shared collections before a parse succeeds.
            /// </summary>
            public override VendorBoolTree Invoke(Unit unitVar0)
            {
                // string.Equals here is an exact, case-sensitive ordinal match, so only the text
                // "ds2/v1" selects the first parse order. Any other version, including a null
                // LanguageVersion, takes the second order.
                bool isDs2V1 = string.Equals(ir.LanguageVersion, "ds2/v1");
                // First attempt. For "ds2/v1" this is parse(true, ...). For any other version it
                // is parse(false, ...).
                FSharpResult<Parsed, Problem> _result = parse(isDs2V1, exprText);
                if (!_result.IsError)
                {
                    // BuildBoolTreePair returns a tuple, and only its first item, the tree,
                    // becomes the result. The second item is dropped.
                    Parsed parsed = _result.ResultValue;
                    // The captured collections and FSharpRef counters are the caller's own
                    // objects, not copies. Anything BuildBoolTreePair allocates, such as HMI indices, scratch
                    // slots or trap counts, is visible to every other closure sharing these refs.
                    return VendorUserFbIr.BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, parsed.Expression).Item1;
                }

                // Second attempt. For "ds2/v1" it runs parse(false, ...), the flag flipped from
                // the first try. For other versions it runs parseExecution instead, and the
                // flipped parse is kept for a third try.
                FSharpResult<Parsed, Problem> _result_execution = isDs2V1 ? parse(!isDs2V1, exprText) : parseExecution(exprText);
                if (!_result_execution.IsError)
                {
                    Parsed parsed = _result_execution.ResultValue;
                    return VendorUserFbIr.BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, parsed.Expression).Item1;
                }

                // The failure from the second attempt is kept only for the "ds2/v1" path.
                // Otherwise the third attempt's failure is reported instead, and this value goes
                // unused.
                Problem projectProblem = _result_execution.ErrorValue;
                // Only non-"ds2/v1" versions get a third attempt. For them the order is
                // parse(false), parseExecution, then parse(true), since !isDs2V1 is true here.
                if (!isDs2V1)
                {
                    FSharpResult<Parsed, Problem> _result_strictDecl = parse(!isDs2V1, exprText);
                    if (!_result_strictDecl.IsError)
                    {
                        Parsed parsed = _result_strictDecl.ResultValue;
                        return VendorUserFbIr.BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, parsed.Expression).Item1;
                    }

                    // Only the last parser's problem reaches the message. The first and second
                    // failures are discarded, so the reported error may not match the parser the
                    // text was closest to.
                    Problem strictProblem = _result_strictDecl.ErrorValue;
                    // The format takes two strings: the expression text and then the problem
                    // message. For text "a AND" the result is "VENDOR_USERFB_GUARD_PARSE_ERROR (a
                    // AND): " followed by the strict parser's message.
                    FSharpFunc<string, FSharpFunc<string, string>> fmt_strict = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("VENDOR_USERFB_GUARD_PARSE_ERROR (%s): %s"));
                    // InvokeFast applies both curried string arguments in one call and yields the
                    // finished message for the exception.
                    throw new VendorUserFbUnsupportedException(FSharpFunc<string, string>.InvokeFast(new CurriedStringFunc1(fmt_strict), exprText, strictProblem.Message));
                }

                // Reached only for "ds2/v1". The reported problem is the one from parse(false,
                // ...), the second and last attempt on that path.
                FSharpFunc<string, FSharpFunc<string, string>> fmt_decl = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("VENDOR_USERFB_GUARD_PARSE_ERROR (%s): %s"));
                throw new VendorUserFbUnsupportedException(FSharpFunc<string, string>.InvokeFast(new CurriedStringFunc2(fmt_decl), exprText, projectProblem.Message));
            }
        }

        /// <summary>
        /// Two-argument closure over vbAnd. Deriving from OptimizedClosures.FSharpFunc lets F#
        /// callers pass both trees in one Invoke instead of going through a curried partial
        /// application.
        /// </summary>
        [Serializable]
        internal sealed class BoolTreeAndFunction : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal BoolTreeAndFunction()
            {
            }

            /// <summary>
            /// Result is exactly vbAnd(a, b), with no reordering of operands.
            /// </summary>
            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.vbAnd(a, b);
            }

            /// <summary>
            /// The closure holds no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly BoolTreeAndFunction AndInstance = new BoolTreeAndFunction();
        }

        /// <summary>
        /// Same behaviour as BoolTreeAndFunction: a two-argument closure that returns vbAnd(a, b).
        /// It is a separate type with its own singleton.
        /// </summary>
        [Serializable]
        internal sealed class BoolTreeAndOptimized : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal BoolTreeAndOptimized()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.vbAnd(a, b);
            }

            /// <summary>
            /// Stateless shared instance, like AndInstance.
            /// </summary>
            internal static readonly BoolTreeAndOptimized AndOptimizedInstance = new BoolTreeAndOptimized();
        }

        /// <summary>
        /// Maps a symbol name to a single-atom tree, for use where an F# function from string to
        /// VendorBoolTree is expected.
        /// </summary>
        [Serializable]
        internal sealed class NameToBoolAtomFunction : FSharpFunc<string, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal NameToBoolAtomFunction()
            {
            }

            /// <summary>
            /// The atom is always built with its first flag set to false, and the name is used as
            /// given without lookup or validation.
            /// </summary>
            public override VendorBoolTree Invoke(string s)
            {
                return VendorBoolTree.NewVBAtom(false, s);
            }

            internal static readonly NameToBoolAtomFunction NameAtomInstance = new NameToBoolAtomFunction();
        }

        /// <summary>
        /// Deferred lowering of guard text to a target-language expression string. Unlike
        /// BoolExprCompiler it never throws for unparsable text. It falls back to reading the text
        /// as a literal of targetKind and finally to "0".
        /// </summary>
        [Serializable]
        internal sealed class GuardLiteralTextFunction : FSharpFunc<Unit, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public VendorSymbolPolicy policy;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool enforceVendorNumericProfile;

            /// <summary>
            /// Read at Invoke time only for LanguageVersion, which sets the parse order. It is also
            /// passed through to LowerExpression.
            /// </summary>
            public ControlProjectIr ir;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool isXgiReadable;

            /// <summary>
            /// Besides being passed to LowerExpression, its string table maps string literals to
            /// numeric ids in the literal fallback.
            /// </summary>
            public IoBindingPlanV2 ioPlan;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HashSet<string> usedNames;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<VendorGlobalSym> globals;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HashSet<string> externalsUsed;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<VendorNetStmt> mainStmts;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, string> tokMeasByName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HashSet<string> notApplicableOrUnmeasuredFields;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, string> tokValSymToMeasSym;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, string> wFinishSnap;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpList<SymRefEntry> allEntries;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<Tuple<string, string>, string> effTokByWorkField;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<VendorBoolTree> b1ImmediateFaultTerms;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<string, string> edgeMemMap;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiBoolIdx;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> nextHmiWordIdx;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> scratchIdx;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<bool> snap16Emitted;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<bool> useCmdTokenView;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> totalMathTrapCount;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;

            public string scope;

            /// <summary>
            /// Used only by the literal fallback, to decide how the raw text is read as a scalar.
            /// The parse attempts ignore it.
            /// </summary>
            public ScalarKind targetKind;

            public string exprText;

            /// <summary>
            /// Takes three fewer tables than BoolExprCompiler: obsValidTreeBySnapSym,
            /// effMeasByWorkField and resolveTokenMeasAtom are absent, matching the arguments
            /// LowerExpression receives. It adds targetKind.
            /// </summary>
            [DebuggerNonUserCode]
            internal GuardLiteralTextFunction(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string scope, ScalarKind targetKind, string exprText)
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
                this.scope = scope;
                this.targetKind = targetKind;
                this.exprText = exprText;
            }

            /// <summary>
            /// Returns the first successful lowering, otherwise a literal rendering, otherwise "0".
            /// Each call parses and lowers afresh, so repeated calls repeat any effects
            /// LowerExpression has on the shared tables and counters.
            /// </summary>
            public override string Invoke(Unit unitVar0)
            {
                // Same exact ordinal test as BoolExprCompiler, so both closures agree on the parse
                // order for a given project.
                bool isDs2V1 = string.Equals(ir.LanguageVersion, "ds2/v1");
                FSharpResult<Parsed, Problem> _result = parse(isDs2V1, exprText);
                if (!_result.IsError)
                {
                    Parsed parsed = _result.ResultValue;
                    // LowerExpression returns a tuple; only its first item, the expression text,
                    // is returned.
                    return VendorUserFbIr.LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, parsed.Expression).Item1;
                }

                // Second attempt: for "ds2/v1" the flipped-flag parse, otherwise parseExecution.
                FSharpResult<Parsed, Problem> _result_execution = isDs2V1 ? parse(!isDs2V1, exprText) : parseExecution(exprText);
                if (!_result_execution.IsError)
                {
                    Parsed parsed = _result_execution.ResultValue;
                    return VendorUserFbIr.LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, parsed.Expression).Item1;
                }

                // For "ds2/v1" the flipped parse has already run, so an error result is built
                // directly and no third parse happens. For other versions this is parse(true,
                // ...), giving the same three-step order as BoolExprCompiler.
                FSharpResult<Parsed, Problem> _result_strictDecl = isDs2V1 ? FSharpResult<Parsed, Problem>.NewError(new Problem(ProblemKind.Syntax, new Token("EOF", "", 1, 1, 1, 1), "")) : parse(!isDs2V1, exprText);
                if (!_result_strictDecl.IsError)
                {
                    Parsed parsed = _result_strictDecl.ResultValue;
                    return VendorUserFbIr.LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, parsed.Expression).Item1;
                }

                // Reached only when every parse failed, and the parse problems are dropped without
                // being reported. The raw text is now read as a literal of targetKind.
                FSharpOption<ScalarValue> scalar = IoBindingBuilderV2.tryParseScalarLiteral(targetKind, exprText);
                // An F# option value of None is represented as null, so this test separates
                // "parsed as a literal" from "not a literal".
                if (scalar != null)
                {
                    FSharpOption<ScalarValue> v = scalar;
                    // Booleans render as the upper-case keywords, so a literal parsed as true
                    // yields "TRUE" and one parsed as false yields "FALSE".
                    if (v.Value.IsBooleanValue)
                    {
                        bool flag = ((ScalarValue.BooleanValue)(object)v.Value).Item;
                        if (flag)
                        {
                            return "TRUE";
                        }

                        return "FALSE";
                    }

                    if (v.Value.IsIntegerValue)
                    {
                        int n = ((ScalarValue.IntegerValue)(object)v.Value).Item;
                        // Invariant culture keeps the digits and minus sign independent of the
                        // machine's locale. For example, an integer -12 always renders as "-12".
                        return n.ToString(CultureInfo.InvariantCulture);
                    }

                    if (v.Value.IsRealValue)
                    {
                        // Real literals are single-precision floats, and their text form is left
                        // to FormatRealLiteral rather than a plain ToString.
                        float r = ((ScalarValue.RealValue)(object)v.Value).Item;
                        return VendorUserFbIr.FormatRealLiteral(r);
                    }

                    if (v.Value.IsStringValue)
                    {
                        string s = ((ScalarValue.StringValue)(object)v.Value).Item;
                        // String literals are not emitted as text. They are replaced by their id
                        // from the I/O plan's string table, looked up by the exact literal.
                        FSharpOption<int> id = MapModule.TryFind(s, ioPlan.StringTable.LiteralToId);
                        // A string missing from LiteralToId becomes id 0. For example, a literal
                        // absent from the table renders as "0", the same text as an integer zero.
                        int num = ((id == null) ? 0 : id.Value);
                        return num.ToString(CultureInfo.InvariantCulture);
                    }
                }

                // Fallback when the text is not a literal of targetKind, or parses to a kind not
                // handled above. Unparsable guard text therefore lowers to "0" instead of raising
                // an error.
                return "0";
            }
        }
    }
}
