using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;
using SessionEntry = System.Tuple<Melronor.Runtime.DsRealControlRuntime.RealControlSession, string, Microsoft.FSharp.Collections.FSharpList<string>>;

namespace Melronor.Host
{
    // The DS-HILS / DS-REAL routes under /api/hils: one set of session tables shared
    // by the handlers, each route named after its route adapter.
    public static partial class HostHils
    {
        /// <summary>
        /// Maps the HILS handlers: GET capabilities, state, source, receipt and cctv; POST plan,
        /// probe, start, step, hmi and stop; any other /api/hils path answers HILS_ROUTE_NOT_FOUND.
        /// </summary>
        internal static void mapRoutes(WebApplication app, string repoRoot)
        {
            var sessions = new Dictionary<string, SessionEntry>(StringComparer.Ordinal);
            var sessionAliases = new ConcurrentDictionary<string, string>(StringComparer.Ordinal);
            var sessionSources = new ConcurrentDictionary<string, string>(StringComparer.Ordinal);
            var reservedEndpoints = new HashSet<string>(StringComparer.Ordinal);
            var receipts = new ConcurrentDictionary<string, JsonObject>(StringComparer.Ordinal);
            var inFlightStarts = new FSharpRef<int>(0);
            var gate = new object();
            string[] get = { "GET", "OPTIONS" };
            string[] post = { "POST", "OPTIONS" };
            app.MapMethods("/api/hils/capabilities", get, new Func<HttpContext, Task>(new CapabilitiesRouteAdapter(new LanSessionHandler(repoRoot, sessions, reservedEndpoints, gate)).Invoke));
            app.MapMethods("/api/hils/plan", post, new Func<HttpContext, Task>(new PlanRouteAdapter(new RealControlModeHandler(repoRoot)).Invoke));
            app.MapMethods("/api/hils/probe", post, new Func<HttpContext, Task>(new ProbeRouteAdapter(new ContentionProbeHandler(reservedEndpoints, gate)).Invoke));
            app.MapMethods("/api/hils/start", post, new Func<HttpContext, Task>(new StartRouteAdapter(new SessionStartHandler(repoRoot, sessions, sessionAliases, sessionSources, reservedEndpoints, inFlightStarts, gate)).Invoke));
            app.MapMethods("/api/hils/state", get, new Func<HttpContext, Task>(new StateRouteAdapter(new RunIdQueryHandler(sessions, sessionAliases, gate)).Invoke));
            app.MapMethods("/api/hils/source", get, new Func<HttpContext, Task>(new SessionSourceRouteAdapter(new SessionSourceHandler(sessions, sessionSources, gate)).Invoke));
            app.MapMethods("/api/hils/step", post, new Func<HttpContext, Task>(new StepRouteAdapter(new RunIdBodyHandler(sessions, sessionAliases, gate)).Invoke));
            app.MapMethods("/api/hils/hmi", post, new Func<HttpContext, Task>(new HmiRouteAdapter(new SessionStateHandler(sessions, sessionAliases, gate)).Invoke));
            app.MapMethods("/api/hils/stop", post, new Func<HttpContext, Task>(new StopRouteAdapter(new SessionActionHandler(sessions, sessionAliases, reservedEndpoints, receipts, gate)).Invoke));
            app.MapMethods("/api/hils/receipt", get, new Func<HttpContext, Task>(new ReceiptRouteAdapter(new ReceiptLookupHandler(receipts)).Invoke));
            app.MapMethods("/api/hils/cctv", get, new Func<HttpContext, Task>(CctvSnapshotInvoker.Invoke));
            app.Map("/api/hils/{**rest}", new Func<HttpContext, Task>(RouteDelegateInvoker.Invoke));
        }
    }
}
