using System.Collections;
using System.Globalization;
using Microsoft.FSharp.Core;
using Melronor.Export.PlcOpen;

namespace ExportConstants
{
    /// <summary>
    /// The field-by-field rest of the structural comparison, equality and hashing of the GRAFCET
    /// model records. A "count" argument is the result of the fields the caller already compared:
    /// a positive one stands, otherwise the fields decide in declaration order.
    /// </summary>
    internal static class GrafcetComparers
    {
        internal static readonly CultureInfo InvariantFormat = CultureInfo.InvariantCulture;

        private static IComparer Cmp => LanguagePrimitives.GenericComparer;
        private static IEqualityComparer Er => LanguagePrimitives.GenericEqualityERComparer;

        private static object[] Fields(GrafcetCoverageLedger l) => new object[] { l.expectedWorkIds, l.mappedWorkIds, l.expectedEdgeUids, l.mappedEdgeUids, l.expectedCallIds, l.mappedCallIds, l.expectedMutexPairs, l.mappedMutexPairs, l.expectedZoneMutexes, l.mappedZoneMutexes, l.omittedIds };
        private static object[] Fields(GrafcetPartialChart c) => new object[] { c.chartIdValue, c.titleValue, c.categoryValue, c.systemNameOptValue, c.systemKindOptValue, c.flowNameOptValue, c.enclosedByStepIdOptValue, c.stepsValue, c.transitionsValue, c.bookkeepingVarsValue };
        private static object[] Fields(GrafcetIoRow r) => new object[] { r.workIdValue, r.workUidValue, r.qualifiedIdValue, r.systemNameValue, r.systemKindValue, r.flowNameValue, r.goingStepIdValue, r.finishStepIdValue, r.directionValue, r.signalSymbolValue, r.addressValue, r.addressBasisValue, r.refDesignation81346Value, r.nominalDurationMsValue, r.nominalWatchdogMsValue, r.watchdogBasisValue };

        internal static int CompareCoverageLedgers(GrafcetCoverageLedger a, GrafcetCoverageLedger b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareCoverageLedgersWith(IComparer comp, GrafcetCoverageLedger a, GrafcetCoverageLedger b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), comp);
        internal static bool CoverageLedgersEqual(GrafcetCoverageLedger a, GrafcetCoverageLedger b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);
        internal static bool CoverageLedgersEqualWith(GrafcetCoverageLedger a, GrafcetCoverageLedger b, IEqualityComparer comp, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), comp);
        internal static int HashCoverageLedger(IEqualityComparer comp, GrafcetCoverageLedger a, Unit unitVar) => GrafcetRecordFields.Hash(Fields(a), comp);

