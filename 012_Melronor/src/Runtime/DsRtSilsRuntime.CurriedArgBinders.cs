/*
 * Feeds curried F# functions their arguments one at a time, and adds two small bool-returning
 * functions and a holder for a map of committed outputs. Each binder keeps the function it was
 * built with in Target. Its Invoke applies one argument to Target at once and wraps the partly
 * applied result in the binder for the next argument. The last link in a chain only forwards its
 * argument to Target and returns the string unchanged. So a chain such as BindLongArg →
 * BindStringPairArg → BindSecondStringArg → BindStringThenBoolArg → BindBoolArg →
 * BoolToStringWrapper takes a long, three strings and two bools, in that order, before a string
 * comes back.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class DsRtSilsRuntime {
    /// <summary>
    /// Second link of the chain that BindFirstStringArg starts: it takes the second string and
    /// passes the remaining string, long and bool parameters to a BoolStringCurry3 built around
    /// what Target returns.
    /// </summary>
    [Serializable]
    internal sealed class BindStringArg : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>>> {
      /// <summary>
      /// Hidden from debugger variable views. The constructor does not check for null, so a null
      /// Target only fails, with a NullReferenceException, when Invoke first runs.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>>> Target;
      [DebuggerNonUserCode]
      internal BindStringArg(FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>>> target) => this.Target = target;
      public override FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>> Invoke(string arg20) {
        // Target is applied now, not when the last argument arrives, so any work Target does for
        // this argument happens at this step and happens again for every call to this Invoke.
        FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>> applied = this.Target.Invoke(arg20);
        return new BoolStringCurry3(applied);
      }
    }

    /// <summary>
    /// Entry of a chain for string, string, string, long and bool. For example,
    /// f.Invoke("a").Invoke("b") calls Target with "a", then calls the function it returned with
    /// "b", and gives back a BoolStringCurry3 around the function left after both strings.
    /// </summary>
    [Serializable]
    internal sealed class BindFirstStringArg : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>>>> Target;
      [DebuggerNonUserCode]
      internal BindFirstStringArg(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>>>> target) => this.Target = target;
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<bool, string>>>> applied = this.Target.Invoke(arg10);
        return new BindStringArg(applied);
      }
    }

    /// <summary>
    /// Last link of the chain that BindLongArg starts: it passes the final bool to Target and
    /// returns Target's string as is.
    /// </summary>
    [Serializable]
    internal sealed class BoolToStringWrapper : FSharpFunc<bool, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<bool, string> Target;
      [DebuggerNonUserCode]
      internal BoolToStringWrapper(FSharpFunc<bool, string> target) => this.Target = target;
      public override string Invoke(bool arg60) => this.Target.Invoke(arg60);
    }

    /// <summary>
    /// Takes the first of the two trailing bools. Invoke(true) followed by Invoke(false) yields
    /// what Target gives for true and then false.
    /// </summary>
    [Serializable]
    internal sealed class BindBoolArg : FSharpFunc<bool, FSharpFunc<bool, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<bool, FSharpFunc<bool, string>> Target;
      [DebuggerNonUserCode]
      internal BindBoolArg(FSharpFunc<bool, FSharpFunc<bool, string>> target) => this.Target = target;
      public override FSharpFunc<bool, string> Invoke(bool arg50) {
        // The function left after this bool needs one more bool, which BoolToStringWrapper
        // supplies.
        FSharpFunc<bool, string> applied = this.Target.Invoke(arg50);
        return new BoolToStringWrapper(applied);
      }
    }

    /// <summary>
    /// Takes the third string of the chain that BindLongArg starts and leaves both bools to
    /// BindBoolArg.
    /// </summary>
    [Serializable]
    internal sealed class BindStringThenBoolArg : FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>> Target;
      [DebuggerNonUserCode]
      internal BindStringThenBoolArg(FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>> target) => this.Target = target;
      public override FSharpFunc<bool, FSharpFunc<bool, string>> Invoke(string arg40) {
        FSharpFunc<bool, FSharpFunc<bool, string>> applied = this.Target.Invoke(arg40);
        return new BindBoolArg(applied);
      }
    }

    /// <summary>
    /// Takes the second string of the chain that BindLongArg starts; the third string goes to
    /// BindStringThenBoolArg.
    /// </summary>
    [Serializable]
    internal sealed class BindSecondStringArg : FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>> Target;
      [DebuggerNonUserCode]
      internal BindSecondStringArg(FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>> target) => this.Target = target;
      public override FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>> Invoke(string arg30) {
        FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>> applied = this.Target.Invoke(arg30);
        return new BindStringThenBoolArg(applied);
      }
    }

    /// <summary>
    /// Takes the first string after the leading long in the chain that BindLongArg starts.
    /// </summary>
    [Serializable]
    internal sealed class BindStringPairArg : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>>> Target;
      [DebuggerNonUserCode]
      internal BindStringPairArg(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>>> target) => this.Target = target;
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>> Invoke(string arg20) {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>> applied = this.Target.Invoke(arg20);
        return new BindSecondStringArg(applied);
      }
    }

    /// <summary>
    /// Entry of a six-argument chain: long, string, string, string, bool, bool, returning a string.
    /// For example, new
    /// BindLongArg(g).Invoke(7).Invoke("a").Invoke("b").Invoke("c").Invoke(true).Invoke(false)
    /// calls g with 7 and then each returned function with "a", "b", "c", true and false, and ends
    /// with g's string. Stopping after fewer than six Invoke calls gives back a function, not a
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class BindLongArg : FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>>>> Target;
      [DebuggerNonUserCode]
      internal BindLongArg(FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>>>> target) => this.Target = target;
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>>> Invoke(long arg10) {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<bool, string>>>>> applied = this.Target.Invoke(arg10);
        return new BindStringPairArg(applied);
      }
    }

    /// <summary>
    /// Maps a (work, slot) pair to the bool the engine holds in that slot. The IrWork part is read
    /// from the tuple but never used, so two calls with different work items and the same slot
    /// agree as long as the engine's slot value has not changed.
    /// </summary>
    [Serializable]
    internal sealed class SlotBoolReader : FSharpFunc<Tuple<Melronor.Ir.IrWork, int>, bool> {
      /// <summary>
      /// The value read reflects the engine's state when Invoke runs, not its state when this
      /// object was built.
      /// </summary>
      public Melronor.Rt.RtHils.RtHilsEngine engine;
      [DebuggerNonUserCode]
      internal SlotBoolReader(Melronor.Rt.RtHils.RtHilsEngine engine) => this.engine = engine;
      /// <summary>
      /// A null tuple throws when Item1 is read, before the engine is reached.
      /// </summary>
      public override bool Invoke(Tuple<Melronor.Ir.IrWork, int> tupledArg) {
        Melronor.Ir.IrWork work = tupledArg.Item1;
        int slot = tupledArg.Item2;
        return this.engine.ReadBoolSlot(slot);
      }
    }

    /// <summary>
    /// Last link of the string-then-long chain that BindStringForLongArg starts: it passes the long
    /// to Target and returns its string.
    /// </summary>
    [Serializable]
    internal sealed class LongToStringWrapper : FSharpFunc<long, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, string> Target;
      [DebuggerNonUserCode]
      internal LongToStringWrapper(FSharpFunc<long, string> target) => this.Target = target;
      public override string Invoke(long arg20) => this.Target.Invoke(arg20);
    }

    /// <summary>
    /// Entry of a two-argument chain for a string and then a long. Invoke("x") applies "x" to
    /// Target at once and returns a function that waits for the long.
    /// </summary>
    [Serializable]
    internal sealed class BindStringForLongArg : FSharpFunc<string, FSharpFunc<long, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<long, string>> Target;
      [DebuggerNonUserCode]
      internal BindStringForLongArg(FSharpFunc<string, FSharpFunc<long, string>> target) => this.Target = target;
      public override FSharpFunc<long, string> Invoke(string arg10) {
        FSharpFunc<long, string> applied = this.Target.Invoke(arg10);
        return new LongToStringWrapper(applied);
      }
    }

    /// <summary>
    /// Last link of the long-then-string chain that BindLongForStringArg starts: it forwards the
    /// string to Target.
    /// </summary>
    [Serializable]
    internal sealed class StringWrapper : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target;
      [DebuggerNonUserCode]
      internal StringWrapper(FSharpFunc<string, string> target) => this.Target = target;
      public override string Invoke(string arg20) => this.Target.Invoke(arg20);
    }

    /// <summary>
    /// Entry of a two-argument chain for a long and then a string. For example,
    /// Invoke(3).Invoke("s") yields what Target gives for 3 and then "s".
    /// </summary>
    [Serializable]
    internal sealed class BindLongForStringArg : FSharpFunc<long, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, string>> Target;
      [DebuggerNonUserCode]
      internal BindLongForStringArg(FSharpFunc<long, FSharpFunc<string, string>> target) => this.Target = target;
      public override FSharpFunc<string, string> Invoke(long arg10) {
        FSharpFunc<string, string> applied = this.Target.Invoke(arg10);
        return new StringWrapper(applied);
      }
    }

    /// <summary>
    /// Last link of the chain that BindStringPairLongArg starts: it takes the long that follows the
    /// two strings.
    /// </summary>
    [Serializable]
    internal sealed class LongWrapper : FSharpFunc<long, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, string> Target;
      [DebuggerNonUserCode]
      internal LongWrapper(FSharpFunc<long, string> target) => this.Target = target;
      public override string Invoke(long arg30) => this.Target.Invoke(arg30);
    }

    /// <summary>
    /// Takes the second string of the chain that BindStringPairLongArg starts and hands the long to
    /// LongWrapper.
    /// </summary>
    [Serializable]
    internal sealed class BindStringLongArg : FSharpFunc<string, FSharpFunc<long, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<long, string>> Target;
      [DebuggerNonUserCode]
      internal BindStringLongArg(FSharpFunc<string, FSharpFunc<long, string>> target) => this.Target = target;
      public override FSharpFunc<long, string> Invoke(string arg20) {
        FSharpFunc<long, string> applied = this.Target.Invoke(arg20);
        return new LongWrapper(applied);
      }
    }

    /// <summary>
    /// Entry of a chain for string, string and long that returns a string. Target sees the first
    /// string as soon as this Invoke runs.
    /// </summary>
    [Serializable]
    internal sealed class BindStringPairLongArg : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>> Target;
      [DebuggerNonUserCode]
      internal BindStringPairLongArg(FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, string>>> target) => this.Target = target;
      public override FSharpFunc<string, FSharpFunc<long, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<long, string>> applied = this.Target.Invoke(arg10);
        return new BindStringLongArg(applied);
      }
    }

    /// <summary>
    /// Last link of the chain that BindLongStringPairArg starts: it forwards the second string to
    /// Target.
    /// </summary>
    [Serializable]
    internal sealed class ThirdStringWrapper : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Target;
      [DebuggerNonUserCode]
      internal ThirdStringWrapper(FSharpFunc<string, string> target) => this.Target = target;
      public override string Invoke(string arg30) => this.Target.Invoke(arg30);
    }

    /// <summary>
    /// Takes the first string after the leading long in the chain that BindLongStringPairArg
    /// starts.
    /// </summary>
    [Serializable]
    internal sealed class BindStringStringArg : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Target;
      [DebuggerNonUserCode]
      internal BindStringStringArg(FSharpFunc<string, FSharpFunc<string, string>> target) => this.Target = target;
      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> applied = this.Target.Invoke(arg20);
        return new ThirdStringWrapper(applied);
      }
    }

    /// <summary>
    /// Entry of a chain for long, string and string that returns a string. Each of the three Invoke
    /// calls applies its argument to Target, or to the function Target returned, at once.
    /// </summary>
    [Serializable]
    internal sealed class BindLongStringPairArg : FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> Target;
      [DebuggerNonUserCode]
      internal BindLongStringPairArg(FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> target) => this.Target = target;
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(long arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> applied = this.Target.Invoke(arg10);
        return new BindStringStringArg(applied);
      }
    }

    /// <summary>
    /// Last link of the chain that BindLongStringIntArg starts: it passes the final bool to Target
    /// and returns Target's string.
    /// </summary>
    [Serializable]
    internal sealed class BoolWrapper : FSharpFunc<bool, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<bool, string> Target;
      [DebuggerNonUserCode]
      internal BoolWrapper(FSharpFunc<bool, string> target) => this.Target = target;
      public override string Invoke(bool arg40) => this.Target.Invoke(arg40);
    }

    /// <summary>
    /// Takes the int of the long, string, int, bool chain and leaves the bool to BoolWrapper.
    /// </summary>
    [Serializable]
    internal sealed class BindIntArg : FSharpFunc<int, FSharpFunc<bool, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<bool, string>> Target;
      [DebuggerNonUserCode]
      internal BindIntArg(FSharpFunc<int, FSharpFunc<bool, string>> target) => this.Target = target;
      public override FSharpFunc<bool, string> Invoke(int arg30) {
        FSharpFunc<bool, string> applied = this.Target.Invoke(arg30);
        return new BoolWrapper(applied);
      }
    }

    /// <summary>
    /// Takes the string that follows the leading long in the chain that BindLongStringIntArg
    /// starts.
    /// </summary>
    [Serializable]
    internal sealed class BindStringIntArg : FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> Target;
      [DebuggerNonUserCode]
      internal BindStringIntArg(FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> target) => this.Target = target;
      public override FSharpFunc<int, FSharpFunc<bool, string>> Invoke(string arg20) {
        FSharpFunc<int, FSharpFunc<bool, string>> applied = this.Target.Invoke(arg20);
        return new BindIntArg(applied);
      }
    }

    /// <summary>
    /// Entry of a chain for long, string, int and bool that returns a string. For example,
    /// Invoke(1).Invoke("p").Invoke(2).Invoke(false) applies the four values in that order.
    /// </summary>
    [Serializable]
    internal sealed class BindLongStringIntArg : FSharpFunc<long, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>> Target;
      [DebuggerNonUserCode]
      internal BindLongStringIntArg(FSharpFunc<long, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>> target) => this.Target = target;
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> Invoke(long arg10) {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> applied = this.Target.Invoke(arg10);
        return new BindStringIntArg(applied);
      }
    }

    /// <summary>
    /// A predicate that is true only for ports whose Direction equals ActuatorInput; every other
    /// direction gives false.
    /// </summary>
    [Serializable]
    internal sealed class ActuatorInputFilter : FSharpFunc<Melronor.Ir.PlantPort, bool> {
      /// <summary>
      /// The filter holds no state, so one shared instance serves every caller.
      /// </summary>
      internal static readonly ActuatorInputFilter Instance = new ActuatorInputFilter();
      [DebuggerNonUserCode]
      internal ActuatorInputFilter() {
      }
      public override bool Invoke(Melronor.Ir.PlantPort pt) {
        Melronor.Ir.PlantPortDirection direction = pt.Direction;
        Melronor.Ir.PlantPortDirection expected = Melronor.Ir.PlantPortDirection.ActuatorInput;
        // Compares with F#'s generic equality rather than by reference. A null port throws when
        // Direction is read, before any comparison.
        return direction.Equals(expected, LanguagePrimitives.GenericEqualityComparer);
      }
    }

    [Serializable]
    internal sealed partial class CommittedOutputLookup2 : FSharpFunc<Melronor.Ir.PlantPort, Tuple<string, Melronor.Ir.PlantValue>> {
      /// <summary>
      /// Holds the reference cell, not the map itself. FSharpMap is immutable, so the map changes
      /// only when a new map is stored in the cell, and this object sees whichever map the cell
      /// holds when it reads it.
      /// </summary>
      public FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.PlantValue>> committedOutputs;
      [DebuggerNonUserCode]
      internal CommittedOutputLookup2(FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.PlantValue>> committedOutputs) => this.committedOutputs = committedOutputs;
    }
  }
}
