/*
 * Holds the records that describe a two-dimensional SCADA scene: device instances, per-step
 * records and per-device-use records, plus the Scene2d container that lists them all. Each record
 * gets F# structural ordering, equality and hashing. Each CompareTo checks fields in a fixed order
 * and returns early once the order is decided. An undecided result goes to a helper method
 * together with both instances. Each Equals stops at the first mismatching field. Each GetHashCode
 * folds field hashes one at a time into a running value. The comparer-taking overloads pass the
 * caller's IComparer or IEqualityComparer into nested comparisons; the plain overloads use the F#
 * generic comparer or each field's own Equals.
 */
namespace Melronor.Host {
    using Melronor.Ir;
    using Melronor.Runtime;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Prelude = Microsoft.FSharp.Core.ExtraTopLevelOperators;
    using PrintfModule = Microsoft.FSharp.Core.PrintfModule;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    public static partial class HostScada {

        public sealed partial class DeviceInst : IEquatable<DeviceInst>, IComparable<DeviceInst>, IComparable, IStructuralEquatable, IStructuralComparable {
            /// <summary>
            /// Orders device instances by instanceId, then name, then kind, then x2. Both strings
            /// are compared ordinally, so "B" sorts before "a" because code point 66 is below 97. A
            /// null receiver ranks below any instance, and two nulls tie at 0.
            /// </summary>
            public int CompareTo(DeviceInst obj) {
                if (((object)this) == null) {
                    return ((object)obj) == null ? 0 : -1;
                }

                if (((object)obj) == null) {
                    return 1;
                }

                int num;
                // The F# generic comparer is reloaded before each field, but it is only used for
                // kind and for the NaN fallback on x2.
                IComparer gENERIC_COMPARER_TAIL = LanguagePrimitives.GenericComparer;
                // CompareOrdinal compares UTF-16 code units and places null before any string. Its
                // result can be any negative or positive number, not just -1 or 1, and it is
                // returned unchanged, so callers must rely only on its sign.
                num = string.CompareOrdinal(instanceId, obj.instanceId);
                if (num < 0) {
                    return num;
                }

                if (num > 0) {
                    return num;
                }

                gENERIC_COMPARER_TAIL = LanguagePrimitives.GenericComparer;
                int num2 = string.CompareOrdinal(name, obj.name);
                if (num2 < 0) {
                    return num2;
                }

                if (num2 > 0) {
                    return num2;
                }

                gENERIC_COMPARER_TAIL = LanguagePrimitives.GenericComparer;
                int num3 = kind.CompareTo(obj.kind, gENERIC_COMPARER_TAIL);
                if (num3 < 0) {
                    return num3;
                }

                if (num3 > 0) {
                    return num3;
                }

                gENERIC_COMPARER_TAIL = LanguagePrimitives.GenericComparer;
                double num4 = x2;
                double num5 = obj.x2;
                int num6;
                // These three tests settle every ordinary pair of doubles, and -0.0 ties with 0.0.
                // Only when x2 or obj.x2 is NaN do all three fail, and that case falls to the F#
                // generic comparison with the same comparer.
                if (num4 < num5) {
                    num6 = -1;
                }
                else if (num4 > num5) {
                    num6 = 1;
                }
                else if (num4 == num5) {
                    num6 = 0;
                }
                else {
                    num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(gENERIC_COMPARER_TAIL, num4, num5);
                }

                int num7 = num6;
                // Only a negative x2 result returns here. A zero or positive result is passed to
                // lwk together with both instances, and lwk's value becomes the result in those
                // cases.
                if (num7 < 0) {
                    return num7;
                }

                return lwk(this, obj, num7, null);
            }

            /// <summary>
            /// Casts and delegates to the typed overload. A null argument becomes a null DeviceInst
            /// and yields 1; an object of another type throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj) {
                return CompareTo((DeviceInst)obj);
            }

            public int CompareTo(object obj, IComparer comp) {
                // The cast runs before the null checks, so an argument of the wrong type throws
                // before any field is read.
                DeviceInst deviceInst = (DeviceInst)obj;
                if (((object)this) == null) {
                    return ((object)(DeviceInst)obj) == null ? 0 : -1;
                }

                if (((object)((DeviceInst)obj)) == null) {
                    return 1;
                }

                int num = string.CompareOrdinal(instanceId, deviceInst.instanceId);
                if (num < 0) {
                    return num;
                }

                if (num > 0) {
                    return num;
                }

                int num2 = string.CompareOrdinal(name, deviceInst.name);
                if (num2 < 0) {
                    return num2;
                }

                if (num2 > 0) {
                    return num2;
                }

                // Unlike the typed overload, kind and the NaN fallback below use the caller's
                // comparer. This keeps an outer structural comparison's semantics all the way
                // down.
                int num3 = kind.CompareTo(deviceInst.kind, comp);
                if (num3 < 0) {
                    return num3;
                }

                if (num3 > 0) {
                    return num3;
                }

                double num4 = x2;
                double num5 = deviceInst.x2;
                int num6;
                if (num4 < num5) {
                    num6 = -1;
                }
                else if (num4 > num5) {
                    num6 = 1;
                }
                else if (num4 == num5) {
                    num6 = 0;
                }
                else {
                    num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num4, num5);
                }

                int num7 = num6;
                if (num7 < 0) {
                    return num7;
                }

                // The caller's comparer, both instances and the partial x2 result are handed to
                // lwm, whose value is returned.
                return lwm(comp, this, deviceInst, num7, null);
            }

