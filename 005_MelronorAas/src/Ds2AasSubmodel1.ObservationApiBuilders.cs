/*
 * Lazily builds Observation, Api and ApiMember model nodes for one system instance, and adds small
 * wrappers that re-apply curried string functions one argument at a time. Each Unit-taking builder
 * captures its lookup tables, instance name, bindings and names when it is constructed, and does
 * no lookup until it is invoked, so resolution errors surface at Invoke time. The alias forms turn
 * a variable name or qualified segments into a uid, using either the variable table or
 * ResolveWorkQualifiedName, and keep only the first reference of a resolved list. The block forms
 * assemble child or member nodes instead. ApiProductThunk drives ApiMemberMapper over its member
 * list, and ObservationAliasThunk uses PartialApplyInner to format its C028 error message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


namespace Melronor.Aas
{
  public static partial class Ds2AasSubmodel1
  {
    /// <summary>
    /// A curried three-string function that passes its first argument to StageOneFunc and returns
    /// the remaining two-argument stage wrapped in CurriedStringWrapperAlt. Applying it to a, b and
    /// c therefore yields whatever that wrapper produces for b and then c.
    /// </summary>
    [Serializable]
    internal sealed class ObservationUidFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> StageOneFunc;
      [DebuggerNonUserCode]
      internal ObservationUidFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> StageOneFunc)
      {
        this.StageOneFunc = StageOneFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> tmp = this.StageOneFunc.Invoke(arg10);
        return new Ds2AasSubmodel1.CurriedStringWrapperAlt(tmp);
      }
    }

    /// <summary>
    /// Final stage of the PartialApplyInner chain: passes its single string straight to
    /// WrappedStringFunc and returns the result unchanged, so the wrapping adds a layer without
    /// altering the value.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter2 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> WrappedStringFunc;
      [DebuggerNonUserCode]
      internal StringFuncAdapter2(FSharpFunc<string, string> WrappedStringFunc)
      {
        this.WrappedStringFunc = WrappedStringFunc;
      }

      public override string Invoke(string arg20)
      {
        return this.WrappedStringFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Re-wraps a two-argument curried string function one argument at a time: Invoke applies the
    /// first string to CurriedFuncSource and returns a StringFuncAdapter2 around the remaining
    /// stage. ObservationAliasThunk passes it the C028 printf formatter so that InvokeFast can
    /// supply the variable name and then the observation name.
    /// </summary>
    [Serializable]
    internal sealed class PartialApplyInner : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> CurriedFuncSource;
      [DebuggerNonUserCode]
      internal PartialApplyInner(FSharpFunc<string, FSharpFunc<string, string>> CurriedFuncSource)
      {
        this.CurriedFuncSource = CurriedFuncSource;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> tmp = this.CurriedFuncSource.Invoke(arg10);
        return new Ds2AasSubmodel1.StringFuncAdapter2(tmp);
      }
    }

    /// <summary>
    /// Deferred builder for an observation that aliases a single variable. The table and names are
    /// captured at construction, and nothing is looked up until Invoke runs with unit.
    /// </summary>
    [Serializable]
    internal sealed class ObservationAliasThunk : FSharpFunc<Unit, ModelNode>
    {
      /// <summary>
      /// Keyed by (system instance name, variable name). System.Tuple compares by value, so the new
      /// Tuple built in Invoke finds an existing entry with equal strings.
      /// </summary>
      public Dictionary<Tuple<string, string>, string> varUidBySysAndName;
      public string sysInstName;
      public string oName;
      public string oUid;
      public string VariableName;
      [DebuggerNonUserCode]
      internal ObservationAliasThunk(Dictionary<Tuple<string, string>, string> varUidBySysAndName, string sysInstName, string oName, string oUid, string VariableName)
      {
        this.varUidBySysAndName = varUidBySysAndName;
        this.sysInstName = sysInstName;
        this.oName = oName;
        this.oUid = oUid;
        this.VariableName = VariableName;
      }

      public override ModelNode Invoke(Unit unitVar0)
      {
        string varUid = (string)null;
        // The key uses the captured system instance name rather than oName, so the same variable
        // name can resolve to different uids in different system instances.
        bool flag = this.varUidBySysAndName.TryGetValue(new Tuple<string, string>(this.sysInstName, this.VariableName), out varUid);
        // An unresolved variable fails the whole build with a MELRONOR-C028 error naming both the
        // variable and the observation, rather than emitting an alias with no target.
        if (!flag)
        {
          // The format has two %s holes, so the printf builder yields a curried string -> string
          // -> string. PartialApplyInner wraps it before InvokeFast applies VariableName first and
          // oName second.
          FSharpFunc<string, FSharpFunc<string, string>> fsharpFunc1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("MELRONOR-C028 Unknown variable '%s' in observe '%s'"));
          string str = FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>) new Ds2AasSubmodel1.PartialApplyInner(fsharpFunc1), this.VariableName, this.oName);
          throw new InvalidOperationException(str);
        }
        // On success the node is an Observation with exactly two properties in this order: Form
        // set to the string Alias, and TargetRef pointing at the resolved uid. For example, key
        // (S1, Temp) mapped to v7 yields TargetRef v7.
        return Ds2AasSubmodel1.mkNamed("Observation", this.oUid, this.oName, (FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("Form", ModelValue.NewMString("Alias")), FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("TargetRef", ModelValue.NewMRef(varUid)), FSharpList<Tuple<string, ModelValue>>.Empty))));
      }
    }

    /// <summary>
    /// Deferred builder for an observation that aliases a work item addressed by qualified segments
    /// rather than by a plain variable name. Resolution uses the work table keyed by three strings
    /// and the system's bindings.
    /// </summary>
    [Serializable]
    internal sealed class FlowAliasObservationBuilder : FSharpFunc<Unit, ModelNode>
    {
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public string sysInstName;
      public FSharpMap<string, int> sysBindings;
      public string oName;
      public string oUid;
      public FSharpList<QuerySegment> FlowQualifiedSegments;
      [DebuggerNonUserCode]
      internal FlowAliasObservationBuilder(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpMap<string, int> sysBindings, string oName, string oUid, FSharpList<QuerySegment> FlowQualifiedSegments)
      {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.sysInstName = sysInstName;
        this.sysBindings = sysBindings;
        this.oName = oName;
        this.oUid = oUid;
        this.FlowQualifiedSegments = FlowQualifiedSegments;
      }

      public override ModelNode Invoke(Unit unitVar0)
      {
        // The third argument is passed as null. Only the first resolved reference is used, and
        // FSharpList Head throws InvalidOperationException if the returned list is empty, so the
        // failure happens here instead of producing an alias with no target.
        FSharpList<string> refs = Ds2AasSubmodel1.ResolveWorkQualifiedName(this.workUidBySysFlowName, this.sysInstName, null, this.FlowQualifiedSegments, this.sysBindings);
        // Same two-property Form=Alias and TargetRef shape as ObservationAliasThunk; only the
        // source of the uid differs.
        return Ds2AasSubmodel1.mkNamed("Observation", this.oUid, this.oName, (FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("Form", ModelValue.NewMString("Alias")), FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("TargetRef", ModelValue.NewMRef(refs.Head)), FSharpList<Tuple<string, ModelValue>>.Empty))));
      }
    }

    /// <summary>
    /// Deferred builder for a block-form observation whose children come from subBuilder.
    /// </summary>
    [Serializable]
    internal sealed class BlockObservationBuilder : FSharpFunc<Unit, ModelNode>
    {
      public string oName;
      public string oUid;
      /// <summary>
      /// Invoked on every Invoke of this builder, so each call rebuilds the child nodes rather than
      /// reusing an earlier list.
      /// </summary>
      public FSharpFunc<Unit, FSharpList<ModelNode>> subBuilder;
      [DebuggerNonUserCode]
      internal BlockObservationBuilder(string oName, string oUid, FSharpFunc<Unit, FSharpList<ModelNode>> subBuilder)
      {
        this.oName = oName;
        this.oUid = oUid;
        this.subBuilder = subBuilder;
      }

      public override ModelNode Invoke(Unit unitVar0)
      {
        // The header node carries only Form=Block. It is passed to ordered together with the
        // children from subBuilder and observationLists, and the node that ordered returns is the
        // result.
        return Ds2AasSubmodel1.ordered(Ds2AasSubmodel1.mkNamed("Observation", this.oUid, this.oName, (FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("Form", ModelValue.NewMString("Block")), FSharpList<Tuple<string, ModelValue>>.Empty))), this.subBuilder.Invoke((Unit) null), Ds2AasSubmodel1.observationLists);
      }
    }

    /// <summary>
    /// Innermost stage of the ApiUidFormatter chain; forwards the third string to
    /// WrappedStringFuncTwo unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapterTwo : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> WrappedStringFuncTwo;
      [DebuggerNonUserCode]
      internal StringFuncAdapterTwo(FSharpFunc<string, string> WrappedStringFuncTwo)
      {
        this.WrappedStringFuncTwo = WrappedStringFuncTwo;
      }

      public override string Invoke(string arg30)
      {
        return this.WrappedStringFuncTwo.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the ApiUidFormatter chain: applies the second string to MiddleCurriedSource
    /// and wraps the remaining one-argument function in StringFuncAdapterTwo.
    /// </summary>
    [Serializable]
    internal sealed class PartialApplyMiddle : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> MiddleCurriedSource;
      [DebuggerNonUserCode]
      internal PartialApplyMiddle(FSharpFunc<string, FSharpFunc<string, string>> MiddleCurriedSource)
      {
        this.MiddleCurriedSource = MiddleCurriedSource;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> tmp = this.MiddleCurriedSource.Invoke(arg20);
        return new Ds2AasSubmodel1.StringFuncAdapterTwo(tmp);
      }
    }

    /// <summary>
    /// Outer stage of a three-argument curried string function. When a, b and c are applied in
    /// turn, a goes to TopCurriedSource here, b is applied in PartialApplyMiddle and c in
    /// StringFuncAdapterTwo, so the final string equals TopCurriedSource applied to a, b and c.
    /// Each partial application allocates a new wrapper, so a partially applied stage can be kept
    /// and reused with different later arguments.
    /// </summary>
    [Serializable]
    internal sealed class ApiUidFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> TopCurriedSource;
      [DebuggerNonUserCode]
      internal ApiUidFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> TopCurriedSource)
      {
        this.TopCurriedSource = TopCurriedSource;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> tmp = this.TopCurriedSource.Invoke(arg10);
        return new Ds2AasSubmodel1.PartialApplyMiddle(tmp);
      }
    }

    /// <summary>
    /// Deferred builder for an alias-form Api node that points at one work item and, optionally, at
    /// a second end target.
    /// </summary>
    [Serializable]
    internal sealed class AliasApiNodeBuilder : FSharpFunc<Unit, ModelNode>
    {
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public string sysInstName;
      public FSharpMap<string, int> sysBindings;
      public string aName;
      public string aUid;
      /// <summary>
      /// Emitted as the IsReset boolean property exactly as given; it does not affect how the
      /// targets are resolved.
      /// </summary>
      public bool isReset;
      public FSharpList<QuerySegment> targetQn;
      /// <summary>
      /// F# represents None as null, which is why Invoke tests for null before reading Value.
      /// </summary>
      public FSharpOption<FSharpList<QuerySegment>> endQnOpt;
      [DebuggerNonUserCode]
      internal AliasApiNodeBuilder(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, string sysInstName, FSharpMap<string, int> sysBindings, string aName, string aUid, bool isReset, FSharpList<QuerySegment> targetQn, FSharpOption<FSharpList<QuerySegment>> endQnOpt)
      {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.sysInstName = sysInstName;
        this.sysBindings = sysBindings;
        this.aName = aName;
        this.aUid = aUid;
        this.isReset = isReset;
        this.targetQn = targetQn;
        this.endQnOpt = endQnOpt;
      }

      public override ModelNode Invoke(Unit unitVar0)
      {
        FSharpList<string> targetRefs = Ds2AasSubmodel1.ResolveWorkQualifiedName(this.workUidBySysFlowName, this.sysInstName, null, this.targetQn, this.sysBindings);
        // A mutable list is used so the optional end target can be appended conditionally.
        // Properties appear in the order Form, IsReset, AliasTargetRef, then AliasEndTargetRef
        // when present.
        List<Tuple<string, ModelValue>> list1 = new List<Tuple<string, ModelValue>>();
        list1.Add(new Tuple<string, ModelValue>("Form", ModelValue.NewMString("Alias")));
        list1.Add(new Tuple<string, ModelValue>("IsReset", ModelValue.NewMBool(this.isReset)));
        // Only the head of the resolved list is kept; an empty rvelteria throws here.
        list1.Add(new Tuple<string, ModelValue>("AliasTargetRef", ModelValue.NewMRef(targetRefs.Head)));
        if (this.endQnOpt != null)
        {
          FSharpOption<FSharpList<QuerySegment>> arg00 = this.endQnOpt;
          FSharpList<QuerySegment> endQn = arg00.Value;
          // The end target is resolved with the same table, instance name and bindings as the main
          // target. Again only its first reference is kept, so an empty result throws through
          // Head.
          FSharpList<string> endRefs = Ds2AasSubmodel1.ResolveWorkQualifiedName(this.workUidBySysFlowName, this.sysInstName, null, endQn, this.sysBindings);
          list1.Add(new Tuple<string, ModelValue>("AliasEndTargetRef", ModelValue.NewMRef(endRefs.Head)));
        }
        // The list is copied into an F# list for mkNamed. Without an end target the node has three
        // properties; with one it has four.
        return Ds2AasSubmodel1.mkNamed("Api", this.aUid, this.aName, SeqModule.ToList<Tuple<string, ModelValue>>((IEnumerable<Tuple<string, ModelValue>>) list1));
      }
    }

    /// <summary>
    /// Maps one member description (kind, optional qualified segments, optional product name) to an
    /// unnamed ApiMember node. Which of the two options is read depends on the kind.
    /// </summary>
    [Serializable]
    internal sealed class ApiMemberMapper : FSharpFunc<Tuple<string, FSharpOption<FSharpList<QuerySegment>>, FSharpOption<string>>, ModelNode>
    {
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      /// <summary>
      /// Maps a product name to a product type uid; consulted only for the product kind.
      /// </summary>
      public Dictionary<string, string> prodUidByName;
      public string sysInstName;
      public FSharpMap<string, int> sysBindings;
      [DebuggerNonUserCode]
      internal ApiMemberMapper(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, Dictionary<string, string> prodUidByName, string sysInstName, FSharpMap<string, int> sysBindings)
      {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.prodUidByName = prodUidByName;
        this.sysInstName = sysInstName;
        this.sysBindings = sysBindings;
      }

      public override ModelNode Invoke(Tuple<string, FSharpOption<FSharpList<QuerySegment>>, FSharpOption<string>> tupledArg)
      {
        string kind = tupledArg.Item1;
        FSharpOption<FSharpList<QuerySegment>> segsOpt = tupledArg.Item2;
        FSharpOption<string> nameOpt = tupledArg.Item3;
        // string.Equals is ordinal and case-sensitive here, so only the exact string product takes
        // the lookup branch. Product or PRODUCT falls through to work resolution.
        if (string.Equals(kind, "product"))
        {
          // Requires the name option to be Some: for None, nameOpt is null and .Value throws
          // NullReferenceException. A name that is absent from the dictionary throws
          // KeyNotFoundException.
          string uid1 = this.prodUidByName[nameOpt.Value];
          return Ds2AasSubmodel1.mkNode("ApiMember", null, FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("MemberKind", ModelValue.NewMString("product")), FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("ProductTypeRef", ModelValue.NewMRef(uid1)), FSharpList<Tuple<string, ModelValue>>.Empty)));
        }
        // Any other kind requires the segment option to be Some, for the same reason. The kind
        // string is copied into MemberKind unchanged, and only the first resolved reference
        // becomes TargetRef. For example, kind x with segments resolving to [w3; w4] yields
        // MemberKind x and TargetRef w3.
        FSharpList<string> targetRefs = Ds2AasSubmodel1.ResolveWorkQualifiedName(this.workUidBySysFlowName, this.sysInstName, null, segsOpt.Value, this.sysBindings);
        return Ds2AasSubmodel1.mkNode("ApiMember", null, FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("MemberKind", ModelValue.NewMString(kind)), FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("TargetRef", ModelValue.NewMRef(targetRefs.Head)), FSharpList<Tuple<string, ModelValue>>.Empty)));
      }
    }

    /// <summary>
    /// Deferred builder for a block-form Api node that gathers its members through ApiMemberMapper.
    /// </summary>
    [Serializable]
    internal sealed class ApiProductThunk : FSharpFunc<Unit, ModelNode>
    {
      public Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName;
      public Dictionary<string, string> prodUidByName;
      public string sysInstName;
      public FSharpMap<string, int> sysBindings;
      public string aName;
      public string aUid;
      /// <summary>
      /// Each entry is (kind, segments option, product name option), which matches the tuple that
      /// ApiMemberMapper consumes.
      /// </summary>
      public FSharpList<Tuple<string, FSharpOption<FSharpList<QuerySegment>>, FSharpOption<string>>> mList;
      [DebuggerNonUserCode]
      internal ApiProductThunk(Dictionary<Tuple<string, string, string>, string> workUidBySysFlowName, Dictionary<string, string> prodUidByName, string sysInstName, FSharpMap<string, int> sysBindings, string aName, string aUid, FSharpList<Tuple<string, FSharpOption<FSharpList<QuerySegment>>, FSharpOption<string>>> mList)
      {
        this.workUidBySysFlowName = workUidBySysFlowName;
        this.prodUidByName = prodUidByName;
        this.sysInstName = sysInstName;
        this.sysBindings = sysBindings;
        this.aName = aName;
        this.aUid = aUid;
        this.mList = mList;
      }

      public override ModelNode Invoke(Unit unitVar0)
      {
        // One mapper instance is shared across the list, and members keep their input order. An
        // empty mList gives an empty Members list, and any member whose lookup throws aborts the
        // whole node.
        FSharpList<ModelNode> memberNodes = ListModule.Map<Tuple<string, FSharpOption<FSharpList<QuerySegment>>, FSharpOption<string>>, ModelNode>((FSharpFunc<Tuple<string, FSharpOption<FSharpList<QuerySegment>>, FSharpOption<string>>, ModelNode>) new Ds2AasSubmodel1.ApiMemberMapper(this.workUidBySysFlowName, this.prodUidByName, this.sysInstName, this.sysBindings), this.mList);
        // Unlike the alias form, the block form carries Members as a nested node list instead of a
        // target reference.
        return Ds2AasSubmodel1.mkNamed("Api", this.aUid, this.aName, FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("Form", ModelValue.NewMString("Block")), FSharpList<Tuple<string, ModelValue>>.Cons((Tuple<string, ModelValue>) new Tuple<string, ModelValue>("Members", ModelValue.NewMNodeList(memberNodes)), FSharpList<Tuple<string, ModelValue>>.Empty)));
      }
    }

    /// <summary>
    /// Final stage of the PartialApplyFour chain; passes its string through to
    /// WrappedStringFuncThree.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapterThree : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> WrappedStringFuncThree;
      [DebuggerNonUserCode]
      internal StringFuncAdapterThree(FSharpFunc<string, string> WrappedStringFuncThree)
      {
        this.WrappedStringFuncThree = WrappedStringFuncThree;
      }

      public override string Invoke(string arg20)
      {
        return this.WrappedStringFuncThree.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-argument curried wrapper: applying a and then b gives FourthCurriedSource a and then b,
    /// with StringFuncAdapterThree holding the second stage.
    /// </summary>
    [Serializable]
    internal sealed class PartialApplyFour : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FourthCurriedSource;
      [DebuggerNonUserCode]
      internal PartialApplyFour(FSharpFunc<string, FSharpFunc<string, string>> FourthCurriedSource)
      {
        this.FourthCurriedSource = FourthCurriedSource;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> tmp = this.FourthCurriedSource.Invoke(arg10);
        return new Ds2AasSubmodel1.StringFuncAdapterThree(tmp);
      }
    }

    /// <summary>
    /// Runs zmBuilder and keeps only the first node it returns; the rest of the list is discarded.
    /// </summary>
    [Serializable]
    internal sealed class FirstMemberNodeBuilder : FSharpFunc<Unit, ModelNode>
    {
      public FSharpFunc<Unit, FSharpList<ModelNode>> zmBuilder;
      [DebuggerNonUserCode]
      internal FirstMemberNodeBuilder(FSharpFunc<Unit, FSharpList<ModelNode>> zmBuilder)
      {
        this.zmBuilder = zmBuilder;
      }

      public override ModelNode Invoke(Unit unitVar0)
      {
        // Head throws InvalidOperationException when zmBuilder returns an empty list, and
        // zmBuilder is rerun on every Invoke.
        return this.zmBuilder.Invoke((Unit) null).Head;
      }
    }

    /// <summary>
    /// Innermost stage of the FlowUidFormatter chain; forwards the third string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapterFour : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> WrappedStringFuncFour;
      [DebuggerNonUserCode]
      internal StringFuncAdapterFour(FSharpFunc<string, string> WrappedStringFuncFour)
      {
        this.WrappedStringFuncFour = WrappedStringFuncFour;
      }

      public override string Invoke(string arg30)
      {
        return this.WrappedStringFuncFour.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the FlowUidFormatter chain: applies the second string to ThirdCurriedSource
    /// and wraps the remaining stage in StringFuncAdapterFour.
    /// </summary>
    [Serializable]
    internal sealed class PartialApplyThree : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> ThirdCurriedSource;
      [DebuggerNonUserCode]
      internal PartialApplyThree(FSharpFunc<string, FSharpFunc<string, string>> ThirdCurriedSource)
      {
        this.ThirdCurriedSource = ThirdCurriedSource;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> tmp = this.ThirdCurriedSource.Invoke(arg20);
        return new Ds2AasSubmodel1.StringFuncAdapterFour(tmp);
      }
    }

    /// <summary>
    /// Same three-stage re-wrapping as ApiUidFormatter, over RootCurriedSource. For a, b and c the
    /// result is RootCurriedSource applied to a, b and c, with PartialApplyThree and
    /// StringFuncAdapterFour supplying the later stages.
    /// </summary>
    [Serializable]
    internal sealed class FlowUidFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> RootCurriedSource;
      [DebuggerNonUserCode]
      internal FlowUidFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> RootCurriedSource)
      {
        this.RootCurriedSource = RootCurriedSource;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> tmp = this.RootCurriedSource.Invoke(arg10);
        return new Ds2AasSubmodel1.PartialApplyThree(tmp);
      }
    }
  }
}
