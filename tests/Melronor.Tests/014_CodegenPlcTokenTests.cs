using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// The PLC programs declare the product fields at their values and write
    /// a work's token assignments; under rtScans a join of parts that differ is blocked as in the
    /// IR, and one of products with no shared field verifies; production.manage runs its rounds.
    /// </summary>
    [Collection("RtMeasurement")]
    public class CodegenPlcTokenTests
    {
        private const string Sheet = "ds2 v2;\nproject P { active Main; product Sheet { int32 w = 3; int32 h = 4; int32 area = 0; } system Main { flow F { work Measure { duration 20ms; when token.w = 3; token.area = token.w * token.h; } work Check { duration 10ms; } Measure => Check => exit; } api Make { command F.Measure; observe F.Check; product Sheet; } } }";

        private static string Joined(string shaft, string bearing) =>
            "ds2 v2;\nproject J { active Main; product Shaft { " + shaft + " } product Bearing { " + bearing + " } system Main { flow F { work MakeShaft { duration 10ms; } work MakeBearing { duration 20ms; } work Assemble { duration 10ms; } (MakeShaft, MakeBearing) => Assemble => exit; } api S { command F.MakeShaft; observe F.Assemble; product Shaft; } api B { command F.MakeBearing; observe F.Assemble; product Bearing; } } }";

        private static JsonObject VerifyJoined(string shaft, string bearing, bool rt)
        {
            var args = new JsonObject { ["source"] = Joined(shaft, bearing), ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("MakeShaft", "MakeBearing") } };
            if (rt) args["rtScans"] = 200;
            return Ok(Call(NewState(), "melronor.verify.run", args));
        }

        [Fact]
        public void PlcAndXgiDeclareFieldValuesAndWriteTheAssignment()
        {
            var state = NewState();
            Ok(Call(state, "melronor.artifact.export", new JsonObject { ["source"] = Sheet, ["targets"] = new JsonArray("plc", "xgi") }));
            string sha = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Sheet))).ToLowerInvariant();
            string Get(string name) => Ok(Call(state, "melronor.artifact.get", new JsonObject { ["name"] = name, ["sourceSha256"] = sha }))["content"]!.GetValue<string>();
            string st = Get("program_5zone.st");
            Assert.Contains("TOK_w : DINT := 3;", st);
            Assert.Matches(@"TOK_area := MATH_\w+;", st);
            Assert.Contains("(TOK_w * TOK_h)", st);
            string xgi = Get("ls_xgi_userfb_project.xgwx");
            Assert.Matches("Name=\"TOK_w\"[^>]*InitValue=\"3\"", xgi);
            Assert.Matches(new Regex(@"Measure_COMPLETE</Element>(?:(?!</Rung>).)*FNAME: MOVE(?:(?!</Rung>).)*>TOK_area</Element>", RegexOptions.Singleline), xgi);
        }

        [Fact]
        public void HeteroJoinUnderRtScansIsBlockedAsInTheIr()
        {
            JsonObject r = VerifyJoined("int32 size = 5;", "int32 size = 6;", true);
            Assert.Equal("HETERO_ASSEMBLY_MISMATCH", r["apiAdmission"]!["stallReason"]!.GetValue<string>());
            Assert.Equal("PASS", r["rtZeroAllocGate"]!["rtShadowStatus"]!.GetValue<string>());
        }

        [Fact]
        public void JoinOfProductsWithNoSharedFieldVerifies()
        {
            Assert.Equal("VERIFIED_PASS", VerifyJoined("int32 dia = 5;", "int32 bore = 6;", false)["evidenceStatus"]!.GetValue<string>());
        }

        [Fact]
        public void ProductionRoundsRunThatManyParts()
        {
            var tokens = Ok(Call(NewState(), "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = HostProductionRunsStatusTests.BoxLine, ["maxScans"] = 100, ["rounds"] = 2 }))["tokens"]!.AsArray();
            Assert.Equal(2, tokens.Count(t => t!["exitMs"] != null));
        }
    }
}
