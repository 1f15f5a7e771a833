/*
 * Turns a control-project IR into PLC output: IEC structured text, and a PLCopen TC6 XML project
 * that embeds that text next to a generated ladder body. Both public entry points first pass the
 * IR through projectForPlcCodegen and work only on the projected copy. Guard text is compiled into
 * ScalarExpression trees, and ExpressionToSt renders them recursively, with ScalarValueToSt and
 * ScalarKindToSt as the leaves. generatePlcopenXml calls generateSt5Zone for the ST section and
 * builds per-work variables and rungs, escaping every text it places inside XML. The small
 * FSharpFunc subclasses at the end let C# code pass functions to F# list operations.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen {
  public static partial class CodegenEngine {
    /// <summary>
    /// The call-execution check runs on the projected IR before any emitter is built. The same
    /// projected IR and the input environment are shared by the initial-value, finite-state and
    /// call guard emitters and by the token plan, so all of them see one view of the project.
    /// </summary>
    public static string generateSt5Zone(global::Melronor.Ir.ControlProjectIr ir, string targetProfile) {
      var plcSafeIr = CodegenEngine.projectForPlcCodegen(ir);
      CodegenEngine.requireCallExecutionSupported(plcSafeIr);
      var inputEnvironment = global::Melronor.Ir.ClosedInitialGuard.environment(plcSafeIr);
      return CodegenEngine.generateSt5ZoneProfile(plcSafeIr, targetProfile, new InitialValueFlag(plcSafeIr), new FiniteStateGuardEmitter(plcSafeIr, inputEnvironment), new CallGuardEmitter(plcSafeIr, inputEnvironment), CodegenEngine.stTokenPlan(plcSafeIr, inputEnvironment));
    }

    /// <summary>
    /// Maps a scalar kind tag to an ST type name. Tag 0 and any unknown tag fall to BOOL, while tag
    /// 4 (string) is rejected because this profile emits only numeric and boolean guards.
    /// </summary>
    internal static string ScalarKindToSt(global::Melronor.Ir.ScalarKind kind) {
      switch (kind.Tag) {
        case 1:
          return "DINT";
        case 2:
          return "REAL";
        case 3:
          return "LREAL";
        case 4:
          throw new InvalidOperationException("PLC_PROGRAM_UNSUPPORTED: STRING guards are not supported by this numeric PLC profile");
        case 0:
        default:
          return "BOOL";
      }
    }

    /// <summary>
    /// Renders a typed literal as ST text, always with the invariant culture so the decimal
    /// separator is a dot.
    /// </summary>
    internal static string ScalarValueToSt(global::Melronor.Ir.ScalarValue scalarValue) {
      switch (scalarValue.Tag) {
        case 0: {
          var booleanValue = (global::Melronor.Ir.ScalarValue.BooleanValue)scalarValue;
          var value = booleanValue.Item;
          return value ? "TRUE" : "FALSE";
        }
        case 1: {
          var integerValue = (global::Melronor.Ir.ScalarValue.IntegerValue)scalarValue;
          var value = integerValue.Item;
          return value.ToString((string)null, System.Globalization.CultureInfo.InvariantCulture);
        }
        case 2: {
          var realValue = (global::Melronor.Ir.ScalarValue.RealValue)scalarValue;
          // The "R" format round-trips the value, but a whole number prints without a point. For
          // example, 5.0 gives "5", which becomes "5.0" so that ST reads it as a real and not an
          // integer, while "1E+20" is kept as it is.
          var text = realValue.Item.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
          return (text.Contains('.') || text.Contains('E')) ? text : text + ".0";
        }
        case 3: {
          var lrealValue = (global::Melronor.Ir.ScalarValue.LRealValue)scalarValue;
          var text = lrealValue.Item.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
          var literal = (text.Contains('.') || text.Contains('E') || text.Contains('e')) ? text : text + ".0";
          // LREAL literals get an explicit type prefix, so 2.5 is emitted as LREAL#2.5.
          return ("LREAL#" + literal);
        }
        default:
          throw new InvalidOperationException("PLC_PROGRAM_UNSUPPORTED: A finite typed scalar literal is required");
      }
    }

    /// <summary>
    /// Adds the compiled form of an optional guard to the caller's list. A missing guard (None is
    /// null) adds nothing, and a guard that fails to compile (result tag 1) is also skipped
    /// quietly, unlike WorkGuardToSt, which throws.
    /// </summary>
    internal static void AppendCompiledGuard(global::Melronor.Ir.ControlProjectIr ir, FSharpList<global::Melronor.Ir.ScalarBinding> bindings, List<global::Melronor.Ir.ScalarExpression> compiled, string scope, FSharpOption<string> guardSource) {
      if (!(null != guardSource)) {
        return;
      }
      var source = guardSource.Value;
      var compileResult = global::Melronor.Ir.TypedInput.compileExecutionGuard(ir.LanguageVersion, scope, bindings, source);
      if (compileResult.Tag == 1) {
        return;
      }
      compiled.Add(compileResult.ResultValue);
    }

    /// <summary>
    /// Gathers the names of bound references in left-to-right order. Duplicates are kept, and
    /// literals and unbound references add nothing.
    /// </summary>
    internal static FSharpList<string> CollectBoundNames(global::Melronor.Ir.ScalarExpression expression) {
      while (true) {
        switch (expression.Tag) {
          case 2: {
            var boundReference = (global::Melronor.Ir.ScalarExpression.ScalarBoundReference)expression;
            var name = boundReference.Item1;
            return FSharpList<string>.Cons(name, FSharpList<string>.Empty);
          }
          case 3: {
            var unary = (global::Melronor.Ir.ScalarExpression.ScalarUnary)expression;
            // The operand of a unary node is handled by looping rather than by recursion, so only
            // binary nodes deepen the stack.
            expression = unary.Item2;
            continue;
          }
          case 4: {
            var binary = (global::Melronor.Ir.ScalarExpression.ScalarBinary)expression;
            var b = binary.Item3;
            var a = binary.Item2;
            return Microsoft.FSharp.Collections.ListModule.Append<string>(CodegenEngine.CollectBoundNames(a), CodegenEngine.CollectBoundNames(b));
          }
          default:
            return FSharpList<string>.Empty;
        }
      }
    }

    /// <summary>
    /// A binding counts as an input when its category is "observe" or when a project variable has
    /// the same qualified name; every other binding gets the CONST_ prefix.
    /// </summary>
    internal static string ToInputOrConstName(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Ir.ScalarBinding field) {
      var isInput = field.Category == "observe" || Microsoft.FSharp.Collections.ListModule.Exists<global::Melronor.Ir.IrScopedVariable>(new global::Melronor.Ir.ClosedInitialGuard.VariableNamed(field.QualifiedName), ir.Variables);
      var prefix = isInput ? "INPUT_" : "CONST_";
      return prefix + CodegenEngine.safeStId(field.QualifiedName);
    }

    /// <summary>
    /// Recursively translates a compiled guard into ST text. Bound references resolve through the
    /// bindings list, and anything that cannot be mapped throws a PLC_PROGRAM_UNSUPPORTED error.
    /// </summary>
    internal static string ExpressionToSt(global::Melronor.Ir.ControlProjectIr ir, FSharpList<global::Melronor.Ir.ScalarBinding> bindings, global::Melronor.Ir.ScalarExpression expression) {
      switch (expression.Tag) {
        case 2: {
          var boundReference = (global::Melronor.Ir.ScalarExpression.ScalarBoundReference)expression;
          var name = boundReference.Item1;
          var source = Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Ir.ScalarBinding>(new global::Melronor.Ir.ClosedInitialGuard.BindingMatchesName(name), bindings);
          if (null != source) {
            var field = source.Value;
            // Variables and observed values read their per-scan snapshot copy, SNAP_ plus the
            // safeStId form of the reference name, rather than the live value.
            if (field.Category == "variable" || field.Category == "observe") {
              return "SNAP_" + CodegenEngine.safeStId(name);
            }
            else if (field.Category == "work") {
              // ListModule.Find throws if no work has this qualified name. A work reference
              // becomes a test of the snapshotted phase against 2, the same value
              // generatePlcopenXml uses as the initial phase of a work that starts finished.
              var workItem = Microsoft.FSharp.Collections.ListModule.Find<global::Melronor.Ir.IrWork>(new global::Melronor.Ir.ClosedInitialGuard.WorkNamed(field.QualifiedName), ir.Works);
              return ("(W_" + CodegenEngine.safeStId(workItem.Id) + "_PHASE_SNAP = 2)");
            }
          }
          // Reached both when no binding has the name and when the binding's category is none of
          // variable, observe or work.
          throw new InvalidOperationException("PLC_PROGRAM_UNSUPPORTED: Unmapped symbolic reference " + name);
        }
        case 1: {
          var reference = (global::Melronor.Ir.ScalarExpression.ScalarReference)expression;
          var name = reference.Item;
          throw new InvalidOperationException("PLC_PROGRAM_UNSUPPORTED: Unbound reference " + name);
        }
        case 3: {
          var unary = (global::Melronor.Ir.ScalarExpression.ScalarUnary)expression;
          var name = unary.Item1;
          var value = unary.Item2;
          // Only "not" is renamed; any other unary operator text is emitted as it is, for example
          // "-" gives "- (x)".
          var op = name == "not" ? "NOT" : name;
          return (op + " (" + CodegenEngine.ExpressionToSt(ir, bindings, value) + ")");
        }
        case 4: {
          var binary = (global::Melronor.Ir.ScalarExpression.ScalarBinary)expression;
          var name = binary.Item1;
          var b = binary.Item3;
          var a = binary.Item2;
          string op;
          switch (name)
          {
            case "and":
              op = "AND";
              break;
            case "or":
              op = "OR";
              break;
            case "==":
              op = "=";
              break;
            case "!=":
              op = "<>";
              break;
            case "%":
              op = "MOD";
              break;
            default:
              op = name;
              break;
          }
          // Every binary result is wrapped in parentheses, so the nesting of the tree fixes the
          // evaluation order no matter how ST ranks the operators. For example, x == 3 gives
          // "(SNAP_x = 3)" when safeStId leaves x unchanged.
          return ("(" + CodegenEngine.ExpressionToSt(ir, bindings, a) + " " + op + " " + CodegenEngine.ExpressionToSt(ir, bindings, b) + ")");
        }
        case 0:
        default: {
          var literal = (global::Melronor.Ir.ScalarExpression.ScalarLiteral)expression;
          var value = literal.Item;
          return CodegenEngine.ScalarValueToSt(value);
        }
      }
    }

    /// <summary>
    /// Returns a work guard as ST. An absent guard becomes the constant TRUE or FALSE chosen by
    /// fallback. A present guard is compiled in the work's own input scope, and a compile error is
    /// turned into an exception carrying its code, reference and message.
    /// </summary>
    internal static string WorkGuardToSt(global::Melronor.Ir.ControlProjectIr ir, FSharpList<global::Melronor.Ir.ScalarBinding> bindings, global::Melronor.Ir.IrWork w, bool fallback, FSharpOption<string> expression) {
      if (!(null != expression)) {
        return fallback ? "TRUE" : "FALSE";
      }
      var source = expression.Value;
      var compileResult = global::Melronor.Ir.TypedInput.compileExecutionGuard(ir.LanguageVersion, global::Melronor.Ir.IrInputBindings.workScope(w), bindings, source);
      if (compileResult.Tag == 1) {
        var error = compileResult.ErrorValue;
        throw new InvalidOperationException("PLC_PROGRAM_UNSUPPORTED: " + error.Code + " " + error.Reference + " " + error.Message);
      }
      return CodegenEngine.ExpressionToSt(ir, bindings, compileResult.ResultValue);
    }

    /// <summary>
    /// Linear membership test over an F# list. The empty list is the node whose TailOrNull is null,
    /// so the loop visits every real element. Its result depends only on value and the list.
    /// </summary>
    internal static bool ContainsName<T>(string value, T e, FSharpList<string> xs1) {
      while (null != xs1.TailOrNull) {
        var h = xs1.HeadOrDefault;
        if (value == h) {
          return true;
        }
        xs1 = xs1.TailOrNull;
      }
      return false;
    }

    /// <summary>
    /// Same scan as ContainsName: true as soon as an element equals value, false after the whole
    /// list.
    /// </summary>
    internal static bool ContainsValue<T>(string value, T e, FSharpList<string> xs1) {
      while (null != xs1.TailOrNull) {
        var h = xs1.HeadOrDefault;
        if (value == h) {
          return true;
        }
        xs1 = xs1.TailOrNull;
      }
      return false;
    }

    /// <summary>
    /// Produces either nothing or a complete attribute with a leading space, so callers can paste
    /// the result straight after the variable name. Blank or null addresses leave the attribute
    /// out. For example, "A&amp;B" gives the attribute address="A&amp;amp;B".
    /// </summary>
    internal static string XmlAttributeAddress(string addr) {
      return string.IsNullOrWhiteSpace(addr) ? "" : (" address=\"" + addr.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;") + "\"");
    }

    public static string generatePlcopenXml(global::Melronor.Ir.ControlProjectIr ir) {
      var plcSafeIr = CodegenEngine.projectForPlcCodegen(ir);
      // The ampersand is replaced first; if it were replaced last, the entities inserted for <, >
      // and the quote would have their own ampersands escaped a second time.
      var xName = plcSafeIr.ProjectName.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
      var xUid = plcSafeIr.ProjectUid.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
      // The ST body is generated with one fixed target profile and then escaped, because it is
      // placed as text inside the xhtml element of the ST body.
      var stCode = CodegenEngine.generateSt5Zone(plcSafeIr, "LS_XG5000_XGI_COMPACT/1");
      var xStCode = stCode.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
      var localVars = new global::System.Text.StringBuilder();
      var rungs = new global::System.Text.StringBuilder();
      var idx = 0;
      foreach (var w in plcSafeIr.Works) {
        var i = idx;
        var sWid = CodegenEngine.safeStId(w.Id);
        // The work's position in the list, not only its id, is passed when its sensor, actuator
        // and phase-register addresses are resolved.
        var binding = CodegenEngine.resolveWorkIoBinding(plcSafeIr, i, w.Id);
        var stSensor = CodegenEngine.XmlAttributeAddress(binding.SensorInputAddress);
        var stActuator = CodegenEngine.XmlAttributeAddress(binding.ActuatorOutputAddress);
        var stPhase = CodegenEngine.XmlAttributeAddress(binding.PhaseRegisterAddress);
        // The phase starts at 2 for works marked as already finished, and at 0 otherwise.
        var phaseInit = w.InitialFinished ? 2 : 0;
        localVars.AppendLine("            <variable name=\"W_" + sWid + "_SNS\"" + stSensor + "><type><BOOL/></type><initialValue><simpleValue value=\"FALSE\"/></initialValue></variable>");
        localVars.AppendLine("            <variable name=\"W_" + sWid + "_OUT\"" + stActuator + "><type><BOOL/></type><initialValue><simpleValue value=\"FALSE\"/></initialValue></variable>");
        localVars.AppendLine("            <variable name=\"W_" + sWid + "_PHASE\"" + stPhase + "><type><INT/></type><initialValue><simpleValue value=\"" + phaseInit.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\"/></initialValue></variable>");
        // Each work gets one rung, in which a contact on the work's output-intent variable drives
        // the coil of its output variable. Local ids are 2i+1 and 2i+2, which keeps them unique
        // across rungs: the first work gets 1 and 2, the second gets 3 and 4.
        rungs.AppendLine("            <network label=\"Rung_" + (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + "_" + sWid + "\"><contact localId=\"" + (i * 2 + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + "\" negated=\"false\"><variable>W_" + sWid + "_OUTPUT_INTENT</variable></contact><coil localId=\"" + (i * 2 + 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + "\" negated=\"false\"><variable>W_" + sWid + "_OUT</variable></coil></network>");
        idx = i + 1;
      }

      // AppendLine uses the platform newline, so CRLF is turned into LF to give the same bytes on
      // every platform. Arguments 0, 5 and 6 are escaped, and the POU name comes from
      // safeAsciiPouName. The addData record repeats the project name, uid, scan period and the
      // counts of works and edges.
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<project xmlns=\"http://www.plcopen.org/xml/tc6_0201\">\n  <fileHeader companyName=\"ValleZo\" productName=\"MELRONOR\" productVersion=\"1.0\" creationDateTime=\"2026-10-24T00:00:00Z\"/>\n  <contentHeader name=\"{0}\">\n    <coordinateInfo><fbd><scaling x=\"1\" y=\"1\"/></fbd><ld><scaling x=\"1\" y=\"1\"/></ld><sfc><scaling x=\"1\" y=\"1\"/></sfc></coordinateInfo>\n  </contentHeader>\n  <types>\n    <dataTypes/>\n    <pous>\n      <pou name=\"{1}\" pouType=\"program\">\n        <interface>\n          <localVars>\n{2}          </localVars>\n        </interface>\n        <body>\n          <LD>\n{3}          </LD>\n          <ST><xhtml xmlns=\"http://www.w3.org/1999/xhtml\">{4}</xhtml></ST>\n        </body>\n        <addData>\n          <data name=\"urn:melronor:ir:1.0\" handleUnknown=\"implementation\">\n            <ProjectIr projectName=\"{5}\" projectUid=\"{6}\" scanPeriodMs=\"{7}\" workCount=\"{8}\" edgeCount=\"{9}\"/>\n          </data>\n        </addData>\n      </pou>\n    </pous>\n  </types>\n  <instances><configurations/></instances>\n</project>\n", xName, CodegenEngine.safeAsciiPouName(plcSafeIr.ProjectName), localVars.ToString().Replace("\r\n", "\n"), rungs.ToString().Replace("\r\n", "\n"), xStCode, xName, xUid, plcSafeIr.ScanPeriodMs, plcSafeIr.Works.Length, plcSafeIr.Edges.Length);
    }

    /// <summary>
    /// Exposes a string-to-string F# function through a separate object that forwards every call to
    /// the function it wraps.
    /// </summary>
    internal sealed class StringFunctionWrapper : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal StringFunctionWrapper(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string arg) {
        return Inner.Invoke(arg);
      }
    }

    internal sealed class CurriedStringFunction : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal CurriedStringFunction(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies the first argument of the curried function and returns the partially applied
      /// result wrapped in a StringFunctionWrapper.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg) {
        var applied = Inner.Invoke(arg);
        return new StringFunctionWrapper(applied);
      }
    }

    /// <summary>
    /// Stateless projection from a call spec to its target work id, shared through the Instance
    /// singleton so that callers need not allocate one for each use.
    /// </summary>
    internal sealed class CallSpecTargetSelector : FSharpFunc<global::Melronor.Ir.IrCallSpec, string> {
      internal static readonly CallSpecTargetSelector Instance = new CallSpecTargetSelector();

      internal CallSpecTargetSelector() {
      }

      public override string Invoke(global::Melronor.Ir.IrCallSpec c) {
        return c.TargetWorkId;
      }
    }

    internal sealed partial class CallBindingNameMapper : FSharpFunc<global::Melronor.Ir.IrWork, FSharpList<string>> {
      internal CallBindingNameMapper() {
      }
    }
  }
}
