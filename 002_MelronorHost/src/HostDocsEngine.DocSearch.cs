/*
 * Searches the documentation catalog for a query and returns a JSON result wrapped in an F# Ok.
 * SearchDocs walks each catalog descriptor for the public or internal scope. It skips descriptors
 * outside the category filter or whose file is missing, and reads the parsed sections of the rest
 * through getCachedDocParsed. An empty or "*" query lists the first section of each document in
 * catalog order. Any other query scores every section by substring hits and keeps those scoring
 * above zero. Matches are then ordered, cut to maxLimit and packed with the category list from
 * getDocsCatalogJsonForScope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Host;

namespace Melronor.Host
{
  public static partial class HostDocsEngine
  {
    internal static FSharpResult<global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<string, string>> SearchDocs(bool isPublicMcp, FSharpOption<string> buildCommitOpt, FSharpFunc<string, string> resolveRepoAssetPath, string queryStr, string catFilter, int maxLimit, Unit unitVar)
    {
      string buildCommit;
      string commitValue;
      // An F# None option arrives as null, so a missing commit leaves buildCommit null, and that
      // null value is then put into every entry and the top-level result.
      if (buildCommitOpt == null)
      {
        commitValue = null;
      }
      else
      {
        commitValue = buildCommitOpt.Value;
      }
      buildCommit = commitValue;
      string q;
      string trimmed;
      // A null query is treated like an empty one, so it falls into the wildcard listing below.
      if (queryStr == null)
      {
        trimmed = "";
      }
      else
      {
        trimmed = queryStr.Trim();
      }
      q = trimmed;
      bool isStar;
      bool star;
      // Both an empty query and a lone "*" select the wildcard listing, which ignores scoring
      // entirely.
      if (global::System.String.IsNullOrEmpty(q))
      {
        star = true;
      }
      else
      {
        star = (global::System.String.Equals(q, "*"));
      }
      isStar = star;
      string ql = q.ToLowerInvariant();
      // Terms come from the lower-cased query split on spaces, tabs, commas, semicolons, slashes
      // and middle dots, with empty pieces dropped and duplicates removed, so "Setup, setup" gives
      // the single term "setup". A one-word query yields itself as its only term, so its hits
      // count both in the whole-query checks and again in the per-term loop.
      string[] terms = ArrayModule.Distinct((ql.Split(new[] { ' ', '\t', ',', ';', '/', '·'}, StringSplitOptions.RemoveEmptyEntries)));
      FSharpList<global::System.Tuple<string, string, string, string, string, FSharpList<string>>> catalog = getDiataxisCatalogDescriptorsForScope(isPublicMcp);
      var scored = new global::System.Collections.Generic.List<global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject>>();
      FSharpList<global::System.Tuple<string, string, string, string, string, FSharpList<string>>> _enum = catalog;
      FSharpList<global::System.Tuple<string, string, string, string, string, FSharpList<string>>> _tail = _enum.TailOrNull;
      // Walks the F# list cell by cell: the loop runs while the current cell has a tail, which
      // holds for each element cell and stops at the empty end cell.
      while(_tail != null)
      {
        var patternInput = _enum.HeadOrDefault;
        string title = patternInput.Item2;
        string rp = patternInput.Item5;
        string documentId = patternInput.Item1;
        string categoryLabel = patternInput.Item4;
        string category = patternInput.Item3;
        FSharpList<string> abbrevs = patternInput.Item6;
        // An empty or null catFilter keeps every category; otherwise the category must match
        // exactly, case included.
        if (string.IsNullOrEmpty(catFilter) || (global::System.String.Equals(category, catFilter)))
        {
          string fullPath = resolveRepoAssetPath.Invoke(rp);
          int exactBonus = 0;
          // Documents whose resolved file does not exist contribute nothing, neither to the
          // listing nor to scoring.
          if (global::System.IO.File.Exists(fullPath))
          {
            // Only the section list of the cached parse is used; each tuple is read below as
            // section title, anchor, start line, end line and content.
            FSharpList<global::System.Tuple<int, string, string, int, int, string>> ok = getCachedDocParsed(isPublicMcp, documentId, title, rp, fullPath).Item2;
            if (isStar)
            {
              // The wildcard listing shows only the first section of each document, with line
              // breaks flattened to spaces and the text cut to 240 characters plus an ellipsis.
              // These entries carry no score field, and their read link has no section parameter.
              global::System.Tuple<int, string, string, int, int, string> first = ok.Head;
              int sl = first.Item4;
              string sec = first.Item2;
              string content0 = first.Item6;
              string anchor0 = first.Item3;
              int el = first.Item5;
              string flat = content0.Replace("\r\n", " ").Replace("\n", " ").Trim();
              string snip0 = (flat.Length > 240 ? String.Concat(flat.Substring(0, 240), "..."):flat);
              global::System.Text.Json.Nodes.JsonObject wild0 = new global::System.Text.Json.Nodes.JsonObject
              {
                ["document_id"] = global::System.Text.Json.Nodes.JsonValue.Create(documentId),
                ["title"] = global::System.Text.Json.Nodes.JsonValue.Create(title),
                ["category"] = global::System.Text.Json.Nodes.JsonValue.Create(category),
                ["categoryLabel"] = global::System.Text.Json.Nodes.JsonValue.Create(categoryLabel),
                ["section"] = global::System.Text.Json.Nodes.JsonValue.Create(sec),
                ["anchor"] = global::System.Text.Json.Nodes.JsonValue.Create(anchor0),
                ["lineRange"] = global::System.Text.Json.Nodes.JsonValue.Create($"L{sl}-L{el}"),
                ["snippet"] = global::System.Text.Json.Nodes.JsonValue.Create(snip0),
                ["repoPath"] = global::System.Text.Json.Nodes.JsonValue.Create(rp),
                ["sourceUrl"] = global::System.Text.Json.Nodes.JsonValue.Create($"https://docs.example/ui/wiki?doc={Uri.EscapeDataString(documentId)}#{anchor0}"),
                ["apiReadUrl"] = global::System.Text.Json.Nodes.JsonValue.Create($"https://docs.example/api/docs/read?document_id={Uri.EscapeDataString(documentId)}"),
                ["specVersion"] = global::System.Text.Json.Nodes.JsonValue.Create("DS2-SPEC-V1.1"),
                ["languageVersion"] = global::System.Text.Json.Nodes.JsonValue.Create("ds2/v1"),
                ["buildCommit"] = global::System.Text.Json.Nodes.JsonValue.Create(buildCommit),
                ["visibility"] = global::System.Text.Json.Nodes.JsonValue.Create("public")
              };
              // The fixed weight of 100 plays no part in ordering, because wildcard results keep
              // catalog order below.
              scored.Add(new global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject>(100, wild0));
            }
            else
            {
              string docLower = documentId.ToLowerInvariant();
              string titleLower = title.ToLowerInvariant();
              // In public scope the query is matched against the document id in place of the
              // repository path, so repository paths are not searched there.
              string pathLower = (isPublicMcp ? docLower:rp.ToLowerInvariant());
              // A query equal to the document id or to any listed abbreviation, ignoring case,
              // earns a 120 bonus.
              if(global::System.String.Equals(docLower, ql) || abbrevs.Any((string ab) => global::System.String.Equals(ab.ToLowerInvariant(), ql)))
              {
                exactBonus = 120;
              }
              else
              {
                exactBonus = 0;
              }
              // This document-level part is shared by every section of the document. For example,
              // a query equal to the document id scores 120 + 50 = 170 before any section is
              // looked at, so all of that document's sections pass the positive-score check below.
              int exact = exactBonus + ((docLower.Contains(ql) || pathLower.Contains(ql)) ? 50 : 0) + (titleLower.Contains(ql) ? 40 : 0);
              FSharpList<global::System.Tuple<int, string, string, int, int, string>> _enum0 = ok;
              FSharpList<global::System.Tuple<int, string, string, int, int, string>> _tail0 = _enum0.TailOrNull;
              while(_tail0 != null)
              {
                global::System.Tuple<int, string, string, int, int, string> scored0 = _enum0.HeadOrDefault;
                string sec = scored0.Item2;
                string content = scored0.Item6;
                string anchor = scored0.Item3;
                int sl = scored0.Item4;
                int el = scored0.Item5;
                string secLow = sec.ToLowerInvariant();
                string contLow = content.ToLowerInvariant();
                // Each section adds 65 when the whole query is in its title and 45 when it is in
                // its content. It then adds, per term, 15 for a hit in the document title, 25 in
                // the section title and 12 in the content. For the query "setup" on a section
                // titled "Setup" whose content mentions setup, in a document whose title and id
                // lack it, this gives 65 + 45 + 25 + 12 = 147.
                int local = exact;
                if (secLow.Contains(ql))
                {
                  local = local + 65;
                }
                if (contLow.Contains(ql))
                {
                  local = local + 45;
                }
                for (int i = 0; i < terms.Length; i++)
                {
                  string t = terms[i];
                  if (titleLower.Contains(t))
                  {
                    local = local + 15;
                  }
                  if (secLow.Contains(t))
                  {
                    local = local + 25;
                  }
                  if (contLow.Contains(t))
                  {
                    local = local + 12;
                  }
                }
                // Sections scoring zero are dropped, so a non-empty query that matches nothing
                // yields an empty matches array.
                if (local > 0)
                {
                  // The snippet centres on the first whole-query hit in the content. Failing that,
                  // it uses the first term in query order that occurs, not the earliest position,
                  // and otherwise the start of the content.
                  int hit = contLow.IndexOf(ql, StringComparison.Ordinal);
                  int pos = (hit >= 0 ? hit : terms.Select((string x) => contLow.IndexOf(x, StringComparison.Ordinal)).Where((int ix) => ix >= 0).DefaultIfEmpty(0).First());
                  // The window begins up to 60 characters before the hit and spans at most 280.
                  // With a hit at 100 in 200-character content, start is 40 and length is 160,
                  // giving a leading ellipsis and none at the end, since 40 + 160 reaches the end.
                  int start = (Math.Max(0, pos - 60));
                  int len = (Math.Min(280, content.Length - start));
                  string body = (len > 0 ? content.Substring(start, len).Replace("\r\n", " ").Replace("\n", " ").Trim():"");
                  string text = String.Concat(((start > 0 ? "...":"")), body, (((start + len < content.Length ? "...":String.Empty))));

                  global::System.Text.Json.Nodes.JsonObject score1 = new global::System.Text.Json.Nodes.JsonObject
                  {
                    ["document_id"] = global::System.Text.Json.Nodes.JsonValue.Create(documentId),
                    ["title"] = global::System.Text.Json.Nodes.JsonValue.Create(title),
                    ["category"] = global::System.Text.Json.Nodes.JsonValue.Create(category),
                    ["categoryLabel"] = global::System.Text.Json.Nodes.JsonValue.Create(categoryLabel),
                    ["section"] = global::System.Text.Json.Nodes.JsonValue.Create(sec),
                    ["anchor"] = global::System.Text.Json.Nodes.JsonValue.Create(anchor),
                    ["lineRange"] = global::System.Text.Json.Nodes.JsonValue.Create($"L{sl}-L{el}"),
                    ["score"] = global::System.Text.Json.Nodes.JsonValue.Create(local),
                    ["snippet"] = global::System.Text.Json.Nodes.JsonValue.Create(text),
                    ["repoPath"] = global::System.Text.Json.Nodes.JsonValue.Create(rp),
                    ["sourceUrl"] = global::System.Text.Json.Nodes.JsonValue.Create($"https://docs.example/ui/wiki?doc={Uri.EscapeDataString(documentId)}#{anchor}"),
                    ["apiReadUrl"] = global::System.Text.Json.Nodes.JsonValue.Create($"https://docs.example/api/docs/read?document_id={Uri.EscapeDataString(documentId)}&section={Uri.EscapeDataString(sec)}"),
                    ["specVersion"] = global::System.Text.Json.Nodes.JsonValue.Create("DS2-SPEC-V1.1"),
                    ["languageVersion"] = global::System.Text.Json.Nodes.JsonValue.Create("ds2/v1"),
                    ["buildCommit"] = global::System.Text.Json.Nodes.JsonValue.Create(buildCommit),
                    ["visibility"] = global::System.Text.Json.Nodes.JsonValue.Create("public")
                  };

                  scored.Add(new global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject>(local, score1));
                }

                _enum0 = _tail0;
                _tail0 = _enum0.TailOrNull;
              }
            }
          }
        }

        _enum = _tail;
        _tail = _enum.TailOrNull;
      }

      // Wildcard results keep catalog order, while scored results are sorted by score descending.
      // OrderByDescending is stable, so ties stay in catalog and section order. Both lists are cut
      // to maxLimit, and a zero or negative limit returns none.
      List<global::System.Text.Json.Nodes.JsonObject> results = (isStar ? scored.Select((global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject> tu) => tu.Item2).Take(maxLimit).ToList() : scored.OrderByDescending((global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject> tu) => tu.Item1).Select((global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject> it) => it.Item2).Take(maxLimit).ToList());
      global::System.Text.Json.Nodes.JsonArray matches = new global::System.Text.Json.Nodes.JsonArray();
      foreach (global::System.Text.Json.Nodes.JsonObject match in results)
      {
        matches.Add((global::System.Text.Json.Nodes.JsonNode)match);
      }
      // The scoped catalog JSON is built here only for its diataxisCategories entry.
      global::System.Text.Json.Nodes.JsonObject seed = getDocsCatalogJsonForScope(isPublicMcp, buildCommitOpt, resolveRepoAssetPath);

      // totalMatches counts every collected entry before the limit, while returnedCount is the
      // number kept after it.
      global::System.Text.Json.Nodes.JsonObject obj = new global::System.Text.Json.Nodes.JsonObject
      {
        ["query"] = global::System.Text.Json.Nodes.JsonValue.Create(q),
        ["version"] = global::System.Text.Json.Nodes.JsonValue.Create("DS2-SPEC-V1.1"),
        ["specVersion"] = global::System.Text.Json.Nodes.JsonValue.Create("DS2-SPEC-V1.1"),
        ["languageVersion"] = global::System.Text.Json.Nodes.JsonValue.Create("ds2/v1"),
        ["releaseVersion"] = global::System.Text.Json.Nodes.JsonValue.Create("1.1.0"),
        ["buildCommit"] = global::System.Text.Json.Nodes.JsonValue.Create(buildCommit),
        ["sourceAuthority"] = global::System.Text.Json.Nodes.JsonValue.Create("DSLText (ds2 v1;) — Single Editable Source of Truth; SDF (melronor-sdf/1.1) is Read-Only Compiler-Sealed"),
        ["totalMatches"] = global::System.Text.Json.Nodes.JsonValue.Create(scored.Count),
        ["returnedCount"] = global::System.Text.Json.Nodes.JsonValue.Create(matches.Count)
      };
      obj["matches"] = matches;
      // The category list is deep-cloned because a System.Text.Json node that already belongs to
      // the catalog object cannot be attached to a second parent.
      obj["diataxisCategories"] = ((seed["diataxisCategories"]).DeepClone());

      // Only the Ok case is produced here; the error tuple type is never filled.
      return FSharpResult<global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<string, string>>.NewOk(obj);
    }
  }
}
