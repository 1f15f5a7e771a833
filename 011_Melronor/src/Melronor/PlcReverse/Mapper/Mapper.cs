/*
 * Defines two immutable F#-style types with structural equality, ordering and hashing: a
 * seven-case union of match strategies that carries no data, and a six-field record describing one
 * coil write site. Each MatchStrategy case is a single instance built once in a static field, so
 * equality, hashing and ordering all reduce to its integer tag. CoilWriteSite orders by Kind first
 * and passes ties to RungLogicStatics. It checks equality field by field in declaration order, and
 * it hashes by folding the fields in reverse order through a shift-and-add mixing step.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Melronor.PlcReverse;
using Melronor.PlcReverse.Mapper;
using Patterns;
namespace Melronor.PlcReverse.Mapper
{
    /// <summary>
    /// A union whose cases carry no data: the seven cases differ only in _tag, from 0 to 6, and
    /// declaration order is tag order, which is the order CompareTo sorts by.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [RequireQualifiedAccess]
    public sealed class MatchStrategy : IEquatable<MatchStrategy>, IStructuralEquatable, IComparable<MatchStrategy>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The case index from 0 to 6; Is*, Tag, Equals, GetHashCode and CompareTo all read only
        /// this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// One shared instance per case; the public static properties return these fields, so every
        /// use of a given case refers to the same object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly MatchStrategy _unique_MappingSet = new MatchStrategy(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly MatchStrategy _unique_Symmetry = new MatchStrategy(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly MatchStrategy _unique_Explicit = new MatchStrategy(2);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly MatchStrategy _unique_LogicNc = new MatchStrategy(3);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly MatchStrategy _unique_ArrowTrace = new MatchStrategy(4);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly MatchStrategy _unique_Similarity = new MatchStrategy(5);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly MatchStrategy _unique_NoMatch = new MatchStrategy(6);

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MatchStrategy))]
        [DebuggerNonUserCode]
        internal MatchStrategy(int _tag)
        {
            this._tag = _tag;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static MatchStrategy MappingSet => _unique_MappingSet;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsMappingSet
        {
            [DebuggerNonUserCode]
            get
            {
                // Each Is* property tests Tag against its case index, here 0 for MappingSet.
                return Tag == 0;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static MatchStrategy Symmetry => _unique_Symmetry;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsSymmetry
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static MatchStrategy Explicit => _unique_Explicit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsExplicit
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 2;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        public static MatchStrategy LogicNc => _unique_LogicNc;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsLogicNc
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 3;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        public static MatchStrategy ArrowTrace => _unique_ArrowTrace;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsArrowTrace
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 4;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        public static MatchStrategy Similarity => _unique_Similarity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsSimilarity
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 5;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        public static MatchStrategy NoMatch => _unique_NoMatch;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsNoMatch
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 6;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // The debugger shows the value through F#'s %+0.8A structured formatting, which prints
            // the case name.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MatchStrategy, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Formats with %A, so the text is the F# case name rather than the tag number.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MatchStrategy, string>, Unit, string, string, MatchStrategy>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Null sorts before any case; for two cases the result is the tag difference, so Symmetry
        /// (1) against Similarity (5) gives 1 - 5 = -4 and Symmetry sorts first.
        /// </summary>
        public int CompareTo(MatchStrategy obj)
        {
            if (this is null)
            {
                if (obj is null)
                {
                    return 0;
                }
                return -1;
            }
            if (obj is null)
            {
                return 1;
            }
            int tag = _tag;
            int tag2 = obj._tag;
            // Equal tags short-circuit to 0; otherwise the subtraction cannot overflow because
            // both tags lie between 0 and 6, and the result is between -6 and 6.
            if (tag == tag2)
            {
                return 0;
            }
            return tag - tag2;
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is some other type, while a null obj
            // passes the cast and compares as greater than null, giving 1.
            return CompareTo((MatchStrategy)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The comparer argument is never consulted, because the tags are compared directly
            // with the same rules as the typed CompareTo.
            MatchStrategy matchStrategy = (MatchStrategy)obj;
            if (this is null)
            {
                if (matchStrategy is null)
                {
                    return 0;
                }
                return -1;
            }
            if (matchStrategy is null)
            {
                return 1;
            }
            int tag = _tag;
            int tag2 = matchStrategy._tag;
            if (tag == tag2)
            {
                return 0;
            }
            return tag - tag2;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is null)
            {
                return 0;
            }
            // The hash is the tag itself, so equal cases always hash equal, matching Equals; the
            // comparer argument plays no part.
            return _tag;
        }

        public sealed override int GetHashCode()
        {
            // The default hash routes through F#'s generic equality comparer, which still yields
            // just the tag.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(MatchStrategy obj, IEqualityComparer comp)
        {
            if (this is null)
            {
                if (obj is null)
                {
                    return true;
                }
                return false;
            }
            if (obj is null)
            {
                return false;
            }
            int tag = _tag;
            int tag2 = obj._tag;
            // Two cases are equal exactly when their tags match; since cases are singletons, this
            // agrees with reference equality for values from the static properties.
            return tag == tag2;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Null and objects of other types are never equal to a case.
            if (obj is MatchStrategy obj2)
            {
                return Equals(obj2, comp);
            }
            return false;
        }

        public bool Equals(MatchStrategy obj)
        {
            if (this is null)
            {
                if (obj is null)
                {
                    return true;
                }
                return false;
            }
            if (obj is null)
            {
                return false;
            }
            int tag = _tag;
            int tag2 = obj._tag;
            return tag == tag2;
        }

        public sealed override bool Equals(object obj)
        {
            if (obj is MatchStrategy obj2)
            {
                return Equals(obj2);
            }
            return false;
        }
    }

    /// <summary>
    /// A record with six fields. Kind is compared and hashed as a plain integer, the four string
    /// arrays by their elements through F# generic equality, and SelfHold as a bool.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class CoilWriteSite : IEquatable<CoilWriteSite>, IStructuralEquatable, IComparable<CoilWriteSite>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields hold exactly what the constructor received; they are only set there,
        /// but the arrays are shared with the caller, so changing an element from outside changes
        /// this record's equality and hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int KindValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] AllVarNames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] NcVarNames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] SpineNcNames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] EdgeVarNames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool SelfHoldFlag;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int Kind => KindValue;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string[] AllVars => AllVarNames;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string[] NcVars => NcVarNames;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string[] SpineNc => SpineNcNames;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string[] EdgeVars => EdgeVarNames;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public bool SelfHold => SelfHoldFlag;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CoilWriteSite))]
        public CoilWriteSite(int kind, string[] allVars, string[] ncVars, string[] spineNc, string[] edgeVars, bool selfHold)
        {
            this.KindValue = kind;
            this.AllVarNames = allVars;
            this.NcVarNames = ncVars;
            this.SpineNcNames = spineNc;
            this.EdgeVarNames = edgeVars;
            this.SelfHoldFlag = selfHold;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CoilWriteSite, string>, Unit, string, string, CoilWriteSite>("%+A")).Invoke(this);
        }

        public int CompareTo(CoilWriteSite obj)
        {
            if (this is null)
            {
                if (obj is null)
                {
                    return 0;
                }
                return -1;
            }
            if (obj is null)
            {
                return 1;
            }
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int num = KindValue;
            int num2 = obj.KindValue;
            // Builds the sign of the Kind difference without subtracting, so very large or very
            // negative Kinds cannot overflow. For example, Kind 2 against 7 gives 0 - 1 = -1, and
            // 7 against 2 gives 1 - 0 = 1.
            int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // Only when Kinds are equal is the order left to
            // RungLogicStatics.CompareCoilWriteSites, which receives both sites.
            return RungLogicStatics.CompareCoilWriteSites(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((CoilWriteSite)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The same cast rule as the typed path applies: a wrong type throws, and null sorts
            // first.
            CoilWriteSite coilWriteSite = (CoilWriteSite)obj;
            if (this is null)
            {
                if (coilWriteSite is null)
                {
                    return 0;
                }
                return -1;
            }
            if (coilWriteSite is null)
            {
                return 1;
            }
            int num = KindValue;
            int num2 = coilWriteSite.KindValue;
            int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            // On a Kind tie the caller's comparer is forwarded, so nested comparisons follow that
            // comparer rather than the default one.
            return RungLogicStatics.CompareCoilWriteSitesWithComparer(comp, this, coilWriteSite, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is null)
            {
                return 0;
            }
            int num = 0;
            // The hash starts at 0 and folds SelfHold, EdgeVars, SpineNc, NcVars, AllVars and then
            // Kind, each step computing constant + fieldHash + (num << 6) + (num >> 2) with
            // wrapping int arithmetic. For example, SelfHold true gives -1640531527 + 1 + 0 + 0 =
            // -1640531526 after the first step.
            num = -1640531527 + (SelfHoldFlag ? 1 : 0) + (num << 6) + (num >> 2);
            // Each array is hashed through the supplied comparer by its elements, so two separate
            // arrays with the same strings give the same hash, keeping the hash consistent with
            // the element-wise Equals.
            num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, EdgeVarNames) + (num << 6) + (num >> 2);
            num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, SpineNcNames) + (num << 6) + (num >> 2);
            num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, NcVarNames) + (num << 6) + (num >> 2);
            num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, AllVarNames) + (num << 6) + (num >> 2);
            // Kind is added last without its own hashing call, so two sites that differ only by
            // Kind by 1 get hashes that also differ by 1.
            return -1640531527 + KindValue + (num << 6) + (num >> 2);
        }

        public sealed override int GetHashCode()
        {
            // The parameterless hash uses F#'s generic equality comparer, which makes it agree
            // with the parameterless Equals.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(CoilWriteSite obj, IEqualityComparer comp)
        {
            if (this is null)
            {
                if (obj is null)
                {
                    return true;
                }
                return false;
            }
            if (obj is null)
            {
                return false;
            }
            // Kind is checked first because it is a single integer compare; then each array is
            // compared element-wise through comp, and the first mismatch returns false without
            // looking at the remaining fields.
            if (KindValue != obj.KindValue)
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, AllVarNames, obj.AllVarNames))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, NcVarNames, obj.NcVarNames))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, SpineNcNames, obj.SpineNcNames))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, EdgeVarNames, obj.EdgeVarNames))
            {
                return false;
            }
            // SelfHold is compared last, and only after all four arrays have matched.
            return SelfHoldFlag == obj.SelfHoldFlag;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Null and objects of other types are unequal, so this overload returns false for them
            // before the typed comparison runs.
            if (obj is CoilWriteSite obj2)
            {
                return Equals(obj2, comp);
            }
            return false;
        }

        public bool Equals(CoilWriteSite obj)
        {
            if (this is null)
            {
                if (obj is null)
                {
                    return true;
                }
                return false;
            }
            if (obj is null)
            {
                return false;
            }
            if (KindValue != obj.KindValue)
            {
                return false;
            }
            // This overload ignores any external comparer and uses F#'s default generic equality,
            // with the same field order and early exit as the comparer overload.
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(AllVarNames, obj.AllVarNames))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(NcVarNames, obj.NcVarNames))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(SpineNcNames, obj.SpineNcNames))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(EdgeVarNames, obj.EdgeVarNames))
            {
                return false;
            }
            return SelfHoldFlag == obj.SelfHoldFlag;
        }

        public sealed override bool Equals(object obj)
        {
            // Non-CoilWriteSite objects and null return false here; otherwise the result is the
            // typed, field-by-field Equals.
            if (obj is CoilWriteSite obj2)
            {
                return Equals(obj2);
            }
            return false;
        }
    }
}
