/*
 * Provides the small F# function objects that boolean-expression formatting and wide-tree
 * splitting pass around. Stateless adapters, each with one shared Instance, expose flattenAnd,
 * flattenOr, treeWidth, vbAnd, OrTrees and vbNot as function values for list and fold calls.
 * Stateful ones capture the column and branch limits plus the scratch-allocation and sub-coil
 * emission callbacks, so splitWideBoolTree or a group reduction can run on one tree or group at a
 * time. Group reducers allocate a scratch, emit the OR of a multi-item group into it, and only
 * then return an atom for it. Formatters render trees through stBoolExprWith and (flag, symbol)
 * pairs with an optional "(NOT …)", and curried string adapters apply one argument per Invoke and
 * wrap what remains.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr {
    /// <summary>
    /// Second stage of a curried three-string chain. Applying the second string returns the
    /// one-argument remainder wrapped in BoundStringFunc, so each argument arrives in its own
    /// Invoke call.
    /// </summary>
    internal sealed class StringPairBinder : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        internal StringPairBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }
        /// <summary>
        /// Applies only arg20 to Inner. Nothing runs for the last argument until the returned
        /// wrapper is invoked.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg20) {
            FSharpFunc<string, string> a = Inner.Invoke(arg20);
            return new BoundStringFunc(a);
        }
    }

    /// <summary>
    /// First stage of the chain. FormatSidSuffixFunc(f).Invoke(a) gives StringPairBinder(f a), and
    /// its Invoke(b) gives BoundStringFunc wrapping f a b, which takes the third string.
    /// </summary>
    internal sealed class FormatSidSuffixFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> First;
        internal FormatSidSuffixFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> first) {
            First = first;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
            FSharpFunc<string, FSharpFunc<string, string>> a = First.Invoke(arg10);
            return new StringPairBinder(a);
        }
    }

    /// <summary>
    /// String predicate that counts only null or zero length as empty. "" and null give false,
    /// while "x" and " " give true.
    /// </summary>
    internal sealed class NonEmptyFilter : FSharpFunc<string, bool> {
        internal NonEmptyFilter() {
        }
        public override bool Invoke(string p) {
            return !string.IsNullOrEmpty(p);
        }
        /// <summary>
        /// The class holds no state, so one shared object serves every call without a new
        /// allocation.
        /// </summary>
        internal static readonly NonEmptyFilter Instance = new NonEmptyFilter();
    }

    /// <summary>
    /// Last stage of the string-then-int chain built by IntStringBinder. It passes the int straight
    /// to the captured function.
    /// </summary>
    internal sealed class IntStringWrapper : FSharpFunc<int, string> {
        public FSharpFunc<int, string> Inner;
        internal IntStringWrapper(FSharpFunc<int, string> inner) {
            Inner = inner;
        }
        public override string Invoke(int arg20) {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curried string-then-int adapter. Invoke(s) applies s to First and wraps the partial result
    /// in IntStringWrapper, so the int is supplied in a later, separate call.
    /// </summary>
    internal sealed class IntStringBinder : FSharpFunc<string, FSharpFunc<int, string>> {
        public FSharpFunc<string, FSharpFunc<int, string>> First;
        internal IntStringBinder(FSharpFunc<string, FSharpFunc<int, string>> first) {
            First = first;
        }
        public override FSharpFunc<int, string> Invoke(string arg10) {
            FSharpFunc<int, string> a = First.Invoke(arg10);
            return new IntStringWrapper(a);
        }
    }

    /// <summary>
    /// Adapts flattenAnd to a function value from one tree to a list of trees, so it can be passed
    /// wherever such a value is expected.
    /// </summary>
    internal sealed class AndChildFlattener : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> {
        internal AndChildFlattener() {
        }
        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t) {
            return flattenAnd(t);
        }
        internal static readonly AndChildFlattener Instance = new AndChildFlattener();
    }

    /// <summary>
    /// Same adaptation as AndChildFlattener, but for flattenOr.
    /// </summary>
    internal sealed class FlattenOrSelector : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> {
        internal FlattenOrSelector() {
        }
        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t) {
            return flattenOr(t);
        }
        internal static readonly FlattenOrSelector Instance = new FlattenOrSelector();
    }

    /// <summary>
    /// Two-argument max over ints, in the form a fold can call with both arguments at once. (3, 5)
    /// gives 5 and (7, 2) gives 7. When the values are equal, e1 is returned, which is the same
    /// number.
    /// </summary>
    internal sealed class MaxFolder : OptimizedClosures.FSharpFunc<int, int, int> {
        internal MaxFolder() {
        }
        public override int Invoke(int e1, int e2) {
            if (e1 < e2) {
                return e2;
            }
            return e1;
        }
        internal static readonly MaxFolder Instance = new MaxFolder();
    }

    /// <summary>
    /// Adapts treeWidth to a tree-to-int function value. Folding these widths with MaxFolder gives
    /// the largest width among a list of trees.
    /// </summary>
    internal sealed class TreeWidthSelector : FSharpFunc<VendorBoolTree, int> {
        internal TreeWidthSelector() {
        }
        public override int Invoke(VendorBoolTree t) {
            return treeWidth(t);
        }
        internal static readonly TreeWidthSelector Instance = new TreeWidthSelector();
    }

    /// <summary>
    /// Two-argument reducer that joins a pair of trees through vbAnd, so a reduce over a list
    /// combines all items pairwise through it.
    /// </summary>
    internal sealed class AndCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
        internal AndCombiner() {
        }
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
            return vbAnd(a, b);
        }
        internal static readonly AndCombiner Instance = new AndCombiner();
    }

    /// <summary>
    /// OR counterpart of AndCombiner, joining each pair through OrTrees.
    /// </summary>
    internal sealed class OrCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
        internal OrCombiner() {
        }
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
            return OrTrees(a, b);
        }
        internal static readonly OrCombiner Instance = new OrCombiner();
    }

    /// <summary>
    /// Maps one term through vbNot, so a list map negates every term.
    /// </summary>
    internal sealed class NegateAndTerm : FSharpFunc<VendorBoolTree, VendorBoolTree> {
        internal NegateAndTerm() {
        }
        public override VendorBoolTree Invoke(VendorBoolTree _arg1) {
            return vbNot(_arg1);
        }
        internal static readonly NegateAndTerm Instance = new NegateAndTerm();
    }

    /// <summary>
    /// Performs the same vbNot mapping as NegateAndTerm, as a separate shared instance.
    /// </summary>
    internal sealed class NegateOrTerm : FSharpFunc<VendorBoolTree, VendorBoolTree> {
        internal NegateOrTerm() {
        }
        public override VendorBoolTree Invoke(VendorBoolTree _arg1) {
            return vbNot(_arg1);
        }
        internal static readonly NegateOrTerm Instance = new NegateOrTerm();
    }

    /// <summary>
    /// Carries everything splitWideBoolTree needs besides the tree, so it can be applied to one
    /// tree at a time, for example across a list of sub-trees. The four fields are set only by the
    /// constructor here.
    /// </summary>
    internal sealed class SplitWideTreeFunc : FSharpFunc<VendorBoolTree, VendorBoolTree> {
        public int maxCols;
        public int maxBranches;
        public FSharpFunc<Unit, string> allocBoolScratch;
        /// <summary>
        /// Curried callback that takes a tree and then a target name and returns unit, so its only
        /// effect is what it does with that pair.
        /// </summary>
        public FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil;
        internal SplitWideTreeFunc(int maxCols, int maxBranches, FSharpFunc<Unit, string> allocBoolScratch, FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil) {
            this.maxCols = maxCols;
            this.maxBranches = maxBranches;
            this.allocBoolScratch = allocBoolScratch;
            this.emitSubCoil = emitSubCoil;
        }
        /// <summary>
        /// Passes the captured values in a fixed order: maxCols, maxBranches, allocBoolScratch,
        /// emitSubCoil, then the tree.
        /// </summary>
        public override VendorBoolTree Invoke(VendorBoolTree tree) {
            return splitWideBoolTree(maxCols, maxBranches, allocBoolScratch, emitSubCoil, tree);
        }
    }

    /// <summary>
    /// Forwards to flattenOr exactly as FlattenOrSelector does.
    /// </summary>
    internal sealed class FlattenOrSelectorAlt : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> {
        internal FlattenOrSelectorAlt() {
        }
        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t) {
            return flattenOr(t);
        }
        internal static readonly FlattenOrSelectorAlt Instance = new FlattenOrSelectorAlt();
    }

    /// <summary>
    /// Collapses one group of OR branches. A group of exactly one item is returned unchanged. Any
    /// other size is emitted as its own sub-coil and replaced by an atom naming that sub-coil's
    /// scratch.
    /// </summary>
    internal sealed class ChunkSubCoilEmitter : FSharpFunc<FSharpList<VendorBoolTree>, VendorBoolTree> {
        public FSharpFunc<Unit, string> allocBoolScratch;
        public FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil;
        internal ChunkSubCoilEmitter(FSharpFunc<Unit, string> allocBoolScratch, FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil) {
            this.allocBoolScratch = allocBoolScratch;
            this.emitSubCoil = emitSubCoil;
        }
        /// <summary>
        /// For [a; b; c], allocBoolScratch yields a name s, emitSubCoil receives VBOr [a; b; c] and
        /// s, and the result is VBAtom(true, s). For [a] the result is a, and no scratch is used. A
        /// group with no items also takes the scratch path and emits an OR of no branches.
        /// </summary>
        public override VendorBoolTree Invoke(FSharpList<VendorBoolTree> grp) {
            if (grp.Length == 1) {
                return grp[0];
            }
            // null is the runtime form of the F# unit value. The scratch is allocated first so the
            // sub-coil has a target name.
            string a = allocBoolScratch.Invoke(null);
            // InvokeFast applies both curried arguments in one call. Emission happens before the
            // atom is returned, so by the time the caller uses the atom, its scratch has already
            // been handed to emitSubCoil.
            FSharpFunc<VendorBoolTree, string>.InvokeFast<Unit>(emitSubCoil, VendorBoolTree.NewVBOr(grp), a);
            // The atom carries flag true and the scratch name. It stands in for the whole group in
            // the caller's tree.
            return VendorBoolTree.NewVBAtom(true, a);
        }
    }

    /// <summary>
    /// Reduces a group exactly as ChunkSubCoilEmitter does. A single item passes through; otherwise
    /// a scratch is allocated, the OR of the group is emitted into it, and an atom for that scratch
    /// is returned.
    /// </summary>
    internal sealed class BranchChunkReducer : FSharpFunc<FSharpList<VendorBoolTree>, VendorBoolTree> {
        public FSharpFunc<Unit, string> allocBoolScratch;
        public FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil;
        internal BranchChunkReducer(FSharpFunc<Unit, string> allocBoolScratch, FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil) {
            this.allocBoolScratch = allocBoolScratch;
            this.emitSubCoil = emitSubCoil;
        }
        public override VendorBoolTree Invoke(FSharpList<VendorBoolTree> grp) {
            if (grp.Length == 1) {
                return grp[0];
            }
            string a = allocBoolScratch.Invoke(null);
            FSharpFunc<VendorBoolTree, string>.InvokeFast<Unit>(emitSubCoil, VendorBoolTree.NewVBOr(grp), a);
            return VendorBoolTree.NewVBAtom(true, a);
        }
    }

    /// <summary>
    /// Forwards to splitWideBoolTree exactly as SplitWideTreeFunc does, using its own captured
    /// limits and callbacks.
    /// </summary>
    internal sealed class SplitWideTreeFuncAlt : FSharpFunc<VendorBoolTree, VendorBoolTree> {
        public int maxCols;
        public int maxBranches;
        public FSharpFunc<Unit, string> allocBoolScratch;
        public FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil;
        internal SplitWideTreeFuncAlt(int maxCols, int maxBranches, FSharpFunc<Unit, string> allocBoolScratch, FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil) {
            this.maxCols = maxCols;
            this.maxBranches = maxBranches;
            this.allocBoolScratch = allocBoolScratch;
            this.emitSubCoil = emitSubCoil;
        }
        public override VendorBoolTree Invoke(VendorBoolTree tree) {
            return splitWideBoolTree(maxCols, maxBranches, allocBoolScratch, emitSubCoil, tree);
        }
    }

    /// <summary>
    /// Adapts flattenAnd to a tree-to-list function value with a shared instance.
    /// </summary>
    internal sealed class AndItemsFlattener : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> {
        internal AndItemsFlattener() {
        }
        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t) {
            return flattenAnd(t);
        }
        internal static readonly AndItemsFlattener Instance = new AndItemsFlattener();
    }

    /// <summary>
    /// Performs the same flattenAnd adaptation as AndItemsFlattener.
    /// </summary>
    internal sealed class AndTermFlattener : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> {
        internal AndTermFlattener() {
        }
        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t) {
            return flattenAnd(t);
        }
        internal static readonly AndTermFlattener Instance = new AndTermFlattener();
    }

    /// <summary>
    /// Renders one tree through stBoolExprWith using the captured symbol Formatter. This gives a
    /// tree-to-string function that can be mapped over flattened terms.
    /// </summary>
    internal sealed class AndTermFormatter : FSharpFunc<VendorBoolTree, string> {
        public FSharpFunc<string, string> Formatter;
        internal AndTermFormatter(FSharpFunc<string, string> formatter) {
            Formatter = formatter;
        }
        public override string Invoke(VendorBoolTree tree) {
            return stBoolExprWith(Formatter, tree);
        }
    }

    /// <summary>
    /// Performs the same flattenOr adaptation as FlattenOrSelector.
    /// </summary>
    internal sealed class FlattenOrSelectorSecond : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> {
        internal FlattenOrSelectorSecond() {
        }
        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t) {
            return flattenOr(t);
        }
        internal static readonly FlattenOrSelectorSecond Instance = new FlattenOrSelectorSecond();
    }

    /// <summary>
    /// Renders a tree exactly as AndTermFormatter does, through stBoolExprWith with the captured
    /// Formatter.
    /// </summary>
    internal sealed class BoolExprFormatterAlt : FSharpFunc<VendorBoolTree, string> {
        public FSharpFunc<string, string> Formatter;
        internal BoolExprFormatterAlt(FSharpFunc<string, string> formatter) {
            Formatter = formatter;
        }
        public override string Invoke(VendorBoolTree tree) {
            return stBoolExprWith(Formatter, tree);
        }
    }

    /// <summary>
    /// Symbol formatter that returns its input unchanged, for callers that need a string-to-string
    /// function but no rewriting.
    /// </summary>
    internal sealed class IdentityStringFunc : FSharpFunc<string, string> {
        internal IdentityStringFunc() {
        }
        public override string Invoke(string x) {
            return x;
        }
        internal static readonly IdentityStringFunc Instance = new IdentityStringFunc();
    }

    /// <summary>
    /// Renders a (flag, symbol) pair. A true flag gives the formatted symbol; a false flag wraps it
    /// in NOT.
    /// </summary>
    internal sealed class ConditionFormatter : FSharpFunc<Tuple<bool, string>, string> {
        public FSharpFunc<string, string> Formatter;
        internal ConditionFormatter(FSharpFunc<string, string> formatter) {
            Formatter = formatter;
        }
        public override string Invoke(Tuple<bool, string> tupledArg) {
            bool a = tupledArg.Item1;
            string b = tupledArg.Item2;
            // If formatSymbol maps "X1" to "Y", then (true, "X1") gives "Y" and (false, "X1")
            // gives "(NOT Y)". The parentheses keep the negation bound to this operand when it is
            // joined with others.
            if (a) {
                return formatSymbol(Formatter, b);
            }
            return string.Concat("(NOT ", formatSymbol(Formatter, b), ")");
        }
    }

    /// <summary>
    /// Final stage of the CoilAssignFormatter chain. It applies the second string to the captured
    /// function.
    /// </summary>
    internal sealed class StringForwarder : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;
        internal StringForwarder(FSharpFunc<string, string> inner) {
            Inner = inner;
        }
        public override string Invoke(string arg20) {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Two-string curried adapter. Invoke(a) applies a to First and wraps the remaining function in
    /// StringForwarder, which later receives the second string.
    /// </summary>
    internal sealed class CoilAssignFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> First;
        internal CoilAssignFormatter(FSharpFunc<string, FSharpFunc<string, string>> first) {
            First = first;
        }
        public override FSharpFunc<string, string> Invoke(string arg10) {
            FSharpFunc<string, string> a = First.Invoke(arg10);
            return new StringForwarder(a);
        }
    }

    /// <summary>
    /// Final stage of the SimpleAssignFormatter chain. It passes the second string through to the
    /// captured function.
    /// </summary>
    internal sealed class StringPassThrough : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;
        internal StringPassThrough(FSharpFunc<string, string> inner) {
            Inner = inner;
        }
        public override string Invoke(string arg20) {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Has the same two-string currying shape as CoilAssignFormatter, but its second stage is
    /// StringPassThrough.
    /// </summary>
    internal sealed class SimpleAssignFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> First;
        internal SimpleAssignFormatter(FSharpFunc<string, FSharpFunc<string, string>> first) {
            First = first;
        }
        public override FSharpFunc<string, string> Invoke(string arg10) {
            FSharpFunc<string, string> a = First.Invoke(arg10);
            return new StringPassThrough(a);
        }
    }

    /// <summary>
    /// Last link of the CoilConditionalFormatter chain. The result string is computed only when
    /// this receives the third argument.
    /// </summary>
    internal sealed class StringDelegateForwarder : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Third;
        internal StringDelegateForwarder(FSharpFunc<string, string> third) {
            Third = third;
        }
        public override string Invoke(string arg30) {
            return Third.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle link of the chain. It applies the second string and wraps the remainder in
    /// StringDelegateForwarder.
    /// </summary>
    internal sealed class StringDelegateBinder : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        internal StringDelegateBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg20) {
            FSharpFunc<string, string> a = Inner.Invoke(arg20);
            return new StringDelegateForwarder(a);
        }
    }

    /// <summary>
    /// Three-string curried adapter. Invoke(a) gives StringDelegateBinder(First a), whose Invoke(b)
    /// gives a forwarder that takes c.
    /// </summary>
    internal sealed class CoilConditionalFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> First;
        internal CoilConditionalFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> first) {
            First = first;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
            FSharpFunc<string, FSharpFunc<string, string>> a = First.Invoke(arg10);
            return new StringDelegateBinder(a);
        }
    }

    /// <summary>
    /// Final stage of the StringThirdBinder chain. It forwards the last string to the captured
    /// function.
    /// </summary>
    internal sealed class StringThirdForwarder : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Third;
        internal StringThirdForwarder(FSharpFunc<string, string> third) {
            Third = third;
        }
        public override string Invoke(string arg30) {
            return Third.Invoke(arg30);
        }
    }

    /// <summary>
    /// Applies one string to Inner and wraps the resulting one-argument function in
    /// StringThirdForwarder.
    /// </summary>
    internal sealed class StringThirdBinder : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        internal StringThirdBinder(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg20) {
            FSharpFunc<string, string> a = Inner.Invoke(arg20);
            return new StringThirdForwarder(a);
        }
    }

    internal sealed partial class CompareOpFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        /// <summary>
        /// Curried three-string function captured at construction, to be applied one argument at a
        /// time.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> First;
        internal CompareOpFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> first) {
            First = first;
        }
    }
}
