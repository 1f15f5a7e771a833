/*
 * Holds an element tree as a tagged union. The abstract AasElementNode carries an integer tag, and
 * each of eleven nested case classes stores, in readonly fields, the data for one kind of element,
 * ranging from single-valued properties to collections and lists that nest further nodes. Callers
 * build nodes only through the static New* factories, branch on Tag or the Is* properties, and
 * then read fields through each case's properties or the shared IdShort and DisplayLabel
 * accessors. There are two equality paths: Equals(object) and GetHashCode() use F# generic
 * equality, while the IEqualityComparer overloads serve IStructuralEquatable. Both paths recurse
 * through child lists. Nested proxy classes shape what the debugger shows for each case.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas
{
    /// <summary>
    /// Abstract base of the union. CompilationMapping with SumType lets FSharp.Core reflection and
    /// %A printing treat this type as an F# union, with cases found through the nested classes and
    /// the UnionCase-marked factories. The constructor is internal, so no other assembly can add a
    /// subclass; the tags 0 to 10 are therefore the full set that every switch below handles. Auto
    /// layout lets the runtime arrange fields freely, so instances cannot be marshaled as
    /// fixed-layout data.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class AasElementNode
        : IEquatable<AasElementNode>, IStructuralEquatable
    {
        /// <summary>
        /// Only the nested case constructors call this, and each passes its own fixed number, which
        /// becomes the discriminator for every switch in this class. DynamicDependency asks the
        /// trimmer to keep the fields, properties and nested types of AasElementNode. %A formatting
        /// and F# reflection reach those members by reflection, not by direct calls, so trimming
        /// them away would break ToString and the debugger display.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
        [DebuggerNonUserCode]
        internal AasElementNode(int _tag)
        {
            // Stored once and never changed afterwards. The casts in the switch statements rely on
            // this number matching the runtime case class. A subclass that passed another case's
            // number would throw InvalidCastException at the first cast.
            this._tag = _tag;
        }

        /// <summary>
        /// Factory for tag 0. The arguments are stored as given, with no checks, so a null idShort
        /// or valueStr is kept; it later hashes as 0 and compares equal only to another null.
        /// UnionCase index 0 must match the number that the AasProp constructor passes to the base.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasProp(string _idShort, FSharpOption<string> _displayLabel, AasValueType _valueType, string _valueStr, bool _readOnly)
        {
            return new AasElementNode.AasProp(_idShort, _displayLabel, _valueType, _valueStr, _readOnly);
        }

        /// <summary>
        /// Each Is* property is a single tag comparison. Testing IsAasProp before casting to
        /// AasProp avoids an InvalidCastException. These properties are hidden from debugger views
        /// because Tag already shows the same fact.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasProp
        {
            [DebuggerNonUserCode]
            get => this.Tag == 0;
        }

        /// <summary>
        /// Factory for tag 1. values is an ordered list of string pairs, and both equality paths
        /// compare it position by position, so the same pairs given in another order build a
        /// different, unequal node.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasMlp(string _idShort, FSharpOption<string> _displayLabel, FSharpList<Tuple<string, string>> _values)
        {
            return new AasElementNode.AasMlp(_idShort, _displayLabel, _values);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasMlp
        {
            [DebuggerNonUserCode]
            get => this.Tag == 1;
        }

        /// <summary>
        /// Factory for tag 2. refType and targetId are kept as plain strings, and hashing and
        /// equality treat them as exact ordinal text, with no case folding or trimming.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasRef(string _idShort, FSharpOption<string> _displayLabel, string _refType, string _targetId)
        {
            return new AasElementNode.AasRef(_idShort, _displayLabel, _refType, _targetId);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasRef
        {
            [DebuggerNonUserCode]
            get => this.Tag == 2;
        }

        /// <summary>
        /// Factory for tag 3. The parameter order here is idShort, displayLabel, semanticIdOpt,
        /// refType, referredSemanticIdOpt, keys, which matches field indices 0 to 5 on AasRefFull.
        /// Swapping the two optional strings at a call site still compiles but builds a node that
        /// compares unequal to the intended one.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasRefFull(string _idShort, FSharpOption<string> _displayLabel, FSharpOption<string> _semanticIdOpt, string _refType, FSharpOption<string> _referredSemanticIdOpt, FSharpList<Tuple<string, string>> _keys)
        {
            return new AasElementNode.AasRefFull(_idShort, _displayLabel, _semanticIdOpt, _refType, _referredSemanticIdOpt, _keys);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasRefFull
        {
            [DebuggerNonUserCode]
            get => this.Tag == 3;
        }

        /// <summary>
        /// Factory for tag 4. firstKeys and secondKeys share a type, so the compiler cannot catch a
        /// swapped pair. Equality compares first with first and second with second, so a swapped
        /// node is a different node.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasRel(string _idShort, FSharpOption<string> _displayLabel, FSharpOption<string> _semanticIdOpt, FSharpList<Tuple<string, string>> _firstKeys, FSharpList<Tuple<string, string>> _secondKeys)
        {
            return new AasElementNode.AasRel(_idShort, _displayLabel, _semanticIdOpt, _firstKeys, _secondKeys);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasRel
        {
            [DebuggerNonUserCode]
            get => this.Tag == 4;
        }

        /// <summary>
        /// Factory for tag 5, the smallest case, with only idShort and displayLabel. Two operation
        /// nodes with the same id and label are equal however they were built.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasOper(string _idShort, FSharpOption<string> _displayLabel)
        {
            return new AasElementNode.AasOper(_idShort, _displayLabel);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasOper
        {
            [DebuggerNonUserCode]
            get => this.Tag == 5;
        }

        /// <summary>
        /// Factory for tag 6. The three trailing strings are stored verbatim; nothing here checks
        /// their format. Equality compares them as exact ordinal strings.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasFile(string _idShort, FSharpOption<string> _displayLabel, string _contentType, string _rfc8089Uri, string _sha256)
        {
            return new AasElementNode.AasFile(_idShort, _displayLabel, _contentType, _rfc8089Uri, _sha256);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasFile
        {
            [DebuggerNonUserCode]
            get => this.Tag == 6;
        }

        /// <summary>
        /// Factory for tag 7. children is an F# list of further nodes, so trees are built
        /// bottom-up, children before parents. No node can be changed after a parent shares it.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasSmc(string _idShort, FSharpOption<string> _displayLabel, FSharpList<AasElementNode> _children)
        {
            return new AasElementNode.AasSmc(_idShort, _displayLabel, _children);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasSmc
        {
            [DebuggerNonUserCode]
            get => this.Tag == 7;
        }

        /// <summary>
        /// Factory for tag 8: tag 7 plus an ordered list of string triples. Both equality overloads
        /// check qualifiers before children, so a qualifier mismatch ends the comparison without
        /// walking the child tree.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasSmcQual(string _idShort, FSharpOption<string> _displayLabel, FSharpList<Tuple<string, string, string>> _qualifiers, FSharpList<AasElementNode> _children)
        {
            return new AasElementNode.AasSmcQual(_idShort, _displayLabel, _qualifiers, _children);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasSmcQual
        {
            [DebuggerNonUserCode]
            get => this.Tag == 8;
        }

        /// <summary>
        /// Factory for tag 9, with nine arguments. orderRelevant is a plain bool.
        /// typeValueListElement is the only non-optional string among the list settings, so it may
        /// be null but is never wrapped as None or Some.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasSml(string _idShort, FSharpOption<string> _displayLabel, FSharpOption<string> _semanticIdOpt, FSharpList<Tuple<string, string, string>> _qualifiers, bool _orderRelevant, FSharpOption<string> _semanticIdListElementOpt, string _typeValueListElement, FSharpOption<string> _valueTypeListElementOpt, FSharpList<AasElementNode> _children)
        {
            return new AasElementNode.AasSml(_idShort, _displayLabel, _semanticIdOpt, _qualifiers, _orderRelevant, _semanticIdListElementOpt, _typeValueListElement, _valueTypeListElementOpt, _children);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasSml
        {
            [DebuggerNonUserCode]
            get => this.Tag == 9;
        }

        /// <summary>
        /// Factory for tag 10, the only case without a displayLabel parameter. The JsonObject
        /// reference is stored as passed, not copied, so later edits to that object are seen
        /// through the node.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
        [DebuggerNonUserCode]
        public static AasElementNode NewAasRawJson(string _idShort, JsonObject _rawObj)
        {
            return new AasElementNode.AasRawJson(_idShort, _rawObj);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAasRawJson
        {
            // Tag 10 is the highest number in use; no case class passes a larger value.
            [DebuggerNonUserCode]
            get => this.Tag == 10;
        }

        /// <summary>
        /// Discriminator read by every switch. It is internal so that case constructors can set it
        /// through the base constructor, while callers see it only through Tag.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Public view of the discriminator: 0 AasProp, 1 AasMlp, 2 AasRef, 3 AasRefFull, 4 AasRel,
        /// 5 AasOper, 6 AasFile, 7 AasSmc, 8 AasSmcQual, 9 AasSml, 10 AasRawJson. The same numbers
        /// appear in the UnionCase and Field attributes, and code that switches on Tag must follow
        /// them.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get => _tag;
        }

        /// <summary>
        /// Called through the DebuggerDisplay attribute on the base and on every case. It formats
        /// the node with an F# %A pattern, so the text comes from reflection over the case fields,
        /// not from the ToString override.
        /// </summary>
        [DebuggerNonUserCode]
        [SpecialName]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AasElementNode, string>>(new PrintfFormat<FSharpFunc<AasElementNode, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Builds text with the F# %+A structured formatter, which walks the fields by reflection
        /// and recurses into child lists. For a large tree the string can be long. It also depends
        /// on the trimmer keeping the members that the DynamicDependency attributes list.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AasElementNode, string>>(new PrintfFormat<FSharpFunc<AasElementNode, string>, Unit, string, string, AasElementNode>("%+A")).Invoke(this);
        }

        /// <summary>
        /// IStructuralEquatable hash. It starts from the tag and mixes in fields in reverse
        /// declaration order, so idShort goes in last. String fields ignore comp and use
        /// string.GetHashCode, which modern .NET randomizes per process, so these values must not
        /// be stored or sent elsewhere. Options, lists and the JsonObject go through comp, which is
        /// how child nodes inside lists get hashed recursively.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // Mix adds a fixed constant, the incoming field hash, num shifted left by 6 and
                // num shifted right by 2. Example: an AasOper has tag 5 and a None label, which F#
                // hashes as 0. Then Mix(5, 0) = -1640531527 + (0 + (320 + 1)) = -1640531206.
                // Arithmetic wraps in the default unchecked context, and the right shift keeps the
                // sign, so negative intermediate values are expected.
                static int Mix(int num, int hash) => -1640531527 + (hash + ((num << 6) + (num >> 2)));
                // A null string hashes to 0 instead of throwing. This matches string.Equals, which
                // treats two nulls as equal, so nodes with null fields still hash consistently
                // with how they compare.
                static int HashOf(string value) => value != null ? value.GetHashCode() : 0;

                int num;
                // Each arm casts this to its own class; the cast holds because that class's
                // constructor fixed the tag. Case 0 shares the default arm, so any unexpected tag
                // would be cast to AasProp and fail there.
                switch (this.Tag)
                {
                    case 1:
                    {
                        AasElementNode.AasMlp aasMlp = (AasElementNode.AasMlp)this;
                        // Seeding with the tag separates cases whose fields hash alike. For
                        // example, an AasMlp and an AasSmc with the same id, label and an empty
                        // list start from 1 and 7, so their final hashes normally differ.
                        num = 1;
                        num = Mix(num, aasMlp._values.GetHashCode(comp));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasMlp._displayLabel));
                        num = Mix(num, HashOf(aasMlp._idShort));
                        return num;
                    }
                    case 2:
                    {
                        AasElementNode.AasRef aasRef = (AasElementNode.AasRef)this;
                        num = 2;
                        // Mix is not symmetric in its arguments. A node with targetId and refType
                        // swapped therefore generally hashes differently, in line with Equals,
                        // which compares refType only with refType.
                        num = Mix(num, HashOf(aasRef._targetId));
                        num = Mix(num, HashOf(aasRef._refType));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasRef._displayLabel));
                        num = Mix(num, HashOf(aasRef._idShort));
                        return num;
                    }
                    case 3:
                    {
                        AasElementNode.AasRefFull aasRefFull = (AasElementNode.AasRefFull)this;
                        num = 3;
                        // The key list hashes through FSharpList with comp, combining the hash of
                        // each tuple's strings. Changing a single key string changes the node's
                        // hash.
                        num = Mix(num, aasRefFull._keys.GetHashCode(comp));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasRefFull._referredSemanticIdOpt));
                        num = Mix(num, HashOf(aasRefFull._refType));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasRefFull._semanticIdOpt));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasRefFull._displayLabel));
                        num = Mix(num, HashOf(aasRefFull._idShort));
                        return num;
                    }
                    case 4:
                    {
                        AasElementNode.AasRel aasRel = (AasElementNode.AasRel)this;
                        num = 4;
                        // secondKeys is mixed in before firstKeys. A node with the two lists
                        // swapped therefore gets a different hash, matching Equals, which treats
                        // it as a different node.
                        num = Mix(num, aasRel._secondKeys.GetHashCode(comp));
                        num = Mix(num, aasRel._firstKeys.GetHashCode(comp));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasRel._semanticIdOpt));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasRel._displayLabel));
                        num = Mix(num, HashOf(aasRel._idShort));
                        return num;
                    }
                    case 5:
                    {
                        AasElementNode.AasOper aasOper = (AasElementNode.AasOper)this;
                        num = 5;
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasOper._displayLabel));
                        num = Mix(num, HashOf(aasOper._idShort));
                        return num;
                    }
                    case 6:
                    {
                        AasElementNode.AasFile aasFile = (AasElementNode.AasFile)this;
                        num = 6;
                        // The three file strings are each mixed in separately, so a change in
                        // sha256 alone changes the hash, just as it breaks equality.
                        num = Mix(num, HashOf(aasFile._sha256));
                        num = Mix(num, HashOf(aasFile._rfc8089Uri));
                        num = Mix(num, HashOf(aasFile._contentType));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasFile._displayLabel));
                        num = Mix(num, HashOf(aasFile._idShort));
                        return num;
                    }
                    case 7:
                    {
                        AasElementNode.AasSmc aasSmc = (AasElementNode.AasSmc)this;
                        num = 7;
                        // Hashing children calls each child's GetHashCode(comp) in turn. The cost
                        // grows with the size of the whole subtree, and the call depth grows with
                        // its height.
                        num = Mix(num, aasSmc._children.GetHashCode(comp));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasSmc._displayLabel));
                        num = Mix(num, HashOf(aasSmc._idShort));
                        return num;
                    }
                    case 8:
                    {
                        AasElementNode.AasSmcQual aasSmcQual = (AasElementNode.AasSmcQual)this;
                        num = 8;
                        num = Mix(num, aasSmcQual._children.GetHashCode(comp));
                        // Qualifiers are mixed in after children. The order differs from Equals,
                        // but it only needs to be the same for every AasSmcQual so that equal
                        // nodes produce equal hashes.
                        num = Mix(num, aasSmcQual._qualifiers.GetHashCode(comp));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasSmcQual._displayLabel));
                        num = Mix(num, HashOf(aasSmcQual._idShort));
                        return num;
                    }
                    case 9:
                    {
                        AasElementNode.AasSml aasSml = (AasElementNode.AasSml)this;
                        num = 9;
                        num = Mix(num, aasSml._children.GetHashCode(comp));
                        // All nine AasSml fields are mixed in. Equal nodes must produce equal
                        // hashes, so tag 9 equality must not treat as equal two nodes that differ
                        // in any field hashed here.
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasSml._valueTypeListElementOpt));
                        num = Mix(num, HashOf(aasSml._typeValueListElement));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasSml._semanticIdListElementOpt));
                        // Bools enter as 1 or 0, so flipping orderRelevant alone changes the hash.
                        num = Mix(num, aasSml._orderRelevant ? 1 : 0);
                        num = Mix(num, aasSml._qualifiers.GetHashCode(comp));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasSml._semanticIdOpt));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasSml._displayLabel));
                        num = Mix(num, HashOf(aasSml._idShort));
                        return num;
                    }
                    case 10:
                    {
                        AasElementNode.AasRawJson aasRawJson = (AasElementNode.AasRawJson)this;
                        num = 10;
                        // The raw object hashes through comp, which reaches JsonObject's own
                        // GetHashCode. JsonObject does not override it, so this hash follows the
                        // instance, not its JSON content.
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasRawJson._rawObj));
                        num = Mix(num, HashOf(aasRawJson._idShort));
                        return num;
                    }
                    // Tag 0 and any tag outside 1 to 10 land here. AasProp passes 0 and every
                    // other case passes its own number, so in practice only property nodes reach
                    // this arm.
                    case 0:
                    default:
                    {
                        AasElementNode.AasProp aasProp = (AasElementNode.AasProp)this;
                        num = 0;
                        num = Mix(num, aasProp._readOnly ? 1 : 0);
                        num = Mix(num, HashOf(aasProp._valueStr));
                        // The value type is hashed through its own GetHashCode overload with comp
                        // passed along, while the two strings around it use plain string hashes.
                        num = Mix(num, aasProp._valueType.GetHashCode(comp));
                        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, aasProp._displayLabel));
                        num = Mix(num, HashOf(aasProp._idShort));
                        return num;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The object hash used by Dictionary and HashSet. It delegates to the comparer overload
        /// with F# GenericEqualityComparer so it agrees with Equals(object). It is sealed so that
        /// no case class can override it and split hashing between cases.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// IStructuralEquatable equality, used when nodes are compared inside F# lists, tuples or
        /// options under a comparer. Nodes with different tags are never equal. With equal tags,
        /// idShort is compared first by ordinal string equality. Option fields then go through
        /// comp, and list fields call FSharpList.Equals with comp, which recurses into child nodes.
        /// </summary>
        public bool Equals(AasElementNode obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Reads the raw tag on both sides. A mismatch returns false below without any
                    // cast, which keeps the casts in the switch from failing when obj is another
                    // case.
                    int _tag = this._tag;
                    int _tag2 = obj._tag;
                    if (_tag == _tag2)
                    {
                        switch (this.Tag)
                        {
                            case 1:
                            {
                                AasElementNode.AasMlp aasMlp = (AasElementNode.AasMlp)this;
                                AasElementNode.AasMlp aasMlp2 = (AasElementNode.AasMlp)obj;
                                // The checks run in the order idShort, label, then the pair list.
                                // && stops at the first difference, so nodes with different ids
                                // never reach the list walk.
                                return string.Equals(aasMlp._idShort, aasMlp2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasMlp._displayLabel, aasMlp2._displayLabel)
                                    && aasMlp._values.Equals(aasMlp2._values, comp);
                            }
                            case 2:
                            {
                                AasElementNode.AasRef aasRef = (AasElementNode.AasRef)this;
                                AasElementNode.AasRef aasRef2 = (AasElementNode.AasRef)obj;
                                // The two strings of a reference are compared ordinally, so
                                // differences in case or surrounding spaces make the nodes
                                // unequal.
                                return string.Equals(aasRef._idShort, aasRef2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasRef._displayLabel, aasRef2._displayLabel)
                                    && string.Equals(aasRef._refType, aasRef2._refType)
                                    && string.Equals(aasRef._targetId, aasRef2._targetId);
                            }
                            case 3:
                            {
                                AasElementNode.AasRefFull aasRefFull = (AasElementNode.AasRefFull)this;
                                AasElementNode.AasRefFull aasRefFull2 = (AasElementNode.AasRefFull)obj;
                                // The two optional strings are compared independently. None
                                // against Some, or two different Some values, ends the comparison
                                // before the key list is walked.
                                return string.Equals(aasRefFull._idShort, aasRefFull2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasRefFull._displayLabel, aasRefFull2._displayLabel)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasRefFull._semanticIdOpt, aasRefFull2._semanticIdOpt)
                                    && string.Equals(aasRefFull._refType, aasRefFull2._refType)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasRefFull._referredSemanticIdOpt, aasRefFull2._referredSemanticIdOpt)
                                    && aasRefFull._keys.Equals(aasRefFull2._keys, comp);
                            }
                            case 4:
                            {
                                AasElementNode.AasRel aasRel = (AasElementNode.AasRel)this;
                                AasElementNode.AasRel aasRel2 = (AasElementNode.AasRel)obj;
                                return string.Equals(aasRel._idShort, aasRel2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasRel._displayLabel, aasRel2._displayLabel)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasRel._semanticIdOpt, aasRel2._semanticIdOpt)
                                    && aasRel._firstKeys.Equals(aasRel2._firstKeys, comp)
                                    && aasRel._secondKeys.Equals(aasRel2._secondKeys, comp);
                            }
                            case 5:
                            {
                                AasElementNode.AasOper aasOper = (AasElementNode.AasOper)this;
                                AasElementNode.AasOper aasOper2 = (AasElementNode.AasOper)obj;
                                return string.Equals(aasOper._idShort, aasOper2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasOper._displayLabel, aasOper2._displayLabel);
                            }
                            case 6:
                            {
                                AasElementNode.AasFile aasFile = (AasElementNode.AasFile)this;
                                AasElementNode.AasFile aasFile2 = (AasElementNode.AasFile)obj;
                                // Ordinal comparison means a hash string written in upper case is
                                // not equal to the same digits in lower case.
                                return string.Equals(aasFile._idShort, aasFile2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasFile._displayLabel, aasFile2._displayLabel)
                                    && string.Equals(aasFile._contentType, aasFile2._contentType)
                                    && string.Equals(aasFile._rfc8089Uri, aasFile2._rfc8089Uri)
                                    && string.Equals(aasFile._sha256, aasFile2._sha256);
                            }
                            case 7:
                            {
                                AasElementNode.AasSmc aasSmc = (AasElementNode.AasSmc)this;
                                AasElementNode.AasSmc aasSmc2 = (AasElementNode.AasSmc)obj;
                                return string.Equals(aasSmc._idShort, aasSmc2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasSmc._displayLabel, aasSmc2._displayLabel)
                                    && aasSmc._children.Equals(aasSmc2._children, comp);
                            }
                            case 8:
                            {
                                AasElementNode.AasSmcQual aasSmcQual = (AasElementNode.AasSmcQual)this;
                                AasElementNode.AasSmcQual aasSmcQual2 = (AasElementNode.AasSmcQual)obj;
                                // Qualifiers are compared before children, so two collections with
                                // different qualifiers are rejected without recursing into their
                                // subtrees.
                                return string.Equals(aasSmcQual._idShort, aasSmcQual2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasSmcQual._displayLabel, aasSmcQual2._displayLabel)
                                    && aasSmcQual._qualifiers.Equals(aasSmcQual2._qualifiers, comp)
                                    && aasSmcQual._children.Equals(aasSmcQual2._children, comp);
                            }
                            case 9:
                            {
                                AasElementNode.AasSml aasSml = (AasElementNode.AasSml)this;
                                AasElementNode.AasSml aasSml2 = (AasElementNode.AasSml)obj;
                                // For tag 9 only idShort is compared here. The rest is done by
                                // AasRepositoryHelpers.AasSharedData.AasSmlEquals, given the
                                // comparer, both nodes and a null last argument, so this result is
                                // only as strict as that helper.
                                return string.Equals(aasSml._idShort, aasSml2._idShort)
                                    && AasRepositoryHelpers.AasSharedData.AasSmlEquals(comp, aasSml, aasSml2, null);
                            }
                            case 10:
                            {
                                AasElementNode.AasRawJson aasRawJson = (AasElementNode.AasRawJson)this;
                                AasElementNode.AasRawJson aasRawJson2 = (AasElementNode.AasRawJson)obj;
                                // The JsonObject comparison goes through comp to the object's own
                                // Equals, which JsonObject does not override. Two raw nodes are
                                // therefore equal only when they hold the same instance, even if
                                // their JSON text is identical.
                                return string.Equals(aasRawJson._idShort, aasRawJson2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasRawJson._rawObj, aasRawJson2._rawObj);
                            }
                            // Same default routing as in the hash: tag 0, or any unexpected tag,
                            // is treated as a property.
                            case 0:
                            default:
                            {
                                AasElementNode.AasProp aasProp = (AasElementNode.AasProp)this;
                                AasElementNode.AasProp aasProp2 = (AasElementNode.AasProp)obj;
                                return string.Equals(aasProp._idShort, aasProp2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, aasProp._displayLabel, aasProp2._displayLabel)
                                    && aasProp._valueType.Equals(aasProp2._valueType, comp)
                                    && string.Equals(aasProp._valueStr, aasProp2._valueStr)
                                    && aasProp._readOnly == aasProp2._readOnly;
                            }
                        }
                    }
                    // The tags differ, and different cases are never equal, even when idShort and
                    // the label agree.
                    return false;
                }
                // A null argument is unequal to any existing node.
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Entry point for IStructuralEquatable.Equals. Anything that is not an AasElementNode,
        /// null included, gives false; otherwise the typed comparer overload decides.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            AasElementNode aasElementNode = obj as AasElementNode;
            if (aasElementNode != null)
            {
                return this.Equals(aasElementNode, comp);
            }
            return false;
        }

        /// <summary>
        /// Shared accessor for the field that every case has. It reads _idShort from whichever
        /// class the tag selects, so callers can get an id without first testing the case.
        /// </summary>
        public string IdShort
        {
            get
            {
                switch (this.Tag)
                {
                    case 2:
                        return ((AasElementNode.AasRef)this)._idShort;
                    case 3:
                        return ((AasElementNode.AasRefFull)this)._idShort;
                    case 4:
                        return ((AasElementNode.AasRel)this)._idShort;
                    case 5:
                        return ((AasElementNode.AasOper)this)._idShort;
                    case 6:
                        return ((AasElementNode.AasFile)this)._idShort;
                    case 7:
                        return ((AasElementNode.AasSmc)this)._idShort;
                    case 8:
                        return ((AasElementNode.AasSmcQual)this)._idShort;
                    case 9:
                        return ((AasElementNode.AasSml)this)._idShort;
                    case 10:
                        return ((AasElementNode.AasRawJson)this)._idShort;
                    case 0:
                        return ((AasElementNode.AasProp)this)._idShort;
                    case 1:
                        return ((AasElementNode.AasMlp)this)._idShort;
                    // Reached only for a tag outside 0 to 10, which none of the constructors here
                    // produce.
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Shared accessor for the optional label. Tags 0 to 9 return their stored field.
        /// </summary>
        public FSharpOption<string> DisplayLabel
        {
            get
            {
                switch (this.Tag)
                {
                    case 0:
                        return ((AasElementNode.AasProp)this)._displayLabel;
                    case 1:
                        return ((AasElementNode.AasMlp)this)._displayLabel;
                    case 2:
                        return ((AasElementNode.AasRef)this)._displayLabel;
                    case 3:
                        return ((AasElementNode.AasRefFull)this)._displayLabel;
                    case 4:
                        return ((AasElementNode.AasRel)this)._displayLabel;
                    case 5:
                        return ((AasElementNode.AasOper)this)._displayLabel;
                    case 6:
                        return ((AasElementNode.AasFile)this)._displayLabel;
                    case 7:
                        return ((AasElementNode.AasSmc)this)._displayLabel;
                    case 8:
                        return ((AasElementNode.AasSmcQual)this)._displayLabel;
                    case 9:
                        return ((AasElementNode.AasSml)this)._displayLabel;
                    // Tag 10 falls here. FSharpOption represents None as null, so AasRawJson
                    // always reports no label, and callers using F# option functions see None, not
                    // a missing value.
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// IEquatable equality, used by Equals(object). It has the same shape as the comparer
        /// overload, but options, lists and the JsonObject go through GenericEqualityERIntrinsic,
        /// so nested values follow F# default equality instead of a caller-supplied comparer.
        /// Unlike the comparer overload, tag 9 is compared field by field inline here.
        /// </summary>
        public bool Equals(AasElementNode obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int _tag = this._tag;
                    int _tag2 = obj._tag;
                    // As in the comparer overload, the tag check comes before any cast, so
                    // comparing nodes of two different cases returns false, not an exception.
                    if (_tag == _tag2)
                    {
                        switch (this.Tag)
                        {
                            case 1:
                            {
                                AasElementNode.AasMlp aasMlp = (AasElementNode.AasMlp)this;
                                AasElementNode.AasMlp aasMlp2 = (AasElementNode.AasMlp)obj;
                                // Lists compare element by element, in order, and must have equal
                                // length. Two nodes with the same pairs in another order are
                                // unequal.
                                return string.Equals(aasMlp._idShort, aasMlp2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasMlp._displayLabel, aasMlp2._displayLabel)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(aasMlp._values, aasMlp2._values);
                            }
                            case 2:
                            {
                                AasElementNode.AasRef aasRef = (AasElementNode.AasRef)this;
                                AasElementNode.AasRef aasRef2 = (AasElementNode.AasRef)obj;
                                return string.Equals(aasRef._idShort, aasRef2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasRef._displayLabel, aasRef2._displayLabel)
                                    && string.Equals(aasRef._refType, aasRef2._refType)
                                    && string.Equals(aasRef._targetId, aasRef2._targetId);
                            }
                            case 3:
                            {
                                AasElementNode.AasRefFull aasRefFull = (AasElementNode.AasRefFull)this;
                                AasElementNode.AasRefFull aasRefFull2 = (AasElementNode.AasRefFull)obj;
                                return string.Equals(aasRefFull._idShort, aasRefFull2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasRefFull._displayLabel, aasRefFull2._displayLabel)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasRefFull._semanticIdOpt, aasRefFull2._semanticIdOpt)
                                    && string.Equals(aasRefFull._refType, aasRefFull2._refType)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasRefFull._referredSemanticIdOpt, aasRefFull2._referredSemanticIdOpt)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(aasRefFull._keys, aasRefFull2._keys);
                            }
                            case 4:
                            {
                                AasElementNode.AasRel aasRel = (AasElementNode.AasRel)this;
                                AasElementNode.AasRel aasRel2 = (AasElementNode.AasRel)obj;
                                // Both key lists must match position by position and role by role.
                                // Swapping firstKeys and secondKeys gives an unequal node.
                                return string.Equals(aasRel._idShort, aasRel2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasRel._displayLabel, aasRel2._displayLabel)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasRel._semanticIdOpt, aasRel2._semanticIdOpt)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(aasRel._firstKeys, aasRel2._firstKeys)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(aasRel._secondKeys, aasRel2._secondKeys);
                            }
                            case 5:
                            {
                                AasElementNode.AasOper aasOper = (AasElementNode.AasOper)this;
                                AasElementNode.AasOper aasOper2 = (AasElementNode.AasOper)obj;
                                return string.Equals(aasOper._idShort, aasOper2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasOper._displayLabel, aasOper2._displayLabel);
                            }
                            case 6:
                            {
                                AasElementNode.AasFile aasFile = (AasElementNode.AasFile)this;
                                AasElementNode.AasFile aasFile2 = (AasElementNode.AasFile)obj;
                                return string.Equals(aasFile._idShort, aasFile2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasFile._displayLabel, aasFile2._displayLabel)
                                    && string.Equals(aasFile._contentType, aasFile2._contentType)
                                    && string.Equals(aasFile._rfc8089Uri, aasFile2._rfc8089Uri)
                                    && string.Equals(aasFile._sha256, aasFile2._sha256);
                            }
                            case 7:
                            {
                                AasElementNode.AasSmc aasSmc = (AasElementNode.AasSmc)this;
                                AasElementNode.AasSmc aasSmc2 = (AasElementNode.AasSmc)obj;
                                // Comparing children calls each child's Equals in turn, so two
                                // collection nodes are equal only if their whole subtrees are. The
                                // walk stops at the first difference.
                                return string.Equals(aasSmc._idShort, aasSmc2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasSmc._displayLabel, aasSmc2._displayLabel)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AasElementNode>>(aasSmc._children, aasSmc2._children);
                            }
                            case 8:
                            {
                                AasElementNode.AasSmcQual aasSmcQual = (AasElementNode.AasSmcQual)this;
                                AasElementNode.AasSmcQual aasSmcQual2 = (AasElementNode.AasSmcQual)obj;
                                return string.Equals(aasSmcQual._idShort, aasSmcQual2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasSmcQual._displayLabel, aasSmcQual2._displayLabel)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, string>>>(aasSmcQual._qualifiers, aasSmcQual2._qualifiers)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AasElementNode>>(aasSmcQual._children, aasSmcQual2._children);
                            }
                            case 9:
                            {
                                AasElementNode.AasSml aasSml = (AasElementNode.AasSml)this;
                                AasElementNode.AasSml aasSml2 = (AasElementNode.AasSml)obj;
                                // Fields are checked in declaration order, from idShort to
                                // children. orderRelevant is compared as a plain bool and does not
                                // change how children compare: the child lists are still matched
                                // position by position.
                                return string.Equals(aasSml._idShort, aasSml2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasSml._displayLabel, aasSml2._displayLabel)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasSml._semanticIdOpt, aasSml2._semanticIdOpt)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, string>>>(aasSml._qualifiers, aasSml2._qualifiers)
                                    && aasSml._orderRelevant == aasSml2._orderRelevant
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasSml._semanticIdListElementOpt, aasSml2._semanticIdListElementOpt)
                                    && string.Equals(aasSml._typeValueListElement, aasSml2._typeValueListElement)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasSml._valueTypeListElementOpt, aasSml2._valueTypeListElementOpt)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AasElementNode>>(aasSml._children, aasSml2._children);
                            }
                            case 10:
                            {
                                AasElementNode.AasRawJson aasRawJson = (AasElementNode.AasRawJson)this;
                                AasElementNode.AasRawJson aasRawJson2 = (AasElementNode.AasRawJson)obj;
                                // Same rule as in the comparer overload: the raw objects are equal
                                // only when both nodes hold one JsonObject instance.
                                return string.Equals(aasRawJson._idShort, aasRawJson2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(aasRawJson._rawObj, aasRawJson2._rawObj);
                            }
                            case 0:
                            default:
                            {
                                // Property nodes compare all five fields. Here the value type uses
                                // its own Equals with no comparer, while the comparer overload
                                // passes comp to it.
                                AasElementNode.AasProp aasProp = (AasElementNode.AasProp)this;
                                AasElementNode.AasProp aasProp2 = (AasElementNode.AasProp)obj;
                                return string.Equals(aasProp._idShort, aasProp2._idShort)
                                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(aasProp._displayLabel, aasProp2._displayLabel)
                                    && aasProp._valueType.Equals(aasProp2._valueType)
                                    && string.Equals(aasProp._valueStr, aasProp2._valueStr)
                                    && aasProp._readOnly == aasProp2._readOnly;
                            }
                        }
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Object equality: null and non-node arguments give false; otherwise the typed overload
        /// decides. It is sealed along with GetHashCode so the pair stays consistent for every
        /// case.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            AasElementNode aasElementNode = obj as AasElementNode;
            if (aasElementNode != null)
            {
                return this.Equals(aasElementNode);
            }
            return false;
        }

        // DESIGN NOTE: AAS property node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasPropDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasProp : AasElementNode
        {
            /// <summary>
            /// Case for tag 0. Fields are set once by the internal constructor and exposed through
            /// read-only properties. Callers get an instance only from NewAasProp, or by casting
            /// after checking Tag or IsAasProp.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly AasValueType _valueType;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _valueStr;

            /// <summary>
            /// readOnly takes part in equality and hashing. Two otherwise identical properties that
            /// differ only in this flag are distinct keys in a dictionary.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly bool _readOnly;

            /// <summary>
            /// Passes 0 to the base, the number every switch in AasElementNode maps to AasProp.
            /// Passing any other number would make the shared accessors and equality cast the node
            /// to the wrong class.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasProp(string _idShort, FSharpOption<string> _displayLabel, AasValueType _valueType, string _valueStr, bool _readOnly)
                : base(0)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
                this._valueType = _valueType;
                this._valueStr = _valueStr;
                this._readOnly = _readOnly;
            }

            /// <summary>
            /// Field(0, 0) tells F# reflection this is field 0 of case 0. The Field attributes on
            /// each case set the order in which %A formatting and FSharpValue list the fields, so
            /// they follow the constructor's parameter order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            [DebuggerNonUserCode]
            public AasValueType valueType
            {
                [DebuggerNonUserCode]
                get => this._valueType;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
            [DebuggerNonUserCode]
            public string valueStr
            {
                [DebuggerNonUserCode]
                get => this._valueStr;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 4)]
            [DebuggerNonUserCode]
            public bool readOnly
            {
                [DebuggerNonUserCode]
                get => this._readOnly;
            }
        }

        // DESIGN NOTE: AAS multi-language property node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasMlpDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasMlp : AasElementNode
        {
            /// <summary>
            /// Case for tag 1. The value is an ordered list of string pairs, not a single string.
            /// The list may be empty, and an empty list is a distinct value from one holding pairs.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string>> _values;

            /// <summary>
            /// Passes tag 1. The list reference is stored as given; F# lists are immutable, so the
            /// node's values cannot change after construction.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasMlp(string _idShort, FSharpOption<string> _displayLabel, FSharpList<Tuple<string, string>> _values)
                : base(1)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
                this._values = _values;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> values
            {
                [DebuggerNonUserCode]
                get => this._values;
            }
        }

        // DESIGN NOTE: AAS reference node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasRefDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasRef : AasElementNode
        {
            /// <summary>
            /// Case for tag 2: a reference held as two plain strings. Nothing ties targetId to
            /// another node in the tree, so equality and hashing look only at the strings.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _refType;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _targetId;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasRef(string _idShort, FSharpOption<string> _displayLabel, string _refType, string _targetId)
                : base(2)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
                this._refType = _refType;
                this._targetId = _targetId;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode]
            public string refType
            {
                [DebuggerNonUserCode]
                get => this._refType;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
            [DebuggerNonUserCode]
            public string targetId
            {
                [DebuggerNonUserCode]
                get => this._targetId;
            }
        }

        // DESIGN NOTE: AAS full reference node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasRefFullDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasRefFull : AasElementNode
        {
            /// <summary>
            /// Case for tag 3. Besides refType it carries two optional strings and an ordered list
            /// of string-pair keys. Keys compare by position, so key order is part of the node's
            /// identity.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _semanticIdOpt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _refType;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _referredSemanticIdOpt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string>> _keys;

            /// <summary>
            /// Passes tag 3 and stores the six fields in the order of the Field(3, n) attributes
            /// below, which is also the order %A prints them in.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasRefFull(string _idShort, FSharpOption<string> _displayLabel, FSharpOption<string> _semanticIdOpt, string _refType, FSharpOption<string> _referredSemanticIdOpt, FSharpList<Tuple<string, string>> _keys)
                : base(3)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
                this._semanticIdOpt = _semanticIdOpt;
                this._refType = _refType;
                this._referredSemanticIdOpt = _referredSemanticIdOpt;
                this._keys = _keys;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            public FSharpOption<string> semanticIdOpt
            {
                [DebuggerNonUserCode]
                get => this._semanticIdOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            public string refType
            {
                [DebuggerNonUserCode]
                get => this._refType;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 4)]
            [DebuggerNonUserCode]
            public FSharpOption<string> referredSemanticIdOpt
            {
                [DebuggerNonUserCode]
                get => this._referredSemanticIdOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 5)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> keys
            {
                [DebuggerNonUserCode]
                get => this._keys;
            }
        }

        // DESIGN NOTE: AAS relationship node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasRelDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasRel : AasElementNode
        {
            /// <summary>
            /// Case for tag 4: two ordered key lists that equality treats as separate roles, first
            /// against first and second against second.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _semanticIdOpt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string>> _firstKeys;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string>> _secondKeys;

            /// <summary>
            /// Passes tag 4. Both key lists are stored without checks on length or content, so
            /// either may be empty.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasRel(string _idShort, FSharpOption<string> _displayLabel, FSharpOption<string> _semanticIdOpt, FSharpList<Tuple<string, string>> _firstKeys, FSharpList<Tuple<string, string>> _secondKeys)
                : base(4)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
                this._semanticIdOpt = _semanticIdOpt;
                this._firstKeys = _firstKeys;
                this._secondKeys = _secondKeys;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
            [DebuggerNonUserCode]
            public FSharpOption<string> semanticIdOpt
            {
                [DebuggerNonUserCode]
                get => this._semanticIdOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 3)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> firstKeys
            {
                [DebuggerNonUserCode]
                get => this._firstKeys;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 4)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> secondKeys
            {
                [DebuggerNonUserCode]
                get => this._secondKeys;
            }
        }

        // DESIGN NOTE: AAS operation node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasOperDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasOper : AasElementNode
        {
            /// <summary>
            /// Case for tag 5, with only the two shared fields. Its hash is the tag mixed with the
            /// label hash and then the id hash.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasOper(string _idShort, FSharpOption<string> _displayLabel)
                : base(5)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }
        }

        // DESIGN NOTE: AAS file node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasFileDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasFile : AasElementNode
        {
            /// <summary>
            /// Case for tag 6: three strings stored verbatim after the shared fields. All three
            /// take part in equality and hashing.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _contentType;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _rfc8089Uri;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _sha256;

            /// <summary>
            /// Passes tag 6. The constructor does no validation, so empty or null strings are kept
            /// as given.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasFile(string _idShort, FSharpOption<string> _displayLabel, string _contentType, string _rfc8089Uri, string _sha256)
                : base(6)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
                this._contentType = _contentType;
                this._rfc8089Uri = _rfc8089Uri;
                this._sha256 = _sha256;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 2)]
            [DebuggerNonUserCode]
            public string contentType
            {
                [DebuggerNonUserCode]
                get => this._contentType;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 3)]
            [DebuggerNonUserCode]
            public string rfc8089Uri
            {
                [DebuggerNonUserCode]
                get => this._rfc8089Uri;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 4)]
            [DebuggerNonUserCode]
            public string sha256
            {
                [DebuggerNonUserCode]
                get => this._sha256;
            }
        }

        // DESIGN NOTE: AAS submodel element collection node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasSmcDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasSmc : AasElementNode
        {
            /// <summary>
            /// Case for tag 7, a node owning an ordered list of child nodes of any case. Equality,
            /// hashing and %A formatting all recurse into this list.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            /// <summary>
            /// Read-only reference to an F# list. Adding or removing a child means building a new
            /// AasSmc with a new list, and any parent holding the old node keeps the old children.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<AasElementNode> _children;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasSmc(string _idShort, FSharpOption<string> _displayLabel, FSharpList<AasElementNode> _children)
                : base(7)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
                this._children = _children;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 2)]
            [DebuggerNonUserCode]
            public FSharpList<AasElementNode> children
            {
                [DebuggerNonUserCode]
                get => this._children;
            }
        }

        // DESIGN NOTE: AAS submodel element collection node with qualifiers.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasSmcQualDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasSmcQual : AasElementNode
        {
            /// <summary>
            /// Case for tag 8: the same child list as tag 7 plus qualifiers, each a triple of
            /// strings. An AasSmc and an AasSmcQual never compare equal, even with an empty
            /// qualifier list, because their tags differ.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string, string>> _qualifiers;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<AasElementNode> _children;

            /// <summary>
            /// Passes tag 8. The qualifier list is stored before children, matching Field(8, 2) and
            /// Field(8, 3).
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasSmcQual(string _idShort, FSharpOption<string> _displayLabel, FSharpList<Tuple<string, string, string>> _qualifiers, FSharpList<AasElementNode> _children)
                : base(8)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
                this._qualifiers = _qualifiers;
                this._children = _children;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 2)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string, string>> qualifiers
            {
                [DebuggerNonUserCode]
                get => this._qualifiers;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 3)]
            [DebuggerNonUserCode]
            public FSharpList<AasElementNode> children
            {
                [DebuggerNonUserCode]
                get => this._children;
            }
        }

        // DESIGN NOTE: AAS submodel element list node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasSmlDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasSml : AasElementNode
        {
            /// <summary>
            /// Case for tag 9, with nine fields: list-level options, an ordered qualifier list, the
            /// orderRelevant flag, three settings describing the list's elements, and the child
            /// nodes. Its comparer-based equality is handed to a helper, while
            /// Equals(AasElementNode) and both hash methods handle it inline.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _displayLabel;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _semanticIdOpt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string, string>> _qualifiers;

            /// <summary>
            /// Stored and compared as data. Equals(AasElementNode) does not use it to relax the
            /// position-by-position comparison of children.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly bool _orderRelevant;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _semanticIdListElementOpt;

            /// <summary>
            /// The only list-element setting that is not optional. A null value hashes as 0 through
            /// HashOf.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _typeValueListElement;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _valueTypeListElementOpt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<AasElementNode> _children;

            /// <summary>
            /// Passes tag 9. The arguments land in the same order as the nine Field(9, n)
            /// attributes, which the debug proxy repeats.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasSml(string _idShort, FSharpOption<string> _displayLabel, FSharpOption<string> _semanticIdOpt, FSharpList<Tuple<string, string, string>> _qualifiers, bool _orderRelevant, FSharpOption<string> _semanticIdListElementOpt, string _typeValueListElement, FSharpOption<string> _valueTypeListElementOpt, FSharpList<AasElementNode> _children)
                : base(9)
            {
                this._idShort = _idShort;
                this._displayLabel = _displayLabel;
                this._semanticIdOpt = _semanticIdOpt;
                this._qualifiers = _qualifiers;
                this._orderRelevant = _orderRelevant;
                this._semanticIdListElementOpt = _semanticIdListElementOpt;
                this._typeValueListElement = _typeValueListElement;
                this._valueTypeListElementOpt = _valueTypeListElementOpt;
                this._children = _children;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => this._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 2)]
            [DebuggerNonUserCode]
            public FSharpOption<string> semanticIdOpt
            {
                [DebuggerNonUserCode]
                get => this._semanticIdOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 3)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string, string>> qualifiers
            {
                [DebuggerNonUserCode]
                get => this._qualifiers;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 4)]
            [DebuggerNonUserCode]
            public bool orderRelevant
            {
                [DebuggerNonUserCode]
                get => this._orderRelevant;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 5)]
            [DebuggerNonUserCode]
            public FSharpOption<string> semanticIdListElementOpt
            {
                [DebuggerNonUserCode]
                get => this._semanticIdListElementOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 6)]
            [DebuggerNonUserCode]
            public string typeValueListElement
            {
                [DebuggerNonUserCode]
                get => this._typeValueListElement;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 7)]
            [DebuggerNonUserCode]
            public FSharpOption<string> valueTypeListElementOpt
            {
                [DebuggerNonUserCode]
                get => this._valueTypeListElementOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 8)]
            [DebuggerNonUserCode]
            public FSharpList<AasElementNode> children
            {
                [DebuggerNonUserCode]
                get => this._children;
            }
        }

        // DESIGN NOTE: AAS raw JSON node.
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(AasRawJsonDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AasRawJson : AasElementNode
        {
            /// <summary>
            /// Case for tag 10: an element kept as a JsonObject with its idShort and no label. The
            /// object is held by reference and JsonObject is mutable, so edits through rawObj
            /// change what the node shows, while its instance-based equality stays the same.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _idShort;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly JsonObject _rawObj;

            /// <summary>
            /// Passes tag 10. The shared DisplayLabel accessor has no arm for this tag and so
            /// reports None.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            internal AasRawJson(string _idShort, JsonObject _rawObj)
                : base(10)
            {
                this._idShort = _idShort;
                this._rawObj = _rawObj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => this._idShort;
            }

            /// <summary>
            /// Returns the stored JsonObject itself, so callers that modify it change the node's
            /// content.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 10, 1)]
            [DebuggerNonUserCode]
            public JsonObject rawObj
            {
                [DebuggerNonUserCode]
                get => this._rawObj;
            }
        }

        /// <summary>
        /// Named by DebuggerTypeProxy on AasProp: the debugger wraps the node in this class and
        /// shows its public properties instead of the hidden backing fields. It reads the fields
        /// directly, so the view matches what the node holds.
        /// </summary>
        [SpecialName]
        internal class AasPropDebugProxy
        {
            /// <summary>
            /// Hidden so the debugger lists only the mapped properties and not the wrapped node a
            /// second time.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasProp _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasPropDebugProxy(AasProp obj)
            {
                _obj = obj;
            }

            /// <summary>
            /// Carries the same Field(0, n) mapping as AasProp, keeping the proxy's property order
            /// in line with the case's field order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            [DebuggerNonUserCode]
            public AasValueType valueType
            {
                [DebuggerNonUserCode]
                get => _obj._valueType;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
            [DebuggerNonUserCode]
            public string valueStr
            {
                [DebuggerNonUserCode]
                get => _obj._valueStr;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 4)]
            [DebuggerNonUserCode]
            public bool readOnly
            {
                [DebuggerNonUserCode]
                get => _obj._readOnly;
            }
        }

        /// <summary>
        /// Debugger view for tag 1 nodes. The values list appears as one property that expands pair
        /// by pair.
        /// </summary>
        [SpecialName]
        internal class AasMlpDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasMlp _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasMlpDebugProxy(AasMlp obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> values
            {
                [DebuggerNonUserCode]
                get => _obj._values;
            }
        }

        /// <summary>
        /// Debugger view for tag 2 nodes, exposing the four fields under the same names and in the
        /// same order as AasRef.
        /// </summary>
        [SpecialName]
        internal class AasRefDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasRef _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasRefDebugProxy(AasRef obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode]
            public string refType
            {
                [DebuggerNonUserCode]
                get => _obj._refType;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
            [DebuggerNonUserCode]
            public string targetId
            {
                [DebuggerNonUserCode]
                get => _obj._targetId;
            }
        }

        /// <summary>
        /// Debugger view for tag 3 nodes. It keeps the six-field order of the Field(3, n)
        /// attributes, including both optional strings.
        /// </summary>
        [SpecialName]
        internal class AasRefFullDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasRefFull _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasRefFullDebugProxy(AasRefFull obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            public FSharpOption<string> semanticIdOpt
            {
                [DebuggerNonUserCode]
                get => _obj._semanticIdOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            public string refType
            {
                [DebuggerNonUserCode]
                get => _obj._refType;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 4)]
            [DebuggerNonUserCode]
            public FSharpOption<string> referredSemanticIdOpt
            {
                [DebuggerNonUserCode]
                get => _obj._referredSemanticIdOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 5)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> keys
            {
                [DebuggerNonUserCode]
                get => _obj._keys;
            }
        }

        /// <summary>
        /// Debugger view for tag 4 nodes. Both key lists appear as separate properties in field
        /// order.
        /// </summary>
        [SpecialName]
        internal class AasRelDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasRel _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasRelDebugProxy(AasRel obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
            [DebuggerNonUserCode]
            public FSharpOption<string> semanticIdOpt
            {
                [DebuggerNonUserCode]
                get => _obj._semanticIdOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 3)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> firstKeys
            {
                [DebuggerNonUserCode]
                get => _obj._firstKeys;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 4)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> secondKeys
            {
                [DebuggerNonUserCode]
                get => _obj._secondKeys;
            }
        }

        /// <summary>
        /// Debugger view for tag 5 nodes, which have only the shared id and optional label.
        /// </summary>
        [SpecialName]
        internal class AasOperDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasOper _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasOperDebugProxy(AasOper obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }
        }

        /// <summary>
        /// Debugger view for tag 6 nodes. The three file strings appear exactly as stored.
        /// </summary>
        [SpecialName]
        internal class AasFileDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasFile _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasFileDebugProxy(AasFile obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 2)]
            [DebuggerNonUserCode]
            public string contentType
            {
                [DebuggerNonUserCode]
                get => _obj._contentType;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 3)]
            [DebuggerNonUserCode]
            public string rfc8089Uri
            {
                [DebuggerNonUserCode]
                get => _obj._rfc8089Uri;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 4)]
            [DebuggerNonUserCode]
            public string sha256
            {
                [DebuggerNonUserCode]
                get => _obj._sha256;
            }
        }

        /// <summary>
        /// Debugger view for tag 7 nodes. Expanding children shows each child through its own
        /// case's proxy, since every case class names one.
        /// </summary>
        [SpecialName]
        internal class AasSmcDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasSmc _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasSmcDebugProxy(AasSmc obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 2)]
            [DebuggerNonUserCode]
            public FSharpList<AasElementNode> children
            {
                [DebuggerNonUserCode]
                get => _obj._children;
            }
        }

        /// <summary>
        /// Debugger view for tag 8 nodes. Qualifier triples and children appear in field order.
        /// </summary>
        [SpecialName]
        internal class AasSmcQualDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasSmcQual _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasSmcQualDebugProxy(AasSmcQual obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 2)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string, string>> qualifiers
            {
                [DebuggerNonUserCode]
                get => _obj._qualifiers;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 3)]
            [DebuggerNonUserCode]
            public FSharpList<AasElementNode> children
            {
                [DebuggerNonUserCode]
                get => _obj._children;
            }
        }

        /// <summary>
        /// Debugger view for tag 9 nodes, listing all nine fields in Field(9, n) order. Each
        /// property reads one named field, so a field added to AasSml does not show up here until a
        /// matching property is added.
        /// </summary>
        [SpecialName]
        internal class AasSmlDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasSml _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasSmlDebugProxy(AasSml obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<string> displayLabel
            {
                [DebuggerNonUserCode]
                get => _obj._displayLabel;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 2)]
            [DebuggerNonUserCode]
            public FSharpOption<string> semanticIdOpt
            {
                [DebuggerNonUserCode]
                get => _obj._semanticIdOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 3)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string, string>> qualifiers
            {
                [DebuggerNonUserCode]
                get => _obj._qualifiers;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 4)]
            [DebuggerNonUserCode]
            public bool orderRelevant
            {
                [DebuggerNonUserCode]
                get => _obj._orderRelevant;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 5)]
            [DebuggerNonUserCode]
            public FSharpOption<string> semanticIdListElementOpt
            {
                [DebuggerNonUserCode]
                get => _obj._semanticIdListElementOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 6)]
            [DebuggerNonUserCode]
            public string typeValueListElement
            {
                [DebuggerNonUserCode]
                get => _obj._typeValueListElement;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 7)]
            [DebuggerNonUserCode]
            public FSharpOption<string> valueTypeListElementOpt
            {
                [DebuggerNonUserCode]
                get => _obj._valueTypeListElementOpt;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 8)]
            [DebuggerNonUserCode]
            public FSharpList<AasElementNode> children
            {
                [DebuggerNonUserCode]
                get => _obj._children;
            }
        }

        /// <summary>
        /// Debugger view for tag 10 nodes. rawObj is the live JsonObject, so inspecting it shows
        /// its current content.
        /// </summary>
        [SpecialName]
        internal class AasRawJsonDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AasRawJson _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasElementNode))]
            [DebuggerNonUserCode]
            public AasRawJsonDebugProxy(AasRawJson obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
            [DebuggerNonUserCode]
            public string idShort
            {
                [DebuggerNonUserCode]
                get => _obj._idShort;
            }

            /// <summary>
            /// Returns the wrapped node's JsonObject by reference; edits made to it in a debugger
            /// watch change the node itself.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 10, 1)]
            [DebuggerNonUserCode]
            public JsonObject rawObj
            {
                [DebuggerNonUserCode]
                get => _obj._rawObj;
            }
        }
    }
}
