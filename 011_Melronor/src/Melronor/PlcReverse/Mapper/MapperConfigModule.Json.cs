using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Mapper
{
  public static partial class MapperConfigModule
  {
    /// <summary>
    /// A config for vendor with every list empty and both dictionaries empty, so each get* reader
    /// falls back to its built-in defaults.
    /// </summary>
    public static MapperConfig empty(string vendor)
    {
      FSharpList<string> e = FSharpList<string>.Empty;
      return new MapperConfig(1, vendor, e, e, e, e, e, e, new Dictionary<string, int>(StringComparer.Ordinal), FSharpList<Tuple<string, string>>.Empty, e, e, e, e, e, e, 0, e, e, e, FSharpList<MappingSet>.Empty, FSharpList<SymmetryRule>.Empty, FSharpList<ExplicitMappingRule>.Empty, FSharpList<Tuple<string, string>>.Empty, new Dictionary<string, string>(StringComparer.Ordinal), FSharpList<SynonymGroup>.Empty, e, e, e, e, "", "", e, e, e, e, 0.0, e, 4);
    }

    /// <summary>
    /// empty(vendor) with the built-in default lists filled in.
    /// </summary>
    public static MapperConfig defaultsForVendor(string vendor)
    {
      MapperConfig c = MapperConfigModule.empty(vendor);
      return new MapperConfig(c.version, c.vendor, c.deviceCmdSuffix, c.deviceFbSuffix, c.koreanWorkState, c.koreanExclusions, c.memoryRegex, c.stationPatterns, c.durations, MapperConfigModule.defaultOutInPairs, MapperConfigModule.defaultFlowCapacityPatterns, MapperConfigModule.defaultXgkApiKeywords, c.deviceKeywords, c.flowKeywords, c.flowInclusions, c.displayRemoveTokens, c.workSplitDepth, MapperConfigModule.defaultXgkIOTypeTokens, MapperConfigModule.defaultXgkCompoundSuffixes, MapperConfigModule.defaultXgkOutputKeywords, MapperConfigModule.defaultLsXgkMappingSets, MapperConfigModule.defaultSymmetryRules, MapperConfigModule.defaultExplicitMappings, c.melsecKeywords, c.flowSiteOverrides, MapperConfigModule.defaultSynonymGroups, MapperConfigModule.defaultNoInMatchApis, MapperConfigModule.defaultNoInMatchDeviceKeywords, MapperConfigModule.defaultStopperApis, MapperConfigModule.defaultStopperSiblingApis, c.rotaryDeviceToken, c.rotaryCylToken, MapperConfigModule.defaultRotaryTurnTriggerApis, MapperConfigModule.defaultRotaryRotateApis, MapperConfigModule.defaultRotaryTurnSensorApis, MapperConfigModule.defaultCompoundApiPrefixes, c.similarityThreshold, c.partSensorKeywords, c.maxMergeWorksPerComp);
    }

    /// <summary>
    /// Reads a mapper.json text. Keys match the record's field names ignoring case and '_'
    /// ("symmetryRules", "SymmetryRules" and "symmetry_rules" are the same key); a missing key
    /// keeps the value of empty(vendor). Pairs are [out, in] arrays. Bad JSON or a value of the
    /// wrong kind throws.
    /// </summary>
    public static MapperConfig fromJson(string json)
    {
      using (JsonDocument doc = JsonDocument.Parse(json))
      {
        JsonElement root = doc.RootElement;
        if (root.ValueKind != JsonValueKind.Object)
          throw new JsonException("mapper.json root must be an object");
        Dictionary<string, JsonElement> p = JsonProps(root);
        MapperConfig c = MapperConfigModule.empty(JsonStr(p, "vendor", ""));
        FSharpList<string> L(string key, FSharpList<string> dflt) => p.TryGetValue(key, out JsonElement v) && v.ValueKind != JsonValueKind.Null ? JsonStrList(v) : dflt;
        FSharpList<Tuple<string, string>> P(string key, FSharpList<Tuple<string, string>> dflt) => p.TryGetValue(key, out JsonElement v) && v.ValueKind != JsonValueKind.Null ? JsonList(v, JsonPair) : dflt;
        FSharpList<T> R<T>(string key, FSharpList<T> dflt, Func<JsonElement, T> item) => p.TryGetValue(key, out JsonElement v) && v.ValueKind != JsonValueKind.Null ? JsonList(v, item) : dflt;
        int I(string key, int dflt) => p.TryGetValue(key, out JsonElement v) && v.ValueKind != JsonValueKind.Null ? v.GetInt32() : dflt;
        Dictionary<string, int> durations = c.durations;
        if (p.TryGetValue("durations", out JsonElement d) && d.ValueKind != JsonValueKind.Null)
          foreach (JsonProperty jp in d.EnumerateObject())
            durations[jp.Name] = jp.Value.GetInt32();
        Dictionary<string, string> overrides = c.flowSiteOverrides;
        if (p.TryGetValue("flowsiteoverrides", out JsonElement o) && o.ValueKind != JsonValueKind.Null)
          foreach (JsonProperty jp in o.EnumerateObject())
            overrides[jp.Name] = jp.Value.GetString();
        FSharpList<SymmetryRule> symmetryRules = R("symmetryrules", c.symmetryRules, e =>
        {
          Dictionary<string, JsonElement> q = JsonProps(e);
          return new SymmetryRule(JsonStr(q, "outputpattern", ""), JsonStr(q, "inputpattern", ""), JsonStr(q, "description", ""));
        });
        FSharpList<ExplicitMappingRule> explicitMappings = R("explicitmappings", c.explicitMappings, e =>
        {
          Dictionary<string, JsonElement> q = JsonProps(e);
          return new ExplicitMappingRule(JsonStr(q, "outputkeyword", ""), JsonStr(q, "inputkeyword", ""), JsonStr(q, "description", ""));
        });
        FSharpList<SynonymGroup> synonymGroups = R("synonymgroups", c.synonymGroups, e =>
        {
          Dictionary<string, JsonElement> q = JsonProps(e);
          return new SynonymGroup(JsonStr(q, "name", ""), q.TryGetValue("keywords", out JsonElement k) ? JsonStrList(k) : FSharpList<string>.Empty, JsonStr(q, "antonym", ""), JsonStr(q, "exclusive", ""), q.TryGetValue("antonyms", out JsonElement a) ? JsonStrList(a) : FSharpList<string>.Empty);
        });
        FSharpList<MappingSet> mappingSets = R("mappingsets", c.mappingSets, e =>
        {
          Dictionary<string, JsonElement> q = JsonProps(e);
          FSharpList<ApiMapping> apis = q.TryGetValue("apis", out JsonElement a) ? JsonList(a, x =>
          {
            Dictionary<string, JsonElement> r = JsonProps(x);
            return new ApiMapping(JsonStr(r, "name", ""), r.TryGetValue("outputkeywords", out JsonElement ok) ? JsonStrList(ok) : FSharpList<string>.Empty, r.TryGetValue("inputkeywords", out JsonElement ik) ? JsonStrList(ik) : FSharpList<string>.Empty);
          }) : FSharpList<ApiMapping>.Empty;
          return new MappingSet(JsonStr(q, "name", ""), q.TryGetValue("devicekeywords", out JsonElement dk) ? JsonStrList(dk) : FSharpList<string>.Empty, apis);
        });
        double similarity = p.TryGetValue("similaritythreshold", out JsonElement s) && s.ValueKind != JsonValueKind.Null ? s.GetDouble() : c.similarityThreshold;
        return new MapperConfig(I("version", c.version), c.vendor, L("devicecmdsuffix", c.deviceCmdSuffix), L("devicefbsuffix", c.deviceFbSuffix), L("koreanworkstate", c.koreanWorkState), L("koreanexclusions", c.koreanExclusions), L("memoryregex", c.memoryRegex), L("stationpatterns", c.stationPatterns), durations, P("outinsuffixpairs", c.outInSuffixPairs), L("flowcapacitypatterns", c.flowCapacityPatterns), L("apikeywords", c.apiKeywords), L("devicekeywords", c.deviceKeywords), L("flowkeywords", c.flowKeywords), L("flowinclusions", c.flowInclusions), L("displayremovetokens", c.displayRemoveTokens), I("worksplitdepth", c.workSplitDepth), L("iotypetokens", c.ioTypeTokens), L("compoundsuffixes", c.compoundSuffixes), L("outputkeywords", c.outputKeywords), mappingSets, symmetryRules, explicitMappings, P("melseckeywords", c.melsecKeywords), overrides, synonymGroups, L("noinmatchapis", c.noInMatchApis), L("noinmatchdevicekeywords", c.noInMatchDeviceKeywords), L("stopperapis", c.stopperApis), L("stoppersiblingapis", c.stopperSiblingApis), JsonStr(p, "rotarydevicetoken", c.rotaryDeviceToken), JsonStr(p, "rotarycyltoken", c.rotaryCylToken), L("rotaryturntriggerapis", c.rotaryTurnTriggerApis), L("rotaryrotateapis", c.rotaryRotateApis), L("rotaryturnsensorapis", c.rotaryTurnSensorApis), L("compoundapiprefixes", c.compoundApiPrefixes), similarity, L("partsensorkeywords", c.partSensorKeywords), I("maxmergeworkspercomp", c.maxMergeWorksPerComp));
      }
    }

    /// <summary>
    /// The object's properties by lower-case name without '_'; a later duplicate wins.
    /// </summary>
    internal static Dictionary<string, JsonElement> JsonProps(JsonElement obj)
    {
      Dictionary<string, JsonElement> props = new Dictionary<string, JsonElement>(StringComparer.Ordinal);
      foreach (JsonProperty jp in obj.EnumerateObject())
        props[jp.Name.Replace("_", "").ToLowerInvariant()] = jp.Value;
      return props;
    }

    internal static string JsonStr(Dictionary<string, JsonElement> props, string key, string dflt) => props.TryGetValue(key, out JsonElement v) && v.ValueKind != JsonValueKind.Null ? v.GetString() : dflt;

    internal static FSharpList<T> JsonList<T>(JsonElement arr, Func<JsonElement, T> item)
    {
      List<T> items = new List<T>();
      foreach (JsonElement e in arr.EnumerateArray())
        items.Add(item(e));
      return ListModule.OfSeq<T>(items);
    }

    internal static FSharpList<string> JsonStrList(JsonElement arr) => MapperConfigModule.JsonList(arr, e => e.GetString());

    /// <summary>
    /// A pair is written [out, in]; exactly two strings are required.
    /// </summary>
    internal static Tuple<string, string> JsonPair(JsonElement e)
    {
      if (e.ValueKind != JsonValueKind.Array || e.GetArrayLength() != 2)
        throw new JsonException("pair must be [out, in]");
      return new Tuple<string, string>(e[0].GetString(), e[1].GetString());
    }
  }
}
