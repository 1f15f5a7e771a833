using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Melronor.Host;

public static partial class HostMils
{
    internal const string executionPolicy = "SYS_INV_1_TYPED_SYSTEM_RESOURCE_DECLARED_REARM_1";

    internal const string callDependencyPolicy = "CANONICAL_IR_CALL_PREDECESSORS_1";

    internal static JsonNode ToJsonString(string text)
    {
        return JsonValue.Create(text);
    }

    internal static JsonNode ToJsonNumber(int value)
    {
        return JsonValue.Create(value);
    }

    internal static JsonObject ToJsonObject(FSharpList<Tuple<string, JsonNode>> items)
    {
        JsonObject result = new JsonObject();
        foreach (Tuple<string, JsonNode> item in items)
        {
            result[item.Item1] = item.Item2;
        }
        return result;
    }

    internal static JsonArray array<TNode>(FSharpList<TNode> items) where TNode : JsonNode
    {
        return new JsonArray(ListModule.ToArray<JsonNode>(ListModule.Map<TNode, JsonNode>(JsonNodeUpcaster<TNode>.Instance, items)));
    }

    internal static string readId(JsonObject options, string key)
    {
        if (!options.TryGetPropertyValue(key, out JsonNode node))
        {
            return "";
        }
        if (node is JsonValue value)
        {
            if (value.TryGetValue<string>(out string text) && !string.IsNullOrWhiteSpace(text) && text.Length <= 2048)
            {
                return text;
            }
            throw new Unsupported("MILS-EOPTION", key + " must be a non-empty identifier of at most 2048 characters.");
        }
        throw new Unsupported("MILS-EOPTION", key + " must be a string identifier.");
    }

    internal static int readNumber(JsonObject options, string key, int fallback, int maximum)
    {
        if (!options.TryGetPropertyValue(key, out JsonNode node))
        {
            return fallback;
        }
        if (node is JsonValue value)
        {
            if (value.TryGetValue<int>(out int number) && number >= 1 && number <= maximum)
            {
                return number;
            }
            FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s must be an integer from 1 to %d."));
            string message = FSharpFunc<string, int>.InvokeFast<string>(new FeedFormatInvoker(format), key, maximum);
            throw new Unsupported("MILS-EOPTION", message);
        }
        throw new Unsupported("MILS-EOPTION", key + " must be an integer.");
    }

    internal static int CompareSessionPreparation(MilsSessionPreparation self, MilsSessionPreparation other, Unit unitVar)
    {
        int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, self.DisplayedIdMap, other.DisplayedIdMap);
        if (result != 0)
        {
            return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<string>>>(LanguagePrimitives.GenericComparer, self.EdgesByIndexMap, other.EdgesByIndexMap);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(self.SystemIdValue, other.SystemIdValue);
        if (result != 0)
        {
            return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, self.ActiveScopeSet, other.ActiveScopeSet);
        if (result != 0)
        {
            return result;
        }
        return self.EntryWorkIdList.CompareTo(other.EntryWorkIdList, LanguagePrimitives.GenericComparer);
    }

    internal static int CompareSessionPreparationWith(IComparer comp, MilsSessionPreparation self, MilsSessionPreparation other, Unit unitVar)
    {
        int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, self.DisplayedIdMap, other.DisplayedIdMap);
        if (result != 0)
        {
            return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, FSharpList<string>>>(comp, self.EdgesByIndexMap, other.EdgesByIndexMap);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(self.SystemIdValue, other.SystemIdValue);
        if (result != 0)
        {
            return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, self.ActiveScopeSet, other.ActiveScopeSet);
        if (result != 0)
        {
            return result;
        }
        return self.EntryWorkIdList.CompareTo(other.EntryWorkIdList, comp);
    }

