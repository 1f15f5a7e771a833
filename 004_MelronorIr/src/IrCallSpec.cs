/*
 * An immutable record describing one call: its own id and index, the caller and target, optional
 * condition and observation expressions, predecessor lists, interlocks, action and sensing
 * policies, and I/O addresses. The constructor stores every argument as given, and each property
 * only returns its field. Equality, ordering and hashing all begin with the fields declared on
 * this class and then hand the remaining fields to IrCallSpecOps. Ordering first compares callId
 * ordinally. The typed Equals checks callId, callIndex and callerWorkId, while the comparer-based
 * Equals also checks the raw target, the target ids and targetApiNameOpt before delegating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// The RecordType mapping lets F# reflection and F# printers treat the class as a record. The
    /// public surface is read-only. The fields are internal and not readonly, though, so code in
    /// the same assembly can still assign them after construction.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class IrCallSpec : IEquatable<IrCallSpec>, IStructuralEquatable, IComparable<IrCallSpec>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Every backing field is hidden from the debugger, so a debugger view shows only the
        /// properties. callId is the first key that both ordering and every Equals overload check.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callId;
        /// <summary>
        /// callIndex is compared right after callId in both typed Equals overloads. The generic
        /// CompareTo does not check it itself; it is left to IrCallSpecOps.CompareRemaining.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int callIndex;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callerWorkId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string rawTargetRef;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string targetWorkId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string targetSystemName;
        /// <summary>
        /// An absent option is FSharpOption None, which is null at runtime. Callers should test it
        /// with IsSome or IsNone rather than reading Value directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> targetApiNameOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> observeExprOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> observeWorkIdOpt;
        /// <summary>
        /// An empty FSharpList is FSharpList.Empty, not null. The constructor does not replace a
        /// null argument with Empty, so a caller passing null leaves a null list here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> executionUnsupportedReasons;
        /// <summary>
        /// predecessorCallIds and predecessorCallIndices are stored as two separate lists. Nothing
        /// here checks that their lengths or orders correspond.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> predecessorCallIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<int> predecessorCallIndices;
        /// <summary>
        /// reuseCompleted is a plain bool with no default; its value comes only from the
        /// constructor argument.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool reuseCompleted;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> whenExpr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> whileExpr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrInterlockSpec> interlocks;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Melronor.Core.ActionPolicy> actionOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<Melronor.Core.SensingPolicy> sensingOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> contactOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> ioSpecs;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> sensorInputAddressOpt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> actuatorOutputAddressOpt;

        /// <summary>
        /// The number in each CompilationMapping attribute is the field's position, from 0 to 21.
        /// It matches the constructor parameter order, which F# reflection uses to rebuild the
        /// record. Keep the numbers and the parameter order in step when adding or moving fields.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string CallId
        {
            [DebuggerNonUserCode]
            get
            {
                return callId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int CallIndex
        {
            [DebuggerNonUserCode]
            get
            {
                return callIndex;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string CallerWorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return callerWorkId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string RawTargetRef
        {
            [DebuggerNonUserCode]
            get
            {
                return rawTargetRef;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string TargetWorkId
        {
            [DebuggerNonUserCode]
            get
            {
                return targetWorkId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string TargetSystemName
        {
            [DebuggerNonUserCode]
            get
            {
                return targetSystemName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpOption<string> TargetApiNameOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return targetApiNameOpt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpOption<string> ObserveExprOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return observeExprOpt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpOption<string> ObserveWorkIdOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return observeWorkIdOpt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpList<string> ExecutionUnsupportedReasons
        {
            [DebuggerNonUserCode]
            get
            {
                return executionUnsupportedReasons;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public FSharpList<string> PredecessorCallIds
        {
            [DebuggerNonUserCode]
            get
            {
                return predecessorCallIds;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpList<int> PredecessorCallIndices
        {
            [DebuggerNonUserCode]
            get
            {
                return predecessorCallIndices;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public bool ReuseCompleted
        {
            [DebuggerNonUserCode]
            get
            {
                return reuseCompleted;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public FSharpOption<string> WhenExpr
        {
            [DebuggerNonUserCode]
            get
            {
                return whenExpr;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public FSharpOption<string> WhileExpr
        {
            [DebuggerNonUserCode]
            get
            {
                return whileExpr;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public FSharpList<IrInterlockSpec> Interlocks
        {
            [DebuggerNonUserCode]
            get
            {
                return interlocks;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public FSharpOption<Melronor.Core.ActionPolicy> ActionOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return actionOpt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public FSharpOption<Melronor.Core.SensingPolicy> SensingOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return sensingOpt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 18)]
        public FSharpOption<string> ContactOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return contactOpt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 19)]
        public FSharpList<string> IoSpecs
        {
            [DebuggerNonUserCode]
            get
            {
                return ioSpecs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 20)]
        public FSharpOption<string> SensorInputAddressOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return sensorInputAddressOpt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 21)]
        public FSharpOption<string> ActuatorOutputAddressOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return actuatorOutputAddressOpt;
            }
        }

        /// <summary>
        /// DynamicDependency keeps every public and non-public field and property of this type when
        /// the app is trimmed. Reflection-based users such as the %+A printer in ToString can then
        /// still find them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(IrCallSpec))]
        public IrCallSpec(string callId, int callIndex, string callerWorkId, string rawTargetRef, string targetWorkId, string targetSystemName, FSharpOption<string> targetApiNameOpt, FSharpOption<string> observeExprOpt, FSharpOption<string> observeWorkIdOpt, FSharpList<string> executionUnsupportedReasons, FSharpList<string> predecessorCallIds, FSharpList<int> predecessorCallIndices, bool reuseCompleted, FSharpOption<string> whenExpr, FSharpOption<string> whileExpr, FSharpList<IrInterlockSpec> interlocks, FSharpOption<Melronor.Core.ActionPolicy> actionOpt, FSharpOption<Melronor.Core.SensingPolicy> sensingOpt, FSharpOption<string> contactOpt, FSharpList<string> ioSpecs, FSharpOption<string> sensorInputAddressOpt, FSharpOption<string> actuatorOutputAddressOpt)
        {
            // Arguments are stored without validation. Null strings, null lists and a negative
            // callIndex are all accepted unchanged.
            this.callId = callId;
            this.callIndex = callIndex;
            this.callerWorkId = callerWorkId;
            this.rawTargetRef = rawTargetRef;
            this.targetWorkId = targetWorkId;
            this.targetSystemName = targetSystemName;
            this.targetApiNameOpt = targetApiNameOpt;
            this.observeExprOpt = observeExprOpt;
            this.observeWorkIdOpt = observeWorkIdOpt;
            this.executionUnsupportedReasons = executionUnsupportedReasons;
            this.predecessorCallIds = predecessorCallIds;
            this.predecessorCallIndices = predecessorCallIndices;
            this.reuseCompleted = reuseCompleted;
            this.whenExpr = whenExpr;
            this.whileExpr = whileExpr;
            this.interlocks = interlocks;
            this.actionOpt = actionOpt;
            this.sensingOpt = sensingOpt;
            this.contactOpt = contactOpt;
            this.ioSpecs = ioSpecs;
            this.sensorInputAddressOpt = sensorInputAddressOpt;
            this.actuatorOutputAddressOpt = actuatorOutputAddressOpt;
        }

        public override string ToString()
        {
            // ToString formats the whole record with the F# "%+A" structured printer. The text
            // therefore grows with the size of the lists and nested specs.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<IrCallSpec, string>, Unit, string, string, IrCallSpec>("%+A")).Invoke(this);
        }

        public int CompareTo(IrCallSpec obj)
        {
            // A null receiver sorts before any non-null value, and two nulls compare as equal.
            if (this is null)
            {
                if (obj is null)
                {
                    return 0;
                }

                return -1;
            }

            // A non-null instance sorts after null, returning 1.
            if (obj is null)
            {
                return 1;
            }

            // The ordinal comparison works on character codes, not culture rules. For example, "B"
            // sorts before "a" because 66 is less than 97, and "call10" sorts before "call2"
            // because '1' is less than '2'.
            int num = string.CompareOrdinal(callId, obj.callId);
            // A negative result returns at once. A zero or positive result is passed, together
            // with num, to IrCallSpecOps.CompareRemaining, which produces the final value.
            return num < 0 ? num : IrCallSpecOps.CompareRemaining(this, obj, num, null);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for any object that is not an IrCallSpec. A
            // null argument becomes a null IrCallSpec, so the result is 1.
            return CompareTo((IrCallSpec)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The cast has the same effect as in the non-generic CompareTo. Unlike the generic
            // overload, it does not compare callId here; every field is left to
            // CompareWithComparer using the supplied comparer.
            IrCallSpec other = (IrCallSpec)obj;
            if (this is null)
            {
                if (other is null)
                {
                    return 0;
                }

                return -1;
            }

            if (other is null)
            {
                return 1;
            }

            return IrCallSpecOps.CompareWithComparer(comp, this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // A null receiver hashes to 0.
            if (this is null)
            {
                return 0;
            }

            // The hash is computed by IrCallSpecOps.HashWithComparer with the supplied comparer.
            // To keep hash containers correct, fields that affect equality must feed this hash.
            return IrCallSpecOps.HashWithComparer(comp, this, null);
        }

        public sealed override int GetHashCode()
        {
            // The parameterless hash uses F# structural equality semantics through
            // GenericEqualityComparer. It therefore agrees with Equals(object, IEqualityComparer)
            // when that overload is given the same comparer.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(IrCallSpec obj, IEqualityComparer comp)
        {
            if (this is null)
            {
                return obj is null;
            }

            // The cheap ordinal string and int checks run first and short-circuit on the first
            // mismatch. Only after they pass is targetApiNameOpt compared through the comparer. In
            // that comparison two None values are equal, and None never equals Some.
            if (!(obj is null) && string.Equals(callId, obj.callId) && callIndex == obj.callIndex && string.Equals(callerWorkId, obj.callerWorkId) && string.Equals(rawTargetRef, obj.rawTargetRef) && string.Equals(targetWorkId, obj.targetWorkId) && string.Equals(targetSystemName, obj.targetSystemName) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, targetApiNameOpt, obj.targetApiNameOpt))
            {
                // The fields after targetApiNameOpt are compared by
                // IrCallSpecOps.EqualsRemainingWithComparer with the same comparer.
                return IrCallSpecOps.EqualsRemainingWithComparer(this, obj, comp, null);
            }

            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Null or any other type returns false rather than throwing, unlike CompareTo(object).
            if (!(obj is IrCallSpec other))
            {
                return false;
            }

            return Equals(other, comp);
        }

        public bool Equals(IrCallSpec obj)
        {
            if (this is null)
            {
                return obj is null;
            }

            // The typed Equals checks only callId, callIndex and callerWorkId here, using ordinal,
            // case-sensitive string equality. Every other field is left to
            // IrCallSpecOps.EqualsRemaining.
            if (!(obj is null) && string.Equals(callId, obj.callId) && callIndex == obj.callIndex && string.Equals(callerWorkId, obj.callerWorkId))
            {
                return IrCallSpecOps.EqualsRemaining(this, obj, null);
            }

            return false;
        }

        public sealed override bool Equals(object obj)
        {
            // Null or a non-IrCallSpec argument gives false. Otherwise the call goes to the typed
            // Equals, which does not take a comparer.
            if (!(obj is IrCallSpec other))
            {
                return false;
            }

            return Equals(other);
        }
    }
}
