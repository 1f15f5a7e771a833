using System;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 014 (Melronor.Codegen): PLC code generation as the exporters and the runtime call it —
    /// the IR of a DS2 source rendered to IEC structured text by CodegenEngine.generateSt5Zone,
    /// and vendor renderers registered in PlcVendorExportRegistry.
    /// </summary>
    public class CodegenTests
    {
        private const string Source =
            "ds2 v2;\nproject CodegenSmall {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";

        private const string Profile = "LS_XG5000_XGI_COMPACT/1";

        private static ControlProjectIr Lower(string source) =>
            IrLowering.lowerSdfToIr(CoreEngine.parseDs2ToSdf(source), 10);

        private sealed class FixedRenderer : FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>
        {
            private readonly string text;
            internal FixedRenderer(string text) { this.text = text; }
            public override FSharpFunc<ControlProjectIr, Tuple<string, string>> Invoke(SdfDocument sdf) =>
                FuncConvert.FromFunc<ControlProjectIr, Tuple<string, string>>(ir => Tuple.Create(text, "text/plain"));
        }

        [Fact]
        public void StructuredTextHoldsEveryWorkOfTheSource()
        {
            ControlProjectIr ir = Lower(Source);
            string st = CodegenEngine.generateSt5Zone(ir, Profile);

            Assert.Contains("PROGRAM ", st);
            Assert.EndsWith("END_PROGRAM\n", st);
            Assert.False(ir.Works.IsEmpty);
            foreach (IrWork w in ir.Works)
            {
                string sid = CodegenEngine.safeStId(w.Id);
                Assert.Contains($"IO_OUT_{sid} : BOOL", st);
                Assert.Contains($"IO_OUT_{sid} := W_{sid}_OUTPUT_INTENT;", st);
            }
            Assert.DoesNotContain("\r\n", st);
        }

        [Fact]
        public void StructuredTextIsStableForTheSameIr()
        {
            ControlProjectIr ir = Lower(Source);
            Assert.Equal(CodegenEngine.generateSt5Zone(ir, Profile), CodegenEngine.generateSt5Zone(ir, Profile));
        }

        [Fact]
        public void FirstIdleZoneMemberIsPickedWhenAllMembersRequestStart()
        {
            ControlProjectIr ir = Lower(Source.Replace("      A => B;\n", "      A => B;\n      zone_mutex Z { capacity = 1; members = [A, B]; }\n"));
            string st = CodegenEngine.generateSt5Zone(ir, Profile);
            string first = CodegenEngine.safeStId(ir.Works.Head.Id);
            // A is declared first; no other member's idle or candidate state vetoes its pick.
            Assert.Contains($"IF (NOT ZM_PICKED) AND W_{first}_ZM_CAND AND (ZM_0_ACTIVE < 1) THEN\n", st);
        }

        [Fact]
        public void RegisteredVendorRendererIsFoundByItsFormatName()
        {
            PlcVendorExportRegistry.register("unit-test-vendor", new FixedRenderer("first"));
            FSharpOption<FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>> found =
                PlcVendorExportRegistry.tryFind("unit-test-vendor");
            Assert.NotNull(found);
            Tuple<string, string> rendered = FSharpFunc<SdfDocument, ControlProjectIr>.InvokeFast(found.Value, null, null);
            Assert.Equal("first", rendered.Item1);
        }

        [Fact]
        public void RegisteringAFormatAgainReplacesItsRenderer()
        {
            PlcVendorExportRegistry.register("unit-test-replace", new FixedRenderer("old"));
            PlcVendorExportRegistry.register("unit-test-replace", new FixedRenderer("new"));
            var found = PlcVendorExportRegistry.tryFind("unit-test-replace");
            Assert.Equal("new", FSharpFunc<SdfDocument, ControlProjectIr>.InvokeFast(found.Value, null, null).Item1);
        }

        [Fact]
        public void UnregisteredOrDifferentlyCasedFormatIsNotFound()
        {
            PlcVendorExportRegistry.register("unit-test-case", new FixedRenderer("x"));
            Assert.Null(PlcVendorExportRegistry.tryFind("UNIT-TEST-CASE"));
            Assert.Null(PlcVendorExportRegistry.tryFind("unit-test-never-registered"));
        }

        [Theory]
        [InlineData("Siemens", "tia")]
        [InlineData(" xg5000 ", "xgi")]
        [InlineData("beckhoff", "twincat")]
        [InlineData("st", "st")]
        [InlineData(null, "")]
        public void ExportFormatAliasesFoldToTheEmitterKey(string format, string expected)
        {
            Assert.Equal(expected, PlcProgram.canonicalExportFormat(format));
        }

        [Fact]
        public void VendorFormatsAreKnownButOtherFormatsAreNot()
        {
            Assert.True(PlcVendorExportRegistry.isVendorFormat("tia"));
            Assert.True(PlcVendorExportRegistry.isVendorFormat("codesys3"));
            Assert.False(PlcVendorExportRegistry.isVendorFormat("xml"));
            Assert.False(PlcVendorExportRegistry.isVendorFormat("TIA"));
        }

        [Fact]
        public void EmptyConjunctionIsTrueAndEmptyDisjunctionIsFalse()
        {
            Assert.Equal(ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)), TypedPlcIr.sAndAll(FSharpList<ScalarExpression>.Empty));
            Assert.Equal(ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), TypedPlcIr.sOrAll(FSharpList<ScalarExpression>.Empty));
            var a = ScalarExpression.NewScalarBoundReference("A", ScalarKind.BooleanKind, "BOOL");
            var b = ScalarExpression.NewScalarBoundReference("B", ScalarKind.BooleanKind, "BOOL");
            Assert.Equal(ScalarExpression.NewScalarBinary("and", a, b), TypedPlcIr.sAndAll(ListModule.OfArray(new[] { a, b })));
            // A TRUE literal in a disjunction decides it.
            Assert.Equal(ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)),
                TypedPlcIr.sOrAll(ListModule.OfArray(new[] { a, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)), b })));
        }

        [Fact]
        public void RealEqualityIsLoweredToAnLrealToleranceCompare()
        {
            // REAL-EQ-TOL-1: ABS(REAL_TO_LREAL(a) - REAL_TO_LREAL(b)) <= 1e-6, the runtime's RealEq rule.
            var a = ScalarExpression.NewScalarBoundReference("A", ScalarKind.RealKind, "REAL");
            var one = ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue(1.0f));
            var within = ScalarExpression.NewScalarBinary("<=",
                ScalarExpression.NewScalarUnary("ABS", ScalarExpression.NewScalarBinary("-",
                    ScalarExpression.NewScalarUnary("REAL_TO_LREAL", a), ScalarExpression.NewScalarUnary("REAL_TO_LREAL", one))),
                ScalarExpression.NewScalarLiteral(ScalarValue.NewLRealValue(1e-06)));
            Assert.Equal(within, TypedPlcIr.normalizeNumericProfileExpr(ScalarExpression.NewScalarBinary("==", a, one)));
            // Inequality is the exact complement (a NaN operand makes it true), not a raw "!=".
            Assert.Equal(ScalarExpression.NewScalarUnary("not", within), TypedPlcIr.normalizeNumericProfileExpr(ScalarExpression.NewScalarBinary("!=", a, one)));
        }

        [Fact]
        public void IntegerEqualityStaysAnExactCompare()
        {
            var n = ScalarExpression.NewScalarBoundReference("N", ScalarKind.IntegerKind, "DINT");
            var two = ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(2));
            var eq = ScalarExpression.NewScalarBinary("==", n, two);
            Assert.Equal(eq, TypedPlcIr.normalizeNumericProfileExpr(eq));
        }

        [Fact]
        public void ProjectWithoutOriginWorksHasNoOriginPosture()
        {
            TypedPlcIr.OriginPostureSummary posture = TypedPlcIr.computeOriginPosture(Lower(Source));
            Assert.False(posture.HasOriginFlow2);
            Assert.True(posture.AllOriginCalls2.IsEmpty);
            Assert.True(posture.ManagedLatchWorkIds2.IsEmpty);
        }

        [Fact]
        public void PlcProjectionKeepsTheWorksAndEdgesOfAnActiveOnlyModel()
        {
            ControlProjectIr ir = Lower(Source);
            ControlProjectIr projected = CodegenEngine.projectForPlcCodegen(ir);
            Assert.Equal(ListModule.Map(FuncConvert.FromFunc((IrWork w) => w.Id), ir.Works),
                ListModule.Map(FuncConvert.FromFunc((IrWork w) => w.Id), projected.Works));
            Assert.Equal(ir.Edges.Length, projected.Edges.Length);
            Assert.DoesNotContain(projected.Works, w => w.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal));
            // Projecting again changes nothing: the PLC view is a fixed point.
            Assert.Equal(projected.Works, CodegenEngine.projectForPlcCodegen(projected).Works);
        }

        [Fact]
        public void CompiledProgramHoldsEveryWorkOfTheSourceInItsStructuredText()
        {
            // PlcProgram.compile runs TypedPlcIr.lowerProject and emits ST and PLCopen XML.
            System.Text.Json.Nodes.JsonObject compiled = PlcProgram.compile(Source, 10);
            Assert.Equal("OK", compiled["status"].GetValue<string>());
            string st = compiled["st"]["text"].GetValue<string>();
            Assert.Contains("W_", st);
            Assert.Contains("FINISH", st);
            Assert.False(string.IsNullOrEmpty(compiled["plcopen"]["text"].GetValue<string>()));
            Assert.StartsWith("sha256:", compiled["programHash"].GetValue<string>());
        }

        [Fact]
        public void SourceWithErrorsCompilesToAnErrorResultNotAnException()
        {
            System.Text.Json.Nodes.JsonObject compiled = PlcProgram.compile("ds2 v2;\nproject Broken {", 10);
            Assert.Equal("ERROR", compiled["status"].GetValue<string>());
            Assert.NotEmpty(compiled["diagnostics"].AsArray());
        }

        [Fact]
        public void IndexedReferenceNormalizesToItsClassLevelPath()
        {
            Assert.Equal("Line.Cell.X", TypedPlcIr.NormalizeReference("Line[2].Cell[10].X"));
            Assert.Equal("Plain.Ref", TypedPlcIr.NormalizeReference("Plain.Ref"));
        }
            [Fact]
        public void CompiledPlcOpenXmlIsALadderBetweenPowerRails()
        {
            System.Text.Json.Nodes.JsonObject compiled = PlcProgram.compile(Source, 10);
            string xml = compiled["plcopen"]["text"].GetValue<string>();
            Assert.Contains("<leftPowerRail", xml);
            Assert.Contains("<rightPowerRail", xml);
            Assert.Contains("<coil", xml);
        }

        [Fact]
        public void UnguardedBoolAssignmentIsAContactDrivingACoil()
        {
            var a = ScalarExpression.NewScalarBoundReference("A", ScalarKind.BooleanKind, "BOOL");
            var op = new PlcProgram.Instruction(1, "B3", "Q", a, null, "assign", 1);
            var ids = new FSharpRef<int>(0);
            var g = PlcProgram.graph(FuncConvert.FromFunc<Unit, int>(_ => ++ids.contents), op);
            Assert.Contains(g.Item1, n => n.Kind == "contact" && n.Variable == "A" && !n.Negated);
            Assert.Contains(g.Item1, n => n.Kind == "coil" && n.Variable == "Q");
            Assert.Contains(g.Item1, n => n.Kind == "leftRail");
            Assert.Contains(g.Item1, n => n.Kind == "rightRail");
            Assert.Equal(3, g.Item2.Length);
        }

        [Fact]
        public void NegatedReferenceBecomesANegatedContact()
        {
            var notA = ScalarExpression.NewScalarUnary("not", ScalarExpression.NewScalarBoundReference("A", ScalarKind.BooleanKind, "BOOL"));
            var op = new PlcProgram.Instruction(1, "B3", "Q", notA, null, "assign", 1);
            var ids = new FSharpRef<int>(0);
            var g = PlcProgram.graph(FuncConvert.FromFunc<Unit, int>(_ => ++ids.contents), op);
            Assert.Contains(g.Item1, n => n.Kind == "contact" && n.Variable == "A" && n.Negated);
        }

        [Fact]
        public void DwordOnAnOddWordOverlapsTheNextWord()
        {
            var spans = ListModule.OfArray(new[]
            {
                PlcProgram.BuildAddrSpan("Big", "%MW0", 32L, "M", "W", 0L).Value,
                PlcProgram.BuildAddrSpan("Small", "%MW1", 16L, "M", "W", 1L).Value,
            });
            var found = PlcProgram.CollisionMessageBuilder.Instance.Invoke(Tuple.Create("M", spans));
            Assert.Single(found);
            Assert.Equal("WORD_BOUNDARY_OVERLAP", found.Head.Item1);
        }

        [Fact]
        public void AddressesAreComparedTrimmedAndUpperCased()
        {
            Assert.Equal("%QX0.1", PlcProgram.NormalizeAddress("  %qx0.1 "));
            Assert.Equal("", PlcProgram.NormalizeAddress(null));
        }

        [Fact]
        public void VendorLoweringDeclaresEveryWorkAndSnapshotsItThroughTheUserFb()
        {
            // VendorUserFbIr.lower is what the TIA/XGI emitters and the export snapshot call.
            ControlProjectIr ir = Lower(Source);
            VendorUserFbProgram prog = VendorUserFbIr.lower(FSharpOption<SdfDocument>.Some(CoreEngine.parseDs2ToSdf(Source)), ir);
            Assert.Equal(ir.ProjectName, prog.ProjectName);
            Assert.Contains(prog.UserFbs, fb => fb.Name == "FB_MELRONOR_SNAP16");
            Assert.Contains(prog.FbInstances, i => i.FbName == "FB_MELRONOR_SNAP16");
            foreach (IrWork w in ir.Works)
            {
                Assert.Contains(prog.Globals, g => g.Name.EndsWith("_GOING") && g.Comment.StartsWith(w.SourceName));
            }
            // The snapshot FB folds 32 coils into one call, so the flat count is larger.
            Assert.True(prog.FlatRungCount > prog.MinimizedRungCount);
            Assert.True(prog.RungReductionPct > 0.0);
        }

        [Fact]
        public void ReadableXgiLoweringKeepsTheGlobalTableShape()
        {
            // The export registry pairs the two global tables by position.
            ControlProjectIr ir = Lower(Source);
            var sdf = FSharpOption<SdfDocument>.Some(CoreEngine.parseDs2ToSdf(Source));
            VendorUserFbProgram ascii = VendorUserFbIr.lower(sdf, ir);
            VendorUserFbProgram xgi = VendorUserFbIr.lowerWithPolicy(VendorSymbolPolicy.LsXgiHumanReadable, sdf, ir);
            Assert.Equal(ascii.Globals.Length, xgi.Globals.Length);
            Assert.Equal(ListModule.Map(FuncConvert.FromFunc<VendorGlobalSym, string>(g => g.DataType), ascii.Globals),
                         ListModule.Map(FuncConvert.FromFunc<VendorGlobalSym, string>(g => g.DataType), xgi.Globals));
        }

        [Fact]
        public void SourceWithoutHardwareAddressesHasNoAddressCollision()
        {
            ControlProjectIr ir = Lower(Source);
            var result = PlcProgram.validateAddressCollisions(FSharpOption<SdfDocument>.Some(CoreEngine.parseDs2ToSdf(Source)), ir);
            Assert.True(result.IsOk);
        }

        [Fact]
        public void DppCorrelationWithoutQualityOptionsGivesModelTemplatePassports()
        {
            ControlProjectIr ir = Lower(Source);
            var result = QualityDppCorrelation.parseAndEvaluateFromIrOptions(ir, new System.Text.Json.Nodes.JsonObject(), 0.2, 0.8);
            Assert.Equal("MODEL_TEMPLATE", result.EvidenceClass);
            Assert.Equal(QualityDppCorrelation.JoinMode.ModelTemplate, result.JoinMode);
            Assert.False(result.Passports.IsEmpty);
            Assert.True(result.CulpritRanking.IsEmpty);
        }

        [Fact]
        public void ObservationRowsAreJoinedIntoOnePassportPerToken()
        {
            ControlProjectIr ir = Lower(Source);
            var options = System.Text.Json.Nodes.JsonNode.Parse(
                "{\"observations\":[" +
                "{\"workId\":\"A\",\"cycle\":1,\"tokenId\":\"P1\",\"durationMs\":10}," +
                "{\"workId\":\"B\",\"cycle\":1,\"tokenId\":\"P1\",\"durationMs\":12}," +
                "{\"workId\":\"A\",\"cycle\":2,\"tokenId\":\"P2\",\"durationMs\":11}]}").AsObject();
            var result = QualityDppCorrelation.parseAndEvaluateFromIrOptions(ir, options, 0.2, 0.8);
            Assert.Equal(QualityDppCorrelation.JoinMode.SerialToken, result.JoinMode);
            Assert.Equal(2, result.Passports.Length);
            Assert.Equal(2, result.Passports.Head.Steps.Length);
        }

        [Fact]
        public void ObservationRowStampedForAnotherSourceIsRejected()
        {
            ControlProjectIr ir = Lower(Source);
            var options = System.Text.Json.Nodes.JsonNode.Parse(
                "{\"sourceHash\":\"sha256:aa\",\"observations\":[{\"workId\":\"A\",\"tokenId\":\"P1\",\"durationMs\":10,\"sourceHash\":\"sha256:bb\"}]}").AsObject();
            Assert.Throws<ArgumentException>(() => QualityDppCorrelation.parseAndEvaluateFromIrOptions(ir, options, 0.2, 0.8));
        }

        [Fact]
        public void LadderViewOfACoilAssignmentPointsBackAtItsExecutableNodes()
        {
            // The page view (PlcProgram.24/.26) projects each network through ladderProjection.
            var a = ScalarExpression.NewScalarBoundReference("A", ScalarKind.BooleanKind, "BOOL");
            var b = ScalarExpression.NewScalarBoundReference("B", ScalarKind.BooleanKind, "BOOL");
            var op = new PlcProgram.Instruction(1, "B3", "Q", ScalarExpression.NewScalarBinary("or", a, b), null, "assign", 1);
            var ids = new FSharpRef<int>(0);
            var nextId = FuncConvert.FromFunc<Unit, int>(_ => ++ids.contents);
            var g = PlcProgram.graph(nextId, op);
            var view = PlcProgram.ladderProjection(nextId, op, g.Item1, g.Item2);
            Assert.Contains(view.Item1, n => n.Kind == "contact" && n.Variable == "A");
            Assert.Contains(view.Item1, n => n.Kind == "contact" && n.Variable == "B");
            Assert.Contains(view.Item1, n => n.Kind == "rightRail");
            var coil = Assert.Single(view.Item1, n => n.Kind == "coil" && n.Variable == "Q");
            foreach (var n in view.Item1)
            {
                Assert.True(view.Item3.ContainsKey(n.Id));
            }
            int actualCoil = ListModule.Find(FuncConvert.FromFunc<PlcProgram.Node, bool>(n => n.Kind == "coil"), g.Item1).Id;
            Assert.Contains(actualCoil, view.Item3[coil.Id].SourceIds);
            // Both parallel contacts feed the coil.
            Assert.Equal(2, ListModule.Filter(FuncConvert.FromFunc<PlcProgram.Wire, bool>(w => w.ToNode == coil.Id), view.Item2).Length);
        }

        [Fact]
        public void LadderViewOfANumericAssignmentIsAMoveIntoTheTarget()
        {
            var x = ScalarExpression.NewScalarBoundReference("X", ScalarKind.IntegerKind, "DINT");
            var sum = ScalarExpression.NewScalarBinary("+", x, ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(1)));
            var op = new PlcProgram.Instruction(2, "B3", "N", sum, null, "assign", 2);
            var ids = new FSharpRef<int>(0);
            var nextId = FuncConvert.FromFunc<Unit, int>(_ => ++ids.contents);
            var g = PlcProgram.graph(nextId, op);
            var view = PlcProgram.ladderProjection(nextId, op, g.Item1, g.Item2);
            var move = Assert.Single(view.Item1, n => n.Kind == "block" && n.TypeName == "MOVE");
            Assert.Equal("N :=", move.Label);
            var outVar = Assert.Single(view.Item1, n => n.Kind == "outVariable" && n.Variable == "N");
            Assert.Contains(view.Item2, w => w.FromNode == move.Id && w.ToNode == outVar.Id);
            Assert.DoesNotContain(view.Item1, n => n.Kind == "coil");
        }

        [Fact]
        public void Tc6LadderBodyDrawsOneRungPerCoilBetweenPowerRails()
        {
            var tree = VendorBoolTree.NewVBAnd(ListModule.OfArray(new[] { VendorBoolTree.NewVBAtom(true, "A"), VendorBoolTree.NewVBAtom(false, "B") }));
            var stmts = ListModule.OfArray(new[] { VendorNetStmt.NewVComment("start"), VendorNetStmt.NewVBoolCoil(tree, "Q") });
            var body = Tc6UserFbCore.renderLdBody(MapModule.Empty<string, VendorUserFbSpec>(), "ALWAYS_ON", "", stmts);
            Assert.Equal(1, body.logicRungs);
            Assert.Contains("<leftPowerRail", body.xmlText);
            Assert.Contains("<rightPowerRail", body.xmlText);
            Assert.Contains("<coil", body.xmlText);
            Assert.Contains("negated=\"false\"", body.xmlText);
            Assert.Contains("negated=\"true\"", body.xmlText);
        }
    }
}
