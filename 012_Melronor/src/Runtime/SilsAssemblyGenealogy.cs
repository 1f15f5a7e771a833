/*
 * Holds one immutable assembly-marriage record: the lot, the work and execution identifiers and
 * scan value of the marriage, and the list of parent witnesses behind it. The constructor stores
 * the five values and the read-only properties return them unchanged. Equality compares all five
 * fields in declaration order, and the hash mixes the same five in reverse order. Ordering sorts
 * first by LotId using ordinal rules and passes every zero or positive result on to a
 * PlantFeatures.AssemblyComparers helper, which decides the final order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// F# record type: the CompilationMapping attribute lets F# code see it as a record, so F# code
    /// can build, pattern-match and structurally compare it. The Serializable attribute marks it
    /// for serializers that rely on that flag.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyGenealogy : IEquatable<SilsAssemblyGenealogy>, IStructuralEquatable, IComparable<SilsAssemblyGenealogy>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Lot identifier; it is the first key used by both CompareTo overloads and the last field
        /// mixed into the hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string LotIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string LotId
        {
            [DebuggerNonUserCode]
            get
            {
                return LotIdBacking;
            }
        }
        /// <summary>
        /// Work identifier of the marriage step; equality compares it with ordinal string rules,
        /// where two nulls are equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string MarriageWorkIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string MarriageWorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return MarriageWorkIdBacking;
            }
        }
        /// <summary>
        /// Execution number of the marriage; compared exactly in Equals and added directly into the
        /// hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int MarriageExecIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public int MarriageExecId
        {
            [DebuggerNonUserCode]
            get
            {
                return MarriageExecIdBacking;
            }
        }
        /// <summary>
        /// Scan value at which the marriage was recorded; it is 64-bit, so the hash folds its two
        /// halves together before mixing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long MarriedAtScanBacking;
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public long MarriedAtScan
        {
            [DebuggerNonUserCode]
            get
            {
                return MarriedAtScanBacking;
            }
        }
        /// <summary>
        /// Parent witnesses of this assembly, as an immutable F# list; the empty list is a real
        /// object, and Equals and the hash both call methods on it, so it must not be null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<SilsAssemblyParentWitness> ParentsBacking;
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<SilsAssemblyParentWitness> Parents
        {
            [DebuggerNonUserCode]
            get
            {
                return ParentsBacking;
            }
        }
        /// <summary>
        /// Stores the arguments as given, with no checks, trimming or copying; the F# list is
        /// shared with the caller, which is harmless because F# lists are immutable.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyGenealogy))]
        public SilsAssemblyGenealogy(string lotId, string marriageWorkId, int marriageExecId, long marriedAtScan, FSharpList<SilsAssemblyParentWitness> parents)
        {
            this.LotIdBacking = lotId;
            this.MarriageWorkIdBacking = marriageWorkId;
            this.MarriageExecIdBacking = marriageExecId;
            this.MarriedAtScanBacking = marriedAtScan;
            this.ParentsBacking = parents;
        }

        /// <summary>
        /// Formats the record with F# structured %+A printing, which writes out the fields and
        /// values; the text is for logs and debugging and is not meant to be parsed back.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyGenealogy, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyGenealogy, string>, Unit, string, string, SilsAssemblyGenealogy>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by LotId first; a negative ordinal result is final, and any other result goes to
        /// the shared helper with the LotId result attached so it can finish the ordering.
        /// </summary>
        public int CompareTo(SilsAssemblyGenealogy obj)
        {
            // Null handling: a non-null instance sorts after null, and two nulls are equal.
            if (this != null)
            {
                if (obj != null)
                {
                    int res;
                    // String.CompareOrdinal compares UTF-16 code units without culture rules and
                    // puts null before any string; for example "LOT-A" against "LOT-B" gives a
                    // negative value and returns at once.
                    res = string.CompareOrdinal(this.LotIdBacking, obj.LotIdBacking);
                    if (res < 0)
                    {
                        return res;
                    }
                    else
                    {
                        // Reached when the LotIds are equal (res is 0) or this LotId is greater
                        // (res is positive); the helper receives res and settles the final sign.
                        return PlantFeatures.AssemblyComparers.CompareGenealogies(this, obj, res, null);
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
        /// The cast throws InvalidCastException when obj is some other type; a null obj casts fine
        /// and then compares as less than this instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsAssemblyGenealogy)obj);
        }

        /// <summary>
        /// Comparer-taking overload used by F# structural comparison; it applies the same
        /// LotId-first rule but passes comp on to CompareGenealogiesWithComparer instead of using
        /// the default path.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyGenealogy obj2 = (SilsAssemblyGenealogy)obj;
            if (this != null)
            {
                if ((SilsAssemblyGenealogy)obj != null)
                {
                    // Same ordinal first key as the generic overload, so both overloads agree on
                    // negative LotId results.
                    int num = string.CompareOrdinal(this.LotIdBacking, obj2.LotIdBacking);
                    if (num < 0)
                    {
                        return num;
                    }
                    else
                    {
                        return PlantFeatures.AssemblyComparers.CompareGenealogiesWithComparer(comp, this, obj2, num, null);
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((SilsAssemblyGenealogy)obj != null)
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
        /// Builds the hash by folding each field into an accumulator: num = constant + fieldHash +
        /// (num &lt;&lt; 6) + (num &gt;&gt; 2). Overflow is expected and wraps silently, since the
        /// code runs unchecked by default.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Parents goes in first and uses comp, so the list hashes its witnesses element by
                // element with the same comparer.
                num = -1640531527 + (this.ParentsBacking.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                long scan = this.MarriedAtScanBacking;
                // Folds the 64-bit scan into 32 bits by XORing its low and high halves; for
                // example, scan 0x1_0000_0002 gives low 2 and high 1, and 2 XOR 1 = 3.
                num = -1640531527 + (((int)scan ^ (int)(scan >> 32)) + ((num << 6) + (num >> 2)));
                num = -1640531527 + this.MarriageExecIdBacking + ((num << 6) + (num >> 2));
                string text = this.MarriageWorkIdBacking;
                int value;
                // A null MarriageWorkId adds 0 instead of throwing; because this is a .NET string
                // hash, the result can change between processes and must not be persisted.
                if (text == null)
                {
                    value = 0;
                }
                else
                {
                    value = text.GetHashCode();
                }
                num = -1640531527 + value + ((num << 6) + (num >> 2));
                // LotId is mixed in last, with the same null-to-0 rule, and its result is returned
                // directly.
                text = this.LotIdBacking;
                int value2;
                if (text == null)
                {
                    value2 = 0;
                }
                else
                {
                    value2 = text.GetHashCode();
                }
                return -1640531527 + value2 + ((num << 6) + (num >> 2));
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Passes the F# generic equality comparer so the plain hash and the structural hash follow
        /// the same path and give the same value.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality: checks fields in declaration order and stops at the first mismatch.
        /// Strings use ordinal comparison, where two nulls count as equal, and the two numbers must
        /// match exactly.
        /// </summary>
        public bool Equals(SilsAssemblyGenealogy obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.LotIdBacking, obj.LotIdBacking))
                    {
                        if (string.Equals(this.MarriageWorkIdBacking, obj.MarriageWorkIdBacking))
                        {
                            if (this.MarriageExecIdBacking == obj.MarriageExecIdBacking)
                            {
                                if (this.MarriedAtScanBacking == obj.MarriedAtScanBacking)
                                {
                                    // The parents lists are compared element by element with comp;
                                    // lists of different length or order are unequal.
                                    FSharpList<SilsAssemblyParentWitness> _this = this.ParentsBacking;
                                    FSharpList<SilsAssemblyParentWitness> obj2 = obj.ParentsBacking;
                                    return _this.Equals(obj2, comp);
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
                // Two nulls are equal; null against an instance is not.
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsAssemblyGenealogy _this = this;
            // The as-cast returns null for a null argument or one of another type, and both cases
            // report false without throwing.
            SilsAssemblyGenealogy obj2 = obj as SilsAssemblyGenealogy;
            if (obj2 != null)
            {
                return _this.Equals(obj2, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same field order as the comparer overload, but the parents lists use F#
        /// equivalence-relation equality, in which a value always equals itself.
        /// </summary>
        public bool Equals(SilsAssemblyGenealogy obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.LotIdBacking, obj.LotIdBacking))
                    {
                        if (string.Equals(this.MarriageWorkIdBacking, obj.MarriageWorkIdBacking))
                        {
                            if (this.MarriageExecIdBacking == obj.MarriageExecIdBacking)
                            {
                                if (this.MarriedAtScanBacking == obj.MarriedAtScanBacking)
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.ParentsBacking, obj.ParentsBacking);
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
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Any argument that is not a SilsAssemblyGenealogy, including null, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            SilsAssemblyGenealogy obj2 = obj as SilsAssemblyGenealogy;
            if (obj2 != null)
            {
                return Equals(obj2);
            }
            else
            {
                return false;
            }
        }
    }
}
