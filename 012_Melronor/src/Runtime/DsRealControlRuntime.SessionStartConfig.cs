/*
 * Holds the settings that start a real-control session as an immutable record, and declares the
 * fields of a session fault event record. RealSessionStartConfig takes all twenty values through
 * one constructor and exposes each through a read-only property, so a built config cannot change.
 * Ordering, equality and hashing are spelled out field by field. Comparison walks seven leading
 * fields and then hands ties to gws or gwv. Equality walks eleven or ten fields and then calls gww
 * or gwx. Hashing folds all twenty fields itself, with strings compared ordinally and options, the
 * map and the two mode types going through FSharp.Core helpers or the comparer passed in.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime {
public static partial class DsRealControlRuntime {
/// <summary>
/// Session start settings marked as an F# record, implementing generic and structural equality and
/// ordering so configs can be compared either with the default FSharp.Core comparers or with a
/// caller-supplied IComparer or IEqualityComparer.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class RealSessionStartConfig : IEquatable<RealSessionStartConfig>, IStructuralEquatable, IComparable<RealSessionStartConfig>, IComparable, IStructuralComparable {
    /// <summary>
    /// First key of both CompareTo overloads, so configs order by run id before anything else. As
    /// an FSharpOption, None is held as null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> runIdOpt;

    /// <summary>
    /// Second sort key, compared with string.CompareOrdinal, so case matters: "Zeta" sorts before
    /// "alpha" because 'Z' is 90 and 'a' is 97.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string scenarioId;

    /// <summary>
    /// Third sort key, ordered through the type's own CompareTo with a comparer rather than by a
    /// numeric value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal RealControlMode mode;

    /// <summary>
    /// Fourth sort key, handled the same way as mode in ordering, equality and hashing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal RealClockMode clockMode;

    /// <summary>
    /// Fifth sort key, compared ordinally. A null value hashes as 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ds2Source;

    /// <summary>
    /// Sixth sort key, compared ordinally and tested with string.Equals in both Equals overloads.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string primaryEndpoint;

    /// <summary>
    /// Last field that either CompareTo overload compares itself. Every field after it only affects
    /// ordering through gws or gwv.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> secondaryEndpointOpt;

    /// <summary>
    /// Checked for exact equality in both Equals overloads and added into the hash as its raw int
    /// value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int scanPeriodMs;

    /// <summary>
    /// Optional limit compared with generic option equality. None and Some values never test equal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<int> maxSampleAgeMsOpt;

    /// <summary>
    /// Last field that Equals(RealSessionStartConfig) checks itself before handing off to gwx.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int socketTimeoutMs;

    /// <summary>
    /// Exposed as AddressOverrides. Equals(..., comp) compares it through the passed comparer.
    /// Equals(RealSessionStartConfig) does not test it directly before calling gwx.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpMap<string,string> addressOverrides2;

    /// <summary>
    /// This flag and the six after it enter the hash as 0 or 1 each. No explicit step in the shown
    /// equality or ordering code reads them; those checks happen after the hand-off to gws, gwv,
    /// gww or gwx.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool preFlightContentionCheck;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool activeCoilProbePermit;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool safetyInterlockConfirmed;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool allowContendedOutputs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool verifySafeCutoffReadback;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool autoStartOnBoot;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool hmiHeadlessBypass;

    /// <summary>
    /// Second field folded into the hash, right after expectedCorePlanSha256Opt.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> expectedArtifactSha256Opt;

    /// <summary>
    /// First field folded into the hash, so its contribution is shifted through the most later
    /// rounds.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> expectedCorePlanSha256Opt;

    /// <summary>
    /// The CompilationMapping index (0 here, up to 19) matches the constructor parameter order.
    /// FSharp.Core record reflection and %+A printing read fields in that order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FSharpOption<string> RunIdOpt {
        [DebuggerNonUserCode]
        get {
            return runIdOpt;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string ScenarioId {
        [DebuggerNonUserCode]
        get {
            return scenarioId;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public RealControlMode Mode {
        [DebuggerNonUserCode]
        get {
            return mode;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public RealClockMode ClockMode {
        [DebuggerNonUserCode]
        get {
            return clockMode;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Ds2Source {
        [DebuggerNonUserCode]
        get {
            return ds2Source;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string PrimaryEndpoint {
        [DebuggerNonUserCode]
        get {
            return primaryEndpoint;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpOption<string> SecondaryEndpointOpt {
        [DebuggerNonUserCode]
        get {
            return secondaryEndpointOpt;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public int ScanPeriodMs {
        [DebuggerNonUserCode]
        get {
            return scanPeriodMs;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpOption<int> MaxSampleAgeMsOpt {
        [DebuggerNonUserCode]
        get {
            return maxSampleAgeMsOpt;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public int SocketTimeoutMs {
        [DebuggerNonUserCode]
        get {
            return socketTimeoutMs;
        }
    }

    /// <summary>
    /// Returns the field addressOverrides2 under the shorter property name. Record field index 10.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public FSharpMap<string,string> AddressOverrides {
        [DebuggerNonUserCode]
        get {
            return addressOverrides2;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public bool PreFlightContentionCheck {
        [DebuggerNonUserCode]
        get {
            return preFlightContentionCheck;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public bool ActiveCoilProbePermit {
        [DebuggerNonUserCode]
        get {
            return activeCoilProbePermit;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public bool SafetyInterlockConfirmed {
        [DebuggerNonUserCode]
        get {
            return safetyInterlockConfirmed;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public bool AllowContendedOutputs {
        [DebuggerNonUserCode]
        get {
            return allowContendedOutputs;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public bool VerifySafeCutoffReadback {
        [DebuggerNonUserCode]
        get {
            return verifySafeCutoffReadback;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 16)]
    public bool AutoStartOnBoot {
        [DebuggerNonUserCode]
        get {
            return autoStartOnBoot;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 17)]
    public bool HmiHeadlessBypass {
        [DebuggerNonUserCode]
        get {
            return hmiHeadlessBypass;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 18)]
    public FSharpOption<string> ExpectedArtifactSha256Opt {
        [DebuggerNonUserCode]
        get {
            return expectedArtifactSha256Opt;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 19)]
    public FSharpOption<string> ExpectedCorePlanSha256Opt {
        [DebuggerNonUserCode]
        get {
            return expectedCorePlanSha256Opt;
        }
    }

    /// <summary>
    /// DynamicDependency keeps every public and non-public field and property of this type from
    /// being trimmed, so reflection-based printing still finds them. Arguments are stored as given
    /// with no checks: null strings and None options are accepted.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RealSessionStartConfig))]
    public RealSessionStartConfig(FSharpOption<string> runIdOpt, string scenarioId, RealControlMode mode, RealClockMode clockMode, string ds2Source, string primaryEndpoint, FSharpOption<string> secondaryEndpointOpt, int scanPeriodMs, FSharpOption<int> maxSampleAgeMsOpt, int socketTimeoutMs, FSharpMap<string,string> addressOverrides, bool preFlightContentionCheck, bool activeCoilProbePermit, bool safetyInterlockConfirmed, bool allowContendedOutputs, bool verifySafeCutoffReadback, bool autoStartOnBoot, bool hmiHeadlessBypass, FSharpOption<string> expectedArtifactSha256Opt, FSharpOption<string> expectedCorePlanSha256Opt) {
        this.runIdOpt = runIdOpt;
        this.scenarioId = scenarioId;
        this.mode = mode;
        this.clockMode = clockMode;
        this.ds2Source = ds2Source;
        this.primaryEndpoint = primaryEndpoint;
        this.secondaryEndpointOpt = secondaryEndpointOpt;
        this.scanPeriodMs = scanPeriodMs;
        this.maxSampleAgeMsOpt = maxSampleAgeMsOpt;
        this.socketTimeoutMs = socketTimeoutMs;
        // The parameter name and the field name differ here. This assignment is the only link
        // between the addressOverrides argument and the AddressOverrides property.
        this.addressOverrides2 = addressOverrides;
        this.preFlightContentionCheck = preFlightContentionCheck;
        this.activeCoilProbePermit = activeCoilProbePermit;
        this.safetyInterlockConfirmed = safetyInterlockConfirmed;
        this.allowContendedOutputs = allowContendedOutputs;
        this.verifySafeCutoffReadback = verifySafeCutoffReadback;
        this.autoStartOnBoot = autoStartOnBoot;
        this.hmiHeadlessBypass = hmiHeadlessBypass;
        this.expectedArtifactSha256Opt = expectedArtifactSha256Opt;
        this.expectedCorePlanSha256Opt = expectedCorePlanSha256Opt;
    }
    /// <summary>
    /// Formats with "%+A", which prints the record structurally with field names by reflecting over
    /// it.
    /// </summary>
    public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RealSessionStartConfig,string>>(new PrintfFormat<FSharpFunc<RealSessionStartConfig,string>,Unit,string,string,RealSessionStartConfig>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Lexicographic order over runIdOpt, scenarioId, mode, clockMode, ds2Source, primaryEndpoint
    /// and secondaryEndpointOpt. The first non-zero result is returned unchanged, so callers must
    /// test its sign and not expect exactly -1 or 1.
    /// </summary>
    public int CompareTo(RealSessionStartConfig obj) {
        if (this != null) {
            if (obj != null) {
                // Uses the default generic comparer, under which None sorts before any Some value.
                int runIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, runIdOpt, obj.runIdOpt);
                if (runIdOrder < 0) {
                    return runIdOrder;
                }
                if (runIdOrder > 0) {
                    return runIdOrder;
                }
                int scenarioOrder;
                IComparer comparer = LanguagePrimitives.GenericComparer;
                // An ordinal difference can exceed 1 in size, for example 'a' against 'c' gives
                // -2, and it is passed straight out.
                scenarioOrder = string.CompareOrdinal(scenarioId, obj.scenarioId);
                if (scenarioOrder < 0) {
                    return scenarioOrder;
                }
                if (scenarioOrder > 0) {
                    return scenarioOrder;
                }
                comparer = LanguagePrimitives.GenericComparer;
                int modeOrder;
                RealControlMode thisMode = mode;
                RealControlMode otherMode = obj.mode;
                // Boxes the other mode and delegates to its structural CompareTo with the generic
                // comparer.
                modeOrder = thisMode.CompareTo((object) otherMode, comparer);
                if (modeOrder < 0) {
                    return modeOrder;
                }
                if (modeOrder > 0) {
                    return modeOrder;
                }
                comparer = LanguagePrimitives.GenericComparer;
                int clockOrder;
                RealClockMode thisClock = clockMode;
                RealClockMode otherClock = obj.clockMode;
                clockOrder = thisClock.CompareTo((object) otherClock, comparer);
                if (clockOrder < 0) {
                    return clockOrder;
                }
                if (clockOrder > 0) {
                    return clockOrder;
                }
                int sourceOrder = string.CompareOrdinal(ds2Source, obj.ds2Source);
                if (sourceOrder < 0) {
                    return sourceOrder;
                }
                if (sourceOrder > 0) {
                    return sourceOrder;
                }
                int primaryOrder = string.CompareOrdinal(primaryEndpoint, obj.primaryEndpoint);
                if (primaryOrder < 0) {
                    return primaryOrder;
                }
                if (primaryOrder > 0) {
                    return primaryOrder;
                }
                int secondaryOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, secondaryEndpointOpt, obj.secondaryEndpointOpt);
                if (secondaryOrder < 0) {
                    return secondaryOrder;
                }
                if (secondaryOrder > 0) {
                    return secondaryOrder;
                }
                // All seven keys tie here, so the result is whatever gws returns for this pair.
                return gws(this, obj, null);
            } else {
                // A non-null config orders after a null one.
                return 1;
            }
        } else {
            // Both null yields 0. Only the argument being non-null yields -1.
            if (obj != null) {
                return -1;
            }
            return 0;
        }
    }
    /// <summary>
    /// The cast throws InvalidCastException for a non-null object of another type. A null argument
    /// casts to null and yields 1 from the typed overload.
    /// </summary>
    public int CompareTo(object obj) {
        return CompareTo((RealSessionStartConfig) obj);
    }
    /// <summary>
    /// Same key order as the typed overload, but comp is threaded into the option and mode
    /// comparisons. Strings stay ordinal whatever comp does.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
        RealSessionStartConfig other = (RealSessionStartConfig) obj;
        if (this != null) {
            if ((RealSessionStartConfig) obj != null) {
                int runIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, runIdOpt, other.runIdOpt);
                if (runIdOrder < 0) {
                    return runIdOrder;
                }
                if (runIdOrder > 0) {
                    return runIdOrder;
                }
                int scenarioOrder = string.CompareOrdinal(scenarioId, other.scenarioId);
                if (scenarioOrder < 0) {
                    return scenarioOrder;
                }
                if (scenarioOrder > 0) {
                    return scenarioOrder;
                }
                int modeOrder;
                RealControlMode thisMode = mode;
                RealControlMode otherMode = other.mode;
                modeOrder = thisMode.CompareTo((object) otherMode, comp);
                if (modeOrder < 0) {
                    return modeOrder;
                }
                if (modeOrder > 0) {
                    return modeOrder;
                }
                int clockOrder;
                RealClockMode thisClock = clockMode;
                RealClockMode otherClock = other.clockMode;
                clockOrder = thisClock.CompareTo((object) otherClock, comp);
                if (clockOrder < 0) {
                    return clockOrder;
                }
                if (clockOrder > 0) {
                    return clockOrder;
                }
                int sourceOrder = string.CompareOrdinal(ds2Source, other.ds2Source);
                if (sourceOrder < 0) {
                    return sourceOrder;
                }
                if (sourceOrder > 0) {
                    return sourceOrder;
                }
                int primaryOrder = string.CompareOrdinal(primaryEndpoint, other.primaryEndpoint);
                if (primaryOrder < 0) {
                    return primaryOrder;
                }
                if (primaryOrder > 0) {
                    return primaryOrder;
                }
                int secondaryOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, secondaryEndpointOpt, other.secondaryEndpointOpt);
                if (secondaryOrder < 0) {
                    return secondaryOrder;
                }
                if (secondaryOrder > 0) {
                    return secondaryOrder;
                }
                // Ties across all seven keys defer to gwv, which also receives comp.
                return gwv(comp, this, other, null);
            } else {
                return 1;
            }
        } else {
            if ((RealSessionStartConfig) obj != null) {
                return -1;
            }
            return 0;
        }
    }
    /// <summary>
    /// Folds fields in reverse declaration order, from expectedCorePlanSha256Opt back to runIdOpt.
    /// Each round is hash = -1640531527 + (fieldHash + ((hash &lt;&lt; 6) + (hash &gt;&gt; 2))).
    /// Arithmetic wraps on overflow because C# is unchecked by default.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        if (this != null) {
            int hash = 0;
            // Hash starts at 0, so both shift terms are 0 and this round gives -1640531527 plus
            // the option's hash.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, expectedCorePlanSha256Opt) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, expectedArtifactSha256Opt) + ((hash << 6) + (hash >> 2)));
            // A bool adds 1 or 0. If hash were 8 before this round and the flag true, (8 << 6) +
            // (8 >> 2) = 512 + 2 = 514, plus 1 gives 515, before the constant is added.
            hash = -1640531527 + ((hmiHeadlessBypass ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((autoStartOnBoot ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((verifySafeCutoffReadback ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((allowContendedOutputs ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((safetyInterlockConfirmed ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((activeCoilProbePermit ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((preFlightContentionCheck ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string,string>>(comp, addressOverrides2) + ((hash << 6) + (hash >> 2)));
            // Plain ints add their own value, so a timeout of 3000 contributes 3000 to the round.
            hash = -1640531527 + (socketTimeoutMs + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, maxSampleAgeMsOpt) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (scanPeriodMs + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, secondaryEndpointOpt) + ((hash << 6) + (hash >> 2)));
            // Null strings contribute 0. Otherwise string.GetHashCode is used, which on .NET Core
            // is randomized per process, so these hashes should not be stored or compared across
            // runs.
            int primarySeed = -1640531527;
            string text = primaryEndpoint;
            int primaryHash;
            if (text == null) {
                primaryHash = 0;
            } else {
                primaryHash = ((object) text).GetHashCode();
            }
            hash = primarySeed + (primaryHash + ((hash << 6) + (hash >> 2)));
            int sourceSeed = -1640531527;
            text = ds2Source;
            int sourceHash;
            if (text == null) {
                sourceHash = 0;
            } else {
                sourceHash = ((object) text).GetHashCode();
            }
            hash = sourceSeed + (sourceHash + ((hash << 6) + (hash >> 2)));
            // Both mode values hash through comp, matching how Equals(..., comp) compares them.
            hash = -1640531527 + (clockMode.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (mode.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            int scenarioSeed = -1640531527;
            text = scenarioId;
            int scenarioHash;
            if (text == null) {
                scenarioHash = 0;
            } else {
                scenarioHash = ((object) text).GetHashCode();
            }
            hash = scenarioSeed + (scenarioHash + ((hash << 6) + (hash >> 2)));
            // runIdOpt is folded last, so its hash is not shifted by any later round.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, runIdOpt) + ((hash << 6) + (hash >> 2)));
            return hash;
        } else {
            return 0;
        }
    }
    /// <summary>
    /// Uses FSharp.Core's GenericEqualityComparer, so the hash follows the same element rules as
    /// the comparer-taking overload.
    /// </summary>
    public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Checks eleven fields in declaration order from runIdOpt through addressOverrides2, returning
    /// false at the first mismatch. If all match, the result comes from gww.
    /// </summary>
    public bool Equals(RealSessionStartConfig obj, IEqualityComparer comp) {
        if (this != null) {
            if (obj != null) {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, runIdOpt, obj.runIdOpt)) {
                    // string.Equals is ordinal and case-sensitive, and two nulls count as equal.
                    if (string.Equals(scenarioId, obj.scenarioId)) {
                        RealControlMode thisMode = mode;
                        RealControlMode otherMode = obj.mode;
                        if (thisMode.Equals(otherMode, comp)) {
                            RealClockMode thisClock = clockMode;
                            RealClockMode otherClock = obj.clockMode;
                            if (thisClock.Equals(otherClock, comp)) {
                                if (string.Equals(ds2Source, obj.ds2Source)) {
                                    if (string.Equals(primaryEndpoint, obj.primaryEndpoint)) {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, secondaryEndpointOpt, obj.secondaryEndpointOpt)) {
                                            if (scanPeriodMs == obj.scanPeriodMs) {
                                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, maxSampleAgeMsOpt, obj.maxSampleAgeMsOpt)) {
                                                    if (socketTimeoutMs == obj.socketTimeoutMs) {
                                                        // The map is compared through comp, so its keys and
                                                        // values follow the caller's equality rules.
                                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string,string>>(comp, addressOverrides2, obj.addressOverrides2)) {
                                                            return gww(this, obj, comp, null);
                                                        } else {
                                                            return false;
                                                        }
                                                    } else {
                                                        return false;
                                                    }
                                                } else {
                                                    return false;
                                                }
                                            } else {
                                                return false;
                                            }
                                        } else {
                                            return false;
                                        }
                                    } else {
                                        return false;
                                    }
                                } else {
                                    return false;
                                }
                            } else {
                                return false;
                            }
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return false;
            }
        } else {
            // Reached only when this is null: equal just when the argument is null too.
            return obj == null;
        }
    }
    /// <summary>
    /// Anything that is not a RealSessionStartConfig, null included, is unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
        RealSessionStartConfig other = obj as RealSessionStartConfig;
        if (other != null) {
            return Equals(other, comp);
        } else {
            return false;
        }
    }
    /// <summary>
    /// Same field chain as the comparer overload up to socketTimeoutMs, using ER equality for the
    /// options. On a full match it returns whatever gwx gives.
    /// </summary>
    public bool Equals(RealSessionStartConfig obj) {
        if (this != null) {
            if (obj != null) {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(runIdOpt, obj.runIdOpt)) {
                    if (string.Equals(scenarioId, obj.scenarioId)) {
                        if (mode.Equals(obj.mode)) {
                            if (clockMode.Equals(obj.clockMode)) {
                                if (string.Equals(ds2Source, obj.ds2Source)) {
                                    if (string.Equals(primaryEndpoint, obj.primaryEndpoint)) {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(secondaryEndpointOpt, obj.secondaryEndpointOpt)) {
                                            if (scanPeriodMs == obj.scanPeriodMs) {
                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(maxSampleAgeMsOpt, obj.maxSampleAgeMsOpt)) {
                                                    if (socketTimeoutMs == obj.socketTimeoutMs) {
                                                        return gwx(this, obj, null);
                                                    } else {
                                                        return false;
                                                    }
                                                } else {
                                                    return false;
                                                }
                                            } else {
                                                return false;
                                            }
                                        } else {
                                            return false;
                                        }
                                    } else {
                                        return false;
                                    }
                                } else {
                                    return false;
                                }
                            } else {
                                return false;
                            }
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return false;
            }
        } else {
            return obj == null;
        }
    }
    /// <summary>
    /// Null or another type gives false. Otherwise it defers to the typed Equals above.
    /// </summary>
    public sealed override bool Equals(object obj) {
        RealSessionStartConfig other = obj as RealSessionStartConfig;
        if (other != null) {
            return Equals(other);
        } else {
            return false;
        }
    }
}
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
internal sealed partial class SessionFaultEvent : IEquatable<SessionFaultEvent>, IStructuralEquatable, IComparable<SessionFaultEvent>, IComparable, IStructuralComparable {
    /// <summary>
    /// SessionFaultEvent marks its representation non-public, so its fields stay internal to the
    /// assembly. This one holds a tick count as a long.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long occurredAtTicks;

    /// <summary>
    /// A second tick count, stored as a long next to occurredAtTicks.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long clearedAtTicks;

    /// <summary>
    /// A string code held alongside the int faultCode2. Both are kept side by side.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string faultCode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int faultCode2;

    /// <summary>
    /// Optional text, with None held as null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> detailOpt;

    /// <summary>
    /// Optional identifier, with None held as null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> qualifiedWorkIdOpt;

    /// <summary>
    /// Optional identifier, with None held as null like the other option fields.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> correlationIdOpt;

    /// <summary>
    /// A plain string rather than an option, unlike the identifiers above it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string channelOrSlot;

    /// <summary>
    /// Optional count, with None distinct from Some 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<int> retryCountOpt;
}
}
}
