/*
 * Holds small function objects for AasType2Model, each an F# function value whose captured inputs
 * sit in public fields set by its constructor and whose work happens in Invoke. There are curried
 * forwarders over int and string functions, and filters over shell/submodel tuples that drop the
 * entry whose system name equals a given primary name. There are predicates over JSON qualifier
 * fields, and pickers that pull named property values out of element nodes. A marker rewrites
 * runtime properties with snapshot values. An option result of null means None. Only
 * HotValueMarker keeps state beyond its constructor arguments: ref cells it shares with whoever
 * built it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Runtime;

namespace Melronor.Aas {
public static partial class AasType2Model {
  internal sealed partial class BoundIntStringFunc
    : FSharpFunc<int, FSharpFunc<string, string>> {
    /// <summary>
    /// Applies the stored curried function to the int, then wraps the partial result so the string
    /// stage is also reached through a wrapper object.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(int arg20) {
      var a = InnerFunc.Invoke(arg20);
      return new CurriedStringWrapper(a);
    }
  }
  /// <summary>
  /// Two-stage int, int, string curry: each Invoke feeds one argument to InnerFunc and hands back
  /// the next wrapper, so the inner function runs only as each argument arrives.
  /// </summary>
  [Serializable]
  internal sealed class BoundIntIntStringFunc
    : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> {
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunc;
    [DebuggerNonUserCode]
    internal BoundIntIntStringFunc(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    /// <summary>
    /// The first int goes to InnerFunc now; the remaining int and string are left to
    /// BoundIntStringFunc.
    /// </summary>
    public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg10) {
      var a = InnerFunc.Invoke(arg10);
      return new BoundIntStringFunc(a);
    }
  }
  /// <summary>
  /// Last stage of the IntIntStringCurryForwarder chain; it passes the string straight through and
  /// returns whatever InnerFunc returns.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncWrapper7 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    [DebuggerNonUserCode]
    internal StringFuncWrapper7(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string arg30) {
      return InnerFunc.Invoke(arg30);
    }
  }
  /// <summary>
  /// Middle stage: applies the captured function to the int and wraps the result in
  /// StringFuncWrapper7.
  /// </summary>
  [Serializable]
  internal sealed class IntStringCurryForwarder
    : FSharpFunc<int, FSharpFunc<string, string>> {
    public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;
    [DebuggerNonUserCode]
    internal IntStringCurryForwarder(FSharpFunc<int, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(int arg20) {
      var a = InnerFunc.Invoke(arg20);
      return new StringFuncWrapper7(a);
    }
  }
  /// <summary>
  /// Entry of a second int, int, string forwarding chain, built the same way as
  /// BoundIntIntStringFunc but ending in IntStringCurryForwarder and StringFuncWrapper7.
  /// </summary>
  [Serializable]
  internal sealed class IntIntStringCurryForwarder
    : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> {
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunc;
    [DebuggerNonUserCode]
    internal IntIntStringCurryForwarder(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg10) {
      var a = InnerFunc.Invoke(arg10);
      return new IntStringCurryForwarder(a);
    }
  }
  /// <summary>
  /// Keeps the shell document (Item1) of any tuple whose Item2 differs from primarySysName; the
  /// matching tuple yields None.
  /// </summary>
  [Serializable]
  internal sealed class ShellDocExcludingSystemFilter
    : FSharpFunc<
      Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>,
      FSharpOption<AasShellDoc>
     > {
    public string primarySysName;
    [DebuggerNonUserCode]
    internal ShellDocExcludingSystemFilter(string primarySysName) {
      this.primarySysName = primarySysName;
    }
    public override FSharpOption<AasShellDoc> Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg) {
      var a = tupledArg.Item1;
      var b = tupledArg.Item2;
      // string.Equals is an ordinal, case-sensitive compare, so "Sys" and "sys" count as different
      // names and the "Sys" shell is kept; two nulls compare equal.
      return (
        string.Equals(b, this.primarySysName)
          ? null
          : FSharpOption<AasShellDoc>.Some(a)
      );
    }
  }
  /// <summary>
  /// Same test as ShellDocExcludingSystemFilter but yields the submodel document in Item7, so the
  /// two filters drop and keep the same tuples.
  /// </summary>
  [Serializable]
  internal sealed class SubmodelDocExcludingSystemFilter
    : FSharpFunc<
      Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>,
      FSharpOption<AasSubmodelDoc>
     > {
    public string primarySysName;
    [DebuggerNonUserCode]
    internal SubmodelDocExcludingSystemFilter(string primarySysName) {
      this.primarySysName = primarySysName;
    }
    public override FSharpOption<AasSubmodelDoc> Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg) {
      var b = tupledArg.Item2;
      var g = tupledArg.Item7;
      return (
        string.Equals(b, this.primarySysName)
          ? null
          : FSharpOption<AasSubmodelDoc>.Some(g)
      );
    }
  }
  /// <summary>
  /// True when the binding's QualifiedId is a key of the captured map; the (string, int) value
  /// stored under that key is not looked at.
  /// </summary>
  [Serializable]
  internal sealed class IoBindingInRepoPortMap
    : FSharpFunc<IoBindingEntry, bool> {
    public FSharpMap<string, Tuple<string, int>> repoPortCoordByQualifiedId;
    [DebuggerNonUserCode]
    internal IoBindingInRepoPortMap(FSharpMap<string, Tuple<string, int>> repoPortCoordByQualifiedId) {
      this.repoPortCoordByQualifiedId = repoPortCoordByQualifiedId;
    }
    public override bool Invoke(IoBindingEntry b) {
      return (
        MapModule.ContainsKey(
          b.QualifiedId,
          this.repoPortCoordByQualifiedId
        )
      );
    }
  }
  /// <summary>
  /// Shared stateless instance that maps a submodel document to its idValue, for use as a key.
  /// </summary>
  [Serializable]
  internal sealed class SubmodelKeySelector
    : FSharpFunc<AasSubmodelDoc, string> {
    internal static readonly SubmodelKeySelector Instance = new SubmodelKeySelector();
    [DebuggerNonUserCode]
    internal SubmodelKeySelector() {}
    public override string Invoke(AasSubmodelDoc s) {
      return s.idValue;
    }
  }
  /// <summary>
  /// Shared instance that tests for a Hangul character.
  /// </summary>
  [Serializable]
  internal sealed class IsHangulChar
    : FSharpFunc<char, bool> {
    internal static readonly IsHangulChar Instance = new IsHangulChar();
    [DebuggerNonUserCode]
    internal IsHangulChar() {}
    public override bool Invoke(char c) {
      // Values from 44032 upward count only up to 55203 (U+AC00–U+D7A3, Hangul syllables); lower
      // values must fall in 12593–12686 (U+3131–U+318E, Hangul compatibility jamo). For example
      // '가' (44032) is true and 'A' (65) fails both checks.
      return (
        (int)c >= 44032
          ? (int)c <= 55203
          : (int)c >= 12593 && (int)c <= 12686
      );
    }
  }
  /// <summary>
  /// True for any string holding a non-whitespace character; null, "" and "  " give false.
  /// </summary>
  [Serializable]
  internal sealed class IsNonBlank : FSharpFunc<string, bool> {
    internal static readonly IsNonBlank Instance = new IsNonBlank();
    [DebuggerNonUserCode]
    internal IsNonBlank() {}
    public override bool Invoke(string s) {
      return !string.IsNullOrWhiteSpace(s);
    }
  }
  /// <summary>
  /// Matches only a list that is exactly [ExpectedValue].
  /// </summary>
  [Serializable]
  internal sealed class SingleItemListMatcher
    : FSharpFunc<FSharpList<string>, bool> {
    public string ExpectedValue;
    [DebuggerNonUserCode]
    internal SingleItemListMatcher(string expectedValue) {
      this.ExpectedValue = expectedValue;
    }
    public override bool Invoke(FSharpList<string> g) {
      // A fresh one-item list is built on each call and compared with F# structural equality. With
      // ExpectedValue "a", the list ["a"] matches, while ["a"; "b"] and the empty list do not.
      var a = FSharpList<string>.Cons(ExpectedValue, FSharpList<string>.Empty);
      return (
        LanguagePrimitives.GenericEqualityComparer.Equals(g, a)
      );
    }
  }
  /// <summary>
  /// Flags JSON fields whose key is absent from the captured supported set, so a filter over an
  /// object's fields leaves just the unknown ones.
  /// </summary>
  [Serializable]
  internal sealed class NotInSupportedSet
    : FSharpFunc<KeyValuePair<string, JsonNode>, bool> {
    public FSharpSet<string> supported;
    [DebuggerNonUserCode]
    internal NotInSupportedSet(FSharpSet<string> supported) {
      this.supported = supported;
    }
    public override bool Invoke(KeyValuePair<string, JsonNode> field) {
      return (
        !SetModule.Contains(field.Key, this.supported)
      );
    }
  }
  /// <summary>
  /// Flags any field other than type, valueType, value, kind or semanticId; a key such as "idShort"
  /// gives true and "value" gives false.
  /// </summary>
  [Serializable]
  internal sealed class IsNonStandardField
    : FSharpFunc<KeyValuePair<string, JsonNode>, bool> {
    internal static readonly IsNonStandardField Instance = new IsNonStandardField();
    [DebuggerNonUserCode]
    internal IsNonStandardField() {}
    public override bool Invoke(KeyValuePair<string, JsonNode> field) {
      // The five-key set is rebuilt on each call; the key match is exact and case-sensitive.
      var b = field.Key;
      return (
        !(
          SetModule.Contains(
            b,
            new FSharpSet<string>(
              FSharpList<string>.Cons(
                "type",
                FSharpList<string>.Cons(
                  "valueType",
                  FSharpList<string>.Cons(
                    "value",
                    FSharpList<string>.Cons(
                      "kind",
                      FSharpList<string>.Cons("semanticId", FSharpList<string>.Empty)
                    )
                  )
                )
              )
            )
          )
        )
      );
    }
  }
  /// <summary>
  /// Keep/drop predicate for qualifier nodes: true keeps the qualifier and false drops it.
  /// </summary>
  [Serializable]
  internal sealed class ReadOnlyQualifierFilter
    : FSharpFunc<JsonNode, bool> {
    /// <summary>
    /// When set, the cardinality, access-mode and allowed-value SMT qualifiers are dropped whatever
    /// they contain.
    /// </summary>
    public bool isCompilerManagedPropertySem;
    [DebuggerNonUserCode]
    internal ReadOnlyQualifierFilter(bool isCompilerManagedPropertySem) {
      this.isCompilerManagedPropertySem = isCompilerManagedPropertySem;
    }
    public override bool Invoke(JsonNode q) {
      var cq = q as JsonObject;
      // Anything that is not a JSON object, null included, is kept unchanged.
      if (cq == null) {
        return true;
      }
      // A missing or JSON-null "type" reads as "", which matches no case below, so the node is
      // kept; a "type" that is not a JSON string makes GetValue<string> throw.
      var ty = (
        cq.ContainsKey("type")
        && ((JsonNode)cq)["type"] is not null
          ? ((JsonNode)cq)["type"].GetValue<string>()
          : ""
      );
      if (
        this.isCompilerManagedPropertySem
        && (
          string.Equals(ty, "SMT/Cardinality")
            || string.Equals(ty, "SMT/AccessMode")
            || string.Equals(ty, "SMT/AllowedValue")
        )
      ) {
        return false;
      }
      // A readOnly qualifier is dropped only when it is the plain form. That means its semantic id
      // is either absent or equal to the readOnly qualifier URI, and it has no fields outside the
      // standard five.
      if (string.Equals(ty, "readOnly")) {
        var sem = AasType2Model.tryExtractSemanticId(cq, "semanticId");
        // A present semantic id that differs from the readOnly URI makes this a foreign qualifier,
        // so it is kept.
        if (
          sem != null
          && !string.Equals(
            sem.Value,
            string.Concat("https://vendor.example/aas/qualifier/1/0/", "readOnly")
          )
        ) {
          return true;
        }
        // Otherwise the qualifier is kept only if it carries an extra field.
        // {"type":"readOnly","value":"true"} gives false and is dropped, while adding "note" gives
        // true.
        return SeqModule.Exists<KeyValuePair<string, JsonNode>>(
          IsNonStandardField.Instance,
          cq
        );
      }
      return true;
    }
  }
  /// <summary>
  /// True when the node's "type" is the string "readOnly". AsObject throws for a non-object node,
  /// so callers must pass JSON objects.
  /// </summary>
  [Serializable]
  internal sealed class IsReadOnlyTypeNode : FSharpFunc<JsonNode, bool> {
    internal static readonly IsReadOnlyTypeNode Instance = new IsReadOnlyTypeNode();
    [DebuggerNonUserCode]
    internal IsReadOnlyTypeNode() {}
    public override bool Invoke(JsonNode q) {
      var o = q.AsObject();
      return (
        o.ContainsKey("type")
        && ((JsonNode)o)["type"] is not null
          ? string.Equals(((JsonNode)o)["type"].GetValue<string>(), "readOnly")
          : false
      );
    }
  }
  /// <summary>
  /// Yields the "value" string of a qualifier whose type is "sha256"; any other type, or a missing
  /// or null value, gives None.
  /// </summary>
  [Serializable]
  internal sealed class QualifierValueReader
    : FSharpFunc<JsonNode, FSharpOption<string>> {
    internal static readonly QualifierValueReader Instance = new QualifierValueReader();
    [DebuggerNonUserCode]
    internal QualifierValueReader() {}
    public override FSharpOption<string> Invoke(JsonNode q) {
      var o = q.AsObject();
      return (
        o.ContainsKey("type")
        && ((JsonNode)o)["type"] is not null
        && string.Equals(((JsonNode)o)["type"].GetValue<string>(), "sha256")
        && o.ContainsKey("value")
        && ((JsonNode)o)["value"] is not null
          ? (
              FSharpOption<string>.Some(((JsonNode)o)["value"].GetValue<string>())
            )
          : null
      );
    }
  }
  /// <summary>
  /// Tag 0 is the AasProp case, which makes the casts safe. The result is the value of a property
  /// named exactly "SystemName" when that value is not blank.
  /// </summary>
  [Serializable]
  internal sealed class SystemNameElementPicker
    : FSharpFunc<AasElementNode, FSharpOption<string>> {
    internal static readonly SystemNameElementPicker Instance = new SystemNameElementPicker();
    [DebuggerNonUserCode]
    internal SystemNameElementPicker() {}
    public override FSharpOption<string> Invoke(AasElementNode _arg1) {
      return (
        _arg1.Tag == 0
            && string.Equals(
              ((AasElementNode.AasProp)(object)_arg1)._idShort,
              "SystemName"
            )
            && !string.IsNullOrWhiteSpace(
              ((AasElementNode.AasProp)(object)_arg1)._valueStr
            )
          ? (
              FSharpOption<string>.Some(
                ((AasElementNode.AasProp)(object)_arg1)._valueStr
              )
            )
          : null
      );
    }
  }
  /// <summary>
  /// Same shape as SystemNameElementPicker, but for the "WorkId" property; a blank or whitespace
  /// value yields None.
  /// </summary>
  [Serializable]
  internal sealed class TagValuePicker
    : FSharpFunc<AasElementNode, FSharpOption<string>> {
    internal static readonly TagValuePicker Instance = new TagValuePicker();
    [DebuggerNonUserCode]
    internal TagValuePicker() {}
    public override FSharpOption<string> Invoke(AasElementNode _arg2) {
      return (
        _arg2.Tag == 0
            && string.Equals(
              ((AasElementNode.AasProp)(object)_arg2)._idShort,
              "WorkId"
            )
            && !string.IsNullOrWhiteSpace(
              ((AasElementNode.AasProp)(object)_arg2)._valueStr
            )
          ? (
              FSharpOption<string>.Some(
                ((AasElementNode.AasProp)(object)_arg2)._valueStr
              )
            )
          : null
      );
    }
  }
  /// <summary>
  /// Same shape again, for the "WorkName" property.
  /// </summary>
  [Serializable]
  internal sealed class FallbackNamePicker
    : FSharpFunc<AasElementNode, FSharpOption<string>> {
    internal static readonly FallbackNamePicker Instance = new FallbackNamePicker();
    [DebuggerNonUserCode]
    internal FallbackNamePicker() {}
    public override FSharpOption<string> Invoke(AasElementNode _arg3) {
      return (
        _arg3.Tag == 0
            && string.Equals(
              ((AasElementNode.AasProp)(object)_arg3)._idShort,
              "WorkName"
            )
            && !string.IsNullOrWhiteSpace(
              ((AasElementNode.AasProp)(object)_arg3)._valueStr
            )
          ? (
              FSharpOption<string>.Some(
                ((AasElementNode.AasProp)(object)_arg3)._valueStr
              )
            )
          : null
      );
    }
  }
  /// <summary>
  /// Final stage of the StringTripleCurry chain: it forwards the last string to InnerFunc.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncPassThrough
    : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    [DebuggerNonUserCode]
    internal StringFuncPassThrough(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string arg30) {
      return InnerFunc.Invoke(arg30);
    }
  }
  /// <summary>
  /// Middle stage of the string chain: it applies the second argument and wraps the result in
  /// StringFuncPassThrough.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryStage
    : FSharpFunc<
      string,
      FSharpFunc<string, string>
     > {
    public FSharpFunc<
      string,
      FSharpFunc<string, string>
     > InnerFunc;
    [DebuggerNonUserCode]
    internal StringCurryStage(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      var a = InnerFunc.Invoke(arg20);
      return new StringFuncPassThrough(a);
    }
  }
  /// <summary>
  /// Entry of a three-string curried chain. Each Invoke applies one argument to the stored function
  /// and returns the next stage, so a full call runs StringTripleCurry, then StringCurryStage, then
  /// StringFuncPassThrough.
  /// </summary>
  [Serializable]
  internal sealed class StringTripleCurry
    : FSharpFunc<
      string,
      FSharpFunc<string, FSharpFunc<string, string>>
     > {
    public FSharpFunc<
      string,
      FSharpFunc<string, FSharpFunc<string, string>>
     > InnerFunc;
    [DebuggerNonUserCode]
    internal StringTripleCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      var a = InnerFunc.Invoke(arg10);
      return new StringCurryStage(a);
    }
  }
  [Serializable]
  internal sealed class StringArgForwarder
    : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    [DebuggerNonUserCode]
    internal StringArgForwarder(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }
  /// <summary>
  /// Two-string curried forwarder: the first argument is applied here and the second is left to
  /// StringArgForwarder.
  /// </summary>
  [Serializable]
  internal sealed class FlowNameFormatter2
    : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    [DebuggerNonUserCode]
    internal FlowNameFormatter2(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg10) {
      var a = InnerFunc.Invoke(arg10);
      return new StringArgForwarder(a);
    }
  }
  [Serializable]
  internal sealed class StringFuncTail
    : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc;
    [DebuggerNonUserCode]
    internal StringFuncTail(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }
  /// <summary>
  /// Another two-string forwarder pair, with StringCurryHead applying the first argument and
  /// StringFuncTail the second.
  /// </summary>
  [Serializable]
  internal sealed class StringCurryHead
    : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    [DebuggerNonUserCode]
    internal StringCurryHead(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
      this.InnerFunc = innerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg10) {
      var a = InnerFunc.Invoke(arg10);
      return new StringFuncTail(a);
    }
  }
  /// <summary>
  /// True when the key names either a phase or an output in the captured snapshot; the phases are
  /// checked first.
  /// </summary>
  [Serializable]
  internal sealed class IsKnownPhaseOrOutput
    : FSharpFunc<string, bool> {
    public ScanSnapshot snap;
    [DebuggerNonUserCode]
    internal IsKnownPhaseOrOutput(ScanSnapshot snap) {
      this.snap = snap;
    }
    public override bool Invoke(string k) {
      return MapModule.ContainsKey(k, snap.Phases)
            || MapModule.ContainsKey(k, snap.Outputs);
    }
  }
  [Serializable]
  internal sealed partial class HotValueMarker
    : FSharpFunc<AasElementNode, AasElementNode> {
    /// <summary>
    /// Snapshot values written into the Phase, ElapsedTime, OutputActive and TokenRootId
    /// properties.
    /// </summary>
    public string PhaseValue;
    public int ElapsedMillis;
    public bool outAct;
    public int TokenRootId;
    /// <summary>
    /// These ref cells are held by the caller too, so once the children have been mapped it can
    /// read which of the four properties were present and add any that are missing.
    /// </summary>
    public FSharpRef<bool> sawPhase;
    public FSharpRef<bool> sawElapsed;
    public FSharpRef<bool> sawOutput;
    public FSharpRef<bool> sawToken;
    [DebuggerNonUserCode]
    internal HotValueMarker(string phaseValue, int elapsedMillis, bool outAct, int tokenRootId, FSharpRef<bool> sawPhase, FSharpRef<bool> sawElapsed, FSharpRef<bool> sawOutput, FSharpRef<bool> sawToken) {
      this.PhaseValue = phaseValue;
      this.ElapsedMillis = elapsedMillis;
      this.outAct = outAct;
      this.TokenRootId = tokenRootId;
      this.sawPhase = sawPhase;
      this.sawElapsed = sawElapsed;
      this.sawOutput = sawOutput;
      this.sawToken = sawToken;
    }
    /// <summary>
    /// Replaces the runtime properties with the snapshot values and notes which ones were met;
    /// every other child is kept as it is.
    /// </summary>
    public override AasElementNode Invoke(AasElementNode n) {
      // Only AasProp nodes are checked, and their idShort must match one of the four names
      // exactly. Each replacement keeps the display label, and a name seen twice is replaced both
      // times with its flag left true.
      if (n is AasElementNode.AasProp p) {
        switch (p._idShort) {
          case "Phase":
            sawPhase.contents = true;
            return hotStr("Phase", p._displayLabel, PhaseValue);
          case "ElapsedTime":
            sawElapsed.contents = true;
            return hotInt("ElapsedTime", p._displayLabel, ElapsedMillis);
          case "OutputActive":
            sawOutput.contents = true;
            return hotBool("OutputActive", p._displayLabel, outAct);
          case "TokenRootId":
            sawToken.contents = true;
            return hotInt("TokenRootId", p._displayLabel, TokenRootId);
        }
      }
      return n;
    }
  }
}
}
