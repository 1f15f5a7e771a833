/*
 * Defines structural ordering, hashing and equality for the PlcVarSpec, PlcRungSpec and
 * LoweredPlcBundle records, and computes graph-based work sets over a ControlProjectIr. The record
 * helpers work in pairs: a head comparer checks the leading fields and hands off to a tail
 * comparer. The hash and equality helpers for each record cover the same fields. Among the graph
 * helpers, computeAutoEntrySet reduces the project's entry ids for "ds2/v2" projects. The mutex
 * helpers list and narrow peer work ids. MarkReachableTargets advances a caller-owned queue by one
 * step, and computeOriginReachableWorkIds grows a set from origin works until a full pass adds
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class TypedPlcIr {
    /// <summary>
    /// Second half of the PlcVarSpec ordering: sourceName, displayLabel, role2, addressOpt, then
    /// ownerWorkId. The first nonzero result is returned, so a later field only decides when every
    /// earlier one ties.
    /// </summary>
    internal static int CompareVarSpecTail(TypedPlcIr.PlcVarSpec @this, TypedPlcIr.PlcVarSpec obj, Unit unitVar)
    {
        int num;
        // CompareOrdinal compares UTF-16 code units, so "Z" sorts before "a" and culture plays no
        // part; a null string sorts before any non-null string.
        num = string.CompareOrdinal(@this.sourceName, obj.sourceName);
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        int num2 = string.CompareOrdinal(@this.displayLabel, obj.displayLabel);
        if (num2 < 0)
        {
            return num2;
        }
        if (num2 > 0)
        {
            return num2;
        }
        int num3 = string.CompareOrdinal(@this.role2, obj.role2);
        if (num3 < 0)
        {
            return num3;
        }
        if (num3 > 0)
        {
            return num3;
        }
        // F# option ordering puts None before Some, and two Some values are ordered by their
        // strings.
        int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.addressOpt, obj.addressOpt);
        if (num4 < 0)
        {
            return num4;
        }
        if (num4 > 0)
        {
            return num4;
        }
        return string.CompareOrdinal(@this.ownerWorkId, obj.ownerWorkId);
    }

    /// <summary>
    /// Default ordering for PlcVarSpec: name, dataType, initial and direction first, then the tail
    /// fields. A null other spec returns 1, so null sorts before every spec. Example: names "A" and
    /// "B" return a negative value at the first step, and no further field is read.
    /// </summary>
    internal static int CompareVarSpecs(TypedPlcIr.PlcVarSpec @this, TypedPlcIr.PlcVarSpec obj, Unit unitVar)
    {
        if (obj != null)
        {
            int num;
            num = string.CompareOrdinal(@this.name, obj.name);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.dataType, obj.dataType);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.initial, obj.initial);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.direction, obj.direction);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            // All four head fields tie, so the tail decides; Unit arguments are passed as null
            // throughout this class.
            return CompareVarSpecTail(@this, obj, null);
        }
        return 1;
    }

    /// <summary>
    /// The same tail as CompareVarSpecTail, except that addressOpt goes through the caller's
    /// comparer instead of the default generic comparer, so a custom comparer passed from outside
    /// reaches the nested option.
    /// </summary>
    internal static int CompareVarSpecsWithComparer(IComparer comp, TypedPlcIr.PlcVarSpec @this, TypedPlcIr.PlcVarSpec objTemp, Unit unitVar)
    {
        int num = string.CompareOrdinal(@this.sourceName, objTemp.sourceName);
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        int num2 = string.CompareOrdinal(@this.displayLabel, objTemp.displayLabel);
        if (num2 < 0)
        {
            return num2;
        }
        if (num2 > 0)
        {
            return num2;
        }
        int num3 = string.CompareOrdinal(@this.role2, objTemp.role2);
        if (num3 < 0)
        {
            return num3;
        }
        if (num3 > 0)
        {
            return num3;
        }
        int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.addressOpt, objTemp.addressOpt);
        if (num4 < 0)
        {
            return num4;
        }
        if (num4 > 0)
        {
            return num4;
        }
        return string.CompareOrdinal(@this.ownerWorkId, objTemp.ownerWorkId);
    }

    /// <summary>
    /// Boxed comparison entry: obj is cast only to test for null, while the fields are read from
    /// objTemp, which the caller must supply as the same object already typed. The cast throws
    /// InvalidCastException when obj is not a PlcVarSpec. A null obj returns 1.
    /// </summary>
    internal static int CompareVarSpecBoxed(IComparer comp, TypedPlcIr.PlcVarSpec @this, object obj, TypedPlcIr.PlcVarSpec objTemp, Unit unitVar)
    {
        if ((TypedPlcIr.PlcVarSpec) obj != null)
        {
            int num = string.CompareOrdinal(@this.name, objTemp.name);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(@this.dataType, objTemp.dataType);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.initial, objTemp.initial);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.direction, objTemp.direction);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            // The comparer-aware tail is used here so that comp, not the default comparer, orders
            // addressOpt.
            return CompareVarSpecsWithComparer(comp, @this, objTemp, null);
        }
        return 1;
    }

    /// <summary>
    /// Hashes all nine PlcVarSpec fields, in the reverse of the comparison order: ownerWorkId
    /// first, name last. Each step computes num = -1640531527 + (h + (num &lt;&lt; 6) + (num
    /// &gt;&gt; 2)), so every field's hash is mixed with all earlier ones. Example: starting from 0
    /// with a null ownerWorkId, the first step gives -1640531527 + (0 + 0 + 0) = -1640531527.
    /// </summary>
    internal static int GetVarSpecHashCode(IEqualityComparer comp, TypedPlcIr.PlcVarSpec @this, Unit unitVar)
    {
        int num = 0;
        int num2 = -1640531527;
        object elem = @this.ownerWorkId;
        int num3;
        if (elem == null)
        {
            num3 = 0;
        }
        else
        {
            // String fields use their own GetHashCode, not comp; only addressOpt is hashed through
            // comp. A null string contributes 0.
            num3 = elem.GetHashCode();
        }
        // num >> 2 is an arithmetic shift, so a negative running hash keeps its sign bit.
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        // addressOpt is hashed through comp, matching the comp-based equality check on the same
        // field.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.addressOpt) + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        elem = @this.role2;
        int num5;
        if (elem == null)
        {
            num5 = 0;
        }
        else
        {
            num5 = elem.GetHashCode();
        }
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        elem = @this.displayLabel;
        int num7;
        if (elem == null)
        {
            num7 = 0;
        }
        else
        {
            num7 = elem.GetHashCode();
        }
        num = num6 + (num7 + ((num << 6) + (num >> 2)));
        int num8 = -1640531527;
        elem = @this.sourceName;
        int num9;
        if (elem == null)
        {
            num9 = 0;
        }
        else
        {
            num9 = elem.GetHashCode();
        }
        num = num8 + (num9 + ((num << 6) + (num >> 2)));
        int num10 = -1640531527;
        elem = @this.direction;
        int num11;
        if (elem == null)
        {
            num11 = 0;
        }
        else
        {
            num11 = elem.GetHashCode();
        }
        num = num10 + (num11 + ((num << 6) + (num >> 2)));
        int num12 = -1640531527;
        elem = @this.initial;
        int num13;
        if (elem == null)
        {
            num13 = 0;
        }
        else
        {
            num13 = elem.GetHashCode();
        }
        num = num12 + (num13 + ((num << 6) + (num >> 2)));
        int num14 = -1640531527;
        elem = @this.dataType;
        int num15;
        if (elem == null)
        {
            num15 = 0;
        }
        else
        {
            num15 = elem.GetHashCode();
        }
        num = num14 + (num15 + ((num << 6) + (num >> 2)));
        int num16 = -1640531527;
        elem = @this.name;
        int num17;
        if (elem == null)
        {
            num17 = 0;
        }
        else
        {
            num17 = elem.GetHashCode();
        }
        // name is mixed last, so it sits in the low positions most directly affected by the final
        // additions.
        num = num16 + (num17 + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Field-by-field equality over the same nine fields the hash uses, stopping at the first
    /// mismatch. obj must be non-null, since obj.name is read without a check. String == is ordinal
    /// value equality, and two null strings count as equal.
    /// </summary>
    internal static bool VarSpecEquals(TypedPlcIr.PlcVarSpec @this, TypedPlcIr.PlcVarSpec obj, IEqualityComparer comp, Unit unitVar)
    {
        if (@this.name == obj.name)
        {
            if (@this.dataType == obj.dataType)
            {
                if (@this.initial == obj.initial)
                {
                    if (@this.direction == obj.direction)
                    {
                        if (@this.sourceName == obj.sourceName)
                        {
                            if (@this.displayLabel == obj.displayLabel)
                            {
                                if (@this.role2 == obj.role2)
                                {
                                    // Options are compared through comp: None equals None, and
                                    // Some values are compared by their strings.
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.addressOpt, obj.addressOpt))
                                    {
                                        return @this.ownerWorkId == obj.ownerWorkId;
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
            return false;
        }
        return false;
    }

    /// <summary>
    /// Default equality: a null obj returns false. For a string option, the ER equality on
    /// addressOpt behaves like ordinary equality.
    /// </summary>
    internal static bool VarSpecEqualsDefault(TypedPlcIr.PlcVarSpec @this, TypedPlcIr.PlcVarSpec obj, Unit unitVar)
    {
        if (obj != null)
        {
            if (@this.name == obj.name)
            {
                if (@this.dataType == obj.dataType)
                {
                    if (@this.initial == obj.initial)
                    {
                        if (@this.direction == obj.direction)
                        {
                            if (@this.sourceName == obj.sourceName)
                            {
                                if (@this.displayLabel == obj.displayLabel)
                                {
                                    if (@this.role2 == obj.role2)
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.addressOpt, obj.addressOpt))
                                        {
                                            return @this.ownerWorkId == obj.ownerWorkId;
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
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Default ordering for PlcRungSpec: expression, guard, kind, ownerWorkOpt, then titleKo,
    /// returning the first nonzero result.
    /// </summary>
    internal static int ComparePlcRungSpecs(TypedPlcIr.PlcRungSpec @this, TypedPlcIr.PlcRungSpec obj, Unit unitVar)
    {
        int num;
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        ScalarExpression thisExpression = @this.expression;
        ScalarExpression otherExpression = obj.expression;
        // expression is ordered by ScalarExpression's own structural CompareTo, given F#'s generic
        // comparer so that nested values are compared structurally.
        num = thisExpression.CompareTo(otherExpression, genericComparer);
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        // A missing guard (None) sorts before any present guard.
        int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarExpression>>(LanguagePrimitives.GenericComparer, @this.guard, obj.guard);
        if (num2 < 0)
        {
            return num2;
        }
        if (num2 > 0)
        {
            return num2;
        }
        int num3 = string.CompareOrdinal(@this.kind, obj.kind);
        if (num3 < 0)
        {
            return num3;
        }
        if (num3 > 0)
        {
            return num3;
        }
        int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<IrWork>>(LanguagePrimitives.GenericComparer, @this.ownerWorkOpt, obj.ownerWorkOpt);
        if (num4 < 0)
        {
            return num4;
        }
        if (num4 > 0)
        {
            return num4;
        }
        return string.CompareOrdinal(@this.titleKo, obj.titleKo);
    }

    /// <summary>
    /// Same field order as ComparePlcRungSpecs, but comp is threaded into expression, guard and
    /// ownerWorkOpt so that a caller-supplied comparer governs the nested comparisons.
    /// </summary>
    internal static int ComparePlcRungSpecsWithComparer(IComparer comp, TypedPlcIr.PlcRungSpec @this, TypedPlcIr.PlcRungSpec objTemp, Unit unitVar)
    {
        int num;
        ScalarExpression thisExpression = @this.expression;
        ScalarExpression otherExpression = objTemp.expression;
        num = thisExpression.CompareTo(otherExpression, comp);
        if (num < 0)
        {
            return num;
        }
        if (num > 0)
        {
            return num;
        }
        int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, @this.guard, objTemp.guard);
        if (num2 < 0)
        {
            return num2;
        }
        if (num2 > 0)
        {
            return num2;
        }
        int num3 = string.CompareOrdinal(@this.kind, objTemp.kind);
        if (num3 < 0)
        {
            return num3;
        }
        if (num3 > 0)
        {
            return num3;
        }
        int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<IrWork>>(comp, @this.ownerWorkOpt, objTemp.ownerWorkOpt);
        if (num4 < 0)
        {
            return num4;
        }
        if (num4 > 0)
        {
            return num4;
        }
        return string.CompareOrdinal(@this.titleKo, objTemp.titleKo);
    }

    /// <summary>
    /// Hashes PlcRungSpec by mixing titleKo first and index last, using the same step as the
    /// var-spec hash. String-typed fields use their own GetHashCode and contribute 0 when null,
    /// while the option fields and expression go through comp.
    /// </summary>
    internal static int GetRungSpecHashCode(IEqualityComparer comp, TypedPlcIr.PlcRungSpec @this, Unit unitVar)
    {
        int num = 0;
        int num2 = -1640531527;
        object elem = @this.titleKo;
        int num3;
        if (elem == null)
        {
            num3 = 0;
        }
        else
        {
            num3 = elem.GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<IrWork>>(comp, @this.ownerWorkOpt) + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        elem = @this.kind;
        int num5;
        if (elem == null)
        {
            num5 = 0;
        }
        else
        {
            num5 = elem.GetHashCode();
        }
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, @this.guard) + ((num << 6) + (num >> 2)));
        // expression supplies its own comparer-aware hash, so two structurally equal expressions
        // contribute the same value.
        num = -1640531527 + (@this.expression.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        elem = @this.target3;
        int num7;
        if (elem == null)
        {
            num7 = 0;
        }
        else
        {
            num7 = elem.GetHashCode();
        }
        num = num6 + (num7 + ((num << 6) + (num >> 2)));
        int num8 = -1640531527;
        elem = @this.stage2;
        int num9;
        if (elem == null)
        {
            num9 = 0;
        }
        else
        {
            num9 = elem.GetHashCode();
        }
        num = num8 + (num9 + ((num << 6) + (num >> 2)));
        // index is added as its raw int value in the final step, so two rungs with otherwise equal
        // fields and adjacent indexes get hashes that differ by 1.
        num = -1640531527 + (@this.index + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Equality over the same eight fields the hash uses. The int index is checked first, then
    /// stage2 and target3, expression, guard, kind, ownerWorkOpt and titleKo. obj must be non-null.
    /// </summary>
    internal static bool RungSpecEquals(TypedPlcIr.PlcRungSpec @this, TypedPlcIr.PlcRungSpec obj, IEqualityComparer comp, Unit unitVar)
    {
        if (@this.index == obj.index)
        {
            if (@this.stage2 == obj.stage2)
            {
                if (@this.target3 == obj.target3)
                {
                    ScalarExpression thisExpression = @this.expression;
                    ScalarExpression otherExpression = obj.expression;
                    // Structural equality on the expression tree, driven by comp.
                    if (thisExpression.Equals(otherExpression, comp))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, @this.guard, obj.guard))
                        {
                            if (@this.kind == obj.kind)
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<IrWork>>(comp, @this.ownerWorkOpt, obj.ownerWorkOpt))
                                {
                                    return @this.titleKo == obj.titleKo;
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
        return false;
    }

    /// <summary>
    /// Default ordering for LoweredPlcBundle: BundleName, then IoPlan2, then the VarSpecs list,
    /// then the RungSpecs list. A null obj returns 1.
    /// </summary>
    internal static int CompareLoweredBundles(TypedPlcIr.LoweredPlcBundle @this, TypedPlcIr.LoweredPlcBundle obj, Unit unitVar)
    {
        if (obj != null)
        {
            int num;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            num = string.CompareOrdinal(@this.BundleName, obj.BundleName);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            IoBindingPlanV2 thisPlan = @this.IoPlan2;
            IoBindingPlanV2 otherPlan = obj.IoPlan2;
            // IoBindingPlanV2 supplies its own structural CompareTo, given the default generic
            // comparer.
            num2 = thisPlan.CompareTo(otherPlan, genericComparer);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3;
            FSharpList<TypedPlcIr.PlcVarSpec> thisVarSpecs = @this.VarSpecs;
            FSharpList<TypedPlcIr.PlcVarSpec> otherVarSpecs = obj.VarSpecs;
            // F# lists compare element by element through the generic comparer, which reaches the
            // PlcVarSpec ordering above; a list that is a prefix of another sorts first, so [a] <
            // [a; b].
            num3 = thisVarSpecs.CompareTo(otherVarSpecs, genericComparer);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            FSharpList<TypedPlcIr.PlcRungSpec> thisRungSpecs = @this.RungSpecs;
            FSharpList<TypedPlcIr.PlcRungSpec> otherRungSpecs = obj.RungSpecs;
            // The rung lists decide last, using the PlcRungSpec ordering for each element.
            return thisRungSpecs.CompareTo(otherRungSpecs, genericComparer);
        }
        return 1;
    }

    /// <summary>
    /// Returns the entry work ids that remain after removing called names and automatically
    /// detected entries. Only "ds2/v2" projects are reduced; any other project gets entrySet back
    /// unchanged.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static FSharpSet<string> computeAutoEntrySet(ControlProjectIr ir, FSharpSet<string> entrySet, FSharpSet<string> calledTargets)
    {
        // An exact ordinal match is required, so any other spelling or casing takes the early
        // return.
        if (!string.Equals(ir.LanguageVersion, "ds2/v2"))
        {
            return entrySet;
        }
        FSharpSet<string> fSharpSet;
        // Every work's names from CallBindingNameMapper are flattened and joined with
        // calledTargets to form the first set of ids to exclude.
        FSharpList<string> source = ListModule.Collect<IrWork, string>(CodegenEngine.CallBindingNameMapper.Instance, ir.Works);
        FSharpSet<string> fSharpSet2 = new FSharpSet<string>(source);
        fSharpSet = calledTargets + fSharpSet2;
        // fSharpSet2 holds the endpoint refs of the edge groups kept by EdgeGroupFilter. Both the
        // matcher and the predicate below use this set.
        source = ListModule.Collect<IrEdgeGroup, string>(TypedPlcIr.EdgeGroupEndpointRefsSelector.Shared, ListModule.Filter<IrEdgeGroup>(TypedPlcIr.EdgeGroupFilter.Shared, ir.Edges));
        fSharpSet2 = new FSharpSet<string>(source);
        // hasInbound is computed once over all works and passed into ActiveWorkFlowPredicate, so
        // every work is judged against the same project-wide flag.
        bool hasInbound = ListModule.Exists<IrWork>(new TypedPlcIr.ActiveSystemEntryMatcher(fSharpSet2), ir.Works);
        // autoEntries holds the ids of works accepted by ActiveWorkFlowPredicate; these are
        // excluded from the result as well.
        source = ListModule.Map<IrWork, string>(TypedPlcIr.WorkIdOf.Instance, ListModule.Filter<IrWork>(new TypedPlcIr.ActiveWorkFlowPredicate(fSharpSet2, hasInbound), ir.Works));
        FSharpSet<string> autoEntries = new FSharpSet<string>(source);
        // In this branch the result starts from ir.EntryWorkIds, not from entrySet; building a set
        // collapses duplicate ids.
        source = ir.EntryWorkIds;
        FSharpSet<string> set2 = new FSharpSet<string>(source);
        FSharpSet<string> a = fSharpSet + autoEntries;
        // Example: EntryWorkIds {W1, W2, W3}, called names {W2} and autoEntries {W3} give {W1}.
        return set2 - a;
    }

    /// <summary>
    /// A work counts as latched if its own ActionPolicy is ActionLatch, which short-circuits before
    /// any scan. Otherwise, any call tuple accepted by ActionLatchCallFilter(w) counts. With an
    /// empty allCalls and a non-latch policy, the result is false.
    /// </summary>
    internal static bool HasLatchedWork(FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> allCalls, IrWork w)
    {
        if (w.ActionPolicy is Melronor.Core.ActionPolicy.ActionLatch)
        {
            return true;
        }
        return ListModule.Exists<Tuple<IrWork, IrCallSpec, IrWork, IrWork>>(new TypedPlcIr.ActionLatchCallFilter(w), allCalls);
    }

    /// <summary>
    /// Collects ids from every mutex through MutexMembersSelector(wid), removes duplicates while
    /// keeping first-occurrence order, and then keeps only the ids accepted by
    /// OtherWorkIdFilter(wid). A project with no mutexes yields an empty list.
    /// </summary>
    internal static FSharpList<string> GetMutexPeerWorkIds(ControlProjectIr ir, string wid)
    {
        return ListModule.Filter<string>(new TypedPlcIr.OtherWorkIdFilter(wid), ListModule.Distinct<string>(ListModule.Collect<IrMutex, string>(new TypedPlcIr.MutexMembersSelector(wid), ir.Mutexes)));
    }

    /// <summary>
    /// Starts from the mutex peers of wid and keeps only those accepted by CallerIdFilter, which is
    /// built from workById and allCalls.
    /// </summary>
    internal static FSharpList<string> GetReachablePeerWorkIds(ControlProjectIr ir, FSharpMap<string, IrWork> workById, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork>> allCalls, string wid)
    {
        return ListModule.Filter<string>(new TypedPlcIr.CallerIdFilter(workById, allCalls), GetMutexPeerWorkIds(ir, wid));
    }

    /// <summary>
    /// Performs one breadth-first expansion from srcId. In every non-reset edge group with a source
    /// matching srcId, each target whose Ref is in originWorkIds and not yet in visited is added
    /// and enqueued. Draining q and calling this again for each dequeued id walks the whole
    /// reachable part of originWorkIds.
    /// </summary>
    internal static void MarkReachableTargets(ControlProjectIr ir, FSharpSet<string> originWorkIds, HashSet<string> visited, System.Collections.Generic.Queue<string> q, string srcId)
    {
        FSharpList<IrEdgeGroup> edges = ir.Edges;
        // F# list traversal: the empty list at the end has a null TailOrNull, so the loop visits
        // every real element and stops there. An empty ir.Edges does nothing.
        FSharpList<IrEdgeGroup> tail = edges.TailOrNull;
        while (tail != null)
        {
            IrEdgeGroup eg = edges.HeadOrDefault;
            // Explicit reset groups never carry reachability.
            if (!eg.IsExplicitReset && ListModule.Exists<EndpointItem>(new TypedPlcIr.EndpointRefMatcher(srcId), eg.Sources))
            {
                FSharpList<EndpointItem> targets = eg.Targets;
                FSharpList<EndpointItem> tail2 = targets.TailOrNull;
                while (tail2 != null)
                {
                    EndpointItem t = targets.HeadOrDefault;
                    // The originWorkIds test runs before Add, so out-of-set targets never enter
                    // visited. Add returns false for known ids, so each id is enqueued at most
                    // once across calls that share visited and q.
                    if (SetModule.Contains<string>(t.Ref, originWorkIds) && visited.Add(t.Ref))
                    {
                        q.Enqueue(t.Ref);
                    }
                    targets = tail2;
                    tail2 = targets.TailOrNull;
                }
            }
            edges = tail;
            tail = edges.TailOrNull;
        }
    }

    /// <summary>
    /// Linear scan that returns true at the first element equal to srcIdx; an empty list gives
    /// false.
    /// </summary>
    internal static bool ContainsIndex<T>(int srcIdx, T e, FSharpList<int> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            FSharpList<int> t = xs1.TailOrNull;
            int v = xs1.HeadOrDefault;
            if (srcIdx == v)
            {
                return true;
            }
            xs1 = t;
        }
        return false;
    }

    /// <summary>
    /// Computes the transitive closure from origin works over call bindings and non-reset edges,
    /// using an ordinal HashSet that only grows.
    /// </summary>
    internal static FSharpSet<string> ComputeOriginReachableSet(ControlProjectIr ir, Unit unitVar)
    {
        HashSet<string> visited = new HashSet<string>(StringComparer.Ordinal);
        bool flag = true;
        FSharpList<IrWork> works = ir.Works;
        FSharpList<IrWork> li = works.TailOrNull;
        while (li != null)
        {
            IrWork w = works.HeadOrDefault;
            // Seeds the closure with every work flagged IsOriginWork.
            if (w.IsOriginWork)
            {
                visited.Add(w.Id);
            }
            works = li;
            li = works.TailOrNull;
        }
        // Explicit origin entry ids join the seed; ids already present are absorbed by the set.
        visited.UnionWith(ir.OriginEntryWorkIds);
        // The loop repeats until a full pass adds nothing. Every repeating pass adds at least one
        // id drawn from the finite IR, so the loop ends.
        while (flag)
        {
            flag = false;
            works = ir.Works;
            li = works.TailOrNull;
            while (li != null)
            {
                IrWork w = works.HeadOrDefault;
                // Only works already reached contribute their call targets and observed works.
                if (visited.Contains(w.Id))
                {
                    FSharpList<IrCallSpec> callBindings = w.CallBindings;
                    FSharpList<IrCallSpec> tail = callBindings.TailOrNull;
                    while (tail != null)
                    {
                        IrCallSpec call = callBindings.HeadOrDefault;
                        // Null or empty target ids are skipped; Add returning true marks real
                        // growth and forces another pass.
                        if (!string.IsNullOrEmpty(call.TargetWorkId) && visited.Add(call.TargetWorkId))
                        {
                            flag = true;
                        }
                        FSharpOption<string> observeWorkIdOpt = call.ObserveWorkIdOpt;
                        // An observed work is reached in the same way as a call target, provided
                        // the option is present and non-empty.
                        if (observeWorkIdOpt != null && !string.IsNullOrEmpty(observeWorkIdOpt.Value) && visited.Add(observeWorkIdOpt.Value))
                        {
                            flag = true;
                        }
                        callBindings = tail;
                        tail = callBindings.TailOrNull;
                    }
                }
                works = li;
                li = works.TailOrNull;
            }
            // The edge pass sees ids added earlier in this same pass, so one pass can advance
            // several hops. Example: origin A calls B, and a group with source B targets C; pass 1
            // adds B and then C, and pass 2 adds nothing, ending with {A, B, C}.
            FSharpList<IrEdgeGroup> edges = ir.Edges;
            FSharpList<IrEdgeGroup> tail2 = edges.TailOrNull;
            while (tail2 != null)
            {
                IrEdgeGroup eg = edges.HeadOrDefault;
                if (!eg.IsExplicitReset && ListModule.Exists<EndpointItem>(new TypedPlcIr.EndpointInSetMatcher(visited), eg.Sources))
                {
                    FSharpList<EndpointItem> targets = eg.Targets;
                    FSharpList<EndpointItem> tail3 = targets.TailOrNull;
                    while (tail3 != null)
                    {
                        EndpointItem t = targets.HeadOrDefault;
                        EndpointRole role = t.Role;
                        EndpointRole exitRole = EndpointRole.ExitRole;
                        // Targets with the exit role are not added by this edge, although another
                        // path can still reach them.
                        if (!role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer) && visited.Add(t.Ref))
                        {
                            flag = true;
                        }
                        targets = tail3;
                        tail3 = targets.TailOrNull;
                    }
                }
                edges = tail2;
                tail2 = edges.TailOrNull;
            }
        }
        // The mutable set is copied into an immutable F# set for the caller.
        return new FSharpSet<string>(visited);
    }

    /// <summary>
    /// Public entry that returns the ids reachable from origin works, or an empty set when the
    /// project has no origin at all.
    /// </summary>
    public static FSharpSet<string> computeOriginReachableWorkIds(ControlProjectIr ir)
    {
        // A null TailOrNull means OriginEntryWorkIds is empty.
        if (ir.OriginEntryWorkIds.TailOrNull == null)
        {
            // With no entry ids and no work accepted by OriginWorkChecker, there is nothing to
            // seed from.
            if (!ListModule.Exists<IrWork>(TypedPlcIr.OriginWorkChecker.Instance, ir.Works))
            {
                // Returning early skips building the HashSet and the fixed-point passes.
                return SetModule.Empty<string>();
            }
        }
        // The seeding inside the fixed point uses the IsOriginWork flag and the origin entry ids,
        // so this path also runs when only origin entry ids are present.
        return ComputeOriginReachableSet(ir, null);
    }
  }
}
