/*
 * Defines two tagged kinds of value that name the ends of a net, plus equality for a compile-unit
 * record. NetSink is a class with three cases: a pin on a part (part uid and port name), an
 * identifier (uid), or one shared open sink. NetSource is a struct with a stored tag: power rail,
 * identifier, or pin. Both order values first by case tag, then by integer uid using a sign-only
 * comparison, then by ordinal port name. Both hash by mixing a fixed constant with the case tag,
 * uid and port-name hash. CompileUnitSpec values are equal when their three text fields match
 * exactly.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia
{
  public static partial class TiaUserFbEmitter
  {
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal abstract partial class NetSink : IEquatable<TiaUserFbEmitter.NetSink>, IStructuralEquatable, IComparable<TiaUserFbEmitter.NetSink>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// The one open-sink instance; the OpenSink getter hands it out, so every open sink obtained
      /// there is the same reference.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly TiaUserFbEmitter.NetSink _unique_OpenSink = (TiaUserFbEmitter.NetSink) new TiaUserFbEmitter.NetSink._OpenSink();

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (TiaUserFbEmitter.NetSink))]
      [DebuggerNonUserCode]
      internal NetSink()
      {
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      internal static TiaUserFbEmitter.NetSink NewPinSink(int _partUid, string _portName)
      {
        return (TiaUserFbEmitter.NetSink) new TiaUserFbEmitter.NetSink.PinSink(_partUid, _portName);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsPinSink
      {
        [DebuggerNonUserCode] get
        {
          // Case tests are type tests on the nested subclass, so a value's case is fixed by the
          // object created and cannot change later.
          return (object) this is TiaUserFbEmitter.NetSink.PinSink;
        }
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      internal static TiaUserFbEmitter.NetSink NewIdentSink(int _identUid)
      {
        return (TiaUserFbEmitter.NetSink) new TiaUserFbEmitter.NetSink.IdentSink(_identUid);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsIdentSink
      {
        [DebuggerNonUserCode] get
        {
          return (object) this is TiaUserFbEmitter.NetSink.IdentSink;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static TiaUserFbEmitter.NetSink OpenSink
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2), DebuggerNonUserCode] get
        {
          return TiaUserFbEmitter.NetSink._unique_OpenSink;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsOpenSink
      {
        [DebuggerNonUserCode] get
        {
          return (object) this is TiaUserFbEmitter.NetSink._OpenSink;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int Tag
      {
        [DebuggerNonUserCode] get
        {
          // Tag is derived by type tests: open sink gives 2, identifier gives 1, and anything else
          // (the pin case) falls through to 0. This number drives ordering and hashing below.
          return !(this is TiaUserFbEmitter.NetSink._OpenSink) ? (!(this is TiaUserFbEmitter.NetSink.IdentSink) ? 0 : 1) : 2;
        }
      }

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        // Formats the value with F# structured printing for the DebuggerDisplay attribute on the
        // class.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TiaUserFbEmitter.NetSink, string>>(new PrintfFormat<FSharpFunc<TiaUserFbEmitter.NetSink, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString()
      {
        // Formats with F# %+A printing, so the output shows the case name and its fields.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TiaUserFbEmitter.NetSink, string>>(new PrintfFormat<FSharpFunc<TiaUserFbEmitter.NetSink, string>, Unit, string, string, TiaUserFbEmitter.NetSink>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders sinks by case first, then by payload. A null argument returns 1, so null sorts
      /// before every sink.
      /// </summary>
      public int CompareTo(TiaUserFbEmitter.NetSink obj)
      {
        if (obj == null)
          return 1;
        int tag1 = this.Tag;
        int tag2 = obj.Tag;
        // Different cases order by tag difference: a pin sink (0) against the open sink (2) gives
        // 0 - 2 = -2. This means every pin sinks sorts before every identifier sink, and both sort
        // before the open sink.
        if (tag1 != tag2)
          return tag1 - tag2;
        if (this is TiaUserFbEmitter.NetSink.PinSink pinSink)
        {
          // The tags are equal here, so the cast to the same case always succeeds.
          TiaUserFbEmitter.NetSink.PinSink otherPin = (TiaUserFbEmitter.NetSink.PinSink) obj;
          int partUid1 = pinSink._partUid;
          int partUid2 = otherPin._partUid;
          // Sign-only comparison gives -1, 0 or 1. Plain subtraction could overflow, for example
          // int.MinValue - 1.
          int num = (partUid1 > partUid2 ? 1 : 0) - (partUid1 < partUid2 ? 1 : 0);
          if (num < 0)
            return num;
          if (num > 0)
            return num;
          // Ordinal comparison is culture-independent, so sort order does not change with the
          // thread's culture.
          return string.CompareOrdinal(pinSink._portName, otherPin._portName);
        }
        if (this is TiaUserFbEmitter.NetSink.IdentSink identSink)
        {
          int identUid1 = identSink._identUid;
          int identUid2 = ((TiaUserFbEmitter.NetSink.IdentSink) obj)._identUid;
          return (identUid1 > identUid2 ? 1 : 0) - (identUid1 < identUid2 ? 1 : 0);
        }
        // Only the open sink reaches here, and it has no payload, so two open sinks compare equal.
        return 0;
      }

      public int CompareTo(object obj)
      {
        // A null argument casts to null and yields 1; a non-null object that is not a NetSink
        // throws InvalidCastException.
        return this.CompareTo((TiaUserFbEmitter.NetSink) obj);
      }

      /// <summary>
      /// Repeats the ordering of CompareTo(NetSink) step for step, so structural comparison and
      /// plain comparison sort sinks the same way.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        TiaUserFbEmitter.NetSink netSink = (TiaUserFbEmitter.NetSink) obj;
        if (netSink == null)
          return 1;
        int tag1 = this.Tag;
        int tag2 = netSink.Tag;
        if (tag1 != tag2)
          return tag1 - tag2;
        if (this is TiaUserFbEmitter.NetSink.PinSink pinSink)
        {
          TiaUserFbEmitter.NetSink.PinSink otherPin = (TiaUserFbEmitter.NetSink.PinSink) netSink;
          int partUid1 = pinSink._partUid;
          int partUid2 = otherPin._partUid;
          int num = (partUid1 > partUid2 ? 1 : 0) - (partUid1 < partUid2 ? 1 : 0);
          if (num < 0)
            return num;
          if (num > 0)
            return num;
          return string.CompareOrdinal(pinSink._portName, otherPin._portName);
        }
        if (this is TiaUserFbEmitter.NetSink.IdentSink identSink)
        {
          int identUid1 = identSink._identUid;
          int identUid2 = ((TiaUserFbEmitter.NetSink.IdentSink) netSink)._identUid;
          return (identUid1 > identUid2 ? 1 : 0) - (identUid1 < identUid2 ? 1 : 0);
        }
        return 0;
      }

      public int GetHashCode(IEqualityComparer comp)
      {
        if ((object) this == null)
          return 0;
        if (!(this is TiaUserFbEmitter.NetSink.PinSink))
        {
          if (this is TiaUserFbEmitter.NetSink.IdentSink)
          {
            TiaUserFbEmitter.NetSink.IdentSink netSink = this as TiaUserFbEmitter.NetSink.IdentSink;
            int num = 1;
            // Mixes the uid with tag 1 and the constant. For uid 5: 1 << 6 = 64 and 1 >> 2 = 0, so
            // the result is -1640531527 + 69 = -1640531458.
            return -1640531527 + (netSink._identUid + (num << 6) + (num >> 2));
          }
          TiaUserFbEmitter.NetSink netSink1 = this;
          // Reached only by the open sink, which hashes to its tag, 2.
          return !(netSink1 is TiaUserFbEmitter.NetSink._OpenSink) ? (!(netSink1 is TiaUserFbEmitter.NetSink.IdentSink) ? 0 : 1) : 2;
        }
        TiaUserFbEmitter.NetSink.PinSink pinSink = this as TiaUserFbEmitter.NetSink.PinSink;
        int num1 = 0;
        // The pin hash works in two rounds: the port-name hash is mixed with tag 0 and the
        // constant, and that result is shifted and mixed with the part uid. Arithmetic wraps on
        // overflow.
        int num2 = -1640531527;
        string portName = pinSink._portName;
        // string.GetHashCode is randomized per process on .NET Core and later, so pin hashes
        // differ between runs and should not be stored.
        int hashCode = portName == null ? 0 : ((object) portName).GetHashCode();
        int num3 = num2 + (hashCode + (num1 << 6) + (num1 >> 2));
        return -1640531527 + (pinSink._partUid + (num3 << 6) + (num3 >> 2));
      }

      public sealed override int GetHashCode()
      {
        // Sealed, so no case subclass can give a hash that disagrees with the structural one.
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    [Struct]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal struct NetSource : IEquatable<TiaUserFbEmitter.NetSource>, IStructuralEquatable, IComparable<TiaUserFbEmitter.NetSource>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// The fields hold the payload for whichever case _tag selects. _identUid is used only by tag
      /// 1, and _partUid and _portName only by tag 2; the unused ones stay 0 or null.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int _identUid;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int _partUid;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string _portName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int _tag;

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static TiaUserFbEmitter.NetSource PowerrailSrc
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0), DebuggerNonUserCode] get
        {
          // Each call makes a new value, but as a struct with no payload, every power-rail value
          // compares and hashes the same.
          return new TiaUserFbEmitter.NetSource(0);
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (TiaUserFbEmitter.NetSource))]
      [DebuggerNonUserCode]
      internal NetSource(int _tag)
      {
        // Unused payload fields are zeroed so every case starts from a clean slate. As a result,
        // default(NetSource) has tag 0 and behaves as a power-rail source.
        this._identUid = 0;
        this._partUid = 0;
        this._portName = null;
        this._tag = _tag;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsPowerrailSrc
      {
        [DebuggerNonUserCode] get
        {
          return this.Tag == 0;
        }
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      internal static TiaUserFbEmitter.NetSource NewIdentSrc(int _identUid)
      {
        // Starts from the tag constructor, then sets only the identifier payload.
        return new TiaUserFbEmitter.NetSource(1)
        {
          _identUid = _identUid
        };
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsIdentSrc
      {
        [DebuggerNonUserCode] get
        {
          return this.Tag == 1;
        }
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      internal static TiaUserFbEmitter.NetSource NewPinSrc(int _partUid, string _portName)
      {
        // The pin case keeps its part uid and port name; a null port name is allowed and hashes as
        // 0.
        return new TiaUserFbEmitter.NetSource(2)
        {
          _partUid = _partUid,
          _portName = _portName
        };
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsPinSrc
      {
        [DebuggerNonUserCode] get
        {
          return this.Tag == 2;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      internal int identUid
      {
        [DebuggerNonUserCode] get
        {
          // No case check is made: on a non-identifier source this returns 0 and does not fail.
          return this._identUid;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      internal int partUid
      {
        [DebuggerNonUserCode] get
        {
          // Likewise, this returns 0 for cases other than pin.
          return this._partUid;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
      [DebuggerNonUserCode]
      internal string portName
      {
        [DebuggerNonUserCode] get
        {
          // Returns null for cases other than pin.
          return this._portName;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int Tag
      {
        [DebuggerNonUserCode] get
        {
          return this._tag;
        }
      }

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TiaUserFbEmitter.NetSource, string>>(new PrintfFormat<FSharpFunc<TiaUserFbEmitter.NetSource, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TiaUserFbEmitter.NetSource, string>>(new PrintfFormat<FSharpFunc<TiaUserFbEmitter.NetSource, string>, Unit, string, string, TiaUserFbEmitter.NetSource>("%+A")).Invoke(this);
      }

      public int CompareTo(TiaUserFbEmitter.NetSource obj)
      {
        // Same ordering scheme as NetSink, except the tags run power rail 0, identifier 1, pin 2.
        // Because the value is a struct, there is no null case.
        int tag1 = this._tag;
        int tag2 = obj._tag;
        if (tag1 != tag2)
          return tag1 - tag2;
        switch (this.Tag)
        {
          case 0:
            // Power-rail sources carry no payload, so any two are equal.
            return 0;
          case 1:
            int identUid1 = this._identUid;
            int identUid2 = obj._identUid;
            return (identUid1 > identUid2 ? 1 : 0) - (identUid1 < identUid2 ? 1 : 0);
          default:
            int partUid1 = this._partUid;
            int partUid2 = obj._partUid;
            int num1 = (partUid1 > partUid2 ? 1 : 0) - (partUid1 < partUid2 ? 1 : 0);
            if (num1 < 0)
              return num1;
            if (num1 > 0)
              return num1;
            // Compares port names by ordinal, as NetSink does, so nulls sort first.
            return string.CompareOrdinal(this._portName, obj._portName);
        }
      }

      public int CompareTo(object obj)
      {
        // Unboxing null throws NullReferenceException, and unboxing another type throws
        // InvalidCastException.
        return this.CompareTo((TiaUserFbEmitter.NetSource) obj);
      }

      public int CompareTo(
        object obj,
        IComparer comp)
      {
        // Follows CompareTo(NetSource) exactly, so both entry points agree.
        TiaUserFbEmitter.NetSource netSource = (TiaUserFbEmitter.NetSource) obj;
        int tag1 = this._tag;
        int tag2 = netSource._tag;
        if (tag1 != tag2)
          return tag1 - tag2;
        switch (this.Tag)
        {
          case 0:
            return 0;
          case 1:
            int identUid1 = this._identUid;
            int identUid2 = netSource._identUid;
            return (identUid1 > identUid2 ? 1 : 0) - (identUid1 < identUid2 ? 1 : 0);
          default:
            int partUid1 = this._partUid;
            int partUid2 = netSource._partUid;
            int num = (partUid1 > partUid2 ? 1 : 0) - (partUid1 < partUid2 ? 1 : 0);
            if (num < 0)
              return num;
            if (num > 0)
              return num;
            return string.CompareOrdinal(this._portName, netSource._portName);
        }
      }

      public int GetHashCode(IEqualityComparer comp)
      {
        switch (this.Tag)
        {
          case 0:
            // Power rail always hashes to 0, matching its always-true equality.
            return 0;
          case 1:
            int num1 = 1;
            // Identifier uid 5 gives -1640531527 + 5 + 64 = -1640531458, the same as a NetSink
            // identifier with that uid, since both mix in tag 1.
            return -1640531527 + (this._identUid + (num1 << 6) + (num1 >> 2));
          default:
            // The pin case mixes tag 2 (2 << 6 = 128) with the port-name hash first, then mixes
            // the part uid with that.
            int num2 = 2;
            int num3 = -1640531527;
            string portName = this._portName;
            int hashCode = portName == null ? 0 : ((object) portName).GetHashCode();
            int num4 = num3 + (hashCode + (num2 << 6) + (num2 >> 2));
            return -1640531527 + (this._partUid + (num4 << 6) + (num4 >> 2));
        }
      }

      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      internal bool Equals(TiaUserFbEmitter.NetSource obj, IEqualityComparer comp)
      {
        int tag1 = this._tag;
        int tag2 = obj._tag;
        // A tag mismatch is unequal without looking at payload, which also keeps stale field
        // values from mattering.
        if (tag1 != tag2)
          return false;
        switch (this.Tag)
        {
          case 0:
            return true;
          case 1:
            return this._identUid == obj._identUid;
          default:
            // Static String.Equals is ordinal and treats two nulls as equal, matching
            // CompareOrdinal returning 0 for them.
            return this._partUid == obj._partUid && System.String.Equals(this._portName, obj._portName);
        }
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        // True only for a boxed NetSource; null or any other type is false.
        return obj is TiaUserFbEmitter.NetSource netSource && this.Equals(netSource, comp);
      }

      public bool Equals(TiaUserFbEmitter.NetSource obj)
      {
        int tag1 = this._tag;
        int tag2 = obj._tag;
        if (tag1 != tag2)
          return false;
        switch (this.Tag)
        {
          case 0:
            return true;
          case 1:
            return this._identUid == obj._identUid;
          default:
            return this._partUid == obj._partUid && System.String.Equals(this._portName, obj._portName);
        }
      }

      public override bool Equals(object obj)
      {
        // Unboxes only after the type test, so null or a foreign type returns false instead of
        // throwing.
        return obj is TiaUserFbEmitter.NetSource && this.Equals((TiaUserFbEmitter.NetSource) obj);
      }
    }

    internal sealed partial class CompileUnitSpec : IEquatable<TiaUserFbEmitter.CompileUnitSpec>, IStructuralEquatable, IComparable<TiaUserFbEmitter.CompileUnitSpec>, IComparable, IStructuralComparable
    {
      public bool Equals(TiaUserFbEmitter.CompileUnitSpec obj)
      {
        // Compares Title2, Header and Body with ordinal string equality, in that order, and stops
        // at the first mismatch. A null argument is unequal, and other members of the record are
        // not consulted.
        return !((object) this == null) ? !((object) obj == null) && System.String.Equals(this.Title2, obj.Title2) && System.String.Equals(this.Header, obj.Header) && System.String.Equals(this.Body, obj.Body) : (object) obj == null;
      }

      public sealed override bool Equals(object obj)
      {
        // A non-CompileUnitSpec or null argument fails the pattern test and returns false.
        return obj is TiaUserFbEmitter.CompileUnitSpec compileUnitSpec && this.Equals(compileUnitSpec);
      }
    }
  }
}
