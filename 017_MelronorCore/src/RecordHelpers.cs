using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

// Outlined equality / ordering / hash bodies of the records in this part. The records compare their
// leading fields inline and hand the remaining fields (in field order) to these helpers. Fields are
// taken through F# generic comparison/equality/hash, as the inline parts do.
namespace Melronor.Core
{
    internal static class FieldFold
    {
        internal static int compare(IComparer comp, object[] left, object[] right)
        {
            for (int i = 0; i < left.Length; i++)
            {
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<object>(comp, left[i], right[i]);
                if (c != 0)
                {
                    return c;
                }
            }
            return 0;
        }

        internal static bool equal(IEqualityComparer comp, object[] left, object[] right)
        {
            for (int i = 0; i < left.Length; i++)
            {
                if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<object>(comp, left[i], right[i]))
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool equalER(object[] left, object[] right)
        {
            for (int i = 0; i < left.Length; i++)
            {
                if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<object>(left[i], right[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Folds the fields from the last to the first: num = 0x9E3779B9 + (h + (num << 6) + (num >> 2)).</summary>
        internal static int hash(IEqualityComparer comp, object[] fields)
        {
            int num = 0;
            for (int i = fields.Length - 1; i >= 0; i--)
            {
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<object>(comp, fields[i]) + ((num << 6) + (num >> 2)));
            }
            return num;
        }
    }

    internal static class RecordSupport
    {
        static object[] fields(FlowDecl f) => new object[] { f.Uid, f.Name, f.IsOrigin, f.Works, f.UnrolledWorks, f.Links, f.Mutexes, f.ZoneMutexes };

        internal static int CompareFlowDecl(FlowDecl @this, FlowDecl obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, fields(@this), fields(obj));

        internal static int CompareFlowDeclWith(IComparer comp, FlowDecl @this, object obj, FlowDecl val, Unit unitVar) => val == null ? 1 : FieldFold.compare(comp, fields(@this), fields(val));

        internal static int HashFlowDecl(IEqualityComparer comp, FlowDecl @this, Unit unitVar) => FieldFold.hash(comp, fields(@this));

        /// <summary>Uid is already checked by the caller.</summary>
        internal static bool EqualsFlowDecl(FlowDecl @this, FlowDecl obj, IEqualityComparer comp, Unit unitVar) => FieldFold.equal(comp, fields(@this), fields(obj));
    }

    internal static class RecordHelpers
    {
        static object[] systemRest(SystemDecl s, int from)
        {
            object[] all = { s._uid, s._name, s._kind, s._dimensions, s._variables, s._observes, s._apis, s._works, s._unrolledWorks, s._flows, s._links, s._mutexes, s._zoneMutexes };
            return all.AsSpan(from).ToArray();
        }

        static object[] projectRest(ProjectDecl p, int from)
        {
            object[] all = { p._uid, p._name, p._activeSystems, p._products, p._systems };
            return all.AsSpan(from).ToArray();
        }

        /// <summary>From observes onward (uid .. variables are compared by the caller).</summary>
        internal static int CompareSystemDeclRest(SystemDecl @this, SystemDecl obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, systemRest(@this, 5), systemRest(obj, 5));

        internal static int CompareSystemDeclRestWith(IComparer comp, SystemDecl @this, SystemDecl obj, Unit unitVar) => FieldFold.compare(comp, systemRest(@this, 5), systemRest(obj, 5));

        /// <summary>From apis onward (uid .. observes are checked by the caller).</summary>
        internal static bool EqualsSystemDeclRestWith(SystemDecl @this, SystemDecl obj, IEqualityComparer comp, Unit unitVar) => FieldFold.equal(comp, systemRest(@this, 6), systemRest(obj, 6));

        /// <summary>From dimensions onward (uid, name, kind are checked by the caller).</summary>
        internal static bool EqualsSystemDeclRest(SystemDecl @this, SystemDecl obj, Unit unitVar) => FieldFold.equalER(systemRest(@this, 3), systemRest(obj, 3));

        /// <summary>diff is the uid result (zero or positive): a positive one stands.</summary>
        internal static int CompareProjectDeclRest(ProjectDecl @this, ProjectDecl obj, int diff, Unit unitVar) => diff > 0 ? diff : FieldFold.compare(LanguagePrimitives.GenericComparer, projectRest(@this, 1), projectRest(obj, 1));

        internal static int CompareProjectDeclWith(IComparer comp, ProjectDecl @this, ProjectDecl obj, Unit unitVar) => FieldFold.compare(comp, projectRest(@this, 0), projectRest(obj, 0));
    }

    internal static class AuthoringRecordHelpers
    {
        static object[] system(AuthoringSystem s) => new object[] { s._id, s._name, s._kind, s._flows, s._dimensions };

        static object[] edge(AuthoringEdge e, int from)
        {
            object[] all = { e._id, e._source, e._target, e._operator, e._groupId, e._sourceCount, e._targetCount, e._isDrop };
            return all.AsSpan(from).ToArray();
        }

        internal static int CompareSystems(AuthoringSystem @this, AuthoringSystem obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, system(@this), system(obj));

        internal static int CompareSystemsWithComparer(IComparer comp, AuthoringSystem @this, AuthoringSystem obj, Unit unitVar) => FieldFold.compare(comp, system(@this), system(obj));

        /// <summary>n is the operator result (zero or positive): a positive one stands; groupId and the rest break a tie.</summary>
        internal static int CompareEdgesFromOperator(AuthoringEdge @this, AuthoringEdge obj, int n, Unit unitVar) => n > 0 ? n : FieldFold.compare(LanguagePrimitives.GenericComparer, edge(@this, 4), edge(obj, 4));

        internal static int CompareEdgesFromOperatorStructural(AuthoringEdge @this, AuthoringEdge obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, edge(@this, 3), edge(obj, 3));

        internal static int HashEdge(AuthoringEdge @this, Unit unitVar) => FieldFold.hash(LanguagePrimitives.GenericEqualityComparer, edge(@this, 0));
    }

    internal static class AstComparison
    {
        static object[] apiRest(ApiDecl a) => new object[] { a.typeNameOpt, a.shortcutRef, a.isReset, a.commandRef, a.statusExprOpt };

        /// <summary>ApiDecl: the fields after Name.</summary>
        internal static int CompareApiDeclRest(ApiDecl @this, ApiDecl obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, apiRest(@this), apiRest(obj));

        internal static int CompareApiDeclRestWithComparer(IComparer comp, ApiDecl @this, ApiDecl obj, Unit unitVar) => FieldFold.compare(comp, apiRest(@this), apiRest(obj));
    }

    public static partial class CoreEngine
    {
        static object[] expressionOriginRest(ExpressionOrigin o) => new object[] { o.BoundNames, o.TargetField, o.ExpectedScalarType, o.FallbackToken, o.Tokens };

        /// <summary>ExpressionOrigin: the fields after ScopePath.</summary>
        internal static int cyb(ExpressionOrigin @this, ExpressionOrigin obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, expressionOriginRest(@this), expressionOriginRest(obj));

        internal static int cyd(IComparer comp, ExpressionOrigin @this, ExpressionOrigin obj, Unit unitVar) => FieldFold.compare(comp, expressionOriginRest(@this), expressionOriginRest(obj));

        static object[] sourceContextFields(SdfSourceContext c) => new object[] {
            c.RawSource, c.Tokens, c.SyntaxDiagnostics, c.LegacySkipWhenCount, c.DeclaredProject, c.RecoveringParse, c.ReferenceOrigins, c.ApiDeclarationOrigins,
            c.EndpointOrigins, c.SystemIndexNames, c.WorkInstances, c.DeclaredLinks, c.DeclaredMutexes, c.DeclaredZoneMutexes, c.StandaloneReferences, c.CallNodes,
            c.CallEdges, c.CallCaptureIssues, c.CallCaptureRequested, c.CallProjectionOrigins, c.ExpressionOrigins, c.ProjectOpenBraceToken, c.ActiveSystemsDeclSpans,
            c.SystemHeaderSpans, c.IoAddressOrigins, c.OutputExprOrigins, c.ProductInitializerSpans, c.VariableInitializerSpans };

        /// <summary>SdfSourceContext: the fields from ReferenceOrigins on, with the caller's comparer.</summary>
        internal static bool cyr(SdfSourceContext @this, SdfSourceContext obj, IEqualityComparer comp, Unit unitVar) => FieldFold.equal(comp, sourceContextFields(@this).AsSpan(6).ToArray(), sourceContextFields(obj).AsSpan(6).ToArray());

        /// <summary>SdfSourceContext: the fields from SystemIndexNames on (ER equality).</summary>
        internal static bool cyt(SdfSourceContext @this, SdfSourceContext obj, Unit unitVar) => FieldFold.equalER(sourceContextFields(@this).AsSpan(9).ToArray(), sourceContextFields(obj).AsSpan(9).ToArray());

        /// <summary>SourceToken: Line, Column, EndLine, EndColumn after Kind, Val, Offset, Length.</summary>
        internal static int czh(SourceToken left, SourceToken right, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, new object[] { left.Line, left.Column, left.EndLine, left.EndColumn }, new object[] { right.Line, right.Column, right.EndLine, right.EndColumn });

        internal static int czj(SourceToken left, SourceToken right, Unit unitVar) => czh(left, right, unitVar);

        static object[] productInfoFields(WorkProductInfo i) => new object[] { i.ReachingProducts, i.DroppedInputs, i.TokenReads, i.TokenWrites };

        static object[] productTopologyFields(WorkProductTopology t) => new object[] { t.Products, t.TokenFields, t.ProductFieldNames, t.DeclaredFieldNames, t.ByWork };

        internal static int dnc(WorkProductInfo @this, WorkProductInfo obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, productInfoFields(@this), productInfoFields(obj));

        internal static int dnd(IComparer comp, WorkProductInfo @this, object obj, WorkProductInfo val, Unit unitVar) => val == null ? 1 : FieldFold.compare(comp, productInfoFields(@this), productInfoFields(val));

        internal static int dne(WorkProductTopology @this, WorkProductTopology obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, productTopologyFields(@this), productTopologyFields(obj));

        internal static int dnf(IComparer comp, WorkProductTopology @this, WorkProductTopology obj, Unit unitVar) => FieldFold.compare(comp, productTopologyFields(@this), productTopologyFields(obj));

        /// <summary>
        /// Reads the quick-fix sentences that repairSentence / insertAfterSentence write into a
        /// message, in the order they stand in it.
        /// </summary>
        internal static FSharpList<QuickFixEdit> cyx(string message, Unit unitVar)
        {
            var found = new System.Collections.Generic.List<Tuple<int, QuickFixEdit>>();
            foreach (Match m in quickFixPattern.Matches(message))
            {
                found.Add(Tuple.Create(m.Index, QuickFixEdit.NewQuickFixReplace(int.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), m.Groups[2].Value, m.Groups[3].Value)));
            }
            foreach (Match m in insertAfterPattern.Matches(message))
            {
                found.Add(Tuple.Create(m.Index, QuickFixEdit.NewQuickFixInsertAfter(int.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), m.Groups[2].Value)));
            }
            found.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            return ListModule.OfSeq(System.Linq.Enumerable.Select(found, t => t.Item2));
        }
    }
}

namespace Melronor.Core.Internal
{
    internal static class RecordHelpers
    {
        static object[] range(AuthoringRange r) => new object[] { r.startLineValue, r.startColumnValue, r.endLineValue, r.endColumnValue };

