/*
 * Holds two record types whose values are set once in their constructors and read back through
 * getters. Each type supplies structural ordering, equality, hashing and "%+A" text output.
 * Ordering and equality test the leading keys inline and stop at the first difference. The fields
 * after those are handed to helper methods on QualityDppCorrelation, which receive the caller's
 * comparer when one is given. When no comparer is passed, F#'s generic comparers are used. The
 * step record hashes all of its fields in place, while the rank record passes its whole hash to a
 * helper.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class QualityDppCorrelation
{
    public sealed partial class EvaluatedGenealogyStep : global::System.IEquatable<global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Tells the trimmer to keep every field and property of the type whenever this constructor
        /// is kept. ToString's "%+A" printing reaches those members by reflection.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(QualityDppCorrelation.EvaluatedGenealogyStep))]
        public EvaluatedGenealogyStep(int stepOrder, string workId, string qualifiedWorkId, int cycleIndex, global::Melronor.Codegen.QualityDppCorrelation.RvelteriaMode rvelteriaMode, double nominalDurationMs, double watchdogMs, double observedDurationMs, global::Microsoft.FSharp.Core.FSharpOption<double> offDelayMsOpt, global::Microsoft.FSharp.Core.FSharpOption<double> moveDurationMsOpt, global::Microsoft.FSharp.Core.FSharpOption<double> sensorSkewMsOpt, int chatterCount, double entropyOff, double entropyMove, double entropySkew, double entropyMicro, double totalSoftEntropy, double softOmegaIntegrity, string dominantComponent, bool microStopRetry, int faultCode, bool stepSuspectHold, global::Microsoft.FSharp.Core.FSharpOption<string> stepHoldReasonOpt, string evidenceUri)
        {
            // Each argument is stored as given, with no validation. Null strings, None options and
            // NaN doubles are all kept, and the ordering, equality and hashing code below must
            // cope with each of them.
            this.StepOrder2 = stepOrder;
            this.WorkId2 = workId;
            this.QualifiedWorkId2 = qualifiedWorkId;
            this.CycleIndex2 = cycleIndex;
            this.RvelteriaModeValue = rvelteriaMode;
            this.NominalDurationMs2 = nominalDurationMs;
            this.WatchdogMs2 = watchdogMs;
            this.ObservedDurationMs2 = observedDurationMs;
            this.OffDelayMsOpt2 = offDelayMsOpt;
            this.MoveDurationMsOpt2 = moveDurationMsOpt;
            this.SensorSkewMsOpt2 = sensorSkewMsOpt;
            this.ChatterCount2 = chatterCount;
            this.EntropyOff2 = entropyOff;
            this.EntropyMove2 = entropyMove;
            this.EntropySkew2 = entropySkew;
            this.EntropyMicro2 = entropyMicro;
            this.TotalSoftEntropy2 = totalSoftEntropy;
            this.SoftOmegaIntegrity2 = softOmegaIntegrity;
            this.DominantComponent2 = dominantComponent;
            this.MicroStopRetry2 = microStopRetry;
            this.FaultCode2 = faultCode;
            this.StepSuspectHold2 = stepSuspectHold;
            this.StepHoldReasonValue = stepHoldReasonOpt;
            this.EvidenceUriValue = evidenceUri;
        }

        /// <summary>
        /// The 22 is this value's zero-based position among the constructor's 24 parameters. F#
        /// record reflection and "%+A" output list the fields by these indices, so they must stay
        /// in step with the constructor.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
        public global::Microsoft.FSharp.Core.FSharpOption<string> StepHoldReasonOpt
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.StepHoldReasonValue;
            }
        }

        /// <summary>
        /// Index 23 makes this the last record field. It is also the first value folded into
        /// GetHashCode(comp).
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 23)]
        public string EvidenceUri
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.EvidenceUriValue;
            }
        }

        public override string ToString()
        {
            // Prints the record with F#'s "%+A" specifier, which writes each field name with its
            // value. A new format object is built on every call.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Steps are ordered by StepOrder, then WorkId, QualifiedWorkId, CycleIndex and
        /// RvelteriaMode, with the remaining fields compared after that. Changing this order
        /// changes the result of every sort over steps.
        /// </summary>
        public int CompareTo(global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep obj)
        {
            // Null ordering: a step sorts after null (1), null sorts before a step (-1), and two
            // nulls tie (0).
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    global::System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = this.StepOrder2;
                    int num3 = obj.StepOrder2;
                    // Maps the int comparison to -1, 0 or 1 without subtracting, so extreme values
                    // cannot overflow. StepOrder 3 against 7 gives 0 - 1 = -1. int.MinValue
                    // against 1 still gives -1, whereas plain subtraction would wrap to a positive
                    // number.
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    // Ordinal comparison by UTF-16 code unit, so "B" (66) sorts before "a" (97)
                    // whatever the culture, and a null WorkId sorts before any string. The result
                    // can be any negative or positive int, which is why only its sign is tested.
                    num2 = string.CompareOrdinal(this.WorkId2, obj.WorkId2);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    // QualifiedWorkId decides only between steps whose StepOrder and WorkId both
                    // tie, using the same ordinal rule.
                    num3 = string.CompareOrdinal(this.QualifiedWorkId2, obj.QualifiedWorkId2);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num4;
                    num2 = this.CycleIndex2;
                    num3 = obj.CycleIndex2;
                    // CycleIndex is the fourth key, reached only when the three keys above tie.
                    // Two steps with StepOrder 2 and the same ids, but cycle indices 0 and 1,
                    // compare as 0 - 1 = -1.
                    num4 = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    if (num4 > 0)
                    {
                        return num4;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    global::Melronor.Codegen.QualityDppCorrelation.RvelteriaMode rvelteriaMode = this.RvelteriaModeValue;
                    global::Melronor.Codegen.QualityDppCorrelation.RvelteriaMode rvelteriaMode2 = obj.RvelteriaModeValue;
                    // RvelteriaMode is compared with LanguagePrimitives.GenericComparer. The
                    // overload that takes a comparer uses the caller's comparer here instead.
                    num2 = rvelteriaMode.CompareTo(rvelteriaMode2, genericComparer);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    // A negative RvelteriaMode result returns early. A zero or positive result is
                    // passed to CompareGenealogyStepRest together with the pair, so that helper
                    // must handle a positive value as well as a tie.
                    return QualityDppCorrelation.CompareGenealogyStepRest(this, obj, num2, null);
                }
                // Reached when obj is null: this step sorts after it.
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // Uses a direct cast, not "as": a non-step object throws InvalidCastException. Null
            // casts to a null step and therefore yields 1.
            return this.CompareTo((EvaluatedGenealogyStep)obj);
        }

        /// <summary>
        /// This must keep the same key order as CompareTo(EvaluatedGenealogyStep). The only
        /// difference is that the supplied comparer is used for RvelteriaMode and the remaining
        /// fields.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast throws InvalidCastException for any object that is not an
            // EvaluatedGenealogyStep. Null passes through and is handled by the branches below.
            global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep evaluatedGenealogyStep = (global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep)obj;
            if (this != null)
            {
                if ((global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep)obj != null)
                {
                    int num;
                    int num2 = this.StepOrder2;
                    int num3 = evaluatedGenealogyStep.StepOrder2;
                    // StepOrder, WorkId, QualifiedWorkId and CycleIndex are compared exactly as in
                    // the typed overload and never use comp. A custom comparer therefore cannot
                    // change how these four keys order.
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num2 = string.CompareOrdinal(this.WorkId2, evaluatedGenealogyStep.WorkId2);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    num3 = string.CompareOrdinal(this.QualifiedWorkId2, evaluatedGenealogyStep.QualifiedWorkId2);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    int num4;
                    num2 = this.CycleIndex2;
                    num3 = evaluatedGenealogyStep.CycleIndex2;
                    num4 = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num4 < 0)
                    {
                        return num4;
                    }
                    if (num4 > 0)
                    {
                        return num4;
                    }
                    global::Melronor.Codegen.QualityDppCorrelation.RvelteriaMode rvelteriaMode = this.RvelteriaModeValue;
                    global::Melronor.Codegen.QualityDppCorrelation.RvelteriaMode rvelteriaMode2 = evaluatedGenealogyStep.RvelteriaModeValue;
                    num2 = rvelteriaMode.CompareTo(rvelteriaMode2, comp);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    // As in the typed overload, a zero or positive RvelteriaMode result is passed
                    // on with comp rather than returned.
                    return QualityDppCorrelation.CompareGenealogyStepRestWithComparer(comp, this, evaluatedGenealogyStep, num2, null);
                }
                // Null obj: this step sorts after it, matching the typed overload.
                return 1;
            }
            else if ((global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hashes all 24 fields. Doubles, options and RvelteriaMode go through comp, while strings,
        /// ints and bools are hashed directly and ignore it. Any field added to the record has to
        /// be folded in here as well, or steps that differ only in that field will collide.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                // The fold runs from EvidenceUri back to StepOrder, the reverse of the
                // constructor's order, starting from 0.
                int num = 0;
                // A null string contributes 0. String hashes in .NET are randomized per process,
                // so this result differs between runs and must not be stored or shared across
                // processes.
                int num2 = (this.EvidenceUriValue == null) ? 0 : this.EvidenceUriValue.GetHashCode();
                // Combining step. With num at 0 and a null EvidenceUri, this gives -1640531527 + 0
                // + (0 + 0) = -1640531527. Later steps shift the running value left by 6 and
                // arithmetically right by 2 before adding. Overflow wraps in C#'s default
                // unchecked context, so the position of each field affects the result.
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                // The option goes through F#'s generic hash with comp, which handles the None case
                // itself, so there is no null test here.
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.StepHoldReasonValue);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                // Bools contribute 1 for true and 0 for false.
                num2 = this.StepSuspectHold2 ? 1 : 0;
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                // Ints enter the fold as their own value; a FaultCode of 5 adds 5 before the next
                // mixing step.
                num2 = this.FaultCode2;
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = this.MicroStopRetry2 ? 1 : 0;
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = (this.DominantComponent2 == null) ? 0 : this.DominantComponent2.GetHashCode();
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                // Doubles are hashed through comp rather than double.GetHashCode, so a
                // caller-supplied comparer decides their contribution.
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.SoftOmegaIntegrity2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.TotalSoftEntropy2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.EntropyMicro2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.EntropySkew2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.EntropyMove2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.EntropyOff2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = this.ChatterCount2;
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                // The three optional durations are hashed through comp in the same way as the
                // doubles.
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(comp, this.SensorSkewMsOpt2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(comp, this.MoveDurationMsOpt2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<double>>(comp, this.OffDelayMsOpt2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.ObservedDurationMs2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.WatchdogMs2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.NominalDurationMs2);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                // RvelteriaMode hashes itself with the same comp.
                num2 = this.RvelteriaModeValue.GetHashCode(comp);
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = this.CycleIndex2;
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                // The leading sort keys, QualifiedWorkId, WorkId and StepOrder, are folded in
                // last. StepOrder is added without any later shifting.
                num2 = (this.QualifiedWorkId2 == null) ? 0 : this.QualifiedWorkId2.GetHashCode();
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = (this.WorkId2 == null) ? 0 : this.WorkId2.GetHashCode();
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                num2 = this.StepOrder2;
                num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // The default hash is the comparer-based hash, with F#'s generic equality comparer as
            // comp.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Tests the leading keys inline in sort order and returns false at the first difference.
        /// It then checks the two duration doubles and passes the remaining fields, with comp, to
        /// EqualsGenealogyStepRestWithComparer.
        /// </summary>
        public bool Equals(global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.StepOrder2 == obj.StepOrder2)
                    {
                        // Static string.Equals is ordinal and case-sensitive, and treats two null
                        // ids as equal.
                        if (string.Equals(this.WorkId2, obj.WorkId2))
                        {
                            if (string.Equals(this.QualifiedWorkId2, obj.QualifiedWorkId2))
                            {
                                if (this.CycleIndex2 == obj.CycleIndex2)
                                {
                                    global::Melronor.Codegen.QualityDppCorrelation.RvelteriaMode rvelteriaMode = this.RvelteriaModeValue;
                                    global::Melronor.Codegen.QualityDppCorrelation.RvelteriaMode rvelteriaMode2 = obj.RvelteriaModeValue;
                                    // RvelteriaMode equality uses the caller's comp here, unlike
                                    // the typed Equals further down.
                                    if (rvelteriaMode.Equals(rvelteriaMode2, comp))
                                    {
                                        // Doubles here are compared with ==, so a NaN in
                                        // NominalDurationMs or WatchdogMs makes the steps unequal
                                        // even when both sides hold NaN. The typed Equals treats
                                        // two NaNs as equal instead.
                                        if (this.NominalDurationMs2 == obj.NominalDurationMs2)
                                        {
                                            if (this.WatchdogMs2 == obj.WatchdogMs2)
                                            {
                                                return QualityDppCorrelation.EqualsGenealogyStepRestWithComparer(this, obj, comp, null);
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
                // Reached when obj is null while this step is not.
                return false;
            }
            else if (obj != null)
            {
                return false;
            }
            return true;
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep evaluatedGenealogyStep = this;
            // Uses "as", so a null or non-step argument gives false instead of throwing, unlike
            // CompareTo(object, IComparer).
            global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep evaluatedGenealogyStep2 = obj as global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep;
            if (evaluatedGenealogyStep2 != null)
            {
                return evaluatedGenealogyStep.Equals(evaluatedGenealogyStep2, comp);
            }
            return false;
        }

        public bool Equals(global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.StepOrder2 == obj.StepOrder2)
                    {
                        if (string.Equals(this.WorkId2, obj.WorkId2))
                        {
                            if (string.Equals(this.QualifiedWorkId2, obj.QualifiedWorkId2))
                            {
                                if (this.CycleIndex2 == obj.CycleIndex2)
                                {
                                    // No comparer is passed to this overload, so RvelteriaMode
                                    // uses its own Equals.
                                    if (this.RvelteriaModeValue.Equals(obj.RvelteriaModeValue))
                                    {
                                        double num = this.NominalDurationMs2;
                                        double num2 = obj.NominalDurationMs2;
                                        bool flag;
                                        // NaN-aware test. Equal values match. Otherwise num != num
                                        // is true only when num is NaN, and then the result is
                                        // true only if num2 is also NaN. NaN vs NaN gives true,
                                        // NaN vs 1.0 gives false, and 2.0 vs 2.0 gives true.
                                        if (num == num2)
                                        {
                                            flag = true;
                                        }
                                        else if (num != num)
                                        {
                                            flag = !(num2 == num2);
                                        }
                                        else
                                        {
                                            flag = false;
                                        }
                                        if (flag)
                                        {
                                            // Unlike the comparer overload, WatchdogMs is not
                                            // checked inline here. Every field after
                                            // NominalDurationMs is left to
                                            // EqualsGenealogyStepRest.
                                            return QualityDppCorrelation.EqualsGenealogyStepRest(this, obj, null);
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
            else if (obj != null)
            {
                return false;
            }
            return true;
        }

        public sealed override bool Equals(object obj)
        {
            // Null and objects of other types give false. A step is passed on to the typed,
            // NaN-aware Equals.
            global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep evaluatedGenealogyStep = obj as global::Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep;
            if (evaluatedGenealogyStep != null)
            {
                return this.Equals(evaluatedGenealogyStep);
            }
            return false;
        }
    }

    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class CulpritWorkRank : global::System.IEquatable<global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The backing fields are internal and hidden from the debugger, which shows the read-only
        /// properties instead. RankNumber is the first sort key and the first equality test.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int RankNumber;

        /// <summary>
        /// WorkKey is the second and last key compared inline. Ties on both keys go to
        /// CompareCulpritRankRest.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string WorkKey;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string QualifiedWorkKey;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int ParticipatedProductTotal;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int NgProductTotal;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int OkProductTotal;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int SpcWarnProductTotal;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int RegimeTotal;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double OkSoftOmegaMean;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double NgSoftOmegaMean;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal double StratifiedNgImpact;

        /// <summary>
        /// An F# option, so None and Some 0.0 are different values. Equality and ordering keep a
        /// missing correlation distinct from a zero one.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::Microsoft.FSharp.Core.FSharpOption<double> SpcZScoreCorrelation;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int MicroStopTotal;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int FaultTotal;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string DominantEntropyName;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string MaintenanceActionText;

        /// <summary>
        /// Field indices 0 to 15 follow the constructor's parameter order. F# record reflection and
        /// "%+A" output list the fields in this order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public int Rank
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.RankNumber;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string WorkId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.WorkKey;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string QualifiedWorkId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.QualifiedWorkKey;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public int ParticipatedProductCount
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ParticipatedProductTotal;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public int NgProductCount
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.NgProductTotal;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public int OkProductCount
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.OkProductTotal;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public int SpcWarnProductCount
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.SpcWarnProductTotal;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public int RegimeCount
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.RegimeTotal;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public double MeanSoftOmegaOk
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.OkSoftOmegaMean;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public double MeanSoftOmegaNg
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.NgSoftOmegaMean;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
        public double StratifiedQualityNgImpactIndex
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.StratifiedNgImpact;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
        public global::Microsoft.FSharp.Core.FSharpOption<double> SpcZScoreCorrelationOpt
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.SpcZScoreCorrelation;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
        public int MicroStopCount
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.MicroStopTotal;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
        public int FaultCount
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.FaultTotal;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
        public string DominantEntropyComponent
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.DominantEntropyName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
        public string RecommendedMaintenanceAction
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.MaintenanceActionText;
            }
        }

        /// <summary>
        /// Keeps this type's fields and properties when the constructor survives trimming, because
        /// ToString's "%+A" printing reads them by reflection.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(QualityDppCorrelation.CulpritWorkRank))]
        public CulpritWorkRank(int rank, string workId, string qualifiedWorkId, int participatedProductCount, int ngProductCount, int okProductCount, int spcWarnProductCount, int regimeCount, double meanSoftOmegaOk, double meanSoftOmegaNg, double stratifiedQualityNgImpactIndex, global::Microsoft.FSharp.Core.FSharpOption<double> spcZScoreCorrelationOpt, int microStopCount, int faultCount, string dominantEntropyComponent, string recommendedMaintenanceAction)
        {
            // Values are stored as given. No count or mean is range-checked, so negative counts or
            // NaN means pass through unchanged.
            this.RankNumber = rank;
            this.WorkKey = workId;
            this.QualifiedWorkKey = qualifiedWorkId;
            this.ParticipatedProductTotal = participatedProductCount;
            this.NgProductTotal = ngProductCount;
            this.OkProductTotal = okProductCount;
            this.SpcWarnProductTotal = spcWarnProductCount;
            this.RegimeTotal = regimeCount;
            this.OkSoftOmegaMean = meanSoftOmegaOk;
            this.NgSoftOmegaMean = meanSoftOmegaNg;
            this.StratifiedNgImpact = stratifiedQualityNgImpactIndex;
            this.SpcZScoreCorrelation = spcZScoreCorrelationOpt;
            this.MicroStopTotal = microStopCount;
            this.FaultTotal = faultCount;
            this.DominantEntropyName = dominantEntropyComponent;
            this.MaintenanceActionText = recommendedMaintenanceAction;
        }

        public override string ToString()
        {
            // Same "%+A" formatting as the step record, printing each field name with its value.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by Rank, then by WorkId ordinally, then passes the remaining fields to
        /// CompareCulpritRankRest. Null sorts before any rank, and two nulls tie.
        /// </summary>
        public int CompareTo(global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    global::System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = this.RankNumber;
                    int num3 = obj.RankNumber;
                    // Rank 2 against rank 1 gives 1 - 0 = 1, so an ascending sort puts lower ranks
                    // first. There is no subtraction, so extreme ranks cannot overflow.
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    // Rank ties fall to the ordinal WorkId comparison. Its result can be any
                    // negative or positive int, so only its sign matters.
                    num2 = string.CompareOrdinal(this.WorkKey, obj.WorkKey);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return QualityDppCorrelation.CompareCulpritRankRest(this, obj, null);
                }
                // Reached when obj is null: this rank sorts after it.
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // Throws InvalidCastException for an argument of another type; null yields 1.
            return this.CompareTo((CulpritWorkRank)obj);
        }

        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast throws for a non-rank argument. Rank and WorkId ignore comp, and comp
            // reaches only the fields handled by CompareCulpritRankRestWithComparer.
            global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank culpritWorkRank = (global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank)obj;
            if (this != null)
            {
                if ((global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank)obj != null)
                {
                    int num;
                    int num2 = this.RankNumber;
                    int num3 = culpritWorkRank.RankNumber;
                    num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    num2 = string.CompareOrdinal(this.WorkKey, culpritWorkRank.WorkKey);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return QualityDppCorrelation.CompareCulpritRankRestWithComparer(comp, this, culpritWorkRank, null);
                }
                return 1;
            }
            else if ((global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank)obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                // The whole hash comes from HashCulpritRankWithComparer with the caller's comp.
                // That helper must cover every field Equals compares, or equal ranks could hash
                // differently.
                return QualityDppCorrelation.HashCulpritRankWithComparer(comp, this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // The default hash uses F#'s generic equality comparer as comp.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Tests Rank, both ids and the four product counts inline, returning false at the first
        /// mismatch. The remaining fields are passed, with comp, to
        /// EqualsCulpritRankRestWithComparer.
        /// </summary>
        public bool Equals(global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.RankNumber == obj.RankNumber)
                    {
                        // Ordinal, case-sensitive string equality, under which two null ids are
                        // equal.
                        if (string.Equals(this.WorkKey, obj.WorkKey))
                        {
                            if (string.Equals(this.QualifiedWorkKey, obj.QualifiedWorkKey))
                            {
                                if (this.ParticipatedProductTotal == obj.ParticipatedProductTotal)
                                {
                                    if (this.NgProductTotal == obj.NgProductTotal)
                                    {
                                        if (this.OkProductTotal == obj.OkProductTotal)
                                        {
                                            if (this.SpcWarnProductTotal == obj.SpcWarnProductTotal)
                                            {
                                                return QualityDppCorrelation.EqualsCulpritRankRestWithComparer(this, obj, comp, null);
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
            else if (obj != null)
            {
                return false;
            }
            return true;
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank culpritWorkRank = this;
            // Uses "as", so a null or non-rank argument gives false without throwing.
            global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank culpritWorkRank2 = obj as global::Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank;
            if (culpritWorkRank2 != null)
            {
                return culpritWorkRank.Equals(culpritWorkRank2, comp);
            }
            return false;
        }
    }
}
