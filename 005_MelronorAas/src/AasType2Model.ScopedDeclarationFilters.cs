/*
 * These are small F# function objects that the AAS model builder hands to F# collection functions
 * as predicates, selectors and mappers. They keep edge groups whose scope is allowed, pick the
 * scoped variables and observes that belong to one system, and test whether works, declarations
 * and bindings carry real I/O through the shared helpers hasRealIoOnWork and
 * isRealPhysicalAddressOpt. Some declarations are turned into optional IoBindingEntry values, and
 * bindings are matched back to their scoped declarations. Stateless functions are shared through a
 * static Instance. Functions that need a system name, index, project or binding take it in the
 * constructor and keep it in a field for every later Invoke.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas
{
  public static partial class AasType2Model
  {
    internal sealed partial class EdgeGroupScopeFilter : FSharpFunc<Tuple<int, IrEdgeGroup>, bool>
    {
      /// <summary>
      /// Keeps the given scope set for Invoke; the set is only read, so the same set can serve
      /// every call.
      /// </summary>
      internal EdgeGroupScopeFilter(FSharpSet<string> sysAllowedScopes)
      {
        this.sysAllowedScopes = sysAllowedScopes;
      }

      /// <summary>
      /// Keeps an indexed edge group only when its Scope is in the allowed set. The int index is
      /// ignored, and an empty set rejects every group.
      /// </summary>
      public override bool Invoke(Tuple<int, IrEdgeGroup> tupledArg)
      {
        IrEdgeGroup group = tupledArg.Item2;
        return SetModule.Contains<string>(group.Scope, sysAllowedScopes);
      }
    }

    /// <summary>
    /// Drops the int from an (index, group) pair and returns the group, so filtered pairs can be
    /// mapped back to plain edge groups; the C, D, E and F projections all return Item2.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupFromPairSecondC : FSharpFunc<Tuple<int, IrEdgeGroup>, IrEdgeGroup>
    {
      internal EdgeGroupFromPairSecondC()
      {
      }

      public override IrEdgeGroup Invoke(Tuple<int, IrEdgeGroup> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly EdgeGroupFromPairSecondC Instance = new EdgeGroupFromPairSecondC();
    }

    [Serializable]
    internal sealed class EdgeGroupFromPairSecondD : FSharpFunc<Tuple<int, IrEdgeGroup>, IrEdgeGroup>
    {
      internal EdgeGroupFromPairSecondD()
      {
      }

      public override IrEdgeGroup Invoke(Tuple<int, IrEdgeGroup> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly EdgeGroupFromPairSecondD Instance = new EdgeGroupFromPairSecondD();
    }

    [Serializable]
    internal sealed class EdgeGroupFromPairSecondE : FSharpFunc<Tuple<int, IrEdgeGroup>, IrEdgeGroup>
    {
      internal EdgeGroupFromPairSecondE()
      {
      }

      public override IrEdgeGroup Invoke(Tuple<int, IrEdgeGroup> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly EdgeGroupFromPairSecondE Instance = new EdgeGroupFromPairSecondE();
    }

    [Serializable]
    internal sealed class EdgeGroupFromPairSecondF : FSharpFunc<Tuple<int, IrEdgeGroup>, IrEdgeGroup>
    {
      internal EdgeGroupFromPairSecondF()
      {
      }

      public override IrEdgeGroup Invoke(Tuple<int, IrEdgeGroup> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly EdgeGroupFromPairSecondF Instance = new EdgeGroupFromPairSecondF();
    }

    [Serializable]
    internal sealed class SysNameInSet : FSharpFunc<string, bool>
    {
      /// <summary>
      /// A membership test over this HashSet uses the set's own comparer, which is case-sensitive
      /// ordinal equality when the default comparer is used.
      /// </summary>
      public System.Collections.Generic.HashSet<string> allSysSet;

      internal SysNameInSet(System.Collections.Generic.HashSet<string> allSysSet)
      {
        this.allSysSet = allSysSet;
      }

      /// <summary>
      /// Returns true only when the name is already in the set, so it can be used as a filter over
      /// system names.
      /// </summary>
      public override bool Invoke(string item)
      {
        return allSysSet.Contains(item);
      }
    }

    [Serializable]
    internal sealed class WorkExistsPredicate : FSharpFunc<IrWork, bool>
    {
      internal WorkExistsPredicate()
      {
      }

      /// <summary>
      /// Delegates entirely to hasRealIoOnWork, so a work passes exactly when that helper reports
      /// real I/O for it.
      /// </summary>
      public override bool Invoke(IrWork iw)
      {
        return hasRealIoOnWork(iw);
      }

      internal static readonly WorkExistsPredicate Instance = new WorkExistsPredicate();
    }

    [Serializable]
    internal sealed class VariableDeclPredicate : FSharpFunc<VariableDecl, bool>
    {
      internal VariableDeclPredicate()
      {
      }

      /// <summary>
      /// A variable declaration counts only through its own address option; it has no structured
      /// block to fall back on.
      /// </summary>
      public override bool Invoke(VariableDecl v)
      {
        return isRealPhysicalAddressOpt(v.AddressOpt);
      }

      internal static readonly VariableDeclPredicate Instance = new VariableDeclPredicate();
    }

    [Serializable]
    internal sealed class ObserveDeclPredicate : FSharpFunc<ObserveDecl, bool>
    {
      internal ObserveDeclPredicate()
      {
      }

      /// <summary>
      /// An observe has real I/O if its own address passes the physical-address check, or else if
      /// its parsed observe block has any output, input, contact or sensing entry. A block that
      /// does not parse gives false. For example, an observe with no usable address whose block
      /// parses with no inputs, no outputs and no contact, but with a sensing entry, still returns
      /// true.
      /// </summary>
      public override bool Invoke(ObserveDecl o)
      {
        if (isRealPhysicalAddressOpt(o.AddressOpt)) {
          return true;
        }
        FSharpOption<ParsedIoSummary> parsed = StructuredIoSpec.parseObserveBlock(o);
        if (parsed == null) {
          return false;
        }
        ParsedIoSummary summary = parsed.Value;
        if (!summary.Outputs.IsEmpty || !summary.Inputs.IsEmpty || summary.ContactOpt != null) {
          return true;
        }
        return summary.SensingOpt != null;
      }

      internal static readonly ObserveDeclPredicate Instance = new ObserveDeclPredicate();
    }

    [Serializable]
    internal sealed class WorkMatchesSystemWithIo : FSharpFunc<IrWork, bool>
    {
      public string sysName;

      internal WorkMatchesSystemWithIo(string sysName)
      {
        this.sysName = sysName;
      }

      /// <summary>
      /// The static string.Equals compares ordinally and accepts nulls, so a null system name only
      /// matches a work whose SystemName is also null; the I/O check runs only after the system
      /// matches.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        if (string.Equals(w.SystemName, sysName)) {
          return hasRealIoOnWork(w);
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class ScopedVariableDeclarationSelector : FSharpFunc<IrScopedVariable, VariableDecl>
    {
      internal ScopedVariableDeclarationSelector()
      {
      }

      /// <summary>
      /// Projects a scoped variable to its declaration and drops the system name it was scoped
      /// under.
      /// </summary>
      public override VariableDecl Invoke(IrScopedVariable v)
      {
        return v.Declaration;
      }

      internal static readonly ScopedVariableDeclarationSelector Instance = new ScopedVariableDeclarationSelector();
    }

    [Serializable]
    internal sealed class ScopedVariableSystemFilter : FSharpFunc<IrScopedVariable, bool>
    {
      public string sysName;

      internal ScopedVariableSystemFilter(string sysName)
      {
        this.sysName = sysName;
      }

      /// <summary>
      /// Keeps scoped variables whose SystemName equals the captured name, ordinally and
      /// case-sensitively.
      /// </summary>
      public override bool Invoke(IrScopedVariable v)
      {
        return string.Equals(v.SystemName, sysName);
      }
    }

    [Serializable]
    internal sealed class ScopedObserveDeclarationSelector : FSharpFunc<IrScopedObserve, ObserveDecl>
    {
      internal ScopedObserveDeclarationSelector()
      {
      }

      public override ObserveDecl Invoke(IrScopedObserve o)
      {
        return o.Declaration;
      }

      internal static readonly ScopedObserveDeclarationSelector Instance = new ScopedObserveDeclarationSelector();
    }

    [Serializable]
    internal sealed class ScopedObserveSystemFilter : FSharpFunc<IrScopedObserve, bool>
    {
      public string sysName;

      internal ScopedObserveSystemFilter(string sysName)
      {
        this.sysName = sysName;
      }

      /// <summary>
      /// Same ordinal, null-tolerant system-name test as the variable filter, applied to scoped
      /// observes.
      /// </summary>
      public override bool Invoke(IrScopedObserve o)
      {
        return string.Equals(o.SystemName, sysName);
      }
    }

    [Serializable]
    internal sealed class VariableDeclExistsPredicate : FSharpFunc<VariableDecl, bool>
    {
      internal VariableDeclExistsPredicate()
      {
      }

      /// <summary>
      /// Gives the same result as VariableDeclPredicate: a declaration counts only when its address
      /// option passes the physical-address check.
      /// </summary>
      public override bool Invoke(VariableDecl v)
      {
        return isRealPhysicalAddressOpt(v.AddressOpt);
      }

      internal static readonly VariableDeclExistsPredicate Instance = new VariableDeclExistsPredicate();
    }

    [Serializable]
    internal sealed class ObserveDeclExistsPredicate : FSharpFunc<ObserveDecl, bool>
    {
      internal ObserveDeclExistsPredicate()
      {
      }

      /// <summary>
      /// Follows the same rules as ObserveDeclPredicate: the own address comes first, then the
      /// parsed block's outputs, inputs, contact and finally sensing. Anything else, including a
      /// block that does not parse, gives false.
      /// </summary>
      public override bool Invoke(ObserveDecl o)
      {
        if (isRealPhysicalAddressOpt(o.AddressOpt)) {
          return true;
        }
        FSharpOption<ParsedIoSummary> parsed = StructuredIoSpec.parseObserveBlock(o);
        if (parsed == null) {
          return false;
        }
        ParsedIoSummary summary = parsed.Value;
        if (!summary.Outputs.IsEmpty || !summary.Inputs.IsEmpty || summary.ContactOpt != null) {
          return true;
        }
        return summary.SensingOpt != null;
      }

      internal static readonly ObserveDeclExistsPredicate Instance = new ObserveDeclExistsPredicate();
    }

    [Serializable]
    internal sealed class BindingWorkHasRealIo : FSharpFunc<IoBindingEntry, bool>
    {
      public IrSystemIndex idx;

      internal BindingWorkHasRealIo(IrSystemIndex idx)
      {
        this.idx = idx;
      }

      /// <summary>
      /// The work is looked up by the binding's WorkId in the system index. An id that is not there
      /// gives false instead of throwing, so stale bindings are just filtered out.
      /// </summary>
      public override bool Invoke(IoBindingEntry b)
      {
        IrWork work = null;
        if (idx.WorkIndex.TryGetValue(b.WorkId, out work)) {
          return hasRealIoOnWork(work);
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class WorkMatchesBinding : FSharpFunc<IrWork, bool>
    {
      public IoBindingEntry Binding;

      internal WorkMatchesBinding(IoBindingEntry binding)
      {
        this.Binding = binding;
      }

      public override bool Invoke(IrWork w)
      {
        return string.Equals(w.Id, Binding.WorkId);
      }
    }

    [Serializable]
    internal sealed class BindingHasRealIo : FSharpFunc<IoBindingEntry, bool>
    {
      public ControlProjectIr Project;

      internal BindingHasRealIo(ControlProjectIr project)
      {
        this.Project = project;
      }

      /// <summary>
      /// Unlike BindingWorkHasRealIo, this scans the project's Works list linearly and uses the
      /// first work whose Id equals the binding's WorkId. No match gives false.
      /// </summary>
      public override bool Invoke(IoBindingEntry b)
      {
        FSharpOption<IrWork> found = ListModule.TryFind<IrWork>(new WorkMatchesBinding(b), Project.Works);
        if (found == null) {
          return false;
        }
        return hasRealIoOnWork(found.Value);
      }
    }

    [Serializable]
    internal sealed class ComposedStringFunc : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;

      internal ComposedStringFunc(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Forwards the last string argument to the function produced by the earlier stage and
      /// returns its result unchanged.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> outer)
      {
        this.Outer = outer;
      }

      /// <summary>
      /// Applies the first argument to the wrapped two-argument curried function and wraps the
      /// partial result, so the second argument finishes the call. For f, calling Invoke("a") and
      /// then Invoke("b") on the result yields f("a")("b").
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> next = Outer.Invoke(arg10);
        return new ComposedStringFunc(next);
      }
    }

    [Serializable]
    internal sealed class StringFuncStage : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;

      internal StringFuncStage(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Final stage of the three-argument chain; passes the third string to the partially applied
      /// function.
      /// </summary>
      public override string Invoke(string arg30)
      {
        return Inner.Invoke(arg30);
      }
    }

    [Serializable]
    internal sealed class CurriedStringFuncStage : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal CurriedStringFuncStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies the second argument and wraps the remaining one-argument function in
      /// StringFuncStage.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> next = Inner.Invoke(arg20);
        return new StringFuncStage(next);
      }
    }

    [Serializable]
    internal sealed class CurriedStringFuncOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Outer;

      internal CurriedStringFuncOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> outer)
      {
        this.Outer = outer;
      }

      /// <summary>
      /// Entry point for a three-argument curried string function, applied one argument per stage.
      /// For f, the calls Invoke("a"), then ("b"), then ("c") produce CurriedStringFuncStage, then
      /// StringFuncStage, and finally f("a")("b")("c").
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = Outer.Invoke(arg10);
        return new CurriedStringFuncStage(next);
      }
    }

    [Serializable]
    internal sealed class ScopedObserveDeclarationGetter : FSharpFunc<IrScopedObserve, ObserveDecl>
    {
      internal ScopedObserveDeclarationGetter()
      {
      }

      public override ObserveDecl Invoke(IrScopedObserve o)
      {
        return o.Declaration;
      }

      internal static readonly ScopedObserveDeclarationGetter Instance = new ScopedObserveDeclarationGetter();
    }

    [Serializable]
    internal sealed class ScopedObserveSystemFilterForBuild : FSharpFunc<IrScopedObserve, bool>
    {
      public string sysName;

      internal ScopedObserveSystemFilterForBuild(string sysName)
      {
        this.sysName = sysName;
      }

      /// <summary>
      /// Ordinal, null-tolerant comparison of the observe's SystemName with the captured name.
      /// </summary>
      public override bool Invoke(IrScopedObserve o)
      {
        return string.Equals(o.SystemName, sysName);
      }
    }

    [Serializable]
    internal sealed class ScopedVariableDeclarationGetter : FSharpFunc<IrScopedVariable, VariableDecl>
    {
      internal ScopedVariableDeclarationGetter()
      {
      }

      public override VariableDecl Invoke(IrScopedVariable v)
      {
        return v.Declaration;
      }

      internal static readonly ScopedVariableDeclarationGetter Instance = new ScopedVariableDeclarationGetter();
    }

    [Serializable]
    internal sealed class ScopedVariableSystemFilterForBuild : FSharpFunc<IrScopedVariable, bool>
    {
      public string sysName;

      internal ScopedVariableSystemFilterForBuild(string sysName)
      {
        this.sysName = sysName;
      }

      /// <summary>
      /// Ordinal, null-tolerant comparison of the variable's SystemName with the captured name.
      /// </summary>
      public override bool Invoke(IrScopedVariable v)
      {
        return string.Equals(v.SystemName, sysName);
      }
    }

    [Serializable]
    internal sealed class AstInputChannelIfReal : FSharpFunc<AstInputSpec, FSharpOption<string>>
    {
      internal AstInputChannelIfReal()
      {
      }

      /// <summary>
      /// Returns the input's channel only when it passes the physical-address check; a missing or
      /// rejected channel gives None. Used with TryPick, the first input with a real channel wins.
      /// </summary>
      public override FSharpOption<string> Invoke(AstInputSpec i)
      {
        FSharpOption<string> channel = i.ChannelOpt;
        if (channel == null) {
          return null;
        }
        string value = channel.Value;
        if (isRealPhysicalAddressOpt(FSharpOption<string>.Some(value))) {
          return FSharpOption<string>.Some(value);
        }
        return null;
      }

      internal static readonly AstInputChannelIfReal Instance = new AstInputChannelIfReal();
    }

    [Serializable]
    internal sealed class AstOutputChannelIfReal : FSharpFunc<AstOutputSpec, FSharpOption<string>>
    {
      internal AstOutputChannelIfReal()
      {
      }

      /// <summary>
      /// Output-side twin of AstInputChannelIfReal: Some(channel) only for a channel that passes
      /// the address check, otherwise None.
      /// </summary>
      public override FSharpOption<string> Invoke(AstOutputSpec ou)
      {
        FSharpOption<string> channel = ou.ChannelOpt;
        if (channel == null) {
          return null;
        }
        string value = channel.Value;
        if (isRealPhysicalAddressOpt(FSharpOption<string>.Some(value))) {
          return FSharpOption<string>.Some(value);
        }
        return null;
      }

      internal static readonly AstOutputChannelIfReal Instance = new AstOutputChannelIfReal();
    }

    [Serializable]
    internal sealed class ObserveDeclToIoBinding : FSharpFunc<ObserveDecl, FSharpOption<IoBindingEntry>>
    {
      public string sysName;
      public string pName;

      internal ObserveDeclToIoBinding(string sysName, string pName)
      {
        this.sysName = sysName;
        this.pName = pName;
      }

      /// <summary>
      /// Builds a binding from an observe declaration. The input channel comes from the first real
      /// input channel in the parsed block and falls back to the declaration's own address only
      /// when the block gives none. The output channel comes only from the parsed outputs. If
      /// neither exists the result is None. A missing side is stored as an empty string, and the
      /// remaining three fields are always empty.
      /// </summary>
      public override FSharpOption<IoBindingEntry> Invoke(ObserveDecl o)
      {
        FSharpOption<ParsedIoSummary> parsed = StructuredIoSpec.parseObserveBlock(o);

        FSharpOption<string> inputChannel = null;
        if (parsed != null) {
          inputChannel = ListModule.TryPick<AstInputSpec, string>(AstInputChannelIfReal.Instance, parsed.Value.Inputs);
        }

        FSharpOption<string> addressChannel = null;
        FSharpOption<string> address = o.AddressOpt;
        if (address != null) {
          string addressValue = address.Value;
          if (isRealPhysicalAddressOpt(FSharpOption<string>.Some(addressValue))) {
            addressChannel = FSharpOption<string>.Some(addressValue);
          }
        }

        // Parsed input channels take priority over the declaration's address. For example, with a
        // real input channel and also a real address, only the input channel is used.
        FSharpOption<string> inChannel = inputChannel != null ? inputChannel : addressChannel;

        FSharpOption<string> outChannel = null;
        if (parsed != null) {
          outChannel = ListModule.TryPick<AstOutputSpec, string>(AstOutputChannelIfReal.Instance, parsed.Value.Outputs);
        }

        if (inChannel != null || outChannel != null) {
          // The qualified name joins the captured system and p names with the observe name through
          // BuildQualifiedDeclName.
          return FSharpOption<IoBindingEntry>.Some(new IoBindingEntry(o.Name, BuildQualifiedDeclName(sysName, pName, o.Name), Operators.DefaultArg<string>(inChannel, ""), Operators.DefaultArg<string>(outChannel, ""), "", "", ""));
        }
        return null;
      }
    }

    [Serializable]
    internal sealed class VariableDeclToIoBinding : FSharpFunc<VariableDecl, FSharpOption<IoBindingEntry>>
    {
      public string sysName;
      public string pName;

      internal VariableDeclToIoBinding(string sysName, string pName)
      {
        this.sysName = sysName;
        this.pName = pName;
      }

      /// <summary>
      /// A variable becomes a binding only when its address passes the physical-address check. That
      /// address is trimmed and stored in the fifth constructor slot, while both channel slots stay
      /// empty. Otherwise the result is None.
      /// </summary>
      public override FSharpOption<IoBindingEntry> Invoke(VariableDecl v)
      {
        FSharpOption<string> address = v.AddressOpt;
        if (address != null) {
          string value = address.Value;
          if (isRealPhysicalAddressOpt(FSharpOption<string>.Some(value))) {
            return FSharpOption<IoBindingEntry>.Some(new IoBindingEntry(v.Name, BuildQualifiedDeclName(sysName, pName, v.Name), "", "", value.Trim(), "", ""));
          }
        }
        return null;
      }
    }

    [Serializable]
    internal sealed class PairToOptionalString : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
    {
      internal PairToOptionalString()
      {
      }

      /// <summary>
      /// Splits the pair into the two arguments of MapRawTypeToKind and returns its optional
      /// result, so a pair it maps to None can be dropped by a choose-style call.
      /// </summary>
      public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
      {
        string first = tupledArg.Item1;
        string second = tupledArg.Item2;
        return MapRawTypeToKind(first, second);
      }

      internal static readonly PairToOptionalString Instance = new PairToOptionalString();
    }

    [Serializable]
    internal sealed class CallSpecIoSpecs : FSharpFunc<IrCallSpec, FSharpList<string>>
    {
      internal CallSpecIoSpecs()
      {
      }

      /// <summary>
      /// Returns the call spec's IoSpecs list as-is, so a caller can concatenate the specs of many
      /// call specs.
      /// </summary>
      public override FSharpList<string> Invoke(IrCallSpec cb)
      {
        return cb.IoSpecs;
      }

      internal static readonly CallSpecIoSpecs Instance = new CallSpecIoSpecs();
    }

    [Serializable]
    internal sealed class ScopedObserveBindingMatch : FSharpFunc<IrScopedObserve, bool>
    {
      public IoBindingEntry Binding;

      internal ScopedObserveBindingMatch(IoBindingEntry binding)
      {
        this.Binding = binding;
      }

      /// <summary>
      /// A scoped observe matches a binding when its declaration name equals the binding's WorkId
      /// and the QualifiedId either ends with ".System.Name" or is exactly "System.Name", both
      /// compared ordinally. For declaration "Start" in system "Pump", the QualifiedIds
      /// "Line1.Pump.Start" and "Pump.Start" match, but "XPump.Start" does not, because the suffix
      /// test needs the leading dot.
      /// </summary>
      public override bool Invoke(IrScopedObserve o)
      {
        if (string.Equals(o.Declaration.Name, Binding.WorkId)) {
          if (Binding.QualifiedId.EndsWith(string.Concat(".", o.SystemName, ".", o.Declaration.Name), StringComparison.Ordinal)) {
            return true;
          }
          return string.Equals(Binding.QualifiedId, string.Concat(o.SystemName, ".", o.Declaration.Name));
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class ScopedVariableBindingMatch : FSharpFunc<IrScopedVariable, bool>
    {
      public IoBindingEntry Binding;

      internal ScopedVariableBindingMatch(IoBindingEntry binding)
      {
        this.Binding = binding;
      }

      /// <summary>
      /// Uses the same name, suffix and exact-match rules as ScopedObserveBindingMatch, applied to
      /// a scoped variable's declaration and system name.
      /// </summary>
      public override bool Invoke(IrScopedVariable v)
      {
        if (string.Equals(v.Declaration.Name, Binding.WorkId)) {
          if (Binding.QualifiedId.EndsWith(string.Concat(".", v.SystemName, ".", v.Declaration.Name), StringComparison.Ordinal)) {
            return true;
          }
          return string.Equals(Binding.QualifiedId, string.Concat(v.SystemName, ".", v.Declaration.Name));
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class IntStringFunc : FSharpFunc<int, string>
    {
      public FSharpFunc<int, string> Inner;

      internal IntStringFunc(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Forwards the integer to the wrapped function and returns its string unchanged.
      /// </summary>
      public override string Invoke(int arg20)
      {
        return Inner.Invoke(arg20);
      }
    }
  }
}
