/*
 * Holds small F# function objects that GrafcetModel passes to list, option and map operations
 * during the Grafcet export. Some only read one field, such as the skip-when expression, call
 * index, edge index, work id, endpoint ref or output channel; they hold no state, so each is
 * exposed as one shared static instance. Others capture context such as the language version, the
 * project IR or a map from work id to work. They use it to parse guard and interlock text into
 * GrafcetTerm values, to match works against call targets, or to find the works that endpoints
 * refer to. StepEdgeTermBuilder and TransitionTermBuilder build the transition conditions for one
 * edge group, and the StringPipe and ChartPairFormatter chains apply curried formatting functions
 * one argument at a time.
 */
using System;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Export;
using Melronor.Export.PlcOpen;
using Melronor.Codegen;
using Melronor.Ir;
namespace Melronor.Export.PlcOpen {
  public static partial class GrafcetModel {
    /// <summary>
    /// Projects a work declaration to its optional skip-when expression text; the option is
    /// returned as stored, so a work without one yields None.
    /// </summary>
    internal sealed class SkipWhenExprSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.WorkDecl, global::Microsoft.FSharp.Core.FSharpOption<string>> {
      /// <summary>
      /// Single shared instance; the selector holds no state, so one object serves every call.
      /// </summary>
      internal static readonly global::Melronor.Export.PlcOpen.GrafcetModel.SkipWhenExprSelector SkipWhenInstance = new global::Melronor.Export.PlcOpen.GrafcetModel.SkipWhenExprSelector();
      internal SkipWhenExprSelector() { }
      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Melronor.Core.WorkDecl wd) { return wd.SkipWhenExpr; }
    }
    internal sealed partial class GuardParserClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Melronor.Export.PlcOpen.GrafcetTerm> {
      /// <summary>
      /// Language version handed to the guard parser on every call; set once in the constructor.
      /// </summary>
      public string languageVersion;
      internal GuardParserClosure(string languageVersion) { this.languageVersion = languageVersion; }
      /// <summary>
      /// Parses one guard string with the captured language version and returns the
      /// parseGuardString result unchanged.
      /// </summary>
      public override global::Melronor.Export.PlcOpen.GrafcetTerm Invoke(string guardText) {
        return global::Melronor.Export.PlcOpen.GrafcetTermOps.parseGuardString(this.languageVersion, guardText);
      }
    }
    /// <summary>
    /// Parses an interlock's source expression from a (work, interlock) pair, so it can be mapped
    /// directly over paired sequences.
    /// </summary>
    internal sealed class InterlockGuardParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec>, global::Melronor.Export.PlcOpen.GrafcetTerm> {
      public global::Melronor.Ir.ControlProjectIr ir;
      internal InterlockGuardParser(global::Melronor.Ir.ControlProjectIr ir) { this.ir = ir; }
      public override global::Melronor.Export.PlcOpen.GrafcetTerm Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrInterlockSpec> tupledArg) {
        global::Melronor.Ir.IrWork x = tupledArg.Item1;
        global::Melronor.Ir.IrInterlockSpec cilk = tupledArg.Item2;
        // The language version comes from the project IR, not from the pair, so every interlock
        // parsed through one instance uses the same version.
        return global::Melronor.Export.PlcOpen.GrafcetTermOps.parseGuardString(this.ir.LanguageVersion, cilk.SourceExpr);
      }
    }
    /// <summary>
    /// Projects a call spec to its CallIndex, for use as a sort or grouping key.
    /// </summary>
    internal sealed class CallIndexSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrCallSpec, int> {
      internal static readonly global::Melronor.Export.PlcOpen.GrafcetModel.CallIndexSelector CallIndexInstance = new global::Melronor.Export.PlcOpen.GrafcetModel.CallIndexSelector();
      internal CallIndexSelector() { }
      public override int Invoke(global::Melronor.Ir.IrCallSpec c) { return c.CallIndex; }
    }
    /// <summary>
    /// Tests whether a work is the target of the captured call spec.
    /// </summary>
    internal sealed class CallTargetMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool> {
      public global::Melronor.Ir.IrCallSpec CallSpec;
      internal CallTargetMatcher(global::Melronor.Ir.IrCallSpec cb) { this.CallSpec = cb; }
      public override bool Invoke(global::Melronor.Ir.IrWork tw) {
        // Three ordinal, case-sensitive ways to match: TargetWorkId equals the work's Id, or its
        // QualifiedId, or the pair (SystemName, SourceName) equals (TargetSystemName,
        // TargetWorkId). Example: target system "S1" with target id "Feed" matches a work whose
        // SystemName is "S1" and SourceName is "Feed" even when its Id differs.
        return System.String.Equals(tw.Id, this.CallSpec.TargetWorkId) || System.String.Equals(tw.QualifiedId, this.CallSpec.TargetWorkId) || (System.String.Equals(tw.SystemName, this.CallSpec.TargetSystemName) && System.String.Equals(tw.SourceName, this.CallSpec.TargetWorkId));
      }
    }
    /// <summary>
    /// Tests whether a work is identified by the captured id, accepting either its short Id or its
    /// QualifiedId; the comparison is ordinal and case-sensitive.
    /// </summary>
    internal sealed class WorkIdMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool> {
      public string TargetId;
      internal WorkIdMatcher(string oid) { this.TargetId = oid; }
      public override bool Invoke(global::Melronor.Ir.IrWork ow) {
        return System.String.Equals(ow.Id, this.TargetId) || System.String.Equals(ow.QualifiedId, this.TargetId);
      }
    }
    /// <summary>
    /// Last link of a four-argument curried string function: applies the fourth argument to the
    /// function left after the first three.
    /// </summary>
    internal sealed class StringPipeFinal : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc4;
      internal StringPipeFinal(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4) { this.InnerFunc4 = clo4; }
      /// <summary>
      /// Returns whatever the wrapped function yields and does no processing of its own.
      /// </summary>
      public override string Invoke(string arg40) { return this.InnerFunc4.Invoke(arg40); }
    }
    /// <summary>
    /// Third link: applies the third argument and wraps the remaining one-argument function in
    /// StringPipeFinal.
    /// </summary>
    internal sealed class StringPipeStage3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunc3;
      internal StringPipeStage3(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3) { this.InnerFunc3 = clo3; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30) { global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4 = this.InnerFunc3.Invoke(arg30);
                                                                                                      return new global::Melronor.Export.PlcOpen.GrafcetModel.StringPipeFinal(clo4); }
    }
    /// <summary>
    /// Second link: applies the second argument and wraps the remaining two-argument function in
    /// StringPipeStage3.
    /// </summary>
    internal sealed class StringPipeStage2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunc2;
      internal StringPipeStage2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2) { this.InnerFunc2 = clo2; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20) {
                                                                                                     global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3 = this.InnerFunc2.Invoke(arg20);
                                                                                                     return new global::Melronor.Export.PlcOpen.GrafcetModel.StringPipeStage3(clo3);
                                                                                                   }
    }
    /// <summary>
    /// Entry of the chain: wraps a curried function of four strings. Invoking it with a, then b, c
    /// and d passes through Stage2, Stage3 and Final and ends in InnerFunc1 a b c d. Each step
    /// allocates one wrapper, so a partial application can be stored and finished later.
    /// </summary>
    internal sealed class StringPipeStage1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> InnerFunc1;
      internal StringPipeStage1(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1) { this.InnerFunc1 = clo1; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10) {
                                                                                                                     global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2 = this.InnerFunc1.Invoke(arg10);
                                                                                                                     return new global::Melronor.Export.PlcOpen.GrafcetModel.StringPipeStage2(clo2);
                                                                                                                   }
    }
    /// <summary>
    /// Projects an output spec to its optional channel name, returned as stored.
    /// </summary>
    internal sealed class OutputChannelGetter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AstOutputSpec, global::Microsoft.FSharp.Core.FSharpOption<string>> {
      internal static readonly global::Melronor.Export.PlcOpen.GrafcetModel.OutputChannelGetter ChannelOptInstance = new global::Melronor.Export.PlcOpen.GrafcetModel.OutputChannelGetter();
      internal OutputChannelGetter() { }
      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Melronor.Core.AstOutputSpec o) { return o.ChannelOpt; }
    }
    /// <summary>
    /// Same projection as OutputChannelGetter, exposed through its own shared instance
    /// ChannelOptInstanceB.
    /// </summary>
    internal sealed class OutputChannelSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AstOutputSpec, global::Microsoft.FSharp.Core.FSharpOption<string>> {
      internal static readonly global::Melronor.Export.PlcOpen.GrafcetModel.OutputChannelSelector ChannelOptInstanceB = new global::Melronor.Export.PlcOpen.GrafcetModel.OutputChannelSelector();
      internal OutputChannelSelector() { }
      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Melronor.Core.AstOutputSpec o) { return o.ChannelOpt; }
    }
    /// <summary>
    /// Turns an input spec into an optional boolean term over its channel variable, negated when
    /// the condition compares against false.
    /// </summary>
    internal sealed class InputConditionToTerm : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AstInputSpec, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.PlcOpen.GrafcetTerm>> {
      internal static readonly global::Melronor.Export.PlcOpen.GrafcetModel.InputConditionToTerm InputTermInstance = new global::Melronor.Export.PlcOpen.GrafcetModel.InputConditionToTerm();
      internal InputConditionToTerm() { }
      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.PlcOpen.GrafcetTerm> Invoke(global::Melronor.Core.AstInputSpec inp) {
        // Only a present channel with visible characters produces a term; a missing channel (null
        // option) or a blank name such as "  " falls through to the None result at the end.
        var copyOfStruct = inp.ChannelOpt;
        if (copyOfStruct != null) {
          var value = copyOfStruct.Value;
          if (!System.String.IsNullOrWhiteSpace(value)) {
            string varName = inp.ChannelOpt.Value;
            // The channel name serves both as the variable name and as the optional second value.
            global::Melronor.Export.PlcOpen.GrafcetTerm baseTerm = GrafcetTerm.NewGtBoolVar(varName, FSharpOption<string>.Some(varName));
            { var _source10_1 = inp.Condition;
              // Only an InputCompare condition can negate; every other condition kind keeps the
              // plain variable.
              if (_source10_1.IsInputCompare) { var _pat10_2_v0 = ((global::Melronor.Core.AstInputCondition.InputCompare)_source10_1).rhs;
                                                // The rhs counts as false when it is "false" in any
                                                // letter case or exactly "0". Example: rhs "FALSE"
                                                // gives mkNot(var), while "0.0", "true" or "1" give
                                                // the plain var.
                                                if (_pat10_2_v0.Equals("false", global::System.StringComparison.OrdinalIgnoreCase) || _pat10_2_v0 == ("0")) { return FSharpOption<global::Melronor.Export.PlcOpen.GrafcetTerm>.Some(GrafcetTermOps.mkNot(baseTerm)); } else { return FSharpOption<global::Melronor.Export.PlcOpen.GrafcetTerm>.Some(baseTerm); } } else { return FSharpOption<global::Melronor.Export.PlcOpen.GrafcetTerm>.Some(baseTerm); }
            }
          }
        }
        // Reached when the channel is absent or blank; null is how F# represents None.
        return null;
      }
    }
    /// <summary>
    /// Parses a raw guard string with the captured language version, the same way
    /// GuardParserClosure does.
    /// </summary>
    internal sealed class GuardStringParser : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Melronor.Export.PlcOpen.GrafcetTerm> {
      public string languageVersion;
      internal GuardStringParser(string languageVersion) { this.languageVersion = languageVersion; }
      public override global::Melronor.Export.PlcOpen.GrafcetTerm Invoke(string rawGuard) { return GrafcetTermOps.parseGuardString(this.languageVersion, rawGuard); }
    }
    /// <summary>
    /// Same parsing as GuardStringParser, with its own captured language version.
    /// </summary>
    internal sealed class GuardStringParserB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Melronor.Export.PlcOpen.GrafcetTerm> {
      public string languageVersion;
      internal GuardStringParserB(string languageVersion) { this.languageVersion = languageVersion; }
      public override global::Melronor.Export.PlcOpen.GrafcetTerm Invoke(string rawGuard) { return GrafcetTermOps.parseGuardString(this.languageVersion, rawGuard); }
    }
    /// <summary>
    /// Parses an interlock spec's SourceExpr directly, taking the spec alone rather than the (work,
    /// spec) pair that InterlockGuardParser takes.
    /// </summary>
    internal sealed class InterlockSourceParser : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Export.PlcOpen.GrafcetTerm> {
      public global::Melronor.Ir.ControlProjectIr ir;
      internal InterlockSourceParser(global::Melronor.Ir.ControlProjectIr ir) { this.ir = ir; }
      /// <summary>
      /// The language version is read from the captured IR at each call, not copied when the object
      /// is built.
      /// </summary>
      public override global::Melronor.Export.PlcOpen.GrafcetTerm Invoke(global::Melronor.Ir.IrInterlockSpec cilk) { return GrafcetTermOps.parseGuardString(this.ir.LanguageVersion, cilk.SourceExpr); }
    }
    /// <summary>
    /// Same role as StringPipeFinal, ending the second four-argument chain.
    /// </summary>
    internal sealed class StringPipeFinalB : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc4;
      internal StringPipeFinalB(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4) { this.InnerFunc4 = clo4; }
      public override string Invoke(string arg40) { return this.InnerFunc4.Invoke(arg40); }
    }
    /// <summary>
    /// Applies the third argument and wraps the rest in StringPipeFinalB.
    /// </summary>
    internal sealed class StringPipeStage3B : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunc3;
      internal StringPipeStage3B(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3) { this.InnerFunc3 = clo3; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30) { global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4 = this.InnerFunc3.Invoke(arg30);
                                                                                                      return new global::Melronor.Export.PlcOpen.GrafcetModel.StringPipeFinalB(clo4); }
    }
    /// <summary>
    /// Applies the second argument and wraps the rest in StringPipeStage3B.
    /// </summary>
    internal sealed class StringPipeStage2B : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunc2;
      internal StringPipeStage2B(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2) { this.InnerFunc2 = clo2; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20) {
                                                                                                     global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3 = this.InnerFunc2.Invoke(arg20);
                                                                                                     return new global::Melronor.Export.PlcOpen.GrafcetModel.StringPipeStage3B(clo3);
                                                                                                   }
    }
    /// <summary>
    /// Entry of the second curried chain; invoking it with four strings in turn yields InnerFunc1
    /// applied to all four, by way of Stage2B, Stage3B and FinalB.
    /// </summary>
    internal sealed class StringPipeStage1B : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> InnerFunc1;
      internal StringPipeStage1B(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1) { this.InnerFunc1 = clo1; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10) {
                                                                                                                     global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2 = this.InnerFunc1.Invoke(arg10);
                                                                                                                     return new global::Melronor.Export.PlcOpen.GrafcetModel.StringPipeStage2B(clo2);
                                                                                                                   }
    }
    /// <summary>
    /// Same match rules as CallTargetMatcher: Id, QualifiedId, or SystemName together with
    /// SourceName, checked against the captured call spec's targets.
    /// </summary>
    internal sealed class CallTargetMatcherB : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool> {
      public global::Melronor.Ir.IrCallSpec CallSpec;
      internal CallTargetMatcherB(global::Melronor.Ir.IrCallSpec cb) { this.CallSpec = cb; }
      public override bool Invoke(global::Melronor.Ir.IrWork tw) {
        return System.String.Equals(tw.Id, this.CallSpec.TargetWorkId) || System.String.Equals(tw.QualifiedId, this.CallSpec.TargetWorkId) || (System.String.Equals(tw.SystemName, this.CallSpec.TargetSystemName) && System.String.Equals(tw.SourceName, this.CallSpec.TargetWorkId));
      }
    }
    /// <summary>
    /// Projects an edge group to its EdgeIndex, for ordering or keying edge groups.
    /// </summary>
    internal sealed class EdgeIndexSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, int> {
      internal static readonly global::Melronor.Export.PlcOpen.GrafcetModel.EdgeIndexSelector2 EdgeIndexInstance = new global::Melronor.Export.PlcOpen.GrafcetModel.EdgeIndexSelector2();
      internal EdgeIndexSelector2() { }
      public override int Invoke(global::Melronor.Ir.IrEdgeGroup e) { return e.EdgeIndex; }
    }
    /// <summary>
    /// Resolves an endpoint to its work by looking its Ref up in the id map; an unknown Ref yields
    /// None rather than throwing.
    /// </summary>
    internal sealed class WorkRefLookup : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>> {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> workById;
      internal WorkRefLookup(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> workById) { this.workById = workById; }
      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> Invoke(global::Melronor.Core.EndpointItem s) { return workById.TryFind(s.Ref); }
    }
    /// <summary>
    /// Like WorkRefLookup, except that endpoints with the exit role never resolve to a work.
    /// </summary>
    internal sealed class NonExitWorkLookup : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>> {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> workById;
      internal NonExitWorkLookup(global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> workById) { this.workById = workById; }
      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> Invoke(global::Melronor.Core.EndpointItem t) {
        // The role comparison uses F# generic equality, so an endpoint with ExitRole returns None
        // even when its Ref is in workById.
        if (t.Role.Equals(global::Melronor.Core.EndpointRole.ExitRole, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
          return null;
        }
        return workById.TryFind(t.Ref);
      }
    }
    /// <summary>
    /// Projects a work to its short Id.
    /// </summary>
    internal sealed class WorkIdSelector3 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, string> {
      internal static readonly global::Melronor.Export.PlcOpen.GrafcetModel.WorkIdSelector3 WorkIdInstance = new global::Melronor.Export.PlcOpen.GrafcetModel.WorkIdSelector3();
      internal WorkIdSelector3() { }
      public override string Invoke(global::Melronor.Ir.IrWork w) { return w.Id; }
    }
    /// <summary>
    /// Last link of a two-argument curried int-to-string function: applies the second int.
    /// </summary>
    internal sealed class ChartPairFormatterStage2 : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc2;
      internal ChartPairFormatterStage2(global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2) { this.InnerFunc2 = clo2; }
      public override string Invoke(int arg20) { return InnerFunc2.Invoke(arg20); }
    }
    /// <summary>
    /// Entry of the two-int chain; applying a and then b gives InnerFunc1 a b. StepEdgeTermBuilder
    /// wraps the "U_e%d_%d" formatter in it and calls it through InvokeFast.
    /// </summary>
    internal sealed class ChartPairFormatterStage1 : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerFunc1;
      internal ChartPairFormatterStage1(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1) { this.InnerFunc1 = clo1; }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg10) { global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2 = InnerFunc1.Invoke(arg10);
                                                                                                return new global::Melronor.Export.PlcOpen.GrafcetModel.ChartPairFormatterStage2(clo2); }
    }
    /// <summary>
    /// Builds the condition that one source work adds to the captured edge group; it is called with
    /// the source's index within the group and the work itself.
    /// </summary>
    internal sealed class StepEdgeTermBuilder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Melronor.Ir.IrWork, global::Melronor.Export.PlcOpen.GrafcetTerm> {
      public global::Melronor.Ir.ControlProjectIr ir;
      /// <summary>
      /// Maps a work id to its pair of step variable names; only the second name is used here, as
      /// the source step variable.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<string, string>> stepPairByWorkId;
      /// <summary>
      /// Edge group being built; its IsTransfer flag and EdgeIndex decide which form of term is
      /// produced.
      /// </summary>
      public global::Melronor.Ir.IrEdgeGroup EdgeGroup;
      internal StepEdgeTermBuilder(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<string, string>> stepPairByWorkId, global::Melronor.Ir.IrEdgeGroup ed) {
        this.ir = ir;
        this.stepPairByWorkId = stepPairByWorkId;
        this.EdgeGroup = ed;
      }
      /// <summary>
      /// The two-argument form lets the caller pass index and work together without building an
      /// intermediate partial function.
      /// </summary>
      public override global::Melronor.Export.PlcOpen.GrafcetTerm Invoke(int sIdx, global::Melronor.Ir.IrWork sw) {
        // The map indexer throws if sw.Id has no entry, so every source work must have a step pair
        // before this runs.
        global::System.Tuple<string, string> stepPair = this.stepPairByWorkId[sw.Id];
        string srcStepVar = stepPair.Item2;
        // Transfer edges use the source step alone unless a product token check applies.
        if (this.EdgeGroup.IsTransfer) {
          // TailOrNull is non-null only for a non-empty F# list, so this branch runs only when the
          // project has at least one product.
          if (this.ir.Products.TailOrNull != null) {
            // Origin works skip the token check; other transfer sources also require their token
            // counter to be above zero.
            if (!sw.IsOriginWork) {
              // Example: SourceName "Feed" gives step AND (tok_ followed by cleanChartToken of
              // "Feed", compared > "0"); the name is cleaned before the "tok_" prefix is added.
              return GrafcetTermOps.mkAnd(FSharpList<global::Melronor.Export.PlcOpen.GrafcetTerm>.Cons(GrafcetTerm.NewGtStepVar(srcStepVar), FSharpList<global::Melronor.Export.PlcOpen.GrafcetTerm>.Cons(GrafcetTerm.NewGtNumericCompare(">", global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("tok_%s")).Invoke(GrafcetModel.cleanChartToken(sw.SourceName)), "0"), FSharpList<global::Melronor.Export.PlcOpen.GrafcetTerm>.Empty)));
            }
          }
          // Reached for transfers when there are no products, or when the source is an origin
          // work.
          return GrafcetTerm.NewGtStepVar(srcStepVar);
        } else {
          // Non-transfer edges pair the source step with a boolean for each source, named from the
          // edge index and the source index.
          var uVar = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<int, int>>("U_e%d_%d"));
          // Example: EdgeIndex 3 and sIdx 1 give "U_e3_1"; the edge index is applied first, then
          // the source index.
          string uVarName = global::Microsoft.FSharp.Core.FSharpFunc<int, int>.InvokeFast<string>(new global::Melronor.Export.PlcOpen.GrafcetModel.ChartPairFormatterStage1(uVar), this.EdgeGroup.EdgeIndex, sIdx);
          // This variable gets no second value (null option, that is None), unlike the channel
          // variables built from input specs.
          return GrafcetTermOps.mkAnd(FSharpList<global::Melronor.Export.PlcOpen.GrafcetTerm>.Cons(GrafcetTerm.NewGtStepVar(srcStepVar), FSharpList<global::Melronor.Export.PlcOpen.GrafcetTerm>.Cons(GrafcetTerm.NewGtBoolVar(uVarName, null), FSharpList<global::Melronor.Export.PlcOpen.GrafcetTerm>.Empty)));
        }
      }
    }
    /// <summary>
    /// Builds the condition for one target work id of the captured edge group by forwarding every
    /// captured map to targetTransitionTerm.
    /// </summary>
    internal sealed class TransitionTermBuilder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Melronor.Export.PlcOpen.GrafcetTerm> {
      public global::Melronor.Ir.ControlProjectIr ir;
      /// <summary>
      /// Authored work declarations keyed by a three-string tuple; passed on without being read
      /// here.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<string, string, string>, global::Melronor.Core.WorkDecl> authoredWorks;
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<string, string>> stepPairByWorkId;
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> workById;
      public global::Melronor.Ir.IrEdgeGroup EdgeGroup;
      internal TransitionTermBuilder(global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<string, string, string>, global::Melronor.Core.WorkDecl> authoredWorks, global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<string, string>> stepPairByWorkId, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> workById, global::Melronor.Ir.IrEdgeGroup ed) {
        this.ir = ir;
        this.authoredWorks = authoredWorks;
        this.stepPairByWorkId = stepPairByWorkId;
        this.workById = workById;
        this.EdgeGroup = ed;
      }
      /// <summary>
      /// Only the target id varies between calls; the edge group contributes just its IsTransfer
      /// flag.
      /// </summary>
      public override global::Melronor.Export.PlcOpen.GrafcetTerm Invoke(string tid) { return GrafcetModel.targetTransitionTerm(this.ir, this.authoredWorks, this.stepPairByWorkId, this.workById, tid, this.EdgeGroup.IsTransfer); }
    }
    /// <summary>
    /// Projects an endpoint to its Ref string.
    /// </summary>
    internal sealed class EndpointRefSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, string> {
      internal static readonly global::Melronor.Export.PlcOpen.GrafcetModel.EndpointRefSelector RefInstance = new global::Melronor.Export.PlcOpen.GrafcetModel.EndpointRefSelector();
      internal EndpointRefSelector() { }
      public override string Invoke(global::Melronor.Core.EndpointItem s) { return s.Ref; }
    }
    internal sealed partial class PrevSourceFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      /// <summary>
      /// Set of refs to keep; an endpoint passes only when its Ref is a member.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpSet<string> prevSrcs;
      internal PrevSourceFilter(global::Microsoft.FSharp.Collections.FSharpSet<string> prevSrcs) { this.prevSrcs = prevSrcs; }
      /// <summary>
      /// Membership on an F# set of strings uses ordinal comparison, so the match is exact and
      /// case-sensitive.
      /// </summary>
      public override bool Invoke(global::Melronor.Core.EndpointItem e) { return this.prevSrcs.Contains(e.Ref); }
    }
  }
}
