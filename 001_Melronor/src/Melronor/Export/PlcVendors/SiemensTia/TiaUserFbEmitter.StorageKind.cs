/*
 * Defines two value types for TiaUserFbEmitter, both laid out the way FSharp.Core expects for a
 * union and a record. TiaStorageKind is a four-case choice of where a value is stored, and its
 * first two cases carry an _s7Addr string. CompileUnitSpec bundles a title, a comment and
 * FlgNetXml text. Both types provide their own equality, ordering and hashing: the case tag is
 * checked first, then the string fields, which are compared ordinally and case-sensitively.
 * ToString and the debugger display both go through FSharp.Core structured printing, so these
 * types need FSharp.Core at run time.
 */
using System;

namespace Melronor.Export.PlcVendors.SiemensTia;

public static partial class TiaUserFbEmitter
{
    /// <summary>
    /// A closed set of four cases, told apart by _tag. Cases 0 and 1 are the nested subclasses
    /// StorePlcTagIn and StorePlcTagOut, each holding an address. Cases 2 and 3 are shared
    /// singletons with no data. Create values only through NewStorePlcTagIn, NewStorePlcTagOut,
    /// StoreHmiDb and StoreStateDb. The switches below cast tag 0 and tag 1 values to their
    /// subclass, so a base instance built with tag 0 or 1 would throw InvalidCastException when
    /// compared, hashed or tested for equality.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(
        System.Runtime.InteropServices.LayoutKind.Auto,
        CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Microsoft.FSharp.Core.CompilationMapping(
        Microsoft.FSharp.Core.SourceConstructFlags.SumType
        | Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal class TiaStorageKind :
        System.IEquatable<TiaUserFbEmitter.TiaStorageKind>,
        System.Collections.IStructuralEquatable,
        System.IComparable<TiaUserFbEmitter.TiaStorageKind>,
        System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The case number: 0 StorePlcTagIn, 1 StorePlcTagOut, 2 StoreHmiDb, 3 StoreStateDb. It is
        /// fixed at construction, drives every switch in this class, and is the first sort key in
        /// CompareTo.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// The single shared instance for case 2, returned by StoreHmiDb on every call. Every
        /// StoreHmiDb value is therefore the same reference, although Equals still compares by tag
        /// rather than by reference.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly TiaStorageKind _unique_StoreHmiDb = new TiaStorageKind(2);

        /// <summary>
        /// The single shared instance for case 3, returned by StoreStateDb. Like case 2 it carries
        /// no fields, so any two values with tag 3 compare equal and hash to 3.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly TiaStorageKind _unique_StoreStateDb = new TiaStorageKind(3);

        /// <summary>
        /// Stores the case number given. The subclasses call it with 0 and 1, and the static
        /// singletons with 2 and 3. DynamicDependency asks the trimmer to keep the listed field,
        /// nested-type and property members of TiaStorageKind whenever this constructor is kept.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(TiaStorageKind))]
        [System.Diagnostics.DebuggerNonUserCode]
        internal TiaStorageKind(int _tag) {
            this._tag = _tag;
        }

        /// <summary>
        /// Allocates a fresh StorePlcTagIn (tag 0) on each call; a null address is accepted. Two
        /// results are equal when their addresses are ordinally equal strings, or when both
        /// addresses are null.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [System.Diagnostics.DebuggerNonUserCode]
        internal static TiaStorageKind NewStorePlcTagIn(
            string _s7Addr)
         => new TiaStorageKind.StorePlcTagIn(_s7Addr);

        /// <summary>
        /// Tests the stored tag rather than the runtime type, so the answer depends on the tag and
        /// the subclass agreeing.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsStorePlcTagIn {
            [System.Diagnostics.DebuggerNonUserCode]
            get => Tag == 0;
        }