        static object[] diagnostic(AuthoringDiagnostic d, int from)
        {
            object[] all = { d.codeValue, d.specCodeValue, d.severityValue, d.messageValue, d.pathValue, d.lineValue, d.columnValue, d.endLineValue, d.endColumnValue, d.fixHintValue };
            return all.AsSpan(from).ToArray();
        }

        internal static int CompareRange(AuthoringRange @this, AuthoringRange obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, range(@this), range(obj));

        internal static int CompareRangeStructural(AuthoringRange @this, AuthoringRange obj, Unit unitVar) => CompareRange(@this, obj, unitVar);

        /// <summary>n is the specCode result (zero or positive): a positive one stands.</summary>
        internal static int CompareDiagnosticRest(AuthoringDiagnostic @this, AuthoringDiagnostic obj, int n, Unit unitVar) => n > 0 ? n : FieldFold.compare(LanguagePrimitives.GenericComparer, diagnostic(@this, 2), diagnostic(obj, 2));

        internal static int CompareDiagnosticStructural(AuthoringDiagnostic @this, AuthoringDiagnostic obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, diagnostic(@this, 1), diagnostic(obj, 1));

        internal static int HashDiagnostic(AuthoringDiagnostic @this, Unit unitVar) => FieldFold.hash(LanguagePrimitives.GenericEqualityComparer, diagnostic(@this, 0));

