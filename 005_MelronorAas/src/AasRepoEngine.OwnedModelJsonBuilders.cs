/*
 * Supplies small function objects that stand in wherever F# functions are expected while shell and
 * submodel JSON is rebuilt under a target shell id. The id rewriter and the two JSON builders keep
 * the old and target identifiers given at construction. They turn each document into IDTA JSON and
 * rewrite its ids, and the sequence builder then adds source properties to the primary sequence
 * submodel. The other classes test ids, JSON nodes and diagnostics, pick out ids and system-name
 * keys, or reshape artifact tuples. Stateless classes expose one shared instance for reuse.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
namespace Melronor.Aas
{
  public static partial class AasRepoEngine
  {
    internal sealed partial class SubmodelIdRewriter : FSharpFunc<string, string>
    {
      /// <summary>
      /// Keeps every identifier needed to map one old id to its new form: the exact old primary
      /// shell and sequence ids, and the prefix sets handed on to RewriteSystemIdentifier for all
      /// other ids.
      /// </summary>
      internal SubmodelIdRewriter(string oldPrimaryShellId, string oldPrimarySeqId, FSharpMap<string, Tuple<string, string>> existingSystemIds, string targetShellId, string oldSmPrefix, string oldSmSegPrefix, string newSmPrefix, string newSysSmPrefix, string oldAidId, string oldAidSegId, string newAidId, string oldSysShellPrefix, string oldSysShellSegPrefix, string newSysShellPrefix, string targetPrimarySeqId)
      {
        this.oldPrimaryShellId = oldPrimaryShellId;
        this.oldPrimarySeqId = oldPrimarySeqId;
        this.existingSystemIds = existingSystemIds;
        this.targetShellId = targetShellId;
        this.oldSmPrefix = oldSmPrefix;
        this.oldSmSegPrefix = oldSmSegPrefix;
        this.newSmPrefix = newSmPrefix;
        this.newSysSmPrefix = newSysSmPrefix;
        this.oldAidId = oldAidId;
        this.oldAidSegId = oldAidSegId;
        this.newAidId = newAidId;
        this.oldSysShellPrefix = oldSysShellPrefix;
        this.oldSysShellSegPrefix = oldSysShellSegPrefix;
        this.newSysShellPrefix = newSysShellPrefix;
        this.targetPrimarySeqId = targetPrimarySeqId;
      }
      /// <summary>
      /// The checks run in a fixed order. An exact match on the old shell id wins first, then an
      /// exact match on the old sequence id. Any other value goes to RewriteSystemIdentifier with
      /// the stored prefixes and null as the last argument. The whitespace guards keep a blank old
      /// id from matching a blank value, so a blank value also falls through.
      /// </summary>
      public override string Invoke(string value)
      {
        if (!string.IsNullOrWhiteSpace(oldPrimaryShellId) && string.Equals(value, oldPrimaryShellId))
        {
          return targetShellId;
        }
        if (!string.IsNullOrWhiteSpace(oldPrimarySeqId) && string.Equals(value, oldPrimarySeqId))
        {
          return targetPrimarySeqId;
        }
        return AasRepoEngine.RewriteSystemIdentifier(existingSystemIds, oldSmPrefix, oldSmSegPrefix, newSmPrefix, newSysSmPrefix, oldAidId, oldAidSegId, newAidId, oldSysShellPrefix, oldSysShellSegPrefix, newSysShellPrefix, value, null);
      }
    }
    internal sealed class HangulCharPredicate : FSharpFunc<char, bool>
    {
      internal HangulCharPredicate()
      {
      }
      /// <summary>
      /// Matches the Unicode Hangul syllables block (U+AC00 to U+D7A3) and the Hangul compatibility
      /// jamo range (U+3131 to U+318E), both ends included; any other character returns false.
      /// </summary>
      public override bool Invoke(char c) => c >= '\uAC00' && c <= '\uD7A3' || c >= '\u3131' && c <= '\u318E';
      internal static readonly HangulCharPredicate SharedInstance = new HangulCharPredicate();
    }
    /// <summary>
    /// Keeps only diagnostics whose severity is an error, so warnings and informational entries are
    /// dropped.
    /// </summary>
    internal sealed class ErrorDiagnosticFilter : FSharpFunc<Diagnostic, bool>
    {
      internal ErrorDiagnosticFilter()
      {
      }
      public override bool Invoke(Diagnostic d)
      {
        // The comparison ignores case, so "Error" and "ERROR" also pass.
        return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
      }
      internal static readonly ErrorDiagnosticFilter SharedInstance = new ErrorDiagnosticFilter();
    }
    /// <summary>
    /// Turns a five-part artifact tuple into a four-part entry of first item, third item, rooted
    /// path and content digest; the second item is not carried over.
    /// </summary>
    internal sealed class ArtifactEntryMapper : FSharpFunc<Tuple<string, string, string, string, byte[]>, Tuple<string, string, string, string>>
    {
      internal ArtifactEntryMapper()
      {
      }
      public override Tuple<string, string, string, string> Invoke(Tuple<string, string, string, string, byte[]> tupledArg)
      {
        string item = tupledArg.Item1;
        string item2 = tupledArg.Item2;
        string item3 = tupledArg.Item3;
        string item4 = tupledArg.Item4;
        byte[] item5 = tupledArg.Item5;
        // The path has its leading slashes trimmed and a single one added, so "//a/b.txt" and
        // "a/b.txt" both give "/a/b.txt", and an empty path gives "/". The digest is the SHA-256
        // of the bytes as 64 lowercase hex characters after "sha256:".
        return new Tuple<string, string, string, string>(item, item3, "/" + item4.TrimStart(new char[1] { '/' }), "sha256:" + Convert.ToHexString(SHA256.HashData(item5)).ToLowerInvariant());
      }
      internal static readonly ArtifactEntryMapper SharedInstance = new ArtifactEntryMapper();
    }
    /// <summary>
    /// Pairs an artifact with its position to build a reference path; it takes two arguments at
    /// once rather than curried.
    /// </summary>
    internal sealed class DigitalFilePathFormatter : OptimizedClosures.FSharpFunc<int, Tuple<string, string, string, string, byte[]>, Tuple<string, string, string, byte[]>>
    {
      internal DigitalFilePathFormatter()
      {
      }
      public override Tuple<string, string, string, byte[]> Invoke(int idx, Tuple<string, string, string, string, byte[]> tupledArg)
      {
        string item = tupledArg.Item1;
        string item2 = tupledArg.Item2;
        string item3 = tupledArg.Item3;
        string item4 = tupledArg.Item4;
        byte[] item5 = tupledArg.Item5;
        // For index 2 the path is "ControlArtifacts.SourceAndTwinArtifacts[2].DigitalFile". The
        // result keeps the second and third items and the bytes, and drops the first and fourth
        // strings.
        return new Tuple<string, string, string, byte[]>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("ControlArtifacts.SourceAndTwinArtifacts[%d].DigitalFile")).Invoke(idx), item2, item3, item5);
      }
      internal static readonly DigitalFilePathFormatter SharedInstance = new DigitalFilePathFormatter();
    }
    internal sealed class SequenceControlSubmodelPredicate : FSharpFunc<AasSubmodelDoc, bool>
    {
      internal SequenceControlSubmodelPredicate()
      {
      }
      /// <summary>
      /// The idShort must match "SequenceControlData" exactly, including case.
      /// </summary>
      public override bool Invoke(AasSubmodelDoc d)
      {
        return string.Equals(d.idShortValue, "SequenceControlData");
      }
      internal static readonly SequenceControlSubmodelPredicate SharedInstance = new SequenceControlSubmodelPredicate();
    }
    /// <summary>
    /// Turns each submodel document into IDTA JSON with its ids rewritten for the target shell. On
    /// the primary sequence submodel it also writes source and authoring properties.
    /// </summary>
    internal sealed class SequenceSubmodelJsonBuilder : FSharpFunc<AasSubmodelDoc, JsonObject>
    {
      public string targetShellId;
      public string smPrefix;
      public FSharpMap<string, Tuple<string, string>> existingSystemIds;
      /// <summary>
      /// Held as a reference cell, so each Invoke reads whatever text the cell holds at call time,
      /// not its value at construction.
      /// </summary>
      public FSharpRef<string> normSource;
      public string sourceSha;
      /// <summary>
      /// A null reference here is the F# None case, so no UI session property is written.
      /// </summary>
      public FSharpOption<string> cleanUiOpt;
      public string pName;
      public string displayLabel;
      public string oldPrimaryShellId;
      public string oldPrimarySeqId;
      public string targetPrimarySeqId;
      internal SequenceSubmodelJsonBuilder(string targetShellId, string smPrefix, FSharpMap<string, Tuple<string, string>> existingSystemIds, FSharpRef<string> normSource, string sourceSha, FSharpOption<string> cleanUiOpt, string pName, string displayLabel, string oldPrimaryShellId, string oldPrimarySeqId, string targetPrimarySeqId)
      {
        this.targetShellId = targetShellId;
        this.smPrefix = smPrefix;
        this.existingSystemIds = existingSystemIds;
        this.normSource = normSource;
        this.sourceSha = sourceSha;
        this.cleanUiOpt = cleanUiOpt;
        this.pName = pName;
        this.displayLabel = displayLabel;
        this.oldPrimaryShellId = oldPrimaryShellId;
        this.oldPrimarySeqId = oldPrimarySeqId;
        this.targetPrimarySeqId = targetPrimarySeqId;
      }
      public override JsonObject Invoke(AasSubmodelDoc doc)
      {
        // The document is converted to IDTA JSON first, and that JSON is then rewritten. The id
        // checked below is therefore the rewritten one.
        JsonObject jsonObject = AasRepoEngine.rewriteSubmodelPrefix(pName, oldPrimaryShellId, oldPrimarySeqId, existingSystemIds, targetShellId, smPrefix, AasType2Model.submodelToIdtaJson(doc));
        // Only a sequence control submodel whose rewritten id equals the target primary sequence
        // id gets the properties. Other sequence control submodels pass through with only their
        // ids rewritten.
        if (string.Equals(doc.idShortValue, "SequenceControlData") && string.Equals(AasRepoEngine.jStr(jsonObject, "id"), targetPrimarySeqId))
        {
          // Each call is an upsert, so building the same submodel again replaces these values
          // rather than adding duplicates.
          AasRepoEngine.upsertArtifactSourceProperty(jsonObject, "AuthoringState", "xs:string", "COMPILED");
          AasRepoEngine.upsertArtifactSourceProperty(jsonObject, "DocumentName", "xs:string", displayLabel);
          AasRepoEngine.upsertArtifactSourceProperty(jsonObject, "SourceSha256", "xs:string", sourceSha);
          AasRepoEngine.upsertArtifactSourceProperty(jsonObject, "CanonicalDslSource", "xs:string", normSource.contents);
          if (!(cleanUiOpt is null))
          {
            AasRepoEngine.upsertArtifactSourceProperty(jsonObject, "UiSessionJson", "xs:string", cleanUiOpt.Value);
          }
        }
        return jsonObject;
      }
    }
    internal sealed class ShellJsonBuilder : FSharpFunc<AasShellDoc, JsonObject>
    {
      public string targetShellId;
      public string smPrefix;
      public FSharpMap<string, Tuple<string, string>> existingSystemIds;
      public string pName;
      public string oldPrimaryShellId;
      public string oldPrimarySeqId;
      internal ShellJsonBuilder(string targetShellId, string smPrefix, FSharpMap<string, Tuple<string, string>> existingSystemIds, string pName, string oldPrimaryShellId, string oldPrimarySeqId)
      {
        this.targetShellId = targetShellId;
        this.smPrefix = smPrefix;
        this.existingSystemIds = existingSystemIds;
        this.pName = pName;
        this.oldPrimaryShellId = oldPrimaryShellId;
        this.oldPrimarySeqId = oldPrimarySeqId;
      }
      /// <summary>
      /// Unlike the submodel builder, it only converts the shell to IDTA JSON and rewrites its ids,
      /// with no extra properties.
      /// </summary>
      public override JsonObject Invoke(AasShellDoc cDoc)
      {
        return AasRepoEngine.rewriteSubmodelPrefix(pName, oldPrimaryShellId, oldPrimarySeqId, existingSystemIds, targetShellId, smPrefix, AasType2Model.shellToIdtaJson(cDoc));
      }
    }
    /// <summary>
    /// Wraps a one-argument string function and forwards each call to it unchanged.
    /// </summary>
    internal sealed class StringPairCurried : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> CapturedFunction;
      internal StringPairCurried(FSharpFunc<string, string> capturedFunction)
      {
        this.CapturedFunction = capturedFunction;
      }
      public override string Invoke(string value)
      {
        return CapturedFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Applies the first argument of a two-argument curried string function and wraps the partial
    /// result in StringPairCurried, so both arguments can be supplied one after the other.
    /// </summary>
    internal sealed class StringPairCurryAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunction;
      internal StringPairCurryAdapter(FSharpFunc<string, FSharpFunc<string, string>> capturedFunction)
      {
        this.CapturedFunction = capturedFunction;
      }
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = CapturedFunction.Invoke(value);
        return new StringPairCurried(next);
      }
    }
    /// <summary>
    /// Derives the id a submodel gets under a given prefix from its idShort.
    /// </summary>
    internal sealed class SubmodelIdMapper : FSharpFunc<AasSubmodelDoc, string>
    {
      public string smPrefix;
      internal SubmodelIdMapper(string smPrefix)
      {
        this.smPrefix = smPrefix;
      }
      public override string Invoke(AasSubmodelDoc d)
      {
        // AssetInterfacesDescription gets the aid form made from the prefix alone. Every other
        // idShort gets the sm form, where prefix "p1" and idShort "Nameplate" yield an id ending
        // in ":sm:p1:Nameplate".
        if (string.Equals(d.idShortValue, "AssetInterfacesDescription"))
          return $"urn:melronor:aas:aid:{smPrefix}";
        FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:%s:%s"));
        // InvokeFast supplies the prefix and then the idShort through the adapter, filling the two
        // %s slots in that order.
        return FSharpFunc<string, string>.InvokeFast<string>(new StringPairCurryAdapter(fSharpFunc), smPrefix, d.idShortValue);
      }
    }
    internal sealed class ArtifactElementMapper : FSharpFunc<Tuple<string, string, string, string, byte[], string>, AasElementNode>
    {
      internal ArtifactElementMapper()
      {
      }
      public override AasElementNode Invoke(Tuple<string, string, string, string, byte[], string> tupledArg)
      {
        string item = tupledArg.Item1;
        string item2 = tupledArg.Item2;
        string item3 = tupledArg.Item3;
        string item4 = tupledArg.Item4;
        byte[] item5 = tupledArg.Item5;
        string item6 = tupledArg.Item6;
        // Builds a file element from the first, third, fourth and sixth items; the second item and
        // the raw bytes are not passed on.
        return AasType2Model.artifactFileNode(item, item3, item4, item6);
      }
      internal static readonly ArtifactElementMapper SharedInstance = new ArtifactElementMapper();
    }
    internal sealed class IndexedArtifactEntryMapper : OptimizedClosures.FSharpFunc<int, Tuple<string, string, string, string, byte[], string>, Tuple<string, string, string, byte[]>>
    {
      internal IndexedArtifactEntryMapper()
      {
      }
      public override Tuple<string, string, string, byte[]> Invoke(int idx, Tuple<string, string, string, string, byte[], string> tupledArg)
      {
        string item = tupledArg.Item1;
        string item2 = tupledArg.Item2;
        string item3 = tupledArg.Item3;
        string item4 = tupledArg.Item4;
        byte[] item5 = tupledArg.Item5;
        string item6 = tupledArg.Item6;
        // Gives the same reference path and four-part shape as DigitalFilePathFormatter, but for
        // six-part tuples. Index 0 yields
        // "ControlArtifacts.SourceAndTwinArtifacts[0].DigitalFile", and the sixth item is dropped.
        return new Tuple<string, string, string, byte[]>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("ControlArtifacts.SourceAndTwinArtifacts[%d].DigitalFile")).Invoke(idx), item2, item3, item5);
      }
      internal static readonly IndexedArtifactEntryMapper SharedInstance = new IndexedArtifactEntryMapper();
    }
    internal sealed class JsonIdSelector : FSharpFunc<JsonObject, string>
    {
      internal JsonIdSelector()
      {
      }
      /// <summary>
      /// Reads the JSON "id" member through jStr.
      /// </summary>
      public override string Invoke(JsonObject o)
      {
        return AasRepoEngine.jStr(o, "id");
      }
      internal static readonly JsonIdSelector SharedInstance = new JsonIdSelector();
    }
    internal sealed class NonSystemIdPredicate : FSharpFunc<string, bool>
    {
      internal NonSystemIdPredicate()
      {
      }
      /// <summary>
      /// An empty id is rejected, and so is any id containing ":system:", with case counting. Only
      /// non-empty ids without that marker pass.
      /// </summary>
      public override bool Invoke(string id)
      {
        if (id.Length > 0)
        {
          return !id.Contains(":system:", StringComparison.Ordinal);
        }
        return false;
      }
      internal static readonly NonSystemIdPredicate SharedInstance = new NonSystemIdPredicate();
    }
    internal sealed class JsonShellIdSelector : FSharpFunc<JsonObject, string>
    {
      internal JsonShellIdSelector()
      {
      }
      public override string Invoke(JsonObject s)
      {
        return AasRepoEngine.jStr(s, "id");
      }
      internal static readonly JsonShellIdSelector SharedInstance = new JsonShellIdSelector();
    }
    /// <summary>
    /// Tests whether the captured shell id belongs to a given parent id as one of its system
    /// shells.
    /// </summary>
    internal sealed class SystemShellOwnerMatcher : FSharpFunc<string, bool>
    {
      public string shId;
      internal SystemShellOwnerMatcher(string shId)
      {
        this.shId = shId;
      }
      public override bool Invoke(string pid)
      {
        // With pid "urn:x:A", the shell id "urn:x:A:system:1" matches, while "urn:x:AB:system:1"
        // does not, because the separator must follow the parent id directly.
        return shId.StartsWith(pid + ":system:", StringComparison.Ordinal);
      }
    }
    internal sealed class RetainedIdPredicate : FSharpFunc<string, bool>
    {
      public FSharpMap<string, JsonObject> smMap;
      internal RetainedIdPredicate(FSharpMap<string, JsonObject> smMap)
      {
        this.smMap = smMap;
      }
      /// <summary>
      /// Prefix and suffix rules are checked first and need no lookup. The nameplate and aid
      /// prefixes are case-sensitive, and the mapping-configuration suffix is not.
      /// </summary>
      public override bool Invoke(string rid)
      {
        if (rid.StartsWith("urn:melronor:aas:nameplate:", StringComparison.Ordinal) || rid.StartsWith("urn:melronor:aas:aid:", StringComparison.Ordinal) || rid.EndsWith(":AssetInterfacesMappingConfiguration", StringComparison.OrdinalIgnoreCase))
          return true;
        FSharpOption<JsonObject> fSharpOption = MapModule.TryFind<string, JsonObject>(rid, smMap);
        // An id that is not in the submodel map, and not covered by the rules above, is not
        // retained.
        if (fSharpOption is null)
        {
          return false;
        }
        JsonObject value = fSharpOption.Value;
        // A sequence control submodel is kept only when it also holds control artifacts. Otherwise
        // the nameplate check decides.
        if (AasRepoEngine.isSequenceControlSubmodelJson(value) && AasRepoEngine.hasControlArtifactsJson(value))
        {
          return true;
        }
        return AasxPackageEngine.NameplateSubmodelPredicate.Instance.Invoke(value);
      }
    }
    internal sealed class AutoProvenanceQualifierMatcher : FSharpFunc<JsonNode, bool>
    {
      internal AutoProvenanceQualifierMatcher()
      {
      }
      /// <summary>
      /// Matches a qualifier object whose type counts as a provenance origin and whose value is
      /// "Auto", with case ignored. Null and non-object nodes never match.
      /// </summary>
      public override bool Invoke(JsonNode qn)
      {
        if (qn is null || !(qn is JsonObject))
        {
          return false;
        }
        JsonObject asObject = qn.AsObject();
        if (AasxSemantics.isProvenanceOriginQualifierType(AasRepoEngine.jStr(asObject, "type")))
        {
          return AasRepoEngine.jStr(asObject, "value").Equals("Auto", StringComparison.OrdinalIgnoreCase);
        }
        return false;
      }
      internal static readonly AutoProvenanceQualifierMatcher SharedInstance = new AutoProvenanceQualifierMatcher();
    }
    internal sealed class NoAutoProvenanceQualifierPredicate : FSharpFunc<JsonNode, bool>
    {
      internal NoAutoProvenanceQualifierPredicate()
      {
      }
      /// <summary>
      /// Null and non-object entries fail. An object with no "qualifiers" array passes. An object
      /// fails only when its qualifier array holds an Auto provenance qualifier.
      /// </summary>
      public override bool Invoke(JsonNode item)
      {
        if (item is null || !(item is JsonObject))
        {
          return false;
        }
        JsonObject asObject = item.AsObject();
        bool flag;
        if (asObject.ContainsKey("qualifiers"))
        {
          JsonNode jsonNode = asObject["qualifiers"];
          if (jsonNode is not null && asObject["qualifiers"] is JsonArray)
          {
            JsonArray asArray = asObject["qualifiers"].AsArray();
            flag = SeqModule.Exists<JsonNode>(AutoProvenanceQualifierMatcher.SharedInstance, asArray);
          }
          else
            flag = false;
        }
        else
          flag = false;
        return !flag;
      }
      internal static readonly NoAutoProvenanceQualifierPredicate SharedInstance = new NoAutoProvenanceQualifierPredicate();
    }
    internal sealed class MappingConfigurationsPredicate : FSharpFunc<JsonNode, bool>
    {
      internal MappingConfigurationsPredicate()
      {
      }
      /// <summary>
      /// Matches a MappingConfigurations element, with its idShort compared ignoring case, whose
      /// "value" array has at least one entry not marked as Auto provenance. An empty array, or one
      /// holding only auto entries, does not match.
      /// </summary>
      public override bool Invoke(JsonNode n)
      {
        if (n is null || !(n is JsonObject))
        {
          return false;
        }
        JsonObject asObject = n.AsObject();
        if (AasRepoEngine.jStr(asObject, "idShort").Equals("MappingConfigurations", StringComparison.OrdinalIgnoreCase) && asObject.ContainsKey("value"))
        {
          JsonNode jsonNode = asObject["value"];
          if (jsonNode is not null && asObject["value"] is JsonArray)
          {
            JsonArray asArray = asObject["value"].AsArray();
            return SeqModule.Exists<JsonNode>(NoAutoProvenanceQualifierPredicate.SharedInstance, asArray);
          }
        }
        return false;
      }
      internal static readonly MappingConfigurationsPredicate SharedInstance = new MappingConfigurationsPredicate();
    }
    internal sealed class SystemNameKeyExtractor : FSharpFunc<JsonObject, FSharpOption<Tuple<string, string>>>
    {
      internal SystemNameKeyExtractor()
      {
      }
      /// <summary>
      /// Yields the submodel id paired with its trimmed SystemName, but only for compiled sequence
      /// submodels. A missing or blank name yields null, which is the F# None case, so such
      /// submodels drop out of any uniqueness grouping.
      /// </summary>
      public override FSharpOption<Tuple<string, string>> Invoke(JsonObject sm)
      {
        if (AasRepoEngine.isCompiledSequenceSubmodelForUniqueness(sm))
        {
          string item = AasRepoEngine.jStr(sm, "id");
          FSharpOption<string> fSharpOption = AasRepoEngine.tryReadTopLevelProperty(sm, "SystemName");
          string value;
          if ((object)fSharpOption is not null)
            value = fSharpOption.Value;
          else
            value = "";
          // Trimming keeps names that differ only in outer whitespace under one key: "  Line1 "
          // and "Line1" both become "Line1".
          string item2 = value.Trim();
          if (string.IsNullOrWhiteSpace(item2))
          {
            return null;
          }
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(item, item2));
        }
        return null;
      }
      internal static readonly SystemNameKeyExtractor SharedInstance = new SystemNameKeyExtractor();
    }
    /// <summary>
    /// Last stage of the three-argument wrapper chain; it forwards the final argument to the
    /// captured function.
    /// </summary>
    internal sealed class StringTripleCurriedTail : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> CapturedFunction;
      internal StringTripleCurriedTail(FSharpFunc<string, string> capturedFunction)
      {
        this.CapturedFunction = capturedFunction;
      }
      public override string Invoke(string value)
      {
        return CapturedFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Second stage of the chain: it applies the middle argument and wraps the rest in
    /// StringTripleCurriedTail.
    /// </summary>
    internal sealed class StringTripleCurried : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunction;
      internal StringTripleCurried(FSharpFunc<string, FSharpFunc<string, string>> capturedFunction)
      {
        this.CapturedFunction = capturedFunction;
      }
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> next = CapturedFunction.Invoke(value);
        return new StringTripleCurriedTail(next);
      }
    }
    /// <summary>
    /// Applies the first of three curried string arguments and wraps what remains in
    /// StringTripleCurried, so the three strings can be supplied one at a time.
    /// </summary>
    internal sealed class BatchSystemNameConflictFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> CapturedFunction;
      internal BatchSystemNameConflictFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> capturedFunction)
      {
        this.CapturedFunction = capturedFunction;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = CapturedFunction.Invoke(value);
        return new StringTripleCurried(next);
      }
    }
    internal sealed class AllowedShellIdPredicate : FSharpFunc<string, bool>
    {
      public FSharpSet<string> allowedExistingShellIds;
      internal AllowedShellIdPredicate(FSharpSet<string> allowedExistingShellIds)
      {
        this.allowedExistingShellIds = allowedExistingShellIds;
      }
      /// <summary>
      /// Passes only shell ids that are in the allowed set; the lookup uses exact string
      /// comparison.
      /// </summary>
      public override bool Invoke(string shId)
      {
        return SetModule.Contains<string>(shId, allowedExistingShellIds);
      }
    }
    /// <summary>
    /// Wraps a one-argument string function and forwards each call to it unchanged, in the same way
    /// as StringPairCurried.
    /// </summary>
    internal sealed class StringPairCurriedTail : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> CapturedFunction;
      internal StringPairCurriedTail(FSharpFunc<string, string> capturedFunction)
      {
        this.CapturedFunction = capturedFunction;
      }
      public override string Invoke(string value)
      {
        return CapturedFunction.Invoke(value);
      }
    }
  }
}
