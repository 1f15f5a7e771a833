using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Melronor.Export.Electrical;
using Microsoft.FSharp.Core;

#pragma warning disable 1591

namespace App.Reporting
{
  internal static class ModuleOrdering
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::Microsoft.FSharp.Collections.FSharpList<string> VendorNames;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::Microsoft.FSharp.Collections.FSharpList<string> ChannelTypes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::Microsoft.FSharp.Collections.FSharpList<string> ModuleAttributeNames;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind> ModuleKinds;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::System.Lazy<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.HardwareCatalogSchema.VendorCatalog>> VendorCatalogs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int ModuleSequence;

    internal static int CompareSelectedPlacement(global::Melronor.Export.Electrical.SelectedIoModule @this, global::Melronor.Export.Electrical.SelectedIoModule obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int result;
      int left = @this.backplaneCurrentMaValue;
      int right = obj.backplaneCurrentMaValue;
      result = ((left > right) ? 1 : ((left < right) ? (-1) : 0));
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      left = @this.external24vCurrentMaValue;
      right = obj.external24vCurrentMaValue;
      result = ((left > right) ? 1 : ((left < right) ? (-1) : 0));
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      result = string.CompareOrdinal(@this.descriptionValue, obj.descriptionValue);
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      result = string.CompareOrdinal(@this.orderNumberValue, obj.orderNumberValue);
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      return string.CompareOrdinal(@this.selectionBasisValue, obj.selectionBasisValue);
    }

    internal static int CompareSelectedIdentity(global::Melronor.Export.Electrical.SelectedIoModule @this, global::Melronor.Export.Electrical.SelectedIoModule obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int result = string.CompareOrdinal(@this.kindValue, obj.kindValue);
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      result = string.CompareOrdinal(@this.partNumberValue, obj.partNumberValue);
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      result = string.CompareOrdinal(@this.manufacturerValue, obj.manufacturerValue);
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      int channelResult;
      int channels = @this.channelsPerModuleValue;
      int otherChannels = obj.channelsPerModuleValue;
      channelResult = ((channels > otherChannels) ? 1 : ((channels < otherChannels) ? (-1) : 0));
      if (channelResult < 0)
      {
        return channelResult;
      }
      if (channelResult > 0)
      {
        return channelResult;
      }
      return ModuleOrdering.CompareSelectedPlacement(@this, obj, null);
    }

    internal static int CompareSelectedPlacementTyped(global::Melronor.Export.Electrical.SelectedIoModule @this, global::Melronor.Export.Electrical.SelectedIoModule objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int result;
      int left = @this.backplaneCurrentMaValue;
      int right = objTemp.backplaneCurrentMaValue;
      result = ((left > right) ? 1 : ((left < right) ? (-1) : 0));
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      left = @this.external24vCurrentMaValue;
      right = objTemp.external24vCurrentMaValue;
      result = ((left > right) ? 1 : ((left < right) ? (-1) : 0));
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      result = string.CompareOrdinal(@this.descriptionValue, objTemp.descriptionValue);
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      result = string.CompareOrdinal(@this.orderNumberValue, objTemp.orderNumberValue);
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      return string.CompareOrdinal(@this.selectionBasisValue, objTemp.selectionBasisValue);
    }

    internal static int CompareSelectedWithObject(global::Melronor.Export.Electrical.SelectedIoModule @this, object obj, global::Melronor.Export.Electrical.SelectedIoModule objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      if (((global::Melronor.Export.Electrical.SelectedIoModule)obj) != null)
      {
        int kindResult = string.CompareOrdinal(@this.kindValue, objTemp.kindValue);
        if (kindResult < 0)
        {
          return kindResult;
        }
        if (kindResult > 0)
        {
          return kindResult;
        }
        int partNumberResult = string.CompareOrdinal(@this.partNumberValue, objTemp.partNumberValue);
        if (partNumberResult < 0)
        {
          return partNumberResult;
        }
        if (partNumberResult > 0)
        {
          return partNumberResult;
        }
        int manufacturerResult = string.CompareOrdinal(@this.manufacturerValue, objTemp.manufacturerValue);
        if (manufacturerResult < 0)
        {
          return manufacturerResult;
        }
        if (manufacturerResult > 0)
        {
          return manufacturerResult;
        }
        int channelResult;
        int channels = @this.channelsPerModuleValue;
        int otherChannels = objTemp.channelsPerModuleValue;
        channelResult = ((channels > otherChannels) ? 1 : ((channels < otherChannels) ? (-1) : 0));
        if (channelResult < 0)
        {
          return channelResult;
        }
        if (channelResult > 0)
        {
          return channelResult;
        }
        return ModuleOrdering.CompareSelectedPlacementTyped(@this, objTemp, null);
      }
      return 1;
    }

