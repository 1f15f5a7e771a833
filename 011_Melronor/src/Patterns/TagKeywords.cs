/*
 * Builds keyword lists, marker lists, regexes and tag sets once in the static constructor. Several
 * fields alias sets owned by ErrorTagExtractor rather than holding their own. Initializing this
 * type also fills ErrorTagExtractor.DeviceSetSecondary from its DeviceNameList.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Exporters;

namespace Patterns {
  internal static class TagKeywords {
    internal static readonly string[] ErrorWords;
    internal static readonly string[] AlarmWords;
    internal static readonly string[] WarningWords;
    internal static readonly HashSet<string> ErrorTagSet;
    internal static readonly HashSet<string> CaseInsensitiveTags;
    internal static readonly HashSet<string> ExtractedTags;
    internal static readonly string[] SystemMarkers;
    internal static readonly Regex FaultCodePattern;
    internal static readonly Regex EnglishResetPattern;
    internal static readonly Regex LocalizedResetPattern;
    internal static readonly string[] DeviceAddressPrefixes;
    internal static int AccessCount;

    static TagKeywords() {
      ErrorWords = new string[] { "에러", "이상", "고장", "故障", "ERROR", "ERR", "FAULT", "TRIP", "異常", "エラー" };
      AlarmWords = new string[] { "알람", "알롬", "경보", "警報", "ALARM", "ALM", "アラーム", "ケイホウ" };
      WarningWords = new string[] { "경고", "WARN", "WARNING", "警告" };
      // Starts empty and compares with OrdinalIgnoreCase, so "Alarm1" and "ALARM1" count as the
      // same entry.
      CaseInsensitiveTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      // Holds the same set instance as ErrorTagExtractor.DeviceSetPrimary, so a change made
      // through either name is seen by both.
      ExtractedTags = ErrorTagExtractor.DeviceSetPrimary;
      SystemMarkers = new string[] {
        "SM0", "SM1", "SM51", "SM52", "SM53", "SM56", "SM57", "SM60", "SM61", "SM62",
        "SM5", "SM16", "SM110", "SM113", "SM114", "SM115", "SM211", "SM244", "SM245", "SM246",
        "SM247", "SM280", "SM1004", "SM1210", "SM722", "SM1010", "SM1091", "SM826", "SM1002", "SM1008",
        "SM1006", "SM1225", "SM1241", "SM1242", "SM1600", "SM1601", "SM1605", "SM1616", "SM1800", "SM1801",
        "SM1805", "SM1816", "SM1860", "SM1861", "SM1865", "SM1876", "SM1920", "SM1921", "SM1925", "SM1936",
        "SM1980", "SM1981", "SM1985", "SM1996", "SM151", "SM152", "SM153", "SM154", "SM4532", "SM4533",
        "SM4534", "SM4535", "SM4536", "SM4537", "SM4538", "SM4539", "SM4540", "SM4541", "SM4542", "SM4543"
      };
      // Adds every DeviceNameList name to DeviceSetSecondary, which ErrorTagSet then refers to;
      // names already in the set are ignored by the HashSet.
      Array.ForEach(ErrorTagExtractor.DeviceNameList, name => ErrorTagExtractor.DeviceSetSecondary.Add(name));
      ErrorTagSet = ErrorTagExtractor.DeviceSetSecondary;
      // Anchored at both ends: "F12" matches, while "F" and "F1A" do not.
      FaultCodePattern = new Regex("^F\\d+$", RegexOptions.Compiled);
      // Case is ignored, and the lookarounds reject keywords touching letters: "X_RST2" matches,
      // while "PRESET" and "RESETA" do not.
      EnglishResetPattern = new Regex("(?<![A-Za-z])(RST|RESET|CLR|CLEAR)\\d*(?![A-Za-z])", RegexOptions.Compiled | RegexOptions.IgnoreCase);
      // Unanchored and case-sensitive, so any of these keywords inside a longer string matches.
      LocalizedResetPattern = new Regex("해제|리셋|초기화|원점복귀|복귀|リセット|初期化|原点復帰|復帰|解除", RegexOptions.Compiled);
      // Multi-letter prefixes come before single letters, so a scan taking the first StartsWith
      // hit sees ZR before Z and LTN before TN.
      DeviceAddressPrefixes = new string[] { "ZR", "SD", "SW", "LTN", "STN", "LW", "LZ", "LV", "TN", "SN", "CN", "D", "R", "W", "Z" };
    }
  }
}
