/*
 * Defines immutable records for the call lifecycle: the Request a client submits for one source
 * execution, the Binding that ties an admitted call to one execution, the DeviceObservation of the
 * single device's id, epoch, owner and status flags, and the lifecycle Command. Request, Binding
 * and DeviceObservation are filled once by their constructors and then only read through getters.
 * Equality, ordering and hashing are structural: fields are checked in declaration order and
 * strings ordinally. Some comparisons, equality checks and hashes are handed to helpers on the
 * enclosing class, such as CompareRequests, EqualsRequest, CompareBindings, HashBinding and
 * CompareDeviceObservations.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
namespace Melronor.Runtime{
public static partial class SilsCallLifecycle
{/// <summary>
/// A client-facing call submitted for one source execution. The client supplies the
/// device target and the allow-list of targets it may be handed off from.
/// </summary>
public sealed partial class Request : IEquatable<Request>, IStructuralEquatable, IComparable<Request>, IComparable, IStructuralComparable
{
/// <summary>
/// Keeps every field and property of Request from being trimmed, so reflection over the record
/// still finds them, including the structured printing in ToString.
/// </summary>
[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Melronor.Runtime.SilsCallLifecycle.Request))]
public Request(string callId, string callerWorkId, int callerExecId, string targetWorkId, string deviceId, long deviceEpoch, 
bool issue, FSharpSet<string> allowedHandoffFromTargets)
{this.callId = callId;
this.callerWorkId = callerWorkId;
this.callerExecId = callerExecId;
this.targetWorkId = targetWorkId;
// The constructor parameter deviceId is stored in deviceId4, and Equals compares that field.
this.deviceId4 = deviceId;
this.deviceEpoch = deviceEpoch;
this.issue = issue;
// The handoff allow-list is an immutable F# set stored as passed in. Equals compares it
// structurally by its elements, not by reference.
this.allowedHandoffFromTargets = allowedHandoffFromTargets;}
/// <summary>
/// Uses F# structured formatting with "%+A", which prints the record with its field names and
/// values. Use it for logs, not as a stable key.
/// </summary>
public override string ToString() {return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Request, string>>(new PrintfFormat<FSharpFunc<Request, string>, Unit, string, string, Request>("%+A")).Invoke(this);}
/// <summary>
/// Orders by callId, then callerWorkId, both ordinal, then callerExecId, and stops at the first
/// field that differs. A non-null instance sorts after null, and two nulls compare equal.
/// </summary>
public int CompareTo(Request? obj){if(((object)this)!=null){if(((object)obj)!=null){int num=string.CompareOrdinal(callId,obj.callId);if(num<0){return num;}
if(num>0){return num;}
int num2=string.CompareOrdinal(callerWorkId,obj.callerWorkId);if(num2<0){return num2;}
if(num2>0){return num2;}
// Yields only -1, 0 or 1 without subtracting. For example, callerExecId 3 against 7 gives 0 - 1 =
// -1. Plain subtraction of extreme values could overflow and flip the sign.
int num3=((callerExecId>obj.callerExecId) ? 1 : 0)-((callerExecId<obj.callerExecId) ? 1 : 0);if(num3<0){return num3;}
if(num3>0){return num3;}
// When callId, callerWorkId and callerExecId all tie, CompareRequests decides the order.
return CompareRequests(this,obj,null);}
else{return 1;}}
else if((object)obj!=null){return -1;}
return 0;}
/// <summary>
/// Casts without a type test, so a non-Request argument throws InvalidCastException. A null
/// argument arrives as a null Request and compares as less than this instance.
/// </summary>
public int CompareTo(object? obj){return CompareTo((Request)obj);}
/// <summary>
/// Same ordinal ordering as the typed overload. On a three-field tie, the supplied comparer goes to
/// CompareRequestsWith instead of CompareRequests.
/// </summary>
public int CompareTo(object? obj,IComparer comp){var obj2=(Request)obj;if(((object)this)!=null){if(((object)((Request)obj))!=null){int num=string.CompareOrdinal(callId,obj2.callId);if(num<0){return num;}
if(num>0){return num;}
int num2=string.CompareOrdinal(callerWorkId,obj2.callerWorkId);if(num2<0){return num2;}
if(num2>0){return num2;}
int num3=((callerExecId>obj2.callerExecId) ? 1 : 0)-((callerExecId<obj2.callerExecId) ? 1 : 0);if(num3<0){return num3;}
if(num3>0){return num3;}
return CompareRequestsWith(comp,this,obj2,null);}
else{return 1;}}
else if((object)((Request)obj)!=null){return -1;}
return 0;}
/// <summary>
/// HashRequest computes the hash with the given comparer. The parameterless GetHashCode below
/// passes F#'s generic equality comparer, so hashing follows the same structural rules as equality.
/// </summary>
public int GetHashCode(IEqualityComparer comp){if(((object)this)!=null){return HashRequest(comp,this,null);}
return 0;}
public sealed override int GetHashCode(){return GetHashCode(LanguagePrimitives.GenericEqualityComparer);}
/// <summary>
/// EqualsRequest does the field work here. If this is null, the result is true only when obj is
/// also null.
/// </summary>
public bool Equals(Request? obj,IEqualityComparer comp){if(((object)this)!=null){return EqualsRequest(this,obj,comp,null);}
return((object)obj)==null;}
/// <summary>
/// An argument that is null or not a Request yields false rather than throwing.
/// </summary>
public bool Equals(object? obj,IEqualityComparer comp){var obj2=obj as Request;if(((object)obj2)!=null){return Equals(obj2,comp);}
return false;}
/// <summary>
/// Compares all eight fields, strings ordinally, and returns false at the first mismatch. The
/// allow-list set is compared last, since it is the costliest check.
/// </summary>
public bool Equals(Request? obj){if(((object)this)!=null){if(((object)obj)!=null){if(string.Equals(callId,obj.callId)){if(string.Equals(callerWorkId,obj.callerWorkId)){if(callerExecId==obj.callerExecId){if(string.Equals(targetWorkId,obj.targetWorkId)){if(string.Equals(deviceId4,obj.deviceId4)){if(deviceEpoch==obj.deviceEpoch){if(issue==obj.issue){return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(allowedHandoffFromTargets,obj.allowedHandoffFromTargets);}
return false;}
return false;}
return false;}
return false;}
return false;}
return false;}
return false;}
return false;}
return((object)obj)==null;}
public sealed override bool Equals(object? obj){var obj2=obj as Request;if(((object)obj2)!=null){return Equals(obj2);}
return false;}}
/// <summary>
/// A server-issued binding between an admitted call and the bounded one-shot execution it
/// may consume. DeviceId/DeviceEpoch are the ring's observed device id and epoch.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class Binding : IEquatable<Binding>, IStructuralEquatable, IComparable<Binding>, IComparable, IStructuralComparable
{
/// <summary>
/// The backing fields are hidden from the debugger, so the debugger shows values through the public
/// getters below.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal string runId4;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal string callExecId2;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal string deviceId2;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal long deviceEpoch;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal string targetWorkId;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal int targetExecId;
/// <summary>
/// The Field index fixes the record's field order at 0 through 5. F# reflection and printing read
/// fields in this order.
/// </summary>
[CompilationMapping(SourceConstructFlags.Field, 0)]
public string RunId{[DebuggerNonUserCode] get{return this.runId4;}}
[CompilationMapping(SourceConstructFlags.Field, 1)]
public string CallExecId{[DebuggerNonUserCode] get{return this.callExecId2;}}
[CompilationMapping(SourceConstructFlags.Field, 2)]
public string DeviceId{[DebuggerNonUserCode] get{return this.deviceId2;}}
[CompilationMapping(SourceConstructFlags.Field, 3)]
public long DeviceEpoch{[DebuggerNonUserCode] get{return this.deviceEpoch;}}
[CompilationMapping(SourceConstructFlags.Field, 4)]
public string TargetWorkId{[DebuggerNonUserCode] get{return this.targetWorkId;}}
[CompilationMapping(SourceConstructFlags.Field, 5)]
public int TargetExecId{[DebuggerNonUserCode] get{return this.targetExecId;}}
/// <summary>
/// Keeps every field and property of Binding from being trimmed, so reflection-based use such as
/// the "%+A" printing still sees them.
/// </summary>
[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Melronor.Runtime.SilsCallLifecycle.Binding))]
public Binding(string runId, string callExecId, string deviceId, long deviceEpoch, string targetWorkId, int targetExecId)
{this.runId4 = runId;
this.callExecId2 = callExecId;
this.deviceId2 = deviceId;
this.deviceEpoch = deviceEpoch;
this.targetWorkId = targetWorkId;
this.targetExecId = targetExecId;}
public override string ToString() {return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Binding, string>>(new PrintfFormat<FSharpFunc<Binding, string>, Unit, string, string, Binding>("%+A")).Invoke(this);}
/// <summary>
/// Orders first by runId, compared ordinally. A non-null Binding sorts after null.
/// </summary>
public int CompareTo(Binding? obj){if(((object)this)!=null){if(((object)obj)!=null){int num=string.CompareOrdinal(runId4,obj.runId4);if(num<0){return num;}
if(num>0){return num;}
// If callExecId is lower, that result is returned at once. Otherwise the callExecId result (zero
// or positive) is passed to CompareBindings with both instances, and CompareBindings produces the
// final order.
int tag=string.CompareOrdinal(callExecId2,obj.callExecId2);if(tag<0){return tag;}
return CompareBindings(this,obj,tag,null);}
else{return 1;}}
else if((object)obj!=null){return -1;}
return 0;}
public int CompareTo(object? obj){return CompareTo((Binding)obj);}
/// <summary>
/// With an explicit comparer, only runId is compared here. Any tie on runId is settled by
/// CompareBindingsWith.
/// </summary>
public int CompareTo(object? obj,IComparer comp){var obj2=(Binding)obj;if(((object)this)!=null){if(((object)((Binding)obj))!=null){int num=string.CompareOrdinal(runId4,obj2.runId4);if(num<0){return num;}
if(num>0){return num;}
return CompareBindingsWith(this,obj2,null);}
else{return 1;}}
else if((object)((Binding)obj)!=null){return -1;}
return 0;}
/// <summary>
/// The comparer argument is not used. HashBinding hashes this instance on its own.
/// </summary>
public int GetHashCode(IEqualityComparer comp){if(((object)this)!=null){return HashBinding(this,null);}
return 0;}
public sealed override int GetHashCode(){return GetHashCode(LanguagePrimitives.GenericEqualityComparer);}
/// <summary>
/// Checks all six fields directly, in order, and does not consult comp. Two Bindings are equal only
/// when runId, callExecId, deviceId, deviceEpoch, targetWorkId and targetExecId all match.
/// </summary>
public bool Equals(Binding? obj,IEqualityComparer comp){if(((object)this)!=null){if(((object)obj)!=null){if(string.Equals(runId4,obj.runId4)){if(string.Equals(callExecId2,obj.callExecId2)){if(string.Equals(deviceId2,obj.deviceId2)){if(deviceEpoch==obj.deviceEpoch){if(string.Equals(targetWorkId,obj.targetWorkId)){return targetExecId==obj.targetExecId;}
return false;}
return false;}
return false;}
return false;}
return false;}
return false;}
return((object)obj)==null;}
/// <summary>
/// A non-Binding or null argument returns false.
/// </summary>
public bool Equals(object? obj,IEqualityComparer comp){Binding binding=this;
var obj2=obj as Binding;if(((object)obj2)!=null){return binding.Equals(obj2,comp);}
return false;}
public bool Equals(Binding? obj){if(((object)this)!=null){if(((object)obj)!=null){if(string.Equals(runId4,obj.runId4)){if(string.Equals(callExecId2,obj.callExecId2)){if(string.Equals(deviceId2,obj.deviceId2)){if(deviceEpoch==obj.deviceEpoch){if(string.Equals(targetWorkId,obj.targetWorkId)){return targetExecId==obj.targetExecId;}
return false;}
return false;}
return false;}
return false;}
return false;}
return false;}
return((object)obj)==null;}
public sealed override bool Equals(object? obj){var obj2=obj as Binding;if(((object)obj2)!=null){return Equals(obj2);}
return false;}}
/// <summary>
/// The authoritative triple the calling engine observes on the ring's single device.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class DeviceObservation : IEquatable<DeviceObservation>, IStructuralEquatable, IComparable<DeviceObservation>, IComparable, IStructuralComparable
{
/// <summary>
/// The backing fields of the device snapshot: identity and epoch, the optional owning Binding, and
/// five status flags. Each is compared in Equals.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal string deviceId3;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal long epoch2;
/// <summary>
/// Holds None when the observation carries no Binding, and Some with the binding otherwise.
/// Ordering and equality compare it structurally through the binding's own fields.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal FSharpOption<Binding> owner2;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal bool ready;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal bool stopped;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal bool safeOutputsApplied;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal bool standaloneAckClearAllowed;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal bool releaseOnAck;
[CompilationMapping(SourceConstructFlags.Field, 0)]
public string DeviceId{[DebuggerNonUserCode] get{return this.deviceId3;}}
[CompilationMapping(SourceConstructFlags.Field, 1)]
public long Epoch{[DebuggerNonUserCode] get{return this.epoch2;}}
[CompilationMapping(SourceConstructFlags.Field, 2)]
public FSharpOption<Binding> Owner{[DebuggerNonUserCode] get{return this.owner2;}}
[CompilationMapping(SourceConstructFlags.Field, 3)]
public bool Ready{[DebuggerNonUserCode] get{return this.ready;}}
[CompilationMapping(SourceConstructFlags.Field, 4)]
public bool Stopped{[DebuggerNonUserCode] get{return this.stopped;}}
[CompilationMapping(SourceConstructFlags.Field, 5)]
public bool SafeOutputsApplied{[DebuggerNonUserCode] get{return this.safeOutputsApplied;}}
[CompilationMapping(SourceConstructFlags.Field, 6)]
public bool StandaloneAckClearAllowed{[DebuggerNonUserCode] get{return this.standaloneAckClearAllowed;}}
[CompilationMapping(SourceConstructFlags.Field, 7)]
public bool ReleaseOnAck{[DebuggerNonUserCode] get{return this.releaseOnAck;}}
/// <summary>
/// Keeps DeviceObservation's fields and properties from being trimmed, so reflection-based printing
/// and inspection still work.
/// </summary>
[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Melronor.Runtime.SilsCallLifecycle.DeviceObservation))]
public DeviceObservation(string deviceId, long epoch, FSharpOption<Binding> owner, bool ready, 
bool stopped, bool safeOutputsApplied, bool standaloneAckClearAllowed, bool releaseOnAck)
{this.deviceId3 = deviceId;
this.epoch2 = epoch;
this.owner2 = owner;
this.ready = ready;
this.stopped = stopped;
this.safeOutputsApplied = safeOutputsApplied;
this.standaloneAckClearAllowed = standaloneAckClearAllowed;
this.releaseOnAck = releaseOnAck;}
public override string ToString() {return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DeviceObservation, string>>(new PrintfFormat<FSharpFunc<DeviceObservation, string>, Unit, string, string, DeviceObservation>("%+A")).Invoke(this);}
/// <summary>
/// Orders by deviceId (ordinal), then epoch, then owner. Only when these three tie does
/// CompareDeviceObservations settle the remaining order.
/// </summary>
public int CompareTo(DeviceObservation? obj){if(((object)this)!=null){if(((object)obj)!=null){int num=string.CompareOrdinal(deviceId3,obj.deviceId3);if(num<0){return num;}
if(num>0){return num;}
// Yields -1, 0 or 1 without subtracting. Epoch 5 against 9 gives 0 - 1 = -1, and 9 against 5 gives
// 1. A long subtraction could overflow, and narrowing it to int would lose the sign.
int num2=((epoch2>obj.epoch2) ? 1 : 0)-((epoch2<obj.epoch2) ? 1 : 0);if(num2<0){return num2;}
if(num2>0){return num2;}
// Compares the optional owners with F#'s generic comparer, which looks inside Some values and
// orders them through Binding's comparison.
int num3=LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Binding>>(
LanguagePrimitives.GenericComparer,owner2,obj.owner2);if(num3<0){return num3;}
if(num3>0){return num3;}
return CompareDeviceObservations(this,obj,null);}
else{return 1;}}
else if((object)obj!=null){return -1;}
return 0;}
public int CompareTo(object? obj){return CompareTo((DeviceObservation)obj);}
public int CompareTo(object? obj,IComparer comp){var obj2=(DeviceObservation)obj;if(((object)this)!=null){if(((object)((DeviceObservation)obj))!=null){int num=string.CompareOrdinal(deviceId3,obj2.deviceId3);if(num<0){return num;}
if(num>0){return num;}
int num2=((epoch2>obj2.epoch2) ? 1 : 0)-((epoch2<obj2.epoch2) ? 1 : 0);if(num2<0){return num2;}
if(num2>0){return num2;}
// Unlike the typed overload, the owner comparison here uses the comparer passed by the caller.
int num3=LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Binding>>(comp,owner2,obj2.owner2);if(num3<0){return num3;}
if(num3>0){return num3;}
return CompareDeviceObservationsWith(this,obj2,null);}
else{return 1;}}
else if((object)((DeviceObservation)obj)!=null){return -1;}
return 0;}
/// <summary>
/// HashDeviceObservation computes the hash with the given comparer. The parameterless override
/// passes the generic equality comparer.
/// </summary>
public int GetHashCode(IEqualityComparer comp){if(((object)this)!=null){return HashDeviceObservation(comp,this,null);}
return 0;}
public sealed override int GetHashCode(){return GetHashCode(LanguagePrimitives.GenericEqualityComparer);}
public bool Equals(DeviceObservation? obj,IEqualityComparer comp){if(((object)this)!=null){return EqualsDeviceObservation(this,obj,comp,null);}
return((object)obj)==null;}
public bool Equals(object? obj,IEqualityComparer comp){DeviceObservation deviceObservation=this;
var obj2=obj as DeviceObservation;if(((object)obj2)!=null){return deviceObservation.Equals(obj2,comp);}
return false;}
/// <summary>
/// Equal only when the id, epoch, owner (structurally) and all five flags match. A change in any
/// flag, such as ready or stopped, makes two snapshots unequal.
/// </summary>
public bool Equals(DeviceObservation? obj){if(((object)this)!=null){if(((object)obj)!=null){if(string.Equals(deviceId3,obj.deviceId3)){if(epoch2==obj.epoch2){if(LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<Binding>>(owner2,obj.owner2)){if(ready==obj.ready){if(stopped==obj.stopped){if(safeOutputsApplied==obj.safeOutputsApplied){if(standaloneAckClearAllowed==obj.standaloneAckClearAllowed){return releaseOnAck==obj.releaseOnAck;}
return false;}
return false;}
return false;}
return false;}
return false;}
return false;}
return false;}
return false;}
return((object)obj)==null;}
public sealed override bool Equals(object? obj){var obj2=obj as DeviceObservation;if(((object)obj2)!=null){return Equals(obj2);}
return false;}}
/// <summary>
/// A client-facing lifecycle command.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed partial class Command : IEquatable<Command>, IStructuralEquatable, IComparable<Command>, IComparable, IStructuralComparable
{
/// <summary>
/// Backing fields of a lifecycle command. The command carries an id, the run and call execution it
/// targets, and the device epoch it was issued against.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal string commandId;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal string runId5;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal string callExecId3;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal long deviceEpoch;
/// <summary>
/// The target execution id and the result sequence number are optional and hold None when the
/// command does not carry them.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal FSharpOption<int> targetExecId;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal FSharpOption<long> resultSeqOption;
/// <summary>
/// The command's kind is stored in its own field, separate from the identifying fields above.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal CommandKind commandKind;
/// <summary>
/// Read-only getters over the backing fields, in the record order given by the Field indexes.
/// </summary>
[CompilationMapping(SourceConstructFlags.Field, 0)]
public string Id{[DebuggerNonUserCode] get{return this.commandId;}}
[CompilationMapping(SourceConstructFlags.Field, 1)]
public string RunId{[DebuggerNonUserCode] get{return this.runId5;}}
[CompilationMapping(SourceConstructFlags.Field, 2)]
public string CallExecId{[DebuggerNonUserCode] get{return this.callExecId3;}}
[CompilationMapping(SourceConstructFlags.Field, 3)]
public long DeviceEpoch{[DebuggerNonUserCode] get{return this.deviceEpoch;}}}
}
}
