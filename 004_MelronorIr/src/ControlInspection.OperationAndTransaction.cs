/*
 * Defines two immutable record types, Operation and Transaction, and a set of small function
 * objects that the rest of ControlInspection passes around as F# functions. The records hold only
 * identifiers, string lists and a few flags. Their comparison, hashing and equality first check a
 * few leading fields inline and then hand the remaining work to the ControlInspection helpers
 * compareOperation, hashOperation, equalsOperation, compareTransactionWith, equalsTransaction and
 * their comparer-taking variants. The function objects are predicates over JsonNode that match
 * nodes by ownerId, role, operationKey and executionText, converters that turn strings and barrier
 * tuples into JsonNode values, an inclusive bound test, and an expression collector. The collector
 * is the only one whose calls share mutable state: a result list and a counter that it passes to
 * flattenExpression on every call.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Security.Cryptography;

namespace Melronor.Ir
{
    public static partial class ControlInspection
    {
        /// <summary>
        /// Marked as an F# record type, with ten readonly fields that are set once in the
        /// constructor and exposed only through getters. Ordering, hashing and equality check id,
        /// and ownerId for the comparer-taking equality, inline, then delegate to ControlInspection
        /// helpers for the other fields.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class Operation : IEquatable<Operation>, IComparable<Operation>, IComparable, IStructuralEquatable, IStructuralComparable
        {
            /// <summary>
            /// DebuggerBrowsable(Never) hides each raw field in the debugger, so only the matching
            /// property of the same name is shown.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string id;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string ownerId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string key;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string stageId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string kind;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> reads;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> writes;
            /// <summary>
            /// Unlike the other string fields this one is an F# option, so an absent expression is
            /// represented as None rather than as a string value.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> expressionId;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string runtimeBinding;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> dependsOn;

            internal string Id
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.id;
                }
            }

            internal string OwnerId
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.ownerId;
                }
            }

            internal string Key
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.key;
                }
            }

            internal string StageId
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.stageId;
                }
            }

            internal string Kind
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.kind;
                }
            }

            internal FSharpList<string> Reads
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.reads;
                }
            }

            internal FSharpList<string> Writes
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.writes;
                }
            }

            internal FSharpOption<string> ExpressionId
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.expressionId;
                }
            }

            internal string RuntimeBinding
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.runtimeBinding;
                }
            }

            internal FSharpList<string> DependsOn
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.dependsOn;
                }
            }

            /// <summary>
            /// DynamicDependency tells the trimmer to keep all public and non-public fields and
            /// properties of Operation whenever this constructor is kept, so reflection-based
            /// formatting such as %+A still finds them.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Operation))]
            internal Operation(string id, string ownerId, string key, string stageId, string kind, FSharpList<string> reads, FSharpList<string> writes, FSharpOption<string> expressionId, string runtimeBinding, FSharpList<string> dependsOn)
            {
                // Each argument is stored as given with no null or content checks, so a null
                // string or list reaches comparison, hashing and formatting unchanged.
                this.id = id;
                this.ownerId = ownerId;
                this.key = key;
                this.stageId = stageId;
                this.kind = kind;
                this.reads = reads;
                this.writes = writes;
                this.expressionId = expressionId;
                this.runtimeBinding = runtimeBinding;
                this.dependsOn = dependsOn;
            }

            public override String ToString()
            {
                // The %+A format prints the record structurally with its field names, so the
                // output changes whenever a field is added or renamed.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Operation, string>>(new PrintfFormat<FSharpFunc<Operation, string>, Unit, string, string, Operation>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Ordering starts with an ordinal comparison of id, which does not depend on culture.
            /// A negative result is returned at once; otherwise the id result is passed on to compareOperation
            /// together with both records.
            /// </summary>
            public int CompareTo(Operation obj)
            {
                // Null handling: a non-null record against null returns 1, null against a non-null
                // record returns -1 and two nulls return 0, so null sorts before every record.
                if (((object)this) != null)
                {
                    if ((obj != null))
                    {
                        int num;
                        // CompareOrdinal compares UTF-16 code units, so "B" sorts before "a"
                        // because 66 is less than 97, whatever the current culture.
                        num = string.CompareOrdinal(this.id, obj.id);

                        if (num < 0)
                        {
                            return num;
                        }
                        // Worked example: ids "op1" and "op2" give a negative num, which is
                        // returned above; "op2" against "op1" gives a positive num and equal ids
                        // give 0, and in both of those cases num reaches compareOperation
                        // unchanged.
                        return ControlInspection.compareOperation(this, obj, num, null);
                    }
                    return 1;
                }
                else if (obj != null)
                {
                    return -1;
                }
                return 0;
            }

            public int CompareTo(object obj)
            {
                // A direct cast is used, so an argument of another type throws
                // InvalidCastException; a null argument casts without error and the typed overload
                // then returns 1.
                return this.CompareTo((Operation)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                // A null obj survives this cast, fails the type test below and yields 1, the same
                // result the typed overload gives for null.
                Operation operation = (Operation)obj;
                if (((object)this) != null)
                {
                    if (obj is Operation)
                    {
                        // The same ordinal id comparison as the typed overload is used, so both
                        // overloads agree on how ids order before any comparer is involved.
                        int num = string.CompareOrdinal(this.id, operation.id);

                        if (num < 0)
                        {
                            return num;
                        }
                        // The structural variant forwards the supplied comparer to compareOperationWith, so nested
                        // values can be compared with the caller's rules rather than the defaults.
                        return ControlInspection.compareOperationWith(comp, this, operation, num, null);
                    }
                    return 1;
                }
                else if (obj is Operation)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// A null record hashes to 0; otherwise the hash comes from hashOperation using the supplied
            /// comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (((object)this) != null)
                {
                    return ControlInspection.hashOperation(comp, this, null);
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                // The parameterless hash uses the F# generic equality comparer, so it gives the
                // same value as calling the comparer-taking overload with that comparer.
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            internal bool Equals(Operation obj, IEqualityComparer comp)
            {
                if (((object)this) != null)
                {
                    if ((obj != null))
                    {
                        // id and ownerId are checked first with ordinal equality, so records that
                        // differ in either field are rejected without calling equalsOperationWith.
                        if (string.Equals(this.id, obj.id))
                        {
                            if (string.Equals(this.ownerId, obj.ownerId))
                            {
                                return ControlInspection.equalsOperationWith(this, obj, comp, null);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                // This branch is reached only when this is null, and it makes two nulls equal.
                return obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // The as-cast turns a null or a foreign object into null, so both give false
                // without reaching the typed comparison.
                Operation thisOpt = this;
                Operation operation = obj as Operation;
                if (operation != null)
                {
                    return thisOpt.Equals(operation, comp);
                }
                return false;
            }

            public bool Equals(Operation obj)
            {
                if (((object)this) != null)
                {
                    if ((obj != null))
                    {
                        // Plain equality delegates the field-by-field check to equalsOperation once both sides
                        // are known to be non-null.
                        return ControlInspection.equalsOperation(this, obj, null);
                    }
                    return false;
                }
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                // Routing through the typed Equals means the comparer-free path ends in
                // equalsOperation, not in equalsOperationWith.
                Operation operation = obj as Operation;
                if (operation != null)
                {
                    return this.Equals(operation);
                }
                return false;
            }
        }

        /// <summary>
        /// Marked as an F# record type like Operation, with ten readonly fields ending in the
        /// atomic flag. Ordering looks at id, then kind, then compareTransactionWith. Equality
        /// looks at id, kind and sources before equalsTransactionWith checks the rest.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class Transaction : IEquatable<Transaction>, IComparable<Transaction>, IComparable, IStructuralEquatable, IStructuralComparable
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string id;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string kind;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> sources;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> targets;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> sourceRoles;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> targetRoles;
            /// <summary>
            /// condition is a plain string, not an option, so any absent value has to be expressed
            /// through the string itself.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string condition;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> effects;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> operationIds;
            /// <summary>
            /// The only non-reference field, so it can never be null and needs no null handling in
            /// comparison or hashing.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly bool atomic;

            internal string Id
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.id;
                }
            }

            internal string Kind
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.kind;
                }
            }

            internal FSharpList<string> Sources
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.sources;
                }
            }

            internal FSharpList<string> Targets
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.targets;
                }
            }

            internal FSharpList<string> SourceRoles
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.sourceRoles;
                }
            }

            internal FSharpList<string> TargetRoles
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.targetRoles;
                }
            }

            internal string Condition
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.condition;
                }
            }

            internal FSharpList<string> Effects
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.effects;
                }
            }

            internal FSharpList<string> OperationIds
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.operationIds;
                }
            }

            internal bool Atomic
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.atomic;
                }
            }

            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Transaction))]
            internal Transaction(string id, string kind, FSharpList<string> sources, FSharpList<string> targets, FSharpList<string> sourceRoles, FSharpList<string> targetRoles, string condition, FSharpList<string> effects, FSharpList<string> operationIds, bool atomic)
            {
                // As with Operation, the constructor stores each argument without validation; the
                // list arguments are kept as the same references that were passed in.
                this.id = id;
                this.kind = kind;
                this.sources = sources;
                this.targets = targets;
                this.sourceRoles = sourceRoles;
                this.targetRoles = targetRoles;
                this.condition = condition;
                this.effects = effects;
                this.operationIds = operationIds;
                this.atomic = atomic;
            }

            public override String ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Transaction, string>>(new PrintfFormat<FSharpFunc<Transaction, string>, Unit, string, string, Transaction>("%+A")).Invoke(this);
            }

            public int CompareTo(Transaction obj)
            {
                // Same null ordering as Operation: null sorts first, and two nulls compare equal.
                if (((object)this) != null)
                {
                    if ((obj != null))
                    {
                        int num;
                        // Unlike Operation.CompareTo, a positive id result is returned at once
                        // here, so compareTransactionWith is reached only when the ids are
                        // ordinally equal.
                        num = string.CompareOrdinal(this.id, obj.id);

                        if (num < 0)
                        {
                            return num;
                        }
                        else if (num > 0)
                        {
                            return num;
                        }
                        else
                        {
                            // kind breaks ties on id. For example, two records with id "t1" and
                            // kinds "copy" and "move" return a negative value here, because 'c' is
                            // less than 'm', and never reach compareTransactionWith.
                            int num2 = string.CompareOrdinal(this.kind, obj.kind);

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
                                // Only when both id and kind tie are the remaining fields
                                // compared, using the default F# generic comparer.
                                return ControlInspection.compareTransactionWith(LanguagePrimitives.GenericComparer, this, obj, null);
                            }
                        }
                    }
                    return 1;
                }
                else if (obj != null)
                {
                    return -1;
                }
                return 0;
            }

            public int CompareTo(object obj)
            {
                // A foreign type throws InvalidCastException at this cast; null passes through and
                // the typed overload returns 1.
                return this.CompareTo((Transaction)obj);
            }

            /// <summary>
            /// As with Operation, the cast comes before the type test, so a foreign type throws
            /// InvalidCastException. Ties on id are settled by compareTransactionWith with the caller's comparer.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Transaction transaction = (Transaction)obj;
                if (((object)this) != null)
                {
                    if (obj is Transaction)
                    {
                        // This overload does not compare kind itself. After an id tie it goes
                        // straight to compareTransactionWith with the supplied comparer, which
                        // then decides the order of kind and the later fields.
                        int num = string.CompareOrdinal(this.id, transaction.id);

                        if (num < 0)
                        {
                            return num;
                        }
                        else if (num > 0)
                        {
                            return num;
                        }
                        else
                        {
                            return ControlInspection.compareTransactionWith(comp, this, transaction, null);
                        }
                    }
                    return 1;
                }
                else if (obj is Transaction)
                {
                    return -1;
                }
                return 0;
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                if (((object)this) != null)
                {
                    return ControlInspection.hashTransaction(comp, this, null);
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                // The parameterless hash uses the F# generic equality comparer, matching what the
                // comparer-taking overload gives with that comparer.
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            internal bool Equals(Transaction obj, IEqualityComparer comp)
            {
                if (((object)this) != null)
                {
                    if ((obj != null))
                    {
                        // Equality short-circuits in order: id, then kind, then the sources list
                        // compared element by element with comp, and only then equalsTransactionWith for the
                        // remaining fields.
                        if (string.Equals(this.id, obj.id))
                        {
                            if (string.Equals(this.kind, obj.kind))
                            {
                                FSharpList<string> ownSources = this.sources;
                                FSharpList<string> otherSources = obj.sources;
                                // F# lists implement structural equality, so this compares the two
                                // lists element by element through comp; lists of different
                                // lengths are unequal.
                                if (ownSources.Equals(otherSources, comp))
                                {
                                    return ControlInspection.equalsTransactionWith(this, obj, comp, null);
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                // Reached only when this is null, and it makes two nulls equal.
                return obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                Transaction thisOpt = this;
                // A null or foreign object becomes null here, and false is returned without
                // reaching the typed comparison.
                Transaction transaction = obj as Transaction;
                if (transaction != null)
                {
                    return thisOpt.Equals(transaction, comp);
                }
                return false;
            }

            public bool Equals(Transaction obj)
            {
                if (((object)this) != null)
                {
                    if ((obj != null))
                    {
                        // Plain equality hands the full comparison to equalsTransaction once both records are
                        // non-null.
                        return ControlInspection.equalsTransaction(this, obj, null);
                    }
                    return false;
                }
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                // This routes through the typed Equals, so comparer-free equality ends in
                // equalsTransaction.
                Transaction transaction = obj as Transaction;
                if (transaction != null)
                {
                    return this.Equals(transaction);
                }
                return false;
            }
        }

        /// <summary>
        /// Predicate over JsonNode that captures a decision node and an owner id. A node matches
        /// only when its ownerId equals owner, its role starts with "interlock:", its executionText
        /// is not the empty string, and that text equals the decision's expressionText.
        /// </summary>
        [Serializable]
        internal sealed class InterlockDecisionMatch : FSharpFunc<JsonNode, bool>
        {
            public JsonNode decision;

            public string owner;
            [System.Diagnostics.DebuggerNonUserCode]
            internal InterlockDecisionMatch(JsonNode decision, string owner)
            {
                this.decision = decision;
                this.owner = owner;
            }
            public override bool Invoke(JsonNode node)
            {
                // The && chain short-circuits, so role and executionText are read only for nodes
                // of the right owner. The empty-string test keeps a node with "" as its
                // executionText from matching a decision whose expressionText is also "".
                if (string.Equals(ControlInspection.readString(node, "ownerId"), owner) && ControlInspection.readString(node, "role").StartsWith("interlock:", StringComparison.Ordinal) && !string.Equals(ControlInspection.readString(node, "executionText"), ""))
                {
                    // string.Equals is ordinal and case-sensitive, so the execution text must
                    // match the decision text exactly, character for character.
                    return string.Equals(ControlInspection.readString(node, "executionText"), ControlInspection.readString(decision, "expressionText"));
                }
                return false;
            }
        }

        /// <summary>
        /// Predicate that matches nodes owned by owner whose operationKey starts with owner
        /// followed by ":guard:interlock:". For example, with owner "P1", the key
        /// "P1:guard:interlock:a" matches and "P2:guard:interlock:a" does not.
        /// </summary>
        [Serializable]
        internal sealed class InterlockGuardMatch : FSharpFunc<JsonNode, bool>
        {
            public string owner;
            [System.Diagnostics.DebuggerNonUserCode]
            internal InterlockGuardMatch(string owner)
            {
                this.owner = owner;
            }
            public override bool Invoke(JsonNode node)
            {
                if (string.Equals(ControlInspection.readString(node, "ownerId"), owner))
                {
                    // The prefix includes owner, so the ownerId check and the key prefix must
                    // agree; a node whose ownerId is "P1" but whose key starts with another
                    // owner's prefix is rejected.
                    return ControlInspection.readString(node, "operationKey").StartsWith(owner + ":guard:interlock:", StringComparison.Ordinal);
                }
                return false;
            }
        }

        /// <summary>
        /// Predicate that matches nodes owned by owner whose operationKey is exactly owner, a colon
        /// and name. With owner "P1" and name "start", only "P1:start" matches; "P1:start:x" does
        /// not.
        /// </summary>
        [Serializable]
        internal sealed class OperationKeyMatch : FSharpFunc<JsonNode, bool>
        {
            public string owner;

            public string name;
            [System.Diagnostics.DebuggerNonUserCode]
            internal OperationKeyMatch(string owner, string name)
            {
                this.owner = owner;
                this.name = name;
            }
            public override bool Invoke(JsonNode node)
            {
                if (string.Equals(ControlInspection.readString(node, "ownerId"), owner))
                {
                    return string.Equals(ControlInspection.readString(node, "operationKey"), owner + ":" + name);
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as InterlockDecisionMatch without the role prefix check, so it accepts nodes
        /// of any role whose non-empty executionText equals the decision's expressionText.
        /// </summary>
        [Serializable]
        internal sealed class DecisionExecutionMatch : FSharpFunc<JsonNode, bool>
        {
            public JsonNode decision;

            public string owner;
            [System.Diagnostics.DebuggerNonUserCode]
            internal DecisionExecutionMatch(JsonNode decision, string owner)
            {
                this.decision = decision;
                this.owner = owner;
            }
            public override bool Invoke(JsonNode node)
            {
                if (string.Equals(ControlInspection.readString(node, "ownerId"), owner) && !string.Equals(ControlInspection.readString(node, "executionText"), ""))
                {
                    return string.Equals(ControlInspection.readString(node, "executionText"), ControlInspection.readString(decision, "expressionText"));
                }
                return false;
            }
        }

        /// <summary>
        /// Predicate that compares a node's role with r after dropping the first six characters of
        /// r. For example, r of "abcdefXY" matches the role "XY". Substring(6) throws
        /// ArgumentOutOfRangeException when r is shorter than six characters, and this happens on
        /// every call because it runs for each node.
        /// </summary>
        [Serializable]
        internal sealed class RoleMatch : FSharpFunc<JsonNode, bool>
        {
            public string r;
            [System.Diagnostics.DebuggerNonUserCode]
            internal RoleMatch(string r)
            {
                this.r = r;
            }
            public override bool Invoke(JsonNode node)
            {
                return string.Equals(ControlInspection.readString(node, "role"), r.Substring(6));
            }
        }

        /// <summary>
        /// Stateless wrapper that lets ControlInspection.s be passed where an F# function from
        /// string to JsonNode is expected.
        /// </summary>
        [Serializable]
        internal sealed class StringToNode : FSharpFunc<string, JsonNode>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToNode()
            {
            }
            public override JsonNode Invoke(string value)
            {
                return ControlInspection.s(value);
            }

            /// <summary>
            /// The function has no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly StringToNode Instance = new StringToNode();
        }

        /// <summary>
        /// Converts a five-part barrier tuple into a JSON object through ControlInspection.obj; it
        /// keeps no state, so the single Instance is shared.
        /// </summary>
        [Serializable]
        internal sealed class BarrierToNode : FSharpFunc<Tuple<string, string, string, FSharpList<string>, string>, JsonNode>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal BarrierToNode()
            {
            }
            public override JsonNode Invoke(Tuple<string, string, string, FSharpList<string>, string> tupledArg)
            {
                string item = tupledArg.Item1;
                string item2 = tupledArg.Item2;
                string item3 = tupledArg.Item3;
                FSharpList<string> item4 = tupledArg.Item4;
                string item5 = tupledArg.Item5;
                // The pairs are built in the order id, label, runtimeBarrierId, runtimeEnumName,
                // normativeStageIds, mappingStatus. Item1 fills both id and runtimeBarrierId, so
                // for a tuple starting with "B1" both properties hold "B1". Item4 goes through
                // strs, and the other items go through s.
                return ControlInspection.obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", ControlInspection.s(item)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("label", ControlInspection.s(item2)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("runtimeBarrierId", ControlInspection.s(item)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("runtimeEnumName", ControlInspection.s(item3)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("normativeStageIds", ControlInspection.strs(item4)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("mappingStatus", ControlInspection.s(item5)), FSharpList<Tuple<string, JsonNode>>.Empty)))))));
            }

            internal static readonly BarrierToNode Instance = new BarrierToNode();
        }

        /// <summary>
        /// Function object that turns each ScalarExpression into a string by way of
        /// flattenExpression. It keeps references to the caller's result list and counter rather
        /// than copies, so anything flattenExpression records in them accumulates across calls and
        /// stays visible to the code that created the collector.
        /// </summary>
        [Serializable]
        internal sealed class ExpressionCollector : FSharpFunc<ScalarExpression, string>
        {
            public string language;

            public string id;

            public List<ExpressionNode> result;

            /// <summary>
            /// FSharpRef is a mutable reference cell, so changes that flattenExpression makes to
            /// the counter persist from one call to the next, which a plain int field would not
            /// allow.
            /// </summary>
            public FSharpRef<int> ordinal;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ExpressionCollector(string language, string id, List<ExpressionNode> result, FSharpRef<int> ordinal)
            {
                this.language = language;
                this.id = id;
                this.result = result;
                this.ordinal = ordinal;
            }
            public override string Invoke(ScalarExpression expression)
            {
                // Each call hands the same language, id, list and counter to flattenExpression, so the string
                // returned for an expression depends on how many expressions were collected before
                // it.
                return ControlInspection.flattenExpression(language, id, result, ordinal, expression);
            }
        }

        /// <summary>
        /// Predicate that checks whether a start position lies at or before a fixed position
        /// captured at construction.
        /// </summary>
        [Serializable]
        internal sealed class StartsAtOrBefore : FSharpFunc<int, bool>
        {
            public int at;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StartsAtOrBefore(int at)
            {
                this.at = at;
            }
            public override bool Invoke(int start)
            {
                // The bound is inclusive. With at equal to 10, a start of 10 returns true and a
                // start of 11 returns false.
                return start <= at;
            }
        }
    }
}
