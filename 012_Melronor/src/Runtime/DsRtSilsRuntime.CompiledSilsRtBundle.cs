/*
 * Defines three record types for a runtime run: a scenario-injection record's equality, ordering
 * and hashing; an immutable bundle holding a compiled program and everything needed to run it; and
 * the opening fields of a run summary record. The bundle stores the program's identity, scan
 * period, digest strings, the serialized plan bytes, the parsed plan, IR and lowered form, a base
 * runtime bundle, and the plant input and output channel lists. Each Equals and CompareTo overload
 * handles null receivers and arguments, compares a few leading fields inline in a fixed order,
 * then passes the remaining fields to shared helpers in the enclosing partial class. The
 * parameterless overloads take no comparer. The IComparer and IEqualityComparer overloads forward
 * the caller's comparer, and GetHashCode() supplies F#'s generic equality comparer.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using RtExecPlanV2 = Melronor.Rt.RtHils.RtExecPlanV2;
using RtSlotKind = Melronor.Rt.RtHils.RtSlotKind;
using ControlProjectIr = Melronor.Ir.ControlProjectIr;
using PlantPortType = Melronor.Ir.PlantPortType;
using PlantValue = Melronor.Ir.PlantValue;
using LoweredPlcBundle = Melronor.Codegen.TypedPlcIr.LoweredPlcBundle;
using CompiledRtBundle = Melronor.Runtime.DsHilsClosedLoop.CompiledRtBundle;
namespace Melronor.Runtime;

public static partial class DsRtSilsRuntime
{
    public sealed partial class SilsScenarioInjection : IEquatable<SilsScenarioInjection>, IComparable<SilsScenarioInjection>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Ordering under a caller-supplied comparer. The argument is cast directly, so a non-null
        /// object of another type throws InvalidCastException instead of returning a result. A null
        /// argument casts to null and goes on to CompareScenarioInjectionsWith, which receives both
        /// the raw object and the cast value.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SilsScenarioInjection silsScenarioInjection = (SilsScenarioInjection)obj;
            // For a null receiver, a non-null argument gives -1 and a null argument gives 0.
            if (this != null)
            {
                return CompareScenarioInjectionsWith(comp, this, obj, silsScenarioInjection, null);
            }
            if (silsScenarioInjection != null)
            {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Hashes through HashScenarioInjection with the given comparer. A null receiver hashes to
        /// 0, which agrees with Equals treating two nulls as equal.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return HashScenarioInjection(comp, this, null);
            }
            return 0;
        }
        /// <summary>
        /// Forwards to the comparer overload with F#'s generic equality comparer, so both hash
        /// entry points go through HashScenarioInjection.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Checks StopPulseSet first with the supplied comparer. Only when it matches does
        /// EqualScenarioInjectionsWith compare the remaining fields, so a StopPulseSet mismatch
        /// returns false without visiting anything else. A null receiver equals only a null
        /// argument, and a null argument to a live instance gives false.
        /// </summary>
        public bool Equals(SilsScenarioInjection obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, StopPulseSet, obj.StopPulseSet))
                    {
                        return EqualScenarioInjectionsWith(this, obj, comp, null);
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }
        /// <summary>
        /// Any object is accepted. A null or a value of another type gives false rather than
        /// throwing, unlike the CompareTo overload above, which casts.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SilsScenarioInjection silsScenarioInjection = obj as SilsScenarioInjection;
            if (silsScenarioInjection != null)
            {
                return Equals(silsScenarioInjection, comp);
            }
            return false;
        }
        /// <summary>
        /// Passes the whole comparison, including a null argument, to EqualScenarioInjections.
        /// Unlike the comparer overload, this one does not check StopPulseSet inline first.
        /// </summary>
        public bool Equals(SilsScenarioInjection obj)
        {
            if (this != null)
            {
                return EqualScenarioInjections(this, obj, null);
            }
            return obj == null;
        }
        /// <summary>
        /// Overrides object.Equals. A null argument or one of another type gives false; otherwise
        /// the typed Equals decides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SilsScenarioInjection obj2 = obj as SilsScenarioInjection;
            if (obj2 != null)
            {
                return Equals(obj2);
            }
            return false;
        }
    }
    /// <summary>
    /// Immutable F# record describing one compiled program ready to run. Its 23 fields are numbered
    /// 0 to 22 in CompilationMapping in the same order as the constructor parameters, and that
    /// order is the field order used by printing. Every field has a get-only property, so the
    /// public surface cannot reassign them after construction.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CompiledSilsRtBundle : IEquatable<CompiledSilsRtBundle>, IComparable<CompiledSilsRtBundle>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// First key in both ordering and equality, compared ordinally.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string projectName;
        /// <summary>
        /// Second key in ordering and equality, also compared ordinally.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string programName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string languageVersion;
        /// <summary>
        /// Compared by value in both Equals overloads; the constructor applies no range check.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int scanPeriodMs;
        /// <summary>
        /// The digest fields are plain strings with no format check on construction. Only the
        /// comparer-based Equals compares the source, sdf and control-IR digests inline.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string sourceSha256;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string sdfSha256;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string controlIrSha256;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string programHash;
        /// <summary>
        /// The constructor keeps the caller's array reference, so later writes to that array by the
        /// caller show through this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal byte[] corePlanBytes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string corePlanSha256;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal byte[] planBytes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string loadedArtifactSha256;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ioBindingSha256;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string baseIoBindingSha256;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string hmiSchemaSha256;
        /// <summary>
        /// Held as a raw JSON string; nothing in this type parses or validates it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string bindingDiffJson;
        /// <summary>
        /// Parsed plan stored beside planBytes and corePlanBytes. The constructor does not relate
        /// it to those bytes or to their digests.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal RtExecPlanV2 plan;
        /// <summary>
        /// Backs the Ir property; the matching constructor parameter is named ir.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ControlProjectIr ir2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal LoweredPlcBundle lowered;
        /// <summary>
        /// Backs the BaseRt property; the matching constructor parameter is named baseRt.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal CompiledRtBundle baseRt2;
        /// <summary>
        /// Each entry is a channel name with its plant port type, slot kind and two integers, held
        /// in an immutable F# list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int>> inputPlantChannels;
        /// <summary>
        /// Output entries carry the same five items as input entries, plus a PlantValue as the
        /// sixth.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>> outputPlantChannels;
        /// <summary>
        /// Stored exactly as passed, independent of whether either channel list is empty.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool requiresPlantIo;
        /// <summary>
        /// The index 0 in CompilationMapping gives this property's position in the record.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string ProjectName
        {
            [DebuggerNonUserCode]
            get
            {
                return projectName;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string ProgramName
        {
            [DebuggerNonUserCode]
            get
            {
                return programName;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string LanguageVersion
        {
            [DebuggerNonUserCode]
            get
            {
                return languageVersion;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int ScanPeriodMs
        {
            [DebuggerNonUserCode]
            get
            {
                return scanPeriodMs;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string SourceSha256
        {
            [DebuggerNonUserCode]
            get
            {
                return sourceSha256;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string SdfSha256
        {
            [DebuggerNonUserCode]
            get
            {
                return sdfSha256;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string ControlIrSha256
        {
            [DebuggerNonUserCode]
            get
            {
                return controlIrSha256;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string ProgramHash
        {
            [DebuggerNonUserCode]
            get
            {
                return programHash;
            }
        }
        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller can change the bundle's plan
        /// bytes through it. The same holds for PlanBytes.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public byte[] CorePlanBytes
        {
            [DebuggerNonUserCode]
            get
            {
                return corePlanBytes;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public string CorePlanSha256
        {
            [DebuggerNonUserCode]
            get
            {
                return corePlanSha256;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public byte[] PlanBytes
        {
            [DebuggerNonUserCode]
            get
            {
                return planBytes;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public string LoadedArtifactSha256
        {
            [DebuggerNonUserCode]
            get
            {
                return loadedArtifactSha256;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public string IoBindingSha256
        {
            [DebuggerNonUserCode]
            get
            {
                return ioBindingSha256;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public string BaseIoBindingSha256
        {
            [DebuggerNonUserCode]
            get
            {
                return baseIoBindingSha256;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public string HmiSchemaSha256
        {
            [DebuggerNonUserCode]
            get
            {
                return hmiSchemaSha256;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public string BindingDiffJson
        {
            [DebuggerNonUserCode]
            get
            {
                return bindingDiffJson;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public RtExecPlanV2 Plan
        {
            [DebuggerNonUserCode]
            get
            {
                return plan;
            }
        }
        /// <summary>
        /// Exposes the ir2 backing field under the name Ir.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public ControlProjectIr Ir
        {
            [DebuggerNonUserCode]
            get
            {
                return ir2;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 18)]
        public LoweredPlcBundle Lowered
        {
            [DebuggerNonUserCode]
            get
            {
                return lowered;
            }
        }
        /// <summary>
        /// Exposes the baseRt2 backing field under the name BaseRt.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 19)]
        public CompiledRtBundle BaseRt
        {
            [DebuggerNonUserCode]
            get
            {
                return baseRt2;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 20)]
        public FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int>> InputPlantChannels
        {
            [DebuggerNonUserCode]
            get
            {
                return inputPlantChannels;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 21)]
        public FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>> OutputPlantChannels
        {
            [DebuggerNonUserCode]
            get
            {
                return outputPlantChannels;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 22)]
        public bool RequiresPlantIo
        {
            [DebuggerNonUserCode]
            get
            {
                return requiresPlantIo;
            }
        }
        /// <summary>
        /// The DynamicDependency attribute keeps all of this type's fields and properties when the
        /// assembly is trimmed, so reflection-based use of them, such as the %+A printing in
        /// ToString, still finds them. The constructor assigns each argument to its field without
        /// validation, and accepts nulls for strings, arrays, lists and nested objects.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CompiledSilsRtBundle))]
        public CompiledSilsRtBundle(string projectName, string programName, string languageVersion, int scanPeriodMs, string sourceSha256, string sdfSha256, string controlIrSha256, string programHash, byte[] corePlanBytes, string corePlanSha256, byte[] planBytes, string loadedArtifactSha256, string ioBindingSha256, string baseIoBindingSha256, string hmiSchemaSha256, string bindingDiffJson, RtExecPlanV2 plan, ControlProjectIr ir, LoweredPlcBundle lowered, CompiledRtBundle baseRt, FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int>> inputPlantChannels, FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>> outputPlantChannels, bool requiresPlantIo)
        {
            this.projectName = projectName;
            this.programName = programName;
            this.languageVersion = languageVersion;
            this.scanPeriodMs = scanPeriodMs;
            this.sourceSha256 = sourceSha256;
            this.sdfSha256 = sdfSha256;
            this.controlIrSha256 = controlIrSha256;
            this.programHash = programHash;
            this.corePlanBytes = corePlanBytes;
            this.corePlanSha256 = corePlanSha256;
            this.planBytes = planBytes;
            this.loadedArtifactSha256 = loadedArtifactSha256;
            this.ioBindingSha256 = ioBindingSha256;
            this.baseIoBindingSha256 = baseIoBindingSha256;
            this.hmiSchemaSha256 = hmiSchemaSha256;
            this.bindingDiffJson = bindingDiffJson;
            this.plan = plan;
            ir2 = ir;
            this.lowered = lowered;
            baseRt2 = baseRt;
            this.inputPlantChannels = inputPlantChannels;
            this.outputPlantChannels = outputPlantChannels;
            this.requiresPlantIo = requiresPlantIo;
        }
        /// <summary>
        /// Formats the record with F#'s %+A pattern, which prints field names with their values.
        /// This includes the nested plan, IR, lowered form, base bundle and both channel lists.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CompiledSilsRtBundle, string>>(new PrintfFormat<FSharpFunc<CompiledSilsRtBundle, string>, Unit, string, string, CompiledSilsRtBundle>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Orders by projectName first, then programName, both with string.CompareOrdinal. Ordinal
        /// comparison uses character codes, so "B" (66) sorts before "a" (97) and the result is
        /// negative. Only when both names tie does CompareBundleHeaders order the remaining fields.
        /// A null receiver sorts before a non-null argument, and a non-null receiver sorts after a
        /// null argument.
        /// </summary>
        public int CompareTo(CompiledSilsRtBundle obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(projectName, obj.projectName);
                    // The negative and positive branches both return num unchanged. The caller
                    // sees CompareOrdinal's own value rather than a value normalized to -1 or 1,
                    // and only a result of zero falls through to the next key.
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(programName, obj.programName);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return CompareBundleHeaders(this, obj, null);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Casts without a type check, so an argument that is not a bundle throws
        /// InvalidCastException. A null argument becomes a null bundle, which this instance sorts
        /// after (returns 1).
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((CompiledSilsRtBundle)obj);
        }
        /// <summary>
        /// Uses the same two ordinal string keys as the typed CompareTo, but handles programName
        /// differently. Only a negative num2 returns early here. A zero or positive num2 is passed
        /// into CompareBundleHeadersWith together with the supplied comparer, which produces the
        /// final result.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast throws InvalidCastException for a non-bundle argument, as in the overload
            // above.
            CompiledSilsRtBundle b = (CompiledSilsRtBundle)obj;
            if (this != null)
            {
                if (b != null)
                {
                    int num = string.CompareOrdinal(projectName, b.projectName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(programName, b.programName);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    return CompareBundleHeadersWith(comp, this, b, num2, null);
                }
                return 1;
            }
            if (b != null)
            {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// A null receiver hashes to 0; otherwise HashBundle computes the hash with the supplied
        /// comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return HashBundle(comp, this, null);
            }
            return 0;
        }
        /// <summary>
        /// Forwards to the comparer overload with F#'s generic equality comparer, so both hash
        /// entry points go through HashBundle.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Checks seven fields inline with ordinal string.Equals or int equality: projectName,
        /// programName, languageVersion, scanPeriodMs, and the source, sdf and control-IR digests.
        /// It then passes the rest to EqualBundles along with the supplied comparer. The first
        /// mismatch returns false at once. Static string.Equals treats two null strings as equal,
        /// so bundles with matching null names still pass these checks.
        /// </summary>
        public bool Equals(CompiledSilsRtBundle obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(projectName, obj.projectName))
                    {
                        if (string.Equals(programName, obj.programName))
                        {
                            if (string.Equals(languageVersion, obj.languageVersion))
                            {
                                if (scanPeriodMs == obj.scanPeriodMs)
                                {
                                    if (string.Equals(sourceSha256, obj.sourceSha256))
                                    {
                                        if (string.Equals(sdfSha256, obj.sdfSha256))
                                        {
                                            if (string.Equals(controlIrSha256, obj.controlIrSha256))
                                            {
                                                return EqualBundles(this, obj, comp, null);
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
                    return false;
                }
                return false;
            }
            return obj == null;
        }
        /// <summary>
        /// Unlike CompareTo(object), a null argument or one of another type gives false here
        /// instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            CompiledSilsRtBundle compiledSilsRtBundle = this;
            CompiledSilsRtBundle compiledSilsRtBundle2 = obj as CompiledSilsRtBundle;
            if (compiledSilsRtBundle2 != null)
            {
                return compiledSilsRtBundle.Equals(compiledSilsRtBundle2, comp);
            }
            return false;
        }
        /// <summary>
        /// Checks only four fields inline: both names, languageVersion and scanPeriodMs.
        /// EqualBundleHeaders then decides the rest with no comparer argument, so the digest
        /// strings are compared inline only in the comparer overload above.
        /// </summary>
        public bool Equals(CompiledSilsRtBundle obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(projectName, obj.projectName))
                    {
                        if (string.Equals(programName, obj.programName))
                        {
                            if (string.Equals(languageVersion, obj.languageVersion))
                            {
                                if (scanPeriodMs == obj.scanPeriodMs)
                                {
                                    return EqualBundleHeaders(this, obj, null);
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
            return obj == null;
        }
        /// <summary>
        /// Overrides object.Equals. A null argument or one of another type gives false; otherwise
        /// the typed Equals decides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            CompiledSilsRtBundle obj2 = obj as CompiledSilsRtBundle;
            if (obj2 != null)
            {
                return Equals(obj2);
            }
            return false;
        }
    }
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class DsRtSilsRunSummary : IEquatable<DsRtSilsRunSummary>, IStructuralEquatable
    {
        /// <summary>
        /// Fields of the run summary record, each exposed through a get-only property; runId2 backs
        /// RunId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string runId2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string verdict;
        /// <summary>
        /// An F# option, so a missing reason is None rather than a null string; faultOpt follows
        /// the same rule.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> failureReason;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string programName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string corePlanSha256;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string loadedArtifactSha256;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string artifactDirectory;
        /// <summary>
        /// A plain int count; nothing in this type checks that it is non-negative.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int stepCount;
        /// <summary>
        /// Held as a long tick count. The summary does not convert it to a time span.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal long elapsedTicks;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool completed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string errorMessage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool safeCutoffVerified;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool hasWarnings;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool aborted;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> faultOpt;
        /// <summary>
        /// JsonObject and JsonArray are mutable nodes. The summary stores references to them, so
        /// its metrics and events can change after construction through any holder of those
        /// references.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal JsonObject metrics;
        /// <summary>
        /// The optional JSON objects are None when absent, so callers must unwrap them before
        /// reading.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<JsonObject> extraData;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<JsonObject> finalMonitorFrameJson;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal JsonArray events;
        /// <summary>
        /// Immutable F# list of log lines, kept in the order given.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> logLines;
        /// <summary>
        /// Index 0 in the record's field order; returns runId2.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string RunId
        {
            [DebuggerNonUserCode]
            get
            {
                return runId2;
            }
        }
        /// <summary>
        /// A plain string with no check on its value here; it pairs with failureReason and
        /// errorMessage in describing the run's outcome.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Verdict
        {
            [DebuggerNonUserCode]
            get
            {
                return verdict;
            }
        }
    }
}
