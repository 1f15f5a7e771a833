/*
 * Maps documentation paths and requested version strings to one of two DS2 language profiles,
 * "ds2/v1" or "ds2/v2", and prepares documents for public answers. Paths are normalized to forward
 * slashes and then matched exactly against fixed lists by the small list-scan helpers.
 * setDocumentMetadata walks a JSON tree and stamps each object that has a string repoPath with the
 * profile fields from setProfileMetadata. stripRepoPathsForPublic removes those paths again at any
 * depth. sanitizePublicDocContent trims two named documents to fixed sections and rewrites links
 * into ../src/ as inline code.
 */
using System;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
    public static partial class HostDocsEngine
    {
        public static bool isSupportedDocVersion(string verStr)
        {
            // A null input is treated as empty, so null, "" and the listed keywords are all
            // accepted.
            string lowerVer = (verStr ?? "").Trim().ToLowerInvariant();
            if (lowerVer == "" || lowerVer == "latest" || lowerVer == "default" || lowerVer == "current" || lowerVer == "auto" || lowerVer == "stable" || lowerVer == "experimental" ||
                lowerVer == "1" || lowerVer == "v1" || lowerVer == "1.0" || lowerVer == "1.1" || lowerVer == "1.1.0" || lowerVer == "v1.1" || lowerVer == "ds2" || lowerVer == "ds2v1" || lowerVer == "ds2/v1" || lowerVer == "ds2 v1" || lowerVer == "ds2 v1;" || lowerVer == "ds2-spec-v1.1" || lowerVer == "melronor-sdf/1.1" || lowerVer == "melronor-ir/1.0" || lowerVer == "melronor-mcp/1.0" ||
                lowerVer == "2" || lowerVer == "v2" || lowerVer == "2.0" || lowerVer == "2.0.0" || lowerVer == "2.0.0-dev" || lowerVer == "v2.0" || lowerVer == "ds2v2" || lowerVer == "ds2/v2" || lowerVer == "ds2 v2" || lowerVer == "ds2 v2;" || lowerVer == "ds2-spec-v2.0" || lowerVer == "ds2-spec-v1.2" || lowerVer == "1.2" || lowerVer == "1.2.0" || lowerVer == "1.2.0-dev")
            {
                return true;
            }
            // Anything not in the alias list is accepted only as a 2.x form, for example "2.5" or
            // "v2.10.3-dev"; "3.0" and "1.3" fail.
            return System.Text.RegularExpressions.Regex.IsMatch(lowerVer, @"^v?2\.\d+(?:\.\d+)?(?:-dev)?$");
        }

        /// <summary>
        /// Returns true when value equals some list element under ordinal, case-sensitive string
        /// equality, walking Head and Tail until the list is empty. An empty list gives false. The
        /// e argument is not read. The three helpers below work the same way.
        /// </summary>
        internal static bool ContainsVersionAlias<T>(string value, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                if (string.Equals(value, xs1.Head))
                {
                    return true;
                }
                xs1 = xs1.Tail;
            }
            return false;
        }

        internal static bool ContainsIntakePath<T>(string value, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                if (string.Equals(value, xs1.Head))
                {
                    return true;
                }
                xs1 = xs1.Tail;
            }
            return false;
        }

        internal static bool ContainsLanguageDoc<T>(string normalized, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                if (string.Equals(normalized, xs1.Head))
                {
                    return true;
                }
                xs1 = xs1.Tail;
            }
            return false;
        }

        internal static bool ContainsBridgeDoc<T>(string normalized, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                if (string.Equals(normalized, xs1.Head))
                {
                    return true;
                }
                xs1 = xs1.Tail;
            }
            return false;
        }

        internal static string languageForDocument(string path)
        {
            // Both "docs\\README.md" and "docs/README.md" become the same key. Matching after this
            // is exact and case-sensitive, so a leading "./" or different casing falls through to
            // ds2/v1.
            string normalized = path.Replace('\\', '/');

            // ST-expression 예제 및 intake 계약은 v2 언어 정본 경로입니다.
            if (normalized.StartsWith("examples/st-expression/", StringComparison.Ordinal) || isIntakeContract(normalized))
            {
                return "ds2/v2";
            }

            // Exact paths whose content is treated as v2. Any path matching neither this list, the
            // st-expression prefix nor an intake contract gets ds2/v1.
            string[] v2Docs = new[] {
                "grammar/ds2-v2.ebnf",
                "docs/08_SPEC-XILS_통합실행_PLC_HMI_RT_정본.md",
                "docs/AI-ST-EXPRESSION-GUIDE.md",
                "docs/studio-3d-authoring-kit.md",
                "docs/07_이미지_기반_DSL_생성지침.md",
                "wiki/week-005.md"
            };
            if (ContainsLanguageDoc(normalized, normalized, ListModule.OfArray(v2Docs)))
            {
                return "ds2/v2";
            }
            return "ds2/v1";
        }

        internal static bool isIntakeContract(string path)
        {
            string normalized = path.Replace('\\', '/');
            return ContainsIntakePath(normalized, normalized, ListModule.OfArray(new[] {
                "contracts/intake.schema.json",
                "contracts/intake-rules.json"
            }));
        }

        /// <summary>
        /// Lists documents that are exact-match members of a fixed set. Some of them, such as the
        /// week-005 wiki page, also appear in the v2 list used by languageForDocument.
        /// </summary>
        internal static bool isCrossVersionBridgeDoc(string path)
        {
            string normalized = path.Replace('\\', '/');
            return ContainsBridgeDoc(normalized, normalized, ListModule.OfArray(new[] {
                "docs/07_이미지_기반_DSL_생성지침.md",
                "docs/mcp-generative-guide.md",
                "wiki/mcp-entry-quickstart.md",
                "wiki/home.md",
                "wiki/week-005.md",
                "README.md",
                "docs/README.md",
                "docs/02_MELRONOR_이슈_제보_및_대응_가이드.md",
                "docs/02_SPEC-02_실행IR_5Zone_PLC코드젠_투영_증거.md",
                "docs/design/studio-surface-stability.md",
                "docs/design/export-generation-contract.md",
                "contracts/diagnostics.json",
                "contracts/intake.schema.json",
                "contracts/intake-rules.json"
            }));
        }

        /// <summary>
        /// Returns Some "ds2/v2" for v2 aliases and 2.x strings, null (the F# None value) for empty
        /// or generic keywords such as "latest", and Some "ds2/v1" for anything else. For example,
        /// " V2.3 " becomes "v2.3", which matches the regex and gives ds2/v2. "1.0" and unknown
        /// text such as "xyz" both give ds2/v1.
        /// </summary>
        internal static FSharpOption<string> requestedLanguage(string version)
        {
            string normalized = (version ?? "").Trim().ToLowerInvariant();
            
            // "1.2", "1.2.0" and "ds2-spec-v1.2" count as v2 here, just as isSupportedDocVersion
            // accepts them in its v2 group.
            FSharpList<string> v2Aliases = ListModule.OfArray(new[] {
                "2", "v2", "2.0", "2.0.0", "2.0.0-dev", "v2.0", "ds2v2", "ds2/v2", "ds2 v2", "ds2 v2;", "ds2-spec-v2.0", "ds2-spec-v1.2", "1.2", "1.2.0", "1.2.0-dev"
            });
            bool isV2 = ContainsVersionAlias(normalized, normalized, v2Aliases) || Regex.IsMatch(normalized, @"^v?2\.\d+(?:\.\d+)?(?:-dev)?$");

            if (isV2)
            {
                return FSharpOption<string>.Some("ds2/v2");
            }

            // This check runs only after the v2 test, so the keywords never hide a v2 match.
            if (normalized == "" || normalized == "latest" || normalized == "default" || normalized == "current" || normalized == "auto" || normalized == "stable" || normalized == "experimental")
            {
                return null;
            }
            return FSharpOption<string>.Some("ds2/v1");
        }

        internal static void setProfileMetadata(string language, JsonObject node)
        {
            // Only the exact, case-sensitive string "ds2/v2" selects the v2 values. Any other
            // language, including null, is stamped with the v1 spec and release.
            bool isV2 = string.Equals(language, "ds2/v2");
            node["specVersion"] = JsonValue.Create(isV2 ? "DS2-SPEC-V2.0" : "DS2-SPEC-V1.1");
            node["languageVersion"] = JsonValue.Create(language);
            node["releaseVersion"] = JsonValue.Create(isV2 ? "2.0.0" : "1.1.0");
            
            // sourceAuthority is rewritten only where the node already has it. It is never added.
            if (node.ContainsKey("sourceAuthority"))
            {
                node["sourceAuthority"] = JsonValue.Create("DSLText (" + (isV2 ? "ds2 v2;" : "ds2 v1;") + ") — Single Editable Source of Truth; SDF is Read-Only Compiler-Sealed");
            }
        }

        // Stamps every object that names a repoPath (the catalog's documents, search matches, a
        // read document) with the profile of that document; the legacy builders stamp ds2/v1.
        internal static void setDocumentMetadata(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                // Only a repoPath that is a JSON string triggers stamping. A number or an object
                // under that key is ignored, but its children are still walked.
                if (obj["repoPath"] is JsonValue rp && rp.TryGetValue<string>(out var path))
                {
                    setProfileMetadata(languageForDocument(path), obj);
                }
                // The entries are copied to a list before the loop, so the loop walks a fixed set
                // of entries. Nested objects that carry their own repoPath get their own profile,
                // which may differ from their parent's.
                foreach (var child in System.Linq.Enumerable.ToList(obj)) setDocumentMetadata(child.Value);
            }
            else if (node is JsonArray arr)
            {
                foreach (var child in arr) setDocumentMetadata(child);
            }
        }

        // Public MCP answers name no repository paths: every repoPath key is removed at any depth.
        internal static void stripRepoPathsForPublic(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                // The key is removed before the children are walked, so the path value itself is
                // never visited.
                obj.Remove("repoPath");
                foreach (var child in obj) stripRepoPathsForPublic(child.Value);
            }
            else if (node is JsonArray arr)
            {
                foreach (var child in arr) stripRepoPathsForPublic(child);
            }
        }

        /// <summary>
        /// Returns the set held by Serialization.DocIndex, read on each access.
        /// </summary>
        internal static FSharpSet<string> internalOnlyDocIds
        {
            get
            {
                return Serialization.DocIndex.DocIdSet;
            }
        }

        /// <summary>
        /// Returns the document name list from Serialization.DocIndex.
        /// </summary>
        internal static FSharpList<string> PublishedDocIds
        {
            get
            {
                return Serialization.DocIndex.DocumentNames;
            }
        }

        /// <summary>
        /// Builds an anchor from letters, digits and Hangul syllables. A run of separators becomes
        /// a single dash, and other punctuation is dropped. For example, "Hello, World! 2.0"
        /// becomes "hello-world-2-0": the comma and "!" vanish, and each space or "." after a kept
        /// character adds one dash. A heading with no kept characters, such as "--", returns
        /// "section".
        /// </summary>
        public static string slugifyAnchor(string heading)
        {
            StringBuilder sb = new StringBuilder();
            bool lastDash = false;
            string text = heading.Trim().ToLowerInvariant();
            int num = text.Length - 1;
            for (int i = 0; i <= num; i++)
            {
                char c = text[i];
                bool isHangul = c >= '가' && c <= '힣';
                if (char.IsLetterOrDigit(c) || isHangul)
                {
                    sb.Append(c);
                    lastDash = false;
                    continue;
                }
                bool isSeparator = c == ' ' || c == '-' || c == '_' || c == '.';
                // The sb.Length check keeps a slug from starting with a dash. Trailing dashes are
                // removed by the Trim below.
                if (isSeparator && sb.Length > 0 && !lastDash)
                {
                    sb.Append('-');
                    lastDash = true;
                }
            }
            text = sb.ToString().Trim('-');
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
            return "section";
        }

        public static string sanitizePublicDocContent(string docId, string rawContent)
        {
            // CRLF is normalized so the "\n## 3." style markers below also match Windows line
            // endings.
            string text = rawContent.Replace("\r\n", "\n");
            if (docId.Equals("ST-EXPR-SPEC", StringComparison.OrdinalIgnoreCase))
            {
                // The public ST-EXPR-SPEC text keeps only the span from the "### 2.4 " heading up
                // to the next "## 3." heading, under a fixed title. If either marker is missing or
                // the markers are out of order, the whole text is returned with only links
                // rewritten and no newline appended.
                int num = text.IndexOf("### 2.4 ", StringComparison.Ordinal);
                int num2 = text.IndexOf("\n## 3. ", StringComparison.Ordinal);
                if (num >= 0 && num2 > num)
                {
                    string text2 = text.Substring(num, num2 - num).Trim();
                    // The regex turns a markdown link into ../src/, such as
                    // "[Parser](../src/Parser.fs)", into "`Parser`". Other links are left alone.
                    return "# ST-EXPR-SPEC — DS2 v2 (ds2 v2;) ST 조건식 · 프랙탈 시스템 · 원점복귀 · 인터록 명세\n\n## 2. DS2 v2 언어 및 문법 규칙 (Language & Grammar Rules)\n\n" + Regex.Replace(text2, "\\[([^\\]]+)\\]\\(\\.\\./src/[^)]+\\)", "`$1`") + "\n";
                }
                return Regex.Replace(text, "\\[([^\\]]+)\\]\\(\\.\\./src/[^)]+\\)", "`$1`");
            }
            if (docId.Equals("SPEC-00", StringComparison.OrdinalIgnoreCase))
            {
                // SPEC-00 is cut before the module-architecture anchor, or before the "## 2."
                // heading when the anchor is absent.
                int num3 = text.IndexOf("\n<a id=\"module-architecture\"></a>", StringComparison.Ordinal);
                int num;
                if (num3 >= 0)
                {
                    num = num3;
                }
                else
                {
                    num = text.IndexOf("\n## 2. ", StringComparison.Ordinal);
                }
                int num4 = num;
                string text3;
                // A cut index of 0 or -1 keeps the whole text.
                if (num4 > 0)
                {
                    text3 = text.Substring(0, num4);
                }
                else
                {
                    text3 = text;
                }
                string text4 = text3;
                // The span from "### 1.2.1 " up to the five-axioms anchor (or "### 1.3 " when that
                // anchor is absent) is replaced by a horizontal rule. The span is removed only
                // when both markers are found and the end marker follows the start.
                int num5 = text4.IndexOf("\n### 1.2.1 ", StringComparison.Ordinal);
                int num6 = text4.IndexOf("\n<a id=\"five-axioms\"></a>", StringComparison.Ordinal);
                int num7;
                if (num6 >= 0)
                {
                    num7 = num6;
                }
                else
                {
                    num7 = text4.IndexOf("\n### 1.3 ", StringComparison.Ordinal);
                }
                int num8 = num7;
                string text5;
                if (num5 > 0 && num8 > num5)
                {
                    text5 = text4.Substring(0, num5).TrimEnd() + "\n\n---\n" + text4.Substring(num8);
                }
                else
                {
                    text5 = text4;
                }
                string text6 = text5;
                text = text6.TrimEnd();
                // Unlike the fallback paths, this branch trims trailing whitespace and ends the
                // result with exactly one newline.
                return Regex.Replace(text, "\\[([^\\]]+)\\]\\(\\.\\./src/[^)]+\\)", "`$1`") + "\n";
            }
            // Documents other than the two named ones keep their content unchanged, apart from
            // CRLF normalization and link rewriting.
            return Regex.Replace(text, "\\[([^\\]]+)\\]\\(\\.\\./src/[^)]+\\)", "`$1`");
        }
    }
}
