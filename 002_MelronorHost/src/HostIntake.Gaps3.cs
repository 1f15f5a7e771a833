using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// The kit (guide sections, cards, rules, syntax keys and steps) and the decision closures of the
/// intake answer, as buildKit, kitTemplate, kitDocs, guideSection and decide call them.
/// </summary>
public static partial class HostIntake
{
    /// <summary>The working steps the kit lists, in order.</summary>
    internal static FSharpList<string> kitSteps() => ListModule.OfArray(new[]
    {
        "전사: 보이는 글자를 줄마다 그대로 transcript 에 옮긴다(번역·요약 금지)",
        "관찰표: 본 값만 칸에 쓰고, 못 본 값은 칸을 비우고 assumptions(규칙 R-*) 또는 unknowns 에 적는다",
        "intakeSheet 로 melronor.ai.probe 를 다시 부르고 응답의 nextAction 하나만 따른다",
        "원문: 관찰표 이름 그대로 쓰고, 추정한 줄마다 주석 맨 앞에 '// 추정:' 을 단다",
    });

    /// <summary>The syntax template keys of the kinds, first-seen order, at most cap of them.</summary>
    internal static FSharpList<string> kitSyntaxKeys(IntakeRules r, FSharpList<string> kinds, int cap)
    {
        var keys = new List<string>();
        foreach (string kind in kinds)
        {
            FSharpOption<FSharpList<string>> found = MapModule.TryFind(kind, r.kindSyntaxKeys);
            if (found == null) continue;
            foreach (string k in found.Value)
                if (!keys.Contains(k)) keys.Add(k);
        }
        return ListModule.Truncate(Math.Max(0, cap), SeqModule.ToList(keys));
    }

    [Serializable]
    internal sealed class HeadingLevelWithin : FSharpFunc<int, bool>
    {
        public int[] levels;
        public int lv;

        internal HeadingLevelWithin(int[] levels, int lv) { this.levels = levels; this.lv = lv; }

        public override bool Invoke(int j) => levels[j] > 0 && levels[j] <= lv;
    }

    /// <summary>A heading line that is the heading or starts with it followed by a space.</summary>
    [Serializable]
    internal sealed class HeadingLineMatcher : FSharpFunc<int, bool>
    {
        public string heading;
        public string[] lines;
        public int[] levels;

        internal HeadingLineMatcher(string heading, string[] lines, int[] levels) { this.heading = heading; this.lines = lines; this.levels = levels; }

        public override bool Invoke(int j)
        {
            string line = lines[j].TrimEnd();
            if (levels[j] == 0 || !line.StartsWith(heading, StringComparison.Ordinal)) return false;
            return line.Length == heading.Length || heading.EndsWith(".", StringComparison.Ordinal) || char.IsWhiteSpace(line[heading.Length]);
        }
    }

    [Serializable]
    internal sealed class IsBlankLine : FSharpFunc<string, bool>
    {
        public override bool Invoke(string line) => string.IsNullOrWhiteSpace(line);

        internal static readonly IsBlankLine Instance = new IsBlankLine();
    }

    [Serializable]
    internal sealed class KindRuleMapper : FSharpFunc<string, FSharpList<string>>
    {
        public IntakeRules r;

        internal KindRuleMapper(IntakeRules r) { this.r = r; }

        public override FSharpList<string> Invoke(string kind)
        {
            FSharpOption<FSharpList<string>> found = MapModule.TryFind(kind, r.kindRules);
            return found == null ? FSharpList<string>.Empty : found.Value;
        }
    }

    [Serializable]
    internal sealed class RuleIdFilter : FSharpFunc<string, bool>
    {
        public FSharpSet<string> ks;

        internal RuleIdFilter(FSharpSet<string> ks) { this.ks = ks; }

        public override bool Invoke(string id) => ks.Contains(id);
    }

    /// <summary>Unknowns still waiting for the user: those no rule settled (not st:assumed).</summary>
    [Serializable]
    internal sealed class PendingRowFilter : FSharpFunc<Row, bool>
    {
        public override bool Invoke(Row u) => !string.Equals(u.stValue, "assumed");

        internal static readonly PendingRowFilter Instance = new PendingRowFilter();
    }

    [Serializable]
    internal sealed class FindingIsSourceConflict : FSharpFunc<Finding, bool>
    {
        public override bool Invoke(Finding f) => f.codeText.StartsWith("INTAKE-C416", StringComparison.Ordinal);

        internal static readonly FindingIsSourceConflict Instance = new FindingIsSourceConflict();
    }

