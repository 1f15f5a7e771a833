/*
 * Builds the capabilities JSON that the web workbench client reads, and defines small per-route
 * handler objects that serve fixed UI pages. CapabilitiesHandler assembles nested objects (engine,
 * AAS repository, AI, privacy, examples) from name/value pairs through BuildJsonObject and writes
 * the result with StudioTasks.WriteJson. The asset handlers take their repoRoot, and for the UI
 * SDK a file name, at construction and keep them in public fields. On each request they pass a
 * path under "ui/" to serveAsset. The handlers share no state beyond these captured strings.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  /// <summary>
  /// The DS-DX web workbench host.
  /// </summary>
  public static partial class HostWorkbench
  {
    // ---- GET capabilities ---------------------------------------------------

    [Serializable]
    internal sealed partial class CapabilitiesHandler
    {
      /// <summary>
      /// Pairs a property name with its node. A null value is passed through unchanged, as happens
      /// with "configured" and can happen with "buildCommit".
      /// </summary>
      private static Tuple<string, JsonNode> Prop(string name, JsonNode value)
      {
        return new Tuple<string, JsonNode>(name, value);
      }

      /// <summary>
      /// Turns the pairs into an F# list in argument order, which is the shape BuildJsonObject
      /// takes.
      /// </summary>
      private static FSharpList<Tuple<string, JsonNode>> Props(params Tuple<string, JsonNode>[] items)
      {
        return ListModule.OfArray(items);
      }

      internal Task Invoke(HttpContext ctx)
      {
        // The engine block lists the thirteen method names the client may call. sourceBytes is
        // 1048576, which is 1024 × 1024.
        JsonNode engine = BuildJsonObject(Props(
          Prop("mode", JsonValue.Create("server")),
          Prop("methods", new JsonArray(
            JsonValue.Create("analyze"),
            JsonValue.Create("probe"),
            JsonValue.Create("scada"),
            JsonValue.Create("mils"),
            JsonValue.Create("scadaStage"),
            JsonValue.Create("controlIr"),
            JsonValue.Create("controlMonitor"),
            JsonValue.Create("hmiDescribe"),
            JsonValue.Create("hmiLive"),
            JsonValue.Create("aasxPackage"),
            JsonValue.Create("artifactExport"),
            JsonValue.Create("silsCapabilities"),
            JsonValue.Create("targetSils"))),
          Prop("sourceBytes", JsonValue.Create(1048576)),
          Prop("adoptsProject", JsonValue.Create(false)),
          Prop("physicalExecution", JsonValue.Create("NOT_RUN")),
          Prop("cancellation", JsonValue.Create("request-and-result; synchronous-engine-steps-complete-before-release"))));

        JsonNode aasRepository = BuildJsonObject(Props(
          Prop("supported", JsonValue.Create(true)),
          Prop("endpoint", JsonValue.Create("/api/studio/aas-repo")),
          Prop("part2BasePath", JsonValue.Create("/api/v3.0")),
          Prop("standard", JsonValue.Create("IDTA-01002-3-0")),
          Prop("modes", new JsonArray(
            JsonValue.Create("builtin"),
            JsonValue.Create("external")))));

        // buildCommit is read through .Value, as an F# option is. F# represents None as null, so a
        // missing commit sends a null value under the "buildCommit" key.
        JsonNode commit = buildCommit != null ? JsonValue.Create(buildCommit.Value) : null;

        // "configured" is always sent as null from this handler, whatever the provider state is.
        JsonNode ai = BuildJsonObject(Props(
          Prop("supported", JsonValue.Create(true)),
          Prop("statusEndpoint", JsonValue.Create("/api/studio/config")),
          Prop("generateEndpoint", JsonValue.Create("/api/studio/propose")),
          Prop("providerEndpoint", JsonValue.Create("/api/studio/provider")),
          Prop("configured", null)));

        // The privacy mode is read from MELRONOR_REMOTE_PRIVACY_MODE on every request, so a change to
        // the variable shows up in the next response without a restart.
        string privacyMode = HostPrivacy.modeName(
          HostPrivacy.parseRemotePrivacyMode(Environment.GetEnvironmentVariable("MELRONOR_REMOTE_PRIVACY_MODE")));

        // Only "mode" varies between requests. The other privacy flags and endpoint paths are
        // constants.
        JsonNode privacy = BuildJsonObject(Props(
          Prop("mode", JsonValue.Create(privacyMode)),
          Prop("clientFirstDefault", JsonValue.Create(true)),
          Prop("zeroExposureClient", JsonValue.Create(true)),
          Prop("gateEndpoint", JsonValue.Create("/api/gate/check")),
          Prop("guidanceEndpoint", JsonValue.Create("/api/studio/guidance"))));

        // Maps each difficulty or topic key to a fixture path under /studio-app/fixtures.
        JsonNode examples = BuildJsonObject(Props(
          Prop("basic", JsonValue.Create("/studio-app/fixtures/tutorial-basic.ds2")),
          Prop("intermediate", JsonValue.Create("/studio-app/fixtures/xg5000-demo-kit.ds2")),
          Prop("advanced", JsonValue.Create("/studio-app/fixtures/library-basic.ds2")),
          Prop("carwash", JsonValue.Create("/studio-app/fixtures/carwash-continuous.ds2")),
          Prop("calls", JsonValue.Create("/studio-app/fixtures/calls.ds2")),
          Prop("chain", JsonValue.Create("/studio-app/fixtures/01_chain.ds2"))));

        // The response always has status 200. The guidance descriptor is computed for "ds2/v2"
        // against repoRoot on each call, so nothing is cached between requests.
        return StudioTasks.WriteJson(ctx, 200, BuildJsonObject(Props(
          Prop("schema", JsonValue.Create("melronor-studio-capabilities/1")),
          Prop("contractVersion", JsonValue.Create("melronor-studio/1")),
          Prop("host", JsonValue.Create("web")),
          Prop("engine", engine),
          Prop("aasRepository", aasRepository),
          Prop("buildCommit", commit),
          Prop("ai", ai),
          Prop("privacy", privacy),
          Prop("examples", examples),
          Prop("guidance", StudioWeb.guidanceDescriptorFor(repoRoot, "ds2/v2")),
          Prop("legacyUrl", JsonValue.Create("/studio-legacy")))));
      }
    }

    /// <summary>
    /// Holds a single repository root string in a public field.
    /// </summary>
    [Serializable]
    internal sealed class RepoRootState
    {
      public string repoRoot;

      public RepoRootState(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }
    }

    /// <summary>
    /// Same shape as RepoRootState: a single public repoRoot field set by the constructor.
    /// </summary>
    [Serializable]
    internal sealed class RepoRootHolder
    {
      public string repoRoot;

      public RepoRootHolder(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }
    }

    /// <summary>
    /// A third single-field holder of the repository root, identical in shape to the two above.
    /// </summary>
    [Serializable]
    internal sealed class RepoRootBox
    {
      public string repoRoot;

      public RepoRootBox(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }
    }

    // ---- UI assets ----------------------------------------------------------

    [Serializable]
    internal sealed class UiSdkAssetHandler
    {
      /// <summary>
      /// Root directory that serveAsset resolves the relative asset path against.
      /// </summary>
      public string repoRoot;
      /// <summary>
      /// File name appended after "ui/", with no separator or validation added here.
      /// </summary>
      public string uiSdkFile;

      public UiSdkAssetHandler(string repoRoot, string uiSdkFile)
      {
        this.repoRoot = repoRoot;
        this.uiSdkFile = uiSdkFile;
      }

      /// <summary>
      /// For example, a uiSdkFile of "sdk.js" requests "ui/sdk.js" under repoRoot.
      /// </summary>
      internal Task Invoke(HttpContext ctx)
      {
        return serveAsset(repoRoot, "ui/" + uiSdkFile, ctx);
      }
    }

    [Serializable]
    internal sealed class PcControlPageHandler
    {
      public string repoRoot;

      public PcControlPageHandler(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }

      /// <summary>
      /// Serves the same page as PcControlRouteHandler, so both routes return identical content.
      /// </summary>
      internal Task Invoke(HttpContext ctx)
      {
        return serveAsset(repoRoot, "ui/pc-control.html", ctx);
      }
    }

    [Serializable]
    internal sealed class PcControlRouteHandler
    {
      public string repoRoot;

      public PcControlRouteHandler(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }

      /// <summary>
      /// Identical to PcControlPageHandler.Invoke, and resolves the same "ui/pc-control.html" file.
      /// </summary>
      internal Task Invoke(HttpContext ctx)
      {
        return serveAsset(repoRoot, "ui/pc-control.html", ctx);
      }
    }

    [Serializable]
    internal sealed class ProductionDashboardHandler
    {
      public string repoRoot;

      public ProductionDashboardHandler(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }

      /// <summary>
      /// Serves "ui/production-dashboard.html" from repoRoot.
      /// </summary>
      internal Task Invoke(HttpContext ctx)
      {
        return serveAsset(repoRoot, "ui/production-dashboard.html", ctx);
      }
    }

    [Serializable]
    internal sealed partial class IndexPageHandler
    {
      /// <summary>
      /// Repository root captured for the index page request.
      /// </summary>
      public string repoRoot;

      public IndexPageHandler(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }
    }
  }
}
