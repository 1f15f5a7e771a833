/*
 * Turns a documentation request into a JSON object wrapped in an F# Result, where an error is a
 * (code, message) pair. BuildDocumentResponse loads the parsed document through getCachedDocParsed
 * and builds a table of contents from its section list. It then resolves the section filter, in
 * order, to the whole document, a matched section, or a window around a matching line, and
 * otherwise to a not-found error. The resolved range goes to BuildDocumentJson, which pulls out
 * fenced code blocks and adds document metadata. searchDocsJsonLegacy only checks the version
 * string and then delegates to SearchDocs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostDocsEngine
    {
        /// <summary>
        /// verStr is used only for the support check; SearchDocs receives the query, category
        /// filter and limit but no version, and null as its last argument.
        /// </summary>
        internal static FSharpResult<JsonObject, Tuple<string, string>> searchDocsJsonLegacy(
            bool isPublicMcp,
            FSharpOption<string> buildCommitOpt,
            FSharpFunc<string, string> resolveRepoAssetPath,
            string queryStr,
            string verStr,
            string catFilter,
            int maxLimit)
        {
            if (!isSupportedDocVersion(verStr))
            {
                // The message is built with F# printf, with verStr filling the %s, and is returned
                // under the code DOCS-E404_VERSION_NOT_FOUND.
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(
                    new Tuple<string, string>(
                        "DOCS-E404_VERSION_NOT_FOUND",
                        PrintfModule.PrintFormatToStringThen(
                            (Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>)
                            new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>(
                                "Unsupported documentation version '%s'. Supported versions: DS2-SPEC-V1.1, DS2-SPEC-V2.0, ds2/v1, ds2/v2, 1.1.0, 2.0.0."))
                        .Invoke(verStr)));
            }

            return SearchDocs(
                isPublicMcp,
                buildCommitOpt,
                resolveRepoAssetPath,
                queryStr,
                catFilter,
                maxLimit,
                null);
        }

        /// <summary>
        /// Section tuples are read as Item1 level, Item2 title, Item3 anchor, Item4 1-based start
        /// line. The option must be Some, since Value is read directly; BuildDocumentResponse calls
        /// this only after a non-null index.
        /// </summary>
        internal static FSharpResult<Tuple<string, string, int, int, string>, Tuple<string, string>> ExtractSectionText(
            FSharpList<Tuple<int, string, string, int, int, string>> sections,
            string[] allLines,
            FSharpOption<int> secIdxOpt,
            Unit unitVar)
        {
            int secIdx = secIdxOpt.Value;
            var selSec = sections[secIdx];
            int selSecLevel = selSec.Item1;
            int startLine = selSec.Item4;
            string title = selSec.Item2;
            string anchor = selSec.Item3;

            // The default end is the last line, so a section with no later section of the same or
            // higher rank runs to the end of the document.
            int endLine = allLines.Length;
            bool malFound = false;
            // malFound keeps the first qualifying section; later iterations still run but change
            // nothing.
            for (int i = secIdx + 1; i <= sections.Length - 1; i++)
            {
                if (!malFound)
                {
                    var nextSec = sections[i];
                    int nextStart = nextSec.Item4;
                    int nextLevel = nextSec.Item1;
                    if (nextLevel <= selSecLevel)
                    {
                        // Math.Max keeps endLine from dropping below startLine when the next
                        // section starts on the same line.
                        endLine = Math.Max(startLine, nextStart - 1);
                        malFound = true;
                    }
                }
            }

            // Skip converts the 1-based start to a 0-based index, and Take counts up to endLine
            // capped at the array length. Start 10 and end 29 gives indexes 9 to 28, which is 20
            // lines.
            string joinedContent = string.Join("\n", allLines.Skip(Math.Max(startLine - 1, 0)).Take(Math.Min(endLine, allLines.Length) - Math.Max(startLine - 1, 0)));
            return FSharpResult<Tuple<string, string, int, int, string>, Tuple<string, string>>.NewOk(
                new Tuple<string, string, int, int, string>(title, anchor, startLine, endLine, joinedContent));
        }

        /// <summary>
        /// Builds a fixed window around one line index instead of a section, for filters that only
        /// match body text.
        /// </summary>
        internal static FSharpResult<Tuple<string, string, int, int, string>, Tuple<string, string>> ExtractLineMatchWindow(
            string[] allLines,
            string secFilter,
            FSharpOption<int> lineIdxOpt,
            Unit unitVar)
        {
            int lineIdx = lineIdxOpt.Value;
            // For lineIdx 20 in a 100-line file, ss is 15 and es is 75. Near the top, ss clamps to
            // 1, and near the bottom, es clamps to the line count.
            int ss = Math.Max(1, lineIdx - 5);
            int es = Math.Min(allLines.Length, lineIdx + 55);
            // The range (ss-1)..es is end-exclusive, so it yields the 1-based lines ss through es.
            string joinedContent = string.Join("\n", allLines[(ss - 1)..Math.Min(es, allLines.Length)]);
            // The curried printf is applied below as filter, start, end, giving a title such as
            // "Line match 'setup' (L15-L75)"; the anchor is the fixed "line-match".
            var labelEsc = PrintfModule.PrintFormatToStringThen(
                (Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>, Microsoft.FSharp.Core.Unit, string, string>)
                new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int, int>>(
                    "Line match '%s' (L%d-L%d)"));
            return FSharpResult<Tuple<string, string, int, int, string>, Tuple<string, string>>.NewOk(
                new Tuple<string, string, int, int, string>(
                    labelEsc.Invoke(secFilter).Invoke(ss).Invoke(es),
                    "line-match",
                    ss,
                    es,
                    joinedContent));
        }

        /// <summary>
        /// Reads ResultValue directly, so it expects an Ok result. BuildDocumentResponse returns
        /// every Error before calling it. The tuple is title, anchor, start, end, content.
        /// </summary>
        internal static FSharpResult<JsonObject, Tuple<string, string>> BuildDocumentJson(
            Dictionary<string, string> examplesMap,
            string commitSha,
            string title,
            string relPath,
            string docId,
            string catLabel,
            string catId,
            string rawContent,
            JsonArray tocArr,
            string secFilter,
            bool wantsFull,
            FSharpResult<Tuple<string, string, int, int, string>, Tuple<string, string>> resolvedSectionResult,
            Unit unitVar)
        {
            var resolvedSection = resolvedSectionResult.ResultValue;
            int resolvedStart = resolvedSection.Item3;
            string content = resolvedSection.Item5; // joinedContent
            string resolvedTitle = resolvedSection.Item1;
            string resolvedAnchor = resolvedSection.Item2;
            int resolvedEnd = resolvedSection.Item4;

            var blocksArr = new JsonArray();
            // A .ds2 file is treated as pure source, so the entire resolved content becomes one
            // ds2 example.
            if (relPath.EndsWith(".ds2", StringComparison.OrdinalIgnoreCase))
            {
                var bObj = new JsonObject();
                bObj["language"] = JsonValue.Create("ds2");
                bObj["code"] = JsonValue.Create(content);
                blocksArr.Add(bObj);
            }
            else
            {
                // A line starting with ``` after leading whitespace opens a block, and the next
                // such line closes it. Only lines between fences are kept. A fence left open at
                // the end produces no block.
                string[] lines = content.Split('\n', StringSplitOptions.None);
                bool inCode = false;
                string lang = "";
                var sb = new StringBuilder();
                foreach (string line in lines)
                {
                    string trLine = line.TrimStart();

                    if (trLine.StartsWith("```"))
                    {
                        if (!inCode)
                        {
                            inCode = true;
                            // "```ds2" gives the language "ds2". A bare fence gives an empty
                            // language, which is emitted as "text".
                            lang = trLine.Substring(3).Trim();
                            sb.Clear();
                            continue;
                        }

                        inCode = false;
                        var bObj = new JsonObject();
                        bObj["language"] = JsonValue.Create(string.IsNullOrEmpty(lang) ? "text" : lang);
                        // AppendLine adds a newline after every line, so TrimEnd drops the final
                        // one along with any trailing blank lines.
                        bObj["code"] = JsonValue.Create(sb.ToString().TrimEnd());
                        blocksArr.Add(bObj);
                    }
                    else if (inCode)
                    {
                        // The untrimmed line is appended so indentation inside code is preserved.
                        sb.AppendLine(line);
                    }
                }
            }

            var resultObj = new JsonObject();
            resultObj["document_id"] = JsonValue.Create(docId);
            resultObj["title"] = JsonValue.Create(title);
            resultObj["category"] = JsonValue.Create(catId);
            resultObj["categoryLabel"] = JsonValue.Create(catLabel);
            resultObj["repoPath"] = JsonValue.Create(relPath);
            
            // docId is percent-escaped for both URLs, while the anchor is inserted into the
            // fragment as it stands.
            var webQuery = Uri.EscapeDataString(docId);
            string webFrag = resolvedAnchor;
            resultObj["sourceUrl"] = JsonValue.Create(
                PrintfModule.PrintFormatToStringThen(
                    (Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>)
                    new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>(
                        "https://docs.example/ui/wiki?doc=%s#%s"))
                .Invoke(webQuery).Invoke(webFrag));
            resultObj["apiReadUrl"] = JsonValue.Create(
                PrintfModule.PrintFormatToStringThen(
                    (Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string>)
                    new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>(
                        "https://docs.example/api/docs/read?document_id=%s"))
                .Invoke(webQuery));

            // These version fields are fixed literals and do not reflect any requested version.
            resultObj["specVersion"] = JsonValue.Create("DS2-SPEC-V1.1");
            resultObj["languageVersion"] = JsonValue.Create("ds2/v1");
            resultObj["releaseVersion"] = JsonValue.Create("1.1.0");
            resultObj["buildCommit"] = JsonValue.Create(commitSha);
            // The hash covers the whole raw document, not just the returned section.
            resultObj["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(rawContent));
            resultObj["visibility"] = JsonValue.Create("public");
            // Reports "FULL" for whole-document reads and otherwise the trimmed filter, not the
            // resolved title.
            resultObj["sectionFilter"] = JsonValue.Create(wantsFull ? "FULL" : secFilter);
            resultObj["matchedSection"] = JsonValue.Create(resolvedTitle);
            resultObj["lineRange"] = JsonValue.Create(
                PrintfModule.PrintFormatToStringThen(
                    (Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string>)
                    new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, int>>(
                        "L%d-L%d"))
                .Invoke(resolvedStart).Invoke(resolvedEnd));
            
            // tocArr is attached directly, so a System.Text.Json node now has this object as its
            // parent and cannot be added elsewhere.
            resultObj["toc"] = tocArr;
            resultObj["examples"] = blocksArr;
            resultObj["minimalStarterExample"] = HostSerializers.buildMinimalStarterObj();
            resultObj["starterTemplate"] = HostSerializers.buildMinimalStarterObj();
            resultObj["exampleDetails"] = HostSerializers.buildExampleDetailsArray(examplesMap, false, null);
            
            // The content is the resolved section or window text, or the raw document when the
            // full document was requested.
            resultObj["content"] = JsonValue.Create(content);

            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(resultObj);
        }

        /// <summary>
        /// Resolves secRaw against the cached parse of the document at fullPath and returns either
        /// the document JSON or a (code, message) error.
        /// </summary>
        internal static FSharpResult<JsonObject, Tuple<string, string>> BuildDocumentResponse(
            bool isPublicMcp,
            Dictionary<string, string> examplesMap,
            string secRaw,
            string commitSha,
            string title,
            string relPath,
            string docId,
            string catLabel,
            string catId,
            string fullPath,
            Unit unitVar)
        {
            // The tuple is raw text, section list, and line array. The section tuples also carry
            // an end line in Item5, which is used for the table of contents.
            var parseRes = getCachedDocParsed(isPublicMcp, docId, title, relPath, fullPath);
            var sections = parseRes.Item2;
            var rawContent = parseRes.Item1;
            var allLines = parseRes.Item3;

            var tocArr = new JsonArray();
            var secPtr = sections;
            // Walks the F# list cell by cell; the empty list's cell has a null TailOrNull, which
            // ends the loop after the last real section.
            while (secPtr.TailOrNull != null)
            {
                var s = secPtr.HeadOrDefault;
                int sLevel = s.Item1;
                string sTitle = s.Item2;
                string sAnchor = s.Item3;
                int sStart = s.Item4;
                int sEnd = s.Item5;
                
                var tocObj = new JsonObject();
                tocObj["level"] = JsonValue.Create(sLevel);
                tocObj["title"] = JsonValue.Create(sTitle);
                tocObj["anchor"] = JsonValue.Create(sAnchor);
                tocObj["startLine"] = JsonValue.Create(sStart);
                tocObj["endLine"] = JsonValue.Create(sEnd);
                tocArr.Add(tocObj);
                
                secPtr = secPtr.TailOrNull;
            }

            // A null secRaw becomes "". Leading '#' characters are stripped, so "#intro" and
            // "intro" resolve the same way.
            string secFilter = secRaw?.Trim().TrimStart('#') ?? "";
            // An empty filter, "*" or "FULL" in any casing selects the whole document.
            bool wantsFull = string.IsNullOrEmpty(secFilter) || string.Equals(secFilter, "*") ||
                             secFilter.Equals("FULL", StringComparison.OrdinalIgnoreCase);

            FSharpResult<Tuple<string, string, int, int, string>, Tuple<string, string>> resolvedSectionResult;
            if (wantsFull)
            {
                resolvedSectionResult = FSharpResult<Tuple<string, string, int, int, string>, Tuple<string, string>>.NewOk(
                    new Tuple<string, string, int, int, string>("FULL", slugifyAnchor(title), 1, allLines.Length, rawContent));
            }
            else
            {
                // The lookup key is lowercased with a leading § removed, so "§Setup" becomes
                // "setup".
                string anchorLooK = secFilter.ToLowerInvariant().TrimStart('§').Trim();
                // Sections are tried with the heading predicate first and the contains predicate
                // second. If neither matches, the raw lines are searched, and the error is the
                // last resort.
                var idxOpt = ListModule.TryFindIndex(new SectionHeadingPredicate(anchorLooK), sections);

                FSharpOption<int> cIdxOpt1;
                if (idxOpt != null)
                {
                    // The found index is rewrapped as a fresh Some for the shared branch below.
                    var someVal = idxOpt as FSharpOption<int>;
                    cIdxOpt1 = FSharpOption<int>.Some(someVal.Value);
                }
                else
                {
                    cIdxOpt1 = ListModule.TryFindIndex(new SectionContainsPredicate(anchorLooK), sections);
                }

                if (cIdxOpt1 != null)
                {
                    resolvedSectionResult = ExtractSectionText(sections, allLines, cIdxOpt1, null);
                }
                else
                {
                    // ArrayModule.TryFindIndex returns a 0-based index, which
                    // ExtractLineMatchWindow uses as the center of its window.
                    var lIdx = ArrayModule.TryFindIndex(new ContainsLowerPredicate(anchorLooK), allLines);
                    if (lIdx != null)
                    {
                        resolvedSectionResult = ExtractLineMatchWindow(allLines, secFilter, lIdx, null);
                    }
                    else
                    {
                        // The hint lists the titles (second tuple item) of at most the first 20
                        // sections, separated by " | ".
                        string joinVal = string.Join(" | ",
                            ListModule.Map(TupleSecondSelector.Instance, ListModule.Truncate(20, sections)));

                        var fmtStr = PrintfModule.PrintFormatToStringThen(
                            (Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string>)
                            new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string, string>>(
                                "Section '%s' not found in document '%s'. Available sections: [%s]"))
                            .Invoke(secFilter).Invoke(docId).Invoke(joinVal);

                        resolvedSectionResult = FSharpResult<Tuple<string, string, int, int, string>, Tuple<string, string>>.NewError(
                            new Tuple<string, string>("DOCS-E404_SECTION_NOT_FOUND", fmtStr));
                    }
                }
            }

            // A Tag of 0 means Ok. An error is rewrapped unchanged into the JsonObject result type
            // because the two Result types differ.
            if (resolvedSectionResult.Tag != 0) // 0 = Ok, 1 = Error
            {
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(resolvedSectionResult.ErrorValue);
            }

            return BuildDocumentJson(
                examplesMap,
                commitSha,
                title,
                relPath,
                docId,
                catLabel,
                catId,
                rawContent,
                tocArr,
                secFilter,
                wantsFull,
                resolvedSectionResult,
                null);
        }
    }
}