        internal static int ComparePartialCharts(GrafcetPartialChart a, GrafcetPartialChart b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int ComparePartialChartsWith(IComparer comp, GrafcetPartialChart a, GrafcetPartialChart b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), comp);
        internal static bool PartialChartsEqual(GrafcetPartialChart a, GrafcetPartialChart b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);
        internal static bool PartialChartsEqualWith(GrafcetPartialChart a, GrafcetPartialChart b, IEqualityComparer comp, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), comp);
        internal static int HashPartialChart(IEqualityComparer comp, GrafcetPartialChart a, Unit unitVar) => GrafcetRecordFields.Hash(Fields(a), comp);

        internal static int CompareIoRowsByLabels(GrafcetIoRow a, GrafcetIoRow b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareIoRowsByPrefix(GrafcetIoRow a, GrafcetIoRow b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static bool IoRowsEqual(GrafcetIoRow a, GrafcetIoRow b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);
        internal static bool IoRowsEqualReordered(GrafcetIoRow a, GrafcetIoRow b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);
        internal static int HashIoRow(GrafcetIoRow a, Unit unitVar) => GrafcetRecordFields.Hash(Fields(a), LanguagePrimitives.GenericEqualityComparer);

        /// <summary>Two terms of the same case, compared by the case's fields.</summary>
        internal static int CompareTerms(GrafcetTerm a, GrafcetTerm b, Unit unitVar) => GrafcetRecordFields.Compare(a.CaseFields, b.CaseFields, Cmp);
    }

    internal static class GrafcetComparers2
    {
        internal static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
        internal static readonly CultureInfo InvariantCultureInfo = CultureInfo.InvariantCulture;

        private static IComparer Cmp => LanguagePrimitives.GenericComparer;
        private static IEqualityComparer Er => LanguagePrimitives.GenericEqualityERComparer;

        private static object[] Fields(GrafcetPrimitive.GpDoubleRect p) => new object[] { p._layer, p._outer, p._insetMm, p._outerStrokeMm, p._innerStrokeMm, p._strokeHex, p._fillHexOpt };
        private static object[] Fields(GrafcetPrimitive.GpLine p) => new object[] { p._layer, p._x1, p._y1, p._x2, p._y2, p._strokeMm, p._strokeHex };
        private static object[] Fields(GrafcetPrimitive.GpDoubleBar p) => new object[] { p._layer, p._x1, p._x2, p._yTop, p._gapMm, p._strokeMm, p._strokeHex };
        private static object[] Fields(GrafcetPrimitive.GpArrowHead p) => new object[] { p._layer, p._tipX, p._tipY, p._dirX, p._dirY, p._sizeMm, p._fillHex };
        private static object[] Fields(GrafcetPrimitive.GpJunctionDot p) => new object[] { p._layer, p._cx, p._cy, p._radiusMm, p._fillHex };
        private static object[] Fields(GrafcetSheet s) => new object[] { s.sheetNumber, s.sheetId, s.chartIds, s.title, s.titleSpec, s.groups, s.connectors };
        private static object[] Fields(GrafcetLayoutOptions o) => new object[] { o.paperSize, o.language, o.includeMacroExpansions, o.documentType, o.drawingNo, o.revision, o.owner, o.drawnBy, o.checkedBy, o.approvedBy, o.issueDate, o.sourceHashShort, o.sealDigestShort };
        private static object[] Fields(GrafcetLayoutVerification v) => new object[] { v.passed, v.outOfBoundsHitList, v.titleBlockHitList, v.labelOverlapList, v.unpairedConnectorList, v.sheetTotal, v.placedGroupTotal, v.connectorTotal, v.ruleSet };

        internal static int CompareDoubleRectPrimitives(GrafcetPrimitive.GpDoubleRect a, GrafcetPrimitive.GpDoubleRect b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareDoubleRectPrimitivesWithComparer(IComparer comp, GrafcetPrimitive.GpDoubleRect a, GrafcetPrimitive.GpDoubleRect b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), comp);
        internal static bool DoubleRectPrimitivesEqual(GrafcetPrimitive.GpDoubleRect a, GrafcetPrimitive.GpDoubleRect b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);

        internal static int CompareLinePrimitivesWithCount(GrafcetPrimitive.GpLine a, GrafcetPrimitive.GpLine b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareLinePrimitivesWithComparerAndCount(IComparer comp, GrafcetPrimitive.GpLine a, GrafcetPrimitive.GpLine b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), comp);
        internal static bool LinePrimitivesEqual(GrafcetPrimitive.GpLine a, GrafcetPrimitive.GpLine b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);

        internal static int CompareDoubleBarPrimitivesWithCount(GrafcetPrimitive.GpDoubleBar a, GrafcetPrimitive.GpDoubleBar b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareDoubleBarPrimitivesWithComparerAndCount(IComparer comp, GrafcetPrimitive.GpDoubleBar a, GrafcetPrimitive.GpDoubleBar b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), comp);
        internal static bool DoubleBarPrimitivesEqual(GrafcetPrimitive.GpDoubleBar a, GrafcetPrimitive.GpDoubleBar b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);

        internal static int CompareArrowHeadPrimitivesWithCount(GrafcetPrimitive.GpArrowHead a, GrafcetPrimitive.GpArrowHead b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareArrowHeadPrimitivesWithComparerAndCount(IComparer comp, GrafcetPrimitive.GpArrowHead a, GrafcetPrimitive.GpArrowHead b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), comp);
        internal static bool ArrowHeadPrimitivesEqual(GrafcetPrimitive.GpArrowHead a, GrafcetPrimitive.GpArrowHead b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);

        internal static int CompareJunctionDotPrimitives(GrafcetPrimitive.GpJunctionDot a, GrafcetPrimitive.GpJunctionDot b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareJunctionDotPrimitivesWithComparer(IComparer comp, GrafcetPrimitive.GpJunctionDot a, GrafcetPrimitive.GpJunctionDot b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), comp);
        /// <summary>Both must be junction dots; the layer is compared here too.</summary>
        internal static bool JunctionDotPrimitivesEqual(GrafcetPrimitive a, GrafcetPrimitive b, Unit unitVar) => GrafcetRecordFields.Equal(Fields((GrafcetPrimitive.GpJunctionDot)a), Fields((GrafcetPrimitive.GpJunctionDot)b), Er);

        internal static int CompareSheetsWithCount(GrafcetSheet a, GrafcetSheet b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareSheetsWithComparer(IComparer comp, GrafcetSheet a, GrafcetSheet b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), comp);
        internal static bool SheetsEqual(GrafcetSheet a, GrafcetSheet b, IEqualityComparer comp, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), comp);
        internal static int SheetHash(IEqualityComparer comp, GrafcetSheet a, Unit unitVar) => GrafcetRecordFields.Hash(Fields(a), comp);

        internal static int CompareLayoutOptionsWithCount(GrafcetLayoutOptions a, GrafcetLayoutOptions b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareLayoutOptionsOrdinalWithCount(GrafcetLayoutOptions a, GrafcetLayoutOptions b, int n, Unit unitVar) => n > 0 ? n : GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static bool LayoutOptionsEqualBase(GrafcetLayoutOptions a, GrafcetLayoutOptions b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);
        internal static bool LayoutOptionsEquals(GrafcetLayoutOptions a, GrafcetLayoutOptions b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);
        internal static int LayoutOptionsHash(GrafcetLayoutOptions a, Unit unitVar) => GrafcetRecordFields.Hash(Fields(a), LanguagePrimitives.GenericEqualityComparer);

        internal static int CompareLayoutVerifications(GrafcetLayoutVerification a, GrafcetLayoutVerification b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), Cmp);
        internal static int CompareLayoutVerificationsWithComparer(IComparer comp, GrafcetLayoutVerification a, GrafcetLayoutVerification b, Unit unitVar) => GrafcetRecordFields.Compare(Fields(a), Fields(b), comp);
        internal static bool LayoutVerificationEquals(GrafcetLayoutVerification a, GrafcetLayoutVerification b, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), Er);
        internal static bool LayoutVerificationsEqualWithComparer(GrafcetLayoutVerification a, GrafcetLayoutVerification b, IEqualityComparer comp, Unit unitVar) => GrafcetRecordFields.Equal(Fields(a), Fields(b), comp);
        internal static int LayoutVerificationHash(IEqualityComparer comp, GrafcetLayoutVerification a, Unit unitVar) => GrafcetRecordFields.Hash(Fields(a), comp);
    }
}
