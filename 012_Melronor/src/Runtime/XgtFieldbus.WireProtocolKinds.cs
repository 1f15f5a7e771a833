/*
 * Defines small closed sets of choices for the fieldbus runtime: a PLC series, a wire protocol and
 * a transport kind, each with two cases told apart by an integer tag of 0 or 1, plus a scalar
 * value whose cases carry a bool, an int or a float. For the tagged types, static properties hand
 * out instances kept in static readonly fields. Equality, hashing and ordering all reduce to that
 * tag, so tag 0 sorts before tag 1. Text output goes through F# Core printf formatting.
 * XgtScalarValue tells its cases apart by runtime subtype rather than by a tag.
 */
namespace Melronor.Runtime;

using System;
using Microsoft.FSharp.Core;
#nullable disable
public static partial class XgtFieldbus
{
    public sealed partial class XgtPlcSeries
    : global::System.IEquatable<global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries>
    , global::System.Collections.IStructuralEquatable
    , global::System.IComparable<global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries>
    , global::System.IComparable
    , global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// True only for tag 0. Together with IsXgkSeries, which tests tag 1, it covers every
        /// instance tagged 0 or 1; an instance with any other tag would answer false to both.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool IsXgiSeries
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return Tag == 0;
            }
        }
        /// <summary>
        /// Returns the single instance cached in _unique_XgkSeries, so repeated reads give the same
        /// reference. Equality in this class is still decided by the tag, so a different instance
        /// with tag 1 also counts as equal to it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries XgkSeries
        {
            // Case index 1 in this attribute matches the tag that IsXgkSeries tests for; F#
            // reflection reads the attribute to map the property to its union case.
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return XgtPlcSeries._unique_XgkSeries;
            }
        }
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool IsXgkSeries
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }
        /// <summary>
        /// Exposes _tag, the same number that CompareTo, Equals and GetHashCode read directly. It
        /// lets callers switch on 0 or 1 instead of testing the Is properties one by one.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }
        /// <summary>
        /// Builds the debugger text with the '%+0.8A' format, a different format string from the
        /// '%+A' used by ToString, so debugger text and ToString output need not match.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // A fresh PrintfFormat object is built on every call; nothing is cached between calls.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries, string>>(
            new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries, string>
            , Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Returns F# structured text for this case through PrintFormatToString with '%+A',
        /// allocating a new format object each time it runs.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries, string>>(
            new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries, string>
            , Unit, string, string, global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries>("%+A")).Invoke(
            this);
        }
        /// <summary>
        /// Orders by tag, so the tag-0 case comes before XgkSeries (tag 1). A tag-0 instance
        /// compared with XgkSeries gives -1, the reverse gives 1, and a case compared with itself
        /// gives 0.
        /// </summary>
        public int CompareTo(global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries obj)
        {
            if (this != null)
            {
                // A null argument ranks below any instance, so a non-null receiver compared with
                // null yields 1.
                if (obj != null)
                {
                    int a = _tag;
                    int b = obj._tag;
                    // Only -1, 0 or 1 are returned, never the difference of the tags, so callers
                    // can rely on the exact value as well as its sign.
                    if (a == b)
                    {
                        return 0;
                    }
                    else
                    {
                        return a < b ? -1 : 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // With both sides null the values count as equal (0). With only the receiver null,
                // the receiver sorts first (-1), mirroring the null-argument rule above.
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
        /// Non-generic entry point used by untyped sorting. The cast throws InvalidCastException
        /// when obj is some other type, while a null obj passes the cast and yields 1 through the
        /// typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries)obj);
        }
        /// <summary>
        /// Structural comparison overload. The supplied comparer is never consulted and only the
        /// tags are compared, so the result always matches CompareTo(XgtPlcSeries).
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // Same cast rule as the non-generic overload: a wrong type throws here, and null gets
            // through to the null branches below.
            var objTyped = (global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries)obj;
            if (this != null)
            {
                if (objTyped != null)
                {
                    int a = _tag;
                    int b = objTyped._tag;
                    if (a == b)
                    {
                        return 0;
                    }
                    else
                    {
                        return a < b ? -1 : 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (objTyped != null)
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
        /// The hash is the tag itself, 0 or 1, and comp is ignored. Equal tags give equal hashes,
        /// which keeps hashing consistent with the Equals overloads.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return _tag;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Passes F#'s GenericEqualityComparer to the overload above, which ignores it, so the hash
        /// is still just the tag.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Equal exactly when the tags match. A null argument gives false for a non-null receiver,
        /// and comp plays no part in the result.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag;
                    int b = obj._tag;
                    return a == b;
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
        /// Uses 'as', so an object of another type or null becomes null and the result is false
        /// without an exception, unlike the casting CompareTo overloads.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            var objTyped = obj as global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries;
            return objTyped != null && this.Equals(objTyped, comp);
        }
        /// <summary>
        /// Typed equality behind IEquatable&lt;XgtPlcSeries&gt;, using the same tag rule as the
        /// comparer overload. XgkSeries.Equals(XgkSeries) is true, and a tag-0 instance checked
        /// against XgkSeries is false.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag;
                    int b = obj._tag;
                    return a == b;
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
        /// Overrides object.Equals with the same tag rule and pairs with the tag-based GetHashCode
        /// override. A non-matching type or null yields false before the typed overload runs.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var objTyped = obj as global::Melronor.Runtime.XgtFieldbus.XgtPlcSeries;
            if (objTyped != null)
            {
                return this.Equals(objTyped);
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Chooses between two wire protocols: XgtDedicated has tag 0 and XgtEfmtbBinary has tag 1. The
    /// DebuggerDisplay attribute shows __DebugDisplay() without quotes (nq), and Serializable lets
    /// the readonly tag be written out with the object.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto
    , CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class XgtWireProtocol
    : global::System.IEquatable<global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol>
    , global::System.Collections.IStructuralEquatable
    , global::System.IComparable<global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol>
    , global::System.IComparable
    , global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Case number set once by the constructor and never changed afterwards; every comparison,
        /// hash and Is check below reads it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        /// <summary>
        /// Shared tag-0 instance, created when the type is initialized and returned by
        /// XgtDedicated.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static XgtFieldbus.XgtWireProtocol _unique_XgtDedicated =
        new XgtFieldbus.XgtWireProtocol(0)
        ;
        /// <summary>
        /// Shared tag-1 instance, returned by XgtEfmtbBinary.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static XgtFieldbus.XgtWireProtocol _unique_XgtEfmtbBinary =
        new XgtFieldbus.XgtWireProtocol(1)
        ;
        /// <summary>
        /// Returns the cached instance rather than allocating, so every read gives the same object.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol XgtDedicated
        {
            // Union case index 0, matching the tag of _unique_XgtDedicated and the test in
            // IsXgtDedicated.
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return XgtFieldbus.XgtWireProtocol._unique_XgtDedicated;
            }
        }
        /// <summary>
        /// Tests the tag rather than the reference, so it is also true for any other instance built
        /// with tag 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool IsXgtDedicated
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return Tag == 0;
            }
        }
        /// <summary>
        /// Second case. Ordering places it after XgtDedicated because its tag is higher.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol XgtEfmtbBinary
        {
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return XgtFieldbus.XgtWireProtocol._unique_XgtEfmtbBinary;
            }
        }
        /// <summary>
        /// True for tag 1 only. With IsXgtDedicated it splits instances tagged 0 or 1, and any
        /// other tag makes both properties false.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool IsXgtEfmtbBinary
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }
        /// <summary>
        /// Public view of _tag, so callers can switch on 0 or 1 instead of calling the Is
        /// properties.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }
        /// <summary>
        /// Target of the DebuggerDisplay attribute on the class; formats this value with '%+0.8A'
        /// through F# printf.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol, string>>(
            new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol, string>
            , Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Asks the IL trimmer to keep this type's fields, properties and nested types whenever the
        /// constructor is kept. This lets reflection over the type, such as the F# '%A' formatting
        /// used by ToString, still find its members.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal XgtWireProtocol(int _tag)
        {
            // Stores the tag with no range check, so any int is accepted. A tag other than 0 or 1
            // would make both Is properties false, while ordering and hashing would still use that
            // number.
            this._tag = _tag;
        }
        /// <summary>
        /// Produces structured text via F# '%+A', creating a new format object on each call.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol, string>>(
            new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol, string>
            , Unit, string, string, global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol>("%+A")).Invoke(
            this);
        }
        /// <summary>
        /// Orders by tag: XgtDedicated (0) against XgtEfmtbBinary (1) gives -1, the reverse gives
        /// 1, and equal tags give 0. A null argument gives 1.
        /// </summary>
        public int CompareTo(global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag;
                    int b = obj._tag;
                    if (a == b)
                    {
                        return 0;
                    }
                    else
                    {
                        return a < b ? -1 : 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // Receiver-null branch: null against an instance gives -1 and null against null
                // gives 0, the mirror of the null-argument rule.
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
        /// Untyped comparison. The cast throws InvalidCastException for another type, while null
        /// passes through and ranks below this instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol)obj);
        }
        /// <summary>
        /// IStructuralComparable entry point. The comparer is never used, so the outcome equals the
        /// typed CompareTo.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // Direct cast, not 'as', so an argument of a foreign type throws here instead of being
            // compared.
            var objTyped = (global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol)obj;
            if (this != null)
            {
                if (objTyped != null)
                {
                    int a = _tag;
                    int b = objTyped._tag;
                    if (a == b)
                    {
                        return 0;
                    }
                    else
                    {
                        return a < b ? -1 : 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (objTyped != null)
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
        /// The hash equals the tag, 0 for XgtDedicated and 1 for XgtEfmtbBinary; comp is not used.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return _tag;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Forwards GenericEqualityComparer to the overload above, which ignores it, so
        /// GetHashCode() also returns the tag.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Equality by tag alone. The comparer is ignored, and a null argument gives false.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag;
                    int b = obj._tag;
                    return a == b;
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
        /// The 'as' conversion turns null or another type into null, so the result is false rather
        /// than an exception.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            var objTyped = obj as global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol;
            return objTyped != null && this.Equals(objTyped, comp);
        }
        /// <summary>
        /// IEquatable path, decided by tag alone: XgtEfmtbBinary.Equals(XgtEfmtbBinary) is true and
        /// XgtEfmtbBinary.Equals(XgtDedicated) is false.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag;
                    int b = obj._tag;
                    return a == b;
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
        /// Overrides object.Equals with the same tag rule. Together with the tag hash, it lets
        /// equal-tag instances match as dictionary keys.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var objTyped = obj as global::Melronor.Runtime.XgtFieldbus.XgtWireProtocol;
            if (objTyped != null)
            {
                return this.Equals(objTyped);
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Chooses the transport: XgtTcp has tag 0 and XgtUdp has tag 1, so XgtTcp sorts first.
    /// Equality, hashing and ordering follow the same tag rules as XgtWireProtocol.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto
    , CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed class XgtTransportKind
    : global::System.IEquatable<global::Melronor.Runtime.XgtFieldbus.XgtTransportKind>
    , global::System.Collections.IStructuralEquatable
    , global::System.IComparable<global::Melronor.Runtime.XgtFieldbus.XgtTransportKind>
    , global::System.IComparable
    , global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Case number fixed at construction; every member below compares or returns it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        /// <summary>
        /// Tag-0 instance created once with the type and returned by XgtTcp.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static XgtFieldbus.XgtTransportKind _unique_XgtTcp =
        new XgtFieldbus.XgtTransportKind(0)
        ;
        /// <summary>
        /// Tag-1 instance created once with the type and returned by XgtUdp.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly static XgtFieldbus.XgtTransportKind _unique_XgtUdp =
        new XgtFieldbus.XgtTransportKind(1)
        ;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Runtime.XgtFieldbus.XgtTransportKind XgtTcp
        {
            // Case index 0, the same number stored in _unique_XgtTcp and tested by IsXgtTcp.
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return XgtFieldbus.XgtTransportKind._unique_XgtTcp;
            }
        }
        /// <summary>
        /// Compares Tag rather than references, so it holds for any tag-0 instance.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool IsXgtTcp
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return Tag == 0;
            }
        }
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Runtime.XgtFieldbus.XgtTransportKind XgtUdp
        {
            // Case index 1, matching the tag of _unique_XgtUdp.
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return XgtFieldbus.XgtTransportKind._unique_XgtUdp;
            }
        }
        /// <summary>
        /// True only for tag 1; any other tag, including out-of-range ones, gives false.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool IsXgtUdp
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }
        /// <summary>
        /// Exposes _tag for callers that switch on the case number.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }
        /// <summary>
        /// Debugger text via '%+0.8A', as named by the class's DebuggerDisplay attribute.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtTransportKind, string>>(
            new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtTransportKind, string>
            , Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Keeps fields, properties and nested types through trimming whenever this constructor is
        /// kept, so reflection-based formatting still sees them.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(global::Melronor.Runtime.XgtFieldbus.XgtTransportKind))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal XgtTransportKind(int _tag)
        {
            // No check on the value: only 0 and 1 match one of the case properties.
            this._tag = _tag;
        }
        /// <summary>
        /// Returns '%+A' structured text, building a new format object on each call.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtTransportKind, string>>(
            new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<global::Melronor.Runtime.XgtFieldbus.XgtTransportKind, string>
            , Unit, string, string, global::Melronor.Runtime.XgtFieldbus.XgtTransportKind>("%+A")).Invoke(
            this);
        }
        /// <summary>
        /// XgtTcp (0) sorts before XgtUdp (1), so XgtUdp.CompareTo(XgtTcp) is 1. A null argument
        /// gives 1, and null on both sides gives 0.
        /// </summary>
        public int CompareTo(global::Melronor.Runtime.XgtFieldbus.XgtTransportKind obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag;
                    int b = obj._tag;
                    if (a == b)
                    {
                        return 0;
                    }
                    else
                    {
                        return a < b ? -1 : 1;
                    }
                }
                else
                {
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
        /// Throws InvalidCastException if obj is not an XgtTransportKind; null is allowed and gives
        /// 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((global::Melronor.Runtime.XgtFieldbus.XgtTransportKind)obj);
        }
        /// <summary>
        /// The comparer argument is unused; only the tags decide the result.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            var objTyped = (global::Melronor.Runtime.XgtFieldbus.XgtTransportKind)obj;
            if (this != null)
            {
                if (objTyped != null)
                {
                    int a = _tag;
                    int b = objTyped._tag;
                    if (a == b)
                    {
                        return 0;
                    }
                    else
                    {
                        return a < b ? -1 : 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (objTyped != null)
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
        /// The hash is 0 for XgtTcp and 1 for XgtUdp; comp is unused.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return _tag;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Delegates to the comparer overload with GenericEqualityComparer, so the result is still
        /// the tag.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// True when the tags match; a null argument gives false.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.XgtFieldbus.XgtTransportKind obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag;
                    int b = obj._tag;
                    return a == b;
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
        /// The 'as' conversion makes a different type or null yield false, with no exception.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            var objTyped = obj as global::Melronor.Runtime.XgtFieldbus.XgtTransportKind;
            return objTyped != null && this.Equals(objTyped, comp);
        }
        /// <summary>
        /// Typed equality by tag, so XgtTcp.Equals(XgtUdp) is false and XgtUdp.Equals(XgtUdp) is
        /// true.
        /// </summary>
        public bool Equals(global::Melronor.Runtime.XgtFieldbus.XgtTransportKind obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a = _tag;
                    int b = obj._tag;
                    return a == b;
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
        /// Object.Equals override, consistent with the tag-based hash.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var objTyped = obj as global::Melronor.Runtime.XgtFieldbus.XgtTransportKind;
            if (objTyped != null)
            {
                return this.Equals(objTyped);
            }
            else
            {
                return false;
            }
        }
    }
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto
    , CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public abstract partial class XgtScalarValue
    : global::System.IEquatable<global::Melronor.Runtime.XgtFieldbus.XgtScalarValue>
    , global::System.Collections.IStructuralEquatable
    , global::System.IComparable<global::Melronor.Runtime.XgtFieldbus.XgtScalarValue>
    , global::System.IComparable
    , global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Tests the runtime type against the nested XgtBoolVal class. Unlike the tag-based types
        /// above, the case here is decided by subtype.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool IsXgtBoolVal
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is XgtFieldbus.XgtScalarValue.XgtBoolVal;
            }
        }
        /// <summary>
        /// Union case index 0. Each call wraps the bool in a new XgtBoolVal object, with no cached
        /// instances, so two calls with true give distinct objects.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Runtime.XgtFieldbus.XgtScalarValue NewXgtBoolVal(bool item)
        {
            return new XgtFieldbus.XgtScalarValue.XgtBoolVal(item);
        }
        /// <summary>
        /// True when this value is an XgtIntVal, the int-carrying case.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool IsXgtIntVal
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is XgtFieldbus.XgtScalarValue.XgtIntVal;
            }
        }
        /// <summary>
        /// Case index 1; each call allocates a new XgtIntVal holding the given int.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Runtime.XgtFieldbus.XgtScalarValue NewXgtIntVal(int item)
        {
            return new XgtFieldbus.XgtScalarValue.XgtIntVal(item);
        }
        /// <summary>
        /// True when this value is an XgtRealVal, the float-carrying case.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool IsXgtRealVal
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is XgtFieldbus.XgtScalarValue.XgtRealVal;
            }
        }
        /// <summary>
        /// Case index 2. It takes a 32-bit float, so a double must be narrowed by the caller before
        /// it can be wrapped.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static global::Melronor.Runtime.XgtFieldbus.XgtScalarValue NewXgtRealVal(float item)
        {
            return new XgtFieldbus.XgtScalarValue.XgtRealVal(item);
        }
        /// <summary>
        /// Keeps this type's fields, properties and nested case classes through trimming. The
        /// constructor is internal and empty and the class is abstract, so values are built through
        /// the New factories as nested case classes.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(global::Melronor.Runtime.XgtFieldbus.XgtScalarValue))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal XgtScalarValue()
        {
        }
    }
}
