using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime {

  internal static partial class XilsDivergenceSourceMap {

    /// <summary>
    /// The rung a divergence is reported against: the first of the candidates in RungRankKey
    /// order (stage rank, then rung index), named "stage:index". No candidate gives None.
    /// </summary>
    internal static FSharpOption<string> pickPreferredRung(FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs) {
      if (rungs.IsEmpty) {
        return null;
      }
      Melronor.Codegen.TypedPlcIr.PlcRungSpec best = ListModule.Head(ListModule.SortBy(RungRankKey.Instance, rungs));
      return FSharpOption<string>.Some(best.Stage + ":" + best.Index.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>An IR name as the authoring model holds it: without surrounding blanks, "" for none.</summary>
    internal static string hol(string name) {
      return (name ?? "").Trim();
    }
  }
}
