using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// Structural hash of a system index, mixing the fields from the last to the first.
        /// </summary>
        internal static int HashSystemIndex(IEqualityComparer comp, IrSystemIndex this_, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.ZoneMutexOwnerIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.MutexOwnerIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.OriginSinkIds) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.OriginEntryIds) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.IoBindingOwnerIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.IoByWorkIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.UnownedEdgeList) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.EdgeOwnerIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.WorkIdSet) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.ApisBySysIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.ObssBySysIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.VarBySysIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.WorkBySysIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.WorkIndex) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// The fields after WorkIdSet, compared with the given comparer.
        /// </summary>
        internal static bool EqualsSystemIndexTail(IrSystemIndex this_, IrSystemIndex obj, IEqualityComparer comp, Unit unitVar)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.EdgeOwnerIndex, obj.EdgeOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.UnownedEdgeList, obj.UnownedEdgeList)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.IoByWorkIndex, obj.IoByWorkIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.IoBindingOwnerIndex, obj.IoBindingOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.OriginEntryIds, obj.OriginEntryIds)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.OriginSinkIds, obj.OriginSinkIds)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.MutexOwnerIndex, obj.MutexOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.ZoneMutexOwnerIndex, obj.ZoneMutexOwnerIndex);
        }

        /// <summary>
        /// The fields after ObssBySysIndex, compared with F# structural (ER) equality.
        /// </summary>
        internal static bool EqualsSystemIndexTailStrict(IrSystemIndex this_, IrSystemIndex obj, Unit unitVar)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.ApisBySysIndex, obj.ApisBySysIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.WorkIdSet, obj.WorkIdSet)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.EdgeOwnerIndex, obj.EdgeOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.UnownedEdgeList, obj.UnownedEdgeList)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.IoByWorkIndex, obj.IoByWorkIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.IoBindingOwnerIndex, obj.IoBindingOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.OriginEntryIds, obj.OriginEntryIds)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.OriginSinkIds, obj.OriginSinkIds)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.MutexOwnerIndex, obj.MutexOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.ZoneMutexOwnerIndex, obj.ZoneMutexOwnerIndex);
        }
        /// <summary>
        /// The reference index of one system, computed on its own (no prebuilt system index).
        /// </summary>
        internal static SystemSeqRefIndex buildSystemSeqRefIndex(bool leanMode, string sysName, FSharpOption<SystemDecl> sysOpt, ControlProjectIr ir)
        {
            return computeSystemSequenceStructureIndexed(null, leanMode, sysName, sysOpt, ir).Rest.Item2;
        }
        /// <summary>
        /// The key path of a work inside a sequence submodel: its flow group, then its position in
        /// that group.
        /// </summary>
        internal static FSharpList<Tuple<string, string>> workCoordKeys(string smId, Tuple<int, int, bool> coord)
        {
            return ListModule.OfArray(new[]
            {
                Tuple.Create("Submodel", smId),
                Tuple.Create("SubmodelElementList", "Flows"),
                Tuple.Create("SubmodelElementCollection", coord.Item1.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                Tuple.Create("SubmodelElementList", "Works"),
                Tuple.Create("SubmodelElementCollection", coord.Item2.ToString(System.Globalization.CultureInfo.InvariantCulture))
            });
        }

        /// <summary>
        /// A model reference to the work named by refText in the system's own sequence submodel;
        /// None when the text is blank or names no work of the index.
        /// </summary>
        internal static FSharpOption<AasElementNode> TryBuildRefElement(SystemSeqRefIndex selfRefIndex, string selfSmId, string conceptKey, string idShort, string refText)
        {
            if (string.IsNullOrWhiteSpace(refText))
            {
                return null;
            }
            FSharpOption<Tuple<int, int, bool>> coord = MapModule.TryFind(refText.Trim(), selfRefIndex.workCoordsByRef2);
            if (coord == null)
            {
                return null;
            }
            return FSharpOption<AasElementNode>.Some(makeModelRefWithConcept(conceptKey, idShort, null, workCoordKeys(selfSmId, coord.Value)));
        }

        /// <summary>
        /// The Scope reference of a mutex or zone: the declared flow when the scope names one of the
        /// system's flows, otherwise the system's sequence submodel itself.
        /// </summary>
        internal static AasElementNode BuildScopeRefElement(string sysName, SystemSeqRefIndex selfRefIndex, string selfSmId, string scope)
        {
            string s = scope == null ? "" : scope.Trim();
            string prefix = sysName + ".";
            string flowName = s.StartsWith(prefix, StringComparison.Ordinal) ? s.Substring(prefix.Length) : s;
            FSharpOption<int> flowIdx = MapModule.TryFind(flowName, selfRefIndex.flowIndexByName);
            FSharpList<Tuple<string, string>> keys = flowIdx != null
                ? ListModule.OfArray(new[]
                {
                    Tuple.Create("Submodel", selfSmId),
                    Tuple.Create("SubmodelElementList", "Flows"),
                    Tuple.Create("SubmodelElementCollection", flowIdx.Value.ToString(System.Globalization.CultureInfo.InvariantCulture))
                })
                : FSharpList<Tuple<string, string>>.Cons(Tuple.Create("Submodel", selfSmId), FSharpList<Tuple<string, string>>.Empty);
            return makeModelRefWithConcept("Scope", "Scope", string.IsNullOrWhiteSpace(s) ? null : FSharpOption<string>.Some(s), keys);
        }

        /// <summary>
        /// The system uid segment that follows marker in a system submodel id
        /// ("urn:melronor:aas:sm:system:&lt;segment&gt;:&lt;uid&gt;:..."); None when the id does not
        /// start with the marker or the segment is blank.
        /// </summary>
        internal static FSharpOption<string> etk(string smId, string marker)
        {
            if (string.IsNullOrEmpty(smId) || !smId.StartsWith(marker, StringComparison.Ordinal))
            {
                return null;
            }
            string rest = smId.Substring(marker.Length);
            int colon = rest.IndexOf(':');
            string uid = colon >= 0 ? rest.Substring(0, colon) : rest;
            return string.IsNullOrWhiteSpace(uid) ? null : FSharpOption<string>.Some(uid);
        }

        /// <summary>
        /// The real work bindings first, then each declared variable/observe binding whose
        /// qualified id no real binding already uses.
        /// </summary>
        internal static FSharpList<IoBindingEntry> mergeRealWorkAndDeclaredIoBindings(FSharpList<IoBindingEntry> real, FSharpList<IoBindingEntry> declared)
        {
            var seen = new HashSet<string>(StringComparer.Ordinal);
            var merged = new List<IoBindingEntry>();
            foreach (IoBindingEntry b in real)
            {
                seen.Add(b.QualifiedId ?? "");
                merged.Add(b);
            }
            foreach (IoBindingEntry b in declared)
            {
                if (seen.Add(b.QualifiedId ?? ""))
                {
                    merged.Add(b);
                }
            }
            return ListModule.OfSeq(merged);
        }

        /// <summary>
        /// The first of the named properties (matched ignoring case) read as a number.
        /// </summary>
        internal static FSharpOption<double> tryGetFloatCi(System.Text.Json.Nodes.JsonObject obj, FSharpList<string> names)
        {
            FSharpOption<System.Text.Json.Nodes.JsonNode> node = tryGetPropCi(obj, names);
            return node == null ? null : tryGetFloatNode(node.Value);
        }

        /// <summary>
        /// Pushes every object of the array onto the stack, in array order.
        /// </summary>
        internal static void CollectObjects(List<System.Text.Json.Nodes.JsonObject> stack, System.Text.Json.Nodes.JsonArray arr)
        {
            foreach (System.Text.Json.Nodes.JsonNode item in arr)
            {
                if (item is System.Text.Json.Nodes.JsonObject o)
                {
                    stack.Add(o);
                }
            }
        }
        /// <summary>
        /// The target of a call: a reference to the called API in the target system's sequence
        /// submodel and to the target system's shell (each only when known), then the target's
        /// system and API names.
        /// </summary>
        internal static FSharpList<AasElementNode> buildCallTargetNodes(FSharpMap<string, string> sysShellIdBySysName, FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, string targetSys, FSharpOption<string> apiNameOpt)
        {
            var nodes = new List<AasElementNode>();
            FSharpOption<SystemSeqRefIndex> targetIdx = string.IsNullOrWhiteSpace(targetSys) ? null : MapModule.TryFind(targetSys, refIndexBySysName);
            if (targetIdx != null && apiNameOpt != null)
            {
                FSharpOption<int> apiIdx = MapModule.TryFind(apiNameOpt.Value, targetIdx.Value.apiIndexByName);
                if (apiIdx != null)
                {
                    nodes.Add(makeModelRefWithConcept("TargetApi", "TargetApi", null, ListModule.OfArray(new[]
                    {
                        Tuple.Create("Submodel", targetIdx.Value.submodelId),
                        Tuple.Create("SubmodelElementList", "Apis"),
                        Tuple.Create("SubmodelElementCollection", apiIdx.Value.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    })));
                }
            }
            FSharpOption<string> shellId = string.IsNullOrWhiteSpace(targetSys) ? null : MapModule.TryFind(targetSys, sysShellIdBySysName);
            if (shellId != null)
            {
                nodes.Add(AasElementNode.NewAasRefFull("TargetShellRef", FSharpOption<string>.Some("Target System AAS Shell Reference"), FSharpOption<string>.Some("https://vallezo.com/smt/SequenceControlData/1/0/TargetShellRef"), "ModelReference", null,
                    FSharpList<Tuple<string, string>>.Cons(Tuple.Create("AssetAdministrationShell", shellId.Value), FSharpList<Tuple<string, string>>.Empty)));
            }
            if (!string.IsNullOrWhiteSpace(targetSys))
            {
                nodes.Add(propStr("TargetSystem", null, targetSys));
            }
            if (apiNameOpt != null && !string.IsNullOrWhiteSpace(apiNameOpt.Value))
            {
                nodes.Add(propStr("TargetApiName", null, apiNameOpt.Value));
            }
            return ListModule.OfSeq(nodes);
        }

        /// <summary>
        /// One compiled call of a work: its index and target, the predecessor calls of the same
        /// work (by call index, else by call id), its guards, observation and interlocks.
        /// </summary>
        internal static AasElementNode buildCallSpecNode(bool leanMode, string sysName, string selfSmId, int fIdx, int wIdx, FSharpMap<int, int> callPosByCallIndex, FSharpMap<string, int> callPosByCallId, FSharpMap<string, string> sysShellIdBySysName, FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, string projectUid, FSharpOption<CallBindingDecl> authoredBinding, IrCallSpec cs)
        {
            var nodes = new List<AasElementNode>();
            nodes.Add(propInt("CallIndex", null, cs.CallIndex));
            nodes.AddRange(buildCallTargetNodes(sysShellIdBySysName, refIndexBySysName, cs.TargetSystemName, cs.TargetApiNameOpt));
            if (!string.IsNullOrWhiteSpace(cs.TargetWorkId))
            {
                nodes.Add(propStr("TargetWorkId", null, cs.TargetWorkId));
            }
            if (cs.ReuseCompleted)
            {
                nodes.Add(propBool("ReuseCompleted", null, true));
            }
            FSharpList<int> predPositions = !cs.PredecessorCallIndices.IsEmpty
                ? ListModule.Choose(new CallPosByIndexLookup(callPosByCallIndex), cs.PredecessorCallIndices)
                : ListModule.Choose(new CallPosByIdLookup(callPosByCallId), ListModule.Filter(FuncConvert.FromFunc<string, bool>(p => !string.IsNullOrWhiteSpace(p)), cs.PredecessorCallIds));
            if (!predPositions.IsEmpty)
            {
                nodes.Add(SubmodelList("Predecessors", "Predecessor", "Predecessors", null, ListModule.MapIndexed(new ElementNodeBuilder(selfSmId, fIdx, wIdx), ListModule.Distinct(predPositions))));
            }
            if (cs.WhenExpr != null && !string.IsNullOrWhiteSpace(cs.WhenExpr.Value))
            {
                nodes.Add(propStr("WhenGuard", null, cs.WhenExpr.Value));
            }
            if (cs.WhileExpr != null && !string.IsNullOrWhiteSpace(cs.WhileExpr.Value))
            {
                nodes.Add(propStr("WhileGuard", null, cs.WhileExpr.Value));
            }
            if (cs.ObserveExprOpt != null && !string.IsNullOrWhiteSpace(cs.ObserveExprOpt.Value))
            {
                nodes.Add(propStr("ObserveExpr", null, cs.ObserveExprOpt.Value));
            }
            if (!cs.Interlocks.IsEmpty)
            {
                nodes.Add(SubmodelList("Interlocks", "Interlock", "Interlocks", null, ListModule.MapIndexed(new InterlockNodeBuilderPlain(leanMode), cs.Interlocks)));
            }
            string raw = string.IsNullOrWhiteSpace(cs.RawTargetRef) ? cs.CallId : cs.RawTargetRef;
            return AasElementNode.NewAasSmc(makeScopedIdShort("Call", "Call_" + raw), FSharpOption<string>.Some(raw), ensureUniqueSiblings(ListModule.OfSeq(nodes)));
        }
        /// <summary>
        /// True when (x, y, z) equals (ex, ey, ez) within 1e-6 per component.
        /// </summary>
        internal static bool etw(double x, double y, double z, double ex, double ey, double ez)
        {
            return Math.Abs(x - ex) < 1e-6 && Math.Abs(y - ey) < 1e-6 && Math.Abs(z - ez) < 1e-6;
        }
    }
}
