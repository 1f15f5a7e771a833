/*
 * Holds one compiled control project as an F# record: header strings, the active systems and their
 * roles, a scan period, and the lists of works, edges, mutexes, APIs, products, variables,
 * observes, work-id sets, API rounds, IO bindings, barriers and minted ids, plus an input snapshot
 * and optional projected interlocks. The public constructor stores every argument as given, and
 * each get-only property returns its backing field. The equality, hashing and ordering members
 * follow the .NET and F# structural interfaces. The typed overloads do the work, checking header
 * strings first and then calling helpers on h.awq. The object overloads cast or type-test their
 * argument and forward to the typed ones.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;

namespace Melronor.Ir
{
    /// <summary>
    /// Serializable and marked as an F# record type, so F# code sees it as a record with the 29
    /// fields numbered 0 to 28 by the CompilationMapping indexes below, in constructor parameter
    /// order. Keep that order when adding or moving a field.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ControlProjectIr : IEquatable<ControlProjectIr>, IStructuralEquatable, IComparable<ControlProjectIr>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Each backing field is hidden from the debugger, so the matching public property is the
        /// one that shows when inspecting an instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string schema;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string schemaVersion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string languageVersion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string projectName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string projectUid;
        /// <summary>
        /// Work-id lists and system names are kept as F# immutable lists. The order given to the
        /// constructor is the order stored, and duplicates are kept as passed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> activeSystems;
        /// <summary>
        /// Keyed by string. FSharpMap keeps one value per key and iterates in key order, so two
        /// maps built from the same pairs in any order hold the same contents.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, RelativeSystemRole> systemRoles;
        /// <summary>
        /// Stored as a plain int with no range check. Zero or a negative value passes through the
        /// constructor unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int scanPeriodMs;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrWork> works;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrEdgeGroup> edges;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrMutex> mutexes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrZoneMutex> zoneMutexes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<ApiDecl> apis;
        /// <summary>
        /// Each entry pairs a string with an ApiDecl. The pairs sit in a list, not a map, so the
        /// same string may appear more than once.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, ApiDecl>> scopedApis;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrProductSchema> products;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrScopedVariable> variables;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrScopedObserve> observes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<TypedInputError> typedInputErrors;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> entryWorkIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> originEntryWorkIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> originSinkWorkIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> apiCommandWorkIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrApiRound> apiRounds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrApiRound> productApiRounds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IoBindingEntry> ioBindingPlan;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<IrBarrier> barriers;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Minted4IdBundle> minted4IdRegistry;
        /// <summary>
        /// The snapshot maps a string key to a ScalarValue and is stored exactly as the caller
        /// built it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, ScalarValue> inputSnapshot;
        /// <summary>
        /// Optional. None is a distinct state from Some holding an empty map. When present, each
        /// string key maps to a list of work and interlock-spec pairs, so one work can appear under
        /// several keys.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>> projectedEffectiveInterlocks;
        /// <summary>
        /// Every property below is get-only and returns its field without copying or checking. A
        /// null passed to the constructor comes back as null here.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Schema
        {
            [DebuggerNonUserCode]
            get
            {
                return schema;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string SchemaVersion
        {
            [DebuggerNonUserCode]
            get
            {
                return schemaVersion;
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
        public string ProjectName
        {
            [DebuggerNonUserCode]
            get
            {
                return projectName;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string ProjectUid
        {
            [DebuggerNonUserCode]
            get
            {
                return projectUid;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpList<string> ActiveSystems
        {
            [DebuggerNonUserCode]
            get
            {
                return activeSystems;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpMap<string, RelativeSystemRole> SystemRoles
        {
            [DebuggerNonUserCode]
            get
            {
                return systemRoles;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int ScanPeriodMs
        {
            [DebuggerNonUserCode]
            get
            {
                return scanPeriodMs;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpList<IrWork> Works
        {
            [DebuggerNonUserCode]
            get
            {
                return works;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpList<IrEdgeGroup> Edges
        {
            [DebuggerNonUserCode]
            get
            {
                return edges;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public FSharpList<IrMutex> Mutexes
        {
            [DebuggerNonUserCode]
            get
            {
                return mutexes;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpList<IrZoneMutex> ZoneMutexes
        {
            [DebuggerNonUserCode]
            get
            {
                return zoneMutexes;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public FSharpList<ApiDecl> Apis
        {
            [DebuggerNonUserCode]
            get
            {
                return apis;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public FSharpList<Tuple<string, ApiDecl>> ScopedApis
        {
            [DebuggerNonUserCode]
            get
            {
                return scopedApis;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public FSharpList<IrProductSchema> Products
        {
            [DebuggerNonUserCode]
            get
            {
                return products;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public FSharpList<IrScopedVariable> Variables
        {
            [DebuggerNonUserCode]
            get
            {
                return variables;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public FSharpList<IrScopedObserve> Observes
        {
            [DebuggerNonUserCode]
            get
            {
                return observes;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public FSharpList<TypedInputError> TypedInputErrors
        {
            [DebuggerNonUserCode]
            get
            {
                return typedInputErrors;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 18)]
        public FSharpList<string> EntryWorkIds
        {
            [DebuggerNonUserCode]
            get
            {
                return entryWorkIds;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 19)]
        public FSharpList<string> OriginEntryWorkIds
        {
            [DebuggerNonUserCode]
            get
            {
                return originEntryWorkIds;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 20)]
        public FSharpList<string> OriginSinkWorkIds
        {
            [DebuggerNonUserCode]
            get
            {
                return originSinkWorkIds;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 21)]
        public FSharpList<string> ApiCommandWorkIds
        {
            [DebuggerNonUserCode]
            get
            {
                return apiCommandWorkIds;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 22)]
        public FSharpList<IrApiRound> ApiRounds
        {
            [DebuggerNonUserCode]
            get
            {
                return apiRounds;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 23)]
        public FSharpList<IrApiRound> ProductApiRounds
        {
            [DebuggerNonUserCode]
            get
            {
                return productApiRounds;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 24)]
        public FSharpList<IoBindingEntry> IoBindingPlan
        {
            [DebuggerNonUserCode]
            get
            {
                return ioBindingPlan;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 25)]
        public FSharpList<IrBarrier> Barriers
        {
            [DebuggerNonUserCode]
            get
            {
                return barriers;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 26)]
        public FSharpList<Minted4IdBundle> Minted4IdRegistry
        {
            [DebuggerNonUserCode]
            get
            {
                return minted4IdRegistry;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 27)]
        public FSharpMap<string, ScalarValue> InputSnapshot
        {
            [DebuggerNonUserCode]
            get
            {
                return inputSnapshot;
            }
        }
        /// <summary>
        /// Returns the option as stored. Callers must test for None before reading the map.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 28)]
        public FSharpOption<FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>> ProjectedEffectiveInterlocks
        {
            [DebuggerNonUserCode]
            get
            {
                return projectedEffectiveInterlocks;
            }
        }
        /// <summary>
        /// DynamicDependency tells the trimmer to keep all public and non-public fields and
        /// properties of this type whenever the constructor is kept. Reflection-based printing and
        /// comparison can then still reach them in trimmed builds.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ControlProjectIr))]
        public ControlProjectIr(string schema, string schemaVersion, string languageVersion, string projectName, string projectUid, FSharpList<string> activeSystems, FSharpMap<string, RelativeSystemRole> systemRoles, int scanPeriodMs, FSharpList<IrWork> works, FSharpList<IrEdgeGroup> edges, FSharpList<IrMutex> mutexes, FSharpList<IrZoneMutex> zoneMutexes, FSharpList<ApiDecl> apis, FSharpList<Tuple<string, ApiDecl>> scopedApis, FSharpList<IrProductSchema> products, FSharpList<IrScopedVariable> variables, FSharpList<IrScopedObserve> observes, FSharpList<TypedInputError> typedInputErrors, FSharpList<string> entryWorkIds, FSharpList<string> originEntryWorkIds, FSharpList<string> originSinkWorkIds, FSharpList<string> apiCommandWorkIds, FSharpList<IrApiRound> apiRounds, FSharpList<IrApiRound> productApiRounds, FSharpList<IoBindingEntry> ioBindingPlan, FSharpList<IrBarrier> barriers, FSharpList<Minted4IdBundle> minted4IdRegistry, FSharpMap<string, ScalarValue> inputSnapshot, FSharpOption<FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>> projectedEffectiveInterlocks)
        {
            // Arguments are assigned one to one, in parameter order, with no validation,
            // defaulting or copying.
            this.schema = schema;
            this.schemaVersion = schemaVersion;
            this.languageVersion = languageVersion;
            this.projectName = projectName;
            this.projectUid = projectUid;
            this.activeSystems = activeSystems;
            this.systemRoles = systemRoles;
            this.scanPeriodMs = scanPeriodMs;
            this.works = works;
            this.edges = edges;
            this.mutexes = mutexes;
            this.zoneMutexes = zoneMutexes;
            this.apis = apis;
            this.scopedApis = scopedApis;
            this.products = products;
            this.variables = variables;
            this.observes = observes;
            this.typedInputErrors = typedInputErrors;
            this.entryWorkIds = entryWorkIds;
            this.originEntryWorkIds = originEntryWorkIds;
            this.originSinkWorkIds = originSinkWorkIds;
            this.apiCommandWorkIds = apiCommandWorkIds;
            this.apiRounds = apiRounds;
            this.productApiRounds = productApiRounds;
            this.ioBindingPlan = ioBindingPlan;
            this.barriers = barriers;
            this.minted4IdRegistry = minted4IdRegistry;
            this.inputSnapshot = inputSnapshot;
            this.projectedEffectiveInterlocks = projectedEffectiveInterlocks;
        }
        /// <summary>
        /// Produces a multi-line structural dump of the whole record using the F# %+A format, built
        /// through PrintfFormat and invoked on this instance.
        /// </summary>
        public override string ToString()
        {
            // For large projects the output covers every list and map field in full, so it can be
            // long.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ControlProjectIr, string>>(new PrintfFormat<FSharpFunc<ControlProjectIr, string>, Unit, string, string, ControlProjectIr>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Typed ordering. The null-this branches return -1 when obj is non-null and 0 when both
        /// are null. Otherwise the comparison, including a null obj, is handed to h.awq.dvd.
        /// </summary>
        public int CompareTo(ControlProjectIr obj)
        {
            if (this != null)
            {
                return h.awq.dvd(this, obj, null);
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Casts before forwarding, so an argument that is not a ControlProjectIr throws
        /// InvalidCastException, while null is forwarded as a null record.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ControlProjectIr)obj);
        }
        /// <summary>
        /// Structural ordering with a caller-supplied comparer. The argument is passed to h.awq.dvk
        /// both as the original object and as the cast record, along with comp.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // This hard cast throws InvalidCastException for another type before any comparison
            // starts.
            ControlProjectIr controlProjectIr = (ControlProjectIr)obj;
            if (this != null)
            {
                return h.awq.dvk(comp, this, obj, controlProjectIr, null);
            }
            else if ((ControlProjectIr)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Structural hash under the given comparer, computed by h.awq.dvl. The null-this branch
        /// returns 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return h.awq.dvl(comp, this, null);
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Uses the F# generic equality comparer, so the parameterless hash goes through the same
        /// path as GetHashCode(IEqualityComparer) with that comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Structural equality under a caller-supplied comparer. A null obj gives false, and two
        /// nulls give true.
        /// </summary>
        public bool Equals(ControlProjectIr obj, IEqualityComparer comp)
        {
            // Schema, schemaVersion and languageVersion are compared first with ordinal
            // string.Equals, so a mismatch in any of them returns false before h.awq.dvp runs. For
            // example, records differing only in languageVersion stop at the third check.
            return this != null ? (obj != null ? string.Equals(schema, obj.schema) && (string.Equals(schemaVersion, obj.schemaVersion) && (string.Equals(languageVersion, obj.languageVersion) && h.awq.dvp(this, obj, comp, null))) : false) : !(obj != null);
        }
        /// <summary>
        /// Uses a safe type test instead of a cast. Null or any other type returns false instead of
        /// throwing, unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ControlProjectIr controlProjectIr = obj as ControlProjectIr;
            if (controlProjectIr != null)
            {
                return Equals(controlProjectIr, comp);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// IEquatable equality without a comparer. A null obj gives false.
        /// </summary>
        public bool Equals(ControlProjectIr obj)
        {
            // Only schema is compared inline here before calling h.awq.dvs. This differs from the
            // comparer overload above, which checks three header strings inline.
            return this != null ? (obj != null ? string.Equals(schema, obj.schema) && h.awq.dvs(this, obj, null) : false) : !(obj != null);
        }
        /// <summary>
        /// Object equality used by collections and by ==-free comparisons. It type-tests with as
        /// and forwards matching records to Equals(ControlProjectIr).
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            ControlProjectIr controlProjectIr = obj as ControlProjectIr;
            // When obj is null or of another type, controlProjectIr is null and the method returns
            // false without calling the typed overload.
            if (controlProjectIr != null)
            {
                return Equals(controlProjectIr);
            }
            else
            {
                return false;
            }
        }
    }
}
