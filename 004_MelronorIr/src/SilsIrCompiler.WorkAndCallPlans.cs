/*
 * Builds the per-Work and per-Call plans from the control IR, plus small predicate and
 * key-selector functions used when checking outputs, mutexes, edge groups and product bindings. ct
 * turns one IrWork into a SilsWorkPlan paired with its id. da runs cz over each caller's call
 * bindings, and cz reads the target's entry in workPlans, so work plans must exist before call
 * plans are built. ct and cz both append to one shared guards list through addExecutionGuard, so
 * that list gathers guards from every Work and Call compiled with it. A broken rule ends
 * compilation with an InvalidOperationException whose message starts with a SILS_E code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class SilsIrCompiler
{
  /// <summary>
  /// Compiles one Work into its plan: execution guards first, then its IO lines as input tests and
  /// output writes, with the duration taken from the Work's authoring counterpart.
  /// </summary>
  [Serializable]
  internal sealed class ct : FSharpFunc<IrWork, Tuple<string, SilsWorkPlan>>
  {
    /// <summary>
    /// Supplies the language version passed to every compile call and to addExecutionGuard.
    /// </summary>
    public ControlProjectIr ir;

    /// <summary>
    /// Scalar bindings that Work expressions may refer to when they are compiled.
    /// </summary>
    public FSharpList<ScalarBinding> bindings;

    /// <summary>
    /// Shared mutable list that addExecutionGuard appends to; the same instance is reused across
    /// Works and Calls.
    /// </summary>
    public List<Tuple<string, ScalarExpression>> guards;

    /// <summary>
    /// Declared input ports keyed by channel, handed to checkInputPort for each input test.
    /// </summary>
    public FSharpMap<string, PlantPort> inputs;

    /// <summary>
    /// Declared output ports keyed by channel; each output write must find its channel here with
    /// the same type and an owner equal to the Work's System.
    /// </summary>
    public FSharpMap<string, PlantPort> outputs;

    /// <summary>
    /// Its works array must hold a match for every compiled Work, because ArrayModule.Find raises
    /// KeyNotFoundException when none matches.
    /// </summary>
    public AuthoringResult analysis;

    [DebuggerNonUserCode]
    internal ct(ControlProjectIr ir, FSharpList<ScalarBinding> bindings, List<Tuple<string, ScalarExpression>> guards, FSharpMap<string, PlantPort> inputs, FSharpMap<string, PlantPort> outputs, AuthoringResult analysis)
    {
      this.ir = ir;
      this.bindings = bindings;
      this.guards = guards;
      this.inputs = inputs;
      this.outputs = outputs;
      this.analysis = analysis;
    }

    public override Tuple<string, SilsWorkPlan> Invoke(IrWork w)
    {
      // Only ActionNormal or ActionLatch without a duration count as untimed; any other action
      // policy leaves this false and is rejected below.
      bool untimedAction;
      if (w.ActionPolicy is ActionPolicy.ActionNormal actionNormal)
      {
        untimedAction = actionNormal.durationMsOpt == null;
      }
      else if (w.ActionPolicy is ActionPolicy.ActionLatch actionLatch)
      {
        untimedAction = actionLatch.durationMsOpt == null;
      }
      else
      {
        untimedAction = false;
      }
      // A Work passes only when its action is untimed and its sensing is SensingNormal with no
      // duration; e.g. an ActionLatch with a duration, or any sensing policy other than
      // SensingNormal, throws.
      if (!untimedAction || !(w.SensingPolicy is SensingPolicy.SensingNormal sensingNormal) || sensingNormal.durationMsOpt != null)
      {
        throw new InvalidOperationException("SILS_ECAPABILITY" + ": " + ("Timed action/sensing kernel unsupported: " + w.Id));
      }
      // Each guard text is registered through addExecutionGuard before any IO is compiled, so a bad guard fails
      // the work before its outputs are checked.
      SilsIrCompiler.addExecutionGuard(ir, bindings, guards, w, w.WhenExpr);
      SilsIrCompiler.addExecutionGuard(ir, bindings, guards, w, w.WhileExpr);
      SilsIrCompiler.addExecutionGuard(ir, bindings, guards, w, w.SkipWhenExpr);
      FSharpList<IrInterlockSpec> fSharpList = w.Interlocks;
      // Walks the interlocks node by node; the empty list has a null tail, which ends the loop
      // after the last element, so every interlock expression is registered as a guard.
      for (FSharpList<IrInterlockSpec> fSharpList2 = fSharpList.TailOrNull; fSharpList2 != null; fSharpList2 = fSharpList.TailOrNull)
      {
        IrInterlockSpec headOrDefault = fSharpList.HeadOrDefault;
        SilsIrCompiler.addExecutionGuard(ir, bindings, guards, w, FSharpOption<string>.Some(headOrDefault.Expr));
        fSharpList = fSharpList2;
      }
      // Only the IO entries (not the contact line) are turned into tests or writes.
      FSharpList<string> source = ListModule.Filter(cp.ccd, w.IoSpecs);
      List<SilsInputTest> list = new List<SilsInputTest>();
      List<SilsOutputWrite> list2 = new List<SilsOutputWrite>();
      // The loop stops at the empty list, whose tail is null, so each remaining IO line is visited
      // once, in order.
      for (FSharpList<string> fSharpList3 = source; fSharpList3.TailOrNull != null; fSharpList3 = fSharpList3.TailOrNull)
      {
        string headOrDefault2 = fSharpList3.HeadOrDefault;
        Tuple<string, PlantPortType, string, string> tuple = SilsIrCompiler.parseIo(headOrDefault2);
        string item = tuple.Item4;
        PlantPortType item2 = tuple.Item2;
        string item3 = tuple.Item1;
        string item4 = tuple.Item3;
        // Input entries become sensor tests and are checked against the declared input ports by
        // checkInputPort. All other entries are handled as output assignments below.
        if (string.Equals(item3, "input"))
        {
          SilsInputTest silsInputTest = SilsIrCompiler.inputTest(item2, item4, item);
          SilsIrCompiler.checkInputPort(inputs, silsInputTest);
          list.Add(silsInputTest);
          continue;
        }
        // The remainder of an output entry must be an assignment: '= x' passes, while '== x' or a
        // bare 'x' is rejected, so a comparison is never taken as a write.
        if (!item.StartsWith("=") || item.StartsWith("=="))
        {
          throw new InvalidOperationException("SILS_EUNSUPPORTED_IO" + ": " + "Output assignment required");
        }
        FSharpOption<AstOutputSpec> outputSpec = StructuredIoSpec.tryParseOutput(headOrDefault2);
        // When the structured parser gives no spec, the text after the leading '=' is used,
        // trimmed; e.g. '= a + 1' yields 'a + 1'.
        string value = outputSpec != null ? outputSpec.Value.ValueExpr : item.Substring(1).Trim();
        string executionValue = CoreEngine.expressionForExecution(ir.LanguageVersion, value);
        // The value compiles in the Work's own scope, and its inferred kind must equal the port's
        // kind, so an expression of one kind cannot be written to a port of another.
        ScalarExpression scalarExpression = SilsIrCompiler.require(TypedInput.compileExecution(ir.LanguageVersion, IrInputBindings.workScope(w), bindings, executionValue));
        ScalarKind value2 = SilsIrCompiler.require(TypedInput.inferExecutionKind(ir.LanguageVersion, scalarExpression));
        if (!value2.Equals(SilsIrCompiler.portKind(item2), LanguagePrimitives.GenericEqualityComparer))
        {
          throw new InvalidOperationException("SILS_EBINDING" + ": " + "Output expression type mismatch");
        }
        // A Work may write only channels declared as outputs with the same type and owned by its
        // own System.
        FSharpOption<PlantPort> value3 = outputs.TryFind(item4);
        if (value3 == null || !value3.Value.ValueType.Equals(item2, LanguagePrimitives.GenericEqualityComparer) || !string.Equals(value3.Value.Owner, w.SystemName))
        {
          throw new InvalidOperationException("SILS_EOWNER" + ": " + ("Output must match its declared System writer: " + w.SystemName + " / " + item4));
        }
        list2.Add(new SilsOutputWrite(item4, item2, scalarExpression));
      }
      FSharpList<SilsOutputWrite> collection = SeqModule.ToList(list2);
      // A Work with no input test passes only when its contact line reads 'no'; any other contact
      // value needs at least one sensor input.
      if (list.Count == 0 && !string.Equals(SilsIrCompiler.contact(w.IoSpecs), "no"))
      {
        throw new InvalidOperationException("SILS_ECAPABILITY" + ": " + ("A contact policy requires an explicit sensor input: " + w.Id));
      }
      // Compares the count of distinct channels with the count of writes; e.g. writes to A, B, A
      // give 2 distinct against 3 and throw.
      FSharpList<string> source2 = ListModule.Distinct(ListModule.Map(cq.cce, collection));
      if (source2.Length != collection.Length)
      {
        throw new InvalidOperationException("SILS_EOWNER" + ": " + ("Duplicate Work output: " + w.Id));
      }
      // The duration comes from the authoring work that MatchesAuthoringWork pairs with this IR
      // Work; the plan is returned paired with the Work id, so a caller can key a map by it.
      AuthoringWork authoringWork = ArrayModule.Find(new ControlInspection.MatchesAuthoringWork(ir, w), analysis.works);
      return new Tuple<string, SilsWorkPlan>(w.Id, new SilsWorkPlan(w.Id, SeqModule.ToList(list), collection, SilsIrCompiler.contact(w.IoSpecs), authoringWork.durationMs));
    }
  }

  /// <summary>Keeps the IO lines of a Work; the contact line is read apart by contact.</summary>
  [Serializable]
  internal sealed class cp : FSharpFunc<string, bool>
  {
    /// <summary>
    /// Single shared instance, used as the filter over a Work's IoSpecs in ct.
    /// </summary>
    internal static readonly cp ccd = new cp();

    [DebuggerNonUserCode]
    internal cp()
    {
    }

    public override bool Invoke(string x)
    {
      // Trimming first means '  contact no' is still excluded; the test is a prefix match, so
      // every line starting with 'contact' is dropped.
      return !x.Trim().StartsWith("contact");
    }
  }

  /// <summary>
  /// Selects the channel of an output write; ct maps writes through it to find duplicate channels.
  /// </summary>
  [Serializable]
  internal sealed class cq : FSharpFunc<SilsOutputWrite, string>
  {
    internal static readonly cq cce = new cq();

    [DebuggerNonUserCode]
    internal cq()
    {
    }

    public override string Invoke(SilsOutputWrite o)
    {
      return o.Channel;
    }
  }

  /// <summary>
  /// Compiles an optional execution guard in the work's scope; no expression gives None.
  /// </summary>
  internal static FSharpOption<ScalarExpression> optionalGuard(ControlProjectIr ir, FSharpList<ScalarBinding> bindings, IrWork w, FSharpOption<string> expression)
  {
    // A None option arrives as null and is returned as None; otherwise the guard text is compiled
    // in the Work's scope and its result passed through require.
    if (expression == null)
    {
      return null;
    }
    return FSharpOption<ScalarExpression>.Some(SilsIrCompiler.require(TypedInput.compileExecutionGuard(ir.LanguageVersion, IrInputBindings.workScope(w), bindings, expression.Value)));
  }

  /// <summary>
  /// Predicate telling whether a call binding is the named predecessor and comes before call c.
  /// </summary>
  [Serializable]
  internal sealed class cu : FSharpFunc<IrCallSpec, bool>
  {
    public IrCallSpec c;

    public string predecessor;

    [DebuggerNonUserCode]
    internal cu(IrCallSpec irCallSpec, string text)
    {
      c = irCallSpec;
      predecessor = text;
    }

    public override bool Invoke(IrCallSpec p)
    {
      if (string.Equals(p.CallId, predecessor))
      {
        // A strictly smaller CallIndex is required, so a call naming itself or a later call fails;
        // predecessor links can only point backwards and cannot close a cycle, e.g. index 3
        // listing the call at index 5 is rejected.
        return p.CallIndex < c.CallIndex;
      }
      return false;
    }
  }

  /// <summary>
  /// Matches writes to one channel; cz uses it to look for the channel among the target Work's own
  /// outputs.
  /// </summary>
  [Serializable]
  internal sealed class cv : FSharpFunc<SilsOutputWrite, bool>
  {
    public string address;

    [DebuggerNonUserCode]
    internal cv(string address)
    {
      this.address = address;
    }

    public override bool Invoke(SilsOutputWrite o)
    {
      return string.Equals(o.Channel, address);
    }
  }

  /// <summary>
  /// Same channel match as cv, applied by cz to the writes already collected for the current call,
  /// which catches one call writing a channel twice.
  /// </summary>
  [Serializable]
  internal sealed class cx : FSharpFunc<SilsOutputWrite, bool>
  {
    public string address;

    [DebuggerNonUserCode]
    internal cx(string address)
    {
      this.address = address;
    }

    public override bool Invoke(SilsOutputWrite o)
    {
      return string.Equals(o.Channel, address);
    }
  }

  /// <summary>
  /// Compiles one interlock of a call in the caller's scope, producing the expressions stored in
  /// the call plan.
  /// </summary>
  [Serializable]
  internal sealed class cy : FSharpFunc<IrInterlockSpec, ScalarExpression>
  {
    public ControlProjectIr ir;

    public FSharpList<ScalarBinding> bindings;

    public IrWork caller;

    [DebuggerNonUserCode]
    internal cy(ControlProjectIr ir, FSharpList<ScalarBinding> bindings, IrWork caller)
    {
      this.ir = ir;
      this.bindings = bindings;
      this.caller = caller;
    }

    public override ScalarExpression Invoke(IrInterlockSpec cilk)
    {
      return SilsIrCompiler.require(TypedInput.compileExecutionGuard(ir.LanguageVersion, IrInputBindings.workScope(caller), bindings, cilk.Expr));
    }
  }

  [Serializable]
  internal sealed class cz : FSharpFunc<IrCallSpec, SilsCallPlan>
  {
    /// <summary>
    /// All Works keyed by id; a call's target must be present here.
    /// </summary>
    public FSharpMap<string, IrWork> byId;

    public ControlProjectIr ir;

    public FSharpMap<string, PlantPort> inputs;

    public FSharpMap<string, PlantPort> outputs;

    public FSharpList<ScalarBinding> bindings;

    public List<Tuple<string, ScalarExpression>> guards;

    /// <summary>
    /// Work plans built beforehand; the target's entry is read by indexer, so it must exist before
    /// call plans are compiled.
    /// </summary>
    public FSharpMap<string, SilsWorkPlan> workPlans;

    /// <summary>
    /// The Work whose CallBindings are being compiled; call expressions compile in this Work's
    /// scope, not the target's.
    /// </summary>
    public IrWork caller;

    [DebuggerNonUserCode]
    internal cz(FSharpMap<string, IrWork> map, ControlProjectIr ir, FSharpMap<string, PlantPort> inputs, FSharpMap<string, PlantPort> outputs, FSharpList<ScalarBinding> bindings, List<Tuple<string, ScalarExpression>> guards, FSharpMap<string, SilsWorkPlan> workPlans, IrWork caller)
    {
      byId = map;
      this.ir = ir;
      this.inputs = inputs;
      this.outputs = outputs;
      this.bindings = bindings;
      this.guards = guards;
      this.workPlans = workPlans;
      this.caller = caller;
    }

    public override SilsCallPlan Invoke(IrCallSpec c)
    {
      // The call must belong to this caller and name a known target Work; otherwise it is reported
      // as unbound.
      if (!string.Equals(c.CallerWorkId, caller.Id) || !byId.ContainsKey(c.TargetWorkId))
      {
        throw new InvalidOperationException("SILS_EIDENTITY" + ": " + ("Unbound Call: " + c.CallId));
      }
      IrWork irWork = byId[c.TargetWorkId];
      if (!string.Equals(irWork.SystemName, c.TargetSystemName))
      {
        throw new InvalidOperationException("SILS_EIDENTITY" + ": " + ("Call owner mismatch: " + c.CallId));
      }
      // A non-empty list of unsupported reasons fails the call, with all reasons joined by '; ' in
      // the message.
      if (c.ExecutionUnsupportedReasons.TailOrNull != null)
      {
        string text = StringModule.Concat("; ", c.ExecutionUnsupportedReasons);
        throw new InvalidOperationException("SILS_ECAPABILITY" + ": " + text);
      }
      // Only calls without action, sensing or contact overrides are compiled, and only when the
      // target is a PassiveSystem; every other case throws.
      if (c.ActionOpt == null && c.SensingOpt == null && c.ContactOpt == null)
      {
        if (!irWork.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer))
        {
          throw new InvalidOperationException("SILS_ECAPABILITY" + ": " + "Nested Active API plans unsupported");
        }
        FSharpList<string> fSharpList = c.PredecessorCallIds;
        // Each predecessor id must be an earlier call of the same caller, as checked by cu.
        for (FSharpList<string> fSharpList2 = fSharpList.TailOrNull; fSharpList2 != null; fSharpList2 = fSharpList.TailOrNull)
        {
          string headOrDefault = fSharpList.HeadOrDefault;
          if (!ListModule.Exists(new cu(c, headOrDefault), caller.CallBindings))
          {
            throw new InvalidOperationException("SILS_EIDENTITY" + ": " + ("Unbound or cyclic Call predecessor: " + headOrDefault));
          }
          fSharpList = fSharpList2;
        }
        List<SilsInputTest> list = new List<SilsInputTest>();
        List<SilsOutputWrite> list2 = new List<SilsOutputWrite>();
        for (FSharpList<string> fSharpList3 = c.IoSpecs; fSharpList3.TailOrNull != null; fSharpList3 = fSharpList3.TailOrNull)
        {
          string headOrDefault2 = fSharpList3.HeadOrDefault;
          Tuple<string, PlantPortType, string, string> tuple = SilsIrCompiler.parseIo(headOrDefault2);
          string item = tuple.Item4;
          PlantPortType item2 = tuple.Item2;
          string item3 = tuple.Item1;
          string item4 = tuple.Item3;
          if (string.Equals(item3, "input"))
          {
            SilsInputTest silsInputTest = SilsIrCompiler.inputTest(item2, item4, item);
            SilsIrCompiler.checkInputPort(inputs, silsInputTest);
            list.Add(silsInputTest);
            continue;
          }
          if (!item.StartsWith("=") || item.StartsWith("=="))
          {
            throw new InvalidOperationException("SILS_EUNSUPPORTED_IO" + ": " + "Call output assignment required");
          }
          FSharpOption<AstOutputSpec> outputSpec = StructuredIoSpec.tryParseOutput(headOrDefault2);
          string value = outputSpec != null ? outputSpec.Value.ValueExpr : item.Substring(1).Trim();
          string executionValue = CoreEngine.expressionForExecution(ir.LanguageVersion, value);
          // Call outputs compile in the caller's scope but must go to ports owned by the target
          // Work's System, unlike Work outputs, which must be owned by the Work's own System.
          ScalarExpression scalarExpression = SilsIrCompiler.require(TypedInput.compileExecution(ir.LanguageVersion, IrInputBindings.workScope(caller), bindings, executionValue));
          ScalarKind value2 = SilsIrCompiler.require(TypedInput.inferExecutionKind(ir.LanguageVersion, scalarExpression));
          if (!value2.Equals(SilsIrCompiler.portKind(item2), LanguagePrimitives.GenericEqualityComparer))
          {
            throw new InvalidOperationException("SILS_EBINDING" + ": " + "Call output expression type mismatch");
          }
          FSharpOption<PlantPort> value3 = outputs.TryFind(item4);
          if (value3 == null || !value3.Value.ValueType.Equals(item2, LanguagePrimitives.GenericEqualityComparer) || !string.Equals(value3.Value.Owner, irWork.SystemName))
          {
            throw new InvalidOperationException("SILS_EOWNER" + ": " + ("Call output must bind its exact target device writer: " + item4));
          }
          // A channel may not be written both by the target Work's plan and by the call, nor twice
          // within one call; e.g. a call writing Y when the target Work already writes Y throws.
          if (ListModule.Exists(new cv(item4), workPlans[irWork.Id].Outputs) || SeqModule.Exists(new cx(item4), list2))
          {
            throw new InvalidOperationException("SILS_EOWNER" + ": " + ("Call/Work duplicate output writer: " + item4));
          }
          list2.Add(new SilsOutputWrite(item4, item2, scalarExpression));
        }
        // Interlocks are registered in the shared guards list here, and are separately compiled
        // again through cy into the call plan itself.
        for (FSharpList<IrInterlockSpec> fSharpList4 = c.Interlocks; fSharpList4.TailOrNull != null; fSharpList4 = fSharpList4.TailOrNull)
        {
          IrInterlockSpec cilk = fSharpList4.HeadOrDefault;
          SilsIrCompiler.addExecutionGuard(ir, bindings, guards, caller, FSharpOption<string>.Some(cilk.Expr));
        }
        // The when and while guards are optional and become None when absent; the plan's uid is
        // computed by computeUid from the call id.
        return new SilsCallPlan(c.CallId, caller.Id, irWork.Id, c.PredecessorCallIds, c.ReuseCompleted, SilsIrCompiler.optionalGuard(ir, bindings, caller, c.WhenExpr), SilsIrCompiler.optionalGuard(ir, bindings, caller, c.WhileExpr), ListModule.Map(new cy(ir, bindings, caller), c.Interlocks), CoreEngine.computeUid("call", c.CallId), SeqModule.ToList(list), SeqModule.ToList(list2));
      }
      throw new InvalidOperationException("SILS_ECAPABILITY" + ": " + "Call-local action/sensing/contact overrides require a supported profile");
    }
  }

  /// <summary>
  /// Builds every call plan of one caller by running cz over its CallBindings in list order; the
  /// first failing call throws and no list is returned.
  /// </summary>
  [Serializable]
  internal sealed class da : FSharpFunc<IrWork, FSharpList<SilsCallPlan>>
  {
    public FSharpMap<string, IrWork> byId;

    public ControlProjectIr ir;

    public FSharpMap<string, PlantPort> inputs;

    public FSharpMap<string, PlantPort> outputs;

    public FSharpList<ScalarBinding> bindings;

    public List<Tuple<string, ScalarExpression>> guards;

    public FSharpMap<string, SilsWorkPlan> workPlans;

    [DebuggerNonUserCode]
    internal da(FSharpMap<string, IrWork> map, ControlProjectIr ir, FSharpMap<string, PlantPort> inputs, FSharpMap<string, PlantPort> outputs, FSharpList<ScalarBinding> bindings, List<Tuple<string, ScalarExpression>> guards, FSharpMap<string, SilsWorkPlan> workPlans)
    {
      byId = map;
      this.ir = ir;
      this.inputs = inputs;
      this.outputs = outputs;
      this.bindings = bindings;
      this.guards = guards;
      this.workPlans = workPlans;
    }

    public override FSharpList<SilsCallPlan> Invoke(IrWork caller)
    {
      return ListModule.Map(new cz(byId, ir, inputs, outputs, bindings, guards, workPlans, caller), caller.CallBindings);
    }
  }

  [Serializable]
  internal sealed class db : FSharpFunc<SilsOutputWrite, bool>
  {
    public string channel;

    [DebuggerNonUserCode]
    internal db(string channel)
    {
      this.channel = channel;
    }

    public override bool Invoke(SilsOutputWrite o)
    {
      return string.Equals(o.Channel, channel);
    }
  }

  /// <summary>
  /// Returns the id of a Work whose plan writes the given channel, or None, so mapping it over id
  /// and plan pairs picks out every writer of that channel.
  /// </summary>
  [Serializable]
  internal sealed class dc : FSharpFunc<Tuple<string, SilsWorkPlan>, FSharpOption<string>>
  {
    public string channel;

    [DebuggerNonUserCode]
    internal dc(string channel)
    {
      this.channel = channel;
    }

    public override FSharpOption<string> Invoke(Tuple<string, SilsWorkPlan> tupledArg)
    {
      string item = tupledArg.Item1;
      SilsWorkPlan item2 = tupledArg.Item2;
      if (ListModule.Exists(new db(channel), item2.Outputs))
      {
        return FSharpOption<string>.Some(item);
      }
      return null;
    }
  }

  /// <summary>
  /// Channel match that de applies to a call's outputs.
  /// </summary>
  [Serializable]
  internal sealed class dd : FSharpFunc<SilsOutputWrite, bool>
  {
    public string channel;

    [DebuggerNonUserCode]
    internal dd(string channel)
    {
      this.channel = channel;
    }

    public override bool Invoke(SilsOutputWrite o)
    {
      return string.Equals(o.Channel, channel);
    }
  }

  /// <summary>
  /// Returns the call's target Work id when the call writes the channel, else None; two calls to
  /// one target both yield the same id.
  /// </summary>
  [Serializable]
  internal sealed class de : FSharpFunc<SilsCallPlan, FSharpOption<string>>
  {
    public string channel;

    [DebuggerNonUserCode]
    internal de(string channel)
    {
      this.channel = channel;
    }

    public override FSharpOption<string> Invoke(SilsCallPlan c)
    {
      if (ListModule.Exists(new dd(channel), c.Outputs))
      {
        return FSharpOption<string>.Some(c.Target);
      }
      return null;
    }
  }

  /// <summary>
  /// Matches a mutex against the pair given here, whatever the order.
  /// </summary>
  [Serializable]
  internal sealed class df : FSharpFunc<IrMutex, bool>
  {
    public string left;

    public string right;

    [DebuggerNonUserCode]
    internal df(string left, string right)
    {
      this.left = left;
      this.right = right;
    }

    public override bool Invoke(IrMutex m)
    {
      // Both pairs become sets before comparing, so (A, B) matches a mutex declared as (B, A); a
      // pair with both sides equal collapses to a one-element set.
      return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(new FSharpSet<string>(FSharpList<string>.Cons(m.Left, FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty))), new FSharpSet<string>(FSharpList<string>.Cons(left, FSharpList<string>.Cons(right, FSharpList<string>.Empty))));
    }
  }

  [Serializable]
  internal sealed class dg : FSharpFunc<IrEdgeGroup, bool>
  {
    internal static readonly dg ccf = new dg();

    [DebuggerNonUserCode]
    internal dg()
    {
    }

    public override bool Invoke(IrEdgeGroup e)
    {
      // Selects transfer groups that are neither explicit resets nor self cycles and lack exactly
      // one source and one target; e.g. 2 sources and 1 target give true, 1 and 1 give false, and
      // an empty source list also gives true.
      if (e.IsTransfer && !e.IsExplicitReset && !e.IsSelfCycle)
      {
        if (e.Sources.Length != 1)
        {
          return true;
        }
        return e.Targets.Length != 1;
      }
      return false;
    }
  }

  /// <summary>
  /// Key selector returning a product binding's Id.
  /// </summary>
  [Serializable]
  internal sealed class dh : FSharpFunc<SilsProductBinding, string>
  {
    internal static readonly dh ccg = new dh();

    [DebuggerNonUserCode]
    internal dh()
    {
    }

    public override string Invoke(SilsProductBinding b)
    {
      return b.Id;
    }
  }

  [Serializable]
  internal sealed class di : FSharpFunc<SilsProductBinding, string>
  {
    internal static readonly di cch = new di();

    [DebuggerNonUserCode]
    internal di()
    {
    }

    public override string Invoke(SilsProductBinding b)
    {
      // RootId is formatted with the invariant culture, so the text does not depend on the
      // machine's locale.
      return b.RootId.ToString(null, CultureInfo.InvariantCulture);
    }
  }

  [Serializable]
  internal sealed class dj : FSharpFunc<SilsProductBinding, string>
  {
    internal static readonly dj cci = new dj();

    [DebuggerNonUserCode]
    internal dj()
    {
    }

    public override string Invoke(SilsProductBinding b)
    {
      // Joins instance and physical product ids with '/'; e.g. instance 'i1' and product 'p2' give
      // 'i1/p2'.
      return b.InstanceId + "/" + b.PhysicalProductId;
    }
  }

  [Serializable]
  internal sealed class dk : FSharpFunc<SilsProductBinding, string>
  {
    internal static readonly dk ccj = new dk();

    [DebuggerNonUserCode]
    internal dk()
    {
    }

    public override string Invoke(SilsProductBinding b)
    {
      // Key selector returning the binding's entry Work id.
      return b.EntryWorkId;
    }
  }

  [Serializable]
  internal sealed class dl : FSharpFunc<string, bool>
  {
    internal static readonly dl cck = new dl();

    [DebuggerNonUserCode]
    internal dl()
    {
    }

    public override bool Invoke(string value)
    {
      // True for null, empty or whitespace-only text.
      return String.IsNullOrWhiteSpace(value);
    }
  }

  [Serializable]
  internal sealed class dm : FSharpFunc<IrProductSchema, bool>
  {
    public SilsProductBinding b;

    [DebuggerNonUserCode]
    internal dm(SilsProductBinding b)
    {
      this.b = b;
    }

    public override bool Invoke(IrProductSchema p)
    {
      // Matches the product schema whose name equals the binding's product type.
      return string.Equals(p.Name, b.ProductType);
    }
  }

  [Serializable]
  internal sealed class dn : FSharpFunc<PlantProgram, bool>
  {
    public SilsProductBinding b;

    [DebuggerNonUserCode]
    internal dn(SilsProductBinding b)
    {
      this.b = b;
    }

    public override bool Invoke(PlantProgram p)
    {
      // Matches the plant program whose instance id equals the binding's instance id.
      return string.Equals(p.InstanceId, b.InstanceId);
    }
  }

  [Serializable]
  internal sealed class dp : FSharpFunc<PlantConveyor, FSharpList<PlantInitialProduct>>
  {
    internal static readonly dp ccl = new dp();

    [DebuggerNonUserCode]
    internal dp()
    {
    }

    public override FSharpList<PlantInitialProduct> Invoke(PlantConveyor c)
    {
      // Projects a conveyor to its initial products, so products can be gathered across conveyors.
      return c.Products;
    }
  }

  [Serializable]
  internal sealed class dq : FSharpFunc<PlantInitialProduct, bool>
  {
    public SilsProductBinding b;

    [DebuggerNonUserCode]
    internal dq(SilsProductBinding b)
    {
      this.b = b;
    }

    public override bool Invoke(PlantInitialProduct p)
    {
      // Matches an initial product whose id equals the binding's physical product id.
      return string.Equals(p.Id, b.PhysicalProductId);
    }
  }
}
