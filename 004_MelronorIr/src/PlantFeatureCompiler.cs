using System;
using Microsoft.FSharp.Collections;

namespace Melronor.Ir
{
    /// <summary>
    /// Fixed port and parameter tables for axis and conveyor plant features. Each list keeps the
    /// order it is written in, because the nested Cons calls put the outermost entry at the head.
    /// </summary>
    internal static class PlantFeatureTables
    {
        /// <summary>
        /// The eight axis parameter names. ListModule.OfArray keeps the array order, so highSpeed
        /// is at the head and ackReleaseScans is last.
        /// </summary>
        internal static readonly FSharpList<string> axisParameterNames = ListModule.OfArray(new[] { "highSpeed", "lowSpeed", "acceleration", "deceleration", "positionTolerance", "stoppedSpeed", "ackDelayScans", "ackReleaseScans" });
        /// <summary>
        /// The ten axis ports as (name, direction, type) triples. Three are actuator inputs:
        /// targetPosition as float32, plus moveRequest and stopRequest as bool. Seven are sensor
        /// outputs: ready, homed, moveAck, inPosition, stopped and driveFault as bool, and
        /// actualPosition as float32. No name repeats inside the list.
        /// </summary>
        internal static readonly FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>> axisPorts = FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("targetPosition", Ir.PlantPortDirection.ActuatorInput, Ir.PlantPortType.PlantFloat32Type),
  FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("moveRequest", Ir.PlantPortDirection.ActuatorInput, Ir.PlantPortType.PlantBoolType),
    FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("stopRequest", Ir.PlantPortDirection.ActuatorInput, Ir.PlantPortType.PlantBoolType),
      FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("ready", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantBoolType),
        FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("homed", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantBoolType),
          FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("moveAck", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantBoolType),
            FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("inPosition", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantBoolType),
              FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("stopped", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantBoolType),
                FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("actualPosition", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantFloat32Type),
                  FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("driveFault", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantBoolType), FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Empty))))))))));
        /// <summary>
        /// The six conveyor ports. run and forward are bool actuator inputs, speedStage is an int32
        /// actuator input, and ready, stopped and driveFault are bool sensor outputs. Those last
        /// three reuse axisPorts names with the same direction and type, so the two lists share
        /// names only across features, not within one list.
        /// </summary>
        internal static readonly FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>> conveyorPorts = FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("run", Ir.PlantPortDirection.ActuatorInput, Ir.PlantPortType.PlantBoolType),
  FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("forward", Ir.PlantPortDirection.ActuatorInput, Ir.PlantPortType.PlantBoolType),
    FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("speedStage", Ir.PlantPortDirection.ActuatorInput, Ir.PlantPortType.PlantInt32Type),
      FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("ready", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantBoolType),
        FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("stopped", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantBoolType),
          FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Cons(Tuple.Create("driveFault", Ir.PlantPortDirection.SensorOutput, Ir.PlantPortType.PlantBoolType), FSharpList<Tuple<string, Ir.PlantPortDirection, Ir.PlantPortType>>.Empty))))));
    }
}
namespace Melronor.Ir
{
    /// <summary>
    /// Holds the invariant helpers, the two public values, and a set of function objects. demand
    /// throws InvalidOperationException with the PLANT_FEATURE_INVALID prefix whenever its
    /// condition is false. unique passes when removing duplicates leaves the list unchanged under
    /// F# generic equality, so an empty list also passes. empty and supportedSolvers return the
    /// shared values held in PlantFeatureDefaults rather than building new ones.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static class PlantFeatureCompiler
    {
        /// <summary>Raise the IR plant-feature invariant prefix explicitly.</summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new[] { 1, 1 })]
        internal static void demand(bool condition, string message) { if (condition) { return; } else { string tupledArg = "PLANT_FEATURE_INVALID: " + message; var exc = new System.InvalidOperationException(tupledArg); throw exc; } }
        /// <summary>Finite identifier sets must contain no duplicate names or references.</summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new[] { 1, 1 })]
        internal static void unique<a>(string label, Microsoft.FSharp.Collections.FSharpList<a> values) { demand(ListModule.Distinct(values).Equals(values, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer), ("Duplicate " + label)); }
        /// <summary>Total. The empty optional-feature envelope.</summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static Melronor.Ir.PlantFeatures empty => PlantFeatureDefaults.EmptyFeatures;
        /// <summary>
        /// Solver references supported by this compiler, each paired with its description.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static Microsoft.FSharp.Collections.FSharpList<Tuple<Melronor.Ir.PlantSolverRef, string>> supportedSolvers => PlantFeatureDefaults.SupportedSolverList;
        /// <summary>
        /// Projects a solver reference to its (Id, Version) pair. Tuple&lt;string, string&gt;
        /// compares both strings by value. So ("STANDARD_DH_FK", "1.0.0") and ("STANDARD_DH_FK",
        /// "1") are different keys, and a duplicate check over these keys only flags a repeat when
        /// both parts match.
        /// </summary>
        [System.Serializable]
        internal sealed class SolverKey : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.PlantSolverRef, System.Tuple<string, string>> {
            /// <summary>
            /// Marked so that debuggers step over this constructor.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            internal SolverKey() { }
            /// <summary>
            /// Builds a new tuple on every call. Id and Version are read in that order, so the
            /// key's Item1 is the Id.
            /// </summary>
            public override System.Tuple<string, string> Invoke(Melronor.Ir.PlantSolverRef s) { return new System.Tuple<string, string>(s.Id, s.Version); }
            /// <summary>
            /// The class has no fields, so this one shared instance can serve every call.
            /// </summary>
            internal static readonly Melronor.Ir.PlantFeatureCompiler.SolverKey Instance = new Melronor.Ir.PlantFeatureCompiler.SolverKey();
        }
        /// <summary>
        /// Maps a joint to its Id string. This gives joint names as a list of strings that string
        /// comparison can check.
        /// </summary>
        [System.Serializable]
        internal sealed class JointName : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.PlantFeatureJoint, string> {
            [System.Diagnostics.DebuggerNonUserCode]
            internal JointName() { }
            /// <summary>
            /// Returns the Id unchanged. Case and whitespace differences therefore make two names
            /// distinct.
            /// </summary>
            public override string Invoke(Melronor.Ir.PlantFeatureJoint j) { return j.Id; }
            internal static readonly Melronor.Ir.PlantFeatureCompiler.JointName Instance = new Melronor.Ir.PlantFeatureCompiler.JointName();
        }
        /// <summary>
        /// Maps a JSON property pair to its key and drops the node value. This turns the properties
        /// of an object into a list of key strings.
        /// </summary>
        [System.Serializable]
        internal sealed class PropertyKey : Microsoft.FSharp.Core.FSharpFunc<System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode>, string> {
            [System.Diagnostics.DebuggerNonUserCode]
            internal PropertyKey() { }
            /// <summary>
            /// A null node value does not matter here, because only the Key is read.
            /// </summary>
            public override string Invoke(System.Collections.Generic.KeyValuePair<string, System.Text.Json.Nodes.JsonNode> p) { return (p.Key); }
            /// <summary>
            /// The class holds no state, so one shared instance is enough.
            /// </summary>
            internal static readonly Melronor.Ir.PlantFeatureCompiler.PropertyKey Instance = new Melronor.Ir.PlantFeatureCompiler.PropertyKey();
        }
        /// <summary>
        /// A predicate over (solver, description) entries, such as those in supportedSolvers. It is
        /// true when an entry's solver reference equals the one captured at construction.
        /// </summary>
        [System.Serializable]
        internal sealed class MatchesSolver : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Melronor.Ir.PlantSolverRef, string>, bool> {
            /// <summary>
            /// Set once, by the constructor. Unlike the other function objects there is no shared
            /// Instance, so each selection needs its own MatchesSolver.
            /// </summary>
            public Melronor.Ir.PlantSolverRef selected;
            [System.Diagnostics.DebuggerNonUserCode]
            internal MatchesSolver(Melronor.Ir.PlantSolverRef selected) { this.selected = selected; }
            /// <summary>
            /// Only the solver reference is compared. The description is read but never used, so
            /// two entries with the same reference match no matter what their text says.
            /// </summary>
            public override bool Invoke(System.Tuple<Melronor.Ir.PlantSolverRef, string> _arg1) {
                Melronor.Ir.PlantSolverRef tupledArg = _arg1.Item1;
                string _ = _arg1.Item2;
                // Compares the reference with F# generic equality, which goes through the
                // comparer-taking Equals overload.
                return ((tupledArg).Equals(selected, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer));
            }
        }
        /// <summary>
        /// Does the same projection as JointName: a joint goes in and its Id comes out.
        /// </summary>
        [System.Serializable]
        internal sealed class JointNameSelector : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.PlantFeatureJoint, string> {
            [System.Diagnostics.DebuggerNonUserCode]
            internal JointNameSelector() { }
            public override string Invoke(Melronor.Ir.PlantFeatureJoint x) { return x.Id; }
            /// <summary>
            /// Another shared stateless instance, set up like JointName.Instance.
            /// </summary>
            internal static readonly Melronor.Ir.PlantFeatureCompiler.JointNameSelector Instance = new Melronor.Ir.PlantFeatureCompiler.JointNameSelector();
        }
    }
}
namespace Melronor.Ir
{
    /// <summary>
    /// Holds the values that PlantFeatureCompiler.empty and PlantFeatureCompiler.supportedSolvers
    /// return. Because these are static readonly fields, every caller receives the same instances.
    /// </summary>
    internal static class PlantFeatureDefaults
    {
        /// <summary>
        /// The schema tag "melronor-plant-features/1" is fixed here. The lists follow in this order:
        /// pneumatics, conveyors, serial chains, sync groups and four-bars.
        /// </summary>
        internal static readonly Melronor.Ir.PlantFeatures EmptyFeatures = new Melronor.Ir.PlantFeatures("melronor-plant-features/1",
  Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.PlantPneumatic>.Empty,
  Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.PlantConveyor>.Empty, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.PlantSerialChain>.Empty,
  Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.PlantSyncGroup>.Empty, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.PlantFourBar>.Empty);
        /// <summary>
        /// Six supported solvers, in this order: pneumatic valve stroke, Coulomb conveyor, DH
        /// forward kinematics, DLS inverse kinematics, synchronized PTP and planar four-bar. The
        /// first two carry version "1" and the rest carry "1.0.0". Version strings are compared as
        /// plain text, so a reference to ("PNEUMATIC_VALVE_STROKE", "1.0.0") does not equal the
        /// first entry. All six Ids differ, so their SolverKey pairs are unique.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<Tuple<Melronor.Ir.PlantSolverRef, string>> SupportedSolverList = Microsoft.FSharp.Collections.FSharpList<Tuple<Melronor.Ir.PlantSolverRef, string>>.Cons(Tuple.Create(new Melronor.Ir.PlantSolverRef("PNEUMATIC_VALVE_STROKE", "1"), "5/2 monostable, bistable and 5/3 closed center; declared stroke-speed sequence model"), Microsoft.FSharp.Collections.FSharpList<Tuple<Melronor.Ir.PlantSolverRef, string>>.Cons(Tuple.Create(new Melronor.Ir.PlantSolverRef("COULOMB_INELASTIC_1D", "1"), "Forward disjoint conveyor chains; Coulomb belt traction and inelastic product/gate contact"), Microsoft.FSharp.Collections.FSharpList<Tuple<Melronor.Ir.PlantSolverRef, string>>.Cons(Tuple.Create(new Melronor.Ir.PlantSolverRef("STANDARD_DH_FK", "1.0.0"), "Standard DH serial revolute/prismatic chain"), Microsoft.FSharp.Collections.FSharpList<Tuple<Melronor.Ir.PlantSolverRef, string>>.Cons(Tuple.Create(new Melronor.Ir.PlantSolverRef("DLS_IK", "1.0.0"), "Bounded numerical XYZ or XYZ_RPY solve; explicit failure output"), Microsoft.FSharp.Collections.FSharpList<Tuple<Melronor.Ir.PlantSolverRef, string>>.Cons(Tuple.Create(new Melronor.Ir.PlantSolverRef("SYNCHRONIZED_PTP", "1.0.0"), "Common-time joint-space PTP with axis limits and group stop"), Microsoft.FSharp.Collections.FSharpList<Tuple<Melronor.Ir.PlantSolverRef, string>>.Cons(Tuple.Create(new Melronor.Ir.PlantSolverRef("PLANAR_FOUR_BAR", "1.0.0"), "Planar four-bar closure with explicit assembly branch"), Microsoft.FSharp.Collections.FSharpList<Tuple<Melronor.Ir.PlantSolverRef, string>>.Empty))))));
    }
}
