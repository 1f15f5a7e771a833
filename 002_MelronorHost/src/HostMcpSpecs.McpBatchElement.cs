/*
 * Builds the MCP guide text returned to clients and defines two data types used by the host: an
 * exception that carries a list of diagnostics, and a two-case batch element that wraps a JSON-RPC
 * object as valid or invalid. The guide builder asks for the tool specs the caller can see and
 * splits them by whether each name is a canonical operation name. It then picks one of two header
 * texts and appends a section with live counts and the extension tool names. The guide for a
 * non-remote, unverified caller is computed once and exposed as a property. Both data types
 * implement structural equality and hashing with an optional comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json.Nodes;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostMcpSpecs
    {
        /// <summary>
        /// Builds the guide for one caller. The head depends on whether the privacy rule trims the
        /// remote tool list, but the tail always reflects the specs this caller can actually see,
        /// so the counts in the text follow the registry rather than being fixed.
        /// </summary>
        public static string mcpGuideMarkdownFor(bool isRemoteHttp, bool isVerifiedOwner)
        {
            var visibleSpecs = visibleMcpToolSpecsBaseline(isRemoteHttp, isVerifiedOwner);
            // Only the first tuple element of each canonical operation, its name, is used. The
            // HashSet gives constant-time lookups in the two filters below.
            var canonicalOpNames = new HashSet<string>(canonical28Operations.Select(o => o.Item1));
            // The two filters partition visibleSpecs, so the host and extension counts always add
            // up to visibleSpecs.Length; for example, 30 visible specs with 24 canonical names
            // give 24 and 6.
            var visibleHostSpecs = visibleSpecs.Where(s => canonicalOpNames.Contains(s.Name)).ToList();
            var visibleExtSpecs = visibleSpecs.Where(s => !canonicalOpNames.Contains(s.Name)).ToList();
            // Each extension name is wrapped in backticks and joined with comma-space. With no
            // extension tools this is empty, and the sentence that uses it ends in just a period.
            var extNames = string.Join(", ", visibleExtSpecs.Select(s => "`" + s.Name + "`"));

            string head;
            // When the remote list is trimmed, a self-contained read-only guide replaces the base
            // guide. It describes the default public tools, the opt-in extension, the rejected
            // compile targets, sample JSON-RPC calls and authoring rules.
            if (HostPrivacy.shouldSlimRemoteMcpToolList(isRemoteHttp, isVerifiedOwner))
            {
                head =
                    "# DS Studio MCP — 공개 읽기 전용 Web MCP 안내 (MELRONOR-ZERO-EXPOSURE-1)\n" +
                    "\n" +
                    "- **원본 인덱스 / 문서 / 빠른 시작**: https://vallezo.example/llms.txt · https://vallezo.example/docs · [`MCP-START`](https://vallezo.example/docs?raw=1&document_id=MCP-START) · https://vallezo.example/mcp-guide · https://vallezo.example/ai-start.txt\n" +
                    "- **연결 경계**: Reading this page does not connect MCP tools. 실제 `tools/list` 호출 없이 문서를 읽은 것만으로 도구 연결이나 검증 완료를 선언할 수 없으며, 도구를 호출할 수 없는 웹 환경에서는 `MCP connection UNCONFIRMED`, 작성한 `.ds2` 초안은 `UNVERIFIED_DRAFT` 로 표시합니다.\n" +
                    "\n" +
                    "## 1. 공개 Web MCP 범위 (11개 읽기 전용 도구 · `PRIVACY-E403` · 선택형 `zero-retention` 3D 확장)\n" +
                    "\n" +
                    "공개 HTTP 엔드포인트(`https://vallezo.example/mcp`)는 고객 공정 원문(`.ds2`) 유출을 원천 차단하는 **Client Zero-Exposure 모드(`MELRONOR-ZERO-EXPOSURE-1`)**로 동작합니다.\n" +
                    "\n" +
                    "- **기본 노출 도구 (11종 읽기 전용 조회/공개 데모)**: `melronor.start`, `melronor.ping`, `docs_search`, `docs_read`, `melronor.examples.list`, `melronor.examples.get`, `melronor.library.search`, `melronor.library.get`, `melronor.scene.catalog`, `melronor.scene.build_show_demo`, `melronor.plc.formats`\n" +
                    "- **선택형 무저장(`zero-retention`) 3D 확장 (+5종, 총 16종)**: 커스텀 헤더(`X-Melronor-Remote-Opt-In: zero-retention`) 또는 **헤더 입력이 없는 웹 AI 커넥터용 무헤더 URL(`https://vallezo.example/mcp/zero-retention` · `https://vallezo.example/mcp?opt_in=zero-retention`)** 로 연결하면 `melronor.compile`, `melronor.lint`, `melronor.verify.run`, `melronor.scene.render`, `melronor.artifact.export`(`scene3d-build-html`/`scene3d-build-zip`/`scene3d-html`/`scene3d-html-zip` 한정, 디스크 0바이트 무저장)가 즉시 활성화됩니다.\n" +
                    "- **차단 범위 (`PRIVACY-E403_CLIENT_EXECUTION_REQUIRED`)**: 기본 `/mcp`의 공정 원문 호출과 공개 HTTP에서의 7대 PLC/AASX 컴파일(`targets: [\"plc\"|\"xgi\"|\"tia\"|\"gxw3\"|\"l5x\"|\"sysmac\"|\"codesys\"|\"twincat\"|\"aasx\"]`)은 `PRIVACY-E403` 으로 거부됩니다. 7대 PLC 및 IDTA AASX는 아래 로컬 경로(`/play` 브라우저 WASM 또는 로컬 `stdio` MCP)에서 생성하세요.\n" +
                    "- **권장 실행 경로 2가지**:\n" +
                    "  1. **웹 `/play` 브라우저 로컬 실행**: 생성한 전체 `ds2 v2;` 원문을 `UNVERIFIED_DRAFT` 코드 블록으로 제시하고 사용자가 [https://vallezo.example/play#source](https://vallezo.example/play#source) 에 붙여 넣어 브라우저 내부 WASM 엔진으로 100% 로컬 컴파일·시뮬레이션·PLC 변환을 실행하도록 안내합니다.\n" +
                    "  2. **로컬 `stdio` MCP (`Melronor.Authoring --stdio`)**: AI가 직접 컴파일·검증·MILS·PLC/AASX 내보내기를 실행하려면 사용자가 로컬 제품([https://vallezo.example/mcp-guide#product-download](https://vallezo.example/mcp-guide#product-download), 단일 `.vsix` 또는 Antigravity·Claude·Gemini·Codex 1클릭 로컬 MCP 설치기)을 PC에 설치해 `stdio` 모드로 연결합니다. Factory 3D 온보딩·로컬 연결 설정은 [https://vallezo.example/mcp-guide#factory-local-config](https://vallezo.example/mcp-guide#factory-local-config) 및 `/mcp-guide#factory-local-config` 안내를 참고합니다.\n" +
                    "\n" +
                    "## 2. 공개 Web MCP JSON-RPC 호출 예시 (읽기 전용)\n" +
                    "\n" +
                    "직접 HTTP 클라이언트는 `POST https://vallezo.example/mcp` (`Content-Type: application/json`, `Accept: application/json, text/event-stream`, 초기화 후 `MCP-Protocol-Version` 및 `Mcp-Session-Id` 헤더 전달)로 아래 읽기 전용 도구를 호출합니다.\n" +
                    "\n" +
                    "```json\n" +
                    "{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"initialize\",\"params\":{\"protocolVersion\":\"2025-06-18\",\"capabilities\":{},\"clientInfo\":{\"name\":\"dsl-author\",\"version\":\"1.0\"}}}\n" +
                    "```\n" +
                    "\n" +
                    "```json\n" +
                    "{\"jsonrpc\":\"2.0\",\"id\":2,\"method\":\"tools/call\",\"params\":{\"name\":\"melronor.start\",\"arguments\":{}}}\n" +
                    "```\n" +
                    "\n" +
                    "```json\n" +
                    "{\"jsonrpc\":\"2.0\",\"id\":3,\"method\":\"tools/call\",\"params\":{\"name\":\"docs_read\",\"arguments\":{\"document_id\":\"AI-ST-KIT\",\"version\":\"DS2-SPEC-V2.0\"}}}\n" +
                    "```\n" +
                    "\n" +
                    "> 참고: `docs_read`에서 `version`을 생략하면 각 문서(`AI-ST-KIT`, `ST-EXPR-SPEC`, `SPEC-00`, `SPEC-04`, `wiki/home` 등)의 정본 버전 프로필이 자동 선택됩니다.\n" +
                    "\n" +
                    "```json\n" +
                    "{\"jsonrpc\":\"2.0\",\"id\":4,\"method\":\"tools/call\",\"params\":{\"name\":\"docs_search\",\"arguments\":{\"query\":\"ST 조건식 when while 이전 입력 펄스\",\"version\":\"DS2-SPEC-V2.0\"}}}\n" +
                    "```\n" +
                    "\n" +
                    "```json\n" +
                    "{\"jsonrpc\":\"2.0\",\"id\":5,\"method\":\"tools/call\",\"params\":{\"name\":\"melronor.examples.list\",\"arguments\":{}}}\n" +
                    "```\n" +
                    "\n" +
                    "```json\n" +
                    "{\"jsonrpc\":\"2.0\",\"id\":6,\"method\":\"tools/call\",\"params\":{\"name\":\"melronor.library.search\",\"arguments\":{\"query\":\"robot\",\"limit\":5}}}\n" +
                    "```\n" +
                    "\n" +
                    "## 3. 정본 `ds2 v2;` (`DS2-SPEC-V2.0`) 작성 원칙\n" +
                    "\n" +
                    "- 신규 공정·설비사진·MC 차트 작성의 유일한 정본 헤더는 `ds2 v2;` (`DS2-SPEC-V2.0`)입니다(`ds2 v1;` 파일은 명시적 요청 시에만 유지). `sys { F = ... P = ... }` 나 `passive system` 같은 비표준 구문을 생성하지 마세요.\n" +
                    "- 1회 명령 1사이클 직렬 체인은 2-Work일 때 `A =|> B;`, 3개 이상일 때 `A => B =|> C;` 를 사용하고, 반복 호출되는 Passive 장치는 `Lock <|> Unlock;` 또는 `Weld =|> Rearm; work Rearm;` 으로 재준비 경로를 명시합니다.\n" +
                    "- 조건식은 `when (BOOL 식);` · `while (BOOL 식);` · `interlock (BOOL 식) \"사유\";` 에 ST 부분집합(`= <> AND OR NOT MOD`)으로 작성합니다.\n" +
                    "- 공개 Web MCP 응답만으로 컴파일/실행 PASS를 주장하지 않고, 반드시 [https://vallezo.example/play#source](https://vallezo.example/play#source) (브라우저 WASM) 또는 로컬 `stdio` MCP (`Melronor.Authoring --stdio`) 결과를 근거로 구분해 보고합니다.\n";
            }
            else
            {
                // Any other caller gets the shared base guide text unchanged.
                head = baseMcpGuideMarkdown;
            }

            // The tail is appended after either head, so both variants end with the same live tool
            // counts and the note on which doc tool names to prefer.
            return head
                + "\n" +
                "## 이 빌드의 실제 도구 목록\n" +
                "\n" +
                $"현재 레지스트리는 MCP 도구 {visibleSpecs.Length}개를 노출합니다: 정본 Host 연산 {visibleHostSpecs.Count}개와 확장/호환 도구 {visibleExtSpecs.Count}개입니다. Host 정본 연산 수와 MCP 발견 수는 서로 다른 집합입니다. 호출 가능한 이름과 인자 스키마의 정본은 실제 `tools/list` 응답입니다.\n" +
                "\n" +
                $"확장/호환 도구: {extNames}.\n" +
                "\n" +
                "문서는 `docs_search`와 `docs_read`를 우선합니다. `melronor.docs.search/read`는 호환 별칭이며 `docs.search/read`는 등록된 도구가 아닙니다.\n";
        }

        /// <summary>
        /// Lazy computes the guide once, on first read, for the non-remote, unverified case. With
        /// the default thread-safety mode, concurrent first readers share one result, and later
        /// changes to the registry are not reflected.
        /// </summary>
        private static readonly Lazy<string> mcpGuideMarkdownValue = new Lazy<string>(() => mcpGuideMarkdownFor(false, false));

        public static string mcpGuideMarkdown => mcpGuideMarkdownValue.Value;

        /// <summary>
        /// Returns true for characters to reject in file names: any control character, or one of
        /// the listed characters. For example, '\n' and '~' give true, while 'a' and '-' give
        /// false.
        /// </summary>
        internal static bool InvalidFileNameCharCheck(char c)
        {
            if (char.IsControl(c))
            {
                return true;
            }
            // string.Contains(char) does an ordinal match, so each listed character must match
            // exactly.
            return "<>:\"/\\|?*~".Contains(c);
        }

        [Serializable]
        public class HostStaticValidationException : Exception, IStructuralEquatable
        {
            /// <summary>
            /// Holds the diagnostics passed to the constructor. It stays null when the
            /// parameterless or serialization constructor is used, which is why the equality and
            /// hashing members below test for null.
            /// </summary>
            internal FSharpList<Diagnostic> Diagnostics;

            public HostStaticValidationException(FSharpList<Diagnostic> data0)
            {
                Diagnostics = data0;
            }

            public HostStaticValidationException()
            {
            }

            protected HostStaticValidationException(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public FSharpList<Diagnostic> Data0 => Diagnostics;

            /// <summary>
            /// Renders the diagnostics with F# structured printing ("%+A") and prefixes the type
            /// name, so the message shows the diagnostics' fields rather than a bare type name.
            /// </summary>
            public override string Message =>
                "HostStaticValidationException " +
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FSharpList<Diagnostic>, string>>(
                    new PrintfFormat<FSharpFunc<FSharpList<Diagnostic>, string>, Unit, string, string, FSharpList<Diagnostic>>("%+A"))
                    .Invoke(Data0);

            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                int dataHash = Data0 is null ? 0 : ((IStructuralEquatable)Data0).GetHashCode(comp);
                // Because hash starts at 0, both shift terms are 0. The result is the fixed
                // constant plus dataHash, and a null list hashes to the constant alone.
                hash = -1640531527 + (dataHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                // Uses F#'s generic equality comparer, so the plain hash agrees with structural
                // equality of the list.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Equal only to another exception of this type whose list compares equal under comp.
            /// Two null lists count as equal; a null and a non-null list do not.
            /// </summary>
            public bool Equals(Exception obj, IEqualityComparer comp)
            {
                if (obj is HostStaticValidationException other)
                {
                    if (Data0 is null)
                    {
                        return other.Data0 is null;
                    }
                    return ((IStructuralEquatable)Data0).Equals(other.Data0, comp);
                }
                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // Objects that are not exceptions are never equal; exceptions go through the
                // comparer overload above.
                if (obj is Exception exception)
                {
                    return Equals(exception, comp);
                }
                return false;
            }

            public bool Equals(Exception obj)
            {
                if (obj is HostStaticValidationException other)
                {
                    // object.Equals treats two nulls as equal and otherwise defers to the F#
                    // list's own structural Equals.
                    return object.Equals(Data0, other.Data0);
                }
                return false;
            }

            public override bool Equals(object obj)
            {
                if (obj is Exception exception)
                {
                    return Equals(exception);
                }
                return false;
            }
        }

        [Serializable]
        public abstract partial class McpBatchElement : IEquatable<McpBatchElement>, IStructuralEquatable
        {
            /// <summary>
            /// The internal constructor means only types in this assembly can derive from this
            /// class.
            /// </summary>
            internal McpBatchElement()
            {
            }

            public static McpBatchElement NewValidRpc(JsonObject item)
            {
                return new ValidRpc(item);
            }

            public bool IsValidRpc => this is ValidRpc;

            public static McpBatchElement NewInvalidRpc(JsonObject item)
            {
                return new InvalidRpc(item);
            }

            public bool IsInvalidRpc => this is InvalidRpc;

            /// <summary>
            /// Numeric case tag used by hashing and equality: 0 for ValidRpc, 1 for InvalidRpc.
            /// </summary>
            public int Tag => this is InvalidRpc ? 1 : 0;

            /// <summary>
            /// Reads the wrapped object from whichever case this is; anything that is not ValidRpc
            /// is read as InvalidRpc.
            /// </summary>
            private static JsonObject ItemOf(McpBatchElement element)
            {
                return element is ValidRpc valid ? valid.item : ((InvalidRpc)element).item;
            }

            public override string ToString()
            {
                // Prints the case name, a space, and the JSON object's text form.
                return (IsValidRpc ? nameof(ValidRpc) : nameof(InvalidRpc)) + " " + ItemOf(this);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Starting from the tag makes the two cases hash apart for the same item. For
                // ValidRpc the shift terms add 0, while for InvalidRpc (1 << 6) + (1 >> 2) adds
                // 64. The results are constant + itemHash and constant + itemHash + 64.
                int hash = Tag;
                JsonObject item = ItemOf(this);
                // A null item contributes 0, so the comparer is never handed null.
                int itemHash = item is null ? 0 : comp.GetHashCode(item);
                hash = -1640531527 + (itemHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            /// <summary>
            /// Sealed so every derived case shares this hashing, which keeps it consistent with the
            /// sealed Equals below.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Cases are compared first, so a ValidRpc and an InvalidRpc wrapping the same object
            /// are never equal. The items are then compared with comp, with two nulls counting as
            /// equal.
            /// </summary>
            public bool Equals(McpBatchElement obj, IEqualityComparer comp)
            {
                if (obj is null)
                {
                    return false;
                }
                if (Tag != obj.Tag)
                {
                    return false;
                }
                JsonObject left = ItemOf(this);
                JsonObject right = ItemOf(obj);
                if (left is null || right is null)
                {
                    return left is null && right is null;
                }
                return comp.Equals(left, right);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is McpBatchElement element)
                {
                    return Equals(element, comp);
                }
                return false;
            }

            /// <summary>
            /// Follows the same order as the comparer overload, but compares the items with
            /// object.Equals instead of a supplied comparer.
            /// </summary>
            public bool Equals(McpBatchElement obj)
            {
                if (obj is null)
                {
                    return false;
                }
                if (Tag != obj.Tag)
                {
                    return false;
                }
                return object.Equals(ItemOf(this), ItemOf(obj));
            }

            public sealed override bool Equals(object obj)
            {
                if (obj is McpBatchElement element)
                {
                    return Equals(element);
                }
                return false;
            }

            /// <summary>
            /// Case for a batch entry that holds a JSON-RPC object; the item is stored as given and
            /// exposed through Item.
            /// </summary>
            [Serializable]
            public class ValidRpc : McpBatchElement
            {
                internal readonly JsonObject item;

                internal ValidRpc(JsonObject item)
                {
                    this.item = item;
                }

                public JsonObject Item => item;
            }

            [Serializable]
            public partial class InvalidRpc : McpBatchElement
            {
                /// <summary>
                /// Stored in the same way as in ValidRpc, so ItemOf can read either case's item
                /// directly.
                /// </summary>
                internal readonly JsonObject item;
            }
        }
    }
}
