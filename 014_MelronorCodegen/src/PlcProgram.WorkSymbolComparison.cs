/*
 * Turns a lowered PLC bundle, the control IR, the generated Structured Text and the instruction
 * list into name-keyed lookup tables, then hands those tables to function objects that later
 * resolve symbols, instructions and nodes to trace data or JSON. Expression rendering converts IR
 * operators to Structured Text spelling and swaps symbol names for short display labels. The
 * remaining methods give CanonicalWorkSymbolSet a total order and a hash. The ordering is three
 * chained comparison stages, each written once in a plain form and once taking an outside
 * comparer, and the hash folds every field into one integer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using System.Text.Json.Nodes;

namespace Melronor.Codegen
{
  public static partial class PlcProgram
  {
    /// <summary>
    /// Builds every lookup table with one pass over each input list and returns two function
    /// objects: an InstructionSymbolResolver over the rung-to-work and binding tables, and a
    /// PlcLookupContext over all tables plus the given spans and per-rung local ids. Each loop
    /// stops when TailOrNull is null, which is how an empty F# list shows, so empty inputs simply
    /// give empty tables.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1, 1, 1, 1 })]
    internal static Tuple<FSharpFunc<PlcProgram.Instruction, Tuple<string, string, string, string>>, FSharpFunc<PlcProgram.Variable, JsonObject>> buildSymbolTraceHelpers(ControlProjectIr ir, TypedPlcIr.LoweredPlcBundle bundle, PlcProgram.Program program, string st, Dictionary<int, Tuple<int, int>> spans, FSharpMap<int, FSharpList<int>> localIdsByRung)
    {
      // Keyed by exact variable name; when two specs share a name, the later one overwrites the
      // earlier.
      Dictionary<string, TypedPlcIr.PlcVarSpec> variables = new Dictionary<string, TypedPlcIr.PlcVarSpec>(StringComparer.Ordinal);
      FSharpList<TypedPlcIr.PlcVarSpec> remainingSpecs = bundle.VarSpecs;
      while (remainingSpecs.TailOrNull != null)
      {
        TypedPlcIr.PlcVarSpec spec = remainingSpecs.HeadOrDefault;
        variables[spec.name] = spec;
        remainingSpecs = remainingSpecs.TailOrNull;
      }

      // Maps a rung index to its owning work. A None owner is stored too, so a lookup that finds
      // the key can still yield no work.
      Dictionary<int, FSharpOption<IrWork>> irWorkByRung = new Dictionary<int, FSharpOption<IrWork>>();
      FSharpList<TypedPlcIr.PlcRungSpec> remainingRungs = bundle.RungSpecs;
      while (remainingRungs.TailOrNull != null)
      {
        TypedPlcIr.PlcRungSpec rung = remainingRungs.HeadOrDefault;
        irWorkByRung[rung.index] = rung.ownerWorkOpt;
        remainingRungs = remainingRungs.TailOrNull;
      }

      // Each work is reachable both by its short Id and by its QualifiedId; on a duplicate key the
      // later work overwrites the earlier one.
      Dictionary<string, IrWork> worksById = new Dictionary<string, IrWork>(StringComparer.Ordinal);
      Dictionary<string, IrWork> worksByQualifiedId = new Dictionary<string, IrWork>(StringComparer.Ordinal);
      FSharpList<IrWork> remainingWorks = ir.Works;
      while (remainingWorks.TailOrNull != null)
      {
        IrWork work = remainingWorks.HeadOrDefault;
        worksById[work.Id] = work;
        worksByQualifiedId[work.QualifiedId] = work;
        remainingWorks = remainingWorks.TailOrNull;
      }

      // Maps the PLC symbol of each channel, and its valid-bit symbol when present, to the same
      // binding, so either name leads back to one channel.
      Dictionary<string, IoChannelBindingV2> bindingBySymbol = new Dictionary<string, IoChannelBindingV2>(StringComparer.Ordinal);
      FSharpList<IoChannelBindingV2> remainingChannels = bundle.IoPlan2.Channels;
      while (remainingChannels.TailOrNull != null)
      {
        IoChannelBindingV2 binding = remainingChannels.HeadOrDefault;
        bindingBySymbol[binding.PlcSymbol] = binding;
        FSharpOption<string> option = binding.ValidBitSymbol;
        if (option != null)
        {
          // A Some holding an empty name adds no second entry.
          if (!string.Equals(option.Value, ""))
          {
            string validBitSymbol = option.Value;
            bindingBySymbol[validBitSymbol] = binding;
          }
        }

        remainingChannels = remainingChannels.TailOrNull;
      }

      // Records, for each declared symbol, the 1-based line where the ST text first declares it,
      // found by looking for a " :" separator on each line.
      Dictionary<string, int> declarationLines = new Dictionary<string, int>(StringComparer.Ordinal);
      string[] lines = st.Split(new char[]
      {
        '\n'
      },StringSplitOptions.None);
      bool inComments = false;
      int lineIndex = 0;
      while (lineIndex < lines.Length)
      {
        if (!inComments)
        {
          string trimmed = lines[lineIndex].TrimStart();
          if (trimmed.StartsWith("(*", StringComparison.Ordinal))
          {
            inComments = true;
          }
          else
          {
            // The text before the first " :" is taken as the symbol. Example: "  Motor_Run :
            // BOOL;" trims to "Motor_Run : BOOL;", colonIndex is 9, the symbol is "Motor_Run", and
            // lineIndex + 1 is stored.
            int colonIndex = trimmed.IndexOf(" :", StringComparison.Ordinal);
            if (colonIndex > 0)
            {
              string symbol = trimmed.Substring(0, colonIndex).Trim();
              // Only the first declaration of a name is kept, so a later line reusing the name
              // does not move the recorded line.
              if (!string.Equals(symbol, "") && !declarationLines.ContainsKey(symbol))
              {
                declarationLines[symbol] = lineIndex + 1;
              }
            }
          }
        }

        lineIndex++;
      }

      // Maps a symbol to the instruction that explains it. In this first pass each instruction
      // claims its own target name, and the earliest instruction wins on a repeat.
      Dictionary<string, PlcProgram.Instruction> instructionBySource = new Dictionary<string, PlcProgram.Instruction>(StringComparer.Ordinal);
      FSharpList<PlcProgram.Instruction> remainingInstructions = program.InstructionList;
      while (remainingInstructions.TailOrNull != null)
      {
        if (!instructionBySource.ContainsKey(remainingInstructions.HeadOrDefault.targetName))
        {
          instructionBySource[remainingInstructions.HeadOrDefault.targetName] = remainingInstructions.HeadOrDefault;
        }

        remainingInstructions = remainingInstructions.TailOrNull;
      }

      // In the second pass every symbol read by an instruction's expression or guard is added only
      // if no entry exists yet, so target names from the first pass always win over references,
      // and among references the earlier instruction wins. Example: for [X := a AND b guarded by
      // c, Y := a], X and Y map to their own instructions, a, b and c map to the first, and Y's
      // read of a adds nothing.
      FSharpList<PlcProgram.Instruction> pendingInstructions = program.InstructionList;
      while (pendingInstructions.TailOrNull != null)
      {
        PlcProgram.Instruction instruction = pendingInstructions.HeadOrDefault;
        FSharpList<string> left = PlcProgram.refs(instruction.expressionValue);
        FSharpOption<ScalarExpression> guard = instruction.guardValue;
        FSharpOption<FSharpList<string>> guardReferences;
        if (guard != null)
        {
          ScalarExpression value = guard.Value;
          guardReferences = FSharpOption<FSharpList<string>>.Some(PlcProgram.refs(value));
        }
        else
        {
          guardReferences = null;
        }

        FSharpList<string> right;
        if (guardReferences != null)
        {
          right = guardReferences.Value;
        }
        else
        {
          right = FSharpList<string>.Empty;
        }

        // Expression references come before guard references; an absent guard contributes an empty
        // list.
        FSharpList<string> allReferences = Microsoft.FSharp.Core.Operators.op_Append<string>(left, right);
        FSharpList<string> remainingReferences = allReferences;
        while (remainingReferences.TailOrNull != null)
        {
          string reference = remainingReferences.HeadOrDefault;
          if (!instructionBySource.ContainsKey(reference))
          {
            instructionBySource[reference] = instruction;
          }

          remainingReferences = remainingReferences.TailOrNull;
        }

        pendingInstructions = pendingInstructions.TailOrNull;
      }

      return new Tuple<FSharpFunc<PlcProgram.Instruction, Tuple<string, string, string, string>>, FSharpFunc<PlcProgram.Variable, JsonObject>>(new PlcProgram.InstructionSymbolResolver(irWorkByRung, bindingBySymbol), new PlcProgram.PlcLookupContext(spans, localIdsByRung, variables, worksById, worksByQualifiedId, bindingBySymbol, declarationLines, instructionBySource));
    }

    /// <summary>
    /// Walks the list until a head equals value under ordinal string equality, then returns true.
    /// Reaching the end returns false, and so does an empty list. The element argument and type
    /// parameter are not read.
    /// </summary>
    internal static bool ListContainsString<T>(string value, T element, FSharpList<string> xs1)
    {
      while (true)
      {
        if (xs1.TailOrNull != null)
        {
          FSharpList<string> tail = xs1.TailOrNull;
          string head = xs1.HeadOrDefault;
          if (string.Equals(value, head))
          {
            break;
          }

          xs1 = tail;
        }
        else
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Renders an IR scalar expression as Structured Text, replacing each plain or bound reference
    /// with its short label when one exists. Binary operations are always wrapped in parentheses,
    /// so nesting stays explicit. Example: "==" over references a and b with shortLabels {a:
    /// "Pump"} gives "(Pump = b)"; "not" over that gives "NOT ((Pump = b))".
    /// </summary>
    internal static string RenderScalarExpression(Dictionary<string, string> shortLabels, ScalarExpression _arg1)
    {
      switch (_arg1.Tag)
      {
        case ((int)ScalarExpression.Tags.ScalarReference):
        case ((int)ScalarExpression.Tags.ScalarBoundReference):
          // For a bound reference the symbol is the first item; any further items of the bound
          // form don't affect the text.
          string symbol = (_arg1.IsScalarReference) ? ((ScalarExpression.ScalarReference)(object)_arg1).Item : ((ScalarExpression.ScalarBoundReference)(object)_arg1).Item1;
          string label = null;
          if (shortLabels.TryGetValue(symbol, out label))
          {
            return label;
          }

          return symbol;
        case ((int)ScalarExpression.Tags.ScalarUnary):
          {
            ScalarExpression.ScalarUnary unary = (ScalarExpression.ScalarUnary)(object)_arg1;
            string functionName = unary.Item1;
            ScalarExpression scalarExpression = unary.Item2;
            // These two functions are written with no space before the parenthesis, as in
            // "ABS(x)". Every other unary, including the mapped NOT, gets a space, as in "NOT
            // (x)".
            if (string.Equals(functionName, "REAL_TO_LREAL") || string.Equals(functionName, "ABS"))
            {
              return functionName + "(" + PlcProgram.RenderScalarExpression(shortLabels, scalarExpression) + ")";
            }

            string renderedName;
            if (string.Equals(functionName, "not"))
            {
              renderedName = "NOT";
            }
            else
            {
              renderedName = functionName;
            }

            return renderedName + " (" + PlcProgram.RenderScalarExpression(shortLabels, scalarExpression) + ")";
          }
        case ((int)ScalarExpression.Tags.ScalarBinary):
          {
            ScalarExpression.ScalarBinary binary = (ScalarExpression.ScalarBinary)(object)_arg1;
            string sourceOperator = binary.Item1;
            ScalarExpression leftOperand = binary.Item2;
            ScalarExpression rightOperand = binary.Item3;
            string stOperator;
            // IR operators whose spelling differs in ST are translated; any other operator, such
            // as "+" or "<", passes through unchanged.
            if (sourceOperator == "and")
            {
              stOperator = "AND";
            }
            else if (sourceOperator == "or")
            {
              stOperator = "OR";
            }
            else if (sourceOperator == "==")
            {
              stOperator = "=";
            }
            else if (sourceOperator == "!=")
            {
              stOperator = "<>";
            }
            else if (sourceOperator == "%")
            {
              stOperator = "MOD";
            }
            else
            {
              stOperator = sourceOperator;
            }

            return "(" + PlcProgram.RenderScalarExpression(shortLabels, leftOperand) + " " + stOperator + " " + PlcProgram.RenderScalarExpression(shortLabels, rightOperand) + ")";
          }
        // Literals are printed by literalText.
        case ((int)ScalarExpression.Tags.ScalarLiteral):
        default:
          ScalarValue literalValue = ((ScalarExpression.ScalarLiteral)(object)_arg1).Item;
          return PlcProgram.literalText(literalValue);
      }
    }

    /// <summary>
    /// Drops one outer pair of parentheses from a rendered comparison node, so "(a = b)" becomes "a
    /// = b". Other node kinds, and text that does not both start and end with a parenthesis, are
    /// returned as given.
    /// </summary>
    internal static string StripComparisonParens(PlcProgram.Node node, string value)
    {
      if (string.Equals(node.nodeKind, "comparison") && value.StartsWith("(", StringComparison.Ordinal) && value.EndsWith(")", StringComparison.Ordinal))
      {
        return value.Substring(1, value.Length - 2);
      }

      return value;
    }

    /// <summary>
    /// Builds label tables from the bundle's variable specs and returns four items: the
    /// condition-bit alias map, a NodeJsonBuilder over the aliases and short labels, an
    /// UnmappedVariableJsonBuilder over variables by name, and an InstructionWorkLookup over the
    /// rung-to-work table. The variable and rung tables are built the same way as in
    /// buildSymbolTraceHelpers, with later duplicates overwriting earlier ones.
    /// </summary>
    internal static Tuple<FSharpMap<string, string>, FSharpFunc<FSharpMap<int, PlcProgram.ViewOrigin>, FSharpFunc<PlcProgram.Node, JsonObject>>, FSharpFunc<PlcProgram.Variable, JsonObject>, FSharpFunc<PlcProgram.Instruction, FSharpOption<IrWork>>> makeLabelHelpers(TypedPlcIr.LoweredPlcBundle bundle)
    {
      Dictionary<string, TypedPlcIr.PlcVarSpec> variables = new Dictionary<string, TypedPlcIr.PlcVarSpec>(StringComparer.Ordinal);
      FSharpList<TypedPlcIr.PlcVarSpec> remainingSpecs = bundle.VarSpecs;
      while (remainingSpecs.TailOrNull != null)
      {
        TypedPlcIr.PlcVarSpec spec = remainingSpecs.HeadOrDefault;
        variables[spec.name] = spec;
        remainingSpecs = remainingSpecs.TailOrNull;
      }

      Dictionary<int, FSharpOption<IrWork>> irWorkByRung = new Dictionary<int, FSharpOption<IrWork>>();
      FSharpList<TypedPlcIr.PlcRungSpec> remainingRungs = bundle.RungSpecs;
      while (remainingRungs.TailOrNull != null)
      {
        TypedPlcIr.PlcRungSpec rung = remainingRungs.HeadOrDefault;
        irWorkByRung[rung.index] = rung.ownerWorkOpt;
        remainingRungs = remainingRungs.TailOrNull;
      }

      // VarSpecLabelMapping gives one (key, value) pair per spec. These pairs go into an F# Map,
      // where a later pair with the same key replaces an earlier one.
      FSharpMap<string, string> conditionBitAliases = MapModule.OfList<string, string>(ListModule.Map<TypedPlcIr.PlcVarSpec, Tuple<string, string>>(PlcProgram.VarSpecLabelMapping.Instance, bundle.VarSpecs));
      Dictionary<string, string> shortLabels = new Dictionary<string, string>(StringComparer.Ordinal);
      FSharpList<TypedPlcIr.PlcVarSpec> labelSpecs = bundle.VarSpecs;
      while (labelSpecs.TailOrNull != null)
      {
        TypedPlcIr.PlcVarSpec spec = labelSpecs.HeadOrDefault;
        Dictionary<string, string> dictionary = shortLabels;
        string name = spec.name;
        string role = spec.role2;
        // For specs with one of these five roles, only the part of the display label before " · "
        // is used as the short label.
        FSharpList<string> dataPoints = FSharpList<string>.Cons("입력 스냅샷", FSharpList<string>.Cons("관측 스냅샷", FSharpList<string>.Cons("변수 입력", FSharpList<string>.Cons("관측 입력", FSharpList<string>.Cons("선언값", FSharpList<string>.Empty)))));
        string label;
        // Example: a spec whose role is in the list and whose displayLabel is "Pump · start" gets
        // the short label "Pump". With any other role, or with no " · " in the label, the full
        // display label is kept.
        if (PlcProgram.ListContainsString<string>(role, role, dataPoints) && spec.displayLabel.Contains(" · "))
        {
          label = spec.displayLabel.Split(" · ", StringSplitOptions.None)[0];
        }
        else
        {
          label = spec.displayLabel;
        }

        dictionary[name] = label;
        labelSpecs = labelSpecs.TailOrNull;
      }

      Dictionary<string, string> shortLabels0 = shortLabels;
      FSharpFunc<PlcProgram.Variable, JsonObject> func = new PlcProgram.UnmappedVariableJsonBuilder(variables);
      FSharpFunc<PlcProgram.Instruction, FSharpOption<IrWork>> func0 = new PlcProgram.InstructionWorkLookup(irWorkByRung);
      return new Tuple<FSharpMap<string, string>, FSharpFunc<FSharpMap<int, PlcProgram.ViewOrigin>, FSharpFunc<PlcProgram.Node, JsonObject>>, FSharpFunc<PlcProgram.Variable, JsonObject>, FSharpFunc<PlcProgram.Instruction, FSharpOption<IrWork>>>(conditionBitAliases, new PlcProgram.NodeJsonBuilder(conditionBitAliases, shortLabels0), func, func0);
    }

    /// <summary>
    /// Last stage of the ordering, reached from PartB when all earlier fields are equal. It
    /// compares StartSig and StartedAccepted ordinally, then the Wanted, PulseExp and TailActive
    /// options with F# generic comparison, and returns the first non-zero result, or 0 when all
    /// match. Ordinal comparison puts a null string before any non-null one, and generic comparison
    /// puts None before Some. Only the sign of the result matters; its size can be any integer.
    /// </summary>
    internal static int CompareWorkSymbolsPartA(PlcProgram.CanonicalWorkSymbolSet @this, PlcProgram.CanonicalWorkSymbolSet obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      int startSigOrder = string.CompareOrdinal(@this.StartSigValue, obj.StartSigValue);
      if (startSigOrder < 0)
      {
        return startSigOrder;
      }
      else if (startSigOrder > 0)
      {
        return startSigOrder;
      }
      else
      {
        int startedAcceptedOrder = string.CompareOrdinal(@this.StartedAcceptedValue, obj.StartedAcceptedValue);
        if (startedAcceptedOrder < 0)
        {
          return startedAcceptedOrder;
        }
        else if (startedAcceptedOrder > 0)
        {
          return startedAcceptedOrder;
        }
        else
        {
          int i;
          var comparer1 = LanguagePrimitives.GenericComparer;
          int wantedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comparer1, @this.WantedOptValue, obj.WantedOptValue);
          if (wantedOrder < 0)
          {
            return wantedOrder;
          }
          else if (wantedOrder > 0)
          {
            return wantedOrder;
          }
          else
          {
            var comparer2 = LanguagePrimitives.GenericComparer;
            int pulseExpOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comparer2, @this.PulseExpOptValue, obj.PulseExpOptValue);
            if (pulseExpOrder < 0)
            {
              return pulseExpOrder;
            }
            else if (pulseExpOrder > 0)
            {
              return pulseExpOrder;
            }
            else
            {
              var comparer3 = LanguagePrimitives.GenericComparer;
              int tailActiveOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comparer3, @this.TailActiveOptValue, obj.TailActiveOptValue);
              if (tailActiveOrder < 0)
              {
                return tailActiveOrder;
              }
              else if (tailActiveOrder > 0)
              {
                return tailActiveOrder;
              }
              else
              {
                i = tailActiveOrder;
              }

              return i;
            }
          }
        }
      }
    }

    /// <summary>
    /// Middle stage. n is the TokenRoot result from PartC, which only calls here when that result
    /// is zero or positive, and a positive n is returned straight away. Otherwise TokenSpec is
    /// compared as an option, then ElapsedMs, ElapsedClr and ExecId ordinally, and on a full tie
    /// PartA decides.
    /// </summary>
    internal static int CompareWorkSymbolsPartB(PlcProgram.CanonicalWorkSymbolSet @this, PlcProgram.CanonicalWorkSymbolSet obj, int n, Microsoft.FSharp.Core.Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      else
      {
        int i;
        var comparer = LanguagePrimitives.GenericComparer;
        int tokenSpecOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comparer, @this.TokenSpecOptValue, obj.TokenSpecOptValue);
        if (tokenSpecOrder < 0)
        {
          return tokenSpecOrder;
        }
        else if (tokenSpecOrder > 0)
        {
          return tokenSpecOrder;
        }
        else
        {
          int elapsedMsOrder = string.CompareOrdinal(@this.ElapsedMsValue, obj.ElapsedMsValue);
          if (elapsedMsOrder < 0)
          {
            return elapsedMsOrder;
          }
          else if (elapsedMsOrder > 0)
          {
            return elapsedMsOrder;
          }
          else
          {
            int elapsedClrOrder = string.CompareOrdinal(@this.ElapsedClrValue, obj.ElapsedClrValue);
            if (elapsedClrOrder < 0)
            {
              return elapsedClrOrder;
            }
            else if (elapsedClrOrder > 0)
            {
              return elapsedClrOrder;
            }
            else
            {
              int execIdOrder = string.CompareOrdinal(@this.ExecIdValue, obj.ExecIdValue);
              if (execIdOrder < 0)
              {
                return execIdOrder;
              }
              else if (execIdOrder > 0)
              {
                return execIdOrder;
              }
              else
              {
                i = PlcProgram.CompareWorkSymbolsPartA(@this, obj, null);
              }

              return i;
            }
          }
        }
      }
    }

    /// <summary>
    /// Entry point of the ordering. Fields are compared in the fixed order Phase, PhaseNext,
    /// OutputIntent, LogicalOutput, TokenRoot, then PartB's fields, then PartA's, and the first
    /// non-zero result is returned. Example: two sets equal in every field except ExecId, "a"
    /// against "b", pass through here into PartB and get a negative result there, so PartA is never
    /// reached.
    /// </summary>
    internal static int CompareWorkSymbolsPartC(PlcProgram.CanonicalWorkSymbolSet @this, PlcProgram.CanonicalWorkSymbolSet obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      int phaseOrder = string.CompareOrdinal(@this.PhaseValue, obj.PhaseValue);
      if (phaseOrder < 0)
      {
        return phaseOrder;
      }
      else if (phaseOrder > 0)
      {
        return phaseOrder;
      }
      else
      {
        int phaseNextOrder = string.CompareOrdinal(@this.PhaseNextValue, obj.PhaseNextValue);
        if (phaseNextOrder < 0)
        {
          return phaseNextOrder;
        }
        else if (phaseNextOrder > 0)
        {
          return phaseNextOrder;
        }
        else
        {
          int outputIntentOrder = string.CompareOrdinal(@this.OutputIntentValue, obj.OutputIntentValue);
          if (outputIntentOrder < 0)
          {
            return outputIntentOrder;
          }
          else if (outputIntentOrder > 0)
          {
            return outputIntentOrder;
          }
          else
          {
            int logicalOutputOrder = string.CompareOrdinal(@this.LogicalOutputValue, obj.LogicalOutputValue);
            if (logicalOutputOrder < 0)
            {
              return logicalOutputOrder;
            }
            else if (logicalOutputOrder > 0)
            {
              return logicalOutputOrder;
            }
            else
            {
              // A negative TokenRoot result returns here. Zero or positive goes into PartB, which
              // hands a positive value back unchanged.
              int tokenRootOrder = string.CompareOrdinal(@this.TokenRootValue, obj.TokenRootValue);
              if (tokenRootOrder < 0)
              {
                return tokenRootOrder;
              }
              else
              {
                return PlcProgram.CompareWorkSymbolsPartB(@this, obj, tokenRootOrder, null);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Same fields and order as CompareWorkSymbolsPartA, except that the three option fields are
    /// compared with the caller's comparer instead of the default generic one. The string fields
    /// stay ordinal whatever comp is.
    /// </summary>
    internal static int CompareWorkSymbolsPartAWithComparer(IComparer comp, PlcProgram.CanonicalWorkSymbolSet @this, PlcProgram.CanonicalWorkSymbolSet objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
      int startSigOrder = string.CompareOrdinal(@this.StartSigValue, objTemp.StartSigValue);
      if (startSigOrder < 0)
      {
        return startSigOrder;
      }
      else if (startSigOrder > 0)
      {
        return startSigOrder;
      }
      else
      {
        int startedAcceptedOrder = string.CompareOrdinal(@this.StartedAcceptedValue, objTemp.StartedAcceptedValue);
        if (startedAcceptedOrder < 0)
        {
          return startedAcceptedOrder;
        }
        else if (startedAcceptedOrder > 0)
        {
          return startedAcceptedOrder;
        }
        else
        {
          int wantedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.WantedOptValue, objTemp.WantedOptValue);
          if (wantedOrder < 0)
          {
            return wantedOrder;
          }
          else if (wantedOrder > 0)
          {
            return wantedOrder;
          }
          else
          {
            int pulseExpOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.PulseExpOptValue, objTemp.PulseExpOptValue);
            if (pulseExpOrder < 0)
            {
              return pulseExpOrder;
            }
            else if (pulseExpOrder > 0)
            {
              return pulseExpOrder;
            }
            else
            {
              int tailActiveOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.TailActiveOptValue, objTemp.TailActiveOptValue);
              if (tailActiveOrder < 0)
              {
                return tailActiveOrder;
              }
              else if (tailActiveOrder > 0)
              {
                return tailActiveOrder;
              }
              else
              {
                return tailActiveOrder;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Counterpart of CompareWorkSymbolsPartB that passes comp to the TokenSpec option comparison
    /// and on into CompareWorkSymbolsPartAWithComparer; a positive n is still returned unchanged.
    /// </summary>
    internal static int CompareWorkSymbolsPartBWithComparer(IComparer comp, PlcProgram.CanonicalWorkSymbolSet @this, PlcProgram.CanonicalWorkSymbolSet objTemp, int n, Microsoft.FSharp.Core.Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      else
      {
        int tokenSpecOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.TokenSpecOptValue, objTemp.TokenSpecOptValue);
        if (tokenSpecOrder < 0)
        {
          return tokenSpecOrder;
        }
        else if (tokenSpecOrder > 0)
        {
          return tokenSpecOrder;
        }
        else
        {
          int elapsedMsOrder = string.CompareOrdinal(@this.ElapsedMsValue, objTemp.ElapsedMsValue);
          if (elapsedMsOrder < 0)
          {
            return elapsedMsOrder;
          }
          else if (elapsedMsOrder > 0)
          {
            return elapsedMsOrder;
          }
          else
          {
            int elapsedClrOrder = string.CompareOrdinal(@this.ElapsedClrValue, objTemp.ElapsedClrValue);
            if (elapsedClrOrder < 0)
            {
              return elapsedClrOrder;
            }
            else if (elapsedClrOrder > 0)
            {
              return elapsedClrOrder;
            }
            else
            {
              int execIdOrder = string.CompareOrdinal(@this.ExecIdValue, objTemp.ExecIdValue);
              if (execIdOrder < 0)
              {
                return execIdOrder;
              }
              else if (execIdOrder > 0)
              {
                return execIdOrder;
              }
              else
              {
                return PlcProgram.CompareWorkSymbolsPartAWithComparer(comp, @this, objTemp, null);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Comparer-taking form of CompareWorkSymbolsPartC with the same field order. It and the plain
    /// form agree whenever comp orders options the way the default generic comparer does.
    /// </summary>
    internal static int CompareWorkSymbolsPartCWithComparer(IComparer comp, PlcProgram.CanonicalWorkSymbolSet @this, PlcProgram.CanonicalWorkSymbolSet objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
      int phaseOrder = string.CompareOrdinal(@this.PhaseValue, objTemp.PhaseValue);
      if (phaseOrder < 0)
      {
        return phaseOrder;
      }
      else if (phaseOrder > 0)
      {
        return phaseOrder;
      }
      else
      {
        int phaseNextOrder = string.CompareOrdinal(@this.PhaseNextValue, objTemp.PhaseNextValue);
        if (phaseNextOrder < 0)
        {
          return phaseNextOrder;
        }
        else if (phaseNextOrder > 0)
        {
          return phaseNextOrder;
        }
        else
        {
          int outputIntentOrder = string.CompareOrdinal(@this.OutputIntentValue, objTemp.OutputIntentValue);
          if (outputIntentOrder < 0)
          {
            return outputIntentOrder;
          }
          else if (outputIntentOrder > 0)
          {
            return outputIntentOrder;
          }
          else
          {
            int logicalOutputOrder = string.CompareOrdinal(@this.LogicalOutputValue, objTemp.LogicalOutputValue);
            if (logicalOutputOrder < 0)
            {
              return logicalOutputOrder;
            }
            else if (logicalOutputOrder > 0)
            {
              return logicalOutputOrder;
            }
            else
            {
              int tokenRootOrder = string.CompareOrdinal(@this.TokenRootValue, objTemp.TokenRootValue);
              if (tokenRootOrder < 0)
              {
                return tokenRootOrder;
              }
              else
              {
                return PlcProgram.CompareWorkSymbolsPartBWithComparer(comp, @this, objTemp, tokenRootOrder, null);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Folds sixteen fields into one hash. It starts from 0 and, for each field in turn, sets hash
    /// to a fixed constant plus the field's hash plus hash shifted left by six and right by two.
    /// Fields go in the order TailActive, PulseExp, Wanted, StartedAccepted, StartSig, ExecId,
    /// ElapsedClr, ElapsedMs, TokenSpec, TokenRoot, LogicalOutput, OutputIntent, PhaseNext, Phase,
    /// Finish, Going, so changing that order changes every hash.
    /// </summary>
    internal static int GetWorkSymbolHashCode(IEqualityComparer comp, PlcProgram.CanonicalWorkSymbolSet @this, Microsoft.FSharp.Core.Unit unitVar)
    {
      int hash = 0;
      // Option fields are hashed through comp. A null string contributes 0, and any other string
      // contributes its own GetHashCode, which for .NET strings can differ between runs of the
      // process.
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.TailActiveOptValue) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.PulseExpOptValue) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.WantedOptValue) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.StartedAcceptedValue is null ? 0 : @this.StartedAcceptedValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.StartSigValue is null ? 0 : @this.StartSigValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.ExecIdValue is null ? 0 : @this.ExecIdValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.ElapsedClrValue is null ? 0 : @this.ElapsedClrValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.ElapsedMsValue is null ? 0 : @this.ElapsedMsValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.TokenSpecOptValue) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.TokenRootValue is null ? 0 : @this.TokenRootValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.LogicalOutputValue is null ? 0 : @this.LogicalOutputValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.OutputIntentValue is null ? 0 : @this.OutputIntentValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.PhaseNextValue is null ? 0 : @this.PhaseNextValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.PhaseValue is null ? 0 : @this.PhaseValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.FinishValue is null ? 0 : @this.FinishValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.GoingValue is null ? 0 : @this.GoingValue.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      return hash;
    }
  }
}
