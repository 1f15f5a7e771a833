/*
 * Converts scalar values to and from little-endian byte arrays, choosing the width and the
 * conversion by the data size's tag. Tag 0 is a bit, 1 a byte, 2 a word, 3 a double word and 4 a
 * long word. The same file keeps a dual client's invoke counter and its read and write frame
 * counts. It also runs the first step of an output coil contention check, which filters,
 * de-duplicates and reads the addresses before handing over to ProbeOutputCoilContention. The size
 * and PLC series types are tag-only unions whose shared singleton instances are compared, hashed
 * and ordered by tag alone.
 */
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime
{
  public static partial class XgtFieldbus
  {
    /// <summary>
    /// Builds a new array of 1, 2, 4, 8 or 1 bytes for tags 1 to 4 and the bit default. Integers,
    /// reals and booleans are each converted by the rule of that width.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static byte[] encodeScalarBytes(XgtFieldbus.XgtDataSize sz, XgtFieldbus.XgtScalarValue v)
    {
      switch (sz.Tag)
      {
        // A byte keeps only the low 8 bits of an integer, so 300 becomes 44 and -1 becomes 255.
        case 1:
          if (v is XgtFieldbus.XgtScalarValue.XgtIntVal byteInt)
            return new byte[1] { (byte) (byteInt.Item & (int) byte.MaxValue) };
          // The real is first cast to int, which truncates toward zero, and then masked, so 3.7
          // becomes 3.
          if (v is XgtFieldbus.XgtScalarValue.XgtRealVal byteReal)
            return new byte[1] { (byte) ((int) byteReal.Item & (int) byte.MaxValue) };
          // Anything that is neither an integer nor a real is cast to the boolean case. A value of
          // another case makes this cast throw InvalidCastException.
          return new byte[1] { ((XgtFieldbus.XgtScalarValue.XgtBoolVal) v).Item ? (byte) 1 : (byte) 0 };
        case 2:
        {
          byte[] numArray = ArrayModule.ZeroCreate<byte>(2);
          short word;
          // Integers are clamped to the signed 16-bit range rather than wrapped, so 40000 is
          // written as 32767 and -40000 as -32768.
          if (v is XgtFieldbus.XgtScalarValue.XgtIntVal wordInt)
            word = (short) Math.Max((int) short.MinValue, Math.Min((int) short.MaxValue, wordInt.Item));
          else if (v is XgtFieldbus.XgtScalarValue.XgtRealVal wordReal)
            word = (short) MathF.Round(Math.Max((float) short.MinValue, Math.Min((float) short.MaxValue, wordReal.Item)));
          else
            word = ((XgtFieldbus.XgtScalarValue.XgtBoolVal) v).Item ? (short) 1 : (short) 0;
          // The low byte comes first, so 0x1234 is sent as 0x34, 0x12.
          BinaryPrimitives.WriteInt16LittleEndian(MemoryExtensions.AsSpan<byte>(numArray), word);
          return numArray;
        }
        // A real put into a double word keeps its IEEE 754 single-precision bit pattern rather
        // than its numeric value. For example, 1.0f becomes 0x3F800000 and is written as 00 00 80
        // 3F. Integers are written unchanged.
        case 3:
        {
          byte[] numArray = ArrayModule.ZeroCreate<byte>(4);
          int dword;
          if (v is XgtFieldbus.XgtScalarValue.XgtIntVal dwordInt)
            dword = dwordInt.Item;
          else if (v is XgtFieldbus.XgtScalarValue.XgtRealVal dwordReal)
            dword = BitConverter.SingleToInt32Bits(dwordReal.Item);
          else
            dword = ((XgtFieldbus.XgtScalarValue.XgtBoolVal) v).Item ? 1 : 0;
          BinaryPrimitives.WriteInt32LittleEndian(MemoryExtensions.AsSpan<byte>(numArray), dword);
          return numArray;
        }
        // An integer is sign-extended to 64 bits, so -1 fills all eight bytes with 0xFF. A real is
        // widened to double, and the double's bit pattern is written.
        case 4:
        {
          byte[] numArray = ArrayModule.ZeroCreate<byte>(8);
          long lword;
          if (v is XgtFieldbus.XgtScalarValue.XgtIntVal lwordInt)
            lword = (long) lwordInt.Item;
          else if (v is XgtFieldbus.XgtScalarValue.XgtRealVal lwordReal)
            lword = BitConverter.DoubleToInt64Bits((double) lwordReal.Item);
          else
            lword = ((XgtFieldbus.XgtScalarValue.XgtBoolVal) v).Item ? 1L : 0L;
          BinaryPrimitives.WriteInt64LittleEndian(MemoryExtensions.AsSpan<byte>(numArray), lword);
          return numArray;
        }
        // The bit case is the default branch. Any nonzero integer, or any real whose magnitude is
        // above 1e-6, encodes as 1, so 0.0000005 encodes as 0.
        default:
        {
          bool flag;
          if (v is XgtFieldbus.XgtScalarValue.XgtIntVal bitInt)
            flag = bitInt.Item != 0;
          else if (v is XgtFieldbus.XgtScalarValue.XgtRealVal bitReal)
            flag = Math.Abs(bitReal.Item) > 1E-06f;
          else
            flag = ((XgtFieldbus.XgtScalarValue.XgtBoolVal) v).Item;
          return new byte[1] { flag ? (byte) 1 : (byte) 0 };
        }
      }
    }

    /// <summary>
    /// Reverses encodeScalarBytes for the same size tag, with wantReal picking the real or the
    /// integer case of the result. An input too short for the width yields zero (false for a bit)
    /// instead of throwing. Bytes past the width are ignored.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static XgtFieldbus.XgtScalarValue decodeScalarBytes(XgtFieldbus.XgtDataSize sz, bool wantReal, byte[] raw)
    {
      switch (sz.Tag)
      {
        case 1:
        {
          // The byte is read unsigned, so 0xFF decodes to 255, never -1. A real request gets the
          // same number converted to float.
          int num1 = raw.Length > 0 ? (int) raw[0] : 0;
          if (wantReal)
            return XgtFieldbus.XgtScalarValue.NewXgtRealVal(num1);
          return XgtFieldbus.XgtScalarValue.NewXgtIntVal(num1);
        }
        case 2:
        {
          // The word is read signed, so FF FF decodes to -1. This matches the clamped signed
          // encoding.
          int num3 = raw.Length >= 2 ? (int) BinaryPrimitives.ReadInt16LittleEndian(MemoryExtensions.AsSpan<byte>(raw, 0, 2)) : 0;
          if (wantReal)
            return XgtFieldbus.XgtScalarValue.NewXgtRealVal(num3);
          return XgtFieldbus.XgtScalarValue.NewXgtIntVal(num3);
        }
        case 3:
          if (raw.Length < 4)
          {
            if (wantReal)
              return XgtFieldbus.XgtScalarValue.NewXgtRealVal(0.0f);
            return XgtFieldbus.XgtScalarValue.NewXgtIntVal(0);
          }
          if (wantReal)
          {
            // The four bytes are reinterpreted as float bits, which mirrors SingleToInt32Bits in
            // the encoder.
            int num5 = BinaryPrimitives.ReadInt32LittleEndian(MemoryExtensions.AsSpan<byte>(raw, 0, 4));
            return XgtFieldbus.XgtScalarValue.NewXgtRealVal(BitConverter.Int32BitsToSingle(num5));
          }
          return XgtFieldbus.XgtScalarValue.NewXgtIntVal(BinaryPrimitives.ReadInt32LittleEndian(MemoryExtensions.AsSpan<byte>(raw, 0, 4)));
        case 4:
          if (raw.Length < 8)
          {
            if (wantReal)
              return XgtFieldbus.XgtScalarValue.NewXgtRealVal(0.0f);
            return XgtFieldbus.XgtScalarValue.NewXgtIntVal(0);
          }
          if (wantReal)
          {
            long num5 = BinaryPrimitives.ReadInt64LittleEndian(MemoryExtensions.AsSpan<byte>(raw, 0, 8));
            // The eight bytes are read as a double and then narrowed to float, so precision beyond
            // single precision is lost.
            return XgtFieldbus.XgtScalarValue.NewXgtRealVal((float) BitConverter.Int64BitsToDouble(num5));
          }
          // Only the low 32 bits of the long are kept, so a value above int.MaxValue wraps. A
          // negative value written by the encoder's sign extension still comes back unchanged.
          return XgtFieldbus.XgtScalarValue.NewXgtIntVal((int) BinaryPrimitives.ReadInt64LittleEndian(MemoryExtensions.AsSpan<byte>(raw, 0, 8)));
        default:
        {
          bool flag;
          // Only bit 0 of the first byte counts, so 0x02 decodes to false and 0x03 to true.
          if (raw.Length > 0)
            flag = ((int) raw[0] & 1) != 0;
          else
            flag = false;
          return XgtFieldbus.XgtScalarValue.NewXgtBoolVal(flag);
        }
      }
    }

    /// <summary>
    /// Advances the client's 16-bit invoke counter and returns it. The value is masked to 16 bits
    /// on each call, so the counter cycles through 1 to 65535.
    /// </summary>
    internal static ushort NextInvokeCounter(XgtFieldbus.XgtDualClient @this, Unit unitVar0)
    {
      XgtFieldbus.XgtDualClient xgtDualClient1 = @this;
      XgtFieldbus.XgtDualClient xgtDualClient2 = xgtDualClient1;
      int num = (xgtDualClient2.invokeCounter + 1) & (int) ushort.MaxValue;
      xgtDualClient2.invokeCounter = num;
      // A wrap to zero is bumped to 1, so 65535 is followed by 1 and zero is never returned.
      if (num == 0)
        xgtDualClient1.invokeCounter = 1;
      return (ushort) xgtDualClient1.invokeCounter;
    }

    /// <summary>
    /// Adds one to the write frame count when isWrite is true, and to the read frame count
    /// otherwise.
    /// </summary>
    internal static void RecordFrameSent(XgtFieldbus.XgtDualClient @this, bool isWrite, Unit unitVar0)
    {
      XgtFieldbus.XgtDualClient xgtDualClient = @this;
      if (isWrite)
        xgtDualClient.writeFramesSent = xgtDualClient.writeFramesSent + 1L;
      else
        xgtDualClient.readFramesSent = xgtDualClient.readFramesSent + 1L;
    }

    /// <summary>
    /// Returns Ok with the contention items, or Error with the read's message. The client is not
    /// contacted when no address remains after filtering.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static FSharpResult<FSharpList<XgtFieldbus.XgtSlotContentionItem>, string> checkOutputCoilContention(XgtFieldbus.IXgtFieldbusClient client, FSharpList<XgtFieldbus.XgtResolvedAddress> addresses, int settleDelayMs)
    {
      // The filter runs first, then duplicates sharing the same selector key are dropped, so each
      // key is read and probed only once.
      FSharpList<XgtFieldbus.XgtResolvedAddress> list1 = ListModule.DistinctBy<XgtFieldbus.XgtResolvedAddress, string>(XgtFieldbus.AddressKeySelectors.Instance, ListModule.Filter<XgtFieldbus.XgtResolvedAddress>(XgtFieldbus.AddressFilters.Instance, addresses));
      // An empty F# list has a null tail, so this test catches the case where every address was
      // filtered out.
      if (list1.TailOrNull == null)
        return FSharpResult<FSharpList<XgtFieldbus.XgtSlotContentionItem>, string>.NewOk(FSharpList<XgtFieldbus.XgtSlotContentionItem>.Empty);
      // Each remaining address is paired with a flag from AddressTuplers so that ReadScalars can
      // take all of them in one call.
      Tuple<XgtFieldbus.XgtResolvedAddress, bool>[] array = ListModule.ToArray<Tuple<XgtFieldbus.XgtResolvedAddress, bool>>(ListModule.Map<XgtFieldbus.XgtResolvedAddress, Tuple<XgtFieldbus.XgtResolvedAddress, bool>>(XgtFieldbus.AddressTuplers.Instance, list1));
      FSharpResult<XgtFieldbus.XgtScalarValue[], string> fsharpResult1 = client.ReadScalars(array);
      FSharpResult<XgtFieldbus.XgtScalarValue[], string> fsharpResult2 = fsharpResult1;
      // A failed read stops the check at once and passes its error string through unchanged.
      if (fsharpResult2.Tag != 0)
        return FSharpResult<FSharpList<XgtFieldbus.XgtSlotContentionItem>, string>.NewError(fsharpResult1.ErrorValue);
      // The probe receives the same de-duplicated list, the settle delay and the successful read
      // result.
      FSharpResult<FSharpList<XgtFieldbus.XgtSlotContentionItem>, string> fsharpResult3 = XgtFieldbus.ProbeOutputCoilContention(client, settleDelayMs, list1, fsharpResult1, null);
      return fsharpResult3;
    }

    /// <summary>
    /// Data width selector used by the encoder and decoder. Its five cases carry no data, so each
    /// case exists as one shared instance.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class XgtDataSize : IEquatable<XgtFieldbus.XgtDataSize>, IStructuralEquatable, IComparable<XgtFieldbus.XgtDataSize>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// The case number, from 0 for a bit to 4 for a long word. It is the only state used by
      /// comparison, hashing and equality.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      /// <summary>
      /// The singleton instances returned by the case properties. Because of them, the same case
      /// always yields the same object.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly XgtFieldbus.XgtDataSize _unique_XgtBit = new XgtFieldbus.XgtDataSize(0);
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly XgtFieldbus.XgtDataSize _unique_XgtByte = new XgtFieldbus.XgtDataSize(1);
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly XgtFieldbus.XgtDataSize _unique_XgtWord = new XgtFieldbus.XgtDataSize(2);
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly XgtFieldbus.XgtDataSize _unique_XgtDWord = new XgtFieldbus.XgtDataSize(3);
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly XgtFieldbus.XgtDataSize _unique_XgtLWord = new XgtFieldbus.XgtDataSize(4);

      /// <summary>
      /// The constructor is internal, so code outside the assembly obtains sizes only through the
      /// static case properties.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(XgtFieldbus.XgtDataSize))]
      [DebuggerNonUserCode]
      internal XgtDataSize(int _tag) => this._tag = _tag;

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XgtFieldbus.XgtDataSize XgtBit
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get => XgtFieldbus.XgtDataSize._unique_XgtBit;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsXgtBit
      {
        [DebuggerNonUserCode] get => this.Tag == 0;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XgtFieldbus.XgtDataSize XgtByte
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get => XgtFieldbus.XgtDataSize._unique_XgtByte;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsXgtByte
      {
        [DebuggerNonUserCode] get => this.Tag == 1;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XgtFieldbus.XgtDataSize XgtWord
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)] [DebuggerNonUserCode] get => XgtFieldbus.XgtDataSize._unique_XgtWord;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsXgtWord
      {
        [DebuggerNonUserCode] get => this.Tag == 2;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XgtFieldbus.XgtDataSize XgtDWord
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)] [DebuggerNonUserCode] get => XgtFieldbus.XgtDataSize._unique_XgtDWord;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsXgtDWord
      {
        [DebuggerNonUserCode] get => this.Tag == 3;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XgtFieldbus.XgtDataSize XgtLWord
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)] [DebuggerNonUserCode] get => XgtFieldbus.XgtDataSize._unique_XgtLWord;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsXgtLWord
      {
        [DebuggerNonUserCode] get => this.Tag == 4;
      }

      /// <summary>
      /// This is the value that the switch statements in encodeScalarBytes and decodeScalarBytes
      /// branch on.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      public int Tag => this._tag;

      /// <summary>
      /// The debugger view uses F# structured formatting, which shows the case name, as ToString
      /// does.
      /// </summary>
      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XgtFieldbus.XgtDataSize, string>>(new PrintfFormat<FSharpFunc<XgtFieldbus.XgtDataSize, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XgtFieldbus.XgtDataSize, string>>(new PrintfFormat<FSharpFunc<XgtFieldbus.XgtDataSize, string>, Unit, string, string, XgtFieldbus.XgtDataSize>("%+A")).Invoke(this);

      /// <summary>
      /// Orders sizes by tag, so a bit sorts before a byte and a long word sorts last. A null
      /// argument sorts before any instance.
      /// </summary>
      public int CompareTo(XgtFieldbus.XgtDataSize obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int tag1 = this._tag;
            int tag2 = obj._tag;
            // The plain tag difference is returned, so comparing a long word with a bit gives 4,
            // not 1.
            return tag1 == tag2 ? 0 : tag1 - tag2;
          }
          return 1;
        }
        return obj != null ? -1 : 0;
      }

      /// <summary>
      /// The argument is cast directly, so an object of another type throws InvalidCastException
      /// rather than comparing unequal.
      /// </summary>
      public int CompareTo(object obj) => this.CompareTo((XgtFieldbus.XgtDataSize) obj);

      public int CompareTo(
      object obj,
      IComparer comp)
      {
        XgtFieldbus.XgtDataSize other = (XgtFieldbus.XgtDataSize) obj;
        if (this != null)
        {
          if (other != null)
          {
            int tag1 = this._tag;
            int tag2 = other._tag;
            return tag1 == tag2 ? 0 : tag1 - tag2;
          }
          return 1;
        }
        return other != null ? -1 : 0;
      }

      /// <summary>
      /// The hash is the tag itself, so equal sizes always hash alike.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) => this != null ? this._tag : 0;

      public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Two sizes are equal exactly when their tags match, and two nulls count as equal.
      /// </summary>
      public bool Equals(XgtFieldbus.XgtDataSize obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int tag1 = this._tag;
            int tag2 = obj._tag;
            return tag1 == tag2;
          }
        }
        else if (obj == null)
          return true;
        return false;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        XgtFieldbus.XgtDataSize xgtDataSize = this;
        return obj is XgtFieldbus.XgtDataSize y && xgtDataSize.Equals(y, comp);
      }

      public bool Equals(XgtFieldbus.XgtDataSize obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int tag1 = this._tag;
            int tag2 = obj._tag;
            return tag1 == tag2;
          }
        }
        else if (obj == null)
          return true;
        return false;
      }

      /// <summary>
      /// An object of any other type compares as not equal here rather than throwing.
      /// </summary>
      public sealed override bool Equals(object obj) => obj is XgtFieldbus.XgtDataSize y && this.Equals(y);
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed partial class XgtPlcSeries : IEquatable<XgtFieldbus.XgtPlcSeries>, IStructuralEquatable, IComparable<XgtFieldbus.XgtPlcSeries>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Tag-only union like XgtDataSize, with case 0 and case 1 held as the shared singletons
      /// below.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      /// <summary>
      /// Shared instance for tag 0, returned by XgiSeries.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly XgtFieldbus.XgtPlcSeries _unique_XgiSeries = new XgtFieldbus.XgtPlcSeries(0);
      /// <summary>
      /// Shared instance for tag 1.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly XgtFieldbus.XgtPlcSeries _unique_XgkSeries = new XgtFieldbus.XgtPlcSeries(1);

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(XgtFieldbus.XgtPlcSeries))]
      [DebuggerNonUserCode]
      internal XgtPlcSeries(int _tag) => this._tag = _tag;

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XgtFieldbus.XgtPlcSeries XgiSeries
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get => XgtFieldbus.XgtPlcSeries._unique_XgiSeries;
      }
    }
  }
}
