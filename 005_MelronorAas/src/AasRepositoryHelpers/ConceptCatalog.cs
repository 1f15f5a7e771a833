/*
 * Holds a static, read-only catalog of semantic concepts for three groups of asset-administration
 * submodel elements: handover documentation, maintenance instructions and predictive maintenance.
 * It also holds a shared UTF-8 encoding and culture setting. ConceptSpecEntries pairs each
 * identifier string with a ConceptSpec, built from a concept name, four values taken from
 * EquipmentLifecycleSubmodels and an empty string list. The remaining fields repeat the same 76
 * concepts in the same order: each has a label triple and a description triple in English, German
 * and Korean, an optional value-type name and an optional unit pair. There are no methods, so
 * callers only read fields, and one mutable counter is the only writable state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Aas;

namespace AasRepositoryHelpers;

/// <summary>
/// The class is static and internal, so it cannot be instantiated and is visible only inside its
/// assembly. It has no static constructor, so the runtime may run the field initializers at any
/// point before the first static field access, in textual order from top to bottom. An exception
/// thrown while building any field, for example inside a ConceptSpec constructor, surfaces as a
/// TypeInitializationException. Every later access to any member then fails for the rest of the
/// process. No field here reads another field of this class, so reordering the declarations does
/// not change any value.
/// </summary>
internal static class ConceptCatalog
{
    /// <summary>
    /// Passing false makes GetPreamble return an empty array. Writers that honour the preamble,
    /// such as StreamWriter, therefore emit no three-byte byte order mark before the text. A file
    /// written with this encoding starts directly with its first character, which matters for
    /// readers that compare the leading bytes of package parts. The single-argument constructor
    /// leaves throwing on invalid bytes off, so malformed input decodes to U+FFFD replacement
    /// characters instead of raising an exception.
    /// </summary>
    internal static readonly System.Text.UTF8Encoding Utf8NoBomEncoding = new System.Text.UTF8Encoding(false);
    /// <summary>
    /// Formatting and parsing through the invariant culture ignores the thread culture. With a
    /// German thread culture, 1500.5 would format as "1500,5", and double.Parse("1.5") would treat
    /// the dot as a group separator and return 15. With InvariantCultureInfo the same calls give
    /// "1500.5" and 1.5. This matters for the REAL_COUNT, INTEGER_COUNT, REAL_MEASURE and DATE
    /// concepts below, whose values are exchanged as text.
    /// </summary>
    internal static readonly System.Globalization.CultureInfo InvariantCultureInfo = System.Globalization.CultureInfo.InvariantCulture;
    /// <summary>
    /// ListModule.OfArray copies the 76-element array into an immutable F# list that keeps source
    /// order: HandoverDocumentation is the head and RecommendedMaintenanceAction the last element.
    /// C# requires the explicit length to match the initializer count, so adding or removing an
    /// entry without changing 76 is a compile error. Some keys join a list key and an item key with
    /// a slash. The list does not reject a repeated key, and every entry passes
    /// FSharpList&lt;string&gt;.Empty as its final ConceptSpec argument.
    /// </summary>
    internal static readonly FSharpList<System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>> ConceptSpecEntries = ListModule.OfArray(new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>[76]
    {
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#01-AHF578#003", new Melronor.Aas.AasxSemantics.ConceptSpec("HandoverDocumentation", EquipmentLifecycleSubmodels.LabelTripleOne, EquipmentLifecycleSubmodels.LabelTripleTwo, EquipmentLifecycleSubmodels.OptionalLabelOne, EquipmentLifecycleSubmodels.OptionalPairOne, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/vdi/2770/1/0/Documentation", new Melronor.Aas.AasxSemantics.ConceptSpec("Vdi2770Documentation", EquipmentLifecycleSubmodels.LabelTripleThree, EquipmentLifecycleSubmodels.LabelTripleFour, EquipmentLifecycleSubmodels.OptionalLabelTwo, EquipmentLifecycleSubmodels.OptionalPairTwo, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABI500#003", new Melronor.Aas.AasxSemantics.ConceptSpec("Documents", EquipmentLifecycleSubmodels.LabelTripleFive, EquipmentLifecycleSubmodels.LabelTripleSix, EquipmentLifecycleSubmodels.OptionalLabelThree, EquipmentLifecycleSubmodels.OptionalPairThree, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABI500#003/0173-1#01-AHF579#003", new Melronor.Aas.AasxSemantics.ConceptSpec("Document", EquipmentLifecycleSubmodels.LabelTripleSeven, EquipmentLifecycleSubmodels.LabelTripleEight, EquipmentLifecycleSubmodels.OptionalLabelFour, EquipmentLifecycleSubmodels.SubmodelPair001, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABI501#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DocumentIds", EquipmentLifecycleSubmodels.SubmodelTriple002, EquipmentLifecycleSubmodels.SubmodelTriple003, EquipmentLifecycleSubmodels.SubmodelText004, EquipmentLifecycleSubmodels.SubmodelPair005, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABI501#003/0173-1#01-AHF580#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DocumentId", EquipmentLifecycleSubmodels.SubmodelTriple006, EquipmentLifecycleSubmodels.SubmodelTriple007, EquipmentLifecycleSubmodels.SubmodelText008, EquipmentLifecycleSubmodels.SubmodelPair009, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABH994#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DocumentDomainId", EquipmentLifecycleSubmodels.SubmodelTriple010, EquipmentLifecycleSubmodels.SubmodelTriple011, EquipmentLifecycleSubmodels.SubmodelText012, EquipmentLifecycleSubmodels.SubmodelPair013, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO099#004", new Melronor.Aas.AasxSemantics.ConceptSpec("DocumentIdentifier", EquipmentLifecycleSubmodels.SubmodelTriple014, EquipmentLifecycleSubmodels.SubmodelTriple015, EquipmentLifecycleSubmodels.SubmodelText016, EquipmentLifecycleSubmodels.SubmodelPair017, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABH995#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DocumentIsPrimary", EquipmentLifecycleSubmodels.SubmodelTriple018, EquipmentLifecycleSubmodels.SubmodelTriple019, EquipmentLifecycleSubmodels.SubmodelText020, EquipmentLifecycleSubmodels.SubmodelPair021, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABI502#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DocumentClassifications", EquipmentLifecycleSubmodels.SubmodelTriple022, EquipmentLifecycleSubmodels.SubmodelTriple023, EquipmentLifecycleSubmodels.SubmodelText024, EquipmentLifecycleSubmodels.SubmodelPair025, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABI502#003/0173-1#01-AHF581#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DocumentClassification", EquipmentLifecycleSubmodels.SubmodelTriple026, EquipmentLifecycleSubmodels.SubmodelTriple027, EquipmentLifecycleSubmodels.SubmodelText028, EquipmentLifecycleSubmodels.SubmodelPair029, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO105#004", new Melronor.Aas.AasxSemantics.ConceptSpec("ClassId", EquipmentLifecycleSubmodels.SubmodelTriple030, EquipmentLifecycleSubmodels.SubmodelTriple031, EquipmentLifecycleSubmodels.SubmodelText032, EquipmentLifecycleSubmodels.SubmodelPair033, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO106#004", new Melronor.Aas.AasxSemantics.ConceptSpec("ClassName", EquipmentLifecycleSubmodels.SubmodelTriple034, EquipmentLifecycleSubmodels.SubmodelTriple035, EquipmentLifecycleSubmodels.SubmodelText036, EquipmentLifecycleSubmodels.SubmodelPair037, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO107#004", new Melronor.Aas.AasxSemantics.ConceptSpec("ClassificationSystem", EquipmentLifecycleSubmodels.SubmodelTriple038, EquipmentLifecycleSubmodels.SubmodelTriple039, EquipmentLifecycleSubmodels.SubmodelText040, EquipmentLifecycleSubmodels.SubmodelPair041, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABI503#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DocumentVersions", EquipmentLifecycleSubmodels.SubmodelTriple042, EquipmentLifecycleSubmodels.SubmodelTriple043, EquipmentLifecycleSubmodels.SubmodelText044, EquipmentLifecycleSubmodels.SubmodelPair045, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABI503#003/0173-1#01-AHF582#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DocumentVersion", EquipmentLifecycleSubmodels.SubmodelTriple046, EquipmentLifecycleSubmodels.SubmodelTriple047, EquipmentLifecycleSubmodels.SubmodelText048, EquipmentLifecycleSubmodels.SubmodelPair049, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO108#004", new Melronor.Aas.AasxSemantics.ConceptSpec("Languages", EquipmentLifecycleSubmodels.SubmodelTriple050, EquipmentLifecycleSubmodels.SubmodelTriple051, EquipmentLifecycleSubmodels.SubmodelText052, EquipmentLifecycleSubmodels.SubmodelPair053, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO108#004/0173-1#02-AAO108#004", new Melronor.Aas.AasxSemantics.ConceptSpec("Language", EquipmentLifecycleSubmodels.SubmodelTriple054, EquipmentLifecycleSubmodels.SubmodelTriple055, EquipmentLifecycleSubmodels.SubmodelText056, EquipmentLifecycleSubmodels.SubmodelPair057, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO100#004", new Melronor.Aas.AasxSemantics.ConceptSpec("Version", EquipmentLifecycleSubmodels.SubmodelTriple058, EquipmentLifecycleSubmodels.SubmodelTriple059, EquipmentLifecycleSubmodels.SubmodelText060, EquipmentLifecycleSubmodels.SubmodelPair061, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO109#004", new Melronor.Aas.AasxSemantics.ConceptSpec("Title", EquipmentLifecycleSubmodels.SubmodelTriple062, EquipmentLifecycleSubmodels.SubmodelTriple063, EquipmentLifecycleSubmodels.SubmodelText064, EquipmentLifecycleSubmodels.SubmodelPair065, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO110#004", new Melronor.Aas.AasxSemantics.ConceptSpec("SubTitle", EquipmentLifecycleSubmodels.SubmodelTriple066, EquipmentLifecycleSubmodels.SubmodelTriple067, EquipmentLifecycleSubmodels.SubmodelText068, EquipmentLifecycleSubmodels.SubmodelPair069, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO111#004", new Melronor.Aas.AasxSemantics.ConceptSpec("Description", EquipmentLifecycleSubmodels.SubmodelTriple070, EquipmentLifecycleSubmodels.SubmodelTriple071, EquipmentLifecycleSubmodels.SubmodelText072, EquipmentLifecycleSubmodels.SubmodelPair073, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO112#004", new Melronor.Aas.AasxSemantics.ConceptSpec("KeyWords", EquipmentLifecycleSubmodels.SubmodelTriple074, EquipmentLifecycleSubmodels.SubmodelTriple075, EquipmentLifecycleSubmodels.SubmodelText076, EquipmentLifecycleSubmodels.SubmodelPair077, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO113#004", new Melronor.Aas.AasxSemantics.ConceptSpec("StatusSetDate", EquipmentLifecycleSubmodels.SubmodelTriple078, EquipmentLifecycleSubmodels.SubmodelTriple079, EquipmentLifecycleSubmodels.SubmodelText080, EquipmentLifecycleSubmodels.SubmodelPair081, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO114#004", new Melronor.Aas.AasxSemantics.ConceptSpec("StatusValue", EquipmentLifecycleSubmodels.SubmodelTriple082, EquipmentLifecycleSubmodels.SubmodelTriple083, EquipmentLifecycleSubmodels.SubmodelText084, EquipmentLifecycleSubmodels.SubmodelPair085, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO115#004", new Melronor.Aas.AasxSemantics.ConceptSpec("OrganizationShortName", EquipmentLifecycleSubmodels.SubmodelTriple086, EquipmentLifecycleSubmodels.SubmodelTriple087, EquipmentLifecycleSubmodels.SubmodelText088, EquipmentLifecycleSubmodels.SubmodelPair089, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-AAO116#004", new Melronor.Aas.AasxSemantics.ConceptSpec("OrganizationOfficialName", EquipmentLifecycleSubmodels.SubmodelTriple090, EquipmentLifecycleSubmodels.SubmodelTriple091, EquipmentLifecycleSubmodels.SubmodelText092, EquipmentLifecycleSubmodels.SubmodelPair093, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABK126#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DigitalFiles", EquipmentLifecycleSubmodels.SubmodelTriple094, EquipmentLifecycleSubmodels.SubmodelTriple095, EquipmentLifecycleSubmodels.SubmodelText096, EquipmentLifecycleSubmodels.SubmodelPair097, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("0173-1#02-ABK126#003/0173-1#02-ABK126#003", new Melronor.Aas.AasxSemantics.ConceptSpec("DigitalFile", EquipmentLifecycleSubmodels.SubmodelTriple098, EquipmentLifecycleSubmodels.SubmodelTriple099, EquipmentLifecycleSubmodels.SubmodelText100, EquipmentLifecycleSubmodels.SubmodelPair101, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceInstructions", EquipmentLifecycleSubmodels.SubmodelTriple102, EquipmentLifecycleSubmodels.SubmodelTriple103, EquipmentLifecycleSubmodels.SubmodelText104, EquipmentLifecycleSubmodels.SubmodelPair105, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceInstructionsForSpecificIntervals/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceInstructionsForSpecificIntervals", EquipmentLifecycleSubmodels.SubmodelTriple106, EquipmentLifecycleSubmodels.SubmodelTriple107, EquipmentLifecycleSubmodels.SubmodelText108, EquipmentLifecycleSubmodels.SubmodelPair109, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceInstructionsForSpecificInterval/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceInstructionsForSpecificInterval", EquipmentLifecycleSubmodels.SubmodelTriple110, EquipmentLifecycleSubmodels.SubmodelTriple111, EquipmentLifecycleSubmodels.SubmodelText112, EquipmentLifecycleSubmodels.SubmodelPair113, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/BasicMaintenanceInformation/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("BasicMaintenanceInformation", EquipmentLifecycleSubmodels.SubmodelTriple114, EquipmentLifecycleSubmodels.SubmodelTriple115, EquipmentLifecycleSubmodels.SubmodelText116, EquipmentLifecycleSubmodels.SubmodelPair117, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceId/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceId", EquipmentLifecycleSubmodels.SubmodelTriple118, EquipmentLifecycleSubmodels.SubmodelTriple119, EquipmentLifecycleSubmodels.SubmodelText120, EquipmentLifecycleSubmodels.SubmodelPair121, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceTitle/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceTitle", EquipmentLifecycleSubmodels.SubmodelTriple122, EquipmentLifecycleSubmodels.TripleValue001, EquipmentLifecycleSubmodels.OptionalText001, EquipmentLifecycleSubmodels.OptionalPair001, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceType/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceType", EquipmentLifecycleSubmodels.TripleValue002, EquipmentLifecycleSubmodels.TripleValue003, EquipmentLifecycleSubmodels.OptionalText002, EquipmentLifecycleSubmodels.OptionalPair002, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceInterval/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceInterval", EquipmentLifecycleSubmodels.TripleValue004, EquipmentLifecycleSubmodels.TripleValue005, EquipmentLifecycleSubmodels.OptionalText003, EquipmentLifecycleSubmodels.OptionalPair003, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/IntervalValue/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("IntervalValue", EquipmentLifecycleSubmodels.TripleValue006, EquipmentLifecycleSubmodels.TripleValue007, EquipmentLifecycleSubmodels.OptionalText004, EquipmentLifecycleSubmodels.OptionalPair004, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/IntervalUnit/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("IntervalUnit", EquipmentLifecycleSubmodels.TripleValue008, EquipmentLifecycleSubmodels.TripleValue009, EquipmentLifecycleSubmodels.OptionalText005, EquipmentLifecycleSubmodels.OptionalPair005, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/SafetyNotice/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("SafetyNotice", EquipmentLifecycleSubmodels.TripleValue010, EquipmentLifecycleSubmodels.TripleValue011, EquipmentLifecycleSubmodels.OptionalText006, EquipmentLifecycleSubmodels.OptionalPair006, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceTechnicians/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceTechnicians", EquipmentLifecycleSubmodels.TripleValue012, EquipmentLifecycleSubmodels.TripleValue013, EquipmentLifecycleSubmodels.OptionalText007, EquipmentLifecycleSubmodels.OptionalPair007, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceTechnician/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceTechnician", EquipmentLifecycleSubmodels.TripleValue014, EquipmentLifecycleSubmodels.TripleValue015, EquipmentLifecycleSubmodels.OptionalText008, EquipmentLifecycleSubmodels.OptionalPair008, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/Qualification/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("Qualification", EquipmentLifecycleSubmodels.TripleValue016, EquipmentLifecycleSubmodels.TripleValue017, EquipmentLifecycleSubmodels.OptionalText009, EquipmentLifecycleSubmodels.OptionalPair009, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/RequiredTechnicianCount/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("RequiredTechnicianCount", EquipmentLifecycleSubmodels.TripleValue018, EquipmentLifecycleSubmodels.TripleValue019, EquipmentLifecycleSubmodels.OptionalText010, EquipmentLifecycleSubmodels.OptionalPair010, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/ListMaintenanceSteps/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("ListMaintenanceSteps", EquipmentLifecycleSubmodels.TripleValue020, EquipmentLifecycleSubmodels.TripleValue021, EquipmentLifecycleSubmodels.OptionalText011, EquipmentLifecycleSubmodels.OptionalPair011, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceStep/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceStep", EquipmentLifecycleSubmodels.TripleValue022, EquipmentLifecycleSubmodels.TripleValue023, EquipmentLifecycleSubmodels.OptionalText012, EquipmentLifecycleSubmodels.OptionalPair012, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/StepNumber/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("StepNumber", EquipmentLifecycleSubmodels.TripleValue024, EquipmentLifecycleSubmodels.TripleValue025, EquipmentLifecycleSubmodels.OptionalText013, EquipmentLifecycleSubmodels.OptionalPair013, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/StepTitle/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("StepTitle", EquipmentLifecycleSubmodels.TripleValue026, EquipmentLifecycleSubmodels.TripleValue027, EquipmentLifecycleSubmodels.OptionalText014, EquipmentLifecycleSubmodels.OptionalPair014, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/StepDescription/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("StepDescription", EquipmentLifecycleSubmodels.TripleValue028, EquipmentLifecycleSubmodels.TripleValue029, EquipmentLifecycleSubmodels.OptionalText015, EquipmentLifecycleSubmodels.OptionalPair015, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/TargetWorkRef/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("TargetWorkRef", EquipmentLifecycleSubmodels.TripleValue030, EquipmentLifecycleSubmodels.TripleValue031, EquipmentLifecycleSubmodels.OptionalText016, EquipmentLifecycleSubmodels.OptionalPair016, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/SafetyLockoutRequired/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("SafetyLockoutRequired", EquipmentLifecycleSubmodels.TripleValue032, EquipmentLifecycleSubmodels.TripleValue033, EquipmentLifecycleSubmodels.OptionalText017, EquipmentLifecycleSubmodels.OptionalPair017, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/EstimatedDurationMinutes/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("EstimatedDurationMinutes", EquipmentLifecycleSubmodels.TripleValue034, EquipmentLifecycleSubmodels.TripleValue035, EquipmentLifecycleSubmodels.OptionalText018, EquipmentLifecycleSubmodels.OptionalPair018, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceSparePartList/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceSparePartList", EquipmentLifecycleSubmodels.TripleValue036, EquipmentLifecycleSubmodels.TripleValue037, EquipmentLifecycleSubmodels.OptionalText019, EquipmentLifecycleSubmodels.OptionalPair019, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceSparePart/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceSparePart", EquipmentLifecycleSubmodels.TripleValue038, EquipmentLifecycleSubmodels.TripleValue039, EquipmentLifecycleSubmodels.OptionalText020, EquipmentLifecycleSubmodels.OptionalPair020, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/PartName/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("PartName", EquipmentLifecycleSubmodels.TripleValue040, EquipmentLifecycleSubmodels.TripleValue041, EquipmentLifecycleSubmodels.OptionalText021, EquipmentLifecycleSubmodels.OptionalPair021, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/PartReference/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("PartReference", EquipmentLifecycleSubmodels.TripleValue042, EquipmentLifecycleSubmodels.TripleValue043, EquipmentLifecycleSubmodels.OptionalText022, EquipmentLifecycleSubmodels.OptionalPair022, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/MaintenanceInstructions/PartQuantity/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("PartQuantity", EquipmentLifecycleSubmodels.TripleValue044, EquipmentLifecycleSubmodels.TripleValue045, EquipmentLifecycleSubmodels.OptionalText023, EquipmentLifecycleSubmodels.OptionalPair023, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("PredictiveMaintenance", EquipmentLifecycleSubmodels.TripleValue046, EquipmentLifecycleSubmodels.TripleValue047, EquipmentLifecycleSubmodels.OptionalText024, EquipmentLifecycleSubmodels.OptionalPair024, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/RemainingUsefulLifePrediction/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("RemainingUsefulLifePrediction", EquipmentLifecycleSubmodels.TripleValue048, EquipmentLifecycleSubmodels.TripleValue049, EquipmentLifecycleSubmodels.OptionalText025, EquipmentLifecycleSubmodels.OptionalPair025, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/PredictionStatus/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("PredictionStatus", EquipmentLifecycleSubmodels.TripleValue050, EquipmentLifecycleSubmodels.TripleValue051, EquipmentLifecycleSubmodels.OptionalText026, EquipmentLifecycleSubmodels.OptionalPair026, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/RemainingUsefulLifeValue/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("RemainingUsefulLifeValue", EquipmentLifecycleSubmodels.TripleValue052, EquipmentLifecycleSubmodels.TripleValue053, EquipmentLifecycleSubmodels.OptionalText027, EquipmentLifecycleSubmodels.OptionalPair027, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/RemainingUsefulLifeUnit/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("RemainingUsefulLifeUnit", EquipmentLifecycleSubmodels.TripleValue054, EquipmentLifecycleSubmodels.TripleValue055, EquipmentLifecycleSubmodels.OptionalText028, EquipmentLifecycleSubmodels.OptionalPair028, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/PredictionModelInformation/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("PredictionModelInformation", EquipmentLifecycleSubmodels.TripleValue056, EquipmentLifecycleSubmodels.TripleValue057, EquipmentLifecycleSubmodels.OptionalText029, EquipmentLifecycleSubmodels.OptionalPair029, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/ModelType/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("ModelType", EquipmentLifecycleSubmodels.TripleValue058, EquipmentLifecycleSubmodels.TripleValue059, EquipmentLifecycleSubmodels.OptionalText030, EquipmentLifecycleSubmodels.OptionalPair030, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/ModelDescription/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("ModelDescription", EquipmentLifecycleSubmodels.TripleValue060, EquipmentLifecycleSubmodels.TripleValue061, EquipmentLifecycleSubmodels.OptionalTextProperty01, EquipmentLifecycleSubmodels.OptionalPairProperty02, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/ListPreAlerts/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("ListPreAlerts", EquipmentLifecycleSubmodels.TripleTextProperty03, EquipmentLifecycleSubmodels.TripleTextProperty04, EquipmentLifecycleSubmodels.OptionalTextProperty05, EquipmentLifecycleSubmodels.OptionalPairProperty06, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/PreAlert/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("PreAlert", EquipmentLifecycleSubmodels.TripleTextProperty07, EquipmentLifecycleSubmodels.TripleTextProperty08, EquipmentLifecycleSubmodels.OptionalTextProperty09, EquipmentLifecycleSubmodels.OptionalPairProperty10, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/PreAlertMessage/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("PreAlertMessage", EquipmentLifecycleSubmodels.TripleTextProperty11, EquipmentLifecycleSubmodels.TripleTextProperty12, EquipmentLifecycleSubmodels.OptionalTextProperty13, EquipmentLifecycleSubmodels.OptionalPairProperty14, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/PreAlertValue/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("PreAlertValue", EquipmentLifecycleSubmodels.TripleTextProperty15, EquipmentLifecycleSubmodels.TripleTextProperty16, EquipmentLifecycleSubmodels.OptionalTextProperty17, EquipmentLifecycleSubmodels.OptionalPairProperty18, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/AlertAfterExceedingRemainingUsableLife/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("AlertAfterExceedingRemainingUsableLife", EquipmentLifecycleSubmodels.TripleTextProperty19, EquipmentLifecycleSubmodels.TripleTextProperty20, EquipmentLifecycleSubmodels.OptionalTextProperty21, EquipmentLifecycleSubmodels.OptionalPairProperty22, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/AlertMessage/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("AlertMessage", EquipmentLifecycleSubmodels.TripleTextProperty23, EquipmentLifecycleSubmodels.TripleTextProperty24, EquipmentLifecycleSubmodels.OptionalTextProperty25, EquipmentLifecycleSubmodels.OptionalPairProperty26, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/MaintenanceRequired/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("MaintenanceRequired", EquipmentLifecycleSubmodels.TripleTextProperty27, EquipmentLifecycleSubmodels.TripleTextProperty28, EquipmentLifecycleSubmodels.OptionalTextProperty29, EquipmentLifecycleSubmodels.OptionalPairProperty30, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/ConditionIndicators/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("ConditionIndicators", EquipmentLifecycleSubmodels.TripleTextProperty31, EquipmentLifecycleSubmodels.TripleTextProperty32, EquipmentLifecycleSubmodels.OptionalTextProperty33, EquipmentLifecycleSubmodels.OptionalPairProperty34, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/ConditionIndicator/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("ConditionIndicator", EquipmentLifecycleSubmodels.TripleTextProperty35, EquipmentLifecycleSubmodels.TripleTextProperty36, EquipmentLifecycleSubmodels.OptionalTextProperty37, EquipmentLifecycleSubmodels.OptionalPairProperty38, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/ConditionLevel/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("ConditionLevel", EquipmentLifecycleSubmodels.TripleTextProperty39, EquipmentLifecycleSubmodels.TripleTextProperty40, EquipmentLifecycleSubmodels.OptionalTextProperty41, EquipmentLifecycleSubmodels.OptionalPairProperty42, FSharpList<string>.Empty)),
      new System.Tuple<string, Melronor.Aas.AasxSemantics.ConceptSpec>("https://admin-shell.io/idta/PredictiveMaintenance/RecommendedMaintenanceAction/1/0", new Melronor.Aas.AasxSemantics.ConceptSpec("RecommendedMaintenanceAction", EquipmentLifecycleSubmodels.TripleTextProperty43, EquipmentLifecycleSubmodels.TripleTextProperty44, EquipmentLifecycleSubmodels.OptionalTextProperty45, EquipmentLifecycleSubmodels.OptionalPairProperty46, FSharpList<string>.Empty))
    });
    /// <summary>
    /// The 76 concept groups start here, in the same order and under the same concept names as
    /// ConceptSpecEntries. Each group has a label, a description, a value type and a unit. Every
    /// label and description triple is ordered (English, German, Korean), so Item1 is English and
    /// Item3 is Korean. ConceptSpecEntries takes its values from EquipmentLifecycleSubmodels, not
    /// from these fields. Editing a field here therefore does not by itself change what an entry
    /// holds.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> HandoverDocumentationLabel = new System.Tuple<string, string, string>("Handover Documentation", "Übergabedokumentation", "공용 기술 문서함 (인수 문서)");
    /// <summary>
    /// Per its own text, this concept is the root submodel for handover documents: drawings,
    /// manuals, certificates and similar records. The German and Korean strings are free renderings
    /// rather than word-for-word translations. The Korean Item3 names extra document kinds, so
    /// consumers should not assume the three strings carry identical detail or similar length.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> HandoverDocumentationDescription = new System.Tuple<string, string, string>("IDTA 02004-2-0 Submodel structuring technical drawings, manuals, test certificates, and handover documents per VDI 2770.", "IDTA-02004-2-0-Teilmodell zur strukturierten Übergabe technischer Zeichnungen, Handbücher und Prüfberichte nach VDI 2770.", "설계 도면·표준작업지도서·시험 성적서·공정 인수 문서를 VDI 2770 규격으로 구조화하는 IDTA 02004-2-0 공식 서브모델.");
    /// <summary>
    /// F# represents None for an option as a null reference, so this field reads as None, meaning
    /// no value type. Reading .Value on it throws a NullReferenceException. C# callers should test
    /// it with OptionModule.IsNone or FSharpOption&lt;string&gt;.get_IsNone before unwrapping. The
    /// same holds for every option field assigned null in this class.
    /// </summary>
    internal static readonly FSharpOption<string> HandoverDocumentationValueType = null;
    /// <summary>
    /// This unit option is None as well, because a submodel root carries no engineering unit.
    /// EstimatedDurationMinutes is the one concept below whose unit is Some. Every other concept in
    /// this class leaves its unit option null.
    /// </summary>
    internal static readonly FSharpOption<System.Tuple<string, string>> HandoverDocumentationUnit = null;
    /// <summary>
    /// This concept describes itself as a supplemental semantic identifier next to
    /// HandoverDocumentation. In ConceptSpecEntries it is keyed by a URL rather than by the
    /// hash-style key used for HandoverDocumentation. The two keys differ, so a search by either
    /// key reaches its own spec and not the other one.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> Vdi2770DocumentationLabel = new System.Tuple<string, string, string>("VDI 2770 Documentation", "VDI-2770-Dokumentation", "VDI 2770 기술 문서");
    internal static readonly System.Tuple<string, string, string> Vdi2770DocumentationDescription = new System.Tuple<string, string, string>("Supplemental VDI 2770 semantic identifier for backward compatibility with IDTA 02004 v1.2 consumers.", "Ergänzende VDI-2770-Semantikkennung für Abwärtskompatibilität zu IDTA-02004-v1.2-Systemen.", "기존 IDTA 02004 v1.2 파서와의 호환을 위한 VDI 2770 보조 시맨틱 식별자.");
    /// <summary>
    /// This is None because the concept is an identifier alias for the documentation root, not a
    /// property that holds a value.
    /// </summary>
    internal static readonly FSharpOption<string> Vdi2770DocumentationValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> Vdi2770DocumentationUnit = null;
    /// <summary>
    /// The labels mix ASCII, German umlauts and Hangul, so byte length and char count differ under
    /// UTF-8. "문서 목록" is five chars (four Hangul syllables and a space) but 4 × 3 + 1 = 13 bytes,
    /// because each Hangul syllable takes three UTF-8 bytes. German "Ü" or "ü" takes two bytes.
    /// Size limits on encoded output should count bytes from Utf8NoBomEncoding, not string.Length.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentsLabel = new System.Tuple<string, string, string>("Documents", "Dokumente", "문서 목록");
    /// <summary>
    /// The description calls Documents an ordered list container. Like every list and collection
    /// concept in this class, it leaves its value type None, because the value lives in its child
    /// elements rather than in the container itself.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentsDescription = new System.Tuple<string, string, string>("Ordered SubmodelElementList of handover documents associated with the asset (IDTA 02004-2-0).", "Geordnete Liste der dem Asset zugeordneten Übergabedokumente (IDTA 02004-2-0).", "자산에 귀속된 공용 기술 인수 문서 목록(IDTA 02004-2-0).");
    internal static readonly FSharpOption<string> DocumentsValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentsUnit = null;
    /// <summary>
    /// Document is the item concept of the Documents list. Its ConceptSpecEntries key is the
    /// Documents key, a slash, then a second and different identifier. Splitting that key on '/'
    /// gives the parent list key first and the item key second.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentLabel = new System.Tuple<string, string, string>("Document", "Dokument", "개별 기술 문서");
    /// <summary>
    /// Per the description, a Document bundles three nested lists that are defined further down:
    /// DocumentIds, DocumentClassifications and DocumentVersions. Each of those lists has its own
    /// item concept, keyed the same parent/child way.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentDescription = new System.Tuple<string, string, string>("Single handover document entry combining identifiers, VDI 2770 classifications, and versioned digital files.", "Einzelner Dokumenteintrag mit Kennungen, VDI-2770-Klassifikationen und versionierten Dateien.", "문서 식별자·VDI 2770 분류·버전별 디지털 파일을 포함하는 단일 기술 문서 항목.");
    internal static readonly FSharpOption<string> DocumentValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentUnit = null;
    /// <summary>
    /// DocumentIds follows the same list-plus-item pattern as Documents. DocumentId is keyed as the
    /// DocumentIds key joined with a slash to a distinct item identifier. Both are containers, so
    /// both have a None value type.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentIdsLabel = new System.Tuple<string, string, string>("Document IDs", "Dokumentkennungen", "문서 식별자 목록");
    internal static readonly System.Tuple<string, string, string> DocumentIdsDescription = new System.Tuple<string, string, string>("List of domain-scoped identifiers assigned to the handover document.", "Liste domänenspezifischer Kennungen des Übergabedokuments.", "문서에 부여된 도메인별 식별자 목록.");
    internal static readonly FSharpOption<string> DocumentIdsValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentIdsUnit = null;
    internal static readonly System.Tuple<string, string, string> DocumentIdLabel = new System.Tuple<string, string, string>("Document ID", "Dokumentkennung", "문서 식별자");
    /// <summary>
    /// Per this text, a DocumentId record holds three leaves that come next: DocumentDomainId,
    /// DocumentIdentifier and DocumentIsPrimary. Together they say which domain issued the number,
    /// what the number is, and whether it is the main one.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentIdDescription = new System.Tuple<string, string, string>("Single identifier record specifying document domain, identifier value, and primary status.", "Einzelner Kennungsdatensatz mit Domäne, Kennungswert und Primärkennzeichen.", "문서 도메인·식별번호·대표 여부를 기술하는 단일 식별자 항목.");
    internal static readonly FSharpOption<string> DocumentIdValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentIdUnit = null;
    /// <summary>
    /// DocumentDomainId is the first leaf concept in the sequence. Unlike the containers before it,
    /// its value type is Some, because it carries a plain value of its own.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentDomainIdLabel = new System.Tuple<string, string, string>("Document Domain ID", "Dokumentdomänen-ID", "문서 도메인 식별자");
    internal static readonly System.Tuple<string, string, string> DocumentDomainIdDescription = new System.Tuple<string, string, string>("Identifier of the domain or system governing the document ID.", "Kennung der Domäne oder des Systems, das die Dokument-ID vergibt.", "문서 번호를 발급·관리하는 조직 또는 시스템 도메인 식별자.");
    /// <summary>
    /// The value-type names used in this class are STRING, STRING_TRANSLATABLE, BOOLEAN, DATE,
    /// FILE, REAL_COUNT, REAL_MEASURE and INTEGER_COUNT. They match the IEC 61360 data-type names
    /// used in AAS concept descriptions. Some("STRING") marks a single untranslated text value.
    /// </summary>
    internal static readonly FSharpOption<string> DocumentDomainIdValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentDomainIdUnit = null;
    internal static readonly System.Tuple<string, string, string> DocumentIdentifierLabel = new System.Tuple<string, string, string>("Document Identifier", "Dokumentnummer", "문서 번호");
    /// <summary>
    /// Per the description, a DocumentIdentifier is unique only within its issuing domain. The same
    /// number under two DocumentDomainId values therefore names two different documents. Nothing in
    /// this class checks that uniqueness.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentIdentifierDescription = new System.Tuple<string, string, string>("Unique identifier of the document within its issuing domain.", "Eindeutige Kennung des Dokuments innerhalb seiner Domäne.", "발급 도메인 내에서 문서를 유일하게 식별하는 문서 번호.");
    internal static readonly FSharpOption<string> DocumentIdentifierValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentIdentifierUnit = null;
    internal static readonly System.Tuple<string, string, string> DocumentIsPrimaryLabel = new System.Tuple<string, string, string>("Is Primary Document ID", "Primäre Dokument-ID", "대표 문서 식별자 여부");
    internal static readonly System.Tuple<string, string, string> DocumentIsPrimaryDescription = new System.Tuple<string, string, string>("Boolean flag indicating whether this identifier is the primary document ID.", "Boolesches Kennzeichen, ob diese Kennung die primäre Dokument-ID ist.", "해당 식별자가 문서의 대표 식별자(Primary)인지 나타내는 불리언 값.");
    /// <summary>
    /// BOOLEAN marks a true/false leaf. Per the description it flags the primary identifier among
    /// the DocumentId entries of one document. This class does not check how many entries carry the
    /// flag.
    /// </summary>
    internal static readonly FSharpOption<string> DocumentIsPrimaryValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("BOOLEAN");
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentIsPrimaryUnit = null;
    internal static readonly System.Tuple<string, string, string> DocumentClassificationsLabel = new System.Tuple<string, string, string>("Document Classifications", "Dokumentklassifikationen", "문서 분류 목록");
    /// <summary>
    /// DocumentClassifications is a list container. Its description names VDI 2770 and IEC 61355
    /// only as examples; no field here restricts which classification system may be used.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentClassificationsDescription = new System.Tuple<string, string, string>("List of standardized document classifications (for example VDI 2770:2020 or IEC 61355).", "Liste standardisierter Dokumentklassifikationen (z. B. VDI 2770:2020 oder IEC 61355).", "VDI 2770:2020 또는 IEC 61355 기준의 표준 문서 분류 목록.");
    internal static readonly FSharpOption<string> DocumentClassificationsValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentClassificationsUnit = null;
    /// <summary>
    /// DocumentClassification is the item concept of that list. Its ConceptSpecEntries key joins
    /// the list key and a distinct item key with a slash. Its three leaves, ClassId, ClassName and
    /// ClassificationSystem, follow in that order.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentClassificationLabel = new System.Tuple<string, string, string>("Document Classification", "Dokumentklassifikation", "문서 분류");
    internal static readonly System.Tuple<string, string, string> DocumentClassificationDescription = new System.Tuple<string, string, string>("Single classification entry mapping class ID, localized class name, and classification system.", "Einzelner Klassifikationseintrag mit Klassen-ID, Klassenname und Klassifikationssystem.", "분류 코드·다국어 분류명·분류 체계를 지정하는 단일 분류 항목.");
    internal static readonly FSharpOption<string> DocumentClassificationValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentClassificationUnit = null;
    internal static readonly System.Tuple<string, string, string> ClassIdLabel = new System.Tuple<string, string, string>("Document Class ID", "Dokumentklassen-ID", "문서 분류 코드");
    /// <summary>
    /// The example codes in this description, such as 02-02 and 03-02, are plain text under a
    /// STRING type. Nothing here validates their format, and the Korean Item3 attaches meanings to
    /// the examples that the English and German items leave out.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> ClassIdDescription = new System.Tuple<string, string, string>("Code identifying the document class within the classification system (for example 02-02 or 03-02).", "Code zur Identifikation der Dokumentklasse im Klassifikationssystem (z. B. 02-02 oder 03-02).", "표준 분류 체계 내 문서 분류 코드(예: VDI 2770 02-02 도면, 03-02 운전).");
    internal static readonly FSharpOption<string> ClassIdValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> ClassIdUnit = null;
    internal static readonly System.Tuple<string, string, string> ClassNameLabel = new System.Tuple<string, string, string>("Document Class Name", "Dokumentklassenname", "문서 분류명");
    internal static readonly System.Tuple<string, string, string> ClassNameDescription = new System.Tuple<string, string, string>("Human-readable multilingual name of the document class.", "Mehrsprachiger Name der Dokumentklasse.", "문서 분류의 다국어 명칭.");
    /// <summary>
    /// STRING_TRANSLATABLE marks a multilingual text leaf, as this concept's description says. One
    /// element is expected to hold several language-tagged strings rather than one plain string.
    /// That is the difference from ClassIdValueType above, which is plain STRING.
    /// </summary>
    internal static readonly FSharpOption<string> ClassNameValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> ClassNameUnit = null;
    internal static readonly System.Tuple<string, string, string> ClassificationSystemLabel = new System.Tuple<string, string, string>("Classification System", "Klassifikationssystem", "분류 체계");
    internal static readonly System.Tuple<string, string, string> ClassificationSystemDescription = new System.Tuple<string, string, string>("Name of the classification standard used (for example VDI 2770:2020).", "Name des verwendeten Klassifikationsstandards (z. B. VDI 2770:2020).", "적용된 문서 분류 표준 명칭(예: VDI 2770:2020).");
    /// <summary>
    /// ClassificationSystem is a plain STRING naming the standard the ClassId belongs to. A ClassId
    /// only makes sense together with this value, since the same code can mean different classes in
    /// different systems.
    /// </summary>
    internal static readonly FSharpOption<string> ClassificationSystemValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> ClassificationSystemUnit = null;
    /// <summary>
    /// DocumentVersions is a list container. Its item concept DocumentVersion is keyed as the list
    /// key, a slash and a distinct item identifier.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentVersionsLabel = new System.Tuple<string, string, string>("Document Versions", "Dokumentversionen", "문서 버전 목록");
    internal static readonly System.Tuple<string, string, string> DocumentVersionsDescription = new System.Tuple<string, string, string>("List of revisioned versions of the handover document.", "Liste der revidierten Versionen des Übergabedokuments.", "기술 문서의 개정 버전 목록.");
    internal static readonly FSharpOption<string> DocumentVersionsValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentVersionsUnit = null;
    internal static readonly System.Tuple<string, string, string> DocumentVersionLabel = new System.Tuple<string, string, string>("Document Version", "Dokumentversion", "문서 버전");
    /// <summary>
    /// Per this description, a DocumentVersion holds the most leaves of any document concept. They
    /// follow in order: Languages, Version, Title, SubTitle, Description, KeyWords, StatusSetDate,
    /// StatusValue, OrganizationShortName, OrganizationOfficialName and DigitalFiles.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DocumentVersionDescription = new System.Tuple<string, string, string>("Specific revision of a handover document with languages, metadata, status, organization, and digital files.", "Bestimmte Revision eines Übergabedokuments mit Sprachen, Metadaten, Status, Organisation und Dateien.", "언어·제목·개정 상태·작성 조직·디지털 파일을 포함하는 단일 문서 개정 버전.");
    internal static readonly FSharpOption<string> DocumentVersionValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> DocumentVersionUnit = null;
    /// <summary>
    /// Languages is the list of language codes for one document version. The key of its item
    /// concept Language is the same identifier written twice around the slash. Splitting that key
    /// on '/' yields two equal halves, unlike the Document or DocumentId keys, whose halves differ.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> LanguagesLabel = new System.Tuple<string, string, string>("Document Languages", "Dokumentsprachen", "문서 언어 목록");
    internal static readonly System.Tuple<string, string, string> LanguagesDescription = new System.Tuple<string, string, string>("List of ISO 639-1 language codes supported by this document version.", "Liste der ISO-639-1-Sprachcodes dieser Dokumentversion.", "해당 문서 버전이 제공하는 ISO 639-1 언어 코드 목록.");
    internal static readonly FSharpOption<string> LanguagesValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> LanguagesUnit = null;
    internal static readonly System.Tuple<string, string, string> LanguageLabel = new System.Tuple<string, string, string>("Language Code", "Sprachcode", "언어 코드");
    internal static readonly System.Tuple<string, string, string> LanguageDescription = new System.Tuple<string, string, string>("ISO 639-1 language code of the document content.", "ISO-639-1-Sprachcode des Dokumentinhalts.", "문서 본문의 ISO 639-1 언어 코드.");
    /// <summary>
    /// Each Language item holds one plain STRING code. Per the descriptions, the codes are
    /// two-letter ISO 639-1 codes, such as "de" or "ko", but the type does not enforce that length
    /// or form.
    /// </summary>
    internal static readonly FSharpOption<string> LanguageValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> LanguageUnit = null;
    internal static readonly System.Tuple<string, string, string> VersionLabel = new System.Tuple<string, string, string>("Version ID", "Versionskennung", "버전 번호");
    internal static readonly System.Tuple<string, string, string> VersionDescription = new System.Tuple<string, string, string>("Unambiguous version string of this document revision.", "Eindeutige Versionskennung dieser Dokumentrevision.", "문서 개정의 버전 문자열.");
    /// <summary>
    /// Version is a plain STRING, so version strings compare as text. "10" sorts before "9" in
    /// ordinal order, so any ordering of document versions by this value needs its own parsing.
    /// </summary>
    internal static readonly FSharpOption<string> VersionValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> VersionUnit = null;
    internal static readonly System.Tuple<string, string, string> TitleLabel = new System.Tuple<string, string, string>("Document Title", "Dokumenttitel", "문서 제목");
    internal static readonly System.Tuple<string, string, string> TitleDescription = new System.Tuple<string, string, string>("Multilingual title of the handover document version.", "Mehrsprachiger Titel der Dokumentversion.", "기술 문서 버전의 다국어 제목.");
    /// <summary>
    /// Title, SubTitle, Description and KeyWords all use STRING_TRANSLATABLE. Each carries
    /// multilingual text for one document version rather than a single string.
    /// </summary>
    internal static readonly FSharpOption<string> TitleValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> TitleUnit = null;
    internal static readonly System.Tuple<string, string, string> SubTitleLabel = new System.Tuple<string, string, string>("Document Subtitle", "Untertitel", "문서 부제");
    internal static readonly System.Tuple<string, string, string> SubTitleDescription = new System.Tuple<string, string, string>("Multilingual subtitle providing additional document context.", "Mehrsprachiger Untertitel mit zusätzlichem Dokumentkontext.", "문서의 보조 설명을 제공하는 다국어 부제.");
    internal static readonly FSharpOption<string> SubTitleValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> SubTitleUnit = null;
    /// <summary>
    /// The description triple for this concept is named DescriptionSummary, not
    /// DescriptionDescription. Code that builds field names by appending "Description" to a concept
    /// name would not find it under the expected name.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DescriptionLabel = new System.Tuple<string, string, string>("Document Description", "Beschreibung", "문서 요약 설명");
    internal static readonly System.Tuple<string, string, string> DescriptionSummary = new System.Tuple<string, string, string>("Multilingual summary description of the handover document contents and source hash provenance.", "Mehrsprachige Inhaltsbeschreibung des Übergabedokuments samt Quell-Hash-Nachweis.", "문서 내용 및 제어 원문 해시 출처를 요약하는 다국어 설명.");
    internal static readonly FSharpOption<string> DescriptionValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> DescriptionUnit = null;
    internal static readonly System.Tuple<string, string, string> KeyWordsLabel = new System.Tuple<string, string, string>("Document Keywords", "Schlüsselwörter", "검색 키워드");
    internal static readonly System.Tuple<string, string, string> KeyWordsDescription = new System.Tuple<string, string, string>("Multilingual keywords supporting discovery of the document.", "Mehrsprachige Schlüsselwörter zur Auffindbarkeit des Dokuments.", "문서 검색을 위한 다국어 키워드.");
    /// <summary>
    /// KeyWords is a translatable text value, not a list of separate keyword elements. Any
    /// splitting into individual keywords is left to whatever reads the value.
    /// </summary>
    internal static readonly FSharpOption<string> KeyWordsValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> KeyWordsUnit = null;
    internal static readonly System.Tuple<string, string, string> StatusSetDateLabel = new System.Tuple<string, string, string>("Status Set Date", "Statusdatum", "상태 확정일");
    internal static readonly System.Tuple<string, string, string> StatusSetDateDescription = new System.Tuple<string, string, string>("ISO 8601 calendar date (YYYY-MM-DD) when the document status was set.", "ISO-8601-Kalenderdatum (YYYY-MM-DD), an dem der Dokumentstatus gesetzt wurde.", "문서 상태가 확정된 ISO 8601 날짜(YYYY-MM-DD).");
    /// <summary>
    /// DATE marks a calendar date. The description fixes the ISO 8601 YYYY-MM-DD form, which is ten
    /// characters long. Formatting with the "yyyy-MM-dd" pattern and InvariantCultureInfo gives
    /// that form with the Gregorian calendar even when the thread culture uses another calendar.
    /// </summary>
    internal static readonly FSharpOption<string> StatusSetDateValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("DATE");
    internal static readonly FSharpOption<System.Tuple<string, string>> StatusSetDateUnit = null;
    internal static readonly System.Tuple<string, string, string> StatusValueLabel = new System.Tuple<string, string, string>("Status Value", "Statuswert", "문서 상태");
    /// <summary>
    /// The status values named in the description, Released and InReview, are examples only. The
    /// type is plain STRING, so this class neither restricts nor normalizes the casing of status
    /// text.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> StatusValueDescription = new System.Tuple<string, string, string>("Lifecycle status of the document revision (for example Released or InReview).", "Lebenszyklusstatus der Dokumentrevision (z. B. Released oder InReview).", "문서 개정의 발행 상태(예: Released, InReview).");
    internal static readonly FSharpOption<string> StatusValueValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> StatusValueUnit = null;
    internal static readonly System.Tuple<string, string, string> OrganizationShortNameLabel = new System.Tuple<string, string, string>("Organization Short Name", "Kurzname der Organisation", "발행 기관 약칭");
    internal static readonly System.Tuple<string, string, string> OrganizationShortNameDescription = new System.Tuple<string, string, string>("Short name of the organization issuing the document.", "Kurzname der das Dokument herausgebenden Organisation.", "문서를 발행한 조직의 약칭.");
    /// <summary>
    /// OrganizationShortName and OrganizationOfficialName are two separate STRING leaves rather
    /// than one value with variants. Per their descriptions, a version may carry a short form and a
    /// full legal name for the same issuer.
    /// </summary>
    internal static readonly FSharpOption<string> OrganizationShortNameValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> OrganizationShortNameUnit = null;
    internal static readonly System.Tuple<string, string, string> OrganizationOfficialNameLabel = new System.Tuple<string, string, string>("Organization Official Name", "Offizieller Name der Organisation", "발행 기관 정식 명칭");
    internal static readonly System.Tuple<string, string, string> OrganizationOfficialNameDescription = new System.Tuple<string, string, string>("Official legal name of the organization issuing the document.", "Offizieller Name der das Dokument herausgebenden Organisation.", "문서를 발행한 조직의 정식 명칭.");
    internal static readonly FSharpOption<string> OrganizationOfficialNameValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> OrganizationOfficialNameUnit = null;
    /// <summary>
    /// DigitalFiles is the list of packaged files for one document version. Like Language, its item
    /// concept DigitalFile is keyed with the same identifier on both sides of the slash.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> DigitalFilesLabel = new System.Tuple<string, string, string>("Digital Files", "Digitale Dateien", "첨부 디지털 파일 목록");
    internal static readonly System.Tuple<string, string, string> DigitalFilesDescription = new System.Tuple<string, string, string>("List of digital files realizing this document version inside the AASX package.", "Liste der digitalen Dateien dieser Dokumentversion im AASX-Paket.", "AASX 패키지 내부에 첨부된 해당 문서 버전의 디지털 파일 목록.");
    internal static readonly FSharpOption<string> DigitalFilesValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> DigitalFilesUnit = null;
    internal static readonly System.Tuple<string, string, string> DigitalFileLabel = new System.Tuple<string, string, string>("Digital File", "Digitale Datei", "디지털 파일");
    internal static readonly System.Tuple<string, string, string> DigitalFileDescription = new System.Tuple<string, string, string>("Packaged digital file element referencing a document payload inside the AASX archive.", "Verpacktes Dateielement mit Verweis auf die Dokumentdatei im AASX-Archiv.", "AASX 아카이브 내부의 실제 도면·PDF·보고서 파일을 가리키는 File 요소.");
    /// <summary>
    /// FILE marks a leaf that points at a file payload rather than holding text. Per the
    /// description, the file sits inside the AASX archive, so the stored value is expected to be a
    /// path into the package.
    /// </summary>
    internal static readonly FSharpOption<string> DigitalFileValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("FILE");
    internal static readonly FSharpOption<System.Tuple<string, string>> DigitalFileUnit = null;
    /// <summary>
    /// The maintenance-instructions group starts here. Its ConceptSpecEntries keys are URLs that
    /// share one prefix and end with the concept name followed by "/1/0". MaintenanceId, for
    /// example, is keyed ".../MaintenanceInstructions/MaintenanceId/1/0". In this group, list and
    /// item concepts have separate URLs rather than slash-joined parent/child keys.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> MaintenanceInstructionsLabel = new System.Tuple<string, string, string>("Maintenance Instructions", "Wartungsanweisungen", "전자 예방정비표 (유지보수 지침)");
    internal static readonly System.Tuple<string, string, string> MaintenanceInstructionsDescription = new System.Tuple<string, string, string>("IDTA 02018-1-0 Submodel providing structured preventive maintenance intervals, safety lockout notices, step checklists, and spare part lists.", "IDTA-02018-1-0-Teilmodell für strukturierte Wartungsintervalle, Sicherheitshinweise, Arbeitsschritte und Ersatzteillisten.", "점검 주기·안전수칙·작업 단계·소모품/예비품 정보를 구조화해 숙련자 암묵지를 디지털화하는 IDTA 02018-1-0 공식 서브모델.");
    internal static readonly FSharpOption<string> MaintenanceInstructionsValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceInstructionsUnit = null;
    /// <summary>
    /// This plural concept and the singular MaintenanceInstructionsForSpecificInterval after it are
    /// distinct entries with separate keys that differ only by the trailing "s" in the name
    /// segment. A key match must be exact to tell them apart.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> MaintenanceInstructionsForSpecificIntervalsLabel = new System.Tuple<string, string, string>("Maintenance Instructions For Specific Intervals", "Wartungsanweisungen nach Intervallen", "주기별 예방정비 지침 목록");
    internal static readonly System.Tuple<string, string, string> MaintenanceInstructionsForSpecificIntervalsDescription = new System.Tuple<string, string, string>("Ordered list of preventive maintenance schedules grouped by maintenance interval.", "Geordnete Liste von Wartungsplänen gruppiert nach Wartungsintervall.", "점검 주기별로 묶인 예방정비 지침 목록.");
    internal static readonly FSharpOption<string> MaintenanceInstructionsForSpecificIntervalsValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceInstructionsForSpecificIntervalsUnit = null;
    internal static readonly System.Tuple<string, string, string> MaintenanceInstructionsForSpecificIntervalLabel = new System.Tuple<string, string, string>("Maintenance Instructions For Specific Interval", "Wartungsanweisung für Intervall", "단일 주기 예방정비 지침");
    internal static readonly System.Tuple<string, string, string> MaintenanceInstructionsForSpecificIntervalDescription = new System.Tuple<string, string, string>("Preventive maintenance instruction bundle for a specific cycle or time interval.", "Wartungsanweisungspaket für ein bestimmtes Zyklus- oder Zeitintervall.", "특정 사이클 또는 시간 주기에 대응하는 예방정비 지침 묶음.");
    internal static readonly FSharpOption<string> MaintenanceInstructionsForSpecificIntervalValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceInstructionsForSpecificIntervalUnit = null;
    /// <summary>
    /// Per its description, BasicMaintenanceInformation groups four concepts for one interval
    /// bundle: MaintenanceId, MaintenanceTitle, MaintenanceType and MaintenanceInterval.
    /// SafetyNotice follows them in declaration order.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> BasicMaintenanceInformationLabel = new System.Tuple<string, string, string>("Basic Maintenance Information", "Grundlegende Wartungsinformationen", "기본 정비 정보");
    internal static readonly System.Tuple<string, string, string> BasicMaintenanceInformationDescription = new System.Tuple<string, string, string>("Core identification, type, interval, and safety lockout notice for the maintenance instruction.", "Grundlegende Kennung, Wartungsart, Intervall und Sicherheitshinweise der Wartungsanweisung.", "정비 ID·정비 유형·점검 주기·LOTO 안전수칙 등 기본 정비 정보.");
    internal static readonly FSharpOption<string> BasicMaintenanceInformationValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> BasicMaintenanceInformationUnit = null;
    internal static readonly System.Tuple<string, string, string> MaintenanceIdLabel = new System.Tuple<string, string, string>("Maintenance ID", "Wartungs-ID", "정비 식별자");
    internal static readonly System.Tuple<string, string, string> MaintenanceIdDescription = new System.Tuple<string, string, string>("Unique identifier of the maintenance plan entry.", "Eindeutige Kennung des Wartungsplaneintrags.", "예방정비 항목의 고유 식별자.");
    internal static readonly FSharpOption<string> MaintenanceIdValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceIdUnit = null;
    /// <summary>
    /// MaintenanceTitle is a multilingual text leaf, while MaintenanceId above it is plain STRING.
    /// Identifiers stay language-neutral and titles are translated.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> MaintenanceTitleLabel = new System.Tuple<string, string, string>("Maintenance Title", "Wartungstitel", "정비 제목");
    internal static readonly System.Tuple<string, string, string> MaintenanceTitleDescription = new System.Tuple<string, string, string>("Multilingual title summarizing the preventive maintenance task.", "Mehrsprachiger Titel der präventiven Wartungsaufgabe.", "예방정비 작업을 요약하는 다국어 제목.");
    internal static readonly FSharpOption<string> MaintenanceTitleValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceTitleUnit = null;
    internal static readonly System.Tuple<string, string, string> MaintenanceTypeLabel = new System.Tuple<string, string, string>("Maintenance Type", "Wartungsart", "정비 유형");
    /// <summary>
    /// Preventive, Inspection and ConditionBased appear only as examples inside this description.
    /// The value type is plain STRING, so this class accepts any maintenance type text.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> MaintenanceTypeDescription = new System.Tuple<string, string, string>("Maintenance classification per DIN EN 13306 (Preventive, Inspection, or ConditionBased).", "Wartungsart nach DIN EN 13306 (Preventive, Inspection oder ConditionBased).", "DIN EN 13306 기준 정비 분류(Preventive, Inspection, ConditionBased).");
    internal static readonly FSharpOption<string> MaintenanceTypeValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceTypeUnit = null;
    /// <summary>
    /// MaintenanceInterval is a container with a None value type and a None unit. Its number and
    /// its unit are stored as two separate leaves. Per those leaves, an interval of 500 cycles is a
    /// REAL_COUNT value 500 under IntervalValue plus the text "cycles" under IntervalUnit.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> MaintenanceIntervalLabel = new System.Tuple<string, string, string>("Maintenance Interval", "Wartungsintervall", "점검 주기");
    internal static readonly System.Tuple<string, string, string> MaintenanceIntervalDescription = new System.Tuple<string, string, string>("Scheduled recurrence interval and engineering unit (cycles or operating hours).", "Geplantes Wiederholungsintervall samt Einheit (Zyklen oder Betriebsstunden).", "정비 수행 주기 수치 및 단위(cycles 또는 h).");
    internal static readonly FSharpOption<string> MaintenanceIntervalValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceIntervalUnit = null;
    internal static readonly System.Tuple<string, string, string> IntervalValueLabel = new System.Tuple<string, string, string>("Interval Value", "Intervallwert", "주기 수치");
    internal static readonly System.Tuple<string, string, string> IntervalValueDescription = new System.Tuple<string, string, string>("Numeric recurrence threshold triggering preventive maintenance.", "Numerischer Schwellenwert zur Auslösung der Wartung.", "예방정비를 수행해야 하는 주기 수치.");
    /// <summary>
    /// REAL_COUNT is a count allowed to carry a fraction, and it has no unit reference. Formatting
    /// 1500.5 with InvariantCultureInfo gives "1500.5"; under a culture that uses a decimal comma
    /// it would give "1500,5".
    /// </summary>
    internal static readonly FSharpOption<string> IntervalValueValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("REAL_COUNT");
    internal static readonly FSharpOption<System.Tuple<string, string>> IntervalValueUnit = null;
    internal static readonly System.Tuple<string, string, string> IntervalUnitLabel = new System.Tuple<string, string, string>("Interval Unit", "Intervalleinheit", "주기 단위");
    internal static readonly System.Tuple<string, string, string> IntervalUnitDescription = new System.Tuple<string, string, string>("Unit of the maintenance interval (for example cycles or h).", "Einheit des Wartungsintervalls (z. B. cycles oder h).", "점검 주기 단위(예: cycles, h).");
    /// <summary>
    /// The interval unit is stored as a STRING value, such as "cycles" or "h" from the description.
    /// It is not a unit reference, which is why IntervalUnitUnit and IntervalValueUnit both stay
    /// None.
    /// </summary>
    internal static readonly FSharpOption<string> IntervalUnitValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> IntervalUnitUnit = null;
    internal static readonly System.Tuple<string, string, string> SafetyNoticeLabel = new System.Tuple<string, string, string>("Safety Notice", "Sicherheitshinweis", "안전수칙 및 LOTO 주의사항");
    internal static readonly System.Tuple<string, string, string> SafetyNoticeDescription = new System.Tuple<string, string, string>("Multilingual safety lockout and interlock precautions before performing maintenance.", "Mehrsprachige LOTO- und Verriegelungs-Sicherheitshinweise vor Wartungsarbeiten.", "정비 전 필수 LOTO·원점복귀·인터록 안전수칙.");
    /// <summary>
    /// SafetyNotice is translatable text describing lockout precautions for the whole interval
    /// bundle. The per-step flag SafetyLockoutRequired further down is a separate BOOLEAN that can
    /// differ step by step.
    /// </summary>
    internal static readonly FSharpOption<string> SafetyNoticeValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> SafetyNoticeUnit = null;
    /// <summary>
    /// MaintenanceTechnicians is a list whose items are MaintenanceTechnician collections. Each
    /// item pairs one Qualification with one RequiredTechnicianCount.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> MaintenanceTechniciansLabel = new System.Tuple<string, string, string>("Maintenance Technicians", "Wartungspersonal", "담당 정비 인력");
    internal static readonly System.Tuple<string, string, string> MaintenanceTechniciansDescription = new System.Tuple<string, string, string>("List of required technician roles and qualifications for this maintenance interval.", "Liste der erforderlichen Qualifikationen und Anzahl des Wartungspersonals.", "해당 정비 작업에 필요한 기술자 자격 및 인원 목록.");
    internal static readonly FSharpOption<string> MaintenanceTechniciansValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceTechniciansUnit = null;
    internal static readonly System.Tuple<string, string, string> MaintenanceTechnicianLabel = new System.Tuple<string, string, string>("Maintenance Technician", "Wartungstechniker", "정비 담당자 요건");
    internal static readonly System.Tuple<string, string, string> MaintenanceTechnicianDescription = new System.Tuple<string, string, string>("Single technician qualification and headcount requirement.", "Einzelne Qualifikations- und Personalbedarfsanforderung.", "단일 정비 담당자 자격 및 필요 인원 요건.");
    internal static readonly FSharpOption<string> MaintenanceTechnicianValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceTechnicianUnit = null;
    internal static readonly System.Tuple<string, string, string> QualificationLabel = new System.Tuple<string, string, string>("Technician Qualification", "Qualifikation", "필요 자격");
    internal static readonly System.Tuple<string, string, string> QualificationDescription = new System.Tuple<string, string, string>("Required technical qualification or certification for safe maintenance execution.", "Erforderliche Fachqualifikation für die sichere Durchführung der Wartung.", "안전한 정비 수행을 위한 필수 기술 자격.");
    internal static readonly FSharpOption<string> QualificationValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> QualificationUnit = null;
    internal static readonly System.Tuple<string, string, string> RequiredTechnicianCountLabel = new System.Tuple<string, string, string>("Required Technician Count", "Anzahl Techniker", "필요 인원 수");
    internal static readonly System.Tuple<string, string, string> RequiredTechnicianCountDescription = new System.Tuple<string, string, string>("Minimum number of qualified technicians required for the task.", "Mindestanzahl qualifizierter Techniker für die Aufgabe.", "작업 수행에 필요한 최소 인원 수.");
    /// <summary>
    /// INTEGER_COUNT marks a whole-number count. Per the description it is a minimum headcount, so
    /// a value of 2 means at least two technicians with the stated Qualification. Neither zero nor
    /// negative values are excluded by anything in this class.
    /// </summary>
    internal static readonly FSharpOption<string> RequiredTechnicianCountValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("INTEGER_COUNT");
    internal static readonly FSharpOption<System.Tuple<string, string>> RequiredTechnicianCountUnit = null;
    internal static readonly System.Tuple<string, string, string> ListMaintenanceStepsLabel = new System.Tuple<string, string, string>("List of Maintenance Steps", "Liste der Wartungsschritte", "단계별 정비 체크리스트");
    /// <summary>
    /// ListMaintenanceSteps is an ordered list container. Its items are MaintenanceStep collections
    /// with the StepNumber, StepTitle, StepDescription, TargetWorkRef and SafetyLockoutRequired
    /// leaves that follow in declaration order.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> ListMaintenanceStepsDescription = new System.Tuple<string, string, string>("Ordered sequence of actionable inspection and servicing steps linked to control works.", "Geordnete Abfolge von Prüf- und Wartungsschritten mit Bezug zu Steuerungsschritten.", "설비 제어 작업(Work)과 연결된 단계별 점검·정비 절차 목록.");
    internal static readonly FSharpOption<string> ListMaintenanceStepsValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> ListMaintenanceStepsUnit = null;
    internal static readonly System.Tuple<string, string, string> MaintenanceStepLabel = new System.Tuple<string, string, string>("Maintenance Step", "Wartungsschritt", "개별 정비 단계");
    internal static readonly System.Tuple<string, string, string> MaintenanceStepDescription = new System.Tuple<string, string, string>("Single actionable maintenance step specifying sequence order, description, target work reference, and lockout flag.", "Einzelner Wartungsschritt mit Reihenfolge, Beschreibung, Referenz und LOTO-Kennzeichen.", "순번·설명·대상 Work 참조·잠금(LOTO) 여부를 포함하는 단일 정비 단계.");
    internal static readonly FSharpOption<string> MaintenanceStepValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceStepUnit = null;
    internal static readonly System.Tuple<string, string, string> StepNumberLabel = new System.Tuple<string, string, string>("Step Number", "Schrittnummer", "단계 번호");
    internal static readonly System.Tuple<string, string, string> StepNumberDescription = new System.Tuple<string, string, string>("One-based sequential step number in the maintenance procedure.", "Fortlaufende Nummer des Wartungsschritts (ab 1).", "정비 절차 내 1부터 시작하는 단계 번호.");
    /// <summary>
    /// StepNumber is an INTEGER_COUNT that the description defines as one-based. The first step is
    /// 1 and the fifth is 5, so converting to a zero-based list index means subtracting one.
    /// </summary>
    internal static readonly FSharpOption<string> StepNumberValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("INTEGER_COUNT");
    internal static readonly FSharpOption<System.Tuple<string, string>> StepNumberUnit = null;
    internal static readonly System.Tuple<string, string, string> StepTitleLabel = new System.Tuple<string, string, string>("Step Title", "Schritttitel", "단계 제목");
    internal static readonly System.Tuple<string, string, string> StepTitleDescription = new System.Tuple<string, string, string>("Multilingual title of the maintenance step.", "Mehrsprachiger Titel des Wartungsschritts.", "정비 단계의 다국어 제목.");
    internal static readonly FSharpOption<string> StepTitleValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> StepTitleUnit = null;
    internal static readonly System.Tuple<string, string, string> StepDescriptionLabel = new System.Tuple<string, string, string>("Step Description", "Schrittbeschreibung", "단계 상세 지침");
    internal static readonly System.Tuple<string, string, string> StepDescriptionDescription = new System.Tuple<string, string, string>("Multilingual detailed inspection or servicing instructions derived from control safety and I/O specs.", "Mehrsprachige detaillierte Prüf- und Wartungsanweisung auf Basis von Sicherheits- und E/A-Spezifikationen.", "인터록·워치독·센서/액추에이터 규격에 근거한 다국어 상세 정비 지침.");
    /// <summary>
    /// StepDescription, like StepTitle, is translatable text. The descriptions give StepTitle the
    /// short heading and StepDescription the detailed instructions for the same step.
    /// </summary>
    internal static readonly FSharpOption<string> StepDescriptionValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> StepDescriptionUnit = null;
    internal static readonly System.Tuple<string, string, string> TargetWorkRefLabel = new System.Tuple<string, string, string>("Target Control Reference", "Steuerungsreferenz", "대상 제어 모델 참조");
    internal static readonly System.Tuple<string, string, string> TargetWorkRefDescription = new System.Tuple<string, string, string>("AAS ModelReference linking the maintenance step to the corresponding SequenceControlData submodel.", "AAS-ModelReference vom Wartungsschritt zum zugehörigen SequenceControlData-Teilmodell.", "해당 정비 단계를 설비의 SequenceControlData 서브모델에 연결하는 ModelReference.");
    /// <summary>
    /// TargetWorkRef leaves its value type None even though it is not a container. Per its
    /// description it is a ModelReference to another submodel, so its content is a reference rather
    /// than a typed property value.
    /// </summary>
    internal static readonly FSharpOption<string> TargetWorkRefValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> TargetWorkRefUnit = null;
    internal static readonly System.Tuple<string, string, string> SafetyLockoutRequiredLabel = new System.Tuple<string, string, string>("Safety Lockout Required", "LOTO erforderlich", "전원·공압 차단(LOTO) 필수 여부");
    internal static readonly System.Tuple<string, string, string> SafetyLockoutRequiredDescription = new System.Tuple<string, string, string>("Boolean flag indicating whether energy isolation (LOTO) is mandatory for this step.", "Boolesches Kennzeichen, ob Energietrennung (LOTO) für diesen Schritt zwingend erforderlich ist.", "해당 정비 단계 수행 전 전원·공압 차단(LOTO)이 필수인지 여부.");
    /// <summary>
    /// SafetyLockoutRequired is a BOOLEAN on each step, so a procedure can mix steps that need
    /// energy isolation with steps that do not.
    /// </summary>
    internal static readonly FSharpOption<string> SafetyLockoutRequiredValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("BOOLEAN");
    internal static readonly FSharpOption<System.Tuple<string, string>> SafetyLockoutRequiredUnit = null;
    /// <summary>
    /// EstimatedDurationMinutes is the only concept with five fields instead of four. It is also
    /// the only one whose unit option is Some. Its value type is REAL_MEASURE, a measured quantity
    /// that carries a unit, unlike the unitless REAL_COUNT used for intervals and remaining life.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> EstimatedDurationMinutesLabel = new System.Tuple<string, string, string>("Estimated Duration (min)", "Geschätzte Dauer (min)", "예상 소요 시간 (분)");
    internal static readonly System.Tuple<string, string, string> EstimatedDurationMinutesDescription = new System.Tuple<string, string, string>("Estimated duration required by a technician to execute the maintenance step in minutes.", "Geschätzte Ausführungsdauer des Wartungsschritts in Minuten.", "정비 단계 수행에 필요한 예상 시간(분).");
    internal static readonly FSharpOption<string> EstimatedDurationMinutesValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("REAL_MEASURE");
    /// <summary>
    /// This is a (symbol, identifier) pair: Item1 is the display symbol "min" and Item2 is the
    /// unit's identifier string. It does not follow the "Unit" suffix used by every other group, so
    /// no field named EstimatedDurationMinutesUnit exists.
    /// </summary>
    internal static readonly System.Tuple<string, string> EstimatedDurationMinutesUnitSymbol = new System.Tuple<string, string>("min", "0173-1#05-AAA651#002");
    /// <summary>
    /// Some wraps EquipmentLifecycleSubmodels.PairValue071, not the
    /// EstimatedDurationMinutesUnitSymbol tuple above. The two are separate objects, and changing
    /// the symbol pair here does not change this option.
    /// </summary>
    internal static readonly FSharpOption<System.Tuple<string, string>> EstimatedDurationMinutesUnitReference = FSharpOption<System.Tuple<string, string>>.Some(EquipmentLifecycleSubmodels.PairValue071);
    /// <summary>
    /// MaintenanceSparePartList is a list container. Its items are MaintenanceSparePart
    /// collections, each with the PartName, PartReference and PartQuantity leaves that follow.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> MaintenanceSparePartListLabel = new System.Tuple<string, string, string>("Maintenance Spare Part List", "Ersatzteilliste", "예비품·소모품 목록");
    internal static readonly System.Tuple<string, string, string> MaintenanceSparePartListDescription = new System.Tuple<string, string, string>("List of spare parts, actuators, sensors, or consumables associated with this maintenance interval.", "Liste der Ersatzteile, Aktoren, Sensoren oder Verbrauchsmaterialien für dieses Intervall.", "해당 정비 주기에서 점검·교체 대상이 되는 예비품·소모품 목록.");
    internal static readonly FSharpOption<string> MaintenanceSparePartListValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceSparePartListUnit = null;
    internal static readonly System.Tuple<string, string, string> MaintenanceSparePartLabel = new System.Tuple<string, string, string>("Maintenance Spare Part", "Ersatzteil", "예비품 항목");
    internal static readonly System.Tuple<string, string, string> MaintenanceSparePartDescription = new System.Tuple<string, string, string>("Single spare part or consumable item required for servicing.", "Einzelnes Ersatzteil oder Verbrauchsmaterial für die Wartung.", "정비에 필요한 단일 예비품 또는 소모품 항목.");
    internal static readonly FSharpOption<string> MaintenanceSparePartValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceSparePartUnit = null;
    internal static readonly System.Tuple<string, string, string> PartNameLabel = new System.Tuple<string, string, string>("Part Name", "Bauteilname", "부품명");
    internal static readonly System.Tuple<string, string, string> PartNameDescription = new System.Tuple<string, string, string>("Logical name or channel designation of the spare part.", "Bezeichnung oder Kanalname des Ersatzteils.", "예비품 또는 채널 명칭.");
    internal static readonly FSharpOption<string> PartNameValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> PartNameUnit = null;
    internal static readonly System.Tuple<string, string, string> PartReferenceLabel = new System.Tuple<string, string, string>("Part Reference", "Bauteilreferenz", "부품 참조 코드");
    /// <summary>
    /// PartReference is plain STRING. Per the description it may hold a catalog number, a tag or a
    /// qualified work reference, so its form is not fixed and no parsing rule applies here.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> PartReferenceDescription = new System.Tuple<string, string, string>("Catalog, tag, or qualified work reference identifying the replaceable part.", "Katalog-, Tag- oder qualifizierte Referenz zur Identifikation des Ersatzteils.", "교체 부품을 식별하는 카탈로그·태그·제어 참조 코드.");
    internal static readonly FSharpOption<string> PartReferenceValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> PartReferenceUnit = null;
    internal static readonly System.Tuple<string, string, string> PartQuantityLabel = new System.Tuple<string, string, string>("Part Quantity", "Stückzahl", "소요 수량");
    internal static readonly System.Tuple<string, string, string> PartQuantityDescription = new System.Tuple<string, string, string>("Required quantity of this spare part per maintenance cycle.", "Benötigte Stückzahl dieses Ersatzteils je Wartungszyklus.", "1회 정비 주기당 필요한 부품 수량.");
    /// <summary>
    /// PartQuantity is an INTEGER_COUNT counted per maintenance cycle. A quantity of 2 on an
    /// interval performed three times therefore needs 6 parts over those three cycles.
    /// </summary>
    internal static readonly FSharpOption<string> PartQuantityValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("INTEGER_COUNT");
    internal static readonly FSharpOption<System.Tuple<string, string>> PartQuantityUnit = null;
    /// <summary>
    /// The predictive-maintenance group starts here. Its ConceptSpecEntries keys share a URL prefix
    /// ending in the concept name and "/1/0", the same scheme as the maintenance-instructions group
    /// but under a different path segment.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> PredictiveMaintenanceLabel = new System.Tuple<string, string, string>("Predictive Maintenance", "Vorausschauende Wartung", "예지보전 (AI 잔여수명·건전성 진단)");
    internal static readonly System.Tuple<string, string, string> PredictiveMaintenanceDescription = new System.Tuple<string, string, string>("IDTA 02048-1-0 Submodel quantifying remaining useful life (RUL/RUC), pre-alerts, maintenance triggers, and EVDAZA Soft-Omega condition indicators.", "IDTA-02048-1-0-Teilmodell für Restlebensdauerprognosen (RUL/RUC), Vorwarnungen, Wartungsauslöser und Zustandsindikatoren.", "잔여수명(RUL/RUC)·사전 경보·정비 필요 판정 및 EVDAZA 소프트 오메가 건전성 지표를 교환하는 IDTA 02048-1-0 공식 서브모델.");
    internal static readonly FSharpOption<string> PredictiveMaintenanceValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> PredictiveMaintenanceUnit = null;
    /// <summary>
    /// Per its description, RemainingUsefulLifePrediction is the central container. It holds
    /// PredictionStatus, the remaining-life value and unit, PredictionModelInformation,
    /// ListPreAlerts and the AlertAfterExceedingRemainingUsableLife block.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> RemainingUsefulLifePredictionLabel = new System.Tuple<string, string, string>("Remaining Useful Life Prediction", "Restlebensdauerprognose", "잔여수명(RUL) 예측");
    internal static readonly System.Tuple<string, string, string> RemainingUsefulLifePredictionDescription = new System.Tuple<string, string, string>("IDTA 02048-1-0 container for estimated remaining useful life, prediction model metadata, pre-alerts, and maintenance threshold alerts.", "IDTA-02048-1-0-Container für Restlebensdauer, Prognosemodell-Metadaten, Vorwarnungen und Wartungsalarme.", "예상 잔여수명·예측 모델 정보·사전 경보·정비 필요 경보를 담는 IDTA 02048-1-0 핵심 구획.");
    internal static readonly FSharpOption<string> RemainingUsefulLifePredictionValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> RemainingUsefulLifePredictionUnit = null;
    internal static readonly System.Tuple<string, string, string> PredictionStatusLabel = new System.Tuple<string, string, string>("Prediction Status", "Prognosestatus", "예측 상태");
    /// <summary>
    /// The description names three status strings: MEASURED_ACTIVE, FIXTURE_SIMULATED and
    /// NOT_RUN_AWAITING_OBSERVATIONS. The value type is plain STRING, so these names are not
    /// enforced here. Consumers matching them must use exact, case-sensitive spellings.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> PredictionStatusDescription = new System.Tuple<string, string, string>("Execution and evidence state of the predictive maintenance forecast (MEASURED_ACTIVE, FIXTURE_SIMULATED, or NOT_RUN_AWAITING_OBSERVATIONS).", "Ausführungs- und Nachweisstatus der Prognose (MEASURED_ACTIVE, FIXTURE_SIMULATED oder NOT_RUN_AWAITING_OBSERVATIONS).", "예지보전 예측의 실행·근거 상태(실측 활성 / 시뮬레이션 픽스처 / 미실행 대기).");
    internal static readonly FSharpOption<string> PredictionStatusValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> PredictionStatusUnit = null;
    internal static readonly System.Tuple<string, string, string> RemainingUsefulLifeValueLabel = new System.Tuple<string, string, string>("Remaining Useful Life Value", "Restlebensdauerwert", "잔여수명 추정치 (RUC)");
    /// <summary>
    /// Per the description, the remaining life counts operating cycles until the work that degrades
    /// fastest reaches its pre-fault threshold. A reading of 1200 therefore means about 1200 more
    /// cycles for that worst work item, not for every work item.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> RemainingUsefulLifeValueDescription = new System.Tuple<string, string, string>("Estimated remaining useful operating cycles before the worst drifting work reaches its pre-fault watchdog threshold.", "Geschätzte verbleibende Nutzungszyklen bis zum Erreichen der Vor-Fehler-Grenze.", "가장 빠르게 열화되는 공정이 사전 고장 워치독 임계치에 도달하기까지의 추정 잔여 사이클(RUC).");
    internal static readonly FSharpOption<string> RemainingUsefulLifeValueValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("REAL_COUNT");
    internal static readonly FSharpOption<System.Tuple<string, string>> RemainingUsefulLifeValueUnit = null;
    internal static readonly System.Tuple<string, string, string> RemainingUsefulLifeUnitLabel = new System.Tuple<string, string, string>("Remaining Useful Life Unit", "Einheit der Restlebensdauer", "잔여수명 단위");
    internal static readonly System.Tuple<string, string, string> RemainingUsefulLifeUnitDescription = new System.Tuple<string, string, string>("Wear-relevant engineering unit for the remaining useful life value (cycles).", "Verschleißrelevante Einheit des Restlebensdauerwerts (cycles).", "잔여수명 수치의 마모 기준 단위(cycles).");
    /// <summary>
    /// As with IntervalUnit, the remaining-life unit is stored as a STRING value ("cycles" per the
    /// description) rather than as a unit reference. RemainingUsefulLifeValueUnit therefore stays
    /// None.
    /// </summary>
    internal static readonly FSharpOption<string> RemainingUsefulLifeUnitValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> RemainingUsefulLifeUnitUnit = null;
    /// <summary>
    /// PredictionModelInformation is a container whose two leaves come next: ModelType as plain
    /// STRING and ModelDescription as translatable text.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> PredictionModelInformationLabel = new System.Tuple<string, string, string>("Prediction Model Information", "Informationen zum Prognosemodell", "예측 모델 정보");
    internal static readonly System.Tuple<string, string, string> PredictionModelInformationDescription = new System.Tuple<string, string, string>("Metadata describing the mathematical or AI forecasting algorithm producing the RUL and health indicators.", "Metadaten zum mathematischen oder KI-basierten Prognosemodell für RUL und Zustandsindikatoren.", "잔여수명과 건전성 지표를 산출한 수학·AI 예측 모델의 메타데이터.");
    internal static readonly FSharpOption<string> PredictionModelInformationValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> PredictionModelInformationUnit = null;
    internal static readonly System.Tuple<string, string, string> ModelTypeLabel = new System.Tuple<string, string, string>("Prediction Model Type", "Modelltyp", "예측 모델 유형");
    internal static readonly System.Tuple<string, string, string> ModelTypeDescription = new System.Tuple<string, string, string>("Algorithmic family of the predictive maintenance model.", "Algorithmische Klasse des Prognosemodells.", "예지보전 모델의 알고리즘 유형.");
    internal static readonly FSharpOption<string> ModelTypeValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> ModelTypeUnit = null;
    internal static readonly System.Tuple<string, string, string> ModelDescriptionLabel = new System.Tuple<string, string, string>("Prediction Model Description", "Modellbeschreibung", "예측 모델 설명");
    internal static readonly System.Tuple<string, string, string> ModelDescriptionDescription = new System.Tuple<string, string, string>("Multilingual description of the forecasting equations, drift screening, and caveats.", "Mehrsprachige Beschreibung der Prognosegleichungen, Driftanalyse und Einschränkungen.", "예측 수식·드리프트 분석 및 해석 한계를 설명하는 다국어 기술.");
    internal static readonly FSharpOption<string> ModelDescriptionValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> ModelDescriptionUnit = null;
    /// <summary>
    /// ListPreAlerts is an ordered list container. Its items are PreAlert collections, each with a
    /// PreAlertMessage and a PreAlertValue; the description also mentions a suspect work.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> ListPreAlertsLabel = new System.Tuple<string, string, string>("List of Pre-Alerts", "Liste der Vorwarnungen", "사전 경보 목록");
    internal static readonly System.Tuple<string, string, string> ListPreAlertsDescription = new System.Tuple<string, string, string>("Ordered list of early wear or soft-Omega degradation pre-alerts raised prior to hard failure.", "Geordnete Liste von Frühwarnungen bei Verschleiß- oder Soft-Omega-Drift vor einem Ausfall.", "고장 도달 전 마모·소프트 오메가 열화 징후에 대한 사전 경보 목록.");
    internal static readonly FSharpOption<string> ListPreAlertsValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> ListPreAlertsUnit = null;
    internal static readonly System.Tuple<string, string, string> PreAlertLabel = new System.Tuple<string, string, string>("Pre-Alert", "Vorwarnung", "사전 경보 항목");
    internal static readonly System.Tuple<string, string, string> PreAlertDescription = new System.Tuple<string, string, string>("Single pre-alert entry specifying message, remaining threshold value, and suspect work.", "Einzelne Vorwarnung mit Meldung, Schwellenwert und betroffenem Arbeitsschritt.", "경보 메시지·임계치·이상 대상 공정을 포함하는 단일 사전 경보 항목.");
    internal static readonly FSharpOption<string> PreAlertValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> PreAlertUnit = null;
    internal static readonly System.Tuple<string, string, string> PreAlertMessageLabel = new System.Tuple<string, string, string>("Pre-Alert Message", "Vorwarnmeldung", "사전 경보 메시지");
    internal static readonly System.Tuple<string, string, string> PreAlertMessageDescription = new System.Tuple<string, string, string>("Multilingual diagnostic pre-alert message advising preventive inspection.", "Mehrsprachige Vorwarnmeldung mit Empfehlung zur präventiven Inspektion.", "예방 점검을 권고하는 다국어 사전 경보 메시지.");
    internal static readonly FSharpOption<string> PreAlertMessageValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> PreAlertMessageUnit = null;
    internal static readonly System.Tuple<string, string, string> PreAlertValueLabel = new System.Tuple<string, string, string>("Pre-Alert Value", "Vorwarnschwelle", "사전 경보 임계치");
    internal static readonly System.Tuple<string, string, string> PreAlertValueDescription = new System.Tuple<string, string, string>("Configured wear-relevant pre-alert threshold value (cycles).", "Konfigurierter verschleißrelevanter Vorwarnschwellenwert (Zyklen).", "사전 경보가 발령되는 마모 기준 임계치(cycles).");
    /// <summary>
    /// PreAlertValue is a REAL_COUNT threshold in cycles. Per the remaining-life description, a
    /// pre-alert set at 500 would relate to the moment the remaining-life estimate falls to 500
    /// cycles. Nothing in this class compares the two values.
    /// </summary>
    internal static readonly FSharpOption<string> PreAlertValueValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("REAL_COUNT");
    internal static readonly FSharpOption<System.Tuple<string, string>> PreAlertValueUnit = null;
    /// <summary>
    /// AlertAfterExceedingRemainingUsableLife is a container that groups the AlertMessage and
    /// MaintenanceRequired leaves after it. It has no value of its own, so its value type is None.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> AlertAfterExceedingRemainingUsableLifeLabel = new System.Tuple<string, string, string>("Alert After Exceeding Remaining Usable Life", "Alarm bei Überschreitung der Restlebensdauer", "잔여수명 초과·정비 경보");
    internal static readonly System.Tuple<string, string, string> AlertAfterExceedingRemainingUsableLifeDescription = new System.Tuple<string, string, string>("Alarm block indicating whether active maintenance intervention is required.", "Alarmblock, der anzeigt, ob eine sofortige Wartungsmaßnahme erforderlich ist.", "즉시 정비 개입이 필요한지 여부를 알리는 경보 구획.");
    internal static readonly FSharpOption<string> AlertAfterExceedingRemainingUsableLifeValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> AlertAfterExceedingRemainingUsableLifeUnit = null;
    internal static readonly System.Tuple<string, string, string> AlertMessageLabel = new System.Tuple<string, string, string>("Alert Message", "Alarmmeldung", "정비 경보 메시지");
    internal static readonly System.Tuple<string, string, string> AlertMessageDescription = new System.Tuple<string, string, string>("Multilingual maintenance alert message emitted when RUL or integrity limits are breached.", "Mehrsprachige Wartungsalarmmeldung bei Überschreitung von RUL- oder Integritätsgrenzen.", "잔여수명 또는 건전성 임계치 초과 시 발행되는 다국어 정비 경보 메시지.");
    internal static readonly FSharpOption<string> AlertMessageValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> AlertMessageUnit = null;
    internal static readonly System.Tuple<string, string, string> MaintenanceRequiredLabel = new System.Tuple<string, string, string>("Maintenance Required", "Wartung erforderlich", "정비 필요 여부");
    internal static readonly System.Tuple<string, string, string> MaintenanceRequiredDescription = new System.Tuple<string, string, string>("Boolean flag indicating whether equipment maintenance is required based on verified condition evidence.", "Boolesches Kennzeichen, ob auf Basis der Zustandsdaten eine Wartung erforderlich ist.", "관측된 건전성 근거상 설비 정비가 필요한지 여부를 나타내는 불리언 값.");
    /// <summary>
    /// MaintenanceRequired is a BOOLEAN. Per its description it is set from verified condition
    /// evidence rather than from the alert message text, so the flag and the message are
    /// independent values.
    /// </summary>
    internal static readonly FSharpOption<string> MaintenanceRequiredValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("BOOLEAN");
    internal static readonly FSharpOption<System.Tuple<string, string>> MaintenanceRequiredUnit = null;
    /// <summary>
    /// ConditionIndicators is an ordered list with one ConditionIndicator collection per work. The
    /// leaves defined below for each item are ConditionLevel and RecommendedMaintenanceAction.
    /// </summary>
    internal static readonly System.Tuple<string, string, string> ConditionIndicatorsLabel = new System.Tuple<string, string, string>("Condition Indicators", "Zustandsindikatoren", "공정별 건전성 지표 목록");
    internal static readonly System.Tuple<string, string, string> ConditionIndicatorsDescription = new System.Tuple<string, string, string>("Ordered list of per-work EVDAZA Soft-Omega, drift, SPC correlation, and condition level indicators.", "Geordnete Liste der Zustandsindikatoren je Arbeitsschritt (Soft-Omega, Drift, SPC-Korrelation, Zustandsstufe).", "개별 Work별 소프트 오메가·드리프트·SPC 상관·건전성 등급 지표 목록.");
    internal static readonly FSharpOption<string> ConditionIndicatorsValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> ConditionIndicatorsUnit = null;
    internal static readonly System.Tuple<string, string, string> ConditionIndicatorLabel = new System.Tuple<string, string, string>("Condition Indicator", "Zustandsindikator", "공정 건전성 지표");
    internal static readonly System.Tuple<string, string, string> ConditionIndicatorDescription = new System.Tuple<string, string, string>("Single per-work condition monitoring and prognostic indicator record.", "Einzelner Zustands- und Prognoseindikator für einen Arbeitsschritt.", "단일 Work에 대한 상태감시·예지진단 지표 레코드.");
    internal static readonly FSharpOption<string> ConditionIndicatorValueType = null;
    internal static readonly FSharpOption<System.Tuple<string, string>> ConditionIndicatorUnit = null;
    internal static readonly System.Tuple<string, string, string> ConditionLevelLabel = new System.Tuple<string, string, string>("Condition Level", "Zustandsstufe", "건전성 등급");
    internal static readonly System.Tuple<string, string, string> ConditionLevelDescription = new System.Tuple<string, string, string>("Normalized asset health severity level (OK, WARNING, CRITICAL, or NOT_RUN).", "Normierte Zustandsstufe des Assets (OK, WARNING, CRITICAL oder NOT_RUN).", "정규화된 설비 건전성 등급(OK, WARNING, CRITICAL, NOT_RUN).");
    /// <summary>
    /// ConditionLevel is plain STRING. The description lists OK, WARNING, CRITICAL and NOT_RUN,
    /// where NOT_RUN marks a work that has not been evaluated rather than a healthy one. This class
    /// does not check the value against that list.
    /// </summary>
    internal static readonly FSharpOption<string> ConditionLevelValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING");
    internal static readonly FSharpOption<System.Tuple<string, string>> ConditionLevelUnit = null;
    internal static readonly System.Tuple<string, string, string> RecommendedMaintenanceActionLabel = new System.Tuple<string, string, string>("Recommended Maintenance Action", "Empfohlene Wartungsmaßnahme", "권고 정비 조치");
    internal static readonly System.Tuple<string, string, string> RecommendedMaintenanceActionDescription = new System.Tuple<string, string, string>("Multilingual recommended maintenance action localized to the dominant degradation cause.", "Mehrsprachige empfohlene Wartungsmaßnahme bezogen auf die Hauptursache der Degradation.", "지배적 열화 원인에 대응하는 다국어 권고 정비 조치.");
    /// <summary>
    /// RecommendedMaintenanceAction is the last concept in declaration order and the last entry of
    /// ConceptSpecEntries. New concepts appended to both sequences keep their orders aligned.
    /// </summary>
    internal static readonly FSharpOption<string> RecommendedMaintenanceActionValueType = Microsoft.FSharp.Core.FSharpOption<string>.Some("STRING_TRANSLATABLE");
    internal static readonly FSharpOption<System.Tuple<string, string>> RecommendedMaintenanceActionUnit = null;
    /// <summary>
    /// This is the only non-readonly field in the class. It starts at zero when the type
    /// initializes, and any code in the assembly may change it. Nothing in this class reads or
    /// writes it after initialization.
    /// </summary>
    internal static int ReservedCounter = 0;
}
