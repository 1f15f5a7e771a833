/*
 * Builds the Asset Administration Shell record for each system and collects port bindings from
 * submodels. ShellDocBuilder takes a system's index and its (name, kind, optional declaration)
 * tuple. It builds the sequence-control submodel, adds children to it, derives URN identifiers and
 * the list of submodel references, and returns a seven-item tuple. Small function objects read the
 * shell or the submodel from that tuple, or swap in a new shell. SubmodelPortBindingsCollector
 * scans each submodel's top-level "IoPortBindings" lists and pairs every entry's non-blank
 * "PortName" with the submodel id and the entry's position in the list.
 */
using System;
using System.Diagnostics;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        internal sealed partial class ShellDocBuilder : OptimizedClosures.FSharpFunc<int, Tuple<string, SystemKind, FSharpOption<SystemDecl>>, Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>>
        {
            /// <summary>
            /// Works in four steps: it chooses a template key and whether the system is active,
            /// builds the submodel from the precomputed structure, adds children to it, and then
            /// derives the shell ids and references from the system URN segment and the UID segment
            /// taken from the submodel id.
            /// </summary>
            public override Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> Invoke(int idx, Tuple<string, SystemKind, FSharpOption<SystemDecl>> tupledArg)
            {
                string sysName = tupledArg.Item1;
                SystemKind kind = tupledArg.Item2;
                FSharpOption<SystemDecl> sysDeclOpt = tupledArg.Item3;

                // Language version "ds2/v2" overrides kind, so every system gets
                // "MelronorFractalSystem" there. Otherwise an ActiveSystem kind gives
                // "ActiveSystemController" and any other kind gives "PassiveDeviceUnit".
                string templateKey = string.Equals(langVer, "ds2/v2") ? "MelronorFractalSystem" : kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer) ? "ActiveSystemController" : "PassiveDeviceUnit";

                bool isActive;
                if (hasExplicitActive)
                {
                    // Under "ds2/v2" activeness comes from a name match in ir.ActiveSystems, not
                    // from kind. Other language versions use kind alone.
                    isActive = string.Equals(langVer, "ds2/v2") ? AasType2Model.ContainsSysNameMatch(sysName, sysName, ir.ActiveSystems) : kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
                }
                else
                {
                    // With no explicit active marking, only the first system in enumeration order
                    // is active. Index 0 is active; index 1 and later are passive.
                    isActive = idx == 0;
                }

                // Map.find throws KeyNotFoundException when sysName is missing, so the lean
                // structure map must hold every system name passed in.
                Tuple<FSharpList<VariableDecl>, FSharpList<ObserveDecl>, FSharpList<ApiDecl>, FSharpList<IrWork>, FSharpMap<string, IrWork>, FSharpFunc<IrWork, bool>, FSharpList<Tuple<string, bool, FSharpList<IrWork>>>, Tuple<FSharpList<IrEdgeGroup>, SystemSeqRefIndex>> sysStruct = MapModule.Find(sysName, sysStructBySysNameLean);
                // The structure tuple's eight slots are spread into arguments, and Rest supplies
                // the seventh-slot-onward pair: the edge groups and the sequence reference index.
                AasSubmodelDoc smDoc = AasType2Model.buildSystemSequenceControlDataFromStruct(FSharpOption<IrSystemIndex>.Some(irIdx), true, sysShellIdBySysName, FSharpOption<FSharpMap<string, SystemSeqRefIndex>>.Some(refIndexBySysNameLean), pName, langVer, sysName, allSysNames, sysDeclOpt, ir, sysStruct.Item1, sysStruct.Item2, sysStruct.Item3, sysStruct.Item4, sysStruct.Item5, sysStruct.Item6, sysStruct.Item7, sysStruct.Rest.Item1, sysStruct.Rest.Item2);
                // Every shell, asset and submodel URN built below uses this UID segment, so it
                // must be read from the final submodel id.
                string systemUidSeg = AasType2Model.extractSystemUidFromSubmodelId(sysName, smDoc.idValue);
                string urnSegmentForRepo = AasType2Model.makeUrnSegment("System", sysName);

                FSharpList<AasElementNode> smAugRaw;
                // A non-null option is Some; F# None is null. Only active systems get the products
                // node.
                if (isActive && productsNodeOpt != null)
                {
                    AasElementNode productsNode = productsNodeOpt.Value;
                    FSharpList<AasElementNode> elements = smDoc.structuredElementsValue;

                    // A non-null tail means the list is non-empty. The products node goes right
                    // after a leading "SystemName" element, for example [SystemName; A] becomes
                    // [SystemName; Products; A]. Otherwise it is prepended, so [A] becomes
                    // [Products; A] and an empty list becomes [Products].
                    if (elements.TailOrNull != null && string.Equals(elements.HeadOrDefault.IdShort, "SystemName"))
                    {
                        smAugRaw = FSharpList<AasElementNode>.Cons(elements.HeadOrDefault, FSharpList<AasElementNode>.Cons(productsNode, elements.TailOrNull));
                    }
                    else
                    {
                        smAugRaw = FSharpList<AasElementNode>.Cons(productsNode, elements);
                    }
                }
                else
                {
                    smAugRaw = smDoc.structuredElementsValue;
                }

                // Active systems get a control-artifacts element and then the user annotations
                // node. Passive systems get only the user annotations node. Both are appended
                // after the existing children.
                FSharpList<AasElementNode> extraChildren = isActive ? FSharpList<AasElementNode>.Cons(AasType2Model.BuildControlArtifactsElement(ir, sourceShaOpt, twinShaOpt, twinJsonOpt, pName, langVer, hasExplicitTwin, allSysNames, primaryActiveSysNameOpt, sysShellIdBySysName, refIndexBySysNameLean, sourceFiles, hasDigitalTwinFile, compilerDocQuals, activeSystemsCsv, smDoc.idValue, sysName, true), FSharpList<AasElementNode>.Cons(userAnnotationsNode, FSharpList<AasElementNode>.Empty)) : FSharpList<AasElementNode>.Cons(userAnnotationsNode, FSharpList<AasElementNode>.Empty);
                // The rebuilt submodel keeps the id, idShort, display name, summary and flat
                // elements. It replaces the semantic id with the sequence-control URI and replaces
                // the structured children with the combined list after ensureUniqueSiblings.
                var smAugPair = new AasSubmodelDoc(smDoc.idValue, smDoc.idShortValue, smDoc.displayNameValue, AasxSemantics.SequenceControlDataSubmodelUri, smDoc.summaryValue, smDoc.elementsValue, AasType2Model.ensureUniqueSiblings(ListModule.Append(smAugRaw, extraChildren)));

                // All five URNs below share the same system segment and UID segment and differ
                // only in their prefix or suffix.
                string shellNameplateSm = $"urn:melronor:aas:nameplate:{urnSegmentForRepo}:{systemUidSeg}";
                string aidSm = $"urn:melronor:aas:aid:{urnSegmentForRepo}:{systemUidSeg}";
                string imcSm = $"urn:melronor:aas:sm:{urnSegmentForRepo}:{systemUidSeg}:AssetInterfacesMappingConfiguration";
                string shellId = $"urn:melronor:aas:shell:system:{urnSegmentForRepo}:{systemUidSeg}";
                string shellScopedIdShort = AasType2Model.makeScopedIdShort("System", sysName);
                // The global asset id is the raw system name, not a URN.
                FSharpOption<string> shellGlobalAssetId = FSharpOption<string>.Some(sysName);
                string shellTypeStr = templateKey;
                string shellAssetId = $"urn:melronor:aas:asset:system:{urnSegmentForRepo}:{systemUidSeg}";

                FSharpList<string> submodelRefs;
                // Reference order is fixed. An active system with bootstrap nameplate gets
                // nameplate and sequence control, plus AID and mapping configuration when it has
                // physical I/O. Without the bootstrap it gets sequence control plus the shared
                // repository mapping submodel id when it has physical I/O. A passive system gets
                // only sequence control.
                if (isActive)
                {
                    if (includeBootstrapNameplate)
                    {
                        submodelRefs = AasType2Model.HasPhysicalIo(activeHasPhysIoMap, sysName) ? FSharpList<string>.Cons(shellNameplateSm, FSharpList<string>.Cons(smAugPair.idValue, FSharpList<string>.Cons(aidSm, FSharpList<string>.Cons(imcSm, FSharpList<string>.Empty)))) : FSharpList<string>.Cons(shellNameplateSm, FSharpList<string>.Cons(smAugPair.idValue, FSharpList<string>.Empty));
                    }
                    else
                    {
                        submodelRefs = AasType2Model.HasPhysicalIo(activeHasPhysIoMap, sysName) ? FSharpList<string>.Cons(smAugPair.idValue, FSharpList<string>.Cons(repoAimcSmId, FSharpList<string>.Empty)) : FSharpList<string>.Cons(smAugPair.idValue, FSharpList<string>.Empty);
                    }
                }
                else
                {
                    submodelRefs = FSharpList<string>.Cons(smAugPair.idValue, FSharpList<string>.Empty);
                }

                var shellAug = new AasShellDoc(shellId, shellScopedIdShort, shellGlobalAssetId, shellTypeStr, shellAssetId, submodelRefs);

                // A role recorded in ir.SystemRoles wins. Otherwise the fallback follows kind, not
                // isActive, so a system made active by index 0 can still report
                // "PassiveSubordinate".
                FSharpOption<RelativeSystemRole> roleOpt = MapModule.TryFind(sysName, ir.SystemRoles);
                string submodelRoleStr = roleOpt != null ? roleOpt.Value.AsString : kind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer) ? "ActiveTarget" : "PassiveSubordinate";

                // Tuple order is shell, name, UID segment, template key, role, isActive, submodel.
                // The selector and replacer classes below depend on these positions.
                return new Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>(shellAug, sysName, systemUidSeg, templateKey, submodelRoleStr, isActive, smAugPair);
            }
        }

        /// <summary>
        /// Forwards each call unchanged to the wrapped single-argument string function.
        /// </summary>
        [Serializable]
        internal sealed class ForwardingStringFunc2 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> innerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ForwardingStringFunc2(FSharpFunc<string, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(string arg20) => this.innerFunc.Invoke(arg20);
        }

        /// <summary>
        /// Wraps a curried two-string function so that each partial application returns a
        /// ForwardingStringFunc2 around the inner result.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFuncWrapper2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurriedStringFuncWrapper2(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10) => new ForwardingStringFunc2(innerFunc.Invoke(arg10));
        }

        /// <summary>
        /// Reads the shell (first item) from a ShellDocBuilder result tuple.
        /// </summary>
        [Serializable]
        internal sealed class ShellDocSelector2 : FSharpFunc<Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>, AasShellDoc>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ShellDocSelector2()
            {
            }

            public override AasShellDoc Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg)
            {
                AasShellDoc shellAug = tupledArg.Item1;
                return shellAug;
            }

            internal static readonly ShellDocSelector2 Singleton = new ShellDocSelector2();
        }

        /// <summary>
        /// Returns a copy of a ShellDocBuilder result tuple with the first item replaced by the
        /// given shell. The other six items are passed through in the same order.
        /// </summary>
        [Serializable]
        internal sealed class ShellDocReplacer : OptimizedClosures.FSharpFunc<AasShellDoc, Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>, Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ShellDocReplacer()
            {
            }

            public override Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> Invoke(AasShellDoc cs, Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg)
            {
                string sysName = tupledArg.Item2;
                string systemUid = tupledArg.Item3;
                string templateKey = tupledArg.Item4;
                string roleStr = tupledArg.Item5;
                bool isActive = tupledArg.Item6;
                AasSubmodelDoc submodel = tupledArg.Item7;
                return new Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>(cs, sysName, systemUid, templateKey, roleStr, isActive, submodel);
            }

            internal static readonly ShellDocReplacer Singleton = new ShellDocReplacer();
        }

        /// <summary>
        /// Reads the submodel (seventh item) from a ShellDocBuilder result tuple.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelSelector : FSharpFunc<Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>, AasSubmodelDoc>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SubmodelSelector()
            {
            }

            public override AasSubmodelDoc Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg)
            {
                AasSubmodelDoc submodel = tupledArg.Item7;
                return submodel;
            }

            internal static readonly SubmodelSelector Singleton = new SubmodelSelector();
        }

        /// <summary>
        /// Identity over optional bindings. Passed to List.choose, it drops None results and
        /// unwraps Some values without changing them.
        /// </summary>
        [Serializable]
        internal sealed class IdentityOptionFunc3 : FSharpFunc<FSharpOption<Tuple<string, Tuple<string, int>>>, FSharpOption<Tuple<string, Tuple<string, int>>>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IdentityOptionFunc3()
            {
            }

            public override FSharpOption<Tuple<string, Tuple<string, int>>> Invoke(FSharpOption<Tuple<string, Tuple<string, int>>> x) => x;

            internal static readonly IdentityOptionFunc3 Singleton = new IdentityOptionFunc3();
        }

        [Serializable]
        internal sealed class PortNameExtractor : FSharpFunc<AasElementNode, FSharpOption<string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PortNameExtractor()
            {
            }

            /// <summary>
            /// Tag 0 is the AasProp case. Any other element kind yields None.
            /// </summary>
            public override FSharpOption<string> Invoke(AasElementNode _arg2)
            {
                if (_arg2.Tag == 0)
                {
                    AasElementNode.AasProp prop = (AasElementNode.AasProp)_arg2;

                    if (string.Equals(prop._idShort, "PortName"))
                    {
                        string key = prop._valueStr;

                        // A null, empty or whitespace-only value such as " " gives None, so only
                        // meaningful port names produce a binding.
                        if (!string.IsNullOrWhiteSpace(key))
                        {
                            string key2 = prop._valueStr;
                            return FSharpOption<string>.Some(key2);
                        }
                    }
                }

                return null;
            }

            internal static readonly PortNameExtractor Singleton = new PortNameExtractor();
        }

        /// <summary>
        /// Turns one entry of an "IoPortBindings" list into (port name, (submodel id, entry
        /// index)). The entry is skipped when it has no PortName property.
        /// </summary>
        [Serializable]
        internal sealed class PortBindingMapper : OptimizedClosures.FSharpFunc<int, AasElementNode, FSharpOption<Tuple<string, Tuple<string, int>>>>
        {
            public AasSubmodelDoc Submodel;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PortBindingMapper(AasSubmodelDoc sm)
            {
                this.Submodel = sm;
            }

            /// <summary>
            /// portIdx counts every child of the list, including skipped ones. For children [X
            /// without PortName; Y with PortName "P1"] the result is only ("P1", (id, 1)).
            /// </summary>
            public override FSharpOption<Tuple<string, Tuple<string, int>>> Invoke(int portIdx, AasElementNode item)
            {
                // Tags 8 and 7 are the qualified and plain collection cases. Any other element has
                // no children here and so gives no binding.
                FSharpList<AasElementNode> children = item.Tag == 8 ? ((AasElementNode.AasSmcQual)item)._children : item.Tag == 7 ? ((AasElementNode.AasSmc)item)._children : ListModule.Empty<AasElementNode>();
                // List.tryPick stops at the first matching PortName property, so a later duplicate
                // inside the same entry is ignored.
                FSharpOption<string> m = ListModule.TryPick(PortNameExtractor.Singleton, children);

                if (m != null)
                {
                    string k = m.Value;
                    return FSharpOption<Tuple<string, Tuple<string, int>>>.Some(new Tuple<string, Tuple<string, int>>(k, new Tuple<string, int>(Submodel.idValue, portIdx)));
                }

                return null;
            }
        }

        /// <summary>
        /// Only a top-level list element (tag 9) whose idShort is exactly "IoPortBindings"
        /// contributes. Every other element contributes an empty list.
        /// </summary>
        [Serializable]
        internal sealed class IoPortBindingsCollector : FSharpFunc<AasElementNode, FSharpList<Tuple<string, Tuple<string, int>>>>
        {
            public AasSubmodelDoc Submodel;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IoPortBindingsCollector(AasSubmodelDoc sm)
            {
                this.Submodel = sm;
            }

            public override FSharpList<Tuple<string, Tuple<string, int>>> Invoke(AasElementNode _arg1)
            {
                if (_arg1.Tag == 9)
                {
                    AasElementNode.AasSml list = (AasElementNode.AasSml)_arg1;

                    if (string.Equals(list._idShort, "IoPortBindings"))
                    {
                        FSharpList<AasElementNode> mi = list._children;
                        // MapIndexed assigns positions before Choose filters, so indexes stay tied
                        // to the original list positions and the output keeps list order.
                        return ListModule.Choose(IdentityOptionFunc3.Singleton, ListModule.MapIndexed(new PortBindingMapper(Submodel), mi));
                    }
                }

                return ListModule.Empty<Tuple<string, Tuple<string, int>>>();
            }
        }

        [Serializable]
        internal sealed class SubmodelPortBindingsCollector : FSharpFunc<AasSubmodelDoc, FSharpList<Tuple<string, Tuple<string, int>>>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SubmodelPortBindingsCollector()
            {
            }

            /// <summary>
            /// List.collect concatenates the bindings from each top-level element in order.
            /// Duplicate port names are all kept.
            /// </summary>
            public override FSharpList<Tuple<string, Tuple<string, int>>> Invoke(AasSubmodelDoc sm) => ListModule.Collect(new IoPortBindingsCollector(sm), sm.structuredElementsValue);

            internal static readonly SubmodelPortBindingsCollector Singleton = new SubmodelPortBindingsCollector();
        }

        /// <summary>
        /// Matches the Unicode Hangul Syllables block (U+AC00 to U+D7A3) and the Hangul
        /// Compatibility Jamo range U+3131 to U+318E.
        /// </summary>
        [Serializable]
        internal sealed class HangulCharPredicate : FSharpFunc<char, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal HangulCharPredicate()
            {
            }

            public override bool Invoke(char c)
            {
                if (c >= 44032 && c <= 55203)
                {
                    return true;
                }

                // Characters below U+3131 fail at once. Characters at or above it pass only if
                // they are at most U+318E.
                return c >= 12593 ? c <= 12686 : false;
            }

            internal static readonly HangulCharPredicate Singleton = new HangulCharPredicate();
        }

        [Serializable]
        internal sealed partial class BindingElementMapper : FSharpFunc<IoBindingEntry, AasElementNode>
        {
            /// <summary>
            /// Set once by the constructor from the caller's values and kept for use when mapping
            /// each IoBindingEntry to an element node.
            /// </summary>
            public ControlProjectIr ir;
            public IrSystemIndex irIdx;
            public FSharpList<Tuple<string, string>> nosecRefKeys;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BindingElementMapper(ControlProjectIr ir, IrSystemIndex irIdx, FSharpList<Tuple<string, string>> nosecRefKeys)
            {
                this.ir = ir;
                this.irIdx = irIdx;
                this.nosecRefKeys = nosecRefKeys;
            }
        }
    }
}
