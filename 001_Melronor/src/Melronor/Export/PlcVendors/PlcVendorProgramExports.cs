using System;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Export.PlcVendors.LsXgi;
using Melronor.Export.PlcVendors.SiemensTia;
using Melronor.Export.PlcVendors.MitsubishiGxw3;
using Melronor.Export.PlcVendors.RockwellL5x;
using Melronor.Export.PlcVendors.OmronSysmac;
using Melronor.Export.PlcVendors.CodesysV3;
using Melronor.Export.PlcVendors.BeckhoffTwincat;

namespace Melronor.Export.PlcVendors
{
    /// <summary>
    /// The vendor PLC program exports of the plc program export command: for every vendor format
    /// name and alias that PlcVendorExportRegistry.vendorFormats lists, a renderer from the
    /// document and its IR to the vendor's project file text and content type. The host hands in
    /// the registry's register function.
    /// </summary>
    public static class PlcVendorProgramExports
    {
        internal const string XmlContentType = "application/xml; charset=utf-8";

        /// <summary>The shared vendor program of the document, as the export snapshot builds it.</summary>
        internal static VendorUserFbProgram programOf(SdfDocument sdf, ControlProjectIr ir) =>
            VendorUserFbIr.lower(FSharpOption<SdfDocument>.Some(sdf), ir);

        internal static FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>> renderer(Func<SdfDocument, ControlProjectIr, string> render) =>
            FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>.FromConverter(sdf =>
                FSharpFunc<ControlProjectIr, Tuple<string, string>>.FromConverter(ir => Tuple.Create(render(sdf, ir), XmlContentType)));

        public static void registerAll(FSharpFunc<string, FSharpFunc<FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>, Unit>> register)
        {
            // LS XGI lowers with its own symbol policy inside generate; TIA lowers from the
            // document too, the other vendors render the shared program.
            var xgi = renderer((sdf, ir) => XgiUserFbEmitter.generate(sdf, ir).XgiNativeXml);
            var tia = renderer((sdf, ir) => TiaUserFbEmitter.generate(sdf, ir).TiaBlocksLadXml);
            var gxw3 = renderer((sdf, ir) => MitsubishiGxw3Emitter.renderBundle(programOf(sdf, ir), ir.ScanPeriodMs, ir.ProjectName).Gxw3PlcopenXml);
            var l5x = renderer((sdf, ir) => RockwellL5xAoiEmitter.renderBundle(programOf(sdf, ir), ir.ScanPeriodMs, ir.ProjectName).Studio5000L5xXml);
            var sysmac = renderer((sdf, ir) => OmronSysmacEmitter.renderBundle(programOf(sdf, ir), ir.ScanPeriodMs, ir.ProjectName).SysmacPlcopenXml);
            var codesys = renderer((sdf, ir) => CodesysUserFbEmitter.renderBundle(programOf(sdf, ir), ir.ScanPeriodMs, ir.ProjectName).CodesysPlcopenXml);
            var twincat = renderer((sdf, ir) => BeckhoffTwincatEmitter.renderBundle(programOf(sdf, ir), ir.ScanPeriodMs, ir.ProjectName).TwincatPlcopenXml);
            // Every alias is its own registry key, so each is registered separately.
            foreach (var entry in new[] {
                Tuple.Create("xgi", xgi), Tuple.Create("ls", xgi), Tuple.Create("xg5000", xgi),
                Tuple.Create("tia", tia), Tuple.Create("siemens", tia),
                Tuple.Create("gxw3", gxw3), Tuple.Create("mitsubishi", gxw3),
                Tuple.Create("l5x", l5x), Tuple.Create("rockwell", l5x),
                Tuple.Create("sysmac", sysmac), Tuple.Create("omron", sysmac),
                Tuple.Create("codesys", codesys), Tuple.Create("codesys3", codesys),
                Tuple.Create("twincat", twincat), Tuple.Create("beckhoff", twincat) })
            {
                FSharpFunc<string, FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>>.InvokeFast(register, entry.Item1, entry.Item2);
            }
        }
    }
}
