/*
 * Builds strings through chains of curried FSharpFunc wrappers. Each wrapper holds an inner
 * curried function and takes one argument per Invoke. Every Invoke passes its argument straight to
 * the held function and wraps the partial result in the wrapper for the next, shorter arity, until
 * the last argument yields a plain string. There are chains for ten strings, for two strings
 * (three times), for five strings then an int, and for four strings then an int, plus a standalone
 * predicate that rejects the slug "home". The wrappers share no state beyond the function each one
 * holds, and arguments must come in order because each step fixes the type of the next wrapper.
 */
namespace Melronor.Host
{
    using System;
    using Microsoft.FSharp.Core;

    public static partial class HostSeo
    {
    internal sealed partial class ComposedStringFunc11 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> {

      /// <summary>
      /// Holds a function still needing eight strings. It is the third link of the ten-string
      /// chain, reached after TechArticleJsonBuilder and CurryStep2 have each taken one argument.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ComposedStringFunc11(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> InnerFunc)
      {
        // There is no null check here, so a null inner function only fails later, with a
        // NullReferenceException, when Invoke is called.
        this.InnerFunc = InnerFunc;
      }

      /// <summary>
      /// Takes the third string of the ten-string chain, after which seven strings remain.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(string arg30)
      {
        // The inner function is applied at once, so whatever it does on partial application
        // happens on this call, not when the final string arrives.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> a = InnerFunc.Invoke(arg30);
        // Hands the seven-string remainder to ComposedStringFunc10, which continues the same
        // one-argument-per-call pattern.
        return new ComposedStringFunc10(a);
      }
    }

    /// <summary>
    /// Second link of the ten-string chain. It holds a function still needing nine strings and
    /// returns one needing eight.
    /// </summary>
    [Serializable]
    internal sealed class CurryStep2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> {

      /// <summary>
      /// Hidden from debugger variable views. The field is public and unguarded, so reassigning it
      /// changes what every later Invoke forwards to.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CurryStep2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      /// <summary>
      /// Example: after the first of ten strings has been applied, this call fixes the second,
      /// leaving eight before a string comes back.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> a = InnerFunc.Invoke(arg20);
        // Each call returns a new wrapper, so one partially applied instance can be reused with
        // different next arguments without the calls affecting each other.
        return new ComposedStringFunc11(a);
      }
    }

    /// <summary>
    /// Entry point of the ten-string chain and the only type here that takes all ten arguments.
    /// Applying a1 through a10 one at a time moves through TechArticleJsonBuilder, CurryStep2,
    /// ComposedStringFunc11, ComposedStringFunc10 and onward, until the tenth call returns the
    /// finished string.
    /// </summary>
    [Serializable]
    internal sealed class TechArticleJsonBuilder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> InnerFunc;

