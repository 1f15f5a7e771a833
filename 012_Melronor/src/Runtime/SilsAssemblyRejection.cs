/*
 * Holds one immutable rejection record: its sequence number, a code, the scan value, an optional
 * work identifier, the list of subject identifiers involved and a detail text. The constructor
 * stores the six values and the properties return them. Ordering is by Sequence first, with the
 * sign computed so it cannot overflow, and ties go to PlantFeatures.AssemblyComparers helpers.
 * Both Equals overloads compare all six fields in declaration order, while hashing is done
 * entirely by GetRejectionHash.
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
    /// F# record type; the option and list fields follow F# conventions, so a missing WorkId is the
    /// F# None value, not an empty string.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyRejection : IEquatable<SilsAssemblyRejection>, IStructuralEquatable, IComparable<SilsAssemblyRejection>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Sequence number of the rejection; it is the primary sort key and the first field checked
        /// for equality.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int SequenceBacking;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int Sequence
        {
            [DebuggerNonUserCode]
            get
            {
                return SequenceBacking;
            }
        }
        /// <summary>
        /// Rejection code; equality compares it ordinally.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string CodeBacking;
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Code
        {
            [DebuggerNonUserCode]
            get
            {
                return CodeBacking;
            }
        }
        /// <summary>
        /// Scan value at which the rejection was raised.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long ScanBacking;
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public long Scan
        {
            [DebuggerNonUserCode]
            get
            {
                return ScanBacking;
            }
        }
        /// <summary>
        /// Optional work identifier; F# represents None as a null reference here, so check it with
        /// the option API, not by dereferencing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> WorkIdBacking;
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<string> WorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return WorkIdBacking;
            }
        }
        /// <summary>
        /// Identifiers of the subjects the rejection concerns, as an immutable F# list; both Equals
        /// overloads call into it, so it must not be null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> SubjectIdsBacking;
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<string> SubjectIds
        {
            [DebuggerNonUserCode]
            get
            {
                return SubjectIdsBacking;
            }
        }
        /// <summary>
        /// Free-text explanation; it is compared last in equality.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string DetailBacking;
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string Detail
        {
            [DebuggerNonUserCode]
            get
            {
                return DetailBacking;
            }
        }
        /// <summary>
        /// Stores the six arguments as given; the list and option are shared with the caller, not
        /// copied, which is harmless because both are immutable.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyRejection))]
        public SilsAssemblyRejection(int sequence, string code, long scan, FSharpOption<string> workId, FSharpList<string> subjectIds, string detail)
        {
            this.SequenceBacking = sequence;
            this.CodeBacking = code;
            this.ScanBacking = scan;
            this.WorkIdBacking = workId;
            this.SubjectIdsBacking = subjectIds;
            this.DetailBacking = detail;
        }

        /// <summary>
        /// Produces F# %+A structured text with each field named, for logs and diagnostics.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyRejection, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyRejection, string>, Unit, string, string, SilsAssemblyRejection>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders rejections by Sequence; only when the Sequences are equal does CompareRejections
        /// decide from the other fields.
        /// </summary>
        public int CompareTo(SilsAssemblyRejection obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int res;
                    int num = this.SequenceBacking;
                    int num2 = obj.SequenceBacking;
                    // Builds -1, 0 or 1 from two comparisons instead of subtracting; for example,
                    // num = int.MinValue and num2 = 1 would overflow to a positive value by
                    // subtraction, but here they give 0 - 1 = -1.
                    res = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
                    // Any non-zero Sequence result is final; the rest of the record is consulted
                    // only on a tie.
                    if (res < 0)
                    {
                        return res;
                    }
                    else
                    {
                        if (res > 0)
                        {
                            return res;
                        }
                        else
                        {
                            return PlantFeatures.AssemblyComparers.CompareRejections(this, obj, null);
                        }
                    }
                }
                else
                {
                    // A non-null rejection sorts after null, and two nulls are equal.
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
        /// Throws InvalidCastException for a non-rejection argument; null compares as less.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsAssemblyRejection)obj);
        }

        /// <summary>
        /// Structural overload with the same Sequence-first rule; on a tie it passes comp to
        /// CompareRejectionsWithComparer so nested values are compared with the caller's comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyRejection obj2 = (SilsAssemblyRejection)obj;
            if (this != null)
            {
                if ((SilsAssemblyRejection)obj != null)
                {
                    int res;
                    int num = this.SequenceBacking;
                    int num2 = obj2.SequenceBacking;
                    // The same overflow-free sign calculation as the generic overload, so both
                    // overloads agree on Sequence order.
                    res = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
                    if (res < 0)
                    {
                        return res;
                    }
                    else
                    {
                        if (res > 0)
                        {
                            return res;
                        }
                        else
                        {
                            return PlantFeatures.AssemblyComparers.CompareRejectionsWithComparer(comp, this, obj2, null);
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
                if ((SilsAssemblyRejection)obj != null)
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
        /// All hashing is done by GetRejectionHash, which receives comp; a null instance hashes to
        /// 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return PlantFeatures.AssemblyComparers.GetRejectionHash(comp, this, null);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses the F# generic equality comparer so the plain hash matches the structural one.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the fields in declaration order and stops at the first difference; Sequence and
        /// Scan must match exactly, and Code and Detail use ordinal equality, where two nulls count
        /// as equal.
        /// </summary>
        public bool Equals(SilsAssemblyRejection obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.SequenceBacking == obj.SequenceBacking)
                    {
                        if (string.Equals(this.CodeBacking, obj.CodeBacking))
                        {
                            if (this.ScanBacking == obj.ScanBacking)
                            {
                                // WorkId is compared with comp: None equals None, and Some values
                                // are compared by their strings.
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.WorkIdBacking, obj.WorkIdBacking))
                                {
                                    FSharpList<string> _this = this.SubjectIdsBacking;
                                    FSharpList<string> obj2 = obj.SubjectIdsBacking;
                                    // The SubjectIds lists must have the same length and order;
                                    // for example ["a";"b"] differs from ["b";"a"].
                                    if (_this.Equals(obj2, comp))
                                    {
                                        return string.Equals(this.DetailBacking, obj.DetailBacking);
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
            SilsAssemblyRejection _this = this;
            // The as-cast returns null for null or another type, which yields false without
            // throwing.
            SilsAssemblyRejection obj2 = obj as SilsAssemblyRejection;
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
        /// Same field order as the comparer overload, but WorkId and SubjectIds use F#
        /// equivalence-relation equality instead of an external comparer.
        /// </summary>
        public bool Equals(SilsAssemblyRejection obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.SequenceBacking == obj.SequenceBacking)
                    {
                        if (string.Equals(this.CodeBacking, obj.CodeBacking))
                        {
                            if (this.ScanBacking == obj.ScanBacking)
                            {
                                // For option and string-list values this still treats None as
                                // equal to None and compares the lists element by element.
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.WorkIdBacking, obj.WorkIdBacking))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.SubjectIdsBacking, obj.SubjectIdsBacking))
                                    {
                                        return string.Equals(this.DetailBacking, obj.DetailBacking);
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
        /// Non-rejection arguments and null are unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            SilsAssemblyRejection obj2 = obj as SilsAssemblyRejection;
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
