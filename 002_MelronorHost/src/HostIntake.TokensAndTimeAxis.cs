/*
 * Gives F# records and unions from the intake code their .NET equality, ordering and hashing, and
 * supplies small function objects that F# code can pass around as values. Token equality compares
 * five fields in turn. TimeText is a four-case union whose comparison, equality and hashing all
 * look at the case tag before anything else. TimeAxis ordering checks two string keys itself and
 * hands any tie to HostIntake.CompareTimeAxesOrdered. The function objects test range
 * disjointness, read regex groups as options, test ASCII character classes and build a token sort
 * key with HostIntake.classRank. The stateless ones share a single Instance each.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostIntake
{
    public sealed partial class Token : IEquatable<Token>, IStructuralEquatable, IComparable<Token>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Delegates to the comparer overload with F#'s generic equality comparer. Any change to
        /// the fields that Equals compares has to be matched in that overload, or equal tokens
        /// could hash differently.
        /// </summary>
        public sealed override int GetHashCode(){return GetHashCode(LanguagePrimitives.GenericEqualityComparer);}

        /// <summary>
        /// Compares fields in a fixed order and stops at the first mismatch: Class3, Value3 and
        /// Unit2 with static string.Equals, then Start3 and End3. Static string.Equals is ordinal
        /// and treats two nulls as equal. The comparer argument is never consulted. Two tokens with
        /// the same text at start 4 and start 9 are unequal.
        /// </summary>
        public bool Equals(
          Token obj, 
          IEqualityComparer comp
        )
        {
            Token y = this;
            if (y != null)
            {
                if (obj != null)
                {
                    if (string.Equals(y.Class3, obj.Class3))
                    {
                        if (string.Equals(y.Value3, obj.Value3))
                        {
                            if (string.Equals(y.Unit2, obj.Unit2))
                            {
                                if (y.Start3 == obj.Start3)
                                {
                                    return y.End3 == obj.End3;
                                }
                                
                                return false;
                            }
                            
                            return false;
                        }
                        
                        return false;
                    }
                    
                    return false;
                }
                
                return false;
            }
            else
            {
                // A null receiver equals only a null argument.
                return obj == null;
            }
        }

        /// <summary>
        /// A Token goes to the typed overload. Any other object, null included, gives false rather
        /// than throwing.
        /// </summary>
        public bool Equals(
          object obj, 
          IEqualityComparer comp
        )
        {
            Token y = this;
            if (obj is Token x)
            {
                return y.Equals(x, comp);
            }
            
            return false;
        }

        /// <summary>
        /// Same field-by-field rule as the comparer overload. This is the overload that callers
        /// going through IEquatable&lt;Token&gt;, such as generic collections, reach.
        /// </summary>
        public bool Equals(Token obj)
        {
            Token y = this;
            if (y != null)
            {
                if (obj != null)
                {
                    if (string.Equals(y.Class3, obj.Class3))
                    {
                        if (string.Equals(y.Value3, obj.Value3))
                        {
                            if (string.Equals(y.Unit2, obj.Unit2))
                            {
                                if (y.Start3 == obj.Start3)
                                {
                                    return y.End3 == obj.End3;
                                }
                                
                                return false;
                            }
                            
                            return false;
                        }
                        
                        return false;
                    }
                    
                    return false;
                }
                
                return false;
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Routes to the typed Equals so object-based and typed equality always agree.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is Token x)
            {
                return Equals(x);
            }
            
            return false;
        }
    }

    /// <summary>
    /// Holds one half-open range [Start2, End2) and tests whether a second range, passed as a
    /// (start, end) tuple, shares no position with it.
    /// </summary>
    [Serializable]
    internal sealed class DisjointTest : FSharpFunc<Tuple<int, int>, bool>
    {
        /// <summary>
        /// Bounds are fixed at construction. End2 is exclusive, as the comparisons in Invoke show.
        /// </summary>
        public int Start2;

        public int End2;
        [DebuggerNonUserCode]

        internal DisjointTest(int start, int end){this.Start2 = start;this.End2 = end;}

        public override bool Invoke(Tuple<int, int> tupledArg)
        {
            int otherStart = tupledArg.Item1;
            int otherEnd = tupledArg.Item2;
            // The ranges are disjoint when the held range ends at or before the other starts, or
            // starts at or after the other ends. Touching ranges count as disjoint: held (3,5)
            // against (5,8) gives 5 <= 5, so true. Against (4,6) both tests fail, so the ranges
            // overlap and the result is false.
            if (End2 <= otherStart)
            {
                return true;
            }
            
            return Start2 >= otherEnd;
        }
    }

    /// <summary>
    /// Wraps one regex Match and maps a group number to Some(captured text) or None.
    /// </summary>
    [Serializable]
    internal sealed class GroupCapture : FSharpFunc<int, FSharpOption<string>>
    {
        public System.Text.RegularExpressions.Match Match;
        [DebuggerNonUserCode]

        internal GroupCapture(System.Text.RegularExpressions.Match match){this.Match = match;}

        /// <summary>
        /// A group that did not take part in the match yields None, which F# represents as null
        /// here. A group that matched zero characters still yields Some. For a number with no such
        /// group, .NET returns an unsuccessful group, so that also yields None instead of throwing.
        /// </summary>
        public override FSharpOption<string> Invoke(int index)
        {
            if (Match.Groups[index].Success)
            {
                return FSharpOption<string>.Some(Match.Groups[index].Value);
            }
            
            return null;
        }
    }

    /// <summary>
    /// Accepts only the 52 ASCII letters. Accented and other non-ASCII letters give false.
    /// </summary>
    [Serializable]
    internal sealed class AsciiLetterTest : FSharpFunc<char, bool>
    {
        [DebuggerNonUserCode]

        internal AsciiLetterTest(){}

        public override bool Invoke(char c)
        {
            if (c >= 'A' && c <= 'Z')
            {
                return true;
            }
            
            // Characters between 'Z' and 'a', such as '[' or '_', fail here and give false.
            if (c >= 'a')
            {
                return c <= 'z';
            }
            
            return false;
        }

        /// <summary>
        /// The test holds no state, so one shared instance serves every caller. The same holds for
        /// the other Instance fields.
        /// </summary>
        internal static readonly AsciiLetterTest Instance = new AsciiLetterTest();
    }

    /// <summary>
    /// Accepts only '0' through '9'. Other Unicode decimal digits are rejected.
    /// </summary>
    [Serializable]
    internal sealed class AsciiDigitTest : FSharpFunc<char, bool>
    {
        [DebuggerNonUserCode]

        internal AsciiDigitTest(){}

        public override bool Invoke(char c)
        {
            if (c >= '0')
            {
                return c <= '9';
            }
            
            return false;
        }

        internal static readonly AsciiDigitTest Instance = new AsciiDigitTest();
    }

    /// <summary>
    /// Accepts only 'A' through 'Z', with no culture or Unicode case rules.
    /// </summary>
    [Serializable]
    internal sealed class AsciiUpperTest : FSharpFunc<char, bool>
    {
        [DebuggerNonUserCode]

        internal AsciiUpperTest(){}

        public override bool Invoke(char c)
        {
            if (c >= 'A')
            {
                return c <= 'Z';
            }
            
            return false;
        }

        internal static readonly AsciiUpperTest Instance = new AsciiUpperTest();
    }

    /// <summary>
    /// Builds a sort key for a token: its start offset first, then the rank that
    /// HostIntake.classRank gives its class.
    /// </summary>
    [Serializable]
    internal sealed class TokenRank : FSharpFunc<Token, Tuple<int, int>>
    {
        [DebuggerNonUserCode]

        internal TokenRank(){}

        public override Tuple<int, int> Invoke(Token token)
        {
            // Tuples compare item by item, so a token at 3 precedes any token at 7 whatever its
            // class. Two tokens both starting at 7 are ordered by class rank.
            return new Tuple<int, int>(token.Start3, HostIntake.classRank(token.Class3));
        }

        internal static readonly TokenRank Instance = new TokenRank();
    }

    /// <summary>
    /// A union of four cases told apart by _tag. Millis carries a long and has tag 0. Unitless (1),
    /// CommaNotDecimal (2) and Unreadable (3) carry no data.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class TimeText : IEquatable<TimeText>, IStructuralEquatable, IComparable<TimeText>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The only case that carries data. Its constructor passes tag 0 to the base, which is what
        /// IsMillis and the comparisons test.
        /// </summary>
        [DebuggerTypeProxy(typeof(MillisDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [Serializable]
        [SpecialName]
        public class Millis : TimeText
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly long item;

            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TimeText))]
            internal Millis(long item) : base(0){this.item = item;}
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]

            public long Item {[DebuggerNonUserCode] get{return item;}}
        }

        /// <summary>
        /// Debugger proxy that shows the Millis value through Item in place of the hidden field.
        /// </summary>
        [SpecialName]
        internal class MillisDebugView
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal HostIntake.TimeText.Millis _obj;

            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.TimeText))]

            public MillisDebugView(HostIntake.TimeText.Millis obj){_obj = obj;}

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]

            public long Item{[DebuggerNonUserCode] get{return _obj.item;}}
        }

        /// <summary>
        /// Set once in the constructor. The cases shown use only 0 to 3, and CompareTo's tag
        /// subtraction relies on that small range.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DebuggerNonUserCode]
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public int Tag{[DebuggerNonUserCode] get{return _tag;}}

        /// <summary>
        /// Debugger text, produced by the F# structured %A printer. ToString uses the same printer
        /// with a different format.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay(){return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TimeText, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HostIntake.TimeText, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);}

        public override string ToString(){return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HostIntake.TimeText, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HostIntake.TimeText, string>, Microsoft.FSharp.Core.Unit, string, string, HostIntake.TimeText>("%+A")).Invoke(this);}

        /// <summary>
        /// Orders by case first: every Millis sorts before Unitless, then CommaNotDecimal, then
        /// Unreadable. Two Millis compare by their long, and two data-free cases of the same kind
        /// are equal. Null sorts before any value.
        /// </summary>
        public int CompareTo(TimeText obj)
        {
            TimeText y = this;
            if (y != null)
            {
                if (obj != null)
                {
                    int num = y._tag;
                    int num2 = obj._tag;
                    if (num == num2)
                    {
                        if (y.Tag == 0)
                        {
                            Millis millis = (Millis)(object)y;
                            Millis millis2 = (Millis)(object)obj;
                            long item = millis.item;
                            long item2 = millis2.item;
                            // Yields -1, 0 or 1 without subtracting the longs, which could
                            // overflow. For 5 against 9 it gives 0 - 1 = -1.
                            return (item > item2 ? 1 : 0) - (item < item2 ? 1 : 0);
                        }
                        
                        return 0;
                    }
                    
                    // Tags are small, so subtracting them cannot overflow. Millis (0) against
                    // Unreadable (3) gives -3, and only the sign matters.
                    return num - num2;
                }
                
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Casts directly, so a non-TimeText argument throws InvalidCastException. A null argument
        /// takes the null branch of the typed overload.
        /// </summary>
        public int CompareTo(object obj){return CompareTo((TimeText)obj);}
        /// <summary>
        /// Same ordering as the typed overload. The comparer is ignored, and the cast throws for a
        /// non-TimeText argument.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            TimeText obj1 = (TimeText)obj;
            TimeText y = this;
            if (y != null)
            {
                if ((TimeText)obj != null)
                {
                    int num = y._tag;
                    int num2 = obj1._tag;
                    if (num == num2)
                    {
                        if (y.Tag == 0)
                        {
                            Millis millis = (Millis)(object)y;
                            Millis millis2 = (Millis)(object)obj1;
                            long item = millis.item;
                            long item2 = millis2.item;
                            return (item > item2 ? 1 : 0) - (item < item2 ? 1 : 0);
                        }
                        
                        return 0;
                    }
                    
                    return num - num2;
                }
                
                return 1;
            }
            else if ((TimeText)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Data-free cases hash to their tag, and a null receiver to 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            TimeText y = this;
            if (y != null)
            {
                int num = 0;
                if (y.Tag == 0)
                {
                    Millis millis = (Millis)(object)y;
                    num = 0;
                    int num2 = -1640531527;
                    long item = millis.item;
                    // Folds the long to 32 bits by XOR of its low and high halves and adds a fixed
                    // constant. Because num is 0, both shift terms add nothing. For item 5 the
                    // fold is 5, giving -1640531527 + 5 = -1640531522.
                    num = num2 + (((int)item ^ (int)(item >> 32)) + ((num << 6) + (num >> 2)));
                    return num;
                }
                
                return y._tag;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses F#'s generic equality comparer so the plain hash matches the structural one.
        /// </summary>
        public sealed override int GetHashCode(){return GetHashCode(LanguagePrimitives.GenericEqualityComparer);}
        /// <summary>
        /// Equal only for the same case, and for Millis only when the longs match. The comparer is
        /// not used.
        /// </summary>
        public bool Equals(TimeText obj, IEqualityComparer comp)
        {
            TimeText y = this;
            if (y != null)
            {
                if (obj != null)
                {
                    int num = y._tag;
                    int num2 = obj._tag;
                    if (num == num2)
                    {
                        if (y.Tag == 0)
                        {
                            Millis millis = (Millis)(object)y;
                            Millis millis2 = (Millis)(object)obj;
                            return millis.item == millis2.item;
                        }
                        
                        return true;
                    }
                    
                    return false;
                }
                
                return false;
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Anything that is not a TimeText, null included, is unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp){TimeText y = this;if(obj is TimeText x){return y.Equals(x,comp);}return false;}
        /// <summary>
        /// Typed equality with the same rule as the comparer overload.
        /// </summary>
        public bool Equals(TimeText obj)
        {
            TimeText y = this;
            if (y != null)
            {
                if (obj != null)
                {
                    int num = y._tag;
                    int num2 = obj._tag;
                    if (num == num2)
                    {
                        if (y.Tag == 0)
                        {
                            Millis millis = (Millis)(object)y;
                            Millis millis2 = (Millis)(object)obj;
                            return millis.item == millis2.item;
                        }
                        
                        return true;
                    }
                    
                    return false;
                }
                
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// Routes to the typed Equals so object-based and typed equality agree.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is TimeText x)
            {
                return Equals(x);
            }
            
            return false;
        }

        /// <summary>
        /// Internal, so values come only from NewMillis and the static data-free cases below.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TimeText))]
        internal TimeText(int _tag){this._tag = _tag;}

        /// <summary>
        /// Each data-free case is built once and reused, so every Unitless value is the same
        /// object.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal static readonly TimeText _unique_Unitless = new TimeText(1);

        [DebuggerNonUserCode]
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public static TimeText Unitless {[CompilationMapping(SourceConstructFlags.UnionCase, 1)][DebuggerNonUserCode] get{return _unique_Unitless;}}
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal static readonly TimeText _unique_CommaNotDecimal = new TimeText(2);

        [DebuggerNonUserCode]
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public static TimeText CommaNotDecimal {[CompilationMapping(SourceConstructFlags.UnionCase, 2)][DebuggerNonUserCode] get{return _unique_CommaNotDecimal;}}
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal static readonly TimeText _unique_Unreadable = new TimeText(3);

        [DebuggerNonUserCode]
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public static TimeText Unreadable {[CompilationMapping(SourceConstructFlags.UnionCase, 3)][DebuggerNonUserCode] get{return _unique_Unreadable;}}
        /// <summary>
        /// Case tests read the tag alone, with no cast.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public bool IsMillis{[DebuggerNonUserCode] get{return Tag == 0;}}
        [DebuggerNonUserCode]
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public bool IsUnitless{[DebuggerNonUserCode] get{return Tag == 1;}}
        [DebuggerNonUserCode]
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public bool IsCommaNotDecimal{[DebuggerNonUserCode] get{return Tag == 2;}}
        [DebuggerNonUserCode]
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public bool IsUnreadable{[DebuggerNonUserCode] get{return Tag == 3;}}
        /// <summary>
        /// The public way to build a Millis. Any long is accepted, negative values included.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static TimeText NewMillis(long item){return new Millis(item);}
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class TimeAxis : IEquatable<TimeAxis>, IStructuralEquatable, IComparable<TimeAxis>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Stores each of the eleven arguments as given, without validation or copying.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TimeAxis))]
        internal TimeAxis(string sourceId, string basis, string unit, FSharpOption<decimal> msPerUnit, FSharpList<decimal> samples, FSharpOption<decimal> every, string perception, FSharpOption<decimal> cell, string claimed, bool realTimeBacked, bool exact)
        {
            sourceId2 = sourceId;
            this.basis = basis;
            this.unit = unit;
            this.msPerUnit = msPerUnit;
            this.samples = samples;
            this.every = every;
            this.perception = perception;
            this.cell = cell;
            this.claimed = claimed;
            this.realTimeBacked = realTimeBacked;
            this.exact = exact;
        }

        /// <summary>
        /// Backing fields follow the record's field order 0 to 10 set by the CompilationMapping
        /// attributes on the properties. CompareTo reads the first two directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string sourceId2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string basis;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string unit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<decimal> msPerUnit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<decimal> samples;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<decimal> every;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string perception;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<decimal> cell;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string claimed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool realTimeBacked;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool exact;

        [CompilationMapping(SourceConstructFlags.Field, 0)]

        internal string SourceId {[DebuggerNonUserCode] get{return sourceId2;}}

        [CompilationMapping(SourceConstructFlags.Field, 1)]

        internal string Basis {[DebuggerNonUserCode] get{return basis;}}

        [CompilationMapping(SourceConstructFlags.Field, 2)]

        internal string Unit {[DebuggerNonUserCode] get{return unit;}}

        [CompilationMapping(SourceConstructFlags.Field, 3)]

        internal FSharpOption<decimal> MsPerUnit {[DebuggerNonUserCode] get{return msPerUnit;}}

        [CompilationMapping(SourceConstructFlags.Field, 4)]

        internal FSharpList<decimal> Samples {[DebuggerNonUserCode] get{return samples;}}

        [CompilationMapping(SourceConstructFlags.Field, 5)]

        internal FSharpOption<decimal> Every {[DebuggerNonUserCode] get{return every;}}

        [CompilationMapping(SourceConstructFlags.Field, 6)]

        internal string Perception {[DebuggerNonUserCode] get{return perception;}}

        [CompilationMapping(SourceConstructFlags.Field, 7)]

        internal FSharpOption<decimal> Cell {[DebuggerNonUserCode] get{return cell;}}

        [CompilationMapping(SourceConstructFlags.Field, 8)]

        internal string Claimed {[DebuggerNonUserCode] get{return claimed;}}

        [CompilationMapping(SourceConstructFlags.Field, 9)]

        internal bool RealTimeBacked {[DebuggerNonUserCode] get{return realTimeBacked;}}

        [CompilationMapping(SourceConstructFlags.Field, 10)]

        internal bool Exact {[DebuggerNonUserCode] get{return exact;}}

        /// <summary>
        /// Formats with the F# %A printer, listing every field.
        /// </summary>
        public override string ToString(){return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TimeAxis, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<HostIntake.TimeAxis, string>, Microsoft.FSharp.Core.Unit, string, string, HostIntake.TimeAxis>("%+A")).Invoke(this);}

        /// <summary>
        /// Orders by SourceId, then Basis, both compared ordinally. Only when both tie does it hand
        /// the remaining fields to HostIntake.CompareTimeAxesOrdered, with a null comparer. Equal
        /// sourceIds with bases "x" and "y" are decided on basis without calling the helper.
        /// </summary>
        public int CompareTo(TimeAxis obj)
        {
            TimeAxis y = this;
            if (y != null)
            {
                if (obj != null)
                {
                    int num;
                    // CompareOrdinal compares character codes, so "B" sorts before "a", and a null
                    // string sorts before any non-null one. It can return a difference larger than
                    // 1, so callers should rely only on the sign.
                    num = string.CompareOrdinal(y.sourceId2, obj.sourceId2);
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(y.basis, obj.basis);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        return HostIntake.CompareTimeAxesOrdered(y, obj, null);
                    }
                }
                
                // A non-null axis sorts after a null one.
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
