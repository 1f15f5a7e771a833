/*
 * Defines two record types for call-graph data: a node that carries owner, target, spans and
 * member lists, and an edge that ties two keys inside one owner work to an operator span. Both
 * have get-only properties set once in the constructor. Both give structural value semantics:
 * equality, ordering and hashing go field by field, so equal contents behave as the same key in
 * sorted or hashed collections. Ordering walks fields in declaration order, while hashing folds
 * them in reverse order. ToString uses F# %+A formatting.
 */
namespace Melronor.Core;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using global::Microsoft.FSharp.Collections;
using global::Microsoft.FSharp.Core;

/// <summary>
/// Instances with identical field contents are equal, compare as 0 and hash alike, whatever their
/// reference identity.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CallNodeSource : IEquatable<CallNodeSource>, IStructuralEquatable, IComparable<CallNodeSource>, IComparable, IStructuralComparable {
    /// <summary>
    /// SyntaxKey is the primary sort key: CompareTo looks at the later fields only when the
    /// SyntaxKey values are ordinally equal.
    /// </summary>
    public string SyntaxKey { get; }
    public string OwnerWorkUid { get; }
    public string OwnerPath { get; }
    public string OwnerSystem { get; }
    public string TargetRef { get; }
    public string TargetSource { get; }
    /// <summary>
    /// Lists take part in equality and ordering element by element, through FSharpList's structural
    /// interfaces.
    /// </summary>
    public FSharpList<CallReferenceSegment> TargetSegments { get; }
    public CallSourceSpan ReferenceSpan { get; }
    public CallSourceSpan Span { get; }
    public CallSourceSpan StatementSpan { get; }
    public FSharpList<CallMemberSource> Members { get; }
    /// <summary>
    /// Marks every field and property of the type as used, so trimming keeps them for the
    /// reflection-based %+A printer in ToString.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CallNodeSource))]
    public CallNodeSource(string syntaxKey, string ownerWorkUid, string ownerPath, string ownerSystem, string targetRef, string targetSource, FSharpList<CallReferenceSegment> targetSegments, CallSourceSpan referenceSpan, CallSourceSpan span, CallSourceSpan statementSpan, FSharpList<CallMemberSource> members) {
        this.SyntaxKey = syntaxKey;
        this.OwnerWorkUid = ownerWorkUid;
        this.OwnerPath = ownerPath;
        this.OwnerSystem = ownerSystem;
        this.TargetRef = targetRef;
        this.TargetSource = targetSource;
        this.TargetSegments = targetSegments;
        this.ReferenceSpan = referenceSpan;
        this.Span = span;
        this.StatementSpan = statementSpan;
        this.Members = members;
    }
    /// <summary>
    /// Meant for diagnostics: %+A prints each field by name, and the text format is not a parse
    /// contract.
    /// </summary>
    public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CallNodeSource, string>, Unit, string, string, CallNodeSource>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Lexicographic: the first non-zero field comparison is the result. Strings use
    /// CompareOrdinal, so they compare by UTF-16 code unit ("B" sorts before "a" because 0x42 &lt;
    /// 0x61), and a null string sorts before any non-null one. Lists and spans use GenericComparer.
    /// For example, SyntaxKey "a" against "b" returns a negative value and no later field is read.
    /// A null argument makes this instance sort after it (1).
    /// </summary>
    public int CompareTo(CallNodeSource obj) {
        return this == null ? obj == null ? 0 : -1 : obj == null ? 1 : string.CompareOrdinal(this.SyntaxKey, obj.SyntaxKey) switch {
            var c when c is not 0 => c,
            _ => string.CompareOrdinal(this.OwnerWorkUid, obj.OwnerWorkUid) switch {
                var c2 when c2 is not 0 => c2,
                _ => string.CompareOrdinal(this.OwnerPath, obj.OwnerPath) switch {
                    var c3 when c3 is not 0 => c3,
                    _ => string.CompareOrdinal(this.OwnerSystem, obj.OwnerSystem) switch {
                        var c4 when c4 is not 0 => c4,
                        _ => string.CompareOrdinal(this.TargetRef, obj.TargetRef) switch {
                            var c5 when c5 is not 0 => c5,
                            _ => string.CompareOrdinal(this.TargetSource, obj.TargetSource) switch {
                                var c6 when c6 is not 0 => c6,
                                _ => this.TargetSegments.CompareTo((object)obj.TargetSegments, LanguagePrimitives.GenericComparer) switch {
                                    var c7 when c7 is not 0 => c7,
                                    _ => this.ReferenceSpan.CompareTo((object)obj.ReferenceSpan, LanguagePrimitives.GenericComparer) switch {
                                        var c8 when c8 is not 0 => c8,
                                        _ => this.Span.CompareTo((object)obj.Span, LanguagePrimitives.GenericComparer) switch {
                                            var c9 when c9 is not 0 => c9,
                                            _ => this.StatementSpan.CompareTo((object)obj.StatementSpan, LanguagePrimitives.GenericComparer) switch {
                                                var c10 when c10 is not 0 => c10,
                                                _ => this.Members.CompareTo((object)obj.Members, LanguagePrimitives.GenericComparer),
                                            },
                                        },
                                    },
                                },
                            },
                        },
                    },
                },
            },
        };
    }
    /// <summary>
    /// The cast throws InvalidCastException when obj is a different type. A null obj casts to null,
    /// and the result is then 1.
    /// </summary>
    public int CompareTo(object obj) {
        return this.CompareTo((CallNodeSource)obj);
    }
    /// <summary>
    /// Keeps the same field order as the typed overload, but the caller's comparer reaches only the
    /// list and span fields. Strings stay ordinal whatever comp does.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
        CallNodeSource callNodeSource = (CallNodeSource)obj;
        return this == null ? callNodeSource == null ? 0 : -1 : callNodeSource == null ? 1 : string.CompareOrdinal(this.SyntaxKey, callNodeSource.SyntaxKey) switch {
            var c when c is not 0 => c,
            _ => string.CompareOrdinal(this.OwnerWorkUid, callNodeSource.OwnerWorkUid) switch {
                var c2 when c2 is not 0 => c2,
                _ => string.CompareOrdinal(this.OwnerPath, callNodeSource.OwnerPath) switch {
                    var c3 when c3 is not 0 => c3,
                    _ => string.CompareOrdinal(this.OwnerSystem, callNodeSource.OwnerSystem) switch {
                        var c4 when c4 is not 0 => c4,
                        _ => string.CompareOrdinal(this.TargetRef, callNodeSource.TargetRef) switch {
                            var c5 when c5 is not 0 => c5,
                            _ => string.CompareOrdinal(this.TargetSource, callNodeSource.TargetSource) switch {
                                var c6 when c6 is not 0 => c6,
                                _ => this.TargetSegments.CompareTo((object)callNodeSource.TargetSegments, comp) switch {
                                    var c7 when c7 is not 0 => c7,
                                    _ => this.ReferenceSpan.CompareTo((object)callNodeSource.ReferenceSpan, comp) switch {
                                        var c8 when c8 is not 0 => c8,
                                        _ => this.Span.CompareTo((object)callNodeSource.Span, comp) switch {
                                            var c9 when c9 is not 0 => c9,
                                            _ => this.StatementSpan.CompareTo((object)callNodeSource.StatementSpan, comp) switch {
                                                var c10 when c10 is not 0 => c10,
                                                _ => this.Members.CompareTo((object)callNodeSource.Members, comp),
                                            },
                                        },
                                    },
                                },
                            },
                        },
                    },
                },
            },
        };
    }
    /// <summary>
    /// Folds fields from Members back to SyntaxKey, the reverse of comparison order. Strings hash
    /// with their own GetHashCode and not with comp, and a null string adds 0. Equal fields always
    /// give equal hashes, which keeps this consistent with Equals.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        if (this == null) {
            return 0;
        }
        int hash = 0;
        hash = Combine(hash, this.Members.GetHashCode(comp));
        hash = Combine(hash, this.StatementSpan.GetHashCode(comp));
        hash = Combine(hash, this.Span.GetHashCode(comp));
        hash = Combine(hash, this.ReferenceSpan.GetHashCode(comp));
        hash = Combine(hash, this.TargetSegments.GetHashCode(comp));
        hash = Combine(hash, this.TargetSource?.GetHashCode() ?? 0);
        hash = Combine(hash, this.TargetRef?.GetHashCode() ?? 0);
        hash = Combine(hash, this.OwnerSystem?.GetHashCode() ?? 0);
        hash = Combine(hash, this.OwnerPath?.GetHashCode() ?? 0);
        hash = Combine(hash, this.OwnerWorkUid?.GetHashCode() ?? 0);
        hash = Combine(hash, this.SyntaxKey?.GetHashCode() ?? 0);
        return hash;
    }
    /// <summary>
    /// Mixes the running hash as (hash &lt;&lt; 6) + (hash &gt;&gt; 2) + value + constant, wrapping
    /// silently on overflow in the default unchecked context. The right shift is arithmetic, so a
    /// negative hash stays negative. Example: hash 0, value 5 gives -1640531522.
    /// </summary>
    private static int Combine(int hash, int value) {
        return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }
    /// <summary>
    /// Sends the parameterless hash through GenericEqualityComparer so that Dictionary and HashSet
    /// agree with Equals.
    /// </summary>
    public sealed override int GetHashCode() {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// String fields compare ordinally and case-sensitively. The lists and spans defer to comp. A
    /// null obj gives false.
    /// </summary>
    public bool Equals(CallNodeSource obj, IEqualityComparer comp) {
        return this != null ? obj != null && (string.Equals(this.SyntaxKey, obj.SyntaxKey) && string.Equals(this.OwnerWorkUid, obj.OwnerWorkUid) && string.Equals(this.OwnerPath, obj.OwnerPath) && string.Equals(this.OwnerSystem, obj.OwnerSystem) && string.Equals(this.TargetRef, obj.TargetRef) && string.Equals(this.TargetSource, obj.TargetSource) && this.TargetSegments.Equals((object)obj.TargetSegments, comp) && this.ReferenceSpan.Equals(obj.ReferenceSpan, comp) && this.Span.Equals(obj.Span, comp) && this.StatementSpan.Equals(obj.StatementSpan, comp) && this.Members.Equals((object)obj.Members, comp)) : obj == null;
    }
    /// <summary>
    /// Returns false for null or for any other type instead of throwing, unlike CompareTo(object).
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
        CallNodeSource callNodeSource = this;
        return obj is CallNodeSource a && callNodeSource.Equals(a, comp);
    }
    /// <summary>
    /// Compares lists with F# generic equality in its equivalence-relation mode, and spans with
    /// their own Equals. The comparer overload leaves that choice to the caller.
    /// </summary>
    public bool Equals(CallNodeSource obj) {
        return this != null ? obj != null && (string.Equals(this.SyntaxKey, obj.SyntaxKey) && string.Equals(this.OwnerWorkUid, obj.OwnerWorkUid) && string.Equals(this.OwnerPath, obj.OwnerPath) && string.Equals(this.OwnerSystem, obj.OwnerSystem) && string.Equals(this.TargetRef, obj.TargetRef) && string.Equals(this.TargetSource, obj.TargetSource) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<CallReferenceSegment>>(this.TargetSegments, obj.TargetSegments) && this.ReferenceSpan.Equals(obj.ReferenceSpan) && this.Span.Equals(obj.Span) && this.StatementSpan.Equals(obj.StatementSpan) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<CallMemberSource>>(this.Members, obj.Members)) : obj == null;
    }
    /// <summary>
    /// Object equality follows field contents, which matches the sealed GetHashCode override.
    /// </summary>
    public sealed override bool Equals(object obj) {
        return obj is CallNodeSource a && this.Equals(a);
    }
}
/// <summary>
/// Record with four fields: an owner work id, a source key, a target key and an operator span. Its
/// equality, ordering and hashing follow the same scheme as CallNodeSource.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CallEdgeSource : IEquatable<CallEdgeSource>, IStructuralEquatable, IComparable<CallEdgeSource>, IComparable, IStructuralComparable {
    public string OwnerWorkUid { get; }
    public string SourceKey { get; }
    public string TargetKey { get; }
    public CallSourceSpan OperatorSpan { get; }
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CallEdgeSource))]
    public CallEdgeSource(string ownerWorkUid, string sourceKey, string targetKey, CallSourceSpan operatorSpan) {
        this.OwnerWorkUid = ownerWorkUid;
        this.SourceKey = sourceKey;
        this.TargetKey = targetKey;
        this.OperatorSpan = operatorSpan;
    }
    public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CallEdgeSource, string>, Unit, string, string, CallEdgeSource>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Orders by OwnerWorkUid, then SourceKey, then TargetKey, then OperatorSpan. Sorting therefore
    /// groups edges by owner and then by source. For example, owner "w1" sorts before "w2" whatever
    /// the keys are, and within "w1" the source "a" sorts before "b".
    /// </summary>
    public int CompareTo(CallEdgeSource obj) {
        return this == null ? obj == null ? 0 : -1 : obj == null ? 1 : string.CompareOrdinal(this.OwnerWorkUid, obj.OwnerWorkUid) switch {
            var c when c is not 0 => c,
            _ => string.CompareOrdinal(this.SourceKey, obj.SourceKey) switch {
                var c2 when c2 is not 0 => c2,
                _ => string.CompareOrdinal(this.TargetKey, obj.TargetKey) switch {
                    var c3 when c3 is not 0 => c3,
                    _ => this.OperatorSpan.CompareTo((object)obj.OperatorSpan, LanguagePrimitives.GenericComparer),
                },
            },
        };
    }
    /// <summary>
    /// Throws InvalidCastException for a non-edge argument, and returns 1 for null.
    /// </summary>
    public int CompareTo(object obj) {
        return this.CompareTo((CallEdgeSource)obj);
    }
    /// <summary>
    /// Only OperatorSpan gets the caller's comparer; the three string fields always compare
    /// ordinally.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
        CallEdgeSource callEdgeSource = (CallEdgeSource)obj;
        return this == null ? callEdgeSource == null ? 0 : -1 : callEdgeSource == null ? 1 : string.CompareOrdinal(this.OwnerWorkUid, callEdgeSource.OwnerWorkUid) switch {
            var c when c is not 0 => c,
            _ => string.CompareOrdinal(this.SourceKey, callEdgeSource.SourceKey) switch {
                var c2 when c2 is not 0 => c2,
                _ => string.CompareOrdinal(this.TargetKey, callEdgeSource.TargetKey) switch {
                    var c3 when c3 is not 0 => c3,
                    _ => this.OperatorSpan.CompareTo((object)callEdgeSource.OperatorSpan, comp),
                },
            },
        };
    }
    /// <summary>
    /// Folds OperatorSpan first and OwnerWorkUid last. Each null key adds 0, so an edge whose three
    /// strings are all null hashes from the span alone.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        if (this == null) {
            return 0;
        }
        int hash = 0;
        hash = Combine(hash, this.OperatorSpan.GetHashCode(comp));
        hash = Combine(hash, this.TargetKey?.GetHashCode() ?? 0);
        hash = Combine(hash, this.SourceKey?.GetHashCode() ?? 0);
        hash = Combine(hash, this.OwnerWorkUid?.GetHashCode() ?? 0);
        return hash;
    }
    /// <summary>
    /// Same mixing as CallNodeSource.Combine; the two are kept separately, so a change in one does
    /// not reach the other.
    /// </summary>
    private static int Combine(int hash, int value) {
        return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }
    /// <summary>
    /// Uses GenericEqualityComparer so that the default hash matches the default Equals.
    /// </summary>
    public sealed override int GetHashCode() {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// All three keys must match ordinally, and the span comparison defers to comp.
    /// </summary>
    public bool Equals(CallEdgeSource obj, IEqualityComparer comp) {
        return this != null ? obj != null && (string.Equals(this.OwnerWorkUid, obj.OwnerWorkUid) && string.Equals(this.SourceKey, obj.SourceKey) && string.Equals(this.TargetKey, obj.TargetKey) && this.OperatorSpan.Equals(obj.OperatorSpan, comp)) : obj == null;
    }
    /// <summary>
    /// Type-safe entry point: any non-edge or null value gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
        CallEdgeSource callEdgeSource = this;
        return obj is CallEdgeSource a && callEdgeSource.Equals(a, comp);
    }
    /// <summary>
    /// Same field checks as the comparer overload, with the span compared by its own Equals.
    /// </summary>
    public bool Equals(CallEdgeSource obj) {
        return this != null ? obj != null && (string.Equals(this.OwnerWorkUid, obj.OwnerWorkUid) && string.Equals(this.SourceKey, obj.SourceKey) && string.Equals(this.TargetKey, obj.TargetKey) && this.OperatorSpan.Equals(obj.OperatorSpan)) : obj == null;
    }
    /// <summary>
    /// Sealed so that subclasses cannot break the pairing with GetHashCode.
    /// </summary>
    public sealed override bool Equals(object obj) {
        return obj is CallEdgeSource a && this.Equals(a);
    }
}
