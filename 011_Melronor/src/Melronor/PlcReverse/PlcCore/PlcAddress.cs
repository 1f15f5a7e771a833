/*
 * Models a PLC address as a closed set of five cases, each marked by an integer tag from 0 to 4:
 * NoAddress (0), Auto (1), Manual (2), Skipped (3) and Spare (4). The Auto, Manual and Skipped
 * cases carry one string each; NoAddress and Spare carry nothing and are shared singletons.
 * Equality, hashing and ordering first compare tags and only look at the carried strings when both
 * tags match. Text output is delegated to FSharp.Core's structured printf formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


namespace Melronor.PlcReverse.PlcCore
{
    /// <summary>
    /// The class doubles as its own case discriminator. Case-specific data lives in the nested
    /// Auto, Manual and Skipped subclasses, which the comparison code reaches by casting after it
    /// has checked the tag.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class PlcAddress : IEquatable<PlcAddress>, IComparable<PlcAddress>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Case number fixed at construction. It drives every switch below, so changing a case's
        /// number alters both equality and sort order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// The one shared NoAddress instance. Callers reuse it instead of allocating, but equality
        /// still works by tag, so a second tag-0 object would also compare equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlcAddress _unique_NoAddress = new PlcAddress(0);

        /// <summary>
        /// The one shared Spare instance, tag 4, handled like NoAddress in every comparison.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PlcAddress _unique_Spare = new PlcAddress(4);

        /// <summary>
        /// Backs the DebuggerDisplay attribute, so the debugger shows the same structured text as
        /// ToString, with the precision and flags the format string adds.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlcAddress, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Uses FSharp.Core's "%+A" structured formatter, so output depends on that library's
        /// rendering of the case name and its string.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlcAddress, string>, Unit, string, string, PlcAddress>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by case first, then ordinally by the carried string. For example, Auto("B") vs
        /// Manual("A") gives 1 - 2 = -1 without looking at the strings. Auto("a") vs Auto("b") goes
        /// to string.CompareOrdinal and is negative.
        /// </summary>
        public int CompareTo(PlcAddress obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;
                    // Only with equal tags are the casts below valid, because each tag value is
                    // produced by exactly one subclass constructor or singleton.
                    if (tag == tag2)
                    {
                        switch (Tag)
                        {
                        case 0:
                            return 0;
                        case 1:
                            // string.CompareOrdinal sorts a null item before any non-null one, so
                            // null strings never throw here.
                            return string.CompareOrdinal(((Auto)this).item, ((Auto)obj).item);
                        case 2:
                            return string.CompareOrdinal(((Manual)this).item, ((Manual)obj).item);
                        case 3:
                            return string.CompareOrdinal(((Skipped)this).item, ((Skipped)obj).item);
                        case 4:
                            return 0;
                        }
                    }
                    // Also reached when tags match but fall outside 0–4, where it yields 0. The
                    // tag difference stays small (at most 4 in size), so the subtraction cannot
                    // overflow.
                    return tag - tag2;
                }
                // A non-null instance sorts after null.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Casts and reuses the typed comparison; a null argument takes the null branch of
        /// CompareTo(PlcAddress).
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((PlcAddress)obj);
        }

        /// <summary>
        /// Same ordering as CompareTo(PlcAddress). The comparer argument is never consulted because
        /// the carried strings are always compared ordinally.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            PlcAddress plcAddress = (PlcAddress)obj;
            if (this != null)
            {
                if ((PlcAddress)obj != null)
                {
                    int tag = _tag;
                    int tag2 = plcAddress._tag;
                    if (tag == tag2)
                    {
                        switch (Tag)
                        {
                        case 0:
                            return 0;
                        case 1:
                            return string.CompareOrdinal(((Auto)this).item, ((Auto)plcAddress).item);
                        case 2:
                            return string.CompareOrdinal(((Manual)this).item, ((Manual)plcAddress).item);
                        case 3:
                            return string.CompareOrdinal(((Skipped)this).item, ((Skipped)plcAddress).item);
                        case 4:
                            return 0;
                        }
                    }
                    return tag - tag2;
                }
                return 1;
            }
            if ((PlcAddress)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hashes consistently with Equals: equal tags with equal strings give equal results. The
        /// comparer argument is not used; string hashes come from string.GetHashCode.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            // num is set to the case's tag and mixed as (num << 6) + (num >> 2). For Auto that is
            // 64 + 0 = 64, for Manual 128 + 0 = 128, and for Skipped 192 + 0 = 192. The same
            // string therefore hashes differently under each case.
            int num = 0;
            switch (Tag)
            {
            case 0:
                return _tag;
            case 1:
            {
                var other = (Auto)this;
                num = 1;
                // A null item contributes 0. The additions wrap on overflow in the default
                // unchecked context instead of throwing.
                return -1640531527 + ((other.item == null ? 0 : other.item.GetHashCode()) + ((num << 6) + (num >> 2)));
            }
            case 2:
            {
                var other2 = (Manual)this;
                num = 2;
                return -1640531527 + ((other2.item == null ? 0 : other2.item.GetHashCode()) + ((num << 6) + (num >> 2)));
            }
            case 3:
            {
                var other3 = (Skipped)this;
                num = 3;
                return -1640531527 + ((other3.item == null ? 0 : other3.item.GetHashCode()) + ((num << 6) + (num >> 2)));
            }
            // Cases without data hash to their tag, so NoAddress hashes to 0 and Spare to 4.
            case 4:
                return _tag;
            default:
                return _tag;
            }
        }

        /// <summary>
        /// Sealed so subclasses cannot break the shared hashing rule that Equals and dictionaries
        /// depend on.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Same tag-then-string logic as Equals(PlcAddress). The comparer is accepted for the
        /// structural-equality interface but not used.
        /// </summary>
        public bool Equals(PlcAddress obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;
                    // A tag mismatch settles inequality before any cast, which keeps the casts in
                    // the switch valid.
                    if (tag != tag2)
                    {
                        return false;
                    }
                    switch (Tag)
                    {
                    case 0:
                        return true;
                    case 1:
                        return string.Equals(((Auto)this).item, ((Auto)obj).item);
                    case 2:
                        return string.Equals(((Manual)this).item, ((Manual)obj).item);
                    case 3:
                        return string.Equals(((Skipped)this).item, ((Skipped)obj).item);
                    case 4:
                        return true;
                    default:
                        return true;
                    }
                }
                return false;
            }
            // Two nulls are equal; null and an instance are not.
            if (!(obj != null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any non-PlcAddress argument, including null, is unequal; otherwise it defers to the
        /// typed overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (!(obj is PlcAddress plcAddress))
            {
                return false;
            }
            return Equals(plcAddress, comp);
        }

        /// <summary>
        /// The carried strings are compared with static string.Equals, which is ordinal and
        /// null-safe. So Auto(null) equals Auto(null) but not Auto("").
        /// </summary>
        public bool Equals(PlcAddress obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;
                    if (tag != tag2)
                    {
                        return false;
                    }
                    switch (Tag)
                    {
                    case 0:
                        return true;
                    case 1:
                        return string.Equals(((Auto)this).item, ((Auto)obj).item);
                    case 2:
                        return string.Equals(((Manual)this).item, ((Manual)obj).item);
                    case 3:
                        return string.Equals(((Skipped)this).item, ((Skipped)obj).item);
                    case 4:
                        return true;
                    default:
                        return true;
                    }
                }
                return false;
            }
            if (!(obj != null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sealed together with GetHashCode so the two cannot drift apart in a subclass.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (!(obj is PlcAddress obj2))
            {
                return false;
            }
            return Equals(obj2);
        }

        /// <summary>
        /// The Auto case, tag 1. Its string is held in a hidden field and exposed read-only through
        /// Item, so it cannot change after construction.
        /// </summary>
        [DebuggerTypeProxy(typeof(AutoDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [Serializable]
        [SpecialName]
        public class Auto : PlcAddress
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item;

            /// <summary>
            /// DynamicDependency keeps PlcAddress's fields and properties from being removed by
            /// trimming, since they are reached through formatting and reflection.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcAddress))]
            [DebuggerNonUserCode]
            internal Auto(string item)
                : base(1)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        /// <summary>
        /// The Manual case, tag 2, built the same way as Auto with its own read-only Item.
        /// </summary>
        [DebuggerTypeProxy(typeof(ManualDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [Serializable]
        [SpecialName]
        public class Manual : PlcAddress
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcAddress))]
            [DebuggerNonUserCode]
            internal Manual(string item)
                : base(2)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        /// <summary>
        /// The Skipped case, tag 3, built the same way as Auto with its own read-only Item.
        /// </summary>
        [DebuggerTypeProxy(typeof(SkippedDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [Serializable]
        [SpecialName]
        public class Skipped : PlcAddress
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcAddress))]
            [DebuggerNonUserCode]
            internal Skipped(string item)
                : base(3)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        /// <summary>
        /// Debugger view for Auto. The item field is hidden with DebuggerBrowsable, so this proxy
        /// shows it again as Item.
        /// </summary>
        [SpecialName]
        internal class AutoDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Auto _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcAddress))]
            [DebuggerNonUserCode]
            public AutoDebugProxy(Auto obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }

        /// <summary>
        /// Debugger view for Manual, showing the hidden item as Item.
        /// </summary>
        [SpecialName]
        internal class ManualDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Manual _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcAddress))]
            [DebuggerNonUserCode]
            public ManualDebugProxy(Manual obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }

        /// <summary>
        /// Debugger view for Skipped, showing the hidden item as Item.
        /// </summary>
        [SpecialName]
        internal class SkippedDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Skipped _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcAddress))]
            [DebuggerNonUserCode]
            public SkippedDebugProxy(Skipped obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }

        /// <summary>
        /// Internal, so outside this assembly instances come only from the static factories and the
        /// two singletons. That keeps every tag paired with the subclass the casts expect.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcAddress))]
        [DebuggerNonUserCode]
        internal PlcAddress(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Returns the shared instance rather than a new one.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PlcAddress NoAddress
        {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            get
            {
                return _unique_NoAddress;
            }
        }

        /// <summary>
        /// Checks the tag, not the reference, so it holds for any tag-0 instance.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsNoAddress
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 0;
            }
        }

        /// <summary>
        /// Allocates a new Auto on each call; null strings are accepted and stored as given.
        /// </summary>
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static PlcAddress NewAuto(string item)
        {
            return new Auto(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAuto
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }

        /// <summary>
        /// Allocates a new Manual on each call, with the same null handling as NewAuto.
        /// </summary>
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static PlcAddress NewManual(string item)
        {
            return new Manual(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsManual
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 2;
            }
        }

        /// <summary>
        /// Allocates a new Skipped on each call, with the same null handling as NewAuto.
        /// </summary>
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        public static PlcAddress NewSkipped(string item)
        {
            return new Skipped(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSkipped
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 3;
            }
        }

        /// <summary>
        /// Returns the shared tag-4 instance.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PlcAddress Spare
        {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            get
            {
                return _unique_Spare;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSpare
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 4;
            }
        }

        /// <summary>
        /// Public read of the case number, 0 to 4 for the cases built here. Callers can switch on
        /// it in the same order the comparisons use.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }
    }
}