    internal static int HashSelectedModule(global::Melronor.Export.Electrical.SelectedIoModule @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int hash = 0;
      string text = @this.selectionBasisValue;
      int fieldHash;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      text = @this.orderNumberValue;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      text = @this.descriptionValue;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.external24vCurrentMaValue + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.backplaneCurrentMaValue + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.channelsPerModuleValue + (hash << 6) + (hash >> 2));
      text = @this.manufacturerValue;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      text = @this.partNumberValue;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      text = @this.kindValue;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      return hash;
    }

    internal static bool SelectedModulesEqual(global::Melronor.Export.Electrical.SelectedIoModule @this, global::Melronor.Export.Electrical.SelectedIoModule obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      if (string.Equals(@this.kindValue, obj.kindValue))
      {
        if (string.Equals(@this.partNumberValue, obj.partNumberValue))
        {
          if (string.Equals(@this.manufacturerValue, obj.manufacturerValue))
          {
            if (@this.channelsPerModuleValue == obj.channelsPerModuleValue)
            {
              if (@this.backplaneCurrentMaValue == obj.backplaneCurrentMaValue)
              {
                if (@this.external24vCurrentMaValue == obj.external24vCurrentMaValue)
                {
                  if (string.Equals(@this.descriptionValue, obj.descriptionValue))
                  {
                    if (string.Equals(@this.orderNumberValue, obj.orderNumberValue))
                    {
                      return string.Equals(@this.selectionBasisValue, obj.selectionBasisValue);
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

    internal static bool SelectedModulesEqualNullSafe(global::Melronor.Export.Electrical.SelectedIoModule @this, global::Melronor.Export.Electrical.SelectedIoModule obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      if (obj != null)
      {
        if (string.Equals(@this.kindValue, obj.kindValue))
        {
          if (string.Equals(@this.partNumberValue, obj.partNumberValue))
          {
            if (string.Equals(@this.manufacturerValue, obj.manufacturerValue))
            {
              if (@this.channelsPerModuleValue == obj.channelsPerModuleValue)
              {
                if (@this.backplaneCurrentMaValue == obj.backplaneCurrentMaValue)
                {
                  if (@this.external24vCurrentMaValue == obj.external24vCurrentMaValue)
                  {
                    if (string.Equals(@this.descriptionValue, obj.descriptionValue))
                    {
                      if (string.Equals(@this.orderNumberValue, obj.orderNumberValue))
                      {
                        return string.Equals(@this.selectionBasisValue, obj.selectionBasisValue);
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

    internal static int CompareInfrastructurePlacement(global::Melronor.Export.Electrical.InfrastructureModule @this, global::Melronor.Export.Electrical.InfrastructureModule obj, int n, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int result;
      int left = @this.backplaneCurrentMaValue;
      int right = obj.backplaneCurrentMaValue;
      result = ((left > right) ? 1 : ((left < right) ? (-1) : 0));
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      left = @this.external24vCurrentMaValue;
      right = obj.external24vCurrentMaValue;
      result = ((left > right) ? 1 : ((left < right) ? (-1) : 0));
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      result = string.CompareOrdinal(@this.descriptionValue, obj.descriptionValue);
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      return string.CompareOrdinal(@this.orderNumberValue, obj.orderNumberValue);
    }

    internal static int CompareInfrastructureTyped(global::Melronor.Export.Electrical.InfrastructureModule @this, global::Melronor.Export.Electrical.InfrastructureModule objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int manufacturerResult = string.CompareOrdinal(@this.manufacturerValue, objTemp.manufacturerValue);
      if (manufacturerResult < 0)
      {
        return manufacturerResult;
      }
      if (manufacturerResult > 0)
      {
        return manufacturerResult;
      }
      int result;
      int left = @this.backplaneCurrentMaValue;
      int right = objTemp.backplaneCurrentMaValue;
      result = ((left > right) ? 1 : ((left < right) ? (-1) : 0));
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      left = @this.external24vCurrentMaValue;
      right = objTemp.external24vCurrentMaValue;
      result = ((left > right) ? 1 : ((left < right) ? (-1) : 0));
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      result = string.CompareOrdinal(@this.descriptionValue, objTemp.descriptionValue);
      if (result < 0)
      {
        return result;
      }
      if (result > 0)
      {
        return result;
      }
      return string.CompareOrdinal(@this.orderNumberValue, objTemp.orderNumberValue);
    }

    internal static int HashInfrastructureModule(global::Melronor.Export.Electrical.InfrastructureModule @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int hash = 0;
      string text = @this.orderNumberValue;
      int fieldHash;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      text = @this.descriptionValue;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.external24vCurrentMaValue + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.backplaneCurrentMaValue + (hash << 6) + (hash >> 2));
      text = @this.manufacturerValue;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      text = @this.partNumberValue;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      text = @this.roleValue;
      if (text == null)
      {
        fieldHash = 0;
      }
      else
      {
        fieldHash = text.GetHashCode();
      }
      hash = -1640531527 + (fieldHash + (hash << 6) + (hash >> 2));
      return hash;
    }

    static ModuleOrdering()
    {
      global::Microsoft.FSharp.Collections.FSharpList<string> vendors = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("generic", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("mitsubishi", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("rockwell", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("omron", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("beckhoff", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))));
      VendorNames = vendors;
      ChannelTypes = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("DI", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("DO", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("AI", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("AO", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
      ModuleAttributeNames = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("partNumber", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("manufacturer", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("channelsPerModule", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("backplaneCurrentMa", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("external24vCurrentMa", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
      ModuleKinds = global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind>.Cons(global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind.PSU, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind>.Cons(global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind.CPU, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind>.Cons(global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind.BASE, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind>.Cons(global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind.NET, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.HardwareCatalogSchema.HardwareModuleKind>.Empty))));
      VendorCatalogs = global::Microsoft.FSharp.Control.LazyExtensions.Create<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.HardwareCatalogSchema.VendorCatalog>>(global::Microsoft.FSharp.Core.FuncConvert.FromFunc<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.HardwareCatalogSchema.VendorCatalog>>(global::Melronor.Export.Electrical.VendorHardwareCatalog.LoadCatalogOnce));
    }
  }
}
