/*
 * These F# function objects help AasType2Model build the Asset Administration Shell submodels of
 * each system. SubmodelListBuilder takes one shell tuple and returns its submodels in a fixed
 * order: a nameplate always, plus an interface description and a mapping configuration when the
 * system has physical I/O. BindingElementMapper builds one interface-description port per binding,
 * and AidElementFactory builds one relation per binding. Both name the port with the same
 * makeScopedIdShort("Port", QualifiedId) call, so the relation's first key path lands on the port.
 * The remaining classes pick fields out of the shared seven-field shell tuple, filter elements by
 * idShort, re-point submodel references, or apply curried printf formatters one argument at a
 * time.
 */
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;

namespace Melronor.Aas;

public static partial class AasType2Model {
  internal sealed partial class BindingElementMapper : FSharpFunc<IoBindingEntry, AasElementNode> {
    public override AasElementNode Invoke(IoBindingEntry b) {
      string idShort = AasType2Model.makeScopedIdShort("Port", b.QualifiedId);
      string dataType = AasType2Model.resolveAidWoTDataType(ir, irIdx, b);
      // The href embeds the QualifiedId as an OPC UA string NodeId in namespace 2. For example,
      // QualifiedId "Line1.Valve" gives "/?id=ns=2;s=Line1.Valve".
      string href = "/?id=ns=2;s=" + b.QualifiedId;
      FSharpList<AasElementNode> securityItems = FSharpList<AasElementNode>.Cons(AasElementNode.NewAasRefFull("nosec_sc", null, null, "ModelReference", null, nosecRefKeys), FSharpList<AasElementNode>.Empty);
      // The semantic id and the second semantic reference are both the W3C WoT Thing Description
      // hasSecurityConfiguration term, and the list's items are ReferenceElements.
      AasElementNode security = AasElementNode.NewAasSml("security", FSharpOption<string>.Some("Security Configuration"), FSharpOption<string>.Some("https://www.w3.org/2019/wot/td#hasSecurityConfiguration"), FSharpList<Tuple<string, string, string>>.Empty, true, FSharpOption<string>.Some("https://www.w3.org/2019/wot/td#hasSecurityConfiguration"), "ReferenceElement", null, securityItems);
      AasElementNode forms = AasElementNode.NewAasSmc("forms", FSharpOption<string>.Some("Property Form"), ListModule.OfArray(new AasElementNode[] {
        AasElementNode.NewAasProp("href", null, AasValueType.XsString, href, false),
        security
      }));
      // The collection's idShort is the scoped port name that AidElementFactory puts as the last
      // key of its first reference, so renaming it here breaks those relations. "observable" is
      // always "true", and the value of "type" comes from the WoT type resolution above.
      return AasElementNode.NewAasSmc(idShort, FSharpOption<string>.Some(b.QualifiedId), ListModule.OfArray(new AasElementNode[] {
        AasElementNode.NewAasProp("key", null, AasValueType.XsString, b.QualifiedId, true),
        AasElementNode.NewAasProp("title", null, AasValueType.XsString, b.WorkId, true),
        AasElementNode.NewAasProp("type", null, AasValueType.XsString, dataType, true),
        AasElementNode.NewAasProp("observable", null, AasValueType.XsBoolean, "true", true),
        forms
      }));
    }
  }
  internal sealed partial class AidElementFactory : OptimizedClosures.FSharpFunc<int, Tuple<IoBindingEntry, string, int>, AasElementNode> {
    /// <summary>
    /// The id of the interface description submodel. It becomes the Submodel key at the root of
    /// every relation's first reference.
    /// </summary>
    public string aidId;
    [System.Diagnostics.DebuggerNonUserCode]
    internal AidElementFactory(string aidId) {
      this.aidId = aidId;
    }
    /// <summary>
    /// Relates the binding's interface-description property (first) to its port in the
    /// IoPortBindings list of the sequence submodel (second).
    /// </summary>
    public override AasElementNode Invoke(int i, Tuple<IoBindingEntry, string, int> tupledArg) {
      IoBindingEntry b = tupledArg.Item1;
      string seqSmId = tupledArg.Item2;
      int portIdx = tupledArg.Item3;
      // Key path to the port inside the interface description: Submodel aidId, then
      // Interface_OpcUaPlc, InteractionMetadata, properties, and finally the scoped port
      // collection. The fixed middle segments must match the nesting under which that submodel
      // places its ports.
      FSharpList<Tuple<string, string>> firstKeys = ListModule.OfArray(new[] {
        Tuple.Create("Submodel", aidId),
        Tuple.Create("SubmodelElementCollection", "Interface_OpcUaPlc"),
        Tuple.Create("SubmodelElementCollection", "InteractionMetadata"),
        Tuple.Create("SubmodelElementCollection", "properties"),
        Tuple.Create("SubmodelElementCollection", AasType2Model.makeScopedIdShort("Port", b.QualifiedId))
      });
      // Key path into the sequence submodel: Submodel seqSmId, then the IoPortBindings list, then
      // the entry addressed by its index. List entries are keyed by position, so portIdx 3 yields
      // the key value "3".
      FSharpList<Tuple<string, string>> secondKeys = ListModule.OfArray(new[] {
        Tuple.Create("Submodel", seqSmId),
        Tuple.Create("SubmodelElementList", "IoPortBindings"),
        Tuple.Create("SubmodelElementCollection", portIdx.ToString(System.Globalization.CultureInfo.InvariantCulture))
      });
      // The relation's idShort is "Rel_" plus i, for example "Rel_0". Names stay distinct only if
      // the caller passes a different i for each binding.
      return AasElementNode.NewAasRel("Rel_" + i.ToString(System.Globalization.CultureInfo.InvariantCulture), FSharpOption<string>.Some(b.QualifiedId), FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingSourceSinkRelation"), firstKeys, secondKeys);
    }
  }
  /// <summary>
  /// The WoT data type of a binding's port: the (type, address) pairs of the scoped observes and
  /// variables the binding stands for, plus the binding's own addresses, resolved by
  /// ResolveTypeFromPairs; "boolean" when none of them names a kind.
  /// </summary>
  internal static string resolveAidWoTDataType(ControlProjectIr ir, IrSystemIndex irIdx, IoBindingEntry b) {
    // Keeps the observes that ScopedObserveBindingMatch accepts for this binding and turns each
    // into (TypeName, address), using "" when the declaration has no address.
    FSharpList<Tuple<string, string>> observePairs = ListModule.Map(FuncConvert.FromFunc<IrScopedObserve, Tuple<string, string>>(o => Tuple.Create(o.Declaration.TypeName, Operators.DefaultArg(o.Declaration.AddressOpt, ""))), ListModule.Filter(new ScopedObserveBindingMatch(b), ir.Observes));
    // Does the same for variables, through ScopedVariableBindingMatch.
    FSharpList<Tuple<string, string>> variablePairs = ListModule.Map(FuncConvert.FromFunc<IrScopedVariable, Tuple<string, string>>(v => Tuple.Create(v.Declaration.TypeName, Operators.DefaultArg(v.Declaration.AddressOpt, ""))), ListModule.Filter(new ScopedVariableBindingMatch(b), ir.Variables));
    // The binding's own sensor input and actuator output addresses are added with an empty type
    // name, so they contribute only addresses.
    FSharpList<Tuple<string, string>> addressPairs = ListModule.OfArray(new[] { Tuple.Create("", b.SensorInputAddress), Tuple.Create("", b.ActuatorOutputAddress) });
    // ResolveTypeFromPairs receives one list in this order: observe pairs, then variable pairs,
    // then the two address pairs.
    FSharpOption<string> kind = ResolveTypeFromPairs(Operators.op_Append(observePairs, Operators.op_Append(variablePairs, addressPairs)));
    // An F# None option is null at runtime, so a null result means no kind was found and the port
    // falls back to "boolean".
    return (object)kind != null ? kind.Value : "boolean";
  }
  /// <summary>
  /// Turns a binding into the (binding, sequence submodel id, port index) triple that
  /// AidElementFactory takes as its second argument.
  /// </summary>
  internal sealed class PortCoordLookup : FSharpFunc<IoBindingEntry, FSharpOption<Tuple<IoBindingEntry, string, int>>> {
    /// <summary>
    /// Maps a binding's QualifiedId to the (sequence submodel id, port index) pair that locates its
    /// entry in IoPortBindings.
    /// </summary>
    public FSharpMap<string, Tuple<string, int>> portCoordByQualifiedId;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PortCoordLookup(FSharpMap<string, Tuple<string, int>> portCoordByQualifiedId) {
      this.portCoordByQualifiedId = portCoordByQualifiedId;
    }
    public override FSharpOption<Tuple<IoBindingEntry, string, int>> Invoke(IoBindingEntry b) {
      FSharpOption<Tuple<string, int>> coord = MapModule.TryFind<string, Tuple<string, int>>(b.QualifiedId, portCoordByQualifiedId);
      // A binding without a coordinate gives None (null). PortCoordFilter keeps exactly those
      // bindings for which this returns Some.
      if ((object)coord == null) {
        return null;
      }
      Tuple<string, int> entry = coord.Value;
      return FSharpOption<Tuple<IoBindingEntry, string, int>>.Some(new Tuple<IoBindingEntry, string, int>(b, entry.Item1, entry.Item2));
    }
  }
  /// <summary>
  /// Returns the sixth field, the boolean, of the shell tuple. It ignores every other field.
  /// </summary>
  internal sealed class ShellFlagSelector : FSharpFunc<Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal ShellFlagSelector() {
    }
    public override bool Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg) {
      AasShellDoc shellDoc = tupledArg.Item1;
      string tgtName = tupledArg.Item2;
      string tgtBuildingIdSanitized = tupledArg.Item3;
      string submodelIdShort = tupledArg.Item4;
      string submodelName = tupledArg.Item5;
      bool flag = tupledArg.Item6;
      AasSubmodelDoc submodelDoc = tupledArg.Item7;
      return flag;
    }
    /// <summary>
    /// The class is stateless, so one shared instance serves every call.
    /// </summary>
    internal static readonly ShellFlagSelector FlagSelectorInstance = new ShellFlagSelector();
  }
  /// <summary>
  /// Returns the negation of the shell tuple's sixth field. It is the complement of
  /// ShellFlagSelector for splitting shells by that flag.
  /// </summary>
  internal sealed class ShellFlagNegator : FSharpFunc<Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal ShellFlagNegator() {
    }
    public override bool Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg) {
      AasShellDoc shellDoc = tupledArg.Item1;
      string tgtName = tupledArg.Item2;
      string tgtBuildingIdSanitized = tupledArg.Item3;
      string submodelIdShort = tupledArg.Item4;
      string submodelName = tupledArg.Item5;
      bool flag = tupledArg.Item6;
      AasSubmodelDoc submodelDoc = tupledArg.Item7;
      return !flag;
    }
    internal static readonly ShellFlagNegator FlagNegatorInstance = new ShellFlagNegator();
  }
  /// <summary>
  /// Projects the shell document, the first field, out of the shell tuple.
  /// </summary>
  internal sealed class ShellDocSelector3 : FSharpFunc<Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>, AasShellDoc> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal ShellDocSelector3() {
    }
    public override AasShellDoc Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg) {
      AasShellDoc shellDoc = tupledArg.Item1;
      string tgtName = tupledArg.Item2;
      string tgtBuildingIdSanitized = tupledArg.Item3;
      string submodelIdShort = tupledArg.Item4;
      string submodelName = tupledArg.Item5;
      bool flag = tupledArg.Item6;
      AasSubmodelDoc submodelDoc = tupledArg.Item7;
      return shellDoc;
    }
    internal static readonly ShellDocSelector3 ShellDocSelectorInstance = new ShellDocSelector3();
  }
  /// <summary>
  /// Projects the submodel document, the seventh field, out of the shell tuple.
  /// </summary>
  internal sealed class SubmodelDocSelector2 : FSharpFunc<Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>, AasSubmodelDoc> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal SubmodelDocSelector2() {
    }
    public override AasSubmodelDoc Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg) {
      AasShellDoc shellDoc = tupledArg.Item1;
      string tgtName = tupledArg.Item2;
      string tgtBuildingIdSanitized = tupledArg.Item3;
      string submodelIdShort = tupledArg.Item4;
      string submodelName = tupledArg.Item5;
      bool flag = tupledArg.Item6;
      AasSubmodelDoc submodelDoc = tupledArg.Item7;
      return submodelDoc;
    }
    internal static readonly SubmodelDocSelector2 SubmodelDocSelectorInstance = new SubmodelDocSelector2();
  }
  /// <summary>
  /// Second stage of a curried two-string format: it passes the second argument to the function
  /// that already holds the first.
  /// </summary>
  internal sealed class CurriedStringApplier3 : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> wrappedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringApplier3(FSharpFunc<string, string> wrappedFunc) {
      this.wrappedFunc = wrappedFunc;
    }
    public override string Invoke(string arg20) {
      return wrappedFunc.Invoke(arg20);
    }
  }
  /// <summary>
  /// Adapts a curried printf function for InvokeFast. Invoke applies the first string and wraps the
  /// remaining one-argument function in CurriedStringApplier3, so InvokeFast(applier, a, b) gives
  /// the fully formatted string.
  /// </summary>
  internal sealed class StringPairApplier : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringPairApplier(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc) {
      this.wrappedFunc = wrappedFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> inner = wrappedFunc.Invoke(arg10);
      return new CurriedStringApplier3(inner);
    }
  }
  /// <summary>
  /// Keeps only bindings whose QualifiedId has a port coordinate, so the interface description and
  /// the mapping configuration list only ports that have an IoPortBindings entry.
  /// </summary>
  internal sealed class PortCoordFilter : FSharpFunc<IoBindingEntry, bool> {
    public FSharpMap<string, Tuple<string, int>> portCoordByQualifiedId;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PortCoordFilter(FSharpMap<string, Tuple<string, int>> portCoordByQualifiedId) {
      this.portCoordByQualifiedId = portCoordByQualifiedId;
    }
    public override bool Invoke(IoBindingEntry b) {
      return MapModule.ContainsKey<string, Tuple<string, int>>(b.QualifiedId, portCoordByQualifiedId);
    }
  }
  /// <summary>
  /// Same forwarding stage as CurriedStringApplier3, paired with StringPairApplierB to build the
  /// interface description id.
  /// </summary>
  internal sealed class CurriedStringApplierB2 : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> wrappedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringApplierB2(FSharpFunc<string, string> wrappedFunc) {
      this.wrappedFunc = wrappedFunc;
    }
    public override string Invoke(string arg20) {
      return wrappedFunc.Invoke(arg20);
    }
  }
  /// <summary>
  /// Applies the first string of the interface description id format and returns
  /// CurriedStringApplierB2 for the second.
  /// </summary>
  internal sealed class StringPairApplierB : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringPairApplierB(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc) {
      this.wrappedFunc = wrappedFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> inner = wrappedFunc.Invoke(arg10);
      return new CurriedStringApplierB2(inner);
    }
  }
  /// <summary>
  /// Forwarding stage paired with StringPairApplierC for the mapping configuration id.
  /// </summary>
  internal sealed class CurriedStringApplierC2 : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> wrappedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringApplierC2(FSharpFunc<string, string> wrappedFunc) {
      this.wrappedFunc = wrappedFunc;
    }
    public override string Invoke(string arg20) {
      return wrappedFunc.Invoke(arg20);
    }
  }
  /// <summary>
  /// Applies the first string of the mapping configuration id format and returns
  /// CurriedStringApplierC2 for the second.
  /// </summary>
  internal sealed class StringPairApplierC : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringPairApplierC(FSharpFunc<string, FSharpFunc<string, string>> wrappedFunc) {
      this.wrappedFunc = wrappedFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> inner = wrappedFunc.Invoke(arg10);
      return new CurriedStringApplierC2(inner);
    }
  }
  /// <summary>
  /// Produces the list of generated submodels for one shell tuple, using maps captured once when
  /// the builder is created.
  /// </summary>
  internal sealed class SubmodelListBuilder : FSharpFunc<Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>, FSharpList<AasSubmodelDoc>> {
    public ControlProjectIr ir;
    public IrSystemIndex irIdx;
    /// <summary>
    /// Bindings owned by each active system, keyed by system name.
    /// </summary>
    public FSharpMap<string, FSharpList<IoBindingEntry>> activeOwnedBindingsMap;
    /// <summary>
    /// Per-system physical I/O flags, passed to HasPhysicalIo.
    /// </summary>
    public FSharpMap<string, bool> activeHasPhysIoMap;
    public FSharpMap<string, Tuple<string, int>> portCoordByQualifiedId;
    [System.Diagnostics.DebuggerNonUserCode]
    internal SubmodelListBuilder(ControlProjectIr ir, AasType2Model.IrSystemIndex irIdx, FSharpMap<string, FSharpList<IoBindingEntry>> activeOwnedBindingsMap, FSharpMap<string, bool> activeHasPhysIoMap, FSharpMap<string, Tuple<string, int>> portCoordByQualifiedId) {
      this.ir = ir;
      this.irIdx = irIdx;
      this.activeOwnedBindingsMap = activeOwnedBindingsMap;
      this.activeHasPhysIoMap = activeHasPhysIoMap;
      this.portCoordByQualifiedId = portCoordByQualifiedId;
    }
    public override FSharpList<AasSubmodelDoc> Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg) {
      AasShellDoc shellDoc = tupledArg.Item1;
      string tgtName = tupledArg.Item2;
      string tgtBuildingIdSanitized = tupledArg.Item3;
      string submodelIdShort = tupledArg.Item4;
      string submodelName = tupledArg.Item5;
      bool flag = tupledArg.Item6;
      AasSubmodelDoc submodelDoc = tupledArg.Item7;
      string idHash;
      // A sanitized id of 16 or more characters gives a 12-character idHash taken from index 4; a
      // shorter id is used whole. For example, a 20-character id gives characters 4 to 15.
      // Substring cannot go out of range here, because 4 + 12 is at most 16.
      if (tgtBuildingIdSanitized.Length >= 16) {
        idHash = tgtBuildingIdSanitized.Substring(4, 12);
      } else {
        idHash = tgtBuildingIdSanitized;
      }
      // The system segment is the first variable part of all three URNs.
      string sysSegment = AasType2Model.makeUrnSegment("System", tgtName);
      FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:nameplate:%s:%s"));
      // Formats "urn:melronor:aas:nameplate:%s:%s" with sysSegment and the full sanitized id, not
      // idHash.
      string nmId = FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new StringPairApplier(format), sysSegment, tgtBuildingIdSanitized);
      // The nameplate takes the shell's globalAssetIdValue and the shortened idHash.
      AasSubmodelDoc nameplateSm = AasType2Model.CreateNameplateSubmodel(nmId, shellDoc.globalAssetIdValue, tgtName, idHash);
      PortCoordFilter predicate = new PortCoordFilter(portCoordByQualifiedId);
      FSharpOption<FSharpList<IoBindingEntry>> ownedOpt = MapModule.TryFind<string, FSharpList<IoBindingEntry>>(tgtName, activeOwnedBindingsMap);
      // A system with no entry in the owned-bindings map gets an empty list instead of failing,
      // which yields submodels without ports.
      FSharpList<IoBindingEntry> owned = (object)ownedOpt != null ? ownedOpt.Value : FSharpList<IoBindingEntry>.Empty;
      FSharpList<IoBindingEntry> bindings = ListModule.Filter<IoBindingEntry>(predicate, owned);
      // Only systems that HasPhysicalIo reports as having physical I/O get the interface description and
      // mapping configuration; every other system gets the nameplate alone.
      if (AasType2Model.HasPhysicalIo(activeHasPhysIoMap, tgtName)) {
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:aid:%s:%s"));
        // The interface description id follows the same two-part pattern under "aid".
        string aidId = FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new StringPairApplierB(format), sysSegment, tgtBuildingIdSanitized);
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:%s:%s:AssetInterfacesMappingConfiguration"));
        // The mapping configuration id puts both parts before the fixed
        // AssetInterfacesMappingConfiguration suffix.
        string assetMapId = FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new StringPairApplierC(format), sysSegment, tgtBuildingIdSanitized);
        AasSubmodelDoc physSm = AasType2Model.CreateInterfaceDescriptionSubmodel(ir, irIdx, aidId, tgtName, bindings);
        // The mapping configuration receives aidId so its relations can address ports inside the
        // interface description built just above. It also receives the same filtered bindings, so
        // both submodels cover the same ports.
        AasSubmodelDoc mapSm = AasType2Model.CreateMappingConfigurationSubmodel(assetMapId, aidId, portCoordByQualifiedId, bindings);
        // The order is nameplate, then interface description, then mapping configuration.
        return FSharpList<AasSubmodelDoc>.Cons(nameplateSm, FSharpList<AasSubmodelDoc>.Cons(physSm, FSharpList<AasSubmodelDoc>.Cons(mapSm, FSharpList<AasSubmodelDoc>.Empty)));
      }
      return FSharpList<AasSubmodelDoc>.Cons(nameplateSm, FSharpList<AasSubmodelDoc>.Empty);
    }
  }
  internal sealed class ShellFlagProbe : FSharpFunc<Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal ShellFlagProbe() {
    }
    public override bool Invoke(Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc> tupledArg) {
      AasShellDoc shellDoc = tupledArg.Item1;
      string tgtName = tupledArg.Item2;
      string tgtBuildingIdSanitized = tupledArg.Item3;
      string submodelIdShort = tupledArg.Item4;
      string submodelName = tupledArg.Item5;
      bool flag = tupledArg.Item6;
      AasSubmodelDoc submodelDoc = tupledArg.Item7;
      return flag;
    }
    internal static readonly ShellFlagProbe FlagProbeInstance = new ShellFlagProbe();
  }
  internal sealed partial class SystemRefElementBuilder : FSharpFunc<IoBindingEntry, AasElementNode> {
    /// <summary>
    /// Project IR passed to resolveIoBindingOwnerSystem.
    /// </summary>
    public ControlProjectIr ir;
    /// <summary>
    /// System names used to resolve which system owns a binding.
    /// </summary>
    public FSharpList<string> allSysNames;
    public HashSet<string> allSysSet;
    public IrSystemIndex irIdx;
    /// <summary>
    /// Sequence reference index per system name. It supplies the submodel id and work coordinates
    /// for the port mapper.
    /// </summary>
    public FSharpMap<string, AasType2Model.SystemSeqRefIndex> refIndexBySysNameLean;
    [System.Diagnostics.DebuggerNonUserCode]
    internal SystemRefElementBuilder(ControlProjectIr ir, FSharpList<string> allSysNames, HashSet<string> allSysSet, AasType2Model.IrSystemIndex irIdx, FSharpMap<string, AasType2Model.SystemSeqRefIndex> refIndexBySysNameLean) {
      this.ir = ir;
      this.allSysNames = allSysNames;
      this.allSysSet = allSysSet;
      this.irIdx = irIdx;
      this.refIndexBySysNameLean = refIndexBySysNameLean;
    }
    /// <summary>
    /// Builds the port of one binding against its owner system's own sequence submodel.
    /// </summary>
    public override AasElementNode Invoke(IoBindingEntry b) {
      // The port always refers to the owning system's sequence submodel, not to the submodel
      // currently being built.
      string owner = AasType2Model.resolveIoBindingOwnerSystem(allSysNames, ir, b);
      FSharpOption<AasType2Model.SystemSeqRefIndex> refIdx = MapModule.TryFind(owner, refIndexBySysNameLean);
      // When the owner has no reference index, the mapper gets an empty submodel id and an empty
      // coordinate map, so the port is still built but without sequence coordinates.
      if (refIdx == null) {
        return new AasType2Model.IoBindingElementMapper("", MapModule.Empty<string, Tuple<int, int, bool>>()).Invoke(b);
      }
      // Otherwise the mapper gets the owner's sequence submodel id and its workCoordsByRef2 map.
      return new AasType2Model.IoBindingElementMapper(refIdx.Value.submodelId, refIdx.Value.workCoordsByRef2).Invoke(b);
    }
  }
  /// <summary>
  /// Matches the IoPortBindings element by exact, case-sensitive idShort.
  /// </summary>
  internal sealed class IoPortBindingsMatcher : FSharpFunc<AasElementNode, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal IoPortBindingsMatcher() {
    }
    public override bool Invoke(AasElementNode n) {
      return string.Equals(n.IdShort, "IoPortBindings");
    }
    internal static readonly IoPortBindingsMatcher IoPortBindingsMatcherInstance = new IoPortBindingsMatcher();
  }
  /// <summary>
  /// Re-points each submodel reference in an element from oldSmId to repoSeqSmId, using
  /// rewriteElementSubmodelRef.
  /// </summary>
  internal sealed class SubmodelRefRewriter2 : FSharpFunc<AasElementNode, AasElementNode> {
    public string repoSeqSmId;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string oldSmId;
    [System.Diagnostics.DebuggerNonUserCode]
    internal SubmodelRefRewriter2(string repoSeqSmId, string oldSmId) {
      this.repoSeqSmId = repoSeqSmId;
      this.oldSmId = oldSmId;
    }
    public override AasElementNode Invoke(AasElementNode el) {
      return AasType2Model.rewriteElementSubmodelRef(oldSmId, repoSeqSmId, el);
    }
  }
  /// <summary>
  /// Complement of IoPortBindingsMatcher: it keeps every element except IoPortBindings.
  /// </summary>
  internal sealed class IoPortBindingsExcluder : FSharpFunc<AasElementNode, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal IoPortBindingsExcluder() {
    }
    public override bool Invoke(AasElementNode n) {
      return !string.Equals(n.IdShort, "IoPortBindings");
    }
    internal static readonly IoPortBindingsExcluder IoPortBindingsExcluderInstance = new IoPortBindingsExcluder();
  }
  /// <summary>
  /// Replaces a system's IoPortBindings element whole with the combined node. Every other element
  /// has its references moved from this system's sequence submodel id to repoSeqSmId, so nothing
  /// keeps pointing at the per-system submodel.
  /// </summary>
  internal sealed class SubmodelRefReplacer : FSharpFunc<AasElementNode, AasElementNode> {
    public string repoSeqSmId;
    public AasElementNode allIoPortBindingsSmlNode;
    public AasSubmodelDoc sysSeqSm;
    [System.Diagnostics.DebuggerNonUserCode]
    internal SubmodelRefReplacer(string repoSeqSmId, AasElementNode allIoPortBindingsSmlNode, AasSubmodelDoc sysSeqSm) {
      this.repoSeqSmId = repoSeqSmId;
      this.allIoPortBindingsSmlNode = allIoPortBindingsSmlNode;
      this.sysSeqSm = sysSeqSm;
    }
    public override AasElementNode Invoke(AasElementNode node) {
      if (string.Equals(node.IdShort, "IoPortBindings")) {
        // The replacement node is returned as is, so rewriteElementSubmodelRef never sees it.
        return allIoPortBindingsSmlNode;
      }
      return AasType2Model.rewriteElementSubmodelRef(sysSeqSm.idValue, repoSeqSmId, node);
    }
  }
  /// <summary>
  /// Returns false for ControlArtifacts and UserAnnotations and true for all other elements, so a
  /// filter with it drops exactly those two.
  /// </summary>
  internal sealed class ControlArtifactsExcluder : FSharpFunc<AasElementNode, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal ControlArtifactsExcluder() {
    }
    public override bool Invoke(AasElementNode n) {
      if (!string.Equals(n.IdShort, "ControlArtifacts")) {
        return !string.Equals(n.IdShort, "UserAnnotations");
      }
      return false;
    }
    internal static readonly ControlArtifactsExcluder ControlArtifactsExcluderInstance = new ControlArtifactsExcluder();
  }
  /// <summary>
  /// Same reference rewrite as SubmodelRefRewriter2: it re-points references from oldSmId to
  /// repoSeqSmId.
  /// </summary>
  internal sealed class SubmodelRefUpdater : FSharpFunc<AasElementNode, AasElementNode> {
    public string repoSeqSmId;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string oldSmId;
    [System.Diagnostics.DebuggerNonUserCode]
    internal SubmodelRefUpdater(string repoSeqSmId, string oldSmId) {
      this.repoSeqSmId = repoSeqSmId;
      this.oldSmId = oldSmId;
    }
    public override AasElementNode Invoke(AasElementNode el) {
      return AasType2Model.rewriteElementSubmodelRef(oldSmId, repoSeqSmId, el);
    }
  }
  /// <summary>
  /// Forwards the last string argument to the function that already holds the earlier ones.
  /// </summary>
  internal sealed class CurriedStringWrapper : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> wrappedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringWrapper(FSharpFunc<string, string> wrappedFunc) {
      this.wrappedFunc = wrappedFunc;
    }
    public override string Invoke(string arg30) {
      return wrappedFunc.Invoke(arg30);
    }
  }
  internal sealed partial class BoundIntStringFunc : FSharpFunc<int, FSharpFunc<string, string>> {
    /// <summary>
    /// Curried function taking an int and then a string. This partial class applies the arguments
    /// in that order.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal BoundIntStringFunc(FSharpFunc<int, FSharpFunc<string, string>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
  }
}
