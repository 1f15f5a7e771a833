/*
 * Holds static lookup data (a name-to-node-id table, default hierarchy names and an all-empty
 * symbol set) plus field-by-field ordering, hashing and equality routines for OpcUaWorkSymbols and
 * OpcUaNodeSetSummary values. Each comparer walks fields in a fixed order and returns at the first
 * nonzero result. Summary ordering is split into a head method and a tail method, and the head
 * passes its last result into the tail. The hash routines fold the fields through one repeated
 * mixing step, starting from the last field. Every routine takes an F# Unit argument it never
 * reads, so callers pass null.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Melronor.Export.HmiScada;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AlarmExport;

internal static class OpcUaWellKnownNodes {
    /// <summary>
    /// Nested Cons calls build the list head-first, so its order matches the literals: "Boolean" is
    /// the head, "BaseDataVariableType" the last of the thirteen pairs. Each pair holds a name and
    /// an "i=" node id string, and the ids ascend from i=1 to i=63.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<Tuple<string, string>> KnownNodeIdPairs = FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Boolean", "i=1"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Int16", "i=4"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Int32", "i=6"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Float", "i=10"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Double", "i=11"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("String", "i=12"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Organizes", "i=35"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("HasTypeDefinition", "i=40"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("HasProperty", "i=46"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("HasComponent", "i=47"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("BaseObjectType", "i=58"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("FolderType", "i=61"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("BaseDataVariableType", "i=63"), FSharpList<Tuple<string, string>>.Empty)))))))))))));

    /// <summary>
    /// All three constructor arguments are the same literal, so every hierarchy name reads
    /// "UNASSIGNED" until a real value replaces this instance.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly OpcUaHierarchyNames DefaultHierarchyNames = new OpcUaHierarchyNames("UNASSIGNED", "UNASSIGNED", "UNASSIGNED");

    /// <summary>
    /// Seven empty string-to-string maps are passed, matching the seven map fields that
    /// HashWorkSymbols reads.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly OpcUaWorkSymbols EmptyWorkSymbols = new OpcUaWorkSymbols(MapModule.Empty<string, string>(), MapModule.Empty<string, string>(), MapModule.Empty<string, string>(), MapModule.Empty<string, string>(), MapModule.Empty<string, string>(), MapModule.Empty<string, string>(), MapModule.Empty<string, string>());

    /// <summary>
    /// Process-wide static counter that starts at zero; no method in this class reads or changes
    /// it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int SymbolCounter;

    /// <summary>
    /// Orders two symbol sets lexicographically over elapsedMsMap, phaseMap, tokenRootMap, faultMap
    /// and jogReqMap, in that order, using F#'s generic structural comparer for the maps. The first
    /// map pair that differs decides the sign, and the last comparison's result is returned as is.
    /// </summary>
    internal static int CompareWorkSymbols(OpcUaWorkSymbols @this, OpcUaWorkSymbols obj, Unit unitVar0) {
        int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, @this.elapsedMsMap, obj.elapsedMsMap);
        // Separate checks for negative and positive both return early; only a zero result falls
        // through to the next map.
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, @this.phaseMap, obj.phaseMap);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, @this.tokenRootMap, obj.tokenRootMap);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, @this.faultMap, obj.faultMap);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, @this.jogReqMap, obj.jogReqMap);
    }

    /// <summary>
    /// Same field order as CompareWorkSymbols, but each map comparison uses the caller's comparer
    /// in place of the global generic comparer.
    /// </summary>
    internal static int CompareWorkSymbolsWithComparer(IComparer comp, OpcUaWorkSymbols @this, OpcUaWorkSymbols objTemp, Unit unitVar0) {
        int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.elapsedMsMap, objTemp.elapsedMsMap);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.phaseMap, objTemp.phaseMap);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.tokenRootMap, objTemp.tokenRootMap);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.faultMap, objTemp.faultMap);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.jogReqMap, objTemp.jogReqMap);
    }

    /// <summary>
    /// Starts at 0 and, for each map, adds that map's hash, the running value shifted left by 6 and
    /// shifted right by 2, then a fixed constant. Arithmetic wraps on overflow, so the result can
    /// be any int. On the first step the shifts of 0 add nothing, so the value is just the constant
    /// plus jogReqMap's hash.
    /// </summary>
    internal static int HashWorkSymbols(IEqualityComparer comp, OpcUaWorkSymbols @this, Unit unitVar0) {
        int num = 0;
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.jogReqMap) + (num << 6) + (num >> 2));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.faultMap) + (num << 6) + (num >> 2));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.tokenRootMap) + (num << 6) + (num >> 2));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.phaseMap) + (num << 6) + (num >> 2));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.elapsedMsMap) + (num << 6) + (num >> 2));
        // finishMap and goingMap are mixed in after the other five maps, so all seven map fields
        // affect the hash.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.finishMap) + (num << 6) + (num >> 2));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, @this.goingMap) + (num << 6) + (num >> 2));
        return num;
    }

    /// <summary>
    /// Finishes a summary comparison that CompareNodeSetSummaries started. The head already returns
    /// for a negative writable-count result, so this method returns a positive n directly and
    /// continues only when n is zero.
    /// </summary>
    internal static int CompareNodeSetSummaryTail(OpcUaNodeSetSummary @this, OpcUaNodeSetSummary obj, int n, Unit unitVar0) {
        if (n > 0) {
            return n;
        }
        int num = @this.kpiVariableCount;
        int num2 = obj.kpiVariableCount;
        // Produces -1, 0 or 1 without subtracting, so extreme counts cannot overflow. For example,
        // 3 against 7 gives 0 - 1 = -1, and 7 against 3 gives 1 - 0 = 1.
        int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
        if (num3 < 0) {
            return num3;
        }
        if (num3 > 0) {
            return num3;
        }
        num2 = @this.mirrorVariableCount;
        int num4 = obj.mirrorVariableCount;
        num = ((num2 > num4) ? 1 : 0) - ((num2 < num4) ? 1 : 0);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        // Ordinal comparison goes by character codes, so "B" sorts before "a". A null string sorts
        // before any non-null string.
        num4 = string.CompareOrdinal(@this.offlineValidation, obj.offlineValidation);
        if (num4 < 0) {
            return num4;
        }
        if (num4 > 0) {
            return num4;
        }
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        FSharpList<string> structuralRules = @this.structuralRules;
        FSharpList<string> obj2 = obj.structuralRules;
        // The F# list compares element by element with the generic comparer. When one list is a
        // prefix of the other, the shorter list sorts first.
        return structuralRules.CompareTo(obj2, genericComparer);
    }

    /// <summary>
    /// Orders summaries by namespaceUri, then objectCount, variableCount and writableVariableCount,
    /// and hands off to the tail for the remaining fields. This field order matches the order
    /// NodeSetSummariesEqual checks, so a result of 0 agrees with equality.
    /// </summary>
    internal static int CompareNodeSetSummaries(OpcUaNodeSetSummary @this, OpcUaNodeSetSummary obj, Unit unitVar0) {
        int num = string.CompareOrdinal(@this.namespaceUri, obj.namespaceUri);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        int num2 = @this.objectCount;
        int num3 = obj.objectCount;
        int num4 = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
        if (num4 < 0) {
            return num4;
        }
        if (num4 > 0) {
            return num4;
        }
        num3 = @this.variableCount;
        int num5 = obj.variableCount;
        num2 = ((num3 > num5) ? 1 : 0) - ((num3 < num5) ? 1 : 0);
        if (num2 < 0) {
            return num2;
        }
        if (num2 > 0) {
            return num2;
        }
        num5 = @this.writableVariableCount;
        int num6 = obj.writableVariableCount;
        num3 = ((num5 > num6) ? 1 : 0) - ((num5 < num6) ? 1 : 0);
        // Only the negative case returns here; a positive or zero writable-count result goes into
        // the tail, which returns a positive value before looking at any more fields.
        if (num3 < 0) {
            return num3;
        }
        return CompareNodeSetSummaryTail(@this, obj, num3, null);
    }

    /// <summary>
    /// Same as CompareNodeSetSummaryTail except that structuralRules is compared with the caller's
    /// comparer. The counts and offlineValidation still use integer and ordinal comparison.
    /// </summary>
    internal static int CompareNodeSetSummariesTailWithComparer(IComparer comp, OpcUaNodeSetSummary @this, OpcUaNodeSetSummary objTemp, int n, Unit unitVar0) {
        if (n > 0) {
            return n;
        }
        int num = @this.kpiVariableCount;
        int num2 = objTemp.kpiVariableCount;
        int num3 = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
        if (num3 < 0) {
            return num3;
        }
        if (num3 > 0) {
            return num3;
        }
        num2 = @this.mirrorVariableCount;
        int num4 = objTemp.mirrorVariableCount;
        num = ((num2 > num4) ? 1 : 0) - ((num2 < num4) ? 1 : 0);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        num4 = string.CompareOrdinal(@this.offlineValidation, objTemp.offlineValidation);
        if (num4 < 0) {
            return num4;
        }
        if (num4 > 0) {
            return num4;
        }
        FSharpList<string> structuralRules = @this.structuralRules;
        FSharpList<string> obj = objTemp.structuralRules;
        return structuralRules.CompareTo(obj, comp);
    }

    /// <summary>
    /// Mirrors CompareNodeSetSummaries step for step; the supplied comparer only reaches the
    /// structuralRules list in the tail.
    /// </summary>
    internal static int CompareNodeSetSummariesWithComparer(IComparer comp, OpcUaNodeSetSummary @this, OpcUaNodeSetSummary objTemp, Unit unitVar0) {
        int num = string.CompareOrdinal(@this.namespaceUri, objTemp.namespaceUri);
        if (num < 0) {
            return num;
        }
        if (num > 0) {
            return num;
        }
        int num2 = @this.objectCount;
        int num3 = objTemp.objectCount;
        int num4 = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
        if (num4 < 0) {
            return num4;
        }
        if (num4 > 0) {
            return num4;
        }
        num3 = @this.variableCount;
        int num5 = objTemp.variableCount;
        num2 = ((num3 > num5) ? 1 : 0) - ((num3 < num5) ? 1 : 0);
        if (num2 < 0) {
            return num2;
        }
        if (num2 > 0) {
            return num2;
        }
        num5 = @this.writableVariableCount;
        int num6 = objTemp.writableVariableCount;
        num3 = ((num5 > num6) ? 1 : 0) - ((num5 < num6) ? 1 : 0);
        if (num3 < 0) {
            return num3;
        }
        return CompareNodeSetSummariesTailWithComparer(comp, @this, objTemp, num3, null);
    }

    /// <summary>
    /// Folds fields from structuralRules back to namespaceUri with the same mixing step as
    /// HashWorkSymbols. Integer counts enter the fold as their own values, and a null string
    /// contributes 0.
    /// </summary>
    internal static int HashNodeSetSummary(IEqualityComparer comp, OpcUaNodeSetSummary @this, Unit unitVar0) {
        int num = 0;
        // Only the list hash goes through the supplied comparer; both strings use their own
        // GetHashCode.
        num = -1640531527 + (@this.structuralRules.GetHashCode(comp) + (num << 6) + (num >> 2));
        int num2 = -1640531527;
        string offlineValidation = @this.offlineValidation;
        int num3 = ((offlineValidation != null) ? offlineValidation.GetHashCode() : 0);
        num = num2 + (num3 + (num << 6) + (num >> 2));
        num = -1640531527 + (@this.mirrorVariableCount + (num << 6) + (num >> 2));
        num = -1640531527 + (@this.kpiVariableCount + (num << 6) + (num >> 2));
        num = -1640531527 + (@this.writableVariableCount + (num << 6) + (num >> 2));
        num = -1640531527 + (@this.variableCount + (num << 6) + (num >> 2));
        num = -1640531527 + (@this.objectCount + (num << 6) + (num >> 2));
        int num4 = -1640531527;
        string namespaceUri = @this.namespaceUri;
        int num5 = ((namespaceUri != null) ? namespaceUri.GetHashCode() : 0);
        num = num4 + (num5 + (num << 6) + (num >> 2));
        return num;
    }

    /// <summary>
    /// Returns false for a null obj and otherwise checks the fields in comparison order, stopping
    /// at the first mismatch. The static string.Equals is ordinal and treats two null strings as
    /// equal.
    /// </summary>
    internal static bool NodeSetSummariesEqual(OpcUaNodeSetSummary @this, OpcUaNodeSetSummary obj, IEqualityComparer comp, Unit unitVar0) {
        if (obj != null && string.Equals(@this.namespaceUri, obj.namespaceUri)) {
            int objectCount = @this.objectCount;
            if (objectCount == obj.objectCount) {
                int variableCount = @this.variableCount;
                if (variableCount == obj.variableCount) {
                    int writableVariableCount = @this.writableVariableCount;
                    if (writableVariableCount == obj.writableVariableCount) {
                        int kpiVariableCount = @this.kpiVariableCount;
                        if (kpiVariableCount == obj.kpiVariableCount) {
                            int mirrorVariableCount = @this.mirrorVariableCount;
                            if (mirrorVariableCount == obj.mirrorVariableCount && string.Equals(@this.offlineValidation, obj.offlineValidation)) {
                                FSharpList<string> structuralRules = @this.structuralRules;
                                FSharpList<string> obj2 = obj.structuralRules;
                                // The supplied comparer is used only here, to compare the rule
                                // lists element by element.
                                return structuralRules.Equals(obj2, comp);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }
}
