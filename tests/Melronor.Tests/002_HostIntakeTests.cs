using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002 (Melronor.Host), intake group: the intake answer of melronor.ai.probe (the writing
    /// kit for the requested kinds and the check of an observation sheet, as shapeGuideOnly builds
    /// them into the tool result), then the rules the check rests on: schema gate, consistency,
    /// values against their evidence, coverage, timeline against the stated order, finding order,
    /// time-axis brackets and lane relations.
    /// </summary>
    public class HostIntakeTests
    {
        private static HostIntake.Finding Finding(string code, string path, string msg) =>
            new HostIntake.Finding(code, "error", path, msg, null, null, null);

        private static HostIntake.TimeAxis StepAxis(decimal every) =>
            new HostIntake.TimeAxis("S1", "PRINTED", "ms", FSharpOption<decimal>.Some(1M), FSharpList<decimal>.Empty,
                FSharpOption<decimal>.Some(every), "FULL", null, "ms", false, false);

        private static JsonObject Probe(JsonObject payload)
        {
            var result = new JsonObject();
            HostIntake.shapeGuideOnly(FSharpOption<JsonObject>.Some(payload), "standard", result, new Lazy<JsonObject>(() => new JsonObject()));
            return result;
        }

        private static HostIntake.CheckResult Check(string sheetJson) =>
            HostIntake.check(HostIntake.rules.Value, new HostIntake.SheetInput(JsonNode.Parse(sheetJson).AsObject(), false), false);

        private static string[] Codes(HostIntake.CheckResult result, string prefix) =>
            result.findings2.Where(f => f.codeText.StartsWith(prefix, StringComparison.Ordinal))
                .Select(f => f.codeText.Split('_')[0] + "@" + f.pathText).ToArray();

        // One device (double acting: fwd/back), one controller whose work W calls both actions.
        private const string Base = @"""schema"": ""melronor-intake/1"",
            ""sources"": [{ ""id"": ""S1"", ""kind"": ""timing"", ""lang"": ""ko"", ""timeBasis"": ""PRINTED"", ""timeUnit"": ""ms"" }],
            ""transcript"": [{ ""id"": ""T1"", ""src"": ""S1"", ""text"": ""Cyl fwd 500ms back 300ms"" }],
            ""systems"": [{ ""name"": ""Cyl"", ""role"": ""device"", ""kind"": ""double"", ""init"": ""back"", ""ev"": [""T1""] },
                          { ""name"": ""Ctl"", ""role"": ""controller"", ""ev"": [""T1""] }],
            ""actions"": [{ ""sys"": ""Cyl"", ""name"": ""fwd"", ""ev"": [""T1""] }, { ""sys"": ""Cyl"", ""name"": ""back"", ""ev"": [""T1""] }]";

        [Fact]
        public void Probe_with_intake_kinds_answers_a_writing_kit_and_asks_for_the_sheet()
        {
            var result = Probe(new JsonObject { ["intake"] = new JsonArray("timing") });

            Assert.Equal("WRITE_SHEET", result["intake"]["nextAction"].GetValue<string>());
            Assert.Equal("melronor-intake-kit/1", result["intake"]["kit"]["schema"].GetValue<string>());
            Assert.Equal("melronor.ai.probe", result["nextCalls"][0]["name"].GetValue<string>());
        }

        [Fact]
        public void Probe_with_a_sheet_checks_it_and_reports_when_there_is_nothing_to_model()
        {
            var result = Probe(new JsonObject { ["intakeSheet"] = new JsonObject { ["schema"] = "melronor-intake/1" } });

            Assert.Equal("NOT_APPLICABLE", result["intake"]["fidelity"].GetValue<string>());
            Assert.Equal("REPORT", result["intake"]["nextAction"].GetValue<string>());
        }

        [Fact]
        public void A_table_of_the_wrong_type_fails_the_schema_gate_and_stops_the_deeper_passes()
        {
            var result = Check(@"{ ""schema"": ""melronor-intake/1"", ""works"": {} }");

            Assert.Contains("INTAKE-S101@/works", Codes(result, "INTAKE-S101"));
            Assert.Empty(Codes(result, "INTAKE-C4"));
        }

        [Fact]
        public void Two_actions_of_one_double_acting_device_in_one_step_are_a_mutex_conflict()
        {
            var result = Check("{" + Base + @",
                ""works"": [{ ""sys"": ""Ctl"", ""name"": ""W"", ""calls"": [[""Cyl.fwd"", ""Cyl.back""]], ""ev"": [""T1""] }] }");

            Assert.Equal(new[] { "INTAKE-C401@/works/0/calls/0" }, Codes(result, "INTAKE-C401"));
        }

        [Fact]
        public void A_time_must_stand_in_its_evidence_line_and_an_unused_quantity_is_reported()
        {
            var result = Check("{" + Base + @",
                ""works"": [{ ""sys"": ""Ctl"", ""name"": ""A"", ""calls"": [[""Cyl.fwd""]], ""time"": ""500ms"", ""ev"": [""T1""] },
                            { ""sys"": ""Ctl"", ""name"": ""B"", ""calls"": [[""Cyl.back""]], ""time"": ""700ms"", ""ev"": [""T1""] }] }");

            Assert.Equal(new[] { "INTAKE-V201@/works/1/time" }, Codes(result, "INTAKE-V201"));
            var coverage = result.detail.coverage.Value;
            Assert.Equal((2, 1), (coverage.tokenCount, coverage.boundCount));
            Assert.Equal("300ms", Assert.Single(coverage.unusedList).Item2);
        }

        [Fact]
        public void A_timeline_order_that_the_calls_state_otherwise_is_reported()
        {
            var result = Check("{" + Base + @",
                ""works"": [{ ""sys"": ""Ctl"", ""name"": ""W"", ""calls"": [[""Cyl.fwd"", ""Cyl.back""]], ""ev"": [""T1""] }],
                ""timeline"": [{ ""src"": ""S1"", ""of"": ""Cyl.fwd"", ""t0"": 0, ""t1"": 100, ""ev"": [""T1""] },
                               { ""src"": ""S1"", ""of"": ""Cyl.back"", ""t0"": 200, ""t1"": 300, ""ev"": [""T1""] }] }");

            Assert.Equal(new[] { "INTAKE-T604@/timeline/1" }, Codes(result, "INTAKE-T604"));
        }

        [Fact]
        public void SortFindings_drops_repeats_and_orders_by_path_then_message()
        {
            var sorted = HostIntake.sortFindings(new[]
            {
                Finding("INTAKE-A2", "/works/1", "b"),
                Finding("INTAKE-A1", "/works/0", "z"),
                Finding("INTAKE-A2", "/works/1", "b"),
                Finding("INTAKE-A3", "/works/1", "a"),
            });

            Assert.Equal(new[] { "/works/0|z", "/works/1|a", "/works/1|b" },
                sorted.Select(f => f.pathText + "|" + f.messageText).ToArray());
        }

        [Fact]
        public void BoundaryOf_brackets_a_time_by_the_step_that_ends_at_or_after_it()
        {
            var axis = StepAxis(10M);

            var inside = HostIntake.boundaryOf(axis, 25M);
            var onStep = HostIntake.boundaryOf(axis, 30M);
            var zero = HostIntake.boundaryOf(axis, 0M);

            Assert.Equal((20M, 30M), (inside.Low, inside.High));
            Assert.Equal((20M, 30M), (onStep.Low, onStep.High));
            Assert.Equal((0M, 0M), (zero.Low, zero.High));
        }

        [Fact]
        public void Relate_puts_lanes_that_start_together_in_parallel_and_orders_the_others()
        {
            var axis = StepAxis(10M);
            HostIntake.Lane Lane(string key, decimal start, decimal end) =>
                new HostIntake.Lane(key, key, null, axis, HostIntake.boundaryOf(axis, start),
                    FSharpOption<HostIntake.Boundary>.Some(HostIntake.boundaryOf(axis, end)));

            Assert.True(HostIntake.relate(Lane("A", 0M, 50M), Lane("B", 0M, 80M)).IsParallel);
            Assert.True(HostIntake.relate(Lane("A", 0M, 40M), Lane("B", 100M, 150M)).IsBefore);
        }
    }
}