        /// <summary>
        /// Allocates a fresh StorePlcTagOut (tag 1). The same address string wrapped as In and as
        /// Out gives two unequal values, and the In value sorts first because its tag is lower.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        [System.Diagnostics.DebuggerNonUserCode]
        internal static TiaStorageKind NewStorePlcTagOut(
            string _s7Addr)
         => new TiaStorageKind.StorePlcTagOut(_s7Addr);

        /// <summary>
        /// True only for tag 1, which only the StorePlcTagOut constructor sets.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsStorePlcTagOut {
            [System.Diagnostics.DebuggerNonUserCode]
            get => Tag == 1;
        }

        /// <summary>
        /// Returns the shared case-2 instance; no allocation happens here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static TiaStorageKind StoreHmiDb {
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
            [System.Diagnostics.DebuggerNonUserCode]
            get => _unique_StoreHmiDb;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsStoreHmiDb {
            [System.Diagnostics.DebuggerNonUserCode]
            get => Tag == 2;
        }

        /// <summary>
        /// Returns the shared case-3 instance, built once when the class is initialized.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static TiaStorageKind StoreStateDb {
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
            [System.Diagnostics.DebuggerNonUserCode]
            get => _unique_StoreStateDb;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool IsStoreStateDb {
            [System.Diagnostics.DebuggerNonUserCode]
            get => Tag == 3;
        }

        /// <summary>
        /// Read-only view of _tag. The Is properties and all the comparison switches read it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int Tag {
            [System.Diagnostics.DebuggerNonUserCode]
            get => _tag;
        }

        /// <summary>
        /// Called by the DebuggerDisplay attribute. It formats the value with FSharp.Core printf
        /// structured formatting; the ",nq" in the attribute drops the quotes around the returned
        /// string.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay() =>
            Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
                Microsoft.FSharp.Core.FSharpFunc<TiaStorageKind, string>>(
                new Microsoft.FSharp.Core.PrintfFormat<
                    Microsoft.FSharp.Core.FSharpFunc<
                        TiaStorageKind, string>,
                    Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);

        /// <summary>
        /// Prints the case name and, for cases 0 and 1, the address, using FSharp.Core "%+A"
        /// structured formatting. The output is meant for diagnostics, not for parsing.
        /// </summary>
        public override string ToString() =>
            Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
                Microsoft.FSharp.Core.FSharpFunc<TiaStorageKind, string>>(
                new Microsoft.FSharp.Core.PrintfFormat<
                    Microsoft.FSharp.Core.FSharpFunc<
                        TiaStorageKind, string>,
                    Microsoft.FSharp.Core.Unit, string, string, TiaStorageKind>("%+A")).Invoke(this);

        /// <summary>
        /// Orders first by tag, then by address for cases 0 and 1. For example, StoreStateDb
        /// compared with any StorePlcTagIn returns 3 - 0 = 3. Callers should test only the sign,
        /// not the size. A null sorts before any non-null value, and two nulls compare as 0.
        /// </summary>
        public int CompareTo(
            TiaStorageKind obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag,
                        b = obj._tag;
                    if (a == b)
                    {
                        switch (Tag)
                        {
                            case 0:
                                {
                                    // This cast is valid because tags are equal and tag 0 is set
                                    // only by the StorePlcTagIn constructor. The same holds for
                                    // tag 1 in the next case.
                                    TiaStorageKind.StorePlcTagIn c =
                                        (TiaStorageKind.StorePlcTagIn)(TiaStorageKind)
                                        this,
                                            d =
                                                (TiaStorageKind.StorePlcTagIn)(TiaStorageKind)
                                                obj;
                                    System.Collections.IComparer e =
                                        Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                    // Ordinal comparison by UTF-16 code units, independent of
                                    // culture. For example, "A" (65) against "a" (97) gives a
                                    // negative result. A null address sorts before any non-null
                                    // one.
                                    return string.CompareOrdinal(c._s7Addr,
                                                                 d._s7Addr);
                                }
                            case 1:
                                {
                                    TiaStorageKind.StorePlcTagOut f =
                                        (TiaStorageKind.StorePlcTagOut)(TiaStorageKind)
                                        this,
                                            g =
                                                (TiaStorageKind.StorePlcTagOut)(TiaStorageKind)
                                                obj;
                                    System.Collections.IComparer e =
                                        Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                    return string.CompareOrdinal(f._s7Addr,
                                                                 g._s7Addr);
                                }
                            // Tags 2 and 3 have no fields, so equal tags alone make the values
                            // equal in order.
                            default:
                                return 0;
                        }
                    }
                    else
                    {
                        // Tags lie in 0..3, so the difference lies in -3..3 and cannot overflow.
                        // For example, StorePlcTagOut against StoreHmiDb gives 1 - 2 = -1.
                        return a - b;
                    }
                }
                else
                {
                    // The receiver is non-null and the argument is null, so the receiver sorts
                    // after it.
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// The non-generic IComparable entry point. The cast throws InvalidCastException for any
        /// object that is not a TiaStorageKind. A null argument casts to null and reaches the typed
        /// overload, which returns 1.
        /// </summary>
        public int CompareTo(
            object obj) =>
            CompareTo((TiaStorageKind)obj);

        /// <summary>
        /// The IStructuralComparable entry point. It follows the same tag-then-ordinal-address
        /// order as the typed CompareTo, so a structural sort and a plain sort agree.
        /// </summary>
        public int CompareTo(
            object obj,
            System.Collections.IComparer comp)
        {
            // The cast happens before any null check, so a non-TiaStorageKind argument throws here
            // rather than being ordered.
            TiaStorageKind objTyped = (TiaStorageKind)obj;
            if (this != null)
            {
                if ((TiaStorageKind)obj != null)
                {
                    int a = _tag,
                        b = objTyped._tag;
                    if (a == b)
                    {
                        switch (Tag)
                        {
                            case 0:
                                {
                                    TiaStorageKind.StorePlcTagIn c =
                                             (TiaStorageKind.StorePlcTagIn)(TiaStorageKind)
                                             this,
                                                d =
                                                    (TiaStorageKind.StorePlcTagIn)objTyped;
                                    return string.CompareOrdinal(c._s7Addr,
                                                                 d._s7Addr);
                                }
                            case 1:
                                {
                                    TiaStorageKind.StorePlcTagOut e =
                                             (TiaStorageKind.StorePlcTagOut)(TiaStorageKind)
                                             this,
                                                f =
                                                    (TiaStorageKind.StorePlcTagOut)objTyped;
                                    return string.CompareOrdinal(e._s7Addr,
                                                                 f._s7Addr);
                                }
                            default:
                                return 0;
                        }
                    }
                    else
                    {
                        return a - b;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((TiaStorageKind)obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Hashes in step with Equals. Cases 0 and 1 seed the hash with their tag and mix in the
        /// address hash. Cases 2 and 3 return the tag itself. A null address contributes 0. Equal
        /// values always hash alike, because both sides use ordinal string semantics.
        /// </summary>
        public int GetHashCode(
            System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int combinedHash = 0;
                switch (Tag)
                {
                    case 0:
                        {
                            TiaStorageKind.StorePlcTagIn tagIn =
                                 (TiaStorageKind.StorePlcTagIn)(TiaStorageKind)
                                 this;
                            combinedHash = 0;
                            int addrHash = tagIn._s7Addr == null
                                ? 0
                                : tagIn._s7Addr.GetHashCode();
                            // With the seed at 0 both shifts give 0, so the result is simply
                            // -1640531527 + addrHash.
                            combinedHash =
                                -1640531527 + (addrHash + ((combinedHash << 6) + (combinedHash
                >> 2)));
                            return combinedHash;
                        }
                    case 1:
                        {
                            TiaStorageKind.StorePlcTagOut tagOut =
                                 (TiaStorageKind.StorePlcTagOut)(TiaStorageKind)
                                 this;
                            combinedHash = 1;
                            int addrHash = tagOut._s7Addr == null
                                ? 0
                                : tagOut._s7Addr.GetHashCode();
                            // With the seed at 1, (1 << 6) is 64 and (1 >> 2) is 0, so the result
                            // is -1640531527 + addrHash + 64. The same address therefore hashes
                            // differently as In and as Out.
                            combinedHash =
                                -1640531527 + (addrHash + ((combinedHash << 6) + (combinedHash
                >> 2)));
                            return combinedHash;
                        }
                    default:
                        // Returns 2 for StoreHmiDb and 3 for StoreStateDb, matching their tag-only
                        // equality.
                        return _tag;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Delegates to the structural overload. String hashes can differ between processes on .NET
        /// Core, so these hash codes must not be stored or sent elsewhere.
        /// </summary>
        public sealed override int GetHashCode() =>
            GetHashCode(
                Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Equal means the same tag and, for cases 0 and 1, ordinally equal addresses; the string
        /// comparison is case-sensitive. Values with different tags are never equal, even when the
        /// same address is wrapped in each.
        /// </summary>
        internal bool Equals(
            TiaStorageKind obj,
            System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag,
                        b = obj._tag;
                    if (a == b)
                    {
                        switch (Tag)
                        {
                            case 0:
                                {
                                    TiaStorageKind.StorePlcTagIn c =
                                             (TiaStorageKind.StorePlcTagIn)(TiaStorageKind)
                                             this,
                                                d =
                                                    (TiaStorageKind.StorePlcTagIn)(TiaStorageKind)
                                                    obj;
                                    return string.Equals(c._s7Addr, d._s7Addr);
                                }
                            case 1:
                                {
                                    TiaStorageKind.StorePlcTagOut e =
                                             (TiaStorageKind.StorePlcTagOut)(TiaStorageKind)
                                             this,
                                                f =
                                                    (TiaStorageKind.StorePlcTagOut)(TiaStorageKind)
                                                    obj;
                                    return string.Equals(e._s7Addr, f._s7Addr);
                                }
                            default:
                                return true;
                        }
                    }
                    else
                    {
                        // The tags differ, so the cases differ; no field is compared.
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
                // The receiver is null, so the result is true only when the argument is null too.
                return !(obj != null);
            }
        }

        /// <summary>
        /// Returns false for null and for any object that is not a TiaStorageKind. Otherwise it
        /// defers to the typed comparison above.
        /// </summary>
        public bool Equals(
            object obj,
            System.Collections.IEqualityComparer comp)
        {
            TiaStorageKind objTyped = this,
                           objTyped0 = obj as TiaStorageKind;
            return objTyped0 != null && objTyped.Equals(objTyped0, comp);
        }

        /// <summary>
        /// The IEquatable implementation, with the same tag-then-address rule as the internal
        /// overload. Generic collections call this one directly.
        /// </summary>
        public bool Equals(
            TiaStorageKind obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag,
                        b = obj._tag;
                    if (a == b)
                    {
                        switch (Tag)
                        {
                            case 0:
                                {
                                    TiaStorageKind.StorePlcTagIn c =
                                             (TiaStorageKind.StorePlcTagIn)(TiaStorageKind)
                                             this,
                                                d =
                                                    (TiaStorageKind.StorePlcTagIn)(TiaStorageKind)
                                                    obj;
                                    return string.Equals(c._s7Addr, d._s7Addr);
                                }
                            case 1:
                                {
                                    TiaStorageKind.StorePlcTagOut e =
                                             (TiaStorageKind.StorePlcTagOut)(TiaStorageKind)
                                             this,
                                                f =
                                                    (TiaStorageKind.StorePlcTagOut)(TiaStorageKind)
                                                    obj;
                                    return string.Equals(e._s7Addr, f._s7Addr);
                                }
                            default:
                                return true;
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
                return !(obj != null);
            }
        }

        /// <summary>
        /// Type-tests the argument so a foreign object gives false instead of throwing. It pairs
        /// with the sealed GetHashCode, which keeps hashed collections consistent.
        /// </summary>
        public sealed override bool Equals(
            object obj)
        {
            TiaStorageKind objTyped = obj as TiaStorageKind;
            return objTyped != null && this.Equals(objTyped);
        }

        /// <summary>
        /// Case 0: carries one address string. The DebuggerTypeProxy makes the debugger show its
        /// s7Addr property instead of the hidden raw field.
        /// </summary>
        [System.Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerTypeProxy(typeof(TiaStorageKind.StorePlcTagInDebugView))]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class StorePlcTagIn : TiaStorageKind
        {
            /// <summary>
            /// Assigned once in the constructor. CompareTo, Equals and GetHashCode read it
            /// directly.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string _s7Addr;

            /// <summary>
            /// Passes tag 0 to the base class. The switches above rely on this value to cast back
            /// to StorePlcTagIn.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.DynamicDependency(
                System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(TiaStorageKind))]
            [System.Diagnostics.DebuggerNonUserCode]
            internal StorePlcTagIn(string _s7Addr) : base(0) {
                this._s7Addr = _s7Addr;
            }

            /// <summary>
            /// Read-only accessor for the address. CompilationMapping marks it as field 0 of union
            /// case 0.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            internal string s7Addr {
                [System.Diagnostics.DebuggerNonUserCode]
                get => _s7Addr;
            }
        }

        /// <summary>
        /// Case 1: the same shape as case 0 but with tag 1, so it stays distinct in equality and
        /// sorts after case 0.
        /// </summary>
        [System.Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerTypeProxy(typeof(TiaStorageKind.StorePlcTagOutDebugView))]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class StorePlcTagOut : TiaStorageKind
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string _s7Addr;

            /// <summary>
            /// Passes tag 1 to the base class. It must match case 1 in the switches, which cast to
            /// StorePlcTagOut.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.DynamicDependency(
                System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(TiaStorageKind))]
            [System.Diagnostics.DebuggerNonUserCode]
            internal StorePlcTagOut(string _s7Addr) : base(1) {
                this._s7Addr = _s7Addr;
            }

            /// <summary>
            /// Read-only accessor for the address. CompilationMapping marks it as field 0 of union
            /// case 1.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            internal string s7Addr {
                [System.Diagnostics.DebuggerNonUserCode]
                get => _s7Addr;
            }
        }

        /// <summary>
        /// The debugger view object for StorePlcTagIn. It wraps the instance and exposes only its
        /// address.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class StorePlcTagInDebugView
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal TiaStorageKind.StorePlcTagIn _obj;

            [System.Diagnostics.CodeAnalysis.DynamicDependency(
                System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(TiaStorageKind))]
            [System.Diagnostics.DebuggerNonUserCode]
            public StorePlcTagInDebugView(TiaStorageKind.StorePlcTagIn obj) {
                // Keeps a reference to the inspected value; nothing is copied.
                _obj = obj;
            }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public string s7Addr {
                [System.Diagnostics.DebuggerNonUserCode]
                get => _obj._s7Addr;
            }
        }

        /// <summary>
        /// The debugger view object for StorePlcTagOut. It mirrors StorePlcTagInDebugView for tag
        /// 1.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class StorePlcTagOutDebugView
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal TiaStorageKind.StorePlcTagOut _obj;

            [System.Diagnostics.CodeAnalysis.DynamicDependency(
                System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(TiaStorageKind))]
            [System.Diagnostics.DebuggerNonUserCode]
            public StorePlcTagOutDebugView(TiaStorageKind.StorePlcTagOut obj) {
                _obj = obj;
            }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public string s7Addr {
                // Reads straight through to the wrapped value's field, so the debugger always
                // shows its current address.
                [System.Diagnostics.DebuggerNonUserCode]
                get => _obj._s7Addr;
            }
        }
    }

    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(
        Microsoft.FSharp.Core.SourceConstructFlags.RecordType
        | Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class CompileUnitSpec :
        System.IEquatable<TiaUserFbEmitter.CompileUnitSpec>,
        System.Collections.IStructuralEquatable,
        System.IComparable<TiaUserFbEmitter.CompileUnitSpec>,
        System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Stores title in Title2, comment in Header and flgNetXml in Body. No argument is checked,
        /// so any of them may be null; null fields compare and hash as described below.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(TiaUserFbEmitter.CompileUnitSpec))]
        internal CompileUnitSpec(string title, string comment, string flgNetXml) {
            this.Title2 = title;
            this.Header = comment;
            this.Body = flgNetXml;
        }

        /// <summary>
        /// Title, Comment and FlgNetXml are read-only views over the fields Title2, Header and
        /// Body.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        internal string Title { [System.Diagnostics.DebuggerNonUserCode] get => Title2; }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        internal string Comment {
            [System.Diagnostics.DebuggerNonUserCode]
            get => Header;
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        internal string FlgNetXml {
            [System.Diagnostics.DebuggerNonUserCode]
            get => Body;
        }

        /// <summary>
        /// Title2, Header and Body are writable fields. Changing one after the object has been
        /// placed in a hashed collection or a sorted list changes its hash and its order.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Title2;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Header;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Body;

        /// <summary>
        /// Prints all three fields through FSharp.Core "%+A" structured formatting, for
        /// diagnostics.
        /// </summary>
        public override string ToString() =>
            Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
                Microsoft.FSharp.Core.FSharpFunc<TiaUserFbEmitter.CompileUnitSpec,
                                                string>>(
                new Microsoft.FSharp.Core.PrintfFormat<
                    Microsoft.FSharp.Core.FSharpFunc<
                        TiaUserFbEmitter.
                        CompileUnitSpec,
                        string>,
                    Microsoft.FSharp.Core.Unit, string, string,
                    TiaUserFbEmitter.
                    CompileUnitSpec>(
                    "%+A")).Invoke(this);

        /// <summary>
        /// Orders by Title2, then Header, then Body, using ordinal comparison at each step and
        /// stopping at the first difference. For example, titles "A" and "B" give a negative result
        /// without looking at Header. A null field sorts before a non-null one, and a null object
        /// sorts before any instance.
        /// </summary>
        public int CompareTo(
            TiaUserFbEmitter.CompileUnitSpec obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a;

                    System.Collections.IComparer b =
                        Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    a = string.CompareOrdinal(Title2, obj.Title2);
                    if (a < 0)
                    {
                        return a;
                    }
                    else
                    {
                        if (a > 0)
                        {
                            return a;
                        }
                        else
                        {
                            b = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            // Reached only when the titles are ordinally equal; Header breaks the
                            // tie.
                            int c = string.CompareOrdinal(Header, obj.Header);
                            if (c < 0)
                            {
                                return c;
                            }
                            else
                            {
                                if (c > 0)
                                {
                                    return c;
                                }
                                else
                                {
                                    b = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                                    // Reached only when Title2 and Header both match; Body decides
                                    // the final order.
                                    return string.CompareOrdinal(Body, obj.Body);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The receiver is non-null and the argument is null, so the receiver sorts
                    // after it.
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// The non-generic entry point. The cast throws InvalidCastException for any object that is
        /// not a CompileUnitSpec, and null is passed on as null.
        /// </summary>
        public int CompareTo(
            object obj) =>
            CompareTo((TiaUserFbEmitter.CompileUnitSpec)obj);

        /// <summary>
        /// The IStructuralComparable entry point. It orders by the same Title2, Header, Body
        /// sequence as the typed CompareTo.
        /// </summary>
        public int CompareTo(
            object obj,
            System.Collections.IComparer comp)
        {
            // The cast happens before the null checks, so a foreign type throws instead of being
            // ordered.
            TiaUserFbEmitter.CompileUnitSpec objTyped =
                (TiaUserFbEmitter.CompileUnitSpec)obj;
            if (this != null)
            {
                if ((TiaUserFbEmitter.CompileUnitSpec)obj != null)
                {
                    int b = string.CompareOrdinal(Title2, objTyped.Title2);
                    if (b < 0)
                    {
                        return b;
                    }
                    else
                    {
                        if (b > 0)
                        {
                            return b;
                        }
                        else
                        {
                            int c = string.CompareOrdinal(Header, objTyped.Header);
                            if (c < 0)
                            {
                                return c;
                            }
                            else
                            {
                                if (c > 0)
                                {
                                    return c;
                                }
                                else
                                {
                                    return string.CompareOrdinal(Body, objTyped.Body);
                                }
                            }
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
                if ((TiaUserFbEmitter.CompileUnitSpec)obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Folds the three fields in the order Body, Header, Title2, each step computing combined =
        /// -1640531527 + (fieldHash + (combined &lt;&lt; 6) + (combined &gt;&gt; 2)). A null field
        /// contributes 0. Changing the order of the steps changes every hash, but equal objects
        /// still hash alike, because Equals compares the same three fields ordinally.
        /// </summary>
        public int GetHashCode(
            System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int combinedHash = 0;

                int c = -1640531527;
                string fieldValue = Body;
                int d;
                if (fieldValue == null)
                {
                    d = 0;
                }
                else
                {
                    d = fieldValue.GetHashCode();
                }
                // Combined starts at 0, so after this step it is -1640531527 + hash(Body).
                combinedHash = c + (d + ((combinedHash << 6) + (combinedHash >> 2)));
                int e = -1640531527;
                fieldValue = Header;
                int f;
                if (fieldValue == null)
                {
                    f = 0;
                }
                else
                {
                    f = fieldValue.GetHashCode();
                }
                // Mixes the Body result into Header's hash. Two specs that differ only by swapping
                // Body and Header text therefore usually hash differently.
                combinedHash = e + (f + ((combinedHash << 6) + (combinedHash >> 2)));
                int g = -1640531527;
                fieldValue = Title2;
                int i;
                if (fieldValue == null)
                {
                    i = 0;
                }
                else
                {
                    i = fieldValue.GetHashCode();
                }
                // The last fold adds Title2. The value is returned as it is, without further
                // mixing.
                combinedHash = g + (i + ((combinedHash << 6) + (combinedHash >> 2)));
                return combinedHash;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Delegates to the structural overload. As with any string-based hash on .NET Core, the
        /// value can vary from one process to the next.
        /// </summary>
        public sealed override int GetHashCode() =>
            GetHashCode(
                Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Equal when Title2, Header and Body are all ordinally equal, case-sensitive, with null
        /// equal only to null. The checks stop at the first field that differs.
        /// </summary>
        internal bool Equals(
            CompileUnitSpec obj,
            System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(Title2, obj.Title2))
                    {
                        if (string.Equals(Header, obj.Header))
                        {
                            return string.Equals(Body, obj.Body);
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
                // The receiver is null, so the result is true only when the argument is also null.
                return !(obj != null);
            }
        }

        /// <summary>
        /// Returns false for null and for any object that is not a CompileUnitSpec. Otherwise it
        /// applies the three-field ordinal check above.
        /// </summary>
        public bool Equals(
            object obj,
            System.Collections.IEqualityComparer comp)
        {
            TiaUserFbEmitter.CompileUnitSpec self = this;
            TiaUserFbEmitter.CompileUnitSpec objTyped = obj as TiaUserFbEmitter.CompileUnitSpec;
            return objTyped != null && self.Equals(objTyped, comp);
        }
    }
}
