using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// The HMI symbol table of the lowered PLC program: for each work whose six status roles all
    /// resolve, its row of PLC symbols; the HMI plan of the IO binding; and every declared variable.
    /// </summary>
    public static CanonicalHmiSymbolTable resolveCanonicalHmiSymbolTable(SdfDocument doc, ControlProjectIr ir)
    {
      LoweredPlcBundle bundle = lowerProject(doc, ir);
      FSharpSet<string> declared = new FSharpSet<string>(ListModule.Map(FSharpFunc<PlcVarSpec, string>.FromConverter(v => v.name), bundle.Variables));
      FSharpMap<string, FSharpList<PlcVarSpec>> byOwnerRole = MapModule.OfList(ListModule.GroupBy(FSharpFunc<PlcVarSpec, string>.FromConverter(v => v.OwnerWorkId), bundle.Variables));
      FSharpMap<string, CanonicalWorkHmiSymbolRow> rows = MapModule.Empty<string, CanonicalWorkHmiSymbolRow>();
      foreach (IrWork w in ir.Works)
      {
        FSharpOption<CanonicalWorkHmiSymbolRow> row = TryBuildWorkHmiSymbolRow(bundle, declared, byOwnerRole, w);
        if (row != null)
        {
          rows = rows.Add(w.Id, row.Value);
        }
      }
      return new CanonicalHmiSymbolTable(rows, bundle.IoPlan.HmiPlan, declared);
    }
  }
}
