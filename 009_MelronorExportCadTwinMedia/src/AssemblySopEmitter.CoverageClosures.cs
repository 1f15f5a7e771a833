/*
 * These FSharpFunc subclasses act as closures for AssemblySopEmitter: they filter, map and format
 * F# lists of SOP steps and coverage rows. The mutex and zone builders filter the whole step list
 * for steps that belong to one constraint. They map those steps through a caller-supplied stepRef
 * and pass the refs to join to fill one SopCoverageRow. Other classes pick rows by kind, test
 * interlock expressions against coverage, take non-blank string entries from JSON objects, and
 * format pairs and schemas. Stateless classes share one static Instance; the others keep their
 * arguments in public fields set by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

public static partial class AssemblySopEmitter
{
    /// <summary>
    /// Predicate that matches a step whose workIdentifier equals either side of the mutex. For
    /// example, with Left "A" and Right "B", a step "B" fails the first test and passes the second.
    /// </summary>
    internal sealed class MutexStepMatcher : FSharpFunc<SopStep, bool>
    {
        public IrMutex Mutex;

        internal MutexStepMatcher(IrMutex mutex)
        {
            Mutex = mutex;
        }

        public override bool Invoke(SopStep s)
        {
            // string.Equals here is ordinal and case-sensitive, so "a" does not match a mutex side
            // named "A".
            if (string.Equals(s.workIdentifier, Mutex.Left)) return true;
            return string.Equals(s.workIdentifier, Mutex.Right);
        }
    }

    /// <summary>
    /// Maps one mutex to one "Mutex" coverage row whose witnesses come from allSteps. The step list
    /// and the ref function are captured once and reused for every mutex mapped.
    /// </summary>
    internal sealed class MutexCoverageBuilder : FSharpFunc<IrMutex, SopCoverageRow>
    {
        public FSharpList<SopStep> allSteps;
        public FSharpFunc<SopStep, string> stepRef;

        internal MutexCoverageBuilder(FSharpList<SopStep> allSteps, FSharpFunc<SopStep, string> stepRef)
        {
            this.allSteps = allSteps;
            this.stepRef = stepRef;
        }

        public override SopCoverageRow Invoke(IrMutex m)
        {
            // A fresh matcher is built per mutex; ListModule.Filter keeps the steps in their
            // original order, so refs appear in step order.
            var witnesses = ListModule.Filter(new MutexStepMatcher(m), allSteps);
            // The item text puts both sides around " <|> ", so Left "A" and Right "B" give "A <|>
            // B".
            return new SopCoverageRow("Mutex", $"{m.Left} <|> {m.Right}", join(ListModule.Map(stepRef, witnesses)));
        }
    }

    /// <summary>
    /// Predicate for steps whose work identifier is found by ContainsValue among the zone's
    /// Members.
    /// </summary>
    internal sealed class ZoneStepMatcher : FSharpFunc<SopStep, bool>
    {
        public IrZoneMutex Zone;

        internal ZoneStepMatcher(IrZoneMutex zone)
        {
            Zone = zone;
        }

        public override bool Invoke(SopStep s)
        {
            string work = s.workIdentifier;
            // The work identifier is passed to ContainsValue as both of its first two arguments.
            return ContainsValue(work, work, Zone.Members);
        }
    }

    /// <summary>
    /// Same pattern as MutexCoverageBuilder, but produces "ZoneMutex" rows from zone membership.
    /// </summary>
    internal sealed class ZoneCoverageBuilder : FSharpFunc<IrZoneMutex, SopCoverageRow>
    {
        public FSharpList<SopStep> allSteps;
        public FSharpFunc<SopStep, string> stepRef;

        internal ZoneCoverageBuilder(FSharpList<SopStep> allSteps, FSharpFunc<SopStep, string> stepRef)
        {
            this.allSteps = allSteps;
            this.stepRef = stepRef;
        }

        public override SopCoverageRow Invoke(IrZoneMutex z)
        {
            var witnesses = ListModule.Filter(new ZoneStepMatcher(z), allSteps);
            // Name "Cell1" with Capacity 2 gives the item "Cell1 (cap 2)".
            return new SopCoverageRow("ZoneMutex", $"{z.Name} (cap {z.Capacity})", join(ListModule.Map(stepRef, witnesses)));
        }
    }

    /// <summary>
    /// Keeps only steps with a strictly positive watchdogMillis, so zero or negative values are
    /// dropped.
    /// </summary>
    internal sealed class PositiveStepFilter : FSharpFunc<SopStep, bool>
    {
        internal static readonly PositiveStepFilter Instance = new PositiveStepFilter();

        internal PositiveStepFilter()
        {
        }

        public override bool Invoke(SopStep s) => s.watchdogMillis > 0;
    }

    /// <summary>
    /// Second stage of a curried int-int-to-string call: it forwards the second int to the function
    /// returned by the outer stage.
    /// </summary>
    internal sealed class IntStringWrapper : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntStringWrapper(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    internal sealed class IntCurryWrapper : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Outer;

        internal IntCurryWrapper(FSharpFunc<int, FSharpFunc<int, string>> outer)
        {
            Outer = outer;
        }

        /// <summary>
        /// Applies Outer to the first int and wraps the result, so calling with a and then b
        /// returns Outer.Invoke(a).Invoke(b).
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int value) => new IntStringWrapper(Outer.Invoke(value));
    }

    internal sealed class StepNameSelector : FSharpFunc<SopStep, string>
    {
        internal static readonly StepNameSelector Instance = new StepNameSelector();

        internal StepNameSelector()
        {
        }

        /// <summary>
        /// Projects a step to its work identifier.
        /// </summary>
        public override string Invoke(SopStep s) => s.workIdentifier;
    }

    /// <summary>
    /// Matches only rows of kind "Interlock" whose item equals expr exactly; rows of any other kind
    /// are rejected before the item is compared.
    /// </summary>
    internal sealed class InterlockExprMatcher : FSharpFunc<SopCoverageRow, bool>
    {
        public string expr;

        internal InterlockExprMatcher(string expr)
        {
            this.expr = expr;
        }

        public override bool Invoke(SopCoverageRow c)
        {
            if (string.Equals(c.kind, "Interlock")) return string.Equals(c.item, expr);
            return false;
        }
    }

    internal sealed class CoverageExprExists : FSharpFunc<string, bool>
    {
        public FSharpList<SopCoverageRow> coverage;

        internal CoverageExprExists(FSharpList<SopCoverageRow> coverage)
        {
            this.coverage = coverage;
        }

        /// <summary>
        /// True when at least one Interlock row carries this expression; an empty coverage list
        /// gives false.
        /// </summary>
        public override bool Invoke(string expr) => ListModule.Exists(new InterlockExprMatcher(expr), coverage);
    }

    internal sealed class StepListSelector : FSharpFunc<SopStep, FSharpList<string>>
    {
        internal static readonly StepListSelector Instance = new StepListSelector();

        internal StepListSelector()
        {
        }

        /// <summary>
        /// Returns the step's interlockIds list unchanged, so a collect over steps can flatten
        /// every step's ids.
        /// </summary>
        public override FSharpList<string> Invoke(SopStep s) => s.interlockIds;
    }

    internal sealed class TupleFirstSelector : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly TupleFirstSelector Instance = new TupleFirstSelector();

        internal TupleFirstSelector()
        {
        }

        /// <summary>
        /// Projects a pair to its first element.
        /// </summary>
        public override string Invoke(Tuple<string, string> pair) => pair.Item1;
    }

    /// <summary>
    /// Chooser over JSON object entries: it yields (key, trimmed text) for non-blank string values
    /// and None for every other entry.
    /// </summary>
    internal sealed class NonBlankJsonEntry : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, string>>>
    {
        internal static readonly NonBlankJsonEntry Instance = new NonBlankJsonEntry();

        internal NonBlankJsonEntry()
        {
        }

        public override FSharpOption<Tuple<string, string>> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            JsonNode node = kv.Value;
            // A JSON null arrives as a null JsonNode, so it is checked before GetValueKind is
            // called on it. Numbers, booleans, arrays and objects are rejected by the kind test.
            if (node == null || node.GetValueKind() != JsonValueKind.String) return null;
            string text = node.GetValue<string>().Trim();
            // Whitespace-only strings become "" after Trim and are dropped; "  x " becomes ("key",
            // "x").
            if (string.Equals(text, "")) return null;
            // Returning null above is F#'s None; only this branch yields Some.
            return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(kv.Key, text));
        }
    }

    internal sealed class FieldDescriptor : FSharpFunc<IrScalarField, string>
    {
        internal static readonly FieldDescriptor Instance = new FieldDescriptor();

        internal FieldDescriptor()
        {
        }

        /// <summary>
        /// Describes a field as its raw name and raw type, for example "Id: int".
        /// </summary>
        public override string Invoke(IrScalarField f) => string.Concat(f.RawName, ": ", f.RawTypeName);
    }

    internal sealed class ProductSchemaDescriber : FSharpFunc<IrProductSchema, string>
    {
        internal static readonly ProductSchemaDescriber Instance = new ProductSchemaDescriber();

        internal ProductSchemaDescriber()
        {
        }

        public override string Invoke(IrProductSchema p)
        {
            var fields = ListModule.Map(FieldDescriptor.Instance, p.Fields);
            // Fields "Id: int" and "Mass: float" on schema "Part" give "Part {Id: int, Mass:
            // float}"; a schema with no fields gives "Part {}".
            return string.Concat(p.Name, " {", string.Join(", ", fields), "}");
        }
    }

    internal sealed class InterlockRowFilter : FSharpFunc<SopCoverageRow, bool>
    {
        internal static readonly InterlockRowFilter Instance = new InterlockRowFilter();

        internal InterlockRowFilter()
        {
        }

        /// <summary>
        /// Keeps only rows whose kind is exactly "Interlock".
        /// </summary>
        public override bool Invoke(SopCoverageRow c) => string.Equals(c.kind, "Interlock");
    }

    internal sealed class MutexRowFilter : FSharpFunc<SopCoverageRow, bool>
    {
        internal static readonly MutexRowFilter Instance = new MutexRowFilter();

        internal MutexRowFilter()
        {
        }

        /// <summary>
        /// Keeps only rows whose kind is exactly "Mutex".
        /// </summary>
        public override bool Invoke(SopCoverageRow c) => string.Equals(c.kind, "Mutex");
    }

    internal sealed class KeyValueEqualsFormatter : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly KeyValueEqualsFormatter Instance = new KeyValueEqualsFormatter();

        internal KeyValueEqualsFormatter()
        {
        }

        /// <summary>
        /// Joins a pair as "key=value" with no spaces; the value is not escaped, so an "=" in
        /// either part carries through.
        /// </summary>
        public override string Invoke(Tuple<string, string> pair) => string.Concat(pair.Item1, "=", pair.Item2);
    }

    internal sealed class IntStringAdapter : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntStringAdapter(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Same forwarding as IntCurryWrapper: the first int goes to Outer and the returned function is
    /// wrapped in IntStringAdapter.
    /// </summary>
    internal sealed class IntCurryAdapter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Outer;

        internal IntCurryAdapter(FSharpFunc<int, FSharpFunc<int, string>> outer)
        {
            Outer = outer;
        }

        public override FSharpFunc<int, string> Invoke(int value) => new IntStringAdapter(Outer.Invoke(value));
    }

    internal sealed class PairEqualsFormatter : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly PairEqualsFormatter Instance = new PairEqualsFormatter();

        internal PairEqualsFormatter()
        {
        }

        /// <summary>
        /// Gives the same "key=value" output as KeyValueEqualsFormatter.
        /// </summary>
        public override string Invoke(Tuple<string, string> pair) => string.Concat(pair.Item1, "=", pair.Item2);
    }

    internal sealed class IntStringForwarder : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntStringForwarder(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Same two-stage forwarding as IntCurryWrapper, built from IntStringForwarder.
    /// </summary>
    internal sealed class IntCurryForwarder : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Outer;

        internal IntCurryForwarder(FSharpFunc<int, FSharpFunc<int, string>> outer)
        {
            Outer = outer;
        }

        public override FSharpFunc<int, string> Invoke(int value) => new IntStringForwarder(Outer.Invoke(value));
    }

    internal sealed class TupleEqualsFormatter : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly TupleEqualsFormatter Instance = new TupleEqualsFormatter();

        internal TupleEqualsFormatter()
        {
        }

        public override string Invoke(Tuple<string, string> pair) => string.Concat(pair.Item1, "=", pair.Item2);
    }

    internal sealed class IntStringRelay : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntStringRelay(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Same two-stage forwarding as IntCurryWrapper, built from IntStringRelay.
    /// </summary>
    internal sealed class IntCurryRelay : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Outer;

        internal IntCurryRelay(FSharpFunc<int, FSharpFunc<int, string>> outer)
        {
            Outer = outer;
        }

        public override FSharpFunc<int, string> Invoke(int value) => new IntStringRelay(Outer.Invoke(value));
    }

    internal sealed class PairAssignFormatter : FSharpFunc<Tuple<string, string>, string>
    {
        internal static readonly PairAssignFormatter Instance = new PairAssignFormatter();

        internal PairAssignFormatter()
        {
        }

        /// <summary>
        /// Gives the same "key=value" output as the other pair formatters above.
        /// </summary>
        public override string Invoke(Tuple<string, string> pair) => string.Concat(pair.Item1, "=", pair.Item2);
    }

    internal sealed class IntStringTail : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntStringTail(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Tail of a string-int-int chain: each int is forwarded in turn to the function held by the
    /// preceding stage.
    /// </summary>
    internal sealed class IntCurryTail : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal IntCurryTail(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int value) => new IntStringTail(Inner.Invoke(value));
    }

    internal sealed class StringIntCurryChain : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Outer;

        internal StringIntCurryChain(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> outer)
        {
            Outer = outer;
        }

        /// <summary>
        /// Applies Outer to the string and wraps the result, so the two ints that follow reach
        /// Outer.Invoke(s) through IntCurryTail.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value) => new IntCurryTail(Outer.Invoke(value));
    }

    internal sealed partial class FormatPartialStage3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
        /// <summary>
        /// Curried function that takes two strings and then two ints to produce a string; the
        /// constructor assigns it.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Outer;

        internal FormatPartialStage3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> outer)
        {
            Outer = outer;
        }
    }
}
