/*
 * Defines two immutable record types for the OPC UA export. OpcUaNodeSetInput carries the inputs
 * to a node-set build: the control project IR, channel bindings, an optional HMI plan, work
 * symbols, KPI specs and hierarchy names. OpcUaNodeSetSummary carries the resulting counts, the
 * namespace URI, an offline validation text and a list of structural rules. Both types support
 * structural equality, hashing, ordering and F# structured printing. The input type does this
 * field by field in declaration order, while the summary hands comparer-based comparison, hashing
 * and equality to static helpers on OpcUaWellKnownNodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada;

#nullable disable
#pragma warning disable IDE1006

/// <summary>
/// Fields are readonly and set only in the constructor, so a built input never changes and is safe
/// to use as a key while its members stay unchanged.
/// </summary>
[Serializable]
[CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class OpcUaNodeSetInput : IEquatable<OpcUaNodeSetInput>, IComparable, IComparable<OpcUaNodeSetInput>, IStructuralEquatable, IStructuralComparable
{
    /// <summary>
    /// Parameter order matches the CompilationMapping field indices 0 to 5. DynamicDependency keeps
    /// every field and property of this type for reflection-based use such as printing when the app
    /// is trimmed.
    /// </summary>
    [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.HmiScada.OpcUaNodeSetInput))]
    public OpcUaNodeSetInput(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IoChannelBindingV2> channels, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.HmiInterfacePlan> hmiPlanOpt, global::Melronor.Export.HmiScada.OpcUaWorkSymbols workSymbols, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.HmiScada.KpiNodeSpec> kpis, global::Melronor.Export.HmiScada.OpcUaHierarchyNames names)
    {
        // Arguments are stored as given, with no null checks. A null here surfaces later, when
        // equality, hashing or comparison dereferences the field.
        this.controlProject = ir;
        this.channelBindings = channels;
        this.hmiPlan = hmiPlanOpt;
        this.workSymbols = workSymbols;
        this.kpiSpecs = kpis;
        this.hierarchyNames = names;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Ir.ControlProjectIr controlProject;
    /// <summary>
    /// The index gives this field's position in the record: 0 for Ir through 5 for Names.
    /// Comparison and the equality chains walk the fields in this order.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public global::Melronor.Ir.ControlProjectIr Ir
    {
        [DebuggerNonUserCode]
        get
        {
            return this.controlProject;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IoChannelBindingV2> channelBindings;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IoChannelBindingV2> Channels
    {
        [DebuggerNonUserCode]
        get
        {
            return this.channelBindings;
        }
    }

    /// <summary>
    /// This is an F# option. None means no HMI interface plan was supplied, and the generic helpers
    /// below compare and hash that case without dereferencing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.HmiInterfacePlan> hmiPlan;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.HmiInterfacePlan> HmiPlanOpt
    {
        [DebuggerNonUserCode]
        get
        {
            return this.hmiPlan;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Export.HmiScada.OpcUaWorkSymbols workSymbols;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public global::Melronor.Export.HmiScada.OpcUaWorkSymbols WorkSymbols
    {
        [DebuggerNonUserCode]
        get
        {
            return this.workSymbols;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.HmiScada.KpiNodeSpec> kpiSpecs;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.HmiScada.KpiNodeSpec> Kpis
    {
        [DebuggerNonUserCode]
        get
        {
            return this.kpiSpecs;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Export.HmiScada.OpcUaHierarchyNames hierarchyNames;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public global::Melronor.Export.HmiScada.OpcUaHierarchyNames Names
    {
        [DebuggerNonUserCode]
        get
        {
            return this.hierarchyNames;
        }
    }

    /// <summary>
    /// The %+A format prints the record structurally with field names, recursing into the nested
    /// IR, lists and option.
    /// </summary>
    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Export.HmiScada.OpcUaNodeSetInput, string>>(new PrintfFormat<FSharpFunc<global::Melronor.Export.HmiScada.OpcUaNodeSetInput, string>, Unit, string, string, global::Melronor.Export.HmiScada.OpcUaNodeSetInput>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders records lexicographically over the six fields in declaration order, and the first
    /// non-zero field comparison decides. For example, if Ir compares 0 and Channels compares -1,
    /// the result is -1 and the later fields are not examined. A non-null record sorts after null.
    /// </summary>
    public int CompareTo(global::Melronor.Export.HmiScada.OpcUaNodeSetInput obj)
    {
        if(this == null) return obj == null ? 0 : -1;
        // Each non-zero field comparison is evaluated twice, once for the test and once for the
        // result, so field comparers should be free of side effects.
        return obj == null ? 1 : controlProject.CompareTo(obj.controlProject, LanguagePrimitives.GenericComparer) != (default) ? controlProject.CompareTo(obj.controlProject, LanguagePrimitives.GenericComparer) : channelBindings.CompareTo(obj.channelBindings, LanguagePrimitives.GenericComparer) != (default) ? channelBindings.CompareTo(obj.channelBindings, LanguagePrimitives.GenericComparer) : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, this.hmiPlan, obj.hmiPlan) != (default) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, this.hmiPlan, obj.hmiPlan) : workSymbols.CompareTo(obj.workSymbols, LanguagePrimitives.GenericComparer) != (default) ? workSymbols.CompareTo(obj.workSymbols, LanguagePrimitives.GenericComparer) : kpiSpecs.CompareTo(obj.kpiSpecs, LanguagePrimitives.GenericComparer) != (default) ? kpiSpecs.CompareTo(obj.kpiSpecs, LanguagePrimitives.GenericComparer) : hierarchyNames.CompareTo(obj.hierarchyNames, LanguagePrimitives.GenericComparer);
    }

    /// <summary>
    /// A non-null argument of another type throws InvalidCastException. A null argument reaches the
    /// typed overload and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo((global::Melronor.Export.HmiScada.OpcUaNodeSetInput)obj);
    }

    /// <summary>
    /// Follows the same field order as the typed CompareTo, but threads the caller's comparer into
    /// every nested comparison instead of the generic comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        if(this == null) return obj == null ? 0 : -1;
        global::Melronor.Export.HmiScada.OpcUaNodeSetInput @is = (global::Melronor.Export.HmiScada.OpcUaNodeSetInput)obj;
        return obj == null ? 1 : controlProject.CompareTo(@is.controlProject, comp) != (default) ? controlProject.CompareTo(@is.controlProject, comp) : channelBindings.CompareTo(@is.channelBindings, comp) != (default) ? channelBindings.CompareTo(@is.channelBindings, comp) : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.hmiPlan, @is.hmiPlan) != (default) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.hmiPlan, @is.hmiPlan) : workSymbols.CompareTo(@is.workSymbols, comp) != (default) ? workSymbols.CompareTo(@is.workSymbols, comp) : kpiSpecs.CompareTo(@is.kpiSpecs, comp) != (default) ? kpiSpecs.CompareTo(@is.kpiSpecs, comp) : hierarchyNames.CompareTo(@is.hierarchyNames, comp);
    }

    /// <summary>
    /// Folds field hashes in reverse declaration order, starting with Names and ending with Ir,
    /// using num = C + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)) with the constant C shown.
    /// Arithmetic wraps on overflow in the default unchecked context.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if(this == null) return 0;
        var num = 0;
        // With num starting at 0, both shifts are 0, so after this line num is C plus the hash of
        // hierarchyNames, wrapped to 32 bits.
        num = -1640531527 + (hierarchyNames.GetHashCode(comp) + (num << 6) + (num >> 2));
        num = -1640531527 + (kpiSpecs.GetHashCode(comp) + (num << 6) + (num >> 2));
        num = -1640531527 + (workSymbols.GetHashCode(comp) + (num << 6) + (num >> 2));
        // The option goes through the generic hash helper, which also handles None.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.hmiPlan) + (num << 6) + (num >> 2));
        num = -1640531527 + (channelBindings.GetHashCode(comp) + (num << 6) + (num >> 2));
        // The last step mixes in controlProject and returns directly, so Ir has the most recent
        // influence on the result.
        return -1640531527 + (controlProject.GetHashCode(comp) + (num << 6) + (num >> 2));
    }

    /// <summary>
    /// The default hash uses F#'s generic equality comparer, which keeps it consistent with the
    /// comparer-based Equals when that same comparer is passed.
    /// </summary>
    public override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks fields in declaration order with short-circuit AND, so it stops at the first
    /// mismatch. Every nested check uses the supplied comparer.
    /// </summary>
    public bool Equals(global::Melronor.Export.HmiScada.OpcUaNodeSetInput obj, IEqualityComparer comp)
    {
        return this != null ? obj != null && controlProject.Equals(obj.controlProject, comp) && channelBindings.Equals(obj.channelBindings, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.hmiPlan, obj.hmiPlan) && workSymbols.Equals(obj.workSymbols, comp) && kpiSpecs.Equals(obj.kpiSpecs, comp) && hierarchyNames.Equals(obj.hierarchyNames, comp) : obj == null;
    }

    /// <summary>
    /// The as-cast turns null or a value of another type into null, and this method then returns
    /// false instead of throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        global::Melronor.Export.HmiScada.OpcUaNodeSetInput @this = this;
        global::Melronor.Export.HmiScada.OpcUaNodeSetInput obj2 = obj as global::Melronor.Export.HmiScada.OpcUaNodeSetInput;
        return (object)obj2 != null && @this.Equals(obj2, comp);
    }

    /// <summary>
    /// Uses F#'s ER equality for the lists and the option, under which a floating NaN equals
    /// itself. Records holding NaN therefore compare equal here and can still act as dictionary
    /// keys.
    /// </summary>
    public bool Equals(global::Melronor.Export.HmiScada.OpcUaNodeSetInput obj)
    {
        return this != null ? obj != null && controlProject.Equals(obj.controlProject) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(channelBindings, obj.channelBindings) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(hmiPlan, obj.hmiPlan) && workSymbols.Equals(obj.workSymbols) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(kpiSpecs, obj.kpiSpecs) && hierarchyNames.Equals(obj.hierarchyNames) : obj == null;
    }

    /// <summary>
    /// Same as-cast guard as the comparer overload: null or a foreign type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        global::Melronor.Export.HmiScada.OpcUaNodeSetInput obj2 = obj as global::Melronor.Export.HmiScada.OpcUaNodeSetInput;
        return (object)obj2 != null && Equals(obj2);
    }
}

/// <summary>
/// Holds the summary of a generated node set. Comparison, comparer hashing and comparer equality
/// are delegated to OpcUaWellKnownNodes; only the typed Equals compares fields inline.
/// </summary>
[Serializable]
[CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class OpcUaNodeSetSummary : IEquatable<global::Melronor.Export.HmiScada.OpcUaNodeSetSummary>, IComparable, IComparable<global::Melronor.Export.HmiScada.OpcUaNodeSetSummary>, IStructuralEquatable, IStructuralComparable
{
    /// <summary>
    /// Parameter order matches field indices 0 to 7. No range checks are made, so counts can be any
    /// int, including negatives.
    /// </summary>
    [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.HmiScada.OpcUaNodeSetSummary))]
    public OpcUaNodeSetSummary(string namespaceUri, int objectCount, int variableCount, int writableVariableCount, int kpiVariableCount, int mirrorVariableCount, string offlineValidation, global::Microsoft.FSharp.Collections.FSharpList<string> structuralRules)
    {
        this.namespaceUri = namespaceUri;
        this.objectCount = objectCount;
        this.variableCount = variableCount;
        this.writableVariableCount = writableVariableCount;
        this.kpiVariableCount = kpiVariableCount;
        this.mirrorVariableCount = mirrorVariableCount;
        this.offlineValidation = offlineValidation;
        this.structuralRules = structuralRules;
    }

    /// <summary>
    /// Stored as given and compared with string.Equals, which is ordinal and treats two nulls as
    /// equal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string namespaceUri;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string NamespaceUri
    {
        [DebuggerNonUserCode]
        get
        {
            return this.namespaceUri;
        }
    }

    /// <summary>
    /// ObjectCount and the four variable counts that follow are plain ints, and the typed Equals
    /// compares each of them with ==.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int objectCount;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public int ObjectCount
    {
        [DebuggerNonUserCode]
        get
        {
            return this.objectCount;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int variableCount;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public int VariableCount
    {
        [DebuggerNonUserCode]
        get
        {
            return this.variableCount;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int writableVariableCount;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public int WritableVariableCount
    {
        [DebuggerNonUserCode]
        get
        {
            return this.writableVariableCount;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int kpiVariableCount;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public int KpiVariableCount
    {
        [DebuggerNonUserCode]
        get
        {
            return this.kpiVariableCount;
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int mirrorVariableCount;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public int MirrorVariableCount
    {
        [DebuggerNonUserCode]
        get
        {
            return this.mirrorVariableCount;
        }
    }

    /// <summary>
    /// Free text compared ordinally. Two summaries that differ only in this text are not equal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string offlineValidation;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public string OfflineValidation
    {
        [DebuggerNonUserCode]
        get
        {
            return this.offlineValidation;
        }
    }

    /// <summary>
    /// The order of the rules matters: lists with the same rules in a different order are not
    /// equal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly global::Microsoft.FSharp.Collections.FSharpList<string> structuralRules;
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public global::Microsoft.FSharp.Collections.FSharpList<string> StructuralRules
    {
        [DebuggerNonUserCode]
        get
        {
            return this.structuralRules;
        }
    }

    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Export.HmiScada.OpcUaNodeSetSummary, string>>(new PrintfFormat<FSharpFunc<global::Melronor.Export.HmiScada.OpcUaNodeSetSummary, string>, Unit, string, string, global::Melronor.Export.HmiScada.OpcUaNodeSetSummary>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null receiver and a null argument are handled here; two non-null records go to
    /// CompareNodeSetSummaries with a trailing null argument.
    /// </summary>
    public int CompareTo(global::Melronor.Export.HmiScada.OpcUaNodeSetSummary obj)
    {
        return this == null ? obj == null ? 0 : -1 : obj == null ? 1 : global::AlarmExport.OpcUaWellKnownNodes.CompareNodeSetSummaries(this, obj, null);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((global::Melronor.Export.HmiScada.OpcUaNodeSetSummary)obj);
    }

    /// <summary>
    /// The cast happens before the null test, which is fine because casting null succeeds. A
    /// foreign type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        if(this == null) return obj == null ? 0 : -1;
        global::Melronor.Export.HmiScada.OpcUaNodeSetSummary y = (global::Melronor.Export.HmiScada.OpcUaNodeSetSummary)obj;
        // Forwards the caller's comparer so nested comparisons follow it rather than the generic
        // comparer.
        return obj == null ? 1 : global::AlarmExport.OpcUaWellKnownNodes.CompareNodeSetSummariesWithComparer(comp, this, y, null);
    }

    /// <summary>
    /// Returns 0 for a null receiver; otherwise the hash comes from HashNodeSetSummary using the
    /// given comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        return this == null ? 0 : global::AlarmExport.OpcUaWellKnownNodes.HashNodeSetSummary(comp, this, null);
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// A non-null receiver passes the argument, which may be null, straight to
    /// NodeSetSummariesEqual together with the comparer.
    /// </summary>
    public bool Equals(global::Melronor.Export.HmiScada.OpcUaNodeSetSummary obj, IEqualityComparer comp)
    {
        return this != null ? global::AlarmExport.OpcUaWellKnownNodes.NodeSetSummariesEqual(this, obj, comp, null) : obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        global::Melronor.Export.HmiScada.OpcUaNodeSetSummary @this = this;
        global::Melronor.Export.HmiScada.OpcUaNodeSetSummary obj2 = obj as global::Melronor.Export.HmiScada.OpcUaNodeSetSummary;
        return (object)obj2 != null && @this.Equals(obj2, comp);
    }

    /// <summary>
    /// Compares all eight fields inline in declaration order and stops at the first mismatch. The
    /// rules list uses ER equality.
    /// </summary>
    public bool Equals(global::Melronor.Export.HmiScada.OpcUaNodeSetSummary obj)
    {
        return this != null ? obj != null && string.Equals(namespaceUri, obj.namespaceUri) && objectCount == obj.objectCount && variableCount == obj.variableCount && writableVariableCount == obj.writableVariableCount && kpiVariableCount == obj.kpiVariableCount && mirrorVariableCount == obj.mirrorVariableCount && string.Equals(offlineValidation, obj.offlineValidation) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(structuralRules, obj.structuralRules) : obj == null;
    }

    /// <summary>
    /// The as-cast yields false for null or other types before the typed Equals runs.
    /// </summary>
    public override bool Equals(object obj)
    {
        global::Melronor.Export.HmiScada.OpcUaNodeSetSummary obj2 = obj as global::Melronor.Export.HmiScada.OpcUaNodeSetSummary;
        return (object)obj2 != null && Equals(obj2);
    }
}
