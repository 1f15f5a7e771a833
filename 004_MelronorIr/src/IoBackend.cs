/*
 * Two data types for an IR are defined here, each with value-based equality, hashing and ordering.
 * IoBindingEntry groups seven strings: a work id, a qualified id, a sensor input address, an
 * actuator output address and three register addresses. IrBarrier is a closed set of seven tagged
 * instances, B0 to B6, that are ordered by tag. In both types the structural interface overloads
 * ignore the comparer they are given and forward to the typed Equals or CompareTo, so every path
 * gives the same answer.
 */
using System;
using System.Collections;
using System.Text;

namespace Melronor.Ir
{
  /// <summary>
  /// Nothing is validated, and any field may be null. Quote prints null as a bare word,
  /// CompareOrdinal sorts null before any string, the hash counts null as 0 and string.Equals
  /// treats two nulls as equal.
  /// </summary>
  [Serializable]
  public sealed class IoBindingEntry : IEquatable<IoBindingEntry>, IStructuralEquatable, IComparable<IoBindingEntry>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// These fields are internal and not readonly, so code in the same assembly can change them
    /// after construction. That changes the hash, so an entry must not be changed while it sits in
    /// a hashed collection.
    /// </summary>
    internal string _workId;
    internal string _qualifiedId;
    internal string _sensorInputAddress;
    internal string _actuatorOutputAddress;
    internal string _phaseRegisterAddress;
    internal string _tokenRootRegisterAddress;
    internal string _elapsedMsRegisterAddress;

    public IoBindingEntry(
      string workId,
      string qualifiedId,
      string sensorInputAddress,
      string actuatorOutputAddress,
      string phaseRegisterAddress,
      string tokenRootRegisterAddress,
      string elapsedMsRegisterAddress)
    {
      _workId = workId;
      _qualifiedId = qualifiedId;
      _sensorInputAddress = sensorInputAddress;
      _actuatorOutputAddress = actuatorOutputAddress;
      _phaseRegisterAddress = phaseRegisterAddress;
      _tokenRootRegisterAddress = tokenRootRegisterAddress;
      _elapsedMsRegisterAddress = elapsedMsRegisterAddress;
    }

    public string WorkId => _workId;
    public string QualifiedId => _qualifiedId;
    public string SensorInputAddress => _sensorInputAddress;
    public string ActuatorOutputAddress => _actuatorOutputAddress;
    public string PhaseRegisterAddress => _phaseRegisterAddress;
    public string TokenRootRegisterAddress => _tokenRootRegisterAddress;
    public string ElapsedMsRegisterAddress => _elapsedMsRegisterAddress;

    /// <summary>
    /// Quoting keeps a null field apart from a field whose text is null: the first prints as null
    /// and the second as "null".
    /// </summary>
    private static string Quote(string value)
    {
      return value == null ? "null" : "\"" + value + "\"";
    }

