using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// Structural hash of a system index, mixing the fields from the last to the first.
        /// </summary>
        internal static int HashSystemIndex(IEqualityComparer comp, IrSystemIndex this_, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.ZoneMutexOwnerIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.MutexOwnerIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.OriginSinkIds) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.OriginEntryIds) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.IoBindingOwnerIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.IoByWorkIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.UnownedEdgeList) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.EdgeOwnerIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.WorkIdSet) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.ApisBySysIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.ObssBySysIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.VarBySysIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.WorkBySysIndex) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this_.WorkIndex) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// The fields after WorkIdSet, compared with the given comparer.
        /// </summary>
        internal static bool EqualsSystemIndexTail(IrSystemIndex this_, IrSystemIndex obj, IEqualityComparer comp, Unit unitVar)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.EdgeOwnerIndex, obj.EdgeOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.UnownedEdgeList, obj.UnownedEdgeList)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.IoByWorkIndex, obj.IoByWorkIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.IoBindingOwnerIndex, obj.IoBindingOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.OriginEntryIds, obj.OriginEntryIds)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.OriginSinkIds, obj.OriginSinkIds)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.MutexOwnerIndex, obj.MutexOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this_.ZoneMutexOwnerIndex, obj.ZoneMutexOwnerIndex);
        }

        /// <summary>
        /// The fields after ObssBySysIndex, compared with F# structural (ER) equality.
        /// </summary>
        internal static bool EqualsSystemIndexTailStrict(IrSystemIndex this_, IrSystemIndex obj, Unit unitVar)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.ApisBySysIndex, obj.ApisBySysIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.WorkIdSet, obj.WorkIdSet)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.EdgeOwnerIndex, obj.EdgeOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.UnownedEdgeList, obj.UnownedEdgeList)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.IoByWorkIndex, obj.IoByWorkIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.IoBindingOwnerIndex, obj.IoBindingOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.OriginEntryIds, obj.OriginEntryIds)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.OriginSinkIds, obj.OriginSinkIds)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.MutexOwnerIndex, obj.MutexOwnerIndex)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this_.ZoneMutexOwnerIndex, obj.ZoneMutexOwnerIndex);
        }
        /// <summary>
        /// The reference index of one system, computed on its own (no prebuilt system index).
        /// </summary>
        internal static SystemSeqRefIndex buildSystemSeqRefIndex(bool leanMode, string sysName, FSharpOption<SystemDecl> sysOpt, ControlProjectIr ir)
        {
            return computeSystemSequenceStructureIndexed(null, leanMode, sysName, sysOpt, ir).Rest.Item2;
        }
    }
}
