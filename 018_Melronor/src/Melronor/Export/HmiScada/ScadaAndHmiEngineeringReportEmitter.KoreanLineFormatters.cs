/*
 * Splits curried functions into chains of one-argument function objects used to format report
 * lines, and supplies sort keys, comparers and row mappers for schedule rows, works and vendor tag
 * sets. Each adapter holds an inner function. Its Invoke passes one argument to that function and
 * wraps the partly applied result in the next adapter, until the last link returns the string. The
 * adapters only forward arguments in order and add no logic of their own. Selectors, mappers and
 * comparers keep no state, so each exposes one static shared instance for reuse.
 */
using System;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada
{
  public static partial class ScadaAndHmiEngineeringReportEmitter
  {
    internal sealed partial class KoNodeSummaryFormatter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
    {
      /// <summary>
      /// Five-argument curried function that gets the arguments one at a time; it is public and
      /// mutable, and nothing here checks it for null, so a null Inner fails only when Invoke runs.
      /// </summary>
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

      internal KoNodeSummaryFormatter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner)
      {
        Inner = inner;
      }

      /// <summary>
      /// Applies the first of the five int arguments to Inner and wraps the remaining four-argument
      /// function in KoHmiMenuFormatter.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int first)
      {
        // Only the first argument reaches Inner here. A full call
        // f.Invoke(1).Invoke(2).Invoke(3).Invoke(4).Invoke(5) then passes through
        // KoHmiMenuFormatter, ThreeIntToStringBinder, IntIntToStringSecondBinder and
        // IntToStringForwarder4, each binding one more int, before the string comes back.
        var rest = Inner.Invoke(first);
        return new KoHmiMenuFormatter(rest);
      }
    }

    /// <summary>
    /// Last link of the KoCriticalPathFormatter chain: hands the string to the already bound
    /// function and returns its result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionWrapper2 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> InnerFunction;

      internal StringFunctionWrapper2(FSharpFunc<string, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(string value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Middle link of the KoCriticalPathFormatter chain: binds the second int and wraps what
    /// remains, a string-to-string function, in StringFunctionWrapper2.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringFunctionBinder : FSharpFunc<int, FSharpFunc<string, string>>
    {
      public FSharpFunc<int, FSharpFunc<string, string>> InnerFunction;

      internal IntToStringFunctionBinder(FSharpFunc<int, FSharpFunc<string, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<string, string> Invoke(int value) =>
        new StringFunctionWrapper2(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Head of a three-argument chain (int, int, string). For f.Invoke(a).Invoke(b).Invoke(s), a is
    /// bound here, b in IntToStringBinder, and s in StringFunctionWrapper2, which produces the
    /// text.
    /// </summary>
    [Serializable]
    internal sealed class KoCriticalPathFormatter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunction;

      internal KoCriticalPathFormatter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int value) =>
        new IntToStringFunctionBinder(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Final link for KoArcReceiptFormatter: applies the second int and returns the string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapper6 : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> InnerFunction;

      internal IntToStringWrapper6(FSharpFunc<int, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(int value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Two-int chain head: binds the first int and returns IntToStringWrapper6 to take the second.
    /// </summary>
    [Serializable]
    internal sealed class KoArcReceiptFormatter : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

      internal KoArcReceiptFormatter(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(int value) =>
        new IntToStringWrapper6(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Last of the five-int chain started by KoNodeSummaryFormatter: applies the fifth int and
    /// yields the formatted line.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder4 : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> InnerFunction;

      internal IntToStringForwarder4(FSharpFunc<int, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(int value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Binds the fourth int of the five-int chain, or the second of a ThreeIntToStringBinder chain,
    /// and passes the rest on to IntToStringForwarder4.
    /// </summary>
    [Serializable]
    internal sealed class IntIntToStringSecondBinder : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

      internal IntIntToStringSecondBinder(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(int value) =>
        new IntToStringForwarder4(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Binds one int of a three-int curried function and returns IntIntToStringSecondBinder for the
    /// last two.
    /// </summary>
    [Serializable]
    internal sealed class ThreeIntToStringBinder : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunction;

      internal ThreeIntToStringBinder(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int value) =>
        new IntIntToStringSecondBinder(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Binds the second of the five ints when reached from KoNodeSummaryFormatter, or serves as the
    /// head of a four-int chain on its own.
    /// </summary>
    [Serializable]
    internal sealed class KoHmiMenuFormatter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> InnerFunction;

      internal KoHmiMenuFormatter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int value) =>
        new ThreeIntToStringBinder(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Final link of the KoAlarmCountFormatter chain: applies the second int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringDelegateWrapper : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> InnerFunction;

      internal IntToStringDelegateWrapper(FSharpFunc<int, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(int value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Two-int chain head, built like KoArcReceiptFormatter but ending in
    /// IntToStringDelegateWrapper.
    /// </summary>
    [Serializable]
    internal sealed class KoAlarmCountFormatter : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

      internal KoAlarmCountFormatter(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(int value) =>
        new IntToStringDelegateWrapper(InnerFunction.Invoke(value));
    }

    // Sort key of a schedule row: earliest start, then work id.
    [Serializable]
    internal sealed class ScheduleRowKeySelector : FSharpFunc<CpmScheduleRow, Tuple<int, string>>
    {
      internal ScheduleRowKeySelector()
      {
      }

      /// <summary>
      /// Start time is the first tuple item and the work id the second, so two rows that share an
      /// esMs of 0, say ids "B" and "A", are kept apart only by the id.
      /// </summary>
      public override Tuple<int, string> Invoke(CpmScheduleRow row) =>
        new Tuple<int, string>(row.esMs, row.workId);

      internal static readonly ScheduleRowKeySelector SharedSelector = new ScheduleRowKeySelector();
    }

    // Orders schedule rows by their three-part key, largest first.
    [Serializable]
    internal sealed class ScheduleRowComparer2 : OptimizedClosures.FSharpFunc<CpmScheduleRow, CpmScheduleRow, int>
    {
      internal ScheduleRowComparer2()
      {
      }

      public override int Invoke(CpmScheduleRow a, CpmScheduleRow b)
      {
        // Both keys come from ScheduleSortKey, so any change to that key changes this ordering
        // too.
        var keyOfB = ScheduleSortKey(b);
        var keyOfA = ScheduleSortKey(a);
        // b is compared to a rather than a to b, which reverses the natural order. If b's first
        // item is the larger, this yields 1 and a sorts after b. Math.Sign reduces any CompareTo
        // magnitude to -1, 0 or 1.
        int byFirst = Math.Sign(keyOfB.Item1.CompareTo(keyOfA.Item1));
        // Only a tie on the first item falls through to the second, and only a tie on both reaches
        // the third. Rows equal on all three items return 0.
        if (byFirst != 0) return byFirst;
        int bySecond = Math.Sign(keyOfB.Item2.CompareTo(keyOfA.Item2));
        if (bySecond != 0) return bySecond;
        return Math.Sign(keyOfB.Item3.CompareTo(keyOfA.Item3));
      }

      internal static readonly ScheduleRowComparer2 SharedComparer = new ScheduleRowComparer2();
    }

    /// <summary>
    /// Final link of the ThreeIntToStringPartialBinder chain: applies the third int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarderThree : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> InnerFunction;

      internal IntToStringForwarderThree(FSharpFunc<int, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(int value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Binds the second int of the ThreeIntToStringPartialBinder chain and wraps the rest in
    /// IntToStringForwarderThree.
    /// </summary>
    [Serializable]
    internal sealed class IntIntToStringBinderAlt : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

      internal IntIntToStringBinderAlt(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(int value) =>
        new IntToStringForwarderThree(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Head of a second three-int chain. It has the same shape as ThreeIntToStringBinder but ends
    /// in different wrapper types.
    /// </summary>
    [Serializable]
    internal sealed class ThreeIntToStringPartialBinder : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunction;

      internal ThreeIntToStringPartialBinder(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int value) =>
        new IntIntToStringBinderAlt(InnerFunction.Invoke(value));
    }

    [Serializable]
    internal sealed partial class VendorHmiTagSetSelector : FSharpFunc<VendorHmiTagSet, Tuple<string, string, string, string, string>>
    {
      internal VendorHmiTagSetSelector()
      {
      }

      /// <summary>
      /// A generated vendor tag set: manufacturer, designer tool, tag and alarm counts.
      /// </summary>
      public override Tuple<string, string, string, string, string> Invoke(VendorHmiTagSet set) =>
        new Tuple<string, string, string, string, string>(set.vendorName, set.designerTool, set.tagCount.ToString(System.Globalization.CultureInfo.InvariantCulture), set.alarmCount.ToString(System.Globalization.CultureInfo.InvariantCulture), "GENERATED");

      /// <summary>
      /// Shared instance. Invoke formats both counts with the invariant culture, so the digits do
      /// not depend on the current thread culture, and always puts "GENERATED" in the fifth slot.
      /// </summary>
      internal static readonly VendorHmiTagSetSelector SharedSelector = new VendorHmiTagSetSelector();
    }

    // A vendor without a generated tag set: category and variant only.
    [Serializable]
    internal sealed class VendorDescriptorRowMapper : FSharpFunc<VendorHmiTagExporters.VendorDescriptor, Tuple<string, string, string, string, string>>
    {
      internal VendorDescriptorRowMapper()
      {
      }

      /// <summary>
      /// Gives the same five-string tuple shape as VendorHmiTagSetSelector, so both kinds of vendor
      /// can feed one list of rows. The two count columns hold a dash and the status is
      /// "NOT_REQUESTED".
      /// </summary>
      public override Tuple<string, string, string, string, string> Invoke(VendorHmiTagExporters.VendorDescriptor descriptor) =>
        new Tuple<string, string, string, string, string>(descriptor.categoryName, descriptor.variantName, "—", "—", "NOT_REQUESTED");

      internal static readonly VendorDescriptorRowMapper SharedMapper = new VendorDescriptorRowMapper();
    }

    // Longest work first.
    [Serializable]
    internal sealed class IrWorkDurationComparer : OptimizedClosures.FSharpFunc<IrWork, IrWork, int>
    {
      internal IrWorkDurationComparer()
      {
      }

      /// <summary>
      /// Reversed comparison: with DurationMs of 200 for a and 500 for b, b.CompareTo(a) is
      /// positive, the result is 1, and the 500 ms work sorts ahead. Equal durations return 0 and
      /// leave the order to the sort.
      /// </summary>
      public override int Invoke(IrWork a, IrWork b) =>
        Math.Sign(b.DurationMs.CompareTo(a.DurationMs));

      internal static readonly IrWorkDurationComparer SharedComparer = new IrWorkDurationComparer();
    }

    /// <summary>
    /// Final link of the DoubleDoubleToStringBinder chain: applies the second double.
    /// </summary>
    [Serializable]
    internal sealed class DoubleToStringWrapper : FSharpFunc<double, string>
    {
      public FSharpFunc<double, string> InnerFunction;

      internal DoubleToStringWrapper(FSharpFunc<double, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(double value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Two-double chain head: binds the first double and returns DoubleToStringWrapper for the
    /// second.
    /// </summary>
    [Serializable]
    internal sealed class DoubleDoubleToStringBinder : FSharpFunc<double, FSharpFunc<double, string>>
    {
      public FSharpFunc<double, FSharpFunc<double, string>> InnerFunction;

      internal DoubleDoubleToStringBinder(FSharpFunc<double, FSharpFunc<double, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, string> Invoke(double value) =>
        new DoubleToStringWrapper(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Final link of the DoubleToStringPartialBinder chain.
    /// </summary>
    [Serializable]
    internal sealed class DoubleToStringForwarder : FSharpFunc<double, string>
    {
      public FSharpFunc<double, string> InnerFunction;

      internal DoubleToStringForwarder(FSharpFunc<double, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(double value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Second two-double chain head, shaped like DoubleDoubleToStringBinder but ending in
    /// DoubleToStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class DoubleToStringPartialBinder : FSharpFunc<double, FSharpFunc<double, string>>
    {
      public FSharpFunc<double, FSharpFunc<double, string>> InnerFunction;

      internal DoubleToStringPartialBinder(FSharpFunc<double, FSharpFunc<double, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, string> Invoke(double value) =>
        new DoubleToStringForwarder(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Final link of the StringIntToStringBinder chain: applies the int after the string has been
    /// bound.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringLabelWrapper : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> InnerFunction;

      internal IntToStringLabelWrapper(FSharpFunc<int, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(int value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Head of a (string, int) chain: binds the string first, then IntToStringLabelWrapper takes
    /// the int.
    /// </summary>
    [Serializable]
    internal sealed class StringIntToStringBinder : FSharpFunc<string, FSharpFunc<int, string>>
    {
      public FSharpFunc<string, FSharpFunc<int, string>> InnerFunction;

      internal StringIntToStringBinder(FSharpFunc<string, FSharpFunc<int, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(string value) =>
        new IntToStringLabelWrapper(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Last link of the StringIntIntToStringBinder chain: applies the second int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringTagWrapper : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> InnerFunction;

      internal IntToStringTagWrapper(FSharpFunc<int, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(int value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Binds the first int after the string and leaves the last int to IntToStringTagWrapper.
    /// </summary>
    [Serializable]
    internal sealed class IntIntToStringTagBinder : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> InnerFunction;

      internal IntIntToStringTagBinder(FSharpFunc<int, FSharpFunc<int, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(int value) =>
        new IntToStringTagWrapper(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Head of a (string, int, int) chain. For f.Invoke(s).Invoke(x).Invoke(y), s is bound here, x
    /// in IntIntToStringTagBinder, and y in IntToStringTagWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringIntIntToStringBinder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunction;

      internal StringIntIntToStringBinder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value) =>
        new IntIntToStringTagBinder(InnerFunction.Invoke(value));
    }

    /// <summary>
    /// Final link of the CurriedIntStringFunc chain: applies the string after the int.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringWrapper3 : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> InnerFunction;

      internal StringToStringWrapper3(FSharpFunc<string, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(string value) => InnerFunction.Invoke(value);
    }

    /// <summary>
    /// Head of an (int, string) chain with the same shape as IntToStringBinder. It binds the int
    /// and returns StringToStringWrapper3 for the string.
    /// </summary>
    [Serializable]
    internal sealed class CurriedIntStringFunc : FSharpFunc<int, FSharpFunc<string, string>>
    {
      public FSharpFunc<int, FSharpFunc<string, string>> InnerFunction;

      internal CurriedIntStringFunc(FSharpFunc<int, FSharpFunc<string, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<string, string> Invoke(int value) =>
        new StringToStringWrapper3(InnerFunction.Invoke(value));
    }
  }
}
