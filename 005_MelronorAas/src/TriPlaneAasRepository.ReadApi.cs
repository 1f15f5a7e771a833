using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// <summary>
    /// Read side of the committed store as the AAS Part 2 API and the package list use it: shells,
    /// submodels and concept descriptions as IDTA JSON with their strong ETags, the domain docs,
    /// value-only views, the stored environment and the package summaries.
    /// </summary>
    public partial class TriPlaneAasRepository
    {
        /// <summary>Every committed shell as IDTA JSON with its strong ETag, in id order.</summary>
        public FSharpList<Tuple<JsonObject, string>> ListShellsIdtaWithEtag()
        {
            lock (this.repoGate)
            {
                return ListModule.Choose(FSharpFunc<string, FSharpOption<Tuple<JsonObject, string>>>.FromConverter(this.getShellJsonAndEtagUnsafe),
                    ListModule.OfSeq(this.shells.Select(kv => kv.Key)));
            }
        }

        /// <summary>The stored concept descriptions, in id order; unparseable ones are skipped.</summary>
        public FSharpList<JsonObject> ListConceptDescriptionsIdtaJson()
        {
            lock (this.repoGate)
            {
                return ListModule.OfSeq(this.rawConceptDescJsonById.Select(kv => JsonNode.Parse(kv.Value) as JsonObject).Where(o => o != null));
            }
        }

        public FSharpList<AasShellDoc> GetShells()
        {
            lock (this.repoGate)
            {
                return ListModule.OfSeq(this.shells.Select(kv => kv.Value));
            }
        }

        public FSharpList<AasSubmodelDoc> GetSubmodels()
        {
            lock (this.repoGate)
            {
                return ListModule.OfSeq(this.submodels.Select(kv => kv.Value));
            }
        }

        /// <summary>The shell by id, system URN or short name.</summary>
        public FSharpOption<AasShellDoc> TryGetShell(string shellIdOrShort)
        {
            lock (this.repoGate)
            {
                var key = this.resolveShellKeyUnsafe(shellIdOrShort);
                return key == null ? null : MapModule.TryFind(key.Value, this.shells);
            }
        }

        /// <summary>The shell with exactly this id as IDTA JSON with its strong ETag.</summary>
        public FSharpOption<Tuple<JsonObject, string>> TryGetShellIdtaWithEtag(string shellId)
        {
            lock (this.repoGate)
            {
                return this.getShellJsonAndEtagUnsafe(shellId);
            }
        }

        /// <summary>
        /// The submodel with exactly this id as IDTA JSON with its strong ETag; with the hot
        /// overlay the current scan snapshot is laid over it.
        /// </summary>
        public FSharpOption<Tuple<JsonObject, string>> TryGetSubmodelIdtaWithEtag(string smId, bool withHotOverlay)
        {
            var hot = withHotOverlay ? this.hotBuffers[System.Threading.Volatile.Read(ref this.activeHotIdx)] : null;
            lock (this.repoGate)
            {
                return this.getSubmodelJsonAndEtagUnsafe(smId, hot);
            }
        }

        /// <summary>The stored concept description with this id and the strong ETag of its stored text.</summary>
        public FSharpOption<Tuple<JsonObject, string>> TryGetConceptDescriptionIdtaWithEtag(string cdId)
        {
            lock (this.repoGate)
            {
                var raw = MapModule.TryFind(cdId, this.rawConceptDescJsonById);
                if (raw == null || !(JsonNode.Parse(raw.Value) is JsonObject cd))
                {
                    return null;
                }
                return FSharpOption<Tuple<JsonObject, string>>.Some(new Tuple<JsonObject, string>(cd, this.makeStrongEtag(raw.Value)));
            }
        }

        /// <summary>Value-only JSON of the submodel, with the hot snapshot overlaid.</summary>
        public FSharpOption<JsonObject> TryGetSubmodelValueOnlyJson(string smIdOrShort)
        {
            var sm = this.TryGetSubmodelWithHotOverlay(smIdOrShort);
            return sm == null ? null : FSharpOption<JsonObject>.Some(AasType2Model.submodelToValueOnlyJson(sm.Value));
        }

        /// <summary>
        /// One submodel element addressed by its idShort path: its value-only form, or a copy of
        /// its IDTA JSON. None when the submodel, the path or the element is unknown.
        /// </summary>
        public FSharpOption<JsonNode> TryGetSubmodelElementJson(string smIdOrShort, string idShortPath, bool valueOnly)
        {
            if (valueOnly)
            {
                var sm = this.TryGetSubmodelWithHotOverlay(smIdOrShort);
                var el = sm == null ? null : AasType2Model.tryResolveElementByPath(sm.Value, idShortPath);
                return el == null ? null : AasType2Model.elementToValueOnlyJson(el.Value);
            }
            var stepsOpt = this.trySplitIdShortPath(idShortPath);
            if (stepsOpt == null || stepsOpt.Value.IsEmpty)
            {
                return null;
            }
            var hot = this.hotBuffers[System.Threading.Volatile.Read(ref this.activeHotIdx)];
            lock (this.repoGate)
            {
                var keyOpt = this.resolveSubmodelKeyUnsafe(smIdOrShort);
                var current = keyOpt == null ? null : this.getSubmodelJsonAndEtagUnsafe(keyOpt.Value, hot);
                var container = current == null ? null : current.Value.Item1["submodelElements"] as JsonArray;
                JsonObject target = null;
                foreach (var step in stepsOpt.Value)
                {
                    if (container == null)
                    {
                        return null;
                    }
                    target = findChild(container, step);
                    if (target == null)
                    {
                        return null;
                    }
                    var next = childArrayOf(target);
                    container = next == null ? null : next.Value;
                }
                return FSharpOption<JsonNode>.Some(target.DeepClone());
            }
        }

        /// <summary>The environment JSON of the latest ingested package, if it carried one.</summary>
        public FSharpOption<string> GetEnvironmentV3Json()
        {
            lock (this.repoGate)
            {
                return this.latestEnvironmentV3JsonOpt;
            }
        }

        /// <summary>The summaries of the stored packages in arrival order.</summary>
        public FSharpList<AasxPackageSummary> ListPackages()
        {
            lock (this.repoGate)
            {
                return ListModule.OfSeq(this.packageOrder.Where(this.packageSummaries.ContainsKey).Select(sha => this.packageSummaries[sha]));
            }
        }
    }
}
