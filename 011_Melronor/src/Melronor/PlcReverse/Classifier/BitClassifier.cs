/*
 * Assigns each PLC bit address a BitKind, a score and, where it can, a device-name remainder and
 * an API text, by running a fixed chain of tests in which the first test that fires decides the
 * result. Public entry points (classifyHybrid, buildLsCards) normalise the vendor text and turn F#
 * sets into HashSets. The internal Classify* methods then run in a set order: address-shape rules
 * from VendorRules first, then symbol-name rules (suffix dictionary, Korean work-state words,
 * extra keyword arrays), then slot and card maps for LS parts. Coil/condition membership is the
 * last resort. The try* helpers return null when their vendor gate or match fails, so the caller
 * moves on to the next rule. ApplyExtraSuffixes, unknownRatio and directionMapOfDict work
 * afterwards on whole result maps.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Classifier;

[RequireQualifiedAccess]
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class BitClassifier
{
  /// <summary>
  /// Looks up the symbol name in the suffix dictionary and keeps only Command or Observe matches;
  /// any other kind returns null so the caller can try other rules. The remainder is the name with
  /// the last pat.Length characters removed. For a 10-character name whose matched text has 3
  /// characters, the remainder is the first 7 characters. If the name is no longer than the matched
  /// text, the whole name is kept, so the remainder is never empty here. The matched ApiKind goes
  /// out as text, and the score is fixed at 0.85.
  /// </summary>
  internal static FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> ClassifyBySuffix(string symbolName, Unit unitVar)
  {
    FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> match = SuffixDictionary.tryMatch(symbolName);
    if ((object)match != null)
    {
      BitKind kind = match.Value.Item2;
      if (kind.Tag == BitKind.Tags.Command || kind.Tag == BitKind.Tags.Observe)
      {
        string pat = match.Value.Item3;
        // Cutting by length alone assumes the matched text sits at the end of the name; when the
        // lengths are equal the full name is returned rather than an empty string.
        string rest = symbolName.Length > pat.Length ? symbolName.Substring(0, symbolName.Length - pat.Length) : symbolName;
        return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(kind, FSharpOption<string>.Some(rest), FSharpOption<string>.Some(SuffixDictionary.apiToString(match.Value.Item1)), 0.85));
      }
    }
    return null;
  }

  /// <summary>
  /// Applies only to LS vendors, with a non-empty symbol name, on bits whose text does not start
  /// with "%". Other bits return null and fall through to the Mitsubishi and Omron reclassifiers in
  /// ClassifyByNameComment. A name-suffix hit from LsCardClassifier wins at 0.9. Otherwise the
  /// generic suffix lookup is tried at 0.85, and it can itself return null.
  /// </summary>
  [CompilationArgumentCounts(new[] { 1, 1, 1 })]
  internal static FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> tryLsMemoryReclassify(VendorKind vk, string bit, string symbolName)
  {
    VendorKind obj = VendorKind.Ls;
    if (vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && !string.IsNullOrEmpty(symbolName) && !bit.StartsWith("%"))
    {
      FSharpOption<BitKind> fSharpOption = LsCardClassifier.tryNameSuffix(symbolName);
      if ((object)fSharpOption != null)
      {
        BitKind kind = fSharpOption.Value;
        // splitDeviceApi supplies both the device remainder and an optional API part, unlike
        // ClassifyBySuffix, which derives them from the dictionary match.
        Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(symbolName);
        string item = tuple.Item1;
        FSharpOption<string> item2 = tuple.Item2;
        return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(kind, FSharpOption<string>.Some(item), item2, 0.9));
      }
      return ClassifyBySuffix(symbolName, null);
    }
    return null;
  }

  /// <summary>
  /// Runs the suffix lookup on the stripped name (cleanSym) but the Korean work-state test on the
  /// original symbolName. A virtual suffix therefore hides nothing from the suffix dictionary,
  /// while the work-state result keeps its remainder from the original text. Returns null when
  /// neither fires.
  /// </summary>
  internal static FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> ClassifyByCleanSuffix(string symbolName, string cleanSym, Unit unitVar)
  {
    FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> match = SuffixDictionary.tryMatch(cleanSym);
    if ((object)match != null)
    {
      BitKind kind = match.Value.Item2;
      if (kind.Tag == BitKind.Tags.Command || kind.Tag == BitKind.Tags.Observe)
      {
        string pat = match.Value.Item3;
        // The remainder comes from cleanSym, not symbolName, so any stripped virtual suffix does
        // not reappear in the device part.
        string rest = cleanSym.Length > pat.Length ? cleanSym.Substring(0, cleanSym.Length - pat.Length) : cleanSym;
        return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(kind, FSharpOption<string>.Some(rest), FSharpOption<string>.Some(SuffixDictionary.apiToString(match.Value.Item1)), 0.85));
      }
    }
    if (KoreanWorkState.isWorkState(symbolName))
    {
      Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(symbolName);
      string item = tuple.Item1;
      FSharpOption<string> item2 = tuple.Item2;
      return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.WorkState, FSharpOption<string>.Some(item), item2, 0.85));
    }
    return null;
  }

  /// <summary>
  /// Tried in this order: HMI/internal names become Internal with no remainder. A case-insensitive
  /// hit on any extraWS entry becomes WorkState. After that come the suffix and Korean work-state
  /// rules. The order matters: a name that is both HMI-like and contains an extra work-state word
  /// is Internal. Returns null when nothing fires, which makes ClassifyByNameComment fall back to
  /// the coil rule.
  /// </summary>
  internal static FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> ClassifyByExtraWorkState(string symbolName, string[] extraWS, Unit unitVar)
  {
    if (KoreanWorkState.isHmiOrInternal(symbolName))
    {
      return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Internal, null, null, 0.85));
    }
    bool flag = false;
    // Sets the flag once any entry is found; the !flag guard skips later Contains calls but the
    // loop still walks the whole array. An empty array leaves the flag false. An empty string
    // entry matches every name, because String.Contains treats "" as present.
    for (int num = 0; num < extraWS.Length; num++)
    {
      if (!flag && symbolName.Contains(extraWS[num], StringComparison.OrdinalIgnoreCase))
      {
        flag = true;
      }
    }
    Tuple<string, FSharpOption<string>> tuple;
    FSharpOption<string> item2;
    if (flag)
    {
      tuple = SymbolNormalizer.splitDeviceApi(symbolName);
      string value = tuple.Item1;
      item2 = tuple.Item2;
      return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.WorkState, FSharpOption<string>.Some(value), item2, 0.85));
    }
    // The Melsec virtual suffix is stripped before the suffix lookup. When stripping changes
    // nothing, the suffix lookup runs on the original name and then the work-state test is tried.
    string cleanSym = SymbolNormalizer.stripMelsecVirtualSuffix(symbolName);
    // string.Equals here is an ordinal comparison, so only a real change made by the stripping
    // takes the clean-suffix branch.
    if (!string.Equals(cleanSym, symbolName))
    {
      return ClassifyByCleanSuffix(symbolName, cleanSym, null);
    }
    FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> bySuffix = ClassifyBySuffix(symbolName, null);
    if ((object)bySuffix != null)
    {
      return bySuffix;
    }
    if (KoreanWorkState.isWorkState(symbolName))
    {
      tuple = SymbolNormalizer.splitDeviceApi(symbolName);
      string item = tuple.Item1;
      item2 = tuple.Item2;
      return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.WorkState, FSharpOption<string>.Some(item), item2, 0.85));
    }
    return null;
  }

  /// <summary>
  /// Mitsubishi-only reclassification of a bit from its symbol name. Names holding any extraExcl
  /// entry (case-insensitive) are forced to Internal at 0.85 before any other test. The rest is
  /// handled by ClassifyByExtraWorkState. Other vendors, and a null or empty name, return null.
  /// </summary>
  [CompilationArgumentCounts(new[] { 1, 1, 1, 1 })]
  internal static FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> tryMitsuCommentReclassify(VendorKind vk, string symbolName, string[] extraWS, string[] extraExcl)
  {
    VendorKind obj = VendorKind.Mitsu;
    if (vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && !string.IsNullOrEmpty(symbolName))
    {
      bool flag = false;
      for (int num = 0; num < extraExcl.Length; num++)
      {
        if (!flag && symbolName.Contains(extraExcl[num], StringComparison.OrdinalIgnoreCase))
        {
          flag = true;
        }
      }
      if (flag)
      {
        return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Internal, null, null, 0.85));
      }
      return ClassifyByExtraWorkState(symbolName, extraWS, null);
    }
    return null;
  }

  /// <summary>
  /// Keyword list the Omron noun fallback scans; the getter reads DeviceKeywords.Keywords on each
  /// access, including once per loop step in ClassifyOmronByNoun.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  internal static string[] omronActuatorNouns
  {
    get
    {
      return DeviceKeywords.Keywords;
    }
  }

  /// <summary>
  /// Last Omron name rule. A suffix match of kind Aux or Internal returns that kind with no
  /// remainder. Command or Observe return a remainder and API text, as in ClassifyBySuffix. Any
  /// other matched kind falls through to the noun scan. A name containing any device keyword
  /// becomes Command at 0.8, with the whole name as remainder and no API. Returns null when no
  /// keyword is present.
  /// </summary>
  internal static FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> ClassifyOmronByNoun(string symbolName, Unit unitVar)
  {
    FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> match = SuffixDictionary.tryMatch(symbolName);
    if ((object)match != null)
    {
      BitKind kind = match.Value.Item2;
      switch (kind.Tag)
      {
        case BitKind.Tags.Aux:
          return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Aux, null, null, 0.85));
        case BitKind.Tags.Internal:
          return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Internal, null, null, 0.85));
        case BitKind.Tags.Command:
        case BitKind.Tags.Observe:
        {
          string pat = match.Value.Item3;
          string rest = symbolName.Length > pat.Length ? symbolName.Substring(0, symbolName.Length - pat.Length) : symbolName;
          return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(kind, FSharpOption<string>.Some(rest), FSharpOption<string>.Some(SuffixDictionary.apiToString(match.Value.Item1)), 0.85));
        }
      }
    }
    // Same any-match scan as the extra-keyword loops: case-insensitive, and stopped from
    // re-setting once true.
    bool flag = false;
    for (int num = 0; num < omronActuatorNouns.Length; num++)
    {
      if (!flag && symbolName.Contains(omronActuatorNouns[num], StringComparison.OrdinalIgnoreCase))
      {
        flag = true;
      }
    }
    if (flag)
    {
      return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Command, FSharpOption<string>.Some(symbolName), null, 0.8));
    }
    return null;
  }

  /// <summary>
  /// Omron name rules in priority order: user exclusions, then HMI/internal, then work state (an
  /// extraWS hit or the Korean test), then the noun fallback. Exclusions are checked first, so an
  /// excluded name never becomes WorkState or Command even when it also contains a work-state word
  /// or a device keyword.
  /// </summary>
  internal static FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> ClassifyOmronByComment(string symbolName, string[] extraWS, string[] extraExcl, Unit unitVar)
  {
    bool flag = false;
    for (int num = 0; num < extraExcl.Length; num++)
    {
      if (!flag && symbolName.Contains(extraExcl[num], StringComparison.OrdinalIgnoreCase))
      {
        flag = true;
      }
    }
    if (flag)
    {
      return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Internal, null, null, 0.85));
    }
    if (KoreanWorkState.isHmiOrInternal(symbolName))
    {
      return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.Internal, null, null, 0.85));
    }
    bool flag2 = false;
    for (int num5 = 0; num5 < extraWS.Length; num5++)
    {
      if (!flag2 && symbolName.Contains(extraWS[num5], StringComparison.OrdinalIgnoreCase))
      {
        flag2 = true;
      }
    }
    // Both work-state sources share one branch, so an extraWS hit and a Korean work-state match
    // give identical results at 0.85.
    if (flag2 || KoreanWorkState.isWorkState(symbolName))
    {
      Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(symbolName);
      string value = tuple.Item1;
      FSharpOption<string> item2 = tuple.Item2;
      return FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>>.Some(new Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>(BitKind.WorkState, FSharpOption<string>.Some(value), item2, 0.85));
    }
    return ClassifyOmronByNoun(symbolName, null);
  }

  /// <summary>
  /// Omron gate in front of ClassifyOmronByComment. It returns null for other vendors or a
  /// null/empty name, so ClassifyByNameComment can move on to its coil fallback.
  /// </summary>
  [CompilationArgumentCounts(new[] { 1, 1, 1, 1 })]
  internal static FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> tryOmronCommentReclassify(VendorKind vk, string symbolName, string[] extraWS, string[] extraExcl)
  {
    VendorKind obj = VendorKind.Omron;
    if (!vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) || string.IsNullOrEmpty(symbolName))
    {
      return null;
    }
    return ClassifyOmronByComment(symbolName, extraWS, extraExcl, null);
  }

  /// <summary>
  /// Reached through classifyWithCardsHs for bits that VendorRules.isMemoryK accepts. A Mitsubishi
  /// bit starting with 'B' that appears as a coil becomes Command at 0.85, with the bit itself as
  /// remainder. An Omron bit starting with 'W' that appears as a coil becomes WorkState at 0.85.
  /// Everything else is plain Memory at 1.0. The first-letter test is an exact, case-sensitive char
  /// compare.
  /// </summary>
  internal static ClassifiedBit ClassifyMitsuMemory(string vendor, HashSet<string> coilHs, string bit, VendorKind vk, Unit unitVar)
  {
    VendorKind obj = VendorKind.Mitsu;
    BitKind bitKind;
    FSharpOption<string> rest;
    FSharpOption<string> symbolRaw;
    if (vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && bit.Length >= 1 && bit[0] == 'B' && coilHs.Contains(bit))
    {
      bitKind = BitKind.Command;
      rest = FSharpOption<string>.Some(bit);
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.85);
    }
    obj = VendorKind.Omron;
    if (vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && bit.Length >= 1 && bit[0] == 'W' && coilHs.Contains(bit))
    {
      bitKind = BitKind.WorkState;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.85);
    }
    bitKind = BitKind.Memory;
    rest = null;
    symbolRaw = null;
    return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 1.0);
  }

  /// <summary>
  /// Falls back to how the bit is used in the ladder. A bit that is both coil and condition is
  /// Command at 0.7. Coil only is Command at 0.6. Condition only is Observe at 0.6. Neither is
  /// Unknown at 0.3. The remainder is splitDeviceApi's device part, or none when that part is
  /// empty. The API part from the split is dropped, so symbolRaw is always none here.
  /// </summary>
  internal static ClassifiedBit ClassifyByCoilCond(string vendor, HashSet<string> coilHs, HashSet<string> condHs, string bit, Unit unitVar)
  {
    bool flag = coilHs.Contains(bit);
    bool flag2 = condHs.Contains(bit);
    Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(bit);
    string item = tuple.Item1;
    FSharpOption<string> fSharpOption = (string.IsNullOrEmpty(item) ? ((FSharpOption<string>)null) : FSharpOption<string>.Some(item));
    BitKind bitKind;
    FSharpOption<string> symbolRaw;
    if (flag && flag2)
    {
      bitKind = BitKind.Command;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), fSharpOption, symbolRaw, vendor, 0.7);
    }
    if (flag)
    {
      bitKind = BitKind.Command;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), fSharpOption, symbolRaw, vendor, 0.6);
    }
    if (flag2)
    {
      bitKind = BitKind.Observe;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), fSharpOption, symbolRaw, vendor, 0.6);
    }
    bitKind = BitKind.Unknown;
    symbolRaw = null;
    return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), fSharpOption, symbolRaw, vendor, 0.3);
  }

  /// <summary>
  /// Uses the suffix dictionary on the bit text itself. Aux and Internal matches return at 0.9 with
  /// no remainder. A match with a real ApiKind returns its kind at 1.0, with the remainder cut as
  /// in ClassifyBySuffix. A match whose ApiKind is NoApi, and no match at all, both drop to
  /// ClassifyByCoilCond.
  /// </summary>
  internal static ClassifiedBit ClassifyByTryMatch(string vendor, HashSet<string> coilHs, HashSet<string> condHs, string bit, Unit unitVar)
  {
    FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> fSharpOption = SuffixDictionary.tryMatch(bit);
    if ((object)fSharpOption != null)
    {
      BitKind bitKind = fSharpOption.Value.Item2;
      if (bitKind.Equals(BitKind.Aux, LanguagePrimitives.GenericEqualityComparer))
      {
        return new ClassifiedBit(bit, BitKind.Aux, BitKindModule.toAddressKind(BitKind.Aux), null, null, vendor, 0.9);
      }
      if (bitKind.Equals(BitKind.Internal, LanguagePrimitives.GenericEqualityComparer))
      {
        return new ClassifiedBit(bit, BitKind.Internal, BitKindModule.toAddressKind(BitKind.Internal), null, null, vendor, 0.9);
      }
      SuffixDictionary.ApiKind pat = fSharpOption.Value.Item1;
      if (!pat.Equals(SuffixDictionary.ApiKind.NoApi, LanguagePrimitives.GenericEqualityComparer))
      {
        string suffix = fSharpOption.Value.Item3;
        string text = bit.Length > suffix.Length ? bit.Substring(0, bit.Length - suffix.Length) : bit;
        FSharpOption<string> rest = FSharpOption<string>.Some(text);
        FSharpOption<string> symbolRaw = FSharpOption<string>.Some(SuffixDictionary.apiToString(pat));
        return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 1.0);
      }
    }
    return ClassifyByCoilCond(vendor, coilHs, condHs, bit, null);
  }

  /// <summary>
  /// Raw input addresses (per VendorRules.isRawInputK) are Observe at 1.0, except Mitsubishi inputs
  /// that are also written as coils, which become Command at 0.85. For non-input bits, the
  /// HMI/internal and Korean work-state tests on the bit text come before the suffix dictionary, so
  /// a bit matching both becomes Internal or WorkState, not a dictionary kind.
  /// </summary>
  internal static ClassifiedBit ClassifyRawInput(string vendor, HashSet<string> coilHs, HashSet<string> condHs, string bit, VendorKind vk, Unit unitVar)
  {
    BitKind bitKind;
    FSharpOption<string> rest;
    FSharpOption<string> symbolRaw;
    if (VendorRules.isRawInputK(vk, bit))
    {
      VendorKind obj = VendorKind.Mitsu;
      if (vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && coilHs.Contains(bit))
      {
        bitKind = BitKind.Command;
        rest = FSharpOption<string>.Some(bit);
        symbolRaw = null;
        return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.85);
      }
      bitKind = BitKind.Observe;
      rest = FSharpOption<string>.Some(bit);
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 1.0);
    }
    if (KoreanWorkState.isHmiOrInternal(bit))
    {
      bitKind = BitKind.Internal;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.9);
    }
    if (KoreanWorkState.isWorkState(bit))
    {
      Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(bit);
      string item = tuple.Item1;
      symbolRaw = tuple.Item2;
      bitKind = BitKind.WorkState;
      rest = FSharpOption<string>.Some(item);
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.9);
    }
    return ClassifyByTryMatch(vendor, coilHs, condHs, bit, null);
  }

  /// <summary>
  /// Vendor address rules in order: AB device feedback becomes Observe at 0.95. Omron CIO goes to
  /// ClassifyOmronCio. Raw outputs use the LS card map when it gives Observe or Command (0.95). Any
  /// other raw output becomes Command at 1.0. All remaining bits go to ClassifyRawInput.
  /// </summary>
  internal static ClassifiedBit ClassifyByVendorRules(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, BitKind> lsCards, string bit, VendorKind vk, Unit unitVar)
  {
    if (VendorRules.isAbDeviceFeedbackK(vk, bit))
    {
      Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(bit);
      string item = tuple.Item1;
      FSharpOption<string> item2 = tuple.Item2;
      BitKind obj = BitKind.Observe;
      FSharpOption<string> rest = FSharpOption<string>.Some(item);
      FSharpOption<string> symbolRaw = item2;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), rest, symbolRaw, vendor, 0.95);
    }
    if (VendorRules.isOmronCioK(vk, bit))
    {
      return ClassifyOmronCio(vendor, coilHs, condHs, bit, vk, null);
    }
    if (VendorRules.isRawOutputK(vk, bit))
    {
      // Only Observe and Command card kinds are used; any other card kind, or no card entry, ends
      // in the Command default.
      FSharpOption<BitKind> fSharpOption = LsCardClassifier.kindOf(lsCards, bit);
      if ((object)fSharpOption != null)
      {
        switch (fSharpOption.Value.Tag)
        {
          case BitKind.Tags.Observe:
            return new ClassifiedBit(bit, BitKind.Observe, BitKindModule.toAddressKind(BitKind.Observe), FSharpOption<string>.Some(bit), null, vendor, 0.95);
          case BitKind.Tags.Command:
            return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 0.95);
        }
      }
      return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 1.0);
    }
    return ClassifyRawInput(vendor, coilHs, condHs, bit, vk, null);
  }

  /// <summary>
  /// Card-based entry point. A null or empty bit becomes Unknown with score 0.0 before the vendor
  /// is normalised. After that, LS IEC memory, memory, timer/counter and data-register tests each
  /// end the chain with a fixed kind. Only bits that pass none of them reach
  /// ClassifyWithCardsRoute. LS IEC memory is tested before the generic memory rule, so LS memory
  /// never reaches ClassifyMitsuMemory.
  /// </summary>
  [CompilationArgumentCounts(new[] { 1, 1, 1, 1, 1 })]
  internal static ClassifiedBit classifyWithCardsHs(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, BitKind> lsCards, string bit)
  {
    BitKind obj;
    FSharpOption<string> rest;
    FSharpOption<string> symbolRaw;
    if (string.IsNullOrEmpty(bit))
    {
      obj = BitKind.Unknown;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), rest, symbolRaw, vendor, 0.0);
    }
    VendorKind vk = VendorRules.normalizeVendor(vendor);
    VendorKind obj2 = VendorKind.Ls;
    if (vk.Equals(obj2, LanguagePrimitives.GenericEqualityComparer) && LsClassifier.isIecMemory(bit))
    {
      obj = BitKind.Memory;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), rest, symbolRaw, vendor, 1.0);
    }
    if (VendorRules.isMemoryK(vk, bit))
    {
      return ClassifyMitsuMemory(vendor, coilHs, bit, vk, null);
    }
    if (VendorRules.isTimerCounterK(vk, bit))
    {
      obj = BitKind.TimerCounter;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), rest, symbolRaw, vendor, 1.0);
    }
    if (VendorRules.isDataReg(bit))
    {
      obj = BitKind.Data;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), rest, symbolRaw, vendor, 1.0);
    }
    return ClassifyWithCardsRoute(vendor, coilHs, condHs, lsCards, bit, vk, null);
  }

  /// <summary>
  /// Used by ClassifyByNameComment after every name-based reclassifier has returned null.
  /// Mitsubishi 'B' coils become Command with the bit as remainder. Omron 'W' coils become
  /// WorkState. Everything else becomes Memory at 1.0, matching the rule in ClassifyMitsuMemory.
  /// </summary>
  internal static ClassifiedBit ClassifyMitsuOmronCoil(string vendor, HashSet<string> coilHs, string bit, VendorKind vk, Unit unitVar)
  {
    VendorKind obj = VendorKind.Mitsu;
    BitKind bitKind;
    FSharpOption<string> rest;
    FSharpOption<string> symbolRaw;
    if (vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && bit.Length >= 1 && bit[0] == 'B' && coilHs.Contains(bit))
    {
      bitKind = BitKind.Command;
      rest = FSharpOption<string>.Some(bit);
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.85);
    }
    obj = VendorKind.Omron;
    if (vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && bit.Length >= 1 && bit[0] == 'W' && coilHs.Contains(bit))
    {
      bitKind = BitKind.WorkState;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.85);
    }
    bitKind = BitKind.Memory;
    rest = null;
    symbolRaw = null;
    return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 1.0);
  }

  /// <summary>
  /// Memory bits on the hybrid route, judged by their symbol name. The LS, Mitsubishi and Omron
  /// reclassifiers each test for a different VendorKind, so at most one of them can return a
  /// result. Their tuple (kind, remainder, API, score) is copied into a ClassifiedBit with the
  /// address kind derived from the kind. When all three return null, the coil-based rule decides.
  /// </summary>
  internal static ClassifiedBit ClassifyByNameComment(string vendor, HashSet<string> coilHs, Dictionary<string, string> nameByBit, string[] extraWS, string[] extraExcl, string bit, VendorKind vk, Unit unitVar)
  {
    string symbolName = "";
    // When the bit has no name, TryGetValue overwrites the "" initial value with null. Each
    // reclassifier below treats null and empty alike through string.IsNullOrEmpty.
    nameByBit.TryGetValue(bit, out symbolName);
    BitKind kind;
    FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> lsResult = tryLsMemoryReclassify(vk, bit, symbolName);
    if ((object)lsResult != null)
    {
      kind = lsResult.Value.Item1;
      return new ClassifiedBit(bit, kind, BitKindModule.toAddressKind(kind), lsResult.Value.Item2, lsResult.Value.Item3, vendor, lsResult.Value.Item4);
    }
    FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> mitsuResult = tryMitsuCommentReclassify(vk, symbolName, extraWS, extraExcl);
    if ((object)mitsuResult != null)
    {
      kind = mitsuResult.Value.Item1;
      return new ClassifiedBit(bit, kind, BitKindModule.toAddressKind(kind), mitsuResult.Value.Item2, mitsuResult.Value.Item3, vendor, mitsuResult.Value.Item4);
    }
    FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> omronResult = tryOmronCommentReclassify(vk, symbolName, extraWS, extraExcl);
    if ((object)omronResult != null)
    {
      kind = omronResult.Value.Item1;
      return new ClassifiedBit(bit, kind, BitKindModule.toAddressKind(kind), omronResult.Value.Item2, omronResult.Value.Item3, vendor, omronResult.Value.Item4);
    }
    return ClassifyMitsuOmronCoil(vendor, coilHs, bit, vk, null);
  }

  /// <summary>
  /// Last LS output rule. A slot-map kind of Observe, Command or Memory wins at 1.0. Otherwise an
  /// Observe or Command card kind wins at 0.85. Anything left is assumed Command at 0.7. Memory
  /// results carry no remainder; I/O results use the bit itself as remainder.
  /// </summary>
  internal static ClassifiedBit ClassifyBySlotMap(string vendor, Dictionary<string, BitKind> lsCards, Dictionary<(int, int), XgwxModuleParser.ModuleInfo> slotMap, string bit, Unit unitVar)
  {
    FSharpOption<BitKind> slotKind = LsCardClassifier.lookupBySlotMap(slotMap, bit);
    if ((object)slotKind != null)
    {
      switch (slotKind.Value.Tag)
      {
        case BitKind.Tags.Observe:
          return new ClassifiedBit(bit, BitKind.Observe, BitKindModule.toAddressKind(BitKind.Observe), FSharpOption<string>.Some(bit), null, vendor, 1.0);
        case BitKind.Tags.Command:
          return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 1.0);
        case BitKind.Tags.Memory:
          return new ClassifiedBit(bit, BitKind.Memory, BitKindModule.toAddressKind(BitKind.Memory), null, null, vendor, 1.0);
      }
    }
    FSharpOption<BitKind> cardKind = LsCardClassifier.kindOf(lsCards, bit);
    if ((object)cardKind != null)
    {
      switch (cardKind.Value.Tag)
      {
        case BitKind.Tags.Observe:
          return new ClassifiedBit(bit, BitKind.Observe, BitKindModule.toAddressKind(BitKind.Observe), FSharpOption<string>.Some(bit), null, vendor, 0.85);
        case BitKind.Tags.Command:
          return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 0.85);
      }
    }
    return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 0.7);
  }

  /// <summary>
  /// LS output rules after the name prefixes. An XGK slot kind (Observe or Command) wins at 1.0. An
  /// address starting with "%Q" is Command at 0.95. A name-suffix kind is accepted whatever its
  /// kind, at 0.95, with the bit as remainder. Otherwise the slot-map and card rules in
  /// ClassifyBySlotMap decide.
  /// </summary>
  internal static ClassifiedBit ClassifyByXgkSlot(string vendor, Dictionary<string, BitKind> lsCards, Dictionary<(int, int), XgwxModuleParser.ModuleInfo> slotMap, FSharpList<XgkSlotConfig.Slot> xgkSlots, string bit, string symbolName, Unit unitVar)
  {
    FSharpOption<BitKind> slotKind = XgkSlotConfig.lookupKind(xgkSlots, bit);
    if ((object)slotKind != null)
    {
      switch (slotKind.Value.Tag)
      {
        case BitKind.Tags.Observe:
          return new ClassifiedBit(bit, BitKind.Observe, BitKindModule.toAddressKind(BitKind.Observe), FSharpOption<string>.Some(bit), null, vendor, 1.0);
        case BitKind.Tags.Command:
          return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 1.0);
      }
    }
    if (bit.StartsWith("%Q"))
    {
      return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 0.95);
    }
    // The name-suffix test is skipped only when symbolName equals the empty string.
    FSharpOption<BitKind> nameKind = string.Equals(symbolName, "") ? null : LsCardClassifier.tryNameSuffix(symbolName);
    if ((object)nameKind != null)
    {
      BitKind kind = nameKind.Value;
      return new ClassifiedBit(bit, kind, BitKindModule.toAddressKind(kind), FSharpOption<string>.Some(bit), null, vendor, 0.95);
    }
    return ClassifyBySlotMap(vendor, lsCards, slotMap, bit, null);
  }

  /// <summary>
  /// LS raw outputs, judged first by symbol name. A short memory prefix is Memory at 0.9. A
  /// name-prefix I/O kind gives Observe or Command at 0.95, or Memory at 0.9. Names giving neither
  /// go to the XGK slot rules, together with the looked-up name.
  /// </summary>
  internal static ClassifiedBit ClassifyLsByName(string vendor, Dictionary<string, BitKind> lsCards, Dictionary<(int, int), XgwxModuleParser.ModuleInfo> slotMap, FSharpList<XgkSlotConfig.Slot> xgkSlots, Dictionary<string, string> nameByBit, string bit, Unit unitVar)
  {
    string symbolName = "";
    nameByBit.TryGetValue(bit, out symbolName);
    if (LsCardClassifier.isShortMemoryPrefix(symbolName))
    {
      return new ClassifiedBit(bit, BitKind.Memory, BitKindModule.toAddressKind(BitKind.Memory), null, null, vendor, 0.9);
    }
    FSharpOption<BitKind> prefixKind = LsCardClassifier.tryNamePrefixIo(symbolName);
    if ((object)prefixKind != null)
    {
      switch (prefixKind.Value.Tag)
      {
        case BitKind.Tags.Observe:
          return new ClassifiedBit(bit, BitKind.Observe, BitKindModule.toAddressKind(BitKind.Observe), FSharpOption<string>.Some(bit), null, vendor, 0.95);
        case BitKind.Tags.Command:
          return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 0.95);
        case BitKind.Tags.Memory:
          return new ClassifiedBit(bit, BitKind.Memory, BitKindModule.toAddressKind(BitKind.Memory), null, null, vendor, 0.9);
      }
    }
    return ClassifyByXgkSlot(vendor, lsCards, slotMap, xgkSlots, bit, symbolName, null);
  }

  /// <summary>
  /// Non-LS raw outputs are Command at 1.0 unless the bit has a symbol name, is neither a coil nor
  /// a condition, and its name (after the Melsec virtual suffix is stripped) matches a dictionary
  /// entry of kind Internal. In that case it becomes Internal at 0.9 with no remainder. Bits used
  /// in the ladder therefore stay Command whatever their name says.
  /// </summary>
  internal static ClassifiedBit ClassifyRawOutputNonLs(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, string> nameByBit, string bit, Unit unitVar)
  {
    string symbolName = "";
    nameByBit.TryGetValue(bit, out symbolName);
    if (!string.IsNullOrEmpty(symbolName) && !coilHs.Contains(bit) && !condHs.Contains(bit))
    {
      string cleanSym = SymbolNormalizer.stripMelsecVirtualSuffix(symbolName);
      FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> match = SuffixDictionary.tryMatch(cleanSym);
      if ((object)match != null && match.Value.Item2.Tag == BitKind.Tags.Internal)
      {
        return new ClassifiedBit(bit, BitKind.Internal, BitKindModule.toAddressKind(BitKind.Internal), null, null, vendor, 0.9);
      }
      return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 1.0);
    }
    return new ClassifiedBit(bit, BitKind.Command, BitKindModule.toAddressKind(BitKind.Command), FSharpOption<string>.Some(bit), null, vendor, 1.0);
  }

  /// <summary>
  /// Default for raw inputs that are not Mitsubishi coils: Observe at 1.0 with the bit as
  /// remainder. Only a Mitsubishi bit with a name and no use as a condition can turn into Internal
  /// at 0.9, and only through an Internal dictionary match on its stripped name. Other vendors
  /// always get Observe.
  /// </summary>
  internal static ClassifiedBit ClassifyObserveMitsu(string vendor, HashSet<string> condHs, Dictionary<string, string> nameByBit, string bit, VendorKind vk, Unit unitVar)
  {
    string symbolName = "";
    nameByBit.TryGetValue(bit, out symbolName);
    VendorKind obj = VendorKind.Mitsu;
    if (vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && !string.IsNullOrEmpty(symbolName) && !condHs.Contains(bit))
    {
      string cleanSym = SymbolNormalizer.stripMelsecVirtualSuffix(symbolName);
      FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> match = SuffixDictionary.tryMatch(cleanSym);
      if ((object)match != null && match.Value.Item2.Tag == BitKind.Tags.Internal)
      {
        return new ClassifiedBit(bit, BitKind.Internal, BitKindModule.toAddressKind(BitKind.Internal), null, null, vendor, 0.9);
      }
      return new ClassifiedBit(bit, BitKind.Observe, BitKindModule.toAddressKind(BitKind.Observe), FSharpOption<string>.Some(bit), null, vendor, 1.0);
    }
    return new ClassifiedBit(bit, BitKind.Observe, BitKindModule.toAddressKind(BitKind.Observe), FSharpOption<string>.Some(bit), null, vendor, 1.0);
  }

  /// <summary>
  /// Same usage rule as ClassifyByCoilCond, with one extra case. A coil-only bit whose text is a
  /// key in addressByName with value true becomes Memory at 0.9 instead of Command. addressByName
  /// is keyed by symbol names, so this only fires when the bit text equals a known name that some
  /// memory-range address also carries.
  /// </summary>
  internal static ClassifiedBit ClassifyByCoilCondAddress(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, bool> addressByName, string bit, Unit unitVar)
  {
    bool flag = coilHs.Contains(bit);
    bool flag2 = condHs.Contains(bit);
    Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(bit);
    string item = tuple.Item1;
    FSharpOption<string> fSharpOption = (string.IsNullOrEmpty(item) ? ((FSharpOption<string>)null) : FSharpOption<string>.Some(item));
    BitKind bitKind;
    FSharpOption<string> symbolRaw;
    if (flag && flag2)
    {
      bitKind = BitKind.Command;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), fSharpOption, symbolRaw, vendor, 0.7);
    }
    if (flag)
    {
      bool isAddress = false;
      if (addressByName.TryGetValue(bit, out isAddress) && isAddress)
      {
        bitKind = BitKind.Memory;
        return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), null, null, vendor, 0.9);
      }
      bitKind = BitKind.Command;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), fSharpOption, symbolRaw, vendor, 0.6);
    }
    if (flag2)
    {
      bitKind = BitKind.Observe;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), fSharpOption, symbolRaw, vendor, 0.6);
    }
    bitKind = BitKind.Unknown;
    symbolRaw = null;
    return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), fSharpOption, symbolRaw, vendor, 0.3);
  }

  /// <summary>
  /// Hybrid form of ClassifyByTryMatch. Aux and Internal matches are handled the same way. For a
  /// real API match, the remainder and API text come from splitDeviceApi on the bit text instead of
  /// cutting off the matched text. A NoApi match, or no match, drops to ClassifyByCoilCondAddress.
  /// </summary>
  internal static ClassifiedBit ClassifyTryMatchAddress(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, bool> addressByName, string bit, Unit unitVar)
  {
    FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> fSharpOption = SuffixDictionary.tryMatch(bit);
    if ((object)fSharpOption != null)
    {
      BitKind bitKind = fSharpOption.Value.Item2;
      if (bitKind.Equals(BitKind.Aux, LanguagePrimitives.GenericEqualityComparer))
      {
        return new ClassifiedBit(bit, BitKind.Aux, BitKindModule.toAddressKind(BitKind.Aux), null, null, vendor, 0.9);
      }
      if (bitKind.Equals(BitKind.Internal, LanguagePrimitives.GenericEqualityComparer))
      {
        return new ClassifiedBit(bit, BitKind.Internal, BitKindModule.toAddressKind(BitKind.Internal), null, null, vendor, 0.9);
      }
      SuffixDictionary.ApiKind pat = fSharpOption.Value.Item1;
      if (!pat.Equals(SuffixDictionary.ApiKind.NoApi, LanguagePrimitives.GenericEqualityComparer))
      {
        Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(bit);
        string item = tuple.Item1;
        FSharpOption<string> symbolRaw = tuple.Item2;
        FSharpOption<string> rest = FSharpOption<string>.Some(item);
        return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 1.0);
      }
    }
    return ClassifyByCoilCondAddress(vendor, coilHs, condHs, addressByName, bit, null);
  }

  /// <summary>
  /// Hybrid form of ClassifyRawInput. Mitsubishi raw inputs written as coils become Command at
  /// 0.85. Other raw inputs go to ClassifyObserveMitsu, which may demote named Mitsubishi inputs to
  /// Internal. Non-input bits try the HMI/internal and Korean work-state tests before the
  /// dictionary and the usage rules.
  /// </summary>
  internal static ClassifiedBit ClassifyRawInputAddress(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, string> nameByBit, Dictionary<string, bool> addressByName, string bit, VendorKind vk, Unit unitVar)
  {
    BitKind bitKind;
    FSharpOption<string> rest;
    FSharpOption<string> symbolRaw;
    if (VendorRules.isRawInputK(vk, bit))
    {
      VendorKind obj = VendorKind.Mitsu;
      if (vk.Equals(obj, LanguagePrimitives.GenericEqualityComparer) && coilHs.Contains(bit))
      {
        bitKind = BitKind.Command;
        rest = FSharpOption<string>.Some(bit);
        symbolRaw = null;
        return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.85);
      }
      return ClassifyObserveMitsu(vendor, condHs, nameByBit, bit, vk, null);
    }
    if (KoreanWorkState.isHmiOrInternal(bit))
    {
      bitKind = BitKind.Internal;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.9);
    }
    if (KoreanWorkState.isWorkState(bit))
    {
      Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(bit);
      string item = tuple.Item1;
      symbolRaw = tuple.Item2;
      bitKind = BitKind.WorkState;
      rest = FSharpOption<string>.Some(item);
      return new ClassifiedBit(bit, bitKind, BitKindModule.toAddressKind(bitKind), rest, symbolRaw, vendor, 0.9);
    }
    return ClassifyTryMatchAddress(vendor, coilHs, condHs, addressByName, bit, null);
  }

  /// <summary>
  /// Device-shape tests on the hybrid route, each tested in this order, with the first match
  /// winning: Siemens feedback (Observe), AB command (Command), AB feedback (Observe), all at 0.95,
  /// then Omron CIO. Raw outputs split by vendor: LS goes to the name, slot and card chain, and
  /// others go to ClassifyRawOutputNonLs. Whatever remains is handled as a raw input or named
  /// signal.
  /// </summary>
  internal static ClassifiedBit ClassifySiemensRoute(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, BitKind> lsCards, Dictionary<(int, int), XgwxModuleParser.ModuleInfo> slotMap, FSharpList<XgkSlotConfig.Slot> xgkSlots, Dictionary<string, string> nameByBit, Dictionary<string, bool> addressByName, string bit, VendorKind vk, Unit unitVar)
  {
    Tuple<string, FSharpOption<string>> tuple;
    BitKind obj;
    if (VendorRules.isSiemensDeviceFeedbackK(vk, bit))
    {
      tuple = SymbolNormalizer.splitDeviceApi(bit);
      obj = BitKind.Observe;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), FSharpOption<string>.Some(tuple.Item1), tuple.Item2, vendor, 0.95);
    }
    if (VendorRules.isAbDeviceCommandK(vk, bit))
    {
      tuple = SymbolNormalizer.splitDeviceApi(bit);
      obj = BitKind.Command;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), FSharpOption<string>.Some(tuple.Item1), tuple.Item2, vendor, 0.95);
    }
    if (VendorRules.isAbDeviceFeedbackK(vk, bit))
    {
      tuple = SymbolNormalizer.splitDeviceApi(bit);
      obj = BitKind.Observe;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), FSharpOption<string>.Some(tuple.Item1), tuple.Item2, vendor, 0.95);
    }
    if (VendorRules.isOmronCioK(vk, bit))
    {
      return ClassifyOmronCio(vendor, coilHs, condHs, bit, vk, null);
    }
    if (VendorRules.isRawOutputK(vk, bit))
    {
      VendorKind ls = VendorKind.Ls;
      if (vk.Equals(ls, LanguagePrimitives.GenericEqualityComparer))
      {
        return ClassifyLsByName(vendor, lsCards, slotMap, xgkSlots, nameByBit, bit, null);
      }
      return ClassifyRawOutputNonLs(vendor, coilHs, condHs, nameByBit, bit, null);
    }
    return ClassifyRawInputAddress(vendor, coilHs, condHs, nameByBit, addressByName, bit, vk, null);
  }

  /// <summary>
  /// Hybrid dispatcher for a non-empty bit. It runs the same opening address tests as
  /// classifyWithCardsHs, except that memory bits go to the symbol-name reclassifiers, not the
  /// coil-only rule. A Siemens device command is Command at 0.95, with remainder and API from
  /// splitDeviceApi. Other bits continue through ClassifySiemensRoute.
  /// </summary>
  internal static ClassifiedBit ClassifyHybridRoute(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, BitKind> lsCards, Dictionary<(int, int), XgwxModuleParser.ModuleInfo> slotMap, FSharpList<XgkSlotConfig.Slot> xgkSlots, Dictionary<string, string> nameByBit, Dictionary<string, bool> addressByName, string[] extraWS, string[] extraExcl, string bit, Unit unitVar)
  {
    VendorKind vk = VendorRules.normalizeVendor(vendor);
    VendorKind obj2 = VendorKind.Ls;
    BitKind obj;
    FSharpOption<string> rest;
    FSharpOption<string> symbolRaw;
    if (vk.Equals(obj2, LanguagePrimitives.GenericEqualityComparer) && LsClassifier.isIecMemory(bit))
    {
      obj = BitKind.Memory;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), rest, symbolRaw, vendor, 1.0);
    }
    if (VendorRules.isMemoryK(vk, bit))
    {
      return ClassifyByNameComment(vendor, coilHs, nameByBit, extraWS, extraExcl, bit, vk, null);
    }
    if (VendorRules.isTimerCounterK(vk, bit))
    {
      obj = BitKind.TimerCounter;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), rest, symbolRaw, vendor, 1.0);
    }
    if (VendorRules.isDataReg(bit))
    {
      obj = BitKind.Data;
      rest = null;
      symbolRaw = null;
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), rest, symbolRaw, vendor, 1.0);
    }
    if (VendorRules.isSiemensDeviceCommandK(vk, bit))
    {
      Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(bit);
      string item = tuple.Item1;
      symbolRaw = tuple.Item2;
      obj = BitKind.Command;
      rest = FSharpOption<string>.Some(item);
      return new ClassifiedBit(bit, obj, BitKindModule.toAddressKind(obj), rest, symbolRaw, vendor, 0.95);
    }
    return ClassifySiemensRoute(vendor, coilHs, condHs, lsCards, slotMap, xgkSlots, nameByBit, addressByName, bit, vk, null);
  }

  /// <summary>
  /// Null or empty bits become Unknown with score 0.0 and the caller's vendor text; no vendor
  /// normalisation or lookups happen for them.
  /// </summary>
  [CompilationArgumentCounts(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 })]
  internal static ClassifiedBit classifyHybridHs(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, BitKind> lsCards, Dictionary<(int, int), XgwxModuleParser.ModuleInfo> slotMap, FSharpList<XgkSlotConfig.Slot> xgkSlots, Dictionary<string, string> nameByBit, Dictionary<string, bool> addressByName, string[] extraWS, string[] extraExcl, string bit)
  {
    if (string.IsNullOrEmpty(bit))
    {
      BitKind kind = BitKind.Unknown;
      FSharpOption<string> rest = null;
      FSharpOption<string> symbolRaw = null;
      return new ClassifiedBit(bit, kind, BitKindModule.toAddressKind(kind), rest, symbolRaw, vendor, 0.0);
    }
    return ClassifyHybridRoute(vendor, coilHs, condHs, lsCards, slotMap, xgkSlots, nameByBit, addressByName, extraWS, extraExcl, bit, null);
  }

  /// <summary>
  /// Card map used by the LS output rules. Non-LS vendors get a new empty dictionary. For LS,
  /// LsCardClassifier.classifyWords builds it from the coil and condition sets. Build it once per
  /// program and pass it to each classifyHybrid call.
  /// </summary>
  [CompilationArgumentCounts(new[] { 1, 1, 1 })]
  public static Dictionary<string, BitKind> buildLsCards(string vendor, FSharpSet<string> coilSet, FSharpSet<string> condSet)
  {
    VendorKind obj = VendorRules.normalizeVendor(vendor);
    VendorKind obj2 = VendorKind.Ls;
    return (!obj.Equals(obj2, LanguagePrimitives.GenericEqualityComparer)) ? new Dictionary<string, BitKind>(0) : LsCardClassifier.classifyWords(coilSet, condSet);
  }

  /// <summary>
  /// Public per-bit entry point. Each call rebuilds the name-to-memory-flag map and copies both F#
  /// sets into HashSets, so the cost grows with the size of nameByBit and the sets on every bit.
  /// The extra work-state and exclusion arrays are empty here, so only the built-in keyword rules
  /// apply.
  /// </summary>
  [CompilationArgumentCounts(new[] { 1, 1, 1, 1, 1, 1, 1, 1 })]
  public static ClassifiedBit classifyHybrid(string vendor, FSharpSet<string> coilSet, FSharpSet<string> condSet, Dictionary<string, BitKind> lsCards, Dictionary<(int, int), XgwxModuleParser.ModuleInfo> slotMap, FSharpList<XgkSlotConfig.Slot> xgkSlots, Dictionary<string, string> nameByBit, string bit)
  {
    Dictionary<string, bool> dictionary = new Dictionary<string, bool>(nameByBit.Count);
    Dictionary<string, string>.Enumerator enumerator = nameByBit.GetEnumerator();
    try
    {
      while (enumerator.MoveNext())
      {
        KeyValuePair<string, string> current = enumerator.Current;
        // A name is flagged true when at least one address carrying it starts with "%M", "%L" or
        // "%F". For example, "%MX1"→"A" and "P0001"→"A" give A→true in either enumeration order,
        // because a true flag is never reset to false.
        bool flag = current.Key.StartsWith("%M") || current.Key.StartsWith("%L") || current.Key.StartsWith("%F");
        bool flag2;
        if (dictionary.TryGetValue(current.Value, out flag2))
        {
          if (flag && !flag2)
          {
            dictionary[current.Value] = true;
          }
        }
        else
        {
          dictionary[current.Value] = flag;
        }
      }
    }
    finally
    {
      enumerator.Dispose();
    }
    // HashSet copies give constant-time Contains checks in the deeper rules; the F# sets
    // themselves are left unchanged.
    HashSet<string> coilHs = new HashSet<string>(coilSet);
    HashSet<string> condHs = new HashSet<string>(condSet);
    string[] extraWS = Array.Empty<string>();
    string[] extraExcl = Array.Empty<string>();
    return classifyHybridHs(vendor, coilHs, condHs, lsCards, slotMap, xgkSlots, nameByBit, dictionary, extraWS, extraExcl, bit);
  }

  /// <summary>
  /// Second pass over a finished result map that only revisits Unknown entries; every other entry
  /// is copied as is. For an Unknown key, the extra command and feedback suffixes are merged into
  /// the dictionary lookup. After that, the exclusion array and then the work-state array are
  /// checked. The address mode of each entry is reused from the old entry, not recomputed from the
  /// new kind. The result is a new dictionary, and baseResult is not modified.
  /// </summary>
  internal static Dictionary<string, ClassifiedBit> ApplyExtraSuffixes(FSharpList<string> extraCmd, FSharpList<string> extraFb, string[] extraExclArr, string[] extraWSArr, Dictionary<string, ClassifiedBit> baseResult, Unit unitVar)
  {
    Tuple<string, SuffixDictionary.ApiKind, BitKind>[] extras = SuffixDictionary.buildExtras(extraCmd, extraFb);
    Dictionary<string, ClassifiedBit> dictionary = new Dictionary<string, ClassifiedBit>(baseResult.Count);
    Dictionary<string, ClassifiedBit>.Enumerator enumerator = baseResult.GetEnumerator();
    try
    {
      while (enumerator.MoveNext())
      {
        KeyValuePair<string, ClassifiedBit> current = enumerator.Current;
        string key = current.Key;
        ClassifiedBit value = current.Value;
        ClassifiedBit classifiedBit;
        if (!value.bitKind.Equals(BitKind.Unknown, LanguagePrimitives.GenericEqualityComparer))
        {
          classifiedBit = value;
        }
        else
        {
          FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> match = SuffixDictionary.tryMatchWithExtras(extras, key);
          // kind stays null when nothing matched; each branch below tests match before using kind.
          BitKind kind = (object)match != null ? match.Value.Item2 : null;
          if ((object)match != null && kind.Equals(BitKind.Aux, LanguagePrimitives.GenericEqualityComparer))
          {
            classifiedBit = new ClassifiedBit(value.bitText, BitKind.Aux, value.addressMode, null, null, value.vendorName, 0.85);
          }
          else if ((object)match != null && kind.Equals(BitKind.Internal, LanguagePrimitives.GenericEqualityComparer))
          {
            classifiedBit = new ClassifiedBit(value.bitText, BitKind.Internal, value.addressMode, null, null, value.vendorName, 0.85);
          }
          else if ((object)match != null && !match.Value.Item1.Equals(SuffixDictionary.ApiKind.NoApi, LanguagePrimitives.GenericEqualityComparer))
          {
            // Unlike the methods above, a key no longer than the matched text gives an empty
            // remainder. For example, a 9-character key with a 4-character match gives cut 5 and
            // keeps the first 5 characters. A 4-character key gives cut 0 and an empty string.
            int cut = key.Length - match.Value.Item3.Length;
            string rest = (cut <= 0) ? string.Empty : key.Substring(0, cut);
            string api = SuffixDictionary.apiToString(match.Value.Item1);
            classifiedBit = new ClassifiedBit(value.bitText, kind, value.addressMode, FSharpOption<string>.Some(rest), FSharpOption<string>.Some(api), value.vendorName, 0.9);
          }
          else
          {
            bool excluded = false;
            for (int i = 0; i < extraExclArr.Length; i++)
            {
              if (!excluded && key.Contains(extraExclArr[i], StringComparison.OrdinalIgnoreCase))
              {
                excluded = true;
              }
            }
            bool workState = false;
            for (int j = 0; j < extraWSArr.Length; j++)
            {
              if (!workState && key.Contains(extraWSArr[j], StringComparison.OrdinalIgnoreCase))
              {
                workState = true;
              }
            }
            // Both scans run in full before this test, so exclusion wins over work state when a
            // key holds words from both arrays.
            if (excluded)
            {
              classifiedBit = new ClassifiedBit(value.bitText, BitKind.Internal, value.addressMode, null, null, value.vendorName, 0.85);
            }
            else if (workState)
            {
              Tuple<string, FSharpOption<string>> tuple = SymbolNormalizer.splitDeviceApi(key);
              classifiedBit = new ClassifiedBit(value.bitText, BitKind.WorkState, value.addressMode, FSharpOption<string>.Some(tuple.Item1), tuple.Item2, value.vendorName, 0.85);
            }
            else
            {
              // Entries matching nothing keep their original Unknown classification, including its
              // score and remainder.
              classifiedBit = value;
            }
          }
        }
        dictionary[key] = classifiedBit;
      }
    }
    finally
    {
      enumerator.Dispose();
    }
    return dictionary;
  }

  /// <summary>
  /// Share of entries whose kind is Unknown, as a fraction from 0 to 1. An empty map returns 0
  /// instead of dividing zero by zero. For example, 4 entries with 1 Unknown give 1 / 4.0 = 0.25.
  /// </summary>
  public static double unknownRatio(FSharpMap<string, ClassifiedBit> classified)
  {
    if (classified.IsEmpty)
    {
      return 0.0;
    }
    double num = classified.Count;
    return MapModule.Fold<string, ClassifiedBit, int>(UnknownCounter.Instance, 0, classified) / num;
  }

  /// <summary>
  /// Flattens the Mitsubishi comment rule to plain strings for tests, using empty extra arrays.
  /// Command, Observe, WorkState and Internal map to fixed names, and other kinds use ToString. A
  /// missing remainder or API becomes "". When the rule returns null, the result is ("Memory", "",
  /// ""), matching the Memory default of the coil fallback.
  /// </summary>
  public static Tuple<string, string, string> tryMitsuCommentReclassifyTest(string symbolName)
  {
    FSharpOption<Tuple<BitKind, FSharpOption<string>, FSharpOption<string>, double>> fSharpOption = tryMitsuCommentReclassify(VendorKind.Mitsu, symbolName, Array.Empty<string>(), Array.Empty<string>());
    if ((object)fSharpOption != null)
    {
      BitKind tag = fSharpOption.Value.Item1;
      FSharpOption<string> item = fSharpOption.Value.Item2;
      FSharpOption<string> item2 = fSharpOption.Value.Item3;
      string item3;
      switch (tag.Tag)
      {
        case BitKind.Tags.Command:
          item3 = "Command";
          break;
        case BitKind.Tags.Observe:
          item3 = "Observe";
          break;
        case BitKind.Tags.WorkState:
          item3 = "WorkState";
          break;
        case BitKind.Tags.Internal:
          item3 = "Internal";
          break;
        default:
          item3 = tag.ToString();
          break;
      }
      string item4 = ((object)item == null) ? "" : item.Value;
      string item5 = ((object)item2 == null) ? "" : item2.Value;
      return new Tuple<string, string, string>(item3, item4, item5);
    }
    return new Tuple<string, string, string>("Memory", "", "");
  }

  /// <summary>
  /// Maps each entry to "Output" for Command, "Input" for Observe and "" for every other kind,
  /// keeping the same keys.
  /// </summary>
  public static FSharpMap<string, string> directionMapOfDict(FSharpMap<string, ClassifiedBit> classified)
  {
    return MapModule.Map<string, ClassifiedBit, string>(DirectionMapper.Instance, classified);
  }

  /// <summary>
  /// Fold step for unknownRatio: adds one to the running count for each Unknown entry and ignores
  /// the key. It holds no state, so the single shared Instance serves every fold.
  /// </summary>
  [Serializable]
  internal sealed class UnknownCounter : OptimizedClosures.FSharpFunc<int, string, ClassifiedBit, int>
  {
    internal UnknownCounter()
    {
    }

    public override int Invoke(int acc, string _arg1, ClassifiedBit c)
    {
      BitKind bitKind = c.bitKind;
      BitKind obj = BitKind.Unknown;
      if (bitKind.Equals(obj, LanguagePrimitives.GenericEqualityComparer))
      {
        return acc + 1;
      }
      return acc;
    }

    internal static readonly UnknownCounter Instance = new UnknownCounter();
  }

  /// <summary>
  /// Map step for directionMapOfDict. It holds no state and ignores the key; the single Instance is
  /// reused by every call.
  /// </summary>
  [Serializable]
  internal sealed class DirectionMapper : OptimizedClosures.FSharpFunc<string, ClassifiedBit, string>
  {
    internal DirectionMapper()
    {
    }

    public override string Invoke(string _key, ClassifiedBit cb)
    {
      BitKind bitKind = cb.bitKind;
      // Command is tested before Observe, but a bit has only one kind, so the order does not
      // change the result.
      BitKind obj = BitKind.Command;
      if (bitKind.Equals(obj, LanguagePrimitives.GenericEqualityComparer))
      {
        return "Output";
      }
      bitKind = cb.bitKind;
      obj = BitKind.Observe;
      if (bitKind.Equals(obj, LanguagePrimitives.GenericEqualityComparer))
      {
        return "Input";
      }
      return "";
    }

    internal static readonly DirectionMapper Instance = new DirectionMapper();
  }
}
