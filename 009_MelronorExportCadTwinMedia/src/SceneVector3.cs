/*
 * Holds a three-component vector with record value equality and an order by X, then Y, then Z. The
 * structural comparison goes to the shared ordering, while structural equality and hashing keep
 * the record's own.
 */
using System;
using System.Collections;

namespace Melronor.Export.CadTwinMedia;

[Serializable]
public sealed record SceneVector3(double X, double Y, double Z) : IComparable<SceneVector3>, IComparable, IStructuralComparable, IStructuralEquatable
{
    public int CompareTo(SceneVector3 obj)
    {
        if (obj is null)
        {
            return 1;
        }
        // The first unequal component decides under double.CompareTo, so (1,5,0) sorts before
        // (2,0,0) on X alone.
        int result = X.CompareTo(obj.X);
        if (result != 0)
        {
            return result;
        }
        result = Y.CompareTo(obj.Y);
        if (result != 0)
        {
            return result;
        }
        return Z.CompareTo(obj.Z);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((SceneVector3)obj);
    }

    /// <summary>
    /// Structural forms used by the records that hold a vector: the caller's comparer settles NaN.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        return obj is null ? 1 : App.Lookup.SceneOrdering.CompareVector3With(comp, this, (SceneVector3)obj, null);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        return GetHashCode();
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Any argument that is not a SceneVector3 becomes null and compares unequal, and comp
        // plays no part.
        return Equals(obj as SceneVector3);
    }
}
