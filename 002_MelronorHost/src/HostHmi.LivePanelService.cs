/*
 * Holds the state of one live HMI panel as a record whose hash covers every constructor argument
 * and whose equality compares fields in a fixed order, together with the Service's shared fields
 * and several small function objects. The function objects wrap a curried formatter, pass calls on
 * to Service.tick, find an active-system work by id, map a work to JSON, and pick out holds older
 * than the lease. LivePanel keeps its collections and JSON by reference. Service keeps panels in a
 * concurrent dictionary, plus a describe cache with an order queue and two plain object fields.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostHmi
{
    internal sealed partial class LivePanel : IEquatable<LivePanel>, IStructuralEquatable
    {
        /// <summary>
        /// Reads and writes overlayFlag, which the constructor fills from its plcObserverFailed
        /// argument; the setter lets a caller mark the observer as failed after construction.
        /// </summary>
        internal bool PlcObserverFailed
        {
            [DebuggerNonUserCode]
            get
            {
                return overlayFlag;
            }
            [DebuggerNonUserCode]
            set
            {
                overlayFlag = value;
            }
        }

        /// <summary>
        /// Optional cached triple of int, string and JSON object; None means nothing is cached, and
        /// the value takes part in both hashing and equality-independent ToString output.
        /// </summary>
        internal FSharpOption<Tuple<int, string, JsonObject>> CachedNormalizedOverlay
        {
            [DebuggerNonUserCode]
            get
            {
                return cachedNormalizedOverlay;
            }
            [DebuggerNonUserCode]
            set
            {
                cachedNormalizedOverlay = value;
            }
        }

        /// <summary>
        /// Stores each argument as given, so the collections and JSON objects are shared with the
        /// caller rather than copied; DynamicDependency keeps this type's fields and properties
        /// from being removed by trimming.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LivePanel))]
        internal LivePanel(string id, string source, object gate, HostHmi.HmiSession hmi, JsonObject planJson, Dictionary<string, Tuple<string, JsonObject>> commands, Queue<string> commandOrder, Dictionary<string, DateTime> holds, bool playing, double speed, double carry, long lastTickTicks, int revision, DateTime lastUsed, string error, FSharpOption<PlcInstructionObserver> plcObserver, bool plcObserverFailed, FSharpOption<Tuple<int, string, JsonObject>> cachedNormalizedOverlay)
        {
            PanelId = id;
            Source2 = source;
            Gate2 = gate;
            Session2 = hmi;
            PlanJson2 = planJson;
            Commands2 = commands;
            CommandOrder2 = commandOrder;
            Holds2 = holds;
            Playing2 = playing;
            Speed2 = speed;
            Carry2 = carry;
            LastTickTicks2 = lastTickTicks;
            Revision2 = revision;
            LastUsed2 = lastUsed;
            Error2 = error;
            PlcObserver2 = plcObserver;
            overlayFlag = plcObserverFailed;
            this.cachedNormalizedOverlay = cachedNormalizedOverlay;
        }

        /// <summary>
        /// Formats the record with the F# %+A specifier, which prints its structure with field
        /// names.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LivePanel, string>>(new PrintfFormat<FSharpFunc<LivePanel, string>, Unit, string, string, LivePanel>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Folds each stored field into one running int, starting with cachedNormalizedOverlay and
        /// ending with PanelId; each step adds the field's hash to the previous value shifted left
        /// 6 plus shifted right 2, then adds a fixed constant. Error2, Source2 and PanelId use
        /// their own GetHashCode rather than comp, and add 0 when null.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<Tuple<int, string, JsonObject>>>(comp, cachedNormalizedOverlay) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((overlayFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<PlcInstructionObserver>>(comp, PlcObserver2) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((Error2 != null) ? Error2.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, LastUsed2) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (Revision2 + ((num << 6) + (num >> 2)));
            // Folds the 64-bit tick count into 32 bits by XOR of its low and high halves: for
            // 4294967298 (2^32 + 2) the halves are 2 and 1, giving 3.
            num = -1640531527 + (((int)LastTickTicks2 ^ (int)(LastTickTicks2 >> 32)) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, Carry2) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, Speed2) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((Playing2 ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dictionary<string, DateTime>>(comp, Holds2) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Queue<string>>(comp, CommandOrder2) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dictionary<string, Tuple<string, JsonObject>>>(comp, Commands2) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, PlanJson2) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (Session2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<object>(comp, Gate2) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((Source2 != null) ? Source2.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((PanelId != null) ? PanelId.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Delegates to the comparer overload with the F# generic equality comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the leading fields in this order and stops at the first mismatch; every field
        /// after Playing2 is left to HostHmi.PanelEqualsWithComparer with the same comparer. A null
        /// argument is never equal.
        /// </summary>
        internal bool Equals(LivePanel obj, IEqualityComparer comp)
        {
            if (obj is null)
            {
                return false;
            }
            return string.Equals(PanelId, obj.PanelId)
                && string.Equals(Source2, obj.Source2)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<object>(comp, Gate2, obj.Gate2)
                && Session2.Equals(obj.Session2, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, PlanJson2, obj.PlanJson2)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Dictionary<string, Tuple<string, JsonObject>>>(comp, Commands2, obj.Commands2)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Queue<string>>(comp, CommandOrder2, obj.CommandOrder2)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Dictionary<string, DateTime>>(comp, Holds2, obj.Holds2)
                && Playing2 == obj.Playing2
                && HostHmi.PanelEqualsWithComparer(this, obj, comp, null);
        }

        /// <summary>
        /// Anything that is not a LivePanel, null included, compares unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is LivePanel obj2 && Equals(obj2, comp);
        }

        /// <summary>
        /// Uses the same field order as the comparer overload but with ER equality, and checks
        /// Speed2 itself before handing the rest to HostHmi.PanelEquals.
        /// </summary>
        public bool Equals(LivePanel obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (!(string.Equals(PanelId, obj.PanelId)
                && string.Equals(Source2, obj.Source2)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<object>(Gate2, obj.Gate2)
                && Session2.Equals(obj.Session2)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(PlanJson2, obj.PlanJson2)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Dictionary<string, Tuple<string, JsonObject>>>(Commands2, obj.Commands2)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Queue<string>>(CommandOrder2, obj.CommandOrder2)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Dictionary<string, DateTime>>(Holds2, obj.Holds2)
                && Playing2 == obj.Playing2))
            {
                return false;
            }
            double speed = Speed2;
            double otherSpeed = obj.Speed2;
            // Plain == is false for NaN against NaN, so the IsNaN pair makes two NaN speeds equal:
            // 1.5 vs 1.5 and NaN vs NaN pass, while 1.5 vs NaN fails.
            bool sameSpeed = speed == otherSpeed || (double.IsNaN(speed) && double.IsNaN(otherSpeed));
            if (sameSpeed)
            {
                return HostHmi.PanelEquals(this, obj, null);
            }
            return false;
        }

        public sealed override bool Equals(object obj)
        {
            return obj is LivePanel obj2 && Equals(obj2);
        }
    }

    /// <summary>
    /// Wraps an int-to-string function and forwards each call to it unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> inner;

        [DebuggerNonUserCode]
        internal IntToStringWrapper(FSharpFunc<int, string> inner)
        {
            this.inner = inner;
        }

        public override string Invoke(int value)
        {
            return inner.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class ObservationKeyFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> inner;

        [DebuggerNonUserCode]
        internal ObservationKeyFormatter(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Applies the inner curried function to the key, then wraps the int-to-string function it
        /// returns, so the caller still gets a two-step formatter.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string key)
        {
            FSharpFunc<int, string> formatter = inner.Invoke(key);
            return new HostHmi.IntToStringWrapper(formatter);
        }
    }

    /// <summary>
    /// Holds a Service reference and passes each call on to its tick method.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed class TickHandler
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public HostHmi.Service @this;

        internal void Invoke(object delegateArg0)
        {
            @this.tick(delegateArg0);
        }
    }

    /// <summary>
    /// Turns a work into a JSON object with work_id, name and system_id. The work_id is the
    /// qualified id with the project name and one more character cut from the front.
    /// </summary>
    [Serializable]
    internal sealed class WorkToJsonMapper : FSharpFunc<IrWork, JsonNode>
    {
        public ControlProjectIr ir;

        [DebuggerNonUserCode]
        internal WorkToJsonMapper(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        public override JsonNode Invoke(IrWork work)
        {
            // For ProjectName "Plant" and QualifiedId "Plant.Line1", Substring skips 6 characters
            // and yields "Line1". An id exactly one character longer than the name yields an empty
            // string, and a shorter one throws ArgumentOutOfRangeException.
            return HostMils.ToJsonObject(ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[3]
            {
                new Tuple<string, JsonNode>("work_id", JsonValue.Create(work.QualifiedId.Substring(ir.ProjectName.Length + 1))),
                new Tuple<string, JsonNode>("name", JsonValue.Create(work.SourceName)),
                new Tuple<string, JsonNode>("system_id", JsonValue.Create(work.SystemName))
            }));
        }
    }

    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<IrWork, bool>
    {
        public string id;

        [DebuggerNonUserCode]
        internal WorkIdMatcher(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Matches only when Id equals the wanted id by ordinal, case-sensitive comparison and the
        /// work's system kind is ActiveSystem; the same id under another system kind is rejected.
        /// </summary>
        public override bool Invoke(IrWork work)
        {
            if (string.Equals(work.Id, id))
            {
                return work.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class WorkFinder : FSharpFunc<string, FSharpOption<IrWork>>
    {
        public ControlProjectIr ir;

        [DebuggerNonUserCode]
        internal WorkFinder(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        /// <summary>
        /// Returns the first match in ir.Works order, or None when no active-system work has that
        /// id.
        /// </summary>
        public override FSharpOption<IrWork> Invoke(string id)
        {
            return ListModule.TryFind<IrWork>(new HostHmi.WorkIdMatcher(id), ir.Works);
        }
    }

    [Serializable]
    internal sealed class ExpiredHoldFilter : FSharpFunc<KeyValuePair<string, DateTime>, bool>
    {
        public DateTime now;

        [DebuggerNonUserCode]
        internal ExpiredHoldFilter(DateTime now)
        {
            this.now = now;
        }

        /// <summary>
        /// True only when the hold's timestamp is more than holdLease older than now; a hold
        /// exactly one lease old, or stamped after now, is kept.
        /// </summary>
        public override bool Invoke(KeyValuePair<string, DateTime> pair)
        {
            return now - pair.Value > HostHmi.holdLease;
        }
    }

    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Serializable]
    public partial class Service : IDisposable
    {
        /// <summary>
        /// Live panels keyed by string id; the concurrent dictionary allows reads and updates from
        /// several threads without an outer lock.
        /// </summary>
        internal ConcurrentDictionary<string, HostHmi.LivePanel> panels;

        /// <summary>
        /// Unlike panels, this Dictionary and the describeOrder Queue have no internal
        /// synchronization, so any concurrent use of them needs outside locking.
        /// </summary>
        internal Dictionary<string, JsonObject> describeCache;

        internal Queue<string> describeOrder;

        internal object describeGate;

        internal object gate;

        internal bool disposed;

        internal int ticking;

        internal Timer timer;
    }
}
