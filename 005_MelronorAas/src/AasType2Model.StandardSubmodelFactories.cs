/*
 * Builds pieces of an asset administration shell model from a compiled control project: a
 * control-artifacts collection for one system, plus nameplate, interface-description and
 * interface-mapping submodels. The interface description turns each I/O binding into a property
 * node. The mapping submodel keeps only bindings found in a port map whose type matches what
 * BuildSubmodelPortIndex returns, so the index is built before the mapping submodel.
 * FindActiveUpstreamSysName walks a reverse-caller graph to pick an active system upstream of a
 * given one. Small helpers test whether a name occurs in an F# string list, and F# None options
 * show up as null in the checks.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Ir;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// Walks the F# list head by head and returns true at the first element equal to sn under
        /// ordinal, case-sensitive comparison; an empty list gives false, and a null sn matches
        /// only a null element.
        /// </summary>
        internal static bool ContainsSysName<T>(string sn, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                if (string.Equals(sn, xs1.Head))
                {
                    return true;
                }
                // Reassigning the parameter to its tail advances the walk in a loop instead of by
                // recursion, so a long list does not deepen the stack.
                xs1 = xs1.Tail;
            }
            return false;
        }

        /// <summary>
        /// Same head-to-tail ordinal scan as ContainsSysName, keyed on sysName; stops at the first
        /// equal element.
        /// </summary>
        internal static bool ContainsSystemName<T>(string sysName, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                if (string.Equals(sysName, xs1.Head))
                {
                    return true;
                }
                xs1 = xs1.Tail;
            }
            return false;
        }

        /// <summary>
        /// Ordinal, case-sensitive membership test over xs1; returns false once the list is
        /// exhausted without a match.
        /// </summary>
        internal static bool ContainsSysNameKey<T>(string sn, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                if (string.Equals(sn, xs1.Head))
                {
                    return true;
                }
                xs1 = xs1.Tail;
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as an element of xs1 equals sn exactly; an empty list yields false.
        /// </summary>
        internal static bool ContainsSysNameEntry<T>(string sn, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                if (string.Equals(sn, xs1.Head))
                {
                    return true;
                }
                xs1 = xs1.Tail;
            }
            return false;
        }

        /// <summary>
        /// Breadth-first search backwards through reverseCallers starting at psn, gathering every
        /// reachable caller whose flag in isActiveBySysName is true. The answer is the first name
        /// in activeSysNames that the filter built over that gathered set accepts, or None (null)
        /// when none is. Example: reverseCallers {C: [B], B: [A]}, A active and B not, psn = C
        /// gives found = {A}.
        /// </summary>
        internal static FSharpOption<string> FindActiveUpstreamSysName(
            FSharpMap<string, bool> isActiveBySysName,
            FSharpList<string> activeSysNames,
            Dictionary<string, List<string>> reverseCallers,
            string psn)
        {
            // visited stops cycles in the caller graph from looping forever; found holds the
            // active callers met on the way.
            var visited = new HashSet<string>(StringComparer.Ordinal);
            var q = new Queue<string>();
            var found = new HashSet<string>(StringComparer.Ordinal);
            // psn is marked visited up front, so a cycle leading back to it does not requeue it;
            // psn itself lands in found only if some node lists it as a caller and it is active.
            if (visited.Add(psn))
            {
                q.Enqueue(psn);
            }
            while (q.Count > 0)
            {
                string v = q.Dequeue();

                // Nodes with no entry in reverseCallers are leaves: nothing is enqueued from them.
                if (reverseCallers.TryGetValue(v, out List<string> lst))
                {
                    foreach (string x in lst)
                    {
                        // A name absent from the map gives None, which is null here, so unknown
                        // names count as inactive.
                        FSharpOption<bool> active = isActiveBySysName.TryFind(x);
                        if (active != null && active.Value)
                        {
                            found.Add(x);
                        }
                        // Inactive callers are still enqueued, so the search passes through them
                        // to active systems further upstream.
                        if (visited.Add(x))
                        {
                            q.Enqueue(x);
                        }
                    }
                }
            }

            // Result order follows activeSysNames, not search distance: the nearest active caller
            // is not preferred over one earlier in that list.
            return ListModule.TryFind<string>(new ActiveSysNameFilter(found), activeSysNames);
        }

        /// <summary>
        /// Assembles the "ControlArtifacts" collection for sysName in a fixed order: header
        /// properties, optional source hash, twin binding data, then the list of source files.
        /// Siblings go through ensureUniqueSiblings before being wrapped with compilerDocQuals as
        /// qualifiers.
        /// </summary>
        internal static AasElementNode BuildControlArtifactsElement(
            ControlProjectIr ir,
            FSharpOption<string> sourceShaOpt,
            FSharpOption<string> twinShaOpt,
            FSharpOption<string> twinJsonOpt,
            string pName,
            string langVer,
            bool hasExplicitTwin,
            FSharpList<string> allSysNames,
            FSharpOption<string> primaryActiveSysNameOpt,
            FSharpMap<string, string> sysShellIdBySysName,
            FSharpMap<string, SystemSeqRefIndex> refIndexBySysNameLean,
            FSharpList<AasElementNode> sourceFiles,
            bool hasDigitalTwinFile,
            FSharpList<Tuple<string, string, string>> compilerDocQuals,
            string activeSystemsCsv,
            string ownerSmId,
            string sysName,
            bool includeDigitalFiles)
        {
            var collected = new ListCollector<AasElementNode>();
            // The twin JSON is inlined unless digital files are included and a digital twin file
            // exists. Example: includeDigitalFiles = true with hasDigitalTwinFile = true gives
            // false; includeDigitalFiles = false always gives true.
            bool includeTwinJson = includeDigitalFiles ? !hasDigitalTwinFile : true;
            // Only the system matching the primary active system name asks for the twin chain; a
            // None primary makes this false.
            bool wantHwTwinChain = primaryActiveSysNameOpt != null && string.Equals(primaryActiveSysNameOpt.Value, sysName);
            // Fixed status properties always come first, whatever the inputs.
            collected.Add(propStr("ArtifactGroupId", null, "DS2-ART-00-SOURCE-TWIN"));
            collected.Add(propStr("ArtifactState", null, "Released"));
            collected.Add(propStr("AuthoringState", null, "COMPILED"));
            // Blank or whitespace-only names and CSV strings are left out rather than emitted as
            // empty properties.
            if (!string.IsNullOrWhiteSpace(pName))
            {
                collected.Add(propStr("ProjectName", null, pName));
            }
            collected.Add(propStr("LanguageVersion", null, langVer));
            if (!string.IsNullOrWhiteSpace(activeSystemsCsv))
            {
                collected.Add(propStr("ActiveSystems", null, activeSystemsCsv));
            }

            // The hash is written with its prefix removed by stripShaPrefix; a None or blank hash
            // adds nothing.
            if (sourceShaOpt != null && !string.IsNullOrWhiteSpace(sourceShaOpt.Value))
            {
                collected.Add(propStr("SourceSha256", null, stripShaPrefix(sourceShaOpt.Value)));
            }

            // Without an explicit twin, no twin hash, JSON or twin element is emitted, even when
            // twin values are passed in.
            if (hasExplicitTwin)
            {
                FSharpOption<AasElementNode> hwdagTwin =
                    tryBuildExplicitTwinInstancesSml(
                        wantHwTwinChain,
                        FSharpOption<string>.Some(ownerSmId),
                        sysShellIdBySysName,
                        refIndexBySysNameLean,
                        allSysNames,
                        FSharpOption<string>.Some(sysName),
                        twinJsonOpt,
                        ir);
                // When the twin list is built, the binding hash and JSON precede the twin element
                // itself.
                if (hwdagTwin != null)
                {
                    if (twinShaOpt != null && !string.IsNullOrWhiteSpace(twinShaOpt.Value))
                    {
                        collected.Add(propStr("TwinBindingSha256", null, stripShaPrefix(twinShaOpt.Value)));
                    }

                    if (includeTwinJson)
                    {
                        if (twinJsonOpt != null && !string.IsNullOrWhiteSpace(twinJsonOpt.Value))
                        {
                            collected.Add(propStr("TwinBindingJson", null, twinJsonOpt.Value));
                        }
                    }

                    collected.Add(hwdagTwin.Value);
                }
                else if (wantHwTwinChain)
                {
                    if (twinShaOpt != null && !string.IsNullOrWhiteSpace(twinShaOpt.Value))
                    {
                        collected.Add(propStr("TwinBindingSha256", null, stripShaPrefix(twinShaOpt.Value)));
                    }

                    if (includeTwinJson)
                    {
                        if (twinJsonOpt != null && !string.IsNullOrWhiteSpace(twinJsonOpt.Value))
                        {
                            collected.Add(propStr("TwinBindingJson", null, twinJsonOpt.Value));
                        }
                    }
                }
            }

            // The file list is added only when digital files are wanted and at least one source
            // file exists, so no empty list is written.
            if (includeDigitalFiles && !sourceFiles.IsEmpty)
            {
                collected.Add(SubmodelList("SourceAndTwinArtifacts", "ArtifactFile", "SourceAndTwinArtifacts", FSharpOption<string>.Some("DS2 Source, 3D Twin Binding & UI Session"), sourceFiles));
            }

            // Close turns the collected items into an F# list in insertion order.
            FSharpList<AasElementNode> result = collected.Close();
            return AasElementNode.NewAasSmcQual("ControlArtifacts", FSharpOption<string>.Some("Control Model & Twin Artifacts"), compilerDocQuals, ensureUniqueSiblings(result));
        }

        internal static bool ContainsSysNameMatch<T>(string sysName, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                if (string.Equals(sysName, xs1.Head))
                {
                    return true;
                }
                xs1 = xs1.Tail;
            }
            return false;
        }

        /// <summary>
        /// Collects (key, (string, int)) pairs from every submodel through the bindings collector
        /// and builds a map from them; with duplicate keys the later pair replaces the earlier, as
        /// F# Map.ofList does.
        /// </summary>
        internal static FSharpMap<string, Tuple<string, int>> BuildSubmodelPortIndex(FSharpList<AasSubmodelDoc> sms)
        {
            return MapModule.OfList(
                ListModule.Collect<AasSubmodelDoc, Tuple<string, Tuple<string, int>>>(SubmodelPortBindingsCollector.Singleton, sms));
        }

        /// <summary>
        /// Builds a nameplate submodel with identity values from the arguments and fixed
        /// manufacturer and address data.
        /// </summary>
        internal static AasSubmodelDoc CreateNameplateSubmodel(string npId, string assetId, string productLabel, string serialVal)
        {
            // The product designation is tagged "ko" when any character of the label passes the
            // character predicate, otherwise "en".
            string koLocale = SeqModule.Exists<char>(HangulCharPredicate.Singleton, productLabel) ? "ko" : "en";
            // A blank label gives the order code "MELRONOR-CTRL"; otherwise the scoped short id
            // built from the label is appended after "MELRONOR-".
            string orderCodeOfManufacturer =
                "MELRONOR-" + (string.IsNullOrWhiteSpace(productLabel) ? "CTRL" : makeScopedIdShort("Ord", productLabel));
            // Blank labels and serials fall back to fixed defaults ("SN-0001" for the serial) so
            // that every property has a value.
            return new AasSubmodelDoc(
                npId,
                "Nameplate",
                FSharpOption<string>.Some("Digital Nameplate"),
                "https://admin-shell.io/idta/nameplate/3/0/Nameplate",
                $"IDTA 02006-3-0 Digital Nameplate (User-Owned Asset Identity for {productLabel})",
                MapModule.Empty<string, string>(),
                ListModule.OfArray(new[]
                {
                    AasElementNode.NewAasProp("URIOfTheProduct", FSharpOption<string>.Some("URI of the product"), AasValueType.XsAnyUri, assetId, false),
                    AasElementNode.NewAasMlp("ManufacturerName", FSharpOption<string>.Some("Manufacturer name"), ListModule.OfArray(new[] { Tuple.Create("en", "ValleZo") })),
                    AasElementNode.NewAasMlp(
                        "ManufacturerProductDesignation",
                        FSharpOption<string>.Some("Manufacturer product designation"),
                        ListModule.OfArray(new[] { Tuple.Create(koLocale, string.IsNullOrWhiteSpace(productLabel) ? "MELRONOR Control System" : productLabel) })),
                    AasElementNode.NewAasSmc(
                        "AddressInformation",
                        FSharpOption<string>.Some("Address information"),
                        ListModule.OfArray(new[]
                        {
                            AasElementNode.NewAasMlp("Street", FSharpOption<string>.Some("Street"), ListModule.OfArray(new[] { Tuple.Create("en", "ValleZo Digital Twin Campus") })),
                            AasElementNode.NewAasMlp("Zipcode", FSharpOption<string>.Some("Zipcode"), ListModule.OfArray(new[] { Tuple.Create("en", "00000") })),
                            AasElementNode.NewAasMlp("CityTown", FSharpOption<string>.Some("City or town"), ListModule.OfArray(new[] { Tuple.Create("en", "Seoul") })),
                            AasElementNode.NewAasMlp("NationalCode", FSharpOption<string>.Some("National code"), ListModule.OfArray(new[] { Tuple.Create("en", "KR") })),
                        })),
                    AasElementNode.NewAasProp(
                        "OrderCodeOfManufacturer",
                        FSharpOption<string>.Some("Order code of manufacturer"),
                        AasValueType.XsString,
                        orderCodeOfManufacturer,
                        false),
                    AasElementNode.NewAasProp("SerialNumber", FSharpOption<string>.Some("Serial number"), AasValueType.XsString, string.IsNullOrWhiteSpace(serialVal) ? "SN-0001" : serialVal, false),
                    AasElementNode.NewAasProp("YearOfConstruction", FSharpOption<string>.Some("Year of construction"), AasValueType.XsString, "2026", false),
                }));
        }

        /// <summary>
        /// Builds an interface-description submodel with one OPC UA interface whose properties
        /// collection holds one node per binding, produced by BindingElementMapper. The actions and
        /// events collections are always empty.
        /// </summary>
        internal static AasSubmodelDoc CreateInterfaceDescriptionSubmodel(
            ControlProjectIr ir,
            IrSystemIndex irIdx,
            string aidId,
            string titlePrefix,
            FSharpList<IoBindingEntry> bindings)
        {
            // Key path from the submodel down to the no-security scheme; it must match the
            // idShorts of the collections nested below, because both the security reference and
            // each binding node use it.
            FSharpList<Tuple<string, string>> interfaceRootLocalRef =
                ListModule.OfArray(new[]
                {
                    Tuple.Create("Submodel", aidId),
                    Tuple.Create("SubmodelElementCollection", "Interface_OpcUaPlc"),
                    Tuple.Create("SubmodelElementCollection", "EndpointMetadata"),
                    Tuple.Create("SubmodelElementCollection", "securityDefinitions"),
                    Tuple.Create("SubmodelElementCollection", "nosec_sc"),
                });
            // Map is one-to-one, so propertyNodes has exactly bindings.Length entries, matching
            // the Ports count in the description.
            FSharpList<AasElementNode> propertyNodes =
                ListModule.Map<IoBindingEntry, AasElementNode>(new BindingElementMapper(ir, irIdx, interfaceRootLocalRef), bindings);
            // The endpoint base is a fixed local address, not taken from the project.
            return new AasSubmodelDoc(
                aidId,
                "AssetInterfacesDescription",
                FSharpOption<string>.Some("Asset Interfaces Description"),
                "https://admin-shell.io/idta/AssetInterfacesDescription/1/1/Submodel",
                $"IDTA 02017-1-1 Asset Interfaces Description (Ports={bindings.Length})",
                MapModule.Empty<string, string>(),
                ListModule.OfArray(new[]
                {
                    AasElementNode.NewAasSmc(
                        "Interface_OpcUaPlc",
                        FSharpOption<string>.Some("OPC UA PLC Interface"),
                        ListModule.OfArray(new[]
                        {
                            AasElementNode.NewAasProp("title", FSharpOption<string>.Some("Interface Title"), AasValueType.XsString, $"{titlePrefix} OPC UA PLC Interface", true),
                            AasElementNode.NewAasSmc(
                                "EndpointMetadata",
                                FSharpOption<string>.Some("Endpoint Metadata"),
                                ListModule.OfArray(new[]
                                {
                                    AasElementNode.NewAasProp("base", FSharpOption<string>.Some("Endpoint Base URI"), AasValueType.XsAnyUri, "opc.tcp://localhost:4840", false),
                                    AasElementNode.NewAasProp("contentType", FSharpOption<string>.Some("Content Type"), AasValueType.XsString, "application/octet-stream", true),
                                    AasElementNode.NewAasSmc(
                                        "securityDefinitions",
                                        FSharpOption<string>.Some("Security Definitions"),
                                        ListModule.OfArray(new[]
                                        {
                                            AasElementNode.NewAasSmc(
                                                "nosec_sc",
                                                FSharpOption<string>.Some("No Security Scheme"),
                                                ListModule.OfArray(new[]
                                                {
                                                    AasElementNode.NewAasProp("scheme", FSharpOption<string>.Some("Security Scheme"), AasValueType.XsString, "nosec", true),
                                                })),
                                        })),
                                    AasElementNode.NewAasSml(
                                        "security",
                                        FSharpOption<string>.Some("Security Configuration"),
                                        FSharpOption<string>.Some("https://www.w3.org/2019/wot/td#hasSecurityConfiguration"),
                                        FSharpList<Tuple<string, string, string>>.Empty,
                                        true,
                                        FSharpOption<string>.Some("https://www.w3.org/2019/wot/td#hasSecurityConfiguration"),
                                        "ReferenceElement",
                                        null,
                                        ListModule.OfArray(new[] { AasElementNode.NewAasRefFull("nosec_sc", null, null, "ModelReference", null, interfaceRootLocalRef) })),
                                })),
                            AasElementNode.NewAasSmc(
                                "InteractionMetadata",
                                FSharpOption<string>.Some("Interaction Metadata"),
                                ListModule.OfArray(new[]
                                {
                                    AasElementNode.NewAasSmc("properties", FSharpOption<string>.Some("Interface Properties"), propertyNodes),
                                    AasElementNode.NewAasSmc("actions", FSharpOption<string>.Some("Interface Actions"), FSharpList<AasElementNode>.Empty),
                                    AasElementNode.NewAasSmc("events", FSharpOption<string>.Some("Interface Events"), FSharpList<AasElementNode>.Empty),
                                })),
                        })),
                }));
        }

        /// <summary>
        /// Builds the mapping-configuration submodel linking bindings to interface-description
        /// ports. Only bindings that PortCoordLookup resolves through portCoordByQualifiedId are
        /// kept; each is numbered by position and turned into a relation by AidElementFactory.
        /// </summary>
        internal static AasSubmodelDoc CreateMappingConfigurationSubmodel(string aimcId, string aidId, FSharpMap<string, Tuple<string, int>> portCoordByQualifiedId, FSharpList<IoBindingEntry> bindings)
        {
            // Choose drops bindings the lookup returns None for, and MapIndexed then hands
            // AidElementFactory zero-based indices over the kept ones. Example: five bindings with
            // three resolved give relations at indices 0, 1 and 2.
            FSharpList<AasElementNode> mappingSourceSinkRelationNodes =
                ListModule.MapIndexed<Tuple<IoBindingEntry, string, int>, AasElementNode>(
                    new AidElementFactory(aidId),
                    ListModule.Choose<IoBindingEntry, Tuple<IoBindingEntry, string, int>>(new PortCoordLookup(portCoordByQualifiedId), bindings));
            FSharpList<AasElementNode> relNodesForCollection;
            // With no resolved bindings the MappingConfigurations list stays empty, instead of
            // holding a collection with an empty relation list.
            if (mappingSourceSinkRelationNodes.IsEmpty)
            {
                relNodesForCollection = FSharpList<AasElementNode>.Empty;
            }
            else
            {
                // The single mapping collection carries an origin qualifier and a reference to the
                // interface collection by the same key path used in the interface description.
                relNodesForCollection = ListModule.OfArray(new[]
                {
                    AasElementNode.NewAasSmcQual(
                        "Mapping_Interface_OpcUaPlc",
                        FSharpOption<string>.Some("Interface_OpcUaPlc"),
                        ListModule.OfArray(new[] { Tuple.Create("melronor:origin", "xs:string", "Auto") }),
                        ListModule.OfArray(new[]
                        {
                            AasElementNode.NewAasRefFull(
                                "InterfaceReference",
                                FSharpOption<string>.Some("Interface Reference"),
                                FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/InterfaceReference"),
                                "ModelReference",
                                null,
                                ListModule.OfArray(new[] { Tuple.Create("Submodel", aidId), Tuple.Create("SubmodelElementCollection", "Interface_OpcUaPlc") })),
                            AasElementNode.NewAasSml(
                                "MappingSourceSinkRelations",
                                FSharpOption<string>.Some("Mapping Source Sink Relations"),
                                FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingSourceSinkRelations"),
                                FSharpList<Tuple<string, string, string>>.Empty,
                                true,
                                FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingSourceSinkRelation"),
                                "RelationshipElement",
                                null,
                                mappingSourceSinkRelationNodes),
                        })),
                });
            }
            FSharpList<AasElementNode> mappingElementsEarly = relNodesForCollection;
            // Ports counts resolved relations, so it can be smaller than the number of bindings;
            // the finished document then passes through syncFlatPropsIntoStructured before it is
            // returned.
            return syncFlatPropsIntoStructured(new AasSubmodelDoc(
                aimcId,
                "AssetInterfacesMappingConfiguration",
                FSharpOption<string>.Some("Asset Interfaces Mapping Configuration"),
                "https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/Submodel",
                $"IDTA 02027-1-0 Asset Interfaces Mapping Configuration (Ports={mappingSourceSinkRelationNodes.Length}, DirectPhysicalWrites=0)",
                MapModule.Empty<string, string>(),
                ListModule.OfArray(new[]
                {
                    AasElementNode.NewAasSml(
                        "MappingConfigurations",
                        FSharpOption<string>.Some("Logical-to-Physical Interface Mappings"),
                        FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingConfigurations"),
                        FSharpList<Tuple<string, string, string>>.Empty,
                        true,
                        FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingConfiguration"),
                        "SubmodelElementCollection",
                        null,
                        mappingElementsEarly),
                })));
        }
    }
}
