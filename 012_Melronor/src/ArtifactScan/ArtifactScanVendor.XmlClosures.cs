/*
 * These classes are function objects that the XML import hands to F# List, Seq and Map functions,
 * which turn a project document into interpreter definitions. Selector objects pick out Variable
 * elements. Parser objects call ReadVariableDecl on each one and give back a (name, data type,
 * scalar) triple, using parseInitScalar when an initializer is present and defaultScalar when it
 * is not. FunctionBlockMapper assembles these triples, plus parsed ST statements, into a
 * VUserFbDef. ProgramDefParser needs the finished map of those definitions, because it keeps only
 * the program variables whose type names a defined function block. Classes without captured state
 * share a single static Instance; the rest store their captured values in public fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanVendor
    {
        internal sealed partial class InstanceSnapshotMapper
            : FSharpFunc<KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>>>,
                Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>>>>
        {
            /// <summary>
            /// The mapper holds no state, so this one object serves every call.
            /// </summary>
            internal static readonly InstanceSnapshotMapper Instance = new InstanceSnapshotMapper();

            /// <summary>
            /// Rebuilds each entry as (key, (Item1, map)). The map is built by enumerating Item2
            /// through KeyValueToTupleConverter2. The F# map is immutable and is filled at this
            /// point, so later changes to the Dictionary do not reach it.
            /// </summary>
            public override Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>>> Invoke(KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>>> kv)
            {
                return new Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>>>(kv.Key, new Tuple<string, FSharpMap<string, ScalarValue>>(kv.Value.Item1, MapModule.OfSeq(SeqModule.Map(KeyValueToTupleConverter2.Instance, kv.Value.Item2))));
            }
        }

        [Serializable]
        internal sealed class KeyValueToTupleConverter2
            : FSharpFunc<KeyValuePair<string, ScalarValue>, Tuple<string, ScalarValue>>
        {
            internal KeyValueToTupleConverter2()
            {
            }

            /// <summary>
            /// Turns a pair into the tuple shape that MapModule.OfSeq takes. A key/value pair ("x",
            /// v) becomes the tuple ("x", v).
            /// </summary>
            public override Tuple<string, ScalarValue> Invoke(KeyValuePair<string, ScalarValue> kv)
            {
                return new Tuple<string, ScalarValue>(kv.Key, kv.Value);
            }

            internal static readonly KeyValueToTupleConverter2 Instance = new KeyValueToTupleConverter2();
        }

        [Serializable]
        internal sealed class StringFuncPartial : FSharpFunc<string, string>
        {
            /// <summary>
            /// The wrapped one-argument function. This class adds no behaviour of its own: Invoke
            /// only forwards to it.
            /// </summary>
            public FSharpFunc<string, string> Inner;

            internal StringFuncPartial(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string text)
            {
                return Inner.Invoke(text);
            }
        }

        [Serializable]
        internal sealed class StringFuncCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringFuncCurry2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Applies the first argument to Inner at once, then wraps the function that comes back
            /// so that the second argument goes through StringFuncPartial.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> next = Inner.Invoke(text);
                return new StringFuncPartial(next);
            }
        }

        [Serializable]
        internal sealed class StProgramFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StProgramFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Applying this formatter to a, then b, then c gives the same string as Inner applied
            /// to a, b and c. Each step in between allocates one wrapper: StringFuncCurry2 after a,
            /// and StringFuncPartial after b.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(text);
                return new StringFuncCurry2(next);
            }
        }

        [Serializable]
        internal sealed partial class AttributeNameFilter : FSharpFunc<XAttribute, bool>
        {
            /// <summary>
            /// The attribute local name to match. Invoke compares it with string.Equals, which is
            /// ordinal and case-sensitive, and ignores the attribute's namespace.
            /// </summary>
            public string name;

            internal AttributeNameFilter(string name)
            {
                this.name = name;
            }

            public override bool Invoke(XAttribute a)
            {
                return string.Equals(a.Name.LocalName, name);
            }
        }

        [Serializable]
        internal sealed class LocalNameElementFilter : FSharpFunc<XElement, bool>
        {
            /// <summary>
            /// The element local name to match. Because only LocalName is compared, an element in
            /// any namespace with this name passes.
            /// </summary>
            public string localName;

            internal LocalNameElementFilter(string localName)
            {
                this.localName = localName;
            }

            /// <summary>
            /// The test is exact and ordinal, so "variable" does not match "Variable".
            /// </summary>
            public override bool Invoke(XElement c)
            {
                return string.Equals(c.Name.LocalName, localName);
            }
        }

        [Serializable]
        internal sealed class DescendantNameFilter : FSharpFunc<XElement, bool>
        {
            /// <summary>
            /// This class runs the same local-name test as LocalNameElementFilter. Only the
            /// element's own name is checked, not those of its ancestors or children.
            /// </summary>
            public string localName;

            internal DescendantNameFilter(string localName)
            {
                this.localName = localName;
            }

            public override bool Invoke(XElement c)
            {
                return string.Equals(c.Name.LocalName, localName);
            }
        }

        [Serializable]
        internal sealed class GlobalVarMapper : FSharpFunc<XElement, Tuple<string, string, ScalarValue>>
        {
            internal GlobalVarMapper()
            {
            }

            /// <summary>
            /// Builds a global variable triple. It parses the initializer when there is one, and
            /// otherwise falls back to the type's default scalar.
            /// </summary>
            public override Tuple<string, string, ScalarValue> Invoke(XElement vEl)
            {
                Tuple<string, string, FSharpOption<string>> decl = ReadVariableDecl(vEl);
                string name = decl.Item1;
                string dataType = decl.Item2;
                FSharpOption<string> init = decl.Item3;
                // F# represents None as null, so a null option here means the declaration had no
                // initial value. The enum map passed to parseInitScalar is empty, so it carries no
                // enum names for that call.
                ScalarValue value = init != null
                    ? parseInitScalar(dataType, MapModule.Empty<string, int>(), init.Value)
                    : defaultScalar(dataType);
                return new Tuple<string, string, ScalarValue>(name, dataType, value);
            }

            internal static readonly GlobalVarMapper Instance = new GlobalVarMapper();
        }

        [Serializable]
        internal sealed class GlobalVarSelector : FSharpFunc<XElement, FSharpList<XElement>>
        {
            internal GlobalVarSelector()
            {
            }

            public override FSharpList<XElement> Invoke(XElement gv)
            {
                // Gives the Variable elements that xChildren returns under gv. Used with
                // ListModule.Collect, this flattens the variables of several global-variable
                // blocks into one list.
                return xChildren(gv, "Variable");
            }

            internal static readonly GlobalVarSelector Instance = new GlobalVarSelector();
        }

        [Serializable]
        internal sealed class InitScalarParser : FSharpFunc<string, ScalarValue>
        {
            /// <summary>
            /// The data type and enum map are stored when the parser is built. Invoke can then be
            /// applied later to just the raw initializer text.
            /// </summary>
            public string DataType;
            public FSharpMap<string, int> enumMap;

            internal InitScalarParser(string dataType, FSharpMap<string, int> enumMap)
            {
                DataType = dataType;
                this.enumMap = enumMap;
            }

            public override ScalarValue Invoke(string raw)
            {
                return parseInitScalar(DataType, enumMap, raw);
            }
        }

        [Serializable]
        internal sealed class VariableWithDefaultParser : FSharpFunc<XElement, Tuple<string, string, ScalarValue>>
        {
            internal VariableWithDefaultParser()
            {
            }

            /// <summary>
            /// Builds an input-variable triple for FunctionBlockMapper. The initializer is parsed
            /// through an InitScalarParser that holds this variable's type and an empty enum map.
            /// </summary>
            public override Tuple<string, string, ScalarValue> Invoke(XElement vEl)
            {
                Tuple<string, string, FSharpOption<string>> decl = ReadVariableDecl(vEl);
                string name = decl.Item1;
                string dataType = decl.Item2;
                FSharpOption<string> init = decl.Item3;
                FSharpFunc<string, ScalarValue> parser = new InitScalarParser(dataType, MapModule.Empty<string, int>());
                FSharpOption<ScalarValue> parsed = init != null
                    ? FSharpOption<ScalarValue>.Some(parser.Invoke(init.Value))
                    : null;
                // defaultScalar runs for every variable, even one that has an initializer, so it
                // is called with each data type that appears in a declaration. Its result is used
                // only when parsed is None.
                ScalarValue fallback = defaultScalar(dataType);
                ScalarValue value = parsed != null ? parsed.Value : fallback;
                return new Tuple<string, string, ScalarValue>(name, dataType, value);
            }

            internal static readonly VariableWithDefaultParser Instance = new VariableWithDefaultParser();
        }

        [Serializable]
        internal sealed class ChildVariablesSelector : FSharpFunc<XElement, FSharpList<XElement>>
        {
            internal ChildVariablesSelector()
            {
            }

            public override FSharpList<XElement> Invoke(XElement s)
            {
                // Picks the Variable elements out of one InputVars element. Collect then joins the
                // lists from all InputVars sections into one list.
                return xChildren(s, "Variable");
            }

            internal static readonly ChildVariablesSelector Instance = new ChildVariablesSelector();
        }

        [Serializable]
        internal sealed class EnumInitParser : FSharpFunc<string, ScalarValue>
        {
            public string DataType;
            public FSharpMap<string, int> enumMap;

            internal EnumInitParser(string dataType, FSharpMap<string, int> enumMap)
            {
                DataType = dataType;
                this.enumMap = enumMap;
            }

            public override ScalarValue Invoke(string raw)
            {
                // This does the same work as InitScalarParser: the stored type and enum map are
                // passed to parseInitScalar with the raw text.
                return parseInitScalar(DataType, enumMap, raw);
            }
        }

        [Serializable]
        internal sealed class OptionalInitVariableParser : FSharpFunc<XElement, Tuple<string, string, ScalarValue>>
        {
            internal OptionalInitVariableParser()
            {
            }

            /// <summary>
            /// Builds the triples for function block outputs. The logic matches
            /// VariableWithDefaultParser: parse the initializer if one is present, and otherwise
            /// use the type default.
            /// </summary>
            public override Tuple<string, string, ScalarValue> Invoke(XElement vEl)
            {
                Tuple<string, string, FSharpOption<string>> decl = ReadVariableDecl(vEl);
                string name = decl.Item1;
                string dataType = decl.Item2;
                FSharpOption<string> init = decl.Item3;
                FSharpFunc<string, ScalarValue> parser = new EnumInitParser(dataType, MapModule.Empty<string, int>());
                FSharpOption<ScalarValue> parsed = init != null
                    ? FSharpOption<ScalarValue>.Some(parser.Invoke(init.Value))
                    : null;
                ScalarValue fallback = defaultScalar(dataType);
                ScalarValue value = parsed != null ? parsed.Value : fallback;
                return new Tuple<string, string, ScalarValue>(name, dataType, value);
            }

            internal static readonly OptionalInitVariableParser Instance = new OptionalInitVariableParser();
        }

        [Serializable]
        internal sealed class ChildVariableSelector2 : FSharpFunc<XElement, FSharpList<XElement>>
        {
            internal ChildVariableSelector2()
            {
            }

            public override FSharpList<XElement> Invoke(XElement s)
            {
                // Picks the Variable elements out of one OutputVars element, for flattening by
                // Collect.
                return xChildren(s, "Variable");
            }

            internal static readonly ChildVariableSelector2 Instance = new ChildVariableSelector2();
        }

        [Serializable]
        internal sealed class ScalarInitParser : FSharpFunc<string, ScalarValue>
        {
            public string DataType;
            public FSharpMap<string, int> enumMap;

            internal ScalarInitParser(string dataType, FSharpMap<string, int> enumMap)
            {
                DataType = dataType;
                this.enumMap = enumMap;
            }

            public override ScalarValue Invoke(string raw)
            {
                return parseInitScalar(DataType, enumMap, raw);
            }
        }

        [Serializable]
        internal sealed class OptionalInitVariableMapper : FSharpFunc<XElement, Tuple<string, string, ScalarValue>>
        {
            internal OptionalInitVariableMapper()
            {
            }

            /// <summary>
            /// Builds the triples for the function block's local variables. It uses the same
            /// parse-or-default rule as the input and output parsers.
            /// </summary>
            public override Tuple<string, string, ScalarValue> Invoke(XElement vEl)
            {
                Tuple<string, string, FSharpOption<string>> decl = ReadVariableDecl(vEl);
                string name = decl.Item1;
                string dataType = decl.Item2;
                FSharpOption<string> init = decl.Item3;
                FSharpFunc<string, ScalarValue> parser = new ScalarInitParser(dataType, MapModule.Empty<string, int>());
                FSharpOption<ScalarValue> parsed = init != null
                    ? FSharpOption<ScalarValue>.Some(parser.Invoke(init.Value))
                    : null;
                ScalarValue fallback = defaultScalar(dataType);
                ScalarValue value = parsed != null ? parsed.Value : fallback;
                return new Tuple<string, string, ScalarValue>(name, dataType, value);
            }

            internal static readonly OptionalInitVariableMapper Instance = new OptionalInitVariableMapper();
        }

        [Serializable]
        internal sealed class VariablesSelector : FSharpFunc<XElement, FSharpList<XElement>>
        {
            internal VariablesSelector()
            {
            }

            public override FSharpList<XElement> Invoke(XElement s)
            {
                // Picks the Variable elements out of one Vars element of a function block or
                // program.
                return xChildren(s, "Variable");
            }

            internal static readonly VariablesSelector Instance = new VariablesSelector();
        }

        [Serializable]
        internal sealed class FunctionBlockMapper : FSharpFunc<XElement, Tuple<string, VUserFbDef>>
        {
            internal FunctionBlockMapper()
            {
            }

            /// <summary>
            /// A function block element with no name attribute gets the empty string as its name.
            /// That empty name is then both the key of the returned pair and the name inside the
            /// VUserFbDef.
            /// </summary>
            public override Tuple<string, VUserFbDef> Invoke(XElement fbEl)
            {
                FSharpOption<string> nameAttr = xAttr(fbEl, "name");
                string name = nameAttr != null ? nameAttr.Value : "";

                // Inputs and outputs come from the InputVars and OutputVars elements that xDesc
                // finds. Locals come from the Vars elements that xChildren finds, so the two kinds
                // of section are located by different helpers.
                FSharpList<Tuple<string, string, ScalarValue>> inputs = ListModule.Map(
                    VariableWithDefaultParser.Instance,
                    ListModule.Collect(ChildVariablesSelector.Instance, xDesc(fbEl, "InputVars")));
                FSharpList<Tuple<string, string, ScalarValue>> outputs = ListModule.Map(
                    OptionalInitVariableParser.Instance,
                    ListModule.Collect(ChildVariableSelector2.Instance, xDesc(fbEl, "OutputVars")));
                FSharpList<Tuple<string, string, ScalarValue>> locals = ListModule.Map(
                    OptionalInitVariableMapper.Instance,
                    ListModule.Collect(VariablesSelector.Instance, xChildren(fbEl, "Vars")));

                // Only the first ST element found is used. If there is none, the body is the empty
                // string, which is still sent through comment stripping and parseStStatements.
                FSharpOption<XElement> stEl = ListModule.TryHead(xDesc(fbEl, "ST"));
                string stText = stEl != null ? stEl.Value.Value : "";
                // Comments are removed before parsing, so the statement parser receives only code
                // text.
                string body = stripBlockAndLineComments(stText);

                // The fifth argument of the definition is an empty list of string pairs. The
                // statements are parsed with an empty enum map.
                return new Tuple<string, VUserFbDef>(name,
                    new VUserFbDef(name, inputs, outputs, locals,
                        FSharpList<Tuple<string, string>>.Empty,
                        parseStStatements(MapModule.Empty<string, int>(), body)));
            }

            internal static readonly FunctionBlockMapper Instance = new FunctionBlockMapper();
        }

        [Serializable]
        internal sealed class FbDefCallFilter : FSharpFunc<XElement, FSharpOption<Tuple<string, string>>>
        {
            /// <summary>
            /// The user function block definitions, keyed by type name. A program variable counts
            /// as a function block instance only if its declared type is a key here.
            /// </summary>
            public FSharpMap<string, VUserFbDef> fbDefs;

            internal FbDefCallFilter(FSharpMap<string, VUserFbDef> fbDefs)
            {
                this.fbDefs = fbDefs;
            }

            /// <summary>
            /// For example, a variable "t1" of type "Ctr" gives Some("t1", "Ctr") if fbDefs
            /// contains the key "Ctr", and None otherwise. F# maps compare string keys ordinally,
            /// so the type name must match exactly, including case.
            /// </summary>
            public override FSharpOption<Tuple<string, string>> Invoke(XElement vEl)
            {
                Tuple<string, string, FSharpOption<string>> decl = ReadVariableDecl(vEl);
                string name = decl.Item1;
                string typeName = decl.Item2;
                if (MapModule.ContainsKey(typeName, fbDefs))
                {
                    return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(name, typeName));
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class VarsChildSelector : FSharpFunc<XElement, FSharpList<XElement>>
        {
            internal VarsChildSelector()
            {
            }

            public override FSharpList<XElement> Invoke(XElement s)
            {
                // Picks the Variable elements out of one Vars element of a program, so
                // FbDefCallFilter can test each one.
                return xChildren(s, "Variable");
            }

            internal static readonly VarsChildSelector Instance = new VarsChildSelector();
        }

        [Serializable]
        internal sealed class ProgramDefParser
            : FSharpFunc<XElement, Tuple<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>>>
        {
            /// <summary>
            /// This parser must be built after every function block has been mapped. Any type that
            /// is missing from this map makes its program variables drop out of fbInstances.
            /// </summary>
            public FSharpMap<string, VUserFbDef> fbDefs;

            internal ProgramDefParser(FSharpMap<string, VUserFbDef> fbDefs)
            {
                this.fbDefs = fbDefs;
            }

            public override Tuple<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>> Invoke(XElement pEl)
            {
                FSharpOption<string> nameAttr = xAttr(pEl, "name");
                // A program element without a name attribute takes this fixed name.
                string name = nameAttr != null ? nameAttr.Value : "DS2_GXW3_MAIN";

                // ListModule.Choose keeps only the Some results, so the list holds (instance name,
                // function block type) pairs, in the order of the Vars sections and then of the
                // variables within them.
                FSharpList<Tuple<string, string>> fbInstances = ListModule.Choose(
                    new FbDefCallFilter(fbDefs),
                    ListModule.Collect(VarsChildSelector.Instance, xChildren(pEl, "Vars")));

                // As with function blocks, only the first ST element is parsed. If it is absent,
                // the program has an empty body text.
                FSharpOption<XElement> stEl = ListModule.TryHead(xDesc(pEl, "ST"));
                string stText = stEl != null ? stEl.Value.Value : "";

                return new Tuple<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>>(name,
                    new Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>(fbInstances,
                        parseStStatements(MapModule.Empty<string, int>(), stripBlockAndLineComments(stText))));
            }
        }

        [Serializable]
        internal sealed class ProgramInstanceSelector : FSharpFunc<XElement, FSharpOption<string>>
        {
            internal ProgramInstanceSelector()
            {
            }

            public override FSharpOption<string> Invoke(XElement pi)
            {
                // Gives the program instance's typeName attribute, or None when the element lacks
                // it.
                return xAttr(pi, "typeName");
            }

            internal static readonly ProgramInstanceSelector Instance = new ProgramInstanceSelector();
        }

        [Serializable]
        internal sealed partial class ProgramNameSelector
            : FSharpFunc<Tuple<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>>, string>
        {
            /// <summary>
            /// Holds no captured state; the constructor does nothing.
            /// </summary>
            internal ProgramNameSelector()
            {
            }
        }
    }
}
