using System;
using Melronor.Aas;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The halves of the self-test curry closures whose other pieces hold only the Invoke or only
    // the fields (002-start).
    public static partial class HostSelfTest
    {
        /// <summary>
        /// Five systems with two active robots: each robot's weld work calls a different weld gun,
        /// and Line calls both robots, so active and passive systems both appear in the package.
        /// </summary>
        internal const string MultiActiveCellSource = "ds2 v2;\nproject MultiActiveCell {\n    active RobotA, RobotB;\n    system Line {\n        flow F {\n            work W { RobotA.Weld > RobotB.Weld; }\n            work R;\n            W =|> R;\n        }\n        api Start = F.W;\n    }\n    system RobotA {\n        flow F {\n            work W { WeldGunA.Clamp; duration 10ms; }\n            work R;\n            W =|> R;\n        }\n        api Weld = F.W;\n    }\n    system RobotB {\n        flow F {\n            work W { WeldGunB.Clamp; duration 10ms; }\n            work R;\n            W =|> R;\n        }\n        api Weld = F.W;\n    }\n    system WeldGunA {\n        flow F {\n            work W { duration 10ms; }\n            work R;\n            W =|> R;\n        }\n        api Clamp = F.W;\n    }\n    system WeldGunB {\n        flow F {\n            work W { duration 10ms; }\n            work R;\n            W =|> R;\n        }\n        api Clamp = F.W;\n    }\n}\n";

        /// <summary>
        /// The AAS repository check: the multi-system cell's save package is ingested into a fresh
        /// in-memory tri-plane repository, then VerifyTriPlaneIngestAndSave checks the ingest and
        /// the saved package's shell and submodel layout.
        /// </summary>
        internal static void RunAasIngestAndSaveChecks()
        {
            var testTriRepo = new TriPlaneAasRepository(null);
            StudioAasxSaveResult cell = AasxPackageEngine.buildStudioSavePackage(MultiActiveCellSource, FSharpOption<string>.Some("MultiActiveCell.aasx"), null, null, null, 10);
            VerifyTriPlaneIngestAndSave(testTriRepo, testTriRepo.IngestAasx(cell.AasxBytes), null);
        }


        private const string SystemShellPrefix = "urn:melronor:aas:shell:system:";
        private const string SystemSubmodelPrefix = "urn:melronor:aas:sm:system:";

        /// <summary>The system a system-level submodel id names ("urn:melronor:aas:sm:system:Line:X" gives "Line"); "" otherwise.</summary>
        internal static string SubmodelSystemName(AasSubmodelDoc sm)
        {
            string id = sm.Id ?? "";
            if (!id.StartsWith(SystemSubmodelPrefix, StringComparison.Ordinal)) return "";
            string rest = id.Substring(SystemSubmodelPrefix.Length);
            int colon = rest.IndexOf(':');
            return colon < 0 ? rest : rest.Substring(0, colon);
        }

        internal sealed class IsSystemShellId : FSharpFunc<AasShellDoc, bool>
        {
            internal static readonly IsSystemShellId Instance = new IsSystemShellId();
            public override bool Invoke(AasShellDoc shell) => (shell.Id ?? "").StartsWith(SystemShellPrefix, StringComparison.Ordinal);
        }

        internal sealed class ShellIdFormatter : FSharpFunc<AasShellDoc, string>
        {
            internal static readonly ShellIdFormatter Instance = new ShellIdFormatter();
            public override string Invoke(AasShellDoc shell) => shell.Id;
        }

        internal sealed class SubmodelIdFormatter : FSharpFunc<AasSubmodelDoc, string>
        {
            internal static readonly SubmodelIdFormatter Instance = new SubmodelIdFormatter();
            public override string Invoke(AasSubmodelDoc sm) => sm.Id;
        }

        /// <summary>A SequenceControlData submodel of a system (its id names the system).</summary>
        internal sealed class IsSequenceControlSystemSubmodel : FSharpFunc<AasSubmodelDoc, bool>
        {
            internal static readonly IsSequenceControlSystemSubmodel Instance = new IsSequenceControlSystemSubmodel();
            public override bool Invoke(AasSubmodelDoc sm) => string.Equals(sm.IdShort, "SequenceControlData") && SubmodelSystemName(sm).Length > 0;
        }

        /// <summary>A SequenceControlData submodel that belongs to no system (project level).</summary>
        internal sealed class ControlArtifactSubmodelFilter : FSharpFunc<AasSubmodelDoc, bool>
        {
            internal static readonly ControlArtifactSubmodelFilter Instance = new ControlArtifactSubmodelFilter();
            public override bool Invoke(AasSubmodelDoc sm) => string.Equals(sm.IdShort, "SequenceControlData") && SubmodelSystemName(sm).Length == 0;
        }

        /// <summary>The SequenceControlData submodel of the passive systems Line, WeldGunA or WeldGunB.</summary>
        internal sealed class IsLineOrWeldGunSubmodel : FSharpFunc<AasSubmodelDoc, bool>
        {
            internal static readonly IsLineOrWeldGunSubmodel Instance = new IsLineOrWeldGunSubmodel();
            public override bool Invoke(AasSubmodelDoc sm)
            {
                string system = SubmodelSystemName(sm);
                return string.Equals(sm.IdShort, "SequenceControlData")
                    && (string.Equals(system, "Line") || string.Equals(system, "WeldGunA") || string.Equals(system, "WeldGunB"));
            }
        }

        internal sealed class ControlArtifactExistsCheck : FSharpFunc<AasSubmodelDoc, bool>
        {
            internal static readonly ControlArtifactExistsCheck Instance = new ControlArtifactExistsCheck();
            public override bool Invoke(AasSubmodelDoc sm) => AasType2Model.hasControlArtifacts(sm);
        }

        /// <summary>
        /// The scenario checker CreateScenarioChecker hands out: for the labelled scenario and one
        /// step, every expected work must enter Going somewhere in the committed trace.
        /// </summary>
        internal sealed partial class LabelledTraceClosure
        {
            public override Unit Invoke(string step, System.Collections.Generic.IEnumerable<string> expected, FSharpList<Melronor.Runtime.ScanSnapshot> trace)
            {
                foreach (string work in expected)
                {
                    if (FindStartScans(trace, work).IsEmpty)
                    {
                        PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>, Unit>(
                            new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>, Unit, string, Unit, Tuple<string, string, string>>("%s/%s: %s never entered Going in the trace"))
                            .Invoke(label).Invoke(step).Invoke(work);
                    }
                }
                return null;
            }
        }

        internal sealed partial class IntForwarder
        {
            public FSharpFunc<int, Unit> Inner;

            internal IntForwarder(FSharpFunc<int, Unit> inner)
            {
                Inner = inner;
            }
        }

        internal sealed partial class BindIntPhaseDouble
        {
            public FSharpFunc<int, FSharpFunc<Phase, FSharpFunc<double, Unit>>> Partial;
        }

        internal sealed partial class CurriedStringUnitClosure2
        {
            public FSharpFunc<string, FSharpFunc<string, Unit>> Inner;

            internal CurriedStringUnitClosure2(FSharpFunc<string, FSharpFunc<string, Unit>> inner)
            {
                Inner = inner;
            }
        }

        internal sealed partial class IntCurryApplier
        {
            public FSharpFunc<int, FSharpFunc<int, Unit>> Inner;

            internal IntCurryApplier(FSharpFunc<int, FSharpFunc<int, Unit>> inner)
            {
                Inner = inner;
            }
        }

        internal sealed partial class IntDoubleIntApplierStage
        {
            public override FSharpFunc<double, FSharpFunc<int, Unit>> Invoke(int value)
            {
                return new DoubleIntHandler(Inner.Invoke(value));
            }
        }

        internal sealed partial class DiagnosticPredicate
        {
            public override bool Invoke(Diagnostic d)
            {
                return string.Equals(d.Severity, "error");
            }
        }

        internal sealed partial class EquivalenceFailureReporter
        {
            public override FSharpFunc<FSharpOption<string>, Unit> Invoke(string value)
            {
                return new OptionStringActionRelay(Inner.Invoke(value));
            }
        }

        internal sealed partial class CapturedStringClosure
        {
            internal CapturedStringClosure(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, Unit>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<string, Unit>> Invoke(string value)
            {
                return new IntStringUnitCurry(Inner.Invoke(value));
            }
        }
    }
}
