using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Immutable plan record holding the schema identity, the names of the HMI-facing symbols, and two
/// F# lists of jog and writable-parameter bindings. Equality, ordering and hashing are structural.
/// Strings are always compared ordinally. The two lists go through F# generic comparison, equality
/// and hashing.
/// </summary>
[Serializable]
public sealed class HmiInterfacePlan : IEquatable<HmiInterfacePlan>, IStructuralEquatable, IComparable<HmiInterfacePlan>, IComparable, IStructuralComparable
{
    /// <summary>
    /// First key of the ordering; two plans with different schemas are ordered by this string
    /// alone.
    /// </summary>
    public string Schema { get; }
    public string SchemaSha256 { get; }
    public string HeartbeatInSymbol { get; }
    public string CommOkSymbol { get; }
    public string CommSilenceMsSymbol { get; }
    public string EstopSymbol { get; }
    public string ModeAutoPbSymbol { get; }
    public string ModeManualPbSymbol { get; }
    public string StartPbSymbol { get; }
    public string StopPbSymbol { get; }
    public string HoldPbSymbol { get; }
    public string StepPbSymbol { get; }
    public string SingleCyclePbSymbol { get; }
    public string HomingPbSymbol { get; }
    public string AlarmResetPbSymbol { get; }
    public string BuzzerStopPbSymbol { get; }
    public string ModeAutoStSymbol { get; }
    public string ModeManualStSymbol { get; }
    public string RunActiveStSymbol { get; }
    public string HoldStSymbol { get; }
    public string OriginOkStSymbol { get; }
    public string LampRedSymbol { get; }
    public string LampAmberSymbol { get; }
    public string LampGreenSymbol { get; }
    public string BuzzerOutSymbol { get; }
    public string FirstFaultCodeSymbol { get; }
    public string SilentStopActiveSymbol { get; }
    public string SilentStopWorkCodeSymbol { get; }
    public string CycleCountSymbol { get; }
    /// <summary>
    /// Compared, equated and hashed after all the strings, via F# generic structural operations on
    /// the list elements.
    /// </summary>
    public FSharpList<HmiJogTagBinding> JogBindings { get; }
    /// <summary>
    /// Last key of the ordering, looked at only when every string and JogBindings are equal.
    /// </summary>
    public FSharpList<HmiWritableParamBinding> WritableParams { get; }

    /// <summary>
    /// Keeps all public and non-public fields and properties of this type from being trimmed, so
    /// reflection-based code such as the %+A formatting in ToString can still see them.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(HmiInterfacePlan))]
    public HmiInterfacePlan(string schema, string schemaSha256, string heartbeatInSymbol, string commOkSymbol, string commSilenceMsSymbol, string estopSymbol, string modeAutoPbSymbol, string modeManualPbSymbol, string startPbSymbol, string stopPbSymbol, string holdPbSymbol, string stepPbSymbol, string singleCyclePbSymbol, string homingPbSymbol, string alarmResetPbSymbol, string buzzerStopPbSymbol, string modeAutoStSymbol, string modeManualStSymbol, string runActiveStSymbol, string holdStSymbol, string originOkStSymbol, string lampRedSymbol, string lampAmberSymbol, string lampGreenSymbol, string buzzerOutSymbol, string firstFaultCodeSymbol, string silentStopActiveSymbol, string silentStopWorkCodeSymbol, string cycleCountSymbol, FSharpList<HmiJogTagBinding> jogBindings, FSharpList<HmiWritableParamBinding> writableParams)
    {
        // No argument is checked, so null strings or lists are stored as given; the string
        // comparisons and the hash below treat a null string as a value, with a null hash of 0.
        Schema = schema;
        SchemaSha256 = schemaSha256;
        HeartbeatInSymbol = heartbeatInSymbol;
        CommOkSymbol = commOkSymbol;
        CommSilenceMsSymbol = commSilenceMsSymbol;
        EstopSymbol = estopSymbol;
        ModeAutoPbSymbol = modeAutoPbSymbol;
        ModeManualPbSymbol = modeManualPbSymbol;
        StartPbSymbol = startPbSymbol;
        StopPbSymbol = stopPbSymbol;
        HoldPbSymbol = holdPbSymbol;
        StepPbSymbol = stepPbSymbol;
        SingleCyclePbSymbol = singleCyclePbSymbol;
        HomingPbSymbol = homingPbSymbol;
        AlarmResetPbSymbol = alarmResetPbSymbol;
        BuzzerStopPbSymbol = buzzerStopPbSymbol;
        ModeAutoStSymbol = modeAutoStSymbol;
        ModeManualStSymbol = modeManualStSymbol;
        RunActiveStSymbol = runActiveStSymbol;
        HoldStSymbol = holdStSymbol;
        OriginOkStSymbol = originOkStSymbol;
        LampRedSymbol = lampRedSymbol;
        LampAmberSymbol = lampAmberSymbol;
        LampGreenSymbol = lampGreenSymbol;
        BuzzerOutSymbol = buzzerOutSymbol;
        FirstFaultCodeSymbol = firstFaultCodeSymbol;
        SilentStopActiveSymbol = silentStopActiveSymbol;
        SilentStopWorkCodeSymbol = silentStopWorkCodeSymbol;
        CycleCountSymbol = cycleCountSymbol;
        // The list instances are stored as passed; F# lists are themselves immutable, so the plan
        // cannot be changed through these properties.
        JogBindings = jogBindings;
        WritableParams = writableParams;
    }

