/*
 * Gives FmeaRow and SafetyFmeaAndFatPackage records ordering, hashing and two kinds of equality,
 * and fills three fixed string lists once when the class is first used. Each ordering is a chain
 * of helpers. A helper compares a few fields in a set order, returns at the first difference and
 * otherwise calls the next helper, so the whole chain acts as one field-by-field comparison. The
 * "Tail" helpers take the previous helper's result as n and only continue when n is zero. The
 * hashes fold fields in the reverse of that order. For doubles, the Equal methods treat NaN as
 * unequal to itself, while the Equivalent methods treat two NaNs as equal.
 */
using System.Collections;
using System.Diagnostics;
using FSharpList = Microsoft.FSharp.Collections.FSharpList<string>;

#nullable disable
namespace CycleTimeReport
{
    internal static class FmeaComparison
    {
        /// <summary>
        /// Hidden from debugger variable windows. Assigned once in the static constructor, so it is
        /// built before any member of the class is first used.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList TestResultStates;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList ConstructKinds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList SafetyRequirementColumns;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int RowCounter;

        /// <summary>
        /// Last link of the row chain used by CompareFmeaRowsByIdentity. It finishes with
        /// residualDetection, residualRpn and rpnReductionPct. The Unit parameter carries no data,
        /// and internal callers pass null.
        /// </summary>
        internal static int CompareFmeaRowTail(
          Melronor.Export.TimingSafetyDiag.FmeaRow @this,
          Melronor.Export.TimingSafetyDiag.FmeaRow obj,
          int n,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            // The caller has already returned any negative result, so n is zero or positive here.
            // Positive means the order is already decided; zero means the comparison goes on to
            // the fields below.
            if (n > 0)
                return n;
            int residualDetection = @this.residualDetection;
            int residualDetection2 = obj.residualDetection;
            // The sign trick gives -1, 0 or 1 without subtracting, so extreme values cannot
            // overflow. For example, 3 against 7 gives 0 - 1 = -1.
            int num1 = (residualDetection > residualDetection2 ? 1 : 0) - (residualDetection < residualDetection2 ? 1 : 0);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int residualRpn = @this.residualRpn;
            int residualRpn2 = obj.residualRpn;
            int num2 = (residualRpn > residualRpn2 ? 1 : 0) - (residualRpn < residualRpn2 ? 1 : 0);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            // This path has no comparer parameter, so NaN cases use the global generic comparer
            // instead of one supplied by the caller.
            IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            double rpnReductionPct = @this.rpnReductionPct;
            double rpnReductionPct2 = obj.rpnReductionPct;
            if (rpnReductionPct < rpnReductionPct2)
                return -1;
            if (rpnReductionPct > rpnReductionPct2)
                return 1;
            // The fallback is reached only when neither < nor > nor == holds, which means at least
            // one value is NaN. How NaN sorts is then up to the comparer.
            return rpnReductionPct == rpnReductionPct2 ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, rpnReductionPct, rpnReductionPct2);
        }

        /// <summary>
        /// Middle link of the comparer-free row chain. It compares initialDetection, initialRpn,
        /// mitigationMechanism and residualOccurrence, then passes the residualOccurrence result on
        /// to CompareFmeaRowTail.
        /// </summary>
        internal static int CompareFmeaRowsByCoverage(
          Melronor.Export.TimingSafetyDiag.FmeaRow @this,
          Melronor.Export.TimingSafetyDiag.FmeaRow obj,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            int initialDetection = @this.initialDetection;
            int initialDetection2 = obj.initialDetection;
            int num1 = (initialDetection > initialDetection2 ? 1 : 0) - (initialDetection < initialDetection2 ? 1 : 0);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int initialRpn = @this.initialRpn;
            int initialRpn2 = obj.initialRpn;
            int num2 = (initialRpn > initialRpn2 ? 1 : 0) - (initialRpn < initialRpn2 ? 1 : 0);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            // CompareOrdinal compares by character code and sorts null before any string. Its
            // result can be any negative or positive number, so only its sign is checked.
            int num3 = string.CompareOrdinal(@this.mitigationMechanism, obj.mitigationMechanism);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            int residualOccurrence = @this.residualOccurrence;
            int residualOccurrence2 = obj.residualOccurrence;
            int num4 = (residualOccurrence > residualOccurrence2 ? 1 : 0) - (residualOccurrence < residualOccurrence2 ? 1 : 0);
            if (num4 < 0)
                return num4;
            // Only zero or a positive num4 gets here. Positive results come straight back from the
            // tail, and zero lets the tail compare its own fields.
            return CompareFmeaRowTail(@this, obj, num4, null);
        }

