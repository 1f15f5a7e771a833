/*
 * Defines two immutable record types for the real-control runtime and gives them F#-style
 * equality, ordering, hashing and printing. WorkWatchSlots holds one work's identifying strings,
 * timing numbers, flags and the integer slot indexes it uses; some of those slots are optional.
 * CompiledRealBundle gathers hash strings, plan byte arrays, the control IR, the execution and I/O
 * binding plans, rungs, name-to-slot maps, bound hardware inputs and outputs, and an array of
 * WorkWatchSlots. Both types are filled once by their constructors. Equality and comparison test
 * cheap ordinal string fields first and hand the remaining fields to helper methods.
 */
namespace Melronor.Runtime
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;

    public static partial class DsRealControlRuntime
    {
        public sealed partial class WorkWatchSlots : IEquatable<WorkWatchSlots>, IStructuralEquatable, IComparable<WorkWatchSlots>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Builds a WorkWatchSlots by copying each of the 29 arguments, in parameter order,
            /// into its matching Store member, with no checks. Null strings, null arrays and
            /// negative slot numbers are kept as given. Arrays and the F# list are stored by
            /// reference, so later changes a caller makes to faultHsSlots or interlockClauseSlots
            /// show through this object. DynamicDependency keeps the type's fields and properties
            /// from being trimmed whenever this constructor is kept.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkWatchSlots))]
            public WorkWatchSlots(string workId, string qualifiedId, string sourceName, string systemName, string flowName, string stageId, int durationMs, int watchdogMs, bool hasWhileExpr, bool isOriginWork, bool isPassiveSystem, FSharpList<string> calledPassiveSystems, int goingSlot, int finishSlot, int faultHs03Slot, Tuple<string, int>[] faultHsSlots, int phaseSlot, int elapsedMsSlot, int execIdSlot, int tokenRootSlot, int outputIntentSlot, FSharpOption<int> cmdStartSlotOpt, FSharpOption<int> jogReqSlotOpt, FSharpOption<int> jogGrantSlotOpt, FSharpOption<int> latchResumeReqSlotOpt, FSharpOption<int> latchBlockGenSlotOpt, FSharpOption<int> latchResumeTokSlotOpt, FSharpOption<int> interlockOkSlotOpt, Tuple<int, string, FSharpOption<string>>[] interlockClauseSlots)
            {
                // These first four strings are the ones Equals(WorkWatchSlots, IEqualityComparer)
                // tests first, in this same order, before any other member is looked at.
                WorkIdStore = workId;
                QualifiedIdStore = qualifiedId;
                SourceNameStore = sourceName;
                SystemNameStore = systemName;
                FlowNameStore = flowName;
                StageIdStore = stageId;
                DurationMsStore = durationMs;
                WatchdogMsStore = watchdogMs;
                HasWhileExprStore = hasWhileExpr;
                IsOriginWorkStore = isOriginWork;
                IsPassiveSystemStore = isPassiveSystem;
                CalledPassiveSystemsStore = calledPassiveSystems;
                // The plain int slots are stored with no range check; a value here is only
                // meaningful against the slot tables it indexes.
                GoingSlotStore = goingSlot;
                FinishSlotStore = finishSlot;
                FaultHs03SlotStore = faultHs03Slot;
                // Each entry pairs a string with an int slot. The array itself is kept, not
                // copied.
                FaultHsSlotsStore = faultHsSlots;
                PhaseSlotStore = phaseSlot;
                ElapsedMsSlotStore = elapsedMsSlot;
                ExecIdSlotStore = execIdSlot;
                TokenRootSlotStore = tokenRootSlot;
                OutputIntentSlotStore = outputIntentSlot;
                // The seven optional slots each hold either None or Some index. In F#, None is
                // represented as null, so read them through the option API and never dereference
                // them directly.
                CmdStartSlotOptStore = cmdStartSlotOpt;
                JogReqSlotOptStore = jogReqSlotOpt;
                JogGrantSlotOptStore = jogGrantSlotOpt;
                LatchResumeReqSlotOptStore = latchResumeReqSlotOpt;
                LatchBlockGenSlotOptStore = latchBlockGenSlotOpt;
                LatchResumeTokSlotOptStore = latchResumeTokSlotOpt;
                InterlockOkSlotOptStore = interlockOkSlotOpt;
                // Each clause triple carries an int, a string and an optional string.
                InterlockClauseSlotsStore = interlockClauseSlots;
            }

            /// <summary>
            /// Renders the object with F#'s %+A structured formatter. A new PrintfFormat is built
            /// on every call, so each call pays for formatting all members.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkWatchSlots, string>>(new PrintfFormat<FSharpFunc<WorkWatchSlots, string>, Unit, string, string, WorkWatchSlots>("%+A")).Invoke(this);
            }

            /// <summary>
            /// When the receiver is non-null, CompareWatchSlotsOrdered decides the result for both
            /// a null and a non-null argument. The later branches give the results for a null
            /// receiver: -1 against a non-null argument and 0 against null.
            /// </summary>
            public int CompareTo(WorkWatchSlots obj)
            {
                if (this != null)
                {
                    return CompareWatchSlotsOrdered(this, obj, null);
                }

                if (obj != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// A null argument passes through the cast as null and reaches the typed overload. An
            /// argument of any other type throws InvalidCastException instead of returning an
            /// ordering.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((WorkWatchSlots)obj);
            }

            /// <summary>
            /// This is the structural overload used by F# generic comparison. The caller's comparer
            /// is forwarded, and the helper receives the argument both as the original object and
            /// as the cast WorkWatchSlots. As in the other overloads, a wrong-typed argument throws
            /// at the cast.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                WorkWatchSlots workWatchSlots = (WorkWatchSlots)obj;
                if (this != null)
                {
                    return CompareWatchSlotsBoxed(comp, this, obj, workWatchSlots, null);
                }

                if ((WorkWatchSlots)obj != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// The caller's comparer is passed to HashWatchSlots, so the same object can give
            /// different codes under different comparers. A null receiver hashes to 0.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return HashWatchSlots(comp, this, null);
                }

                return 0;
            }

            /// <summary>
            /// The default hash routes through the comparer overload using F#'s generic equality
            /// comparer.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Tests the work id, qualified id, source name and system name with string.Equals,
            /// which is ordinal and case-sensitive and treats two nulls as equal. The first
            /// mismatch returns false without calling EqualWatchSlots, which receives the comparer
            /// for all remaining members. Example: if the work ids match but the source names are
            /// "A" and "a", the third test returns false.
            /// </summary>
            public bool Equals(WorkWatchSlots obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if ((object)obj != null)
                    {
                        if (string.Equals(WorkIdStore, obj.WorkIdStore))
                        {
                            if (string.Equals(QualifiedIdStore, obj.QualifiedIdStore))
                            {
                                if (string.Equals(SourceNameStore, obj.SourceNameStore))
                                {
                                    if (string.Equals(SystemNameStore, obj.SystemNameStore))
                                    {
                                        return EqualWatchSlots(this, obj, comp, null);
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                // Reached only for a null receiver, which is equal exactly when the argument is
                // also null.
                return (object)obj == null;
            }

            /// <summary>
            /// The as-cast turns a null or wrong-typed argument into false rather than an
            /// exception, which differs from CompareTo(object).
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                WorkWatchSlots workWatchSlots = obj as WorkWatchSlots;
                if (((object)workWatchSlots) != null)
                {
                    return Equals(workWatchSlots, comp);
                }

                return false;
            }

            /// <summary>
            /// This IEquatable overload tests only the work id string itself and then passes
            /// everything else to EqualWatchSlotGroups. It takes no comparer and does not run the
            /// four-string prefix that the comparer overload uses.
            /// </summary>
            public bool Equals(WorkWatchSlots obj)
            {
                if (this != null)
                {
                    if ((object)obj != null)
                    {
                        if (string.Equals(WorkIdStore, obj.WorkIdStore))
                        {
                            return EqualWatchSlotGroups(this, obj, null);
                        }

                        return false;
                    }

                    return false;
                }

                return (object)obj == null;
            }

            /// <summary>
            /// Uses the same as-cast filtering as the comparer overload, so null or a foreign type
            /// gives false, then calls the typed Equals.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                WorkWatchSlots workWatchSlots = obj as WorkWatchSlots;
                if (((object)workWatchSlots) != null)
                {
                    return Equals(workWatchSlots);
                }

                return false;
            }
        }

        /// <summary>
        /// An F# record with 21 fields, whose CompilationMapping indexes run from 0 to 20 in
        /// constructor order. Fields 0 to 9 hold hash strings, one JSON string and the core plan
        /// bytes. Fields 10 to 20 hold the IR, the execution plan, its bytes, the I/O binding plan,
        /// rungs, three slot maps, bound inputs, bound outputs and works. Serializable covers every
        /// field, so runtime serialization needs every field type to be serializable too.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class CompiledRealBundle : IEquatable<CompiledRealBundle>, IStructuralEquatable, IComparable<CompiledRealBundle>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The backing fields are hidden from the debugger's variable view, and the public
            /// properties show the same values. The fields are internal, so code in this assembly
            /// can reassign them after construction, which bypasses the constructor.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string sourceSha256;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string sdfSha256;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string controlIrSha256;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string corePlanSha256;

            /// <summary>
            /// CorePlanBytes returns this same array reference. Writing into it changes this
            /// bundle's content, and with it the byte-wise result of the comparer-based Equals.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal byte[] corePlanBytes;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string baseIoBindingSha256;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string ioBindingSha256;

            /// <summary>
            /// Kept as a raw string. Nothing here parses or validates it as JSON.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string bindingDiffJson;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string hmiSchemaSha256;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string loadedArtifactSha256;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Melronor.Ir.ControlProjectIr ir;

            /// <summary>
            /// The field is named plan2, but the property exposing it is Plan and the constructor
            /// parameter that sets it is plan.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Melronor.Rt.RtHils.RtExecPlanV2 plan2;

            /// <summary>
            /// PlanBytes returns this reference directly, so the same mutation rule applies as for
            /// corePlanBytes.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal byte[] planBytes;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Melronor.Ir.IoBindingPlanV2 ioPlan;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs;

            /// <summary>
            /// These three immutable maps go from a name to an int slot index, one map each for
            /// bool, int and real slots. Because F# maps are immutable, they can be shared without
            /// copying.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, int> boolSlotByName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, int> intSlotByName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, int> realSlotByName;

            /// <summary>
            /// The inputs, outputs and works arrays are handed out by their properties without
            /// copying, so callers see and can alter the bundle's own arrays.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal BoundHardwareInput[] inputs;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal BoundHardwareOutput[] outputs;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal WorkWatchSlots[] works;

            /// <summary>
            /// Each property's CompilationMapping index matches its constructor parameter position.
            /// CompareTo walks the leading fields in that order, indexes 0 to 3.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string SourceSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return sourceSha256;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string SdfSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return sdfSha256;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string ControlIrSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return controlIrSha256;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public string CorePlanSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return corePlanSha256;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public byte[] CorePlanBytes
            {
                [DebuggerNonUserCode]
                get
                {
                    return corePlanBytes;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public string BaseIoBindingSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return baseIoBindingSha256;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public string IoBindingSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return ioBindingSha256;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public string BindingDiffJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return bindingDiffJson;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public string HmiSchemaSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return hmiSchemaSha256;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9)]
            public string LoadedArtifactSha256
            {
                [DebuggerNonUserCode]
                get
                {
                    return loadedArtifactSha256;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 10)]
            public Melronor.Ir.ControlProjectIr Ir
            {
                [DebuggerNonUserCode]
                get
                {
                    return ir;
                }
            }

            /// <summary>
            /// Returns the plan2 field; the property name and the field name differ.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 11)]
            public Melronor.Rt.RtHils.RtExecPlanV2 Plan
            {
                [DebuggerNonUserCode]
                get
                {
                    return plan2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 12)]
            public byte[] PlanBytes
            {
                [DebuggerNonUserCode]
                get
                {
                    return planBytes;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 13)]
            public Melronor.Ir.IoBindingPlanV2 IoPlan
            {
                [DebuggerNonUserCode]
                get
                {
                    return ioPlan;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 14)]
            public FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> Rungs
            {
                [DebuggerNonUserCode]
                get
                {
                    return rungs;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 15)]
            public FSharpMap<string, int> BoolSlotByName
            {
                [DebuggerNonUserCode]
                get
                {
                    return boolSlotByName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 16)]
            public FSharpMap<string, int> IntSlotByName
            {
                [DebuggerNonUserCode]
                get
                {
                    return intSlotByName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 17)]
            public FSharpMap<string, int> RealSlotByName
            {
                [DebuggerNonUserCode]
                get
                {
                    return realSlotByName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 18)]
            public BoundHardwareInput[] Inputs
            {
                [DebuggerNonUserCode]
                get
                {
                    return inputs;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 19)]
            public BoundHardwareOutput[] Outputs
            {
                [DebuggerNonUserCode]
                get
                {
                    return outputs;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 20)]
            public WorkWatchSlots[] Works
            {
                [DebuggerNonUserCode]
                get
                {
                    return works;
                }
            }

            /// <summary>
            /// Stores all 21 arguments in parameter order, with no validation or defensive copies.
            /// Null strings, null maps and shared arrays are kept exactly as passed.
            /// DynamicDependency keeps the fields and properties from being trimmed when this
            /// constructor is kept.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CompiledRealBundle))]
            public CompiledRealBundle(string sourceSha256, string sdfSha256, string controlIrSha256, string corePlanSha256, byte[] corePlanBytes, string baseIoBindingSha256, string ioBindingSha256, string bindingDiffJson, string hmiSchemaSha256, string loadedArtifactSha256, Melronor.Ir.ControlProjectIr ir, Melronor.Rt.RtHils.RtExecPlanV2 plan, byte[] planBytes, Melronor.Ir.IoBindingPlanV2 ioPlan, FSharpList<Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, FSharpMap<string, int> boolSlotByName, FSharpMap<string, int> intSlotByName, FSharpMap<string, int> realSlotByName, BoundHardwareInput[] inputs, BoundHardwareOutput[] outputs, WorkWatchSlots[] works)
            {
                this.sourceSha256 = sourceSha256;
                this.sdfSha256 = sdfSha256;
                this.controlIrSha256 = controlIrSha256;
                this.corePlanSha256 = corePlanSha256;
                this.corePlanBytes = corePlanBytes;
                this.baseIoBindingSha256 = baseIoBindingSha256;
                this.ioBindingSha256 = ioBindingSha256;
                this.bindingDiffJson = bindingDiffJson;
                this.hmiSchemaSha256 = hmiSchemaSha256;
                this.loadedArtifactSha256 = loadedArtifactSha256;
                this.ir = ir;
                plan2 = plan;
                this.planBytes = planBytes;
                this.ioPlan = ioPlan;
                this.rungs = rungs;
                this.boolSlotByName = boolSlotByName;
                this.intSlotByName = intSlotByName;
                this.realSlotByName = realSlotByName;
                this.inputs = inputs;
                this.outputs = outputs;
                this.works = works;
            }

            /// <summary>
            /// Uses the same %+A structured formatting as WorkWatchSlots. All 21 fields, including
            /// the byte arrays, are formatted on every call.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CompiledRealBundle, string>>(new PrintfFormat<FSharpFunc<CompiledRealBundle, string>, Unit, string, string, CompiledRealBundle>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders bundles lexicographically by the source, SDF, control IR and core plan hashes
            /// using string.CompareOrdinal, which compares UTF-16 code units and sorts null before
            /// any string. CompareOrdinal can return any signed difference, not only -1 or 1, so
            /// callers must test the sign. Example: source hashes "ab" and "ac" give a negative
            /// value, which is returned at once without reading any later field.
            /// </summary>
            public int CompareTo(CompiledRealBundle obj)
            {
                if (this != null)
                {
                    if ((object)obj != null)
                    {
                        int num = string.CompareOrdinal(sourceSha256, obj.sourceSha256);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }

                        int num2 = string.CompareOrdinal(sdfSha256, obj.sdfSha256);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        if (num2 > 0)
                        {
                            return num2;
                        }

                        int num3 = string.CompareOrdinal(controlIrSha256, obj.controlIrSha256);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        if (num3 > 0)
                        {
                            return num3;
                        }

                        // For the fourth hash, only a negative result returns here. A zero or
                        // positive num4 is passed to CompareBundleContents, which produces the
                        // final result in both cases.
                        int num4 = string.CompareOrdinal(corePlanSha256, obj.corePlanSha256);
                        if (num4 < 0)
                        {
                            return num4;
                        }
                        return CompareBundleContents(this, obj, num4, null);
                    }

                    // A non-null bundle sorts after a null argument.
                    return 1;
                }

                // Reached only for a null receiver: -1 against a non-null argument, 0 when both
                // are null.
                if (obj != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// A null argument passes through the cast; any other non-bundle type throws
            /// InvalidCastException.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((CompiledRealBundle)obj);
            }

            /// <summary>
            /// Walks the same four hashes as the typed CompareTo, then forwards the caller's
            /// comparer to ContinueCompareBundleContents for a zero or positive fourth result. A
            /// wrong-typed argument throws at the cast before any comparison.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                CompiledRealBundle compiledRealBundle = (CompiledRealBundle)obj;
                if (this != null)
                {
                    if ((CompiledRealBundle)obj != null)
                    {
                        int num = string.CompareOrdinal(sourceSha256, compiledRealBundle.sourceSha256);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }

                        int num2 = string.CompareOrdinal(sdfSha256, compiledRealBundle.sdfSha256);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        if (num2 > 0)
                        {
                            return num2;
                        }

                        int num3 = string.CompareOrdinal(controlIrSha256, compiledRealBundle.controlIrSha256);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        if (num3 > 0)
                        {
                            return num3;
                        }

                        int num4 = string.CompareOrdinal(corePlanSha256, compiledRealBundle.corePlanSha256);
                        if (num4 < 0)
                        {
                            return num4;
                        }
                        return ContinueCompareBundleContents(comp, this, compiledRealBundle, num4, null);
                    }

                    return 1;
                }

                if ((CompiledRealBundle)obj != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Delegates to HashCompiledBundle with the caller's comparer. A null receiver hashes
            /// to 0.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return HashCompiledBundle(comp, this, null);
                }

                return 0;
            }

            /// <summary>
            /// The default hash uses F#'s generic equality comparer through the overload above.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Tests the four hashes ordinally, then corePlanBytes through F# generic equality with
            /// the given comparer. For arrays, that compares length and each element, not
            /// references. BundleEqualsWithComparer runs only when all five match. Example: equal
            /// hashes with plan bytes {1,2} and {1,3} return false before the helper is called.
            /// </summary>
            public bool Equals(CompiledRealBundle obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if ((object)obj != null)
                    {
                        if (string.Equals(sourceSha256, obj.sourceSha256))
                        {
                            if (string.Equals(sdfSha256, obj.sdfSha256))
                            {
                                if (string.Equals(controlIrSha256, obj.controlIrSha256))
                                {
                                    if (string.Equals(corePlanSha256, obj.corePlanSha256))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, corePlanBytes, obj.corePlanBytes))
                                        {
                                            return BundleEqualsWithComparer(this, obj, comp, null);
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                // Reached only for a null receiver, which is equal exactly when the argument is
                // also null.
                return (object)obj == null;
            }

            /// <summary>
            /// Null or a wrong-typed argument gives false here instead of throwing.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                CompiledRealBundle compiledRealBundle = obj as CompiledRealBundle;
                if (((object)compiledRealBundle) != null)
                {
                    return Equals(compiledRealBundle, comp);
                }

                return false;
            }

            /// <summary>
            /// This typed overload checks only the source and SDF hashes before calling
            /// BundleEquals. It does not touch corePlanBytes directly, unlike the comparer
            /// overload.
            /// </summary>
            public bool Equals(CompiledRealBundle obj)
            {
                if (this != null)
                {
                    if ((object)obj != null)
                    {
                        if (string.Equals(sourceSha256, obj.sourceSha256))
                        {
                            if (string.Equals(sdfSha256, obj.sdfSha256))
                            {
                                return BundleEquals(this, obj, null);
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return (object)obj == null;
            }

            /// <summary>
            /// Filters with as so that null and foreign types give false, then calls the typed
            /// Equals.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                CompiledRealBundle compiledRealBundle = obj as CompiledRealBundle;
                if (((object)compiledRealBundle) != null)
                {
                    return Equals(compiledRealBundle);
                }

                return false;
            }
        }
    }
}
