/*
 * Writes the PLC logic IR as JSON through a caller-supplied Utf8JsonWriter, into whatever
 * container the caller has open. For a rung, writeRung opens the object and either passes
 * function-block call rungs to WriteFbCallRung or writes a coil rung. A coil rung's condition tree
 * goes through the recursive writeCond, starting at depth 0. writeTag is a separate entry point
 * for tags and uses writeIoKind. F# option comments become explicit JSON nulls, so the comment key
 * is always present.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Exporters {
  [RequireQualifiedAccess]
  public static class IrJsonEmitter {
    /// <summary>
    /// Any kind that is neither In nor Memory falls through to "Out".
    /// </summary>
    internal static void writeIoKind(System.Text.Json.Utf8JsonWriter w, IoKind kind) {
      if (kind.IsIn) {
        w.WriteStringValue("In");
      }
      else if (kind.IsMemory) {
        w.WriteStringValue("Memory");
      }
      else {
        w.WriteStringValue("Out");
      }
    }
    
    /// <summary>
    /// Writes one complete object with its properties in a fixed order, so the writer must be at a
    /// spot where a value is allowed, such as inside an array or after WritePropertyName.
    /// </summary>
    internal static void writeTag(System.Text.Json.Utf8JsonWriter w, NormalizedTag tag) {
      w.WriteStartObject();
      w.WriteString("deviceAlias", tag.deviceAlias);
      w.WriteString("apiName", tag.apiName);
      w.WritePropertyName("ioKind");
      writeIoKind(w, tag.ioKind);
      w.WriteString("address", tag.address);
      w.WriteString("originalSymbol", tag.originalSymbol);
      FSharpOption<string> comment = tag.comment;
      // An F# None option is null at runtime, so a missing comment is written as an explicit null
      // instead of omitting the key.
      if (comment == null) {
        w.WriteNull("comment");
      }
      else {
        w.WriteString("comment", comment.Value);
      }
      w.WriteEndObject();
    }
    
    internal static void writeCond(System.Text.Json.Utf8JsonWriter w, int depth, CoilCondition cond) {
      // Past depth 200 the whole subtree becomes one Raw object with expr "...". Since writeRung
      // starts at 0, an operand nested 201 levels down collapses into this placeholder, so deep
      // trees stop recursing instead of exhausting the stack.
      if (depth > 200) {
        w.WriteStartObject();
        w.WriteString("type", "Raw");
        w.WriteString("expr", "...");
        w.WriteEndObject();
      }
      else {
        w.WriteStartObject();
        switch (cond) {
          case CoilCondition.NegVar negVar:
            w.WriteString("type", "NegVar");
            w.WriteString("name", negVar._name);
            break;
          case CoilCondition.And and:
            w.WriteString("type", "And");
            w.WritePropertyName("operands");
            w.WriteStartArray();
            // Operands keep their order, and an empty operand list gives an empty array.
            for (int i = 0; i < and._operands.Length; i++) {
              writeCond(w, depth + 1, and._operands[i]);
            }
            w.WriteEndArray();
            break;
          case CoilCondition.Or or:
            w.WriteString("type", "Or");
            w.WritePropertyName("operands");
            w.WriteStartArray();
            for (int i = 0; i < or._operands.Length; i++) {
              writeCond(w, depth + 1, or._operands[i]);
            }
            w.WriteEndArray();
            break;
          case CoilCondition.Not not:
            w.WriteString("type", "Not");
            // Not has a single operand, written as a nested object rather than an array.
            w.WritePropertyName("operand");
            writeCond(w, depth + 1, not._operand);
            break;
          case CoilCondition.Rising rising:
            w.WriteString("type", "Rising");
            w.WriteString("name", rising._name);
            break;
          case CoilCondition.Falling falling:
            w.WriteString("type", "Falling");
            w.WriteString("name", falling._name);
            break;
          case CoilCondition.Raw raw:
            w.WriteString("type", "Raw");
            w.WriteString("expr", raw._expr);
            break;
          // Cases without their own type pattern land here: the two flag checks run first, and
          // whatever remains is cast to Var.
          default:
            if (cond.IsAlwaysTrue) {
              w.WriteString("type", "AlwaysTrue");
            }
            else if (cond.IsAlwaysFalse) {
              w.WriteString("type", "AlwaysFalse");
            }
            else {
              CoilCondition.Var variable = (CoilCondition.Var)cond;
              w.WriteString("type", "Var");
              w.WriteString("name", variable._name);
            }
            break;
        }
        w.WriteEndObject();
      }
    }
    
    /// <summary>
    /// Writes properties only, with no start or end object, because writeRung opens and closes the
    /// enclosing object. Both binding lists become arrays of {port, var} objects in list order.
    /// </summary>
    internal static void WriteFbCallRung(System.Text.Json.Utf8JsonWriter w, Rung rung, Unit unitVar) {
      FbCall call = ((Rung.FbCallRung)rung).item;
      w.WriteString("type", "FbCallRung");
      w.WriteString("instanceName", call.instanceName);
      w.WriteString("fbType", call.fbType);
      w.WritePropertyName("inputBindings");
      w.WriteStartArray();
      foreach (Tuple<string, string> binding in call.inputBindings) {
        w.WriteStartObject();
        w.WriteString("port", binding.Item1);
        w.WriteString("var", binding.Item2);
        w.WriteEndObject();
      }
      w.WriteEndArray();
      w.WritePropertyName("outputBindings");
      w.WriteStartArray();
      foreach (Tuple<string, string> binding in call.outputBindings) {
        w.WriteStartObject();
        w.WriteString("port", binding.Item1);
        w.WriteString("var", binding.Item2);
        w.WriteEndObject();
      }
      w.WriteEndArray();
      FSharpOption<string> comment = call.comment;
      if (comment == null) {
        w.WriteNull("comment");
      }
      else {
        w.WriteString("comment", comment.Value);
      }
    }
    
    internal static void writeRung(System.Text.Json.Utf8JsonWriter w, Rung rung) {
      w.WriteStartObject();
      // Any rung that is not an FbCallRung is taken to be a CoilRung, and the cast below is the
      // only check.
      if (rung is Rung.FbCallRung) {
        WriteFbCallRung(w, rung, null);
      }
      else {
        Rung.CoilRung coilRung = (Rung.CoilRung)rung;
        CoilCondition cond = coilRung._cond;
        FSharpOption<string> comment = coilRung._comment;
        string bit = coilRung._bit;
        w.WriteString("type", "CoilRung");
        w.WriteString("bit", bit);
        w.WritePropertyName("cond");
        writeCond(w, 0, cond);
        if (comment == null) {
          w.WriteNull("comment");
        }
        else {
          w.WriteString("comment", comment.Value);
        }
      }
      w.WriteEndObject();
    }
  }
}
