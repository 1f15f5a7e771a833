/*
 * Defines three value types used by the assembly runtime: a four-case phase union and two records,
 * one for a work execution and one for a conveyor hop. All three use structural equality, hashing
 * and ordering instead of reference identity, so equal contents mean equal keys in dictionaries,
 * sets and sorted F# collections. Ordering compares string ids by ordinal character codes first.
 * After that, phases order by case number, hops by entry scan, and work executions with equal work
 * ids defer to PlantFeatures.AssemblyComparers. In every comparison a null argument ranks below
 * any instance and never equals one.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// A closed set of four phases where each case is a shared singleton whose only state is its
    /// tag. Equality, hashing and ordering all read that tag alone.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public sealed class SilsAssemblyPhase : IEquatable<SilsAssemblyPhase>, IStructuralEquatable, IComparable<SilsAssemblyPhase>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case number fixed at construction. It decides every comparison, so changing the numbers
        /// given to the singletons below would change how phases sort.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Singletons returned by the static case properties. The number passed here is the one
        /// CompareTo subtracts, so AwaitingMarriage (0) sorts before every other phase.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly SilsAssemblyPhase _unique_AssemblyAwaitingMarriage = new SilsAssemblyPhase(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly SilsAssemblyPhase _unique_AssemblyInProcess = new SilsAssemblyPhase(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly SilsAssemblyPhase _unique_AssemblyExitQualified = new SilsAssemblyPhase(2);

        /// <summary>
        /// Highest tag, so Exited sorts after every other phase.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly SilsAssemblyPhase _unique_AssemblyExited = new SilsAssemblyPhase(3);

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicNestedTypes|DynamicallyAccessedMemberTypes.NonPublicNestedTypes|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyPhase))]
        [DebuggerNonUserCode]
        internal SilsAssemblyPhase(int _tag)
        {
            this._tag = _tag;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static SilsAssemblyPhase AssemblyAwaitingMarriage
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_AssemblyAwaitingMarriage;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsAssemblyAwaitingMarriage
        {
            [DebuggerNonUserCode]
            get
            {
                // Tests the tag, not the reference, so it is true for any instance carrying tag 0.
                return Tag == 0;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static SilsAssemblyPhase AssemblyInProcess
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_AssemblyInProcess;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsAssemblyInProcess
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static SilsAssemblyPhase AssemblyExitQualified
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_AssemblyExitQualified;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsAssemblyExitQualified
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 2;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static SilsAssemblyPhase AssemblyExited
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_AssemblyExited;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsAssemblyExited
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 3;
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
            // Backs the DebuggerDisplay attribute on the class and uses its own F# format string,
            // separate from the one in ToString.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyPhase, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyPhase, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Renders the case through F# structured %A formatting, which prints the case name
            // rather than the numeric tag.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyPhase, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyPhase, string>, Unit, string, string, SilsAssemblyPhase>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsAssemblyPhase obj)
        {
            // Orders by tag difference: Exited against InProcess gives 3 - 1 = 2. Callers must
            // test only the sign, not for exactly 1 or -1. A null argument ranks below any
            // instance, giving 1.
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;
                    if (tag == tag2)
                    {
                        return 0;
                    }

                    // Tags here are at most 3, so this subtraction cannot overflow.
                    return tag - tag2;
                }

                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The cast has no type check, so an object of another type throws InvalidCastException.
        /// Null casts to null and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SilsAssemblyPhase)obj);
        }

        /// <summary>
        /// Structural comparison entry used by F# collections. The comparer is not consulted
        /// because a tag is a plain int, so results match CompareTo(SilsAssemblyPhase).
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyPhase silsAssemblyPhase = (SilsAssemblyPhase)obj;
            if (this != null)
            {
                if ((SilsAssemblyPhase)obj != null)
                {
                    int tag = _tag;
                    int tag2 = silsAssemblyPhase._tag;
                    if (tag == tag2)
                    {
                        return 0;
                    }

                    return tag - tag2;
                }

                return 1;
            }

            if ((SilsAssemblyPhase)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The hash is the tag itself, 0 to 3, so equal tags always give equal hashes, as Equals
        /// requires.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return _tag;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Routes through the structural overload with F#'s generic equality comparer, so both
            // hashing paths return the same value.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// True exactly when tags match. A null argument gives false, and comp is never read.
        /// </summary>
        public bool Equals(SilsAssemblyPhase obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;
                    return tag == tag2;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Unlike CompareTo(object), a null or a value of another type returns false here instead
        /// of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsAssemblyPhase silsAssemblyPhase = this;
            SilsAssemblyPhase silsAssemblyPhase2 = obj as SilsAssemblyPhase;
            if (silsAssemblyPhase2 != null)
            {
                return silsAssemblyPhase.Equals(silsAssemblyPhase2, comp);
            }

            return false;
        }

        public bool Equals(SilsAssemblyPhase obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;
                    return tag == tag2;
                }

                return false;
            }

            return obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            SilsAssemblyPhase silsAssemblyPhase = obj as SilsAssemblyPhase;
            if (silsAssemblyPhase != null)
            {
                return Equals(silsAssemblyPhase);
            }

            return false;
        }
    }

    /// <summary>
    /// Record holding a work id, an execution number, first and last scan values and a list of call
    /// exec id strings. Equality and hashing cover all five fields. Ordering is settled here only
    /// by work id, and the rest is left to PlantFeatures.AssemblyComparers.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class SilsAssemblyWorkExecution : IEquatable<SilsAssemblyWorkExecution>, IStructuralEquatable, IComparable<SilsAssemblyWorkExecution>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// May be null. Hashing treats null as 0, and ordinal comparison sorts a null id before any
        /// string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string workIdValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int execIdValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long firstScanValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long lastScanValue;

        /// <summary>
        /// F# list whose elements take part in equality and hashing. Two executions with the same
        /// ids in a different order are therefore not equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> callExecIdList;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string WorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return workIdValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int ExecId
        {
            [DebuggerNonUserCode]
            get
            {
                return execIdValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public long FirstScan
        {
            [DebuggerNonUserCode]
            get
            {
                return firstScanValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public long LastScan
        {
            [DebuggerNonUserCode]
            get
            {
                return lastScanValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<string> CallExecIds
        {
            [DebuggerNonUserCode]
            get
            {
                return callExecIdList;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyWorkExecution))]
        public SilsAssemblyWorkExecution(string workId, int execId, long firstScan, long lastScan, FSharpList<string> callExecIds)
        {
            workIdValue = workId;
            execIdValue = execId;
            firstScanValue = firstScan;
            lastScanValue = lastScan;
            callExecIdList = callExecIds;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyWorkExecution, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyWorkExecution, string>, Unit, string, string, SilsAssemblyWorkExecution>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsAssemblyWorkExecution obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // Work ids decide first, by ordinal character codes, so "A10" sorts before
                    // "A9" and upper and lower case differ. A nonzero result is returned
                    // unchanged, so only its sign means anything.
                    num = string.CompareOrdinal(workIdValue, obj.workIdValue);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }
                    
                    // On equal work ids, the order comes from
                    // PlantFeatures.AssemblyComparers.CompareWorkExecutions, given both records
                    // and null. The other four fields are not compared in this method.
                    return PlantFeatures.AssemblyComparers.CompareWorkExecutions(this, obj, null);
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
            // The unchecked cast throws InvalidCastException for another type, and null yields 1.
            return CompareTo((SilsAssemblyWorkExecution)obj);
        }

        /// <summary>
        /// Same work-id step as the typed CompareTo, but ties go to
        /// CompareWorkExecutionsWithComparer along with the caller's comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyWorkExecution silsAssemblyWorkExecution = (SilsAssemblyWorkExecution)obj;
            if (this != null)
            {
                if ((SilsAssemblyWorkExecution)obj != null)
                {
                    int num = string.CompareOrdinal(workIdValue, silsAssemblyWorkExecution.workIdValue);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    return PlantFeatures.AssemblyComparers.CompareWorkExecutionsWithComparer(comp, this, silsAssemblyWorkExecution, null);
                }

                return 1;
            }

            if ((SilsAssemblyWorkExecution)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds fields into a running value, last field first, as num = -1640531527 + (fieldHash +
        /// (num &lt;&lt; 6) + (num &gt;&gt; 2)). Starting from 0, the list hash goes in first and
        /// the work id hash last, so each step mixes in all earlier ones. Int additions wrap
        /// silently on overflow.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (callExecIdList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // A long is folded to 32 bits by XORing its low and high halves. For lastScan = 5
                // that is 5 ^ 0 = 5, and for 2^32 + 1 it is 1 ^ 1 = 0.
                num = -1640531527 + (((int)lastScanValue ^ (int)(lastScanValue >> 32)) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (((int)firstScanValue ^ (int)(firstScanValue >> 32)) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (execIdValue + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                string text = workIdValue;
                int num3;
                // A null work id contributes 0, consistent with Equals, where two null ids count
                // as equal.
                if (text == null)
                {
                    num3 = 0;
                }
                else
                {
                    object obj = text;
                    num3 = ((string)obj).GetHashCode();
                }

                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks fields in declaration order and stops at the first mismatch. The list, compared
        /// last, is the only field that receives the caller's comparer.
        /// </summary>
        public bool Equals(SilsAssemblyWorkExecution obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // string.Equals is ordinal and case-sensitive, consistent with the ordinal
                    // ordering, and two null ids count as equal.
                    if (string.Equals(workIdValue, obj.workIdValue))
                    {
                        if (execIdValue == obj.execIdValue)
                        {
                            if (firstScanValue == obj.firstScanValue)
                            {
                                if (lastScanValue == obj.lastScanValue)
                                {
                                    FSharpList<string> financial = callExecIdList;
                                    FSharpList<string> financial2 = obj.callExecIdList;
                                    return financial.Equals((object)financial2, comp);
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

            return obj == null;
        }

        /// <summary>
        /// A null or a value of another type returns false rather than throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsAssemblyWorkExecution silsAssemblyWorkExecution = this;
            SilsAssemblyWorkExecution silsAssemblyWorkExecution2 = obj as SilsAssemblyWorkExecution;
            if (silsAssemblyWorkExecution2 != null)
            {
                return silsAssemblyWorkExecution.Equals(silsAssemblyWorkExecution2, comp);
            }

            return false;
        }

        public bool Equals(SilsAssemblyWorkExecution obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(workIdValue, obj.workIdValue))
                    {
                        if (execIdValue == obj.execIdValue)
                        {
                            if (firstScanValue == obj.firstScanValue)
                            {
                                if (lastScanValue == obj.lastScanValue)
                                {
                                    // F# generic equality compares the two lists element by
                                    // element with no comparer argument.
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(callExecIdList, obj.callExecIdList);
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

            return obj == null;
        }

        /// <summary>
        /// Null or a different type gives false, so mixed collections can call this safely.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SilsAssemblyWorkExecution silsAssemblyWorkExecution = obj as SilsAssemblyWorkExecution;
            if (silsAssemblyWorkExecution != null)
            {
                return Equals(silsAssemblyWorkExecution);
            }

            return false;
        }
    }

    /// <summary>
    /// Record of a conveyor id and the scan value at which the hop was entered. Equality, hashing
    /// and ordering all use both fields, conveyor id first.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class SilsAssemblyConveyorHop : IEquatable<SilsAssemblyConveyorHop>, IStructuralEquatable, IComparable<SilsAssemblyConveyorHop>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// May be null. Ordinal comparison sorts null before any id, and hashing maps it to 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string conveyorIdValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long enteredAtScanValue;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string ConveyorId
        {
            [DebuggerNonUserCode]
            get
            {
                return conveyorIdValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public long EnteredAtScan
        {
            [DebuggerNonUserCode]
            get
            {
                return enteredAtScanValue;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyConveyorHop))]
        public SilsAssemblyConveyorHop(string conveyorId, long enteredAtScan)
        {
            conveyorIdValue = conveyorId;
            enteredAtScanValue = enteredAtScan;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsAssemblyConveyorHop, string>>(new PrintfFormat<FSharpFunc<SilsAssemblyConveyorHop, string>, Unit, string, string, SilsAssemblyConveyorHop>("%+A")).Invoke(this);
        }

        public int CompareTo(SilsAssemblyConveyorHop obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // Hops on different conveyors order by id alone, and the entry scan only
                    // breaks ties. So ("B", 1) and ("A", 9) sort with the "A" hop first.
                    num = string.CompareOrdinal(conveyorIdValue, obj.conveyorIdValue);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    genericComparer = LanguagePrimitives.GenericComparer;
                    long num2 = enteredAtScanValue;
                    long num3 = obj.enteredAtScanValue;
                    // The three-way test yields -1, 0 or 1 directly, without subtracting two longs
                    // whose difference might not fit an int. Comparing 0 with long.MaxValue gives
                    // -1.
                    return (num2 > num3) ? 1 : ((num2 < num3) ? (-1) : 0);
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
            // Unchecked cast: another type throws InvalidCastException, and null yields 1.
            return CompareTo((SilsAssemblyConveyorHop)obj);
        }

        /// <summary>
        /// The comparer argument is ignored because the fields are a string and a long, so results
        /// match the typed CompareTo.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyConveyorHop silsAssemblyConveyorHop = (SilsAssemblyConveyorHop)obj;
            if (this != null)
            {
                if ((SilsAssemblyConveyorHop)obj != null)
                {
                    int num = string.CompareOrdinal(conveyorIdValue, silsAssemblyConveyorHop.conveyorIdValue);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    long num2 = enteredAtScanValue;
                    long num3 = silsAssemblyConveyorHop.enteredAtScanValue;
                    return (num2 > num3) ? 1 : ((num2 < num3) ? (-1) : 0);
                }

                return 1;
            }

            if ((SilsAssemblyConveyorHop)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Same mixing as the work execution hash, over two fields: entry scan first, then conveyor
        /// id.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Starting from 0, a hop entered at scan 7 gives num = -1640531527 + 7 =
                // -1640531520 before the id hash is mixed in.
                num = -1640531527 + (((int)enteredAtScanValue ^ (int)(enteredAtScanValue >> 32)) + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                string text = conveyorIdValue;
                int num3;
                if (text == null)
                {
                    num3 = 0;
                }
                else
                {
                    object obj = text;
                    num3 = ((string)obj).GetHashCode();
                }

                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// True only when ids match ordinally and the entry scans are equal. comp is never read.
        /// </summary>
        public bool Equals(SilsAssemblyConveyorHop obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(conveyorIdValue, obj.conveyorIdValue))
                    {
                        return enteredAtScanValue == obj.enteredAtScanValue;
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// A null or a value of another type returns false instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsAssemblyConveyorHop silsAssemblyConveyorHop = this;
            SilsAssemblyConveyorHop silsAssemblyConveyorHop2 = obj as SilsAssemblyConveyorHop;
            if (silsAssemblyConveyorHop2 != null)
            {
                return silsAssemblyConveyorHop.Equals(silsAssemblyConveyorHop2, comp);
            }

            return false;
        }

        /// <summary>
        /// Same test as the comparer overload, so the two equality paths always agree.
        /// </summary>
        public bool Equals(SilsAssemblyConveyorHop obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(conveyorIdValue, obj.conveyorIdValue))
                    {
                        return enteredAtScanValue == obj.enteredAtScanValue;
                    }

                    return false;
                }

                return false;
            }

            return obj == null;
        }

        /// <summary>
        /// Null or a different type gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SilsAssemblyConveyorHop silsAssemblyConveyorHop = obj as SilsAssemblyConveyorHop;
            if (silsAssemblyConveyorHop != null)
            {
                return Equals(silsAssemblyConveyorHop);
            }

            return false;
        }
    }
}
