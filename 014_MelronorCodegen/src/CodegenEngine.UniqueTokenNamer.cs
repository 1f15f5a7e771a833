/*
 * Supplies the small function objects that the code generator passes around as F# closures. The
 * central one, UniqueTokenNamer, turns a pair of strings into a generated token name and records
 * every name it hands out in a HashSet shared by all its calls, so a repeated pair gets a numeric
 * suffix. Most other classes hold one inner curried function and forward each argument to it, some
 * wrapping the partial result in another forwarder so that a multi-argument call is applied one
 * argument at a time. A few stateless singletons test for the literals TRUE and FALSE or
 * parenthesize text, and InterlockGuardFormatter turns a work and interlock pair into a call on a
 * guard-building function.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {
    /// <summary>
    /// Wraps a curried string-then-int function; UniqueTokenNamer builds one around the "%s_%d"
    /// formatter so that the base name and the suffix can be supplied together through InvokeFast.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringIntFunc : FSharpFunc<string, FSharpFunc<int, string>>
    {
      /// <summary>
      /// The attribute hides this field from debugger variable windows; every Inner field below
      /// follows the same pattern.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal CurriedStringIntFunc(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies only the string argument and returns the inner partial function as it is, without
      /// another wrapper, so the int later goes straight to the inner function.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> next = this.Inner.Invoke(value);
        return next;
      }
    }

    /// <summary>
    /// Names are unique only within the set given at construction; two namers built over different
    /// sets can return the same name.
    /// </summary>
    [Serializable]
    internal sealed class UniqueTokenNamer : FSharpFunc<Tuple<string, string>, Tuple<Tuple<string, string>, string>>
    {
      /// <summary>
      /// Shared and changed on every call: each returned name is added here. A name already
      /// present, whether from an earlier call or added by other code holding the same set, is
      /// never returned.
      /// </summary>
      public HashSet<string> used;

      [DebuggerNonUserCode]
      internal UniqueTokenNamer(HashSet<string> used)
      {
        this.used = used;
      }

      /// <summary>
      /// Returns the untouched input pair together with the chosen name, so the caller can keep the
      /// mapping from pair to name.
      /// </summary>
      public override Tuple<Tuple<string, string>, string> Invoke(Tuple<string, string> tupledArg)
      {
        string left = tupledArg.Item1;
        string right = tupledArg.Item2;
        // Both parts go through safeStId before formatting, while the raw left and right values
        // are what the returned pair carries.
        FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("ANY_TOKEN_FLW_%s_%s_SNAP"));
        string baseName = FSharpFunc<string, string>.InvokeFast<string>(format, CodegenEngine.safeStId(left), CodegenEngine.safeStId(right));
        string name = baseName;
        // Suffixes start at 2, so the unsuffixed base name counts as the first occurrence.
        // Example: if safeStId yields X and Y and the set is empty, the first call returns
        // ANY_TOKEN_FLW_X_Y_SNAP, a second call with the same pair returns
        // ANY_TOKEN_FLW_X_Y_SNAP_2, and a third returns ANY_TOKEN_FLW_X_Y_SNAP_3.
        int suffix = 2;
        // HashSet.Add both tests and records, so the loop stops at the first free candidate, and
        // that candidate is already reserved when it is returned. A suffixed name taken earlier is
        // skipped: if _2 is taken, the next try is _3.
        while (!this.used.Add(name))
        {
          FSharpFunc<string, FSharpFunc<int, string>> suffixFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s_%d"));
          // Each suffix is appended to baseName, not to the previous candidate, so the names run
          // _2, _3 rather than _2_3.
          name = FSharpFunc<string, int>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<int, string>>)new CodegenEngine.CurriedStringIntFunc(suffixFormat), baseName, suffix);
          suffix = suffix + 1;
        }
        return new Tuple<Tuple<string, string>, string>(new Tuple<string, string>(left, right), name);
      }
    }

    /// <summary>
    /// Last stage of StringIntFuncCurry: forwards the int argument to the partial function produced
    /// once the string was applied.
    /// </summary>
    [Serializable]
    internal sealed class IntStringFuncAdapter : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntStringFuncAdapter(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Same shape as CurriedStringIntFunc, but it wraps the partial result in an
    /// IntStringFuncAdapter, so each curried stage is a separate forwarding object.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal StringIntFuncCurry(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> next = this.Inner.Invoke(value);
        return new IntStringFuncAdapter(next);
      }
    }

    /// <summary>
    /// Second stage of StringFuncCurry; passes the second string to the inner partial function and
    /// returns its result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter3 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncAdapter3(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Two-string curried forwarder: applying the first string yields a StringFuncAdapter3 that
    /// carries the second string to the inner function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(value);
        return new StringFuncAdapter3(next);
      }
    }

    /// <summary>
    /// Second stage of CurriedStringStringFunc; returns the inner result directly.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncRelay : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncRelay(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Same two-string currying as StringFuncCurry, ending in a StringFuncRelay instead.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal CurriedStringStringFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(value);
        return new StringFuncRelay(next);
      }
    }

    /// <summary>
    /// Last stage of the four-argument chain: takes the final string and returns the inner result
    /// directly.
    /// </summary>
    [Serializable]
    internal sealed class StringResultRelay : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringResultRelay(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Third stage of the four-argument chain: applies the second int and hands the partial result
    /// on as a StringResultRelay.
    /// </summary>
    [Serializable]
    internal sealed class IntStringResultCurry : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal IntStringResultCurry(FSharpFunc<int, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(int value)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(value);
        return new StringResultRelay(next);
      }
    }

    /// <summary>
    /// Second stage of the four-argument chain: applies the first int and wraps the rest in an
    /// IntStringResultCurry.
    /// </summary>
    [Serializable]
    internal sealed class IntIntStringCurry : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal IntIntStringCurry(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int value)
      {
        FSharpFunc<int, FSharpFunc<string, string>> next = this.Inner.Invoke(value);
        return new IntStringResultCurry(next);
      }
    }

    /// <summary>
    /// Entry point of a four-stage chain taking a string, an int, an int and a string. Each Invoke
    /// applies one argument to its inner function and wraps the partial result in the next class,
    /// ending in StringResultRelay.
    /// </summary>
    [Serializable]
    internal sealed class StringIntIntStringCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

      [DebuggerNonUserCode]
      internal StringIntIntStringCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string value)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> next = this.Inner.Invoke(value);
        return new IntIntStringCurry(next);
      }
    }

    /// <summary>
    /// Second stage of ChainedStringFuncCurry; forwards the second string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncForwarder(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Two-string curried forwarder whose second stage is a StringFuncForwarder.
    /// </summary>
    [Serializable]
    internal sealed class ChainedStringFuncCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal ChainedStringFuncCurry(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(value);
        return new StringFuncForwarder(next);
      }
    }

    /// <summary>
    /// Second stage of StringFuncPartialCurry; forwards the second string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncChainRelay : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncChainRelay(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Two-string curried forwarder whose second stage is a StringFuncChainRelay.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncPartialCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncPartialCurry(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(value);
        return new StringFuncChainRelay(next);
      }
    }

    /// <summary>
    /// Turns a (work, interlock spec) pair into a guard string by calling initialGuard with the
    /// work, the flag true and Some(spec.Expr); on this path the optional argument is never None.
    /// </summary>
    [Serializable]
    internal sealed class InterlockGuardFormatter : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, string>
    {
      /// <summary>
      /// Curried function of work, bool and optional string, set at construction and applied with
      /// all three arguments in one InvokeFast call.
      /// </summary>
      public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> initialGuard;

      [DebuggerNonUserCode]
      internal InterlockGuardFormatter(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> initialGuard)
      {
        this.initialGuard = initialGuard;
      }

      public override string Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
      {
        IrWork work = tupledArg.Item1;
        IrInterlockSpec spec = tupledArg.Item2;
        return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, string>(this.initialGuard, work, true, FSharpOption<string>.Some(spec.Expr));
      }
    }

    /// <summary>
    /// Uses the ordinal, case-sensitive string.Equals: only the exact text FALSE matches, so
    /// "false" or " FALSE" does not, and a null argument gives false.
    /// </summary>
    [Serializable]
    internal sealed class FalseStringTest : FSharpFunc<string, bool>
    {
      [DebuggerNonUserCode]
      internal FalseStringTest()
      {
      }

      public override bool Invoke(string y)
      {
        return string.Equals("FALSE", y);
      }

      /// <summary>
      /// The class holds no state, so this one shared instance serves every caller.
      /// </summary>
      internal static readonly CodegenEngine.FalseStringTest Instance = new CodegenEngine.FalseStringTest();
    }

    /// <summary>
    /// Same ordinal, case-sensitive test as FalseStringTest, but for the exact text TRUE; null
    /// gives false.
    /// </summary>
    [Serializable]
    internal sealed class TrueStringTest : FSharpFunc<string, bool>
    {
      [DebuggerNonUserCode]
      internal TrueStringTest()
      {
      }

      public override bool Invoke(string y)
      {
        return string.Equals("TRUE", y);
      }

      /// <summary>
      /// The class holds no state, so this one shared instance serves every caller.
      /// </summary>
      internal static readonly CodegenEngine.TrueStringTest Instance = new CodegenEngine.TrueStringTest();
    }

    /// <summary>
    /// Wraps the text in parentheses without looking at it, so input that is already parenthesized
    /// gets a second pair: (a) becomes ((a)). A null argument yields "()", because string
    /// concatenation treats null as empty.
    /// </summary>
    [Serializable]
    internal sealed class ParenthesizeString : FSharpFunc<string, string>
    {
      [DebuggerNonUserCode]
      internal ParenthesizeString()
      {
      }

      public override string Invoke(string t)
      {
        return "(" + t + ")";
      }

      /// <summary>
      /// The class holds no state, so this one shared instance serves every caller.
      /// </summary>
      internal static readonly CodegenEngine.ParenthesizeString Instance = new CodegenEngine.ParenthesizeString();
    }

    /// <summary>
    /// Second stage of TransformStringCurry; forwards the second string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class TransformStringRelay : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal TransformStringRelay(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Two-string curried forwarder whose second stage is a TransformStringRelay.
    /// </summary>
    [Serializable]
    internal sealed class TransformStringCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal TransformStringCurry(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(value);
        return new TransformStringRelay(next);
      }
    }

    /// <summary>
    /// Second stage of TransformStringChain; forwards the second string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class TransformStringForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal TransformStringForwarder(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Two-string curried forwarder whose second stage is a TransformStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class TransformStringChain : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal TransformStringChain(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(value);
        return new TransformStringForwarder(next);
      }
    }

    /// <summary>
    /// Second stage of TransformStringPipeline; forwards the second string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class TransformStringTail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal TransformStringTail(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Two-string curried forwarder whose second stage is a TransformStringTail.
    /// </summary>
    [Serializable]
    internal sealed class TransformStringPipeline : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal TransformStringPipeline(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(value);
        return new TransformStringTail(next);
      }
    }

    /// <summary>
    /// Second stage of StringIntFuncChain; forwards the int argument and returns the inner result
    /// directly.
    /// </summary>
    [Serializable]
    internal sealed class IntStringRelay : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntStringRelay(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// String-then-int curried forwarder: applying the string yields an IntStringRelay that carries
    /// the int to the inner partial function.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncChain : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal StringIntFuncChain(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> next = this.Inner.Invoke(value);
        return new IntStringRelay(next);
      }
    }

    /// <summary>
    /// Second stage of StringIntTailCurry; forwards the int argument and returns the inner result
    /// directly.
    /// </summary>
    [Serializable]
    internal sealed class IntStringTail : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntStringTail(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// String-then-int curried forwarder whose second stage is an IntStringTail.
    /// </summary>
    [Serializable]
    internal sealed class StringIntTailCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal StringIntTailCurry(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> next = this.Inner.Invoke(value);
        return new IntStringTail(next);
      }
    }

    [Serializable]
    internal sealed partial class IntStringLeaf : FSharpFunc<int, string>
    {
      /// <summary>
      /// Holds the int-to-string function passed to the constructor, which is the only place it is
      /// set.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntStringLeaf(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
    }
  }
}
