/*
 * Splits the one program POU of a PLCopen-style XML document into several smaller program POUs,
 * each holding a run of consecutive ladder networks. parseProgram loads the bytes, ParsedProgramOf
 * finds the program, reads its interface sections and groups its LD body elements into networks by
 * their mapping data, and sliceOf works out each network's integer vertical extent. analyze checks
 * the policy limits, then planSegments packs the networks greedily into segments and
 * SegmentationPlanOf records why segmentation was or was not applied. render parses the same bytes
 * again, checks that the plan names the same program, and writes a new document with one POU per
 * segment, the program's variables as global groups and the segment instances on one task.
 * planJson and notSegmentableJson report the outcome as JSON, and the record types carry the data
 * between these steps with structural equality.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using Melronor.Export.Abstractions;

namespace Melronor.Export.PlcOpen
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class PlcOpenPouSegmenter
  {
    /// <summary>
    /// Exposes the shared default limits held in ExportConstants; analyze rejects any policy whose
    /// limits are below 1, so these values only work if both are at least 1.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static SegmentationPolicy defaultPolicy
    {
      get
      {
        return ExportConstants.PlcOpenDefaults2.DefaultSegmentationPolicy;
      }
    }

    /// <summary>
    /// Folds the slice's fields into one hash in reverse field order: at each step the running
    /// value is shifted left 6 and right 2, the field's hash is added, and a fixed constant is
    /// added, with int arithmetic wrapping silently. Null strings contribute 0, and the two lists
    /// are hashed through comp, so the result agrees with the comparer-based Equals on
    /// NetworkSlice.
    /// </summary>
    internal static int NetworkSliceHash(IEqualityComparer comp, NetworkSlice @this, Unit unitVar)
    {
      int num = 0;
      num = -1640531527 + (@this.maxY + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.minY + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.localIds.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.elements.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.stageId == null ? 0 : @this.stageId.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.networkIndex + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.networkId == null ? 0 : @this.networkId.GetHashCode()) + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Same folding scheme as NetworkSliceHash, applied to the seven PouSegment fields in reverse
    /// order; the networks list is hashed through comp, so each contained NetworkSlice is hashed by
    /// NetworkSliceHash in turn.
    /// </summary>
    internal static int PouSegmentHash(IEqualityComparer comp, PouSegment @this, Unit unitVar)
    {
      int num = 0;
      num = -1640531527 + (@this.externalVariables.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.ySpan + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.yOffset + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.networks.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.instanceName == null ? 0 : @this.instanceName.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.pouName == null ? 0 : @this.pouName.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.ordinal + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Every element lookup in this file and every element built by elx uses this namespace, so the
    /// rendered document's elements sit in the same namespace as the elements read from the input.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static XNamespace XmlNamespace
    {
      get
      {
        return ExportConstants.PlcOpenDefaults2.PlcOpenNamespace;
      }
    }

    /// <summary>
    /// Full name of the element inside addData/data that carries the networkId and stageId
    /// attributes ParsedProgramOf uses to cut the LD body into networks.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static XName mappingName
    {
      get
      {
        return ExportConstants.PlcOpenDefaults2.MappingName;
      }
    }

    /// <summary>
    /// All number parsing and formatting here goes through this culture, so a y of "12.5" parses
    /// the same way whatever the thread culture is, and rendered numbers always use "." as decimal
    /// point.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static CultureInfo InvariantCulture
    {
      get
      {
        return ExportConstants.PlcOpenDefaults2.InvariantCulture;
      }
    }

    /// <summary>
    /// Encoder for render's output bytes; the text written before encoding declares utf-8 in its
    /// XML declaration.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static UTF8Encoding utf8
    {
      get
      {
        return ExportConstants.PlcOpenDefaults2.Utf8NoBom;
      }
    }

    /// <summary>
    /// Pattern run over the text of variable and expression leaves to pick out candidate names that
    /// a network refers to.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex identifier
    {
      get
      {
        return ExportConstants.PlcOpenDefaults2.IdentifierPattern;
      }
    }

    /// <summary>
    /// NumberStyles.Float accepts surrounding whitespace, a leading sign, a decimal point and an
    /// exponent but no thousands separator: "12.5" gives Some 12.5, "1e2" gives Some 100, "1,000"
    /// and "abc" give None, which is returned as null.
    /// </summary>
    internal static FSharpOption<decimal> decimalOf(string text)
    {
      decimal value = 0m;
      if (decimal.TryParse(text, NumberStyles.Float, InvariantCulture, out value))
      {
        return FSharpOption<decimal>.Some(value);
      }
      return null;
    }

    /// <summary>
    /// DescendantsAndSelf includes the element itself and every nested position, so positions of
    /// pins and connection points inside an element also count toward its vertical extent.
    /// </summary>
    internal static FSharpList<XElement> positionsOf(XElement element)
    {
      return SeqModule.ToList(SeqModule.Filter(PositionElementFilter.Instance, element.DescendantsAndSelf()));
    }

    /// <summary>
    /// Turns the y values of an element's positions into an integer (top, end) range that always
    /// encloses every value. ys must be non-empty; yExtent checks this before calling. Example: ys
    /// [10.5, 40, 25.2], ownY 10.5 and height 50 give top 10, bottom 40, own bottom ceil(60.5) =
    /// 61, so the result is (10, 61).
    /// </summary>
    internal static FSharpOption<Tuple<int, int>> YRangeOf(decimal height, FSharpOption<decimal> ownY, FSharpList<decimal> ys, Unit unitVar)
    {
      if (ys.IsEmpty)
      {
        throw new ArgumentException(ErrorStrings.InputSequenceEmptyString, "list");
      }
      decimal lowest = ys.Head;
      foreach (decimal y in ys.Tail)
      {
        if (y < lowest)
        {
          lowest = y;
        }
      }
      // Floor rounds toward negative infinity, so a y of -2.5 gives a top of -3 and the range
      // still encloses it.
      int top = (int)Math.Floor(lowest);
      decimal highest = ys.Head;
      foreach (decimal y in ys.Tail)
      {
        if (y > highest)
        {
          highest = y;
        }
      }
      int bottom = (int)Math.Ceiling(highest);
      int extentEnd = bottom;
      // Without a direct position child the height is ignored, and the range ends at the lowest
      // position found anywhere in the subtree.
      if (ownY != null)
      {
        int ownBottom = (int)Math.Ceiling(ownY.Value + height);
        if (bottom < ownBottom)
        {
          extentEnd = ownBottom;
        }
      }
      // Always Some; the option type lets yExtent return None for elements that have no usable y
      // at all.
      return FSharpOption<Tuple<int, int>>.Some(new Tuple<int, int>(top, extentEnd));
    }

    /// <summary>
    /// Missing or unparsable height counts as 0. ownY comes only from the first direct position
    /// child, while ys collects the parsable y of every position in the subtree; positions with a
    /// missing or unparsable y are dropped by Choose.
    /// </summary>
    internal static FSharpOption<Tuple<int, int>> yExtent(XElement element)
    {
      FSharpOption<string> heightText = attributeText("height", element);
      FSharpOption<decimal> heightValue = heightText != null ? decimalOf(heightText.Value) : null;
      decimal height = heightValue != null ? heightValue.Value : 0m;
      FSharpOption<XElement> ownPosition = SeqModule.TryHead(element.Elements(XmlNamespace + "position"));
      FSharpOption<string> ownYText = ownPosition != null ? attributeText("y", ownPosition.Value) : null;
      FSharpOption<decimal> ownY = ownYText != null ? decimalOf(ownYText.Value) : null;
      FSharpList<decimal> ys = ListModule.Choose(PositionYParser.Instance, positionsOf(element));
      // An element with no usable y yields None, so sliceOf leaves it out of the network's extent
      // instead of treating it as lying at 0.
      if (ys.IsEmpty)
      {
        return null;
      }
      return YRangeOf(height, ownY, ys, null);
    }

    /// <summary>
    /// Builds one NetworkSlice from the elements ParsedProgramOf grouped under networkId. The
    /// extent is the smallest start and largest end over the elements that have one, and localIds
    /// keeps only localId attributes on the top-level elements that parse as long integers.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static NetworkSlice sliceOf(string networkId, string stageId, FSharpList<XElement> elements)
    {
      FSharpList<Tuple<int, int>> extents = ListModule.Choose(YExtentSelector.Instance, elements);
      FSharpList<long> localIds = ListModule.Choose(LocalIdParser.Instance, ListModule.Choose(LocalIdSelector.Instance, elements));
      int parsedIndex = 0;
      int networkIndex;
      // Only ids of the form "net_" plus an integer give an index, compared case-sensitively:
      // "net_17" gives 17, "NET_3" and "net_x" give -1. NumberStyles.Integer also accepts a sign
      // and surrounding whitespace, so "net_-4" gives -4.
      if (networkId.StartsWith("net_", StringComparison.Ordinal) && int.TryParse(networkId.Substring(4), NumberStyles.Integer, InvariantCulture, out parsedIndex))
      {
        networkIndex = parsedIndex;
      }
      else
      {
        networkIndex = -1;
      }
      // A network with no positioned element gets minY and maxY of 0, so in planSegments it
      // behaves as a zero-height network sitting at y 0.
      int minY = 0;
      if (!extents.IsEmpty)
      {
        FSharpList<int> starts = ListModule.Map(StartSelector.Instance, extents);
        minY = starts.Head;
        foreach (int y in starts.Tail)
        {
          if (y < minY)
          {
            minY = y;
          }
        }
      }
      int maxY = 0;
      if (!extents.IsEmpty)
      {
        FSharpList<int> ends = ListModule.Map(EndSelector.Instance, extents);
        maxY = ends.Head;
        foreach (int y in ends.Tail)
        {
          if (y > maxY)
          {
            maxY = y;
          }
        }
      }
      return new NetworkSlice(networkId, networkIndex, stageId, elements, localIds, minY, maxY);
    }

    /// <summary>
    /// Collects every name a network may refer to: each match of the identifier pattern in the text
    /// of variable or expression leaves among the descendants of the network's elements, followed
    /// by the instanceName of each block in the network. The sequence is lazy and keeps duplicates
    /// and non-variable names; PouSegmentFactory filters it against the declared variables and
    /// removes repeats.
    /// </summary>
    internal static IEnumerable<string> referencedNames(NetworkSlice slice)
    {
      IEnumerable<string> textReferences = SeqModule.Collect<XElement, IEnumerable<string>, string>(IdentifierReferences.Instance, SeqModule.Filter(VariableLeafFilter.Instance, SeqModule.Collect<XElement, IEnumerable<XElement>, XElement>(DescendantsSelector.Instance, slice.elements)));
      return SeqModule.Append(textReferences, SeqModule.Choose(InstanceNameSelector.Instance, SeqModule.Collect<XElement, IEnumerable<XElement>, XElement>(BlockDescendantsSelector.Instance, slice.elements)));
    }

    /// <summary>
    /// Returns the vertical span of a group of slices: largest maxY minus smallest minY. Slices
    /// (0..40) and (50..120) give 120 - 0 = 120. An empty list throws ArgumentException;
    /// SegmentationPlanOf guards against that and planSegments never builds an empty group.
    /// </summary>
    internal static int spanOf(FSharpList<NetworkSlice> items)
    {
      FSharpList<int> maxima = ListModule.Map(SliceMaxYSelector.Instance, items);
      if (maxima.IsEmpty)
      {
        throw new ArgumentException(ErrorStrings.InputSequenceEmptyString, "list");
      }
      int maxY = maxima.Head;
      foreach (int y in maxima.Tail)
      {
        if (y > maxY)
        {
          maxY = y;
        }
      }
      FSharpList<int> minima = ListModule.Map(SliceMinYSelector.Instance, items);
      if (minima.IsEmpty)
      {
        throw new ArgumentException(ErrorStrings.InputSequenceEmptyString, "list");
      }
      int minY = minima.Head;
      foreach (int y in minima.Tail)
      {
        if (y < minY)
        {
          minY = y;
        }
      }
      return maxY - minY;
    }

    /// <summary>
    /// Packs slices greedily in document order: a slice joins the current group unless the group
    /// would then hold more than maxNetworksPerPou networks or span more than maxYSpanPerPou, in
    /// which case the group is closed first. Example with limits 2 and 100 and slices A(0..30),
    /// B(30..60), C(60..90): B joins A for a span of 60, C would make three networks, so the groups
    /// are [A, B] and [C].
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static FSharpList<PouSegment> planSegments(SegmentationPolicy policy, string programName, FSharpList<NetworkSlice> slices, FSharpSet<string> variables)
    {
      List<FSharpList<NetworkSlice>> groups = new List<FSharpList<NetworkSlice>>();
      List<NetworkSlice> current = new List<NetworkSlice>();
      // The baseline for every segment's yOffset is the first slice's minY, not the smallest minY
      // over the whole program.
      int firstMinY = slices.IsEmpty ? 0 : slices.Head.minY;
      // Sentinel values so that the first Math.Min and Math.Max after a reset simply take the
      // joining slice's values.
      int currentMinY = int.MaxValue;
      int currentMaxY = int.MinValue;
      foreach (NetworkSlice slice in slices)
      {
        // No check is made for an empty group, so a slice that alone exceeds maxYSpanPerPou still
        // starts a group and ends up in a segment of its own.
        if (current.Count > 0)
        {
          int count = current.Count + 1;
          // The span tested is the one the group would have with the slice in it: a group covering
          // 0..80 and a slice at 70..130 give 130, which is over a limit of 100 and so closes the
          // group.
          int span = Math.Max(currentMaxY, slice.maxY) - Math.Min(currentMinY, slice.minY);
          if (count > policy.maxNetworksPerPou || span > policy.maxYSpanPerPou)
          {
            // ToList copies the group before Clear empties the working list, so the stored group
            // keeps its slices.
            groups.Add(SeqModule.ToList(current));
            current.Clear();
            currentMinY = int.MaxValue;
            currentMaxY = int.MinValue;
          }
        }
        current.Add(slice);
        currentMinY = Math.Min(currentMinY, slice.minY);
        currentMaxY = Math.Max(currentMaxY, slice.maxY);
      }
      // Closes the last open group; with no slices nothing is added and the plan gets no segments.
      if (current.Count > 0)
      {
        groups.Add(SeqModule.ToList(current));
      }
      // MapIndexed passes each group's zero-based position, which PouSegmentFactory turns into the
      // ordinal and the names.
      return SeqModule.ToList(SeqModule.MapIndexed<FSharpList<NetworkSlice>, PouSegment>(new PouSegmentFactory(programName, variables, firstMinY), groups));
    }

    /// <summary>
    /// Load errors pass through unchanged. analyze and render both parse through here, so from the
    /// same bytes they see the same networks in the same order.
    /// </summary>
    internal static FSharpResult<ParsedProgram, string> parseProgram(byte[] xmlBytes)
    {
      FSharpResult<XDocument, string> loaded = XmlSchemaVerifier.loadDocument(xmlBytes);
      if (loaded.IsError)
      {
        return FSharpResult<ParsedProgram, string>.NewError(loaded.ErrorValue);
      }
      return ParsedProgramOf(loaded, null);
    }

    /// <summary>
    /// Requires matchValue to be Ok; analyze checks this before calling. variables holds the name
    /// of every variable in every interface section, and planSegments uses it to decide which
    /// referenced names become external declarations of each segment.
    /// </summary>
    internal static FSharpResult<SegmentationPlan, string> SegmentationPlanOf(SegmentationPolicy policy, FSharpResult<ParsedProgram, string> matchValue, Unit unitVar)
    {
      ParsedProgram program = matchValue.ResultValue;
      FSharpList<NetworkSlice> slices = program.slices;
      FSharpList<string> names = ListModule.Choose(NameAttributeSelector.Instance, ListModule.Collect(ChildListSelector.Instance, program.programInterface));
      FSharpSet<string> variables = new FSharpSet<string>(names);
      FSharpList<PouSegment> segments = planSegments(policy, program.programName2, slices, variables);
      // Guarded because spanOf throws on an empty list.
      int totalYSpan = slices.IsEmpty ? 0 : spanOf(slices);
      // Exceeded is judged on the whole program: with a limit of 10 networks, 12 slices exceed it
      // even if their span is small.
      bool exceeded = slices.Length > policy.maxNetworksPerPou || totalYSpan > policy.maxYSpanPerPou;
      // Lists networks whose own span is strictly greater than maxYSpanPerPou; each such network
      // still goes into a segment, one that is over the span limit by itself.
      FSharpList<string> oversizedNetworks = ListModule.Map(NetworkIdSelector.Instance, ListModule.Filter(new OversizedNetworkFilter(policy), slices));
      string reason;
      // The checks run in order, so an empty program reports NO_NETWORKS before any limit is
      // looked at.
      if (slices.IsEmpty)
      {
        reason = "NO_NETWORKS";
      }
      else if (!exceeded)
      {
        reason = "WITHIN_SINGLE_POU_LIMITS";
      }
      else if (segments.Length < 2)
      {
        reason = "THRESHOLD_EXCEEDED_BUT_INDIVISIBLE";
      }
      else
      {
        reason = "THRESHOLD_EXCEEDED";
      }
      // Applied needs both an exceeded limit and a real split, so the indivisible case is reported
      // but not applied.
      bool applied = exceeded && segments.Length >= 2;
      // The B0 count is the number of networks whose stageId is exactly "B0"; planJson compares it
      // with the count in the first segment.
      return FSharpResult<SegmentationPlan, string>.NewOk(new SegmentationPlan(applied, reason, policy, program.programName2, slices.Length, totalYSpan, ListModule.Filter(B0StageFilter.Instance, slices).Length, oversizedNetworks, segments));
    }

    /// <summary>
    /// Public entry that builds a plan. Both limits are checked before the bytes are parsed, so an
    /// invalid policy is reported even when the document is unreadable, and every failure comes
    /// back as an Error string rather than an exception.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpResult<SegmentationPlan, string> analyze(SegmentationPolicy policy, byte[] xmlBytes)
    {
      if (policy.maxNetworksPerPou < 1)
      {
        return FSharpResult<SegmentationPlan, string>.NewError("MaxNetworksPerPou must be at least 1.");
      }
      if (policy.maxYSpanPerPou < 1)
      {
        return FSharpResult<SegmentationPlan, string>.NewError("MaxYSpanPerPou must be at least 1.");
      }
      FSharpResult<ParsedProgram, string> parsed = parseProgram(xmlBytes);
      if (parsed.IsError)
      {
        return FSharpResult<SegmentationPlan, string>.NewError(parsed.ErrorValue);
      }
      return SegmentationPlanOf(policy, parsed, null);
    }

    /// <summary>
    /// Returns a deep copy of element with every parsable y in it, nested positions included, moved
    /// up by yOffset; missing or unparsable y values are left alone and the source element is not
    /// changed. Decimal keeps the input's scale: "120.0" with offset 20 becomes "100.0", and
    /// "150.5" with offset 100 becomes "50.5".
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static XElement shiftedCopy(int yOffset, XElement element)
    {
      XElement copy = new XElement(element);
      // With a zero offset the copy keeps every y text as written instead of reformatting it
      // through decimal.
      if (yOffset != 0)
      {
        foreach (XElement position in positionsOf(copy))
        {
          FSharpOption<string> yText = attributeText("y", position);
          FSharpOption<decimal> y = yText != null ? decimalOf(yText.Value) : null;
          if (y != null)
          {
            decimal shifted = y.Value - Convert.ToDecimal(yOffset);
            position.SetAttributeValue(XName.Get("y"), shifted.ToString(InvariantCulture));
          }
        }
      }
      return copy;
    }

    /// <summary>
    /// Public entry that writes the segmented document. It parses the bytes again rather than
    /// taking a parsed program, so the plan must come from analyze over the same bytes; the name
    /// check below catches a plan made for another program, and any plan with segments is rendered,
    /// including one that was not applied.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpResult<byte[], string> render(byte[] xmlBytes, SegmentationPlan plan)
    {
      FSharpResult<ParsedProgram, string> parsed = parseProgram(xmlBytes);
      if (parsed.IsError)
      {
        return FSharpResult<byte[], string>.NewError(parsed.ErrorValue);
      }
      ParsedProgram program = parsed.ResultValue;
      // Ordinal, case-sensitive comparison, so "Main" and "MAIN" do not match.
      if (!string.Equals(program.programName2, plan.programName3))
      {
        // Curried formatter; the adapter applies the plan's name to the first %s and the
        // document's name to the second.
        FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Plan program '%s' does not match document program '%s'."));
        return FSharpResult<byte[], string>.NewError(FSharpFunc<string, string>.InvokeFast(new StringCurriedAdapter(format), plan.programName3, program.programName2));
      }
      // An empty plan would give a document with no POUs or instances, so it is refused.
      if (plan.segments.IsEmpty)
      {
        return FSharpResult<byte[], string>.NewError("Plan has no segments.");
      }
      XElement root = program.document.Root;
      XElement fileHeader = root.Element(XmlNamespace + "fileHeader");
      XElement contentHeader = root.Element(XmlNamespace + "contentHeader");
      // Both headers are copied into the output as they are, so a document missing either one
      // cannot be rendered.
      if (fileHeader == null || contentHeader == null)
      {
        return FSharpResult<byte[], string>.NewError("fileHeader or contentHeader is missing.");
      }
      return RenderDocument(plan, program, root, fileHeader, contentHeader, null);
    }

    /// <summary>
    /// Reads the single program POU: its name, its interface sections and its LD body cut into
    /// networks by the mapping data. An element without mapping joins the network before it.
    /// </summary>
    internal static FSharpResult<ParsedProgram, string> ParsedProgramOf(FSharpResult<XDocument, string> loaded, Unit unitVar)
    {
      // Requires loaded to be Ok; parseProgram returns its error before calling here.
      XDocument document = loaded.ResultValue;
      List<XElement> programs = new List<XElement>();
      // Descendants searches the whole document, so a program POU anywhere is found; POUs with any
      // other pouType, or none, are ignored.
      foreach (XElement pou in document.Descendants(XmlNamespace + "pou"))
      {
        FSharpOption<string> pouType = attributeText("pouType", pou);
        if (pouType != null && string.Equals(pouType.Value, "program")) programs.Add(pou);
      }
      // Zero programs and two or more programs are both refused, with the count found in the
      // message.
      if (programs.Count != 1)
      {
        return FSharpResult<ParsedProgram, string>.NewError($"Expected exactly one program POU, found {programs.Count.ToString(InvariantCulture)}.");
      }
      XElement program = programs[0];
      FSharpOption<string> programName = attributeText("name", program);
      if (programName == null)
      {
        return FSharpResult<ParsedProgram, string>.NewError("Program POU has no name.");
      }
      // Each child of interface becomes one section named by its local name and holding only its
      // variable children; a section with no variables is kept with an empty list and still
      // becomes an empty global group in RenderDocument.
      List<Tuple<string, FSharpList<XElement>>> sections = new List<Tuple<string, FSharpList<XElement>>>();
      XElement programInterface = program.Element(XmlNamespace + "interface");
      if (programInterface != null)
      {
        foreach (XElement section in programInterface.Elements())
        {
          sections.Add(new Tuple<string, FSharpList<XElement>>(section.Name.LocalName, SeqModule.ToList(section.Elements(XmlNamespace + "variable"))));
        }
      }
      // Only a ladder body under body/LD is accepted; a program with any other body language is
      // refused.
      XElement body = program.Element(XmlNamespace + "body")?.Element(XmlNamespace + "LD");
      if (body == null)
      {
        return FSharpResult<ParsedProgram, string>.NewError("Program POU has no LD body.");
      }
      List<Tuple<string, string, List<XElement>>> networks = new List<Tuple<string, string, List<XElement>>>();
      // Only direct children of LD are grouped; their nested content travels with them.
      foreach (XElement element in body.Elements())
      {
        XElement mapping = null;
        // The first data entry that contains a mapping element wins; later mapping elements on the
        // same element are not read.
        foreach (XElement data in element.Elements(XmlNamespace + "addData").Elements(XmlNamespace + "data"))
        {
          mapping = data.Element(mappingName);
          if (mapping != null) break;
        }
        FSharpOption<string> networkId = mapping != null ? attributeText("networkId", mapping) : null;
        // An element without a networkId joins the most recently created network, which is not
        // always the network of the element just before it: for A(net_1), B(net_2), C(net_1), D(no
        // mapping), D joins net_2.
        if (networkId == null)
        {
          if (networks.Count == 0)
          {
            // The body must start with a mapped element, otherwise there is no network to join.
            return FSharpResult<ParsedProgram, string>.NewError("LD element before any network mapping.");
          }
          networks[networks.Count - 1].Item3.Add(element);
          continue;
        }
        // Lookup by id, so elements of one network that are not next to each other still end up in
        // one network placed where its id first appeared; the search is linear in the number of
        // networks.
        Tuple<string, string, List<XElement>> network = networks.Find(n => string.Equals(n.Item1, networkId.Value));
        if (network == null)
        {
          // stageId is taken from the first mapping of a network only, and becomes "" when that
          // mapping has none.
          FSharpOption<string> stageId = attributeText("stageId", mapping);
          network = new Tuple<string, string, List<XElement>>(networkId.Value, stageId != null ? stageId.Value : "", new List<XElement>());
          networks.Add(network);
        }
        network.Item3.Add(element);
      }
      // Networks stay in first-appearance order, which is the order planSegments packs them and
      // the order the segments later run in.
      FSharpList<NetworkSlice> slices = SeqModule.ToList(networks.ConvertAll(n => sliceOf(n.Item1, n.Item2, SeqModule.ToList(n.Item3))));
      return FSharpResult<ParsedProgram, string>.NewOk(new ParsedProgram(document, programName.Value, SeqModule.ToList(sections), slices));
    }

    /// <summary>
    /// Builds the segmented document: one program POU per segment with external declarations of
    /// the names it uses, the program's variables as global groups, and the segment instances
    /// in plan order on the document's first task.
    /// </summary>
    internal static FSharpResult<byte[], string> RenderDocument(SegmentationPlan plan, ParsedProgram program, XElement root, XElement fileHeader, XElement contentHeader, Unit unitVar)
    {
      // Only the first configuration, resource and task are used; a present task implies the other
      // two exist, so testing task alone is enough.
      XElement configuration = root.Element(XmlNamespace + "instances")?.Element(XmlNamespace + "configurations")?.Element(XmlNamespace + "configuration");
      XElement resource = configuration?.Element(XmlNamespace + "resource");
      XElement task = resource?.Element(XmlNamespace + "task");
      if (task == null)
      {
        return FSharpResult<byte[], string>.NewError("The document has no configuration, resource and task to run the segments.");
      }
      // Maps each variable name to its declaration across all sections; when two sections declare
      // the same name, Map.ofList keeps the later one. The names in each segment's
      // externalVariables come from the same interface variables, so each resolves to a
      // declaration.
      FSharpMap<string, XElement> declarations = MapModule.OfList(ListModule.Choose(NamedElementSelector.Instance, ListModule.Collect(ElementListSelector.Instance, program.programInterface)));
      FSharpList<object> pous = ListModule.Map(new PouElementBuilder(plan, declarations), plan.segments);
      // One globalVars group per interface section, in section order, holding copies of the
      // declarations with their initial values.
      FSharpList<object> globalVars = ListModule.Map(GlobalVarsBuilder.Instance, program.programInterface);
      // Instances follow segment order, so within the one task the segments run in the order of
      // their networks.
      FSharpList<object> instances = ListModule.Map(PouInstanceBuilder.Instance, plan.segments);
      // Copies an element's attributes except namespace declarations, so only the namespaces of
      // the newly built elements are declared in the output.
      FSharpList<object> AttributesOf(XElement element) => ListModule.OfSeq<object>(SeqModule.Filter(NonNamespaceAttributeFilter.Instance, element.Attributes()));
      XElement dataTypes = root.Element(XmlNamespace + "types")?.Element(XmlNamespace + "dataTypes");
      // The new task keeps the old task's attributes but its children are only the segment
      // instances.
      XElement newTask = elx("task", ListModule.Append(AttributesOf(task), instances));
      // The resource holds the task followed by the global groups; the old resource's other
      // children are not copied.
      XElement newResource = elx("resource", ListModule.Append(AttributesOf(resource), FSharpList<object>.Cons(newTask, globalVars)));
      XElement newConfiguration = elx("configuration", ListModule.Append(AttributesOf(configuration), ListModule.Singleton<object>(newResource)));
      // The new root keeps the old root's attributes and holds copies of both headers, the types
      // with the original dataTypes or an empty one, and the new instances; other root children
      // are not carried over.
      XElement project = elx("project", ListModule.Append(AttributesOf(root), ListModule.OfArray(new object[]
      {
        new XElement(fileHeader),
        new XElement(contentHeader),
        elx("types", ListModule.OfArray(new object[]
        {
          dataTypes != null ? new XElement(dataTypes) : elx("dataTypes", FSharpList<object>.Empty),
          elx("pous", pous)
        })),
        elx("instances", ListModule.OfArray(new object[] { elx("configurations", ListModule.OfArray(new object[] { newConfiguration })) }))
      })));
      // XDocument.ToString leaves out the declaration, so it is written by hand ahead of the root.
      XDocument document = new XDocument(new XDeclaration("1.0", "utf-8", null), project);
      // Line endings are normalised to LF and a final newline is added, so the output bytes do not
      // depend on the platform's newline.
      string text = document.Declaration.ToString() + "\n" + document.ToString(SaveOptions.None).Replace("\r\n", "\n") + "\n";
      return FSharpResult<byte[], string>.NewOk(utf8.GetBytes(text));
    }

    /// <summary>The value of an unqualified attribute, or None when the element lacks it.</summary>
    internal static FSharpOption<string> attributeText(string name, XElement element)
    {
      // XName.Get without a namespace matches only an unqualified attribute; a prefixed attribute
      // with the same local name is not found.
      XAttribute attribute = element.Attribute(XName.Get(name));
      return attribute == null ? null : FSharpOption<string>.Some(attribute.Value);
    }

    /// <summary>An element in the TC6 namespace holding the given attributes and children.</summary>
    internal static XElement elx(string localName, FSharpList<object> content) =>
      new XElement(XmlNamespace + localName, SeqModule.ToArray(content));

    /// <summary>
    /// A variable as an external declaration: name, type and attributes are kept, the initial
    /// value is dropped because the owning program initialises it.
    /// </summary>
    internal static XElement declarationOnly(XElement variable)
    {
      // Deep copy, so removing the initial value leaves the program's own declaration intact.
      XElement copy = new XElement(variable);
      // Removes every initialValue child in the XmlNamespace; other children such as the type are
      // kept.
      copy.Elements(XmlNamespace + "initialValue").Remove();
      return copy;
    }

    /// <summary>Marks a segment POU with its place in the segmentation plan.</summary>
    internal static XElement segmentMarker(SegmentationPlan plan, PouSegment segment) =>
      new XElement(XName.Get("segment", "urn:melronor:pou-segment:1"),
        new XAttribute(XName.Get("program"), plan.programName3),
        new XAttribute(XName.Get("ordinal"), segment.ordinal.ToString(InvariantCulture)),
        new XAttribute(XName.Get("segments"), plan.segments.Length.ToString(InvariantCulture)),
        new XAttribute(XName.Get("networkFrom"), segment.networks.Head.networkId),
        new XAttribute(XName.Get("networkTo"), ListModule.Last(segment.networks).networkId),
        new XAttribute(XName.Get("yOffset"), segment.yOffset.ToString(InvariantCulture)));

    /// <summary>
    /// Wraps a string as a JSON value for the report fields.
    /// </summary>
    internal static JsonNode text(string value)
    {
      JsonNodeOptions? options = null;
      return JsonValue.Create(value, options);
    }

    /// <summary>
    /// Wraps an int as a JSON number for the report fields.
    /// </summary>
    internal static JsonNode number(int value)
    {
      JsonNodeOptions? options = null;
      return JsonValue.Create(value, options);
    }

    /// <summary>
    /// Builds the JSON report of a plan: fixed labels, the policy limits, the counts, and one
    /// object per segment. b0Placement reads SEG01_ONLY when the first segment holds every B0
    /// network, which includes plans with no B0 network at all: with 3 B0 networks, 3 in the first
    /// segment gives SEG01_ONLY, 2 gives the other label.
    /// </summary>
    public static JsonObject planJson(SegmentationPlan plan)
    {
      // SegmentJsonBuilder reads the first network of each segment, which is safe because
      // planSegments never makes an empty segment.
      IEnumerable<JsonNode> segmentNodes = SeqModule.Map(SegmentJsonBuilder.Instance, plan.segments);
      bool b0InFirstSegment;
      if (plan.segments.IsEmpty)
      {
        // With no segments there is nothing to place, so the first label is used.
        b0InFirstSegment = true;
      }
      else
      {
        b0InFirstSegment = ListModule.Filter(B0NetworkFilter.Instance, plan.segments.Head.networks).Length == plan.b0NetworkCount;
      }
      return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, JsonNode>[]
      {
        new Tuple<string, JsonNode>("schema", text("melronor-pou-segmentation-plan/1")),
        new Tuple<string, JsonNode>("policy", text("POU-SEGMENT-200R-28000Y/1")),
        new Tuple<string, JsonNode>("applied", JsonValue.Create(plan.applied)),
        new Tuple<string, JsonNode>("reason", text(plan.reason)),
        new Tuple<string, JsonNode>("maxNetworksPerPou", number(plan.policy2.maxNetworksPerPou)),
        new Tuple<string, JsonNode>("maxYSpanPerPou", number(plan.policy2.maxYSpanPerPou)),
        new Tuple<string, JsonNode>("programName", text(plan.programName3)),
        new Tuple<string, JsonNode>("networkCount", number(plan.networkCount)),
        new Tuple<string, JsonNode>("totalYSpan", number(plan.totalYSpan)),
        new Tuple<string, JsonNode>("b0NetworkCount", number(plan.b0NetworkCount)),
        new Tuple<string, JsonNode>("b0Placement", text(b0InFirstSegment ? "SEG01_ONLY" : "LEADING_SEGMENTS_ORDERED")),
        new Tuple<string, JsonNode>("segmentCount", number(plan.segments.Length)),
        new Tuple<string, JsonNode>("oversizedNetworks", EngineeringCommon.array(ListModule.Map(JsonTextMapper.Instance, plan.oversizedNetworks))),
        new Tuple<string, JsonNode>("executionOrder", text("SINGLE_TASK_POU_INSTANCE_ORDER")),
        new Tuple<string, JsonNode>("stProgramSplit", text("NOT_GENERATED_USE_NETWORK_RANGES")),
        new Tuple<string, JsonNode>("vendorIdeImport", text("NOT_RUN")),
        new Tuple<string, JsonNode>("physicalAcceptance", text("NOT_RUN")),
        new Tuple<string, JsonNode>("segments", EngineeringCommon.array(segmentNodes))
      }));
    }

    /// <summary>
    /// Report used when no plan can be made: the same schema and policy labels, applied false, a
    /// fixed reason, the caller's message as detail and a segment count of 0.
    /// </summary>
    public static JsonObject notSegmentableJson(string reason)
    {
      return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, JsonNode>[]
      {
        new Tuple<string, JsonNode>("schema", text("melronor-pou-segmentation-plan/1")),
        new Tuple<string, JsonNode>("policy", text("POU-SEGMENT-200R-28000Y/1")),
        new Tuple<string, JsonNode>("applied", JsonValue.Create(false)),
        new Tuple<string, JsonNode>("reason", text("NOT_SEGMENTABLE")),
        new Tuple<string, JsonNode>("detail", text(reason)),
        new Tuple<string, JsonNode>("segmentCount", number(0)),
        new Tuple<string, JsonNode>("vendorIdeImport", text("NOT_RUN")),
        new Tuple<string, JsonNode>("physicalAcceptance", text("NOT_RUN"))
      }));
    }

    /// <summary>
    /// The two limits a plan must respect; instances compare equal and order by maxNetworksPerPou
    /// first, then by maxYSpanPerPou.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SegmentationPolicy : IEquatable<SegmentationPolicy>, IStructuralEquatable, IComparable<SegmentationPolicy>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Inclusive count limit: a segment may hold exactly this many networks.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int maxNetworksPerPou;

      /// <summary>
      /// Inclusive span limit: checks use strictly greater, so a span equal to this value is
      /// allowed.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int maxYSpanPerPou;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public int MaxNetworksPerPou
      {
        [DebuggerNonUserCode]
        get
        {
          return this.maxNetworksPerPou;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public int MaxYSpanPerPou
      {
        [DebuggerNonUserCode]
        get
        {
          return this.maxYSpanPerPou;
        }
      }

      /// <summary>
      /// No range check here; analyze rejects limits below 1 before any planning.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SegmentationPolicy))]
      public SegmentationPolicy(int maxNetworksPerPou, int maxYSpanPerPou)
      {
        this.maxNetworksPerPou = maxNetworksPerPou;
        this.maxYSpanPerPou = maxYSpanPerPou;
      }

      /// <summary>
      /// %+A prints the record with field names.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SegmentationPolicy, string>, Unit, string, string, SegmentationPolicy>("%+A"))
          .Invoke(this);
      }

      /// <summary>
      /// A null instance orders before any non-null one. Example: (10, 500) against (10, 800) ties
      /// on the first field, then gives -1 on the second.
      /// </summary>
      public int CompareTo(SegmentationPolicy obj)
      {
        if ((object)this != null)
        {
          if (obj != null)
          {
            // (a > b) - (a < b) yields -1, 0 or 1 without the overflow that subtracting the two
            // ints could cause.
            int num = (maxNetworksPerPou > obj.maxNetworksPerPou ? 1 : 0) - (maxNetworksPerPou < obj.maxNetworksPerPou ? 1 : 0);
            if (num != 0)
            {
              return num;
            }
            return (maxYSpanPerPou > obj.maxYSpanPerPou ? 1 : 0) - (maxYSpanPerPou < obj.maxYSpanPerPou ? 1 : 0);
          }
          return 1;
        }
        return obj != null ? -1 : 0;
      }

      /// <summary>
      /// A value of another type throws InvalidCastException at the cast.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((SegmentationPolicy)obj);
      }

      /// <summary>
      /// The comparer is ignored because both fields are plain ints.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        return CompareTo((SegmentationPolicy)obj);
      }

      /// <summary>
      /// Hashes the span first and the count second using the same folding scheme as
      /// NetworkSliceHash; equal policies always hash equally.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if ((object)this != null)
        {
          int num = 0;
          num = -1640531527 + (maxYSpanPerPou + ((num << 6) + (num >> 2)));
          num = -1640531527 + (maxNetworksPerPou + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(GenericEqualityComparer);
      }

      /// <summary>
      /// The comparer is ignored because both fields are plain ints.
      /// </summary>
      public bool Equals(SegmentationPolicy obj, IEqualityComparer comp)
      {
        return Equals(obj);
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        SegmentationPolicy policy = obj as SegmentationPolicy;
        if (policy != null)
        {
          return this.Equals(policy, comp);
        }
        return false;
      }

      public bool Equals(SegmentationPolicy obj)
      {
        if ((object)this != null)
        {
          if (obj != null)
          {
            return maxNetworksPerPou == obj.maxNetworksPerPou && maxYSpanPerPou == obj.maxYSpanPerPou;
          }
          return false;
        }
        return obj == null;
      }

      public sealed override bool Equals(object obj)
      {
        SegmentationPolicy policy = obj as SegmentationPolicy;
        if (policy != null)
        {
          return this.Equals(policy);
        }
        return false;
      }
    }

    /// <summary>
    /// One ladder network: its id, parsed index, stage, its elements in document order, their
    /// parsed local ids, and an integer vertical extent.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class NetworkSlice : IEquatable<NetworkSlice>, IStructuralEquatable
    {
      /// <summary>
      /// The id read from the mapping data; ParsedProgramOf uses it to merge elements into one
      /// network.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string networkId;

      /// <summary>
      /// Number after "net_" in the id, or -1 when the id has another form.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int networkIndex;

      /// <summary>
      /// Stage from the network's first mapping, "" when absent; "B0" is the value the plan counts.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string stageId;

      /// <summary>
      /// The elements of the loaded document itself, not copies; render copies them through
      /// shiftedCopy before placing them in a new POU.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<XElement> elements;

      /// <summary>
      /// Only localId attributes on the top-level elements that parse as long integers, in element
      /// order.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<long> localIds;

      /// <summary>
      /// Floor of the smallest y over the network's positioned elements, or 0 when none has a
      /// usable y.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int minY;

      /// <summary>
      /// Ceiling of the largest extent end, or 0 when no element has a usable y.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int maxY;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string NetworkId
      {
        [DebuggerNonUserCode]
        get
        {
          return this.networkId;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public int NetworkIndex
      {
        [DebuggerNonUserCode]
        get
        {
          return this.networkIndex;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string StageId
      {
        [DebuggerNonUserCode]
        get
        {
          return this.stageId;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public FSharpList<XElement> Elements
      {
        [DebuggerNonUserCode]
        get
        {
          return this.elements;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public FSharpList<long> LocalIds
      {
        [DebuggerNonUserCode]
        get
        {
          return this.localIds;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public int MinY
      {
        [DebuggerNonUserCode]
        get
        {
          return this.minY;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public int MaxY
      {
        [DebuggerNonUserCode]
        get
        {
          return this.maxY;
        }
      }

      /// <summary>
      /// No checks; sliceOf supplies values already derived from the elements.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NetworkSlice))]
      public NetworkSlice(string networkId, int networkIndex, string stageId, FSharpList<XElement> elements, FSharpList<long> localIds, int minY, int maxY)
      {
        this.networkId = networkId;
        this.networkIndex = networkIndex;
        this.stageId = stageId;
        this.elements = elements;
        this.localIds = localIds;
        this.minY = minY;
        this.maxY = maxY;
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<NetworkSlice, string>, Unit, string, string, NetworkSlice>("%+A"))
          .Invoke(this);
      }

      /// <summary>
      /// Delegates to NetworkSliceHash with the same comparer.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if ((object)this != null)
        {
          return PlcOpenPouSegmenter.NetworkSliceHash(comp, this, null);
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(GenericEqualityComparer);
      }

      /// <summary>
      /// Lists are compared element by element through comp; XElement does not override Equals, so
      /// the element lists match only when they hold the same element objects, and slices from two
      /// separate parses of the same bytes compare unequal.
      /// </summary>
      public bool Equals(NetworkSlice obj, IEqualityComparer comp)
      {
        if ((object)this != null)
        {
          if (obj != null)
          {
            return string.Equals(networkId, obj.networkId)
              && networkIndex == obj.networkIndex
              && string.Equals(stageId, obj.stageId)
              && elements.Equals((object)obj.elements, comp)
              && localIds.Equals((object)obj.localIds, comp)
              && minY == obj.minY
              && maxY == obj.maxY;
          }
          return false;
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        NetworkSlice slice = obj as NetworkSlice;
        if (slice != null)
        {
          return this.Equals(slice, comp);
        }
        return false;
      }

      /// <summary>
      /// Same field checks as the comparer-based Equals, using F#'s default structural equality for
      /// the lists.
      /// </summary>
      public bool Equals(NetworkSlice obj)
      {
        if ((object)this != null)
        {
          if (obj != null)
          {
            return string.Equals(networkId, obj.networkId)
              && networkIndex == obj.networkIndex
              && string.Equals(stageId, obj.stageId)
              && HashCompare.GenericEqualityERIntrinsic(elements, obj.elements)
              && HashCompare.GenericEqualityERIntrinsic(localIds, obj.localIds)
              && minY == obj.minY
              && maxY == obj.maxY;
          }
          return false;
        }
        return obj == null;
      }

      public sealed override bool Equals(object obj)
      {
        NetworkSlice slice = obj as NetworkSlice;
        if (slice != null)
        {
          return this.Equals(slice);
        }
        return false;
      }
    }

    /// <summary>
    /// One output POU: its 1-based place in the plan, its POU and instance names, the networks it
    /// holds, how far its y values are moved up, its span and the declared variables it refers to.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PouSegment : IEquatable<PouSegment>, IStructuralEquatable
    {
      /// <summary>
      /// 1-based position in the plan; the names embed the same number padded to two digits.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int ordinal;

      /// <summary>
      /// Program name followed by _SEG and the padded ordinal, for example Main_SEG03.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string pouName;

      /// <summary>
      /// INST_SEG followed by the padded ordinal; RenderDocument puts it on the task.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string instanceName;

      /// <summary>
      /// Consecutive slices in document order, never empty.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<NetworkSlice> networks;

      /// <summary>
      /// Segment's smallest minY minus the first slice's minY; shiftedCopy subtracts it from every
      /// y in the segment's copied elements.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int yOffset;

      /// <summary>
      /// Largest maxY minus smallest minY over the segment's networks.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int ySpan;

      /// <summary>
      /// Distinct declared names the segment refers to, sorted ordinally.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<string> externalVariables;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public int Ordinal
      {
        [DebuggerNonUserCode]
        get
        {
          return this.ordinal;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string PouName
      {
        [DebuggerNonUserCode]
        get
        {
          return this.pouName;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string InstanceName
      {
        [DebuggerNonUserCode]
        get
        {
          return this.instanceName;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public FSharpList<NetworkSlice> Networks
      {
        [DebuggerNonUserCode]
        get
        {
          return this.networks;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public int YOffset
      {
        [DebuggerNonUserCode]
        get
        {
          return this.yOffset;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public int YSpan
      {
        [DebuggerNonUserCode]
        get
        {
          return this.ySpan;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public FSharpList<string> ExternalVariables
      {
        [DebuggerNonUserCode]
        get
        {
          return this.externalVariables;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PouSegment))]
      public PouSegment(int ordinal, string pouName, string instanceName, FSharpList<NetworkSlice> networks, int yOffset, int ySpan, FSharpList<string> externalVariables)
      {
        this.ordinal = ordinal;
        this.pouName = pouName;
        this.instanceName = instanceName;
        this.networks = networks;
        this.yOffset = yOffset;
        this.ySpan = ySpan;
        this.externalVariables = externalVariables;
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PouSegment, string>, Unit, string, string, PouSegment>("%+A"))
          .Invoke(this);
      }

      /// <summary>
      /// Delegates to PouSegmentHash with the same comparer.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if ((object)this != null)
        {
          return PlcOpenPouSegmenter.PouSegmentHash(comp, this, null);
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(GenericEqualityComparer);
      }

      /// <summary>
      /// The networks list is compared through comp, so each slice is compared with NetworkSlice's
      /// comparer-based Equals.
      /// </summary>
      public bool Equals(PouSegment obj, IEqualityComparer comp)
      {
        if ((object)this != null)
        {
          if (obj != null)
          {
            return ordinal == obj.ordinal
              && string.Equals(pouName, obj.pouName)
              && string.Equals(instanceName, obj.instanceName)
              && networks.Equals((object)obj.networks, comp)
              && yOffset == obj.yOffset
              && ySpan == obj.ySpan
              && externalVariables.Equals((object)obj.externalVariables, comp);
          }
          return false;
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        PouSegment segment = obj as PouSegment;
        if (segment != null)
        {
          return this.Equals(segment, comp);
        }
        return false;
      }

      /// <summary>
      /// Same checks using F#'s default structural equality for the lists.
      /// </summary>
      public bool Equals(PouSegment obj)
      {
        if ((object)this != null)
        {
          if (obj != null)
          {
            return ordinal == obj.ordinal
              && string.Equals(pouName, obj.pouName)
              && string.Equals(instanceName, obj.instanceName)
              && HashCompare.GenericEqualityERIntrinsic(networks, obj.networks)
              && yOffset == obj.yOffset
              && ySpan == obj.ySpan
              && HashCompare.GenericEqualityERIntrinsic(externalVariables, obj.externalVariables);
          }
          return false;
        }
        return obj == null;
      }

      public sealed override bool Equals(object obj)
      {
        PouSegment segment = obj as PouSegment;
        if (segment != null)
        {
          return this.Equals(segment);
        }
        return false;
      }
    }

    /// <summary>
    /// Result of analyze and input to render and planJson: whether segmentation applies and why,
    /// the policy used, the program's name and totals, the oversized networks and the segments in
    /// execution order.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SegmentationPlan : IEquatable<SegmentationPlan>, IStructuralEquatable
    {
      /// <summary>
      /// True only when a limit was exceeded and the networks split into at least two segments.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool applied;

      /// <summary>
      /// One of NO_NETWORKS, WITHIN_SINGLE_POU_LIMITS, THRESHOLD_EXCEEDED_BUT_INDIVISIBLE or
      /// THRESHOLD_EXCEEDED.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string reason;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SegmentationPolicy policy2;

      /// <summary>
      /// render compares this with the program name of the bytes it is given and refuses on a
      /// mismatch.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string programName3;

      /// <summary>
      /// Number of networks in the whole program.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int networkCount;

      /// <summary>
      /// Span of all networks together, 0 when there are none.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int totalYSpan;

      /// <summary>
      /// Networks whose stageId is exactly "B0".
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int b0NetworkCount;

      /// <summary>
      /// Ids of networks whose own span exceeds the span limit.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<string> oversizedNetworks;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<PouSegment> segments;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public bool Applied
      {
        [DebuggerNonUserCode]
        get
        {
          return this.applied;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string Reason
      {
        [DebuggerNonUserCode]
        get
        {
          return this.reason;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public SegmentationPolicy Policy
      {
        [DebuggerNonUserCode]
        get
        {
          return this.policy2;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public string ProgramName
      {
        [DebuggerNonUserCode]
        get
        {
          return this.programName3;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public int NetworkCount
      {
        [DebuggerNonUserCode]
        get
        {
          return this.networkCount;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public int TotalYSpan
      {
        [DebuggerNonUserCode]
        get
        {
          return this.totalYSpan;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public int B0NetworkCount
      {
        [DebuggerNonUserCode]
        get
        {
          return this.b0NetworkCount;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public FSharpList<string> OversizedNetworks
      {
        [DebuggerNonUserCode]
        get
        {
          return this.oversizedNetworks;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public FSharpList<PouSegment> Segments
      {
        [DebuggerNonUserCode]
        get
        {
          return this.segments;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SegmentationPlan))]
      public SegmentationPlan(bool applied, string reason, SegmentationPolicy policy, string programName, int networkCount, int totalYSpan, int b0NetworkCount, FSharpList<string> oversizedNetworks, FSharpList<PouSegment> segments)
      {
        this.applied = applied;
        this.reason = reason;
        this.policy2 = policy;
        this.programName3 = programName;
        this.networkCount = networkCount;
        this.totalYSpan = totalYSpan;
        this.b0NetworkCount = b0NetworkCount;
        this.oversizedNetworks = oversizedNetworks;
        this.segments = segments;
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SegmentationPlan, string>, Unit, string, string, SegmentationPlan>("%+A"))
          .Invoke(this);
      }

      /// <summary>
      /// Folds all nine fields in reverse order; policy2 and the lists are hashed through comp.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if ((object)this != null)
        {
          int num = 0;
          num = -1640531527 + (segments.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (oversizedNetworks.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (b0NetworkCount + ((num << 6) + (num >> 2)));
          num = -1640531527 + (totalYSpan + ((num << 6) + (num >> 2)));
          num = -1640531527 + (networkCount + ((num << 6) + (num >> 2)));
          num = -1640531527 + ((programName3 == null ? 0 : programName3.GetHashCode()) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (policy2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + ((reason == null ? 0 : reason.GetHashCode()) + ((num << 6) + (num >> 2)));
          num = -1640531527 + ((applied ? 1 : 0) + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(GenericEqualityComparer);
      }

      /// <summary>
      /// Field-by-field equality, with the policy and both lists compared through comp.
      /// </summary>
      public bool Equals(SegmentationPlan obj, IEqualityComparer comp)
      {
        if ((object)this != null)
        {
          if (obj != null)
          {
            return applied == obj.applied
              && string.Equals(reason, obj.reason)
              && policy2.Equals(obj.policy2, comp)
              && string.Equals(programName3, obj.programName3)
              && networkCount == obj.networkCount
              && totalYSpan == obj.totalYSpan
              && b0NetworkCount == obj.b0NetworkCount
              && oversizedNetworks.Equals((object)obj.oversizedNetworks, comp)
              && segments.Equals((object)obj.segments, comp);
          }
          return false;
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        SegmentationPlan plan = obj as SegmentationPlan;
        if (plan != null)
        {
          return this.Equals(plan, comp);
        }
        return false;
      }

      /// <summary>
      /// Same checks using the typed policy Equals and F#'s default structural equality for the
      /// lists.
      /// </summary>
      public bool Equals(SegmentationPlan obj)
      {
        if ((object)this != null)
        {
          if (obj != null)
          {
            return applied == obj.applied
              && string.Equals(reason, obj.reason)
              && policy2.Equals(obj.policy2)
              && string.Equals(programName3, obj.programName3)
              && networkCount == obj.networkCount
              && totalYSpan == obj.totalYSpan
              && b0NetworkCount == obj.b0NetworkCount
              && HashCompare.GenericEqualityERIntrinsic(oversizedNetworks, obj.oversizedNetworks)
              && HashCompare.GenericEqualityERIntrinsic(segments, obj.segments);
          }
          return false;
        }
        return obj == null;
      }

      public sealed override bool Equals(object obj)
      {
        SegmentationPlan plan = obj as SegmentationPlan;
        if (plan != null)
        {
          return this.Equals(plan);
        }
        return false;
      }
    }

    /// <summary>
    /// Matches position elements by full name, so a position in any other namespace is not counted.
    /// </summary>
    [Serializable]
    internal sealed class PositionElementFilter : FSharpFunc<XElement, bool>
    {
      [DebuggerNonUserCode]
      internal PositionElementFilter()
      {
      }

      public override bool Invoke(XElement e)
      {
        return HashCompare.GenericEqualityIntrinsic<XName>(e.Name, XmlNamespace + "position");
      }

      internal static readonly PositionElementFilter Instance = new PositionElementFilter();
    }

    /// <summary>
    /// Yields None for a missing or unparsable y, so Choose drops that position.
    /// </summary>
    [Serializable]
    internal sealed class PositionYParser : FSharpFunc<XElement, FSharpOption<decimal>>
    {
      [DebuggerNonUserCode]
      internal PositionYParser()
      {
      }

      public override FSharpOption<decimal> Invoke(XElement p)
      {
        FSharpOption<string> attributeText = PlcOpenPouSegmenter.attributeText("y", p);
        if (attributeText != null)
        {
          return PlcOpenPouSegmenter.decimalOf(attributeText.Value);
        }
        return null;
      }

      internal static readonly PositionYParser Instance = new PositionYParser();
    }

    /// <summary>
    /// Lets ListModule.Choose apply yExtent to each element of a network.
    /// </summary>
    [Serializable]
    internal sealed class YExtentSelector : FSharpFunc<XElement, FSharpOption<Tuple<int, int>>>
    {
      [DebuggerNonUserCode]
      internal YExtentSelector()
      {
      }

      public override FSharpOption<Tuple<int, int>> Invoke(XElement element)
      {
        return PlcOpenPouSegmenter.yExtent(element);
      }

      internal static readonly YExtentSelector Instance = new YExtentSelector();
    }

    /// <summary>
    /// NumberStyles.Integer accepts a sign and surrounding whitespace: "0012" gives 12, "-5" gives
    /// -5, "1.0" and "" give None.
    /// </summary>
    [Serializable]
    internal sealed class LocalIdParser : FSharpFunc<string, FSharpOption<long>>
    {
      [DebuggerNonUserCode]
      internal LocalIdParser()
      {
      }

      public override FSharpOption<long> Invoke(string text)
      {
        long num = 0L;
        if (long.TryParse(text, NumberStyles.Integer, PlcOpenPouSegmenter.InvariantCulture, out num))
        {
          return FSharpOption<long>.Some(num);
        }
        return null;
      }

      internal static readonly LocalIdParser Instance = new LocalIdParser();
    }

    /// <summary>
    /// Reads the localId on the element itself, not on its descendants.
    /// </summary>
    [Serializable]
    internal sealed class LocalIdSelector : FSharpFunc<XElement, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal LocalIdSelector()
      {
      }

      public override FSharpOption<string> Invoke(XElement element)
      {
        return PlcOpenPouSegmenter.attributeText("localId", element);
      }

      internal static readonly LocalIdSelector Instance = new LocalIdSelector();
    }

    /// <summary>
    /// Start of a (top, end) extent.
    /// </summary>
    [Serializable]
    internal sealed class StartSelector : FSharpFunc<Tuple<int, int>, int>
    {
      [DebuggerNonUserCode]
      internal StartSelector()
      {
      }

      public override int Invoke(Tuple<int, int> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly StartSelector Instance = new StartSelector();
    }

    /// <summary>
    /// End of a (top, end) extent.
    /// </summary>
    [Serializable]
    internal sealed class EndSelector : FSharpFunc<Tuple<int, int>, int>
    {
      [DebuggerNonUserCode]
      internal EndSelector()
      {
      }

      public override int Invoke(Tuple<int, int> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly EndSelector Instance = new EndSelector();
    }

    /// <summary>
    /// Forwards its single argument to the wrapped function and returns its result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringResultWrapper : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunction;

      [DebuggerNonUserCode]
      internal StringResultWrapper(FSharpFunc<string, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(string arg20)
      {
        return this.InnerFunction.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the first argument to the wrapped curried function and wraps the function it
    /// returns.
    /// </summary>
    [Serializable]
    internal sealed class StringCurriedFunction : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> OuterFunction;

      [DebuggerNonUserCode]
      internal StringCurriedFunction(FSharpFunc<string, FSharpFunc<string, string>> outerFunction)
      {
        this.OuterFunction = outerFunction;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> result = this.OuterFunction.Invoke(arg10);
        return new StringResultWrapper(result);
      }
    }

    /// <summary>
    /// Text of one regex match.
    /// </summary>
    [Serializable]
    internal sealed class MatchValueSelector : FSharpFunc<Match, string>
    {
      [DebuggerNonUserCode]
      internal MatchValueSelector()
      {
      }

      public override string Invoke(Match m)
      {
        return m.Value;
      }

      internal static readonly MatchValueSelector Instance = new MatchValueSelector();
    }

    /// <summary>
    /// e.Value joins all text inside the element; since VariableLeafFilter passes only leaf
    /// elements, that is the element's own text. Yields each match in order, duplicates included.
    /// </summary>
    [Serializable]
    internal sealed class IdentifierReferences : FSharpFunc<XElement, IEnumerable<string>>
    {
      [DebuggerNonUserCode]
      internal IdentifierReferences()
      {
      }

      public override IEnumerable<string> Invoke(XElement e)
      {
        MatchCollection textMatches = PlcOpenPouSegmenter.identifier.Matches(e.Value);
        return SeqModule.Map<Match, string>(MatchValueSelector.Instance, textMatches);
      }

      internal static readonly IdentifierReferences Instance = new IdentifierReferences();
    }

    /// <summary>
    /// Passes variable and expression elements with no child elements; a variable holding an
    /// expression is skipped while its expression child is tested on its own.
    /// </summary>
    [Serializable]
    internal sealed class VariableLeafFilter : FSharpFunc<XElement, bool>
    {
      [DebuggerNonUserCode]
      internal VariableLeafFilter()
      {
      }

      public override bool Invoke(XElement e)
      {
        if (HashCompare.GenericEqualityIntrinsic<XName>(e.Name, XmlNamespace + "variable") || HashCompare.GenericEqualityIntrinsic<XName>(e.Name, XmlNamespace + "expression"))
        {
          return !e.HasElements;
        }
        return false;
      }

      internal static readonly VariableLeafFilter Instance = new VariableLeafFilter();
    }

    /// <summary>
    /// Every descendant of the element, at any depth.
    /// </summary>
    [Serializable]
    internal sealed class DescendantsSelector : FSharpFunc<XElement, IEnumerable<XElement>>
    {
      [DebuggerNonUserCode]
      internal DescendantsSelector()
      {
      }

      public override IEnumerable<XElement> Invoke(XElement e)
      {
        return e.Descendants();
      }

      internal static readonly DescendantsSelector Instance = new DescendantsSelector();
    }

    /// <summary>
    /// None for blocks without an instanceName, which Choose drops.
    /// </summary>
    [Serializable]
    internal sealed class InstanceNameSelector : FSharpFunc<XElement, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal InstanceNameSelector()
      {
      }

      public override FSharpOption<string> Invoke(XElement element)
      {
        return PlcOpenPouSegmenter.attributeText("instanceName", element);
      }

      internal static readonly InstanceNameSelector Instance = new InstanceNameSelector();
    }

    /// <summary>
    /// Includes the element itself when it is a block, so a top-level block's instance name is
    /// found.
    /// </summary>
    [Serializable]
    internal sealed class BlockDescendantsSelector : FSharpFunc<XElement, IEnumerable<XElement>>
    {
      [DebuggerNonUserCode]
      internal BlockDescendantsSelector()
      {
      }

      public override IEnumerable<XElement> Invoke(XElement e)
      {
        return e.DescendantsAndSelf(XmlNamespace + "block");
      }

      internal static readonly BlockDescendantsSelector Instance = new BlockDescendantsSelector();
    }

    /// <summary>
    /// Projects a slice to its maxY for spanOf.
    /// </summary>
    [Serializable]
    internal sealed class SliceMaxYSelector : FSharpFunc<NetworkSlice, int>
    {
      [DebuggerNonUserCode]
      internal SliceMaxYSelector()
      {
      }

      public override int Invoke(NetworkSlice s)
      {
        return s.maxY;
      }

      internal static readonly SliceMaxYSelector Instance = new SliceMaxYSelector();
    }

    /// <summary>
    /// Projects a slice to its minY for spanOf.
    /// </summary>
    [Serializable]
    internal sealed class SliceMinYSelector : FSharpFunc<NetworkSlice, int>
    {
      [DebuggerNonUserCode]
      internal SliceMinYSelector()
      {
      }

      public override int Invoke(NetworkSlice s)
      {
        return s.minY;
      }

      internal static readonly SliceMinYSelector Instance = new SliceMinYSelector();
    }

    /// <summary>
    /// Projects a slice to its minY for PouSegmentFactory's segment minimum.
    /// </summary>
    [Serializable]
    internal sealed class SliceMinYKeySelector : FSharpFunc<NetworkSlice, int>
    {
      [DebuggerNonUserCode]
      internal SliceMinYKeySelector()
      {
      }

      public override int Invoke(NetworkSlice s)
      {
        return s.minY;
      }

      internal static readonly SliceMinYKeySelector Instance = new SliceMinYKeySelector();
    }

    /// <summary>
    /// Culture-independent, case-sensitive ordering by character codes, so "B" sorts before "a";
    /// the sorted names therefore do not depend on the machine's culture.
    /// </summary>
    [Serializable]
    internal sealed class OrdinalComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
      [DebuggerNonUserCode]
      internal OrdinalComparer()
      {
      }

      public override int Invoke(string a, string b)
      {
        return string.CompareOrdinal(a, b);
      }

      internal static readonly OrdinalComparer Instance = new OrdinalComparer();
    }

    /// <summary>
    /// FSharpSet.Contains compares exactly, so a reference differing only in case from a
    /// declaration is dropped.
    /// </summary>
    [Serializable]
    internal sealed class VariableSetFilter : FSharpFunc<string, bool>
    {
      public FSharpSet<string> variables;

      [DebuggerNonUserCode]
      internal VariableSetFilter(FSharpSet<string> variables)
      {
        this.variables = variables;
      }

      public override bool Invoke(string value)
      {
        return this.variables.Contains(value);
      }
    }

    /// <summary>
    /// Lets SeqModule.Collect apply referencedNames to each slice of a segment.
    /// </summary>
    [Serializable]
    internal sealed class ReferencedNamesSelector : FSharpFunc<NetworkSlice, IEnumerable<string>>
    {
      [DebuggerNonUserCode]
      internal ReferencedNamesSelector()
      {
      }

      public override IEnumerable<string> Invoke(NetworkSlice slice)
      {
        return PlcOpenPouSegmenter.referencedNames(slice);
      }

      internal static readonly ReferencedNamesSelector Instance = new ReferencedNamesSelector();
    }

    /// <summary>
    /// Forwards the int argument to the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class IntResultWrapper : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunction;

      [DebuggerNonUserCode]
      internal IntResultWrapper(FSharpFunc<int, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(int arg20)
      {
        return this.InnerFunction.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the string argument to the wrapped curried function and wraps the function it
    /// returns.
    /// </summary>
    [Serializable]
    internal sealed class IntCurriedWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> OuterFunction;

      [DebuggerNonUserCode]
      internal IntCurriedWrapper(FSharpFunc<string, FSharpFunc<int, string>> outerFunction)
      {
        this.OuterFunction = outerFunction;
      }

      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        FSharpFunc<int, string> result = this.OuterFunction.Invoke(arg10);
        return new IntResultWrapper(result);
      }
    }

    /// <summary>
    /// Turns one group of slices and its zero-based index into a PouSegment, using the program name
    /// for the POU name, the declared names to filter references, and the first slice's minY as the
    /// yOffset baseline.
    /// </summary>
    [Serializable]
    internal sealed class PouSegmentFactory : OptimizedClosures.FSharpFunc<int, FSharpList<NetworkSlice>, PouSegment>
    {
      public string programName;

      public FSharpSet<string> variables;

      public int firstMinY;

      [DebuggerNonUserCode]
      internal PouSegmentFactory(string programName, FSharpSet<string> variables, int firstMinY)
      {
        this.programName = programName;
        this.variables = variables;
        this.firstMinY = firstMinY;
      }

      /// <summary>
      /// Example: program Main, i 0, firstMinY 20 and a group whose minima are 400 and 380 give
      /// ordinal 1, Main_SEG01, INST_SEG01 and yOffset 360. %02d pads only to two digits, so i 99
      /// gives Main_SEG100.
      /// </summary>
      public override PouSegment Invoke(int i, FSharpList<NetworkSlice> items)
      {
        FSharpList<int> yMinima = ListModule.Map(SliceMinYKeySelector.Instance, items);
        // planSegments only passes non-empty groups, so this throw is not reached from there.
        if (yMinima.IsEmpty)
        {
          throw new ArgumentException(ErrorStrings.InputSequenceEmptyString, "list");
        }
        int segmentMinY = yMinima.Head;
        foreach (int y in yMinima.Tail)
        {
          if (y < segmentMinY)
          {
            segmentMinY = y;
          }
        }
        // Gathers every name the group's networks refer to, keeps only declared variables, removes
        // repeats and sorts ordinally.
        FSharpList<string> externalVariables = SeqModule.ToList(SeqModule.SortWith(OrdinalComparer.Instance, SeqModule.Distinct(SeqModule.Filter(new VariableSetFilter(variables), SeqModule.Collect<NetworkSlice, IEnumerable<string>, string>(ReferencedNamesSelector.Instance, items)))));
        int num4 = i + 1;
        FSharpFunc<string, FSharpFunc<int, string>> value = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s_SEG%02d"));
        return new PouSegment(num4, FSharpFunc<string, int>.InvokeFast(new IntCurriedWrapper(value), programName, i + 1), PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("INST_SEG%02d")).Invoke(i + 1), items, segmentMinY - firstMinY, PlcOpenPouSegmenter.spanOf(items), externalVariables);
      }
    }

    /// <summary>
    /// What parseProgram returns: the loaded document, kept so render can reach its headers and
    /// configuration, the program's name, its interface sections and its networks in order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    [Serializable]
    internal sealed class ParsedProgram : IEquatable<ParsedProgram>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal XDocument document;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string programName2;

      /// <summary>
      /// One (section local name, variable elements) pair per child of the program's interface, in
      /// document order.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<Tuple<string, FSharpList<XElement>>> programInterface;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<NetworkSlice> slices;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal XDocument Document
      {
        [DebuggerNonUserCode]
        get
        {
          return this.document;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      internal string ProgramName
      {
        [DebuggerNonUserCode]
        get
        {
          return this.programName2;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      internal FSharpList<Tuple<string, FSharpList<XElement>>> Interface
      {
        [DebuggerNonUserCode]
        get
        {
          return this.programInterface;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      internal FSharpList<NetworkSlice> Slices
      {
        [DebuggerNonUserCode]
        get
        {
          return this.slices;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParsedProgram))]
      internal ParsedProgram(XDocument document, string programName, FSharpList<Tuple<string, FSharpList<XElement>>> @interface, FSharpList<NetworkSlice> slices)
      {
        this.document = document;
        this.programName2 = programName;
        this.programInterface = @interface;
        this.slices = slices;
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ParsedProgram, string>, Unit, string, string, ParsedProgram>("%+A"))
          .Invoke(this);
      }

      /// <summary>
      /// The document is hashed through comp; XDocument does not override GetHashCode, so its
      /// contribution follows object identity.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if ((object) this != null)
        {
          int num = 0;
          num = -1640531527 + (slices.GetHashCode(comp) + (num << 6) + (num >> 2));
          num = -1640531527 + (programInterface.GetHashCode(comp) + (num << 6) + (num >> 2));
          num = -1640531527 + ((programName2 == null ? 0 : programName2.GetHashCode()) + (num << 6) + (num >> 2));
          num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, document) + (num << 6) + (num >> 2));
          return num;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(GenericEqualityComparer);
      }

      /// <summary>
      /// Checks the fields in order and stops at the first mismatch; the document matches only when
      /// both refer to the same object.
      /// </summary>
      internal bool Equals(ParsedProgram obj, IEqualityComparer comp)
      {
        if ((object) this != null)
        {
          if (obj != null)
          {
            if (HashCompare.GenericEqualityWithComparerIntrinsic(comp, document, obj.document))
            {
              if (string.Equals(programName2, obj.programName2))
              {
                FSharpList<Tuple<string, FSharpList<XElement>>> list = programInterface;
                FSharpList<Tuple<string, FSharpList<XElement>>> y = obj.programInterface;
                if (list.Equals((object)y, comp))
                {
                  FSharpList<NetworkSlice> list2 = slices;
                  FSharpList<NetworkSlice> y2 = obj.slices;
                  return list2.Equals((object)y2, comp);
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        ParsedProgram obj2 = this;
        ParsedProgram parsedProgram = obj as ParsedProgram;
        if (parsedProgram != null)
        {
          return obj2.Equals(parsedProgram, comp);
        }
        return false;
      }

      /// <summary>
      /// Same checks as the comparer-based Equals, using F#'s default structural equality.
      /// </summary>
      public bool Equals(ParsedProgram obj)
      {
        if ((object)this != null)
        {
          if (obj != null)
          {
            if (HashCompare.GenericEqualityERIntrinsic(document, obj.document))
            {
              if (string.Equals(programName2, obj.programName2))
              {
                if (HashCompare.GenericEqualityERIntrinsic(programInterface, obj.programInterface))
                {
                  return HashCompare.GenericEqualityERIntrinsic(slices, obj.slices);
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      public sealed override bool Equals(object obj)
      {
        ParsedProgram parsedProgram = obj as ParsedProgram;
        if (parsedProgram != null)
        {
          return this.Equals(parsedProgram);
        }
        return false;
      }
    }

    /// <summary>
    /// None for a variable without a name, so it is left out of the declared-variable set.
    /// </summary>
    [Serializable]
    internal sealed class NameAttributeSelector : FSharpFunc<XElement, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal NameAttributeSelector()
      {
      }

      public override FSharpOption<string> Invoke(XElement element)
      {
        return PlcOpenPouSegmenter.attributeText("name", element);
      }

      internal static readonly NameAttributeSelector Instance = new NameAttributeSelector();
    }

    /// <summary>
    /// The variable list of an interface section.
    /// </summary>
    [Serializable]
    internal sealed class ChildListSelector : FSharpFunc<Tuple<string, FSharpList<XElement>>, FSharpList<XElement>>
    {
      [DebuggerNonUserCode]
      internal ChildListSelector()
      {
      }

      public override FSharpList<XElement> Invoke(Tuple<string, FSharpList<XElement>> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly ChildListSelector Instance = new ChildListSelector();
    }

    /// <summary>
    /// Id of a slice, for the oversized list.
    /// </summary>
    [Serializable]
    internal sealed class NetworkIdSelector : FSharpFunc<NetworkSlice, string>
    {
      [DebuggerNonUserCode]
      internal NetworkIdSelector()
      {
      }

      public override string Invoke(NetworkSlice s)
      {
        return s.networkId;
      }

      internal static readonly NetworkIdSelector Instance = new NetworkIdSelector();
    }

    /// <summary>
    /// Strictly greater: with a limit of 100 a network spanning 150 is oversized, one spanning
    /// exactly 100 is not.
    /// </summary>
    [Serializable]
    internal sealed class OversizedNetworkFilter : FSharpFunc<NetworkSlice, bool>
    {
      public SegmentationPolicy policy;

      [DebuggerNonUserCode]
      internal OversizedNetworkFilter(SegmentationPolicy policy)
      {
        this.policy = policy;
      }

      public override bool Invoke(NetworkSlice s)
      {
        return s.maxY - s.minY > policy.maxYSpanPerPou;
      }
    }

    /// <summary>
    /// Exact, case-sensitive match, so "b0" or " B0" is not counted.
    /// </summary>
    [Serializable]
    internal sealed class B0StageFilter : FSharpFunc<NetworkSlice, bool>
    {
      [DebuggerNonUserCode]
      internal B0StageFilter()
      {
      }

      public override bool Invoke(NetworkSlice s)
      {
        return string.Equals(s.stageId, "B0");
      }

      internal static readonly B0StageFilter Instance = new B0StageFilter();
    }

    /// <summary>
    /// Stage id of a slice.
    /// </summary>
    [Serializable]
    internal sealed class StageIdSelector : FSharpFunc<NetworkSlice, string>
    {
      [DebuggerNonUserCode]
      internal StageIdSelector()
      {
      }

      public override string Invoke(NetworkSlice s)
      {
        return s.stageId;
      }

      internal static readonly StageIdSelector Instance = new StageIdSelector();
    }

    /// <summary>
    /// Forwards the second string argument of render's mismatch message.
    /// </summary>
    [Serializable]
    internal sealed class StringResultAdapter : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunction;

      [DebuggerNonUserCode]
      internal StringResultAdapter(FSharpFunc<string, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }

      public override string Invoke(string arg20)
      {
        return this.InnerFunction.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the plan's program name to the curried formatter and wraps the function that takes
    /// the document's name.
    /// </summary>
    [Serializable]
    internal sealed class StringCurriedAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> OuterFunction;

      [DebuggerNonUserCode]
      internal StringCurriedAdapter(FSharpFunc<string, FSharpFunc<string, string>> outerFunction)
      {
        this.OuterFunction = outerFunction;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> result = this.OuterFunction.Invoke(arg10);
        return new StringResultAdapter(result);
      }
    }

    /// <summary>
    /// Pairs a variable with its name for the declaration map; unnamed variables are dropped.
    /// </summary>
    [Serializable]
    internal sealed class NamedElementSelector : FSharpFunc<XElement, FSharpOption<Tuple<string, XElement>>>
    {
      [DebuggerNonUserCode]
      internal NamedElementSelector()
      {
      }

      public override FSharpOption<Tuple<string, XElement>> Invoke(XElement v)
      {
        FSharpOption<string> attributeText = PlcOpenPouSegmenter.attributeText("name", v);
        if (attributeText != null)
        {
          string tag = attributeText.Value;
          return FSharpOption<Tuple<string, XElement>>.Some(new Tuple<string, XElement>(tag, v));
        }
        return null;
      }

      internal static readonly NamedElementSelector Instance = new NamedElementSelector();
    }

    /// <summary>
    /// The variable list of an interface section, for the declaration map.
    /// </summary>
    [Serializable]
    internal sealed class ElementListSelector : FSharpFunc<Tuple<string, FSharpList<XElement>>, FSharpList<XElement>>
    {
      [DebuggerNonUserCode]
      internal ElementListSelector()
      {
      }

      public override FSharpList<XElement> Invoke(Tuple<string, FSharpList<XElement>> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly ElementListSelector Instance = new ElementListSelector();
    }

    /// <summary>
    /// Lets ListModule.Map apply declarationOnly to each external variable.
    /// </summary>
    [Serializable]
    internal sealed class DeclarationOnlySelector : FSharpFunc<XElement, object>
    {
      [DebuggerNonUserCode]
      internal DeclarationOnlySelector()
      {
      }

      public override object Invoke(XElement variable)
      {
        return PlcOpenPouSegmenter.declarationOnly(variable);
      }

      internal static readonly DeclarationOnlySelector Instance = new DeclarationOnlySelector();
    }

    /// <summary>
    /// None when no declaration has the name, which Choose drops.
    /// </summary>
    [Serializable]
    internal sealed class DeclarationLookup : FSharpFunc<string, FSharpOption<XElement>>
    {
      public FSharpMap<string, XElement> declarations;

      [DebuggerNonUserCode]
      internal DeclarationLookup(FSharpMap<string, XElement> declarations)
      {
        this.declarations = declarations;
      }

      public override FSharpOption<XElement> Invoke(string name)
      {
        return MapModule.TryFind(name, declarations);
      }
    }

    /// <summary>
    /// Carries the segment so each copied element is moved up by that segment's yOffset.
    /// </summary>
    [Serializable]
    internal sealed class ShiftedCopyMapper : FSharpFunc<XElement, object>
    {
      public PouSegment segment;

      [DebuggerNonUserCode]
      internal ShiftedCopyMapper(PouSegment segment)
      {
        this.segment = segment;
      }

      public override object Invoke(XElement e)
      {
        return PlcOpenPouSegmenter.shiftedCopy(segment.yOffset, e);
      }
    }

    /// <summary>
    /// The elements of one network in document order.
    /// </summary>
    [Serializable]
    internal sealed class SliceElementsSelector : FSharpFunc<NetworkSlice, FSharpList<XElement>>
    {
      [DebuggerNonUserCode]
      internal SliceElementsSelector()
      {
      }

      public override FSharpList<XElement> Invoke(NetworkSlice slice)
      {
        return slice.elements;
      }

      internal static readonly SliceElementsSelector Instance = new SliceElementsSelector();
    }

    /// <summary>
    /// Builds one output program POU: external declarations for the names its networks use, an LD
    /// body of moved copies of its networks' elements in order, and addData carrying segmentMarker.
    /// </summary>
    [Serializable]
    internal sealed class PouElementBuilder : FSharpFunc<PouSegment, object>
    {
      public SegmentationPlan plan;

      public FSharpMap<string, XElement> declarations;

      [DebuggerNonUserCode]
      internal PouElementBuilder(SegmentationPlan plan, FSharpMap<string, XElement> declarations)
      {
        this.plan = plan;
        this.declarations = declarations;
      }

      public override object Invoke(PouSegment segment)
      {
        // Looks each name up in the declaration map; since both come from the same interface
        // variables, each name resolves.
        FSharpList<XElement> interfaceVariables = ListModule.Choose(new DeclarationLookup(declarations), segment.externalVariables);
        FSharpList<object> variableElements = ListModule.Map(DeclarationOnlySelector.Instance, interfaceVariables);
        // Flattens the networks in segment order, so the body keeps the original element order.
        FSharpList<XElement> networks = ListModule.Collect(SliceElementsSelector.Instance, segment.networks);
        FSharpList<object> bodyElements = ListModule.Map(new ShiftedCopyMapper(segment), networks);
        string pouName = segment.pouName;
        return PlcOpenPouSegmenter.elx("pou", ListModule.OfArray(new object[]
        {
          new XAttribute(XName.Get("name"), pouName),
          new XAttribute(XName.Get("pouType"), "program"),
          PlcOpenPouSegmenter.elx("interface", ListModule.OfArray(new object[] { PlcOpenPouSegmenter.elx("externalVars", variableElements) })),
          PlcOpenPouSegmenter.elx("body", ListModule.OfArray(new object[] { PlcOpenPouSegmenter.elx("LD", bodyElements) })),
          PlcOpenPouSegmenter.elx("addData", ListModule.OfArray(new object[]
          {
            PlcOpenPouSegmenter.elx("data", ListModule.OfArray(new object[]
            {
              new XAttribute(XName.Get("name"), "urn:melronor:pou-segment:1"),
              new XAttribute(XName.Get("handleUnknown"), "implementation"),
              PlcOpenPouSegmenter.segmentMarker(plan, segment)
            }))
          }))
        }));
      }
    }

    /// <summary>
    /// Deep copy that keeps initial values, unlike declarationOnly, so the global groups still
    /// initialise the variables.
    /// </summary>
    [Serializable]
    internal sealed class ElementCopySelector : FSharpFunc<XElement, object>
    {
      [DebuggerNonUserCode]
      internal ElementCopySelector()
      {
      }

      public override object Invoke(XElement v)
      {
        return new XElement(v);
      }

      internal static readonly ElementCopySelector Instance = new ElementCopySelector();
    }

    /// <summary>
    /// Turns an interface section into a named global group: inputVars, outputVars and inOutVars
    /// map to their own names, and every other section, for example localVars, becomes
    /// PROGRAM_LOCALS, so several groups can share that name.
    /// </summary>
    [Serializable]
    internal sealed class GlobalVarsBuilder : FSharpFunc<Tuple<string, FSharpList<XElement>>, object>
    {
      [DebuggerNonUserCode]
      internal GlobalVarsBuilder()
      {
      }

      public override object Invoke(Tuple<string, FSharpList<XElement>> tupledArg)
      {
        string item = tupledArg.Item1;
        FSharpList<XElement> item2 = tupledArg.Item2;
        string tag = (!string.Equals(item, "inputVars")) ? ((!string.Equals(item, "outputVars")) ? ((!string.Equals(item, "inOutVars")) ? "PROGRAM_LOCALS" : "PROGRAM_INOUTS") : "PROGRAM_OUTPUTS") : "PROGRAM_INPUTS";
        return PlcOpenPouSegmenter.elx("globalVars", FSharpList<object>.Cons(new XAttribute(XName.Get("name"), tag), ListModule.Map(ElementCopySelector.Instance, item2)));
      }

      internal static readonly GlobalVarsBuilder Instance = new GlobalVarsBuilder();
    }

    /// <summary>
    /// Keeps ordinary attributes and drops namespace declarations.
    /// </summary>
    [Serializable]
    internal sealed class NonNamespaceAttributeFilter : FSharpFunc<XAttribute, bool>
    {
      [DebuggerNonUserCode]
      internal NonNamespaceAttributeFilter()
      {
      }

      public override bool Invoke(XAttribute a)
      {
        return !a.IsNamespaceDeclaration;
      }

      internal static readonly NonNamespaceAttributeFilter Instance = new NonNamespaceAttributeFilter();
    }

    /// <summary>
    /// One instance per segment, named by instanceName and typed by the segment's POU name.
    /// </summary>
    [Serializable]
    internal sealed class PouInstanceBuilder : FSharpFunc<PouSegment, object>
    {
      [DebuggerNonUserCode]
      internal PouInstanceBuilder()
      {
      }

      public override object Invoke(PouSegment s)
      {
        string item = "pouInstance";
        XAttribute nameAttribute = new XAttribute(XName.Get("name"), s.instanceName);
        return PlcOpenPouSegmenter.elx(item, ListModule.OfArray(new object[] { nameAttribute, new XAttribute(XName.Get("typeName"), s.pouName) }));
      }

      internal static readonly PouInstanceBuilder Instance = new PouInstanceBuilder();
    }

    /// <summary>
    /// Wraps a stage id as a JSON string.
    /// </summary>
    [Serializable]
    internal sealed class JsonTextSelector : FSharpFunc<string, JsonNode>
    {
      [DebuggerNonUserCode]
      internal JsonTextSelector()
      {
      }

      public override JsonNode Invoke(string value)
      {
        JsonNodeOptions? options = null;
        return JsonValue.Create(value, options);
      }

      internal static readonly JsonTextSelector Instance = new JsonTextSelector();
    }

    /// <summary>
    /// Stage id of a slice, for a segment's stage list.
    /// </summary>
    [Serializable]
    internal sealed class StageIdProjection : FSharpFunc<NetworkSlice, string>
    {
      [DebuggerNonUserCode]
      internal StageIdProjection()
      {
      }

      public override string Invoke(NetworkSlice s)
      {
        return s.stageId;
      }

      internal static readonly StageIdProjection Instance = new StageIdProjection();
    }

    /// <summary>
    /// Builds one segment's JSON entry from its first and last networks and its totals; segments
    /// are never empty, so Head and Last always succeed.
    /// </summary>
    [Serializable]
    internal sealed class SegmentJsonBuilder : FSharpFunc<PouSegment, JsonNode>
    {
      [DebuggerNonUserCode]
      internal SegmentJsonBuilder()
      {
      }

      public override JsonNode Invoke(PouSegment segment)
      {
        NetworkSlice first = segment.networks.Head;
        NetworkSlice last = ListModule.Last(segment.networks);
        int localIdCount = 0;
        foreach (NetworkSlice slice in segment.networks)
        {
          // Checked addition throws OverflowException rather than wrapping if the total passes
          // int's range.
          localIdCount = checked(localIdCount + slice.localIds.Length);
        }
        // List.distinct keeps each stage at its first appearance, so stages are listed in network
        // order.
        FSharpList<string> stages = ListModule.Distinct(ListModule.Map(StageIdProjection.Instance, segment.networks));
        return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, JsonNode>[]
        {
          new Tuple<string, JsonNode>("ordinal", PlcOpenPouSegmenter.number(segment.ordinal)),
          new Tuple<string, JsonNode>("pouName", PlcOpenPouSegmenter.text(segment.pouName)),
          new Tuple<string, JsonNode>("instanceName", PlcOpenPouSegmenter.text(segment.instanceName)),
          new Tuple<string, JsonNode>("networkFrom", PlcOpenPouSegmenter.text(first.networkId)),
          new Tuple<string, JsonNode>("networkTo", PlcOpenPouSegmenter.text(last.networkId)),
          new Tuple<string, JsonNode>("networkIndexFrom", PlcOpenPouSegmenter.number(first.networkIndex)),
          new Tuple<string, JsonNode>("networkIndexTo", PlcOpenPouSegmenter.number(last.networkIndex)),
          new Tuple<string, JsonNode>("networkCount", PlcOpenPouSegmenter.number(segment.networks.Length)),
          new Tuple<string, JsonNode>("stages", EngineeringCommon.array(ListModule.Map(JsonTextSelector.Instance, stages))),
          new Tuple<string, JsonNode>("yOffset", PlcOpenPouSegmenter.number(segment.yOffset)),
          new Tuple<string, JsonNode>("ySpan", PlcOpenPouSegmenter.number(segment.ySpan)),
          new Tuple<string, JsonNode>("localIdCount", PlcOpenPouSegmenter.number(localIdCount)),
          new Tuple<string, JsonNode>("externalVariableCount", PlcOpenPouSegmenter.number(segment.externalVariables.Length))
        }));
      }

      internal static readonly SegmentJsonBuilder Instance = new SegmentJsonBuilder();
    }

    /// <summary>
    /// Exact, case-sensitive match of "B0", used to count B0 networks in the first segment.
    /// </summary>
    [Serializable]
    internal sealed class B0NetworkFilter : FSharpFunc<NetworkSlice, bool>
    {
      [DebuggerNonUserCode]
      internal B0NetworkFilter()
      {
      }

      public override bool Invoke(NetworkSlice s)
      {
        return string.Equals(s.stageId, "B0");
      }

      internal static readonly B0NetworkFilter Instance = new B0NetworkFilter();
    }

    /// <summary>
    /// Wraps a network id as a JSON string for the oversized list.
    /// </summary>
    [Serializable]
    internal sealed class JsonTextMapper : FSharpFunc<string, JsonNode>
    {
      [DebuggerNonUserCode]
      internal JsonTextMapper()
      {
      }

      public override JsonNode Invoke(string value)
      {
        JsonNodeOptions? options = null;
        return JsonValue.Create(value, options);
      }

      internal static readonly JsonTextMapper Instance = new JsonTextMapper();
    }
  }
}
