/*
 * Registers PLC variables and symbol entries, and rewrites scalar expressions, while the typed PLC
 * IR is built. Product fields each get a value variable and a measured-flag variable, recorded in
 * dictionaries that the caller passes in. ResolveProductFieldRef later reads those same
 * dictionaries and adds any field that is not yet there. Input channels get a validity address
 * from a shared set of %M addresses plus a group of snapshot variables, and AddInputValidRungs
 * emits the rungs that use the symbols DeclareInputValid recorded. Lookup-key and alias helpers
 * produce alternative names for a work, and FindSymEntry matches a reference against registered
 * symbol entries by category, scope and name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Replaces each scalar or bound reference whose name is a key in subst with the mapped
        /// expression, recursing through unary and binary nodes. Any other node, such as a literal,
        /// is returned as is. It makes a single pass: inserted expressions are not substituted
        /// again. Example: with subst {x -&gt; 1}, the expression x + y becomes 1 + y.
        /// </summary>
        internal static ScalarExpression SubstituteScalar(FSharpMap<string, ScalarExpression> subst, ScalarExpression expr)
        {
            // An empty map returns the original instance untouched, skipping the tree rebuild.
            if (subst.IsEmpty)
            {
                return expr;
            }
        else
            {
                if (expr.IsScalarReference)
                {
                    var r = ((ScalarExpression.ScalarReference)expr).Item;
                    FSharpOption<ScalarExpression> o = MapModule.TryFind(r, subst);
                    if (o != null)
                    {
                        return o.Value;
                    }
                    else
                    {
                        return expr;
                    }
                }
                else
                {
                    if (expr.IsScalarBoundReference)
                    {
                        // A bound reference is matched only by its name; the kind and type it
                        // carries play no part in the lookup.
                        var b = ((ScalarExpression.ScalarBoundReference)expr).Item1;
                        FSharpOption<ScalarExpression> o2 = MapModule.TryFind(b, subst);
                        if (o2 != null)
                        {
                            return o2.Value;
                        }
                        else
                        {
                            return expr;
                        }
                    }
                    else
                    {
                        if (expr.IsScalarUnary)
                        {
                            var op = ((ScalarExpression.ScalarUnary)expr).Item1;
                            var s = ((ScalarExpression.ScalarUnary)expr).Item2;
                            return ScalarExpression.NewScalarUnary(op, SubstituteScalar(subst, s));
                        }
                        else
                        {
                            if (expr.IsScalarBinary)
                            {
                                var s2 = ((ScalarExpression.ScalarBinary)expr).Item3;
                                var op2 = ((ScalarExpression.ScalarBinary)expr).Item1;
                                var s1 = ((ScalarExpression.ScalarBinary)expr).Item2;
                                return ScalarExpression.NewScalarBinary(op2, SubstituteScalar(subst, s1), SubstituteScalar(subst, s2));
                            }
                            else
                            {
                                return expr;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gives the zero value for a kind: FALSE for Boolean, 0.0 for Real and LReal. Every other
        /// kind falls through to the integer literal 0.
        /// </summary>
        internal static ScalarExpression DefaultLiteralForKind(ScalarKind kind)
        {
            if (kind.IsBooleanKind)
            {
                return ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
            }
            else
            {
                if (kind.IsRealKind)
                {
                    return ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue(0f));
                }
                else
                {
                    if (kind.IsLRealKind)
                    {
                        return ScalarExpression.NewScalarLiteral(ScalarValue.NewLRealValue(0.0));
                    }
                    else
                    {
                        return ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0));
                    }
                }
            }
        }
        /// <summary>
        /// Declares the token value variable and its measured flag for one product field, then
        /// records them in the shared maps that ResolveProductFieldRef and later stages read. A
        /// Boolean field with no default is handled as tri-state: it is stored as a DINT starting
        /// at -1 and is listed in productFieldIsTriBool. ResolveProductFieldRef then reads it as
        /// true only when it is measured and equals 1.
        /// </summary>
        internal static void RegisterProductField(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, string> tokSymToMeasSym, List<SymEntry> symEntries, FSharpList<IrProductSchema> selectedProds, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, IrScalarField f, Unit unitVar)
        {
            FSharpOption<ScalarKind> kOpt = f.Kind;
            // A field without a kind is treated as an integer.
            ScalarKind k = kOpt != null ? kOpt.Value : ScalarKind.IntegerKind;
            if (k.Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer)
                && f.DefaultValue == null)
            {
                {
                    productFieldIsTriBool.Add(f.Name);
                }
            }
            // A field is not applicable when it is a tri-state Boolean. Otherwise, if no products
            // are selected, it is not applicable when it has no default. If products are selected,
            // it is not applicable when any selected product declares a field of the same name
            // with no default, whatever this field's own default is.
            var notApplicable = (k.Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer)
                && f.DefaultValue == null)
                || (selectedProds.TailOrNull == null
                    ? f.DefaultValue == null
                    : ListModule.Exists(FuncConvert.FromFunc<IrProductSchema, bool>(p => p.Fields.Any(h => string.Equals(h.Name, f.Name, StringComparison.Ordinal) && h.DefaultValue == null)), selectedProds));
            if (notApplicable)
            {
                {
                    notApplicableOrUnmeasuredFields.Add(f.Name);
                }
            }
            var tyName = (k.Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer)
                && f.DefaultValue == null) ? "DINT" : plcTypeOfKind(k);
            var tyInit = (k.Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer)
                && f.DefaultValue == null) ? "-1" : formatInitial(ioPlan.StringTable, k, f.DefaultValue);
            // The measured flag starts TRUE only for an applicable field that has a default. Every
            // other field starts as unmeasured.
            var measInit = (notApplicable
                || f.DefaultValue == null) ? "FALSE" : "TRUE";
            var fSan = ToPlcIdentifier(f.Name);
            // The maps store the name that AddPlcVariable returns, not the requested TOK_ or TKM_
            // name, so later lookups use whatever name was actually declared.
            var symPlcName = AddPlcVariable(usedNames, vars, "TOK_" + fSan, tyName, tyInit, "local", "token." + f.Name, "\uc81c\ud488\ud544\ub4dc " + f.Name, "TOKEN_FIELD", null, "");
            var measVarName = AddPlcVariable(usedNames, vars, "TKM_" + fSan, "BOOL", measInit, "local", "token_meas." + f.Name, "\uc81c\ud488\ud544\ub4dc \uce21\uc815\uc5ec\ubd80 " + f.Name, "TOKEN_MEAS", null, "");
            productFieldsByName[f.Name] = Tuple.Create(k, symPlcName);
            tokMeasByName[f.Name] = measVarName;
            if (notApplicable)
            {
                {
                    // Only not-applicable fields link their value symbol to their measured flag in
                    // tokSymToMeasSym. tokMeasByName, set above, holds the flag for every field.
                    tokSymToMeasSym[symPlcName] = measVarName;
                }
            }
            // Every registered field also gets a symbol entry in the token category, so
            // FindSymEntry can resolve token references to it.
            symEntries.Add(new SymEntry("token." + f.Name, "", f.Name, "token", k, symPlcName));
        }
        /// <summary>
        /// Converts a snapshot value to the kind being observed. Integer becomes Real or LReal,
        /// LReal narrows to Real (a float cast, so precision can drop), and Real widens to LReal.
        /// Any other pairing is returned unchanged: a Real snapshot with an integer kind stays
        /// Real. Example: IntegerValue 3 with RealKind gives RealValue 3.0f.
        /// </summary>
        internal static FSharpOption<ScalarValue> ConvertSnapshotValue(IrScopedObserve o, ScalarKind sKind, FSharpOption<ScalarValue> snapOpt)
        {
            FSharpOption<ScalarValue> snap = snapOpt;
            if (snap != null)
            {
                var value = snap.Value;
                if (value.IsIntegerValue)
                {
                    if (sKind.Equals(ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer))
                    {
                        var i = ((ScalarValue.IntegerValue)value).Item;
                        return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue((float)i));
                    }
                    else
                    {
                        if (sKind.Equals(ScalarKind.LRealKind, LanguagePrimitives.GenericEqualityComparer))
                        {
                            var i2 = ((ScalarValue.IntegerValue)value).Item;
                            return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue((double)i2));
                        }
                        else
                        {
                            return snapOpt;
                        }
                    }
                }
                else
                {
                    if (value.IsLRealValue)
                    {
                        if (sKind.Equals(ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer))
                        {
                            var lr = ((ScalarValue.LRealValue)value).Item;
                            return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue((float)lr));
                        }
                        else
                        {
                            return snapOpt;
                        }
                    }
                    else
                    {
                        if (value.IsRealValue)
                        {
                            if (sKind.Equals(ScalarKind.LRealKind, LanguagePrimitives.GenericEqualityComparer))
                            {
                                var r = ((ScalarValue.RealValue)value).Item;
                                return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue((double)r));
                            }
                            else
                            {
                                return snapOpt;
                            }
                        }
                        else
                        {
                            return snapOpt;
                        }
                    }
                }
            }
            else
            {
                // With no snapshot, the observed field's default is used, and it may itself be
                // None.
                return o.Field.DefaultValue;
            }
        }
        /// <summary>
        /// True only for a pulse policy whose duration is above zero. Zero, a negative duration or
        /// any other policy gives false.
        /// </summary>
        internal static bool HasPulseDuration(ActionPolicy policy)
        {
            if (policy.IsActionPulse)
            {
                {
                    var duration = ((ActionPolicy.ActionPulse)policy).durationMs;
                    if (duration > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True only for a normal policy that has a duration set and greater than zero. A missing
        /// duration counts as none.
        /// </summary>
        internal static bool HasNormalDuration(ActionPolicy policy)
        {
            if (policy.IsActionNormal)
            {
                {
                    var dOpt = ((ActionPolicy.ActionNormal)policy).durationMsOpt;
                    if (dOpt != null)
                    {
                        var o = dOpt;
                        if (o.Value > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }
        internal static bool HasEdgeForWork(ControlProjectIr ir, string wid)
        {
            // Only transfer edge groups (not explicit resets) with this work as a source or a target
            // match.
            return ListModule.Exists(FuncConvert.FromFunc<IrEdgeGroup, bool>(eg => eg.IsTransfer && !eg.IsExplicitReset && (ListModule.Exists(FuncConvert.FromFunc<EndpointItem, bool>(e => string.Equals(e.Ref, wid, StringComparison.Ordinal)), eg.Sources) || ListModule.Exists(FuncConvert.FromFunc<EndpointItem, bool>(e => string.Equals(e.Ref, wid, StringComparison.Ordinal)), eg.Targets))), ir.Edges);
        }
        /// <summary>
        /// For each API round, declares a command input and busy and done outputs, all BOOL
        /// starting FALSE. Each is keyed by the pair (SystemName, ApiName). A round is skipped
        /// without error unless both its command work and its observe work are in ir.Works. If two
        /// rounds share a key, both declare variables but the later one's names overwrite the
        /// dictionary entries.
        /// </summary>
        internal static void DeclareApiRoundVars(ControlProjectIr ir, HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<Tuple<string, string>, string> apiCmdInByRound, Dictionary<Tuple<string, string>, string> apiBusyOutByRound, Dictionary<Tuple<string, string>, string> apiDoneOutByRound, Unit unitVar)
        {
            {
                var rounds = ir.ApiRounds;
                // Walks the F# list by hand; TailOrNull is null only on the empty list, so the
                // loop stops after the last element.
                while (rounds.TailOrNull != null)
                {
                    var ar = rounds.HeadOrDefault;
                    if (ListModule.Exists(FuncConvert.FromFunc<IrWork, bool>(w => string.Equals(w.Id, ar.CommandWorkId, StringComparison.Ordinal)), ir.Works) && ListModule.Exists(FuncConvert.FromFunc<IrWork, bool>(w => string.Equals(w.Id, ar.ObserveWorkId, StringComparison.Ordinal)), ir.Works))
                    {
                        // The variable names come from the sanitized "System_Api" text. The
                        // command input carries the command work id as its last argument, and the
                        // two outputs carry the observe work id.
                        var apiKey = ToPlcIdentifier(ar.SystemName + "_" + ar.ApiName);
                        apiCmdInByRound[Tuple.Create(ar.SystemName, ar.ApiName)] = AddPlcVariable(usedNames, vars, "API_" + apiKey + "_CMD_IN", "BOOL", "FALSE", "input", ar.SystemName + "." + ar.ApiName, ar.SystemName + "." + ar.ApiName + " \u00b7 \uc0c1\uc704 \uae30\ub3d9 \uba85\ub839", "COMMAND_INPUT", null, ar.CommandWorkId);
                        apiBusyOutByRound[Tuple.Create(ar.SystemName, ar.ApiName)] = AddPlcVariable(usedNames, vars, "API_" + apiKey + "_BUSY_OUT", "BOOL", "FALSE", "output", ar.SystemName + "." + ar.ApiName, ar.SystemName + "." + ar.ApiName + " \u00b7 \uc218\ud589\uc911 \uc751\ub2f5", "LOGICAL_OUTPUT", null, ar.ObserveWorkId);
                        apiDoneOutByRound[Tuple.Create(ar.SystemName, ar.ApiName)] = AddPlcVariable(usedNames, vars, "API_" + apiKey + "_DONE_OUT", "BOOL", "FALSE", "output", ar.SystemName + "." + ar.ApiName, ar.SystemName + "." + ar.ApiName + " \u00b7 \uc644\ub8cc \uc751\ub2f5", "LOGICAL_OUTPUT", null, ar.ObserveWorkId);
                    }
                    else
                    {
                    }
                    rounds = rounds.TailOrNull;
                }
            }
        }
        /// <summary>
        /// Marks an address as taken when, after trimming, it begins with %M in any case; this also
        /// covers other %M forms, not only bit addresses. It is stored trimmed and upper-cased so
        /// that it collides with the upper-case candidates AllocateInputValidMxAddress builds. A
        /// None address is ignored.
        /// </summary>
        internal static void RegisterMxAddress(HashSet<string> usedMxAddrs, FSharpOption<string> aOpt)
        {
            if (aOpt != null)
            {
                var ao = aOpt;
                var mx = ao.Value;
                if (mx.Trim().StartsWith("%M", StringComparison.OrdinalIgnoreCase))
                {
                    {
                        var o = ao.Value;
                        usedMxAddrs.Add(o.Trim().ToUpperInvariant());
                    }
                }
            }
        }
        /// <summary>
        /// Picks the next free bit address from the shared counter. Each candidate is the byte 200
        /// + counter / 8 and the bit counter % 8. Example: counter 10 gives "%MX201.2" and the
        /// counter moves to 11. Because the counter is an FSharpRef shared across calls, successive
        /// allocations continue where the last one ended.
        /// </summary>
        internal static string AllocateInputValidMxAddress(HashSet<string> usedMxAddrs, FSharpRef<int> nextInputValidMxIdx, Unit unitVar0)
        {
            var addr = "";
            while (string.Equals(addr, ""))
            {
                // In the F# format, %% prints a literal percent sign, so the candidate reads like
                // %MX201.2.
                var cand = FSharpFunc<int, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("%%MX%d.%d")), 200 + nextInputValidMxIdx.contents / 8, nextInputValidMxIdx.contents % 8);
                // The counter advances on every attempt, even a rejected one, so a taken address
                // is never tried twice.
                nextInputValidMxIdx.contents = nextInputValidMxIdx.contents + 1;
                // HashSet.Add both tests and reserves the address: it returns false when an
                // earlier registration or allocation already holds it, and the loop then tries the
                // next bit.
                if (usedMxAddrs.Add(cand))
                {
                    addr = cand;
                }
                else
                {
                }
            }
            return addr;
        }
        /// <summary>
        /// Declares the validity input and its four sample-tracking locals for one input symbol.
        /// The results go into inputValidInfo, keyed by the input symbol, and into the
        /// inputValidRecords list for AddInputValidRungs. A second call for the same input
        /// overwrites the map entry but appends a new record. The info tuple leaves out PREV_VALID,
        /// which only the record carries.
        /// </summary>
        internal static void DeclareInputValid(HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, Tuple<string, string, string, string, ScalarKind>> inputValidInfo, List<Tuple<string, string, string, string, string, string, ScalarKind>> inputValidRecords, HashSet<string> usedMxAddrs, string inSym, FSharpOption<string> validSymPre, bool initValid, string logicalOwner, string chLabel, ScalarKind dtKind, FSharpRef<int> nextInputValidMxIdx, Unit unitVar)
        {
            // The name suffix drops an "IO_I_" or "INPUT_" prefix, and only names without either
            // prefix go through ToPlcIdentifier. Example: "IO_I_PRESS" gives "IO_V_PRESS" and
            // "SAMPLE_VALID_PRESS".
            var invSan = inSym.StartsWith("IO_I_", StringComparison.Ordinal) ? inSym.Substring(5) : inSym.StartsWith("INPUT_", StringComparison.Ordinal) ? inSym.Substring(6) : ToPlcIdentifier(inSym);
            var validInit = initValid ? "TRUE" : "FALSE";
            // An address is allocated on every call, whether or not the caller supplies the
            // validity symbol's name.
            var validAddr = AllocateInputValidMxAddress(usedMxAddrs, nextInputValidMxIdx, null);
            string validSymV;
            if (validSymPre == null)
            {
                validSymV = AddPlcVariable(usedNames, vars, "IO_V_" + invSan, "BOOL", validInit, "input", logicalOwner + ".Valid", "\uc785\ub825\ud488\uc9c8 \u00b7 " + chLabel, "INPUT_VALID", FSharpOption<string>.Some(validAddr), "");
            }
            else
            {
                // A name supplied by the caller replaces the IO_V_ default. The same address,
                // initial value and label apply either way.
                var honor = validSymPre;
                validSymV = AddPlcVariable(usedNames, vars, honor.Value, "BOOL", validInit, "input", logicalOwner + ".Valid", "\uc785\ub825\ud488\uc9c8 \u00b7 " + chLabel, "INPUT_VALID", FSharpOption<string>.Some(validAddr), "");
            }
            var validSymIV = validSymV;
            var sampleValidSym = AddPlcVariable(usedNames, vars, "SAMPLE_VALID_" + invSan, "BOOL", "FALSE", "local", logicalOwner + ".SampleValid", "\uc720\ud6a8\uc0d8\ud50c \uc2a4\ub0c5\uc0f7 \u00b7 " + chLabel, "SAMPLE_VALID", null, "");
            var prevValidSym = AddPlcVariable(usedNames, vars, "PREV_VALID_" + invSan, "BOOL", "FALSE", "local", logicalOwner + ".PrevValid", "\uc9c1\uc804 \uc720\ud6a8\uc0d8\ud50c \u00b7 " + chLabel, "SAMPLE_VALID_MEM", null, "");
            var prevValidSnapSym = AddPlcVariable(usedNames, vars, "PREV_VALID_SNAP_" + invSan, "BOOL", "FALSE", "local", logicalOwner + ".PrevValidSnap", "\uc9c1\uc804 \uc720\ud6a8\uc0d8\ud50c \uc2a4\ub0c5\uc0f7 \u00b7 " + chLabel, "SAMPLE_VALID_SNAP", null, "");
            var firstValidRecSym = AddPlcVariable(usedNames, vars, "FIRST_VALID_REC_" + invSan, "BOOL", "FALSE", "local", logicalOwner + ".FirstValidRec", "\uc720\ud6a8\ud68c\ubcf5 \uccab\uc0d8\ud50c \u00b7 " + chLabel, "FIRST_VALID_RECOVERY", null, "");
            inputValidInfo[inSym] = Tuple.Create(validSymIV, sampleValidSym, prevValidSnapSym, firstValidRecSym, dtKind);
            inputValidRecords.Add(Tuple.Create(inSym, validSymIV, sampleValidSym, prevValidSym, prevValidSnapSym, firstValidRecSym, dtKind));
        }
        /// <summary>
        /// Emits the per-scan validity rungs for one input, in an order the logic depends on. The
        /// previous sample validity is copied to its snapshot first, and the previous flag is
        /// updated last. So the first-valid-recovery rung compares this scan's sample against the
        /// last scan's. Moving the final rung ahead of the first would make the snapshot always
        /// equal the current sample and the recovery flag never set.
        /// </summary>
        internal static void AddInputValidRungs(List<PlcRungSpec> rungs, string errMathNonFiniteSym, string inSym, string validSym, string svSym, string pvSym, string pvSnapSym, string fvrSym, ScalarKind iKind, string ownerLabel)
        {
            var tyI = plcTypeOfKind(iKind);
            AddPlcRung(rungs, "B0", pvSnapSym, ScalarExpression.NewScalarBoundReference(pvSym, ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", null, "\uc9c1\uc804 \uc0d8\ud50c\uc720\ud6a8\uc131 \uc2a4\ub0c5\uc0f7 \u00b7 " + ownerLabel);
            if (iKind.Equals(ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer)
                || iKind.Equals(ScalarKind.LRealKind, LanguagePrimitives.GenericEqualityComparer))
            {
                // For Real and LReal inputs, the sample counts as valid only when the channel is
                // valid and the check from BuildRealRangeCheck holds. The error flag is ORed with
                // itself, so once a valid channel fails the check, the flag stays set.
                var nonFiniteExpr = BuildRealRangeCheck(iKind, ScalarExpression.NewScalarBoundReference(inSym, iKind, tyI));
                AddPlcRung(rungs, "B0", errMathNonFiniteSym, SimplifyOr(ScalarExpression.NewScalarBoundReference(errMathNonFiniteSym, ScalarKind.BooleanKind, "BOOL"), sAnd(ScalarExpression.NewScalarBoundReference(validSym, ScalarKind.BooleanKind, "BOOL"), sNot(nonFiniteExpr))), null, "ASSIGN", null, "\uc785\ub825 \ube44\uc720\ud55c \uac80\ucd9c \u00b7 " + ownerLabel);
                AddPlcRung(rungs, "B0", svSym, sAnd(ScalarExpression.NewScalarBoundReference(validSym, ScalarKind.BooleanKind, "BOOL"), nonFiniteExpr), null, "ASSIGN", null, "\uc785\ub825 \uc0d8\ud50c\uc720\ud6a8\uc131 \uace0\uc815 \u00b7 " + ownerLabel);
            }
            else
            {
                // Non-real inputs take the channel validity directly as the sample validity.
                AddPlcRung(rungs, "B0", svSym, ScalarExpression.NewScalarBoundReference(validSym, ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", null, "\uc785\ub825 \uc0d8\ud50c\uc720\ud6a8\uc131 \uace0\uc815 \u00b7 " + ownerLabel);
            }
            // Works as a rising edge. Example: the last scan's sample was invalid and this one is
            // valid, so the flag is TRUE for this scan. On the next scan the snapshot is TRUE and
            // the flag drops back to FALSE.
            AddPlcRung(rungs, "B0", fvrSym, sAnd(ScalarExpression.NewScalarBoundReference(svSym, ScalarKind.BooleanKind, "BOOL"), sNot(ScalarExpression.NewScalarBoundReference(pvSnapSym, ScalarKind.BooleanKind, "BOOL"))), null, "ASSIGN", null, "\uc720\ud6a8 \ud68c\ubcf5 \uccab \uc0d8\ud50c \ud310\uc815 \u00b7 " + ownerLabel);
            AddPlcRung(rungs, "B0", pvSym, ScalarExpression.NewScalarBoundReference(svSym, ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", null, "\uc9c1\uc804 \uc0d8\ud50c\uc720\ud6a8\uc131 \uac31\uc2e0 \u00b7 " + ownerLabel);
        }
        /// <summary>
        /// Removes one leading "ProjectName." from a qualified name. Example: with project "P",
        /// "P.Sys.W" becomes "Sys.W". A null or empty project name, or a name without that prefix,
        /// is returned as is.
        /// </summary>
        internal static string StripProjectPrefix(ControlProjectIr ir, string q)
        {
            if (!string.IsNullOrEmpty(ir.ProjectName) && q.StartsWith(ir.ProjectName + ".", StringComparison.Ordinal))
            {
                return q.Substring(ir.ProjectName.Length + 1);
            }
            else
            {
                return q;
            }
        }
        /// <summary>
        /// Lists every name under which a work may be looked up: its id, its qualified id with and
        /// without the project prefix, its source name and "System.SourceName". Duplicates are not
        /// removed. A bracketed source name adds two more keys.
        /// </summary>
        internal static FSharpList<string> WorkLookupKeys(ControlProjectIr ir, IrWork w)
        {
            var out_ = new List<string>();
            {
                out_.Add(w.Id);
                out_.Add(w.QualifiedId);
                out_.Add(StripProjectPrefix(ir, w.QualifiedId));
                out_.Add(w.SourceName);
                out_.Add(w.SystemName + "." + w.SourceName);
                if (w.SourceName.StartsWith(w.SystemName + "[", StringComparison.Ordinal))
                {
                    // The search for "]." starts at the system name's length, just before the "["
                    // that was matched. Example: System "Sys", SourceName "Sys[1].Work", Flow "F"
                    // gives closeIx 5, head "Sys[1]" and body "Work". That adds "Sys[1].F.Work"
                    // and "Sys[1].Work".
                    var closeIx = w.SourceName.IndexOf("].", w.SystemName.Length, StringComparison.Ordinal);
                    if (closeIx >= 0)
                    {
                        var head = w.SourceName.Substring(0, closeIx + 1);
                        var body = w.SourceName.Substring(closeIx + 2);
                        // For the flow named "root", the flow-qualified key is left out and only
                        // head.body is added.
                        if (!string.Equals(w.FlowName, "root", StringComparison.Ordinal))
                        {
                            {
                                out_.Add(head + "." + w.FlowName + "." + body);
                            }
                        }
                        else
                        {
                        }
                        out_.Add(head + "." + body);
                    }
                    else
                    {
                    }
                }
                else
                {
                }
            }
            return ListModule.OfSeq(out_);
        }
        /// <summary>
        /// Builds aliases that drop the bracketed part of a source name. Example: System "Sys",
        /// SourceName "Sys[1].Work", Flow "F" gives "Sys.F.Work" and "Sys.Work", and flow "root"
        /// gives only "Sys.Work". A source name not in the "System[...]." form gives an empty list.
        /// </summary>
        internal static FSharpList<string> WorkFlowlessAliases(IrWork w)
        {
            if (w.SourceName.StartsWith(w.SystemName + "[", StringComparison.Ordinal))
            {
                var closeIx = w.SourceName.IndexOf("].", w.SystemName.Length, StringComparison.Ordinal);
                if (closeIx >= 0)
                {
                    var body = w.SourceName.Substring(closeIx + 2);
                    var out_ = new List<string>();
                    {
                        if (!string.Equals(w.FlowName, "root", StringComparison.Ordinal))
                        {
                            {
                                out_.Add(w.SystemName + "." + w.FlowName + "." + body);
                            }
                        }
                        else
                        {
                        }
                        out_.Add(w.SystemName + "." + body);
                    }
                    return ListModule.OfSeq(out_);
                }
                else
                {
                    return ListModule.Empty<string>();
                }
            }
            else
            {
                return ListModule.Empty<string>();
            }
        }
        /// <summary>
        /// Resolves a product-field reference to an expression and its kind. The first six
        /// characters are dropped, so "token.Speed" looks up "Speed", and rawRef needs at least six
        /// characters. A tri-state field reads as (measured AND value = 1), so an unmeasured field,
        /// or a value of -1 or 0, gives FALSE.
        /// </summary>
        internal static Tuple<ScalarExpression, ScalarKind> ResolveProductFieldRef(HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, string rawRef, Unit unitVar)
        {
            var fieldName = rawRef.Substring(6);
            Tuple<ScalarKind, string> fo;
            if (productFieldsByName.TryGetValue(fieldName, out fo))
            {
                var symA = fo.Item2;
                var kindA = fo.Item1;
                if (productFieldIsTriBool.Contains(fieldName))
                {
                    var measSymA = tokMeasByName[fieldName];
                    return Tuple.Create(sAnd(ScalarExpression.NewScalarBoundReference(measSymA, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBinary("==", ScalarExpression.NewScalarBoundReference(symA, ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(1)))), ScalarKind.BooleanKind);
                }
                else
                {
                    // The expression carries the PLC-side kind from plcScalarKind, while the
                    // returned kind is still the field's declared kind.
                    var plcKindA = plcScalarKind(kindA);
                    return Tuple.Create(ScalarExpression.NewScalarBoundReference(symA, plcKindA, plcTypeOfKind(kindA)), kindA);
                }
            }
            else
            {
                // An unknown field is declared on demand as a DINT starting at 0, with its
                // measured flag FALSE, and marked unmeasured. It goes into the same maps, so a
                // later reference reuses these variables. It gets no symbol entry and is never
                // tri-state.
                var fSan = ToPlcIdentifier(fieldName);
                var symA = AddPlcVariable(usedNames, vars, "TOK_" + fSan, "DINT", "0", "local", rawRef, "\uc81c\ud488\ud544\ub4dc " + fieldName, "TOKEN_FIELD", null, "");
                var measVarA = AddPlcVariable(usedNames, vars, "TKM_" + fSan, "BOOL", "FALSE", "local", "token_meas." + fieldName, "\uc81c\ud488\ud544\ub4dc \uce21\uc815\uc5ec\ubd80 " + fieldName, "TOKEN_MEAS", null, "");
                notApplicableOrUnmeasuredFields.Add(fieldName);
                productFieldsByName[fieldName] = Tuple.Create(ScalarKind.IntegerKind, symA);
                tokMeasByName[fieldName] = measVarA;
                tokSymToMeasSym[symA] = measVarA;
                return Tuple.Create(ScalarExpression.NewScalarBoundReference(symA, ScalarKind.IntegerKind, "DINT"), ScalarKind.IntegerKind);
            }
        }
        /// <summary>
        /// Tries the exact (ordinal) name first, then compares the entry's normalized name with
        /// normRaw. normRaw must therefore already be normalized by NormalizeReference for the
        /// second test to match.
        /// </summary>
        internal static bool SymEntryMatches(string rawRef, string normRaw, SymEntry e)
        {
            if (string.Equals(e.name, rawRef))
            {
                return true;
            }
            else
            {
                return string.Equals(NormalizeReference(e.name), normRaw);
            }
        }
        /// <summary>
        /// Walks the list with an ordinal comparison and returns true on the first element equal to
        /// value. An empty list returns false.
        /// </summary>
        internal static bool ListContainsValue<TEntry>(string value, TEntry e, FSharpList<string> xs1)
        {
            FSharpList<string> xs = xs1;
            TEntry e2 = e;
            string value2 = value;
            while (true)
            {
                value = value2;
                e = e2;
                if (xs.TailOrNull != null)
                {
                    var xsRest = xs.TailOrNull;
                    var str = xs.HeadOrDefault;
                    if (string.Equals(value, str))
                    {
                        return true;
                    }
                    else
                    {
                        value2 = value;
                        e2 = e;
                        xs = xsRest;
                        continue;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns the first entry, in list order, whose category equals cat (ordinal), whose scope
        /// is one of scopes, and whose name matches by SymEntryMatches. If none qualifies, it
        /// returns None, and list order decides which of several matches wins.
        /// </summary>
        internal static FSharpOption<SymEntry> FindSymEntry(FSharpList<SymEntry> allEntries, string rawRef, string normRaw, string cat, FSharpList<string> scopes)
        {
            return ListModule.TryFind(FuncConvert.FromFunc<SymEntry, bool>(e => { if (!string.Equals(e.category, cat, StringComparison.Ordinal)) { return false; } else { if (!ListContainsValue(e.scope2, e, scopes)) { return false; } else { if (!(SymEntryMatches(rawRef, normRaw, e))) { return false; } else { return true; } } } }), allEntries);
        }
    }
}
