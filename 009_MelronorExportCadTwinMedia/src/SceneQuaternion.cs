/*
 * Holds a rotation as four doubles, with value equality from the record and a lexicographic order
 * over QX, QY, QZ, then QW. The structural overloads defer to a shared ordering in
 * App.Lookup.SceneOrdering.
 */
using System;
using System.Collections;

namespace Melronor.Export.CadTwinMedia;

[Serializable]
public sealed record SceneQuaternion(double QX, double QY, double QZ, double QW) : IComparable<SceneQuaternion>, IComparable, IStructuralComparable, IStructuralEquatable
{
    public int CompareTo(SceneQuaternion obj)
    {
        if (obj is null)
        {
            return 1;
        }
        // Each component uses double.CompareTo, so NaN sorts below every number and the first
        // unequal component decides; (0,1,0,0) sorts before (0,2,0,0) at QY.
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

    public int CompareTo(object obj)
    {
        return CompareTo((SceneQuaternion)obj);
    }

    /// <summary>
    /// Structural forms used by the records that hold a rotation: QX decides first, the rest go to
    /// the shared ordering with the caller's comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        if (obj is null)
        {
            return 1;
        }
        SceneQuaternion other = (SceneQuaternion)obj;
        int result = QX.CompareTo(other.QX);
        return result != 0 ? result : App.Lookup.SceneOrdering.CompareQuaternionWith(comp, this, other, null);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // The comparer is ignored and the record's own hash is returned.
        return GetHashCode();
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Any other type gives false without calling the shared ordering.
        return obj is SceneQuaternion other && App.Lookup.SceneOrdering.EqualsQuaternion(this, other, null);
    }
}
