/*
 * Holds the Sheet record and a set of small F# function objects that HostIntake's other code
 * passes to list, map and set operations. Sheet stores the parsed JSON node, the received object,
 * a flag and several row lists plus a facts map keyed by string. The other classes turn one call
 * into one step: pairing a table name with its rows, looking up facts, scoring strings by edit
 * distance, comparing ordinally, picking keys out of rows, resolving evidence to a source, and
 * checking field names. Each closure keeps what it needs in fields set by its constructor, such as
 * a node, a sheet, a map or the rules, and reads them on each Invoke. The curried wrapper classes
 * take one string at a time and forward it to an inner formatter, so several arguments can be
 * supplied step by step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostIntake
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class Sheet : IEquatable<Sheet>, IStructuralEquatable
    {
        /// <summary>
        /// Each argument is stored unchanged in the property of the same role. Seven arguments
        /// share the type FSharpList&lt;Row&gt;, so passing them in the wrong order still compiles
        /// but files rows under the wrong table.
        /// </summary>
        public Sheet(JsonObject node, JsonObject received, bool asString, FSharpList<Row> sources, FSharpList<Row> lines, FSharpList<Row> visuals, FSharpMap<string, FSharpList<Row>> facts, FSharpList<Row> assumptions, FSharpList<Row> unknowns, FSharpList<Row> ignored)
        {
            Node2 = node;
            Received3 = received;
            AsString3 = asString;
            Sources3 = sources;
            Lines2 = lines;
            Visuals3 = visuals;
            Facts3 = facts;
            Assumptions3 = assumptions;
            Unknowns2 = unknowns;
            Ignored3 = ignored;
        }

        public override string ToString()
        {
            // "%+A" prints the whole record with its field names, using F#'s structured
            // formatting.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Sheet, string>>(new PrintfFormat<FSharpFunc<Sheet, string>, Unit, string, string, Sheet>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // The comparer decides how nested values are hashed. Passing it through lets callers
            // hash the record the same way their comparer compares it.
            return HostIntake.StructuralHash(comp, this, null);
        }

        public override int GetHashCode()
        {
            // The parameterless hash delegates to the comparer overload with F#'s generic equality
            // comparer.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(Sheet obj, IEqualityComparer comp)
        {
            // A null argument is never equal to a sheet.
            if (obj == null)
            {
                return false;
            }
            // The two JSON objects and the flag are checked first, with the same comparer, and the
            // check stops at the first mismatch. Only if all three match does StructuralEquals
            // compare the remaining fields.
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, Node2, obj.Node2)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, Received3, obj.Received3)
                && AsString3 == obj.AsString3
                && HostIntake.StructuralEquals(this, obj, comp, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Any object that is not a Sheet, including null, gives false before the typed
            // overload runs.
            return obj is Sheet other && Equals(other, comp);
        }

        public bool Equals(Sheet obj)
        {
            // This comparer-free overload goes to ValueEquals for all fields. It does not use the
            // JSON comparisons of the comparer-taking overload above.
            return obj != null && HostIntake.ValueEquals(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            return obj is Sheet other && Equals(other);
        }
    }

    /// <summary>
    /// Captures one JSON node and turns a table name into a pair of that name and the table's rows.
    /// Mapping a list of table names through it yields name-to-rows pairs.
    /// </summary>
    internal sealed class RowsByTableClosure : FSharpFunc<string, Tuple<string, FSharpList<Row>>>
    {
        public JsonObject node;

        internal RowsByTableClosure(JsonObject node)
        {
            this.node = node;
        }

        /// <summary>
        /// For t = "lines" the result is ("lines", rowsOf(node, "lines")). The name is kept
        /// alongside the rows so the pair can be folded into a map.
        /// </summary>
        public override Tuple<string, FSharpList<Row>> Invoke(string t)
        {
            return new Tuple<string, FSharpList<Row>>(t, HostIntake.rowsOf(node, t));
        }
    }

    /// <summary>
    /// Captures a Sheet so a table name can be resolved through facts(sheet, table) inside a
    /// higher-order call.
    /// </summary>
    internal sealed class FactsLookupClosure : FSharpFunc<string, FSharpList<Row>>
    {
        public Sheet sheet;

        internal FactsLookupClosure(Sheet sheet)
        {
            this.sheet = sheet;
        }

        public override FSharpList<Row> Invoke(string table)
        {
            return HostIntake.facts(sheet, table);
        }
    }

    /// <summary>
    /// The fixed value is always the first argument to levenshtein and the candidate the second.
    /// Mapping a candidate list gives each candidate's distance from that same value.
    /// </summary>
    internal sealed class LevenshteinDistanceClosure : FSharpFunc<string, int>
    {
        public string value;

        internal LevenshteinDistanceClosure(string value)
        {
            this.value = value;
        }

        public override int Invoke(string c)
        {
            return HostIntake.levenshtein(value, c);
        }
    }

    /// <summary>
    /// A single shared instance is used because the closure carries no state.
    /// </summary>
    internal sealed class OrdinalComparerClosure : OptimizedClosures.FSharpFunc<string, string, int>
    {
        internal static readonly OrdinalComparerClosure Instance = new OrdinalComparerClosure();

        internal OrdinalComparerClosure()
        {
        }

        public override int Invoke(string a, string b)
        {
            // CompareOrdinal compares UTF-16 code units, not culture rules. "B" (66) therefore
            // sorts before "a" (97), and the order is the same on every machine.
            return string.CompareOrdinal(a, b);
        }
    }

    /// <summary>
    /// Binds the intake rules once so echo can be applied to each value of a sequence.
    /// </summary>
    internal sealed class EchoRuleClosure : FSharpFunc<string, string>
    {
        public IntakeRules Rules;

        internal EchoRuleClosure(IntakeRules rules)
        {
            Rules = rules;
        }

        public override string Invoke(string value)
        {
            return HostIntake.echo(Rules, value);
        }
    }

    /// <summary>
    /// Forwards each call unchanged to the wrapped function. This is the last stage of the
    /// two-argument curried wrapper below.
    /// </summary>
    internal sealed class ForwardStringFunc : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal ForwardStringFunc(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    internal sealed class CurriedForwardStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedForwardStringFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applying the first argument gives the inner function's partial result, which is wrapped
        /// again. Supplying a second argument then yields the same string as
        /// Inner.Invoke(a).Invoke(b).
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new ForwardStringFunc(next);
        }
    }

    /// <summary>
    /// Stateless singleton that projects a row to its "name" string.
    /// </summary>
    internal sealed class RowNameSelector : FSharpFunc<Row, string>
    {
        internal static readonly RowNameSelector Instance = new RowNameSelector();

        internal RowNameSelector()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.ReadString(row, "name");
        }
    }

    /// <summary>
    /// Like ApiKeySelector, EntityKeyMapper, EntityKeyExtractor and EntityKeyReader, this projects
    /// a row through entityKey, so all five give the same key for the same row.
    /// </summary>
    internal sealed class ActionKeySelector : FSharpFunc<Row, string>
    {
        internal static readonly ActionKeySelector Instance = new ActionKeySelector();

        internal ActionKeySelector()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.entityKey(row);
        }
    }

    internal sealed class ApiKeySelector : FSharpFunc<Row, string>
    {
        internal static readonly ApiKeySelector Instance = new ApiKeySelector();

        internal ApiKeySelector()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.entityKey(row);
        }
    }

    internal sealed class EntityKeyMapper : FSharpFunc<Row, string>
    {
        internal static readonly EntityKeyMapper Instance = new EntityKeyMapper();

        internal EntityKeyMapper()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.entityKey(row);
        }
    }

    internal sealed class EntityKeyExtractor : FSharpFunc<Row, string>
    {
        internal static readonly EntityKeyExtractor Instance = new EntityKeyExtractor();

        internal EntityKeyExtractor()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.entityKey(row);
        }
    }

    internal sealed class NameFieldSelector : FSharpFunc<Row, string>
    {
        internal static readonly NameFieldSelector Instance = new NameFieldSelector();

        internal NameFieldSelector()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.ReadString(row, "name");
        }
    }

    /// <summary>
    /// IdFieldSelector, IdFieldReader and IdFieldProjector each read the "id" string. Any of them
    /// yields the same value for a row.
    /// </summary>
    internal sealed class IdFieldSelector : FSharpFunc<Row, string>
    {
        internal static readonly IdFieldSelector Instance = new IdFieldSelector();

        internal IdFieldSelector()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.ReadString(row, "id");
        }
    }

    internal sealed class IdFieldReader : FSharpFunc<Row, string>
    {
        internal static readonly IdFieldReader Instance = new IdFieldReader();

        internal IdFieldReader()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.ReadString(row, "id");
        }
    }

    internal sealed class IdFieldProjector : FSharpFunc<Row, string>
    {
        internal static readonly IdFieldProjector Instance = new IdFieldProjector();

        internal IdFieldProjector()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.ReadString(row, "id");
        }
    }

    /// <summary>
    /// Pairs a row's "id" with its "src". The field order in the tuple is id first, source second.
    /// </summary>
    internal sealed class IdSourcePairSelector : FSharpFunc<Row, Tuple<string, string>>
    {
        internal static readonly IdSourcePairSelector Instance = new IdSourcePairSelector();

        internal IdSourcePairSelector()
        {
        }

        public override Tuple<string, string> Invoke(Row row)
        {
            return new Tuple<string, string>(HostIntake.ReadString(row, "id"), HostIntake.ReadString(row, "src"));
        }
    }

    /// <summary>
    /// Resolves an evidence reference to a source id using a captured map from line ids to source
    /// ids.
    /// </summary>
    internal sealed class LineSourceLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public FSharpMap<string, string> lineSource;

        internal LineSourceLookup(FSharpMap<string, string> lineSource)
        {
            this.lineSource = lineSource;
        }

        public override FSharpOption<string> Invoke(string ev)
        {
            // A reference starting with an upper-case "S", checked ordinally, is already a source
            // id and is returned as is. For example, "S3" gives Some "S3" without touching the
            // map.
            if (ev.StartsWith("S", StringComparison.Ordinal))
            {
                return FSharpOption<string>.Some(ev);
            }
            // Any other reference is looked up in the map. A reference the map does not contain
            // gives None rather than throwing.
            return MapModule.TryFind<string, string>(ev, lineSource);
        }
    }

    /// <summary>
    /// Captures one row so that optional string fields of its JSON object can be read by key. A
    /// missing or non-string field is left to optString to resolve.
    /// </summary>
    internal sealed class OptionalRowStringLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public Row row;

        internal OptionalRowStringLookup(Row row)
        {
            this.row = row;
        }

        public override FSharpOption<string> Invoke(string key)
        {
            return HostIntake.optString(row.jsonObj, key);
        }
    }

    internal sealed class EntityKeyReader : FSharpFunc<Row, string>
    {
        internal static readonly EntityKeyReader Instance = new EntityKeyReader();

        internal EntityKeyReader()
        {
        }

        public override string Invoke(Row row)
        {
            return HostIntake.entityKey(row);
        }
    }

    internal sealed class ForwardStringFuncTwo : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal ForwardStringFuncTwo(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    internal sealed class CurriedForwardStringFuncTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedForwardStringFuncTwo(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new ForwardStringFuncTwo(next);
        }
    }

    /// <summary>
    /// Three-argument curried wrapper. Each application wraps the inner function's partial result,
    /// so after three strings the outcome equals the inner function applied to all three.
    /// </summary>
    internal sealed class ConflictMessageFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal ConflictMessageFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new CurriedForwardStringFuncTwo(next);
        }
    }

    internal sealed class ForwardStringFuncThree : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal ForwardStringFuncThree(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Second stage of CurriedForwardStringFuncFive. It wraps the partial result so that the last
    /// string is forwarded by ForwardStringFuncThree.
    /// </summary>
    internal sealed class CurriedForwardStringFuncFour : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedForwardStringFuncFour(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new ForwardStringFuncThree(next);
        }
    }

    /// <summary>
    /// Same shape as ConflictMessageFormatter: three strings supplied one at a time and forwarded
    /// to the inner function.
    /// </summary>
    internal sealed class CurriedForwardStringFuncFive : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedForwardStringFuncFive(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new CurriedForwardStringFuncFour(next);
        }
    }

    /// <summary>
    /// Builds an unordered set from a row's "a" and "b" values. Rows ("x", "y") and ("y", "x") give
    /// equal sets, so the two orders count as one pair. If "a" equals "b", the set has a single
    /// element.
    /// </summary>
    internal sealed class MutexSetSelector : FSharpFunc<Row, FSharpSet<string>>
    {
        internal static readonly MutexSetSelector Instance = new MutexSetSelector();

        internal MutexSetSelector()
        {
        }

        public override FSharpSet<string> Invoke(Row row)
        {
            return new FSharpSet<string>(FSharpList<string>.Cons(HostIntake.ReadString(row, "a"), FSharpList<string>.Cons(HostIntake.ReadString(row, "b"), FSharpList<string>.Empty)));
        }
    }

    /// <summary>
    /// Used on (set, count) pairs after grouping. A count of 1 is dropped and a count of 2 or more
    /// is kept, so only pairs that occur more than once remain.
    /// </summary>
    internal sealed class RepeatedPairFilter : FSharpFunc<Tuple<FSharpSet<string>, int>, bool>
    {
        internal static readonly RepeatedPairFilter Instance = new RepeatedPairFilter();

        internal RepeatedPairFilter()
        {
        }

        public override bool Invoke(Tuple<FSharpSet<string>, int> tupledArg)
        {
            int count = tupledArg.Item2;
            return count > 1;
        }
    }

    /// <summary>
    /// Returns the set unchanged, for operations that need a key projection when the element is
    /// itself the key.
    /// </summary>
    internal sealed class IdentitySetFunc : FSharpFunc<FSharpSet<string>, FSharpSet<string>>
    {
        internal static readonly IdentitySetFunc Instance = new IdentitySetFunc();

        internal IdentitySetFunc()
        {
        }

        public override FSharpSet<string> Invoke(FSharpSet<string> x)
        {
            return x;
        }
    }

    internal sealed class ForwardIndexStringFunc : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal ForwardIndexStringFunc(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Curried wrapper taking a string and then an index. It lets a "%s ... %d" formatter be
    /// applied with InvokeFast in one call.
    /// </summary>
    internal sealed class CurriedIndexStringFunc : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        internal CurriedIndexStringFunc(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new ForwardIndexStringFunc(next);
        }
    }

    /// <summary>
    /// Checks one element of a row's fields array. It captures the rules, the findings list, the
    /// labeler and the row, and is invoked with the element's index and node.
    /// </summary>
    internal sealed class FieldChecker : OptimizedClosures.FSharpFunc<int, JsonNode, Unit>
    {
        public IntakeRules Rules;
        public List<Finding> @out;
        public FSharpFunc<string, string> Labeler;
        public Row row;

        internal FieldChecker(IntakeRules rules, List<Finding> @out, FSharpFunc<string, string> labeler, Row row)
        {
            Rules = rules;
            this.@out = @out;
            Labeler = labeler;
            this.row = row;
        }

        public override Unit Invoke(int index, JsonNode field)
        {
            // Elements that are not JSON objects, including null entries, are skipped and produce
            // no finding.
            if (field is JsonObject fieldObject)
            {
                FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s/fields/%d/name"));
                // Builds the JSON-style path of the field's name. For example, a row path "P" and
                // index 2 give "P/fields/2/name".
                string path = FSharpFunc<string, int>.InvokeFast<string>(new CurriedIndexStringFunc(format), HostIntake.rowPath(row), index);
                FSharpOption<string> nameOption = HostIntake.optString(fieldObject, "name");
                // A missing or non-string name becomes the empty string, so the identifier check
                // still runs for that field instead of being skipped.
                string name = nameOption != null ? nameOption.Value : "";
                // The list passed here is the same List instance given to the constructor, so
                // whatever the report adds is visible to the caller that owns it.
                HostIntake.ReportInvalidIdentifier(Rules, @out, Labeler, path, name);
                return null;
            }
            return null;
        }
    }

    internal sealed class ForwardStringFuncFour : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal ForwardStringFuncFour(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-argument curried wrapper. The second string is forwarded by ForwardStringFuncFour, so
    /// the result equals the inner function applied to both strings.
    /// </summary>
    internal sealed class CurriedForwardStringFuncSix : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedForwardStringFuncSix(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new ForwardStringFuncFour(next);
        }
    }
}