    /// <summary>
    /// Uses F# structured printing (%+A), which writes out each property by name, including the
    /// contents of both lists.
    /// </summary>
    public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiInterfacePlan, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiInterfacePlan, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.HmiInterfacePlan>("%+A")).Invoke(this);

    /// <summary>
    /// Lexicographic ordering over the fields in SymbolValues order, then JogBindings, then
    /// WritableParams. The first non-zero ordinal result is returned as is, so callers must test
    /// only its sign: comparing Schema "A" with "C" returns a negative number that need not be -1.
    /// </summary>
    public int CompareTo(HmiInterfacePlan obj)
    {
        // A null argument sorts before any instance, because the outer else branch returns 1 for
        // it.
        if (this is null)
        {
            if (obj is null)
            {
                return 0;
            }
            
            return -1;
        }
        else
        {
            if (obj is null)
            {
                return 1;
            }
            
            // F#'s default generic comparer; it is handed to CompareFieldsFrom and only affects
            // the two list comparisons, since the strings are compared ordinally.
            var comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            var c = string.CompareOrdinal(Schema, obj.Schema);
            if (c < 0)
            {
                return c;
            }
            else
            {
                if (c > 0)
                {
                    return c;
                }
                
                comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                var c_1 = string.CompareOrdinal(SchemaSha256, obj.SchemaSha256);
                if (c_1 < 0)
                {
                    return c_1;
                }
                else
                {
                    if (c_1 > 0)
                    {
                        return c_1;
                    }
                    
                    comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    var c_2 = string.CompareOrdinal(HeartbeatInSymbol, obj.HeartbeatInSymbol);
                    if (c_2 < 0)
                    {
                        return c_2;
                    }
                    else
                    {
                        if (c_2 > 0)
                        {
                            return c_2;
                        }
                        
                        comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        var c_3 = string.CompareOrdinal(CommOkSymbol, obj.CommOkSymbol);
                        if (c_3 < 0)
                        {
                            return c_3;
                        }
                        else
                        {
                            if (c_3 > 0)
                            {
                                return c_3;
                            }
                            
                            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            var c_4 = string.CompareOrdinal(CommSilenceMsSymbol, obj.CommSilenceMsSymbol);
                            if (c_4 < 0)
                            {
                                return c_4;
                            }
                            else
                            {
                                if (c_4 > 0)
                                {
                                    return c_4;
                                }
                                
                                // Index 5 of SymbolValues is EstopSymbol, the first field not yet
                                // compared above; if the array order changes, this start index
                                // must change with it.
                                return CompareFieldsFrom(obj, 5, comp);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null argument casts to null and yields 1, while an object of any other type makes the cast
    /// throw InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((HmiInterfacePlan)obj);

    /// <summary>
    /// Same ordering as CompareTo(HmiInterfacePlan), but the caller's comparer is used for the two
    /// lists; strings stay ordinal whatever comparer is passed.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        // The cast runs before the null checks, so a non-null object of another type throws here
        // rather than returning a result.
        var tupledArg = (HmiInterfacePlan)obj;
        if (this is null)
        {
            if ((HmiInterfacePlan)obj is null)
            {
                return 0;
            }
            
            return -1;
        }
        else
        {
            if ((HmiInterfacePlan)obj is null)
            {
                return 1;
            }
            
            var c = string.CompareOrdinal(Schema, tupledArg.Schema);
            if (c < 0)
            {
                return c;
            }
            else
            {
                if (c > 0)
                {
                    return c;
                }
                
                var c_1 = string.CompareOrdinal(SchemaSha256, tupledArg.SchemaSha256);
                if (c_1 < 0)
                {
                    return c_1;
                }
                else
                {
                    if (c_1 > 0)
                    {
                        return c_1;
                    }
                    
                    var c_2 = string.CompareOrdinal(HeartbeatInSymbol, tupledArg.HeartbeatInSymbol);
                    if (c_2 < 0)
                    {
                        return c_2;
                    }
                    else
                    {
                        if (c_2 > 0)
                        {
                            return c_2;
                        }
                        
                        var c_3 = string.CompareOrdinal(CommOkSymbol, tupledArg.CommOkSymbol);
                        if (c_3 < 0)
                        {
                            return c_3;
                        }
                        else
                        {
                            if (c_3 > 0)
                            {
                                return c_3;
                            }
                            
                            var c_4 = string.CompareOrdinal(CommSilenceMsSymbol, tupledArg.CommSilenceMsSymbol);
                            if (c_4 < 0)
                            {
                                return c_4;
                            }
                            else
                            {
                                if (c_4 > 0)
                                {
                                    return c_4;
                                }
                                
                                // Resumes at index 5, EstopSymbol, after the five inline string
                                // keys above.
                                return CompareFieldsFrom(tupledArg, 5, comp);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The comparer only reaches the two lists; the string fields hash with their own GetHashCode,
    /// which matches the ordinal string equality used in Equals.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => this is not null ? CombineFieldHashes(comp) : 0;

    /// <summary>
    /// Uses F#'s default generic equality comparer, the same default the IStructuralEquatable path
    /// would take, so equal plans hash alike either way.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Checks the first five strings inline, then hands the rest to EqualsFieldsFrom starting at
    /// index 5. Strings are compared ordinally, and the caller's comparer is used only for the
    /// lists.
    /// </summary>
    public bool Equals(HmiInterfacePlan obj, IEqualityComparer comp)
    {
        if (this is null)
        {
            return obj is null;
        }
        else
        {
            if (obj is null)
            {
                return false;
            }
            
            if (string.Equals(Schema, obj.Schema))
            {
                if (string.Equals(SchemaSha256, obj.SchemaSha256))
                {
                    if (string.Equals(HeartbeatInSymbol, obj.HeartbeatInSymbol))
                    {
                        if (string.Equals(CommOkSymbol, obj.CommOkSymbol))
                        {
                            if (string.Equals(CommSilenceMsSymbol, obj.CommSilenceMsSymbol))
                            {
                                // Index 5 is EstopSymbol, continuing directly after
                                // CommSilenceMsSymbol in SymbolValues.
                                return EqualsFieldsFrom(obj, 5, comp);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Returns false for null or for an object of another type instead of throwing, unlike
    /// CompareTo(object).
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        var tupledArg = obj as HmiInterfacePlan;
        return tupledArg is not null && Equals(tupledArg, comp);
    }

    /// <summary>
    /// Checks only three strings inline before resuming the shared loop at index 3, CommOkSymbol.
    /// All 29 strings are still covered. The lists use GenericEqualityERComparer rather than a
    /// caller-supplied comparer.
    /// </summary>
    public bool Equals(HmiInterfacePlan obj)
    {
        if (this is null)
        {
            return obj is null;
        }
        else
        {
            if (obj is null)
            {
                return false;
            }
            
            if (string.Equals(Schema, obj.Schema))
            {
                if (string.Equals(SchemaSha256, obj.SchemaSha256))
                {
                    if (string.Equals(HeartbeatInSymbol, obj.HeartbeatInSymbol))
                    {
                        // Index 3 must follow HeartbeatInSymbol (index 2), so that no string is
                        // skipped or compared twice.
                        return EqualsFieldsFrom(obj, 3, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityERComparer);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Returns false for null or any other type, so this override never throws on a mismatched
    /// argument.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        var tupledArg = obj as HmiInterfacePlan;
        return tupledArg is not null && Equals(tupledArg);
    }

    /// <summary>
    /// Fixed order of the 29 string fields, from index 0 (Schema) to index 28 (CycleCountSymbol).
    /// The start indexes 3 and 5 used above and the reverse hashing loop all depend on it. A new
    /// string property must be added here or it is ignored by equality, ordering and hashing. Each
    /// call allocates a fresh array.
    /// </summary>
    private string[] SymbolValues() => new[]
    {
        Schema,
        SchemaSha256,
        HeartbeatInSymbol,
        CommOkSymbol,
        CommSilenceMsSymbol,
        EstopSymbol,
        ModeAutoPbSymbol,
        ModeManualPbSymbol,
        StartPbSymbol,
        StopPbSymbol,
        HoldPbSymbol,
        StepPbSymbol,
        SingleCyclePbSymbol,
        HomingPbSymbol,
        AlarmResetPbSymbol,
        BuzzerStopPbSymbol,
        ModeAutoStSymbol,
        ModeManualStSymbol,
        RunActiveStSymbol,
        HoldStSymbol,
        OriginOkStSymbol,
        LampRedSymbol,
        LampAmberSymbol,
        LampGreenSymbol,
        BuzzerOutSymbol,
        FirstFaultCodeSymbol,
        SilentStopActiveSymbol,
        SilentStopWorkCodeSymbol,
        CycleCountSymbol,
    };

    /// <summary>
    /// Compares string fields from index first onward, then JogBindings, then WritableParams, and
    /// returns the first non-zero result. If first equals 29, only the lists are compared.
    /// </summary>
    private int CompareFieldsFrom(HmiInterfacePlan obj, int first, IComparer comp)
    {
        var mine = SymbolValues();
        var theirs = obj.SymbolValues();
        for (var i = first; i < mine.Length; i++)
        {
            // CompareOrdinal treats null as less than any non-null string and equal to another
            // null, so null symbols still order consistently.
            var c = string.CompareOrdinal(mine[i], theirs[i]);
            if (c != 0)
            {
                return c;
            }
        }

        // The comparer decides how the list elements compare; its result is returned as is, like
        // the string results.
        var cJog = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, JogBindings, obj.JogBindings);
        if (cJog != 0)
        {
            return cJog;
        }

        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, WritableParams, obj.WritableParams);
    }

    /// <summary>
    /// Short-circuits on the first unequal string, so the lists are only compared once every string
    /// from index first onward matches.
    /// </summary>
    private bool EqualsFieldsFrom(HmiInterfacePlan obj, int first, IEqualityComparer comp)
    {
        var mine = SymbolValues();
        var theirs = obj.SymbolValues();
        for (var i = first; i < mine.Length; i++)
        {
            // The string.Equals overload used here is ordinal and case-sensitive, and it treats
            // two nulls as equal.
            if (!string.Equals(mine[i], theirs[i]))
            {
                return false;
            }
        }

        // JogBindings is checked before WritableParams, and the && skips the second list once the
        // first differs.
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, JogBindings, obj.JogBindings)
            && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, WritableParams, obj.WritableParams);
    }

    /// <summary>
    /// Folds every field into one hash, starting with WritableParams, then JogBindings, then the
    /// strings from CycleCountSymbol back to Schema. Each step computes num = -1640531527 + (h +
    /// (num &lt;&lt; 6) + (num &gt;&gt; 2)). For example, starting from num = 0 with a list hash h
    /// = 5, the first step gives -1640531522.
    /// </summary>
    private int CombineFieldHashes(IEqualityComparer comp)
    {
        var num = 0;
        // The hash values are not taken in compare order; changing which field goes in first
        // changes every resulting hash value, though equal plans still hash alike.
        num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, WritableParams) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, JogBindings) + ((num << 6) + (num >> 2)));
        var values = SymbolValues();
        // Walks the array backwards so that Schema, index 0, is the last value mixed in.
        for (var i = values.Length - 1; i >= 0; i--)
        {
            // A null string contributes 0, which keeps hashing consistent with Equals treating two
            // null symbols as equal.
            num = -1640531527 + ((values[i]?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        }

        // The result can be any int, negative included, because the shifts and additions overflow
        // freely.
        return num;
    }
}
