/*
 * Builds the two AAS submodel documents of a traced product passport as JSON-based element trees:
 * a HierarchicalStructures bill of material and an ExecutedProcesses run record.
 * buildHierarchicalStructuresSubmodel fills the statement list of one EntryNode entity. When the
 * passport has child components it delegates to AppendChildComponentNodes; otherwise it adds a
 * single placeholder node. Both paths use rawEntity and rawRel, which write Entity and
 * RelationshipElement JSON objects whose relationship ends are (key type, key value) paths rooted
 * at the submodel id.
 */
namespace Melronor.Aas {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text.Json;
  using System.Text.Json.Nodes;
  using Microsoft.FSharp.Collections;
  using Melronor.Codegen;
  using Microsoft.FSharp.Core;
  
  public static partial class DppTraceabilityEngine {
    /// <summary>
    /// Appends, for each child component in list order, one Node entity and one HasPart
    /// relationship from EntryNode to that node into entryStatements. hsIdByToken maps a child
    /// token to a pair: Item1 is the child's own submodel id and Item2 its global asset id. An
    /// unmapped token throws ArgumentException before anything is added for that child, though
    /// nodes for earlier children stay appended.
    /// </summary>
    internal static void AppendChildComponentNodes(string hsId, FSharpMap<string, Tuple<string, string>> hsIdByToken, QualityDppCorrelation.TracedProductPassport p, List<JsonObject> entryStatements, Unit unitVar) {
      {
        // Pairs each child with its zero-based position, and the position drives the numbered
        // idShorts. The loop walks the list by advancing the tail until it reaches the empty list,
        // whose TailOrNull is null.
        FSharpList<Tuple<int, QualityDppCorrelation.ComponentJoinLink>> strongBindings = ListModule.Indexed<QualityDppCorrelation.ComponentJoinLink>(p.ChildComponents);
        FSharpList<Tuple<int, QualityDppCorrelation.ComponentJoinLink>> enumerator = strongBindings.TailOrNull;
        while (enumerator != null) {
          Tuple<int, QualityDppCorrelation.ComponentJoinLink> tuple = strongBindings.HeadOrDefault;
          int idx = tuple.Item1;
          QualityDppCorrelation.ComponentJoinLink child = tuple.Item2;
          // The position is printed one-based and zero-padded to three digits, so the third child
          // (idx 2) becomes "Node_003_" followed by its sanitized token id.
          string childNodeIdShort = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("Node_%03d_%s")).Invoke(idx + 1).Invoke(sanitizeIdShortPart(child.ChildTokenId));
          FSharpOption<Tuple<string, string>> matchValue = MapModule.TryFind<string, Tuple<string, string>>(child.ChildTokenId, hsIdByToken);
          string childNodeGlobalAssetId;
          if (matchValue == null) {
            string message = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Component '%s' has no evaluated product passport identity.")).Invoke(child.ChildTokenId);
            // The error code travels in the parameter-name slot of the exception.
            throw new global::System.ArgumentException(message, "DPP-E422_UNRESOLVED_COMPONENT_IDENTITY");
          }
          else {
            FSharpOption<Tuple<string, string>> matchValue_1 = matchValue;
            Tuple<string, string> jdi = matchValue_1.Value;
            childNodeGlobalAssetId = jdi.Item2;
          }
          List<JsonObject> childExtra = new List<JsonObject>();
          // Every child node carries a BulkCount of 1.
          childExtra.Add(EquipmentLifecycleSubmodels.rawProp("BulkCount", FSharpOption<string>.Some("Bulk Count"), "https://admin-shell.io/idta/HierarchicalStructures/BulkCount/1/0", "xs:unsignedLong", "1"));
          if (matchValue != null) {
            FSharpOption<Tuple<string, string>> matchValue_2 = matchValue;
            Tuple<string, string> jdi_2 = matchValue_2.Value;
            // A SameAs link is added only when the child's passport lives in a different submodel
            // than this one. It points from this child node to the EntryNode of the child's own
            // HierarchicalStructures submodel.
            if (!string.Equals(jdi_2.Item1, hsId)) {
              string subId = jdi_2.Item1;
              childExtra.Add(rawRel("SameAs", FSharpOption<string>.Some("Same As Child EntryNode"), "https://admin-shell.io/idta/HierarchicalStructures/SameAs/1/0", FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Submodel", hsId), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Entity", "EntryNode"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Entity", childNodeIdShort), FSharpList<Tuple<string, string>>.Empty))), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Submodel", subId), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Entity", "EntryNode"), FSharpList<Tuple<string, string>>.Empty))));
            }
          }
          // The display name combines token, role and join work id, e.g. "T1 (Housing @ W7)". The
          // node is self-managed and bound to the child's global asset id.
          entryStatements.Add(rawEntity(childNodeIdShort, FSharpOption<string>.Some(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s (%s @ %s)")).Invoke(child.ChildTokenId).Invoke(child.ComponentRole).Invoke(child.JoinWorkId)), "https://admin-shell.io/idta/HierarchicalStructures/Node/1/0", "SelfManagedEntity", FSharpOption<string>.Some(childNodeGlobalAssetId), SeqModule.ToList<JsonObject>(childExtra)));
          // The HasPart idShort uses the same one-based index as the node, so "Node_003_…" pairs
          // with "HasPart_003".
          entryStatements.Add(rawRel(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("HasPart_%03d")).Invoke(idx + 1), FSharpOption<string>.Some(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("HasPart %s")).Invoke(child.ChildTokenId)), "https://admin-shell.io/idta/HierarchicalStructures/HasPart/1/0", FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Submodel", hsId), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Entity", "EntryNode"), FSharpList<Tuple<string, string>>.Empty)), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Submodel", hsId), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Entity", "EntryNode"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Entity", childNodeIdShort), FSharpList<Tuple<string, string>>.Empty)))));
          strongBindings = enumerator;
          enumerator = strongBindings.TailOrNull;
        }
      }
    }
  
