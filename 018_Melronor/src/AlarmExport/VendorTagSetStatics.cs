using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Export.HmiScada;

namespace AlarmExport
{
  /// <summary>
  /// Shared values of VendorHmiTagExporters (the seven HMI designer targets, in generation order,
  /// and the XGI always-on system flag) and the tail comparison/hash of VendorHmiTagSet.
  /// </summary>
  internal static class VendorTagSetStatics
  {
    /// Key, manufacturer and designer tool of each target; the same triples the exporters write
    /// into their VendorHmiTagSet.
    internal static readonly FSharpList<VendorHmiTagExporters.VendorDescriptor> VendorDescriptors = ListModule.OfArray(new[]
    {
      new VendorHmiTagExporters.VendorDescriptor("ls-xpbuilder", "LS ELECTRIC", "XP-Builder"),
      new VendorHmiTagExporters.VendorDescriptor("siemens-wincc", "Siemens", "WinCC Unified / TIA Comfort Panel"),
      new VendorHmiTagExporters.VendorDescriptor("mitsubishi-got2000", "Mitsubishi Electric", "GT Designer3 (GOT2000)"),
      new VendorHmiTagExporters.VendorDescriptor("rockwell-ftview", "Rockwell Automation", "FactoryTalk View ME/SE"),
      new VendorHmiTagExporters.VendorDescriptor("omron-na", "Omron", "Sysmac Studio NA HMI"),
      new VendorHmiTagExporters.VendorDescriptor("codesys-webvisu", "CODESYS", "WebVisu"),
      new VendorHmiTagExporters.VendorDescriptor("beckhoff-tchmi", "Beckhoff", "TwinCAT HMI (TcHMI)"),
    });

    internal static readonly FSharpList<string> VendorLabels =
      ListModule.Map(FuncConvert.FromFunc<VendorHmiTagExporters.VendorDescriptor, string>(d => d.Key), VendorDescriptors);

    /// The LS XGI "_ON" system contact (always TRUE). It is no HMI tag; it only takes the first
    /// slot of the XGI address allocation.
    internal static readonly VendorGlobalSym SystemAlwaysOnSymbol =
      new VendorGlobalSym("_ON", "BOOL", VendorAddressBinding.UnboundInternal, "TRUE", "System always-on flag", false, "R", "SYSTEM", false);

    private static int CompareTail(IComparer comp, VendorHmiTagSet @this, VendorHmiTagSet obj)
    {
      int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpList<GeneratedFile>>(comp, @this.files, obj.files);
      if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpList<HmiTagRow>>(comp, @this.rows, obj.rows);
      if (c == 0) c = @this.tagCount.CompareTo(obj.tagCount);
      if (c == 0) c = @this.alarmCount.CompareTo(obj.alarmCount);
      return c;
    }

    /// Fields after VendorKey, VendorName and DesignerTool.
    internal static int CompareTagSets(VendorHmiTagSet @this, VendorHmiTagSet obj, Unit unitVar)
    {
      return CompareTail(LanguagePrimitives.GenericComparer, @this, obj);
    }

    /// designerToolOrder is the (non-negative) DesignerTool result; a positive one decides.
    internal static int CompareTagSetsFrom(IComparer comp, VendorHmiTagSet @this, VendorHmiTagSet obj, int designerToolOrder, Unit unitVar)
    {
      return designerToolOrder > 0 ? designerToolOrder : CompareTail(comp, @this, obj);
    }

    internal static int GetTagSetHash(IEqualityComparer comp, VendorHmiTagSet @this, Unit unitVar)
    {
      int num = 0;
      num = -1640531527 + (@this.alarmCount + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.tagCount + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpList<HmiTagRow>>(comp, @this.rows) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpList<GeneratedFile>>(comp, @this.files) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.designerTool == null ? 0 : @this.designerTool.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.vendorName == null ? 0 : @this.vendorName.GetHashCode()) + ((num << 6) + (num >> 2)));
      return -1640531527 + ((@this.vendorKey == null ? 0 : @this.vendorKey.GetHashCode()) + ((num << 6) + (num >> 2)));
    }
  }
}
