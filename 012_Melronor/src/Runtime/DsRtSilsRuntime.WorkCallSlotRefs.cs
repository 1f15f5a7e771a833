/*
 * Holds the resolved slot references for works and calls in the SILS runtime, as record types with
 * structural equality, hashing and ordering, together with small function objects used to build
 * and read them. Most of the predicates keep a PLC variable spec only when its role, owner work id
 * and, for calls, source name all match. WorkSlotRefsFactory uses OutputPlantPathSelector, which
 * in turn uses WriterWorkPredicate, to collect the output paths a work writes, and it resolves
 * each role's slot through the boolean and integer slot maps. WorkJsonNodeBuilder turns a work's
 * current values, read through supplied reader functions, into a JSON record. Each function object
 * keeps the values given to its constructor and uses them on every Invoke.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;

namespace Melronor.Runtime;

public static partial class DsRtSilsRuntime
{
    internal sealed partial class WorkSlotRefs : IEquatable<WorkSlotRefs>, IStructuralEquatable, IComparable<WorkSlotRefs>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The %+A format prints the record structurally, including its non-public representation,
        /// so the text shows every field rather than just a type name.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkSlotRefs, string>>(new PrintfFormat<FSharpFunc<WorkSlotRefs, string>, Unit, string, string, WorkSlotRefs>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by Work2 first. A negative result is returned at once; any other result, zero or
        /// positive, is passed with both records to CompareWorkSlotRefsTail, which produces the
        /// final value. A null argument sorts before any instance, so a non-null record compared
        /// with null yields 1.
        /// </summary>
        public int CompareTo(WorkSlotRefs obj)
        {
            if (this == null)
            {
                return ((object)obj == null) ? 0 : (-1);
            }
            else
            {
                if ((object)obj != null)
                {
                    int num = Work2.CompareTo(obj.Work2, LanguagePrimitives.GenericComparer);

                    return (num < 0) ? num : CompareWorkSlotRefsTail(this, obj, num, null);
                }

                return 1;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for an argument of another type; a null argument
        /// casts to null and therefore yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((WorkSlotRefs)obj);
        }

        /// <summary>
        /// Follows the same steps as the typed CompareTo, but hands the caller's comparer to both
        /// the Work2 comparison and the tail comparison.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            WorkSlotRefs workSlotRefs = (WorkSlotRefs)obj;
            if (this == null)
            {
                return ((object)workSlotRefs == null) ? 0 : (-1);
            }
            else
            {
                if ((object)workSlotRefs != null)
                {
                    int num = Work2.CompareTo(workSlotRefs.Work2, comp);

                    return (num < 0) ? num : CompareWorkSlotRefsTailWith(comp, this, workSlotRefs, num, null);
                }

                return 1;
            }
        }

        /// <summary>
        /// Delegates all field hashing to WorkSlotRefsHash with the given comparer; the overload
        /// without a comparer uses the generic equality comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return WorkSlotRefsHash(comp, this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks Work2 and ExecSlot first, so a mismatch in either returns false without running
        /// EqualsWorkSlotRefsTailWith.
        /// </summary>
        internal bool Equals(WorkSlotRefs obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return (object)obj == null;
            }

            if (obj != null && Work2.Equals(obj.Work2, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ExecSlot, obj.ExecSlot))
            {
                return EqualsWorkSlotRefsTailWith(this, obj, comp, null);
            }

            return false;
        }

        /// <summary>
        /// Any argument that is not a WorkSlotRefs, null included, gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            WorkSlotRefs? x = obj as WorkSlotRefs;
            if (x != null)
            {
                return Equals(x, comp);
            }

            return false;
        }

        /// <summary>
        /// Unlike the comparer overload, this one checks no fields itself; after the null checks it
        /// leaves the whole comparison to EqualsWorkSlotRefsTail.
        /// </summary>
        public bool Equals(WorkSlotRefs obj)
        {
            if (this == null)
            {
                return (object)obj == null;
            }

            if (obj == null)
            {
                return false;
            }

            return EqualsWorkSlotRefsTail(this, obj, null);
        }

        /// <summary>
        /// A null argument or one of another type gives false; otherwise the typed Equals decides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            WorkSlotRefs? x = obj as WorkSlotRefs;
            if (x != null)
            {
                return Equals(x);
            }

            return false;
        }
    }

    /// <summary>
    /// Immutable record linking a calling work and its execution slot to a call spec and to the
    /// optional slots for that call's phase and target execution. Equality, hashing and ordering
    /// all cover the five fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class CallSlotRefs : IEquatable<CallSlotRefs>, IStructuralEquatable, IComparable<CallSlotRefs>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// These backing fields are hidden from the debugger; the properties below expose them, and
        /// their CompilationMapping indices 0 to 4 record the field order.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string CallerWorkKey;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<int> CallerExecKey;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal IrCallSpec CallSpecData;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<int> PhaseSlotValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<int> TargetExecKey;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal string CallerWorkId
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return CallerWorkKey;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal FSharpOption<int> CallerExecSlot
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return CallerExecKey;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal IrCallSpec Spec
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return CallSpecData;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal FSharpOption<int> PhaseSlot
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return PhaseSlotValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal FSharpOption<int> TargetExecSlot
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return TargetExecKey;
            }
        }

        /// <summary>
        /// Stores the arguments unchanged. The option arguments may be null, which the F# option
        /// type uses for None.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CallSlotRefs))]
        internal CallSlotRefs(string callerWorkId, FSharpOption<int> callerExecSlot, IrCallSpec spec, FSharpOption<int> phaseSlot, FSharpOption<int> targetExecSlot)
        {
            CallerWorkKey = callerWorkId;
            CallerExecKey = callerExecSlot;
            CallSpecData = spec;
            PhaseSlotValue = phaseSlot;
            TargetExecKey = targetExecSlot;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CallSlotRefs, string>>(new PrintfFormat<FSharpFunc<CallSlotRefs, string>, Unit, string, string, CallSlotRefs>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument sorts first, so a non-null instance returns 1; two non-null records are
        /// ordered field by field by CompareCallSlotRefs.
        /// </summary>
        public int CompareTo(CallSlotRefs obj)
        {
            if (this == null)
            {
                return ((object)obj == null) ? 0 : (-1);
            }
            else
            {
                if ((object)obj != null)
                {
                    return CompareCallSlotRefs(this, obj, null);
                }

                return 1;
            }
        }

        public int CompareTo(object obj)
        {
            return CompareTo((CallSlotRefs)obj);
        }

        /// <summary>
        /// The comparer-aware path; it casts the same way as CompareTo(object) and then hands the
        /// comparer to CompareCallSlotRefsWith.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            CallSlotRefs callSlotRefs = (CallSlotRefs)obj;
            if (this == null)
            {
                return ((object)callSlotRefs == null) ? 0 : (-1);
            }
            else
            {
                if ((object)callSlotRefs != null)
                {
                    return CompareCallSlotRefsWith(comp, this, callSlotRefs, null);
                }

                return 1;
            }
        }

        /// <summary>
        /// Folds the five field hashes in reverse declaration order, from TargetExecKey to
        /// CallerWorkKey. Each step adds the constant, the field's hash and the running value
        /// shifted left 6 and right 2. Starting from num = 0, the first step leaves the constant
        /// plus the hash of TargetExecKey.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                var num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, TargetExecKey) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, PhaseSlotValue) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (CallSpecData.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, CallerExecKey) + ((num << 6) + (num >> 2)));
                // A null CallerWorkKey adds 0. The string hash ignores the comparer, which matches
                // the ordinal string.Equals used for this field in Equals.
                return -1640531527 + ((CallerWorkKey == null) ? 0 : CallerWorkKey.GetHashCode()) + ((num << 6) + (num >> 2));
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares fields in declaration order and stops at the first mismatch. Caller work id
        /// uses ordinal string equality, the three option fields use the given comparer, and the
        /// call spec uses its own comparer-aware Equals.
        /// </summary>
        internal bool Equals(CallSlotRefs obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return (object)obj == null;
            }

            if (obj != null && string.Equals(CallerWorkKey, obj.CallerWorkKey) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, CallerExecKey, obj.CallerExecKey) && CallSpecData.Equals(obj.CallSpecData, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, PhaseSlotValue, obj.PhaseSlotValue))
            {
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, TargetExecKey, obj.TargetExecKey);
            }

            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            CallSlotRefs? x = obj as CallSlotRefs;
            if (x != null)
            {
                return Equals(x, comp);
            }

            return false;
        }

        /// <summary>
        /// Same field order as the comparer overload, but it uses the generic equality without a
        /// comparer and the call spec's plain Equals.
        /// </summary>
        public bool Equals(CallSlotRefs obj)
        {
            if (this == null)
            {
                return (object)obj == null;
            }

            if (obj != null && string.Equals(CallerWorkKey, obj.CallerWorkKey) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(CallerExecKey, obj.CallerExecKey) && CallSpecData.Equals(obj.CallSpecData) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(PhaseSlotValue, obj.PhaseSlotValue))
            {
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(TargetExecKey, obj.TargetExecKey);
            }

            return false;
        }

        /// <summary>
        /// A null argument or one of another type gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            CallSlotRefs? x = obj as CallSlotRefs;
            if (x != null)
            {
                return Equals(x);
            }

            return false;
        }
    }

    /// <summary>
    /// Matches a variable spec whose Role and OwnerWorkId both equal the captured strings; the
    /// comparison is ordinal and case-sensitive, and a null matches only null.
    /// </summary>
    [Serializable]
    internal sealed class PlcRoleVarMatcher : FSharpFunc<PlcVarSpec, bool>
    {
        public string role;

        public string wid;

        [DebuggerNonUserCode]
        internal PlcRoleVarMatcher(string role, string wid)
        {
            this.role = role;
            this.wid = wid;
        }

        /// <summary>
        /// Owner is checked only once the role matches; for example, role "GOING" with the wrong
        /// owner gives false.
        /// </summary>
        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, role))
            {
                return string.Equals(v.OwnerWorkId, wid);
            }

            return false;
        }
    }

    /// <summary>
    /// Same role-and-owner test as PlcRoleVarMatcher, kept as a separate type.
    /// </summary>
    [Serializable]
    internal sealed class PlcIndexVarMatcher : FSharpFunc<PlcVarSpec, bool>
    {
        public string role;

        public string wid;

        [DebuggerNonUserCode]
        internal PlcIndexVarMatcher(string role, string wid)
        {
            this.role = role;
            this.wid = wid;
        }

        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, role))
            {
                return string.Equals(v.OwnerWorkId, wid);
            }

            return false;
        }
    }

    /// <summary>
    /// True when a channel writer names the captured work's Id as its writer work id.
    /// </summary>
    [Serializable]
    internal sealed class WriterWorkPredicate : FSharpFunc<IoChannelWriterSpecV2, bool>
    {
        public IrWork Work3;

        [DebuggerNonUserCode]
        internal WriterWorkPredicate(IrWork w)
        {
            this.Work3 = w;
        }

        public override bool Invoke(IoChannelWriterSpecV2 wr)
        {
            return string.Equals(wr.WriterWorkId, Work3.Id);
        }
    }

    /// <summary>
    /// Maps a channel binding to the path under which the captured work's output is reported, or to
    /// None when the work does not write that output channel.
    /// </summary>
    [Serializable]
    internal sealed class OutputPlantPathSelector : FSharpFunc<IoChannelBindingV2, FSharpOption<string>>
    {
        public IrWork Work4;

        [DebuggerNonUserCode]
        internal OutputPlantPathSelector(IrWork w)
        {
            this.Work4 = w;
        }

        public override FSharpOption<string> Invoke(IoChannelBindingV2 ch)
        {
            // Both conditions must hold: the channel's direction is output, and at least one entry
            // in its writer list belongs to this work.
            if (ch.Direction.Equals(IoDirectionV2.IoDirOutput, LanguagePrimitives.GenericEqualityComparer) == true && ListModule.Exists(new WriterWorkPredicate(Work4), ch.Writers) == true)
            {
                // A None option is null here, so ?? takes PlantChannel when present and otherwise
                // falls back to PlcAddressOpt.
                FSharpOption<string>? fSharpOption = ch.PlantChannel ?? ch.PlcAddressOpt;
                var lp = ch.LogicalPath;
                // When neither optional address is set, the logical path is used, so a matching
                // channel always yields Some.
                return fSharpOption ?? FSharpOption<string>.Some(lp);
            }

            // Null stands for None, so ListModule.Choose drops channels the work does not write.
            return null;
        }
    }

    /// <summary>
    /// Builds the WorkSlotRefs for one work from the compiled bundle, the variable specs and the
    /// boolean and integer slot maps captured at construction.
    /// </summary>
    [Serializable]
    internal sealed class WorkSlotRefsFactory : FSharpFunc<IrWork, WorkSlotRefs>
    {
        public CompiledSilsRtBundle compiled;

        public FSharpList<PlcVarSpec> vars;

        public FSharpMap<string, int> bMap;

        public FSharpMap<string, int> iMap;

        [DebuggerNonUserCode]
        internal WorkSlotRefsFactory(CompiledSilsRtBundle compiled, FSharpList<PlcVarSpec> vars, FSharpMap<string, int> bMap, FSharpMap<string, int> iMap)
        {
            this.compiled = compiled;
            this.vars = vars;
            this.bMap = bMap;
            this.iMap = iMap;
        }

        public override WorkSlotRefs Invoke(IrWork w)
        {
            // Collects the output paths of every IoPlan channel this work writes, removes
            // duplicates and sorts them, so the list is the same whatever order the channels come
            // in.
            var item = ListModule.Sort(ListModule.Distinct(ListModule.Choose(new OutputPlantPathSelector(w), compiled.lowered.IoPlan.Channels)));
            // Boolean roles (GOING, FINISH, OUTPUT_INTENT, FAULT_HS03) are resolved through bMap
            // with FindVarSlot, and integer roles (PHASE, ELAPSED_MS, EXEC_ID, TOKEN_ROOT) through
            // iMap with FindVarIndex. The arguments are positional, so any change must follow the
            // WorkSlotRefs constructor's parameter order.
            return new WorkSlotRefs(w, FindVarSlot(vars, bMap, "GOING", w.Id), FindVarSlot(vars, bMap, "FINISH", w.Id), FindVarIndex(vars, iMap, "PHASE", w.Id), FindVarIndex(vars, iMap, "ELAPSED_MS", w.Id), FindVarIndex(vars, iMap, "EXEC_ID", w.Id), FindVarIndex(vars, iMap, "TOKEN_ROOT", w.Id), FindVarSlot(vars, bMap, "OUTPUT_INTENT", w.Id), FindVarSlot(vars, bMap, "FAULT_HS03", w.Id), item);
        }
    }

    /// <summary>
    /// Selects the CALL_PHASE variable owned by the captured work whose SourceName equals the
    /// captured call's CallId.
    /// </summary>
    [Serializable]
    internal sealed class CallPhaseVarPredicate : FSharpFunc<PlcVarSpec, bool>
    {
        public IrWork Work5;

        public IrCallSpec CallSpec;

        [DebuggerNonUserCode]
        internal CallPhaseVarPredicate(IrWork w, IrCallSpec cb)
        {
            this.Work5 = w;
            this.CallSpec = cb;
        }

        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, "CALL_PHASE") && string.Equals(v.OwnerWorkId, Work5.Id))
            {
                return string.Equals(v.SourceName, CallSpec.CallId);
            }

            return false;
        }
    }

    /// <summary>
    /// Selects the CALL_TGT_EXEC variable owned by the captured work whose SourceName equals the
    /// captured call's CallId.
    /// </summary>
    [Serializable]
    internal sealed class CallTargetExecVarPredicate : FSharpFunc<PlcVarSpec, bool>
    {
        public IrWork Work6;

        public IrCallSpec CallSpec;

        [DebuggerNonUserCode]
        internal CallTargetExecVarPredicate(IrWork w, IrCallSpec cb)
        {
            this.Work6 = w;
            this.CallSpec = cb;
        }

        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, "CALL_TGT_EXEC") && string.Equals(v.OwnerWorkId, Work6.Id))
            {
                return string.Equals(v.SourceName, CallSpec.CallId);
            }

            return false;
        }
    }

    /// <summary>
    /// Another role-and-owner test identical to PlcRoleVarMatcher.
    /// </summary>
    [Serializable]
    internal sealed class RoleOwnerChecker : FSharpFunc<PlcVarSpec, bool>
    {
        public string role;

        public string wid;

        [DebuggerNonUserCode]
        internal RoleOwnerChecker(string role, string wid)
        {
            this.role = role;
            this.wid = wid;
        }

        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, role))
            {
                return string.Equals(v.OwnerWorkId, wid);
            }

            return false;
        }
    }

    /// <summary>
    /// Renders one work's live state as a JSON object, reading values by variable name through the
    /// two supplied reader functions.
    /// </summary>
    [Serializable]
    internal sealed class WorkJsonNodeBuilder : FSharpFunc<IrWork, JsonNode?>
    {
        public FSharpFunc<string, bool> readBoolByName;

        public FSharpFunc<string, int> readIntByName;

        public FSharpList<PlcVarSpec> vars;

        [DebuggerNonUserCode]
        internal WorkJsonNodeBuilder(FSharpFunc<string, bool> readBoolByName, FSharpFunc<string, int> readIntByName, FSharpList<PlcVarSpec> vars)
        {
            this.readBoolByName = readBoolByName;
            this.readIntByName = readIntByName;
            this.vars = vars;
        }

        public override JsonNode? Invoke(IrWork w)
        {
            var workId = w.Id;
            // A PHASE variable, when one exists for the work, decides the phase by itself, through
            // phaseStringOfCode on its integer value.
            FSharpOption<string>? fSharpOption = FindVarNameByRoleWid(vars, "PHASE", workId);
            string phase;
            // Without a PHASE variable the boolean flags are tried in priority order: Fault, then
            // Going, then Finish, else Ready. For example, FAULT_HS03 false and GOING true gives
            // "Going" whatever FINISH holds.
            if (fSharpOption != null)
            {
                string sourceName = fSharpOption.Value;
                phase = phaseStringOfCode(readIntByName.Invoke(sourceName));
            }
            else if (ReadBoolByRoleWid(readBoolByName, vars, "FAULT_HS03", workId))
            {
                phase = "Fault";
            }
            else if (ReadBoolByRoleWid(readBoolByName, vars, "GOING", workId))
            {
                phase = "Going";
            }
            else
            {
                phase = (ReadBoolByRoleWid(readBoolByName, vars, "FINISH", workId) ? "Finish" : "Ready");
            }

            var phase2 = phase;
            // Fields are emitted in the order workId, execId, phase, elapsedMs. execId is
            // serialized as an invariant-culture string of the value widened to long, while
            // elapsedMs stays a JSON number.
            return @record(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode?>("workId", JsonSerializer.SerializeToNode(workId)),
                new Tuple<string, JsonNode?>("execId", JsonSerializer.SerializeToNode(((long)ReadIntByRoleWid(readIntByName, vars, "EXEC_ID", workId)).ToString(global::System.Globalization.CultureInfo.InvariantCulture))),
                new Tuple<string, JsonNode?>("phase", JsonSerializer.SerializeToNode(phase2)),
                new Tuple<string, JsonNode?>("elapsedMs", JsonSerializer.SerializeToNode(ReadIntByRoleWid(readIntByName, vars, "ELAPSED_MS", workId)))
            }));
        }
    }

    /// <summary>
    /// Same CALL_PHASE test as CallPhaseVarPredicate, kept as a separate type.
    /// </summary>
    [Serializable]
    internal sealed class CallPhaseVarMatcher : FSharpFunc<PlcVarSpec, bool>
    {
        public IrWork Work7;

        public IrCallSpec CallSpec;

        [DebuggerNonUserCode]
        internal CallPhaseVarMatcher(IrWork w, IrCallSpec cb)
        {
            this.Work7 = w;
            this.CallSpec = cb;
        }

        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, "CALL_PHASE") && string.Equals(v.OwnerWorkId, Work7.Id))
            {
                return string.Equals(v.SourceName, CallSpec.CallId);
            }

            return false;
        }
    }

    /// <summary>
    /// Same CALL_TGT_EXEC test as CallTargetExecVarPredicate, kept as a separate type.
    /// </summary>
    [Serializable]
    internal sealed class CallTargetExecVarMatcher : FSharpFunc<PlcVarSpec, bool>
    {
        public IrWork Work8;

        public IrCallSpec CallSpec;

        [DebuggerNonUserCode]
        internal CallTargetExecVarMatcher(IrWork w, IrCallSpec cb)
        {
            this.Work8 = w;
            this.CallSpec = cb;
        }

        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, "CALL_TGT_EXEC") && string.Equals(v.OwnerWorkId, Work8.Id))
            {
                return string.Equals(v.SourceName, CallSpec.CallId);
            }

            return false;
        }
    }

    [Serializable]
    internal sealed partial class WriterOfWorkPredicate : FSharpFunc<IoChannelWriterSpecV2, bool>
    {
        public IrWork Work9;
    }
}
