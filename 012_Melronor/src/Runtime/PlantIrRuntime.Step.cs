using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class PlantIrRuntime
  {
    /// <summary>
    /// Position on a constant-acceleration segment at t seconds after its start.
    /// </summary>
    internal static double positionAt(PlantMotionSegment segment, double t) => segment.Position + segment.Velocity * t + 0.5 * segment.Acceleration * t * t;

    /// <summary>
    /// Writes an axis role's value under its port's channel; a role the axis does not bind is
    /// left out.
    /// </summary>
    internal static void writeAxisRole(FSharpMap<string, PlantPort> ports, FSharpRef<FSharpMap<string, PlantValue>> target, PlantAxis axis, string role, PlantValue value)
    {
      var portId = MapModule.TryFind(role, axis.Ports);
      if (portId != null)
      {
        target.contents = target.contents.Add(ports[portId.Value].Channel, value);
      }
    }

    /// <summary>
    /// Reads the controller's value for an axis role from the output image.
    /// </summary>
    internal static PlantValue readAxisRole(FSharpMap<string, PlantPort> ports, PlantOutputImage image, PlantAxis axis, string role)
    {
      var portId = MapModule.TryFind(role, axis.Ports);
      if (portId == null)
      {
        return invalid<PlantValue>("Axis role not bound: " + axis.Id + "." + role);
      }

      return image.Values[ports[portId.Value].Channel];
    }

    /// <summary>
    /// The servo target in the axis' unit, converted from the targetPosition port's unit.
    /// </summary>
    internal static double readAxisTarget(FSharpMap<string, PlantPort> ports, PlantOutputImage image, PlantAxis axis, Unit unitVar)
    {
      var port = ports[axis.Ports["targetPosition"]];
      if (readAxisRole(ports, image, axis, "targetPosition") is PlantValue.PlantFloat32 value)
      {
        return (double)value.Item * unitScale(port.Unit, axis.Unit);
      }

      return invalid<double>("Float32 role required: targetPosition");
    }

    /// <summary>
    /// Stops the motion at the axis' declared minimum or maximum when the scan's motion reaches
    /// it: the segments end at the first crossing and the axis holds at the bound for the rest of
    /// the scan. Returns position, velocity, the crossing time (when a limit was hit) and the
    /// segments.
    /// </summary>
    internal static Tuple<double, double, FSharpOption<double>, FSharpList<PlantMotionSegment>> applyLimits(PlantAxis axis, double duration, double position, double velocity, FSharpList<PlantMotionSegment> segments)
    {
      var bounds = new List<Tuple<double, double>>();
      if (axis.Maximum != null)
      {
        bounds.Add(new Tuple<double, double>(axis.Maximum.Value, 1.0));
      }

      if (axis.Minimum != null)
      {
        bounds.Add(new Tuple<double, double>(axis.Minimum.Value, -1.0));
      }

      foreach (var limit in bounds)
      {
        var bound = limit.Item1;
        var outward = limit.Item2;
        if (HasReachedBound(position, velocity, segments, 1e-12, axis.Parameters.StoppedSpeed, bound, outward))
        {
          // The first time the path meets the bound; sitting on it already gives 0.
          var crossings = new List<Tuple<double, double>>();
          foreach (var segment in segments)
          {
            foreach (var t in rootsAt(segment, bound))
            {
              crossings.Add(new Tuple<double, double>(segment.OffsetSeconds + t, bound));
            }
          }

          var sorted = ListModule.Sort(ListModule.Map<Tuple<double, double>, double>(FirstItemSelector.Instance, SeqModule.ToList(crossings)));
          var hit = sorted.IsEmpty ? 0.0 : sorted.Head;
          var kept = new List<PlantMotionSegment>();
          foreach (var segment in segments)
          {
            if (segment.OffsetSeconds < hit)
            {
              kept.Add(new PlantMotionSegment(segment.OffsetSeconds, Math.Min(segment.DurationSeconds, hit - segment.OffsetSeconds), segment.Position, segment.Velocity, segment.Acceleration));
            }
          }

          kept.Add(new PlantMotionSegment(hit, duration - hit, bound, 0.0, 0.0));
          return new Tuple<double, double, FSharpOption<double>, FSharpList<PlantMotionSegment>>(bound, 0.0, FSharpOption<double>.Some(hit), SeqModule.ToList(kept));
        }
      }

      return new Tuple<double, double, FSharpOption<double>, FSharpList<PlantMotionSegment>>(position, velocity, null, segments);
    }

    public partial class PlantMachine
    {
      /// <summary>
      /// Advances the plant by one scan period under the controller's output image: axes (with
      /// their per-axis disturbances), coupled joints, window sensors (edge events at their
      /// crossing times), transport features, then the sensor image the controller reads next.
      /// </summary>
      public PlantSnapshot Step(PlantOutputImage image, FSharpMap<string, FSharpList<PlantDisturbance>> disturbances)
      {
        lock (this.gate)
        {
          var old = this.snapshot;
          demand(string.Equals(image.RunId, this.runId) && string.Equals(image.PlantIrSha256, this.program.IrSha256), "Output image identity mismatch");
          demand(image.Scan == old.StateScan, "Output image scan out of order");
          // The image holds exactly the actuator channels, each typed as its port declares.
          var channels = new FSharpSet<string>(ListModule.Map(TupleKeySelector.Instance, MapModule.ToList(image.Values)));
          demand(channels.Equals(this.actuatorChannels), "Output image channels differ from the actuator ports");
          foreach (var port in this.actuatorPorts)
          {
            validateValue(port, image.Values[port.Channel]);
          }

          var pneumatics = this.program.Features != null ? this.program.Features.Value.Pneumatics : FSharpList<PlantPneumatic>.Empty;
          foreach (var entry in MapModule.ToList(disturbances))
          {
            var axisOpt = MapModule.TryFind(entry.Item1, this.axesById);
            if (axisOpt != null)
            {
              // Ack and homing faults exist only on servo drives.
              demand(axisOpt.Value.Drive.Equals(PlantDriveKind.ServoPosition1D, LanguagePrimitives.GenericEqualityComparer) || !ListModule.Exists(IsAckOrHomingFault.Instance, entry.Item2), "Disturbance not supported by drive: " + entry.Item1);
            }
            else
            {
              demand(ListModule.Exists(new PneumaticIdMatcher(entry.Item1), pneumatics), "Disturbance for an unknown axis: " + entry.Item1);
            }
          }

          var nextScan = old.StateScan + 1L;
          var pending = new List<PendingEvent>();
          var axes = MapModule.Filter(new AxisIdMissing(this), old.Axes);
          var segmentsByJoint = new FSharpRef<FSharpMap<string, FSharpList<PlantMotionSegment>>>(MapModule.Empty<string, FSharpList<PlantMotionSegment>>());
          foreach (var axis in this.program.Axes)
          {
            var found = MapModule.TryFind(axis.Id, disturbances);
            var advanced = advanceAxis(this.ports, image, axis, old.Axes[axis.Id], found != null ? found.Value : FSharpList<PlantDisturbance>.Empty, this.duration);
            axes = axes.Add(axis.Id, advanced.Item1);
            segmentsByJoint.contents = segmentsByJoint.contents.Add(axis.Id, advanced.Item2);
            pending.AddRange(advanced.Item3);
          }

          // A coupled joint moves along its source joint's segments under the same affine map.
          foreach (var coupling in this.program.Couplings)
          {
            var source = MapModule.TryFind(coupling.SourceJoint, segmentsByJoint.contents);
            if (source != null)
            {
              var coupled = ListModule.Map(new CouplingTransform(coupling), source.Value);
              demand(ListModule.ForAll(IsFiniteSegment.Instance, coupled), "Nonfinite coupled joint " + coupling.Id);
              segmentsByJoint.contents = segmentsByJoint.contents.Add(coupling.Id, coupled);
            }
          }

          var joints = getJoints(this.program, axes);
          var sensors = getSensors(this.program, joints);

          // Window edges inside the scan, at the times the joint path meets a window bound. The
          // state after each crossing is read halfway to the next one.
          foreach (var sensor in ListModule.Filter(new SensorJointTracked(segmentsByJoint), this.program.Sensors))
          {
            var segments = segmentsByJoint.contents[sensor.Joint];
            var times = new List<double>();
            foreach (var segment in segments)
            {
              foreach (var t in rootsAt(segment, sensor.Minimum))
              {
                times.Add(segment.OffsetSeconds + t);
              }

              foreach (var t in rootsAt(segment, sensor.Maximum))
              {
                times.Add(segment.OffsetSeconds + t);
              }
            }

            var ordered = SeqModule.ToList(ListModule.Sort(ListModule.Distinct(SeqModule.ToList(times))));
            var active = MapModule.TryFind(sensor.Id, old.Sensors);
            var before = active != null && active.Value;
            var list = SeqModule.ToArray(ordered);
            for (var i = 0; i < list.Length; i++)
            {
              var next = i + 1 < list.Length ? list[i + 1] : this.duration;
              var after = IsSensorActiveAt(sensor, segments, (list[i] + next) / 2.0);
              if (after != before)
              {
                pending.Add(new PendingEvent(list[i], after ? "SENSOR_WINDOW_ENTER" : "SENSOR_WINDOW_EXIT", sensor.Id));
                before = after;
              }
            }
          }

          var scheduled = ListModule.Map(new PendingEventScheduler(this), SeqModule.ToList(pending));
          FSharpOption<PlantFeatureState> features = null;
          var sensorOutputs = getSensorOutputs(this.program, this.ports, axes, sensors, disturbances);
          if (old.Features != null)
          {
            var transport = PlantTransportRuntime.step(this.program, old.Features.Value, image, old.Joints, joints, disturbances);
            features = FSharpOption<PlantFeatureState>.Some(transport.State);
            axes = mergeMaps(axes, transport.AxisStates);
            joints = mergeMaps(joints, transport.Joints);
            sensors = mergeMaps(sensors, transport.Sensors);
            sensorOutputs = mergeMaps(sensorOutputs, transport.Outputs);
            foreach (var e in transport.Events)
            {
              scheduled = FSharpList<Tuple<long, string, string>>.Cons(new Tuple<long, string, string>(e.OffsetNs, e.Kind, e.SubjectId), scheduled);
            }
          }

          // A window edge stamped at the end of the last scan is not repeated at offset 0.
          var previousBoundaryCrossings = new FSharpSet<Tuple<string, string>>(ListModule.Map(EventKindSubjectPairer.Instance, ListModule.Filter(new IsPeriodWindowEvent(this), old.Events)));
          var ordered2 = ListModule.Sort(ListModule.Filter(new IsNewBoundaryCrossing(previousBoundaryCrossings), scheduled));
          var events = ListModule.MapIndexed(new PlantEventBuilder(this, nextScan), ordered2);
          var watermark = old.EventWatermark + (long)events.Length;
          demand(watermark <= (long)this.EventJournalCapacity, "Plant event journal capacity exhausted");
          this.journalReversed = ListModule.Fold(JournalPrepender.Instance, this.journalReversed, events);
          this.snapshot = new PlantSnapshot(old.Schema, this.runId, this.program.IrSha256, this.program.InstanceId, nextScan, nextScan * this.program.PeriodNs, old.Sequence + 1L, FSharpOption<long>.Some(image.Scan), image.Values, axes, joints, sensors, features, sensorOutputs, events, watermark);
          return this.snapshot;
        }
      }
    }
  }
}
