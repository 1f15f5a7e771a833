/*
 * Two immutable record types are defined here: SopStep holds one step's timing values, condition
 * texts, lists of linked ids and I/O names, and SopFlowSheet groups an ordered list of SopStep
 * under a system name, a flow name and a system kind. Both types are filled once through their
 * constructors and read through get-only properties, so a change means building a new instance.
 * Equality, hashing and ordering are structural. SopStep checks its leading fields inline and
 * hands the rest to StructuralOperations helpers. SopFlowSheet compares its three strings
 * ordinally and then walks its step list, which compares each SopStep in turn.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

/// <summary>
/// Record of 25 values for one step. The CompilationMapping Field indices 0 to 24 on the properties
/// follow the constructor's parameter order, and %+A printing lists the fields in that order.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class SopStep : global::System.IEquatable<SopStep>, global::System.Collections.IStructuralEquatable, global::System.IComparable<SopStep>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    /// <summary>
    /// Backing fields are internal, so code in this assembly can read them directly.
    /// DebuggerBrowsable Never hides them, so the debugger shows the matching properties instead.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int stepIndex;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string workIdentifier;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string workFilePath;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string categoryName;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string systemKindName;

    /// <summary>
    /// This and the other two millisecond values are plain ints with no range check, so zero and
    /// negative numbers are stored as given.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int durationMillis;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string actionPolicyText;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int sensingMillis;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int watchdogMillis;

    /// <summary>
    /// The three condition expressions are kept as raw text. Nothing in this type parses or
    /// validates them, and null is accepted.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string whenCondition;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string whileCondition;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string skipWhenCondition;

    /// <summary>
    /// Linked ids are held in immutable F# lists, so a list shared with the caller or with another
    /// record cannot be changed through this one.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<string> predecessorIds;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<string> resetSourceIds;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<string> interlockIds;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<string> mutexPeerIds;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<string> zoneMutexIds;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<string> callTargets;

    /// <summary>
    /// The I/O and symbol names are free text stored exactly as passed. Nothing here ties them to
    /// the id lists or to each other.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string actuatorOutputName;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string actuatorBasisName;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string sensorInputName;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string sensorBasisName;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string coreSensorSymbolName;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string coreActuatorSymbolName;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal bool isOriginFlag;

    /// <summary>
    /// DynamicDependency keeps every public and non-public field and property of the type when the
    /// build is trimmed, so reflection-based use such as %+A formatting still finds them.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SopStep))]
    public SopStep(int step, string workId, string workPath, string category, string systemKind, int durationMs, string actionPolicy, int sensingMs, int watchdogMs, string whenExpr, string whileExpr, string skipWhenExpr, FSharpList<string> predecessors, FSharpList<string> resetSources, FSharpList<string> interlocks, FSharpList<string> mutexPeers, FSharpList<string> zoneMutexes, FSharpList<string> calls, string actuatorOutput, string actuatorBasis, string sensorInput, string sensorBasis, string coreSensorSymbol, string coreActuatorSymbol, bool isOrigin)
    {
        // Each argument is assigned straight to its field, so the record holds the caller's
        // references. No value is checked, so nulls, empty lists and negative times are all kept
        // as given.
        stepIndex = step;
        workIdentifier = workId;
        workFilePath = workPath;
        categoryName = category;
        systemKindName = systemKind;
        durationMillis = durationMs;
        actionPolicyText = actionPolicy;
        sensingMillis = sensingMs;
        watchdogMillis = watchdogMs;
        whenCondition = whenExpr;
        whileCondition = whileExpr;
        skipWhenCondition = skipWhenExpr;
        predecessorIds = predecessors;
        resetSourceIds = resetSources;
        interlockIds = interlocks;
        mutexPeerIds = mutexPeers;
        zoneMutexIds = zoneMutexes;
        callTargets = calls;
        actuatorOutputName = actuatorOutput;
        actuatorBasisName = actuatorBasis;
        sensorInputName = sensorInput;
        sensorBasisName = sensorBasis;
        coreSensorSymbolName = coreSensorSymbol;
        coreActuatorSymbolName = coreActuatorSymbol;
        isOriginFlag = isOrigin;
    }

    /// <summary>
    /// Field index 0. Every property below carries the index of its constructor parameter and only
    /// returns its backing field.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public int Step
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return stepIndex;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string WorkId
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return workIdentifier;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string WorkPath
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return workFilePath;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string Category
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return categoryName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string SystemKind
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return systemKindName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public int DurationMs
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return durationMillis;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public string ActionPolicy
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return actionPolicyText;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public int SensingMs
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return sensingMillis;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public int WatchdogMs
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return watchdogMillis;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public string WhenExpr
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return whenCondition;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public string WhileExpr
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return whileCondition;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
    public string SkipWhenExpr
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return skipWhenCondition;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
    public FSharpList<string> Predecessors
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return predecessorIds;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
    public FSharpList<string> ResetSources
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return resetSourceIds;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
    public FSharpList<string> Interlocks
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return interlockIds;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
    public FSharpList<string> MutexPeers
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return mutexPeerIds;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
    public FSharpList<string> ZoneMutexes
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return zoneMutexIds;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
    public FSharpList<string> Calls
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return callTargets;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
    public string ActuatorOutput
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return actuatorOutputName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
    public string ActuatorBasis
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return actuatorBasisName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
    public string SensorInput
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return sensorInputName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
    public string SensorBasis
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return sensorBasisName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
    public string CoreSensorSymbol
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return coreSensorSymbolName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 23)]
    public string CoreActuatorSymbol
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return coreActuatorSymbolName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 24)]
    public bool IsOrigin
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return isOriginFlag;
        }
    }

    /// <summary>
    /// %+A prints the record with field names and recurses into every id list, so the length of the
    /// output grows with the number of ids.
    /// </summary>
    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SopStep, string>, global::Microsoft.FSharp.Core.Unit, string, string, SopStep>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null argument sorts before any instance, because a non-null this compared with null
    /// returns 1. Any other case is ordered entirely by StructuralOperations.CompareSopStep.
    /// </summary>
    public int CompareTo(SopStep obj)
    {
        if ((object)this == null)
        {
            if ((object)obj == null)
            {
                return 0;
            }
            return -1;
        }
        if ((object)obj == null)
        {
            return 1;
        }
        return App.Lookup.StructuralOperations.CompareSopStep(this, obj, null);
    }

    /// <summary>
    /// The cast throws InvalidCastException for an argument of another type. A null argument casts
    /// to null and yields 1 through the typed overload.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((SopStep)obj);
    }

    /// <summary>
    /// This structural overload orders by stepIndex first, then by WorkId, WorkPath and Category
    /// compared ordinally, and only after those by the remaining fields through
    /// CompareSopStepRemainder with the supplied comparer.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        SopStep sopStep = (SopStep)obj;
        if ((object)this == null)
        {
            if ((object)(SopStep)obj == null)
            {
                return 0;
            }
            return -1;
        }
        if ((object)(SopStep)obj == null)
        {
            return 1;
        }
        int ownStepIndex = stepIndex;
        int otherStepIndex = sopStep.stepIndex;
        // The sign expression gives -1, 0 or 1 without subtracting, so it cannot overflow. For 3
        // against 7 it gives 0 - 1 = -1, and int.MinValue against int.MaxValue still gives -1,
        // where subtraction would wrap to a positive number.
        int num = ((ownStepIndex > otherStepIndex) ? 1 : 0) - ((ownStepIndex < otherStepIndex) ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        // CompareOrdinal compares UTF-16 code units, so "B" sorts before "a" and culture settings
        // have no effect. A null string sorts before any non-null string, and two nulls compare as
        // equal.
        num = string.CompareOrdinal(workIdentifier, sopStep.workIdentifier);
        if (num != 0)
        {
            return num;
        }
        num = string.CompareOrdinal(workFilePath, sopStep.workFilePath);
        if (num != 0)
        {
            return num;
        }
        num = string.CompareOrdinal(categoryName, sopStep.categoryName);
        // Unlike the earlier checks, only a negative category result returns at this point. A zero
        // or positive result is passed as the fourth argument to CompareSopStepRemainder, which
        // returns the final value.
        if (num < 0)
        {
            return num;
        }
        return App.Lookup.StructuralOperations.CompareSopStepRemainder(comp, this, sopStep, num, null);
    }

    /// <summary>
    /// A null this hashes to 0. Otherwise all field hashing is left to
    /// StructuralOperations.HashSopStep with the given comparer, and the parameterless override
    /// calls this overload with LanguagePrimitives.GenericEqualityComparer.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if ((object)this == null)
        {
            return 0;
        }
        return App.Lookup.StructuralOperations.HashSopStep(comp, this, null);
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Null pairs are settled here: two nulls are equal, and one null against an instance is not.
    /// Any field comparison is done entirely by EqualsSopStepWith with the caller's comparer.
    /// </summary>
    public bool Equals(SopStep obj, global::System.Collections.IEqualityComparer comp)
    {
        if ((object)this == null)
        {
            return (object)obj == null;
        }
        if ((object)obj == null)
        {
            return false;
        }
        return App.Lookup.StructuralOperations.EqualsSopStepWith(this, obj, comp, null);
    }

    /// <summary>
    /// Returns false for null or any other type because the pattern match fails, whereas
    /// CompareTo(object) throws in the same case.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        SopStep sopStep = this;
        if (!(obj is SopStep other))
        {
            return false;
        }
        return sopStep.Equals(other, comp);
    }

    /// <summary>
    /// In the IEquatable path the six leading fields are checked inline, so a step that differs in
    /// any of them returns false without calling the helper. string.Equals is ordinal and treats
    /// two nulls as equal.
    /// </summary>
    public bool Equals(SopStep obj)
    {
        if ((object)this == null)
        {
            return (object)obj == null;
        }
        if ((object)obj == null)
        {
            return false;
        }
        if (stepIndex != obj.stepIndex)
        {
            return false;
        }
        if (!string.Equals(workIdentifier, obj.workIdentifier))
        {
            return false;
        }
        if (!string.Equals(workFilePath, obj.workFilePath))
        {
            return false;
        }
        if (!string.Equals(categoryName, obj.categoryName))
        {
            return false;
        }
        if (!string.Equals(systemKindName, obj.systemKindName))
        {
            return false;
        }
        if (durationMillis != obj.durationMillis)
        {
            return false;
        }
        // Reached only when stepIndex, the three strings, systemKindName and durationMillis all
        // match. The helper receives both records and decides the rest.
        return App.Lookup.StructuralOperations.EqualsSopStepRemainder(this, obj, null);
    }

    /// <summary>
    /// The override funnels into the typed Equals, so both share its field order and its null
    /// rules.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        if (!(obj is SopStep other))
        {
            return false;
        }
        return Equals(other);
    }
}

/// <summary>
/// Groups the steps of one flow. The list keeps the order it was given, and that order takes part
/// in equality, hashing and comparison, so the same steps in a different order make a different
/// sheet.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class SopFlowSheet : global::System.IEquatable<SopFlowSheet>, global::System.Collections.IStructuralEquatable, global::System.IComparable<SopFlowSheet>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string systemNameText;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string flowNameText;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string systemKindText;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<SopStep> stepList;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SopFlowSheet))]
    public SopFlowSheet(string systemName, string flowName, string systemKind, FSharpList<SopStep> steps)
    {
        // Values are stored by reference without checks. A null step list is accepted here, but
        // CompareTo, GetHashCode and Equals(SopFlowSheet, IEqualityComparer) call methods on
        // stepList and then throw NullReferenceException.
        systemNameText = systemName;
        flowNameText = flowName;
        systemKindText = systemKind;
        stepList = steps;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string SystemName
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return systemNameText;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string FlowName
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return flowNameText;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string SystemKind
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return systemKindText;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public FSharpList<SopStep> Steps
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return stepList;
        }
    }

    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SopFlowSheet, string>, global::Microsoft.FSharp.Core.Unit, string, string, SopFlowSheet>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null argument sorts before any sheet, and a non-null this against null returns 1.
    /// </summary>
    public int CompareTo(SopFlowSheet obj)
    {
        if ((object)this == null)
        {
            if ((object)obj == null)
            {
                return 0;
            }
            return -1;
        }
        if ((object)obj == null)
        {
            return 1;
        }
        global::System.Collections.IComparer genericComparer;
        int num;
        // Ordering is lexicographic in declaration order: SystemName, FlowName and SystemKind are
        // compared ordinally, then the step list. For example, "Line1" against "Line2" differs at
        // the last character, and since '1' < '2' the result is negative and no later field is
        // compared.
        num = string.CompareOrdinal(systemNameText, obj.systemNameText);
        if (num != 0)
        {
            return num;
        }
        num = string.CompareOrdinal(flowNameText, obj.flowNameText);
        if (num != 0)
        {
            return num;
        }
        num = string.CompareOrdinal(systemKindText, obj.systemKindText);
        if (num != 0)
        {
            return num;
        }
        // This overload takes no comparer, so it supplies F#'s GenericComparer. The lists compare
        // element by element, each pair of SopStep deciding through its own comparison, and a list
        // that is a prefix of the other sorts first.
        genericComparer = LanguagePrimitives.GenericComparer;
        return stepList.CompareTo(obj.stepList, genericComparer);
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is not a SopFlowSheet. A null argument reaches
    /// the typed overload as null and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((SopFlowSheet)obj);
    }

    /// <summary>
    /// Uses the same field order as the typed overload, but the caller's comparer is passed down to
    /// the step list instead of GenericComparer.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        SopFlowSheet sopFlowSheet = (SopFlowSheet)obj;
        if ((object)this == null)
        {
            if ((object)(SopFlowSheet)obj == null)
            {
                return 0;
            }
            return -1;
        }
        if ((object)(SopFlowSheet)obj == null)
        {
            return 1;
        }
        int num = string.CompareOrdinal(systemNameText, sopFlowSheet.systemNameText);
        if (num != 0)
        {
            return num;
        }
        num = string.CompareOrdinal(flowNameText, sopFlowSheet.flowNameText);
        if (num != 0)
        {
            return num;
        }
        num = string.CompareOrdinal(systemKindText, sopFlowSheet.systemKindText);
        if (num != 0)
        {
            return num;
        }
        return stepList.CompareTo(sopFlowSheet.stepList, comp);
    }

    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if ((object)this == null)
        {
            return 0;
        }
        // Each step mixes one field into the running value as constant + (fieldHash + (num << 6) +
        // (num >> 2)), in reverse field order starting from stepList. Under C#'s default unchecked
        // context the int arithmetic wraps without error. With num = 0 and a list hash h, the
        // first step gives -1640531527 + h.
        int num = 0;
        num = -1640531527 + (stepList.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        // Only stepList uses comp. The strings use string.GetHashCode, which .NET randomizes per
        // process, so these hashes must not be stored or compared across runs. A null string
        // contributes 0.
        num = -1640531527 + (((systemKindText != null) ? systemKindText.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (((flowNameText != null) ? flowNameText.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        return -1640531527 + (((systemNameText != null) ? systemNameText.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
    }

    /// <summary>
    /// Dictionary and HashSet use this override. It delegates to the structural overload with
    /// LanguagePrimitives.GenericEqualityComparer.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// The names are checked before the list, so a mismatch on any of them returns false without
    /// walking the steps.
    /// </summary>
    public bool Equals(SopFlowSheet obj, global::System.Collections.IEqualityComparer comp)
    {
        if ((object)this == null)
        {
            return (object)obj == null;
        }
        if ((object)obj == null)
        {
            return false;
        }
        if (!string.Equals(systemNameText, obj.systemNameText))
        {
            return false;
        }
        if (!string.Equals(flowNameText, obj.flowNameText))
        {
            return false;
        }
        if (!string.Equals(systemKindText, obj.systemKindText))
        {
            return false;
        }
        // List equality compares lengths and each pair of elements with the supplied comparer, so
        // the order of steps matters.
        return stepList.Equals(obj.stepList, comp);
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        SopFlowSheet sopFlowSheet = this;
        if (!(obj is SopFlowSheet other))
        {
            return false;
        }
        return sopFlowSheet.Equals(other, comp);
    }

    /// <summary>
    /// Same name checks as the structural overload, but the null handling and all comparisons
    /// happen inside this method.
    /// </summary>
    public bool Equals(SopFlowSheet obj)
    {
        if ((object)this == null)
        {
            return (object)obj == null;
        }
        if ((object)obj == null)
        {
            return false;
        }
        if (!string.Equals(systemNameText, obj.systemNameText))
        {
            return false;
        }
        if (!string.Equals(flowNameText, obj.flowNameText))
        {
            return false;
        }
        if (!string.Equals(systemKindText, obj.systemKindText))
        {
            return false;
        }
        // This IEquatable path compares the lists with F#'s equivalence-relation equality, in
        // which NaN equals NaN, instead of using a caller-supplied comparer.
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(stepList, obj.stepList);
    }

    /// <summary>
    /// A null argument or one of another type gives false. Anything else goes through the typed
    /// overload and its list equality.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        if (!(obj is SopFlowSheet other))
        {
            return false;
        }
        return Equals(other);
    }
}
