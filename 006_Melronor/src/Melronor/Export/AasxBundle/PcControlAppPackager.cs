/*
 * Builds the bytes of a zip package for a PC control app from a request, a folder of host runtime
 * binaries and a resolver that maps studio UI relative paths to disk files. buildPackage first
 * settles the project text, using a bundled fallback sample or a built-in minimal project when the
 * request's text is blank. It then tries to compile that text into a sealed core plan and writes
 * the app config, the launcher, stop and README texts, the sample and plan copies, the resolved UI
 * assets, the assets reached by following static references, and the host binaries. All these go
 * into one entry list guarded by one ordinal set of archive paths, so the first entry for a path
 * wins and the order of the add calls sets which source is kept. The finished list is handed to
 * DeterministicArchiveWriter.buildOrFail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using DskitJson = System.Text.Json.JsonSerializer;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Runtime;
using ExportSettings;
using static Melronor.Core.CoreEngine;
using static Melronor.ArtifactScan.XilsReceiptContract;

namespace Melronor.Export.AasxBundle
{
    /// <summary>
    /// PC 전용 제어 App 패키지 <c>ds-pc-control-app.zip</c>.
    /// </summary>
    public static partial class PcControlAppPackager
    {
        /// <summary>
        /// Immutable five-field request record. Equality is ordinal and field by field. Ordering is
        /// lexicographic over the fields in declaration order, through CompareRequests and
        /// CompareRequestsDirect.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class PcControlAppRequest : System.IEquatable<PcControlAppRequest>, IStructuralEquatable, IComparable<PcControlAppRequest>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The backing fields are read directly by the equality, hashing and comparison
            /// members. The public properties only expose them.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string sourceText;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string projectName;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string primaryEndpoint;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int scanPeriodMs;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string mode;

            public string SourceText => sourceText;
            public string ProjectName => projectName;
            public string PrimaryEndpoint => primaryEndpoint;
            public int ScanPeriodMs => scanPeriodMs;
            public string Mode => mode;

            /// <summary>
            /// Stores the values as given. Nothing is validated here; a scan period below 1 is
            /// clamped only later, inside tryCompileSealedCorePlan.
            /// </summary>
            public PcControlAppRequest(string sourceText, string projectName, string primaryEndpoint, int scanPeriodMs, string mode)
            {
                this.sourceText = sourceText;
                this.projectName = projectName;
                this.primaryEndpoint = primaryEndpoint;
                this.scanPeriodMs = scanPeriodMs;
                this.mode = mode;
            }

            /// <summary>
            /// Uses the F# "%+A" structured format, which prints the record with its field names
            /// and values.
            /// </summary>
            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PcControlAppRequest, string>>(new PrintfFormat<FSharpFunc<PcControlAppRequest, string>, Unit, string, string, PcControlAppRequest>("%+A")).Invoke(this);
            /// <summary>
            /// Both arguments are null-checked, and a null argument sorts before a non-null
            /// receiver (returns 1). Otherwise the result comes from CompareRequests.
            /// </summary>
            public int CompareTo(PcControlAppRequest obj) =>
                this == null ? (obj == null ? 0 : -1) :
                (obj == null ? 1 : PcControlAppPackager.CompareRequests(this, obj, null));
            /// <summary>
            /// The cast throws InvalidCastException for an object of another type. A null argument
            /// casts to null and falls into the null branch of the typed overload.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((PcControlAppRequest)obj);
            /// <summary>
            /// The comparer argument is not passed on. The comparison is always the fixed ordinal
            /// field order of CompareRequestsDirect.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var that = (PcControlAppRequest)obj;
                return this == null ? (that == null ? 0 : -1) :
                    (that == null ? 1 : PcControlAppPackager.CompareRequestsDirect(this, that, null));
            }

            /// <summary>
            /// Mixes the five fields, from mode back to sourceText, into one running value with
            /// shifts and a constant. A null string counts as 0, so two requests that are equal
            /// under Equals always give the same hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hashes = 0;
                    hashes = -1640531527 + ((mode?.GetHashCode() ?? 0) + ((hashes << 6) + (hashes >> 2)));
                    hashes = -1640531527 + (scanPeriodMs + ((hashes << 6) + (hashes >> 2)));
                    hashes = -1640531527 + ((primaryEndpoint?.GetHashCode() ?? 0) + ((hashes << 6) + (hashes >> 2)));
                    hashes = -1640531527 + ((projectName?.GetHashCode() ?? 0) + ((hashes << 6) + (hashes >> 2)));
                    hashes = -1640531527 + ((sourceText?.GetHashCode() ?? 0) + ((hashes << 6) + (hashes >> 2)));
                    return hashes;
                }
                return 0;
            }
            /// <summary>
            /// The parameterless hash delegates to the comparer overload, so both hash methods
            /// agree.
            /// </summary>
            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Strings are compared with string.Equals, which is ordinal and case-sensitive, so
            /// "App" and "app" make the requests unequal.
            /// </summary>
            public bool Equals(PcControlAppRequest obj, IEqualityComparer comp) =>
                this == null ? !(obj != null) :
                (obj != null && string.Equals(sourceText, obj.sourceText) && string.Equals(projectName, obj.projectName) && string.Equals(primaryEndpoint, obj.primaryEndpoint) && scanPeriodMs == obj.scanPeriodMs && string.Equals(mode, obj.mode));
            public bool Equals(object obj, IEqualityComparer comp) => this.Equals(obj as PcControlAppRequest, comp);
            public bool Equals(PcControlAppRequest obj) =>
                this == null ? !(obj != null) :
                (obj != null && string.Equals(sourceText, obj.sourceText) && string.Equals(projectName, obj.projectName) && string.Equals(primaryEndpoint, obj.primaryEndpoint) && scanPeriodMs == obj.scanPeriodMs && string.Equals(mode, obj.mode));
            /// <summary>
            /// Any non-request object becomes null through the as cast, and Equals then returns
            /// false for it.
            /// </summary>
            public override sealed bool Equals(object obj) => this.Equals(obj as PcControlAppRequest);
        }

        /// <summary>
        /// Compares sourceText, projectName, primaryEndpoint, scanPeriodMs and mode in that order
        /// and returns the first non-zero result. Strings use CompareOrdinal, so "B" sorts before
        /// "a".
        /// </summary>
        internal static int CompareRequests(PcControlAppRequest @this, PcControlAppRequest obj, Unit unitVar)
        {
            int c;
            c = string.CompareOrdinal(@this.sourceText, obj.sourceText);
            if (c < 0) return c;
            if (c > 0) return c;
            c = string.CompareOrdinal(@this.projectName, obj.projectName);
            if (c < 0) return c;
            if (c > 0) return c;
            c = string.CompareOrdinal(@this.primaryEndpoint, obj.primaryEndpoint);
            if (c < 0) return c;
            if (c > 0) return c;
            // The scan period is compared as (greater) minus (less), which gives -1, 0 or 1. Plain
            // subtraction could overflow, for example int.MinValue minus 1. With 10 against 20 the
            // result is 0 - 1 = -1.
            int tc = @this.scanPeriodMs;
            int oc = obj.scanPeriodMs;
            c = (tc > oc ? 1 : 0) - (tc < oc ? 1 : 0);
            if (c < 0) return c;
            if (c > 0) return c;
            return string.CompareOrdinal(@this.mode, obj.mode);
        }
        /// <summary>
        /// Same field order and rules as CompareRequests. This one serves the IStructuralComparable
        /// overload.
        /// </summary>
        internal static int CompareRequestsDirect(PcControlAppRequest @this, PcControlAppRequest objTemp, Unit unitVar)
        {
            int c = string.CompareOrdinal(@this.sourceText, objTemp.sourceText);
            if (c < 0) return c;
            if (c > 0) return c;
            c = string.CompareOrdinal(@this.projectName, objTemp.projectName);
            if (c < 0) return c;
            if (c > 0) return c;
            c = string.CompareOrdinal(@this.primaryEndpoint, objTemp.primaryEndpoint);
            if (c < 0) return c;
            if (c > 0) return c;
            int tc = @this.scanPeriodMs;
            int oc = objTemp.scanPeriodMs;
            c = (tc > oc ? 1 : 0) - (tc < oc ? 1 : 0);
            if (c < 0) return c;
            if (c > 0) return c;
            return string.CompareOrdinal(@this.mode, objTemp.mode);
        }

        // ───────────────────────── 기본값/상수 ─────────────────────────

        /// <summary>기본 요청.</summary>
        public static PcControlAppRequest defaultRequest => LauncherConfig.DefaultRequest;

        /// <summary>번들에 넣는 샘플 파일 이름.</summary>
        public static FSharpList<string> sampleNames => LauncherConfig.ProjectFiles;

        /// <summary>제출 본문이 없을 때 쓰는 샘플 후보.</summary>
        public static FSharpList<string> fallbackSampleNames => LauncherConfig.DemoProjectFiles;

        /// <summary>
        /// These names are copied under bin/wwwroot/studio-app/ui/ and resolved as ui/&lt;name&gt;.
        /// </summary>
        public static FSharpList<string> uiAssetNames => LauncherConfig.WebAssets;

        /// <summary>
        /// Each of these names is copied twice, under studio-app/sdk/ and under
        /// studio-app/lib3d/presentation/sdk/, and both copies are read from the same
        /// sdk/&lt;name&gt; asset.
        /// </summary>
        public static FSharpList<string> sdkAssetNames => LauncherConfig.GeometryModules;

        /// <summary>
        /// These names are placed under bin/wwwroot/studio-app/engine/.
        /// </summary>
        public static FSharpList<string> engineAssetNames => LauncherConfig.PlantModules;

        /// <summary>
        /// These names are placed under bin/wwwroot/studio-app/hosts/.
        /// </summary>
        public static FSharpList<string> hostScriptNames => LauncherConfig.ScriptModules;

        /// <summary>
        /// These names are placed under bin/wwwroot/studio-app/fixtures/.
        /// </summary>
        public static FSharpList<string> fixtureNames => LauncherConfig.ProjectCatalog;

        /// <summary>
        /// These names are placed under the three.js build folder of lib3d/kit/vendor inside
        /// studio-app.
        /// </summary>
        public static FSharpList<string> threeBuildNames => LauncherConfig.ThreeModules;

        /// <summary>
        /// These are extra file names looked for directly in baseDir. They are added to bin/ only
        /// when present.
        /// </summary>
        public static FSharpList<string> hostMetaFiles => LauncherConfig.RuntimeFiles;

        /// <summary>
        /// This encoding turns every text entry into bytes, and it also decodes the fallback sample
        /// and each file scanned for static references.
        /// </summary>
        internal static UTF8Encoding utf8 => LauncherConfig.Utf8NoBom;

        // ───────────────────────── MIME / 파일목록 ─────────────────────────

        internal static string contentTypeOf(string path)
        {
            // The extension is lowercased, so "App.JS" and "app.js" both map to text/javascript.
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (string.Equals(ext, ".js") || string.Equals(ext, ".mjs")) return "text/javascript";
            if (string.Equals(ext, ".css")) return "text/css";
            if (string.Equals(ext, ".html")) return "text/html";
            if (string.Equals(ext, ".json")) return "application/json";
            if (string.Equals(ext, ".png")) return "image/png";
            if (string.Equals(ext, ".dll")) return "application/octet-stream";
            if (string.Equals(ext, ".exe")) return "application/vnd.microsoft.portable-executable";
            // Every other extension falls back to text/plain, including .cmd, .txt, .ds2, .bin and
            // .htm. The coreplan entries do not depend on this, because they pass
            // application/octet-stream explicitly.
            return "text/plain";
        }

        internal static void AddBinaryIfPresent(string baseDir,
                                        List<Tuple<string, string>> selected,
                                        HashSet<string> seen,
                                        string fileName)
        {
            // Every candidate resolves to baseDir plus its bare file name. The dedup order
            // therefore only decides which letter case of the name ends up in the archive path.
            string diskPath = Path.Combine(baseDir, fileName);
            // A file counts only if it exists on disk. The seen set ignores case, so the first
            // source wins: deps.json first, then meta files, then the Melronor.*.dll scan.
            if (File.Exists(diskPath) && seen.Add(fileName))
            {
                // The item is an (archive path, disk path) pair. "Foo.dll" becomes ("bin/Foo.dll",
                // baseDir\Foo.dll), while the seen set keeps the bare name without the bin/
                // prefix.
                selected.Add(Tuple.Create("bin/" + fileName, diskPath));
            }
        }

        /// <summary>
        /// Adds the runtime assemblies that the deps file lists (targets → library → runtime),
        /// by file name, in the order they are listed; files not present in baseDir are skipped.
        /// </summary>
        internal static void addDepsJsonBinaries(string baseDir,
                                        List<Tuple<string, string>> selected,
                                        HashSet<string> seen,
                                        string depsPath,
                                        Unit unitVar)
        {
            // The whole deps file is read and parsed. Malformed JSON makes JsonDocument.Parse
            // throw, and the exception leaves this method and collectHostRuntimeBinaries without
            // being caught.
            using (JsonDocument deps = JsonDocument.Parse(File.ReadAllText(depsPath)))
            {
                JsonElement targets;
                // If there is no targets object, nothing is added and the later sources still run.
                if (!deps.RootElement.TryGetProperty("targets", out targets) || targets.ValueKind != JsonValueKind.Object)
                    return;
                // Several targets may list the same library. The seen set in AddBinaryIfPresent
                // keeps each file name once.
                foreach (var target in targets.EnumerateObject())
                {
                    if (target.Value.ValueKind != JsonValueKind.Object) continue;
                    foreach (var library in target.Value.EnumerateObject())
                    {
                        JsonElement runtime;
                        if (library.Value.ValueKind != JsonValueKind.Object
                            || !library.Value.TryGetProperty("runtime", out runtime)
                            || runtime.ValueKind != JsonValueKind.Object) continue;
                        // Runtime asset keys are relative paths such as "lib/net8.0/Foo.dll". Only
                        // the last segment, "Foo.dll", is looked up in baseDir.
                        foreach (var asset in runtime.EnumerateObject())
                        {
                            AddBinaryIfPresent(baseDir, selected, seen, Path.GetFileName(asset.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 호스트 실행 산출물(deps.json·runtimeconfig 메타·Melronor.* 어셈블리)을
        /// App의 <c>bin/</c> 하위 보관 경로와 디스크 경로 쌍으로 모은다. 결과는 보관 경로 기준 ordinal 정렬이다.
        /// </summary>
        public static FSharpList<Tuple<string, string>> collectHostRuntimeBinaries(string baseDir)
        {
            // Pairs are collected in source order and are sorted only at the end.
            var selected = new List<Tuple<string, string>>();
            // File names are matched case-insensitively here, which lines up with how Windows
            // treats file names.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // The deps file name is fixed. Without it, only the meta files and the Melronor.*.dll
            // scan contribute.
            string depsPath = Path.Combine(baseDir, "Melronor.Host.deps.json");
            if (File.Exists(depsPath))
            {
                addDepsJsonBinaries(baseDir, selected, seen, depsPath, null);
            }

            foreach (var candidate in hostMetaFiles)
            {
                AddBinaryIfPresent(baseDir, selected, seen, candidate);
            }

            // If baseDir does not exist, the File.Exists checks above have also failed, so the
            // result is an empty list.
            if (Directory.Exists(baseDir))
            {
                // The Melronor.*.dll names are sorted ordinally before they are added. When two
                // names differ only by case, the choice between them then does not depend on
                // directory enumeration order.
                var appDlls = Directory.GetFiles(baseDir, "Melronor.*.dll");
                Array.Sort(appDlls, StringComparer.Ordinal);
                foreach (var path in appDlls)
                {
                    AddBinaryIfPresent(baseDir, selected, seen, Path.GetFileName(path));
                }
            }
            // The final list is sorted by archive path with an ordinal comparer. Its order is
            // therefore the same on every run, whatever order the files were discovered in.
            return ListModule.OfSeq(selected.OrderBy(t => t.Item1, StringComparer.Ordinal));
        }

        // ───────────────────────── appConfig / 패키지 ─────────────────────────

        /// <summary>
        /// 제출된 소스를 컴파일해 CoreExecutionPlan v2 바이트를 구한다.
        /// 오류 진단(error)이 있거나 파싱/하강/컴파일 중 예외가 나면 None.
        /// </summary>
        /// <param name="sourceText">프로젝트 본문</param>
        /// <param name="scanPeriodMs">스캔 주기(1 미만이면 1)</param>
        /// <returns>(sourceSha256, planSha256, bytes) 또는 None</returns>
        internal static FSharpOption<Tuple<string, string, byte[]>> tryCompileSealedCorePlan(string sourceText, int scanPeriodMs)
        {
            try
            {
                // A blank or whitespace-only source gives None before any parsing is done.
                if (string.IsNullOrWhiteSpace(sourceText)) return null;
                var parsed = Melronor.Core.CoreEngine.parseAndAnalyzeDs2(sourceText);
                var doc = parsed.Item1;
                var diags = parsed.Item2;

                // Only a severity of exactly "error" (ordinal, case-sensitive) blocks the plan.
                // Warnings and other severities let compilation go on.
                if (diags.Any(d => string.Equals(d.Severity, "error")))
                    return null;

                // The period is clamped to at least 1 ms: 0 or -5 become 1, and 10 stays 10. The
                // same value is passed to both the IR lowering and the runtime bundle compile.
                int scanMs = scanPeriodMs < 1 ? 1 : scanPeriodMs;

                // The source hash is taken from the raw submitted text and becomes the first
                // element of the returned triple.
                string sourceSha = Melronor.ArtifactScan.XilsReceiptContract.sha256Utf8Prefixed(sourceText);

                // The stages run in a fixed chain. The parsed document is lowered to IR, then the
                // document and IR go to a typed PLC project, and that is compiled into a runtime
                // bundle that carries the plan bytes and their hash.
                var irBundle = Melronor.Ir.IrLowering.lowerSdfToIr(doc, scanMs);
                var plcBundle = Melronor.Codegen.TypedPlcIr.lowerProject(doc, irBundle);
                var rtBundle = Melronor.Runtime.DsHilsClosedLoop.compileRtBundle(plcBundle, scanMs);

                // In F#, an option None is a null reference, so the null returns in this method
                // read as None to callers. A success returns Some of (source hash, plan hash, plan
                // bytes).
                return FSharpOption<Tuple<string, string, byte[]>>.Some(Tuple.Create(sourceSha, rtBundle.CorePlanSha256, rtBundle.CorePlanBytes));
            }
            catch (Exception)
            {
                // Any exception from hashing, parsing, lowering or compiling is swallowed and
                // becomes None. The package is then built without a plan.
                return null;
            }
        }

        /// <summary>
        /// app_config.json — 요청 설정과 activeSamplePath(번들 내 원본 .ds2), sealed CorePlan 정보(있으면)를 기재한다.
        /// </summary>
        public static string appConfigJson(PcControlAppRequest request, FSharpOption<Tuple<string, string, byte[]>> sealedCoreOpt)
        {
            // The fixed keys always hold the request settings. activeSamplePath points at the .ds2
            // copy, which buildPackage always writes.
            var doc = new JsonObject
            {
                ["schema"] = "melronor-pc-control-app/1.0",
                ["projectName"] = request.ProjectName,
                ["primaryEndpoint"] = request.PrimaryEndpoint,
                ["scanPeriodMs"] = request.ScanPeriodMs,
                ["mode"] = request.Mode,
                ["activeSamplePath"] = "/ui/studio-app/samples/hils/active_project.ds2",
                ["probePolicy"] = "PASSIVE_READ_ONLY",
            };
            // With a plan, the config records its hash, its byte count and its path next to the
            // sample. A 1,234-byte plan gives corePlanBytes 1234.
            if (sealedCoreOpt != null)
            {
                var t = sealedCoreOpt.Value;
                string sourceSha = t.Item1, planSha = t.Item2; var bytes = t.Item3;
                doc["sourceSha256"] = sourceSha;
                doc["corePlanSha256"] = planSha;
                doc["corePlanBytes"] = bytes.Length;
                doc["corePlanPath"] = "/ui/studio-app/samples/hils/active_project.coreplan.v2.bin";
            }
            else
            {
                // Without a plan, the source hash is still recorded, taken from the request's
                // text. corePlanSha256 and corePlanPath are written as JSON null, and
                // corePlanBytes is 0.
                string sourceSha = Melronor.ArtifactScan.XilsReceiptContract.sha256Utf8Prefixed(request.SourceText);
                doc["sourceSha256"] = sourceSha;
                doc["corePlanSha256"] = null;
                doc["corePlanBytes"] = 0;
                doc["corePlanPath"] = null;
            }
            return doc.ToJsonString(new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
        }

        /// <summary>종료 스크립트 본문.</summary>
        public static string stopCmd => LauncherConfig.StopScript;

        /// <summary>
        /// 실행 스크립트 본문: bin/ 의 호스트를 로컬 에이전트(127.0.0.1:18890)로 띄우고 App 창을 연다.
        /// </summary>
        public static string launcherCmd(PcControlAppRequest request)
        {
            // The lines are joined with CRLF, and the trailing empty element ends the script with
            // a final CRLF. %~dp0 is the folder of the running script, with a trailing backslash.
            // The host is therefore started from the package's bin folder, minimized, before the
            // app executable opens.
            return string.Join("\r\n", new[] {
                "@echo off",
                "rem " + request.ProjectName + " - PLC " + request.PrimaryEndpoint + " (" + request.Mode + ")",
                "cd /d \"%~dp0\"",
                "start \"\" /min \"%~dp0bin\\Melronor.Host.exe\" --local-agent --host 127.0.0.1 --port 18890",
                "start \"\" \"%~dp0DS-PC-Control-App.exe\"",
                "",
            });
        }

        /// <summary>사용자 실행 안내 README(한글).</summary>
        public static string readmeText(PcControlAppRequest request)
        {
            // The lines are joined with LF, and the trailing empty element ends the text with a
            // newline. Only the primary endpoint comes from the request. The PASSIVE_READ_ONLY
            // wording matches the probePolicy that appConfigJson writes.
            return string.Join("\n", new[] {
                "====================================================================",
                "  DS Studio PC 제어 App — 실행 안내",
                "====================================================================",
                "",
                "1. 압축 해제",
                "   다운로드한 ds-pc-control-app.zip 파일을 원하는 폴더에 압축 해제합니다.",
                "",
                "2. 실행 방법 (Run-PC-Control.cmd 더블클릭)",
                "   - Run-PC-Control.cmd 를 실행하면 내 PC(127.0.0.1:18890)에서",
                "     로컬 에이전트(--local-agent --host 127.0.0.1) 실설비 XGT 제어 런타임이 기동되고 전용 PC 제어 App 창이 열립니다.",
                "   - 현재 DS Studio에서 작업 중이던 모델이 samples/hils/active_project.ds2 로",
                "     자동 탑재되어 바로 실행할 수 있습니다.",
                "",
                "3. 기본 설비 운전 4단계",
                "   ① [PLC IP 연결]: 설비 PLC IP:포트(" + request.PrimaryEndpoint + ") 확인 후 [설비 연결 시작] 클릭",
                "   ② [핵심 설비 운전]: [원점 복귀(ORIGIN)] -> [자동 모드(AUTO)] -> [공정 시작(START)]",
                "   ③ [유닛별 수동 조그]: 수동 모드에서 각 유닛 전진(ON) / 후진(OFF) 개별 점검",
                "   ④ [실시간 공정 스텝 & I/O 램프]: 현재 진행 스텝과 %IX 센서 / %QX 출력 실시간 확인",
                "",
                "4. 종료 방법",
                "   - App 우측 상단 [비상 정지 · 출력 차단] 또는 [정지 · 연결 해제] 클릭 후 창 닫기",
                "   - 백그라운드 엔진 완전 종료 시 Stop-PC-Control.cmd 실행",
                "",
                "5. 안전 기본값",
                "   - 설비 연결 점검은 읽기 전용(" + "PASSIVE_READ_ONLY" + ")으로 수행하며 연결 직후 물리 출력 코일을 자동으로 쓰지 않습니다.",
                "   - 출력 쓰기는 콘솔에서 실제 제어(REAL_CONTROL) 안전 확인을 명시적으로 수행한 뒤에만 요청됩니다.",
                "   - 수동 · 원점복귀 · 자동 전환 전에 현장 인터록과 비상정지 회로를 반드시 확인하십시오.",
                "   - 이 패키지는 실설비 인수 시험 결과가 아닙니다(physicalAcceptance NOT_RUN).",
                "",
            });
        }

        /// <summary>패키지에 넣는 App 실행 파일 바이트.</summary>
        public static byte[] stubBytes => LauncherConfig.EmbeddedExecutable;

        /// <summary>studio 탐색 시드.</summary>
        internal static FSharpList<string> studioSeeds => LauncherConfig.UiPages;

        // ───────────────────────── 파일 수집 ─────────────────────────

        internal static FSharpOption<string> ResolveRelativePath(string currentRel, string trimmed, Unit unitVar)
        {
            // The stack starts as the directory segments of the referencing file. For
            // "ui/app/main.js" it is [ui, app]; for a top-level "index.html" it is empty.
            var stack = new List<string>();
            var currentParts = currentRel.Split('/');
            if (currentParts.Length > 1) {
                int n = currentParts.Length - 1;
                var arr = new string[n];
                for (int i = 0; i < n; i++) arr[i] = currentParts[i];
                stack = new List<string>(arr);
            }

            // 상대 경로 처리(스택 정규화 + 루트 이탈 봉쇄)
            bool inside = true;
            // Empty and "." segments are skipped, so "./a//b.js" reduces to the segments a and
            // b.js.
            foreach (var seg in trimmed.Split('/')) {
                if (string.Equals(seg, "") || string.Equals(seg, ".")) continue;
                if (string.Equals(seg, "..")) {
                    // A ".." with nothing left to pop marks the reference as leaving the studio
                    // root. Later segments are still processed, but the result is None. For
                    // example, "../x.js" from "index.html" gives None.
                    if (stack.Count > 0) stack.RemoveAt(stack.Count - 1); else inside = false;
                } else
                    stack.Add(seg);
            }
            // Example: "ui/app/main.js" with "../lib/x.js" pops app and pushes lib and x.js,
            // giving "ui/lib/x.js". A reference that ends up with no segments also gives None.
            return inside && stack.Count > 0 ? FSharpOption<string>.Some(string.Join("/", stack)) : null;
        }

        internal static FSharpOption<string> normalizeStaticStudioRef(string currentRel, string rawSpec)
        {
            // The query and fragment are cut off before anything else, so "./a.js?v=2#top" becomes
            // "./a.js".
            string trimmed = rawSpec.Split('?', '#')[0].Trim();
            // Blank specs, specs that name a folder, and external or inline schemes are never
            // followed, because none of them can name a packaged studio file.
            if (string.IsNullOrWhiteSpace(trimmed) ||
                trimmed.EndsWith("/", StringComparison.Ordinal) ||
                trimmed.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                trimmed.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ||
                trimmed.StartsWith("data:", StringComparison.OrdinalIgnoreCase) ||
                trimmed.StartsWith("blob:", StringComparison.OrdinalIgnoreCase) ||
                trimmed.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) ||
                trimmed.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            else if (trimmed.StartsWith("/ui/studio-app/", StringComparison.Ordinal))
            {
                // A studio-absolute reference drops its prefix: "/ui/studio-app/engine/x.js"
                // becomes "engine/x.js". The prefix match is case-sensitive, and the bare prefix
                // alone is rejected.
                var assetRel = trimmed.Substring("/ui/studio-app/".Length);
                return (string.IsNullOrWhiteSpace(assetRel) || assetRel.EndsWith("/", StringComparison.Ordinal))
                    ? null
                    : FSharpOption<string>.Some(assetRel);
            }
            else if (trimmed.StartsWith("./", StringComparison.Ordinal) ||
                     trimmed.StartsWith("../", StringComparison.Ordinal))
            {
                // Only references spelled with "./" or "../" are resolved against the referencing
                // file.
                return ResolveRelativePath(currentRel, trimmed, null);
            }
            // Bare names such as "app.js", and absolute paths outside /ui/studio-app/, are not
            // followed.
            return null;
        }

        internal static void addEntry(List<DeterministicArchiveWriter.ArchiveEntry> entries,
                                      HashSet<string> seenPaths,
                                      DeterministicArchiveWriter.ArchiveEntry entry)
        {
            // The first entry for an archive path wins; a later one for the same path is dropped.
            if (seenPaths.Add(entry.Path))
            {
                entries.Add(entry);
            }
        }

        internal static DeterministicArchiveWriter.ArchiveEntry textEntry(string archivePath, string text)
        {
            // Text is encoded with utf8, and the content type comes from the archive path's
            // extension. Every entry in this package is marked with the notRun provenance.
            return new DeterministicArchiveWriter.ArchiveEntry(archivePath, utf8.GetBytes(text), contentTypeOf(archivePath), ExportProvenance.notRun);
        }

        /// <summary>None when the disk file is missing or empty.</summary>
        internal static FSharpOption<DeterministicArchiveWriter.ArchiveEntry> fileEntry(string archivePath, string diskPath)
        {
            // Assets that cannot be found are skipped silently instead of failing the package.
            if (!File.Exists(diskPath)) return null;
            byte[] bytes = File.ReadAllBytes(diskPath);
            // A zero-byte file is treated like a missing one, so empty files never reach the
            // archive.
            if (bytes.Length == 0) return null;
            return FSharpOption<DeterministicArchiveWriter.ArchiveEntry>.Some(
                new DeterministicArchiveWriter.ArchiveEntry(archivePath, bytes, contentTypeOf(archivePath), ExportProvenance.notRun));
        }

        /// <summary>
        /// The pattern has four alternatives, each with one capture group: quoted src/href values,
        /// from "x", import "x" or import("x"), and url(...) with optional quotes. For example,
        /// src="./app.js" fills group 1, and url(../img/a.png) fills group 4. Matching is
        /// case-sensitive, so SRC= is not matched.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex staticRefPattern = new System.Text.RegularExpressions.Regex(
            @"(?:\b(?:src|href)\s*=\s*[""']([^""']+)[""'])|(?:\bfrom\s*[""']([^""']+)[""'])|(?:\bimport\s*\(?\s*[""']([^""']+)[""'])|(?:url\(\s*[""']?([^""')]+)[""']?\s*\))");

        /// <summary>
        /// Every studio asset reachable from the seeds through static references (src/href,
        /// import/from, url()) in .html/.js/.mjs/.css files, seeds included; only references that
        /// normalizeStaticStudioRef accepts and that resolve are followed. Ordinal order.
        /// </summary>
        internal static FSharpList<string> collectStaticStudioClosure(FSharpFunc<string, FSharpOption<string>> resolveAsset,
                                                                     FSharpList<string> seeds)
        {
            // found holds only assets that resolved to an existing disk file, whether they were
            // seeds or discovered.
            var found = new HashSet<string>(StringComparer.Ordinal);
            // The walk is breadth-first from the seeds. A seed that does not resolve is dropped
            // and contributes nothing.
            var pending = new Queue<string>(seeds);
            while (pending.Count > 0)
            {
                string rel = pending.Dequeue();
                // The same path can be queued more than once before it is visited, so this check
                // keeps each asset from being processed twice. It also makes import cycles end.
                if (found.Contains(rel)) continue;
                FSharpOption<string> diskOpt = resolveAsset.Invoke(rel);
                // A reference counts only when the resolver maps it and the file exists. The
                // reference itself is not kept otherwise.
                if (diskOpt == null || !File.Exists(diskOpt.Value)) continue;
                found.Add(rel);
                // Every resolved file is included, but only html, js, mjs and css files are read
                // for further references. Images and JSON files are leaves.
                string ext = Path.GetExtension(rel).ToLowerInvariant();
                if (!(string.Equals(ext, ".html") || string.Equals(ext, ".js") || string.Equals(ext, ".mjs") || string.Equals(ext, ".css")))
                    continue;
                foreach (System.Text.RegularExpressions.Match m in staticRefPattern.Matches(File.ReadAllText(diskOpt.Value, utf8)))
                {
                    // Only the alternative that matched has a successful group, so each match
                    // yields at most one candidate reference.
                    for (int g = 1; g < m.Groups.Count; g++)
                    {
                        if (!m.Groups[g].Success) continue;
                        FSharpOption<string> next = normalizeStaticStudioRef(rel, m.Groups[g].Value);
                        // Candidates are normalized relative to the file they appear in. Those
                        // already found are not queued again.
                        if (next != null && !found.Contains(next.Value)) pending.Enqueue(next.Value);
                    }
                }
            }
            // The found set has no order, so the result is sorted ordinally to make the entry
            // order repeatable.
            return ListModule.SortWith(OrdinalStringComparer.Instance, ListModule.OfSeq(found));
        }

        internal static void AddAssetEntry(FSharpFunc<string, FSharpOption<string>> resolveAsset,
                                          List<DeterministicArchiveWriter.ArchiveEntry> entries,
                                          HashSet<string> seenPaths,
                                          string archivePath,
                                          string assetRelative)
        {
            // If the archive path is already taken, the method returns early without resolving or
            // reading the disk file.
            if (seenPaths.Contains(archivePath)) return;
            FSharpOption<DeterministicArchiveWriter.ArchiveEntry> entry = null;
            FSharpOption<string> diskOpt = resolveAsset.Invoke(assetRelative);
            // The entry stays None when the resolver has no mapping, or when the file is missing
            // or empty. The asset is then quietly left out.
            if (diskOpt != null) {
                string disk = diskOpt.Value;
                entry = fileEntry(archivePath, disk);
            }
            if (entry != null) {
                addEntry(entries, seenPaths, entry.Value);
            }
        }

        /// <summary>
        /// PC 제어 App 패키지(zip) 바이트를 만든다.
        /// </summary>
        /// <param name="baseDir">호스트 런타임 바이너리가 있는 폴더.</param>
        /// <param name="resolveAsset">DS Studio UI 상대 경로 → 디스크 파일 경로(없으면 None)</param>
        public static byte[] buildPackage(PcControlAppRequest request,
                                          string baseDir,
                                          FSharpFunc<string, FSharpOption<string>> resolveAsset)
        {
            // 제출 본문이 비어 있으면 동봉 샘플 후보를, 그것도 없으면 기본 프로젝트 본문을 쓴다.
            string sourceText = request.SourceText;
            // A blank request source is replaced so that the package always carries a project
            // text.
            if (string.IsNullOrWhiteSpace(sourceText))
            {
                // The fallback names are tried in list order under samples/hils/. The first name
                // that the resolver maps is read as the sample text.
                FSharpOption<string> samplePath = ListModule.TryPick<string, string>(new SampleAssetResolver(resolveAsset), PcControlAppPackager.fallbackSampleNames);
                FSharpOption<string> fallback = samplePath != null
                    ? FSharpOption<string>.Some(File.ReadAllText(samplePath.Value, PcControlAppPackager.utf8))
                    : null;
                // If no fallback sample resolves, this built-in one-work project is used.
                sourceText = fallback != null ? fallback.Value : "ds2 v2;\nproject App {\n  active AppControl;\n  system AppControl {\n    flow Main {\n      work W1 { duration 100ms; }\n    }\n  }\n}\n";
            }
            // The request is rebuilt with the settled source. From here on, the launcher, the
            // README, the config and the plan all describe the text that is actually packaged.
            var sealed_ = new PcControlAppRequest(
                sourceText: sourceText,
                projectName: request.ProjectName,
                primaryEndpoint: request.PrimaryEndpoint,
                scanPeriodMs: request.ScanPeriodMs,
                mode: request.Mode);

            // This runs before the config is written, because the config records the plan's hash
            // and size, or their absence.
            var sealedCore = tryCompileSealedCorePlan(sourceText, sealed_.ScanPeriodMs);

            string configJsonF = appConfigJson(sealed_, sealedCore);

            // Entries are kept in insertion order. Together with the seen set, this gives
            // first-added-wins behaviour for every archive path.
            var entries = new List<DeterministicArchiveWriter.ArchiveEntry>();
            var seen = new HashSet<string>(StringComparer.Ordinal);

            // ① 기본 패키지 파일들
            addEntry(entries, seen, new DeterministicArchiveWriter.ArchiveEntry("DS-PC-Control-App.exe", stubBytes, contentTypeOf("DS-PC-Control-App.exe"), ExportProvenance.notRun));
            // The fixed root files are added first, so nothing resolved later can replace them.
            addEntry(entries, seen, textEntry("Run-PC-Control.cmd", launcherCmd(sealed_)));
            addEntry(entries, seen, textEntry("Stop-PC-Control.cmd", stopCmd));
            addEntry(entries, seen, textEntry("README-실행안내.txt", readmeText(sealed_)));

            // 샘플(active_project)과 설정
            addEntry(entries, seen, textEntry("samples/hils/active_project.ds2", sourceText));
            // The active sample and its config are written before the sample name lists are
            // processed. If a listed sample has the same name, the disk file is dropped and the
            // packaged text is kept.
            addEntry(entries, seen, textEntry("samples/hils/app_config.json", configJsonF));

            // ② bin/ 하위 사본
            addEntry(entries, seen, textEntry("bin/samples/hils/active_project.ds2", sourceText));
            // The same text and config are repeated under bin/samples and under the bin/wwwroot
            // studio tree, so each of those locations holds its own copy.
            addEntry(entries, seen, textEntry("bin/samples/hils/app_config.json", configJsonF));
            addEntry(entries, seen, textEntry("bin/wwwroot/studio-app/samples/hils/active_project.ds2", sourceText));
            addEntry(entries, seen, textEntry("bin/wwwroot/studio-app/samples/hils/app_config.json", configJsonF));

            // sealed CoreExecutionPlan v2 — 컴파일이 실패하거나 오류 진단이 있으면 기재하지 않는다.
            if (sealedCore != null)
            {
                // The same plan bytes are written at three paths that mirror the three .ds2
                // copies. The root copy matches the corePlanPath that the config records.
                var t = sealedCore.Value;
                var planBytes = t.Item3;
                addEntry(entries, seen, new DeterministicArchiveWriter.ArchiveEntry(
                    "samples/hils/active_project.coreplan.v2.bin", planBytes, "application/octet-stream", ExportProvenance.notRun));
                addEntry(entries, seen, new DeterministicArchiveWriter.ArchiveEntry(
                    "bin/samples/hils/active_project.coreplan.v2.bin", planBytes, "application/octet-stream", ExportProvenance.notRun));
                addEntry(entries, seen, new DeterministicArchiveWriter.ArchiveEntry(
                    "bin/wwwroot/studio-app/samples/hils/active_project.coreplan.v2.bin", planBytes, "application/octet-stream", ExportProvenance.notRun));
            }

            // Each sample name is resolved once per archive path, and all three paths read the
            // same samples/hils/<name> asset.
            foreach (var name in sampleNames)
            {
                AddAssetEntry(resolveAsset, entries, seen,
                             "samples/hils/" + name,
                             "samples/hils/" + name);
                AddAssetEntry(resolveAsset, entries, seen,
                             "bin/samples/hils/" + name,
                             "samples/hils/" + name);
                AddAssetEntry(resolveAsset, entries, seen,
                             "bin/wwwroot/studio-app/samples/hils/" + name,
                             "samples/hils/" + name);
            }

            // Each group of names is resolved under its own studio folder and mirrored under
            // bin/wwwroot/studio-app with the same relative path.
            foreach (var name in uiAssetNames)
            {
                AddAssetEntry(resolveAsset, entries, seen,
                             "bin/wwwroot/studio-app/ui/" + name,
                             "ui/" + name);
            }
            foreach (var name in sdkAssetNames)
            {
                AddAssetEntry(resolveAsset, entries, seen,
                             "bin/wwwroot/studio-app/sdk/" + name,
                             "sdk/" + name);
                // This second sdk copy is skipped if an earlier list has already produced an entry
                // at lib3d/presentation/sdk.
                AddAssetEntry(resolveAsset, entries, seen,
                             "bin/wwwroot/studio-app/lib3d/presentation/sdk/" + name,
                             "sdk/" + name);
            }
            foreach (var name in engineAssetNames)
            {
                AddAssetEntry(resolveAsset, entries, seen,
                             "bin/wwwroot/studio-app/engine/" + name,
                             "engine/" + name);
            }
            foreach (var name in hostScriptNames)
            {
                AddAssetEntry(resolveAsset, entries, seen,
                             "bin/wwwroot/studio-app/hosts/" + name,
                             "hosts/" + name);
            }
            // Fixture files go only under the studio tree, not at the package root.
            foreach (var name in fixtureNames)
            {
                AddAssetEntry(resolveAsset, entries, seen,
                             "bin/wwwroot/studio-app/fixtures/" + name,
                             "fixtures/" + name);
            }
            // The three.js build files are added explicitly, so they are packaged even when no
            // static reference reaches them.
            foreach (var name in threeBuildNames)
            {
                AddAssetEntry(resolveAsset, entries, seen,
                             "bin/wwwroot/studio-app/lib3d/kit/vendor/three/build/" + name,
                             "lib3d/kit/vendor/three/build/" + name);
            }

            // ④ 정적 의존 닫힘
            foreach (var rel in collectStaticStudioClosure(resolveAsset, studioSeeds))
                AddAssetEntry(resolveAsset, entries, seen, "bin/wwwroot/studio-app/" + rel, rel);

            // ⑤ 호스트 런타임 바이너리
            foreach (var item in collectHostRuntimeBinaries(baseDir))
            {
                // Host binaries come last. A bin/ path that is already taken is skipped before the
                // file is read.
                var src = item.Item2;
                if (seen.Contains(item.Item1)) continue;
                // fileEntry reads the file again at packaging time. If the file has been removed
                // or is empty by then, it is left out.
                var hostEntry = fileEntry(item.Item1, src);
                if (hostEntry != null)
                    addEntry(entries, seen, hostEntry.Value);
            }

            // The entries are handed over in insertion order as an F# list.
            return DeterministicArchiveWriter.buildOrFail(SeqModule.ToList(entries), true);
        }

        /// <summary>
        /// Ordinal string comparer as an F# two-argument function. collectStaticStudioClosure uses
        /// it to sort its result.
        /// </summary>
        [Serializable]
        internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            internal OrdinalStringComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                return StringComparer.Ordinal.Compare(a, b);
            }

            internal static readonly OrdinalStringComparer Instance = new OrdinalStringComparer();
        }

        /// <summary>
        /// Orders (archive path, disk path) pairs by their first item only, using ordinal
        /// comparison. The second item is never looked at.
        /// </summary>
        [Serializable]
        internal sealed class PairOrdinalComparer : OptimizedClosures.FSharpFunc<Tuple<string, string>, Tuple<string, string>, int>
        {
            internal PairOrdinalComparer()
            {
            }

            public override int Invoke(Tuple<string, string> left, Tuple<string, string> right)
            {
                return StringComparer.Ordinal.Compare(left.Item1, right.Item1);
            }

            internal static readonly PairOrdinalComparer Instance = new PairOrdinalComparer();
        }

        /// <summary>
        /// Matches diagnostics whose severity is exactly "error". This is the same test that
        /// tryCompileSealedCorePlan writes inline.
        /// </summary>
        [Serializable]
        internal sealed class ErrorDiagnosticPredicate : FSharpFunc<Melronor.Core.Diagnostic, bool>
        {
            internal ErrorDiagnosticPredicate()
            {
            }

            public override bool Invoke(Melronor.Core.Diagnostic d)
            {
                return string.Equals(d.Severity, "error");
            }

            internal static readonly ErrorDiagnosticPredicate Instance = new ErrorDiagnosticPredicate();
        }

        /// <summary>
        /// Ordinal string comparer with the same behaviour as OrdinalStringComparer, exposed
        /// through its own shared instance.
        /// </summary>
        [Serializable]
        internal sealed class OrdinalStringOrderComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            internal OrdinalStringOrderComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                return StringComparer.Ordinal.Compare(a, b);
            }

            internal static readonly OrdinalStringOrderComparer Instance = new OrdinalStringOrderComparer();
        }

        /// <summary>
        /// Wraps the asset resolver so that List.TryPick can apply it to bare fallback sample
        /// names.
        /// </summary>
        [Serializable]
        internal sealed class SampleAssetResolver : FSharpFunc<string, FSharpOption<string>>
        {
            public FSharpFunc<string, FSharpOption<string>> resolveAsset;

            internal SampleAssetResolver(FSharpFunc<string, FSharpOption<string>> resolveAsset)
            {
                this.resolveAsset = resolveAsset;
            }

            /// <summary>
            /// Prefixes the name with samples/hils/ and returns the resolver's answer unchanged. It
            /// does not check that the mapped file exists.
            /// </summary>
            public override FSharpOption<string> Invoke(string name)
            {
                return resolveAsset.Invoke("samples/hils/" + name);
            }
        }
    }
}
