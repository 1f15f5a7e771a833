/*
 * Advances a simulated plant by one scan. Each axis reads its command roles from an output image
 * and updates its drive state. Its motion is integrated into a list of constant-acceleration
 * segments, and joints, window sensors, sensor outputs and timed pending events are derived from
 * the result. advanceAxis chooses between servoMotion, velocityMotion and a jammed hold, then
 * passes the segments to applyLimits; getJoints feeds getSensors, which feeds getSensorOutputs.
 * PlantMachine holds the program, port and axis lookups, the latest snapshot and a newest-first
 * event journal, and the small FSharpFunc classes act as closures for the F# list, map and set
 * functions. Any broken rule is raised as an InvalidOperationException through invalid or demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PrintfModule = Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Melronor.Runtime
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class PlantIrRuntime
  {
    /// <summary>
    /// Always throws, with the message prefixed by "PLANT_IR_RUNTIME_INVALID: ". The generic return
    /// type lets a call stand wherever a value of any type is expected, for example as the result
    /// of unitScale.
    /// </summary>
    internal static T invalid<T>(string message) => throw new InvalidOperationException("PLANT_IR_RUNTIME_INVALID: " + message);

    /// <summary>
    /// Throws through invalid when the condition is false and otherwise does nothing; every check
    /// in this module goes through it.
    /// </summary>
    internal static void demand(bool condition, string message) { if (!condition) { invalid<Unit>(message); } }

    /// <summary>
    /// False for NaN and for both infinities, true for every other double.
    /// </summary>
    internal static bool finite(double value) => double.IsFinite(value);

    /// <summary>
    /// Returns the factor that converts a value in source units into target units. Equal units give
    /// 1.0, and only the Metre/Millimetre and Radian/Degree pairs convert. Any other mismatch
    /// throws. Example: 2.5 Metre to Millimetre is 2.5 × 1000 = 2500.
    /// </summary>
    internal static double unitScale(PlantUnit source, PlantUnit target)
    {
      // Uses F# structural equality on the union, so equal units take the 1.0 branch before any
      // tag is inspected.
      if (!source.Equals(target, LanguagePrimitives.GenericEqualityComparer))
      {
          switch (source.Tag)
          {
            case PlantUnit.Tags.Metre:
              if (target.Tag == PlantUnit.Tags.Millimetre)
              {
                return 1000.0;
              }

              break;
            case PlantUnit.Tags.Millimetre:
              if (target.Tag == PlantUnit.Tags.Metre)
              {
                return 0.001;
              }

              break;
            case PlantUnit.Tags.Radian:
              if (target.Tag == PlantUnit.Tags.Degree)
              {
                // 1 radian converts to about 57.2958 degrees.
                return 180.0 / 3.141592653589793;
              }

              break;
            case PlantUnit.Tags.Degree:
              if (target.Tag == PlantUnit.Tags.Radian)
              {
                return 3.141592653589793 / 180.0;
              }

              break;
          }

          // Reached for every pair of distinct units that is not listed above, for example Metre
          // to Degree, so mixed dimensions are never scaled silently.
          return invalid<double>("Incompatible physical unit conversion");
      }
      else
      {
        return 1.0;
      }
    }

    /// <summary>
    /// Narrows a sensor reading to float32. It is checked twice because a finite double such as
    /// 1e39 becomes infinity when cast to float, and only the second demand catches that.
    /// </summary>
    internal static PlantValue float32(double value)
    {
      demand(double.IsFinite(value), "Nonfinite sensor result");
      var converted = (float)value;
      demand(float.IsFinite(converted), "Sensor result exceeds float32 range");
      return PlantValue.NewPlantFloat32(converted);
    }

    /// <summary>
    /// Checks that an actuator value's union case matches the port's declared type, and that a
    /// Float32 value is also finite. Any mismatch, including a port type outside the three listed
    /// tags, throws with the port channel in the message.
    /// </summary>
    internal static void validateValue(PlantPort port, PlantValue value)
    {
      switch (port.ValueType.Tag)
      {
        case PlantPortType.Tags.PlantBoolType:
          if (value is PlantValue.PlantBool)
          {
            return;
          }

          break;
        case PlantPortType.Tags.PlantInt32Type:
          if (value is PlantValue.PlantInt32)
          {
            return;
          }

          break;
        case PlantPortType.Tags.PlantFloat32Type:
          if (value is PlantValue.PlantFloat32 floatValue && float.IsFinite(floatValue.Item))
          {
            return;
          }

          break;
      }

      invalid<Unit>("Wrong or nonfinite typed actuator value: " + port.Channel);
    }

    /// <summary>
    /// Returns the sorted, distinct local times at which the segment's position p0 + v·t + ½·a·t²
    /// equals the given position. Only times inside the segment are kept, clamped to [0, duration].
    /// Example: p0 = 0, v = 0, a = 2, position = 1 gives coefficients 1, 0, −1, discriminant 4 and
    /// q = −1, so the candidates are −1 and 1, and only 1 survives the filter if the segment lasts
    /// at least 1 s.
    /// </summary>
    internal static FSharpList<double> rootsAt(PlantMotionSegment segment, double position)
    {
      var a = 0.5 * segment.Acceleration;
      var b = segment.Velocity;
      var c = segment.Position - position;
      FSharpList<double> candidates;
      if (a == 0.0)
      {
        // With no acceleration the equation is linear: v·t + c = 0 gives t = −c/v. Zero velocity
        // yields no root, even when the segment already sits at the position.
        candidates = b == 0.0 ? FSharpList<double>.Empty : FSharpList<double>.Cons(-c / b, FSharpList<double>.Empty);
      }
      else
      {
        var discriminant = b * b - 4.0 * a * c;
        // Very large coefficients can overflow b² − 4ac to infinity, which is rejected here rather
        // than passed to Math.Sqrt.
        demand(double.IsFinite(discriminant), "Motion event exceeded numerical range");
        if (discriminant < 0.0)
        {
          candidates = FSharpList<double>.Empty;
        }
        else
        {
          var root = Math.Sqrt(discriminant);
          // Choosing the sign of the square root to match b keeps b + √D free of cancellation. The
          // two roots are then q/a and c/q, which stays accurate even when the roots differ
          // greatly in size.
          var q = -0.5 * (b + (b < 0.0 ? -root : root));
          // q is zero only when b and the discriminant are both zero, which leaves a single double
          // root at −b/(2a).
          candidates = q == 0.0 ? FSharpList<double>.Cons(-b / (2.0 * a), FSharpList<double>.Empty) : FSharpList<double>.Cons(q / a, FSharpList<double>.Cons(c / q, FSharpList<double>.Empty));
        }
      }

      // The order is filter, then clamp, then distinct, then sort. Clamping can turn near-boundary
      // roots such as −1e-13 and 0 into the same value, so duplicates are removed after clamping.
      return ListModule.Sort(ListModule.Distinct(ListModule.Map<double, double>(new ClampToSegment(segment), ListModule.Filter<double>(new SegmentContainsTime(segment), candidates))));
    }

    /// <summary>
    /// Records a segment from the current offset, position and velocity, then advances them with
    /// constant-acceleration kinematics. The segment is added before the state changes, so it holds
    /// the values at its own start. A non-positive or nonfinite time throws, so velocityMotion's
    /// loop cannot spin without progress.
    /// </summary>
    internal static void AppendVelocitySegment(double duration, List<PlantMotionSegment> segments, FSharpRef<double> q, FSharpRef<double> v, FSharpRef<double> remaining, FSharpRef<double> offset, double time, double acceleration)
    {
      demand(time > 0.0 && double.IsFinite(time) && double.IsFinite(acceleration), "Velocity integration failed to make progress");
      segments.Add(new PlantMotionSegment(offset.contents, time, q.contents, v.contents, acceleration));
      q.contents = q.contents + (v.contents * time) + (0.5 * acceleration * time * time);
      v.contents = v.contents + (acceleration * time);
      offset.contents = offset.contents + time;
      // Remaining time is recomputed from the fixed duration rather than decremented, and floored
      // at zero, so rounding cannot leave a tiny negative remainder that keeps the loop alive.
      remaining.contents = Math.Max(0.0, duration - offset.contents);
    }

    /// <summary>
    /// Ramps velocity toward desired over duration and returns the final position, final velocity
    /// and the motion segments. Slowing down or reversing uses deceleration, and speeding up uses
    /// acceleration. A reversal first brakes to zero and then ramps to the new sign. Example: v =
    /// 1, desired = −1, acceleration 2, deceleration 4, duration 1 gives 0.25 s braking at −4, then
    /// 0.5 s at −2 reaching −1, then 0.25 s at constant −1.
    /// </summary>
    internal static Tuple<double, double, FSharpList<PlantMotionSegment>> velocityMotion(double position, double velocity, double duration, double desired, double acceleration, double deceleration)
    {
      var pieces = new List<PlantMotionSegment>();
      var q = new FSharpRef<double>(position);
      var v = new FSharpRef<double>(velocity);
      var remaining = new FSharpRef<double>(duration);
      var offset = new FSharpRef<double>(0.0);
      var guard = 0;
      // A non-positive duration skips the loop and returns the start state with no segments.
      while (remaining.contents > 0.0)
      {
        guard = guard + 1;
        // A normal call needs at most three segments (brake, ramp, cruise); the budget of eight
        // turns a non-converging loop into an exception.
        demand(guard <= 8, "Velocity integration exhausted its event budget");
        // Only strictly opposite signs count as a reversal; standing still (v = 0) ramps straight
        // to desired.
        var reversal = v.contents * desired < 0.0;
        var target = reversal ? 0.0 : desired;
        // Example: v = 3, desired = 1 uses deceleration because |1| < |3|; v = 1, desired = 3 uses
        // acceleration.
        var rate = reversal || Math.Abs(target) < Math.Abs(v.contents) ? deceleration : acceleration;
        if (target == v.contents)
        {
          AppendVelocitySegment(duration, pieces, q, v, remaining, offset, remaining.contents, 0.0);
        }
        else
        {
          var stopTime = Math.Abs(target - v.contents) / rate;
          // The ramp cannot finish within the remaining time, so it runs for all of that time and
          // ends the loop.
          if (stopTime >= remaining.contents)
          {
            AppendVelocitySegment(duration, pieces, q, v, remaining, offset, remaining.contents, Math.Sign(target - v.contents) * rate);
            // If the ramp happened to end within a relative 1e-13 of the target, velocity is set
            // to the exact target so the next scan takes the constant-velocity branch.
            if (Math.Abs(v.contents - target) <= 1e-13 * Math.Max(1.0, Math.Abs(target)))
            {
              v.contents = target;
            }
          }
          else
          {
            AppendVelocitySegment(duration, pieces, q, v, remaining, offset, stopTime, Math.Sign(target - v.contents) * rate);
            // Replaces v + a·t, which carries rounding error, with the exact target so the next
            // iteration sees target == v.
            v.contents = target;
          }
        }
      }

      demand(double.IsFinite(q.contents) && double.IsFinite(v.contents), "Velocity motion exceeded finite state range");
      return new Tuple<double, double, FSharpList<PlantMotionSegment>>(q.contents, v.contents, SeqModule.ToList(pieces));
    }

    /// <summary>
    /// Same kinematic step as AppendVelocitySegment, but its error message names the servo
    /// integrator.
    /// </summary>
    internal static void AppendServoSegment(double duration, List<PlantMotionSegment> segments, FSharpRef<double> q, FSharpRef<double> v, FSharpRef<double> remaining, FSharpRef<double> offset, double time, double acceleration)
    {
      demand(time > 0.0 && double.IsFinite(time) && double.IsFinite(acceleration), "Servo integration failed to make progress");
      segments.Add(new PlantMotionSegment(offset.contents, time, q.contents, v.contents, acceleration));
      q.contents = q.contents + (v.contents * time) + (0.5 * acceleration * time * time);
      v.contents = v.contents + (acceleration * time);
      offset.contents = offset.contents + time;
      remaining.contents = Math.Max(0.0, duration - offset.contents);
    }

    /// <summary>
    /// Moves toward a target position and returns the final position, final velocity, whether the
    /// move is still active, the local time it settled (if it did) and the segments. Each pass of
    /// the loop picks one phase: settle, brake if moving away, decelerate into the target, cruise
    /// at HighSpeed, or accelerate. It then appends one segment and re-evaluates. Braking and
    /// deceleration phases continue at once to the next decision.
    /// </summary>
    internal static Tuple<double, double, bool, FSharpOption<double>, FSharpList<PlantMotionSegment>> servoMotion(double position, double velocity, double target, double duration, PlantMotionParameters parameters)
    {
      var pieces = new List<PlantMotionSegment>();
      var q = new FSharpRef<double>(position);
      var v = new FSharpRef<double>(velocity);
      var remaining = new FSharpRef<double>(duration);
      var offset = new FSharpRef<double>(0.0);
      var active = true;
      FSharpOption<double> immediate = null;
      var guard = 0;
      // Both epsilons are 1e-8 of the configured tolerances, floored at 1e-14. Example:
      // PositionTolerance 0.001 gives 1e-11.
      var positionEpsilon = Math.Max(1e-14, parameters.PositionTolerance * 1e-08);
      var velocityEpsilon = Math.Max(1e-14, parameters.StoppedSpeed * 1e-08);
      while (remaining.contents > 0.0 && active)
      {
        guard = guard + 1;
        demand(guard <= 32, "Servo integration exhausted its event budget");
        var distance = target - q.contents;
        // Settled: velocity is forced to zero, the loop stops, and the current local offset
        // becomes the completion time reported to advanceAxis.
        if (Math.Abs(distance) <= positionEpsilon && Math.Abs(v.contents) <= velocityEpsilon)
        {
          v.contents = 0.0;
          active = false;
          immediate = FSharpOption<double>.Some(offset.contents);
        }
        else
        {
          // When exactly on target but still moving, direction is set against the velocity so the
          // next branch brakes.
          var direction = distance == 0.0 ? -Math.Sign(v.contents) : Math.Sign(distance);
          var toward = direction * v.contents;
          // Moving away from the target: decelerate toward zero velocity, for at most the
          // remaining time.
          if (toward < -velocityEpsilon)
          {
            var stopTime = Math.Abs(v.contents) / parameters.Deceleration;
            var time = Math.Min(remaining.contents, stopTime);
            AppendServoSegment(duration, pieces, q, v, remaining, offset, time, direction * parameters.Deceleration);
            // The whole stop fit in the period, so velocity is set to exactly zero instead of
            // keeping a rounding residue.
            if (time >= stopTime)
            {
              v.contents = 0.0;
            }

            continue;
          }

          var positiveSpeed = Math.Max(0.0, toward);
          // Distance needed to stop from the current speed toward the target: v²/(2·deceleration).
          // Example: v = 2, deceleration 4 gives 0.5.
          var stoppingDistance = positiveSpeed * positiveSpeed / (2.0 * parameters.Deceleration);
          // Close enough that braking now ends at or just past the target. Any overshoot reverses
          // direction on the next pass and is handled there.
          if (Math.Abs(distance) <= stoppingDistance + positionEpsilon && positiveSpeed > velocityEpsilon)
          {
            var stopTime = positiveSpeed / parameters.Deceleration;
            var time = Math.Min(remaining.contents, stopTime);
            AppendServoSegment(duration, pieces, q, v, remaining, offset, time, -direction * parameters.Deceleration);
            if (time >= stopTime)
            {
              v.contents = 0.0;
            }

            continue;
          }

          // At cruise speed: hold velocity until the point where braking must start, which is the
          // distance beyond the stopping distance divided by speed.
          if (positiveSpeed >= parameters.HighSpeed - velocityEpsilon)
          {
            var time = (Math.Abs(distance) - stoppingDistance) / positiveSpeed;
            // The previous branch was skipped, so |distance| exceeds stoppingDistance plus the
            // epsilon and this time is positive unless rounding broke that order.
            demand(time > 0.0, "Servo cruise event was not ordered");
            AppendServoSegment(duration, pieces, q, v, remaining, offset, Math.Min(remaining.contents, time), 0.0);
          }
          else
          {
            // Solves for the switch time s at which to stop accelerating so that braking
            // afterwards ends exactly on target: v·s + ½a·s² + (v + a·s)²/(2d) = |distance|. This
            // expands to ½a(1 + a/d)s² + v(1 + a/d)s + v²/(2d) − |distance| = 0. Example: v = 0, a
            // = d = 2, distance 4 gives s = 8/√32 ≈ 1.414, reaching 2.83 m/s after 2 m and braking
            // over the other 2 m.
            var initialCoefficient = 0.5 * parameters.Acceleration * (1.0 + (parameters.Acceleration / parameters.Deceleration));
            var linearCoefficient = positiveSpeed * (1.0 + (parameters.Acceleration / parameters.Deceleration));
            var constant = stoppingDistance - Math.Abs(distance);
            var discriminant = linearCoefficient * linearCoefficient - 4.0 * initialCoefficient * constant;
            demand(double.IsFinite(discriminant) && discriminant >= 0.0, "Servo switching time exceeded numerical range");
            // The positive root is written as −2c/(b + √D), which avoids cancellation because b ≥
            // 0 and c < 0 here.
            var switchTime = -2.0 * constant / (linearCoefficient + Math.Sqrt(discriminant));
            // Acceleration stops at whichever comes first: the switch time, reaching HighSpeed, or
            // the end of the period.
            var accelerationLimitTime = (parameters.HighSpeed - positiveSpeed) / parameters.Acceleration;
            AppendServoSegment(duration, pieces, q, v, remaining, offset, Math.Min(remaining.contents, Math.Min(switchTime, accelerationLimitTime)), direction * parameters.Acceleration);
          }
        }
      }

      // Repeats the settle test after the loop, because a segment that arrives on target exactly
      // at the period end leaves no loop pass to detect it.
      if (active && Math.Abs(target - q.contents) <= positionEpsilon && Math.Abs(v.contents) <= velocityEpsilon)
      {
        v.contents = 0.0;
        active = false;
        immediate = FSharpOption<double>.Some(offset.contents);
      }

      // After settling early, a stationary segment fills the rest of the period, so the segments
      // always cover the full duration.
      if (remaining.contents > 0.0)
      {
        AppendServoSegment(duration, pieces, q, v, remaining, offset, remaining.contents, 0.0);
      }

      demand(double.IsFinite(q.contents) && double.IsFinite(v.contents), "Servo motion exceeded finite state range");
      return new Tuple<double, double, bool, FSharpOption<double>, FSharpList<PlantMotionSegment>>(q.contents, v.contents, active, immediate, SeqModule.ToList(pieces));
    }

    /// <summary>
    /// True when the motion passed the bound outward by more than positionEpsilon at any segment
    /// start, end or interior extremum. Otherwise it is true only if the final position is within
    /// positionEpsilon of the bound and the velocity points outward faster than velocityEpsilon.
    /// </summary>
    internal static bool HasReachedBound(double position, double velocity, FSharpList<PlantMotionSegment> segments, double positionEpsilon, double velocityEpsilon, double bound, double outward)
    {
      // Folding from negative infinity makes an empty segment list fall through to the final-state
      // test.
      double roots = ListModule.Fold<double, double>(MaxOperator.Instance, double.NegativeInfinity, ListModule.Collect<PlantMotionSegment, double>(new BoundCrossingTimes(bound, outward), segments));
      if (roots > positionEpsilon)
      {
        return true;
      }

      return Math.Abs(position - bound) <= positionEpsilon && velocity * outward > velocityEpsilon;
    }

    /// <summary>
    /// Builds joint states from all axes, each in its axis unit. Pneumatic features then add or
    /// replace entries in metres, reading the axis state named by the pneumatic's JointId.
    /// Couplings are applied last, in list order, so a coupling may take its source from a joint
    /// produced by an earlier coupling. A missing map key makes the F# map indexer throw.
    /// </summary>
    internal static FSharpMap<string, PlantJointState> getJoints(PlantProgram program, FSharpMap<string, PlantAxisState> axes)
    {
      var joints = MapModule.OfList(ListModule.Map<PlantAxis, Tuple<string, PlantJointState>>(new AxisToJointMapper(axes), program.Axes));
      FSharpList<PlantPneumatic> pneumatics;
      var matchValue = program.Features;
      // Features is an F# option, where null means None, so a program without features has no
      // pneumatic joints.
      if (matchValue != null)
      {
        pneumatics = matchValue.Value.Pneumatics;
      }
      else
      {
        pneumatics = FSharpList<PlantPneumatic>.Empty;
      }

      foreach (var current in pneumatics)
      {
        var source = axes[current.JointId];
        joints = joints.Add(current.JointId, new PlantJointState(source.Position, source.Velocity, PlantUnit.Metre));
      }

      foreach (var current in program.Couplings)
      {
        var value = joints[current.SourceJoint];
        // Example: gain 2, offset 0.1 and source position 0.3 give 0.7; velocity is scaled by the
        // gain only.
        var position = value.Position * current.Gain + current.Offset;
        var velocity = value.Velocity * current.Gain;
        demand(double.IsFinite(position) && double.IsFinite(velocity), "Nonfinite coupled joint " + current.Id);
        // Absent limits skip the check, and a 1e-12 slack keeps rounding at an exact limit from
        // faulting.
        demand(!(current.Minimum != null) || position >= current.Minimum.Value - 1e-12, "Coupled joint below declared limit: " + current.Id);
        demand(!(current.Maximum != null) || position <= current.Maximum.Value + 1e-12, "Coupled joint above declared limit: " + current.Id);
        joints = joints.Add(current.Id, new PlantJointState(position, velocity, current.Unit));
      }

      return joints;
    }

    /// <summary>
    /// Maps each window sensor id to whether its joint position lies in [Minimum, Maximum],
    /// inclusive. A NaN position reads false.
    /// </summary>
    internal static FSharpMap<string, bool> getSensors(PlantProgram program, FSharpMap<string, PlantJointState> joints)
    {
      return MapModule.OfList(ListModule.Map<PlantWindowSensor, Tuple<string, bool>>(new SensorWindowMapper(joints), program.Sensors));
    }

    /// <summary>
    /// Linear search of the F# list for value using structural equality. The empty list's
    /// TailOrNull is null, so the loop visits every element and stops there.
    /// </summary>
    internal static bool ContainsAckMissingFault<T>(PlantDisturbance value, T element, FSharpList<PlantDisturbance> faults)
    {
      while (faults.TailOrNull != null)
      {
        if (value.Equals(faults.HeadOrDefault, LanguagePrimitives.GenericEqualityComparer))
        {
          return true;
        }

        faults = faults.TailOrNull;
      }

      return false;
    }

    /// <summary>
    /// Same list search as ContainsAckMissingFault.
    /// </summary>
    internal static bool ContainsAckStuckOnFault<T>(PlantDisturbance value, T element, FSharpList<PlantDisturbance> faults)
    {
      while (faults.TailOrNull != null)
      {
        if (value.Equals(faults.HeadOrDefault, LanguagePrimitives.GenericEqualityComparer))
        {
          return true;
        }

        faults = faults.TailOrNull;
      }

      return false;
    }

    /// <summary>
    /// Builds the sensor output image keyed by port channel. Every axis gets ready, stopped and
    /// driveFault. Servo axes also get homed, moveAck, inPosition and actualPosition. Each window
    /// sensor with an output port then writes its state, and a later write to the same channel
    /// overwrites an earlier one.
    /// </summary>
    internal static FSharpMap<string, PlantValue> getSensorOutputs(PlantProgram program, FSharpMap<string, PlantPort> ports, FSharpMap<string, PlantAxisState> axes, FSharpMap<string, bool> sensors, FSharpMap<string, FSharpList<PlantDisturbance>> disturbances)
    {
      var target = new FSharpRef<FSharpMap<string, PlantValue>>(MapModule.Empty<string, PlantValue>());
      foreach (var axis in program.Axes)
      {
        var state = axes[axis.Id];
        var found = MapModule.TryFind(axis.Id, disturbances);
        var faults = found != null ? found.Value : FSharpList<PlantDisturbance>.Empty;
        writeAxisRole(ports, target, axis, "ready", PlantValue.NewPlantBool(state.Ready));
        // Stopped means |velocity| ≤ StoppedSpeed.
        writeAxisRole(ports, target, axis, "stopped", PlantValue.NewPlantBool(Math.Abs(state.Velocity) <= axis.Parameters.StoppedSpeed));
        writeAxisRole(ports, target, axis, "driveFault", PlantValue.NewPlantBool(state.Fault != null));
        if (axis.Drive.Equals(PlantDriveKind.ServoPosition1D, LanguagePrimitives.GenericEqualityComparer))
        {
          writeAxisRole(ports, target, axis, "homed", PlantValue.NewPlantBool(state.Homed));
          bool ack;
          // AckMissing is checked first, so if both disturbances are present the acknowledgement
          // reads false.
          if (ContainsAckMissingFault<PlantDisturbance>(PlantDisturbance.AckMissing, PlantDisturbance.AckMissing, faults))
          {
            ack = false;
          }
          else if (ContainsAckStuckOnFault<PlantDisturbance>(PlantDisturbance.AckStuckOn, PlantDisturbance.AckStuckOn, faults))
          {
            ack = true;
          }
          else
          {
            ack = state.Ack;
          }

          writeAxisRole(ports, target, axis, "moveAck", PlantValue.NewPlantBool(ack));
          // In position only when no move is active, the axis is not faulted, it is within
          // PositionTolerance of its target and its speed is at most StoppedSpeed.
          writeAxisRole(ports, target, axis, "inPosition", PlantValue.NewPlantBool(!state.Active && state.Fault == null && Math.Abs(state.Position - state.Target) <= axis.Parameters.PositionTolerance && Math.Abs(state.Velocity) <= axis.Parameters.StoppedSpeed));
          var port = ports[axis.Ports["actualPosition"]];
          // Converted into the port's unit and narrowed to float32. Example: 0.25 in Metre on a
          // Millimetre port becomes 250.
          writeAxisRole(ports, target, axis, "actualPosition", float32(state.Position * unitScale(axis.Unit, port.Unit)));
        }
      }

      foreach (var sensor in program.Sensors)
      {
        var outputPort = sensor.OutputPort;
        if (outputPort != null)
        {
          var portId = outputPort.Value;
          // The sensors map must come from getSensors for the same program, otherwise the indexer
          // throws.
          target.contents = target.contents.Add(ports[portId].Channel, PlantValue.NewPlantBool(sensors[sensor.Id]));
        }
      }

      return target.contents;
    }

    /// <summary>
    /// Reads an axis role from the output image and throws unless it holds a PlantBool.
    /// </summary>
    internal static bool ReadBooleanRole(FSharpMap<string, PlantPort> ports, PlantOutputImage image, PlantAxis axis, string role)
    {
      var value = readAxisRole(ports, image, axis, role);
      if (value is PlantValue.PlantBool boolValue)
      {
        return boolValue.Item;
      }

      return invalid<bool>("Boolean role required: " + role);
    }

    /// <summary>
    /// Reads an axis role from the output image and throws unless it holds a PlantInt32.
    /// </summary>
    internal static int ReadInt32Role(FSharpMap<string, PlantPort> ports, PlantOutputImage image, PlantAxis axis, string role)
    {
      var value = readAxisRole(ports, image, axis, role);
      if (value is PlantValue.PlantInt32 intValue)
      {
        return intValue.Item;
      }

      return invalid<int>("Int32 role required: " + role);
    }

    /// <summary>
    /// Same list search as ContainsAckMissingFault.
    /// </summary>
    internal static bool ContainsNotReadyFault<T>(PlantDisturbance value, T element, FSharpList<PlantDisturbance> faults)
    {
      while (faults.TailOrNull != null)
      {
        if (value.Equals(faults.HeadOrDefault, LanguagePrimitives.GenericEqualityComparer))
        {
          return true;
        }

        faults = faults.TailOrNull;
      }

      return false;
    }

    /// <summary>
    /// Same list search as ContainsAckMissingFault.
    /// </summary>
    internal static bool ContainsNotHomedFault<T>(PlantDisturbance value, T element, FSharpList<PlantDisturbance> faults)
    {
      while (faults.TailOrNull != null)
      {
        if (value.Equals(faults.HeadOrDefault, LanguagePrimitives.GenericEqualityComparer))
        {
          return true;
        }

        faults = faults.TailOrNull;
      }

      return false;
    }

    /// <summary>
    /// Same list search as ContainsAckMissingFault.
    /// </summary>
    internal static bool ContainsJammedFault<T>(PlantDisturbance value, T element, FSharpList<PlantDisturbance> faults)
    {
      while (faults.TailOrNull != null)
      {
        if (value.Equals(faults.HeadOrDefault, LanguagePrimitives.GenericEqualityComparer))
        {
          return true;
        }

        faults = faults.TailOrNull;
      }

      return false;
    }

    /// <summary>
    /// Advances one axis through one scan of length duration and returns the new state, the limited
    /// motion segments and the pending events. The steps are, in order: derive ready and homed from
    /// disturbances, process commands for the drive kind, record acknowledgement and fault changes,
    /// integrate motion, apply limits, then record a limit hit or a completed move. Events carry
    /// their local time in seconds: 0 for command effects, duration for ack changes, and the
    /// computed time for limits and completion.
    /// </summary>
    internal static Tuple<PlantAxisState, FSharpList<PlantMotionSegment>, FSharpList<PendingEvent>> advanceAxis(FSharpMap<string, PlantPort> ports, PlantOutputImage image, PlantAxis axis, PlantAxisState old, FSharpList<PlantDisturbance> faults, double duration)
    {
      var pending = new List<PendingEvent>();
      // An axis is ready unless a NotReady disturbance is present and homed unless NotHomed is
      // present. These are recomputed from scratch each scan, so removing the disturbance restores
      // the flag.
      var ready = !ContainsNotReadyFault<PlantDisturbance>(PlantDisturbance.NotReady, PlantDisturbance.NotReady, faults);
      var homed = !ContainsNotHomedFault<PlantDisturbance>(PlantDisturbance.NotHomed, PlantDisturbance.NotHomed, faults);
      if (ready != old.Ready)
      {
        pending.Add(new PendingEvent(0.0, ready ? "AXIS_READY_RECOVERED" : "AXIS_READY_LOST", axis.Id));
      }

      if (homed != old.Homed)
      {
        pending.Add(new PendingEvent(0.0, homed ? "AXIS_HOMED_RECOVERED" : "AXIS_HOMED_LOST", axis.Id));
      }

      // Only ready and homed change here; every other field carries over from the previous state.
      var state = new PlantAxisState(old.Position, old.Velocity, old.Target, old.Active, old.Ack, old.AckCountdown, old.AckReleaseCount, old.PreviousRequest, ready, homed, old.Fault);
      var velocity = 0.0;
      if (axis.Drive.Equals(PlantDriveKind.ServoPosition1D, LanguagePrimitives.GenericEqualityComparer))
      {
        var requested = ReadBooleanRole(ports, image, axis, "moveRequest");
        var stop = ReadBooleanRole(ports, image, axis, "stopRequest");
        // A stop, lost readiness, lost homing or an existing fault cancels the move. The countdown
        // is cleared so a pending acknowledgement never asserts.
        if (stop || !ready || !homed || state.Fault != null)
        {
          if (state.Active)
          {
            pending.Add(new PendingEvent(0.0, "MOTION_ABORTED", axis.Id));
          }

          state = new PlantAxisState(state.Position, state.Velocity, state.Target, false, state.Ack, 0, state.AckReleaseCount, state.PreviousRequest, state.Ready, state.Homed, state.Fault);
        }
        else if (requested && !old.PreviousRequest && !state.Ack && state.AckCountdown == 0 && Math.Abs(state.Velocity) <= axis.Parameters.StoppedSpeed)
        {
          var value = readAxisTarget(ports, image, axis, null);
          // The target must be finite and inside any declared axis limits. Otherwise the axis is
          // faulted with TARGET_OUT_OF_RANGE, which blocks later moves through the first branch
          // above.
          if (double.IsFinite(value) && ((axis.Minimum == null) || (value >= axis.Minimum.Value)) && ((axis.Maximum == null) || (value <= axis.Maximum.Value)))
          {
            // Starts the move and loads the ack delay countdown; the release counter restarts at
            // zero.
            state = new PlantAxisState(state.Position, state.Velocity, value, true, state.Ack, axis.Parameters.AckDelayScans, 0, state.PreviousRequest, state.Ready, state.Homed, state.Fault);
            pending.Add(new PendingEvent(0.0, "MOTION_ACCEPTED", axis.Id));
          }
          else
          {
            state = new PlantAxisState(state.Position, state.Velocity, state.Target, false, state.Ack, state.AckCountdown, state.AckReleaseCount, state.PreviousRequest, state.Ready, state.Homed, "TARGET_OUT_OF_RANGE");
            pending.Add(new PendingEvent(0.0, "MOTION_TARGET_REJECTED", axis.Id));
          }
        }

        // The request is stored only after the edge test, so the next scan compares against this
        // scan's value.
        state = new PlantAxisState(state.Position, state.Velocity, state.Target, state.Active, state.Ack, state.AckCountdown, state.AckReleaseCount, requested, state.Ready, state.Homed, state.Fault);
        // Example: AckDelayScans = 3 counts 2 on the accepting scan, then 1, then 0, so ack
        // asserts on the third scan. AckDelayScans = 1 asserts it on the accepting scan itself.
        if (state.AckCountdown > 0)
        {
          var next = state.AckCountdown - 1;
          state = new PlantAxisState(state.Position, state.Velocity, state.Target, state.Active, state.Ack || next == 0, next, state.AckReleaseCount, state.PreviousRequest, state.Ready, state.Homed, state.Fault);
        }

        // Once the request drops, ack stays high for AckReleaseScans scans. Example: with 2, the
        // first low scan counts 1 and the second reaches 2 and clears ack. Any scan with the
        // request high resets the counter to zero.
        if (!requested && state.Ack)
        {
          var next = state.AckReleaseCount + 1;
          state = next < axis.Parameters.AckReleaseScans ? new PlantAxisState(state.Position, state.Velocity, state.Target, state.Active, state.Ack, state.AckCountdown, next, state.PreviousRequest, state.Ready, state.Homed, state.Fault) : new PlantAxisState(state.Position, state.Velocity, state.Target, state.Active, false, state.AckCountdown, 0, state.PreviousRequest, state.Ready, state.Homed, state.Fault);
        }
        else
        {
          state = new PlantAxisState(state.Position, state.Velocity, state.Target, state.Active, state.Ack, state.AckCountdown, 0, state.PreviousRequest, state.Ready, state.Homed, state.Fault);
        }
      }
      else
      {
        var run = ReadBooleanRole(ports, image, axis, "run");
        var forward = ReadBooleanRole(ports, image, axis, "forward");
        var stage = ReadInt32Role(ports, image, axis, "speedStage");
        // Speed stage must be 0, 1 or 2, and 0 is accepted only while run is false; anything else
        // faults the axis with INVALID_SPEED_STAGE.
        if (!((stage >= 0 && stage <= 2) && ((!run) || stage != 0)))
        {
          state = new PlantAxisState(state.Position, state.Velocity, state.Target, false, state.Ack, state.AckCountdown, state.AckReleaseCount, state.PreviousRequest, state.Ready, state.Homed, "INVALID_SPEED_STAGE");
        }

        // Unlike the servo branch, homing is not required here; lost readiness, a fault or run
        // being false is enough to stop.
        if (!ready || state.Fault != null || !run)
        {
          state = new PlantAxisState(state.Position, state.Velocity, state.Target, false, state.Ack, state.AckCountdown, state.AckReleaseCount, state.PreviousRequest, state.Ready, state.Homed, state.Fault);
        }
        else if (old.Active || !old.PreviousRequest)
        {
          state = new PlantAxisState(state.Position, state.Velocity, state.Target, true, state.Ack, state.AckCountdown, state.AckReleaseCount, state.PreviousRequest, state.Ready, state.Homed, state.Fault);
        }

        state = new PlantAxisState(state.Position, state.Velocity, state.Target, state.Active, state.Ack, state.AckCountdown, state.AckReleaseCount, run, state.Ready, state.Homed, state.Fault);
        if (state.Active)
        {
          var direction = forward ? 1.0 : -1.0;
          // Stage 2 selects HighSpeed and stage 1 LowSpeed, because stage 0 with run true was
          // rejected above.
          var magnitude = stage == 2 ? axis.Parameters.HighSpeed : axis.Parameters.LowSpeed;
          velocity = direction * magnitude;
        }
      }

      if (old.Ack != state.Ack)
      {
        // Ack changes are stamped at the end of the scan, unlike command events, which are stamped
        // at 0.
        pending.Add(new PendingEvent(duration, state.Ack ? "ACK_ASSERTED" : "ACK_RELEASED", axis.Id));
      }

      // Reported only when the fault changes to a non-null value, so a fault that persists is not
      // reported again on later scans.
      if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(old.Fault, state.Fault) && (state.Fault != null))
      {
        pending.Add(new PendingEvent(0.0, "AXIS_DRIVE_FAULT", axis.Id));
      }

      Tuple<double, double, bool, FSharpOption<double>, FSharpList<PlantMotionSegment>> drive;
      // A jammed axis holds its position with zero velocity for the whole scan. Its active flag is
      // kept and no completion is reported.
      if (ContainsJammedFault<PlantDisturbance>(PlantDisturbance.Jammed, PlantDisturbance.Jammed, faults))
      {
        drive = new Tuple<double, double, bool, FSharpOption<double>, FSharpList<PlantMotionSegment>>(state.Position, 0.0, state.Active, null, FSharpList<PlantMotionSegment>.Cons(new PlantMotionSegment(0.0, duration, state.Position, 0.0, 0.0), FSharpList<PlantMotionSegment>.Empty));
      }
      else if (axis.Drive.Equals(PlantDriveKind.ServoPosition1D, LanguagePrimitives.GenericEqualityComparer) && state.Active)
      {
        drive = servoMotion(state.Position, state.Velocity, state.Target, duration, axis.Parameters);
      }
      else
      {
        // Used for velocity drives and for an idle servo axis. For an idle axis the desired
        // velocity is still 0, so it decelerates to a stop.
        var free = velocityMotion(state.Position, state.Velocity, duration, velocity, axis.Parameters.Acceleration, axis.Parameters.Deceleration);
        drive = new Tuple<double, double, bool, FSharpOption<double>, FSharpList<PlantMotionSegment>>(free.Item1, free.Item2, state.Active, null, free.Item3);
      }

      velocity = drive.Item2;
      var segments = drive.Item5;
      var final = drive.Item1;
      var completion = drive.Item4;
      var remaining = drive.Item3;
      // The result is read as the limited position, limited velocity, the time of a mechanical
      // limit hit if any, and the segments that the sensors are evaluated against.
      var limited = applyLimits(axis, duration, final, velocity, segments);
      velocity = limited.Item2;
      var limitSegments = limited.Item4;
      var limitedPosition = limited.Item1;
      var mechanicalLimit = limited.Item3;
      if (mechanicalLimit != null)
      {
        var t = mechanicalLimit.Value;
        // Hitting a mechanical limit ends the move, clears the ack countdown and faults the axis
        // with MECHANICAL_LIMIT.
        state = new PlantAxisState(limitedPosition, velocity, state.Target, false, state.Ack, 0, state.AckReleaseCount, state.PreviousRequest, state.Ready, state.Homed, "MECHANICAL_LIMIT");
        pending.Add(new PendingEvent(t, "AXIS_MECHANICAL_LIMIT", axis.Id));
      }
      else
      {
        // The active flag comes from the motion result, so a servo move that settled this scan
        // becomes inactive here.
        state = new PlantAxisState(limitedPosition, velocity, state.Target, remaining, state.Ack, state.AckCountdown, state.AckReleaseCount, state.PreviousRequest, state.Ready, state.Homed, state.Fault);
        if (completion != null)
        {
          var t = completion.Value;
          pending.Add(new PendingEvent(t, "MOTION_FINISHED", axis.Id));
        }
      }

      demand(double.IsFinite(state.Position) && double.IsFinite(state.Velocity), "Nonfinite axis state: " + axis.Id);
      return new Tuple<PlantAxisState, FSharpList<PlantMotionSegment>, FSharpList<PendingEvent>>(state, limitSegments, SeqModule.ToList(pending));
    }

    /// <summary>
    /// Evaluates a window sensor at local time: it takes the first segment whose span contains the
    /// time, or the last segment if none does. Position is computed at the time clamped into that
    /// segment, and the window test is inclusive. List.last throws on an empty list, so segments
    /// must not be empty.
    /// </summary>
    internal static bool IsSensorActiveAt(PlantWindowSensor sensor, FSharpList<PlantMotionSegment> segments, double time)
    {
      var found = ListModule.TryFind(new ContainsTimeAt(time), segments);
      var last = ListModule.Last(segments);
      var item = found != null ? found.Value : last;
      var position = positionAt(item, Math.Max(0.0, Math.Min(item.DurationSeconds, time - item.OffsetSeconds)));
      if (position >= sensor.Minimum)
      {
        return position <= sensor.Maximum;
      }

      return false;
    }

    /// <summary>
    /// Same list search as ContainsAckMissingFault.
    /// </summary>
    internal static bool ContainsPrimaryFault<T>(PlantDisturbance value, T element, FSharpList<PlantDisturbance> faults)
    {
      while (faults.TailOrNull != null)
      {
        if (value.Equals(faults.HeadOrDefault, LanguagePrimitives.GenericEqualityComparer))
        {
          return true;
        }

        faults = faults.TailOrNull;
      }

      return false;
    }

    /// <summary>
    /// Same list search as ContainsAckMissingFault.
    /// </summary>
    internal static bool ContainsSecondaryFault<T>(PlantDisturbance value, T element, FSharpList<PlantDisturbance> faults)
    {
      while (faults.TailOrNull != null)
      {
        if (value.Equals(faults.HeadOrDefault, LanguagePrimitives.GenericEqualityComparer))
        {
          return true;
        }

        faults = faults.TailOrNull;
      }

      return false;
    }

    /// <summary>
    /// Clamps a root time into [0, DurationSeconds]; rootsAt applies it after SegmentContainsTime.
    /// </summary>
    [Serializable]
    internal sealed class ClampToSegment : FSharpFunc<double, double>
    {
      public PlantMotionSegment segment;

      [DebuggerNonUserCode]
      internal ClampToSegment(PlantMotionSegment segment)
      {
        this.segment = segment;
      }

      public override double Invoke(double time)
      {
        return Math.Max(0.0, Math.Min(segment.DurationSeconds, time));
      }
    }

    /// <summary>
    /// Accepts finite times from −1e-12 up to DurationSeconds + 1e-12, so roots that rounding has
    /// pushed just outside the segment are kept and then clamped.
    /// </summary>
    [Serializable]
    internal sealed class SegmentContainsTime : FSharpFunc<double, bool>
    {
      public PlantMotionSegment segment;

      [DebuggerNonUserCode]
      internal SegmentContainsTime(PlantMotionSegment segment)
      {
        this.segment = segment;
      }

      public override bool Invoke(double time)
      {
        if (double.IsFinite(time) && time >= (-1e-12))
        {
          return time <= segment.DurationSeconds + 1e-12;
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// An event waiting to be scheduled, with its local time in seconds, its kind and its subject
    /// id. Instances order by time, then kind, then subject id, both strings compared ordinally.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class PendingEvent : IEquatable<PendingEvent>, IStructuralEquatable, IComparable<PendingEvent>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double offsetSeconds;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string kind;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string subjectId;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal double OffsetSeconds
      {
        [DebuggerNonUserCode]
        get
        {
          return offsetSeconds;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      internal string Kind
      {
        [DebuggerNonUserCode]
        get
        {
          return kind;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      internal string SubjectId
      {
        [DebuggerNonUserCode]
        get
        {
          return subjectId;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PendingEvent))]
      internal PendingEvent(double offsetSeconds, string kind, string subjectId)
      {
        this.offsetSeconds = offsetSeconds;
        this.kind = kind;
        this.subjectId = subjectId;
      }

      public override string ToString()
      {
        return PrintfModule.PrintFormatToString<FSharpFunc<PendingEvent, string>>(new PrintfFormat<FSharpFunc<PendingEvent, string>, Unit, string, string, PendingEvent>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Example: two events at 0.0 order by kind, so "ACK_ASSERTED" sorts before
      /// "MOTION_ACCEPTED". A non-null instance sorts after null.
      /// </summary>
      public int CompareTo(PendingEvent obj)
      {
        if (obj != null)
        {
          var x = offsetSeconds;
          var y = obj.offsetSeconds;
          int num;
          if (x < y)
          {
            num = -1;
          }
          else if (x > y)
          {
            num = 1;
          }
          else if (x == y)
          {
            num = 0;
          }
          else
          {
            // Reached only when at least one offset is NaN, since the three tests above cover
            // every ordered pair.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, x, y);
          }

          if (num < 0)
          {
            return num;
          }

          if (num > 0)
          {
            return num;
          }

          var num2 = string.CompareOrdinal(kind, obj.kind);
          if (num2 < 0)
          {
            return num2;
          }

          if (num2 > 0)
          {
            return num2;
          }

          return string.CompareOrdinal(subjectId, obj.subjectId);
        }

        return 1;
      }

      public int CompareTo(object obj)
      {
        // A non-null argument that is not a PendingEvent throws InvalidCastException from the
        // cast.
        return CompareTo((PendingEvent)obj);
      }

      public int CompareTo(object obj, IComparer comp)
      {
        var other = (PendingEvent)obj;
        if (other != null)
        {
          var x = offsetSeconds;
          var y = other.offsetSeconds;
          int num;
          if (x < y)
          {
            num = -1;
          }
          else if (x > y)
          {
            num = 1;
          }
          else if (x == y)
          {
            num = 0;
          }
          else
          {
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
          }

          if (num < 0)
          {
            return num;
          }

          if (num > 0)
          {
            return num;
          }

          var num2 = string.CompareOrdinal(kind, other.kind);
          if (num2 < 0)
          {
            return num2;
          }

          if (num2 > 0)
          {
            return num2;
          }

          return string.CompareOrdinal(subjectId, other.subjectId);
        }

        return 1;
      }

      /// <summary>
      /// Mixes the subject id, kind and offset into one hash in that order, with a null string
      /// hashing as 0.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        var num = 0;
        num = -1640531527 + ((subjectId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((kind?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, offsetSeconds) + ((num << 6) + (num >> 2)));
      }

      public override sealed int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares with plain ==, so two NaN offsets are unequal here, while Equals(PendingEvent)
      /// below treats them as equal.
      /// </summary>
      internal bool Equals(PendingEvent obj, IEqualityComparer comp)
      {
        if (obj != null)
        {
          if (offsetSeconds == obj.offsetSeconds)
          {
            if (kind == obj.kind)
            {
              return subjectId == obj.subjectId;
            }

            return false;
          }

          return false;
        }

        return false;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        return obj is PendingEvent other && Equals(other, comp);
      }

      public bool Equals(PendingEvent obj)
      {
        if (obj != null)
        {
          var num = offsetSeconds;
          var num2 = obj.offsetSeconds;
          if (num == num2 || double.IsNaN(num) && double.IsNaN(num2))
          {
            if (kind == obj.kind)
            {
              return subjectId == obj.subjectId;
            }

            return false;
          }

          return false;
        }

        return false;
      }

      public override sealed bool Equals(object obj)
      {
        return obj is PendingEvent other && Equals(other);
      }
    }

    /// <summary>
    /// Binary maximum used by HasReachedBound to fold the outward distances.
    /// </summary>
    [Serializable]
    internal sealed class MaxOperator : OptimizedClosures.FSharpFunc<double, double, double>
    {
      [DebuggerNonUserCode]
      internal MaxOperator()
      {
      }

      public override double Invoke(double e1, double e2)
      {
        return Math.Max(e1, e2);
      }

      internal static readonly MaxOperator Instance = new MaxOperator();
    }

    /// <summary>
    /// Returns (position at local time t − bound) × outward; a positive value means the motion is
    /// past the bound on the outward side.
    /// </summary>
    [Serializable]
    internal sealed class BoundDistance : FSharpFunc<double, double>
    {
      public double bound;

      public double outward;

      public PlantMotionSegment segment;

      [DebuggerNonUserCode]
      internal BoundDistance(double bound, double outward, PlantMotionSegment segment)
      {
        this.bound = bound;
        this.outward = outward;
        this.segment = segment;
      }

      public override double Invoke(double t)
      {
        return (positionAt(segment, t) - bound) * outward;
      }
    }

    /// <summary>
    /// True only strictly inside the segment; the endpoints are already covered separately by
    /// BoundCrossingTimes.
    /// </summary>
    [Serializable]
    internal sealed class IsInteriorTime : FSharpFunc<double, bool>
    {
      public PlantMotionSegment segment;

      [DebuggerNonUserCode]
      internal IsInteriorTime(PlantMotionSegment segment)
      {
        this.segment = segment;
      }

      public override bool Invoke(double t)
      {
        if (t > 0.0)
        {
          return t < segment.DurationSeconds;
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// For each segment, returns the outward distance at its start, its end and, when it falls
    /// strictly inside, the time where velocity is zero. A quadratic position can only peak at one
    /// of these, so their maximum is the furthest outward excursion.
    /// </summary>
    [Serializable]
    internal sealed class BoundCrossingTimes : FSharpFunc<PlantMotionSegment, FSharpList<double>>
    {
      public double bound;

      public double outward;

      [DebuggerNonUserCode]
      internal BoundCrossingTimes(double bound, double outward)
      {
        this.bound = bound;
        this.outward = outward;
      }

      public override FSharpList<double> Invoke(PlantMotionSegment segment)
      {
        var sensitive = FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(segment.DurationSeconds, FSharpList<double>.Empty));
        FSharpList<double> turningPoints;
        if (segment.Acceleration == 0.0)
        {
          turningPoints = FSharpList<double>.Empty;
        }
        else
        {
          // Velocity v + a·t is zero at t = −v/a, the vertex of the position parabola.
          turningPoints = FSharpList<double>.Cons(-segment.Velocity / segment.Acceleration, FSharpList<double>.Empty);
        }

        return ListModule.Map<double, double>(new BoundDistance(bound, outward, segment), Operators.op_Append(sensitive, ListModule.Filter<double>(new IsInteriorTime(segment), turningPoints)));
      }
    }

    /// <summary>
    /// Projects the first element of a pair of doubles.
    /// </summary>
    [Serializable]
    internal sealed class FirstItemSelector : FSharpFunc<Tuple<double, double>, double>
    {
      [DebuggerNonUserCode]
      internal FirstItemSelector()
      {
      }

      public override double Invoke(Tuple<double, double> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly FirstItemSelector Instance = new FirstItemSelector();
    }

    /// <summary>
    /// Turns an axis into a joint entry keyed by axis id, carrying its position and velocity in the
    /// axis unit. An axis with no state in the map makes the indexer throw.
    /// </summary>
    [Serializable]
    internal sealed class AxisToJointMapper : FSharpFunc<PlantAxis, Tuple<string, PlantJointState>>
    {
      public FSharpMap<string, PlantAxisState> axes;

      [DebuggerNonUserCode]
      internal AxisToJointMapper(FSharpMap<string, PlantAxisState> axes)
      {
        this.axes = axes;
      }

      public override Tuple<string, PlantJointState> Invoke(PlantAxis axis)
      {
        var value = axes[axis.Id];
        return new Tuple<string, PlantJointState>(axis.Id, new PlantJointState(value.Position, value.Velocity, axis.Unit));
      }
    }

    /// <summary>
    /// Pairs a sensor id with whether its joint position lies inside the inclusive window [Minimum,
    /// Maximum].
    /// </summary>
    [Serializable]
    internal sealed class SensorWindowMapper : FSharpFunc<PlantWindowSensor, Tuple<string, bool>>
    {
      public FSharpMap<string, PlantJointState> joints;

      [DebuggerNonUserCode]
      internal SensorWindowMapper(FSharpMap<string, PlantJointState> joints)
      {
        this.joints = joints;
      }

      public override Tuple<string, bool> Invoke(PlantWindowSensor sensor)
      {
        var position = joints[sensor.Joint].Position;
        var first = sensor.Id;
        bool item;
        if (position >= sensor.Minimum)
        {
          item = position <= sensor.Maximum;
        }
        else
        {
          item = false;
        }

        return new Tuple<string, bool>(first, item);
      }
    }

    /// <summary>
    /// Inclusive at both ends, so a time on a shared boundary matches the earlier segment first
    /// when used with List.tryFind.
    /// </summary>
    [Serializable]
    internal sealed class ContainsTimeAt : FSharpFunc<PlantMotionSegment, bool>
    {
      public double time;

      [DebuggerNonUserCode]
      internal ContainsTimeAt(double time)
      {
        this.time = time;
      }

      public override bool Invoke(PlantMotionSegment item)
      {
        if (time >= item.OffsetSeconds)
        {
          return time <= item.OffsetSeconds + item.DurationSeconds;
        }
        else
        {
          return false;
        }
      }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class PlantMachine
    {
      internal string runId;

      /// <summary>
      /// The plant program whose axes, ports, sensors and couplings this machine simulates.
      /// </summary>
      internal PlantProgram program;

      internal object gate;

      /// <summary>
      /// Ports looked up by port id.
      /// </summary>
      internal FSharpMap<string, PlantPort> ports;

      internal FSharpList<PlantPort> actuatorPorts;

      internal FSharpSet<string> actuatorChannels;

      /// <summary>
      /// Axes looked up by axis id; AxisIdMissing tests state keys against it.
      /// </summary>
      internal FSharpMap<string, PlantAxis> axesById;

      /// <summary>
      /// Scan length in seconds; PendingEventScheduler clamps event times to it before converting
      /// to nanoseconds.
      /// </summary>
      internal double duration;

      /// <summary>
      /// Latest snapshot; its EventWatermark is the base for numbering new events.
      /// </summary>
      internal PlantSnapshot snapshot;

      /// <summary>
      /// Event journal held newest first; JournalPrepender adds each event at the head.
      /// </summary>
      internal FSharpList<PlantEvent> journalReversed;

      public PlantProgram Program
      {
        get
        {
          return program;
        }
      }

      /// <summary>
      /// Always false.
      /// </summary>
      public bool CanSaveRestore
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// Always one million.
      /// </summary>
      public int EventJournalCapacity
      {
        get
        {
          return 1000000;
        }
      }

      /// <summary>
      /// Steps with an empty disturbance map, so no axis has faults injected for this scan.
      /// </summary>
      public PlantSnapshot Step(PlantOutputImage image)
      {
        return Step(image, MapModule.Empty<string, FSharpList<PlantDisturbance>>());
      }

      /// <summary>
      /// Adds every entry of right to left, so right's value wins when a key appears in both.
      /// </summary>
      internal FSharpMap<TKey, TValue> mergeMaps<TKey, TValue>(FSharpMap<TKey, TValue> left, FSharpMap<TKey, TValue> right)
      {
        return MapModule.Fold<TKey, TValue, FSharpMap<TKey, TValue>>(MapMergeAccumulator<TKey, TValue>.Instance, left, right);
      }
    }

    /// <summary>
    /// Pairs a port with its id, for building a map keyed by id.
    /// </summary>
    [Serializable]
    internal sealed class PortIdPairer : FSharpFunc<PlantPort, Tuple<string, PlantPort>>
    {
      [DebuggerNonUserCode]
      internal PortIdPairer()
      {
      }

      public override Tuple<string, PlantPort> Invoke(PlantPort port)
      {
        return new Tuple<string, PlantPort>(port.Id, port);
      }

      internal static readonly PortIdPairer Instance = new PortIdPairer();
    }

    /// <summary>
    /// True for ports whose direction is ActuatorInput.
    /// </summary>
    [Serializable]
    internal sealed class IsActuatorInputPort : FSharpFunc<PlantPort, bool>
    {
      [DebuggerNonUserCode]
      internal IsActuatorInputPort()
      {
      }

      public override bool Invoke(PlantPort port)
      {
        return port.Direction.Equals(PlantPortDirection.ActuatorInput, LanguagePrimitives.GenericEqualityComparer);
      }

      internal static readonly IsActuatorInputPort Instance = new IsActuatorInputPort();
    }

    /// <summary>
    /// Projects a port's channel name.
    /// </summary>
    [Serializable]
    internal sealed class PortChannelSelector : FSharpFunc<PlantPort, string>
    {
      [DebuggerNonUserCode]
      internal PortChannelSelector()
      {
      }

      public override string Invoke(PlantPort port)
      {
        return port.Channel;
      }

      internal static readonly PortChannelSelector Instance = new PortChannelSelector();
    }

    /// <summary>
    /// Pairs an axis with its id, for building a map keyed by id.
    /// </summary>
    [Serializable]
    internal sealed class AxisIdPairer : FSharpFunc<PlantAxis, Tuple<string, PlantAxis>>
    {
      [DebuggerNonUserCode]
      internal AxisIdPairer()
      {
      }

      public override Tuple<string, PlantAxis> Invoke(PlantAxis axis)
      {
        return new Tuple<string, PlantAxis>(axis.Id, axis);
      }

      internal static readonly AxisIdPairer Instance = new AxisIdPairer();
    }

    /// <summary>
    /// Pairs a port's channel with its SafeValue and throws if the port declares none, so every
    /// port it is applied to must carry an initial value.
    /// </summary>
    [Serializable]
    internal sealed class PortSafeValuePairer : FSharpFunc<PlantPort, Tuple<string, PlantValue>>
    {
      [DebuggerNonUserCode]
      internal PortSafeValuePairer()
      {
      }

      public override Tuple<string, PlantValue> Invoke(PlantPort port)
      {
        var safeValue = port.SafeValue;
        if (safeValue != null)
        {
          return new Tuple<string, PlantValue>(port.Channel, safeValue.Value);
        }
        else
        {
          return invalid<Tuple<string, PlantValue>>("Missing initial SafeValue: " + port.Id);
        }
      }

      internal static readonly PortSafeValuePairer Instance = new PortSafeValuePairer();
    }

    /// <summary>
    /// Pairs an axis id with the state produced by initialAxis for that axis.
    /// </summary>
    [Serializable]
    internal sealed class InitialAxisStatePairer : FSharpFunc<PlantAxis, Tuple<string, PlantAxisState>>
    {
      [DebuggerNonUserCode]
      internal InitialAxisStatePairer()
      {
      }

      public override Tuple<string, PlantAxisState> Invoke(PlantAxis axis)
      {
        return new Tuple<string, PlantAxisState>(axis.Id, initialAxis(axis));
      }

      internal static readonly InitialAxisStatePairer Instance = new InitialAxisStatePairer();
    }

    /// <summary>
    /// Keeps events whose sequence is strictly greater than afterSequence, so passing the last seen
    /// number excludes that event.
    /// </summary>
    [Serializable]
    internal sealed class EventAfterSequence : FSharpFunc<PlantEvent, bool>
    {
      public long afterSequence;

      [DebuggerNonUserCode]
      internal EventAfterSequence(long afterSequence)
      {
        this.afterSequence = afterSequence;
      }

      public override bool Invoke(PlantEvent @event)
      {
        return @event.Sequence > afterSequence;
      }
    }

    /// <summary>
    /// Projects the key of a channel/value pair.
    /// </summary>
    [Serializable]
    internal sealed class TupleKeySelector : FSharpFunc<Tuple<string, PlantValue>, string>
    {
      [DebuggerNonUserCode]
      internal TupleKeySelector()
      {
      }

      public override string Invoke(Tuple<string, PlantValue> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly TupleKeySelector Instance = new TupleKeySelector();
    }

    /// <summary>
    /// Matches a pneumatic by exact ordinal id comparison.
    /// </summary>
    [Serializable]
    internal sealed class PneumaticIdMatcher : FSharpFunc<PlantPneumatic, bool>
    {
      public string id;

      [DebuggerNonUserCode]
      internal PneumaticIdMatcher(string id)
      {
        this.id = id;
      }

      public override bool Invoke(PlantPneumatic p)
      {
        return string.Equals(p.Id, id);
      }
    }

    /// <summary>
    /// True for NotHomed, AckMissing and AckStuckOn, and false for every other disturbance.
    /// </summary>
    [Serializable]
    internal sealed class IsAckOrHomingFault : FSharpFunc<PlantDisturbance, bool>
    {
      [DebuggerNonUserCode]
      internal IsAckOrHomingFault()
      {
      }

      public override bool Invoke(PlantDisturbance fault)
      {
        if (!fault.Equals(PlantDisturbance.NotHomed, LanguagePrimitives.GenericEqualityComparer)
          && !fault.Equals(PlantDisturbance.AckMissing, LanguagePrimitives.GenericEqualityComparer))
        {
          return fault.Equals(PlantDisturbance.AckStuckOn, LanguagePrimitives.GenericEqualityComparer);
        }
        else
        {
          return true;
        }
      }

      internal static readonly IsAckOrHomingFault Instance = new IsAckOrHomingFault();
    }

    /// <summary>
    /// Maps an axis segment into coupled-joint space: position becomes p·gain + offset, and
    /// velocity and acceleration are scaled by gain. Example: gain −1, offset 0.5 turns position
    /// 0.2 with velocity 1 into 0.3 with velocity −1.
    /// </summary>
    [Serializable]
    internal sealed class CouplingTransform : FSharpFunc<PlantMotionSegment, PlantMotionSegment>
    {
      public PlantCoupling coupling;

      [DebuggerNonUserCode]
      internal CouplingTransform(PlantCoupling coupling)
      {
        this.coupling = coupling;
      }

      public override PlantMotionSegment Invoke(PlantMotionSegment segment)
      {
        return new PlantMotionSegment(segment.OffsetSeconds, segment.DurationSeconds, segment.Position * coupling.Gain + coupling.Offset, segment.Velocity * coupling.Gain, segment.Acceleration * coupling.Gain);
      }
    }

    /// <summary>
    /// True when position, velocity and acceleration are all finite.
    /// </summary>
    [Serializable]
    internal sealed class IsFiniteSegment : FSharpFunc<PlantMotionSegment, bool>
    {
      [DebuggerNonUserCode]
      internal IsFiniteSegment()
      {
      }

      public override bool Invoke(PlantMotionSegment segment)
      {
        if (double.IsFinite(segment.Position) && double.IsFinite(segment.Velocity))
        {
          return double.IsFinite(segment.Acceleration);
        }
        else
        {
          return false;
        }
      }

      internal static readonly IsFiniteSegment Instance = new IsFiniteSegment();
    }

    /// <summary>
    /// True for a state entry whose id is not an axis of the program.
    /// </summary>
    [Serializable]
    internal sealed class AxisIdMissing : OptimizedClosures.FSharpFunc<string, PlantAxisState, bool>
    {
      public PlantMachine Machine;

      [DebuggerNonUserCode]
      internal AxisIdMissing(PlantMachine machine)
      {
        this.Machine = machine;
      }

      public override bool Invoke(string id, PlantAxisState state)
      {
        return !MapModule.ContainsKey(id, Machine.axesById);
      }
    }

    /// <summary>
    /// Reads the map from the shared ref each time it is called, so it sees entries added to the
    /// ref after the closure was created.
    /// </summary>
    [Serializable]
    internal sealed class SensorJointTracked : FSharpFunc<PlantWindowSensor, bool>
    {
      public FSharpRef<FSharpMap<string, FSharpList<PlantMotionSegment>>> segmentsByJoint;

      [DebuggerNonUserCode]
      internal SensorJointTracked(FSharpRef<FSharpMap<string, FSharpList<PlantMotionSegment>>> segmentsByJoint)
      {
        this.segmentsByJoint = segmentsByJoint;
      }

      public override bool Invoke(PlantWindowSensor sensor)
      {
        return MapModule.ContainsKey(sensor.Joint, segmentsByJoint.contents);
      }
    }

    /// <summary>
    /// Projects an event to its kind and subject pair.
    /// </summary>
    [Serializable]
    internal sealed class EventKindSubjectPairer : FSharpFunc<PlantEvent, Tuple<string, string>>
    {
      [DebuggerNonUserCode]
      internal EventKindSubjectPairer()
      {
      }

      public override Tuple<string, string> Invoke(PlantEvent @event)
      {
        return new Tuple<string, string>(@event.Kind, @event.SubjectId);
      }

      internal static readonly EventKindSubjectPairer Instance = new EventKindSubjectPairer();
    }

    /// <summary>
    /// Matches window-sensor events stamped exactly at the end of the period, that is, an offset
    /// equal to PeriodNs and a kind starting with "SENSOR_WINDOW_".
    /// </summary>
    [Serializable]
    internal sealed class IsPeriodWindowEvent : FSharpFunc<PlantEvent, bool>
    {
      public PlantMachine Machine;

      [DebuggerNonUserCode]
      internal IsPeriodWindowEvent(PlantMachine machine)
      {
        this.Machine = machine;
      }

      public override bool Invoke(PlantEvent @event)
      {
        if (@event.OffsetNs == Machine.program.PeriodNs)
        {
          return @event.Kind.StartsWith("SENSOR_WINDOW_", StringComparison.Ordinal);
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Events with a non-zero offset always pass. An event at offset 0 passes only if its (kind,
    /// subject) pair is not in the previous set.
    /// </summary>
    [Serializable]
    internal sealed class IsNewBoundaryCrossing : FSharpFunc<Tuple<long, string, string>, bool>
    {
      public FSharpSet<Tuple<string, string>> previousBoundaryCrossings;

      [DebuggerNonUserCode]
      internal IsNewBoundaryCrossing(FSharpSet<Tuple<string, string>> previousBoundaryCrossings)
      {
        this.previousBoundaryCrossings = previousBoundaryCrossings;
      }

      public override bool Invoke(Tuple<long, string, string> tupledArg)
      {
        var offset = tupledArg.Item1;
        var kind = tupledArg.Item2;
        var subject = tupledArg.Item3;
        if (offset != 0L)
        {
          return true;
        }

        return !SetModule.Contains(new Tuple<string, string>(kind, subject), previousBoundaryCrossings);
      }
    }

    /// <summary>
    /// Converts a pending event's time from seconds to a nanosecond offset within the period.
    /// </summary>
    [Serializable]
    internal sealed class PendingEventScheduler : FSharpFunc<PendingEvent, Tuple<long, string, string>>
    {
      public PlantMachine Machine;

      [DebuggerNonUserCode]
      internal PendingEventScheduler(PlantMachine machine)
      {
        this.Machine = machine;
      }

      public override Tuple<long, string, string> Invoke(PendingEvent @event)
      {
        demand(double.IsFinite(@event.OffsetSeconds), "Nonfinite event time");
        // The time is clamped to [0, duration] before scaling, and halves round to even. Example:
        // 0.0025 s becomes 2,500,000 ns.
        var nanoseconds = (long)Math.Round(Math.Max(0.0, Math.Min(Machine.duration, @event.OffsetSeconds)) * 1000000000.0, MidpointRounding.ToEven);
        var periodNs = Machine.program.PeriodNs;
        // Also clamps to [0, PeriodNs], so no event lands outside the period even if duration
        // differs from PeriodNs.
        var bounded = periodNs < nanoseconds ? periodNs : nanoseconds;
        var offsetNs = 0L < bounded ? bounded : 0L;
        return new Tuple<long, string, string>(offsetNs, @event.Kind, @event.SubjectId);
      }
    }

    [Serializable]
    internal sealed class PlantEventBuilder : OptimizedClosures.FSharpFunc<int, Tuple<long, string, string>, PlantEvent>
    {
      public PlantMachine Machine;

      public long nextScan;

      [DebuggerNonUserCode]
      internal PlantEventBuilder(PlantMachine machine, long nextScan)
      {
        this.Machine = machine;
        this.nextScan = nextScan;
      }

      public override PlantEvent Invoke(int index, Tuple<long, string, string> tupledArg)
      {
        var offsetNs = tupledArg.Item1;
        var kind = tupledArg.Item2;
        var subjectId = tupledArg.Item3;
        // Sequence numbers continue from the snapshot watermark: index 0 gets watermark + 1, so a
        // batch numbered by index is consecutive with no gaps.
        return new PlantEvent(Machine.snapshot.EventWatermark + (long)index + 1L, nextScan, offsetNs, kind, subjectId);
      }
    }

    /// <summary>
    /// Projects a port's channel, for use as a sort or grouping key.
    /// </summary>
    [Serializable]
    internal sealed class PortChannelKeySelector : FSharpFunc<PlantPort, string>
    {
      [DebuggerNonUserCode]
      internal PortChannelKeySelector()
      {
      }

      public override string Invoke(PlantPort p)
      {
        return p.Channel;
      }

      internal static readonly PortChannelKeySelector Instance = new PortChannelKeySelector();
    }

    /// <summary>
    /// True for ports whose direction is SensorOutput.
    /// </summary>
    [Serializable]
    internal sealed class IsSensorOutputPort : FSharpFunc<PlantPort, bool>
    {
      [DebuggerNonUserCode]
      internal IsSensorOutputPort()
      {
      }

      public override bool Invoke(PlantPort p)
      {
        return p.Direction.Equals(PlantPortDirection.SensorOutput, LanguagePrimitives.GenericEqualityComparer);
      }

      internal static readonly IsSensorOutputPort Instance = new IsSensorOutputPort();
    }

    /// <summary>
    /// Projects the channel key of a channel/value pair.
    /// </summary>
    [Serializable]
    internal sealed class TupleValueKeySelector : FSharpFunc<Tuple<string, PlantValue>, string>
    {
      [DebuggerNonUserCode]
      internal TupleValueKeySelector()
      {
      }

      public override string Invoke(Tuple<string, PlantValue> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly TupleValueKeySelector Instance = new TupleValueKeySelector();
    }

    /// <summary>
    /// Prepends each event, so folding a batch in order leaves the newest event at the head of the
    /// journal.
    /// </summary>
    [Serializable]
    internal sealed class JournalPrepender : OptimizedClosures.FSharpFunc<FSharpList<PlantEvent>, PlantEvent, FSharpList<PlantEvent>>
    {
      [DebuggerNonUserCode]
      internal JournalPrepender()
      {
      }

      public override FSharpList<PlantEvent> Invoke(FSharpList<PlantEvent> journal, PlantEvent @event)
      {
        return FSharpList<PlantEvent>.Cons(@event, journal);
      }

      internal static readonly JournalPrepender Instance = new JournalPrepender();
    }

    /// <summary>
    /// Fold step for mergeMaps: adds one entry, replacing any existing value for the same key.
    /// </summary>
    [Serializable]
    internal sealed class MapMergeAccumulator<TKey, TValue> : OptimizedClosures.FSharpFunc<FSharpMap<TKey, TValue>, TKey, TValue, FSharpMap<TKey, TValue>>
    {
      [DebuggerNonUserCode]
      internal MapMergeAccumulator()
      {
      }

      public override FSharpMap<TKey, TValue> Invoke(FSharpMap<TKey, TValue> acc, TKey key, TValue value)
      {
        return acc.Add(key, value);
      }

      internal static readonly MapMergeAccumulator<TKey, TValue> Instance = new MapMergeAccumulator<TKey, TValue>();
    }
  }
}
