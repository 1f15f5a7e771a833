using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Classifier
{
    public static partial class XgkSlotConfig
    {
        internal static readonly Regex rxLsDigitalModel = new Regex(@"XG[IQH]-[A-Z]+(\d+)", RegexOptions.Compiled);

        /// Point count of an LS digital I/O model from its code: the last digit of the number
        /// after the series letters is the point count in eights (1, 2, 4, 8 -> 8, 16, 32, 64),
        /// e.g. XGQ-TR4A 32, XGQ-RY2A 16, XGH-DT4A 32. None for other names.
        internal static FSharpOption<int> tryLookupCatalog(string upperName)
        {
            Match m = rxLsDigitalModel.Match(upperName);
            if (!m.Success)
                return null;
            string digits = m.Groups[1].Value;
            int d = digits[digits.Length - 1] - '0';
            return d == 1 || d == 2 || d == 4 || d == 8 ? FSharpOption<int>.Some(d * 8) : null;
        }

        /// "Output"/"Mixed" (any case) to their direction; anything else is Input.
        internal static Direction parseDirection(string s)
        {
            string u = (s ?? "").Trim();
            if (u.Equals("Output", StringComparison.OrdinalIgnoreCase))
                return Direction.Output;
            if (u.Equals("Mixed", StringComparison.OrdinalIgnoreCase))
                return Direction.Mixed;
            return Direction.Input;
        }

        /// An xgk-slots.json text: an array of slot objects, or an object holding it under
        /// "Slots". Non-object entries are skipped.
        internal static FSharpList<Slot> parseJsonWithWarnings(string txt, List<string> warnings)
        {
            using JsonDocument doc = JsonDocument.Parse(txt);
            JsonElement root = doc.RootElement;
            JsonElement arr;
            if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("Slots", out arr)) { }
            else
                arr = root;
            if (arr.ValueKind != JsonValueKind.Array)
            {
                warnings.Add("[XgkSlotConfig] 슬롯 배열이 없습니다");
                return FSharpList<Slot>.Empty;
            }
            List<Slot> slots = new List<Slot>();
            foreach (JsonElement el in arr.EnumerateArray())
            {
                if (el.ValueKind == JsonValueKind.Object)
                    slots.Add(slotOfJson(el, warnings));
            }
            return ListModule.OfSeq(slots);
        }

        /// HSLink blocks: the Tx range of a block is written by this CPU (Output), the Rx range
        /// read (Input); each becomes a slot numbered by the block index.
        internal static Slot[] parseHsLinkSlotsCore(string xml)
        {
            List<Slot> slots = new List<Slot>();
            foreach (Match m in rxHsLinkBlk.Matches(xml))
            {
                string body = m.Groups[1].Value;
                string key(string k)
                {
                    Match v = hsAttrRxs[k].Match(body);
                    return v.Success ? v.Groups[1].Value.Trim() : "";
                }
                int idx = ParseInt(key("BlockIndex"));
                string desc = "HSLink St" + key("StationNo");
                FSharpOption<Tuple<string, string>> tx = computePRange(key("TxAddress"), ParseInt(key("TxSize")));
                if (tx != null)
                    slots.Add(new Slot(idx, "HSLink Tx", Direction.Output, tx.Value.Item1, tx.Value.Item2, desc));
                FSharpOption<Tuple<string, string>> rx = computePRange(key("RxAddress"), ParseInt(key("RxSize")));
                if (rx != null)
                    slots.Add(new Slot(idx, "HSLink Rx", Direction.Input, rx.Value.Item1, rx.Value.Item2, desc));
            }
            return slots.ToArray();
        }

        /// Direct I/O slots from the module list: modules in (base, slot) order take consecutive
        /// P words, as many as their point count needs (16 points a word); input cards read,
        /// output cards and special modules write, mixed cards both. Communication and unknown
        /// modules take no P area. Item2 counts modules whose point count is unknown; they are
        /// left out and take no words.
        internal static Tuple<FSharpList<Slot>, int> parseDirectIoSlotsWithDiagnostics(string xml)
        {
            Dictionary<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> modules = XgwxModuleParser.parseModulesFromXml(xml);
            List<Slot> slots = new List<Slot>();
            int word = 0;
            int missing = 0;
            foreach (KeyValuePair<ValueTuple<int, int>, XgwxModuleParser.ModuleInfo> kv in modules.OrderBy(k => k.Key.Item1).ThenBy(k => k.Key.Item2))
            {
                XgwxModuleParser.ModuleKind kind = kv.Value.moduleKind;
                if (kind.IsComm || kind.IsUnknown)
                    continue;
                FSharpOption<int> points = parsePointCount(kv.Value.moduleName);
                if (points == null || points.Value <= 0)
                {
                    missing++;
                    continue;
                }
                int words = (points.Value + 15) / 16;
                Direction dir = kind.IsInputCard ? Direction.Input : (kind.IsMixed ? Direction.Mixed : Direction.Output);
                slots.Add(new Slot(kv.Key.Item2, kv.Value.moduleName, dir, "P" + word.ToString("D4") + "0", "P" + (word + words - 1).ToString("D4") + "F", ""));
                word += words;
            }
            return new Tuple<FSharpList<Slot>, int>(ListModule.OfSeq(slots), missing);
        }
    }
}
