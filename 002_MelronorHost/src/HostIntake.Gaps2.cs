using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// The time axes, lanes and the line tokenizer of the intake check, as the context builder
/// (context, axesOf, lanesOf, axisOf) calls them.
/// </summary>
public static partial class HostIntake
{
    /// <summary>
    /// Tokens of one transcript line, by class rank: addresses, quantities, quoted text, joined tags,
    /// then (for roles in wordRoles) plain words that are no stop word. A later class takes only text
    /// no earlier token covers. Tokens are returned in text order.
    /// </summary>
    internal static FSharpList<Token> tokenize(IntakeRules r, string role, string text)
    {
        string t = nfc(text ?? "");
        var taken = new List<Tuple<int, int>>();
        var found = new List<Token>();
        void scan(Regex re, string cls, bool withUnit)
        {
            foreach (Match m in re.Matches(t))
            {
                if (m.Length == 0 || !IsFreeRange(taken, m.Index, m.Index + m.Length)) continue;
                string unit = !withUnit ? "" : m.Groups["unit"].Success ? m.Groups["unit"].Value : m.Groups.Count > 2 ? m.Groups[2].Value : "";
                AddToken(taken, found, cls, m, unit);
            }
        }
        foreach (Regex a in r.addr2) scan(a, "ADDR", false);
        scan(r.qty, "QTY", true);
        scan(r.timeText, "QTY", true);
        scan(r.quoted, "QUOTED", false);
        foreach (Match m in r.wordScan.Matches(t))
        {
            if (m.Length == 0 || !IsFreeRange(taken, m.Index, m.Index + m.Length)) continue;
            if (joinedTag.IsMatch(m.Value)) AddToken(taken, found, "TAG", m, "");
            else if (r.wordRoles.Contains(role) && r.wordPattern.IsMatch(m.Value) && !r.stopWords.Contains(fold(r, m.Value)))
                AddToken(taken, found, "WORD", m, "");
        }
        return SeqModule.ToList(found.OrderBy(k => k.Start3).ThenBy(k => classRank(k.Class3)));
    }

    /// <summary>A transcript line of this source whose text says the clip runs in real time.</summary>
    [Serializable]
    internal sealed class SpeechLineMatcher : FSharpFunc<Row, bool>
    {
        public IntakeRules r;
        public Row source;

        internal SpeechLineMatcher(IntakeRules r, Row source) { this.r = r; this.source = source; }

        public override bool Invoke(Row line) =>
            string.Equals(ReadString(line, "src"), ReadString(source, "id")) && r.realTime.IsMatch(nfc(ReadString(line, "text")));
    }

    /// <summary>
    /// Milliseconds per unit from a scale text such as "1 tick = 40 ms": the first time text (number
    /// and unit of r.timeUnits), a comma read as the decimal mark for the languages in commaLangs.
    /// </summary>
    [Serializable]
    internal sealed class LangScaleParser : FSharpFunc<string, FSharpOption<decimal>>
    {
        public IntakeRules r;
        public string lang;

        internal LangScaleParser(IntakeRules r, string lang) { this.r = r; this.lang = lang; }

        public override FSharpOption<decimal> Invoke(string scale)
        {
            Match m = r.timeText.Match(nfc(scale));
            if (!m.Success || m.Groups.Count < 3) return null;
            string digits = m.Groups[1].Value;
            digits = r.commaLangs.Contains(langBase(lang)) ? digits.Replace(".", "").Replace(',', '.') : digits.Replace(',', '.');
            FSharpOption<decimal> perUnit = MapModule.TryFind(m.Groups[2].Value, r.timeUnits);
            if (perUnit == null || !decimal.TryParse(digits, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal n)) return null;
            decimal ms = n * perUnit.Value;
            return ms > 0M ? FSharpOption<decimal>.Some(ms) : null;
        }
    }

    [Serializable]
    internal sealed class IsValidTimestamp : FSharpFunc<decimal, bool>
    {
        public override bool Invoke(decimal t) => t >= 0M && t <= 1000000000000000M;

        internal static readonly IsValidTimestamp Instance = new IsValidTimestamp();
    }

    [Serializable]
    internal sealed class JsonNodeToNumber : FSharpFunc<JsonNode, FSharpOption<decimal>>
    {
        public override FSharpOption<decimal> Invoke(JsonNode n) => kindOf(n) == System.Text.Json.JsonValueKind.Number ? numberOf(n) : null;

        internal static readonly JsonNodeToNumber Instance = new JsonNodeToNumber();
    }

    [Serializable]
    internal sealed class AtOrAfterThreshold : FSharpFunc<decimal, bool>
    {
        public decimal t;

        internal AtOrAfterThreshold(decimal t) { this.t = t; }

        public override bool Invoke(decimal sample) => sample >= t;
    }

    [Serializable]
    internal sealed class AtOrAboveHalf : FSharpFunc<decimal, bool>
    {
        public decimal halfWidth;

        internal AtOrAboveHalf(decimal halfWidth) { this.halfWidth = halfWidth; }

        public override bool Invoke(decimal step) => step >= halfWidth;
    }

    /// <summary>The source's time axis under the source id.</summary>
    [Serializable]
    internal sealed class AxisByNameMapper : FSharpFunc<Row, Tuple<string, TimeAxis>>
    {
        public IntakeRules r;
        public Sheet sheet;

        internal AxisByNameMapper(IntakeRules r, Sheet sheet) { this.r = r; this.sheet = sheet; }

        public override Tuple<string, TimeAxis> Invoke(Row source) =>
            Tuple.Create(ReadString(source, "id"), axisOf(r, sheet.Lines2, source));
    }

    /// <summary>
    /// A timeline row as a lane on its source's axis; rows of an unknown source or without a numeric
    /// t0 give no lane.
    /// </summary>
    [Serializable]
    internal sealed class LaneFromAxis : FSharpFunc<Row, FSharpOption<Lane>>
    {
        public FSharpMap<string, TimeAxis> axes;

        internal LaneFromAxis(FSharpMap<string, TimeAxis> axes) { this.axes = axes; }

        public override FSharpOption<Lane> Invoke(Row row)
        {
            FSharpOption<TimeAxis> axis = MapModule.TryFind(ReadString(row, "src"), axes);
            FSharpOption<decimal> t0 = numberIn(row, "t0");
            if (axis == null || t0 == null) return null;
            FSharpOption<decimal> t1 = numberIn(row, "t1");
            string key = ReadString(row, "of");
            return FSharpOption<Lane>.Some(new Lane(key, splitKey(key).Item1, row, axis.Value, boundaryOf(axis.Value, t0.Value),
                t1 == null ? null : FSharpOption<Boundary>.Some(boundaryOf(axis.Value, t1.Value))));
        }
    }
}
