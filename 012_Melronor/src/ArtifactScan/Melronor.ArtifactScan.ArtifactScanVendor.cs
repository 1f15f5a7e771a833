/*
 * Checks a list of Structured Text statements against declared symbols and types, throwing
 * InvalidOperationException tagged with a VENDOR_ST_ code at the first violation. IF statements
 * are checked by recursing into each branch body and the else body with the same maps, so nested
 * blocks share one scope. An FB call is resolved from instance name to FB type through instTypes,
 * then to its definition through fbDefs. Input arguments are typed with InferExprType, and output
 * targets are looked up in scopeTypes. Declared pin type strings become StaticVType values through
 * toStaticVType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Rt;
using Melronor.ArtifactScan;

namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanVendor
    {
        // ── ST symbol scope and type-checking helpers
        internal static void CheckStatements(string ownerName, HashSet<string> enumTypeNames, FSharpMap<string, VUserFbDef> fbDefs, FSharpMap<string, StaticVType> scopeTypes, FSharpSet<string> readOnlySyms, FSharpMap<string, string> instTypes, FSharpList<StructuredTextStatement> ss)
        {
            // Statements are checked in list order and checking stops at the first throw, so only
            // the earliest error in a block is reported.
            foreach (StructuredTextStatement stmt in ss)
            {
                if (stmt is StructuredTextStatement.IfStatement ifStmt)
                {
                    foreach (Tuple<VStExpr, FSharpList<StructuredTextStatement>> branch in ifStmt._branches)
                    {
                        StaticVType condType = InferExprType(ownerName, enumTypeNames, fbDefs, scopeTypes, instTypes, branch.Item1);
                        // Equality is structural and exact, so the condition must infer to exactly
                        // StBool with no conversion.
                        if (!condType.Equals(StaticVType.StBool, LanguagePrimitives.GenericEqualityComparer))
                            throw new InvalidOperationException($"VENDOR_ST_TYPE_MISMATCH: IF condition must be BOOL, got {condType} in {ownerName}");
                        // Each branch body is checked right after its own condition, so a bad
                        // condition in the first branch is reported before errors inside later
                        // branches.
                        CheckStatements(ownerName, enumTypeNames, fbDefs, scopeTypes, readOnlySyms, instTypes, branch.Item2);
                    }
                    // The else body is checked even when it is empty, which is a no-op.
                    CheckStatements(ownerName, enumTypeNames, fbDefs, scopeTypes, readOnlySyms, instTypes, ifStmt._elseBody);
                }
                else if (stmt is StructuredTextStatement.SFbCall call)
                {
                    string instName = call._instName;

                    // TryFind returns null for None, so the null test means the instance name was
                    // never declared.
                    FSharpOption<string> fbTypeOpt = MapModule.TryFind(instName, instTypes);
                    if (fbTypeOpt == null)
                        throw new InvalidOperationException($"VENDOR_ST_UNDECLARED_SYMBOL: Undeclared FB instance '{instName}' in {ownerName}");
                    string fbTypeName = fbTypeOpt.Value;

                    FSharpOption<VUserFbDef> fbDefOpt = MapModule.TryFind(fbTypeName, fbDefs);
                    if (fbDefOpt == null)
                        throw new InvalidOperationException($"VENDOR_ST_UNDECLARED_SYMBOL: Unknown FB definition '{fbTypeName}' for '{instName}' in {ownerName}");
                    VUserFbDef fbDef = fbDefOpt.Value;

                    // Only the inputs passed in the call are checked; pins the call omits are not
                    // required here.
                    foreach (Tuple<string, VStExpr> inArg in call._inArgs)
                    {
                        string pinName = inArg.Item1;
                        // Pins match by exact, case-sensitive name, and the first match wins if
                        // names repeat.
                        Tuple<string, string, ScalarValue> pin = fbDef.inputs.FirstOrDefault(p => p.Item1 == pinName);
                        if (pin == null)
                            throw new InvalidOperationException($"VENDOR_ST_UNDECLARED_SYMBOL: Undeclared input pin '{pinName}' on FB '{fbTypeName}' ({instName})");

                        StaticVType pinType = toStaticVType(enumTypeNames, pin.Item2);
                        StaticVType argType = InferExprType(ownerName, enumTypeNames, fbDefs, scopeTypes, instTypes, inArg.Item2);
                        // The argument must have exactly the pin's declared type; a differing type
                        // throws even if a conversion might exist.
                        if (!pinType.Equals(argType, LanguagePrimitives.GenericEqualityComparer))
                            throw new InvalidOperationException($"VENDOR_ST_TYPE_MISMATCH: FB '{instName}.{pinName}' expects {pinType}, got {argType} in {ownerName}");
                    }

                    // Each output binding copies a pin into a named variable, so the target must
                    // be declared, writable and of the same type.
                    foreach (Tuple<string, string> outArg in call._outArgs)
                    {
                        string pinName = outArg.Item1;
                        string targetName = outArg.Item2;
                        Tuple<string, string, ScalarValue> pin = fbDef.outputs.FirstOrDefault(p => p.Item1 == pinName);
                        if (pin == null)
                            throw new InvalidOperationException($"VENDOR_ST_UNDECLARED_SYMBOL: Undeclared output pin '{pinName}' on FB '{fbTypeName}' ({instName})");

                        FSharpOption<StaticVType> targetTypeOpt = MapModule.TryFind(targetName, scopeTypes);
                        if (targetTypeOpt == null)
                            throw new InvalidOperationException($"VENDOR_ST_UNDECLARED_SYMBOL: Undeclared output target '{targetName}' in {ownerName}");
                        StaticVType targetType = targetTypeOpt.Value;

                        // This read-only test runs after the declaration lookup, so an undeclared
                        // name reports UNDECLARED_SYMBOL rather than WRITE_TO_INPUT.
                        if (SetModule.Contains(targetName, readOnlySyms))
                            throw new InvalidOperationException($"VENDOR_ST_WRITE_TO_INPUT: Cannot bind FB output '{instName}.{pinName}' to VAR_INPUT '{targetName}' in {ownerName}");

                        StaticVType pinType = toStaticVType(enumTypeNames, pin.Item2);
                        if (!targetType.Equals(pinType, LanguagePrimitives.GenericEqualityComparer))
                            throw new InvalidOperationException($"VENDOR_ST_TYPE_MISMATCH: FB output '{instName}.{pinName}' ({pinType}) incompatible with '{targetName}' ({targetType}) in {ownerName}");
                    }
                }
                else
                {
                    // Any statement that is neither an IF nor an FB call is treated as an
                    // assignment, and this direct cast throws InvalidCastException for any other
                    // statement kind.
                    StructuredTextStatement.SAssign assign = (StructuredTextStatement.SAssign)stmt;
                    string target = assign._target;

                    FSharpOption<StaticVType> targetTypeOpt = MapModule.TryFind(target, scopeTypes);
                    if (targetTypeOpt == null)
                        throw new InvalidOperationException($"VENDOR_ST_UNDECLARED_SYMBOL: Undeclared assignment target '{target}' in {ownerName}");
                    StaticVType targetType = targetTypeOpt.Value;

                    // Names in readOnlySyms, reported as VAR_INPUT, may be read in expressions but
                    // never assigned.
                    if (SetModule.Contains(target, readOnlySyms))
                        throw new InvalidOperationException($"VENDOR_ST_WRITE_TO_INPUT: Cannot assign to VAR_INPUT '{target}' in {ownerName}");

                    // The right-hand side is typed only after the target passes both checks, so
                    // target errors take precedence over errors inside the expression.
                    StaticVType exprType = InferExprType(ownerName, enumTypeNames, fbDefs, scopeTypes, instTypes, assign._expr);
                    if (!targetType.Equals(exprType, LanguagePrimitives.GenericEqualityComparer))
                        throw new InvalidOperationException($"VENDOR_ST_TYPE_MISMATCH: Cannot assign {exprType} to '{target}' ({targetType}) in {ownerName}");
                }
            }
        }
    }
}
