/*
 * Builds the intake result JSON for a profile and keeps it within a byte budget. respond pre-fills
 * the result keys and then takes one of two paths: with no sheet it returns a kit and a
 * WRITE_SHEET action; with a sheet, BuildIntakeOutcome checks it and fills the findings, coverage,
 * readBack and report sections, each cut to its own cap. A single omitted list is shared along the
 * way, and each cut is recorded in it. fitToCap then drops content in truncationOrder until the
 * serialized result fits, and stampBudget writes a byte count that matches the final text. The
 * rest are small JSON readers and two ApiRound orderings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        internal static void stampBudget(JsonObject intake, int cap, FSharpList<Tuple<string, int>> omitted)
        {
            // bytes starts at 0 so the object exists before the first measurement, and truncated
            // is true when anything at all was recorded as omitted.
            var budget = new JsonObject();
            budget["bytes"] = JsonValue.Create(0);
            budget["capBytes"] = JsonValue.Create(cap);
            budget["truncated"] = JsonValue.Create(!omitted.IsEmpty);
            budget["omitted"] = jarray(ListModule.Map<Tuple<string, int>, JsonNode>(OmittedEntryJson.Instance, omitted));
            intake["budget"] = budget;

            // The stamped bytes value is part of the text it measures, so the count is repeated
            // until writing it no longer changes the size. For example, 998 bytes with "0" grows
            // to 1000 with "998", then to 1001 with "1000", and 1001 stays stable.
            int bytes = Encoding.UTF8.GetByteCount(serialize(intake));
            bool stable = false;
            while (!stable)
            {
                budget["bytes"] = JsonValue.Create(bytes);
                int measured = Encoding.UTF8.GetByteCount(serialize(intake));
                stable = measured == bytes;
                bytes = measured;
            }
        }

        internal static FSharpList<string> kitKinds(JsonObject intake)
        {
            // A missing or non-array kinds value gives an empty list, and elements the chooser
            // rejects are skipped rather than failing.
            if (intake["kinds"] is JsonArray kinds)
            {
                return SeqModule.ToList<string>(SeqModule.Choose<JsonNode, string>(JsonNodeToStringOption.Instance, kinds));
            }
            return FSharpList<string>.Empty;
        }

        internal static FSharpOption<int> FindLastMatchIndex(JsonArray items, FSharpFunc<JsonNode, bool> pick)
        {
            // Scanning from the end makes the first hit the highest matching index. An empty array
            // or no match returns None.
            var matches = new IndexPredicate(items, pick);
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (matches.Invoke(i))
                {
                    return FSharpOption<int>.Some(i);
                }
            }
            return null;
        }

        internal static FSharpOption<string> LookupCompactCard(IntakeRules r, string kind)
        {
            // A kind with no entry in kindCards gives None, not an error. Otherwise the stored
            // card is passed through compactCard.
            FSharpOption<string> card = MapModule.TryFind<string, string>(kind, r.kindCards);
            if (card == null)
            {
                return null;
            }
            return compactCard(card.Value);
        }

        internal static bool dropOne(IntakeRules r, JsonObject intake, List<Tuple<string, int>> omitted)
        {
            // Exists stops at the first candidate that returns true, so at most one drop happens
            // per call and earlier truncationOrder entries are tried first. False means no
            // candidate could drop anything more.
            return ListModule.Exists<string>(new DropCandidate(r, intake, omitted), r.truncationOrder);
        }

        internal static void fitToCap(IntakeRules r, JsonObject intake, int cap, List<Tuple<string, int>> omitted)
        {
            // The budget is stamped before the first size check, so the measured size already
            // includes the budget object itself.
            stampBudget(intake, cap, ListModule.OfSeq(omitted));
            // The loop ends when the text fits or dropOne reports nothing left to drop, so a
            // result with no droppable content can stay above cap.
            while (Encoding.UTF8.GetByteCount(serialize(intake)) > cap && dropOne(r, intake, omitted))
            {
                // The budget is stamped again after each drop, so truncated, omitted and bytes
                // match the smaller result.
                stampBudget(intake, cap, ListModule.OfSeq(omitted));
            }
        }

        internal static IntakeOutcome BuildIntakeOutcome(IntakeRules r, string profile, FSharpOption<FSharpList<string>> kinds, FSharpOption<SheetInput> sheet, CapSet caps, JsonObject intake, List<Tuple<string, int>> omitted, Unit unitVar)
        {
            // The caller passes this only when sheet is Some, so sheet.Value is safe to read here.
            CheckResult result = check(r, sheet.Value, false);
            Sheet model = result.model;

            // With no explicit kinds, they come from the kinds of the model's Sources3 rows,
            // filtered by IsNonUserKey and with duplicates removed in first-seen order.
            FSharpList<string> kindList = kinds != null
                ? kinds.Value
                : ListModule.Distinct<string>(ListModule.Filter<string>(IsNonUserKey.Instance, ListModule.Map<Row, string>(RowKind.Instance, model.Sources3)));
            intake["kinds"] = jarray(ListModule.Map<string, JsonNode>(JsonValueFromStringThree.Instance, kindList));

            JsonObject summary = sheetSummary(model);
            intake["sheet"] = summary;

            Tuple<string, string, FSharpList<string>> decision = decide(result);
            string fidelity = decision.Item1;
            string nextAction = decision.Item2;
            FSharpList<string> questionList = decision.Item3;
            intake["fidelity"] = JsonValue.Create(fidelity);
            intake["nextAction"] = JsonValue.Create(nextAction);

            FSharpList<Finding> allFindings = result.findings2;
            // Truncate returns at most capThree items and does not fail on a shorter list. With 12
            // findings and capThree 5, five are shown, findingsOmitted is 7 and ("findings", 7) is
            // recorded.
            FSharpList<Finding> shownFindings = ListModule.Truncate<Finding>(caps.capThree, allFindings);
            intake["findings"] = jarray(ListModule.Map<Finding, JsonNode>(FindingJson.Instance, shownFindings));

            var totals = new JsonObject();
            // Totals count over all findings, not only the shown ones, so the counts stay accurate
            // after truncation.
            foreach (string severity in new[] { "error", "warning", "info" })
            {
                totals[severity] = JsonValue.Create(ListModule.Filter<Finding>(new FindingHasSeverity(severity), allFindings).Length);
            }
            intake["findingsTotal"] = totals;
            intake["findingsOmitted"] = JsonValue.Create(allFindings.Length - shownFindings.Length);
            if (allFindings.Length > shownFindings.Length)
            {
                recordOmitted(omitted, "findings", allFindings.Length - shownFindings.Length);
            }

            FSharpOption<Coverage> coverageOption = result.detail.coverage;
            if (coverageOption != null)
            {
                Coverage coverage = coverageOption.Value;
                var coverageJson = new JsonObject();
                coverageJson["tokens"] = JsonValue.Create(coverage.tokenCount);
                coverageJson["bound"] = JsonValue.Create(coverage.boundCount);
                coverageJson["used"] = JsonValue.Create(coverage.usedCount);
                coverageJson["ignored"] = JsonValue.Create(coverage.ignoredCount);
                // Unused coverage entries are capped by capSix. The token counts above are
                // reported in full.
                FSharpList<Tuple<string, string, string>> unused = ListModule.Truncate<Tuple<string, string, string>>(caps.capSix, coverage.unusedList);
                if (coverage.unusedList.Length > unused.Length)
                {
                    recordOmitted(omitted, "coverage.unused", coverage.unusedList.Length - unused.Length);
                }
                coverageJson["unused"] = jarray(ListModule.Map<Tuple<string, string, string>, JsonNode>(new LineTokenClassJson(r), unused));
                intake["coverage"] = coverageJson;
            }

            FSharpOption<FSharpList<string>> readBackOption = result.detail.readBack;
            if (readBackOption != null)
            {
                FSharpList<string> lines = readBackOption.Value;
                // readBack lines are capped by capFive, and any overflow is recorded under
                // "readBack".
                FSharpList<string> shownLines = ListModule.Truncate<string>(caps.capFive, lines);
                if (lines.Length > shownLines.Length)
                {
                    recordOmitted(omitted, "readBack", lines.Length - shownLines.Length);
                }
                intake["readBack"] = jarray(ListModule.Map<string, JsonNode>(JsonValueFromStringFour.Instance, shownLines));
            }

            FSharpOption<FSharpList<string>> cardOption = result.detail.conversionCard2;
            if (cardOption != null)
            {
                intake["conversionCard"] = jarray(ListModule.Map<string, JsonNode>(ConversionCardJson.Instance, cardOption.Value));
            }

            intake["questions"] = jarray(ListModule.Map<string, JsonNode>(JsonValueFromStringSix.Instance, questionList));
            // report receives the omissions recorded so far. Drops made later by fitToCap are not
            // in it. The summary must carry a string sha256 value.
            intake["report"] = report(r, caps, model, summary["sha256"].GetValue<string>(), omitted);
            // Per-section caps run first, and the whole-response byte cap capTwo is applied last.
            fitToCap(r, intake, caps.capTwo, omitted);
            return new IntakeOutcome(intake, nextAction, nextCalls(nextAction, profile));
        }

        public static IntakeOutcome respond(IntakeRules r, string profile, FSharpOption<FSharpList<string>> kinds, FSharpOption<SheetInput> sheet, Lazy<JsonObject> syntaxTemplates)
        {
            // Caps depend on the profile. capOne bounds the kit response and capTwo the
            // checked-sheet response.
            CapSet caps = capsFor(r, profile);
            var intake = new JsonObject();
            // Setting every result key to null first makes each key appear even when unused.
            // Because JsonObject keeps insertion order, later assignments keep these positions,
            // and keys outside resultKeys come after them.
            foreach (string key in resultKeys)
            {
                intake[key] = null;
            }
            intake["schema"] = JsonValue.Create("melronor-intake-result/1");
            intake["serverPerception"] = JsonValue.Create("NONE");
            intake["rulesVersion"] = JsonValue.Create(r.version);
            intake["rulesSha256"] = JsonValue.Create(r.sha256);
            intake["profile"] = JsonValue.Create(profile);
            intake["questions"] = new JsonArray();
            var omitted = new List<Tuple<string, int>>();

            if (sheet == null)
            {
                // With no kinds given, the kit is built for the single kind "auto".
                FSharpList<string> kindList = kinds != null
                    ? kinds.Value
                    : FSharpList<string>.Cons("auto", FSharpList<string>.Empty);
                intake["kinds"] = jarray(ListModule.Map<string, JsonNode>(JsonValueFromStringTwo.Instance, kindList));
                // syntaxTemplates is forced only on this path, so a checked sheet never builds it.
                intake["kit"] = buildKit(r, profile, kindList, syntaxTemplates.Value);
                intake["fidelity"] = JsonValue.Create("NOT_CHECKED");
                intake["nextAction"] = JsonValue.Create("WRITE_SHEET");
                fitToCap(r, intake, caps.capOne, omitted);
                return new IntakeOutcome(intake, "WRITE_SHEET", nextCalls("WRITE_SHEET", profile));
            }

            return BuildIntakeOutcome(r, profile, kinds, sheet, caps, intake, omitted, null);
        }

        public static NoRoundCause noRoundCause(string cause, FSharpOption<int> scans)
        {
            return new NoRoundCause(cause, scans);
        }

        internal static string nodeString(JsonNode node)
        {
            // A node that stringOf does not read as a string becomes "", so callers cannot tell a
            // missing value from an empty one.
            FSharpOption<string> text = stringOf(node);
            return text == null ? "" : text.Value;
        }

        internal static JsonNode child(JsonNode node, string key)
        {
            // Returns null when the node is not an object or lacks the key. A key holding JSON
            // null also returns null.
            if (node is JsonObject obj && obj.ContainsKey(key))
            {
                return obj[key];
            }
            return null;
        }

        internal static int CompareRoundsAfterCount(ApiRound @this, ApiRound obj, int n, Unit unitVar)
        {
            // n is returned when it is positive. Otherwise the rounds are ordered by
            // observeWorkKey, roundCount, observeCompletionCount and then productBoundFlag, and
            // the first nonzero result wins.
            if (n > 0)
            {
                return n;
            }
            // Ordinal comparison is culture-independent: "B" (66) sorts before "a" (97).
            int c = string.CompareOrdinal(@this.observeWorkKey, obj.observeWorkKey);
            if (c != 0)
            {
                return c;
            }
            c = @this.roundCount.CompareTo(obj.roundCount);
            if (c != 0)
            {
                return c;
            }
            c = @this.observeCompletionCount.CompareTo(obj.observeCompletionCount);
            if (c != 0)
            {
                return c;
            }
            return @this.productBoundFlag.CompareTo(obj.productBoundFlag);
        }

        internal static int CompareRoundsByFullKey(ApiRound @this, ApiRound objTemp, Unit unitVar)
        {
            // This is the same chain as CompareRoundsAfterCount, led by commandWorkKey, so two
            // rounds compare equal only when all five fields match.
            int c = string.CompareOrdinal(@this.commandWorkKey, objTemp.commandWorkKey);
            if (c != 0)
            {
                return c;
            }
            c = string.CompareOrdinal(@this.observeWorkKey, objTemp.observeWorkKey);
            if (c != 0)
            {
                return c;
            }
            c = @this.roundCount.CompareTo(objTemp.roundCount);
            if (c != 0)
            {
                return c;
            }
            c = @this.observeCompletionCount.CompareTo(objTemp.observeCompletionCount);
            if (c != 0)
            {
                return c;
            }
            return @this.productBoundFlag.CompareTo(objTemp.productBoundFlag);
        }

        internal static FSharpOption<int> intOf(JsonNode node)
        {
            // Non-number kinds, including numeric strings, give None.
            if (kindOf(node) != JsonValueKind.Number)
            {
                return null;
            }
            try
            {
                // An exact fit for int is read directly. A fractional value or one out of range
                // throws and falls through to the decimal path.
                return FSharpOption<int>.Some(node.GetValue<int>());
            }
            catch (Exception)
            {
                try
                {
                    // The decimal cast truncates toward zero, so 2.7 gives 2. A value beyond int
                    // range, such as 3e10, overflows on the cast and ends up as None.
                    return FSharpOption<int>.Some((int)node.GetValue<decimal>());
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
