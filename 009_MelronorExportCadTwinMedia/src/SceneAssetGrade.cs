/*
 * Represents three asset grades as shared instances told apart only by an integer tag of 0, 1 or
 * 2, with ordering, equality and hashing all taken from that tag. The text forms map the tag to
 * names, and the non-generic and structural overloads route back to the typed CompareTo and
 * Equals, so each path gives the same answer.
 */
using System;
using System.Collections;

namespace Melronor.Export.CadTwinMedia;

[Serializable]
public sealed class SceneAssetGrade : IEquatable<SceneAssetGrade>, IComparable<SceneAssetGrade>, IComparable, IStructuralComparable, IStructuralEquatable
{
    private static readonly SceneAssetGrade physicalAsset = new SceneAssetGrade(0);
    private static readonly SceneAssetGrade logicalAsset = new SceneAssetGrade(1);
    private static readonly SceneAssetGrade displayPreviewAsset = new SceneAssetGrade(2);

    private readonly int tag;

    internal SceneAssetGrade(int tag)
    {
        this.tag = tag;
    }

    public static SceneAssetGrade PhysicalAsset => physicalAsset;

    public static SceneAssetGrade LogicalAsset => logicalAsset;

    public static SceneAssetGrade DisplayPreviewAsset => displayPreviewAsset;

    public bool IsPhysicalAsset => Tag == 0;

    public bool IsLogicalAsset => Tag == 1;

    public bool IsDisplayPreviewAsset => Tag == 2;

    public int Tag => tag;

    public string Code
    {
        get
        {
            // Any tag other than 1 or 2, including a value passed to the internal constructor,
            // falls through to PHYSICAL.
            return Tag switch
            {
                1 => "LOGICAL",
                2 => "DISPLAY_PREVIEW",
                _ => "PHYSICAL"
            };
        }
    }

    public override string ToString()
    {
        return Tag switch
        {
            1 => "LogicalAsset",
            2 => "DisplayPreviewAsset",
            _ => "PhysicalAsset"
        };
    }

    public int CompareTo(SceneAssetGrade obj)
    {
        if (obj is null)
        {
            return 1;
        }
        // The result is the tag difference, so LogicalAsset against DisplayPreviewAsset gives 1 -
        // 2 = -1, and a null argument sorts below every instance.
        return tag == obj.tag ? 0 : tag - obj.tag;
    }

    public int CompareTo(object obj)
    {
        return CompareTo((SceneAssetGrade)obj);
    }

    public bool Equals(SceneAssetGrade obj)
    {
        return obj is not null && tag == obj.tag;
    }

    public override bool Equals(object obj)
    {
        return obj is SceneAssetGrade other && Equals(other);
    }

    public override int GetHashCode()
    {
        return tag;
    }

    /// <summary>
    /// The comparer is not consulted, and an argument that is not a SceneAssetGrade makes the cast
    /// throw InvalidCastException.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((SceneAssetGrade)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        return tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return Equals(obj);
    }
}
