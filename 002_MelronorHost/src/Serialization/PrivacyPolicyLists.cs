/*
 * Holds process-wide privacy policy data: literal name lists for payload fields, provenance
 * fields, deployment modes, spec versions, tools and arguments, plus immutable sets for membership
 * checks and three boolean switches. The static constructor fills every readonly field once,
 * before the class is first used, and the runtime runs it only once even under concurrent access.
 * Each of the eleven sets is built from a HostPrivacy member, not from the literal list beside it,
 * so editing a list here leaves its set unchanged. FSharpSet compares strings ordinally, so set
 * lookups are case-sensitive and duplicate source entries collapse.
 */
using System.Threading;
using Melronor.Host;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Serialization
{
    internal static class PrivacyPolicyLists
    {
        /// <summary>
        /// A single mutable cell shared by all threads and async flows, starting at false; a write
        /// to its Value is seen everywhere, unlike the AsyncLocal flags below.
        /// </summary>
        internal static readonly FSharpRef<bool> SuppressionFlag;
        /// <summary>
        /// Each async flow sees its own value, defaulting to false; a value set in a flow carries
        /// into tasks it starts, but changes made inside those tasks do not flow back to the
        /// caller.
        /// </summary>
        internal static readonly AsyncLocal<bool> ScopedFlag;
        internal static readonly AsyncLocal<bool> ScopedBypassFlag;
        /// <summary>
        /// Sets give O(log n) ordinal lookup; the paired FSharpList fields keep the literal order
        /// and any duplicates, and checking them needs a linear scan.
        /// </summary>
        internal static readonly FSharpSet<string> SensitivePayloadFieldSet;
        internal static readonly FSharpList<string> SensitivePayloadFields;
        internal static readonly FSharpSet<string> ProvenanceFieldSet;
        internal static readonly FSharpList<string> ProvenanceFields;
        internal static readonly FSharpSet<string> ClientModeSet;
        internal static readonly FSharpList<string> HashFieldNames;
        internal static readonly FSharpSet<string> DeploymentModeSet;
        internal static readonly FSharpList<string> ClientDeploymentModes;
        internal static readonly FSharpSet<string> SpecVersionSet;
        internal static readonly FSharpList<string> SpecVersionNames;
        internal static readonly FSharpList<string> PublicToolNames;
        internal static readonly FSharpSet<string> PublicWebMcpToolSet;
        internal static readonly FSharpList<string> WriteToolNames;
        internal static readonly FSharpSet<string> AllToolSet;
        internal static readonly FSharpList<string> AllToolNames;
        internal static readonly FSharpList<string> Scene3dExportTargets;
        internal static readonly FSharpSet<string> ZeroRetention3dExportSet;
        internal static readonly FSharpSet<string> ToolArgumentSet;
        internal static readonly FSharpList<string> ToolArgumentNames;
        internal static readonly FSharpSet<string> ValidationToolSet;
        internal static readonly FSharpList<string> ValidationToolNames;
        internal static readonly FSharpSet<string> UploadArgumentSet;
        internal static readonly FSharpList<string> UploadArgumentNames;
        /// <summary>
        /// Not readonly and never assigned in the static constructor, so it starts at 0; it is the
        /// only field here that can itself be reassigned.
        /// </summary>
        internal static int StateVersion;

        /// <summary>
        /// Runs once, on first access to any member; if it throws, including during HostPrivacy's
        /// own initialization, every later access fails with TypeInitializationException.
        /// </summary>
        static PrivacyPolicyLists()
        {
            SuppressionFlag = new FSharpRef<bool>(false);
            ScopedFlag = new AsyncLocal<bool>();
            ScopedBypassFlag = new AsyncLocal<bool>();

            // All entries are lowercase, and both "authoring_context" and "authoringcontext" are
            // listed, so an exact comparison against this list only hits names that are already
            // lowercase.
            SensitivePayloadFields = ListModule.OfArray(new[]
            {
                "source",
                "ds2",
                "dsl",
                "dsltext",
                "prompt",
                "userprompt",
                "systemprompt",
                "messages",
                "attachments",
                "images",
                "sdf",
                "sdfpatch",
                "ir",
                "aasx",
                "aasxbase64",
                "baseaasxbase64",
                "works",
                "devices",
                "tags",
                "addressoverrides",
                "authoring_context",
                "authoringcontext",
                "twinbinding",
                "twinbindingjson",
                "uisession",
                "uisessionjson",
                "snapshot",
                "inputsnapshot",
                "log",
                "csv",
                "plc",
                "ladder",
                "correction",
                "previous",
                "frames",
                "summary"
            });
            // Filled from HostPrivacy.ForbiddenGateFieldList; a name added only to
            // SensitivePayloadFields is not in this set.
            SensitivePayloadFieldSet = new FSharpSet<string>(HostPrivacy.ForbiddenGateFieldList);

            // These are camelCase, unlike the lowercase payload names, so exact comparisons depend
            // on matching casing.
            ProvenanceFields = ListModule.OfArray(new[]
            {
                "clientVersion",
                "executionMode",
                "sourceSha256",
                "modelRevision",
                "corePlanSha256",
                "docsVersion",
                "entitlementToken",
                "action",
                "profile",
                "irSha256",
                "sdfSha256"
            });
            // Filled from HostPrivacy.GateAllowedFieldOrder, not from ProvenanceFields.
            ProvenanceFieldSet = new FSharpSet<string>(HostPrivacy.GateAllowedFieldOrder);

            // All four names also appear in ProvenanceFields.
            HashFieldNames = ListModule.OfArray(new[] { "sourceSha256", "corePlanSha256", "irSha256", "sdfSha256" });
            // Filled from HostPrivacy.GateHashKeyOrder; DeploymentModeSet, not this set, is the
            // one built from the execution-mode list.
            ClientModeSet = new FSharpSet<string>(HostPrivacy.GateHashKeyOrder);

            // Hyphen and underscore spellings are mixed ("client-wasm", "sils_model_plant"), so
            // each exact spelling needs its own entry to match.
            ClientDeploymentModes = ListModule.OfArray(new[]
            {
                "client",
                "client-wasm",
                "client-only",
                "local-agent",
                "remote-zero-retention",
                "strict-zero-exposure",
                "zero-retention",
                "compat",
                "mils",
                "mils_model",
                "sils",
                "sils_model_plant",
                "ds_sils",
                "plc_sils",
                "hils"
            });
            // Filled from HostPrivacy.GateAllowedExecutionModeList.
            DeploymentModeSet = new FSharpSet<string>(HostPrivacy.GateAllowedExecutionModeList);

            // Several entries name one revision in different formats ("ds2-spec-v2.0", "v2.0.0",
            // "2.0"); each string matches only itself.
            SpecVersionNames = ListModule.OfArray(new[]
            {
                "ds2/v1",
                "ds2/v2",
                "ds2-spec-v1.1",
                "ds2-spec-v1.2",
                "ds2-spec-v2.0",
                "v1.1.0",
                "v2.0.0",
                "1.0",
                "1.1",
                "2.0",
                "melronor-docs/1"
            });
            // Filled from HostPrivacy.GateAllowedDocsVersionList.
            SpecVersionSet = new FSharpSet<string>(HostPrivacy.GateAllowedDocsVersionList);

            // Both spellings, "docs_search" and "melronor.*", appear as separate tool names. Every
            // accepted alias must be listed on its own.
            PublicToolNames = ListModule.OfArray(new[]
            {
                "melronor.start",
                "melronor.ping",
                "docs_search",
                "docs_read",
                "melronor.examples.list",
                "melronor.examples.get",
                "melronor.library.search",
                "melronor.library.get",
                "melronor.scene.catalog",
                "melronor.scene.build_show_demo",
                "melronor.plc.formats"
            });
            // Filled from HostPrivacy.publicWebMcpToolOrder, not from PublicToolNames.
            PublicWebMcpToolSet = new FSharpSet<string>(HostPrivacy.publicWebMcpToolOrder);

            // No set in this class is paired with this list, so checking membership here means
            // scanning the list.
            WriteToolNames = ListModule.OfArray(new[]
            {
                "melronor.compile",
                "melronor.lint",
                "melronor.verify.run",
                "melronor.scene.render",
                "melronor.artifact.export"
            });

            // Contains every entry of PublicToolNames plus aliases such as "lib3d.assets.search"
            // next to "melronor.library.search"; none of the WriteToolNames entries appears here.
            AllToolNames = ListModule.OfArray(new[]
            {
                "melronor.ping",
                "melronor.capabilities.get",
                "melronor.start",
                "docs_search",
                "docs_read",
                "melronor.docs.search",
                "melronor.docs.read",
                "melronor.examples.list",
                "melronor.examples.get",
                "melronor.library.search",
                "lib3d.assets.search",
                "melronor.library.get",
                "lib3d.assets.get",
                "melronor.library.download",
                "lib3d.assets.download_info",
                "melronor.scene.catalog",
                "melronor.scene.build_show_demo",
                "melronor.capability_fixture.catalog",
                "melronor.capability_fixture.check",
                "melronor.private_preview.catalog",
                "melronor.private_preview.chunk",
                "melronor.plc.formats"
            });
            // Filled from HostPrivacy.StrictAllowedPublicOpOrder.
            AllToolSet = new FSharpSet<string>(HostPrivacy.StrictAllowedPublicOpOrder);

            // Entries mix plain target names with file-like names ending in ".html" or ".zip".
            Scene3dExportTargets = ListModule.OfArray(new[]
            {
                "scene3d-build-html",
                "scene3d-build-zip",
                "scene3d-html",
                "scene3d-html-zip",
                "artifact.3d.build-show.html",
                "scene3d-build-export.zip"
            });
            // Filled from HostPrivacy.zeroRetention3dExportTargetsList, not from
            // Scene3dExportTargets.
            ZeroRetention3dExportSet = new FSharpSet<string>(HostPrivacy.zeroRetention3dExportTargetsList);

            // Both "twinBinding" and "twin_binding", and both "language" and "lang", are listed,
            // so a check against this list accepts either spelling.
            ToolArgumentNames = ListModule.OfArray(new[]
            {
                "source",
                "targets",
                "format",
                "includeHtml",
                "inlineContent",
                "options",
                "engineeringOptions",
                "buildShow",
                "buildShowOptions",
                "twinBinding",
                "twin_binding",
                "customAssets",
                "packedAssets",
                "preferGlbAssets",
                "language",
                "lang",
                "aspectPreset",
                "cleanShortsMode",
                "subPartAssembly",
                "width",
                "height",
                "durationSeconds",
                "bpm",
                "sealDigest",
                "_httpAuthToken"
            });
            // Filled from HostPrivacy.ZeroRetentionBuildShowOrder.
            ToolArgumentSet = new FSharpSet<string>(HostPrivacy.ZeroRetentionBuildShowOrder);

            // Mixes tools from WriteToolNames with read-only ones such as "melronor.verify.status".
            ValidationToolNames = ListModule.OfArray(new[]
            {
                "melronor.compile",
                "melronor.lint",
                "melronor.validate",
                "melronor.model.validate",
                "melronor.verify.run",
                "melronor.verify.status",
                "melronor.scene.render",
                "melronor.scene.inspect"
            });
            // Filled from HostPrivacy.ZeroRetentionStatelessPrecheckOrder.
            ValidationToolSet = new FSharpSet<string>(HostPrivacy.ZeroRetentionStatelessPrecheckOrder);

            // Shares names with ToolArgumentNames, among them "format", "buildShowOptions",
            // "customAssets" and "_httpAuthToken", and adds file, image and layout inputs such as
            // "dxfText" and "safetyZones".
            UploadArgumentNames = ListModule.OfArray(new[]
            {
                "mode",
                "projectName",
                "name",
                "format",
                "unit",
                "imageBase64",
                "photoBase64",
                "imageDataUrl",
                "imagePath",
                "photoPath",
                "inputPath",
                "drawingText",
                "dxfText",
                "svgText",
                "drawingBase64",
                "drawingPath",
                "filePath",
                "detections",
                "stations",
                "visionDraft",
                "cameraCalibration",
                "safetyZones",
                "layoutSpec",
                "edges",
                "flows",
                "mcChart",
                "language",
                "lang",
                "aspectPreset",
                "preferGlbAssets",
                "customAssets",
                "packedAssets",
                "buildShow",
                "buildShowOptions",
                "includeHtml",
                "inlineContent",
                "includeDxfVerification",
                "includeIntakeSheet",
                "includeTwinBinding",
                "runVerify",
                "payload",
                "_httpAuthToken"
            });
            // Filled from HostPrivacy.ZeroRetentionMediaSceneArgOrder.
            UploadArgumentSet = new FSharpSet<string>(HostPrivacy.ZeroRetentionMediaSceneArgOrder);
        }
    }
}