    /// <summary>
    /// Produces the HierarchicalStructures submodel with ArcheType "OneDown" and one EntryNode
    /// entity that stands for the passport's own asset. All node and relationship statements sit
    /// inside that EntryNode, and every reference starts from hsId.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1, 1, 1 })]
    internal static AasSubmodelDoc buildHierarchicalStructuresSubmodel(string hsId, string assetUri, FSharpMap<string, Tuple<string, string>> hsIdByToken, QualityDppCorrelation.TracedProductPassport p) {
      List<JsonObject> entryStmts = new List<JsonObject>();
      // A non-null tail means the child list is not empty.
      if (p.ChildComponents.TailOrNull != null) {
        AppendChildComponentNodes(hsId, hsIdByToken, p, entryStmts, null);
      }
      else {
        // Without children, a single co-managed placeholder node is added with no global asset id.
        // Its name comes from the carrier id, or from "BaseWorkpiece" when the carrier id is
        // empty. For example, carrier "C9" gives the node "Node_001_C9" labelled "Carrier Unit
        // C9".
        string cId = (string.Equals(p.CarrierId, "") == false) ? sanitizeIdShortPart(p.CarrierId) : "BaseWorkpiece";
        string nodeIdShort = "Node_001_" + cId;
        entryStmts.Add(rawEntity(nodeIdShort, FSharpOption<string>.Some((string.Equals(p.CarrierId, "") == false) ? ("Carrier Unit " + p.CarrierId) : "Base Workpiece Unit"), "https://admin-shell.io/idta/HierarchicalStructures/Node/1/0", "CoManagedEntity", null, FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("BulkCount", FSharpOption<string>.Some("Bulk Count"), "https://admin-shell.io/idta/HierarchicalStructures/BulkCount/1/0", "xs:unsignedLong", "1"), FSharpList<JsonObject>.Empty)));
        entryStmts.Add(rawRel("HasPart_001", FSharpOption<string>.Some("HasPart Base Unit"), "https://admin-shell.io/idta/HierarchicalStructures/HasPart/1/0", FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Submodel", hsId), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Entity", "EntryNode"), FSharpList<Tuple<string, string>>.Empty)), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Submodel", hsId), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Entity", "EntryNode"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Entity", nodeIdShort), FSharpList<Tuple<string, string>>.Empty)))));
      }
      // The EntryNode receives the collected statements in the order they were appended, and its
      // globalAssetId is assetUri.
      return new AasSubmodelDoc(hsId, "HierarchicalStructures", FSharpOption<string>.Some("Hierarchical Structures enabling Bills of Material"), "https://admin-shell.io/idta/HierarchicalStructures/1/1/Submodel", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("IDTA 02011-1-1 As-Built Genealogy & Bill of Material for %s")).Invoke(p.TokenId), MapModule.Empty<string, string>(), FSharpList<AasElementNode>.Cons(wrapRaw(EquipmentLifecycleSubmodels.rawProp("ArcheType", FSharpOption<string>.Some("ArcheType"), "https://admin-shell.io/idta/HierarchicalStructures/ArcheType/1/0", "xs:string", "OneDown")), FSharpList<AasElementNode>.Cons(wrapRaw(rawEntity("EntryNode", FSharpOption<string>.Some(p.TokenId), "https://admin-shell.io/idta/HierarchicalStructures/EntryNode/1/0", "SelfManagedEntity", FSharpOption<string>.Some(assetUri), SeqModule.ToList<JsonObject>(entryStmts))), FSharpList<AasElementNode>.Empty)));
    }
  
    /// <summary>
    /// Produces the ExecutedProcesses submodel with a single collection "Run_01". That collection
    /// holds the conformity status as RunResult followed by one element per genealogy step.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1, 1, 1, 1, 1, 1, 1 })]
    internal static AasSubmodelDoc buildExecutedProcessesSubmodel(string procId, string projectName, string facilityAssetUri, string srcHash, DppGovernanceOptions gov, FSharpOption<string> equipShellIdOpt, FSharpOption<string> equipSeqSmIdOpt, QualityDppCorrelation.TracedProductPassport p) {
      // ebVal is the governance facility value when present, otherwise the project name.
      string ebVal = Operators.DefaultArg<string>(gov.BpnFacilityOptValue, projectName);
      // ExecutedStepMapper is called with each step and its index, and its results keep the order
      // of p.Steps.
      FSharpList<JsonObject> stepNodes = ListModule.MapIndexed<QualityDppCorrelation.EvaluatedGenealogyStep, JsonObject>(new ExecutedStepMapper(facilityAssetUri, srcHash, gov, equipShellIdOpt, equipSeqSmIdOpt, p, ebVal), p.Steps);
      // RunResult is placed ahead of all step elements.
      FSharpList<JsonObject> runCollection = FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("RunResult", FSharpOption<string>.Some("Run Result"), "https://admin-shell.io/idta/ExecutedProcesses/RunResult/1/0", "xs:string", p.ConformityStatus), stepNodes);
      // The description reports the step count, e.g. "… for T1 (3 steps)".
      return new AasSubmodelDoc(procId, "ExecutedProcesses", FSharpOption<string>.Some("Executed Processes"), "https://admin-shell.io/idta/ExecutedProcesses/1/0", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("IDTA 02031-2 Executed Manufacturing Processes for %s (%d steps)")).Invoke(p.TokenId).Invoke(p.Steps.Length), MapModule.Empty<string, string>(), FSharpList<AasElementNode>.Cons(wrapRaw(EquipmentLifecycleSubmodels.rawSmc("Run_01", FSharpOption<string>.Some("Production Run 01"), "https://admin-shell.io/idta/ExecutedProcesses/Run/1/0", runCollection)), FSharpList<AasElementNode>.Empty));
    }

    /// <summary>
    /// Builds a RelationshipElement whose first and second ends are ModelReferences made from the
    /// given (key type, key value) lists.
    /// </summary>
    internal static JsonObject rawRel(string idShort, FSharpOption<string> labelOpt, string semUri,
        FSharpList<Tuple<string, string>> firstKeys, FSharpList<Tuple<string, string>> secondKeys) {
      var o = new JsonObject { ["modelType"] = JsonValue.Create("RelationshipElement") };
      // An empty idShort leaves the property out entirely rather than writing an empty value.
      if (!string.Equals(idShort, ""))
        o["idShort"] = JsonValue.Create(sanitizeIdShortPart(idShort));
      var d = EquipmentLifecycleSubmodels.mkDisplayJson(labelOpt);
      // displayName is written only when mkDisplayJson returns a value.
      if (d != null)
        o["displayName"] = d.Value;
      o["semanticId"] = EquipmentLifecycleSubmodels.mkExtRefJson(semUri);
      // first and second are each built from an ordered key path, submodel key first, then nested
      // entity keys.
      o["first"] = EquipmentLifecycleSubmodels.mkModelRefJson(firstKeys);
      o["second"] = EquipmentLifecycleSubmodels.mkModelRefJson(secondKeys);
      return o;
    }

    /// <summary>
    /// Builds an Entity of the given entityType with its statements; globalAssetId is written only
    /// when given.
    /// </summary>
    internal static JsonObject rawEntity(string idShort, FSharpOption<string> labelOpt, string semUri, string entityType,
        FSharpOption<string> globalAssetIdOpt, FSharpList<JsonObject> statements) {
      var o = new JsonObject { ["modelType"] = JsonValue.Create("Entity") };
      // Same rule as in rawRel: an empty idShort is omitted, and any other idShort is sanitized.
      if (!string.Equals(idShort, ""))
        o["idShort"] = JsonValue.Create(sanitizeIdShortPart(idShort));
      var d = EquipmentLifecycleSubmodels.mkDisplayJson(labelOpt);
      if (d != null)
        o["displayName"] = d.Value;
      o["semanticId"] = EquipmentLifecycleSubmodels.mkExtRefJson(semUri);
      var arr = new JsonArray();
      // Statements are copied into the array in list order, and an empty list still yields an
      // empty "statements" array.
      foreach (var st in statements)
        arr.Add(st);
      o["statements"] = arr;
      o["entityType"] = JsonValue.Create(entityType);
      // A missing global asset id leaves the property out, which is how co-managed nodes are
      // written.
      if (globalAssetIdOpt != null)
        o["globalAssetId"] = JsonValue.Create(globalAssetIdOpt.Value);
      return o;
    }
  }
}
