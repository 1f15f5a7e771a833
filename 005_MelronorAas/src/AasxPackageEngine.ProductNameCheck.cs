/*
 * Tests F# lists for membership: a project product accepted by a name matcher, or an exact string
 * value.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
  internal static bool HasProductNamed(Melronor.Core.SdfDocument sdf, string tn)
  {
    return ListModule.Exists(new AasxPackageEngine.ProductNameMatcher(tn), sdf.Project.Products);
  }

  internal static bool ContainsValue<a>(string value, a e, FSharpList<string> xs1)
  {
    while (true)
    {
      // A null tail marks the empty list, ending the search with false.
      if (xs1.TailOrNull == null)
        return false;
      FSharpList<string> tlOrNull = xs1;
      FSharpList<string> tail = tlOrNull.TailOrNull;
      string headOrDefault = tlOrNull.HeadOrDefault;
      // Ordinal, case-sensitive match.
      if (string.Equals(value, headOrDefault))
        return true;
      xs1 = tail;
    }
  }
}
