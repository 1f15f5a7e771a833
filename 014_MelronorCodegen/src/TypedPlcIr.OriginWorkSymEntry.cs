/*
 * Holds small F# function objects and record types for typed PLC code generation: predicates and a
 * selector over IrWork and EndpointItem values, an exception carrying one string, two binary
 * ScalarExpression combiners, the SymEntry record, and label closures. Each closure class derives
 * from an F# function type, so F# collection functions can call its Invoke directly. Stateless
 * closures expose one shared Instance. The others hold the map, set or function given to their
 * constructor and read it on every call. The label classes come in pairs: an outer closure applies
 * a curried string-to-int-to-string function to its text and wraps the returned function in a
 * forwarding int closure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        internal sealed partial class IsUnboundOriginWork : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// True only for an origin work whose CallBindings list is empty, since an F# list's
            /// TailOrNull is null only on the empty node. A non-origin work gives false whatever
            /// its bindings.
            /// </summary>
            public override bool Invoke(IrWork w)
            {
                if (w.IsOriginWork)
                {
                    return w.CallBindings.TailOrNull is null;
                }

                return false;
            }
            /// <summary>
            /// The class has no fields, so one shared instance serves every caller.
            /// </summary>
            internal static readonly IsUnboundOriginWork Instance = new IsUnboundOriginWork();
        }

        [Serializable]
        internal sealed class NonOriginWorkLookup : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Map from work id to work, read on every Invoke; the constructor stores the given
            /// map.
            /// </summary>
            public FSharpMap<string, IrWork> workById;
            [DebuggerNonUserCode]
            internal NonOriginWorkLookup(FSharpMap<string, IrWork> workById)
            {
                this.workById = workById;
            }
            public override bool Invoke(string wid)
            {
                // TryFind returns null for None, so an id missing from the map takes the else
                // branch.
                FSharpOption<IrWork> matchValue = MapModule.TryFind<string, IrWork>(wid, workById);
                if (matchValue is not null)
                {
                    FSharpOption<IrWork> found = matchValue;
                    IrWork work = found.Value;
                    // A known id counts only when its work is not an origin work. An unknown id
                    // also gives false, so the two cases read the same to the caller.
                    return !work.IsOriginWork;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Unlike IsUnboundOriginWork, this predicate ignores call bindings and tests only
        /// IsOriginWork.
        /// </summary>
        [Serializable]
        internal sealed class OriginWorkChecker : FSharpFunc<IrWork, bool>
        {
            [DebuggerNonUserCode]
            internal OriginWorkChecker()
            {
            }
            public override bool Invoke(IrWork w)
            {
                return w.IsOriginWork;
            }
            internal static readonly OriginWorkChecker Instance = new OriginWorkChecker();
        }

        [Serializable]
        internal sealed class EndpointInSetMatcher : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// Membership is checked when Invoke runs, so items added to this HashSet after
            /// construction are seen by later calls.
            /// </summary>
            public HashSet<string> reach;
            [DebuggerNonUserCode]
            internal EndpointInSetMatcher(HashSet<string> reach)
            {
                this.reach = reach;
            }
            public override bool Invoke(EndpointItem s)
            {
                // Lookup uses the comparer the HashSet was built with; the Ref value alone decides
                // the match.
                return reach.Contains(s.Ref);
            }
        }

        [Serializable]
        internal sealed class ReachableEndpointSetFilter : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// FSharpSet is immutable, so for a given Ref this filter gives the same answer on
            /// every call.
            /// </summary>
            public FSharpSet<string> reach;
            [DebuggerNonUserCode]
            internal ReachableEndpointSetFilter(FSharpSet<string> reach)
            {
                this.reach = reach;
            }
            public override bool Invoke(EndpointItem s)
            {
                // Same test as EndpointInSetMatcher, but F# set membership uses the set's own
                // ordering of strings rather than hashing.
                return reach.Contains(s.Ref);
            }
        }

        [Serializable]
        internal sealed class WorkIdSelector3 : FSharpFunc<IrWork, string>
        {
            [DebuggerNonUserCode]
            internal WorkIdSelector3()
            {
            }
            /// <summary>
            /// Projects a work to its Id, for mapping work lists to id lists or keying by id.
            /// </summary>
            public override string Invoke(IrWork w)
            {
                return w.Id;
            }
            internal static readonly WorkIdSelector3 Instance = new WorkIdSelector3();
        }

        [Serializable]
        internal sealed class TouchedPassiveWorkFilter : FSharpFunc<IrWork, bool>
        {
            public HashSet<string> touched;
            [DebuggerNonUserCode]
            internal TouchedPassiveWorkFilter(HashSet<string> touched)
            {
                this.touched = touched;
            }
            /// <summary>
            /// A work passes only if all three hold: its SystemKind equals PassiveSystem,
            /// InitialFinished is true, and it is not an origin work. Its Id must also be in the
            /// touched set.
            /// </summary>
            public override bool Invoke(IrWork w)
            {
                SystemKind kind = w.SystemKind;
                SystemKind passive = SystemKind.PassiveSystem;
                // The cheap field checks come first, so the set lookup runs only for candidate
                // works. For example, a passive, finished, non-origin work with Id "W1" passes
                // when touched holds "W1". The same work with InitialFinished false returns false
                // without a lookup.
                if (kind.Equals(passive, LanguagePrimitives.GenericEqualityComparer) && w.InitialFinished && !w.IsOriginWork)
                {
                    return touched.Contains(w.Id);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Exception with a single string payload. Equality and hashing look only at Data0, not at
        /// message, stack trace or inner exception.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Exception)]
        public class NumericProfileUnsupported : Exception, IStructuralEquatable
        {
            internal string data0;
            public NumericProfileUnsupported(string data0)
            {
                this.data0 = data0;
                return;
            }
            /// <summary>
            /// The parameterless form leaves Data0 null. Null payloads hash to the bare constant
            /// and compare equal to each other.
            /// </summary>
            public NumericProfileUnsupported() : this(null)
            {
            }
            protected NumericProfileUnsupported(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string Data0
            {
                get
                {
                    return data0;
                }
            }
            public override string Message
            {
                get
                {
                    // Message is the "%+A" structured rendering of the whole exception value, so
                    // it shows the Data0 payload.
                    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NumericProfileUnsupported, string>>(new PrintfFormat<FSharpFunc<NumericProfileUnsupported, string>, Unit, string, string, NumericProfileUnsupported>("%+A")).Invoke(this);
                }
            }
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this is not null)
                {
                    int hash = 0;
                    NumericProfileUnsupported x = (NumericProfileUnsupported)this;
                    // hash is always 0 here, so both shift terms add nothing. The result is
                    // -1640531527 plus Data0's string hash, or the constant alone when Data0 is
                    // null. String hashes in .NET vary between process runs, so these values
                    // should not be persisted.
                    int hash_1 = -1640531527 + ((x.Data0 is null) ? 0 : x.Data0.GetHashCode()) + ((hash << 6) + (hash >> 2));
                    return hash_1;
                }
                else
                {
                    return 0;
                }
            }
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            public bool Equals(Exception obj, IEqualityComparer comp)
            {
                if (this is not null)
                {
                    // True only when obj is also a NumericProfileUnsupported whose Data0 matches
                    // by ordinal string equality. A null obj or another exception type gives
                    // false.
                    return (obj is not null) ? (obj is NumericProfileUnsupported ? string.Equals(((NumericProfileUnsupported)this).Data0, ((NumericProfileUnsupported)obj).Data0) : false) : false;
                }
                else
                {
                    return obj is null;
                }
            }
            public bool Equals(object obj, IEqualityComparer comp)
            {
                // A non-Exception argument becomes null through the as-cast and so compares
                // unequal.
                return Equals(obj as Exception, comp);
            }
            public bool Equals(Exception obj)
            {
                if (this is not null)
                {
                    return (obj is not null) ? (obj is NumericProfileUnsupported ? string.Equals(((NumericProfileUnsupported)this).Data0, ((NumericProfileUnsupported)obj).Data0) : false) : false;
                }
                else
                {
                    return obj is null;
                }
            }
            public override bool Equals(object obj)
            {
                // Routes through the Exception overload, so both object overloads share the same
                // Data0-only rule.
                return Equals(obj as Exception);
            }
        }

        /// <summary>
        /// Two-argument closure built on OptimizedClosures, so F# callers such as folds can pass
        /// both operands in one Invoke instead of a curried chain. It forwards to sAnd.
        /// </summary>
        [Serializable]
        internal sealed class AndCombiner : OptimizedClosures.FSharpFunc<ScalarExpression, ScalarExpression, ScalarExpression>
        {
            [DebuggerNonUserCode]
            internal AndCombiner()
            {
            }
            public override ScalarExpression Invoke(ScalarExpression a, ScalarExpression b)
            {
                return sAnd(a, b);
            }
            internal static readonly AndCombiner Instance = new AndCombiner();
        }

        /// <summary>
        /// Same two-argument shape as AndCombiner, forwarding each pair to SimplifyOr.
        /// </summary>
        [Serializable]
        internal sealed class OrCombiner : OptimizedClosures.FSharpFunc<ScalarExpression, ScalarExpression, ScalarExpression>
        {
            [DebuggerNonUserCode]
            internal OrCombiner()
            {
            }
            public override ScalarExpression Invoke(ScalarExpression a, ScalarExpression b)
            {
                return SimplifyOr(a, b);
            }
            internal static readonly OrCombiner Instance = new OrCombiner();
        }

        /// <summary>
        /// Immutable six-field record with structural equality, hashing and ordering. Equality
        /// compares every field. Ordering compares QualifiedName first and leaves ties to
        /// CompareSymEntries.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.NonPublicRepresentation | SourceConstructFlags.RecordType)]
        internal sealed class SymEntry : IEquatable<SymEntry>, IStructuralEquatable, IComparable<SymEntry>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string qualifiedName;
            /// <summary>
            /// Backs the Scope property; the constructor parameter that fills it is named scope.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string scope2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string name;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string category;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ScalarKind originalKind;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string plcSnapSymbol;
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string QualifiedName
            {
                [DebuggerNonUserCode]
                get
                {
                    return qualifiedName;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal string Scope
            {
                [DebuggerNonUserCode]
                get
                {
                    return scope2;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal string Name
            {
                [DebuggerNonUserCode]
                get
                {
                    return name;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal string Category
            {
                [DebuggerNonUserCode]
                get
                {
                    return category;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal ScalarKind OriginalKind
            {
                [DebuggerNonUserCode]
                get
                {
                    return originalKind;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            internal string PlcSnapSymbol
            {
                [DebuggerNonUserCode]
                get
                {
                    return plcSnapSymbol;
                }
            }
            /// <summary>
            /// DynamicDependency keeps all fields and properties under trimming. ToString's "%+A"
            /// formatting reads them by reflection.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SymEntry))]
            internal SymEntry(string qualifiedName, string scope, string name, string category, ScalarKind originalKind, string plcSnapSymbol)
            {
                this.qualifiedName = qualifiedName;
                scope2 = scope;
                this.name = name;
                this.category = category;
                this.originalKind = originalKind;
                this.plcSnapSymbol = plcSnapSymbol;
                return;
            }
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SymEntry, string>>(new PrintfFormat<FSharpFunc<SymEntry, string>, Unit, string, string, SymEntry>("%+A")).Invoke(this);
            }
            public int CompareTo(SymEntry obj)
            {
                if (this is not null)
                {
                    if (obj is not null)
                    {
                        // Ordinal comparison of qualifiedName settles most orders alone. "A.x"
                        // against "B.x" returns a negative number at once, and only equal names
                        // are passed on to CompareSymEntries.
                        int num = string.CompareOrdinal(qualifiedName, obj.qualifiedName);
                        return (num < 0) ? num : ((num > 0) ? num : CompareSymEntries(this, obj, null));
                    }
                    else
                    {
                        // A non-null entry sorts after null. Two nulls compare as 0 in the branch
                        // below.
                        return 1;
                    }
                }
                else
                {
                    return (obj is null) ? 0 : (-1);
                }
            }
            public int CompareTo(object obj)
            {
                // The direct cast throws InvalidCastException for a non-SymEntry argument. A null
                // argument casts fine and ends in the "greater than null" result.
                return CompareTo((SymEntry)obj);
            }
            public int CompareTo(object obj, IComparer comp)
            {
                SymEntry x = (SymEntry)obj;
                if (this is not null)
                {
                    if (x is not null)
                    {
                        int num = string.CompareOrdinal(qualifiedName, x.qualifiedName);
                        // Same order as the typed CompareTo, but on a qualifiedName tie the
                        // supplied comparer is passed to CompareSymEntriesWith.
                        return (num < 0) ? num : ((num > 0) ? num : CompareSymEntriesWith(comp, this, x, null));
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return (x is null) ? 0 : (-1);
                }
            }
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this is not null)
                {
                    // Hash is computed by HashSymEntry. It has to agree with Equals, so that
                    // entries equal on all six fields hash alike in dictionaries and sets.
                    return HashSymEntry(comp, this, null);
                }
                else
                {
                    return 0;
                }
            }
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            internal bool Equals(SymEntry obj, IEqualityComparer comp)
            {
                if (this is not null)
                {
                    // Strings use ordinal equality and the chain stops at the first mismatch. Only
                    // originalKind receives the comparer, through its own structural Equals.
                    return (obj is not null) ? (string.Equals(qualifiedName, obj.qualifiedName) && (string.Equals(scope2, obj.scope2) && (string.Equals(name, obj.name) && (string.Equals(category, obj.category) && (originalKind.Equals(obj.originalKind, comp) && string.Equals(plcSnapSymbol, obj.plcSnapSymbol)))))) : false;
                }
                else
                {
                    return obj is null;
                }
            }
            public bool Equals(object obj, IEqualityComparer comp)
            {
                // Anything that is not a SymEntry, including null, is unequal.
                return (obj as SymEntry) is SymEntry other && Equals(other, comp);
            }
            public bool Equals(SymEntry obj)
            {
                if (this is not null)
                {
                    // Same field-by-field test as the comparer overload, but originalKind uses its
                    // default Equals.
                    return (obj is not null) ? (string.Equals(qualifiedName, obj.qualifiedName) && (string.Equals(scope2, obj.scope2) && (string.Equals(name, obj.name) && (string.Equals(category, obj.category) && (originalKind.Equals(obj.originalKind) && string.Equals(plcSnapSymbol, obj.plcSnapSymbol)))))) : false;
                }
                else
                {
                    return obj is null;
                }
            }
            public sealed override bool Equals(object obj)
            {
                return (obj as SymEntry) is SymEntry other && Equals(other);
            }
        }

        /// <summary>
        /// Forwards each int to the captured inner function and returns its string unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntStringClosure1 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunction;
            [DebuggerNonUserCode]
            internal IntStringClosure1(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }
            public override string Invoke(int value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the curried outer function to the text once, then wraps the resulting
        /// int-to-string function. Invoke("x").Invoke(3) thus yields exactly what
        /// OuterFunction.Invoke("x").Invoke(3) would.
        /// </summary>
        [Serializable]
        internal sealed class NegateOverflowLabel : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> OuterFunction;
            [DebuggerNonUserCode]
            internal NegateOverflowLabel(FSharpFunc<string, FSharpFunc<int, string>> outerFunction)
            {
                OuterFunction = outerFunction;
            }
            public override FSharpFunc<int, string> Invoke(string text)
            {
                // The outer function runs once per text argument, not once per later int argument.
                FSharpFunc<int, string> inner = OuterFunction.Invoke(text);
                return new IntStringClosure1(inner);
            }
        }

        /// <summary>
        /// Forwarding wrapper returned by NegateResultLabel; it adds no behaviour of its own.
        /// </summary>
        [Serializable]
        internal sealed class IntStringClosure2 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunction;
            [DebuggerNonUserCode]
            internal IntStringClosure2(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }
            public override string Invoke(int value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Same two-step pattern as NegateOverflowLabel: bind the text, then wrap the returned
        /// function in IntStringClosure2.
        /// </summary>
        [Serializable]
        internal sealed class NegateResultLabel : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> OuterFunction;
            [DebuggerNonUserCode]
            internal NegateResultLabel(FSharpFunc<string, FSharpFunc<int, string>> outerFunction)
            {
                OuterFunction = outerFunction;
            }
            public override FSharpFunc<int, string> Invoke(string text)
            {
                FSharpFunc<int, string> inner = OuterFunction.Invoke(text);
                return new IntStringClosure2(inner);
            }
        }

        /// <summary>
        /// Forwarding wrapper returned by AbsOverflowLabel.
        /// </summary>
        [Serializable]
        internal sealed class IntStringClosure3 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunction;
            [DebuggerNonUserCode]
            internal IntStringClosure3(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }
            public override string Invoke(int value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Binds the text through the outer function once and wraps the int-to-string result in
        /// IntStringClosure3.
        /// </summary>
        [Serializable]
        internal sealed class AbsOverflowLabel : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> OuterFunction;
            [DebuggerNonUserCode]
            internal AbsOverflowLabel(FSharpFunc<string, FSharpFunc<int, string>> outerFunction)
            {
                OuterFunction = outerFunction;
            }
            public override FSharpFunc<int, string> Invoke(string text)
            {
                FSharpFunc<int, string> inner = OuterFunction.Invoke(text);
                return new IntStringClosure3(inner);
            }
        }

        /// <summary>
        /// Forwarding wrapper returned by AbsResultLabel.
        /// </summary>
        [Serializable]
        internal sealed class IntStringClosure4 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunction;
            [DebuggerNonUserCode]
            internal IntStringClosure4(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }
            public override string Invoke(int value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Same curried pattern, with IntStringClosure4 as the wrapper for the bound function.
        /// </summary>
        [Serializable]
        internal sealed class AbsResultLabel : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> OuterFunction;
            [DebuggerNonUserCode]
            internal AbsResultLabel(FSharpFunc<string, FSharpFunc<int, string>> outerFunction)
            {
                OuterFunction = outerFunction;
            }
            public override FSharpFunc<int, string> Invoke(string text)
            {
                FSharpFunc<int, string> inner = OuterFunction.Invoke(text);
                return new IntStringClosure4(inner);
            }
        }

        /// <summary>
        /// Forwarding wrapper returned by RealInputNonFiniteLabel.
        /// </summary>
        [Serializable]
        internal sealed class IntStringClosure5 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunction;
            [DebuggerNonUserCode]
            internal IntStringClosure5(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }
            public override string Invoke(int value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the outer function to the text and hands back an IntStringClosure5 around the
        /// result. Later int arguments reach that result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class RealInputNonFiniteLabel : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> OuterFunction;
            [DebuggerNonUserCode]
            internal RealInputNonFiniteLabel(FSharpFunc<string, FSharpFunc<int, string>> outerFunction)
            {
                OuterFunction = outerFunction;
            }
            public override FSharpFunc<int, string> Invoke(string text)
            {
                FSharpFunc<int, string> inner = OuterFunction.Invoke(text);
                return new IntStringClosure5(inner);
            }
        }

        /// <summary>
        /// Forwarding wrapper returned by RealToLrealResultLabel.
        /// </summary>
        [Serializable]
        internal sealed class IntStringClosure6 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunction;
            [DebuggerNonUserCode]
            internal IntStringClosure6(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }
            public override string Invoke(int value)
            {
                return InnerFunction.Invoke(value);
            }
        }

        /// <summary>
        /// Last of the label pairs: bind the text once, then wrap the result in IntStringClosure6.
        /// </summary>
        [Serializable]
        internal sealed class RealToLrealResultLabel : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> OuterFunction;
            [DebuggerNonUserCode]
            internal RealToLrealResultLabel(FSharpFunc<string, FSharpFunc<int, string>> outerFunction)
            {
                OuterFunction = outerFunction;
            }
            public override FSharpFunc<int, string> Invoke(string text)
            {
                FSharpFunc<int, string> inner = OuterFunction.Invoke(text);
                return new IntStringClosure6(inner);
            }
        }

        /// <summary>
        /// Standalone int-to-string forwarder with no paired outer closure here; its result equals
        /// InnerFunction's for every int.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryClosureHead : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunction;
            [DebuggerNonUserCode]
            internal IntCurryClosureHead(FSharpFunc<int, string> innerFunction)
            {
                InnerFunction = innerFunction;
            }
            public override string Invoke(int value)
            {
                return InnerFunction.Invoke(value);
            }
        }
    }
}
