using System;

namespace Melronor.Export.CadTwinMedia;

/// <summary>
/// Sorts component by component in QX, QY, QZ, QW order, so q and -q are different rotations here
/// and also unequal.
/// </summary>
[Serializable]
public sealed record SceneQuaternion(double QX, double QY, double QZ, double QW) : IComparable<SceneQuaternion>, IComparable
{
    public int CompareTo(SceneQuaternion obj)
    {
        if (obj is null)
        {
            return 1;
        }
        int result = QX.CompareTo(obj.QX);
        if (result != 0)
        {
            return result;
        }
        result = QY.CompareTo(obj.QY);
        if (result != 0)
        {
            return result;
        }
        result = QZ.CompareTo(obj.QZ);
        if (result != 0)
        {
            return result;
        }
        return QW.CompareTo(obj.QW);
    }

    /// <summary>
    /// Null sorts first; any other non-quaternion object throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((SceneQuaternion)obj);
    }
}