        /// <summary>
        /// Entry point of the comparer-free row order: hazardCategory, then ds2Construct, severity
        /// and initialOccurrence, then the fields handled by CompareFmeaRowsByCoverage and the
        /// tail. failureModeId is not part of this chain.
        /// </summary>
        internal static int CompareFmeaRowsByIdentity(
          Melronor.Export.TimingSafetyDiag.FmeaRow @this,
          Melronor.Export.TimingSafetyDiag.FmeaRow obj,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            int num1 = string.CompareOrdinal(@this.hazardCategory, obj.hazardCategory);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = string.CompareOrdinal(@this.ds2Construct, obj.ds2Construct);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int severity = @this.severity;
            int severity2 = obj.severity;
            int num3 = (severity > severity2 ? 1 : 0) - (severity < severity2 ? 1 : 0);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            int initialOccurrence = @this.initialOccurrence;
            int initialOccurrence2 = obj.initialOccurrence;
            int num4 = (initialOccurrence > initialOccurrence2 ? 1 : 0) - (initialOccurrence < initialOccurrence2 ? 1 : 0);
            if (num4 < 0)
                return num4;
            if (num4 > 0)
                return num4;
            // Reached only when all four fields above are equal.
            return CompareFmeaRowsByCoverage(@this, obj, null);
        }

