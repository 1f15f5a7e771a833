/*
 * Checks JSON option objects, reading typed values from them, and supports a closed-loop SILS scan
 * run over a prepared MILS session. Required-value readers throw InvalidOperationException with
 * text of the form "code: message", while the try-readers fall back to a default or None.
 * runSilsClosedLoop picks a system id, prepares the session with prepareSession, and passes the
 * prepared result, topology, fault callbacks and tracker to jya. During scanning, RecordProbeBlock
 * uses isArithmeticBlockedMessage to decide whether a guard error aborts the run by throwing or is
 * stored as the run's first block together with its scan number. The remaining helpers resolve
 * work ids, flow keys and a timing score from the IR work records.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Runtime;
using static Melronor.Runtime.MilsEngine;
using static Melronor.Runtime.ProductionManagement;
using static Melronor.Host.HostMils;

namespace Melronor.Host
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class HostProductionSils
    {
        /// <summary>
        /// Never returns: the generic return type lets a call sit where any value is expected. For
        /// example, failCode&lt;int&gt;("E1", "bad") throws with the text "E1: bad".
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static T failCode<T>(string code, string msg)
        {
            string text = code + ": " + msg;
            throw new InvalidOperationException(text);
        }

        /// <summary>
        /// Null or any non-object node throws "code: label must be a JSON object". An object is
        /// handed to jxp with the required and optional key lists and a null last argument, and
        /// jxp's result is returned as is.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        internal static JsonObject asClosedObj(string code, string label, JsonNode node, FSharpList<string> requiredKeys, FSharpList<string> optionalKeys)
        {
            JsonObject jsonObject = node as JsonObject;
            if (jsonObject != null)
            {
                int num;
                if (jsonObject == null)
                {
                    num = 0;
                }
                else
                {
                    num = 1;
                }
                if (num != 0)
                {
                    JsonObject json_obj = jsonObject;
                    return jxp(code, label, requiredKeys, optionalKeys, json_obj, null);
                }
            }
            string text = label + " must be a JSON object";
            string text2 = code + ": " + text;
            throw new InvalidOperationException(text2);
        }

        /// <summary>
        /// Returns the value only when the key is present, the value is a non-null JSON string, it
        /// is not blank and it is at most 4096 characters long. The value is returned untrimmed,
        /// unlike tryStr.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        internal static string reqStr(string code, string label, JsonObject o, string key)
        {
            JsonNode jsonNode = null;
            JsonNode jsonNode2;
            if (o.TryGetPropertyValue(key, out jsonNode))
            {
                jsonNode2 = jsonNode;
                int num;
                if ((object)jsonNode2 == null)
                {
                    num = 1;
                }
                else
                {
                    num = 0;
                }
                if (num == 0 && jsonNode.GetValueKind() == JsonValueKind.String)
                {
                    string value = jsonNode.GetValue<string>();
                    // The bound is inclusive: 4096 characters pass and 4097 fail. A blank or
                    // over-long string gets the message with the length hint.
                    if (!string.IsNullOrWhiteSpace(value) && value.Length <= 4096)
                    {
                        return value;
                    }
                    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s must be a non-empty string (<= 4096 chars)"));
                    string text2 = FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFunc(format), label, key);
                    string text3 = code + ": " + text2;
                    throw new InvalidOperationException(text3);
                }
            }
            // This message covers a missing key, a JSON null, and any value that is not a string,
            // such as a number or an object.
            FSharpFunc<string, FSharpFunc<string, string>> format2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s must be a non-empty string"));
            string text = FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFuncThree(format2), label, key);
            string text4 = code + ": " + text;
            throw new InvalidOperationException(text4);
        }

        /// <summary>
        /// Bounds are inclusive on both ends. For example, minItems 1 and maxItems 3 with four
        /// items throws "label.key array count (4) out of range [1..3]". A missing key reports "is
        /// required", while a present non-array value, including JSON null, reports "must be a JSON
        /// array".
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
        internal static JsonArray reqArrayBounds(string code, string label, JsonObject o, string key, int minItems, int maxItems)
        {
            JsonNode item;
            string msg;
            FSharpFunc<string, FSharpFunc<string, string>> format;
            string msg2;
            if (o.TryGetPropertyValue(key, out item))
            {
                JsonNode jsonNode = item;
                JsonArray jsonArray = jsonNode as JsonArray;
                if (jsonArray != null)
                {
                    JsonArray obj;
                    int num;
                    if (jsonArray == null)
                    {
                        obj = null;
                        num = 0;
                    }
                    else
                    {
                        obj = jsonArray;
                        num = 1;
                    }
                    if (num != 0)
                    {
                        JsonArray obj2 = obj;
                        if (obj2.Count < minItems || obj2.Count > maxItems)
                        {
                            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> format2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<string, string, int, int, int>>("%s.%s array count (%d) out of range [%d..%d]"));
                            msg = FSharpFunc<string, string>.InvokeFast<int, int, int, string>(new StringPairCurryAdapter(format2), label, key, obj2.Count, minItems, maxItems);
                            string text3 = code + ": " + msg;
                            throw new InvalidOperationException(text3);
                        }
                        return obj2;
                    }
                }
                format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s must be a JSON array"));
                msg = FSharpFunc<string, string>.InvokeFast<string>(new StringPairFuncAdapter(format), label, key);
                string text5 = code + ": " + msg;
                throw new InvalidOperationException(text5);
            }
            format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s is required"));
            msg2 = FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFuncFour(format), label, key);
            string text4 = code + ": " + msg2;
            throw new InvalidOperationException(text4);
        }

        /// <summary>
        /// Returns None for a null object, a missing key, JSON null, a blank string, or a value
        /// that GetValue&lt;string&gt; rejects, because that exception is caught. Any other string
        /// comes back trimmed.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpOption<string> tryStr(JsonObject o, string k)
        {
            if (o == null || !o.ContainsKey(k) || o[k] == null)
            {
                return null;
            }
            try
            {
                string value = o[k].GetValue<string>();
                if (string.IsNullOrWhiteSpace(value))
                {
                    return null;
                }
                return FSharpOption<string>.Some(value.Trim());
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A missing key or JSON null gives the fallback; otherwise the value is read as an int
        /// directly.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static int TryGetInt(JsonObject o, string k, int fallback)
        {
            if (o == null || !o.ContainsKey(k) || o[k] == null)
            {
                return fallback;
            }
            try
            {
                return o[k].GetValue<int>();
            }
            catch (Exception)
            {
                // When the direct read fails, the JSON text is parsed with its quotes stripped and
                // invariant culture. So the string "42" yields 42, while 3.5 or a number beyond
                // the int range yields the fallback.
                try
                {
                    if (int.TryParse(o[k].ToJsonString().Trim('"'), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result2))
                    {
                        return result2;
                    }
                    return fallback;
                }
                catch (Exception)
                {
                    return fallback;
                }
            }
        }

        /// <summary>
        /// A missing key or JSON null gives the fallback. Any other kind, including the string
        /// "true" or a number, throws ArgumentException naming the key rather than falling back.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static bool tryBool(JsonObject o, string k, bool fallback)
        {
            if (o == null || !o.ContainsKey(k) || o[k] == null)
            {
                return fallback;
            }
            switch (o[k].GetValueKind())
            {
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    throw new ArgumentException(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s must be a boolean.")).Invoke(k));
            }
        }

        /// <summary>
        /// Scores how close the elapsed time came to the expected duration, only for phase "Finish"
        /// with positive duration and elapsed time; otherwise it returns None. The tolerance is the
        /// window minus the duration, at least 1, and the score is exp(-|elapsed - duration| /
        /// tolerance) rounded to six places. For example, duration 500 and watchdog 0 give window
        /// 1300 and tolerance 800, so elapsed 900 scores exp(-0.5) = 0.606531.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static FSharpOption<double> computeSoftOmega(IrWork w, string ph, int elMs)
        {
            if (string.Equals(ph, "Finish") && w.DurationMs > 0 && elMs > 0)
            {
                double num = (double)w.DurationMs;
                double val;
                int num3;
                // A resolved watchdog is used as the window only when it exceeds the duration;
                // otherwise the window is derived from the duration.
                if (w.ResolvedWatchdogMs > w.DurationMs)
                {
                    num3 = w.ResolvedWatchdogMs;
                }
                else
                {
                    // For example, duration 200 gives 700, which is raised to the 1000 minimum,
                    // while duration 500 gives 1300.
                    int num2 = (2 * w.DurationMs) + 300;
                    if (num2 < 1000)
                    {
                        num3 = 1000;
                    }
                    else
                    {
                        num3 = num2;
                    }
                }
                val = num3;
                double val2 = Math.Max(1.0, val - num);
                return FSharpOption<double>.Some(Math.Round(Math.Exp((0.0 - Math.Abs((double)elMs - num)) / val2), 6));
            }
            return null;
        }

        /// <summary>
        /// A blank message returns false. The message returns true when it starts with the
        /// arithmetic fault code or contains the divide-by-zero marker.
        /// </summary>
        internal static bool isArithmeticBlockedMessage(string msg)
        {
            if (string.IsNullOrWhiteSpace(msg))
            {
                return false;
            }
            if (msg.StartsWith("DS2-R505_ARITHMETIC_FAULT", StringComparison.Ordinal) || msg.Contains("TYPED_INPUT_DIVIDE_BY_ZERO", StringComparison.Ordinal))
            {
                return true;
            }
            // A range marker counts only when "overflow" appears in any letter case.
            // "TYPED_INPUT_RANGE: value overflow" is true, but "TYPED_INPUT_RANGE: below min" is
            // false.
            if (msg.Contains("TYPED_INPUT_RANGE", StringComparison.Ordinal))
            {
                return msg.IndexOf("overflow", StringComparison.OrdinalIgnoreCase) >= 0;
            }
            return false;
        }

        /// <summary>
        /// Looks up the authoring id in the preparation's map first. Only on a miss does it scan
        /// ir.Works in list order with WorkIdMatcher and return the Id of the first match, or None
        /// if nothing matches.
        /// </summary>
        internal static FSharpOption<string> ResolveAuthWorkId(MilsSessionPreparation prep, ControlProjectIr ir, string authId)
        {
            FSharpOption<string> result;
            FSharpOption<IrWork> val = MapModule.TryFind(authId, prep.WorksByAuthoringId);
            FSharpOption<string> fSharpOption;
            if (val != null)
            {
                FSharpOption<IrWork> fSharpOption2 = val;
                IrWork value = fSharpOption2.Value;
                fSharpOption = FSharpOption<string>.Some(value.Id);
            }
            else
            {
                fSharpOption = null;
            }
            result = fSharpOption;
            if (result == null)
            {
                val = ListModule.TryFind(new WorkIdMatcher(authId), ir.Works);
                if (val != null)
                {
                    FSharpOption<IrWork> fSharpOption3 = val;
                    IrWork value2 = fSharpOption3.Value;
                    return FSharpOption<string>.Some(value2.Id);
                }
                return null;
            }
            return result;
        }

        /// <summary>
        /// Blank targets return None without scanning. Otherwise the trimmed target is matched
        /// against ir.Works in list order, and the first match's Id is returned.
        /// </summary>
        internal static FSharpOption<string> ResolveTargetWorkId(ControlProjectIr ir, string target)
        {
            if (string.IsNullOrWhiteSpace(target))
            {
                return null;
            }
            string t = target.Trim();
            FSharpOption<IrWork> val = ListModule.TryFind(new WorkTargetMatcher(t), ir.Works);
            if (val == null)
            {
                return null;
            }
            FSharpOption<IrWork> fSharpOption = val;
            IrWork value = fSharpOption.Value;
            return FSharpOption<string>.Some(value.Id);
        }

        /// <summary>
        /// Walks the F# list until the empty node, whose tail is null, comparing each head with
        /// static string.Equals, which is ordinal. It returns true at the first equal element and
        /// false for an empty list.
        /// </summary>
        internal static bool ContainsValue<T>(string value, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                FSharpList<string> fSharpList = xs1;
                FSharpList<string> tailOrNull = fSharpList.TailOrNull;
                string headOrDefault = fSharpList.HeadOrDefault;
                if (string.Equals(value, headOrDefault))
                {
                    return true;
                }
                string value2 = value;
                T val = e;
                xs1 = tailOrNull;
                e = val;
                value = value2;
            }
            return false;
        }

        /// <summary>
        /// Same walk as ContainsValue: ordinal equality against each head, stopping at the first
        /// match.
        /// </summary>
        internal static bool ContainsWorkId<T>(string cmdWorkId, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                FSharpList<string> fSharpList = xs1;
                FSharpList<string> tailOrNull = fSharpList.TailOrNull;
                string headOrDefault = fSharpList.HeadOrDefault;
                if (string.Equals(cmdWorkId, headOrDefault))
                {
                    return true;
                }
                string value = cmdWorkId;
                T val = e;
                xs1 = tailOrNull;
                e = val;
                cmdWorkId = value;
            }
            return false;
        }

        /// <summary>
        /// Evaluates the work's guard once against the probe input, passing true as the third
        /// argument to TryGuard. An Ok result (Tag 0) returns the guard's boolean unchanged.
        /// </summary>
        internal static bool RecordProbeBlock(MilsSession mils, bool hasFutureSched, MilsScanInput probeInput, FSharpRef<int> s, FSharpRef<bool> keepRunning, FSharpRef<FSharpOption<Tuple<int, string>>> blockedSessionOpt, IrWork w, FSharpOption<string> exprOpt)
        {
            FSharpResult<bool, string> fSharpResult = mils.TryGuard(probeInput, w, true, exprOpt);
            if (fSharpResult.Tag != 1)
            {
                return fSharpResult.ResultValue;
            }
            string errorValue = fSharpResult.ErrorValue;
            // Arithmetic errors are thrown so they end the whole run instead of being recorded as
            // a block.
            if (isArithmeticBlockedMessage(errorValue))
            {
                throw new InvalidOperationException(errorValue);
            }
            // Only the first non-arithmetic error is kept, with the scan counter read from s at
            // that moment; later errors leave it unchanged.
            if (blockedSessionOpt.contents == null)
            {
                blockedSessionOpt.contents = FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(s.contents, errorValue));
            }
            // With no future scheduled work, a blocked guard stops the loop by clearing
            // keepRunning. Otherwise scanning continues and this call still returns false.
            if (!hasFutureSched)
            {
                keepRunning.contents = false;
            }
            return false;
        }

        /// <summary>
        /// Builds "SystemName.FlowName" from the work's record. For example, a work in system Line1
        /// and flow Press gives "Line1.Press", and an id not found in WorksById gives
        /// "System.MainFlow".
        /// </summary>
        internal static string GetFlowKey(IrProductionTopology silsTopo, string wid)
        {
            FSharpOption<IrWork> val = MapModule.TryFind(wid, silsTopo.WorksById);
            if (val == null)
            {
                return "System.MainFlow";
            }
            FSharpOption<IrWork> fSharpOption = val;
            IrWork value = fSharpOption.Value;
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
            return FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFuncTwo(format), value.SystemName, value.FlowName);
        }

        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 })]
        internal static FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<Tuple<int, string>>>, string> runSilsClosedLoop(string source, IrProductionTopology topo, JsonObject opts, int scanPeriodMs, FSharpOption<int> explicitMaxScansOpt, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<ProductionScanFrame, ProductionScanFrame>>> applyFaults, FSharpFunc<int, bool> isHardFaultAtScan, int maxFaultScan, Tracker tracker, FSharpOption<TimelineSnapRecorder> snapRecorderOpt)
        {
            // A missing, non-string or blank systemId selects the source's first active system,
            // as a MILS run from source does.
            FSharpOption<string> fSharpOption = tryStr(opts, "systemId");
            string text;
            if (fSharpOption != null)
            {
                FSharpOption<string> fSharpOption2 = fSharpOption;
                text = fSharpOption2.Value;
            }
            else
            {
                // Array.Find returns null when no system has kind "active", which leaves systemId
                // empty for prepareSession. A null source is analyzed as an empty string.
                Melronor.Core.AuthoringSystem active = Array.Find(Melronor.Core.AuthoringEngine.analyze(source ?? "").systems, s => string.Equals(s.kind, "active"));
                text = active == null ? "" : active.id;
            }
            string systemId = text;
            FSharpResult<MilsSessionPreparation, Tuple<string, string>> fSharpResult = prepareSession(source, systemId, scanPeriodMs);
            // Tag 0 is Ok; any other tag means prepareSession returned an error pair whose second
            // item is the message text.
            if (fSharpResult.Tag != 0)
            {
                // Token-assignment errors are thrown rather than returned as Error, so callers
                // that only inspect the Result never see them. Every other preparation error
                // becomes an Error carrying just the message.
                if (fSharpResult.ErrorValue.Item2.Contains("TOKEN_ASSIGNMENT_EXECUTION_UNSUPPORTED", StringComparison.Ordinal))
                {
                    string item = fSharpResult.ErrorValue.Item2;
                    throw new InvalidOperationException(item);
                }
                return FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<Tuple<int, string>>>, string>.NewError(fSharpResult.ErrorValue.Item2);
            }
            // The successful preparation result is passed on whole, with a null last argument, and
            // jya's result is returned unchanged.
            return jya(topo, opts, scanPeriodMs, explicitMaxScansOpt, applyFaults, isHardFaultAtScan, maxFaultScan, tracker, snapRecorderOpt, fSharpResult, null);
        }
    }
}
