/*
 * Implements F# function values as FSharpFunc subclasses that turn intake data into
 * System.Text.Json nodes. ExpectationJsonBuilder takes a tupled work name with expected and actual
 * integers and returns a three-field JSON object. Three stateless converters wrap a string as a
 * JSON value. FindingGuidanceMapper holds rules and source lines so it can be mapped over
 * findings, giving one JsonObject per finding.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        internal sealed partial class ExpectationJsonBuilder : FSharpFunc<Tuple<string, int, int>, JsonNode>
        {
            /// <summary>
            /// The builder holds no state, so callers can reuse this one instance instead of
            /// allocating one per call.
            /// </summary>
            internal static readonly ExpectationJsonBuilder Instance = new ExpectationJsonBuilder();

            /// <summary>
            /// The tupled argument is read by position, so ("parse", 3, 2) yields
            /// {"work":"parse","expected":3,"actual":2} with the keys in that order.
            /// </summary>
            public override JsonNode Invoke(Tuple<string, int, int> tupledArg)
            {
                string work = tupledArg.Item1;
                int expected = tupledArg.Item2;
                int actual = tupledArg.Item3;
                var node = new JsonObject();
                node["work"] = JsonValue.Create(work);
                node["expected"] = JsonValue.Create(expected);
                node["actual"] = JsonValue.Create(actual);
                return node;
            }
        }

        [Serializable]
        internal sealed class TextValueConverter : FSharpFunc<string, JsonNode>
        {
            internal static readonly TextValueConverter Instance = new TextValueConverter();

            internal TextValueConverter()
            {
            }

            public override JsonNode Invoke(string value)
            {
                return JsonValue.Create(value);
            }
        }

        [Serializable]
        internal sealed class TextNodeConverter : FSharpFunc<string, JsonNode>
        {
            internal static readonly TextNodeConverter Instance = new TextNodeConverter();

            internal TextNodeConverter()
            {
            }

            public override JsonNode Invoke(string value)
            {
                return JsonValue.Create(value);
            }
        }

        [Serializable]
        internal sealed class FindingGuidanceMapper : FSharpFunc<Finding, JsonObject>
        {
            /// <summary>
            /// Invoke passes these same rules and lines to guidanceEntry with each finding, so one
            /// mapper serves a whole sequence of findings.
            /// </summary>
            public IntakeRules Rules;
            public string[] sourceLines;

            internal FindingGuidanceMapper(IntakeRules rules, string[] sourceLines)
            {
                Rules = rules;
                this.sourceLines = sourceLines;
            }

            public override JsonObject Invoke(Finding f)
            {
                return guidanceEntry(Rules, sourceLines, f);
            }
        }

        [Serializable]
        internal sealed class TextJsonConverter : FSharpFunc<string, JsonNode>
        {
            internal static readonly TextJsonConverter Instance = new TextJsonConverter();

            internal TextJsonConverter()
            {
            }

            /// <summary>
            /// This does the same as TextValueConverter and TextNodeConverter: each wraps the
            /// string as a JSON string value.
            /// </summary>
            public override JsonNode Invoke(string value)
            {
                return JsonValue.Create(value);
            }
        }
    }
}
