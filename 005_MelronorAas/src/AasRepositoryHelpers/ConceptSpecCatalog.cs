/*
 * Builds a fixed, process-wide catalog of concept specifications, each pairing a key string with a
 * short name, English/German/Korean labels and descriptions, an optional value type and an
 * optional unit. A static constructor assigns every readonly field in a set order. The millisecond
 * unit reference and its option wrapper come first, then the actuation-duration parts, and last
 * the ConceptSpecs list, which reads those fields while it is built. The Arbitrary entry and all
 * but one of the other entries come from DppTraceabilityEngine.DeclareConceptSpec. The
 * actuation-duration entry is built directly with the AasxSemantics.ConceptSpec constructor, which
 * lets it carry an extra semantic id.
 */
using System;
using System.Globalization;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Aas;

namespace AasRepositoryHelpers;

/// <summary>
/// Static and internal, so the class has no instances and is reachable only from its own assembly
/// or assemblies it grants access to. Every readonly field below is assigned in the static
/// constructor. Their references are therefore fixed once type initialization finishes. The tuples,
/// options and F# lists they point to are immutable types, so the catalog contents cannot change
/// through these fields afterwards.
/// </summary>
internal static class ConceptSpecCatalog
{
    /// <summary>
    /// UTF-8 encoding whose preamble is empty, because it is constructed with the byte-order-mark
    /// flag off. A StreamWriter or File.WriteAllText call given this instance writes the text bytes
    /// only, with nothing in front of them. One instance is created in the static constructor and
    /// shared by every caller that reads the field.
    /// </summary>
    internal static readonly UTF8Encoding Utf8NoBom;
    /// <summary>
    /// Cached reference to the culture-independent format provider. Numbers and dates formatted
    /// with it do not follow the machine's regional settings. For example,
    /// 12.5.ToString(InvariantCulture) yields "12.5" even on a German-locale machine, where the
    /// current culture would yield "12,5". The same holds when parsing: "12.5" parses to 12.5
    /// regardless of locale.
    /// </summary>
    internal static readonly CultureInfo InvariantCulture;
    /// <summary>
    /// The catalog: an immutable F# list of (key, ConceptSpec) pairs in exactly the order the array
    /// in the static constructor lists them, with the Arbitrary entry at the head and the
    /// actuation-duration entry second. An FSharpList is singly linked, so finding one key means
    /// walking from the head, which costs time linear in the number of entries. It is assigned last
    /// in the static constructor, after every field its entries read.
    /// </summary>
    internal static readonly FSharpList<Tuple<string, AasxSemantics.ConceptSpec>> ConceptSpecs;
    /// <summary>
    /// Millisecond unit as a (symbol, code) pair: Item1 is the symbol "ms" and Item2 is the code
    /// string stored beside it. DefaultUnitRef wraps this same Tuple instance, so both fields refer
    /// to one object. Tuple is immutable, so that sharing cannot let a change through one field
    /// show up in the other.
    /// </summary>
    internal static readonly Tuple<string, string> MillisecondUnitRef;
    /// <summary>
    /// Some-wrapped form of MillisecondUnitRef, kept in the optional shape that
    /// concept declarations take for their unit argument.
    /// </summary>
    internal static readonly FSharpOption<Tuple<string, string>> DefaultUnitRef;
    /// <summary>
    /// Label triple for the actuation-duration concept in English, German, Korean order, the same
    /// slot order every DeclareConceptSpec call in the list uses for its labels. It is passed by
    /// name into the ConceptSpec constructor call inside ConceptSpecs. For that reason its
    /// assignment must stay above the list, or the entry would receive null labels.
    /// </summary>
    internal static readonly Tuple<string, string, string> ActuationDurationLabels;
    /// <summary>
    /// Description triple for the actuation-duration concept, in the same English, German, Korean
    /// order as ActuationDurationLabels. Like the labels, it is read while ConceptSpecs is being
    /// built, so its assignment has to stay above that statement in the static constructor.
    /// </summary>
    internal static readonly Tuple<string, string, string> ActuationDurationDescriptions;
    /// <summary>
    /// Value-type option Some("REAL_MEASURE") used by the actuation-duration entry. The PcfCO2eq
    /// entry carries the same text but builds its own Some, so editing this field changes only the
    /// actuation-duration entry. In the list, the two REAL_MEASURE entries are also the only two
    /// that pass a unit.
    /// </summary>
    internal static readonly FSharpOption<string> RealMeasureValueType;
    /// <summary>
    /// One-element F# list holding the extra semantic id that the actuation-duration entry receives
    /// through the sixth ConceptSpec constructor argument. None of the DeclareConceptSpec calls in
    /// the list passes a list of this kind, so this is the only entry that has an extra id.
    /// </summary>
    internal static readonly FSharpList<string> ExtraSemanticIds;

    /// <summary>How many DPP concept specs are registered with AasxSemantics; 0 until the first registration.</summary>
    internal static int ConceptSpecCount;

