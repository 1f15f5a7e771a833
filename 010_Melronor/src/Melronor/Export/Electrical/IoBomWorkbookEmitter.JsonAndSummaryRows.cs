/*
 * Converts electrical I/O allocation data into JSON nodes, HTML table fragments and string rows
 * for summary tables, each as a small FSharpFunc subclass that F# list and sequence functions can
 * take directly. Classes that hold no fields expose one static Instance that every call reuses.
 * The JSON mappers build (key, node) tuples, cons them into an F# list and hand that list to
 * EngineeringCommon.CreateJsonObject in cons order. The row builders return F# string lists whose
 * positions are the table's columns, so reordering a Cons chain moves data between columns. The
 * HTML helpers pass each value through WebUtility.HtmlEncode before wrapping it in markup.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Melronor.Export.Abstractions;

namespace Melronor.Export.Electrical
{
  public static partial class IoBomWorkbookEmitter
  {
    internal sealed partial class AllocationJsonMapper : FSharpFunc<ModuleAllocation, JsonNode>
    {
      /// <summary>
      /// Builds the allocation object from six fields: designation, kind, slot, part number, a
      /// terminal strip and a channel array. Only the terminal strip is not read from the
      /// allocation; it is derived from the kind. Channels go through positionJson one by one via
      /// SeqModule.Map, and the mapped sequence is passed to EngineeringCommon.array. An empty
      /// channel list still yields the "channels" key, holding whatever EngineeringCommon.array
      /// makes of an empty sequence.
      /// </summary>
      public override JsonNode Invoke(ModuleAllocation m)
      {
        string key = "designation";
        string partNumber = m.designationValue;
        JsonNodeOptions? options = null;
        Tuple<string, JsonNode> tuple = new Tuple<string, JsonNode>(key, JsonValue.Create(partNumber, options));
        string key2 = "kind";
        // The same local is reused for each string field in turn, so every value must be read
        // right before its tuple is built.
        partNumber = m.kindValue;
        string partNumber2 = partNumber;
        JsonNodeOptions? options2 = null;
        Tuple<string, JsonNode> tuple2 = new Tuple<string, JsonNode>(key2, JsonValue.Create(partNumber2, options2));
        string key3 = "slot";
        int i = m.slotValue;
        int num = i;
        JsonNodeOptions? options3 = null;
        Tuple<string, JsonNode> tuple3 = new Tuple<string, JsonNode>(key3, JsonValue.Create(num, options3));
        string key4 = "partNumber";
        partNumber = m.moduleValue.partNumberValue;
        string partNumber3 = partNumber;
        JsonNodeOptions? options4 = null;
        Tuple<string, JsonNode> tuple4 = new Tuple<string, JsonNode>(key4, JsonValue.Create(partNumber3, options4));
        string key5 = "terminalStrip";
        // The strip comes from RackSlotChannelAllocator.terminalStrip applied to the kind, so two
        // allocations of the same kind always get the same strip value.
        partNumber = RackSlotChannelAllocator.terminalStrip(m.kindValue);
        string partNumber4 = partNumber;
        JsonNodeOptions? options5 = null;
        Tuple<string, JsonNode> tuple5 = new Tuple<string, JsonNode>(key5, JsonValue.Create(partNumber4, options5));
        string key6 = "channels";
        FSharpList<ChannelPosition> fSharpList = m.channelsValue;
        // Cons order gives the key order designation, kind, slot, partNumber, terminalStrip,
        // channels; move a Cons to change where its key appears.
        return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(tuple, FSharpList<Tuple<string, JsonNode>>.Cons(tuple2, FSharpList<Tuple<string, JsonNode>>.Cons(tuple3, FSharpList<Tuple<string, JsonNode>>.Cons(tuple4, FSharpList<Tuple<string, JsonNode>>.Cons(tuple5, FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>(key6, EngineeringCommon.array(SeqModule.Map<ChannelPosition, JsonNode>(FSharpFunc<ChannelPosition, JsonNode>.FromConverter(c => positionJson(c)), fSharpList))), FSharpList<Tuple<string, JsonNode>>.Empty)))))));
      }

      /// <summary>
      /// The mapper holds no fields, so this one instance serves every allocation.
      /// </summary>
      internal static readonly AllocationJsonMapper Instance = new AllocationJsonMapper();
    }

    [Serializable]
    internal sealed class DoPairJson : FSharpFunc<DoChannelPair, JsonNode>
    {
      internal DoPairJson()
      {
      }

      /// <summary>
      /// Forwards each pair to pairJson, so the JSON shape for DO pairs is defined there and not in
      /// this class.
      /// </summary>
      public override JsonNode Invoke(DoChannelPair p)
      {
        return IoBomWorkbookEmitter.pairJson(p);
      }

      internal static readonly DoPairJson Instance = new DoPairJson();
    }

    [Serializable]
    internal sealed class ReasonTupleJsonMapper : FSharpFunc<Tuple<string, string, string>, JsonNode>
    {
      internal ReasonTupleJsonMapper()
      {
      }

      /// <summary>
      /// Turns a (left, right, reason) triple into an object with those three keys, in that order,
      /// each holding its string as given.
      /// </summary>
      public override JsonNode Invoke(Tuple<string, string, string> tupledArg)
      {
        string left = tupledArg.Item1;
        string right = tupledArg.Item2;
        string reason = tupledArg.Item3;
        JsonNodeOptions? options = null;
        Tuple<string, JsonNode> item = new Tuple<string, JsonNode>("left", JsonValue.Create(left, options));
        string key3 = "right";
        string text = right;
        JsonNodeOptions? options2 = null;
        Tuple<string, JsonNode> item2 = new Tuple<string, JsonNode>(key3, JsonValue.Create(text, options2));
        string key4 = "reason";
        text = reason;
        JsonNodeOptions? options3 = null;
        return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(item, FSharpList<Tuple<string, JsonNode>>.Cons(item2, FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>(key4, JsonValue.Create(text, options3)), FSharpList<Tuple<string, JsonNode>>.Empty))));
      }

      internal static readonly ReasonTupleJsonMapper Instance = new ReasonTupleJsonMapper();
    }

    [Serializable]
    internal sealed class InfrastructureJsonMapper : FSharpFunc<InfrastructureModule, JsonNode>
    {
      internal InfrastructureJsonMapper()
      {
      }

      /// <summary>
      /// The tag comes from infrastructureTag(i), not from a field, and the next four values are
      /// copied from the module. selectionBasis is added last.
      /// </summary>
      public override JsonNode Invoke(InfrastructureModule i)
      {
        string key = "tag";
        string infrastructureTag = IoBomWorkbookEmitter.infrastructureTag(i);
        JsonNodeOptions? options = null;
        Tuple<string, JsonNode> tuple = new Tuple<string, JsonNode>(key, JsonValue.Create(infrastructureTag, options));
        string key2 = "role";
        infrastructureTag = i.roleValue;
        string infrastructureTag2 = infrastructureTag;
        JsonNodeOptions? options2 = null;
        Tuple<string, JsonNode> tuple2 = new Tuple<string, JsonNode>(key2, JsonValue.Create(infrastructureTag2, options2));
        string key3 = "partNumber";
        infrastructureTag = i.partNumberValue;
        string infrastructureTag3 = infrastructureTag;
        JsonNodeOptions? options3 = null;
        Tuple<string, JsonNode> tuple3 = new Tuple<string, JsonNode>(key3, JsonValue.Create(infrastructureTag3, options3));
        string key4 = "manufacturer";
        infrastructureTag = i.manufacturerValue;
        string infrastructureTag4 = infrastructureTag;
        JsonNodeOptions? options4 = null;
        Tuple<string, JsonNode> tuple4 = new Tuple<string, JsonNode>(key4, JsonValue.Create(infrastructureTag4, options4));
        string key5 = "orderNumber";
        infrastructureTag = i.orderNumberValue;
        string infrastructureTag5 = infrastructureTag;
        JsonNodeOptions? options5 = null;
        Tuple<string, JsonNode> tuple5 = new Tuple<string, JsonNode>(key5, JsonValue.Create(infrastructureTag5, options5));
        string key6 = "selectionBasis";
        // Every infrastructure module gets this same selectionBasis value, whatever its role or
        // part number.
        string infrastructureTag6 = "CATALOG_PRESET";
        JsonNodeOptions? options6 = null;
        return EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(tuple, FSharpList<Tuple<string, JsonNode>>.Cons(tuple2, FSharpList<Tuple<string, JsonNode>>.Cons(tuple3, FSharpList<Tuple<string, JsonNode>>.Cons(tuple4, FSharpList<Tuple<string, JsonNode>>.Cons(tuple5, FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>(key6, JsonValue.Create(infrastructureTag6, options6)), FSharpList<Tuple<string, JsonNode>>.Empty)))))));
      }

      internal static readonly InfrastructureJsonMapper Instance = new InfrastructureJsonMapper();
    }

    [Serializable]
    internal sealed class LineJsonMapper : FSharpFunc<PowerBudgetLine, JsonNode>
    {
      internal LineJsonMapper()
      {
      }

      /// <summary>
      /// Forwards to lineJson, so the power budget JSON shape is defined there.
      /// </summary>
      public override JsonNode Invoke(PowerBudgetLine l)
      {
        return IoBomWorkbookEmitter.lineJson(l);
      }

      internal static readonly LineJsonMapper Instance = new LineJsonMapper();
    }

    [Serializable]
    internal sealed class HeaderCell : FSharpFunc<string, string>
    {
      internal HeaderCell()
      {
      }

      /// <summary>
      /// Encoding keeps header text from breaking the markup; for example "A&lt;B" becomes
      /// "&lt;th&gt;A&amp;lt;B&lt;/th&gt;".
      /// </summary>
      public override string Invoke(string h)
      {
        return "<th>" + WebUtility.HtmlEncode(h) + "</th>";
      }

      internal static readonly HeaderCell Instance = new HeaderCell();
    }

    [Serializable]
    internal sealed class CellFormatter : OptimizedClosures.FSharpFunc<int, string, string>
    {
      internal CellFormatter()
      {
      }

      /// <summary>
      /// Picks cell markup by zero-based column index. Index 0 is wrapped in code, 1 to 3 do not
      /// wrap, 4 is a status badge, 5 and 10 are chips, 7 is a path and 9 lists owners. Indices 6
      /// and 8, anything above 10, and negative indices fall to the plain default. As a
      /// two-argument optimized closure it can be handed to RowFormatter, where MapIndexed supplies
      /// the index and the value.
      /// </summary>
      public override string Invoke(int idx, string value)
      {
        string badgeClass;
        switch (idx)
        {
          case 0:
            return "<td class=\"col-id\"><code>" + WebUtility.HtmlEncode(value) + "</code></td>";
          case 1:
          case 2:
          case 3:
            return "<td class=\"col-nowrap\">" + WebUtility.HtmlEncode(value) + "</td>";
          case 4:
            // string.Equals is ordinal and case-sensitive, so only the exact text "TRUE" gets the
            // ok badge; "True", "true" or an empty value get the warn badge.
            badgeClass = string.Equals(value, "TRUE") ? "badge badge-ok" : "badge badge-warn";
            return string.Concat(new string[] { "<td class=\"col-nowrap\"><span class=\"", badgeClass, "\">", WebUtility.HtmlEncode(value), "</span></td>" });
          case 5:
          case 10:
            // Only the exact value "LOGICAL_UNBOUND" is shown muted; any other value, including an
            // empty one, gets the mono-chip style.
            badgeClass = string.Equals(value, "LOGICAL_UNBOUND") ? "badge badge-muted" : "mono-chip";
            return string.Concat(new string[] { "<td class=\"col-nowrap\"><span class=\"", badgeClass, "\">", WebUtility.HtmlEncode(value), "</span></td>" });
          case 7:
            return "<td class=\"col-path\">" + WebUtility.HtmlEncode(value) + "</td>";
          case 9:
            return "<td class=\"col-owners\">" + WebUtility.HtmlEncode(value) + "</td>";
          default:
            return "<td>" + WebUtility.HtmlEncode(value) + "</td>";
        }
      }

      internal static readonly CellFormatter Instance = new CellFormatter();
    }

    [Serializable]
    internal sealed class RowFormatter : FSharpFunc<FSharpList<string>, string>
    {
      /// <summary>
      /// Curried column-index-then-value function; it receives each cell's zero-based position, so
      /// it decides the style per column.
      /// </summary>
      public FSharpFunc<int, FSharpFunc<string, string>> cellHtml;

      internal RowFormatter(FSharpFunc<int, FSharpFunc<string, string>> cellHtml)
      {
        this.cellHtml = cellHtml;
      }

      public override string Invoke(FSharpList<string> cells)
      {
        // MapIndexed numbers cells from 0, so the fifth cell of a row reaches index 4 and is
        // rendered as a badge by CellFormatter.
        FSharpList<string> formatted = ListModule.MapIndexed<string, string>(cellHtml, cells);
        // Cells are joined with no separator; an empty cell list still yields "<tr></tr>".
        return "<tr>" + StringModule.Concat("", formatted) + "</tr>";
      }
    }

    [Serializable]
    internal sealed class CountRatioFormatter : FSharpFunc<int, string>
    {
      /// <summary>
      /// Holds the printf function already given its first integer; Invoke supplies the second one.
      /// </summary>
      public FSharpFunc<int, string> Formatter;

      internal CountRatioFormatter(FSharpFunc<int, string> formatter)
      {
        this.Formatter = formatter;
      }

      /// <summary>
      /// Passes the second integer to the wrapped formatter, which produces the final text.
      /// </summary>
      public override string Invoke(int value)
      {
        return Formatter.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class CountRatioFormatterFactory : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> Factory;

      internal CountRatioFormatterFactory(FSharpFunc<int, FSharpFunc<int, string>> factory)
      {
        this.Factory = factory;
      }

      /// <summary>
      /// Applies the first integer to the wrapped curried function and wraps the partial result.
      /// This lets FSharpFunc.InvokeFast apply both integers to this object.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int value)
      {
        FSharpFunc<int, string> formatter = Factory.Invoke(value);
        return new CountRatioFormatter(formatter);
      }
    }

    [Serializable]
    internal sealed class BoundChannelPredicate : FSharpFunc<ChannelPosition, bool>
    {
      internal BoundChannelPredicate()
      {
      }

      public override bool Invoke(ChannelPosition c)
      {
        // Ordinal, case-sensitive comparison: only a status of exactly "BOUND" counts, and any
        // other status or casing is left out.
        return string.Equals(c.statusValue, "BOUND");
      }

      internal static readonly BoundChannelPredicate Instance = new BoundChannelPredicate();
    }

    [Serializable]
    internal sealed class ChannelCountFunction : FSharpFunc<FSharpList<ChannelPosition>, int>
    {
      internal ChannelCountFunction()
      {
      }

      /// <summary>
      /// Returns the list length; an empty channel list gives 0.
      /// </summary>
      public override int Invoke(FSharpList<ChannelPosition> list)
      {
        return ListModule.Length<ChannelPosition>(list);
      }

      internal static readonly ChannelCountFunction Instance = new ChannelCountFunction();
    }

    [Serializable]
    internal sealed class AllocationSummaryRow : FSharpFunc<ModuleAllocation, FSharpList<string>>
    {
      internal AllocationSummaryRow()
      {
      }

      /// <summary>
      /// Builds an eight-cell summary row: designation, kind, slot, part number, description,
      /// bound-channel ratio, terminal strip and order number. The slot is formatted with the
      /// invariant culture, so it never picks up locale digit grouping.
      /// </summary>
      public override FSharpList<string> Invoke(ModuleAllocation m)
      {
        string designation = m.designationValue;
        string kind = m.kindValue;
        string slot = m.slotValue.ToString(null, CultureInfo.InvariantCulture);
        string partNumber = m.moduleValue.partNumberValue;
        string description = m.moduleValue.descriptionValue;
        // "%d / %d" yields a curried two-integer formatter. For example, 6 bound channels on an
        // 8-channel module give "6 / 8".
        FSharpFunc<int, FSharpFunc<int, string>> action = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("%d / %d"));
        CountRatioFormatterFactory ratio = new CountRatioFormatterFactory(action);
        // Only BOUND channels survive the filter, so source.Length is the used count in the
        // ratio's numerator. The denominator is the module's channelsPerModule, not the
        // allocation's channel list length.
        FSharpList<ChannelPosition> source = ListModule.Filter<ChannelPosition>(BoundChannelPredicate.Instance, m.channelsValue);
        return FSharpList<string>.Cons(designation, FSharpList<string>.Cons(kind, FSharpList<string>.Cons(slot, FSharpList<string>.Cons(partNumber, FSharpList<string>.Cons(description, FSharpList<string>.Cons(FSharpFunc<int, int>.InvokeFast<string>(ratio, source.Length, m.moduleValue.channelsPerModuleValue), FSharpList<string>.Cons(RackSlotChannelAllocator.terminalStrip(m.kindValue), FSharpList<string>.Cons(m.moduleValue.orderNumberValue, FSharpList<string>.Empty))))))));
      }

      internal static readonly AllocationSummaryRow Instance = new AllocationSummaryRow();
    }

    [Serializable]
    internal sealed class PairRatioFormatter : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Formatter;

      internal PairRatioFormatter(FSharpFunc<int, string> formatter)
      {
        this.Formatter = formatter;
      }

      public override string Invoke(int value)
      {
        return Formatter.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class PairRatioFormatterFactory : FSharpFunc<int, FSharpFunc<int, string>>
    {
      public FSharpFunc<int, FSharpFunc<int, string>> Factory;

      internal PairRatioFormatterFactory(FSharpFunc<int, FSharpFunc<int, string>> factory)
      {
        this.Factory = factory;
      }

      public override FSharpFunc<int, string> Invoke(int value)
      {
        FSharpFunc<int, string> formatter = Factory.Invoke(value);
        return new PairRatioFormatter(formatter);
      }
    }

    [Serializable]
    internal sealed class DoChannelPairRow : FSharpFunc<DoChannelPair, FSharpList<string>>
    {
      internal DoChannelPairRow()
      {
      }

      /// <summary>
      /// Builds a five-cell row: pair key, left work, right work, slot index, and the left and
      /// right pin indexes joined as a ratio string. For example, pins 3 and 4 give "3 / 4".
      /// Integers are written with the invariant culture.
      /// </summary>
      public override FSharpList<string> Invoke(DoChannelPair p)
      {
        string pairKey = p.pairKey;
        string leftWork = p.leftWork;
        string rightWork = p.rightWork;
        string slot = p.slotIndex.ToString(null, CultureInfo.InvariantCulture);
        FSharpFunc<int, FSharpFunc<int, string>> action = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("%d / %d"));
        return FSharpList<string>.Cons(pairKey, FSharpList<string>.Cons(leftWork, FSharpList<string>.Cons(rightWork, FSharpList<string>.Cons(slot, FSharpList<string>.Cons(FSharpFunc<int, int>.InvokeFast<string>(new PairRatioFormatterFactory(action), p.leftPinIndex, p.rightPinIndex), FSharpList<string>.Empty)))));
      }

      internal static readonly DoChannelPairRow Instance = new DoChannelPairRow();
    }

    [Serializable]
    internal sealed class DividerRowBuilder : FSharpFunc<Tuple<string, string, string>, FSharpList<string>>
    {
      internal DividerRowBuilder()
      {
      }

      /// <summary>
      /// Places a literal "-" in the first and fourth cells and the triple's items in the second,
      /// third and fifth. For example, ("a", "b", "c") becomes ["-", "a", "b", "-", "c"], matching
      /// a five-column table.
      /// </summary>
      public override FSharpList<string> Invoke(Tuple<string, string, string> tupledArg)
      {
        string item = tupledArg.Item1;
        string item2 = tupledArg.Item2;
        string item3 = tupledArg.Item3;
        return FSharpList<string>.Cons("-", FSharpList<string>.Cons(item, FSharpList<string>.Cons(item2, FSharpList<string>.Cons("-", FSharpList<string>.Cons(item3, FSharpList<string>.Empty)))));
      }

      internal static readonly DividerRowBuilder Instance = new DividerRowBuilder();
    }

    [Serializable]
    internal sealed class PowerBudgetRow : FSharpFunc<PowerBudgetLine, FSharpList<string>>
    {
      internal PowerBudgetRow()
      {
      }

      /// <summary>
      /// Builds a six-cell row: item name, quantity, mA per unit, scale factor, total mA and the
      /// basis text. The three numbers use "0.###" with ReportHelpers.inv, so at most three
      /// decimals are kept and trailing zeros are dropped. For example, 2.0 becomes "2", 12.5 stays
      /// "12.5" and 0.12345 becomes "0.123".
      /// </summary>
      public override FSharpList<string> Invoke(PowerBudgetLine p)
      {
        string itemName = p.itemName;
        string quantity = p.quantityCount.ToString(null, CultureInfo.InvariantCulture);
        double num = p.maPerUnit;
        // The local num is reused for each double in turn, so each value is formatted right after
        // it is read.
        string item = num.ToString("0.###", ReportHelpers.inv);
        num = p.scaleFactor;
        string item2 = num.ToString("0.###", ReportHelpers.inv);
        num = p.totalMilliamps;
        return FSharpList<string>.Cons(itemName, FSharpList<string>.Cons(quantity, FSharpList<string>.Cons(item, FSharpList<string>.Cons(item2, FSharpList<string>.Cons(num.ToString("0.###", ReportHelpers.inv), FSharpList<string>.Cons(p.basisText, FSharpList<string>.Empty))))));
      }

      internal static readonly PowerBudgetRow Instance = new PowerBudgetRow();
    }

    [Serializable]
    internal sealed class AddressDiagnosticRow : FSharpFunc<AddressLayoutDiagnostic, FSharpList<string>>
    {
      internal AddressDiagnosticRow()
      {
      }

      /// <summary>
      /// Seven cells in fixed order: code, subcode, severity, kind, address, logical path and
      /// message. The values are copied unencoded and unformatted.
      /// </summary>
      public override FSharpList<string> Invoke(AddressLayoutDiagnostic v)
      {
        return FSharpList<string>.Cons(v.codeValue, FSharpList<string>.Cons(v.subcodeValue, FSharpList<string>.Cons(v.severityValue, FSharpList<string>.Cons(v.kindValue, FSharpList<string>.Cons(v.addressValue, FSharpList<string>.Cons(v.logicalPathValue, FSharpList<string>.Cons(v.messageValue, FSharpList<string>.Empty)))))));
      }

      internal static readonly AddressDiagnosticRow Instance = new AddressDiagnosticRow();
    }

    [Serializable]
    internal sealed class AddressDiagnosticSummaryRow : FSharpFunc<AddressLayoutDiagnostic, FSharpList<string>>
    {
      internal AddressDiagnosticSummaryRow()
      {
      }

      /// <summary>
      /// Produces the same seven cells in the same order as AddressDiagnosticRow, but as a separate
      /// class, so changing one row layout leaves the other unchanged.
      /// </summary>
      public override FSharpList<string> Invoke(AddressLayoutDiagnostic v)
      {
        return FSharpList<string>.Cons(v.codeValue, FSharpList<string>.Cons(v.subcodeValue, FSharpList<string>.Cons(v.severityValue, FSharpList<string>.Cons(v.kindValue, FSharpList<string>.Cons(v.addressValue, FSharpList<string>.Cons(v.logicalPathValue, FSharpList<string>.Cons(v.messageValue, FSharpList<string>.Empty)))))));
      }

      internal static readonly AddressDiagnosticSummaryRow Instance = new AddressDiagnosticSummaryRow();
    }
  }
}
