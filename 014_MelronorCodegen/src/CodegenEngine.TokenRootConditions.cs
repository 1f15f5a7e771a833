/*
 * Wraps curried F# functions (FSharpFunc) so that each argument passes through its own layer, and
 * builds text conditions and filters over IrWork items for CodegenEngine. Each chain class applies
 * its Inner function to one argument and wraps the partial function it gets back in the next class
 * down. A forwarder at the bottom returns the final string unchanged. So a call with n arguments
 * passes through n layers, and the result equals calling Inner directly. The IrWork classes turn a
 * work item into a "TOKEN_ROOT > 0" condition string, or decide whether a work belongs to a given
 * system and flow.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {
    /// <summary>
    /// First layer of a two-string chain whose final step is StringFuncAdapter6, so both string
    /// arguments pass through a wrapper before the result string comes back.
    /// </summary>
    [Serializable]
    internal sealed class ChainedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
      /// <summary>
      /// The curried function being wrapped; it is set once in the constructor, and each Invoke
      /// applies it to one argument.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal ChainedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Gets its result by applying Inner to the first string and wrapping the partial function
      /// that comes back; for f "a" "b", Invoke("a") returns StringFuncAdapter6(Inner.Invoke("a")),
      /// which then receives "b".
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = Inner.Invoke(value);
        return new StringFuncAdapter6(next);
      }
    }

    /// <summary>
    /// Three-string chain entry; the arguments flow ChainedStringFuncOuter to ChainedStringFunc to
    /// StringFuncAdapter6, one string per layer.
    /// </summary>
    [Serializable]
    internal sealed class ChainedStringFuncOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal ChainedStringFuncOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies Inner to the first of three strings and hands the remaining two-argument function
      /// to ChainedStringFunc, so the second string is also routed through a wrapper.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
        return new ChainedStringFunc(next);
      }
    }

    /// <summary>
    /// Bottom layer of the ChainedStringFuncWrap chain; it returns whatever string Inner produces
    /// for the last argument, with no change.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder4 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncForwarder4(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Two-string chain: the first string is applied here and the second reaches Inner through
    /// StringFuncForwarder4.
    /// </summary>
    [Serializable]
    internal sealed class ChainedStringFuncWrap : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal ChainedStringFuncWrap(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        // The partial function from Inner is not returned directly; it is wrapped so the next
        // argument also goes through this file's closure types.
        FSharpFunc<string, string> next = Inner.Invoke(value);
        return new StringFuncForwarder4(next);
      }
    }

    /// <summary>
    /// Maps a work item to a parenthesised condition text that tests the work's TOKEN_ROOT value
    /// for being positive; it holds no state.
    /// </summary>
    [Serializable]
    internal sealed class WorkTokenRootCondition : FSharpFunc<IrWork, string>
    {
      [DebuggerNonUserCode]
      internal WorkTokenRootCondition()
      {
      }

      public override string Invoke(IrWork w)
      {
        // The name part comes from safeStId(w.Id); if that gives "7", the result is
        // "(W_7_TOKEN_ROOT > 0)". The outer parentheses keep the comparison grouped when the text
        // is joined with other conditions.
        return $"(W_{safeStId(w.Id)}_TOKEN_ROOT > 0)";
      }

      /// <summary>
      /// One shared instance is enough because Invoke reads nothing but its argument.
      /// </summary>
      internal static readonly WorkTokenRootCondition Default = new WorkTokenRootCondition();
    }

    /// <summary>
    /// Produces exactly the same text as WorkTokenRootCondition for the same work, so either type
    /// yields identical conditions.
    /// </summary>
    [Serializable]
    internal sealed class WorkTokenRootGuard : FSharpFunc<IrWork, string>
    {
      [DebuggerNonUserCode]
      internal WorkTokenRootGuard()
      {
      }

      public override string Invoke(IrWork w)
      {
        return $"(W_{safeStId(w.Id)}_TOKEN_ROOT > 0)";
      }

      /// <summary>
      /// Shared stateless instance, like WorkTokenRootCondition.Default.
      /// </summary>
      internal static readonly WorkTokenRootGuard Default = new WorkTokenRootGuard();
    }

    /// <summary>
    /// Predicate over works that captures one system name and one flow name, for filtering works to
    /// a single flow of a single system.
    /// </summary>
    [Serializable]
    internal sealed class WorkFlowMatcher2 : FSharpFunc<IrWork, bool>
    {
      /// <summary>
      /// System name a work must carry to match; it is compared with string.Equals, so the match is
      /// ordinal and case-sensitive.
      /// </summary>
      public string sysName;

      /// <summary>
      /// Flow name checked only after the origin test and the system-name test pass.
      /// </summary>
      public string flowName;

      [DebuggerNonUserCode]
      internal WorkFlowMatcher2(string sysName, string flowName)
      {
        this.sysName = sysName;
        this.flowName = flowName;
      }

      /// <summary>
      /// A work matches only if it is not an origin work and both names are equal. For sysName "S",
      /// flowName "F": a non-origin work with "S"/"F" gives true, "S"/"G" gives false, and any
      /// origin work gives false whatever its names. Two null strings count as equal here.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        if (!w.IsOriginWork && string.Equals(w.SystemName, sysName))
        {
          return string.Equals(w.FlowName, flowName);
        }
        return false;
      }
    }

    /// <summary>
    /// Bottom layer of the ChainedStringFuncWrap2 chain, passing the last string to Inner and
    /// returning its result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder22 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncForwarder22(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Two-string chain whose second argument goes through StringFuncForwarder22.
    /// </summary>
    [Serializable]
    internal sealed class ChainedStringFuncWrap2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal ChainedStringFuncWrap2(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = Inner.Invoke(value);
        return new StringFuncForwarder22(next);
      }
    }

    /// <summary>
    /// Last layer of the eight-argument chain started by IntChainEntry; it takes the final int and
    /// returns Inner's string as is.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder3 : FSharpFunc<int, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringForwarder3(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int value)
      {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Applies the seventh argument, a string, and leaves the final int for IntToStringForwarder3.
    /// </summary>
    [Serializable]
    internal sealed class StringIntChainFunc : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal StringIntChainFunc(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> next = Inner.Invoke(value);
        return new IntToStringForwarder3(next);
      }
    }

    /// <summary>
    /// Applies the sixth argument, an int, then passes the string-then-int remainder to
    /// StringIntChainFunc.
    /// </summary>
    [Serializable]
    internal sealed class IntStringChainFunc : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

      [DebuggerNonUserCode]
      internal IntStringChainFunc(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int value)
      {
        FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(value);
        return new StringIntChainFunc(next);
      }
    }

    /// <summary>
    /// Applies the fifth argument, a string; the int, string and int that remain go to
    /// IntStringChainFunc.
    /// </summary>
    [Serializable]
    internal sealed class StringIntStringChain : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> Inner;

      [DebuggerNonUserCode]
      internal StringIntStringChain(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string value)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> next = Inner.Invoke(value);
        return new IntStringChainFunc(next);
      }
    }

    /// <summary>
    /// Applies the fourth argument, a string, and hands the remaining four arguments to
    /// StringIntStringChain.
    /// </summary>
    [Serializable]
    internal sealed class StringStringIntChain : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> Inner;

      [DebuggerNonUserCode]
      internal StringStringIntChain(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> next = Inner.Invoke(value);
        return new StringIntStringChain(next);
      }
    }

    /// <summary>
    /// Applies the third argument, a string, and wraps the rest in StringStringIntChain.
    /// </summary>
    [Serializable]
    internal sealed class StringStringStringChain : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>> Inner;

      [DebuggerNonUserCode]
      internal StringStringStringChain(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>> next = Inner.Invoke(value);
        return new StringStringIntChain(next);
      }
    }

    /// <summary>
    /// Applies the second argument, an int, and wraps the six-argument remainder in
    /// StringStringStringChain.
    /// </summary>
    [Serializable]
    internal sealed class IntStringChainOuter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>> Inner;

      [DebuggerNonUserCode]
      internal IntStringChainOuter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>> Invoke(int value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>> next = Inner.Invoke(value);
        return new StringStringStringChain(next);
      }
    }

    /// <summary>
    /// Entry to an eight-argument chain in this order: string, int, string, string, string, int,
    /// string, int, giving a string. The layers run IntChainEntry, IntStringChainOuter,
    /// StringStringStringChain, StringStringIntChain, StringIntStringChain, IntStringChainFunc,
    /// StringIntChainFunc, IntToStringForwarder3. If an argument type or position changes, the
    /// matching layer and every generic type above it must change too.
    /// </summary>
    [Serializable]
    internal sealed class IntChainEntry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>>> Inner;

      [DebuggerNonUserCode]
      internal IntChainEntry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Each layer peels off one argument. After eight calls, Inner has received all eight values
      /// in the same order and its string comes back unchanged.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>> Invoke(string value)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>> next = Inner.Invoke(value);
        return new IntStringChainOuter(next);
      }
    }

    /// <summary>
    /// Bottom layer of the four-string chain started by StringChainWrap3; it returns Inner's string
    /// for the fourth argument.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder32 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncForwarder32(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Applies the third of four strings and leaves the fourth for StringFuncForwarder32.
    /// </summary>
    [Serializable]
    internal sealed class StringChainWrap : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringChainWrap(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = Inner.Invoke(value);
        return new StringFuncForwarder32(next);
      }
    }

    /// <summary>
    /// Applies the second of four strings and passes the rest to StringChainWrap.
    /// </summary>
    [Serializable]
    internal sealed class StringChainWrap2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal StringChainWrap2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
        return new StringChainWrap(next);
      }
    }

    /// <summary>
    /// Four-string chain entry: StringChainWrap3, then StringChainWrap2, then StringChainWrap, then
    /// StringFuncForwarder32, one string per layer.
    /// </summary>
    [Serializable]
    internal sealed class StringChainWrap3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

      [DebuggerNonUserCode]
      internal StringChainWrap3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(value);
        return new StringChainWrap2(next);
      }
    }

    /// <summary>
    /// Final layer of a string-then-int chain; it returns Inner's string for the int argument.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder22 : FSharpFunc<int, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringForwarder22(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int value)
      {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Applies the string argument and routes the following int through IntToStringForwarder22.
    /// </summary>
    [Serializable]
    internal sealed class StringIntChainWrap : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal StringIntChainWrap(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> next = Inner.Invoke(value);
        return new IntToStringForwarder22(next);
      }
    }

    [Serializable]
    internal sealed partial class ComponentIdFormatter : FSharpFunc<int, string>
    {
      /// <summary>
      /// String captured from the constructor and kept as this function's only state, so the same
      /// instance can be invoked many times with different ints.
      /// </summary>
      public string csid;

      [DebuggerNonUserCode]
      internal ComponentIdFormatter(string csid)
      {
        this.csid = csid;
      }
    }
  }
}
