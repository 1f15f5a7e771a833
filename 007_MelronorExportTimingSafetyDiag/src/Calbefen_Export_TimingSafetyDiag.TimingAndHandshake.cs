/*
 * Supplies the small F# function objects that the timing-and-handshake emitter passes to list and
 * sequence operations. A two-argument closure walks a list of chart panels and appends one
 * table-of-contents tuple for each chart that the ChartIdMatcher built from that chart finds no
 * entry for, tagging each with the given index plus two. Stateless predicates select traces by
 * role or by name suffix and select works by their origin flag, and a factory turns a panel list
 * into a waveform sheet case; each of these keeps one shared Instance. The remaining classes form
 * four chains of the same shape that feed a five-argument curried string formatter one argument at
 * a time, each step wrapping the partial result in the next, narrower adapter until a plain
 * string-to-string function returns the text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag
{
  public static partial class TimingAndHandshakeEmitter
  {
    internal sealed partial class TocEntryCollector : OptimizedClosures.FSharpFunc<int, FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>, Unit>
    {
      /// <summary>
      /// Adds at most one tuple per panel, and skips a panel when the matcher built from its chart
      /// accepts any tuple already recorded. Every tuple added in one call carries the same number,
      /// idx + 2.
      /// </summary>
      public override Unit Invoke(int idx, FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>> panels)
      {
        // The tocEntries list lives on the closure, not on this call, so entries persist across
        // calls. A chart that an earlier call already recorded is skipped here too.
        TocEntryCollector collector = this;
        // Example: idx 0 stores 2 and idx 3 stores 5 in the fourth tuple field. The value is
        // computed once, before the loop, and shared by every chart added in this call.
        int arg = idx + 2;
        FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>> fSharpList = panels;
        // An F# list ends in an empty node whose tail is null. Testing the tail rather than the
        // node visits each real element and stops at that terminator. An empty panels list has a
        // null tail at once, so the loop body never runs and nothing is added.
        FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>> fSharpList1 = fSharpList.TailOrNull;
        if (fSharpList1 != null)
        {
          do
          {
            // The loop only reaches nodes with a non-null tail, which are never the empty node, so
            // the head here is a real panel and not a default value.
            Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>> head = fSharpList.HeadOrDefault;
            TimingAndHandshakeEmitter.Chart item1 = head.Item1;
            // Exists scans every recorded entry, so each panel costs time in proportion to the
            // entries gathered so far. The chart is added only when the matcher built from it
            // accepts none of them.
            if ((!SeqModule.Exists<Tuple<string, string, string, int>>((FSharpFunc<Tuple<string, string, string, int>, bool>)new TimingAndHandshakeEmitter.ChartIdMatcher(item1), (IEnumerable<Tuple<string, string, string, int>>)collector.tocEntries)))
            {
              List<Tuple<string, string, string, int>> tocEntries = collector.tocEntries;
              TimingAndHandshakeEmitter.Segment segment = item1.SegmentData;
              // The tuple is filled from the chart's segment in the order id2, kind, title, then
              // the number. Any code reading it through Item1 to Item4 relies on this order.
              tocEntries.Add(new Tuple<string, string, string, int>(segment.id2, segment.kind, segment.title, arg));
            }
            // Advance one node. The next tail is read before the loop test so that the same null
            // check ends the walk.
            fSharpList = fSharpList1;
            fSharpList1 = fSharpList.TailOrNull;
          }
          while (fSharpList1 != null);
        }
        // F# represents unit as null in compiled code, so returning null is the ordinary unit
        // result of this two-argument closure.
        return (Unit)null;
      }
    }
    /// <summary>
    /// Maps a panel list onto the waveform-sheet case of TimingPdfSheetKind without inspecting or
    /// copying the list. It reads no fields, so the single Instance below can be reused wherever
    /// this mapping is needed.
    /// </summary>
    [Serializable]
    internal sealed class WaveformSheetFactory : FSharpFunc<FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>, TimingAndHandshakeEmitter.TimingPdfSheetKind>
    {
      [DebuggerNonUserCode]
      internal WaveformSheetFactory()
      {
      }
      public override TimingAndHandshakeEmitter.TimingPdfSheetKind Invoke(FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>> panels)
      {
        return TimingAndHandshakeEmitter.TimingPdfSheetKind.NewPdfWaveformSheet(panels);
      }

      internal static readonly TimingAndHandshakeEmitter.WaveformSheetFactory Instance = new TimingAndHandshakeEmitter.WaveformSheetFactory();
    }
    /// <summary>
    /// Keeps traces whose role is anything other than the exact text SAFETY. The comparison is
    /// ordinal and case-sensitive, so "safety" passes. A null RoleText also passes, because the
    /// static string.Equals returns false when only one side is null.
    /// </summary>
    [Serializable]
    internal sealed class NotSafetyTraceFilter : FSharpFunc<TimingAndHandshakeEmitter.Trace, bool>
    {
      [DebuggerNonUserCode]
      internal NotSafetyTraceFilter()
      {
      }

      public override bool Invoke(TimingAndHandshakeEmitter.Trace t)
      {
        return (!string.Equals(t.RoleText, "SAFETY"));
      }

      internal static readonly TimingAndHandshakeEmitter.NotSafetyTraceFilter Instance = new TimingAndHandshakeEmitter.NotSafetyTraceFilter();
    }
    /// <summary>
    /// Accepts a trace when its name ends with the delegated Call target marker. The ordinal
    /// comparison matches the suffix character for character. For example, "Pump [delegated Call
    /// target]" passes, but a different casing or a trailing space fails.
    /// </summary>
    [Serializable]
    internal sealed class DelegatedCallTargetFilter : FSharpFunc<TimingAndHandshakeEmitter.Trace, bool>
    {
      [DebuggerNonUserCode]
      internal DelegatedCallTargetFilter()
      {
      }

      public override bool Invoke(TimingAndHandshakeEmitter.Trace t)
      {
        return t.NameText.EndsWith("[delegated Call target]", StringComparison.Ordinal);
      }

      internal static readonly TimingAndHandshakeEmitter.DelegatedCallTargetFilter Instance = new TimingAndHandshakeEmitter.DelegatedCallTargetFilter();
    }
    /// <summary>
    /// Predicate over IR works that returns the IsOriginWork flag unchanged, so a filter given this
    /// Instance keeps only origin works.
    /// </summary>
    [Serializable]
    internal sealed class OriginWorkFilter : FSharpFunc<IrWork, bool>
    {
      [DebuggerNonUserCode]
      internal OriginWorkFilter()
      {
      }

      public override bool Invoke(IrWork wk)
      {
        return wk.IsOriginWork;
      }

      internal static readonly TimingAndHandshakeEmitter.OriginWorkFilter Instance = new TimingAndHandshakeEmitter.OriginWorkFilter();
    }
    /// <summary>
    /// Last link of the chain started by KoreanTimingFormat. After four arguments have been
    /// applied, it forwards the final string to the wrapped function and returns the formatted
    /// text.
    /// </summary>
    [Serializable]
    internal sealed class StringAdapter : FSharpFunc<string, string>
    {
      /// <summary>
      /// Hidden from debugger variable views. It holds the partially applied formatter that this
      /// adapter delegates to.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringAdapter(FSharpFunc<string, string> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override string Invoke(string arg)
      {
        return this.wrappedFunc.Invoke(arg);
      }
    }
    /// <summary>
    /// Applies the fourth argument and wraps the one-argument function that results in
    /// StringAdapter, so callers still receive an FSharpFunc until the last string is supplied.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringCurryAdapter(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringAdapter(next);
      }
    }
    /// <summary>
    /// Applies the int, the third argument of the five, and passes the remaining two-string
    /// function to StringCurryAdapter.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryAdapter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal IntCurryAdapter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringCurryAdapter(next);
      }
    }
    /// <summary>
    /// Applies the second string argument and returns an IntCurryAdapter that waits for the int.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurryAdapter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringIntCurryAdapter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.IntCurryAdapter(next);
      }
    }
    /// <summary>
    /// Entry of the first chain. It wraps a curried formatter that takes string, string, int,
    /// string and string and returns a string. Traced through,
    /// f.Invoke(a).Invoke(b).Invoke(3).Invoke(c).Invoke(d) passes through StringIntCurryAdapter,
    /// IntCurryAdapter, StringCurryAdapter and StringAdapter in turn. Each step calls the wrapped
    /// function once with its single argument, so a partial application can be kept and reused.
    /// </summary>
    [Serializable]
    internal sealed class KoreanTimingFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal KoreanTimingFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringIntCurryAdapter(next);
      }
    }
    /// <summary>
    /// Same role as StringAdapter, for the chain started by GermanTimingFormat. The chains share no
    /// state and differ only in which numbered classes each step creates.
    /// </summary>
    [Serializable]
    internal sealed class StringAdapter2 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringAdapter2(FSharpFunc<string, string> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override string Invoke(string arg)
      {
        return this.wrappedFunc.Invoke(arg);
      }
    }
    /// <summary>
    /// Applies the fourth argument of the second chain and wraps the result in StringAdapter2.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringCurryAdapter2(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringAdapter2(next);
      }
    }
    /// <summary>
    /// Applies the int argument of the second chain and hands the rest to StringCurryAdapter2.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryAdapter2 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal IntCurryAdapter2(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringCurryAdapter2(next);
      }
    }
    /// <summary>
    /// Applies the second string of the second chain and returns an IntCurryAdapter2.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurryAdapter2 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringIntCurryAdapter2(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.IntCurryAdapter2(next);
      }
    }
    /// <summary>
    /// Entry of the second chain, with the same five-argument shape and argument order as
    /// KoreanTimingFormat. Its steps run through the classes numbered 2, ending in StringAdapter2.
    /// </summary>
    [Serializable]
    internal sealed class GermanTimingFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal GermanTimingFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringIntCurryAdapter2(next);
      }
    }
    /// <summary>
    /// Last link of the chain started by JapaneseTimingFormat. It forwards the fifth argument and
    /// returns the finished string.
    /// </summary>
    [Serializable]
    internal sealed class StringAdapter3 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringAdapter3(FSharpFunc<string, string> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override string Invoke(string arg)
      {
        return this.wrappedFunc.Invoke(arg);
      }
    }
    /// <summary>
    /// Applies the fourth argument of the third chain and wraps the result in StringAdapter3.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringCurryAdapter3(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringAdapter3(next);
      }
    }
    /// <summary>
    /// Applies the int argument of the third chain and hands the rest to StringCurryAdapter3.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryAdapter3 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal IntCurryAdapter3(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringCurryAdapter3(next);
      }
    }
    /// <summary>
    /// Applies the second string of the third chain and returns an IntCurryAdapter3.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurryAdapter3 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringIntCurryAdapter3(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.IntCurryAdapter3(next);
      }
    }
    /// <summary>
    /// Entry of the third chain, with the same string, string, int, string, string shape. Its steps
    /// run through the classes numbered 3.
    /// </summary>
    [Serializable]
    internal sealed class JapaneseTimingFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal JapaneseTimingFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringIntCurryAdapter3(next);
      }
    }
    /// <summary>
    /// Last link of the fourth chain. It forwards the final string to the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class StringAdapter4 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringAdapter4(FSharpFunc<string, string> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override string Invoke(string arg)
      {
        return this.wrappedFunc.Invoke(arg);
      }
    }
    /// <summary>
    /// Applies the fourth argument of this chain and wraps the result in StringAdapter4.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter4 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringCurryAdapter4(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringAdapter4(next);
      }
    }
    /// <summary>
    /// Applies the int argument and hands the remaining two-string function to StringCurryAdapter4.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryAdapter4 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal IntCurryAdapter4(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.StringCurryAdapter4(next);
      }
    }
    /// <summary>
    /// Top adapter of the fourth chain. It takes the second string and returns an IntCurryAdapter4,
    /// which then continues through the int and the last two strings like the other chains.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurryAdapter4 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc;
      [DebuggerNonUserCode]
      internal StringIntCurryAdapter4(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> wrappedFunc)
      {
        this.wrappedFunc = wrappedFunc;
      }

      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = this.wrappedFunc.Invoke(arg);
        return new TimingAndHandshakeEmitter.IntCurryAdapter4(next);
      }
    }
  }
}
