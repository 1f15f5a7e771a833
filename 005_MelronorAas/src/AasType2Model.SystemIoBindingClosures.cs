/*
 * Supplies the small function objects that AasType2Model passes to F# collection functions while
 * it gathers systems, their IO bindings and their submodel elements. Systems are carried as (name,
 * kind, optional SystemDecl) triples: declared systems arrive with Some(decl) through
 * SystemDeclToTuple2, names found only through works or roles get None through AddEmptyDeclOption,
 * and PhysicalIoPredicate and ActiveSystemPredicate filter those triples. SystemIoBindingLoader
 * turns a triple into its name plus binding list, IoBindingElementBuilder maps each binding to an
 * element node aimed at its owner system's submodel, and SubmodelRefRewriter swaps the
 * IoPortBindings node for a combined one while redirecting every other node's submodel references.
 * Closures without captured state share one static Instance; the others get ir, irIdx or ids
 * through public fields set once in the constructor.
 */
namespace Melronor.Aas;

using System;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class AasType2Model
{
  /// <summary>
  /// Predicate over the six-part shell/submodel tuple that answers with its fifth, boolean, item
  /// alone, so a filter keeps exactly the tuples whose flag is true and ignores the shell, strings
  /// and submodel.
  /// </summary>
  [global::System.Serializable]
  internal sealed class FlagFromSubmodelTuple : FSharpFunc<Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>, bool>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal FlagFromSubmodelTuple()
    {
    }

    public override bool Invoke(Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc> tupledArg)
    {
      return tupledArg.Item5;
    }

    /// <summary>
    /// Holds no state, so one shared instance, created in the static constructor, serves every
    /// call.
    /// </summary>
    internal static readonly AasType2Model.FlagFromSubmodelTuple Instance;

    static FlagFromSubmodelTuple()
    {
      AasType2Model.FlagFromSubmodelTuple.Instance = new AasType2Model.FlagFromSubmodelTuple();
    }
  }

  [global::System.Serializable]
  internal sealed partial class IoBindingElementBuilder : FSharpFunc<IoBindingEntry, AasElementNode>
  {
    /// <summary>
    /// Project IR handed to resolveIoBindingOwnerSystem together with allSysNames to decide which
    /// system owns a binding.
    /// </summary>
    public global::Melronor.Ir.ControlProjectIr ir;
    public FSharpList<string> allSysNames;
    public global::System.Collections.Generic.HashSet<string> allSysSet;
    public AasType2Model.IrSystemIndex irIdx;
    /// <summary>
    /// Per-system reference index keyed by system name; a name missing from this map falls back to
    /// the shared submodel id and to empty work coordinates in Invoke.
    /// </summary>
    public FSharpMap<string, AasType2Model.SystemSeqRefIndex> refIndexBySysNameType2;
    /// <summary>
    /// Name of the system whose works sit in the shared submodel; bindings owned by it always point
    /// at smSeqId, even if the system also has an entry in refIndexBySysNameType2.
    /// </summary>
    public string primaryActiveSysName;
    /// <summary>
    /// Id of the shared SequenceControlData submodel, used for the primary active system and for
    /// any owner without a reference index.
    /// </summary>
    public string smSeqId;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IoBindingElementBuilder(global::Melronor.Ir.ControlProjectIr ir, FSharpList<string> allSysNames, global::System.Collections.Generic.HashSet<string> allSysSet, AasType2Model.IrSystemIndex irIdx, FSharpMap<string, AasType2Model.SystemSeqRefIndex> refIndexBySysNameType2, string primaryActiveSysName, string smSeqId)
    {
      this.ir = ir;
      this.allSysNames = allSysNames;
      this.allSysSet = allSysSet;
      this.irIdx = irIdx;
      this.refIndexBySysNameType2 = refIndexBySysNameType2;
      this.primaryActiveSysName = primaryActiveSysName;
      this.smSeqId = smSeqId;
    }

    /// <summary>
    /// Builds the port of one binding against its owner system's work coordinates. The primary
    /// active system's works live in the shared SequenceControlData submodel.
    /// </summary>
    public override AasElementNode Invoke(IoBindingEntry b)
    {
      string owner = AasType2Model.resolveIoBindingOwnerSystem(allSysNames, ir, b);
      // An F# None option is represented as null, which is why refIdx is compared to null below
      // instead of calling IsSome.
      FSharpOption<AasType2Model.SystemSeqRefIndex> refIdx = MapModule.TryFind(owner, refIndexBySysNameType2);
      // Coordinates are looked up by reference key and give two ints and a flag per work; with no
      // index entry the mapper receives an empty map rather than null.
      FSharpMap<string, global::System.Tuple<int, int, bool>> coords = refIdx != null ? refIdx.Value.workCoordsByRef2 : MapModule.Empty<string, global::System.Tuple<int, int, bool>>();
      // Example: with primaryActiveSysName "Main", owner "Main" gives smSeqId; owner "Aux" with an
      // index entry gives that entry's submodelId; owner "Aux" without one falls back to smSeqId.
      // The string comparison is ordinal and case-sensitive.
      string smId = string.Equals(owner, primaryActiveSysName) || refIdx == null ? smSeqId : refIdx.Value.submodelId;
      // A new mapper is built per binding because the submodel id and the coordinate map can
      // differ from one owner to the next.
      return new AasType2Model.IoBindingElementMapper(smId, coords).Invoke(b);
    }
  }

  /// <summary>
  /// Post-processes the elements of one system's sequence submodel so that they fit the shared
  /// submodel identified by smSeqId.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SubmodelRefRewriter : FSharpFunc<AasElementNode, AasElementNode>
  {
    public string smSeqId;
    /// <summary>
    /// Prebuilt node that stands in for any element named IoPortBindings, so the combined bindings
    /// of all systems replace the per-system list.
    /// </summary>
    public AasElementNode allIoPortBindingsSmlNode;
    public AasSubmodelDoc sysSeqSm;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SubmodelRefRewriter(string smSeqId, AasElementNode allIoPortBindingsSmlNode, AasSubmodelDoc sysSeqSm)
    {
      this.smSeqId = smSeqId;
      this.allIoPortBindingsSmlNode = allIoPortBindingsSmlNode;
      this.sysSeqSm = sysSeqSm;
    }

    public override AasElementNode Invoke(AasElementNode node)
    {
      // Ordinal, case-sensitive match on idShort; a node named "ioPortBindings" would not be
      // replaced and would go through the reference rewrite instead.
      bool flag = string.Equals(node.IdShort, "IoPortBindings");
      AasElementNode result;
      if (flag)
      {
        // The replacement node is returned as is, without rewriting its references, so it must
        // already point at the right submodels.
        result = allIoPortBindingsSmlNode;
      }
      else
      {
        // Every other node is handed to rewriteElementSubmodelRef with this system's submodel id
        // and the shared id, and its result is returned unchanged.
        result = AasType2Model.rewriteElementSubmodelRef(sysSeqSm.idValue, smSeqId, node);
      }
      return result;
    }
  }

  /// <summary>
  /// Last link of a curried chain: it takes the final string argument and returns what the wrapped
  /// function returns.
  /// </summary>
  [global::System.Serializable]
  internal sealed class PartialStringFunc : FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringFunc(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string value)
    {
      return this.Inner.Invoke(value);
    }
  }

  /// <summary>
  /// Middle link for an int argument: applies it to the wrapped function and wraps the remaining
  /// string function in PartialStringFunc.
  /// </summary>
  [global::System.Serializable]
  internal sealed class PartialIntStringFunc : FSharpFunc<int, FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PartialIntStringFunc(FSharpFunc<int, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(int value)
    {
      FSharpFunc<string, string> rest = this.Inner.Invoke(value);
      return new AasType2Model.PartialStringFunc(rest);
    }
  }

  /// <summary>
  /// Front of an int, int, string chain; each application peels off one argument and returns the
  /// next wrapper, so three calls are needed before a string comes out.
  /// </summary>
  [global::System.Serializable]
  internal sealed class PartialIntIntStringFunc : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PartialIntIntStringFunc(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int value)
    {
      FSharpFunc<int, FSharpFunc<string, string>> rest = this.Inner.Invoke(value);
      return new AasType2Model.PartialIntStringFunc(rest);
    }
  }

  [global::System.Serializable]
  internal sealed class PartialStringFuncSecond : FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringFuncSecond(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string value)
    {
      return this.Inner.Invoke(value);
    }
  }

  /// <summary>
  /// Two-string chain used by WorkIdMappingFormatter: the first string yields a
  /// PartialStringFuncSecond, whose call with the second string gives the formatted result.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedStringFunc6 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringFunc6(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> rest = this.Inner.Invoke(value);
      return new AasType2Model.PartialStringFuncSecond(rest);
    }
  }

  /// <summary>
  /// Produces a one-line mapping from a work's id to its minted scene node id.
  /// </summary>
  [global::System.Serializable]
  internal sealed class WorkIdMappingFormatter : FSharpFunc<IrWork, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal WorkIdMappingFormatter()
    {
    }

    public override string Invoke(IrWork w)
    {
      // The format "%s->%s" expects two strings and returns a function of both; nothing is written
      // to the console.
      FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>, global::Microsoft.FSharp.Core.Unit, string, string>) new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string>>("%s->%s"));
      // InvokeFast applies both arguments to the wrapped chain. Example: a work with Id "W1" and
      // SceneNodeId "N7" gives "W1->N7"; neither value is escaped, so an id that itself holds "->"
      // yields an ambiguous line.
      return FSharpFunc<string, string>.InvokeFast<string>(new AasType2Model.CurriedStringFunc6(format), w.Id, w.MintedIds.SceneNodeId);
    }

    internal static readonly AasType2Model.WorkIdMappingFormatter Instance;
    static WorkIdMappingFormatter()
    {
      AasType2Model.WorkIdMappingFormatter.Instance = new AasType2Model.WorkIdMappingFormatter();
    }
  }

  /// <summary>
  /// Selects the third item of a four-string tuple, which the name says is the engineering document
  /// name.
  /// </summary>
  [global::System.Serializable]
  internal sealed class EngineeringDocumentNameMapper : FSharpFunc<Tuple<string, string, string, string>, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal EngineeringDocumentNameMapper()
    {
    }

    public override string Invoke(Tuple<string, string, string, string> tupledArg)
    {
      return tupledArg.Item3;
    }

    internal static readonly AasType2Model.EngineeringDocumentNameMapper Instance;

    static EngineeringDocumentNameMapper()
    {
      AasType2Model.EngineeringDocumentNameMapper.Instance = new AasType2Model.EngineeringDocumentNameMapper();
    }
  }

  [global::System.Serializable]
  internal sealed class PartialStringFuncThird : FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringFuncThird(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string value)
    {
      return this.Inner.Invoke(value);
    }
  }

  /// <summary>
  /// Middle link for a double argument: applies it and wraps the remaining string function in
  /// PartialStringFuncThird.
  /// </summary>
  [global::System.Serializable]
  internal sealed class PartialDoubleStringFunc : FSharpFunc<double, FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<double, FSharpFunc<string, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PartialDoubleStringFunc(FSharpFunc<double, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(double value)
    {
      FSharpFunc<string, string> rest = this.Inner.Invoke(value);
      return new AasType2Model.PartialStringFuncThird(rest);
    }
  }

  /// <summary>
  /// Front of a string, double, string chain; three separate applications are needed before the
  /// final string is produced.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedStringDoubleFunc : FSharpFunc<string, FSharpFunc<double, FSharpFunc<string, string>>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<double, FSharpFunc<string, string>>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringDoubleFunc(FSharpFunc<string, FSharpFunc<double, FSharpFunc<string, string>>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<double, FSharpFunc<string, string>> Invoke(string value)
    {
      FSharpFunc<double, FSharpFunc<string, string>> rest = this.Inner.Invoke(value);
      return new AasType2Model.PartialDoubleStringFunc(rest);
    }
  }

  /// <summary>
  /// Maps a submodel to its id string, for example to collect the ids a shell refers to.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ShellSubmodelIdSelector : FSharpFunc<AasSubmodelDoc, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ShellSubmodelIdSelector()
    {
    }

    public override string Invoke(AasSubmodelDoc s)
    {
      return s.idValue;
    }

    internal static readonly AasType2Model.ShellSubmodelIdSelector Instance;

    static ShellSubmodelIdSelector()
    {
      AasType2Model.ShellSubmodelIdSelector.Instance = new AasType2Model.ShellSubmodelIdSelector();
    }
  }

  [global::System.Serializable]
  internal sealed class PartialStringFuncFourth : FSharpFunc<string, string>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PartialStringFuncFourth(FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    public override string Invoke(string value)
    {
      return this.Inner.Invoke(value);
    }
  }

  /// <summary>
  /// Another two-string chain whose second step is wrapped in PartialStringFuncFourth.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CurriedStringStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringStringFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
    {
      this.Inner = inner;
    }

    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> rest = this.Inner.Invoke(value);
      return new AasType2Model.PartialStringFuncFourth(rest);
    }
  }

  /// <summary>
  /// Turns a declared system into the common triple, keeping the declaration as Some so later steps
  /// can read its declared variables.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SystemDeclToTuple2 : FSharpFunc<SystemDecl, Tuple<string, SystemKind, FSharpOption<SystemDecl>>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SystemDeclToTuple2()
    {
    }

    public override Tuple<string, SystemKind, FSharpOption<SystemDecl>> Invoke(SystemDecl s)
    {
      return new Tuple<string, SystemKind, FSharpOption<SystemDecl>>(s.Name, s.Kind, FSharpOption<SystemDecl>.Some(s));
    }

    internal static readonly AasType2Model.SystemDeclToTuple2 Instance;

    static SystemDeclToTuple2()
    {
      AasType2Model.SystemDeclToTuple2.Instance = new AasType2Model.SystemDeclToTuple2();
    }
  }

  /// <summary>
  /// Takes the name from a (name, kind) pair and drops the kind, for example to key or deduplicate
  /// by name.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SystemNameSelector2 : FSharpFunc<Tuple<string, SystemKind>, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SystemNameSelector2()
    {
    }

    public override string Invoke(Tuple<string, SystemKind> tupledArg)
    {
      return tupledArg.Item1;
    }

    internal static readonly AasType2Model.SystemNameSelector2 Instance;

    static SystemNameSelector2()
    {
      AasType2Model.SystemNameSelector2.Instance = new AasType2Model.SystemNameSelector2();
    }
  }

  /// <summary>
  /// Reads a work's owning system as a (name, kind) pair, so systems can be found through their
  /// works as well as through declarations.
  /// </summary>
  [global::System.Serializable]
  internal sealed class WorkToSystemPair : FSharpFunc<IrWork, Tuple<string, SystemKind>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal WorkToSystemPair()
    {
    }

    public override Tuple<string, SystemKind> Invoke(IrWork w)
    {
      return new Tuple<string, SystemKind>(w.SystemName, w.SystemKind);
    }

    internal static readonly AasType2Model.WorkToSystemPair Instance;

    static WorkToSystemPair()
    {
      AasType2Model.WorkToSystemPair.Instance = new AasType2Model.WorkToSystemPair();
    }
  }

  [global::System.Serializable]
  internal sealed class SystemPairNameSelector : FSharpFunc<Tuple<string, SystemKind>, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SystemPairNameSelector()
    {
    }

    public override string Invoke(Tuple<string, SystemKind> tupledArg)
    {
      return tupledArg.Item1;
    }

    internal static readonly AasType2Model.SystemPairNameSelector Instance;

    static SystemPairNameSelector()
    {
      AasType2Model.SystemPairNameSelector.Instance = new AasType2Model.SystemPairNameSelector();
    }
  }

  /// <summary>
  /// Ignores the role from a (name, role) pair and decides the kind by project membership alone.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ActiveSystemClassifier : FSharpFunc<Tuple<string, RelativeSystemRole>, Tuple<string, SystemKind>>
  {
    public global::Melronor.Ir.ControlProjectIr ir;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ActiveSystemClassifier(global::Melronor.Ir.ControlProjectIr ir)
    {
      this.ir = ir;
    }

    public override Tuple<string, SystemKind> Invoke(Tuple<string, RelativeSystemRole> tupledArg)
    {
      string sysName = tupledArg.Item1;
      FSharpList<string> activeSystems = this.ir.ActiveSystems;
      SystemKind kind;
      // A name listed in ir.ActiveSystems becomes ActiveSystem and any other name becomes
      // PassiveSystem; there is no third outcome.
      bool flag = AasType2Model.ContainsSysName<string>(sysName, sysName, activeSystems);
      if (flag)
      {
        kind = SystemKind.ActiveSystem;
      }
      else
      {
        kind = SystemKind.PassiveSystem;
      }
      return new Tuple<string, SystemKind>(sysName, kind);
    }
  }

  /// <summary>
  /// Keeps (name, role) pairs whose name is not yet in knownSet, so systems reached only through
  /// roles are added once beside the declared ones.
  /// </summary>
  [global::System.Serializable]
  internal sealed class UnknownSystemFilter : FSharpFunc<Tuple<string, RelativeSystemRole>, bool>
  {
    public FSharpSet<string> knownSet;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal UnknownSystemFilter(FSharpSet<string> knownSet)
    {
      this.knownSet = knownSet;
    }

    public override bool Invoke(Tuple<string, RelativeSystemRole> tupledArg)
    {
      string sysName = tupledArg.Item1;
      // F# Set membership uses ordinal string comparison, so names differing only in case count as
      // different systems; an empty knownSet keeps every pair.
      return !SetModule.Contains<string>(sysName, this.knownSet);
    }
  }

  /// <summary>
  /// Gives a system that has no declaration the same triple shape as a declared one, with the
  /// declaration option left as None.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AddEmptyDeclOption : FSharpFunc<Tuple<string, SystemKind>, Tuple<string, SystemKind, FSharpOption<SystemDecl>>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal AddEmptyDeclOption()
    {
    }

    public override Tuple<string, SystemKind, FSharpOption<SystemDecl>> Invoke(Tuple<string, SystemKind> tupledArg)
    {
      string sysName = tupledArg.Item1;
      SystemKind kind = tupledArg.Item2;
      // A null FSharpOption is F# None; hasPhysicalIoForSystemIndexed and
      // buildSystemDeclaredVarAndObserveIoEntries receive this None for such systems.
      return new Tuple<string, SystemKind, FSharpOption<SystemDecl>>(sysName, kind, (FSharpOption<SystemDecl>)null);
    }

    internal static readonly AasType2Model.AddEmptyDeclOption Instance;

    static AddEmptyDeclOption()
    {
      AasType2Model.AddEmptyDeclOption.Instance = new AasType2Model.AddEmptyDeclOption();
    }
  }

  /// <summary>
  /// Picks the name from a system triple, for example to sort or deduplicate the triples by name.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SystemEntryNameSelector : FSharpFunc<Tuple<string, SystemKind, FSharpOption<SystemDecl>>, string>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SystemEntryNameSelector()
    {
    }

    public override string Invoke(Tuple<string, SystemKind, FSharpOption<SystemDecl>> tupledArg)
    {
      return tupledArg.Item1;
    }

    internal static readonly AasType2Model.SystemEntryNameSelector Instance;

    static SystemEntryNameSelector()
    {
      AasType2Model.SystemEntryNameSelector.Instance = new AasType2Model.SystemEntryNameSelector();
    }
  }

  /// <summary>
  /// Turns one system triple into the system's name paired with the IO bindings it exposes, kept as
  /// a pair so the name stays attached to its list.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SystemIoBindingLoader : FSharpFunc<Tuple<string, SystemKind, FSharpOption<SystemDecl>>, Tuple<string, FSharpList<IoBindingEntry>>>
  {
    public global::Melronor.Ir.ControlProjectIr ir;
    public AasType2Model.IrSystemIndex irIdx;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SystemIoBindingLoader(global::Melronor.Ir.ControlProjectIr ir, AasType2Model.IrSystemIndex irIdx)
    {
      this.ir = ir;
      this.irIdx = irIdx;
    }

    public override Tuple<string, FSharpList<IoBindingEntry>> Invoke(Tuple<string, SystemKind, FSharpOption<SystemDecl>> tupledArg)
    {
      string sysName = tupledArg.Item1;
      FSharpOption<SystemDecl> decl = tupledArg.Item3;
      FSharpList<IoBindingEntry> raw;
      FSharpList<IoBindingEntry> found = FSharpList<IoBindingEntry>.Empty;
      // found is set to the empty list first; the owner index is keyed by system name.
      bool flag = this.irIdx.IoBindingOwnerIndex.TryGetValue(sysName, out found);
      if (flag)
      {
        // On a hit, raw is the list stored for this owner; on a miss, raw is the empty list rather
        // than whatever TryGetValue left in found.
        raw = found;
      }
      else
      {
        raw = FSharpList<IoBindingEntry>.Empty;
      }
      // The same check as PhysicalIoPredicate: a system without physical IO gets an empty list,
      // even if the owner index holds bindings for it.
      bool flag2 = AasType2Model.hasPhysicalIoForSystemIndexed(this.irIdx, sysName, decl);
      FSharpList<IoBindingEntry> result;
      if (flag2)
      {
        // Only the real bindings from the owner index pass this filter before declared variable
        // and observe entries are merged in.
        FSharpList<IoBindingEntry> real = AasType2Model.filterRealIoBindingsForPoolIndexed(this.irIdx, raw);
        FSharpList<IoBindingEntry> declared = AasType2Model.buildSystemDeclaredVarAndObserveIoEntries(FSharpOption<AasType2Model.IrSystemIndex>.Some(this.irIdx), sysName, decl, this.ir);
        // The merged list combines the filtered work bindings with the entries built from the
        // declaration; with a None declaration the builder gets None as well.
        result = AasType2Model.mergeRealWorkAndDeclaredIoBindings(real, declared);
      }
      else
      {
        result = FSharpList<IoBindingEntry>.Empty;
      }
      return new Tuple<string, FSharpList<IoBindingEntry>>(sysName, result);
    }
  }

  /// <summary>
  /// Drops the system name from a (name, bindings) pair, leaving the binding list, for example for
  /// concatenating all lists.
  /// </summary>
  [global::System.Serializable]
  internal sealed class IoBindingListSelector : FSharpFunc<Tuple<string, FSharpList<IoBindingEntry>>, FSharpList<IoBindingEntry>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IoBindingListSelector()
    {
    }

    public override FSharpList<IoBindingEntry> Invoke(Tuple<string, FSharpList<IoBindingEntry>> tupledArg)
    {
      return tupledArg.Item2;
    }

    internal static readonly AasType2Model.IoBindingListSelector Instance;

    static IoBindingListSelector()
    {
      AasType2Model.IoBindingListSelector.Instance = new AasType2Model.IoBindingListSelector();
    }
  }

  /// <summary>
  /// Keeps only system triples for which hasPhysicalIoForSystemIndexed holds, based on the index
  /// and the optional declaration.
  /// </summary>
  [global::System.Serializable]
  internal sealed class PhysicalIoPredicate : FSharpFunc<Tuple<string, SystemKind, FSharpOption<SystemDecl>>, bool>
  {
    public AasType2Model.IrSystemIndex irIdx;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PhysicalIoPredicate(AasType2Model.IrSystemIndex irIdx)
    {
      this.irIdx = irIdx;
    }

    public override bool Invoke(Tuple<string, SystemKind, FSharpOption<SystemDecl>> tupledArg)
    {
      string sysName = tupledArg.Item1;
      FSharpOption<SystemDecl> decl = tupledArg.Item3;
      return AasType2Model.hasPhysicalIoForSystemIndexed(this.irIdx, sysName, decl);
    }
  }

  /// <summary>
  /// Decides whether a system triple counts as active, and the rule depends on the language version
  /// string.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ActiveSystemPredicate : FSharpFunc<Tuple<string, SystemKind, FSharpOption<SystemDecl>>, bool>
  {
    public global::Melronor.Ir.ControlProjectIr ir;
    public string langVer;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ActiveSystemPredicate(global::Melronor.Ir.ControlProjectIr ir, string langVer)
    {
      this.ir = ir;
      this.langVer = langVer;
    }

    public override bool Invoke(Tuple<string, SystemKind, FSharpOption<SystemDecl>> tupledArg)
    {
      string sysName = tupledArg.Item1;
      SystemKind kind = tupledArg.Item2;
      bool result;
      // For "ds2/v2" (exact, case-sensitive) the project's ActiveSystems list decides and the kind
      // in the triple is ignored; any other version trusts the kind.
      bool flag = string.Equals(this.langVer, "ds2/v2");
      if (flag)
      {
        FSharpList<string> activeSystems = this.ir.ActiveSystems;
        // Example: under "ds2/v2" a triple ("A", PassiveSystem, None) is active if "A" is listed
        // in ir.ActiveSystems.
        result = AasType2Model.ContainsSystemName<string>(sysName, sysName, activeSystems);
      }
      else
      {
        SystemKind activeSystem = SystemKind.ActiveSystem;
        // Generic structural equality on the kind, so only a triple marked ActiveSystem passes
        // outside "ds2/v2".
        result = kind.Equals(activeSystem, LanguagePrimitives.GenericEqualityComparer);
      }
      return result;
    }
  }

  /// <summary>
  /// Returns the option it receives unchanged, None staying None, where a mapping function is
  /// required but nothing should change.
  /// </summary>
  [global::System.Serializable]
  internal sealed class IdentityOptionFunc2 : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IdentityOptionFunc2()
    {
    }

    public override FSharpOption<string> Invoke(FSharpOption<string> x)
    {
      return x;
    }

    internal static readonly AasType2Model.IdentityOptionFunc2 Instance;

    static IdentityOptionFunc2()
    {
      AasType2Model.IdentityOptionFunc2.Instance = new AasType2Model.IdentityOptionFunc2();
    }
  }

  [global::System.Serializable]
  internal sealed partial class ActiveNameSelector : OptimizedClosures.FSharpFunc<int, Tuple<string, SystemKind, FSharpOption<SystemDecl>>, FSharpOption<string>>
  {
    /// <summary>
    /// Takes an index and a system triple in one call, through the optimized two-argument form, and
    /// yields an optional system name; it carries the project IR, the language version and the
    /// hasExplicitActive flag for that choice.
    /// </summary>
    public global::Melronor.Ir.ControlProjectIr ir;
    public string langVer;
    public bool hasExplicitActive;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ActiveNameSelector(global::Melronor.Ir.ControlProjectIr ir, string langVer, bool hasExplicitActive)
    {
      this.ir = ir;
      this.langVer = langVer;
      this.hasExplicitActive = hasExplicitActive;
    }
  }
}
