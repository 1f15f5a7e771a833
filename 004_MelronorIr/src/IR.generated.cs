/*
 * Declares two record types as sealed C# classes: PlantFeatures, which groups a schema string with
 * five lists of plant parts, and PlantProgram, which holds seventeen values including port, axis,
 * coupling, joint-order and sensor lists and an optional PlantFeatures. Each class gets its values
 * once, through its constructor, and exposes them only through read-only properties. Each also
 * provides equality, ordering and hashing, both with default semantics and with a comparer
 * supplied by the caller. PlantFeatures does most of this inline and passes only later comparison
 * and equality steps to PlantRecordSupport. PlantProgram passes most of that work to
 * PlantRecordSupport.
 */
namespace Melronor.Ir;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using global::System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>
/// The interface list lets this record be used by .NET collections and by F# structural equality
/// and comparison. The CompilationMapping attribute marks the class as an F# record, so F# code
/// sees these fields as record fields.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PlantFeatures : IEquatable<PlantFeatures>, IStructuralEquatable, IComparable<PlantFeatures>, IComparable, IStructuralComparable
{
  /// <summary>
  /// Fields are hidden from the debugger so only the properties appear there. They are internal and
  /// not readonly, so code elsewhere in the assembly could still assign them after construction.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string schema;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantPneumatic> pneumatics;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantConveyor> conveyors;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantSerialChain> chains;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantSyncGroup> syncGroups;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantFourBar> fourBars;

  /// <summary>
  /// The number in each CompilationMapping attribute is the field's position in the record, 0 to 5.
  /// It matches the order of the constructor's parameters.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Schema
  {
    [DebuggerNonUserCode]
    get
    {
      return this.schema;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public FSharpList<PlantPneumatic> Pneumatics
  {
    [DebuggerNonUserCode]
    get
    {
      return this.pneumatics;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public FSharpList<PlantConveyor> Conveyors
  {
    [DebuggerNonUserCode]
    get
    {
      return this.conveyors;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public FSharpList<PlantSerialChain> Chains
  {
    [DebuggerNonUserCode]
    get
    {
      return this.chains;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public FSharpList<PlantSyncGroup> SyncGroups
  {
    [DebuggerNonUserCode]
    get
    {
      return this.syncGroups;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public FSharpList<PlantFourBar> FourBars
  {
    [DebuggerNonUserCode]
    get
    {
      return this.fourBars;
    }
  }

  /// <summary>
  /// DynamicDependency keeps every field and property of this type when the constructor survives
  /// trimming, so reflection-based printing and serialization still find them. Arguments are stored
  /// as given; no null or content checks are made.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantFeatures))]
  public PlantFeatures(string schema, FSharpList<PlantPneumatic> pneumatics, FSharpList<PlantConveyor> conveyors, FSharpList<PlantSerialChain> chains, FSharpList<PlantSyncGroup> syncGroups, FSharpList<PlantFourBar> fourBars)
  {
    this.schema = schema;
    this.pneumatics = pneumatics;
    this.conveyors = conveyors;
    this.chains = chains;
    this.syncGroups = syncGroups;
    this.fourBars = fourBars;
  }

  public override string ToString()
  {
    // Formats with F# "%+A" structured printing, which walks the record and its nested lists
    // recursively.
    return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantFeatures, string>, Unit, string, string, PlantFeatures>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Orders by schema first and then by the pneumatics list, and leaves any later tie to
  /// PlantRecordSupport.CompareFeaturesRest. A null argument returns 1, so any instance sorts after
  /// null.
  /// </summary>
  public int CompareTo(PlantFeatures obj)
  {
    if (obj != null)
    {
      IComparer comparer = LanguagePrimitives.GenericComparer;
      // Ordinal comparison orders by UTF-16 code units and ignores culture, so "B" sorts before
      // "a".
      int schemaResult = string.CompareOrdinal(this.schema, obj.schema);

      if (schemaResult < 0)
      {
        return schemaResult;
      }
      else if (schemaResult > 0)
      {
        return schemaResult;
      }
      else
      {
        comparer = LanguagePrimitives.GenericComparer;
        // F# list comparison is lexicographic through GenericComparer: the first unequal element
        // decides, and a list that is a strict prefix sorts first. For example, [a] compared with
        // [a; b] is negative.
        int pneumaticsResult = this.pneumatics.CompareTo((object)obj.pneumatics, comparer);

        if (pneumaticsResult < 0)
        {
          return pneumaticsResult;
        }
        else if (pneumaticsResult > 0)
        {
          return pneumaticsResult;
        }
        else
        {
          return PlantRecordSupport.CompareFeaturesRest(this, obj, null);
        }
      }
    }
    else
    {
      return 1;
    }
  }

  public int CompareTo(object obj)
  {
    // The cast throws InvalidCastException for an object of any other type. A null argument casts
    // to null and so returns 1.
    return this.CompareTo((PlantFeatures)obj);
  }

  /// <summary>
  /// Structural comparison with the caller's comparer applied to the pneumatics list. Only schema
  /// and pneumatics are compared inline here.
  /// </summary>
  public int CompareTo(object obj, IComparer comp)
  {
    PlantFeatures other = (PlantFeatures)obj;
    if (other != null)
    {
      int schemaResult = string.CompareOrdinal(this.schema, other.schema);

      if (schemaResult < 0)
      {
        return schemaResult;
      }
      else if (schemaResult > 0)
      {
        return schemaResult;
      }
      else
      {
        int pneumaticsResult = this.pneumatics.CompareTo((object)other.pneumatics, comp);

        if (pneumaticsResult < 0)
        {
          return pneumaticsResult;
        }
        else
        {
          // A negative pneumatics result has already returned above, so the value passed here is
          // zero or positive, and the helper produces the final result.
          return PlantRecordSupport.CompareFeaturesRestWith(comp, this, other, pneumaticsResult, null);
        }
      }
    }
    else
    {
      return 1;
    }
  }

  /// <summary>
  /// Mixes the field hashes in reverse field order, fourBars first and schema last. Each step adds
  /// the constant, the field's hash, and the running hash shifted left 6 and arithmetically right
  /// 2.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp)
  {
    int hash = 0;
    // Starting from 0, the first step reduces to -1640531527 plus the fourBars hash, because both
    // shifts of 0 are 0.
    hash = -1640531527 + (this.fourBars.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (this.syncGroups.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (this.chains.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (this.conveyors.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (this.pneumatics.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    int seed = -1640531527;
    string schemaValue = this.schema;
    int schemaHash;

    // A null schema contributes 0 instead of throwing. Two records that differ only in null versus
    // a string whose hash happens to be 0 therefore collide.
    if (schemaValue == null)
    {
      schemaHash = 0;
    }
    else
    {
      schemaHash = schemaValue.GetHashCode();
    }

    hash = seed + (schemaHash + ((hash << 6) + (hash >> 2)));
    return hash;
  }

  /// <summary>
  /// Uses F# generic equality semantics for the nested lists, so hashing stays in step with F#
  /// structural equality.
  /// </summary>
  public sealed override int GetHashCode()
  {
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// All field comparison under the supplied comparer happens in
  /// PlantRecordSupport.EqualsFeaturesWith. This method passes its arguments through unchanged.
  /// </summary>
  public bool Equals(PlantFeatures obj, IEqualityComparer comp)
  {
    return PlantRecordSupport.EqualsFeaturesWith(this, obj, comp, null);
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    // A pattern match that fails for null or for any other type, so both cases give false without
    // throwing.
    if (obj is PlantFeatures other)
    {
      return this.Equals(other, comp);
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Checks fields in declaration order and stops at the first mismatch. The cheap schema check
  /// runs before any list is walked.
  /// </summary>
  public bool Equals(PlantFeatures obj)
  {
    if (obj != null)
    {
      // The static string.Equals is ordinal and accepts nulls: two nulls are equal, and null
      // against a string is not.
      if (string.Equals(this.schema, obj.schema))
      {
        // GenericEqualityERIntrinsic compares the lists element by element with F#
        // equivalence-relation semantics, so lists of equal length with equal elements match.
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantPneumatic>>(this.pneumatics, obj.pneumatics))
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantConveyor>>(this.conveyors, obj.conveyors))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantSerialChain>>(this.chains, obj.chains))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantSyncGroup>>(this.syncGroups, obj.syncGroups))
              {
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantFourBar>>(this.fourBars, obj.fourBars);
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  public sealed override bool Equals(object obj)
  {
    if (obj is PlantFeatures other)
    {
      return this.Equals(other);
    }
    else
    {
      return false;
    }
  }
}

/// <summary>
/// Same record pattern as PlantFeatures, with seventeen fields in CompilationMapping positions 0 to
/// 16. Most equality, ordering and hashing work is passed to PlantRecordSupport.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PlantProgram : IEquatable<PlantProgram>, IStructuralEquatable, IComparable<PlantProgram>, IComparable, IStructuralComparable
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string schema;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string compilerVersion;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string modelId;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string instanceId;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal long periodNs;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantPort> ports;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantAxis> axes;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantCoupling> couplings;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<string> jointOrder;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<PlantWindowSensor> sensors;

  /// <summary>
  /// Holds an F# option: None is represented by null, and Some wraps a PlantFeatures.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<PlantFeatures> features;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal int maxEventsPerStep;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string profileCanonicalJson;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string instanceCanonicalJson;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string modelSha256;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string instanceSha256;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string irSha256;

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public string Schema
  {
    [DebuggerNonUserCode]
    get
    {
      return this.schema;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public string CompilerVersion
  {
    [DebuggerNonUserCode]
    get
    {
      return this.compilerVersion;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public string ModelId
  {
    [DebuggerNonUserCode]
    get
    {
      return this.modelId;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public string InstanceId
  {
    [DebuggerNonUserCode]
    get
    {
      return this.instanceId;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public long PeriodNs
  {
    [DebuggerNonUserCode]
    get
    {
      return this.periodNs;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 5)]
  public FSharpList<PlantPort> Ports
  {
    [DebuggerNonUserCode]
    get
    {
      return this.ports;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 6)]
  public FSharpList<PlantAxis> Axes
  {
    [DebuggerNonUserCode]
    get
    {
      return this.axes;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 7)]
  public FSharpList<PlantCoupling> Couplings
  {
    [DebuggerNonUserCode]
    get
    {
      return this.couplings;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 8)]
  public FSharpList<string> JointOrder
  {
    [DebuggerNonUserCode]
    get
    {
      return this.jointOrder;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 9)]
  public FSharpList<PlantWindowSensor> Sensors
  {
    [DebuggerNonUserCode]
    get
    {
      return this.sensors;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 10)]
  public FSharpOption<PlantFeatures> Features
  {
    [DebuggerNonUserCode]
    get
    {
      return this.features;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 11)]
  public int MaxEventsPerStep
  {
    [DebuggerNonUserCode]
    get
    {
      return this.maxEventsPerStep;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 12)]
  public string ProfileCanonicalJson
  {
    [DebuggerNonUserCode]
    get
    {
      return this.profileCanonicalJson;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 13)]
  public string InstanceCanonicalJson
  {
    [DebuggerNonUserCode]
    get
    {
      return this.instanceCanonicalJson;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 14)]
  public string ModelSha256
  {
    [DebuggerNonUserCode]
    get
    {
      return this.modelSha256;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 15)]
  public string InstanceSha256
  {
    [DebuggerNonUserCode]
    get
    {
      return this.instanceSha256;
    }
  }

  [CompilationMapping(SourceConstructFlags.Field, 16)]
  public string IrSha256
  {
    [DebuggerNonUserCode]
    get
    {
      return this.irSha256;
    }
  }

  /// <summary>
  /// Stores all seventeen arguments as given, with no validation or normalisation; hashes, JSON
  /// text and counts are kept exactly as passed. DynamicDependency keeps the members available to
  /// reflection after trimming.
  /// </summary>
  [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantProgram))]
  public PlantProgram(string schema, string compilerVersion, string modelId, string instanceId, long periodNs, FSharpList<PlantPort> ports, FSharpList<PlantAxis> axes, FSharpList<PlantCoupling> couplings, FSharpList<string> jointOrder, FSharpList<PlantWindowSensor> sensors, FSharpOption<PlantFeatures> features, int maxEventsPerStep, string profileCanonicalJson, string instanceCanonicalJson, string modelSha256, string instanceSha256, string irSha256)
  {
    this.schema = schema;
    this.compilerVersion = compilerVersion;
    this.modelId = modelId;
    this.instanceId = instanceId;
    this.periodNs = periodNs;
    this.ports = ports;
    this.axes = axes;
    this.couplings = couplings;
    this.jointOrder = jointOrder;
    this.sensors = sensors;
    this.features = features;
    this.maxEventsPerStep = maxEventsPerStep;
    this.profileCanonicalJson = profileCanonicalJson;
    this.instanceCanonicalJson = instanceCanonicalJson;
    this.modelSha256 = modelSha256;
    this.instanceSha256 = instanceSha256;
    this.irSha256 = irSha256;
  }

  public override string ToString()
  {
    return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantProgram, string>, Unit, string, string, PlantProgram>("%+A")).Invoke(this);
  }

  public int CompareTo(PlantProgram obj)
  {
    // The whole ordering, including how a null argument is handled, is decided by
    // PlantRecordSupport.CompareProgram.
    return PlantRecordSupport.CompareProgram(this, obj, null);
  }

  public int CompareTo(object obj)
  {
    return this.CompareTo((PlantProgram)obj);
  }

  /// <summary>
  /// The cast throws InvalidCastException for a non-PlantProgram argument before the helper runs. A
  /// null argument reaches the helper as null.
  /// </summary>
  public int CompareTo(object obj, IComparer comp)
  {
    PlantProgram other = (PlantProgram)obj;

    // Both the uncast object and its typed view are passed, along with the caller's comparer.
    return PlantRecordSupport.CompareProgramWith(comp, this, obj, other, null);
  }

  public int GetHashCode(IEqualityComparer comp)
  {
    // All field mixing for the hash is done by PlantRecordSupport.HashProgram. GetHashCode() below
    // calls this with F# generic equality semantics.
    return PlantRecordSupport.HashProgram(comp, this, null);
  }

  public sealed override int GetHashCode()
  {
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Only null and schema are checked inline. Every other field is compared under the supplied
  /// comparer by EqualsProgramRestWith.
  /// </summary>
  public bool Equals(PlantProgram obj, IEqualityComparer comp)
  {
    if (obj != null)
    {
      if (string.Equals(this.schema, obj.schema))
      {
        return PlantRecordSupport.EqualsProgramRestWith(this, obj, comp, null);
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    if (obj is PlantProgram other)
    {
      return this.Equals(other, comp);
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Compares schema, compilerVersion, modelId, instanceId, periodNs, ports and axes inline, in
  /// that order, and returns false at the first mismatch.
  /// </summary>
  public bool Equals(PlantProgram obj)
  {
    if (obj != null)
    {
      if (string.Equals(this.schema, obj.schema))
      {
        if (string.Equals(this.compilerVersion, obj.compilerVersion))
        {
          if (string.Equals(this.modelId, obj.modelId))
          {
            if (string.Equals(this.instanceId, obj.instanceId))
            {
              // periodNs is a plain 64-bit integer comparison, with no tolerance.
              if (this.periodNs == obj.periodNs)
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantPort>>(this.ports, obj.ports))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<PlantAxis>>(this.axes, obj.axes))
                  {
                    // The remaining fields, couplings onward to irSha256, are compared in
                    // PlantRecordSupport.EqualsProgramRest. It is reached only once all the
                    // leading fields match.
                    return PlantRecordSupport.EqualsProgramRest(this, obj, null);
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }
    }
    else
    {
      return false;
    }
  }

  public sealed override bool Equals(object obj)
  {
    // Null or a different type fails the pattern and returns false. Otherwise the typed overload
    // above does the comparison.
    if (obj is PlantProgram other)
    {
      return this.Equals(other);
    }
    else
    {
      return false;
    }
  }
}
