/*
 * Adapts shared host state to ASP.NET Core request delegates and F# function values. Each handler
 * class keeps the values it was built with in public fields and passes them, with the incoming
 * HttpContext, to one HostWorkbench or runtime method. The repo-root, visitor, virtual-session and
 * status handlers have fallback twins that call the same method with the same arguments. The
 * invoker, inspector and starter classes wrap one synchronous call behind a cancellation check, so
 * an aborted request fails before that call starts. The session state classes only group the
 * dictionaries, order lists and gate object that are passed between these handlers.
 */
using Melronor.Aas;
using Melronor.Runtime;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Melronor.Host
{
  public static partial class HostWorkbench
  {
    /// <summary>
    /// Keeps the repository root so that a parameterless Invoke(HttpContext) can stand as a request
    /// delegate for the workspace scan.
    /// </summary>
    internal sealed class RepoRootHandler
    {
      public string repoRoot;

      public RepoRootHandler(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }


      internal Task Invoke(HttpContext ctx)
      {
        return HostWorkbench.ScanWorkspace(repoRoot, ctx);
      }
    }


    /// <summary>
    /// Same captured root and the same ScanWorkspace call as RepoRootHandler, so both routes give
    /// identical results.
    /// </summary>
    internal sealed class RepoRootFallbackHandler
    {
      public string repoRoot;

      public RepoRootFallbackHandler(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }


      internal Task Invoke(HttpContext ctx)
      {
        return HostWorkbench.ScanWorkspace(repoRoot, ctx);
      }
    }


    /// <summary>
    /// Derives from FSharpFunc so it can be passed where F# code expects a string to string option
    /// function; applying that function in F# runs Invoke.
    /// </summary>
    internal sealed class AssetPathResolver2 : FSharpFunc<string, FSharpOption<string>>
    {
      public string repoRoot;

      internal AssetPathResolver2(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }


      /// <summary>
      /// The result is None or Some path, as returned by assetPath for this root and relative path;
      /// nothing is added here.
      /// </summary>
      public override FSharpOption<string> Invoke(string relative)
      {
        return HostWorkbench.assetPath(repoRoot, relative);
      }
    }


    internal sealed class ProjectHandler
    {
      public string repoRoot;

      public ProjectHandler(string repoRoot)
      {
        this.repoRoot = repoRoot;
      }


      internal Task Invoke(HttpContext ctx)
      {
        return HostWorkbench.HandleProject(repoRoot, ctx);
      }
    }


    /// <summary>
    /// Holds every argument of one repository operation so it can be run later as a single
    /// parameterless call.
    /// </summary>
    internal sealed class AasRepoNodeInvoker
    {
      public HttpContext ctx;
      public string op;
      public string source;
      public JsonObject argsObj;
      /// <summary>
      /// The connection object and the auth header name and value are F# options, so an absent
      /// value arrives as None, not as an empty string.
      /// </summary>
      public FSharpOption<JsonObject> connOpt;
      public FSharpOption<string> hdrAuthNameOpt;
      public FSharpOption<string> hdrAuthValOpt;
      public bool allowPrivateNet;
      /// <summary>
      /// Passed on as the first argument of BuildAndExecuteOperation.
      /// </summary>
      public TriPlaneAasRepository targetBuiltinRepo;

      public AasRepoNodeInvoker(HttpContext ctx, string op, string source, JsonObject argsObj, FSharpOption<JsonObject> connOpt, FSharpOption<string> hdrAuthNameOpt, FSharpOption<string> hdrAuthValOpt, bool allowPrivateNet, TriPlaneAasRepository targetBuiltinRepo)
      {
        this.ctx = ctx;
        this.op = op;
        this.source = source;
        this.argsObj = argsObj;
        this.connOpt = connOpt;
        this.hdrAuthNameOpt = hdrAuthNameOpt;
        this.hdrAuthValOpt = hdrAuthValOpt;
        this.allowPrivateNet = allowPrivateNet;
        this.targetBuiltinRepo = targetBuiltinRepo;
      }


      /// <summary>
      /// The error case holds an int and two strings, taken unchanged from
      /// BuildAndExecuteOperation.
      /// </summary>
      internal FSharpResult<JsonObject, Tuple<int, string, string>> Invoke()
      {
        CancellationToken aborted = ctx.RequestAborted;
        // If the client has already disconnected this throws OperationCanceledException and the
        // operation never starts; the token is checked once, not during the call.
        aborted.ThrowIfCancellationRequested();
        // The final argument is passed as null.
        return HostWorkbench.BuildAndExecuteOperation(targetBuiltinRepo, allowPrivateNet, op, source, argsObj, connOpt, hdrAuthNameOpt, hdrAuthValOpt, null);
      }
    }


    /// <summary>
    /// The dictionary, order list and gate object are references, so every request served by this
    /// handler works on the same shared instances.
    /// </summary>
    internal sealed class VisitorRepoHandler
    {
      /// <summary>
      /// Called by HandleVisitorRepo as needed; this handler keeps the function, not a repository.
      /// </summary>
      public FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo;
      public object visitorRepoGate;
      public Dictionary<string, TriPlaneAasRepository> visitorRepos;
      public List<string> visitorOrder;

      public VisitorRepoHandler(FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo, object visitorRepoGate, Dictionary<string, TriPlaneAasRepository> visitorRepos, List<string> visitorOrder)
      {
        this.getPrimaryAasRepo = getPrimaryAasRepo;
        this.visitorRepoGate = visitorRepoGate;
        this.visitorRepos = visitorRepos;
        this.visitorOrder = visitorOrder;
      }


      internal Task Invoke(HttpContext ctx)
      {
        return HostWorkbench.HandleVisitorRepo(getPrimaryAasRepo, visitorRepoGate, visitorRepos, visitorOrder, ctx);
      }
    }


    /// <summary>
    /// Same state and the same HandleVisitorRepo call as VisitorRepoHandler.
    /// </summary>
    internal sealed class VisitorRepoFallbackHandler
    {
      public FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo;
      public object visitorRepoGate;
      public Dictionary<string, TriPlaneAasRepository> visitorRepos;
      public List<string> visitorOrder;

      public VisitorRepoFallbackHandler(FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo, object visitorRepoGate, Dictionary<string, TriPlaneAasRepository> visitorRepos, List<string> visitorOrder)
      {
        this.getPrimaryAasRepo = getPrimaryAasRepo;
        this.visitorRepoGate = visitorRepoGate;
        this.visitorRepos = visitorRepos;
        this.visitorOrder = visitorOrder;
      }


      internal Task Invoke(HttpContext ctx)
      {
        return HostWorkbench.HandleVisitorRepo(getPrimaryAasRepo, visitorRepoGate, visitorRepos, visitorOrder, ctx);
      }
    }


    /// <summary>
    /// Works out whether RTSP access is allowed and hands that flag to the relay rather than
    /// rejecting the request here.
    /// </summary>
    internal static class RtspAccessHandler
    {
      internal static Task Invoke(HttpContext ctx)
      {
        // Only the tuple's second item is read; the first is ignored.
        Tuple<bool, bool> tokenCheck = HostWorkbench.hasValidConfiguredAuthToken(ctx);
        bool hasValidToken = tokenCheck.Item2;
        bool allowed;
        // A loopback owner is allowed with or without a valid token; any other caller needs
        // hasValidToken to be true.
        if (HostWorkbench.isLoopbackOwner(ctx))
        {
          allowed = true;
        }
        else
        {
          allowed = hasValidToken;
        }
        return HostRtspRelay.handleRtspStream(allowed, ctx);
      }
    }


    /// <summary>
    /// Groups the virtual session collections so they can be passed as one object.
    /// </summary>
    internal sealed class VirtualSessionState
    {
      public object virtualGate;
      public Dictionary<string, VirtualSessionEntry> virtualSessions;
      public List<string> virtualOrder;
      /// <summary>
      /// Each receipt pairs an optional string with a JSON object, and virtualReceiptOrder sits
      /// beside it as a separate list of keys.
      /// </summary>
      public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
      public List<string> virtualReceiptOrder;

      public VirtualSessionState(object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts, List<string> virtualReceiptOrder)
      {
        this.virtualGate = virtualGate;
        this.virtualSessions = virtualSessions;
        this.virtualOrder = virtualOrder;
        this.virtualReceipts = virtualReceipts;
        this.virtualReceiptOrder = virtualReceiptOrder;
      }
    }


    /// <summary>
    /// Passes the idle TTL and all shared session collections to HandleVirtualSession on every
    /// request, so sessions created by one request can be seen by later ones.
    /// </summary>
    internal sealed class VirtualSessionHandler
    {
      public TimeSpan virtualIdleTtl;
      public object virtualGate;
      public Dictionary<string, VirtualSessionEntry> virtualSessions;
      public List<string> virtualOrder;
      public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
      public List<string> virtualReceiptOrder;

      public VirtualSessionHandler(TimeSpan virtualIdleTtl, object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts, List<string> virtualReceiptOrder)
      {
        this.virtualIdleTtl = virtualIdleTtl;
        this.virtualGate = virtualGate;
        this.virtualSessions = virtualSessions;
        this.virtualOrder = virtualOrder;
        this.virtualReceipts = virtualReceipts;
        this.virtualReceiptOrder = virtualReceiptOrder;
      }


      internal Task Invoke(HttpContext ctx)
      {
        return HostWorkbench.HandleVirtualSession(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder, virtualReceipts, virtualReceiptOrder, ctx);
      }
    }


    /// <summary>
    /// Same fields and the same HandleVirtualSession call as VirtualSessionHandler.
    /// </summary>
    internal sealed class VirtualSessionFallbackHandler
    {
      public TimeSpan virtualIdleTtl;
      public object virtualGate;
      public Dictionary<string, VirtualSessionEntry> virtualSessions;
      public List<string> virtualOrder;
      public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
      public List<string> virtualReceiptOrder;

      public VirtualSessionFallbackHandler(TimeSpan virtualIdleTtl, object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts, List<string> virtualReceiptOrder)
      {
        this.virtualIdleTtl = virtualIdleTtl;
        this.virtualGate = virtualGate;
        this.virtualSessions = virtualSessions;
        this.virtualOrder = virtualOrder;
        this.virtualReceipts = virtualReceipts;
        this.virtualReceiptOrder = virtualReceiptOrder;
      }


      internal Task Invoke(HttpContext ctx)
      {
        return HostWorkbench.HandleVirtualSession(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder, virtualReceipts, virtualReceiptOrder, ctx);
      }
    }


    /// <summary>
    /// Binds one inspection request, made of source text, scan period in milliseconds and
    /// overrides, to the request whose abort it watches.
    /// </summary>
    internal sealed class VirtualPlanInspector
    {
      public HttpContext ctx;
      public string source;
      public int scanPeriodMs;
      /// <summary>
      /// An F# map, so the values seen by the inspection are the ones set when this object was
      /// built.
      /// </summary>
      public FSharpMap<string, string> overrides;

      public VirtualPlanInspector(HttpContext ctx, string source, int scanPeriodMs, FSharpMap<string, string> overrides)
      {
        this.ctx = ctx;
        this.source = source;
        this.scanPeriodMs = scanPeriodMs;
        this.overrides = overrides;
      }


      internal FSharpResult<JsonObject, Tuple<string, string>> Invoke()
      {
        CancellationToken aborted = ctx.RequestAborted;
        // Throws OperationCanceledException if the client has left, so the plan is never inspected
        // for a request that has already been dropped.
        aborted.ThrowIfCancellationRequested();
        return DsRealControlRuntime.inspectVirtualControlPlan(source, scanPeriodMs, overrides);
      }
    }


    /// <summary>
    /// The status route is served by HandleVirtualPlan, not by a separate status method.
    /// </summary>
    internal static class StatusHandler
    {
      internal static Task Invoke(HttpContext ctx)
      {
        return HostWorkbench.HandleVirtualPlan(ctx);
      }
    }


    /// <summary>
    /// Same HandleVirtualPlan call as StatusHandler.
    /// </summary>
    internal static class StatusFallbackHandler
    {
      internal static Task Invoke(HttpContext ctx)
      {
        return HostWorkbench.HandleVirtualPlan(ctx);
      }
    }


    /// <summary>
    /// Defers starting a virtual control session until Invoke is called, using the config given at
    /// construction.
    /// </summary>
    internal sealed class VirtualSessionStarter
    {
      public HttpContext ctx;
      public DsRealControlRuntime.RealSessionStartConfig startCfg;

      public VirtualSessionStarter(HttpContext ctx, DsRealControlRuntime.RealSessionStartConfig startCfg)
      {
        this.ctx = ctx;
        this.startCfg = startCfg;
      }


      /// <summary>
      /// Succeeds with the started session; the failure case holds two strings and an optional JSON
      /// object from StartVirtual.
      /// </summary>
      internal FSharpResult<DsRealControlRuntime.RealControlSession, Tuple<string, string, FSharpOption<JsonObject>>> Invoke()
      {
        CancellationToken aborted = ctx.RequestAborted;
        // A request that is already aborted throws here before any session is started.
        aborted.ThrowIfCancellationRequested();
        return DsRealControlRuntime.RealControlSession.StartVirtual(startCfg);
      }
    }


    internal sealed partial class VirtualWorkbenchState
    {
      /// <summary>
      /// Holds the repository root next to the virtual session fields, including the idle TTL that
      /// the session handlers take.
      /// </summary>
      public string repoRoot;
      public TimeSpan virtualIdleTtl;
      public object virtualGate;
      public Dictionary<string, VirtualSessionEntry> virtualSessions;
      public List<string> virtualOrder;
      public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
      public List<string> virtualReceiptOrder;
    }
  }
}
