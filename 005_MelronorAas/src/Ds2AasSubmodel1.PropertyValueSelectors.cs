/*
 * Holds small function objects for the AAS submodel conversion. They include selectors and
 * predicates over JSON values (JVal), model nodes and zip entries, curried string functions that
 * wrap each partial result, and builders that carry the concept set, the path dictionary and the
 * current path while model values become JSON elements. A chain of updaters writes a supplementary
 * file path into a SequenceControlData submodel. The chain goes from the submodel through
 * ModelInfo and Artifacts down to DigitalFile entries, and writes each rebuilt list back with
 * setJProp. Many types keep no state and share one static instance; the rest keep their
 * constructor arguments in public fields.
 */
namespace Melronor.Aas;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class Ds2AasSubmodel1
{
    internal sealed partial class CurriedStringMapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// Two-step string function; applying the first argument gives a second-stage function,
        /// which Invoke wraps in a StringFuncWrapper before returning it.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringMapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // Partial application: only the first argument is supplied here, and the second is
            // applied later through the returned wrapper.
            FSharpFunc<string, string> clo2 = Inner.Invoke(arg10);
            return new StringFuncWrapper(clo2);
        }
    }

    /// <summary>
    /// Maps a (name, element) pair to Some (name, value) when the element's modelType is
    /// "Property", and to None otherwise, so a choose over pairs keeps only plain properties.
    /// </summary>
    [Serializable]
    internal sealed class PropertyValueSelector : FSharpFunc<Tuple<string, JVal>, FSharpOption<Tuple<string, string>>>
    {
        internal static readonly PropertyValueSelector instance = new PropertyValueSelector();

        [DebuggerNonUserCode]
        internal PropertyValueSelector()
        {
        }

        public override FSharpOption<Tuple<string, string>> Invoke(Tuple<string, JVal> tupledArg)
        {
            string a = tupledArg.Item1;
            JVal b = tupledArg.Item2;
            // The match is exact and case-sensitive; "property" or any other modelType such as
            // "Range" yields None.
            if (string.Equals(jStr("modelType", b), "Property"))
            {
                return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(a, jStr("value", b)));
            }
            // A null FSharpOption is F#'s None, which is how non-property elements are dropped.
            return null;
        }
    }

    /// <summary>
    /// Tests whether a key exists in the captured F# map of property values, using structural key
    /// lookup rather than reference identity.
    /// </summary>
    [Serializable]
    internal sealed class PropValueKeyPredicate : FSharpFunc<string, bool>
    {
        public FSharpMap<string, string> propValues;

        [DebuggerNonUserCode]
        internal PropValueKeyPredicate(FSharpMap<string, string> propValues)
        {
            this.propValues = propValues;
        }

        public override bool Invoke(string k)
        {
            return MapModule.ContainsKey<string, string>(k, propValues);
        }
    }

    /// <summary>
    /// Forwards its single string argument to the captured function unchanged;
    /// CurriedForwardingStringFunc uses it to wrap second-stage results.
    /// </summary>
    [Serializable]
    internal sealed class ForwardingStringFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> innerFunc;

        [DebuggerNonUserCode]
        internal ForwardingStringFunc(FSharpFunc<string, string> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override string Invoke(string arg20)
        {
            return innerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Same two-step shape as CurriedStringMapper, but each partial result is wrapped in
    /// ForwardingStringFunc instead.
    /// </summary>
    [Serializable]
    internal sealed class CurriedForwardingStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

        [DebuggerNonUserCode]
        internal CurriedForwardingStringFunc(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> clo2 = innerFunc.Invoke(arg10);
            return new ForwardingStringFunc(clo2);
        }
    }

    /// <summary>
    /// True only for the comma character, for use where a char predicate is needed, such as
    /// splitting on commas.
    /// </summary>
    [Serializable]
    internal sealed class CommaCharPredicate : FSharpFunc<char, bool>
    {
        internal static readonly CommaCharPredicate instance = new CommaCharPredicate();

        [DebuggerNonUserCode]
        internal CommaCharPredicate() : base()
        {
        }

        public override bool Invoke(char y)
        {
            return ',' == y;
        }
    }

    /// <summary>
    /// Same test as CommaCharPredicate, with its own shared instance.
    /// </summary>
    [Serializable]
    internal sealed class CommaDelimiterPredicate : FSharpFunc<char, bool>
    {
        internal static readonly CommaDelimiterPredicate instance = new CommaDelimiterPredicate();

        [DebuggerNonUserCode]
        internal CommaDelimiterPredicate() : base()
        {
        }

        public override bool Invoke(char y)
        {
            return ',' == y;
        }
    }

    /// <summary>
    /// Finds SequenceControlData submodels by the concept name that conceptNameOfSemantic derives
    /// from the "semanticId" property.
    /// </summary>
    [Serializable]
    internal sealed class IsSequenceControlData : FSharpFunc<JVal, bool>
    {
        internal static readonly IsSequenceControlData instance = new IsSequenceControlData();

        [DebuggerNonUserCode]
        internal IsSequenceControlData() : base()
        {
        }

        public override bool Invoke(JVal s)
        {
            // The result is compared with string.Equals, so a null concept name gives false rather
            // than throwing.
            return string.Equals(conceptNameOfSemantic(jProp("semanticId", s)), "SequenceControlData");
        }
    }

    /// <summary>
    /// Reads the "value" string of the element's "Role" field, as returned by fieldsOfElement.
    /// </summary>
    [Serializable]
    internal sealed class ReadRoleValue : FSharpFunc<JVal, string>
    {
        internal static readonly ReadRoleValue instance = new ReadRoleValue();

        [DebuggerNonUserCode]
        internal ReadRoleValue() : base()
        {
        }

        public override string Invoke(JVal a)
        {
            return jStr("value", fieldsOfElement(a)["Role"]);
        }
    }

    /// <summary>
    /// True only for the exact, case-sensitive string "OriginalSource".
    /// </summary>
    [Serializable]
    internal sealed class IsOriginalSourceName : FSharpFunc<string, bool>
    {
        internal static readonly IsOriginalSourceName instance = new IsOriginalSourceName();

        [DebuggerNonUserCode]
        internal IsOriginalSourceName() : base()
        {
        }

        public override bool Invoke(string y)
        {
            return string.Equals("OriginalSource", y);
        }
    }

    /// <summary>
    /// Projects a (name, element) pair onto its name, for use as a sort or group key.
    /// </summary>
    [Serializable]
    internal sealed class TupleKeySelector : FSharpFunc<Tuple<string, JVal>, string>
    {
        internal static readonly TupleKeySelector instance = new TupleKeySelector();

        [DebuggerNonUserCode]
        internal TupleKeySelector() : base()
        {
        }

        public override string Invoke(Tuple<string, JVal> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    /// <summary>
    /// Projects a model node onto its nodeKind string.
    /// </summary>
    [Serializable]
    internal sealed class NodeFmoSelector : FSharpFunc<ModelNode, string>
    {
        internal static readonly NodeFmoSelector instance = new NodeFmoSelector();

        [DebuggerNonUserCode]
        internal NodeFmoSelector() : base()
        {
        }

        public override string Invoke(ModelNode x)
        {
            return x.nodeKind;
        }
    }

    [Serializable]
    internal sealed partial class ElementBuilder : OptimizedClosures.FSharpFunc<int, TypedPropVal, JVal>
    {
        /// <summary>
        /// Concept names gathered across the conversion; the same set instance is handed on to
        /// nested builders.
        /// </summary>
        public HashSet<string> concepts;

        /// <summary>
        /// Shared lookup from a key to a list of (element type, idShort) steps; it is passed to
        /// nested builders as the same instance.
        /// </summary>
        public Dictionary<string, FSharpList<Tuple<string, string>>> paths;

        /// <summary>
        /// Steps from the root to the element being built, as (element type, idShort) pairs; each
        /// nested level appends one step.
        /// </summary>
        public FSharpList<Tuple<string, string>> path;

        [DebuggerNonUserCode]
        internal ElementBuilder(HashSet<string> concepts, Dictionary<string, FSharpList<Tuple<string, string>>> paths, FSharpList<Tuple<string, string>> path)
        {
            this.concepts = concepts;
            this.paths = paths;
            this.path = path;
        }
    }

    /// <summary>
    /// Converts one named model value to a JVal and extends the current path with one step whose
    /// element type is chosen from the value's case.
    /// </summary>
    [Serializable]
    internal sealed class ModelValueConverter : FSharpFunc<Tuple<string, ModelValue>, JVal>
    {
        public HashSet<string> concepts;

        public Dictionary<string, FSharpList<Tuple<string, string>>> paths;

        public FSharpList<Tuple<string, string>> path;

        /// <summary>
        /// The parent node; its nodeKind is passed to fjw as the optional kind of the element being
        /// built.
        /// </summary>
        public ModelNode node2;

        [DebuggerNonUserCode]
        internal ModelValueConverter(HashSet<string> concepts, Dictionary<string, FSharpList<Tuple<string, string>>> paths, FSharpList<Tuple<string, string>> path, ModelNode node2)
        {
            this.concepts = concepts;
            this.paths = paths;
            this.path = path;
            this.node2 = node2;
        }

        public override JVal Invoke(Tuple<string, ModelValue> tupledArg)
        {
            string a = tupledArg.Item1;
            ModelValue b = tupledArg.Item2;
            string c;
            // Chooses the element type name from the ModelValue case tag. Tags 6, 8 and 9 all
            // become lists, and any tag not listed falls back to "Property".
            switch (b.Tag)
            {
                case 3:
                    c = "ReferenceElement";
                    break;
                case 4:
                    c = "Property";
                    break;
                case 5:
                    c = "Range";
                    break;
                case 6:
                case 8:
                case 9:
                    c = "SubmodelElementList";
                    break;
                case 7:
                    c = "SubmodelElementCollection";
                    break;
                default:
                    c = "Property";
                    break;
            }
            // The path is extended by appending, not prepending, so the root stays first. For
            // example, path [("SubmodelElementCollection","Info")] with name "Size" and tag 5
            // becomes [..., ("Range","Size")]. fjw then receives the name and the parent's
            // nodeKind wrapped as Some.
            return fjw(concepts, paths, b, FSharpOption<string>.Some(a), Operators.op_Append<Tuple<string, string>>(path, FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>(c, a), FSharpList<Tuple<string, string>>.Empty)), FSharpOption<string>.Some(node2.nodeKind));
        }
    }

    [Serializable]
    internal sealed partial class IndexedItemBuilder : OptimizedClosures.FSharpFunc<int, string, JVal>
    {
        /// <summary>
        /// Same three shared values as ElementBuilder, passed on unchanged to nested levels.
        /// </summary>
        public HashSet<string> concepts;

        public Dictionary<string, FSharpList<Tuple<string, string>>> paths;

        public FSharpList<Tuple<string, string>> path;

        /// <summary>
        /// Item kind string kept for each indexed item this builder handles.
        /// </summary>
        public string itemKind;

        [DebuggerNonUserCode]
        internal IndexedItemBuilder(HashSet<string> concepts, Dictionary<string, FSharpList<Tuple<string, string>>> paths, FSharpList<Tuple<string, string>> path, string itemKind)
        {
            this.concepts = concepts;
            this.paths = paths;
            this.path = path;
            this.itemKind = itemKind;
        }
    }

    [Serializable]
    internal sealed partial class IndexedNodeBuilder : OptimizedClosures.FSharpFunc<int, ModelNode, JVal>
    {
        /// <summary>
        /// Same fields as IndexedItemBuilder, for indexed model nodes instead of strings.
        /// </summary>
        public HashSet<string> concepts;

        public Dictionary<string, FSharpList<Tuple<string, string>>> paths;

        public FSharpList<Tuple<string, string>> path;

        public string itemKind;

        [DebuggerNonUserCode]
        internal IndexedNodeBuilder(HashSet<string> concepts, Dictionary<string, FSharpList<Tuple<string, string>>> paths, FSharpList<Tuple<string, string>> path, string itemKind)
        {
            this.concepts = concepts;
            this.paths = paths;
            this.path = path;
            this.itemKind = itemKind;
        }
    }

    /// <summary>
    /// Like IsSequenceControlData, but it reads the concept name through tryConceptName. If no name
    /// is found, None never equals Some "SequenceControlData", so the result is false.
    /// </summary>
    [Serializable]
    internal sealed class IsSequenceControlConcept : FSharpFunc<JVal, bool>
    {
        internal static readonly IsSequenceControlConcept instance = new IsSequenceControlConcept();

        [DebuggerNonUserCode]
        internal IsSequenceControlConcept() : base()
        {
        }

        public override bool Invoke(JVal s)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(tryConceptName(s), FSharpOption<string>.Some("SequenceControlData"));
        }
    }

    /// <summary>
    /// Reads the "value" string of a JSON element, as jStr returns it.
    /// </summary>
    [Serializable]
    internal sealed class ReadValueString : FSharpFunc<JVal, string>
    {
        internal static readonly ReadValueString instance = new ReadValueString();

        [DebuggerNonUserCode]
        internal ReadValueString() : base()
        {
        }

        public override string Invoke(JVal j)
        {
            return jStr("value", j);
        }
    }

    /// <summary>
    /// Innermost step of the supplementary-path chain: sets "value" to the captured path on an
    /// element whose idShort is exactly "DigitalFile", and leaves any other element as it is.
    /// </summary>
    [Serializable]
    internal sealed class DigitalFilePathSetter : FSharpFunc<JVal, JVal>
    {
        public string supplPath;

        [DebuggerNonUserCode]
        internal DigitalFilePathSetter(string supplPath)
        {
            this.supplPath = supplPath;
        }

        public override JVal Invoke(JVal ch)
        {
            if (!string.Equals(jStr("idShort", ch), "DigitalFile"))
            {
                return ch;
            }
            return setJProp("value", JVal.NewJStr(supplPath), ch);
        }
    }

    /// <summary>
    /// Applies the DigitalFile rewrite only to the element at index 0 of the Artifacts list. For a
    /// list [a0, a1], only a0's children are rewritten, and a1 is returned as given.
    /// </summary>
    [Serializable]
    internal sealed class ArtifactPathUpdater : OptimizedClosures.FSharpFunc<int, JVal, JVal>
    {
        public string supplPath;

        [DebuggerNonUserCode]
        internal ArtifactPathUpdater(string supplPath)
        {
            this.supplPath = supplPath;
        }

        public override JVal Invoke(int idx, JVal art)
        {
            if (idx != 0)
            {
                return art;
            }
            // The artifact's children are read from its "value" array, mapped in order, and stored
            // back under the same key.
            FSharpList<JVal> a = jArr("value", art);
            FSharpList<JVal> a2 = ListModule.Map<JVal, JVal>(new DigitalFilePathSetter(supplPath), a);
            return setJProp("value", JVal.NewJArr(a2), art);
        }
    }

    /// <summary>
    /// Finds the child with idShort "Artifacts" and passes each of its items, with its index, to
    /// ArtifactPathUpdater; other children pass through as they are.
    /// </summary>
    [Serializable]
    internal sealed class ArtifactsElementUpdater : FSharpFunc<JVal, JVal>
    {
        public string supplPath;

        [DebuggerNonUserCode]
        internal ArtifactsElementUpdater(string supplPath)
        {
            this.supplPath = supplPath;
        }

        public override JVal Invoke(JVal el)
        {
            if (!string.Equals(jStr("idShort", el), "Artifacts"))
            {
                return el;
            }
            FSharpList<JVal> a = jArr("value", el);
            // MapIndexed is used so ArtifactPathUpdater can tell the first artifact from the rest.
            FSharpList<JVal> a2 = ListModule.MapIndexed<JVal, JVal>(new ArtifactPathUpdater(supplPath), a);
            return setJProp("value", JVal.NewJArr(a2), el);
        }
    }

    /// <summary>
    /// Acts on a root element with idShort "ModelInfo" and applies ArtifactsElementUpdater to each
    /// of its "value" children.
    /// </summary>
    [Serializable]
    internal sealed class ModelInfoUpdater : FSharpFunc<JVal, JVal>
    {
        public string supplPath;

        [DebuggerNonUserCode]
        internal ModelInfoUpdater(string supplPath)
        {
            this.supplPath = supplPath;
        }

        public override JVal Invoke(JVal rootEl)
        {
            if (!string.Equals(jStr("idShort", rootEl), "ModelInfo"))
            {
                return rootEl;
            }
            FSharpList<JVal> a = jArr("value", rootEl);
            FSharpList<JVal> a2 = ListModule.Map<JVal, JVal>(new ArtifactsElementUpdater(supplPath), a);
            return setJProp("value", JVal.NewJArr(a2), rootEl);
        }
    }

    /// <summary>
    /// Entry point of the chain. A submodel whose concept is SequenceControlData has its
    /// "submodelElements" mapped through ModelInfoUpdater; any other submodel is returned as given.
    /// Path: submodel → ModelInfo → Artifacts → first artifact → DigitalFile.value = supplPath.
    /// </summary>
    [Serializable]
    internal sealed class SequenceControlUpdater : FSharpFunc<JVal, JVal>
    {
        public string supplPath;

        [DebuggerNonUserCode]
        internal SequenceControlUpdater(string supplPath)
        {
            this.supplPath = supplPath;
        }

        public override JVal Invoke(JVal sm)
        {
            FSharpOption<string> a = tryConceptName(sm);
            FSharpOption<string> b = FSharpOption<string>.Some("SequenceControlData");
            // Option equality is structural, so a submodel with no concept name (None) is skipped
            // here too.
            if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(a, b))
            {
                return sm;
            }
            FSharpList<JVal> a2 = jArr("submodelElements", sm);
            FSharpList<JVal> a3 = ListModule.Map<JVal, JVal>(new ModelInfoUpdater(supplPath), a2);
            return setJProp("submodelElements", JVal.NewJArr(a3), sm);
        }
    }

    /// <summary>
    /// Single-argument forwarder used as the second stage of CurriedDelegatingStringFunc.
    /// </summary>
    [Serializable]
    internal sealed class DelegatingStringFunc2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> innerFunc;

        [DebuggerNonUserCode]
        internal DelegatingStringFunc2(FSharpFunc<string, string> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override string Invoke(string arg20)
        {
            return innerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Two-step string function whose partial results are wrapped in DelegatingStringFunc2.
    /// </summary>
    [Serializable]
    internal sealed class CurriedDelegatingStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

        [DebuggerNonUserCode]
        internal CurriedDelegatingStringFunc(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> clo2 = innerFunc.Invoke(arg10);
            return new DelegatingStringFunc2(clo2);
        }
    }

    /// <summary>
    /// True when the name ends in ".json", ignoring case, and an entry with that exact name exists
    /// in the captured archive. For example, "Data.JSON" passes the suffix test and is then looked
    /// up as written.
    /// </summary>
    [Serializable]
    internal sealed class JsonEntryExistsPredicate : FSharpFunc<string, bool>
    {
        public ZipArchive archive;

        [DebuggerNonUserCode]
        internal JsonEntryExistsPredicate(ZipArchive archive)
        {
            this.archive = archive;
        }

        public override bool Invoke(string t)
        {
            bool result;
            // The suffix test comes first, so names that are not JSON never reach the archive
            // lookup.
            if (t.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                ZipArchiveEntry zipArchiveEntry = archive.GetEntry(t);
                result = zipArchiveEntry != null;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }

    /// <summary>
    /// Checks only whether an entry with the given name exists in the archive, whatever its
    /// extension.
    /// </summary>
    [Serializable]
    internal sealed class EntryExistsPredicate : FSharpFunc<string, bool>
    {
        public ZipArchive archive;

        [DebuggerNonUserCode]
        internal EntryExistsPredicate(ZipArchive archive)
        {
            this.archive = archive;
        }

        public override bool Invoke(string t)
        {
            ZipArchiveEntry zipArchiveEntry = archive.GetEntry(t);
            return zipArchiveEntry != null;
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class AasToken : IEquatable<AasToken>, IStructuralEquatable, IComparable<AasToken>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Stores the kind passed to the constructor; the Kind property reads it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Text3;

        /// <summary>
        /// Stores the text passed to the constructor; the Text property reads it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Category;

        /// <summary>
        /// Line position, read by Line.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Line3;

        /// <summary>
        /// Column position, read by Col.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Column;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal string Kind
        {
            [DebuggerNonUserCode]
            get
            {
                return Text3;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal string Text
        {
            [DebuggerNonUserCode]
            get
            {
                return Category;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal int Line
        {
            [DebuggerNonUserCode]
            get
            {
                return Line3;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal int Col
        {
            [DebuggerNonUserCode]
            get
            {
                return Column;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasToken))]
        internal AasToken(string kind, string text, int line, int col)
        {
            Text3 = kind;
            Category = text;
            Line3 = line;
            Column = col;
        }

        /// <summary>
        /// Prints the record with F#'s "%+A" structured format, which includes the field names and
        /// values.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AasToken, string>>(new PrintfFormat<FSharpFunc<AasToken, string>, Unit, string, string, AasToken>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders tokens by kind, then text (both by ordinal string comparison), then line, then
        /// column. For example, ("id","a",3,9) sorts before ("id","a",4,1) because the lines differ
        /// before columns are reached.
        /// </summary>
        public int CompareTo(AasToken obj)
        {
            if (this == null)
            {
                return obj == null ? 0 : -1;
            }
            if (obj == null)
            {
                return 1;
            }
            // An ordinal comparison orders by character code, so "Z" sorts before "a".
            int num2 = string.CompareOrdinal(Text3, obj.Text3);
            if (num2 == 0)
            {
                num2 = string.CompareOrdinal(Category, obj.Category);
                if (num2 == 0)
                {
                    int num3 = Line3;
                    int num4 = obj.Line3;
                    // Lines are compared with explicit tests rather than subtraction, so extreme
                    // int values cannot overflow the result.
                    num2 = (num3 > num4) ? 1 : ((num3 < num4) ? (-1) : 0);
                    if (num2 == 0)
                    {
                        num3 = Column;
                        num4 = obj.Column;
                        return (num3 > num4) ? 1 : ((num3 < num4) ? (-1) : 0);
                    }
                }
            }
            return num2;
        }

        public int CompareTo(object obj)
        {
            // Casts the argument to AasToken before comparing.
            return CompareTo((AasToken)obj);
        }
    }
}
