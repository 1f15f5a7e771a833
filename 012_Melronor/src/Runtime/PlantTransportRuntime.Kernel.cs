using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime;

/// <summary>
/// The feature declarations, chain topology, cylinder integration and contact solving that
/// outputs/result/initialize/step of the transport runtime rest on.
/// </summary>
public static partial class PlantTransportRuntime
{
    /// <summary>
    /// The pneumatic cylinders and conveyors of a program in declared order; a program without a
    /// feature block has neither.
    /// </summary>
    internal static Tuple<FSharpList<PlantPneumatic>, FSharpList<PlantConveyor>> declarations(PlantProgram program) =>
        program.Features == null
            ? Tuple.Create(FSharpList<PlantPneumatic>.Empty, FSharpList<PlantConveyor>.Empty)
            : Tuple.Create(program.Features.Value.Pneumatics, program.Features.Value.Conveyors);

    /// <summary>
    /// Writes a value to the controller input image under the channel of the given port.
    /// </summary>
    internal static void setPortValue(FSharpMap<string, PlantPort> ps, FSharpRef<FSharpMap<string, PlantValue>> values, string portId, PlantValue value)
    {
        values.contents = values.contents.Add(ps[portId].Channel, value);
    }

    /// <summary>
    /// Indexes conveyors by Id and gives each one its chain (the Id of the conveyor heading the
    /// chain) and its offset from the chain's start. A chain starts at every conveyor that no
    /// other conveyor names as NextConveyor.
    /// </summary>
    internal static Tuple<FSharpMap<string, PlantConveyor>, FSharpMap<string, Tuple<string, double>>> topology(FSharpList<PlantConveyor> conveyors)
    {
        FSharpMap<string, PlantConveyor> byId = MapModule.OfSeq(System.Linq.Enumerable.Select(conveyors, c => Tuple.Create(c.Id, c)));
        FSharpSet<string> targets = new FSharpSet<string>(ListModule.Choose(FSharpFunc<PlantConveyor, FSharpOption<string>>.FromConverter(c => c.NextConveyor), conveyors));
        FSharpRef<FSharpMap<string, Tuple<string, double>>> origins = new FSharpRef<FSharpMap<string, Tuple<string, double>>>(MapModule.Empty<string, Tuple<string, double>>());
        foreach (PlantConveyor root in conveyors)
        {
            if (!targets.Contains(root.Id)) { TraceOrigins(byId, root, origins, 0d, root); }
        }
        demand(origins.contents.Count == byId.Count, "Conveyor chain without a start (cycle in nextConveyor)");
        return Tuple.Create(byId, origins.contents);
    }

    /// <summary>
    /// The product's chain and head position on it; a product that has left the line has none.
    /// </summary>
    internal static FSharpOption<Tuple<string, double>> world(FSharpMap<string, Tuple<string, double>> origins, PlantProductState product)
    {
        if (product.ConveyorId == null) { return null; }
        Tuple<string, double> origin = origins[product.ConveyorId.Value];
        return FSharpOption<Tuple<string, double>>.Some(Tuple.Create(origin.Item1, origin.Item2 + product.Position));
    }

    /// <summary>
    /// Photoeye values: an eye is on while a product on its chain has its head at or past the eye
    /// and its tail not yet past it (head below eye + length), matching the PHOTOEYE_ENTER/EXIT
    /// crossings of step.
    /// </summary>
    internal static FSharpMap<string, bool> eyes(FSharpList<PlantConveyor> conveyors, FSharpMap<string, Tuple<string, double>> origins, FSharpMap<string, PlantProductState> products)
    {
        FSharpMap<string, bool> values = MapModule.Empty<string, bool>();
        foreach (PlantConveyor c in conveyors)
        {
            Tuple<string, double> origin = origins[c.Id];
            foreach (PlantPhotoeye eye in c.Photoeyes)
            {
                double at = origin.Item2 + eye.Position;
                bool on = MapModule.Exists(FuncConvert.FromFunc((string _, PlantProductState p) =>
                {
                    FSharpOption<Tuple<string, double>> located = world(origins, p);
                    return located != null && string.Equals(located.Value.Item1, origin.Item1, StringComparison.Ordinal) && located.Value.Item2 >= at && located.Value.Item2 < at + p.Length;
                }), products);
                values = values.Add(eye.Id, on);
            }
        }
        return values;
    }

