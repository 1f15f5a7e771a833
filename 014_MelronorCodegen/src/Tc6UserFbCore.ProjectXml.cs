/*
 * Builds a complete PLCopen TC6 XML project document as one string from a render config and a
 * vendor user-FB program. A map of the program's user FB specs is built once and handed to
 * renderLdBody for every ladder body, so that calls inside any body can see every spec. The text
 * is assembled in a single StringBuilder in document order: headers, then one function-block POU
 * per user FB, then the main program POU, then a configuration holding the task and global
 * variables. SanitizeComment is a separate helper that turns free text into a single line that
 * cannot open or close a comment.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using static Melronor.Codegen.VendorUserFbIr;

namespace Melronor.Codegen;

public static partial class Tc6UserFbCore
{
    /// <summary>
    /// Returns the XML text paired with the rung count of the main program body only; rungs inside
    /// user FB bodies are not added to it. Every element is written with fixed two-space
    /// indentation and "\n" line endings, and config and project names are passed through xmlEscape
    /// before they are placed in attributes or element text.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static Tuple<string, int> renderTc6ProjectXml(Tc6RenderConfig cfg, VendorUserFbProgram prog)
    {
        // Keys each spec through SpecToKeyedTupleMapper and builds an F# Map from the pairs. If
        // two specs produce the same key, the later one in prog.userFbs replaces the earlier one.
        FSharpMap<string, VendorUserFbSpec> map = MapModule.OfList<string, VendorUserFbSpec>(Microsoft.FSharp.Collections.ListModule.Map<VendorUserFbSpec, Tuple<string, VendorUserFbSpec>>(SpecToKeyedTupleMapper.Instance, prog.userFbs));
        StringBuilder stringBuilder = new StringBuilder();
        // The XML declaration must be the first text in the buffer, so nothing may be appended
        // before it.
        StringBuilder stringBuilder2 = stringBuilder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
        stringBuilder2 = stringBuilder.Append("<project xmlns=\"http://www.plcopen.org/xml/tc6_0201\">\n");
        StringBuilder stringBuilder3 = stringBuilder;
        // The creation and modification timestamps are fixed literals rather than the current
        // time, so rendering the same input twice gives identical text.
        FSharpFunc<string, FSharpFunc<string, string>> k = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("  <fileHeader companyName=\"ValleZo\" productName=\"%s\" productVersion=\"%s\" creationDateTime=\"1970-01-01T00:00:00\"/>\n"));
        stringBuilder2 = stringBuilder3.Append(k.Invoke(xmlEscape(cfg.productName)).Invoke(xmlEscape(cfg.productVersion)));
        stringBuilder2 = stringBuilder.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("  <contentHeader name=\"%s\" modificationDateTime=\"1970-01-01T00:00:00\">\n")).Invoke(xmlEscape(prog.projectName)));
        StringBuilder stringBuilder4 = stringBuilder;
        // Writes the profile id, vendor name and PLC model into one pipe-separated comment,
        // escaping each value separately.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> l = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("    <Comment>%s | %s | %s</Comment>\n"));
        stringBuilder2 = stringBuilder4.Append(l.Invoke(xmlEscape(cfg.profileId)).Invoke(xmlEscape(cfg.vendorName)).Invoke(xmlEscape(cfg.plcModel)));
        // Declares a 1:1 scaling for each of the three graphical languages.
        stringBuilder2 = stringBuilder.Append("    <coordinateInfo>\n");
        stringBuilder2 = stringBuilder.Append("      <fbd><scaling x=\"1\" y=\"1\"/></fbd>\n");
        stringBuilder2 = stringBuilder.Append("      <ld><scaling x=\"1\" y=\"1\"/></ld>\n");
        stringBuilder2 = stringBuilder.Append("      <sfc><scaling x=\"1\" y=\"1\"/></sfc>\n");
        stringBuilder2 = stringBuilder.Append("    </coordinateInfo>\n");
        stringBuilder2 = stringBuilder.Append("  </contentHeader>\n");
        stringBuilder2 = stringBuilder.Append("  <types>\n");
        // The dataTypes element is always written empty; no data types are generated.
        stringBuilder2 = stringBuilder.Append("    <dataTypes/>\n");
        stringBuilder2 = stringBuilder.Append("    <pous>\n");
        // Emits one functionBlock POU per entry of prog.userFbs, in list order, including any spec
        // whose key collided in the map.
        for (FSharpList<VendorUserFbSpec> fSharpList = prog.userFbs; !fSharpList.IsEmpty; fSharpList = fSharpList.TailOrNull)
        {
            VendorUserFbSpec headOrDefault = fSharpList.HeadOrDefault;
            // The ladder body is rendered before the POU header is written. This only obtains the
            // text, which is appended later inside the body element, so the order of this call
            // does not change the output.
            Tc6RenderedLdBody tc6RenderedLdBody = renderLdBody(map, cfg.alwaysOnSymbol, "          ", headOrDefault.specStmts);
            stringBuilder2 = stringBuilder.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("      <pou name=\"%s\" pouType=\"functionBlock\">\n")).Invoke(xmlEscape(headOrDefault.specName)));
            stringBuilder2 = stringBuilder.Append("        <interface>\n");
            // The inputVars and outputVars sections are left out entirely when their pin list is
            // empty, rather than written as empty elements.
            if (!headOrDefault.specInputs.IsEmpty)
            {
                stringBuilder2 = stringBuilder.Append("          <inputVars>\n");
                FSharpList<VendorPinDecl> fSharpList2 = headOrDefault.specInputs;
                // Each of these loops walks an F# list by taking the tail before using the head.
                // The empty list's TailOrNull is null, so the loop stops once the current node is
                // the empty terminator, and an empty list runs zero times.
                for (FSharpList<VendorPinDecl> fSharpList3 = fSharpList2.TailOrNull; fSharpList3 != null; fSharpList3 = fSharpList2.TailOrNull)
                {
                    VendorPinDecl headOrDefault2 = fSharpList2.HeadOrDefault;
                    appendVarDeclXml(stringBuilder, "            ", headOrDefault2.pinName, headOrDefault2.pinDataType, null, FSharpOption<string>.Some(headOrDefault2.pinInitValue), FSharpOption<string>.Some(headOrDefault2.pinComment));
                    fSharpList2 = fSharpList3;
                }
                stringBuilder2 = stringBuilder.Append("          </inputVars>\n");
            }
            if (!headOrDefault.specOutputs.IsEmpty)
            {
                stringBuilder2 = stringBuilder.Append("          <outputVars>\n");
                FSharpList<VendorPinDecl> fSharpList2 = headOrDefault.specOutputs;
                for (FSharpList<VendorPinDecl> fSharpList3 = fSharpList2.TailOrNull; fSharpList3 != null; fSharpList3 = fSharpList2.TailOrNull)
                {
                    VendorPinDecl headOrDefault3 = fSharpList2.HeadOrDefault;
                    appendVarDeclXml(stringBuilder, "            ", headOrDefault3.pinName, headOrDefault3.pinDataType, null, FSharpOption<string>.Some(headOrDefault3.pinInitValue), FSharpOption<string>.Some(headOrDefault3.pinComment));
                    fSharpList2 = fSharpList3;
                }
                stringBuilder2 = stringBuilder.Append("          </outputVars>\n");
            }
            // localVars is always written, because every FB declares its own copy of the always-on
            // symbol, initialised to TRUE, ahead of the spec's internal variables.
            stringBuilder2 = stringBuilder.Append("          <localVars>\n");
            appendVarDeclXml(stringBuilder, "            ", cfg.alwaysOnSymbol, "BOOL", null, FSharpOption<string>.Some("TRUE"), FSharpOption<string>.Some("Local Always-True Contact"));
            FSharpList<VendorLocalDecl> fSharpList4 = headOrDefault.specInternals;
            for (FSharpList<VendorLocalDecl> fSharpList2 = fSharpList4.TailOrNull; fSharpList2 != null; fSharpList2 = fSharpList4.TailOrNull)
            {
                VendorLocalDecl headOrDefault4 = fSharpList4.HeadOrDefault;
                appendVarDeclXml(stringBuilder, "            ", headOrDefault4.Name, headOrDefault4.DataType, null, FSharpOption<string>.Some(headOrDefault4.InitValue), FSharpOption<string>.Some(headOrDefault4.Comment));
                fSharpList4 = fSharpList2;
            }
            stringBuilder2 = stringBuilder.Append("          </localVars>\n");
            stringBuilder2 = stringBuilder.Append("        </interface>\n");
            stringBuilder2 = stringBuilder.Append("        <body>\n");
            stringBuilder2 = stringBuilder.Append("          <LD>\n");
            // The prerendered LD text is inserted verbatim. It was rendered with a ten-space
            // indent so that it lines up under the LD element.
            stringBuilder2 = stringBuilder.Append(tc6RenderedLdBody.xmlText);
            stringBuilder2 = stringBuilder.Append("          </LD>\n");
            stringBuilder2 = stringBuilder.Append("        </body>\n");
            stringBuilder2 = stringBuilder.Append("      </pou>\n");
        }
        // The main program body uses the same map and always-on symbol as the FB bodies, and its
        // logicRungs value becomes the second item of the result.
        Tc6RenderedLdBody tc6RenderedLdBody2 = renderLdBody(map, cfg.alwaysOnSymbol, "          ", prog.mainStmts);
        // Only the globals kept by GlobalUsageFilter are declared as externals of the main
        // program. The globalVars list further down still declares every global.
        FSharpList<VendorGlobalSym> fSharpList5 = Microsoft.FSharp.Collections.ListModule.Filter<VendorGlobalSym>(new GlobalUsageFilter(prog), prog.globals);
        stringBuilder2 = stringBuilder.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("      <pou name=\"%s\" pouType=\"program\">\n")).Invoke(xmlEscape(cfg.mainProgramName)));
        stringBuilder2 = stringBuilder.Append("        <interface>\n");
        stringBuilder2 = stringBuilder.Append("          <localVars>\n");
        // Each FB instance becomes a local variable whose type is its FB type name, with no
        // initial value and no address.
        FSharpList<VendorFbInstance> fSharpList6 = prog.fbInstances;
        for (FSharpList<VendorFbInstance> fSharpList7 = fSharpList6.TailOrNull; fSharpList7 != null; fSharpList7 = fSharpList6.TailOrNull)
        {
            VendorFbInstance headOrDefault5 = fSharpList6.HeadOrDefault;
            appendVarDeclXml(stringBuilder, "            ", headOrDefault5.instanceLabel, headOrDefault5.fbTypeName, null, null, FSharpOption<string>.Some(headOrDefault5.instanceComment));
            fSharpList6 = fSharpList7;
        }
        stringBuilder2 = stringBuilder.Append("          </localVars>\n");
        stringBuilder2 = stringBuilder.Append("          <externalVars>\n");
        // Inside the program the always-on symbol is an external reference with no initial value.
        // It resolves to the global of the same name declared in globalVars.
        appendVarDeclXml(stringBuilder, "            ", cfg.alwaysOnSymbol, "BOOL", null, null, FSharpOption<string>.Some("System Always-True Contact"));
        FSharpList<VendorGlobalSym> fSharpList8 = fSharpList5;
        for (FSharpList<VendorGlobalSym> fSharpList7 = fSharpList8.TailOrNull; fSharpList7 != null; fSharpList7 = fSharpList8.TailOrNull)
        {
            VendorGlobalSym headOrDefault6 = fSharpList8.HeadOrDefault;
            appendVarDeclXml(stringBuilder, "            ", headOrDefault6.tagName, headOrDefault6.tagDataType, null, null, FSharpOption<string>.Some(headOrDefault6.tagComment));
            fSharpList8 = fSharpList7;
        }
        stringBuilder2 = stringBuilder.Append("          </externalVars>\n");
        stringBuilder2 = stringBuilder.Append("        </interface>\n");
        stringBuilder2 = stringBuilder.Append("        <body>\n");
        stringBuilder2 = stringBuilder.Append("          <LD>\n");
        stringBuilder2 = stringBuilder.Append(tc6RenderedLdBody2.xmlText);
        stringBuilder2 = stringBuilder.Append("          </LD>\n");
        stringBuilder2 = stringBuilder.Append("        </body>\n");
        stringBuilder2 = stringBuilder.Append("      </pou>\n");
        stringBuilder2 = stringBuilder.Append("    </pous>\n");
        stringBuilder2 = stringBuilder.Append("  </types>\n");
        stringBuilder2 = stringBuilder.Append("  <instances>\n");
        stringBuilder2 = stringBuilder.Append("    <configurations>\n");
        // The configuration, resource and task names come from the config and are escaped like the
        // other names.
        stringBuilder2 = stringBuilder.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("      <configuration name=\"%s\">\n")).Invoke(xmlEscape(cfg.configurationName)));
        stringBuilder2 = stringBuilder.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("        <resource name=\"%s\">\n")).Invoke(xmlEscape(cfg.resourceName)));
        StringBuilder stringBuilder5 = stringBuilder;
        FSharpFunc<string, FSharpFunc<int, string>> j = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("          <task name=\"%s\" interval=\"T#%dms\" priority=\"1\">\n"));
        int num = cfg.scanPeriodMs;
        int num2;
        // Clamps the task interval to at least 1 ms. For example, a scanPeriodMs of 0 or -5 gives
        // T#1ms, and 10 gives T#10ms.
        if (1 < num)
        {
            num2 = num;
        }
        else
        {
            num2 = 1;
        }
        stringBuilder2 = stringBuilder5.Append(j.Invoke(xmlEscape(cfg.taskName)).Invoke(num2));
        StringBuilder stringBuilder6 = stringBuilder;
        // The instance name is the main program name with INST_ in front, and its type is the main
        // program name, so the task runs the main POU written above. A program named Main becomes
        // INST_Main of type Main.
        FSharpFunc<string, FSharpFunc<string, string>> m = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("            <pouInstance name=\"INST_%s\" typeName=\"%s\"/>\n"));
        stringBuilder2 = stringBuilder6.Append(m.Invoke(xmlEscape(cfg.mainProgramName)).Invoke(xmlEscape(cfg.mainProgramName)));
        stringBuilder2 = stringBuilder.Append("          </task>\n");
        stringBuilder2 = stringBuilder.Append("          <globalVars name=\"GVL_MELRONOR\">\n");
        // The always-on flag is declared globally with the optional address from the config and an
        // initial value of TRUE.
        appendVarDeclXml(stringBuilder, "            ", cfg.alwaysOnSymbol, "BOOL", cfg.alwaysOnAddressOpt, FSharpOption<string>.Some("TRUE"), FSharpOption<string>.Some("System Always-True Flag"));
        FSharpList<VendorGlobalSym> fSharpList9 = prog.globals;
        for (FSharpList<VendorGlobalSym> fSharpList7 = fSharpList9.TailOrNull; fSharpList7 != null; fSharpList7 = fSharpList9.TailOrNull)
        {
            VendorGlobalSym headOrDefault7 = fSharpList9.HeadOrDefault;
            // Every global, not just the filtered set, is declared here with its initial value.
            // Its address comes from cfg.resolveGlobalAddress, which receives the whole symbol.
            appendVarDeclXml(stringBuilder, "            ", headOrDefault7.tagName, headOrDefault7.tagDataType, cfg.resolveGlobalAddress.Invoke(headOrDefault7), FSharpOption<string>.Some(headOrDefault7.tagInitValue), FSharpOption<string>.Some(headOrDefault7.tagComment));
            fSharpList9 = fSharpList7;
        }
        stringBuilder2 = stringBuilder.Append("          </globalVars>\n");
        stringBuilder2 = stringBuilder.Append("        </resource>\n");
        stringBuilder2 = stringBuilder.Append("      </configuration>\n");
        stringBuilder2 = stringBuilder.Append("    </configurations>\n");
        stringBuilder2 = stringBuilder.Append("  </instances>\n");
        stringBuilder2 = stringBuilder.Append("</project>\n");
        // The closing project tag has been written, so the buffer now holds the complete document.
        return new Tuple<string, int>(stringBuilder.ToString(), tc6RenderedLdBody2.logicRungs);
    }
    /// <summary>
    /// Returns an empty string for null or empty input, so callers never receive null.
    /// </summary>
    internal static string SanitizeComment(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return "";
        }
        // Splits the comment delimiters by inserting a space, and turns CR and LF each into a
        // space, so the text stays on one line inside a comment. The order of replacements
        // matters: "(*)" first becomes "(* )" and then "( * )". "\r\n" becomes two spaces.
        return s.Replace("*)", "* )").Replace("(*", "( *").Replace("\r", " ").Replace("\n", " ");
    }
}
