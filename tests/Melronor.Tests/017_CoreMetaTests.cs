using System.Linq;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // Part 017 (Melronor.Core): the sealed metadata, sidecar rebind and migration jobs, called as
    // the host (002), the AAS packager (005) and the snapshot builder (013) call them.
    public class CoreMetaTests
    {
        private const string TwoWorks =
            "ds2 v2;\n" +
            "project App {\n" +
            "  active AppControl;\n" +
            "  system AppControl {\n" +
            "    flow Main {\n" +
            "      work W1 { duration 100ms; }\n" +
            "      work W2 { duration 250ms; }\n" +
            "    }\n" +
            "  }\n" +
            "}\n";

        [Fact]
        public void BuildEnrichedSdfMetadata_SealsSourceAndCountsWorks()
        {
            SdfDocument sdf = CoreEngine.parseDs2ToSdf(TwoWorks);
            EnrichedSdfMetadata meta = CoreEngine.buildEnrichedSdfMetadata(TwoWorks, sdf, 10);

            Assert.Equal(2, meta.TotalWorks);
            Assert.Equal(1, meta.TotalFlows);
            Assert.True(meta.Seal.ReadOnly);
            Assert.StartsWith("sha256:", meta.Seal.CanonicalDs2Sha256);
            // Two unlinked Works run side by side: the cycle is the longer one, plus its scan hop.
            Assert.Equal(250, meta.NominalPhysicalCtMs);
            Assert.Equal(10, meta.ScanOverheadMs);
        }

        [Fact]
        public void BuildEnrichedSdfMetadata_LineEndingsDoNotChangeSourceHash_ButEditsDo()
        {
            SdfDocument sdf = CoreEngine.parseDs2ToSdf(TwoWorks);
            string lf = CoreEngine.buildEnrichedSdfMetadata(TwoWorks, sdf, 10).Seal.SourceSha256;
            string crlf = CoreEngine.buildEnrichedSdfMetadata(TwoWorks.Replace("\n", "\r\n"), sdf, 10).Seal.SourceSha256;
            string edited = CoreEngine.buildEnrichedSdfMetadata(TwoWorks.Replace("250ms", "260ms"), sdf, 10).Seal.SourceSha256;

            Assert.Equal(lf, crlf);
            Assert.NotEqual(lf, edited);
        }

        [Fact]
        public void RebindSdfWithMeta_SameSourceAndUids_PreservesAll()
        {
            SdfDocument sdf = CoreEngine.parseDs2ToSdf(TwoWorks);
            EnrichedSdfMetadata meta = CoreEngine.buildEnrichedSdfMetadata(TwoWorks, sdf, 10);

            var rebound = CoreEngine.rebindSdfWithMeta(TwoWorks, sdf, FSharpOption<string>.Some(meta.Seal.SourceSha256), meta.ElementUidTable);

            Assert.Equal("UID_PRESERVED_100PCT", rebound.Item2);
            Assert.Empty(rebound.Item3);
            Assert.Empty(CoreEngine.metaReboundDiagnostics(rebound.Item2, rebound.Item3));
        }

        [Fact]
        public void RebindSdfWithMeta_UnknownIncomingUid_IsReportedAsOrphan()
        {
            SdfDocument sdf = CoreEngine.parseDs2ToSdf(TwoWorks);
            var gone = new ElementUidEntry("work", "App.AppControl.Main.Gone", "0123456789abcdef0123456789abcdef", "no-such-arbitration-key");

            var rebound = CoreEngine.rebindSdfWithMeta(TwoWorks, sdf, null, FSharpList<ElementUidEntry>.Cons(gone, FSharpList<ElementUidEntry>.Empty));

            Assert.Equal("META_PARTIAL_REBOUND_WITH_ORPHANS", rebound.Item2);
            Assert.Equal(new[] { "0123456789abcdef0123456789abcdef" }, rebound.Item3.ToArray());
            Assert.Equal("warning", CoreEngine.metaReboundDiagnostics(rebound.Item2, rebound.Item3).Head.Severity);
        }

        [Fact]
        public void MigrateDs2SourceTo_SameVersion_IsIdentityWithRoundtrip()
        {
            var migration = CoreEngine.migrateDs2SourceTo("ds2/v2", FSharpList<GuardEdgeBinding>.Empty, TwoWorks);

            Assert.Equal("ds2 v2;", migration.Item1.ToLanguageHeader);
            Assert.True(migration.Item1.RoundtripIdentical);
            Assert.StartsWith("ds2 v2;", migration.Item1.MigratedSource);
            Assert.Equal("App", migration.Item2.Project.Name);
        }

        // v1 to v2 prints a work's guard as a v2 source does, so the migrated text reparses to itself.
        [Fact]
        public void MigrateDs2SourceTo_V1ToV2_PrintsGuardsAsV2()
        {
            string v1 = "ds2 v1;\nproject P {\n  system S active {\n    variable bool ready = true;\n    flow F { work A { duration 10ms; when variable.ready; } }\n  }\n}\n";
            var migration = CoreEngine.migrateDs2SourceTo("ds2/v2", FSharpList<GuardEdgeBinding>.Empty, v1);

            Assert.True(migration.Item1.RoundtripIdentical);
            Assert.Contains("when (variable.ready);", migration.Item1.MigratedSource);
        }

    }
}
