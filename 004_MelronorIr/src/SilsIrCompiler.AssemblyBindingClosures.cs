/*
 * Sealed FSharpFunc subclasses that act as predicates, key selectors and projections over edge
 * groups, endpoints, mutexes, plant items and production or assembly bindings. Stateless ones
 * expose one shared static instance, and the rest copy what they compare against into public
 * fields in the constructor and only read those fields in Invoke. The edge-group predicates all
 * test the IsTransfer, IsReset and IsSelfCycle flags plus ordinal string matches on Sources or
 * Targets refs. dr is the only recursive one: it calls SilsIrCompiler.reachesConveyor with current
 * added to the visited set. fw bundles eight captured values and forwards them, with each
 * component binding, to SilsIrCompiler.cah.
 */
using System;
using System.Linq;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class SilsIrCompiler
{
    /// <summary>
    /// Predicate over one endpoint of an edge group: asks SilsIrCompiler.reachesConveyor whether that
    /// endpoint's reference meets the test, with the current node added to the visited set passed
    /// in. Adding current before the call is what stops a walk that loops back through the same
    /// node from recursing forever.
    /// </summary>
    [Serializable]
    internal sealed class dr : FSharpFunc<EndpointItem, bool>
    {
        /// <summary>
        /// The full edge list is passed unchanged to every recursive reachesConveyor call, so each
        /// level of the walk searches the same graph.
        /// </summary>
        public FSharpList<IrEdgeGroup> edges;

        public SilsProductBinding b;

        /// <summary>
        /// This is an immutable F# set. Invoke builds a new set with current added and leaves this
        /// one unchanged, so every endpoint tested by the same instance starts from the same
        /// visited set.
        /// </summary>
        public FSharpSet<string> seen;

        public string current;

        internal dr(FSharpList<IrEdgeGroup> edges, SilsProductBinding b, FSharpSet<string> seen, string current)
        {
            this.edges = edges;
            this.b = b;
            this.seen = seen;
            this.current = current;
        }

        public override bool Invoke(EndpointItem t)
        {
            // For example, if seen is {A} and current is B, reachesConveyor receives {A, B} while
            // this.seen stays {A} for the next endpoint.
            return SilsIrCompiler.reachesConveyor(edges, b, seen.Add(current), t.Ref);
        }
    }

    [Serializable]
    internal sealed class ds : FSharpFunc<IrEdgeGroup, FSharpList<EndpointItem>>
    {
        /// <summary>
        /// One shared instance is enough because the class holds no state.
        /// </summary>
        internal static readonly ds ccm = new ds();

        internal ds()
        {
        }

        public override FSharpList<EndpointItem> Invoke(IrEdgeGroup e)
        {
            // Only the downstream endpoints are returned, and the group's Sources are ignored.
            return e.Targets;
        }
    }

    [Serializable]
    internal sealed class du : FSharpFunc<EndpointItem, bool>
    {
        public string current;

        internal du(string current)
        {
            this.current = current;
        }

        public override bool Invoke(EndpointItem s)
        {
            // The static string.Equals compares ordinally and case-sensitively, so "W1" does not
            // match "w1", while two null refs do match.
            return string.Equals(s.Ref, current);
        }
    }

    [Serializable]
    internal sealed class dv : FSharpFunc<IrEdgeGroup, bool>
    {
        public string current;

        internal dv(string current)
        {
            this.current = current;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // Only transfer groups that are not resets can match. Such a group matches when any
            // source ref equals current, so an empty Sources list gives false.
            if (e.IsTransfer && !e.IsReset)
            {
                return ListModule.Exists<EndpointItem>((FSharpFunc<EndpointItem, bool>) new du(current), e.Sources);
            }

            return false;
        }
    }

    [Serializable]
    internal sealed class dx : FSharpFunc<SilsProductionBinding, string>
    {
        internal static readonly dx ccn = new dx();

        internal dx()
        {
        }

        public override string Invoke(SilsProductionBinding b)
        {
            return b.Id;
        }
    }

    [Serializable]
    internal sealed class dy : FSharpFunc<SilsProductionBinding, string>
    {
        internal static readonly dy cco = new dy();

        internal dy()
        {
        }

        public override string Invoke(SilsProductionBinding b)
        {
            // RootId is formatted with the invariant culture, so the text does not depend on the
            // machine's regional settings; for example, 42 gives "42" and -7 gives "-7".
            int num = b.RootId;
            return ((IFormattable)(object)num).ToString((string)null, (IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    internal sealed class dz : FSharpFunc<SilsProductionBinding, string>
    {
        internal static readonly dz ccp = new dz();

        internal dz()
        {
        }

        public override string Invoke(SilsProductionBinding b)
        {
            // The key joins the instance id and the physical product id with a slash, so "L1" and
            // "P7" give "L1/P7". A null part concatenates as empty, so null and "P7" give "/P7".
            return b.InstanceId + "/" + b.PhysicalProductId;
        }
    }

    [Serializable]
    internal sealed class ea : FSharpFunc<SilsProductionBinding, Tuple<string, string, string, string, string, string>>
    {
        internal static readonly ea ccq = new ea();

        internal ea()
        {
        }

        public override Tuple<string, string, string, string, string, string> Invoke(SilsProductionBinding b)
        {
            // The item order is instance, entry work, terminal work, staging conveyor, entry
            // conveyor, exit conveyor. System.Tuple compares item by item, so two bindings give
            // equal tuples only when all six ids match.
            return new Tuple<string, string, string, string, string, string>(b.InstanceId, b.EntryWorkId, b.TerminalWorkId, b.StagingConveyorId, b.EntryConveyorId, b.ExitConveyorId);
        }
    }

    [Serializable]
    internal sealed class eb : FSharpFunc<IrEdgeGroup, bool>
    {
        internal static readonly eb ccr = new eb();

        internal eb()
        {
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // Reset groups and non-transfer groups are rejected before any shape test.
            if (e.IsTransfer && !e.IsReset)
            {
                // Any transfer that is not one-to-one matches. Two sources and one target gives
                // true, and so do an empty Sources or Targets list.
                if (e.Sources.Length != 1 || e.Targets.Length != 1)
                {
                    return true;
                }

                // A one-source, one-target transfer matches only when it loops back to itself.
                return e.IsSelfCycle;
            }

            return false;
        }
    }

    [Serializable]
    internal sealed class ec : FSharpFunc<string, bool>
    {
        internal static readonly ec ccs = new ec();

        internal ec()
        {
        }

        public override bool Invoke(string value)
        {
            // Null, "" and whitespace-only text such as "  " all count as blank.
            return string.IsNullOrWhiteSpace(value);
        }
    }

    [Serializable]
    internal sealed class ee : FSharpFunc<IrProductSchema, bool>
    {
        public SilsProductionBinding b;

        internal ee(SilsProductionBinding b)
        {
            this.b = b;
        }

        public override bool Invoke(IrProductSchema t)
        {
            // A schema matches only when its Name equals the binding's ProductType exactly, by
            // ordinal comparison.
            return string.Equals(t.Name, b.ProductType);
        }
    }

    [Serializable]
    internal sealed class ef : FSharpFunc<EndpointItem, bool>
    {
        public IrWork entry;

        internal ef(IrWork entry)
        {
            this.entry = entry;
        }

        public override bool Invoke(EndpointItem t)
        {
            return string.Equals(t.Ref, entry.Id);
        }
    }

    [Serializable]
    internal sealed class eg : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork entry;

        internal eg(IrWork entry)
        {
            this.entry = entry;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // Resets are excluded first, so a reset group aimed at the entry work never matches.
            if (e.IsReset)
            {
                return false;
            }

            // Any other group, transfer or not, matches when one of its targets is the entry work,
            // which selects the edges that lead into the entry.
            return ListModule.Exists<EndpointItem>((FSharpFunc<EndpointItem, bool>) new ef(entry), e.Targets);
        }
    }

    [Serializable]
    internal sealed class eh : FSharpFunc<IrMutex, bool>
    {
        public IrWork entry;

        internal eh(IrWork entry)
        {
            this.entry = entry;
        }

        public override bool Invoke(IrMutex m)
        {
            // When Left is not the entry work, the result depends on Right alone. A Left match
            // short-circuits to true.
            if (!string.Equals(m.Left, entry.Id))
            {
                return string.Equals(m.Right, entry.Id);
            }

            return true;
        }
    }

    [Serializable]
    internal sealed class ei : FSharpFunc<IrZoneMutex, bool>
    {
        public IrWork entry;

        internal ei(IrWork entry)
        {
            this.entry = entry;
        }

        public override bool Invoke(IrZoneMutex z)
        {
            string workId = entry.Id;
            // The entry work's id is passed as both of the first two arguments, together with the
            // zone's member list.
            return SilsIrCompiler.containsEntry<string>(workId, workId, z.Members);
        }
    }

    [Serializable]
    internal sealed class ej : FSharpFunc<EndpointItem, bool>
    {
        public string current;

        internal ej(string current)
        {
            this.current = current;
        }

        public override bool Invoke(EndpointItem source)
        {
            return string.Equals(source.Ref, current);
        }
    }

    [Serializable]
    internal sealed class ek : FSharpFunc<IrEdgeGroup, bool>
    {
        public string current;

        internal ek(string current)
        {
            this.current = current;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            if (e.IsTransfer && !e.IsReset)
            {
                // The same test as dv: a non-reset transfer group with current among its sources.
                return ListModule.Exists<EndpointItem>((FSharpFunc<EndpointItem, bool>) new ej(current), e.Sources);
            }

            return false;
        }
    }

    [Serializable]
    internal sealed class el : FSharpFunc<EndpointItem, bool>
    {
        public SilsProductionBinding b;

        internal el(SilsProductionBinding b)
        {
            this.b = b;
        }

        public override bool Invoke(EndpointItem source)
        {
            // The comparison is against the binding's TerminalWorkId, read at each call.
            return string.Equals(source.Ref, b.TerminalWorkId);
        }
    }

    [Serializable]
    internal sealed class em : FSharpFunc<IrEdgeGroup, bool>
    {
        public SilsProductionBinding b;

        internal em(SilsProductionBinding b)
        {
            this.b = b;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            if (e.IsTransfer && !e.IsReset)
            {
                // This selects the non-reset transfer groups that leave the binding's terminal
                // work.
                return ListModule.Exists<EndpointItem>((FSharpFunc<EndpointItem, bool>) new el(b), e.Sources);
            }

            return false;
        }
    }

    [Serializable]
    internal sealed class en : FSharpFunc<string, bool>
    {
        public FSharpSet<string> active;

        public FSharpMap<string, IrWork> byId;

        internal en(FSharpSet<string> active, FSharpMap<string, IrWork> byId)
        {
            this.active = active;
            this.byId = byId;
        }

        public override bool Invoke(string id)
        {
            // Ids outside the active set pass at once. An active id passes only if its Work
            // carries a SkipWhenExpr.
            if (active.Contains(id))
            {
                // The F# map indexer throws KeyNotFoundException when an active id has no entry in
                // byId. For example, with active {W1} and W1 lacking a SkipWhenExpr, W1 gives
                // false, while an inactive W2 gives true.
                return byId[id].SkipWhenExpr != null;
            }

            return true;
        }
    }

    [Serializable]
    internal sealed class eo : FSharpFunc<PlantProgram, bool>
    {
        public SilsProductionBinding b;

        internal eo(SilsProductionBinding b)
        {
            this.b = b;
        }

        public override bool Invoke(PlantProgram p)
        {
            // A plant program matches when its InstanceId equals the binding's InstanceId.
            return string.Equals(p.InstanceId, b.InstanceId);
        }
    }

    [Serializable]
    internal sealed class ep : FSharpFunc<PlantConveyor, bool>
    {
        public string id;

        internal ep(string id)
        {
            this.id = id;
        }

        public override bool Invoke(PlantConveyor c)
        {
            // The conveyor id is fixed at construction, so a new instance is needed for each id
            // searched.
            return string.Equals(c.Id, id);
        }
    }

    [Serializable]
    internal sealed class er : FSharpFunc<PlantInitialProduct, bool>
    {
        public SilsProductionBinding b;

        internal er(SilsProductionBinding b)
        {
            this.b = b;
        }

        public override bool Invoke(PlantInitialProduct body)
        {
            // An initial product matches when its Id equals the binding's PhysicalProductId.
            return string.Equals(body.Id, b.PhysicalProductId);
        }
    }

    [Serializable]
    internal sealed class es : FSharpFunc<PlantPhotoeye, bool>
    {
        public string sensor;

        internal es(string sensor)
        {
            this.sensor = sensor;
        }

        public override bool Invoke(PlantPhotoeye eye)
        {
            // The photoeye id comes from the constructor argument rather than from a binding.
            return string.Equals(eye.Id, sensor);
        }
    }

    [Serializable]
    internal sealed class et : FSharpFunc<PlantPhotoeye, bool>
    {
        public SilsProductionBinding b;

        internal et(SilsProductionBinding b)
        {
            this.b = b;
        }

        public override bool Invoke(PlantPhotoeye eye)
        {
            // A photoeye matches when its Id equals the binding's ExitSensorId.
            return string.Equals(eye.Id, b.ExitSensorId);
        }
    }

    [Serializable]
    internal sealed class eu : FSharpFunc<PlantInitialProduct, string>
    {
        internal static readonly eu cct = new eu();

        internal eu()
        {
        }

        public override string Invoke(PlantInitialProduct body)
        {
            return body.Id;
        }
    }

    [Serializable]
    internal sealed class ev : FSharpFunc<SilsProductionBinding, string>
    {
        internal static readonly ev ccu = new ev();

        internal ev()
        {
        }

        public override string Invoke(SilsProductionBinding b)
        {
            // This projects only the physical product id, without the instance prefix used by dz.
            return b.PhysicalProductId;
        }
    }

    [Serializable]
    internal sealed class ex : FSharpFunc<SilsAssemblyComponentBinding, string>
    {
        internal static readonly ex ccv = new ex();

        internal ex()
        {
        }

        public override string Invoke(SilsAssemblyComponentBinding c)
        {
            return c.Id;
        }
    }

    [Serializable]
    internal sealed class ey : FSharpFunc<SilsAssemblyProductBinding, string>
    {
        internal static readonly ey ccw = new ey();

        internal ey()
        {
        }

        public override string Invoke(SilsAssemblyProductBinding a)
        {
            return a.Id;
        }
    }

    [Serializable]
    internal sealed class ez : FSharpFunc<SilsAssemblyComponentBinding, int>
    {
        internal static readonly ez ccx = new ez();

        internal ez()
        {
        }

        public override int Invoke(SilsAssemblyComponentBinding c)
        {
            // The value stays an int, so comparisons are numeric: 9 is less than 10, whereas as
            // text "10" sorts before "9".
            return c.RootId;
        }
    }

    [Serializable]
    internal sealed class fa : FSharpFunc<SilsAssemblyProductBinding, int>
    {
        internal static readonly fa ccy = new fa();

        internal fa()
        {
        }

        public override int Invoke(SilsAssemblyProductBinding a)
        {
            // This is the same numeric RootId projection as ez, but for assembly bindings.
            return a.RootId;
        }
    }

    [Serializable]
    internal sealed class fb : FSharpFunc<SilsAssemblyComponentBinding, string>
    {
        internal static readonly fb ccz = new fb();

        internal fb()
        {
        }

        public override string Invoke(SilsAssemblyComponentBinding c)
        {
            // This uses the same "instance/product" key form as dz, so "L1" and "P7" give "L1/P7".
            return c.InstanceId + "/" + c.PhysicalProductId;
        }
    }

    [Serializable]
    internal sealed class fc : FSharpFunc<SilsAssemblyProductBinding, string>
    {
        internal static readonly fc cda = new fc();

        internal fc()
        {
        }

        public override string Invoke(SilsAssemblyProductBinding a)
        {
            // This is the assembly counterpart of fb's key, built the same way.
            return a.InstanceId + "/" + a.PhysicalProductId;
        }
    }

    [Serializable]
    internal sealed class fd : FSharpFunc<int, string>
    {
        internal static readonly fd cdb = new fd();

        internal fd()
        {
        }

        public override string Invoke(int value)
        {
            // The same invariant-culture formatting as dy, applied to any int, so 1500 gives
            // "1500" with no group separator.
            return ((IFormattable)(object)value).ToString((string)null, (IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    internal sealed class fe : FSharpFunc<SilsAssemblyComponentBinding, Tuple<string, SilsAssemblyComponentBinding>>
    {
        internal static readonly fe cdc = new fe();

        internal fe()
        {
        }

        public override Tuple<string, SilsAssemblyComponentBinding> Invoke(SilsAssemblyComponentBinding c)
        {
            // The key comes first and the whole binding second, which is the pair shape F#
            // Map.ofList accepts.
            return new Tuple<string, SilsAssemblyComponentBinding>(c.Id, c);
        }
    }

    [Serializable]
    internal sealed class ff : FSharpFunc<SilsAssemblyParentRef, Tuple<string, SilsAssemblyParentRef>>
    {
        public SilsAssemblyProductBinding a;

        internal ff(SilsAssemblyProductBinding a)
        {
            this.a = a;
        }

        public override Tuple<string, SilsAssemblyParentRef> Invoke(SilsAssemblyParentRef p)
        {
            // Each parent ref is tagged with the id of the assembly captured in a, so the origin
            // is kept once the pairs leave that assembly.
            return new Tuple<string, SilsAssemblyParentRef>(a.Id, p);
        }
    }

    [Serializable]
    internal sealed class fg : FSharpFunc<SilsAssemblyProductBinding, FSharpList<Tuple<string, SilsAssemblyParentRef>>>
    {
        internal static readonly fg cdd = new fg();

        internal fg()
        {
        }

        public override FSharpList<Tuple<string, SilsAssemblyParentRef>> Invoke(SilsAssemblyProductBinding a)
        {
            // This yields one pair per entry of ParentComponents, and an assembly with no parent
            // components gives an empty list.
            return ListModule.Map<SilsAssemblyParentRef, Tuple<string, SilsAssemblyParentRef>>(new ff(a), a.ParentComponents);
        }
    }

    [Serializable]
    internal sealed class fh : FSharpFunc<Tuple<string, SilsAssemblyParentRef>, string>
    {
        internal static readonly fh cde = new fh();

        internal fh()
        {
        }

        public override string Invoke(Tuple<string, SilsAssemblyParentRef> tupledArg)
        {
            string text = tupledArg.Item1;
            SilsAssemblyParentRef silsAssemblyParentRef = tupledArg.Item2;
            // Only the parent ref's ComponentBindingId is returned, and the assembly id in Item1
            // does not affect the result.
            return silsAssemblyParentRef.ComponentBindingId;
        }
    }

    [Serializable]
    internal sealed class fi : FSharpFunc<SilsAssemblyComponentBinding, string>
    {
        internal static readonly fi cdf = new fi();

        internal fi()
        {
        }

        public override string Invoke(SilsAssemblyComponentBinding c)
        {
            return c.Id;
        }
    }

    [Serializable]
    internal sealed class fj : FSharpFunc<IrEdgeGroup, bool>
    {
        internal static readonly fj cdg = new fj();

        internal fj()
        {
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // The result is true only for transfer groups that are not resets; unlike eb, no shape
            // test is applied.
            if (e.IsTransfer)
            {
                return !e.IsReset;
            }

            return false;
        }
    }

    [Serializable]
    internal sealed class fk : FSharpFunc<IrEdgeGroup, bool>
    {
        internal static readonly fk cdh = new fk();

        internal fk()
        {
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // This returns the self-cycle flag alone, without any transfer or reset check.
            return e.IsSelfCycle;
        }
    }

    [Serializable]
    internal sealed class fl : FSharpFunc<string, bool>
    {
        internal static readonly fl cdi = new fl();

        internal fl()
        {
        }

        public override bool Invoke(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }

    [Serializable]
    internal sealed class fm : FSharpFunc<IrProductSchema, bool>
    {
        public SilsAssemblyComponentBinding c;

        internal fm(SilsAssemblyComponentBinding c)
        {
            this.c = c;
        }

        public override bool Invoke(IrProductSchema t)
        {
            // A schema matches when its Name equals the component binding's ProductType, by
            // ordinal comparison.
            return string.Equals(t.Name, c.ProductType);
        }
    }

    [Serializable]
    internal sealed class fn : FSharpFunc<EndpointItem, bool>
    {
        public IrWork ew;

        internal fn(IrWork ew)
        {
            this.ew = ew;
        }

        public override bool Invoke(EndpointItem t)
        {
            return string.Equals(t.Ref, ew.Id);
        }
    }

    [Serializable]
    internal sealed class fo : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork ew;

        internal fo(IrWork ew)
        {
            this.ew = ew;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // As in eg, reset groups never match.
            if (e.IsReset)
            {
                return false;
            }

            // Any other group matches when one of its targets is the Work held in ew.
            return ListModule.Exists<EndpointItem>((FSharpFunc<EndpointItem, bool>) new fn(ew), e.Targets);
        }
    }

    [Serializable]
    internal sealed class fp : FSharpFunc<EndpointItem, bool>
    {
        public string current;

        internal fp(string current)
        {
            this.current = current;
        }

        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, current);
        }
    }

    [Serializable]
    internal sealed class fq : FSharpFunc<IrEdgeGroup, bool>
    {
        public string current;

        internal fq(string current)
        {
            this.current = current;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // Unlike dv and ek, no transfer or reset filter is applied: any group with current
            // among its sources matches, reset groups included.
            return ListModule.Exists<EndpointItem>((FSharpFunc<EndpointItem, bool>) new fp(current), e.Sources);
        }
    }

    [Serializable]
    internal sealed class fr : FSharpFunc<PlantProgram, bool>
    {
        public SilsAssemblyComponentBinding c;

        internal fr(SilsAssemblyComponentBinding c)
        {
            this.c = c;
        }

        public override bool Invoke(PlantProgram p)
        {
            // A plant program matches when its InstanceId equals the component binding's
            // InstanceId.
            return string.Equals(p.InstanceId, c.InstanceId);
        }
    }

    [Serializable]
    internal sealed class fs : FSharpFunc<PlantConveyor, bool>
    {
        public string id;

        internal fs(string id)
        {
            this.id = id;
        }

        public override bool Invoke(PlantConveyor l)
        {
            // The conveyor id is captured once in the constructor and compared ordinally.
            return string.Equals(l.Id, id);
        }
    }

    [Serializable]
    internal sealed class ft : FSharpFunc<PlantInitialProduct, bool>
    {
        public SilsAssemblyComponentBinding c;

        internal ft(SilsAssemblyComponentBinding c)
        {
            this.c = c;
        }

        public override bool Invoke(PlantInitialProduct b)
        {
            // An initial product matches when its Id equals the component's PhysicalProductId.
            return string.Equals(b.Id, c.PhysicalProductId);
        }
    }

    [Serializable]
    internal sealed class fu : FSharpFunc<PlantPhotoeye, bool>
    {
        public SilsAssemblyComponentBinding c;

        internal fu(SilsAssemblyComponentBinding c)
        {
            this.c = c;
        }

        public override bool Invoke(PlantPhotoeye e)
        {
            // A photoeye matches when its Id equals the component's EntrySensorId.
            return string.Equals(e.Id, c.EntrySensorId);
        }
    }

    [Serializable]
    internal sealed class fv : FSharpFunc<PlantPhotoeye, bool>
    {
        public SilsAssemblyComponentBinding c;

        internal fv(SilsAssemblyComponentBinding c)
        {
            this.c = c;
        }

        public override bool Invoke(PlantPhotoeye e)
        {
            // A photoeye matches when its Id equals the component's HandoffSensorId.
            return string.Equals(e.Id, c.HandoffSensorId);
        }
    }

    [Serializable]
    internal sealed partial class fw : FSharpFunc<SilsAssemblyComponentBinding, Tuple<string, FSharpSet<string>>>
    {
        /// <summary>
        /// The constructor sets these eight fields, and Invoke only forwards them, so one instance
        /// can be applied to each component binding in turn with the same context.
        /// </summary>
        public FSharpList<PlantProgram> plants;

        public string entryReference;

        public IrWork entry;

        public FSharpSet<string> active;

        public FSharpMap<string, IrWork> byId;

        public FSharpList<IrEdgeGroup> edges;

        public ControlProjectIr ir;

        public FSharpList<IrEdgeGroup> transferEdges;

        internal fw(FSharpList<PlantProgram> plants, string entryReference, IrWork entry, FSharpSet<string> active, FSharpMap<string, IrWork> byId, FSharpList<IrEdgeGroup> edges, ControlProjectIr ir, FSharpList<IrEdgeGroup> transferEdges)
        {
            this.plants = plants;
            this.entryReference = entryReference;
            this.entry = entry;
            this.active = active;
            this.byId = byId;
            this.edges = edges;
            this.ir = ir;
            this.transferEdges = transferEdges;
        }

        /// <summary>
        /// Validates one component binding and pairs its id with the Works of its prep route.
        /// </summary>
        public override Tuple<string, FSharpSet<string>> Invoke(SilsAssemblyComponentBinding c)
        {
            // The binding's Id becomes the first tuple item. The arguments to cah keep the
            // constructor's field order with c appended last.
            return new Tuple<string, FSharpSet<string>>(c.Id, SilsIrCompiler.cah(plants, entryReference, entry, active, byId, edges, ir, transferEdges, c));
        }
    }
}
