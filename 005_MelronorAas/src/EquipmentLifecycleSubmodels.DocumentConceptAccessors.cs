#pragma warning disable

using System;
using Melronor.Core;
using Melronor.Aas;
using AasRepositoryHelpers;

namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
    /// <summary>
    /// Suffix 001 mod 4 is 1, which is the unit slot. This is the only Document-level entry in the
    /// file, so the regular four-property runs start at 002. It is an F# option of a string pair,
    /// and F# core represents None as null. Callers should test it with OptionModule.IsSome or
    /// FSharpOption.get_IsSome rather than calling .Value, which throws on None.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair001 => ConceptCatalog.DocumentUnit;
    /// <summary>
    /// The first full run starts here, for DocumentIds. Suffixes 002 to 005 hold its label,
    /// description, value type and unit, which matches the mod-4 rule: 2, 3, 0, 1.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple002 => ConceptCatalog.DocumentIdsLabel;
    internal static Tuple<string, string, string> SubmodelTriple003 => ConceptCatalog.DocumentIdsDescription;
    /// <summary>
    /// A value-type entry is FSharpOption&lt;string&gt;, so a concept can have no value type at
    /// all. Because None is null at runtime, comparing the result with null is how plain C# tells
    /// the two cases apart.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText004 => ConceptCatalog.DocumentIdsValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair005 => ConceptCatalog.DocumentIdsUnit;
    /// <summary>
    /// DocumentIds (002 to 005) and DocumentId (006 to 009) are separate catalog concepts with
    /// their own four entries. Picking the wrong one looks fine at compile time because the types
    /// are identical.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple006 => ConceptCatalog.DocumentIdLabel;
    internal static Tuple<string, string, string> SubmodelTriple007 => ConceptCatalog.DocumentIdDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText008 => ConceptCatalog.DocumentIdValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair009 => ConceptCatalog.DocumentIdUnit;
    /// <summary>
    /// DocumentDomainId takes suffixes 010 to 013. Check: 10 mod 4 is 2, the label slot, and 13 mod
    /// 4 is 1, the unit slot.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple010 => ConceptCatalog.DocumentDomainIdLabel;
    internal static Tuple<string, string, string> SubmodelTriple011 => ConceptCatalog.DocumentDomainIdDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText012 => ConceptCatalog.DocumentDomainIdValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair013 => ConceptCatalog.DocumentDomainIdUnit;
    /// <summary>
    /// The DocumentIdentifier run is 014 to 017. The names and catalog members differ from
    /// DocumentId and DocumentDomainId, so each of the three must be chosen on purpose.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple014 => ConceptCatalog.DocumentIdentifierLabel;
    internal static Tuple<string, string, string> SubmodelTriple015 => ConceptCatalog.DocumentIdentifierDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText016 => ConceptCatalog.DocumentIdentifierValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair017 => ConceptCatalog.DocumentIdentifierUnit;
    /// <summary>
    /// DocumentIsPrimary takes 018 to 021. Like every concept here, its value type and unit come
    /// back as options, so a missing type or unit is None rather than an empty string.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple018 => ConceptCatalog.DocumentIsPrimaryLabel;
    internal static Tuple<string, string, string> SubmodelTriple019 => ConceptCatalog.DocumentIsPrimaryDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText020 => ConceptCatalog.DocumentIsPrimaryValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair021 => ConceptCatalog.DocumentIsPrimaryUnit;
    /// <summary>
    /// Plural and singular pairs recur from here on: DocumentClassifications and
    /// DocumentClassification, DocumentVersions and DocumentVersion, Languages and Language,
    /// DigitalFiles and DigitalFile. Each member of a pair keeps its own four-slot run.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple022 => ConceptCatalog.DocumentClassificationsLabel;
    internal static Tuple<string, string, string> SubmodelTriple023 => ConceptCatalog.DocumentClassificationsDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText024 => ConceptCatalog.DocumentClassificationsValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair025 => ConceptCatalog.DocumentClassificationsUnit;
    /// <summary>
    /// DocumentClassification is 026 to 029. Check: 26 mod 4 is 2 for the label and 29 mod 4 is 1
    /// for the unit.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple026 => ConceptCatalog.DocumentClassificationLabel;
    internal static Tuple<string, string, string> SubmodelTriple027 => ConceptCatalog.DocumentClassificationDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText028 => ConceptCatalog.DocumentClassificationValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair029 => ConceptCatalog.DocumentClassificationUnit;
    /// <summary>
    /// ClassId, ClassName and ClassificationSystem follow as three runs covering 030 to 041. For
    /// example, 030 is ClassIdLabel because 30 mod 4 is 2, and 041 is ClassificationSystemUnit
    /// because 41 mod 4 is 1.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple030 => ConceptCatalog.ClassIdLabel;
    internal static Tuple<string, string, string> SubmodelTriple031 => ConceptCatalog.ClassIdDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText032 => ConceptCatalog.ClassIdValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair033 => ConceptCatalog.ClassIdUnit;
    /// <summary>
    /// The suffixes are plain identifiers, not computed values. Inserting a concept in the middle
    /// would break the mod-4 slot rule unless every later property were renamed to keep the runs
    /// aligned.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple034 => ConceptCatalog.ClassNameLabel;
    internal static Tuple<string, string, string> SubmodelTriple035 => ConceptCatalog.ClassNameDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText036 => ConceptCatalog.ClassNameValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair037 => ConceptCatalog.ClassNameUnit;
    internal static Tuple<string, string, string> SubmodelTriple038 => ConceptCatalog.ClassificationSystemLabel;
    internal static Tuple<string, string, string> SubmodelTriple039 => ConceptCatalog.ClassificationSystemDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText040 => ConceptCatalog.ClassificationSystemValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair041 => ConceptCatalog.ClassificationSystemUnit;
    /// <summary>
    /// DocumentVersions is 042 to 045 and DocumentVersion is 046 to 049. The Languages, Language
    /// and Version runs after them stay in the same four-slot order.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple042 => ConceptCatalog.DocumentVersionsLabel;
    internal static Tuple<string, string, string> SubmodelTriple043 => ConceptCatalog.DocumentVersionsDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText044 => ConceptCatalog.DocumentVersionsValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair045 => ConceptCatalog.DocumentVersionsUnit;
    internal static Tuple<string, string, string> SubmodelTriple046 => ConceptCatalog.DocumentVersionLabel;
    internal static Tuple<string, string, string> SubmodelTriple047 => ConceptCatalog.DocumentVersionDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText048 => ConceptCatalog.DocumentVersionValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair049 => ConceptCatalog.DocumentVersionUnit;
    /// <summary>
    /// Title is 062 to 065 and SubTitle is 066 to 069. Example: 064 mod 4 is 0, the value-type
    /// slot, and it maps to ConceptCatalog.TitleValueType.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple050 => ConceptCatalog.LanguagesLabel;
    internal static Tuple<string, string, string> SubmodelTriple051 => ConceptCatalog.LanguagesDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText052 => ConceptCatalog.LanguagesValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair053 => ConceptCatalog.LanguagesUnit;
    internal static Tuple<string, string, string> SubmodelTriple054 => ConceptCatalog.LanguageLabel;
    internal static Tuple<string, string, string> SubmodelTriple055 => ConceptCatalog.LanguageDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText056 => ConceptCatalog.LanguageValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair057 => ConceptCatalog.LanguageUnit;
    internal static Tuple<string, string, string> SubmodelTriple058 => ConceptCatalog.VersionLabel;
    internal static Tuple<string, string, string> SubmodelTriple059 => ConceptCatalog.VersionDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText060 => ConceptCatalog.VersionValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair061 => ConceptCatalog.VersionUnit;
    internal static Tuple<string, string, string> SubmodelTriple062 => ConceptCatalog.TitleLabel;
    internal static Tuple<string, string, string> SubmodelTriple063 => ConceptCatalog.TitleDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText064 => ConceptCatalog.TitleValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair065 => ConceptCatalog.TitleUnit;
    internal static Tuple<string, string, string> SubmodelTriple066 => ConceptCatalog.SubTitleLabel;
    internal static Tuple<string, string, string> SubmodelTriple067 => ConceptCatalog.SubTitleDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText068 => ConceptCatalog.SubTitleValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair069 => ConceptCatalog.SubTitleUnit;
    internal static Tuple<string, string, string> SubmodelTriple070 => ConceptCatalog.DescriptionLabel;
    /// <summary>
    /// For the Description concept, the description slot (071, with 71 mod 4 equal to 3) maps to
    /// ConceptCatalog.DescriptionSummary rather than to a member named after the Description
    /// suffix. Code looking for the pattern of the other concepts will not find that name here.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple071 => ConceptCatalog.DescriptionSummary;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText072 => ConceptCatalog.DescriptionValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair073 => ConceptCatalog.DescriptionUnit;
    /// <summary>
    /// KeyWords is 074 to 077. StatusSetDate (078 to 081) and StatusValue (082 to 085) come next,
    /// each a full run.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple074 => ConceptCatalog.KeyWordsLabel;
    internal static Tuple<string, string, string> SubmodelTriple075 => ConceptCatalog.KeyWordsDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText076 => ConceptCatalog.KeyWordsValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair077 => ConceptCatalog.KeyWordsUnit;
    /// <summary>
    /// StatusSetDate's value type, 080, is an option like the rest. Its contents come from the
    /// catalog, and this getter does no checking or conversion.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple078 => ConceptCatalog.StatusSetDateLabel;
    internal static Tuple<string, string, string> SubmodelTriple079 => ConceptCatalog.StatusSetDateDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText080 => ConceptCatalog.StatusSetDateValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair081 => ConceptCatalog.StatusSetDateUnit;
    internal static Tuple<string, string, string> SubmodelTriple082 => ConceptCatalog.StatusValueLabel;
    internal static Tuple<string, string, string> SubmodelTriple083 => ConceptCatalog.StatusValueDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText084 => ConceptCatalog.StatusValueValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair085 => ConceptCatalog.StatusValueUnit;
    /// <summary>
    /// The organization concepts are 086 to 093: OrganizationShortName, then
    /// OrganizationOfficialName. Example: 090 mod 4 is 2, so 090 is OrganizationOfficialNameLabel.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple086 => ConceptCatalog.OrganizationShortNameLabel;
    internal static Tuple<string, string, string> SubmodelTriple087 => ConceptCatalog.OrganizationShortNameDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText088 => ConceptCatalog.OrganizationShortNameValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair089 => ConceptCatalog.OrganizationShortNameUnit;
    internal static Tuple<string, string, string> SubmodelTriple090 => ConceptCatalog.OrganizationOfficialNameLabel;
    internal static Tuple<string, string, string> SubmodelTriple091 => ConceptCatalog.OrganizationOfficialNameDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText092 => ConceptCatalog.OrganizationOfficialNameValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair093 => ConceptCatalog.OrganizationOfficialNameUnit;
    /// <summary>
    /// DigitalFiles is 094 to 097 and DigitalFile is 098 to 101. Example: 100 mod 4 is 0, so 100 is
    /// DigitalFileValueType.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple094 => ConceptCatalog.DigitalFilesLabel;
    internal static Tuple<string, string, string> SubmodelTriple095 => ConceptCatalog.DigitalFilesDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText096 => ConceptCatalog.DigitalFilesValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair097 => ConceptCatalog.DigitalFilesUnit;
    internal static Tuple<string, string, string> SubmodelTriple098 => ConceptCatalog.DigitalFileLabel;
    internal static Tuple<string, string, string> SubmodelTriple099 => ConceptCatalog.DigitalFileDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText100 => ConceptCatalog.DigitalFileValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair101 => ConceptCatalog.DigitalFileUnit;
    /// <summary>
    /// The maintenance concepts take 102 to 117: MaintenanceInstructions, then the plural and
    /// singular SpecificIntervals runs, then BasicMaintenanceInformation. The mod-4 rule still
    /// holds; for example, 113 mod 4 is 1, the singular interval unit.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple102 => ConceptCatalog.MaintenanceInstructionsLabel;
    internal static Tuple<string, string, string> SubmodelTriple103 => ConceptCatalog.MaintenanceInstructionsDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText104 => ConceptCatalog.MaintenanceInstructionsValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair105 => ConceptCatalog.MaintenanceInstructionsUnit;
    /// <summary>
    /// MaintenanceInstructionsForSpecificIntervals (106 to 109) and
    /// MaintenanceInstructionsForSpecificInterval (110 to 113) differ only by the trailing s. Check
    /// the catalog member name, not just the suffix range, when using them.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple106 => ConceptCatalog.MaintenanceInstructionsForSpecificIntervalsLabel;
    internal static Tuple<string, string, string> SubmodelTriple107 => ConceptCatalog.MaintenanceInstructionsForSpecificIntervalsDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText108 => ConceptCatalog.MaintenanceInstructionsForSpecificIntervalsValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair109 => ConceptCatalog.MaintenanceInstructionsForSpecificIntervalsUnit;
    internal static Tuple<string, string, string> SubmodelTriple110 => ConceptCatalog.MaintenanceInstructionsForSpecificIntervalLabel;
    internal static Tuple<string, string, string> SubmodelTriple111 => ConceptCatalog.MaintenanceInstructionsForSpecificIntervalDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText112 => ConceptCatalog.MaintenanceInstructionsForSpecificIntervalValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair113 => ConceptCatalog.MaintenanceInstructionsForSpecificIntervalUnit;
    internal static Tuple<string, string, string> SubmodelTriple114 => ConceptCatalog.BasicMaintenanceInformationLabel;
    internal static Tuple<string, string, string> SubmodelTriple115 => ConceptCatalog.BasicMaintenanceInformationDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText116 => ConceptCatalog.BasicMaintenanceInformationValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair117 => ConceptCatalog.BasicMaintenanceInformationUnit;
    /// <summary>
    /// MaintenanceId is 118 to 121. Trace: 118 = 4×29+2 gives the label, 119 the description, 120
    /// the value type and 121 the unit.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple118 => ConceptCatalog.MaintenanceIdLabel;
    internal static Tuple<string, string, string> SubmodelTriple119 => ConceptCatalog.MaintenanceIdDescription;
    internal static Microsoft.FSharp.Core.FSharpOption<string> SubmodelText120 => ConceptCatalog.MaintenanceIdValueType;
    internal static Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> SubmodelPair121 => ConceptCatalog.MaintenanceIdUnit;
    /// <summary>
    /// Suffix 122 mod 4 is 2, the label slot, so this is MaintenanceTitleLabel. A property added
    /// after it takes 123, which by the same rule is a description slot.
    /// </summary>
    internal static Tuple<string, string, string> SubmodelTriple122 => ConceptCatalog.MaintenanceTitleLabel;
}
