/*
 * Builds JSON pieces for an intake report. One method turns a single finding into a guidance
 * object holding its code, line number, source line, message, fix hint and an optional quick fix.
 * A helper tests whether a finding occurs in a list. The summary writer changes the passed intake
 * object in place: it adds a "behavior" object built from result, caps and the optional behavior
 * outcome, and an "rt" object built from the run view.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Quotations;
using Microsoft.FSharp.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Hosting;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        // 진단 항목 하나를 Guidance 항목으로.
        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        internal static JsonObject guidanceEntry(IntakeRules r, string[] sourceLines, Finding f)
        {
            JsonObject node = new JsonObject();
            node[@"code"] = (JsonNode)JsonValue.Create(f.codeText);
            int ln = Operators.DefaultArg<int>(f.lineNumber, 0);
            node[@"line"] = (JsonNode)JsonValue.Create(ln);
            if (ln >= 1 && ln <= sourceLines.Length) { node[@"lineText"] = (JsonNode)JsonValue.Create(echo(r, sourceLines[ln - 1].Trim())); }
            node[@"message"] = (JsonNode)JsonValue.Create(f.messageText);
            node[@"fixHint"] = (JsonNode)JsonValue.Create(Operators.DefaultArg<string>(f.fixText, @""));
            // The quickFix key is always written and holds JSON null when the finding has none.
            node[@"quickFix"] = (JsonNode)(f.quickFixValue != null ? quickFixNode(f.quickFixValue.Value) : null);
            node[@"guide"] = (JsonNode)JsonValue.Create(@"§관찰표 감사(AI-IMAGE-KIT §4.2 표기·§9): 원문은 관찰표대로 쓰고, 추정한 줄마다 주석 맨 앞에 '// 추정:' 을 단다. 관찰표를 원문에 맞춰 고치지 않는다.");
            return node;
        }

        /// <summary>
        /// Walks the list head to tail and compares each item with generic structural equality. It
        /// returns false on an empty list or when nothing matches.
        /// </summary>
        internal static bool ContainsFinding<a>(Finding f, a e, FSharpList<Finding> xs1)
        {
            while (true)
            {
                if (ListModule.IsEmpty<Finding>(xs1)) { return false; }
                Finding x = xs1.HeadOrDefault;
                if (LanguagePrimitives.GenericEqualityComparer.Equals(f, x))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
        }

        // result 노드를 data 로 복사하고 행동 요약과 실행 상태를 intake 에 붙인다.
        internal static void WriteBehaviorSummary(JsonObject result, CapSet caps, RunView run, FSharpOption<BehaviorResult> behavior, JsonObject intake, Unit unitVar)
        {
            JsonObject data = new JsonObject();
            {
                FSharpList<string> e = FSharpList<string>.Cons(@"roundsCompleted", FSharpList<string>.Cons(@"defaultRounds", FSharpList<string>.Empty));
                FSharpList<string> _nnlp__ = e.TailOrNull;
                while (_nnlp__ != null)
                {
                    string ke = e.HeadOrDefault;
                    // Each value is deep-cloned because a JSON node can have only one parent. A
                    // key missing from result is stored as null.
                    data[ke] = (JsonNode)((JsonNode)result[ke]?.DeepClone());
                    e = _nnlp__;
                    _nnlp__ = e.TailOrNull;
                }
            }
            data[@"checkedWorks"] = (JsonNode)JsonValue.Create(behavior != null ? behavior.Value.Total : (int)0);
            FSharpOption<JsonObject> makespan = behavior != null ? behavior.Value.Metadata : null;
            // Keeps at most caps.capThree mismatches. A shorter list is kept whole, and an absent
            // behavior gives an empty array.
            data[@"mismatch"] = (JsonNode)jarray(ListModule.Map<Tuple<string, int, int>, JsonNode>((FSharpFunc<Tuple<string, int, int>, JsonNode>)HostIntake.ExpectationJsonBuilder.Instance, ListModule.Truncate<Tuple<string, int, int>>(caps.capThree, behavior != null ? behavior.Value.Mismatches2 : FSharpList<Tuple<string, int, int>>.Empty)));
            if (makespan != null) { data[@"makespan"] = (JsonNode)makespan.Value; }
            intake[@"behavior"] = (JsonNode)data;
            JsonObject rtView = new JsonObject();
            // An empty runtime string is reported as NOT_RUN. Only the INCONCLUSIVE status is
            // marked retryable.
            rtView[@"status"] = (JsonNode)JsonValue.Create(string.Equals(run.Runtime, @"") ? @"NOT_RUN" : run.Runtime);
            rtView[@"retryable"] = (JsonNode)JsonValue.Create(string.Equals(run.Runtime, @"INCONCLUSIVE"));
            intake[@"rt"] = (JsonNode)rtView;
        }
    }
}
