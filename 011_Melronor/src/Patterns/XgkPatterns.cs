/*
 * Builds, once in the static constructor, regexes for scanning XGK project XML link-block tags and
 * keyword attributes, regexes reading point and axis counts, and a fixed five-slot default table.
 */
namespace Patterns;

using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Melronor.PlcReverse.Classifier;

/// <summary>XGK 프로젝트 XML 스캔에 쓰는 정규식과 기본 슬롯 표.</summary>
internal static class XgkPatterns
{
    internal static readonly Regex HsLinkBlockRegex;
    internal static readonly Dictionary<string, Regex> KeyPatterns;
    internal static readonly string[] BlockKeys;
    internal static readonly Dictionary<string, Regex> KeyRegexes;
    internal static readonly Regex PointCountRegex;
    internal static readonly Regex AxisCountRegex;
    internal static readonly Regex PtCountRegex;
    internal static readonly FSharpList<XgkSlotConfig.Slot> Slots;
    internal static int ScanCount;

    static XgkPatterns()
    {
        // Group 1 captures a tag's attribute text, so <XGPD_HS_LINK_BLK A="1"/> gives A="1";
        // matching stops at the first '/' or '>'.
        HsLinkBlockRegex = new Regex("<XGPD_HS_LINK_BLK\\s+([^/>]+?)/?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        BlockKeys = new[] { "BlockIndex", "StationNo", "TxAddress", "RxAddress", "TxSize", "RxSize" };
        KeyRegexes = new Dictionary<string, Regex>(XgkSlotConfig.DdnKeywords.Length);
        // Keywords are inserted unescaped; for keyword K, K = "5" yields "5". KeyPatterns then
        // shares this same dictionary by reference.
        foreach (var key in XgkSlotConfig.DdnKeywords)
            XgkSlotConfig.DdoRegexes[key] = new Regex("\\b" + key + "\\s*=\\s*\"([^\"]*)\"", RegexOptions.Compiled);
        KeyPatterns = XgkSlotConfig.DdoRegexes;

        // Digits are unanchored on the left, so "1234점" captures "234".
        PointCountRegex = new Regex("(\\d{1,3})\\s*점", RegexOptions.Compiled);
        AxisCountRegex  = new Regex("(\\d{1,3})\\s*축", RegexOptions.Compiled);
        // For "32 points", "point" fails the boundary, backtracking to "points".
        PtCountRegex    = new Regex("(\\d{1,3})\\s*(?:pt|pts|point|points)\\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // Each slot has a direction and a start-end P address.
        Slots = ListModule.OfArray(new[]
        {
            new XgkSlotConfig.Slot(0, "XGI-D28A/B (DC 24V 입력, 64점)", XgkSlotConfig.Direction.Input, "P00000", "P0003F", ""),
            new XgkSlotConfig.Slot(1, "XGI-D28A/B (DC 24V 입력, 64점)", XgkSlotConfig.Direction.Input, "P00040", "P0007F", ""),
            new XgkSlotConfig.Slot(2, "XGQ-TR8A/B (트랜지스터 출력, 64점)", XgkSlotConfig.Direction.Output, "P00080", "P0011F", ""),
            new XgkSlotConfig.Slot(3, "XGQ-TR4A/B (트랜지스터 출력, 32점)", XgkSlotConfig.Direction.Output, "P00120", "P0013F", ""),
            new XgkSlotConfig.Slot(4, "XGF-M16M (모션, 16축)", XgkSlotConfig.Direction.Output, "P00140", "P0014F", ""),
        });
    }
}
