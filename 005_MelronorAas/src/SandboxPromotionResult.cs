/*
 * Immutable record holding the outcome of a sandbox promotion: whether promotion happened, the
 * source and target version strings, eight further boolean check results, an optional divergence
 * scan value and a reason text. Typed equality compares the leading fields inline and passes the
 * rest to AasSharedData. Hashing and ordering are handed to AasSharedData helpers entirely, so any
 * field added here must also be handled there. ToString renders every field through F# structured
 * printing.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using AasRepositoryHelpers;

namespace Melronor.Aas;

/// Promotion-gate result.
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class SandboxPromotionResult : IEquatable<SandboxPromotionResult>, IStructuralEquatable, IComparable<SandboxPromotionResult>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Assigned only by the constructor; the public properties are read-only.
    /// </summary>
    internal bool promoted;
    internal string fromVersion;
    internal string targetVersion;
    internal bool ver01SimPass;
    internal bool ver02CollisionFree;
    internal bool ver03ZeroAstPlcSilsPass;
    internal bool recoveryHandoverSlotReady;
    internal bool zoneMutexSafe;
    internal bool zeroCollision;
    internal bool tokenConservation;
    internal bool firstDivergenceNull;
    /// <summary>
    /// An F# option, where None is null at runtime and Some carries an int, so callers must test
    /// for a value before reading Value.
    /// </summary>
    internal FSharpOption<int> verifyStDivergenceScan;
    internal string reason;

    public SandboxPromotionResult(
        bool promoted,
        string fromVersion,
        string targetVersion,
        bool ver01SimPass,
        bool ver02CollisionFree,
        bool ver03ZeroAstPlcSilsPass,
        bool recoveryHandoverSlotReady,
        bool zoneMutexSafe,
        bool zeroCollision,
        bool tokenConservation,
        bool firstDivergenceNull,
        FSharpOption<int> verifyStDivergenceScan,
        string reason)
    {
        this.promoted = promoted;
        this.fromVersion = fromVersion;
        this.targetVersion = targetVersion;
        this.ver01SimPass = ver01SimPass;
        this.ver02CollisionFree = ver02CollisionFree;
        this.ver03ZeroAstPlcSilsPass = ver03ZeroAstPlcSilsPass;
        this.recoveryHandoverSlotReady = recoveryHandoverSlotReady;
        this.zoneMutexSafe = zoneMutexSafe;
        this.zeroCollision = zeroCollision;
        this.tokenConservation = tokenConservation;
        this.firstDivergenceNull = firstDivergenceNull;
        this.verifyStDivergenceScan = verifyStDivergenceScan;
        this.reason = reason;
    }

    public bool Promoted => promoted;
    public string FromVersion => fromVersion;
    public string TargetVersion => targetVersion;
    public bool Ver01SimPass => ver01SimPass;
    public bool Ver02CollisionFree => ver02CollisionFree;
    public bool Ver03ZeroAstPlcSilsPass => ver03ZeroAstPlcSilsPass;
    public bool RecoveryHandoverSlotReady => recoveryHandoverSlotReady;
    public bool ZoneMutexSafe => zoneMutexSafe;
    public bool ZeroCollision => zeroCollision;
    public bool TokenConservation => tokenConservation;
    public bool FirstDivergenceNull => firstDivergenceNull;
    public FSharpOption<int> VerifyStDivergenceScan => verifyStDivergenceScan;
    public string Reason => reason;

    public override string ToString()
    {
        var format = new PrintfFormat<FSharpFunc<SandboxPromotionResult, string>, Unit, string, string, SandboxPromotionResult>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString(format).Invoke(this);
    }

    public int CompareTo(SandboxPromotionResult obj)
    {
        if (obj == null)
        {
            // A null argument ranks below any instance.
            return 1;
        }
        return AasSharedData.CompareSandboxRecord(this, obj, null);
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException for other types, while null reaches the null check
        // in the typed overload.
        return CompareTo((SandboxPromotionResult)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // The cast yields null when obj is null; the helper receives the raw object, the typed
        // copy and the supplied comparer.
        var other = (SandboxPromotionResult)obj;
        return AasSharedData.CompareSandboxRecordWith(comp, this, obj, other, null);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Hashing is fully delegated, and it must stay consistent with the Equals overloads below
        // for dictionary and set lookups to work.
        return AasSharedData.HashSandboxPromotion(comp, this, null);
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(SandboxPromotionResult obj, IEqualityComparer comp)
    {
        // The inline field checks short-circuit, so the helper is only called once promoted, both
        // version strings and ver01SimPass already match.
        return obj != null
            && promoted == obj.promoted
            && string.Equals(fromVersion, obj.fromVersion)
            && string.Equals(targetVersion, obj.targetVersion)
            && ver01SimPass == obj.ver01SimPass
            && AasSharedData.SandboxPromotionEquals(this, obj, comp, null);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is SandboxPromotionResult other && Equals(other, comp);
    }

    public bool Equals(SandboxPromotionResult obj)
    {
        // Checks promoted and the two version strings inline before calling the default helper;
        // unlike the comparer overload, it does not test ver01SimPass inline.
        return obj != null
            && promoted == obj.promoted
            && string.Equals(fromVersion, obj.fromVersion)
            && string.Equals(targetVersion, obj.targetVersion)
            && AasSharedData.SandboxPromotionEqualsDefault(this, obj, null);
    }

    public override bool Equals(object obj)
    {
        // Returns false for null or for any other type, because the pattern match fails before the
        // typed Equals is reached.
        return obj is SandboxPromotionResult other && Equals(other);
    }
}
