using System.Text.Json.Nodes;
using Melronor.Aas;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The submodel-by-id read the AAS HTTP submodel routes (HostProgram.4) call and no file held
    // (002-start).
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>
            /// A submodel's IDTA JSON by id (IDTA-decoded): the stored body when the repository
            /// holds one, else built from the domain submodel matched by id or idShort.
            /// </summary>
            public FSharpOption<JsonObject> TryGetSubmodelByIdJson(string rawId)
            {
                string id = decodeIdtaIdentifier(rawId);
                var stored = aasRepo.TryGetSubmodelIdtaWithEtag(id, true);
                if (stored != null) return FSharpOption<JsonObject>.Some(stored.Value.Item1);
                FSharpOption<AasSubmodelDoc> domain = ListModule.TryFind<AasSubmodelDoc>(new AasSubmodelIdMatcher(id), aasRepo.GetSubmodels());
                return domain != null ? FSharpOption<JsonObject>.Some(AasType2Model.submodelToIdtaJson(domain.Value)) : null;
            }
                    /// <summary>
            /// The DS2 AAS Submodel-1 bundle of the given source, else of the official example the
            /// document id names, else of the active project.
            /// </summary>
            internal FSharpResult<Ds2AasSubmodel1.AasSubmodel1Bundle, string> GetDs2AasSubmodel1Bundle(FSharpOption<string> sourceOpt, FSharpOption<string> docOpt)
            {
                string source = this.activeSource;
                FSharpOption<string> fileName = null;
                if (sourceOpt != null && !string.IsNullOrWhiteSpace(sourceOpt.Value))
                {
                    source = sourceOpt.Value;
                }
                else if (docOpt != null && !string.IsNullOrWhiteSpace(docOpt.Value))
                {
                    string key = this.findExampleKey(docOpt.Value.Trim());
                    if (key == null) return FSharpResult<Ds2AasSubmodel1.AasSubmodel1Bundle, string>.NewError($"Document '{docOpt.Value}' was not found.");
                    source = this.examplesMap[key];
                    fileName = FSharpOption<string>.Some(System.IO.Path.GetFileName(key));
                }
                try
                {
                    return FSharpResult<Ds2AasSubmodel1.AasSubmodel1Bundle, string>.NewOk(Ds2AasSubmodel1.buildFromDs2Source(source, fileName, this.buildCommitOpt, null));
                }
                catch (System.Exception ex)
                {
                    return FSharpResult<Ds2AasSubmodel1.AasSubmodel1Bundle, string>.NewError(ex.Message);
                }
            }

            /// <summary>
            /// The canonical envelope target check: a named project must be the active one and a
            /// named model revision must be known; otherwise (code, message).
            /// </summary>
            internal FSharpOption<System.Tuple<string, string>> ValidateCanonicalTarget(FSharpOption<string> projectIdOpt, FSharpOption<string> modelRevisionOpt, FSharpOption<JsonObject> payloadOpt)
            {
                if (projectIdOpt != null && !string.IsNullOrWhiteSpace(projectIdOpt.Value)
                    && !string.Equals(projectIdOpt.Value.Trim(), this.activeIr.ProjectUid, System.StringComparison.Ordinal)
                    && !string.Equals(projectIdOpt.Value.Trim(), this.activeIr.ProjectName, System.StringComparison.Ordinal))
                {
                    return FSharpOption<System.Tuple<string, string>>.Some(new System.Tuple<string, string>("HOST-E404_PROJECT_NOT_FOUND", $"target.project_id '{projectIdOpt.Value}' is not the active project."));
                }
                if (modelRevisionOpt != null && !string.IsNullOrWhiteSpace(modelRevisionOpt.Value)
                    && !string.Equals(modelRevisionOpt.Value.Trim(), this.revision, System.StringComparison.Ordinal)
                    && this.tryResolveRevisionSource(modelRevisionOpt.Value.Trim()) == null)
                {
                    return FSharpOption<System.Tuple<string, string>>.Some(new System.Tuple<string, string>("HOST-E404_REVISION_NOT_FOUND", $"target.model_revision '{modelRevisionOpt.Value}' is unavailable."));
                }
                return null;
            }
        }
    }
}
