/*
 * Appends structured-text lines that set the csid phase register to 2, then, given a token plan
 * and no product, copy each planned field's token and write mask from tsid to csid.
 */
using System;
using System.Globalization;
using System.Text;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen {
  public static partial class CodegenEngine {
    internal static void EmitPhaseRegisterCode(FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, int idxC, string csid, string tsid, FSharpOption<string> productOpt, Unit unitVar) {
      sb.AppendLine($"        C_{csid}_{idxC.ToString(CultureInfo.InvariantCulture)}_PHASE := 2;");
      // F# None arrives as null, so these checks test for a present plan and an absent product.
      if (tokenPlan != null) {
        if (productOpt == null) {
          StTokenPlan plan = tokenPlan.Value;

          foreach (Tuple<string, ScalarKind, ScalarValue> entry in plan.FieldEntries) {
            string fieldName = entry.Item1;
            // Guarding with the tsid write mask leaves csid registers untouched for fields tsid
            // never wrote.
            sb.AppendLine($"        IF {stWorkWriteMaskRegister(tsid, fieldName)} THEN {stWorkTokenRegister(csid, fieldName)} := {stWorkTokenRegister(tsid, fieldName)}; END_IF;");
            sb.AppendLine($"        IF {stWorkWriteMaskRegister(tsid, fieldName)} THEN {stWorkWriteMaskRegister(csid, fieldName)} := TRUE; END_IF;");
            if (plan.OwnMeasFlag) {
              sb.AppendLine($"        IF {stWorkWriteMaskRegister(tsid, fieldName)} THEN {stWorkOwnRegister(csid, fieldName)} := TRUE; {stWorkMeasRegister(csid, fieldName)} := TRUE; END_IF;");
            }
          }

          return;
        }
      }
    }
  }
}
