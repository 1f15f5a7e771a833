using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Vec3 = System.Tuple<double, double, double>;
using JointSpec = System.Tuple<int, string, string, string, double, double, double, System.Tuple<Melronor.Aas.AasElementNode>>;

namespace Melronor.Aas;

/// <summary>
/// Port frames, joints and motion-binding references of a TwinInstance (see BuildTwinInstance).
/// A declared joint spec is (index, joint name, joint reference as written, claimed joint id,
/// minimum limit, maximum limit, home position, joint node).
/// </summary>
public static partial class AasType2Model
{
    static Vec3 Vec3Or(JsonObject o, FSharpList<string> names, Vec3 fallback)
    {
        FSharpOption<Vec3> v = tryParseVec3Floats(1.0, tryGetPropCi(o, names));
        return v != null ? v.Value : fallback;
    }

    static double FloatOr(JsonObject o, FSharpList<string> names, double fallback)
    {
        FSharpOption<double> v = tryGetFloatCi(o, names);
        return v != null ? v.Value : fallback;
    }

    /// <summary>One PortFrame: PortName, Position, NormalAxis and PortUpAxis (idShort UpAxis).</summary>
    internal static AasElementNode PortFrameNode(string portName, JsonObject o)
    {
        Vec3 pos = o == null ? new Vec3(0.0, 0.0, 0.0) : Vec3Or(o, ListModule.OfArray(new string[3] { "positionMm", "position", "translation" }), new Vec3(0.0, 0.0, 0.0));
        Vec3 normal = o == null ? new Vec3(0.0, 0.0, -1.0) : Vec3Or(o, ListModule.OfArray(new string[3] { "normalAxis", "normal", "direction" }), new Vec3(0.0, 0.0, -1.0));
        Vec3 up = o == null ? new Vec3(0.0, 1.0, 0.0) : Vec3Or(o, ListModule.OfArray(new string[3] { "upAxis", "portUpAxis", "up" }), new Vec3(0.0, 1.0, 0.0));
        FSharpList<AasElementNode> fields = ListModule.OfArray(new AasElementNode[4]
        {
            propStr("PortName", null, portName),
            Vec3Element("Position", "Position", null, pos.Item1, pos.Item2, pos.Item3),
            Vec3Element("NormalAxis", "NormalAxis", null, normal.Item1, normal.Item2, normal.Item3),
            Vec3Element("PortUpAxis", "UpAxis", null, up.Item1, up.Item2, up.Item3)
        });
        return AasElementNode.NewAasSmc(makeScopedIdShort("PortFrame", "PortFrame_" + portName), FSharpOption<string>.Some(portName), ensureUniqueSiblings(fields));
    }

    /// <summary>One Joint collection, in the field order of the Joint concept.</summary>
    internal static AasElementNode JointNode(string jointId, string display, string jointType, string nodePath, Vec3 axis, Vec3 pivot, double minLimit, double maxLimit, double home, double maxSpeed)
    {
        FSharpList<AasElementNode> fields = ListModule.OfArray(new AasElementNode[9]
        {
            propStr("JointName", null, jointId),
            propStr("JointType", null, jointType),
            propStr("TargetNodePath", null, nodePath),
            Vec3Element("Axis", "Axis", null, axis.Item1, axis.Item2, axis.Item3),
            Vec3Element("Pivot", "Pivot", null, pivot.Item1, pivot.Item2, pivot.Item3),
            propDouble("MinLimit", null, minLimit),
            propDouble("MaxLimit", null, maxLimit),
            propDouble("HomePosition", null, home),
            propDouble("MaxSpeed", null, maxSpeed)
        });
        return AasElementNode.NewAasSmc(jointId, FSharpOption<string>.Some(display), ensureUniqueSiblings(fields));
    }

    /// <summary>A port frame from an entry of the ports array; unnamed ports are numbered by position.</summary>
    [Serializable]
    internal sealed class PortFrameBuilder : OptimizedClosures.FSharpFunc<int, JsonObject, AasElementNode>
    {
        internal static readonly PortFrameBuilder PortFrameBuilderInstance = new PortFrameBuilder();

        internal PortFrameBuilder()
        {
        }

