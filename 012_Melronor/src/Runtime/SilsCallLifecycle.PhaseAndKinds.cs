/*
 * Defines the call lifecycle's small value types. Phase, CommandKind and ResultKind are F# unions
 * with no case data, so an instance is identified only by its integer tag. Request is a read-only
 * record that describes one call from a caller work to a target work. For each union, every
 * equality, hash and ordering member comes down to comparing or returning the tag, so two
 * instances with the same tag are interchangeable whatever their reference identity. Ordering
 * follows the case numbers, and null sorts before any case.
 */
namespace Melronor.Runtime;

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Rt;

public static partial class SilsCallLifecycle
{
    public sealed partial class Phase : IEquatable<Phase>, System.Collections.IStructuralEquatable, IComparable<Phase>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Renders the case through F# %+A structured formatting, so the text is the case as
        /// FSharp.Core prints a union value rather than the bare tag number.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Phase, string>>(new PrintfFormat<FSharpFunc<Phase, string>, Unit, string, string, Phase>("%+A")).Invoke(this);
        /// <summary>
        /// Orders by tag, so cases sort by case number, and a null argument sorts below any
        /// instance, giving 1. The result is the tag difference rather than a fixed -1, 0 or 1:
        /// tags 0 and 2 give 0 - 2 = -2. Callers should rely only on the sign.
        /// </summary>
        public int CompareTo(Phase obj)
        {
            if (this == null)
            {
                return obj != null ? -1 : 0;
            }
            if (obj != null)
            {
                int num = this._tag;
                int num2 = obj._tag;
                if (num == num2)
                {
                    return 0;
                }
                return num - num2;
            }
            return 1;
        }
        /// <summary>
        /// The cast comes before delegation, so an argument of another type throws
        /// InvalidCastException. A null argument passes through as a null Phase and yields 1.
        /// </summary>
        public int CompareTo(object? obj) => this.CompareTo((Phase)obj);
        /// <summary>
        /// The comparer argument is never consulted, so this gives the same result as
        /// CompareTo(Phase) for the same argument, including the InvalidCastException for a foreign
        /// type.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            Phase phase = (Phase)obj;
            if (this == null)
            {
                return (Phase)obj != null ? -1 : 0;
            }
            if ((Phase)obj != null)
            {
                int num = this._tag;
                int tag = phase._tag;
                if (num == tag)
                {
                    return 0;
                }
                return num - tag;
            }
            return 1;
        }
        /// <summary>
        /// The hash is the tag itself and ignores the comparer. This keeps it consistent with
        /// Equals, because equal values always share a tag.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return this._tag;
            }
            return 0;
        }
        /// <summary>
        /// Delegates with FSharpCore's generic comparer so both hash paths return the same tag
        /// value.
        /// </summary>
        public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public bool Equals(Phase obj, System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj != null)
            {
                int num = this._tag;
                int tag = obj._tag;
                return num == tag;
            }
            return false;
        }
        /// <summary>
        /// Any object that is not a Phase, null included, gives false before the tag comparison
        /// runs.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            Phase phase = this;
            Phase phase2 = obj as Phase;
            return phase2 != null && phase.Equals(phase2, comp);
        }
        /// <summary>
        /// Equality is tag equality, so two distinct Phase references with the same tag compare
        /// equal.
        /// </summary>
        public bool Equals(Phase? obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj != null)
            {
                int num = this._tag;
                int tag = obj._tag;
                return num == tag;
            }
            return false;
        }
        public sealed override bool Equals(object? obj)
        {
            Phase phase = obj as Phase;
            return phase != null && this.Equals(phase);
        }
    }
    /// <summary>
    /// Command union with two cases, AckResult at tag 0 and CancelCall at tag 1.
    /// RequireQualifiedAccess means callers write CommandKind.AckResult, and DebuggerDisplay shows
    /// __DebugDisplay's text without quotes (nq).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [RequireQualifiedAccess]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class CommandKind : IEquatable<CommandKind>, System.Collections.IStructuralEquatable, IComparable<CommandKind>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The constructor is internal, so code outside this assembly can reach only the shared
        /// case instances. DynamicDependency keeps this type's fields, properties and nested types
        /// from being trimmed, because reflection-based structured printing reads them.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CommandKind))]
        internal CommandKind(int _tag)
        {
            this._tag = _tag;
        }
        /// <summary>
        /// Same structured printing as ToString but with the %+0.8A format, used only for the
        /// debugger view set by the DebuggerDisplay attribute.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CommandKind, string>>(new PrintfFormat<FSharpFunc<CommandKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CommandKind, string>>(new PrintfFormat<FSharpFunc<CommandKind, string>, Unit, string, string, CommandKind>("%+A")).Invoke(this);
        /// <summary>
        /// Case number, 0 for AckResult and 1 for CancelCall. Tag, the Is properties, equality,
        /// hashing and ordering all read only this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        /// <summary>
        /// One shared instance per case is created during type initialisation, so AckResult returns
        /// the same reference on each call.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly CommandKind _unique_AckResult = new CommandKind(0);
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static CommandKind AckResult => _unique_AckResult;
        /// <summary>
        /// Tests the tag, not reference identity, so it also holds for any other instance built
        /// with tag 0.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAckResult => this._tag == 0;
        /// <summary>
        /// Shared instance for tag 1, returned by every read of CancelCall.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly CommandKind _unique_CancelCall = new CommandKind(1);
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static CommandKind CancelCall => _unique_CancelCall;
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsCancelCall => this._tag == 1;
        /// <summary>
        /// Exposes the case number for switch-style dispatch. For the two instances this type
        /// creates, the value is 0 or 1.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => this._tag;
        /// <summary>
        /// AckResult sorts before CancelCall: AckResult.CompareTo(CancelCall) returns 0 - 1 = -1,
        /// and the reverse returns 1.
        /// </summary>
        public int CompareTo(CommandKind obj)
        {
            if (this == null)
            {
                return obj != null ? -1 : 0;
            }
            if (obj != null)
            {
                int num = this._tag;
                int num2 = obj._tag;
                if (num == num2)
                {
                    return 0;
                }
                return num - num2;
            }
            return 1;
        }
        /// <summary>
        /// A non-CommandKind argument throws InvalidCastException from the cast, while null sorts
        /// below this instance and yields 1.
        /// </summary>
        public int CompareTo(object? obj) => this.CompareTo((CommandKind)obj);
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            CommandKind commandKind = (CommandKind)obj;
            if (this == null)
            {
                return (CommandKind)obj != null ? -1 : 0;
            }
            if ((CommandKind)obj != null)
            {
                int num = this._tag;
                int tag = commandKind._tag;
                if (num == tag)
                {
                    return 0;
                }
                return num - tag;
            }
            return 1;
        }
        /// <summary>
        /// Hash equals the tag (0 or 1 for the created instances), which stays consistent with
        /// tag-based Equals.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return this._tag;
            }
            return 0;
        }
        public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public bool Equals(CommandKind obj, System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj != null)
            {
                int num = this._tag;
                int tag = obj._tag;
                return num == tag;
            }
            return false;
        }
        /// <summary>
        /// Returns false for null or any other type, so mixing CommandKind and ResultKind values
        /// with equal tags never compares equal.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            CommandKind commandKind = this;
            CommandKind commandKind2 = obj as CommandKind;
            return commandKind2 != null && commandKind.Equals(commandKind2, comp);
        }
        /// <summary>
        /// Equality is tag equality, so two distinct CommandKind references with the same tag
        /// compare equal.
        /// </summary>
        public bool Equals(CommandKind? obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj != null)
            {
                int num = this._tag;
                int tag = obj._tag;
                return num == tag;
            }
            return false;
        }
        public sealed override bool Equals(object? obj)
        {
            CommandKind commandKind = obj as CommandKind;
            return commandKind != null && this.Equals(commandKind);
        }
    }
    /// <summary>
    /// Outcome union with four cases, numbered Success 0, Failure 1, Interruption 2 and Bypass 3.
    /// That numbering sets both the Tag values and the sort order used by the comparison members
    /// below.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [RequireQualifiedAccess]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class ResultKind : IEquatable<ResultKind>, System.Collections.IStructuralEquatable, IComparable<ResultKind>, IComparable, System.Collections.IStructuralComparable
    {
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ResultKind))]
        internal ResultKind(int _tag)
        {
            this._tag = _tag;
        }
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ResultKind, string>>(new PrintfFormat<FSharpFunc<ResultKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ResultKind, string>>(new PrintfFormat<FSharpFunc<ResultKind, string>, Unit, string, string, ResultKind>("%+A")).Invoke(this);
        /// <summary>
        /// Case number in the range 0 to 3 for the shared instances. The Is properties, equality,
        /// hashing and ordering read nothing else.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        /// <summary>
        /// Shared instances are created during type initialisation, one per case, so each static
        /// case property keeps returning its own single reference.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ResultKind _unique_Success = new ResultKind(0);
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ResultKind Success => _unique_Success;
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSuccess => this._tag == 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ResultKind _unique_Failure = new ResultKind(1);
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ResultKind Failure => _unique_Failure;
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFailure => this._tag == 1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ResultKind _unique_Interruption = new ResultKind(2);
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ResultKind Interruption => _unique_Interruption;
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInterruption => this._tag == 2;
        /// <summary>
        /// Bypass has the highest tag, so it sorts after every other outcome.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ResultKind _unique_Bypass = new ResultKind(3);
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ResultKind Bypass => _unique_Bypass;
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBypass => this._tag == 3;
        /// <summary>
        /// Case number for switch-style dispatch. Adding a case would shift no existing value only
        /// if the new case is appended with tag 4.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => this._tag;
        /// <summary>
        /// Sorts by case number, so a sorted list of outcomes runs Success, Failure, Interruption,
        /// Bypass. As a worked value, Bypass.CompareTo(Success) returns 3 - 0 = 3, so only the sign
        /// is meaningful.
        /// </summary>
        public int CompareTo(ResultKind obj)
        {
            if (this == null)
            {
                return obj != null ? -1 : 0;
            }
            if (obj != null)
            {
                int num = this._tag;
                int num2 = obj._tag;
                if (num == num2)
                {
                    return 0;
                }
                return num - num2;
            }
            return 1;
        }
        /// <summary>
        /// Casts before delegating, so a non-ResultKind argument throws InvalidCastException, and
        /// null yields 1.
        /// </summary>
        public int CompareTo(object? obj) => this.CompareTo((ResultKind)obj);
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            ResultKind resultKind = (ResultKind)obj;
            if (this == null)
            {
                return (ResultKind)obj != null ? -1 : 0;
            }
            if ((ResultKind)obj != null)
            {
                int num = this._tag;
                int tag = resultKind._tag;
                if (num == tag)
                {
                    return 0;
                }
                return num - tag;
            }
            return 1;
        }
        /// <summary>
        /// The hash is the tag, 0 to 3 for the shared instances, so hash buckets separate the four
        /// outcomes exactly.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return this._tag;
            }
            return 0;
        }
        public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public bool Equals(ResultKind obj, System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj != null)
            {
                int num = this._tag;
                int tag = obj._tag;
                return num == tag;
            }
            return false;
        }
        /// <summary>
        /// Gives false for null or any non-ResultKind object, and otherwise compares tags.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            ResultKind resultKind = this;
            ResultKind resultKind2 = obj as ResultKind;
            return resultKind2 != null && resultKind.Equals(resultKind2, comp);
        }
        public bool Equals(ResultKind? obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj != null)
            {
                int num = this._tag;
                int tag = obj._tag;
                return num == tag;
            }
            return false;
        }
        /// <summary>
        /// The typed overload does the tag check, so Success.Equals((object)ResultKind.Success) is
        /// true.
        /// </summary>
        public sealed override bool Equals(object? obj)
        {
            ResultKind resultKind = obj as ResultKind;
            return resultKind != null && this.Equals(resultKind);
        }
    }
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class Request : IEquatable<Request>, System.Collections.IStructuralEquatable, IComparable<Request>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Each field is internal and exposed through a get-only property, so code outside this
        /// assembly can read a Request but not change it. The CompilationMapping Field index on
        /// each property gives its position in the record.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callId;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string CallId
        {
            [DebuggerNonUserCode]
            get => this.callId;
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callerWorkId;
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string CallerWorkId
        {
            [DebuggerNonUserCode]
            get => this.callerWorkId;
        }
        /// <summary>
        /// Caller execution number stored as an int, beside the caller work's string id.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int callerExecId;
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public int CallerExecId
        {
            [DebuggerNonUserCode]
            get => this.callerExecId;
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string targetWorkId;
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string TargetWorkId
        {
            [DebuggerNonUserCode]
            get => this.targetWorkId;
        }
        /// <summary>
        /// Backs the DeviceId property. The record field is named by the property, DeviceId at
        /// position 4, not by this field name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string deviceId4;
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string DeviceId
        {
            [DebuggerNonUserCode]
            get => this.deviceId4;
        }
        /// <summary>
        /// Held as a 64-bit value alongside DeviceId, and exposed unchanged by DeviceEpoch.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long deviceEpoch;
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public long DeviceEpoch
        {
            [DebuggerNonUserCode]
            get => this.deviceEpoch;
        }
        /// <summary>
        /// Plain boolean flag at record position 6, read through Issue.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool issue;
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public bool Issue
        {
            [DebuggerNonUserCode]
            get => this.issue;
        }
        /// <summary>
        /// Stored as an immutable F# set of strings, which is ordered by string comparison.
        /// Membership checks are tree lookups, and the collection cannot be changed through this
        /// record.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpSet<string> allowedHandoffFromTargets;
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpSet<string> AllowedHandoffFromTargets
        {
            [DebuggerNonUserCode]
            get => this.allowedHandoffFromTargets;
        }
    }
}
