/*
 * Wraps curried F# functions so that each receives its arguments one Invoke at a time, and
 * supplies four stateless predicates over GrafcetIoRow values. Every wrapper stores an Inner
 * function. Its Invoke passes one argument to Inner at once and wraps the partial result in the
 * wrapper for the remaining arity, ending in a string-to-string step that returns Inner's final
 * string. The two eight-int chains differ only in their first three stages and share the wrapper
 * path from five ints down. The predicates read only string fields of the row and are reached
 * through shared static Instance fields.
 */
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;
namespace Melronor.Export.PlcOpen
{
  public static partial class GrafcetLayoutEngine
  {
    internal sealed partial class CurryStage6Alt : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>
    {
      /// <summary>
      /// Stage that takes six ints and then a string, reached from PartialSevenIntFunc. Inner
      /// already has the earlier arguments applied. The attribute hides it from debugger variable
      /// views, and DebuggerNonUserCode makes the debugger step over the constructor.
      /// </summary>
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> Inner;
      [DebuggerNonUserCode]
      internal CurryStage6Alt (FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> Invoke (int arg30)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> o;
        // Invoke is line for line the same as SixIntToStringWrapper.Invoke. Both chains therefore
        // continue through the same five stages from here. Inner is applied now, so any work Inner
        // does for this int happens at this call, not when the string finally arrives.
        o = Inner.Invoke(arg30);
        return new FiveIntToStringWrapper(o);
      }
    }

    /// <summary>
    /// Seven-int stage of the chain started by JapaneseSummaryFormat. It is the counterpart of
    /// SevenIntToStringWrapper, except that its result is a CurryStage6Alt.
    /// </summary>
    [Serializable]
    internal sealed class PartialSevenIntFunc : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Inner;
      [DebuggerNonUserCode]
      internal PartialSevenIntFunc (FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> Invoke (int arg20)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> o;
        // The constructor stores inner unchecked. A null Inner therefore only shows up as a
        // NullReferenceException here, at the first argument this stage receives.
        o = Inner.Invoke(arg20);
        return new CurryStage6Alt(o);
      }
    }

