/*
 * Supplies the F# function objects that TypedPlcIr's output-channel logic passes to list and map
 * operations: predicates that match works and writers by id, a projection, two expression
 * combiners, and forwarding wrappers for curried string functions. The central piece,
 * ChannelOutputExprBuilder, turns one channel writer into a pair of scalar expressions. The first
 * is an enable condition built from the writing work's output-intent symbol, optionally ANDed with
 * a call owner's hold symbol. The second is a Boolean value compiled from the writer's expression
 * text, and when that value contains arithmetic it is lowered and may append fault and gate rungs
 * to the shared rung list. Most other types hold nothing or one captured value, and three of them
 * expose a shared Instance.
 */
namespace Melronor.Codegen;

using System;
using System.Text.Json;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;
using Microsoft.FSharp.Linq.RuntimeHelpers;
using Melronor.Core;
using Melronor.Ir;

    public static partial class TypedPlcIr
    {
      internal sealed partial class CallIdMatchFilter : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, bool>
      {
        /// <summary>
        /// Predicate over a call record tuple whose second element is the call spec; the result
        /// depends only on that call spec.
        /// </summary>
        public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
        {
          IrWork item = tupledArg.Item1;
          IrCallSpec item1 = tupledArg.Item2;
          IrWork item2 = tupledArg.Item3;
          IrWork item3 = tupledArg.Item4;
          string item4 = tupledArg.Item5;
          string item5 = tupledArg.Item6;
          string item6 = tupledArg.Item7;
          string item7 = tupledArg.Rest.Item1;
          // True when the record's CallId differs from CallSpec11's CallId, so as a filter it
          // drops the records sharing that id and keeps the rest. Static string.Equals is ordinal
          // and treats two nulls as equal, so a null CallId is dropped only when CallSpec11's
          // CallId is also null.
          return !string.Equals(item1.CallId, CallSpec11.CallId);
        }
      }

      /// <summary>
      /// Wraps a string-to-string F# function and forwards each call to it unchanged;
      /// CurriedStringAdapter produces these for the second stage of a two-argument curried
      /// function.
      /// </summary>
      [global::System.Serializable]
      internal sealed class StringFuncAdapter : FSharpFunc<string, string>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncAdapter(FSharpFunc<string, string> clo2)
        {
          this.InnerFunc = clo2;
        }

        /// <summary>
        /// Returns exactly what the wrapped function returns for the same argument, and lets any
        /// exception it throws pass through.
        /// </summary>
        public override string Invoke(string arg20)
        {
          return InnerFunc.Invoke(arg20);
        }
      }

      /// <summary>
      /// Wraps a curried string -&gt; string -&gt; string function so that applying the first
      /// argument yields a StringFuncAdapter around the partially applied result, not the raw inner
      /// function.
      /// </summary>
      [global::System.Serializable]
      internal sealed class CurriedStringAdapter : FSharpFunc<string, FSharpFunc<string, string>>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringAdapter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
          this.InnerFunc = clo1;
        }

        /// <summary>
        /// The first argument is applied to the inner function immediately, once per call; the
        /// second argument reaches it later through the wrapper.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
          FSharpFunc<string, string> func2 = InnerFunc.Invoke(arg10);
          return new StringFuncAdapter(func2);
        }
      }

      /// <summary>
      /// Predicate that finds writers on a channel that duplicate a given writer for a sibling
      /// call: same writing work, same value expression text, and a call id option equal to Some of
      /// the sibling call's CallId.
      /// </summary>
      [global::System.Serializable]
      internal sealed class MatchingWriterFilter : FSharpFunc<IoChannelWriterSpecV2, bool>
      {
        /// <summary>
        /// Writer whose duplicates are sought; SiblingCall below supplies the call id that a
        /// duplicate must carry.
        /// </summary>
        public IoChannelWriterSpecV2 Writer;

        public IrCallSpec SiblingCall;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal MatchingWriterFilter(IoChannelWriterSpecV2 wr, IrCallSpec sibCb)
        {
          this.Writer = wr;
          this.SiblingCall = sibCb;
        }

        public override bool Invoke(IoChannelWriterSpecV2 ow)
        {
          // Work ids are compared first, and the remaining checks run only when they match.
          if (string.Equals(ow.WriterWorkId, Writer.WriterWorkId))
          {
            FSharpOption<string> callIdOpt = ow.CallIdOpt;
            string callId = SiblingCall.CallId;
            // Uses F# structural equality on options, so a writer whose CallIdOpt is None never
            // equals Some and never matches. For example, CallIdOpt = Some "c7" matches only when
            // the sibling's CallId is "c7".
            if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(callIdOpt, FSharpOption<string>.Some(callId)))
            {
              // Ordinal, exact text comparison: expressions that differ only in spacing or letter
              // case count as different.
              return string.Equals(ow.ValueExprText, Writer.ValueExprText);
            }
          }
          return false;
        }
      }

      /// <summary>
      /// Predicate over call record tuples that keeps a call when channel ch already carries a
      /// writer equivalent to wr and bound to that call.
      /// </summary>
      [global::System.Serializable]
      internal sealed class ChannelWriterCheck : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, bool>
      {
        public IoChannelBindingV2 ch;

        public IoChannelWriterSpecV2 wr;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ChannelWriterCheck(IoChannelBindingV2 ch, IoChannelWriterSpecV2 wr)
        {
          this.ch = ch;
          this.wr = wr;
        }

        public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
        {
          IrWork item = tupledArg.Item1;
          IrCallSpec item1 = tupledArg.Item2;
          IrWork item2 = tupledArg.Item3;
          IrWork item3 = tupledArg.Item4;
          string item4 = tupledArg.Item5;
          string item5 = tupledArg.Item6;
          string item6 = tupledArg.Item7;
          string item7 = tupledArg.Rest.Item1;
          // ListModule.Exists stops at the first match and returns false for an empty Writers
          // list. A new MatchingWriterFilter is built for each record because the sibling call
          // spec changes from record to record.
          return ListModule.Exists<IoChannelWriterSpecV2>(new MatchingWriterFilter(wr, item1), ch.Writers);
        }
      }

      /// <summary>
      /// Stateless projection from a writer to its WriterWorkId; the shared Instance below is used
      /// in place of allocating one per use.
      /// </summary>
      [global::System.Serializable]
      internal sealed class WriterWorkIdSelector2 : FSharpFunc<IoChannelWriterSpecV2, string>
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WriterWorkIdSelector2()
        {
        }

        public override string Invoke(IoChannelWriterSpecV2 wr)
        {
          return wr.WriterWorkId;
        }

        internal static readonly WriterWorkIdSelector2 Instance = new WriterWorkIdSelector2();
      }

      /// <summary>
      /// Predicate matching a work whose Id equals the captured id under ordinal comparison; a null
      /// id matches only a work whose Id is also null.
      /// </summary>
      [global::System.Serializable]
      internal sealed class WorkIdMatcher2 : FSharpFunc<IrWork, bool>
      {
        public string singleWid;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkIdMatcher2(string singleWid)
        {
          this.singleWid = singleWid;
        }

        public override bool Invoke(IrWork w)
        {
          return string.Equals(w.Id, singleWid);
        }
      }

      /// <summary>
      /// Finds the work that owns a writer by comparing the work's Id with the writer's
      /// WriterWorkId; ChannelOutputExprBuilder passes it to ListModule.Find.
      /// </summary>
      [global::System.Serializable]
      internal sealed class WorkMatchesWriter : FSharpFunc<IrWork, bool>
      {
        public IoChannelWriterSpecV2 wr;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkMatchesWriter(IoChannelWriterSpecV2 wr)
        {
          this.wr = wr;
        }

        public override bool Invoke(IrWork x)
        {
          return string.Equals(x.Id, wr.WriterWorkId);
        }
      }

      /// <summary>
      /// Builds the (enable, value) expression pair for one writer of channel ch. Every field is a
      /// reference handed in at construction, so the lists, dictionaries and ref cells are the same
      /// instances the caller holds. Anything Invoke adds to rungs, or that the helpers it calls
      /// add to vars or usedNames, is seen by the caller.
      /// </summary>
      [global::System.Serializable]
      internal sealed class ChannelOutputExprBuilder : FSharpFunc<Tuple<IoChannelWriterSpecV2, bool>, Tuple<ScalarExpression, ScalarExpression>>
      {
        public ControlProjectIr ir;

        public IoBindingPlanV2 ioPlan;

        public HashSet<string> usedNames;

        public List<PlcVarSpec> vars;

        public List<PlcRungSpec> rungs;

        public string errMathDiv0Sym;

        public string errMathOverflowSym;

        public string errMathNonFiniteSym;

        public string errMathFaultSym;

        /// <summary>
        /// Counter cell passed to LowerMathExpression; because it is an F# ref cell, any change
        /// made there is visible to later invocations and to every other holder of the cell.
        /// </summary>
        public FSharpRef<int> mathStepSeq;

        /// <summary>
        /// Read through .contents when Invoke runs, not at construction, so a global gate symbol
        /// assigned to the cell after this builder was created is still used.
        /// </summary>
        public FSharpRef<FSharpOption<string>> globalGateSymbolOpt;

        public Dictionary<string, string> tokSymToMeasSym;

        public Dictionary<string, ScalarExpression> mathResMeasGate;

        public string hmiPbEstop;

        public Dictionary<string, string> workSid;

        public HashSet<string> notApplicableOrUnmeasuredFields;

        public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

        public HashSet<string> productFieldIsTriBool;

        public Dictionary<string, string> tokMeasByName;

        public Dictionary<string, string> wGoing;

        public Dictionary<string, string> wFinishSnap;

        public Dictionary<string, string> wStartedAcc;

        /// <summary>
        /// Maps a work id to its output-intent symbol. Invoke indexes it directly, so a writer
        /// whose work has no entry throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, string> wOutputIntent;

        public Dictionary<string, ScalarExpression> obsValidExprBySnapSym;

        public FSharpList<SymEntry> allEntries;

        public FSharpList<IrWork> orderedWorksForRef;

        public List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs;

        public Dictionary<string, string> edgePulseMap;

        public Dictionary<string, string> wLatchMem;

        public FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>> callsByTarget;

        /// <summary>
        /// Keyed by call id. Invoke checks ContainsKey before resolving a hold symbol, so an
        /// unknown call id falls back to the plain intent condition.
        /// </summary>
        public FSharpMap<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>> callRecordById;

        public Dictionary<string, string> callOwnerHoldSyms;

        /// <summary>
        /// Channel whose writers this builder serves; Invoke reads only its PlcSymbol, which
        /// becomes part of the label given to math lowering.
        /// </summary>
        public IoChannelBindingV2 ch;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ChannelOutputExprBuilder(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, string hmiPbEstop, Dictionary<string, string> workSid, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wGoing, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wStartedAcc, Dictionary<string, string> wOutputIntent, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, Dictionary<string, string> wLatchMem, FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>> callsByTarget, FSharpMap<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>> callRecordById, Dictionary<string, string> callOwnerHoldSyms, IoChannelBindingV2 ch)
        {
          this.ir = ir;
          this.ioPlan = ioPlan;
          this.usedNames = usedNames;
          this.vars = vars;
          this.rungs = rungs;
          this.errMathDiv0Sym = errMathDiv0Sym;
          this.errMathOverflowSym = errMathOverflowSym;
          this.errMathNonFiniteSym = errMathNonFiniteSym;
          this.errMathFaultSym = errMathFaultSym;
          this.mathStepSeq = mathStepSeq;
          this.globalGateSymbolOpt = globalGateSymbolOpt;
          this.tokSymToMeasSym = tokSymToMeasSym;
          this.mathResMeasGate = mathResMeasGate;
          this.hmiPbEstop = hmiPbEstop;
          this.workSid = workSid;
          this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
          this.productFieldsByName = productFieldsByName;
          this.productFieldIsTriBool = productFieldIsTriBool;
          this.tokMeasByName = tokMeasByName;
          this.wGoing = wGoing;
          this.wFinishSnap = wFinishSnap;
          this.wStartedAcc = wStartedAcc;
          this.wOutputIntent = wOutputIntent;
          this.obsValidExprBySnapSym = obsValidExprBySnapSym;
          this.allEntries = allEntries;
          this.orderedWorksForRef = orderedWorksForRef;
          this.edgePulseB0Rungs = edgePulseB0Rungs;
          this.edgePulseMap = edgePulseMap;
          this.wLatchMem = wLatchMem;
          this.callsByTarget = callsByTarget;
          this.callRecordById = callRecordById;
          this.callOwnerHoldSyms = callOwnerHoldSyms;
          this.ch = ch;
        }

        /// <summary>
        /// Input is a writer plus a flag. When the flag is true, the enable is the work's intent
        /// symbol alone and any call hold is skipped. The result is (enable, value).
        /// </summary>
        public override Tuple<ScalarExpression, ScalarExpression> Invoke(Tuple<IoChannelWriterSpecV2, bool> tupledArg)
        {
          IoChannelWriterSpecV2 item = tupledArg.Item1;
          bool item1 = tupledArg.Item2;
          // ListModule.Find throws KeyNotFoundException when no work in ir.Works has the writer's
          // WriterWorkId, so every writer must name an existing work.
          IrWork irWork = ListModule.Find<IrWork>(new WorkMatchesWriter(item), ir.Works);
          ScalarExpression scalarExpression;
          if (item1)
          {
            scalarExpression = ScalarExpression.NewScalarBoundReference(wOutputIntent[item.WriterWorkId], ScalarKind.BooleanKind, "BOOL");
          }
          else
          {
            FSharpOption<string> callIdOpt = item.CallIdOpt;
            // An F# None option is null here, so the null check covers writers not bound to a
            // call. A hold symbol is resolved only when the writer has a call id and that id has a
            // record.
            if (callIdOpt != null && callRecordById.ContainsKey(callIdOpt.Value))
            {
              string callId = callIdOpt.Value;
              // The enable becomes intent AND hold. For example, a writer of work W1 under call C3
              // yields sAnd of the reference to wOutputIntent[W1] and the reference to the symbol
              // that ResolveCallOwnerHoldSym returns for C3, given the shared tables and rung
              // list.
              scalarExpression = sAnd(ScalarExpression.NewScalarBoundReference(wOutputIntent[item.WriterWorkId], ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(ResolveCallOwnerHoldSym(usedNames, vars, rungs, hmiPbEstop, workSid, wGoing, wStartedAcc, wOutputIntent, wLatchMem, callsByTarget, callRecordById, callOwnerHoldSyms, callId), ScalarKind.BooleanKind, "BOOL"));
            }
            else
            {
              // A writer whose call id has no record in callRecordById gets the intent symbol
              // alone as its enable.
              scalarExpression = ScalarExpression.NewScalarBoundReference(wOutputIntent[item.WriterWorkId], ScalarKind.BooleanKind, "BOOL");
            }
          }
          ScalarExpression scalarExpression1 = scalarExpression;
          // The value text is compiled as a Boolean, within the scope that GetWriterScope derives
          // from the call records, the writer and its work.
          ScalarExpression scalarExpression2 = CompileScalarOrGuardText(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, GetWriterScope(callRecordById, item, irWork), ScalarKind.BooleanKind, item.ValueExprText);
          ScalarExpression scalarExpression3 = scalarExpression1;
          ScalarExpression scalarExpression4;
          // Values without arithmetic are used exactly as compiled; only arithmetic triggers the
          // lowering and fault handling below.
          if (HasArithmetic(scalarExpression2))
          {
            // Lowering receives the enable expression, the writing work and its id, and a label
            // made of a fixed prefix plus the channel's PlcSymbol. It returns the lowered
            // expression and an optional symbol.
            Tuple<ScalarExpression, FSharpOption<string>> tuple = LowerMathExpression(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, "B5", FSharpOption<IrWork>.Some(irWork), irWork.Id, string.Concat("\ud604\uc7a5\ucd9c\ub825_", ch.PlcSymbol), FSharpOption<ScalarExpression>.Some(scalarExpression1), null, scalarExpression2);
            FSharpOption<string> item2 = tuple.Item2;
            ScalarExpression item3 = tuple.Item1;
            // When no symbol comes back, the lowered expression is used as is and no rungs are
            // added.
            if (item2 == null)
            {
              scalarExpression4 = item3;
            }
            else
            {
              FSharpOption<string> value1 = item2;
              string value2 = value1.Value;
              // Appends a rung that assigns errMathFaultSym the OR of the division-by-zero,
              // overflow and non-finite flags. Every invocation that reaches this branch appends
              // the rung again.
              AddPlcRung(rungs, "B5", errMathFaultSym, sOrAll(FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(errMathDiv0Sym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(errMathOverflowSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(errMathNonFiniteSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty)))), null, "ASSIGN", FSharpOption<IrWork>.Some(irWork), "\uc0b0\uc220 \uc624\ub958 \uc885\ud569 \ub798\uce58");
              FSharpOption<string> value3 = globalGateSymbolOpt.contents;
              // Runs only when a global gate symbol exists. The gate is reassigned to gate AND NOT
              // fault, so this rung can only clear the gate, never set it, and it is added after
              // the fault rung.
              if (value3 != null)
              {
                FSharpOption<string> value4 = value3;
                string value5 = value4.Value;
                AddPlcRung(rungs, "B5", value5, sAnd(ScalarExpression.NewScalarBoundReference(value5, ScalarKind.BooleanKind, "BOOL"), sNot(ScalarExpression.NewScalarBoundReference(errMathFaultSym, ScalarKind.BooleanKind, "BOOL"))), null, "ASSIGN", FSharpOption<IrWork>.Some(irWork), "\uc0b0\uc220 \uc624\ub958 \uc2dc \uc804\uc5ed \uc548\uc804 \uac8c\uc774\ud2b8 \uc988\uc2dc \ucc28\ub2e8");
              }
              // The value is masked with the negated returned symbol: lowered X with symbol S
              // gives X AND NOT S, so the output value is false whenever S is true.
              scalarExpression4 = sAnd(item3, sNot(ScalarExpression.NewScalarBoundReference(value2, ScalarKind.BooleanKind, "BOOL")));
            }
          }
          else
          {
            scalarExpression4 = scalarExpression2;
          }
          // Item1 is the enable condition and Item2 the value; the enable is never changed by the
          // arithmetic path.
          return new Tuple<ScalarExpression, ScalarExpression>(scalarExpression3, scalarExpression4);
        }
      }

      /// <summary>
      /// Combines a (condition, guard) pair and folds a literal Boolean guard. Only the second
      /// element is checked for a literal: (A, true) gives Some A, (A, false) gives None so the
      /// pair can be dropped, and (A, B) gives Some(sAnd(A, B)).
      /// </summary>
      [global::System.Serializable]
      internal sealed class AndSimplifier : FSharpFunc<Tuple<ScalarExpression, ScalarExpression>, FSharpOption<ScalarExpression>>
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal AndSimplifier()
        {
        }

        public override FSharpOption<ScalarExpression> Invoke(Tuple<ScalarExpression, ScalarExpression> tupledArg)
        {
          ScalarExpression item = tupledArg.Item1;
          ScalarExpression item1 = tupledArg.Item2;
          if (item1 is ScalarExpression.ScalarLiteral scalarLiteral && scalarLiteral.Item is ScalarValue.BooleanValue booleanValue)
          {
            if (booleanValue.Item)
            {
              return FSharpOption<ScalarExpression>.Some(item);
            }
            return null;
          }
          return FSharpOption<ScalarExpression>.Some(sAnd(item, item1));
        }

        internal static readonly AndSimplifier Instance = new AndSimplifier();
      }

      [global::System.Serializable]
      internal sealed class NegateFirstOperand : FSharpFunc<Tuple<ScalarExpression, ScalarExpression>, ScalarExpression>
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NegateFirstOperand()
        {
        }

        /// <summary>
        /// Negates only the first element of the pair; the second element is ignored.
        /// </summary>
        public override ScalarExpression Invoke(Tuple<ScalarExpression, ScalarExpression> x)
        {
          return sNot(x.Item1);
        }

        internal static readonly NegateFirstOperand Instance = new NegateFirstOperand();
      }

      /// <summary>
      /// Same test as WorkMatchesWriter: ordinal equality of the work Id and the writer's
      /// WriterWorkId.
      /// </summary>
      [global::System.Serializable]
      internal sealed class WorkWriterMatcher : FSharpFunc<IrWork, bool>
      {
        public IoChannelWriterSpecV2 Writer;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkWriterMatcher(IoChannelWriterSpecV2 wr)
        {
          this.Writer = wr;
        }

        public override bool Invoke(IrWork x)
        {
          return string.Equals(x.Id, Writer.WriterWorkId);
        }
      }

      /// <summary>
      /// Forwards the final string argument of the three-argument curried function wrapped by
      /// IntCurriedAdapter and IntStringAdapter2.
      /// </summary>
      [global::System.Serializable]
      internal sealed class StringFuncAdapterB : FSharpFunc<string, string>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncAdapterB(FSharpFunc<string, string> clo3)
        {
          this.InnerFunc = clo3;
        }

        public override string Invoke(string arg30)
        {
          return InnerFunc.Invoke(arg30);
        }
      }

      /// <summary>
      /// Second stage of a string -&gt; int -&gt; string -&gt; string function: it applies the int,
      /// then wraps the remaining string function in StringFuncAdapterB.
      /// </summary>
      [global::System.Serializable]
      internal sealed class IntStringAdapter2 : FSharpFunc<int, FSharpFunc<string, string>>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntStringAdapter2(FSharpFunc<int, FSharpFunc<string, string>> clo2)
        {
          this.InnerFunc = clo2;
        }

        public override FSharpFunc<string, string> Invoke(int arg20)
        {
          FSharpFunc<string, string> func3 = InnerFunc.Invoke(arg20);
          return new StringFuncAdapterB(func3);
        }
      }

      /// <summary>
      /// Entry stage: applying the first string returns an IntStringAdapter2, so each partial
      /// application stays wrapped until the last argument is forwarded.
      /// </summary>
      [global::System.Serializable]
      internal sealed class IntCurriedAdapter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntCurriedAdapter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> clo1)
        {
          this.InnerFunc = clo1;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
        {
          FSharpFunc<int, FSharpFunc<string, string>> func2 = InnerFunc.Invoke(arg10);
          return new IntStringAdapter2(func2);
        }
      }

      /// <summary>
      /// Forwarding wrapper produced by CurriedStringAdapterB for the second argument; it behaves
      /// like StringFuncAdapter.
      /// </summary>
      [global::System.Serializable]
      internal sealed class StringFuncAdapterC : FSharpFunc<string, string>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncAdapterC(FSharpFunc<string, string> clo2)
        {
          this.InnerFunc = clo2;
        }

        public override string Invoke(string arg20)
        {
          return InnerFunc.Invoke(arg20);
        }
      }

      /// <summary>
      /// Same two-stage wrapping as CurriedStringAdapter, except that the partially applied
      /// function is wrapped in StringFuncAdapterC.
      /// </summary>
      [global::System.Serializable]
      internal sealed class CurriedStringAdapterB : FSharpFunc<string, FSharpFunc<string, string>>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringAdapterB(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
          this.InnerFunc = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
          FSharpFunc<string, string> func2 = InnerFunc.Invoke(arg10);
          return new StringFuncAdapterC(func2);
        }
      }

      /// <summary>
      /// One-argument forwarding wrapper that returns whatever the wrapped function returns for the
      /// same argument.
      /// </summary>
      [global::System.Serializable]
      internal sealed class StringFuncAdapterD : FSharpFunc<string, string>
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncAdapterD(FSharpFunc<string, string> clo2)
        {
          this.InnerFunc = clo2;
        }

        public override string Invoke(string arg20)
        {
          return InnerFunc.Invoke(arg20);
        }
      }
    }
