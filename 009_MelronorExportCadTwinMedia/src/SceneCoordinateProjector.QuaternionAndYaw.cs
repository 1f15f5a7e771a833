using System;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

public static partial class SceneCoordinateProjector
{
    /// <summary>
    /// Unit quaternion of the Euler angles in degrees, applied X, then Y, then Z (intrinsic XYZ, the
    /// order quaternionToEulerXYZ reads back). The arguments come in reverse order: rz, ry, rx.
    /// </summary>
    internal static SceneQuaternion quaternionFromAngles(double rzDeg, double ryDeg, double rxDeg, Unit unitVar)
    {
        double hx = rxDeg * Math.PI / 360.0, hy = ryDeg * Math.PI / 360.0, hz = rzDeg * Math.PI / 360.0;
        double c1 = Math.Cos(hx), c2 = Math.Cos(hy), c3 = Math.Cos(hz);
        double s1 = Math.Sin(hx), s2 = Math.Sin(hy), s3 = Math.Sin(hz);
        return new SceneQuaternion(
            s1 * c2 * c3 + c1 * s2 * s3,
            c1 * s2 * c3 - s1 * c2 * s3,
            c1 * c2 * s3 + s1 * s2 * c3,
            c1 * c2 * c3 - s1 * s2 * s3);
    }

    /// <summary>Heading of a rotation about the up (Y) axis, in radians.</summary>
    internal static double yawRadiansOf(SceneQuaternion q)
    {
        return Math.Atan2(2.0 * (q.QW * q.QY + q.QX * q.QZ), 1.0 - 2.0 * (q.QX * q.QX + q.QY * q.QY));
    }

    /// <summary>
    /// Fallback instance of a Work that no binding places: a logical asset on a 2.35 m pitch along X
    /// by the Work's position in the IR, with identity rotation and unit scale.
    /// </summary>
    internal static SceneInstance logicalInstance(int index, IrWork w)
    {
        return new SceneInstance(w.MintedIds.SceneNodeId, w.MintedIds.SceneNodeId, w.Id, w.QualifiedId, w.SystemName, w.FlowName, "", null, SceneAssetGrade.LogicalAsset, new SceneVector3(index * 2.35, 0.0, 0.0), identity, unitScale, null, null, null, false, "LOGICAL_FALLBACK");
    }

    /// <summary>
    /// Sum of the values the selector finds on the linked instances; None when no instance
    /// declares one, so absence stays distinct from zero.
    /// </summary>
    internal static FSharpOption<T> loopMetric<T>(FSharpList<Tuple<string, SceneInstance>> linked, FSharpFunc<SceneInstance, FSharpOption<T>> selector, FSharpFunc<T, FSharpFunc<T, T>> add, T zero)
    {
        var total = zero;
        var any = false;
        foreach (var pair in linked)
        {
            var value = selector.Invoke(pair.Item2);
            if (value != null)
            {
                total = add.Invoke(total).Invoke(value.Value);
                any = true;
            }
        }
        return any ? FSharpOption<T>.Some(total) : null;
    }

    /// <summary>
    /// (channel, basis) of one direction of a Work: a typed I/O channel first, else the plan
    /// address when the Work's I/O spec text names it, else LOGICAL_UNBOUND.
    /// </summary>
    internal static Tuple<string, string> channelPair(FSharpList<IoChannelBindingV2> typedChannels, IrWork w, string specText, string address, bool isInput)
    {
        var typed = ChannelAddressFor(typedChannels, w, isInput);
        if (typed != null)
        {
            return Tuple.Create(typed.Value, "TYPED_IO_CHANNEL");
        }
        if (SpecMentionsAddress(specText, address))
        {
            return Tuple.Create(address, "DECLARED_IO_SPEC");
        }
        return Tuple.Create("LOGICAL_UNBOUND", "LOGICAL_UNBOUND");
    }
}
