/*
 * Builds a TwinCAT PLC project as XML object files from a VendorUserFbProgram: a global variable
 * list, a phase enum type, one POU for each user function block and a main program POU. Each
 * render method builds declaration text through declarationText and then wraps it with objectXml
 * into a TcPlcObject document whose Id comes from guidOf. generate collects the files in a fixed
 * order, counts the input, output and unbound globals, and hashes the joined XML. verify and
 * provenanceOf check emitted bytes for the required elements and for unique Id attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Export.Abstractions;

namespace Melronor.Export.PlcVendors.BeckhoffTwincat
{
    /// <summary>Deterministic TwinCAT native project values.</summary>
    public static partial class TwincatNativeXmlEmitter
    {
        /// <summary>
        /// The seed is prefixed with a fixed namespace string and the result is wrapped in braces;
        /// objectXml seeds with "kind:name", so a POU named Motor uses "POU:Motor".
        /// </summary>
        internal static string guidOf(string seed) => "{" + VendorUserFbIr.deterministicGuid("melronor-twincat-native:", seed) + "}";
        
        internal static string typeName(string dataType)
        {
            // A null type becomes an empty string; otherwise it is trimmed and upper-cased, so "
            // bool " becomes "BOOL".
            var upper = dataType == null ? "" : dataType.Trim().ToUpperInvariant();
            // Only a bare STRING gets a length of 32; "STRING(80)" is kept as is because the
            // comparison is exact.
            return string.Equals(upper, "STRING") ? "STRING(32)" : upper;
        }
            
        /// <summary>
        /// Breaks up block-comment delimiters so a value cannot end the comment early ("a*)b"
        /// becomes "a* )b"), and turns line breaks into spaces to keep the declaration on one line.
        /// Null or empty gives no comment; otherwise the result starts with a space.
        /// </summary>
        internal static string comment(string value) => string.IsNullOrEmpty(value) ? "" : $" (* {value.Replace("*)", "* )").Replace("(*", "( *").Replace("\r", " ").Replace("\n", " ")} *)";
        
        internal static string objectXml(string kind, string name, string declaration, FSharpOption<string> implementation)
        {
            var sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
            sb.Append($"<TcPlcObject Version=\"{"1.1.0.1"}\" ProductVersion=\"{"3.1.4024.0"}\">\n");
            // Only POU elements get the SpecialFunc attribute.
            var specialFunc = kind == "POU" ? " SpecialFunc=\"None\"" : "";
            // The name is XML-escaped for the attribute, and the Id depends only on kind and name,
            // so the same pair always gives the same seed.
            sb.Append($"  <{kind} Name=\"{VendorUserFbIr.xmlEscape(name)}\" Id=\"{guidOf($"{kind}:{name}")}\"{specialFunc}>\n");
            // The declaration passes through EscapeCdata before it is placed inside the CDATA
            // section.
            sb.Append($"    <Declaration><![CDATA[{MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(declaration)}]]></Declaration>\n");
            // A null option means no Implementation element; the GVL and DUT renderers pass null.
            if (implementation != null)
            {
                sb.Append("    <Implementation>\n");
                sb.Append($"      <ST><![CDATA[{MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(implementation.Value)}]]></ST>\n");
                sb.Append("    </Implementation>\n");
            }
            sb.Append($"  </{kind}>\n");
            sb.Append("</TcPlcObject>\n");
            return sb.ToString();
        }

        /// <summary>
        /// Emits the header line if it is non-empty, then each section as its keyword, its lines
        /// indented four spaces, and END_VAR; for example, ("VAR", ["x : INT;"]) gives "VAR\n    x
        /// : INT;\nEND_VAR".
        /// </summary>
        internal static string declarationText(string header, FSharpList<Tuple<string, FSharpList<string>>> sections)
        {
            var sb = new StringBuilder();
            if (!string.Equals(header, ""))
            {
                sb.Append($"{header}\n");
            }
            foreach (var sec in sections)
            {
                sb.Append($"{sec.Item1}\n");
                foreach (var line in sec.Item2)
                {
                    sb.Append($"    {line}\n");
                }
                sb.Append("END_VAR\n");
            }
            // Drops the trailing newline left after the last END_VAR.
            return sb.ToString().TrimEnd('\n');
        }

        public static TwincatNativeFile renderFunctionBlock(VendorUserFbSpec fb)
        {
            // Every input, output and internal is written as "Name : TYPE := Init;" plus an
            // optional comment, and the VAR section always begins with a local SYS_ALWAYS_ON set
            // to TRUE.
            var sections = ListModule.OfSeq(new List<Tuple<string, FSharpList<string>>>
            {
                new("VAR_INPUT", ListModule.OfSeq(fb.Inputs.Select(p => $"{p.Name} : {typeName(p.DataType)} := {p.InitValue};{comment(p.Comment)}"))),
                new("VAR_OUTPUT", ListModule.OfSeq(fb.Outputs.Select(p => $"{p.Name} : {typeName(p.DataType)} := {p.InitValue};{comment(p.Comment)}"))),
                new("VAR", ListModule.OfSeq(new[] { "SYS_ALWAYS_ON : BOOL := TRUE;" }.Concat(fb.Internals.Select(v => $"{v.Name} : {typeName(v.DataType)} := {v.InitValue};{comment(v.Comment)}"))))
            });
            var decl = declarationText($"FUNCTION_BLOCK {fb.Name}{comment(fb.Comment)}", sections);
            var impl = string.Join("\n", fb.StBodyLines);
            // The file is named after the block with a .TcPOU extension.
            return new TwincatNativeFile(fb.Name + ".TcPOU", "POU", fb.Name, objectXml("POU", fb.Name, decl, FSharpOption<string>.Some(impl)));
        }

        public static TwincatNativeFile renderMainProgram(VendorUserFbProgram prog)
        {
            // Maps each user FB name to its spec so that renderStLines can resolve calls in the
            // main statements; both name converters pass names through unchanged.
            var fbMap = MapModule.OfSeq(prog.UserFbs.Select(fb => new Tuple<string, VendorUserFbSpec>(fb.Name, fb)));
            var bodyLines = VendorUserFbIr.renderStLines(fbMap, FSharpFunc<string, string>.FromConverter(x => x), FSharpFunc<string, string>.FromConverter(x => x), prog.MainStmts);
            var impl = string.Join("\n", bodyLines);
            
            var sections = ListModule.OfSeq(new List<Tuple<string, FSharpList<string>>>
            {
                new("VAR", ListModule.OfSeq(prog.FbInstances.Select(inst => $"{inst.InstanceName} : {inst.FbName};{comment(inst.Comment)}")))
            });
            
            var decl = declarationText("PROGRAM DS2_TWINCAT_MAIN", sections);
            return new TwincatNativeFile("DS2_TWINCAT_MAIN.TcPOU", "POU", "DS2_TWINCAT_MAIN", objectXml("POU", "DS2_TWINCAT_MAIN", decl, FSharpOption<string>.Some(impl)));
        }

        /// <summary>
        /// The cast assumes an ExplicitHardware binding; globalLine calls this method only for that
        /// tag.
        /// </summary>
        internal static string RenderAddressedGlobal(VendorGlobalSym g, VendorAddressBinding matchValue, Unit unitVar)
        {
            var hw = (VendorAddressBinding.ExplicitHardware)matchValue;
            // Outputs get %Q* and inputs get %I*, which leaves the exact address to be linked in
            // the I/O tree, as the note says.
            var location = hw.isOutput ? "%Q*" : "%I*";
            var note = $"DSL address {hw.rawAddr.Trim()}; link this variable in the TwinCAT XAE I/O tree. {g.Comment}";
            var init = g.InitValue.Trim();
            // An initial value is written only when it is not an empty, false or zero default;
            // "TRUE" gives ":= TRUE", while "false" (case-insensitive) or "0" are left out.
            if (!string.Equals(init, "")
                && !string.Equals(init, "FALSE", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(init, "0")
                && !string.Equals(init, "0.0")
                && !string.Equals(init, "REAL#0.0", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(init, "LREAL#0.0", StringComparison.OrdinalIgnoreCase))
            {
                return $"{g.Name} AT {location} : {typeName(g.DataType)} := {init};{comment(note)}";
            }
            return $"{g.Name} AT {location} : {typeName(g.DataType)};{comment(note)}";
        }

        internal static string globalLine(VendorGlobalSym g)
        {
            // Unbound internals get a LOGICAL_UNBOUND prefix in their comment; any other tag keeps
            // its own comment.
            switch (g.Binding.Tag)
            {
                case VendorAddressBinding.Tags.ExplicitHardware:
                    return RenderAddressedGlobal(g, g.Binding, null);
                case VendorAddressBinding.Tags.UnboundInternal:
                    return $"{g.Name} : {typeName(g.DataType)} := {g.InitValue};{comment("LOGICAL_UNBOUND: no physical channel declared. " + g.Comment)}";
                default:
                    return $"{g.Name} : {typeName(g.DataType)} := {g.InitValue};{comment(g.Comment)}";
            }
        }

        public static TwincatNativeFile renderGlobalVariableList(VendorUserFbProgram prog)
        {
            var sections = ListModule.OfSeq(new List<Tuple<string, FSharpList<string>>>
            {
                new("VAR_GLOBAL", ListModule.OfSeq(new string[] { $"SYS_ALWAYS_ON : BOOL := TRUE; (* {"TwinCAT System Always-ON Flag"} *)" }.Concat(prog.Globals.Select(globalLine))))
            });
            var decl = declarationText("", sections);
            return new TwincatNativeFile("GVL_MELRONOR.TcGVL", "GVL", "GVL_MELRONOR", objectXml("GVL", "GVL_MELRONOR", decl, null));
        }

        public static TwincatNativeFile renderPhaseEnum()
        {
            // The enum is qualified-only and strict, with READY, GOING and FINISH as 0, 1 and 2 on
            // an INT base.
            var lines = new[] { "{attribute 'qualified_only'}", "{attribute 'strict'}", "TYPE E_MELRONOR_WORK_PHASE :", "(", "    READY := 0,", "    GOING := 1,", "    FINISH := 2", ") INT;", "END_TYPE" };
            var body = string.Join("\n", lines);
            return new TwincatNativeFile("E_MELRONOR_WORK_PHASE.TcDUT", "DUT", "E_MELRONOR_WORK_PHASE", objectXml("DUT", "E_MELRONOR_WORK_PHASE", body, null));
        }

        public static TwincatNativeProject generate(VendorUserFbProgram prog)
        {
            // The order is GVL, enum, user FBs in list order, then the main program; the hash
            // below depends on this order.
            var files = new List<TwincatNativeFile> { renderGlobalVariableList(prog), renderPhaseEnum() };
            files.AddRange(prog.UserFbs.Select(renderFunctionBlock));
            files.Add(renderMainProgram(prog));

            // Keeps only hardware-bound globals as booleans, where false means input and true
            // means output.
            var physicalGlobals = prog.Globals.Select(g => g.Binding.Tag == VendorAddressBinding.Tags.ExplicitHardware ? (bool?)((VendorAddressBinding.ExplicitHardware)g.Binding).isOutput : null).Where(v => v != null).Select(v => v.Value).ToList();
            
            // The counts are inputs, outputs and unbound globals; the digest is the lowercase hex
            // SHA-256 of all file XML joined with "\n---\n", with a "sha256:" prefix.
            return new TwincatNativeProject(
                ListModule.OfSeq(files),
                physicalGlobals.Where(v => !v).Count(),
                physicalGlobals.Where(v => v).Count(),
                prog.Globals.Where(g => g.Binding.Tag == VendorAddressBinding.Tags.UnboundInternal).Count(),
                "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(EngineeringCommon.utf8.GetBytes(string.Join("\n---\n", files.Select(f => f.xml))))).ToLowerInvariant());
        }

        public static FSharpResult<Unit, FSharpList<string>> verify(string kind, byte[] xmlBytes)
        {
            // Requires TcPlcObject, the given kind element and Declaration; a failure is returned
            // at once, before the Id check.
            var res1 = XmlSchemaVerifier.requireElements(xmlBytes, FSharpList<string>.Cons("TcPlcObject", FSharpList<string>.Cons(kind, FSharpList<string>.Cons("Declaration", FSharpList<string>.Empty))));
            if (res1.IsError) return res1;
            return XmlSchemaVerifier.checkUniqueAttributeValues(xmlBytes, null, "Id");
        }

        public static VerificationProvenance provenanceOf(string kind, byte[] xmlBytes)
        {
            var v = verify(kind, xmlBytes);
            // Records structural provenance only when verify succeeds; otherwise it records
            // notRun.
            return v.IsOk
                ? ExportProvenance.structural("TCPLCOBJECT-STRUCT-1")
                : ExportProvenance.notRun;
        }
    }
}
