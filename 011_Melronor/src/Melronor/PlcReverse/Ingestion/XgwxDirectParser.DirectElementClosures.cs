/*
 * Holds small function objects used by the direct parser, each an FSharpFunc so it can be passed
 * to F# collection functions such as SeqModule.Exists or MapModule lookups. ParseDirectElement
 * turns an <Element> node into a six-item tuple of type, decoded position, parameter and value,
 * and other closures filter or project those tuples by element type and position. Further closures
 * pull pin names from VAR_IN:/VAR_OUT: lines and pair them with values found by row, select
 * program, routine and rung elements by tag and ancestry, and filter NormalizedTag values by
 * address. Closures without state share a static Instance, while the others keep their captured
 * values in fields set by the constructor.
 */
using System;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Classifier;
using DirectElement = System.Tuple<int, int, int, int, Microsoft.FSharp.Core.FSharpOption<string>, string>;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class XgwxDirectParser
    {
        // Parse <Element ElementType="N" Coordinate="n" Param="..."> into
        // (elementType, col, row, subCol, param, value).
        [Serializable]
        internal sealed class ParseDirectElement : FSharpFunc<XElement, FSharpOption<DirectElement>>
        {
            internal static readonly ParseDirectElement Instance = new ParseDirectElement();

            internal ParseDirectElement()
            {
            }

            public override FSharpOption<DirectElement> Invoke(XElement el)
            {
                // A missing attribute becomes "", which TryParse rejects, so the element yields
                // None rather than throwing.
                string etStr = el.Attribute(XName.Get("ElementType"))?.Value.Trim() ?? "";
                string coord = el.Attribute(XName.Get("Coordinate"))?.Value.Trim() ?? "";
                if (int.TryParse(etStr, out int elementType) && int.TryParse(coord, out int rawCoord))
                {
                    // Param is kept untrimmed. It is None only when the attribute is absent, and
                    // an empty attribute still gives Some "".
                    XAttribute paramAttr = el.Attribute(XName.Get("Param"));
                    FSharpOption<string> pOpt = paramAttr == null ? null : FSharpOption<string>.Some(paramAttr.Value);
                    // Coordinate is 1-based and is packed as 1024 slots per Item2 value, with 3
                    // slots per Item3 value inside that block. For example, Coordinate 2050 gives
                    // row 2049, col0 2, rem1 1, ldRow 0 and subCol 1. Coordinates of 0, 1 or
                    // negative values are clamped so that all three come out as 0.
                    int rawRow = rawCoord - 1;
                    int row = rawRow > 0 ? rawRow : 0;
                    int col0 = row / 1024;
                    int rem1 = row % 1024;
                    int ldRow = rem1 / 3;
                    int subCol = rem1 % 3;
                    // Device name can be on element text or on the <Variable> attribute (input pin).
                    string valTxt = el.Value.Trim();
                    string valName;
                    if (!string.IsNullOrWhiteSpace(valTxt)) valName = valTxt;
                    else valName = el.Attribute(XName.Get("Variable"))?.Value.Trim() ?? "";
                    // The tuple order is (elementType, col0, ldRow, subCol, param, value). The
                    // other closures read these as Item1 through Item6.
                    return FSharpOption<DirectElement>.Some(Tuple.Create(elementType, col0, ldRow, subCol, pOpt, valName));
                }
                // A null FSharpOption is F#'s None, so callers pattern-matching on the option see
                // no element.
                return null;
            }
        }

        [Serializable]
        internal sealed class IsElementNode : FSharpFunc<XElement, bool>
        {
            internal static readonly IsElementNode Instance = new IsElementNode();

            internal IsElementNode()
            {
            }

            /// <summary>
            /// Only the local name is compared, so an &lt;Element&gt; in any XML namespace matches.
            /// </summary>
            public override bool Invoke(XElement x) => string.Equals(x.Name.LocalName, "Element");
        }

        [Serializable]
        internal sealed class IsType102Element : FSharpFunc<DirectElement, bool>
        {
            internal static readonly IsType102Element Instance = new IsType102Element();

            internal IsType102Element()
            {
            }

            /// <summary>
            /// Keeps parsed elements whose ElementType attribute was exactly 102.
            /// </summary>
            public override bool Invoke(DirectElement tupledArg) => tupledArg.Item1 == 102;
        }

        [Serializable]
        internal sealed class PrefixLineMatcher : FSharpFunc<string, FSharpOption<string>>
        {
            /// <summary>
            /// The prefix is captured when the closure is built. An empty prefix matches every line
            /// and returns the whole line trimmed.
            /// </summary>
            public string prefix;

            internal PrefixLineMatcher(string prefix)
            {
                this.prefix = prefix;
            }

            public override FSharpOption<string> Invoke(string l)
            {
                // The prefix match ignores case, but the returned remainder keeps its original
                // case and is trimmed.
                if (l.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return FSharpOption<string>.Some(l.Substring(prefix.Length).Trim());
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class VarInputName : FSharpFunc<string, FSharpOption<string>>
        {
            internal static readonly VarInputName Instance = new VarInputName();

            internal VarInputName()
            {
            }

            public override FSharpOption<string> Invoke(string l)
            {
                if (l.StartsWith("VAR_IN:", StringComparison.OrdinalIgnoreCase))
                {
                    // 7 is the length of "VAR_IN:". Split always returns at least one element, so
                    // Head does not fail, and only the text before the first comma is used. For
                    // example, "VAR_IN: IN1, BOOL" yields "IN1".
                    string name = ArrayModule.Head(l.Substring(7).Split(',', StringSplitOptions.None)).Trim();
                    // Empty names and the EN pin, in any case, are dropped and give None.
                    if (name != "" && !name.Equals("EN", StringComparison.OrdinalIgnoreCase))
                    {
                        return FSharpOption<string>.Some(name);
                    }
                    return null;
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class VarOutputName : FSharpFunc<string, FSharpOption<string>>
        {
            internal static readonly VarOutputName Instance = new VarOutputName();

            internal VarOutputName()
            {
            }

            public override FSharpOption<string> Invoke(string l)
            {
                if (l.StartsWith("VAR_OUT:", StringComparison.OrdinalIgnoreCase))
                {
                    // 8 is the length of "VAR_OUT:". As with inputs, only the first
                    // comma-separated field is used, and the ENO pin is excluded.
                    string name = ArrayModule.Head(l.Substring(8).Split(',', StringSplitOptions.None)).Trim();
                    if (name != "" && !name.Equals("ENO", StringComparison.OrdinalIgnoreCase))
                    {
                        return FSharpOption<string>.Some(name);
                    }
                    return null;
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class LeftOfBoxColumn : FSharpFunc<DirectElement, FSharpOption<Tuple<int, string>>>
        {
            /// <summary>
            /// This captures the box position that parsed elements are compared against through
            /// their Item3.
            /// </summary>
            public int boxCol;

            internal LeftOfBoxColumn(int boxCol)
            {
                this.boxCol = boxCol;
            }

            public override FSharpOption<Tuple<int, string>> Invoke(DirectElement tupledArg)
            {
                // Matches type-70 elements whose Item3 is exactly one less than boxCol and returns
                // their (Item2, value). For example, with boxCol 5 only Item3 4 matches.
                if (tupledArg.Item1 == 70 && tupledArg.Item3 == boxCol - 1)
                {
                    return FSharpOption<Tuple<int, string>>.Some(Tuple.Create(tupledArg.Item2, tupledArg.Item6));
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class ColumnAtOffset : FSharpFunc<DirectElement, FSharpOption<Tuple<int, string>>>
        {
            public int boxCol;
            public int colProp;

            internal ColumnAtOffset(int boxCol, int colProp)
            {
                this.boxCol = boxCol;
                this.colProp = colProp;
            }

            public override FSharpOption<Tuple<int, string>> Invoke(DirectElement tupledArg)
            {
                // This is the same test as LeftOfBoxColumn, but the target Item3 is boxCol plus
                // colProp. For example, boxCol 5 with colProp 2 matches Item3 7.
                if (tupledArg.Item1 == 70 && tupledArg.Item3 == boxCol + colProp)
                {
                    return FSharpOption<Tuple<int, string>>.Some(Tuple.Create(tupledArg.Item2, tupledArg.Item6));
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class HasPinValue : FSharpFunc<Tuple<string, string>, bool>
        {
            internal static readonly HasPinValue Instance = new HasPinValue();

            internal HasPinValue()
            {
            }

            /// <summary>
            /// Only an exactly empty value is rejected. A whitespace-only value passes.
            /// </summary>
            public override bool Invoke(Tuple<string, string> tupledArg) => !string.Equals(tupledArg.Item2, "");
        }

        [Serializable]
        internal sealed class PairInputPins : OptimizedClosures.FSharpFunc<int, string, Tuple<string, string>>
        {
            /// <summary>
            /// The box's row, used as the base for pin row lookups.
            /// </summary>
            public int boxRow;
            /// <summary>
            /// Maps a row number to the name found on that row. Rows missing from the map give an
            /// empty value.
            /// </summary>
            public FSharpMap<int, string> inPinByRow;

            internal PairInputPins(int boxRow, FSharpMap<int, string> inPinByRow)
            {
                this.boxRow = boxRow;
                this.inPinByRow = inPinByRow;
            }

            /// <summary>
            /// The pin at index idx is looked up on row boxRow + 1 + idx, so pins start on the row
            /// below the box. For example, boxRow 4 and idx 0 read row 5. A missing row pairs the
            /// pin name with "".
            /// </summary>
            public override Tuple<string, string> Invoke(int idx, string pName)
            {
                FSharpOption<string> found = MapModule.TryFind(boxRow + 1 + idx, inPinByRow);
                string value = found != null ? found.Value : "";
                return Tuple.Create(pName, value);
            }
        }

        [Serializable]
        internal sealed class IsPairedPin : FSharpFunc<Tuple<string, string>, bool>
        {
            internal static readonly IsPairedPin Instance = new IsPairedPin();

            internal IsPairedPin()
            {
            }

            /// <summary>
            /// Drops pairs whose value is the "" placeholder produced when no row entry was found.
            /// </summary>
            public override bool Invoke(Tuple<string, string> tupledArg) => !string.Equals(tupledArg.Item2, "");
        }

        [Serializable]
        internal sealed class PairOutputPins : OptimizedClosures.FSharpFunc<int, string, Tuple<string, string>>
        {
            public int boxRow;
            public FSharpMap<int, string> outPinByRow;

            internal PairOutputPins(int boxRow, FSharpMap<int, string> outPinByRow)
            {
                this.boxRow = boxRow;
                this.outPinByRow = outPinByRow;
            }

            public override Tuple<string, string> Invoke(int idx, string pName)
            {
                // Output pins use the same row rule as PairInputPins, but look rows up in
                // outPinByRow.
                FSharpOption<string> found = MapModule.TryFind(boxRow + 1 + idx, outPinByRow);
                string value = found != null ? found.Value : "";
                return Tuple.Create(pName, value);
            }
        }

        [Serializable]
        internal sealed class IsBeforeBoxColumn : FSharpFunc<DirectElement, bool>
        {
            public int boxCol;

            internal IsBeforeBoxColumn(int boxCol)
            {
                this.boxCol = boxCol;
            }

            /// <summary>
            /// This is a strict comparison, so an element whose Item3 equals boxCol is excluded.
            /// </summary>
            public override bool Invoke(DirectElement tupledArg) => tupledArg.Item3 < boxCol;
        }

        [Serializable]
        internal sealed class SelectPinValue : FSharpFunc<Tuple<string, string>, string>
        {
            internal static readonly SelectPinValue Instance = new SelectPinValue();

            internal SelectPinValue()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg) => tupledArg.Item2;
        }

        // Element types 14..17 in the first sub-column that carry text.
        [Serializable]
        internal sealed class ExtractBoxText : FSharpFunc<DirectElement, FSharpOption<Tuple<int, int, int, string>>>
        {
            internal static readonly ExtractBoxText Instance = new ExtractBoxText();

            internal ExtractBoxText()
            {
            }

            public override FSharpOption<Tuple<int, int, int, string>> Invoke(DirectElement tupledArg)
            {
                int elementType = tupledArg.Item1;
                string text = tupledArg.Item6;
                // The element must have a type from 14 to 17 inclusive and subCol 0, and its text
                // must not be blank. The result drops subCol and param and keeps (type, Item2,
                // Item3, text).
                if (elementType >= 14 && elementType <= 17
                    && tupledArg.Item4 == 0
                    && !string.IsNullOrWhiteSpace(text))
                {
                    return FSharpOption<Tuple<int, int, int, string>>.Some(
                        Tuple.Create(elementType, tupledArg.Item2, tupledArg.Item3, text));
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class IsProgramOrContainer : FSharpFunc<XElement, bool>
        {
            /// <summary>
            /// Tag names treated as parent containers, compared by local name.
            /// </summary>
            public FSharpSet<string> parentContainerTags;

            internal IsProgramOrContainer(FSharpSet<string> parentContainerTags)
            {
                this.parentContainerTags = parentContainerTags;
            }

            public override bool Invoke(XElement a)
            {
                // An ancestor counts if its tag is in the set or is LDProgram, even when LDProgram
                // is not in the set.
                if (parentContainerTags.Contains(a.Name.LocalName))
                {
                    return true;
                }
                return string.Equals(a.Name.LocalName, "LDProgram");
            }
        }

        [Serializable]
        internal sealed class ContainsParentTag : FSharpFunc<XElement, bool>
        {
            public FSharpSet<string> parentContainerTags;

            internal ContainsParentTag(FSharpSet<string> parentContainerTags)
            {
                this.parentContainerTags = parentContainerTags;
            }

            public override bool Invoke(XElement a) => parentContainerTags.Contains(a.Name.LocalName);
        }

        [Serializable]
        internal sealed class IsRoutineOrProgramContainer : FSharpFunc<XElement, bool>
        {
            public FSharpSet<string> containerTags;
            public FSharpSet<string> parentContainerTags;

            internal IsRoutineOrProgramContainer(FSharpSet<string> containerTags, FSharpSet<string> parentContainerTags)
            {
                this.containerTags = containerTags;
                this.parentContainerTags = parentContainerTags;
            }

            public override bool Invoke(XElement x)
            {
                string tag = x.Name.LocalName;
                // Elements whose tag is not in containerTags are never selected, whatever their
                // ancestry.
                if (!containerTags.Contains(tag))
                {
                    return false;
                }
                // An LDRoutine is selected only when no ancestor is an LDProgram or a parent
                // container tag.
                if (string.Equals(tag, "LDRoutine"))
                {
                    return !SeqModule.Exists(new IsProgramOrContainer(parentContainerTags), x.Ancestors());
                }
                // LDProgram and ST_Program are selected only when no ancestor has a parent
                // container tag. Any other container tag is selected unconditionally.
                if (string.Equals(tag, "LDProgram") || string.Equals(tag, "ST_Program"))
                {
                    return !SeqModule.Exists(new ContainsParentTag(parentContainerTags), x.Ancestors());
                }
                return true;
            }
        }

        [Serializable]
        internal sealed class ExtractTextNode : FSharpFunc<XNode, FSharpOption<string>>
        {
            internal static readonly ExtractTextNode Instance = new ExtractTextNode();

            internal ExtractTextNode()
            {
            }

            public override FSharpOption<string> Invoke(XNode node)
            {
                // Only direct text nodes count. XCData derives from XText, so CDATA content is
                // included, and whitespace-only text gives None.
                if (node is XText text && !string.IsNullOrWhiteSpace(text.Value))
                {
                    return FSharpOption<string>.Some(text.Value.Trim());
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class IsProgramDataElement : FSharpFunc<XElement, bool>
        {
            internal static readonly IsProgramDataElement Instance = new IsProgramDataElement();

            internal IsProgramDataElement()
            {
            }

            /// <summary>
            /// Matches by local name only, so any namespace is accepted.
            /// </summary>
            public override bool Invoke(XElement x) => string.Equals(x.Name.LocalName, "ProgramData");
        }

        [Serializable]
        internal sealed class InstructionElementFilter : FSharpFunc<XElement, bool>
        {
            internal static readonly InstructionElementFilter Instance = new InstructionElementFilter();

            internal InstructionElementFilter()
            {
            }

            /// <summary>
            /// Despite the class name, this accepts only elements whose local name is ST_Program.
            /// </summary>
            public override bool Invoke(XElement x) => string.Equals(x.Name.LocalName, "ST_Program");
        }

        [Serializable]
        internal sealed class IsParentContainerNode : FSharpFunc<XElement, bool>
        {
            public FSharpSet<string> parentContainerTags;

            internal IsParentContainerNode(FSharpSet<string> parentContainerTags)
            {
                this.parentContainerTags = parentContainerTags;
            }

            public override bool Invoke(XElement a) => parentContainerTags.Contains(a.Name.LocalName);
        }

        [Serializable]
        internal sealed class IsNotProgramNode : FSharpFunc<XElement, bool>
        {
            /// <summary>
            /// The program element whose boundary stops the ancestor walk. Comparison is by
            /// reference, not by content.
            /// </summary>
            public XElement progNode;

            internal IsNotProgramNode(XElement progNode)
            {
                this.progNode = progNode;
            }

            public override bool Invoke(XElement a) => !ReferenceEquals(a, progNode);
        }

        [Serializable]
        internal sealed class IsOrphanRung : FSharpFunc<XElement, bool>
        {
            public FSharpSet<string> parentContainerTags;
            public XElement progNode;

            internal IsOrphanRung(FSharpSet<string> parentContainerTags, XElement progNode)
            {
                this.parentContainerTags = parentContainerTags;
                this.progNode = progNode;
            }

            public override bool Invoke(XElement x)
            {
                // A Rung counts when no ancestor between it and progNode has a parent container
                // tag. TakeWhile stops before progNode, so containers at or above the program are
                // ignored. If progNode is not an ancestor, every ancestor is checked.
                if (string.Equals(x.Name.LocalName, "Rung"))
                {
                    return !SeqModule.Exists(
                        new IsParentContainerNode(parentContainerTags),
                        SeqModule.TakeWhile(new IsNotProgramNode(progNode), x.Ancestors()));
                }
                // Elements that are not Rung elements are never treated as orphan rungs.
                return false;
            }
        }

        [Serializable]
        internal sealed class IsConfigurationElement : FSharpFunc<XElement, bool>
        {
            internal static readonly IsConfigurationElement Instance = new IsConfigurationElement();

            internal IsConfigurationElement()
            {
            }

            public override bool Invoke(XElement x) => string.Equals(x.Name.LocalName, "Configuration");
        }

        [Serializable]
        internal sealed class IsPercentTag : FSharpFunc<NormalizedTag, bool>
        {
            internal static readonly IsPercentTag Instance = new IsPercentTag();

            internal IsPercentTag()
            {
            }

            /// <summary>
            /// The comparison is ordinal and case-sensitive and checks only the first character
            /// against '%'.
            /// </summary>
            public override bool Invoke(NormalizedTag t) => t.address.StartsWith("%", StringComparison.Ordinal);
        }

        [Serializable]
        internal sealed class MatchesSpecialAddress : FSharpFunc<NormalizedTag, bool>
        {
            internal static readonly MatchesSpecialAddress Instance = new MatchesSpecialAddress();

            internal MatchesSpecialAddress()
            {
            }

            /// <summary>
            /// Delegates to the shared s_specialAddrRx pattern held by the parser class.
            /// </summary>
            public override bool Invoke(NormalizedTag t) => s_specialAddrRx.IsMatch(t.address);
        }

        [Serializable]
        internal sealed class IsDirectVarCommentElement : FSharpFunc<XElement, bool>
        {
            internal static readonly IsDirectVarCommentElement Instance = new IsDirectVarCommentElement();

            internal IsDirectVarCommentElement()
            {
            }

            public override bool Invoke(XElement x) => string.Equals(x.Name.LocalName, "DirectVarCommentV2");
        }

        [Serializable]
        internal sealed class HasPrefixedKind : FSharpFunc<NormalizedTag, bool>
        {
            /// <summary>
            /// Slot configuration passed to XgkSlotConfig.lookupKind for each address tested.
            /// </summary>
            public FSharpList<XgkSlotConfig.Slot> xgkSlots;

            internal HasPrefixedKind(FSharpList<XgkSlotConfig.Slot> xgkSlots)
            {
                this.xgkSlots = xgkSlots;
            }

            public override bool Invoke(NormalizedTag t)
            {
                // Blank addresses and those not starting with P or p are rejected before any slot
                // lookup.
                if (!string.IsNullOrWhiteSpace(t.address) && t.address.StartsWith("P", StringComparison.OrdinalIgnoreCase))
                {
                    // True only when lookupKind returns None for the address, meaning no slot kind
                    // was found for this P-address.
                    return XgkSlotConfig.lookupKind(xgkSlots, t.address) == null;
                }
                return false;
            }
        }
    }
}