        /// <summary>
        /// Last link of the comparer-taking row chain. It compares residualOccurrence,
        /// residualDetection, residualRpn and rpnReductionPct. The caller's comparer is used only
        /// for the NaN case of the double.
        /// </summary>
        internal static int CompareFmeaRowMetrics(
          IComparer comp,
          Melronor.Export.TimingSafetyDiag.FmeaRow @this,
          Melronor.Export.TimingSafetyDiag.FmeaRow objTemp,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            int residualOccurrence = @this.residualOccurrence;
            int residualOccurrence2 = objTemp.residualOccurrence;
            int num1 = (residualOccurrence > residualOccurrence2 ? 1 : 0) - (residualOccurrence < residualOccurrence2 ? 1 : 0);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int residualDetection = @this.residualDetection;
            int residualDetection2 = objTemp.residualDetection;
            int num2 = (residualDetection > residualDetection2 ? 1 : 0) - (residualDetection < residualDetection2 ? 1 : 0);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int residualRpn = @this.residualRpn;
            int residualRpn2 = objTemp.residualRpn;
            int num3 = (residualRpn > residualRpn2 ? 1 : 0) - (residualRpn < residualRpn2 ? 1 : 0);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            double rpnReductionPct = @this.rpnReductionPct;
            double rpnReductionPct2 = objTemp.rpnReductionPct;
            if (rpnReductionPct < rpnReductionPct2)
                return -1;
            if (rpnReductionPct > rpnReductionPct2)
                return 1;
            // When either percentage is NaN, the result comes from the comparer passed in by
            // CompareFmeaRowObjects.
            return rpnReductionPct == rpnReductionPct2 ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, rpnReductionPct, rpnReductionPct2);
        }

        /// <summary>
        /// Middle link of the comparer-taking chain. It compares initialOccurrence,
        /// initialDetection, initialRpn and mitigationMechanism before handing ties to
        /// CompareFmeaRowMetrics.
        /// </summary>
        internal static int CompareFmeaRowOrdering(
          IComparer comp,
          Melronor.Export.TimingSafetyDiag.FmeaRow @this,
          Melronor.Export.TimingSafetyDiag.FmeaRow objTemp,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            int initialOccurrence = @this.initialOccurrence;
            int initialOccurrence2 = objTemp.initialOccurrence;
            int num1 = (initialOccurrence > initialOccurrence2 ? 1 : 0) - (initialOccurrence < initialOccurrence2 ? 1 : 0);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int initialDetection = @this.initialDetection;
            int initialDetection2 = objTemp.initialDetection;
            int num2 = (initialDetection > initialDetection2 ? 1 : 0) - (initialDetection < initialDetection2 ? 1 : 0);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int initialRpn = @this.initialRpn;
            int initialRpn2 = objTemp.initialRpn;
            int num3 = (initialRpn > initialRpn2 ? 1 : 0) - (initialRpn < initialRpn2 ? 1 : 0);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            int num4 = string.CompareOrdinal(@this.mitigationMechanism, objTemp.mitigationMechanism);
            if (num4 < 0)
                return num4;
            if (num4 > 0)
                return num4;
            return CompareFmeaRowMetrics(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Entry point of the full row order. It takes both the untyped obj and the typed objTemp
        /// so that a null argument can be caught before any field is read. The order is
        /// failureModeId, hazardCategory, ds2Construct and severity, then the initial fields,
        /// mitigationMechanism and the residual fields.
        /// </summary>
        internal static int CompareFmeaRowObjects(
          IComparer comp,
          Melronor.Export.TimingSafetyDiag.FmeaRow @this,
          object obj,
          Melronor.Export.TimingSafetyDiag.FmeaRow objTemp,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            // A row always sorts after null. Only the null test uses obj; every field comparison
            // below uses objTemp.
            if (obj == null)
                return 1;
            int num1 = string.CompareOrdinal(@this.failureModeId, objTemp.failureModeId);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = string.CompareOrdinal(@this.hazardCategory, objTemp.hazardCategory);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int num3 = string.CompareOrdinal(@this.ds2Construct, objTemp.ds2Construct);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            int severity = @this.severity;
            int severity2 = objTemp.severity;
            int num4 = (severity > severity2 ? 1 : 0) - (severity < severity2 ? 1 : 0);
            if (num4 < 0)
                return num4;
            if (num4 > 0)
                return num4;
            // Ties on the four identity fields go on through CompareFmeaRowOrdering and then
            // CompareFmeaRowMetrics.
            return CompareFmeaRowOrdering(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Folds twelve fields into one hash, starting from rpnReductionPct and ending with
        /// failureModeId. Each step adds the constant, the field's hash and (num &lt;&lt; 6) + (num
        /// &gt;&gt; 2) of the running value. Because of the shifts, the same values in a different
        /// order give a different hash. Arithmetic wraps on overflow, since C# is unchecked by
        /// default.
        /// </summary>
        internal static int GetFmeaRowHashCode(
          IEqualityComparer comp,
          Melronor.Export.TimingSafetyDiag.FmeaRow @this,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            int num = 0;
            // Worked step: num starts at 0, so both shifts give 0 and num becomes the constant
            // plus the hash of rpnReductionPct. The double is hashed through the caller's
            // comparer.
            num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.rpnReductionPct) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.residualRpn + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.residualDetection + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.residualOccurrence + ((num << 6) + (num >> 2)));
            string mitigationMechanism = @this.mitigationMechanism;
            // A null string adds 0, so a null field and a field whose hash is 0 add the same
            // amount.
            num = -1640531527 + ((mitigationMechanism?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.initialRpn + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.initialDetection + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.initialOccurrence + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.severity + ((num << 6) + (num >> 2)));
            string ds2Construct = @this.ds2Construct;
            num = -1640531527 + ((ds2Construct?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            string hazardCategory = @this.hazardCategory;
            num = -1640531527 + ((hazardCategory?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            string failureModeId = @this.failureModeId;
            num = -1640531527 + ((failureModeId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Strict equality: severity, the initial fields, mitigationMechanism, the residual fields
        /// and rpnReductionPct must all match. The doubles are compared with ==, so a NaN
        /// percentage never equals anything, not even another NaN.
        /// </summary>
        internal static bool FmeaRowsEqual(
          Melronor.Export.TimingSafetyDiag.FmeaRow @this,
          Melronor.Export.TimingSafetyDiag.FmeaRow obj,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            // The integer and string checks come first, and the first mismatch returns false
            // before the residual fields are read.
            if (@this.severity != obj.severity || @this.initialOccurrence != obj.initialOccurrence || @this.initialDetection != obj.initialDetection || @this.initialRpn != obj.initialRpn || !string.Equals(@this.mitigationMechanism, obj.mitigationMechanism))
                return false;
            return @this.residualOccurrence == obj.residualOccurrence && @this.residualDetection == obj.residualDetection && @this.residualRpn == obj.residualRpn && @this.rpnReductionPct == obj.rpnReductionPct;
        }

        /// <summary>
        /// Equivalence form. It checks the initial fields, mitigationMechanism, the residual fields
        /// and rpnReductionPct, but here two NaN percentages count as equal.
        /// </summary>
        internal static bool FmeaRowsEquivalent(
          Melronor.Export.TimingSafetyDiag.FmeaRow @this,
          Melronor.Export.TimingSafetyDiag.FmeaRow obj,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            if (@this.initialOccurrence != obj.initialOccurrence || @this.initialDetection != obj.initialDetection || @this.initialRpn != obj.initialRpn || !string.Equals(@this.mitigationMechanism, obj.mitigationMechanism) || @this.residualOccurrence != obj.residualOccurrence || @this.residualDetection != obj.residualDetection || @this.residualRpn != obj.residualRpn)
                return false;
            double rpnReductionPct = @this.rpnReductionPct;
            double rpnReductionPct2 = obj.rpnReductionPct;
            if (rpnReductionPct == rpnReductionPct2)
                return true;
            // x != x holds only for NaN. So this line returns true only when both values are NaN,
            // and false when just one of them is.
            return rpnReductionPct != rpnReductionPct && rpnReductionPct2 != rpnReductionPct2;
        }

        /// <summary>
        /// Last link of the comparer-free package order. It compares silAssessment and then the
        /// three lists. Each list is compared structurally, element by element, using the global
        /// generic comparer.
        /// </summary>
        internal static int CompareFmeaPackageTail(
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage @this,
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage obj,
          int n,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            // CompareFmeaPackagesByScore passes only zero or positive values. A positive value
            // ends the comparison here, and zero continues it.
            if (n > 0)
                return n;
            int num1 = string.CompareOrdinal(@this.silAssessment, obj.silAssessment);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FmeaRow> left = @this.fmeaRows;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FmeaRow> right = obj.fmeaRows;
            // The row lists are compared element by element, so each pair of rows is ordered by
            // the row comparison methods above.
            int num2 = left.CompareTo((object)right, genericComparer);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            IComparer genericComparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            Microsoft.FSharp.Collections.FSharpList<string> warnings = @this.unmitigatedOpenLoopWarnings;
            Microsoft.FSharp.Collections.FSharpList<string> warnings2 = obj.unmitigatedOpenLoopWarnings;
            int num3 = warnings.CompareTo((object)warnings2, genericComparer2);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            IComparer genericComparer3 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FatSatStage> checklist = @this.fatSatChecklist;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FatSatStage> checklist2 = obj.fatSatChecklist;
            // The checklist is the last field in this order, so its result is returned as it is.
            return checklist.CompareTo((object)checklist2, genericComparer3);
        }

        /// <summary>
        /// Entry point of the comparer-free package order: maxInitialRpn, maxResidualRpn and
        /// averageRpnReductionPct, then the fields in CompareFmeaPackageTail. serviceId and
        /// standard are not part of this chain.
        /// </summary>
        internal static int CompareFmeaPackagesByScore(
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage @this,
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage obj,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            int maxInitialRpn = @this.maxInitialRpn;
            int maxInitialRpn2 = obj.maxInitialRpn;
            int num1 = (maxInitialRpn > maxInitialRpn2 ? 1 : 0) - (maxInitialRpn < maxInitialRpn2 ? 1 : 0);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int maxResidualRpn = @this.maxResidualRpn;
            int maxResidualRpn2 = obj.maxResidualRpn;
            int num2 = (maxResidualRpn > maxResidualRpn2 ? 1 : 0) - (maxResidualRpn < maxResidualRpn2 ? 1 : 0);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            double ratio = @this.averageRpnReductionPct;
            double ratio2 = obj.averageRpnReductionPct;
            // Gives -1, 1 or 0 for ordinary numbers. The generic comparer is used only when at
            // least one value is NaN.
            int num3 = ratio < ratio2 ? -1 : (ratio > ratio2 ? 1 : (ratio == ratio2 ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, ratio, ratio2)));
            // A negative num3 returns at once. For example, 12.5 against 12.5 gives 0, so the tail
            // goes on to compare silAssessment.
            return num3 >= 0 ? CompareFmeaPackageTail(@this, obj, num3, null) : num3;
        }

        /// <summary>
        /// Last link of the comparer-taking package order. It compares averageRpnReductionPct,
        /// silAssessment and then the three lists. The caller's comparer is used for NaN and is
        /// passed down into each list comparison, so nested rows use it too.
        /// </summary>
        internal static int CompareFmeaPackageContents(
          IComparer comp,
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage @this,
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage objTemp,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            double ratio = @this.averageRpnReductionPct;
            double ratio1 = objTemp.averageRpnReductionPct;
            int num1 = ratio < ratio1 ? -1 : (ratio > ratio1 ? 1 : (ratio == ratio1 ? 0 : Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, ratio, ratio1)));
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = string.CompareOrdinal(@this.silAssessment, objTemp.silAssessment);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FmeaRow> fmeaRows = @this.fmeaRows;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FmeaRow> other = objTemp.fmeaRows;
            // The lists compare structurally with comp. A mismatch in an earlier element decides
            // the order before later elements are looked at.
            int num3 = fmeaRows.CompareTo((object)other, comp);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            Microsoft.FSharp.Collections.FSharpList<string> warnings = @this.unmitigatedOpenLoopWarnings;
            Microsoft.FSharp.Collections.FSharpList<string> other1 = objTemp.unmitigatedOpenLoopWarnings;
            int num4 = warnings.CompareTo((object)other1, comp);
            if (num4 < 0)
                return num4;
            if (num4 > 0)
                return num4;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FatSatStage> checklist = @this.fatSatChecklist;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FatSatStage> other2 = objTemp.fatSatChecklist;
            return checklist.CompareTo((object)other2, comp);
        }

        /// <summary>
        /// Entry point of the comparer-taking package order: serviceId, standard, maxInitialRpn and
        /// maxResidualRpn, then the contents compared by CompareFmeaPackageContents.
        /// </summary>
        internal static int CompareFmeaPackagesByIdentity(
          IComparer comp,
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage @this,
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage objTemp,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            int num1 = string.CompareOrdinal(@this.serviceId, objTemp.serviceId);
            if (num1 < 0)
                return num1;
            if (num1 > 0)
                return num1;
            int num2 = string.CompareOrdinal(@this.standard, objTemp.standard);
            if (num2 < 0)
                return num2;
            if (num2 > 0)
                return num2;
            int maxInitialRpn = @this.maxInitialRpn;
            int maxInitialRpn1 = objTemp.maxInitialRpn;
            int num3 = (maxInitialRpn > maxInitialRpn1 ? 1 : 0) - (maxInitialRpn < maxInitialRpn1 ? 1 : 0);
            if (num3 < 0)
                return num3;
            if (num3 > 0)
                return num3;
            int maxResidualRpn = @this.maxResidualRpn;
            int maxResidualRpn1 = objTemp.maxResidualRpn;
            int num4 = (maxResidualRpn > maxResidualRpn1 ? 1 : 0) - (maxResidualRpn < maxResidualRpn1 ? 1 : 0);
            if (num4 < 0)
                return num4;
            if (num4 > 0)
                return num4;
            // Reached only when the four identity fields above are all equal.
            return CompareFmeaPackageContents(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Folds the package fields into one hash, starting from fatSatChecklist and ending with
        /// serviceId, using the same add-constant-and-shift step as the row hash. The list hashes
        /// use comp, so rows nested inside a package are hashed with the same comparer.
        /// </summary>
        internal static int GetFmeaPackageHashCode(
          IEqualityComparer comp,
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage @this,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            int num1 = 0;
            // num1 is 0, so this first step reduces to the constant plus the checklist hash.
            int num2 = -1640531527 + (@this.fatSatChecklist.GetHashCode(comp) + ((num1 << 6) + (num1 >> 2)));
            int num3 = -1640531527 + (@this.unmitigatedOpenLoopWarnings.GetHashCode(comp) + ((num2 << 6) + (num2 >> 2)));
            int num4 = -1640531527 + (@this.fmeaRows.GetHashCode(comp) + ((num3 << 6) + (num3 >> 2)));
            string silAssessment = @this.silAssessment;
            int num5 = -1640531527 + ((silAssessment != null ? silAssessment.GetHashCode() : 0) + ((num4 << 6) + (num4 >> 2)));
            int hash = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.averageRpnReductionPct);
            int num6 = -1640531527 + (hash + ((num5 << 6) + (num5 >> 2)));
            int maxResidualRpn = @this.maxResidualRpn;
            int num8 = -1640531527 + (maxResidualRpn + ((num6 << 6) + (num6 >> 2)));
            int maxInitialRpn = @this.maxInitialRpn;
            int num10 = -1640531527 + (maxInitialRpn + ((num8 << 6) + (num8 >> 2)));
            string standard = @this.standard;
            int num12 = standard?.GetHashCode() ?? 0;
            int num13 = -1640531527 + (num12 + ((num10 << 6) + (num10 >> 2)));
            string serviceId = @this.serviceId;
            int num16 = serviceId?.GetHashCode() ?? 0;
            // serviceId is folded last, so its hash is the final value added before the result is
            // returned.
            return -1640531527 + (num16 + ((num13 << 6) + (num13 >> 2)));
        }

        /// <summary>
        /// Strict package equality. The doubles use != and the lists use Equals with comp.
        /// standard, the two maximum values, the average and silAssessment are checked before any
        /// list is walked.
        /// </summary>
        internal static bool FmeaPackagesEqual(
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage @this,
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage obj,
          IEqualityComparer comp,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            // A NaN average makes two packages unequal here, even when both averages are NaN.
            if (!string.Equals(@this.standard, obj.standard) || @this.maxInitialRpn != obj.maxInitialRpn || @this.maxResidualRpn != obj.maxResidualRpn || @this.averageRpnReductionPct != obj.averageRpnReductionPct || !string.Equals(@this.silAssessment, obj.silAssessment))
                return false;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FmeaRow> fmeaRows = @this.fmeaRows;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FmeaRow> other1 = obj.fmeaRows;
            if (!fmeaRows.Equals((object)other1, comp))
                return false;
            Microsoft.FSharp.Collections.FSharpList<string> warnings = @this.unmitigatedOpenLoopWarnings;
            Microsoft.FSharp.Collections.FSharpList<string> other2 = obj.unmitigatedOpenLoopWarnings;
            if (!warnings.Equals((object)other2, comp))
                return false;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FatSatStage> checklist = @this.fatSatChecklist;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FatSatStage> other3 = obj.fatSatChecklist;
            return checklist.Equals((object)other3, comp);
        }

        /// <summary>
        /// Equivalence form of package equality. It checks the same fields as FmeaPackagesEqual,
        /// but two NaN averages count as equal, and it needs no comparer argument.
        /// </summary>
        internal static bool FmeaPackagesEquivalent(
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage @this,
          Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatPackage obj,
          Microsoft.FSharp.Core.Unit unitVar)
        {
            if (!string.Equals(@this.standard, obj.standard) || @this.maxInitialRpn != obj.maxInitialRpn || @this.maxResidualRpn != obj.maxResidualRpn)
                return false;
            double ratio = @this.averageRpnReductionPct;
            double ratio1 = obj.averageRpnReductionPct;
            // The x != x test is true only for NaN, so ratioEqual holds either when the values are
            // equal or when both are NaN.
            bool ratioEqual = ratio == ratio1 || (ratio != ratio && ratio1 != ratio1);
            // Each list is compared with the library's intrinsic generic equality for its element
            // type. The list checks come last because they may have to walk every element.
            if (!ratioEqual || !string.Equals(@this.silAssessment, obj.silAssessment) || !Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FmeaRow>>(@this.fmeaRows, obj.fmeaRows) || !Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<string>>(@this.unmitigatedOpenLoopWarnings, obj.unmitigatedOpenLoopWarnings))
                return false;
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<Melronor.Export.TimingSafetyDiag.FatSatStage>>(@this.fatSatChecklist, obj.fatSatChecklist);
        }

        /// <summary>
        /// Runs once before the first use of the class and fills the three readonly lists.
        /// </summary>
        static FmeaComparison()
        {
            // Cons adds an item to the front, so the nesting keeps the written order, with
            // "NOT_RUN" first and "NOT_APPLICABLE" last.
            FSharpList fsharpList = FSharpList.Cons("NOT_RUN", FSharpList.Cons("PASS", FSharpList.Cons("FAIL", FSharpList.Cons("HOLD", FSharpList.Cons("NOT_APPLICABLE", FSharpList.Empty)))));
            TestResultStates = fsharpList;
            // Seven kinds, ending with "ZONE" in front of the empty list.
            FSharpList fsharpList1 = FSharpList.Cons("INPUT", FSharpList.Cons("OUTPUT", FSharpList.Cons("WATCHDOG", FSharpList.Cons("INTERLOCK", FSharpList.Cons("WHILE", FSharpList.Cons("MUTEX", FSharpList.Cons("ZONE", FSharpList.Empty)))))));
            ConstructKinds = fsharpList1;
            // Fourteen headings are nested in the order they are written, so enumerating the list
            // yields them from "SRP/CS ID" to "Notes".
            FSharpList fsharpList2 = FSharpList.Cons("SRP/CS ID", FSharpList.Cons("Safety function", FSharpList.Cons("Subsystem role", FSharpList.Cons("DS2 construct", FSharpList.Cons("Work IDs", FSharpList.Cons("Address / symbol", FSharpList.Cons("Data type", FSharpList.Cons("PLr", FSharpList.Cons("Category", FSharpList.Cons("MTTFd", FSharpList.Cons("DCavg", FSharpList.Cons("CCF", FSharpList.Cons("Demand handling", FSharpList.Cons("Notes", FSharpList.Empty))))))))))))));
            SafetyRequirementColumns = fsharpList2;
        }
    }
}
