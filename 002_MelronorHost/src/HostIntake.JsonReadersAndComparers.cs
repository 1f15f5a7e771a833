using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Channels;
using System.Security.Cryptography;
using System;

namespace Melronor.Host;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class HostIntake
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static JsonSerializerOptions relaxedJson => global::Serialization.IntakeConstants.CompactJsonOptions;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static JsonSerializerOptions JsonOptions
    {
        get
        {
            return global::Serialization.IntakeConstants.PlainJsonOptions;
        }
        set
        {
            global::Serialization.IntakeConstants.PlainJsonOptions = value;
        }
    }

    public static string serialize(JsonNode node)
    {
        if (node == null)
        {
            return "null";
        }
        else
        {
            return node.ToJsonString(HostIntake.relaxedJson);
        }
    }

    public static int utf8Length(JsonNode node)
    {
        return Encoding.UTF8.GetByteCount(HostIntake.serialize(node));
    }

    public static string sha256Text(byte[] bytes)
    {
        return "sha256:" + System.Convert.ToHexString(global::System.Security.Cryptography.SHA256.HashData(bytes)).ToLowerInvariant();
    }

    internal static JsonNode CreateStringNode(string value)
    {
        return global::System.Text.Json.Nodes.JsonValue.Create(value, null);
    }

    internal static JsonNode CreateIntNode(int value)
    {
        return global::System.Text.Json.Nodes.JsonValue.Create(value, null);
    }

    internal static JsonNode jbool(bool value)
    {
        return global::System.Text.Json.Nodes.JsonValue.Create(value, null);
    }

    internal static JsonValueKind kindOf(JsonNode node)
    {
        if (node == null)
        {
            return JsonValueKind.Null;
        }
        else
        {
            return node.GetValueKind();
        }
    }

    internal static FSharpOption<string> stringOf(JsonNode node)
    {
        if (HostIntake.kindOf(node) == JsonValueKind.String)
        {
            return FSharpOption<string>.Some(node.GetValue<string>());
        }
        else
        {
            return null;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpOption<string> optString(JsonObject row, string key)
    {
        if (row.ContainsKey(key))
        {
            FSharpOption<string> optionVar = HostIntake.stringOf(row[key]);
            if (optionVar == null)
            {
                return null;
            }
            else
            {
                var value = optionVar.Value;
                if (!string.Equals(value, ""))
                {
                    return FSharpOption<string>.Some(value);
                }
                else
                {
                    return null;
                }
            }
        }
        else
        {
            return null;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static bool optBool(JsonObject row, string key)
    {
        if (row.ContainsKey(key))
        {
            return HostIntake.kindOf(row[key]) == JsonValueKind.True;
        }
        else
        {
            return false;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpList<string> stringList(JsonObject row, string key)
    {
        if (row.ContainsKey(key) && HostIntake.kindOf(row[key]) == JsonValueKind.Array)
        {
            JsonArray arr = row[key].AsArray();
            return SeqModule.ToList(SeqModule.Choose<JsonNode, string>(HostIntake.NodeStringReader.Instance, arr));
        }
        else
        {
            return FSharpList<string>.Empty;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpList<Tuple<int, JsonObject>> tableRows(JsonObject sheet, string table)
    {
        if (sheet.ContainsKey(table) && HostIntake.kindOf(sheet[table]) == JsonValueKind.Array)
        {
            HostIntake.IndexedObjectFilter chooser = HostIntake.IndexedObjectFilter.Instance;
            JsonArray arr = sheet[table].AsArray();
            return SeqModule.ToList(SeqModule.Choose<Tuple<int, JsonNode>, Tuple<int, JsonObject>>(chooser, SeqModule.MapIndexed<JsonNode, Tuple<int, JsonNode>>(HostIntake.IndexNodeTupler.Instance, arr)));
        }
        else
        {
            return FSharpList<Tuple<int, JsonObject>>.Empty;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static int ordinal(string a, string b)
    {
        return string.CompareOrdinal(a, b);
    }

    internal static int CompareCapSetsGroupA(HostIntake.CapSet @this, HostIntake.CapSet _obj, Unit unitVar0)
    {
        int num = Operators.Compare(@this.capFive, _obj.capFive);
        if (num < 0)
        {
            return num;
        }
        else if (num > 0)
        {
            return num;
        }
        else
        {
            int num2 = Operators.Compare(@this.capSix, _obj.capSix);
            if (num2 < 0)
            {
                return num2;
            }
            else if (num2 > 0)
            {
                return num2;
            }
            else
            {
                int num3 = Operators.Compare(@this.assumed2, _obj.assumed2);
                if (num3 < 0)
                {
                    return num3;
                }
                else if (num3 > 0)
                {
                    return num3;
                }
                else
                {
                    return Operators.Compare(@this.capEight, _obj.capEight);
                }
            }
        }
    }

    internal static int CompareCapSetsGroupB(HostIntake.CapSet @this, HostIntake.CapSet _obj, Unit unitVar0)
    {
        int num = Operators.Compare(@this.capOne, _obj.capOne);
        if (num < 0)
        {
            return num;
        }
        else if (num > 0)
        {
            return num;
        }
        else
        {
            int num2 = Operators.Compare(@this.capTwo, _obj.capTwo);
            if (num2 < 0)
            {
                return num2;
            }
            else if (num2 > 0)
            {
                return num2;
            }
            else
            {
                int num3 = Operators.Compare(@this.capThree, _obj.capThree);
                if (num3 < 0)
                {
                    return num3;
                }
                else if (num3 > 0)
                {
                    return num3;
                }
                else
                {
                    int num4 = Operators.Compare(@this.capFour, _obj.capFour);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    else if (num4 > 0)
                    {
                        return num4;
                    }
                    else
                    {
                        HostIntake.CapSet objTemp = _obj;
                        return HostIntake.CompareCapSetsGroupA(@this, objTemp, null);
                    }
                }
            }
        }
    }

    internal static int CompareCapSetsGroupAInline(HostIntake.CapSet @this, HostIntake.CapSet objTemp, Unit unitVar0)
    {
        int num = Operators.Compare(@this.capFive, objTemp.capFive);
        if (num < 0)
        {
            return num;
        }
        else if (num > 0)
        {
            return num;
        }
        else
        {
            int num2 = Operators.Compare(@this.capSix, objTemp.capSix);
            if (num2 < 0)
            {
                return num2;
            }
            else if (num2 > 0)
            {
                return num2;
            }
            else
            {
                int num3 = Operators.Compare(@this.assumed2, objTemp.assumed2);
                if (num3 < 0)
                {
                    return num3;
                }
                else if (num3 > 0)
                {
                    return num3;
                }
                else
                {
                    int num4 = Operators.Compare(@this.capEight, objTemp.capEight);
                    return num4;
                }
            }
        }
    }

    internal static int CompareCapSetsGroupBInline(HostIntake.CapSet @this, HostIntake.CapSet objTemp, Unit unitVar0)
    {
        int num = Operators.Compare(@this.capOne, objTemp.capOne);
        if (num < 0)
        {
            return num;
        }
        else if (num > 0)
        {
            return num;
        }
        else
        {
            int num2 = Operators.Compare(@this.capTwo, objTemp.capTwo);
            if (num2 < 0)
            {
                return num2;
            }
            else if (num2 > 0)
            {
                return num2;
            }
            else
            {
                int num3 = Operators.Compare(@this.capThree, objTemp.capThree);
                if (num3 < 0)
                {
                    return num3;
                }
                else if (num3 > 0)
                {
                    return num3;
                }
                else
                {
                    int num4 = Operators.Compare(@this.capFour, objTemp.capFour);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    else if (num4 > 0)
                    {
                        return num4;
                    }
                    else
                    {
                        return HostIntake.CompareCapSetsGroupAInline(@this, objTemp, null);
                    }
                }
            }
        }
    }

    internal static int GetIntakeRulesHash(IEqualityComparer comp, HostIntake.IntakeRules @this, Unit unitVar0)
    {
        int num = 0;
        num = (-1640531527 + (@this.makespanPerZeroMsWork + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.makespanPerTransferEdge + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.makespanBase + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.timeGrid.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.sheetPlaceholder) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.truncationOrder.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.quickFixChars + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.echoChars + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.sheetRows + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.sheetBytes + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, HostIntake.CapSet>>(comp, @this.caps2) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.partialSheetSeverity.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpMap<string, string>>>(comp, @this.severityOverrides) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.severity) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpList<FSharpList<string>>>>(comp, @this.kindRequiredRoles) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, @this.kindSyntaxKeys) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, @this.kindRules) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.kindCards) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, @this.kindTables) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.ruleDefaults) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.ruleTexts) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.ruleIds.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<char>>(comp, @this.foldRemove) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.realTime) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.distributive) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.commaLangs) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.timeText) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, decimal>>(comp, @this.timeUnits) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.coverRoles) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.stopWords) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.wordRoles) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.wordPattern) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.wordScan) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.quoted) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.qty) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.addr2.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.badMarkers.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.assumptionMarker) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.markerPrefixes.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Regex>(comp, @this.marker) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.aliases) + ((num << 6) + (num >> 2))));
        num = (-1640531527 + (@this.kinds.GetHashCode(comp) + ((num << 6) + (num >> 2))));
        int num2 = -1640531527;
        string matchinput = @this.sha256;
        int num3;
        if (matchinput == null)
        {
            num3 = 0;
        }
        else
        {
            num3 = matchinput.GetHashCode();
        }
        num = (num2 + (num3 + ((num << 6) + (num >> 2))));
        int num4 = -1640531527;
        string matchinput2 = @this.version;
        int num5;
        if (matchinput2 == null)
        {
            num5 = 0;
        }
        else
        {
            num5 = matchinput2.GetHashCode();
        }
        num = (num4 + (num5 + ((num << 6) + (num >> 2))));
        return num;
    }

    internal static bool IntakeRulesEqualsOuter(HostIntake.IntakeRules @this, HostIntake.IntakeRules _obj, IEqualityComparer comp, Unit unitVar0)
    {
        if (@this.echoChars == _obj.echoChars)
        {
            if (@this.quickFixChars == _obj.quickFixChars)
            {
                FSharpList<string> x = @this.truncationOrder;
                FSharpList<string> y = _obj.truncationOrder;
                if (x.Equals((object)y, comp))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Regex>(comp, @this.sheetPlaceholder, _obj.sheetPlaceholder))
                    {
                        FSharpList<decimal> x2 = @this.timeGrid;
                        FSharpList<decimal> y2 = _obj.timeGrid;
                        if (x2.Equals((object)y2, comp))
                        {
                            if (@this.makespanBase == _obj.makespanBase)
                            {
                                if (@this.makespanPerTransferEdge == _obj.makespanPerTransferEdge)
                                {
                                    return @this.makespanPerZeroMsWork == _obj.makespanPerZeroMsWork;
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

    internal static bool IntakeRulesEqualsMiddle(HostIntake.IntakeRules @this, HostIntake.IntakeRules _obj, IEqualityComparer comp, Unit unitVar0)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, @this.kindSyntaxKeys, _obj.kindSyntaxKeys))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, FSharpList<FSharpList<string>>>>(comp, @this.kindRequiredRoles, _obj.kindRequiredRoles))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.severity, _obj.severity))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, FSharpMap<string, string>>>(comp, @this.severityOverrides, _obj.severityOverrides))
                    {
                        FSharpList<Tuple<string, string>> x = @this.partialSheetSeverity;
                        FSharpList<Tuple<string, string>> y = _obj.partialSheetSeverity;
                        if (x.Equals((object)y, comp))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, HostIntake.CapSet>>(comp, @this.caps2, _obj.caps2))
                            {
                                if (@this.sheetBytes == _obj.sheetBytes)
                                {
                                    if (@this.sheetRows == _obj.sheetRows)
                                    {
                                        return HostIntake.IntakeRulesEqualsOuter(@this, _obj, comp, null);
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

    internal static bool IntakeRulesEqualsInner(HostIntake.IntakeRules @this, HostIntake.IntakeRules _obj, IEqualityComparer comp, Unit unitVar0)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Regex>(comp, @this.realTime, _obj.realTime))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<char>>(comp, @this.foldRemove, _obj.foldRemove))
            {
                FSharpList<string> x = @this.ruleIds;
                FSharpList<string> y = _obj.ruleIds;
                if (x.Equals((object)y, comp))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.ruleTexts, _obj.ruleTexts))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.ruleDefaults, _obj.ruleDefaults))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, @this.kindTables, _obj.kindTables))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.kindCards, _obj.kindCards))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, @this.kindRules, _obj.kindRules))
                                    {
                                        return HostIntake.IntakeRulesEqualsMiddle(@this, _obj, comp, null);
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

    internal static bool IntakeRulesEqualsCore(HostIntake.IntakeRules @this, HostIntake.IntakeRules _obj, IEqualityComparer comp, Unit unitVar0)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Regex>(comp, @this.wordPattern, _obj.wordPattern))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.wordRoles, _obj.wordRoles))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.stopWords, _obj.stopWords))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.coverRoles, _obj.coverRoles))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, decimal>>(comp, @this.timeUnits, _obj.timeUnits))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Regex>(comp, @this.timeText, _obj.timeText))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.commaLangs, _obj.commaLangs))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Regex>(comp, @this.distributive, _obj.distributive))
                                    {
                                        return HostIntake.IntakeRulesEqualsInner(@this, _obj, comp, null);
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
}
