using System;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// On the XGI, CODESYS and TIA exports each token write in a work reads what
    /// the writes before it stored, as the `plc` ST does.
    /// </summary>
    public class PlcVendorsTokenWriteTests
    {
        private const string Tray = "ds2 v2;\nproject P { active Main; product Tray { int32 a = 1; int32 b = 0; int32 c = 0; } system Main { flow F { work Load { duration 10ms; } work Fill { duration 20ms; token.a = 6; token.b = token.a + 1; token.c = token.b MOD 4; } work Check { duration 10ms; when token.c = 3; } Load => Fill => Check => exit; } api Run { command F.Load; observe F.Check; product Tray; } } }";

        private const string Copies = "ds2 v2;\nproject P { active Main; product Tray { int32 a = 1; int32 b = 0; int32 c = 0; bool f = false; bool g = false; } system Main { flow F { work Load { duration 10ms; } work Fill { duration 20ms; token.b = token.a; token.a = 6; token.c = token.b; token.f = token.a > 3; token.g = token.f; } work Check { duration 10ms; when token.c = 1 AND token.g; } Load => Fill => Check => exit; } api Run { command F.Load; observe F.Check; product Tray; } } }";

        private static Func<string, string> Export(string source)
        {
            var state = NewState();
            string sha = Ok(Call(state, "melronor.artifact.export", new JsonObject { ["source"] = source, ["targets"] = new JsonArray("xgi", "codesys", "tia") }))["sourceSha256"]!.GetValue<string>();
            return name => Ok(Call(state, "melronor.artifact.get", new JsonObject { ["name"] = name, ["sourceSha256"] = sha }))["content"]!.GetValue<string>();
        }

        [Fact]
        public void VendorExportsComputeEachWriteFromTheWritesBeforeIt()
        {
            var Get = Export(Tray);
            // b takes 6 + 1 and c takes 7 MOD 4: no arithmetic reads the stored a or b.
            string xgi = Get("ls_xgi_userfb_project.xgwx");
            Assert.DoesNotMatch(new Regex(@"FNAME: (?:ADD|MOD)(?:(?!</Rung>).)*>TOK_", RegexOptions.Singleline), xgi);
            Assert.Matches(new Regex(@"FNAME: MOD(?:(?!</Rung>).)*>CALC_ADD_1</Element>", RegexOptions.Singleline), xgi);
            Assert.Equal(2, Regex.Matches(Get("codesys_v3_userfb.xml"), "<expression>TOK_[ab]</expression>").Count);
            Assert.Equal(2, Regex.Matches(Get("siemens_tia_blocks_lad.xml"), "<Component Name=\"TOK_[ab]\"/>").Count);
        }

        [Fact]
        public void XgiCopiesAFieldALaterWriteStoresAndReadsBoolWrites()
        {
            // c takes a as it was before a = 6; f takes 6 > 3 and g takes f.
            string xgi = Export(Copies)("ls_xgi_userfb_project.xgwx");
            string Moved(string from, string to) => @"Fill_COMPLETE</Element>(?:(?!</Rung>).)*FNAME: MOVE(?:(?!</Rung>).)*>" + from + "</Element>(?:(?!</Rung>).)*>" + to + "</Element>";
            Assert.Matches(new Regex(@"FNAME: MOVE(?:(?!</Rung>).)*>TOK_a</Element>(?:(?!</Rung>).)*>TOK_VAL_1</Element>", RegexOptions.Singleline), xgi);
            Assert.Matches(new Regex(Moved("TOK_VAL_1", "TOK_c"), RegexOptions.Singleline), xgi);
            Assert.Matches(new Regex(Moved("CMP_GT_6_3", "TOK_g"), RegexOptions.Singleline), xgi);
        }
    }
}
