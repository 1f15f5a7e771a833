/*
 * Turns curried F# functions into chains of one-argument wrapper objects that yield a string once
 * their last argument arrives, plus two resolvers that print index names and values. Each outer
 * wrapper's Invoke passes one argument to its Inner function and wraps the partial result in the
 * next class of its chain. ExpectTokenFormatter, then StringIntPairCurry, then
 * IntToIntFormatClosure takes four Invoke calls in declared order: string, string, int, int.
 * WorkBindingResolver and ResolveIndexArg share one rule: a name found in the workBindings map
 * prints as its integer under invariant culture, and an unbound name prints unchanged.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas {
  public static partial class Ds2AasSubmodel1 {
    internal sealed partial class IntToIntFormatClosure : FSharpFunc<int, FSharpFunc<int, string>> {
      /// <summary>
      /// Applies the third argument of the ExpectTokenFormatter chain and hands the remaining
      /// one-int function to IntFormatClosure. Inner runs at this partial-application step, not
      /// when the last int arrives.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int arg30) {
        FSharpFunc<int, string> applied = this.Inner.Invoke(arg30);
        return new Ds2AasSubmodel1.IntFormatClosure(applied);
      }
    }

    /// <summary>
    /// Second link of the ExpectTokenFormatter chain: holds a function that still needs a string
    /// and two ints. Binary serialization of this object also needs Inner to be serializable.
    /// </summary>
    [Serializable]
    internal sealed class StringIntPairCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> {
      /// <summary>
      /// Hidden from debugger variable views. The field is public and mutable, so reassigning it
      /// changes later Invoke calls but not wrappers already returned, because those hold their own
      /// applied result.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

      /// <summary>
      /// The debugger steps over this constructor. It stores clo2 without a check, so a null here
      /// only shows up as a NullReferenceException on the first Invoke.
      /// </summary>
      [DebuggerNonUserCode]
      internal StringIntPairCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> clo2) {
        this.Inner = clo2;
      }

      /// <summary>
      /// Example: with Inner = f, Invoke("x") calls f("x") once and returns an
      /// IntToIntFormatClosure around that result, so f receives the string right away.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg20) {
        FSharpFunc<int, FSharpFunc<int, string>> applied = this.Inner.Invoke(arg20);
        return new Ds2AasSubmodel1.IntToIntFormatClosure(applied);
      }
    }

    /// <summary>
    /// Outermost wrapper of the string, string, int, int chain. Every Invoke allocates a fresh
    /// next-step object, so the returned partial application can be invoked again for different
    /// completions.
    /// </summary>
    [Serializable]
    internal sealed class ExpectTokenFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

      [DebuggerNonUserCode]
      internal ExpectTokenFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> clo1) {
        this.Inner = clo1;
      }

      /// <summary>
      /// Applies the first string and returns StringIntPairCurry. The remaining arguments must come
      /// as the second string, then the two ints.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringIntPairCurry(applied);
      }
    }

    /// <summary>
    /// Last link of the ExpectNameFormatter chain. It only forwards, so its result is exactly what
    /// the wrapped function returns for the final int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringInvoker : FSharpFunc<int, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringInvoker(FSharpFunc<int, string> clo3) {
        this.Inner = clo3;
      }

      public override string Invoke(int arg30) {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of the ExpectNameFormatter chain: consumes the first of the two ints.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryAdapter : FSharpFunc<int, FSharpFunc<int, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal IntCurryAdapter(FSharpFunc<int, FSharpFunc<int, string>> clo2) {
        this.Inner = clo2;
      }

      /// <summary>
      /// Invoke(a) evaluates Inner(a) immediately and returns a wrapper whose Invoke(b) yields
      /// Inner(a)(b).
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int arg20) {
        FSharpFunc<int, string> applied = this.Inner.Invoke(arg20);
        return new Ds2AasSubmodel1.IntToStringInvoker(applied);
      }
    }

    /// <summary>
    /// Outer wrapper for a string followed by two ints. Three Invoke calls, string first, produce
    /// the string built by Inner.
    /// </summary>
    [Serializable]
    internal sealed class ExpectNameFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

      [DebuggerNonUserCode]
      internal ExpectNameFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> clo1) {
        this.Inner = clo1;
      }

      /// <summary>
      /// Applies the string and passes the two-int remainder to IntCurryAdapter.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10) {
        FSharpFunc<int, FSharpFunc<int, string>> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.IntCurryAdapter(applied);
      }
    }

    /// <summary>
    /// Final step of the ErrorMessageFormatter chain: passes the second int unchanged to the
    /// already partly applied function.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder3 : FSharpFunc<int, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringForwarder3(FSharpFunc<int, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(int arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-int wrapper. Invoke(a) applies a and returns IntToStringForwarder3, whose Invoke(b)
    /// gives Inner(a)(b).
    /// </summary>
    [Serializable]
    internal sealed class ErrorMessageFormatter : FSharpFunc<int, FSharpFunc<int, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal ErrorMessageFormatter(FSharpFunc<int, FSharpFunc<int, string>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<int, string> Invoke(int arg10) {
        FSharpFunc<int, string> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.IntToStringForwarder3(applied);
      }
    }

    /// <summary>
    /// Stateless selector that reads a token's Category string. A null token makes Invoke throw
    /// NullReferenceException.
    /// </summary>
    [Serializable]
    internal sealed class TokenTextSelector : FSharpFunc<Ds2AasSubmodel1.AasToken, string> {
      /// <summary>
      /// Assigned once by the static constructor before the type is first used. It is shared by
      /// every caller because the object holds no state.
      /// </summary>
      public static readonly TokenTextSelector Instance;

      [DebuggerNonUserCode]
      internal TokenTextSelector() {
      }

      public override string Invoke(Ds2AasSubmodel1.AasToken x) {
        return x.Category;
      }

      static TokenTextSelector() {
        TokenTextSelector.Instance = new Ds2AasSubmodel1.TokenTextSelector();
      }
    }

    /// <summary>
    /// Prints a plain string through workBindings. Every input is treated as a possible name,
    /// unlike ResolveIndexArg, which only looks up symbol indices.
    /// </summary>
    [Serializable]
    internal sealed class WorkBindingResolver : FSharpFunc<string, string> {
      /// <summary>
      /// F# map from a name to its bound integer. The resolver only reads it.
      /// </summary>
      public FSharpMap<string, int> workBindings;

      [DebuggerNonUserCode]
      internal WorkBindingResolver(FSharpMap<string, int> workBindings) {
        this.workBindings = workBindings;
      }
        /// <summary>A bound index name prints as its bound value; any other text stays as written.</summary>
        public override string Invoke(string s)
        {
            // TryFind returns null for None, which the next line uses to tell an unbound name
            // apart. Example: with i bound to 3 and k bound to -1, "i" prints "3", "k" prints
            // "-1", and "j" prints "j". Invariant culture keeps digits and the minus sign the same
            // on every machine.
            FSharpOption<int> bound = MapModule.TryFind(s, this.workBindings);
            return bound != null ? bound.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : s;
        }
    }

    /// <summary>
    /// Last link of the SegmentTextFormatter chain: returns the wrapped result for the second
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder2 : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringForwarder2(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper. Invoke(a) applies a now, and the returned StringForwarder2 completes
    /// with the second string.
    /// </summary>
    [Serializable]
    internal sealed class SegmentTextFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal SegmentTextFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringForwarder2(applied);
      }
    }

    /// <summary>
    /// Completes the UnknownVariableMessage chain by forwarding its final string.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringForwarder : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringToStringForwarder(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper: the first argument goes to Inner here, and the second goes to the
    /// returned StringToStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class UnknownVariableMessage : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal UnknownVariableMessage(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringToStringForwarder(applied);
      }
    }

    /// <summary>
    /// Last of three steps in the SelfSystemVariableMessage chain. Its result is Inner's output for
    /// the third string.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringInvoker : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringToStringInvoker(FSharpFunc<string, string> clo3) {
        this.Inner = clo3;
      }

      public override string Invoke(string arg30) {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle step of the three-string SelfSystemVariableMessage chain.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCurryAdapter : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringPairCurryAdapter(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.Inner = clo2;
      }

      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> applied = this.Inner.Invoke(arg20);
        return new Ds2AasSubmodel1.StringToStringInvoker(applied);
      }
    }

    /// <summary>
    /// Outer wrapper for three strings. A full application is Invoke(a), then Invoke(b), then
    /// Invoke(c), which creates two intermediate wrapper objects.
    /// </summary>
    [Serializable]
    internal sealed class SelfSystemVariableMessage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal SelfSystemVariableMessage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringPairCurryAdapter(applied);
      }
    }

    /// <summary>
    /// Completes the UnknownQualifiedVariableMessage chain. It calls Inner, so it is not an
    /// identity on its argument.
    /// </summary>
    [Serializable]
    internal sealed class StringIdentityForwarder : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringIdentityForwarder(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper whose second step is StringIdentityForwarder.
    /// </summary>
    [Serializable]
    internal sealed class UnknownQualifiedVariableMessage : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal UnknownQualifiedVariableMessage(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringIdentityForwarder(applied);
      }
    }

    /// <summary>
    /// Final link of the UnprefixedVariableMessage chain.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionInvoker : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFunctionInvoker(FSharpFunc<string, string> clo3) {
        this.Inner = clo3;
      }

      public override string Invoke(string arg30) {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Takes the second of three strings and leaves the last to StringFunctionInvoker.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapterB : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringCurryAdapterB(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.Inner = clo2;
      }

      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> applied = this.Inner.Invoke(arg20);
        return new Ds2AasSubmodel1.StringFunctionInvoker(applied);
      }
    }

    /// <summary>
    /// Three-string wrapper. Each step calls Inner eagerly, so any work done inside Inner happens
    /// as soon as each argument is supplied.
    /// </summary>
    [Serializable]
    internal sealed class UnprefixedVariableMessage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal UnprefixedVariableMessage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringCurryAdapterB(applied);
      }
    }

    /// <summary>
    /// Completes the UnknownObservationMessage chain.
    /// </summary>
    [Serializable]
    internal sealed class StringIdentityInvoker : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringIdentityInvoker(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper: Invoke(a) returns StringIdentityInvoker, whose Invoke(b) gives
    /// Inner(a)(b).
    /// </summary>
    [Serializable]
    internal sealed class UnknownObservationMessage : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal UnknownObservationMessage(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringIdentityInvoker(applied);
      }
    }

    /// <summary>
    /// Final link of the SelfSystemPrefixMessage chain.
    /// </summary>
    [Serializable]
    internal sealed class StringChainInvoker : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringChainInvoker(FSharpFunc<string, string> clo3) {
        this.Inner = clo3;
      }

      public override string Invoke(string arg30) {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle step of the SelfSystemPrefixMessage chain: applies the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapterC : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringCurryAdapterC(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.Inner = clo2;
      }

      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> applied = this.Inner.Invoke(arg20);
        return new Ds2AasSubmodel1.StringChainInvoker(applied);
      }
    }

    /// <summary>
    /// Three-string outer wrapper with the same shape as SelfSystemVariableMessage but its own
    /// adapter classes. The two chains do not share step objects.
    /// </summary>
    [Serializable]
    internal sealed class SelfSystemPrefixMessage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal SelfSystemPrefixMessage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringCurryAdapterC(applied);
      }
    }

    /// <summary>
    /// Completes the UnknownQualifiedObservationMessage chain.
    /// </summary>
    [Serializable]
    internal sealed class StringChainForwarder2 : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringChainForwarder2(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper ending in StringChainForwarder2.
    /// </summary>
    [Serializable]
    internal sealed class UnknownQualifiedObservationMessage : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal UnknownQualifiedObservationMessage(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringChainForwarder2(applied);
      }
    }

    /// <summary>
    /// Prints one parsed index argument. Only the symbol case reads workBindings.
    /// </summary>
    [Serializable]
    internal sealed class ResolveIndexArg : FSharpFunc<Ds2AasSubmodel1.AstIndexArg, string> {
      /// <summary>
      /// Name-to-integer map consulted for symbol indices only.
      /// </summary>
      public FSharpMap<string, int> workBindings;

      [DebuggerNonUserCode]
      internal ResolveIndexArg(FSharpMap<string, int> workBindings) {
        this.workBindings = workBindings;
      }
        /// <summary>Prints one index in DS2 form: n, a..b, a=>b, or a symbol resolved through the bindings.</summary>
        public override string Invoke(Ds2AasSubmodel1.AstIndexArg arg)
        {
            // Type patterns are tried from the top down. Range and shift bounds print as written
            // numbers and are never resolved. Examples: IdxConst 5 gives "5", IdxRange 1,4 gives
            // "1..4", and IdxShift 2,3 gives "2=>3".
            switch (arg)
            {
                case Ds2AasSubmodel1.AstIndexArg.IdxConst c:
                    return c.item.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case Ds2AasSubmodel1.AstIndexArg.IdxRange r:
                    return r.item1.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".." + r.item2.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case Ds2AasSubmodel1.AstIndexArg.IdxShift sh:
                    return sh.item1.ToString(System.Globalization.CultureInfo.InvariantCulture) + "=>" + sh.item2.ToString(System.Globalization.CultureInfo.InvariantCulture);
                default:
                    // The default branch assumes the remaining case is IdxSym and casts to it, so
                    // an argument of any other case throws at the cast. With n bound to 7, IdxSym
                    // "n" prints "7" and IdxSym "m" prints "m".
                    string name = ((Ds2AasSubmodel1.AstIndexArg.IdxSym)arg).item;
                    FSharpOption<int> bound = MapModule.TryFind(name, this.workBindings);
                    return bound != null ? bound.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : name;
            }
        }
    }

    /// <summary>
    /// Final link of the IndexedSegmentFormat chain: returns Inner's string for the second
    /// argument.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionForwarder2 : FSharpFunc<string, string> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFunctionForwarder2(FSharpFunc<string, string> clo2) {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20) {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper: applies the first string now and returns StringFunctionForwarder2 for
    /// the second.
    /// </summary>
    [Serializable]
    internal sealed class IndexedSegmentFormat : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal IndexedSegmentFormat(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> applied = this.Inner.Invoke(arg10);
        return new Ds2AasSubmodel1.StringFunctionForwarder2(applied);
      }
    }
  }
}
