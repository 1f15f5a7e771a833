/*
 * Supplies the empty default project, plus ordering, equality and hashing for rungs, function
 * block calls and FB port specs. Each comparer checks fields in a fixed order and returns the
 * first non-zero result. Name-like string keys are compared ordinally, and nested fields go to F#
 * generic comparison. Every comparer has two forms: one uses LanguagePrimitives.GenericComparer
 * for nested fields, and the With form passes the caller's IComparer down instead. EqualsFbCall
 * and HashFbCall cover the same eight FbCall fields that the FB call comparers order by.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.PlcReverse.Ir;

namespace Patterns
{
    /// <summary>
    /// Holds the one empty IrProject that IrProjectModule.empty returns, so every caller shares the
    /// same instance.
    /// </summary>
    internal static class ProjectDefaults
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly IrProject EmptyProject;

        /// <summary>
        /// Runs once before the class is first used and builds a project from an empty string,
        /// empty Variable and ScanProgram lists, and an empty string-to-string map.
        /// </summary>
        static ProjectDefaults()
        {
            EmptyProject = new IrProject("", FSharpList<Variable>.Empty,
                FSharpList<ScanProgram>.Empty, 
                MapModule.Empty<string, string>());
        }
    }

    internal static class RungComparers
    {
        /// <summary>
        /// Orders rungs by case first and then by that case's fields; unitVar is not read. A
        /// CoilRung gets tag 1 and any other rung 0, so when the tags differ a non-coil rung sorts
        /// first: an FbCallRung against a CoilRung gives 0 - 1 = -1.
        /// </summary>
        internal static int CompareRungs(Rung @this, Rung obj, Unit unitVar)
        {
            int thisTag;
            int thisIsCoil;
            Rung thisRung = @this;
            if (thisRung is Rung.CoilRung)
            {
                thisIsCoil = 1;
            }
            else
            {
                thisIsCoil = 0;
            }
            thisTag = thisIsCoil;
            int objTag;
            int objIsCoil;
            Rung objRung = obj;
            if (objRung is Rung.CoilRung)
            {
                objIsCoil = 1;
            }
            else
            {
                objIsCoil = 0;
            }
            objTag = objIsCoil;
            if (thisTag == objTag)
            {
                IComparer comparer;
                // With equal tags and this not a coil, both rungs are cast to FbCallRung, so in
                // that case both must be FbCallRung, and their call items decide the order.
                if (@this is Rung.FbCallRung)
                {
                    Rung.FbCallRung fbCallRung = (Rung.FbCallRung)@this;
                    Rung.FbCallRung fbCallRung2 = (Rung.FbCallRung)obj;
                    comparer = LanguagePrimitives.GenericComparer;
                    FbCall item = fbCallRung.item;
                    FbCall item2 = fbCallRung2.item;
                    return item.CompareTo(item2, comparer);
                }
                Rung.CoilRung rung = (Rung.CoilRung)@this;
                Rung.CoilRung coilRung = (Rung.CoilRung)obj;
                comparer = LanguagePrimitives.GenericComparer;
                // Coil rungs order first by output bit name, ordinally, so case matters and
                // culture does not. Callers should test only the sign of any result.
                int bitCompare = string.CompareOrdinal(rung._bit, coilRung._bit);
                if (bitCompare < 0)
                {
                    return bitCompare;
                }
                if (bitCompare > 0)
                {
                    return bitCompare;
                }
                comparer = LanguagePrimitives.GenericComparer;
                int condCompare;
                // When the bits tie, the two condition trees' own comparison decides next, and the
                // comment decides only if those tie too.
                CoilCondition cond = rung._cond;
                CoilCondition cond2 = coilRung._cond;
                condCompare = cond.CompareTo(cond2, comparer);
                if (condCompare < 0)
                {
                    return condCompare;
                }
                if (condCompare > 0)
                {
                    return condCompare;
                }
                return LanguagePrimitives.HashCompare
                    .GenericComparisonWithComparerIntrinsic(
                        LanguagePrimitives.GenericComparer, 
                        rung._comment,
                        coilRung._comment);
            }
            // Reached only when exactly one rung is a coil; the tag difference is -1 or 1.
            return thisTag - objTag;
        }

        /// <summary>
        /// Same ordering as CompareRungs, but the caller's comp is passed to the FB call, condition
        /// and comment comparisons. The bit name stays ordinal and ignores comp, and unitVar is not
        /// read.
        /// </summary>
        internal static int CompareRungsWith(IComparer comp, Rung @this, Rung objTemp, Unit unitVar)
        {
            int thisTag;
            int thisIsCoil;
            Rung thisRung = @this;
            if (thisRung is Rung.CoilRung)
            {
                thisIsCoil = 1;
            }
            else
            {
                thisIsCoil = 0;
            }
            thisTag = thisIsCoil;
            int objTag;
            int objIsCoil;
            Rung objRung = objTemp;
            if (objRung is Rung.CoilRung)
            {
                objIsCoil = 1;
            }
            else
            {
                objIsCoil = 0;
            }
            objTag = objIsCoil;
            if (thisTag == objTag)
            {
                Rung.FbCallRung fbCallRung;
                Rung.FbCallRung fbCallRung2;
                FbCall fbCall;
                FbCall fbCall2;
                if (@this is Rung.FbCallRung)
                {
                    fbCallRung = (Rung.FbCallRung)@this;
                    fbCallRung2 = (Rung.FbCallRung)objTemp;
                    fbCall = fbCallRung.item;
                    fbCall2 = fbCallRung2.item;
                    return fbCall.CompareTo(fbCall2, comp);
                }
                // Coil rungs are tie-broken by bit, then condition, then comment, exactly as in
                // CompareRungs.
                Rung.CoilRung rung = (Rung.CoilRung)@this;
                Rung.CoilRung coilRung = (Rung.CoilRung)objTemp;
                int bitCompare = string.CompareOrdinal(rung._bit, coilRung._bit);
                if (bitCompare < 0)
                {
                    return bitCompare;
                }
                if (bitCompare > 0)
                {
                    return bitCompare;
                }
                int condCompare;
                CoilCondition cond = rung._cond;
                CoilCondition cond2 = coilRung._cond;
                condCompare = cond.CompareTo(cond2, comp);
                if (condCompare < 0)
                {
                    return condCompare;
                }
                if (condCompare > 0)
                {
                    return condCompare;
                }
                return LanguagePrimitives.HashCompare
                    .GenericComparisonWithComparerIntrinsic(comp,
                    rung._comment, coilRung._comment);
            }
            return thisTag - objTag;
        }
    }

    internal static class FbCallComparers
    {
        /// <summary>
        /// Field order decides the ordering: instance name and FB type (ordinal), then input
        /// bindings, then input expressions, then output bindings, then port specs, then skipped
        /// ports, then comment. The first difference wins.
        /// </summary>
        internal static int CompareFbCalls(FbCall @this, FbCall obj, Unit unitVar)
        {
            // Ordinal comparison means B sorts before a, since uppercase letters have lower code
            // points than lowercase ones.
            int nameCompare = string.CompareOrdinal(@this.instanceName, obj.instanceName);
            if (nameCompare != 0)
            {
                return nameCompare;
            }
            int typeCompare = string.CompareOrdinal(@this.fbType, obj.fbType);
            if (typeCompare != 0)
            {
                return typeCompare;
            }
            // Binding lists are compared element by element as pairs of strings, and when one list
            // is a prefix of the other, the shorter sorts first.
            int bindingsCompare = @this.inputBindings.CompareTo(obj.inputBindings,
                LanguagePrimitives.GenericComparer);
            if (bindingsCompare != 0)
            {
                return bindingsCompare;
            }
            // The paired sign checks that follow return any non-zero result unchanged, which has
            // the same effect as the != 0 checks above.
            int expressionsCompare = LanguagePrimitives.HashCompare
                .GenericComparisonWithComparerIntrinsic(
                    LanguagePrimitives.GenericComparer,
                    @this.inputExpressions, obj.inputExpressions);
            if (expressionsCompare < 0)
            {
                return expressionsCompare;
            }
            if (expressionsCompare > 0)
            {
                return expressionsCompare;
            }
            int outputsCompare;
            IComparer comp = LanguagePrimitives.GenericComparer;
            FSharpList<Tuple<string, string>> outputBindings = @this.outputBindings;
            FSharpList<Tuple<string, string>> obj2 = obj.outputBindings;
            // Output bindings are compared the same way as input bindings: pair by pair, with the
            // shorter list first on a common prefix.
            outputsCompare = outputBindings.CompareTo(obj2, comp);
            if (outputsCompare < 0)
            {
                return outputsCompare;
            }
            if (outputsCompare > 0)
            {
                return outputsCompare;
            }
            int specsCompare = LanguagePrimitives.HashCompare
                .GenericComparisonWithComparerIntrinsic(
                    LanguagePrimitives.GenericComparer,
                    @this.portSpecs, obj.portSpecs);
            if (specsCompare < 0)
            {
                return specsCompare;
            }
            if (specsCompare > 0)
            {
                return specsCompare;
            }
            int skippedCompare = LanguagePrimitives.HashCompare
                .GenericComparisonWithComparerIntrinsic(
                    LanguagePrimitives.GenericComparer,
                    @this.skippedPorts, obj.skippedPorts);
            if (skippedCompare < 0)
            {
                return skippedCompare;
            }
            if (skippedCompare > 0)
            {
                return skippedCompare;
            }
            // The comment decides only when every earlier field ties, and equal comments give 0.
            return LanguagePrimitives.HashCompare
                .GenericComparisonWithComparerIntrinsic(
                    LanguagePrimitives.GenericComparer,
                    @this.comment, obj.comment);
        }

        /// <summary>
        /// Same field order as CompareFbCalls, except that the caller's comp replaces
        /// GenericComparer for every field but the two names, which stay ordinal; unitVar is not
        /// read.
        /// </summary>
        internal static int CompareFbCallsWith(IComparer comp, FbCall @this, FbCall objTemp,
            Unit unitVar)
        {
            int nameCompare = string.CompareOrdinal(@this.instanceName, objTemp.instanceName);
            if (nameCompare != 0)
            {
                return nameCompare;
            }
            int typeCompare = string.CompareOrdinal(@this.fbType, objTemp.fbType);
            if (typeCompare != 0)
            {
                return typeCompare;
            }
            int bindingsCompare = @this.inputBindings.CompareTo(objTemp.inputBindings, comp);
            if (bindingsCompare != 0)
            {
                return bindingsCompare;
            }
            int expressionsCompare = LanguagePrimitives.HashCompare
                .GenericComparisonWithComparerIntrinsic(comp,
                    @this.inputExpressions, objTemp.inputExpressions);
            if (expressionsCompare < 0)
            {
                return expressionsCompare;
            }
            if (expressionsCompare > 0)
            {
                return expressionsCompare;
            }
            int outputsCompare;
            FSharpList<Tuple<string, string>> outputBindings = @this.outputBindings;
            FSharpList<Tuple<string, string>> obj = objTemp.outputBindings;
            outputsCompare = outputBindings.CompareTo(obj, comp);
            if (outputsCompare < 0)
            {
                return outputsCompare;
            }
            if (outputsCompare > 0)
            {
                return outputsCompare;
            }
            int specsCompare = LanguagePrimitives.HashCompare
                .GenericComparisonWithComparerIntrinsic(comp,
                    @this.portSpecs, objTemp.portSpecs);
            if (specsCompare < 0)
            {
                return specsCompare;
            }
            if (specsCompare > 0)
            {
                return specsCompare;
            }
            int skippedCompare = LanguagePrimitives.HashCompare
                .GenericComparisonWithComparerIntrinsic(comp, @this.skippedPorts, 
                objTemp.skippedPorts);
            if (skippedCompare < 0)
            {
                return skippedCompare;
            }
            if (skippedCompare > 0)
            {
                return skippedCompare;
            }
            return LanguagePrimitives.HashCompare
                .GenericComparisonWithComparerIntrinsic(comp, @this.comment,
                objTemp.comment);
        }

        /// <summary>
        /// Folds the eight fields into one hash in the reverse of comparison order, comment first
        /// and instanceName last. Each step adds the same constant, the field's hash, and a mix of
        /// the running hash shifted left by 6 and right by 2. With a running hash of 8, the mix is
        /// 512 + 2 = 514. The right shift is arithmetic, so a negative running hash keeps its sign
        /// bit.
        /// </summary>
        internal static int HashFbCall(IEqualityComparer comp, FbCall @this, Unit unitVar)
        {
            int hash = 0;
            hash = -1640531527 + (LanguagePrimitives.HashCompare
                .GenericHashWithComparerIntrinsic(comp, @this.comment)
                + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare
                .GenericHashWithComparerIntrinsic(comp, @this.skippedPorts)
                + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare
                .GenericHashWithComparerIntrinsic(comp, @this.portSpecs)
                + ((hash << 6) + (hash >> 2)));
            // The two binding lists hash through their own GetHashCode(comp), and the other
            // non-name fields through generic hashing with comp.
            hash = -1640531527 + (@this.outputBindings.GetHashCode(comp)
                + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare
                .GenericHashWithComparerIntrinsic(comp, @this.inputExpressions)
                + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.inputBindings.GetHashCode(comp)
                + ((hash << 6) + (hash >> 2)));
            // The two names are hashed with string.GetHashCode rather than comp, to match the
            // ordinal string.Equals that EqualsFbCall uses on them, and a null name hashes as 0.
            int typeSeed = -1640531527;
            string text = @this.fbType;
            int typeHash;
            if (text == null)
            {
                typeHash = 0;
            }
            else
            {
                typeHash = text.GetHashCode();
            }
            hash = typeSeed + (typeHash + ((hash << 6) + (hash >> 2)));
            int instanceSeed = -1640531527;
            text = @this.instanceName;
            int instanceHash;
            if (text == null)
            {
                instanceHash = 0;
            }
            else
            {
                instanceHash = text.GetHashCode();
            }
            return instanceSeed + (instanceHash + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>
        /// True only if all eight fields match. Fields are tested in comparison order, returning
        /// false at the first mismatch: the names with ordinal string.Equals, the binding lists
        /// with their own Equals and comp, and the rest with F# generic equality using comp.
        /// unitVar is not read.
        /// </summary>
        internal static bool EqualsFbCall(FbCall @this, FbCall obj, IEqualityComparer comp,
            Unit unitVar)
        {
            if (string.Equals(@this.instanceName, obj.instanceName))
            {
                if (string.Equals(@this.fbType, obj.fbType))
                {
                    FSharpList<Tuple<string, string>> bindings = @this.inputBindings;
                    FSharpList<Tuple<string, string>> obj2 = obj.inputBindings;
                    // List equality is order-sensitive, so the same pairs in a different order
                    // make the calls unequal.
                    if (!bindings.Equals(obj2, comp))
                    {
                        return false;
                    }
                    if (LanguagePrimitives.HashCompare
                        .GenericEqualityWithComparerIntrinsic(comp,
                        @this.inputExpressions, obj.inputExpressions))
                    {
                        bindings = @this.outputBindings;
                        obj2 = obj.outputBindings;
                        if (bindings.Equals(obj2, comp))
                        {
                            if (LanguagePrimitives.HashCompare
                                .GenericEqualityWithComparerIntrinsic(comp,
                                @this.portSpecs, obj.portSpecs))
                            {
                                if (LanguagePrimitives.HashCompare
                                    .GenericEqualityWithComparerIntrinsic(comp,
                                    @this.skippedPorts, obj.skippedPorts))
                                {
                                    return LanguagePrimitives.HashCompare
                                        .GenericEqualityWithComparerIntrinsic(
                                            comp, @this.comment, 
                                        obj.comment);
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
        /// Orders port specs by input port list, then output port list, then column width, then
        /// index; unitVar is not read.
        /// </summary>
        internal static int CompareFbPortSpecs(FbPortSpec @this, FbPortSpec obj, Unit unitVar)
        {
            int inputsCompare;
            IComparer comparer = LanguagePrimitives.GenericComparer;
            FSharpList<FbPortMeta> ports = @this.inputPorts;
            FSharpList<FbPortMeta> otherPorts = obj.inputPorts;
            inputsCompare = ports.CompareTo(otherPorts, comparer);
            if (inputsCompare < 0)
            {
                return inputsCompare;
            }
            if (inputsCompare > 0)
            {
                return inputsCompare;
            }
            comparer = LanguagePrimitives.GenericComparer;
            ports = @this.outputPorts;
            otherPorts = obj.outputPorts;
            int outputsCompare = ports.CompareTo(otherPorts, comparer);
            if (outputsCompare < 0)
            {
                return outputsCompare;
            }
            if (outputsCompare > 0)
            {
                return outputsCompare;
            }
            comparer = LanguagePrimitives.GenericComparer;
            int widthCompare;
            int value = @this.columnWidth;
            int otherValue = obj.columnWidth;
            // (a > b) - (a < b) yields exactly -1, 0 or 1 and, unlike a - b, cannot overflow:
            // width 3 against 5 gives 0 - 1 = -1.
            widthCompare = ((value > otherValue) ? 1 : 0) - ((value < otherValue) ? 1 : 0);
            if (widthCompare < 0)
            {
                return widthCompare;
            }
            if (widthCompare > 0)
            {
                return widthCompare;
            }
            comparer = LanguagePrimitives.GenericComparer;
            value = @this.index;
            otherValue = obj.index;
            // index breaks the final tie with the same sign test, so specs equal in everything but
            // index still get a fixed order.
            return ((value > otherValue) ? 1 : 0) - ((value < otherValue) ? 1 : 0);
        }

        /// <summary>
        /// obj must be null or an FbPortSpec, because the cast at the top throws for any other
        /// type. A null obj makes this spec sort after it by returning 1. Otherwise every field
        /// read comes from objTemp, and obj is only tested for null.
        /// </summary>
        internal static int CompareFbPortSpecsWith(IComparer comp, FbPortSpec @this, object obj,
            FbPortSpec objTemp, Unit unitVar)
        {
            if ((FbPortSpec)obj != null)
            {
                // Port lists go through F# generic comparison with comp, and width and index then
                // use the same three-way sign test as CompareFbPortSpecs.
                int portsCompare = LanguagePrimitives.HashCompare
                    .GenericComparisonWithComparerIntrinsic(comp,
                    @this.inputPorts, objTemp.inputPorts);
                if (portsCompare < 0)
                {
                    return portsCompare;
                }
                if (portsCompare > 0)
                {
                    return portsCompare;
                }
                portsCompare = LanguagePrimitives.HashCompare
                    .GenericComparisonWithComparerIntrinsic(comp, 
                    @this.outputPorts, objTemp.outputPorts);
                if (portsCompare < 0)
                {
                    return portsCompare;
                }
                if (portsCompare > 0)
                {
                    return portsCompare;
                }
                int widthCompare;
                int value = @this.columnWidth;
                int otherValue = objTemp.columnWidth;
                widthCompare = ((value > otherValue) ? 1 : 0) - ((value < otherValue) ? 1 : 0);
                if (widthCompare < 0)
                {
                    return widthCompare;
                }
                if (widthCompare > 0)
                {
                    return widthCompare;
                }
                value = @this.index;
                otherValue = objTemp.index;
                return ((value > otherValue) ? 1 : 0) - ((value < otherValue) ? 1 : 0);
            }
            return 1;
        }
    }
}
