using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 001 (Melronor.Export.PlcVendors): the vendor PLC project exports that
    /// PlcVendorProgramExports.registerAll installs in the PLC program export registry, and the
    /// option and target rules of the plc-vendors export family.
    /// </summary>
    public class PlcVendorsTests
    {
        private const string Source =
            "ds2 v2;\nproject VendorSmall {\n  active Cell;\n  system Cell {\n    flow Main {\n      work Clamp { duration 10ms; }\n      work Weld { duration 20ms; }\n      Clamp => Weld;\n    }\n    api Run { command Main.Clamp; observe Main.Weld; }\n  }\n}\n";

        private sealed class RegistryRegister : FSharpFunc<string, FSharpFunc<FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>, Unit>>
        {
            public override FSharpFunc<FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>, Unit> Invoke(string format) =>
                FuncConvert.FromAction<FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>>(render => PlcVendorExportRegistry.register(format, render));
        }

        private static string Render(string format, SdfDocument sdf, ControlProjectIr ir)
        {
            var renderer = PlcVendorExportRegistry.tryFind(format);
            Assert.NotNull(renderer);
            var result = FSharpFunc<SdfDocument, ControlProjectIr>.InvokeFast(renderer.Value, sdf, ir);
            Assert.StartsWith("application/xml", result.Item2);
            return result.Item1;
        }

        [Theory]
        [InlineData("xgi", "<Project")]
        [InlineData("tia", "<SW.Blocks.FB")]
        [InlineData("gxw3", "www.iec.ch/61131-10/ed1")]
        [InlineData("l5x", "<RSLogix5000Content")]
        [InlineData("sysmac", "plcopen.org/xml/tc6_0201")]
        [InlineData("codesys", "plcopen.org/xml/tc6_0201")]
        [InlineData("twincat", "plcopen.org/xml/tc6_0201")]
        public void RegisteredVendorFormatRendersProjectHoldingTheWorks(string format, string vendorStructure)
        {
            PlcVendorProgramExports.registerAll(new RegistryRegister());
            SdfDocument sdf = CoreEngine.parseDs2ToSdf(Source);
            ControlProjectIr ir = IrLowering.lowerSdfToIr(sdf, 10);

            string text = Render(format, sdf, ir);

            Assert.Contains(vendorStructure, text);
            Assert.Contains("Clamp", text);
            Assert.Contains("Weld", text);
        }

        [Fact]
        public void EveryVendorFormatNameAndAliasIsRegistered()
        {
            PlcVendorProgramExports.registerAll(new RegistryRegister());
            foreach (string format in PlcVendorExportRegistry.vendorFormats)
                Assert.NotNull(PlcVendorExportRegistry.tryFind(format));
        }

        [Fact]
        public void XgiEthernetIpMustBeDottedIpv4()
        {
            var options = new JsonObject { ["xgiEthernetIp"] = "192.168.9" };
            var result = PlcVendorsExportProvider.validateOptions(options);
            Assert.True(result.IsError);
            Assert.Contains("xgiEthernetIp", result.ErrorValue.Head.Message);

            Assert.True(PlcVendorsExportProvider.validateOptions(new JsonObject { ["xgiEthernetIp"] = "10.0.0.7" }).IsOk);
        }

        [Fact]
        public void ReadOptionsAppliesDefaultsAndUpperCasesVersions()
        {
            var defaults = PlcVendorsExportProvider.readOptions(null);
            Assert.Equal("V18", defaults.TiaVersionText);
            Assert.Equal("XGI-CPUUN", defaults.XgiCpuModelName);
            Assert.Equal(2004, defaults.XgiXgtPortNumber);

            var given = PlcVendorsExportProvider.readOptions(new JsonObject { ["tiaVersion"] = " v19 ", ["iqrCpuModel"] = "r16cpu" });
            Assert.Equal("V19", given.TiaVersionText);
            Assert.Equal("R16CPU", given.IqrCpuModelName);
        }

        [Fact]
        public void TargetsSelectVendorsCaseInsensitivelyAndUnknownTargetsAreRejected()
        {
            var selected = PlcVendorsExportProvider.vendorsFor(SetModule.OfList(ListModule.OfArray(new[] { " L5X ", "ls_xg5000_symbols.csv" })));
            Assert.Equal(new[] { "xgi", "l5x" }, ListModule.ToArray(ListModule.Map(FuncConvert.FromFunc<Tuple<VendorDescriptor, FSharpSet<string>>, string>(t => t.Item1.KeyName), selected)));

            Assert.True(PlcVendorsExportProvider.vendorsFor(SetModule.Singleton("no-such-vendor")).IsEmpty);
            Assert.Contains("rockwell-studio5000-zip", PlcVendorsExportProvider.supportedTargets);
        }

        [Fact]
        public void EngineeringVersionIsRewrittenOnlyForOtherTiaVersions()
        {
            const string xml = "<Document><Engineering version=\"V18\"/></Document>";
            Assert.Same(xml, PlcVendorsExportProvider.rewriteEngineeringVersion("V18", xml));
            Assert.Equal("<Document><Engineering version=\"V19\"/></Document>", PlcVendorsExportProvider.rewriteEngineeringVersion("V19", xml));
        }

        [Fact]
        public void XgiCommentRungIsNoLogicRungAndTakesOneRow()
        {
            var b = Melronor.Export.PlcVendors.LsXgi.XgiUserFbEmitter.renderLdRoutine(
                MapModule.Empty<string, VendorUserFbSpec>(), MapModule.Empty<string, int>(),
                ListModule.OfArray(new[] { VendorNetStmt.NewVComment("a (* b *)"), VendorNetStmt.NewVBoolCoil(VendorBoolTree.NewVBAtom(true, "X"), "Y") }));
            Assert.Equal(2, b.rungs.Count);
            Assert.Equal(1, b.logicRungs);
            Assert.DoesNotContain("(*", b.rungs[0]);
            // The coil rung starts on row 1, so its coil sits at 1*1024 + 31*3 + 1.
            Assert.Contains("ElementType=\"14\" Coordinate=\"1118\">Y<", b.rungs[1]);
        }

        [Fact]
        public void L5xCompareWithEnableHoldsItsOutputWhileTheEnableIsOff()
        {
            var cmp = VendorNetStmt.NewVSysFunc2(ListModule.OfArray(new[] { Tuple.Create(true, "EN") }), VendorSysOp2.GreaterThan, "DINT", "A", "B", "BOOL", "Q");
            var prog = new VendorUserFbProgram("P", 10, FSharpList<VendorGlobalSym>.Empty, SetModule.Empty<string>(), FSharpList<VendorUserFbSpec>.Empty,
                FSharpList<VendorFbInstance>.Empty, ListModule.OfArray(new[] { cmp }), 0, 0, 0, 0.0);
            Assert.Contains("[XIC(EN)GRT(A,B) ,XIO(EN)XIC(Q) ]OTE(Q);", Melronor.Export.PlcVendors.RockwellL5x.RockwellL5xAoiEmitter.renderBundle(prog, 10, "P").Studio5000L5xXml);
        }

        [Fact]
        public void XgiRungTagDropsRepeatedCellsAndSortsByCoordinate()
        {
            var e = Melronor.Export.PlcVendors.LsXgi.XgiUserFbEmitter.renderRungTag(ListModule.OfArray(new[] {
                new Melronor.Export.PlcVendors.LsXgi.XgiUserFbEmitter.XmlElem(4, 1, null, ""),
                new Melronor.Export.PlcVendors.LsXgi.XgiUserFbEmitter.XmlElem(1, 6, null, "A"),
                new Melronor.Export.PlcVendors.LsXgi.XgiUserFbEmitter.XmlElem(4, 1, null, "") }));
            Assert.Equal(2, e.Split("<Element").Length - 1);
            Assert.True(e.IndexOf(">A<", StringComparison.Ordinal) < e.IndexOf("Coordinate=\"4\"", StringComparison.Ordinal));
        }

        [Fact]
        public void TiaHmiDataBlockDeclaresEveryMemberTheSclReads()
        {
            SdfDocument sdf = CoreEngine.parseDs2ToSdf(Source);
            var b = Melronor.Export.PlcVendors.SiemensTia.TiaUserFbEmitter.generate(sdf, IrLowering.lowerSdfToIr(sdf, 10));
            var hmiDb = XDocument.Parse(b.TiaGlobalDbXml).Descendants("SW.Blocks.GlobalDB").Single(d => d.Descendants("Name").Any(n => n.Value == "DB_MELRONOR_HMI"));
            var members = hmiDb.Descendants().Where(e => e.Name.LocalName == "Member").Select(e => (string)e.Attribute("Name")).ToHashSet();
            var read = System.Text.RegularExpressions.Regex.Matches(b.TiaUserFbScl, "\"DB_MELRONOR_HMI\"\\.(\\w+)").Select(m => m.Groups[1].Value).ToHashSet();
            Assert.Contains("HMI_PB_STOP", read);
            Assert.Subset(members, read);
        }

        [Fact]
        public void XgiUserFbVariablesAreWrittenAsTheScanReaderReadsThem()
        {
            SdfDocument sdf = CoreEngine.parseDs2ToSdf(Source);
            var b = Melronor.Export.PlcVendors.LsXgi.XgiUserFbEmitter.generate(sdf, IrLowering.lowerSdfToIr(sdf, 10));
            var doc = XDocument.Parse(b.XgiNativeXml);
            var fb = doc.Descendants("UserFunctionBlock").First();
            string fbName = fb.Nodes().OfType<XText>().First().Value.Trim();
            var vars = fb.Elements("UserFunctionBlockVar").Descendants("Symbol").ToList();
            Assert.Contains(vars, s => (string)s.Attribute("Kind") == "3");
            Assert.Contains(vars, s => (string)s.Attribute("Kind") == "4");
            Assert.All(vars, s => Assert.Contains((string)s.Attribute("Kind"), new[] { "3", "4", "1" }));
            Assert.Equal(Enumerable.Range(0, vars.Count).Select(i => i.ToString()), vars.Select(s => (string)s.Attribute("OrderIndex")));
            var program = doc.Descendants("Program").Single();
            Assert.Contains(program.Element("LocalVariables").Elements("Symbol"), s => (string)s.Attribute("Kind") == "1" && (string)s.Attribute("Type") == fbName);
        }

        [Fact]
        public void ExportedLabelAndSymbolColumnsFollowTheirHeaders()
        {
            var native = Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsvEmitter.generate("P",
                "Class,Label Name,Data Type,Constant,Assign (Device/Label),Initial Value,Comment\nVAR_GLOBAL,StartPb,Bit,,X0,,start\n");
            Assert.StartsWith("StartPb\tVAR_GLOBAL\tBit\t", native.Text.Split("\r\n")[2]);

            SdfDocument sdf = CoreEngine.parseDs2ToSdf(Source);
            var files = Melronor.Export.PlcVendors.LsXgi.LsXg5000BundleEmitter.generateCompactBundleWithSpans(FSharpOption<SdfDocument>.Some(sdf), IrLowering.lowerSdfToIr(sdf, 10)).Item1;
            var columns = JsonNode.Parse(files.ProfileJson)["symbolCsvColumns"].AsArray().Select(c => (string)c);
            Assert.Equal(files.DeclarationsCsv.Split('\n')[0], string.Join(",", columns));
        }
    }
}
