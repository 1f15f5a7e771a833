/*
 * Supplies function objects that HostScada hands to F# collection and currying code. The device
 * group returns an updated copy of a device positioned from its first matching use, matches a
 * device to a use by instance id, scores a use from its device's layout, and combines two doubles
 * by maximum. The string group splits each curried string function on HostScada into a chain of
 * stages. Each stage passes one string to the function it holds and puts the partly applied result
 * into the next stage, until the last string gives the final string. The entry classes have no
 * fields and are shared as static instances, while every later stage is created per call and holds
 * the partly applied function it was given.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostScada
  {
                internal sealed partial class DeviceUseCollector : FSharpFunc<DeviceInst, DeviceInst>
    {
      /// <summary>
      /// Returns either the device itself or a new DeviceInst; it only reads the device passed in,
      /// so applying it across a list leaves the original instances untouched.
      /// </summary>
      public override DeviceInst Invoke(DeviceInst device)
      {
        // TryFind scans uses in order and stops at the first use that IsUseOfDevice accepts for
        // this device, so when several uses match, only the earliest one decides the result.
        var opt = SeqModule.TryFind<DeviceUse>(new IsUseOfDevice(device), uses);
        // An F# None option is null at run time, so a null result means no use matched and control
        // falls through to return the device. On a match only the fourth and fifth constructor
        // arguments come from the use (its x3 and y), while every other field, instanceId
        // included, is copied from the device, so a later lookup by instance id still finds the
        // copy.
        if (opt == null) { }
        else { DeviceUse value = opt.Value; return new DeviceInst(device.instanceId, device.name, device.kind, value.x3, value.y, device.w2, device.h, device.works2, device.alias, device.pairRight, device.calledBy); }
        // Reached only when no use matched; the same reference is returned rather than a copy.
        return device;
      }
    }
                /// <summary>
                /// Two-argument maximum over doubles, in the curried-closure form that F# folds and
                /// reductions accept.
                /// </summary>
                [Serializable]
                internal sealed class MaxCombiner : OptimizedClosures.FSharpFunc<double, double, double>
    {
      /// <summary>
      /// Debuggers with Just My Code enabled step over this constructor because of the attribute.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MaxCombiner()
      {
      }
      public override double Invoke(double e1, double e2)
      {
        // Math.Max returns NaN when either argument is NaN, so a single NaN in a sequence being
        // combined makes the combined result NaN; otherwise, for example, Max(3.5, 7.0) gives 7.0.
        return Math.Max(e1, e2);
      }
      /// <summary>
      /// One shared instance serves every caller, because the class has no fields.
      /// </summary>
      internal static readonly MaxCombiner Instance = new MaxCombiner();
    }
                /// <summary>
                /// Predicate that accepts a device whose instance id equals the instance id of the
                /// captured use.
                /// </summary>
                [Serializable]
                internal sealed class UsageDeviceMatcher : FSharpFunc<DeviceInst, bool>
    {
      /// <summary>
      /// Set once by the constructor, so each device tested is compared against this same use.
      /// </summary>
      public DeviceUse usage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal UsageDeviceMatcher(DeviceUse usage)
      {
        this.usage = usage;
      }
      public override bool Invoke(DeviceInst d)
      {
        // The static string.Equals compares ordinally and case-sensitively, does not throw on
        // null, and treats two null ids as equal, so a use with a null id matches a device with a
        // null id.
        return string.Equals(d.instanceId, usage.instanceId);
      }
    }
                /// <summary>
                /// Turns a use into one number: the use's y plus the first element of the layout
                /// computed for the device that the use refers to.
                /// </summary>
                [Serializable]
                internal sealed class UsageCostCalculator : FSharpFunc<DeviceUse, double>
    {
      /// <summary>
      /// An F# list cannot be changed after it is built, so every call searches exactly the devices
      /// supplied at construction.
      /// </summary>
      public FSharpList<DeviceInst> devices;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal UsageCostCalculator(FSharpList<DeviceInst> devices)
      {
        this.devices = devices;
      }
      public override double Invoke(DeviceUse usage)
      {
        // ListModule.Find returns the first device whose instance id matches and throws
        // KeyNotFoundException when none does, so each use passed in must refer to a device in the
        // captured list.
        DeviceInst dev = ListModule.Find<DeviceInst>(new UsageDeviceMatcher(usage), devices);
        // Only the first double of the four-part layout tuple is used here; the two string lists
        // and the trailing double are ignored.
        Tuple<double, FSharpList<string>, FSharpList<string>, double> patternInput = HostScada.deviceLayout(dev);
        // For example, a use with y = 12.0 on a device whose layout begins with 30.5 yields 42.5.
        return usage.y + patternInput.Item1;
      }
    }
                /// <summary>
                /// Last stage of the three-string chain started by StringCurry1: it passes the
                /// third string to the held function and returns that function's result.
                /// </summary>
                [Serializable]
                internal sealed class StringStage3 : FSharpFunc<string, string>
    {
      /// <summary>
      /// Hidden from debugger variable windows; it holds ThreePartFormatter already applied to the
      /// first two strings.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringStage3(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg)
      {
        return this.Inner.Invoke(arg);
      }
    }
                /// <summary>
                /// Second stage over ThreePartFormatter: it holds the formatter applied to the
                /// first string and takes the second.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry2(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        // The held function is called at once with each string, so any work it does at this step
        // happens now and not when the last string arrives.
        FSharpFunc<string, string> next = this.Inner.Invoke(arg);
        return new StringStage3(next);
      }
    }
                /// <summary>
                /// Entry of the chain over HostScada.ThreePartFormatter; giving it three strings
                /// one at a time yields the same string as applying ThreePartFormatter to them
                /// directly.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry1()
      {

      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        // Each call starts again from ThreePartFormatter, so two calls with different first
        // strings produce independent StringCurry2 objects that do not affect each other.
        FSharpFunc<string, FSharpFunc<string, string>> next = HostScada.ThreePartFormatter.Invoke(arg);
        return new StringCurry2(next);
      }
      /// <summary>
      /// One shared instance serves every caller, because the entry class has no fields.
      /// </summary>
      internal static readonly StringCurry1 Instance = new StringCurry1();
    }
                /// <summary>
                /// Fourth and last stage of the chain over FourPartFormatter; the string it
                /// receives completes the call.
                /// </summary>
                [Serializable]
                internal sealed class StringStage4 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringStage4(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg)
      {
        return this.Inner.Invoke(arg);
      }
    }
                /// <summary>
                /// Third stage of the four-string chain: it takes the third string and wraps the
                /// remaining one-string function in StringStage4.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry3(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg);
        return new StringStage4(next);
      }
    }
                /// <summary>
                /// Second stage of the four-string chain: it holds FourPartFormatter applied to the
                /// first string and takes the second.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry2Chain : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry2Chain(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg);
        return new StringCurry3(next);
      }
    }
                /// <summary>
                /// Entry of the chain over HostScada.FourPartFormatter; the strings must come in
                /// order through StringCurry4, StringCurry2Chain, StringCurry3 and StringStage4,
                /// each taking one.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry4()
      {

      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        // Trace for strings a, b, c, d: this call wraps FourPartFormatter applied to a in
        // StringCurry2Chain, b and c move it through StringCurry3 and StringStage4, and d returns
        // the formatter's result for all four.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = HostScada.FourPartFormatter.Invoke(arg);
        return new StringCurry2Chain(next);
      }
      internal static readonly StringCurry4 Instance = new StringCurry4();
    }
                /// <summary>
                /// Last stage of the three-string chain over ThreePartJoiner; it passes the third
                /// string.
                /// </summary>
                [Serializable]
                internal sealed class StringStage3Alt : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringStage3Alt(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg)
      {
        return this.Inner.Invoke(arg);
      }
    }
                /// <summary>
                /// Middle stage over ThreePartJoiner, created by StringCurry1Alt with the joiner
                /// already applied to the first string.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry2Alt : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry2Alt(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg);
        return new StringStage3Alt(next);
      }
    }
                /// <summary>
                /// Entry of the three-string chain over HostScada.ThreePartJoiner; it has the same
                /// shape as StringCurry1 but is bound to a different function, so the two give
                /// different results for the same strings.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry1Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry1Alt()
      {

      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = HostScada.ThreePartJoiner.Invoke(arg);
        return new StringCurry2Alt(next);
      }
      /// <summary>
      /// Shared instance; no fields, so one instance serves all callers.
      /// </summary>
      internal static readonly StringCurry1Alt Instance = new StringCurry1Alt();
    }
                /// <summary>
                /// Last stage of the three-string chain over ThreePartSelector; it passes the third
                /// string.
                /// </summary>
                [Serializable]
                internal sealed class StringStage3Other : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringStage3Other(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg)
      {
        return this.Inner.Invoke(arg);
      }
    }
                /// <summary>
                /// Middle stage over ThreePartSelector, holding the selector applied to the first
                /// string.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry2Other : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry2Other(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg);
        return new StringStage3Other(next);
      }
    }
                /// <summary>
                /// Entry of the three-string chain over HostScada.ThreePartSelector; its stages run
                /// StringCurry1Other, StringCurry2Other, then StringStage3Other.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry1Other : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry1Other()
      {

      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = HostScada.ThreePartSelector.Invoke(arg);
        return new StringCurry2Other(next);
      }
      internal static readonly StringCurry1Other Instance = new StringCurry1Other();
    }
                /// <summary>
                /// Last stage of the three-string chain over ThreePartComposer.
                /// </summary>
                [Serializable]
                internal sealed class StringStage3Third : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringStage3Third(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg)
      {
        return this.Inner.Invoke(arg);
      }
    }
                /// <summary>
                /// Middle stage over ThreePartComposer, holding the composer applied to the first
                /// string.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry2Third : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry2Third(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg);
        return new StringStage3Third(next);
      }
    }
                /// <summary>
                /// Entry of the three-string chain over HostScada.ThreePartComposer; its stages run
                /// StringCurry1Third, StringCurry2Third, then StringStage3Third.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry1Third : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry1Third()
      {

      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = HostScada.ThreePartComposer.Invoke(arg);
        return new StringCurry2Third(next);
      }
      internal static readonly StringCurry1Third Instance = new StringCurry1Third();
    }
                /// <summary>
                /// Seventh and last stage of the chain over SevenPartFormatter; the string it
                /// receives completes the call.
                /// </summary>
                [Serializable]
                internal sealed class StringStage7 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringStage7(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg)
      {
        return this.Inner.Invoke(arg);
      }
    }
                /// <summary>
                /// Sixth stage over SevenPartFormatter: it takes the sixth string and wraps what
                /// remains in StringStage7.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry6 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry6(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg);
        return new StringStage7(next);
      }
    }
                /// <summary>
                /// Fifth stage over SevenPartFormatter; its held function has already received four
                /// strings.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg);
        return new StringCurry6(next);
      }
    }
                /// <summary>
                /// Fourth stage over SevenPartFormatter: it takes the fourth string and hands on a
                /// function that still needs three more.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry4Chain : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry4Chain(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.Inner.Invoke(arg);
        return new StringCurry5(next);
      }
    }
                /// <summary>
                /// Third stage over SevenPartFormatter, created by StringCurry6Chain.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry5Chain : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry5Chain(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.Inner.Invoke(arg);
        return new StringCurry4Chain(next);
      }
    }
                /// <summary>
                /// Second stage over SevenPartFormatter, holding the formatter applied to the first
                /// string.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry6Chain : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry6Chain(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = this.Inner.Invoke(arg);
        return new StringCurry5Chain(next);
      }
    }
                /// <summary>
                /// Entry of the seven-string chain over HostScada.SevenPartFormatter. The class
                /// names do not follow the order of the stages, which is StringCurry6Entry,
                /// StringCurry6Chain, StringCurry5Chain, StringCurry4Chain, StringCurry5,
                /// StringCurry6, then StringStage7.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry6Entry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry6Entry()
      {

      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg)
      {
        // Trace for strings s1 to s7: this call holds SevenPartFormatter applied to s1, each of s2
        // through s6 adds one more argument and one more stage, and s7 at StringStage7 returns the
        // formatter's result.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> next = HostScada.SevenPartFormatter.Invoke(arg);
        return new StringCurry6Chain(next);
      }
      internal static readonly StringCurry6Entry Instance = new StringCurry6Entry();
    }
                /// <summary>
                /// Passes one string to its held function and returns the result; StringCurry3Alt
                /// creates it.
                /// </summary>
                [Serializable]
                internal sealed class StringStage4Alt : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringStage4Alt(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string arg)
      {
        return this.Inner.Invoke(arg);
      }
    }
                /// <summary>
                /// Takes a string, applies it to its two-step held function, and wraps the
                /// remaining one-string function in StringStage4Alt.
                /// </summary>
                [Serializable]
                internal sealed class StringCurry3Alt : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurry3Alt(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(arg);
        return new StringStage4Alt(next);
      }
    }
                [Serializable]
                internal sealed partial class StringCurry2Last : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      /// <summary>
      /// Holds a curried function that still needs three strings; like the other Inner fields it is
      /// hidden from debugger variable windows.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    }
  }
}
