/*
 * Supplies the small function objects that the workbench routes hand to F#-style code. They cover
 * predicates for path segments, hex characters, file names and file existence, wrappers that
 * dispose services and semaphores, and handlers that carry shared host state into static handlers.
 * The endpoint handler classes capture the repository root, the AAS repository getter, the
 * production ledger, the HMI and control IR services and five semaphores, then forward each
 * HttpContext to handleWorkbenchRequest or handleAnalysisRequest. RequestDispatcher picks a
 * backend from the request's method string and checks cancellation before and after the work. The
 * disposer classes release the same services and semaphores that the handlers share.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Aas;
using Melronor.Runtime;

namespace Melronor.Host
{
    public static partial class HostWorkbench
    {
        internal sealed partial class CurriedStringFormatClosureE : FSharpFunc<int, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Holds the second stage of a curried formatter. Inner takes the int argument and
            /// yields the final string-to-string stage.
            /// </summary>
            internal CurriedStringFormatClosureE(FSharpFunc<int, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the int to Inner and wraps the resulting string-to-string function in
            /// StringFormatClosure, so the last string argument goes through that wrapper and not
            /// straight to Inner.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(int arg20)
            {
                FSharpFunc<string, string> arg21 = Inner.Invoke(arg20);
                return new StringFormatClosure(arg21);
            }
        }

        /// <summary>
        /// First stage of a three-argument curried formatter taking a string, then an int, then a
        /// string. Each Invoke applies one argument and wraps what remains, so a full call reads
        /// formatter.Invoke(a).Invoke(n).Invoke(b).
        /// </summary>
        [Serializable]
        internal sealed class ErrorMessageFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> OuterFunc;

            internal ErrorMessageFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> outerFunc)
            {
                this.OuterFunc = outerFunc;
            }

            /// <summary>
            /// OuterFunc is applied to the string at once, and its partial result is wrapped so the
            /// same wrapping repeats at the int stage.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<int, FSharpFunc<string, string>> arg11 = OuterFunc.Invoke(arg10);
                return new CurriedStringFormatClosureE(arg11);
            }
        }

        /// <summary>
        /// Accepts one character at a time and allows only digits and lowercase a–f. Uppercase
        /// 'A'–'F' return false, so text checked with it must already be lowercase hex.
        /// </summary>
        [Serializable]
        internal sealed class HexCharChecker : FSharpFunc<char, bool>
        {
            /// <summary>
            /// Holds no state, so this single shared instance serves every caller.
            /// </summary>
            internal static readonly HexCharChecker Instance = new HexCharChecker();

            internal HexCharChecker()
            {
            }

            public override bool Invoke(char c)
            {
                if (c >= '0' && c <= '9')
                {
                    return true;
                }
                // Past the digit range, only 'a' through 'f' pass. For example, 'g' fails the c <=
                // 'f' test, and 'F', which sorts below 'a', falls through to false.
                if (c >= 'a')
                {
                    return c <= 'f';
                }
                return false;
            }
        }

        /// <summary>
        /// Decides whether a single path segment may be used as a file or directory name.
        /// </summary>
        [Serializable]
        internal sealed class SafeSegmentPredicate : FSharpFunc<string, bool>
        {
            internal static readonly SafeSegmentPredicate Instance = new SafeSegmentPredicate();

            internal SafeSegmentPredicate()
            {
            }

            public override bool Invoke(string seg)
            {
                // Blank, "." and ".." segments are rejected before the pattern runs, so an
                // accepted segment can never name the current or parent directory.
                if (!string.IsNullOrWhiteSpace(seg) && !string.Equals(seg, ".") && !string.Equals(seg, ".."))
                {
                    // The pattern allows 1 to 128 characters: an ASCII letter or digit first, then
                    // up to 127 letters, digits, '.', '_' or '-'. "pump-01" passes, while "-x",
                    // ".hidden" and "a/b" fail because of the leading punctuation or the slash.
                    return Regex.IsMatch(seg, "^[A-Za-z0-9][A-Za-z0-9._-]{0,127}$", RegexOptions.CultureInvariant);
                }
                return false;
            }
        }

        /// <summary>
        /// Tests whether the captured file name is one of three exact names built from a candidate
        /// stem.
        /// </summary>
        [Serializable]
        internal sealed class KeywordMatcher : FSharpFunc<string, bool>
        {
            public string file;

            internal KeywordMatcher(string file)
            {
                this.file = file;
            }

            public override bool Invoke(string s)
            {
                // With file "line1.ds2", stem "line1" matches on the .ds2 test, and
                // "line1.profile.json" and "line1.instance.json" match on the first test. The
                // comparison is exact and case-sensitive, so "Line1.ds2" does not match stem
                // "line1".
                if (string.Equals(file, s + ".profile.json") || string.Equals(file, s + ".instance.json"))
                {
                    return true;
                }
                return string.Equals(file, s + ".ds2");
            }
        }

        /// <summary>
        /// Existence check used as a filter over candidate paths. File.Exists returns false rather
        /// than throwing for null, empty or malformed paths.
        /// </summary>
        [Serializable]
        internal sealed class ExistingFileFinder : FSharpFunc<string, bool>
        {
            internal static readonly ExistingFileFinder Instance = new ExistingFileFinder();

            internal ExistingFileFinder()
            {
            }

            public override bool Invoke(string path)
            {
                return File.Exists(path);
            }
        }

        /// <summary>
        /// Tests whether the captured file name starts with a given stem followed by a dot.
        /// </summary>
        [Serializable]
        internal sealed class FileNameMatcher : FSharpFunc<string, bool>
        {
            public string file;

            internal FileNameMatcher(string file)
            {
                this.file = file;
            }

            public override bool Invoke(string s)
            {
                // The appended dot stops a stem from matching longer names. File "line10.ds2" does
                // not start with "line1.", so stem "line1" fails, while "line1.ds2" passes.
                // Ordinal comparison makes the test case-sensitive and independent of culture.
                return file.StartsWith(s + ".", StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Runs the same File.Exists test as ExistingFileFinder, through its own shared instance.
        /// </summary>
        [Serializable]
        internal sealed class ExistingFilePredicate : FSharpFunc<string, bool>
        {
            internal static readonly ExistingFilePredicate Instance = new ExistingFilePredicate();

            internal ExistingFilePredicate()
            {
            }

            public override bool Invoke(string path)
            {
                return File.Exists(path);
            }
        }

        /// <summary>
        /// Also a plain File.Exists filter. Its answer depends on the file system at call time, so
        /// repeated calls can differ.
        /// </summary>
        [Serializable]
        internal sealed class ExistingStudioPathFilter : FSharpFunc<string, bool>
        {
            internal static readonly ExistingStudioPathFilter Instance = new ExistingStudioPathFilter();

            internal ExistingStudioPathFilter()
            {
            }

            public override bool Invoke(string path)
            {
                return File.Exists(path);
            }
        }

        /// <summary>
        /// Carries the HMI service so it can be disposed later through a call that takes no
        /// arguments.
        /// </summary>
        [Serializable]
        internal sealed class HmiServiceDisposer
        {
            public HostHmi.Service hmiService;

            public HmiServiceDisposer(HostHmi.Service hmiService)
            {
                this.hmiService = hmiService;
            }

            /// <summary>
            /// Casts to IDisposable and disposes the service. After this, any handler that still
            /// holds hmiService is working with a disposed object.
            /// </summary>
            internal void Invoke()
            {
                ((IDisposable)hmiService).Dispose();
            }
        }

        /// <summary>
        /// Same disposal wrapper, applied to the control IR service.
        /// </summary>
        [Serializable]
        internal sealed class ControlIrServiceDisposer
        {
            public HostControlIr.Service controlIrService;

            public ControlIrServiceDisposer(HostControlIr.Service controlIrService)
            {
                this.controlIrService = controlIrService;
            }

            internal void Invoke()
            {
                ((IDisposable)controlIrService).Dispose();
            }
        }

        /// <summary>
        /// Releases the five semaphores shared by the request handlers, in field order.
        /// </summary>
        [Serializable]
        internal sealed class SemaphoreSetDisposer
        {
            public SemaphoreSlim analysisSlots;

            public SemaphoreSlim projectionSlots;

            public SemaphoreSlim hmiSlots;

            public SemaphoreSlim controlIrSlots;

            public SemaphoreSlim projectionQueue;

            public SemaphoreSetDisposer(SemaphoreSlim analysisSlots, SemaphoreSlim projectionSlots, SemaphoreSlim hmiSlots, SemaphoreSlim controlIrSlots, SemaphoreSlim projectionQueue)
            {
                this.analysisSlots = analysisSlots;
                this.projectionSlots = projectionSlots;
                this.hmiSlots = hmiSlots;
                this.controlIrSlots = controlIrSlots;
                this.projectionQueue = projectionQueue;
            }

            /// <summary>
            /// Waiting on or releasing a disposed SemaphoreSlim throws ObjectDisposedException.
            /// This should therefore run only after no handler can reach these slots.
            /// </summary>
            internal void Invoke()
            {
                analysisSlots.Dispose();
                projectionSlots.Dispose();
                hmiSlots.Dispose();
                controlIrSlots.Dispose();
                projectionQueue.Dispose();
            }
        }

        /// <summary>
        /// Runs one workbench request. The captured method string selects which backend turns
        /// source and settings into a JSON result.
        /// </summary>
        [Serializable]
        internal sealed class RequestDispatcher
        {
            public string repoRoot;

            public FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo;

            public HostProduction.ProductionLedgerStore productionLedger;

            public HostControlIr.Service controlIrService;

            public HostHmi.Service hmiService;

            /// <summary>
            /// ctx supplies the abort token. For productionManage it also supplies the connection
            /// and headers used to decide owner rights.
            /// </summary>
            public HttpContext ctx;

            public string source;

            public JsonObject settings;

            public string method;

            public RequestDispatcher(string repoRoot, FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo, HostProduction.ProductionLedgerStore productionLedger, HostControlIr.Service controlIrService, HostHmi.Service hmiService, HttpContext ctx, string source, JsonObject settings, string method)
            {
                this.repoRoot = repoRoot;
                this.getPrimaryAasRepo = getPrimaryAasRepo;
                this.productionLedger = productionLedger;
                this.controlIrService = controlIrService;
                this.hmiService = hmiService;
                this.ctx = ctx;
                this.source = source;
                this.settings = settings;
                this.method = method;
            }

            internal JsonNode Invoke()
            {
                // Stops before any work if the client has already disconnected, by throwing
                // OperationCanceledException.
                ctx.RequestAborted.ThrowIfCancellationRequested();
                JsonNode jsonNode;
                // Method names are compared exactly and case-sensitively. A name that matches no
                // branch, including a misspelled one, falls through to probe instead of failing.
                if (string.Equals(method, "controlIr") || string.Equals(method, "controlMonitor"))
                {
                    jsonNode = controlIrService.Invoke(method, source, settings);
                }
                else if (string.Equals(method, "hmiDescribe") || string.Equals(method, "hmiLive"))
                {
                    jsonNode = hmiService.Invoke(method, source, settings);
                }
                else if (string.Equals(method, "analyze"))
                {
                    // Serializes the analysis result with the shared HostWorkbench.options, so its
                    // JSON shape follows the same settings as other serialized responses.
                    jsonNode = JsonSerializer.SerializeToNode(AuthoringEngine.analyze(source), HostWorkbench.options);
                }
                else if (string.Equals(method, "scada"))
                {
                    jsonNode = HostScada.renderFromSource(source);
                }
                else if (string.Equals(method, "mils"))
                {
                    jsonNode = HostMils.runFromSource(source, settings);
                }
                else if (string.Equals(method, "scadaStage"))
                {
                    jsonNode = HostStudioStage.runFromSource(source, settings);
                }
                else if (string.Equals(method, "aasxPackage"))
                {
                    jsonNode = HostWorkbench.buildAasxPackageNode(source, settings);
                }
                else if (string.Equals(method, "artifactExport"))
                {
                    jsonNode = HostWorkbench.buildArtifactExportNode(source, settings);
                }
                else if (string.Equals(method, "silsCapabilities"))
                {
                    jsonNode = Melronor.ArtifactScan.XilsTargetCapabilities.getCapabilitiesJson();
                }
                else if (string.Equals(method, "targetSils"))
                {
                    jsonNode = HostWorkbench.buildTargetSilsNode(repoRoot, source, settings);
                }
                else if (string.Equals(method, "productionManage"))
                {
                    // Works on a deep copy, so adding a source key leaves the caller's settings
                    // object unchanged.
                    JsonObject settings2 = settings.DeepClone().AsObject();
                    // Source is added only when it is non-blank and settings has no source key of
                    // its own. An explicit settings.source therefore wins.
                    if (!string.IsNullOrWhiteSpace(source) && !settings2.ContainsKey("source"))
                    {
                        settings2["source"] = JsonValue.Create(source);
                    }
                    bool arg;
                    // Owner rights are granted without a header only when local agent mode is on
                    // and the request is a direct loopback. Every other request gets them only if
                    // hasVerifiedOwnerHeader passes; for example, a loopback request outside local
                    // agent mode still needs the header.
                    if (!HostPrivacy.isLocalAgentMode() || !HostProduction.isDirectLoopback(ctx))
                    {
                        arg = HostProduction.hasVerifiedOwnerHeader(ctx);
                    }
                    else
                    {
                        arg = true;
                    }
                    // Invoke(null) passes F#'s unit value, so the primary AAS repository is
                    // fetched at request time, not when the dispatcher is built.
                    FSharpResult<JsonObject, Tuple<int, string, string>> fSharpResult = HostProduction.executeOperation(productionLedger, getPrimaryAasRepo.Invoke(null), repoRoot, arg, FSharpOption<JsonObject>.Some(settings2), "evaluate");
                    // A failed operation becomes an InputError carrying the tuple's int code,
                    // followed by its two strings in tuple order (Item2, then Item3). The ledger's
                    // error code therefore reaches the caller unchanged.
                    if (fSharpResult.IsError)
                    {
                        int item = fSharpResult.ErrorValue.Item1;
                        string item2 = fSharpResult.ErrorValue.Item3;
                        string item3 = fSharpResult.ErrorValue.Item2;
                        throw new InputError(item, item3, item2, null);
                    }
                    jsonNode = fSharpResult.ResultValue;
                }
                else
                {
                    // Default branch for every other method, unknown ones included. This is the
                    // only backend here that receives the abort token to use during its own work.
                    jsonNode = HostWorkbench.probe(repoRoot, source, settings, ctx.RequestAborted);
                }
                JsonNode arg2 = jsonNode;
                // Checks again after the backend returns. A request aborted during long work then
                // throws instead of returning a result to a closed connection.
                ctx.RequestAborted.ThrowIfCancellationRequested();
                return arg2;
            }
        }

        /// <summary>
        /// Captures the inputs for one real-control plan inspection so it can run later as a call
        /// that takes no arguments.
        /// </summary>
        [Serializable]
        internal sealed class RealControlPlanInspector
        {
            public HttpContext ctx;

            public string source;

            public int scanPeriodMs;

            public DsRealControlRuntime.RealControlMode mode;

            public FSharpMap<string, string> overrides;

            public RealControlPlanInspector(HttpContext ctx, string source, int scanPeriodMs, DsRealControlRuntime.RealControlMode mode, FSharpMap<string, string> overrides)
            {
                this.ctx = ctx;
                this.source = source;
                this.scanPeriodMs = scanPeriodMs;
                this.mode = mode;
                this.overrides = overrides;
            }

            /// <summary>
            /// Cancellation is checked once, before the inspection. The inspection itself gets no
            /// token, so an abort during it is not seen here. Errors come back as a Result holding
            /// two strings rather than as an exception.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> Invoke()
            {
                ctx.RequestAborted.ThrowIfCancellationRequested();
                return DsRealControlRuntime.inspectRealControlPlan(source, scanPeriodMs, mode, overrides);
            }
        }

        /// <summary>
        /// Binds the shared host state to the workbench handler so it can be registered as a
        /// per-request delegate.
        /// </summary>
        [Serializable]
        internal sealed class WorkbenchRequestHandler
        {
            public string repoRoot;

            public FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo;

            public HostProduction.ProductionLedgerStore productionLedger;

            public HostControlIr.Service controlIrService;

            public HostHmi.Service hmiService;

            /// <summary>
            /// These five semaphores are the same objects held by WorkbenchRequestRouter and
            /// SemaphoreSetDisposer when built from the same values, so requests through either
            /// class draw on the same slots.
            /// </summary>
            public SemaphoreSlim analysisSlots;

            public SemaphoreSlim projectionSlots;

            public SemaphoreSlim hmiSlots;

            public SemaphoreSlim controlIrSlots;

            public SemaphoreSlim projectionQueue;

            public WorkbenchRequestHandler(string repoRoot, FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo, HostProduction.ProductionLedgerStore productionLedger, HostControlIr.Service controlIrService, HostHmi.Service hmiService, SemaphoreSlim analysisSlots, SemaphoreSlim projectionSlots, SemaphoreSlim hmiSlots, SemaphoreSlim controlIrSlots, SemaphoreSlim projectionQueue)
            {
                this.repoRoot = repoRoot;
                this.getPrimaryAasRepo = getPrimaryAasRepo;
                this.productionLedger = productionLedger;
                this.controlIrService = controlIrService;
                this.hmiService = hmiService;
                this.analysisSlots = analysisSlots;
                this.projectionSlots = projectionSlots;
                this.hmiSlots = hmiSlots;
                this.controlIrSlots = controlIrSlots;
                this.projectionQueue = projectionQueue;
            }

            /// <summary>
            /// Passes every captured value plus the current context to handleWorkbenchRequest. This
            /// class keeps no per-request state of its own.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.handleWorkbenchRequest(repoRoot, getPrimaryAasRepo, productionLedger, controlIrService, hmiService, analysisSlots, projectionSlots, hmiSlots, controlIrSlots, projectionQueue, ctx);
            }
        }

        /// <summary>
        /// Holds the same captured state and forwards the same way as WorkbenchRequestHandler, so
        /// requests arriving through either one share the same limits.
        /// </summary>
        [Serializable]
        internal sealed class WorkbenchRequestRouter
        {
            public string repoRoot;

            public FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo;

            public HostProduction.ProductionLedgerStore productionLedger;

            public HostControlIr.Service controlIrService;

            public HostHmi.Service hmiService;

            public SemaphoreSlim analysisSlots;

            public SemaphoreSlim projectionSlots;

            public SemaphoreSlim hmiSlots;

            public SemaphoreSlim controlIrSlots;

            public SemaphoreSlim projectionQueue;

            public WorkbenchRequestRouter(string repoRoot, FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo, HostProduction.ProductionLedgerStore productionLedger, HostControlIr.Service controlIrService, HostHmi.Service hmiService, SemaphoreSlim analysisSlots, SemaphoreSlim projectionSlots, SemaphoreSlim hmiSlots, SemaphoreSlim controlIrSlots, SemaphoreSlim projectionQueue)
            {
                this.repoRoot = repoRoot;
                this.getPrimaryAasRepo = getPrimaryAasRepo;
                this.productionLedger = productionLedger;
                this.controlIrService = controlIrService;
                this.hmiService = hmiService;
                this.analysisSlots = analysisSlots;
                this.projectionSlots = projectionSlots;
                this.hmiSlots = hmiSlots;
                this.controlIrSlots = controlIrSlots;
                this.projectionQueue = projectionQueue;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.handleWorkbenchRequest(repoRoot, getPrimaryAasRepo, productionLedger, controlIrService, hmiService, analysisSlots, projectionSlots, hmiSlots, controlIrSlots, projectionQueue, ctx);
            }
        }

        /// <summary>
        /// Needs only the analysis semaphore, which the workbench handlers also receive. Analysis
        /// requests here therefore count against that same semaphore.
        /// </summary>
        [Serializable]
        internal sealed class AnalysisRequestHandler
        {
            public SemaphoreSlim analysisSlots;

            public AnalysisRequestHandler(SemaphoreSlim analysisSlots)
            {
                this.analysisSlots = analysisSlots;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.handleAnalysisRequest(analysisSlots, ctx);
            }
        }

        /// <summary>
        /// Forwards to handleAnalysisRequest exactly as AnalysisRequestHandler does.
        /// </summary>
        [Serializable]
        internal sealed class AnalysisRequestRouter
        {
            public SemaphoreSlim analysisSlots;

            public AnalysisRequestRouter(SemaphoreSlim analysisSlots)
            {
                this.analysisSlots = analysisSlots;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.handleAnalysisRequest(analysisSlots, ctx);
            }
        }

        /// <summary>
        /// Maps a relative asset path through assetPath under the captured repoRoot. Whatever
        /// option assetPath returns, None included, is passed straight back, so callers must handle
        /// the None case.
        /// </summary>
        [Serializable]
        internal sealed class AssetPathResolver : FSharpFunc<string, FSharpOption<string>>
        {
            public string repoRoot;

            internal AssetPathResolver(string repoRoot)
            {
                this.repoRoot = repoRoot;
            }

            public override FSharpOption<string> Invoke(string relative)
            {
                return HostWorkbench.assetPath(repoRoot, relative);
            }
        }
    }
}
