/*
 * Matches symbolic device-address strings with precompiled, culture-invariant, fully anchored
 * regular expressions, and orders and hashes finding and validation-report records field by field.
 * The comparers check fields in a fixed order and return the first nonzero result, so earlier
 * fields outrank later ones. Report comparison checks three integer counts before handing the
 * findings collection to structural comparison. The trailing unit parameter of each helper carries
 * no data.
 */
#pragma warning disable CS0109

using Microsoft.FSharp.Core;
using System;

namespace AddressParsing {
  internal static class AddressPatterns {
    /// <summary>
    /// Invariant culture, so formatting and parsing with it give the same result on every machine
    /// locale.
    /// </summary>
    internal static readonly global::System.Globalization.CultureInfo Culture = global::System.Globalization.CultureInfo.InvariantCulture;
    
    /// <summary>
    /// Three dotted numeric parts after area and size letters, e.g. "%QW1.2.3" gives groups Q, W,
    /// 1, 2, 3; this also matches the "%IX" and "%ID" forms that the later patterns handle.
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex DeviceAddressFullPattern = new global::System.Text.RegularExpressions.Regex("^%([IQM])([XBWDL])(\\d+)\\.(\\d+)\\.(\\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    
    /// <summary>
    /// Two-part variant: "%MB4.1" gives M, B, 4, 1; a third dotted part makes the match fail.
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex DeviceAddressDotPattern = new global::System.Text.RegularExpressions.Regex("^%([IQM])([XBWDL])(\\d+)\\.(\\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    
    /// <summary>
    /// Single number only, e.g. "%IL7" gives I, L, 7.
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex DeviceAddressPattern = new global::System.Text.RegularExpressions.Regex("^%([IQM])([XBWDL])(\\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    
    /// <summary>
    /// No size letter, and the bit index is limited to 0–7, so "%I12.3" matches but "%I12.8" does
    /// not.
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex BitAddressPattern = new global::System.Text.RegularExpressions.Regex("^%([IQM])(\\d+)\\.([0-7])$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    
    /// <summary>
    /// Accepts only B, W and D sizes, so "%IX5" and "%IL5" are rejected here although
    /// DeviceAddressPattern accepts them.
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex WordAddressPattern = new global::System.Text.RegularExpressions.Regex("^%([IQM])([BWD])(\\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    
    /// <summary>
    /// Prefix then uppercase hex digits: "ZR1F" gives ZR, 1F. Because of the start anchor, "ZR1F"
    /// cannot match as R; lowercase hex such as "D1f" fails.
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex WordDeviceAddressPattern = new global::System.Text.RegularExpressions.Regex("^(ZR|SD|D|W|R)([0-9A-F]+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    
    /// <summary>
    /// "BFF" splits into B and FF, because the prefix is tried first at the anchored start, even
    /// though B and F are also hex digits.
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex BitDeviceAddressPattern = new global::System.Text.RegularExpressions.Regex("^(SM|X|Y|M|L|B|F)([0-9A-F]+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    
    /// <summary>
    /// The X is optional, so "%I1.2.3" and "%IX1.2.3" both match with groups I, 1, 2, 3; M
    /// addresses are excluded.
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex IndexedAddressPattern = new global::System.Text.RegularExpressions.Regex("^%([IQ])X?(\\d+)\\.(\\d+)\\.(\\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    
    /// <summary>
    /// The D size letter is required, e.g. "%QD0.4.2" gives Q, 0, 4, 2.
    /// </summary>
    internal static readonly global::System.Text.RegularExpressions.Regex DoubleWordAddressPattern = new global::System.Text.RegularExpressions.Regex("^%([IQ])D(\\d+)\\.(\\d+)\\.(\\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);

    
    internal static int ResolveCount;
    
    /// <summary>
    /// Orders findings by code, severity, symbol, address and then message, each by ordinal
    /// character values, so the result never depends on culture.
    /// </summary>
    internal static int CompareFindingsGeneric(global::Melronor.Export.Abstractions.VendorAddressFinding @this, global::Melronor.Export.Abstractions.VendorAddressFinding obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      int num;
      // String.CompareOrdinal ranks null before any non-null string and treats two nulls as equal,
      // so null fields do not throw.
      num = global::System.String.CompareOrdinal(@this.findingCode, obj.findingCode);
      if (num < 0) {
        return num;
      } else if (num > 0) {
        return num;
      }
      int num1 = global::System.String.CompareOrdinal(@this.findingSeverity, obj.findingSeverity);
      if (num1 < 0) {
        return num1;
      } else if (num1 > 0) {
        return num1;
      }
      int num2 = global::System.String.CompareOrdinal(@this.findingSymbol, obj.findingSymbol);
      if (num2 < 0) {
        return num2;
      } else if (num2 > 0) {
        return num2;
      }
      int num3 = global::System.String.CompareOrdinal(@this.findingAddress, obj.findingAddress);
      if (num3 < 0) {
        return num3;
      } else if (num3 > 0) {
        return num3;
      }
      // All four earlier fields are equal here, so the message decides, and zero means full
      // equality.
      return global::System.String.CompareOrdinal(@this.findingMessage, obj.findingMessage);
    }
    
    /// <summary>
    /// Uses the same ordinal field order as CompareFindingsGeneric, so both give the same sign for
    /// the same pair.
    /// </summary>
    internal static int CompareFindingsOrdinal(global::Melronor.Export.Abstractions.VendorAddressFinding @this, global::Melronor.Export.Abstractions.VendorAddressFinding objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
      int num = global::System.String.CompareOrdinal(@this.findingCode, objTemp.findingCode);
      if (num < 0) {
        return num;
      } else if (num > 0) {
        return num;
      }
      int num1 = global::System.String.CompareOrdinal(@this.findingSeverity, objTemp.findingSeverity);
      if (num1 < 0) {
        return num1;
      } else if (num1 > 0) {
        return num1;
      }
      int num2 = global::System.String.CompareOrdinal(@this.findingSymbol, objTemp.findingSymbol);
      if (num2 < 0) {
        return num2;
      } else if (num2 > 0) {
        return num2;
      }
      int num3 = global::System.String.CompareOrdinal(@this.findingAddress, objTemp.findingAddress);
      if (num3 < 0) {
        return num3;
      } else if (num3 > 0) {
        return num3;
      }
      return global::System.String.CompareOrdinal(@this.findingMessage, objTemp.findingMessage);
    }
    
    /// <summary>
    /// Folds the five field hashes, with 0 for null, into one value, running from message back to
    /// code. Equal findings under the ordinal comparers therefore hash equally.
    /// </summary>
    internal static int GetFindingHashCode(global::Melronor.Export.Abstractions.VendorAddressFinding @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int r = 0;
      // Each step adds the constant, the field hash and a shift-mix of the running value, so field
      // order affects the result; the arithmetic wraps on overflow rather than throwing.
      r = -1640531527 + (((@this.findingMessage == null) ? 0 : @this.findingMessage.GetHashCode()) + ((r << 6) + (r >> 2)));
      r = -1640531527 + (((@this.findingAddress == null) ? 0 : @this.findingAddress.GetHashCode()) + ((r << 6) + (r >> 2)));
      r = -1640531527 + (((@this.findingSymbol == null) ? 0 : @this.findingSymbol.GetHashCode()) + ((r << 6) + (r >> 2)));
      r = -1640531527 + (((@this.findingSeverity == null) ? 0 : @this.findingSeverity.GetHashCode()) + ((r << 6) + (r >> 2)));
      r = -1640531527 + (((@this.findingCode == null) ? 0 : @this.findingCode.GetHashCode()) + ((r << 6) + (r >> 2)));
      return r;
    }
    
    /// <summary>
    /// Orders reports by physical inputs, physical outputs and unbound logical count, then by
    /// findings, using the F# generic comparer for the last step.
    /// </summary>
    internal static int CompareValidationReportsGeneric(global::Melronor.Export.Abstractions.VendorAddressValidationReport @this, global::Melronor.Export.Abstractions.VendorAddressValidationReport obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      int num;
      global::System.Collections.IComparer genericComparer = ((global::System.Collections.IComparer)global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
      int num1 = @this.reportPhysicalInputs;
      // Gives -1, 0 or 1 without subtracting, so extreme values cannot overflow: 5 vs 3 gives 1 -
      // 0 = 1.
      num = (num1 > obj.reportPhysicalInputs ? 1 : 0) - (num1 < obj.reportPhysicalInputs ? 1 : 0);
      if (num < 0) {
        return num;
      } else if (num > 0) {
        return num;
      }
      genericComparer = ((global::System.Collections.IComparer)global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
      int num2 = @this.reportPhysicalOutputs;
      int num3 = (num2 > obj.reportPhysicalOutputs ? 1 : 0) - (num2 < obj.reportPhysicalOutputs ? 1 : 0);
      if (num3 < 0) {
        return num3;
      } else if (num3 > 0) {
        return num3;
      }
      genericComparer = ((global::System.Collections.IComparer)global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
      int num4 = @this.reportLogicalUnbound;
      int num5 = (num4 > obj.reportLogicalUnbound ? 1 : 0) - (num4 < obj.reportLogicalUnbound ? 1 : 0);
      if (num5 < 0) {
        return num5;
      } else if (num5 > 0) {
        return num5;
      }
      genericComparer = ((global::System.Collections.IComparer)global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
      // Requires a non-null reportFindings on this report; elements are compared in order under
      // the generic comparer.
      return ((global::System.Collections.IStructuralComparable)@this.reportFindings).CompareTo((object)obj.reportFindings, genericComparer);
    }
    
    /// <summary>
    /// Same ordering as CompareValidationReportsGeneric, but the caller's comparer decides the
    /// findings step, so it can carry a custom element ordering through.
    /// </summary>
    internal static int CompareValidationReports(global::System.Collections.IComparer comp, global::Melronor.Export.Abstractions.VendorAddressValidationReport @this, global::Melronor.Export.Abstractions.VendorAddressValidationReport objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
      int num;
      int num1 = @this.reportPhysicalInputs;
      num = (num1 > objTemp.reportPhysicalInputs ? 1 : 0) - (num1 < objTemp.reportPhysicalInputs ? 1 : 0);
      if (num < 0) {
        return num;
      } else if (num > 0) {
        return num;
      }
      int num2 = @this.reportPhysicalOutputs;
      int num3 = (num2 > objTemp.reportPhysicalOutputs ? 1 : 0) - (num2 < objTemp.reportPhysicalOutputs ? 1 : 0);
      if (num3 < 0) {
        return num3;
      } else if (num3 > 0) {
        return num3;
      }
      int num4 = @this.reportLogicalUnbound;
      int num5 = (num4 > objTemp.reportLogicalUnbound ? 1 : 0) - (num4 < objTemp.reportLogicalUnbound ? 1 : 0);
      if (num5 < 0) {
        return num5;
      } else if (num5 > 0) {
        return num5;
      }
      // The supplied comp is passed through to each finding comparison inside the collection.
      return ((global::System.Collections.IStructuralComparable)@this.reportFindings).CompareTo((object)objTemp.reportFindings, comp);
    }
  }
}

#pragma warning restore CS0109
