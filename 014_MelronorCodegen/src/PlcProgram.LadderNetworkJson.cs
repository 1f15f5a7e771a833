/*
 * Produces the JSON records and graph data for ladder networks, and supplies ordering, hashing and
 * equality for PreparedStObservationArtifact. Shared compilations are looked up by scan period
 * plus a SHA-256 of the source before any new build is started. Each instruction becomes a network
 * node and a rung record, both taking their line span from a span dictionary keyed by instruction
 * index. Expression trees are measured and checked against a 128-level depth budget. Each
 * instruction's graph is built with a budgeted id allocator whose running object count is shared
 * with the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Codegen;
public static partial class PlcProgram {
/// <summary>
/// A null source is hashed as empty text, so null and "" share one cache entry. The key is the
/// period, a pipe, then the lowercase hex digest, for example period 10 gives "10|" followed by 64
/// hex characters.
/// </summary>
internal static SharedPlcCompilation getOrComputeSharedCompilation(string source, int period) {
  var text = source ?? "";
  var sourceSha256 = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
  var cacheKey = string.Format(CultureInfo.InvariantCulture, "{0}|{1}", period, sourceSha256);
  SharedPlcCompilation cached;
  // A hit returns the stored compilation as it is; a miss builds one from the normalised text and
  // the already computed digest and key.
  if (sharedCompilationCache.TryGetValue(cacheKey, out cached)) {
    return cached;
  }
  return BuildSharedCompilation(period, text, sourceSha256, cacheKey, null);
}

/// <summary>
/// F# represents None as null, so the null test covers a missing work. The selector only runs when
/// a work is present, and "" keeps every text field a JSON string.
/// </summary>
internal static string InvokeOrEmpty(FSharpOption<IrWork> work, FSharpFunc<IrWork, string> f) {
  if (work == null) {
    return "";
  }
  return f.Invoke(work.Value);
}

/// <summary>
/// Builds one network node. The indexer on spans throws when the instruction index has no entry, so
/// callers must fill spans for every instruction first.
/// </summary>
internal static JsonObject ToLadderNodeJson(FSharpFunc<Instruction, FSharpOption<IrWork>> owner, Dictionary<int, Tuple<int, int>> spans, Instruction instruction) {
  var work = owner.Invoke(instruction);
  var span = spans[instruction.instructionIndex];
  var end = span.Item2;
  var start = span.Item1;
  // Invariant culture keeps the digits locale-independent, so index 7 always gives "net_7".
  var networkId = "net_" + instruction.instructionIndex.ToString(CultureInfo.InvariantCulture);
  var expressionReads = refs(instruction.expressionValue);
  var guard = instruction.guardValue;
  // A guard that is None adds no reads; otherwise its references are appended after the
  // expression's.
  var guardReads = guard == null ? FSharpList<string>.Empty : refs(guard.Value);
  return JsonObjectFromFields(ListModule.OfArray(new[] {
    new Tuple<string, JsonNode>("id", ToJsonNode<string>(networkId)),
    new Tuple<string, JsonNode>("index", ToJsonNode<int>(instruction.instructionIndex)),
    new Tuple<string, JsonNode>("stageId", ToJsonNode<string>(instruction.stageName)),
    new Tuple<string, JsonNode>("systemId", ToJsonNode<string>(InvokeOrEmpty(work, IrWorkSystemInstanceIdSelector.Instance))),
    new Tuple<string, JsonNode>("systemName", ToJsonNode<string>(InvokeOrEmpty(work, IrWorkSystemNameSelector.Instance))),
    new Tuple<string, JsonNode>("flowId", ToJsonNode<string>(InvokeOrEmpty(work, FlowIdSelector.Instance))),
    new Tuple<string, JsonNode>("flowName", ToJsonNode<string>(InvokeOrEmpty(work, FlowNameSelector2.Instance))),
    new Tuple<string, JsonNode>("workId", ToJsonNode<string>(InvokeOrEmpty(work, IrWorkIdSelector.Instance))),
    new Tuple<string, JsonNode>("workName", ToJsonNode<string>(InvokeOrEmpty(work, IrWorkSourceNameSelector.Instance))),
    new Tuple<string, JsonNode>("title", ToJsonNode<string>(instruction.targetName)),
    new Tuple<string, JsonNode>("kind", ToJsonNode<string>(instruction.kindName)),
    new Tuple<string, JsonNode>("target", ToJsonNode<string>(instruction.targetName)),
    new Tuple<string, JsonNode>("reads", StringsToJson<string>(ListModule.Distinct(ListModule.Append(expressionReads, guardReads)))),
    new Tuple<string, JsonNode>("writes", StringsToJson<string>(ListModule.Singleton(instruction.targetName))),
    new Tuple<string, JsonNode>("stStartLine", ToJsonNode<int>(start)),
    new Tuple<string, JsonNode>("stEndLine", ToJsonNode<int>(end))
  }));
}

/// <summary>
/// Builds the rung record for one instruction. Only the first three items of the metadata tuple are
/// emitted.
/// </summary>
internal static JsonObject ToNetworkRungJson(FSharpFunc<Instruction, FSharpOption<IrWork>> owner, FSharpFunc<Instruction, Tuple<string, string, string, string>> rungMeta, Dictionary<string, JsonNode> ranges, Dictionary<int, Tuple<int, int>> spans, Instruction instruction, FSharpList<int> ids) {
  var work = owner.Invoke(instruction);
  // Rungs without an owning work get workId "" and look up ranges under that empty key.
  var workId = work == null ? "" : work.Value.Id;
  JsonNode found;
  JsonNode sourceRange = null;
  if (ranges.TryGetValue(workId, out found) && found != null) {
    // A JsonNode can belong to only one parent, so the stored range is deep-cloned before it goes
    // into this object. A missing or null range leaves sourceRange null.
    sourceRange = found.DeepClone();
  }
  var span = spans[instruction.instructionIndex];
  var end = span.Item2;
  var start = span.Item1;
  var meta = rungMeta.Invoke(instruction);
  var scope = meta.Item3;
  var qualifiedId = meta.Item2;
  var element = meta.Item1;
  var networkId = "net_" + instruction.instructionIndex.ToString(CultureInfo.InvariantCulture);
  return JsonObjectFromFields(ListModule.OfArray(new[] {
    new Tuple<string, JsonNode>("networkId", ToJsonNode<string>(networkId)),
    new Tuple<string, JsonNode>("rungIndex", ToJsonNode<int>(instruction.instructionIndex)),
    new Tuple<string, JsonNode>("stageId", ToJsonNode<string>(instruction.stageName)),
    new Tuple<string, JsonNode>("workId", ToJsonNode<string>(workId)),
    new Tuple<string, JsonNode>("elementUid", ToJsonNode<string>(element)),
    new Tuple<string, JsonNode>("qualifiedId", ToJsonNode<string>(qualifiedId)),
    new Tuple<string, JsonNode>("scope", ToJsonNode<string>(scope)),
    new Tuple<string, JsonNode>("sourceRange", sourceRange),
    new Tuple<string, JsonNode>("stStartLine", ToJsonNode<int>(start)),
    new Tuple<string, JsonNode>("stEndLine", ToJsonNode<int>(end)),
    new Tuple<string, JsonNode>("localIds", JsonArrayFrom<JsonNode>(ListModule.Map<int, JsonNode>(IntToJsonNodeMapper.Instance, ids)))
  }));
}

/// <summary>
/// Counts nodes recursively: a unary node adds 1 to its operand and a binary node adds 1 to both
/// sides; anything else is a leaf worth 1. For example, unary over (a binary b) gives 1 + (1 + 1 +
/// 1) = 4.
/// </summary>
internal static long CountExpressionNodes(ScalarExpression expression) {
  if (expression is ScalarExpression.ScalarUnary unary) {
    return 1L + CountExpressionNodes(unary.Item2);
  }
  if (expression is ScalarExpression.ScalarBinary binary) {
    var right = binary.Item3;
    var left = binary.Item2;
    return 1L + CountExpressionNodes(left) + CountExpressionNodes(right);
  }
  return 1L;
}

/// <summary>
/// Walks the tree and checks the depth of every node against the budget of 128. Unary chains and
/// right operands are followed in the loop. Left operands recurse with depth + 1, so call-stack
/// depth grows only along left branches.
/// </summary>
internal static void ValidateExpressionDepth(int depth, ScalarExpression expression) {
  while (true) {
    // The check runs before the node's kind is inspected, so leaves are checked as well.
    bounded("EXPRESSION_DEPTH_BUDGET", 128L, depth, "Requested network expression exceeds the indexed JSON depth budget");
    if (expression is ScalarExpression.ScalarUnary unary) {
      var innerDepth = depth + 1;
      expression = unary.Item2;
      depth = innerDepth;
    } else if (expression is ScalarExpression.ScalarBinary binary) {
      var right = binary.Item3;
      var left = binary.Item2;
      ValidateExpressionDepth(depth + 1, left);
      var innerDepth2 = depth + 1;
      expression = right;
      depth = innerDepth2;
    } else {
      return;
    }
  }
}

internal static Tuple<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>, FSharpFunc<Unit, int>> BuildInstructionGraph(string objectReason, long objectLimit, FSharpRef<int> count, Instruction instruction) {
  // Each instruction gets its own block of 8192 ids, for example index 3 starts at 16384. The
  // counter in emittedGrid starts at zero for each instruction, while count is carried over from
  // the caller.
  var baseGraphicNodeId = (instruction.instructionIndex - 1) * 8192;
  var emittedGrid = new FSharpRef<int>(0);
  FSharpFunc<Unit, int> publishGraphicNodeId = new BudgetedGraphBuilder(objectReason, objectLimit, count, baseGraphicNodeId, emittedGrid);
  Tuple<FSharpList<Node>, FSharpList<Wire>> graphResult;
  try {
    graphResult = graph(publishGraphicNodeId, instruction);
  } catch (InvalidOperationException ex) when (string.Equals(ex.Message, "PLC_PROGRAM_UNSUPPORTED: Native LADDER expansion exceeds the 4,096 graphic objects per network budget")) {
    throw new IndexedBudget("NETWORK_EXECUTABLE_OBJECT_BUDGET", 4096L, 4097L, "Requested network exceeds 4,096 executable graphic objects");
  }
  var wires = graphResult.Item2;
  var nodes = graphResult.Item1;
  // alignAndRoute gets a one-element list with width 680, so Head takes its single result. The
  // allocator is returned as well, so the caller can keep drawing ids from the same block.
  var head = ListModule.Head(alignAndRoute<string>(680, AlignmentLabelSelector.Instance, ListModule.Singleton(Tuple.Create(instruction, nodes, wires))));
  return Tuple.Create(head, publishGraphicNodeId);
}

/// <summary>
/// Compares the tail of the ordering: the three digests ordinally, then the span maps with the
/// generic comparer, then the network count.
/// </summary>
internal static int CompareByOrdinalFields(PreparedStObservationArtifact self, PreparedStObservationArtifact obj, Unit unitVar) {
  var result = string.CompareOrdinal(self.stSha256Value, obj.stSha256Value);
  if (result != 0) {
    return result;
  }
  result = string.CompareOrdinal(self.sourceMapSha256Value, obj.sourceMapSha256Value);
  if (result != 0) {
    return result;
  }
  result = string.CompareOrdinal(self.manifestSha256Value, obj.manifestSha256Value);
  if (result != 0) {
    return result;
  }
  result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, Tuple<int, int>>>(LanguagePrimitives.GenericComparer, self.sourceSpansValue, obj.sourceSpansValue);
  if (result != 0) {
    return result;
  }
  var left = self.networkCountValue;
  var right = obj.networkCountValue;
  // Yields -1, 0 or 1 without the overflow risk of subtraction, for example 5 against 3 gives 1 -
  // 0 = 1.
  return (left > right ? 1 : 0) - (left < right ? 1 : 0);
}

/// <summary>
/// Orders artifacts by their fields in turn, and the first non-zero result decides. The order is
/// projected IR, bundle, origin posture and ST text, then the shared ordinal tail.
/// </summary>
internal static int CompareArtifacts(PreparedStObservationArtifact self, PreparedStObservationArtifact obj, Unit unitVar) {
  var comparer = LanguagePrimitives.GenericComparer;
  var result = self.projectedIrValue.CompareTo(obj.projectedIrValue, comparer);
  if (result != 0) {
    return result;
  }
  result = self.bundleValue.CompareTo(obj.bundleValue, comparer);
  if (result != 0) {
    return result;
  }
  result = self.originPostureValue.CompareTo(obj.originPostureValue, comparer);
  if (result != 0) {
    return result;
  }
  result = string.CompareOrdinal(self.stTextValue, obj.stTextValue);
  if (result != 0) {
    return result;
  }
  return CompareByOrdinalFields(self, obj, null);
}

/// <summary>
/// Same as CompareByOrdinalFields, but the span maps are compared with the supplied comparer.
/// </summary>
internal static int CompareArtifactsOrdinalWithComparer(IComparer comp, PreparedStObservationArtifact self, PreparedStObservationArtifact objTemp, Unit unitVar) {
  var result = string.CompareOrdinal(self.stSha256Value, objTemp.stSha256Value);
  if (result != 0) {
    return result;
  }
  result = string.CompareOrdinal(self.sourceMapSha256Value, objTemp.sourceMapSha256Value);
  if (result != 0) {
    return result;
  }
  result = string.CompareOrdinal(self.manifestSha256Value, objTemp.manifestSha256Value);
  if (result != 0) {
    return result;
  }
  result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<int, Tuple<int, int>>>(comp, self.sourceSpansValue, objTemp.sourceSpansValue);
  if (result != 0) {
    return result;
  }
  var left = self.networkCountValue;
  var right = objTemp.networkCountValue;
  return (left > right ? 1 : 0) - (left < right ? 1 : 0);
}

/// <summary>
/// Same order as CompareArtifacts, but the supplied comparer is passed to every structural
/// comparison, including the tail.
/// </summary>
internal static int CompareArtifactsByComparer(IComparer comp, PreparedStObservationArtifact self, PreparedStObservationArtifact objTemp, Unit unitVar) {
  var result = self.projectedIrValue.CompareTo(objTemp.projectedIrValue, comp);
  if (result != 0) {
    return result;
  }
  result = self.bundleValue.CompareTo(objTemp.bundleValue, comp);
  if (result != 0) {
    return result;
  }
  result = self.originPostureValue.CompareTo(objTemp.originPostureValue, comp);
  if (result != 0) {
    return result;
  }
  result = string.CompareOrdinal(self.stTextValue, objTemp.stTextValue);
  if (result != 0) {
    return result;
  }
  return CompareArtifactsOrdinalWithComparer(comp, self, objTemp, null);
}

/// <summary>
/// Mixes the fields in reverse declaration order, using num = -1640531527 + (field + (num &lt;&lt;
/// 6) + (num &gt;&gt; 2)) at each step. Null strings count as 0. The first step from num 0 with a
/// network count of 3 gives -1640531524.
/// </summary>
internal static int GetArtifactHashCode(IEqualityComparer comp, PreparedStObservationArtifact self, Unit unitVar) {
  var num = 0;
  num = -1640531527 + (self.networkCountValue + ((num << 6) + (num >> 2)));
  num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<int, Tuple<int, int>>>(comp, self.sourceSpansValue) + ((num << 6) + (num >> 2)));
  num = -1640531527 + ((self.manifestSha256Value == null ? 0 : self.manifestSha256Value.GetHashCode()) + ((num << 6) + (num >> 2)));
  num = -1640531527 + ((self.sourceMapSha256Value == null ? 0 : self.sourceMapSha256Value.GetHashCode()) + ((num << 6) + (num >> 2)));
  num = -1640531527 + ((self.stSha256Value == null ? 0 : self.stSha256Value.GetHashCode()) + ((num << 6) + (num >> 2)));
  num = -1640531527 + ((self.stTextValue == null ? 0 : self.stTextValue.GetHashCode()) + ((num << 6) + (num >> 2)));
  num = -1640531527 + (self.originPostureValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
  num = -1640531527 + (self.bundleValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
  num = -1640531527 + (self.projectedIrValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
  num = -1640531527 + (self.sdfValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
  num = -1640531527 + (self.scanPeriodValue + ((num << 6) + (num >> 2)));
  num = -1640531527 + ((self.sourceHashValue == null ? 0 : self.sourceHashValue.GetHashCode()) + ((num << 6) + (num >> 2)));
  return num;
}

/// <summary>
/// Checks the fields one at a time and returns false at the first mismatch. Strings use ordinal
/// string.Equals, the span maps use comp, and the network count is compared last.
/// </summary>
internal static bool ArtifactsEqual(PreparedStObservationArtifact self, PreparedStObservationArtifact obj, IEqualityComparer comp, Unit unitVar) {
  if (self.bundleValue.Equals(obj.bundleValue, comp)) {
    if (self.originPostureValue.Equals(obj.originPostureValue, comp)) {
      if (string.Equals(self.stTextValue, obj.stTextValue)) {
        if (string.Equals(self.stSha256Value, obj.stSha256Value)) {
          if (string.Equals(self.sourceMapSha256Value, obj.sourceMapSha256Value)) {
            if (string.Equals(self.manifestSha256Value, obj.manifestSha256Value)) {
              if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<int, Tuple<int, int>>>(comp, self.sourceSpansValue, obj.sourceSpansValue)) {
                return self.networkCountValue == obj.networkCountValue;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return false;
    }
    return false;
  }
  return false;
}
}
