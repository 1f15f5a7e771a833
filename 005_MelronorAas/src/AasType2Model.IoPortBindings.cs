/*
 * Builds and rewrites AAS element trees for logical I/O port bindings and sequence-model
 * references. hasExplicitTwinBinding reads optional twin JSON and reports whether it holds any
 * binding content. rewriteElementSubmodelRef walks an element tree and retargets submodel
 * references from one id to another, passing key lists through SubmodelKeyRewriter.
 * buildIoPortBindingsSml turns binding entries into one submodel list through
 * IoBindingElementMapper, while IsExcludedWork and AddWorkCoordIfAbsent filter works and gather
 * the first coordinate seen for each key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasType2Model
{
    /// <summary>
    /// Returns true for a non-empty JSON array, or for an object with a non-empty array under any
    /// of the five listed names, or with a non-blank assetTypeId. For example, {"bindings":[]}
    /// gives false unless assetTypeId is set.
    /// </summary>
    internal static bool hasExplicitTwinBinding(FSharpOption<string> twinJsonOpt) {
        // An F# None option arrives as null in .NET, so this check covers an absent value.
        if (twinJsonOpt == null) return false;
        var s = twinJsonOpt.Value;
        if (string.IsNullOrWhiteSpace(s)) return false;
        try {
            var parsed = JsonNode.Parse(s);
            if (parsed is JsonArray arr) return arr.Count > 0;
            if (parsed is JsonObject obj) {
                if (HasNonEmptyArray(obj, "bindings")) return true;
                if (HasNonEmptyArray(obj, "instances")) return true;
                if (HasNonEmptyArray(obj, "joints")) return true;
                if (HasNonEmptyArray(obj, "motionBindings")) return true;
                if (HasNonEmptyArray(obj, "portFrames")) return true;
                return HasNonBlankStringValue(obj, "assetTypeId");
            }
            return false;
        } catch { return false; }
    }

    /// <summary>
    /// For example, ("Wait", 500) gives "Wait 500ms", while a duration of zero or less gives just
    /// "Wait".
    /// </summary>
    internal static string formatPolicy(string name, int durMs) => durMs > 0 ? $"{name} {durMs}ms" : name;
    /// <summary>
    /// Only the Normal case with no duration counts as the default, so any set duration, even zero,
    /// makes the policy non-default.
    /// </summary>
    internal static bool isDefaultActionPolicy(ActionPolicy ap) => ap is ActionPolicy.ActionNormal n && n.durationMsOpt == null;
    internal static bool isDefaultSensingPolicy(SensingPolicy sp) => sp is SensingPolicy.SensingNormal n && n.durationMsOpt == null;

    /// <summary>
    /// The idShort gets the "Ref" scope, and the semantic id is a fixed prefix followed by
    /// conceptKey. The referred semantic id is left null.
    /// </summary>
    internal static AasElementNode makeModelRefWithConcept(
        string conceptKey, string idShort, FSharpOption<string> displayOpt,
        FSharpList<Tuple<string,string>> keys)
        => AasElementNode.NewAasRefFull(
             makeScopedIdShort("Ref", idShort), displayOpt,
             FSharpOption<string>.Some("https://vallezo.com/smt/SequenceControlData/1/0/" + conceptKey),
             "ModelReference", null, keys);

    internal static FSharpList<Tuple<string, string>> MapSubmodelKeys(string oldSmId, string newSmId, FSharpList<Tuple<string, string>> ks)
        => ListModule.Map<Tuple<string, string>, Tuple<string, string>>(new SubmodelKeyRewriter(oldSmId, newSmId), ks);

    internal static AasElementNode rewriteElementSubmodelRef(string oldSmId, string newSmId, AasElementNode el) {
        // Blank or equal ids return the same element instance, so no tree is rebuilt when there is
        // nothing to retarget.
        if (string.IsNullOrWhiteSpace(oldSmId) || string.IsNullOrWhiteSpace(newSmId) ||
            string.Equals(oldSmId, newSmId))
            return el;
        switch (el) {
            // Plain refs change only when the type is exactly "Submodel" and the target equals
            // oldSmId, using ordinal, case-sensitive comparison.
            case AasElementNode.AasRef r: {
                if (string.Equals(r._refType, "Submodel") && string.Equals(r._targetId, oldSmId))
                    return AasElementNode.NewAasRef(r._idShort, r._displayLabel, r._refType, newSmId);
                return el;
            }
            // Full refs and relationships are always rebuilt, and every key list goes through the
            // key rewriter.
            case AasElementNode.AasRefFull r: {
                return AasElementNode.NewAasRefFull(r._idShort, r._displayLabel, r._semanticIdOpt,
                    r._refType, r._referredSemanticIdOpt, MapSubmodelKeys(oldSmId, newSmId, r._keys));
            }
            case AasElementNode.AasRel r: {
                return AasElementNode.NewAasRel(r._idShort, r._displayLabel, r._semanticIdOpt,
                    MapSubmodelKeys(oldSmId, newSmId, r._firstKeys), MapSubmodelKeys(oldSmId, newSmId, r._secondKeys));
            }
            // Collections and lists recurse into each child, so a reference nested at any depth is
            // rewritten.
            case AasElementNode.AasSmc r: {
                return AasElementNode.NewAasSmc(r._idShort, r._displayLabel,
                    ListModule.Map(FuncConvert.FromFunc<AasElementNode, AasElementNode>(c => rewriteElementSubmodelRef(oldSmId, newSmId, c)), r._children));
            }
            case AasElementNode.AasSmcQual r: {
                return AasElementNode.NewAasSmcQual(r._idShort, r._displayLabel, r._qualifiers,
                    ListModule.Map(FuncConvert.FromFunc<AasElementNode, AasElementNode>(c => rewriteElementSubmodelRef(oldSmId, newSmId, c)), r._children));
            }
            case AasElementNode.AasSml r: {
                return AasElementNode.NewAasSml(r._idShort, r._displayLabel, r._semanticIdOpt,
                    r._qualifiers, r._orderRelevant, r._semanticIdListElementOpt,
                    r._typeValueListElement, r._valueTypeListElementOpt,
                    ListModule.Map(FuncConvert.FromFunc<AasElementNode, AasElementNode>(c => rewriteElementSubmodelRef(oldSmId, newSmId, c)), r._children));
            }
            // Any other element kind holds no reference, so it is returned unchanged.
            default: return el;
        }
    }

    /// <summary>
    /// Each entry becomes one element. The mapper gets the target sequence submodel id and the
    /// coordinate map keyed by reference.
    /// </summary>
    internal static AasElementNode buildIoPortBindingsSml(
        string targetSeqSmId,
        FSharpMap<string, Tuple<int, int, bool>> workCoordsByRef,
        FSharpList<IoBindingEntry> bindings)
        => SubmodelList("IoPortBindings", "IoPortBinding", "IoPortBindings", FSharpOption<string>.Some("Logical I/O Port Bindings"),
               ListModule.Map<IoBindingEntry, AasElementNode>(new IoBindingElementMapper(targetSeqSmId, workCoordsByRef), bindings));

    /// <summary>
    /// A work is excluded when its Uid is a system-direct work, or its flow name is null or empty,
    /// or it sits in a "root" flow that was not declared. For example, a FlowName of "root" with no
    /// "root" in the declared set gives true.
    /// </summary>
    internal static bool IsExcludedWork(FSharpSet<string> declaredFlowNameSet, FSharpSet<string> sysDirectWorkUids, IrWork w) {
        if (!sysDirectWorkUids.IsEmpty && SetModule.Contains(w.Uid, sysDirectWorkUids))
            return true;
        if (string.IsNullOrEmpty(w.FlowName))
            return true;
        if (string.Equals(w.FlowName, "root", StringComparison.Ordinal) &&
            !SetModule.Contains("root", declaredFlowNameSet))
            return true;
        return false;
    }

    internal static void AddWorkCoordIfAbsent(Dictionary<string, Tuple<int, int, bool>> workCoordAcc, string k, Tuple<int, int, bool> coord) {
        // Blank keys are skipped. The first coordinate stored for a key wins, and later duplicates
        // are ignored.
        if (string.IsNullOrWhiteSpace(k) || workCoordAcc.ContainsKey(k))
            return;
        workCoordAcc[k] = coord;
    }
}
