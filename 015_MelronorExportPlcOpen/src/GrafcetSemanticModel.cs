/*
 * Bundles seventeen values into one immutable record: eight strings, an integer scan period, a
 * flag, two string-to-string F# maps, four F# lists (of GrafcetDivergenceEntry,
 * GrafcetPartialChart, GrafcetIoRow and four-item tuples) and two nested records,
 * GrafcetCoverageLedger and GrafcetStaticCheckReport. The constructor stores every value and the
 * properties only read them back, so an instance holds the values it was built with. Equality,
 * ordering and hashing are all structural over the same seventeen fields. Ordering walks them in
 * declaration order and stops at the first difference, while hashing folds them in reverse order.
 * The overloads that take a comparer pass it down to the maps, lists and nested records, and the
 * plain overloads use F# generic comparison or equality; strings are always matched ordinally,
 * whatever comparer is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    /// <summary>
    /// Serializable lets runtime serializers that honour the attribute write the instance field by
    /// field. CompilationMapping marks the class as an F# record, so F# code and F# reflection see
    /// a record whose fields are numbered by the CompilationMapping indices on the properties
    /// below.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class GrafcetSemanticModel : IEquatable<GrafcetSemanticModel>, IStructuralEquatable, IComparable<GrafcetSemanticModel>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// First key in CompareTo and in both Equals overloads, so a difference here decides the
        /// order before any other field is read. A null value is allowed: it compares before any
        /// non-null string and hashes to 0.
        /// </summary>
        internal string schema;

        /// <summary>
        /// Second key, consulted only when the schemas tie. It is compared ordinally, so case
        /// counts: "Line" and "line" are unequal, and "Line" orders first because 'L' has a lower
        /// UTF-16 code than 'l'.
        /// </summary>
        internal string projectName;

        /// <summary>
        /// Third key. Like every string field it is tested with string.Equals, which is ordinal and
        /// treats two nulls as equal.
        /// </summary>
        internal string projectUid;

        /// <summary>
        /// Fourth key. It is compared as text, not as a number, so under ordinal order "10" sorts
        /// before "9" because the character '1' precedes '9'.
        /// </summary>
        internal string languageVersion;

        /// <summary>
        /// Fifth key. It is compared numerically through a sign computation that yields exactly -1,
        /// 0 or 1, and it is added unchanged into the hash.
        /// </summary>
        internal int scanPeriodMs;

        /// <summary>
        /// Sixth key. False orders before true, and the flag contributes 1 or 0 to the hash.
        /// </summary>
        internal bool hasOriginFlow;

        /// <summary>
        /// Seventh key, matched ordinally like the other strings.
        /// </summary>
        internal string semanticSource;

        /// <summary>
        /// Eighth key, matched ordinally. The name is kept as it stands.
        /// </summary>
        internal string g0ExtractionMode;

        /// <summary>
        /// Ninth and last string key. Equality needs an exact ordinal match of this text, so two
        /// models that differ only here are unequal and order by this value.
        /// </summary>
        internal string canonicalProgramHash;

        /// <summary>
        /// Immutable F# map ordered by key. Equality, comparison and hashing go through F# generic
        /// comparison, which visits the entries in ascending key order, so the order in which
        /// entries were added never affects the result.
        /// </summary>
        internal FSharpMap<string, string> standardEditions;

        /// <summary>
        /// Second map. It is compared right after standardEditions, under the same rules.
        /// </summary>
        internal FSharpMap<string, string> executionInterpretation;

        /// <summary>
        /// F# list matched element by element in list order. The same entries in a different order
        /// make an unequal model, and a list that is a prefix of the other sorts first.
        /// </summary>
        internal FSharpList<GrafcetDivergenceEntry> divergenceDisclosures;

        /// <summary>
        /// Compared after divergenceDisclosures. Each GrafcetPartialChart element is compared or
        /// tested through the comparer handed to the list.
        /// </summary>
        internal FSharpList<GrafcetPartialChart> charts;

        /// <summary>
        /// Compared after charts. The element order is part of the model's identity for equality,
        /// ordering and hashing.
        /// </summary>
        internal FSharpList<GrafcetIoRow> ioSchedule;

        /// <summary>
        /// Each item is a System.Tuple of two strings, an int and a string list. The list hands its
        /// comparer to each tuple, which compares its items in position order.
        /// </summary>
        internal FSharpList<Tuple<string, string, int, FSharpList<string>>> zoneSemaphores;

        /// <summary>
        /// Nested record. Equality, ordering and hashing call its methods directly, so those
        /// members expect it to be non-null.
        /// </summary>
        internal GrafcetCoverageLedger coverageLedger;

        /// <summary>
        /// Last key in ordering and equality, but the first value folded into the hash. Like
        /// coverageLedger, its methods are called directly.
        /// </summary>
        internal GrafcetStaticCheckReport staticCheck;

        /// <summary>
        /// Record field index 0. The indices 0 to 16 follow the constructor parameter order, which
        /// is also the order used by CompareTo and Equals.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Schema
        {
            // DebuggerNonUserCode stops a debugger from stepping into this one-line getter when
            // only user code is being debugged.
            [DebuggerNonUserCode]
            get
            {
                return schema;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string ProjectName
        {
            [DebuggerNonUserCode]
            get
            {
                return projectName;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string ProjectUid
        {
            [DebuggerNonUserCode]
            get
            {
                return projectUid;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string LanguageVersion
        {
            [DebuggerNonUserCode]
            get
            {
                return languageVersion;
            }
        }
        /// <summary>
        /// Returns the raw integer as stored. Nothing in this type checks its sign or range.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int ScanPeriodMs
        {
            [DebuggerNonUserCode]
            get
            {
                return scanPeriodMs;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public bool HasOriginFlow
        {
            [DebuggerNonUserCode]
            get
            {
                return hasOriginFlow;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string SemanticSource
        {
            [DebuggerNonUserCode]
            get
            {
                return semanticSource;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string G0ExtractionMode
        {
            [DebuggerNonUserCode]
            get
            {
                return g0ExtractionMode;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string CanonicalProgramHash
        {
            [DebuggerNonUserCode]
            get
            {
                return canonicalProgramHash;
            }
        }
        /// <summary>
        /// Returns the stored map itself. F# maps are immutable, so a caller cannot change the
        /// model through this reference.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpMap<string, string> StandardEditions
        {
            [DebuggerNonUserCode]
            get
            {
                return standardEditions;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public FSharpMap<string, string> ExecutionInterpretation
        {
            [DebuggerNonUserCode]
            get
            {
                return executionInterpretation;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpList<GrafcetDivergenceEntry> DivergenceDisclosures
        {
            [DebuggerNonUserCode]
            get
            {
                return divergenceDisclosures;
            }
        }
        /// <summary>
        /// Returns the stored F# list. F# lists cannot be mutated, so sharing the reference with
        /// callers leaves the model unchanged.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public FSharpList<GrafcetPartialChart> Charts
        {
            [DebuggerNonUserCode]
            get
            {
                return charts;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public FSharpList<GrafcetIoRow> IoSchedule
        {
            [DebuggerNonUserCode]
            get
            {
                return ioSchedule;
            }
        }
        /// <summary>
        /// Returns the stored list of tuples. System.Tuple items are read-only, but the string list
        /// inside each tuple is the one that was passed in.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public FSharpList<Tuple<string, string, int, FSharpList<string>>> ZoneSemaphores
        {
            [DebuggerNonUserCode]
            get
            {
                return zoneSemaphores;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public GrafcetCoverageLedger CoverageLedger
        {
            [DebuggerNonUserCode]
            get
            {
                return coverageLedger;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public GrafcetStaticCheckReport StaticCheck
        {
            [DebuggerNonUserCode]
            get
            {
                return staticCheck;
            }
        }

        /// <summary>
        /// DynamicDependency tells the IL trimmer that wherever this constructor is kept, every
        /// public and non-public field and property of the type must be kept too, so reflection
        /// over them still works in a trimmed build.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.PlcOpen.GrafcetSemanticModel))]
        public GrafcetSemanticModel(string schema, string projectName, string projectUid, string languageVersion, int scanPeriodMs, bool hasOriginFlow, string semanticSource, string g0ExtractionMode, string canonicalProgramHash, FSharpMap<string, string> standardEditions, FSharpMap<string, string> executionInterpretation, FSharpList<GrafcetDivergenceEntry> divergenceDisclosures, FSharpList<GrafcetPartialChart> charts, FSharpList<GrafcetIoRow> ioSchedule, FSharpList<Tuple<string, string, int, FSharpList<string>>> zoneSemaphores, GrafcetCoverageLedger coverageLedger, GrafcetStaticCheckReport staticCheck)
        {
            // Plain reference and value assignments, with no validation. The lists and the two
            // nested records are later called directly by Equals, CompareTo and GetHashCode, so
            // null for any of them makes those calls throw NullReferenceException; null strings
            // are handled.
            this.schema = schema;
            this.projectName = projectName;
            this.projectUid = projectUid;
            this.languageVersion = languageVersion;
            this.scanPeriodMs = scanPeriodMs;
            this.hasOriginFlow = hasOriginFlow;
            this.semanticSource = semanticSource;
            this.g0ExtractionMode = g0ExtractionMode;
            this.canonicalProgramHash = canonicalProgramHash;
            this.standardEditions = standardEditions;
            this.executionInterpretation = executionInterpretation;
            this.divergenceDisclosures = divergenceDisclosures;
            this.charts = charts;
            this.ioSchedule = ioSchedule;
            this.zoneSemaphores = zoneSemaphores;
            this.coverageLedger = coverageLedger;
            this.staticCheck = staticCheck;
        }

        /// <summary>
        /// Text meant for people. Do not parse it or compare it; use Equals or CompareTo instead.
        /// </summary>
        public override string ToString()
        {
            // Builds an F# format from "%+A", the structured-printing specifier, and applies it to
            // this instance. Nested lists, maps and records are laid out recursively with field
            // names.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GrafcetSemanticModel, string>>(new PrintfFormat<FSharpFunc<GrafcetSemanticModel, string>, Unit, string, string, GrafcetSemanticModel>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders models lexicographically over the seventeen fields in declaration order. The
        /// first field that differs decides the result, and only a tie moves on to the next field.
        /// </summary>
        public int CompareTo(GrafcetSemanticModel obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // comparer is reassigned before each step, but it is read only by the list and
                    // nested-record comparisons. The string, int, bool and map steps do not use
                    // it.
                    IComparer comparer = LanguagePrimitives.GenericComparer;
                    // Ordinal comparison works on UTF-16 code units, so the result never depends
                    // on the current culture. The value can be any negative or positive int, not
                    // just -1 or 1, and is passed back to the caller unchanged.
                    int schemaOrder = string.CompareOrdinal(schema, obj.schema);
                    // Both branches return the same value. Only a zero result falls through to the
                    // next field, which gives the lexicographic order.
                    if (schemaOrder < 0)
                    {
                        return schemaOrder;
                    }
                    else if (schemaOrder > 0)
                    {
                        return schemaOrder;
                    }
                    else
                    {
                        comparer = LanguagePrimitives.GenericComparer;
                        // Reached only when the schemas are equal. For example, with schema "s" on
                        // both sides, projectName "A" against "B" gives a negative result here and
                        // the method returns it at once.
                        int projectNameOrder = string.CompareOrdinal(projectName, obj.projectName);
                        if (projectNameOrder < 0)
                        {
                            return projectNameOrder;
                        }
                        else if (projectNameOrder > 0)
                        {
                            return projectNameOrder;
                        }
                        else
                        {
                            comparer = LanguagePrimitives.GenericComparer;
                            // Reached only when schema and projectName both tie.
                            int projectUidOrder = string.CompareOrdinal(projectUid, obj.projectUid);
                            if (projectUidOrder < 0)
                            {
                                return projectUidOrder;
                            }
                            else if (projectUidOrder > 0)
                            {
                                return projectUidOrder;
                            }
                            else
                            {
                                comparer = LanguagePrimitives.GenericComparer;
                                // Text order, not version order: "2.0" against "10.0" gives a
                                // positive result, because '2' sorts after '1'.
                                int languageVersionOrder = string.CompareOrdinal(languageVersion, obj.languageVersion);
                                if (languageVersionOrder < 0)
                                {
                                    return languageVersionOrder;
                                }
                                else if (languageVersionOrder > 0)
                                {
                                    return languageVersionOrder;
                                }
                                else
                                {
                                    comparer = LanguagePrimitives.GenericComparer;
                                    int scanPeriodOrder;
                                    int thisScanPeriod = scanPeriodMs;
                                    int otherScanPeriod = obj.scanPeriodMs;
                                    // The result is (a > b) minus (a < b), so 20 against 10 gives
                                    // 1 - 0 = 1, and 10 against 10 gives 0. Plain subtraction is
                                    // avoided because int.MinValue minus 1 would wrap around and
                                    // flip the sign.
                                    scanPeriodOrder = ((thisScanPeriod > otherScanPeriod) ? 1 : 0) - ((thisScanPeriod < otherScanPeriod) ? 1 : 0);
                                    if (scanPeriodOrder < 0)
                                    {
                                        return scanPeriodOrder;
                                    }
                                    else if (scanPeriodOrder > 0)
                                    {
                                        return scanPeriodOrder;
                                    }
                                    else
                                    {
                                        comparer = LanguagePrimitives.GenericComparer;
                                        bool thisOriginFlow = hasOriginFlow;
                                        bool otherOriginFlow = obj.hasOriginFlow;
                                        // true against false gives 1 - 0 = 1, and false against
                                        // true gives -1, so models without the flag come first.
                                        int originFlowOrder = ((thisOriginFlow ? 1 : 0) - (otherOriginFlow ? 1 : 0));
                                        if (originFlowOrder < 0)
                                        {
                                            return originFlowOrder;
                                        }
                                        else if (originFlowOrder > 0)
                                        {
                                            return originFlowOrder;
                                        }
                                        else
                                        {
                                            comparer = LanguagePrimitives.GenericComparer;
                                            // Seventh step. At this point all six earlier fields
                                            // are equal.
                                            int semanticSourceOrder = string.CompareOrdinal(semanticSource, obj.semanticSource);
                                            if (semanticSourceOrder < 0)
                                            {
                                                return semanticSourceOrder;
                                            }
                                            else if (semanticSourceOrder > 0)
                                            {
                                                return semanticSourceOrder;
                                            }
                                            else
                                            {
                                                comparer = LanguagePrimitives.GenericComparer;
                                                // Eighth step, the same ordinal rule as the other
                                                // strings.
                                                int extractionModeOrder = string.CompareOrdinal(g0ExtractionMode, obj.g0ExtractionMode);
                                                if (extractionModeOrder < 0)
                                                {
                                                    return extractionModeOrder;
                                                }
                                                else if (extractionModeOrder > 0)
                                                {
                                                    return extractionModeOrder;
                                                }
                                                else
                                                {
                                                    comparer = LanguagePrimitives.GenericComparer;
                                                    // Last string step. A tie here moves on to the two
                                                    // maps.
                                                    int programHashOrder = string.CompareOrdinal(canonicalProgramHash, obj.canonicalProgramHash);
                                                    if (programHashOrder < 0)
                                                    {
                                                        return programHashOrder;
                                                    }
                                                    else if (programHashOrder > 0)
                                                    {
                                                        return programHashOrder;
                                                    }
                                                    else
                                                    {
                                                        // This overload always uses the F# generic comparer
                                                        // for maps. The maps are compared entry by entry in
                                                        // ascending key order, and the first entry whose key
                                                        // or value differs decides.
                                                        int editionsOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, standardEditions, obj.standardEditions);
                                                        if (editionsOrder < 0)
                                                        {
                                                            return editionsOrder;
                                                        }
                                                        else if (editionsOrder > 0)
                                                        {
                                                            return editionsOrder;
                                                        }
                                                        else
                                                        {
                                                            // Same rule as standardEditions, applied only when
                                                            // the first maps tie.
                                                            int interpretationOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, executionInterpretation, obj.executionInterpretation);
                                                            if (interpretationOrder < 0)
                                                            {
                                                                return interpretationOrder;
                                                            }
                                                            else if (interpretationOrder > 0)
                                                            {
                                                                return interpretationOrder;
                                                            }
                                                            else
                                                            {
                                                                comparer = LanguagePrimitives.GenericComparer;
                                                                // F# list comparison walks both lists together. The
                                                                // first unequal pair of elements decides, and if one
                                                                // list runs out first, the shorter one sorts first.
                                                                int divergenceOrder = divergenceDisclosures.CompareTo(obj.divergenceDisclosures, comparer);
                                                                if (divergenceOrder < 0)
                                                                {
                                                                    return divergenceOrder;
                                                                }
                                                                else if (divergenceOrder > 0)
                                                                {
                                                                    return divergenceOrder;
                                                                }
                                                                else
                                                                {
                                                                    comparer = LanguagePrimitives.GenericComparer;
                                                                    // Each GrafcetPartialChart pair is ordered by that
                                                                    // type's own structural comparison, through the
                                                                    // comparer passed in.
                                                                    int chartsOrder = charts.CompareTo(obj.charts, comparer);
                                                                    if (chartsOrder < 0)
                                                                    {
                                                                        return chartsOrder;
                                                                    }
                                                                    else if (chartsOrder > 0)
                                                                    {
                                                                        return chartsOrder;
                                                                    }
                                                                    else
                                                                    {
                                                                        comparer = LanguagePrimitives.GenericComparer;
                                                                        // Same list rule as charts, applied to the
                                                                        // GrafcetIoRow elements.
                                                                        int ioScheduleOrder = ioSchedule.CompareTo(obj.ioSchedule, comparer);
                                                                        if (ioScheduleOrder < 0)
                                                                        {
                                                                            return ioScheduleOrder;
                                                                        }
                                                                        else if (ioScheduleOrder > 0)
                                                                        {
                                                                            return ioScheduleOrder;
                                                                        }
                                                                        else
                                                                        {
                                                                            comparer = LanguagePrimitives.GenericComparer;
                                                                            // Each tuple pair compares its four items in
                                                                            // position order: first string, second string, int,
                                                                            // then the string list.
                                                                            int semaphoresOrder = zoneSemaphores.CompareTo(obj.zoneSemaphores, comparer);
                                                                            if (semaphoresOrder < 0)
                                                                            {
                                                                                return semaphoresOrder;
                                                                            }
                                                                            else if (semaphoresOrder > 0)
                                                                            {
                                                                                return semaphoresOrder;
                                                                            }
                                                                            else
                                                                            {
                                                                                comparer = LanguagePrimitives.GenericComparer;
                                                                                // Delegates to the nested record's structural
                                                                                // comparison. A non-zero result is returned as is.
                                                                                int coverageOrder = coverageLedger.CompareTo(obj.coverageLedger, comparer);
                                                                                if (coverageOrder < 0)
                                                                                {
                                                                                    return coverageOrder;
                                                                                }
                                                                                else if (coverageOrder > 0)
                                                                                {
                                                                                    return coverageOrder;
                                                                                }
                                                                                else
                                                                                {
                                                                                    comparer = LanguagePrimitives.GenericComparer;
                                                                                    // The last field's result is returned directly, so
                                                                                    // equal values here mean the two models compare as
                                                                                    // 0.
                                                                                    return staticCheck.CompareTo(obj.staticCheck, comparer);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null argument sorts before any instance, so a model compared with null
                    // gives 1.
                    return 1;
                }
            }
            else if (obj != null)
            {
                // Mirrors the branch above: null sorts before a non-null model.
                return -1;
            }
            // Both sides null compare as equal.
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any object that is not a GrafcetSemanticModel.
        /// A null argument passes the cast and gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((GrafcetSemanticModel)obj);
        }

        /// <summary>
        /// Same field order and null rules as the typed CompareTo, but comp is passed to the maps,
        /// the lists and the nested records. The string, int and bool steps still use fixed ordinal
        /// or numeric rules. A non-model argument throws InvalidCastException at the cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            GrafcetSemanticModel other = (GrafcetSemanticModel)obj;
            if (this != null)
            {
                if (other != null)
                {
                    // Strings ignore comp, so even a culture-aware or case-insensitive comparer
                    // passed in cannot change how schema and the other string keys order.
                    int schemaOrder = string.CompareOrdinal(schema, other.schema);
                    if (schemaOrder < 0)
                    {
                        return schemaOrder;
                    }
                    else if (schemaOrder > 0)
                    {
                        return schemaOrder;
                    }
                    else
                    {
                        int projectNameOrder = string.CompareOrdinal(projectName, other.projectName);
                        if (projectNameOrder < 0)
                        {
                            return projectNameOrder;
                        }
                        else if (projectNameOrder > 0)
                        {
                            return projectNameOrder;
                        }
                        else
                        {
                            int projectUidOrder = string.CompareOrdinal(projectUid, other.projectUid);
                            if (projectUidOrder < 0)
                            {
                                return projectUidOrder;
                            }
                            else if (projectUidOrder > 0)
                            {
                                return projectUidOrder;
                            }
                            else
                            {
                                int languageVersionOrder = string.CompareOrdinal(languageVersion, other.languageVersion);
                                if (languageVersionOrder < 0)
                                {
                                    return languageVersionOrder;
                                }
                                else if (languageVersionOrder > 0)
                                {
                                    return languageVersionOrder;
                                }
                                else
                                {
                                    int scanPeriodOrder;
                                    int thisScanPeriod = scanPeriodMs;
                                    int otherScanPeriod = other.scanPeriodMs;
                                    // The same overflow-free sign computation as the typed
                                    // overload: -5 against 3 gives 0 - 1 = -1.
                                    scanPeriodOrder = ((thisScanPeriod > otherScanPeriod) ? 1 : 0) - ((thisScanPeriod < otherScanPeriod) ? 1 : 0);
                                    if (scanPeriodOrder < 0)
                                    {
                                        return scanPeriodOrder;
                                    }
                                    else if (scanPeriodOrder > 0)
                                    {
                                        return scanPeriodOrder;
                                    }
                                    else
                                    {
                                        bool thisOriginFlow = hasOriginFlow;
                                        bool otherOriginFlow = other.hasOriginFlow;
                                        // false against true gives -1, the same as in the typed
                                        // overload.
                                        int originFlowOrder = ((thisOriginFlow ? 1 : 0) - (otherOriginFlow ? 1 : 0));
                                        if (originFlowOrder < 0)
                                        {
                                            return originFlowOrder;
                                        }
                                        else if (originFlowOrder > 0)
                                        {
                                            return originFlowOrder;
                                        }
                                        else
                                        {
                                            int semanticSourceOrder = string.CompareOrdinal(semanticSource, other.semanticSource);
                                            if (semanticSourceOrder < 0)
                                            {
                                                return semanticSourceOrder;
                                            }
                                            else if (semanticSourceOrder > 0)
                                            {
                                                return semanticSourceOrder;
                                            }
                                            else
                                            {
                                                int extractionModeOrder = string.CompareOrdinal(g0ExtractionMode, other.g0ExtractionMode);
                                                if (extractionModeOrder < 0)
                                                {
                                                    return extractionModeOrder;
                                                }
                                                else if (extractionModeOrder > 0)
                                                {
                                                    return extractionModeOrder;
                                                }
                                                else
                                                {
                                                    int programHashOrder = string.CompareOrdinal(canonicalProgramHash, other.canonicalProgramHash);
                                                    if (programHashOrder < 0)
                                                    {
                                                        return programHashOrder;
                                                    }
                                                    else if (programHashOrder > 0)
                                                    {
                                                        return programHashOrder;
                                                    }
                                                    else
                                                    {
                                                        // Here the caller's comp takes the place of the
                                                        // generic comparer used by the typed overload. It
                                                        // reaches the keys and values of both maps.
                                                        int editionsOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, standardEditions, other.standardEditions);
                                                        if (editionsOrder < 0)
                                                        {
                                                            return editionsOrder;
                                                        }
                                                        else if (editionsOrder > 0)
                                                        {
                                                            return editionsOrder;
                                                        }
                                                        else
                                                        {
                                                            int interpretationOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, executionInterpretation, other.executionInterpretation);
                                                            if (interpretationOrder < 0)
                                                            {
                                                                return interpretationOrder;
                                                            }
                                                            else if (interpretationOrder > 0)
                                                            {
                                                                return interpretationOrder;
                                                            }
                                                            else
                                                            {
                                                                // The list hands comp on to every
                                                                // GrafcetDivergenceEntry pair.
                                                                int divergenceOrder = divergenceDisclosures.CompareTo(other.divergenceDisclosures, comp);
                                                                if (divergenceOrder < 0)
                                                                {
                                                                    return divergenceOrder;
                                                                }
                                                                else if (divergenceOrder > 0)
                                                                {
                                                                    return divergenceOrder;
                                                                }
                                                                else
                                                                {
                                                                    // Element-wise comparison with comp. The prefix rule
                                                                    // still applies.
                                                                    int chartsOrder = charts.CompareTo(other.charts, comp);
                                                                    if (chartsOrder < 0)
                                                                    {
                                                                        return chartsOrder;
                                                                    }
                                                                    else if (chartsOrder > 0)
                                                                    {
                                                                        return chartsOrder;
                                                                    }
                                                                    else
                                                                    {
                                                                        int ioScheduleOrder = ioSchedule.CompareTo(other.ioSchedule, comp);
                                                                        if (ioScheduleOrder < 0)
                                                                        {
                                                                            return ioScheduleOrder;
                                                                        }
                                                                        else if (ioScheduleOrder > 0)
                                                                        {
                                                                            return ioScheduleOrder;
                                                                        }
                                                                        else
                                                                        {
                                                                            // comp reaches each tuple and, through it, the inner
                                                                            // string list.
                                                                            int semaphoresOrder = zoneSemaphores.CompareTo(other.zoneSemaphores, comp);
                                                                            if (semaphoresOrder < 0)
                                                                            {
                                                                                return semaphoresOrder;
                                                                            }
                                                                            else if (semaphoresOrder > 0)
                                                                            {
                                                                                return semaphoresOrder;
                                                                            }
                                                                            else
                                                                            {
                                                                                // The nested ledger receives comp for its own
                                                                                // fields.
                                                                                int coverageOrder = coverageLedger.CompareTo(other.coverageLedger, comp);
                                                                                if (coverageOrder < 0)
                                                                                {
                                                                                    return coverageOrder;
                                                                                }
                                                                                else if (coverageOrder > 0)
                                                                                {
                                                                                    return coverageOrder;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // The last tie-breaker, returned as is.
                                                                                    return staticCheck.CompareTo(other.staticCheck, comp);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null other sorts first, so this instance compares greater.
                    return 1;
                }
            }
            else if (other != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds all seventeen field hashes into one int, starting from 0, in reverse declaration
        /// order. comp is used only for the maps, lists and nested records; strings, the int and
        /// the bool hash by their own rules.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // Each step computes hash = constant + (fieldHash + (hash << 6) + (hash >> 2)), so
                // every earlier step's value affects the final result. Overflow wraps around in
                // C#'s default unchecked context.
                int hash = 0;
                // The first step starts from 0, so the shift terms are 0 and hash becomes
                // -1640531527 plus the staticCheck hash.
                hash = (-1640531527 + (staticCheck.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
                // Worked step: if hash were 4, then (4 << 6) + (4 >> 2) = 256 + 1 = 257, and the
                // new hash would be -1640531527 + ledgerHash + 257. For a negative hash, >> is an
                // arithmetic shift and keeps the sign bit.
                hash = (-1640531527 + (coverageLedger.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (zoneSemaphores.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (ioSchedule.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (charts.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (divergenceDisclosures.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
                // Map hashes come from F# generic hashing with comp, which covers every key and
                // value. Two maps with equal entries hash alike, whatever order the entries were
                // added in.
                hash = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, executionInterpretation) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, standardEditions) + ((hash << 6) + (hash >> 2))));
                // A null string adds 0, which matches string.Equals treating two nulls as equal.
                // On .NET, string.GetHashCode is randomized per process, so the final value must
                // not be stored or compared across runs.
                hash = (-1640531527 + (((canonicalProgramHash == null) ? 0 : canonicalProgramHash.GetHashCode()) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (((g0ExtractionMode == null) ? 0 : g0ExtractionMode.GetHashCode()) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (((semanticSource == null) ? 0 : semanticSource.GetHashCode()) + ((hash << 6) + (hash >> 2))));
                // The flag adds 1 when true and 0 when false.
                hash = (-1640531527 + (((hasOriginFlow ? 1 : 0) + ((hash << 6) + (hash >> 2)))));
                // The scan period is added as it is, with no separate mixing step.
                hash = (-1640531527 + (((scanPeriodMs + ((hash << 6) + (hash >> 2))))));
                hash = (-1640531527 + (((languageVersion == null) ? 0 : languageVersion.GetHashCode()) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (((projectUid == null) ? 0 : projectUid.GetHashCode()) + ((hash << 6) + (hash >> 2))));
                hash = (-1640531527 + (((projectName == null) ? 0 : projectName.GetHashCode()) + ((hash << 6) + (hash >> 2))));
                // schema is folded last, so it goes through no further shifting before the result
                // is returned.
                hash = (-1640531527 + (((schema == null) ? 0 : schema.GetHashCode()) + ((hash << 6) + (hash >> 2))));
                return hash;
            }
            // Not reached from an instance call, since this is never null inside an instance
            // method. It is kept as the null-model hash.
            return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so this hash agrees with the plain Equals below.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Tests the fields in the same order as CompareTo and returns false at the first mismatch.
        /// The cheap string, int and bool tests run before the map, list and nested-record walks.
        /// </summary>
        public bool Equals(GrafcetSemanticModel obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // string.Equals is ordinal and case-sensitive, and treats two null references
                    // as equal.
                    if (string.Equals(schema, obj.schema))
                    {
                        if (string.Equals(projectName, obj.projectName))
                        {
                            if (string.Equals(projectUid, obj.projectUid))
                            {
                                if (string.Equals(languageVersion, obj.languageVersion))
                                {
                                    // Plain int equality. Unlike CompareTo, no sign computation is
                                    // needed here.
                                    if (scanPeriodMs == obj.scanPeriodMs)
                                    {
                                        if (hasOriginFlow == obj.hasOriginFlow)
                                        {
                                            if (string.Equals(semanticSource, obj.semanticSource))
                                            {
                                                if (string.Equals(g0ExtractionMode, obj.g0ExtractionMode))
                                                {
                                                    if (string.Equals(canonicalProgramHash, obj.canonicalProgramHash))
                                                    {
                                                        // The maps are tested entry by entry with the
                                                        // caller's comp, which is passed on to the string
                                                        // keys and values.
                                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, standardEditions, obj.standardEditions))
                                                        {
                                                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, executionInterpretation, obj.executionInterpretation))
                                                            {
                                                                // The locals only hold the two lists. The Equals
                                                                // call below compares them element by element
                                                                // through comp, and lists of different lengths are
                                                                // unequal.
                                                                FSharpList<GrafcetDivergenceEntry> divergences = divergenceDisclosures;
                                                                FSharpList<GrafcetDivergenceEntry> otherDivergences = obj.divergenceDisclosures;
                                                                if (divergences.Equals(otherDivergences, comp))
                                                                {
                                                                    FSharpList<GrafcetPartialChart> chartList = charts;
                                                                    FSharpList<GrafcetPartialChart> otherCharts = obj.charts;
                                                                    if (chartList.Equals(otherCharts, comp))
                                                                    {
                                                                        FSharpList<GrafcetIoRow> ioRows = ioSchedule;
                                                                        FSharpList<GrafcetIoRow> otherIoRows = obj.ioSchedule;
                                                                        if (ioRows.Equals(otherIoRows, comp))
                                                                        {
                                                                            // The tuple lists are compared item by item through
                                                                            // comp, and each tuple in turn compares its four
                                                                            // items.
                                                                            FSharpList<Tuple<string, string, int, FSharpList<string>>> semaphores = zoneSemaphores;
                                                                            FSharpList<Tuple<string, string, int, FSharpList<string>>> otherSemaphores = obj.zoneSemaphores;
                                                                            if (semaphores.Equals(otherSemaphores, comp))
                                                                            {
                                                                                GrafcetCoverageLedger ledger = coverageLedger;
                                                                                GrafcetCoverageLedger otherLedger = obj.coverageLedger;
                                                                                // Delegates to the ledger's comparer-taking Equals,
                                                                                // which is called directly.
                                                                                if (ledger.Equals(otherLedger, comp))
                                                                                {
                                                                                    GrafcetStaticCheckReport report = staticCheck;
                                                                                    GrafcetStaticCheckReport otherReport = obj.staticCheck;
                                                                                    // The result for staticCheck is the final answer
                                                                                    // once all sixteen earlier fields match.
                                                                                    return report.Equals(otherReport, comp);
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
                // A null argument is never equal to an instance.
                return false;
            }
            return obj == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as cast gives null for null or for any other type, so both end up as false
            // instead of throwing.
            GrafcetSemanticModel other = obj as GrafcetSemanticModel;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// The IEquatable form, used by Equals(object) and by generic collections. It checks the
        /// same fields in the same order, but uses F# generic equality instead of a caller-supplied
        /// comparer.
        /// </summary>
        public bool Equals(GrafcetSemanticModel obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(schema, obj.schema))
                    {
                        if (string.Equals(projectName, obj.projectName))
                        {
                            if (string.Equals(projectUid, obj.projectUid))
                            {
                                if (string.Equals(languageVersion, obj.languageVersion))
                                {
                                    if (scanPeriodMs == obj.scanPeriodMs)
                                    {
                                        if (hasOriginFlow == obj.hasOriginFlow)
                                        {
                                            if (string.Equals(semanticSource, obj.semanticSource))
                                            {
                                                if (string.Equals(g0ExtractionMode, obj.g0ExtractionMode))
                                                {
                                                    if (string.Equals(canonicalProgramHash, obj.canonicalProgramHash))
                                                    {
                                                        // GenericEqualityERIntrinsic is the
                                                        // equivalence-relation form of F# equality that
                                                        // backs Equals. Every value equals itself under it,
                                                        // so a float NaN nested inside would still match
                                                        // itself.
                                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(standardEditions, obj.standardEditions))
                                                        {
                                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(executionInterpretation, obj.executionInterpretation))
                                                            {
                                                                // Lists are compared with the same
                                                                // equivalence-relation equality, element by element
                                                                // in order.
                                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<GrafcetDivergenceEntry>>(divergenceDisclosures, obj.divergenceDisclosures))
                                                                {
                                                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<GrafcetPartialChart>>(charts, obj.charts))
                                                                    {
                                                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<GrafcetIoRow>>(ioSchedule, obj.ioSchedule))
                                                                        {
                                                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, int, FSharpList<string>>>>(zoneSemaphores, obj.zoneSemaphores))
                                                                            {
                                                                                // Calls the ledger's own typed Equals rather than
                                                                                // going through a comparer.
                                                                                if (coverageLedger.Equals(obj.coverageLedger))
                                                                                {
                                                                                    // The nested report decides the result once every
                                                                                    // earlier field is equal.
                                                                                    return staticCheck.Equals(obj.staticCheck);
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
                // A null argument makes the result false.
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Sealed override, so derived code cannot make Equals disagree with the sealed GetHashCode
        /// above.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            // Any object that is not a GrafcetSemanticModel, including null, gives false. Only
            // models reach the typed field-by-field check.
            GrafcetSemanticModel other = obj as GrafcetSemanticModel;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
