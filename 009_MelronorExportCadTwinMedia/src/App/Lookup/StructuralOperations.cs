using System.Collections;
using Melronor.Export.CadTwinMedia;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Lookup
{
    /// <summary>
    /// Field-wise ordering, equality and hashing of the SOP records (SopStep, SopDocument) that their
    /// own members start and hand on here, plus the default (Korean) step-sheet headers.
    /// </summary>
    internal static class StructuralOperations
    {
        /// <summary>Ten columns in the order of stepHeadersFor's other languages.</summary>
        internal static readonly FSharpList<string> StepHeaders = ListModule.OfArray(new[] { "단계", "Work ID", "구분", "시스템", "표준시간(ms)", "워치독(ms)", "시작 조건 (when / 선행 / 인터록)", "구동 출력 (%QX)", "완료 확인 (%IX · 센싱)", "이상 시 점검" });

        static object[] StepFields(SopStep s) => new object[] { s.stepIndex, s.workIdentifier, s.workFilePath, s.categoryName, s.systemKindName, s.durationMillis, s.actionPolicyText, s.sensingMillis, s.watchdogMillis, s.whenCondition, s.whileCondition, s.skipWhenCondition, s.predecessorIds, s.resetSourceIds, s.interlockIds, s.mutexPeerIds, s.zoneMutexIds, s.callTargets, s.actuatorOutputName, s.actuatorBasisName, s.sensorInputName, s.sensorBasisName, s.coreSensorSymbolName, s.coreActuatorSymbolName, s.isOriginFlag };

        static object[] DocumentFields(SopDocument d) => new object[] { d.projectName, d.projectUid, d.languageVersion, d.scanPeriodMs, d.sourceHash, d.sourceSha, d.buildCommit, d.sealDigest, d.nominalPhysicalCtMs, d.scanQuantizedCtMs, d.scanOverheadMs, d.ctBasis, d.productSpecs, d.flows, d.originSequence, d.coverage, d.completenessStatus, d.titleBlock, d.declaredUtilities, d.language };

        static int CompareFrom(IComparer comp, object[] a, object[] b, int start)
        {
            for (int i = start; i < a.Length; i++)
            {
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, a[i], b[i]);
                if (c != 0) return c;
            }
            return 0;
        }

        static bool EqualFrom(IEqualityComparer comp, object[] a, object[] b, int start)
        {
            for (int i = start; i < a.Length; i++)
            {
                if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, a[i], b[i])) return false;
            }
            return true;
        }

        static int Hash(IEqualityComparer comp, object[] fields)
        {
            // Folded in reverse field order with the F# record step.
            int num = 0;
            for (int i = fields.Length - 1; i >= 0; i--)
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, fields[i]) + ((num << 6) + (num >> 2)));
            return num;
        }

        internal static int CompareSopStep(SopStep @this, SopStep obj, Unit unitVar) => CompareFrom(LanguagePrimitives.GenericComparer, StepFields(@this), StepFields(obj), 0);

        /// <summary>The category result decides when nonzero; otherwise the fields from the system kind on.</summary>
        internal static int CompareSopStepRemainder(IComparer comp, SopStep @this, SopStep obj, int categoryResult, Unit unitVar) => categoryResult != 0 ? categoryResult : CompareFrom(comp, StepFields(@this), StepFields(obj), 4);

        internal static int HashSopStep(IEqualityComparer comp, SopStep @this, Unit unitVar) => Hash(comp, StepFields(@this));

        internal static bool EqualsSopStepWith(SopStep @this, SopStep obj, IEqualityComparer comp, Unit unitVar) => EqualFrom(comp, StepFields(@this), StepFields(obj), 0);

        /// <summary>The fields after the duration (the caller has checked those before it).</summary>
        internal static bool EqualsSopStepRemainder(SopStep @this, SopStep obj, Unit unitVar) => EqualFrom(LanguagePrimitives.GenericEqualityERComparer, StepFields(@this), StepFields(obj), 6);

        /// <summary>The fields after the language version (the caller has compared those).</summary>
        internal static int CompareFields(SopDocument @this, SopDocument obj, Unit unitVar) => CompareFrom(LanguagePrimitives.GenericComparer, DocumentFields(@this), DocumentFields(obj), 3);

        internal static int CompareFieldsWith(IComparer comp, SopDocument @this, SopDocument obj, int versionResult, Unit unitVar) => versionResult != 0 ? versionResult : CompareFrom(comp, DocumentFields(@this), DocumentFields(obj), 3);

        internal static int HashFields(IEqualityComparer comp, SopDocument @this, Unit unitVar) => Hash(comp, DocumentFields(@this));

        /// <summary>The fields after the source hash.</summary>
        internal static bool EqualsFieldsWith(SopDocument @this, SopDocument obj, IEqualityComparer comp, Unit unitVar) => EqualFrom(comp, DocumentFields(@this), DocumentFields(obj), 5);

        /// <summary>The fields after the project name.</summary>
        internal static bool EqualsFields(SopDocument @this, SopDocument obj, Unit unitVar) => EqualFrom(LanguagePrimitives.GenericEqualityERComparer, DocumentFields(@this), DocumentFields(obj), 1);
    }
}