    /// <summary>
    /// Fields are printed in declaration order, one per line and separated by '\n', inside a single
    /// pair of braces.
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.Append("{ WorkId = ").Append(Quote(_workId)).Append('\n');
      sb.Append("  QualifiedId = ").Append(Quote(_qualifiedId)).Append('\n');
      sb.Append("  SensorInputAddress = ").Append(Quote(_sensorInputAddress)).Append('\n');
      sb.Append("  ActuatorOutputAddress = ").Append(Quote(_actuatorOutputAddress)).Append('\n');
      sb.Append("  PhaseRegisterAddress = ").Append(Quote(_phaseRegisterAddress)).Append('\n');
      sb.Append("  TokenRootRegisterAddress = ").Append(Quote(_tokenRootRegisterAddress)).Append('\n');
      sb.Append("  ElapsedMsRegisterAddress = ").Append(Quote(_elapsedMsRegisterAddress)).Append(" }");
      return sb.ToString();
    }

    /// <summary>
    /// Fields are compared in declaration order with ordinal comparison, and the first field that
    /// differs decides the result. For example, work ids "A" and "B" give a negative result
    /// whatever the other fields hold. A null argument returns 1, so null sorts before every entry.
    /// </summary>
    public int CompareTo(IoBindingEntry obj)
    {
      if (obj == null)
        return 1;

      int result = string.CompareOrdinal(_workId, obj._workId);
      if (result != 0) return result;
      result = string.CompareOrdinal(_qualifiedId, obj._qualifiedId);
      if (result != 0) return result;
      result = string.CompareOrdinal(_sensorInputAddress, obj._sensorInputAddress);
      if (result != 0) return result;
      result = string.CompareOrdinal(_actuatorOutputAddress, obj._actuatorOutputAddress);
      if (result != 0) return result;
      result = string.CompareOrdinal(_phaseRegisterAddress, obj._phaseRegisterAddress);
      if (result != 0) return result;
      result = string.CompareOrdinal(_tokenRootRegisterAddress, obj._tokenRootRegisterAddress);
      if (result != 0) return result;
      return string.CompareOrdinal(_elapsedMsRegisterAddress, obj._elapsedMsRegisterAddress);
    }

    public int CompareTo(object obj)
    {
      // A non-entry argument throws InvalidCastException. A null argument casts to null and
      // returns 1.
      return CompareTo((IoBindingEntry)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      return CompareTo((IoBindingEntry)obj);
    }

    /// <summary>
    /// Fields are folded from the last declared field to the first. At each step the field's hash
    /// is added to hash shifted left by 6 plus hash shifted right by 2, and then the fixed constant
    /// is added. Arithmetic wraps on overflow. Two entries that are equal under the ordinal Equals
    /// below always get the same hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = -1640531527 + ((_elapsedMsRegisterAddress?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_tokenRootRegisterAddress?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_phaseRegisterAddress?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_actuatorOutputAddress?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_sensorInputAddress?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_qualifiedId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((_workId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    public override int GetHashCode()
    {
      return GetHashCode(null);
    }

    public bool Equals(IoBindingEntry obj, IEqualityComparer comp)
    {
      // The comparer is ignored, matching GetHashCode(IEqualityComparer).
      return Equals(obj);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      return obj is IoBindingEntry other && Equals(other, comp);
    }

    /// <summary>
    /// All seven fields must match under ordinal string equality. Two entries whose same field is
    /// null count as equal on that field.
    /// </summary>
    public bool Equals(IoBindingEntry obj)
    {
      if (obj == null)
        return false;

      return string.Equals(_workId, obj._workId)
        && string.Equals(_qualifiedId, obj._qualifiedId)
        && string.Equals(_sensorInputAddress, obj._sensorInputAddress)
        && string.Equals(_actuatorOutputAddress, obj._actuatorOutputAddress)
        && string.Equals(_phaseRegisterAddress, obj._phaseRegisterAddress)
        && string.Equals(_tokenRootRegisterAddress, obj._tokenRootRegisterAddress)
        && string.Equals(_elapsedMsRegisterAddress, obj._elapsedMsRegisterAddress);
    }

    public override bool Equals(object obj)
    {
      return obj is IoBindingEntry other && Equals(other);
    }
  }

  /// <summary>
  /// Seven shared instances exist, with tags 0 to 6. The constructor is internal, so code in the
  /// same assembly can build further instances, possibly with other tags. Equality depends only on
  /// the tag, not on which instance is used.
  /// </summary>
  [Serializable]
  public sealed class IrBarrier : IEquatable<IrBarrier>, IStructuralEquatable, IComparable<IrBarrier>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// The array is indexed by tag, so its order must match the tags given to the static instances
    /// below.
    /// </summary>
    private static readonly string[] CaseNames =
    {
      "B0_InputSnapshot",
      "B1_Zone1_Zone2",
      "B2_Zone3_StateTimer",
      "B3_Zone4_CausalToken",
      "B4_Zone5_OutputGate",
      "B5_StateCommit",
      "B6_PhysicalOutputCommit"
    };

    internal readonly int _tag;

    internal static readonly IrBarrier _unique_B0_InputSnapshot = new IrBarrier(0);
    internal static readonly IrBarrier _unique_B1_Zone1_Zone2 = new IrBarrier(1);
    internal static readonly IrBarrier _unique_B2_Zone3_StateTimer = new IrBarrier(2);
    internal static readonly IrBarrier _unique_B3_Zone4_CausalToken = new IrBarrier(3);
    internal static readonly IrBarrier _unique_B4_Zone5_OutputGate = new IrBarrier(4);
    internal static readonly IrBarrier _unique_B5_StateCommit = new IrBarrier(5);
    internal static readonly IrBarrier _unique_B6_PhysicalOutputCommit = new IrBarrier(6);

    internal IrBarrier(int tag)
    {
      _tag = tag;
    }

    public static IrBarrier B0_InputSnapshot => _unique_B0_InputSnapshot;
    public bool IsB0_InputSnapshot => Tag == 0;

    public static IrBarrier B1_Zone1_Zone2 => _unique_B1_Zone1_Zone2;
    public bool IsB1_Zone1_Zone2 => Tag == 1;

    public static IrBarrier B2_Zone3_StateTimer => _unique_B2_Zone3_StateTimer;
    public bool IsB2_Zone3_StateTimer => Tag == 2;

    public static IrBarrier B3_Zone4_CausalToken => _unique_B3_Zone4_CausalToken;
    public bool IsB3_Zone4_CausalToken => Tag == 3;

    public static IrBarrier B4_Zone5_OutputGate => _unique_B4_Zone5_OutputGate;
    public bool IsB4_Zone5_OutputGate => Tag == 4;

    public static IrBarrier B5_StateCommit => _unique_B5_StateCommit;
    public bool IsB5_StateCommit => Tag == 5;

    public static IrBarrier B6_PhysicalOutputCommit => _unique_B6_PhysicalOutputCommit;
    public bool IsB6_PhysicalOutputCommit => Tag == 6;

    public int Tag => _tag;

    /// <summary>
    /// Tag 0 and any tag outside 1 to 6 return "B0" through the default branch. For example, tag 9
    /// gives Id "B0", but ToString gives "9".
    /// </summary>
    public string Id
    {
      get
      {
        switch (Tag)
        {
          case 1: return "B1";
          case 2: return "B2";
          case 3: return "B3";
          case 4: return "B4";
          case 5: return "B5";
          case 6: return "B6";
          default: return "B0";
        }
      }
    }

    public override string ToString()
    {
      // A tag outside the name table prints as its number instead of throwing.
      return _tag >= 0 && _tag < CaseNames.Length ? CaseNames[_tag] : _tag.ToString();
    }

    public int CompareTo(IrBarrier obj)
    {
      if (obj == null)
        return 1;
      // The result is the difference between the tags, so B1 compared with B4 gives -3. Callers
      // should rely only on the sign.
      return _tag == obj._tag ? 0 : _tag - obj._tag;
    }

    public int CompareTo(object obj)
    {
      return CompareTo((IrBarrier)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      return CompareTo((IrBarrier)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      // The tag itself is the hash, so the seven standard barriers hash to 0 through 6.
      return _tag;
    }

    public override int GetHashCode()
    {
      return GetHashCode(null);
    }

    public bool Equals(IrBarrier obj, IEqualityComparer comp)
    {
      return Equals(obj);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      return obj is IrBarrier other && Equals(other, comp);
    }

    public bool Equals(IrBarrier obj)
    {
      // Tags are compared instead of references, so a separately built instance with tag 2 equals
      // B2_Zone3_StateTimer.
      return obj != null && _tag == obj._tag;
    }

    public override bool Equals(object obj)
    {
      return obj is IrBarrier other && Equals(other);
    }
  }
}