    /// <summary>
    /// Runs exactly once, before the first access to any static member, and the runtime blocks
    /// other threads until it finishes, so concurrent first readers all see fully built fields.
    /// Statement order matters because an unassigned static readonly reference reads as null.
    /// MillisecondUnitRef must precede DefaultUnitRef, and the actuation-duration fields must
    /// precede ConceptSpecs. If any DeclareConceptSpec call or constructor throws, the first access
    /// raises TypeInitializationException, and every later access to the class throws it again for
    /// the rest of the process.
    /// </summary>
    static ConceptSpecCatalog()
    {
        // Passing false switches off the UTF-8 identifier, unlike Encoding.UTF8, whose preamble is
        // the three-byte byte order mark. Output produced with this instance therefore starts
        // directly with the first encoded character.
        Utf8NoBom = new UTF8Encoding(false);
        // Holds the same object that CultureInfo.InvariantCulture returns. Callers can pass this
        // field wherever an IFormatProvider is expected.
        InvariantCulture = CultureInfo.InvariantCulture;
        // Must come before DefaultUnitRef on the next line. If the two assignments were swapped,
        // Some would wrap a null reference, and the actuation-duration entry would carry a unit
        // that is present but null.
        MillisecondUnitRef = new Tuple<string, string>("ms", "0173-1#05-AAA650#002");
        // The ConceptSpec constructor takes the unit as an option. At runtime FSharpOption<T>.None
        // is represented by null, so only Some marks the unit as present. Trace: Some(("ms",
        // code)) is passed as the fifth constructor argument of the entry keyed
        // "0173-1#02-AAO663#003", so that entry's unit argument holds the pair whose Item1 is
        // "ms".
        DefaultUnitRef = FSharpOption<Tuple<string, string>>.Some(MillisecondUnitRef);

        // Declared before the other fields are assigned, and later placed at the head of
        // ConceptSpecs. DeclareConceptSpec takes, in order, the identifier string, a short name, a
        // label triple, a description triple, an optional value type and an optional unit, and
        // returns the (string, ConceptSpec) pair the list stores. Both options are None here, so
        // this entry has neither a value type nor a unit. It reads none of the fields assigned
        // below, so computing it first does not affect its contents.
        var arbitrary = DppTraceabilityEngine.DeclareConceptSpec<string>(
            "https://admin-shell.io/SMT/General/Arbitrary", "Arbitrary",
            new Tuple<string, string, string>("Arbitrary Parameter", "Beliebiger Parameter", "일반 확장 속성"),
            new Tuple<string, string, string>("Official IDTA Submodel Template wildcard semantic identifier for domain-specific parameters and sections.", "Offizielle IDTA-Platzhalter-Semantikkennung für domänenspezifische Parameter und Abschnitte.", "도메인별 상세 파라미터 및 섹션을 표현하기 위한 IDTA 공식 범용 시맨틱 식별자."),
            FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None);

        // Each label ends with the unit in parentheses, matching the "ms" symbol in
        // MillisecondUnitRef. Nothing in the code links the two, so changing the unit reference
        // needs a matching edit to these texts and to the descriptions below.
        ActuationDurationLabels = new Tuple<string, string, string>("Actuation Duration (ms)", "Betätigungsdauer (ms)", "동작 소요 시간 (ms)");
        // Descriptions in the same three-language order as the labels. Each states milliseconds as
        // the unit, which again has to agree with the unit pair wrapped by DefaultUnitRef.
        ActuationDurationDescriptions = new Tuple<string, string, string>("Physical actuation, phase delay, or inline timing-gauge duration measured in milliseconds (ECLASS / IEC CDD aligned).", "Physikalische Betätigungs-, Verzögerungs- oder Prüfzeit in Millisekunden (ECLASS / IEC CDD).", "밀리초(ms) 단위로 계측된 설비 공정 동작·위상 지연·인라인 치수 게이지 소요 시간(ECLASS · IEC CDD 정합).");
        // Assigned before ConceptSpecs because the entry constructor reads this field. If the
        // assignment moved below the list, the constructor would get null, which as an F# option
        // means None, and the entry would lose its value type without any error.
        RealMeasureValueType = FSharpOption<string>.Some("REAL_MEASURE");
        // Cons onto Empty yields a list with exactly one element. Adding a second id means nesting
        // another Cons: Cons(a, Cons(b, Empty)) yields [a; b] with a first. An empty list here
        // would give the actuation-duration entry no extra ids.
        ExtraSemanticIds = FSharpList<string>.Cons("0112/2///61987#ABA934#008", FSharpList<string>.Empty);

        // ListModule.OfArray copies the array into an F# list in the same order, so the order
        // written here is the order the list presents. Each element is one (key, ConceptSpec)
        // pair. The second element calls the ConceptSpec constructor directly with the label,
        // description, value-type, unit and extra-id fields set above; every other element comes
        // from DeclareConceptSpec. Only the actuation-duration entry and PcfCO2eq pass a unit, ms
        // and kg CO2e. Grouping entries such as HierarchicalStructures, Run and
        // ProductClassifications pass None as value type, while property entries pass strings like
        // STRING, TIMESTAMP or DATE.
        ConceptSpecs = ListModule.OfArray(new Tuple<string, AasxSemantics.ConceptSpec>[] {
            arbitrary,
            new Tuple<string, AasxSemantics.ConceptSpec>("0173-1#02-AAO663#003", new AasxSemantics.ConceptSpec(
                "ActuationDurationMs",
                ActuationDurationLabels,
                ActuationDurationDescriptions,
                RealMeasureValueType,
                DefaultUnitRef,
                ExtraSemanticIds)),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/dppMetadata/1", "DppMetadata",
                new Tuple<string, string, string>("Digital Product Passport Metadata", "Metadaten des Digitalen Produktpasses", "디지털 제품 여권 메타데이터"),
                new Tuple<string, string, string>("IDTA 02099-1-0 Submodel providing standardized administrative and registry metadata of a Digital Product Passport.", "IDTA-02099-1-0-Teilmodell für standardisierte Verwaltungs- und Registermetadaten eines Digitalen Produktpasses.", "디지털 제품 여권(DPP)의 표준 식별·입도·상태·적용 명세 목록을 기술하는 IDTA 02099-1-0 공식 서브모델."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/digitalProductPassportId/1", "digitalProductPassportId",
                new Tuple<string, string, string>("Digital Product Passport ID", "Kennung des Digitalen Produktpasses", "디지털 제품 여권 고유 ID"),
                new Tuple<string, string, string>("Globally unique identifier of the Digital Product Passport record.", "Weltweit eindeutige Kennung des Digitalen Produktpasses.", "디지털 제품 여권 레코드의 고유 식별자."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/uniqueProductIdentifier/1", "uniqueProductIdentifier",
                new Tuple<string, string, string>("Unique Product Identifier", "Eindeutige Produktkennung", "고유 제품 식별자"),
                new Tuple<string, string, string>("Globally unique IEC 61406 identifier link of the physical product, batch, or product model.", "Weltweit eindeutiger IEC-61406-Identifikationslink des Produkts, Loses oder Modells.", "실물 단품·배치·모델을 식별하는 IEC 61406 고유 제품 식별 링크."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/granularity/1", "granularity",
                new Tuple<string, string, string>("DPP Granularity", "Granularität des Produktpasses", "여권 발행 입도"),
                new Tuple<string, string, string>("Granularity level at which the Digital Product Passport is issued (Item, Batch, or Model).", "Granularitätsebene des ausgestellten Produktpasses (Item, Batch oder Model).", "디지털 제품 여권이 발행된 추적 입도 수준(Item, Batch, Model)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/dppSchemaVersion/1", "dppSchemaVersion",
                new Tuple<string, string, string>("DPP Schema Version", "DPP-Schemaversion", "여권 스키마 버전"),
                new Tuple<string, string, string>("Version of the IDTA 02099-1 Digital Product Passport metadata schema.", "Version des IDTA-02099-1-Metadatenschemas.", "적용된 IDTA 02099-1 디지털 제품 여권 스키마 버전."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/dppStatus/1", "dppStatus",
                new Tuple<string, string, string>("DPP Lifecycle Status", "Lebenszyklusstatus des Produktpasses", "여권 상태"),
                new Tuple<string, string, string>("Current administrative lifecycle status of the Digital Product Passport (e.g. Active, Archived).", "Aktueller Lebenszyklusstatus des Digitalen Produktpasses.", "디지털 제품 여권의 현재 관리 상태(Active 등)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/lastUpdate/1", "lastUpdate",
                new Tuple<string, string, string>("Last Update Timestamp", "Zeitstempel der letzten Aktualisierung", "최종 갱신 시각"),
                new Tuple<string, string, string>("ISO 8601 UTC timestamp indicating when the Digital Product Passport was last updated.", "ISO-8601-UTC-Zeitstempel der letzten Aktualisierung des Produktpasses.", "디지털 제품 여권이 마지막으로 갱신된 ISO 8601 시각."),
                FSharpOption<string>.Some("TIMESTAMP"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/economicOperatorId/1", "economicOperatorId",
                new Tuple<string, string, string>("Economic Operator Identifier", "Kennung des Wirtschaftsakteurs", "경제 운영자(BPNL) 식별자"),
                new Tuple<string, string, string>("BPNL or legal identifier of the economic operator placing the product on the market.", "BPNL oder rechtliche Kennung des verantwortlichen Wirtschaftsakteurs.", "제품 출시 법적 책임을 지는 경제 운영자 식별자(Catena-X BPNL 등)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/facilityId/1", "facilityId",
                new Tuple<string, string, string>("Manufacturing Facility Identifier", "Kennung der Fertigungsstätte", "제조 사업장(BPNS)·라인 식별자"),
                new Tuple<string, string, string>("BPNS or plant identifier of the manufacturing facility where the product was produced.", "BPNS oder Werkskennung der Fertigungsstätte.", "제품이 생산된 제조 사업장·라인 식별자(Catena-X BPNS 등)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/contentSpecificationIds/1", "contentSpecificationIds",
                new Tuple<string, string, string>("Content Specification Identifiers", "Inhaltsspezifikations-Kennungen", "포함 표준 템플릿 목록"),
                new Tuple<string, string, string>("Ordered list of standardized IDTA submodel template specifications carried in this Product AAS.", "Geordnete Liste der enthaltenen standardisierten IDTA-Teilmodellspezifikationen.", "본 제품 AAS에 수록된 공식 IDTA 서브모델 템플릿 명세 ID 목록."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/cds/contentSpecificationId/1", "contentSpecificationId",
                new Tuple<string, string, string>("Content Specification Identifier", "Inhaltsspezifikations-Kennung", "표준 템플릿 명세 ID"),
                new Tuple<string, string, string>("Identifier of a standardized IDTA submodel specification included in the passport.", "Kennung einer im Produktpass enthaltenen IDTA-Teilmodellspezifikation.", "여권에 포함된 개별 공식 IDTA 서브모델 템플릿 명세 ID."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/HierarchicalStructures/1/1/Submodel", "HierarchicalStructures",
                new Tuple<string, string, string>("Hierarchical Structures enabling Bills of Material", "Hierarchische Strukturen für Stücklisten", "계층형 조립 계보 및 자재명세서(BoM)"),
                new Tuple<string, string, string>("IDTA 02011-1-1 Submodel representing As-Built product genealogy and component Bills of Material.", "IDTA-02011-1-1-Teilmodell zur Darstellung der As-Built-Produktgenealogie und Stücklistenstruktur.", "완제품과 하위 조립 부품·운반구 간의 As-Built 계보를 표현하는 IDTA 02011-1-1 공식 서브모델."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/HierarchicalStructures/ArcheType/1/0", "ArcheType",
                new Tuple<string, string, string>("Hierarchy ArcheType", "Archetyp der Hierarchie", "계층 구조 유형"),
                new Tuple<string, string, string>("Defines the structural traversal archetype of the BoM hierarchy (Full, OneDown, or OneUp).", "Definiert den Strukturtyp der Stücklistenhierarchie (Full, OneDown oder OneUp).", "자재명세 계층 트리의 전개 방식(Full, OneDown, OneUp)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/HierarchicalStructures/EntryNode/1/0", "EntryNode",
                new Tuple<string, string, string>("Entry Node", "Einstiegsknoten", "최상위 제품 엔트리 노드"),
                new Tuple<string, string, string>("Mandatory root Self-managed Entity representing the administered product asset of this AAS.", "Verpflichtende wurzelbildende Self-managed Entity des verwalteten Produkts.", "본 제품 AAS가 관리하는 대상 제품 자신을 나타내는 최상위 Self-managed Entity."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/HierarchicalStructures/Node/1/0", "Node",
                new Tuple<string, string, string>("Hierarchy Node", "Hierarchieknoten", "하위 구성품 노드"),
                new Tuple<string, string, string>("Entity representing an assembled sub-component, child part, or co-managed carrier unit.", "Entity zur Darstellung einer verbauten Unterbaugruppe, Komponente oder Werkstückträgereinheit.", "완제품에 투입·조립된 하위 부품 또는 순환 팔레트 단위 엔티티."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/HierarchicalStructures/HasPart/1/0", "HasPart",
                new Tuple<string, string, string>("Has Part Relationship", "Hat-Teil-Beziehung", "하위 부품 포함 관계(HasPart)"),
                new Tuple<string, string, string>("RelationshipElement linking a parent product Entity to a constituent child Node Entity.", "RelationshipElement zur Verknüpfung einer übergeordneten Produkt-Entity mit einer Teilkomponente.", "상위 완제품 엔티티와 하위 부품 노드 엔티티를 연결하는 표준 포함 관계."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/HierarchicalStructures/SameAs/1/0", "SameAs",
                new Tuple<string, string, string>("Same As Relationship", "Identisch-Mit-Beziehung", "동일 자산 참조 관계(SameAs)"),
                new Tuple<string, string, string>("RelationshipElement referencing the EntryNode of the child component's own HierarchicalStructures submodel.", "RelationshipElement zur Referenzierung des EntryNode im Teilmodell der Unterkomponente.", "하위 부품이 자체 보유한 계층 구조 서브모델의 EntryNode를 가리키는 동치 관계."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/HierarchicalStructures/BulkCount/1/0", "BulkCount",
                new Tuple<string, string, string>("Bulk Count", "Stückzahl", "투입 수량"),
                new Tuple<string, string, string>("Quantity count of identical co-managed items associated with a hierarchy Node.", "Anzahl gleichartiger Elemente an einem Hierarchieknoten.", "해당 하위 노드에 결합된 구성 단위의 수량."),
                FSharpOption<string>.Some("INTEGER_COUNT"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/1/0", "ExecutedProcesses",
                new Tuple<string, string, string>("Executed Processes", "Ausgeführte Prozesse", "실행 제조 공정 이력"),
                new Tuple<string, string, string>("IDTA 02031-2 Submodel recording executed manufacturing process steps, timings, parameters, and errors for a product instance.", "IDTA-02031-2-Teilmodell zur Aufzeichnung ausgeführter Fertigungsprozesse, Zeiten, Parameter und Fehler eines Produkts.", "개별 제품이 거친 공정 스텝별 실행 시간·파라미터·설비 자원·이상 이력을 기록하는 IDTA 02031-2 공식 서브모델."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/Run/1/0", "Run",
                new Tuple<string, string, string>("Executed Production Run", "Ausgeführter Fertigungsdurchlauf", "제조 실행 회차(Run)"),
                new Tuple<string, string, string>("Collection grouping the sequence of executed manufacturing processes for a production pass.", "Sammlung der ausgeführten Prozessschritte eines Fertigungsdurchlaufs.", "단일 제조 순환 회차에서 실행된 공정 스텝 시퀀스 컬렉션."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/RunResult/1/0", "RunResult",
                new Tuple<string, string, string>("Production Run Result", "Ergebnis des Fertigungsdurchlaufs", "제조 실행 종합 판정"),
                new Tuple<string, string, string>("Overall conformity outcome of the executed production run.", "Gesamtergebnis der Konformitätsbewertung des Fertigungsdurchlaufs.", "해당 제조 실행 회차의 종합 적합성 판정 결과."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/Process/1/0", "Process",
                new Tuple<string, string, string>("Executed Process Step", "Ausgeführter Prozessschritt", "개별 실행 공정 스텝"),
                new Tuple<string, string, string>("Collection describing one executed station or Work step in the manufacturing flow.", "Sammlung zur Beschreibung eines ausgeführten Stations- oder Arbeitsschritts.", "생산 흐름 내에서 제품이 통과한 단일 실행 공정 스텝."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ProcessParameters/ProcessId/1/0", "ProcessId",
                new Tuple<string, string, string>("Process Identifier", "Prozesskennung", "공정 스텝 ID"),
                new Tuple<string, string, string>("Identifier of the executed manufacturing process or control Work unit.", "Kennung des ausgeführten Fertigungsprozesses bzw. Arbeitsschritts.", "실행된 제조 공정(Work) 식별자."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ProcessParameters/ProcessName/1/0", "ProcessName",
                new Tuple<string, string, string>("Process Name", "Prozessname", "공정 전체 경로명"),
                new Tuple<string, string, string>("Fully qualified name of the executed manufacturing process step.", "Vollqualifizierter Name des ausgeführten Prozessschritts.", "프로젝트·시스템·플로우를 포함한 실행 공정의 전체 경로명."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ProcessParameters/ProcessDescription/1/0", "ProcessDescription",
                new Tuple<string, string, string>("Process Description", "Prozessbeschreibung", "공정 스텝 설명"),
                new Tuple<string, string, string>("Human-readable description of the executed process step and timing rvelteria mode.", "Menschenlesbare Beschreibung des ausgeführten Prozessschritts.", "실행된 공정 순서 및 신호 계측 해상도 설명."),
                FSharpOption<string>.Some("STRING_TRANSLATABLE"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ProcessParameters/PlannedProcessTime/1/0", "PlannedProcessTime",
                new Tuple<string, string, string>("Planned Process Time", "Geplante Prozesszeit", "계획(공칭) 공정 시간"),
                new Tuple<string, string, string>("Nominal planned duration of the process step expressed as an ISO 8601 duration.", "Geplante Soll-Prozessdauer im ISO-8601-Format.", "제어 모델에 정의된 해당 공정 스텝의 공칭 목표 소요 시간(ISO 8601 기간)."),
                FSharpOption<string>.Some("TIME"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ProcessParameters/ProductParameters/1/0", "ProductParameters",
                new Tuple<string, string, string>("Product Parameters", "Produktparameter", "투입 제품·팔레트 파라미터"),
                new Tuple<string, string, string>("Product, lot, variant regime, and carrier parameters active during this process step.", "Produkt-, Los-, Varianten- und Werkstückträgerparameter während dieses Schritts.", "공정 스텝 수행 시점의 시리얼·로트·품종·운반 팔레트 식별 파라미터."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ProcessParameters/ProcessParameters/1/0", "ProcessParameters",
                new Tuple<string, string, string>("Measured Process Parameters", "Gemessene Prozessparameter", "실측 공정·동작시간 파라미터"),
                new Tuple<string, string, string>("Measured actuation duration, 4-phase timing breakdown, and soft-Omega physical health metrics.", "Gemessene Aktuatorlaufzeit, 4-Phasen-Zeitaufteilung und Soft-Omega-Zustandsmetriken.", "실측 동작시간, 4-위상 지연 분해값 및 소프트 오메가 설비 건전도 계측 파라미터."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ProcessParameters/ResourceParameters/1/0", "ResourceParameters",
                new Tuple<string, string, string>("Resource Parameters", "Ressourcenparameter", "제조 설비·제어모델 자원 파라미터"),
                new Tuple<string, string, string>("Executing manufacturing equipment reference and cryptographic control model SHA-256 digest.", "Referenz auf die ausführende Fertigungsanlage und kryptografischer Steuerungsmodell-Hash.", "가공을 수행한 설비 식별 참조 및 PLC/DSL 제어 모델 원본 SHA-256 해시."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ProcessParameters/ProcessBoM/1/0", "ProcessBoM",
                new Tuple<string, string, string>("Process Bill of Material", "Prozess-Stückliste", "공정 투입 하위 부품(Process BoM)"),
                new Tuple<string, string, string>("Child sub-components joined into the parent product at this specific process step.", "An diesem Prozessschritt gefügte Unterkomponenten.", "해당 조립 스텝에서 모제품에 결합된 하위 부품 목록."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/ProcessStatus/1/0", "ProcessStatus",
                new Tuple<string, string, string>("Process Execution Status", "Prozessausführungsstatus", "공정 실행 상태"),
                new Tuple<string, string, string>("Execution completion state of the process step (COMPLETED or FAULT).", "Ausführungsstatus des Prozessschritts (COMPLETED oder FAULT).", "공정 스텝의 실행 완료 상태(COMPLETED 또는 FAULT)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/ProcessResult/1/0", "ProcessResult",
                new Tuple<string, string, string>("Process Step Result", "Prozessschrittergebnis", "공정 스텝 품질 판정"),
                new Tuple<string, string, string>("Step-level physical health screening result (OK or SUSPECT_HOLD).", "Ergebnis der physikalischen Schrittprüfung (OK oder SUSPECT_HOLD).", "개별 공정 스텝의 설비 이상·소프트 드리프트 선별 판정(OK 또는 SUSPECT_HOLD)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/ProcessStartTime/1/0", "ProcessStartTime",
                new Tuple<string, string, string>("Process Start Reference", "Prozessstart-Referenz", "공정 시작 기준"),
                new Tuple<string, string, string>("Cycle-indexed start reference of the executed process step.", "Zyklusbasierte Startreferenz des ausgeführten Prozessschritts.", "사이클 및 스텝 순서 기준 공정 시작 시점 식별값."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/ProcessEndTime/1/0", "ProcessEndTime",
                new Tuple<string, string, string>("Process End Reference", "Prozessende-Referenz", "공정 종료 기준"),
                new Tuple<string, string, string>("Cycle-indexed completion reference including elapsed milliseconds.", "Zyklusbasierte Endreferenz inklusive gemessener Laufzeit.", "실측 소요 시간이 반영된 공정 완료 시점 식별값."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/ProcessStages/1/0", "ProcessStages",
                new Tuple<string, string, string>("Process Stages", "Prozessphasen", "세부 공정 위상(4-Phase)"),
                new Tuple<string, string, string>("Sub-stages of actuation (valve off-delay, physical motion stroke, sensor settlement).", "Teilphasen der Bewegung (Ventilverzögerung, Hubbewegung, Sensorberuhigung).", "밸브 초기 응답·실린더 이동·센서 안착 등 세부 동작 위상 컬렉션."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/ProcessErrors/1/0", "ProcessErrors",
                new Tuple<string, string, string>("Process Errors and Holds", "Prozessfehler und Sperrgründe", "공정 폴트 및 보류 사유"),
                new Tuple<string, string, string>("Recorded PLC fault codes, manual JOG retries, or severe soft-drift hold triggers at this step.", "Aufgezeichnete SPS-Fehlercodes, manuelle JOG-Wiederholungen oder Drift-Sperrgründe.", "해당 공정에서 발생한 PLC 폴트·수동 JOG 재시도·심각 드리프트 보류 사유."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/ProcessError/1/0", "ProcessError",
                new Tuple<string, string, string>("Process Error Entry", "Prozessfehlereintrag", "개별 공정 이상 항목"),
                new Tuple<string, string, string>("Single fault or quality-hold trigger recorded during process execution.", "Einzelner Fehler- oder Qualitäts-Sperreintrag während der Prozessausführung.", "공정 실행 중 포착된 단일 설비 이상 또는 보류 사유 항목."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/ProcessError/ErrorCode/1/0", "ErrorCode",
                new Tuple<string, string, string>("Process Error Code", "Fehlercode", "이상·보류 코드"),
                new Tuple<string, string, string>("PLC Zone-1 fault code or soft-Omega hold reason identifier.", "SPS-Fehlercode oder Soft-Omega-Sperrgrundkennung.", "PLC 하드 폴트 번호 또는 소프트 오메가 출하 보류 코드."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/ExecutedProcesses/ProcessError/ErrorDescription/1/0", "ErrorDescription",
                new Tuple<string, string, string>("Process Error Description", "Fehlerbeschreibung", "이상·보류 상세 설명"),
                new Tuple<string, string, string>("Human-readable explanation of the recorded fault or suspect-hold condition.", "Menschenlesbare Erläuterung des Fehlers oder Sperrgrunds.", "포착된 설비 이상 또는 출하 보류 조건의 상세 설명."),
                FSharpOption<string>.Some("STRING_TRANSLATABLE"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#01-AHX837#002", "TechnicalData",
                new Tuple<string, string, string>("Technical Data", "Technische Daten", "제품 기술·품질 특성 데이터"),
                new Tuple<string, string, string>("IDTA 02003-2-0 Submodel providing standardized product classification, inline/SPC quality inspection characteristics, and causal diagnostics.", "IDTA-02003-2-0-Teilmodell für Produktklassifikation, Qualitäts-/SPC-Prüfmerkmale und Kausaldiagnose.", "제품 분류, 인라인·SPC 품질 검사 측정치 및 설비-품질 양방향 인과 진단 지표를 담는 IDTA 02003-2-0 공식 서브모델."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/ZVEI/TechnicalData/Submodel/1/2", "TechnicalData_Zvei_1_2",
                new Tuple<string, string, string>("Technical Data (ZVEI 1/2)", "Technische Daten (ZVEI 1/2)", "기술 데이터 (ZVEI 1/2 호환)"),
                new Tuple<string, string, string>("Supplemental ZVEI 1/2 semantic identifier for backward compatibility with IDTA 02003 v1.2 consumers.", "Ergänzende ZVEI-1/2-Semantikkennung für Abwärtskompatibilität mit IDTA-02003-v1.2-Systemen.", "기존 IDTA 02003 v1.2 파서와의 하위 호환을 위한 보조 시맨틱 식별자."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABK161#002/0173-1#01-AHX838#002", "GeneralInformation",
                new Tuple<string, string, string>("General Information", "Allgemeine Informationen", "일반 제품 정보"),
                new Tuple<string, string, string>("Mandatory IDTA 02003-2-0 collection for manufacturer, designation, article, and order metadata.", "Pflichtsammlung gemäß IDTA 02003-2-0 für Hersteller-, Produkt- und Bestellangaben.", "제조사·제품명·품번·로트 주문 코드를 담는 IDTA 02003-2-0 필수 일반 정보 컬렉션."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-AAO676#005", "ManufacturerArticleNumber",
                new Tuple<string, string, string>("Manufacturer Article Number", "Artikelnummer des Herstellers", "제조사 품번"),
                new Tuple<string, string, string>("Unique article number of the manufacturer identifying the product variant.", "Eindeutige Artikelnummer des Herstellers zur Identifikation der Produktvariante.", "제품 품종(모델)을 식별하는 제조사 고유 품번."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABK162#002", "ProductClassifications",
                new Tuple<string, string, string>("Product Classifications", "Produktklassifikationen", "표준 제품 분류 목록"),
                new Tuple<string, string, string>("List of standardized product classifications (such as ECLASS).", "Liste standardisierter Produktklassifikationen (z. B. ECLASS).", "ECLASS 등 국제 표준 분류 체계에 따른 제품 분류 목록."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABK162#002/0173-1#01-AHX839#002", "ProductClassification",
                new Tuple<string, string, string>("Product Classification", "Produktklassifikation", "개별 표준 제품 분류"),
                new Tuple<string, string, string>("Single classification entry associating the product with a standard classification class.", "Einzelner Klassifikationseintrag zur Zuordnung einer Standard-Produktklasse.", "단일 표준 분류 체계 항목."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABL424#001", "ClassificationSystem",
                new Tuple<string, string, string>("Classification System", "Klassifikationssystem", "분류 체계명"),
                new Tuple<string, string, string>("Common name of the classification system (e.g. ECLASS).", "Allgemeiner Name des verwendeten Klassifikationssystems (z. B. ECLASS).", "사용된 국제 표준 분류 체계 이름(예: ECLASS)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-AAR710#003", "ClassificationSystemVersion",
                new Tuple<string, string, string>("Classification System Version", "Version des Klassifikationssystems", "분류 체계 버전"),
                new Tuple<string, string, string>("Release version of the referenced classification system.", "Ausgabeversion des referenzierten Klassifikationssystems.", "참조한 표준 분류 체계의 버전."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABG776#003", "ProductClassId",
                new Tuple<string, string, string>("Product Class Identifier", "Produktklassen-Kennung", "제품 분류 클래스 코드"),
                new Tuple<string, string, string>("Class identifier of the product within the specified classification system.", "Klassenkennung des Produkts im angegebenen Klassifikationssystem.", "분류 체계 내 제품 클래스 코드."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABK128#002", "ProductClassCodedName",
                new Tuple<string, string, string>("Product Class Coded Name", "Codierter Name der Produktklasse", "제품 분류 약호"),
                new Tuple<string, string, string>("Coded variant or class designation of the product.", "Codierte Klassen- oder Variantenbezeichnung des Produkts.", "제품 품종·클래스의 코드화 명칭."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABK273#002", "ProductClassName",
                new Tuple<string, string, string>("Product Class Name", "Name der Produktklasse", "제품 분류 명칭"),
                new Tuple<string, string, string>("Language-dependent human-readable name of the product class.", "Sprachabhängiger Name der Produktklasse.", "다국어 제품 분류 명칭."),
                FSharpOption<string>.Some("STRING_TRANSLATABLE"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABK163#002", "TechnicalPropertyAreas",
                new Tuple<string, string, string>("Technical Property Areas", "Technische Merkmalsbereiche", "기술·품질 특성 영역 목록"),
                new Tuple<string, string, string>("List of technical, quality/SPC inspection, and causal diagnostic property areas per IDTA 02003-2-0.", "Liste der technischen, Qualitäts-/SPC- und Kausaldiagnose-Merkmalsbereiche gemäß IDTA 02003-2-0.", "IDTA 02003-2-0 규격에 따른 적합성 요약·품질/SPC 계측·인과 진단 특성 영역 목록."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABL358#002/0173-1#01-AHX773#002", "TechnicalPropertyArea",
                new Tuple<string, string, string>("Technical Property Area", "Technischer Merkmalsbereich", "기술·품질 특성 영역"),
                new Tuple<string, string, string>("Collection grouping related technical or quality inspection sections.", "Sammlung zusammengehöriger technischer oder qualitätsbezogener Merkmalsabschnitte.", "관련된 품질·기술 특성 섹션을 묶는 특성 영역 컬렉션."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/IDTA/TechnicalData/Section/1/0", "Section",
                new Tuple<string, string, string>("Technical Data Section", "Abschnitt Technischer Daten", "기술·품질 세부 섹션"),
                new Tuple<string, string, string>("Named section grouping coherent quality inspection records or causal diagnostic metrics.", "Benannter Abschnitt für zusammengehörige Qualitätsprüfdaten oder Kausaldiagnosemetriken.", "동일 주제의 품질 검사 기록 또는 설비 인과 지표를 묶는 표준 섹션."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABK164#002", "FurtherInformation",
                new Tuple<string, string, string>("Further Information", "Weitere Informationen", "추가 검증·유효성 정보"),
                new Tuple<string, string, string>("Supplementary provenance statement and validity date of the Technical Data record.", "Ergänzende Herkunftsangaben und Gültigkeitsdatum des Technischen Datensatzes.", "데이터 출처 등급·제어 모델 지문 및 유효 일자를 기록하는 추가 정보 컬렉션."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABK134#002", "TextStatement",
                new Tuple<string, string, string>("Text Statement", "Textaussage", "검증 근거 및 적합성 요약문"),
                new Tuple<string, string, string>("Statement by the manufacturer describing conformity status, evidence class, and control model digest.", "Aussage des Herstellers zu Konformitätsstatus, Nachweisklasse und Steuerungsmodell-Hash.", "적합성 판정, 데이터 증거 등급 및 제어 모델 SHA-256 해시를 명시하는 제조사 기술 진술문."),
                FSharpOption<string>.Some("STRING_TRANSLATABLE"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABL775#001", "ValidDate",
                new Tuple<string, string, string>("Valid Date", "Gültigkeitsdatum", "유효 기준 일자"),
                new Tuple<string, string, string>("ISO 8601 calendar date on which this Technical Data record was issued.", "ISO-8601-Kalenderdatum der Ausstellung dieses Technischen Datensatzes.", "본 기술·품질 데이터 레코드의 발행 기준 일자(xs:date)."),
                FSharpOption<string>.Some("DATE"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/CarbonFootprint/CarbonFootprint/1/0", "CarbonFootprint",
                new Tuple<string, string, string>("Carbon Footprint", "CO2-Fußabdruck", "제품 탄소발자국 (PCF)"),
                new Tuple<string, string, string>("IDTA 02023-1-0 Submodel quantifying product and manufacturing greenhouse gas emissions in CO2 equivalents.", "IDTA-02023-1-0-Teilmodell zur Quantifizierung der Treibhausgasemissionen in CO2-Äquivalenten.", "제조 공정 및 제품 단위 온실가스 배출량(CO2e)을 정량 교환하는 IDTA 02023-1-0 공식 서브모델."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/CarbonFootprint/ProductCarbonFootprints/1/0", "ProductCarbonFootprints",
                new Tuple<string, string, string>("Product Carbon Footprints", "Produktbezogene CO2-Fußabdrücke", "제품 탄소발자국 목록"),
                new Tuple<string, string, string>("Ordered list of Product Carbon Footprint records for the administered product.", "Geordnete Liste der produktbezogenen CO2-Fußabdruckdatensätze.", "관리 대상 제품에 대해 산정된 제품 탄소발자국(PCF) 레코드 목록."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/CarbonFootprint/ProductCarbonFootprint/1/0", "ProductCarbonFootprint",
                new Tuple<string, string, string>("Product Carbon Footprint", "Produktbezogener CO2-Fußabdruck", "제품 탄소발자국 항목"),
                new Tuple<string, string, string>("Collection quantifying greenhouse gas emissions relative to a reference impact unit and life-cycle phases.", "Sammlung zur Quantifizierung der Treibhausgasemissionen bezogen auf Referenzeinheit und Lebenszyklusphasen.", "기준 단위 및 생애주기 단계 대비 온실가스 배출량 산정 항목 컬렉션."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/CarbonFootprint/PcfCalculationMethods/1/0", "PcfCalculationMethods",
                new Tuple<string, string, string>("PCF Calculation Methods", "PCF-Berechnungsmethoden", "탄소발자국 산정 표준 목록"),
                new Tuple<string, string, string>("List of standards or guidelines applied to calculate the Product Carbon Footprint.", "Liste der angewendeten Standards oder Richtlinien zur PCF-Berechnung.", "제품 탄소발자국 산정에 적용된 국제 표준 또는 지침 목록."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABG854#003", "PcfCalculationMethod",
                new Tuple<string, string, string>("PCF Calculation Method", "PCF-Berechnungsmethode", "탄소발자국 산정 표준"),
                new Tuple<string, string, string>("Standard or protocol used for determining greenhouse gas emissions (e.g. ISO 14067, GHG Protocol).", "Standard oder Methode zur Bestimmung der Treibhausgasemissionen (z. B. ISO 14067).", "온실가스 배출량 산정에 적용된 표준 규격(예: ISO 14067, GHG Protocol)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABG855#003", "PcfCO2eq",
                new Tuple<string, string, string>("PCF CO2 Equivalents (kg CO2e)", "PCF CO2-Äquivalente (kg CO2e)", "제품 탄소발자국 총량 (kg CO2e)"),
                new Tuple<string, string, string>("Sum of all greenhouse gas emissions of the product expressed in kilograms of CO2 equivalents.", "Summe aller Treibhausgasemissionen des Produkts in Kilogramm CO2-Äquivalenten.", "적용 표준에 따라 산정된 제품 단위 총 온실가스 배출량(kg CO2e)."),
                FSharpOption<string>.Some("REAL_MEASURE"),
                FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("kg CO2e", "0173-1#05-AAA001#004"))),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABG856#003", "ReferenceImpactUnitForCalculation",
                new Tuple<string, string, string>("Reference Impact Unit for Calculation", "Bezugsgröße für die Berechnung", "산정 기준 단위"),
                new Tuple<string, string, string>("Unit of product or service to which the Product Carbon Footprint calculation refers (e.g. piece, kg).", "Bezugseinheit des Produkts oder der Leistung für die PCF-Berechnung (z. B. piece, kg).", "탄소발자국 수치가 귀속되는 제품 기준 단위(예: piece, kg)."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABG857#003", "QuantityOfMeasureForCalculation",
                new Tuple<string, string, string>("Quantity of Measure for Calculation", "Maßzahl der Bezugsgröße", "산정 기준 수량"),
                new Tuple<string, string, string>("Quantity corresponding to ReferenceImpactUnitForCalculation for which PcfCO2eq holds.", "Menge entsprechend der Bezugsgröße, für die PcfCO2eq gilt.", "산정 기준 단위 대비 해당 PCF 수치가 적용되는 수량."),
                FSharpOption<string>.Some("REAL_COUNT"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/CarbonFootprint/LifeCyclePhases/1/0", "LifeCyclePhases",
                new Tuple<string, string, string>("Life Cycle Phases", "Lebenszyklusphasen", "적용 생애주기 단계 목록"),
                new Tuple<string, string, string>("Ordered list of life-cycle stages covered by the Product Carbon Footprint calculation.", "Geordnete Liste der abgedeckten Lebenszyklusphasen der PCF-Berechnung.", "탄소발자국 산정 경계에 포함된 생애주기(Cradle-to-Gate 등) 단계 목록."),
                FSharpOption<string>.None, FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "0173-1#02-ABG858#003", "LifeCyclePhase",
                new Tuple<string, string, string>("Life Cycle Phase", "Lebenszyklusphase", "생애주기 단계"),
                new Tuple<string, string, string>("Single life-cycle stage identifier covered by the PCF boundary (e.g. A1, A2, A3).", "Einzelne im PCF-Bilanzrahmen enthaltene Lebenszyklusphase (z. B. A1, A2, A3).", "PCF 산정 경계에 포함된 단일 생애주기 단계 식별자."),
                FSharpOption<string>.Some("STRING"), FSharpOption<Tuple<string, string>>.None),
            DppTraceabilityEngine.DeclareConceptSpec<string>(
                "https://admin-shell.io/idta/CarbonFootprint/PublicationDate/1/0", "PublicationDate",
                new Tuple<string, string, string>("PCF Publication Date", "Veröffentlichungsdatum", "산정·발행 일시"),
                new Tuple<string, string, string>("ISO 8601 UTC timestamp indicating when the Product Carbon Footprint calculation was published.", "ISO-8601-UTC-Zeitstempel der Veröffentlichung der PCF-Berechnung.", "제품 탄소발자국(PCF) 산정 결과가 발행된 ISO 8601 UTC 시각."),
                FSharpOption<string>.Some("TIMESTAMP"), FSharpOption<Tuple<string, string>>.None)
        });
    }
}