    [Serializable]
    internal sealed class FindingIsS1Code : FSharpFunc<Finding, bool>
    {
        public override bool Invoke(Finding f) => isSheetCode(f.codeText);

        internal static readonly FindingIsS1Code Instance = new FindingIsS1Code();
    }

    [Serializable]
    internal sealed class FindingIsNothingToModel : FSharpFunc<Finding, bool>
    {
        public override bool Invoke(Finding f) => f.codeText.StartsWith("INTAKE-C417", StringComparison.Ordinal);

        internal static readonly FindingIsNothingToModel Instance = new FindingIsNothingToModel();
    }

    /// <summary>An unknown as a question: what is unknown, and why when the row says so.</summary>
    [Serializable]
    internal sealed class RowSummaryFormatter : FSharpFunc<Row, string>
    {
        public override string Invoke(Row u)
        {
            string of = ReadString(u, "of"), why = ReadString(u, "why");
            return string.Equals(why, "") ? of : of + " — " + why;
        }

        internal static readonly RowSummaryFormatter Instance = new RowSummaryFormatter();
    }

    [Serializable]
    internal sealed class FindingTextSelector : FSharpFunc<Finding, string>
    {
        public override string Invoke(Finding f) => f.messageText;

        internal static readonly FindingTextSelector Instance = new FindingTextSelector();
    }

    /// <summary>A kit rule entry: [id, text, default] (the id first, as the truncation reads it).</summary>
    [Serializable]
    internal sealed class RuleJsonEntry : FSharpFunc<string, JsonNode>
    {
        public IntakeRules r;

        internal RuleJsonEntry(IntakeRules r) { this.r = r; }

        public override JsonNode Invoke(string id)
        {
            FSharpOption<string> text = MapModule.TryFind(id, r.ruleTexts);
            FSharpOption<string> dflt = MapModule.TryFind(id, r.ruleDefaults);
            return new JsonArray(JsonValue.Create(id), text == null ? null : JsonValue.Create(text.Value), dflt == null ? null : JsonValue.Create(dflt.Value));
        }
    }

    /// <summary>The sheet tables a kind fills.</summary>
    [Serializable]
    internal sealed class KindToRuleIdsMapper : FSharpFunc<string, FSharpList<string>>
    {
        public IntakeRules r;

        internal KindToRuleIdsMapper(IntakeRules r) { this.r = r; }

        public override FSharpList<string> Invoke(string kind)
        {
            FSharpOption<FSharpList<string>> found = MapModule.TryFind(kind, r.kindTables);
            return found == null ? FSharpList<string>.Empty : found.Value;
        }
    }

    [Serializable]
    internal sealed class IsNotAutoKind : FSharpFunc<string, bool>
    {
        public override bool Invoke(string kind) => !string.Equals(kind, "auto");

        internal static readonly IsNotAutoKind Instance = new IsNotAutoKind();
    }

    /// <summary>The kit guide card (section) of a kind.</summary>
    [Serializable]
    internal sealed class DocumentIdSelector : FSharpFunc<string, FSharpOption<string>>
    {
        public IntakeRules r;

        internal DocumentIdSelector(IntakeRules r) { this.r = r; }

        public override FSharpOption<string> Invoke(string kind) => MapModule.TryFind(kind, r.kindCards);
    }

    /// <summary>A docs_read call for one section of the kit guide.</summary>
    [Serializable]
    internal sealed class AiImageKitCardNode : FSharpFunc<string, JsonNode>
    {
        public override JsonNode Invoke(string section) => BuildDocReadEntry("AI-IMAGE-KIT", FSharpOption<string>.Some(section));

        internal static readonly AiImageKitCardNode Instance = new AiImageKitCardNode();
    }

    [Serializable]
    internal sealed class CardSelector : FSharpFunc<string, FSharpOption<Tuple<string, string>>>
    {
        public IntakeRules r;

        internal CardSelector(IntakeRules r) { this.r = r; }

        public override FSharpOption<Tuple<string, string>> Invoke(string kind)
        {
            FSharpOption<string> card = MapModule.TryFind(kind, r.kindCards);
            return card == null ? null : FSharpOption<Tuple<string, string>>.Some(Tuple.Create(kind, card.Value));
        }
    }

    [Serializable]
    internal sealed class SecondItemSelector2 : FSharpFunc<Tuple<string, string>, string>
    {
        public override string Invoke(Tuple<string, string> t) => t.Item2;

        internal static readonly SecondItemSelector2 Instance = new SecondItemSelector2();
    }
}
