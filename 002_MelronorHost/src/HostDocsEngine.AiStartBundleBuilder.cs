/*
 * Builds a public, read-only authoring kit for AI clients from a fixed subset of repository
 * documents. It returns both a byte-exact plain-text bundle and an HTML page, each with its
 * SHA-256 digest. buildAiStartBundle first validates the given origin, then filters
 * aiStartDocuments and loads and checks each selected file. It then writes a header and a JSON
 * manifest, followed by each document's raw bytes between numbered BEGIN/END markers. The HTML
 * page embeds the same header and manifest, HTML-encoded, plus sections from
 * DocumentSectionRenderer. Document read, access, decode and size failures become an Error pair
 * with code AI_START_DOCUMENT_UNAVAILABLE, and other exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostDocsEngine
    {
        /// <summary>
        /// Returns Ok with the bundle, or Error with a (code, message) pair. resolveRepoAssetPath
        /// maps a repository path to a readable file path, and a null or blank result means the
        /// document is missing.
        /// </summary>
        public static FSharpResult<AiStartBundle, Tuple<string, string>> buildAiStartBundle(FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath, string trustedPublicOrigin)
        {
            // throwOnInvalidBytes makes decoding throw DecoderFallbackException on malformed
            // UTF-8, which is how the per-document validity check works.
            UTF8Encoding utf8Strict = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);
            // Holds the id of the document being processed, and the sentinel value means no
            // document has been started yet. The catch block uses it to tell per-document
            // InvalidDataException from the origin check. After loading, it keeps the last
            // document's id, so the total-size failure is also reported through that id.
            FSharpRef<string> currentDocument = new FSharpRef<string>("public-document-bundle");
            try
            {
                string publicOrigin;
                Uri? validatedOrigin;
                if ((Uri.TryCreate(trustedPublicOrigin, UriKind.Absolute, out validatedOrigin) && (string.Equals(validatedOrigin.Scheme, Uri.UriSchemeHttps) || string.Equals(validatedOrigin.Scheme, Uri.UriSchemeHttp)) && string.Equals(validatedOrigin.AbsolutePath, "/") && string.Equals(validatedOrigin.Query, "") && string.Equals(validatedOrigin.Fragment, "") && string.Equals(validatedOrigin.UserInfo, "")))
                {
                    publicOrigin = validatedOrigin.GetLeftPart(UriPartial.Authority);
                }
                else
                {
                    // Thrown while currentDocument still holds the sentinel, so the catch block
                    // rethrows it instead of mapping it to a document error.
                    throw new InvalidDataException("Trusted public origin is invalid.");
                }
                // Keeps entries whose repo path (Item3) is the grammar file or whose id (Item1)
                // starts with the st-expression examples prefix. List order is preserved, and that
                // order fixes the one-based numbering used in both the manifest and the markers.
                FSharpList<Tuple<string, string, string>> selectedDocuments = ListModule.Filter(FSharpFunc<Tuple<string, string, string>, bool>.FromConverter(document => string.Equals(document.Item3, "melronor-kb/ds2-dsl/v2/grammar/ds2-dslv2.mono.bnf") || document.Item1.StartsWith("examples/st-expression/", StringComparison.Ordinal)), aiStartDocuments);
                FSharpList<Tuple<string, string, string, byte[], string, string>> loadedDocuments = ListModule.Map(FSharpFunc<Tuple<string, string, string>, Tuple<string, string, string, byte[], string, string>>.FromConverter(document =>
                {
                    string documentId = document.Item1;
                    string title = document.Item2;
                    string repoPath = document.Item3;
                    // Set before resolving or opening the file, so any exception raised for this
                    // document is reported under its id.
                    currentDocument.contents = documentId;
                    string? resolvedPath = resolveRepoAssetPath.Invoke(repoPath);
                    // A null, empty or whitespace path raises FileNotFoundException, an
                    // IOException, which the catch block maps to "unavailable".
                    if (string.IsNullOrWhiteSpace(resolvedPath))
                    {
                        throw new FileNotFoundException(new StringBuilder("Required public document '").Append(documentId).Append("' was not found.").ToString());
                    }
                    byte[] bytes;
                    using (FileStream stream = new FileStream(resolvedPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        long length = stream.Length;
                        // Only files from 1 byte to 1 MiB (1048576) are loaded. An empty file or
                        // one of 1048577 bytes throws InvalidDataException, which is mapped
                        // because currentDocument now holds this id.
                        if (length >= 1L && length <= 1048576L)
                        {
                            bytes = new byte[(int)length];
                            // ReadExactly fills the whole buffer or throws EndOfStreamException,
                            // itself an IOException, if the file ends early.
                            stream.ReadExactly(bytes);
                            // The decoded string is discarded, and the call exists only to reject
                            // non-UTF-8 content before it enters the bundle.
                            utf8Strict.GetString(bytes);
                            // Hashes the raw file bytes and formats each byte as two lowercase hex
                            // digits after "sha256:" (byte 0x0A becomes "0a"), giving 7 + 64 = 71
                            // characters.
                            string sha256 = SHA256.HashData(bytes).Aggregate(new StringBuilder("sha256:"), (StringBuilder builder, byte x) => builder.AppendFormat("{0:x2}", x), builder => builder.ToString());
                            string lang = languageForDocument(repoPath);
                            return Tuple.Create(documentId, title, repoPath, bytes, lang, sha256);
                        }
                        else
                        {
                            throw new InvalidDataException(new StringBuilder("AI-start document is empty or too large: ").Append(documentId).ToString());
                        }
                    }
                }), selectedDocuments);
                // Sums raw document sizes with checked arithmetic. An int overflow throws
                // OverflowException, which none of the catch cases maps, so it propagates.
                int totalPayloadBytes = loadedDocuments.Aggregate(0, (int acc, Tuple<string, string, string, byte[], string, string> document) => checked(acc + document.Item4.Length));
                // The 2 MiB cap covers document bodies only, not header or markers. Three files of
                // 1 MiB each pass the per-file check but total 3145728 bytes and are rejected
                // here.
                if (totalPayloadBytes > 2097152)
                {
                    throw new InvalidDataException("Public bundle is too large.");
                }
                // Uses a fixed placeholder when no build commit is supplied. The same text appears
                // in the manifest and, HTML-encoded, in the page summary.
                string build = OptionModule.IsSome(buildCommitOpt) ? buildCommitOpt.Value : "UNKNOWN (assembly commit unavailable)";
                JsonObject json = new JsonObject();
                json["schema"] = "melronor-ai-start/1";
                json["specVersion"] = "DS2-SPEC-V2.0";
                json["languageVersion"] = "ds2/v2";
                json["buildCommit"] = build;
                json["generatedDraftStatus"] = "UNVERIFIED_DRAFT";
                json["compiledByThisGet"] = false;
                json["scope"] = "PUBLIC_DSL_AUTHORING_DOCUMENTS_ONLY";
                JsonArray jsonArray = new JsonArray();
                FSharpList<Tuple<int, Tuple<string, string, string, byte[], string, string>>> indexedDocuments = ListModule.Indexed(loadedDocuments);
                foreach (Tuple<int, Tuple<string, string, string, byte[], string, string>> item in indexedDocuments)
                {
                    string title = item.Item2.Item2;
                    string repoPath = item.Item2.Item3;
                    int index = item.Item1;
                    string documentId = item.Item2.Item1;
                    string sha256 = item.Item2.Item6;
                    byte[] bytes = item.Item2.Item4;
                    JsonObject documentJson = new JsonObject();
                    // One-based, matching the numbers in the BEGIN/END markers of the text bundle.
                    documentJson["index"] = index + 1;
                    documentJson["document_id"] = documentId;
                    documentJson["title"] = title;
                    documentJson["repoPath"] = repoPath;
                    documentJson["bytes"] = bytes.Length;
                    documentJson["sha256"] = sha256;
                    // Receives the language recomputed from the repo path together with this
                    // entry, before the entry is appended to the array.
                    setProfileMetadata(languageForDocument(repoPath), documentJson);
                    jsonArray.Add(documentJson);
                }
                json["documents"] = jsonArray;
                // Indented JSON may use the platform newline, so CRLF is normalized to LF. This
                // keeps the bundle bytes and their hash the same across operating systems and
                // consistent with the LF-joined header.
                string jsonText = json.ToJsonString(new JsonSerializerOptions
                {
                    WriteIndented = true
                }).Replace("\r\n", "\n");
                // Joined with "\n". The final empty element leaves exactly one newline after the
                // Manifest heading, so the JSON starts on the next line.
                string header = string.Join("\n", new string[]
                {
                    "# DS Studio — GET-only DSLText authoring kit",
                    "",
                    "UNVERIFIED_DRAFT — Reading documents is not compilation, runtime verification, adoption or user acceptance.",
                    "이 페이지는 GET만 가능한 AI가 읽을 수 있는 공개 작성 자료입니다. JavaScript나 MCP 연결 없이 본문을 읽을 수 있습니다.",
                    "",
                    "## Choose the available path",
                    "1. GET-only web AI: read the exact grammar and documents below, then return the COMPLETE edited DSLText as UNVERIFIED_DRAFT. Keep unresolved requirements as questions. Do not invent a compiler receipt, READY, registration or 100% validity.",
                    "2a. Public Web MCP (11 read-only tools; +5 stateless 3D precheck & Build Show HTML tools via headerless /mcp/zero-retention or X-Melronor-Remote-Opt-In: zero-retention with 0 bytes retained): use docs_search/docs_read, melronor.examples.list/get, melronor.library.search/get, and melronor.scene.build_show_demo on /mcp; for 7-brand PLC/AASX or private workspaces, compile locally at /play#source (Browser WASM) or via Local stdio MCP.",
                    "2b. Local stdio MCP (Melronor.Authoring --stdio or verified owner): use docs_search/docs_read and compile/verify the exact complete generated source with melronor.compile and melronor.verify.run. A previous example's receipt does not validate your edited source.",
                    string.Concat("3. Browser fallback: the user opens ", publicOrigin, "/play#source, pastes only the complete generated DSLText or selects its .ds2 file into the DS2 Code Editor, and explicitly clicks '적용 · 재검사' (Ctrl+Enter). That action runs a real local Browser WASM compile and check. Review the result; use explicit verification and adoption separately."),
                    "",
                    "ALL new DSL authoring (including photo/layout/MC-chart requests) MUST start with 'ds2 v2;' (DS2-SPEC-V2.0: project Name { active MainCtrl; system MainCtrl { flow 동작 { work 작업 { duration 1000ms; } } } }). NEVER generate 'ds2 v1;' or 'passive system' for new requests unless maintaining an existing ds2 v1; file, and NEVER invent non-existent 'sys { F = {...} P = {...} D = {...} }' or 'period =' shorthand. The official starter is document_id examples/st-expression/st-conditions-v2.ds2; legacy v1 examples are labeled separately.",
                    "A compile receipt proves syntax/static checks for that exact source only. It does not prove the user's goal, all runtime behavior or physical equipment acceptance. If you cannot submit the source to a real compiler, retain UNVERIFIED_DRAFT.",
                    "Never put private DSLText, prompts, credentials or workspace identifiers into a URL. This document endpoint accepts no source, file path or workspace input and performs no compile or project change.",
                    string.Concat("Plain-text copy/download: ", publicOrigin, "/ai-start.txt"),
                    "For 3D, discover actual catalog entries via public library endpoints, resolve their immutable package/version/digests and reuse those models. Do not invent device blocks, SDK function signatures, local paths, geometry or control bindings. Layout request JSON is not editable sealed SDF.",
                    "Some clients block URLs, truncate source collection or cannot read attachments. Server availability does not guarantee every external AI can access or follow this bundle. Check every manifest byte count and hash before claiming the bundle is complete.",
                    "",
                    "## Manifest (hashes describe exact raw document bytes)",
                    ""
                });

                // Byte segments in output order: header plus manifest, then, for each document,
                // opening marker, raw body and closing marker.
                List<byte[]> parts = new List<byte[]>();
                string str = string.Concat(header, jsonText, "\n");
                parts.Add(utf8Strict.GetBytes(str));
                foreach (Tuple<int, Tuple<string, string, string, byte[], string, string>> item in indexedDocuments)
                {
                    string repoPath = item.Item2.Item3;
                    int index = item.Item1;
                    string documentId = item.Item2.Item1;
                    string sha256 = item.Item2.Item6;
                    byte[] bytes = item.Item2.Item4;
                    // The opening marker repeats the id, language, byte count and hash from the
                    // manifest, and a blank line separates it from the body so readers can verify
                    // each document in place.
                    string str2 = string.Concat("\n===== BEGIN MELRONOR DOCUMENT ", (index + 1).ToString(), " =====\ndocument_id: ", documentId, "\nlanguageVersion: ", languageForDocument(repoPath), "\nbytes: ", bytes.Length.ToString(), "\nsha256: ", sha256, "\n\n");
                    parts.Add(utf8Strict.GetBytes(str2));
                    // The raw bytes are appended unchanged, so the marker's sha256 and byte count
                    // describe exactly what follows.
                    parts.Add(bytes);
                    str2 = string.Concat("\n===== END MELRONOR DOCUMENT ", (index + 1).ToString(), " =====\n");
                    parts.Add(utf8Strict.GetBytes(str2));
                }
                byte[][] array = parts.ToArray();
                // Flattens all segments into one array, and the bundle digest is computed over
                // this exact sequence.
                byte[] bundleBytes = ArrayModule.Concat(array);
                // DocumentSectionRenderer.Instance is called with each document's zero-based index
                // and tuple, and its outputs are joined with newlines below.
                FSharpList<string> documentSections = ListModule.MapIndexed(DocumentSectionRenderer.Instance, loadedDocuments);
                string sectionsHtml = string.Join("\n", documentSections);
                // The origin is HTML-encoded before being placed inside href attributes, and the
                // build text is encoded the same way in the summary.
                string encodedOrigin = WebUtility.HtmlEncode(publicOrigin);
                string navigation = string.Concat("<nav><a href=\"", encodedOrigin, "/ai-start.txt\" download=\"melronor-ai-start.txt\">전체 본문 TXT 다운로드</a><a href=\"", encodedOrigin, "/play#source\">작성한 DSLText를 브라우저에서 검토</a><a href=\"", encodedOrigin, "/mcp-guide\">연결 가능한 MCP 안내</a></nav>");
                string summary = string.Concat("<p class=\"metadata\">실행본: ", WebUtility.HtmlEncode(build), " · DS2-SPEC-V2.0 (v2.0.0) / ds2/v2 + legacy ds2/v1 · 공개 작성 문서 ", loadedDocuments.Length.ToString(), "개</p>");
                // The page shows the same header and manifest as the text bundle, encoded inside a
                // pre element, followed by the per-document sections.
                string html = string.Join("\n", new string[]
                {
                    "<!doctype html><html lang=\"ko\"><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width,initial-scale=1\"><title>DS Studio · AI 작성 자료와 실제 검증</title>",
                    "<style>body{font:16px/1.7 system-ui,sans-serif;max-width:1000px;margin:auto;padding:24px;color:#222;background:#fff}a{color:#553696}pre{white-space:pre-wrap;overflow-wrap:anywhere;background:#f5f4f7;padding:16px;border:1px solid #ddd;border-radius:8px;font:13px/1.7 ui-monospace,monospace}.status{padding:12px;background:#fff6da;border:1px solid #dcc880}.metadata{font-size:12px;overflow-wrap:anywhere}nav{display:flex;flex-wrap:wrap;gap:16px}h2{margin-top:32px}@media(prefers-color-scheme:dark){body{color:#eee;background:#17171b}a{color:#cdb7ed}pre{background:#222228;border-color:#414149}.status{background:#302a1e;border-color:#7b6b3a}}</style></head><body>",
                    "<h1>AI가 읽는 DSLText 작성 자료</h1><p class=\"status\"><strong>UNVERIFIED_DRAFT</strong> · 문서 읽기 ≠ 컴파일 ≠ 실행 검증 ≠ 반영·사용자 인수</p>",
                    navigation,
                    "<p>이 문서는 JavaScript 없이 전체 본문을 제공합니다. GET만 가능한 AI는 자료를 읽고 전체 DSLText를 미검증 초안으로 작성합니다. 사용자는 브라우저 편집기에 붙여 넣은 뒤 직접 검토 버튼을 눌러 실제 컴파일 결과를 확인합니다. URL에 원문을 넣거나 프로젝트를 자동 변경하지 않습니다.</p>",
                    "<p><strong>모든 신규 공정·사진·MC 차트 작성의 기본 헤더는 <code>ds2 v2;</code> (<code>DS2-SPEC-V2.0</code>: <code>project 이름 { active 제어기; system 제어기 { flow → work } }</code>)입니다.</strong> 기존 <code>ds2 v1;</code> 파일 유지 요청이 아닌 한 <code>ds2 v1;</code>이나 <code>passive system</code>을 새로 생성하지 마세요. 또한 <code>sys { F = {...} P = {...} D = {...} }</code>·<code>period =</code> 같은 비표준 축약형은 DS2 문법이 아니므로 절대 만들지 마세요. 정식 시작 원문은 <code>examples/st-expression/st-conditions-v2.ds2</code>입니다. 문서별 프로필을 확인하고 사용자 요구 충족·실제 설비 동작은 별도로 인수합니다.</p>",
                    "<p>서버가 응답해도 모든 웹 AI의 접근·전문 수집을 보장하지는 않습니다. 제한된 클라이언트에서는 TXT 파일을 내려받아 전달하고, 문서별 크기와 해시로 누락을 확인하세요.</p>",
                    summary,
                    string.Concat("<h2>읽기·작성·검증 순서와 원문 manifest</h2><pre>", WebUtility.HtmlEncode(string.Concat(header, jsonText)), "</pre>"),
                    sectionsHtml,
                    "</body></html>"
                });
                // Both digests use the same "sha256:" plus lowercase hex format as the
                // per-document hashes. The HTML digest covers the strict UTF-8 encoding of the
                // page string.
                return FSharpResult<AiStartBundle, Tuple<string, string>>.NewOk(new AiStartBundle(
                    bundleBytes,
                    html,
                    "sha256:" + Convert.ToHexString(SHA256.HashData(bundleBytes)).ToLowerInvariant(),
                    "sha256:" + Convert.ToHexString(SHA256.HashData(utf8Strict.GetBytes(html))).ToLowerInvariant()
                ));
            }
            catch (Exception exception)
            {
                // Any IOException (including FileNotFoundException and EndOfStreamException) is
                // mapped. InvalidDataException is mapped only once a document has been started,
                // which leaves the origin failure to be rethrown.
                if (exception is IOException || (exception is InvalidDataException && !string.Equals(currentDocument.contents, "public-document-bundle")))
                {
                    return FSharpResult<AiStartBundle, Tuple<string, string>>.NewError(new Tuple<string, string>("AI_START_DOCUMENT_UNAVAILABLE", string.Concat("Required public document '", currentDocument.contents, "' is unavailable or exceeds the bundle limit.")));
                }
                // Raised when opening the FileStream is denied, and reported as unreadable under
                // the current document id.
                if (exception is UnauthorizedAccessException)
                {
                    return FSharpResult<AiStartBundle, Tuple<string, string>>.NewError(new Tuple<string, string>("AI_START_DOCUMENT_UNAVAILABLE", string.Concat("Required public document '", currentDocument.contents, "' cannot be read.")));
                }
                // Comes from the strict decode check, so the message names the document whose
                // bytes are not valid UTF-8.
                if (exception is DecoderFallbackException)
                {
                    return FSharpResult<AiStartBundle, Tuple<string, string>>.NewError(new Tuple<string, string>("AI_START_DOCUMENT_UNAVAILABLE", string.Concat("Required public document '", currentDocument.contents, "' is not valid UTF-8.")));
                }
                // All other exceptions, including the origin failure and OverflowException,
                // propagate with their original stack trace.
                throw;
            }
        }
    }
}
