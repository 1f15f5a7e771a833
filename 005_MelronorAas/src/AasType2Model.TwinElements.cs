using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Vec3 = System.Tuple<double, double, double>;

namespace Melronor.Aas;

public static partial class AasType2Model
{
    /// <summary>A URI-valued property (xs:anyURI), scoped like propStr.</summary>
    public static AasElementNode propUri(string idShort, FSharpOption<string> displayOpt, string v) =>
        AasElementNode.NewAasProp(makeScopedIdShort("Prop", idShort), displayOpt, AasValueType.XsAnyUri, v, true);

    /// <summary>A point or axis: a collection of the double properties X, Y and Z, in that order.</summary>
    internal static AasElementNode Vec3Element(string fallbackStem, string rawId, FSharpOption<string> displayOpt, double x, double y, double z) =>
        AasElementNode.NewAasSmc(makeScopedIdShort(fallbackStem, rawId), displayOpt, ListModule.OfArray(new AasElementNode[3]
        {
            propDouble("X", null, x),
            propDouble("Y", null, y),
            propDouble("Z", null, z)
        }));

    /// <summary>A box: Min takes the first corner and Max the second, as given.</summary>
    internal static AasElementNode AabbElement(string fallbackStem, string rawId, FSharpOption<string> displayOpt, double x0, double y0, double z0, double x1, double y1, double z1) =>
        AasElementNode.NewAasSmc(makeScopedIdShort(fallbackStem, rawId), displayOpt, ListModule.OfArray(new AasElementNode[2]
        {
            Vec3Element("Min", "Min", null, x0, y0, z0),
            Vec3Element("Max", "Max", null, x1, y1, z1)
        }));

    /// <summary>The identity on an optional point: TryPick over candidates takes the first Some.</summary>
    [Serializable]
    internal sealed class Vec3CandidateSelector : FSharpFunc<FSharpOption<Vec3>, FSharpOption<Vec3>>
    {
        internal static readonly Vec3CandidateSelector Instance = new Vec3CandidateSelector();

        internal Vec3CandidateSelector()
        {
        }

        public override FSharpOption<Vec3> Invoke(FSharpOption<Vec3> x) => x;
    }

    /// <summary>Keeps JSON objects; any other node is dropped.</summary>
    [Serializable]
    internal sealed class AsJsonObject : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
    {
        internal static readonly AsJsonObject Instance = new AsJsonObject();

        internal AsJsonObject()
        {
        }

        public override FSharpOption<JsonObject> Invoke(JsonNode n) =>
            n is JsonObject o ? FSharpOption<JsonObject>.Some(o) : null;
    }

    [Serializable]
    internal sealed class SourceNameSelector : FSharpFunc<IrWork, string>
    {
        internal static readonly SourceNameSelector Instance = new SourceNameSelector();

        internal SourceNameSelector()
        {
        }

        public override string Invoke(IrWork w) => w.SourceName;
    }

    /// <summary>The joint node of a declared joint (the last item of its tuple).</summary>
    [Serializable]
    internal sealed class JointNodeSelector : FSharpFunc<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>, AasElementNode>
    {
        internal static readonly JointNodeSelector Instance = new JointNodeSelector();

        internal JointNodeSelector()
        {
        }

        public override AasElementNode Invoke(Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>> j) => j.Rest.Item1;
    }

    /// <summary>The joint node of a default (per-work) joint.</summary>
    [Serializable]
    internal sealed class IrJointNodeSelector : FSharpFunc<Tuple<IrWork, int, string, AasElementNode>, AasElementNode>
    {
        internal static readonly IrJointNodeSelector Instance = new IrJointNodeSelector();

        internal IrJointNodeSelector()
        {
        }

        public override AasElementNode Invoke(Tuple<IrWork, int, string, AasElementNode> j) => j.Item4;
    }

    [Serializable]
    internal sealed class KeyValuePairToTuple : FSharpFunc<KeyValuePair<string, int>, Tuple<string, int>>
    {
        internal static readonly KeyValuePairToTuple Instance = new KeyValuePairToTuple();

        internal KeyValuePairToTuple()
        {
        }

        public override Tuple<string, int> Invoke(KeyValuePair<string, int> kv) => Tuple.Create(kv.Key, kv.Value);
    }
}
