using System.Collections;
using Microsoft.FSharp.Core;

namespace AddressValidation
{
    /// <summary>
    /// Field-by-field structural ordering, hashing and equality over the fields of a record, in
    /// the record's field order, as F# structural comparison does it (strings ordinal, lists and
    /// records structurally). Shared by the record comparers of this part.
    /// </summary>
    internal static class RecordFieldOps
    {
        internal static int Compare(IComparer comp, object[] a, object[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                int c = LanguagePrimitives.GenericComparisonWithComparer(comp, a[i], b[i]);
                if (c != 0) return c;
            }
            return 0;
        }

        internal static int Hash(IEqualityComparer comp, object[] a)
        {
            int hash = 0;
            for (int i = a.Length - 1; i >= 0; i--)
                hash = -1640531527 + (a[i] == null ? 0 : LanguagePrimitives.GenericHashWithComparer(comp, a[i])) + ((hash << 6) + (hash >> 2));
            return hash;
        }

        internal static bool Equal(IEqualityComparer comp, object[] a, object[] b)
        {
            for (int i = 0; i < a.Length; i++)
                if (!LanguagePrimitives.GenericEqualityWithComparer(comp, a[i], b[i])) return false;
            return true;
        }
    }

    /// <summary>Ordering, hashing and equality of LsXg5000Bundle, LsXg5000CompactFiles and Gxw3UserFbBundle.</summary>
    internal static class BundleComparers
    {
        static object[] F(Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle r) => new object[] { r.targetProfile, r.vendor, r.plcSeries, r.engineeringTool, r.stProgram, r.symbolTableCsv, r.xg5000Xml, r.ioBindingPlan, r.sha256 };
        static object[] F(Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles r) => new object[] { r.programName, r.controllerSt, r.controllerDeclarationsSt, r.controllerBodySt, r.localVariablesTsv, r.declarationsCsv, r.setupGuideMd, r.profileJson };
        static object[] F(Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle r) => new object[] { r.targetProfile, r.vendor, r.plcSeries, r.engineeringTool, r.programName, r.scanPeriodMs, r.taskScheduleKind, r.taskCycleMs, r.userFbNames, r.userFbCount, r.userFbBodyRungCount, r.flatRungCount, r.minimizedRungCount, r.mainLdRungCount, r.rungReductionPct, r.directPhysicalOutputWriteTags, r.gxw3PlcopenXml, r.gxw3UserFbSt, r.gxw3GlobalLabelsCsv, r.got2000HmiTagsCsv, r.sha256 };

