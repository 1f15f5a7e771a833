/*
 * Holds two immutable option records, a carbon footprint record and a governance record that can
 * carry one, along with value equality, ordering, hashing and text formatting for both, plus four
 * small wrappers around string functions. Each record is filled once by its constructor and read
 * through getters, so no instance state changes after it is built. Comparison and equality check
 * the leading fields inline in a fixed order, stop at the first difference, and pass the rest to
 * helper methods on the enclosing engine class. The curried wrappers apply the first string
 * argument and wrap the partial function they get back, so the second argument finishes the call.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor;
using Melronor.Core;

namespace Melronor.Aas {
  public static partial class DppTraceabilityEngine {
    /// <summary>Optional PCF submodel: CO₂ components or explicit kg and methodology strings.</summary>
    public sealed partial class CarbonFootprintOptions : global::System.IEquatable<global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// The CompilationMapping index puts this property at position 4 in the record's field order.
      /// F# reflection, which the %+A printer in ToString relies on, reads these indexes, so
      /// renumbering them changes the field order those tools report.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public string PublicationDate
      {
        // DebuggerNonUserCode lets the debugger step over this getter and the others like it.
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return PublicationDateValue;
        }
      }

      /// <summary>
      /// Each ...Opt property holds an F# option. None is stored as null and Some wraps the value,
      /// so test it with the static FSharpOption&lt;T&gt;.get_IsSome or with pattern matching.
      /// Calling an instance member on None dereferences null.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public global::Microsoft.FSharp.Core.FSharpOption<double> ExplicitPcfCo2eqOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return ExplicitPcfCo2eqOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public global::Microsoft.FSharp.Core.FSharpOption<double> EnergyKwhOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return EnergyKwhOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public global::Microsoft.FSharp.Core.FSharpOption<double> MachinePowerKwOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return MachinePowerKwOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public global::Microsoft.FSharp.Core.FSharpOption<double> GridEmissionFactorKgPerKwhOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          // The getter reads GridEmissionFactorOptValue. The property name carries the KgPerKwh
          // suffix but the backing field does not, so search for both names when tracing this
          // value.
          return GridEmissionFactorOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 9)]
      public global::Microsoft.FSharp.Core.FSharpOption<double> MaterialCo2eqKgOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return MaterialCo2eqKgOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 10)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> ExplanatoryStatementOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return ExplanatoryStatementOptValue;
        }
      }

      /// <summary>
      /// DynamicDependency tells the .NET trimmer to keep every public and non-public field and
      /// property of this type whenever this constructor is kept. Reflection-based printing then
      /// still sees all fields in trimmed builds.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions))]
      public CarbonFootprintOptions(string calculationMethod, global::Microsoft.FSharp.Collections.FSharpList<string> lifeCyclePhases, string referenceImpactUnit, double quantityOfMeasure, string publicationDate, global::Microsoft.FSharp.Core.FSharpOption<double> explicitPcfCo2eqOpt, global::Microsoft.FSharp.Core.FSharpOption<double> energyKwhOpt, global::Microsoft.FSharp.Core.FSharpOption<double> machinePowerKwOpt, global::Microsoft.FSharp.Core.FSharpOption<double> gridEmissionFactorKgPerKwhOpt, global::Microsoft.FSharp.Core.FSharpOption<double> materialCo2eqKgOpt, global::Microsoft.FSharp.Core.FSharpOption<string> explanatoryStatementOpt) {
        // The constructor only assigns and checks no argument. Null strings, NaN quantities or a
        // null list are stored as given. A null LifeCyclePhases list throws NullReferenceException
        // later, when CompareTo or Equals(obj, comp) calls a method on it.
        CalculationMethod2 = calculationMethod;
        LifeCyclePhases2 = lifeCyclePhases;
        ReferenceImpactUnit2 = referenceImpactUnit;
        QuantityOfMeasure2 = quantityOfMeasure;
        PublicationDateValue = publicationDate;
        ExplicitPcfCo2eqOptValue = explicitPcfCo2eqOpt;
        EnergyKwhOptValue = energyKwhOpt;
        MachinePowerKwOptValue = machinePowerKwOpt;
        GridEmissionFactorOptValue = gridEmissionFactorKgPerKwhOpt;
        MaterialCo2eqKgOptValue = materialCo2eqKgOpt;
        ExplanatoryStatementOptValue = explanatoryStatementOpt;
      }

      /// <summary>
      /// Formats the whole record with F#'s %+A structured printer, which names each field and
      /// expands nested lists and options. The format object is built and applied to this record in
      /// a single expression.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders records field by field: CalculationMethod by ordinal character codes, then
      /// LifeCyclePhases element by element, then ReferenceImpactUnit. Only after those does the
      /// engine helper take over. Example: "ISO" against "PEF" compares 'I' (73) with 'P' (80) and
      /// returns a negative value at the first step, without reading the other fields.
      /// </summary>
      public int CompareTo(global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions obj) {
        // Null sorts before any instance. An instance against null gives 1, null against an
        // instance gives -1, and two nulls give 0.
        if (this != null) {
          if (obj != null) {
            int num;
            // F#'s generic comparer orders strings ordinally, so the phase list elements follow
            // the same rule as the plain string fields.
            global::System.Collections.IComparer gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // string.CompareOrdinal can return any negative or positive number, not just -1 or 1,
            // so callers must test only the sign. A null string sorts before any non-null string.
            num = string.CompareOrdinal(CalculationMethod2, obj.CalculationMethod2);
            if (num < 0) {
              return num;
            }

            if (num > 0) {
              return num;
            }

            gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            global::Microsoft.FSharp.Collections.FSharpList<string> value = LifeCyclePhases2;
            global::Microsoft.FSharp.Collections.FSharpList<string> obj2 = obj.LifeCyclePhases2;
            // F# lists compare element by element, and a list that is a prefix of the other sorts
            // first. Example: ["A1"] against ["A1"; "A3"] is negative.
            int num2 = value.CompareTo((object)obj2, gcomp);
            if (num2 < 0) {
              return num2;
            }

            if (num2 > 0) {
              return num2;
            }

            gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int num3 = string.CompareOrdinal(ReferenceImpactUnit2, obj.ReferenceImpactUnit2);
            // Only a negative result returns here. Zero and positive results both reach the
            // helper, which receives num3 as an argument along with both records.
            if (num3 < 0) {
              return num3;
            }

            return global::Melronor.Aas.DppTraceabilityEngine.CompareFootprintOptions(this, obj, num3, null);
          }

          // A present instance compared with null sorts after it.
          return 1;
        }

        if (obj != null) {
          return -1;
        }

        return 0;
      }

      /// <summary>
      /// The cast has no type test. A non-null argument of another type throws
      /// InvalidCastException. Null casts without error and reaches the branch that returns 1.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions)obj);
      }

      /// <summary>
      /// Uses the same field order as the typed CompareTo, but the supplied comparer, not F#'s
      /// default, orders the phase list. A custom IComparer can therefore change how the lists
      /// sort, while the string fields stay ordinal.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions a = (global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions)obj;
        if (this != null) {
          if ((global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions)obj != null) {
            int num = string.CompareOrdinal(CalculationMethod2, a.CalculationMethod2);
            if (num < 0) {
              return num;
            }

            if (num > 0) {
              return num;
            }

            global::Microsoft.FSharp.Collections.FSharpList<string> value = LifeCyclePhases2;
            global::Microsoft.FSharp.Collections.FSharpList<string> obj2 = a.LifeCyclePhases2;
            // comp is used only for the list here. The two string fields around it ignore it and
            // always compare ordinally.
            int num2 = value.CompareTo((object)obj2, comp);
            if (num2 < 0) {
              return num2;
            }

            if (num2 > 0) {
              return num2;
            }

            int num3 = string.CompareOrdinal(ReferenceImpactUnit2, a.ReferenceImpactUnit2);
            if (num3 < 0) {
              return num3;
            }

            // The caller's comparer is passed on, so the remaining fields are compared under the
            // same comparer as the list.
            return global::Melronor.Aas.DppTraceabilityEngine.CompareFootprintOptionsWith(comp, this, a, num3, null);
          }

          return 1;
        }

        if ((global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions)obj != null) {
          return -1;
        }

        return 0;
      }

      /// <summary>
      /// Hashing is delegated to the engine helper with the given comparer. A null receiver hashes
      /// to 0, matching the way two nulls compare as equal.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if (this != null) {
          return global::Melronor.Aas.DppTraceabilityEngine.HashFootprintOptions(comp, this, null);
        }

        return 0;
      }

      /// <summary>
      /// Calls the structural overload with F#'s default equality comparer. The parameterless hash
      /// therefore equals the comparer-based hash whenever that same comparer is passed in.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks CalculationMethod ordinally, then the phase list under comp, and returns false at
      /// the first mismatch. The remaining fields are left to EqualFootprintOptionsWith, which
      /// receives the same comparer.
      /// </summary>
      public bool Equals(global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions obj, global::System.Collections.IEqualityComparer comp) {
        if (this != null) {
          if (obj != null) {
            if (string.Equals(CalculationMethod2, obj.CalculationMethod2)) {
              global::Microsoft.FSharp.Collections.FSharpList<string> value = LifeCyclePhases2;
              global::Microsoft.FSharp.Collections.FSharpList<string> obj2 = obj.LifeCyclePhases2;
              if (value.Equals((object)obj2, comp)) {
                return global::Melronor.Aas.DppTraceabilityEngine.EqualFootprintOptionsWith(this, obj, comp, null);
              }

              return false;
            }

            return false;
          }

          return false;
        }

        // Reached only for a null receiver, and true exactly when obj is also null.
        return obj == null;
      }

      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        // The as-cast turns both null and an object of another type into false instead of
        // throwing, unlike CompareTo(object).
        global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions a = obj as global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions;
        if (a != null) {
          return Equals(a, comp);
        }

        return false;
      }

      /// <summary>
      /// This is the IEquatable path. It tests CalculationMethod, the phase list with F#'s
      /// structural equality, and ReferenceImpactUnit, stopping at the first mismatch before asking
      /// EqualFootprintOptions about the rest.
      /// </summary>
      public bool Equals(global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions obj) {
        if (this != null) {
          if (obj != null) {
            if (string.Equals(CalculationMethod2, obj.CalculationMethod2)) {
              // Two lists are equal only when they have the same length and equal strings at each
              // position, so ["A1"; "A3"] does not equal ["A3"; "A1"].
              if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(LifeCyclePhases2, obj.LifeCyclePhases2)) {
                if (string.Equals(ReferenceImpactUnit2, obj.ReferenceImpactUnit2)) {
                  return global::Melronor.Aas.DppTraceabilityEngine.EqualFootprintOptions(this, obj, null);
                }

                return false;
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return obj == null;
      }

      /// <summary>
      /// Overrides object.Equals with value semantics through the typed overload. Dictionary and
      /// HashSet therefore match records by content, together with the sealed GetHashCode override.
      /// </summary>
      public sealed override bool Equals(object obj) {
        global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions a = obj as global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions;
        if (a != null) {
          return Equals(a);
        }

        return false;
      }

    }

    /// <summary>DPP AAS submodel / governance selection.</summary>
    [System.Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class DppGovernanceOptions : global::System.IEquatable<global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// Every backing field is readonly and set only by the constructor, so an instance never
      /// changes. To vary one value, build a new record with all twelve arguments.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly string ManufacturerNameValue;
      /// <summary>
      /// The ...OptValue fields hold F# options, with None stored as null. Read them through the
      /// static IsSome test or pattern matching rather than instance members.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Core.FSharpOption<string> BpnManufacturerOptValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Core.FSharpOption<string> BpnFacilityOptValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Core.FSharpOption<string> ManufacturerPartIdOptValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Core.FSharpOption<string> CustomerPartIdOptValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Core.FSharpOption<string> DelegatedServiceProviderIdOptValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly string AccessPolicyModeValue;
      /// <summary>
      /// An F# list, where the empty list is a real object, not null. An empty allow list therefore
      /// compares and prints normally, while a null here throws when a list method is called on it.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Collections.FSharpList<string> AllowedReadBpnsValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly string IdentificationLinkBaseUrlValue;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Core.FSharpOption<string> ProductTokenFilterOptValue;
      /// <summary>
      /// A plain bool with no option wrapper, so it defaults to false when the caller passes false.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly bool IncludeEquipmentShellValue;
      /// <summary>
      /// Nests an optional CarbonFootprintOptions, where None (null) means no footprint record is
      /// attached.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions> CarbonFootprintOptValue;
      /// <summary>
      /// Index 0 starts this record's field order, which runs up to 11 for CarbonFootprintOpt. F#
      /// reflection and %+A printing list the fields in this order.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string ManufacturerName
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return ManufacturerNameValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> BpnManufacturerOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return BpnManufacturerOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> BpnFacilityOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return BpnFacilityOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> ManufacturerPartIdOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return ManufacturerPartIdOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> CustomerPartIdOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return CustomerPartIdOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> DelegatedServiceProviderIdOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return DelegatedServiceProviderIdOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public string AccessPolicyMode
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return AccessPolicyModeValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public global::Microsoft.FSharp.Collections.FSharpList<string> AllowedReadBpns
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return AllowedReadBpnsValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public string IdentificationLinkBaseUrl
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return IdentificationLinkBaseUrlValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 9)]
      public global::Microsoft.FSharp.Core.FSharpOption<string> ProductTokenFilterOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return ProductTokenFilterOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 10)]
      public bool IncludeEquipmentShell
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return IncludeEquipmentShellValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 11)]
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions> CarbonFootprintOpt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return CarbonFootprintOptValue;
        }
      }

      /// <summary>
      /// Stores all twelve values without checks. For example, accessPolicyMode and
      /// identificationLinkBaseUrl are kept as given, even when null or empty.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions))]
      public DppGovernanceOptions(string manufacturerName, global::Microsoft.FSharp.Core.FSharpOption<string> bpnManufacturerOpt, global::Microsoft.FSharp.Core.FSharpOption<string> bpnFacilityOpt, global::Microsoft.FSharp.Core.FSharpOption<string> manufacturerPartIdOpt, global::Microsoft.FSharp.Core.FSharpOption<string> customerPartIdOpt, global::Microsoft.FSharp.Core.FSharpOption<string> delegatedServiceProviderIdOpt, string accessPolicyMode, global::Microsoft.FSharp.Collections.FSharpList<string> allowedReadBpns, string identificationLinkBaseUrl, global::Microsoft.FSharp.Core.FSharpOption<string> productTokenFilterOpt, bool includeEquipmentShell, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Aas.DppTraceabilityEngine.CarbonFootprintOptions> carbonFootprintOpt) {
        ManufacturerNameValue = manufacturerName;
        BpnManufacturerOptValue = bpnManufacturerOpt;
        BpnFacilityOptValue = bpnFacilityOpt;
        ManufacturerPartIdOptValue = manufacturerPartIdOpt;
        CustomerPartIdOptValue = customerPartIdOpt;
        DelegatedServiceProviderIdOptValue = delegatedServiceProviderIdOpt;
        AccessPolicyModeValue = accessPolicyMode;
        AllowedReadBpnsValue = allowedReadBpns;
        IdentificationLinkBaseUrlValue = identificationLinkBaseUrl;
        ProductTokenFilterOptValue = productTokenFilterOpt;
        IncludeEquipmentShellValue = includeEquipmentShell;
        CarbonFootprintOptValue = carbonFootprintOpt;
      }

      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by ManufacturerName ordinally, then BpnManufacturerOpt, then BpnFacilityOpt, and
      /// passes everything else to CompareGovernanceOptionsChained. When the names tie, a record
      /// whose BpnManufacturerOpt is None sorts before one whose value is Some.
      /// </summary>
      public int CompareTo(global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions obj) {
        if (this != null) {
          if (obj != null) {
            int num;
            global::System.Collections.IComparer gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            num = string.CompareOrdinal(ManufacturerNameValue, obj.ManufacturerNameValue);
            if (num < 0) {
              return num;
            }

            if (num > 0) {
              return num;
            }

            // Options compare through F#'s generic comparer. None sorts before Some, and two Some
            // values compare their strings ordinally, so Some "A1" sorts before Some "A2".
            int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.BpnManufacturerOptValue, obj.BpnManufacturerOptValue);
            if (num2 < 0) {
              return num2;
            }

            if (num2 > 0) {
              return num2;
            }

            int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.BpnFacilityOptValue, obj.BpnFacilityOptValue);
            // As in the footprint record, only a negative result returns early. A zero or positive
            // num3 goes to the chained helper with both records.
            if (num3 < 0) {
              return num3;
            }

            return global::Melronor.Aas.DppTraceabilityEngine.CompareGovernanceOptionsChained(this, obj, num3, null);
          }

          // A present instance sorts after null.
          return 1;
        }

        if (obj != null) {
          return -1;
        }

        return 0;
      }

      /// <summary>
      /// The cast has no type test. A foreign type throws InvalidCastException, and null reaches
      /// the branch that returns 1.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions)obj);
      }

      /// <summary>
      /// The supplied comparer, not F#'s default, orders both BPN options and is passed on to the
      /// chained helper. ManufacturerName still compares ordinally.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions a = (global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions)obj;
        if (this != null) {
          if ((global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions)obj != null) {
            int num = string.CompareOrdinal(ManufacturerNameValue, a.ManufacturerNameValue);
            if (num < 0) {
              return num;
            }

            if (num > 0) {
              return num;
            }

            int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.BpnManufacturerOptValue, a.BpnManufacturerOptValue);
            if (num2 < 0) {
              return num2;
            }

            if (num2 > 0) {
              return num2;
            }

            int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.BpnFacilityOptValue, a.BpnFacilityOptValue);
            if (num3 < 0) {
              return num3;
            }

            return global::Melronor.Aas.DppTraceabilityEngine.CompareGovernanceOptionsChainedWith(comp, this, a, num3, null);
          }

          return 1;
        }

        if ((global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions)obj != null) {
          return -1;
        }

        return 0;
      }

      /// <summary>
      /// Field hashing is delegated to the engine helper with comp. A null receiver yields 0.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if (this != null) {
          return global::Melronor.Aas.DppTraceabilityEngine.HashGovernanceOptions(comp, this, null);
        }

        return 0;
      }

      /// <summary>
      /// Uses F#'s default equality comparer, so this hash agrees with GetHashCode(comp) when that
      /// comparer is passed in.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Tests ManufacturerName, both BPN options and ManufacturerPartIdOpt under comp in that
      /// order, returning false at the first mismatch. The remaining fields go to
      /// EqualGovernanceOptionsWith with the same comparer.
      /// </summary>
      public bool Equals(global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions obj, global::System.Collections.IEqualityComparer comp) {
        if (this != null) {
          if (obj != null) {
            if (string.Equals(ManufacturerNameValue, obj.ManufacturerNameValue)) {
              // Two None options are equal, None never equals Some, and two Some values are equal
              // when their strings match under comp.
              if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, BpnManufacturerOptValue, obj.BpnManufacturerOptValue)) {
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, BpnFacilityOptValue, obj.BpnFacilityOptValue)) {
                  if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, ManufacturerPartIdOptValue, obj.ManufacturerPartIdOptValue)) {
                    return global::Melronor.Aas.DppTraceabilityEngine.EqualGovernanceOptionsWith(this, obj, comp, null);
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

        return obj == null;
      }

      /// <summary>
      /// A null argument or an object of another type gives false here rather than throwing.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions a = obj as global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions;
        if (a != null) {
          return Equals(a, comp);
        }

        return false;
      }

      /// <summary>
      /// The IEquatable path tests only ManufacturerName and BpnManufacturerOpt itself, using F#'s
      /// structural equality on the option. It then hands the rest to EqualGovernanceOptions.
      /// </summary>
      public bool Equals(global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions obj) {
        if (this != null) {
          if (obj != null) {
            if (string.Equals(ManufacturerNameValue, obj.ManufacturerNameValue)) {
              if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(BpnManufacturerOptValue, obj.BpnManufacturerOptValue)) {
                return global::Melronor.Aas.DppTraceabilityEngine.EqualGovernanceOptions(this, obj, null);
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return obj == null;
      }

      /// <summary>
      /// Overrides object.Equals through the typed overload, so hashed collections match governance
      /// records by content.
      /// </summary>
      public sealed override bool Equals(object obj) {
        global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions a = obj as global::Melronor.Aas.DppTraceabilityEngine.DppGovernanceOptions;
        if (a != null) {
          return Equals(a);
        }

        return false;
      }

    }

    /// <summary>
    /// Wraps an F# string-to-string function and forwards each call unchanged, holding no state
    /// other than the wrapped function. Constructing it with null makes Invoke throw
    /// NullReferenceException.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DelegatingStringFunction : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DelegatingStringFunction(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
        this.InnerFunction = innerFunction;
      }

      /// <summary>
      /// Returns exactly what the wrapped function returns. For example, if the inner function
      /// upper-cases, "abc" yields "ABC".
      /// </summary>
      public override string Invoke(string input) {
        return InnerFunction.Invoke(input);
      }

    }

    /// <summary>
    /// Adapts a curried function of two strings. Invoking it with the first string produces a
    /// partial function, which is wrapped so that the second string completes the call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringFunction : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurriedFunction;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringFunction(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerCurriedFunction) {
        this.InnerCurriedFunction = innerCurriedFunction;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string input) {
        // Example: Invoke("a") calls the inner curried function on "a" once and wraps the result.
        // Invoking that wrapper with "b" returns the inner function's result for "a" and "b", and
        // the first step is not repeated for later second arguments.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> a = InnerCurriedFunction.Invoke(input);
        return new global::Melronor.Aas.DppTraceabilityEngine.DelegatingStringFunction(a);
      }

    }

    /// <summary>
    /// Forwards calls the same way as DelegatingStringFunction but is a separate type.
    /// CurriedStringFunctionAlt creates instances of it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DelegatingStringFunctionAlt : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunctionAlt;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DelegatingStringFunctionAlt(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunctionAlt) {
        this.InnerFunctionAlt = innerFunctionAlt;
      }

      public override string Invoke(string input) {
        // Passes input straight to the wrapped function and returns its result unchanged.
        return InnerFunctionAlt.Invoke(input);
      }

    }

    /// <summary>
    /// Mirrors CurriedStringFunction, except that the partial result is wrapped in
    /// DelegatingStringFunctionAlt instead.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringFunctionAlt : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurriedFunctionAlt;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStringFunctionAlt(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerCurriedFunctionAlt) {
        this.InnerCurriedFunctionAlt = innerCurriedFunctionAlt;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string input) {
        // Each outer call applies the inner curried function to input once and returns a fresh
        // wrapper around the partial function it produced.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> a = InnerCurriedFunctionAlt.Invoke(input);
        return new global::Melronor.Aas.DppTraceabilityEngine.DelegatingStringFunctionAlt(a);
      }
    }
  }
}
