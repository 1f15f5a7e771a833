/*
 * Defines three immutable record types for the runtime: a call between a caller and a target with
 * ordering and gating data, a snapshot of a call's phase and execution ids, and a snapshot of a
 * work item's phase, execution id and elapsed time. Each type takes all of its values once, in its
 * constructor, and exposes them through read-only properties backed by internal fields. Each type
 * gives equality, ordering and hashing over its field values rather than over references.
 * MilsWorkState computes all of these in its own code. MilsCall and MilsCallState pass part or all
 * of the work to FeedComparers, which reads the internal fields.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PlantFeatures;

namespace Melronor.Runtime {
    /// <summary>
    /// Immutable record for one call: an Id, a caller and target name, predecessor names, a reuse
    /// flag, optional when/while strings, interlock specs and an arbitration id. The
    /// CompilationMapping indexes 0 to 8 on the properties fix the field order that F# structured
    /// printing and reflection follow.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MilsCall : IEquatable<MilsCall>, IStructuralEquatable, IComparable<MilsCall>, IComparable, IStructuralComparable {
        /// <summary>
        /// Backing fields are hidden from the debugger so that only the properties show. They are
        /// internal so that FeedComparers can read them directly. No member of this class writes
        /// them after construction.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string identifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callerName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string targetName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> predecessorList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool reuseFlag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> whenCondition;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> whileCondition;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrInterlockSpec> interlockList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string arbitrationId;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id {
            [DebuggerNonUserCode]
            get {
                return identifier;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Caller {
            [DebuggerNonUserCode]
            get {
                return callerName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Target {
            [DebuggerNonUserCode]
            get {
                return targetName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<string> Predecessors {
            [DebuggerNonUserCode]
            get {
                return predecessorList;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public bool ReuseCompleted {
            [DebuggerNonUserCode]
            get {
                return reuseFlag;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpOption<string> When {
            [DebuggerNonUserCode]
            get {
                return whenCondition;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpOption<string> While {
            [DebuggerNonUserCode]
            get {
                return whileCondition;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpList<IrInterlockSpec> Interlocks {
            [DebuggerNonUserCode]
            get {
                return interlockList;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string ArbitrationUid {
            [DebuggerNonUserCode]
            get {
                return arbitrationId;
            }
        }

        /// <summary>
        /// DynamicDependency tells the trimmer to keep every field and property of MilsCall
        /// whenever this constructor is kept, so reflection-based printing and comparison still
        /// find them. The arguments are stored unchecked, with no copying or validation.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsCall))]
        public MilsCall(string id, string caller, string target, FSharpList<string> predecessors, bool reuseCompleted, FSharpOption<string> @when, FSharpOption<string> @while, FSharpList<IrInterlockSpec> interlocks, string arbitrationUid) {
            identifier = id;
            callerName = caller;
            targetName = target;
            predecessorList = predecessors;
            reuseFlag = reuseCompleted;
            whenCondition = @when;
            whileCondition = @while;
            interlockList = interlocks;
            arbitrationId = arbitrationUid;
        }

        /// <summary>
        /// Formats with F#'s "%+A" structured printer, which writes the record's fields in
        /// CompilationMapping order. The output is for display and logs, not for parsing.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsCall, string>>(new PrintfFormat<FSharpFunc<MilsCall, string>, Unit, string, string, MilsCall>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument returns 1, so null sorts before any MilsCall. Otherwise the whole
        /// ordering comes from FeedComparers.CompareCalls.
        /// </summary>
        public int CompareTo(MilsCall obj) {
            if (this != null) {
                if (obj != null) {
                    return FeedComparers.CompareCalls(this, obj, null);
                } else {
                    return 1;
                }
            } else {
                if (obj != null) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Casts without a type test, so a non-MilsCall argument throws InvalidCastException. A
        /// null argument casts cleanly and returns 1 through the typed overload.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((MilsCall)obj);
        }

        /// <summary>
        /// The cast also throws for a foreign type. Both the original object and the cast value go
        /// to FeedComparers.CompareCallsWith together with the caller's comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            MilsCall v = (MilsCall)obj;
            if (this != null) {
                return FeedComparers.CompareCallsWith(comp, this, obj, v, null);
            } else {
                if ((MilsCall)obj != null) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// The hash is computed entirely by FeedComparers.HashCall with the given comparer. Keep it
        /// consistent with the Equals overloads if fields change.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                return FeedComparers.HashCall(comp, this, null);
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Routes through F#'s GenericEqualityComparer, so plain .NET hashing and F# structural
        /// hashing go through the same path.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Ids are checked first with ordinal string equality. Two calls with different Ids are
        /// unequal without any further work, and only calls with matching Ids reach
        /// FeedComparers.EqualsCallDetails. A null argument gives false.
        /// </summary>
        public bool Equals(MilsCall obj, IEqualityComparer comp) {
            if (this != null) {
                if (obj != null) {
                    if (string.Equals(identifier, obj.identifier)) {
                        return FeedComparers.EqualsCallDetails(this, obj, comp, null);
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return obj == null;
            }
        }

        /// <summary>
        /// Any argument that is not a MilsCall, null included, gives false. Otherwise it forwards
        /// to the comparer-taking overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            MilsCall obj2 = this;
            if (obj is MilsCall obj3) {
                return obj2.Equals(obj3, comp);
            } else {
                return false;
            }
        }

        /// <summary>
        /// Delegates the full comparison, including a null argument, to FeedComparers.EqualsCall.
        /// This overload does not take the Id shortcut used by the comparer-taking one.
        /// </summary>
        public bool Equals(MilsCall obj) {
            if (this != null) {
                return FeedComparers.EqualsCall(this, obj, null);
            } else {
                return obj == null;
            }
        }

        /// <summary>
        /// Non-MilsCall arguments, null included, are unequal. Otherwise it uses the typed overload
        /// above.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is MilsCall obj2) {
                return Equals(obj2);
            } else {
                return false;
            }
        }
    }

    /// <summary>
    /// Immutable snapshot that ties a call id to its caller and target work ids, a phase name and
    /// two integer execution ids. Equality is computed here over all six fields. Ordering is partly
    /// computed here and partly in FeedComparers.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MilsCallState : IEquatable<MilsCallState>, IStructuralEquatable, IComparable<MilsCallState>, IComparable, IStructuralComparable {
        /// <summary>
        /// Internal, debugger-hidden backing fields, written only by the constructor. callKey is
        /// the first ordering key and callerWork the second.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callKey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callerWork;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string targetWork;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string phaseName;

        /// <summary>
        /// callerExec and targetExec are plain ints with no range check. Equality compares them
        /// with ==.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int callerExec;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int targetExec;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string CallId {
            [DebuggerNonUserCode]
            get {
                return callKey;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string CallerWorkId {
            [DebuggerNonUserCode]
            get {
                return callerWork;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string TargetWorkId {
            [DebuggerNonUserCode]
            get {
                return targetWork;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string Phase {
            [DebuggerNonUserCode]
            get {
                return phaseName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int CallerExecId {
            [DebuggerNonUserCode]
            get {
                return callerExec;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int TargetExecId {
            [DebuggerNonUserCode]
            get {
                return targetExec;
            }
        }

        /// <summary>
        /// DynamicDependency keeps all fields and properties for reflection under trimming. Values
        /// are stored as given, and nulls are allowed for the strings.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsCallState))]
        public MilsCallState(string callId, string callerWorkId, string targetWorkId, string phase, int callerExecId, int targetExecId) {
            callKey = callId;
            callerWork = callerWorkId;
            targetWork = targetWorkId;
            phaseName = phase;
            callerExec = callerExecId;
            targetExec = targetExecId;
        }

        /// <summary>
        /// Uses F# "%+A" structured formatting for display only.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsCallState, string>>(new PrintfFormat<FSharpFunc<MilsCallState, string>, Unit, string, string, MilsCallState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by callKey, then by callerWork, both with ordinal comparison. A negative
        /// result from either key is returned at once. A positive or zero callerWork result is
        /// passed as num2 to FeedComparers.CompareCallStates, which decides the final answer. For
        /// example, callKey "A" against "B" returns a negative value before callerWork is read.
        /// </summary>
        public int CompareTo(MilsCallState obj) {
            if (this != null) {
                if (obj != null) {
                    int num = 0;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // CompareOrdinal compares UTF-16 code units without culture rules. A null
                    // string sorts before any non-null string, and two nulls are equal, which
                    // matches the null handling of string.Equals in the Equals overloads.
                    num = string.CompareOrdinal(callKey, obj.callKey);
                    if (num < 0) {
                        return num;
                    }

                    if (num > 0) {
                        return num;
                    }

                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = string.CompareOrdinal(callerWork, obj.callerWork);
                    if (num2 < 0) {
                        return num2;
                    }

                    // num2 is 0 or positive here, because a negative value returned above.
                    return FeedComparers.CompareCallStates(this, obj, num2, null);
                } else {
                    // A null argument sorts after this instance, which mirrors the null-first
                    // ordering.
                    return 1;
                }
            } else {
                if (obj != null) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }

        public int CompareTo(object obj) {
            return CompareTo((MilsCallState)obj);
        }

        /// <summary>
        /// The cast throws InvalidCastException for a foreign type. After the same callKey test as
        /// the typed overload, the remaining order comes from
        /// FeedComparers.CompareCallStateDetails, not from CompareCallStates.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            MilsCallState v = (MilsCallState)obj;
            if (this != null) {
                if ((MilsCallState)obj != null) {
                    int num = string.CompareOrdinal(callKey, v.callKey);
                    if (num < 0) {
                        return num;
                    }

                    if (num > 0) {
                        return num;
                    }

                    return FeedComparers.CompareCallStateDetails(this, v, null);
                } else {
                    return 1;
                }
            } else {
                if ((MilsCallState)obj != null) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// The hash is produced by FeedComparers.HashCallState, and the comparer argument is not
        /// passed to it.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                return FeedComparers.HashCallState(this, null);
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Uses F#'s GenericEqualityComparer so that structural and plain hashing agree.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Fields are tested in declaration order and stop at the first mismatch. Strings use
        /// ordinal equality, where null equals only null, and the two exec ids use ==. The comparer
        /// argument is not consulted, so the result is the same as the single-argument overload.
        /// </summary>
        public bool Equals(MilsCallState obj, IEqualityComparer comp) {
            if (this != null) {
                if (obj != null) {
                    if (string.Equals(callKey, obj.callKey)) {
                        if (string.Equals(callerWork, obj.callerWork)) {
                            if (string.Equals(targetWork, obj.targetWork)) {
                                if (string.Equals(phaseName, obj.phaseName)) {
                                    if (callerExec == obj.callerExec) {
                                        return targetExec == obj.targetExec;
                                    } else {
                                        return false;
                                    }
                                } else {
                                    return false;
                                }
                            } else {
                                return false;
                            }
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return obj == null;
            }
        }

        /// <summary>
        /// A null or foreign-typed argument gives false. Otherwise it forwards to the typed
        /// comparer overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            MilsCallState obj2 = this;
            if (obj is MilsCallState obj3) {
                return obj2.Equals(obj3, comp);
            } else {
                return false;
            }
        }

        /// <summary>
        /// Same six-field check as the comparer overload. A null argument returns false.
        /// </summary>
        public bool Equals(MilsCallState obj) {
            if (this != null) {
                if (obj != null) {
                    if (string.Equals(callKey, obj.callKey)) {
                        if (string.Equals(callerWork, obj.callerWork)) {
                            if (string.Equals(targetWork, obj.targetWork)) {
                                if (string.Equals(phaseName, obj.phaseName)) {
                                    if (callerExec == obj.callerExec) {
                                        return targetExec == obj.targetExec;
                                    } else {
                                        return false;
                                    }
                                } else {
                                    return false;
                                }
                            } else {
                                return false;
                            }
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return obj == null;
            }
        }

        /// <summary>
        /// Non-MilsCallState values, null included, are unequal.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is MilsCallState obj2) {
                return Equals(obj2);
            } else {
                return false;
            }
        }
    }

    /// <summary>
    /// Immutable snapshot of a work item: an id, a phase name, an integer execution id and an
    /// elapsed time in milliseconds. Unlike the other two records, it computes equality, ordering
    /// and hashing entirely within this class, always over the same four fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MilsWorkState : IEquatable<MilsWorkState>, IStructuralEquatable, IComparable<MilsWorkState>, IComparable, IStructuralComparable {
        /// <summary>
        /// workKey is the first key for ordering and the last field mixed into the hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string workKey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string phaseName;

        /// <summary>
        /// There is no range check. Negative values are stored and compared like any other int.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int executionIndex;

        /// <summary>
        /// Elapsed time as an int of milliseconds, which caps it at about 24.8 days. It is the
        /// final tie-breaker in ordering.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int elapsedMillis;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string WorkId {
            [DebuggerNonUserCode]
            get {
                return workKey;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Phase {
            [DebuggerNonUserCode]
            get {
                return phaseName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public int ExecId {
            [DebuggerNonUserCode]
            get {
                return executionIndex;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int ElapsedMs {
            [DebuggerNonUserCode]
            get {
                return elapsedMillis;
            }
        }

        /// <summary>
        /// DynamicDependency keeps fields and properties available to reflection when trimming.
        /// Arguments are stored without validation.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsWorkState))]
        public MilsWorkState(string workId, string phase, int execId, int elapsedMs) {
            workKey = workId;
            phaseName = phase;
            executionIndex = execId;
            elapsedMillis = elapsedMs;
        }

        /// <summary>
        /// F# "%+A" structured formatting, for display.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MilsWorkState, string>>(new PrintfFormat<FSharpFunc<MilsWorkState, string>, Unit, string, string, MilsWorkState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic order over workKey, phaseName, executionIndex, then elapsedMillis, where
        /// each later key matters only when all earlier keys are equal. For example,
        /// ("w1","Run",2,500) against ("w1","Run",3,10) returns -1 at executionIndex, and elapsed
        /// time is never read. Two states compare as 0 exactly when Equals returns true.
        /// </summary>
        public int CompareTo(MilsWorkState obj) {
            if (this != null) {
                if (obj != null) {
                    int num = 0;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // Ordinal comparison, with null sorting first, so the order does not depend on
                    // culture.
                    num = string.CompareOrdinal(workKey, obj.workKey);
                    if (num < 0) {
                        return num;
                    }

                    if (num > 0) {
                        return num;
                    }

                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = string.CompareOrdinal(phaseName, obj.phaseName);
                    if (num2 < 0) {
                        return num2;
                    }

                    if (num2 > 0) {
                        return num2;
                    }

                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num3;
                    int num4 = executionIndex;
                    int num5 = obj.executionIndex;
                    // Builds the sign from two comparisons, giving only -1, 0 or 1. Subtracting
                    // the ints could overflow, for example int.MinValue minus 1. With 3 against 7
                    // the result is 0 - 1 = -1.
                    num3 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
                    if (num3 < 0) {
                        return num3;
                    }

                    if (num3 > 0) {
                        return num3;
                    }

                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num6;
                    int num7 = elapsedMillis;
                    int num8 = obj.elapsedMillis;
                    // The last key's sign is returned directly, so a 0 here means every field
                    // matched.
                    num6 = ((num7 > num8) ? 1 : 0) - ((num7 < num8) ? 1 : 0);
                    return num6;
                } else {
                    return 1;
                }
            } else {
                if (obj != null) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }

        public int CompareTo(object obj) {
            return CompareTo((MilsWorkState)obj);
        }

        /// <summary>
        /// The cast throws for a foreign type. The body uses the same four-key ordinal and integer
        /// ordering as the typed overload, and the comparer argument is not used.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            MilsWorkState v = (MilsWorkState)obj;
            if (this != null) {
                if ((MilsWorkState)obj != null) {
                    int num = string.CompareOrdinal(workKey, v.workKey);
                    if (num < 0) {
                        return num;
                    }

                    if (num > 0) {
                        return num;
                    }

                    int num2 = string.CompareOrdinal(phaseName, v.phaseName);
                    if (num2 < 0) {
                        return num2;
                    }

                    if (num2 > 0) {
                        return num2;
                    }

                    int num3;
                    int num4 = executionIndex;
                    int num5 = v.executionIndex;
                    num3 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
                    if (num3 < 0) {
                        return num3;
                    }

                    if (num3 > 0) {
                        return num3;
                    }

                    int num6;
                    int num7 = elapsedMillis;
                    int num8 = v.elapsedMillis;
                    num6 = ((num7 > num8) ? 1 : 0) - ((num7 < num8) ? 1 : 0);
                    return num6;
                } else {
                    return 1;
                }
            } else {
                if ((MilsWorkState)obj != null) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Mixes the fields in reverse declaration order: elapsedMillis, executionIndex, phaseName,
        /// workKey. Each step is num = C + (field + (num &lt;&lt; 6) + (num &gt;&gt; 2)), with C
        /// the constant shown. Arithmetic wraps on overflow, since the code is not in a checked
        /// context.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this != null) {
                int num = 0;
                // Worked first step: with num starting at 0 and elapsedMillis 5, the shifts add 0,
                // so num becomes -1640531527 + 5 = -1640531522.
                num = -1640531527 + (elapsedMillis + ((num << 6) + (num >> 2)));
                num = -1640531527 + (executionIndex + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                int num3;
                // A null string contributes 0. This keeps a hash defined for every state that
                // Equals can compare.
                if (phaseName != null) {
                    string obj = phaseName;
                    // string.GetHashCode is randomized per process on .NET Core, so this hash is
                    // not stable across runs and should not be stored.
                    num3 = obj.GetHashCode();
                } else {
                    num3 = 0;
                }

                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                int num4 = -1640531527;
                int num5;
                if (workKey != null) {
                    string obj2 = workKey;
                    num5 = obj2.GetHashCode();
                } else {
                    num5 = 0;
                }

                num = num4 + (num5 + ((num << 6) + (num >> 2)));
                return num;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Goes through F#'s GenericEqualityComparer, but the comparer-taking overload ignores it
        /// and gives the same value.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// All four fields must match: ordinal string equality for workKey and phaseName, and ==
        /// for the ints. This is the same set of fields that the hash mixes, so equal states hash
        /// equally.
        /// </summary>
        public bool Equals(MilsWorkState obj, IEqualityComparer comp) {
            if (this != null) {
                if (obj != null) {
                    if (string.Equals(workKey, obj.workKey)) {
                        if (string.Equals(phaseName, obj.phaseName)) {
                            if (executionIndex == obj.executionIndex) {
                                return elapsedMillis == obj.elapsedMillis;
                            } else {
                                return false;
                            }
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return obj == null;
            }
        }

        /// <summary>
        /// A null or foreign-typed argument gives false. Otherwise it forwards to the typed
        /// comparer overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            MilsWorkState obj2 = this;
            if (obj is MilsWorkState obj3) {
                return obj2.Equals(obj3, comp);
            } else {
                return false;
            }
        }

        /// <summary>
        /// Same four-field check without a comparer. A null argument returns false.
        /// </summary>
        public bool Equals(MilsWorkState obj) {
            if (this != null) {
                if (obj != null) {
                    if (string.Equals(workKey, obj.workKey)) {
                        if (string.Equals(phaseName, obj.phaseName)) {
                            if (executionIndex == obj.executionIndex) {
                                return elapsedMillis == obj.elapsedMillis;
                            } else {
                                return false;
                            }
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return obj == null;
            }
        }

        /// <summary>
        /// Non-MilsWorkState arguments, null included, are unequal. Otherwise it uses the typed
        /// Equals.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is MilsWorkState obj2) {
                return Equals(obj2);
            } else {
                return false;
            }
        }
    }
}
