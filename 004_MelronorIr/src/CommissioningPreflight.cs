/*
 * Scans a control project's Works for pairs that look like two sides of one actuator, such as open
 * and close of the same device, and that have no mutual exclusion declared, then returns one
 * advisory per pair. Role tokens are found in each Work's source name, and the rest of the name
 * becomes a stem. Works that share a system and flow are compared pairwise. A pair is flagged when
 * the stems agree, the roles form an opposing pair, and no direct mutex or single-capacity zone
 * mutex covers them. Advisories can then be rendered as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Pre-commissioning static structural preflight checks for ControlProjectIr.
/// Implements zero-dependency structural advisory for missing complementary actuator mutexes.
/// </summary>
public static partial class CommissioningPreflight
{
    // ── Opposing Role Pair Tokens ────────────────────────────────────────────

    internal static FSharpList<Tuple<string, string>> opposingTokenPairs { get; } =
        ListModule.OfSeq(new[]
        {
            Tuple.Create("clamp", "release"),
            Tuple.Create("advance", "retract"),
            Tuple.Create("wg", "seq"),
            Tuple.Create("lower", "raise"),
            Tuple.Create("open", "close"),
            Tuple.Create("extend", "retract"),
            Tuple.Create("forward", "reverse"),
            Tuple.Create("up", "down"),
        });

    /// <summary>
    /// Longest tokens are searched first. Every token of every pair is listed, so "retract", which
    /// sits in two pairs, appears twice and is matched twice, giving duplicate entries that the Any
    /// checks tolerate.
    /// </summary>
    internal static FSharpList<string> allTokensSorted { get; } =
        ListModule.OfSeq(
            opposingTokenPairs
                .SelectMany(p => new[] { p.Item1, p.Item2 })
                .OrderByDescending(t => t.Length));

    /// <summary>
    /// Holds each pair in both orders, e.g. both (open, close) and (close, open), so the opposition
    /// test does not depend on which Work is compared first.
    /// </summary>
    internal static FSharpSet<Tuple<string, string>> opposingPairSet { get; } =
        new FSharpSet<Tuple<string, string>>(
            opposingTokenPairs.SelectMany(p => new[] { Tuple.Create(p.Item1, p.Item2), Tuple.Create(p.Item2, p.Item1) }));

    internal static FSharpList<Tuple<string, string>> opposingRolePairs { get; } =
        ListModule.OfSeq(
            opposingTokenPairs.SelectMany(p => new[] { Tuple.Create(p.Item1, p.Item2), Tuple.Create(p.Item2, p.Item1) }));

    /// <summary>
    /// The (stem, role) pairs of a Work name: each role token found in the lower-cased name
    /// (longest tokens first), with the rest of the name, separators trimmed, as the actuator stem.
    /// For example "Clamp1_Open" gives ("clamp1", "open").
    /// </summary>
    internal static List<Tuple<string, string>> extractActuatorStemAndRole(string name)
    {
        var result = new List<Tuple<string, string>>();
        // A null name is treated as empty, which finds no tokens and yields an empty list.
        string lower = (name ?? "").ToLowerInvariant();
        foreach (string token in allTokensSorted)
        {
            // Only the first occurrence of each token is used, and a token can match inside a
            // longer word, so "up" also matches within "cup".
            int at = lower.IndexOf(token, StringComparison.Ordinal);
            if (at < 0) continue;
            // Removes just the token and trims separators from both ends. Tracing "Clamp1_Open":
            // "clamp" at 0 leaves "1_open", giving ("1_open", "clamp"); "open" at 7 leaves
            // "clamp1_", trimmed to "clamp1", giving ("clamp1", "open").
            string stem = (lower.Substring(0, at) + lower.Substring(at + token.Length)).Trim('_', '-', '.', ' ');
            result.Add(Tuple.Create(stem, token));
        }
        return result;
    }

    internal static bool hasMutexCoverage(ControlProjectIr ir, string idA, string idB)
    {
        // A direct mutex counts in either orientation.
        bool hasDirectMutex =
            ir.Mutexes.Any(m =>
                (m.Left == idA && m.Right == idB) ||
                (m.Left == idB && m.Right == idA));
        if (hasDirectMutex) return true;
        // A zone mutex covers the pair only when at most one member may be active (capacity zero
        // or one) and both ids are members.
        return ir.ZoneMutexes.Any(zm =>
            zm.Capacity <= 1 &&
            zm.Members.Contains(idA) &&
            zm.Members.Contains(idB));
    }

    /// Static Missing Complementary Mutex Detector
    public static FSharpList<CommissioningAdvisory> findMissingComplementaryMutexes(ControlProjectIr ir)
    {
        // 1. Gather the Works (the control IR holds every Work at root level)
        var roots = ir.Works.ToList();

        var advisories = new List<CommissioningAdvisory>();
        // Keys are the two ids in ordinal order joined by "|", so a pair is reported only once
        // across all groups.
        var emittedPairs = new HashSet<string>(StringComparer.Ordinal);

        // 2. Group sibling Works within same flow and parent flow
        var groups = roots.GroupBy(w => Tuple.Create(w.SystemName, w.FlowName));

        foreach (var group in groups)
        {
            string domain = group.Key.Item1;
            string parentFlow = group.Key.Item2;
            // Sorting by declaration order, then by id, makes the pair order, and so the advisory
            // order, deterministic.
            var ordered = group
                .OrderBy(w => w.DeclarationOrder)
                .ThenBy(w => w.Id, StringComparer.Ordinal)
                .ToList();

            // 3. Extract actuator base stem and opposing role constituents for each Work
            var profiles = ordered.Select(w => Tuple.Create(w, extractActuatorStemAndRole(w.SourceName))).ToList();

            // 4. Pairwise check
            for (int i = 0; i < profiles.Count; i++)
            {
                var wA = profiles[i].Item1;
                var rolesA = profiles[i].Item2;
                for (int j = i + 1; j < profiles.Count; j++)
                {
                    var wB = profiles[j].Item1;
                    var rolesB = profiles[j].Item2;

                    if (wA.Id != wB.Id &&
                        !hasMutexCoverage(ir, wA.Id, wB.Id))
                    {
                        // Check if stems match and roles are opposed
                        bool opposedMatched =
                            rolesA.Any(a =>
                                rolesB.Any(b =>
                                    a.Item1 == b.Item1 && a.Item2 != b.Item2 &&
                                    SetModule.Contains(Tuple.Create(a.Item2, b.Item2), opposingPairSet)));

                        // Example: "Clamp1_Open" and "Clamp1_Close" both have an entry with stem
                        // "clamp1", with roles open and close, which the set holds, so the pair is
                        // flagged. "Clamp1_Open" and "Clamp2_Close" share no stem and are skipped.
                        if (!opposedMatched) continue;

                        string outA, outB;
                        // The ids are ordered only to build the dedup key. The advisory itself
                        // still names wA, then wB.
                        if (string.CompareOrdinal(wA.Id, wB.Id) <= 0)
                        {
                            outA = wA.Id;
                            outB = wB.Id;
                        }
                        else
                        {
                            outA = wB.Id;
                            outB = wA.Id;
                        }

                        if (emittedPairs.Add(outA + "|" + outB))
                        {
                            // A flow named "root" is reported by its system name alone. Otherwise
                            // the location is system.flow.
                            string whereStr = parentFlow == "root" ? domain : domain + "." + parentFlow;
                            string target = $"{wA.QualifiedId} <|> {wB.QualifiedId}";

                            string msg = $"동일 흐름({whereStr})의 상보 구동 Work '{wA.SourceName}'와 '{wB.SourceName}' 사이에 명시적 상호배타 선언('{wA.SourceName} <|> {wB.SourceName};')이 없습니다. 복동 솔레노이드 동시 여자 방지 및 2n/2n+1 DO 채널 페어링을 위해 '<|>' 선언을 권장합니다.";

                            advisories.Add(new CommissioningAdvisory(
                                "PREFLIGHT-W001_MISSING_COMPLEMENTARY_MUTEX",
                                "advisory",
                                "actuator-mutex",
                                target,
                                whereStr,
                                FSharpOption<string>.Some(wA.Id),
                                FSharpOption<string>.Some(wB.Id),
                                FSharpOption<string>.None,
                                FSharpOption<string>.None,
                                FSharpOption<string>.None,
                                FSharpOption<string>.None,
                                msg));
                        }
                    }
                }
            }
        }

        return ListModule.OfSeq(advisories);
    }

    // ── JSON Serialization ──────────────────────────────────────────────────

    public static JsonObject toJsonObject(CommissioningAdvisory adv)
    {
        var o = new JsonObject();
        o["code"] = JsonValue.Create(adv.Code);
        o["severity"] = JsonValue.Create(adv.Severity);
        o["category"] = JsonValue.Create(adv.Category);
        o["target"] = JsonValue.Create(adv.Target);
        // A blank scope is omitted rather than written as empty.
        if (!string.IsNullOrWhiteSpace(adv.Scope))
            o["scope"] = JsonValue.Create(adv.Scope);

        // An F# option None is null at runtime, so a null check tells Some from None. Work ids are
        // written whenever present, even if blank, while the address and hash fields below also
        // need a non-blank value.
        if (adv.WorkA != null)
            o["workA"] = JsonValue.Create(adv.WorkA.Value);
        if (adv.WorkB != null)
            o["workB"] = JsonValue.Create(adv.WorkB.Value);
        if (adv.SensorInputAddress != null && !string.IsNullOrWhiteSpace(adv.SensorInputAddress.Value))
            o["sensorInputAddress"] = JsonValue.Create(adv.SensorInputAddress.Value);
        if (adv.ActuatorOutputAddress != null && !string.IsNullOrWhiteSpace(adv.ActuatorOutputAddress.Value))
            o["actuatorOutputAddress"] = JsonValue.Create(adv.ActuatorOutputAddress.Value);
        if (adv.PreviousSourceSha256 != null && !string.IsNullOrWhiteSpace(adv.PreviousSourceSha256.Value))
            o["previousSourceSha256"] = JsonValue.Create(adv.PreviousSourceSha256.Value);
        if (adv.CurrentSourceSha256 != null && !string.IsNullOrWhiteSpace(adv.CurrentSourceSha256.Value))
            o["currentSourceSha256"] = JsonValue.Create(adv.CurrentSourceSha256.Value);

        o["message"] = JsonValue.Create(adv.Message);
        return o;
    }

    public static JsonArray toJsonArray(FSharpList<CommissioningAdvisory> advisories)
    {
        var a = new JsonArray();
        var curr = advisories;
        // Walks the F# list by head and tail, keeping its order. An empty list gives an empty
        // array.
        while (!curr.IsEmpty)
        {
            var head = curr.Head;
            a.Add(toJsonObject(head));
            curr = curr.Tail;
        }
        return a;
    }
}
