/*
 * Builds the SequenceControlData submodel document for one system, and supplies small helpers that
 * read strings, numbers and three-value tuples from JSON. The builder gets its lookups (IO
 * bindings keyed per work, origin entry and sink work sets, mutex and zone mutex owners, IO
 * binding owners) from a prebuilt IrSystemIndex when one is given. Without one, it derives them by
 * scanning the whole ControlProjectIr. It then maps variables, observes, APIs, flow groups, edges
 * and mutexes to element nodes and assembles them as the submodel's top-level items. A separate
 * function recovers a system UID from a submodel id, or hashes the system name into one when none
 * is found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// 시스템 하나의 SequenceControlData 서브모델 문서를 구성합니다.
        /// </summary>
        internal static AasSubmodelDoc buildSystemSequenceControlDataFromStruct(
            FSharpOption<IrSystemIndex> idxOpt,
            bool leanMode,
            FSharpMap<string, string> sysShellIdBySysName,
            FSharpOption<FSharpMap<string, SystemSeqRefIndex>> refIndexBySysNameOpt,
            string _pName,
            string _langVer,
            string sysName,
            FSharpList<string> allSysNames,
            FSharpOption<SystemDecl> sysOpt,
            ControlProjectIr ir,
            FSharpList<VariableDecl> vars,
            FSharpList<ObserveDecl> obss,
            FSharpList<ApiDecl> apis,
            FSharpList<IrWork> sysWorksInIr,
            FSharpMap<string, IrWork> sysWorkById,
            FSharpFunc<IrWork, bool> isSysDirectWork,
            FSharpList<Tuple<string, bool, FSharpList<IrWork>>> flowGroups,
            FSharpList<IrEdgeGroup> sysEdgeList,
            SystemSeqRefIndex selfRefIndex)
        {
            // The reference index map must contain this system. A caller-supplied map keeps its
            // own entry for sysName if it has one, and gains selfRefIndex only when that key is
            // missing. A map built from allSysNames always ends with selfRefIndex for sysName,
            // because Map.Add replaces an existing key.
            FSharpMap<string, SystemSeqRefIndex> refIndexBySysName;
            if (refIndexBySysNameOpt != null)
            {
                var m = refIndexBySysNameOpt.Value;
                refIndexBySysName = MapModule.ContainsKey(sysName, m) ? m : m.Add(sysName, selfRefIndex);
            }
            else
            {
                refIndexBySysName = MapModule.OfList(
                        ListModule.Map<string, Tuple<string, SystemSeqRefIndex>>(
                            new SystemRefIndexMapper(leanMode, sysName, ir, selfRefIndex), allSysNames))
                    .Add(sysName, selfRefIndex);
            }

            // This one id is the parent reference passed to the API, flow group, edge and mutex
            // builders and to the IO port bindings.
            string sysSubmodelId = selfRefIndex.submodelId;

            // These ref cells are filled in both branches below before FlowGroupNodeMapper
            // receives them, so the mapper never sees the initial null.
            var ioEntries = new FSharpRef<FSharpMap<string, IoBindingEntry>>(null);
            var sysWorksInIrSet = new FSharpRef<FSharpSet<string>>(null);
            var sysWorksInSysSet = new FSharpRef<FSharpSet<string>>(null);
            if (idxOpt != null)
            {
                var indexed = idxOpt.Value;
                ioEntries.Value = indexed.IoByWorkIndex;
                sysWorksInIrSet.Value = indexed.OriginEntryIds;
                sysWorksInSysSet.Value = indexed.OriginSinkIds;
            }
            else
            {
                // Without an index, IO bindings are keyed with IoBindingByNameKey. Map.ofList
                // keeps the later entry when two bindings share a key.
                ioEntries.Value = MapModule.OfList(
                    ListModule.Map<IoBindingEntry, Tuple<string, IoBindingEntry>>(IoBindingByNameKey.Instance, ir.IoBindingPlan));
                sysWorksInIrSet.Value = new FSharpSet<string>(ir.OriginEntryWorkIds);
                sysWorksInSysSet.Value = new FSharpSet<string>(ir.OriginSinkWorkIds);
            }

            FSharpMap<string, WorkDecl> sysWorkByName;
            if (sysOpt != null)
            {
                var sys = sysOpt.Value;
                // Unrolled works are preferred whenever the system has any. Works declared inside
                // flows are appended after them.
                var baseWorks = sys.UnrolledWorks.IsEmpty ? sys.Works : sys.UnrolledWorks;
                var worksInSys = ListModule.Append(
                    baseWorks,
                    ListModule.Collect<FlowDecl, WorkDecl>(FlowWorkSelector.Instance, sys.Flows));
                // Because flow works come last, a flow work replaces a base work of the same name
                // in this map.
                sysWorkByName = MapModule.OfList(
                    ListModule.Map<WorkDecl, Tuple<string, WorkDecl>>(WorkByNameKey.Instance, worksInSys));
            }
            else
            {
                sysWorkByName = MapModule.Empty<string, WorkDecl>();
            }

            FSharpList<AasElementNode> varEntriesSml = ListModule.Map<VariableDecl, AasElementNode>(VariableNodeBuilder.Instance, vars);
            FSharpList<AasElementNode> obsEntriesSml = ListModule.Map<ObserveDecl, AasElementNode>(ObserveElementBuilder.Instance, obss);
            FSharpList<AasElementNode> apiEntriesSml = ListModule.Map<ApiDecl, AasElementNode>(
                new ApiElementBuilder(leanMode, selfRefIndex, sysSubmodelId), apis);
            // MapIndexed gives the mapper each flow group's zero-based position along with the
            // group.
            FSharpList<AasElementNode> flowGroupEntriesSml = ListModule.MapIndexed<Tuple<string, bool, FSharpList<IrWork>>, AasElementNode>(
                new FlowGroupNodeMapper(leanMode, sysShellIdBySysName, ir, refIndexBySysName, sysSubmodelId, ioEntries, sysWorksInIrSet, sysWorksInSysSet, sysWorkByName),
                flowGroups);
            FSharpList<AasElementNode> edgeEntriesSml = ListModule.Map<IrEdgeGroup, AasElementNode>(
                CreateEdgeGroupMapper(leanMode, sysName, sysWorkById, selfRefIndex, isSysDirectWork, sysSubmodelId, true),
                sysEdgeList);

            FSharpList<IrMutex> sysMutexList;
            if (idxOpt != null)
            {
                // A system missing from the index gets an empty list instead of a lookup failure.
                // The zone mutex and IO binding lookups below follow the same pattern.
                if (!idxOpt.Value.MutexOwnerIndex.TryGetValue(sysName, out sysMutexList))
                    sysMutexList = FSharpList<IrMutex>.Empty;
            }
            else
            {
                sysMutexList = ListModule.Filter<IrMutex>(new MutexOfSystemFilter(sysName), ir.Mutexes);
            }

            FSharpList<IrZoneMutex> sysZoneMutexList;
            if (idxOpt != null)
            {
                if (!idxOpt.Value.ZoneMutexOwnerIndex.TryGetValue(sysName, out sysZoneMutexList))
                    sysZoneMutexList = FSharpList<IrZoneMutex>.Empty;
            }
            else
            {
                sysZoneMutexList = ListModule.Filter<IrZoneMutex>(new ZoneMutexOfSystemFilter(sysName), ir.ZoneMutexes);
            }

            // Mutexes come first and zone mutexes after them, and both end up in the single
            // "Mutexes" group.
            FSharpList<AasElementNode> sysMutexes = ListModule.Append(
                ListModule.Map<IrMutex, AasElementNode>(new MutexNodeBuilder(sysName, selfRefIndex, sysSubmodelId), sysMutexList),
                ListModule.Map<IrZoneMutex, AasElementNode>(new ZoneMutexNodeMapper(sysName, selfRefIndex, sysSubmodelId), sysZoneMutexList));

            // The physical IO check only affects lean mode, where it decides whether any IO
            // bindings are emitted.
            bool hasPhysicalIo = idxOpt != null
                ? hasPhysicalIoForSystemIndexed(idxOpt.Value, sysName, sysOpt)
                : hasPhysicalIoForSystem(sysName, sysOpt, ir);

            FSharpList<IoBindingEntry> entries;
            if (idxOpt != null)
            {
                if (!idxOpt.Value.IoBindingOwnerIndex.TryGetValue(sysName, out entries))
                    entries = FSharpList<IoBindingEntry>.Empty;
            }
            else
            {
                entries = ListModule.Filter<IoBindingEntry>(new IoBindingOfSystemFilter(sysName, allSysNames, ir), ir.IoBindingPlan);
            }

            FSharpList<IoBindingEntry> mergedIo;
            // In lean mode, a system with physical IO gets its real bindings filtered from the
            // pool, merged with entries for its declared variables and observes. A system without
            // physical IO gets no bindings. Outside lean mode, the owner entries are used
            // unchanged.
            if (leanMode)
            {
                if (hasPhysicalIo)
                {
                    var real = idxOpt != null
                        ? filterRealIoBindingsForPoolIndexed(idxOpt.Value, entries)
                        : filterRealIoBindingsForPool(ir, entries);
                    var declared = buildSystemDeclaredVarAndObserveIoEntries(idxOpt, sysName, sysOpt, ir);
                    mergedIo = mergeRealWorkAndDeclaredIoBindings(real, declared);
                }
                else
                {
                    mergedIo = FSharpList<IoBindingEntry>.Empty;
                }
            }
            else
            {
                mergedIo = entries;
            }

            // The IO port bindings node is built even when mergedIo is empty. Lean mode then omits
            // it, while full mode always adds it.
            AasElementNode ioPortBindingsSml = buildIoPortBindingsSml(sysSubmodelId, selfRefIndex.workCoordsByRef2, mergedIo);
            // The submodel's property pairs hold only the system name.
            FSharpMap<string, string> sysPropPairs = MapModule.OfList(
                FSharpList<Tuple<string, string>>.Cons(Tuple.Create("SystemName", sysName), FSharpList<Tuple<string, string>>.Empty));

            FSharpList<AasElementNode> topLevelItems;
            // Lean mode adds a group only when it has entries. SystemName is always first, and
            // SystemDimensions appears only for a declared system with dimensions.
            if (leanMode)
            {
                var groups = new List<AasElementNode>();
                groups.Add(propStr("SystemName", null, sysName));
                // Each dimension is formatted separately and the results are joined with commas.
                if (sysOpt != null && !sysOpt.Value.Dimensions.IsEmpty)
                    groups.Add(propStr("SystemDimensions", null, string.Join(",", ListModule.Map<int, string>(DimensionFormatter.Instance, sysOpt.Value.Dimensions))));
                if (!varEntriesSml.IsEmpty) groups.Add(SubmodelList("Variables", "Variable", "Variables", null, varEntriesSml));
                if (!obsEntriesSml.IsEmpty) groups.Add(SubmodelList("Observes", "Observe", "Observes", null, obsEntriesSml));
                if (!apiEntriesSml.IsEmpty) groups.Add(SubmodelList("Apis", "Api", "Apis", null, apiEntriesSml));
                if (!flowGroupEntriesSml.IsEmpty) groups.Add(SubmodelList("Flows", "Flow", "Flows", null, flowGroupEntriesSml));
                if (!edgeEntriesSml.IsEmpty) groups.Add(SubmodelList("Edges", "Edge", "Edges", null, edgeEntriesSml));
                if (!sysMutexes.IsEmpty) groups.Add(SubmodelList("Mutexes", "Mutex", "Mutexes", null, sysMutexes));
                if (!mergedIo.IsEmpty) groups.Add(ioPortBindingsSml);
                // Sibling uniqueness is enforced on the final assembled list, after all optional
                // groups have been added.
                topLevelItems = ensureUniqueSiblings(ListModule.OfSeq(groups));
            }
            else
            {
                // Full mode emits every list group even when empty, so the document shape stays
                // the same across systems.
                var listBy = new List<AasElementNode>();
                listBy.Add(propStr("SystemName", null, sysName));
                if (sysOpt != null && !sysOpt.Value.Dimensions.IsEmpty)
                    listBy.Add(propStr("SystemDimensions", null, string.Join(",", ListModule.Map<int, string>(DimensionValueFormatter.Instance, sysOpt.Value.Dimensions))));
                listBy.Add(SubmodelList("Variables", "Variable", "Variables", null, varEntriesSml));
                listBy.Add(SubmodelList("Observes", "Observe", "Observes", null, obsEntriesSml));
                listBy.Add(SubmodelList("Apis", "Api", "Apis", null, apiEntriesSml));
                listBy.Add(SubmodelList("Flows", "Flow", "Flows", null, flowGroupEntriesSml));
                listBy.Add(SubmodelList("Edges", "Edge", "Edges", null, edgeEntriesSml));
                listBy.Add(SubmodelList("Mutexes", "Mutex", "Mutexes", null, sysMutexes));
                listBy.Add(ioPortBindingsSml);
                topLevelItems = ensureUniqueSiblings(ListModule.OfSeq(listBy));
            }

            // The Works count comes from sysWorksInIr, while the Flows, Edges and Apis counts come
            // from the built node lists.
            string summary = $"System={sysName}, Flows={flowGroupEntriesSml.Length}, Works={sysWorksInIr.Length}, Edges={edgeEntriesSml.Length}, Apis={apiEntriesSml.Length}";
            return new AasSubmodelDoc(
                sysSubmodelId,
                "SequenceControlData",
                FSharpOption<string>.Some($"{sysName} SequenceControlData"),
                AasxSemantics.SequenceControlDataSubmodelUri,
                summary,
                sysPropPairs,
                topLevelItems);
        }

        /// <summary>
        /// 서브모델 ID에서 시스템 UID를 추출합니다. 찾지 못하면 시스템 이름으로부터 결정적 UID를 만듭니다.
        /// </summary>
        internal static string extractSystemUidFromSubmodelId(string sysName, string smId)
        {
            // Two prefixes are tried in order: first the one with the normalized name segment,
            // then one with the raw system name. The UID is whatever etk extracts after the first
            // prefix that matches.
            string segFull = makeUrnSegment("System", sysName);
            string sysMarkerFull = $"urn:melronor:aas:sm:system:{segFull}:";
            string legacySysMarker = $"urn:melronor:aas:sm:system:{sysName}:";
            FSharpOption<string> extractedUid = etk(smId, sysMarkerFull) ?? etk(smId, legacySysMarker);
            if (extractedUid != null)
                return extractedUid.Value;
            // Fallback UID: a null name is treated as "Main", the string is SHA-256 hashed, and
            // the first 12 lowercase hex characters (6 bytes) follow "sys_". The result is a
            // 16-character id that is the same on every run for the same name.
            string nonNullSysName = sysName == null ? "Main" : sysName;
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("melronor-system-uid/2.0:default:" + nonNullSysName));
            return "sys_" + Convert.ToHexString(hash).ToLowerInvariant().Substring(0, 12);
        }

        /// <summary>
        /// JsonObject에서 주어진 이름 목록 중 처음 찾은 속성 노드를 반환합니다.
        /// </summary>
        internal static FSharpOption<JsonNode> tryGetPropCi(JsonObject obj, FSharpList<string> names)
        {
            // A null object yields None rather than throwing.
            if (obj == null)
                return null;
            // Names are tried in list order, and the first name for which the finder returns a
            // node wins.
            return ListModule.TryPick<string, JsonNode>(new JsonObjectPropertyFinder(obj), names);
        }

        /// <summary>
        /// 속성의 문자열 값을 앞뒤 공백을 제거해 반환합니다. 비어 있으면 None.
        /// </summary>
        internal static FSharpOption<string> tryGetStrCi(JsonObject obj, FSharpList<string> names)
        {
            FSharpOption<JsonNode> found = tryGetPropCi(obj, names);
            // Only JSON values qualify. A found object or array yields None just like a missing
            // property.
            if (found != null && found.Value is JsonValue jv)
            {
                string s = "";
                // A value that is not a string, or that is empty or whitespace, yields None. A
                // non-empty string is returned trimmed.
                if (jv.TryGetValue<string>(out s) && !string.IsNullOrWhiteSpace(s))
                    return FSharpOption<string>.Some(s.Trim());
                return null;
            }
            return null;
        }

        /// <summary>
        /// JSON 노드에서 숫자 값을 추출합니다. int/long/double/string 타입을 지원합니다.
        /// </summary>
        internal static FSharpOption<double> tryGetFloatNode(JsonNode n)
        {
            if (n == null)
                return null;
            if (n is JsonValue jv)
            {
                double dbl = 0d;
                int i32 = 0;
                long i64 = 0L;
                string s = "";
                // The number types are tried in order: double, then int, then long. A string value
                // is parsed last.
                if (jv.TryGetValue<double>(out dbl))
                    return FSharpOption<double>.Some(dbl);
                if (jv.TryGetValue<int>(out i32))
                    return FSharpOption<double>.Some(i32);
                if (jv.TryGetValue<long>(out i64))
                    return FSharpOption<double>.Some(i64);
                if (jv.TryGetValue<string>(out s))
                {
                    // String parsing uses the invariant culture with Float style. So " 1.5e3 "
                    // gives 1500, while "1,5" and thousands separators fail and yield None.
                    if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
                        return FSharpOption<double>.Some(v);
                    return null;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// "[x,y,z]" 또는 "x y z" 형태의 문자열을 숫자 목록으로 읽습니다. 한 토큰이라도 숫자가 아니면 None.
        /// </summary>
        internal static FSharpOption<FSharpList<double>> tryParseNumberListString(string s)
        {
            // Null, empty and whitespace-only input yields None.
            if (string.IsNullOrWhiteSpace(s))
                return null;
            // 외곽 [ ] 제거
            string inner0 = s.Trim().TrimStart('[').TrimEnd(']');
            // Commas and spaces both separate tokens, and empty tokens are dropped. So "[1, 2,3]"
            // gives the three tokens "1", "2" and "3".
            string[] tok = inner0.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            FSharpList<double> parsed = ArrayModule.ToList(ArrayModule.Choose<string, double>(NumberTokenParser.Instance, tok));
            // Choose drops tokens that fail to parse, so comparing counts detects any bad token.
            // For "1 x 3" there are 3 tokens but only 2 parse, so the result is None. For "[]"
            // there are no tokens, so the result is also None.
            if (parsed.Length == tok.Length && parsed.Length > 0)
                return FSharpOption<FSharpList<double>>.Some(parsed);
            return null;
        }

        /// <summary>
        /// JsonValue에서 3개 값을 추출합니다. 숫자(균등) 또는 "[x,y,z]" / "[a]" 문자열.
        /// </summary>
        internal static FSharpOption<Tuple<double, double, double>> TryGetScaledTriple(double scaleFactor, JsonValue jv, Unit unitVar)
        {
            string s = "";
            // A non-blank string takes priority and is never retried as a number. If it is not a
            // parsable list of one or three values, the result is None.
            if (jv.TryGetValue<string>(out s) && !string.IsNullOrWhiteSpace(s))
            {
                FSharpOption<FSharpList<double>> parsed = tryParseNumberListString(s);
                if (parsed != null)
                {
                    FSharpList<double> values = parsed.Value;
                    // Three values are scaled one by one. With scaleFactor 0.001, "[100,200,300]"
                    // gives (0.1, 0.2, 0.3).
                    if (values.Length == 3)
                    {
                        double px = values[0];
                        double py = values[1];
                        double pz = values[2];
                        return FSharpOption<Tuple<double, double, double>>.Some(Tuple.Create(px * scaleFactor, py * scaleFactor, pz * scaleFactor));
                    }
                    // A single value is repeated on all three axes: with scaleFactor 2, "[5]"
                    // gives (10, 10, 10). Lists of two, or of four or more, fall through to None.
                    if (values.Length == 1)
                    {
                        double pa = values[0];
                        return FSharpOption<Tuple<double, double, double>>.Some(Tuple.Create(pa * scaleFactor, pa * scaleFactor, pa * scaleFactor));
                    }
                }
                return null;
            }
            double d = 0d;
            // A plain number, or a value given as a blank string, reaches this point. A number is
            // scaled and repeated on all three axes, and anything else yields None.
            if (jv.TryGetValue<double>(out d))
            {
                double t = d * scaleFactor;
                return FSharpOption<Tuple<double, double, double>>.Some(Tuple.Create(t, t, t));
            }
            return null;
        }
    }
}
