/*
 * Advances the transport side of a plant simulation by one control period and builds the state and
 * outputs that follow from it. `initialize` builds the first state from the safe output image.
 * `step` first advances every pneumatic cylinder, then checks that products are conserved. It then
 * sub-steps the conveyors inside the period: gates are re-evaluated, each product's traction is
 * integrated, contacts are solved against barriers, and conveyor transfers and photoeye crossings
 * are recorded. Both entry points finish in `result`, which turns the feature state into joint and
 * axis states, sensor values, port outputs and a sorted event list.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;


namespace Melronor.Runtime;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class PlantTransportRuntime
{
    /// <summary>
    /// Always throws; the generic return type lets a failure sit in any expression position, such
    /// as a conditional branch that must yield a double or a bool.
    /// </summary>
    internal static T invalid<T>(string message) { string diagnostic = "PLANT_TRANSPORT_RUNTIME_INVALID: " + message; throw new InvalidOperationException(diagnostic); }
    /// <summary>
    /// Turns a false condition into the prefixed `InvalidOperationException` thrown by `invalid`;
    /// it is the only validation mechanism in this file.
    /// </summary>
    internal static void demand(bool condition, string message) { if (!condition) { invalid<Unit>(message); } }
    internal static bool finite(double x) => double.IsFinite(x);
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static Melronor.Ir.PlantFeatureState emptyState { get => global::PlantFeatures.PlantStateDefaults2.EmptyFeatureState; }
    /// <summary>
    /// Indexes the program's ports by Id. `MapModule.OfList` keeps the last entry when two ports
    /// share an Id.
    /// </summary>
    internal static FSharpMap<string, Melronor.Ir.PlantPort> ports(PlantProgram p) => MapModule.OfList<string, PlantPort>(ListModule.Map<PlantPort, global::System.Tuple<string, PlantPort>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantPort, global::System.Tuple<string, PlantPort>>.FromConverter((Melronor.Ir.PlantPort v) => Tuple.Create<string, Melronor.Ir.PlantPort>(v.Id, v)), p.Ports));

    /// <summary>
    /// Reads a port's bool by resolving the port Id to its channel and looking the channel up in
    /// the output image. A missing port Id makes the map indexer throw. A missing channel, or a
    /// value that is not `PlantBool`, goes through `invalid`.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static bool boolean(FSharpMap<string, PlantPort> ps, PlantOutputImage image, string id)
    {
        Melronor.Ir.PlantPort port = ps[id];
        FSharpOption<PlantValue> found = MapModule.TryFind<string, Melronor.Ir.PlantValue>(port.Channel, image.Values);
        if (found != null && found.Value is global::Melronor.Ir.PlantValue.PlantBool flag) { return flag.Item; }
        return invalid<bool>("Required typed bool input: " + port.Channel);
    }
    /// <summary>
    /// Chooses the valve direction at start-up: +1 for extend only, -1 for retract only, and 0 when
    /// both are set. When neither is set, a 5_2_MONOSTABLE valve gives -1 and every other valve
    /// gives 0; `initialize` rejects that 0 for a 5_2_BISTABLE valve.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static int initialDirection(string valve, bool extend, bool retract) => extend && retract ? 0 : extend ? 1 : retract ? -1 : string.Equals(valve, "5_2_MONOSTABLE", StringComparison.Ordinal) ? -1 : 0;
    /// <summary>
    /// Chooses the direction requested during a step. A set extend command wins over retract. With
    /// neither command, a monostable valve falls back to -1, a bistable valve keeps its pending
    /// direction, and any other valve gets 0. Unlike `initialDirection`, both commands together
    /// give +1 here; `advancePneumatic` turns that case into a fault before this value can be used.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static int requested(PlantPneumatic p, Melronor.Ir.PlantPneumaticState old, bool extend, bool retract) => extend ? 1 : retract ? -1 : string.Equals(p.Valve, "5_2_MONOSTABLE", StringComparison.Ordinal) ? -1 : string.Equals(p.Valve, "5_2_BISTABLE", StringComparison.Ordinal) ? old.PendingDirection : 0;
    /// <summary>
    /// Derives the two end-position sensors from a position. With Stroke 0.1 and SensorWidth 0.005,
    /// ".extended" is true from 0.095 up and ".retracted" is true up to 0.005.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpList<global::System.Tuple<string, bool>> pneuSensors(PlantPneumatic p, double q) => FSharpList<global::System.Tuple<string, bool>>.Cons(Tuple.Create<string, bool>(p.Id + ".extended", q >= p.Stroke - p.SensorWidth), FSharpList<global::System.Tuple<string, bool>>.Cons(Tuple.Create<string, bool>(p.Id + ".retracted", q <= p.SensorWidth), FSharpList<global::System.Tuple<string, bool>>.Empty));

    /// <summary>
    /// Walks a conveyor chain from `root`, giving each conveyor the root's Id and its offset along
    /// the chain. Each step adds the current conveyor's length. With A (length 2) feeding B (length
    /// 3) feeding C, the entries are A→(A,0), B→(A,2) and C→(A,5).
    /// </summary>
    internal static void TraceOrigins(FSharpMap<string, PlantConveyor> byId, PlantConveyor root, FSharpRef<FSharpMap<string, global::System.Tuple<string, double>>> origins, double offset, PlantConveyor current)
    {
        while (true)
        {
            origins.contents = origins.contents.Add(current.Id, new global::System.Tuple<string, double>(root.Id, offset));
            FSharpOption<string> next = current.NextConveyor;
            if (next == null) { return; }
            // The offset grows before moving on, so each conveyor's entry is the sum of the
            // lengths of all conveyors ahead of it in the chain.
            offset = offset + current.Length;
            current = byId[next.Value];
        }
    }
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static FSharpMap<string, PlantValue> outputs(PlantProgram program, Melronor.Ir.PlantFeatureState state, FSharpMap<string, bool> sensorValues)
    {
        var declared = declarations(program);
        FSharpList<Melronor.Ir.PlantPneumatic> pneumatics = declared.Item1;
        FSharpList<PlantConveyor> conveyors = declared.Item2;
        var ps = ports(program);
        FSharpRef<FSharpMap<string, PlantValue>> values = new FSharpRef<FSharpMap<string, PlantValue>>(MapModule.Empty<string, PlantValue>());
        foreach (PlantPneumatic p in pneumatics)
        {
            PlantPneumaticState old = state.Pneumatics[p.Id];
            // These five keys must all exist in the cylinder's port map. Fault is reported as true
            // while a fault string is latched, and "stopped" means exactly zero velocity.
            FSharpList<global::System.Tuple<string, bool>> items = FSharpList<global::System.Tuple<string, bool>>.Cons(Tuple.Create<string, bool>("extended", old.Position >= p.Stroke - p.SensorWidth), FSharpList<global::System.Tuple<string, bool>>.Cons(Tuple.Create<string, bool>("retracted", old.Position <= p.SensorWidth), FSharpList<global::System.Tuple<string, bool>>.Cons(Tuple.Create<string, bool>("pressureOk", old.PressureOk), FSharpList<global::System.Tuple<string, bool>>.Cons(Tuple.Create<string, bool>("fault", old.Fault != null), FSharpList<global::System.Tuple<string, bool>>.Cons(Tuple.Create<string, bool>("stopped", old.Velocity == 0d), FSharpList<global::System.Tuple<string, bool>>.Empty)))));
            foreach (global::System.Tuple<string, bool> item in items)
            {
                setPortValue(ps, values, p.Ports[item.Item1], Melronor.Ir.PlantValue.NewPlantBool(item.Item2));
            }
            // The position port's declared unit picks the scale; for example, 0.0425 m is
            // published as 42.5 when the port is in millimetres. Any unit other than metre or
            // millimetre is rejected.
            PlantUnit unit = ps[p.Ports["actualPosition"]].Unit;
            double factor = unit.IsMetre ? 1d : unit.IsMillimetre ? 1000d : invalid<double>("Position output must be m/mm");
            // The narrowing to float32 can overflow to infinity, which the following demand turns
            // into an error.
            float px = (float)(old.Position * factor);
            demand(float.IsFinite(px), "Pneumatic position output overflow");
            setPortValue(ps, values, p.Ports["actualPosition"], Melronor.Ir.PlantValue.NewPlantFloat32(px));
        }
        foreach (PlantConveyor c in conveyors)
        {
            int count = state.ExitCounts[c.Id];
            demand(count >= 0 && count <= int.MaxValue, "Conveyor count overflow");
            setPortValue(ps, values, c.ExitCountPort, Melronor.Ir.PlantValue.NewPlantInt32(count));
            setPortValue(ps, values, c.BlockedPort, Melronor.Ir.PlantValue.NewPlantBool(state.Blocked[c.Id]));
            foreach (PlantPhotoeye eye in c.Photoeyes)
            {
                setPortValue(ps, values, eye.OutputPort, Melronor.Ir.PlantValue.NewPlantBool(sensorValues[eye.Id]));
            }
        }
        return values.contents;
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static PlantTransportResult result(PlantProgram program, Melronor.Ir.PlantFeatureState state, FSharpList<PlantFeatureEvent> events)
    {
        var declared = declarations(program);
        FSharpList<Melronor.Ir.PlantPneumatic> pneumatics = declared.Item1;
        FSharpList<PlantConveyor> conveyors = declared.Item2;
        var topo = topology(conveyors);
        FSharpMap<string, global::System.Tuple<string, double>> origins = topo.Item2;
        FSharpMap<string, PlantJointState> joints = MapModule.OfList<string, PlantJointState>(ListModule.Map<PlantPneumatic, global::System.Tuple<string, PlantJointState>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantPneumatic, global::System.Tuple<string, PlantJointState>>.FromConverter((Melronor.Ir.PlantPneumatic p) => { Melronor.Ir.PlantPneumaticState s = state.Pneumatics[p.Id]; return Tuple.Create<string, Melronor.Ir.PlantJointState>(p.JointId, new Melronor.Ir.PlantJointState(s.Position, s.Velocity, Melronor.Ir.PlantUnit.Metre)); }), pneumatics));
        // The axis target follows the valve direction: the full stroke when extending, 0 when
        // retracting, and the current position while the valve is neutral. Moving is taken as any
        // nonzero velocity.
        FSharpMap<string, PlantAxisState> axes = MapModule.OfList<string, PlantAxisState>(ListModule.Map<PlantPneumatic, global::System.Tuple<string, PlantAxisState>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantPneumatic, global::System.Tuple<string, PlantAxisState>>.FromConverter((Melronor.Ir.PlantPneumatic p) => { Melronor.Ir.PlantPneumaticState s = state.Pneumatics[p.Id]; return Tuple.Create<string, Melronor.Ir.PlantAxisState>(p.JointId, new Melronor.Ir.PlantAxisState(s.Position, s.Velocity, s.ValveDirection > 0 ? p.Stroke : s.ValveDirection < 0 ? 0d : s.Position, s.Velocity != 0d, false, 0, 0, false, s.PressureOk, true, s.Fault?.Value)); }), pneumatics));
        FSharpMap<string, bool> pneumaticSensors = MapModule.OfList<string, bool>(ListModule.Collect<PlantPneumatic, global::System.Tuple<string, bool>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantPneumatic, FSharpList<global::System.Tuple<string, bool>>>.FromConverter((Melronor.Ir.PlantPneumatic p) => pneuSensors(p, state.Pneumatics[p.Id].Position)), pneumatics));
        // The photoeye map is folded into the cylinder-sensor map with Add, so a photoeye entry
        // replaces a cylinder sensor that has the same key.
        FSharpMap<string, bool> sensorValues = MapModule.Fold<string, bool, FSharpMap<string, bool>>(FuncConvert.FromFunc<FSharpMap<string, bool>, string, bool, FSharpMap<string, bool>>((FSharpMap<string, bool> m, string k, bool v) => m.Add(k, v)), eyes(conveyors, origins, state.Products), pneumaticSensors);
        return new PlantTransportResult(state, joints, axes, sensorValues, outputs(program, state, sensorValues), events);
    }

    /// <summary>
    /// Builds the first state without running time. Cylinders start at their InitialPosition with
    /// zero velocity, no fault and no delay, and their valve and pending direction both come from
    /// the safe image. Products start on their declared conveyors with zero velocity. Exit counts
    /// start at 0 and blocked flags at false, and gates come from each conveyor's gate port.
    /// Contact, frame, IK, sync and four-bar state comes from `emptyState`.
    /// </summary>
    public static PlantTransportResult initialize(PlantProgram program, PlantOutputImage safeImage)
    {
        var declared = declarations(program); FSharpList<Melronor.Ir.PlantPneumatic> pneumatics = declared.Item1; FSharpList<PlantConveyor> conveyors = declared.Item2; FSharpMap<string, PlantPort> pmap = ports(program);
        // Both commands at once are rejected, and a bistable valve must resolve to a definite
        // direction because its spool position cannot be inferred. A monostable valve with no
        // command starts retracted, per `initialDirection`.
        FSharpMap<string, Melronor.Ir.PlantPneumaticState> pneuState = MapModule.OfList<string, Melronor.Ir.PlantPneumaticState>(ListModule.Map<PlantPneumatic, global::System.Tuple<string, Melronor.Ir.PlantPneumaticState>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantPneumatic, global::System.Tuple<string, Melronor.Ir.PlantPneumaticState>>.FromConverter((Melronor.Ir.PlantPneumatic p) => { bool extend = boolean(pmap, safeImage, p.Ports["extend"]); bool retract = boolean(pmap, safeImage, p.Ports["retract"]); bool pressure = boolean(pmap, safeImage, p.Ports["airSupply"]); demand(!extend || !retract, "Conflicting initial valve commands"); int direction = initialDirection(p.Valve, extend, retract); if (string.Equals(p.Valve, "5_2_BISTABLE", StringComparison.Ordinal)) { demand(!(direction == 0), "Unknown initial bistable spool"); } return Tuple.Create<string, Melronor.Ir.PlantPneumaticState>(p.Id, new Melronor.Ir.PlantPneumaticState(p.InitialPosition, 0d, direction, direction, 0L, pressure, null)); }), pneumatics));
        // Each product Id becomes a key in one map built across all conveyors, so a repeated Id
        // keeps only its last entry.
        FSharpMap<string, Melronor.Ir.PlantProductState> products = MapModule.OfList<string, Melronor.Ir.PlantProductState>(ListModule.Collect<PlantConveyor, global::System.Tuple<string, Melronor.Ir.PlantProductState>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantConveyor, FSharpList<global::System.Tuple<string, Melronor.Ir.PlantProductState>>>.FromConverter((PlantConveyor c) => ListModule.Map<PlantInitialProduct, global::System.Tuple<string, Melronor.Ir.PlantProductState>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantInitialProduct, global::System.Tuple<string, Melronor.Ir.PlantProductState>>.FromConverter((Melronor.Ir.PlantInitialProduct p) => Tuple.Create<string, Melronor.Ir.PlantProductState>(p.Id, new Melronor.Ir.PlantProductState(p.Id, Microsoft.FSharp.Core.FSharpOption<string>.Some(c.Id), p.Position, 0d, p.Length, p.Mass))), c.Products)), conveyors));
        return result(program, new Melronor.Ir.PlantFeatureState(pneuState, products, MapModule.OfList<string, int>(ListModule.Map<PlantConveyor, global::System.Tuple<string, int>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantConveyor, global::System.Tuple<string, int>>.FromConverter((PlantConveyor c) => Tuple.Create<string, int>(c.Id, 0)), conveyors)), MapModule.OfList<string, bool>(ListModule.Map<PlantConveyor, global::System.Tuple<string, bool>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantConveyor, global::System.Tuple<string, bool>>.FromConverter((PlantConveyor c) => Tuple.Create<string, bool>(c.Id, false)), conveyors)), MapModule.OfList<string, bool>(ListModule.Map<PlantConveyor, global::System.Tuple<string, bool>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantConveyor, global::System.Tuple<string, bool>>.FromConverter((PlantConveyor c) => Tuple.Create<string, bool>(c.Id, boolean(pmap, safeImage, c.GatePort))), conveyors)), emptyState.Contacts, emptyState.Frames, emptyState.Ik, emptyState.Sync, emptyState.FourBars), FSharpList<PlantFeatureEvent>.Empty); }

    /// <summary>
    /// Membership test over an F# list using structural equality. A node whose TailOrNull is null
    /// is the empty list, so the loop stops there with false.
    /// </summary>
    internal static bool ContainsNotReady<T>(PlantDisturbance value, T e, FSharpList<PlantDisturbance> list)
    {
        while (true)
        {
            if (list.TailOrNull == null) { return false; }
            PlantDisturbance x = list.HeadOrDefault;
            if (value.Equals(x, LanguagePrimitives.GenericEqualityComparer)) { return true; }
            list = list.TailOrNull;
        }
    }
    internal static bool ContainsJammed<T>(PlantDisturbance value, T e, FSharpList<PlantDisturbance> list)
    {
        while (true)
        {
            if (list.TailOrNull == null) { return false; }
            PlantDisturbance x = list.HeadOrDefault;
            if (value.Equals(x, LanguagePrimitives.GenericEqualityComparer)) { return true; }
            list = list.TailOrNull;
        }
    }
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
    internal static Melronor.Ir.PlantPneumaticState advancePneumatic(PlantProgram program, FSharpMap<string, PlantPort> pmap, PlantOutputImage image, PlantPneumatic p, Melronor.Ir.PlantPneumaticState old, FSharpList<PlantDisturbance> faults, global::System.Collections.Generic.List<PlantFeatureEvent> events)
    {
        bool extend = boolean(pmap, image, p.Ports["extend"]);
        bool retract = boolean(pmap, image, p.Ports["retract"]);
        bool supply = boolean(pmap, image, p.Ports["airSupply"]);
        PlantDisturbance notReady = PlantDisturbance.NotReady;
        // A NotReady disturbance removes pressure even while the supply command is on. Any
        // disturbance kind other than NotReady or Jammed aborts the step.
        bool pressure = supply && !ContainsNotReady<PlantDisturbance>(notReady, notReady, faults);
        demand(ListModule.ForAll<PlantDisturbance>(global::Microsoft.FSharp.Core.FSharpFunc<PlantDisturbance, bool>.FromConverter((Melronor.Ir.PlantDisturbance f) => f.Equals(Melronor.Ir.PlantDisturbance.NotReady, LanguagePrimitives.GenericEqualityComparer) || f.Equals(Melronor.Ir.PlantDisturbance.Jammed, LanguagePrimitives.GenericEqualityComparer)), faults), "Only pressure-loss and jam disturbances are supported for pneumatics");
        // Pressure events fire only on a change from the previous state, so a steady loss of
        // pressure is reported once.
        if (pressure != old.PressureOk) { events.Add(new PlantFeatureEvent(0L, pressure ? "PNEUMATIC_PRESSURE_RESTORED" : "PNEUMATIC_PRESSURE_LOST", p.JointId)); }
        PlantDisturbance jammed = PlantDisturbance.Jammed;
        // An existing fault is kept, so faults latch across steps. Otherwise conflicting commands
        // take precedence over a jam, and the fault event is raised only in the step where a new
        // fault appears.
        FSharpOption<string> fault = old.Fault != null ? old.Fault : extend && retract ? FSharpOption<string>.Some("COMMAND_CONFLICT") : ContainsJammed<PlantDisturbance>(jammed, jammed, faults) ? FSharpOption<string>.Some("JAMMED") : null;
        if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(fault, old.Fault) && fault != null) { events.Add(new PlantFeatureEvent(0L, "PNEUMATIC_FAULT", p.JointId)); }
        // A faulted cylinder requests direction 0 whatever its commands are.
        int direction = fault != null ? 0 : requested(p, old, extend, retract);
        // The candidate starts with velocity 0 and the pressure and fault of this step, while it
        // keeps the old valve, pending direction and delay.
        FSharpRef<Melronor.Ir.PlantPneumaticState> next = new FSharpRef<Melronor.Ir.PlantPneumaticState>(new Melronor.Ir.PlantPneumaticState(old.Position, 0d, old.ValveDirection, old.PendingDirection, old.DelayRemainingNs, pressure, fault));
        // A new request restarts the full ResponseDelayNs, even if a previous delay was still
        // counting down.
        if (direction != old.PendingDirection) { next.contents = new Melronor.Ir.PlantPneumaticState(next.contents.Position, next.contents.Velocity, next.contents.ValveDirection, direction, p.ResponseDelayNs, next.contents.PressureOk, next.contents.Fault); }
        FSharpRef<long> elapsed = new FSharpRef<long>(0L);
        List<global::System.Tuple<long, long, double, double>> segments = new List<global::System.Tuple<long, long, double, double>>();
        // The first segment runs until the delay expires or the period ends, whichever comes
        // first. When no delay is pending, `first` is 0.
        long first = Math.Min(program.PeriodNs, next.contents.DelayRemainingNs);
        integrateCylinder(p, events, pressure, fault, segments, next, elapsed, first);
        next.contents = new Melronor.Ir.PlantPneumaticState(next.contents.Position, next.contents.Velocity, next.contents.ValveDirection, next.contents.PendingDirection, next.contents.DelayRemainingNs - first, next.contents.PressureOk, next.contents.Fault);
        // The valve takes the pending direction only when the delay reaches exactly zero inside
        // this period. The switch event uses the elapsed time reached after the first segment.
        if (next.contents.DelayRemainingNs == 0L && next.contents.ValveDirection != next.contents.PendingDirection) { next.contents = new Melronor.Ir.PlantPneumaticState(next.contents.Position, next.contents.Velocity, next.contents.PendingDirection, next.contents.PendingDirection, next.contents.DelayRemainingNs, next.contents.PressureOk, next.contents.Fault); events.Add(new PlantFeatureEvent(elapsed.contents, "PNEUMATIC_VALVE_SWITCHED", p.JointId)); }
        // The second call covers what is left of the period after whatever `elapsed` holds
        // following the first call.
        integrateCylinder(p, events, pressure, fault, segments, next, elapsed, program.PeriodNs - elapsed.contents);
        // Each segment is read as (start offset, span, start position, end position). Segments
        // where the position does not change cannot cross a threshold and are skipped.
        foreach (global::System.Tuple<long, long, double, double> segment in segments)
        {
            long t0 = segment.Item1;
            long span = segment.Item2;
            double a = segment.Item3;
            double b = segment.Item4;
            if (a != b)
            {
                FSharpList<global::System.Tuple<string, double>> sensors = FSharpList<global::System.Tuple<string, double>>.Cons(Tuple.Create<string, double>(p.Id + ".retracted", p.SensorWidth), FSharpList<global::System.Tuple<string, double>>.Cons(Tuple.Create<string, double>(p.Id + ".extended", p.Stroke - p.SensorWidth), FSharpList<global::System.Tuple<string, double>>.Empty));
                foreach (global::System.Tuple<string, double> sensor in sensors)
                {
                    string id = sensor.Item1;
                    double threshold = sensor.Item2;
                    // ".extended" counts as inside at or above its threshold, and ".retracted"
                    // counts as inside at or below its threshold.
                    bool before = id.EndsWith(".extended", StringComparison.Ordinal) ? a >= threshold : a <= threshold;
                    bool after = id.EndsWith(".extended", StringComparison.Ordinal) ? b >= threshold : b <= threshold;
                    if (before != after)
                    {
                        // The crossing time is found by linear interpolation within the segment
                        // and clamped to it. For example, a=0.09, b=0.1 and threshold 0.095 give
                        // q=0.5, so the event lands halfway through the span.
                        double q = Math.Max(0d, Math.Min(1d, (threshold - a) / (b - a)));
                        long time = t0 + unchecked((long)Math.Round(q * span));
                        events.Add(new PlantFeatureEvent(time, before ? "SENSOR_WINDOW_EXIT" : "SENSOR_WINDOW_ENTER", id));
                    }
                }
            }
        }
        // The result must stay finite and within 0 to Stroke, or the whole step fails.
        demand(double.IsFinite(next.contents.Position) && double.IsFinite(next.contents.Velocity) && next.contents.Position >= 0d && next.contents.Position <= p.Stroke, "Invalid pneumatic candidate");
        return next.contents;
    }
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static global::System.Tuple<double, double> traction(FSharpList<global::System.Tuple<double, double>> surfaces, double duration, double position, double velocity)
    {
        FSharpRef<double> v = new FSharpRef<double>(velocity); double remaining = duration; double x = position; int guard = 0;
        while (remaining > 0d)
        {
            guard = guard + 1;
            demand(guard <= 2 * surfaces.Length + 4, "Coulomb velocity-event budget exceeded");
            // A surface whose speed matches the product speed within 1e-12 adds its acceleration
            // to the static capacity `cap`. Every other surface pulls toward its own speed, adding
            // its acceleration with that sign to `force`.
            global::System.Tuple<double, double> totals = ListModule.Fold<global::System.Tuple<double, double>, global::System.Tuple<double, double>>(FuncConvert.FromFunc<global::System.Tuple<double, double>, global::System.Tuple<double, double>, global::System.Tuple<double, double>>((global::System.Tuple<double, double> acc, global::System.Tuple<double, double> surface) => Math.Abs(v.contents - surface.Item2) <= 1E-12 ? Tuple.Create<double, double>(acc.Item1, acc.Item2 + surface.Item1) : Tuple.Create<double, double>(acc.Item1 + Math.Sign(surface.Item2 - v.contents) * surface.Item1, acc.Item2)), Tuple.Create<double, double>(0d, 0d), surfaces);
            double force = totals.Item1;
            double cap = totals.Item2;
            // The product sticks, with zero acceleration, while static friction can balance the
            // net kinetic pull; otherwise only the excess accelerates it. For example, force 3 and
            // cap 1 give a=2.
            double a = Math.Abs(force) <= cap ? 0d : Math.Sign(force) * (Math.Abs(force) - cap);
            if (a == 0d)
            {
                // With no acceleration, the product coasts at constant speed for all the remaining
                // time.
                x = x + v.contents * remaining;
                remaining = 0d;
            }
            else
            {
                // The next velocity event is the nearest distinct surface speed that lies ahead in
                // the direction of acceleration. With none ahead, the step runs to the end of the
                // interval.
                FSharpOption<double> target = ListModule.TryHead<double>(ListModule.SortBy<double, double>(global::Microsoft.FSharp.Core.FSharpFunc<double, double>.FromConverter((double candidate) => Math.Abs(candidate - v.contents)), ListModule.Filter<double>(global::Microsoft.FSharp.Core.FSharpFunc<double, bool>.FromConverter((double candidate) => (candidate - v.contents) * a > 1E-12), ListModule.Distinct<double>(ListModule.Map<global::System.Tuple<double, double>, double>(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<double, double>, double>.FromConverter((global::System.Tuple<double, double> surface) => surface.Item2), surfaces)))));
                // Time until the speed reaches that target. For example, with one surface at full
                // overlap and friction 0.5, a≈4.903, so going from rest to 1 m/s takes about 0.204
                // s. A 1 ms interval therefore ends before the target, with x≈2.45e-6 and
                // v≈0.0049.
                double brake = target != null ? Math.Abs((target.Value - v.contents) / a) : double.PositiveInfinity;
                double step = Math.Min(remaining, brake);
                demand(step > 0d && double.IsFinite(step), "Coulomb step failed to advance");
                x = x + v.contents * step + 0.5 * a * step * step;
                v.contents = v.contents + a * step;
                remaining = Math.Max(0d, remaining - step);
                // When the event is reached within this step, the speed is snapped exactly onto
                // the surface speed. The next pass then sees the surface as static, within the
                // 1e-12 tolerance.
                if (brake <= step) { v.contents = target.Value; }
            }
        }
        demand(double.IsFinite(x) && double.IsFinite(v.contents) && v.contents >= -1E-12, "Nonfinite/reverse Coulomb candidate"); return Tuple.Create<double, double>(x, Math.Max(0d, v.contents));
    }
    /// <summary>
    /// Field-wise equality for `Body`. The three doubles count as equal when both are NaN, so a
    /// body always equals a copy of itself.
    /// </summary>
    internal static bool BodyEquals(Body @this, Body obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        if (!@this.productState.Equals(obj.productState)) { return false; }
        if (!string.Equals(@this.chainKey, obj.chainKey, StringComparison.Ordinal)) { return false; }
        double a = @this.oldPosition; double b = obj.oldPosition;
        if (!(a == b || (double.IsNaN(a) && double.IsNaN(b)))) { return false; }
        a = @this.candidatePosition; b = obj.candidatePosition;
        if (!(a == b || (double.IsNaN(a) && double.IsNaN(b)))) { return false; }
        a = @this.speedValue; b = obj.speedValue;
        if (a == b) { return true; }
        if (double.IsNaN(a)) return double.IsNaN(b);
        return false;
    }
    /// <summary>
    /// True when a barrier on the same chain lies between `prev`'s old front and `b`'s old rear,
    /// with 1e-12 slack on each side.
    /// </summary>
    internal static bool AnyBarrierBlocks(FSharpList<Barrier> barriers, Body b, Body prev) => ListModule.Exists<Barrier>(global::Microsoft.FSharp.Core.FSharpFunc<Barrier, bool>.FromConverter((Barrier g) => string.Equals(g.chainKey, b.chainKey, StringComparison.Ordinal) && prev.oldPosition <= g.positionValue + 1E-12 && b.oldPosition - b.productState.Length >= g.positionValue - 1E-12), barriers);

    /// <summary>
    /// Re-evaluates every conveyor's end gate at offset `at`. It rewrites the `gates` map and
    /// `lastObstructed`, and adds events. `obstructionReported` lives for the whole step, so
    /// GATE_OBSTRUCTED is emitted at most once per conveyor per step, while GATE_OPENED and
    /// GATE_CLOSED fire on every change.
    /// </summary>
    internal static void UpdateGates(PlantOutputImage image, FSharpList<PlantConveyor> cs, FSharpMap<string, PlantPort> pmap, global::System.Collections.Generic.List<PlantFeatureEvent> events, FSharpMap<string, global::System.Tuple<string, double>> origins, global::System.Collections.Generic.HashSet<string> obstructionReported, FSharpRef<FSharpMap<string, PlantProductState>> products, FSharpRef<FSharpMap<string, bool>> gates, FSharpRef<FSharpSet<string>> lastObstructed, long at)
    {
        // `lastObstructed` describes only the latest evaluation, so it is cleared before any
        // conveyor is checked.
        lastObstructed.contents = Microsoft.FSharp.Collections.SetModule.Empty<string>();
        foreach (PlantConveyor c in cs)
        {
            global::System.Tuple<string, double> origin = origins[c.Id];
            double o = origin.Item2;
            string ch = origin.Item1;
            // `o` and `e` are the conveyor's start and end in chain coordinates, where a product's
            // position is its front and its rear is position minus Length.
            double e = o + c.Length;
            bool occupied = MapModule.Exists<string, PlantProductState>(FuncConvert.FromFunc<string, PlantProductState, bool>((string key, PlantProductState p) =>
            {
                FSharpOption<global::System.Tuple<string, double>> located = world(origins, p);
                if (located == null) { return false; }
                string chain = located.Value.Item1;
                double position = located.Value.Item2;
                // Occupied means some product straddles this conveyor's end: its rear is before
                // `e` and its front is past it, each with 1e-12 tolerance.
                if (string.Equals(chain, ch, StringComparison.Ordinal) && position - p.Length < e - 1E-12) { return position > e + 1E-12; }
                return false;
            }), products.contents);
            bool gateOpen = boolean(pmap, image, c.GatePort);
            // The candidate is the product on this conveyor with the largest local position that
            // has not passed its end. The comparer sorts in descending order and places NaN
            // positions last.
            FSharpOption<PlantProductState> candidate = ListModule.TryHead<PlantProductState>(ListModule.SortWith<PlantProductState>(FuncConvert.FromFunc<PlantProductState, PlantProductState, int>((PlantProductState a, PlantProductState b) => b.Position < a.Position ? -1 : b.Position > a.Position ? 1 : b.Position == a.Position ? 0 : !double.IsNaN(a.Position) ? -1 : !double.IsNaN(b.Position) ? 1 : 0), ListModule.Filter<PlantProductState>(global::Microsoft.FSharp.Core.FSharpFunc<PlantProductState, bool>.FromConverter((Melronor.Ir.PlantProductState p) => LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(p.ConveyorId, FSharpOption<string>.Some(c.Id)) && p.Position <= c.Length + 1E-12), ListModule.Map<global::System.Tuple<string, PlantProductState>, PlantProductState>(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, PlantProductState>, PlantProductState>.FromConverter((global::System.Tuple<string, PlantProductState> entry) => entry.Item2), MapModule.ToList<string, PlantProductState>(products.contents)))));
            bool roomDownstream = true;
            if (c.NextConveyor != null && candidate != null && !occupied)
            {
                PlantProductState next = candidate.Value;
                // There is room when no other product on the chain beyond `e` has its rear within
                // the candidate's length of `e`. For example, with e=5 and a candidate of length
                // 0.4, a product with front 5.6 and length 0.3 has its rear at 5.3, below 5.4, so
                // there is no room.
                roomDownstream = !MapModule.Exists<string, PlantProductState>(FuncConvert.FromFunc<string, PlantProductState, bool>((string id, PlantProductState p) =>
                {
                    if (string.Equals(id, next.Id, StringComparison.Ordinal)) { return false; }
                    FSharpOption<global::System.Tuple<string, double>> located = world(origins, p);
                    if (located == null) { return false; }
                    string chain = located.Value.Item1;
                    double position = located.Value.Item2;
                    if (string.Equals(chain, ch, StringComparison.Ordinal) && position > e) { return position - p.Length < e + next.Length - 1E-12; }
                    return false;
                }), products.contents);
            }
            // A straddling product under a closed gate command is reported as obstructed.
            bool obstructed = !gateOpen && occupied;
            if (obstructed)
            {
                lastObstructed.contents = lastObstructed.contents.Add(c.Id);
                if (obstructionReported.Add(c.Id)) { events.Add(new PlantFeatureEvent(at, "GATE_OBSTRUCTED", c.Id)); }
            }
            // A straddling product forces the gate clear whatever the command is. Otherwise the
            // gate is clear only when commanded open and there is room downstream.
            bool clear = (gateOpen && roomDownstream) || occupied;
            if (clear != gates.contents[c.Id]) { events.Add(new PlantFeatureEvent(at, clear ? "GATE_OPENED" : "GATE_CLOSED", c.Id)); }
            gates.contents = gates.contents.Add(c.Id, clear);
        }
    }

    /// <summary>
    /// Advances all transport features by one period. Cylinders advance first. Conveyor motion is
    /// then sub-stepped in intervals of at most 1 ms, each starting with a gate update. Joint
    /// speeds are interpolated between `oldJoints` and `newJoints` at each sub-step's midpoint. A
    /// final gate update at PeriodNs sets the blocked flags. Frames, IK, sync and four-bar state
    /// pass through unchanged.
    /// </summary>
    public static PlantTransportResult step(PlantProgram program, Melronor.Ir.PlantFeatureState previous, PlantOutputImage image, FSharpMap<string, PlantJointState> oldJoints, FSharpMap<string, PlantJointState> newJoints, FSharpMap<string, FSharpList<PlantDisturbance>> disturbances)
    {
        global::System.Collections.Generic.List<PlantFeatureEvent> events = new global::System.Collections.Generic.List<PlantFeatureEvent>();
        var declared = declarations(program); FSharpList<Melronor.Ir.PlantPneumatic> pneumatics = declared.Item1; FSharpList<PlantConveyor> conveyors = declared.Item2; var pmap = ports(program);
        FSharpMap<string, Melronor.Ir.PlantPneumaticState> pneumaticStates = MapModule.OfList<string, Melronor.Ir.PlantPneumaticState>(ListModule.Map<PlantPneumatic, global::System.Tuple<string, Melronor.Ir.PlantPneumaticState>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantPneumatic, global::System.Tuple<string, Melronor.Ir.PlantPneumaticState>>.FromConverter((Melronor.Ir.PlantPneumatic p) =>
        {
            PlantPneumaticState oldState = previous.Pneumatics[p.Id];
            FSharpOption<FSharpList<PlantDisturbance>> found = MapModule.TryFind<string, FSharpList<PlantDisturbance>>(p.Id, disturbances);
            // A cylinder with no disturbance entry is advanced with an empty fault list.
            return Tuple.Create<string, Melronor.Ir.PlantPneumaticState>(p.Id, advancePneumatic(program, pmap, image, p, oldState, found != null ? found.Value : FSharpList<Melronor.Ir.PlantDisturbance>.Empty, events));
        }), pneumatics));
        var topo = topology(conveyors); FSharpMap<string, PlantConveyor> byId = topo.Item1; FSharpMap<string, global::System.Tuple<string, double>> origins = topo.Item2;
        FSharpRef<FSharpMap<string, PlantProductState>> products = new FSharpRef<FSharpMap<string, PlantProductState>>(previous.Products);
        FSharpMap<string, int> counts = previous.ExitCounts;
        FSharpRef<FSharpMap<string, bool>> gates = new FSharpRef<FSharpMap<string, bool>>(previous.GateOpen);
        global::System.Collections.Generic.List<PlantContactState> contacts = new global::System.Collections.Generic.List<PlantContactState>();
        FSharpList<global::System.Tuple<string, double, double>> initial = ListModule.Collect<PlantConveyor, global::System.Tuple<string, double, double>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantConveyor, FSharpList<global::System.Tuple<string, double, double>>>.FromConverter((PlantConveyor c) => ListModule.Map<PlantInitialProduct, global::System.Tuple<string, double, double>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantInitialProduct, global::System.Tuple<string, double, double>>.FromConverter((Melronor.Ir.PlantInitialProduct p) => Tuple.Create<string, double, double>(p.Id, p.Length, p.Mass)), c.Products)), conveyors);
        FSharpList<string> newIds = ListModule.Map<global::System.Tuple<string, PlantProductState>, string>(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, PlantProductState>, string>.FromConverter((global::System.Tuple<string, PlantProductState> entry) => entry.Item1), MapModule.ToList<string, PlantProductState>(products.contents));
        // The set of product Ids in the previous state must equal the set of declared initial
        // products. Products are therefore never added or removed; a product that has exited stays
        // in the map with no conveyor.
        FSharpSet<string> before = new FSharpSet<string>(newIds);
        newIds = ListModule.Map<global::System.Tuple<string, double, double>, string>(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, double, double>, string>.FromConverter((global::System.Tuple<string, double, double> entry) => entry.Item1), initial);
        demand(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpSet<string>>(before, new FSharpSet<string>(newIds)), "Product identity/conservation mismatch");
        foreach (global::System.Tuple<string, double, double> entry in initial)
        {
            string id = entry.Item1; double length = entry.Item2; double mass = entry.Item3;
            PlantProductState product = products.contents[id];
            // Each product must keep its declared length and mass, have a finite position and
            // velocity, and never move backwards.
            demand(string.Equals(product.Id, id, StringComparison.Ordinal) && product.Length == length && product.Mass == mass && double.IsFinite(product.Position) && double.IsFinite(product.Velocity) && product.Velocity >= 0d, "Invalid product mass/identity/forward state");
        }
        foreach (PlantConveyor c in conveyors)
        {
            PlantJointState old = oldJoints[c.AxisId]; PlantJointState @new = newJoints[c.AxisId];
            // Conveyor axes must be in metres, with non-negative velocities and a position that
            // does not go backwards beyond 1e-12.
            demand(old.Unit.Equals(Melronor.Ir.PlantUnit.Metre, LanguagePrimitives.GenericEqualityComparer) && @new.Unit.Equals(Melronor.Ir.PlantUnit.Metre, LanguagePrimitives.GenericEqualityComparer) && double.IsFinite(old.Velocity) && double.IsFinite(@new.Velocity) && old.Velocity >= 0d && @new.Velocity >= 0d && @new.Position >= old.Position - 1E-12, "Reverse/nonfinite conveyor motion is unsupported");
        }
        FSharpRef<long> elapsed = new FSharpRef<long>(0L); int iterations = 0; FSharpRef<FSharpList<Barrier>> lastBarriers = new FSharpRef<FSharpList<Barrier>>(FSharpList<Barrier>.Empty); FSharpRef<FSharpSet<string>> lastObstructed = new FSharpRef<FSharpSet<string>>(Microsoft.FSharp.Collections.SetModule.Empty<string>()); global::System.Collections.Generic.HashSet<string> obstructionReported = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.Ordinal);
        // The loop runs only while time remains and at least one conveyor exists. A program
        // without conveyors skips sub-stepping entirely.
        while (elapsed.contents < program.PeriodNs && conveyors.TailOrNull != null)
        {
            iterations = iterations + 1;
            demand(iterations <= 10000, "Internal transport step resource budget exceeded");
            // The first conveyor's InternalStepNs sets the sub-step length, and the last sub-step
            // is shortened to end exactly at PeriodNs. For example, PeriodNs 2.5 ms with a 1 ms
            // step gives sub-steps of 1, 1 and 0.5 ms.
            long internalDelta = Math.Min(conveyors.Head.InternalStepNs, program.PeriodNs - elapsed.contents);
            demand(internalDelta > 0L && internalDelta <= 1000000L, "Invalid internal transport step");
            UpdateGates(image, conveyors, pmap, events, origins, obstructionReported, products, gates, lastObstructed, elapsed.contents);
            double dt = internalDelta / 1e9;
            FSharpList<Body> candidates = ListModule.Choose<global::System.Tuple<string, PlantProductState>, Body>(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, PlantProductState>, FSharpOption<Body>>.FromConverter((global::System.Tuple<string, PlantProductState> entry) =>
            {
                PlantProductState product = entry.Item2;
                FSharpOption<global::System.Tuple<string, double>> located = world(origins, product);
                // Products that `world` cannot place on a chain take no part in this sub-step.
                if (located == null) { return null; }
                string chain = located.Value.Item1;
                double old = located.Value.Item2;
                // Midpoint sampling: with a 10 ms period, elapsed 2 ms and a 1 ms delta, the ratio
                // is 0.25, so each surface speed sits a quarter of the way from its old joint
                // velocity to its new one.
                double ratio = (elapsed.contents + 0.5 * internalDelta) / program.PeriodNs;
                FSharpList<global::System.Tuple<double, double>> surfaces = ListModule.Choose<PlantConveyor, global::System.Tuple<double, double>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantConveyor, FSharpOption<global::System.Tuple<double, double>>>.FromConverter((PlantConveyor surface) =>
                {
                    global::System.Tuple<string, double> surfaceOrigin = origins[surface.Id];
                    // Overlap is the length shared by the product's old extent, from rear to
                    // front, and this conveyor's extent on the same chain. A conveyor on another
                    // chain, or one with no overlap, contributes no surface.
                    double overlap = string.Equals(surfaceOrigin.Item1, chain, StringComparison.Ordinal) ? Math.Max(0d, Math.Min(old, surfaceOrigin.Item2 + surface.Length) - Math.Max(old - product.Length, surfaceOrigin.Item2)) : 0d;
                    if (overlap <= 0d) { return null; }
                    double speed = oldJoints[surface.AxisId].Velocity + (newJoints[surface.AxisId].Velocity - oldJoints[surface.AxisId].Velocity) * ratio;
                    // The friction acceleration is scaled by the fraction of the product resting
                    // on this surface. A product half on each of two equal-friction belts gets
                    // half the acceleration from each.
                    return FSharpOption<global::System.Tuple<double, double>>.Some(Tuple.Create<double, double>(surface.Friction * 9.80665 * overlap / product.Length, speed));
                }), conveyors);
                global::System.Tuple<double, double> integrated = traction(surfaces, dt, old, product.Velocity);
                return FSharpOption<Body>.Some(new Body(product, chain, old, integrated.Item1, integrated.Item2));
            }), MapModule.ToList<string, PlantProductState>(products.contents));
            List<Barrier> barriers = new List<Barrier>();
            foreach (PlantConveyor c in conveyors)
            {
                global::System.Tuple<string, double> origin = origins[c.Id];
                double boundary = origin.Item2 + c.Length;
                // Every gate that is not clear becomes a barrier at its conveyor's end in chain
                // coordinates. The final blocked check reads the barriers from the last sub-step.
                if (!gates.contents[c.Id]) { barriers.Add(new Barrier(origin.Item1, boundary, c.Id)); }
            }
            lastBarriers.contents = SeqModule.ToList<Barrier>(barriers);
            FSharpList<Body> solved = solveContacts(candidates, lastBarriers.contents, contacts, events, elapsed.contents + internalDelta);
            foreach (Body p in solved)
            {
                PlantConveyor c = byId[p.productState.ConveyorId.Value];
                FSharpOption<string> current = FSharpOption<string>.Some(c.Id);
                double local = p.candidatePosition - origins[c.Id].Item2;
                bool onConveyor = true;
                // Transfers repeat while the product's rear is at or beyond the current conveyor's
                // end, so one sub-step can carry a product across several short conveyors. For
                // example, on a conveyor of length 2, a product of length 0.3 at local 2.35 has
                // its rear at 2.05, so it moves on to local 0.35 on the next conveyor.
                while (onConveyor && local - p.productState.Length >= c.Length - 1E-12)
                {
                    int k = counts[c.Id];
                    // Each transfer or exit increments the conveyor's exit count, and the count
                    // must not wrap.
                    demand(k < int.MaxValue, "Conveyor exit counter exhausted");
                    counts = counts.Add(c.Id, k + 1);
                    events.Add(new PlantFeatureEvent(elapsed.contents + internalDelta, c.NextConveyor != null ? "PRODUCT_TRANSFERRED" : "PRODUCT_EXITED", c.Id));
                    FSharpOption<string> nextConveyor = c.NextConveyor;
                    if (nextConveyor != null)
                    {
                        string nextId = nextConveyor.Value;
                        local = local - c.Length;
                        c = byId[nextId];
                        current = FSharpOption<string>.Some(nextId);
                    }
                    else
                    {
                        // At the chain's end the product loses its conveyor, and `local` stays
                        // relative to the last conveyor.
                        current = null;
                        onConveyor = false;
                    }
                }
                products.contents = products.contents.Add(p.productState.Id, new Melronor.Ir.PlantProductState(p.productState.Id, current, local, p.speedValue, p.productState.Length, p.productState.Mass));
                foreach (PlantConveyor cs in conveyors)
                {
                    global::System.Tuple<string, double> csOrigin = origins[cs.Id];
                    double origin = csOrigin.Item2;
                    if (string.Equals(csOrigin.Item1, p.chainKey, StringComparison.Ordinal))
                    {
                        foreach (PlantPhotoeye eye in cs.Photoeyes)
                        {
                            FSharpList<global::System.Tuple<double, string>> crossings = FSharpList<global::System.Tuple<double, string>>.Cons(Tuple.Create<double, string>(origin + eye.Position, "PHOTOEYE_ENTER"), FSharpList<global::System.Tuple<double, string>>.Cons(Tuple.Create<double, string>(origin + eye.Position + p.productState.Length, "PHOTOEYE_EXIT"), FSharpList<global::System.Tuple<double, string>>.Empty));
                            foreach (global::System.Tuple<double, string> crossing in crossings)
                            {
                                double boundary = crossing.Item1; string kind = crossing.Item2;
                                // Photoeye events fire only for forward motion, when the front or
                                // rear passes the eye inside this sub-step. The front crossing the
                                // eye position is ENTER, and the front passing eye position plus
                                // product length (the rear clearing the eye) is EXIT; each time is
                                // interpolated linearly within the sub-step.
                                if (p.oldPosition < boundary && p.candidatePosition >= boundary && p.candidatePosition > p.oldPosition)
                                {
                                    double q = (boundary - p.oldPosition) / (p.candidatePosition - p.oldPosition);
                                    long time = elapsed.contents + unchecked((long)Math.Round(q * internalDelta));
                                    events.Add(new PlantFeatureEvent(time, kind, eye.Id));
                                }
                            }
                        }
                    }
                }
            }
            elapsed.contents = elapsed.contents + internalDelta;
        }
        // A last gate evaluation at the period end fixes the gates and obstruction set that are
        // reported.
        UpdateGates(image, conveyors, pmap, events, origins, obstructionReported, products, gates, lastObstructed, program.PeriodNs);
        FSharpMap<string, bool> blocked = MapModule.OfList<string, bool>(ListModule.Map<PlantConveyor, global::System.Tuple<string, bool>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantConveyor, global::System.Tuple<string, bool>>.FromConverter((PlantConveyor c) =>
        {
            // A conveyor is blocked when one of its products is at rest, within 1e-12, and either
            // sits within 1e-9 of a barrier on its chain or has a contact entry, or when the final
            // gate update found it obstructed.
            bool halted = MapModule.Exists<string, PlantProductState>(FuncConvert.FromFunc<string, PlantProductState, bool>((string key, PlantProductState p) =>
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(p.ConveyorId, FSharpOption<string>.Some(c.Id)) && p.Velocity <= 1E-12)
                {
                    FSharpOption<global::System.Tuple<string, double>> located = world(origins, p);
                    bool atBarrier = located != null && ListModule.Exists<Barrier>(global::Microsoft.FSharp.Core.FSharpFunc<Barrier, bool>.FromConverter((Barrier gate) => string.Equals(gate.chainKey, located.Value.Item1, StringComparison.Ordinal) && Math.Abs(located.Value.Item2 - gate.positionValue) <= 1E-09), lastBarriers.contents);
                    if (atBarrier) { return true; }
                    return SeqModule.Exists<PlantContactState>(global::Microsoft.FSharp.Core.FSharpFunc<PlantContactState, bool>.FromConverter((Melronor.Ir.PlantContactState contact) => string.Equals(contact.ProductId, p.Id, StringComparison.Ordinal)), contacts);
                }
                return false;
            }), products.contents);
            return Tuple.Create<string, bool>(c.Id, halted || lastObstructed.contents.Contains(c.Id));
        }), conveyors));
        // Events are deduplicated by value, then ordered by offset, subject Id and kind, so events
        // with the same offset come out in a fixed order.
        return result(program, new Melronor.Ir.PlantFeatureState(pneumaticStates, products.contents, counts, blocked, gates.contents, SeqModule.ToList<Melronor.Ir.PlantContactState>(contacts), previous.Frames, previous.Ik, previous.Sync, previous.FourBars), SeqModule.ToList<Melronor.Ir.PlantFeatureEvent>(SeqModule.SortBy<Melronor.Ir.PlantFeatureEvent, Tuple<long, string, string>>(global::Microsoft.FSharp.Core.FSharpFunc<PlantFeatureEvent, global::System.Tuple<long, string, string>>.FromConverter((PlantFeatureEvent e) => Tuple.Create<long, string, string>(e.OffsetNs, e.SubjectId, e.Kind)), SeqModule.Distinct<Melronor.Ir.PlantFeatureEvent>(events))));
    }

    /// <summary>
    /// One product's motion candidate for a sub-step: the product state, its chain, its old front
    /// position, the front position after traction, and the resulting speed. It is the unit passed
    /// to `solveContacts` and then used for transfers and photoeye crossings.
    /// </summary>
    [Serializable]
    internal sealed class Body : IEquatable<Body>, IComparable<Body>, IComparable
    {
        internal PlantProductState productState;
        internal string chainKey;
        internal double oldPosition;
        internal double candidatePosition;
        internal double speedValue;

        internal PlantProductState Product => productState;
        internal string Chain => chainKey;
        internal double Old => oldPosition;
        internal double Candidate => candidatePosition;
        internal double Speed => speedValue;

        internal Body(PlantProductState product, string chain, double old, double candidate, double speed)
        {
            productState = product;
            chainKey = chain;
            oldPosition = old;
            candidatePosition = candidate;
            speedValue = speed;
        }

        /// <summary>
        /// Orders bodies by product state, then by chain key in ordinal order, and only then by
        /// position through `compareBodyPositions`. A null comparand sorts first.
        /// </summary>
        public int CompareTo(Body obj)
        {
            if (obj == null) { return 1; }
            int byProduct = productState.CompareTo((object)obj.productState, LanguagePrimitives.GenericComparer);
            if (byProduct != 0) { return byProduct; }
            int byChain = string.CompareOrdinal(chainKey, obj.chainKey);
            if (byChain != 0) { return byChain; }
            return compareBodyPositions(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((Body)obj);

        /// <summary>
        /// Folds the five fields into one hash, starting from the speed and ending with the product
        /// state. It uses the same equality comparer for the doubles so that hashing stays
        /// consistent with the NaN-aware `BodyEquals`.
        /// </summary>
        public override int GetHashCode()
        {
            System.Collections.IEqualityComparer comp = LanguagePrimitives.GenericEqualityComparer;
            int hash = 0;
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, speedValue) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, candidatePosition) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, oldPosition) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((chainKey == null ? 0 : chainKey.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (productState.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public bool Equals(Body obj) => obj != null && BodyEquals(this, obj, null);

        public override bool Equals(object obj) => obj is Body other && Equals(other);
    }

    /// <summary>
    /// A closed gate seen by contact solving: the chain it belongs to, its chain coordinate (the
    /// conveyor's end), and the conveyor that owns it.
    /// </summary>
    [Serializable]
    internal sealed class Barrier : IEquatable<Barrier>, IComparable<Barrier>, IComparable
    {
        internal string chainKey;
        internal double positionValue;
        internal string conveyorKey;

        internal string Chain => chainKey;
        internal double Position => positionValue;
        internal string ConveyorId => conveyorKey;

        internal Barrier(string chain, double position, string conveyorId)
        {
            chainKey = chain;
            positionValue = position;
            conveyorKey = conveyorId;
        }

        /// <summary>
        /// Orders barriers by chain in ordinal order, then by position, then by conveyor Id.
        /// Positions that are not ordered by plain comparison, such as NaN, fall back to the F#
        /// generic comparer.
        /// </summary>
        public int CompareTo(Barrier obj)
        {
            if (obj == null) { return 1; }
            int byChain = string.CompareOrdinal(chainKey, obj.chainKey);
            if (byChain != 0) { return byChain; }
            double d = positionValue;
            double e = obj.positionValue;
            int byPosition = d < e ? -1 : d > e ? 1 : d == e ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(LanguagePrimitives.GenericComparer, d, e);
            if (byPosition != 0) { return byPosition; }
            return string.CompareOrdinal(conveyorKey, obj.conveyorKey);
        }

        public int CompareTo(object obj) => CompareTo((Barrier)obj);

        public override int GetHashCode()
        {
            System.Collections.IEqualityComparer comp = LanguagePrimitives.GenericEqualityComparer;
            int hash = 0;
            hash = -1640531527 + ((conveyorKey == null ? 0 : conveyorKey.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, positionValue) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((chainKey == null ? 0 : chainKey.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Field equality, with NaN positions counted as equal, so that equality agrees with the
        /// hash and with `CompareTo`.
        /// </summary>
        public bool Equals(Barrier obj)
        {
            if (obj == null) { return false; }
            if (!string.Equals(chainKey, obj.chainKey, StringComparison.Ordinal)) { return false; }
            double a = positionValue;
            double b = obj.positionValue;
            if (!(a == b || (double.IsNaN(a) && double.IsNaN(b)))) { return false; }
            return string.Equals(conveyorKey, obj.conveyorKey, StringComparison.Ordinal);
        }

        public override bool Equals(object obj) => obj is Barrier other && Equals(other);
    }
}
