using System;
using System.IO;
using System.Text.Json;
using Xunit;

namespace Melronor.Tests
{
    // The start as a user runs it: Program.main with switches, and the authoring loop on stdin/stdout.
    [Collection("Console")]
    public class StartupTests
    {
        private const string Ds2 =
            "ds2 v2;\nproject CycleCountSelfTest {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      work C { duration 10ms; }\n      A => B =|> C;\n    }\n    api Run { command Main.A; observe Main.C; }\n  }\n}\n";

        private static (int code, string stdout) Run(string[] argv, string stdin)
        {
            TextWriter oldOut = Console.Out;
            TextWriter oldErr = Console.Error;
            TextReader oldIn = Console.In;
            var output = new StringWriter();
            try
            {
                Console.SetOut(output);
                Console.SetError(new StringWriter());
                Console.SetIn(new StringReader(stdin));
                int code = global::Program.main(argv);
                return (code, output.ToString());
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
                Console.SetIn(oldIn);
            }
        }

        private static string Request(object request) => JsonSerializer.Serialize(request);

        [Fact]
        public void Help_returns_zero_and_prints_usage()
        {
            var (code, stdout) = Run(new[] { "--help" }, "");
            Assert.Equal(0, code);
            Assert.Contains("Usage:", stdout);
        }

        [Fact]
        public void Bad_option_returns_two()
        {
            var (code, _) = Run(new[] { "--no-such-option" }, "");
            Assert.Equal(2, code);
        }

        // --self-test goes to the host's self-test: a root without the documentation fails it (exit 1).
        [Fact]
        public void Self_test_switch_runs_the_host_self_test()
        {
            string root = Path.Combine(Path.GetTempPath(), "melronor-start-selftest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            string old = Environment.GetEnvironmentVariable("MELRONOR_ROOT");
            try
            {
                Environment.SetEnvironmentVariable("MELRONOR_ROOT", root);
                var (code, _) = Run(new[] { "--self-test" }, "");
                Assert.Equal(1, code);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MELRONOR_ROOT", old);
            }
        }

        [Fact]
        public void Authoring_loop_answers_a_simulate_request()
        {
            string line = Request(new { id = 7, method = "simulate", source = Ds2, scans = 5, scanPeriodMs = 10 });
            var (code, stdout) = Run(Array.Empty<string>(), line + "\n");
            Assert.Equal(0, code);
            string[] answers = stdout.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.Single(answers);
            using JsonDocument doc = JsonDocument.Parse(answers[0]);
            Assert.Equal(7, doc.RootElement.GetProperty("id").GetInt32());
            JsonElement result = doc.RootElement.GetProperty("result");
            Assert.Equal("completed", result.GetProperty("status").GetString());
            Assert.Equal(5, result.GetProperty("trace").GetArrayLength());
        }

        [Fact]
        public void Entry_work_outside_the_selected_scope_is_not_run()
        {
            string line = Request(new { id = 1, method = "simulate", source = Ds2, entryWorkId = "NoSuchWork" });
            var (_, stdout) = Run(Array.Empty<string>(), line + "\n");
            using JsonDocument doc = JsonDocument.Parse(stdout.Trim());
            JsonElement result = doc.RootElement.GetProperty("result");
            Assert.Equal("unsupported", result.GetProperty("status").GetString());
            Assert.False(result.TryGetProperty("trace", out _));
        }

        [Fact]
        public void Bad_line_and_unknown_method_get_errors_and_the_loop_goes_on()
        {
            string input = "{not json\n" + Request(new { id = 2, method = "nope" }) + "\n"
                           + Request(new { id = 3, method = "simulate", source = Ds2, scans = 1 }) + "\n";
            var (code, stdout) = Run(Array.Empty<string>(), input);
            Assert.Equal(0, code);
            string[] answers = stdout.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(3, answers.Length);
            using (JsonDocument first = JsonDocument.Parse(answers[0]))
                Assert.True(first.RootElement.TryGetProperty("error", out _));
            using (JsonDocument second = JsonDocument.Parse(answers[1]))
            {
                Assert.Equal(2, second.RootElement.GetProperty("id").GetInt32());
                Assert.True(second.RootElement.TryGetProperty("error", out _));
            }
            using (JsonDocument third = JsonDocument.Parse(answers[2]))
                Assert.Equal(3, third.RootElement.GetProperty("id").GetInt32());
        }

        [Fact]
        public void Source_with_errors_is_refused_before_simulation()
        {
            string line = Request(new { id = 4, method = "simulate", source = "ds2 v2;\nproject Broken {" });
            var (_, stdout) = Run(Array.Empty<string>(), line + "\n");
            using JsonDocument doc = JsonDocument.Parse(stdout.Trim());
            Assert.Equal("unsupported", doc.RootElement.GetProperty("result").GetProperty("status").GetString());
        }

        [Theory]
        [InlineData("docs/../../etc/passwd")]
        [InlineData("/docs/a.md")]
        [InlineData("other/a.md")]
        [InlineData("docs")]
        [InlineData("docs/c:evil")]
        public void Asset_paths_that_leave_the_root_are_refused(string relative)
        {
            Assert.Throws<InvalidOperationException>(() => global::Program.ResolveAssetPath("/tmp/root", relative));
        }
    }
}
