/*
 * Converts a control project into a four-part TIA Portal Openness bundle for an S7-1500: SCL
 * source for function block DS2_CONTROL, an XML PLC tag table, an XML instance DB, and an XML LAD
 * OB1 that calls the block. generateSiemensOpennessBundle projects and lowers the project into
 * variables and rungs. It writes the declaration sections through WriteVarBlock and renders every
 * rung's guard and right-hand side through sclExpr, which ends in sclLiteral for constants.
 * s7DataType and sclInitial give IEC type names and initial values their TIA spelling for both the
 * SCL declarations and the tag table. Nested FSharpFunc classes supply the direction filters and
 * the curried forwarding behind the declaration format. The four finished texts are hashed
 * together, so the bundle carries a digest of its exact content.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Codegen.TypedPlcIr;
using Melronor.Ir;

namespace Melronor.Export.PlcVendors.SiemensTia {
  /// Emits LAD XML and PULSESEQUENCE.src fragments from shared plc-export-ir block specs.
  public static class SiemensOpennessBundleEmitter {
    /// <summary>
    /// Maps an IEC elementary type name to its TIA spelling, ignoring case and surrounding blanks.
    /// Six names are known. Any other name comes back trimmed and upper-cased, so " time " yields
    /// "TIME", and a null name yields an empty string.
    /// </summary>
    internal static string s7DataType(string iecType) {
      var matchValue = iecType == null ? "" : iecType.Trim().ToUpperInvariant();
      if (matchValue == "BOOL") {
        return "Bool";
      } else if (matchValue == "INT") {
        return "Int";
      } else if (matchValue == "DINT") {
        return "DInt";
      } else if (matchValue == "REAL") {
        return "Real";
      } else if (matchValue == "LREAL") {
        return "LReal";
      } else if (matchValue == "STRING") {
        // Only the bare name STRING matches here; a name such as STRING[80] falls through to the
        // last branch and is returned with only its case changed.
        return "String[32]";
      } else {
        var other = matchValue;
        return other;
      }
    }

    /// <summary>
    /// Strips an IEC typed-literal prefix so SCL gets a bare number: "REAL#2.5" becomes "2.5" and
    /// "dint#7" becomes "7", because the prefix test ignores case. Each Substring length equals the
    /// length of the prefix just matched. Only these four numeric prefixes are removed; any other
    /// text, such as TRUE, is returned trimmed but otherwise as given.
    /// </summary>
    internal static string sclInitial(string iecInit) {
      var s = iecInit == null ? "" : iecInit.Trim();
      // The order of the tests does not matter: a value starting with "LREAL#" never starts with
      // "REAL#", and one starting with "DINT#" never starts with "INT#".
      if (s.StartsWith("LREAL#", StringComparison.OrdinalIgnoreCase))
        return s.Substring(6);
      else
      {
        if (s.StartsWith("REAL#", StringComparison.OrdinalIgnoreCase))
          return s.Substring(5);
        else
        {
          if (s.StartsWith("DINT#", StringComparison.OrdinalIgnoreCase))
            return s.Substring(5);
          else
          {
            if (s.StartsWith("INT#", StringComparison.OrdinalIgnoreCase))
              return s.Substring(4);
            else
            {
              // A null or blank initial value becomes FALSE; WriteVarBlock passes one only for Bool.
              if (s == "")
                return "FALSE";
              else
                return s;
            }
          }
        }
      }
    }

    /// <summary>
    /// Renders a scalar constant as SCL literal text, choosing the case by Tag: 0 boolean, 1
    /// integer, 2 real, 3 long real, 4 string. Numbers use the invariant culture, so the decimal
    /// separator is always a dot whatever the machine's locale.
    /// </summary>
    internal static string sclLiteral(ScalarValue value) {
      switch (value.Tag) {
        case 0: {
          var b = ((ScalarValue.BooleanValue) value).Item;
          if (b)
            return "TRUE";
          else
            return "FALSE";
        }

        case 1: {
          var i = ((ScalarValue.IntegerValue) value).Item;
          return i.ToString(CultureInfo.InvariantCulture);
        }

        case 2: {
          var f = ((ScalarValue.RealValue) value).Item;
          // The "R" format gives round-trippable text. If that text has neither a dot nor an
          // exponent, ".0" is appended so SCL reads a floating-point literal: 3 gives "3.0", while
          // 2.5 and 1E+20 pass unchanged.
          var s = f.ToString("R", CultureInfo.InvariantCulture);
          if (s.Contains('.') || s.Contains('E') || s.Contains('e'))
            return s;
          else
            return s + ".0";
        }

        case 3: {
          var d = ((ScalarValue.LRealValue) value).Item;
          // The double-precision case follows the same rule: 42 gives "42.0" and 0.1 stays "0.1".
          var s = d.ToString("R", CultureInfo.InvariantCulture);
          if (s.Contains('.') || s.Contains('E') || s.Contains('e'))
            return s;
          else
            return s + ".0";
        }

        case 4: {
          var s = ((ScalarValue.StringValue) value).Item;
          // Wraps the text in single quotes after turning each embedded quote into the SCL escape
          // $', and treats a null string as empty. For example, it's becomes 'it$'s', and null
          // becomes ''.
          return PrintfModule.PrintFormatToStringThen<FSharpFunc<string,string>>(new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>("'%s'")).Invoke((s == null ? "" : s).Replace("'", "$'"));
        }

        default: {
          // Any other tag is written as the integer zero.
          return "0";
        }
      }
    }

    /// <summary>
    /// Turns an expression tree into SCL text by recursion over its Tag. References become #name,
    /// the SCL form for a block-local variable, and a bound reference takes its first item as the
    /// name. Every binary node is wrapped in parentheses, so SCL operator precedence never changes
    /// the tree's meaning: and(a, ==(b, 3)) becomes "(#a AND (#b = 3))". Remaining tags are
    /// rendered as literals.
    /// </summary>
    internal static string sclExpr(ScalarExpression expression) {
      // The loop lets a unary plus be dropped by moving on to its operand instead of recursing;
      // every other case returns from inside the switch.
      while (true) {
        switch (expression.Tag) {
          case 2:
          case 1: {
            var name = expression.Tag == 2 ? ((ScalarExpression.ScalarBoundReference) expression).Item1 : ((ScalarExpression.ScalarReference) expression).Item;
            return "#" + name;
          }

          case 3: {
            var unary = (ScalarExpression.ScalarUnary) expression;
            string unaryOp = unary.Item1;
            ScalarExpression operand = unary.Item2;
            // REAL_TO_LREAL, ABS and any unrecognised operator name are written as function calls
            // around the operand. "not" and "-" are the only prefix forms, and both keep the
            // operand in parentheses: not(a and b) gives "NOT ((#a AND #b))".
            if (unaryOp == "REAL_TO_LREAL" || unaryOp == "ABS")
              return unaryOp + "(" + sclExpr(operand) + ")";
            else if (unaryOp == "not")
              return "NOT (" + sclExpr(operand) + ")";
            else if (unaryOp == "-")
              return "-(" + sclExpr(operand) + ")";
            else if (unaryOp == "+")
            {
              // A unary plus has no effect on the value, so +(x) is emitted exactly as x.
              expression = operand;
              continue;
            }
            else
              return unaryOp + "(" + sclExpr(operand) + ")";
          }

          case 4: {
            var binary = (ScalarExpression.ScalarBinary) expression;
            string op = binary.Item1;
            ScalarExpression lhs = binary.Item2;
            ScalarExpression rhs = binary.Item3;
            string opStr;
            // Logical and equality operators get their SCL spelling (and to AND, or to OR, == to
            // =, != to <>, % to MOD). The relational and arithmetic operators are already valid
            // SCL and are kept as they are.
            if (op == "and")
              opStr = "AND";
            else
            {
              if (op == "or")
                opStr = "OR";
              else
              {
                if (op == "==")
                  opStr = "=";
                else
                {
                  if (op == "!=")
                    opStr = "<>";
                  else
                  {
                    if (op == "<")
                      opStr = op;
                    else
                    {
                      if (op == "<=")
                        opStr = op;
                      else
                      {
                        if (op == ">")
                          opStr = op;
                        else
                        {
                          if (op == ">=")
                            opStr = op;
                          else
                          {
                            if (op == "+")
                              opStr = op;
                            else
                            {
                              if (op == "-")
                                opStr = op;
                              else
                              {
                                if (op == "*")
                                  opStr = op;
                                else
                                {
                                  if (op == "/")
                                    opStr = op;
                                  else
                                  {
                                    if (op == "%")
                                      opStr = "MOD";
                                    else
                                    {
                                      // An operator with no mapping is copied into the output
                                      // verbatim between its operands.
                                      var other = op;
                                      opStr = other;
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }

            return "(" + sclExpr(lhs) + " " + opStr + " " + sclExpr(rhs) + ")";
          }

          default: {
            // The remaining case is a literal node, whose value is rendered by sclLiteral.
            var v = ((ScalarExpression.ScalarLiteral) expression).Item;
            return sclLiteral(v);
          }
        }
      }
    }

    /// <summary>
    /// Openness bundle of the typed PLC projection: the SCL source of FB DS2_CONTROL (one IF/assign
    /// per lowered rung), its PLC tag table and instance DB, and a LAD OB1 (FlgNet) calling it.
    /// </summary>
    public static SiemensOpennessBundle generateSiemensOpennessBundle(ControlProjectIr ir) {
      // The project is first narrowed by projectForPlcCodegen. That projection is used both to
      // synthesise the block description and as lowerProject's second argument, and its
      // ProjectName later titles the OB network.
      ControlProjectIr irPlc = Melronor.Codegen.CodegenEngine.projectForPlcCodegen(ir);
      LoweredPlcBundle lowered = lowerProject(Melronor.Codegen.VendorUserFbIr.synthesizeSdfFromIr(irPlc), irPlc);
      // The FB header declares optimized block access. The declaration sections then follow in the
      // fixed order inputs, outputs, static variables.
      var scl = new StringBuilder();
      scl.AppendLine("FUNCTION_BLOCK \"DS2_CONTROL\"");
      scl.AppendLine("{ S7_Optimized_Access := 'TRUE' }");
      scl.AppendLine("VERSION : 0.1");
      // The three filters split the variables by Direction: exactly "input", exactly "output", and
      // everything else. Each variable lands in one section and keeps its list order, and a group
      // with no members writes no section at all.
      WriteVarBlock(scl, "VAR_INPUT", ListModule.Filter(InputDirectionFilter.Instance, lowered.Variables));
      WriteVarBlock(scl, "VAR_OUTPUT", ListModule.Filter(OutputDirectionFilter.Instance, lowered.Variables));
      WriteVarBlock(scl, "VAR", ListModule.Filter(NonIoDirectionFilter.Instance, lowered.Variables));
      scl.AppendLine();
      scl.AppendLine("BEGIN");
      // Each rung becomes one SCL assignment to #Target, preceded by a comment naming its stage,
      // network index and kind.
      foreach (PlcRungSpec rung in lowered.Rungs) {
        scl.AppendLine(string.Format("   // {0} / network {1} / {2}", rung.Stage, rung.Index, rung.Kind));
        // Guard is an F# option, so null means no guard and the assignment runs every scan. With a
        // guard it sits inside IF ... END_IF; for example, guard a, target Q and expression b give
        // "IF #a THEN", "#Q := #b;" and "END_IF;".
        if (rung.Guard != null) {
          scl.AppendLine(string.Format("   IF {0} THEN", sclExpr(rung.Guard.Value)));
          scl.AppendLine(string.Format("      #{0} := {1};", rung.Target, sclExpr(rung.Expression)));
          scl.AppendLine("   END_IF;");
        } else {
          scl.AppendLine(string.Format("   #{0} := {1};", rung.Target, sclExpr(rung.Expression)));
        }
      }
      scl.AppendLine("END_FUNCTION_BLOCK");
      // AppendLine ends lines with Environment.NewLine. Replacing CRLF by LF makes the SCL text,
      // and so the digest below, identical on every operating system.
      string sclProgram = scl.ToString().Replace("\r\n", "\n");

      // The tag table lists only inputs and outputs that carry an address; all other variables
      // exist only inside the FB.
      var tags = new StringBuilder();
      tags.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Document>\n  <Engineering version=\"V18\"/>\n  <SW.Tags.PlcTagTable ID=\"0\">\n    <AttributeList><Name>DS2_IO</Name></AttributeList>\n    <ObjectList>\n");
      // Tag IDs start at 1 because the table element itself has ID 0. They count only the tags
      // written, so a skipped variable leaves no gap in the numbering.
      int tagId = 1;
      foreach (PlcVarSpec v in lowered.Variables) {
        // Direction is compared case-sensitively here, the same way as in the three section
        // filters.
        if (v.AddressOpt == null || (!string.Equals(v.Direction, "input") && !string.Equals(v.Direction, "output"))) continue;
        // Address and name are XML-escaped. The data type comes from s7DataType, so a STRING tag
        // is typed String[32].
        tags.Append(string.Format("      <SW.Tags.PlcTag ID=\"{0}\" CompositionName=\"Tags\"><AttributeList><DataTypeName>{1}</DataTypeName><LogicalAddress>{2}</LogicalAddress><Name>{3}</Name></AttributeList></SW.Tags.PlcTag>\n",
          tagId++, s7DataType(v.DataType), Melronor.Codegen.VendorUserFbIr.xmlEscape(v.AddressOpt.Value), Melronor.Codegen.VendorUserFbIr.xmlEscape(v.Name)));
      }
      tags.Append("    </ObjectList>\n  </SW.Tags.PlcTagTable>\n</Document>\n");
      // The instance DB is fixed: DB_DS2_CONTROL, number 1, an instance of FB DS2_CONTROL. These
      // names must match the FB header above and the CallInfo and Component names in the OB
      // network below.
      string globalDb = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Document>\n  <Engineering version=\"V18\"/>\n  <SW.Blocks.InstanceDB ID=\"0\">\n    <AttributeList>\n      <InstanceOfName>DS2_CONTROL</InstanceOfName>\n      <InstanceOfType>FB</InstanceOfType>\n      <Name>DB_DS2_CONTROL</Name>\n      <Number>1</Number>\n      <ProgrammingLanguage>DB</ProgrammingLanguage>\n    </AttributeList>\n  </SW.Blocks.InstanceDB>\n</Document>\n";

      // A single LAD network calls DS2_CONTROL with DB_DS2_CONTROL as its global instance. UId 21
      // is the call box; wire 23 feeds its en input from the power rail, and wire 24 ends its eno
      // output in an open connection. Each wire refers to the call box by UId 21, so the part and
      // the wires must agree.
      string callNet = string.Join("\n", new string[] {
        "            <FlgNet xmlns=\"http://www.siemens.com/automation/Openness/SW/NetworkSource/FlgNet/v4\">",
        "              <Parts>",
        "                <Call UId=\"21\">",
        "                  <CallInfo Name=\"DS2_CONTROL\" BlockType=\"FB\">",
        "                    <Instance Scope=\"GlobalVariable\" UId=\"22\">",
        "                      <Component Name=\"DB_DS2_CONTROL\"/>",
        "                    </Instance>",
        "                  </CallInfo>",
        "                </Call>",
        "              </Parts>",
        "              <Wires>",
        "                <Wire UId=\"23\">",
        "                  <Powerrail/>",
        "                  <NameCon UId=\"21\" Name=\"en\"/>",
        "                </Wire>",
        "                <Wire UId=\"24\">",
        "                  <NameCon UId=\"21\" Name=\"eno\"/>",
        "                  <OpenCon UId=\"25\"/>",
        "                </Wire>",
        "              </Wires>",
        "            </FlgNet>" });
      var lad = new StringBuilder();
      // objCounter is a mutable cell starting at 1, passed by reference to emitXmlFlgNet; the OB
      // element written next carries ID 0.
      var objCounter = new FSharpRef<int>(1);
      lad.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Document>\n  <Engineering version=\"V18\"/>\n  <SW.Blocks.OB ID=\"0\">\n    <AttributeList>\n      <Name>Main</Name>\n      <Number>1</Number>\n      <ProgrammingLanguage>LAD</ProgrammingLanguage>\n    </AttributeList>\n    <ObjectList>\n");
      // The compile unit is titled "Call DS2_CONTROL" and gets the project name as its second
      // argument, or an empty string when ProjectName is null.
      TiaUserFbEmitter.emitXmlFlgNet(objCounter, lad, new TiaUserFbEmitter.CompileUnitSpec("Call DS2_CONTROL", irPlc.ProjectName ?? "", callNet));
      lad.Append("    </ObjectList>\n  </SW.Blocks.OB>\n</Document>\n");
      string flgNet = lad.ToString();

      string tagXml = tags.ToString();
      // The digest covers tag table, instance DB, SCL and LAD in that order, joined by "\n---\n"
      // and encoded as UTF-8. The hex is lower-cased and prefixed with "sha256:". Changing any
      // text, the order or the separator changes the digest.
      string sha = "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(string.Concat(tagXml, "\n---\n", globalDb, "\n---\n", sclProgram, "\n---\n", flgNet)))).ToLowerInvariant();
      // The format tag, vendor, family and tool name are constants; the four texts and the digest
      // follow them.
      return new SiemensOpennessBundle("SIEMENS_S7_1500_OPENNESS/1", "Siemens", "S7-1500", "TIA Portal V18 Openness", tagXml, globalDb, sclProgram, flgNet, sha);
    }

    /// <summary>
    /// Writes one SCL declaration section for the given variables, with the keyword indented three
    /// spaces and the entries six, closed by END_VAR. An empty list writes nothing, so a block
    /// without inputs has no VAR_INPUT section.
    /// </summary>
    internal static void WriteVarBlock(StringBuilder sclSb, string sectionName, FSharpList<PlcVarSpec> vars) {
      // The empty F# list is the cell whose TailOrNull is null, so this tests for an empty list.
      if (vars.TailOrNull == null)
      {
        return;
      } else
      {
        var _ = sclSb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string,string>>(new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>("   %s")).Invoke(sectionName));
        // Walks the list cell by cell. HeadOrDefault is the current variable, and the loop stops
        // on reaching the empty cell at the end.
        var cell = vars;
        var tail = cell.TailOrNull;
        while (tail != null) {
          var v = cell.HeadOrDefault;
          string cmt;
          // The label becomes a trailing (* ... *) comment. Any "*)" is split into "* )" so the
          // label cannot close the comment early, and CR and LF become spaces so the declaration
          // stays on one line.
          if (string.IsNullOrWhiteSpace(v.DisplayLabel))
            cmt = "";
          else
            cmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,string>>(new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(" (* %s *)")).Invoke(v.DisplayLabel.Replace("*)", "* )").Replace("\r", " ").Replace("\n", " "));
          var target = sclSb;
          // Each entry comes out as "      Name : Type := Init;" with the optional comment after
          // it. A non-Bool variable with a blank initial value has no " := Init" part. For example,
          // a DINT named Count with initial "DINT#5" and label "parts" gives "
          // Count : DInt := 5; (* parts *)".
          var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>,Unit,string,string,Tuple<string,string,string,string>>("      %s : %s%s;%s"));
          // The Bool test uses the mapped type name, so bool, BOOL and " Bool " all count. Such a
          // variable always gets an initial value, and one without a given value is declared as
          // "Flag : Bool := FALSE;".
          var initPart = (string.IsNullOrWhiteSpace(v.Initial) && s7DataType(v.DataType) != "Bool") ? "" : " := " + sclInitial(v.Initial);
          // The curried format is wrapped in FourArgForwarder and applied to name, type, initial
          // part and comment, in the order of the four %s slots.
          _ = target.AppendLine(FSharpFunc<string,string>.InvokeFast<string,string,string>(new SiemensOpennessBundleEmitter.FourArgForwarder(format), v.Name, s7DataType(v.DataType), initPart, cmt));
          cell = tail;
          tail = cell.TailOrNull;
        }
        _ = sclSb.AppendLine("   END_VAR");
        return;
      }
    }

    /// <summary>
    /// Last link of the forwarder chain: applies the final argument to the wrapped function and
    /// returns the finished string.
    /// </summary>
    [Serializable]
    internal sealed class SingleArgForwarder : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> Inner;
      [DebuggerNonUserCode]
      internal SingleArgForwarder(FSharpFunc<string,string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string arg) {
        return Inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class TwoArgForwarder : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> Inner;
      [DebuggerNonUserCode]
      internal TwoArgForwarder(FSharpFunc<string,FSharpFunc<string,string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,string> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.SingleArgForwarder(fn);
      }
    }

    /// <summary>
    /// Applies one argument and wraps the remaining two-argument function in a TwoArgForwarder.
    /// </summary>
    [Serializable]
    internal sealed class ThreeArgForwarder : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Inner;
      [DebuggerNonUserCode]
      internal ThreeArgForwarder(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.TwoArgForwarder(fn);
      }
    }

    /// <summary>
    /// First link of the chain used by WriteVarBlock. Each Invoke supplies one argument and hands
    /// the partly applied function to the next smaller forwarder, so four applications in turn give
    /// the formatted declaration line.
    /// </summary>
    [Serializable]
    internal sealed class FourArgForwarder : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> Inner;
      [DebuggerNonUserCode]
      internal FourArgForwarder(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.ThreeArgForwarder(fn);
      }
    }

    /// <summary>
    /// Filter for the VAR_INPUT section. It is true only when Direction is exactly "input",
    /// compared ordinally, so "Input" does not match.
    /// </summary>
    [Serializable]
    internal sealed class InputDirectionFilter : FSharpFunc<PlcVarSpec,bool> {
      [DebuggerNonUserCode]
      internal InputDirectionFilter() {
      }

      public override bool Invoke(PlcVarSpec v) {
        return string.Equals(v.Direction, "input");
      }

      /// <summary>
      /// Invoke keeps no state, so this one static instance serves every call.
      /// </summary>
      internal static readonly InputDirectionFilter Instance = new InputDirectionFilter();
    }

    /// <summary>
    /// Filter for the VAR_OUTPUT section. It is true only when Direction is exactly "output", with
    /// the same case-sensitive comparison.
    /// </summary>
    [Serializable]
    internal sealed class OutputDirectionFilter : FSharpFunc<PlcVarSpec,bool> {
      [DebuggerNonUserCode]
      internal OutputDirectionFilter() {
      }

      public override bool Invoke(PlcVarSpec v) {
        return string.Equals(v.Direction, "output");
      }

      internal static readonly OutputDirectionFilter Instance = new OutputDirectionFilter();
    }

    /// <summary>
    /// Complement of the input and output filters, so together the three place each variable in
    /// exactly one section. A null Direction, or any other value such as "inout", lands in VAR.
    /// </summary>
    [Serializable]
    internal sealed class NonIoDirectionFilter : FSharpFunc<PlcVarSpec,bool> {
      [DebuggerNonUserCode]
      internal NonIoDirectionFilter() {
      }

      public override bool Invoke(PlcVarSpec v) {
        return (!string.Equals(v.Direction, "input")) && (!string.Equals(v.Direction, "output"));
      }

      internal static readonly NonIoDirectionFilter Instance = new NonIoDirectionFilter();
    }

    [Serializable]
    internal sealed class SingleArgPassthrough : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> Inner;
      [DebuggerNonUserCode]
      internal SingleArgPassthrough(FSharpFunc<string,string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string arg) {
        return Inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class TwoArgPassthrough : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> Inner;
      [DebuggerNonUserCode]
      internal TwoArgPassthrough(FSharpFunc<string,FSharpFunc<string,string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,string> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.SingleArgPassthrough(fn);
      }
    }

    [Serializable]
    internal sealed class ThreeArgPassthrough : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Inner;
      [DebuggerNonUserCode]
      internal ThreeArgPassthrough(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.TwoArgPassthrough(fn);
      }
    }

    [Serializable]
    internal sealed class TailStringPassthrough : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> Inner;
      [DebuggerNonUserCode]
      internal TailStringPassthrough(FSharpFunc<string,string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string arg) {
        return Inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class CurriedOneArgForwarder : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> Inner;
      [DebuggerNonUserCode]
      internal CurriedOneArgForwarder(FSharpFunc<string,FSharpFunc<string,string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,string> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.TailStringPassthrough(fn);
      }
    }

    [Serializable]
    internal sealed class SingleArgRelay : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> Inner;
      [DebuggerNonUserCode]
      internal SingleArgRelay(FSharpFunc<string,string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string arg) {
        return Inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class TwoArgRelay : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> Inner;
      [DebuggerNonUserCode]
      internal TwoArgRelay(FSharpFunc<string,FSharpFunc<string,string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,string> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.SingleArgRelay(fn);
      }
    }

    [Serializable]
    internal sealed class ThreeArgRelay : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Inner;
      [DebuggerNonUserCode]
      internal ThreeArgRelay(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.TwoArgRelay(fn);
      }
    }

    [Serializable]
    internal sealed class IntCurriedRelay : FSharpFunc<int,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> Inner;
      [DebuggerNonUserCode]
      internal IntCurriedRelay(FSharpFunc<int,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Invoke(int arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.ThreeArgRelay(fn);
      }
    }

    [Serializable]
    internal sealed class StringRelay : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> Inner;
      [DebuggerNonUserCode]
      internal StringRelay(FSharpFunc<string,string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string arg) {
        return Inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class TwoArgStringRelay : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> Inner;
      [DebuggerNonUserCode]
      internal TwoArgStringRelay(FSharpFunc<string,FSharpFunc<string,string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,string> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.StringRelay(fn);
      }
    }

    [Serializable]
    internal sealed class ThreeArgStringRelay : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Inner;
      [DebuggerNonUserCode]
      internal ThreeArgStringRelay(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.TwoArgStringRelay(fn);
      }
    }

    [Serializable]
    internal sealed class RungOutputPredicate : FSharpFunc<PlcRungSpec,bool> {
      [DebuggerNonUserCode]
      internal RungOutputPredicate() {
      }

      public override bool Invoke(PlcRungSpec r) {
        return (string.Equals(r.Stage, "B6") ? true : r.Target.StartsWith("IO_Q_", StringComparison.Ordinal)) ? true : r.Target.EndsWith("_OUTPUT_INTENT", StringComparison.Ordinal);
      }

      internal static readonly RungOutputPredicate Instance = new RungOutputPredicate();
    }

    [Serializable]
    internal sealed class StringRelayStage2 : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> Inner;
      [DebuggerNonUserCode]
      internal StringRelayStage2(FSharpFunc<string,string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string arg) {
        return Inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class IntToStringRelay : FSharpFunc<int,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int,FSharpFunc<string,string>> Inner;
      [DebuggerNonUserCode]
      internal IntToStringRelay(FSharpFunc<int,FSharpFunc<string,string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,string> Invoke(int arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.StringRelayStage2(fn);
      }
    }

    [Serializable]
    internal sealed class StringRelayTail : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> Inner;
      [DebuggerNonUserCode]
      internal StringRelayTail(FSharpFunc<string,string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string arg) {
        return Inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class IntToStringRelayTail : FSharpFunc<int,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int,FSharpFunc<string,string>> Inner;
      [DebuggerNonUserCode]
      internal IntToStringRelayTail(FSharpFunc<int,FSharpFunc<string,string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,string> Invoke(int arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.StringRelayTail(fn);
      }
    }

    [Serializable]
    internal sealed class StringRelayTail2 : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> Inner;
      [DebuggerNonUserCode]
      internal StringRelayTail2(FSharpFunc<string,string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string arg) {
        return Inner.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class CurriedStringRelay : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> Inner;
      [DebuggerNonUserCode]
      internal CurriedStringRelay(FSharpFunc<string,FSharpFunc<string,string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string,string> Invoke(string arg) {
        var fn = Inner.Invoke(arg);
        return new SiemensOpennessBundleEmitter.StringRelayTail2(fn);
      }
    }
  }
}
