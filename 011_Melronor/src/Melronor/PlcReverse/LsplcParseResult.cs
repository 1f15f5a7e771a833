/*
 * Bundles everything one project parse produces into a single immutable record that callers read
 * through properties. Unlike FujiRung and FujiLadderCell, it offers only equality and no ordering,
 * so results cannot be sorted directly. Hashing and most of the equality work are handed to
 * Patterns.ComparisonHelpers. The comparer overload of Equals first checks the vendor and panel
 * names itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse;

/// Everything recovered from one PLC project: vendor and panel name,
/// program units, global variables, ladder rungs, block instance types,
/// parse errors, the number of undetermined tags and per-unit annotations.
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class LsplcParseResult : IEquatable<LsplcParseResult>, IStructuralEquatable
{
    internal string VendorName;
    internal string PanelNameText;
    internal FSharpList<ProgramUnitDef> PouList;
    internal FSharpList<NormalizedTag> GlobalTagList;
    internal FSharpList<FujiRung> RungList;
    internal Dictionary<string, string> FbTypeMap;
    internal FSharpList<string> ErrorList;
    internal int UndeterminedCount;
    /// <summary>
    /// Outer keys are strings. Each inner F# map is keyed by an int, holds a pair of strings and
    /// keeps its entries sorted by that key.
    /// </summary>
    internal Dictionary<string, FSharpMap<int, Tuple<string, string>>> AnnotationMap;

    /// <summary>
    /// Both dictionaries are stored by reference, so later changes the caller makes to them show
    /// through FbInstanceTypes and PouAnnotations. The lists are immutable F# lists.
    /// </summary>
    public LsplcParseResult(
        string vendor,
        string panelName,
        FSharpList<ProgramUnitDef> pous,
        FSharpList<NormalizedTag> globalVars,
        FSharpList<FujiRung> rungs,
        Dictionary<string, string> fbInstanceTypes,
        FSharpList<string> parseErrors,
        int undeterminedTagCount,
        Dictionary<string, FSharpMap<int, Tuple<string, string>>> pouAnnotations)
    {
        VendorName = vendor;
        PanelNameText = panelName;
        PouList = pous;
        GlobalTagList = globalVars;
        RungList = rungs;
        FbTypeMap = fbInstanceTypes;
        ErrorList = parseErrors;
        UndeterminedCount = undeterminedTagCount;
        AnnotationMap = pouAnnotations;
    }

    public string Vendor => VendorName;

    public string PanelName => PanelNameText;

    public FSharpList<ProgramUnitDef> Pous => PouList;

    public FSharpList<NormalizedTag> GlobalVars => GlobalTagList;

    public FSharpList<FujiRung> Rungs => RungList;

    public Dictionary<string, string> FbInstanceTypes => FbTypeMap;

    public FSharpList<string> ParseErrors => ErrorList;

    public int UndeterminedTagCount => UndeterminedCount;

    public Dictionary<string, FSharpMap<int, Tuple<string, string>>> PouAnnotations => AnnotationMap;

    public override string ToString()
    {
        // %+A walks every field, including the full rung and tag lists and both dictionaries, so
        // the text can be large for a big project.
        var format = new PrintfFormat<FSharpFunc<LsplcParseResult, string>, Unit, string, string, LsplcParseResult>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LsplcParseResult, string>>(format).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        return Patterns.ComparisonHelpers.GetPlcParseResultHash(comp, this, null);
    }

    public sealed override int GetHashCode()
    {
        // Uses F#'s default generic equality comparer, so the plain hash equals GetHashCode(comp)
        // called with that comparer.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(LsplcParseResult obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }
        // Vendor and panel name are compared ordinally here first, so a result from a different
        // vendor or panel is rejected before the helper is called.
        return string.Equals(VendorName, obj.VendorName)
            && string.Equals(PanelNameText, obj.PanelNameText)
            && Patterns.ComparisonHelpers.PlcParseResultEqualsWithComparer(this, obj, comp, null);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is LsplcParseResult other && Equals(other, comp);
    }

    public bool Equals(LsplcParseResult obj)
    {
        // Unlike the comparer overload, this one neither checks for null nor compares the names
        // itself; both are left to the helper.
        return Patterns.ComparisonHelpers.PlcParseResultEquals(this, obj, null);
    }

    public sealed override bool Equals(object obj)
    {
        // An object that is not a result, including null, gives false without reaching the helper.
        return obj is LsplcParseResult other && Equals(other);
    }
}
