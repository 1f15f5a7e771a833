/*
 * Defines F# function objects (FSharpFunc subclasses) that wrap parts of VendorUserFbIr's
 * boolean-tree building so they can be passed around as values. Several stateless two-argument
 * combiners join VendorBoolTree values through OrTrees or vbAnd, and each keeps one shared
 * Instance. A second group takes a ten-value call-site tuple (a work, a call spec, two more works,
 * then six strings) and filters it, turns it into atoms, or picks a symbol and a duration from the
 * call site's resolved ActionPolicy. PidTreeResolver and the policy selectors keep captured tables
 * and hand them to static helpers on every call. HasTokTreeBuilder holds a large set of captured
 * state, including FSharpRef cells whose changes are seen by every holder of the same cell. Where
 * these functions return an option, null is the F# None.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    /// <summary>
    /// Wraps an int-to-string function and passes every call straight to it, so its result for any
    /// index is exactly what the inner function returns for that index.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexLabelFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
        /// <summary>
        /// Target of every Invoke. It must be non-null by the time Invoke runs, because Invoke
        /// dereferences it directly.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexLabelFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2)
        {
            this.InnerFunc = clo2;
        }

        /// <summary>
        /// Pure forwarding: for example, if InnerFunc maps 3 to some label, Invoke(3) returns that
        /// same label, with no caching or change.
        /// </summary>
        public override string Invoke(int arg20)
        {
            return this.InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curried two-index labeler. Applying it to a first index gives a function of the second
    /// index, so f.Invoke(i).Invoke(j) ends up as OuterFunc.Invoke(i).Invoke(j).
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedIndexLabelFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
        /// <summary>
        /// Function of the first index that returns the function of the second index. It must be
        /// non-null before Invoke.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedIndexLabelFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1)
        {
            this.OuterFunc = clo1;
        }

        /// <summary>
        /// OuterFunc runs once for each first index supplied. The function it returns is wrapped,
        /// not called, so the second index is only used when the wrapper itself is invoked.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.OuterFunc.Invoke(arg10);
            // The wrapper only forwards, so the value finally produced for (i, j) is unchanged
            // from what OuterFunc's inner function gives.
            return new global::Melronor.Codegen.VendorUserFbIr.IndexLabelFunc(tupledArg);
        }
    }

    /// <summary>
    /// Stateless combiner that ORs two trees through OrTrees. Deriving from the optimized
    /// two-argument closure base lets a caller pass both trees in one Invoke instead of applying
    /// them one at a time.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolTreeOrOp3 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolTreeOrOp3()
        {
        }

        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::Melronor.Codegen.VendorBoolTree a, global::Melronor.Codegen.VendorBoolTree b)
        {
            // Arguments go to OrTrees in the order received, a first and b second.
            return global::Melronor.Codegen.VendorUserFbIr.OrTrees(a, b);
        }

        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrOp3 Instance = new global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrOp3();
    }

    /// <summary>
    /// Same shape as the OR combiners, but it joins through vbAnd. Argument order is passed through
    /// as given.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolTreeAndOp4 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolTreeAndOp4()
        {
        }

        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::Melronor.Codegen.VendorBoolTree a, global::Melronor.Codegen.VendorBoolTree b)
        {
            return global::Melronor.Codegen.VendorUserFbIr.vbAnd(a, b);
        }

        /// <summary>
        /// Stateless, so the single shared instance can be reused freely.
        /// </summary>
        internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeAndOp4 Instance = new global::Melronor.Codegen.VendorUserFbIr.BoolTreeAndOp4();
    }

    /// <summary>
    /// Resolves a (uIdx, pid) pair to an optional tree by handing three captured lookup tables to
    /// FindJogGrantAtom on each call. The tables are held by reference, so changes made to them
    /// after construction are seen by later calls.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PidTreeResolver : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, string, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.VendorBoolTree>>
    {
        /// <summary>
        /// Dictionary shared by reference with whoever built this resolver. It is passed to
        /// FindJogGrantAtom as its first argument.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<string, string> wJogGrant;

        /// <summary>
        /// Immutable F# map from string to int. A different ordering takes effect only if a new map
        /// is assigned to this field.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpMap<string, int> orderIndex;

        /// <summary>
        /// Second shared dictionary, passed to FindJogGrantAtom as its third argument.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<string, string> preJogGrantSym;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PidTreeResolver(global::System.Collections.Generic.Dictionary<string, string> wJogGrant, global::Microsoft.FSharp.Collections.FSharpMap<string, int> orderIndex, global::System.Collections.Generic.Dictionary<string, string> preJogGrantSym)
        {
            this.wJogGrant = wJogGrant;
            this.orderIndex = orderIndex;
            this.preJogGrantSym = preJogGrantSym;
        }

        /// <summary>
        /// Takes both arguments in one call, as the two-argument closure base allows. A None result
        /// (null at runtime) is returned as is.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.VendorBoolTree> Invoke(int uIdx, string pid)
        {
            // Argument order matters: the tables go first, in the order wJogGrant, orderIndex,
            // preJogGrantSym, followed by uIdx and pid.
            return global::Melronor.Codegen.VendorUserFbIr.FindJogGrantAtom(this.wJogGrant, this.orderIndex, this.preJogGrantSym, uIdx, pid);
        }
    }

    /// <summary>
    /// Another stateless OR combiner. It behaves the same as BoolTreeOrOp3, since both forward to
    /// OrTrees with the same argument order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolTreeOrJoin3 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolTreeOrJoin3()
        {
        }

        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::Melronor.Codegen.VendorBoolTree a, global::Melronor.Codegen.VendorBoolTree b)
        {
            return global::Melronor.Codegen.VendorUserFbIr.OrTrees(a, b);
        }

        internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrJoin3 Instance = new global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrJoin3();
    }

    /// <summary>
    /// Maps one call-site tuple to a two-element list of atoms taken from its sixth and seventh
    /// values, in that order, each built with the atom flag set to true. The other tuple values are
    /// unpacked but do not affect the result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SymbolPairAtomsFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorBoolTree>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SymbolPairAtomsFactory()
        {
        }

        /// <summary>
        /// Reads all ten values. An eight-type Tuple holds only seven items directly, so the last
        /// three come from the nested Rest tuple.
        /// </summary>
        public override global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorBoolTree> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
        {
            global::Melronor.Ir.IrWork workItem = tupledArg.Item1;
            global::Melronor.Ir.IrCallSpec cb = tupledArg.Item2;
            global::Melronor.Ir.IrWork cp = tupledArg.Item3;
            global::Melronor.Ir.IrWork ownerOrParent = tupledArg.Item4;
            string asyncSym = tupledArg.Item5;
            string stickyLatchSym = tupledArg.Item6;
            string pendingSym = tupledArg.Item7;
            string _aggState = tupledArg.Rest.Item1;
            string _aggDone = tupledArg.Rest.Item2;
            string _aggBusy = tupledArg.Rest.Item3;
            // Cons onto Cons onto Empty builds [atom(Item6); atom(Item7)]. For example, Item6 =
            // "L1" and Item7 = "P1" give a list whose head is the L1 atom and whose second element
            // is the P1 atom.
            return global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, stickyLatchSym), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, pendingSym), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty));
        }

        /// <summary>
        /// No captured state, so one instance is shared.
        /// </summary>
        internal static readonly global::Melronor.Codegen.VendorUserFbIr.SymbolPairAtomsFactory Instance = new global::Melronor.Codegen.VendorUserFbIr.SymbolPairAtomsFactory();
    }

    /// <summary>
    /// Predicate over call-site tuples. It is true when the tuple's call spec has a different
    /// CallId from the captured CompareCall, so filtering with it removes every tuple of that same
    /// call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallIdMismatchFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, bool>
    {
        /// <summary>
        /// The reference call spec. It must be non-null, because Invoke reads its CallId.
        /// </summary>
        public global::Melronor.Ir.IrCallSpec CompareCall;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CallIdMismatchFilter(global::Melronor.Ir.IrCallSpec cb)
        {
            this.CompareCall = cb;
        }

        public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
        {
            global::Melronor.Ir.IrWork _ = tupledArg.Item1;
            // Only the call spec is examined. The other nine values are read but do not affect the
            // answer.
            global::Melronor.Ir.IrCallSpec cb2 = tupledArg.Item2;
            global::Melronor.Ir.IrWork _2 = tupledArg.Item3;
            global::Melronor.Ir.IrWork _3 = tupledArg.Item4;
            string _4 = tupledArg.Item5;
            string _5 = tupledArg.Item6;
            string _6 = tupledArg.Item7;
            string _7 = tupledArg.Rest.Item1;
            string _8 = tupledArg.Rest.Item2;
            string _9 = tupledArg.Rest.Item3;
            // Static string.Equals compares ordinally and treats two nulls as equal, so a tuple
            // whose CallId matches CompareCall's gives false and is removed, while "A" against "B"
            // gives true.
            return !string.Equals(cb2.CallId, this.CompareCall.CallId);
        }
    }

    /// <summary>
    /// Stateless AND combiner through vbAnd, with the same argument order as BoolTreeAndOp4.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolTreeAndJoin : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolTreeAndJoin()
        {
        }

        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::Melronor.Codegen.VendorBoolTree a, global::Melronor.Codegen.VendorBoolTree b)
        {
            return global::Melronor.Codegen.VendorUserFbIr.vbAnd(a, b);
        }

        internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeAndJoin Instance = new global::Melronor.Codegen.VendorUserFbIr.BoolTreeAndJoin();
    }

    /// <summary>
    /// Picks latch atoms. When a tuple's call site resolves to the ActionLatch policy, it returns
    /// Some of a true-flag atom on that call's own symbol; any other policy gives None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LatchSymbolSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.VendorBoolTree>>
    {
        /// <summary>
        /// Project IR passed to ResolveCallSitePolicy as its first argument.
        /// </summary>
        public global::Melronor.Ir.ControlProjectIr ir;

        /// <summary>
        /// Work passed as the last argument of ResolveCallSitePolicy, alongside the tuple's own
        /// first work.
        /// </summary>
        public global::Melronor.Ir.IrWork w;

        /// <summary>
        /// Own-symbol table keyed by CallId, shared by reference with the other selectors built
        /// from the same table.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<string, string> ownSymByCallId;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal LatchSymbolSelector(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Ir.IrWork w, global::System.Collections.Generic.Dictionary<string, string> ownSymByCallId)
        {
            this.ir = ir;
            this.w = w;
            this.ownSymByCallId = ownSymByCallId;
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.VendorBoolTree> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
        {
            global::Melronor.Ir.IrWork _ = tupledArg.Item1;
            global::Melronor.Ir.IrCallSpec currentCb = tupledArg.Item2;
            global::Melronor.Ir.IrWork _2 = tupledArg.Item3;
            global::Melronor.Ir.IrWork _3 = tupledArg.Item4;
            string _4 = tupledArg.Item5;
            string _5 = tupledArg.Item6;
            string _6 = tupledArg.Item7;
            string _7 = tupledArg.Rest.Item1;
            string _8 = tupledArg.Rest.Item2;
            string _9 = tupledArg.Rest.Item3;
            // The policy comes from the project IR, the tuple's first work, its call spec and the
            // captured work w. Only the ActionLatch case matches here.
            if (global::Melronor.Codegen.TypedPlcIr.ResolveCallSitePolicy(this.ir, _, currentCb, this.w) is global::Melronor.Core.ActionPolicy.ActionLatch)
            {
                // Indexer lookup: a latch call's CallId must be present in ownSymByCallId, or
                // KeyNotFoundException is thrown.
                return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.VendorBoolTree>.Some(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, this.ownSymByCallId[currentCb.CallId]));
            }
            // null is the F# None, so latch-free call sites add nothing when the results are
            // chosen.
            return null;
        }
    }

    /// <summary>
    /// Stateless OR combiner through OrTrees, with argument order preserved.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolTreeOrMerge3 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolTreeOrMerge3()
        {
        }

        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::Melronor.Codegen.VendorBoolTree a, global::Melronor.Codegen.VendorBoolTree b)
        {
            return global::Melronor.Codegen.VendorUserFbIr.OrTrees(a, b);
        }

        internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrMerge3 Instance = new global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrMerge3();
    }

    /// <summary>
    /// Picks (own symbol, duration) pairs for pulse call sites whose duration is positive. Every
    /// other call site gives None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PulseDurationSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>>>
    {
        public global::Melronor.Ir.ControlProjectIr ir;

        public global::Melronor.Ir.IrWork w;

        /// <summary>
        /// Own-symbol table keyed by CallId. The entry for every qualifying call must be present.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<string, string> ownSymByCallId;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PulseDurationSelector(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Ir.IrWork w, global::System.Collections.Generic.Dictionary<string, string> ownSymByCallId)
        {
            this.ir = ir;
            this.w = w;
            this.ownSymByCallId = ownSymByCallId;
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
        {
            global::Melronor.Ir.IrWork _ = tupledArg.Item1;
            global::Melronor.Ir.IrCallSpec currentCb = tupledArg.Item2;
            global::Melronor.Ir.IrWork _2 = tupledArg.Item3;
            global::Melronor.Ir.IrWork _3 = tupledArg.Item4;
            string _4 = tupledArg.Item5;
            string _5 = tupledArg.Item6;
            string _6 = tupledArg.Item7;
            string _7 = tupledArg.Rest.Item1;
            string _8 = tupledArg.Rest.Item2;
            string _9 = tupledArg.Rest.Item3;
            // Resolves the policy the same way as the latch selector, but matches only the
            // ActionPulse case.
            if (global::Melronor.Codegen.TypedPlcIr.ResolveCallSitePolicy(this.ir, _, currentCb, this.w) is global::Melronor.Core.ActionPolicy.ActionPulse a)
            {
                global::Melronor.Core.ActionPolicy.ActionPulse actionPulse = a;
                // Only strictly positive durations qualify. durationMs 500 gives Some(("sym",
                // 500)), while 0 or a negative value falls through to None.
                if (actionPulse.durationMs > 0)
                {
                    int durationMsSome = actionPulse.durationMs;
                    // The symbol comes from the indexer, so a pulse call with a positive duration
                    // and no CallId entry throws KeyNotFoundException.
                    return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>>.Some(new global::System.Tuple<string, int>(this.ownSymByCallId[currentCb.CallId], durationMsSome));
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Picks (own symbol, duration) pairs for ActionNormal call sites that carry a positive
    /// optional duration.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NormalDurationSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>>>
    {
        public global::Melronor.Ir.ControlProjectIr ir;

        public global::Melronor.Ir.IrWork w;

        /// <summary>
        /// Own-symbol table keyed by CallId, used the same way as in the pulse selector.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<string, string> ownSymByCallId;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NormalDurationSelector(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Ir.IrWork w, global::System.Collections.Generic.Dictionary<string, string> ownSymByCallId)
        {
            this.ir = ir;
            this.w = w;
            this.ownSymByCallId = ownSymByCallId;
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
        {
            global::Melronor.Ir.IrWork _ = tupledArg.Item1;
            global::Melronor.Ir.IrCallSpec currentCb = tupledArg.Item2;
            global::Melronor.Ir.IrWork _2 = tupledArg.Item3;
            global::Melronor.Ir.IrWork _3 = tupledArg.Item4;
            string _4 = tupledArg.Item5;
            string _5 = tupledArg.Item6;
            string _6 = tupledArg.Item7;
            string _7 = tupledArg.Rest.Item1;
            string _8 = tupledArg.Rest.Item2;
            string _9 = tupledArg.Rest.Item3;
            // Only the ActionNormal case matches. Latch and pulse call sites give None here.
            if (global::Melronor.Codegen.TypedPlcIr.ResolveCallSitePolicy(this.ir, _, currentCb, this.w) is global::Melronor.Core.ActionPolicy.ActionNormal n)
            {
                global::Melronor.Core.ActionPolicy.ActionNormal actionNormal = n;
                // durationMsOpt is an F# option, and null is None, so a normal action with no
                // duration gives None without reading Value.
                if (actionNormal.durationMsOpt != null)
                {
                    global::Microsoft.FSharp.Core.FSharpOption<int> durationOpt = actionNormal.durationMsOpt;
                    // A present but non-positive duration also gives None. For example, Some 0
                    // gives None, while Some 250 gives Some((ownSym, 250)).
                    if (durationOpt.Value > 0)
                    {
                        int durationMsSome = durationOpt.Value;
                        // The indexer throws if the CallId has no own-symbol entry, but only for
                        // calls that passed both checks above.
                        return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>>.Some(new global::System.Tuple<string, int>(this.ownSymByCallId[currentCb.CallId], durationMsSome));
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Predicate that keeps call-site tuples whose call spec reports a sensor input. Only the call
    /// spec is passed on.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SensorInputCallFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SensorInputCallFilter()
        {
        }

        public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
        {
            global::Melronor.Ir.IrWork _ = tupledArg.Item1;
            global::Melronor.Ir.IrCallSpec cb = tupledArg.Item2;
            global::Melronor.Ir.IrWork _2 = tupledArg.Item3;
            global::Melronor.Ir.IrWork _3 = tupledArg.Item4;
            string _4 = tupledArg.Item5;
            string _5 = tupledArg.Item6;
            string _6 = tupledArg.Item7;
            string _7 = tupledArg.Rest.Item1;
            string _8 = tupledArg.Rest.Item2;
            string _9 = tupledArg.Rest.Item3;
            // The whole decision belongs to ClosedInitialGuard.callHasSensorInput. The works and
            // symbols in the tuple are not consulted.
            return global::Melronor.Ir.ClosedInitialGuard.callHasSensorInput(cb);
        }

        /// <summary>
        /// Stateless, so one shared instance is used.
        /// </summary>
        internal static readonly global::Melronor.Codegen.VendorUserFbIr.SensorInputCallFilter Instance = new global::Melronor.Codegen.VendorUserFbIr.SensorInputCallFilter();
    }

    /// <summary>
    /// Stateless OR combiner through OrTrees, with the same behavior as the other OR combiners in
    /// this class.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolTreeOrFold2 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolTreeOrFold2()
        {
        }

        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::Melronor.Codegen.VendorBoolTree a, global::Melronor.Codegen.VendorBoolTree b)
        {
            return global::Melronor.Codegen.VendorUserFbIr.OrTrees(a, b);
        }

        internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrFold2 Instance = new global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrFold2();
    }

    /// <summary>
    /// Turns one call-site tuple into a single OR tree of two true-flag atoms, built from the
    /// tuple's seventh and sixth values.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PairOrTreeFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, global::Melronor.Codegen.VendorBoolTree>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PairOrTreeFactory()
        {
        }

        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
        {
            global::Melronor.Ir.IrWork _ = tupledArg.Item1;
            global::Melronor.Ir.IrCallSpec _2 = tupledArg.Item2;
            global::Melronor.Ir.IrWork _3 = tupledArg.Item3;
            global::Melronor.Ir.IrWork _4 = tupledArg.Item4;
            string _5 = tupledArg.Item5;
            string _6 = tupledArg.Item6;
            string _7 = tupledArg.Item7;
            string pendingSym = tupledArg.Rest.Item1;
            string _8 = tupledArg.Rest.Item2;
            string _9 = tupledArg.Rest.Item3;
            // Item7 becomes the left operand of OrTrees and Item6 the right. The value read from
            // Rest.Item1 into pendingSym does not affect the result.
            string dispatchedSym = _7;
            string cmdCloseSym = _6;
            // For example, Item7 = "D" and Item6 = "C" give OrTrees(atom D, atom C), with D on the
            // left.
            return global::Melronor.Codegen.VendorUserFbIr.OrTrees(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, dispatchedSym), global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, cmdCloseSym));
        }

        /// <summary>
        /// No captured state, so one instance is shared.
        /// </summary>
        internal static readonly global::Melronor.Codegen.VendorUserFbIr.PairOrTreeFactory Instance = new global::Melronor.Codegen.VendorUserFbIr.PairOrTreeFactory();
    }

    /// <summary>
    /// Stateless OR combiner through OrTrees, the same as the others.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolTreeOrUnion2 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolTreeOrUnion2()
        {
        }

        public override global::Melronor.Codegen.VendorBoolTree Invoke(global::Melronor.Codegen.VendorBoolTree a, global::Melronor.Codegen.VendorBoolTree b)
        {
            return global::Melronor.Codegen.VendorUserFbIr.OrTrees(a, b);
        }

        internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrUnion2 Instance = new global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrUnion2();
    }

    [global::System.Serializable]
    internal sealed partial class HasTokTreeBuilder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Melronor.Codegen.VendorBoolTree>
    {
        /// <summary>
        /// Captured state for a string-to-tree function. Every field is public and writable, and
        /// reference-typed fields (dictionaries, lists, sets, FSharpRef cells) are shared with
        /// whoever supplied them, so writes made through this object are visible to other holders.
        /// </summary>
        public global::Melronor.Codegen.VendorSymbolPolicy policy;

        /// <summary>
        /// Plain bool copied in at construction. Changing it here affects only this object.
        /// </summary>
        public bool enforceVendorNumericProfile;

        public global::Melronor.Ir.ControlProjectIr ir;

        public bool isXgiReadable;

        public global::Melronor.Ir.IoBindingPlanV2 ioPlan;

        /// <summary>
        /// Shared set. Names added through this object appear in the caller's set too, and a
        /// HashSet ignores duplicate adds.
        /// </summary>
        public global::System.Collections.Generic.HashSet<string> usedNames;

        /// <summary>
        /// Shared list of global symbols. Items appended here extend the same list other holders
        /// see.
        /// </summary>
        public global::System.Collections.Generic.List<global::Melronor.Codegen.VendorGlobalSym> globals;

        public global::System.Collections.Generic.HashSet<string> externalsUsed;

        /// <summary>
        /// Shared list of main statements. Appends keep insertion order.
        /// </summary>
        public global::System.Collections.Generic.List<global::Melronor.Codegen.VendorNetStmt> mainStmts;

        /// <summary>
        /// FSharpRef cell used as a mutable int. Changing its Value changes it for every holder of
        /// the same cell, so all of them draw from one sequence.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx;

        /// <summary>
        /// Second shared counter cell, separate from nextHmiBoolIdx. The two advance independently.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx;

        /// <summary>
        /// Shared counter cell. Its current Value is whatever the last holder left in it.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx;

        public string globalGateSym;

        public string hmiAutoExecPermit;

        public global::System.Collections.Generic.Dictionary<string, string> workSid;

        public global::System.Collections.Generic.Dictionary<string, global::System.Tuple<global::Melronor.Ir.ScalarKind, string>> productFieldsByName;

        public global::System.Collections.Generic.Dictionary<string, string> tokMeasByName;

        public global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields;

        public global::System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym;

        public global::System.Collections.Generic.Dictionary<string, string> wGoingSnap;

        public global::System.Collections.Generic.Dictionary<string, string> wFinishSnap;

        public global::System.Collections.Generic.Dictionary<string, string> wTailSnap;

        public global::System.Collections.Generic.Dictionary<string, string> wFaultHs03;

        public global::System.Collections.Generic.Dictionary<string, string> wHasTok;

        /// <summary>
        /// Immutable F# list. Adding entries means assigning a new list to this field, which other
        /// holders of the old list do not see.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorUserFbIr.SymRefEntry> allEntries;

        /// <summary>
        /// Shared boolean flag cell. Setting Value to true is seen by every holder of the same
        /// cell.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted;

        /// <summary>
        /// Keys are Tuple&lt;bool,string&gt;, which compare by value, so two separately built pairs
        /// with equal parts reach the same cache entry.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, global::Melronor.Ir.ScalarKind>> obsArrCache;

        /// <summary>
        /// An F# option inside a ref cell. A null Value means None, and replacing Value switches
        /// the option for all holders at once.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt;

        /// <summary>
        /// Shared flag cell. Flipping it changes the value every holder reads.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView;

        /// <summary>
        /// Keyed by Tuple&lt;string,string&gt;, which compares by value, so (workId, field) pairs
        /// built separately still match.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField;

        /// <summary>
        /// Same key shape and value-based matching as cmdEffTokByWorkField, but a separate
        /// dictionary.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField;

        /// <summary>
        /// Shared int cell. Changes to it add up across all holders.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount;

        /// <summary>
        /// Ref cell holding an optional list. None (null) and Some of a list are both possible, and
        /// the list inside is itself mutable and shared.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.Collections.Generic.List<string>>> activeTrapBucketOpt;

        public global::System.Collections.Generic.List<global::Melronor.Codegen.VendorBoolTree> b1ImmediateFaultTerms;

        public global::System.Collections.Generic.Dictionary<string, string> edgeMemMap;

        public global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<string>> incomingCallGrants;

        public bool isV2FractalCallKernel;

        /// <summary>
        /// Immutable F# map from id to work. Lookups cannot change it.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> workById;

        /// <summary>
        /// Immutable F# set of strings. Membership can change only by assigning a new set.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpSet<string> originReachableHelperIds;

        /// <summary>
        /// Optional-string ref cell. A null Value is None.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> hmiOrgExecPermitOpt;

        public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> hmiAnyExecPermitOpt;

        public global::System.Collections.Generic.Dictionary<string, global::Melronor.Codegen.VendorBoolTree> whenTreeByWork;

        public global::System.Collections.Generic.Dictionary<string, global::Melronor.Codegen.VendorBoolTree> whileTreeByWork;

        public global::System.Collections.Generic.Dictionary<string, global::Melronor.Codegen.VendorBoolTree> v2WillCompleteB3;

        public global::System.Collections.Generic.HashSet<string> v2HasPosTailByWork;

        public global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrEdgeGroup>> incomingRawByWork;

        public global::System.Collections.Generic.Dictionary<string, bool> hasCmdOrCallByWork;

        public global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpSet<string>> explicitPeersByWork;

        /// <summary>
        /// Keyed by int. Dictionary keys are unique, so storing the same int twice overwrites the
        /// earlier tree.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<int, global::Melronor.Codegen.VendorBoolTree> edgeFireTree;

        public global::System.Collections.Generic.Dictionary<string, global::Melronor.Codegen.VendorBoolTree> startTreeByWork;

        public global::System.Collections.Generic.Dictionary<string, global::Melronor.Codegen.VendorBoolTree> callRearmTreeByWork;

        /// <summary>
        /// Immutable F# set. Replacing it here does not affect other holders of the old set.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpSet<string> nonArbEligTrackedWorkIds;

        public global::System.Collections.Generic.Dictionary<string, string> vfbEligSymByWork;

        public global::System.Collections.Generic.Dictionary<string, string> vfbCandFeasPinByWork;

        /// <summary>
        /// Keyed by Tuple&lt;string,string&gt;, which compares by value, so a pair built from the
        /// same two strings reaches the same cached tree.
        /// </summary>
        public global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, global::Melronor.Codegen.VendorBoolTree> vfbBeatsCache;

        /// <summary>
        /// Same type as PidTreeResolver.orderIndex: an immutable F# map from string to int.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpMap<string, int> orderIndex;

        public global::System.Collections.Generic.Dictionary<string, string> hasTokSnapSym;

        /// <summary>
        /// Plain reference to one work. Reassigning the field is local to this object, though the
        /// work it points to is shared.
        /// </summary>
        public global::Melronor.Ir.IrWork w;

        /// <summary>
        /// Plain int copied in. Unlike the FSharpRef counters, a change to it is seen only through
        /// this object.
        /// </summary>
        public int uIdx;
    }
}
