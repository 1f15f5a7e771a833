using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Export.PlcVendors.MitsubishiGxw3;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AddressValidation
{
  /// <summary>
  /// Ordering, hashing and equality helpers for label rows, I/O modules and module maps, plus
  /// shared read-only tables and patterns that the static constructor fills once before first use.
  /// </summary>
  internal static class RowComparers
  {
    /// <summary>
    /// Seven column titles in display order, from Class through Comment.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> ColumnHeaders;
    /// <summary>
    /// Five CPU model names, from R04CPU to R120CPU.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> CpuModels;
    /// <summary>
    /// Invariant culture, so number and text formatting does not change with the machine's regional
    /// settings.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly CultureInfo InvariantFormat;
    /// <summary>
    /// Device address test: a device prefix followed by one or more uppercase hex digits.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex AddressPattern;
    /// <summary>
    /// Narrower address test that accepts only X or Y prefixes.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Regex XyAddressPattern;
    /// <summary>
    /// Unlike the other fields, this is writable and has no initializer, so it starts at zero and
    /// is shared by every caller in the process.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Counter;
    /// <summary>
    /// Orders two label rows field by field with ordinal string comparison: data type, then
    /// constant, device, initial value and comment. The first field that differs decides the
    /// result. Label name and class are not read.
    /// </summary>
    internal static int CompareLabelRows(Gxw3LabelRow @this, Gxw3LabelRow obj, Unit unitVar)
    {
      int num1;
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      // Ordinal comparison goes by character code, so "Word" sorts before "word" because 'W' (87)
      // is less than 'w' (119).
      num1 = string.CompareOrdinal(@this.dataType, obj.dataType);
      if (num1 < 0)
        return num1;
      if (num1 > 0)
        return num1;
      genericComparer = LanguagePrimitives.GenericComparer;
      int num2 = string.CompareOrdinal(@this.constant, obj.constant);
      if (num2 < 0)
        return num2;
      if (num2 > 0)
        return num2;
      genericComparer = LanguagePrimitives.GenericComparer;
      int num3 = string.CompareOrdinal(@this.device, obj.device);
      if (num3 < 0)
        return num3;
      if (num3 > 0)
        return num3;
      genericComparer = LanguagePrimitives.GenericComparer;
      int num4 = string.CompareOrdinal(@this.initialValue, obj.initialValue);
      if (num4 < 0)
        return num4;
      if (num4 > 0)
        return num4;
      genericComparer = LanguagePrimitives.GenericComparer;
      // Every earlier field matched, so the comment alone decides, and zero means the rows are
      // equal on all five fields.
      return string.CompareOrdinal(@this.comment, obj.comment);
    }
    /// <summary>
    /// Gives the same ordering as CompareLabelRows, over the same five fields.
    /// </summary>
    internal static int CompareLabelRowsOrdinal(Gxw3LabelRow @this, Gxw3LabelRow objTemp, Unit unitVar)
    {
      int num1 = string.CompareOrdinal(@this.dataType, objTemp.dataType);
      if (num1 < 0)
        return num1;
      if (num1 > 0)
        return num1;
      int num2 = string.CompareOrdinal(@this.constant, objTemp.constant);
      if (num2 < 0)
        return num2;
      if (num2 > 0)
        return num2;
      int num3 = string.CompareOrdinal(@this.device, objTemp.device);
      if (num3 < 0)
        return num3;
      if (num3 > 0)
        return num3;
      int num4 = string.CompareOrdinal(@this.initialValue, objTemp.initialValue);
      if (num4 < 0)
        return num4;
      return num4 > 0 ? num4 : string.CompareOrdinal(@this.comment, objTemp.comment);
    }
    /// <summary>
    /// Builds the hash from seven fields, from comment through to label class. Each step adds a
    /// fixed constant, the field's hash (zero if null), and the running value shifted left by 6
    /// plus shifted right by 2. Overflow wraps silently because the code is unchecked.
    /// </summary>
    internal static int GetLabelRowHash(Gxw3LabelRow @this, Unit unitVar)
    {
      int num1 = 0;
      int num2 = -1640531527;
      string s1 = @this.comment;
      int hashCode1;
      if (s1 == null)
        hashCode1 = 0;
      else
        hashCode1 = ((object) s1).GetHashCode();
      // With the starting value 0 and a null comment, this gives -1640531527 + 0 + (0 + 0) =
      // -1640531527.
      int num3 = num2 + (hashCode1 + ((num1 << 6) + (num1 >> 2)));
      int num4 = -1640531527;
      string s2 = @this.initialValue;
      int hashCode2;
      if (s2 == null)
        hashCode2 = 0;
      else
        hashCode2 = ((object) s2).GetHashCode();
      int num5 = num4 + (hashCode2 + ((num3 << 6) + (num3 >> 2)));
      int num6 = -1640531527;
      string s3 = @this.device;
      int hashCode3;
      if (s3 == null)
        hashCode3 = 0;
      else
        hashCode3 = ((object) s3).GetHashCode();
      int num7 = num6 + (hashCode3 + ((num5 << 6) + (num5 >> 2)));
      int num8 = -1640531527;
      string s4 = @this.constant;
      int hashCode4;
      if (s4 == null)
        hashCode4 = 0;
      else
        hashCode4 = ((object) s4).GetHashCode();
      int num9 = num8 + (hashCode4 + ((num7 << 6) + (num7 >> 2)));
      int num10 = -1640531527;
      string s5 = @this.dataType;
      int hashCode5;
      if (s5 == null)
        hashCode5 = 0;
      else
        hashCode5 = ((object) s5).GetHashCode();
      int num11 = num10 + (hashCode5 + ((num9 << 6) + (num9 >> 2)));
      int num12 = -1640531527;
      string s6 = @this.labelName;
      int hashCode6;
      if (s6 == null)
        hashCode6 = 0;
      else
        hashCode6 = ((object) s6).GetHashCode();
      int num13 = num12 + (hashCode6 + ((num11 << 6) + (num11 >> 2)));
      int num14 = -1640531527;
      string s7 = @this.labelClass;
      int hashCode7;
      if (s7 == null)
        hashCode7 = 0;
      else
        hashCode7 = ((object) s7).GetHashCode();
      return num14 + (hashCode7 + ((num13 << 6) + (num13 >> 2)));
    }
    /// <summary>
    /// n is an earlier comparison result. Only a positive n returns at once; zero or negative falls
    /// through to the field checks. Example: n = 3 returns 3, but n = -1 is ignored. The fields
    /// then decide in this order: head device name, point count, used count, label list.
    /// </summary>
    internal static int CompareIoModules(IqrIoModule @this, IqrIoModule obj, int n, Unit unitVar)
    {
      if (n > 0)
        return n;
      int num1;
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      num1 = string.CompareOrdinal(@this.headDeviceName, obj.headDeviceName);
      if (num1 < 0)
        return num1;
      if (num1 > 0)
        return num1;
      genericComparer = LanguagePrimitives.GenericComparer;
      int num2;
      int slot = @this.pointCount;
      int obj1 = obj.pointCount;
      // Turns the ordering of two ints into -1, 0 or 1 without subtracting, so nothing can
      // overflow. For example, slot = 5 and obj1 = 8 give 0 - 1 = -1.
      num2 = (slot > obj1 ? 1 : 0) - (slot < obj1 ? 1 : 0);
      if (num2 < 0)
        return num2;
      if (num2 > 0)
        return num2;
      genericComparer = LanguagePrimitives.GenericComparer;
      obj1 = @this.usedCount;
      int num3 = obj.usedCount;
      int num4 = ((obj1 > num3 ? 1 : 0) - (obj1 < num3 ? 1 : 0));
      if (num4 < 0)
        return num4;
      if (num4 > 0)
        return num4;
      genericComparer = LanguagePrimitives.GenericComparer;
      FSharpList<string> fsharpList1 = @this.labelList;
      FSharpList<string> fsharpList2 = obj.labelList;
      // The label lists are compared element by element with F#'s generic comparer. If one list is
      // a prefix of the other, the shorter one sorts first.
      return fsharpList1.CompareTo((object) fsharpList2, genericComparer);
    }
    /// <summary>
    /// Same order as CompareIoModules, but the caller's comparer is passed on to the label list
    /// comparison.
    /// </summary>
    internal static int CompareIoModulesWithComparer(IComparer comp, IqrIoModule @this, IqrIoModule objTemp, int n, Unit unitVar)
    {
      if (n > 0)
        return n;
      int num1 = string.CompareOrdinal(@this.headDeviceName, objTemp.headDeviceName);
      if (num1 < 0)
        return num1;
      if (num1 > 0)
        return num1;
      int num2;
      int slot = @this.pointCount;
      int obj1 = objTemp.pointCount;
      num2 = (slot > obj1 ? 1 : 0) - (slot < obj1 ? 1 : 0);
      if (num2 < 0)
        return num2;
      if (num2 > 0)
        return num2;
      obj1 = @this.usedCount;
      int num3 = objTemp.usedCount;
      int num4 = ((obj1 > num3 ? 1 : 0) - (obj1 < num3 ? 1 : 0));
      if (num4 < 0)
        return num4;
      if (num4 > 0)
        return num4;
      FSharpList<string> fsharpList1 = @this.labelList;
      FSharpList<string> fsharpList2 = objTemp.labelList;
      return fsharpList1.CompareTo((object) fsharpList2, comp);
    }
    /// <summary>
    /// Mixes fields in this order: JSON document, logical-unbound list, register-only list, I/O
    /// module list, then network, CPU, power supply and base names. The document and lists are
    /// hashed through comp. The strings use their own GetHashCode, and a null string counts as
    /// zero.
    /// </summary>
    internal static int GetModuleMapHash(IEqualityComparer comp, IqrModuleMap @this, Unit unitVar)
    {
      int num1 = 0;
      int num2 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, @this.jsonDocument) + ((num1 << 6) + (num1 >> 2)));
      int num3 = -1640531527 + (@this.logicalUnboundList.GetHashCode(comp) + ((num2 << 6) + (num2 >> 2)));
      int num4 = -1640531527 + (@this.registerOnlyList.GetHashCode(comp) + ((num3 << 6) + (num3 >> 2)));
      int num5 = -1640531527 + (@this.ioModuleList.GetHashCode(comp) + ((num4 << 6) + (num4 >> 2)));
      int num6 = -1640531527;
      string s1 = @this.networkName;
      int hashCode1;
      if (s1 == null)
        hashCode1 = 0;
      else
        hashCode1 = ((object) s1).GetHashCode();
      int num7 = num6 + (hashCode1 + ((num5 << 6) + (num5 >> 2)));
      int num8 = -1640531527;
      string s2 = @this.cpuName;
      int hashCode2;
      if (s2 == null)
        hashCode2 = 0;
      else
        hashCode2 = ((object) s2).GetHashCode();
      int num9 = num8 + (hashCode2 + ((num7 << 6) + (num7 >> 2)));
      int num10 = -1640531527;
      string s3 = @this.powerSupplyName;
      int hashCode3;
      if (s3 == null)
        hashCode3 = 0;
      else
        hashCode3 = ((object) s3).GetHashCode();
      int num11 = num10 + (hashCode3 + ((num9 << 6) + (num9 >> 2)));
      int num12 = -1640531527;
      string s4 = @this.baseName;
      int hashCode4;
      if (s4 == null)
        hashCode4 = 0;
      else
        hashCode4 = ((object) s4).GetHashCode();
      return num12 + (hashCode4 + ((num11 << 6) + (num11 >> 2)));
    }
    /// <summary>
    /// Checks base, power supply, CPU and network names first, then the I/O module, register-only
    /// and logical-unbound lists, and the JSON document last. It stops at the first difference.
    /// Static string.Equals treats two null names as equal.
    /// </summary>
    internal static bool ModuleMapEquals(IqrModuleMap @this, IqrModuleMap obj, IEqualityComparer comp, Unit unitVar)
    {
      if (string.Equals(@this.baseName, obj.baseName))
      {
        if (string.Equals(@this.powerSupplyName, obj.powerSupplyName))
        {
          if (string.Equals(@this.cpuName, obj.cpuName))
          {
            if (string.Equals(@this.networkName, obj.networkName))
            {
              FSharpList<IqrIoModule> fsharpList1 = @this.ioModuleList;
              FSharpList<IqrIoModule> fsharpList2 = obj.ioModuleList;
              if (((IStructuralEquatable) fsharpList1).Equals((object) fsharpList2, comp))
              {
                FSharpList<string> fsharpList3 = @this.registerOnlyList;
                FSharpList<string> fsharpList4 = obj.registerOnlyList;
                if (((IStructuralEquatable) fsharpList3).Equals((object) fsharpList4, comp))
                {
                  fsharpList3 = @this.logicalUnboundList;
                  fsharpList4 = obj.logicalUnboundList;
                  // The JSON document is compared only after all three lists match, so a cheaper
                  // mismatch earlier skips this structural comparison.
                  return ((IStructuralEquatable) fsharpList3).Equals((object) fsharpList4, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, @this.jsonDocument, obj.jsonDocument);
                }
              }
            }
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Runs once, before the class is first used, so every method and caller sees the same lists
    /// and compiled patterns.
    /// </summary>
    static RowComparers()
    {
      ColumnHeaders = FSharpList<string>.Cons("Class", FSharpList<string>.Cons("Label Name", FSharpList<string>.Cons("Data Type", FSharpList<string>.Cons("Constant", FSharpList<string>.Cons("Device", FSharpList<string>.Cons("Address", FSharpList<string>.Cons("Comment", FSharpList<string>.Empty)))))));
      CpuModels = FSharpList<string>.Cons("R04CPU", FSharpList<string>.Cons("R08CPU", FSharpList<string>.Cons("R16CPU", FSharpList<string>.Cons("R32CPU", FSharpList<string>.Cons("R120CPU", FSharpList<string>.Empty)))));
      InvariantFormat = CultureInfo.InvariantCulture;
      // The pattern is anchored at both ends and is case-sensitive, so lowercase input fails.
      // "SM400" splits into "SM" and "400", and "X1F" into "X" and "1F". Because hex digits
      // include B, "BB" is read as prefix B with digits "B".
      AddressPattern = new Regex("^(SM|SD|ZR|X|Y|M|D|W|B|R)([0-9A-F]+)$", RegexOptions.CultureInvariant);
      // Accepts "Y0A" as Y and "0A". It rejects "M10" even though AddressPattern accepts it.
      XyAddressPattern = new Regex("^([XY])([0-9A-F]+)$", RegexOptions.CultureInvariant);
    }
  }
}
