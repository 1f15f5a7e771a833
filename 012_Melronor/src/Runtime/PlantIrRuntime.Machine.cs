using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class PlantIrRuntime
  {
    /// <summary>
    /// The state an axis starts in: at rest at its compiled initial position and velocity, aimed
    /// at that position, acknowledged nothing, ready and homed (both are recomputed from the fault
    /// list on every scan), with no fault.
    /// </summary>
    internal static PlantAxisState initialAxis(PlantAxis axis) => new PlantAxisState(axis.Position, axis.Velocity, axis.Position, false, false, 0, 0, false, true, true, null);

    public partial class PlantMachine
    {
      /// <summary>
      /// Builds the plant of one run at scan 0: every actuator output at its safe value, every
      /// axis at its initial state, and the joints, sensors and sensor outputs they give.
      /// </summary>
      public PlantMachine(PlantProgram program, string runId)
      {
        demand(!string.IsNullOrWhiteSpace(runId), "Run identity required");
        this.runId = runId;
        this.program = program;
        this.gate = new object();
        this.ports = MapModule.OfList<string, PlantPort>(ListModule.Map<PlantPort, Tuple<string, PlantPort>>(PortIdPairer.Instance, program.Ports));
        this.actuatorPorts = ListModule.Filter<PlantPort>(IsActuatorInputPort.Instance, program.Ports);
        this.actuatorChannels = new FSharpSet<string>(ListModule.Map<PlantPort, string>(PortChannelSelector.Instance, this.actuatorPorts));
        this.axesById = MapModule.OfList<string, PlantAxis>(ListModule.Map<PlantAxis, Tuple<string, PlantAxis>>(AxisIdPairer.Instance, program.Axes));
        // The scan period in seconds, the span every motion segment of a step covers.
        this.duration = (double)program.PeriodNs / 1000000000.0;
        FSharpMap<string, PlantValue> safeOutputs = MapModule.OfList<string, PlantValue>(ListModule.Map<PlantPort, Tuple<string, PlantValue>>(PortSafeValuePairer.Instance, this.actuatorPorts));
        FSharpMap<string, PlantAxisState> axes = MapModule.OfList<string, PlantAxisState>(ListModule.Map<PlantAxis, Tuple<string, PlantAxisState>>(InitialAxisStatePairer.Instance, program.Axes));
        FSharpOption<PlantFeatureState> features = null;
        PlantTransportResult transport = null;
        // Transport features (pneumatics, conveyors) start from the same safe output image and
        // add their joints, sensors and outputs to the axes' own. Their axis states come first,
        // since a pneumatic joint is read from the axis state of its JointId.
        if (program.Features != null)
        {
          transport = PlantTransportRuntime.initialize(program, new PlantOutputImage(runId, program.IrSha256, 0L, safeOutputs));
          features = FSharpOption<PlantFeatureState>.Some(transport.State);
          axes = mergeMaps(axes, transport.AxisStates);
        }
        FSharpMap<string, PlantJointState> joints = getJoints(program, axes);
        FSharpMap<string, bool> sensors = getSensors(program, joints);
        FSharpMap<string, PlantValue> sensorOutputs = getSensorOutputs(program, this.ports, axes, sensors, MapModule.Empty<string, FSharpList<PlantDisturbance>>());
        if (transport != null)
        {
          joints = mergeMaps(joints, transport.Joints);
          sensors = mergeMaps(sensors, transport.Sensors);
          sensorOutputs = mergeMaps(sensorOutputs, transport.Outputs);
        }
        this.snapshot = new PlantSnapshot("melronor-plant-ir-snapshot/1", runId, program.IrSha256, program.InstanceId, 0L, 0L, 0L, null, safeOutputs, axes, joints, sensors, features, sensorOutputs, FSharpList<PlantEvent>.Empty, 0L);
        this.journalReversed = FSharpList<PlantEvent>.Empty;
      }

      /// <summary>
      /// The latest snapshot; it is immutable, so it is handed out as is.
      /// </summary>
      public PlantSnapshot ReadState()
      {
        lock (this.gate)
        {
          return this.snapshot;
        }
      }
    }
  }
}
