/*
 * Turns elements of an XML program export into the tuples, lists and maps a scan runner consumes.
 * Each step is a small function object, so it can be handed to F# list, seq and map operations.
 * AoiDefBuilder drives the main path: it splits a definition's parameter elements into inputs and
 * outputs, reads its local tags, gathers rungs from every routine, orders them by rung number and
 * parses each rung's text. RoutineBuilder applies the same ordering and parsing to a single
 * routine. Stateless steps share one static instance each, while readers that need typed defaults
 * or the known definitions reach the runner through a public @this field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
    internal sealed partial class InputParameterReader : FSharpFunc<XElement, Tuple<string, string, ScalarValue>>
    {
        public override Tuple<string, string, ScalarValue> Invoke(XElement p)
        {
            FSharpOption<string> nameOpt = xAttr(p, "Name");
            string name = nameOpt != null ? nameOpt.Value : "";
            FSharpOption<string> typeOpt = xAttr(p, "DataType");
            string dataType = typeOpt != null ? typeOpt.Value : "DINT";
            return new Tuple<string, string, ScalarValue>(name, dataType, @this.parseDecoratedDefault(p, dataType));
        }
    }

    internal sealed class InputParameterFilter : FSharpFunc<XElement, bool>
    {
        internal InputParameterFilter()
        {
        }

        /// <summary>
        /// Keeps only parameters whose Usage is exactly Input, excluding the one named EnableIn. An
        /// element with no Usage attribute, or any other usage such as Output, is rejected.
        /// Comparisons are exact, so casing must match.
        /// </summary>
        public override bool Invoke(XElement p)
        {
            FSharpOption<string> usage = xAttr(p, "Usage");
            if (usage != null && usage.Value == "Input")
            {
                FSharpOption<string> name = xAttr(p, "Name");
                return !(name != null && name.Value == "EnableIn");
            }
            return false;
        }

        /// <summary>
        /// The filter holds no state, so one shared instance serves every definition.
        /// </summary>
        internal static readonly InputParameterFilter InputParameterFilterInstance = new InputParameterFilter();
    }

    internal sealed partial class OutputParameterReader : FSharpFunc<XElement, Tuple<string, string, ScalarValue>>
    {
        /// <summary>
        /// Runner whose parseDecoratedDefault supplies the default value; it must be assigned
        /// before Invoke is called.
        /// </summary>
        public RockwellL5xScanRunner @this;

        /// <summary>
        /// Mirrors the input reader for output parameters, including the DINT fallback when
        /// DataType is absent.
        /// </summary>
        public override Tuple<string, string, ScalarValue> Invoke(XElement p)
        {
            FSharpOption<string> nameOpt = xAttr(p, "Name");
            string name = nameOpt != null ? nameOpt.Value : "";
            FSharpOption<string> typeOpt = xAttr(p, "DataType");
            string dataType = typeOpt != null ? typeOpt.Value : "DINT";
            return new Tuple<string, string, ScalarValue>(name, dataType, @this.parseDecoratedDefault(p, dataType));
        }
    }

    internal sealed class OutputParameterFilter : FSharpFunc<XElement, bool>
    {
        internal OutputParameterFilter()
        {
        }

        /// <summary>
        /// Keeps parameters whose Usage is Output, except EnableOut. Because Usage holds a single
        /// value, no parameter passes both this filter and the input filter.
        /// </summary>
        public override bool Invoke(XElement p)
        {
            FSharpOption<string> usage = xAttr(p, "Usage");
            if (usage != null && usage.Value == "Output")
            {
                FSharpOption<string> name = xAttr(p, "Name");
                return !(name != null && name.Value == "EnableOut");
            }
            return false;
        }

        internal static readonly OutputParameterFilter OutputParameterFilterInstance = new OutputParameterFilter();
    }

    internal sealed partial class LocalTagReader : FSharpFunc<XElement, Tuple<string, string, ScalarValue>>
    {
        public RockwellL5xScanRunner @this;

        /// <summary>
        /// Reads a local tag the same way parameters are read, but a missing DataType defaults to
        /// BOOL rather than DINT, and that type drives how the default is parsed.
        /// </summary>
        public override Tuple<string, string, ScalarValue> Invoke(XElement lt)
        {
            FSharpOption<string> nameOpt = xAttr(lt, "Name");
            string name = nameOpt != null ? nameOpt.Value : "";
            FSharpOption<string> typeOpt = xAttr(lt, "DataType");
            string dataType = typeOpt != null ? typeOpt.Value : "BOOL";
            return new Tuple<string, string, ScalarValue>(name, dataType, @this.parseDecoratedDefault(lt, dataType));
        }
    }

    internal sealed class RungTextParser : FSharpFunc<XElement, FSharpList<RllNode>>
    {
        internal RungTextParser()
        {
        }

        public override FSharpList<RllNode> Invoke(XElement r)
        {
            // Only the first Text child is used; any later ones are ignored.
            FSharpOption<XElement> textEl = ListModule.TryHead(xChildren(r, "Text"));
            // XElement.Value concatenates all text beneath the element, so CDATA content is
            // included. A rung with no Text child is parsed as an empty string rather than
            // skipped.
            string text = textEl != null ? textEl.Value.Value : "";
            return parseRllRung(text);
        }

        internal static readonly RungTextParser RungTextParserInstance = new RungTextParser();
    }

    internal sealed class RungNumberKey : FSharpFunc<XElement, int>
    {
        internal RungNumberKey()
        {
        }

        public override int Invoke(XElement r)
        {
            // Supplies the sort key for rung ordering.
            FSharpOption<string> number = xAttr(r, "Number");
            // A missing Number sorts as 0. A present but non-numeric Number makes ParseInt32 throw
            // instead of falling back.
            return LanguagePrimitives.ParseInt32(number != null ? number.Value : "0");
        }

        internal static readonly RungNumberKey RungNumberKeyInstance = new RungNumberKey();
    }

    internal sealed class RungSelector : FSharpFunc<XElement, FSharpList<XElement>>
    {
        internal RungSelector()
        {
        }

        public override FSharpList<XElement> Invoke(XElement r)
        {
            // Searches all descendants, not just direct children, so rungs nested at any depth
            // under the element are returned.
            return xDesc(r, "Rung");
        }

        internal static readonly RungSelector RungSelectorInstance = new RungSelector();
    }

    internal sealed partial class AoiDefBuilder : FSharpFunc<XElement, Tuple<string, RllAoiDef>>
    {
        public RockwellL5xScanRunner @this;

        public override Tuple<string, RllAoiDef> Invoke(XElement aEl)
        {
            FSharpOption<string> nameOpt = xAttr(aEl, "Name");
            string name = nameOpt != null ? nameOpt.Value : "";
            // Parameters are collected once and filtered twice, so each one ends up in inputs, in
            // outputs or in neither.
            FSharpList<XElement> parameters = xDesc(aEl, "Parameter");
            FSharpList<Tuple<string, string, ScalarValue>> inputs = ListModule.Map<XElement, Tuple<string, string, ScalarValue>>(
                new InputParameterReader(@this),
                ListModule.Filter<XElement>(InputParameterFilter.InputParameterFilterInstance, parameters));
            FSharpList<Tuple<string, string, ScalarValue>> outputs = ListModule.Map<XElement, Tuple<string, string, ScalarValue>>(
                new OutputParameterReader(@this),
                ListModule.Filter<XElement>(OutputParameterFilter.OutputParameterFilterInstance, parameters));
            // Local tags are found anywhere beneath the definition element, not only under a
            // particular container.
            FSharpList<Tuple<string, string, ScalarValue>> locals = ListModule.Map<XElement, Tuple<string, string, ScalarValue>>(
                new LocalTagReader(@this),
                xDesc(aEl, "LocalTag"));
            // Rungs from all routines are pooled before sorting, and the stable sort interleaves
            // them by number. For example, routine A with rungs 0 and 1 followed by routine B with
            // rung 0 gives A0, B0, A1. Equal numbers keep document order.
            FSharpList<FSharpList<RllNode>> rungs = ListModule.Map<XElement, FSharpList<RllNode>>(
                RungTextParser.RungTextParserInstance,
                ListModule.SortBy<XElement, int>(
                    RungNumberKey.RungNumberKeyInstance,
                    ListModule.Collect<XElement, XElement>(RungSelector.RungSelectorInstance, xDesc(aEl, "Routine"))));
            // The key repeats the definition name so callers can index definitions by the same
            // string the definition carries.
            return new Tuple<string, RllAoiDef>(name, new RllAoiDef(name, inputs, outputs, locals, rungs));
        }
    }

    internal sealed class TagChildSelector : FSharpFunc<XElement, FSharpList<XElement>>
    {
        internal TagChildSelector()
        {
        }

        public override FSharpList<XElement> Invoke(XElement ts)
        {
            // Unlike the rung selectors, this takes only direct Tag children, so tags nested
            // deeper are not collected.
            return xChildren(ts, "Tag");
        }

        internal static readonly TagChildSelector TagChildSelectorInstance = new TagChildSelector();
    }

    internal sealed partial class AoiTagMatcher : FSharpFunc<XElement, FSharpOption<Tuple<string, string>>>
    {
        public RockwellL5xScanRunner @this;

        /// <summary>
        /// Reports a tag only when its DataType names a known definition, yielding (tag name,
        /// definition name).
        /// </summary>
        public override FSharpOption<Tuple<string, string>> Invoke(XElement tEl)
        {
            FSharpOption<string> nameOpt = xAttr(tEl, "Name");
            string name = nameOpt != null ? nameOpt.Value : "";
            FSharpOption<string> typeOpt = xAttr(tEl, "DataType");
            string dataType = typeOpt != null ? typeOpt.Value : "";
            // aoiDefs must already hold the definitions when this runs; otherwise every tag is
            // rejected.
            if (MapModule.ContainsKey(dataType, @this.aoiDefs))
            {
                return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(name, dataType));
            }
            // A null FSharpOption is the None case, so unmatched tags drop out of a choose-style
            // pass.
            return null;
        }
    }

    internal sealed class PairProjector : FSharpFunc<Tuple<string, string, ScalarValue>, Tuple<string, string>>
    {
        internal PairProjector()
        {
        }

        /// <summary>
        /// Drops the parsed default, keeping just name and type.
        /// </summary>
        public override Tuple<string, string> Invoke(Tuple<string, string, ScalarValue> entry)
        {
            return new Tuple<string, string>(entry.Item1, entry.Item2);
        }

        internal static readonly PairProjector PairProjectorInstance = new PairProjector();
    }

    internal sealed class BoundFunc : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal BoundFunc(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        /// <summary>
        /// Forwards the argument unchanged to the wrapped function and returns its result.
        /// </summary>
        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    internal sealed class CurriedFunc : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;

        internal CurriedFunc(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        /// <summary>
        /// Applies the first argument, then wraps the resulting string-to-string function in a
        /// BoundFunc before returning it.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(int arg)
        {
            return new BoundFunc(InnerFunc.Invoke(arg));
        }
    }

    internal sealed class TriplePairProjector : FSharpFunc<Tuple<string, string, ScalarValue>, Tuple<string, string>>
    {
        internal TriplePairProjector()
        {
        }

        /// <summary>
        /// Same projection as PairProjector: keeps name and type and discards the value.
        /// </summary>
        public override Tuple<string, string> Invoke(Tuple<string, string, ScalarValue> entry)
        {
            return new Tuple<string, string>(entry.Item1, entry.Item2);
        }

        internal static readonly TriplePairProjector TriplePairProjectorInstance = new TriplePairProjector();
    }

    internal sealed class RoutineRungTextParser : FSharpFunc<XElement, FSharpList<RllNode>>
    {
        internal RoutineRungTextParser()
        {
        }

        public override FSharpList<RllNode> Invoke(XElement rg)
        {
            // Reads only the first Text child and treats a missing one as empty text, exactly like
            // RungTextParser.
            FSharpOption<XElement> textEl = ListModule.TryHead(xChildren(rg, "Text"));
            string text = textEl != null ? textEl.Value.Value : "";
            return parseRllRung(text);
        }

        internal static readonly RoutineRungTextParser RoutineRungTextParserInstance = new RoutineRungTextParser();
    }

    internal sealed class RoutineRungNumberKey : FSharpFunc<XElement, int>
    {
        internal RoutineRungNumberKey()
        {
        }

        public override int Invoke(XElement rg)
        {
            FSharpOption<string> number = xAttr(rg, "Number");
            // A missing Number sorts as 0, and a non-numeric one throws during parsing.
            return LanguagePrimitives.ParseInt32(number != null ? number.Value : "0");
        }

        internal static readonly RoutineRungNumberKey RoutineRungNumberKeyInstance = new RoutineRungNumberKey();
    }

    internal sealed class RoutineBuilder : FSharpFunc<XElement, Tuple<string, FSharpList<FSharpList<RllNode>>>>
    {
        internal RoutineBuilder()
        {
        }

        /// <summary>
        /// Builds (routine name, parsed rungs) for one routine. Rungs are ordered by Number within
        /// this routine only, and the stable sort keeps duplicate numbers in document order.
        /// </summary>
        public override Tuple<string, FSharpList<FSharpList<RllNode>>> Invoke(XElement rEl)
        {
            FSharpOption<string> nameOpt = xAttr(rEl, "Name");
            string name = nameOpt != null ? nameOpt.Value : "";
            FSharpList<FSharpList<RllNode>> rungs = ListModule.Map<XElement, FSharpList<RllNode>>(
                RoutineRungTextParser.RoutineRungTextParserInstance,
                ListModule.SortBy<XElement, int>(RoutineRungNumberKey.RoutineRungNumberKeyInstance, xDesc(rEl, "Rung")));
            return new Tuple<string, FSharpList<FSharpList<RllNode>>>(name, rungs);
        }

        internal static readonly RoutineBuilder RoutineBuilderInstance = new RoutineBuilder();
    }

    internal sealed class TupleScalarProjector : FSharpFunc<Tuple<string, string, ScalarValue>, Tuple<string, ScalarValue>>
    {
        internal TupleScalarProjector()
        {
        }

        /// <summary>
        /// Keeps name and value and discards the type, giving pairs ready for building a
        /// name-to-value map.
        /// </summary>
        public override Tuple<string, ScalarValue> Invoke(Tuple<string, string, ScalarValue> entry)
        {
            return new Tuple<string, ScalarValue>(entry.Item1, entry.Item3);
        }

        internal static readonly TupleScalarProjector TupleScalarProjectorInstance = new TupleScalarProjector();
    }

    internal sealed class IoTagNameFilter : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
    {
        internal IoTagNameFilter()
        {
        }

        /// <summary>
        /// Returns the name when it looks like an input point; the second tuple item is ignored.
        /// Local names must both start with Local: and contain :I., so Local:1:I.Data passes while
        /// Local:1:O.Data does not. Otherwise a name passes with an IO_V_, IO_IN_ or INPUT_ prefix.
        /// All checks are ordinal and therefore case-sensitive.
        /// </summary>
        public override FSharpOption<string> Invoke(Tuple<string, string> entry)
        {
            string name = entry.Item1;
            bool isIo = (name.StartsWith("Local:", StringComparison.Ordinal) && name.Contains(":I.", StringComparison.Ordinal))
                || name.StartsWith("IO_V_", StringComparison.Ordinal);
            if (isIo || name.StartsWith("IO_IN_", StringComparison.Ordinal) || name.StartsWith("INPUT_", StringComparison.Ordinal))
            {
                return FSharpOption<string>.Some(name);
            }
            return null;
        }

        internal static readonly IoTagNameFilter IoTagNameFilterInstance = new IoTagNameFilter();
    }

    internal sealed class EntryToTupleMapper : FSharpFunc<KeyValuePair<string, ScalarValue>, Tuple<string, ScalarValue>>
    {
        internal EntryToTupleMapper()
        {
        }

        public override Tuple<string, ScalarValue> Invoke(KeyValuePair<string, ScalarValue> pkv)
        {
            // Converts a dictionary entry into the tuple shape that MapModule.OfSeq expects.
            return new Tuple<string, ScalarValue>(pkv.Key, pkv.Value);
        }

        internal static readonly EntryToTupleMapper EntryToTupleMapperInstance = new EntryToTupleMapper();
    }

    internal sealed class TagMapConverter : FSharpFunc<KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>>>, Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>>>>
    {
        internal TagMapConverter()
        {
        }

        /// <summary>
        /// Turns one (tag name, (type, mutable values)) entry into the same shape with an immutable
        /// F# map. The map is built by enumerating the dictionary, so later changes to that
        /// dictionary are not reflected in it.
        /// </summary>
        public override Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>>> Invoke(KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>>> kv)
        {
            Tuple<string, Dictionary<string, ScalarValue>> value = kv.Value;
            FSharpMap<string, ScalarValue> values = MapModule.OfSeq(
                SeqModule.Map<KeyValuePair<string, ScalarValue>, Tuple<string, ScalarValue>>(
                    EntryToTupleMapper.EntryToTupleMapperInstance,
                    value.Item2));
            return new Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>>>(
                kv.Key,
                new Tuple<string, FSharpMap<string, ScalarValue>>(value.Item1, values));
        }

        internal static readonly TagMapConverter TagMapConverterInstance = new TagMapConverter();
    }

    internal sealed class EntryTupleConverter : FSharpFunc<KeyValuePair<string, ScalarValue>, Tuple<string, ScalarValue>>
    {
        internal EntryTupleConverter()
        {
        }

        public override Tuple<string, ScalarValue> Invoke(KeyValuePair<string, ScalarValue> kv)
        {
            // Same conversion as EntryToTupleMapper: the key becomes Item1 and the value becomes
            // Item2.
            return new Tuple<string, ScalarValue>(kv.Key, kv.Value);
        }

        internal static readonly EntryTupleConverter EntryTupleConverterInstance = new EntryTupleConverter();
    }

    public sealed partial class LockstepDivergence
    {
        /// <summary>
        /// Scan index for this record; it is exposed read-only through ScanIndex.
        /// </summary>
        internal long ScanIndexValue;

        internal string RoutineName;

        internal string ExpectedValue;

        internal string ActualValue;

        internal string Description;

        /// <summary>
        /// Read-only view of ScanIndexValue.
        /// </summary>
        public long ScanIndex
        {
            get { return ScanIndexValue; }
        }
    }
}
