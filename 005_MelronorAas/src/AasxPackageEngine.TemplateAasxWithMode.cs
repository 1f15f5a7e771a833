/*
 * Builds, in memory, the bytes of an AASX package that holds one Asset Administration Shell and
 * one sample sequence-control submodel, with every value fixed in code except one mode flag. The
 * method first makes the two owner-qualifier lists, then the shell, then the ControlArtifacts and
 * UserAnnotations collections, which go last into the submodel's element list. The submodel is
 * passed through a sync step, serialized together with the shell into environment JSON, and
 * optionally pruned, and its line endings are normalized. The result is zipped with the fixed
 * package parts it needs. The only shared state is the partial class's JSON options, encoder and
 * package-part builders, which are read and never changed here.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    
  /// <summary>
  /// Returns a complete package as a byte array, and calls no other public entry point.
  /// includeQualifiers changes exactly two things. With true, ControlArtifacts and UserAnnotations
  /// each carry one owner qualifier, and the parsed JSON is written out unpruned. With false, both
  /// collections get empty qualifier lists, and PruneConceptDescriptions runs on the parsed root
  /// before writing. The shell, every element, every reference path and the set of package entries
  /// are the same in both modes, so the two outputs differ only in those qualifiers and in whatever
  /// the pruning step removes.
  /// </summary>
  public static byte[] buildSequenceControlDataTemplateAasxBytesWithMode(bool includeQualifiers)
  {
    // Each qualifier is a three-string tuple: name, XSD value type, then value. In qualifier mode
    // this list holds one entry whose value marks the machine-written ControlArtifacts collection.
    // Otherwise it is the shared empty F# list, so NewAasSmcQual below gets no qualifiers at all,
    // rather than an entry with a blank value. The qualifier name and value type are written here
    // and again in userOwner, so a change to one should be made to both.
    var origOwner = includeQualifiers
      ? ListModule.OfArray<Tuple<string, string, string>>(
          new Tuple<string, string, string>[] { new Tuple<string, string, string>("melronor:owner", "xs:string", "ds2-compiler") })
      : FSharpList<Tuple<string, string, string>>.Empty;
    // Same shape as origOwner, with the same qualifier name and value type but a different value,
    // and it is attached only to UserAnnotations. This lets a reader of the package tell the
    // user-editable collection from the machine-written one by qualifier value alone. When
    // includeQualifiers is false, this list is empty too, so in that mode nothing in the package
    // separates the two collections apart from their idShort and content.
    var userOwner = includeQualifiers
      ? ListModule.OfArray<Tuple<string, string, string>>(
          new Tuple<string, string, string>[] { new Tuple<string, string, string>("melronor:owner", "xs:string", "user-shared") })
      : FSharpList<Tuple<string, string, string>>.Empty;
    // The shell identifier is the shared prefix plus "TemplateShell". The BoundSystem reference
    // inside Twin_Main rebuilds that same string instead of reading it from sh, so the two must be
    // changed together. The fifth argument and the single entry of the last list both equal the
    // submodel identifier built at the start of the sm constructor (prefix plus "Template"). That
    // is how the shell points at the one submodel placed in the package. Renaming the submodel
    // without updating both places leaves the shell pointing at an identifier the package does not
    // contain.
    var sh = new AasShellDoc(
      "https://vallezo.com/smt/SequenceControlData/1/0/" + "TemplateShell",
      "SequenceControlDataTemplateShell",
      FSharpOption<string>.Some("SequenceControlData Submodel Template Shell"),
      "TemplateType",
      "https://vallezo.com/smt/SequenceControlData/1/0/Template",
      ListModule.OfArray<string>(new[] { "https://vallezo.com/smt/SequenceControlData/1/0/Template" }));
    // Every model reference in this subtree is a chain of keys from the submodel down. A
    // SubmodelElementList key is followed by a collection key whose value is a position, not a
    // name. For example, TargetJoint walks ControlArtifacts → TwinInstances "0" → Joints "0", and
    // so selects Joint_Step1, the only entry in that list. Likewise MotionSource walks Flows "0" →
    // Works "0" to Work_Step1, and DurationSource adds Property "Duration", so it ends on that
    // work's value "100". Inserting an entry ahead of any of these would make the keys select a
    // different element. ActiveTargetValue 100.0 and SafeHoldValue 0.0 equal the joint's MaxLimit
    // and MinLimit.
    var origNode = AasElementNode.NewAasSmcQual(
      "ControlArtifacts", FSharpOption<string>.Some("Control Model & Twin Artifacts"), origOwner,
      ListModule.OfArray<AasElementNode>(new[] {
        AasElementNode.NewAasProp("ArtifactGroupId", null, AasValueType.XsString, "DS2-ART-00-SOURCE-TWIN", true),
        AasElementNode.NewAasProp("ArtifactState", null, AasValueType.XsString, "Released", true),
        AasElementNode.NewAasProp("AuthoringState", null, AasValueType.XsString, "COMPILED", true),
        AasElementNode.NewAasProp("ProjectName", null, AasValueType.XsString, "Main_Project", true),
        AasElementNode.NewAasProp("LanguageVersion", null, AasValueType.XsString, "ds2/v2", true),
        AasElementNode.NewAasProp("ActiveSystems", null, AasValueType.XsString, "Main", true),
        AasElementNode.NewAasProp("SourceSha256", null, AasValueType.XsString, "0000000000000000000000000000000000000000000000000000000000000000", true),
        AasElementNode.NewAasProp("TwinBindingSha256", null, AasValueType.XsString, "0000000000000000000000000000000000000000000000000000000000000000", true),
        BuildCollectionNode("TwinInstances", "TwinInstance", FSharpOption<string>.Some("3D Twin Instances & Motion Synchronization"),
          ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Twin_Main", FSharpOption<string>.Some("Main"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasElementNode.NewAasProp("InstanceId", null, AasValueType.XsString, "Twin_Main", true),
                AasType2Model.makeModelRefWithConcept("BoundSystem", "BoundSystem", null, ListModule.OfArray<Tuple<string, string>>(new[] { new Tuple<string, string>("AssetAdministrationShell", "https://vallezo.com/smt/SequenceControlData/1/0/" + "TemplateShell") })),
                AasElementNode.NewAasProp("AssetTypeId", null, AasValueType.XsAnyUri, "urn:melronor:aas:asset-type:lib3d:Main", true),
                AasElementNode.NewAasRefFull("Models3DRef", FSharpOption<string>.Some("Models3D Submodel Reference"), FSharpOption<string>.Some("https://vallezo.com/smt/SequenceControlData/1/0/" + "Models3DRef"), "ExternalReference", null, ListModule.OfArray<Tuple<string, string>>(new[] { new Tuple<string, string>("GlobalReference", "https://admin-shell.io/idta/Models3D/1/0") })),
                AasElementNode.NewAasSmc("MountTransform", FSharpOption<string>.Some("Spatial Mount Transform"), ListModule.OfArray<AasElementNode>(new[] { BuildPointNode("Translation", 0.0, 0.0, 0.0), BuildPointNode("Rotation", 0.0, 0.0, 0.0), BuildPointNode("Scale", 1.0, 1.0, 1.0) })),
                AasElementNode.NewAasSmc("Bounds", FSharpOption<string>.Some("Spatial Bounding Volumes"), ListModule.OfArray<AasElementNode>(new[] { BuildBoundingBoxNode("StaticAabb", 0.0, 0.0, 0.0, 1000.0, 1000.0, 1000.0), BuildBoundingBoxNode("SweptAabb", 0.0, 0.0, 0.0, 1200.0, 1000.0, 1000.0) })),
                BuildCollectionNode("PortFrames", "PortFrame", FSharpOption<string>.Some("Attachment Port Coordinate Frames"),
                  ListModule.OfArray<AasElementNode>(new[] {
                    AasElementNode.NewAasSmc("PortFrame_mount_base", FSharpOption<string>.Some("mount_base"),
                      ListModule.OfArray<AasElementNode>(new[] {
                        AasElementNode.NewAasProp("PortName", null, AasValueType.XsString, "mount_base", true),
                        BuildPointNode("Position", 0.0, 0.0, 0.0),
                        BuildPointNode("NormalAxis", 0.0, 0.0, -1.0),
                        BuildPointNode("UpAxis", 0.0, 1.0, 0.0)
                      }))
                  })),
                BuildCollectionNode("Joints", "Joint", FSharpOption<string>.Some("Kinematic Joints"),
                  ListModule.OfArray<AasElementNode>(new[] {
                    AasElementNode.NewAasSmc("Joint_Step1", FSharpOption<string>.Some("Step1"),
                      ListModule.OfArray<AasElementNode>(new[] {
                        AasElementNode.NewAasProp("JointName", null, AasValueType.XsString, "Joint_Step1", true),
                        AasElementNode.NewAasProp("JointType", null, AasValueType.XsString, "Prismatic", true),
                        AasElementNode.NewAasProp("TargetNodePath", null, AasValueType.XsString, "Node_Step1", true),
                        BuildPointNode("Axis", 1.0, 0.0, 0.0),
                        BuildPointNode("Pivot", 0.0, 0.0, 0.0),
                        AasElementNode.NewAasProp("MinLimit", null, AasValueType.XsDouble, "0.0", true),
                        AasElementNode.NewAasProp("MaxLimit", null, AasValueType.XsDouble, "100.0", true),
                        AasElementNode.NewAasProp("HomePosition", null, AasValueType.XsDouble, "0.0", true),
                        AasElementNode.NewAasProp("MaxSpeed", null, AasValueType.XsDouble, "200.0", true)
                      }))
                  })),
                BuildCollectionNode("MotionBindings", "MotionBinding", FSharpOption<string>.Some("Sequence-to-3D Motion Bindings"),
                  ListModule.OfArray<AasElementNode>(new[] {
                    AasElementNode.NewAasSmc("Motion_Step1", FSharpOption<string>.Some("MainFlow.Step1"),
                      ListModule.OfArray<AasElementNode>(new[] {
                        AasElementNode.NewAasProp("BindingMode", null, AasValueType.XsString, "WorkPhaseLerp", true),
                        AasType2Model.makeModelRefWithConcept(
                          "MotionSource", "Source", null,
                          ListModule.OfArray<Tuple<string, string>>(new[] {
                            new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                            new Tuple<string, string>("SubmodelElementList", "Flows"),
                            new Tuple<string, string>("SubmodelElementCollection", "0"),
                            new Tuple<string, string>("SubmodelElementList", "Works"),
                            new Tuple<string, string>("SubmodelElementCollection", "0")
                          })),
                        AasType2Model.makeModelRefWithConcept(
                          "TargetJoint", "TargetJoint", null,
                          ListModule.OfArray<Tuple<string, string>>(new[] {
                            new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                            new Tuple<string, string>("SubmodelElementCollection", "ControlArtifacts"),
                            new Tuple<string, string>("SubmodelElementList", "TwinInstances"),
                            new Tuple<string, string>("SubmodelElementCollection", "0"),
                            new Tuple<string, string>("SubmodelElementList", "Joints"),
                            new Tuple<string, string>("SubmodelElementCollection", "0")
                          })),
                        AasElementNode.NewAasProp("ActiveTargetValue", null, AasValueType.XsDouble, "100.0", true),
                        AasElementNode.NewAasProp("SafeHoldValue", null, AasValueType.XsDouble, "0.0", true),
                        AasType2Model.makeModelRefWithConcept(
                          "DurationSource", "DurationSource", null,
                          ListModule.OfArray<Tuple<string, string>>(new[] {
                            new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                            new Tuple<string, string>("SubmodelElementList", "Flows"),
                            new Tuple<string, string>("SubmodelElementCollection", "0"),
                            new Tuple<string, string>("SubmodelElementList", "Works"),
                            new Tuple<string, string>("SubmodelElementCollection", "0"),
                            new Tuple<string, string>("Property", "Duration")
                          })),
                        AasElementNode.NewAasProp("Interpolation", null, AasValueType.XsString, "SmoothStep", true)
                      }))
                  }))
              }))
          })),
        BuildCollectionNode("SourceAndTwinArtifacts", "ArtifactFile", FSharpOption<string>.Some("DS2 Source, 3D Twin Binding & UI Session"),
          ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Artifact_ModelDs2", FSharpOption<string>.Some("ModelDs2"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasElementNode.NewAasFile("DigitalFile", FSharpOption<string>.Some("ModelDs2"), "text/plain", "/aasx/files/00_source/model.ds2", ""),
                AasElementNode.NewAasProp("Sha256", null, AasValueType.XsString, "0000000000000000000000000000000000000000000000000000000000000000", true)
              }))
          }))
      }));
    // The note is built with the property's final flag set to false, while every ControlArtifacts
    // property passes true. In the submodel below, the only other false is InitialTokens. The
    // collection gets userOwner, not origOwner, so in qualifier mode it is the only element with
    // the second owner value. Keep this node and origNode as separate collections appended at the
    // end of the element list. No reference key in the document indexes into them by position, so
    // adding or reordering their children does not move any reference target.
    var noteNode = AasElementNode.NewAasSmcQual(
      "UserAnnotations", FSharpOption<string>.Some("User Annotations"),
      userOwner,
      ListModule.OfArray<AasElementNode>(new[] {
        AasElementNode.NewAasProp("Note", FSharpOption<string>.Some("Template Note"), AasValueType.XsString, "User-editable Zone B annotation slot", false)
      }));
    // The identifier, prefix plus "Template", is the Submodel key value repeated at the head of
    // every model reference in this method, and it is also the submodel identifier in sh. Changing
    // it means changing all of those strings. The map holds SystemName = "Main", the same pair as
    // the first element, and both are handed to the sync step at the next statement. The element
    // order is SystemName, Products, Variables, Observes, Apis, Flows, Edges, Mutexes,
    // IoPortBindings, ControlArtifacts, UserAnnotations. References such as TargetApi (Apis "0" →
    // Api_Example) and Scope (Flows "0" → Flow_Main) depend on each list keeping its single entry
    // at position 0.
    var sm = new AasSubmodelDoc(
      "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template",
      "SequenceControlData",
      FSharpOption<string>.Some("SequenceControlData Submodel Template"),
      "https://vallezo.com/smt/SequenceControlData/1/0",
      "ValleZo SequenceControlData Submodel Template v1.0 (IDTA SMT Guideline v1.1)",
      MapModule.OfList<string, string>(ListModule.OfArray<Tuple<string, string>>(
        new Tuple<string, string>[] { new Tuple<string, string>("SystemName", "Main") })),
      ListModule.OfArray<AasElementNode>(
        new AasElementNode[] {
          AasElementNode.NewAasProp("SystemName", null, AasValueType.XsString, "Main", true),
          BuildCollectionNode("Products", "Product", FSharpOption<string>.Some("Products"), ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Product_Example", FSharpOption<string>.Some("Example Product"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasElementNode.NewAasProp("PartId", FSharpOption<string>.Some("PartId"), AasValueType.XsString, "string", true)
              }))
          })),
          BuildCollectionNode("Variables", "Variable", FSharpOption<string>.Some("System Variables"), ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Var_Example", FSharpOption<string>.Some("Example Variable"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasElementNode.NewAasProp("VariableName", null, AasValueType.XsString, "BatchCount", true),
                AasElementNode.NewAasProp("DataType", null, AasValueType.XsString, "int32", true),
                AasElementNode.NewAasProp("Address", null, AasValueType.XsString, "%MW0", true),
                AasElementNode.NewAasProp("InitialValue", null, AasValueType.XsString, "0", true)
              }))
          })),
          BuildCollectionNode("Observes", "Observe", FSharpOption<string>.Some("System Observations"), ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Obs_Example", FSharpOption<string>.Some("Example Observation"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasElementNode.NewAasProp("ObserveName", null, AasValueType.XsString, "PartPresent", true),
                AasElementNode.NewAasProp("DataType", null, AasValueType.XsString, "bool", true),
                AasElementNode.NewAasProp("Address", null, AasValueType.XsString, "%IX0.0.0", true),
                AasElementNode.NewAasProp("SourceExpr", null, AasValueType.XsString, "Sensor_PartPresent", true),
                AasElementNode.NewAasProp("Contact", null, AasValueType.XsString, "no", true),
                AasElementNode.NewAasProp("InputChannel", null, AasValueType.XsString, "%IX0.0.0", true),
                AasElementNode.NewAasProp("InputCondition", null, AasValueType.XsString, "== true", true)
              }))
          })),
          BuildCollectionNode("Apis", "Api", FSharpOption<string>.Some("System Callable APIs"), ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Api_Example", FSharpOption<string>.Some("Example API"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasElementNode.NewAasProp("ApiName", null, AasValueType.XsString, "ExecuteCycle", true),
                AasElementNode.NewAasProp("ReturnType", null, AasValueType.XsString, "Part", true),
                AasType2Model.makeModelRefWithConcept(
                  "CommandWork", "CommandWork", null,
                  ListModule.OfArray<Tuple<string, string>>(new[] {
                    new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                    new Tuple<string, string>("SubmodelElementList", "Flows"),
                    new Tuple<string, string>("SubmodelElementCollection", "0"),
                    new Tuple<string, string>("SubmodelElementList", "Works"),
                    new Tuple<string, string>("SubmodelElementCollection", "0")
                }))
                ,
                AasType2Model.makeModelRefWithConcept(
                  "StatusWork", "StatusWork", null,
                  ListModule.OfArray<Tuple<string, string>>(new[] {
                    new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                    new Tuple<string, string>("SubmodelElementList", "Flows"),
                    new Tuple<string, string>("SubmodelElementCollection", "0"),
                    new Tuple<string, string>("SubmodelElementList", "Works"),
                    new Tuple<string, string>("SubmodelElementCollection", "0")
                }))
                ,
                AasElementNode.NewAasProp("IsReset", null, AasValueType.XsBoolean, "true", true)
              }))
          })),
          BuildCollectionNode("Flows", "Flow", FSharpOption<string>.Some("Flows"), ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Flow_Main", FSharpOption<string>.Some("Flow Main"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasElementNode.NewAasProp("FlowName", null, AasValueType.XsString, "MainFlow", true),
                AasElementNode.NewAasProp("IsOrigin", null, AasValueType.XsBoolean, "true", true),
                BuildCollectionNode("Works", "Work", FSharpOption<string>.Some("Works"), ListModule.OfArray<AasElementNode>(new[] {
                  AasElementNode.NewAasSmc("Work_Step1", FSharpOption<string>.Some("Work Step1"),
                    ListModule.OfArray<AasElementNode>(new[] {
                      AasElementNode.NewAasProp("WorkName", null, AasValueType.XsString, "Step1", true),
                      AasElementNode.NewAasProp("Duration", null, AasValueType.XsInt, "100", true),
                      AasElementNode.NewAasProp("WatchdogTimeout", null, AasValueType.XsInt, "500", true),
                      AasElementNode.NewAasProp("TokenRole", null, AasValueType.XsString, "Source", true),
                      AasElementNode.NewAasProp("InitialTokens", null, AasValueType.XsInt, "1", false),
                      AasElementNode.NewAasProp("InitialFinished", null, AasValueType.XsBoolean, "true", true),
                      AasElementNode.NewAasProp("ActionPolicy", null, AasValueType.XsString, "pulse 100ms", true),
                      AasElementNode.NewAasProp("SensingPolicy", null, AasValueType.XsString, "latch 50ms", true),
                      AasElementNode.NewAasProp("WhenGuard", null, AasValueType.XsString, "PartPresent", true),
                      AasElementNode.NewAasProp("WhileGuard", null, AasValueType.XsString, "SafetyOk", true),
                      AasElementNode.NewAasProp("SkipWhenGuard", null, AasValueType.XsString, "BypassActive", true),
                      BuildCollectionNode("Interlocks", "Interlock", FSharpOption<string>.Some("Safety Interlocks"), ListModule.OfArray<AasElementNode>(new[] {
                        AasElementNode.NewAasSmc("Interlock_0", FSharpOption<string>.Some("Example Interlock"),
                          ListModule.OfArray<AasElementNode>(new[] {
                            AasElementNode.NewAasProp("Expr", null, AasValueType.XsString, "NOT EStop", true),
                            AasElementNode.NewAasProp("Reason", null, AasValueType.XsString, "Emergency stop interlock", true)
                          }))
                      }))
                      ,
                      BuildCollectionNode("TokenOps", "TokenOp", FSharpOption<string>.Some("Token Operations"), ListModule.OfArray<AasElementNode>(new[] {
                        AasElementNode.NewAasSmc("Field_PartId", FSharpOption<string>.Some("PartId"),
                          ListModule.OfArray<AasElementNode>(new[] {
                            AasElementNode.NewAasProp("Field", null, AasValueType.XsString, "PartId", true),
                            AasElementNode.NewAasProp("Expr", null, AasValueType.XsString, "\"LOT-001\"", true)
                          }))
                      }))
                      ,
                      AasElementNode.NewAasSmc("Io", FSharpOption<string>.Some("Logical I/O Specification"),
                        ListModule.OfArray<AasElementNode>(new[] {
                          AasElementNode.NewAasProp("Contact", null, AasValueType.XsString, "no", true),
                          BuildCollectionNode("Outputs", "Output", FSharpOption<string>.Some("Logical Outputs"), ListModule.OfArray<AasElementNode>(new[] {
                            AasElementNode.NewAasSmc("Output_Actuator", FSharpOption<string>.Some("Actuator"),
                              ListModule.OfArray<AasElementNode>(new[] {
                                AasElementNode.NewAasProp("DataType", null, AasValueType.XsString, "bool", true),
                                AasElementNode.NewAasProp("Channel", null, AasValueType.XsString, "%QX0.0.0", true),
                                AasElementNode.NewAasProp("ValueExpr", null, AasValueType.XsString, "true", true),
                                AasElementNode.NewAasProp("ReleaseValue", null, AasValueType.XsString, "false", true),
                                AasElementNode.NewAasProp("SafeValue", null, AasValueType.XsString, "false", true)
                              }))
                          })),
                          BuildCollectionNode("Inputs", "Input", FSharpOption<string>.Some("Logical Inputs"), ListModule.OfArray<AasElementNode>(new[] {
                            AasElementNode.NewAasSmc("Input_Sensor", FSharpOption<string>.Some("Sensor"),
                              ListModule.OfArray<AasElementNode>(new[] {
                                AasElementNode.NewAasProp("DataType", null, AasValueType.XsString, "bool", true),
                                AasElementNode.NewAasProp("Channel", null, AasValueType.XsString, "%IX0.0.0", true),
                                AasElementNode.NewAasProp("Condition", null, AasValueType.XsString, "== true", true)
                              }))
                          }))
                        })),
                      BuildCollectionNode("Calls", "Call", FSharpOption<string>.Some("Subordinate API Calls"), ListModule.OfArray<AasElementNode>(new[] {
                        AasElementNode.NewAasSmc("Call_SubApi", FSharpOption<string>.Some("SubSystem.Execute"),
                          ListModule.OfArray<AasElementNode>(new[] {
                            AasType2Model.makeModelRefWithConcept("TargetApi", "TargetApi", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                              new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                              new Tuple<string, string>("SubmodelElementList", "Apis"),
                              new Tuple<string, string>("SubmodelElementCollection", "0")
                            }))
                            ,
                            AasElementNode.NewAasRefFull("TargetShellRef", FSharpOption<string>.Some("Target System AAS Shell Reference"), FSharpOption<string>.Some("https://vallezo.com/smt/SequenceControlData/1/0/" + "TargetShellRef"), "ModelReference", null, ListModule.OfArray<Tuple<string, string>>(new[] { new Tuple<string, string>("AssetAdministrationShell", "urn:melronor:aas:shell:system:SubSystem:sys_000000000000") })),
                            AasElementNode.NewAasProp("ReuseCompleted", null, AasValueType.XsBoolean, "true", true),
                            BuildReferenceNode("Predecessors", "Predecessor", FSharpOption<string>.Some("Predecessor Calls"), ListModule.OfArray<AasElementNode>(new[] {
                              AasType2Model.makeModelRefWithConcept("Predecessor", "Predecessor_0", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                                new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                                new Tuple<string, string>("SubmodelElementList", "Flows"),
                                new Tuple<string, string>("SubmodelElementCollection", "0"),
                                new Tuple<string, string>("SubmodelElementList", "Works"),
                                new Tuple<string, string>("SubmodelElementCollection", "0"),
                                new Tuple<string, string>("SubmodelElementList", "Calls"),
                                new Tuple<string, string>("SubmodelElementCollection", "0")
                              }))
                            }))
                            ,
                            AasElementNode.NewAasProp("WhenGuard", null, AasValueType.XsString, "Ready", true),
                            AasElementNode.NewAasProp("WhileGuard", null, AasValueType.XsString, "SafetyOk", true),
                            BuildCollectionNode("Interlocks", "Interlock", FSharpOption<string>.Some("Call Interlocks"), ListModule.OfArray<AasElementNode>(new[] {
                              AasElementNode.NewAasSmc("Interlock_0", FSharpOption<string>.Some("Call Interlock"),
                                ListModule.OfArray<AasElementNode>(new[] {
                                  AasElementNode.NewAasProp("Expr", null, AasValueType.XsString, "SubSafetyOk", true),
                                  AasElementNode.NewAasProp("Reason", null, AasValueType.XsString, "Subordinate safety interlock", true)
                                }))
                            }))
                            ,
                            AasElementNode.NewAasProp("ActionPolicy", null, AasValueType.XsString, "pulse 50ms", true),
                            AasElementNode.NewAasProp("SensingPolicy", null, AasValueType.XsString, "latch 50ms", true),
                            AasElementNode.NewAasProp("Contact", null, AasValueType.XsString, "no", true),
                            BuildCollectionNode("Outputs", "Output", FSharpOption<string>.Some("Call Outputs"), ListModule.OfArray<AasElementNode>(new[] {
                              AasElementNode.NewAasSmc("Output_Cmd", FSharpOption<string>.Some("Cmd"),
                                ListModule.OfArray<AasElementNode>(new[] {
                                  AasElementNode.NewAasProp("DataType", null, AasValueType.XsString, "bool", true),
                                  AasElementNode.NewAasProp("Channel", null, AasValueType.XsString, "%QX0.1.0", true),
                                  AasElementNode.NewAasProp("ValueExpr", null, AasValueType.XsString, "true", true),
                                  AasElementNode.NewAasProp("ReleaseValue", null, AasValueType.XsString, "false", true),
                                  AasElementNode.NewAasProp("SafeValue", null, AasValueType.XsString, "false", true)
                                }))
                            })),
                            BuildCollectionNode("Inputs", "Input", FSharpOption<string>.Some("Call Inputs"), ListModule.OfArray<AasElementNode>(new[] {
                              AasElementNode.NewAasSmc("Input_Ack", FSharpOption<string>.Some("Ack"),
                                ListModule.OfArray<AasElementNode>(new[] {
                                  AasElementNode.NewAasProp("DataType", null, AasValueType.XsString, "bool", true),
                                  AasElementNode.NewAasProp("Channel", null, AasValueType.XsString, "%IX0.1.0", true),
                                  AasElementNode.NewAasProp("Condition", null, AasValueType.XsString, "== true", true)
                                }))
                            }))
                          }))
                      })),
                      AasElementNode.NewAasProp("RequiredCapability", null, AasValueType.XsString, "\"weld\"", true),
                      AasElementNode.NewAasProp("CandidatePool", null, AasValueType.XsString, "GunA,GunB", true)
                    }))
                }))
              }))
          })),
          BuildCollectionNode("Edges", "Edge", FSharpOption<string>.Some("Causal Edges"), ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Edge_0001", FSharpOption<string>.Some("Example Causal Edge"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasType2Model.makeModelRefWithConcept("Source", "Source", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                  new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                  new Tuple<string, string>("SubmodelElementList", "Flows"),
                  new Tuple<string, string>("SubmodelElementCollection", "0"),
                  new Tuple<string, string>("SubmodelElementList", "Works"),
                  new Tuple<string, string>("SubmodelElementCollection", "0")
                }))
                ,
                BuildCollectionNode("Sources", "Endpoint", FSharpOption<string>.Some("Causal Edge Source Endpoints"), ListModule.OfArray<AasElementNode>(new[] {
                  AasElementNode.NewAasSmc("Src_0", FSharpOption<string>.Some("Example Source Endpoint"),
                    ListModule.OfArray<AasElementNode>(new[] {
                      AasType2Model.makeModelRefWithConcept("EndpointWork", "Work", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                        new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                        new Tuple<string, string>("SubmodelElementList", "Flows"),
                        new Tuple<string, string>("SubmodelElementCollection", "0"),
                        new Tuple<string, string>("SubmodelElementList", "Works"),
                        new Tuple<string, string>("SubmodelElementCollection", "0")
                      }))
                      ,
                      AasElementNode.NewAasProp("TokenRole", null, AasValueType.XsString, "drop", true)
                    }))
                }))
                ,
                AasElementNode.NewAasProp("Op", null, AasValueType.XsString, ">", true),
                AasType2Model.makeModelRefWithConcept("Target", "Target", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                  new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                  new Tuple<string, string>("SubmodelElementList", "Flows"),
                  new Tuple<string, string>("SubmodelElementCollection", "0"),
                  new Tuple<string, string>("SubmodelElementList", "Works"),
                  new Tuple<string, string>("SubmodelElementCollection", "0")
                }))
                ,
                BuildCollectionNode("Targets", "Endpoint", FSharpOption<string>.Some("Causal Edge Target Endpoints"), ListModule.OfArray<AasElementNode>(new[] {
                  AasElementNode.NewAasSmc("Tgt_0", FSharpOption<string>.Some("Example Target Endpoint"),
                    ListModule.OfArray<AasElementNode>(new[] {
                      AasType2Model.makeModelRefWithConcept("EndpointWork", "Work", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                        new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                        new Tuple<string, string>("SubmodelElementList", "Flows"),
                        new Tuple<string, string>("SubmodelElementCollection", "0"),
                        new Tuple<string, string>("SubmodelElementList", "Works"),
                        new Tuple<string, string>("SubmodelElementCollection", "0")
                      }))
                      ,
                      AasElementNode.NewAasProp("TokenRole", null, AasValueType.XsString, "drop", true),
                      AasElementNode.NewAasProp("TargetExit", null, AasValueType.XsBoolean, "false", true)
                    }))
                }))
                ,
                AasElementNode.NewAasProp("TargetExit", null, AasValueType.XsBoolean, "true", true)
              }))
          })),
          BuildCollectionNode("Mutexes", "Mutex", FSharpOption<string>.Some("Mutual Exclusion Constraints"), ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Mutex_Example", FSharpOption<string>.Some("Example Mutex Constraint"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasType2Model.makeModelRefWithConcept("Scope", "Scope", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                  new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                  new Tuple<string, string>("SubmodelElementList", "Flows"),
                  new Tuple<string, string>("SubmodelElementCollection", "0")
                }))
                ,
                AasType2Model.makeModelRefWithConcept("Left", "Left", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                  new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                  new Tuple<string, string>("SubmodelElementList", "Flows"),
                  new Tuple<string, string>("SubmodelElementCollection", "0"),
                  new Tuple<string, string>("SubmodelElementList", "Works"),
                  new Tuple<string, string>("SubmodelElementCollection", "0")
                }))
                ,
                AasType2Model.makeModelRefWithConcept("Right", "Right", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                  new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                  new Tuple<string, string>("SubmodelElementList", "Flows"),
                  new Tuple<string, string>("SubmodelElementCollection", "0"),
                  new Tuple<string, string>("SubmodelElementList", "Works"),
                  new Tuple<string, string>("SubmodelElementCollection", "0")
                }))
                ,
                AasElementNode.NewAasProp("ZoneName", null, AasValueType.XsString, "SharedZone", true),
                AasElementNode.NewAasProp("Capacity", null, AasValueType.XsInt, "2", true),
                BuildReferenceNode("Members", "Member", FSharpOption<string>.Some("Zone Members"), ListModule.OfArray<AasElementNode>(new[] {
                  AasType2Model.makeModelRefWithConcept("Member", "Member_0", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                    new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                    new Tuple<string, string>("SubmodelElementList", "Flows"),
                    new Tuple<string, string>("SubmodelElementCollection", "0"),
                    new Tuple<string, string>("SubmodelElementList", "Works"),
                    new Tuple<string, string>("SubmodelElementCollection", "0")
                  }))
                }))
              }))
          })),
          BuildCollectionNode("IoPortBindings", "IoPortBinding", FSharpOption<string>.Some("Logical I/O Port Bindings"), ListModule.OfArray<AasElementNode>(new[] {
            AasElementNode.NewAasSmc("Port_Main_Flow_Work", FSharpOption<string>.Some("Port_MainFlow_Step1"),
              ListModule.OfArray<AasElementNode>(new[] {
                AasElementNode.NewAasProp("PortName", null, AasValueType.XsString, "Port_MainFlow_Step1", true),
                AasType2Model.makeModelRefWithConcept("TargetWork", "TargetWork", null, ListModule.OfArray<Tuple<string, string>>(new[] {
                  new Tuple<string, string>("Submodel", "https://vallezo.com/smt/SequenceControlData/1/0/" + "Template"),
                  new Tuple<string, string>("SubmodelElementList", "Flows"),
                  new Tuple<string, string>("SubmodelElementCollection", "0"),
                  new Tuple<string, string>("SubmodelElementList", "Works"),
                  new Tuple<string, string>("SubmodelElementCollection", "0")
                }))
                ,
                AasElementNode.NewAasProp("SignalValue", null, AasValueType.XsBoolean, "false", true)
              }))
          })),
          origNode,
          noteNode
        }));
    // The returned submodel replaces sm, and only that returned value reaches the list built on
    // the next line. The document built above is not serialized directly. Any edit to the flat map
    // or the element list therefore has to happen before this call to affect the output. Anything
    // attached to sm after this line would not be written.
    sm = AasType2Model.syncFlatPropsIntoStructured(sm);
    // A one-element list. The shell built earlier names exactly this submodel's identifier, so
    // adding a second submodel here would leave it unreferenced by that shell unless its
    // identifier were also added to the shell's list.
    var submodels = ListModule.OfArray<AasSubmodelDoc>(new[] { sm });
    // Shells and submodels go in as two separate F# lists, and the result is JSON text, not a node
    // tree. Any post-processing below therefore works on a fresh parse of that text, not on the F#
    // documents.
    var env = AasType2Model.environmentToIdtaJson(ListModule.OfArray<AasShellDoc>(new[] { sh }), submodels);
    // Parsing into a mutable JsonObject lets the pruning step edit the tree in place before it is
    // written again. JsonNode.Parse returns null only for a JSON null literal, which the !
    // operator assumes cannot occur here. AsObject throws InvalidOperationException if the
    // top-level value is not an object, so a serializer that returned an array would fail here
    // rather than produce a package.
    var root = JsonNode.Parse(env)!.AsObject();
    // Runs only when includeQualifiers is false, with the root object and null as arguments. In
    // qualifier mode the environment reaches the zip exactly as serialized, apart from the
    // reformatting on the next line.
    if (!includeQualifiers)
      PruneConceptDescriptions(root, null);
    // Indented output from System.Text.Json may use the platform newline. Replacing every CRLF
    // with LF and then appending one LF makes the text identical on every platform. For example,
    // "{\r\n  \"a\": 1\r\n}" becomes "{\n  \"a\": 1\n}\n". This JSON text is what is encoded as
    // aasx/data.json.
    var jsonText = root.ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") + "\n";
    // The data.json relationships part is built from an empty list, matching the empty list given
    // to the content-types builder below. No supplementary files are packaged, so adding a file to
    // the zip means passing its path to both builders.
    var dataJsonRelsXml = utf8NoBom.GetBytes(buildSpecSupplRelsXml(FSharpList<string>.Empty));
    // The package holds six entries, in this order: the content-types part and root relationships
    // that the packaging conventions require, the origin part with fixed text and its
    // relationships, then the relationships for data.json and data.json itself. Every text part is
    // encoded with utf8NoBom, and data.json is the only part whose bytes depend on
    // includeQualifiers. Keeping the list order and the encoder fixed keeps the zip input the same
    // on every call with the same flag.
    return createDeterministicZip(ListModule.OfArray<Tuple<string, byte[]>>(new[] {
      new Tuple<string, byte[]>("[Content_Types].xml", utf8NoBom.GetBytes(buildOpcContentTypesXmlForEntries(FSharpList<string>.Empty))),
      new Tuple<string, byte[]>("_rels/.rels", utf8NoBom.GetBytes(buildRootRelsXml())),
      new Tuple<string, byte[]>("aasx/aasx-origin", utf8NoBom.GetBytes("Intentionally empty.\n")),
      new Tuple<string, byte[]>("aasx/_rels/aasx-origin.rels", utf8NoBom.GetBytes(buildSingleJsonOriginRelsXml())),
      new Tuple<string, byte[]>("aasx/_rels/data.json.rels", dataJsonRelsXml),
      new Tuple<string, byte[]>("aasx/data.json", utf8NoBom.GetBytes(jsonText))
    }));
  }
}
