/*
 * Builds a JSON catalog of documentation files grouped into fixed categories, and splits single
 * documents into sections by heading, keeping both results in caches shared through
 * Serialization.DocIndex. getDocsCatalogJsonForScope gets a catalog from getDocsCatalogJsonLegacy,
 * which returns a deep copy of a cached catalog or has BuildDocsCatalogJson assemble one from the
 * scope's descriptors, and then adds per-call fields to that copy. getCachedDocParsed reads a
 * file, sanitizes it for the public scope, and splits it through parseDocSections and
 * ParseMarkdownSections, reusing the result while the file's last-write time stays the same. A
 * section is a tuple of level, title, anchor, 1-based start line, inclusive end line and body
 * text.
 */
namespace Melronor.Host
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Text;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Core.CompilerServices;
    using Microsoft.FSharp.Collections;
    
    public static partial class HostDocsEngine
    {
        /// <summary>
        /// Uses the non-public scope. In each descriptor BuildDocsCatalogJson reads the id, title
        /// and category from the first three items and the repository path from the fifth.
        /// </summary>
        public static FSharpList<Tuple<string, string, string, string, string, FSharpList<string>>> getDiataxisCatalogDescriptors()
        {
            return HostDocsEngine.getDiataxisCatalogDescriptorsForScope(false);
        }

        /// <summary>
        /// Takes lines already split on '\n'. Only the no-heading fallback uses content, so the
        /// caller decides its line endings.
        /// </summary>
        internal static FSharpList<Tuple<int, string, string, int, int, string>> ParseMarkdownSections(string docTitle, string content, string[] lines)
        {
            // Parse markdown headings into H1-H4 sections
            var headings = new List<Tuple<int, string, string, int>>();
            // Lines between a pair of ``` lines are code, so a '#' inside a code block never
            // starts a section.
            bool inFence = false;
            
            for (int i = 0; i < lines.Length; i++)
            {
                string rawLine = lines[i];
                string trimmed = rawLine.TrimStart();
                
                // The fence line itself is never taken as a heading, and the flag flips each time,
                // so an unclosed fence hides every heading after it.
                if (trimmed.StartsWith("```"))
                {
                    inFence = !inFence;
                }
                else if (!inFence && trimmed.StartsWith("#"))
                {
                    int level = 0;
                    while (level < trimmed.Length && trimmed[level] == '#')
                    {
                        level++;
                    }
                    
                    // A heading needs one to four '#' followed by a space after leading whitespace
                    // is trimmed. For example, "## Setup" is level 2, while "#Setup", a bare "#"
                    // and "##### Deep" are skipped. Headings with an empty title are also dropped.
                    if (level >= 1 && level <= 4 && level < trimmed.Length && trimmed[level] == ' ')
                    {
                        string title = trimmed.Substring(level + 1).Trim();
                        if (!string.IsNullOrEmpty(title))
                        {
                            string anchor = slugifyAnchor(title);
                            headings.Add(new Tuple<int, string, string, int>(level, title, anchor, i + 1));
                        }
                    }
                }
            }
            
            if (headings.Count == 0)
            {
                // No headings found — single section covering entire file
                return FSharpList<Tuple<int, string, string, int, int, string>>.Cons(
                    new Tuple<int, string, string, int, int, string>(1, docTitle, slugifyAnchor(docTitle), 1, lines.Length, content),
                    FSharpList<Tuple<int, string, string, int, int, string>>.Empty);
            }
            
            var sectionsList = new ListCollector<Tuple<int, string, string, int, int, string>>();
            for (int idx = 0; idx < headings.Count; idx++)
            {
                var current = headings[idx];
                int startLine = current.Item4;
                int level = current.Item1;
                string title = current.Item2;
                string anchor = current.Item3;
                
                // Calculate end line: line before the next heading, or EOF
                int endLine;
                if (idx + 1 < headings.Count)
                {
                    var next = headings[idx + 1];
                    endLine = Math.Max(startLine, next.Item4 - 1);
                }
                else
                {
                    endLine = lines.Length;
                }
                
                // Extract body from startLine through endLine (inclusive)
                int bodyStartIdx = startLine - 1;
                // The body starts at the heading line, so each section's text includes its own
                // heading. Deeper headings end their parent section rather than nesting inside it.
                int bodyEndIdx = endLine - 1;
                int bodyCount = bodyEndIdx - bodyStartIdx + 1;
                if (bodyCount < 0) bodyCount = 0;
                
                string[] bodyArray = new string[bodyCount];
                for (int i = 0; i < bodyCount; i++)
                {
                    bodyArray[i] = lines[bodyStartIdx + i];
                }
                
                sectionsList.Add(new Tuple<int, string, string, int, int, string>(
                    level,
                    title,
                    anchor,
                    startLine,
                    endLine,
                    string.Join("\n", bodyArray)));
            }
            
            // Sections stay in document order, the order the headings were found.
            return sectionsList.Close();
        }

        public static FSharpList<Tuple<int, string, string, int, int, string>> parseDocSections(string docTitle, string repoPath, string content)
        {
            // Splitting on '\n' after turning CRLF into LF gives one entry per line, including a
            // final empty entry when the text ends with a newline.
            string[] lines = content.Replace("\r\n", "\n").Split(new char[] { '\n' });
            // Only ".md" paths are split by heading, matched case-insensitively. Other files
            // become one section titled by docTitle.
            if (repoPath.EndsWith(".md", StringComparison.OrdinalIgnoreCase))
            {
                return ParseMarkdownSections(docTitle, content, lines);
            }
            else
            {
                // Non-markdown — single section covering entire file
                return FSharpList<Tuple<int, string, string, int, int, string>>.Cons(
                    new Tuple<int, string, string, int, int, string>(1, docTitle, slugifyAnchor(docTitle), 1, lines.Length, content),
                    FSharpList<Tuple<int, string, string, int, int, string>>.Empty);
            }
        }

        /// <summary>
        /// Shared parse cache keyed by scope, document id and full path. Each value holds the
        /// file's last-write ticks, the content, the sections and the lines.
        /// </summary>
        internal static ConcurrentDictionary<string, Tuple<long, string, FSharpList<Tuple<int, string, string, int, int, string>>, string[]>> parsedDocCache
        {
            get { return Serialization.DocIndex.ParsedDocCache; }
        }

        /// <summary>
        /// Shared catalog cache keyed by scope and build commit. It holds snapshots that callers
        /// copy before use.
        /// </summary>
        internal static ConcurrentDictionary<string, JsonObject> docsCatalogCache
        {
            get { return Serialization.DocIndex.JsonDocCache; }
        }

        /// <summary>
        /// Returns the content, sections and lines for one document. A cached entry is used only
        /// when its stored ticks equal the file's current last-write ticks.
        /// </summary>
        internal static Tuple<string, FSharpList<Tuple<int, string, string, int, int, string>>, string[]> getCachedDocParsed(bool isPublicMcp, string docId, string title, string relPath, string fullPath)
        {
            long lastWriteTicks;
            try
            {
                var lastWrite = File.GetLastWriteTimeUtc(fullPath);
                lastWriteTicks = lastWrite.Ticks;
            }
            catch (Exception)
            {
                // If the timestamp cannot be read, 0 is used. That still matches a cache entry
                // stored with 0.
                lastWriteTicks = 0L;
            }
            long modTicks = lastWriteTicks;
            // The scope is part of the key, so sanitized public text and raw text are cached
            // separately for the same file.
            string key = (isPublicMcp ? "true" : "false") + "|" + docId + "|" + fullPath;
            Tuple<long, string, FSharpList<Tuple<int, string, string, int, int, string>>, string[]> cached;
            if (parsedDocCache.TryGetValue(key, out cached) && cached.Item1 == modTicks)
            {
                FSharpList<Tuple<int, string, string, int, int, string>> sections = cached.Item3;
                string[] cachedLines = cached.Item4;
                return new Tuple<string, FSharpList<Tuple<int, string, string, int, int, string>>, string[]>(cached.Item2, sections, cachedLines);
            }

            // Line endings are normalized before sanitizing and parsing, so the cached content,
            // sections and lines all share LF endings.
            string rawContent = File.ReadAllText(fullPath, System.Text.Encoding.UTF8).Replace("\r\n", "\n");
            string content;
            if (isPublicMcp)
                content = sanitizePublicDocContent(docId, rawContent);
            else
                content = rawContent;

            var newSections = parseDocSections(title, relPath, content);
            string[] lines = content.Split(new char[] { '\n' });
            // The entry is overwritten without locking. Two concurrent misses both parse, and the
            // last write wins.
            parsedDocCache[key] = new Tuple<long, string, FSharpList<Tuple<int, string, string, int, int, string>>, string[]>(
                modTicks,
                content,
                newSections,
                lines);
            return new Tuple<string, FSharpList<Tuple<int, string, string, int, int, string>>, string[]>(content, newSections, lines);
        }

        /// <summary>
        /// Builds the catalog from scratch, stores a deep copy under cacheKey, and returns the
        /// original for the caller to change.
        /// </summary>
        internal static JsonObject BuildDocsCatalogJson(bool isPublicMcp, FSharpFunc<string, string> resolveRepoAssetPath, string commitSha, string cacheKey)
        {
            var descriptors = HostDocsEngine.getDiataxisCatalogDescriptorsForScope(isPublicMcp);
            
            var categoriesJson = new JsonArray();
            // Categories appear in this fixed order as id, label and description. A descriptor
            // whose category is not one of these five never appears in the catalog.
            foreach (var pair in FSharpList<Tuple<string, string, string>>.Cons(
                new Tuple<string, string, string>("getting-started", "시작하기", "플랫폼 개요, DSL·EVDAZA 용어, 첫 실행 예제"),
                FSharpList<Tuple<string, string, string>>.Cons(
                    new Tuple<string, string, string>("guides", "작업별 가이드", "DSL 작성, EVDAZA 분석, PLC 출력, 3D 확인"),
                    FSharpList<Tuple<string, string, string>>.Cons(
                        new Tuple<string, string, string>("reference", "기술 참조", "언어 명세, API/MCP, 스키마, 오류 코드"),
                        FSharpList<Tuple<string, string, string>>.Cons(
                            new Tuple<string, string, string>("explanation", "설계 설명", "아키텍처, 실행 의미론, 설계 근거"),
                            FSharpList<Tuple<string, string, string>>.Cons(
                                new Tuple<string, string, string>("verification", "검증·운영", "검증 결과, 출시 기준, 장애 대응, 변경 이력"),
                                FSharpList<Tuple<string, string, string>>.Empty))))))
            {
                string catName = pair.Item2;
                string catId = pair.Item1;
                string catDesc = pair.Item3;
                
                var catObj = new JsonObject();
                catObj["id"] = JsonValue.Create(catId);
                catObj["title"] = JsonValue.Create(catName);
                catObj["description"] = JsonValue.Create(catDesc);
                
                var docsArray = new JsonArray();
                foreach (var docPair in descriptors)
                {
                    string docId = docPair.Item1;
                    string docTitle = docPair.Item2;
                    string docCat = docPair.Item3;
                    string docRepoPath = docPair.Item5;
                    
                    // The category must match exactly, case-sensitive, and all descriptors are
                    // scanned again for each category.
                    if (!string.Equals(docCat, catId))
                        continue;
                    
                    string docPath = resolveRepoAssetPath.Invoke(docRepoPath);
                    // Documents whose resolved file is missing are left out, so documentCount
                    // counts only files that exist at build time.
                    if (!File.Exists(docPath))
                        continue;
                    
                    var docObj = new JsonObject();
                    docObj["document_id"] = JsonValue.Create(docId);
                    docObj["title"] = JsonValue.Create(docTitle);
                    docObj["category"] = JsonValue.Create(docCat);
                    docObj["categoryLabel"] = JsonValue.Create(catName);
                    docObj["repoPath"] = JsonValue.Create(docRepoPath);
                    // Both links embed the escaped document id, pointing to the wiki view and the
                    // read API.
                    docObj["sourceUrl"] = JsonValue.Create("https://portal.example/ui/wiki?doc=" + Uri.EscapeDataString(docId));
                    docObj["apiReadUrl"] = JsonValue.Create("https://portal.example/api/docs/read?document_id=" + Uri.EscapeDataString(docId));
                    docsArray.Add(docObj);
                }
                
                catObj["documentCount"] = JsonValue.Create(docsArray.Count);
                catObj["documents"] = docsArray;
                categoriesJson.Add(catObj);
            }
            
            var root = new JsonObject();
            root["ok"] = JsonValue.Create(true);
            root["portalTitle"] = JsonValue.Create("DS Platform (DSL & EVDAZA) Wiki & Canonical Documentation Portal");
            root["specVersion"] = JsonValue.Create("DS2-SPEC-V1.1");
            root["languageVersion"] = JsonValue.Create("ds2/v1");
            root["releaseVersion"] = JsonValue.Create("1.1.0");
            root["buildCommit"] = JsonValue.Create(commitSha);
            root["sourceAuthority"] = JsonValue.Create("DSLText (ds2 v1;) — Single Editable Source of Truth; SDF (melronor-sdf/1.1) is Read-Only Compiler-Sealed");
            root["diataxisCategories"] = categoriesJson;
            
            // A clone goes into the cache so that later changes to the returned root, such as
            // those in getDocsCatalogJsonForScope, never reach the cached snapshot.
            docsCatalogCache[cacheKey] = root.DeepClone().AsObject();
            return root;
        }

        internal static JsonObject getDocsCatalogJsonLegacy(bool isPublicMcp, FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath)
        {
            // A null option means no commit. Concatenating null gives an empty string, so the key
            // becomes "true|" or "false|".
            string commitSha = buildCommitOpt == null ? null : buildCommitOpt.Value;
            string cacheKey = (isPublicMcp ? "true" : "false") + "|" + commitSha;
            
            // The key holds only the scope and commit, so a cached catalog is reused even if
            // document files change while the commit stays the same.
            if (docsCatalogCache.TryGetValue(cacheKey, out JsonObject cachedJson))
            {
                // Callers always get a private copy, so their changes never affect the cache.
                return cachedJson.DeepClone().AsObject();
            }

            return BuildDocsCatalogJson(isPublicMcp, resolveRepoAssetPath, commitSha, cacheKey);
        }

        /// <summary>
        /// Adds per-call fields on top of the copied catalog. Because these changes are made after
        /// the cache lookup, they are never stored in the cache.
        /// </summary>
        public static JsonObject getDocsCatalogJsonForScope(bool isPublicMcp, FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath)
        {
            var root = getDocsCatalogJsonLegacy(isPublicMcp, buildCommitOpt, resolveRepoAssetPath);
            
            // setDocumentMetadata is applied on every call, to both fresh and cached catalogs.
            setDocumentMetadata(root);
            
            var versions = new JsonArray();
            versions.Add(JsonValue.Create("DS2-SPEC-V1.1"));
            versions.Add(JsonValue.Create("DS2-SPEC-V2.0"));
            root["supportedSpecVersions"] = versions;
            
            // Repository paths are passed to stripRepoPathsForPublic only for the public scope,
            // after all other fields are set.
            if (isPublicMcp)
                stripRepoPathsForPublic(root);
            
            return root;
        }

        /// <summary>
        /// Non-public catalog, so repository paths stay in the output.
        /// </summary>
        public static JsonObject getDocsCatalogJson(FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath)
        {
            return HostDocsEngine.getDocsCatalogJsonForScope(false, buildCommitOpt, resolveRepoAssetPath);
        }
    }
}
