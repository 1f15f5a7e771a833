/*
 * Defines two immutable F# record types used by the runtime. ApiAdmissionReport gathers one
 * profile's admission results: planned round counts per API, receipts, round records, a stimulus
 * set per integer key, optional stall details, an optional executed hash, applied patch names and
 * an optional origin verification. JointFrameState holds a phase name, three doubles and a list of
 * station positions. Both are filled once by their constructors and read through getters, and no
 * member here writes a field afterwards. Ordering, equality and hashing check a few leading fields
 * here and pass the rest to PlantFeatures.ComparisonHelpers, so changing either type's comparison
 * rules means changing both places.
 */
#nullable enable
namespace Melronor.Runtime
{
    /// <summary>
    /// An immutable record describing one profile's admission run, exposed through one read-only
    /// property per constructor argument. It implements generic and structural equality and
    /// ordering so it can serve as a key in F# maps and sets or be sorted. Because it is
    /// serializable, renaming or reordering the fields changes the serialized shape.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)2)]
    public sealed class ApiAdmissionReport : System.IEquatable<ApiAdmissionReport>, System.Collections.IStructuralEquatable, System.IComparable<ApiAdmissionReport>, System.IComparable, System.Collections.IStructuralComparable
    {
        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal string profileName;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal int defaultRoundCount;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Collections.FSharpMap<string, int> plannedRoundsByApi;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Collections.FSharpMap<string, int> plannedProductRoundsByApi;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Collections.FSharpList<ApiAdmissionReceipt> receiptList;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Collections.FSharpList<ApiRoundRecord> roundRecordList;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Collections.FSharpMap<int, Microsoft.FSharp.Collections.FSharpSet<string>> effectiveStimulusMap;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Core.FSharpOption<string> stallApiName;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Core.FSharpOption<int> stallScanIndex;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Core.FSharpOption<string> stallReasonText;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Collections.FSharpList<StallFinding> stallFindingList;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Core.FSharpOption<string> executedStHash;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Collections.FSharpList<string> appliedPatchList;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Core.FSharpOption<OriginColdBootVerification> originVerificationValue;

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 0)]
        public string Profile
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.profileName;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 1)]
        public int DefaultRounds
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.defaultRoundCount;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 2)]
        public Microsoft.FSharp.Collections.FSharpMap<string, int> PlannedDefaultRoundsByApi
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.plannedRoundsByApi;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 3)]
        public Microsoft.FSharp.Collections.FSharpMap<string, int> PlannedDefaultProductRoundsByApi
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.plannedProductRoundsByApi;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 4)]
        public Microsoft.FSharp.Collections.FSharpList<ApiAdmissionReceipt> Receipts
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.receiptList;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 5)]
        public Microsoft.FSharp.Collections.FSharpList<ApiRoundRecord> Rounds
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.roundRecordList;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 6)]
        public Microsoft.FSharp.Collections.FSharpMap<int, Microsoft.FSharp.Collections.FSharpSet<string>> EffectiveStimulus
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.effectiveStimulusMap;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 7)]
        public Microsoft.FSharp.Core.FSharpOption<string> StallApi
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.stallApiName;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 8)]
        public Microsoft.FSharp.Core.FSharpOption<int> StallScan
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.stallScanIndex;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 9)]
        public Microsoft.FSharp.Core.FSharpOption<string> StallReason
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.stallReasonText;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 10)]
        public Microsoft.FSharp.Collections.FSharpList<StallFinding> Stall
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.stallFindingList;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 11)]
        public Microsoft.FSharp.Core.FSharpOption<string> ExecutedStSha256
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.executedStHash;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 12)]
        public Microsoft.FSharp.Collections.FSharpList<string> AppliedStPatches
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.appliedPatchList;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 13)]
        public Microsoft.FSharp.Core.FSharpOption<OriginColdBootVerification> OriginVerification
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.originVerificationValue;
            }
        }

        [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute((System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)1632, typeof(ApiAdmissionReport))]
        public ApiAdmissionReport(string profile, int defaultRounds, Microsoft.FSharp.Collections.FSharpMap<string, int> plannedDefaultRoundsByApi, Microsoft.FSharp.Collections.FSharpMap<string, int> plannedDefaultProductRoundsByApi, Microsoft.FSharp.Collections.FSharpList<ApiAdmissionReceipt> receipts, Microsoft.FSharp.Collections.FSharpList<ApiRoundRecord> rounds, Microsoft.FSharp.Collections.FSharpMap<int, Microsoft.FSharp.Collections.FSharpSet<string>> effectiveStimulus, Microsoft.FSharp.Core.FSharpOption<string> stallApi, Microsoft.FSharp.Core.FSharpOption<int> stallScan, Microsoft.FSharp.Core.FSharpOption<string> stallReason, Microsoft.FSharp.Collections.FSharpList<StallFinding> stall, Microsoft.FSharp.Core.FSharpOption<string> executedStSha256, Microsoft.FSharp.Collections.FSharpList<string> appliedStPatches, Microsoft.FSharp.Core.FSharpOption<OriginColdBootVerification> originVerification)
        {
            this.profileName = profile;
            this.defaultRoundCount = defaultRounds;
            this.plannedRoundsByApi = plannedDefaultRoundsByApi;
            this.plannedProductRoundsByApi = plannedDefaultProductRoundsByApi;
            this.receiptList = receipts;
            this.roundRecordList = rounds;
            this.effectiveStimulusMap = effectiveStimulus;
            this.stallApiName = stallApi;
            this.stallScanIndex = stallScan;
            this.stallReasonText = stallReason;
            this.stallFindingList = stall;
            this.executedStHash = executedStSha256;
            this.appliedPatchList = appliedStPatches;
            this.originVerificationValue = originVerification;
        }

        public override string ToString()
        {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<ApiAdmissionReport, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<ApiAdmissionReport, string>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<ApiAdmissionReport, string>, Microsoft.FSharp.Core.Unit, string, string, ApiAdmissionReport>("%+A")).Invoke(this);
        }

        public int CompareTo(ApiAdmissionReport obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    System.Collections.IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // string.CompareOrdinal compares UTF-16 code units, so "Zeta" sorts before
                    // "alpha" because uppercase letters have lower codes. Only a zero result goes
                    // on to compare the remaining fields.
                    num = string.CompareOrdinal(this.profileName, obj.profileName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // Profiles are equal here, so the rest of the order comes from the helper
                    // method. The trailing null argument is passed through to it as is.
                    return PlantFeatures.ComparisonHelpers.CompareAdmissionReportCounts(this, obj, null);
                }
                // A non-null report compared with null returns 1, so nulls sort first.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((ApiAdmissionReport)obj);
        }

        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            ApiAdmissionReport right = (ApiAdmissionReport)obj;
            if (this != null)
            {
                if ((ApiAdmissionReport)obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(this.profileName, right.profileName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    return PlantFeatures.ComparisonHelpers.CompareAdmissionReportCountsWith(comp, this, right, null);
                }
                return 1;
            }
            if ((ApiAdmissionReport)obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return PlantFeatures.ComparisonHelpers.GetAdmissionReportHashCode(comp, this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(ApiAdmissionReport obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.profileName, obj.profileName))
                    {
                        if (this.defaultRoundCount == obj.defaultRoundCount)
                        {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.plannedRoundsByApi, obj.plannedRoundsByApi))
                            {
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.plannedProductRoundsByApi, obj.plannedProductRoundsByApi))
                                {
                                    Microsoft.FSharp.Collections.FSharpList<ApiAdmissionReceipt> left = this.receiptList;
                                    Microsoft.FSharp.Collections.FSharpList<ApiAdmissionReceipt> right = obj.receiptList;
                                    // Both lists are compared with Equals(object, comp), which
                                    // walks them in parallel. Lists of different length or with
                                    // differing elements at the same position return false.
                                    if (left.Equals((object)right, comp))
                                    {
                                        Microsoft.FSharp.Collections.FSharpList<ApiRoundRecord> left2 = this.roundRecordList;
                                        Microsoft.FSharp.Collections.FSharpList<ApiRoundRecord> right2 = obj.roundRecordList;
                                        if (left2.Equals((object)right2, comp))
                                        {
                                            // Everything up to the round records matched. The
                                            // helper decides equality for the remaining fields
                                            // using the same comparer.
                                            return PlantFeatures.ComparisonHelpers.AdmissionReportEqualsWithComparer(this, obj, comp, null);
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
            // Reached only when this is null. The result is true only if obj is null as well.
            return !(obj != null);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            ApiAdmissionReport apiAdmissionReport = obj as ApiAdmissionReport;
            if (apiAdmissionReport != null)
            {
                return this.Equals(apiAdmissionReport, comp);
            }
            return false;
        }

        public bool Equals(ApiAdmissionReport obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.profileName, obj.profileName))
                    {
                        if (this.defaultRoundCount == obj.defaultRoundCount)
                        {
                            // The ER form of F# generic equality treats NaN as equal to itself. It
                            // makes no difference for these int-valued maps, but it sets the
                            // equivalence-relation behaviour this overload uses.
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpMap<string, int>>(this.plannedRoundsByApi, obj.plannedRoundsByApi))
                            {
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpMap<string, int>>(this.plannedProductRoundsByApi, obj.plannedProductRoundsByApi))
                                {
                                    // The helper is given both reports and decides equality for
                                    // the fields not checked above.
                                    return PlantFeatures.ComparisonHelpers.AdmissionReportEquals(this, obj, null);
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
            return !(obj != null);
        }

        public sealed override bool Equals(object obj)
        {
            ApiAdmissionReport apiAdmissionReport = obj as ApiAdmissionReport;
            if (apiAdmissionReport != null)
            {
                return this.Equals(apiAdmissionReport);
            }
            return false;
        }
    }

    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)2)]
    public sealed class JointFrameState : System.IEquatable<JointFrameState>, System.Collections.IStructuralEquatable, System.IComparable<JointFrameState>, System.IComparable, System.Collections.IStructuralComparable
    {
        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal string phaseName;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal double alphaValue;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal double qValue;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal double qCommittedValue;

        [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
        internal Microsoft.FSharp.Collections.FSharpList<double> stationPositions;

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 0)]
        public string Phase
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.phaseName;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 1)]
        public double Alpha
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.alphaValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 2)]
        public double Q
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.qValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 3)]
        public double QCommitted
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.qCommittedValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute((Microsoft.FSharp.Core.SourceConstructFlags)4, 4)]
        public Microsoft.FSharp.Collections.FSharpList<double> StationPosition
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.stationPositions;
            }
        }

        [System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute((System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)1632, typeof(JointFrameState))]
        public JointFrameState(string phase, double alpha, double q, double qCommitted, Microsoft.FSharp.Collections.FSharpList<double> stationPosition)
        {
            this.phaseName = phase;
            this.alphaValue = alpha;
            this.qValue = q;
            this.qCommittedValue = qCommitted;
            this.stationPositions = stationPosition;
        }

        public override string ToString()
        {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<JointFrameState, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<JointFrameState, string>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<JointFrameState, string>, Microsoft.FSharp.Core.Unit, string, string, JointFrameState>("%+A")).Invoke(this);
        }

        public int CompareTo(JointFrameState obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    int num2;
                    System.Collections.IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    num = string.CompareOrdinal(this.phaseName, obj.phaseName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // The first three tests settle every ordinary pair of doubles. When none of
                    // them holds, at least one alpha is NaN, and the pair goes to F# generic
                    // comparison. For example, alphas 0.5 and 0.7 give -1 directly, while 0.5 and
                    // NaN reach the intrinsic comparison.
                    num2 = ((this.alphaValue < obj.alphaValue) ? (-1) : ((this.alphaValue > obj.alphaValue) ? 1 : ((this.alphaValue == obj.alphaValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, this.alphaValue, obj.alphaValue))));
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // Phase and alpha are equal, so the helper compares the remaining fields.
                    return PlantFeatures.ComparisonHelpers.CompareJointFrameStates(this, obj, null);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((JointFrameState)obj);
        }

        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            JointFrameState right = (JointFrameState)obj;
            if (this != null)
            {
                if ((JointFrameState)obj != null)
                {
                    int num;
                    int num2;
                    num = string.CompareOrdinal(this.phaseName, right.phaseName);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // The ==, < and > tests handle normal numbers without calling the comparer.
                    // The supplied comp is used only for the NaN case.
                    num2 = ((this.alphaValue < right.alphaValue) ? (-1) : ((this.alphaValue > right.alphaValue) ? 1 : ((this.alphaValue == right.alphaValue) ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.alphaValue, right.alphaValue))));
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // The helper receives the caller's comparer so that nested values stay
                    // consistent with the fields compared above.
                    return PlantFeatures.ComparisonHelpers.CompareJointFrameStatesWithComparer(comp, this, right, null);
                }
                return 1;
            }
            if ((JointFrameState)obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // Each step adds a fixed constant to the field hash plus a mix of the previous
                // value shifted left by 6 and right by 2. Starting from 0, a list hash of 5 gives
                // -1640531527 + 5 = -1640531522. Integer overflow wraps because the arithmetic is
                // unchecked.
                hash = -1640531527 + (this.stationPositions.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                // The doubles are hashed through the supplied comparer, so the comparer decides
                // how values such as NaN or -0.0 hash.
                hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.qCommittedValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.qValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.alphaValue) + ((hash << 6) + (hash >> 2)));
                string phase = this.phaseName;
                // A null phase adds 0 instead of throwing. A non-null phase uses
                // string.GetHashCode, so the result is not guaranteed to stay the same across
                // processes.
                int phaseHash = (phase == null) ? 0 : phase.GetHashCode();
                // The phase is folded in last, so it has the least mixing applied to it before the
                // result is returned.
                hash = -1640531527 + (phaseHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(JointFrameState obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.phaseName, obj.phaseName))
                    {
                        if (this.alphaValue == obj.alphaValue)
                        {
                            if (this.qValue == obj.qValue)
                            {
                                if (this.qCommittedValue == obj.qCommittedValue)
                                {
                                    Microsoft.FSharp.Collections.FSharpList<double> left = this.stationPositions;
                                    Microsoft.FSharp.Collections.FSharpList<double> right = obj.stationPositions;
                                    // The final result is the element-by-element equality of the
                                    // station lists under the given comparer, so lists of
                                    // different length are unequal.
                                    return left.Equals((object)right, comp);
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
            return !(obj != null);
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            JointFrameState jointFrameState = this;
            JointFrameState jointFrameState2 = obj as JointFrameState;
            if (jointFrameState2 != null)
            {
                return jointFrameState.Equals(jointFrameState2, comp);
            }
            return false;
        }

        public bool Equals(JointFrameState obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // The trailing null argument is passed to the helper unchanged.
                    return PlantFeatures.ComparisonHelpers.JointFrameStateEquals(this, obj, null);
                }
                return false;
            }
            return !(obj != null);
        }

        public sealed override bool Equals(object obj)
        {
            JointFrameState jointFrameState = obj as JointFrameState;
            if (jointFrameState != null)
            {
                return this.Equals(jointFrameState);
            }
            return false;
        }
    }
}
#nullable disable
