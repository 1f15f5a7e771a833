/*
 * Builds and self-checks an AAS-style JSON environment for one project model. encodeEnvironment
 * validates the model and passes the ModelInfo and Project nodes to fjv. It then emits their
 * elements with fjx and fjw, and every step shares one seen set and one present dictionary. The
 * seen set later feeds buildConceptDescriptions. The result holds one submodel, one shell that
 * references it, and the concept descriptions. Before returning, it enforces a nesting limit and
 * runs checkDictionary and checkEngineeringDocuments on the finished JSON, so any inconsistency
 * throws instead of being returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        /// <summary>
        /// Rebuilds the concept descriptions from the environment's own submodels and throws
        /// MELRONOR-C005 unless they equal the environment's conceptDescriptions property; on
        /// success it returns nothing and changes nothing.
        /// </summary>
        public static void checkDictionary(JVal environment)
        {
            // Two-level index of fieldRows: the outer key is each row's first item, the inner key
            // its second, and the value pairs its third and fourth items. It is held in an
            // FSharpRef so the loop can replace the immutable map on each pass.
            var presents = new FSharpRef<FSharpMap<string, FSharpMap<string, Tuple<string, string>>>>(MapModule.Empty<string, FSharpMap<string, Tuple<string, string>>>());
            var rows = fieldRows;
            var rest = rows.TailOrNull;
            // F# list walk: the empty list's TailOrNull is null, so the loop ends after the last
            // row and never runs for an empty fieldRows. The head is always read from rows, not
            // from rest.
            while (rest != null) {
                var row = rows.HeadOrDefault;
                var dataName = row.Item2;
                var orderKey = row.Item1;
                var wireKey = row.Item4;
                var valueType = row.Item3;
                // TryFind yields null for a missing outer key, so the first row for a key starts
                // from an empty inner map.
                var options = MapModule.TryFind<string, FSharpMap<string, Tuple<string, string>>>(orderKey, presents.contents);
                var defaultArg = MapModule.Empty<string, Tuple<string, string>>();
                FSharpMap<string, Tuple<string, string>> present;
                if (options != null) {
                    var someValue = options;
                    present = someValue.Value;
                } else {
                    present = defaultArg;
                }
                // Map.Add replaces an existing entry, so when two rows share both keys the later
                // row wins.
                var newValue = MapModule.Add(dataName, Tuple.Create(valueType, wireKey), present);
                var current = presents.contents;
                var updated = MapModule.Add(orderKey, newValue, current);
                presents.contents = updated;
                rows = rest;
                rest = rows.TailOrNull;
            }
            // Starts empty and is shared with every fjt call; buildConceptDescriptions reads it
            // only after all submodels have been visited.
            var seen = new HashSet<string>(StringComparer.Ordinal);
            // Value patterns keyed by field name. For example, CanonicalDs2Sha256 and DigestValue
            // need exactly 64 lowercase hex digits, and IndexCoords needs positive integers
            // without leading zeros separated by comma and space, such as "1, 12".
            var expected = MapModule.OfList(ListModule.OfArray<Tuple<string, string>>(new[] {
                Tuple.Create("ArrayDimensions","^(?:[^:,\\s]+:)?[0-9]+(?:, (?:[^:,\\s]+:)?[0-9]+)*$"),
                Tuple.Create("IndexCoords","^[1-9][0-9]*(?:, [1-9][0-9]*)*$"),
                Tuple.Create("CanonicalDs2Sha256","^[0-9a-f]{64}$"),
                Tuple.Create("DigestValue","^[0-9a-f]{64}$"),
                Tuple.Create("CompilerBuildCommit","^[0-9a-f]{40}$"),
                Tuple.Create("Magnitude","^[0-9]+(?:\\.[0-9]+)?$"),
                Tuple.Create("SizeBytes","^[0-9]+$")
            }));
            // Identifier patterns per kind: every kind needs uid_ plus 32 lowercase hex digits,
            // except ExpressionNode, which needs expr_ plus 16.
            var expectedFields = MapModule.OfList(ListModule.OfArray<Tuple<string, string>>(new[] {
                Tuple.Create("Project","^uid_[0-9a-f]{32}$"),
                Tuple.Create("Product","^uid_[0-9a-f]{32}$"),
                Tuple.Create("ProductField","^uid_[0-9a-f]{32}$"),
                Tuple.Create("System","^uid_[0-9a-f]{32}$"),
                Tuple.Create("Variable","^uid_[0-9a-f]{32}$"),
                Tuple.Create("Observation","^uid_[0-9a-f]{32}$"),
                Tuple.Create("Api","^uid_[0-9a-f]{32}$"),
                Tuple.Create("ZoneMutex","^uid_[0-9a-f]{32}$"),
                Tuple.Create("Flow","^uid_[0-9a-f]{32}$"),
                Tuple.Create("Work","^uid_[0-9a-f]{32}$"),
                Tuple.Create("Call","^uid_[0-9a-f]{32}$"),
                Tuple.Create("ExpressionNode","^expr_[0-9a-f]{16}$")
            }));
            // Submodels are visited in array order, each with the same shared seen set, pattern
            // maps and index.
            var submodels = jArr("submodels", environment);
            var remaining = submodels.TailOrNull;
            while (remaining != null) {
                var submodel = submodels.HeadOrDefault;
                fjt(environment, seen, expected, expectedFields, presents, submodel);
                submodels = remaining;
                remaining = submodels.TailOrNull;
            }
            var conceptDescriptions = JVal.NewJArr(buildConceptDescriptions(seen));
            var actual = jProp("conceptDescriptions", environment);
            // Structural comparison of the JSON values, so element order as well as content must
            // match what buildConceptDescriptions produces.
            if (!actual.Equals(conceptDescriptions, LanguagePrimitives.GenericEqualityComparer)) {
                throw new InvalidOperationException("MELRONOR-C005 ConceptDescriptions mismatch");
            }
        }

        /// <summary>
        /// Builds the complete environment for one project model, with one submodel identified by
        /// smId and one shell identified by shellId; canonicalSha256Hex and buildCommit are placed
        /// in ModelInfo as given.
        /// </summary>
        public static JVal encodeEnvironment(ModelNode projectModel, string fileName, byte[] sourceBytes, string languageVersion, string specVersion, string canonicalSha256Hex, string buildCommit, string smId, string docId, string shellId, string assetId)
        {
            var shellRefs = new ListCollector<JVal>();
            // Validation runs before any shared state is built.
            validateModel(projectModel);
            var seen = new HashSet<string>(StringComparer.Ordinal);
            var present = new Dictionary<string, FSharpList<Tuple<string, string>>>(StringComparer.Ordinal);
            // The entry under SourceArtifactKey exists before fjv, fjx and fjw run, and the
            // SourceRef inside ModelInfo points at that same key.
            present[SourceArtifactKey] = sourceArtifactKeys(smId);
            var modelInfo = mkNode("ModelInfo", null, ListModule.OfArray<Tuple<string, ModelValue>>(new[] {
                Tuple.Create("Profile", ModelValue.NewMString(Profile)),
                Tuple.Create("LanguageVersion", ModelValue.NewMString(languageVersion)),
                Tuple.Create("SpecVersion", ModelValue.NewMString(specVersion)),
                Tuple.Create("AasVersion", ModelValue.NewMString(AasVersion)),
                Tuple.Create("SourceRef", ModelValue.NewMRef(SourceArtifactKey)),
                Tuple.Create("CanonicalDs2Sha256", ModelValue.NewMString(canonicalSha256Hex)),
                Tuple.Create("CompilerBuildCommit", ModelValue.NewMString(buildCommit))
            }));
            var modelArg = ModelValue.NewMNode(modelInfo);
            var nameArg = FSharpOption<string>.Some("ModelInfo");
            var valueArg = ListModule.OfArray<Tuple<string, string>>(new[] {
                Tuple.Create("Submodel", smId),
                Tuple.Create("SubmodelElementCollection", "ModelInfo")
            });
            // The results of both fjv calls are discarded, so only their effects on seen and
            // present count; they run for ModelInfo and Project before fjx and fjw use the same
            // state.
            fjv(seen, present, modelArg, nameArg, valueArg, null);
            var modelArg1 = ModelValue.NewMNode(projectModel);
            var nameArg1 = FSharpOption<string>.Some("Project");
            var valueArg1 = ListModule.OfArray<Tuple<string, string>>(new[] {
                Tuple.Create("Submodel", smId),
                Tuple.Create("SubmodelElementCollection", "Project")
            });
            fjv(seen, present, modelArg1, nameArg1, valueArg1, null);
            var sourceArtifact = fjx(fileName, sourceBytes, seen, present, null);
            // A fresh MNode wraps the same ModelInfo node and reuses nameArg and valueArg, so the
            // element gets the same name and key path as in the fjv pass.
            var modelInfoElement = fjw(seen, present, ModelValue.NewMNode(modelInfo), nameArg, valueArg, null);
            var values = jArr("value", modelInfoElement);
            // The source artifact is appended as the last entry of ModelInfo's value array rather
            // than becoming a separate submodel element.
            var modelInfoWithSource = setJProp("value", JVal.NewJArr(Operators.op_Append<JVal>(values, FSharpList<JVal>.Cons(sourceArtifact, FSharpList<JVal>.Empty))), modelInfoElement);
            var modelArg2 = ModelValue.NewMNode(projectModel);
            var nameArg2 = FSharpOption<string>.Some("Project");
            var valueArg2 = ListModule.OfArray<Tuple<string, string>>(new[] {
                Tuple.Create("Submodel", smId),
                Tuple.Create("SubmodelElementCollection", "Project")
            });
            // Submodel element order is ModelInfo first, then Project.
            var submodelElements = ListModule.OfArray<JVal>(new[] {
                modelInfoWithSource,
                fjw(seen, present, modelArg2, nameArg2, valueArg2, null)
            });
            var submodel = fju(seen, ListModule.OfArray<Tuple<string, JVal>>(new[] {
                Tuple.Create("modelType", JVal.NewJStr("Submodel")),
                Tuple.Create("id", JVal.NewJStr(smId)),
                Tuple.Create("idShort", JVal.NewJStr("SequenceControlData")),
                Tuple.Create("kind", JVal.NewJStr("Instance")),
                Tuple.Create("administration", JVal.NewJObj(ListModule.OfArray<Tuple<string, JVal>>(new[] {
                    Tuple.Create("version", JVal.NewJStr("1")),
                    Tuple.Create("revision", JVal.NewJStr("0"))
                }))),
                Tuple.Create("submodelElements", JVal.NewJArr(submodelElements))
            }), "SequenceControlData");
            var originalName = getStringField("OriginalName", projectModel);
            var sanitizedName = Regex.Replace(originalName, "[^A-Za-z0-9_]", "_");
            // Example: OriginalName "3-Axis Cell" sanitizes to "3_Axis_Cell" and, since it does
            // not start with an ASCII letter, becomes "S_3_Axis_Cell". "Pump A" becomes "Pump_A",
            // and an empty name becomes "S_".
            var shellIdShort = string.IsNullOrEmpty(sanitizedName) ? "S_" + sanitizedName : ((!(('A' <= sanitizedName[0] && sanitizedName[0] <= 'Z')) && !(('a' <= sanitizedName[0] && sanitizedName[0] <= 'z'))) ? "S_" + sanitizedName : sanitizedName);
            // Only smId is listed, so the shell gets exactly one ModelReference.
            var submodelIds = FSharpList<string>.Cons(smId, FSharpList<string>.Empty);
            var remainingIds = submodelIds.TailOrNull;
            while (remainingIds != null) {
                var submodelId = submodelIds.HeadOrDefault;
                var reference = JVal.NewJObj(ListModule.OfArray<Tuple<string, JVal>>(new[] {
                    Tuple.Create("type", JVal.NewJStr("ModelReference")),
                    Tuple.Create("keys", JVal.NewJArr(ListModule.OfArray<JVal>(new[] {
                        JVal.NewJObj(ListModule.OfArray<Tuple<string, JVal>>(new[] {
                            Tuple.Create("type", JVal.NewJStr("Submodel")),
                            Tuple.Create("value", JVal.NewJStr(submodelId))
                        }))
                    })))
                }));
                shellRefs.Add(reference);
                submodelIds = remainingIds;
                remainingIds = submodelIds.TailOrNull;
            }
            var shell = JVal.NewJObj(ListModule.OfArray<Tuple<string, JVal>>(new[] {
                Tuple.Create("assetAdministrationShells", JVal.NewJArr(ListModule.OfArray<JVal>(new[] {
                    JVal.NewJObj(ListModule.OfArray<Tuple<string, JVal>>(new[] {
                        Tuple.Create("modelType", JVal.NewJStr("AssetAdministrationShell")),
                        Tuple.Create("id", JVal.NewJStr(shellId)),
                        Tuple.Create("idShort", JVal.NewJStr(shellIdShort)),
                        Tuple.Create("assetInformation", JVal.NewJObj(ListModule.OfArray<Tuple<string, JVal>>(new[] {
                            Tuple.Create("assetKind", JVal.NewJStr("Instance")),
                            Tuple.Create("globalAssetId", JVal.NewJStr(assetId))
                        }))),
                        Tuple.Create("submodels", JVal.NewJArr(shellRefs.Close()))
                    }))
                }))),
                Tuple.Create("submodels", JVal.NewJArr(ListModule.OfArray<JVal>(new[] { submodel }))),
                Tuple.Create("conceptDescriptions", JVal.NewJArr(buildConceptDescriptions(seen)))
            }));
            // A depth of 64 is still accepted; only deeper nesting throws C022 with the measured
            // depth.
            var depth = jsonContainerDepth(shell);
            if (depth > 64) {
                var arg = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("MELRONOR-C022 Package Explorer JSON nesting limit exceeded: %d")).Invoke(depth);
                throw new InvalidOperationException(arg);
            }
            // The finished environment is checked as a reader would see it: the concept
            // descriptions rebuilt by checkDictionary must equal the ones emitted above, then
            // checkEngineeringDocuments runs with the original source bytes. Either failure
            // throws, and nothing is returned.
            checkDictionary(shell);
            checkEngineeringDocuments(shell, sourceBytes);
            return shell;
        }
    }
}
