/*
 * Loads intake rules, the schema and raw bytes from lazily built constants, and compares
 * IntakeRules records field by field. The comparison is a chain of helpers, each returning false
 * at its first mismatch and otherwise handing off to the next. It also normalizes and shortens
 * text for matching and display. Findings are built from a code and the severity table, then
 * deduplicated and sorted in a fixed field order. Finally they are written out as JsonObject nodes
 * whose optional members are left out when absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// First equality stage for the comparer-aware path. It checks markerPrefixes,
    /// assumptionMarker, badMarkers, addr2, qty, quoted and wordScan in that order through the
    /// supplied comparer, and stops at the first difference. When they all match, the rest of the
    /// comparison is left to IntakeRulesEqualsCore, so a field added to the record must be checked
    /// in one of these two places.
    /// </summary>
    internal static bool EqualsFirstPart(HostIntake.IntakeRules @this, HostIntake.IntakeRules obj, IEqualityComparer comp, Unit unitVar)
    {
        FSharpList<string> a = @this.markerPrefixes;
        FSharpList<string> b = obj.markerPrefixes;
        // FSharpList.Equals with a comparer walks both lists element by element, so lists of
        // different lengths, or the same items in a different order, are unequal.
        if (a.Equals(b, comp))
        {
            if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.assumptionMarker, obj.assumptionMarker))
            {
                FSharpList<Regex> c = @this.badMarkers;
                FSharpList<Regex> d = obj.badMarkers;
                if (c.Equals(d, comp))
                {
                    // The two Regex list locals are reused for addr2, which has the same list type
                    // as badMarkers.
                    c = @this.addr2;
                    d = obj.addr2;
                    if (c.Equals(d, comp))
                    {
                        if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.qty, obj.qty))
                        {
                            if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.quoted, obj.quoted))
                            {
                                if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.wordScan, obj.wordScan))
                                {
                                    // The trailing null fills the Unit parameter, which carries no
                                    // value.
                                    return HostIntake.IntakeRulesEqualsCore(@this, obj, comp, null);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Last stage of the chain reached from EqualsFifthPart through EqualsFourthPart and
    /// EqualsThirdPart. The numeric-looking sheet, echo and quick-fix limits use ==, and the
    /// structured fields use F# equivalence-relation equality. A true result from here means every
    /// field checked along that chain matched.
    /// </summary>
    internal static bool EqualsSecondPart(HostIntake.IntakeRules @this, HostIntake.IntakeRules obj, Unit unitVar)
    {
        if (@this.sheetBytes == obj.sheetBytes)
        {
            if (@this.sheetRows == obj.sheetRows)
            {
                if (@this.echoChars == obj.echoChars)
                {
                    if (@this.quickFixChars == obj.quickFixChars)
                    {
                        // GenericEqualityERIntrinsic compares structurally, so two separately
                        // built tables or lists with the same contents count as equal.
                        if (HashCompare.GenericEqualityERIntrinsic(@this.truncationOrder, obj.truncationOrder))
                        {
                            if (HashCompare.GenericEqualityERIntrinsic(@this.sheetPlaceholder, obj.sheetPlaceholder))
                            {
                                if (HashCompare.GenericEqualityERIntrinsic(@this.timeGrid, obj.timeGrid))
                                {
                                    if (@this.makespanBase == obj.makespanBase)
                                    {
                                        if (@this.makespanPerTransferEdge == obj.makespanPerTransferEdge)
                                        {
                                            // makespanPerZeroMsWork is the last field in the
                                            // chain, so its comparison is the final answer.
                                            return @this.makespanPerZeroMsWork == obj.makespanPerZeroMsWork;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Third stage. It compares the kind tables, cards, rules, syntax keys and required roles, then
    /// the severity map, the severity overrides, partialSheetSeverity and caps2, and only on a full
    /// match continues to EqualsSecondPart.
    /// </summary>
    internal static bool EqualsThirdPart(HostIntake.IntakeRules @this, HostIntake.IntakeRules obj, Unit unitVar)
    {
        if (HashCompare.GenericEqualityERIntrinsic(@this.kindTables, obj.kindTables))
        {
            if (HashCompare.GenericEqualityERIntrinsic(@this.kindCards, obj.kindCards))
            {
                if (HashCompare.GenericEqualityERIntrinsic(@this.kindRules, obj.kindRules))
                {
                    if (HashCompare.GenericEqualityERIntrinsic(@this.kindSyntaxKeys, obj.kindSyntaxKeys))
                    {
                        if (HashCompare.GenericEqualityERIntrinsic(@this.kindRequiredRoles, obj.kindRequiredRoles))
                        {
                            if (HashCompare.GenericEqualityERIntrinsic(@this.severity, obj.severity))
                            {
                                if (HashCompare.GenericEqualityERIntrinsic(@this.severityOverrides, obj.severityOverrides))
                                {
                                    if (HashCompare.GenericEqualityERIntrinsic(@this.partialSheetSeverity, obj.partialSheetSeverity))
                                    {
                                        if (HashCompare.GenericEqualityERIntrinsic(@this.caps2, obj.caps2))
                                        {
                                            // Moving to the numeric limits only after these table
                                            // comparisons succeed means a mismatch here skips the
                                            // rest of the chain.
                                            return HostIntake.EqualsSecondPart(@this, obj, null);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Fourth stage. It covers the time units and text, commaLangs, distributive, realTime,
    /// foldRemove and the three rule maps, and passes on to EqualsThirdPart only when all of them
    /// agree.
    /// </summary>
    internal static bool EqualsFourthPart(HostIntake.IntakeRules @this, HostIntake.IntakeRules obj, Unit unitVar)
    {
        if (HashCompare.GenericEqualityERIntrinsic(@this.timeUnits, obj.timeUnits))
        {
            if (HashCompare.GenericEqualityERIntrinsic(@this.timeText, obj.timeText))
            {
                if (HashCompare.GenericEqualityERIntrinsic(@this.commaLangs, obj.commaLangs))
                {
                    if (HashCompare.GenericEqualityERIntrinsic(@this.distributive, obj.distributive))
                    {
                        if (HashCompare.GenericEqualityERIntrinsic(@this.realTime, obj.realTime))
                        {
                            // foldRemove is the character set that fold strips, so two rule sets
                            // that differ here fold the same input to different keys.
                            if (HashCompare.GenericEqualityERIntrinsic(@this.foldRemove, obj.foldRemove))
                            {
                                if (HashCompare.GenericEqualityERIntrinsic(@this.ruleIds, obj.ruleIds))
                                {
                                    if (HashCompare.GenericEqualityERIntrinsic(@this.ruleTexts, obj.ruleTexts))
                                    {
                                        if (HashCompare.GenericEqualityERIntrinsic(@this.ruleDefaults, obj.ruleDefaults))
                                        {
                                            return HostIntake.EqualsThirdPart(@this, obj, null);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Entry stage of the equality-relation chain, starting at badMarkers; markerPrefixes and
    /// assumptionMarker are not examined by this chain. Each matching field passes control to the
    /// next check, and a full match continues to EqualsFourthPart.
    /// </summary>
    internal static bool EqualsFifthPart(HostIntake.IntakeRules @this, HostIntake.IntakeRules obj, Unit unitVar)
    {
        if (HashCompare.GenericEqualityERIntrinsic(@this.badMarkers, obj.badMarkers))
        {
            if (HashCompare.GenericEqualityERIntrinsic(@this.addr2, obj.addr2))
            {
                if (HashCompare.GenericEqualityERIntrinsic(@this.qty, obj.qty))
                {
                    if (HashCompare.GenericEqualityERIntrinsic(@this.quoted, obj.quoted))
                    {
                        if (HashCompare.GenericEqualityERIntrinsic(@this.wordScan, obj.wordScan))
                        {
                            if (HashCompare.GenericEqualityERIntrinsic(@this.wordPattern, obj.wordPattern))
                            {
                                if (HashCompare.GenericEqualityERIntrinsic(@this.wordRoles, obj.wordRoles))
                                {
                                    if (HashCompare.GenericEqualityERIntrinsic(@this.stopWords, obj.stopWords))
                                    {
                                        if (HashCompare.GenericEqualityERIntrinsic(@this.coverRoles, obj.coverRoles))
                                        {
                                            // Continuing only after all word and role settings
                                            // match keeps the chain short-circuiting: one
                                            // differing field ends the comparison with false.
                                            return HostIntake.EqualsFourthPart(@this, obj, null);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Lazy wrapper around the rules bytes. They are produced on the first read of Value and the
    /// same instance is shared by every later caller.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static Lazy<byte[]> rulesBytes
    {
        get
        {
            return Serialization.IntakeConstants.LazyRulesBytes;
        }
    }

    /// <summary>
    /// Lazy schema bytes, built on first access to Value and then reused.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static Lazy<byte[]> schemaBytes
    {
        get
        {
            return Serialization.IntakeConstants.LazySchemaBytes;
        }
    }

    /// <summary>
    /// The parsed schema object comes from the same constants holder, so reads through this
    /// property and through its direct users see one shared JsonObject.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Lazy<JsonObject> schemaNode
    {
        get
        {
            return Serialization.IntakeConstants.LazyJsonDocument;
        }
    }

    /// <summary>
    /// Only CultureInvariant is set: patterns built with these options stay case-sensitive unless
    /// the pattern itself turns case folding on.
    /// </summary>
    internal static RegexOptions regexOptions
    {
        [DebuggerNonUserCode]
        get
        {
            return RegexOptions.CultureInvariant;
        }
    }

    /// <summary>
    /// Maps every element of a JSON array through the given text function, keeping array order; an
    /// empty array gives an empty list. A node that is not a JsonArray makes AsArray throw, and
    /// that exception is not caught here.
    /// </summary>
    internal static FSharpList<string> ParseStringList(FSharpFunc<JsonNode, string> text, JsonNode node)
    {
        JsonArray array = node.AsArray();
        return SeqModule.ToList<string>(SeqModule.Map<JsonNode, string>(text, array));
    }

    /// <summary>
    /// Reads one named profile from the caps object into a CapSet. A missing profile or key yields
    /// a null node, and the following member access then throws. A non-integer value makes
    /// GetValue&lt;int&gt; throw, so a malformed profile fails loudly instead of defaulting to
    /// zero.
    /// </summary>
    internal static HostIntake.CapSet ReadCapabilitySet(JsonObject caps, string profile)
    {
        JsonObject node = ((JsonNode)caps)[profile].AsObject();
        // The eight values are passed positionally, so their order here must match the CapSet
        // constructor: kit, intake, findings, fixGuidance, readBack, unused, assumed, syntaxKeys.
        return new HostIntake.CapSet(((JsonNode)node)["kit"].GetValue<int>(), ((JsonNode)node)["intake"].GetValue<int>(), ((JsonNode)node)["findings"].GetValue<int>(), ((JsonNode)node)["fixGuidance"].GetValue<int>(), ((JsonNode)node)["readBack"].GetValue<int>(), ((JsonNode)node)["unused"].GetValue<int>(), ((JsonNode)node)["assumed"].GetValue<int>(), ((JsonNode)node)["syntaxKeys"].GetValue<int>());
    }

    /// <summary>
    /// Parsed rules are shared through one Lazy instance and built on the first read of Value, so
    /// every caller sees the same IntakeRules object.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static Lazy<HostIntake.IntakeRules> rules
    {
        get
        {
            return Serialization.IntakeConstants.LazyIntakeRules;
        }
    }

    /// <summary>
    /// Builds a matching key: it runs the value through nfc, drops every character listed in
    /// r.foldRemove, and lowercases ASCII A–Z only. For example, with '-' in foldRemove, "Ab-C"
    /// becomes "abc". Non-ASCII capitals such as 'Ä' pass through unchanged.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    public static string fold(HostIntake.IntakeRules r, string value)
    {
        string _arg1 = HostIntake.nfc(value);
        StringBuilder sb = new StringBuilder(_arg1.Length);
        int num = 0;
        // For an empty string num2 is -1, so the guard skips the do-while and the result is "".
        int num2 = _arg1.Length - 1;
        if (num2 >= num)
        {
            do
            {
                char c = _arg1[num];
                if (!r.foldRemove.Contains(c))
                {
                    // Lowercasing is limited to 'A'..'Z', which keeps the key independent of
                    // culture and of Unicode case tables; other characters are appended as they
                    // are.
                    StringBuilder x = sb.Append(((c >= 'A' && c <= 'Z') ? Char.ToLowerInvariant(c) : c));
                }
                num = num + 1;
            }
            while (num != num2 + 1);
        }
        return ((object)sb).ToString();
    }

    /// <summary>
    /// Shortens text for display to at most r.echoChars runes after RuneFilter has removed unwanted
    /// runes. It counts runes, so a character outside the BMP is never split into half a surrogate
    /// pair. With echoChars 3, filtered "abcdef" gives "abc…", while "abc" stays "abc".
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    public static string echo(HostIntake.IntakeRules r, string value)
    {
        // The full filtered array is kept, not just the shown part, because its length decides
        // whether the ellipsis is needed.
        Rune[] array = SeqModule.ToArray<Rune>(SeqModule.Filter<Rune>(HostIntake.RuneFilter.Instance, HostIntake.nfc(value).EnumerateRunes()));
        Rune[] shown = ArrayModule.Truncate<Rune>(r.echoChars, array);
        string a = StringModule.Concat("", Array.ConvertAll(shown, rune => rune.ToString()));
        // The ellipsis is added only when runes were actually cut; text exactly echoChars long is
        // returned without it.
        if (array.Length > r.echoChars)
        {
            return a + "…";
        }
        else
        {
            return a;
        }
    }

    /// <summary>
    /// Counts Unicode scalar values rather than UTF-16 code units; an emoji outside the BMP counts
    /// as 1 here but as 2 in string.Length.
    /// </summary>
    internal static int runeLength(string value)
    {
        StringRuneEnumerator _arg1 = value.EnumerateRunes();
        return SeqModule.Length<Rune>(_arg1);
    }

    /// <summary>
    /// Orders findings by pathText, then messageText, then fixText, lineNumber and quickFixValue,
    /// returning at the first nonzero result. codeText and severityText do not take part, so two
    /// findings that differ only in those fields compare as 0.
    /// </summary>
    internal static int CompareFindings(HostIntake.Finding @this, HostIntake.Finding obj, Unit unitVar)
    {
        int num = 0;
        IComparer comp = LanguagePrimitives.GenericComparer;
        // Ordinal comparison makes the order independent of the current culture; for example "B"
        // sorts before "a" because uppercase letters have lower code points.
        num = string.CompareOrdinal(@this.pathText, obj.pathText);
        if (num < 0)
        {
            return num;
        }
        else
        {
            if (num > 0)
            {
                return num;
            }
            else
            {
                comp = LanguagePrimitives.GenericComparer;
                int num2 = string.CompareOrdinal(@this.messageText, obj.messageText);
                if (num2 < 0)
                {
                    return num2;
                }
                else
                {
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        // The optional fields use F# generic comparison, under which None sorts
                        // before any Some value; a finding without fix text therefore comes first
                        // among otherwise equal ones.
                        int num3 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.fixText, obj.fixText);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        else
                        {
                            if (num3 > 0)
                            {
                                return num3;
                            }
                            else
                            {
                                int num4 = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.lineNumber, obj.lineNumber);
                                if (num4 < 0)
                                {
                                    return num4;
                                }
                                else
                                {
                                    if (num4 > 0)
                                    {
                                        return num4;
                                    }
                                    else
                                    {
                                        return HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.quickFixValue, obj.quickFixValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same ordering as CompareFindings, except that the optional fields go through the supplied
    /// comparer. Paths and messages are always compared ordinally, whatever comparer is passed.
    /// </summary>
    internal static int CompareFindingsWithComparer(IComparer comp, HostIntake.Finding @this, HostIntake.Finding objTemp, Unit unitVar)
    {
        int num = string.CompareOrdinal(@this.pathText, objTemp.pathText);
        if (num < 0)
        {
            return num;
        }
        else
        {
            if (num > 0)
            {
                return num;
            }
            else
            {
                int num2 = string.CompareOrdinal(@this.messageText, objTemp.messageText);
                if (num2 < 0)
                {
                    return num2;
                }
                else
                {
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        int num3 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.fixText, objTemp.fixText);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        else
                        {
                            if (num3 > 0)
                            {
                                return num3;
                            }
                            else
                            {
                                int num4 = HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.lineNumber, objTemp.lineNumber);
                                if (num4 < 0)
                                {
                                    return num4;
                                }
                                else
                                {
                                    if (num4 > 0)
                                    {
                                        return num4;
                                    }
                                    else
                                    {
                                        return HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.quickFixValue, objTemp.quickFixValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Folds seven fields into one hash: quickFixValue, lineNumber, fixText, messageText, pathText,
    /// severityText and codeText. Each step adds the same constant to the field hash plus the
    /// running value shifted left 6 and right 2, so field order affects the result. Starting from
    /// 0, the first step gives -1640531527 + hash(quickFixValue).
    /// </summary>
    internal static int HashFinding(IEqualityComparer comp, HostIntake.Finding @this, Unit unitVar)
    {
        int num = 0;
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.quickFixValue) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.lineNumber) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, @this.fixText) + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string obj = @this.messageText;
        int num3;
        // A null string hashes to 0 instead of throwing, so findings with a missing message, path,
        // severity or code can still be hashed.
        if (obj == null)
        {
            num3 = 0;
        }
        else
        {
            num3 = ((object)obj).GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        obj = @this.pathText;
        int num5;
        if (obj == null)
        {
            num5 = 0;
        }
        else
        {
            num5 = ((object)obj).GetHashCode();
        }
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        obj = @this.severityText;
        int num7;
        if (obj == null)
        {
            num7 = 0;
        }
        else
        {
            num7 = ((object)obj).GetHashCode();
        }
        num = num6 + (num7 + ((num << 6) + (num >> 2)));
        int num8 = -1640531527;
        obj = @this.codeText;
        int num9;
        if (obj == null)
        {
            num9 = 0;
        }
        else
        {
            num9 = ((object)obj).GetHashCode();
        }
        num = num8 + (num9 + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Turns a short code into a full code name. A code already starting with "INTAKE-" is returned
    /// as it is. Otherwise the severity table is searched for a key matching the probe "INTAKE-" +
    /// code + "_", and when nothing matches the result is simply "INTAKE-" + code.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    public static string codeName(HostIntake.IntakeRules r, string code)
    {
        if (code.StartsWith("INTAKE-", StringComparison.Ordinal))
        {
            return code;
        }
        else
        {
            // For example, code "E12" produces the probe "INTAKE-E12_"; if the predicate accepts a
            // severity key such as "INTAKE-E12_x", that full key is returned, otherwise
            // "INTAKE-E12".
            string text = "INTAKE-" + code + "_";
            // MapModule.ToSeq yields entries in ascending key order, so when several keys match,
            // the first one in ordinal key order wins.
            FSharpOption<Tuple<string, string>> fsharpOption = SeqModule.TryFind<Tuple<string, string>>(new HostIntake.KeyPrefixMatch(text), MapModule.ToSeq<string, string>(r.severity));

            if (fsharpOption != null)
            {
                FSharpOption<Tuple<string, string>> fsharpOption2 = fsharpOption;
                return fsharpOption2.Value.Item1;
            }

            return "INTAKE-" + code;
        }
    }

    /// <summary>
    /// Maps "error" to 0 and "warning" to 1; any other text, including null, gets 2, so lower
    /// numbers mean more severe.
    /// </summary>
    internal static int severityRank(string sev)
    {
        if (string.Equals(sev, "error"))
        {
            return 0;
        }
        else if (string.Equals(sev, "warning"))
        {
            return 1;
        }
        else
        {
            return 2;
        }
    }

    /// <summary>
    /// Builds a finding from a code, path, message and optional fix. The code is resolved through
    /// codeName, and the severity is then looked up under that resolved name, not under the raw
    /// code.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1, 1, 1, 1 })]
    internal static HostIntake.Finding finding(HostIntake.IntakeRules r, string code, string path, string msg, FSharpOption<string> fix)
    {
        string obj = HostIntake.codeName(r, code);
        FSharpOption<string> fsharpOption = MapModule.TryFind<string, string>(obj, r.severity);
        string sev;
        if (fsharpOption != null)
        {
            sev = fsharpOption.Value;
        }
        else
        {
            // Codes without an entry in the severity table fall back to "error", so an unknown
            // code is never reported below that level.
            sev = "error";
        }

        // The last two constructor fields are passed as None (null); findings created here carry
        // no line number and no quick fix.
        return new HostIntake.Finding(obj, sev, path, msg, fix, null, null);
    }

    /// <summary>
    /// Distinct runs before the sort, using the findings' own equality and hash, and keeps the
    /// first of any duplicates. Seq.sortWith is a stable sort, so findings the comparer treats as
    /// equal keep their order after deduplication.
    /// </summary>
    public static FSharpList<HostIntake.Finding> sortFindings(IEnumerable<HostIntake.Finding> findings)
    {
        return SeqModule.ToList<HostIntake.Finding>(SeqModule.SortWith<HostIntake.Finding>(HostIntake.FindingComparer.Instance, SeqModule.Distinct<HostIntake.Finding>(findings)));
    }

    /// <summary>
    /// Produces an object with keys "line", "from" and "to", written in that order; JsonObject
    /// keeps insertion order when serialized.
    /// </summary>
    public static JsonObject quickFixNode(HostIntake.QuickFix q)
    {
        JsonObject jsonObject;
        JsonNodeOptions? nullable = default;
        jsonObject = new JsonObject(nullable);
        JsonObject jsonObject2 = jsonObject;
        int fixLineNumber = q.fixLineNumber;
        JsonNodeOptions? nullable2 = default(JsonNodeOptions?);
        ((JsonNode)jsonObject2)["line"] = JsonValue.Create(fixLineNumber, nullable2);
        JsonObject jsonObject3 = jsonObject;
        string fromText = q.fromText;
        nullable2 = default(JsonNodeOptions?);
        ((JsonNode)jsonObject3)["from"] = JsonValue.Create(fromText, nullable2);
        JsonObject jsonObject4 = jsonObject;
        string toText = q.toText;
        nullable2 = default(JsonNodeOptions?);
        ((JsonNode)jsonObject4)["to"] = JsonValue.Create(toText, nullable2);
        return jsonObject;
    }

    /// <summary>
    /// Writes code, sev, path, optional line, msg, optional fix and optional quickFix, in that
    /// order. Optional members are left out entirely when None instead of being written as JSON
    /// null, so consumers must treat a missing key as absent.
    /// </summary>
    public static JsonObject findingNode(HostIntake.Finding f)
    {
        JsonObject jsonObject;
        JsonNodeOptions? nullable = default;
        jsonObject = new JsonObject(nullable);
        JsonObject jsonObject2 = jsonObject;
        string codeText = f.codeText;
        JsonNodeOptions? nullable2 = default(JsonNodeOptions?);
        ((JsonNode)jsonObject2)["code"] = JsonValue.Create(codeText, nullable2);
        JsonObject jsonObject3 = jsonObject;
        string severityText = f.severityText;
        nullable2 = default(JsonNodeOptions?);
        ((JsonNode)jsonObject3)["sev"] = JsonValue.Create(severityText, nullable2);
        JsonObject jsonObject4 = jsonObject;
        string pathText = f.pathText;
        nullable2 = default(JsonNodeOptions?);
        ((JsonNode)jsonObject4)["path"] = JsonValue.Create(pathText, nullable2);
        FSharpOption<int> lineNumber;
        // A None option is null here, so this test is the Some check.
        if (f.lineNumber != null)
        {
            lineNumber = f.lineNumber;
            int value = lineNumber.Value;
            JsonObject jsonObject5 = jsonObject;
            int num = value;
            nullable2 = default(JsonNodeOptions?);
            ((JsonNode)jsonObject5)["line"] = JsonValue.Create(num, nullable2);
        }

        JsonObject jsonObject6 = jsonObject;
        string messageText = f.messageText;
        nullable2 = default(JsonNodeOptions?);
        ((JsonNode)jsonObject6)["msg"] = JsonValue.Create(messageText, nullable2);
        FSharpOption<string> fixText;
        if (f.fixText != null)
        {
            fixText = f.fixText;
            string value2 = fixText.Value;
            JsonObject jsonObject7 = jsonObject;
            string text = value2;
            nullable2 = default(JsonNodeOptions?);
            ((JsonNode)jsonObject7)["fix"] = JsonValue.Create(text, nullable2);
        }

        // The quick fix is nested as its own object built by quickFixNode, not flattened into the
        // finding.
        FSharpOption<HostIntake.QuickFix> quickFix = f.quickFixValue;
        if (quickFix != null)
        {
            FSharpOption<HostIntake.QuickFix> fsharpOption2 = quickFix;
            HostIntake.QuickFix value3 = fsharpOption2.Value;
            ((JsonNode)jsonObject)["quickFix"] = quickFixNode(value3);
        }

        return jsonObject;
    }

    /// <summary>
    /// Formats each segment with PathSegmentFormatter and joins them with no separator, so any
    /// separators must come from the formatter itself; an empty path gives "".
    /// </summary>
    public static string pointer(FSharpList<HostIntake.PathSeg> path)
    {
        FSharpList<string> source = ListModule.Map<HostIntake.PathSeg, string>(HostIntake.PathSegmentFormatter.Instance, path);
        return StringModule.Concat("", source);
    }

    /// <summary>
    /// Section keys come from the shared constants, so a change there changes which tables this
    /// list names.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpList<string> sheetTables
    {
        get
        {
            return Serialization.IntakeConstants.SectionKeys;
        }
    }

    /// <summary>
    /// Trailing section keys, taken from the same constants holder as sheetTables.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static FSharpList<string> factTables
    {
        get
        {
            return Serialization.IntakeConstants.TrailingSectionKeys;
        }
    }

    /// <summary>
    /// Returns Some when the node holds a value GetValue&lt;decimal&gt; accepts, and None
    /// otherwise. That covers strings, objects, out-of-range numbers and a null node, whose call
    /// raises a NullReferenceException.
    /// </summary>
    internal static FSharpOption<decimal> numberOf(JsonNode node)
    {
        FSharpOption<decimal> some;
        try
        {
            some = FSharpOption<decimal>.Some(node.GetValue<decimal>());
        }
        catch (Exception)
        {
            // Every exception is turned into None, so callers cannot tell a missing node from a
            // non-numeric one.
            some = null;
        }
        return some;
    }
}
