/*
 * Provides the small function objects that HostScada's layout, indexing and JSON code passes to F#
 * list and map operations. Curried wrapper chains take string or double arguments one at a time,
 * pass each one to an inner function and wrap what remains, so the final string is whatever the
 * innermost function returns. Layout helpers call stepLayout for a step's width and height, place
 * devices in one horizontal row and reduce coordinates with Math.Min or Math.Max. Key selectors
 * turn steps, devices and I/O bindings into (key, value) pairs, and predicates match device
 * instance ids or diagnostics whose severity is exactly "error".
 */
using System;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostScada
  {
    internal sealed partial class StringCurry2Last : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      /// <summary>
      /// Middle link of a four-string curried chain started by StringCurryStart; it holds the
      /// three-argument function that ThreePartNamer returned for the first string.
      /// </summary>
      internal StringCurry2Last(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        Inner = inner;
      }

      /// <summary>
      /// Applies the second string to Inner and wraps the two-argument remainder in
      /// StringCurry3Alt, which takes the last two strings; the string that finally comes out is
      /// produced by the innermost function, not by these wrappers.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
        return new StringCurry3Alt(next);
      }
    }

    /// <summary>
    /// Entry point of the string chain: for f(a)(b)(c)(d), a goes to ThreePartNamer, b goes through
    /// StringCurry2Last, and c and d go through StringCurry3Alt, one Invoke per argument.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryStart : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      /// <summary>
      /// The class has no fields, so one shared Default instance serves every caller.
      /// </summary>
      internal static readonly StringCurryStart Default = new StringCurryStart();

      internal StringCurryStart()
      {
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = ThreePartNamer.Invoke(arg);
        return new StringCurry2Last(next);
      }
    }

    /// <summary>
    /// Maps a placed step to its work Id and a bounds rectangle (x, y, width, height); the position
    /// comes from the step's x4 and y fields, and the size is recomputed by stepLayout on every
    /// call from the work Id and the step's calls.
    /// </summary>
    [Serializable]
    internal sealed class StepLayoutLabelBounds : FSharpFunc<StepInst, Tuple<string, Tuple<double, double, double, double>>>
    {
      internal static readonly StepLayoutLabelBounds Default = new StepLayoutLabelBounds();

      internal StepLayoutLabelBounds()
      {
      }

      public override Tuple<string, Tuple<double, double, double, double>> Invoke(StepInst s)
      {
        // Only the first two items of the layout tuple are read here; the two lists and the fourth
        // double are ignored.
        Tuple<double, double, FSharpList<string>, double, FSharpList<Tuple<string, FSharpList<string>, double>>> layout = stepLayout(s.work.Id, s.calls);
        double width = layout.Item1;
        double height = layout.Item2;
        // The key is the plain Id, not QualifiedId, so two steps whose works share an Id produce
        // the same key.
        return new Tuple<string, Tuple<double, double, double, double>>(s.work.Id, new Tuple<double, double, double, double>(s.x4, s.y, width, height));
      }
    }

    /// <summary>
    /// Binary minimum for reducing doubles, for example step y values from StepYSelector to find
    /// the topmost step; Math.Min returns NaN if either side is NaN, so one NaN coordinate makes
    /// the whole reduction NaN.
    /// </summary>
    [Serializable]
    internal sealed class MinOfDoubles : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal static readonly MinOfDoubles Default = new MinOfDoubles();

      internal MinOfDoubles()
      {
      }

      public override double Invoke(double e1, double e2)
      {
        return Math.Min(e1, e2);
      }
    }

    /// <summary>
    /// Projects a step to its y coordinate as stored, with no lane offset added.
    /// </summary>
    [Serializable]
    internal sealed class StepYSelector : FSharpFunc<StepInst, double>
    {
      internal static readonly StepYSelector Default = new StepYSelector();

      internal StepYSelector()
      {
      }

      public override double Invoke(StepInst s)
      {
        return s.y;
      }
    }

    /// <summary>
    /// Last link of the five-double chain: it passes the fifth value to the one-argument function
    /// left after the first four were applied and returns that string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class DoubleToStringApplied : FSharpFunc<double, string>
    {
      public FSharpFunc<double, string> InnerFunction;

      internal DoubleToStringApplied(FSharpFunc<double, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(double arg)
      {
        return InnerFunction.Invoke(arg);
      }
    }

    /// <summary>
    /// Fourth link of the five-double chain: applies one double and wraps the remaining
    /// one-argument function in DoubleToStringApplied.
    /// </summary>
    [Serializable]
    internal sealed class DoubleToStringCurried : FSharpFunc<double, FSharpFunc<double, string>>
    {
      public FSharpFunc<double, FSharpFunc<double, string>> InnerFunction;

      internal DoubleToStringCurried(FSharpFunc<double, FSharpFunc<double, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, string> Invoke(double arg)
      {
        FSharpFunc<double, string> next = InnerFunction.Invoke(arg);
        return new DoubleToStringApplied(next);
      }
    }

    /// <summary>
    /// Third link: applies one double and hands the two-argument remainder to
    /// DoubleToStringCurried.
    /// </summary>
    [Serializable]
    internal sealed class DoubleCurry3Partial : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>
    {
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> InnerFunction;

      internal DoubleCurry3Partial(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(double arg)
      {
        FSharpFunc<double, FSharpFunc<double, string>> next = InnerFunction.Invoke(arg);
        return new DoubleToStringCurried(next);
      }
    }

    /// <summary>
    /// Second link: applies one double and wraps the three-argument remainder in
    /// DoubleCurry3Partial.
    /// </summary>
    [Serializable]
    internal sealed class DoubleCurry4Partial : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>
    {
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> InnerFunction;

      internal DoubleCurry4Partial(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> Invoke(double arg)
      {
        FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> next = InnerFunction.Invoke(arg);
        return new DoubleCurry3Partial(next);
      }
    }

    /// <summary>
    /// Head of a five-double curried chain; f(a)(b)(c)(d)(e) moves through DoubleCurry5Partial,
    /// DoubleCurry4Partial, DoubleCurry3Partial, DoubleToStringCurried and DoubleToStringApplied,
    /// one argument per Invoke, and each step allocates one wrapper. The wrappers never reassign
    /// InnerFunction after construction, so a partly applied wrapper can be invoked again with
    /// different later arguments.
    /// </summary>
    [Serializable]
    internal sealed class DoubleCurry5Partial : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>
    {
      /// <summary>
      /// Public and writable; each later link captures the function returned at its own step rather
      /// than reading this field again.
      /// </summary>
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>> InnerFunction;

      internal DoubleCurry5Partial(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> Invoke(double arg)
      {
        FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> next = InnerFunction.Invoke(arg);
        return new DoubleCurry4Partial(next);
      }
    }

    /// <summary>
    /// Final link of the seven-double chain, returning the inner function's string for the seventh
    /// value.
    /// </summary>
    [Serializable]
    internal sealed class DoubleFormatApplied : FSharpFunc<double, string>
    {
      public FSharpFunc<double, string> InnerFunction;

      internal DoubleFormatApplied(FSharpFunc<double, string> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override string Invoke(double arg)
      {
        return InnerFunction.Invoke(arg);
      }
    }

    /// <summary>
    /// Sixth link: applies one double and wraps the remainder in DoubleFormatApplied.
    /// </summary>
    [Serializable]
    internal sealed class DoubleFormatCurried : FSharpFunc<double, FSharpFunc<double, string>>
    {
      public FSharpFunc<double, FSharpFunc<double, string>> InnerFunction;

      internal DoubleFormatCurried(FSharpFunc<double, FSharpFunc<double, string>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, string> Invoke(double arg)
      {
        FSharpFunc<double, string> next = InnerFunction.Invoke(arg);
        return new DoubleFormatApplied(next);
      }
    }

    /// <summary>
    /// Fifth link: applies one double and wraps the two-argument remainder in DoubleFormatCurried.
    /// </summary>
    [Serializable]
    internal sealed class DoubleCurry3Formatter : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>
    {
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> InnerFunction;

      internal DoubleCurry3Formatter(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(double arg)
      {
        FSharpFunc<double, FSharpFunc<double, string>> next = InnerFunction.Invoke(arg);
        return new DoubleFormatCurried(next);
      }
    }

    /// <summary>
    /// Fourth link: applies one double and forwards the remainder to DoubleCurry3Formatter.
    /// </summary>
    [Serializable]
    internal sealed class DoubleCurry4Formatter : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>
    {
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> InnerFunction;

      internal DoubleCurry4Formatter(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> Invoke(double arg)
      {
        FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> next = InnerFunction.Invoke(arg);
        return new DoubleCurry3Formatter(next);
      }
    }

    /// <summary>
    /// Third link: applies one double and forwards the remainder to DoubleCurry4Formatter.
    /// </summary>
    [Serializable]
    internal sealed class DoubleCurry5Formatter : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>
    {
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>> InnerFunction;

      internal DoubleCurry5Formatter(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> Invoke(double arg)
      {
        FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>> next = InnerFunction.Invoke(arg);
        return new DoubleCurry4Formatter(next);
      }
    }

    /// <summary>
    /// Second link: applies one double and forwards the remainder to DoubleCurry5Formatter.
    /// </summary>
    [Serializable]
    internal sealed class DoubleCurry6Formatter : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>>
    {
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>> InnerFunction;

      internal DoubleCurry6Formatter(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>> Invoke(double arg)
      {
        FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>> next = InnerFunction.Invoke(arg);
        return new DoubleCurry5Formatter(next);
      }
    }

    /// <summary>
    /// Head of a seven-double curried chain, built like DoubleCurry5Partial but two links longer:
    /// 7Formatter, 6, 5, 4, 3Formatter, DoubleFormatCurried, DoubleFormatApplied, one double per
    /// Invoke. Applying fewer than seven values leaves a function, not a string.
    /// </summary>
    [Serializable]
    internal sealed class DoubleCurry7Formatter : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>>>
    {
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>>> InnerFunction;

      internal DoubleCurry7Formatter(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>>> innerFunction)
      {
        InnerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>> Invoke(double arg)
      {
        FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>> next = InnerFunction.Invoke(arg);
        return new DoubleCurry6Formatter(next);
      }
    }

    /// <summary>
    /// Pairs each step with its work's QualifiedId to build (key, step) tuples for a lookup; no
    /// duplicate check happens here, so colliding keys are left to whatever consumes the pairs.
    /// </summary>
    [Serializable]
    internal sealed class StepKeyedByQualifiedId : FSharpFunc<StepInst, Tuple<string, StepInst>>
    {
      internal static readonly StepKeyedByQualifiedId Default = new StepKeyedByQualifiedId();

      internal StepKeyedByQualifiedId()
      {
      }

      public override Tuple<string, StepInst> Invoke(StepInst step)
      {
        return new Tuple<string, StepInst>(step.work.QualifiedId, step);
      }
    }

    /// <summary>
    /// Pairs each device with its instanceId, the same field that DeviceUseMatcher and
    /// DeviceUsageMatcher compare.
    /// </summary>
    [Serializable]
    internal sealed class DeviceKeyedById : FSharpFunc<DeviceInst, Tuple<string, DeviceInst>>
    {
      internal static readonly DeviceKeyedById Default = new DeviceKeyedById();

      internal DeviceKeyedById()
      {
      }

      public override Tuple<string, DeviceInst> Invoke(DeviceInst device)
      {
        return new Tuple<string, DeviceInst>(device.instanceId, device);
      }
    }

    /// <summary>
    /// Projects a work to its plain Id rather than its QualifiedId.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector2 : FSharpFunc<IrWork, string>
    {
      internal static readonly WorkIdSelector2 Default = new WorkIdSelector2();

      internal WorkIdSelector2()
      {
      }

      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }

    /// <summary>
    /// Captures one device and tests whether a DeviceUse refers to it by instanceId; string.Equals
    /// here compares ordinally and case-sensitively, and two null ids count as equal.
    /// </summary>
    [Serializable]
    internal sealed class DeviceUseMatcher : FSharpFunc<DeviceUse, bool>
    {
      public DeviceInst Device;

      internal DeviceUseMatcher(DeviceInst device)
      {
        Device = device;
      }

      public override bool Invoke(DeviceUse usage)
      {
        return string.Equals(usage.instanceId, Device.instanceId);
      }
    }

    /// <summary>
    /// Keys each I/O binding entry by its QualifiedId, the same kind of key that
    /// StepKeyedByQualifiedId uses for steps.
    /// </summary>
    [Serializable]
    internal sealed class BindingKeySelector : FSharpFunc<IoBindingEntry, Tuple<string, IoBindingEntry>>
    {
      internal static readonly BindingKeySelector Default = new BindingKeySelector();

      internal BindingKeySelector()
      {
      }

      public override Tuple<string, IoBindingEntry> Invoke(IoBindingEntry b)
      {
        return new Tuple<string, IoBindingEntry>(b.QualifiedId, b);
      }
    }

    /// <summary>
    /// Turns a work's Id into a JsonNode string value.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdToJsonValue : FSharpFunc<IrWork, JsonNode>
    {
      internal static readonly WorkIdToJsonValue Default = new WorkIdToJsonValue();

      internal WorkIdToJsonValue()
      {
      }

      public override JsonNode Invoke(IrWork w)
      {
        return JsonValue.Create(w.Id);
      }
    }

    /// <summary>
    /// Same conversion for a string that is already extracted.
    /// </summary>
    [Serializable]
    internal sealed class NameToJsonNode : FSharpFunc<string, JsonNode>
    {
      internal static readonly NameToJsonNode Default = new NameToJsonNode();

      internal NameToJsonNode()
      {
      }

      public override JsonNode Invoke(string c)
      {
        return JsonValue.Create(c);
      }
    }

    /// <summary>
    /// Lookup from a name to an optional string; it ignores the name and returns null, which F#
    /// reads as None, so every lookup through it finds nothing.
    /// </summary>
    [Serializable]
    internal sealed class KindSourceLookup : FSharpFunc<string, FSharpOption<string>>
    {
      internal static readonly KindSourceLookup Default = new KindSourceLookup();

      internal KindSourceLookup()
      {
      }

      public override FSharpOption<string> Invoke(string name)
      {
        return null;
      }
    }

    /// <summary>
    /// Binary maximum for reductions; combined with StepHeightSelector it gives the lowest step
    /// bottom in a lane, and like Math.Min it lets a NaN take over the result.
    /// </summary>
    [Serializable]
    internal sealed class MaxLaneStepFolder : OptimizedClosures.FSharpFunc<double, double, double>
    {
      internal static readonly MaxLaneStepFolder Default = new MaxLaneStepFolder();

      internal MaxLaneStepFolder()
      {
      }

      public override double Invoke(double e1, double e2)
      {
        return Math.Max(e1, e2);
      }
    }

    /// <summary>
    /// Gives the y of a step's bottom edge: laneStepY plus the height (second tuple item) from
    /// stepLayout, so every step is measured from the same lane offset and its own y field is not
    /// used.
    /// </summary>
    [Serializable]
    internal sealed class StepHeightSelector : FSharpFunc<StepInst, double>
    {
      internal static readonly StepHeightSelector Default = new StepHeightSelector();

      internal StepHeightSelector()
      {
      }

      public override double Invoke(StepInst step)
      {
        Tuple<double, double, FSharpList<string>, double, FSharpList<Tuple<string, FSharpList<string>, double>>> layout = stepLayout(step.work.Id, step.calls);
        return laneStepY + layout.Item2;
      }
    }

    /// <summary>
    /// Places devices left to right in one row at a fixed y. For zero-based index i, x = 40 + i ×
    /// (devW + devGap): index 0 sits at 40 and index 1 at 40 + devW + devGap, so neighbours are
    /// devGap apart. Width and height are reset to devW and devH, all other fields are copied into
    /// a new DeviceInst, and the input device is left as it was.
    /// </summary>
    [Serializable]
    internal sealed class DeviceLaneLayout : OptimizedClosures.FSharpFunc<int, DeviceInst, DeviceInst>
    {
      /// <summary>
      /// Shared y for the whole row, fixed when this function object is created.
      /// </summary>
      public double deviceLaneY;

      internal DeviceLaneLayout(double deviceLaneY)
      {
        this.deviceLaneY = deviceLaneY;
      }

      public override DeviceInst Invoke(int index, DeviceInst device)
      {
        return new DeviceInst(device.instanceId, device.name, device.kind, 40.0 + index * (devW + devGap), deviceLaneY, devW, devH, device.works2, device.alias, device.pairRight, device.calledBy);
      }
    }

    /// <summary>
    /// Keeps diagnostics whose Severity is exactly "error"; the ordinal comparison means "Error" or
    /// "ERROR" does not match, and a null Severity is rejected.
    /// </summary>
    [Serializable]
    internal sealed class DiagnosticPredicate : FSharpFunc<Diagnostic, bool>
    {
      internal static readonly DiagnosticPredicate Default = new DiagnosticPredicate();

      internal DiagnosticPredicate()
      {
      }

      public override bool Invoke(Diagnostic d)
      {
        return string.Equals(d.Severity, "error");
      }
    }

    /// <summary>
    /// Works the other way from DeviceUseMatcher: captures one DeviceUse and tests each device's
    /// instanceId against it, with the same ordinal, case-sensitive comparison.
    /// </summary>
    [Serializable]
    internal sealed class DeviceUsageMatcher : FSharpFunc<DeviceInst, bool>
    {
      public DeviceUse usage;

      internal DeviceUsageMatcher(DeviceUse usage)
      {
        this.usage = usage;
      }

      public override bool Invoke(DeviceInst d)
      {
        return string.Equals(d.instanceId, usage.instanceId);
      }
    }

    /// <summary>
    /// Same exact "error" severity test as DiagnosticPredicate, held in its own shared instance.
    /// </summary>
    [Serializable]
    internal sealed class ErrorDiagnosticFilter : FSharpFunc<Diagnostic, bool>
    {
      internal static readonly ErrorDiagnosticFilter Default = new ErrorDiagnosticFilter();

      internal ErrorDiagnosticFilter()
      {
      }

      public override bool Invoke(Diagnostic d)
      {
        return string.Equals(d.Severity, "error");
      }
    }
  }
}