        internal static int CompareBundleNullable(Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle @this, Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle obj, Unit unitVar) { return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int CompareBundleNullableWithComparer(IComparer comp, Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle @this, object objRaw, Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle obj, Unit unitVar) { return obj == null ? 1 : RecordFieldOps.Compare(comp, F(@this), F(obj)); }
        internal static int HashBundleWithComparer(IEqualityComparer comp, Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle @this, Unit unitVar) => RecordFieldOps.Hash(comp, F(@this));
        internal static bool EqualBundlesWithComparer(Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle @this, Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle obj, IEqualityComparer comp, Unit unitVar) => RecordFieldOps.Equal(comp, F(@this), F(obj));
        internal static bool EqualBundles(Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle @this, Melronor.Export.PlcVendors.LsXgi.LsXg5000Bundle obj, Unit unitVar) => obj != null && RecordFieldOps.Equal(LanguagePrimitives.GenericEqualityERComparer, F(@this), F(obj));
        internal static int CompareCompactFiles(Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles @this, Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles obj, Unit unitVar) => RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj));
        internal static int CompareCompactFilesOrdinal(Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles @this, Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles obj, Unit unitVar) => RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj));
        internal static int HashCompactFiles(Melronor.Export.PlcVendors.LsXgi.LsXg5000CompactFiles @this, Unit unitVar) => RecordFieldOps.Hash(LanguagePrimitives.GenericEqualityComparer, F(@this));
        internal static int CompareBundles(Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle @this, Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle obj, int num, Unit unitVar) { if (num != 0) return num; return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int CompareBundlesWith(IComparer comp, Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle @this, Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle obj, int num, Unit unitVar) { if (num != 0) return num; return obj == null ? 1 : RecordFieldOps.Compare(comp, F(@this), F(obj)); }
        internal static int GetBundleHash(IEqualityComparer comp, Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle @this, Unit unitVar) => RecordFieldOps.Hash(comp, F(@this));
        internal static bool EqualBundlesWith(Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle @this, Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle obj, IEqualityComparer comp, Unit unitVar) => RecordFieldOps.Equal(comp, F(@this), F(obj));
        internal static bool EqualBundles(Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle @this, Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3UserFbBundle obj, Unit unitVar) => RecordFieldOps.Equal(LanguagePrimitives.GenericEqualityERComparer, F(@this), F(obj));
    }

    /// <summary>Ordering, hashing and equality of XgiUserFbBundle.</summary>
    internal static class XgiUserFbOps
    {
        static object[] F(Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle r) => new object[] { r.targetProfile, r.vendor, r.plcSeries, r.engineeringTool, r.programName, r.scanPeriodMs, r.taskScheduleKind, r.taskCycleMs, r.userFbNames, r.userFbCount, r.userFbBodyRungCount, r.flatRungCount, r.minimizedRungCount, r.mainXmlRungTagCount, r.rungReductionPct, r.directPhysicalOutputWriteTags, r.xgiNativeXml, r.xgiUserFbSt, r.localVariablesTsv, r.xpBuilderTagsCsv, r.sha256 };

        internal static int CompareRemainingFields(Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle @this, Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle obj, int num, Unit unitVar) { if (num != 0) return num; return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int CompareRemainingFieldsWithComparer(IComparer comp, Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle @this, Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle obj, int num, Unit unitVar) { if (num != 0) return num; return obj == null ? 1 : RecordFieldOps.Compare(comp, F(@this), F(obj)); }
        internal static int HashWithComparer(IEqualityComparer comp, Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle @this, Unit unitVar) => RecordFieldOps.Hash(comp, F(@this));
        internal static bool EqualRemainingFieldsWithComparer(Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle @this, Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle obj, IEqualityComparer comp, Unit unitVar) => RecordFieldOps.Equal(comp, F(@this), F(obj));
        internal static bool EqualRemainingFields(Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle @this, Melronor.Export.PlcVendors.LsXgi.XgiUserFbBundle obj, Unit unitVar) => RecordFieldOps.Equal(LanguagePrimitives.GenericEqualityERComparer, F(@this), F(obj));
    }

    /// <summary>Ordering, hashing and equality of LogixIoPoint, LogixModule and RockwellFullControllerPackage.</summary>
    internal static class RockwellL5xHelpers
    {
        static object[] F(Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint r) => new object[] { r.tagName, r.point, r.slot, r.direction, r.dataType, r.declaredAddress };
        static object[] F(Melronor.Export.PlcVendors.RockwellL5x.LogixModule r) => new object[] { r.slotNumber, r.moduleName, r.moduleCatalogNumber, r.moduleKind, r.moduleCapacity, r.usedSlots };
        static object[] F(Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage r) => new object[] { r.packageControllerName, r.projectFilePath, r.aoiOnlyPairs, r.moduleList, r.tagRenamePairs, r.ioMapRungCount, r.unboundLogicalCount, r.addressFindings, r.sha256Digest };

        internal static int CompareLogixIoPoints(Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint @this, Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint obj, Unit unitVar) { return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int CompareLogixIoPointsDirect(Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint @this, Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint obj, Unit unitVar) { return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int GetLogixIoPointHash(Melronor.Export.PlcVendors.RockwellL5x.LogixIoPoint @this, Unit unitVar) => RecordFieldOps.Hash(LanguagePrimitives.GenericEqualityComparer, F(@this));
        internal static int CompareLogixModules(Melronor.Export.PlcVendors.RockwellL5x.LogixModule @this, Melronor.Export.PlcVendors.RockwellL5x.LogixModule obj, int num, Unit unitVar) { if (num != 0) return num; return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int CompareLogixModulesWithComparer(IComparer comp, Melronor.Export.PlcVendors.RockwellL5x.LogixModule @this, Melronor.Export.PlcVendors.RockwellL5x.LogixModule obj, int num, Unit unitVar) { if (num != 0) return num; return obj == null ? 1 : RecordFieldOps.Compare(comp, F(@this), F(obj)); }
        internal static int GetLogixModuleHash(IEqualityComparer comp, Melronor.Export.PlcVendors.RockwellL5x.LogixModule @this, Unit unitVar) => RecordFieldOps.Hash(comp, F(@this));
        internal static int CompareControllerPackages(Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage @this, Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage obj, Unit unitVar) { return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int CompareControllerPackagesWithComparer(IComparer comp, Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage @this, Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage obj, Unit unitVar) { return obj == null ? 1 : RecordFieldOps.Compare(comp, F(@this), F(obj)); }
        internal static int GetControllerPackageHash(IEqualityComparer comp, Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage @this, Unit unitVar) => RecordFieldOps.Hash(comp, F(@this));
        internal static bool ControllerPackagesEqualWithComparer(Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage @this, Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage obj, IEqualityComparer comp, Unit unitVar) => RecordFieldOps.Equal(comp, F(@this), F(obj));
        internal static bool ControllerPackagesEqual(Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage @this, Melronor.Export.PlcVendors.RockwellL5x.RockwellFullControllerPackage obj, Unit unitVar) => obj != null && RecordFieldOps.Equal(LanguagePrimitives.GenericEqualityERComparer, F(@this), F(obj));
    }

    /// <summary>Ordering, hashing and equality of OmronSysmacBundle; StructuralOps does the same for CodesysUserFbBundle.</summary>
    internal static class StructuralHelpers
    {
        static object[] F(Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle r) => new object[] { r.targetProfileValue, r.vendorValue, r.plcSeriesValue, r.engineeringToolValue, r.programNameValue, r.userFbNamesList, r.userFbCountValue, r.userFbBodyRungCountValue, r.flatRungCountValue, r.minimizedRungCountValue, r.mainLdRungCountValue, r.rungReductionPctValue, r.directPhysicalOutputWriteTagsValue, r.sysmacPlcopenXmlValue, r.sysmacUserFbStValue, r.sysmacEtherCatTagsTsvValue, r.omronNaHmiTagsCsvValue, r.sha256Value };

        internal static int CompareRemaining(Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle @this, Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle obj, Unit unitVar) { return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int CompareRemainingWith(IComparer comp, Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle @this, Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle obj, int num, Unit unitVar) { if (num != 0) return num; return obj == null ? 1 : RecordFieldOps.Compare(comp, F(@this), F(obj)); }
        internal static int HashFields(IEqualityComparer comp, Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle @this, Unit unitVar) => RecordFieldOps.Hash(comp, F(@this));
        internal static bool EqualsRemainingWith(Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle @this, Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle obj, IEqualityComparer comp, Unit unitVar) => RecordFieldOps.Equal(comp, F(@this), F(obj));
        internal static bool EqualsRemaining(Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle @this, Melronor.Export.PlcVendors.OmronSysmac.OmronSysmacBundle obj, Unit unitVar) => RecordFieldOps.Equal(LanguagePrimitives.GenericEqualityERComparer, F(@this), F(obj));
        
                /// <summary>Ordering, hashing and equality of CodesysUserFbBundle.</summary>
        internal static class StructuralOps
        {
            static object[] F(Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle r) => new object[] { r.TargetProfileValue, r.VendorValue, r.PlcSeriesValue, r.EngineeringToolValue, r.ProgramNameValue, r.UserFbNamesValue, r.UserFbCountValue, r.UserFbBodyRungCountValue, r.FlatRungCountValue, r.MinimizedRungCountValue, r.MainLdRungCountValue, r.RungReductionPctValue, r.DirectPhysicalOutputWriteTagsValue, r.CodesysPlcopenXmlValue, r.CodesysUserFbStValue, r.CodesysSymbolConfigXmlValue, r.CodesysWebVisuTagsCsvValue, r.Sha256Value };

            internal static int CompareRemainingFields(Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle @this, Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle obj, Unit unitVar) => obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj));
            internal static int CompareRemainingFieldsWith(IComparer comp, Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle @this, Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle obj, int num, Unit unitVar) { if (num != 0) return num; return obj == null ? 1 : RecordFieldOps.Compare(comp, F(@this), F(obj)); }
            internal static int HashFields(IEqualityComparer comp, Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle @this, Unit unitVar) => RecordFieldOps.Hash(comp, F(@this));
            internal static bool EqualsRemainingFieldsWith(Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle @this, Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle obj, IEqualityComparer comp, Unit unitVar) => RecordFieldOps.Equal(comp, F(@this), F(obj));
            internal static bool EqualsRemainingFields(Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle @this, Melronor.Export.PlcVendors.CodesysV3.CodesysUserFbBundle obj, Unit unitVar) => RecordFieldOps.Equal(LanguagePrimitives.GenericEqualityERComparer, F(@this), F(obj));
        }
    }

    /// <summary>Ordering, hashing and equality of SiemensOpennessBundle (the comparer arguments are not used: strings ordinal).</summary>
    internal static class BundleComparer
    {
        static object[] F(Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle r) => new object[] { r.targetProfile, r.vendor, r.plcSeries, r.engineeringTool, r.plcTagTableXml, r.globalDbXml, r.sclProgram, r.flgNetLadXml, r.sha256 };

        internal static int CompareBundles(Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle @this, Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle obj, Unit unitVar) { return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int CompareBundlesBoxed(Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle @this, object objRaw, Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle obj, Unit unitVar) { return obj == null ? 1 : RecordFieldOps.Compare(LanguagePrimitives.GenericComparer, F(@this), F(obj)); }
        internal static int ComputeHashCode(Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle @this, Unit unitVar) => RecordFieldOps.Hash(LanguagePrimitives.GenericEqualityComparer, F(@this));
        internal static bool EqualsStrict(Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle @this, Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle obj, Unit unitVar) => RecordFieldOps.Equal(LanguagePrimitives.GenericEqualityComparer, F(@this), F(obj));
        internal static bool EqualsBundles(Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle @this, Melronor.Export.PlcVendors.SiemensTia.SiemensOpennessBundle obj, Unit unitVar) => obj != null && RecordFieldOps.Equal(LanguagePrimitives.GenericEqualityERComparer, F(@this), F(obj));
    }

}