    /// <summary>
    /// Moves the cylinder for span nanoseconds in its current valve direction, at ExtendSpeed or
    /// RetractSpeed, while air is supplied and no fault is set. The stroke ends stop it; a segment
    /// that reaches an end is split there, so sensor crossings are timed on the real path.
    /// Each segment (start, span, from, to) is added to segments and elapsed advances by span.
    /// </summary>
    internal static void integrateCylinder(PlantPneumatic p, List<PlantFeatureEvent> events, bool pressure, FSharpOption<string> fault, List<Tuple<long, long, double, double>> segments, FSharpRef<PlantPneumaticState> next, FSharpRef<long> elapsed, long span)
    {
        if (span <= 0L) { return; }
        PlantPneumaticState s = next.contents;
        int direction = s.ValveDirection;
        double speed = !pressure || fault != null || direction == 0 ? 0d : direction > 0 ? p.ExtendSpeed : -p.RetractSpeed;
        double from = s.Position;
        double end = speed > 0d ? p.Stroke : 0d;
        if (speed == 0d || from == end)
        {
            segments.Add(Tuple.Create(elapsed.contents, span, from, from));
            next.contents = new PlantPneumaticState(from, 0d, s.ValveDirection, s.PendingDirection, s.DelayRemainingNs, s.PressureOk, s.Fault);
            elapsed.contents = elapsed.contents + span;
            return;
        }
        double seconds = span / 1e9;
        double reachSeconds = (end - from) / speed;
        if (reachSeconds >= seconds)
        {
            double to = Math.Max(0d, Math.Min(p.Stroke, from + speed * seconds));
            segments.Add(Tuple.Create(elapsed.contents, span, from, to));
            next.contents = new PlantPneumaticState(to, speed, s.ValveDirection, s.PendingDirection, s.DelayRemainingNs, s.PressureOk, s.Fault);
        }
        else
        {
            long reach = Math.Min(span, unchecked((long)Math.Round(reachSeconds * 1e9)));
            segments.Add(Tuple.Create(elapsed.contents, reach, from, end));
            segments.Add(Tuple.Create(elapsed.contents + reach, span - reach, end, end));
            next.contents = new PlantPneumaticState(end, 0d, s.ValveDirection, s.PendingDirection, s.DelayRemainingNs, s.PressureOk, s.Fault);
        }
        elapsed.contents = elapsed.contents + span;
    }

    /// <summary>
    /// Resolves one sub-step's tentative motion on each chain, front-most body first: a body may
    /// not pass a closed gate it has not yet passed, nor push into the tail of the body in front.
    /// A held body stops there (or rides at the front body's speed) and the contact is recorded.
    /// Bodies never move backwards.
    /// </summary>
    internal static FSharpList<Body> solveContacts(FSharpList<Body> candidates, FSharpList<Barrier> barriers, List<PlantContactState> contacts, List<PlantFeatureEvent> events, long at)
    {
        List<Body> solved = new List<Body>();
        foreach (string chain in ListModule.Sort(ListModule.Distinct(ListModule.Map(FSharpFunc<Body, string>.FromConverter(b => b.chainKey), candidates))))
        {
            FSharpList<Body> ordered = ListModule.SortWith(FuncConvert.FromFunc((Body a, Body b) => b.oldPosition != a.oldPosition ? b.oldPosition.CompareTo(a.oldPosition) : string.CompareOrdinal(a.productState.Id, b.productState.Id)), ListModule.Filter(FSharpFunc<Body, bool>.FromConverter(b => string.Equals(b.chainKey, chain, StringComparison.Ordinal)), candidates));
            Body front = null;
            foreach (Body b in ordered)
            {
                double limit = double.PositiveInfinity;
                string other = null;
                foreach (Barrier g in barriers)
                {
                    if (string.Equals(g.chainKey, chain, StringComparison.Ordinal) && b.oldPosition <= g.positionValue + 1E-12 && g.positionValue < limit)
                    {
                        limit = g.positionValue;
                        other = g.conveyorKey;
                    }
                }
                if (front != null && front.candidatePosition - front.productState.Length < limit)
                {
                    limit = front.candidatePosition - front.productState.Length;
                    other = front.productState.Id;
                }
                Body result = b;
                if (b.candidatePosition > limit + 1E-12)
                {
                    double position = Math.Max(b.oldPosition, limit);
                    double speed = front != null && string.Equals(other, front.productState.Id, StringComparison.Ordinal) ? Math.Min(b.speedValue, front.speedValue) : 0d;
                    result = new Body(b.productState, b.chainKey, b.oldPosition, position, speed);
                    double impulse = b.productState.Mass * (b.speedValue - speed);
                    int index = contacts.FindIndex(c => string.Equals(c.ProductId, b.productState.Id, StringComparison.Ordinal) && string.Equals(c.OtherId, other, StringComparison.Ordinal));
                    if (index < 0) { contacts.Add(new PlantContactState(b.productState.Id, other, impulse)); }
                    else { contacts[index] = new PlantContactState(b.productState.Id, other, contacts[index].Impulse + impulse); }
                }
                solved.Add(result);
                front = result;
            }
        }
        return SeqModule.ToList(solved);
    }

    /// <summary>
    /// Orders two bodies by old position, candidate position and speed, with NaN after any number.
    /// </summary>
    internal static int compareBodyPositions(Body @this, Body obj, Unit unitVar)
    {
        int c = compareDouble(@this.oldPosition, obj.oldPosition);
        if (c != 0) { return c; }
        c = compareDouble(@this.candidatePosition, obj.candidatePosition);
        if (c != 0) { return c; }
        return compareDouble(@this.speedValue, obj.speedValue);
    }

    internal static int compareDouble(double d, double e) => d < e ? -1 : d > e ? 1 : d == e ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(LanguagePrimitives.GenericComparer, d, e);
}
