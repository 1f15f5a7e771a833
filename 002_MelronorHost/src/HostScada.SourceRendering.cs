/*
 * Turns source text into a JSON response that carries a rendered SVG scene, and supplies the
 * helpers that resolve per-device timings for that scene. renderFromSource parses and analyzes the
 * source and filters the diagnostics with DiagnosticPredicate.Default. If any diagnostic passes
 * the filter, it returns rejectedJson; otherwise it hands the document to BuildResponse.
 * BuildResponse lowers the document to IR, builds a 2D scene, renders SVG and fills the same
 * response object with counts, device placements, step edges, bindings, the SVG and phase timings.
 * The timing helpers chain together: ResolveApiTimings picks a reference from the API declaration,
 * FindWorkForRef-style lookups locate works, CollectDownstreamWorks walks successors through
 * GetNextWorks, and the chain falls back to GetDeviceWorkSeconds and then a fixed default.
 */
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostScada
    {
        /// <summary>
        /// Adds keys to the caller's resp and returns that same object, so keys the caller set
        /// earlier (such as "schema") are kept. swCompile is only read for its elapsed time, so the
        /// caller must stop it before calling or compileMs keeps growing while this runs.
        /// </summary>
        internal static global::System.Text.Json.Nodes.JsonObject BuildResponse(global::System.Text.Json.Nodes.JsonObject resp, global::System.Diagnostics.Stopwatch swCompile, global::Melronor.Core.SdfDocument sdf, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Each phase (IR lowering, scene building, SVG rendering) gets its own stopwatch,
            // started just before and stopped just after its call, so the reported times leave out
            // the JSON assembly below.
            global::System.Diagnostics.Stopwatch swIr = global::System.Diagnostics.Stopwatch.StartNew();
            global::Melronor.Ir.ControlProjectIr ir = global::Melronor.Ir.IrLowering.lowerSdfToIr(sdf, 10);
            swIr.Stop();
            global::System.Diagnostics.Stopwatch swScene = global::System.Diagnostics.Stopwatch.StartNew();
            global::Melronor.Host.HostScada.Scene2d scene = Melronor.Host.HostScada.buildScene2d(ir);
            swScene.Stop();
            global::System.Diagnostics.Stopwatch swSvg = global::System.Diagnostics.Stopwatch.StartNew();
            string svg = Melronor.Host.HostScada.renderSvg(scene);
            swSvg.Stop();
            // The status is hard-coded to OK because this method is only reached when no error
            // diagnostics were found.
            resp["status"] = global::System.Text.Json.Nodes.JsonValue.Create("OK", (global::System.Text.Json.Nodes.JsonNodeOptions?)null);
            resp["projectName"] = global::System.Text.Json.Nodes.JsonValue.Create(ir.ProjectName, (global::System.Text.Json.Nodes.JsonNodeOptions?)null);
            // deviceCount and stepCount come from the scene, while workCount comes from the IR, so
            // the counts may describe different stages of the pipeline.
            resp["deviceCount"] = global::System.Text.Json.Nodes.JsonValue.Create(scene.DeviceList.Length, (global::System.Text.Json.Nodes.JsonNodeOptions?)null);
            resp["stepCount"] = global::System.Text.Json.Nodes.JsonValue.Create(scene.StepList.Length, (global::System.Text.Json.Nodes.JsonNodeOptions?)null);
            resp["workCount"] = global::System.Text.Json.Nodes.JsonValue.Create(ir.Works.Length, (global::System.Text.Json.Nodes.JsonNodeOptions?)null);
            resp["instances"] = Melronor.Host.HostScada.instancesJson(scene);
            global::System.Text.Json.Nodes.JsonArray dus = new global::System.Text.Json.Nodes.JsonArray((global::System.Text.Json.Nodes.JsonNodeOptions?)null);
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostScada.DeviceUse> uses = scene.DeviceUseList;
            // An F# list ends in an empty node whose TailOrNull is null, so this loop runs once
            // per element, reading the head and then stepping to the tail.
            while (uses.TailOrNull is not null)
            {
                global::Melronor.Host.HostScada.DeviceUse u = uses.HeadOrDefault;
                // ListModule.Find throws KeyNotFoundException when no device matches, so every
                // DeviceUse in the scene must have a matching DeviceInst in DeviceList or the
                // whole response fails.
                global::Melronor.Host.HostScada.DeviceInst dev = global::Microsoft.FSharp.Collections.ListModule.Find<global::Melronor.Host.HostScada.DeviceInst>(new global::Melronor.Host.HostScada.DeviceUsageMatcher(u), scene.DeviceList);
                // deviceLayout returns a four-part tuple, and only its first item, the box height,
                // is used here. The width comes straight from dev.w2.
                global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>, double> layout = Melronor.Host.HostScada.deviceLayout(dev);
                double bh = layout.Item1;
                dus.Add((global::System.Text.Json.Nodes.JsonNode)new global::System.Text.Json.Nodes.JsonObject((global::System.Text.Json.Nodes.JsonNodeOptions?)null)
                {
                    ["instance_id"] = global::System.Text.Json.Nodes.JsonValue.Create(u.instanceId, (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                    ["system"] = global::System.Text.Json.Nodes.JsonValue.Create(dev.name, (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                    ["work_id"] = global::System.Text.Json.Nodes.JsonValue.Create(global::Microsoft.FSharp.Core.Operators.DefaultArg<string>(u.workId, ""), (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                    ["x"] = global::System.Text.Json.Nodes.JsonValue.Create(u.x3, (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                    ["y"] = global::System.Text.Json.Nodes.JsonValue.Create(u.y, (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                    ["width"] = global::System.Text.Json.Nodes.JsonValue.Create(dev.w2, (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                    ["height"] = global::System.Text.Json.Nodes.JsonValue.Create(bh, (global::System.Text.Json.Nodes.JsonNodeOptions?)null)
                });
                uses = uses.TailOrNull;
            }
            resp["deviceUses"] = dus;
            global::System.Text.Json.Nodes.JsonArray edgs = new global::System.Text.Json.Nodes.JsonArray((global::System.Text.Json.Nodes.JsonNodeOptions?)null);
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string>> edges = scene.StepEdgeList;
            while (edges.TailOrNull is not null)
            {
                // Edge tuples are stored as (source, destination, operator), and they are emitted
                // as from, to and op.
                global::System.Tuple<string, string, string> e = edges.HeadOrDefault;
                string dst = e.Item2;
                string src = e.Item1;
                string @operator = e.Item3;
                edgs.Add((global::System.Text.Json.Nodes.JsonNode)new global::System.Text.Json.Nodes.JsonObject((global::System.Text.Json.Nodes.JsonNodeOptions?)null)
                {
                    ["from"] = global::System.Text.Json.Nodes.JsonValue.Create(src, (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                    ["to"] = global::System.Text.Json.Nodes.JsonValue.Create(dst, (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                    ["op"] = global::System.Text.Json.Nodes.JsonValue.Create(@operator, (global::System.Text.Json.Nodes.JsonNodeOptions?)null)
                });
                edges = edges.TailOrNull;
            }
            resp["stepEdges"] = edgs;
            // bindings needs both the IR and the scene, which is why it runs after both are built.
            resp["bindings"] = Melronor.Host.HostScada.bindings(ir, scene);
            resp["svg"] = global::System.Text.Json.Nodes.JsonValue.Create(svg, (global::System.Text.Json.Nodes.JsonNodeOptions?)null);
            // svgBytes is the UTF-8 encoded size, not the character count. A non-ASCII character
            // counts as two to four bytes, so this can exceed svg.Length.
            resp["svgBytes"] = global::System.Text.Json.Nodes.JsonValue.Create(global::System.Text.Encoding.UTF8.GetByteCount(svg), (global::System.Text.Json.Nodes.JsonNodeOptions?)null);
            resp["timings"] = new global::System.Text.Json.Nodes.JsonObject((global::System.Text.Json.Nodes.JsonNodeOptions?)null)
            {
                // Times are rounded to two decimals. For example, 12.3456 ms is reported as 12.35.
                ["compileMs"] = global::System.Text.Json.Nodes.JsonValue.Create(global::System.Math.Round(swCompile.Elapsed.TotalMilliseconds, 2), (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                ["irMs"] = global::System.Text.Json.Nodes.JsonValue.Create(global::System.Math.Round(swIr.Elapsed.TotalMilliseconds, 2), (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                ["scene2dMs"] = global::System.Text.Json.Nodes.JsonValue.Create(global::System.Math.Round(swScene.Elapsed.TotalMilliseconds, 2), (global::System.Text.Json.Nodes.JsonNodeOptions?)null),
                ["svgMs"] = global::System.Text.Json.Nodes.JsonValue.Create(global::System.Math.Round(swSvg.Elapsed.TotalMilliseconds, 2), (global::System.Text.Json.Nodes.JsonNodeOptions?)null)
            };
            return resp;
        }

        /// <summary>
        /// Public entry point that renders source text into the response JSON. It returns either a
        /// rejection built by rejectedJson or the full response built by BuildResponse.
        /// </summary>
        public static global::System.Text.Json.Nodes.JsonObject renderFromSource(string source)
        {
            global::System.Text.Json.Nodes.JsonObject resp = new global::System.Text.Json.Nodes.JsonObject((global::System.Text.Json.Nodes.JsonNodeOptions?)null)
            {
                // The schema tag is set before parsing, so rejected and successful responses both
                // carry it.
                ["schema"] = global::System.Text.Json.Nodes.JsonValue.Create("melronor-scada-svg/1", (global::System.Text.Json.Nodes.JsonNodeOptions?)null)
            };
            // The compile stopwatch covers parsing, analysis and the diagnostic filter, and is
            // stopped before the error check so BuildResponse reports a final value.
            global::System.Diagnostics.Stopwatch swCompile = global::System.Diagnostics.Stopwatch.StartNew();
            global::System.Tuple<global::Melronor.Core.SdfDocument, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic>> pair = global::Melronor.Core.CoreEngine.parseAndAnalyzeDs2(source);
            global::Melronor.Core.SdfDocument sdf = pair.Item1;
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic> diags = pair.Item2;
            // DiagnosticPredicate.Default decides which diagnostics count as blocking. Diagnostics
            // it drops do not appear in the response at all.
            global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic> errors = global::Microsoft.FSharp.Collections.ListModule.Filter<global::Melronor.Core.Diagnostic>(global::Melronor.Host.HostScada.DiagnosticPredicate.Default, diags);
            swCompile.Stop();
            // A non-empty error list means a TailOrNull that is not null. Even one error rejects
            // the source, and rendering is skipped.
            if (errors.TailOrNull is not null)
            {
                return Melronor.Host.HostScada.rejectedJson(resp, errors);
            }
            // null is passed as the F# unit value.
            return Melronor.Host.HostScada.BuildResponse(resp, swCompile, sdf, null);
        }

        /// <summary>
        /// Returns the work's flow name, or a fixed fallback label when the name is null, empty,
        /// whitespace, or exactly "root". The comparison is ordinal, so "Root" is returned
        /// unchanged.
        /// </summary>
        internal static string FlowNameOrDefault(global::Melronor.Ir.IrWork w)
        {
            if (string.IsNullOrWhiteSpace(w.FlowName) || string.Equals(w.FlowName, "root"))
            {
                return "공정";
            }
            return w.FlowName;
        }

        /// <summary>
        /// When id starts with sysName followed by a dot, returns the last dot-separated segment
        /// rather than just removing the prefix. For example, sysName "Cyl" with id "Cyl.Adv.Fwd"
        /// gives "Fwd". Any other id, such as "Other.Fwd", is returned as is.
        /// </summary>
        internal static string StripSystemPrefix(string sysName, string id)
        {
            if (id.StartsWith($"{sysName}."))
            {
                string[] array = id.Split('.');
                return array[^1];
            }
            return id;
        }

        /// <summary>
        /// Looks up a duration in seconds in two stages. First it tries the device's own work
        /// matched by WorkApiMatcher, read through TryGetWorkSeconds. If that finds nothing, it
        /// takes every IR work that WorkApiFilter accepts for api, sorts them by
        /// WorkDeclarationOrder and uses the last one. Returns None only when neither stage finds a
        /// work.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<double> GetDeviceWorkSeconds(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Host.HostScada.DeviceInst d, string api)
        {
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> deviceWork = global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Ir.IrWork>(new global::Melronor.Host.HostScada.WorkApiMatcher(d, api), d.works2);
            // A device work that exists but yields no seconds also falls through to the
            // project-wide search.
            global::Microsoft.FSharp.Core.FSharpOption<double> workReach = (deviceWork is not null) ? Melronor.Host.HostScada.TryGetWorkSeconds(deviceWork.Value) : null;
            if (workReach is not null)
            {
                return global::Microsoft.FSharp.Core.FSharpOption<double>.Some(workReach.Value);
            }
            // SortBy is stable, so among works with equal order keys TryLast picks the one that
            // came last in ir.Works.
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> anyByApi = global::Microsoft.FSharp.Collections.ListModule.TryLast<global::Melronor.Ir.IrWork>(global::Microsoft.FSharp.Collections.ListModule.SortBy<global::Melronor.Ir.IrWork, int>(global::Melronor.Host.HostScada.WorkDeclarationOrder.Instance, global::Microsoft.FSharp.Collections.ListModule.Filter<global::Melronor.Ir.IrWork>(new global::Melronor.Host.HostScada.WorkApiFilter(api), ir.Works)));
            if (anyByApi is null)
            {
                return null;
            }
            global::Melronor.Ir.IrWork w = anyByApi.Value;
            int durationMs = w.DurationMs;
            // Converts milliseconds to seconds as a double. For example, DurationMs 1500 gives
            // 1.5.
            return global::Microsoft.FSharp.Core.FSharpOption<double>.Some((double)durationMs / 1000.0);
        }

        /// <summary>
        /// Splits on '.' and trims the final piece. " A.B. C " gives "C", a string with no dot
        /// gives the whole string trimmed, and an empty string gives an empty string.
        /// </summary>
        internal static string LastSegment(string r)
        {
            string[] array = r.Split('.');
            return array[^1].Trim();
        }

        /// <summary>
        /// Resolves a reference to one of the device's works. The trimmed full reference is matched
        /// with WorkIdMatcher first; if that fails, the last segment is matched with
        /// WorkSegmentMatcher. For example, " Dev.Api.Go " is tried as "Dev.Api.Go" and then as
        /// "Go". Both searches run, but an exact hit always wins.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> FindWorkForRef(global::Melronor.Host.HostScada.DeviceInst d, string r)
        {
            string rq = r.Trim();
            string tail = Melronor.Host.HostScada.LastSegment(rq);
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> exact = global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Ir.IrWork>(new global::Melronor.Host.HostScada.WorkIdMatcher(d, rq), d.works2);
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> byTail = global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Ir.IrWork>(new global::Melronor.Host.HostScada.WorkSegmentMatcher(d, tail), d.works2);
            if (exact is not null)
            {
                return exact;
            }
            return byTail;
        }

        /// <summary>
        /// Collects the works that EdgeGroupWorkSelector yields for w across all edge groups. It
        /// keeps the first work for each WorkIdSelector3 key and then stably sorts the result by
        /// WorkOrderKey.
        /// </summary>
        internal static global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> GetNextWorks(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Host.HostScada.DeviceInst d, global::Melronor.Ir.IrWork w)
        {
            return global::Microsoft.FSharp.Collections.ListModule.SortBy<global::Melronor.Ir.IrWork, int>(global::Melronor.Host.HostScada.WorkOrderKey.Instance, global::Microsoft.FSharp.Collections.ListModule.DistinctBy<global::Melronor.Ir.IrWork, string>(global::Melronor.Host.HostScada.WorkIdSelector3.Instance, global::Microsoft.FSharp.Collections.ListModule.Collect<global::Melronor.Ir.IrEdgeGroup, global::Melronor.Ir.IrWork>(new global::Melronor.Host.HostScada.EdgeGroupWorkSelector(d, w), ir.Edges)));
        }

        /// <summary>
        /// Breadth-first walk from cmd through GetNextWorks that returns cmd followed by its
        /// reachable works in visiting order. seen is seeded with cmd.Id, so edges leading back to
        /// cmd or to already queued works never add duplicates, and cycles cannot loop forever.
        /// </summary>
        internal static global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> CollectDownstreamWorks(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Host.HostScada.DeviceInst d, global::Melronor.Ir.IrWork cmd, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> obs)
        {
            global::System.Collections.Generic.HashSet<string> seen = new global::System.Collections.Generic.HashSet<string>(global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(cmd.Id, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty));
            global::System.Collections.Generic.Queue<global::Melronor.Ir.IrWork> q = new global::System.Collections.Generic.Queue<global::Melronor.Ir.IrWork>(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork>.Cons(cmd, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork>.Empty));
            global::System.Collections.Generic.List<global::Melronor.Ir.IrWork> acc = new global::System.Collections.Generic.List<global::Melronor.Ir.IrWork>();
            while (q.Count > 0)
            {
                global::Melronor.Ir.IrWork cur = q.Dequeue();
                // A work is recorded when it is dequeued, before the obs check, so the observation
                // work itself appears in the result.
                acc.Add(cur);
                // When obs is reached, its successors are not expanded, so the walk stops at the
                // observation point. If obs is never reached, every work reachable from cmd is
                // returned.
                if (obs is not null)
                {
                    global::Melronor.Ir.IrWork w = obs.Value;
                    if (string.Equals(w.Id, cur.Id))
                    {
                        continue;
                    }
                }
                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> next = Melronor.Host.HostScada.GetNextWorks(ir, d, cur);
                while (next.TailOrNull is not null)
                {
                    global::Melronor.Ir.IrWork w = next.HeadOrDefault;
                    // HashSet.Add returns false for an id already seen, so each work is queued at
                    // most once.
                    if (seen.Add(w.Id))
                    {
                        q.Enqueue(w);
                    }
                    next = next.TailOrNull;
                }
            }
            return global::Microsoft.FSharp.Collections.SeqModule.ToList<global::Melronor.Ir.IrWork>(acc);
        }

        /// <summary>
        /// Produces timing entries (name, seconds, source tag) for one device API, using this order
        /// of preference. First, a command or shortcut reference found in the device, expanded
        /// downstream. Second, the status expression's work alone. Third, a duration from
        /// GetDeviceWorkSeconds tagged "ds2". Last, 0.3 s tagged "default". Every branch returns at
        /// least one entry.
        /// </summary>
        internal static global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double, string>> ResolveApiTimings(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Core.SystemDecl> sysDecls, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostScada.DeviceInst, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>>> findDeviceWork, global::Melronor.Host.HostScada.DeviceInst d, string api, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<string, double, string>> ofWork, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // sysDecls is keyed by device name. When either the system or the API declaration is
            // missing, both the reference and the status lookups become None and only the later
            // fallbacks apply.
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SystemDecl> sysHit = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Core.SystemDecl>(d.name, sysDecls);
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ApiDecl> api2 = (sysHit is not null) ? global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Core.ApiDecl>(new global::Melronor.Host.HostScada.ApiDeclMatcher(api), sysHit.Value.Apis) : null;
            global::Microsoft.FSharp.Core.FSharpOption<string> ref_;
            if (api2 is null)
            {
                ref_ = null;
            }
            else if (api2.Value.CommandRef is not null)
            {
                ref_ = global::Microsoft.FSharp.Core.FSharpOption<string>.Some(api2.Value.CommandRef.Value);
            }
            else
            {
                ref_ = api2.Value.ShortcutRef;
            }
            // findDeviceWork is a curried function. Applying it to the device gives a lookup from
            // a reference string to a work.
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>> findInDevice = findDeviceWork.Invoke(d);
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> refMatch = (ref_ is not null) ? findInDevice.Invoke(ref_.Value) : null;
            global::Microsoft.FSharp.Core.FSharpOption<string> stRef = (api2 is not null) ? api2.Value.StatusExprOpt : null;
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>> findStatusInDevice = findDeviceWork.Invoke(d);
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> stMatch = (stRef is not null) ? findStatusInDevice.Invoke(stRef.Value) : null;
            if (refMatch is not null)
            {
                // The status work is passed as the stop point, so the downstream walk ends at the
                // work that reports completion.
                global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> refW = Melronor.Host.HostScada.CollectDownstreamWorks(ir, d, refMatch.Value, stMatch);
                return global::Microsoft.FSharp.Collections.ListModule.Map<global::Melronor.Ir.IrWork, global::System.Tuple<string, double, string>>(ofWork, refW);
            }
            if (stMatch is not null)
            {
                // Only the status work is known here, so a single entry is built from it with
                // WorkTiming.
                return global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double, string>>.Cons(Melronor.Host.HostScada.WorkTiming(d, stMatch.Value), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double, string>>.Empty);
            }
            global::Microsoft.FSharp.Core.FSharpOption<double> seconds = global::Melronor.Host.HostScada.GetDeviceWorkSeconds(ir, d, api);
            if (seconds is not null)
            {
                double sec = seconds.Value;
                return global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double, string>>.Cons(new global::System.Tuple<string, double, string>(api, sec, "ds2"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double, string>>.Empty);
            }
            return global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double, string>>.Cons(new global::System.Tuple<string, double, string>(api, 0.3, "default"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, double, string>>.Empty);
        }

        /// <summary>
        /// Computes when step i ends, given its start s0. The end is s0 plus the step work's
        /// duration in seconds plus each call item's Item3. For example, s0 2.0, DurationMs 500 and
        /// items 0.3 and 0.2 give 3.0. When nothing adds time, it returns s0 + 0.1 so a step always
        /// advances. ctrl and callItems are indexed in parallel, and i must be valid in both.
        /// </summary>
        internal static double ComputeStepTime(global::Melronor.Host.HostScada.StepInst[] ctrl, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, double, string>>[] callItems, int i, double s0)
        {
            double sendT = s0 + (double)ctrl[i].work.DurationMs / 1000.0;
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, double, string>> items = callItems[i];
            while (items.TailOrNull is not null)
            {
                global::System.Tuple<string, string, double, string> item = items.HeadOrDefault;
                sendT += item.Item3;
                items = items.TailOrNull;
            }
            if (sendT == s0)
            {
                return sendT + 0.1;
            }
            return sendT;
        }

        /// <summary>
        /// Returns true when q1 equals some element of xs1 by ordinal comparison, and false for an
        /// empty list. The loop reassigns its parameters each pass in place of recursion.
        /// </summary>
        internal static bool ContainsString<T>(string q1, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull is null)
                {
                    return false;
                }
                global::Microsoft.FSharp.Collections.FSharpList<string> tl1_ = xs1;
                global::Microsoft.FSharp.Collections.FSharpList<string> tl = tl1_.TailOrNull;
                string nm = tl1_.HeadOrDefault;
                if (string.Equals(q1, nm))
                {
                    return true;
                }
                string v_q = q1;
                T v_e = e;
                xs1 = tl;
                e = v_e;
                q1 = v_q;
            }
        }

        /// <summary>
        /// Same ordinal membership test as ContainsString, searching xs1 for b.
        /// </summary>
        internal static bool ContainsStringLoop<T>(string b, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull is null)
                {
                    return false;
                }
                global::Microsoft.FSharp.Collections.FSharpList<string> tl1_ = xs1;
                global::Microsoft.FSharp.Collections.FSharpList<string> bs = tl1_.TailOrNull;
                string f = tl1_.HeadOrDefault;
                if (string.Equals(b, f))
                {
                    return true;
                }
                string v_b = b;
                T v_e = e;
                xs1 = bs;
                e = v_e;
                b = v_b;
            }
        }

        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        public sealed partial class AssetKind : global::System.IEquatable<AssetKind>, global::System.Collections.IStructuralEquatable, global::System.IComparable<AssetKind>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// _tag records which case of the AssetKind union this instance is. It is hidden from
            /// the debugger's member view, where the DebuggerDisplay text is shown instead.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _tag;
        }
    }
}
