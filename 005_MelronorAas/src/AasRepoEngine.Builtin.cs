using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasRepoEngine
    {
        /// <summary>
        /// The AAS Part 2 backend over the process's own TriPlaneAasRepository: every read and
        /// write goes to the repository's committed store, with the repository's strong ETags.
        /// </summary>
        internal sealed class BuiltinPart2Backend : IAasPart2Backend
        {
            internal readonly TriPlaneAasRepository repo;

            internal BuiltinPart2Backend(TriPlaneAasRepository repo)
            {
                this.repo = repo;
            }

            private static Tuple<JsonObject, FSharpOption<string>> withEtag(Tuple<JsonObject, string> t) =>
                new Tuple<JsonObject, FSharpOption<string>>(t.Item1, FSharpOption<string>.Some(t.Item2));

            public FSharpResult<JsonObject, Tuple<int, string, string>> Describe()
            {
                var desc = new JsonObject
                {
                    ["profiles"] = new JsonArray(JsonValue.Create("IDTA-01002-3-0")),
                    ["resolvedAasEndpoint"] = "builtin",
                    ["resolvedSubmodelEndpoint"] = "builtin"
                };
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(desc);
            }

            public FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> ListShells() =>
                FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewOk(ListModule.Map(FSharpFunc<Tuple<JsonObject, string>, Tuple<JsonObject, FSharpOption<string>>>.FromConverter(withEtag), repo.ListShellsIdtaWithEtag()));

            public FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> ListSubmodels() =>
                FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewOk(ListModule.Map(FSharpFunc<Tuple<JsonObject, string>, Tuple<JsonObject, FSharpOption<string>>>.FromConverter(withEtag), repo.ListSubmodelsIdtaWithEtag(false)));

            public FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> TryGetShell(string shellId)
            {
                FSharpOption<Tuple<JsonObject, string>> found = repo.TryGetShellIdtaWithEtag(shellId);
                return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewOk(found == null ? null : FSharpOption<Tuple<JsonObject, FSharpOption<string>>>.Some(withEtag(found.Value)));
            }

            public FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> TryGetSubmodel(string submodelId)
            {
                FSharpOption<Tuple<JsonObject, string>> found = repo.TryGetSubmodelIdtaWithEtag(submodelId, false);
                return FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>.NewOk(found == null ? null : FSharpOption<Tuple<JsonObject, FSharpOption<string>>>.Some(withEtag(found.Value)));
            }

            public FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> UpsertShell(JsonObject shell, bool allowCreate, FSharpOption<string> ifMatch) =>
                repo.UpsertShellJson(shell, ifMatch);

            public FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> UpsertSubmodel(JsonObject submodel, bool allowCreate, FSharpOption<string> ifMatch) =>
                repo.UpsertSubmodelJson(submodel, ifMatch);

            public FSharpResult<bool, Tuple<int, string, string>> DeleteShell(string shellId, FSharpOption<string> ifMatch) =>
                repo.DeleteShellById(shellId, ifMatch);

            public FSharpResult<bool, Tuple<int, string, string>> DeleteSubmodel(string submodelId, FSharpOption<string> ifMatch) =>
                repo.DeleteSubmodelById(submodelId, ifMatch, true);

            public FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>> TryGetConceptDescription(string conceptId)
            {
                FSharpOption<Tuple<JsonObject, string>> found = repo.TryGetConceptDescriptionIdtaWithEtag(conceptId);
                return FSharpResult<FSharpOption<JsonObject>, Tuple<int, string, string>>.NewOk(found == null ? null : FSharpOption<JsonObject>.Some(found.Value.Item1));
            }

            public FSharpResult<Unit, Tuple<int, string, string>> UpsertConceptDescription(JsonObject cd) =>
                repo.UpsertConceptDescriptionJson(cd);

            /// <summary>
            /// Keeps each attachment's bytes under the package path its File element names, filed
            /// with the shell that references the submodel.
            /// </summary>
            public FSharpResult<Unit, Tuple<int, string, string>> SyncAttachments(string submodelId, FSharpList<Tuple<string, string, string, byte[]>> attachments)
            {
                if (attachments.IsEmpty || string.IsNullOrWhiteSpace(submodelId))
                {
                    return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
                }
                string shellId = repo.GetShells().Where(sh => sh.submodelRefsValue.Contains(submodelId)).Select(sh => sh.idValue).FirstOrDefault() ?? "";
                foreach (Tuple<string, string, string, byte[]> a in attachments)
                {
                    FSharpOption<JsonNode> el = repo.TryGetSubmodelElementJson(submodelId, a.Item1, false);
                    string path = el != null && el.Value is JsonObject fileEl ? ((string)fileEl["value"] ?? "") : "";
                    if (path.Length == 0 || path.Contains(':'))
                    {
                        continue;
                    }
                    FSharpResult<Unit, Tuple<int, string, string>> stored = repo.StoreStudioForeignFiles(shellId, FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create(path, a.Item4), FSharpList<Tuple<string, byte[]>>.Empty));
                    if (stored.IsError)
                    {
                        return stored;
                    }
                }
                return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
            }

            public FSharpOption<byte[]> TryReadAttachment(string submodelId, string path)
            {
                FSharpResult<Tuple<byte[], string, string>, Tuple<int, string, string>> read = repo.TryReadAttachmentBytes(submodelId, path);
                return read.IsOk ? FSharpOption<byte[]>.Some(read.ResultValue.Item1) : null;
            }
        }
    }
}
