/*
 * Function objects used by the AasType2Model builders: they build motion-binding and twin-instance
 * element nodes, test which system names resolve to a root instance, read system names out of
 * SequenceControlData submodels, and turn system declarations, works and roles into name/kind
 * tuples. Each class carries its captured values as public fields set once in its constructor and
 * does its work in Invoke. Classes that capture nothing expose a single shared Instance. In the
 * returned options, null is F# None: callers such as TryPick and Choose skip those results, and
 * Some results are kept.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using JsonObj = System.Text.Json.Nodes.JsonObject;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// Closure over one twin instance's context that turns a (work, workIdx, targetRef, node)
        /// tuple into a MotionBinding collection. Every motion built by one instance shares the
        /// same reference index, joint nodes and host index.
        /// </summary>
        [Serializable]
        internal sealed class MotionBindingBuilder : FSharpFunc<Tuple<IrWork, int, string, AasElementNode>, AasElementNode>
        {
            /// <summary>
            /// Per-system reference indexes, passed unchanged to BuildMotionSourceNodes.
            /// </summary>
            public FSharpMap<string, SystemSeqRefIndex> refIndexBySysName;
            public string ownerArtifactsSmId;
            public int instIdx;
            public FSharpList<AasElementNode> jointNodes;
            /// <summary>
            /// Joint lookup by idShort that goes with jointNodes. Both are handed to
            /// BuildMotionSourceNodes together.
            /// </summary>
            public FSharpMap<string, int> jointIdxByIdShort;
            /// <summary>
            /// Host system index. None means no host reference is available to
            /// BuildMotionSourceNodes.
            /// </summary>
            public FSharpOption<SystemSeqRefIndex> hostIdxOpt;
            /// <summary>
            /// Turns a proposed id into the motion id this binding uses. It is called once per
            /// Invoke, so each work makes one claim.
            /// </summary>
            public FSharpFunc<string, string> claimMotionId;

            internal MotionBindingBuilder(FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, string ownerArtifactsSmId, int instIdx, FSharpList<AasElementNode> jointNodes, FSharpMap<string, int> jointIdxByIdShort, FSharpOption<SystemSeqRefIndex> hostIdxOpt, FSharpFunc<string, string> claimMotionId)
            {
                this.refIndexBySysName = refIndexBySysName;
                this.ownerArtifactsSmId = ownerArtifactsSmId;
                this.instIdx = instIdx;
                this.jointNodes = jointNodes;
                this.jointIdxByIdShort = jointIdxByIdShort;
                this.hostIdxOpt = hostIdxOpt;
                this.claimMotionId = claimMotionId;
            }

            /// <summary>
            /// Builds one binding. The fourth tuple item is not read; the node is built only from
            /// the work, its index and targetRef.
            /// </summary>
            public override AasElementNode Invoke(Tuple<IrWork, int, string, AasElementNode> tupledArg)
            {
                IrWork work = tupledArg.Item1;
                int workIdx = tupledArg.Item2;
                string targetRef = tupledArg.Item3;
                // The claim is made before any node is built, so it happens even if node building
                // later throws.
                string motionId = claimMotionId.Invoke("Motion_" + work.SourceName);
                // A blank flow name or the flow "root" leaves the name unqualified. For example
                // FlowName "Line1" with SourceName "Pick" gives "Line1.Pick", and FlowName "root"
                // gives just "Pick".
                string qualifiedName =
                    string.IsNullOrWhiteSpace(work.FlowName) || string.Equals(work.FlowName, "root")
                        ? work.SourceName
                        : work.FlowName + "." + work.SourceName;
                // Passes the work and its index as Some, with the literal role "Work" and the
                // timing field name "Duration". The result holds two optional source nodes and one
                // required node.
                Tuple<FSharpOption<AasElementNode>, FSharpOption<AasElementNode>, AasElementNode> parts =
                    BuildMotionSourceNodes(refIndexBySysName, ownerArtifactsSmId, instIdx, jointNodes, jointIdxByIdShort, hostIdxOpt, FSharpOption<IrWork>.Some(work), FSharpOption<int>.Some(workIdx), "Work", qualifiedName, targetRef, "Duration");

                // Child order is fixed: mode, optional sources, target/hold values, the required
                // part, then interpolation.
                List<AasElementNode> nodes = new List<AasElementNode>();
                nodes.Add(propStr("BindingMode", null, "WorkPhaseLerp"));
                // An F# option that is None is represented as null, so these checks add only the
                // parts that are present.
                if (parts.Item1 != null)
                    nodes.Add(parts.Item1.Value);
                if (parts.Item2 != null)
                    nodes.Add(parts.Item2.Value);
                // The binding's value range is from SafeHoldValue 0 to ActiveTargetValue 100, with
                // the interpolation given below.
                nodes.Add(propDouble("ActiveTargetValue", null, 100d));
                nodes.Add(propDouble("SafeHoldValue", null, 0d));
                // The third part has no option wrapper and is always included.
                nodes.Add(parts.Item3);
                nodes.Add(propStr("Interpolation", null, "SmoothStep"));

                // The collection idShort is scoped by the claimed motion id, and qualifiedName is
                // passed as its optional second field. Children go through ensureUniqueSiblings so
                // that repeated idShorts among them are handled before the node is returned.
                return AasElementNode.NewAasSmc(makeScopedIdShort("MotionBinding", motionId), FSharpOption<string>.Some(qualifiedName), ensureUniqueSiblings(ListModule.OfSeq(nodes)));
            }
        }

        /// <summary>
        /// Predicate over system names. It is true when ResolveRootInstance finds a root instance
        /// for the name, using the parsed root JSON and the scope-matching functions.
        /// </summary>
        [Serializable]
        internal sealed class ExplicitSpecFilter : FSharpFunc<string, bool>
        {
            public FSharpList<string> allSysNames;
            public ControlProjectIr ControlProject;
            public FSharpOption<JsonObj> parsedRootOpt;
            public FSharpSet<string> defaultAutoWorkKeys;
            public FSharpFunc<string, FSharpFunc<JsonObj, bool>> matchesSystemScope;
            public FSharpFunc<JsonObj, bool> isUnscopedObj;

            internal ExplicitSpecFilter(FSharpList<string> allSysNames, ControlProjectIr ir, FSharpOption<JsonObj> parsedRootOpt, FSharpSet<string> defaultAutoWorkKeys, FSharpFunc<string, FSharpFunc<JsonObj, bool>> matchesSystemScope, FSharpFunc<JsonObj, bool> isUnscopedObj)
            {
                this.allSysNames = allSysNames;
                this.ControlProject = ir;
                this.parsedRootOpt = parsedRootOpt;
                this.defaultAutoWorkKeys = defaultAutoWorkKeys;
                this.matchesSystemScope = matchesSystemScope;
                this.isUnscopedObj = isUnscopedObj;
            }

            public override bool Invoke(string sn)
            {
                // ResolveRootInstance returns an F# option. Casting to object and comparing with
                // null tests for Some, because None is null.
                return (object)ResolveRootInstance(allSysNames, ControlProject, parsedRootOpt, defaultAutoWorkKeys, matchesSystemScope, isUnscopedObj, sn) != null;
            }
        }

        /// <summary>
        /// Predicate that selects works belonging to one system name.
        /// </summary>
        [Serializable]
        internal sealed class WorkSystemMatcher : FSharpFunc<IrWork, bool>
        {
            public string candSys;

            internal WorkSystemMatcher(string candSys)
            {
                this.candSys = candSys;
            }

            public override bool Invoke(IrWork w)
            {
                // string.Equals(string, string) is ordinal and case-sensitive, so "Cell1" does not
                // match "cell1".
                return string.Equals(w.SystemName, candSys);
            }
        }

        /// <summary>
        /// Two-argument closure (index, candidate system) that builds one twin instance node. It
        /// uses OptimizedClosures so that a call with both arguments avoids a curried intermediate.
        /// </summary>
        [Serializable]
        internal sealed class InstanceNodeBuilder : OptimizedClosures.FSharpFunc<int, string, AasElementNode>
        {
            public FSharpMap<string, string> sysShellIdBySysName;
            public FSharpMap<string, SystemSeqRefIndex> refIndexBySysName;
            public FSharpList<string> allSysNames;
            public ControlProjectIr ControlProject;
            public FSharpList<IrWork> sysWorks;
            public string ownerArtifactsSmId;
            public FSharpOption<JsonObj> parsedRootOpt;
            public FSharpSet<string> defaultAutoWorkKeys;
            public FSharpFunc<string, FSharpFunc<JsonObj, bool>> matchesSystemScope;
            public FSharpFunc<JsonObj, bool> isUnscopedObj;

            internal InstanceNodeBuilder(FSharpMap<string, string> sysShellIdBySysName, FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, FSharpList<string> allSysNames, ControlProjectIr ir, FSharpList<IrWork> sysWorks, string ownerArtifactsSmId, FSharpOption<JsonObj> parsedRootOpt, FSharpSet<string> defaultAutoWorkKeys, FSharpFunc<string, FSharpFunc<JsonObj, bool>> matchesSystemScope, FSharpFunc<JsonObj, bool> isUnscopedObj)
            {
                this.sysShellIdBySysName = sysShellIdBySysName;
                this.refIndexBySysName = refIndexBySysName;
                this.allSysNames = allSysNames;
                this.ControlProject = ir;
                this.sysWorks = sysWorks;
                this.ownerArtifactsSmId = ownerArtifactsSmId;
                this.parsedRootOpt = parsedRootOpt;
                this.defaultAutoWorkKeys = defaultAutoWorkKeys;
                this.matchesSystemScope = matchesSystemScope;
                this.isUnscopedObj = isUnscopedObj;
            }

            public override AasElementNode Invoke(int idx, string candSys)
            {
                // Collects the project's works whose SystemName is exactly candSys.
                FSharpList<IrWork> candWorks = ListModule.Filter<IrWork>(new WorkSystemMatcher(candSys), ControlProject.Works);
                // When no project work names the candidate, the instance is built from the
                // captured sysWorks. For example, with candSys "B" and no work for "B", the works
                // of the captured system are used.
                FSharpList<IrWork> works = candWorks.IsEmpty ? sysWorks : candWorks;
                return BuildTwinInstance(sysShellIdBySysName, refIndexBySysName, allSysNames, ControlProject, ownerArtifactsSmId, parsedRootOpt, defaultAutoWorkKeys, matchesSystemScope, isUnscopedObj, idx, candSys, works);
            }
        }

        /// <summary>
        /// Matches a collection, with or without qualifiers, whose idShort is "ControlArtifacts".
        /// Any other node kind gives false.
        /// </summary>
        [Serializable]
        internal sealed class ControlArtifactPredicate : FSharpFunc<AasElementNode, bool>
        {
            internal ControlArtifactPredicate()
            {
            }

            public override bool Invoke(AasElementNode node)
            {
                switch (node)
                {
                    case AasElementNode.AasSmc smc:
                        return string.Equals(smc._idShort, "ControlArtifacts");
                    case AasElementNode.AasSmcQual smcq:
                        return string.Equals(smcq._idShort, "ControlArtifacts");
                    default:
                        return false;
                }
            }

            /// <summary>
            /// The predicate captures no state, so one shared instance is enough.
            /// </summary>
            internal static readonly ControlArtifactPredicate Instance = new ControlArtifactPredicate();
        }

        /// <summary>
        /// Picks the value of a SystemName property. Blank values give None, so a list search moves
        /// on to the next node.
        /// </summary>
        [Serializable]
        internal sealed class SystemNameValueSelector : FSharpFunc<AasElementNode, FSharpOption<string>>
        {
            internal SystemNameValueSelector()
            {
            }

            public override FSharpOption<string> Invoke(AasElementNode node)
            {
                if (node is AasElementNode.AasProp prop
                    && string.Equals(prop._idShort, "SystemName")
                    && !string.IsNullOrWhiteSpace(prop._valueStr))
                    return FSharpOption<string>.Some(prop._valueStr);
                return null;
            }

            internal static readonly SystemNameValueSelector Instance = new SystemNameValueSelector();
        }

        /// <summary>
        /// Finds the system name of a SequenceControlData submodel that passes hasControlArtifacts.
        /// Any other submodel gives None.
        /// </summary>
        [Serializable]
        internal sealed class ActiveSystemSelector : FSharpFunc<AasSubmodelDoc, FSharpOption<string>>
        {
            internal ActiveSystemSelector()
            {
            }

            public override FSharpOption<string> Invoke(AasSubmodelDoc sm)
            {
                if (string.Equals(sm.idShortValue, "SequenceControlData") && hasControlArtifacts(sm))
                {
                    // The flat elements map is read first. Its SystemName is used only when it is
                    // present and not blank.
                    FSharpOption<string> fromElements = MapModule.TryFind<string, string>("SystemName", sm.elementsValue);
                    // A blank map value falls through to the structured elements instead of being
                    // returned.
                    if (fromElements != null && !string.IsNullOrWhiteSpace(fromElements.Value))
                        return FSharpOption<string>.Some(fromElements.Value);
                    // Otherwise the first non-blank SystemName property among the top-level
                    // structured elements wins. If there is none, the result is None.
                    return ListModule.TryPick<AasElementNode, string>(SystemNameValueSelector.Instance, sm.structuredElementsValue);
                }
                return null;
            }

            internal static readonly ActiveSystemSelector Instance = new ActiveSystemSelector();
        }

        /// <summary>
        /// Same test as ControlArtifactPredicate. SystemNameFromChildrenResolver uses this one when
        /// it checks a collection's children.
        /// </summary>
        [Serializable]
        internal sealed class ControlArtifactsNodeCheck : FSharpFunc<AasElementNode, bool>
        {
            internal ControlArtifactsNodeCheck()
            {
            }

            public override bool Invoke(AasElementNode node)
            {
                switch (node)
                {
                    case AasElementNode.AasSmc smc:
                        return string.Equals(smc._idShort, "ControlArtifacts");
                    case AasElementNode.AasSmcQual smcq:
                        return string.Equals(smcq._idShort, "ControlArtifacts");
                    default:
                        return false;
                }
            }

            internal static readonly ControlArtifactsNodeCheck Instance = new ControlArtifactsNodeCheck();
        }

        /// <summary>
        /// Same selection as SystemNameValueSelector: a SystemName property with a non-blank value.
        /// SystemNameFromChildrenResolver uses it on child lists.
        /// </summary>
        [Serializable]
        internal sealed class SystemNameValueFinder : FSharpFunc<AasElementNode, FSharpOption<string>>
        {
            internal SystemNameValueFinder()
            {
            }

            public override FSharpOption<string> Invoke(AasElementNode node)
            {
                if (node is AasElementNode.AasProp prop
                    && string.Equals(prop._idShort, "SystemName")
                    && !string.IsNullOrWhiteSpace(prop._valueStr))
                    return FSharpOption<string>.Some(prop._valueStr);
                return null;
            }

            internal static readonly SystemNameValueFinder Instance = new SystemNameValueFinder();
        }

        /// <summary>
        /// Gives a name for one entry of a Systems collection. Only collections that directly
        /// contain a ControlArtifacts child count as systems.
        /// </summary>
        [Serializable]
        internal sealed class SystemNameFromChildrenResolver : FSharpFunc<AasElementNode, FSharpOption<string>>
        {
            internal SystemNameFromChildrenResolver()
            {
            }

            public override FSharpOption<string> Invoke(AasElementNode node)
            {
                // Both collection shapes carry the same idShort and children, so they are unpacked
                // into shared locals.
                string idShort;
                FSharpList<AasElementNode> children;
                switch (node)
                {
                    case AasElementNode.AasSmc smc:
                        idShort = smc._idShort;
                        children = smc._children;
                        break;
                    case AasElementNode.AasSmcQual smcq:
                        idShort = smcq._idShort;
                        children = smcq._children;
                        break;
                    default:
                        return null;
                }

                // An entry without a direct ControlArtifacts child is not treated as a system and
                // yields None.
                if (!ListModule.Exists<AasElementNode>(ControlArtifactsNodeCheck.Instance, children))
                    return null;

                FSharpOption<string> picked = ListModule.TryPick<AasElementNode, string>(SystemNameValueFinder.Instance, children);
                // The entry's own idShort is the fallback name, unless it is blank.
                FSharpOption<string> fallback = string.IsNullOrWhiteSpace(idShort) ? null : FSharpOption<string>.Some(idShort);
                // A SystemName property among the children takes priority over the idShort. For
                // example, a child SystemName "Press" under idShort "Sys_0" gives "Press".
                return picked ?? fallback;
            }

            internal static readonly SystemNameFromChildrenResolver Instance = new SystemNameFromChildrenResolver();
        }

        /// <summary>
        /// Maps one top-level element to the system names it holds. Only a collection named
        /// "Systems" gives any names, and entries that resolve to None are dropped by Choose.
        /// </summary>
        [Serializable]
        internal sealed class SystemNamesCollector : FSharpFunc<AasElementNode, FSharpList<string>>
        {
            internal SystemNamesCollector()
            {
            }

            public override FSharpList<string> Invoke(AasElementNode node)
            {
                switch (node)
                {
                    case AasElementNode.AasSmc smc when string.Equals(smc._idShort, "Systems"):
                        return ListModule.Choose<AasElementNode, string>(SystemNameFromChildrenResolver.Instance, smc._children);
                    case AasElementNode.AasSmcQual smcq when string.Equals(smcq._idShort, "Systems"):
                        return ListModule.Choose<AasElementNode, string>(SystemNameFromChildrenResolver.Instance, smcq._children);
                    default:
                        return FSharpList<string>.Empty;
                }
            }

            internal static readonly SystemNamesCollector Instance = new SystemNamesCollector();
        }

        /// <summary>
        /// Lists the system names declared in a SequenceControlData submodel. The names of all its
        /// top-level elements are concatenated in order.
        /// </summary>
        [Serializable]
        internal sealed class ActiveSystemCollector : FSharpFunc<AasSubmodelDoc, FSharpList<string>>
        {
            internal ActiveSystemCollector()
            {
            }

            public override FSharpList<string> Invoke(AasSubmodelDoc sm)
            {
                // A submodel whose id contains ":system:" (ordinal match) is skipped and gives an
                // empty list. Only other SequenceControlData submodels are scanned.
                if (string.Equals(sm.idShortValue, "SequenceControlData") && !sm.idValue.Contains(":system:", StringComparison.Ordinal))
                    return ListModule.Collect<AasElementNode, string>(SystemNamesCollector.Instance, sm.structuredElementsValue);
                return FSharpList<string>.Empty;
            }

            internal static readonly ActiveSystemCollector Instance = new ActiveSystemCollector();
        }

        /// <summary>
        /// Wraps a string-to-string function and passes each call straight through to Inner.
        /// </summary>
        [Serializable]
        internal sealed class ForwardingStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal ForwardingStringFunc(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Wraps a curried two-string function. Each partial application is wrapped again in
        /// ForwardingStringFunc, so the final call still reaches Inner's result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunc3 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedStringFunc3(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new ForwardingStringFunc(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Declared systems become (name, kind, Some declaration) triples, which keep the
        /// declaration for later use.
        /// </summary>
        [Serializable]
        internal sealed class SystemDeclToTuple : FSharpFunc<SystemDecl, Tuple<string, SystemKind, FSharpOption<SystemDecl>>>
        {
            internal SystemDeclToTuple()
            {
            }

            public override Tuple<string, SystemKind, FSharpOption<SystemDecl>> Invoke(SystemDecl s)
            {
                return new Tuple<string, SystemKind, FSharpOption<SystemDecl>>(s.Name, s.Kind, FSharpOption<SystemDecl>.Some(s));
            }

            internal static readonly SystemDeclToTuple Instance = new SystemDeclToTuple();
        }

        /// <summary>
        /// Key selector that takes the system name from a (name, kind) pair and ignores the kind.
        /// </summary>
        [Serializable]
        internal sealed class SystemNameKey : FSharpFunc<Tuple<string, SystemKind>, string>
        {
            internal SystemNameKey()
            {
            }

            public override string Invoke(Tuple<string, SystemKind> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly SystemNameKey Instance = new SystemNameKey();
        }

        /// <summary>
        /// Reads the (SystemName, SystemKind) pair of a work. Repeated works of one system give
        /// equal pairs.
        /// </summary>
        [Serializable]
        internal sealed class WorkSystemTupler : FSharpFunc<IrWork, Tuple<string, SystemKind>>
        {
            internal WorkSystemTupler()
            {
            }

            public override Tuple<string, SystemKind> Invoke(IrWork w)
            {
                return new Tuple<string, SystemKind>(w.SystemName, w.SystemKind);
            }

            internal static readonly WorkSystemTupler Instance = new WorkSystemTupler();
        }

        /// <summary>
        /// Same name selection as SystemNameKey, with the kind ignored.
        /// </summary>
        [Serializable]
        internal sealed class KindedNameSelector : FSharpFunc<Tuple<string, SystemKind>, string>
        {
            internal KindedNameSelector()
            {
            }

            public override string Invoke(Tuple<string, SystemKind> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly KindedNameSelector Instance = new KindedNameSelector();
        }

        /// <summary>
        /// Gives a kind to a system that is known only through a relative role. The role itself
        /// does not affect the result.
        /// </summary>
        [Serializable]
        internal sealed class RoleToKindMapper : FSharpFunc<Tuple<string, RelativeSystemRole>, Tuple<string, SystemKind>>
        {
            public ControlProjectIr ControlProject;

            internal RoleToKindMapper(ControlProjectIr ir)
            {
                this.ControlProject = ir;
            }

            public override Tuple<string, SystemKind> Invoke(Tuple<string, RelativeSystemRole> tupledArg)
            {
                string name = tupledArg.Item1;
                // A name found in the project's ActiveSystems is ActiveSystem, and anything else
                // becomes PassiveSystem.
                SystemKind kind = ListContainsSysName<string>(name, name, ControlProject.ActiveSystems)
                    ? SystemKind.ActiveSystem
                    : SystemKind.PassiveSystem;
                return new Tuple<string, SystemKind>(name, kind);
            }
        }

        /// <summary>
        /// Keeps only roles whose system name is not already in knownSet. Matching uses the set's
        /// ordinal string order.
        /// </summary>
        [Serializable]
        internal sealed class SystemNameNotInSet : FSharpFunc<Tuple<string, RelativeSystemRole>, bool>
        {
            public FSharpSet<string> knownSet;

            internal SystemNameNotInSet(FSharpSet<string> knownSet)
            {
                this.knownSet = knownSet;
            }

            public override bool Invoke(Tuple<string, RelativeSystemRole> tupledArg)
            {
                return !SetModule.Contains<string>(tupledArg.Item1, knownSet);
            }
        }

        [Serializable]
        internal sealed partial class SystemKindPairMapper : FSharpFunc<Tuple<string, SystemKind>, Tuple<string, SystemKind, FSharpOption<SystemDecl>>>
        {
            /// <summary>
            /// Stateless, so the shared Instance is used.
            /// </summary>
            internal SystemKindPairMapper()
            {
            }

            /// <summary>A system taken from the works or roles has no declaration.</summary>
            public override Tuple<string, SystemKind, FSharpOption<SystemDecl>> Invoke(Tuple<string, SystemKind> pair)
            {
                // The declaration slot is null, which is F# None. These triples therefore have the
                // same type as the ones SystemDeclToTuple produces from real declarations.
                return new Tuple<string, SystemKind, FSharpOption<SystemDecl>>(pair.Item1, pair.Item2, null);
            }

            internal static readonly SystemKindPairMapper Instance = new SystemKindPairMapper();
        }
    }
}
