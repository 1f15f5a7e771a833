/*
 * Wraps curried F# functions over strings (and one string-then-int pair) in closure objects. Each
 * takes one argument, passes it to its Inner function, and wraps the partial result in the next
 * stage's class, so a chain of N arguments ends in a one-argument forwarder that returns Inner's
 * final string. Apart from the calls made through them, these wrappers add no logic: applying a
 * chain to some arguments gives the same string as applying the bare inner function to them.
 * CallDoneJoiner is the one closure with its own behaviour: it holds a csid string and renders a
 * phase-2 condition through a printf format, using the StringIntAdapterB and IntStringAdapterB
 * pair.
 */
using System;
using System.Diagnostics;
using System.Numerics;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen {
public static partial class CodegenEngine {
  internal sealed partial class StringCurryStage2 : FSharpFunc<string, FSharpFunc<string, string>> {
    /// <summary>
    /// Two-string curried function this stage forwards to. The field is public and mutable, so
    /// reassigning it after construction changes what later Invoke calls reach.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    internal StringCurryStage2(FSharpFunc<string, FSharpFunc<string, string>> next)
    {
      this.Inner = next;
    }

    /// <summary>
    /// Consumes only the first of the two remaining strings. Unlike the other second stages in this
    /// file, it returns Inner's one-string remainder itself rather than a wrapper, so the last
    /// argument goes straight to the inner function.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> next = Inner.Invoke(arg);
      return next;
    }
  }

  /// <summary>
  /// Entry of a three-string chain ending in StringCurryStage2: f.Invoke(a).Invoke(b).Invoke(c)
  /// returns exactly what Inner returns for a, b and c, since no stage alters an argument or the
  /// result.
  /// </summary>
  [Serializable]
  internal sealed class SkipOrDoneFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    [DebuggerNonUserCode]
    internal SkipOrDoneFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      // Inner runs here with only the first argument, so any work it does on partial application
      // happens now, before the remaining two strings arrive.
      FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
      return new CodegenEngine.StringCurryStage2(next);
    }
  }

  /// <summary>
  /// Last stage of the string-then-int chain begun by StringIntAdapter: it forwards the int and
  /// returns Inner's string unchanged.
  /// </summary>
  [Serializable]
  internal sealed class IntStringAdapter : FSharpFunc<int, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;
    [DebuggerNonUserCode]
    internal IntStringAdapter(FSharpFunc<int, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(int arg) {
      return this.Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Consumes the string argument first and wraps the int-taking remainder in IntStringAdapter, so
  /// callers must supply the string before the int.
  /// </summary>
  [Serializable]
  internal sealed class StringIntAdapter : FSharpFunc<string, FSharpFunc<int, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;
    [DebuggerNonUserCode]
    internal StringIntAdapter(FSharpFunc<string, FSharpFunc<int, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<int, string> Invoke(string arg) {
      FSharpFunc<int, string> next = Inner.Invoke(arg);
      return new CodegenEngine.IntStringAdapter(next);
    }
  }

  /// <summary>
  /// Final link of the StringCurryEntryB chain: the third string goes to the one-argument function
  /// that Inner yielded after the first two.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncPassthrough3 : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [DebuggerNonUserCode]
    internal StringFuncPassthrough3(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(string arg) {
      return this.Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Middle stage of the StringCurryEntryB chain: it takes the second string and wraps what is left
  /// in StringFuncPassthrough3.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryStageB : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [DebuggerNonUserCode]
    internal StringCurryStageB(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> next = Inner.Invoke(arg);
      return new CodegenEngine.StringFuncPassthrough3(next);
    }
  }

  /// <summary>
  /// Entry of a three-string chain StringCurryEntryB, StringCurryStageB, StringFuncPassthrough3.
  /// Each link consumes one argument in order, leftmost first, and the string comes only from
  /// Inner.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryEntryB : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    [DebuggerNonUserCode]
    internal StringCurryEntryB(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
      return new CodegenEngine.StringCurryStageB(next);
    }
  }

  /// <summary>
  /// Final link after StringCurryStageC: it forwards the last string and returns Inner's text.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncPassthroughB : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [DebuggerNonUserCode]
    internal StringFuncPassthroughB(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(string arg) {
      return this.Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Two-string chain: the first string is applied to Inner here, and the remainder is wrapped in
  /// StringFuncPassthroughB for the second.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryStageC : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [DebuggerNonUserCode]
    internal StringCurryStageC(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> next = Inner.Invoke(arg);
      return new CodegenEngine.StringFuncPassthroughB(next);
    }
  }

  /// <summary>
  /// Final link of the StringCurryEntryC chain, reached after StringCurryStageD.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncPassthroughC : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [DebuggerNonUserCode]
    internal StringFuncPassthroughC(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(string arg) {
      return this.Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Middle stage of the StringCurryEntryC chain: it takes the second string and wraps what is left
  /// in StringFuncPassthroughC.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryStageD : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [DebuggerNonUserCode]
    internal StringCurryStageD(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> next = Inner.Invoke(arg);
      return new CodegenEngine.StringFuncPassthroughC(next);
    }
  }

  /// <summary>
  /// Entry of a three-string chain StringCurryEntryC, StringCurryStageD, StringFuncPassthroughC,
  /// consuming one string per Invoke.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryEntryC : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    [DebuggerNonUserCode]
    internal StringCurryEntryC(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
      return new CodegenEngine.StringCurryStageD(next);
    }
  }

  /// <summary>
  /// Final link after ExecIncrementFormatter: it forwards the second string and returns Inner's
  /// text.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncPassthroughD : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [DebuggerNonUserCode]
    internal StringFuncPassthroughD(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(string arg) {
      return this.Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Two-string chain: the first string goes to Inner now, and the one-string remainder is wrapped
  /// in StringFuncPassthroughD.
  /// </summary>
  [Serializable]
  internal sealed class ExecIncrementFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [DebuggerNonUserCode]
    internal ExecIncrementFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> next = Inner.Invoke(arg);
      return new CodegenEngine.StringFuncPassthroughD(next);
    }
  }

  /// <summary>
  /// Int stage that CallDoneJoiner reaches through StringIntAdapterB: it receives idxC and returns
  /// the finished formatted text.
  /// </summary>
  [Serializable]
  internal sealed class IntStringAdapterB : FSharpFunc<int, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;
    [DebuggerNonUserCode]
    internal IntStringAdapterB(FSharpFunc<int, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(int arg) {
      return this.Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Wraps the formatter CallDoneJoiner builds. Invoke takes csid, then returns an
  /// IntStringAdapterB that waits for the index.
  /// </summary>
  [Serializable]
  internal sealed class StringIntAdapterB : FSharpFunc<string, FSharpFunc<int, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;
    [DebuggerNonUserCode]
    internal StringIntAdapterB(FSharpFunc<string, FSharpFunc<int, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<int, string> Invoke(string arg) {
      FSharpFunc<int, string> next = Inner.Invoke(arg);
      return new CodegenEngine.IntStringAdapterB(next);
    }
  }

  /// <summary>
  /// Two-argument closure, taking an index and a call entry, built on the optimized closure base so
  /// a caller can pass both arguments in one call. It holds one csid, fixed when constructed.
  /// </summary>
  [Serializable]
  internal sealed class CallDoneJoiner : OptimizedClosures.FSharpFunc<int, Tuple<IrCallSpec, string, FSharpList<int>>, string> {
    /// <summary>
    /// Shared by every call on this instance. Only idxC varies per call, so all results from one
    /// joiner share the same C_&lt;csid&gt; prefix.
    /// </summary>
    public string csid;
    [DebuggerNonUserCode]
    internal CallDoneJoiner(string csid) {
      this.csid = csid;
    }
    /// <summary>
    /// The callEntry tuple is never read: the result depends only on csid and idxC. For example,
    /// with csid "7", Invoke(3, entry) yields "(C_7_3_PHASE = 2)" for any entry.
    /// </summary>
    public override string Invoke(int idxC, Tuple<IrCallSpec, string, FSharpList<int>> callEntry) {
      // A new PrintfFormat is built on every call. Its type arguments fix the argument order to
      // the format's placeholders: a string for %s, then an int for %d.
      FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("(C_%s_%d_PHASE = 2)"));
      // InvokeFast passes csid and then idxC. StringIntAdapterB is not an optimized two-argument
      // closure, so this runs as two single-argument Invoke calls through the adapter pair.
      return FSharpFunc<string, int>.InvokeFast<string>(new StringIntAdapterB(format), this.csid, idxC);
    }
  }

  /// <summary>
  /// Final link after CallsDoneFormatter: it forwards the second string and returns Inner's text.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncPassthroughE : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [DebuggerNonUserCode]
    internal StringFuncPassthroughE(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(string arg) {
      return this.Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Two-string chain: it applies the first string to Inner and wraps the remainder in
  /// StringFuncPassthroughE.
  /// </summary>
  [Serializable]
  internal sealed class CallsDoneFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [DebuggerNonUserCode]
    internal CallsDoneFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> next = Inner.Invoke(arg);
      return new CodegenEngine.StringFuncPassthroughE(next);
    }
  }

  /// <summary>
  /// Final link after WhileOkFormatter2: it forwards the second string unchanged.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncPassthroughF : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [DebuggerNonUserCode]
    internal StringFuncPassthroughF(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(string arg) {
      return this.Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Two-string chain: it applies the first string to Inner and wraps the remainder in
  /// StringFuncPassthroughF.
  /// </summary>
  [Serializable]
  internal sealed class WhileOkFormatter2 : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [DebuggerNonUserCode]
    internal WhileOkFormatter2(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> next = Inner.Invoke(arg);
      return new CodegenEngine.StringFuncPassthroughF(next);
    }
  }

  /// <summary>
  /// Last link of the six-string chain started by CurryStringLevelOuter. The sixth string goes here
  /// to the function Inner produced from the first five.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncPassthroughG : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [DebuggerNonUserCode]
    internal StringFuncPassthroughG(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(string arg) {
      return this.Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Fifth stage of the six-string chain: it consumes the fifth string and wraps the remainder in
  /// StringFuncPassthroughG.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryStageH : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [DebuggerNonUserCode]
    internal StringCurryStageH(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> next = Inner.Invoke(arg);
      return new CodegenEngine.StringFuncPassthroughG(next);
    }
  }

  /// <summary>
  /// Fourth stage of the six-string chain, with three strings still to take. It hands the rest to
  /// StringCurryStageH.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryEntryD : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    [DebuggerNonUserCode]
    internal StringCurryEntryD(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
      return new CodegenEngine.StringCurryStageH(next);
    }
  }

  /// <summary>
  /// Third stage of the six-string chain: it consumes one string and wraps the four-string
  /// remainder's successor in StringCurryEntryD.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryEntryE : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
    [DebuggerNonUserCode]
    internal StringCurryEntryE(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
      return new CodegenEngine.StringCurryEntryD(next);
    }
  }

  /// <summary>
  /// Second stage of the six-string chain: it takes the second string and wraps the remaining
  /// four-string function in StringCurryEntryE.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryEntryF : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;
    [DebuggerNonUserCode]
    internal StringCurryEntryF(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
      return new CodegenEngine.StringCurryEntryE(next);
    }
  }

  /// <summary>
  /// Outermost stage of a six-string chain. Each Invoke allocates one new wrapper around Inner's
  /// partial result, so a full application makes five wrappers: StringCurryEntryF,
  /// StringCurryEntryE, StringCurryEntryD, StringCurryStageH and StringFuncPassthroughG. The sixth
  /// call then returns Inner's own string.
  /// </summary>
  [Serializable]
  internal sealed class CurryStringLevelOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;
    [DebuggerNonUserCode]
    internal CurryStringLevelOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg) {
      // Inner receives only the first of six strings here, and the other five are supplied through
      // the wrappers that follow.
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = Inner.Invoke(arg);
      // Wrapping here keeps the next argument flowing through StringCurryEntryF instead of
      // reaching Inner's result directly. The string produced is the same either way.
      return new CodegenEngine.StringCurryEntryF(next);
    }
  }
}
}
