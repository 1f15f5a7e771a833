/*
 * Builds one markdown string: the MCP guide text chosen by the remote and owner flags, then a
 * catalogue heading, the build commit and the default spec line. After that it adds one block per
 * catalogue descriptor whose content file exists, giving the document's read and portal links and
 * a capped list of its sections with line ranges. Descriptors whose resolved path has no file are
 * skipped with no output.
 */
using System;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostDocsEngine
{
    /// Build the authoritative canonical markdown string by merging embedded MCP guide rules with active Diataxis catalogue sections.
    public static string buildLlmsFullMarkdownForScope(
        bool isRemoteHttp,
        bool isVerifiedOwner,
        FSharpOption<string> buildCommitOpt,
        FSharpFunc<string, string> resolveRepoAssetPath)
    {
        var sb = new StringBuilder();
        sb.Append(HostMcpSpecs.mcpGuideMarkdownFor(isRemoteHttp, isVerifiedOwner));
        sb.Append("\n## 5. Full Canonical Document & Section Catalogue (`llms-full.txt`)\n\n");
        
        // A null F# option is how None arrives in C#, so a missing commit prints the "UNKNOWN"
        // text instead of throwing.
        string indexCommit = buildCommitOpt == null ? "UNKNOWN (assembly commit unavailable)" : buildCommitOpt.Value;
        sb.Append($"- **Active Build Commit**: `{indexCommit}`\n");
        sb.Append("- **Active Default Spec & Language (All New Authoring)**: `DS2-SPEC-V2.0` (`ds2/v2`, mandatory header `ds2 v2;` — never generate `ds2 v1;` or `sys/F/P/D/period=` shorthand for new requests; `DS2-SPEC-V1.1` / `ds2/v1` is preserved strictly for existing v1 file compatibility)\n\n");

        var descriptors = getDiataxisCatalogDescriptorsForScope(true);
        // The list is walked with HeadOrDefault and TailOrNull until IsEmpty. Tuple fields are
        // positional: Item1 id, Item2 category, Item3 title, Item4 quadrant, Item5 relative path.
        while (!descriptors.IsEmpty)
        {
            var tuple = descriptors.HeadOrDefault;
            var cat = tuple.Item2;
            var contentRel = tuple.Item5;
            var docId = tuple.Item1;
            var quad = tuple.Item4;
            var title = tuple.Item3;
            
            var absPath = resolveRepoAssetPath.Invoke(contentRel);
            if (System.IO.File.Exists(absPath))
            {
                var rawContent = System.IO.File.ReadAllText(absPath, Encoding.UTF8);
                var cleanContent = sanitizePublicDocContent(docId, rawContent);
                // Only the sanitized text reaches the parser, so the section ranges come from it,
                // not from the raw file.
                var sections = parseDocSections(cat, contentRel, cleanContent);
                
                sb.Append($"### [{docId}] {cat} ({quad} / `{title}`)\n");
                sb.Append($"- **Read URL**: `https://docs-portal.example/api/docs/read?document_id={docId}`\n");
                sb.Append($"- **Portal URL**: `https://docs-portal.example/ui/wiki?doc={docId}`\n");
                
                sb.Append("- **Sections**:\n");
                // Truncate keeps at most the first 25 sections. With 40 sections, 25 bullets
                // appear and nothing marks the 15 dropped.
                var truncSecs = Microsoft.FSharp.Collections.ListModule.Truncate(25, sections);
                while (!truncSecs.IsEmpty)
                {
                    var s = truncSecs.HeadOrDefault;
                    sb.Append($"  - `{s.Item2}` (`L{s.Item4}-L{s.Item5}`)\n");
                    truncSecs = truncSecs.TailOrNull;
                }
                sb.Append("\n");
            }
            
            descriptors = descriptors.TailOrNull;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Same output with the scope fixed to non-remote and verified owner.
    /// </summary>
    public static string buildLlmsFullMarkdown(FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath)
    {
        return buildLlmsFullMarkdownForScope(false, true, buildCommitOpt, resolveRepoAssetPath);
    }

    public static FSharpList<Tuple<string, string, string>> aiStartDocuments => global::Serialization.DocIndex.DocEntries;
}
