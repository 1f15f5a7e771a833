/*
 * Closure classes behind the runtime engine's check on heterogeneous transfer joins, plus small
 * helpers for building per-work token state. JoinFieldViolationFinder takes one scalar field and
 * keeps only the source pairs its filter accepts. If those pairs span two or more root values, it
 * rejects the join when a source has no value for the field. Otherwise it compares every source on
 * a different root against the first source, and the first mismatch it finds comes back as an
 * explanatory message. Messages are built by F# printf format functions that take one argument at
 * a time through a chain of curry adapters. The other classes are selectors and initializers that
 * pair a work id with a token map and a string set.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        internal sealed partial class FourStringClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>
        {
            /// <summary>
            /// Applies the first string argument to Body and wraps the remaining function in a
            /// ThreeStringClosure, so the later arguments of the unmeasured-field message are also
            /// taken one at a time; JoinFieldViolationFinder calls it through InvokeFast with five
            /// values.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> clo2 = this.Body.Invoke(arg10);
                return new ThreeStringClosure(clo2);
            }
        }


        /// <summary>
        /// Last link of the curry chain that FirstStringCurryStep begins: passes the final int
        /// argument to the wrapped function and returns the finished message string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringAdapter : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal IntToStringAdapter(FSharpFunc<int, string> clo7)
            {
                this.Inner = clo7;
            }

            public override string Invoke(int arg70)
            {
                return this.Inner.Invoke(arg70);
            }
        }


        /// <summary>
        /// Applies one string argument, then wraps the resulting int-to-string function in an
        /// IntToStringAdapter so the last argument still goes through the chain.
        /// </summary>
        [Serializable]
        internal sealed class StringToIntFuncAdapter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            [DebuggerNonUserCode]
            internal StringToIntFuncAdapter(FSharpFunc<string, FSharpFunc<int, string>> clo6)
            {
                this.Inner = clo6;
            }

            public override FSharpFunc<int, string> Invoke(string arg60)
            {
                FSharpFunc<int, string> clo7 = this.Inner.Invoke(arg60);
                return new IntToStringAdapter(clo7);
            }
        }


        /// <summary>
        /// Applies an int argument, such as a first source's root, and hands the rest of the
        /// message to a StringToIntFuncAdapter.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryStep : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            [DebuggerNonUserCode]
            internal IntCurryStep(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> clo5)
            {
                this.Inner = clo5;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int arg50)
            {
                FSharpFunc<string, FSharpFunc<int, string>> clo6 = this.Inner.Invoke(arg50);
                return new StringToIntFuncAdapter(clo6);
            }
        }


        /// <summary>
        /// Applies a string argument and wraps the remaining int, string and int steps in an
        /// IntCurryStep.
        /// </summary>
        [Serializable]
        internal sealed class StringIntCurryStep : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> Inner;

            [DebuggerNonUserCode]
            internal StringIntCurryStep(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> clo4)
            {
                this.Inner = clo4;
            }

            public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg40)
            {
                FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> clo5 = this.Inner.Invoke(arg40);
                return new IntCurryStep(clo5);
            }
        }


        /// <summary>
        /// Third string step of the chain: applies its argument and wraps what is left in a
        /// StringIntCurryStep.
        /// </summary>
        [Serializable]
        internal sealed class ThirdStringCurryStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal ThirdStringCurryStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> clo3)
            {
                this.Inner = clo3;
            }

            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(string arg30)
            {
                FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> clo4 = this.Inner.Invoke(arg30);
                return new StringIntCurryStep(clo4);
            }
        }


        /// <summary>
        /// Second string step of the chain: applies its argument and passes the remaining function
        /// to a ThirdStringCurryStep.
        /// </summary>
        [Serializable]
        internal sealed class SecondStringCurryStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>> Inner;

            [DebuggerNonUserCode]
            internal SecondStringCurryStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>> clo2)
            {
                this.Inner = clo2;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> clo3 = this.Inner.Invoke(arg20);
                return new ThirdStringCurryStep(clo3);
            }
        }


        /// <summary>
        /// Outermost link around the seven-argument conflict message format, whose argument types
        /// are string, string, string, string, int, string, int; each link applies exactly one
        /// argument and wraps the remainder in the next link, so InvokeFast can supply them in any
        /// grouping.
        /// </summary>
        [Serializable]
        internal sealed class FirstStringCurryStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>> Inner;

            [DebuggerNonUserCode]
            internal FirstStringCurryStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>> clo1)
            {
                this.Inner = clo1;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>> clo2 = this.Inner.Invoke(arg10);
                return new SecondStringCurryStep(clo2);
            }
        }


        [Serializable]
        internal sealed class TransferJoinConflictCheck : FSharpFunc<Tuple<string, int>, FSharpOption<string>>
        {
            /// <summary>
            /// Project IR that the encoder needs to turn a field value into the integer that is
            /// compared.
            /// </summary>
            public ControlProjectIr ir;

            /// <summary>
            /// Edge group whose Uid appears in the message.
            /// </summary>
            public IrEdgeGroup ed;

            /// <summary>
            /// Given a work id, returns that work's map of field values; the check looks up key in
            /// it.
            /// </summary>
            public FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf;

            public string reportWid;

            /// <summary>
            /// Scalar field under test; only its Name is used, for the message.
            /// </summary>
            public IrScalarField f;

            /// <summary>
            /// "token." followed by the field name, for example "token.level" for a field named
            /// level, as built by JoinFieldViolationFinder.
            /// </summary>
            public string key;

            public string firstWid;

            public int firstRoot;

            /// <summary>
            /// Encoded value of the first measured source: the single reference that every later
            /// source is compared with.
            /// </summary>
            public int firstVal;

            [DebuggerNonUserCode]
            internal TransferJoinConflictCheck(ControlProjectIr ir, IrEdgeGroup ed, FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf, string reportWid, IrScalarField f, string key, string firstWid, int firstRoot, int firstVal)
            {
                this.ir = ir;
                this.ed = ed;
                this.tfOf = tfOf;
                this.reportWid = reportWid;
                this.f = f;
                this.key = key;
                this.firstWid = firstWid;
                this.firstRoot = firstRoot;
                this.firstVal = firstVal;
            }

            public override FSharpOption<string> Invoke(Tuple<string, int> tupledArg)
            {
                string wid = tupledArg.Item1;
                int root = tupledArg.Item2;
                // A source is looked up and encoded only when its root differs from the first
                // source's root, so sources sharing the first root are skipped even if their
                // values differ. Example: with firstRoot 0 and firstVal 5, ("b", 0) yields None,
                // ("c", 1) encoding to 5 yields None, and ("c", 1) encoding to 7 yields a message.
                // MapModule.Find throws KeyNotFoundException if the work's map lacks the key.
                if (root != this.firstRoot ? ClosedInitialGuard.encodeScalarForJoinRegister(this.ir, MapModule.Find<string, ScalarValue>(this.key, this.tfOf.Invoke(wid))) != this.firstVal : false)
                {
                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>>, Unit, string, string, Tuple<string, string, string, string, int, string, int>>("Hetero transfer join at '%s' (%s) withheld: common field 'token.%s' differs between '%s' (root %d) and '%s' (root %d)."));
                    // The first five arguments, in format order, are the reporting work id, the
                    // edge uid, the field name, the first work id and its root; the remaining
                    // function still expects the conflicting work id and root.
                    FSharpFunc<string, FSharpFunc<int, string>> rest = FSharpFunc<string, string>.InvokeFast<string, string, int, FSharpFunc<string, FSharpFunc<int, string>>>(new FirstStringCurryStep(format), this.reportWid, this.ed.Uid, this.f.Name, this.firstWid, this.firstRoot);
                    return FSharpOption<string>.Some(FSharpFunc<string, int>.InvokeFast<string>(rest, wid, root));
                }
                // A null FSharpOption is None, which lets TryPick move on to the next source.
                return null;
            }
        }


        /// <summary>
        /// Per scalar field, returns a message explaining why the join is withheld, or None when
        /// the field raises no objection; the caller supplies the candidate sources as (work id,
        /// root) pairs in posSrcs.
        /// </summary>
        [Serializable]
        internal sealed class JoinFieldViolationFinder : FSharpFunc<IrScalarField, FSharpOption<string>>
        {
            public ControlProjectIr ir;

            public IrEdgeGroup ed;

            public FSharpFunc<string, FSharpSet<string>> ownOf;

            public FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf;

            public FSharpList<Tuple<string, int>> posSrcs;

            public string reportWid;

            [DebuggerNonUserCode]
            internal JoinFieldViolationFinder(ControlProjectIr ir, IrEdgeGroup ed, FSharpFunc<string, FSharpSet<string>> ownOf, FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf, FSharpList<Tuple<string, int>> posSrcs, string reportWid)
            {
                this.ir = ir;
                this.ed = ed;
                this.ownOf = ownOf;
                this.tfOf = tfOf;
                this.posSrcs = posSrcs;
                this.reportWid = reportWid;
            }

            public override FSharpOption<string> Invoke(IrScalarField f)
            {
                // This key must match the entries in the maps returned by tfOf, because both
                // lookups below use it.
                string key = string.Concat("token.", f.Name);
                FSharpList<Tuple<string, int>> measured = ListModule.Filter<Tuple<string, int>>(new OwnedScalarFieldFilter(this.ownOf, f), this.posSrcs);
                // Counts how many distinct root values the accepted sources have; duplicates
                // collapse, so three sources on roots 0, 0 and 1 give two.
                FSharpList<int> distinctRoots = ListModule.Distinct<int>(ListModule.Map<Tuple<string, int>, int>(TokenRootIndexSelector.TokenRootIndexSelectorInstance, measured));
                // Fewer than two distinct roots, which includes an empty filtered list, means
                // there is nothing to compare. This early return also guarantees at least two
                // measured entries, so Head and Tail below cannot fail on an empty list.
                if (distinctRoots.Length < 2)
                    return null;
                // The first source the filter matches decides the message, and the conflict
                // comparison is skipped entirely.
                FSharpOption<Tuple<string, int>> bareRoot = ListModule.TryFind<Tuple<string, int>>(new MissingTokenFieldFilter(this.tfOf, key), measured);
                if (bareRoot != null)
                {
                    Tuple<string, int> _ = bareRoot.Value;
                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<string, string, string, string, int>>("Hetero transfer join at '%s' (%s) withheld: field 'token.%s' on '%s' (root %d) is unmeasured."));
                    // Arguments: reporting work id, edge uid, field name, then the work id and
                    // root of the matched source.
                    return FSharpOption<string>.Some(FSharpFunc<string, string>.InvokeFast<string, string, int, string>(new FourStringClosure(format), this.reportWid, this.ed.Uid, f.Name, _.Item1, _.Item2));
                }
                // The first measured source becomes the reference, so list order decides which
                // work a conflict message names first.
                Tuple<string, int> firstSrc = measured.Head;
                string firstWid = firstSrc.Item1;
                int firstRoot = firstSrc.Item2;
                // Encoded once here and stored in the check, so each remaining source costs one
                // lookup and one encode at most.
                int firstVal = ClosedInitialGuard.encodeScalarForJoinRegister(this.ir, MapModule.Find<string, ScalarValue>(key, this.tfOf.Invoke(firstWid)));
                // TryPick stops at the first source for which the check returns Some, so at most
                // one conflict is reported per field.
                return ListModule.TryPick<Tuple<string, int>, string>(new TransferJoinConflictCheck(this.ir, this.ed, this.tfOf, this.reportWid, f, key, firstWid, firstRoot, firstVal), measured.Tail);
            }
        }


        /// <summary>
        /// Two-argument closure returning the larger int; when the values are equal it returns e1,
        /// which is the same value.
        /// </summary>
        [Serializable]
        internal sealed class MaxOfInts : OptimizedClosures.FSharpFunc<int, int, int>
        {
            internal static readonly MaxOfInts Instance = new MaxOfInts();

            [DebuggerNonUserCode]
            internal MaxOfInts()
            {
            }

            public override int Invoke(int e1, int e2)
            {
                if (e1 < e2)
                    return e2;
                else
                    return e1;
            }
        }


        /// <summary>
        /// Projects a (string, int) pair to its int element, for example ("w1", 3) to 3.
        /// </summary>
        [Serializable]
        internal sealed class TokenCountSelector : FSharpFunc<Tuple<string, int>, int>
        {
            internal static readonly TokenCountSelector Instance = new TokenCountSelector();

            [DebuggerNonUserCode]
            internal TokenCountSelector()
            {
            }

            public override int Invoke(Tuple<string, int> tupledArg)
            {
                return tupledArg.Item2;
            }
        }


        /// <summary>
        /// Maps a work to (work id, (token map, string set)): product command works get state
        /// computed from their mapped source, and all others get the shared initial guard token
        /// with an empty set.
        /// </summary>
        [Serializable]
        internal sealed class ProductWorkTokenInitializer : FSharpFunc<IrWork, Tuple<string, Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>>>>
        {
            public ControlProjectIr ir;

            public GuardEnvironment guardEnv;

            public FSharpMap<string, string> productCommandWorks;

            [DebuggerNonUserCode]
            internal ProductWorkTokenInitializer(ControlProjectIr ir, GuardEnvironment guardEnv, FSharpMap<string, string> productCommandWorks)
            {
                this.ir = ir;
                this.guardEnv = guardEnv;
                this.productCommandWorks = productCommandWorks;
            }

            public override Tuple<string, Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>>> Invoke(IrWork w)
            {
                // productCommandWorks is keyed by work id; its value is passed to
                // initProductWorkTokenState as the source.
                FSharpOption<string> sourceOpt = MapModule.TryFind<string, string>(w.Id, this.productCommandWorks);
                if (sourceOpt != null)
                {
                    FSharpOption<string> _ = sourceOpt;
                    string src = _.Value;
                    // Recomputed each time the closure is invoked; the result is not cached here.
                    Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>> tupledArg = RuntimeEngine.initProductWorkTokenState(this.ir, this.guardEnv, src);
                    FSharpMap<string, ScalarValue> guardTokenLive = tupledArg.Item1;
                    FSharpSet<string> guardActOnly = tupledArg.Item2;
                    return new Tuple<string, Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>>>(w.Id, new Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>>(guardTokenLive, guardActOnly));
                }
                // Works with no entry share guardEnv.GuardTokenInitial as their map.
                return new Tuple<string, Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>>>(w.Id, new Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>>(this.guardEnv.GuardTokenInitial, SetModule.Empty<string>()));
            }
        }


        /// <summary>
        /// Two-argument closure in the shape used when mapping over a map keyed by work id: it
        /// ignores the key and keeps the token map from the pair.
        /// </summary>
        [Serializable]
        internal sealed class GuardTokenSelector : OptimizedClosures.FSharpFunc<string, Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>>, FSharpMap<string, ScalarValue>>
        {
            internal static readonly GuardTokenSelector Instance = new GuardTokenSelector();

            [DebuggerNonUserCode]
            internal GuardTokenSelector()
            {
            }

            public override FSharpMap<string, ScalarValue> Invoke(string _arg2, Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>> tupledArg)
            {
                FSharpMap<string, ScalarValue> x = tupledArg.Item1;
                FSharpSet<string> _ = tupledArg.Item2;
                return x;
            }
        }


        /// <summary>
        /// Counterpart of GuardTokenSelector: ignores the key and keeps the string set from the
        /// pair.
        /// </summary>
        [Serializable]
        internal sealed class TokenSetSelector : OptimizedClosures.FSharpFunc<string, Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>>, FSharpSet<string>>
        {
            internal static readonly TokenSetSelector Instance = new TokenSetSelector();

            [DebuggerNonUserCode]
            internal TokenSetSelector()
            {
            }

            public override FSharpSet<string> Invoke(string _arg4, Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>> tupledArg)
            {
                FSharpMap<string, ScalarValue> _ = tupledArg.Item1;
                FSharpSet<string> x = tupledArg.Item2;
                return x;
            }
        }


        /// <summary>
        /// Pairs each work's id with an empty string set, giving every work an entry before any
        /// names are added.
        /// </summary>
        [Serializable]
        internal sealed class EmptyTokenSetFactory : FSharpFunc<IrWork, Tuple<string, FSharpSet<string>>>
        {
            internal static readonly EmptyTokenSetFactory Instance = new EmptyTokenSetFactory();

            [DebuggerNonUserCode]
            internal EmptyTokenSetFactory()
            {
            }

            public override Tuple<string, FSharpSet<string>> Invoke(IrWork w)
            {
                return new Tuple<string, FSharpSet<string>>(w.Id, SetModule.Empty<string>());
            }
        }
    }
}
