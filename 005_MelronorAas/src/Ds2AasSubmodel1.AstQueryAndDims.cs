/*
 * Defines immutable record types for a query syntax tree, along with small function objects that
 * format values for it. A QuerySegment pairs a name with index arguments, an AstEndpointItem holds
 * a list of segments and a Drop flag, and an AstDim holds an optional variable name and an integer
 * size. Each record implements equality, ordering and hashing field by field, in a fixed field
 * order. List and option fields defer to F#'s structural list and option rules, and the comparer
 * overloads pass the caller's comparer down to them. The function objects turn ints and dimensions
 * into invariant-culture text, and CoordExpander bundles a coordinate list with its text and a
 * lookup map.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        internal abstract partial class AstIndexArg
        {
            /// <summary>
            /// Wraps one IdxSym and exposes its text as the Item property, reading the wrapped
            /// object on every access.
            /// </summary>
            internal class IdxSymDebugView
            {
                /// <summary>
                /// Set only by the constructor; a null passed in makes every read of Item throw
                /// NullReferenceException, because Item dereferences this field directly.
                /// </summary>
                internal AstIndexArg.IdxSym _obj;

                /// <summary>
                /// DynamicDependency keeps the public and non-public fields and properties of
                /// AstIndexArg from being trimmed, so reflection over this view can still reach
                /// them.
                /// </summary>
                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AstIndexArg))]
                public IdxSymDebugView(AstIndexArg.IdxSym obj)
                {
                    this._obj = obj;
                }

                public string Item
                {
                    get
                    {
                        return this._obj.item;
                    }
                }
            }
        }

        /// <summary>
        /// One step of a query path: a name plus the index arguments attached to it. Equality,
        /// ordering and hashing all look at exactly these two fields, the name first except in the
        /// hash.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class QuerySegment : IEquatable<QuerySegment>, IStructuralEquatable, IComparable<QuerySegment>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Compared ordinally in CompareTo and with string.Equals in Equals, so "a" and "A" are
            /// different segments in both and the two operations stay consistent.
            /// </summary>
            internal string SegmentName;

            /// <summary>
            /// An empty list means the segment carries no indices; comparisons and equality walk
            /// this list element by element.
            /// </summary>
            internal FSharpList<AstIndexArg> SegmentIndices;

            internal string Name
            {
                get
                {
                    return this.SegmentName;
                }
            }

            internal FSharpList<AstIndexArg> Indices
            {
                get
                {
                    return this.SegmentIndices;
                }
            }

            /// <summary>
            /// Stores both arguments as given, with no null or emptiness checks; DynamicDependency
            /// keeps this record's fields and properties from being trimmed.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(QuerySegment))]
            internal QuerySegment(string name, FSharpList<AstIndexArg> indices)
            {
                this.SegmentName = name;
                this.SegmentIndices = indices;
            }

            /// <summary>
            /// Renders the record with the "%+A" structured format, which prints field names with
            /// their values.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<QuerySegment, string>>(new PrintfFormat<FSharpFunc<QuerySegment, string>, Microsoft.FSharp.Core.Unit, string, string, QuerySegment>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by name first and looks at the index lists only when the names tie. For
            /// example, "ax" against "b" is decided by the first characters alone. A nonzero name
            /// result is returned with its raw magnitude, so callers should test only its sign.
            /// </summary>
            public int CompareTo(QuerySegment obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int item;
                        IComparer genericComparer = LanguagePrimitives.GenericComparer;
                        // CompareOrdinal compares UTF-16 code units, so "Z" sorts before "a", and
                        // a null name sorts before any non-null name.
                        item = String.CompareOrdinal(this.SegmentName, obj.SegmentName);
                        if (item < 0)
                        {
                            return item;
                        }
                        if (item > 0)
                        {
                            return item;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        FSharpList<Ds2AasSubmodel1.AstIndexArg> astIndexArgs = this.SegmentIndices;
                        FSharpList<Ds2AasSubmodel1.AstIndexArg> astIndexArgs1 = obj.SegmentIndices;
                        // Lists compare position by position, so a list that is a prefix of a
                        // longer one sorts first; for example, an empty index list sorts before
                        // any non-empty one.
                        return astIndexArgs.CompareTo(astIndexArgs1, genericComparer);
                    }
                    // A null argument sorts below this instance.
                    return 1;
                }
                else
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// The cast throws InvalidCastException for an argument that is not a QuerySegment; a
            /// null argument passes the cast and reaches the typed overload, which returns 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((QuerySegment)obj);
            }

            /// <summary>
            /// Gives the same order as the typed CompareTo, except the index lists are compared
            /// with the supplied comparer; the name is still compared ordinally whatever comp is.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                QuerySegment astQSeg = (QuerySegment)obj;
                if (this != null)
                {
                    if ((QuerySegment)obj != null)
                    {
                        int num = String.CompareOrdinal(this.SegmentName, astQSeg.SegmentName);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        FSharpList<Ds2AasSubmodel1.AstIndexArg> astIndexArgs = this.SegmentIndices;
                        FSharpList<Ds2AasSubmodel1.AstIndexArg> astIndexArgs1 = astQSeg.SegmentIndices;
                        return astIndexArgs.CompareTo(astIndexArgs1, comp);
                    }
                    return 1;
                }
                else
                {
                    if ((QuerySegment)obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Folds two field hashes into num, the indices first and then the name. Each step adds
            /// a fixed constant, the new field hash and two shifted copies of the running value.
            /// With num at 0, the first step reduces to the constant plus the indices hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int num;
                if (this != null)
                {
                    num = 0;
                    num = -1640531527 + (this.SegmentIndices.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    int num1 = -1640531527;
                    string str = this.SegmentName;
                    // A null name contributes 0. The name uses string's own hash and ignores comp,
                    // while the indices use comp.
                    int hashCode = (str == null ? 0 : (str).GetHashCode());
                    num = num1 + (hashCode + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            /// <summary>
            /// Uses F#'s generic equality comparer, so equal records under Equals(QuerySegment)
            /// hash the same here.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Names must match exactly before the index lists are compared at all; the lists are
            /// then compared with the supplied comparer.
            /// </summary>
            internal bool Equals(QuerySegment obj, IEqualityComparer comp)
            {
                bool flag;
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.SegmentName, obj.SegmentName))
                        {
                            FSharpList<Ds2AasSubmodel1.AstIndexArg> astIndexArgs = this.SegmentIndices;
                            FSharpList<Ds2AasSubmodel1.AstIndexArg> astIndexArgs1 = obj.SegmentIndices;
                            flag = astIndexArgs.Equals(astIndexArgs1, comp);
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = obj == null;
                }
                return flag;
            }

            /// <summary>
            /// Returns false for null or for any object that is not a QuerySegment, without
            /// throwing, unlike CompareTo(object).
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                QuerySegment astQSeg = this;
                QuerySegment astQSeg1 = obj as QuerySegment;
                if (astQSeg1 != null)
                {
                    return astQSeg.Equals(astQSeg1, comp);
                }
                return false;
            }

            /// <summary>
            /// Makes the same checks as the comparer overload, but compares the index lists with F#
            /// generic equality.
            /// </summary>
            public bool Equals(QuerySegment obj)
            {
                bool flag;
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this.SegmentName, obj.SegmentName))
                        {
                            flag = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Ds2AasSubmodel1.AstIndexArg>>(this.SegmentIndices, obj.SegmentIndices);
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = obj == null;
                }
                return flag;
            }

            /// <summary>
            /// A null argument or a non-QuerySegment gives false; anything else goes through the
            /// typed Equals, which matches GetHashCode().
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                QuerySegment astQSeg = obj as QuerySegment;
                if (astQSeg != null)
                {
                    return this.Equals(astQSeg);
                }
                return false;
            }
        }

        /// <summary>
        /// A qualified name, stored as an ordered list of segments, together with a Drop flag.
        /// Ordering looks at Drop first, so every item with Drop false sorts before every item with
        /// Drop true, whatever their names.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class AstEndpointItem : IEquatable<AstEndpointItem>, IStructuralEquatable, IComparable<AstEndpointItem>, IComparable, IStructuralComparable
        {
            internal bool DropFlag;

            /// <summary>
            /// Order matters, because lists compare and equate position by position: the segments
            /// [a; b] and [b; a] are different names.
            /// </summary>
            internal FSharpList<QuerySegment> QNameSegments;

            internal bool Drop
            {
                get
                {
                    return this.DropFlag;
                }
            }

            internal FSharpList<QuerySegment> QName
            {
                get
                {
                    return this.QNameSegments;
                }
            }

            /// <summary>
            /// Stores both values as given; DynamicDependency keeps this record's fields and
            /// properties from being trimmed.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AstEndpointItem))]
            internal AstEndpointItem(bool drop, FSharpList<QuerySegment> qName)
            {
                this.DropFlag = drop;
                this.QNameSegments = qName;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AstEndpointItem, string>>(new PrintfFormat<FSharpFunc<AstEndpointItem, string>, Microsoft.FSharp.Core.Unit, string, string, AstEndpointItem>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Turns Drop into 0 or 1 and subtracts, so that field alone yields -1, 0 or 1. For
            /// example, this.Drop true against other.Drop false gives 1 - 0 = 1 and returns without
            /// reading the names. Only tied flags reach the segment lists, where each QuerySegment
            /// is ordered by name and then by indices.
            /// </summary>
            public int CompareTo(AstEndpointItem obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int item;
                        IComparer genericComparer = LanguagePrimitives.GenericComparer;
                        bool num = this.DropFlag;
                        bool flag = obj.DropFlag;
                        item = (num ? 1 : 0) - (flag ? 1 : 0);
                        if (item < 0)
                        {
                            return item;
                        }
                        if (item > 0)
                        {
                            return item;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        FSharpList<Ds2AasSubmodel1.QuerySegment> astQSegs = this.QNameSegments;
                        FSharpList<Ds2AasSubmodel1.QuerySegment> astQSegs1 = obj.QNameSegments;
                        return astQSegs.CompareTo(astQSegs1, genericComparer);
                    }
                    return 1;
                }
                else
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Throws InvalidCastException for an argument that is not an AstEndpointItem; a null
            /// argument gives 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((AstEndpointItem)obj);
            }

            /// <summary>
            /// Same order as the typed CompareTo, but the segment list comparison receives the
            /// supplied comparer instead of the F# generic one.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                AstEndpointItem astEndpointItem = (AstEndpointItem)obj;
                if (this != null)
                {
                    if ((AstEndpointItem)obj != null)
                    {
                        int num;
                        bool flag = this.DropFlag;
                        bool flag1 = astEndpointItem.DropFlag;
                        num = (flag ? 1 : 0) - (flag1 ? 1 : 0);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        FSharpList<Ds2AasSubmodel1.QuerySegment> astQSegs = this.QNameSegments;
                        FSharpList<Ds2AasSubmodel1.QuerySegment> astQSegs1 = astEndpointItem.QNameSegments;
                        return astQSegs.CompareTo(astQSegs1, comp);
                    }
                    return 1;
                }
                else
                {
                    if ((AstEndpointItem)obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Mixes the segment list hash first and then Drop as 0 or 1. With num at 0, the first
            /// step is the constant plus the list hash; the second step shifts that value and adds
            /// the constant and the flag.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int num;
                if (this != null)
                {
                    num = 0;
                    num = -1640531527 + (this.QNameSegments.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + ((this.DropFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the flags first; the segment lists are compared with comp only when the
            /// flags match.
            /// </summary>
            internal bool Equals(AstEndpointItem obj, IEqualityComparer comp)
            {
                bool flag;
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (this.DropFlag == obj.DropFlag)
                        {
                            FSharpList<Ds2AasSubmodel1.QuerySegment> astQSegs = this.QNameSegments;
                            FSharpList<Ds2AasSubmodel1.QuerySegment> astQSegs1 = obj.QNameSegments;
                            flag = astQSegs.Equals(astQSegs1, comp);
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = obj == null;
                }
                return flag;
            }

            /// <summary>
            /// Returns false for null or for any object that is not an AstEndpointItem.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                AstEndpointItem astEndpointItem = this;
                AstEndpointItem astEndpointItem1 = obj as AstEndpointItem;
                if (astEndpointItem1 != null)
                {
                    return astEndpointItem.Equals(astEndpointItem1, comp);
                }
                return false;
            }

            /// <summary>
            /// Same as the comparer overload, but the segment lists use F# generic equality,
            /// element by element.
            /// </summary>
            public bool Equals(AstEndpointItem obj)
            {
                bool flag;
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (this.DropFlag == obj.DropFlag)
                        {
                            flag = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Ds2AasSubmodel1.QuerySegment>>(this.QNameSegments, obj.QNameSegments);
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = obj == null;
                }
                return flag;
            }

            /// <summary>
            /// Non-matching types and null give false; otherwise the typed Equals decides,
            /// consistently with GetHashCode().
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                AstEndpointItem astEndpointItem = obj as AstEndpointItem;
                if (astEndpointItem != null)
                {
                    return this.Equals(astEndpointItem);
                }
                return false;
            }
        }

        /// <summary>
        /// One dimension of a shape: an optional variable name and an integer size. An F# option
        /// holds None as null, which is why VarOpt is tested against null where it is read.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class AstDim : IEquatable<AstDim>, IStructuralEquatable, IComparable<AstDim>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Compared before Size, so in sorted order every unnamed dimension (None) comes before
            /// every named one.
            /// </summary>
            internal FSharpOption<string> VarOptValue;

            /// <summary>
            /// Stored without any range check; zero and negative sizes are accepted.
            /// </summary>
            internal int SizeValue;

            internal FSharpOption<string> VarOpt
            {
                get
                {
                    return this.VarOptValue;
                }
            }

            internal int Size
            {
                get
                {
                    return this.SizeValue;
                }
            }

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AstDim))]
            internal AstDim(FSharpOption<string> varOpt, int size)
            {
                this.VarOptValue = varOpt;
                this.SizeValue = size;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AstDim, string>>(new PrintfFormat<FSharpFunc<AstDim, string>, Microsoft.FSharp.Core.Unit, string, string, AstDim>("%+A")).Invoke(this);
            }

            /// <summary>
            /// The option decides first. For example, (None, 5) against (Some "i", 1) returns a
            /// negative result without looking at the sizes. With equal options, sizes 3 and 5 give
            /// (0) - (1) = -1. The form (a &gt; b) - (a &lt; b) cannot wrap around, unlike a - b
            /// with int.MinValue and 1.
            /// </summary>
            public int CompareTo(AstDim obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this.VarOptValue, obj.VarOptValue);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        IComparer genericComparer = LanguagePrimitives.GenericComparer;
                        int num1 = this.SizeValue;
                        int num2 = obj.SizeValue;
                        return (num1 > num2 ? 1 : 0) - (num1 < num2 ? 1 : 0);
                    }
                    return 1;
                }
                else
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            public int CompareTo(object obj)
            {
                // Throws InvalidCastException for an argument that is not an AstDim; a null
                // argument gives 1.
                return this.CompareTo((AstDim)obj);
            }

            /// <summary>
            /// Same order as the typed CompareTo, with the options compared through the supplied
            /// comparer; the sizes are compared the same way in both overloads.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                AstDim astDim = (AstDim)obj;
                if (this != null)
                {
                    if ((AstDim)obj != null)
                    {
                        int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.VarOptValue, astDim.VarOptValue);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        int num1 = this.SizeValue;
                        int num2 = astDim.SizeValue;
                        return (num1 > num2 ? 1 : 0) - (num1 < num2 ? 1 : 0);
                    }
                    return 1;
                }
                else
                {
                    if ((AstDim)obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Mixes Size first and then the option hash taken through comp. With num at 0 and size
            /// 4, the first step gives the constant plus 4 before the option hash is folded in.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int num;
                if (this != null)
                {
                    num = 0;
                    num = -1640531527 + (this.SizeValue + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.VarOptValue) + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Options are compared through comp, and sizes are compared only when the options are
            /// equal.
            /// </summary>
            internal bool Equals(AstDim obj, IEqualityComparer comp)
            {
                bool flag;
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.VarOptValue, obj.VarOptValue))
                        {
                            flag = this.SizeValue == obj.SizeValue;
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = obj == null;
                }
                return flag;
            }

            /// <summary>
            /// Returns false for null or for any object that is not an AstDim.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                AstDim astDim = this;
                AstDim astDim1 = obj as AstDim;
                if (astDim1 != null)
                {
                    return astDim.Equals(astDim1, comp);
                }
                return false;
            }

            /// <summary>
            /// Same as the comparer overload, but the options use F# generic equality.
            /// </summary>
            public bool Equals(AstDim obj)
            {
                bool flag;
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.VarOptValue, obj.VarOptValue))
                        {
                            flag = this.SizeValue == obj.SizeValue;
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = obj == null;
                }
                return flag;
            }

            /// <summary>
            /// A null argument or a non-AstDim gives false; otherwise the typed Equals decides,
            /// consistently with GetHashCode().
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                AstDim astDim = obj as AstDim;
                if (astDim != null)
                {
                    return this.Equals(astDim);
                }
                return false;
            }
        }

        internal sealed partial class IntToStringFunc : FSharpFunc<int, string>
        {
            [DebuggerNonUserCode]
            internal IntToStringFunc()
            {
            }

            /// <summary>
            /// The function holds no state, so this single shared instance serves every caller,
            /// including CoordExpander.
            /// </summary>
            internal static readonly IntToStringFunc Instance = new IntToStringFunc();
            /// <summary>
            /// Invariant culture makes the minus sign independent of the current culture: -5 always
            /// becomes "-5".
            /// </summary>
            public override string Invoke(int i)
            {
                return i.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Takes a pair (coordinates, named bindings) and returns a triple: the same coordinate
        /// list, its comma-separated text, and a map from binding names to their values.
        /// </summary>
        internal sealed class CoordExpander : FSharpFunc<Tuple<FSharpList<int>, FSharpList<Tuple<string, int>>>, Tuple<FSharpList<int>, string, FSharpMap<string, int>>>
        {
            [DebuggerNonUserCode]
            internal CoordExpander()
            {
            }

            public override Tuple<FSharpList<int>, string, FSharpMap<string, int>> Invoke(Tuple<FSharpList<int>, FSharpList<Tuple<string, int>>> tupledArg)
            {
                FSharpList<int> item1 = tupledArg.Item1;
                FSharpList<Tuple<string, int>> tuples = tupledArg.Item2;
                // Passed through as the same list reference; F# lists are immutable, so sharing it
                // is harmless.
                FSharpList<int> fSharpLists = item1;
                FSharpList<string> strs = ListModule.Map<int, string>(IntToStringFunc.Instance, item1);
                // For example, ([2; 0], [("i", 2)]) gives ([2; 0], "2, 0", map i -> 2). An empty
                // coordinate list yields the empty string. If a name appears more than once in the
                // bindings, Map.ofList keeps the value from the last pair.
                return new Tuple<FSharpList<int>, string, FSharpMap<string, int>>(fSharpLists, StringModule.Concat(", ", strs), MapModule.OfList<string, int>(tuples));
            }

            /// <summary>
            /// Stateless, so one shared instance is enough.
            /// </summary>
            internal static readonly CoordExpander Instance = new CoordExpander();
        }

        /// <summary>
        /// A forwarding wrapper: Invoke returns whatever Inner returns for the same int.
        /// </summary>
        internal sealed class IntToStringClosure : FSharpFunc<int, string>
        {
            /// <summary>
            /// Invoke calls this without a null check, so it must be set to a non-null function.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal IntToStringClosure(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Adapts a curried function from a string to an int formatter. Each string applied is
        /// passed to Inner, and the int function it returns is wrapped in a new IntToStringClosure.
        /// Applying "x" and then 3 therefore gives the same text as Inner applied to "x" and then
        /// 3, with one extra forwarding object allocated per string.
        /// </summary>
        internal sealed class StringToIntFormatClosure : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            [DebuggerNonUserCode]
            internal StringToIntFormatClosure(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string value)
            {
                FSharpFunc<int, string> fSharpFunc = this.Inner.Invoke(value);
                return new IntToStringClosure(fSharpFunc);
            }
        }

        internal sealed partial class DimFormatter : FSharpFunc<Ds2AasSubmodel1.AstDim, string>
        {
            [DebuggerNonUserCode]
            internal DimFormatter()
            {
            }

            /// <summary>
            /// Stateless, so this single shared instance can be reused.
            /// </summary>
            internal static readonly DimFormatter Instance = new DimFormatter();
            /// <summary>A named dimension prints as name:size, an unnamed one as its size.</summary>
            public override string Invoke(Ds2AasSubmodel1.AstDim d)
            {
                // Invariant culture, so a size of -1 prints as "-1" under any current culture.
                string size = d.Size.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // For example, (None, 8) prints "8" and (Some "k", 8) prints "k:8"; a named
                // dimension never prints without its size.
                return d.VarOpt != null ? d.VarOpt.Value + ":" + size : size;
            }
        }

        /// <summary>
        /// A forwarding wrapper: Invoke hands the int to Inner and returns its text unchanged.
        /// </summary>
        internal sealed class IntFormatClosure : FSharpFunc<int, string>
        {
            /// <summary>
            /// Invoke calls this without a null check, so it must be set to a non-null function.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal IntFormatClosure(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return this.Inner.Invoke(value);
            }
        }

        internal sealed partial class IntToIntFormatClosure : FSharpFunc<int, FSharpFunc<int, string>>
        {
            /// <summary>
            /// A curried function: given one int, it returns a function that formats a second int.
            /// It is stored exactly as passed to the constructor.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            [DebuggerNonUserCode]
            internal IntToIntFormatClosure(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
        }
    }
}
