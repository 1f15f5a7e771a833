/*
 * Builds element nodes for sequence control data and strips certain concept descriptions from a
 * JSON environment. Both list builders derive their two semantic IDs from one shared prefix plus a
 * key, so changing that prefix affects every list they produce. Bounding boxes are made of point
 * nodes, and each point holds three double properties. Pruning edits the JSON object in place.
 */
namespace Melronor.Aas;
using System.IO.Compression;
using System.Xml.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
public static partial class AasxPackageEngine {
  /// <summary>
  /// Produces a list whose items are collections; for listKey "Steps" the list semanticId becomes
  /// the prefix followed by "Steps", and the qualifier list starts empty.
  /// </summary>
  internal static AasElementNode BuildCollectionNode(string listKey, string elemConceptKey, Microsoft.FSharp.Core.FSharpOption<string> displayOpt, Microsoft.FSharp.Collections.FSharpList<AasElementNode> children) { string smlSid = "https://vendor.example/smt/SequenceControlData/1/0/" + listKey; string elemCid = "https://vendor.example/smt/SequenceControlData/1/0/" + elemConceptKey; return AasElementNode.NewAasSml(listKey, displayOpt, (Microsoft.FSharp.Core.FSharpOption<string>.Some(smlSid)), ListModule.Empty<System.Tuple<string,string,string>>(), true, (Microsoft.FSharp.Core.FSharpOption<string>.Some(elemCid)), "SubmodelElementCollection", Microsoft.FSharp.Core.FSharpOption<string>.None, children); }
  // SubmodelElementList wrapper -- element 타입은 ReferenceElement.
  internal static AasElementNode BuildReferenceNode(string listKey, string elemConceptKey, Microsoft.FSharp.Core.FSharpOption<string> displayOpt, Microsoft.FSharp.Collections.FSharpList<AasElementNode> children) { string smlSid = "https://vendor.example/smt/SequenceControlData/1/0/" + listKey; string elemCid = "https://vendor.example/smt/SequenceControlData/1/0/" + elemConceptKey; return AasElementNode.NewAasSml(listKey, displayOpt, (Microsoft.FSharp.Core.FSharpOption<string>.Some(smlSid)), ListModule.Empty<System.Tuple<string,string,string>>(), true, (Microsoft.FSharp.Core.FSharpOption<string>.Some(elemCid)), "ReferenceElement", Microsoft.FSharp.Core.FSharpOption<string>.None, children); }
  /// <summary>
  /// The property names X, Y and Z are fixed, so readers of the node can look them up by these
  /// idShorts.
  /// </summary>
  internal static AasElementNode BuildPointNode(string idShort, double x, double y, double z) =>
  AasElementNode.NewAasSmc(idShort, Microsoft.FSharp.Core.FSharpOption<string>.None, ListModule.OfSeq<AasElementNode>(new[] { AasType2Model.propDouble("X", Microsoft.FSharp.Core.FSharpOption<string>.None, x), AasType2Model.propDouble("Y", Microsoft.FSharp.Core.FSharpOption<string>.None, y), AasType2Model.propDouble("Z", Microsoft.FSharp.Core.FSharpOption<string>.None, z) }));
  /// <summary>
  /// Min and Max are stored as given; nothing checks that x0 is at most x1.
  /// </summary>
  internal static AasElementNode BuildBoundingBoxNode(string idShort, double x0, double y0, double z0, double x1, double y1, double z1) =>
  AasElementNode.NewAasSmc(idShort, Microsoft.FSharp.Core.FSharpOption<string>.None, ListModule.OfSeq<AasElementNode>(new[] { BuildPointNode("Min", x0, y0, z0), BuildPointNode("Max", x1, y1, z1) }));
  // 표준 템플릿 qualifier ConceptDescription (Cardinality/AccessMode/AllowedValue) 과 qualifier 접두 ConceptDescription 을 제거.
  internal static void PruneConceptDescriptions (System.Text.Json.Nodes.JsonObject jObj, Microsoft.FSharp.Core.Unit unitVar) {
    edg(jObj);
    if (jObj.ContainsKey("conceptDescriptions")) {
      var cds = (System.Text.Json.Nodes.JsonNode)jObj["conceptDescriptions"];
      // A JSON null under this key gives a null node, and calling AsArray on it would throw.
      if ((object)cds != null) {
        var arr = jObj["conceptDescriptions"].AsArray();
        // Walking from the end keeps indices valid: removing index 3 shifts only items 4 onward,
        // which were already visited.
        for (var i = arr.Count - 1; i >= 0; i--) {
          var idNode = arr[i]?["id"];
          // An entry without an id becomes the empty string, which matches no rule below, so that
          // entry is kept.
          var m = (object)idNode is null ? "" : idNode.GetValue<System.String>();
          // The three template IDs must match exactly; the vendor qualifier prefix uses an ordinal
          // comparison, so culture does not affect it.
          if (string.Equals(m, "https://admin-shell.io/SubmodelTemplates/Cardinality/1/0") || string.Equals(m, "https://admin-shell.io/SubmodelTemplates/AccessMode/1/0") || string.Equals(m, "https://admin-shell.io/SubmodelTemplates/AllowedValue/1/0") || m.StartsWith("https://vendor.example/aas/qualifier/1/0/", System.StringComparison.Ordinal)) arr.RemoveAt(i);
        }
      }
    }
  }
}
