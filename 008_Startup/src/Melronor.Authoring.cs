/*
 * Starts the program and serves a line-based JSON authoring protocol: main hands host switches to
 * the host program, first unpacking bundled assets into a per-user folder named by their content
 * hash, and runs the stdio loop when there are no arguments. Each stdio request is either
 * "simulate" or "probe". "simulate" analyzes the source, picks one entry work, lowers the parsed
 * document to an IR and runs scans. "probe" sends the source as a JSON-RPC tools/call message to a
 * host state created on first use and kept in AppServices-backed properties until cleanupProbe
 * removes it and its temporary workspace. The nested FSharpFunc classes are the closures these
 * methods pass to F# list, array and map functions.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using App.Startup;
using Melronor.Aas;
using Melronor.Core;
using Melronor.Host;
using Melronor.Ir;
using Melronor.Runtime;

public static partial class Program
{
    /// <summary>
    /// Camel-case options taken from AppServices; runAuthoringStdio serializes every answer line
    /// with them.
    /// </summary>
    public static JsonSerializerOptions options
    {
        get { return AppServices.CamelCaseOptions; }
    }

    /// <summary>
    /// Reads and writes go straight to the static AppServices setting, so a value set here replaces
    /// it for every reader in the process.
    /// </summary>
    internal static JsonSerializerOptions SerializerOptions
    {
        get { return AppServices.DefaultJsonOptions; }
        set { AppServices.DefaultJsonOptions = value; }
    }

    public static JsonSerializerOptions pageOptions
    {
        get { return AppServices.DeepJsonOptions; }
    }

    internal static JsonSerializerOptions McpJsonOptions
    {
        get { return AppServices.ScratchJsonOptions; }
        set { AppServices.ScratchJsonOptions = value; }
    }

    /// <summary>
    /// Returns fallback when the key is missing or its value is not a JSON string, so a JSON null
    /// or a number also gives fallback; for example {"method": 5} read with fallback "" yields "".
    /// </summary>
    public static string readString(JsonElement root, string key, string fallback)
    {
        JsonElement value;
        if (root.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.String)
        {
            return value.GetString();
        }

        return fallback;
    }

    /// <summary>
    /// Only JSON numbers that fit an Int32 are taken. A string "20", a fraction such as 3.5, or
    /// 3000000000 all give fallback.
    /// </summary>
    public static int readInt(JsonElement root, string key, int fallback)
    {
        JsonElement value2;
        if (root.TryGetProperty(key, out value2) && value2.ValueKind == JsonValueKind.Number)
        {
            int moreVar;
            return value2.TryGetInt32(out moreVar) ? moreVar : fallback;
        }

        return fallback;
    }

    /// <summary>
    /// Path of the temporary probe workspace while a probe host state exists, null (None)
    /// otherwise. OfficialProbeFunc sets it and cleanupProbe clears it.
    /// </summary>
    internal static FSharpOption<string> probeWorkspace
    {
        get { return AppServices.OptionalLabel; }
        set { AppServices.OptionalLabel = value; }
    }

    /// <summary>
    /// Host state built by the first probe and reused by every later probe until cleanupProbe
    /// clears it.
    /// </summary>
    internal static FSharpOption<HostStateModule.HostState> probeState
    {
        get { return AppServices.CurrentHostState; }
        set { AppServices.CurrentHostState = value; }
    }

    internal static HostControlIr.Service controlIrService
    {
        get { return AppServices.ControlIrService; }
    }

    internal static HostHmi.Service hmiService
    {
        get { return AppServices.HmiService; }
    }

    internal static Lazy<StudioDemoService> studioDemos
    {
        get { return AppServices.DemoService; }
    }

    internal static Lazy<TriPlaneAasRepository> localAasRepo
    {
        get { return AppServices.AasRepository; }
    }

    /// <summary>
    /// Swaps Console.Out for Console.Error around the action and restores the saved writer in
    /// finally, so the redirect ends even when the action throws, and the exception then propagates
    /// with no value returned. A writer captured before the call, as runAuthoringStdio does, still
    /// points at standard output.
    /// </summary>
    internal static T withDiagnosticOutput<T>(FSharpFunc<Unit, T> action)
    {
        TextWriter textWriterVar = Console.Out;
        T moreVar;
        try
        {
            Console.SetOut(Console.Error);
            moreVar = action.Invoke(null);
        }
        finally
        {
            Console.SetOut(textWriterVar);
        }

        return moreVar;
    }

    /// <summary>Bind a manifest path to this assembly root without trusting '..' or a leading separator.</summary>
    internal static string ResolveAssetPath(string root, string relative)
    {
        // Splits on '/' only. For example "docs/guides/intro.md" gives three parts, passes every
        // check and becomes root/docs/guides/intro.md. "docs" alone (one part), "docs//a" (empty
        // part), "docs/../x", "other/a", more than 18 parts, or any part holding a backslash or a
        // colon all throw.
        string[] partsVar = relative.Split('/');
        if (partsVar.Length >= 2
            && partsVar.Length <= 18
            && (string.Equals(partsVar[0], "docs") || string.Equals(partsVar[0], "examples"))
            && !Array.Exists(partsVar,
                delegate(string part)
                {
                    return string.IsNullOrWhiteSpace(part)
                           || string.Equals(part, ".")
                           || string.Equals(part, "..")
                           || part.Contains('\\')
                           || part.Contains(':');
                }))
        {
            // Path.Combine over the checked parts joins them with the platform separator under
            // root.
            return Path.Combine(root, Path.Combine(partsVar));
        }

        throw new InvalidOperationException("Invalid packaged probe asset path");
    }

    internal static object officialProbe(string source, JsonElement request)
    {
        // OfficialProbeFunc carries source and request into the deferred call, so the whole probe
        // runs with stray console output sent to standard error.
        return withDiagnosticOutput<object>(new OfficialProbeFunc(source, request));
    }

    /// <summary>
    /// The state is dropped first, so no later probe reuses a state tied to a workspace that is
    /// about to be deleted.
    /// </summary>
    internal static void cleanupProbe()
    {
        probeState = null;
        FSharpOption<string> wsOpt = probeWorkspace;
        if (wsOpt != null)
        {
            string workspace = wsOpt.Value;
            // The workspace is temporary; cleanup failure must not mask a valid probe.
            try
            {
                Directory.Delete(workspace, true);
            }
            catch (Exception)
            {
            }
        }

        // Cleared whether or not the delete succeeded, so a second call does not try the same
        // directory again.
        probeWorkspace = null;
    }

    /// <summary>
    /// An empty selectedSystem or selectedFlow matches any value. The work's system must also
    /// appear in analysis.systems with kind "active", so a work in any other system never matches,
    /// even with no filter.
    /// </summary>
    internal static bool MatchesSelection(AuthoringResult analysis, string selectedSystem, string selectedFlow,
        AuthoringWork w) =>
        (string.Equals(selectedSystem, "") || string.Equals(selectedSystem, w.systemId))
        && (string.Equals(selectedFlow, "") || string.Equals(selectedFlow, w.flowId))
        && Array.Exists(analysis.systems,
            delegate(AuthoringSystem system) { return string.Equals(system.id, w.systemId) && string.Equals(system.kind, "active"); });

    internal static bool MatchesIrWork(AuthoringResult analysis, AuthoringWork a, IrWork w)
    {
        // A work whose id is exactly "system.name" sits at the system root, so it is matched
        // against IR flow "root"; otherwise its own flowName is used. For example, project P,
        // system S, name W and id "S.W" match an IR work with SystemName S, FlowName "root" and
        // QualifiedId "P.S.W".
        string flowName = string.Equals(a.id, $"{a.systemName}.{a.name}") ? "root" : a.flowName;
        return string.Equals(w.SystemName, a.systemName) && string.Equals(w.FlowName, flowName)
                                                         && string.Equals(w.QualifiedId,
                                                             $"{analysis.projectName}.{a.id}");
    }

    /// <summary>
    /// entry must be Some, because entry.Value is read at once; RunSimulation returns before
    /// calling this when no entry was found.
    /// </summary>
    internal static object BuildRunResult(AuthoringResult analysis, int period, int count, ControlProjectIr ir,
        FSharpOption<AuthoringWork> entry, FSharpFunc<AuthoringWork, FSharpFunc<IrWork, bool>> matchesWork,
        Unit unitVar)
    {
        AuthoringWork authoringWorkVar = entry.Value;
        FSharpList<IrWork> works = ir.Works;
        // matchesWork is applied to the entry first, and TryFind returns the first IR work in list
        // order that matches it.
        FSharpOption<IrWork> fsharpOption = ListModule.TryFind(matchesWork.Invoke(authoringWorkVar), works);
        if (fsharpOption == null)
        {
            return new { message = "시작 동작을 실행 모델에 연결하지 못했습니다.", analyzedSourceHash = analysis.sourceHash, status = "unsupported" };
        }

        // Each IR work is then paired with the first authoring work that MatchesIrWork accepts, or
        // None.
        IrWork irWork = fsharpOption.Value;
        // Build the immutable source-path bridge first; never guess a model path from a bare operation name.
        FSharpList<Tuple<string, FSharpOption<AuthoringWork>>> list =
            ListModule.Map(new IrWorkToTupleMapper(analysis), ir.Works);
        // Every runtime path must have exactly one source operation; no duplicate last-write-wins mapping and no guessed column in a system/flow filtered demo.
        if (ListModule.Distinct(ListModule.Map(TupleIdSelector.Instance, list)).Length != list.Length
            || ListModule.Exists(UnmatchedWorkTupleFilter.Instance, list))
        {
            // Reached when two IR works share an Id or some IR work has no authoring work. For
            // example, IR ids [a, b, a] give 2 distinct against 3 pairs.
            return new
            {
                message = "실행 모델의 동작을 작성 모델의 고유한 system·flow 경로에 연결하지 못했습니다.",
                analyzedSourceHash = analysis.sourceHash,
                status = "unsupported"
            };
        }

        // Maps each IR work id to its authoring work id. The checks above make keys unique and
        // every entry Some, so TupleToIdPairMapper's entry.Value is safe here.
        FSharpMap<string, string> idMap = MapModule.OfList(ListModule.Map(TupleToIdPairMapper.Instance, list));
        // runScans receives the IR, the clamped scan count, a map whose only key 0 holds a set
        // containing just the entry's IR id, and an empty string-to-int map.
        FSharpList<ScanSnapshot> list0 = RuntimeEngine.runScans(
            ir,
            count,
            MapModule.OfList(FSharpList<Tuple<int, FSharpSet<string>>>.Cons(
                new Tuple<int, FSharpSet<string>>(0, SetModule.Singleton(irWork.Id)),
                FSharpList<Tuple<int, FSharpSet<string>>>.Empty)),
            MapModule.Empty<string, int>());
        // Each snapshot becomes a plain object whose phase paths are translated back to authoring
        // ids through idMap.
        FSharpList<object> list1 = ListModule.Map(new ScanSnapshotMapper(idMap), list0);
        // work is the authoring id of the entry, while scanPeriodMs and scans echo the clamped
        // values actually used.
        return new
        {
            schema = "Melronor.Runtime.SCAN-1",
            work = authoringWorkVar.id,
            scanPeriodMs = period,
            scans = count,
            coverage = "논리 순서와 시간의 모델 실행; 요구사항 충족·실물 검증 판정 아님",
            trace = list1,
            analyzedSourceHash = analysis.sourceHash,
            status = "completed"
        };
    }

    internal static object RunSimulation(string source, JsonElement request, AuthoringResult analysis,
        Unit unitVar)
    {
        // The source is parsed again here into an SDF document for lowering; analysis supplies
        // only the authoring view used for selection.
        SdfDocument sdf = CoreEngine.parseDs2ToSdf(source);
        // Clamped to 1..1000 with default 10, so scanPeriodMs 0 runs as 1 and 5000 as 1000. scans
        // is clamped the same way to 1..2000 with default 300.
        int period = Math.Max(1, Math.Min(1000, readInt(request, "scanPeriodMs", 10)));
        int count = Math.Max(1, Math.Min(2000, readInt(request, "scans", 300)));
        // Lowering receives the clamped period.
        ControlProjectIr ir = IrLowering.lowerSdfToIr(sdf, period);
        // Ids of every work that is the target of some edge. A work outside this set has no
        // predecessor.
        FSharpSet<string> incoming =
            SetModule.OfArray(Array.ConvertAll(analysis.edges,
                delegate(AuthoringEdge edge) { return edge.target; }));
        string sys = readString(request, "systemId", "");
        string flow = readString(request, "flowId", "");
        // Automatic entry candidates are works inside the selected active system and flow that
        // have no incoming edge.
        AuthoringWork[] array = ArrayModule.Filter(new UnlinkedWorkFilter(analysis, incoming, sys, flow), analysis.works);
        string requested = readString(request, "entryWorkId", "");
        FSharpOption<AuthoringWork> optionVar;
        // An explicit entryWorkId skips the no-incoming-edge rule, but the work must still exist
        // and pass the same selection filter.
        if (!string.Equals(requested, ""))
        {
            optionVar = ArrayModule.TryFind(new RequestedWorkFilter(analysis, sys, flow, requested), analysis.works);
        }
        else
        {
            // Only a single candidate is taken on its own. Zero or several, such as two
            // unconnected starting works, leave no entry and the client must choose one.
            optionVar = (array.Length == 1) ? FSharpOption<AuthoringWork>.Some(array[0]) : null;
        }

        // The matcher depends only on analysis; it is used by BuildRunResult to tie authoring
        // works to IR works.
        FSharpFunc<AuthoringWork, FSharpFunc<IrWork, bool>> matchesWork = new WorkMatcher(analysis);
        if (optionVar == null)
        {
            // The message depends on whether an entry was requested: with none, the user is asked
            // to choose; with one, it lies outside the active system and flow.
            string message = string.Equals(requested, "")
                ? "시작할 동작을 하나 선택해 주세요."
                : "선택한 시작 동작이 현재 Active system과 flow 범위에 없습니다.";
            return new { message, analyzedSourceHash = analysis.sourceHash, status = "unsupported" };
        }

        return BuildRunResult(analysis, period, count, ir, optionVar, matchesWork, null);
    }

    public static object simulate(string source, JsonElement request)
    {
        // Checks run in a fixed order: error diagnostics, then features the runner cannot
        // simulate, then an empty work list. The first failure returns. Every answer carries
        // analysis.sourceHash, so the client can tie it to the text that was analyzed.
        AuthoringResult analysis = AuthoringEngine.analyze(source);
        bool exists = Array.Exists(analysis.diagnostics,
            delegate(AuthoringDiagnostic diagnostic) { return string.Equals(diagnostic.severity, "error"); });
        if (exists)
        {
            return new { message = "먼저 흐름의 오류를 해결해 주세요.", analyzedSourceHash = analysis.sourceHash, status = "unsupported" };
        }

        if (analysis.simulationUnsupported.Length > 0)
        {
            return new
            {
                message = "현재 실행기는 이 모델을 정확하게 시험할 수 없습니다: " + string.Join(", ", analysis.simulationUnsupported),
                analyzedSourceHash = analysis.sourceHash,
                status = "unsupported"
            };
        }

        if (analysis.works.Length == 0)
        {
            return new { message = "실행할 동작이 없습니다.", analyzedSourceHash = analysis.sourceHash, status = "unsupported" };
        }

        // Only a model with no errors, no unsupported features and at least one work reaches the
        // scan run.
        return RunSimulation(source, request, analysis, null);
    }

    internal static void CopyBundledAssets(string baseDir, string assetDir, string sidecarSrcDir, string sha12, string targetRoot,
        string stampFile, Unit unitVar)
    {
        // Copies docs and examples through copyAssets with checked paths, then the extra asset
        // folders, sidecar sources and fixtures, and writes the stamp last.
        Directory.CreateDirectory(targetRoot);
        copyAssets(assetDir, targetRoot);
        // Walks the F# list "grammar" then "contracts". The empty list has a null TailOrNull, so
        // the loop stops after the last element. Only top-level files are copied, not subfolders.
        for (FSharpList<string> candidateAssetKinds =
                 FSharpList<string>.Cons("grammar",
                     FSharpList<string>.Cons("contracts", FSharpList<string>.Empty));
             candidateAssetKinds.TailOrNull != null;
             candidateAssetKinds = candidateAssetKinds.TailOrNull)
        {
            string kind = candidateAssetKinds.HeadOrDefault;
            string sourceDir = Path.Combine(assetDir, kind);
            if (Directory.Exists(sourceDir))
            {
                string target = Path.Combine(targetRoot, kind);
                Directory.CreateDirectory(target);
                string[] array = Directory.GetFiles(sourceDir);
                for (int i = 0; i < array.Length; i++)
                {
                    string file = array[i];
                    // Overwriting replaces stale files left from an earlier copy into the same
                    // root.
                    File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
                }
            }
        }

        if (Directory.Exists(sidecarSrcDir))
        {
            string target2 = Path.Combine(targetRoot, "src", "Melronor.Evdaza");
            Directory.CreateDirectory(target2);
            string[] array2 = Directory.GetFiles(sidecarSrcDir);
            for (int j = 0; j < array2.Length; j++)
            {
                string file2 = array2[j];
                string extension = Path.GetExtension(file2);
                // Only .py and .fsx files are copied, the same filter ar applies, so the hash
                // naming the root covers exactly these sidecar files.
                if (extension.Equals(".py", StringComparison.OrdinalIgnoreCase)
                    || extension.Equals(".fsx", StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(file2, Path.Combine(target2, Path.GetFileName(file2)), true);
                }
            }
        }

        // Both fixture folders are tried in order: baseDir/fixtures, then baseDir/../fixtures. A
        // .ds2 file with the same name in the second overwrites the first.
        for (FSharpList<string> candidateFixtureDirs =
                 FSharpList<string>.Cons(Path.Combine(baseDir, "fixtures"),
                     FSharpList<string>.Cons(Path.GetFullPath(Path.Combine(baseDir, "..", "fixtures")),
                         FSharpList<string>.Empty));
             candidateFixtureDirs.TailOrNull != null;
             candidateFixtureDirs = candidateFixtureDirs.TailOrNull)
        {
            string fixtureDir = candidateFixtureDirs.HeadOrDefault;
            if (Directory.Exists(fixtureDir))
            {
                string target3 = Path.Combine(targetRoot, "fixtures");
                Directory.CreateDirectory(target3);
                string[] array3 = Directory.GetFiles(fixtureDir, "*.ds2");
                for (int k = 0; k < array3.Length; k++)
                {
                    string file3 = array3[k];
                    File.Copy(file3, Path.Combine(target3, Path.GetFileName(file3)), true);
                }
            }
        }

        // Written last, without a byte-order mark. A fresh root gets its stamp only after every
        // copy above succeeded, so an interrupted first copy fails the upToDate check and is
        // redone at the next start.
        File.WriteAllText(stampFile, sha12, new UTF8Encoding(false));
    }

    internal static FSharpOption<string> TryMaterializeBundledMcpRoot(string baseDir, string assetDir, string manifestPath, Unit unitVar)
    {
        // Prefers the packaged evdaza-sidecar folder; otherwise it looks for the sidecar sources
        // under src/Melronor.Evdaza.
        string packagedSidecar = Path.Combine(assetDir, "evdaza-sidecar");
        string sidecarSrcDir = Directory.Exists(packagedSidecar)
            ? packagedSidecar
            : Path.Combine(assetDir, "src", "Melronor.Evdaza");
        // The root folder is named by this hash, so a changed manifest or sidecar source leads to
        // a new folder rather than rewriting the old one.
        string sha12 = ar(assetDir, manifestPath, sidecarSrcDir, null);
        string stateRoot;
        // State root order: LocalApplicationData, then XDG_DATA_HOME, then ~/.local/share under
        // the user profile.
        string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        if (!string.IsNullOrWhiteSpace(localAppData))
        {
            stateRoot = localAppData;
        }
        else
        {
            string xdgData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            stateRoot = !string.IsNullOrWhiteSpace(xdgData)
                ? xdgData
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
        }

        string root = Path.Combine(stateRoot, "ValleZo", "MELRONOR", "mcp-assets-" + sha12);
        string stampFile = Path.Combine(root, ".materialized.sha256");
        // The migration file and the sidecar service file count toward freshness only when the
        // source assets contain them.
        bool designMigrationAvailable = File.Exists(
            Path.Combine(assetDir, "contracts", "evdaza-recovery.design.sql"));
        bool packagedSidecarReady =
            Directory.Exists(sidecarSrcDir)
            && File.Exists(Path.Combine(sidecarSrcDir, "melronor_evdaza_service.py"));
        // All checks must hold: the stamp exists, docs and examples exist, any optional file
        // present in the source was copied, and the stamp text, trimmed and compared ignoring
        // case, equals sha12. The stamp is read last, so it is never opened when an earlier check
        // already failed.
        bool upToDate = File.Exists(stampFile)
                        && Directory.Exists(Path.Combine(root, "docs"))
                        && Directory.Exists(Path.Combine(root, "examples"))
                        && (!designMigrationAvailable
                            || File.Exists(Path.Combine(root, "contracts", "evdaza-recovery.design.sql")))
                        && (!packagedSidecarReady
                            || File.Exists(Path.Combine(root, "src", "Melronor.Evdaza", "melronor_evdaza_service.py")))
                        && string.Equals(File.ReadAllText(stampFile).Trim(), sha12,
                            StringComparison.OrdinalIgnoreCase);
        if (!upToDate)
        {
            CopyBundledAssets(baseDir, assetDir, sidecarSrcDir, sha12, root, stampFile, null);
        }

        // Always returns Some; failures surface as exceptions from the copy or the hash.
        return FSharpOption<string>.Some(root);
    }

    /// <summary>
    /// The content hash of a bundled asset set: SHA-256 over the manifest and the sidecar sources
    /// that are copied (.py and .fsx, by ordinal file name), as the first 12 lower-case hex digits.
    /// </summary>
    internal static string ar(string assetDir, string manifestPath, string sidecarSrcDir, Unit unitVar)
    {
        // Disposed at the end of the using block; the digest is read before that happens.
        using (System.Security.Cryptography.IncrementalHash hash =
               System.Security.Cryptography.IncrementalHash.CreateHash(System.Security.Cryptography.HashAlgorithmName.SHA256))
        {
            // The manifest bytes go in first, so any manifest change alters the hash even when
            // there is no sidecar folder.
            hash.AppendData(File.ReadAllBytes(manifestPath));
            if (Directory.Exists(sidecarSrcDir))
            {
                string[] files = Array.FindAll(Directory.GetFiles(sidecarSrcDir),
                    delegate(string file)
                    {
                        string extension = Path.GetExtension(file);
                        return extension.Equals(".py", StringComparison.OrdinalIgnoreCase)
                               || extension.Equals(".fsx", StringComparison.OrdinalIgnoreCase);
                    });
                // Ordinal sorting fixes the order regardless of directory listing order or
                // culture.
                Array.Sort(files, StringComparer.Ordinal);
                for (int i = 0; i < files.Length; i++)
                {
                    // The file name and a newline precede each file's bytes, so renaming a file or
                    // moving content between files also changes the hash.
                    hash.AppendData(Encoding.UTF8.GetBytes(Path.GetFileName(files[i]) + "\n"));
                    hash.AppendData(File.ReadAllBytes(files[i]));
                }
            }

            // ToHexString produces upper-case digits, which are lowered; the first 12 hex digits
            // keep 48 bits of the digest.
            return Convert.ToHexString(hash.GetHashAndReset()).ToLowerInvariant().Substring(0, 12);
        }
    }

    /// <summary>
    /// Copies the "docs" and "examples" trees of a root to the target root. Each file's path is
    /// bound to the target through ResolveAssetPath, so no file lands outside it.
    /// </summary>
    internal static void copyAssets(string sourceRoot, string targetRoot)
    {
        // Walks "docs" then "examples"; a missing folder is skipped.
        for (FSharpList<string> kinds = FSharpList<string>.Cons("docs", FSharpList<string>.Cons("examples", FSharpList<string>.Empty));
             kinds.TailOrNull != null;
             kinds = kinds.TailOrNull)
        {
            string sourceDir = Path.Combine(sourceRoot, kinds.HeadOrDefault);
            if (Directory.Exists(sourceDir))
            {
                // Every file in every subfolder is included.
                string[] files = Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; i++)
                {
                    // Taken relative to sourceRoot, so the path starts with "docs/" or
                    // "examples/", and separators become '/' because ResolveAssetPath splits on
                    // '/'. A file name holding ':' or '\' makes it throw, which stops the whole
                    // copy.
                    string relative = Path.GetRelativePath(sourceRoot, files[i]).Replace(Path.DirectorySeparatorChar, '/');
                    string target = ResolveAssetPath(targetRoot, relative);
                    // Creates any nested folder before the copy.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(files[i], target, true);
                }
            }
        }
    }

    internal static bool ListContains<T>(string r, T e, FSharpList<string> xs1)
    {
        // Walks the F# list until the empty list, whose TailOrNull is null, comparing r ordinally
        // and case-sensitively with each element.
        for (FSharpList<string> xs = xs1; xs.TailOrNull != null; xs = xs.TailOrNull)
        {
            if (string.Equals(r, xs.HeadOrDefault))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Main forwards to main.
    /// </summary>
    public static int Main(string[] argv) => main(argv);

    /// <summary>
    /// The authoring loop: one JSON request per line on standard input ({"id", "method", "source",
    /// ...}), one JSON answer per line on standard output ({"id", "result"} or {"id", "error"}).
    /// While a request runs, stray output goes to standard error. At end of input the probe
    /// workspace is removed.
    /// </summary>
    internal static int runAuthoringStdio()
    {
        // Captured before any request redirects Console.Out, so answers always go to the real
        // standard output.
        TextWriter protocol = Console.Out;
        try
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                // Blank lines get no answer at all.
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                // id stays null when the line is not valid JSON or has no "id", so such error
                // answers carry a null id.
                object id = null;
                object answer;
                try
                {
                    using (JsonDocument document = JsonDocument.Parse(line))
                    {
                        // Cloned because answer is serialized after the using block disposes the
                        // document; the clone keeps request and id valid.
                        JsonElement request = document.RootElement.Clone();
                        JsonElement idValue;
                        if (request.TryGetProperty("id", out idValue))
                        {
                            // Kept as a JsonElement, so the id is echoed with its original JSON
                            // type, such as a number or a string.
                            id = idValue;
                        }

                        string method = readString(request, "method", "");
                        string source = readString(request, "source", "");
                        object result;
                        if (string.Equals(method, "simulate"))
                        {
                            // simulate runs under the same redirect as a probe.
                            result = withDiagnosticOutput<object>(FuncConvert.FromFunc<Unit, object>(delegate(Unit _) { return simulate(source, request); }));
                        }
                        else if (string.Equals(method, "probe"))
                        {
                            result = officialProbe(source, request);
                        }
                        else
                        {
                            // An unknown method becomes an error answer through the catch below;
                            // the loop goes on.
                            throw new InvalidOperationException("Unknown method: " + method);
                        }

                        answer = new { id, result };
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a JSON parse failure, becomes an error answer with
                    // its message, and the loop reads the next line.
                    answer = new { id, error = ex.Message };
                }

                // One line per answer, flushed at once so a reader waiting on the pipe sees it
                // without delay.
                protocol.WriteLine(JsonSerializer.Serialize(answer, options));
                protocol.Flush();
            }
        }
        finally
        {
            // Runs when input ends and also when reading or writing throws, so the probe workspace
            // is removed either way.
            cleanupProbe();
        }

        return 0;
    }

    [EntryPoint]
    public static int main(string[] argv)
    {
        // Resets the shared revision counter before any dispatch.
        AppServices.Revision = 0;
        // Arguments that send control to the host program.
        FSharpList<string> hostSwitches =
            FSharpList<string>.Cons("--stdio", FSharpList<string>.Cons("--mcp", FSharpList<string>.Cons("--transport",
                FSharpList<string>.Cons("--serve", FSharpList<string>.Cons("--local-agent",
                    FSharpList<string>.Cons("--self-test", FSharpList<string>.Empty))))));
        // Any host switch, or "--transport=...", hands control to the host program after the
        // bundled assets are set up. With no argument the authoring stdio loop runs; any other
        // argument (--help, or one the host rejects) goes to the host's own parser.
        bool found = Array.Exists(argv,
            delegate(string a)
            {
                // Matching against the list is exact and case-sensitive; only the "--transport="
                // prefix ignores case. For example "--MCP" does not count as a switch, so no
                // assets are set up, but it still reaches the host parser because argv is not
                // empty.
                return ListContains(a, a, hostSwitches)
                       || a.StartsWith("--transport=", StringComparison.OrdinalIgnoreCase);
            });
        if (found)
        {
            // An explicit MELRONOR_ROOT is kept as it is. Bundled assets are unpacked only when it is
            // unset.
            if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("MELRONOR_ROOT")))
            {
                // Assets are looked for next to the running assembly.
                string baseDir = AppContext.BaseDirectory;
                string assetDir = Path.Combine(baseDir, "assets");
                string manifestPath = Path.Combine(assetDir, "asset-manifest.json");
                // Only a packaged build carries the asset manifest; without it there is nothing to unpack.
                FSharpOption<string> local = File.Exists(manifestPath)
                    ? TryMaterializeBundledMcpRoot(baseDir, assetDir, manifestPath, null)
                    : null;
                if (local != null)
                {
                    Environment.SetEnvironmentVariable("MELRONOR_ROOT", local.Value);
                }
            }

            // The workspace variable is set only when it is unset and a packaged manifest exists.
            // The data root here is LocalApplicationData, else ~/.local/share; there is no
            // XDG_DATA_HOME step as in TryMaterializeBundledMcpRoot.
            if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("MELRONOR_WORKSPACE_DIR"))
                && File.Exists(Path.Combine(AppContext.BaseDirectory, "assets", "asset-manifest.json")))
            {
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string dataRoot = !string.IsNullOrWhiteSpace(localAppData)
                    ? localAppData
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
                string workspace = Path.Combine(dataRoot, "ValleZo", "MELRONOR", "workspace");
                Directory.CreateDirectory(workspace);
                // Set on the process environment, so later reads in this process see it.
                Environment.SetEnvironmentVariable("MELRONOR_WORKSPACE_DIR", workspace);
            }

            return Melronor.Host.HostProgram.main(argv);
        }

        // With no arguments the stdio loop runs; any other argument goes to the host's own parser.
        return argv.Length == 0 ? runAuthoringStdio() : Melronor.Host.HostProgram.main(argv);
    }

    /// <summary>
    /// Closure that builds a StudioDemoService rooted at the assembly's base directory. Instance is
    /// the single shared copy.
    /// </summary>
    internal sealed class StudioDemoFactory : FSharpFunc<Unit, StudioDemoService>
    {
        internal StudioDemoFactory()
        {
        }

        public override StudioDemoService Invoke(Unit unitVar) =>
            new StudioDemoService(AppContext.BaseDirectory);

        internal static readonly StudioDemoFactory Instance = new StudioDemoFactory();
    }

    internal sealed class AasRepositoryFactory : FSharpFunc<Unit, TriPlaneAasRepository>
    {
        internal AasRepositoryFactory()
        {
        }

        /// <summary>
        /// A non-blank MELRONOR_AAS_REPO_DIR is used, trimmed. Otherwise the path is built under the
        /// user profile, or under the temp directory when no profile exists.
        /// </summary>
        public override TriPlaneAasRepository Invoke(Unit unitVar)
        {
            string repositoryDirectory;
            string repositoryOverride = Environment.GetEnvironmentVariable("MELRONOR_AAS_REPO_DIR");
            if (!string.IsNullOrWhiteSpace(repositoryOverride))
            {
                repositoryDirectory = repositoryOverride.Trim();
            }
            else
            {
                string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string home = string.IsNullOrWhiteSpace(userProfile)
                    ? Path.GetTempPath()
                    : userProfile;
                repositoryDirectory = Path.Combine(home, ".melronor", "aas-repository");
            }

            // The chosen directory is always passed as Some.
            return new TriPlaneAasRepository(FSharpOption<string>.Some(repositoryDirectory));
        }

        internal static readonly AasRepositoryFactory Instance = new AasRepositoryFactory();
    }

    internal sealed class DocsRootFilter : FSharpFunc<string, bool>
    {
        internal DocsRootFilter()
        {
        }

        /// <summary>
        /// A blank root is rejected before Path.Combine, so an empty assetRoot in the request is
        /// skipped rather than resolving against the current directory.
        /// </summary>
        public override bool Invoke(string root) =>
            !string.IsNullOrWhiteSpace(root)
            && Directory.Exists(Path.Combine(root, "docs"));

        internal static readonly DocsRootFilter Instance = new DocsRootFilter();
    }

    /// <summary>
    /// Deferred probe call that captures the source and the request.
    /// </summary>
    internal sealed class OfficialProbeFunc : FSharpFunc<Unit, object>
    {
        public string source;

        public JsonElement request;

        internal OfficialProbeFunc(string source, JsonElement request)
        {
            this.source = source;
            this.request = request;
        }

        public override object Invoke(Unit unitVar0)
        {
            HostStateModule.HostState state;
            // The cached state is reused, so only the first probe creates a workspace and copies
            // assets.
            FSharpOption<HostStateModule.HostState> optionVar = probeState;
            if (optionVar != null)
            {
                state = optionVar.Value;
            }
            else
            {
                string assetRoot = readString(request, "assetRoot", "");
                // First root with a docs folder, tried in order: the request's assetRoot,
                // base/assets, the current directory, base, and base's parent.
                FSharpOption<string> optionVar9 =
                    ListModule.TryFind(DocsRootFilter.Instance,
                        FSharpList<string>.Cons(assetRoot,
                            FSharpList<string>.Cons(Path.Combine(AppContext.BaseDirectory, "assets"),
                                FSharpList<string>.Cons(Directory.GetCurrentDirectory(),
                                    FSharpList<string>.Cons(AppContext.BaseDirectory,
                                        FSharpList<string>.Cons(Path.GetFullPath(
                                                Path.Combine(AppContext.BaseDirectory, "..")),
                                            FSharpList<string>.Empty))))));
                // A fresh folder under the temp directory, named with a GUID in "N" form (32 hex
                // digits), so concurrent processes do not collide.
                string workspace = Path.Combine(Path.GetTempPath(),
                    "melronor-authoring-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(workspace);
                // Recorded before copying, so cleanupProbe still removes the folder if copyAssets
                // throws.
                probeWorkspace = FSharpOption<string>.Some(workspace);
                // When no candidate root has docs, the workspace stays empty.
                if (optionVar9 != null)
                {
                    copyAssets(optionVar9.Value, workspace);
                }

                HostStateModule.HostState created = new HostStateModule.HostState(workspace, (FSharpOption<string>)null);
                probeState = FSharpOption<HostStateModule.HostState>.Some(created);
                state = created;
            }

            JsonObject arguments = new JsonObject();
            // includeGuide defaults to false but is overridden in the loop below when the request
            // carries it.
            arguments["source"] = JsonValue.Create(source);
            arguments["includeGuide"] = JsonValue.Create(false);
            for (FSharpList<string> relevant =
                     FSharpList<string>.Cons("includeGuide",
                         FSharpList<string>.Cons("guideLanguage", FSharpList<string>.Cons("languageVersion",
                             FSharpList<string>.Cons("goal", FSharpList<string>.Empty))));
                 relevant.TailOrNull != null;
                 relevant = relevant.TailOrNull)
            {
                string key = relevant.HeadOrDefault;
                JsonElement value;
                if (request.TryGetProperty(key, out value))
                {
                    // The raw JSON text is reparsed, so the value keeps its JSON type (boolean,
                    // string or object) rather than being read as text.
                    arguments[key] = JsonNode.Parse(value.GetRawText(), null, default(JsonDocumentOptions));
                }
            }

            // Set after the loop, and "runVerify" is not in the copied list, so the request cannot
            // turn verification off.
            arguments["runVerify"] = JsonValue.Create(true);

            // A JSON-RPC 2.0 tools/call message with fixed id 1, naming the probe tool and
            // carrying the arguments built above.
            JsonObject message = new JsonObject();
            message["jsonrpc"] = JsonValue.Create("2.0");
            message["id"] = JsonValue.Create(1);
            message["method"] = JsonValue.Create("tools/call");
            JsonObject call = new JsonObject();
            call["name"] = JsonValue.Create("melronor.ai.probe");
            call["arguments"] = arguments;
            message["params"] = call;

            // Handled in process by the host state; no transport is involved.
            JsonObject response = state.HandleMcpJsonRpc(message, "localstdio", false);
            if (response.ContainsKey("error"))
            {
                // The whole error object, as JSON text, becomes the exception message, which
                // runAuthoringStdio returns as the error answer.
                string diagnostic = response["error"].ToJsonString(null);
                throw new InvalidOperationException(diagnostic);
            }

            JsonArray content = response["result"]["content"].AsArray();
            // An empty content array, or a first item without "text", is reported as no result.
            if (content.Count == 0 || content[0]["text"] == null)
            {
                throw new InvalidOperationException("Official probe returned no result");
            }

            string payload = content[0]["text"].GetValue<string>();
            // The first content item's text is itself JSON; it is parsed and returned as the
            // result node.
            return JsonNode.Parse(payload, null, default(JsonDocumentOptions));
        }
    }

    /// <summary>
    /// Keeps works in the selected active system and flow that are the target of no edge;
    /// RunSimulation uses them as automatic entry candidates.
    /// </summary>
    internal sealed class UnlinkedWorkFilter : FSharpFunc<AuthoringWork, bool>
    {
        public AuthoringResult analysis;

        public FSharpSet<string> incoming;

        public string selectedSystem;

        public string selectedFlow;

        internal UnlinkedWorkFilter(AuthoringResult analysis, FSharpSet<string> incoming, string selectedSystem, string selectedFlow)
        {
            this.analysis = analysis;
            this.incoming = incoming;
            this.selectedSystem = selectedSystem;
            this.selectedFlow = selectedFlow;
        }

        public override bool Invoke(AuthoringWork w) =>
            MatchesSelection(analysis, selectedSystem, selectedFlow, w)
            && !SetModule.Contains(w.id, incoming);
    }

    /// <summary>
    /// Accepts only the work whose id equals the requested id and that also passes the selection
    /// filter.
    /// </summary>
    internal sealed class RequestedWorkFilter : FSharpFunc<AuthoringWork, bool>
    {
        public AuthoringResult analysis;

        public string selectedSystem;

        public string selectedFlow;

        public string requested;

        internal RequestedWorkFilter(AuthoringResult analysis, string selectedSystem, string selectedFlow, string requested)
        {
            this.analysis = analysis;
            this.selectedSystem = selectedSystem;
            this.selectedFlow = selectedFlow;
            this.requested = requested;
        }

        public override bool Invoke(AuthoringWork w) =>
            string.Equals(w.id, requested) && MatchesSelection(analysis, selectedSystem, selectedFlow, w);
    }

    /// <summary>
    /// Two-argument closure form, so Invoke(a) in BuildRunResult yields a one-argument matcher over
    /// IR works.
    /// </summary>
    internal sealed class WorkMatcher : OptimizedClosures.FSharpFunc<AuthoringWork, IrWork, bool>
    {
        public AuthoringResult analysis;

        internal WorkMatcher(AuthoringResult analysis)
        {
            this.analysis = analysis;
        }

        public override bool Invoke(AuthoringWork a, IrWork w) =>
            MatchesIrWork(analysis, a, w);
    }

    /// <summary>
    /// Fixes one IR work and tests authoring works against it; used with ArrayModule.TryFind.
    /// </summary>
    internal sealed class IrWorkFilter : FSharpFunc<AuthoringWork, bool>
    {
        public AuthoringResult analysis;

        public IrWork w;

        internal IrWorkFilter(AuthoringResult analysis, IrWork w)
        {
            this.analysis = analysis;
            this.w = w;
        }

        public override bool Invoke(AuthoringWork a) =>
            MatchesIrWork(analysis, a, w);
    }

    internal sealed class IrWorkToTupleMapper : FSharpFunc<IrWork, Tuple<string, FSharpOption<AuthoringWork>>>
    {
        public AuthoringResult analysis;

        internal IrWorkToTupleMapper(AuthoringResult analysis)
        {
            this.analysis = analysis;
        }

        /// <summary>
        /// Pairs an IR work's Id with the first authoring work that matches it, or None when there
        /// is none.
        /// </summary>
        public override Tuple<string, FSharpOption<AuthoringWork>> Invoke(IrWork w) =>
            new Tuple<string, FSharpOption<AuthoringWork>>(w.Id,
                ArrayModule.TryFind(new IrWorkFilter(analysis, w), analysis.works));
    }

    internal sealed class TupleIdSelector : FSharpFunc<Tuple<string, FSharpOption<AuthoringWork>>, string>
    {
        internal TupleIdSelector()
        {
        }

        /// <summary>
        /// Projects the IR id, so Distinct over these values detects duplicate IR ids.
        /// </summary>
        public override string Invoke(Tuple<string, FSharpOption<AuthoringWork>> tupledArg) =>
            tupledArg.Item1;

        internal static readonly TupleIdSelector Instance = new TupleIdSelector();
    }

    internal sealed class UnmatchedWorkTupleFilter : FSharpFunc<Tuple<string, FSharpOption<AuthoringWork>>, bool>
    {
        internal UnmatchedWorkTupleFilter()
        {
        }

        /// <summary>
        /// True for an IR work with no matching authoring work; any such pair makes BuildRunResult
        /// return unsupported.
        /// </summary>
        public override bool Invoke(Tuple<string, FSharpOption<AuthoringWork>> tupledArg)
        {
            FSharpOption<AuthoringWork> entry = tupledArg.Item2;
            return entry == null;
        }

        internal static readonly UnmatchedWorkTupleFilter Instance = new UnmatchedWorkTupleFilter();
    }

    internal sealed class TupleToIdPairMapper : FSharpFunc<Tuple<string, FSharpOption<AuthoringWork>>, Tuple<string, string>>
    {
        internal TupleToIdPairMapper()
        {
        }

        /// <summary>
        /// entry.Value throws on None, so this is only mapped after UnmatchedWorkTupleFilter found
        /// no None.
        /// </summary>
        public override Tuple<string, string> Invoke(Tuple<string, FSharpOption<AuthoringWork>> tupledArg)
        {
            string stateVar = tupledArg.Item1;
            FSharpOption<AuthoringWork> entry = tupledArg.Item2;
            return new Tuple<string, string>(stateVar, entry.Value.id);
        }

        internal static readonly TupleToIdPairMapper Instance = new TupleToIdPairMapper();
    }

    /// <summary>
    /// Turns one scan snapshot into an object of scan number, time and the per-work phases under
    /// authoring ids.
    /// </summary>
    internal sealed class ScanSnapshotMapper : FSharpFunc<ScanSnapshot, object>
    {
        public FSharpMap<string, string> idMap;

        internal ScanSnapshotMapper(FSharpMap<string, string> idMap)
        {
            this.idMap = idMap;
        }

        public override object Invoke(ScanSnapshot snapshot)
        {
            int scan = snapshot.Scan;
            int timeMs = snapshot.TimeMs;
            // An F# Map enumerates by key order, so the state array is sorted by IR path.
            Tuple<string, string>[] array = MapModule.ToArray<string, string>(snapshot.Phases);
            object[] array0 = new object[array.Length];
            for (int index = 0; index < array0.Length; index++)
            {
                Tuple<string, string> pair = array[index];
                string path = pair.Item1;
                // idMap[path] throws KeyNotFoundException if a phase path is absent from idMap.
                array0[index] = new
                {
                    phase = pair.Item2,
                    work = idMap[path]
                };
            }

            return new { state = array0, scan, timeMs };
        }
    }

    /// <summary>
    /// Closure that projects a path to its file name.
    /// </summary>
    internal sealed class FileNameSelector : FSharpFunc<string, string>
    {
        internal FileNameSelector()
        {
        }

        public override string Invoke(string path) =>
            Path.GetFileName(path);

        internal static readonly FileNameSelector Instance = new FileNameSelector();
    }

    internal sealed class SilsRootFilter : FSharpFunc<string, bool>
    {
        internal SilsRootFilter()
        {
        }

        /// <summary>
        /// Accepts a non-blank root that holds either samples/sils or docs.
        /// </summary>
        public override bool Invoke(string r) =>
            !string.IsNullOrWhiteSpace(r)
            && (Directory.Exists(Path.Combine(r, "samples", "sils"))
                || Directory.Exists(Path.Combine(r, "docs")));

        internal static readonly SilsRootFilter Instance = new SilsRootFilter();
    }
}