        public override AasElementNode Invoke(int idx, JsonObject o)
        {
            FSharpOption<string> name = tryGetStrCi(o, ListModule.OfArray(new string[3] { "portName", "name", "id" }));
            return PortFrameNode(name != null ? name.Value : "port_" + (idx + 1).ToString(CultureInfo.InvariantCulture), o);
        }
    }

    /// <summary>A port frame from a keyed "frames" entry: the key names the port; non-objects are skipped.</summary>
    [Serializable]
    internal sealed class PortFrameEntryBuilder : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<AasElementNode>>
    {
        internal static readonly PortFrameEntryBuilder PortFrameEntryBuilderInstance = new PortFrameEntryBuilder();

        internal PortFrameEntryBuilder()
        {
        }

        public override FSharpOption<AasElementNode> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            if (string.IsNullOrWhiteSpace(kv.Key) || !(kv.Value is JsonObject o))
            {
                return null;
            }
            return FSharpOption<AasElementNode>.Some(PortFrameNode(kv.Key.Trim(), o));
        }
    }

    static string CanonicalJointType(string raw)
    {
        foreach (string t in new string[4] { "Prismatic", "Revolute", "Continuous", "Path" })
        {
            if (string.Equals(t, raw, StringComparison.OrdinalIgnoreCase))
            {
                return t;
            }
        }
        return raw;
    }

    /// <summary>
    /// A declared joint: its id is claimed as "Joint_&lt;ref&gt;" (kept when the reference already
    /// starts with Joint_), the home position defaults to the minimum limit.
    /// </summary>
    [Serializable]
    internal sealed class CustomJointIdBuilder : OptimizedClosures.FSharpFunc<int, JsonObject, JointSpec>
    {
        public FSharpFunc<string, string> claimJointId;

        internal CustomJointIdBuilder(FSharpFunc<string, string> claimJointId)
        {
            this.claimJointId = claimJointId;
        }

        public override JointSpec Invoke(int idx, JsonObject o)
        {
            FSharpOption<string> nameOpt = tryGetStrCi(o, ListModule.OfArray(new string[2] { "jointName", "name" }));
            FSharpOption<string> refOpt = tryGetStrCi(o, ListModule.OfArray(new string[2] { "jointId", "id" }));
            string jointRef = refOpt != null ? refOpt.Value : (nameOpt != null ? nameOpt.Value : "Joint_" + (idx + 1).ToString(CultureInfo.InvariantCulture));
            string jointName = nameOpt != null ? nameOpt.Value : jointRef;
            string jointId = claimJointId.Invoke(jointRef.StartsWith("Joint_", StringComparison.OrdinalIgnoreCase) ? jointRef : "Joint_" + jointRef);
            FSharpOption<string> typeOpt = tryGetStrCi(o, ListModule.OfArray(new string[3] { "jointType", "type", "kind" }));
            FSharpOption<string> nodeOpt = tryGetStrCi(o, ListModule.OfArray(new string[5] { "targetNodePath", "nodePath", "nodeName", "gltfNode", "node" }));
            double minLimit = FloatOr(o, ListModule.OfArray(new string[2] { "minLimit", "min" }), 0.0);
            double maxLimit = FloatOr(o, ListModule.OfArray(new string[2] { "maxLimit", "max" }), 100.0);
            double home = FloatOr(o, ListModule.OfArray(new string[3] { "homePosition", "home", "initial" }), minLimit);
            double maxSpeed = FloatOr(o, ListModule.OfArray(new string[2] { "maxSpeed", "speed" }), 200.0);
            AasElementNode node = JointNode(jointId, jointName, typeOpt != null ? CanonicalJointType(typeOpt.Value) : "Prismatic", nodeOpt != null ? nodeOpt.Value : "Node_" + jointName,
                Vec3Or(o, ListModule.OfArray(new string[1] { "axis" }), new Vec3(1.0, 0.0, 0.0)),
                Vec3Or(o, ListModule.OfArray(new string[2] { "pivotMm", "pivot" }), new Vec3(0.0, 0.0, 0.0)),
                minLimit, maxLimit, home, maxSpeed);
            return new JointSpec(idx, jointName, jointRef, jointId, minLimit, maxLimit, home, new Tuple<AasElementNode>(node));
        }
    }

    /// <summary>
    /// The default prismatic joint of a work (stroke 0..100, home 0); a source name that several
    /// works share is qualified by the flow.
    /// </summary>
    [Serializable]
    internal sealed class DefaultJointBuilder : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<IrWork, int, string, AasElementNode>>
    {
        public FSharpFunc<string, string> claimJointId;

        public FSharpMap<string, int> countBySource;

        internal DefaultJointBuilder(FSharpFunc<string, string> claimJointId, FSharpMap<string, int> countBySource)
        {
            this.claimJointId = claimJointId;
            this.countBySource = countBySource;
        }

        public override Tuple<IrWork, int, string, AasElementNode> Invoke(int idx, IrWork w)
        {
            FSharpOption<int> count = MapModule.TryFind(w.SourceName, countBySource);
            bool shared = count != null && count.Value > 1 && !string.IsNullOrWhiteSpace(w.FlowName) && !string.Equals(w.FlowName, "root");
            string jointId = claimJointId.Invoke(shared ? "Joint_" + w.FlowName + "_" + w.SourceName : "Joint_" + w.SourceName);
            AasElementNode node = JointNode(jointId, w.SourceName, "Prismatic", "Node_" + w.SourceName, new Vec3(1.0, 0.0, 0.0), new Vec3(0.0, 0.0, 0.0), 0.0, 100.0, 0.0, 200.0);
            return new Tuple<IrWork, int, string, AasElementNode>(w, idx, jointId, node);
        }
    }

    /// <summary>The joint whose name is exactly the target.</summary>
    [Serializable]
    internal sealed class MatchesJointName : FSharpFunc<JointSpec, bool>
    {
        public string targetJointName;

        internal MatchesJointName(string targetJointName)
        {
            this.targetJointName = targetJointName;
        }

        public override bool Invoke(JointSpec spec) => string.Equals(spec.Item2, targetJointName);
    }

    /// <summary>The joint whose claimed id is exactly the target.</summary>
    [Serializable]
    internal sealed class MatchesClaimedJointId : FSharpFunc<JointSpec, bool>
    {
        public string targetJointName;

        internal MatchesClaimedJointId(string targetJointName)
        {
            this.targetJointName = targetJointName;
        }

        public override bool Invoke(JointSpec spec) => string.Equals(spec.Item4, targetJointName);
    }

    /// <summary>
    /// The joint written as the target reference, or whose claimed id is the scoped target id
    /// (case-insensitive, as ids are claimed).
    /// </summary>
    [Serializable]
    internal sealed class MatchesJointRef : FSharpFunc<JointSpec, bool>
    {
        public string targetJointName;

        public string scopedId;

        internal MatchesJointRef(string targetJointName, string scopedId)
        {
            this.targetJointName = targetJointName;
            this.scopedId = scopedId;
        }

        public override bool Invoke(JointSpec spec) =>
            string.Equals(spec.Item3, targetJointName, StringComparison.OrdinalIgnoreCase) || string.Equals(spec.Item4, scopedId, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>As MatchesJointRef, for joints whose index no earlier binding has claimed.</summary>
    [Serializable]
    internal sealed class MatchesUnclaimedJointRef : FSharpFunc<JointSpec, bool>
    {
        public HashSet<int> claimedCustomJointIndices;

        public string targetJointName;

        public string scopedId;

        internal MatchesUnclaimedJointRef(HashSet<int> claimedCustomJointIndices, string targetJointName, string scopedId)
        {
            this.claimedCustomJointIndices = claimedCustomJointIndices;
            this.targetJointName = targetJointName;
            this.scopedId = scopedId;
        }

        public override bool Invoke(JointSpec spec) =>
            !claimedCustomJointIndices.Contains(spec.Item1) && new MatchesJointRef(targetJointName, scopedId).Invoke(spec);
    }

    /// <summary>
    /// The reference nodes of one motion binding: the MotionSource reference (a work, variable or
    /// observe of the sequence submodel the source resolves in), the TargetJoint reference into
    /// this instance's Joints list, and the duration: a DurationSource reference to the bound
    /// work's duration property, else DurationMode Fixed.
    /// </summary>
    internal static Tuple<FSharpOption<AasElementNode>, FSharpOption<AasElementNode>, AasElementNode> BuildMotionSourceNodes(FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, string ownerArtifactsSmId, int instIdx, FSharpList<AasElementNode> jointNodes, FSharpMap<string, int> jointIdxByIdShort, FSharpOption<SystemSeqRefIndex> hostIdxOpt, FSharpOption<IrWork> workOpt, FSharpOption<int> jointIdxOpt, string sourceKind, string sourceRef, string targetJointName, string durationLabel)
    {
        static string Idx(int i) => i.ToString(CultureInfo.InvariantCulture);

        FSharpList<Tuple<string, string>> workKeys = null;
        FSharpOption<AasElementNode> sourceNode = null;
        bool isWork = string.Equals(sourceKind, "Work", StringComparison.OrdinalIgnoreCase);
        if (isWork)
        {
            FSharpOption<Tuple<SystemSeqRefIndex, int, int, bool>> resolved = ResolveSourceReference(refIndexBySysName, hostIdxOpt, sourceRef);
            if (resolved == null && workOpt != null)
            {
                resolved = ResolveSourceReference(refIndexBySysName, hostIdxOpt, workOpt.Value.Id);
            }
            if (resolved != null)
            {
                Tuple<SystemSeqRefIndex, int, int, bool> r = resolved.Value;
                workKeys = workCoordKeys(r.Item1.SubmodelId, new Tuple<int, int, bool>(r.Item2, r.Item3, r.Item4));
                sourceNode = FSharpOption<AasElementNode>.Some(makeModelRefWithConcept("MotionSource", "Source", null, workKeys));
            }
        }
        else if (hostIdxOpt != null && !string.IsNullOrWhiteSpace(sourceRef))
        {
            bool isObserve = string.Equals(sourceKind, "Observe", StringComparison.OrdinalIgnoreCase);
            SystemSeqRefIndex host = hostIdxOpt.Value;
            FSharpOption<int> idx = MapModule.TryFind(sourceRef.Trim(), isObserve ? host.obsIndexByName : host.varIndexByName);
            if (idx != null)
            {
                sourceNode = FSharpOption<AasElementNode>.Some(makeModelRefWithConcept("MotionSource", "Source", null, ListModule.OfArray(new Tuple<string, string>[3]
                {
                    Tuple.Create("Submodel", host.submodelId),
                    Tuple.Create("SubmodelElementList", isObserve ? "Observes" : "Variables"),
                    Tuple.Create("SubmodelElementCollection", Idx(idx.Value))
                })));
            }
        }

        FSharpOption<int> jointIdx = jointIdxOpt ?? (string.IsNullOrWhiteSpace(targetJointName) ? null : MapModule.TryFind(targetJointName, jointIdxByIdShort));
        FSharpOption<AasElementNode> jointNode = null;
        if (jointIdx != null && jointIdx.Value >= 0 && jointIdx.Value < jointNodes.Length && !string.IsNullOrWhiteSpace(ownerArtifactsSmId))
        {
            jointNode = FSharpOption<AasElementNode>.Some(makeModelRefWithConcept("TargetJoint", "TargetJoint", null, ListModule.OfArray(new Tuple<string, string>[6]
            {
                Tuple.Create("Submodel", ownerArtifactsSmId),
                Tuple.Create("SubmodelElementCollection", "ControlArtifacts"),
                Tuple.Create("SubmodelElementList", "TwinInstances"),
                Tuple.Create("SubmodelElementCollection", Idx(instIdx)),
                Tuple.Create("SubmodelElementList", "Joints"),
                Tuple.Create("SubmodelElementCollection", Idx(jointIdx.Value))
            })));
        }

        AasElementNode durationNode = workKeys != null && string.Equals(durationLabel, "Duration")
            ? makeModelRefWithConcept("DurationSource", "DurationSource", null, ListModule.Append(workKeys, ListModule.OfArray(new Tuple<string, string>[1] { Tuple.Create("Property", durationLabel) })))
            : propStr("DurationMode", null, "Fixed");
        return new Tuple<FSharpOption<AasElementNode>, FSharpOption<AasElementNode>, AasElementNode>(sourceNode, jointNode, durationNode);
    }
}
