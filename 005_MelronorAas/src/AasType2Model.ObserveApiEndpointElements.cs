/*
 * Turns observe declarations, API declarations and endpoint items into AAS element nodes, and
 * holds the small function objects that feed string and int arguments into printf-style formats.
 * Each builder collects child properties and references in a fixed order, runs them through
 * ensureUniqueSiblings, and wraps them in a collection named by makeScopedIdShort. The builders
 * read settings captured in their constructor fields, such as lean mode, the reference index and
 * the own submodel id, and Invoke never changes them. Work references are resolved through
 * TryBuildRefElement; unresolved ones are dropped or become plain string properties. The adapter
 * classes hold a curried function and forward each call to it unchanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas;

public static partial class AasType2Model {
  internal sealed partial class ObserveElementBuilder : FSharpFunc<ObserveDecl, AasElementNode> {
    /// <summary>
    /// Children go in a fixed order: ObserveName, DataType, the optional Address and SourceExpr,
    /// then whatever the parsed observe block yields. An F# None option is null at runtime, so each
    /// `!= null` test means "has a value".
    /// </summary>
    public override AasElementNode Invoke(ObserveDecl o) {
      List<AasElementNode> a = new List<AasElementNode>();
      a.Add(propStr("ObserveName", null, o.Name));
      a.Add(propStr("DataType", null, o.TypeName));
      FSharpOption<string> addressOpt = o.AddressOpt;
      if (addressOpt != null) {
        string value = addressOpt.Value;
        a.Add(propStr("Address", null, value));
      }
      // The option variable is reused for several optional strings, and each check reads only the
      // value assigned just before it.
      addressOpt = o.SourceExprOpt;
      if (addressOpt != null) {
        string value2 = addressOpt.Value;
        a.Add(propStr("SourceExpr", null, value2));
      }
      // When the observe block does not parse to a summary, no Contact, InputChannel or
      // InputCondition children are added.
      FSharpOption<ParsedIoSummary> fSharpOption = StructuredIoSpec.parseObserveBlock(o);
      if (fSharpOption != null) {
        ParsedIoSummary value3 = fSharpOption.Value;
        addressOpt = value3.ContactOpt;
        if (addressOpt != null) {
          string value4 = addressOpt.Value;
          a.Add(propStr("Contact", null, value4));
        }
        Microsoft.FSharp.Collections.FSharpList<AstInputSpec> inputs = value3.Inputs;
        // A non-null tail means the F# list is non-empty. Only the first input is used. With
        // inputs [i1; i2], only i1's channel and condition appear, and i2 is ignored.
        if (inputs.TailOrNull != null) {
          AstInputSpec head = inputs.Head;
          addressOpt = head.ChannelOpt;
          if (addressOpt != null) {
            string value5 = addressOpt.Value;
            a.Add(propStr("InputChannel", null, value5));
          }
          // InputCondition is added for the head input even when it has no channel, so an input
          // can show a condition with no InputChannel beside it.
          a.Add(propStr("InputCondition", null, formatInputCondition(head.Condition)));
        }
      }
      string name = o.Name;
      string name2 = o.Name;
      // The unchanged observe name goes in as the option argument, and the idShort is built from
      // the same name under the "Observe" scope.
      addressOpt = FSharpOption<string>.Some(name2);
      Microsoft.FSharp.Collections.FSharpList<AasElementNode> children = SeqModule.ToList(a);
      // ensureUniqueSiblings runs over the full child list, so any clash between the added
      // idShorts is settled after all optional children are in.
      return AasElementNode.NewAasSmc(makeScopedIdShort("Observe", name), addressOpt, ensureUniqueSiblings(children));
    }

    /// <summary>
    /// One shared instance is enough because the builder captures no state.
    /// </summary>
    internal static readonly ObserveElementBuilder Instance = new ObserveElementBuilder();
  }

  [Serializable]
  internal sealed class ApiElementBuilder : FSharpFunc<ApiDecl, AasElementNode> {
    /// <summary>
    /// leanMode picks the reduced child set in Invoke. selfRefIndex and selfSmId are passed
    /// unchanged to every TryBuildRefElement call.
    /// </summary>
    public bool leanMode;
    public SystemSeqRefIndex selfRefIndex;
    public string selfSmId;

    [DebuggerNonUserCode]
    internal ApiElementBuilder(bool leanMode, SystemSeqRefIndex selfRefIndex, string selfSmId) {
      this.leanMode = leanMode;
      this.selfRefIndex = selfRefIndex;
      this.selfSmId = selfSmId;
    }

    public override AasElementNode Invoke(ApiDecl a) {
      // The command text falls back from CommandRef to ShortcutRef to "". The status text prefers
      // StatusExprOpt and otherwise reuses the command text. Example: CommandRef None, ShortcutRef
      // Some "S1" and StatusExprOpt None give text = "S1" and text2 = "S1".
      string text = Operators.DefaultArg(a.CommandRef, Operators.DefaultArg(a.ShortcutRef, ""));
      string text2 = Operators.DefaultArg(a.StatusExprOpt, text);
      List<AasElementNode> list = new List<AasElementNode>();
      list.Add(propStr("ApiName", null, a.Name));
      FSharpOption<string> typeNameOpt = a.TypeNameOpt;
      if (typeNameOpt != null) {
        string value = typeNameOpt.Value;
        list.Add(propStr("ReturnType", null, value));
      }
      // The command work reference is added only when TryBuildRefElement resolves the text. An empty or unknown
      // reference leaves the API with no CommandWork child and no error.
      FSharpOption<AasElementNode> fSharpOption = TryBuildRefElement(selfRefIndex, selfSmId, "CommandWork", "CommandWork", text);
      if (fSharpOption != null) {
        FSharpOption<AasElementNode> item = fSharpOption;
        list.Add(item.Value);
      }
      // Full mode tries to resolve the status text as a StatusWork reference. If that fails and
      // the text is not blank, it keeps the text as a StatusExpr string. IsReset and a hot Status
      // of "Idle" are always added in this mode.
      if (!leanMode) {
        fSharpOption = TryBuildRefElement(selfRefIndex, selfSmId, "StatusWork", "StatusWork", text2);
        if (fSharpOption != null) {
          FSharpOption<AasElementNode> item2 = fSharpOption;
          list.Add(item2.Value);
        } else if (!string.IsNullOrWhiteSpace(text2)) {
          list.Add(propStr("StatusExpr", null, text2));
        }
        list.Add(propBool("IsReset", null, a.IsReset));
        list.Add(hotStr("Status", null, "Idle"));
      } else {
        // Lean mode looks at status only when StatusExprOpt is set and ShortcutRef is None,
        // because the None option is null. It never falls back to the command text here.
        FSharpOption<string> fSharpOption2 = a.StatusExprOpt;
        if (fSharpOption2 != null && null == a.ShortcutRef) {
          string value2 = fSharpOption2.Value;
          fSharpOption = TryBuildRefElement(selfRefIndex, selfSmId, "StatusWork", "StatusWork", value2);
          if (fSharpOption != null) {
            FSharpOption<AasElementNode> item3 = fSharpOption;
            list.Add(item3.Value);
          } else if (!string.IsNullOrWhiteSpace(value2)) {
            list.Add(propStr("StatusExpr", null, value2));
          }
        }
        // Lean mode writes IsReset only when it is true, whereas full mode writes it in both
        // cases.
        if (a.IsReset) {
          list.Add(propBool("IsReset", null, true));
        }
      }
      string name = a.Name;
      string name2 = a.Name;
      // As with observes, the raw API name is the option argument and the idShort uses the "Api"
      // scope.
      FSharpOption<string> nameOpt = FSharpOption<string>.Some(name2);
      Microsoft.FSharp.Collections.FSharpList<AasElementNode> children = SeqModule.ToList(list);
      return AasElementNode.NewAasSmc(makeScopedIdShort("Api", name), nameOpt, ensureUniqueSiblings(children));
    }
  }

  /// <summary>
  /// Forwards each call unchanged to the captured one-argument function. FlowNameFormatter wraps
  /// its inner functions in this type.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapterA : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> CapturedFunc2;

    [DebuggerNonUserCode]
    internal StringFuncAdapterA(FSharpFunc<string, string> capturedFunc2) {
      this.CapturedFunc2 = capturedFunc2;
    }

    public override string Invoke(string arg) {
      return CapturedFunc2.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies the captured curried function to the first string and wraps the function it returns in
  /// StringFuncAdapterA, so the second argument passes straight through.
  /// </summary>
  [Serializable]
  internal sealed class FlowNameFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc1;

    [DebuggerNonUserCode]
    internal FlowNameFormatter(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc1) {
      this.CapturedFunc1 = capturedFunc1;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> inner = CapturedFunc1.Invoke(arg);
      return new StringFuncAdapterA(inner);
    }
  }

  /// <summary>
  /// Same forwarding as StringFuncAdapterA. QualifiedNameFormatter wraps its inner functions in
  /// this type.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapterB : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> CapturedFunc2;

    [DebuggerNonUserCode]
    internal StringFuncAdapterB(FSharpFunc<string, string> capturedFunc2) {
      this.CapturedFunc2 = capturedFunc2;
    }

    public override string Invoke(string arg) {
      return CapturedFunc2.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies the first string to the captured curried function and hands back the rest wrapped in
  /// StringFuncAdapterB.
  /// </summary>
  [Serializable]
  internal sealed class QualifiedNameFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc1;

    [DebuggerNonUserCode]
    internal QualifiedNameFormatter(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc1) {
      this.CapturedFunc1 = capturedFunc1;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> inner = CapturedFunc1.Invoke(arg);
      return new StringFuncAdapterB(inner);
    }
  }

  /// <summary>
  /// Forwards to the captured function. StringCurriedAdapterC produces it as the second stage of a
  /// two-string format.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapterC : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> CapturedFunc2;

    [DebuggerNonUserCode]
    internal StringFuncAdapterC(FSharpFunc<string, string> capturedFunc2) {
      this.CapturedFunc2 = capturedFunc2;
    }

    public override string Invoke(string arg) {
      return CapturedFunc2.Invoke(arg);
    }
  }

  /// <summary>
  /// Splits a two-string curried format into stages. EndpointLabelMapper uses it with "%s:%s".
  /// </summary>
  [Serializable]
  internal sealed class StringCurriedAdapterC : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc1;

    [DebuggerNonUserCode]
    internal StringCurriedAdapterC(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc1) {
      this.CapturedFunc1 = capturedFunc1;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> inner = CapturedFunc1.Invoke(arg);
      return new StringFuncAdapterC(inner);
    }
  }

  /// <summary>
  /// Maps an endpoint item to a display label. The name comes from ResolveEndpointName using the
  /// captured system name, work map, direct-work test and flow-prefix flag.
  /// </summary>
  [Serializable]
  internal sealed class EndpointLabelMapper : FSharpFunc<EndpointItem, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string sysName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpMap<string, IrWork> sysWorkById;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<IrWork, bool> isSysDirectWork;

    public bool includeFlowPrefix;

    [DebuggerNonUserCode]
    internal EndpointLabelMapper(string sysName, FSharpMap<string, IrWork> sysWorkById, FSharpFunc<IrWork, bool> isSysDirectWork, bool includeFlowPrefix) {
      this.sysName = sysName;
      this.sysWorkById = sysWorkById;
      this.isSysDirectWork = isSysDirectWork;
      this.includeFlowPrefix = includeFlowPrefix;
    }

    public override string Invoke(EndpointItem it) {
      string text = ResolveEndpointName(sysName, sysWorkById, isSysDirectWork, includeFlowPrefix, it.Ref);
      EndpointRole role = it.Role;
      // Roles with tag 0 or 3 return the bare resolved name. Every other role is prefixed with its
      // string form. For a role whose AsString is R and a resolved name N, the result is "R:N".
      switch (role.Tag) {
        case 0:
        case 3:
          return text;
      }
      // The format object is built anew on each call. InvokeFast supplies both strings at once
      // through the adapter stages.
      FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s:%s"));
      return FSharpFunc<string, string>.InvokeFast<string>(new StringCurriedAdapterC(format), role.AsString, text);
    }
  }

  /// <summary>
  /// Forwards an int argument to the captured function. PlusOffsetFormatter wraps its inner
  /// functions in this type.
  /// </summary>
  [Serializable]
  internal sealed class IntFuncAdapterA : FSharpFunc<int, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> CapturedFunc2;

    [DebuggerNonUserCode]
    internal IntFuncAdapterA(FSharpFunc<int, string> capturedFunc2) {
      this.CapturedFunc2 = capturedFunc2;
    }

    public override string Invoke(int arg) {
      return CapturedFunc2.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies the string argument to the captured string-then-int curried function and wraps the int
  /// stage in IntFuncAdapterA.
  /// </summary>
  [Serializable]
  internal sealed class PlusOffsetFormatter : FSharpFunc<string, FSharpFunc<int, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> CapturedFunc1;

    [DebuggerNonUserCode]
    internal PlusOffsetFormatter(FSharpFunc<string, FSharpFunc<int, string>> capturedFunc1) {
      this.CapturedFunc1 = capturedFunc1;
    }

    public override FSharpFunc<int, string> Invoke(string arg) {
      FSharpFunc<int, string> inner = CapturedFunc1.Invoke(arg);
      return new IntFuncAdapterA(inner);
    }
  }

  /// <summary>
  /// Same forwarding as IntFuncAdapterA. StringIntCurriedAdapterB produces it.
  /// </summary>
  [Serializable]
  internal sealed class IntFuncAdapterB : FSharpFunc<int, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> CapturedFunc2;

    [DebuggerNonUserCode]
    internal IntFuncAdapterB(FSharpFunc<int, string> capturedFunc2) {
      this.CapturedFunc2 = capturedFunc2;
    }

    public override string Invoke(int arg) {
      return CapturedFunc2.Invoke(arg);
    }
  }

  /// <summary>
  /// Splits a string-then-int format into two stages. EndpointElementBuilder uses it with "%s_%d".
  /// </summary>
  [Serializable]
  internal sealed class StringIntCurriedAdapterB : FSharpFunc<string, FSharpFunc<int, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> CapturedFunc1;

    [DebuggerNonUserCode]
    internal StringIntCurriedAdapterB(FSharpFunc<string, FSharpFunc<int, string>> capturedFunc1) {
      this.CapturedFunc1 = capturedFunc1;
    }

    public override FSharpFunc<int, string> Invoke(string arg) {
      FSharpFunc<int, string> inner = CapturedFunc1.Invoke(arg);
      return new IntFuncAdapterB(inner);
    }
  }

  /// <summary>
  /// Builds one endpoint collection from its index and item. The two-argument closure base lets
  /// callers pass index and item in one call.
  /// </summary>
  [Serializable]
  internal sealed class EndpointElementBuilder : OptimizedClosures.FSharpFunc<int, EndpointItem, AasElementNode> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SystemSeqRefIndex selfRefIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string selfSmId;

    /// <summary>
    /// The stem is the shared prefix of every endpoint name, and the endpoint index is appended to
    /// it.
    /// </summary>
    public string stem;

    [DebuggerNonUserCode]
    internal EndpointElementBuilder(SystemSeqRefIndex selfRefIndex, string selfSmId, string stem) {
      this.selfRefIndex = selfRefIndex;
      this.selfSmId = selfSmId;
      this.stem = stem;
    }

    public override AasElementNode Invoke(int epIdx, EndpointItem it) {
      ListCollector<AasElementNode> coll = default(ListCollector<AasElementNode>);
      EndpointRole role = it.Role;
      EndpointRole exitRole = EndpointRole.ExitRole;
      // An exit role yields only a TargetExit = true property. No work reference or TokenRole is
      // tried for it.
      if (role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer)) {
        coll.Add(propBool("TargetExit", null, true));
      } else {
        // Non-exit endpoints get a Work reference only when the item's ref resolves. An unknown
        // ref simply leaves it out.
        FSharpOption<AasElementNode> workRef = TryBuildRefElement(selfRefIndex, selfSmId, "EndpointWork", "Work", it.Ref);
        if (workRef != null) {
          coll.Add(workRef.Value);
        }
        role = it.Role;
        // Tags 0 and 3 add no TokenRole, matching the roles that EndpointLabelMapper leaves
        // unprefixed.
        switch (role.Tag) {
          case 0:
          case 3:
            break;
          default:
            coll.Add(propStr("TokenRole", null, role.AsString));
            break;
        }
      }
      // The collector returns children in insertion order. A non-exit item with an unresolved ref
      // and a tag 0 or 3 role gives an empty list here.
      Microsoft.FSharp.Collections.FSharpList<AasElementNode> a = coll.Close();
      FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen((PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s_%d"));
      // The name is stem and index joined by an underscore. For stem "Ep" and epIdx 2 this gives
      // "Ep_2", which is then scoped under "Endpoint".
      string text = FSharpFunc<string, int>.InvokeFast<string>(new StringIntCurriedAdapterB(format), stem, epIdx);
      // Endpoints pass None as the option argument, unlike observes and APIs, which pass their
      // name.
      FSharpOption<string> smId = null;
      return AasElementNode.NewAasSmc(makeScopedIdShort("Endpoint", text), smId, ensureUniqueSiblings(a));
    }
  }

  /// <summary>
  /// Forwards to the captured function. StringCurriedAdapterD produces it as the last stage of a
  /// three-string format.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapterD : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> CapturedFunc3;

    [DebuggerNonUserCode]
    internal StringFuncAdapterD(FSharpFunc<string, string> capturedFunc3) {
      this.CapturedFunc3 = capturedFunc3;
    }

    public override string Invoke(string arg) {
      return CapturedFunc3.Invoke(arg);
    }
  }

  /// <summary>
  /// Middle stage of a three-string curried format: applies one string and wraps the result in
  /// StringFuncAdapterD.
  /// </summary>
  [Serializable]
  internal sealed class StringCurriedAdapterD : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc2;

    [DebuggerNonUserCode]
    internal StringCurriedAdapterD(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc2) {
      this.CapturedFunc2 = capturedFunc2;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> inner = CapturedFunc2.Invoke(arg);
      return new StringFuncAdapterD(inner);
    }
  }

  /// <summary>
  /// First stage of a three-string curried format: applies the first string and hands the remaining
  /// two stages to StringCurriedAdapterD.
  /// </summary>
  [Serializable]
  internal sealed class StringCurriedAdapterE : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> CapturedFunc1;

    [DebuggerNonUserCode]
    internal StringCurriedAdapterE(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> capturedFunc1) {
      this.CapturedFunc1 = capturedFunc1;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, string>> inner = CapturedFunc1.Invoke(arg);
      return new StringCurriedAdapterD(inner);
    }
  }

  /// <summary>
  /// Forwards to the captured function. StringCurriedAdapterF produces it as the last stage of its
  /// three-string chain.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapterE : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> CapturedFunc3;

    [DebuggerNonUserCode]
    internal StringFuncAdapterE(FSharpFunc<string, string> capturedFunc3) {
      this.CapturedFunc3 = capturedFunc3;
    }

    public override string Invoke(string arg) {
      return CapturedFunc3.Invoke(arg);
    }
  }

  /// <summary>
  /// Middle stage of the second three-string chain, which wraps its result in StringFuncAdapterE.
  /// </summary>
  [Serializable]
  internal sealed class StringCurriedAdapterF : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc2;

    [DebuggerNonUserCode]
    internal StringCurriedAdapterF(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc2) {
      this.CapturedFunc2 = capturedFunc2;
    }

    public override FSharpFunc<string, string> Invoke(string arg) {
      FSharpFunc<string, string> inner = CapturedFunc2.Invoke(arg);
      return new StringFuncAdapterE(inner);
    }
  }

  /// <summary>
  /// First stage of the second three-string chain, which passes the rest to StringCurriedAdapterF.
  /// </summary>
  [Serializable]
  internal sealed class StringCurriedAdapterG : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> CapturedFunc1;

    [DebuggerNonUserCode]
    internal StringCurriedAdapterG(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> capturedFunc1) {
      this.CapturedFunc1 = capturedFunc1;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
      FSharpFunc<string, FSharpFunc<string, string>> inner = CapturedFunc1.Invoke(arg);
      return new StringCurriedAdapterF(inner);
    }
  }

  [Serializable]
  internal sealed partial class EdgeGroupElementBuilder : FSharpFunc<IrEdgeGroup, AasElementNode> {
    /// <summary>
    /// Captured state for building an edge group node. It combines the lean-mode flag and reference
    /// index with the same system name, work map, direct-work test and flow-prefix flag that
    /// EndpointLabelMapper uses.
    /// </summary>
    public bool leanMode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string sysName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpMap<string, IrWork> sysWorkById;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SystemSeqRefIndex selfRefIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<IrWork, bool> isSysDirectWork;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string selfSmId;

    public bool includeFlowPrefix;
  }
}
