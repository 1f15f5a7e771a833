using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class XgtFieldbus
    {
        /// <summary>
        /// Result of probing one output coil for contention: its address, bit offset, the value it
        /// had, whether our write latched, whether the PLC ladder overwrote it, and whether it was
        /// restored to false afterwards. Order and hash come from the XgtFieldbus helpers.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class XgtSlotContentionItem : IEquatable<XgtSlotContentionItem>, IStructuralEquatable, IComparable<XgtSlotContentionItem>, IComparable, IStructuralComparable
        {
            internal string RawAddressText;
            internal string DeviceAreaText;
            internal int BitOffsetValue;
            internal bool InitialValueFlag;
            internal bool LatchedOnWriteFlag;
            internal bool ContendedByPlcLadderFlag;
            internal bool RestoredToFalseFlag;

            public XgtSlotContentionItem(string rawAddress, string deviceArea, int bitOffset, bool initialValue, bool latchedOnWrite, bool contendedByPlcLadder, bool restoredToFalse)
            {
                RawAddressText = rawAddress;
                DeviceAreaText = deviceArea;
                BitOffsetValue = bitOffset;
                InitialValueFlag = initialValue;
                LatchedOnWriteFlag = latchedOnWrite;
                ContendedByPlcLadderFlag = contendedByPlcLadder;
                RestoredToFalseFlag = restoredToFalse;
            }

            public string RawAddress => RawAddressText;
            public bool ContendedByPlcLadder => ContendedByPlcLadderFlag;

            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<XgtSlotContentionItem, string>, Unit, string, string, XgtSlotContentionItem>("%+A")).Invoke(this);

            public int CompareTo(XgtSlotContentionItem obj)
            {
                if (obj == null) return 1;
                int c = string.CompareOrdinal(RawAddressText, obj.RawAddressText);
                if (c != 0) return c;
                c = string.CompareOrdinal(DeviceAreaText, obj.DeviceAreaText);
                if (c != 0) return c;
                return CompareSlotContentionItems(this, obj);
            }

            public int CompareTo(object obj) => CompareTo((XgtSlotContentionItem)obj);

            public int CompareTo(object obj, IComparer comp)
            {
                XgtSlotContentionItem other = (XgtSlotContentionItem)obj;
                if (other == null) return 1;
                int c = string.CompareOrdinal(RawAddressText, other.RawAddressText);
                if (c != 0) return c;
                c = string.CompareOrdinal(DeviceAreaText, other.DeviceAreaText);
                if (c != 0) return c;
                return CompareSlotContentionItemsWith(this, other);
            }

            public int GetHashCode(IEqualityComparer comp) => HashSlotContentionItem(this);

            public override int GetHashCode() => HashSlotContentionItem(this);

            public bool Equals(XgtSlotContentionItem obj)
            {
                return obj != null && string.Equals(RawAddressText, obj.RawAddressText) && string.Equals(DeviceAreaText, obj.DeviceAreaText)
                    && BitOffsetValue == obj.BitOffsetValue && InitialValueFlag == obj.InitialValueFlag && LatchedOnWriteFlag == obj.LatchedOnWriteFlag
                    && ContendedByPlcLadderFlag == obj.ContendedByPlcLadderFlag && RestoredToFalseFlag == obj.RestoredToFalseFlag;
            }

            public bool Equals(object obj, IEqualityComparer comp) => obj is XgtSlotContentionItem other && Equals(other);

            public override bool Equals(object obj) => obj is XgtSlotContentionItem other && Equals(other);
        }
    }
}
