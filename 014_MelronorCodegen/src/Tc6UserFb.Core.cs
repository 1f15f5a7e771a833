/*
 * Builds PLCopen TC6 XML fragments for user function blocks and computes the vertical layout that
 * their ladder networks need. The type and variable helpers write declaration markup.
 * CalcBoolTreeWidth and CalcNetworkWidth work out bottom y coordinates rather than horizontal
 * widths: the first for a contact tree, the second for a whole list of network statements. The
 * rail helpers append elements to a caller-owned StringBuilder. They draw element ids from a
 * shared FSharpRef counter, so every element written through them gets a distinct localId only if
 * all callers use the same counter.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class Tc6UserFbCore
{
  /// <summary>
  /// Maps a data type name to its TC6 type element, ignoring case, so "dint" and "DINT" both give
  /// &lt;DINT/&gt;. Any name not in the elementary list becomes a derived-type reference.
  /// </summary>
  internal static string tc6TypeElementXml(string dt)
  {
    string u = dt.ToUpperInvariant();
    if (string.Equals(u, "BOOL"))
      return "<BOOL/>";
    if (string.Equals(u, "BYTE"))
      return "<BYTE/>";
    if (string.Equals(u, "WORD"))
      return "<WORD/>";
    if (string.Equals(u, "DWORD"))
      return "<DWORD/>";
    if (string.Equals(u, "LWORD"))
      return "<LWORD/>";
    if (string.Equals(u, "SINT"))
      return "<SINT/>";
    if (string.Equals(u, "USINT"))
      return "<USINT/>";
    if (string.Equals(u, "INT"))
      return "<INT/>";
    if (string.Equals(u, "UINT"))
      return "<UINT/>";
    if (string.Equals(u, "DINT"))
      return "<DINT/>";
    if (string.Equals(u, "UDINT"))
      return "<UDINT/>";
    if (string.Equals(u, "LINT"))
      return "<LINT/>";
    if (string.Equals(u, "ULINT"))
      return "<ULINT/>";
    if (string.Equals(u, "REAL"))
      return "<REAL/>";
    if (string.Equals(u, "LREAL"))
      return "<LREAL/>";
    if (string.Equals(u, "TIME"))
      return "<TIME/>";
    // STRING is the only elementary type whose element name is written in lower case.
    if (string.Equals(u, "STRING"))
      return "<string/>";
    // The derived name is the upper-cased input, so "myStruct" is emitted as name="MYSTRUCT", with
    // XML escaping applied.
    return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("<derived name=\"%s\"/>")).Invoke(VendorUserFbIr.xmlEscape(u));
  }

  /// <summary>
  /// Appends one &lt;variable&gt; element at the given indent with its type child, then optional
  /// initialValue and documentation children in that order, and closes it. An option that is None
  /// or holds only whitespace is left out entirely.
  /// </summary>
  [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
  internal static void appendVarDeclXml(StringBuilder sb, string indent, string name, string dt, FSharpOption<string> addrOpt, FSharpOption<string> initOpt, FSharpOption<string> commentOpt)
  {
    // The attribute text carries its own leading space, so an absent address leaves the tag as
    // <variable name="x">.
    string addrPart = (addrOpt != null && !string.IsNullOrWhiteSpace(addrOpt.Value)) ? PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(" address=\"%s\"")).Invoke(VendorUserFbIr.xmlEscape(addrOpt.Value)) : "";
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s<variable name=\"%s\"%s>\n")).Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(name)).Invoke(addrPart));
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s  <type>%s</type>\n")).Invoke(indent).Invoke(tc6TypeElementXml(dt)));
    if (initOpt != null && !string.IsNullOrWhiteSpace(initOpt.Value))
      sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s  <initialValue><simpleValue value=\"%s\"/></initialValue>\n")).Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(initOpt.Value)));
    // Comment text is escaped and wrapped in an XHTML-namespaced element inside documentation.
    if (commentOpt != null && !string.IsNullOrWhiteSpace(commentOpt.Value))
      sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s  <documentation><xhtml xmlns=\"http://www.w3.org/1999/xhtml\">%s</xhtml></documentation>\n")).Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(commentOpt.Value)));
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s</variable>\n")).Invoke(indent));
  }

  /// <summary>
  /// Returns the bottom y of a boolean contact tree drawn from y downward. A leaf, and an AND or OR
  /// with no children, all take 20 units.
  /// </summary>
  internal static int CalcBoolTreeWidth(int y, VendorBoolTree t)
  {
    // The fold starts at y + 20, so an AND is never shorter than a single leaf.
    if (t is VendorBoolTree.VBAnd andNode && !andNode.item.IsEmpty)
      return ListModule.Fold<VendorBoolTree, int>(new BoolTreeFoldStep(y), y + 20, andNode.item);
    if (t is VendorBoolTree.VBOr orNode && !orNode.item.IsEmpty)
    {
      // OR children stack vertically with a 4-unit gap, each starting where the previous one ended
      // plus 4. For two leaves at y = 0, acc goes 0 → 24 → 48, and the result is 44.
      if (!orNode.item.Tail.IsEmpty)
      {
        int acc = y;
        foreach (VendorBoolTree child in orNode.item)
          acc = CalcBoolTreeWidth(acc, child) + 4;
        // Removes the gap added after the last child, so the bottom sits flush with that child.
        return acc - 4;
      }
      // A single-child OR adds no spacing and takes exactly its child's extent.
      return CalcBoolTreeWidth(y, orNode.item.Head);
    }
    return y + 20;
  }

  /// <summary>
  /// AND branches sit side by side from the same y, so the tree ends below its deepest branch.
  /// </summary>
  internal sealed class BoolTreeFoldStep : OptimizedClosures.FSharpFunc<int, VendorBoolTree, int>
  {
    /// <summary>
    /// Starting y shared by every AND child during one fold. It is set once and never changed by
    /// Invoke.
    /// </summary>
    public int y;

    internal BoolTreeFoldStep(int y)
    {
      this.y = y;
    }

    /// <summary>
    /// Keeps the larger of the running bottom and this child's bottom.
    /// </summary>
    public override int Invoke(int acc, VendorBoolTree child)
    {
      int bottom = CalcBoolTreeWidth(y, child);
      return (acc < bottom) ? bottom : acc;
    }
  }

  /// <summary>
  /// Sums the heights of network statements, in list order, from a top margin of 20. The result is
  /// the y just past the last statement, and an empty list returns 20.
  /// </summary>
  internal static int CalcNetworkWidth(FSharpMap<string, VendorUserFbSpec> fbMap, FSharpList<VendorNetStmt> stmts, Unit unit)
  {
    int acc = 20;
    foreach (VendorNetStmt stmt in stmts)
    {
      switch (stmt.Tag)
      {
        case VendorNetStmt.Tags.VBoolCoil:
          {
            VendorNetStmt.VBoolCoil boolCoil = (VendorNetStmt.VBoolCoil)stmt;
            VendorBoolTree tree = boolCoil._tree;
            // The tree is measured from the current running y, and that start is then subtracted
            // to give its height. A single leaf gives 20, so the coil consumes 20 + 6 = 26.
            int justH = CalcBoolTreeWidth(acc, tree) - acc;
            // Coils are at least 20 tall even if the tree measures smaller.
            int bodyH = (20 < justH) ? justH : 20;
            int consumed = bodyH + 6;
            acc = acc + consumed;
            break;
          }
        case VendorNetStmt.Tags.VSysFunc1:
          // System function blocks have fixed heights that do not depend on their arguments.
          acc = acc + 42;
          break;
        case VendorNetStmt.Tags.VSysFunc2:
          acc = acc + 54;
          break;
        case VendorNetStmt.Tags.VUserFbCall:
          {
            VendorNetStmt.VUserFbCall userFbCall = (VendorNetStmt.VUserFbCall)stmt;
            string fbName = userFbCall._fbName;
            // The FSharpMap indexer throws if fbName has no spec, so every called block must be in
            // fbMap.
            VendorUserFbSpec spec = fbMap[fbName];
            // Each side counts one pin beyond the declared inputs or outputs.
            int paramCount = 1 + spec.specInputs.Length;
            int leftPinCount = paramCount;
            int outCount = 1 + spec.specOutputs.Length;
            int rightPinCount = outCount;
            int effectivePins = (leftPinCount < rightPinCount) ? rightPinCount : leftPinCount;
            // Six units per pin on the busier side plus 12, with a floor of 28. For example, 2
            // inputs and 1 output give max(3, 2) = 3 pins, so 30, and 36 consumed with the 6-unit
            // gap.
            int bodyH = effectivePins * 6 + 12;
            int bodyH1 = (28 < bodyH) ? bodyH : 28;
            int consumed = bodyH1 + 6;
            acc = acc + consumed;
            break;
          }
        default:
          // Any other statement kind is given a flat 16 units.
          acc = acc + 16;
          break;
      }
    }
    return acc;
  }

  /// <summary>
  /// Writes a connectionPointIn with its relative position and one connection per source, kept in
  /// list order. An empty list yields just the position.
  /// </summary>
  internal static void AppendConnectionPointIn(StringBuilder inSb, string connIndent, int relX, int relY, FSharpList<Tuple<int, FSharpOption<string>>> sources)
  {
    inSb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s<connectionPointIn>\n")).Invoke(connIndent));
    inSb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%s  <relPosition x=\"%d\" y=\"%d\"/>\n")).Invoke(connIndent).Invoke(relX).Invoke(relY));
    foreach (Tuple<int, FSharpOption<string>> source in sources)
    {
      FSharpOption<string> fp = source.Item2;
      int refId = source.Item1;
      // When the source names a formal parameter, it is added so the link targets a specific
      // output pin of the referenced element.
      if (fp != null)
        inSb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, int, string>>("%s  <connection refLocalId=\"%d\" formalParameter=\"%s\"/>\n")).Invoke(connIndent).Invoke(refId).Invoke(VendorUserFbIr.xmlEscape(fp.Value)));
      else
        inSb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s  <connection refLocalId=\"%d\"/>\n")).Invoke(connIndent).Invoke(refId));
    }
    inSb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s</connectionPointIn>\n")).Invoke(connIndent));
  }

  /// <summary>
  /// Appends a left power rail and returns the localId it used. The rail's x is colOffsetX + 10,
  /// which is read but not changed.
  /// </summary>
  internal static int AppendLeftPowerRail(string indent, int contactH, int pinMidY, StringBuilder sb, FSharpRef<int> nextLocalId, FSharpRef<int> colOffsetX, int y, int height)
  {
    // The counter is incremented before it is read, so the id is one more than the last id handed
    // out and is never reused by later calls.
    nextLocalId.contents = nextLocalId.contents + 1;
    int lpId = nextLocalId.contents;
    // Rail height is the larger of contactH and height, so a short network still gets a rail as
    // tall as one contact.
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%s<leftPowerRail localId=\"%d\" width=\"4\" height=\"%d\">\n")).Invoke(indent).Invoke(lpId).Invoke((contactH < height) ? height : contactH));
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%s  <position x=\"%d\" y=\"%d\"/>\n")).Invoke(indent).Invoke(colOffsetX.contents + 10).Invoke(y));
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s  <connectionPointOut formalParameter=\"none\">\n")).Invoke(indent));
    // The output pin sits at x = 4, the rail's right edge given its width of 4, at the caller's
    // pin midpoint.
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s    <relPosition x=\"4\" y=\"%d\"/>\n")).Invoke(indent).Invoke(pinMidY));
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s  </connectionPointOut>\n")).Invoke(indent));
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s</leftPowerRail>\n")).Invoke(indent));
    // Callers pass this id as refLocalId when connecting contacts to the rail.
    return lpId;
  }

  /// <summary>
  /// Appends a right power rail at an absolute x and y, taking an id from the same counter. Unlike
  /// the left rail, it does not return the id it used.
  /// </summary>
  internal static void AppendRightPowerRail(string indent, int contactH, int pinMidY, StringBuilder sb, FSharpRef<int> nextLocalId, int x, int y, int height, FSharpList<Tuple<int, FSharpOption<string>>> sources)
  {
    nextLocalId.contents = nextLocalId.contents + 1;
    int rpId = nextLocalId.contents;
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%s<rightPowerRail localId=\"%d\" width=\"4\" height=\"%d\">\n")).Invoke(indent).Invoke(rpId).Invoke((contactH < height) ? height : contactH));
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%s  <position x=\"%d\" y=\"%d\"/>\n")).Invoke(indent).Invoke(x).Invoke(y));
    // The input pin is at x = 0, the rail's left edge, and is wired to the given sources. The
    // indent goes two spaces deeper so it nests inside the rail element.
    AppendConnectionPointIn(sb, string.Concat(indent, "  "), 0, pinMidY, sources);
    sb.Append(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s</rightPowerRail>\n")).Invoke(indent));
  }
}
