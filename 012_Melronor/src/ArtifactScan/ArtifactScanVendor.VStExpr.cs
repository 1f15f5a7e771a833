using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
  internal abstract partial class VStExpr
  {
    public int CompareTo(object obj, IComparer comp) => CompareTo((VStExpr)obj);

    /// <summary>Same case and equal fields; nested values compare with comp.</summary>
    internal bool Equals(VStExpr obj, IEqualityComparer comp)
    {
      if ((object)obj == null || Tag != obj.Tag) return false;
      switch (this)
      {
        case EVar v: return string.Equals(v.Name2, ((EVar)obj).Name2);
        case EMember m: return string.Equals(m._baseName, ((EMember)obj)._baseName) && string.Equals(m._memberName, ((EMember)obj)._memberName);
        case EUnary u: return string.Equals(u.Op, ((EUnary)obj).Op) && u._inner.Equals(((EUnary)obj)._inner, comp);
        case EBinary b: return string.Equals(b.Op, ((EBinary)obj).Op) && b.Left2.Equals(((EBinary)obj).Left2, comp) && b.Right2.Equals(((EBinary)obj).Right2, comp);
        default: return ((EConst)this).Value.Equals(((EConst)obj).Value, comp);
      }
    }

    public bool Equals(VStExpr obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
  }
}
