/*
 * Defines immutable summary records (a token-field summary, a dropped-input summary, per-work
 * product info and an overall work-product topology) with structural equality, ordering and
 * hashing, so that two instances holding the same field values count as the same value. The
 * records nest: dropped-input summaries sit in lists inside each work's info, work infos are the
 * values of the topology's map keyed by a three-part work tuple, and token-field summaries form
 * one of the topology's lists. Each type compares field by field in declaration order, while
 * hashing folds the fields in from last to first. Because equality and hashing agree, these values
 * can serve as map or set keys and can be sorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class CoreEngine
    {
        public sealed partial class TokenFieldSummary : IEquatable<TokenFieldSummary>, IStructuralEquatable, IComparable<TokenFieldSummary>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Orders summaries lexicographically: eel first, then eem, then een, then eeo; the
            /// first field that differs decides, and later fields are not looked at.
            /// </summary>
            public int CompareTo(TokenFieldSummary obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = 0;
                        // The comparer is fetched before each field, but only the two list fields
                        // use it; the string fields always go through CompareOrdinal.
                        IComparer genericComparer = LanguagePrimitives.GenericComparer;
                        // Ordinal comparison uses raw UTF-16 code units, so it is case-sensitive
                        // and culture-free: "B" (66) sorts before "a" (97), so CompareOrdinal("B",
                        // "a") is negative.
                        num = string.CompareOrdinal(eel, obj.eel);
                        // Any nonzero difference is returned unchanged, not clamped to -1 or 1, so
                        // callers must test only the sign.
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        genericComparer = LanguagePrimitives.GenericComparer;
                        num = string.CompareOrdinal(eem, obj.eem);
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        genericComparer = LanguagePrimitives.GenericComparer;
                        FSharpList<string> fSharpList = een;
                        FSharpList<string> obj2 = obj.een;
                        // Lists compare element by element, and a list that is a proper prefix of
                        // the other sorts first: ["x"] against ["x"; "y"] gives a negative result.
                        num = fSharpList.CompareTo((object)obj2, genericComparer);
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        genericComparer = LanguagePrimitives.GenericComparer;
                        fSharpList = eeo;
                        obj2 = obj.eeo;
                        // When eel, eem and een all match, the eeo lists alone decide, and zero
                        // means the two summaries are equal in every field.
                        return fSharpList.CompareTo((object)obj2, genericComparer);
                    }

                    // A non-null summary sorts after a null one.
                    return 1;
                }

                // Reached only when this is null: null sorts before any instance, and two nulls
                // compare equal.
                if (obj != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// The cast throws InvalidCastException for an argument of another type, while a null
            /// argument casts to null and yields 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((TokenFieldSummary)obj);
            }

            /// <summary>
            /// Same field order as the typed overload, except that the caller's comparer is used
            /// for the een and eeo lists; the strings are still compared ordinally whatever
            /// comparer is passed.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                // The cast runs before any null check, so a wrong-typed argument throws here, and
                // a null argument goes on to the null branches below.
                TokenFieldSummary tokenFieldSummary = (TokenFieldSummary)obj;
                if (this != null)
                {
                    if (tokenFieldSummary != null)
                    {
                        int num = 0;
                        num = string.CompareOrdinal(eel, tokenFieldSummary.eel);
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        num = string.CompareOrdinal(eem, tokenFieldSummary.eem);
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        FSharpList<string> fSharpList = een;
                        FSharpList<string> obj2 = tokenFieldSummary.een;
                        num = fSharpList.CompareTo((object)obj2, comp);
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        fSharpList = eeo;
                        obj2 = tokenFieldSummary.eeo;
                        return fSharpList.CompareTo((object)obj2, comp);
                    }

                    return 1;
                }

                if (tokenFieldSummary != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Mixes each field hash into an accumulator with num = C + (fieldHash + (num &lt;&lt;
            /// 6) + (num &gt;&gt; 2)), folding eeo, een, eem and eel in that order, the reverse of
            /// the comparison order. Arithmetic wraps silently on overflow, because the code is not
            /// in a checked context.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    // With num still 0 the shifts add nothing, so after this step num is simply
                    // the constant plus eeo's hash.
                    num = -1640531527 + (eeo.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (een.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    // A null string contributes 0, the same hash an empty list element would not
                    // affect, so a null eem or eel still hashes without throwing; the string's own
                    // GetHashCode is used, matching the ordinal string.Equals in the equality
                    // methods.
                    num = -1640531527 + ((eem == null) ? 0 : eem.GetHashCode()) + ((num << 6) + (num >> 2));
                    num = -1640531527 + ((eel == null) ? 0 : eel.GetHashCode()) + ((num << 6) + (num >> 2));
                    return num;
                }

                return 0;
            }

            /// <summary>
            /// Uses the generic equality comparer, so this hash agrees with the comparer-taking
            /// Equals overload when that overload gets the same comparer.
            /// </summary>
            public override sealed int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Tests fields in declaration order and stops at the first mismatch; strings use
            /// ordinal string.Equals, which treats two nulls as equal, and the lists defer to the
            /// supplied comparer for their elements.
            /// </summary>
            public bool Equals(TokenFieldSummary obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(eel, obj.eel))
                        {
                            if (string.Equals(eem, obj.eem) && een.Equals(obj.een, comp))
                            {
                                return eeo.Equals(obj.eeo, comp);
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                // Only when this is null: equal exactly when the other side is null too.
                return obj == null;
            }

            /// <summary>
            /// The type test makes null and objects of any other type return false without
            /// throwing, unlike CompareTo(object), which throws on a wrong type.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                TokenFieldSummary obj2 = this;
                if (obj is TokenFieldSummary obj3)
                {
                    return obj2.Equals(obj3, comp);
                }

                return false;
            }

            /// <summary>
            /// Same field order as the comparer overload, but the lists are compared with
            /// equivalence-relation generic equality, which keeps the method reflexive for any
            /// element type.
            /// </summary>
            public bool Equals(TokenFieldSummary obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(eel, obj.eel))
                        {
                            if (string.Equals(eem, obj.eem) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(een, obj.een))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(eeo, obj.eeo);
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return obj == null;
            }

            /// <summary>
            /// Non-summary and null arguments return false; everything else goes to the typed
            /// Equals.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                if (obj is TokenFieldSummary obj2)
                {
                    return Equals(obj2);
                }

                return false;
            }
        }

        /// <summary>
        /// Record pairing a work name with a list of product strings; instances are ordered by the
        /// name first and then by the product list.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class DroppedInputSummary : IEquatable<DroppedInputSummary>, IStructuralEquatable, IComparable<DroppedInputSummary>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Backing fields are assigned only in the constructor in this code; the public
            /// properties expose them read-only.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string _workName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<string> _products;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public string WorkName
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _workName;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public FSharpList<string> Products
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _products;
                }
            }

            /// <summary>
            /// Stores both arguments as given, with no checks; callers must pass a non-null product
            /// list, because GetHashCode and Equals(x, comp) call methods on it directly. The
            /// DynamicDependency attribute keeps this type's fields and properties from being
            /// trimmed, since the formatted ToString reads them by reflection.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DroppedInputSummary))]
            public DroppedInputSummary(string workName, FSharpList<string> products)
            {
                _workName = workName;
                _products = products;
            }

            /// <summary>
            /// Uses F#'s "%+A" structured formatting, which prints the record with its field names
            /// and the list contents.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<DroppedInputSummary, string>, Unit, string, string, DroppedInputSummary>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Compares the work name ordinally; only when the names match does the product list
            /// decide, element by element, with a shorter prefix sorting first.
            /// </summary>
            public int CompareTo(DroppedInputSummary obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = 0;
                        IComparer genericComparer = LanguagePrimitives.GenericComparer;
                        num = string.CompareOrdinal(_workName, obj._workName);
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        genericComparer = LanguagePrimitives.GenericComparer;
                        FSharpList<string> fSharpList = _products;
                        FSharpList<string> obj2 = obj._products;
                        // For example, equal names with products ["a"] and ["b"] give a negative
                        // result, decided by the first elements.
                        return fSharpList.CompareTo((object)obj2, genericComparer);
                    }

                    return 1;
                }

                if (obj != null)
                {
                    return -1;
                }

                return 0;
            }

            public int CompareTo(object obj)
            {
                return CompareTo((DroppedInputSummary)obj);
            }

            /// <summary>
            /// Like the typed overload, but the product list uses the caller's comparer; a
            /// wrong-typed argument throws InvalidCastException at the cast.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                DroppedInputSummary droppedInputSummary = (DroppedInputSummary)obj;
                if (this != null)
                {
                    if (droppedInputSummary != null)
                    {
                        int num = 0;
                        num = string.CompareOrdinal(_workName, droppedInputSummary._workName);
                        if (num < 0)
                        {
                            return num;
                        }

                        if (num > 0)
                        {
                            return num;
                        }

                        FSharpList<string> fSharpList = _products;
                        FSharpList<string> obj2 = droppedInputSummary._products;
                        return fSharpList.CompareTo((object)obj2, comp);
                    }

                    return 1;
                }

                if (droppedInputSummary != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Same mixing as the other records: the products hash goes in first, then the work
            /// name (0 when null), so two summaries that are equal by Equals get the same hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    num = -1640531527 + (_products.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + ((_workName == null) ? 0 : _workName.GetHashCode()) + ((num << 6) + (num >> 2));
                    return num;
                }

                return 0;
            }

            public override sealed int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Equal only when the names match ordinally and the product lists are equal under the
            /// supplied comparer; the name test runs first and short-circuits.
            /// </summary>
            public bool Equals(DroppedInputSummary obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(_workName, obj._workName))
                        {
                            return _products.Equals(obj._products, comp);
                        }

                        return false;
                    }

                    return false;
                }

                return obj == null;
            }

            /// <summary>
            /// Returns false, rather than throwing, for null or objects of another type.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                DroppedInputSummary obj2 = this;
                if (obj is DroppedInputSummary obj3)
                {
                    return obj2.Equals(obj3, comp);
                }

                return false;
            }

            /// <summary>
            /// Uses equivalence-relation generic equality for the product list, consistent with the
            /// parameterless GetHashCode.
            /// </summary>
            public bool Equals(DroppedInputSummary obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(_workName, obj._workName))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_products, obj._products);
                        }

                        return false;
                    }

                    return false;
                }

                return obj == null;
            }

            /// <summary>
            /// Forwards to the typed Equals only for DroppedInputSummary arguments.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                if (obj is DroppedInputSummary obj2)
                {
                    return Equals(obj2);
                }

                return false;
            }
        }

        /// <summary>
        /// Per-work record holding four lists: products reaching the work, dropped-input summaries,
        /// token read names and TokenAssignOp writes. It serves as the value type of
        /// WorkProductTopology.ByWork.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class WorkProductInfo : IEquatable<WorkProductInfo>, IStructuralEquatable, IComparable<WorkProductInfo>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// All four lists are set once by the constructor; the hash and equality methods call
            /// methods on each of them, so none may be null.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<string> _reachingProducts;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<DroppedInputSummary> _droppedInputs;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<string> _tokenReads;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<TokenAssignOp> _tokenWrites;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public FSharpList<string> ReachingProducts
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _reachingProducts;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public FSharpList<DroppedInputSummary> DroppedInputs
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _droppedInputs;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public FSharpList<string> TokenReads
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _tokenReads;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public FSharpList<TokenAssignOp> TokenWrites
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _tokenWrites;
                }
            }

            /// <summary>
            /// Keeps the given list references without copying or checking them; F# lists cannot be
            /// changed in place, so sharing them is harmless.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkProductInfo))]
            public WorkProductInfo(FSharpList<string> reachingProducts, FSharpList<DroppedInputSummary> droppedInputs, FSharpList<string> tokenReads, FSharpList<TokenAssignOp> tokenWrites)
            {
                _reachingProducts = reachingProducts;
                _droppedInputs = droppedInputs;
                _tokenReads = tokenReads;
                _tokenWrites = tokenWrites;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<WorkProductInfo, string>, Unit, string, string, WorkProductInfo>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A non-null instance sorts after null; between two instances the field-by-field
            /// ordering is delegated to dnc, which gets both records and a null third argument.
            /// </summary>
            public int CompareTo(WorkProductInfo obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return dnc(this, obj, null);
                    }

                    return 1;
                }

                if (obj != null)
                {
                    return -1;
                }

                return 0;
            }

            public int CompareTo(object obj)
            {
                return CompareTo((WorkProductInfo)obj);
            }

            /// <summary>
            /// Hands the caller's comparer, the raw argument and its cast form to dnd whenever this
            /// is non-null, so the case of a null argument is left to dnd; a wrong-typed argument
            /// still throws at the cast.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                WorkProductInfo workProductInfo = (WorkProductInfo)obj;
                if (this != null)
                {
                    return dnd(comp, this, obj, workProductInfo, null);
                }

                if (workProductInfo != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Folds in token writes, token reads, dropped inputs and reaching products, last field
            /// first; each step adds the constant to the field hash plus num shifted left 6 and
            /// right 2.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    num = -1640531527 + (_tokenWrites.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (_tokenReads.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (_droppedInputs.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (_reachingProducts.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    return num;
                }

                return 0;
            }

            public override sealed int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the lists in declaration order and stops at the first mismatch; the
            /// supplied comparer reaches down into nested DroppedInputSummary and TokenAssignOp
            /// elements.
            /// </summary>
            public bool Equals(WorkProductInfo obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (_reachingProducts.Equals(obj._reachingProducts, comp))
                        {
                            if (_droppedInputs.Equals(obj._droppedInputs, comp))
                            {
                                if (_tokenReads.Equals(obj._tokenReads, comp))
                                {
                                    return _tokenWrites.Equals(obj._tokenWrites, comp);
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
                WorkProductInfo obj2 = this;
                if (obj is WorkProductInfo obj3)
                {
                    return obj2.Equals(obj3, comp);
                }

                return false;
            }

            /// <summary>
            /// Uses equivalence-relation generic equality for each list, matching GetHashCode(),
            /// which uses the generic equality comparer.
            /// </summary>
            public bool Equals(WorkProductInfo obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_reachingProducts, obj._reachingProducts))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_droppedInputs, obj._droppedInputs))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_tokenReads, obj._tokenReads))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_tokenWrites, obj._tokenWrites);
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

            /// <summary>
            /// Null or other types give false; WorkProductInfo arguments use the typed overload.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                if (obj is WorkProductInfo obj2)
                {
                    return Equals(obj2);
                }

                return false;
            }
        }

        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class WorkProductTopology : IEquatable<WorkProductTopology>, IStructuralEquatable, IComparable<WorkProductTopology>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Top-level topology: the product summaries, the token-field summaries, a map from a
            /// string key to a set of field names, a set of declared field names, and per-work
            /// info.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<ProductSummary> _products;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<TokenFieldSummary> _tokenFields;

            /// <summary>
            /// F# maps and sets are immutable and kept sorted by key, so iterating them always
            /// gives the same order for the same contents.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, FSharpSet<string>> _productFieldNames;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpSet<string> _declaredFieldNames;

            /// <summary>
            /// Keyed by a three-part tuple whose middle element is optional; structural tuple
            /// comparison means that keys differing only by None against Some are distinct entries.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<Tuple<string, FSharpOption<string>, string>, WorkProductInfo> _byWork;

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public FSharpList<ProductSummary> Products
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _products;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public FSharpList<TokenFieldSummary> TokenFields
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _tokenFields;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public FSharpMap<string, FSharpSet<string>> ProductFieldNames
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _productFieldNames;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public FSharpSet<string> DeclaredFieldNames
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _declaredFieldNames;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public FSharpMap<Tuple<string, FSharpOption<string>, string>, WorkProductInfo> ByWork
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _byWork;
                }
            }

            /// <summary>
            /// Stores all five collections as given, with no cross-checks between them, for example
            /// that DeclaredFieldNames agrees with ProductFieldNames.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkProductTopology))]
            public WorkProductTopology(FSharpList<ProductSummary> products, FSharpList<TokenFieldSummary> tokenFields, FSharpMap<string, FSharpSet<string>> productFieldNames, FSharpSet<string> declaredFieldNames, FSharpMap<Tuple<string, FSharpOption<string>, string>, WorkProductInfo> byWork)
            {
                _products = products;
                _tokenFields = tokenFields;
                _productFieldNames = productFieldNames;
                _declaredFieldNames = declaredFieldNames;
                _byWork = byWork;
            }

            /// <summary>
            /// "%+A" prints every field, including the nested maps, sets and records, so the output
            /// can be long for large topologies.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<WorkProductTopology, string>, Unit, string, string, WorkProductTopology>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A non-null topology sorts after null and two nulls are equal; comparing two
            /// instances is delegated to dne with a null third argument.
            /// </summary>
            public int CompareTo(WorkProductTopology obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return dne(this, obj, null);
                    }

                    return 1;
                }

                if (obj != null)
                {
                    return -1;
                }

                return 0;
            }

            public int CompareTo(object obj)
            {
                return CompareTo((WorkProductTopology)obj);
            }

            /// <summary>
            /// Unlike the matching WorkProductInfo overload, this one checks the cast argument for
            /// null itself and calls dnf only when both sides are non-null, passing the caller's
            /// comparer along.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                WorkProductTopology workProductTopology = (WorkProductTopology)obj;
                if (this != null)
                {
                    if (workProductTopology != null)
                    {
                        return dnf(comp, this, workProductTopology, null);
                    }

                    return 1;
                }

                if (workProductTopology != null)
                {
                    return -1;
                }

                return 0;
            }
        }
    }
}
