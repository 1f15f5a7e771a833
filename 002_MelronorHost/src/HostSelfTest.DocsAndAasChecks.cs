/*
 * Runs host self-test checks that throw as soon as a host response or an AASX package departs from
 * an expected shape. The failures go through F# printf-style fail helpers, so each one raises an
 * exception whose message embeds the offending JSON or ids. The docs check sends requests through
 * the host's DispatchOperationWithContext and reads fields from the JSON it returns. The tri-plane
 * check validates an ingest result and its repository, then builds and verifies a fresh save
 * package and passes it to the layout check, so the same shell and submodel rules cover both
 * packages.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Melronor.Core;
using Melronor.Runtime;
using Melronor.Aas;
using Melronor.PlcReverse;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
    public static partial class HostSelfTest
    {
        /// <summary>
        /// Takes a docs_search response the caller has already obtained and checks it. It then
        /// issues four more dispatches, each tagged with its own "st-" context id, and fails on the
        /// first response that breaks its expectations. Because each check throws, later dispatches
        /// run only if every earlier one passed. The trailing Unit argument is not read.
        /// </summary>
        internal static void VerifyDocsAndTraceBehaviour(HostStateModule.HostState stHost, JsonObject docSearchResp, Unit unitVar)
        {
            // The null-conditional read means a missing status compares as null against "OK" and
            // fails with the response text rather than a null dereference.
            if (!string.Equals(docSearchResp["status"]?.GetValue<string>(), "OK"))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("DOCS-FIRST-1 docs_search self-test violation: %s"))
                    .Invoke(docSearchResp.ToJsonString());
            }

            // Asks for section 1.3 of SPEC-00, whose content must mention both the DSLText term
            // and the HOST-E403_SDF_READONLY_SEALED code.
            var readArgs = new JsonObject
            {
                ["document_id"] = JsonValue.Create("SPEC-00"),
                ["section"] = JsonValue.Create("1.3")
            };
            // The argument object is wrapped in an F# Some because the dispatcher takes an
            // optional argument object.
            JsonObject readResp = stHost.DispatchOperationWithContext("docs_read", FSharpOption<JsonObject>.Some(readArgs), "st-docs-read", false, false);
            // Both markers are checked with Contains, so extra text around them in the section
            // content is accepted.
            if (!string.Equals(readResp["status"].GetValue<string>(), "OK")
                || !readResp["result"]["content"].GetValue<string>().Contains("DSLText")
                || !readResp["result"]["content"].GetValue<string>().Contains("HOST-E403_SDF_READONLY_SEALED"))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("DOCS-FIRST-1 docs_read self-test violation: %s"))
                    .Invoke(readResp.ToJsonString());
            }

            // No version is supplied here, so the response must show which spec and language
            // version the host picked on its own.
            var autoArgs = new JsonObject
            {
                ["document_id"] = JsonValue.Create("AI-ST-KIT")
            };
            JsonObject autoResp = stHost.DispatchOperationWithContext("docs_read", FSharpOption<JsonObject>.Some(autoArgs), "st-docs-read-v2-auto", false, false);
            // Passes only when the host reports spec version DS2-SPEC-V2.0 at the top level and
            // language version ds2/v2 inside result.
            if (!string.Equals(autoResp["status"].GetValue<string>(), "OK")
                || !string.Equals(autoResp["specVersion"].GetValue<string>(), "DS2-SPEC-V2.0")
                || !string.Equals(autoResp["result"]["languageVersion"].GetValue<string>(), "ds2/v2"))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("docs_read omitted-version v2 auto-profile violation: %s"))
                    .Invoke(autoResp.ToJsonString());
            }

            // Requests the compact guidance profile from the probe operation.
            var probeArgs = new JsonObject
            {
                ["guidanceProfile"] = JsonValue.Create("compact")
            };
            JsonObject probeResp = stHost.DispatchOperationWithContext("melronor.ai.probe", FSharpOption<JsonObject>.Some(probeArgs), "st-probe-compact", false, false);
            // The compact profile must echo its name and include the commandDrivenCycle syntax
            // template. Its guide object must not carry a content key, and it must still return at
            // least one example, so an empty examples array fails.
            if (!string.Equals(probeResp["status"].GetValue<string>(), "OK")
                || !string.Equals(probeResp["result"]["guidanceProfile"].GetValue<string>(), "compact")
                || probeResp["result"]["quickCard"]["syntaxTemplates"]["commandDrivenCycle"] is null
                || probeResp["result"]["guide"].AsObject().ContainsKey("content")
                || probeResp["result"]["examples"].AsArray().Count == 0)
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("melronor.ai.probe compact profile violation: %s"))
                    .Invoke(probeResp.ToJsonString());
            }

            // A three-work DSL project with a command on Main.A and an observation on Main.C, run
            // for 30 scans and 30 rtScans.
            var verifyArgs = new JsonObject
            {
                ["source"] = JsonValue.Create("ds2 v2;\nproject CycleCountSelfTest {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      work C { duration 10ms; }\n      A => B =|> C;\n    }\n    api Run { command Main.A; observe Main.C; }\n  }\n}\n"),
                ["scans"] = JsonValue.Create(30),
                ["rtScans"] = JsonValue.Create(30)
            };
            // All three works start with zero tokens, so any activity in the trace has to come
            // from the external stimulus.
            var initialTokens = new JsonObject
            {
                ["A"] = JsonValue.Create(0),
                ["B"] = JsonValue.Create(0),
                ["C"] = JsonValue.Create(0)
            };
            verifyArgs["initialTokens"] = initialTokens;
            // Three stimulus entries, each naming A, under the keys "0", "10" and "20".
            var externalStimulus = new JsonObject
            {
                ["0"] = new JsonArray(JsonValue.Create("A")),
                ["10"] = new JsonArray(JsonValue.Create("A")),
                ["20"] = new JsonArray(JsonValue.Create("A"))
            };
            verifyArgs["externalStimulus"] = externalStimulus;
            // The result must contain a traceSummary with per-work counters keyed by work name.
            JsonObject verifyResp = stHost.DispatchOperationWithContext("melronor.verify.run", FSharpOption<JsonObject>.Some(verifyArgs), "st-verify-trace-summary", false, false);
            // Three stimuli lead to the expectation of three going entries for A and three finish
            // entries for C. A different count for either fails the check.
            if (!string.Equals(verifyResp["status"].GetValue<string>(), "OK")
                || verifyResp["result"]["traceSummary"]["workGoingEntries"]["A"].GetValue<int>() != 3
                || verifyResp["result"]["traceSummary"]["workFinishEntries"]["C"].GetValue<int>() != 3)
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("melronor.verify.run traceSummary.workFinishEntries self-test violation: %s"))
                    .Invoke(verifyResp.ToJsonString());
            }
        }

        /// <summary>
        /// Expects an Ok result and reads its value directly, so callers must rule out the error
        /// case first, as the tri-plane check does. The Unit argument is not read.
        /// </summary>
        internal static void VerifyAasShellAndSubmodelLayout(FSharpResult<VerifiedAasxPackage, Tuple<string, string>> matchValue, Unit unitVar)
        {
            VerifiedAasxPackage package = matchValue.ResultValue;
            // Puts the primary shell at the head of the child shells so that one list covers every
            // shell in the package.
            FSharpList<AasShellDoc> shells = FSharpList<AasShellDoc>.Cons(package.PrimaryShell, package.ChildShells);
            // Requires exactly five shells, each accepted by IsSystemShellId. On failure the
            // message lists every shell id.
            if (shells.Length != 5 || !ListModule.ForAll<AasShellDoc>(IsSystemShellId.Instance, shells))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<FSharpList<string>, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<FSharpList<string>, Unit>, Unit, string, Unit, FSharpList<string>>("Expected 5 project-independent System AAS shells (no Project AAS), got %A"))
                    .Invoke(ListModule.Map<AasShellDoc, string>(ShellIdFormatter.Instance, shells));
            }

            // Derives the active systems from the package's submodels, as the failure message
            // says, from their control artifacts.
            FSharpList<string> activeSystems = AasType2Model.extractActiveSystemsByControlArtifacts(package.Submodels);
            FSharpList<string> expectedActive = FSharpList<string>.Cons("RobotA", FSharpList<string>.Cons("RobotB", FSharpList<string>.Empty));
            // F# list equality is order-sensitive, so the result must be RobotA then RobotB, with
            // no extras.
            if (!activeSystems.Equals(expectedActive, LanguagePrimitives.GenericEqualityComparer))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<FSharpList<string>, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<FSharpList<string>, Unit>, Unit, string, Unit, FSharpList<string>>("Expected ControlArtifacts-based active systems ['RobotA'; 'RobotB'], got %A"))
                    .Invoke(activeSystems);
            }

            // Any submodel matched by this filter is reported by id, because the package is
            // expected to hold no project-level SequenceControlData.
            FSharpList<AasSubmodelDoc> projectControl = ListModule.Filter<AasSubmodelDoc>(ControlArtifactSubmodelFilter.Instance, package.Submodels);
            if (!projectControl.IsEmpty)
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<FSharpList<string>, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<FSharpList<string>, Unit>, Unit, string, Unit, FSharpList<string>>("Expected zero Project-level SequenceControlData submodels, got %A"))
                    .Invoke(ListModule.Map<AasSubmodelDoc, string>(SubmodelIdFormatter.Instance, projectControl));
            }

            // Selects the submodels that IsLineOrWeldGunSubmodel matches; the error message names
            // these as Line, WeldGunA and WeldGunB.
            FSharpList<AasSubmodelDoc> passive = ListModule.Filter<AasSubmodelDoc>(IsLineOrWeldGunSubmodel.Instance, package.Submodels);
            // Fails if there are not exactly three passive submodels or if any of them has control
            // artifacts. Either case raises the same plain Exception.
            if (passive.Length != 3 || ListModule.Exists<AasSubmodelDoc>(ControlArtifactExistsCheck.Instance, passive))
            {
                throw new Exception("Passive systems Line, WeldGunA, and WeldGunB must not contain ControlArtifacts");
            }
        }

        /// <summary>
        /// Checks a committed ingest and its repository. It then runs the layout check on a package
        /// freshly built from MultiActiveCellSource. Like the layout check, it assumes an Ok result
        /// and ignores the Unit argument.
        /// </summary>
        internal static void VerifyTriPlaneIngestAndSave(TriPlaneAasRepository testTriRepo, FSharpResult<AasxIngestResult, Tuple<string, string>> matchValue, Unit unitVar)
        {
            AasxIngestResult ingest = matchValue.ResultValue;
            // F# None is represented as null, so the null test below means the repository has no
            // hot HMI tags JSON.
            FSharpOption<string> hotHmi = testTriRepo.ReadHotHmiTagsJson();
            // All three conditions are reported together in one message, whichever of them failed.
            if (!string.Equals(ingest.Status, "COMMITTED") || hotHmi == null || ingest.ChildShells.IsEmpty)
            {
                FSharpFunc<string, FSharpFunc<bool, FSharpFunc<int, Unit>>> fail =
                    PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<bool, FSharpFunc<int, Unit>>>, Unit>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<bool, FSharpFunc<int, Unit>>>, Unit, string, Unit, Tuple<string, bool, int>>("TriPlaneAasRepository ingest verification failed: Status=%s, HotHmi=%b, ChildShells=%d"));
                // InvokeFast feeds the status, the hot-HMI presence flag and the child-shell count
                // to the curried failure function in one call.
                FSharpFunc<string, bool>.InvokeFast<int, Unit>(fail, ingest.Status, hotHmi != null, ingest.ChildShells.Length);
            }

            // Only the system-level SequenceControlData submodels are checked for role fields.
            FSharpList<AasSubmodelDoc> systemControl = ListModule.Filter<AasSubmodelDoc>(IsSequenceControlSystemSubmodel.Instance, ingest.Submodels);
            foreach (AasSubmodelDoc submodel in systemControl)
            {
                // Each element map must be free of the three role keys, so a shared system
                // submodel carries no project-specific role. The first offending submodel id ends
                // the check.
                if (MapModule.ContainsKey<string, string>("SystemKind", submodel.Elements)
                    || MapModule.ContainsKey<string, string>("RelativeRole", submodel.Elements)
                    || MapModule.ContainsKey<string, string>("IsActiveInProject", submodel.Elements))
                {
                    PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(
                        new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("System SequenceControlData '%s' must be role-neutral (no SystemKind/RelativeRole/IsActiveInProject)"))
                        .Invoke(submodel.Id);
                }
            }

            // Builds a save package from MultiActiveCellSource under the file name
            // MultiActiveCell.aasx. The three null arguments pass F# None for those optional
            // parameters, and the final argument is 10.
            StudioAasxSaveResult saved = AasxPackageEngine.buildStudioSavePackage(
                MultiActiveCellSource,
                FSharpOption<string>.Some("MultiActiveCell.aasx"),
                null,
                null,
                null,
                10);
            // The built bytes are inspected again, so the save path is held to the same
            // verification as an ingested package.
            FSharpResult<VerifiedAasxPackage, Tuple<string, string>> verified = AasxPackageEngine.inspectAndVerify(saved.AasxBytes);
            if (verified.IsError)
            {
                string code = verified.ErrorValue.Item1;
                string detail = verified.ErrorValue.Item2;
                FSharpFunc<string, FSharpFunc<string, Unit>> fail =
                    PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<string, Unit>>, Unit>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, Unit>>, Unit, string, Unit, Tuple<string, string>>("MultiActiveCell inspectAndVerify failed: %s (%s)"));
                // Reports the error code and its detail text together.
                FSharpFunc<string, string>.InvokeFast<Unit>(fail, code, detail);
                return;
            }
            // Only an Ok result gets here, which meets the layout check's precondition. The saved
            // package must therefore also hold five system shells, with RobotA and RobotB active.
            VerifyAasShellAndSubmodelLayout(verified, null);
        }
    }
}
