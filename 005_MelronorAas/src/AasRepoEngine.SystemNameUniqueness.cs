/*
 * Handles system names and DS2 text across repository shells and submodels.
 * checkRepositorySystemNameUniqueness turns incoming submodels into scope pairs and hands them to
 * batch validation. buildKnownRepoSystemShellIds indexes shell ids under the trimmed SystemName of
 * their qualifying submodels. tryReconstructOrResolveRepoShellDs2 walks from one shell to its
 * ":system:" child shells and to shells named as call targets in sequence-control submodels. It
 * packs what it finds into a fresh environment object, then either rebuilds DS2 from it or passes
 * stored text to ReconcileDs2Text. AddReferencedShellId appends to a caller-owned list, and
 * candidateSourceArtifactPaths returns artifact path candidates ending with two fixed fallbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Melronor.Aas
{
  public static partial class AasRepoEngine
  {
    /// <summary>
    /// Returns Ok when no incoming submodel yields a scope pair. Otherwise it returns whatever
    /// ValidateBatchSystemNames reports, including its error tuple of an int and two strings.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static FSharpResult<Unit, Tuple<int, string, string>> checkRepositorySystemNameUniqueness(AasRepoEngine.IAasPart2Backend backend, FSharpList<JsonObject> incomingSubmodels, FSharpSet<string> allowedExistingSubmodelIds, FSharpSet<string> allowedExistingShellIds)
    {
      // The extractor yields an option per submodel, so submodels for which it returns None are
      // dropped here instead of failing the check.
      FSharpList<Tuple<string, string>> scopes = ListModule.Choose<JsonObject, Tuple<string, string>>((FSharpFunc<JsonObject, FSharpOption<Tuple<string, string>>>)AasRepoEngine.SystemNameKeyExtractor.SharedInstance, incomingSubmodels);
      // With nothing to check, the backend is never consulted and the allowed-id sets are
      // irrelevant.
      if (scopes.IsEmpty)
      {
        return FSharpResult<Unit, Tuple<int, string, string>>.NewOk((Unit)null);
      }
      return ValidateBatchSystemNames(backend, allowedExistingSubmodelIds, allowedExistingShellIds, scopes, (Unit)null);
    }
    
    /// <summary>
    /// Maps each SystemName to the ids of shells that reference a submodel passing
    /// isCompiledSequenceSubmodelForUniqueness. For example, shells A and B both referencing
    /// submodel S with SystemName "Pump" give "Pump" -&gt; {A, B}. Keys and ids are compared
    /// ordinally, so they are case-sensitive.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpMap<string, FSharpSet<string>> buildKnownRepoSystemShellIds(FSharpList<JsonObject> allShells, FSharpMap<string, JsonObject> smMap)
    {
      Dictionary<string, HashSet<string>> dictionary = new Dictionary<string, HashSet<string>>((IEqualityComparer<string>)StringComparer.Ordinal);
      FSharpList<JsonObject> list = allShells;
      while (!list.IsEmpty)
      {
        JsonObject head = list.Head;
        string text = jStr(head, "id");
        // Shells with a blank id contribute nothing, even if their submodels carry a SystemName.
        if (!string.IsNullOrWhiteSpace(text))
        {
          FSharpList<string> submodelIds = extractShellSubmodelRefs(head);
          while (!submodelIds.IsEmpty)
          {
            string value = submodelIds.Head;
            FSharpOption<JsonObject> option = MapModule.TryFind<string, JsonObject>(value, smMap);
            // References missing from smMap are skipped silently.
            if (option != null && AasRepoEngine.isCompiledSequenceSubmodelForUniqueness(option.Value))
            {
              JsonObject value2 = option.Value;
              FSharpOption<string> option2 = AasRepoEngine.tryReadTopLevelProperty(value2, "SystemName");
              // A missing property becomes an empty string and the value is trimmed, so " Pump "
              // and "Pump" share one key, while blank names are not indexed.
              string text2 = ((option2 == null) ? "" : option2.Value).Trim();
              if (!string.IsNullOrWhiteSpace(text2))
              {
                HashSet<string> acc;
                // The first shell seen for a name creates its set. Later shells join it, and a
                // shell listed twice stays once because it is a set.
                if (!dictionary.TryGetValue(text2, out acc))
                {
                  HashSet<string> val = new HashSet<string>((IEqualityComparer<string>)StringComparer.Ordinal);
                  ((ICollection<string>)val).Add(text);
                  dictionary[text2] = val;
                }
                else
                {
                  acc.Add(text);
                }
              }
            }
            submodelIds = submodelIds.Tail;
          }
        }
        list = list.Tail;
      }
      // Converts the mutable dictionary into an immutable F# map of sets via PairToSetTuple. No
      // qualifying shells gives an empty map.
      return MapModule.OfSeq<string, FSharpSet<string>>(SeqModule.Map<KeyValuePair<string, HashSet<string>>, Tuple<string, FSharpSet<string>>>((FSharpFunc<KeyValuePair<string, HashSet<string>>, Tuple<string, FSharpSet<string>>>)AasRepoEngine.PairToSetTuple.Instance, (IEnumerable<KeyValuePair<string, HashSet<string>>>)dictionary));
    }
    
    /// <summary>
    /// Inspects o["value"].keys and looks only at the first key. If that key is an object whose
    /// "type" is exactly "AssetAdministrationShell", its trimmed "value" is appended. Later keys
    /// are ignored, blank values are not added, and duplicates in acc are not filtered.
    /// </summary>
    internal static void AddReferencedShellId(List<string> acc, JsonObject o, Unit unitVar)
    {
      JsonObject jsonObject = ((JsonNode)o)["value"].AsObject();
      if (((JsonObject)jsonObject).ContainsKey("keys"))
      {
        JsonNode jsonNode = ((JsonNode)jsonObject)["keys"];
        int num;
        // num is 1 when "keys" is present but JSON null, which ends the lookup.
        if (jsonNode == null)
        {
          num = 1;
        }
        else
        {
          num = 0;
        }
        if (num == 0)
        {
          object obj = ((JsonNode)jsonObject)["keys"];
          if (obj is JsonArray)
          {
            JsonArray jsonArray = ((JsonNode)jsonObject)["keys"].AsArray();
            if (jsonArray.Count > 0)
            {
              jsonNode = ((JsonNode)jsonArray)[0];
              int num2;
              if (jsonNode == null)
              {
                num2 = 1;
              }
              else
              {
                num2 = 0;
              }
              if (num2 == 0)
              {
                obj = ((JsonNode)jsonArray)[0];
                if (obj is JsonObject)
                {
                  JsonObject o2 = ((JsonNode)jsonArray)[0].AsObject();
                  // string.Equals here is ordinal, so the type must match in case as well.
                  if (string.Equals(jStr(o2, "type"), "AssetAdministrationShell"))
                  {
                    string text = jStr(o2, "value").Trim();
                    if (string.IsNullOrWhiteSpace(text))
                    {
                      return;
                    }
                    acc.Add(text);
                  }
                }
              }
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Chooses the DS2 text to return for a shell, and always returns Some. matchValue must be
    /// Some, because .Value is read at once. The stored text is kept unless it parses cleanly,
    /// declares exactly the non-empty set of system names the submodels carry, and a rebuild from
    /// envObj differs from the expected reconstruction. In that case the rebuilt text replaces it.
    /// </summary>
    internal static FSharpOption<string> ReconcileDs2Text(List<JsonObject> orderedSms, JsonObject envObj, FSharpOption<string> matchValue, Unit unitVar)
    {
      string text = matchValue.Value;
      FSharpSet<string> currentIds = new FSharpSet<string>(SeqModule.Choose<JsonObject, string>((FSharpFunc<JsonObject, FSharpOption<string>>)AasRepoEngine.SystemNameOfSequence.Instance, (IEnumerable<JsonObject>)orderedSms));
      FSharpOption<FSharpSet<string>> option;
      try
      {
        string source;
        if (text.StartsWith("\uFEFF", StringComparison.Ordinal))
        {
          source = text.Substring(1);
        }
        else
        {
          source = text;
        }
        string text2 = AasxPackageEngine.normalizeLf(source);
        Tuple<SdfDocument, FSharpList<Diagnostic>> tuple = CoreEngine.parseAndAnalyzeDs2(text2);
        SdfDocument item = tuple.Item1;
        FSharpList<Diagnostic> diags = tuple.Item2;
        // Any error diagnostic, or an exception from parsing, leaves option as None, and the
        // stored text is then returned unchanged.
        if (ListModule.Exists<Diagnostic>((FSharpFunc<Diagnostic, bool>)AasRepoEngine.ErrorDiagnosticFilter.SharedInstance, diags))
        {
          option = null;
        }
        else
        {
          FSharpList<string> values = ListModule.Map<SystemDecl, string>((FSharpFunc<SystemDecl, string>)AasRepoEngine.SystemDeclName.Instance, item.Project.Systems);
          option = FSharpOption<FSharpSet<string>>.Some(new FSharpSet<string>((IEnumerable<string>)values));
        }
      }
      catch (Exception)
      {
        option = null;
      }
      FSharpOption<FSharpSet<string>> option2 = option;
      FSharpOption<FSharpSet<string>> option3 = option2;
      if (option3 != null)
      {
        option = option3;
        FSharpSet<string> item2 = option.Value;
        int num;
        // Set equality ignores order. Example: declared {Pump, Valve} against submodels {Valve,
        // Pump} proceeds, while {Pump} against {Pump, Valve} keeps the stored text. Two empty sets
        // also keep it, because of the IsEmpty test.
        if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpSet<string>>(item2, currentIds))
        {
          num = (!currentIds.IsEmpty ? 1 : 0);
        }
        else
        {
          num = 0;
        }
        if (num != 0)
        {
          // The project name and the expected reconstruction are both taken from the original
          // text, BOM included, not from the normalized copy used for parsing.
          FSharpOption<string> projectName = AasxPackageEngine.tryExtractParsedProjectNameOpt(text);
          FSharpResult<string, Tuple<string, string>> reconstructed = AasxPackageEngine.reconstructDs2FromSequenceControlDataJsonWithProjectName(projectName, envObj);
          FSharpOption<string> expected = AasxPackageEngine.tryComputeExpectedScdReconstructionForDs2(text);
          // If the rebuild fails or no expected text can be computed, the stored text wins.
          if (((FSharpResult<string, Tuple<string, string>>)reconstructed).IsOk && expected != null)
          {
            FSharpOption<string> option4 = expected;
            // An ordinal whole-string comparison: any difference, even whitespace, makes the
            // rebuilt text replace the stored one.
            if (!string.Equals(((FSharpResult<string, Tuple<string, string>>)reconstructed).ResultValue, option4.Value))
            {
              string resultValue = ((FSharpResult<string, Tuple<string, string>>)reconstructed).ResultValue;
              return FSharpOption<string>.Some(resultValue);
            }
          }
          return FSharpOption<string>.Some(text);
        }
      }
      return FSharpOption<string>.Some(text);
    }
    
    /// <summary>
    /// Collects the shell, its system child shells and any shells they call, together with their
    /// submodels, and resolves DS2 text from them. Returns None only when nothing is stored and
    /// reconstruction fails or gives blank text.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static FSharpOption<string> tryReconstructOrResolveRepoShellDs2(AasRepoEngine.IAasPart2Backend backend, JsonObject shObj, FSharpMap<string, JsonObject> smMap, FSharpOption<string> storedDs2Opt)
    {
      string value = jStr(shObj, "id");
      FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> listResult = backend.ListShells();
      FSharpList<JsonObject> allShells;
      // If listing fails, only shObj is known, so no child shells or call targets can be found
      // beyond it.
      if (((FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>)listResult).IsError)
      {
        allShells = FSharpList<JsonObject>.Cons(shObj, FSharpList<JsonObject>.Empty);
      }
      else
      {
        allShells = ListModule.Map<Tuple<JsonObject, FSharpOption<string>>, JsonObject>((FSharpFunc<Tuple<JsonObject, FSharpOption<string>>, JsonObject>)AasRepoEngine.FirstItemSelector.Instance, ((FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>>)listResult).ResultValue);
      }
      FSharpList<JsonObject> list = allShells;
      // Call-target ids are looked up in this map, so a target shell that the selector drops can
      // never be reached. On duplicate keys, Map.ofList keeps the later entry.
      FSharpMap<string, JsonObject> shellById = MapModule.OfList<string, JsonObject>(ListModule.Choose<JsonObject, Tuple<string, JsonObject>>((FSharpFunc<JsonObject, FSharpOption<Tuple<string, JsonObject>>>)AasRepoEngine.KeyedSubmodelSelector.Instance, list));
      HashSet<string> queuedShellIds = new HashSet<string>((IEqualityComparer<string>)StringComparer.Ordinal);
      Queue<JsonObject> shellQueue = new Queue<JsonObject>();
      // queuedShellIds lets each shell be enqueued at most once, which stops cycles between shells
      // that call each other. A blank root id means the root itself is not walked.
      if (!string.IsNullOrWhiteSpace(value) && ((ISet<string>)queuedShellIds).Add(value))
      {
        shellQueue.Enqueue(shObj);
      }
      // Child shells are found by id prefix. For a root "plant", a shell "plant:system:A" is
      // queued, but "plantX:system:A" is not.
      string text = value + ":system:";
      FSharpList<JsonObject> list2 = list;
      while (!list2.IsEmpty)
      {
        JsonObject head = list2.Head;
        string text2 = jStr(head, "id");
        if (text2.StartsWith(text, StringComparison.Ordinal) && ((ISet<string>)queuedShellIds).Add(text2))
        {
          shellQueue.Enqueue(head);
        }
        list2 = list2.Tail;
      }
      List<JsonObject> discoveredShells = new List<JsonObject>();
      HashSet<string> seenSubmodels = new HashSet<string>((IEqualityComparer<string>)StringComparer.Ordinal);
      List<JsonObject> discoveredSubs = new List<JsonObject>();
      // Breadth-first walk, so discoveredShells holds the root, then the system children in list
      // order, then call targets in the order they are found.
      while (shellQueue.Count > 0)
      {
        JsonObject smObj = shellQueue.Dequeue();
        discoveredShells.Add(smObj);
        FSharpList<string> submodelRefs = extractShellSubmodelRefs(smObj);
        while (!submodelRefs.IsEmpty)
        {
          string value2 = submodelRefs.Head;
          FSharpOption<JsonObject> option = MapModule.TryFind<string, JsonObject>(value2, smMap);
          FSharpOption<JsonObject> option2 = option;
          if (option2 != null)
          {
            JsonObject value3 = option.Value;
            // seenSubmodels keeps a shared submodel to one copy. Its call targets may be scanned
            // again, which adds nothing because queuedShellIds already holds them.
            if (seenSubmodels.Add(value2))
            {
              discoveredSubs.Add(value3);
            }
            if (AasRepoEngine.isSequenceControlSubmodelJson(value3))
            {
              FSharpList<string> shellRefs = collectCallTargetShellRefIdsFromSubmodel(value3);
              while (!shellRefs.IsEmpty)
              {
                string value4 = shellRefs.Head;
                FSharpOption<JsonObject> option3 = MapModule.TryFind<string, JsonObject>(value4, shellById);
                if (option3 != null)
                {
                  FSharpOption<JsonObject> option4 = option3;
                  if (((ISet<string>)queuedShellIds).Add(value4))
                  {
                    JsonObject value5 = option4.Value;
                    shellQueue.Enqueue(value5);
                  }
                }
                shellRefs = shellRefs.Tail;
              }
            }
          }
          submodelRefs = submodelRefs.Tail;
        }
      }
      // The environment holds deep clones, so later work on it leaves smMap and the listed shell
      // objects untouched. conceptDescriptions is always empty.
      JsonObject envObj = new JsonObject((JsonNodeOptions?)((JsonNodeOptions?)null));
      JsonArray val = new JsonArray((JsonNodeOptions?)((JsonNodeOptions?)null));
      using (List<JsonObject>.Enumerator enumerator = discoveredShells.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          JsonObject current2 = enumerator.Current;
          ((JsonArray)val).Add(((JsonNode)current2)!.DeepClone());
        }
      }
      JsonArray val2 = new JsonArray((JsonNodeOptions?)((JsonNodeOptions?)null));
      using (List<JsonObject>.Enumerator enumerator = discoveredSubs.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          JsonObject current = enumerator.Current;
          ((JsonArray)val2).Add(((JsonNode)current)!.DeepClone());
        }
      }
      ((JsonNode)envObj)!["assetAdministrationShells"] = (JsonNode)(object)val;
      ((JsonNode)envObj)!["submodels"] = (JsonNode)(object)val2;
      ((JsonNode)envObj)!["conceptDescriptions"] = (JsonNode)new JsonArray((JsonNodeOptions?)((JsonNodeOptions?)null));
      // Stored text counts only when it is non-blank. Otherwise DS2 is rebuilt with no project
      // name.
      FSharpOption<string> option5 = null;
      if (storedDs2Opt != null)
      {
        string value6 = storedDs2Opt.Value;
        if (!string.IsNullOrWhiteSpace(value6))
        {
          option5 = FSharpOption<string>.Some(value6);
        }
      }
      FSharpOption<string> option6 = option5;
      if (option6 == null)
      {
        FSharpResult<string, Tuple<string, string>> fSharpResult = AasxPackageEngine.reconstructDs2FromSequenceControlDataJsonWithProjectName((FSharpOption<string>)null, envObj);
        if (((FSharpResult<string, Tuple<string, string>>)fSharpResult).IsOk)
        {
          value = ((FSharpResult<string, Tuple<string, string>>)fSharpResult).ResultValue;
          if (!string.IsNullOrWhiteSpace(value))
          {
            return FSharpOption<string>.Some(((FSharpResult<string, Tuple<string, string>>)fSharpResult).ResultValue);
          }
        }
        return null;
      }
      // discoveredSubs goes in as orderedSms, in discovery order.
      return ReconcileDs2Text(discoveredSubs, envObj, option6, (Unit)null);
    }
    
    /// <summary>
    /// Returns the paths that CollectSourceArtifactPaths gathers when submodelElements is an array,
    /// followed always by two legacy paths. Example: legacyFileIdShort "Main" ends the list with
    /// "ControlArtifacts.SourceAndTwinArtifacts.Main" and then
    /// "Documents.Document_DS2_SourceAndTwin.Main". A null smObj, or submodelElements that is
    /// missing, null or not an array, yields only those two.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static FSharpList<string> candidateSourceArtifactPaths(JsonObject smObj, string label, string fileSuffix, string legacyFileIdShort)
    {
      List<string> list = new List<string>();
      if (smObj != null && ((JsonObject)smObj!).ContainsKey("submodelElements"))
      {
        JsonNode jsonNode = ((JsonNode)smObj)["submodelElements"];
        int num;
        if (jsonNode == null)
        {
          num = 1;
        }
        else
        {
          num = 0;
        }
        if (num == 0)
        {
          object obj = ((JsonNode)smObj)["submodelElements"];
          if (obj is JsonArray)
          {
            CollectSourceArtifactPaths(smObj, label, fileSuffix, list, (Unit)null);
          }
        }
      }
      return ListModule.Append<string>(SeqModule.ToList<string>((IEnumerable<string>)list), FSharpList<string>.Cons($"ControlArtifacts.SourceAndTwinArtifacts.{legacyFileIdShort}", FSharpList<string>.Cons($"Documents.Document_DS2_SourceAndTwin.{legacyFileIdShort}", FSharpList<string>.Empty)));
    }
  }
  
}
