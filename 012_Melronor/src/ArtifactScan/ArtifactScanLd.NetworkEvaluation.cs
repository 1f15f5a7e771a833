/*
 * Simulates one scan of ladder-diagram networks, walking each network's elements in array order
 * and passing power and values from element to element through a per-call table of output pins.
 * The left rail seeds power; input variables and contacts read from the variable dictionaries;
 * output variables and coils write into vars; connectors and continuations carry power by label;
 * blocks either run a function-block instance by recursing into its networks or evaluate a
 * standard block. Edge history in workingEdges and the FSharpRef counters are shared across
 * recursive calls, while primitiveOut and workingConnectors are new for each call. At top level
 * the scan also collects pre-operand values, written variable names, operand reads and one
 * observation record per network, up to a budget. Once any element sets faultOpt, every loop at
 * every nesting depth stops.
 */
namespace Melronor.ArtifactScan {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using Melronor.Ir;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  public static partial class ArtifactScanLd {
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class InConn : IEquatable<InConn>, IStructuralEquatable, IComparable<InConn>, IComparable, IStructuralComparable {
      /// <summary>
      /// InConn values are what output variables, contacts, coils, connectors and block pins pass
      /// to FirstPortValue and AnyPortHasValue to read from primitiveOut.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int LocalIdValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string ParamText;
    }

