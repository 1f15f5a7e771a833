using System;
using System.IO;
using System.Text;
using Melronor.Host;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Serialization
{
    /// <summary>
    /// Static tables behind the MCP tool catalog (HostMcpSpecs): the 28 canonical Host operations,
    /// the scenario and alias tools, the EVDAZA recovery tools, the synthetic fixture preview
    /// tools, the owner-only operation set, the public export targets and the guide texts.
    /// </summary>
    internal static class ToolCatalog
    {
        /// <summary>(name, effect, description) of the 28 operations of the Host request envelope.</summary>
        internal static readonly FSharpList<Tuple<string, string, string>> AliasTable;
        /// <summary>(name, effect, description, alias target) of every other tool.</summary>
        internal static readonly FSharpList<Tuple<string, string, string, FSharpOption<string>>> OptionalArguments;
        /// <summary>Specs of the 28 canonical operations.</summary>
        internal static readonly FSharpList<HostMcpSpecs.ToolSpec> ReadOnlyTools;
        /// <summary>Specs of the scenario and alias tools.</summary>
        internal static readonly FSharpList<HostMcpSpecs.ToolSpec> WriteTools;
        /// <summary>One recovery tool per EVDAZA family.</summary>
        internal static readonly FSharpList<HostMcpSpecs.ToolSpec> SearchTools;
        /// <summary>Fixture preview specs when the preview is enabled, else empty.</summary>
        internal static readonly FSharpList<HostMcpSpecs.ToolSpec> FileTools;
        /// <summary>All of the above, in catalog order.</summary>
        internal static readonly FSharpList<HostMcpSpecs.ToolSpec> ShellTools;
        /// <summary>ShellTools split into melronor.start and the rest.</summary>
        internal static readonly Tuple<FSharpList<HostMcpSpecs.ToolSpec>, FSharpList<HostMcpSpecs.ToolSpec>> ToolPartitions;
        /// <summary>The exposed catalog, melronor.start first.</summary>
        internal static readonly FSharpList<HostMcpSpecs.ToolSpec> ExtraTools;
        internal static readonly FSharpMap<string, HostMcpSpecs.ToolSpec> ToolsByName;
        internal static readonly FSharpList<string> Prefixes;
        internal static readonly FSharpSet<string> BlockedNames;
        internal static readonly FSharpList<HostMcpSpecs.ToolSpec> CoreTools;
        /// <summary>The synthetic fixture preview has no switch that turns it on in this build.</summary>
        internal static readonly bool IsEnabled = false;
        internal static readonly FSharpList<string> NameList;
        internal static readonly FSharpSet<string> ReservedNames;
        internal static readonly FSharpList<string> KeywordList;
        internal static readonly FSharpSet<string> KeywordSet;
        internal static readonly string Banner;
        /// <summary>(uri, name, mimeType, repository-relative path) of the advertised resources.</summary>
        internal static readonly FSharpList<Tuple<string, string, string, string>> ArgumentRules;
        internal static readonly string Template;

        /// <summary>A fresh read-only stream over the guide template on every read.</summary>
        internal static Stream Resource => new MemoryStream(Encoding.UTF8.GetBytes(Template), false);

        static ToolCatalog()
        {
            // The owner set comes first: building a spec reads it for the description.
            NameList = ListModule.OfArray(new[]
            {
                "melronor.project.patch",
                "melronor.model.propose",
                "melronor.model.adopt",
                "melronor.project.commit",
                "melronor.model.accept",
                "melronor.project.reset",
                "melronor.artifact.export",
                "melronor.artifact.publish_link",
                "melronor.artifact.revoke_link",
                "melronor.aas.sync",
                "melronor.aas.promote",
                "melronor.agent.apply",
                "melronor.production.manage",
                "melronor.production.status",
                "melronor.evdaza.production",
                "melronor.plan.invoke",
                "melronor.sim.step",
                "melronor.run.create",
                "melronor.run.command",
                "melronor.sim.reset",
                "melronor.plc.connect",
                "melronor.plc.read",
                "melronor.plc.write",
                "melronor.plc.deploy",
                "melronor.job.cancel",
                "melronor.job.resume",
                "melronor.scene.layout"
            });
            ReservedNames = new FSharpSet<string>(NameList);

            // The export targets a public caller may name with an explicit source: every listed
            // target except the compiler SDF/AAS bundles.
            KeywordList = ListModule.OfArray(new[]
            {
                "plc", "xgi", "tia", "gxw3", "l5x", "sysmac", "codesys", "twincat", "hmi", "scene3d", "docs",
                "scene3d-build-html", "scene3d-build-zip"
            });
            KeywordSet = new FSharpSet<string>(KeywordList);

            AliasTable = ListModule.OfArray(new[]
            {
                T3("melronor.capabilities.get", "query", "Reports host health, version and capabilities."),
                T3("melronor.catalog.list", "query", "Lists the catalog entries of the host."),
                T3("melronor.model.validate", "query", "Checks a DS2 source and returns its diagnostics."),
                T3("melronor.model.inspect", "query", "Inspects one Work of the model."),
                T3("melronor.model.get", "query", "Returns the active project model."),
                T3("melronor.verify.status", "query", "Returns the state of a verification run."),
                T3("melronor.run.get", "query", "Returns a simulation run."),
                T3("melronor.trace.read", "query", "Reads the scan trace of a run."),
                T3("melronor.job.get", "query", "Returns a background job."),
                T3("melronor.artifact.get", "query", "Returns a generated artifact by name."),
                T3("melronor.scene.inspect", "query", "Inspects the 3D scene of the model."),
                T3("melronor.model.propose", "mutation", "Proposes a change to the active model."),
                T3("melronor.model.import", "query", "Imports an outside model into a DS2 draft."),
                T3("melronor.import.lift", "query", "Lifts imported data into a DS2 draft."),
                T3("melronor.verify.run", "query", "Runs the SCAN-1 simulation and mutant checks on a DS2 source."),
                T3("melronor.artifact.export", "mutation", "Exports PLC, HMI, AAS, 3D and document artifacts from a DS2 source."),
                T3("melronor.scene.render", "query", "Renders the 3D scene and MILS frames of a DS2 source."),
                T3("melronor.optimize.propose", "query", "Proposes optimizations of the model."),
                T3("melronor.service.run", "query", "Runs a service report on the model."),
                T3("melronor.model.adopt", "mutation", "Adopts a proposal into the active workspace."),
                T3("melronor.model.accept", "mutation", "Commits the active workspace revision."),
                T3("melronor.plan.invoke", "mutation", "Invokes a plan step on a run."),
                T3("melronor.run.create", "mutation", "Creates a simulation run."),
                T3("melronor.run.command", "mutation", "Sends a command to a simulation run."),
                T3("melronor.job.cancel", "mutation", "Cancels a background job."),
                T3("melronor.job.resume", "mutation", "Resumes a background job."),
                T3("melronor.artifact.publish_link", "mutation", "Publishes a time-limited download link for an artifact."),
                T3("melronor.artifact.revoke_link", "mutation", "Revokes a published artifact link.")
            });

            FSharpOption<string> none = null;
            OptionalArguments = ListModule.OfArray(new[]
            {
                T4("melronor.start", "query", "Start here: returns a starter DS2 example and the next steps.", none),
                T4("melronor.ai.probe", "query", "Checks an AI-written DS2 source and returns fixes, or the authoring guide.", none),
                T4("melronor.ping", "query", "Health check: returns pong, version and time.", none),
                T4("melronor.project.get", "query", "Returns the active project, its revision and examples.", none),
                T4("melronor.project.inspect", "query", "Returns the active project.", Some("melronor.project.get")),
                T4("melronor.compile", "query", "Compiles a DS2 source and returns the sealed SDF and diagnostics.", none),
                T4("melronor.format", "query", "Formats a DS2 source.", none),
                T4("melronor.lint", "query", "Checks a DS2 source and returns its diagnostics.", none),
                T4("melronor.validate", "query", "Checks a DS2 source.", Some("melronor.lint")),
                T4("melronor.project.migrate", "query", "Migrates a ds2 v1 source to ds2 v2.", none),
                T4("melronor.migrate", "query", "Migrates a DS2 source.", Some("melronor.project.migrate")),
                T4("melronor.propose", "query", "Proposes model changes.", Some("melronor.optimize.propose")),
                T4("melronor.agent.plan", "query", "Plans agent edits of the model.", none),
                T4("melronor.project.patch", "mutation", "Applies text edits to the active workspace source.", none),
                T4("melronor.project.commit", "mutation", "Commits the active workspace revision.", none),
                T4("melronor.project.reset", "mutation", "Resets the active workspace.", none),
                T4("melronor.aas.sync", "mutation", "Syncs the project AAS into the repository.", none),
                T4("melronor.aas.promote", "mutation", "Promotes the project AAS to the sandbox.", none),
                T4("melronor.agent.apply", "mutation", "Applies a planned agent edit.", none),
                T4("melronor.evdaza.preselect", "query", "Preselects EVDAZA fault candidates from imported data.", none),
                T4("melronor.production.manage", "mutation", "Evaluates, ingests and manages the production ledger.", none),
                T4("melronor.production.status", "query", "Returns the production ledger status.", none),
                T4("melronor.evdaza.production", "mutation", "EVDAZA production evaluation.", Some("melronor.production.manage")),
                T4("melronor.work.inspect", "query", "Inspects one Work at a scan.", none),
                T4("melronor.flow.layout", "query", "Returns the flow diagram layout.", none),
                T4("melronor.sim.step", "mutation", "Steps the simulation.", none),
                T4("melronor.sim.reset", "mutation", "Resets the simulation.", none),
                T4("melronor.plc.connect", "hardware", "Connects to a PLC.", none),
                T4("melronor.plc.read", "hardware", "Reads PLC tags.", none),
                T4("melronor.plc.write", "hardware", "Writes PLC tags.", none),
                T4("melronor.plc.deploy", "hardware", "Deploys a program to a PLC.", none),
                T4("melronor.job.status", "query", "Returns a background job's status.", none),
                T4("melronor.audit.query", "query", "Queries the audit log.", none),
                T4("melronor.report.generate", "query", "Generates a report on the model.", none),
                T4("melronor.catalog.lookup", "query", "Looks up catalog entries.", none),
                T4("melronor.library.search", "query", "Searches the 3D asset library.", none),
                T4("lib3d.assets.search", "query", "Searches the 3D asset library.", Some("melronor.library.search")),
                T4("melronor.library.get", "query", "Returns one 3D library asset.", none),
                T4("lib3d.assets.get", "query", "Returns one 3D library asset.", Some("melronor.library.get")),
                T4("melronor.library.download", "query", "Returns download information for a 3D library asset.", none),
                T4("lib3d.assets.download_info", "query", "Returns download information for a 3D library asset.", Some("melronor.library.download")),
                T4("melronor.scene.catalog", "query", "Searches the 3D provider package catalog.", none),
                T4("melronor.scene.layout", "mutation", "Reads or edits the 3D layout workspace.", none),
                T4("melronor.telemetry.subscribe", "query", "Subscribes to runtime telemetry.", none),
                T4("docs_search", "query", "Searches the documentation.", none),
                T4("melronor.docs.search", "query", "Searches the documentation.", Some("docs_search")),
                T4("docs_read", "query", "Reads one documentation page.", none),
                T4("melronor.docs.read", "query", "Reads one documentation page.", Some("docs_read")),
                T4("melronor.plc.formats", "query", "Lists the supported PLC formats.", none),
                T4("melronor.examples.list", "query", "Lists the official DS2 examples.", none),
                T4("melronor.examples.get", "query", "Returns one official DS2 example.", none),
                T4("melronor.scene.build_show_demo", "query", "Returns the 3D Build Show of an official example.", none),
                T4("melronor.plc.analyze", "query", "Analyzes a PLC project file.", none),
                T4("melronor.plc.convert", "query", "Converts a PLC project file into DS2 and AASX.", none),
                T4("melronor.scene.from_photo", "query", "Builds a DS2 source and 3D scene from a field photo.", none),
                T4("melronor.scene.from_drawing", "query", "Builds a DS2 source and 3D scene from a layout drawing.", none)
            });

            ReadOnlyTools = ListModule.Map(HostMcpSpecs.ToolSpecFromTuple.Instance, AliasTable);
            WriteTools = ListModule.Map(HostMcpSpecs.ToolSpecFromOptionTuple.Instance, OptionalArguments);
            SearchTools = ListModule.Map(HostMcpSpecs.EvdazaRecoveryToolFactory.Instance, HostEvdazaContracts.families);

            Prefixes = ListModule.OfArray(new[]
            {
                "melronor.capability_fixture.catalog",
                "melronor.capability_fixture.check",
                "melronor.private_preview.catalog",
                "melronor.private_preview.chunk"
            });
            BlockedNames = new FSharpSet<string>(Prefixes);
            CoreTools = ListModule.OfArray(new[]
            {
                HostMcpSpecs.getToolSpec("melronor.capability_fixture.catalog", "query", "Lists the synthetic capability fixtures (preview).", none),
                HostMcpSpecs.getToolSpec("melronor.capability_fixture.check", "query", "Checks a synthetic capability fixture (preview).", none),
                HostMcpSpecs.getToolSpec("melronor.private_preview.catalog", "query", "Lists the private previews (preview).", none),
                HostMcpSpecs.getToolSpec("melronor.private_preview.chunk", "query", "Returns one chunk of a private preview (preview).", none)
            });
            FileTools = IsEnabled ? CoreTools : FSharpList<HostMcpSpecs.ToolSpec>.Empty;

            ShellTools = ListModule.Concat(new[] { ReadOnlyTools, WriteTools, SearchTools, FileTools });
            ToolPartitions = ListModule.Partition(HostMcpSpecs.IsStartTool.Instance, ShellTools);
            ExtraTools = ListModule.Append(ToolPartitions.Item1, ToolPartitions.Item2);
            ToolsByName = MapModule.OfList(ListModule.Map(HostMcpSpecs.NamedSpecPair.Instance, ExtraTools));

            Banner = "Melronor MCP: call melronor.start with {} first. Read docs with docs_search and docs_read, "
                + "check a DS2 source with melronor.compile or melronor.lint, simulate it with melronor.verify.run, "
                + "and export PLC, HMI, AAS and 3D artifacts with melronor.artifact.export. "
                + "The tools/list response is the authority on tool names and argument schemas.";

            ArgumentRules = ListModule.OfArray(new[]
            {
                new Tuple<string, string, string, string>("urn:melronor:grammar:ds2-v2", "DS2 v2 grammar", "text/plain", "grammar/ds2-v2.ebnf"),
                new Tuple<string, string, string, string>("urn:melronor:grammar:ds2-v1", "DS2 v1 grammar", "text/plain", "grammar/ds2-v1.ebnf"),
                new Tuple<string, string, string, string>("urn:melronor:contract:host", "Host request schema", "application/schema+json", "contracts/host.schema.json"),
                new Tuple<string, string, string, string>("urn:melronor:contract:sdf", "SDF schema", "application/schema+json", "contracts/sdf.schema.json"),
                new Tuple<string, string, string, string>("urn:melronor:contract:intake", "Intake sheet schema", "application/schema+json", "contracts/intake.schema.json"),
                new Tuple<string, string, string, string>("urn:melronor:contract:diagnostics", "Diagnostic codes", "application/json", "contracts/diagnostics.json"),
                new Tuple<string, string, string, string>("urn:melronor:guide:ai-st-expression", "AI ST expression guide", "text/markdown", "docs/AI-ST-EXPRESSION-GUIDE.md"),
                new Tuple<string, string, string, string>("urn:melronor:guide:factory-onboarding:1.0", "3D authoring kit", "text/markdown", "docs/studio-3d-authoring-kit.md")
            });

            Template = "# Melronor MCP guide\n"
                + "\n"
                + "1. Call `melronor.start` with `{}` to get a starter `ds2 v2;` example.\n"
                + "2. Read the language with `docs_search` and `docs_read` (`AI-ST-KIT`, `ST-EXPR-SPEC`).\n"
                + "3. Check a source with `melronor.compile` or `melronor.lint`; fix every diagnostic.\n"
                + "4. Simulate it with `melronor.verify.run`.\n"
                + "5. Export artifacts with `melronor.artifact.export` (`targets`: `plc`, `xgi`, `tia`, `aasx`, `scene3d-build-html`, ...).\n"
                + "\n"
                + "Every call answers with `status` `OK`, `ACCEPTED` or `REJECTED`; a rejection carries `error.code` and `error.message`.\n";
        }

        private static Tuple<string, string, string> T3(string name, string effect, string description) =>
            new Tuple<string, string, string>(name, effect, description);

        private static Tuple<string, string, string, FSharpOption<string>> T4(string name, string effect, string description, FSharpOption<string> aliasOf) =>
            new Tuple<string, string, string, FSharpOption<string>>(name, effect, description, aliasOf);

        private static FSharpOption<string> Some(string name) => FSharpOption<string>.Some(name);
    }
}
