/*
 * Builds an electrical I/O bill-of-materials package from a control project IR in one pass. It
 * sizes four module entries from the binding-plan length. It lists one pneumatic assembly per
 * mutex pair and one per work outside any pair. It then walks the work I/O bindings once, filling
 * three text builders in step: a plant index CSV, an EPLAN parts XML and an AutomationML
 * hierarchy. Each builder gets its header before that loop and its closing tags after it, and all
 * three are returned with line endings reduced to a bare newline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Export.Electrical
{
    public static partial class IoBomLegacyPackage
    {
        public static IoBomPackage generateIoBomPackage(ControlProjectIr ir)
        {
            // At least one rack is assumed, so an empty binding plan still yields module
            // quantities for one rack.
            int rackCount = Math.Max(1, ir.IoBindingPlan.Length);

            var d1 = calculateModule(rackCount, 16, "XGI-D24A", "DC 24V 16-Point Digital Input");
            var q1 = calculateModule(rackCount, 16, "XGQ-TR4A", "TR 0.5A 16-Point Digital Output");
            var param3 = calculateModule(rackCount, 32, "6ES7521-1BL00-0AB0", "DI 32x24VDC HF");
            var param4 = calculateModule(rackCount, 32, "6ES7522-1BL01-0AB0", "DQ 32x24VDC/0.5A ST");

            var hardwareBom = new List<HardwareBomItem>();
            // Gathers every work ID that appears in any mutex pair so the works loop below can
            // skip them; an ID in several pairs is stored once.
            var mutexWorksIds = SetModule.Empty<string>();

            // Bill of Materials: Mutex Assemblies
            int lineCounter = 0;
            foreach (var pair in ir.Mutexes)
            {
                int groupIdx = lineCounter;
                string left = pair.Left;
                string right = pair.Right;
                mutexWorksIds = mutexWorksIds.Add(left).Add(right);

                // Item numbers run 1, 2, 3 in insertion order across both loops. Pair g takes
                // valve Y(2g+1) and sensors B(2g+1)..(2g+2); for example, g = 1 gives "Y3 /
                // -B3..4".
                hardwareBom.Add(new HardwareBomItem(
                    hardwareBom.Count + 1,
                    $"{left} <|> {right}",
                    "DOUBLE_ACTING_PNEUMATIC_UNIT",
                    "SMC CDQ2B32-50DZ",
                    1,
                    "SMC SY5220-5LZD-01 (5/2-Way Double Solenoid)",
                    1,
                    "SMC D-M9BW",
                    2,
                    $"=F1+MAIN-Y{groupIdx * 2 + 1} / -B{groupIdx * 2 + 1}..{groupIdx * 2 + 2}"));

                lineCounter++;
            }

            // Bill of Materials: Working Cylinders and Sensors
            int cylCounter = 0;
            foreach (var work in ir.Works)
            {
                int cIdx = cylCounter;
                // cIdx counts every work, including skipped mutex members, so U numbers follow the
                // position in ir.Works and can leave gaps. With works A, B and C where A is
                // paired, B gets U2.
                if (!SetModule.Contains(work.Id, mutexWorksIds))
                {
                    hardwareBom.Add(new HardwareBomItem(
                        hardwareBom.Count + 1,
                        work.Id,
                        "SINGLE_ACTING_OR_DIRECT_UNIT",
                        "SMC CDQ2B25-30DM",
                        1,
                        "SMC SY5120-5LZD-01 (5/2-Way Single Solenoid)",
                        1,
                        "SMC D-M9BW",
                        1,
                        $"=F1+MAIN-U{cIdx + 1}"));
                }
                cylCounter++;
            }

            // EPLAN IEC 81346-2 CSV, parts XML and AutomationML project hierarchy
            var plantIndexBuilder = new StringBuilder();
            plantIndexBuilder.AppendLine("WorkId,Direction,PlcAddress,Symbol,Iec81346DT,TerminalBlock,WireNumber,PowerLoadMa");
            var eplanXmlBuilder = new StringBuilder();
            eplanXmlBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            eplanXmlBuilder.AppendLine("<EplanP8PartsManagement Version=\"2.9\" Standard=\"IEC-81346-2\">");
            var amlBuilder = new StringBuilder();
            amlBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            amlBuilder.AppendLine("<CAEXFile SchemaVersion=\"2.15\" FileName=\"MELRONOR_Eplan_AutomationML.aml\">");
            amlBuilder.AppendLine("  <InstanceHierarchy Name=\"MELRONOR_PlantHierarchy\">");

            // An empty F# list has a null tail, and then the precomputed binding plan is used as
            // is. Otherwise each work is resolved afresh with its zero-based position.
            var bindingsWorks = (ir.Works.TailOrNull == null)
                ? ir.IoBindingPlan
                : ListModule.MapIndexed(FuncConvert.FromFunc<int, IrWork, IoBindingEntry>((idx, w) =>
                    CodegenEngine.resolveWorkIoBinding(ir, idx, w.Id)), ir.Works);

            int bIdx = 0;
            foreach (var b in bindingsWorks)
            {
                int groupIdx = bIdx;
                // The rack slot is one-based, while PLC wire numbers use the zero-based groupIdx;
                // for example, the first binding gives slot 1, part "MELRONOR-001" and wire
                // "I00-00".
                int rackSlot = groupIdx + 1;

                string iSensor = CodegenEngine.normalizeXg5000Symbol($"W_{b.WorkId}_SNS");
                string oSolenoid = CodegenEngine.normalizeXg5000Symbol($"W_{b.WorkId}_OUT");

                string terminalBlockX1 = $"=F1+MAIN-B{rackSlot}";
                string terminalBlockX2 = $"=F1+MAIN-Y{rackSlot}";
                string terminalBlockX3 = $"=F1+CC1-X1:{rackSlot}";
                string terminalBlockX4 = $"=F1+CC1-X2:{rackSlot}";

                // The two-digit format pads but does not cap: index 7 gives "I00-07", and index
                // 123 gives "I00-123".
                string iAddr = $"I00-{groupIdx:00}";
                string qAddr = $"Q01-{groupIdx:00}";

                // Each binding writes a DI row and a DO row, each matching the eight header
                // columns. The last column is the load in milliamps: 15 for the sensor and 120 for
                // the solenoid.
                plantIndexBuilder.AppendLine(
                    $"{CodegenEngine.csvEscape(b.WorkId)},DI,{CodegenEngine.csvEscape(b.SensorInputAddress)},{CodegenEngine.csvEscape(iSensor)},{CodegenEngine.csvEscape(terminalBlockX1)},{CodegenEngine.csvEscape(terminalBlockX3)},{CodegenEngine.csvEscape(iAddr)},15");
                plantIndexBuilder.AppendLine(
                    $"{CodegenEngine.csvEscape(b.WorkId)},DO,{CodegenEngine.csvEscape(b.ActuatorOutputAddress)},{CodegenEngine.csvEscape(oSolenoid)},{CodegenEngine.csvEscape(terminalBlockX2)},{CodegenEngine.csvEscape(terminalBlockX4)},{CodegenEngine.csvEscape(qAddr)},120");

                // Only the output side gets a part entry, keyed to the valve designator.
                eplanXmlBuilder.AppendLine(
                    $"  <Part PartNumber=\"MELRONOR-{rackSlot:000}\" DT=\"{terminalBlockX2}\" Symbol=\"{oSolenoid}\" Address=\"{b.ActuatorOutputAddress}\" Wire=\"{qAddr}\"/>");

                // The work ID is entity-escaped here because it is placed inside an attribute
                // value. ID takes the one-based slot, for example "ie_1".
                amlBuilder.AppendLine(
                    $"    <InternalElement Name=\"{b.WorkId.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;")}\" ID=\"ie_{rackSlot}\"><Attribute Name=\"SensorAddress\"><Value>{b.SensorInputAddress}</Value></Attribute><Attribute Name=\"ActuatorAddress\"><Value>{b.ActuatorOutputAddress}</Value></Attribute><Attribute Name=\"IEC81346_DT\"><Value>{terminalBlockX2}</Value></Attribute></InternalElement>");

                bIdx++;
            }

            // Closing tags must come after the loop so every element sits inside its root element.
            eplanXmlBuilder.AppendLine("</EplanP8PartsManagement>");
            amlBuilder.AppendLine("  </InstanceHierarchy>");
            amlBuilder.AppendLine("</CAEXFile>");

            return new IoBomPackage(
                "SVC-16",
                "IEC 81346-2 / IEC 61131-3 / EPLAN Electric P8",
                20.0,
                d1,
                q1,
                param3,
                param4,
                SeqModule.ToList(hardwareBom),
                eplanXmlBuilder.ToString().Replace("\r\n", "\n"),
                amlBuilder.ToString().Replace("\r\n", "\n"),
                plantIndexBuilder.ToString().Replace("\r\n", "\n")
            );
        }
    }
}
