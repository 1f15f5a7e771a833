/*
 * Defines three immutable F# record types used for shell and submodel documents: AasSubmodelDoc
 * holds one submodel's ids, summary, flat string elements and a list of AasElementNode values;
 * AasShellDoc holds a shell's ids, asset type, global asset id and a list of submodel reference
 * strings; AasRegistrationResult bundles a transaction id, shell id, staging path and status with
 * a full shell and its submodel documents. Each type keeps its values in internal fields written
 * by the constructor and exposes them through get-only properties. Equality works field by field
 * and is structural: strings are compared ordinally, and option, map and list fields go to F#
 * generic equality. Only AasShellDoc can be ordered. It sorts by Id first and then defers to a
 * shared helper. The two document types take their hashes from AasRepositoryHelpers.AasSharedData,
 * while AasRegistrationResult mixes its own field hashes.
 */
namespace Melronor.Aas
{
    using System;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// Record for one submodel document. It implements equality and hashing but no IComparable, so
    /// it can be a dictionary key but cannot be sorted with its own comparer.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AasSubmodelDoc : global::System.IEquatable<AasSubmodelDoc>, global::System.Collections.IStructuralEquatable
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Id
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.idValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string IdShort
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.idShortValue;
            }
        }

        /// <summary>
        /// Optional display name. F# represents None as a null FSharpOption, so test IsSome or
        /// check for null before reading Value.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public FSharpOption<string> DisplayName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.displayNameValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string SemanticId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.semanticIdValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string Summary
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.summaryValue;
            }
        }

        /// <summary>
        /// Flat element values held in an immutable F# map. The map keeps one value per key and
        /// keeps its keys sorted, so two documents built with the same pairs in any insertion order
        /// compare equal.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public global::Microsoft.FSharp.Collections.FSharpMap<string, string> Elements
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.elementsValue;
            }
        }

        /// <summary>
        /// Nested element nodes kept as an ordered F# list. Unlike Elements, position matters for
        /// equality, so the same nodes in a different order make two documents unequal.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public global::Microsoft.FSharp.Collections.FSharpList<AasElementNode> StructuredElements
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.structuredElementsValue;
            }
        }

        /// <summary>
        /// The backing fields have no setters and, in the code shown, are written only by the
        /// constructor. That is what keeps an instance unchanged after creation and its hash stable
        /// while it sits in a hashed collection.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string idValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string idShortValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<string> displayNameValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string semanticIdValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string summaryValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpMap<string, string> elementsValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpList<AasElementNode> structuredElementsValue;

        /// <summary>
        /// DynamicDependency tells the IL trimmer to keep every public and non-public field and
        /// property of this type. Reflection-based printing such as the %+A format in ToString
        /// relies on them. The constructor stores each argument as given, with no validation.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasSubmodelDoc))]
        public AasSubmodelDoc(string id, string idShort, FSharpOption<string> displayName, string semanticId, string summary, global::Microsoft.FSharp.Collections.FSharpMap<string, string> elements, global::Microsoft.FSharp.Collections.FSharpList<AasElementNode> structuredElements)
        {
            this.idValue = id;
            this.idShortValue = idShort;
            this.displayNameValue = displayName;
            this.semanticIdValue = semanticId;
            this.summaryValue = summary;
            this.elementsValue = elements;
            this.structuredElementsValue = structuredElements;
        }

        /// <summary>
        /// Renders the record with the F# %+A structured format, which prints each field by name. A
        /// new format object is built on each call.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<AasSubmodelDoc, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<AasSubmodelDoc, string>, global::Microsoft.FSharp.Core.Unit, string, string, AasSubmodelDoc>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Comparer-aware hash for IStructuralEquatable callers. The field mixing happens in
        /// AasSharedData.AasSubmodelDocHash, so that helper must cover the same fields that the
        /// Equals methods below compare, or equal documents could hash differently.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return global::AasRepositoryHelpers.AasSharedData.AasSubmodelDocHash(comp, this, null);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The default hash routes through the comparer overload with F#'s GenericEqualityComparer,
        /// so Dictionary and HashSet get the same hash that structural F# code sees.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return (this as global::System.Collections.IStructuralEquatable).GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality under a caller-supplied comparer. Fields are checked in declaration
        /// order and the first mismatch returns false, so the cheap string tests run before the
        /// option, map and list comparisons. The four string fields use String.Equals, which is
        /// ordinal and case-sensitive whatever comp is; only the option, map and list fields
        /// receive comp.
        /// </summary>
        public bool Equals(AasSubmodelDoc obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Example: Ids "urn:a" and "URN:A" differ under ordinal comparison, so the
                    // documents are unequal even when every other field matches.
                    if (global::System.String.Equals(this.idValue, obj.idValue))
                    {
                        if (global::System.String.Equals(this.idShortValue, obj.idShortValue))
                        {
                            // Two Nones compare equal here, and None never equals any Some, so a
                            // missing display name and an empty-string display name are different
                            // values.
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.displayNameValue, obj.displayNameValue))
                            {
                                if (global::System.String.Equals(this.semanticIdValue, obj.semanticIdValue))
                                {
                                    if (global::System.String.Equals(this.summaryValue, obj.summaryValue))
                                    {
                                        // Maps are equal when they hold the same key/value pairs;
                                        // their sorted layout removes any dependence on insertion
                                        // order.
                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, string>>(comp, this.elementsValue, obj.elementsValue))
                                        {
                                            // The list's own IStructuralEquatable.Equals walks
                                            // both lists in step with comp, so the lengths must
                                            // match and each AasElementNode is compared against
                                            // the node at the same position.
                                            return this.structuredElementsValue.Equals((object)obj.structuredElementsValue, comp);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// IStructuralEquatable entry point. obj is type-tested with as, so null or an object of
        /// another type returns false before the typed overload runs.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            AasSubmodelDoc x = this;
            var tmp3 = obj as AasSubmodelDoc;
            global::System.Boolean tmp2;
            AasSubmodelDoc y = null;
            if (tmp3 != null)
            {
                y = tmp3;
                tmp2 = true;
            }
            else
            {
                tmp2 = false;
            }
            return tmp2 && x.Equals(y, comp);
        }

        /// <summary>
        /// Equality used by IEquatable and Object.Equals. It follows the same field order as the
        /// comparer overload, but the option, map and list fields use F#'s ER generic equality
        /// instead of a caller comparer.
        /// </summary>
        public bool Equals(AasSubmodelDoc obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (global::System.String.Equals(this.idValue, obj.idValue))
                    {
                        if (global::System.String.Equals(this.idShortValue, obj.idShortValue))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.displayNameValue, obj.displayNameValue))
                            {
                                if (global::System.String.Equals(this.semanticIdValue, obj.semanticIdValue))
                                {
                                    if (global::System.String.Equals(this.summaryValue, obj.summaryValue))
                                    {
                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, string>>(this.elementsValue, obj.elementsValue))
                                        {
                                            // The element lists must match in length, in order and
                                            // node for node; two empty lists are equal.
                                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<AasElementNode>>(this.structuredElementsValue, obj.structuredElementsValue);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Object.Equals override. A null argument or one of another type gives false rather than
        /// throwing.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            AasSubmodelDoc x = this;
            var tmp3 = obj as AasSubmodelDoc;
            global::System.Boolean tmp2;
            AasSubmodelDoc y = null;
            if (tmp3 != null)
            {
                y = tmp3;
                tmp2 = true;
            }
            else
            {
                tmp2 = false;
            }
            return tmp2 && x.Equals(y);
        }
    }

    /// <summary>
    /// Record for one shell document. Unlike the other two types it also implements generic and
    /// non-generic IComparable and IStructuralComparable, so shells can be sorted or used as keys
    /// in sorted collections.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AasShellDoc : global::System.IEquatable<AasShellDoc>, global::System.Collections.IStructuralEquatable, global::System.IComparable<AasShellDoc>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Id
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.idValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string IdShort
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.idShortValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public FSharpOption<string> DisplayName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.displayNameValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string AssetType
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.assetTypeValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string GlobalAssetId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.globalAssetIdValue;
            }
        }

        /// <summary>
        /// Submodel reference strings in list order. Equality is order-sensitive, so the same
        /// references listed differently make two shells unequal.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public global::Microsoft.FSharp.Collections.FSharpList<string> SubmodelRefs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.submodelRefsValue;
            }
        }

        /// <summary>
        /// As in AasSubmodelDoc, these fields have no setters and are written only by the
        /// constructor in the code shown.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string idValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string idShortValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<string> displayNameValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string assetTypeValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string globalAssetIdValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpList<string> submodelRefsValue;

        /// <summary>
        /// Stores the six arguments as given. Id is later the first key in every ordering
        /// comparison, and SubmodelRefs may be an empty list.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasShellDoc))]
        public AasShellDoc(string id, string idShort, FSharpOption<string> displayName, string assetType, string globalAssetId, global::Microsoft.FSharp.Collections.FSharpList<string> submodelRefs)
        {
            this.idValue = id;
            this.idShortValue = idShort;
            this.displayNameValue = displayName;
            this.assetTypeValue = assetType;
            this.globalAssetIdValue = globalAssetId;
            this.submodelRefsValue = submodelRefs;
        }

        /// <summary>
        /// Prints the shell with the F# %+A structured format, listing each field by name.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<AasShellDoc, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<AasShellDoc, string>, global::Microsoft.FSharp.Core.Unit, string, string, AasShellDoc>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders shells by Id first with String.CompareOrdinal, which compares UTF-16 code units
        /// with no culture rules or case folding. Only when the Ids are equal are the remaining
        /// fields handed to AasSharedData.CompareAasShellDoc. The raw ordinal result is returned,
        /// so callers should test its sign rather than expect exactly -1 or 1.
        /// </summary>
        public int CompareTo(AasShellDoc obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    global::System.Int32 tmp;
                    // Example: "shell-B" against "shell-a" compares 'B' (66) with 'a' (97), so tmp
                    // is negative and "shell-B" sorts first, although a culture-aware sort could
                    // order them the other way.
                    tmp = global::System.String.CompareOrdinal(this.idValue, obj.idValue);
                    if (tmp < 0)
                    {
                        return tmp;
                    }
                    else
                    {
                        if (tmp > 0)
                        {
                            return tmp;
                        }
                        else
                        {
                            // The Ids are equal, so the order now depends entirely on the helper's
                            // comparison of the other fields.
                            return global::AasRepositoryHelpers.AasSharedData.CompareAasShellDoc(this, obj, null);
                        }
                    }
                }
                else
                {
                    // A non-null shell sorts after a null one.
                    return 1;
                }
            }
            else
            {
                if (obj == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Non-generic IComparable. The cast throws InvalidCastException when obj is some other
        /// type, while a null obj passes through as a null shell and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((AasShellDoc)obj);
        }

        /// <summary>
        /// IStructuralComparable overload. It uses the same Id-first ordering, but the tie-break
        /// helper receives comp so the later fields can be ordered by the caller's comparer. The
        /// ordinal Id step ignores comp.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast throws for a non-AasShellDoc argument, unlike the equality overloads, which
            // return false in that case.
            var y = (AasShellDoc)obj;
            if (this != null)
            {
                if ((AasShellDoc)obj != null)
                {
                    global::System.Int32 tmp;
                    tmp = global::System.String.CompareOrdinal(this.idValue, y.idValue);
                    if (tmp < 0)
                    {
                        return tmp;
                    }
                    else
                    {
                        if (tmp > 0)
                        {
                            return tmp;
                        }
                        else
                        {
                            return global::AasRepositoryHelpers.AasSharedData.CompareAasShellDocWith(comp, this, y, null);
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((AasShellDoc)obj == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// The hash comes from AasSharedData.HashAasShellDoc. Shells that are equal under Equals
        /// must hash equal, so that helper and the Equals methods have to cover the same fields.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return global::AasRepositoryHelpers.AasSharedData.HashAasShellDoc(comp, this, null);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The default hash routes through the comparer overload with F#'s GenericEqualityComparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return (this as global::System.Collections.IStructuralEquatable).GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer equality checks Id, IdShort, DisplayName, AssetType, GlobalAssetId and then
        /// SubmodelRefs, returning false at the first mismatch. The four string fields are ordinal
        /// and case-sensitive whatever comp is.
        /// </summary>
        public bool Equals(AasShellDoc obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (global::System.String.Equals(this.idValue, obj.idValue))
                    {
                        if (global::System.String.Equals(this.idShortValue, obj.idShortValue))
                        {
                            // Two Nones are equal; None and a Some are not.
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.displayNameValue, obj.displayNameValue))
                            {
                                if (global::System.String.Equals(this.assetTypeValue, obj.assetTypeValue))
                                {
                                    if (global::System.String.Equals(this.globalAssetIdValue, obj.globalAssetIdValue))
                                    {
                                        // SubmodelRefs are compared through the list's structural
                                        // Equals with comp, element by element and in order.
                                        return this.submodelRefsValue.Equals((object)obj.submodelRefsValue, comp);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Type-tests obj first, so null or a different type returns false.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            AasShellDoc x = this;
            var tmp3 = obj as AasShellDoc;
            global::System.Boolean tmp2;
            AasShellDoc y = null;
            if (tmp3 != null)
            {
                y = tmp3;
                tmp2 = true;
            }
            else
            {
                tmp2 = false;
            }
            return tmp2 && x.Equals(y, comp);
        }

        /// <summary>
        /// Checks the same fields in the same order as the comparer overload, but the option and
        /// list use F#'s ER generic equality instead of a caller comparer.
        /// </summary>
        public bool Equals(AasShellDoc obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (global::System.String.Equals(this.idValue, obj.idValue))
                    {
                        if (global::System.String.Equals(this.idShortValue, obj.idShortValue))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.displayNameValue, obj.displayNameValue))
                            {
                                if (global::System.String.Equals(this.assetTypeValue, obj.assetTypeValue))
                                {
                                    if (global::System.String.Equals(this.globalAssetIdValue, obj.globalAssetIdValue))
                                    {
                                        // Both reference lists must hold the same strings in the
                                        // same order; two empty lists match.
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(this.submodelRefsValue, obj.submodelRefsValue);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Object.Equals override. Another type or null gives false rather than an exception.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            AasShellDoc x = this;
            var tmp3 = obj as AasShellDoc;
            global::System.Boolean tmp2;
            AasShellDoc y = null;
            if (tmp3 != null)
            {
                y = tmp3;
                tmp2 = true;
            }
            else
            {
                tmp2 = false;
            }
            return tmp2 && x.Equals(y);
        }
    }

    /// <summary>
    /// Record returned for one registration: tracking strings plus the embedded shell document and
    /// its submodel documents. It supports equality and hashing but no ordering, and unlike the two
    /// document types it computes its hash itself.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AasRegistrationResult : global::System.IEquatable<AasRegistrationResult>, global::System.Collections.IStructuralEquatable
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string TxId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.txIdValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string ShellId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.shellIdValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string StagingPath
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.stagingPathValue;
            }
        }

        /// <summary>
        /// Status is a free string here, and equality compares it ordinally, so "Staged" and
        /// "staged" count as different statuses.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string Status
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.statusValue;
            }
        }

        /// <summary>
        /// The embedded shell document. Equality on this record delegates to AasShellDoc.Equals, so
        /// any difference inside the shell makes two results unequal.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public AasShellDoc Shell
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.shellValue;
            }
        }

        /// <summary>
        /// Submodel documents in list order. Their order takes part in both equality and hashing.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public global::Microsoft.FSharp.Collections.FSharpList<AasSubmodelDoc> Submodels
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.submodelsValue;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string txIdValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string shellIdValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string stagingPathValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string statusValue;

        /// <summary>
        /// Both Equals overloads call a method on this field of the instance being compared, so a
        /// result whose Shell is null cannot be compared through them.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal AasShellDoc shellValue;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Collections.FSharpList<AasSubmodelDoc> submodelsValue;

        /// <summary>
        /// Stores the six arguments as given, with no validation. The DynamicDependency attribute
        /// keeps the fields and properties available to reflection-based printing after trimming.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasRegistrationResult))]
        public AasRegistrationResult(string txId, string shellId, string stagingPath, string status, AasShellDoc shell, global::Microsoft.FSharp.Collections.FSharpList<AasSubmodelDoc> submodels)
        {
            this.txIdValue = txId;
            this.shellIdValue = shellId;
            this.stagingPathValue = stagingPath;
            this.statusValue = status;
            this.shellValue = shell;
            this.submodelsValue = submodels;
        }

        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<AasRegistrationResult, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<AasRegistrationResult, string>, global::Microsoft.FSharp.Core.Unit, string, string, AasRegistrationResult>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Hashes the fields itself rather than through a helper, folding them from last to first:
        /// submodels, shell, status, staging path, shell id, then tx id. Each step adds the
        /// constant -1640531527, the field's hash and (num &lt;&lt; 6) + (num &gt;&gt; 2), so
        /// earlier fields are mixed in again at every later step and swapping two fields' values
        /// changes the result.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                // Example of one fold step: with num = 4, (4 << 6) + (4 >> 2) = 256 + 1 = 257,
                // which is added to the next field's hash and the constant. C# integer arithmetic
                // is unchecked by default, so these sums wrap instead of throwing, and >> on a
                // negative num shifts in sign bits.
                var num = 0;
                // num is still 0 here, so this first step reduces to the constant plus the
                // submodel list's hash.
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<AasSubmodelDoc>>(comp, submodelsValue) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<AasShellDoc>(comp, shellValue) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.String>(comp, statusValue) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.String>(comp, stagingPathValue) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.String>(comp, shellIdValue) + ((num << 6) + (num >> 2)));
                // The tx id is mixed in last, and its step is returned directly without a further
                // fold.
                return -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.String>(comp, txIdValue) + ((num << 6) + (num >> 2)));
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The default hash routes through the comparer overload with F#'s GenericEqualityComparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return (this as global::System.Collections.IStructuralEquatable).GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer equality compares the four strings ordinally first, then the shell, then the
        /// submodel list, stopping at the first difference.
        /// </summary>
        public bool Equals(AasRegistrationResult obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (global::System.String.Equals(this.txIdValue, obj.txIdValue))
                    {
                        if (global::System.String.Equals(this.shellIdValue, obj.shellIdValue))
                        {
                            if (global::System.String.Equals(this.stagingPathValue, obj.stagingPathValue))
                            {
                                if (global::System.String.Equals(this.statusValue, obj.statusValue))
                                {
                                    // This calls the typed AasShellDoc.Equals(AasShellDoc, comp),
                                    // which passes comp down into the shell's option and list
                                    // comparisons.
                                    if (this.shellValue.Equals(obj.shellValue, comp))
                                    {
                                        // The submodel lists are compared in order with comp, and
                                        // each pair of AasSubmodelDoc values goes through that
                                        // type's structural equality.
                                        return this.submodelsValue.Equals((object)obj.submodelsValue, comp);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Type-tests obj first, so null or a different type returns false.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            AasRegistrationResult x = this;
            var tmp3 = obj as AasRegistrationResult;
            global::System.Boolean tmp2;
            AasRegistrationResult y = null;
            if (tmp3 != null)
            {
                y = tmp3;
                tmp2 = true;
            }
            else
            {
                tmp2 = false;
            }
            return tmp2 && x.Equals(y, comp);
        }

        /// <summary>
        /// IEquatable equality. It checks fields in the same order as the comparer overload, but
        /// uses the shell's plain Equals and ER generic equality for the submodel list.
        /// </summary>
        public bool Equals(AasRegistrationResult obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (global::System.String.Equals(this.txIdValue, obj.txIdValue))
                    {
                        if (global::System.String.Equals(this.shellIdValue, obj.shellIdValue))
                        {
                            if (global::System.String.Equals(this.stagingPathValue, obj.stagingPathValue))
                            {
                                if (global::System.String.Equals(this.statusValue, obj.statusValue))
                                {
                                    if (this.shellValue.Equals(obj.shellValue))
                                    {
                                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<AasSubmodelDoc>>(this.submodelsValue, obj.submodelsValue);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Object.Equals override. Another type or null gives false rather than an exception.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            AasRegistrationResult x = this;
            var tmp3 = obj as AasRegistrationResult;
            global::System.Boolean tmp2;
            AasRegistrationResult y = null;
            if (tmp3 != null)
            {
                y = tmp3;
                tmp2 = true;
            }
            else
            {
                tmp2 = false;
            }
            return tmp2 && x.Equals(y);
        }
    }
}