            /// <summary>
            /// Each step computes num = -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt;
            /// 2)). Starting from 0, the first step gives -1640531527 + hash(calledBy). Every later
            /// field is added to the shifted previous value, so reordering these lines changes
            /// every hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                if (((object)this) == null) {
                    return 0;
                }

                int num = 0;
                num = -1640531527 + (calledBy.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, pairRight) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, alias) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (works2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, h) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, w2) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, y) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, x2) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (kind.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // name and instanceId use the string's own GetHashCode and ignore comp; a null
                // string contributes 0.
                int num2 = -1640531527;
                string text = name;
                int num3;
                if (text != null) {
                    num3 = ((object)text).GetHashCode();
                }
                else {
                    num3 = 0;
                }

                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                int num4 = -1640531527;
                text = instanceId;
                int num5;
                if (text != null) {
                    num5 = ((object)text).GetHashCode();
                }
                else {
                    num5 = 0;
                }

                num = num4 + (num5 + ((num << 6) + (num >> 2)));
                return num;
            }

            /// <summary>
            /// Uses the F# generic equality comparer, so the default hash follows the same
            /// per-field folding as the structural one.
            /// </summary>
            public override int GetHashCode() {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Checks instanceId and name with ordinal, null-safe string equality, then kind with
            /// the caller's comparer, returning false at the first difference. x2 is not checked
            /// here before the result is taken from lwn.
            /// </summary>
            public bool Equals(DeviceInst obj, IEqualityComparer comp) {
                if (((object)this) == null) {
                    return ((object)(DeviceInst)obj) == null;
                }

                if (((object)((DeviceInst)obj)) == null) {
                    return false;
                }

                if (!string.Equals(instanceId, obj.instanceId)) {
                    return false;
                }

                if (!string.Equals(name, obj.name)) {
                    return false;
                }

                if (!kind.Equals(obj.kind, comp)) {
                    return false;
                }

                return lwn(this, obj, comp, null);
            }

            /// <summary>
            /// Returns false for null or for any object that is not a DeviceInst; otherwise uses
            /// the comparer-taking typed overload.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                return obj is DeviceInst instance && Equals(instance, comp);
            }

            /// <summary>
            /// Checks instanceId, name, kind and x2, the last with double.Equals, which, unlike ==,
            /// treats two NaN values as equal. If all match, the result comes from lwo.
            /// </summary>
            public bool Equals(DeviceInst obj) {
                if (((object)this) == null) {
                    return ((object)(DeviceInst)obj) == null;
                }

                if (((object)((DeviceInst)obj)) == null) {
                    return false;
                }

                if (!string.Equals(instanceId, obj.instanceId)) {
                    return false;
                }

                if (!string.Equals(name, obj.name)) {
                    return false;
                }

                if (!kind.Equals(obj.kind)) {
                    return false;
                }

                if (!x2.Equals(obj.x2)) {
                    return false;
                }

                return lwo(this, obj, null);
            }

            public override bool Equals(object obj) {
                // Returns false for null or for a different type; otherwise uses the plain typed
                // overload.
                return obj is DeviceInst instance && Equals(instance);
            }
        }

        /// <summary>
        /// Per-Step SCADA instance record.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class StepInst : IEquatable<StepInst>, IComparable<StepInst>, IComparable, IStructuralEquatable, IStructuralComparable {
            /// <summary>
            /// CompareTo orders steps by this IrWork before anything else, using IrWork's own
            /// structural comparison.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal IrWork work;

            /// <summary>
            /// Holds the x passed to the constructor and is exposed as X.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double x4;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double y;

            /// <summary>
            /// An immutable F# list of strings; equality and hashing treat it element by element.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<string> calls;

            /// <summary>
            /// Stores the arguments as given without checks. work is dereferenced in CompareTo,
            /// GetHashCode and Equals, so callers must pass a non-null IrWork.
            /// </summary>
            public StepInst(IrWork work, double x, double y, FSharpList<string> calls) {
                this.work = work;
                x4 = x;
                this.y = y;
                this.calls = calls;
            }

            public IrWork Work {
                [DebuggerNonUserCode]
                get {
                    return work;
                }
            }

            public double X {
                [DebuggerNonUserCode]
                get {
                    return x4;
                }
            }

            public double Y {
                [DebuggerNonUserCode]
                get {
                    return y;
                }
            }

            public FSharpList<string> Calls {
                [DebuggerNonUserCode]
                get {
                    return calls;
                }
            }

            /// <summary>
            /// Renders the record with F# structured %+A formatting, building a new format and
            /// string on each call.
            /// </summary>
            public override string ToString() {
                PrintfFormat<FSharpFunc<StepInst, string>, Unit, string, string, StepInst> pf = new PrintfFormat<FSharpFunc<StepInst, string>, Unit, string, string, StepInst>("%+A");
                return Prelude.PrintFormatToString(pf).Invoke(this);
            }

            /// <summary>
            /// Orders steps by work, using the F# generic comparer. When the works compare equal,
            /// the return value comes from lwp.
            /// </summary>
            public int CompareTo(StepInst obj) {
                if (((object)this) == null) {
                    return ((object)obj) == null ? 0 : -1;
                }

                if (((object)obj) == null) {
                    return 1;
                }

                int num;
                IComparer gENERIC_COMPARER_TAIL = LanguagePrimitives.GenericComparer;
                IrWork irWork = work;
                IrWork other = obj.work;
                num = irWork.CompareTo(other, gENERIC_COMPARER_TAIL);
                if (num < 0) {
                    return num;
                }

                if (num > 0) {
                    return num;
                }

                return lwp(this, obj, null);
            }

            public int CompareTo(object obj) {
                return CompareTo((StepInst)obj);
            }

            public int CompareTo(object obj, IComparer comp) {
                // The cast runs before the null checks: a wrong type throws InvalidCastException,
                // and a null obj returns 1.
                StepInst stepInst = (StepInst)obj;
                if (((object)this) == null) {
                    return ((object)(StepInst)obj) == null ? 0 : -1;
                }

                if (((object)((StepInst)obj)) == null) {
                    return 1;
                }

                int num;
                IrWork irWork = work;
                IrWork other = stepInst.work;
                // The caller's comparer is passed into IrWork's comparison, and again to lwq for
                // the tie case.
                num = irWork.CompareTo(other, comp);
                if (num < 0) {
                    return num;
                }

                if (num > 0) {
                    return num;
                }

                return lwq(comp, this, stepInst, null);
            }

            /// <summary>
            /// Folds calls, then y, then x4, and work last. Both coordinates are hashed through
            /// comp rather than by calling double.GetHashCode directly.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                if (((object)this) == null) {
                    return 0;
                }

                int num = 0;
                num = -1640531527 + (calls.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, y) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, x4) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (work.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }

            public override int GetHashCode() {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// work and calls use the caller's comparer, while x4 and y use ==, which is false
            /// whenever either side is NaN. So under this overload a step with a NaN coordinate is
            /// not equal to itself.
            /// </summary>
            public bool Equals(StepInst obj, IEqualityComparer comp) {
                if (((object)this) == null) {
                    return ((object)(StepInst)obj) == null;
                }

                if (((object)((StepInst)obj)) == null) {
                    return false;
                }

                IrWork irWork = work;
                IrWork other = obj.work;
                if (!irWork.Equals(other, comp)) {
                    return false;
                }

                if (!(x4 == obj.x4)) {
                    return false;
                }

                if (!(y == obj.y)) {
                    return false;
                }

                FSharpList<string> fSharpList = calls;
                FSharpList<string> other2 = obj.calls;
                return fSharpList.Equals(other2, comp);
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                return obj is StepInst instance && Equals(instance, comp);
            }

            /// <summary>
            /// x4 and y use double.Equals, so NaN matches NaN here. calls uses F#
            /// equivalence-relation equality, which compares the lists element by element.
            /// </summary>
            public bool Equals(StepInst obj) {
                if (((object)this) == null) {
                    return ((object)(StepInst)obj) == null;
                }

                if (((object)((StepInst)obj)) == null) {
                    return false;
                }

                if (!work.Equals(obj.work)) {
                    return false;
                }

                if (!x4.Equals(obj.x4)) {
                    return false;
                }

                if (!y.Equals(obj.y)) {
                    return false;
                }

                if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(calls, obj.calls)) {
                    return false;
                }

                return true;
            }

            public override bool Equals(object obj) {
                // Returns false for null or a non-StepInst object; otherwise uses the plain typed
                // overload.
                return obj is StepInst instance && Equals(instance);
            }
        }

        /// <summary>
        /// Per-DeviceUse instance record.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class DeviceUse : IEquatable<DeviceUse>, IComparable<DeviceUse>, IComparable, IStructuralEquatable, IStructuralComparable {
            /// <summary>
            /// CompareTo uses instanceId as the first sort key, comparing it ordinally.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string instanceId;

            /// <summary>
            /// workId is an F# option. It takes part in equality and hashing through F# generic
            /// equality and hashing, not a string comparison.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<string> workId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double x3;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double y;

            /// <summary>
            /// The x argument is stored in x3 and exposed as X.
            /// </summary>
            public DeviceUse(string instanceId, FSharpOption<string> workId, double x, double y) {
                this.instanceId = instanceId;
                this.workId = workId;
                x3 = x;
                this.y = y;
            }

            public string InstanceId {
                [DebuggerNonUserCode]
                get {
                    return instanceId;
                }
            }

            public FSharpOption<string> WorkId {
                [DebuggerNonUserCode]
                get {
                    return workId;
                }
            }

            public double X {
                [DebuggerNonUserCode]
                get {
                    return x3;
                }
            }

            public double Y {
                [DebuggerNonUserCode]
                get {
                    return y;
                }
            }

            /// <summary>
            /// Renders the record with F# structured %+A formatting, building a new format and
            /// string on each call.
            /// </summary>
            public override string ToString() {
                PrintfFormat<FSharpFunc<DeviceUse, string>, Unit, string, string, DeviceUse> pf = new PrintfFormat<FSharpFunc<DeviceUse, string>, Unit, string, string, DeviceUse>("%+A");
                return Prelude.PrintFormatToString(pf).Invoke(this);
            }

            /// <summary>
            /// Orders device uses by instanceId, with null first. When the ids are equal, the
            /// return value comes from lwr.
            /// </summary>
            public int CompareTo(DeviceUse obj) {
                if (((object)this) == null) {
                    return ((object)obj) == null ? 0 : -1;
                }

                if (((object)obj) == null) {
                    return 1;
                }

                int num;
                IComparer gENERIC_COMPARER_TAIL = LanguagePrimitives.GenericComparer;
                num = string.CompareOrdinal(instanceId, obj.instanceId);
                if (num < 0) {
                    return num;
                }

                if (num > 0) {
                    return num;
                }

                return lwr(this, obj, null);
            }

            public int CompareTo(object obj) {
                return CompareTo((DeviceUse)obj);
            }

            public int CompareTo(object obj, IComparer comp) {
                // The cast happens before the null checks, so an argument of another type throws
                // InvalidCastException, while a null obj returns 1.
                DeviceUse deviceUse = (DeviceUse)obj;
                if (((object)this) == null) {
                    return ((object)(DeviceUse)obj) == null ? 0 : -1;
                }

                if (((object)((DeviceUse)obj)) == null) {
                    return 1;
                }

                int num = string.CompareOrdinal(instanceId, deviceUse.instanceId);
                if (num < 0) {
                    return num;
                }

                if (num > 0) {
                    return num;
                }

                // The caller's comparer and both instances are handed to lws for the tie case.
                return lws(comp, this, deviceUse, null);
            }

            /// <summary>
            /// Worked example: with num = 0, hashing y gives num = -1640531527 + hy. Next, x3's
            /// hash plus -1640531527 is added to (num &lt;&lt; 6) + (num &gt;&gt; 2), where
            /// &gt;&gt; on an int keeps the sign of a negative num. workId follows, and instanceId
            /// is folded in last.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                if (((object)this) == null) {
                    return 0;
                }

                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, y) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, x3) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, workId) + ((num << 6) + (num >> 2)));
                // instanceId uses the string's own hash rather than comp; a null id contributes 0.
                int num2 = -1640531527;
                string text = instanceId;
                int num3;
                if (text != null) {
                    num3 = ((object)text).GetHashCode();
                }
                else {
                    num3 = 0;
                }

                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                return num;
            }

            public override int GetHashCode() {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// instanceId is compared ordinally and workId with the caller's comparer. x3 and y use
            /// ==, so a NaN coordinate makes two otherwise identical device uses unequal under this
            /// overload.
            /// </summary>
            public bool Equals(DeviceUse obj, IEqualityComparer comp) {
                if (((object)this) == null) {
                    return ((object)(DeviceUse)obj) == null;
                }

                if (((object)((DeviceUse)obj)) == null) {
                    return false;
                }

                if (!string.Equals(instanceId, obj.instanceId)) {
                    return false;
                }

                if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, workId, obj.workId)) {
                    return false;
                }

                if (!(x3 == obj.x3)) {
                    return false;
                }

                if (!(y == obj.y)) {
                    return false;
                }

                return true;
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                return obj is DeviceUse instance && Equals(instance, comp);
            }

            /// <summary>
            /// workId uses F# equivalence-relation equality, and x3 and y use double.Equals, so NaN
            /// coordinates compare equal here, unlike in the comparer overload.
            /// </summary>
            public bool Equals(DeviceUse obj) {
                if (((object)this) == null) {
                    return ((object)(DeviceUse)obj) == null;
                }

                if (((object)((DeviceUse)obj)) == null) {
                    return false;
                }

                if (!string.Equals(instanceId, obj.instanceId)) {
                    return false;
                }

                if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(workId, obj.workId)) {
                    return false;
                }

                if (!x3.Equals(obj.x3)) {
                    return false;
                }

                if (!y.Equals(obj.y)) {
                    return false;
                }

                return true;
            }

            public override bool Equals(object obj) {
                // Returns false for null or a non-DeviceUse object; otherwise uses the plain typed
                // overload.
                return obj is DeviceUse instance && Equals(instance);
            }
        }

        [Serializable]
        public sealed partial class Scene2d : IEquatable<Scene2d>, IComparable<Scene2d>, IComparable, IStructuralEquatable, IStructuralComparable {
            /// <summary>
            /// Exposed as Project. Scene2d stores it without checking for null or emptiness.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string ProjectName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<string> ControllerList;

            /// <summary>
            /// The scene's device instances, in the order they were supplied.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<DeviceInst> DeviceList;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<DeviceUse> DeviceUseList;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<StepInst> StepList;

            /// <summary>
            /// Each step edge is a three-string tuple exposed unchanged through StepEdges; this
            /// type reads none of its parts.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<Tuple<string, string, string>> StepEdgeList;

            /// <summary>
            /// Stored with HeightValue alongside the lists and not read by any member of this type.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double WidthValue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double HeightValue;

            public string Project {
                [DebuggerNonUserCode]
                get {
                    return ProjectName;
                }
            }

            /// <summary>
            /// F# lists are immutable, so handing the stored list out directly does not let callers
            /// change the sequence the scene holds.
            /// </summary>
            public FSharpList<string> Controllers {
                [DebuggerNonUserCode]
                get {
                    return ControllerList;
                }
            }

            public FSharpList<DeviceInst> Devices {
                [DebuggerNonUserCode]
                get {
                    return DeviceList;
                }
            }

            public FSharpList<DeviceUse> DeviceUses {
                [DebuggerNonUserCode]
                get {
                    return DeviceUseList;
                }
            }

            public FSharpList<StepInst> Steps {
                [DebuggerNonUserCode]
                get {
                    return StepList;
                }
            }

            public FSharpList<Tuple<string, string, string>> StepEdges {
                [DebuggerNonUserCode]
                get {
                    return StepEdgeList;
                }
            }
        }
    }
}
