/*
 * Defines two immutable record types: a bundle that carries generated export texts (L5X XML,
 * structured text, HMI tag CSV, a hash string) together with AOI and rung statistics, and an I/O
 * point that describes one tag, its slot, direction, data type and declared address. Each type
 * stores its constructor arguments in internal fields and exposes them through read-only
 * properties. Both implement structural equality, hashing and ordering. The bundle passes most of
 * that work to AddressValidation.BundleComparers2. The I/O point compares its own fields for
 * equality and calls AddressValidation.RockwellL5xHelpers for ordering and hashing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors
{
  namespace RockwellL5x
  {
    /// <summary>
    /// Immutable result record. No setters exist, so every value is fixed when the constructor
    /// runs, and a changed result needs a new instance.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class RockwellL5xAoiBundle : IEquatable<RockwellL5xAoiBundle>, IStructuralEquatable, IComparable<RockwellL5xAoiBundle>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string targetProfile;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string vendor;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string plcSeries;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string engineeringTool;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string programName;

      /// <summary>
      /// The list of AOI names is kept as an F# immutable list, so holders of the record can't add
      /// or remove names through it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<string> aoiNames;

      /// <summary>
      /// Stored separately from aoiNames, and the constructor does not check that it matches the
      /// list's length, so callers must keep the two consistent.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int aoiCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int aoiBodyRungCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int flatRungCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int minimizedRungCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int mainRllRungCount;

      /// <summary>
      /// Held as a double exactly as passed in. Nothing here derives it from the rung counts or
      /// limits its range.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double rungReductionPct;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int directPhysicalOutputWriteTags;

      /// <summary>
      /// The generated text artifacts and the hash below are held as plain strings. The record
      /// neither builds nor checks their contents.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string studio5000L5xXml;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string rockwellCompanionSt;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string factoryTalkHmiTagsCsv;

      /// <summary>
      /// The record does not compute this value from the other fields. It is only as accurate as
      /// whatever the caller supplied.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string sha256;

      /// <summary>
      /// The index in each CompilationMapping attribute gives the field's position in the record, 0
      /// through 16. Reflection-based F# tooling and %A printing rely on this order, so keep the
      /// indexes in sync with the constructor parameters.
      /// </summary>
      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string TargetProfile => targetProfile;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string Vendor => vendor;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string PlcSeries => plcSeries;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public string EngineeringTool => engineeringTool;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public string ProgramName => programName;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public FSharpList<string> AoiNames => aoiNames;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public int AoiCount => aoiCount;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public int AoiBodyRungCount => aoiBodyRungCount;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public int FlatRungCount => flatRungCount;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 9)]
      public int MinimizedRungCount => minimizedRungCount;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 10)]
      public int MainRllRungCount => mainRllRungCount;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 11)]
      public double RungReductionPct => rungReductionPct;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 12)]
      public int DirectPhysicalOutputWriteTags => directPhysicalOutputWriteTags;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 13)]
      public string Studio5000L5xXml => studio5000L5xXml;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 14)]
      public string RockwellCompanionSt => rockwellCompanionSt;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 15)]
      public string FactoryTalkHmiTagsCsv => factoryTalkHmiTagsCsv;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 16)]
      public string Sha256 => sha256;

      /// <summary>
      /// Tells the trimmer to keep all public and non-public fields and properties of this type, so
      /// reflection-based printing and comparison still find them after trimming.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields, typeof(RockwellL5xAoiBundle))]
      public RockwellL5xAoiBundle(string targetProfile, string vendor, string plcSeries, string engineeringTool, string programName, FSharpList<string> aoiNames, int aoiCount, int aoiBodyRungCount, int flatRungCount, int minimizedRungCount, int mainRllRungCount, double rungReductionPct, int directPhysicalOutputWriteTags, string studio5000L5xXml, string rockwellCompanionSt, string factoryTalkHmiTagsCsv, string sha256)
      {
        // Each argument is assigned unchanged, with no null, range or consistency checks, so
        // whatever the caller passes becomes the record's permanent state.
        this.targetProfile = targetProfile;
        this.vendor = vendor;
        this.plcSeries = plcSeries;
        this.engineeringTool = engineeringTool;
        this.programName = programName;
        this.aoiNames = aoiNames;
        this.aoiCount = aoiCount;
        this.aoiBodyRungCount = aoiBodyRungCount;
        this.flatRungCount = flatRungCount;
        this.minimizedRungCount = minimizedRungCount;
        this.mainRllRungCount = mainRllRungCount;
        this.rungReductionPct = rungReductionPct;
        this.directPhysicalOutputWriteTags = directPhysicalOutputWriteTags;
        this.studio5000L5xXml = studio5000L5xXml;
        this.rockwellCompanionSt = rockwellCompanionSt;
        this.factoryTalkHmiTagsCsv = factoryTalkHmiTagsCsv;
        this.sha256 = sha256;
      }

      public override string ToString()
      {
        // "%+A" is F# structured formatting, which prints the record with its field names. Its
        // output can be long because the XML, ST and CSV strings are printed in full.
        return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<RockwellL5xAoiBundle, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<RockwellL5xAoiBundle, string>, Unit, string, string, RockwellL5xAoiBundle>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Ordering is ordinal, starting with targetProfile. A null sorts before any instance, and
      /// two nulls compare equal.
      /// </summary>
      public int CompareTo(RockwellL5xAoiBundle obj)
      {
        if (this == null)
        {
          if (obj != null)
          {
            return -1;
          }

          return 0;
        }

        if (obj == null)
        {
          return 1;
        }

        int num;
        // CompareOrdinal compares UTF-16 code units and ignores culture, so "Z" sorts before "a"
        // (90 < 97).
        num = string.CompareOrdinal(targetProfile, obj.targetProfile);
        // A negative result is returned at once. A zero or positive result is passed on with both
        // records, so the helper decides the final order and any further fields.
        if (num < 0)
        {
          return num;
        }

        return AddressValidation.BundleComparers2.CompareBundleOrdered(this, obj, num, null);
      }

      /// <summary>
      /// The cast throws InvalidCastException when obj is not a bundle. A null obj casts to null
      /// and ends up on the "greater than null" path, which returns 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((RockwellL5xAoiBundle)obj);
      }

      /// <summary>
      /// Follows the same steps as the typed overload, but hands the supplied IComparer to the
      /// helper so callers can control how the remaining fields are compared.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        RockwellL5xAoiBundle rockwellL5xAoiBundle = (RockwellL5xAoiBundle)obj;
        if (this == null)
        {
          if ((RockwellL5xAoiBundle)obj != null)
          {
            return -1;
          }

          return 0;
        }

        if ((RockwellL5xAoiBundle)obj == null)
        {
          return 1;
        }

        int num;
        num = string.CompareOrdinal(targetProfile, rockwellL5xAoiBundle.targetProfile);
        if (num < 0)
        {
          return num;
        }

        return AddressValidation.BundleComparers2.CompareBundleOrderedWithComparer(comp, this, rockwellL5xAoiBundle, num, null);
      }

      /// <summary>
      /// A null instance hashes to 0. Otherwise the supplied comparer goes to the helper, which
      /// should stay consistent with EqualsBundleWithComparer so equal bundles get equal hashes.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          return AddressValidation.BundleComparers2.GetBundleHashCode(comp, this, null);
        }

        return 0;
      }

      public sealed override int GetHashCode()
      {
        // Uses F# generic structural equality semantics, matching the parameterless Equals
        // overload.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Any obj that is not this record type, including null, gives false without calling the
      /// helper.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        RockwellL5xAoiBundle rockwellL5xAoiBundle = this;
        RockwellL5xAoiBundle rockwellL5xAoiBundle2 = obj as RockwellL5xAoiBundle;
        if (rockwellL5xAoiBundle2 != null)
        {
          return rockwellL5xAoiBundle.Equals(rockwellL5xAoiBundle2, comp);
        }

        return false;
      }

      /// <summary>
      /// A null is equal only to another null. When both are present, the helper receives the
      /// comparer and decides equality field by field.
      /// </summary>
      public bool Equals(RockwellL5xAoiBundle obj, IEqualityComparer comp)
      {
        if (this == null)
        {
          return obj == null;
        }

        if (obj != null)
        {
          return AddressValidation.BundleComparers2.EqualsBundleWithComparer(this, obj, comp, null);
        }

        return false;
      }

      /// <summary>
      /// Same null handling as the comparer overload, but the helper is called without a comparer.
      /// </summary>
      public bool Equals(RockwellL5xAoiBundle obj)
      {
        if (this == null)
        {
          return obj == null;
        }

        if (obj != null)
        {
          return AddressValidation.BundleComparers2.EqualsBundle(this, obj, null);
        }

        return false;
      }

      /// <summary>
      /// A type test rather than a cast, so a foreign type returns false instead of throwing.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        RockwellL5xAoiBundle rockwellL5xAoiBundle = obj as RockwellL5xAoiBundle;
        if (rockwellL5xAoiBundle != null)
        {
          return Equals(rockwellL5xAoiBundle);
        }

        return false;
      }
    }

    /// <summary>
    /// Immutable description of one I/O tag. Equality checks all six fields in order, while
    /// ordering starts with tagName and calls a helper only to break ties.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class LogixIoPoint : IEquatable<LogixIoPoint>, IStructuralEquatable, IComparable<LogixIoPoint>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string tagName;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string point;

      /// <summary>
      /// The slot is held as an int with no range check. Equality compares it by value.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int slot;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string direction;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string dataType;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string declaredAddress;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string TagName => tagName;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string Point => point;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public int Slot => slot;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public string Direction => direction;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public string DataType => dataType;

      [DebuggerNonUserCode]
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public string DeclaredAddress => declaredAddress;

      /// <summary>
      /// Keeps the fields and properties from being trimmed, since ToString and the comparers read
      /// them through reflection.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields, typeof(LogixIoPoint))]
      public LogixIoPoint(string tagName, string point, int slot, string direction, string dataType, string declaredAddress)
      {
        this.tagName = tagName;
        this.point = point;
        this.slot = slot;
        this.direction = direction;
        this.dataType = dataType;
        this.declaredAddress = declaredAddress;
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<LogixIoPoint, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<LogixIoPoint, string>, Unit, string, string, LogixIoPoint>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Null sorts first, and two nulls compare equal.
      /// </summary>
      public int CompareTo(LogixIoPoint obj)
      {
        if (this == null)
        {
          if (obj != null)
          {
            return -1;
          }

          return 0;
        }

        if (obj == null)
        {
          return 1;
        }

        int num;
        // Ordinal and case-sensitive. For example, "Conveyor" and "conveyor" compare 'C' (67) with
        // 'c' (99), so the first sorts earlier and the helper is never reached.
        num = string.CompareOrdinal(tagName, obj.tagName);
        if (num < 0)
        {
          return num;
        }

        // Any nonzero result settles the order here. The helper runs only when both tag names are
        // ordinally identical.
        if (num > 0)
        {
          return num;
        }

        // Breaks ties between points that share a tag name, using the other fields as the helper
        // defines them.
        return AddressValidation.RockwellL5xHelpers.CompareLogixIoPoints(this, obj, null);
      }

      public int CompareTo(object obj)
      {
        return CompareTo((LogixIoPoint)obj);
      }

      /// <summary>
      /// Same flow as the typed overload. On a tie, though, the IComparer is not passed on, so a
      /// custom comparer does not change how LogixIoPoint values are ordered.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        LogixIoPoint logixIoPoint = (LogixIoPoint)obj;
        if (this == null)
        {
          if ((LogixIoPoint)obj != null)
          {
            return -1;
          }

          return 0;
        }

        if ((LogixIoPoint)obj == null)
        {
          return 1;
        }

        int num;
        num = string.CompareOrdinal(tagName, logixIoPoint.tagName);
        if (num < 0)
        {
          return num;
        }

        if (num > 0)
        {
          return num;
        }

        // Called only when the tag names are equal.
        return AddressValidation.RockwellL5xHelpers.CompareLogixIoPointsDirect(this, logixIoPoint, null);
      }

      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          // The hash comes from this record alone, and the supplied comparer is not used. It must
          // stay consistent with the field-by-field Equals below.
          return AddressValidation.RockwellL5xHelpers.GetLogixIoPointHash(this, null);
        }

        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        LogixIoPoint logixIoPoint = this;
        LogixIoPoint logixIoPoint2 = obj as LogixIoPoint;
        if (logixIoPoint2 != null)
        {
          return logixIoPoint.Equals(logixIoPoint2, comp);
        }

        return false;
      }

      /// <summary>
      /// The comparer argument plays no part here. Both Equals overloads run the same ordinal field
      /// checks and stop at the first mismatch.
      /// </summary>
      public bool Equals(LogixIoPoint obj, IEqualityComparer comp)
      {
        if (this == null)
        {
          return obj == null;
        }

        if (obj == null)
        {
          return false;
        }

        // string.Equals(string, string) is ordinal and case-sensitive and treats two nulls as
        // equal. So two points whose tagName is null can still be equal if their other fields
        // match.
        if (string.Equals(tagName, obj.tagName))
        {
          if (string.Equals(point, obj.point))
          {
            if (slot == obj.slot)
            {
              if (string.Equals(direction, obj.direction))
              {
                if (string.Equals(dataType, obj.dataType))
                {
                  return string.Equals(declaredAddress, obj.declaredAddress);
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

      /// <summary>
      /// Fields are checked in the order tagName, point, slot, direction, dataType,
      /// declaredAddress, and the first difference returns false. A point differing only in
      /// declaredAddress is therefore unequal.
      /// </summary>
      public bool Equals(LogixIoPoint obj)
      {
        if (this == null)
        {
          return obj == null;
        }

        if (obj == null)
        {
          return false;
        }

        if (string.Equals(tagName, obj.tagName))
        {
          if (string.Equals(point, obj.point))
          {
            if (slot == obj.slot)
            {
              if (string.Equals(direction, obj.direction))
              {
                if (string.Equals(dataType, obj.dataType))
                {
                  return string.Equals(declaredAddress, obj.declaredAddress);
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

      /// <summary>
      /// A null or a non-LogixIoPoint obj returns false rather than throwing.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        LogixIoPoint logixIoPoint = obj as LogixIoPoint;
        if (logixIoPoint != null)
        {
          return Equals(logixIoPoint);
        }

        return false;
      }
    }
  }
}
