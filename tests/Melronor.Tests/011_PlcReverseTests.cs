using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Melronor.PlcReverse;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Ingestion;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    public class PlcReverseTests : IDisposable
    {
        private readonly string _dir;

        public PlcReverseTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "melronor-plcrev-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        // A tiny XG5000 project written as plain XML (the .xgwx reader accepts an unpacked
        // Project XML): one program whose ST body drives a cylinder coil from a start button.
        private const string StBody =
            "IF START_PB AND NOT CYL1_RET_OK THEN\n" +
            "    CYL1_ADV := TRUE;\n" +
            "END_IF;\n" +
            "CYL1_RET := NOT CYL1_ADV;\n";

        private string WriteXgwx(string name, string stBody)
        {
            string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(stBody));
            string xml =
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<Project Name=\"Cell1\">\n" +
                "  <Configurations><Configuration Name=\"PLC1\">\n" +
                "    <GlobalVariables>\n" +
                "      <Symbol Name=\"START_PB\" Address=\"%IX0.0.0\" Type=\"BOOL\" Comment=\"start\"/>\n" +
                "      <Symbol Name=\"CYL1_RET_OK\" Address=\"%IX0.0.1\" Type=\"BOOL\" Comment=\"return ok\"/>\n" +
                "      <Symbol Name=\"CYL1_ADV\" Address=\"%QX0.1.0\" Type=\"BOOL\" Comment=\"advance\"/>\n" +
                "      <Symbol Name=\"CYL1_RET\" Address=\"%QX0.1.1\" Type=\"BOOL\" Comment=\"return\"/>\n" +
                "    </GlobalVariables>\n" +
                "    <Program Name=\"MAIN\">\n" +
                "      <ST_Program><CodeList Compressed=\"0\">" + b64 + "</CodeList></ST_Program>\n" +
                "    </Program>\n" +
                "  </Configuration></Configurations>\n" +
                "</Project>\n";
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, xml, new UTF8Encoding(false));
            return path;
        }

        [Fact]
        public void Convert_XgwxProject_GivesRungsTagsAndLiftedModel()
        {
            // melronor.plc.convert: the pipeline as the host calls it, on a local path.
            string path = WriteXgwx("cell1.xgwx", StBody);
            FSharpResult<PlcReversePipeline.PlcReverseResult, string> r =
                PlcReversePipeline.convertLocalPath(path, PlcReversePipeline.PlcReverseOptions.Default);
            Assert.True(r.IsOk, r.IsOk ? "" : r.ErrorValue);
            PlcReversePipeline.PlcReverseResult res = r.ResultValue;

            Assert.Equal("ls-xgwx", res.FormatKey);
            Assert.True(res.TotalRungCount >= 2, "rungs: " + res.TotalRungCount);
            Assert.Contains(res.Tags, t => t.originalSymbol == "CYL1_ADV");
            Assert.False(string.IsNullOrWhiteSpace(res.Ds2V2.ds2Text));
            // The lifted model is DS2 v2 text that the core parser reads back without an error.
            Assert.StartsWith("ds2 v2;", res.Ds2V2.Ds2Text);
            Assert.True(res.Ds2V2.Errors.IsEmpty, string.Join("; ", res.Ds2V2.Errors));
        }

        [Fact]
        public void CoilCondition_EqualityIsStructural_SoDuplicateBranchesCollapse()
        {
            // Rung conditions are deduplicated through HashSet/Distinct; two separately built
            // trees of the same shape must be one value.
            CoilCondition a = CoilCondition.NewAnd(new[] { CoilCondition.NewVar("X1"), CoilCondition.NewNot(CoilCondition.NewVar("X2")) });
            CoilCondition b = CoilCondition.NewAnd(new[] { CoilCondition.NewVar("X1"), CoilCondition.NewNot(CoilCondition.NewVar("X2")) });
            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(CoilCondition.NewVar("X1").Equals(CoilCondition.NewNegVar("X1")));
            Assert.Single(new HashSet<CoilCondition> { a, b });
        }

        [Fact]
        public void Ingest_XgwxProject_RungsCarryTheStConditions()
        {
            // melronor.import.lift: the ingestor alone, rungs grouped per program.
            string path = WriteXgwx("cell1.xgwx", StBody);
            var r = UnifiedPlcIngestor.ingestLocalPath(path, "auto");
            Assert.True(r.IsOk, r.IsOk ? "" : r.ErrorValue);
            var rungs = r.ResultValue.RungsByPou.SelectMany(p => p.Item2).OfType<Rung.CoilRung>().ToList();
            Rung.CoilRung adv = rungs.Single(c => c.bit == "CYL1_ADV");
            string st = CoilConditionModule.toSt(adv._cond);
            Assert.Contains("START_PB", st);
            Assert.Contains("CYL1_RET_OK", st);
        }

        [Fact]
        public void Ds2V2_OrInsideAnd_StaysGrouped()
        {
            // The DS2 text of X AND (A OR B) must keep the OR grouped, or AND binds first.
            CoilCondition andOr = CoilCondition.NewAnd(new[] { CoilCondition.NewVar("X"), CoilCondition.NewOr(new[] { CoilCondition.NewVar("A"), CoilCondition.NewVar("B") }) });
            Assert.Equal("X AND (A OR B)", Melronor.PlcReverse.Exporters.Ds2V2Emitter.formatCoilCondition(FSharpFunc<string, string>.FromConverter(n => n), andOr).Value);
        }

        [Fact]
        public void Ingest_UnknownFormat_IsRefusedWithReason()
        {
            string path = Path.Combine(_dir, "program.txt");
            File.WriteAllText(path, "LD X0\nOUT Y0\n");
            var r = UnifiedPlcIngestor.ingestLocalPath(path, "auto");
            Assert.True(r.IsError);
            Assert.Contains("not open yet", r.ErrorValue);
            Assert.Contains(".txt", r.ErrorValue);
        }

        [Fact]
        public void Ingest_BlockedTiaArchive_IsRefusedBeforeParsing()
        {
            string path = Path.Combine(_dir, "plant.zap17");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            var r = UnifiedPlcIngestor.ingestLocalPath(path, "auto");
            Assert.True(r.IsError);
            Assert.Contains("TIA Portal", r.ErrorValue);
        }

        [Fact]
        public void Ingest_MissingPathAndEmptyFile_AreErrors()
        {
            Assert.True(UnifiedPlcIngestor.ingestLocalPath(Path.Combine(_dir, "nope.xgwx"), "auto").IsError);
            string empty = Path.Combine(_dir, "empty.xgwx");
            File.WriteAllBytes(empty, Array.Empty<byte>());
            Assert.True(UnifiedPlcIngestor.ingestLocalPath(empty, "auto").IsError);
        }

        [Fact]
        public void Classifier_VendorAddressRules_DecideKind()
        {
            // Rules the classification of every bit rests on: raw I/O by vendor, and the slot
            // direction lookup (Input -> Observe, Output -> Command, outside every slot -> None).
            Assert.True(VendorRules.isRawOutputK(VendorKind.Mitsu, "Y1F"));
            Assert.True(VendorRules.isRawInputK(VendorKind.Mitsu, "X10"));
            Assert.False(VendorRules.isRawInputK(VendorKind.Mitsu, "Y10"));
            Assert.Equal(VendorKind.Ls, VendorRules.normalizeVendor("LS"));
            Assert.Equal(AddressKind.OUT, BitKindModule.toAddressKind(BitKind.Command));
            Assert.Equal(AddressKind.IN, BitKindModule.toAddressKind(BitKind.Observe));

            var slots = ListModule.OfArray(new[]
            {
                new XgkSlotConfig.Slot(0, "XBE-DC32A", XgkSlotConfig.Direction.Input, "P0000", "P001F", ""),
                new XgkSlotConfig.Slot(1, "XBE-TN32A", XgkSlotConfig.Direction.Output, "P0020", "P003F", ""),
            });
            Assert.Equal(BitKind.Observe, XgkSlotConfig.lookupKind(slots, "P0010").Value);
            Assert.Equal(BitKind.Command, XgkSlotConfig.lookupKind(slots, "P0021").Value);
            Assert.Null(XgkSlotConfig.lookupKind(slots, "P0040"));
        }

        [Fact]
        public void CoilCondition_Simplify_FlattensNestedOr()
        {
            CoilCondition c = CoilCondition.NewOr(new[] { CoilCondition.NewVar("a"), CoilCondition.NewOr(new[] { CoilCondition.NewVar("b"), CoilCondition.NewVar("c") }) });
            Assert.Equal("(a OR b OR c)", CoilConditionModule.toSt(CoilConditionModule.simplify(c)));
            Assert.True(CoilConditionModule.isAlwaysTrue(CoilConditionModule.simplify(CoilCondition.NewOr(new[] { CoilCondition.NewVar("a"), CoilCondition.AlwaysTrue }))));
        }
            [Fact]
        public void MapperSidecar_DropsBadRegexKeys_AndBadJsonFallsBackToEmpty()
        {
            string plc = Path.Combine(_dir, "line1.xgwx");
            File.WriteAllText(plc + ".mapper.json", "{\"flow_site_overrides\": {\"(\": \"A\", \"^L1\": \"Line1\"}, \"maxMergeWorksPerComp\": 3, \"outInSuffixPairs\": [[\"_CMD\", \"_FB\"]]}");
            var warnings = new List<string>();
            var cfg = Melronor.PlcReverse.Mapper.MapperConfigModule.tryLoadSidecarWithWarnings(plc, "LS-XGK", warnings);
            Assert.Equal(new[] { "^L1" }, cfg.FlowSiteOverrides.Keys.ToArray());
            Assert.Equal(3, cfg.MaxMergeWorksPerComp);
            Assert.Equal(Tuple.Create("_CMD", "_FB"), cfg.OutInSuffixPairs.Head);
            Assert.Single(warnings);

            File.WriteAllText(plc + ".mapper.json", "{ not json");
            warnings.Clear();
            cfg = Melronor.PlcReverse.Mapper.MapperConfigModule.tryLoadSidecarWithWarnings(plc, "LS-XGK", warnings);
            Assert.Empty(cfg.FlowSiteOverrides);
            Assert.Single(warnings);
        }

        [Fact]
        public void FindInTag_FirstMatchingSuffixPairWins()
        {
            NormalizedTag Tag(string sym, string addr) => new NormalizedTag("CYL1", "", IoKind.In, addr, sym, FSharpOption<string>.None);
            var tags = new[] { Tag("CYL1_I", "%IX0.1"), Tag("CYL1_ADV_OK", "%IX0.2") };
            var pairs = new[] { Tuple.Create("_O", "_I"), Tuple.Create("_ADV", "_ADV_OK") };
            Assert.Equal(Tuple.Create("CYL1_I", "%IX0.1"), Melronor.PlcReverse.Exporters.Ds2CsvEmitter.findInTagTest("CYL1_O", tags, pairs).Value);
            Assert.Equal(Tuple.Create("CYL1_ADV_OK", "%IX0.2"), Melronor.PlcReverse.Exporters.Ds2CsvEmitter.findInTagTest("CYL1_ADV", tags, pairs).Value);
            Assert.Null(Melronor.PlcReverse.Exporters.Ds2CsvEmitter.findInTagTest("CYL1_RET", tags, pairs));
        }

        [Fact]
        public void QualityP2Summary_ContractVersionIsAVersionNotTheModelHash()
        {
            string json = Melronor.PlcReverse.Quality.QualityReport.toJsonP2("3f2a9c", 4, 12.34, 10.0, 15.0, 1, 0.5, 2);
            using var doc = System.Text.Json.JsonDocument.Parse(json);
            Assert.Equal("3f2a9c", doc.RootElement.GetProperty("mmdSha1").GetString());
            Assert.Equal(doc.RootElement.GetProperty("version").GetInt32().ToString(), doc.RootElement.GetProperty("contractVersion").GetString());
        }
    }
}
