using System.Linq;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests
{
    // Part 017 (Melronor.Core): the DS2 compile job, called as the program calls it.
    public class CoreTests
    {
        // Two works in one flow, in the form the program itself writes (see the authoring fallback
        // source and the scaffold writer).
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

        private static string[] WorkNames(SdfDocument doc) =>
            doc.Project.Systems
                .SelectMany(s => s.Works.Concat(s.Flows.SelectMany(f => f.Works)))
                .Select(w => w.Name).Distinct().ToArray();

        [Fact]
        public void ParseDs2ToSdf_TwoWorks_DocumentHoldsBoth()
        {
            SdfDocument doc = CoreEngine.parseDs2ToSdf(TwoWorks);

            Assert.Equal("App", doc.Project.Name);
            SystemDecl system = Assert.Single(doc.Project.Systems);
            Assert.Equal("AppControl", system.Name);
            string[] works = WorkNames(doc);
            Assert.Contains("W1", works);
            Assert.Contains("W2", works);
            Assert.Equal(2, works.Length);
        }

        [Fact]
        public void ParseAndAnalyze_SyntaxSlip_GivesErrorDiagnosticNotThrow()
        {
            // The ';' after the duration of W2 is missing.
            string slip = TwoWorks.Replace("duration 250ms; }", "duration 250ms }");

            var result = Record.Exception(() => CoreEngine.parseAndAnalyzeDs2(slip));
            Assert.Null(result);
            FSharpList<Diagnostic> diagnostics = CoreEngine.parseAndAnalyzeDs2(slip).Item2;
            Diagnostic error = Assert.Single(diagnostics.Where(d => d.Severity == "error").Take(1));
            Assert.StartsWith("DS2-E", error.Code);
            Assert.True(error.Line >= 7, $"error should point at or after W2's line, was {error.Line}");
        }

        [Fact]
        public void ParseSpecs_QuotedSetItemWithComma_StaysOneItem()
        {
            ParsedIoSummary io = StructuredIoSpec.parseSpecs(ListModule.OfArray(new[] { "input string in {\"a\", \"b,c\"}" }));
            Assert.Equal(AstInputCondition.NewInputSet(ListModule.OfArray(new[] { "\"a\"", "\"b,c\"" })), Assert.Single(io.Inputs).Condition);
        }

        [Fact]
        public void ParseAndAnalyze_CleanSource_HasNoErrorDiagnostic()
        {
            FSharpList<Diagnostic> diagnostics = CoreEngine.parseAndAnalyzeDs2(TwoWorks).Item2;
            Assert.DoesNotContain(diagnostics, d => d.Severity == "error");
        }

        [Fact]
        public void ParseDs2ToSdf_DurationLit_IsReadInMilliseconds()
        {
            SdfDocument doc = CoreEngine.parseDs2ToSdf(TwoWorks.Replace("duration 250ms;", "duration 1.5s;"));

            WorkDecl[] works = doc.Project.Systems.Single().Flows.Single().Works.ToArray();
            Assert.Equal(100, works[0].DurationMs);
            Assert.Equal("100ms", works[0].DurationRaw);
            Assert.Equal(1500, works[1].DurationMs);
        }

        [Fact]
        public void ParseAndAnalyze_NameStartingWithDigit_IsErrorAtThatToken()
        {
            FSharpList<Diagnostic> diagnostics = CoreEngine.parseAndAnalyzeDs2(TwoWorks.Replace("work W2", "work 2W")).Item2;

            Diagnostic error = diagnostics.First(d => d.Severity == "error");
            Assert.Equal("DS2-E001", error.Code);
            Assert.Equal(7, error.Line);
        }

        [Fact]
        public void ParseDs2ToSdf_SyntaxSlip_IsRejectedByTheStrictParse()
        {
            string slip = TwoWorks.Replace("duration 250ms; }", "duration 250ms }");

            Assert.Throws<Ds2StaticValidationException>(() => CoreEngine.parseDs2ToSdf(slip));
        }

        [Fact]
        public void ParseAndAnalyze_UnknownWorkInFlowEdge_GivesSemanticError()
        {
            // The edge names W3, which the flow does not declare: the semantic pass reports it.
            string source = TwoWorks.Replace("      work W2 { duration 250ms; }\n", "      work W2 { duration 250ms; }\n      W1 => W3;\n");

            FSharpList<Diagnostic> diagnostics = CoreEngine.parseAndAnalyzeDs2(source).Item2;

            Diagnostic error = Assert.Single(diagnostics.Where(d => d.Severity == "error"));
            Assert.Equal("DS2-E005", error.Code);
            Assert.Equal("App.AppControl.Main", error.Path);
            Assert.Contains("W3", error.Message);
            Assert.Equal(8, error.Line);
        }

        [Fact]
        public void AuthoringAnalyze_TwoWorks_ResultHoldsWorksAndEdge()
        {
            // The authoring job (008 simulate, host studio): two works linked W1 > W2.
            string source = TwoWorks.Replace("      work W2 { duration 250ms; }\n", "      work W2 { duration 250ms; }\n      W1 > W2;\n");

            AuthoringResult result = AuthoringEngine.analyze(source);

            Assert.DoesNotContain(result.diagnostics, d => d.severity == "error");
            Assert.Equal("App", result.projectName);
            Assert.Equal(new[] { "AppControl.Main.W1", "AppControl.Main.W2" }, result.works.Select(w => w.id).ToArray());
            Assert.Equal(250, result.works[1].durationMs);
            Assert.All(result.works, w => Assert.Empty(w.calls));
            AuthoringSystem system = Assert.Single(result.systems);
            Assert.Equal("active", system.kind);
            AuthoringEdge edge = Assert.Single(result.edges);
            Assert.Equal(("AppControl.Main.W1", "AppControl.Main.W2", ">"), (edge.source, edge.target, edge.@operator));
            Assert.Equal(7, result.works[1].sourceRange.startLine);
        }

        [Fact]
        public void ExpandRef_RangeAndCountSelectors_GiveTheIndexedInstances()
        {
            SdfDocument doc = CoreEngine.parseDs2ToSdf(TwoWorks.Replace("work W2 {", "work P[i: 4] {"));
            FSharpList<WorkDecl> works = ListModule.OfSeq(doc.Project.Systems.Single().Flows.Single().Works);

            Assert.Equal(new[] { "P[2]", "P[3]" }, CoreEngine.expandRef(works, "P[2..3]").ToArray());
            Assert.Equal(new[] { "P[3]", "P[2]" }, CoreEngine.expandRef(works, "P[3=>2]").ToArray());
            Assert.Equal(new[] { "P[1]", "P[2]", "P[3]", "P[4]" }, CoreEngine.expandRef(works, "P").ToArray());
            // A range past the declared size is not expanded.
            Assert.Equal(new[] { "P[3..9]" }, CoreEngine.expandRef(works, "P[3..9]").ToArray());
        }
    }
}
