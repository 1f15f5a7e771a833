/*
 * Turns AST output and input specs into AAS submodel element collections, tests whether an IR call
 * spec touches physical I/O, and holds a record of lookup tables over IR works, declarations,
 * edges, bindings and mutexes. The two spec mappers build child properties in a fixed order. Each
 * one derives the collection's idShort from a base name plus the channel, or the base name twice
 * when there is no channel. It then passes the children through ensureUniqueSiblings. Most of the
 * small FSharpFunc subclasses are stateless predicates, projections or curried string stages, each
 * with one shared instance. IrSystemIndex keeps its tables by reference and builds equality and
 * hashing from per-field checks plus helpers on AasType2Model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas {
  public static partial class AasType2Model {
    /// <summary>
    /// Curried two-string function. Applying the first argument runs FirstStage and wraps the
    /// resulting one-argument function in a StringPassThroughClosure, and the second argument is
    /// then applied to that wrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CompareConditionFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      /// <summary>
      /// The curried function being wrapped; it is invoked once for each call to Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CompareConditionFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> firstStage) {
        this.FirstStage = firstStage;
      }
      /// <summary>
      /// Partial application builds a new wrapper object on every call, so two calls with the same
      /// input give distinct function instances.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string input) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = FirstStage.Invoke(input);
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> closure = new StringPassThroughClosure(inner);
        return closure;
      }
    }
    /// <summary>
    /// One-argument string function that forwards each call unchanged to SecondStage;
    /// CurriedStringAdapter wraps each partially applied stage in one of these.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, string> secondStage) {
        this.SecondStage = secondStage;
      }
      /// <summary>
      /// The result is whatever SecondStage returns, null included.
      /// </summary>
      public override string Invoke(string input) {
        return SecondStage.Invoke(input);
      }
    }
    /// <summary>
    /// Same curried shape as CompareConditionFormatter, but the partially applied stage is wrapped
    /// in a StringFuncAdapter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> firstStage) {
        this.FirstStage = firstStage;
      }
      /// <summary>
      /// Example: Invoke("a") evaluates FirstStage.Invoke("a") once; calling the returned adapter
      /// with "b" passes "b" straight to that stored result.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string input) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = FirstStage.Invoke(input);
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> closure = new StringFuncAdapter(inner);
        return closure;
      }
    }
    /// <summary>
    /// Maps one AstOutputSpec to a submodel element collection. It holds no state, so the single
    /// SharedOutputMapper instance serves every call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OutputSpecMapper : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.AstOutputSpec, AasElementNode> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OutputSpecMapper() {
      }
      /// <summary>
      /// Children come in this order: DataType, then Channel if set, then ValueExpr, then
      /// ReleaseValue and SafeValue, each if set. A null option is F#'s None, so an absent value
      /// adds no element.
      /// </summary>
      public override AasElementNode Invoke(Melronor.Core.AstOutputSpec o) {
        // The order of this list becomes the order of the children inside the collection.
        global::System.Collections.Generic.List<AasElementNode> elements = new global::System.Collections.Generic.List<AasElementNode>();
        elements.Add(AasType2Model.propStr("DataType", null, o.DataType));
        // The same ChannelOpt feeds three places: the Channel property here, the idShort suffix
        // and the second argument to NewAasSmc.
        global::Microsoft.FSharp.Core.FSharpOption<string> opt = o.ChannelOpt;
        string text;
        global::Microsoft.FSharp.Core.FSharpOption<string> someOpt;
        if (opt != null) {
          someOpt = opt;
          text = someOpt.Value;
          elements.Add(AasType2Model.propStr("Channel", null, text));
        }
        // ValueExpr is added unconditionally, between the optional Channel and the optional
        // release and safe values.
        elements.Add(AasType2Model.propStr("ValueExpr", null, o.ValueExpr));
        // The local opt is reused for each optional field, and each branch reads it right after it
        // is reassigned.
        opt = o.ReleaseValueOpt;
        if (opt != null) {
          someOpt = opt;
          text = someOpt.Value;
          elements.Add(AasType2Model.propStr("ReleaseValue", null, text));
        }
        opt = o.SafeValueOpt;
        if (opt != null) {
          someOpt = opt;
          text = someOpt.Value;
          elements.Add(AasType2Model.propStr("SafeValue", null, text));
        }
        // Uses the channel name, or the literal "Output" when ChannelOpt is None. Example: Some
        // "Ch2" gives makeScopedIdShort("Output", "Ch2"), while None gives
        // makeScopedIdShort("Output", "Output").
        text = global::Microsoft.FSharp.Core.Operators.DefaultArg<string>(o.ChannelOpt, "Output");
        opt = o.ChannelOpt;
        // Copies the mutable list into an immutable F# list, keeping the same order.
        FSharpList<AasElementNode> children = SeqModule.ToList<AasElementNode>(elements);
        // The raw ChannelOpt, not the defaulted text, goes in as the collection's second argument,
        // so None stays None there.
        return AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("Output", text), opt, AasType2Model.ensureUniqueSiblings(children));
      }
      /// <summary>
      /// Single shared instance; safe to reuse because the mapper has no fields.
      /// </summary>
      internal static readonly AasType2Model.OutputSpecMapper SharedOutputMapper = new AasType2Model.OutputSpecMapper();
    }
    /// <summary>
    /// Input counterpart of OutputSpecMapper: its children are DataType, an optional Channel and
    /// Condition, and its default name is "Input".
    /// </summary>
    [global::System.Serializable]
    internal sealed class InputSpecMapper : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.AstInputSpec, AasElementNode> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal InputSpecMapper() {
      }
      /// <summary>
      /// Three children at most, and only Channel can be missing.
      /// </summary>
      public override AasElementNode Invoke(Melronor.Core.AstInputSpec i) {
        global::System.Collections.Generic.List<AasElementNode> elements = new global::System.Collections.Generic.List<AasElementNode>();
        elements.Add(AasType2Model.propStr("DataType", null, i.DataType));
        global::Microsoft.FSharp.Core.FSharpOption<string> opt = i.ChannelOpt;
        string text;
        global::Microsoft.FSharp.Core.FSharpOption<string> someOpt;
        if (opt != null) {
          someOpt = opt;
          text = someOpt.Value;
          elements.Add(AasType2Model.propStr("Channel", null, text));
        }
        // Condition is always added, as the text formatInputCondition produces, after the optional
        // Channel.
        elements.Add(AasType2Model.propStr("Condition", null, AasType2Model.formatInputCondition(i.Condition)));
        // Example: ChannelOpt None yields makeScopedIdShort("Input", "Input"), while Some "X1"
        // yields makeScopedIdShort("Input", "X1").
        text = global::Microsoft.FSharp.Core.Operators.DefaultArg<string>(i.ChannelOpt, "Input");
        opt = i.ChannelOpt;
        FSharpList<AasElementNode> children = SeqModule.ToList<AasElementNode>(elements);
        // As with outputs, the collection receives the undefaulted ChannelOpt and the children
        // after ensureUniqueSiblings.
        return AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("Input", text), opt, AasType2Model.ensureUniqueSiblings(children));
      }
      /// <summary>
      /// Single shared instance of the stateless input mapper.
      /// </summary>
      internal static readonly AasType2Model.InputSpecMapper SharedInputMapper = new AasType2Model.InputSpecMapper();
    }
    /// <summary>
    /// Forwards every call unchanged to SecondStage, like StringFuncAdapter; it is the inner stage
    /// type for CurriedStringForwarder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> SecondStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, string> secondStage) {
        this.SecondStage = secondStage;
      }
      public override string Invoke(string input) {
        return SecondStage.Invoke(input);
      }
    }
    /// <summary>
    /// Curried string function whose partial application returns a StringFuncForwarder around the
    /// stage that FirstStage gives for that first argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> FirstStage;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> firstStage) {
        this.FirstStage = firstStage;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string input) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = FirstStage.Invoke(input);
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> closure = new StringFuncForwarder(inner);
        return closure;
      }
    }
    /// <summary>
    /// Predicate on IR call specs. It is true when the call has any I/O spec, or when its sensor or
    /// actuator address passes isRealPhysicalAddressOpt.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallSpecPhysicalChecker : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrCallSpec, bool> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallSpecPhysicalChecker() {
      }
      /// <summary>
      /// Checks run in order and stop at the first match, so isRealPhysicalAddressOpt is never
      /// called when IoSpecs is non-empty.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrCallSpec cb) {
        // A non-null TailOrNull means the F# list has at least one element; the empty list is the
        // only one with a null tail.
        if (cb.IoSpecs.TailOrNull != null) {
          return true;
        }
        else if (AasType2Model.isRealPhysicalAddressOpt(cb.SensorInputAddressOpt)) {
          return true;
        }
        else {
          // With empty IoSpecs and no real sensor address, the result depends only on the actuator
          // address.
          return AasType2Model.isRealPhysicalAddressOpt(cb.ActuatorOutputAddressOpt);
        }
      }
      /// <summary>
      /// Single shared instance of the stateless checker.
      /// </summary>
      internal static readonly AasType2Model.CallSpecPhysicalChecker SharedPhysicalCheck = new AasType2Model.CallSpecPhysicalChecker();
    }
    /// <summary>
    /// Record of fourteen lookup tables. The Dictionary and HashSet tables are held by reference,
    /// so changes made to them after construction show through every accessor.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class IrSystemIndex : IEquatable<IrSystemIndex>, IStructuralEquatable {
      /// <summary>
      /// One IrWork per string key; backs WorksById.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Dictionary<string, IrWork> WorkIndex;
      /// <summary>
      /// This field and the next three map a string key to an F# list of works, variable, observe
      /// or API declarations; they back WorksBySys, VarsBySys, ObssBySys and ApisBySys.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Dictionary<string, FSharpList<global::Melronor.Ir.IrWork>> WorkBySysIndex;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Dictionary<string, FSharpList<global::Melronor.Core.VariableDecl>> VarBySysIndex;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Dictionary<string, FSharpList<global::Melronor.Core.ObserveDecl>> ObssBySysIndex;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Dictionary<string, FSharpList<global::Melronor.Core.ApiDecl>> ApisBySysIndex;
      /// <summary>
      /// String set backing AllWorkIds; membership follows whatever comparer the passed HashSet was
      /// built with.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal HashSet<string> WorkIdSet;
      /// <summary>
      /// Each edge group is paired with an int; these per-key lists back EdgesByOwnerSys.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Dictionary<string, FSharpList<global::System.Tuple<int, global::Melronor.Ir.IrEdgeGroup>>> EdgeOwnerIndex;
      /// <summary>
      /// The same kind of (int, edge group) pairs, kept in one list outside any dictionary; backs
      /// UnownedEdges.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpList<global::System.Tuple<int, global::Melronor.Ir.IrEdgeGroup>> UnownedEdgeList;
      /// <summary>
      /// Immutable F# map, unlike the Dictionary tables, so its contents cannot change after
      /// construction.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpMap<string, global::Melronor.Ir.IoBindingEntry> IoByWorkIndex;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Dictionary<string, FSharpList<global::Melronor.Ir.IoBindingEntry>> IoBindingOwnerIndex;
      /// <summary>
      /// OriginEntryIds and OriginSinkIds are immutable F# string sets backing OriginEntrySet and
      /// OriginSinkSet.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpSet<string> OriginEntryIds;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal FSharpSet<string> OriginSinkIds;
      /// <summary>
      /// Mutex and zone-mutex lists per string key, backing MutexesBySys and ZoneMutexesBySys.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Dictionary<string, FSharpList<global::Melronor.Ir.IrMutex>> MutexOwnerIndex;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Dictionary<string, FSharpList<global::Melronor.Ir.IrZoneMutex>> ZoneMutexOwnerIndex;
      /// <summary>
      /// Each accessor returns the stored object itself, not a copy. Its CompilationMapping index,
      /// 0 through 13, gives its place in the record's field order.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal Dictionary<string, IrWork> WorksById {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return WorkIndex;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal Dictionary<string, FSharpList<global::Melronor.Ir.IrWork>> WorksBySys {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return WorkBySysIndex;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal Dictionary<string, FSharpList<global::Melronor.Core.VariableDecl>> VarsBySys {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return VarBySysIndex;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal Dictionary<string, FSharpList<global::Melronor.Core.ObserveDecl>> ObssBySys {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return ObssBySysIndex;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal Dictionary<string, FSharpList<global::Melronor.Core.ApiDecl>> ApisBySys {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return ApisBySysIndex;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      internal HashSet<string> AllWorkIds {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return WorkIdSet;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      internal Dictionary<string, FSharpList<global::System.Tuple<int, global::Melronor.Ir.IrEdgeGroup>>> EdgesByOwnerSys {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return EdgeOwnerIndex;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      internal FSharpList<global::System.Tuple<int, global::Melronor.Ir.IrEdgeGroup>> UnownedEdges {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return UnownedEdgeList;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
      internal FSharpMap<string, global::Melronor.Ir.IoBindingEntry> IoByWorkId {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return IoByWorkIndex;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
      internal Dictionary<string, FSharpList<global::Melronor.Ir.IoBindingEntry>> IoBindingsByOwnerSys {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return IoBindingOwnerIndex;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
      internal FSharpSet<string> OriginEntrySet {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return OriginEntryIds;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
      internal FSharpSet<string> OriginSinkSet {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return OriginSinkIds;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
      internal Dictionary<string, FSharpList<global::Melronor.Ir.IrMutex>> MutexesBySys {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return MutexOwnerIndex;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
      internal Dictionary<string, FSharpList<global::Melronor.Ir.IrZoneMutex>> ZoneMutexesBySys {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return ZoneMutexOwnerIndex;
        }
      }
      /// <summary>
      /// Assigns each argument to its field in parameter order. Nothing is validated or copied, so
      /// a null argument is stored as null.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(IrSystemIndex))]
      internal IrSystemIndex(Dictionary<string, IrWork> worksById, Dictionary<string, FSharpList<global::Melronor.Ir.IrWork>> worksBySys, Dictionary<string, FSharpList<global::Melronor.Core.VariableDecl>> varsBySys, Dictionary<string, FSharpList<global::Melronor.Core.ObserveDecl>> obssBySys, Dictionary<string, FSharpList<global::Melronor.Core.ApiDecl>> apisBySys, HashSet<string> allWorkIds, Dictionary<string, FSharpList<global::System.Tuple<int, global::Melronor.Ir.IrEdgeGroup>>> edgesByOwnerSys, FSharpList<global::System.Tuple<int, global::Melronor.Ir.IrEdgeGroup>> unownedEdges, FSharpMap<string, global::Melronor.Ir.IoBindingEntry> ioByWorkId, Dictionary<string, FSharpList<global::Melronor.Ir.IoBindingEntry>> ioBindingsByOwnerSys, FSharpSet<string> originEntrySet, FSharpSet<string> originSinkSet, Dictionary<string, FSharpList<global::Melronor.Ir.IrMutex>> mutexesBySys, Dictionary<string, FSharpList<global::Melronor.Ir.IrZoneMutex>> zoneMutexesBySys) {
        WorkIndex = worksById;
        WorkBySysIndex = worksBySys;
        VarBySysIndex = varsBySys;
        ObssBySysIndex = obssBySys;
        ApisBySysIndex = apisBySys;
        WorkIdSet = allWorkIds;
        EdgeOwnerIndex = edgesByOwnerSys;
        UnownedEdgeList = unownedEdges;
        IoByWorkIndex = ioByWorkId;
        IoBindingOwnerIndex = ioBindingsByOwnerSys;
        OriginEntryIds = originEntrySet;
        OriginSinkIds = originSinkSet;
        MutexOwnerIndex = mutexesBySys;
        ZoneMutexOwnerIndex = zoneMutexesBySys;
      }
      /// <summary>
      /// Formats the whole record with F#'s %+A structured printing, so the text grows with the
      /// size of every table.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IrSystemIndex, string>>(new PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<AasType2Model.IrSystemIndex, string>, global::Microsoft.FSharp.Core.Unit, string, string, AasType2Model.IrSystemIndex>("%+A")).Invoke(this);
      }
      /// <summary>
      /// The hash comes from HashSystemIndex, computed with the supplied comparer.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        return this == null ? 0 : AasType2Model.HashSystemIndex(comp, this, null);
      }
      /// <summary>
      /// Uses F#'s generic equality comparer, so hashing stays consistent with the comparer-free
      /// Equals.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Compares the first six fields in declaration order and returns false at the first
      /// mismatch. Only when all six agree does it hand the rest to EqualsSystemIndexTail.
      /// </summary>
      internal bool Equals(IrSystemIndex obj, IEqualityComparer comp) {
        if (this != null) {
          if (obj != null) {
            // Dictionary and HashSet have no structural equality, so F# generic equality falls
            // back to their own Equals, which is reference identity. Two indexes holding equal
            // contents in different dictionaries therefore compare unequal.
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Collections.Generic.Dictionary<string, Melronor.Ir.IrWork>>(comp, WorkIndex, obj.WorkIndex)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrWork>>>(comp, WorkBySysIndex, obj.WorkBySysIndex)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<Melronor.Core.VariableDecl>>>(comp, VarBySysIndex, obj.VarBySysIndex)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<Melronor.Core.ObserveDecl>>>(comp, ObssBySysIndex, obj.ObssBySysIndex)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<Melronor.Core.ApiDecl>>>(comp, ApisBySysIndex, obj.ApisBySysIndex)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Collections.Generic.HashSet<string>>(comp, WorkIdSet, obj.WorkIdSet)) {
                        // The comparer is passed through, so the remaining comparison runs under
                        // the same equality mode.
                        return AasType2Model.EqualsSystemIndexTail(this, obj, comp, null);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return obj == null;
        }
      }
      /// <summary>
      /// Any object that is not an IrSystemIndex, null included, yields false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        return obj is IrSystemIndex other && Equals(other, comp);
      }
      /// <summary>
      /// Comparer-free equality: it checks four fields here and leaves the rest to
      /// EqualsSystemIndexTailStrict.
      /// </summary>
      public bool Equals(IrSystemIndex obj) {
        if (this != null) {
          if (obj != null) {
            // This is F#'s equality-relation form, in which NaN equals NaN. For these
            // reference-typed tables it reduces to the same identity check as the comparer
            // version.
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Collections.Generic.Dictionary<string, Melronor.Ir.IrWork>>(WorkIndex, obj.WorkIndex)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrWork>>>(WorkBySysIndex, obj.WorkBySysIndex)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<Melronor.Core.VariableDecl>>>(VarBySysIndex, obj.VarBySysIndex)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<Melronor.Core.ObserveDecl>>>(ObssBySysIndex, obj.ObssBySysIndex)) {
                    // The remaining fields are settled by EqualsSystemIndexTailStrict, so this
                    // path checks only four fields inline where the comparer path checks six.
                    return AasType2Model.EqualsSystemIndexTailStrict(this, obj, null);
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return obj == null;
        }
      }
      /// <summary>
      /// The type test comes first, so Equals(object) and Equals(IrSystemIndex) agree for every
      /// IrSystemIndex argument.
      /// </summary>
      public sealed override bool Equals(object obj) {
        return obj is IrSystemIndex other && Equals(other);
      }
    }
    /// <summary>
    /// Predicate that is true when the captured qualifiedOrScope string lies under the system name
    /// it is given.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ScopePrefixMatcher : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      public string qualifiedOrScope;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ScopePrefixMatcher(string qualifiedOrScope) {
        this.qualifiedOrScope = qualifiedOrScope;
      }
      public override bool Invoke(string sn) {
        // The appended dot stops partial names from matching. With qualifiedOrScope "Plant.Line1",
        // sn "Plant" gives true and sn "Pla" gives false. sn "Plant.Line1" also gives false,
        // because an exact match has no trailing dot. The ordinal comparison is case-sensitive.
        return qualifiedOrScope.StartsWith(sn + ".", StringComparison.Ordinal);
      }
    }
    /// <summary>
    /// Predicate that tests membership in a captured set of names.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AllSystemSetMatcher : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      public HashSet<string> allSysSet;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AllSystemSetMatcher(HashSet<string> allSysSet) {
        this.allSysSet = allSysSet;
      }
      /// <summary>
      /// Membership follows the set's own comparer, which was fixed when the set was built.
      /// </summary>
      public override bool Invoke(string item) {
        return allSysSet.Contains(item);
      }
    }
    /// <summary>
    /// Projection that turns a dictionary entry into a key/value tuple, so F# code can treat the
    /// dictionary as a sequence of tuples.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyValueToTupleMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Ir.IoBindingEntry>, global::System.Tuple<string, global::Melronor.Ir.IoBindingEntry>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal KeyValueToTupleMapper() {
      }
      public override global::System.Tuple<string, global::Melronor.Ir.IoBindingEntry> Invoke(global::System.Collections.Generic.KeyValuePair<string, global::Melronor.Ir.IoBindingEntry> kv) {
        return new global::System.Tuple<string, global::Melronor.Ir.IoBindingEntry>(kv.Key, kv.Value);
      }
      /// <summary>
      /// Single shared instance of the stateless projection.
      /// </summary>
      internal static readonly AasType2Model.KeyValueToTupleMapper SharedKvToTuple = new KeyValueToTupleMapper();
    }
    /// <summary>
    /// Projection that drops the int from an (int, edge group) pair and keeps the group.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EdgeGroupFromPairSecondA : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, global::Melronor.Ir.IrEdgeGroup>, global::Melronor.Ir.IrEdgeGroup> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeGroupFromPairSecondA() {
      }
      public override global::Melronor.Ir.IrEdgeGroup Invoke(global::System.Tuple<int, global::Melronor.Ir.IrEdgeGroup> pair) {
        // Only the group is returned; the paired int is discarded.
        return pair.Item2;
      }
      /// <summary>
      /// Single shared instance of the stateless selector.
      /// </summary>
      internal static readonly AasType2Model.EdgeGroupFromPairSecondA SharedEdgeSelector = new EdgeGroupFromPairSecondA();
    }
    [global::System.Serializable]
    internal sealed partial class EdgeGroupScopeFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, global::Melronor.Ir.IrEdgeGroup>, bool> {
      /// <summary>
      /// Scope strings captured by this predicate. It is an F# set, so membership uses F#
      /// structural comparison, which is ordinal for strings.
      /// </summary>
      public FSharpSet<string> sysAllowedScopes;
    }
  }
}
