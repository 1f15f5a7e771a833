/*
 * Builds motion-binding collections that tie a joint to a motion source, either from a JSON
 * binding object (MotionBindingFactory) or from an IR work (WorkBindingFactory). Both pick a
 * custom joint spec, resolve a source reference and the active and hold values, and call
 * BuildMotionSourceNodes for the path, value and duration children. They then assemble a
 * "MotionBinding" collection whose id comes from claimMotionId. MotionBindingFactory also writes
 * to a caller-owned set of claimed joint indices, so the result of one call can change which spec
 * a later call picks. JointNodeFilter chooses which JSON nodes are treated as binding objects, and
 * the small wrapper classes forward curried format functions so that two arguments can be applied
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Ir;
using Operators = Microsoft.FSharp.Core.Operators;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// Forwards an int-to-string function unchanged. StringToIntFuncWrapper wraps each
        /// partially applied "Motion_%s_%d" formatter in one of these.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringWrapper : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal IntToStringWrapper(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Adapts the curried "Motion_%s_%d" formatter so that InvokeFast can apply the string and
        /// the int together. Each string argument yields a fresh IntToStringWrapper around the
        /// partial result.
        /// </summary>
        [Serializable]
        internal sealed class StringToIntFuncWrapper : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            [DebuggerNonUserCode]
            internal StringToIntFuncWrapper(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> partial = Inner.Invoke(arg10);
                return new AasType2Model.IntToStringWrapper(partial);
            }
        }

        /// <summary>
        /// Two-argument function mapping a binding index and a JSON binding object to a
        /// MotionBinding node. Every field is captured context set once by the constructor;
        /// claimedCustomJointIndices is the only one that Invoke changes.
        /// </summary>
        [Serializable]
        internal sealed class MotionBindingFactory : OptimizedClosures.FSharpFunc<int, JsonObject, AasElementNode>
        {
            public FSharpMap<string, AasType2Model.SystemSeqRefIndex> refIndexBySysName;

            public string ownerArtifactsSmId;

            public int instIdx;

            public FSharpList<IrWork> works;

            /// <summary>
            /// Spec tuple fields read here: Item1 is the joint index, Item4 the scoped joint id,
            /// Item5 the target value, Item6 the active target value and Item7 the safe hold value.
            /// </summary>
            public FSharpList<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> customJointSpecs;

            public FSharpList<AasElementNode> jointNodes;

            public FSharpMap<string, int> jointIdxByIdShort;

            public FSharpOption<AasType2Model.SystemSeqRefIndex> hostIdxOpt;

            public FSharpFunc<string, string> claimMotionId;

            /// <summary>
            /// Owned by the caller and shared across calls: each matched spec adds its joint index
            /// here, and the unclaimed-ref lookup reads it, so the order in which bindings are
            /// built affects spec choice.
            /// </summary>
            public HashSet<int> claimedCustomJointIndices;

            [DebuggerNonUserCode]
            internal MotionBindingFactory(FSharpMap<string, AasType2Model.SystemSeqRefIndex> refIndexBySysName, string ownerArtifactsSmId, int instIdx, FSharpList<IrWork> works, FSharpList<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> customJointSpecs, FSharpList<AasElementNode> jointNodes, FSharpMap<string, int> jointIdxByIdShort, FSharpOption<AasType2Model.SystemSeqRefIndex> hostIdxOpt, FSharpFunc<string, string> claimMotionId, HashSet<int> claimedCustomJointIndices)
            {
                this.refIndexBySysName = refIndexBySysName;
                this.ownerArtifactsSmId = ownerArtifactsSmId;
                this.instIdx = instIdx;
                this.works = works;
                this.customJointSpecs = customJointSpecs;
                this.jointNodes = jointNodes;
                this.jointIdxByIdShort = jointIdxByIdShort;
                this.hostIdxOpt = hostIdxOpt;
                this.claimMotionId = claimMotionId;
                this.claimedCustomJointIndices = claimedCustomJointIndices;
            }

            /// <summary>
            /// Chooses a spec, derives the joint id and values with JSON overrides, resolves the
            /// source from the work at the same index, then builds the children in a fixed order
            /// and wraps them in a collection.
            /// </summary>
            public override AasElementNode Invoke(int idx, JsonObject bo)
            {
                ListCollector<AasElementNode> children = default(ListCollector<AasElementNode>);
                // Any of four key spellings can name the target joint. If none is present, the
                // option is null and the spec is chosen by position instead.
                FSharpOption<string> targetJointOpt = AasType2Model.tryGetStrCi(bo, FSharpList<string>.Cons("targetJoint", FSharpList<string>.Cons("jointId", FSharpList<string>.Cons("joint", FSharpList<string>.Cons("jointName", FSharpList<string>.Empty)))));
                FSharpOption<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> matchedSpec;
                FSharpOption<string> targetJointValue;
                string targetJointName;
                string scopedId;
                FSharpOption<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> spec;
                FSharpOption<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> byClaimedId;
                FSharpOption<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> byName;
                FSharpOption<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> byUnclaimedRef;
                if (targetJointOpt != null)
                {
                    targetJointValue = targetJointOpt;
                    targetJointName = targetJointValue.Value;
                    string normalizedId;
                    // Adds the "Joint_" prefix unless it is already there in any case. For
                    // example, "Elbow" becomes makeScopedIdShort("Joint", "Joint_Elbow"), while
                    // "joint_3" is passed as is.
                    if (targetJointName.StartsWith("Joint_", StringComparison.OrdinalIgnoreCase))
                    {
                        normalizedId = AasType2Model.makeScopedIdShort("Joint", targetJointName);
                    }
                    else
                    {
                        normalizedId = AasType2Model.makeScopedIdShort("Joint", "Joint_" + targetJointName);
                    }
                    scopedId = normalizedId;
                    // The lookup chain tries by name, then by claimed id, then by unclaimed
                    // reference, then by any reference. Each step runs only when the previous one
                    // returned None, and the first hit wins.
                    byName = ListModule.TryFind<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>>(new AasType2Model.MatchesJointName(targetJointName), customJointSpecs);
                    FSharpOption<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> nameOrClaimed;
                    if (byName == null)
                    {
                        nameOrClaimed = ListModule.TryFind<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>>(new AasType2Model.MatchesClaimedJointId(targetJointName), customJointSpecs);
                    }
                    else
                    {
                        nameOrClaimed = byName;
                    }
                    byClaimedId = nameOrClaimed;
                    FSharpOption<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> withUnclaimed;
                    if (byClaimedId == null)
                    {
                        // This step receives the claimed-index set and the scoped id; the final
                        // step gets only the name and the scoped id.
                        withUnclaimed = ListModule.TryFind<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>>(new AasType2Model.MatchesUnclaimedJointRef(claimedCustomJointIndices, targetJointName, scopedId), customJointSpecs);
                    }
                    else
                    {
                        withUnclaimed = byClaimedId;
                    }
                    byUnclaimedRef = withUnclaimed;
                    if (byUnclaimedRef == null)
                    {
                        spec = ListModule.TryFind<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>>(new AasType2Model.MatchesJointRef(targetJointName, scopedId), customJointSpecs);
                    }
                    else
                    {
                        spec = byUnclaimedRef;
                    }
                }
                else
                {
                    // With no target joint, the spec is taken by position. For 3 specs, idx 4
                    // selects item 1. Math.Max keeps an empty list from dividing by zero: idx % 1
                    // is 0, TryItem on the empty list gives None, and the no-spec branch runs.
                    spec = ListModule.TryItem<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>>(idx % Math.Max(1, customJointSpecs.Length), customJointSpecs);
                }
                matchedSpec = spec;
                // Cleared here because both branches below reassign it to the scoped joint id that
                // goes to BuildMotionSourceNodes.
                targetJointName = null;
                FSharpOption<int> jointIdxOpt;
                double targetValue;
                double specTargetValue;
                double activeTargetValue;
                int jointIdx;
                double safeHoldValue;
                bool added;
                if (matchedSpec != null)
                {
                    scopedId = matchedSpec.Value.Item4;
                    activeTargetValue = matchedSpec.Value.Item6;
                    specTargetValue = matchedSpec.Value.Item5;
                    jointIdx = matchedSpec.Value.Item1;
                    safeHoldValue = matchedSpec.Value.Item7;
                    // The index is claimed even when the spec came from a lookup step that ignores
                    // claims. HashSet.Add returns false for a duplicate, and that result is not
                    // read.
                    added = claimedCustomJointIndices.Add(jointIdx);
                    jointIdxOpt = FSharpOption<int>.Some(jointIdx);
                    targetJointName = scopedId;
                    targetValue = specTargetValue;
                }
                else
                {
                    // No spec matched: the joint id is the JSON target text if there was one,
                    // otherwise "Joint_" plus idx+1 (idx 0 gives "Joint_1"). No joint index is
                    // passed on, and the defaults are target 0, active 100 and hold 0.
                    scopedId = Operators.DefaultArg<string>(targetJointOpt, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Joint_%d")).Invoke(idx + 1));
                    string defaultScopedId;
                    // Same prefix normalisation as above; the generated "Joint_%d" id already
                    // carries the prefix.
                    if (scopedId.StartsWith("Joint_", StringComparison.OrdinalIgnoreCase))
                    {
                        defaultScopedId = AasType2Model.makeScopedIdShort("Joint", scopedId);
                    }
                    else
                    {
                        defaultScopedId = AasType2Model.makeScopedIdShort("Joint", "Joint_" + scopedId);
                    }
                    string fallbackJointId = defaultScopedId;
                    jointIdxOpt = null;
                    targetJointName = fallbackJointId;
                    targetValue = 0.0;
                    activeTargetValue = 100.0;
                    safeHoldValue = 0.0;
                }
                // The work is chosen by the same index modulo the work count. An empty list gives
                // None, and the source falls back to "MainFlow.Step" plus idx+1.
                FSharpOption<IrWork> workAtIdx = ListModule.TryItem<IrWork>(idx % Math.Max(1, works.Length), works);
                FSharpOption<IrWork> workOpt;
                IrWork work;
                FSharpFunc<string, FSharpFunc<string, string>> flowFormat;
                string fallbackSourceRef;
                if (workAtIdx != null)
                {
                    workOpt = workAtIdx;
                    work = workOpt.Value;
                    // The flow name qualifies the source unless it is blank or exactly "root"
                    // (ordinal, case-sensitive). FlowName "Press" with SourceName "Clamp" gives
                    // "Press.Clamp".
                    if (!string.IsNullOrWhiteSpace(work.FlowName) && !string.Equals(work.FlowName, "root"))
                    {
                        flowFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
                        fallbackSourceRef = FSharpFunc<string, string>.InvokeFast<string>(new AasType2Model.StringToStringCurriedForwarder(flowFormat), work.FlowName, work.SourceName);
                    }
                    else
                    {
                        fallbackSourceRef = work.SourceName;
                    }
                }
                else
                {
                    fallbackSourceRef = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("MainFlow.Step%d")).Invoke(idx + 1);
                }
                // An explicit source key in the JSON overrides the work-derived reference. Whether
                // it is present also decides below whether the work is passed on.
                FSharpOption<string> sourceRefOpt = AasType2Model.tryGetStrCi(bo, FSharpList<string>.Cons("sourceRef", FSharpList<string>.Cons("motionSource", FSharpList<string>.Cons("work", FSharpList<string>.Cons("source", FSharpList<string>.Cons("variable", FSharpList<string>.Empty))))));
                string sourceRef;
                if (sourceRefOpt == null)
                {
                    sourceRef = fallbackSourceRef;
                }
                else
                {
                    sourceRef = sourceRefOpt.Value;
                }
                string sourceKind;
                // Source kind falls back to "Work" when neither key is present.
                FSharpOption<string> stringOpt = AasType2Model.tryGetStrCi(bo, FSharpList<string>.Cons("sourceKind", FSharpList<string>.Cons("kind", FSharpList<string>.Empty)));
                if (stringOpt == null)
                {
                    sourceKind = "Work";
                }
                else
                {
                    sourceKind = stringOpt.Value;
                }
                // Binding mode falls back to "WorkPhaseLerp", the same mode WorkBindingFactory
                // always writes.
                stringOpt = AasType2Model.tryGetStrCi(bo, FSharpList<string>.Cons("bindingMode", FSharpList<string>.Cons("mode", FSharpList<string>.Empty)));
                string bindingMode;
                if (stringOpt == null)
                {
                    bindingMode = "WorkPhaseLerp";
                }
                else
                {
                    bindingMode = stringOpt.Value;
                }
                // The active value comes from JSON if present; otherwise it is whichever of the
                // spec's active and target values has the larger magnitude, with ties going to
                // active. For example, active 45 and target -90 gives -90; with no spec, 100
                // versus 0 gives 100.
                FSharpOption<double> numberOpt = AasType2Model.tryGetFloatCi(bo, FSharpList<string>.Cons("activeTargetValue", FSharpList<string>.Cons("targetValue", FSharpList<string>.Cons("onValue", FSharpList<string>.Empty))));
                double defaultActiveValue;
                if (Math.Abs(activeTargetValue) >= Math.Abs(targetValue))
                {
                    defaultActiveValue = activeTargetValue;
                }
                else
                {
                    defaultActiveValue = targetValue;
                }
                // targetValue now holds the resolved default and is only used as the fallback for
                // the JSON active value.
                targetValue = defaultActiveValue;
                double activeValue;
                if (numberOpt == null)
                {
                    activeValue = targetValue;
                }
                else
                {
                    activeValue = numberOpt.Value;
                }
                activeTargetValue = activeValue;
                // The hold value comes from JSON if present, otherwise from spec Item7, or 0 when
                // no spec matched.
                numberOpt = AasType2Model.tryGetFloatCi(bo, FSharpList<string>.Cons("safeHoldValue", FSharpList<string>.Cons("holdValue", FSharpList<string>.Cons("offValue", FSharpList<string>.Empty))));
                double restoreValue = safeHoldValue;
                double holdValue;
                if (numberOpt == null)
                {
                    holdValue = restoreValue;
                }
                else
                {
                    holdValue = numberOpt.Value;
                }
                safeHoldValue = holdValue;
                stringOpt = AasType2Model.tryGetStrCi(bo, FSharpList<string>.Cons("durationSource", FSharpList<string>.Cons("durationMode", FSharpList<string>.Empty)));
                string durationSource;
                if (stringOpt == null)
                {
                    durationSource = "Duration";
                }
                else
                {
                    durationSource = stringOpt.Value;
                }
                string durationLabel;
                // "WorkPeriodMs" and "DurationMs" collapse to the "Duration" label in any case.
                // Any other string passes through unchanged, and a missing key gives "Duration".
                if (durationSource.Equals("WorkPeriodMs", StringComparison.OrdinalIgnoreCase) || durationSource.Equals("DurationMs", StringComparison.OrdinalIgnoreCase))
                {
                    durationLabel = "Duration";
                }
                else
                {
                    durationLabel = durationSource;
                }
                stringOpt = AasType2Model.tryGetStrCi(bo, FSharpList<string>.Cons("interpolation", FSharpList<string>.Empty));
                string interpolation;
                if (stringOpt == null)
                {
                    // Interpolation falls back to "SmoothStep" when the key is absent.
                    interpolation = "SmoothStep";
                }
                else
                {
                    interpolation = stringOpt.Value;
                }
                // The work object is passed on only when the source reference was derived from it.
                // An explicit sourceRef in the JSON leaves BuildMotionSourceNodes without a work, even though
                // workAtIdx exists.
                FSharpOption<IrWork> boundWork;
                if (sourceRefOpt == null)
                {
                    boundWork = workAtIdx;
                }
                else
                {
                    boundWork = null;
                }
                workOpt = boundWork;
                // Returns the optional path node, the optional value node and the duration node.
                // It receives the resolved joint id, and a joint index only when a spec matched.
                Tuple<FSharpOption<AasElementNode>, FSharpOption<AasElementNode>, AasElementNode> nodes = AasType2Model.BuildMotionSourceNodes(refIndexBySysName, ownerArtifactsSmId, instIdx, jointNodes, jointIdxByIdShort, hostIdxOpt, workOpt, jointIdxOpt, sourceKind, sourceRef, targetJointName, durationLabel);
                FSharpOption<AasElementNode> valueToNode = nodes.Item2;
                FSharpOption<AasElementNode> pathNode = nodes.Item1;
                AasElementNode durationNode = nodes.Item3;
                FSharpFunc<string, FSharpFunc<int, string>> motionFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("Motion_%s_%d"));
                // The candidate id is "Motion_" plus the source with dots replaced by underscores,
                // plus idx+1. For example, "Press.Clamp" at idx 2 gives "Motion_Press_Clamp_3".
                // The string claimMotionId returns is the one used.
                string semanticId = claimMotionId.Invoke(FSharpFunc<string, int>.InvokeFast<string>(new AasType2Model.StringToIntFuncWrapper(motionFormat), sourceRef.Replace(".", "_"), idx + 1));
                // The semantic reference keeps the raw source reference, dots included.
                FSharpOption<string> semanticRef = FSharpOption<string>.Some(sourceRef);
                // The order of the children is fixed as mode, optional path, optional value,
                // active, hold, duration, interpolation. Path and value are present only when BuildMotionSourceNodes
                // produced them.
                children.Add(AasType2Model.propStr("BindingMode", null, bindingMode));
                if (pathNode != null)
                {
                    AasElementNode path = pathNode.Value;
                    children.Add(path);
                }
                if (valueToNode != null)
                {
                    AasElementNode valueTo = valueToNode.Value;
                    children.Add(valueTo);
                }
                children.Add(AasType2Model.propDouble("ActiveTargetValue", null, activeValue));
                children.Add(AasType2Model.propDouble("SafeHoldValue", null, safeHoldValue));
                children.Add(durationNode);
                children.Add(AasType2Model.propStr("Interpolation", null, interpolation));
                FSharpList<AasElementNode> source = children.Close();
                // Close yields the children in the order they were added. ensureUniqueSiblings
                // runs on them before they are wrapped in a collection scoped under
                // "MotionBinding".
                return AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("MotionBinding", semanticId), semanticRef, AasType2Model.ensureUniqueSiblings(source));
            }
        }

        /// <summary>
        /// Chooser over JSON nodes: values that are not objects are dropped. Objects are kept
        /// unless they carry nodeName or gltfNode without any source or binding key. For example,
        /// {"nodeName":"Arm"} is dropped, while {"nodeName":"Arm","sourceRef":"X"} and
        /// {"targetJoint":"J1"} are kept.
        /// </summary>
        [Serializable]
        internal sealed class JointNodeFilter : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            /// <summary>
            /// One shared instance; the filter holds no state.
            /// </summary>
            internal static readonly AasType2Model.JointNodeFilter Instance = new AasType2Model.JointNodeFilter();

            [DebuggerNonUserCode]
            internal JointNodeFilter() { }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                JsonObject candidate = n as JsonObject;
                bool keep;
                if (candidate != null)
                {
                    JsonObject value = candidate;
                    // Besides the source keys read by MotionBindingFactory, "bindingMode" alone
                    // also marks an object as a binding.
                    bool hasSource = AasType2Model.tryGetStrCi(value, FSharpList<string>.Cons("sourceRef", FSharpList<string>.Cons("motionSource", FSharpList<string>.Cons("work", FSharpList<string>.Cons("source", FSharpList<string>.Cons("variable", FSharpList<string>.Cons("bindingMode", FSharpList<string>.Empty))))))) != null;
                    bool hasNodeName;
                    // These two keys are checked with ContainsKey directly, not through
                    // tryGetStrCi as the source keys are.
                    if (value.ContainsKey("nodeName"))
                    {
                        hasNodeName = true;
                    }
                    else
                    {
                        hasNodeName = value.ContainsKey("gltfNode");
                    }
                    // Objects without a node name are always kept; objects with one need a source
                    // key.
                    keep = ((!hasNodeName) || hasSource);
                    if (keep)
                    {
                        return FSharpOption<JsonObject>.Some(value);
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Forwards a string-to-string function unchanged; StringToStringCurriedWrapper returns one
        /// per first argument.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringThunk : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringToStringThunk(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Lets WorkBindingFactory apply the curried "%s.%s" formatter to the flow name and the
        /// source name in one InvokeFast call.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringCurriedWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringToStringCurriedWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = Inner.Invoke(arg10);
                return new AasType2Model.StringToStringThunk(partial);
            }
        }

        /// <summary>
        /// Builds a MotionBinding from an IR work instead of JSON. It uses fixed mode,
        /// interpolation, source kind and duration label, and it neither reads nor writes the
        /// claimed-index set.
        /// </summary>
        [Serializable]
        internal sealed class WorkBindingFactory : OptimizedClosures.FSharpFunc<int, IrWork, AasElementNode>
        {
            public FSharpMap<string, AasType2Model.SystemSeqRefIndex> refIndexBySysName;

            public string ownerArtifactsSmId;

            public int instIdx;

            public FSharpList<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> customJointSpecs;

            public FSharpList<AasElementNode> jointNodes;

            public FSharpMap<string, int> jointIdxByIdShort;

            public FSharpOption<AasType2Model.SystemSeqRefIndex> hostIdxOpt;

            public FSharpFunc<string, string> claimMotionId;

            [DebuggerNonUserCode]
            internal WorkBindingFactory(FSharpMap<string, AasType2Model.SystemSeqRefIndex> refIndexBySysName, string ownerArtifactsSmId, int instIdx, FSharpList<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> customJointSpecs, FSharpList<AasElementNode> jointNodes, FSharpMap<string, int> jointIdxByIdShort, FSharpOption<AasType2Model.SystemSeqRefIndex> hostIdxOpt, FSharpFunc<string, string> claimMotionId)
            {
                this.refIndexBySysName = refIndexBySysName;
                this.ownerArtifactsSmId = ownerArtifactsSmId;
                this.instIdx = instIdx;
                this.customJointSpecs = customJointSpecs;
                this.jointNodes = jointNodes;
                this.jointIdxByIdShort = jointIdxByIdShort;
                this.hostIdxOpt = hostIdxOpt;
                this.claimMotionId = claimMotionId;
            }

            public override AasElementNode Invoke(int idx, IrWork w)
            {
                // The spec is chosen by index modulo count, with no guard: customJointSpecs must
                // be non-empty, or the modulo throws DivideByZeroException. With 3 specs, idx 5
                // selects spec 2.
                Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>> spec = customJointSpecs[idx % customJointSpecs.Length];
                string jointId = spec.Item4;
                double position = spec.Item5;
                double activeTargetValue = spec.Item6;
                int jointIdx = spec.Item1;
                double safeHoldValue = spec.Item7;
                // The candidate id is "Motion_" plus the bare source name, with no flow prefix or
                // index, unlike the JSON path.
                string semanticId = claimMotionId.Invoke("Motion_" + w.SourceName);
                string sourceRef;
                FSharpFunc<string, FSharpFunc<string, string>> flowFormat;
                string fallbackSourceRef;
                // Same qualification rule as in MotionBindingFactory: blank or exactly "root"
                // flows leave the source name alone.
                if (!string.IsNullOrWhiteSpace(w.FlowName) && !string.Equals(w.FlowName, "root"))
                {
                    flowFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
                    fallbackSourceRef = FSharpFunc<string, string>.InvokeFast<string>(new AasType2Model.StringToStringCurriedWrapper(flowFormat), w.FlowName, w.SourceName);
                }
                else
                {
                    fallbackSourceRef = w.SourceName;
                }
                sourceRef = fallbackSourceRef;
                double activeValue;
                // Takes the larger magnitude of spec Item6 and Item5, with ties going to Item6.
                // There is no JSON override here.
                if (Math.Abs(activeTargetValue) >= Math.Abs(position))
                {
                    activeValue = activeTargetValue;
                }
                else
                {
                    activeValue = position;
                }
                double resolvedActiveValue = activeValue;
                // Always passes the work and the spec's joint index, with kind "Work" and the
                // "Duration" label.
                Tuple<FSharpOption<AasElementNode>, FSharpOption<AasElementNode>, AasElementNode> nodes = AasType2Model.BuildMotionSourceNodes(refIndexBySysName, ownerArtifactsSmId, instIdx, jointNodes, jointIdxByIdShort, hostIdxOpt, FSharpOption<IrWork>.Some(w), FSharpOption<int>.Some(jointIdx), "Work", sourceRef, jointId, "Duration");
                FSharpOption<AasElementNode> valueToNode = nodes.Item2;
                FSharpOption<AasElementNode> pathNode = nodes.Item1;
                AasElementNode durationNode = nodes.Item3;
                FSharpOption<string> semanticRef = FSharpOption<string>.Some(sourceRef);
                ListCollector<AasElementNode> children = default(ListCollector<AasElementNode>);
                // Children follow the same order as in MotionBindingFactory, with constant mode
                // and interpolation strings.
                children.Add(AasType2Model.propStr("BindingMode", null, "WorkPhaseLerp"));
                if (pathNode != null)
                {
                    AasElementNode path = pathNode.Value;
                    children.Add(path);
                }
                if (valueToNode != null)
                {
                    AasElementNode valueTo = valueToNode.Value;
                    children.Add(valueTo);
                }
                children.Add(AasType2Model.propDouble("ActiveTargetValue", null, resolvedActiveValue));
                children.Add(AasType2Model.propDouble("SafeHoldValue", null, safeHoldValue));
                children.Add(durationNode);
                children.Add(AasType2Model.propStr("Interpolation", null, "SmoothStep"));
                FSharpList<AasElementNode> source = children.Close();
                return AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("MotionBinding", semanticId), semanticRef, AasType2Model.ensureUniqueSiblings(source));
            }
        }

        /// <summary>
        /// Forwards a string-to-string function unchanged; StringToStringCurriedForwarder returns
        /// one per first argument.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringForwarder : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringToStringForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Lets MotionBindingFactory apply the curried "%s.%s" formatter to the flow name and the
        /// source name of the indexed work in one InvokeFast call.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringCurriedForwarder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringToStringCurriedForwarder(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = Inner.Invoke(arg10);
                return new AasType2Model.StringToStringForwarder(partial);
            }
        }
    }
}