        internal static bool EqualsDiagnosticRest(AuthoringDiagnostic @this, AuthoringDiagnostic obj, Unit unitVar) => FieldFold.equalER(diagnostic(@this, 1), diagnostic(obj, 1));

        internal static bool EqualsDiagnostic(AuthoringDiagnostic @this, AuthoringDiagnostic obj, Unit unitVar) => FieldFold.equalER(diagnostic(@this, 0), diagnostic(obj, 0));
    }
}

namespace Melronor.Core.g
{
    /// <summary>Module-level values of Core and the outlined field comparisons of EnrichedSdfMetadata and SdfPlatformSeal.</summary>
    internal static class cgg
    {
        internal static readonly ConditionalWeakTable<SdfDocument, CoreEngine.SdfSourceContext> enk = new ConditionalWeakTable<SdfDocument, CoreEngine.SdfSourceContext>();

        /// <summary>Matches CoreEngine.repairSentence: "%d행 '%s' 를 '%s' 로 고친다."</summary>
        internal static readonly Regex enl = new Regex(@"(\d+)행 '(.*?)' 를 '(.*?)' 로 고친다\.", RegexOptions.CultureInvariant);

        /// <summary>Matches CoreEngine.insertAfterSentence: "%d행 뒤에 '%s' 를 넣는다."</summary>
        internal static readonly Regex enm = new Regex(@"(\d+)행 뒤에 '(.*?)' 를 넣는다\.", RegexOptions.CultureInvariant);

