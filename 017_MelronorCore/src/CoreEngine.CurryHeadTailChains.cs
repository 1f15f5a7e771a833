/*
 * Adapts curried F# functions of two or three string arguments so that each partial application
 * passes through its own wrapper type. The file also adds three small stateless predicates and
 * selectors over strings and Tok values. A head wrapper applies its first argument to the wrapped
 * function and wraps the returned function in the matching middle or tail wrapper. A tail wrapper
 * forwards its last argument unchanged, so the final string equals what the wrapped function alone
 * would give. The wrappers share no state beyond the function each holds, and arguments are
 * supplied head first, then middle, then tail.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
  /// <summary>
  /// Last stage of the first two-argument chain: holds the function returned by CurryHead1 and
  /// produces the final string.
  /// </summary>
  [Serializable]
  internal sealed class CurryTail1 : FSharpFunc<string, string>
  {
    /// <summary>
    /// Read on every Invoke rather than captured once, so assigning a new function after
    /// construction changes the result of all later calls; a null value makes Invoke throw
    /// NullReferenceException.
    /// </summary>
    public FSharpFunc<string, string> func;

    internal CurryTail1(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      // Pure forwarding: if the inner function upper-cases its input, Invoke("ab") returns "AB",
      // exactly as calling the inner function directly would.
      return func.Invoke(arg);
    }
  }

  /// <summary>
  /// Entry point of a two-argument chain; the wrapped function takes the first string and returns a
  /// function awaiting the second.
  /// </summary>
  [Serializable]
  internal sealed class CurryHead1 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryHead1(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      // The first argument is applied immediately, so any work or exception in the wrapped
      // function happens here, not when the tail is later invoked.
      FSharpFunc<string, string> next = func.Invoke(arg);
      // A fresh tail is allocated on each call and nothing is cached, so calling Invoke("a") twice
      // yields two distinct objects; if next is null, the failure only surfaces when the tail's
      // Invoke runs.
      return new CurryTail1(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail2 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail2(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  /// <summary>
  /// Same two-stage shape as CurryHead1, but it produces CurryTail2; the behavior is identical
  /// while the types stay distinct, so a chain started here ends in CurryTail2.
  /// </summary>
  [Serializable]
  internal sealed class CurryHead2 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryHead2(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail2(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail3 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail3(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  [Serializable]
  internal sealed class CurryHead3 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryHead3(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail3(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail4 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail4(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  [Serializable]
  internal sealed class CurryHead4 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryHead4(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail4(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail5 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail5(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  /// <summary>
  /// Middle stage of a three-argument chain: it holds the function left after the first argument
  /// and, once given the second, hands the remaining one-argument function to CurryTail5.
  /// </summary>
  [Serializable]
  internal sealed class CurryMiddle5 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryMiddle5(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail5(next);
    }
  }

  /// <summary>
  /// Entry point of a three-argument chain. Tracing f over "a", "b", "c": Invoke("a") returns
  /// CurryMiddle5(f("a")), its Invoke("b") returns CurryTail5(f("a")("b")), and that tail's
  /// Invoke("c") returns the string f("a")("b")("c"), with two wrapper allocations along the way.
  /// </summary>
  [Serializable]
  internal sealed class CurryHead5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func;

    internal CurryHead5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = func.Invoke(arg);
      return new CurryMiddle5(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail6 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail6(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  /// <summary>
  /// Two-argument head whose result is CurryTail6; it matches CurryHead1 step for step.
  /// </summary>
  [Serializable]
  internal sealed class CurryHead6 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryHead6(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail6(next);
    }
  }

  /// <summary>
  /// Stateless predicate that matches the literal token "&lt;|&gt;"; the shared Instance can serve
  /// every caller, since Invoke reads no fields.
  /// </summary>
  [Serializable]
  internal sealed class IsSeparator : FSharpFunc<string, bool>
  {
    internal IsSeparator()
    {
    }

    public override bool Invoke(string y)
    {
      // The static string.Equals compares ordinally and accepts null, so a null token returns
      // false, and " <|>" with surrounding spaces does not match.
      return string.Equals("<|>", y);
    }

    internal static readonly IsSeparator Instance = new IsSeparator();
  }

  /// <summary>
  /// Exact complement of IsSeparator for every input, including null.
  /// </summary>
  [Serializable]
  internal sealed class IsNotSeparator : FSharpFunc<string, bool>
  {
    internal IsNotSeparator()
    {
    }

    public override bool Invoke(string y)
    {
      // A null token yields true here, because string.Equals("<|>", null) is false.
      return !string.Equals("<|>", y);
    }

    internal static readonly IsNotSeparator Instance = new IsNotSeparator();
  }

  /// <summary>
  /// Selector that projects a Tok onto its dup member, returning that string as it is without
  /// transforming it.
  /// </summary>
  [Serializable]
  internal sealed class TokDup : FSharpFunc<Tok, string>
  {
    internal TokDup()
    {
    }

    public override string Invoke(Tok t)
    {
      return t.dup;
    }

    /// <summary>
    /// Single shared instance; the class holds no fields, so reusing it across calls carries no
    /// state between them.
    /// </summary>
    internal static readonly TokDup Instance = new TokDup();
  }

  [Serializable]
  internal sealed class CurryTail7 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail7(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  [Serializable]
  internal sealed class CurryMiddle7 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryMiddle7(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail7(next);
    }
  }

  /// <summary>
  /// Three-argument entry like CurryHead5, but its chain passes through CurryMiddle7 and ends in
  /// CurryTail7.
  /// </summary>
  [Serializable]
  internal sealed class CurryHead7 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func;

    internal CurryHead7(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = func.Invoke(arg);
      return new CurryMiddle7(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail8 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail8(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  [Serializable]
  internal sealed class CurryHead8 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryHead8(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail8(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail9 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail9(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  /// <summary>
  /// Unlike the other heads, this one takes an int as its first argument, while the returned stage
  /// still takes and yields strings.
  /// </summary>
  [Serializable]
  internal sealed class CurryHead9 : FSharpFunc<int, FSharpFunc<string, string>>
  {
    public FSharpFunc<int, FSharpFunc<string, string>> func;

    internal CurryHead9(FSharpFunc<int, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    /// <summary>
    /// For a wrapped g, Invoke(3).Invoke("x") evaluates g(3)("x"); the int goes straight through
    /// with no range check, so zero or negative values reach g unchanged.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(int arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail9(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail10 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail10(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  /// <summary>
  /// Two-argument head producing CurryTail10; it applies the first string now and defers the second
  /// to the tail.
  /// </summary>
  [Serializable]
  internal sealed class CurryHead10 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryHead10(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail10(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail11 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail11(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  [Serializable]
  internal sealed class CurryHead11 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryHead11(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail11(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail12 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail12(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  [Serializable]
  internal sealed class CurryMiddle12 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryMiddle12(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail12(next);
    }
  }

  /// <summary>
  /// Another three-argument chain, routed from Head12 to Middle12 to Tail12, where each stage's
  /// Invoke builds an instance of the next stage's type.
  /// </summary>
  [Serializable]
  internal sealed class CurryHead12 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func;

    internal CurryHead12(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = func.Invoke(arg);
      return new CurryMiddle12(next);
    }
  }

  [Serializable]
  internal sealed class CurryTail13 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    internal CurryTail13(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }

  [Serializable]
  internal sealed class CurryMiddle13 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> func;

    internal CurryMiddle13(FSharpFunc<string, FSharpFunc<string, string>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
      FSharpFunc<string, string> next = func.Invoke(arg);
      return new CurryTail13(next);
    }
  }

  /// <summary>
  /// Same three-stage pattern, ending in CurryTail13. A partial application taken after one or two
  /// arguments can be stored and invoked repeatedly, because no stage mutates the function it
  /// holds.
  /// </summary>
  [Serializable]
  internal sealed class CurryHead13 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func;

    internal CurryHead13(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func)
    {
      this.func = func;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
    {
      FSharpFunc<string, FSharpFunc<string, string>> next = func.Invoke(arg);
      return new CurryMiddle13(next);
    }
  }

  [Serializable]
  internal sealed partial class CurryTail14 : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> func;

    /// <summary>
    /// Only the function is stored and nothing is invoked here, so a function that throws does so
    /// only when Invoke runs.
    /// </summary>
    internal CurryTail14(FSharpFunc<string, string> func)
    {
      this.func = func;
    }

    /// <summary>
    /// Closes a chain begun by a head or middle stage that produces this type; it returns whatever
    /// string the wrapped function yields, null included.
    /// </summary>
    public override string Invoke(string arg)
    {
      return func.Invoke(arg);
    }
  }
}
