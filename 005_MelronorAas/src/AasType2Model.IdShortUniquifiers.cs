/*
 * Gives AAS elements, properties and shell documents idShorts that do not clash, using small
 * function objects that F# list and map functions can call. The uniquifiers share a
 * HashSet<string> owned by the caller. Each candidate is added to that set. On a clash, a stem is
 * cut to a fixed length, stripped of trailing underscores and numbered "_2", "_3" and upward
 * through a curried "%s_%d" formatter, which the SuffixStem and SuffixIndex classes wrap. Because
 * the set is mutated, the first node to claim a name keeps it and later nodes get suffixes, so
 * call order decides the result. Two mappers rebuild collection nodes with ensureUniqueSiblings
 * applied to their children, and a chooser, filter and builder split and rebuild flat property
 * lists.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using SuffixFormatter = Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        [Serializable]
        internal sealed partial class ElementMapper : FSharpFunc<AasElementNode, AasElementNode>
        {
            /// <summary>
            /// Rebuilds only collection nodes. Tag 7 (AasSmc) and tag 8 (AasSmcQual) get a new node
            /// with the same idShort, label and, for tag 8, qualifiers, while their children go
            /// through ensureUniqueSiblings. The input node is not modified, so callers must use
            /// the returned value.
            /// </summary>
            public override AasElementNode Invoke(AasElementNode n)
            {
                switch (n.Tag)
                {

                case 7:
                {
                    AasElementNode.AasSmc smcNode = (AasElementNode.AasSmc)n;

                    string idShort = smcNode._idShort;

                    FSharpOption<string> displayLabel = smcNode._displayLabel;

                    FSharpList<AasElementNode> children = smcNode._children;

                    return AasElementNode.NewAasSmc(idShort, displayLabel, ensureUniqueSiblings(children));
                }
                case 8:
                {
                    AasElementNode.AasSmcQual smcQualNode = (AasElementNode.AasSmcQual)n;

                    FSharpList<Tuple<string, string, string>> qualifiers = smcQualNode._qualifiers;

                    string idShort = smcQualNode._idShort;

                    FSharpOption<string> displayLabel = smcQualNode._displayLabel;

                    FSharpList<AasElementNode> children = smcQualNode._children;

                    return AasElementNode.NewAasSmcQual(idShort, displayLabel, qualifiers, ensureUniqueSiblings(children));
                }
                default:
                    // Nodes of any other tag are returned as the same instance, with nothing
                    // rebuilt.
                    return n;
                }
            }

            /// <summary>
            /// The mapper holds no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly ElementMapper Shared = new ElementMapper();
        }

        /// <summary>
        /// Second stage of the curried "%s_%d" formatter. It holds the function already given the
        /// stem, passes the integer suffix to it and returns the finished string.
        /// </summary>
        [Serializable]
        internal sealed class SuffixIndexOne : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunction;

            internal SuffixIndexOne(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(int index)
            {
                return InnerFunction.Invoke(index);
            }
        }

        /// <summary>
        /// First stage of the formatter. It applies the printf factory to the stem and wraps the
        /// resulting int-to-string function in SuffixIndexOne. InvokeFast with "Motor" and 2
        /// therefore yields "Motor_2". ElementIdShortUniquifier uses this pair for its first
        /// numbered try.
        /// </summary>
        [Serializable]
        internal sealed class SuffixStemOne : SuffixFormatter
        {
            public SuffixFormatter InnerFactory;

            internal SuffixStemOne(SuffixFormatter innerFactory)
            {
                InnerFactory = innerFactory;
            }

            public override FSharpFunc<int, string> Invoke(string stem)
            {
                FSharpFunc<int, string> withStem = InnerFactory.Invoke(stem);
                return new SuffixIndexOne(withStem);
            }
        }

        /// <summary>
        /// Forwards the suffix exactly like SuffixIndexOne. It is produced by SuffixStemTwo for the
        /// retry loop of ElementIdShortUniquifier.
        /// </summary>
        [Serializable]
        internal sealed class SuffixIndexTwo : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunction;

            internal SuffixIndexTwo(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(int index)
            {
                return InnerFunction.Invoke(index);
            }
        }

        /// <summary>
        /// Works the same way as SuffixStemOne, but wraps its result in SuffixIndexTwo. It is used
        /// only inside the element retry loop.
        /// </summary>
        [Serializable]
        internal sealed class SuffixStemTwo : SuffixFormatter
        {
            public SuffixFormatter InnerFactory;

            internal SuffixStemTwo(SuffixFormatter innerFactory)
            {
                InnerFactory = innerFactory;
            }

            public override FSharpFunc<int, string> Invoke(string stem)
            {
                FSharpFunc<int, string> withStem = InnerFactory.Invoke(stem);
                return new SuffixIndexTwo(withStem);
            }
        }

        /// <summary>
        /// Gives an element node an idShort that is not yet in the shared set. It then rebuilds the
        /// node under that name with RekeyNode.
        /// </summary>
        [Serializable]
        internal sealed class ElementIdShortUniquifier : FSharpFunc<AasElementNode, AasElementNode>
        {
            /// <summary>
            /// Shared with the caller and with every other call. Each accepted idShort is added
            /// here, so a name stays taken for all later nodes that use the same set.
            /// </summary>
            public HashSet<string> used;

            /// <summary>
            /// This class never calls normalizeListChild itself; it only hands it to RekeyNode.
            /// </summary>
            public FSharpFunc<AasElementNode, AasElementNode> normalizeListChild;

            internal ElementIdShortUniquifier(HashSet<string> used, FSharpFunc<AasElementNode, AasElementNode> normalizeListChild)
            {
                this.used = used;
                this.normalizeListChild = normalizeListChild;
            }

            public override AasElementNode Invoke(AasElementNode node)
            {
                // HashSet.Add tests and reserves the candidate in one step. A true result means
                // the name was free and now belongs to this node.
                string candidate = makeScopedIdShort("Elem", node.IdShort);

                string idShort;

                if (used.Add(candidate))
                {
                    idShort = candidate;
                }
                else
                {
                    // On a clash, the candidate is cut to 120 characters and trailing underscores
                    // are removed, so a cut ending in "_" does not produce "__2". For example, a
                    // 130-character name becomes its first 120 characters plus "_2".
                    string stem = candidate.Length > 120 ? candidate.Substring(0, 120).TrimEnd('_') : candidate;

                    // Numbering starts at 2, so the unsuffixed name counts as the first.
                    int suffix = 2;

                    SuffixFormatter format = PrintfModule.PrintFormatToStringThen<SuffixFormatter>(
                        new PrintfFormat<SuffixFormatter, Unit, string, string, Tuple<string, int>>("%s_%d"));

                    string numbered = FSharpFunc<string, int>.InvokeFast<string>(new SuffixStemOne(format), stem, suffix);

                    // A failed Add means the numbered name is already taken, so the suffix rises
                    // by one until Add succeeds. For example, if "Motor", "Motor_2" and "Motor_3"
                    // are taken, the result is "Motor_4".
                    while (!used.Add(numbered))
                    {
                        suffix = suffix + 1;

                        format = PrintfModule.PrintFormatToStringThen<SuffixFormatter>(
                            new PrintfFormat<SuffixFormatter, Unit, string, string, Tuple<string, int>>("%s_%d"));

                        numbered = FSharpFunc<string, int>.InvokeFast<string>(new SuffixStemTwo(format), stem, suffix);
                    }

                    idShort = numbered;
                }

                // The chosen idShort is already reserved in used when RekeyNode receives it.
                return RekeyNode(normalizeListChild, node, idShort);
            }
        }

        /// <summary>
        /// Forwards the suffix exactly like SuffixIndexOne. It is produced by SuffixStemThree for
        /// the first numbered try in IdShortUniquifier.
        /// </summary>
        [Serializable]
        internal sealed class SuffixIndexThree : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunction;

            internal SuffixIndexThree(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(int index)
            {
                return InnerFunction.Invoke(index);
            }
        }

        /// <summary>
        /// Applies the factory to the stem and wraps the result in SuffixIndexThree. It is used
        /// once per clash, before the IdShortUniquifier loop.
        /// </summary>
        [Serializable]
        internal sealed class SuffixStemThree : SuffixFormatter
        {
            public SuffixFormatter InnerFactory;

            internal SuffixStemThree(SuffixFormatter innerFactory)
            {
                InnerFactory = innerFactory;
            }

            public override FSharpFunc<int, string> Invoke(string stem)
            {
                FSharpFunc<int, string> withStem = InnerFactory.Invoke(stem);
                return new SuffixIndexThree(withStem);
            }
        }

        /// <summary>
        /// Forwards the suffix exactly like SuffixIndexOne. It belongs to the IdShortUniquifier
        /// retry loop.
        /// </summary>
        [Serializable]
        internal sealed class SuffixIndexFour : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunction;

            internal SuffixIndexFour(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(int index)
            {
                return InnerFunction.Invoke(index);
            }
        }

        /// <summary>
        /// Applies the factory to the stem and wraps the result in SuffixIndexFour. Each pass of
        /// the IdShortUniquifier loop builds one of these.
        /// </summary>
        [Serializable]
        internal sealed class SuffixStemFour : SuffixFormatter
        {
            public SuffixFormatter InnerFactory;

            internal SuffixStemFour(SuffixFormatter innerFactory)
            {
                InnerFactory = innerFactory;
            }

            public override FSharpFunc<int, string> Invoke(string stem)
            {
                FSharpFunc<int, string> withStem = InnerFactory.Invoke(stem);
                return new SuffixIndexFour(withStem);
            }
        }

        /// <summary>
        /// Reserves plain strings, in the same way as ElementIdShortUniquifier. It returns the
        /// unique name itself rather than a rebuilt node.
        /// </summary>
        [Serializable]
        internal sealed class IdShortUniquifier : FSharpFunc<string, string>
        {
            /// <summary>
            /// Passed as the first argument to makeScopedIdShort with every raw name.
            /// </summary>
            public string fallbackStem;

            public HashSet<string> used;

            internal IdShortUniquifier(string fallbackStem, HashSet<string> used)
            {
                this.fallbackStem = fallbackStem;
                this.used = used;
            }

            public override string Invoke(string raw)
            {
                string candidate = makeScopedIdShort(fallbackStem, raw);

                if (used.Add(candidate))
                    return candidate;

                // The cut length here is 114, against 120 for elements and 116 for shells. With a
                // suffix of "_2" the result is at most 116 characters.
                string stem = candidate.Length > 114 ? candidate.Substring(0, 114).TrimEnd('_') : candidate;

                int suffix = 2;

                SuffixFormatter format = PrintfModule.PrintFormatToStringThen<SuffixFormatter>(
                    new PrintfFormat<SuffixFormatter, Unit, string, string, Tuple<string, int>>("%s_%d"));

                string numbered = FSharpFunc<string, int>.InvokeFast<string>(new SuffixStemThree(format), stem, suffix);

                // Same search as for elements: the suffix rises from 2 until a name not yet in
                // used is found and reserved.
                while (!used.Add(numbered))
                {
                    suffix = suffix + 1;

                    format = PrintfModule.PrintFormatToStringThen<SuffixFormatter>(
                        new PrintfFormat<SuffixFormatter, Unit, string, string, Tuple<string, int>>("%s_%d"));

                    numbered = FSharpFunc<string, int>.InvokeFast<string>(new SuffixStemFour(format), stem, suffix);
                }

                return numbered;
            }
        }

        /// <summary>
        /// Forwards the suffix exactly like SuffixIndexOne. It is produced by SuffixStemFive for
        /// the first numbered try in ShellDocUniquifier.
        /// </summary>
        [Serializable]
        internal sealed class SuffixIndexFive : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunction;

            internal SuffixIndexFive(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(int index)
            {
                return InnerFunction.Invoke(index);
            }
        }

        /// <summary>
        /// Applies the factory to the stem and wraps the result in SuffixIndexFive.
        /// </summary>
        [Serializable]
        internal sealed class SuffixStemFive : SuffixFormatter
        {
            public SuffixFormatter InnerFactory;

            internal SuffixStemFive(SuffixFormatter innerFactory)
            {
                InnerFactory = innerFactory;
            }

            public override FSharpFunc<int, string> Invoke(string stem)
            {
                FSharpFunc<int, string> withStem = InnerFactory.Invoke(stem);
                return new SuffixIndexFive(withStem);
            }
        }

        /// <summary>
        /// Forwards the suffix exactly like SuffixIndexOne. It belongs to the ShellDocUniquifier
        /// retry loop.
        /// </summary>
        [Serializable]
        internal sealed class SuffixIndexSix : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> InnerFunction;

            internal SuffixIndexSix(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(int index)
            {
                return InnerFunction.Invoke(index);
            }
        }

        /// <summary>
        /// Applies the factory to the stem and wraps the result in SuffixIndexSix. Each pass of the
        /// shell retry loop builds one of these.
        /// </summary>
        [Serializable]
        internal sealed class SuffixStemSix : SuffixFormatter
        {
            public SuffixFormatter InnerFactory;

            internal SuffixStemSix(SuffixFormatter innerFactory)
            {
                InnerFactory = innerFactory;
            }

            public override FSharpFunc<int, string> Invoke(string stem)
            {
                FSharpFunc<int, string> withStem = InnerFactory.Invoke(stem);
                return new SuffixIndexSix(withStem);
            }
        }

        /// <summary>
        /// Takes a shell's position and the shell document in one two-argument call. The position
        /// decides both the prefix and whether a "_System" variant may be tried before numbering.
        /// </summary>
        [Serializable]
        internal sealed class ShellDocUniquifier : OptimizedClosures.FSharpFunc<int, AasShellDoc, AasShellDoc>
        {
            public HashSet<string> used;

            internal ShellDocUniquifier(HashSet<string> used)
            {
                this.used = used;
            }

            public override AasShellDoc Invoke(int idx, AasShellDoc sh)
            {
                // Uses a case-sensitive ordinal search. A null idValue counts as not a system id
                // and does not throw.
                bool isSystemId =
                    sh.idValue != null && sh.idValue.Contains(":system:", StringComparison.Ordinal);

                // Only the shell at idx 0 whose id lacks ":system:" gets "Project". Every later
                // shell, and a first shell with an id such as "urn:x:system:1", gets "System".
                string prefix = (idx == 0 && !isSystemId) ? "Project" : "System";

                string candidate = makeScopedIdShort(prefix, sh.idShortValue);

                string idShort;

                if (used.Add(candidate))
                {
                    idShort = candidate;
                }
                else
                {
                    // The stem is cut to 116 characters, so the 7-character "_System" ending keeps
                    // the variant at 123 characters at most.
                    string stem = candidate.Length > 116 ? candidate.Substring(0, 116).TrimEnd('_') : candidate;

                    string systemCandidate = string.Concat(stem, "_System");

                    // The idx > 0 test comes first, so the shell at idx 0 never reserves a
                    // "_System" name. If that variant is also taken, numbering starts from the
                    // stem, not from the variant. For example, with "Press" and "Press_System"
                    // both taken, the result is "Press_2".
                    if (idx > 0 && used.Add(systemCandidate))
                    {
                        idShort = systemCandidate;
                    }
                    else
                    {
                        int suffix = 2;

                        SuffixFormatter format = PrintfModule.PrintFormatToStringThen<SuffixFormatter>(
                            new PrintfFormat<SuffixFormatter, Unit, string, string, Tuple<string, int>>("%s_%d"));

                        string numbered = FSharpFunc<string, int>.InvokeFast<string>(new SuffixStemFive(format), stem, suffix);

                        while (!used.Add(numbered))
                        {
                            suffix = suffix + 1;

                            format = PrintfModule.PrintFormatToStringThen<SuffixFormatter>(
                                new PrintfFormat<SuffixFormatter, Unit, string, string, Tuple<string, int>>("%s_%d"));

                            numbered = FSharpFunc<string, int>.InvokeFast<string>(new SuffixStemSix(format), stem, suffix);
                        }

                        idShort = numbered;
                    }
                }

                // Builds a copy in which only the idShort is replaced; the other five fields pass
                // through unchanged.
                return new AasShellDoc(sh.idValue, idShort, sh.displayNameValue, sh.assetTypeValue, sh.globalAssetIdValue, sh.submodelRefsValue);
            }
        }

        /// <summary>
        /// Does the same rebuild as ElementMapper: tags 7 and 8 get ensureUniqueSiblings on their
        /// children, and every other node is returned unchanged. It is a separate class with its
        /// own shared instance.
        /// </summary>
        [Serializable]
        internal sealed class NodeUniqueSiblings : FSharpFunc<AasElementNode, AasElementNode>
        {
            internal NodeUniqueSiblings()
            {
            }

            public override AasElementNode Invoke(AasElementNode other)
            {
                switch (other.Tag)
                {

                case 7:
                {
                    AasElementNode.AasSmc smcNode = (AasElementNode.AasSmc)other;

                    string idShort = smcNode._idShort;

                    FSharpOption<string> displayLabel = smcNode._displayLabel;

                    FSharpList<AasElementNode> children = smcNode._children;

                    return AasElementNode.NewAasSmc(idShort, displayLabel, ensureUniqueSiblings(children));
                }
                case 8:
                {
                    AasElementNode.AasSmcQual smcQualNode = (AasElementNode.AasSmcQual)other;

                    FSharpList<Tuple<string, string, string>> qualifiers = smcQualNode._qualifiers;

                    string idShort = smcQualNode._idShort;

                    FSharpOption<string> displayLabel = smcQualNode._displayLabel;

                    FSharpList<AasElementNode> children = smcQualNode._children;

                    return AasElementNode.NewAasSmcQual(idShort, displayLabel, qualifiers, ensureUniqueSiblings(children));
                }
                default:
                    return other;
                }
            }

            internal static readonly NodeUniqueSiblings Shared = new NodeUniqueSiblings();
        }

        /// <summary>
        /// Returns Some only for property nodes (tag 0), as (idShort, (displayLabel, valueType,
        /// readOnly)). The property's value is dropped. This tuple shape matches the map values
        /// that FlatPropNodeBuilder looks up.
        /// </summary>
        [Serializable]
        internal sealed class InlinePropertyChooser : FSharpFunc<AasElementNode, FSharpOption<Tuple<string, Tuple<FSharpOption<string>, AasValueType, bool>>>>
        {
            internal InlinePropertyChooser()
            {
            }

            public override FSharpOption<Tuple<string, Tuple<FSharpOption<string>, AasValueType, bool>>> Invoke(AasElementNode node)
            {
                if (node.Tag == 0)
                {
                    AasElementNode.AasProp propNode = (AasElementNode.AasProp)node;

                    AasValueType valueType = propNode._valueType;

                    bool readOnly = propNode._readOnly;

                    string idShort = propNode._idShort;

                    FSharpOption<string> displayLabel = propNode._displayLabel;

                    return FSharpOption<Tuple<string, Tuple<FSharpOption<string>, AasValueType, bool>>>.Some(
                        new Tuple<string, Tuple<FSharpOption<string>, AasValueType, bool>>(
                            idShort,
                            new Tuple<FSharpOption<string>, AasValueType, bool>(displayLabel, valueType, readOnly)));
                }

                return FSharpOption<Tuple<string, Tuple<FSharpOption<string>, AasValueType, bool>>>.None;
            }

            internal static readonly InlinePropertyChooser Shared = new InlinePropertyChooser();
        }

        /// <summary>
        /// Complement of InlinePropertyChooser: it is true exactly for nodes whose tag is not 0.
        /// Together the two split any child list with no overlap and nothing left out.
        /// </summary>
        [Serializable]
        internal sealed class NonInlinePropertyFilter : FSharpFunc<AasElementNode, bool>
        {
            internal NonInlinePropertyFilter()
            {
            }

            public override bool Invoke(AasElementNode node)
            {
                return node.Tag != 0;
            }

            internal static readonly NonInlinePropertyFilter Shared = new NonInlinePropertyFilter();
        }

        /// <summary>
        /// Turns a (key, raw value) pair into a property node. Settings come from an existing
        /// property where one matches, otherwise from defaults derived from the idShort.
        /// </summary>
        [Serializable]
        internal sealed class FlatPropNodeBuilder : FSharpFunc<Tuple<string, string>, AasElementNode>
        {
            /// <summary>
            /// Keyed by idShort, so lookups use the scoped idShort, not the raw key.
            /// </summary>
            public FSharpMap<string, Tuple<FSharpOption<string>, AasValueType, bool>> existingPropsByKey;

            internal FlatPropNodeBuilder(FSharpMap<string, Tuple<FSharpOption<string>, AasValueType, bool>> existingPropsByKey)
            {
                this.existingPropsByKey = existingPropsByKey;
            }

            public override AasElementNode Invoke(Tuple<string, string> tupledArg)
            {
                string key = tupledArg.Item1;

                string rawValue = tupledArg.Item2;

                string idShort = makeScopedIdShort("Prop", key);

                FSharpOption<Tuple<FSharpOption<string>, AasValueType, bool>> existing =
                    MapModule.TryFind<string, Tuple<FSharpOption<string>, AasValueType, bool>>(idShort, existingPropsByKey);

                // An F# None option is null in .NET, so a non-null result means a match. A match
                // keeps its label, type and read-only flag; only the value is refreshed, formatted
                // with the kept type.
                if (existing != null)
                {
                    AasValueType existingType = existing.Value.Item2;

                    bool existingReadOnly = existing.Value.Item3;

                    return AasElementNode.NewAasProp(idShort, existing.Value.Item1, existingType, FormatValue(existingType, rawValue), existingReadOnly);
                }

                // The raw key becomes the display label only when makeScopedIdShort changed it. A
                // key that maps to an identical idShort gets no label.
                FSharpOption<string> displayLabel =
                    string.Equals(idShort, key) ? FSharpOption<string>.None : FSharpOption<string>.Some(key);

                // The value type is chosen from the scoped idShort, not from the raw key, and the
                // same type formats the value.
                AasValueType valueType = AasxSemantics.expectedValueTypeForConceptKey(idShort);

                string value = FormatValue(valueType, rawValue);

                // These four idShorts are matched exactly and case-sensitively, and they get a
                // read-only flag of false. Every other new property is written as read-only.
                bool isHotValue =
                    string.Equals(idShort, "HotPlaneLatestScan")
                    || string.Equals(idShort, "SoftIntegrityOmegaTilde")
                    || string.Equals(idShort, "QualityNgImpactIndex")
                    || string.Equals(idShort, "RemainingUsefulCycles");

                return AasElementNode.NewAasProp(idShort, displayLabel, valueType, value, !isHotValue);
            }
        }

        /// <summary>
        /// Compares the stored pivot key with another pair's key, both taken from Item1, using
        /// ordinal comparison. The result is negative when the pivot sorts first. Ordinal order
        /// follows UTF-16 code units, so "B" comes before "a" (66 &lt; 97). Item2 plays no part.
        /// </summary>
        [Serializable]
        internal sealed class OrdinalKeyComparer : FSharpFunc<Tuple<string, string>, int>
        {
            public string PivotKey;

            internal OrdinalKeyComparer(string pivotKey)
            {
                PivotKey = pivotKey;
            }

            public override int Invoke(Tuple<string, string> tupledArg)
            {
                return StringComparer.Ordinal.Compare(PivotKey, tupledArg.Item1);
            }
        }

        /// <summary>
        /// A curried comparison of two pairs by key. Applying it to the first pair captures that
        /// pair's key, and the returned OrdinalKeyComparer then takes the second pair.
        /// Invoke(a).Invoke(b) therefore compares a's key with b's.
        /// </summary>
        [Serializable]
        internal sealed class OrdinalKeyComparerFactory : FSharpFunc<Tuple<string, string>, FSharpFunc<Tuple<string, string>, int>>
        {
            internal OrdinalKeyComparerFactory()
            {
            }

            public override FSharpFunc<Tuple<string, string>, int> Invoke(Tuple<string, string> tupledArg)
            {
                return new OrdinalKeyComparer(tupledArg.Item1);
            }

            internal static readonly OrdinalKeyComparerFactory Shared = new OrdinalKeyComparerFactory();
        }

        /// <summary>
        /// Forwards each string to InnerFunction and returns that function's result as it is.
        /// </summary>
        [Serializable]
        internal sealed class StringPassThroughClosure : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunction;

            internal StringPassThroughClosure(FSharpFunc<string, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string value)
            {
                return InnerFunction.Invoke(value);
            }
        }
    }
}
