using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostProductionRunsStatusTests;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002 (host): a SILS_MODEL_PLANT run carries the request's tokens to
    /// their exit, the nested options act as the top-level ones, and asOfRevision answers the
    /// ledger as it stood then; with the cursor it stood at.
    /// </summary>
    public class HostProductionOptionsTests
    {
        [Fact]
        public void SilsModelPlantRunCarriesTheGivenTokenToItsExit()
        {
            var token = Call(NewState(), "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = BoxLine, ["executionMode"] = "SILS_MODEL_PLANT", ["initialTokens"] = new JsonObject { ["Load"] = 7 } })["result"]!["tokens"]![0]!;
            Assert.Equal(7, token["tokenRootId"]!.GetValue<int>());
            Assert.Equal("Box", token["productKind"]!.GetValue<string>());
            Assert.NotNull(token["exitMs"]);
        }

        [Fact]
        public void NestedOptionsPersistAndAnswerTheCsv()
        {
            var state = NewState();
            var result = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = BoxLine, ["options"] = new JsonObject { ["persist"] = true, ["includeCsv"] = true, ["maxScans"] = 40 } })["result"]!;
            Assert.True(result["ledgerCommitted"]!.GetValue<bool>());
            Assert.Contains("token,1,Box", result["csv"]!.GetValue<string>());
            Assert.Equal(40, Call(state, "melronor.production.status", new JsonObject())["result"]!["calculationRevision"]!.GetValue<int>());
        }

        [Fact]
        public void StatusAsOfAnEarlierRevisionAnswersTheLedgerThen()
        {
            var state = NewState();
            var first = Call(state, "melronor.production.manage", new JsonObject { ["action"] = "ingest", ["source"] = BoxLine, ["maxScans"] = 30 })["result"]!;
            Call(state, "melronor.production.manage", new JsonObject { ["action"] = "ingest", ["source"] = BoxLine, ["maxScans"] = 20, ["initialTokens"] = new JsonObject { ["Load"] = 9 } });
            var asOf = Call(state, "melronor.production.status", new JsonObject { ["asOfRevision"] = 30 })["result"]!;
            Assert.Equal(30, asOf["calculationRevision"]!.GetValue<int>());
            Assert.Equal(first["stateHash"]!.GetValue<string>(), asOf["stateHash"]!.GetValue<string>());
        }

        // An as-of status answers that revision's cursor; a negative revision is refused.
        [Fact]
        public void StatusAsOfARevisionAnswersItsCursorAndRefusesANegativeOne()
        {
            var state = NewState();
            Call(state, "melronor.production.manage", new JsonObject { ["action"] = "ingest", ["source"] = BoxLine, ["maxScans"] = 3 });
            Call(state, "melronor.production.manage", new JsonObject { ["action"] = "ingest", ["source"] = BoxLine, ["maxScans"] = 2 });
            Assert.Equal(3L, Call(state, "melronor.production.status", new JsonObject { ["asOfRevision"] = 3 })["result"]!["latestCursor"]!.GetValue<long>());
            Assert.Equal("PRODUCTION_REVISION_NOT_REACHED", Call(state, "melronor.production.status", new JsonObject { ["asOfRevision"] = -1 })["error"]!["code"]!.GetValue<string>());
        }
    }
}
