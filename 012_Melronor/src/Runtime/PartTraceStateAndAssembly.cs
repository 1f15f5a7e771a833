/*
 * Defines two immutable F#-style record types that carry trace root identifiers. One pairs a root
 * id with lists of logical host work ids and descendant root ids; the other pairs a root id with a
 * list of child root ids. Both give structural equality, hashing and ordering over all their
 * fields, so instances behave as values in sets, maps and sorted collections. Ordering checks the
 * fields in declaration order and stops at the first difference, while hashing folds the fields in
 * reverse order. The comparer-taking overloads pass the supplied comparer into the list
 * operations; the others use the F# generic comparer or F# generic equality.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime {
    /// <summary>
    /// Record of a trace root id together with the logical host work ids and descendant root ids
    /// tied to it; two instances are equal or ordered by all three fields, not by reference.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PartTraceTokenState : IEquatable<PartTraceTokenState>, IStructuralEquatable, IComparable<PartTraceTokenState>, IComparable, IStructuralComparable {
        /// <summary>
        /// Backing fields are hidden from the debugger so only the properties below show; all three
        /// are readonly and set once in the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int traceRootId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> hostWorkIds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<int> descendantIds;

        /// <summary>
        /// The Field index on each property gives its position in the record, which is also the
        /// order CompareTo checks the fields in.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int RootId {
            [DebuggerNonUserCode]
            get {
                return traceRootId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<string> LogicalHostWorkIds {
            [DebuggerNonUserCode]
            get {
                return hostWorkIds;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpList<int> DescendantRootIds {
            [DebuggerNonUserCode]
            get {
                return descendantIds;
            }
        }

        /// <summary>
        /// Keeps all properties and fields of this type from being trimmed, so reflection-based
        /// code such as the %A formatting in ToString still finds them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields, typeof(PartTraceTokenState))]
        public PartTraceTokenState(int rootId, FSharpList<string> logicalHostWorkIds, FSharpList<int> descendantRootIds) {
            // The lists are stored as given without copying; F# lists are immutable, so sharing
            // them with the caller cannot change this record later. Null lists are accepted here,
            // but hashing and the comparer overloads call instance methods on them, so they rely
            // on non-null lists; an empty list is FSharpList.Empty.
            traceRootId = rootId;
            hostWorkIds = logicalHostWorkIds;
            descendantIds = descendantRootIds;
        }

        /// <summary>
        /// %+A prints the record with its field names and values through F# structured formatting,
        /// so the output changes if fields are added or renamed.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PartTraceTokenState, string>>(
                new PrintfFormat<FSharpFunc<PartTraceTokenState, string>, Unit, string, string, PartTraceTokenState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by RootId, then LogicalHostWorkIds, then DescendantRootIds, and returns at the
        /// first field that differs; the lists compare element by element under the F# generic
        /// comparer. A null argument ranks below this instance, so the method returns 1.
        /// </summary>
        public int CompareTo(PartTraceTokenState obj) {
            if (this != null) {
                if (obj != null) {
                    int e;
                    IComparer comparer = LanguagePrimitives.GenericComparer;
                    int num = RootId;
                    int otherRootId = obj.RootId;
                    // Builds -1, 0 or 1 from two comparisons instead of subtracting, so extreme
                    // ids cannot overflow; for RootId 5 against 9 it gives 0 - 1 = -1.
                    e = ((num > otherRootId) ? 1 : 0) - ((num < otherRootId) ? 1 : 0);
                    if (e < 0) {
                        return e;
                    }
                    if (e > 0) {
                        return e;
                    }
                    // Reassigned to the same generic comparer before each list comparison; the
                    // value does not change between fields.
                    comparer = LanguagePrimitives.GenericComparer;
                    FSharpList<string> thisHostWorkIds = LogicalHostWorkIds;
                    FSharpList<string> otherHostWorkIds = obj.LogicalHostWorkIds;
                    // Reached only when the root ids are equal; for example ["a"] against ["a";
                    // "b"] is negative because the shorter list is a prefix of the longer one.
                    num = thisHostWorkIds.CompareTo((object)otherHostWorkIds, comparer);
                    if (num < 0) {
                        return num;
                    }
                    if (num > 0) {
                        return num;
                    }
                    comparer = LanguagePrimitives.GenericComparer;
                    FSharpList<int> thisDescendantIds = DescendantRootIds;
                    FSharpList<int> otherDescendantIds = obj.DescendantRootIds;
                    // Last tie-breaker, so its result is returned directly, including 0 when all
                    // three fields match.
                    return thisDescendantIds.CompareTo((object)otherDescendantIds, comparer);
                }
                return 1;
            }
            if (obj != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Casts and delegates to the typed overload; a non-null object of another type throws
        /// InvalidCastException from the cast, while null passes through as a null record.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((PartTraceTokenState)obj);
        }

        /// <summary>
        /// Same field order as the typed overload, but both list comparisons use the caller's
        /// comparer, so the structural comparison of an enclosing container can pass its own
        /// comparer down.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            PartTraceTokenState other = (PartTraceTokenState)obj;
            if (this != null) {
                if ((PartTraceTokenState)obj != null) {
                    int cost;
                    int num = RootId;
                    int rootId = other.RootId;
                    cost = ((num > rootId) ? 1 : 0) - ((num < rootId) ? 1 : 0);
                    if (cost < 0) {
                        return cost;
                    }
                    if (cost > 0) {
                        return cost;
                    }
                    FSharpList<string> thisHostWorkIds = LogicalHostWorkIds;
                    FSharpList<string> logicalHostWorkIds = other.LogicalHostWorkIds;
                    num = thisHostWorkIds.CompareTo((object)logicalHostWorkIds, comp);
                    if (num < 0) {
                        return num;
                    }
                    if (num > 0) {
                        return num;
                    }
                    FSharpList<int> thisDescendantIds = DescendantRootIds;
                    FSharpList<int> descendantRootIds = other.DescendantRootIds;
                    return thisDescendantIds.CompareTo((object)descendantRootIds, comp);
                }
                return 1;
            }
            if ((PartTraceTokenState)obj != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds the fields into one int, starting from 0 with DescendantRootIds, then
        /// LogicalHostWorkIds, then RootId. Each step adds the field hash, the constant and a
        /// shifted copy of the running value, and the arithmetic wraps silently on overflow in the
        /// default unchecked context.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                int num = 0;
                // With num at 0 the shift term is 0, so the first step is just the constant plus
                // the descendant list hash; if the running value were 64, the next step would add
                // (64 << 6) + (64 >> 2) = 4096 + 16 = 4112.
                num = -1640531527 + DescendantRootIds.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + LogicalHostWorkIds.GetHashCode(comp) + ((num << 6) + (num >> 2));
                // RootId is added as its own value, since an int's hash is the int itself.
                num = -1640531527 + RootId + ((num << 6) + (num >> 2));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Uses the F# generic equality comparer so the hash agrees with
        /// Equals(PartTraceTokenState), which compares the same three fields.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equal only when RootId matches and both lists are equal under the supplied comparer,
        /// checked in that order so the list walks are skipped when the ids differ.
        /// </summary>
        public bool Equals(PartTraceTokenState obj, IEqualityComparer comp) {
            if (this != null) {
                if (obj != null) {
                    if (RootId == obj.RootId) {
                        FSharpList<string> thisHostWorkIds = LogicalHostWorkIds;
                        FSharpList<string> logicalHostWorkIds = obj.LogicalHostWorkIds;
                        if (thisHostWorkIds.Equals((object)logicalHostWorkIds, comp)) {
                            FSharpList<int> thisDescendantIds = DescendantRootIds;
                            FSharpList<int> descendantRootIds = obj.DescendantRootIds;
                            return thisDescendantIds.Equals((object)descendantRootIds, comp);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// A null or differently typed argument fails the pattern match and yields false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            PartTraceTokenState self = this;
            if (obj is PartTraceTokenState other) {
                return self.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses F# generic equality for the lists, which compares them element by element.
        /// </summary>
        public bool Equals(PartTraceTokenState obj) {
            if (this != null) {
                if (obj != null) {
                    if (RootId == obj.RootId) {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(LogicalHostWorkIds, obj.LogicalHostWorkIds)) {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(DescendantRootIds, obj.DescendantRootIds);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        public sealed override bool Equals(object obj) {
            if (obj is PartTraceTokenState other) {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Record of a root id and the root ids of its children, with the same structural equality,
    /// hashing and field-by-field ordering as the token state record, but over two fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PartTraceAssembly : IEquatable<PartTraceAssembly>, IStructuralEquatable, IComparable<PartTraceAssembly>, IComparable, IStructuralComparable {
        /// <summary>
        /// Hidden backing fields, set once by the constructor and exposed through RootId and
        /// ChildRootIds.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int assemblyRootId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<int> childIds;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int RootId {
            [DebuggerNonUserCode]
            get {
                return assemblyRootId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<int> ChildRootIds {
            [DebuggerNonUserCode]
            get {
                return childIds;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields, typeof(PartTraceAssembly))]
        public PartTraceAssembly(int rootId, FSharpList<int> childRootIds) {
            // Stores the child list reference as given; hashing and the comparer overloads call
            // instance methods on it, so they rely on a non-null list, and an empty list is
            // FSharpList.Empty.
            assemblyRootId = rootId;
            childIds = childRootIds;
        }

        /// <summary>
        /// Prints RootId and ChildRootIds with their field names through F# %+A formatting.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PartTraceAssembly, string>>(
                new PrintfFormat<FSharpFunc<PartTraceAssembly, string>, Unit, string, string, PartTraceAssembly>("%+A")).Invoke(this);
        }

        /// <summary>
        /// RootId decides first, and ChildRootIds are compared element by element only on a tie, so
        /// RootId 3 with [9] sorts before RootId 4 with []. A null argument returns 1.
        /// </summary>
        public int CompareTo(PartTraceAssembly obj) {
            if (this != null) {
                if (obj != null) {
                    int e;
                    IComparer comparer = LanguagePrimitives.GenericComparer;
                    int num = RootId;
                    int otherRootId = obj.RootId;
                    // A sign-only result avoids the overflow that subtracting ids such as
                    // int.MinValue and int.MaxValue would cause.
                    e = ((num > otherRootId) ? 1 : 0) - ((num < otherRootId) ? 1 : 0);
                    if (e < 0) {
                        return e;
                    }
                    if (e > 0) {
                        return e;
                    }
                    comparer = LanguagePrimitives.GenericComparer;
                    FSharpList<int> thisChildIds = ChildRootIds;
                    FSharpList<int> otherChildIds = obj.ChildRootIds;
                    return thisChildIds.CompareTo((object)otherChildIds, comparer);
                }
                return 1;
            }
            if (obj != null) {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj) {
            return CompareTo((PartTraceAssembly)obj);
        }

        /// <summary>
        /// Passes the caller's comparer into the ChildRootIds comparison; a non-null argument of
        /// another type throws InvalidCastException at the cast, before the null checks run.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            PartTraceAssembly other = (PartTraceAssembly)obj;
            if (this != null) {
                if ((PartTraceAssembly)obj != null) {
                    int e;
                    int num = RootId;
                    int rootId = other.RootId;
                    e = ((num > rootId) ? 1 : 0) - ((num < rootId) ? 1 : 0);
                    if (e < 0) {
                        return e;
                    }
                    if (e > 0) {
                        return e;
                    }
                    FSharpList<int> thisChildIds = ChildRootIds;
                    FSharpList<int> childRootIds = other.ChildRootIds;
                    return thisChildIds.CompareTo((object)childRootIds, comp);
                }
                return 1;
            }
            if ((PartTraceAssembly)obj != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Two-step version of the token state hash: ChildRootIds first from a zero start, then
        /// RootId mixed with the constant and the shifted running value.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                int num = 0;
                num = -1640531527 + ChildRootIds.GetHashCode(comp) + ((num << 6) + (num >> 2));
                // The first step's result feeds the shifts here, so two records with the same
                // RootId but different child lists differ already after the first step and usually
                // in the final hash.
                num = -1640531527 + RootId + ((num << 6) + (num >> 2));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Built with the same generic equality comparer that F# equality uses, so equal records
        /// get equal hashes.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares RootId first and the child lists only when the ids match, using the supplied
        /// comparer for the list.
        /// </summary>
        public bool Equals(PartTraceAssembly obj, IEqualityComparer comp) {
            if (this != null) {
                if (obj != null) {
                    if (RootId == obj.RootId) {
                        FSharpList<int> thisChildIds = ChildRootIds;
                        FSharpList<int> childRootIds = obj.ChildRootIds;
                        return thisChildIds.Equals((object)childRootIds, comp);
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Null or another type gives false rather than throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            PartTraceAssembly self = this;
            if (obj is PartTraceAssembly other) {
                return self.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Parameterless equality over RootId and ChildRootIds, using F# generic equality for the
        /// list.
        /// </summary>
        public bool Equals(PartTraceAssembly obj) {
            if (this != null) {
                if (obj != null) {
                    if (RootId == obj.RootId) {
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ChildRootIds, obj.ChildRootIds);
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        public sealed override bool Equals(object obj) {
            if (obj is PartTraceAssembly other) {
                return Equals(other);
            }
            return false;
        }
    }
}
