/*
 * Exposes concept entries held in AasRepositoryHelpers.ConceptCatalog as internal static,
 * F#-mapped values on EquipmentLifecycleSubmodels. The concepts are named for maintenance titles,
 * types and intervals, safety notices, technicians, maintenance steps, spare parts and
 * remaining-useful-life predictions. Each getter forwards to exactly one catalog member and adds
 * no caching, checking or conversion, so whatever the catalog yields, including a thrown
 * exception, reaches the caller unchanged. Most concepts appear as a run of four accessors in
 * fixed order: a three-string tuple from the Label member, a three-string tuple from the
 * Description member, an optional string from the ValueType member and an optional string pair
 * from the Unit member. The estimated-duration concept instead ends with a plain string pair for
 * its unit symbol and an optional pair for its unit reference. The class keeps no state, so the
 * accessors can be read in any order.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
  /// <summary>
  /// SourceConstructFlags.Value in CompilationMapping marks the property as an F# module-level
  /// value, so F# code and F# reflection treat each accessor as a value binding rather than as a
  /// property with a getter. Dropping the attribute changes how F# callers and tools resolve these
  /// names. Every type and member is written with global:: so that a type called System, Microsoft
  /// or AasRepositoryHelpers declared inside Melronor.Aas cannot take over the lookup.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue001
  {
    get
    {
      // TripleValue001 is the Description entry of the maintenance-title concept and opens the
      // class, so the title run consists of this triple, OptionalText001 and OptionalPair001.
      // System.Tuple exposes Item1, Item2 and Item3 as read-only, so a caller cannot change the
      // catalog's strings through the tuple it receives.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTitleDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText001
  {
    get
    {
      // FSharpOption<string> stores None as a null reference, so when the catalog has no value
      // type for this concept the getter returns null. Test it with
      // FSharpOption<string>.get_IsSome or get_IsNone, which accept null; reading .Value or
      // calling an instance method on None throws NullReferenceException.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTitleValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair001
  {
    get
    {
      // The optional unit follows the same None-as-null rule. When it is Some, Value is a
      // two-string tuple passed on from MaintenanceTitleUnit with its items in the catalog's
      // order, untouched by this class.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTitleUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue002
  {
    get
    {
      // Accessors are numbered by concept position. For the nth concept, the Label triple is
      // TripleValue(2n−2), the Description triple is TripleValue(2n−1), the value type is
      // OptionalText n and the unit is OptionalPair n. Maintenance type is concept 2, giving
      // TripleValue002, TripleValue003, OptionalText002 and OptionalPair002. Step number is
      // concept 13, giving TripleValue024, TripleValue025, OptionalText013 and OptionalPair013.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTypeLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue003
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTypeDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText002
  {
    get
    {
      // The value type comes back as catalog text inside an option. This path does not parse it or
      // compare it against any list of allowed types, so its content is not checked on the way to
      // the caller.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTypeValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair002
  {
    get
    {
      // To compare two optional pairs when either may be None, use the static object.Equals(a, b).
      // With both None it sees null and null and returns true, while a.Equals(b) on a None
      // receiver throws. For two Some values, FSharpOption compares the contained tuples
      // structurally.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTypeUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue004
  {
    get
    {
      // Every read calls MaintenanceIntervalLabel again, and whether the catalog hands back the
      // same tuple instance each time is up to the catalog. Compare triples with Equals, which
      // checks the three strings item by item, rather than with ==, which on System.Tuple only
      // compares references: two reads of TripleValue004 may be == false yet Equals true.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceIntervalLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue005
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceIntervalDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText003
  {
    get
    {
      // OptionalText003 and OptionalPair003 belong to the interval concept itself (concept 3). The
      // interval's value and its unit are concepts 4 and 5, each with a full four-accessor run of
      // its own below.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceIntervalValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair003
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceIntervalUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue006
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.IntervalValueLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue007
  {
    get
    {
      // The interval-value run reads only IntervalValue members: TripleValue006 for the label,
      // TripleValue007 for the description, and OptionalText004 and OptionalPair004 for value type
      // and unit. A change to one concept's catalog entry therefore shows up in its own run and in
      // no neighbouring one.
      return global::AasRepositoryHelpers.ConceptCatalog.IntervalValueDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText004
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.IntervalValueValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair004
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.IntervalValueUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue008
  {
    get
    {
      // TripleValue008 labels the interval-unit concept itself, while OptionalPair005 below is
      // that concept's own Unit entry, read from IntervalUnitUnit. Swapping catalog members
      // between getters of the same type, such as two triples or two optional pairs, would still
      // compile but would return the wrong entry.
      return global::AasRepositoryHelpers.ConceptCatalog.IntervalUnitLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue009
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.IntervalUnitDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText005
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.IntervalUnitValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair005
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.IntervalUnitUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue010
  {
    get
    {
      // No getter in this class catches exceptions. If evaluating SafetyNoticeLabel throws, the
      // exception reaches whoever reads TripleValue010, at the point of that read.
      return global::AasRepositoryHelpers.ConceptCatalog.SafetyNoticeLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue011
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.SafetyNoticeDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText006
  {
    get
    {
      // internal limits these accessors to this assembly and to any assembly it names as a friend.
      // Code outside sees neither the properties nor, through them, the catalog entries they
      // return.
      return global::AasRepositoryHelpers.ConceptCatalog.SafetyNoticeValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair006
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.SafetyNoticeUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue012
  {
    get
    {
      // MaintenanceTechniciansLabel, read here, and MaintenanceTechnicianLabel, read by
      // TripleValue014, differ only by one letter and share the type Tuple<string, string,
      // string>, so exchanging them would compile silently. The list concept is number 7 and the
      // single-technician concept is number 8.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTechniciansLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue013
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTechniciansDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText007
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTechniciansValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair007
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTechniciansUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue014
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTechnicianLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue015
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTechnicianDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText008
  {
    get
    {
      // The class declares no fields and each getter only reads, so concurrent reads bring no
      // shared mutable state from this class. Any behaviour under threads comes from the catalog
      // members themselves.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTechnicianValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair008
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceTechnicianUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue016
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.QualificationLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue017
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.QualificationDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText009
  {
    get
    {
      // When converting to a nullable string in C#, read OptionalText009 once into a local and
      // then test it. Writing FSharpOption<string>.get_IsSome(OptionalText009) ?
      // OptionalText009.Value : null calls QualificationValueType twice, and nothing here makes
      // both calls return the same instance.
      return global::AasRepositoryHelpers.ConceptCatalog.QualificationValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair009
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.QualificationUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue018
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RequiredTechnicianCountLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue019
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RequiredTechnicianCountDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText010
  {
    get
    {
      // RequiredTechnicianCountValueType is returned as an option of text, not as a number or a
      // .NET Type. The count itself never passes through this class, only the value-type entry of
      // the concept.
      return global::AasRepositoryHelpers.ConceptCatalog.RequiredTechnicianCountValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair010
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RequiredTechnicianCountUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue020
  {
    get
    {
      // EquipmentLifecycleSubmodels is partial, so every part shares one static type. A name such
      // as TripleValue020 declared again in another part would be a duplicate-member compile
      // error, and a rename here must be matched wherever other parts or F# code refer to it.
      return global::AasRepositoryHelpers.ConceptCatalog.ListMaintenanceStepsLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue021
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.ListMaintenanceStepsDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText011
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.ListMaintenanceStepsValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair011
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.ListMaintenanceStepsUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue022
  {
    get
    {
      // The maintenance-step concept, number 12, maps to TripleValue022, TripleValue023,
      // OptionalText012 and OptionalPair012. It follows the step-list concept (11) in the same way
      // the single technician follows the technician list.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceStepLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue023
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceStepDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText012
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceStepValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair012
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceStepUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue024
  {
    get
    {
      // Step number is concept 13: 2×13−2 = 24 for this label and 2×13−1 = 25 for the description.
      // Like every other value type here, its ValueType entry stays an option and is not turned
      // into an integer by this class.
      return global::AasRepositoryHelpers.ConceptCatalog.StepNumberLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue025
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.StepNumberDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText013
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.StepNumberValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair013
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.StepNumberUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue026
  {
    get
    {
      // Step title, concept 14, occupies TripleValue026 and TripleValue027 with OptionalText014
      // and OptionalPair014. None of these accessors depends on the step-number accessors, so
      // either run can be read first.
      return global::AasRepositoryHelpers.ConceptCatalog.StepTitleLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue027
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.StepTitleDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText014
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.StepTitleValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair014
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.StepTitleUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue028
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.StepDescriptionLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue029
  {
    get
    {
      // StepDescriptionDescription is the Description entry of the step-description concept,
      // formed from the concept name plus the usual Description suffix. TripleValue028 above is
      // the Label entry of the same concept. Renaming it to drop the repeated word would break the
      // suffix pattern every other concept follows.
      return global::AasRepositoryHelpers.ConceptCatalog.StepDescriptionDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText015
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.StepDescriptionValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair015
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.StepDescriptionUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue030
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.TargetWorkRefLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue031
  {
    get
    {
      // Target work reference is concept 16: TripleValue030 and 031, OptionalText016 and
      // OptionalPair016. Its unit, like the others, is an option, so when the catalog gives it no
      // unit the getter yields None, which is null in C#.
      return global::AasRepositoryHelpers.ConceptCatalog.TargetWorkRefDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText016
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.TargetWorkRefValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair016
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.TargetWorkRefUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue032
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.SafetyLockoutRequiredLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue033
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.SafetyLockoutRequiredDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText017
  {
    get
    {
      // SafetyLockoutRequiredValueType only carries the concept's value-type entry. No lockout
      // condition is evaluated or enforced anywhere in this class, since every getter just returns
      // catalog data.
      return global::AasRepositoryHelpers.ConceptCatalog.SafetyLockoutRequiredValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair017
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.SafetyLockoutRequiredUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue034
  {
    get
    {
      // Estimated duration is concept 18 (TripleValue034 and 035, OptionalText018). It is the only
      // concept here that splits its unit into two accessors, PairValue071 and OptionalPair018,
      // instead of one optional Unit pair.
      return global::AasRepositoryHelpers.ConceptCatalog.EstimatedDurationMinutesLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue035
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.EstimatedDurationMinutesDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText018
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.EstimatedDurationMinutesValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string> PairValue071
  {
    get
    {
      // PairValue071 is a plain Tuple<string, string>, not an option, so callers reach Item1 and
      // Item2 without a Some/None test. Its numeric suffix does not follow the concept numbering
      // used by the other names.
      return global::AasRepositoryHelpers.ConceptCatalog.EstimatedDurationMinutesUnitSymbol;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair018
  {
    get
    {
      // OptionalPair018 keeps the optional shape used for units elsewhere but reads
      // EstimatedDurationMinutesUnitReference. Code that treats every OptionalPair as a concept's
      // Unit member misreads this one, since here the unit is split into symbol and reference.
      return global::AasRepositoryHelpers.ConceptCatalog.EstimatedDurationMinutesUnitReference;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue036
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceSparePartListLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue037
  {
    get
    {
      // The spare-part-list concept (19) and the single spare-part concept (20) map to
      // TripleValue036–039, OptionalText019–020 and OptionalPair019–020. This mirrors the
      // list-then-item layout used for technicians and steps.
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceSparePartListDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText019
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceSparePartListValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair019
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceSparePartListUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue038
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceSparePartLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue039
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceSparePartDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText020
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceSparePartValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair020
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.MaintenanceSparePartUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue040
  {
    get
    {
      // Part name (21), part reference (22) and part quantity (23) are separate runs. Each tuple
      // returned is whatever its catalog member gives, so PartNameLabel and PartReferenceLabel can
      // change in the catalog independently without any edit to this class.
      return global::AasRepositoryHelpers.ConceptCatalog.PartNameLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue041
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartNameDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText021
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartNameValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair021
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartNameUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue042
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartReferenceLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue043
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartReferenceDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText022
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartReferenceValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair022
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartReferenceUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue044
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartQuantityLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue045
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartQuantityDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText023
  {
    get
    {
      // PartQuantityValueType and PartQuantityUnit arrive as an optional string and an optional
      // pair. The quantity itself, any arithmetic on it and any unit conversion happen nowhere in
      // these getters.
      return global::AasRepositoryHelpers.ConceptCatalog.PartQuantityValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair023
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PartQuantityUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue046
  {
    get
    {
      // Predictive maintenance is concept 24, giving TripleValue046 and 047 with OptionalText024
      // and OptionalPair024. The prediction concepts that follow, numbers 25 to 31, continue the
      // same numbering to the end of the class.
      return global::AasRepositoryHelpers.ConceptCatalog.PredictiveMaintenanceLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue047
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PredictiveMaintenanceDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText024
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PredictiveMaintenanceValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair024
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PredictiveMaintenanceUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue048
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifePredictionLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue049
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifePredictionDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText025
  {
    get
    {
      // A None here means the catalog gives the remaining-useful-life prediction concept no value
      // type. In C# that arrives as null, so string operations on OptionalText025.Value must come
      // after an IsSome check.
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifePredictionValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair025
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifePredictionUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue050
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PredictionStatusLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue051
  {
    get
    {
      // Prediction status is concept 26: TripleValue050 and 051, OptionalText026 and
      // OptionalPair026. The Item1–Item3 order of each triple is the catalog's order, and this
      // class neither reorders nor names the items, so code that picks one item by position
      // depends on the catalog keeping that order.
      return global::AasRepositoryHelpers.ConceptCatalog.PredictionStatusDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText026
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PredictionStatusValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair026
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PredictionStatusUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue052
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifeValueLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue053
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifeValueDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText027
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifeValueValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair027
  {
    get
    {
      // RemainingUsefulLifeValueValueType and RemainingUsefulLifeValueUnit belong to the value
      // concept (27), while the next run reads RemainingUsefulLifeUnit members for the unit
      // concept (28). As with the interval concepts, the value concept carries its own Unit entry,
      // separate from the unit concept's run.
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifeValueUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue054
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifeUnitLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue055
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifeUnitDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText028
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifeUnitValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair028
  {
    get
    {
      // RemainingUsefulLifeUnitUnit is the Unit entry of the unit concept itself, in the same way
      // IntervalUnitUnit is for the interval-unit concept. The doubled word comes from the concept
      // name plus the Unit suffix.
      return global::AasRepositoryHelpers.ConceptCatalog.RemainingUsefulLifeUnitUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue056
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PredictionModelInformationLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue057
  {
    get
    {
      // Prediction model information is concept 29 (2×29−2 = 56, 2×29−1 = 57). Model type follows
      // as concept 30, with TripleValue058 and 059.
      return global::AasRepositoryHelpers.ConceptCatalog.PredictionModelInformationDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText029
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PredictionModelInformationValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair029
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.PredictionModelInformationUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue058
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.ModelTypeLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue059
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.ModelTypeDescription;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<string> OptionalText030
  {
    get
    {
      // OptionalText030 returns the value-type entry of the model-type concept. It is a different
      // catalog member from TripleValue058's label, even though both names mention type.
      return global::AasRepositoryHelpers.ConceptCatalog.ModelTypeValueType;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> OptionalPair030
  {
    get
    {
      return global::AasRepositoryHelpers.ConceptCatalog.ModelTypeUnit;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue060
  {
    get
    {
      // Model description is concept 31, so by the numbering rule its Label is TripleValue060
      // (2×31−2) and its Description is TripleValue061 (2×31−1). Its run is these two triples.
      return global::AasRepositoryHelpers.ConceptCatalog.ModelDescriptionLabel;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static global::System.Tuple<string, string, string> TripleValue061
  {
    get
    {
      // ModelDescriptionDescription follows the concept-plus-suffix naming, like
      // StepDescriptionDescription. Reading it, as with every getter here, returns the catalog's
      // tuple with no copy taken by this class.
      return global::AasRepositoryHelpers.ConceptCatalog.ModelDescriptionDescription;
    }
  }
}
