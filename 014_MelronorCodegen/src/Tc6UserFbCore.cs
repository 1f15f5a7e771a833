/*
 * Appends XML elements for four graphical network elements to a shared StringBuilder: contacts,
 * coils, input variables and output variables. Every writer first increments the localId and
 * executionOrderId counters held in FSharpRef cells, so the same two cells must be passed through
 * a whole body to keep the ids unique and in emission order. Elements with an input pin (contact,
 * coil, outVariable) hand their incoming wiring to AppendConnectionPointIn, using the caller's
 * sources list. Their output pins sit at the element's right edge: x 80 for contacts and coils, x
 * 90 for variables. Names and expressions pass through VendorUserFbIr.xmlEscape before being
 * written. Contact, coil and inVariable return their new localId so later elements can list it as
 * a connection source.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using int32 = System.Int32;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class Tc6UserFbCore
{
    /// <summary>
    /// Emits one contact element and returns its localId. Both pins use pinMidY as their relative
    /// y, so the wire enters and leaves at the same height and the rung stays straight. Example:
    /// with nextLocalId at 4 and nextExecOrder at 2, the element gets localId 5 and
    /// executionOrderId 3, and the method returns 5.
    /// </summary>
    internal static int WriteContact(string indent, int contactH, int pinMidY, System.Text.StringBuilder sb, Microsoft.FSharp.Core.FSharpRef<int> nextLocalId, Microsoft.FSharp.Core.FSharpRef<int> nextExecOrder, int x, int y, bool isNo, string varName, Microsoft.FSharp.Collections.FSharpList<Tuple<int, Microsoft.FSharp.Core.FSharpOption<string>>> sources)
    {
        // Incrementing before reading means the id issued is one above the counter's prior value,
        // and the counter ends holding the last id used. A following call therefore cannot reuse
        // this id.
        nextLocalId.contents = nextLocalId.contents + 1;
        var lid = nextLocalId.contents;
        nextExecOrder.contents = nextExecOrder.contents + 1;
        var eoId = nextExecOrder.contents;
        // isNo set to true writes negated="false", and isNo set to false writes negated="true". No
        // other attribute depends on this flag.
        var negStr = (isNo ? "false" : "true");
        // The width is fixed at 80 while the height comes from contactH. The connectionPointOut
        // written below uses the same 80 as its x, so changing one without the other would detach
        // the output pin from the right edge.
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int32, string, int32, int32>>("%s<contact localId=\"%d\" negated=\"%s\" width=\"80\" height=\"%d\" executionOrderId=\"%d\">\n")).Invoke(indent).Invoke(lid).Invoke(negStr).Invoke(contactH).Invoke(eoId));
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int32, int32>>("%s  <position x=\"%d\" y=\"%d\"/>\n")).Invoke(indent).Invoke(x).Invoke(y));
        // The input pin is written at relative x 0, the left edge, and nested two spaces deeper
        // than the element. The sources list is passed through unchanged, so what it holds decides
        // what this contact is wired to.
        AppendConnectionPointIn(sb, (indent + "  "), 0, pinMidY, sources);
        // The indent string is supplied three times because the format places it on each of the
        // three emitted lines.
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string, int32, string>>("%s  <connectionPointOut>\n%s    <relPosition x=\"80\" y=\"%d\"/>\n%s  </connectionPointOut>\n")).Invoke(indent).Invoke(indent).Invoke(pinMidY).Invoke(indent));
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("%s  <variable>%s</variable>\n")).Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(varName)));
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%s</contact>\n")).Invoke(indent));
        // Callers use this id as the source entry when wiring the next element in the rung.
        return lid;
    }
    /// <summary>
    /// Emits one coil element and returns its localId, following the same layout and counter steps
    /// as WriteContact. Here negated is always "false" and storage is always "none", so no caller
    /// input changes either attribute.
    /// </summary>
    internal static int WriteCoil(string indent, int contactH, int pinMidY, System.Text.StringBuilder sb, Microsoft.FSharp.Core.FSharpRef<int> nextLocalId, Microsoft.FSharp.Core.FSharpRef<int> nextExecOrder, int x, int y, string varName, Microsoft.FSharp.Collections.FSharpList<Tuple<int, Microsoft.FSharp.Core.FSharpOption<string>>> sources)
    {
        nextLocalId.contents = nextLocalId.contents + 1;
        var lid = nextLocalId.contents;
        nextExecOrder.contents = nextExecOrder.contents + 1;
        var eoId = nextExecOrder.contents;
        // The width is fixed at 80 and the height comes from contactH, the same value contacts
        // use. A coil and a contact given the same inputs therefore have the same footprint.
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int32, int32, int32>>("%s<coil localId=\"%d\" negated=\"false\" storage=\"none\" width=\"80\" height=\"%d\" executionOrderId=\"%d\">\n")).Invoke(indent).Invoke(lid).Invoke(contactH).Invoke(eoId));
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int32, int32>>("%s  <position x=\"%d\" y=\"%d\"/>\n")).Invoke(indent).Invoke(x).Invoke(y));
        // The incoming wire attaches at relative x 0 and y pinMidY, mirroring the contact so that
        // wires between the two line up.
        AppendConnectionPointIn(sb, (indent + "  "), 0, pinMidY, sources);
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string, int32, string>>("%s  <connectionPointOut>\n%s    <relPosition x=\"80\" y=\"%d\"/>\n%s  </connectionPointOut>\n")).Invoke(indent).Invoke(indent).Invoke(pinMidY).Invoke(indent));
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("%s  <variable>%s</variable>\n")).Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(varName)));
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%s</coil>\n")).Invoke(indent));
        return lid;
    }
    /// <summary>
    /// Emits an inVariable with only an output pin, since it has no incoming wiring, and returns
    /// its localId for use as a source. It still consumes one executionOrderId like the other
    /// writers.
    /// </summary>
    internal static int WriteInVariable(string indent, int inOutH, int inOutMidY, System.Text.StringBuilder sb, Microsoft.FSharp.Core.FSharpRef<int> nextLocalId, Microsoft.FSharp.Core.FSharpRef<int> nextExecOrder, int x, int y, string exprText)
    {
        nextLocalId.contents = nextLocalId.contents + 1;
        var lid = nextLocalId.contents;
        nextExecOrder.contents = nextExecOrder.contents + 1;
        var eoId = nextExecOrder.contents;
        // An empty expression is replaced by two single quotes, so the expression element is never
        // written empty. For example, "" becomes '' while "x + 1" is left as it is. Only the exact
        // empty string is replaced.
        var cleanExpr = ((exprText == "") ? "''" : exprText);
        // Variables are 90 wide rather than 80, and their height is taken from inOutH.
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int32, int32, int32>>("%s<inVariable localId=\"%d\" negated=\"false\" width=\"90\" height=\"%d\" executionOrderId=\"%d\">\n")).Invoke(indent).Invoke(lid).Invoke(inOutH).Invoke(eoId));
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int32, int32>>("%s  <position x=\"%d\" y=\"%d\"/>\n")).Invoke(indent).Invoke(x).Invoke(y));
        // The output pin sits at x 90, matching the width, and at y inOutMidY.
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string, int32, string>>("%s  <connectionPointOut>\n%s    <relPosition x=\"90\" y=\"%d\"/>\n%s  </connectionPointOut>\n")).Invoke(indent).Invoke(indent).Invoke(inOutMidY).Invoke(indent));
        // The substituted text, not the raw exprText, is what gets escaped and written.
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("%s  <expression>%s</expression>\n")).Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(cleanExpr)));
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%s</inVariable>\n")).Invoke(indent));
        return lid;
    }
    /// <summary>
    /// Emits an outVariable that only receives a connection, and returns nothing. Even so, it still
    /// advances both counters, so the ids given to any elements written after it move up by one.
    /// </summary>
    internal static void WriteOutVariable(string indent, int inOutH, int inOutMidY, System.Text.StringBuilder sb, Microsoft.FSharp.Core.FSharpRef<int> nextLocalId, Microsoft.FSharp.Core.FSharpRef<int> nextExecOrder, int x, int y, string exprText, Microsoft.FSharp.Collections.FSharpList<Tuple<int, Microsoft.FSharp.Core.FSharpOption<string>>> sources)
    {
        nextLocalId.contents = nextLocalId.contents + 1;
        var lid = nextLocalId.contents;
        nextExecOrder.contents = nextExecOrder.contents + 1;
        var eoId = nextExecOrder.contents;
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int32, int32, int32>>("%s<outVariable localId=\"%d\" negated=\"false\" width=\"90\" height=\"%d\" executionOrderId=\"%d\">\n")).Invoke(indent).Invoke(lid).Invoke(inOutH).Invoke(eoId));
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, int32, int32>>("%s  <position x=\"%d\" y=\"%d\"/>\n")).Invoke(indent).Invoke(x).Invoke(y));
        // The input pin goes at relative x 0 and y inOutMidY, so a source wired through an output
        // pin at the same mid y meets it on a straight line.
        AppendConnectionPointIn(sb, (indent + "  "), 0, inOutMidY, sources);
        // Unlike WriteInVariable, there is no empty-string substitution here, so an empty exprText
        // produces an empty expression element.
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("%s  <expression>%s</expression>\n")).Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(exprText)));
        // The closing tag takes the element's indent, keeping the same nesting as the opening line
        // written before the pins.
        sb.Append(PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%s</outVariable>\n")).Invoke(indent));
    }
}
