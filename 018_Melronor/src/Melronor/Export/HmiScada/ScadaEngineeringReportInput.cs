/*
 * Holds, as a single value, the eleven inputs a SCADA engineering report draws on: the export
 * snapshot, OPC UA hierarchy names and work symbols, the HMI package with an optional interface
 * plan, the KPI projection, alarms, receipt, node-set summary, vendor tag sets and a JSON options
 * object. The constructor is the only code here that sets the fields, and the read-only properties
 * expose them. Equality and hashing compare a few leading fields in this class and leave the rest
 * to helpers on AlarmExport.ScadaReportInputComparer.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada
{
    /// <summary>
    /// The record mapping, together with the field indices on the properties, fixes the order in
    /// which the record's fields are listed.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class ScadaEngineeringReportInput : IEquatable<ScadaEngineeringReportInput>, IStructuralEquatable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ExportSnapshot exportSnapshot;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal OpcUaHierarchyNames hierarchyNames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal HmiPackage hmiPackageData;

        /// <summary>
        /// A missing HMI interface plan is carried by the option type. The comparer-based Equals
        /// compares this field through the generic comparer before calling the helper.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<HmiInterfacePlan> hmiPlanOption;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ScadaKpiProjection kpiProjection;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal OpcUaWorkSymbols workSymbolSet;

        /// <summary>
        /// Alarms and vendor tag sets are immutable F# lists. Their equality is handled by the
        /// comparer helpers, not by code in this class.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<AlarmEntry> alarmEntries;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ArcI3Receipt receiptData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal OpcUaNodeSetSummary nodeSetSummaryData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<VendorHmiTagSet> vendorTagSets;

        /// <summary>
        /// The JSON options are stored by reference, exactly as passed in, with no copy or
        /// validation.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal JsonObject optionsObject;

        /// <summary>
        /// Field indices run from 0 to 10 and match the constructor's parameter order. Adding a
        /// field means extending this numbering, the constructor and the equality helpers together.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public ExportSnapshot Snapshot
        {
            [DebuggerNonUserCode]
            get
            {
                return exportSnapshot;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public OpcUaHierarchyNames Hierarchy
        {
            [DebuggerNonUserCode]
            get
            {
                return hierarchyNames;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public HmiPackage HmiPackage
        {
            [DebuggerNonUserCode]
            get
            {
                return hmiPackageData;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<HmiInterfacePlan> HmiPlanOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return hmiPlanOption;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public ScadaKpiProjection Projection
        {
            [DebuggerNonUserCode]
            get
            {
                return kpiProjection;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public OpcUaWorkSymbols WorkSymbols
        {
            [DebuggerNonUserCode]
            get
            {
                return workSymbolSet;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpList<AlarmEntry> Alarms
        {
            [DebuggerNonUserCode]
            get
            {
                return alarmEntries;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public ArcI3Receipt Receipt
        {
            [DebuggerNonUserCode]
            get
            {
                return receiptData;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public OpcUaNodeSetSummary NodeSetSummary
        {
            [DebuggerNonUserCode]
            get
            {
                return nodeSetSummaryData;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpList<VendorHmiTagSet> VendorSets
        {
            [DebuggerNonUserCode]
            get
            {
                return vendorTagSets;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public JsonObject Options
        {
            [DebuggerNonUserCode]
            get
            {
                return optionsObject;
            }
        }

        /// <summary>
        /// DynamicDependency keeps every public and non-public field and property of this type from
        /// being trimmed away. ToString's reflection-based %+A printing needs these members to be
        /// present.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScadaEngineeringReportInput))]
        public ScadaEngineeringReportInput(ExportSnapshot snapshot, OpcUaHierarchyNames hierarchy, HmiPackage hmiPackage, FSharpOption<HmiInterfacePlan> hmiPlanOpt, ScadaKpiProjection projection, OpcUaWorkSymbols workSymbols, FSharpList<AlarmEntry> alarms, ArcI3Receipt receipt, OpcUaNodeSetSummary nodeSetSummary, FSharpList<VendorHmiTagSet> vendorSets, JsonObject options)
        {
            // Each argument is stored without null checks. A null list or options object is kept
            // as is, and any failure is left to whichever code reads it later.
            exportSnapshot = snapshot;
            hierarchyNames = hierarchy;
            hmiPackageData = hmiPackage;
            hmiPlanOption = hmiPlanOpt;
            kpiProjection = projection;
            workSymbolSet = workSymbols;
            alarmEntries = alarms;
            receiptData = receipt;
            nodeSetSummaryData = nodeSetSummary;
            vendorTagSets = vendorSets;
            optionsObject = options;
        }

        public override string ToString()
        {
            // The %+A format prints the value with field names and nested contents. A new format
            // object is built on every call.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ScadaEngineeringReportInput, string>, Unit, string, string, ScadaEngineeringReportInput>("%+A")).Invoke(this);
        }

        /// <summary>
        /// The hash is delegated entirely to ComputeInputHash, passing the caller's comparer and
        /// this instance.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return 0;
            }
            return AlarmExport.ScadaReportInputComparer.ComputeInputHash(comp, this, null);
        }

        public sealed override int GetHashCode()
        {
            // The parameterless hash supplies the generic equality comparer, so both hash
            // overloads go through the same ComputeInputHash path.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(ScadaEngineeringReportInput obj, IEqualityComparer comp)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            // The checks run in sequence: snapshot, hierarchy, HMI package. The first mismatch
            // returns false before any later field or helper is consulted, and a null argument
            // also gives false.
            if (obj != null && exportSnapshot.Equals((object)obj.exportSnapshot, comp) && hierarchyNames.Equals(obj.hierarchyNames, comp) && hmiPackageData.Equals(obj.hmiPackageData, comp))
            {
                // Once the plan options match, the remaining comparison is handed to
                // EqualsWithComparer with the same comparer.
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, hmiPlanOption, obj.hmiPlanOption) && AlarmExport.ScadaReportInputComparer.EqualsWithComparer(this, obj, comp, null);
            }
            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Any argument that is not this record type, including null, gives false without
            // comparing any fields.
            if (obj is ScadaEngineeringReportInput scadaEngineeringReportInput)
            {
                return Equals(scadaEngineeringReportInput, comp);
            }
            return false;
        }

        public bool Equals(ScadaEngineeringReportInput obj)
        {
            if ((object)this == null)
            {
                return (object)obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            // This overload compares only the snapshot, using its own Equals without a comparer,
            // and then defers to EqualsStructural. Its path therefore differs from the
            // comparer-based overload above.
            if (exportSnapshot.Equals(obj.exportSnapshot))
            {
                return AlarmExport.ScadaReportInputComparer.EqualsStructural(this, obj, null);
            }
            return false;
        }

        public sealed override bool Equals(object obj)
        {
            // This override routes object-typed calls to the typed Equals above. It sits alongside
            // the sealed GetHashCode override.
            if (obj is ScadaEngineeringReportInput scadaEngineeringReportInput)
            {
                return Equals(scadaEngineeringReportInput);
            }
            return false;
        }
    }
}