    internal static int HashSessionPreparationWith(IEqualityComparer comp, MilsSessionPreparation self, Unit unitVar)
    {
        int Mix(int current, int value) => -1640531527 + (value + ((current << 6) + (current >> 2)));

        int hash = 0;
        hash = Mix(hash, self.EntryWorkIdList.GetHashCode(comp));
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, self.ActiveScopeSet));
        hash = Mix(hash, self.SystemIdValue == null ? 0 : self.SystemIdValue.GetHashCode());
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<int, FSharpList<string>>>(comp, self.EdgesByIndexMap));
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, self.DisplayedIdMap));
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, Melronor.Ir.IrWork>>(comp, self.WorksByAuthoringId));
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, self.OwnDurationMap));
        hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, self.ObserveTargetMap));
        hash = Mix(hash, self.CallList.GetHashCode(comp));
        hash = Mix(hash, self.PeriodValue);
        hash = Mix(hash, self.ProjectIr.GetHashCode(comp));
        hash = Mix(hash, self.SdfSource.GetHashCode(comp));
        hash = Mix(hash, self.AnalysisResult.GetHashCode(comp));
        return hash;
    }

    internal static bool EqualsSessionPreparationWith(MilsSessionPreparation self, MilsSessionPreparation other, IEqualityComparer comp, Unit unitVar)
    {
        return self.PeriodValue == other.PeriodValue
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<Melronor.Runtime.MilsCall>>(comp, self.CallList, other.CallList)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, self.ObserveTargetMap, other.ObserveTargetMap)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, self.OwnDurationMap, other.OwnDurationMap)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, Melronor.Ir.IrWork>>(comp, self.WorksByAuthoringId, other.WorksByAuthoringId)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, self.DisplayedIdMap, other.DisplayedIdMap)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<int, FSharpList<string>>>(comp, self.EdgesByIndexMap, other.EdgesByIndexMap)
            && string.Equals(self.SystemIdValue, other.SystemIdValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, self.ActiveScopeSet, other.ActiveScopeSet)
            && self.EntryWorkIdList.Equals(other.EntryWorkIdList, comp);
    }

    internal static bool EqualsSessionPreparation(MilsSessionPreparation self, MilsSessionPreparation other, Unit unitVar)
    {
        return self.PeriodValue == other.PeriodValue
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Melronor.Runtime.MilsCall>>(self.CallList, other.CallList)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(self.ObserveTargetMap, other.ObserveTargetMap)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(self.OwnDurationMap, other.OwnDurationMap)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, Melronor.Ir.IrWork>>(self.WorksByAuthoringId, other.WorksByAuthoringId)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(self.DisplayedIdMap, other.DisplayedIdMap)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<int, FSharpList<string>>>(self.EdgesByIndexMap, other.EdgesByIndexMap)
            && string.Equals(self.SystemIdValue, other.SystemIdValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(self.ActiveScopeSet, other.ActiveScopeSet)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(self.EntryWorkIdList, other.EntryWorkIdList);
    }

    internal static System.Collections.Concurrent.ConcurrentDictionary<string, System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr>> compiledSourceCache
    {
        get { return global::Serialization.ProjectCaches.AuthoringResults; }
    }

    internal static System.Collections.Concurrent.ConcurrentQueue<string> compiledSourceOrder
    {
        get { return global::Serialization.ProjectCaches.KeyOrder; }
    }
    
    public static System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr> analyzeAndLowerCached(string source, int period)
    {
        Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<int, string>>("%d|%s"));
        string key = Microsoft.FSharp.Core.FSharpFunc<int, string>.InvokeFast<string>(new Melronor.Host.HostMils.ScanStringFormatClosure(format), period, System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(source))).ToLowerInvariant());
        System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr> cached;
        if (Melronor.Host.HostMils.compiledSourceCache.TryGetValue(key, out cached))
        {
            return cached;
        }
        else
        {
            Melronor.Core.AuthoringResult analysis = Melronor.Core.AuthoringEngine.analyze(source);
            Melronor.Core.AuthoringDiagnostic[] syntax = Microsoft.FSharp.Collections.ArrayModule.Filter<Melronor.Core.AuthoringDiagnostic>(Melronor.Host.HostMils.ErrorDiagnosticFilter.Instance, analysis.diagnostics);
            if (syntax.Length > 0)
            {
                return new System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr>(analysis, null, null);
            }
            else
            {
                Melronor.Core.SdfDocument sdf = Melronor.Core.CoreEngine.parseDs2ToSdf(source);
                Melronor.Ir.ControlProjectIr ir = Melronor.Ir.IrLowering.lowerSdfToIr(sdf, period);
                System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr> result = new System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr>(analysis, sdf, ir);
                if (Melronor.Host.HostMils.compiledSourceCache.TryAdd(key, result))
                {
                    Melronor.Host.HostMils.compiledSourceOrder.Enqueue(key);
                    while (Melronor.Host.HostMils.compiledSourceCache.Count > 32)
                    {
                        string evicted = null;
                        if (Melronor.Host.HostMils.compiledSourceOrder.TryDequeue(out evicted))
                        {
                            System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr> discard = null;
                            bool removed = Melronor.Host.HostMils.compiledSourceCache.TryRemove(evicted, out discard);
                        }
                    }
                }
                return result;
            }
        }
    }
    
    internal static System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr> analyzeAndLower(string source, int period)
    {
        if (System.Text.Encoding.UTF8.GetByteCount(source) > 2097152)
        {
            System.Exception matchValue = new Melronor.Host.HostMils.Unsupported("MILS-ELIMIT", "Source exceeds the two MiB MODEL execution budget.");
            throw matchValue;
        }
        else
        {
            System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr> compiled = Melronor.Host.HostMils.analyzeAndLowerCached(source, period);
            Melronor.Core.AuthoringResult analysis = compiled.Item1;
            Melronor.Core.SdfDocument sdf = compiled.Item2;
            Melronor.Ir.ControlProjectIr ir = compiled.Item3;
            Melronor.Core.AuthoringDiagnostic[] diagnostics = Microsoft.FSharp.Collections.ArrayModule.Filter<Melronor.Core.AuthoringDiagnostic>(Melronor.Host.HostMils.ErrorDiagnosticFilter.Instance, analysis.diagnostics);
            if (diagnostics.Length > 0)
            {
                System.Exception matchValue_1 = new Melronor.Host.HostMils.Unsupported("MILS-ESOURCE", "Resolve the complete DSL source diagnostics before MODEL execution.");
                throw matchValue_1;
            }
            else if (ir.Works.TailOrNull == null)
            {
                System.Exception matchValue_2 = new Melronor.Host.HostMils.Unsupported("MILS-EEMPTY", "There are no declared Works to execute.");
                throw matchValue_2;
            }
            else
            {
                bool tripleEquals;
                if (ir.Works.Length <= 2000)
                {
                    Melronor.Core.AuthoringWork[] array = analysis.works;
                    if (array == null)
                    {
                        throw new System.ArgumentNullException("array");
                    }
                    int num = 0;
                    int num2 = 0;
                    while (num2 < array.Length)
                    {
                        int totalCalls = num;
                        Melronor.Core.AuthoringWork properties = array[num2];
                        num = checked(totalCalls + properties.calls.Length);
                        num2++;
                    }
                    tripleEquals = !(num <= 4000);
                }
                else
                {
                    tripleEquals = true;
                }
                if (tripleEquals)
                {
                    System.Exception matchValue_3 = new Melronor.Host.HostMils.Unsupported("MILS-ELIMIT", "The MODEL Work/Call budget is exceeded.");
                    throw matchValue_3;
                }
                else
                {
                    return new System.Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr>(analysis, sdf, ir);
                }
            }
        }
    }
    
    internal static void requirePolicy(bool v2, Melronor.Core.AuthoringResult analysis, Melronor.Core.SdfDocument sdf, Melronor.Ir.ControlProjectIr ir)
    {
        if (!v2 && ir.Products.TailOrNull != null)
        {
            System.Exception matchValue = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Product data and token assignments are not supported by MODEL execution v1.");
            throw matchValue;
        }
        else if (ir.ZoneMutexes.TailOrNull != null)
        {
            System.Exception matchValue_1 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Zone capacity policies require a supported MODEL execution profile.");
            throw matchValue_1;
        }
        else
        {
            Microsoft.FSharp.Collections.FSharpList<Melronor.Core.SystemDecl> systems = sdf.Project.Systems;
            foreach (Melronor.Core.SystemDecl system in systems)
            {
                if (system.Dimensions.TailOrNull != null)
                {
                    System.Exception matchValue_3 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Array systems are not supported by MODEL execution v1.");
                    throw matchValue_3;
                }
                Microsoft.FSharp.Collections.FSharpList<Melronor.Core.WorkDecl> works = Microsoft.FSharp.Core.Operators.op_Append<Melronor.Core.WorkDecl>(system.Works, Microsoft.FSharp.Collections.ListModule.Collect<Melronor.Core.FlowDecl, Melronor.Core.WorkDecl>(Melronor.Host.HostMils.FlowWorksSelector2.Instance, system.Flows));
                foreach (Melronor.Core.WorkDecl work in works)
                {
                    if (work.Dimensions.TailOrNull != null)
                    {
                        System.Exception matchValue_5 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Arrays, product writes, physical I/O and dynamic device selection require a supported MODEL execution profile.");
                        throw matchValue_5;
                    }
                    if (work.RequiredCapability != null)
                    {
                        System.Exception matchValue_6 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Arrays, product writes, physical I/O and dynamic device selection require a supported MODEL execution profile.");
                        throw matchValue_6;
                    }
                    if (work.CandidatePool.TailOrNull != null)
                    {
                        System.Exception matchValue_7 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Arrays, product writes, physical I/O and dynamic device selection require a supported MODEL execution profile.");
                        throw matchValue_7;
                    }
                    if (work.TokenOps.TailOrNull != null)
                    {
                        System.Exception matchValue_8 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "TOKEN_ASSIGNMENT_EXECUTION_UNSUPPORTED: v2 product field writes are applied by melronor.verify.run closed execution only; this profile does not execute them.");
                        throw matchValue_8;
                    }
                    if (!v2 && work.IoSpecs.TailOrNull != null)
                    {
                        System.Exception matchValue_9 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Arrays, product writes, physical I/O and dynamic device selection require a supported MODEL execution profile.");
                        throw matchValue_9;
                    }
                    if (!v2 && (!work.Action.Equals(Melronor.Core.ActionPolicy.NewActionNormal(null), Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) || !work.Sensing.Equals(Melronor.Core.SensingPolicy.NewSensingNormal(null), Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)))
                    {
                        System.Exception matchValue_10 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Custom action/sensing policies are not supported by MODEL execution v1.");
                        throw matchValue_10;
                    }
                    if (!v2 && Microsoft.FSharp.Collections.ListModule.Exists<string>(Melronor.Host.HostMils.SpecKeywordMatcher2.Instance, work.CallSpecs))
                    {
                        System.Exception matchValue_11 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Physical Call I/O and action/sensing overrides are not supported by MODEL execution v1.");
                        throw matchValue_11;
                    }
                }
            }
            string[] array_1 = analysis.simulationUnsupported;
            if (array_1 == null)
            {
                throw new System.ArgumentNullException("array");
            }
            bool found = false;
            int num_1 = 0;
            while (!found && num_1 < array_1.Length)
            {
                found = array_1[num_1].Contains("투영이 불완전");
                num_1++;
            }
            if (found)
            {
                System.Exception matchValue_12 = new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "The compiler Call projection is incomplete; no partial execution was substituted.");
                throw matchValue_12;
            }
        }
    }
    
    internal static System.Tuple<Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork>, Microsoft.FSharp.Collections.FSharpMap<string, string>> bindWorks(Melronor.Core.AuthoringResult analysis, Melronor.Ir.ControlProjectIr ir)
    {
        Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> declaredOrder;
        Melronor.Core.AuthoringWork[] array = analysis.works;
        if (array == null)
        {
            throw new System.ArgumentNullException("array");
        }
        System.Tuple<string, Melronor.Ir.IrWork>[] array_1 = new System.Tuple<string, Melronor.Ir.IrWork>[array.Length];
        int num = 0;
        while (num < array_1.Length)
        {
            Melronor.Core.AuthoringWork work = array[num];
            Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrWork> candidates = Microsoft.FSharp.Collections.ListModule.Filter<Melronor.Ir.IrWork>(new Melronor.Host.HostMils.QualifiedWorkMatcher(analysis, work), ir.Works);
            if (candidates.IsEmpty || !candidates.TailOrNull.IsEmpty)
            {
                System.Exception unboundError = new Melronor.Host.HostMils.Unsupported("MILS-EIDENTITY", string.Concat("Work cannot be bound uniquely to the compiled IR: ", work.id));
                throw unboundError;
            }
            Melronor.Ir.IrWork irWork = candidates.HeadOrDefault;
            array_1[num] = new System.Tuple<string, Melronor.Ir.IrWork>(work.id, irWork);
            num++;
        }
        declaredOrder = Microsoft.FSharp.Collections.MapModule.OfArray<string, Melronor.Ir.IrWork>(array_1);
        return new System.Tuple<Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork>, Microsoft.FSharp.Collections.FSharpMap<string, string>>(declaredOrder, Microsoft.FSharp.Collections.MapModule.OfList<string, string>(Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<string, Melronor.Ir.IrWork>, System.Tuple<string, string>>(Melronor.Host.HostMils.WorkIdPairSwapper.Instance, Microsoft.FSharp.Collections.MapModule.ToList<string, Melronor.Ir.IrWork>(declaredOrder))));
    }
}
