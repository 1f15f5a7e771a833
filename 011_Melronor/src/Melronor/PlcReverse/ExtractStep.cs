/*
 * Defines three record types with value semantics: StepSpec is a numbered step with symbol,
 * description, three second counts and optional notes; SiteConvention is a site's naming pattern,
 * device-family map and a tag count; FourLayerInput bundles a PLC parse result, a log ingest
 * result and a list of station specs. Constructors store their arguments as given and getters
 * return them, so equality, hashing and ordering are the only logic here. Each parameterless
 * Equals/GetHashCode overload forwards to its comparer-taking twin or repeats its field checks.
 * StepSpec and SiteConvention can be ordered; FourLayerInput supports equality only.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse;

/// <summary>
/// One step record. Two instances are equal only when all seven fields match. Ordering uses number,
/// then symbol, then description, and hands the rest to a shared helper.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)2)]
[global::System.Serializable]
public sealed class StepSpec : global::System.IEquatable<StepSpec>, global::System.Collections.IStructuralEquatable, global::System.IComparable<StepSpec>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal int number;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal string symbol;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal string description;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal int startSec;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal int durationSec;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal int cumulativeSec;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal FSharpOption<string> notes;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency((global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)0x660, typeof(global::Melronor.PlcReverse.StepSpec))]
    public StepSpec(int no, string symbol, string description, int startSec, int durationSec, int cumulativeSec, FSharpOption<string> notes)
    {
        number = no;
        this.symbol = symbol;
        this.description = description;
        this.startSec = startSec;
        this.durationSec = durationSec;
        this.cumulativeSec = cumulativeSec;
        this.notes = notes;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 0)]
    public int No
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return number;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 1)]
    public string Symbol
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return symbol;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 2)]
    public string Description
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return description;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 3)]
    public int StartSec
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return startSec;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 4)]
    public int DurationSec
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return durationSec;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 5)]
    public int CumulativeSec
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return cumulativeSec;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 6)]
    public FSharpOption<string> Notes
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return notes;
        }
    }

    public override string ToString()
    {
        // Builds a new F# "%+A" format on every call and prints the whole record structurally, so
        // the result is for display and logs, not a stable serialized form.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<StepSpec, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<StepSpec, string>, global::Microsoft.FSharp.Core.Unit, string, string, StepSpec>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by number, then symbol, then description. A null argument sorts below any instance,
    /// so CompareTo(null) returns 1.
    /// </summary>
    public int CompareTo(StepSpec obj)
    {
        if (this == null)
        {
            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        if (obj == null)
        {
            return 1;
        }

        int value;
        global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int num = number;
        int num2 = obj.number;
        // Turns the int comparison into -1, 0 or 1 without subtraction, so extreme values cannot
        // overflow. Example: number 3 against 5 gives 0 - 1 = -1, and the method returns -1 at
        // once.
        value = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
        if (value < 0)
        {
            return value;
        }

        if (value > 0)
        {
            return value;
        }

        genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        // string.CompareOrdinal compares UTF-16 code units and returns a signed difference rather
        // than just -1 or 1, so callers should test only the sign. Example: "a" against "B" is
        // positive, because 'a' is 97 and 'B' is 66.
        num = string.CompareOrdinal(symbol, obj.symbol);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        // A negative description result returns immediately. A zero or positive result is passed
        // on to the helper below instead of being returned here.
        num2 = string.CompareOrdinal(description, obj.description);
        if (num2 < 0)
        {
            return num2;
        }

        // The remaining comparison is delegated to the shared helper, together with the
        // description result and a null final argument.
        return global::Patterns.ComparisonHelpers.CompareStepDefinition(this, obj, num2, null);
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException for an object of another type. A null object casts
        // to null and therefore compares as 1.
        return CompareTo((StepSpec)obj);
    }

    /// <summary>
    /// Applies the same three keys in the same order as CompareTo(StepSpec); the supplied comparer
    /// reaches only the helper at the end.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        StepSpec stepSpec = (StepSpec)obj;
        if (this == null)
        {
            if ((object)stepSpec != null)
            {
                return -1;
            }

            return 0;
        }

        if ((object)stepSpec == null)
        {
            return 1;
        }

        int num = number;
        int num2 = stepSpec.number;
        int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
        if (num3 < 0)
        {
            return num3;
        }

        if (num3 > 0)
        {
            return num3;
        }

        num = string.CompareOrdinal(symbol, stepSpec.symbol);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        num2 = string.CompareOrdinal(description, stepSpec.description);
        if (num2 < 0)
        {
            return num2;
        }

        return global::Patterns.ComparisonHelpers.CompareStepDefinitionWithComparer(comp, this, stepSpec, num2, null);
    }

    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return 0;
        }

        // The whole hash is computed by the shared helper using the given comparer, so changes to
        // equality and hashing must stay consistent across both places.
        return global::Patterns.ComparisonHelpers.GetStepDefinitionHash(comp, this, null);
    }

    public sealed override int GetHashCode()
    {
        // F#'s generic equality comparer is the default, so the parameterless hash matches what F#
        // collections expect.
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(StepSpec obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            if (obj != null)
            {
                return false;
            }

            return true;
        }

        // Fields are checked in declaration order and the check stops at the first mismatch.
        // Strings use C# ==, which compares by value and treats two nulls as equal.
        if (obj != null && number == obj.number && symbol == obj.symbol && description == obj.description && startSec == obj.startSec && durationSec == obj.durationSec && cumulativeSec == obj.cumulativeSec)
        {
            // Only the optional notes go through the supplied comparer; every other field uses
            // plain == regardless of comp.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, notes, obj.notes);
        }

        return false;
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        // Any object that is not a StepSpec, including null, gives false without calling the typed
        // overload.
        if (obj is StepSpec stepSpec)
        {
            return Equals(stepSpec, comp);
        }

        return false;
    }

    public bool Equals(StepSpec obj)
    {
        if (this == null)
        {
            if (obj != null)
            {
                return false;
            }

            return true;
        }

        if (obj != null && number == obj.number && symbol == obj.symbol && description == obj.description && startSec == obj.startSec && durationSec == obj.durationSec && cumulativeSec == obj.cumulativeSec)
        {
            // Uses F#'s ER equality form, the one the parameterless Equals relies on, for the
            // optional notes.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(notes, obj.notes);
        }

        return false;
    }

    public sealed override bool Equals(object obj)
    {
        if (obj is StepSpec stepSpec)
        {
            return Equals(stepSpec);
        }

        return false;
    }
}
/// <summary>
/// A site's naming rules. Equality covers the id, name, regex, device-family map and tag count.
/// Ordering is delegated entirely to a shared helper.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)2)]
[global::System.Serializable]
public sealed class SiteConvention : global::System.IEquatable<SiteConvention>, global::System.Collections.IStructuralEquatable, global::System.IComparable<SiteConvention>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal global::System.Guid id;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal string siteName;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal string namingRegex;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal FSharpMap<string, FSharpList<string>> deviceFamilies;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal int learnedFromTagCount;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency((global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)0x660, typeof(global::Melronor.PlcReverse.SiteConvention))]
    public SiteConvention(global::System.Guid id, string siteName, string namingRegex, FSharpMap<string, FSharpList<string>> deviceFamilies, int learnedFromTagCount)
    {
        this.id = id;
        this.siteName = siteName;
        this.namingRegex = namingRegex;
        this.deviceFamilies = deviceFamilies;
        this.learnedFromTagCount = learnedFromTagCount;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 0)]
    public global::System.Guid Id
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return id;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 1)]
    public string SiteName
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return siteName;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 2)]
    public string NamingRegex
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return namingRegex;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 3)]
    public FSharpMap<string, FSharpList<string>> DeviceFamilies
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return deviceFamilies;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 4)]
    public int LearnedFromTagCount
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return learnedFromTagCount;
        }
    }

    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<SiteConvention, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<SiteConvention, string>, global::Microsoft.FSharp.Core.Unit, string, string, SiteConvention>("%+A")).Invoke(this);
    }

    public int CompareTo(SiteConvention obj)
    {
        if (this == null)
        {
            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        if (obj == null)
        {
            return 1;
        }

        // Apart from the null handling above, ordering depends entirely on the shared helper, so
        // the sort keys are defined there rather than in this type.
        return global::Patterns.ComparisonHelpers.CompareSiteNaming(this, obj, null);
    }

    public int CompareTo(object obj)
    {
        // Like StepSpec, a non-SiteConvention object throws on the cast, and a null object
        // compares as 1.
        return CompareTo((SiteConvention)obj);
    }

    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        SiteConvention siteConvention = (SiteConvention)obj;
        if (this == null)
        {
            if ((object)siteConvention != null)
            {
                return -1;
            }

            return 0;
        }

        if ((object)siteConvention == null)
        {
            return 1;
        }

        return global::Patterns.ComparisonHelpers.CompareSiteNamingWithComparer(comp, this, siteConvention, null);
    }

    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return 0;
        }

        // Each step shifts the running hash both ways, adds the field's hash and adds a fixed
        // offset. The left shift drops high bits. Example: hash 0 with value 7 gives -1640531527 +
        // (7 + 0) = -1640531520.
        static int Combine(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        int hash = 0;
        // Fields are folded in reverse declaration order, from the tag count through to the id.
        // Changing this order changes every hash value.
        hash = Combine(hash, learnedFromTagCount);
        hash = Combine(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, deviceFamilies));
        // A null string contributes 0. Strings use their own GetHashCode rather than comp, while
        // the map and the Guid go through comp.
        hash = Combine(hash, namingRegex == null ? 0 : namingRegex.GetHashCode());
        hash = Combine(hash, siteName == null ? 0 : siteName.GetHashCode());
        hash = Combine(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Guid>(comp, id));
        return hash;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(SiteConvention obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            if (obj != null)
            {
                return false;
            }

            return true;
        }

        // Fields are checked in declaration order with short-circuiting. The map comparison, the
        // most expensive check, runs only after the cheaper id and string checks have passed.
        if (obj != null && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Guid>(comp, id, obj.id) && siteName == obj.siteName && namingRegex == obj.namingRegex && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, deviceFamilies, obj.deviceFamilies))
        {
            return learnedFromTagCount == obj.learnedFromTagCount;
        }

        return false;
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        SiteConvention siteConvention = this;
        if (obj is SiteConvention siteConvention2)
        {
            return siteConvention.Equals(siteConvention2, comp);
        }

        return false;
    }

    public bool Equals(SiteConvention obj)
    {
        if (this == null)
        {
            if (obj != null)
            {
                return false;
            }

            return true;
        }

        // Same sequence as the comparer overload above, but the Guid and the map use F#'s ER
        // equality.
        if (obj != null && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Guid>(id, obj.id) && siteName == obj.siteName && namingRegex == obj.namingRegex && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, FSharpList<string>>>(deviceFamilies, obj.deviceFamilies))
        {
            return learnedFromTagCount == obj.learnedFromTagCount;
        }

        return false;
    }

    public sealed override bool Equals(object obj)
    {
        if (obj is SiteConvention siteConvention)
        {
            return Equals(siteConvention);
        }

        return false;
    }
}
/// <summary>
/// Bundles the three parsed inputs. It implements equality but no ordering, so it can be used where
/// equality is needed but cannot be sorted by its own comparison.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)2)]
[global::System.Serializable]
public sealed class FourLayerInput : global::System.IEquatable<FourLayerInput>, global::System.Collections.IStructuralEquatable
{
    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal LsplcParseResult plc;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal LogIngestResult log;

    [global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
    internal FSharpList<StationSpec> specs;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency((global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)0x660, typeof(global::Melronor.PlcReverse.FourLayerInput))]
    public FourLayerInput(LsplcParseResult plc, LogIngestResult log, FSharpList<StationSpec> specs)
    {
        this.plc = plc;
        this.log = log;
        this.specs = specs;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 0)]
    public LsplcParseResult Plc
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return plc;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 1)]
    public LogIngestResult Log
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return log;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 2)]
    public FSharpList<StationSpec> Specs
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return specs;
        }
    }

    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<FourLayerInput, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<FourLayerInput, string>, global::Microsoft.FSharp.Core.Unit, string, string, FourLayerInput>("%+A")).Invoke(this);
    }

    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return 0;
        }

        static int Combine(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        int hash = 0;
        // Combined in reverse field order: specs, then log, then plc. The same comparer is passed
        // into each part's own hash.
        hash = Combine(hash, specs.GetHashCode(comp));
        hash = Combine(hash, log.GetHashCode(comp));
        hash = Combine(hash, plc.GetHashCode(comp));
        return hash;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(FourLayerInput obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            if (obj != null)
            {
                return false;
            }

            return true;
        }

        // Returns false at the first part that differs, checking plc, then log, then specs.
        if (obj != null)
        {
            LsplcParseResult lsplcParseResult = plc;
            LsplcParseResult lsplcParseResult2 = obj.plc;
            if (lsplcParseResult.Equals(lsplcParseResult2, comp))
            {
                LogIngestResult logIngestResult = log;
                LogIngestResult logIngestResult2 = obj.log;
                if (logIngestResult.Equals(logIngestResult2, comp))
                {
                    FSharpList<StationSpec> fSharpList = specs;
                    FSharpList<StationSpec> fSharpList2 = obj.specs;
                    // Uses the list's structural Equals with the same comparer, so each
                    // StationSpec is compared in turn and lists of different lengths are unequal.
                    return fSharpList.Equals((object)fSharpList2, comp);
                }

                return false;
            }

            return false;
        }

        return false;
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        FourLayerInput other = this;
        if (obj is FourLayerInput obj2)
        {
            return other.Equals(obj2, comp);
        }

        return false;
    }

    public bool Equals(FourLayerInput obj)
    {
        if (this == null)
        {
            if (obj != null)
            {
                return false;
            }

            return true;
        }

        // The parameterless path uses each part's default Equals for plc and log and F#'s ER
        // equality for the list. It can therefore differ from the comparer overload when a custom
        // comparer is passed there.
        if (obj != null && plc.Equals(obj.plc) && log.Equals(obj.log))
        {
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<StationSpec>>(specs, obj.specs);
        }

        return false;
    }

    public sealed override bool Equals(object obj)
    {
        if (obj is FourLayerInput obj2)
        {
            return Equals(obj2);
        }

        return false;
    }
}