    /// <summary>
    /// Runs each network of one body in order against vars; isTopLevel is true only for the
    /// outermost call, and only that call records preOperands, written names and observations.
    /// scopeKey keys edge history and qualifies nested instance names. The counters are FSharpRef
    /// so that recursive calls update the same totals. Results come back only through the mutated
    /// arguments.
    /// </summary>
    internal static void EvaluateNetworks(LdXmlScanRunner runner, FSharpOption<Tuple<int, int>> budget, Dictionary<string, ScalarValue> working, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> workingFbs, Dictionary<Tuple<string, int>, bool> workingEdges, Dictionary<int, ScalarValue> preOperands, List<string> written, List<ArtifactInstructionObservation> records, FSharpRef<int> readSequence, FSharpRef<int> storedReads, FSharpRef<int> droppedReads, FSharpRef<int> droppedRecords, FSharpRef<int> observedNets, FSharpRef<FSharpOption<ArtifactScanFault>> faultOpt, string scopeKey, Dictionary<string, ScalarValue> vars, bool isTopLevel, Tuple<int, LdElement[]>[] networks) {
      // Keyed by (element localId, pin name). Some means the pin produced a value and a null entry
      // means it produced none. One table serves every network of this call, so a later network
      // can read pins set in an earlier one. A recursive block call gets its own table, so callee
      // ids never clash with caller ids.
      Dictionary<Tuple<int, string>, FSharpOption<ScalarValue>> primitiveOut = new Dictionary<Tuple<int, string>, FSharpOption<ScalarValue>>();
      // Maps connector label to power state, compared ordinally; a continuation whose label was
      // never set reads false.
      Dictionary<string, bool> workingConnectors = new Dictionary<string, bool>(StringComparer.Ordinal);
      // The faultOpt check also stops the loop after a fault raised inside a nested block call.
      for (int networkIndex = 0; networkIndex < networks.Length && faultOpt.contents == null; networkIndex++) {
        Tuple<int, LdElement[]> tuple;
        int networkId;
        LdElement[] elements;
        string networkName;
        FSharpOption<ScalarValue> preValue;
        bool recordNetwork;
        FSharpOption<List<ArtifactOperandRead>> elementReadsOpt;
        FSharpRef<int> readOrdinal;
        FSharpOption<bool> executed;
        FSharpOption<string> reason;
        FSharpOption<ScalarValue> coilStored;
        bool hasStateChange;
        tuple = networks[networkIndex];
        networkId = tuple.Item1;
        elements = tuple.Item2;
        // Only top-level networks get a name, taken from the first element ElementVariableSelector
        // picks. Nested networks use "" and so skip the pre- and post-value lookups.
        if (isTopLevel != false) {
          FSharpOption<string> networkNameOpt;
          networkNameOpt = ArrayModule.TryPick<LdElement, string>(ElementVariableSelector.Instance, elements);
          networkName = networkNameOpt != null ? networkNameOpt.Value : "";
        }
        else {
          networkName = "";
        }
        // The pre-value taken here is paired with the post-value read after the network runs, so
        // the record shows what the network changed.
        if (string.Equals(networkName, "", StringComparison.Ordinal)) {
          preValue = null;
        }
        else {
          preValue = LookupScalarValue(working, vars, isTopLevel, networkName);
        }
        // Recording needs top level, a budget, and room below budget Item1; with budget (3, n) and
        // three records already stored, this is false and the network is counted as dropped at the
        // end.
        recordNetwork = isTopLevel != false && budget != null && records.Count < budget.Value.Item1;
        if (recordNetwork) {
          // The read list exists only when recording; otherwise TryStoreNetworkRead gets None for
          // it.
          elementReadsOpt = FSharpOption<List<ArtifactOperandRead>>.Some(new List<ArtifactOperandRead>());
        }
        else {
          elementReadsOpt = null;
        }
        // Each network starts its own read ordinal and outcome. Every output variable or coil
        // overwrites executed, reason and coilStored, so the last one in the network decides the
        // record, while hasStateChange stays true once set.
        readOrdinal = new FSharpRef<int>(0);
        executed = FSharpOption<bool>.None;
        reason = FSharpOption<string>.None;
        coilStored = FSharpOption<ScalarValue>.None;
        hasStateChange = false;
        for (int elementIndex = 0; elementIndex < elements.Length && faultOpt.contents == null; elementIndex++) {
          LdElement element = elements[elementIndex];
          switch (element.Tag) {
            // The left rail is the power source: both of its pins are always true.
            case 0: {
                LdElement.LeftRail rail = (LdElement.LeftRail)element;
                int localId = rail._localId;
                primitiveOut[new Tuple<int, string>(localId, "OUT")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(true));
                primitiveOut[new Tuple<int, string>(localId, "RAIL_ALL")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(true));
                break;
            }
            // Tag 1 elements produce no pin value and are passed over.
            case 1:
                break;
            case 2: {
                LdElement.InVar pin = (LdElement.InVar)element;
                int localId = pin._localId;
                string expr = pin._exprText;
                // A literal is published directly and is not stored as an operand read; only
                // variable references go through TryStoreNetworkRead.
                FSharpOption<Tuple<string, ScalarValue>> parsed = tryParseInVarLiteralTyped(expr);
                if (parsed != null) {
                  ScalarValue literal = parsed.Value.Item2;
                  if (isTopLevel != false) {
                    preOperands[localId] = literal;
                  }
                  primitiveOut[new Tuple<int, string>(localId, "OUT")] = FSharpOption<ScalarValue>.Some(literal);
                  break;
                }
                // A name that is not a literal and cannot be resolved stops the scan with a
                // missing-symbol fault, and OUT stays unset.
                FSharpOption<ScalarValue> valOpt = LookupScalarValue(working, vars, isTopLevel, expr);
                if (valOpt != null) {
                  ScalarValue val = valOpt.Value;
                  if (isTopLevel != false) {
                    preOperands[localId] = val;
                  }
                  TryStoreNetworkRead(budget, isTopLevel, elementReadsOpt, readSequence, storedReads, droppedReads, readOrdinal, localId, expr, val);
                  primitiveOut[new Tuple<int, string>(localId, "OUT")] = FSharpOption<ScalarValue>.Some(val);
                } else {
                  faultOpt.contents = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewMissingSymbolFault(string.Concat("Undefined LD inVariable: ", expr)));
                }
                break;
            }
            case 3: {
                LdElement.OutVar outPin = (LdElement.OutVar)element;
                string targetVar = outPin._targetVar;
                int localId = outPin._localId;
                FSharpList<InConn> conns = outPin._conns;
                // An unresolved target is not a fault here; it only means no pre-operand value is
                // recorded.
                FSharpOption<ScalarValue> destOpt = LookupScalarValue(working, vars, isTopLevel, targetVar);
                if (destOpt != null && isTopLevel != false) {
                  preOperands[localId] = destOpt.Value;
                }
                // With no upstream value the target keeps its old value and the network reports
                // NOT_EXECUTED.
                FSharpOption<ScalarValue> srcOpt = FirstPortValue(primitiveOut, conns);
                if (srcOpt != null) {
                  ScalarValue val = srcOpt.Value;
                  // Writes go to vars, the current scope's dictionary, so inside a block call they
                  // land in the instance variables.
                  vars[targetVar] = val;
                  // Names with the PLC_BRANCH_ prefix are written but never listed in written.
                  if (isTopLevel != false && targetVar.StartsWith("PLC_BRANCH_", StringComparison.Ordinal) == false) {
                    written.Add(targetVar);
                  }
                  executed = FSharpOption<bool>.Some(true);
                  reason = FSharpOption<string>.Some("EXECUTED");
                  coilStored = FSharpOption<ScalarValue>.Some(val);
                  hasStateChange = true;
                }
                else {
                  executed = FSharpOption<bool>.Some(false);
                  reason = FSharpOption<string>.Some("NOT_EXECUTED");
                }
                break;
            }
            case 4: {
                LdElement.ContactNode con = (LdElement.ContactNode)element;
                string varName = con._varName;
                bool negated = con._negated;
                int localId = con._localId;
                ContactEdgeKind edge = con._edge;
                FSharpList<InConn> conns = con._conns;
                // Input power is computed before the variable lookup, so it reflects only elements
                // already evaluated.
                bool inputActive = AnyPortHasValue(primitiveOut, conns);
                FSharpOption<ScalarValue> inputOpt = LookupScalarValue(working, vars, isTopLevel, varName);
                // Contacts need a defined BOOL variable; anything else stops the scan with a
                // missing-symbol or type-mismatch fault.
                if (inputOpt == null) {
                  faultOpt.contents = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewMissingSymbolFault(string.Concat("Undefined contact variable: ", varName)));
                  break;
                }
                if (!(inputOpt.Value is ScalarValue.BooleanValue booleanVal)) {
                  faultOpt.contents = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewTypeMismatchFault(string.Concat("Contact variable not BOOL: ", varName)));
                  break;
                }
                ScalarValue scalar = inputOpt.Value;
                bool current = booleanVal.Item;
                if (isTopLevel != false) {
                  preOperands[localId] = scalar;
                }
                TryStoreNetworkRead(budget, isTopLevel, elementReadsOpt, readSequence, storedReads, droppedReads, readOrdinal, localId, varName, scalar);
                bool passThrough;
                // Edge kinds 1 and 2 compare against the value stored under (scopeKey, localId),
                // so each instance scope keeps its own history, and a first scan counts the
                // previous value as false. Kind 1: previous false, current true gives true; kind
                // 2: previous true, current false gives true. Negation inverts the result.
                switch (edge.Tag) {
                  case 1: {
                      Tuple<string, int> edgeKey = new Tuple<string, int>(scopeKey, localId);
                      bool prevVal = workingEdges.TryGetValue(edgeKey, out bool storedPrev) ? storedPrev : false;
                      // The stored value is refreshed on every scan, whether or not the contact
                      // has input power.
                      workingEdges[edgeKey] = current;
                      bool rising = current ? !prevVal : false;
                      passThrough = negated ? !rising : rising;
                      break;
                  }
                  case 2: {
                      Tuple<string, int> edgeKey = new Tuple<string, int>(scopeKey, localId);
                      bool prevVal = workingEdges.TryGetValue(edgeKey, out bool storedPrev) ? storedPrev : false;
                      workingEdges[edgeKey] = current;
                      bool falling = current ? false : prevVal;
                      passThrough = negated ? !falling : falling;
                      break;
                  }
                  default:
                      passThrough = negated ? !current : current;
                      break;
                }
                // OUT needs both input power and a passing contact; for example, power false with
                // passThrough true gives false.
                primitiveOut[new Tuple<int, string>(localId, "OUT")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(inputActive != false && passThrough != false));
                break;
            }
            case 5: {
                LdElement.CoilNode coil = (LdElement.CoilNode)element;
                string varName = coil._varName;
                CoilStorageKind storage = coil._storage;
                bool negated = coil._negated;
                int localId = coil._localId;
                FSharpList<InConn> conns = coil._conns;
                // A missing coil variable is not a fault; the coil still writes the variable into
                // vars below.
                FSharpOption<ScalarValue> inputOpt = LookupScalarValue(working, vars, isTopLevel, varName);
                if (inputOpt != null && isTopLevel != false) {
                  preOperands[localId] = inputOpt.Value;
                }
                bool inputActive = AnyPortHasValue(primitiveOut, conns);
                // Storage kind 1 writes true and kind 2 writes false, each only while powered;
                // unpowered, the variable is left alone and the network reports NOT_EXECUTED.
                // These two kinds ignore negated.
                switch (storage.Tag) {
                  case 1:
                    if (inputActive != false) {
                      vars[varName] = ScalarValue.NewBooleanValue(true);
                      if (isTopLevel != false && varName.StartsWith("PLC_BRANCH_", StringComparison.Ordinal) == false) {
                        written.Add(varName);
                      }
                      executed = FSharpOption<bool>.Some(true);
                      reason = FSharpOption<string>.Some("EXECUTED");
                      coilStored = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(true));
                      hasStateChange = true;
                    }
                    else {
                      executed = FSharpOption<bool>.Some(false);
                      reason = FSharpOption<string>.Some("NOT_EXECUTED");
                    }
                  break;
                  case 2:
                    if (inputActive != false) {
                      vars[varName] = ScalarValue.NewBooleanValue(false);
                      if (isTopLevel != false && varName.StartsWith("PLC_BRANCH_", StringComparison.Ordinal) == false) {
                        written.Add(varName);
                      }
                      executed = FSharpOption<bool>.Some(true);
                      reason = FSharpOption<string>.Some("EXECUTED");
                      coilStored = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false));
                      hasStateChange = true;
                    }
                    else {
                      executed = FSharpOption<bool>.Some(false);
                      reason = FSharpOption<string>.Some("NOT_EXECUTED");
                    }
                  break;
                  // Plain coils write the (optionally negated) power every scan, so they always
                  // count as executed and changed.
                  default: {
                    bool active = negated ? !inputActive : inputActive;
                    vars[varName] = ScalarValue.NewBooleanValue(active);
                    if (isTopLevel != false && varName.StartsWith("PLC_BRANCH_", StringComparison.Ordinal) == false) {
                      written.Add(varName);
                    }
                    executed = FSharpOption<bool>.Some(true);
                    reason = FSharpOption<string>.Some("EXECUTED");
                    coilStored = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(active));
                    hasStateChange = true;
                    break;
                  }
                }
                // OUT passes on the raw input power, unaffected by negation or storage kind, so
                // elements further along see the same power.
                primitiveOut[new Tuple<int, string>(localId, "OUT")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(inputActive));
                break;
            }
            case 6: {
                LdElement.ConnectorNode connNode = (LdElement.ConnectorNode)element;
                string labelName = connNode._labelName;
                FSharpList<InConn> conns = connNode._conns;
                // Power is recorded per label and is overwritten if the same label appears again
                // later.
                workingConnectors[labelName] = AnyPortHasValue(primitiveOut, conns);
                break;
            }
            case 7: {
                LdElement.ContinuationNode contNode = (LdElement.ContinuationNode)element;
                string labelName = contNode._labelName;
                int localId = contNode._localId;
                // The continuation can only see connectors already evaluated in this call,
                // including ones from earlier networks.
                bool isActive = workingConnectors.TryGetValue(labelName, out bool connectorActive) ? connectorActive : false;
                primitiveOut[new Tuple<int, string>(localId, "OUT")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(isActive));
                break;
            }
            case 8: {
                LdElement.BlockNode block = (LdElement.BlockNode)element;
                string typeName = block._typeName;
                FSharpList<Tuple<string, FSharpList<InConn>>> inputs = block._inputs;
                FSharpList<string> outputs = block._outputs;
                FSharpOption<string> instanceNameOpt = block._instanceNameOpt;
                int localId = block._localId;
                // With no enable pin, or an enable pin whose connection list is empty, the block
                // counts as enabled; otherwise its enable wiring decides.
                FSharpOption<Tuple<string, FSharpList<InConn>>> enableInput = ListModule.TryFind<Tuple<string, FSharpList<InConn>>>(IsEnableName.Instance, inputs);
                bool anyInActive;
                if (enableInput != null && enableInput.Value.Item2.TailOrNull != null) {
                  anyInActive = AnyPortHasValue(primitiveOut, enableInput.Value.Item2);
                }
                else {
                  anyInActive = true;
                }
                // A type found in runner.fbDefs but with no instance name falls through to the
                // standard-block path further down.
                FSharpOption<ParsedPouDef> fbDefOpt = MapModule.TryFind<string, ParsedPouDef>(typeName, runner.fbDefs);
                if (instanceNameOpt != null && fbDefOpt != null) {
                  string instanceName = instanceNameOpt.Value;
                  ParsedPouDef fbDef = fbDefOpt.Value;
                  string callKey;
                  // The bare instance name is tried first, then the scope-qualified one. With
                  // scopeKey "S" and instance "T1", if only "S.T1" exists the call uses "S.T1". If
                  // neither exists, the bare name goes into the fault message.
                  if (workingFbs.ContainsKey(instanceName)) {
                    callKey = instanceName;
                  }
                  else if (workingFbs.ContainsKey(string.Concat(scopeKey, ".", instanceName))) {
                    callKey = string.Concat(scopeKey, ".", instanceName);
                  }
                  else {
                    callKey = instanceName;
                  }
                  Tuple<string, Dictionary<string, ScalarValue>> instance;
                  if (workingFbs.TryGetValue(callKey, out instance) == false) {
                    faultOpt.contents = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewMissingSymbolFault(string.Concat("Undefined LD FB instance: ", callKey)));
                    break;
                  }
                  Dictionary<string, ScalarValue> instanceVars = instance.Item2;
                  // A disabled instance does not run: ENO is false and each listed output other
                  // than ENO republishes the instance's stored value, or null if it has none.
                  if (anyInActive == false) {
                    primitiveOut[new Tuple<int, string>(localId, "ENO")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false));
                    foreach (string paramName in outputs) {
                      if (string.Equals(paramName, "ENO", StringComparison.Ordinal) == false) {
                        ScalarValue outVal;
                        if (instanceVars.TryGetValue(paramName, out outVal) != false) {
                          primitiveOut[new Tuple<int, string>(localId, paramName)] = FSharpOption<ScalarValue>.Some(outVal);
                        }
                        else {
                          primitiveOut[new Tuple<int, string>(localId, paramName)] = null;
                        }
                      }
                    }
                    break;
                  }
                  // Every connected input except EN (matched case-insensitively) is copied into
                  // the instance. Unconnected inputs keep the values left from earlier calls.
                  foreach (Tuple<string, FSharpList<InConn>> input in inputs) {
                    string pinName = input.Item1;
                    FSharpList<InConn> conns = input.Item2;
                    if (pinName.Equals("EN", StringComparison.OrdinalIgnoreCase) == false) {
                      FSharpOption<ScalarValue> inputOpt = FirstPortValue(primitiveOut, conns);
                      if (inputOpt != null) {
                        instanceVars[pinName] = inputOpt.Value;
                      }
                    }
                  }
                  // The recursive call runs the instance body with its own variables and callKey
                  // as scope. Because isTopLevel is false, it records nothing and adds no names to
                  // written, but it shares edge history, counters and faultOpt with this call.
                  EvaluateNetworks(runner, budget, working, workingFbs, workingEdges, preOperands, written, records, readSequence, storedReads, droppedReads, droppedRecords, observedNets, faultOpt, callKey, instanceVars, false, fbDef.networkEntries);
                  if (faultOpt.contents == null) {
                    primitiveOut[new Tuple<int, string>(localId, "ENO")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(true));
                    // After a clean run, outputs then in-outs from the block definition are
                    // published under their declared names; a fault leaves all of these pins
                    // unset.
                    foreach (VarDeclInfo outDecl in ListModule.Append<VarDeclInfo>(fbDef.outputDecls, fbDef.inOutDecls)) {
                      ScalarValue outputVal;
                      if (instanceVars.TryGetValue(outDecl.variableName, out outputVal) != false) {
                        primitiveOut[new Tuple<int, string>(localId, outDecl.variableName)] = FSharpOption<ScalarValue>.Some(outputVal);
                      }
                      else {
                        primitiveOut[new Tuple<int, string>(localId, outDecl.variableName)] = null;
                      }
                    }
                  }
                  break;
                }
                string upperType = typeName.ToUpperInvariant();
                // A disabled standard block sets ENO false. Comparison and logic types publish OUT
                // as false so downstream power is simply off. Other types publish null, which
                // leaves OUT without a value.
                if (anyInActive == false) {
                  primitiveOut[new Tuple<int, string>(localId, "ENO")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false));
                  if (string.Equals(upperType, "EQ", StringComparison.Ordinal) || string.Equals(upperType, "NE", StringComparison.Ordinal) || string.Equals(upperType, "LT", StringComparison.Ordinal) || string.Equals(upperType, "LE", StringComparison.Ordinal) || string.Equals(upperType, "GT", StringComparison.Ordinal) || string.Equals(upperType, "GE", StringComparison.Ordinal) || string.Equals(upperType, "AND", StringComparison.Ordinal) || string.Equals(upperType, "OR", StringComparison.Ordinal) || string.Equals(upperType, "XOR", StringComparison.Ordinal) || string.Equals(upperType, "NOT", StringComparison.Ordinal)) {
                    primitiveOut[new Tuple<int, string>(localId, "OUT")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false));
                  }
                  else {
                    primitiveOut[new Tuple<int, string>(localId, "OUT")] = null;
                  }
                  break;
                }
                // Inputs are put into formal pin order before their values are looked up, so the
                // argument list matches what evalStandardBlock expects.
                FSharpList<Tuple<string, FSharpList<InConn>>> sortedInputs = sortFormalInputPins(inputs);
                FSharpList<FSharpOption<ScalarValue>> argValues = ListModule.Map<Tuple<string, FSharpList<InConn>>, FSharpOption<ScalarValue>>(new PortValueLookup(primitiveOut), sortedInputs);
                // Any input without a value disables the block for this scan (ENO false, OUT null)
                // without raising a fault.
                if (ListModule.Exists<FSharpOption<ScalarValue>>(IsNoneOption.Instance, argValues)) {
                  primitiveOut[new Tuple<int, string>(localId, "ENO")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(false));
                  primitiveOut[new Tuple<int, string>(localId, "OUT")] = null;
                  break;
                }
                FSharpList<ScalarValue> args = ListModule.Choose<FSharpOption<ScalarValue>, ScalarValue>(IdentityOption.Instance, argValues);
                // The type name is upper-cased here, so block types match regardless of case; an
                // error result becomes the scan fault.
                FSharpResult<ScalarValue, ArtifactScanFault> result = evalStandardBlock(upperType, args);
                if (result.IsError) {
                  faultOpt.contents = FSharpOption<ArtifactScanFault>.Some(result.ErrorValue);
                }
                else {
                  primitiveOut[new Tuple<int, string>(localId, "ENO")] = FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(true));
                  primitiveOut[new Tuple<int, string>(localId, "OUT")] = FSharpOption<ScalarValue>.Some(result.ResultValue);
                }
                break;
            }
          }
        }
        // Every top-level network is counted, including one cut short by a fault, and its record
        // carries that fault.
        if (isTopLevel != false) {
          observedNets.contents = observedNets.contents + 1;
          if (recordNetwork) {
            // The read count is the network's readOrdinal, which may differ from the number of
            // reads stored in the list.
            FSharpList<ArtifactOperandRead> reads = elementReadsOpt != null ? SeqModule.ToList<ArtifactOperandRead>(elementReadsOpt.Value) : FSharpList<ArtifactOperandRead>.Empty;
            FSharpOption<ScalarValue> postValue = string.Equals(networkName, "", StringComparison.Ordinal) ? null : LookupScalarValue(working, vars, isTopLevel, networkName);
            records.Add(new ArtifactInstructionObservation(networkId, networkId, networkName, networkName.StartsWith("PLC_BRANCH_", StringComparison.Ordinal), reads, readOrdinal.contents, executed, reason, coilStored, preValue, postValue, hasStateChange, faultOpt.contents));
          }
          else if (budget != null) {
            droppedRecords.contents = droppedRecords.contents + 1;
          }
        }
      }
    }

  }
}
