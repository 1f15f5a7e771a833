/*
 * Builds JSON documents from an HMI session and reads typed fields out of incoming JSON objects.
 * The state snapshot gathers the operator session's requests, ledger and receipts, trims each
 * list, and records both the limits used and how many items were dropped. It then adds inputs,
 * variables and the final section from finalJson. The trace document sends the session's MILS
 * frames through FrameJsonConverter, ending with one full frame for the current scan. The strict
 * readers return the caller's fallback when a key is missing, and throw Unsupported with code
 * HMI-ETYPE when a key is present but its value has the wrong type or range.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using System.Runtime.Versioning;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.AasxBundle;
using Melronor.Export.CadTwinMedia;
using Melronor.Export.Electrical;
using Melronor.Export.HmiScada;
using Melronor.Export.PlcVendors;
using Melronor.Export.Registry;
using Melronor.Export.TimingSafetyDiag;
using Melronor.Ir;
using Melronor.Runtime;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Melronor.Aas;
using static Melronor.Host.HostMils;

namespace Melronor.Host
{
  public static partial class HostHmi
  {
    /// <summary>
    /// Walks the list with a loop rather than recursion, so long lists use no extra stack. A node
    /// with a null TailOrNull is the empty list, so an empty list returns false. Comparison uses
    /// string.Equals, which is ordinal and case-sensitive.
    /// </summary>
    internal static bool ListContainsValue<a>(string value, a e, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull != null)
        {
        }
        else
        {
          return false;
        }
        FSharpList<string> x = xs1;
        FSharpList<string> xs2 = x.TailOrNull;
        string projectValue = x.HeadOrDefault;
        if (string.Equals(value, projectValue))
        {
          return true;
        }
        else
        {
          string value_1 = value;
          a e1 = e;
          xs1 = xs2;
          e = e1;
          value = value_1;
        }
      }
    }

    public static JsonObject stateJson(HmiSession hmi)
    {
      // The limiter is a generic F# type function, so it is specialized to OperatorRequest and
      // then curried: first the count, then the list.
      FSharpTypeFunc limitRecent = ListLimitSpecializer.Instance;
      FSharpList<OperatorRequest> requests = hmi.operatorSession.Requests;
      int takeNewest = 128;
      FSharpList<OperatorRequest> recentRequests = ((FSharpFunc<int, FSharpFunc<FSharpList<OperatorRequest>, FSharpList<OperatorRequest>>>)limitRecent.Specialize<OperatorRequest>()).Invoke(takeNewest).Invoke(requests);
      FSharpList<string> recentIds = ListModule.Map<OperatorRequest, string>(RequestIdSelector.Instance, recentRequests);
      // The IDs of the limited requests go into a set, and every request in the full list is then
      // tested against it by ActiveRequestPredicate. The kept list therefore keeps the order of
      // the full list rather than the order the limiter returns.
      FSharpSet<string> activeIds = new FSharpSet<string>(recentIds);
      FSharpList<OperatorRequest> requestsKept = ListModule.Filter<OperatorRequest>(new ActiveRequestPredicate(activeIds), requests);
      FSharpList<OperatorLedgerEntry> ledger = hmi.operatorSession.Ledger;
      FSharpList<OperatorReceipt> receipts = hmi.operatorSession.Receipts;
      // The numbers 256 and 128 here, and 128 for requests above, must match the values published
      // under journal_limits below, or the snapshot will report limits it did not apply.
      FSharpList<OperatorLedgerEntry> ledgerKept = ikt<OperatorLedgerEntry>(256, ledger);
      FSharpList<OperatorReceipt> receiptsKept = ikt<OperatorReceipt>(128, receipts);

      FSharpList<JsonNode> requestNodes = ListModule.Map<OperatorRequest, JsonNode>(new RequestJsonMapper(hmi), requestsKept);
      FSharpList<JsonNode> ledgerNodes = ListModule.Map<OperatorLedgerEntry, JsonNode>(LedgerEntryJsonMapper.Instance, ledgerKept);
      FSharpList<JsonNode> receiptNodes = ListModule.Map<OperatorReceipt, JsonNode>(ReceiptJsonMapper.Instance, receiptsKept);

      // retained_events and retained_frames are written as constants only; this method applies
      // neither limit.
      JsonObject journalLimits = ToJsonObject(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[]
      {
        new Tuple<string, JsonNode>("requests_recent", JsonValue.Create(128)),
        new Tuple<string, JsonNode>("requests_active_preserved", JsonValue.Create(true)),
        new Tuple<string, JsonNode>("ledger", JsonValue.Create(256)),
        new Tuple<string, JsonNode>("receipts", JsonValue.Create(128)),
        new Tuple<string, JsonNode>("retained_events", JsonValue.Create(4096)),
        new Tuple<string, JsonNode>("retained_frames", JsonValue.Create(2048))
      }));
      // Each count is the original length minus the kept length. For example, 300 ledger entries
      // with 256 kept gives 44.
      JsonObject journalTruncated = ToJsonObject(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[]
      {
        new Tuple<string, JsonNode>("requests", JsonValue.Create(requests.Length - requestsKept.Length)),
        new Tuple<string, JsonNode>("ledger", JsonValue.Create(ledger.Length - ledgerKept.Length)),
        new Tuple<string, JsonNode>("receipts", JsonValue.Create(receipts.Length - receiptsKept.Length))
      }));

      return ToJsonObject(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[]
      {
        new Tuple<string, JsonNode>("schema", JsonValue.Create("melronor-hmi-run/1")),
        new Tuple<string, JsonNode>("execution", JsonValue.Create("MILS_SESSION")),
        new Tuple<string, JsonNode>("evidence", JsonValue.Create("MILS")),
        new Tuple<string, JsonNode>("engine", JsonValue.Create("Runtime.SCAN-1/MILS-v2")),
        new Tuple<string, JsonNode>("physicalExecution", JsonValue.Create("NOT_RUN")),
        new Tuple<string, JsonNode>("scanPeriodMs", JsonValue.Create(10)),
        new Tuple<string, JsonNode>("status", JsonValue.Create("OK")),
        new Tuple<string, JsonNode>("sourceHash", JsonValue.Create(hmi.analysisResult.sourceHash)),
        new Tuple<string, JsonNode>("controller", JsonValue.Create(hmi.plan.Controller)),
        new Tuple<string, JsonNode>("requests", new JsonArray(ListModule.ToArray<JsonNode>(requestNodes))),
        new Tuple<string, JsonNode>("ledger", new JsonArray(ListModule.ToArray<JsonNode>(ledgerNodes))),
        new Tuple<string, JsonNode>("receipts", new JsonArray(ListModule.ToArray<JsonNode>(receiptNodes))),
        new Tuple<string, JsonNode>("journal_limits", journalLimits),
        new Tuple<string, JsonNode>("journal_truncated", journalTruncated),
        new Tuple<string, JsonNode>("inputs", ToJsonObject(ListModule.Map<Tuple<string, ScalarValue>, Tuple<string, JsonNode>>(InputJsonMapper.Instance, hmi.operatorSession.Inputs))),
        new Tuple<string, JsonNode>("variables", ToJsonObject(ListModule.Map<Tuple<string, ScalarValue>, Tuple<string, JsonNode>>(ScalarEntryJsonMapperAlt.Instance, hmi.operatorSession.Variables))),
        new Tuple<string, JsonNode>("final", finalJson(hmi))
      }));
    }

    /// <summary>
    /// Builds the trace document for one run. runId is copied as given into the output.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
    public static JsonObject sessionTraceJson(HmiSession hmi, string runId)
    {
      FSharpList<MilsFrame> framesRaw = hmi.operatorSession.Mils.Frames;
      int scans = hmi.operatorSession.Mils.Scans;
      FSharpOption<MilsFrame> lastFrame = ListModule.TryLast<MilsFrame>(framesRaw);
      // Fired edge indices are taken from the last recorded frame only when that frame belongs to
      // the current scan count. For example, with Scans = 5, a last frame with Scan 5 supplies its
      // indices, while a last frame with Scan 4 (or no frames at all) gives an empty list.
      FSharpList<int> fired = (lastFrame != null && lastFrame.Value.Scan == scans) ? lastFrame.Value.FiredEdgeIndices : FSharpList<int>.Empty;
      // BeforeScanFilter keeps frames from the raw list, and exactly one FullFrame built from the
      // fired indices is appended. The array therefore always ends with a full frame, even when no
      // frames were recorded, although frameFormat is declared as delta.
      FSharpList<MilsFrame> frames = Operators.op_Append<MilsFrame>(ListModule.Filter<MilsFrame>(new BeforeScanFilter(scans), framesRaw), FSharpList<MilsFrame>.Cons(hmi.operatorSession.Mils.FullFrame(fired), FSharpList<MilsFrame>.Empty));
      FSharpList<JsonNode> frameNodes = ListModule.Map<MilsFrame, JsonNode>(new FrameJsonConverter(hmi), frames);
      return ToJsonObject(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[]
      {
        new Tuple<string, JsonNode>("schema", JsonValue.Create("melronor-mils/1")),
        new Tuple<string, JsonNode>("executionConfig", JsonValue.Create("MILS")),
        new Tuple<string, JsonNode>("frameFormat", JsonValue.Create("delta")),
        new Tuple<string, JsonNode>("engine", JsonValue.Create("Runtime.SCAN-1/MILS-v2")),
        new Tuple<string, JsonNode>("physicalExecution", JsonValue.Create("NOT_RUN")),
        new Tuple<string, JsonNode>("runId", JsonValue.Create(runId)),
        new Tuple<string, JsonNode>("sourceHash", JsonValue.Create(hmi.analysisResult.sourceHash)),
        new Tuple<string, JsonNode>("status", JsonValue.Create("completed")),
        new Tuple<string, JsonNode>("scanPeriodMs", JsonValue.Create(10)),
        new Tuple<string, JsonNode>("frames", new JsonArray(ListModule.ToArray<JsonNode>(frameNodes)))
      }));
    }

    /// <summary>
    /// Same loop and ordinal match as ListContainsValue: false on the empty list, true on the first
    /// equal element.
    /// </summary>
    internal static bool ListContainsValueGeneric<a>(string value, a e, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull != null)
        {
        }
        else
        {
          return false;
        }
        FSharpList<string> x = xs1;
        FSharpList<string> xs2 = x.TailOrNull;
        string projectValue = x.HeadOrDefault;
        if (string.Equals(value, projectValue))
        {
          return true;
        }
        else
        {
          string value_1 = value;
          a e1 = e;
          xs1 = xs2;
          e = e1;
          value = value_1;
        }
      }
    }

    /// <summary>
    /// The else branch covers two cases. A missing key returns the fallback. A key that is present
    /// but holds JSON null or an object or array throws, because TryGetPropertyValue succeeds while
    /// the as-cast to JsonValue gives null.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    internal static string strictText(JsonObject value, string key, string fallback)
    {
      JsonNode valueNode;
      JsonValue item;
      JsonValue projectValue;
      string projectValue_1;
      if (value.TryGetPropertyValue(key, out valueNode) && (item = valueNode as JsonValue) != null)
      {
        projectValue = item;
        // A string longer than 2048 characters, counted in UTF-16 code units, is rejected with the
        // same "must be a string" message as a non-string value, such as a number.
        if (projectValue.TryGetValue<string>(out projectValue_1) && projectValue_1.Length <= 2048)
        {
          return projectValue_1;
        }
        else
        {
          string value_1 = key + " must be a string.";
          throw new HostHmi.Unsupported("HMI-ETYPE", value_1);
        }
      }
      else
      {
        if (!value.TryGetPropertyValue(key, out valueNode))
        {
          return fallback;
        }
        else
        {
          key = key + " must be a string.";
          throw new HostHmi.Unsupported("HMI-ETYPE", key);
        }
      }
    }

    /// <summary>
    /// Only a value actually present is checked against the range; the fallback is returned
    /// unchecked. Both bounds are inclusive.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1, 1, 1 })]
    internal static int strictInt(JsonObject value, string key, int fallback, int minimum, int maximum)
    {
      JsonNode valueNode;
      JsonValue item;
      JsonValue projectValue;
      int projectValue_1;
      if (value.TryGetPropertyValue(key, out valueNode) && (item = valueNode as JsonValue) != null)
      {
        projectValue = item;
        // TryGetValue<int> fails for fractional numbers, for values outside Int32, and for
        // strings, so all of these reach the range error message.
        if (projectValue.TryGetValue<int>(out projectValue_1) && projectValue_1 >= minimum && projectValue_1 <= maximum)
        {
          return projectValue_1;
        }
        else
        {
          FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%s must be an integer from %d to %d."));
          // The message names the key and the bounds. For example, key "n" with minimum 1 and
          // maximum 100 gives "n must be an integer from 1 to 100.".
          string value_1 = FSharpFunc<string, int>.InvokeFast<int, string>(format, key, minimum, maximum);
          throw new HostHmi.Unsupported("HMI-ETYPE", value_1);
        }
      }
      else
      {
        if (!value.TryGetPropertyValue(key, out valueNode))
        {
          return fallback;
        }
        else
        {
          // Reached when the key exists but is null, an object or an array. The message leaves out
          // the range because no number was read.
          key = key + " must be an integer.";
          throw new HostHmi.Unsupported("HMI-ETYPE", key);
        }
      }
    }

    /// <summary>
    /// Follows the same pattern as strictText and strictInt: a missing key returns the fallback,
    /// and a key that is present but null or not a boolean throws HMI-ETYPE.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    internal static bool strictBool(JsonObject value, string key, bool fallback)
    {
      JsonNode valueNode;
      JsonValue item;
      JsonValue projectValue;
      bool projectValue_1;
      if (value.TryGetPropertyValue(key, out valueNode) && (item = valueNode as JsonValue) != null)
      {
        projectValue = item;
        // Any JsonValue that cannot be read as a bool, such as a number, fails here and is
        // reported with the same message as a non-value node.
        if (projectValue.TryGetValue<bool>(out projectValue_1))
        {
          return projectValue_1;
        }
        else
        {
          string value_1 = key + " must be boolean.";
          throw new HostHmi.Unsupported("HMI-ETYPE", value_1);
        }
      }
      else
      {
        if (!value.TryGetPropertyValue(key, out valueNode))
        {
          return fallback;
        }
        else
        {
          key = key + " must be boolean.";
          throw new HostHmi.Unsupported("HMI-ETYPE", key);
        }
      }
    }
  }
}
