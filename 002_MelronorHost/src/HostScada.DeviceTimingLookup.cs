/*
 * Small F# function objects nested in HostScada, each deriving from an FSharpFunc type so it can
 * be passed wherever F# code expects a function value. They fall into groups: key selectors (step,
 * device, work, system), name matchers that compare works or endpoints against a reference string,
 * checks that validate device-to-kind pairs and build diagnostic text, kind and label helpers
 * driven by an explicit-kind map, and JSON string node factories. Classes with no state expose one
 * static Instance. Classes that capture values keep them in public fields set only by their
 * constructor.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostScada
{
    /// <summary>
    /// Projects a step instance to the Id of the work it wraps, so steps can be keyed or compared
    /// by work id.
    /// </summary>
    [Serializable]
    internal sealed class StepIdSelector : FSharpFunc<HostScada.StepInst, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal StepIdSelector()
        {
        }

        public override string Invoke(HostScada.StepInst s)
        {
            return s.work.Id;
        }

        /// <summary>
        /// The selector holds no state, so this one static instance serves every caller.
        /// </summary>
        internal static readonly StepIdSelector Instance = new StepIdSelector();
    }

    /// <summary>
    /// Projects a device instance to its name, the key the other device matchers and the
    /// explicit-kind map use.
    /// </summary>
    [Serializable]
    internal sealed class DeviceNameSelector : FSharpFunc<HostScada.DeviceInst, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal DeviceNameSelector()
        {
        }

        public override string Invoke(HostScada.DeviceInst d)
        {
            return d.name;
        }

        internal static readonly DeviceNameSelector Instance = new DeviceNameSelector();
    }

    /// <summary>
    /// Normalises a (key, value) pair by trimming only the key, so stray whitespace in a device
    /// name does not defeat later set or map lookups.
    /// </summary>
    [Serializable]
    internal sealed class TupleKeyTrimmer : FSharpFunc<Tuple<string, string>, Tuple<string, string>>
    {
        [DebuggerNonUserCodeAttribute]
        internal TupleKeyTrimmer()
        {
        }

        public override Tuple<string, string> Invoke(Tuple<string, string> tupledArg)
        {
            string k     = tupledArg.Item1;
            string value = tupledArg.Item2;

            // A null key becomes the empty string instead of throwing, and the value passes
            // through untouched; for example (" Pump1 ", " Valve ") becomes ("Pump1", " Valve ").
            return new Tuple<string, string>(k == null ? "" : k.Trim(), value);
        }

        internal static readonly TupleKeyTrimmer Instance = new TupleKeyTrimmer();
    }

    /// <summary>
    /// Keeps a (device key, kind id) pair only when both checks pass and turns it into a typed
    /// (key, AssetKind) pair; any other pair yields None.
    /// </summary>
    [Serializable]
    internal sealed class KnownKeyAssetKindMapper : FSharpFunc<Tuple<string, string>, FSharpOption<Tuple<string, HostScada.AssetKind>>>
    {
        public FSharpSet<string> knownKeys;

        [DebuggerNonUserCodeAttribute]
        internal KnownKeyAssetKindMapper(FSharpSet<string> knownKeys)
        {
            this.knownKeys = knownKeys;
        }

        public override FSharpOption<Tuple<string, HostScada.AssetKind>> Invoke(
            Tuple<string, string> tupledArg)
        {
            string k     = tupledArg.Item1;
            string iso   = tupledArg.Item2;
            // kindOfId yields None, which is null in C#, when the id is not a recognised asset
            // kind, so the null test below is the option check.
            FSharpOption<HostScada.AssetKind> kind = HostScada.kindOfId(iso);

            // Both conditions must hold: a valid kind on a key outside knownKeys is dropped just
            // like an invalid kind on a known key.
            return kind != null
                   && knownKeys.Contains(k)
                   ? FSharpOption<Tuple<string, HostScada.AssetKind>>.Some(
                         new Tuple<string, HostScada.AssetKind>(k, kind.Value))
                   : null;
        }
    }

    /// <summary>
    /// Plain wrapper that forwards a single string to the captured function; it is the second stage
    /// of the curried formatter built by PartialStringApplier.
    /// </summary>
    [Serializable]
    internal sealed class BoundStringFunction : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Function;

        [DebuggerNonUserCodeAttribute]
        internal BoundStringFunction(FSharpFunc<string, string> function)
        {
            this.Function = function;
        }

        public override string Invoke(string arg20)
        {
            return Function.Invoke(arg20);
        }
    }

    /// <summary>
    /// Adapts a curried two-string formatter so FSharpFunc.InvokeFast can feed it two arguments.
    /// The first argument selects the inner function, which is wrapped for the second.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApplier : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

        [DebuggerNonUserCodeAttribute]
        internal PartialStringApplier(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
        {
            this.FirstStage = firstStage;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> function = FirstStage.Invoke(arg10);
            return new HostScada.BoundStringFunction(function);
        }
    }

    /// <summary>
    /// Same one-argument forwarder as BoundStringFunction, paired with
    /// PartialForwardingStringFunction.
    /// </summary>
    [Serializable]
    internal sealed class ForwardingStringFunction : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Function;

        [DebuggerNonUserCodeAttribute]
        internal ForwardingStringFunction(FSharpFunc<string, string> function)
        {
            this.Function = function;
        }

        public override string Invoke(string arg20)
        {
            return Function.Invoke(arg20);
        }
    }

    /// <summary>
    /// Two-stage adapter like PartialStringApplier; its second stage is wrapped in
    /// ForwardingStringFunction.
    /// </summary>
    [Serializable]
    internal sealed class PartialForwardingStringFunction : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

        [DebuggerNonUserCodeAttribute]
        internal PartialForwardingStringFunction(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
        {
            this.FirstStage = firstStage;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> function = FirstStage.Invoke(arg10);
            return new HostScada.ForwardingStringFunction(function);
        }
    }

    /// <summary>
    /// Produces diagnostics for user-supplied (device key, kind id) pairs: None when the pair is
    /// usable, and Some(key, message) when it is not, so only problem pairs survive a choose-style
    /// pass.
    /// </summary>
    [Serializable]
    internal sealed class DeviceKeyNormalizer :
        FSharpFunc<Tuple<string, string>, FSharpOption<Tuple<string, string>>>
    {
        public FSharpSet<string> knownKeys;

        [DebuggerNonUserCodeAttribute]
        internal DeviceKeyNormalizer(FSharpSet<string> knownKeys)
        {
            this.knownKeys = knownKeys;
        }

        /// <summary>
        /// Three cases: a known key with a valid kind gives None; a known key with an unrecognised
        /// kind gives the asset-kind message; an unknown key always gives the device-system
        /// message, whatever the kind.
        /// </summary>
        public override FSharpOption<Tuple<string, string>> Invoke(
            Tuple<string, string> tupledArg)
        {
            string k       = tupledArg.Item1;
            string iso     = tupledArg.Item2;
            FSharpOption<HostScada.AssetKind> kind = HostScada.kindOfId(iso);

            // The two format strings take their arguments in opposite orders: the kind message is
            // formatted with (iso, k) and the device message with (k, iso). For example, known key
            // "Pump1" with id "Foo" gives "'Foo' is not one of the ten asset kinds (device 'Pump1'
            // keeps its heuristic kind)."; a null id is printed as an empty string.
            return knownKeys.Contains(k)
                   ? (kind == null
                          ? FSharpOption<Tuple<string, string>>.Some(
                                new Tuple<string, string>(
                                    k,
                                    FSharpFunc<string, string>.InvokeFast<string>(
                                        new HostScada.PartialForwardingStringFunction(
                                            PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                                                new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string,
                                                    string, Tuple<string, string>>(
                                                    "'%s' is not one of the ten asset kinds (device '%s' keeps its heuristic kind)."))),
                                        iso ?? "", k)))
                          : null)
                   : FSharpOption<Tuple<string, string>>.Some(
                         new Tuple<string, string>(
                             k,
                             FSharpFunc<string, string>.InvokeFast<string>(
                                 new HostScada.PartialStringApplier(
                                     PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                                         new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string,
                                             string, Tuple<string, string>>(
                                             "'%s' is not a device system of this document (kind '%s' ignored)."))),
                                 k, iso ?? "")));
        }
    }

    /// <summary>
    /// Overrides a device's kind with its entry in the explicit-kind map, keyed by device name.
    /// </summary>
    [Serializable]
    internal sealed class ExplicitKindApplier : FSharpFunc<HostScada.DeviceInst, HostScada.DeviceInst>
    {
        public FSharpMap<string, HostScada.AssetKind> explicitKinds;

        [DebuggerNonUserCodeAttribute]
        internal ExplicitKindApplier(FSharpMap<string, HostScada.AssetKind> explicitKinds)
        {
            this.explicitKinds = explicitKinds;
        }

        public override HostScada.DeviceInst Invoke(HostScada.DeviceInst d)
        {
            FSharpOption<HostScada.AssetKind> kind = MapModule.TryFind(d.name, explicitKinds);

            // The rebuilt device copies every other field in constructor order, changing only the
            // kind. A device absent from the map is returned as the same object, not a copy.
            return kind != null
                   ? new HostScada.DeviceInst(
                         d.instanceId, d.name, kind.Value, d.x2, d.y, d.w2,
                         d.h, d.works2, d.alias, d.pairRight, d.calledBy)
                   : d;
        }
    }

    /// <summary>
    /// Two-argument form of StripSystemPrefix. Deriving from OptimizedClosures.FSharpFunc lets
    /// callers pass both arguments in one Invoke without building an intermediate closure.
    /// </summary>
    [Serializable]
    internal sealed class ComposeWorkId : OptimizedClosures.FSharpFunc<string, string, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal ComposeWorkId()
        {
        }

        public override string Invoke(string sysName, string id)
        {
            return HostScada.StripSystemPrefix(sysName, id);
        }

        internal static readonly ComposeWorkId Instance = new ComposeWorkId();
    }

    /// <summary>
    /// Pairs each device with its name, the shape needed to build a name-keyed map or lookup.
    /// </summary>
    [Serializable]
    internal sealed class DeviceByNameTuple :
        FSharpFunc<HostScada.DeviceInst, Tuple<string, HostScada.DeviceInst>>
    {
        [DebuggerNonUserCodeAttribute]
        internal DeviceByNameTuple()
        {
        }

        public override Tuple<string, HostScada.DeviceInst> Invoke(HostScada.DeviceInst d)
        {
            return new Tuple<string, HostScada.DeviceInst>(d.name, d);
        }

        internal static readonly DeviceByNameTuple Instance = new DeviceByNameTuple();
    }

    /// <summary>
    /// Decides whether a work answers to an API name on the captured device.
    /// </summary>
    [Serializable]
    internal sealed class WorkApiMatcher : FSharpFunc<IrWork, bool>
    {
        public HostScada.DeviceInst Device;

        public string api;

        [DebuggerNonUserCodeAttribute]
        internal WorkApiMatcher(HostScada.DeviceInst device, string api)
        {
            this.Device = device;
            this.api = api;
        }

        public override bool Invoke(IrWork w)
        {
            // A match on SourceName wins at once; otherwise the work Id, with the device's system
            // prefix stripped, must equal the name. An unprefixed match on the raw Id alone is not
            // accepted here.
            return !string.Equals(w.SourceName, api)
                   ? HostScada.StripSystemPrefix(Device.name, w.Id) == api
                   : true;
        }
    }

    /// <summary>
    /// Sort key that keeps works in the order they were declared.
    /// </summary>
    [Serializable]
    internal sealed class WorkDeclarationOrder : FSharpFunc<IrWork, int>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkDeclarationOrder()
        {
        }

        public override int Invoke(IrWork w)
        {
            return w.DeclarationOrder;
        }

        internal static readonly WorkDeclarationOrder Instance = new WorkDeclarationOrder();
    }

    /// <summary>
    /// Stricter than WorkApiMatcher: only an exact SourceName match counts, and works with zero or
    /// negative DurationMs are excluded, so only works with a real duration pass.
    /// </summary>
    [Serializable]
    internal sealed class WorkApiFilter : FSharpFunc<IrWork, bool>
    {
        public string api;

        [DebuggerNonUserCodeAttribute]
        internal WorkApiFilter(string api)
        {
            this.api = api;
        }

        public override bool Invoke(IrWork w)
        {
            return string.Equals(w.SourceName, api)
                   && w.DurationMs > 0;
        }
    }

    /// <summary>
    /// Pairs each system declaration with its name for name-keyed lookup.
    /// </summary>
    [Serializable]
    internal sealed class SystemNameTuple : FSharpFunc<SystemDecl, Tuple<string, SystemDecl>>
    {
        [DebuggerNonUserCodeAttribute]
        internal SystemNameTuple()
        {
        }

        public override Tuple<string, SystemDecl> Invoke(SystemDecl s)
        {
            return new Tuple<string, SystemDecl>(s.Name, s);
        }

        internal static readonly SystemNameTuple Instance = new SystemNameTuple();
    }

    /// <summary>
    /// Resolves a reference name against a device's works, trying in order: SourceName, the raw Id,
    /// then the Id with the device's system prefix stripped.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        public HostScada.DeviceInst Device;

        public string RefName;

        [DebuggerNonUserCodeAttribute]
        internal WorkIdMatcher(HostScada.DeviceInst device, string refName)
        {
            this.Device = device;
            this.RefName = refName;
        }

        public override bool Invoke(IrWork w)
        {
            // Unlike WorkSegmentMatcher, this also accepts a reference that spells out the full
            // Id, so both qualified and local references resolve.
            return !string.Equals(w.SourceName, RefName)
                   ? (string.Equals(w.Id, RefName)
                          ? true
                          : HostScada.StripSystemPrefix(Device.name, w.Id) == RefName)
                   : true;
        }
    }

    /// <summary>
    /// Same two-tier test as WorkApiMatcher (SourceName, then prefix-stripped Id), applied to a
    /// single path segment.
    /// </summary>
    [Serializable]
    internal sealed class WorkSegmentMatcher : FSharpFunc<IrWork, bool>
    {
        public HostScada.DeviceInst Device;

        public string Segment;

        [DebuggerNonUserCodeAttribute]
        internal WorkSegmentMatcher(HostScada.DeviceInst device, string segment)
        {
            this.Device = device;
            this.Segment = segment;
        }

        public override bool Invoke(IrWork w)
        {
            return !string.Equals(w.SourceName, Segment)
                   ? HostScada.StripSystemPrefix(Device.name, w.Id) == Segment
                   : true;
        }
    }

    /// <summary>
    /// Curried two-argument wrapper over FindWorkForRef, giving None when the device has no
    /// matching work.
    /// </summary>
    [Serializable]
    internal sealed class WorkLookup :
        OptimizedClosures.FSharpFunc<HostScada.DeviceInst, string, FSharpOption<IrWork>>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkLookup()
        {
        }

        public override FSharpOption<IrWork> Invoke(HostScada.DeviceInst d, string r)
        {
            return HostScada.FindWorkForRef(d, r);
        }

        internal static readonly WorkLookup Instance = new WorkLookup();
    }

    /// <summary>
    /// Declaration-order key, the same projection as WorkDeclarationOrder.
    /// </summary>
    [Serializable]
    internal sealed class WorkOrderKey : FSharpFunc<IrWork, int>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkOrderKey()
        {
        }

        public override int Invoke(IrWork x)
        {
            return x.DeclarationOrder;
        }

        internal static readonly WorkOrderKey Instance = new WorkOrderKey();
    }

    /// <summary>
    /// Projects a work to its Id.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector3 : FSharpFunc<IrWork, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkIdSelector3()
        {
        }

        public override string Invoke(IrWork x)
        {
            return x.Id;
        }

        internal static readonly WorkIdSelector3 Instance = new WorkIdSelector3();
    }

    /// <summary>
    /// True when an edge endpoint refers to the captured work by exact Id.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefMatcher : FSharpFunc<EndpointItem, bool>
    {
        public IrWork Work2;

        [DebuggerNonUserCodeAttribute]
        internal EndpointRefMatcher(IrWork work)
        {
            this.Work2 = work;
        }

        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, Work2.Id);
        }
    }

    /// <summary>
    /// Reverse direction of EndpointRefMatcher: finds the work whose Id equals the captured
    /// endpoint's Ref.
    /// </summary>
    [Serializable]
    internal sealed class WorkEndpointMatcher : FSharpFunc<IrWork, bool>
    {
        public EndpointItem Endpoint;

        [DebuggerNonUserCodeAttribute]
        internal WorkEndpointMatcher(EndpointItem endpoint)
        {
            this.Endpoint = endpoint;
        }

        public override bool Invoke(IrWork y)
        {
            return string.Equals(y.Id, Endpoint.Ref);
        }
    }

    /// <summary>
    /// Maps an edge endpoint to one of the device's works, treating the captured work as excluded.
    /// </summary>
    [Serializable]
    internal sealed class EndpointWorkFinder : FSharpFunc<EndpointItem, FSharpOption<IrWork>>
    {
        public HostScada.DeviceInst Device;

        public IrWork Work3;

        [DebuggerNonUserCodeAttribute]
        internal EndpointWorkFinder(HostScada.DeviceInst device, IrWork work)
        {
            this.Device = device;
            this.Work3 = work;
        }

        public override FSharpOption<IrWork> Invoke(EndpointItem x)
        {
            // An endpoint pointing at the captured work itself yields None so the work is not
            // listed as its own neighbour. An endpoint whose Ref matches nothing in works2 also
            // yields None, which drops references outside the device.
            return string.Equals(x.Ref, Work3.Id)
                   ? null
                   : ListModule.TryFind<IrWork>(new HostScada.WorkEndpointMatcher(x), Device.works2);
        }
    }

    /// <summary>
    /// Collects the device works linked to Work4 through one edge group, for use as its neighbours.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupWorkSelector : FSharpFunc<IrEdgeGroup, FSharpList<IrWork>>
    {
        public HostScada.DeviceInst Device;

        public IrWork Work4;

        [DebuggerNonUserCodeAttribute]
        internal EdgeGroupWorkSelector(HostScada.DeviceInst device, IrWork work)
        {
            this.Device = device;
            this.Work4 = work;
        }

        public override FSharpList<IrWork> Invoke(IrEdgeGroup e)
        {
            // All four conditions must hold: the group is not a self-cycle, its operator is not
            // "|>", its scope is the device or nested under it, and Work4 appears among the
            // sources. The "." suffix keeps device "Pump" from claiming scope "Pump2". When all
            // hold, sources then targets are resolved through EndpointWorkFinder; a group where
            // Work4 is only a target gives the empty list.
            return !e.IsSelfCycle
                        && !string.Equals(e.Op.Symbol, "|>")
                        && (string.Equals(e.Scope, Device.name)
                                || e.Scope.StartsWith(Device.name + "."))
                        && ListModule.Exists<EndpointItem>(new HostScada.EndpointRefMatcher(Work4), e.Sources)
                   ? ListModule.Choose<EndpointItem, IrWork>(
                         new HostScada.EndpointWorkFinder(Device, Work4),
                         Operators.op_Append<EndpointItem>(e.Sources, e.Targets))
                   : FSharpList<IrWork>.Empty;
        }
    }

    [Serializable]
    internal sealed partial class DeviceTimingProjector : FSharpFunc<IrWork, Tuple<string, double, string>>
    {
        /// <summary>
        /// Only captured state: the device whose works are projected. The base type fixes the
        /// projection from an IrWork to a (string, double, string) triple.
        /// </summary>
        public HostScada.DeviceInst Device;

        [DebuggerNonUserCodeAttribute]
        internal DeviceTimingProjector(HostScada.DeviceInst device)
        {
            this.Device = device;
        }
    }

    /// <summary>
    /// Finds an API declaration by exact, case-sensitive name.
    /// </summary>
    [Serializable]
    internal sealed class ApiDeclMatcher : FSharpFunc<ApiDecl, bool>
    {
        public string api;

        [DebuggerNonUserCodeAttribute]
        internal ApiDeclMatcher(string api)
        {
            this.api = api;
        }

        public override bool Invoke(ApiDecl a)
        {
            return string.Equals(a.Name, api);
        }
    }

    /// <summary>
    /// Fold step over indices into the captured finishes array that keeps the largest finish seen
    /// so far.
    /// </summary>
    [Serializable]
    internal sealed class MaxFinishSelector : OptimizedClosures.FSharpFunc<double, int, double>
    {
        public double[] finishes;

        [DebuggerNonUserCodeAttribute]
        internal MaxFinishSelector(double[] finishes)
        {
            this.finishes = finishes;
        }

        public override double Invoke(double s0, int p)
        {
            // With finishes [2.0, 5.0, 3.0], folding indices [0, 2] from 0.0 gives max(max(0, 2),
            // 3) = 3.0. An index outside the array throws IndexOutOfRangeException.
            return Math.Max(s0, finishes[p]);
        }
    }

    /// <summary>
    /// Reduces a seven-field entry to (third field, first field), ignoring the rest.
    /// </summary>
    [Serializable]
    internal sealed class TimedEntryProjector : FSharpFunc<Tuple<string, string, double, double, string, string, string>, Tuple<double, string>>
    {
        [DebuggerNonUserCodeAttribute]
        internal TimedEntryProjector()
        {
        }

        public override Tuple<double, string> Invoke(
            Tuple<string, string, double, double, string, string, string> tupledArg)
        {
            string k    = tupledArg.Item1;
            double s    = tupledArg.Item3;

            // The double comes first, so a structural sort of the pairs orders by it and breaks
            // ties by the key.
            return new Tuple<double, string>(s, k);
        }

        internal static readonly TimedEntryProjector Instance = new TimedEntryProjector();
    }

    /// <summary>
    /// Key selector by work Id.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdKeySelector : FSharpFunc<IrWork, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal WorkIdKeySelector()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdKeySelector Instance = new WorkIdKeySelector();
    }

    /// <summary>
    /// Keeps every string that is not ordinally equal to the excluded one.
    /// </summary>
    [Serializable]
    internal sealed class NotEqualToFilter : FSharpFunc<string, bool>
    {
        public string Excluded;

        [DebuggerNonUserCodeAttribute]
        internal NotEqualToFilter(string excluded)
        {
            this.Excluded = excluded;
        }

        public override bool Invoke(string x)
        {
            return !string.Equals(x, Excluded);
        }
    }

    /// <summary>
    /// Keeps only names that ContainsStringLoop does not report as present in the captured apiNames
    /// list.
    /// </summary>
    [Serializable]
    internal sealed class ExcludeApiNameFilter : FSharpFunc<string, bool>
    {
        public FSharpList<string> apiNames;

        [DebuggerNonUserCodeAttribute]
        internal ExcludeApiNameFilter(FSharpList<string> apiNames)
        {
            this.apiNames = apiNames;
        }

        public override bool Invoke(string a)
        {
            return !HostScada.ContainsStringLoop<string>(a, a, apiNames);
        }
    }

    /// <summary>
    /// Takes the second element of a string pair.
    /// </summary>
    [Serializable]
    internal sealed class SecondItemSelector2 : FSharpFunc<Tuple<string, string>, string>
    {
        [DebuggerNonUserCodeAttribute]
        internal SecondItemSelector2()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly SecondItemSelector2 Instance = new SecondItemSelector2();
    }

    /// <summary>
    /// Selects pairs whose first element is exactly the captured device's name.
    /// </summary>
    [Serializable]
    internal sealed class DeviceNameMatcher : FSharpFunc<Tuple<string, string>, bool>
    {
        public HostScada.DeviceInst Device;

        [DebuggerNonUserCodeAttribute]
        internal DeviceNameMatcher(HostScada.DeviceInst device)
        {
            this.Device = device;
        }

        public override bool Invoke(Tuple<string, string> tupledArg)
        {
            return string.Equals(tupledArg.Item1, Device.name);
        }
    }

    /// <summary>
    /// Wraps a string as a JSON value node, passing null options so defaults apply.
    /// </summary>
    [Serializable]
    internal sealed class JsonStringNodeFactory : FSharpFunc<string, JsonNode>
    {
        [DebuggerNonUserCodeAttribute]
        internal JsonStringNodeFactory()
        {
        }

        public override JsonNode Invoke(string a)
        {
            string c = a;
            JsonNodeOptions? b = default;
            return JsonValue.Create(c, b);
        }

        internal static readonly JsonStringNodeFactory Instance = new JsonStringNodeFactory();
    }

    /// <summary>
    /// Same conversion as JsonStringNodeFactory, used for id strings.
    /// </summary>
    [Serializable]
    internal sealed class JsonIdNodeFactory : FSharpFunc<string, JsonNode>
    {
        [DebuggerNonUserCodeAttribute]
        internal JsonIdNodeFactory()
        {
        }

        public override JsonNode Invoke(string id)
        {
            JsonNodeOptions? a = default;
            return JsonValue.Create(id, a);
        }

        internal static readonly JsonIdNodeFactory Instance = new JsonIdNodeFactory();
    }

    /// <summary>
    /// Labels where a device's kind came from: "explicit" when its name is a key of the
    /// explicit-kind map, otherwise "heuristic".
    /// </summary>
    [Serializable]
    internal sealed class AssetKindSourceLabeler : FSharpFunc<string, FSharpOption<string>>
    {
        public FSharpMap<string, HostScada.AssetKind> explicitKinds;

        [DebuggerNonUserCodeAttribute]
        internal AssetKindSourceLabeler(FSharpMap<string, HostScada.AssetKind> explicitKinds)
        {
            this.explicitKinds = explicitKinds;
        }

        public override FSharpOption<string> Invoke(string x)
        {
            // The result is always Some, so a choose-style caller keeps a label for every name and
            // never drops one.
            return FSharpOption<string>.Some(
                explicitKinds.ContainsKey(x) ? "explicit" : "heuristic");
        }
    }
}
