using System.Linq;
using Melronor.Host;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002 (Melronor.Host), intake group: the rules the intake check rests on that need no
    /// embedded rules file — finding order and de-duplication, time-axis brackets and lane relations.
    /// </summary>
    public class HostIntakeTests
    {
        private static HostIntake.Finding Finding(string code, string path, string msg) =>
            new HostIntake.Finding(code, "error", path, msg, null, null, null);

        private static HostIntake.TimeAxis StepAxis(decimal every) =>
            new HostIntake.TimeAxis("S1", "PRINTED", "ms", FSharpOption<decimal>.Some(1M), FSharpList<decimal>.Empty,
                FSharpOption<decimal>.Some(every), "FULL", null, "ms", false, false);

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