    /// <summary>
    /// Entry of a curried function taking eight ints and then a string. A full application such as
    /// f.Invoke(1).Invoke(2)…Invoke(8).Invoke(s) makes nine Invoke calls. The result passes through
    /// this class, PartialSevenIntFunc, CurryStage6Alt, then the Five- to one-int wrappers and
    /// finally StringFuncWrapper2.
    /// </summary>
    [Serializable]
    internal sealed class JapaneseSummaryFormat : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> Inner;
      [DebuggerNonUserCode]
      internal JapaneseSummaryFormat (FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Invoke (int arg10)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> o;
        o = Inner.Invoke(arg10);
        // Only the wrapper type differs from EnglishSummaryFormat.Invoke. The value Inner returns
        // for arg10 is passed on unchanged.
        return new PartialSevenIntFunc(o);
      }
    }

    /// <summary>
    /// Last stage of both eight-int chains. It takes the string argument and returns Inner's result
    /// as is, so none of these wrappers alter the produced string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper2 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFuncWrapper2 (FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke (string arg90)
      {
        return Inner.Invoke(arg90);
      }
    }

    /// <summary>
    /// Stage with one int left before the string. Invoke returns a StringFuncWrapper2 holding the
    /// function that still awaits the string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringFuncWrapper : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal IntToStringFuncWrapper (FSharpFunc<int, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke (int arg80)
      {
        FSharpFunc<string, string> a;
        a = Inner.Invoke(arg80);
        return new StringFuncWrapper2(a);
      }
    }

    /// <summary>
    /// Stage with two ints left before the string. Each Invoke consumes one int and hands the rest
    /// to IntToStringFuncWrapper.
    /// </summary>
    [Serializable]
    internal sealed class TwoIntToStringWrapper : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal TwoIntToStringWrapper (FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke (int arg70)
      {
        FSharpFunc<int, FSharpFunc<string, string>> a;
        a = Inner.Invoke(arg70);
        return new IntToStringFuncWrapper(a);
      }
    }

    /// <summary>
    /// Stage with three ints left before the string. Its result continues into
    /// TwoIntToStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class ThreeIntToStringWrapper : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;
      [DebuggerNonUserCode]
      internal ThreeIntToStringWrapper (FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke (int arg60)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> a;
        a = Inner.Invoke(arg60);
        return new TwoIntToStringWrapper(a);
      }
    }

    /// <summary>
    /// Stage with four ints left before the string. Its result continues into
    /// ThreeIntToStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class FourIntToStringWrapper : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner;
      [DebuggerNonUserCode]
      internal FourIntToStringWrapper (FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke (int arg50)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> a;
        a = Inner.Invoke(arg50);
        return new ThreeIntToStringWrapper(a);
      }
    }

    /// <summary>
    /// Stage with five ints left before the string. It is the shared stage where CurryStage6Alt and
    /// SixIntToStringWrapper both lead.
    /// </summary>
    [Serializable]
    internal sealed class FiveIntToStringWrapper : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> Inner;
      [DebuggerNonUserCode]
      internal FiveIntToStringWrapper (FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke (int arg40)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> a;
        a = Inner.Invoke(arg40);
        return new FourIntToStringWrapper(a);
      }
    }

    /// <summary>
    /// Six-int stage of the chain started by EnglishSummaryFormat.
    /// </summary>
    [Serializable]
    internal sealed class SixIntToStringWrapper : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> Inner;
      [DebuggerNonUserCode]
      internal SixIntToStringWrapper (FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> Invoke (int arg30)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> o;
        o = Inner.Invoke(arg30);
        return new FiveIntToStringWrapper(o);
      }
    }

    /// <summary>
    /// Seven-int stage of the chain started by EnglishSummaryFormat. Its result continues into
    /// SixIntToStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class SevenIntToStringWrapper : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Inner;
      [DebuggerNonUserCode]
      internal SevenIntToStringWrapper (FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> Invoke (int arg20)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> o;
        o = Inner.Invoke(arg20);
        return new SixIntToStringWrapper(o);
      }
    }

    /// <summary>
    /// Entry of the second eight-ints-then-string chain. It has the same shape as
    /// JapaneseSummaryFormat, but its second and third arguments go through SevenIntToStringWrapper
    /// and SixIntToStringWrapper instead.
    /// </summary>
    [Serializable]
    internal sealed class EnglishSummaryFormat : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> Inner;
      [DebuggerNonUserCode]
      internal EnglishSummaryFormat (FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Invoke (int arg10)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> o;
        o = Inner.Invoke(arg10);
        return new SevenIntToStringWrapper(o);
      }
    }

    /// <summary>
    /// Accepts a row only when it has a usable address and a direction.
    /// </summary>
    [Serializable]
    internal sealed class BoundIoRowPredicate : FSharpFunc<GrafcetIoRow, bool>
    {
      /// <summary>
      /// The class has no fields, so this one shared instance serves every caller. The result
      /// depends only on the row passed in.
      /// </summary>
      internal static readonly BoundIoRowPredicate Instance = new BoundIoRowPredicate();
      [DebuggerNonUserCode]
      internal BoundIoRowPredicate ()
      {
      }
      public override bool Invoke (GrafcetIoRow r)
      {
        // Both sentinels are compared by exact, case-sensitive string equality. An address of
        // "UNBOUND" returns false, as does a direction of "NONE". A lowercase "unbound" passes
        // this test.
        if (r.addressValue != "UNBOUND" && r.directionValue != "NONE")
        {
          // Reached only when neither sentinel matched. An address of null, "" or "  " is still
          // rejected here, so for example address "" with any direction other than "NONE" gives
          // false.
          return !string.IsNullOrWhiteSpace(r.addressValue);
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Final step of PrefixedIndexFormatter. It takes the int and returns Inner's string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder : FSharpFunc<int, string>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;
      [DebuggerNonUserCode]
      internal IntToStringForwarder (FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke (int arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried function taking a string and then an int. Invoke applies the string to Inner at once
    /// and wraps the remaining int step in IntToStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class PrefixedIndexFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;
      [DebuggerNonUserCode]
      internal PrefixedIndexFormatter (FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, string> Invoke (string arg10)
      {
        FSharpFunc<int, string> a;
        a = Inner.Invoke(arg10);
        return new IntToStringForwarder(a);
      }
    }

    /// <summary>
    /// Stateless predicate, shared through Instance, that selects rows by their address basis.
    /// </summary>
    [Serializable]
    internal sealed class ConnectorRowFilter : FSharpFunc<GrafcetIoRow, bool>
    {
      internal static readonly ConnectorRowFilter Instance = new ConnectorRowFilter();
      [DebuggerNonUserCode]
      internal ConnectorRowFilter ()
      {
      }
      public override bool Invoke (GrafcetIoRow r)
      {
        // String == is an ordinal, case-sensitive comparison, so "observe_guard" gives false. A
        // null addressBasisValue also gives false without throwing.
        return r.addressBasisValue == "OBSERVE_GUARD";
      }
    }

    /// <summary>
    /// Selects a row when its system kind is passive or its address basis marks a declared incoming
    /// call.
    /// </summary>
    [Serializable]
    internal sealed class ActionRowFilter : FSharpFunc<GrafcetIoRow, bool>
    {
      internal static readonly ActionRowFilter Instance = new ActionRowFilter();
      [DebuggerNonUserCode]
      internal ActionRowFilter ()
      {
      }
      public override bool Invoke (GrafcetIoRow r)
      {
        // The kind check ignores case, so "PASSIVE" and "passive" both return true. Because Equals
        // is called on the field itself, systemKindValue must be non-null here.
        if (r.systemKindValue.Equals("Passive", StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }
        else
        {
          // Reached only for rows whose kind is not passive. The basis test is exact and
          // case-sensitive.
          return r.addressBasisValue == "DECLARED_INCOMING_CALL_IO";
        }
      }
    }

    /// <summary>
    /// Stateless predicate, shared through Instance, that selects rows by their address basis.
    /// </summary>
    [Serializable]
    internal sealed class InterlockRowFilter : FSharpFunc<GrafcetIoRow, bool>
    {
      internal static readonly InterlockRowFilter Instance = new InterlockRowFilter();
      [DebuggerNonUserCode]
      internal InterlockRowFilter ()
      {
      }
      public override bool Invoke (GrafcetIoRow r)
      {
        // True only for the exact basis "DECLARED_WORK_IO". Any difference in case, or a null
        // basis, gives false.
        return r.addressBasisValue == "DECLARED_WORK_IO";
      }
    }

    /// <summary>
    /// Final step of MiddleDotJoiner. It takes the second string and returns Inner's result
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder2 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFuncForwarder2 (FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke (string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried function of two strings. Invoke applies the first string to Inner right away and
    /// returns a StringFuncForwarder2 that waits for the second.
    /// </summary>
    [Serializable]
    internal sealed class MiddleDotJoiner : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable (DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal MiddleDotJoiner (FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke (string arg10)
      {
        FSharpFunc<string, string> a;
        a = Inner.Invoke(arg10);
        return new StringFuncForwarder2(a);
      }
    }

  }
}
