/*
 * Turns resolved stations, safety zones, optional flow edges and an optional timing chart into
 * four artifacts for a synthesized automation cell: DS2 program text, a twin-binding JSON object,
 * an intake JSON object and a JSON array of stations. Stations are placed and filtered first; a
 * single default clamp jig stands in when no device station remains, and chart timings are applied
 * afterwards. One ordered step list, built while the per-station DS2 systems are written, drives
 * everything after it: controller flow, entry and exit steps, scene instances, joint motions and
 * transcript order. That list is never empty, which the Head, Last and Min calls rely on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSceneFromMedia
    {
        /// <summary>
        /// Returns the DS2 text, the binding, the intake and the station array, in that order.
        /// Every JSON id and DS2 name built here comes from the same step and station values, so
        /// instance workIds, joint-motion keys and DS2 work paths stay in agreement.
        /// </summary>
        internal static Tuple<string, JsonObject, JsonObject, JsonArray> buildSynthesizedArtifacts(string projectNameRaw, string sourceKind, string sourceEvidence, FSharpList<ResolvedStation> rawStations, FSharpList<SafetyZoneSpec> safetyZones, FSharpList<FlowEdgeSpec> explicitEdges, FSharpList<Tuple<string, string>> ignoredNotes, FSharpOption<JsonArray> mcChartOpt)
        {
            // Local builders keep the JSON construction below compact; Field pairs a key with a
            // node for Obj, which passes the pairs to jObj.
            static Tuple<string, JsonNode> Field(string key, JsonNode value) => new Tuple<string, JsonNode>(key, value);
            // Numbers are rounded to four decimals with Math.Round's default midpoint-to-even
            // rule, so 0.12345 becomes 0.1234, not 0.1235.
            static JsonNode Num(double value) => JsonValue.Create(Math.Round(value, 4));
            static JsonNode Str(string value) => JsonValue.Create(value);
            static JsonObject Obj(params Tuple<string, JsonNode>[] fields) => jObj(ListModule.OfArray(fields));
            static JsonArray Arr(params JsonNode[] items) => jArr(ListModule.OfArray(items));
            static Tuple<string, JsonNode> Joint(string name, double value) => Field(name, Num(value));
            static JsonObject Keyframe(double alpha, params Tuple<string, JsonNode>[] joints) => Obj(Field("alpha", Num(alpha)), Field("joints", Obj(joints)));
            // Uses invariant culture so step names, transcript ids and DS2 durations do not change
            // with the current culture.
            static string Inv(int value) => value.ToString(CultureInfo.InvariantCulture);

            // The sanitized name is used both in the DS2 project header and as the intake source
            // title.
            string projectName = sanitizeIdent("자동화셀", projectNameRaw);
            // All positions used below come from this placed list, not from rawStations, except
            // the separate rawPosition value copied into each instance.
            FSharpList<ResolvedStation> placedStations = applyStandoffAndDecollision(rawStations);
            // Only stations that NotControllerFilter accepts become steps; the controller system
            // 셀제어 is written by hand further down.
            FSharpList<ResolvedStation> deviceStations = ListModule.Filter<ResolvedStation>(NotControllerFilter.Instance, placedStations);
            FSharpList<ResolvedStation> baseStations;
            // With no device station left, a single clamp jig is built from its catalog entry, so
            // the step list, stepNames.Head, LinearChain and the Min and Max calls on coordinates
            // always have at least one element.
            if (deviceStations.IsEmpty)
            {
                Lib3dEnvelopeSpec jigSpec = lib3dCatalog["a04-02-pneumatic-linear-clamp-jig"];
                ResolvedStation jigStation = new ResolvedStation(
                    "JIG_01",
                    "JIG-01",
                    "클램프지그",
                    "위치결정지그",
                    "device",
                    jigSpec.assetTypeId,
                    null,
                    new Tuple<double, double, double>(0.0, 0.695, 0.0),
                    new Tuple<double, double, double>(0.0, 0.695, 0.0),
                    0.0,
                    new Tuple<double, double, double>(1.0, 1.0, 1.0),
                    jigSpec.defaultDurationMs,
                    true,
                    "잠금",
                    "해제",
                    0.8,
                    null,
                    new Tuple<double, double>(jigSpec.sizeX, jigSpec.sizeZ),
                    "DEFAULT"
                );
                // The fallback list holds exactly one station, so the DS2 flow becomes a single
                // step with no arrows.
                baseStations = FSharpList<ResolvedStation>.Cons(jigStation, FSharpList<ResolvedStation>.Empty);
            }
            else
            {
                baseStations = deviceStations;
            }

            FSharpList<Tuple<string, string, int>> chartTimings;
            // An F# None option is null in C#, so a missing chart gives an empty timing list and
            // intake reports timeBasis NONE.
            if (mcChartOpt != null)
            {
                // Choose keeps only the chart rows that JsonRowParser turns into a value; rows it
                // rejects are dropped silently.
                chartTimings = SeqModule.ToList(SeqModule.Choose<JsonNode, Tuple<string, string, int>>(JsonRowParser.Instance, mcChartOpt.Value));
            }
            else
            {
                chartTimings = FSharpList<Tuple<string, string, int>>.Empty;
            }
            // Timings are applied to every base station, including the fallback jig, before any
            // DS2 text or JSON is produced.
            FSharpList<ResolvedStation> stations = ListModule.Map<ResolvedStation, ResolvedStation>(new ApplyChartTiming(chartTimings), baseStations);

            StringBuilder ds2 = new StringBuilder();
            // Lines end with a bare newline regardless of platform, so the text is identical on
            // every host.
            ds2.Append("ds2 v2;\n");
            ds2.Append("// 출처: " + sourceKind + " (" + sourceEvidence + ")\n");
            ds2.Append("project " + projectName + " {\n");
            ds2.Append("  active 셀제어;\n\n");

            // stepEntries keeps station order; usedStepNames compares case-insensitively, so names
            // differing only in case count as duplicates.
            List<Tuple<string, ResolvedStation>> stepEntries = new List<Tuple<string, ResolvedStation>>();
            HashSet<string> usedStepNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int stepIndex = 1;
            foreach (ResolvedStation station in stations)
            {
                // The step index is part of the name, so the first station becomes 단계1_ followed
                // by its systemId, after sanitizing.
                string baseName = sanitizeIdent("단계", "단계" + Inv(stepIndex) + "_" + station.systemId);
                // If sanitizing still produces a name already taken, the index is appended again,
                // for example 단계2_X becoming 단계2_X_2; the suffixed form itself is not added to the
                // set.
                string stepName = usedStepNames.Add(baseName) ? baseName : baseName + "_" + Inv(stepIndex);
                stepIndex = stepIndex + 1;
                stepEntries.Add(new Tuple<string, ResolvedStation>(stepName, station));
                // Ordinal, case-sensitive comparison, so a tag differing from the systemId only in
                // case is still written as a comment.
                if (!string.Equals(station.rawTag, station.systemId))
                {
                    ds2.Append("  system " + station.systemId + " { // 태그: " + station.rawTag + "\n");
                }
                else
                {
                    ds2.Append("  system " + station.systemId + " {\n");
                }
                ds2.Append("    flow 동작 {\n");
                // Double actuators declare both works with the same duration, mark the rearm work
                // finished, link them with <|> and expose two apis. Single actuators give only the
                // action a duration, link it to the rearm with =|> and expose only the action api.
                if (station.isDoubleActuator)
                {
                    ds2.Append("      work " + station.actionName + " { duration " + Inv(station.durationMs) + "ms; }\n");
                    ds2.Append("      work " + station.rearmName + " finished { duration " + Inv(station.durationMs) + "ms; }\n");
                    ds2.Append("      " + station.actionName + " <|> " + station.rearmName + ";\n");
                    ds2.Append("    }\n");
                    ds2.Append("    api " + station.actionName + " = 동작." + station.actionName + ";\n");
                    ds2.Append("    api " + station.rearmName + " = 동작." + station.rearmName + ";\n");
                }
                else
                {
                    ds2.Append("      work " + station.actionName + " { duration " + Inv(station.durationMs) + "ms; }\n");
                    ds2.Append("      work " + station.rearmName + ";\n");
                    ds2.Append("      " + station.actionName + " =|> " + station.rearmName + ";\n");
                    ds2.Append("    }\n");
                    ds2.Append("    api " + station.actionName + " = 동작." + station.actionName + ";\n");
                }
                ds2.Append("  }\n\n");
            }
            FSharpList<Tuple<string, ResolvedStation>> steps = SeqModule.ToList(stepEntries);

            // The controller system starts with both guard variables set to true, so the first
            // step's when condition holds from the start.
            ds2.Append("  system 셀제어 {\n");
            ds2.Append("    variable bool 운전준비 = true;\n");
            ds2.Append("    variable bool 안전도어닫힘 = true;\n");
            ds2.Append("    flow 공정 {\n");

            HashSet<string> emittedZones = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A zone is written only when at least two steps fall inside it and its id has not
            // been written already. Because of short-circuit evaluation, a zone with fewer members
            // does not reserve its id, so a later zone with the same id can still be emitted.
            foreach (SafetyZoneSpec zone in safetyZones)
            {
                FSharpList<string> zoneMembers = ListModule.Map<Tuple<string, ResolvedStation>, string>(StationKeySelector.Instance, ListModule.Filter<Tuple<string, ResolvedStation>>(new SafetyZoneFilter(zone), steps));
                if (zoneMembers.Length >= 2 && emittedZones.Add(zone.Id4))
                {
                    // At most the first eight member step names are listed; later members are left
                    // out of the mutex.
                    string memberList = string.Join(", ", ListModule.Truncate(8, zoneMembers));
                    ds2.Append("      zone_mutex " + zone.Id4 + " { capacity = 1; members = [ " + memberList + " ]; }\n");
                }
            }

            // position tracks the step's place in the list: only the first step waits on both
            // ready and door-closed, while every step carries the door-closed while guard.
            int position = 0;
            foreach (Tuple<string, ResolvedStation> step in steps)
            {
                string stepName = step.Item1;
                ResolvedStation station = step.Item2;
                ds2.Append("      work " + stepName + " {\n");
                if (position == 0)
                {
                    ds2.Append("        when (variable.운전준비 AND variable.안전도어닫힘);\n");
                }
                ds2.Append("        while (variable.안전도어닫힘);\n");
                // A double actuator calls its action and then its rearm in sequence with >; a
                // single actuator only calls the action.
                if (station.isDoubleActuator)
                {
                    ds2.Append("        " + station.systemId + "." + station.actionName + " > " + station.systemId + "." + station.rearmName + ";\n");
                }
                else
                {
                    ds2.Append("        " + station.systemId + "." + station.actionName + ";\n");
                }
                ds2.Append("      }\n");
                position = position + 1;
            }

            FSharpList<string> stepNames = ListModule.Map<Tuple<string, ResolvedStation>, string>(StationNameMapper.Instance, steps);
            // Defaults for the cycle api: the first and last step in station order. Explicit edges
            // may replace both below.
            string entryStep = stepNames.Head;
            string exitStep = ListModule.Last(stepNames);

            // Builds the default sequential flow. For steps A, B, C the inclusive F# slice 0..1
            // gives A => B, and the result is A => B =|> C; for two steps it is A =|> B; a single
            // step is written bare.
            string LinearChain()
            {
                if (stepNames.Length == 1)
                {
                    return stepNames[0];
                }
                return string.Join(" => ", stepNames.GetSlice(FSharpOption<int>.Some(0), FSharpOption<int>.Some(stepNames.Length - 2))) + " =|> " + stepNames[stepNames.Length - 1];
            }

            // Explicit edges are used only when at least one survives mapping; otherwise the
            // linear chain is written in both else branches.
            if (explicitEdges.Length > 0)
            {
                // Every way a station can be named in an edge (id, raw tag, systemId or step name)
                // maps to its step name, ignoring case. When two stations share an alias, the
                // later station wins.
                Dictionary<string, string> aliasToStep = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (Tuple<string, ResolvedStation> step in steps)
                {
                    ResolvedStation station = step.Item2;
                    string stepName = step.Item1;
                    aliasToStep[station.id] = stepName;
                    aliasToStep[station.rawTag] = stepName;
                    aliasToStep[station.systemId] = stepName;
                    aliasToStep[stepName] = stepName;
                }
                FSharpFunc<string, FSharpOption<string>> lookupStep = new StepLookup(aliasToStep);
                // FlowEdgeMapper turns each spec into (from, targets, kind) over step names;
                // Choose drops specs it returns None for, such as those it cannot resolve.
                FSharpList<Tuple<string, FSharpList<string>, string>> edges = ListModule.Choose<FlowEdgeSpec, Tuple<string, FSharpList<string>, string>>(new FlowEdgeMapper(aliasToStep, lookupStep), explicitEdges);
                if (edges.Length > 0)
                {
                    // These F# sets compare strings ordinally and so are case-sensitive, unlike
                    // the alias dictionary and the successors map.
                    FSharpSet<string> targetSet = new FSharpSet<string>(ListModule.Collect<Tuple<string, FSharpList<string>, string>, string>(EdgeTargetSelector.Instance, edges));
                    FSharpSet<string> sourceSet = new FSharpSet<string>(ListModule.Map<Tuple<string, FSharpList<string>, string>, string>(EdgeSourceSelector.Instance, edges));

                    // The entry step is the first step name, in station order, accepted by
                    // PrimaryStartFinder over the target and source sets; FallbackStartFinder is
                    // tried next, and if neither matches, the first step is kept.
                    FSharpOption<string> startStep = ListModule.TryFind<string>(new PrimaryStartFinder(targetSet, sourceSet), stepNames);
                    if (startStep != null)
                    {
                        entryStep = startStep.Value;
                    }
                    else
                    {
                        FSharpOption<string> fallbackStart = ListModule.TryFind<string>(new FallbackStartFinder(sourceSet), stepNames);
                        if (fallbackStart != null)
                        {
                            entryStep = fallbackStart.Value;
                        }
                    }

                    // Adjacency list built from the mapped edges: targets from several edges with
                    // the same source are appended in edge order, with the source matched
                    // case-insensitively.
                    Dictionary<string, FSharpList<string>> successors = new Dictionary<string, FSharpList<string>>(StringComparer.OrdinalIgnoreCase);
                    foreach (Tuple<string, FSharpList<string>, string> edge in edges)
                    {
                        FSharpList<string> existing;
                        if (!successors.TryGetValue(edge.Item1, out existing))
                        {
                            existing = FSharpList<string>.Empty;
                        }
                        successors[edge.Item1] = ListModule.Append(existing, edge.Item2);
                    }

                    // Breadth-first walk from the entry step; the entry counts as reachable even
                    // when it has no outgoing edge.
                    HashSet<string> reachable = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    Queue<string> pending = new Queue<string>();
                    reachable.Add(entryStep);
                    pending.Enqueue(entryStep);
                    while (pending.Count > 0)
                    {
                        string current = pending.Dequeue();
                        FSharpList<string> nextSteps;
                        if (successors.TryGetValue(current, out nextSteps))
                        {
                            foreach (string next in nextSteps)
                            {
                                if (reachable.Add(next))
                                {
                                    pending.Enqueue(next);
                                }
                            }
                        }
                    }

                    // The exit step is searched from the last step backwards, so among equal
                    // candidates the latest one in station order wins. If neither finder matches,
                    // the last step is kept.
                    FSharpOption<string> endStep = ListModule.TryFind<string>(new ReachableEndFinder(sourceSet, reachable), ListModule.Reverse(stepNames));
                    if (endStep != null)
                    {
                        exitStep = endStep.Value;
                    }
                    else
                    {
                        FSharpOption<string> fallbackEnd = ListModule.TryFind<string>(new FallbackEndFinder(reachable), ListModule.Reverse(stepNames));
                        if (fallbackEnd != null)
                        {
                            exitStep = fallbackEnd.Value;
                        }
                    }

                    foreach (Tuple<string, FSharpList<string>, string> edge in edges)
                    {
                        FSharpList<string> targets = edge.Item2;
                        string kind = edge.Item3;
                        string from = edge.Item1;
                        // A fork with two or more targets is written as one parallel group, from
                        // => (B, C). An and_join with a single target writes nothing. Every other
                        // edge, including a one-target fork or a multi-target and_join, becomes
                        // one line per target.
                        if (targets.Length >= 2 && string.Equals(kind, "fork"))
                        {
                            ds2.Append("      " + from + " => (" + string.Join(", ", targets) + ");\n");
                        }
                        else if (string.Equals(kind, "and_join") && targets.Length == 1)
                        {
                        }
                        else
                        {
                            foreach (string target in targets)
                            {
                                // Only an arrow into the chosen exit step (ordinal, case-sensitive
                                // match) uses =|>; every other arrow is =>.
                                string arrow = string.Equals(target, exitStep) ? "=|>" : "=>";
                                ds2.Append("      " + from + " " + arrow + " " + target + ";\n");
                            }
                        }
                    }
                }
                else
                {
                    ds2.Append("      " + LinearChain() + ";\n");
                }
            }
            else
            {
                ds2.Append("      " + LinearChain() + ";\n");
            }
            ds2.Append("    }\n");
            ds2.Append("    api 한사이클 {\n");
            // The cycle api commands the entry step and observes the exit step, whether these came
            // from station order or from the edge analysis.
            ds2.Append("      command 공정." + entryStep + ";\n");
            ds2.Append("      observe 공정." + exitStep + ";\n");
            ds2.Append("    }\n");
            ds2.Append("  }\n");
            ds2.Append("}\n");
            string ds2Text = ds2.ToString();

            JsonArray instances = new JsonArray();
            JsonObject jointMotions = new JsonObject();
            JsonArray adapters = new JsonArray();
            // Stations that HasCatalogEntryPredicate accepts are the candidates robots aim at and
            // the preferred source of carrier waypoints.
            FSharpList<ResolvedStation> targetStations = ListModule.Filter<ResolvedStation>(HasCatalogEntryPredicate.Instance, stations);

            foreach (Tuple<string, ResolvedStation> step in steps)
            {
                string stepName = step.Item1;
                ResolvedStation station = step.Item2;
                // The yaw-to-quaternion result supplies the Y and W parts; X and Z stay zero, so
                // each instance rotates about the vertical axis only.
                double quatY = yawDegToQuat(station.rotationDeg).Item1;
                double quatW = yawDegToQuat(station.rotationDeg).Item2;
                double scaleX = station.scale.Item1;
                double scaleY = station.scale.Item2;
                double scaleZ = station.scale.Item3;
                double posX = station.position.Item1;
                double posY = station.position.Item2;
                double posZ = station.position.Item3;

                JsonObject instance = new JsonObject();
                instance["instanceId"] = Str("inst_" + station.id);
                instance["system"] = Str(station.systemId);
                instance["label"] = Str(station.label);
                // Uses the same systemId.동작.action path as the DS2 api and as workKey below, so
                // the instance, its joint motion and the program work line up.
                instance["workId"] = Str(station.systemId + ".동작." + station.actionName);
                instance["assetTypeId"] = Str(station.assetTypeId);
                instance["position"] = jVec3(posX, posY, posZ);
                instance["quaternion"] = Arr(Num(0.0), Num(quatY), Num(0.0), Num(quatW));
                instance["scale"] = jVec3(scaleX, scaleY, scaleZ);
                // The bounding box takes X and Z from the station footprint and height from the
                // catalog entry; the catalog is indexed by assetTypeId with no existence check
                // here.
                instance["envelope_bbox_m"] = jVec3(station.footprintSize.Item1, lib3dCatalog[station.assetTypeId].sizeY, station.footprintSize.Item2);
                instance["sourceBindingVerified"] = JsonValue.Create(false);
                instance["assetTier"] = Str("OFFICIAL_LIB3D");
                instance["confidence"] = Num(station.confidence);
                instance["rawPositionM"] = jVec3(station.rawPosition.Item1, station.rawPosition.Item2, station.rawPosition.Item3);
                // A None tool option is null in C#, so the attachedToolAssetTypeId key is added
                // only when a tool is present.
                if (station.toolAssetTypeId != null)
                {
                    instance["attachedToolAssetTypeId"] = Str(station.toolAssetTypeId.Value);
                }
                // Collaborative robots get a fixed starting pose instead of a work motion; no
                // keyframes are produced for them.
                if (string.Equals(station.assetTypeId, "a01-04-collaborative-robot"))
                {
                    instance["initialJoints"] = Obj(
                        Joint("j1", 0.0),
                        Joint("j2", 1.15),
                        Joint("j3", -1.35),
                        Joint("j4", -1.37),
                        Joint("j5", 1.57),
                        Joint("j6", 0.0));
                }
                instances.Add(instance);

                // Stations raised above 0.08 m get a display-only frame reaching from the floor up
                // to them: its height is posY and its centre is at posY * 0.5. At the jig's 0.695
                // m, for example, the frame is 0.695 m tall and centred at 0.3475 m, and it is
                // never narrower than 0.36 by 0.32 m.
                if (posY > 0.08)
                {
                    adapters.Add(Obj(
                        Field("id", Str("support_" + station.id)),
                        Field("kind", Str("PROCEDURAL_MOUNT_ADAPTER")),
                        Field("scope", Str("DISPLAY_PREVIEW")),
                        Field("targetInstanceId", Str("inst_" + station.id)),
                        Field("geometry", Obj(
                            Field("kind", Str("OPEN_BOX_FRAME")),
                            Field("size", jVec3(Math.Max(0.36, station.footprintSize.Item1), posY, Math.Max(0.32, station.footprintSize.Item2))),
                            Field("position", jVec3(posX, posY * 0.5, posZ)),
                            Field("quaternion", Arr(Num(0.0), Num(quatY), Num(0.0), Num(quatW))),
                            Field("barThickness", Num(0.025))))));
                }

                string workKey = station.systemId + ".동작." + station.actionName;
                // Six-axis robots aim at the nearest target station by sixAxisTargetDistance;
                // strict less-than keeps the earliest of equally close candidates. With no
                // targets, a point 0.55 m along X and 0.35 m along Z from the robot is used.
                if (string.Equals(station.assetTypeId, "a01-01-six-axis-robot"))
                {
                    double targetX;
                    double targetZ;
                    if (targetStations.IsEmpty)
                    {
                        targetX = posX + 0.55;
                        targetZ = posZ + 0.35;
                    }
                    else
                    {
                        ResolvedStation nearest = targetStations.Head;
                        double nearestDistance = sixAxisTargetDistance(posZ, posX, nearest);
                        foreach (ResolvedStation candidate in targetStations.Tail)
                        {
                            double distance = sixAxisTargetDistance(posZ, posX, candidate);
                            if (distance < nearestDistance)
                            {
                                nearest = candidate;
                                nearestDistance = distance;
                            }
                        }
                        targetX = nearest.position.Item1;
                        targetZ = nearest.position.Item3;
                    }
                    double yawRad = station.rotationDeg * Math.PI / 180.0;
                    // Heading is measured with Z negated, minus the robot's yaw. A robot at the
                    // origin with yaw 0 and the default target (0.55, 0.35) gives atan2(-0.35,
                    // 0.55), about -0.567 rad.
                    double reachJ1 = wrapPi(Math.Atan2(-(targetZ - posZ), targetX - posX) - yawRad);
                    // The retract angle turns 0.55 rad back toward zero from the reach angle:
                    // -0.567 + 0.55 gives about -0.017 before wrapPi.
                    double retractJ1 = wrapPi(reachJ1 + (reachJ1 >= 0.0 ? -0.55 : 0.55));
                    // Keyframe alpha runs from 0 to 1. The arm starts and ends at all-zero joints,
                    // holds the reach heading from 0.25 to 0.45, and rotates to the retract
                    // heading with a 0.35 rad wrist turn at 0.72.
                    jointMotions[workKey] = Obj(
                        Field("instanceId", Str("inst_" + station.id)),
                        Field("keyframes", Arr(
                            Keyframe(0.0, Joint("j1", 0.0), Joint("j2", 0.0), Joint("j3", 0.0), Joint("j4", 0.0), Joint("j5", 0.0), Joint("j6", 0.0)),
                            Keyframe(0.25, Joint("j1", reachJ1), Joint("j2", -0.26), Joint("j3", 0.42), Joint("j4", 0.0), Joint("j5", -1.73), Joint("j6", 0.0)),
                            Keyframe(0.45, Joint("j1", reachJ1), Joint("j2", -0.32), Joint("j3", 0.48), Joint("j4", 0.0), Joint("j5", -1.75), Joint("j6", 0.0)),
                            Keyframe(0.72, Joint("j1", retractJ1), Joint("j2", -0.29), Joint("j3", 0.44), Joint("j4", 0.0), Joint("j5", -1.72), Joint("j6", 0.35)),
                            Keyframe(1.0, Joint("j1", 0.0), Joint("j2", 0.0), Joint("j3", 0.0), Joint("j4", 0.0), Joint("j5", 0.0), Joint("j6", 0.0)))));
                }
                else if (string.Equals(station.assetTypeId, "a01-02-scara-robot"))
                {
                    // SCARA robots use the same nearest-target search with scaraTargetDistance,
                    // and a default offset of 0.45 m along X instead of 0.55 m.
                    double targetX;
                    double targetZ;
                    if (targetStations.IsEmpty)
                    {
                        targetX = posX + 0.45;
                        targetZ = posZ + 0.35;
                    }
                    else
                    {
                        ResolvedStation nearest = targetStations.Head;
                        double nearestDistance = scaraTargetDistance(posZ, posX, nearest);
                        foreach (ResolvedStation candidate in targetStations.Tail)
                        {
                            double distance = scaraTargetDistance(posZ, posX, candidate);
                            if (distance < nearestDistance)
                            {
                                nearest = candidate;
                                nearestDistance = distance;
                            }
                        }
                        targetX = nearest.position.Item1;
                        targetZ = nearest.position.Item3;
                    }
                    double yawRad = station.rotationDeg * Math.PI / 180.0;
                    // The heading is clamped to ±2.2 rad, and the 0.7 keyframe swings back to 40
                    // percent of it before returning home.
                    double reachJ1 = Math.Max(-2.2, Math.Min(2.2, wrapPi(Math.Atan2(-(targetZ - posZ), targetX - posX) - yawRad)));
                    jointMotions[workKey] = Obj(
                        Field("instanceId", Str("inst_" + station.id)),
                        Field("keyframes", Arr(
                            Keyframe(0.0, Joint("j1", 0.0), Joint("j2", 0.0), Joint("z_stroke", 0.0), Joint("theta", 0.0)),
                            Keyframe(0.35, Joint("j1", reachJ1), Joint("j2", 0.42), Joint("z_stroke", 0.16), Joint("theta", 0.5)),
                            Keyframe(0.7, Joint("j1", reachJ1 * 0.4), Joint("j2", -0.45), Joint("z_stroke", 0.14), Joint("theta", -0.4)),
                            Keyframe(1.0, Joint("j1", 0.0), Joint("j2", 0.0), Joint("z_stroke", 0.0), Joint("theta", 0.0)))));
                }
                else if (string.Equals(station.assetTypeId, "a04-02-pneumatic-linear-clamp-jig"))
                {
                    // Jig, presses and welder get fixed keyframes that leave the home pose and
                    // return to it; asset types not listed in this chain get no joint motion.
                    jointMotions[workKey] = Obj(
                        Field("instanceId", Str("inst_" + station.id)),
                        Field("keyframes", Arr(
                            Keyframe(0.0, Joint("clamp", 0.0)),
                            Keyframe(0.4, Joint("clamp", 0.015)),
                            Keyframe(1.0, Joint("clamp", 0.0)))));
                }
                else if (string.Equals(station.assetTypeId, "a04-04-servo-press"))
                {
                    jointMotions[workKey] = Obj(
                        Field("instanceId", Str("inst_" + station.id)),
                        Field("keyframes", Arr(
                            Keyframe(0.0, Joint("ram", 0.0)),
                            Keyframe(0.5, Joint("ram", 0.14)),
                            Keyframe(1.0, Joint("ram", 0.0)))));
                }
                else if (string.Equals(station.assetTypeId, "h05-01-module-stacking-press"))
                {
                    jointMotions[workKey] = Obj(
                        Field("instanceId", Str("inst_" + station.id)),
                        Field("keyframes", Arr(
                            Keyframe(0.0, Joint("compression_stroke", 0.0), Joint("top_clamp_stroke", 0.0)),
                            Keyframe(0.5, Joint("compression_stroke", 0.16), Joint("top_clamp_stroke", 0.1)),
                            Keyframe(1.0, Joint("compression_stroke", 0.0), Joint("top_clamp_stroke", 0.0)))));
                }
                else if (string.Equals(station.assetTypeId, "h05-02-busbar-laser-welder"))
                {
                    jointMotions[workKey] = Obj(
                        Field("instanceId", Str("inst_" + station.id)),
                        Field("keyframes", Arr(
                            Keyframe(0.0, Joint("shutter_lift", 0.45), Joint("gantry_x", -0.24), Joint("head_z", 0.02)),
                            Keyframe(0.5, Joint("shutter_lift", 0.0), Joint("gantry_x", 0.24), Joint("head_z", 0.12)),
                            Keyframe(1.0, Joint("shutter_lift", 0.45), Joint("gantry_x", 0.0), Joint("head_z", 0.0)))));
                }

                // Each step also gets a logical controller instance at the station's X and Z, 0.85
                // m up, whose workId matches the step work in the 셀제어 공정 flow.
                instances.Add(Obj(
                    Field("instanceId", Str("inst_call_" + stepName)),
                    Field("system", Str("셀제어")),
                    Field("workId", Str("셀제어.공정." + stepName)),
                    Field("assetTier", Str("CONTROLLER_LOGICAL")),
                    Field("position", jVec3(posX, 0.85, posZ))));
            }

            // Waypoints follow catalog stations, or all stations when none qualify, and are
            // emitted only when there are at least two stations; otherwise the array stays empty.
            FSharpList<ResolvedStation> waypointStations = targetStations.IsEmpty ? stations : targetStations;
            JsonArray carrierWaypoints = new JsonArray();
            if (waypointStations.Length >= 2)
            {
                foreach (ResolvedStation station in waypointStations)
                {
                    double stationZ = station.position.Item3;
                    double stationX = station.position.Item1;
                    double yawRad = station.rotationDeg * Math.PI / 180.0;
                    // b01- assets contribute two points 0.85 m either side along their yawed local
                    // X axis. At yaw 0 these lie at x - 0.85 and x + 0.85; at 90 degrees, at z +
                    // 0.85 and then z - 0.85.
                    if (station.assetTypeId.StartsWith("b01-", StringComparison.Ordinal))
                    {
                        double offsetX = 0.85 * Math.Cos(yawRad);
                        double offsetZ = -0.85 * Math.Sin(yawRad);
                        carrierWaypoints.Add(jVec3(stationX - offsetX, 0.78, stationZ - offsetZ));
                        carrierWaypoints.Add(jVec3(stationX + offsetX, 0.78, stationZ + offsetZ));
                    }
                    else
                    {
                        carrierWaypoints.Add(jVec3(stationX, 0.78, stationZ));
                    }
                }
            }

            // Zone JSON covers every safety zone, including ones left out of the DS2 flow for
            // having fewer than two members.
            JsonArray safetyZonesJson = jArr(ListModule.Map<SafetyZoneSpec, JsonNode>(new SafetyZoneJsonMapper(stations), safetyZones));
            FSharpList<double> xs = ListModule.Map<ResolvedStation, double>(StationXCoordinateSelector.Instance, stations);
            FSharpList<double> zs = ListModule.Map<ResolvedStation, double>(StationZCoordinateSelector.Instance, stations);
            // Enumerable Min and Max would throw on an empty list; stations always holds at least
            // one entry here.
            double minX = xs.Min();
            double maxX = xs.Max();
            double centerX = (minX + maxX) * 0.5;
            double minZ = zs.Min();
            double maxZ = zs.Max();
            double centerZ = (minZ + maxZ) * 0.5;
            // Only the X extent sets the span, with a 2.8 m margin and a 4.2 m floor. X from -1 to
            // 3 gives 6.8, placing the camera 3.808 m along X, 3.0 m up (the floor beats 2.992)
            // and 4.352 m along Z from the centre.
            double span = Math.Max(4.2, maxX - minX + 2.8);

            JsonObject binding = Obj(
                Field("schema", Str("melronor-twin-binding/1.1")),
                Field("coordinate_profile", Str("lib3d-world/1")),
                Field("instances", instances),
                Field("workJointMotions", jointMotions),
                Field("presentationAdapters", adapters),
                Field("carrierWaypoints", carrierWaypoints),
                Field("safetyZones", safetyZonesJson),
                Field("cameraPresets", Arr(
                    Obj(
                        Field("id", Str("overview")),
                        Field("label", Str("Cell Overview")),
                        Field("position", jVec3(centerX + span * 0.56, Math.Max(3.0, span * 0.44), centerZ + span * 0.64)),
                        Field("target", jVec3(centerX, 0.78, centerZ)),
                        Field("fov", Num(42.0))))));

            JsonArray transcript = new JsonArray();
            JsonArray systems = new JsonArray();
            int transcriptIndex = 1;
            // Each station adds one label transcript entry T1, T2 and so on, and a device system
            // that cites it; the counter is already incremented when the system is built, hence
            // the -1.
            foreach (ResolvedStation station in stations)
            {
                transcript.Add(Obj(
                    Field("id", Str("T" + Inv(transcriptIndex))),
                    Field("src", Str("S1")),
                    Field("role", Str("label")),
                    Field("text", Str(station.rawTag))));
                transcriptIndex = transcriptIndex + 1;
                systems.Add(Obj(
                    Field("name", Str(station.systemId)),
                    Field("role", Str("device")),
                    Field("kind", Str(station.isDoubleActuator ? "double" : "single")),
                    Field("class", Str(station.assetTypeId)),
                    Field("st", Str("seen")),
                    Field("ev", Arr(Str("T" + Inv(transcriptIndex - 1)), Str("S1")))));
            }
            // The controller system is appended last and marked assumed, not seen, since no
            // transcript entry supports it.
            systems.Add(Obj(
                Field("name", Str("셀제어")),
                Field("role", Str("controller")),
                Field("st", Str("assumed")),
                Field("rule", Str("R-CTRL-DEFAULT"))));
            // Up to 100 ignored notes continue the transcript numbering after the stations; with
            // three stations, the first note becomes T4.
            foreach (Tuple<string, string> note in ListModule.Truncate(100, ignoredNotes))
            {
                transcript.Add(Obj(
                    Field("id", Str("T" + Inv(transcriptIndex))),
                    Field("src", Str("S1")),
                    Field("role", Str("note")),
                    Field("text", Str(note.Item1))));
                transcriptIndex = transcriptIndex + 1;
            }

            // Source kind is photo only for the exact string photo, and drawing for anything else.
            // timeBasis is PRINTED whenever any chart row was parsed, even if no row matched a
            // station. The ignored list takes only the first 50 notes, unlike the 100 in the
            // transcript.
            JsonObject intake = Obj(
                Field("schema", Str("melronor-intake/1")),
                Field("sources", Arr(
                    Obj(
                        Field("id", Str("S1")),
                        Field("kind", Str(string.Equals(sourceKind, "photo") ? "photo" : "drawing")),
                        Field("title", Str(projectName)),
                        Field("timeBasis", Str(chartTimings.IsEmpty ? "NONE" : "PRINTED"))))),
                Field("transcript", transcript),
                Field("systems", systems),
                Field("assumptions", Arr(
                    Obj(
                        Field("of", Str("셀제어.공정")),
                        Field("rule", Str("R-TIME-DEFAULT")),
                        Field("why", Str("Synthesized deterministic milestone timing and safety door guard."))))),
                Field("unknowns", jArr(FSharpList<JsonNode>.Empty)),
                Field("ignored", jArr(ListModule.MapIndexed<Tuple<string, string>, JsonNode>(new IgnoredNoteJsonMapper(stations), ListModule.Truncate(50, ignoredNotes)))));

            FSharpList<JsonNode> stationNodes = ListModule.Map<ResolvedStation, JsonNode>(StationJsonMapper.Instance, stations);
            // The station array is built from the final timed stations, so it matches the DS2
            // systems and the scene instances one for one.
            return new Tuple<string, JsonObject, JsonObject, JsonArray>(ds2Text, binding, intake, jArr(stationNodes));
        }
    }
}
