/*
 * F# function objects for describing stalled API rounds: each class captures its inputs once in
 * the constructor and applies them in Invoke, so it can be passed to F# list and option functions
 * such as ListModule.Exists. They read receipt statuses and (api, scan) pairs from JSON nodes,
 * filter scans and rounds by API name, and build a one-line reason per round from its receipt
 * status and the works that were never reached.
 */
using System;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
  /// <summary>receipt 항목 중 해당 API의 status 값을 읽는다.</summary>
  internal sealed class ApiStatusLookup : FSharpFunc<JsonNode, FSharpOption<string>>
  {
    public string api;

    internal ApiStatusLookup(string api)
    {
      this.api = api;
    }

    /// <summary>
    /// The status is returned only when the node has both "api" and "status" and its "api" equals
    /// the captured name by ordinal comparison; otherwise the result is None.
    /// </summary>
    public override FSharpOption<string> Invoke(JsonNode r)
    {
      if (r is not null && r["api"] is not null && r["status"] is not null
          && string.Equals(r["api"].GetValue<string>(), api))
        return FSharpOption<string>.Some(r["status"].GetValue<string>());
      return FSharpOption<string>.None;
    }
  }

  /// <summary>Work 이름이 명령 Work id로 끝나는지 확인한다.</summary>
  internal sealed class WorkIdSuffixMatcher : FSharpFunc<string, bool>
  {
    public IrApiRound Round;

    internal WorkIdSuffixMatcher(IrApiRound round)
    {
      Round = round;
    }

    /// <summary>
    /// The dot is required, so with CommandWorkId "W3" the name "Line.W3" matches but "LineW3" does
    /// not.
    /// </summary>
    public override bool Invoke(string w) =>
      w.EndsWith("." + Round.CommandWorkId, StringComparison.Ordinal);
  }

  /// <summary>멈춘 API 라운드를 한 줄 설명으로 만든다.</summary>
  internal sealed class StallReasonFormatter : FSharpFunc<Tuple<IrApiRound, int, int, bool, bool>, string>
  {
    public JsonObject Receipts;
    public FSharpList<string> unreachedWorks;

    internal StallReasonFormatter(JsonObject receipts, FSharpList<string> unreachedWorks)
    {
      Receipts = receipts;
      this.unreachedWorks = unreachedWorks;
    }

    /// <summary>
    /// Only Item1 of the tuple is used. For example, ApiName "Load", id "W3", an unreached list
    /// holding "A.W3" and an empty receipt give "'Load'(명령 Work W3, 한 번도 시작하지 않음, 명령 receipt 없음)".
    /// </summary>
    public override string Invoke(Tuple<IrApiRound, int, int, bool, bool> tupledArg)
    {
      var round = tupledArg.Item1;
      var receipt = ReadReceiptStatus(Receipts, round.ApiName);
      var commandWorkId = round.CommandWorkId;
      // A round counts as started only if its work id is neither listed among the unreached works
      // nor the dotted suffix of any unreached name.
      var started = !ListContainsValue<string>(commandWorkId, commandWorkId, unreachedWorks)
        && !ListModule.Exists(new WorkIdSuffixMatcher(round), unreachedWorks);
      var startedText = started ? "" : ", 한 번도 시작하지 않음";
      var receiptText = string.Equals(receipt, "") ? ", 명령 receipt 없음" : ", receipt " + receipt;
      return $"'{round.ApiName}'(명령 Work {commandWorkId}{startedText}{receiptText})";
    }
  }

  /// <summary>멈춤 항목에서 (api, scan) 쌍을 읽는다.</summary>
  internal sealed class StallPairParser : FSharpFunc<JsonNode, FSharpOption<Tuple<string, int>>>
  {
    /// <summary>
    /// The parser holds no state, so one shared instance serves every call.
    /// </summary>
    internal static readonly StallPairParser Instance = new StallPairParser();

    internal StallPairParser()
    {
    }

    public override FSharpOption<Tuple<string, int>> Invoke(JsonNode c)
    {
      // An entry missing either key yields None, so it is skipped instead of failing.
      if (c is null || c["api"] is null || c["scan"] is null)
        return FSharpOption<Tuple<string, int>>.None;
      return FSharpOption<Tuple<string, int>>.Some(
        new Tuple<string, int>(c["api"].GetValue<string>(), c["scan"].GetValue<int>()));
    }
  }

  /// <summary>같은 API이면서 멈춘 스캔 이하인 스캔 번호만 남긴다.</summary>
  internal sealed class StallScanFilter : FSharpFunc<Tuple<string, int>, FSharpOption<int>>
  {
    public string stallApiName;
    public int stallScan;

    internal StallScanFilter(string stallApiName, int stallScan)
    {
      this.stallApiName = stallApiName;
      this.stallScan = stallScan;
    }

    public override FSharpOption<int> Invoke(Tuple<string, int> tupledArg)
    {
      var apiName = tupledArg.Item1;
      var scan = tupledArg.Item2;
      // For a stall at ("Load", 5): ("Load", 3) gives Some 3, ("Load", 7) gives None, and ("Save",
      // 2) gives None.
      if (string.Equals(apiName, stallApiName) && scan <= stallScan)
        return FSharpOption<int>.Some(scan);
      return FSharpOption<int>.None;
    }
  }

  /// <summary>멈춘 API의 명령 Work id를 고른다.</summary>
  internal sealed class StallWorkIdSelector : FSharpFunc<Tuple<IrApiRound, int, int, bool, bool>, FSharpOption<string>>
  {
    public string stallApiName;

    internal StallWorkIdSelector(string stallApiName)
    {
      this.stallApiName = stallApiName;
    }

    public override FSharpOption<string> Invoke(Tuple<IrApiRound, int, int, bool, bool> tupledArg)
    {
      var round = tupledArg.Item1;
      // Rounds for other APIs yield None.
      if (string.Equals(round.ApiName, stallApiName))
        return FSharpOption<string>.Some(round.CommandWorkId);
      return FSharpOption<string>.None;
    }
  }

  /// <summary>해당 API 라운드의 마지막 플래그를 돌려준다.</summary>
  internal sealed class StallAcceptFilter : FSharpFunc<Tuple<IrApiRound, int, int, bool, bool>, bool>
  {
    public string api;

    internal StallAcceptFilter(string api)
    {
      this.api = api;
    }

    public override bool Invoke(Tuple<IrApiRound, int, int, bool, bool> tupledArg)
    {
      var round = tupledArg.Item1;
      // Only the fifth tuple item is returned, and only for a round whose name matches; every
      // other round yields false.
      if (string.Equals(round.ApiName, api))
        return tupledArg.Item5;
      return false;
    }
  }
}