      /// <summary>
      /// Takes the full ten-argument function as it is; nothing is applied until Invoke runs.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TechArticleJsonBuilder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      /// <summary>
      /// Takes the first string, after which nine remain.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> a = InnerFunc.Invoke(arg10);
        // The returned CurryStep2 holds the inner function's nine-string remainder, so the next
        // Invoke takes the second string.
        return new CurryStep2(a);
      }
    }

    /// <summary>
    /// Stateless predicate over slug strings, exposed as a shared singleton.
    /// </summary>
    [Serializable]
    internal sealed class FeaturedSlugFilter : FSharpFunc<string, bool>
    {
      /// <summary>
      /// One shared instance is enough because Invoke reads no fields.
      /// </summary>
      internal static readonly FeaturedSlugFilter Instance = new FeaturedSlugFilter();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FeaturedSlugFilter()
      {
      }

      /// <summary>
      /// Returns true for every string except exactly "home". The comparison is ordinal and
      /// case-sensitive, so "Home" and " home" pass. A null input also passes, since null does not
      /// equal "home".
      /// </summary>
      public override bool Invoke(string s)
      {
        return !string.Equals(s, "home");
      }
    }


    /// <summary>
    /// Last link of a two-string chain. StringPairCurry1 takes the first string, and this wrapper
    /// takes the second and returns the inner function's string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringPassThrough : FSharpFunc<string, string>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPassThrough(FSharpFunc<string, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      /// <summary>
      /// Takes the last argument, so this call is where the inner function produces the finished
      /// string.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Start of a two-string chain whose second step is StringPassThrough.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCurry1 : FSharpFunc<string, FSharpFunc<string, string>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairCurry1(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      /// <summary>
      /// Example: Invoke("a") returns a StringPassThrough. Calling that with "b" gives the inner
      /// function's result for "a" then "b".
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> a = InnerFunc.Invoke(arg10);
        return new StringPassThrough(a);
      }
    }

    /// <summary>
    /// Behaves the same as StringPassThrough and serves as the final step after StringPairCurry2.
    /// </summary>
    [Serializable]
    internal sealed class StringPassThroughAlt : FSharpFunc<string, string>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPassThroughAlt(FSharpFunc<string, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// A two-string chain with the same shape as StringPairCurry1, but ending in
    /// StringPassThroughAlt.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairCurry2(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> a = InnerFunc.Invoke(arg10);
        return new StringPassThroughAlt(a);
      }
    }

    /// <summary>
    /// Last step of the chain started by StringTripleIntCurry1. It receives the int that follows
    /// five strings.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringPassThrough : FSharpFunc<int, string>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringPassThrough(FSharpFunc<int, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      /// <summary>
      /// The int goes to the inner function as it is. No range check is made here, so zero or
      /// negative values are left to the inner function.
      /// </summary>
      public override string Invoke(int arg60)
      {
        return InnerFunc.Invoke(arg60);
      }
    }

    /// <summary>
    /// Fifth link of the five-strings-then-int chain. It takes the last string and returns a
    /// wrapper that waits for the int.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurry1 : FSharpFunc<string, FSharpFunc<int, string>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringIntCurry1(FSharpFunc<string, FSharpFunc<int, string>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override FSharpFunc<int, string> Invoke(string arg50)
      {
        FSharpFunc<int, string> a = InnerFunc.Invoke(arg50);
        return new IntToStringPassThrough(a);
      }
    }

    /// <summary>
    /// Fourth link of the five-strings-then-int chain. It takes the fourth string, leaving one
    /// string and the int.
    /// </summary>
    [Serializable]
    internal sealed class StringPairIntCurry1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairIntCurry1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg40)
      {
        FSharpFunc<string, FSharpFunc<int, string>> a = InnerFunc.Invoke(arg40);
        return new StringIntCurry1(a);
      }
    }

    /// <summary>
    /// Third link of the five-strings-then-int chain. It takes the third string, leaving two
    /// strings and the int.
    /// </summary>
    [Serializable]
    internal sealed class StringPairIntCurry2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairIntCurry2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg30)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> a = InnerFunc.Invoke(arg30);
        return new StringPairIntCurry1(a);
      }
    }

    /// <summary>
    /// Second link of the five-strings-then-int chain. It holds a function needing four strings
    /// then an int, and each Invoke leaves three strings and the int.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleIntCurry2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringTripleIntCurry2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> a = InnerFunc.Invoke(arg20);
        return new StringPairIntCurry2(a);
      }
    }

    /// <summary>
    /// Entry of the five-strings-then-int chain. Example: applying "a", "b", "c", "d", "e" and then
    /// 3 passes through StringTripleIntCurry2, StringPairIntCurry2, StringPairIntCurry1,
    /// StringIntCurry1 and IntToStringPassThrough, and the sixth call returns the string.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleIntCurry1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringTripleIntCurry1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      /// <summary>
      /// Takes the first of five strings; four strings and the int remain in the returned wrapper.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> a = InnerFunc.Invoke(arg10);
        return new StringTripleIntCurry2(a);
      }
    }

    /// <summary>
    /// Final step of the four-strings-then-int chain started by StringQuadIntCurry1. Its Invoke
    /// returns the inner function's string for the given int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringPassThroughAlt : FSharpFunc<int, string>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringPassThroughAlt(FSharpFunc<int, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(int arg50)
      {
        return InnerFunc.Invoke(arg50);
      }
    }

    /// <summary>
    /// Fourth link of that chain. It takes the last string, leaving only the int.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurry2 : FSharpFunc<string, FSharpFunc<int, string>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringIntCurry2(FSharpFunc<string, FSharpFunc<int, string>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override FSharpFunc<int, string> Invoke(string arg40)
      {
        FSharpFunc<int, string> a = InnerFunc.Invoke(arg40);
        return new IntToStringPassThroughAlt(a);
      }
    }

    /// <summary>
    /// Third link of the four-strings-then-int chain. It takes the third string, leaving one string
    /// and the int.
    /// </summary>
    [Serializable]
    internal sealed class StringPairIntCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairIntCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg30)
      {
        FSharpFunc<string, FSharpFunc<int, string>> a = InnerFunc.Invoke(arg30);
        return new StringIntCurry2(a);
      }
    }

    /// <summary>
    /// Second link of the four-strings-then-int chain. It takes the second string, leaving two
    /// strings and the int.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleIntCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringTripleIntCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> a = InnerFunc.Invoke(arg20);
        return new StringPairIntCurry3(a);
      }
    }

    /// <summary>
    /// Entry of the four-strings-then-int chain. The calls pass through StringQuadIntCurry1,
    /// StringTripleIntCurry3, StringPairIntCurry3, StringIntCurry2 and IntToStringPassThroughAlt,
    /// five calls in all before a string comes back.
    /// </summary>
    [Serializable]
    internal sealed class StringQuadIntCurry1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringQuadIntCurry1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> a = InnerFunc.Invoke(arg10);
        return new StringTripleIntCurry3(a);
      }
    }

    /// <summary>
    /// Second step of the two-string chain started by StringPairCurry3.
    /// </summary>
    [Serializable]
    internal sealed class StringPassThroughThird : FSharpFunc<string, string>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPassThroughThird(FSharpFunc<string, string> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      public override string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Third two-string chain, with the same shape as StringPairCurry1 and StringPairCurry2 but
    /// ending in StringPassThroughThird.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCurry3 : FSharpFunc<string, FSharpFunc<string, string>>
    {

      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairCurry3(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc)
      {
        this.InnerFunc = InnerFunc;
      }

      /// <summary>
      /// Takes the first of two strings. The inner function is applied right away, and its
      /// one-string remainder is wrapped for the second call.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> a = InnerFunc.Invoke(arg10);
        return new StringPassThroughThird(a);
      }
    }


    [Serializable]
    internal sealed partial class CurriedString1 : FSharpFunc<string, string>
    {

      /// <summary>
      /// Holds a string-to-string function. Like the other wrappers' fields, it is public and
      /// hidden from debugger views.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

    }
    }
}
