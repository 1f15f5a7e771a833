/*
 * Supplies the F# function objects that CodegenEngine uses to summarise zone mutexes, match works
 * against zones and peers, filter edge groups and format output lines. ZoneMutexTupleSelector
 * turns an indexed zone into a tuple of its index, its effective capacity and its member ids.
 * WorkPairMatcher then tests that tuple's member list for a pair of works. The remaining wrapper
 * classes form chains over curried formatters. Each Invoke applies one argument to Inner and wraps
 * the partial result in the next, smaller wrapper, until the last int or string argument yields
 * the finished string.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen {
public static partial class CodegenEngine {

    internal sealed partial class ZoneMutexTupleSelector : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, IrZoneMutex, Tuple<int, int, FSharpList<string>>> {
      /// <summary>
      /// Read by the filter lambda each time Invoke runs, not copied when the closure is built, so
      /// assigning this public field later changes which member ids survive later calls.
      /// </summary>
      public FSharpMap<string, IrWork> worksById;

      internal ZoneMutexTupleSelector(FSharpMap<string, IrWork> worksById)
      {
        this.worksById = worksById;
      }

        /// <summary>
        /// Takes the zone's index and the zone itself as two arguments of one optimized closure
        /// call. It returns the index unchanged, the capacity clamped to at least 1, and the
        /// de-duplicated members that name a known work. Example: capacity 0 and members
        /// ["a","b","a","x"] with only "a" and "b" in worksById gives (zi, 1, ["a","b"]).
        /// </summary>
        public override Tuple<int, int, FSharpList<string>> Invoke(int zi, IrZoneMutex zone) {
            // Distinct runs before Filter and keeps the first occurrence of each id in its
            // original order. Ids missing from worksById are dropped silently, so the list can end
            // up empty without any error.
            return new Tuple<int, int, FSharpList<string>>(zi, Math.Max(1, zone.Capacity), ListModule.Filter<string>(FSharpFunc<string, bool>.FromConverter(id => worksById.ContainsKey(id)), ListModule.Distinct<string>(zone.Members)));
        }
    }

    /// <summary>
    /// Predicate that picks out works whose Id equals the Id of the captured Work.
    /// </summary>
    [Serializable]
    internal sealed class PassivePeerMatcher : FSharpFunc<IrWork, bool> {
        public IrWork Work;

        internal PassivePeerMatcher(IrWork work) {
            this.Work = work;
        }

        public override bool Invoke(IrWork p) {
            // string.Equals on two strings compares ordinally and treats two null ids as equal, so
            // two works with a null Id match each other.
            return string.Equals(p.Id, Work.Id);
        }
    }

    /// <summary>
    /// Predicate over the tuples built by ZoneMutexTupleSelector. It looks only at the member list
    /// in Item3 and ignores the index and capacity.
    /// </summary>
    [Serializable]
    internal sealed class WorkPairMatcher : FSharpFunc<Tuple<int, int, FSharpList<string>>, bool> {
        public IrWork FirstWork;
        public IrWork SecondWork;

        internal WorkPairMatcher(IrWork firstWork, IrWork secondWork) {
            this.FirstWork = firstWork;
            this.SecondWork = secondWork;
        }

        /// <summary>
        /// Returns true only when both checks succeed against the same member list. The first check
        /// runs on FirstWork's Id and the second on SecondWork's Id.
        /// </summary>
        public override bool Invoke(Tuple<int, int, FSharpList<string>> tupledArg) {
            FSharpList<string> members = tupledArg.Item3;
            string firstId = FirstWork.Id;
            // If the first check fails, SecondWork's Id is never read and the result is false.
            if (CodegenEngine.ContainsMutexPeer<string>(firstId, firstId, members)) {
                string secondId = SecondWork.Id;
                return CodegenEngine.ContainsResourceId<string>(secondId, secondId, members);
            }
            return false;
        }
    }

    /// <summary>
    /// Last link of the CounterLineFormatter chain: the final int argument is passed to Inner,
    /// which produces the formatted string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringThunk : FSharpFunc<int, string> {
        public FSharpFunc<int, string> Inner;

        internal IntToStringThunk(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }

        public override string Invoke(int arg40) {
            return Inner.Invoke(arg40);
        }
    }

    /// <summary>
    /// Third link of the CounterLineFormatter chain. It applies the first int and hands the
    /// remaining one-int function to IntToStringThunk.
    /// </summary>
    [Serializable]
    internal sealed class IntToIntStringThunk : FSharpFunc<int, FSharpFunc<int, string>> {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal IntToIntStringThunk(FSharpFunc<int, FSharpFunc<int, string>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg30) {
            FSharpFunc<int, string> next = Inner.Invoke(arg30);
            return new IntToStringThunk(next);
        }
    }

    /// <summary>
    /// Second link of the CounterLineFormatter chain. It applies the second string and wraps what
    /// is left, which takes two ints.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntStringThunk : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        internal StringToIntStringThunk(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg20) {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg20);
            return new IntToIntStringThunk(next);
        }
    }

    /// <summary>
    /// Entry point of a four-argument chain: string, string, int, int to string. Each call applies
    /// one argument and returns the next wrapper, and Inner does the formatting only when the
    /// fourth argument arrives.
    /// </summary>
    [Serializable]
    internal sealed class CounterLineFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        internal CounterLineFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg10) {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> next = Inner.Invoke(arg10);
            return new StringToIntStringThunk(next);
        }
    }

    /// <summary>
    /// Last link of the ActivationLineFormatter chain. It receives the final int and returns the
    /// string built by Inner.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringBridge : FSharpFunc<int, string> {
        public FSharpFunc<int, string> Inner;

        internal IntToStringBridge(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }

        public override string Invoke(int arg90) {
            return Inner.Invoke(arg90);
        }
    }

    /// <summary>
    /// Applies the first of the two trailing ints in the ActivationLineFormatter chain.
    /// </summary>
    [Serializable]
    internal sealed class IntToIntStringBridge : FSharpFunc<int, FSharpFunc<int, string>> {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal IntToIntStringBridge(FSharpFunc<int, FSharpFunc<int, string>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg80) {
            FSharpFunc<int, string> next = Inner.Invoke(arg80);
            return new IntToStringBridge(next);
        }
    }

    /// <summary>
    /// Applies the seventh and last string argument of the ActivationLineFormatter chain. After
    /// this only the two ints remain.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntStringBridge : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        internal StringToIntStringBridge(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg70) {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg70);
            return new IntToIntStringBridge(next);
        }
    }

    /// <summary>
    /// Applies the sixth string argument of the ActivationLineFormatter chain.
    /// </summary>
    [Serializable]
    internal sealed class StringStringToIntStringBridge : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        internal StringStringToIntStringBridge(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg60) {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> next = Inner.Invoke(arg60);
            return new StringToIntStringBridge(next);
        }
    }

    /// <summary>
    /// Applies the fifth string argument of the ActivationLineFormatter chain.
    /// </summary>
    [Serializable]
    internal sealed class ThreeStringCurryBridge : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

        internal ThreeStringCurryBridge(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(string arg50) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> next = Inner.Invoke(arg50);
            return new StringStringToIntStringBridge(next);
        }
    }

    /// <summary>
    /// Applies the fourth string argument of the ActivationLineFormatter chain.
    /// </summary>
    [Serializable]
    internal sealed class FourStringCurryBridge : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> Inner;

        internal FourStringCurryBridge(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> Invoke(string arg40) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> next = Inner.Invoke(arg40);
            return new ThreeStringCurryBridge(next);
        }
    }

    /// <summary>
    /// Applies the third string argument of the ActivationLineFormatter chain.
    /// </summary>
    [Serializable]
    internal sealed class FiveStringCurryBridge : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>> Inner;

        internal FiveStringCurryBridge(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> Invoke(string arg30) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> next = Inner.Invoke(arg30);
            return new FourStringCurryBridge(next);
        }
    }

    /// <summary>
    /// Applies the second string argument of the ActivationLineFormatter chain.
    /// </summary>
    [Serializable]
    internal sealed class SixStringCurryBridge : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> Inner;

        internal SixStringCurryBridge(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>> Invoke(string arg20) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>> next = Inner.Invoke(arg20);
            return new FiveStringCurryBridge(next);
        }
    }

    /// <summary>
    /// Entry point of a nine-argument chain: seven strings, then two ints, returning a string. Each
    /// wrapper holds the partially applied Inner. Wrapping at every step keeps later calls going
    /// through these sealed classes and not through whatever function object Inner returned.
    /// </summary>
    [Serializable]
    internal sealed class ActivationLineFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>> Inner;

        internal ActivationLineFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> Invoke(string arg10) {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>> next = Inner.Invoke(arg10);
            return new SixStringCurryBridge(next);
        }
    }

    /// <summary>
    /// Predicate that keeps edge groups whose IsExplicitReset flag is false and drops the explicit
    /// resets.
    /// </summary>
    [Serializable]
    internal sealed class NonResetEdgeFilter : FSharpFunc<IrEdgeGroup, bool> {
        internal NonResetEdgeFilter() {
        }

        public override bool Invoke(IrEdgeGroup ed) {
            return !ed.IsExplicitReset;
        }

        /// <summary>
        /// The filter holds no state, so this single shared instance serves every caller and no new
        /// object is needed per use.
        /// </summary>
        internal static readonly NonResetEdgeFilter Instance = new NonResetEdgeFilter();
    }

    /// <summary>
    /// Final link of StringPairCurryThunk: applies the second string and returns Inner's result.
    /// </summary>
    [Serializable]
    internal sealed class StringIdentityThunk : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal StringIdentityThunk(FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }

        public override string Invoke(string arg20) {
            return Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Entry point of a two-string chain. It applies the first string and wraps the remaining
    /// one-string function in StringIdentityThunk.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCurryThunk : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairCurryThunk(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10) {
            FSharpFunc<string, string> next = Inner.Invoke(arg10);
            return new StringIdentityThunk(next);
        }
    }

    /// <summary>
    /// Final link of StringTripleCurryBridge: the third string produces the result string.
    /// </summary>
    [Serializable]
    internal sealed class StringIdentityBridge : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal StringIdentityBridge(FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }

        public override string Invoke(string arg40) {
            return Inner.Invoke(arg40);
        }
    }

    /// <summary>
    /// Applies the second of the three strings and hands the rest to StringIdentityBridge.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCurryBridge : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairCurryBridge(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg30) {
            FSharpFunc<string, string> next = Inner.Invoke(arg30);
            return new StringIdentityBridge(next);
        }
    }

    /// <summary>
    /// Entry point of a three-string chain. The first string is applied here, then
    /// StringPairCurryBridge and StringIdentityBridge take one string each, and Inner's result
    /// comes back only after all three arguments.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleCurryBridge : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringTripleCurryBridge(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg20);
            return new StringPairCurryBridge(next);
        }
    }
}

}
