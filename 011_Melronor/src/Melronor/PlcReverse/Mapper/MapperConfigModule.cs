/*
 * Resolves mapper configuration values. Most getters read one field of a MapperConfig and, when it
 * is null or empty, return a default exposed from MapperDefaults, so callers always get a usable
 * list or token. Loading goes through tryLoadSidecarWithWarnings: it looks for a JSON file beside
 * the PLC file, checks its size, parses it with fromJson, and then removes flow-site override keys
 * that fail to compile as regular expressions. Size, parse and validation problems are added to
 * the caller's warnings list, and an empty(vendor) config or a None option is returned in their
 * place. The JSON option properties read and write static members of MapperDefaults, so assigning
 * one affects every later reader of that member.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Patterns;

namespace Melronor.PlcReverse.Mapper
{
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
  public static partial class MapperConfigModule
  {
    /// <summary>
    /// Stateless function object that turns a SymmetryRule into a tuple for ListModule.Map in
    /// defaultsForVendorSymmetryRulesTest; the single shared Instance is reused for every call.
    /// </summary>
    [Serializable]
    internal sealed class SymmetryRuleToTuple : FSharpFunc<SymmetryRule, Tuple<string, string>>
    {
      internal static readonly MapperConfigModule.SymmetryRuleToTuple Instance = new MapperConfigModule.SymmetryRuleToTuple();

      [DebuggerNonUserCode]
      internal SymmetryRuleToTuple()
      {
      }

      /// <summary>
      /// The output pattern text becomes Item1 and the input pattern text becomes Item2, so callers
      /// reading pairs must keep that order.
      /// </summary>
      public override Tuple<string, string> Invoke(SymmetryRule r) => new Tuple<string, string>(r.outputPatternText, r.inputPatternText);
    }
    [global::Microsoft.FSharp.Core.LiteralAttribute]
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal const int MaxMapperJsonBytes = 52428800;
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static JsonSerializerOptions jsonReadOpts => MapperDefaults.CaseInsensitiveOptions;
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static JsonSerializerOptions JsonReadOptionsOverride
    {
      // The setter writes the static MapperDefaults.DefaultOptions, so an assignment here is
      // global to the process, not scoped to one config.
      get { return MapperDefaults.DefaultOptions; }
      set { MapperDefaults.DefaultOptions = value; }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static JsonSerializerOptions jsonWriteOpts => MapperDefaults.IndentedOptions;
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static JsonSerializerOptions JsonWriteOptionsOverride
    {
      // Like JsonReadOptionsOverride, assigning this replaces the static
      // MapperDefaults.FallbackOptions for all code that reads it.
      get { return MapperDefaults.FallbackOptions; }
      set { MapperDefaults.FallbackOptions = value; }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultFlowCapacityPatterns => MapperDefaults.SlotNamePatterns;

    public static FSharpList<string> getFlowCapacityPatterns(MapperConfig cfg)
    {
      FSharpList<string> flowCapacityPatterns = cfg.flowCapacityPatterns;
      // An empty FSharpList has TailOrNull == null, so both a missing field and an explicit []
      // fall back to the defaults; a configured list replaces the defaults entirely rather than
      // extending them.
      return Operators.IsNull((object) flowCapacityPatterns) || flowCapacityPatterns.TailOrNull == null ? MapperConfigModule.defaultFlowCapacityPatterns : flowCapacityPatterns;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<Tuple<string, string>> defaultOutInPairs => MapperDefaults.SuffixReplacements;

    /// <summary>
    /// Only null triggers the defaults here: an explicit empty list is returned as is, which leaves
    /// no suffix pairs at all.
    /// </summary>
    public static FSharpList<Tuple<string, string>> getOutInPairs(MapperConfig cfg) => !Operators.IsNull((object) cfg.outInSuffixPairs) ? cfg.outInSuffixPairs : MapperConfigModule.defaultOutInPairs;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultXgkApiKeywords => MapperDefaults.ActionKeywords;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultXgkOutputKeywords => MapperDefaults.DeviceTypeKeywords;

    public static FSharpList<string> getOutputKeywords(MapperConfig cfg)
    {
      FSharpList<string> outputKeywords = cfg.outputKeywords;
      // Null or empty gives the defaults alone; otherwise the configured keywords extend the
      // defaults rather than replacing them.
      if (Operators.IsNull((object) outputKeywords) || outputKeywords.TailOrNull == null)
        return MapperConfigModule.defaultXgkOutputKeywords;
      ListCollector<string> listCollector = new ListCollector<string>();
      listCollector.AddMany((IEnumerable<string>) MapperConfigModule.defaultXgkOutputKeywords);
      // Defaults are added first and Distinct keeps each first occurrence, so defaults [A; B] with
      // config [B; C] yield [A; B; C].
      return ListModule.Distinct<string>(listCollector.AddManyAndClose((IEnumerable<string>) outputKeywords));
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultXgkDeviceTypeSuffixes => MapperDefaults.DeviceSuffixes;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<Tuple<string, string>> defaultXgkKoreanNormalizePairs => MapperDefaults.PatternReplacements;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultXgkCompoundSuffixes => MapperDefaults.SignalKeywords;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultXgkIOTypeTokens => MapperDefaults.DevicePrefixes;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultXgkDeviceExclusions => MapperDefaults.ReservedTags;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<SymmetryRule> defaultSymmetryRules => MapperDefaults.SymmetryRules;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<ExplicitMappingRule> defaultExplicitMappings => MapperDefaults.ExplicitMappingRules;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<SynonymGroup> defaultSynonymGroups => MapperDefaults.SynonymGroups;

    public static FSharpList<SynonymGroup> getSynonymGroups(MapperConfig cfg)
    {
      FSharpList<SynonymGroup> synonymGroups = cfg.synonymGroups;
      // Configured synonym groups replace the default groups wholesale; they are not merged.
      return Operators.IsNull((object) synonymGroups) || synonymGroups.TailOrNull == null ? MapperConfigModule.defaultSynonymGroups : synonymGroups;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultNoInMatchApis => MapperDefaults.SensingNames;

    public static FSharpList<string> getNoInMatchApis(MapperConfig cfg)
    {
      FSharpList<string> noInMatchApis = cfg.noInMatchApis;
      // Same null-or-empty fallback as the other list getters; the stopper, sibling, rotary and
      // prefix getters below follow this pattern too.
      return Operators.IsNull((object) noInMatchApis) || noInMatchApis.TailOrNull == null ? MapperConfigModule.defaultNoInMatchApis : noInMatchApis;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultNoInMatchDeviceKeywords => MapperDefaults.CheckNames;

    public static FSharpList<string> getNoInMatchDeviceKeywords(MapperConfig cfg)
    {
      FSharpList<string> inMatchDeviceKeywords = cfg.noInMatchDeviceKeywords;
      return Operators.IsNull((object) inMatchDeviceKeywords) || inMatchDeviceKeywords.TailOrNull == null ? MapperConfigModule.defaultNoInMatchDeviceKeywords : inMatchDeviceKeywords;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultStopperApis => MapperDefaults.StopperNames;

    public static FSharpList<string> getStopperApis(MapperConfig cfg)
    {
      FSharpList<string> stopperApis = cfg.stopperApis;
      return Operators.IsNull((object) stopperApis) || stopperApis.TailOrNull == null ? MapperConfigModule.defaultStopperApis : stopperApis;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultStopperSiblingApis => MapperDefaults.UpNames;

    public static FSharpList<string> getStopperSiblingApis(MapperConfig cfg)
    {
      FSharpList<string> siblingApis = cfg.stopperSiblingApis;
      return Operators.IsNull((object) siblingApis) || siblingApis.TailOrNull == null ? MapperConfigModule.defaultStopperSiblingApis : siblingApis;
    }

    public static string getRotaryDeviceToken(MapperConfig cfg)
    {
      string rotaryDeviceToken = cfg.rotaryDeviceToken;
      // Only null or exactly "" fall back to "ROT"; a whitespace-only string such as " " is
      // returned unchanged.
      return Operators.IsNull((object) rotaryDeviceToken) || Operators.Equals((object) rotaryDeviceToken, (object) "") ? "ROT" : rotaryDeviceToken;
    }

    public static string getRotaryCylToken(MapperConfig cfg)
    {
      string rotaryCylToken = cfg.rotaryCylToken;
      // Same rule as the device token, with "CYL" as the fallback.
      return Operators.IsNull((object) rotaryCylToken) || Operators.Equals((object) rotaryCylToken, (object) "") ? "CYL" : rotaryCylToken;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultRotaryTurnTriggerApis => MapperDefaults.OriginRotateNames;

    public static FSharpList<string> getRotaryTurnTriggerApis(MapperConfig cfg)
    {
      FSharpList<string> turnTriggerApis = cfg.rotaryTurnTriggerApis;
      return Operators.IsNull((object) turnTriggerApis) || turnTriggerApis.TailOrNull == null ? MapperConfigModule.defaultRotaryTurnTriggerApis : turnTriggerApis;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultRotaryRotateApis => MapperDefaults.RotateNames;

    public static FSharpList<string> getRotaryRotateApis(MapperConfig cfg)
    {
      FSharpList<string> rotaryRotateApis = cfg.rotaryRotateApis;
      return Operators.IsNull((object) rotaryRotateApis) || rotaryRotateApis.TailOrNull == null ? MapperConfigModule.defaultRotaryRotateApis : rotaryRotateApis;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultRotaryTurnSensorApis => MapperDefaults.TurnNames;

    public static FSharpList<string> getRotaryTurnSensorApis(MapperConfig cfg)
    {
      FSharpList<string> turnSensorApis = cfg.rotaryTurnSensorApis;
      return Operators.IsNull((object) turnSensorApis) || turnSensorApis.TailOrNull == null ? MapperConfigModule.defaultRotaryTurnSensorApis : turnSensorApis;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> defaultCompoundApiPrefixes => MapperDefaults.UpDownPrefixes;

    public static FSharpList<string> getCompoundApiPrefixes(MapperConfig cfg)
    {
      FSharpList<string> compoundApiPrefixes = cfg.compoundApiPrefixes;
      return Operators.IsNull((object) compoundApiPrefixes) || compoundApiPrefixes.TailOrNull == null ? MapperConfigModule.defaultCompoundApiPrefixes : compoundApiPrefixes;
    }

    public static FSharpList<string> getPartSensorKeywords(MapperConfig cfg)
    {
      FSharpList<string> sensorKeywords = cfg.partSensorKeywords;
      // There is no built-in keyword list here: null or empty yields an empty list, so part-sensor
      // matching has nothing to match unless the config supplies keywords.
      return Operators.IsNull((object) sensorKeywords) || sensorKeywords.TailOrNull == null ? FSharpList<string>.Empty : sensorKeywords;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<MappingSet> defaultLsXgkMappingSets => MapperDefaults.MappingSets;

    /// <summary>
    /// Removes invalid keys in place from the dictionary it is given and returns cfg as the same
    /// reference. Callers see the pruning through cfg only because they pass cfg.flowSiteOverrides
    /// as overrides.
    /// </summary>
    internal static MapperConfig RemoveInvalidFlowSiteOverrides(List<string> warnings, MapperConfig cfg, Dictionary<string, string> overrides, int flowSiteOverridesCount, Unit unitVar)
    {
      // Sizing both arrays to the override count is enough, because each entry records at most one
      // failure.
      string[] strArray1 = new string[flowSiteOverridesCount];
      string[] strArray2 = new string[flowSiteOverridesCount];
      int index = 0;
      foreach (KeyValuePair<string, string> keyValuePair in overrides)
      {
        string key = keyValuePair.Key;
        // Null or whitespace-only keys are flagged with a fixed reason and are never compiled as
        // patterns.
        if (key == null || string.Equals(key.Trim(), ""))
        {
          strArray1[index] = key;
          strArray2[index] = "빈 키";
          ++index;
        }
        else
        {
          try
          {
            // The Regex is built only to test whether the key compiles, and the instance is
            // discarded. Override values are not checked.
            new Regex(key);
          }
          catch (Exception ex)
          {
            // Unwraps RuntimeWrappedException so that the message recorded is the underlying
            // error's.
            object obj = ex is RuntimeWrappedException ? ((RuntimeWrappedException) ex).WrappedException : (object) ex;
            Exception exception = (Exception) obj;
            strArray1[index] = key;
            strArray2[index] = exception.Message;
            ++index;
          }
        }
      }
      // With no invalid keys, it returns early and leaves both the dictionary and warnings
      // untouched.
      if (index == 0)
        return cfg;
      int num = index - 1;
      int index1 = 0;
      if (index1 <= num)
      {
        do
        {
          // Removal waits until the foreach has finished, because changing a Dictionary during
          // enumeration throws. Each removed key adds one warning that carries its key and reason.
          bool flag = overrides.Remove(strArray1[index1]);
          warnings.Add(PrintfModule.PrintFormatToStringThen<string>((PrintfFormat<string, Unit, string, string>) new PrintfFormat<string, Unit, string, string, Tuple<string, string>>("[MapperConfig] FlowSiteOverrides 잘못된 정규식 제거 (key='%P()', 오류='%P()')", new object[2]{ (object) strArray1[index1], (object) strArray2[index1] }, (Type[]) null)));
          ++index1;
        }
        while (index1 != num + 1);
      }
      return cfg;
    }

    [CompilationArgumentCounts(new int[] {1, 1, 1})]
    public static MapperConfig tryLoadSidecarWithWarnings(string plcPath, string vendor, List<string> warnings)
    {
      // The sidecar sits beside the PLC file with the suffix appended, for example "line.csv"
      // becomes "line.csv.mapper.json".
      string path = plcPath + ".mapper.json";
      // A missing sidecar is the normal case: it returns empty(vendor) and adds no warning.
      if (System.IO.File.Exists(path))
      {
        long length = new FileInfo(path).Length;
        // The length is checked before any read so an oversized file is never loaded. The reported
        // MB uses integer division, so 60,000,000 bytes shows as 57.
        if (length > MapperConfigModule.MaxMapperJsonBytes)
        {
          warnings.Add(PrintfModule.PrintFormatToStringThen<string>((PrintfFormat<string, Unit, string, string>) new PrintfFormat<string, Unit, string, string, long>("[MapperConfig] mapper.json 파일이 너무 큽니다 (%P() MB > 50 MB) — empty config 사용", new object[1]
          {
            (object) (length / 1024L / 1024L)
          }, (Type[]) null)));
          return MapperConfigModule.empty(vendor);
        }
        MapperConfig cfg2;
        // Any exception thrown while reading, parsing or pruning inside this block becomes a
        // warning with the path and message, and the result is empty(vendor), so a broken sidecar
        // does not abort the load.
        try
        {
          MapperConfig cfg = MapperConfigModule.fromJson(System.IO.File.ReadAllText(path));
          // Pruning runs right after parsing, so a config returned from here holds only override
          // keys that compile.
          cfg2 = MapperConfigModule.RemoveInvalidFlowSiteOverrides(warnings, cfg, cfg.flowSiteOverrides, cfg.flowSiteOverrides.Count, null);
        }
        catch (Exception ex)
        {
          object obj = ex is RuntimeWrappedException ? ((RuntimeWrappedException) ex).WrappedException : (object) ex;
          Exception exception = (Exception) obj;
          warnings.Add(PrintfModule.PrintFormatToStringThen<string>((PrintfFormat<string, Unit, string, string>) new PrintfFormat<string, Unit, string, string, Tuple<string, string>>("[MapperConfig] sidecar 파싱 실패 (%P()): %P() — empty config 사용", new object[2]
          {
            (object) path,
            (object) exception.Message
          }, (Type[]) null)));
          cfg2 = MapperConfigModule.empty(vendor);
        }
        return cfg2;
      }
      return MapperConfigModule.empty(vendor);
    }

    /// <summary>
    /// vendor의 default symmetry_rules를 [|out, in|] 튜플 배열로 반환.
    /// </summary>
    public static Tuple<string, string>[] defaultsForVendorSymmetryRulesTest(string vendor) => ListModule.ToArray<Tuple<string, string>>(ListModule.Map<SymmetryRule, Tuple<string, string>>((FSharpFunc<SymmetryRule, Tuple<string, string>>) MapperConfigModule.SymmetryRuleToTuple.Instance, MapperConfigModule.defaultsForVendor(vendor).symmetryRules));

    /// <summary>
    /// Unlike the sidecar loader, a parse failure returns None instead of an empty config, so
    /// callers can tell bad JSON apart from a valid config. The warning is tagged MapperGenerator
    /// rather than MapperConfig.
    /// </summary>
    [CompilationArgumentCounts(new int[] {1, 1})]
    public static FSharpOption<MapperConfig> tryFromJsonWithWarnings(string json, List<string> warnings)
    {
      FSharpOption<MapperConfig> fsharpOption;
      try
      {
        fsharpOption = FSharpOption<MapperConfig>.Some(MapperConfigModule.fromJson(json));
      }
      catch (Exception ex)
      {
        object obj = ex is RuntimeWrappedException ? ((RuntimeWrappedException) ex).WrappedException : (object) ex;
        Exception exception = (Exception) obj;
        warnings.Add("[MapperGenerator] fromJson 파싱 실패: " + exception.Message);
        // A null FSharpOption is how F# represents None, so callers should test it with the option
        // API and not dereference it.
        fsharpOption = (FSharpOption<MapperConfig>) null;
      }
      return fsharpOption;
    }
  }
}