        static object[] metadata(EnrichedSdfMetadata m, int from)
        {
            object[] all = { m._seal, m._semanticHash, m._modelRevision, m._totalSystems, m._totalFlows, m._totalWorks, m._totalCausalLinks, m._totalMutexes, m._totalZoneMutexes,
                m._minted4IdCount, m._nominalPhysicalCtMs, m._scanQuantizedCtMs, m._scanOverheadMs, m._pinnedWorkSlots, m._pinnedEdgeSlots, m._spscCmdRingCapacity,
                m._spscEventRingCapacity, m._estimatedPinnedHeapBytes, m._l3OmegaBaseline, m._l3PhiBaseline, m._l3WatchdogFormula, m._l4SpatialSyncSpec, m._l4AasRepoSpec,
                m._l4InterpolationProfile, m._l4SubmodelIds, m._elementUidTable, m._schemaEvolutionPolicy, m._reservedExtensionSlots };
            return all.AsSpan(from).ToArray();
        }

        static object[] seal(SdfPlatformSeal s, int from)
        {
            object[] all = { s._specId, s._authoringSsot, s._direction, s._readOnly, s._directEditPolicy, s._generator, s._specVersion, s._sourceSha256, s._sourceDs2Sha256,
                s._normalizedSourceSha256, s._canonicalDs2Sha256, s._sealDigest, s._sealHash };
            return all.AsSpan(from).ToArray();
        }

        /// <summary>EnrichedSdfMetadata: the fields after TotalSystems.</summary>
        internal static int eqe(EnrichedSdfMetadata @this, EnrichedSdfMetadata obj, Unit unitVar) => FieldFold.compare(LanguagePrimitives.GenericComparer, metadata(@this, 4), metadata(obj, 4));

        internal static int eqk(IComparer comp, EnrichedSdfMetadata @this, EnrichedSdfMetadata obj, Unit unitVar) => FieldFold.compare(comp, metadata(@this, 4), metadata(obj, 4));

        /// <summary>EnrichedSdfMetadata: the fields after SemanticHash.</summary>
        internal static bool eqn(EnrichedSdfMetadata @this, EnrichedSdfMetadata obj, IEqualityComparer comp, Unit unitVar) => FieldFold.equal(comp, metadata(@this, 2), metadata(obj, 2));

        internal static bool eqq(EnrichedSdfMetadata @this, EnrichedSdfMetadata obj, Unit unitVar) => FieldFold.equalER(metadata(@this, 2), metadata(obj, 2));

        /// <summary>SdfPlatformSeal: n is the ReadOnly result (zero or positive); a positive one stands.</summary>
        internal static int ept(SdfPlatformSeal @this, SdfPlatformSeal obj, int n, Unit unitVar) => n > 0 ? n : FieldFold.compare(LanguagePrimitives.GenericComparer, seal(@this, 4), seal(obj, 4));

        internal static int epv(SdfPlatformSeal @this, SdfPlatformSeal obj, int n, Unit unitVar) => ept(@this, obj, n, unitVar);

        internal static int epw(SdfPlatformSeal @this, Unit unitVar) => FieldFold.hash(LanguagePrimitives.GenericEqualityComparer, seal(@this, 0));

        /// <summary>SdfPlatformSeal: the fields after ReadOnly.</summary>
        internal static bool epx(SdfPlatformSeal @this, SdfPlatformSeal obj, Unit unitVar) => FieldFold.equalER(seal(@this, 4), seal(obj, 4));

        /// <summary>SdfPlatformSeal: the fields from ReadOnly on.</summary>
        internal static bool epy(SdfPlatformSeal @this, SdfPlatformSeal obj, Unit unitVar) => FieldFold.equalER(seal(@this, 3), seal(obj, 3));
    }
}
