/*
 * Defines two immutable record types: OperatorSystemLamps holds eleven flags and three integer
 * counters, and OperatorLamps groups lists of OperatorUnitLamp and OperatorApiLamp, one
 * OperatorSystemLamps, a four-flag tower tuple, string/ScalarValue pairs and fault strings. Both
 * expose their fields only through read-only properties and implement structural equality,
 * ordering and hashing. OperatorLamps compares, hashes and tests equality of its system field
 * through OperatorSystemLamps's own members, so the two types' rules are chained. For both types
 * the leading fields are checked inline and the remaining work is passed to static helpers on
 * ApiRequestFilters.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PlantFeatures;
namespace Melronor.Runtime
{
  /// <summary>
  /// Marked as an F# record, so instances are values: two objects with the same field contents are
  /// meant to be equal and hash alike. No member of this class writes a field after the
  /// constructor.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class OperatorSystemLamps : IEquatable<OperatorSystemLamps>, IStructuralEquatable, IComparable<OperatorSystemLamps>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool modeAuto;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool modeManual;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool ready;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool running;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool autoRun;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool atOrigin;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool estop;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool estopSwitch;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool alarm;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool alarmAcked;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool paused;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int prodCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int lastCtMs;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int scan;
    /// <summary>
    /// The number in each CompilationMapping attribute is the field's position in the record,
    /// matching the constructor's parameter order, so reordering properties or parameters must keep
    /// these indices in step.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public bool ModeAuto
    {
      [DebuggerNonUserCode]
      get
      {
        return modeAuto;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public bool ModeManual
    {
      [DebuggerNonUserCode]
      get
      {
        return modeManual;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public bool Ready
    {
      [DebuggerNonUserCode]
      get
      {
        return ready;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public bool Running
    {
      [DebuggerNonUserCode]
      get
      {
        return running;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public bool AutoRun
    {
      [DebuggerNonUserCode]
      get
      {
        return autoRun;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public bool AtOrigin
    {
      [DebuggerNonUserCode]
      get
      {
        return atOrigin;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public bool Estop
    {
      [DebuggerNonUserCode]
      get
      {
        return estop;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public bool EstopSwitch
    {
      [DebuggerNonUserCode]
      get
      {
        return estopSwitch;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public bool Alarm
    {
      [DebuggerNonUserCode]
      get
      {
        return alarm;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public bool AlarmAcked
    {
      [DebuggerNonUserCode]
      get
      {
        return alarmAcked;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public bool Paused
    {
      [DebuggerNonUserCode]
      get
      {
        return paused;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public int ProdCount
    {
      [DebuggerNonUserCode]
      get
      {
        return prodCount;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public int LastCtMs
    {
      [DebuggerNonUserCode]
      get
      {
        return lastCtMs;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public int Scan
    {
      [DebuggerNonUserCode]
      get
      {
        return scan;
      }
    }

    /// <summary>
    /// Stores all fourteen values as given, with no range checks, so negative counters are
    /// accepted. DynamicDependency keeps the fields and properties from being trimmed, since the
    /// %+A printer in ToString reaches them by reflection.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(OperatorSystemLamps))]
    public OperatorSystemLamps(bool modeAuto, bool modeManual, bool ready, bool running, bool autoRun, bool atOrigin, bool estop, bool estopSwitch, bool alarm, bool alarmAcked, bool paused, int prodCount, int lastCtMs, int scan)
    {
      this.modeAuto = modeAuto;
      this.modeManual = modeManual;
      this.ready = ready;
      this.running = running;
      this.autoRun = autoRun;
      this.atOrigin = atOrigin;
      this.estop = estop;
      this.estopSwitch = estopSwitch;
      this.alarm = alarm;
      this.alarmAcked = alarmAcked;
      this.paused = paused;
      this.prodCount = prodCount;
      this.lastCtMs = lastCtMs;
      this.scan = scan;
    }

    /// <summary>
    /// Formats the record with F#'s structured %+A printer, which lists each field by name.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<OperatorSystemLamps, string>, Unit, string, string, OperatorSystemLamps>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders first by modeAuto, then by modeManual, and passes ties to
    /// ApiRequestFilters.CompareSystemLampsGroups for the remaining fields. A null argument sorts
    /// before any instance, so x.CompareTo(null) returns 1.
    /// </summary>
    public int CompareTo(OperatorSystemLamps obj)
    {
      if (this == null)
      {
        return (obj == null) ? 0 : (-1);
      }
      if (obj == null)
      {
        return 1;
      }
      // Booleans are mapped to 0 and 1 before comparing, so false sorts before true: an instance
      // with modeAuto false compares less than one with modeAuto true, whatever the later fields
      // hold.
      int num = LanguagePrimitives.GenericComparer.Compare(modeAuto ? 1 : 0, obj.modeAuto ? 1 : 0);
      if (num < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      int num2 = LanguagePrimitives.GenericComparer.Compare(modeManual ? 1 : 0, obj.modeManual ? 1 : 0);
      if (num2 < 0)
      {
        return num2;
      }
      if (num2 > 0)
      {
        return num2;
      }
      return ApiRequestFilters.CompareSystemLampsGroups(this, obj, null);
    }

    /// <summary>
    /// A direct cast, so an argument of any other type throws InvalidCastException, while null
    /// passes through and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((OperatorSystemLamps)obj);
    }

    /// <summary>
    /// Comparer-driven ordering over the same leading fields. Here the bool difference is computed
    /// by subtraction, giving -1, 0 or 1.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      OperatorSystemLamps operatorSystemLamps = (OperatorSystemLamps)obj;
      if (this == null)
      {
        return ((object)operatorSystemLamps == null) ? 0 : (-1);
      }
      if ((object)operatorSystemLamps == null)
      {
        return 1;
      }
      // Example: modeAuto true here and false in the other gives 1 - 0 = 1, which is returned at
      // once without looking at later fields.
      int num = (modeAuto ? 1 : 0) - (operatorSystemLamps.modeAuto ? 1 : 0);
      if (num < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      // Only a negative modeManual difference returns here. A zero or positive difference is
      // passed on to CompareSystemLampsGroupsFrom, which receives it as its third argument.
      int num2 = (modeManual ? 1 : 0) - (operatorSystemLamps.modeManual ? 1 : 0);
      if (num2 < 0)
      {
        return num2;
      }
      return ApiRequestFilters.CompareSystemLampsGroupsFrom(this, operatorSystemLamps, num2, null);
    }

    /// <summary>
    /// The whole hash comes from ApiRequestFilters.HashSystemLamps. The comp argument is not
    /// forwarded, so every comparer gets the same hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
      {
        return 0;
      }
      return ApiRequestFilters.HashSystemLamps(this, null);
    }

    /// <summary>
    /// Uses F#'s generic equality comparer, so the parameterless and comparer forms of GetHashCode
    /// stay consistent.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks modeAuto, modeManual, ready, running and autoRun inline in that order and stops at
    /// the first mismatch, then asks EqualsSystemLampsPrimary about the rest. Two nulls count as
    /// equal.
    /// </summary>
    public bool Equals(OperatorSystemLamps obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (modeAuto == obj.modeAuto)
          {
            if (modeManual == obj.modeManual)
            {
              if (ready == obj.ready)
              {
                if (running == obj.running)
                {
                  if (autoRun == obj.autoRun)
                  {
                    return ApiRequestFilters.EqualsSystemLampsPrimary(this, obj, null);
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
      return (object)obj == null;
    }

    /// <summary>
    /// Any argument that is null or not an OperatorSystemLamps gives false rather than throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      OperatorSystemLamps operatorSystemLamps = obj as OperatorSystemLamps;
      if (operatorSystemLamps != null)
      {
        return Equals(operatorSystemLamps, comp);
      }
      return false;
    }

    /// <summary>
    /// Unlike the comparer overload, only four flags are checked inline before
    /// EqualsSystemLampsGroups decides the rest, so autoRun is left to that helper.
    /// </summary>
    public bool Equals(OperatorSystemLamps obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (modeAuto == obj.modeAuto)
          {
            if (modeManual == obj.modeManual)
            {
              if (ready == obj.ready)
              {
                if (running == obj.running)
                {
                  return ApiRequestFilters.EqualsSystemLampsGroups(this, obj, null);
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
      return (object)obj == null;
    }

    /// <summary>
    /// Returns false for null and for other types, and otherwise uses the typed Equals.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      OperatorSystemLamps operatorSystemLamps = obj as OperatorSystemLamps;
      if (operatorSystemLamps != null)
      {
        return Equals(operatorSystemLamps);
      }
      return false;
    }
  }

  /// <summary>
  /// Aggregate record holding lists of per-unit and per-API lamps, one system lamp record, the
  /// tower flags, named ScalarValue entries and fault strings. Equality, ordering and hashing walk
  /// every field, so all reference fields must be non-null.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class OperatorLamps : IEquatable<OperatorLamps>, IStructuralEquatable, IComparable<OperatorLamps>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<OperatorUnitLamp> units;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<OperatorApiLamp> apis;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal OperatorSystemLamps system;
    /// <summary>
    /// Four flags. Equality checks them item by item, and hashing folds all four into one value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Tuple<bool, bool, bool, bool> tower;
    /// <summary>
    /// Each entry pairs a string with a ScalarValue. List order counts for equality and comparison.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<Tuple<string, ScalarValue>> sensors;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> faults;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FSharpList<OperatorUnitLamp> Units
    {
      [DebuggerNonUserCode]
      get
      {
        return units;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpList<OperatorApiLamp> Apis
    {
      [DebuggerNonUserCode]
      get
      {
        return apis;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public OperatorSystemLamps System
    {
      [DebuggerNonUserCode]
      get
      {
        return system;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public Tuple<bool, bool, bool, bool> Tower
    {
      [DebuggerNonUserCode]
      get
      {
        return tower;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpList<Tuple<string, ScalarValue>> Sensors
    {
      [DebuggerNonUserCode]
      get
      {
        return sensors;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpList<string> Faults
    {
      [DebuggerNonUserCode]
      get
      {
        return faults;
      }
    }

    /// <summary>
    /// Keeps the given list and tuple references without checking for null. A null field would make
    /// GetHashCode and the comparer overloads throw NullReferenceException, because they call
    /// methods on these fields directly.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(OperatorLamps))]
    public OperatorLamps(FSharpList<OperatorUnitLamp> units, FSharpList<OperatorApiLamp> apis, OperatorSystemLamps system, Tuple<bool, bool, bool, bool> tower, FSharpList<Tuple<string, ScalarValue>> sensors, FSharpList<string> faults)
    {
      this.units = units;
      this.apis = apis;
      this.system = system;
      this.tower = tower;
      this.sensors = sensors;
      this.faults = faults;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<OperatorLamps, string>, Unit, string, string, OperatorLamps>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares units, then apis, then system, and lets ApiRequestFilters.CompareLamps order the
    /// remaining fields when those three tie.
    /// </summary>
    public int CompareTo(OperatorLamps obj)
    {
      if (this == null)
      {
        return (obj == null) ? 0 : (-1);
      }
      if (obj == null)
      {
        return 1;
      }
      // F# lists compare element by element and a shorter list that is a prefix of the other sorts
      // first, so [a] is less than [a; b].
      int num = LanguagePrimitives.GenericComparer.Compare(units, obj.units);
      if (num < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      int num2 = LanguagePrimitives.GenericComparer.Compare(apis, obj.apis);
      if (num2 < 0)
      {
        return num2;
      }
      if (num2 > 0)
      {
        return num2;
      }
      // This reaches OperatorSystemLamps's comparison, so the system order is decided by modeAuto
      // first.
      int num3 = LanguagePrimitives.GenericComparer.Compare(system, obj.system);
      if (num3 < 0)
      {
        return num3;
      }
      if (num3 > 0)
      {
        return num3;
      }
      return ApiRequestFilters.CompareLamps(this, obj, null);
    }

    /// <summary>
    /// Like the OperatorSystemLamps version, a wrong-typed argument throws InvalidCastException and
    /// null yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((OperatorLamps)obj);
    }

    /// <summary>
    /// Same field order as the typed CompareTo, but each field's own
    /// IStructuralComparable.CompareTo is called with comp, so a custom comparer reaches nested
    /// values.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      OperatorLamps operatorLamps = (OperatorLamps)obj;
      if (this == null)
      {
        return ((object)operatorLamps == null) ? 0 : (-1);
      }
      if ((object)operatorLamps == null)
      {
        return 1;
      }
      int num = units.CompareTo((object)operatorLamps.units, comp);
      if (num < 0)
      {
        return num;
      }
      if (num > 0)
      {
        return num;
      }
      int num2 = apis.CompareTo((object)operatorLamps.apis, comp);
      if (num2 < 0)
      {
        return num2;
      }
      if (num2 > 0)
      {
        return num2;
      }
      int num3 = system.CompareTo((object)operatorLamps.system, comp);
      if (num3 < 0)
      {
        return num3;
      }
      if (num3 > 0)
      {
        return num3;
      }
      // Once units, apis and system tie, the rest of the ordering goes to the helper, which also
      // gets comp.
      return ApiRequestFilters.CompareLampsWithComparer(comp, this, operatorLamps, null);
    }

    /// <summary>
    /// Combines fields in reverse order, faults first and units last. Each step computes h = C +
    /// (fieldHash + (h &lt;&lt; 6) + (h &gt;&gt; 2)) with the same constant C, so the result
    /// depends on field order and any change to that order changes every hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
      {
        return 0;
      }
      int hashCode = 0;
      // h starts at 0, so after this step it is simply C plus the faults hash.
      hashCode = -1640531527 + (faults.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
      hashCode = -1640531527 + (sensors.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
      // The tower flags are hashed inline instead of through Tuple.GetHashCode, and the result
      // feeds the same combining step.
      Tuple<bool, bool, bool, bool> tuple = tower;
      bool lamp1 = tuple.Item1;
      bool lamp2 = tuple.Item2;
      bool lamp3 = tuple.Item3;
      bool lamp4 = tuple.Item4;
      int hashCode2 = -1640531527;
      int first = lamp1 ? 1 : 0;
      // Example with tower (true, false, true, true): first = 1, num = 33 ^ 0 = 33, num2 = 33 * 33
      // = 1089, the third/fourth part is 33 ^ 1 = 32, and 1089 ^ 32 = 1121 is the tower's
      // contribution.
      int num = ((first << 5) + first) ^ (lamp2 ? 1 : 0);
      int num2 = (num << 5) + num;
      int third = lamp3 ? 1 : 0;
      hashCode = hashCode2 + ((num2 ^ (((third << 5) + third) ^ (lamp4 ? 1 : 0))) + ((hashCode << 6) + (hashCode >> 2)));
      // Calls OperatorSystemLamps.GetHashCode(comp), which ignores comp and defers to
      // HashSystemLamps.
      hashCode = -1640531527 + (system.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
      hashCode = -1640531527 + (apis.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
      // units is folded in last, and the sum is returned without a further step.
      return -1640531527 + (units.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Walks units, apis, system, tower, sensors and faults in that order and returns false at the
    /// first mismatch. Every field except tower is compared with comp passed down.
    /// </summary>
    public bool Equals(OperatorLamps obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (units.Equals((object)obj.units, comp))
          {
            if (apis.Equals((object)obj.apis, comp))
            {
              OperatorSystemLamps operatorSystemLamps = system;
              OperatorSystemLamps obj2 = obj.system;
              if (operatorSystemLamps.Equals(obj2, comp))
              {
                Tuple<bool, bool, bool, bool> tuple = tower;
                Tuple<bool, bool, bool, bool> tuple2 = obj.tower;
                bool left1 = tuple.Item1;
                bool left2 = tuple.Item2;
                bool left3 = tuple.Item3;
                bool left4 = tuple.Item4;
                bool item = tuple2.Item1;
                bool item2 = tuple2.Item2;
                bool item3 = tuple2.Item3;
                bool item4 = tuple2.Item4;
                bool flag;
                // All four tower flags must match. With the tuples (true, false, true, true) and
                // (true, false, true, false), only the fourth comparison fails and flag becomes
                // false.
                if (left1 == item && left2 == item2 && left3 == item3)
                {
                  flag = left4 == item4;
                }
                else
                {
                  flag = false;
                }
                if (flag)
                {
                  if (sensors.Equals((object)obj.sensors, comp))
                  {
                    FSharpList<string> x = faults;
                    FSharpList<string> y = obj.faults;
                    return x.Equals((object)y, comp);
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
      return (object)obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      OperatorLamps operatorLamps = obj as OperatorLamps;
      if (operatorLamps != null)
      {
        return Equals(operatorLamps, comp);
      }
      return false;
    }

    /// <summary>
    /// Uses F#'s equivalence-relation equality, in which NaN equals NaN, for all fields except
    /// system. The comparer overload instead hands comp down, so nested floating-point values can
    /// give different answers between the two overloads.
    /// </summary>
    public bool Equals(OperatorLamps obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(units, obj.units))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(apis, obj.apis))
            {
              // This calls the typed OperatorSystemLamps.Equals, which checks four flags inline
              // and not five like the comparer form.
              if (system.Equals(obj.system))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(tower, obj.tower))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(sensors, obj.sensors))
                  {
                    FSharpList<string> x = faults;
                    FSharpList<string> y = obj.faults;
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x, y);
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
      return (object)obj == null;
    }

    /// <summary>
    /// Null and other types give false. Otherwise the typed Equals decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      OperatorLamps operatorLamps = obj as OperatorLamps;
      if (operatorLamps != null)
      {
        return Equals(operatorLamps);
      }
      return false;
    }
  }
}
