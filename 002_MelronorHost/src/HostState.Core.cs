using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using Melronor.Aas;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// Scans a public request may run for a source of the given size: the work-scan budget
        /// (Works counted as at least 8) and the cost budget (scans x Works x (Works + 20)), the
        /// tighter of the two; fewer than 20 scans count as none.
        /// </summary>
        internal static int publicScanAllowance(int workScanBudget, long costBudget, int works)
        {
            int byWorkScans = workScanBudget / Math.Max(8, works);
            long perScanCost = (long)Math.Max(1, works) * (Math.Max(1, works) + 20);
            long byCost = costBudget / perScanCost;
            int scans = (int)Math.Min(byWorkScans, byCost);
            return scans < 20 ? 0 : scans;
        }

        /// <summary>
        /// The host's per-process state: the repository root, the active project (source, SDF,
        /// IR, verification and AAS registration) and the caches the tools share.
        /// </summary>
        public partial class HostState
        {
            internal readonly string repoRoot;
            internal readonly FSharpOption<string> buildCommitOpt;
            internal readonly string hostProductVersion;
            internal readonly string studioViewsBuildKey;
            internal readonly string artifactStoreDir;
            internal readonly TriPlaneAasRepository aasRepo;
            internal readonly HostEvdazaRecovery.Client recovery;
            internal readonly Dictionary<string, string> examplesMap;
            internal readonly HostProduction.ProductionLedgerStore productionLedger;

            internal string activeSource;
            internal SdfDocument activeSdf;
            internal ControlProjectIr activeIr;
            internal VerificationReport lastVerify;
            internal AasRegistrationResult lastAasReg;
            internal string revision;
            internal FSharpOption<string> activeTwinBindingJsonOpt;
            internal string sourceValidationEpoch;
            internal string artifactExportEpoch;

            internal readonly int publicWorkScanBudget;
            internal readonly long publicCostBudget;
            internal readonly int publicVerifyWallClockSeconds;
            internal readonly PublicExecutionGate publicExecutions;

            internal readonly AsyncLocal<string> publicCallerPeer = new AsyncLocal<string>();
            internal readonly AsyncLocal<FSharpOption<string>> httpAuthTokenContext = new AsyncLocal<FSharpOption<string>>();

            internal readonly FSharpRef<bool> lastCacheHit = new FSharpRef<bool>(false);
            internal readonly FSharpRef<double> lastCacheLookupMs = new FSharpRef<double>(0.0);
            internal readonly FSharpRef<double> lastParseMs = new FSharpRef<double>(0.0);
            internal readonly FSharpRef<double> lastLowerMs = new FSharpRef<double>(0.0);
            internal readonly FSharpRef<double> lastQueueMs = new FSharpRef<double>(0.0);
            internal readonly FSharpRef<Tuple<bool, string, FSharpList<string>, FSharpOption<JsonObject>>> lastMetaRebindState =
                new FSharpRef<Tuple<bool, string, FSharpList<string>, FSharpOption<JsonObject>>>(
                    new Tuple<bool, string, FSharpList<string>, FSharpOption<JsonObject>>(false, "NO_PRIOR_META", FSharpList<string>.Empty, null));

            internal readonly HostPrivacy.BoundedLruCache<string, Tuple<SdfDocument, FSharpList<Diagnostic>, FSharpList<Diagnostic>, ControlProjectIr, string>> compileCache =
                new HostPrivacy.BoundedLruCache<string, Tuple<SdfDocument, FSharpList<Diagnostic>, FSharpList<Diagnostic>, ControlProjectIr, string>>(64);
            internal readonly HostPrivacy.BoundedLruCache<string, Tuple<DateTimeOffset, string, byte[]>> ephemeralBuildShowResources =
                new HostPrivacy.BoundedLruCache<string, Tuple<DateTimeOffset, string, byte[]>>(64);
            internal readonly ConcurrentDictionary<string, JsonObject> toolsListCache =
                new ConcurrentDictionary<string, JsonObject>(StringComparer.Ordinal);
            internal readonly ConcurrentDictionary<string, string> revisionSources =
                new ConcurrentDictionary<string, string>(StringComparer.Ordinal);
            internal readonly Dictionary<string, SealedPlcBundle> sealedPlcBundles =
                new Dictionary<string, SealedPlcBundle>(StringComparer.Ordinal);

            /// <summary>
            /// Opens the state for a repository root. The active project starts as the minimal
            /// starter program, compiled, verified and registered in the AAS repository.
            /// </summary>
            public HostState(string repoRoot, FSharpOption<string> buildCommitOpt)
            {
                this.repoRoot = repoRoot;
                this.buildCommitOpt = buildCommitOpt;
                var asm = typeof(HostState).Assembly;
                var info = asm.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
                this.hostProductVersion = info != null ? info.InformationalVersion : asm.GetName().Version.ToString();
                this.studioViewsBuildKey = buildCommitOpt != null ? buildCommitOpt.Value : this.hostProductVersion;
                this.artifactStoreDir = Path.Combine(repoRoot, "obj", "artifacts");
                this.aasRepo = new TriPlaneAasRepository(FSharpOption<string>.Some(Path.Combine(repoRoot, "obj", "aas-repository")));
                this.recovery = new HostEvdazaRecovery.Client(repoRoot);
                this.productionLedger = new HostProduction.ProductionLedgerStore(Path.Combine(repoRoot, "obj", "production-ledger"));
                this.examplesMap = new Dictionary<string, string>(StringComparer.Ordinal);
                var examplesDir = Path.Combine(repoRoot, "examples");
                if (Directory.Exists(examplesDir))
                {
                    foreach (var file in Directory.GetFiles(examplesDir, "*.ds2", SearchOption.AllDirectories))
                    {
                        this.examplesMap[Path.GetFileName(file)] = File.ReadAllText(file);
                    }
                }

                this.publicWorkScanBudget = 200000;
                this.publicCostBudget = 20000000L;
                this.publicVerifyWallClockSeconds = 30;
                this.publicExecutions = new PublicExecutionGate(8, 2);

                this.activeSource = HostSerializers.buildMinimalStarterObj()["source"].GetValue<string>();
                this.activeSdf = CoreEngine.parseAndAnalyzeDs2(this.activeSource).Item1;
                this.activeIr = IrLowering.lowerSdfToIr(this.activeSdf, 10);
                this.lastVerify = this.verifyForWorkspace(this.activeIr);
                this.lastAasReg = this.aasRepo.RegisterFromIr(this.activeIr, this.lastVerify);
                var enriched = CoreEngine.buildEnrichedSdfMetadata(this.activeSource, this.activeSdf, this.activeIr.ScanPeriodMs);
                this.revision = "rev-" + enriched.Seal.CanonicalDs2Sha256.Replace("sha256:", "").Substring(0, 8);
                this.revisionSources[this.revision] = this.activeSource;
                this.activeTwinBindingJsonOpt = null;
                this.sourceValidationEpoch = Guid.NewGuid().ToString("N");
                this.artifactExportEpoch = Guid.NewGuid().ToString("N");
            }

            /// <summary>Maps a revision id to the exact source text it was compiled from.</summary>
            internal void setRevisionSource(string revisionId, string source)
            {
                this.revisionSources[revisionId] = source;
            }

            /// <summary>
            /// Resolves a repository-relative asset path: under the repository root when it is
            /// there, else beside the binary, else the repository path.
            /// </summary>
            internal string resolveRepoAssetPath(string relPath)
            {
                var inRepo = Path.Combine(this.repoRoot, relPath);
                if (File.Exists(inRepo) || Directory.Exists(inRepo))
                {
                    return inRepo;
                }
                var beside = Path.Combine(AppContext.BaseDirectory, relPath);
                if (File.Exists(beside) || Directory.Exists(beside))
                {
                    return beside;
                }
                return inRepo;
            }

            /// <summary>A JSON number without fraction or exponent that fits a 64-bit integer.</summary>
            internal bool isStrictJsonInteger(JsonNode node)
            {
                if (node is JsonValue v && v.GetValueKind() == System.Text.Json.JsonValueKind.Number)
                {
                    var text = v.ToJsonString();
                    return text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(text, out _);
                }
                return false;
            }
        }
    }
}
