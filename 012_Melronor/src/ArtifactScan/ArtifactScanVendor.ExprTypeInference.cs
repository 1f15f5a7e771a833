/*
 * Works out the static type of a structured-text expression tree by recursion. Any undeclared
 * symbol or operand type that an operator does not accept raises an InvalidOperationException
 * whose message starts with a VENDOR_ST_ code and names ownerName. Constants go through
 * scalarToStaticVType and variables are read from scopeTypes. A member access resolves its
 * instance name to an FB type through instTypes, then to a definition through fbDefs, then to a
 * pin type string that toStaticVType converts. Unary and binary nodes infer their operands first,
 * check them against the operator's rule and return the result type; the maps are only read here.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PrintfModule = Microsoft.FSharp.Core.PrintfModule;

namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanVendor
    {
        /// <summary>
        /// Returns the type of expr or throws; there is no partial result. ownerName appears only
        /// in error text. enumTypeNames is passed along so that pin type strings that name enums
        /// can be converted. Recursion depth follows the nesting depth of the expression tree.
        /// </summary>
        internal static StaticVType InferExprType(string ownerName, HashSet<string> enumTypeNames, FSharpMap<string, VUserFbDef> fbDefs, FSharpMap<string, StaticVType> scopeTypes, FSharpMap<string, string> instTypes, VStExpr expr)
        {
            // A literal's type comes only from its scalar value; scope and instance maps play no
            // part.
            if (expr.IsEConst)
            {
                VStExpr.EConst eConst = (VStExpr.EConst)expr;
                return scalarToStaticVType(eConst.Value);
            }

            // A plain variable must be in scopeTypes; there is no fallback to FB instances or enum
            // names here.
            if (expr.IsEVar)
            {
                VStExpr.EVar eVar = (VStExpr.EVar)expr;
                string varName = eVar.Name2;
                // F# represents None as null in C#, so a null option means the name has no entry;
                // lookup is exact and case-sensitive on the map key.
                FSharpOption<StaticVType> tVar = MapModule.TryFind<string, StaticVType>(varName, scopeTypes);
                if (tVar != null)
                {
                    return tVar.Value;
                }

                // The message takes the variable name first and then the owner, matching the two
                // %s slots in order.
                string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("VENDOR_ST_UNDECLARED_SYMBOL: Undeclared variable \'%s\' in %s")).Invoke(varName).Invoke(ownerName);
                throw new InvalidOperationException(msg);
            }

            // Resolving base.member takes three lookups, and each one has its own error: instance
            // to FB type name, FB type name to definition, member name to pin.
            if (expr.IsEMember)
            {
                VStExpr.EMember eMember = (VStExpr.EMember)expr;
                string varName = eMember._memberName;
                string baseName = eMember._baseName;
                // Only the instance name is checked against instTypes; a variable of the same name
                // in scopeTypes does not count as an instance.
                FSharpOption<string> fbType = MapModule.TryFind<string, string>(baseName, instTypes);
                string errMsgInst;
                if (fbType == null)
                {
                    errMsgInst = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("VENDOR_ST_UNDECLARED_SYMBOL: Undeclared FB instance \'%s\' in %s")).Invoke(baseName).Invoke(ownerName);
                    throw new InvalidOperationException(errMsgInst);
                }

                FSharpOption<string> fbType2 = fbType;
                string inst = fbType2.Value;
                // The FB type name found for the instance must also have a definition in fbDefs,
                // or the instance cannot be resolved.
                FSharpOption<VUserFbDef> fb = MapModule.TryFind<string, VUserFbDef>(inst, fbDefs);
                if (fb == null)
                {
                    errMsgInst = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("VENDOR_ST_UNDECLARED_SYMBOL: Unknown FB type \'%s\' for instance \'%s\'")).Invoke(inst).Invoke(baseName);
                    throw new InvalidOperationException(errMsgInst);
                }

                FSharpOption<VUserFbDef> projValue = fb;
                VUserFbDef def = projValue.Value;
                // Pins are tuples of name, type string and a scalar value; the first output whose
                // name equals the member name with ordinal ==, so case-sensitive, gives its type
                // string.
                FSharpOption<string> pin = ListModule.TryPick<Tuple<string, string, ScalarValue>, string>(FSharpFunc<Tuple<string, string, ScalarValue>, FSharpOption<string>>.FromConverter(p => p.Item1 == varName ? FSharpOption<string>.Some(p.Item2) : null), def.outputs);
                // Inputs are searched only when no output matched, so if a name appears as both an
                // output and an input, the output's type wins.
                if (pin == null)
                {
                    pin = ListModule.TryPick<Tuple<string, string, ScalarValue>, string>(FSharpFunc<Tuple<string, string, ScalarValue>, FSharpOption<string>>.FromConverter(p => p.Item1 == varName ? FSharpOption<string>.Some(p.Item2) : null), def.inputs);
                }

                FSharpOption<string> pinType = pin;
                if (pinType != null)
                {
                    FSharpOption<string> projValue2 = pinType;
                    string ptype = projValue2.Value;
                    // The pin's declared type string, not the scalar value in the tuple, decides
                    // the result; enum names are resolved through enumTypeNames.
                    return toStaticVType(enumTypeNames, ptype);
                }

                // Arguments go in as instance, member and FB type, so the message reads like
                // "Undeclared pin 'timer1.Q' on FB 'TON_X'".
                errMsgInst = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("VENDOR_ST_UNDECLARED_SYMBOL: Undeclared pin \'%s.%s\' on FB \'%s\'")).Invoke(baseName).Invoke(varName).Invoke(inst);
                throw new InvalidOperationException(errMsgInst);
            }

            // Unary operators and conversion functions share this node kind; the operand is typed
            // first, so an error inside it surfaces before any operator check.
            if (expr.IsEUnary)
            {
                VStExpr.EUnary eUnary = (VStExpr.EUnary)expr;
                string op = eUnary.Op;
                VStExpr inner = eUnary._inner;
                StaticVType innerT = InferExprType(ownerName, enumTypeNames, fbDefs, scopeTypes, instTypes, inner);
                // Trimming and upper-casing let " not " and "Not" both match "NOT"; unmatched
                // operators are reported below with the raw op text.
                string opUpper = op.Trim().ToUpperInvariant();
                if (string.Equals(opUpper, "NOT"))
                {
                    // NOT is only logical here; an integer operand is rejected rather than treated
                    // as a bitwise complement.
                    if (!innerT.Equals(StaticVType.StBool))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<StaticVType, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<StaticVType, FSharpFunc<string, string>>, Unit, string, string, Tuple<StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: NOT requires BOOL operand, got %A in %s")).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StBool;
                }

                // Unary minus, plus and ABS keep the operand's type, so -x with x of type LREAL
                // yields LREAL; BOOL and STRING are rejected.
                if (string.Equals(opUpper, "-") || string.Equals(opUpper, "+") || string.Equals(opUpper, "ABS"))
                {
                    if (!innerT.Equals(StaticVType.StInt) && !innerT.Equals(StaticVType.StReal) && !innerT.Equals(StaticVType.StLReal))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: Unary %s requires numeric operand, got %A in %s")).Invoke(opUpper).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return innerT;
                }

                // Both target names yield StInt, so INT and DINT are not told apart by this
                // inference.
                if (string.Equals(opUpper, "BOOL_TO_INT") || string.Equals(opUpper, "BOOL_TO_DINT"))
                {
                    if (!innerT.Equals(StaticVType.StBool))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: %s requires BOOL, got %A in %s")).Invoke(opUpper).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StInt;
                }

                // The operand must be StInt, which covers both INT and DINT sources since both map
                // to the same type.
                if (string.Equals(opUpper, "INT_TO_BOOL") || string.Equals(opUpper, "DINT_TO_BOOL"))
                {
                    if (!innerT.Equals(StaticVType.StInt))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: %s requires integer operand, got %A in %s")).Invoke(opUpper).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StBool;
                }

                // TO_REAL is accepted only from an integer; applying it to a REAL or LREAL value
                // raises a mismatch rather than passing through.
                if (string.Equals(opUpper, "INT_TO_REAL") || string.Equals(opUpper, "DINT_TO_REAL") || string.Equals(opUpper, "TO_REAL"))
                {
                    if (!innerT.Equals(StaticVType.StInt))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: %s requires integer operand, got %A in %s")).Invoke(opUpper).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StReal;
                }

                // Same rule as the REAL conversions, but the result is LREAL.
                if (string.Equals(opUpper, "INT_TO_LREAL") || string.Equals(opUpper, "DINT_TO_LREAL") || string.Equals(opUpper, "TO_LREAL"))
                {
                    if (!innerT.Equals(StaticVType.StInt))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: %s requires integer operand, got %A in %s")).Invoke(opUpper).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StLReal;
                }

                // REAL_TO_LREAL accepts exactly StReal; an LREAL operand is a mismatch, not a
                // no-op.
                if (string.Equals(opUpper, "REAL_TO_LREAL"))
                {
                    if (!innerT.Equals(StaticVType.StReal))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<StaticVType, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<StaticVType, FSharpFunc<string, string>>, Unit, string, string, Tuple<StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: REAL_TO_LREAL requires REAL, got %A in %s")).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StLReal;
                }

                // LREAL_TO_REAL narrows and accepts exactly StLReal.
                if (string.Equals(opUpper, "LREAL_TO_REAL"))
                {
                    if (!innerT.Equals(StaticVType.StLReal))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<StaticVType, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<StaticVType, FSharpFunc<string, string>>, Unit, string, string, Tuple<StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: LREAL_TO_REAL requires LREAL, got %A in %s")).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StReal;
                }

                // TRUNC and ROUND accept REAL only; an LREAL operand fails here and needs
                // LREAL_TO_INT instead.
                if (string.Equals(opUpper, "REAL_TO_INT") || string.Equals(opUpper, "REAL_TO_DINT") || string.Equals(opUpper, "TRUNC") || string.Equals(opUpper, "ROUND"))
                {
                    if (!innerT.Equals(StaticVType.StReal))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: %s requires REAL, got %A in %s")).Invoke(opUpper).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StInt;
                }

                // The LREAL source counterpart of the REAL-to-integer group, also yielding StInt.
                if (string.Equals(opUpper, "LREAL_TO_INT") || string.Equals(opUpper, "LREAL_TO_DINT"))
                {
                    if (!innerT.Equals(StaticVType.StLReal))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: %s requires LREAL, got %A in %s")).Invoke(opUpper).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StInt;
                }

                // Both directions check for and return StInt, so for typing purposes these
                // conversions only confirm the operand is an integer.
                if (string.Equals(opUpper, "INT_TO_DINT") || string.Equals(opUpper, "DINT_TO_INT"))
                {
                    if (!innerT.Equals(StaticVType.StInt))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: %s requires integer operand, got %A in %s")).Invoke(opUpper).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StInt;
                }

                // MOVE and MOV pass the operand type through unchanged and accept any type.
                if (string.Equals(opUpper, "MOVE") || string.Equals(opUpper, "MOV"))
                {
                    return innerT;
                }

                // The math functions keep REAL or LREAL precision: SQRT of a REAL is REAL and SQRT
                // of an LREAL is LREAL; an INT operand has to be converted first.
                if (string.Equals(opUpper, "SQRT") || string.Equals(opUpper, "SIN") || string.Equals(opUpper, "COS") || string.Equals(opUpper, "TAN") || string.Equals(opUpper, "ASIN") || string.Equals(opUpper, "ACOS") || string.Equals(opUpper, "LN") || string.Equals(opUpper, "LOG") || string.Equals(opUpper, "EXP"))
                {
                    if (!innerT.Equals(StaticVType.StReal) && !innerT.Equals(StaticVType.StLReal))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: %s requires REAL/LREAL, got %A in %s")).Invoke(opUpper).Invoke(innerT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return innerT;
                }

                // Any name not listed above, such as a user function name, lands here; the message
                // shows op as written, not the upper-cased form.
                string msg2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("VENDOR_ST_UNSUPPORTED_FUNC: Unsupported function/operator \'%s\' in %s")).Invoke(op).Invoke(ownerName);
                throw new InvalidOperationException(msg2);
            }

            // The left operand is inferred before the right, so when both sides are bad, the left
            // side's error is the one reported.
            if (expr.IsEBinary)
            {
                VStExpr.EBinary eBinary = (VStExpr.EBinary)expr;
                VStExpr rhs = eBinary.Right2;
                string op = eBinary.Op;
                VStExpr lhs = eBinary.Left2;
                StaticVType lhsT = InferExprType(ownerName, enumTypeNames, fbDefs, scopeTypes, instTypes, lhs);
                StaticVType rhsT = InferExprType(ownerName, enumTypeNames, fbDefs, scopeTypes, instTypes, rhs);
                string opUpper = op.Trim().ToUpperInvariant();

                // "&" is an alias for AND; these operators are logical only, so two INT operands
                // raise a mismatch.
                if (string.Equals(opUpper, "AND") || string.Equals(opUpper, "&") || string.Equals(opUpper, "OR") || string.Equals(opUpper, "XOR"))
                {
                    if (!lhsT.Equals(StaticVType.StBool) || !rhsT.Equals(StaticVType.StBool))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, StaticVType, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: Logical \'%s\' requires BOOL operands, got (%A, %A) in %s")).Invoke(opUpper).Invoke(lhsT).Invoke(rhsT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StBool;
                }

                // Equality needs identical operand types but places no limit on which type, so
                // BOOL, STRING and enum values can be compared, while INT = REAL is rejected.
                if (string.Equals(opUpper, "=") || string.Equals(opUpper, "<>") || string.Equals(opUpper, "==") || string.Equals(opUpper, "!=") || string.Equals(opUpper, "EQ") || string.Equals(opUpper, "NE") || string.Equals(opUpper, "EQU") || string.Equals(opUpper, "NEQ"))
                {
                    if (!lhsT.Equals(rhsT))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, StaticVType, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: Comparison \'%s\' type mismatch (%A vs %A) in %s")).Invoke(opUpper).Invoke(lhsT).Invoke(rhsT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StBool;
                }

                // Ordering needs identical types drawn from INT, REAL, LREAL or STRING; BOOL and
                // other types such as enums fail even when both sides match.
                if (string.Equals(opUpper, "<") || string.Equals(opUpper, "<=") || string.Equals(opUpper, ">") || string.Equals(opUpper, ">=") || string.Equals(opUpper, "LT") || string.Equals(opUpper, "LE") || string.Equals(opUpper, "GT") || string.Equals(opUpper, "GE") || string.Equals(opUpper, "LES") || string.Equals(opUpper, "LEQ") || string.Equals(opUpper, "GTR") || string.Equals(opUpper, "GEQ"))
                {
                    if (!lhsT.Equals(rhsT) || (!lhsT.Equals(StaticVType.StInt) && !lhsT.Equals(StaticVType.StReal) && !lhsT.Equals(StaticVType.StLReal) && !lhsT.Equals(StaticVType.StString)))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, StaticVType, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: Ordering \'%s\' invalid operands (%A, %A) in %s")).Invoke(opUpper).Invoke(lhsT).Invoke(rhsT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StBool;
                }

                // MOD and % are checked before the arithmetic group and accept only StInt on both
                // sides, so a REAL MOD REAL is rejected.
                if (string.Equals(opUpper, "MOD") || string.Equals(opUpper, "%"))
                {
                    if (!lhsT.Equals(StaticVType.StInt) || !rhsT.Equals(StaticVType.StInt))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>, Unit, string, string, Tuple<StaticVType, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: MOD requires integer operands, got (%A, %A) in %s")).Invoke(lhsT).Invoke(rhsT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return StaticVType.StInt;
                }

                // There is no implicit promotion: INT + REAL fails. The result is the shared
                // operand type, so "/" on two INT values types as INT and on two REAL values as
                // REAL.
                if (string.Equals(opUpper, "+") || string.Equals(opUpper, "-") || string.Equals(opUpper, "*") || string.Equals(opUpper, "/"))
                {
                    if (!lhsT.Equals(rhsT) || (!lhsT.Equals(StaticVType.StInt) && !lhsT.Equals(StaticVType.StReal) && !lhsT.Equals(StaticVType.StLReal)))
                    {
                        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, StaticVType, StaticVType, string>>("VENDOR_ST_TYPE_MISMATCH: Arithmetic \'%s\' invalid operands (%A, %A) in %s")).Invoke(opUpper).Invoke(lhsT).Invoke(rhsT).Invoke(ownerName);
                        throw new InvalidOperationException(msg);
                    }

                    return lhsT;
                }

                // Any binary operator not listed above, for example SHL or a power operator, ends
                // here; the message carries the raw op text.
                string msg2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("VENDOR_ST_UNSUPPORTED_OP: Unsupported binary operator \'%s\' in %s")).Invoke(op).Invoke(ownerName);
                throw new InvalidOperationException(msg2);
            }

            // Reached only if expr is none of the five node kinds handled above.
            throw new Exception("unreachable");
        }
    }
}
