/*
 * Builds a fixed set of read-only lookup tables that describe a structured schema. The tables
 * cover primitive type names and their XSD equivalents, one row per element property with its
 * concept and cardinality, concept definitions, maps from child element kinds to the collection
 * property that holds them, a word-abbreviation table and a list of stop words. Every table is a
 * static readonly field filled once by the static constructor, which the runtime runs before any
 * field is first read. Some tables are literal data built with three private helpers. Others are
 * derived from values in Melronor.Aas.Ds2AasSubmodel1, so that module must initialize without
 * error before any table here can be used.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using ConceptEntry = Melronor.Aas.Ds2AasSubmodel1.ConceptEntry;

namespace AasRepositoryHelpers
{
    /// <summary>
    /// Static holder with no instance state. The readonly fields get their values only in the
    /// static constructor, and the F# Map, Set and List types they hold are immutable, so the
    /// contents a caller sees never change after initialization. String keys in these maps and sets
    /// use F# structural comparison, which is ordinal, so lookups are case-sensitive: "Int32" does
    /// not find the "int32" key.
    /// </summary>
    internal static class SchemaTables
    {
        /// <summary>
        /// Maps each of four primitive type names to an XSD type name, for example "float32" to
        /// "xs:float". Any other name finds no entry, and a Map lookup that misses raises
        /// KeyNotFoundException, while TryFind returns None.
        /// </summary>
        internal static readonly FSharpMap<string, string> TypeToXsd;
        /// <summary>
        /// Holds the inverse of TypeToXsd, pair for pair. A round trip such as "int32" to "xs:int"
        /// and back to "int32" returns the starting value only because both maps list the same four
        /// pairs. Adding a type to one map without the other breaks that symmetry.
        /// </summary>
        internal static readonly FSharpMap<string, string> XsdToType;
        /// <summary>
        /// Maps a submodel name to its URN string. Only "SequenceControlData" has an entry, and
        /// that name is also the kind of the first two PropertyRows rows and a ConceptEntries key.
        /// </summary>
        internal static readonly FSharpMap<string, string> SchemaUrns;
        /// <summary>
        /// Keyed lookup derived from Ds2AasSubmodel1.submodelConcepts in the static constructor.
        /// Its keys and values are whatever SwapPairMapper returns for each source pair.
        /// </summary>
        internal static readonly FSharpMap<string, string> ConceptIdMap;
        /// <summary>
        /// Holds one tuple per element property, ordered as (kind, name, concept, cardinality) and
        /// kept in declaration order. The property name and the concept can differ, so a lookup
        /// needs the kind as well as the name.
        /// </summary>
        internal static readonly FSharpList<Tuple<string, string, string, string>> PropertyRows;
        /// <summary>
        /// Maps a concept name to its ConceptEntry, which holds a kind string, a description and a
        /// note. The kind strings follow forms such as "SMC", "P(xs:string)", "SML&lt;Work&gt;" and
        /// "RE→Api".
        /// </summary>
        internal static readonly FSharpMap<string, ConceptEntry> ConceptEntries;
        /// <summary>
        /// Maps a string key to a set of strings, both produced by ConceptFilterFunction from the
        /// external conceptDictionary rather than from ConceptEntries in this class.
        /// </summary>
        internal static readonly FSharpMap<string, FSharpSet<string>> ConceptEnumValues;
        /// <summary>
        /// Maps a pair of strings to a string, produced by ConceptMatchFunction from the external
        /// fieldRows list. Its source rows have the same four-string shape as PropertyRows.
        /// </summary>
        internal static readonly FSharpMap<Tuple<string, string>, string> FieldNameMap;
        /// <summary>
        /// The six maps from here through ProjectCollectionNames each take a child element kind to
        /// the property name of the collection that holds it in PropertyRows. The values are
        /// property names, not concept names.
        /// </summary>
        internal static readonly FSharpMap<string, string> InteractionCollections;
        internal static readonly FSharpMap<string, string> ChildCollectionNames;
        internal static readonly FSharpMap<string, string> ListMemberCollections;
        internal static readonly FSharpMap<string, string> SystemCollectionNames;
        internal static readonly FSharpMap<string, string> ZoneCollectionNames;
        internal static readonly FSharpMap<string, string> ProjectCollectionNames;
        internal static readonly FSharpMap<string, string> AbbreviationMap;
        /// <summary>
        /// Set of strings built from Ds2AasSubmodel1.IecWordList. Duplicate words in that source
        /// collapse to a single member, and membership tests are case-sensitive.
        /// </summary>
        internal static readonly FSharpSet<string> KnownNames;
        /// <summary>
        /// Short English words kept as a list, not a set. Membership tests walk the list and are
        /// case-sensitive.
        /// </summary>
        internal static readonly FSharpList<string> StopWords;
        internal static int UnusedCounter;

        /// <summary>
        /// Converts C# value tuples to System.Tuple because the FSharpMap constructor takes a
        /// sequence of Tuple&lt;K, V&gt;. With no arguments it gives an empty map. If a key
        /// repeats, the map keeps the pair that comes last.
        /// </summary>
        private static FSharpMap<string, string> MapOf(params (string Key, string Value)[] pairs) =>
            new FSharpMap<string, string>(pairs.Select(p => Tuple.Create(p.Key, p.Value)));

        /// <summary>
        /// Builds a row with the argument order kept as kind, name, concept, cardinality. All four
        /// are strings, so swapped arguments compile but give a wrong row. For example, Row("Work",
        /// "Causals", "CallCausals", "0..1") means the Causals property of a Work carries the
        /// CallCausals concept.
        /// </summary>
        private static Tuple<string, string, string, string> Row(string kind, string name, string concept, string cardinality) =>
            Tuple.Create(kind, name, concept, cardinality);

        /// <summary>
        /// Returns a key-and-entry pair for the FSharpMap constructor. The name becomes the key and
        /// is not stored in the entry. The remaining three arguments go to ConceptEntry in the
        /// order kind, description, note.
        /// </summary>
        private static Tuple<string, ConceptEntry> Concept(string name, string kind, string description, string note) =>
            Tuple.Create(name, new ConceptEntry(kind, description, note));

        /// <summary>
        /// Fills every readonly field exactly once. It reads Ds2AasSubmodel1 members such as
        /// submodelConcepts, conceptDictionary, fieldRows and IecWordList, so those must already
        /// hold values. If any step throws, the runtime wraps the error in
        /// TypeInitializationException, and every later access to SchemaTables fails the same way.
        /// </summary>
        static SchemaTables()
        {
            // The four pairs here must stay the exact inverse of the XsdToType pairs below, for
            // the round trip to hold.
            TypeToXsd = MapOf(
                ("bool", "xs:boolean"),
                ("int32", "xs:int"),
                ("float32", "xs:float"),
                ("string", "xs:string"));

            XsdToType = MapOf(
                ("xs:boolean", "bool"),
                ("xs:int", "int32"),
                ("xs:float", "float32"),
                ("xs:string", "string"));

            // A single entry. A lookup for any other submodel name finds no URN.
            SchemaUrns = MapOf(
                ("SequenceControlData", "urn:melronor:aas:submodel:SequenceControlData:1:0"));

            // Converts the submodelConcepts map to a list of key/value tuples in key order, passes
            // each tuple through SwapPairMapper.Instance, and builds a new map from the results.
            // If two results share a key, MapModule.OfList keeps the later one in list order.
            ConceptIdMap = MapModule.OfList(
                ListModule.Map<Tuple<string, string>, Tuple<string, string>>(
                    Melronor.Aas.Ds2AasSubmodel1.SwapPairMapper.Instance,
                    MapModule.ToList(Melronor.Aas.Ds2AasSubmodel1.submodelConcepts)));

            // Each row reads (kind, name, concept, cardinality), and the cardinality column holds
            // only "1" or "0..1". The same property name can carry different concepts depending on
            // the kind. For example, TargetRef is ObservationTargetRef under Observation,
            // ApiMemberTargetRef under ApiMember and ExpressionTargetRef under ExpressionNode.
            // Likewise Operator is InputOperator under Input and CausalOperator under Causal and
            // CallCausal. Rows for one kind are grouped together in declaration order, and because
            // this is a list, that order is kept for anyone iterating it. CallEndpoint,
            // WorkEndpoint, Input, Contact and Sensing rows have no ElementUid property.
            PropertyRows = ListModule.OfArray(new[]
            {
                Row("SequenceControlData", "ModelInfo", "ModelInfo", "1"),
                Row("SequenceControlData", "Project", "Project", "1"),
                Row("ModelInfo", "Profile", "Profile", "1"),
                Row("ModelInfo", "LanguageVersion", "LanguageVersion", "1"),
                Row("ModelInfo", "SpecVersion", "SpecVersion", "1"),
                Row("ModelInfo", "AasVersion", "AasVersion", "1"),
                Row("ModelInfo", "SourceRef", "SourceRef", "1"),
                Row("ModelInfo", "CanonicalDs2Sha256", "CanonicalDs2Sha256", "0..1"),
                Row("ModelInfo", "CompilerBuildCommit", "CompilerBuildCommit", "1"),
                Row("ModelInfo", "Artifacts", "Artifacts", "1"),
                Row("Project", "ElementUid", "ElementUid", "1"),
                Row("Project", "OriginalName", "OriginalName", "1"),
                Row("Project", "ActiveSystems", "ActiveSystems", "1"),
                Row("Project", "ProductTypes", "ProductTypes", "0..1"),
                Row("Project", "Systems", "Systems", "1"),
                Row("Product", "ElementUid", "ElementUid", "1"),
                Row("Product", "OriginalName", "OriginalName", "1"),
                Row("Product", "Fields", "Fields", "1"),
                Row("Product", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("ProductField", "ElementUid", "ElementUid", "1"),
                Row("ProductField", "OriginalName", "OriginalName", "1"),
                Row("ProductField", "Exclude", "Exclude", "1"),
                Row("ProductField", "DataType", "DataType", "1"),
                Row("ProductField", "InitialValue", "InitialValue", "0..1"),
                Row("ProductField", "DeclaredType", "DeclaredType", "0..1"),
                Row("System", "ElementUid", "ElementUid", "1"),
                Row("System", "OriginalName", "OriginalName", "1"),
                Row("System", "Variables", "Variables", "0..1"),
                Row("System", "Observations", "Observations", "0..1"),
                Row("System", "Flows", "Flows", "1"),
                Row("System", "Apis", "Apis", "0..1"),
                Row("System", "ZoneMutexes", "ZoneMutexes", "0..1"),
                Row("System", "Causals", "Causals", "0..1"),
                Row("System", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("System", "ArrayBaseName", "ArrayBaseName", "0..1"),
                Row("System", "ArrayDimensions", "ArrayDimensions", "0..1"),
                Row("System", "IndexCoords", "IndexCoords", "0..1"),
                Row("Variable", "ElementUid", "ElementUid", "1"),
                Row("Variable", "OriginalName", "OriginalName", "1"),
                Row("Variable", "DataType", "DataType", "1"),
                Row("Variable", "InitialValue", "InitialValue", "1"),
                Row("Variable", "Writable", "Writable", "0..1"),
                Row("Variable", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Variable", "Bounds", "Bounds", "0..1"),
                Row("Observation", "ElementUid", "ElementUid", "1"),
                Row("Observation", "OriginalName", "OriginalName", "1"),
                Row("Observation", "Form", "Form", "1"),
                Row("Observation", "TargetRef", "ObservationTargetRef", "0..1"),
                Row("Observation", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Observation", "Inputs", "Inputs", "0..1"),
                Row("Observation", "Contacts", "Contacts", "0..1"),
                Row("Observation", "Sensings", "Sensings", "0..1"),
                Row("Input", "DataType", "DataType", "1"),
                Row("Input", "Address", "Address", "0..1"),
                Row("Input", "ComparisonKind", "ComparisonKind", "1"),
                Row("Input", "Operator", "InputOperator", "0..1"),
                Row("Input", "Value", "Value", "0..1"),
                Row("Input", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Input", "Values", "Values", "0..1"),
                Row("Input", "Bounds", "Bounds", "0..1"),
                Row("Contact", "Mode", "ContactMode", "1"),
                Row("Contact", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Sensing", "Mode", "SensingMode", "1"),
                Row("Sensing", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Sensing", "Duration", "Duration", "0..1"),
                Row("Duration", "Magnitude", "Magnitude", "1"),
                Row("Duration", "Unit", "Unit", "1"),
                Row("Flow", "ElementUid", "ElementUid", "1"),
                Row("Flow", "OriginalName", "OriginalName", "1"),
                Row("Flow", "Works", "Works", "1"),
                Row("Flow", "Entries", "Entries", "0..1"),
                Row("Flow", "ZoneMutexes", "ZoneMutexes", "0..1"),
                Row("Flow", "Causals", "Causals", "0..1"),
                Row("Flow", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Flow", "IsOrigin", "IsOrigin", "0..1"),
                Row("ZoneMutex", "ElementUid", "ElementUid", "1"),
                Row("ZoneMutex", "OriginalName", "OriginalName", "1"),
                Row("ZoneMutex", "Capacity", "Capacity", "1"),
                Row("ZoneMutex", "Members", "ZoneMembers", "1"),
                Row("ZoneMutex", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Work", "ElementUid", "ElementUid", "1"),
                Row("Work", "OriginalName", "OriginalName", "1"),
                Row("Work", "InitialFinished", "InitialFinished", "1"),
                Row("Work", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Work", "When", "When", "0..1"),
                Row("Work", "While", "While", "0..1"),
                Row("Work", "Interlocks", "Interlocks", "0..1"),
                Row("Work", "SkipWhen", "SkipWhen", "0..1"),
                Row("Work", "DurationStatement", "DurationStatement", "0..1"),
                Row("Work", "TokenAssignments", "TokenAssignments", "0..1"),
                Row("Work", "Calls", "Calls", "0..1"),
                Row("Work", "Causals", "CallCausals", "0..1"),
                Row("Work", "ArrayBaseName", "ArrayBaseName", "0..1"),
                Row("Work", "ArrayDimensions", "ArrayDimensions", "0..1"),
                Row("Work", "IndexCoords", "IndexCoords", "0..1"),
                Row("Work", "Outputs", "Outputs", "0..1"),
                Row("Work", "Inputs", "Inputs", "0..1"),
                Row("Work", "Contacts", "Contacts", "0..1"),
                Row("Work", "Action", "Action", "0..1"),
                Row("Work", "Sensing", "Sensing", "0..1"),
                Row("When", "Expression", "ExpressionGraph", "1"),
                Row("When", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("ExpressionGraph", "RootRef", "RootRef", "1"),
                Row("ExpressionGraph", "Nodes", "Nodes", "1"),
                Row("ExpressionNode", "ExpressionKind", "ExpressionKind", "1"),
                Row("ExpressionNode", "Operator", "ExpressionOperator", "0..1"),
                Row("ExpressionNode", "ElementUid", "ElementUid", "1"),
                Row("ExpressionNode", "Operands", "Operands", "0..1"),
                Row("ExpressionNode", "LiteralValue", "LiteralValue", "0..1"),
                Row("ExpressionNode", "TargetRef", "ExpressionTargetRef", "0..1"),
                Row("ExpressionNode", "FieldName", "FieldName", "0..1"),
                Row("ExpressionNode", "DataType", "DataType", "0..1"),
                Row("While", "Expression", "ExpressionGraph", "1"),
                Row("While", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Interlock", "Expression", "ExpressionGraph", "1"),
                Row("Interlock", "Message", "Message", "0..1"),
                Row("Interlock", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("SkipWhen", "Expression", "ExpressionGraph", "1"),
                Row("SkipWhen", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("DurationStatement", "Duration", "Duration", "1"),
                Row("DurationStatement", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("TokenAssignment", "FieldName", "FieldName", "1"),
                Row("TokenAssignment", "DataType", "DataType", "1"),
                Row("TokenAssignment", "Expression", "ExpressionGraph", "1"),
                Row("TokenAssignment", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Call", "ElementUid", "ElementUid", "1"),
                Row("Call", "ApiRef", "ApiRef", "1"),
                Row("Call", "ReuseCompleted", "ReuseCompleted", "1"),
                Row("Call", "When", "When", "0..1"),
                Row("Call", "While", "While", "0..1"),
                Row("Call", "Interlocks", "Interlocks", "0..1"),
                Row("Call", "Outputs", "Outputs", "0..1"),
                Row("Call", "Inputs", "Inputs", "0..1"),
                Row("Call", "Contacts", "Contacts", "0..1"),
                Row("Call", "Action", "Action", "0..1"),
                Row("Call", "Sensing", "Sensing", "0..1"),
                Row("Call", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Output", "DataType", "DataType", "1"),
                Row("Output", "Expression", "ExpressionGraph", "1"),
                Row("Output", "Address", "Address", "0..1"),
                Row("Output", "Release", "Release", "0..1"),
                Row("Output", "Safe", "Safe", "0..1"),
                Row("Output", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Action", "Mode", "ActionMode", "1"),
                Row("Action", "Duration", "Duration", "0..1"),
                Row("Action", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("CallCausal", "Operator", "CausalOperator", "1"),
                Row("CallCausal", "Sources", "CallSources", "1"),
                Row("CallCausal", "Targets", "CallTargets", "1"),
                Row("CallCausal", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("CallEndpoint", "CallRef", "CallRef", "1"),
                Row("Entry", "WorkRef", "WorkRef", "1"),
                Row("Entry", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Causal", "Operator", "CausalOperator", "1"),
                Row("Causal", "Sources", "Sources", "1"),
                Row("Causal", "Targets", "Targets", "1"),
                Row("Causal", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("WorkEndpoint", "WorkRef", "WorkRef", "1"),
                Row("WorkEndpoint", "Drop", "Drop", "1"),
                Row("Api", "ElementUid", "ElementUid", "1"),
                Row("Api", "OriginalName", "OriginalName", "1"),
                Row("Api", "Form", "Form", "1"),
                Row("Api", "Members", "Members", "0..1"),
                Row("Api", "DeclarationOrder", "DeclarationOrder", "1"),
                Row("Api", "IsReset", "IsReset", "0..1"),
                Row("Api", "AliasTargetRef", "AliasTargetRef", "0..1"),
                Row("Api", "AliasEndTargetRef", "AliasEndTargetRef", "0..1"),
                Row("ApiMember", "MemberKind", "MemberKind", "1"),
                Row("ApiMember", "TargetRef", "ApiMemberTargetRef", "0..1"),
                Row("ApiMember", "ProductTypeRef", "ProductTypeRef", "0..1"),
                Row("Artifact", "Role", "Role", "1"),
                Row("Artifact", "DigitalFile", "DigitalFile", "1"),
                Row("Artifact", "DigestMethod", "DigestMethod", "1"),
                Row("Artifact", "DigestValue", "DigestValue", "1"),
                Row("Artifact", "SizeBytes", "SizeBytes", "1"),
            });

            // The entries are keyed by concept name and are written in ascending order, although
            // the map sorts its keys anyway. The kind string names a form and, for list or
            // reference forms, a target inside "SML<...>" or after "RE→". For example, ZoneMembers
            // is "SML<ZoneMemberRef>" and ZoneMemberRef is "RE→Work". Some keys, such as
            // ZoneMemberRef, SetValue and ExpressionOperandRef, appear only as such element
            // targets and are not the concept column of any PropertyRows row. Notes hold either a
            // dash, a label followed by backtick-quoted values, or a section reference. If a name
            // repeated, the later entry would replace the earlier one.
            ConceptEntries = new FSharpMap<string, ConceptEntry>(new[]
            {
                Concept("AasVersion", "P(xs:string)", "데이터가 따르는 AAS 메타모델 버전", "열거: `3.2`"),
                Concept("Action", "SMC", "출력 동작 정책 선언(action)", "—"),
                Concept("ActionMode", "P(xs:string)", "action 정책 종류", "열거: `normal` `pulse` `latch`"),
                Concept("ActiveSystemRef", "RE→System", "project { active ...; }로 고른 제어 대상 시스템", "—"),
                Concept("ActiveSystems", "SML<ActiveSystemRef>", "project { active ...; }로 고른 제어 대상 시스템 목록. 시스템 활성 여부의 유일한 정본", "—"),
                Concept("Address", "P(xs:string)", "I/O 선언의 at 주소", "§6.4 Address"),
                Concept("AliasEndTargetRef", "RE→Work", "API 구간 별칭(A .. B)의 종료 관측 Work (v1.0 Rx)", "—"),
                Concept("AliasTargetRef", "RE→Work", "API 별칭의 시작 대상 Work (v1.0 Tx)", "—"),
                Concept("Api", "SMC", "시스템이 제공하는 API 정의(api)", "—"),
                Concept("ApiMember", "SMC", "블록형 API의 구성원 하나", "—"),
                Concept("ApiMemberTargetRef", "RE→Work", "command·observe 구성원이 가리키는 Work", "—"),
                Concept("ApiRef", "RE→Api", "Call이 호출하는 API 정의", "—"),
                Concept("Apis", "SML<Api>", "시스템의 API 정의 목록", "—"),
                Concept("ArrayBaseName", "P(xs:string)", "배열 전개 인스턴스의 원래 배열 이름", "§6.4 ArrayBaseName"),
                Concept("ArrayDimensions", "P(xs:string)", "배열 선언의 차원 표기", "§6.4 ArrayDimensions"),
                Concept("Artifact", "SMC", "패키지에 넣은 엔지니어링 파일 하나", "—"),
                Concept("Artifacts", "SML<Artifact>", "패키지 파일 목록", "—"),
                Concept("AssetShellRef", "RE→AssetAdministrationShell", "논리 System에 결박한 자산 Shell", "미구현"),
                Concept("Bounds", "R(typed)", "변수 상·하한 또는 입력 구간(in [min, max])", "§6.4 typed"),
                Concept("Call", "SMC", "Work 안의 API 호출 선언", "—"),
                Concept("CallCausal", "SMC", "Work 안 Call 사이의 선행 관계 하나", "—"),
                Concept("CallCausals", "SML<CallCausal>", "Work의 Call 선행 관계 목록", "—"),
                Concept("CallEndpoint", "SMC", "CallCausal의 끝점", "—"),
                Concept("CallRef", "RE→Call", "같은 Work 안의 Call", "—"),
                Concept("CallSources", "SML<CallEndpoint>", "CallCausal의 선행 Call 끝점 목록", "—"),
                Concept("CallTargets", "SML<CallEndpoint>", "CallCausal의 후행 Call 끝점 목록", "—"),
                Concept("Calls", "SML<Call>", "Work의 Call 목록", "—"),
                Concept("CanonicalDs2Sha256", "P(xs:string)", "컴파일러 정본 원문의 SHA-256. ModelRevision 값이다(§5)", "§6.4 SHA-256"),
                Concept("CanonicalSourceRef", "RE→Artifact", "Role = CanonicalSource Artifact", "미구현 (§6.1)"),
                Concept("Capacity", "P(xs:int)", "구역 상호배제의 동시 진입 허용 용량(capacity)", "§6.4 int"),
                Concept("Causal", "SMC", "시스템 또는 플로우 안 Work 사이의 인과 관계 하나", "—"),
                Concept("CausalOperator", "P(xs:string)", "인과 연산자. CallCausal은 >만 쓴다", "열거: `>` `|>` `->` `=>` `=|>` `<|>`"),
                Concept("Causals", "SML<Causal>", "시스템 또는 플로우의 인과 관계 목록", "—"),
                Concept("ComparisonKind", "P(xs:string)", "입력 조건의 비교 형태", "열거: `Compare` `Range` `Set`"),
                Concept("CompilerBuildCommit", "P(xs:string)", "투영에 쓴 컴파일러의 빌드 커밋", "§6.4 Commit"),
                Concept("Contact", "SMC", "접점 정책 선언(contact)", "—"),
                Concept("ContactMode", "P(xs:string)", "접점 종류", "열거: `no` `nc` `rise` `fall`"),
                Concept("Contacts", "SML<Contact>", "Work·Call·Observation의 접점 정책 목록(선언 순서)", "—"),
                Concept("DataType", "P(xs:string)", "해석된 DS2 데이터 타입", "열거: `bool` `int32` `float32` `string`"),
                Concept("DeclarationOrder", "P(xs:int)", "부모 선언열 안의 원문 순서", "§6.4 DeclarationOrder"),
                Concept("DeclaredType", "P(xs:string)", "제품 필드에 원문이 명시한 타입", "열거: `bool` `int32` `float32` `string`"),
                Concept("DigestMethod", "P(xs:string)", "파일 해시 알고리즘", "열거: `SHA-256`"),
                Concept("DigestValue", "P(xs:string)", "파일 바이트의 해시", "§6.4 SHA-256"),
                Concept("DigitalFile", "File", "패키지 안 파일의 경로와 contentType", "§6.1"),
                Concept("Drop", "P(xs:boolean)", "인과 끝점에 drop 수식어가 있는지 여부", "§6.4 bool"),
                Concept("Duration", "SMC", "시간 값(크기와 단위)", "—"),
                Concept("DurationStatement", "SMC", "Work의 duration 선언", "—"),
                Concept("ElementUid", "P(xs:string)", "선언 노드의 논리 식별자", "§6.4 ElementUid"),
                Concept("EngineeringDocuments", "Submodel", "원문·산출물 파일과 해시를 담는 Submodel", "—"),
                Concept("Entries", "SML<Entry>", "Flow의 진입 선언 목록", "—"),
                Concept("Entry", "SMC", "단독 Work 참조(A;) 진입 선언", "—"),
                Concept("Exclude", "P(xs:boolean)", "제품 비교에서 제외하는 필드(exclude)인지 여부", "§6.4 bool"),
                Concept("ExpressionGraph", "SMC", "평탄화한 식 그래프", "—"),
                Concept("ExpressionKind", "P(xs:string)", "식 노드 종류", "열거: `Literal` `Reference` `TokenReference` `Unary` `Binary`"),
                Concept("ExpressionNode", "SMC", "식 그래프의 노드 하나", "—"),
                Concept("ExpressionOperandRef", "RE→ExpressionNode", "같은 식 그래프 안의 피연산자 노드", "—"),
                Concept("ExpressionOperator", "P(xs:string)", "식 연산자. 단항은 NOT·-, 이항은 NOT을 뺀 전부다(-는 단항·이항 모두). 키워드 연산자는 대문자로 쓴다", "열거: `NOT` `-` `OR` `AND` `=` `<>` `<` `<=` `>` `>=` `+` `*` `/` `MOD`"),
                Concept("ExpressionTargetRef", "RE→Variable|Observation", "식이 읽는 변수 또는 관측", "—"),
                Concept("FieldName", "P(xs:string)", "token.<Field>의 필드 이름", "§6.4 FieldName"),
                Concept("Fields", "SML<ProductField>", "제품 필드 목록", "—"),
                Concept("Flow", "SMC", "시스템 안의 플로우(flow)", "—"),
                Concept("Flows", "SML<Flow>", "시스템의 플로우 목록", "—"),
                Concept("Form", "P(xs:string)", "관측·API 선언 형태", "열거: `Alias` `Block`"),
                Concept("IndexCoords", "P(xs:string)", "배열 전개 인스턴스의 좌표", "§6.4 IndexCoords"),
                Concept("InitialFinished", "P(xs:boolean)", "Work의 finished 초기 완료 표시", "§6.4 bool"),
                Concept("InitialValue", "P(typed)", "변수·제품 필드의 초기값", "§6.4 typed"),
                Concept("Input", "SMC", "입력 조건 선언(input)", "—"),
                Concept("InputOperator", "P(xs:string)", "입력 비교 연산자. ==·!=는 input 비교 전용이며 식의 =·<>와 문법상 다른 연산자다", "열거: `==` `!=` `<` `<=` `>` `>=`"),
                Concept("Inputs", "SML<Input>", "Work·Call·Observation의 입력 조건 목록(선언 순서)", "—"),
                Concept("Interlock", "SMC", "인터록 조건(interlock)", "—"),
                Concept("Interlocks", "SML<Interlock>", "Work·Call의 인터록 목록(선언 순서)", "—"),
                Concept("IsOrigin", "P(xs:boolean)", "원점 복귀 플로우(origin)인지 여부", "§6.4 bool"),
                Concept("IsReset", "P(xs:boolean)", "별칭 API에 reset이 있는지 여부", "§6.4 bool"),
                Concept("LanguageVersion", "P(xs:string)", "입력 DS2 언어 버전", "열거: `ds2/v2`"),
                Concept("LiteralValue", "P(typed)", "식 리터럴 값", "§6.4 typed"),
                Concept("Magnitude", "P(xs:decimal)", "시간 크기", "§6.4 Magnitude"),
                Concept("MemberKind", "P(xs:string)", "API 구성원 종류", "열거: `command` `observe` `product`"),
                Concept("Members", "SML<ApiMember>", "블록형 API의 구성원 목록", "—"),
                Concept("Message", "P(xs:string)", "인터록 안내 문구", "§6.4 string"),
                Concept("ModelInfo", "SMC", "투영 메타데이터", "—"),
                Concept("Nodes", "SML<ExpressionNode>", "식 그래프의 노드 목록", "—"),
                Concept("Observation", "SMC", "시스템의 관측 선언(observe)", "—"),
                Concept("ObservationTargetRef", "RE→Variable|Work", "별칭 관측의 대상", "—"),
                Concept("Observations", "SML<Observation>", "시스템의 관측 목록", "—"),
                Concept("Operands", "SML<ExpressionOperandRef>", "연산 노드의 피연산자 목록(순서가 의미를 가짐)", "—"),
                Concept("OriginalName", "P(xs:string)", "선언의 원문 이름. 이름의 단일 정본", "§6.4 OriginalName"),
                Concept("Output", "SMC", "출력 선언(output)", "—"),
                Concept("Outputs", "SML<Output>", "Work·Call의 출력 목록(선언 순서)", "—"),
                Concept("Product", "SMC", "제품 스키마(product)", "—"),
                Concept("ProductField", "SMC", "제품 필드", "—"),
                Concept("ProductTypeRef", "RE→Product", "product 구성원이 가리키는 제품", "—"),
                Concept("ProductTypes", "SML<Product>", "프로젝트의 제품 스키마 목록", "—"),
                Concept("Profile", "P(xs:string)", "투영 프로필 ID", "열거: `melronor-aas/1.0`"),
                Concept("Project", "SMC", "DS2 프로젝트. 제어 트리의 루트", "—"),
                Concept("Release", "P(typed)", "출력 해제 값(release)", "§6.4 typed"),
                Concept("ReuseCompleted", "P(xs:boolean)", "Call에 reuse completed가 있는지 여부", "§6.4 bool"),
                Concept("Role", "P(xs:string)", "Artifact 파일의 역할", "열거: `OriginalSource` `CanonicalSource` `SealedSdf` `ControlProjectIr` `GeneratedArtifact`"),
                Concept("RootRef", "RE→ExpressionNode", "식 그래프의 루트 노드", "—"),
                Concept("Safe", "P(typed)", "출력 안전 값(safe)", "§6.4 typed"),
                Concept("Sensing", "SMC", "센싱 정책 선언(sensing)", "—"),
                Concept("SensingMode", "P(xs:string)", "센싱 정책 종류", "열거: `normal` `latch` `virtual`"),
                Concept("Sensings", "SML<Sensing>", "Observation의 센싱 정책 목록(선언 순서)", "—"),
                Concept("SequenceControlData", "Submodel", "DS2 제어 모델의 구조 Submodel", "—"),
                Concept("SetValue", "P(typed)", "입력 집합(in { ... })의 원소 값", "§6.4 typed"),
                Concept("SizeBytes", "P(xs:long)", "파일 바이트 수", "§6.4 SizeBytes"),
                Concept("SkipWhen", "SMC", "생략 조건(skip when)", "—"),
                Concept("SourceRef", "RE→Artifact", "Role = OriginalSource Artifact", "—"),
                Concept("Sources", "SML<WorkEndpoint>", "Causal의 선행 끝점 목록", "—"),
                Concept("SpecVersion", "P(xs:string)", "컴파일러가 따른 DS2 명세 버전", "§6.4 SpecVersion"),
                Concept("System", "SMC", "시스템(system). 배열은 인스턴스마다 하나", "—"),
                Concept("Systems", "SML<System>", "프로젝트의 시스템 목록", "—"),
                Concept("Targets", "SML<WorkEndpoint>", "Causal의 후행 끝점 목록", "—"),
                Concept("TokenAssignment", "SMC", "토큰 필드 대입(token.F = ...)", "—"),
                Concept("TokenAssignments", "SML<TokenAssignment>", "Work의 토큰 대입 목록", "—"),
                Concept("Unit", "P(xs:string)", "시간 단위. m은 분이다", "열거: `ms` `s` `m` `h`"),
                Concept("Value", "P(typed)", "입력 비교 값", "§6.4 typed"),
                Concept("Values", "SML<SetValue>", "입력 집합 값 목록(원소는 Property)", "—"),
                Concept("Variable", "SMC", "시스템 변수(variable)", "—"),
                Concept("Variables", "SML<Variable>", "시스템 변수 목록", "—"),
                Concept("When", "SMC", "기동 조건(when)", "—"),
                Concept("While", "SMC", "유지 조건(while)", "—"),
                Concept("Work", "SMC", "작업(work). 배열은 인스턴스마다 하나", "—"),
                Concept("WorkEndpoint", "SMC", "Causal의 끝점", "—"),
                Concept("WorkRef", "RE→Work", "끝점·진입이 가리키는 Work", "—"),
                Concept("Works", "SML<Work>", "플로우의 Work 목록", "—"),
                Concept("Writable", "P(xs:boolean)", "변수의 writable 설정", "§6.4 bool"),
                Concept("ZoneMemberRef", "RE→Work", "zone_mutex 구성원 Work 참조", "—"),
                Concept("ZoneMembers", "SML<ZoneMemberRef>", "zone_mutex 구성원 Work 목록", "—"),
                Concept("ZoneMutex", "SMC", "구역 상호배제 선언(zone_mutex)", "—"),
                Concept("ZoneMutexes", "SML<ZoneMutex>", "시스템 또는 플로우의 구역 상호배제 목록", "—"),
            });

            // Converts conceptDictionary to a sequence of (key, ConceptEntry) tuples in key order.
            // ConceptFilterFunction.Instance either drops each tuple or turns it into a key and a
            // set of strings. Only tuples for which it returns Some reach the map, and for a
            // repeated key the later result wins.
            ConceptEnumValues = MapModule.OfSeq(
                SeqModule.Choose<Tuple<string, ConceptEntry>, Tuple<string, FSharpSet<string>>>(
                    Melronor.Aas.Ds2AasSubmodel1.ConceptFilterFunction.Instance,
                    MapModule.ToSeq(Melronor.Aas.Ds2AasSubmodel1.conceptDictionary)));

            // ConceptMatchFunction.Instance runs over each four-string row of fieldRows, in list
            // order. Rows for which it returns None are skipped. The kept results become a map
            // keyed by a pair of strings, and MapModule.OfList lets the later of two equal keys
            // win.
            FieldNameMap = MapModule.OfList(
                ListModule.Choose<Tuple<string, string, string, string>, Tuple<Tuple<string, string>, string>>(
                    Melronor.Aas.Ds2AasSubmodel1.ConceptMatchFunction.Instance,
                    Melronor.Aas.Ds2AasSubmodel1.fieldRows));

            // The four keys name element kinds whose collections appear as Call properties in
            // PropertyRows, namely Interlocks, Inputs, Outputs and Contacts. These same four pairs
            // also appear unchanged in ChildCollectionNames.
            InteractionCollections = MapOf(
                ("Interlock", "Interlocks"),
                ("Input", "Inputs"),
                ("Output", "Outputs"),
                ("Contact", "Contacts"));

            // The values match Work properties in PropertyRows. The collection name is not always
            // the plural of the key. CallCausal maps to "Causals" because Work's row is ("Work",
            // "Causals", "CallCausals", "0..1"), where Causals is the property name and
            // CallCausals is its concept.
            ChildCollectionNames = MapOf(
                ("Call", "Calls"),
                ("CallCausal", "Causals"),
                ("TokenAssignment", "TokenAssignments"),
                ("Interlock", "Interlocks"),
                ("Input", "Inputs"),
                ("Output", "Outputs"),
                ("Contact", "Contacts"));

            // The three values match the Inputs, Contacts and Sensings properties of the
            // Observation rows in PropertyRows.
            ListMemberCollections = MapOf(
                ("Input", "Inputs"),
                ("Contact", "Contacts"),
                ("Sensing", "Sensings"));

            // The values are the six System collection properties listed in PropertyRows:
            // Variables, Observations, Apis, ZoneMutexes, Causals and Flows. A kind with no entry
            // here, such as Work, has no collection directly under System.
            SystemCollectionNames = MapOf(
                ("Variable", "Variables"),
                ("Observation", "Observations"),
                ("Api", "Apis"),
                ("ZoneMutex", "ZoneMutexes"),
                ("Causal", "Causals"),
                ("Flow", "Flows"));

            // The four values are exactly the collection properties of the Flow rows in
            // PropertyRows: ZoneMutexes, Works, Causals and Entries.
            ZoneCollectionNames = MapOf(
                ("ZoneMutex", "ZoneMutexes"),
                ("Work", "Works"),
                ("Causal", "Causals"),
                ("Entry", "Entries"));

            // A Product goes under "ProductTypes", not "Products", because that is the Project
            // property name in PropertyRows. A System goes under "Systems".
            ProjectCollectionNames = MapOf(
                ("Product", "ProductTypes"),
                ("System", "Systems"));

            // Keys are all lowercase, so an ordinal lookup with any uppercase letter misses.
            // Plural forms are separate keys; for example, "system" gives "Sys" and "systems"
            // gives "Syss", since the map does no stemming. Several keys share one value:
            // "definition" and "default" both give "Def", "relation" and "relationship" both give
            // "Rel", and "kinematic" and "kinematics" both give "Kin". The mapping therefore
            // cannot be reversed into a single word.
            AbbreviationMap = MapOf(
                ("sequence", "Seq"),
                ("control", "Ctrl"),
                ("system", "Sys"),
                ("systems", "Syss"),
                ("manufacturer", "Mfr"),
                ("manufacturing", "Mfg"),
                ("product", "Prod"),
                ("products", "Prods"),
                ("designation", "Desig"),
                ("classification", "Class"),
                ("classifications", "Classes"),
                ("configuration", "Cfg"),
                ("configurations", "Cfgs"),
                ("information", "Info"),
                ("informations", "Infos"),
                ("organization", "Org"),
                ("official", "Off"),
                ("description", "Desc"),
                ("descriptions", "Descs"),
                ("identifier", "Id"),
                ("identifiers", "Ids"),
                ("identification", "Ident"),
                ("interaction", "Interact"),
                ("affordance", "Afford"),
                ("affordances", "Affords"),
                ("metadata", "Meta"),
                ("properties", "Props"),
                ("property", "Prop"),
                ("definition", "Def"),
                ("definitions", "Defs"),
                ("security", "Sec"),
                ("relationship", "Rel"),
                ("relationships", "Rels"),
                ("relations", "Rels"),
                ("relation", "Rel"),
                ("reference", "Ref"),
                ("references", "Refs"),
                ("supplemental", "Suppl"),
                ("application", "App"),
                ("external", "Ext"),
                ("internal", "Int"),
                ("construction", "Const"),
                ("translation", "Trans"),
                ("rotation", "Rot"),
                ("position", "Pos"),
                ("duration", "Dur"),
                ("source", "Src"),
                ("target", "Tgt"),
                ("digital", "Dig"),
                ("binding", "Bind"),
                ("bindings", "Binds"),
                ("interface", "Iface"),
                ("interfaces", "Ifaces"),
                ("mapping", "Map"),
                ("genealogy", "Geneal"),
                ("quality", "Qual"),
                ("traceability", "Trace"),
                ("hierarchical", "Hier"),
                ("structures", "Structs"),
                ("structure", "Struct"),
                ("executed", "Exec"),
                ("processes", "Procs"),
                ("process", "Proc"),
                ("technical", "Tech"),
                ("passport", "Pass"),
                ("operation", "Op"),
                ("operations", "Ops"),
                ("parameter", "Param"),
                ("parameters", "Params"),
                ("specification", "Spec"),
                ("specifications", "Specs"),
                ("environment", "Env"),
                ("hardware", "Hw"),
                ("software", "Sw"),
                ("firmware", "Fw"),
                ("version", "Ver"),
                ("number", "No"),
                ("serial", "Ser"),
                ("language", "Lang"),
                ("mutation", "Mut"),
                ("diagnostic", "Diag"),
                ("diagnostics", "Diags"),
                ("kinematic", "Kin"),
                ("kinematics", "Kin"),
                ("instance", "Inst"),
                ("instances", "Insts"),
                ("element", "Elem"),
                ("elements", "Elems"),
                ("submodel", "Sm"),
                ("template", "Tpl"),
                ("endpoint", "Ep"),
                ("endpoints", "Eps"),
                ("condition", "Cond"),
                ("conditions", "Conds"),
                ("variable", "Var"),
                ("variables", "Vars"),
                ("initial", "Init"),
                ("default", "Def"),
                ("maximum", "Max"),
                ("minimum", "Min"),
                ("average", "Avg"),
                ("standard", "Std"),
                ("physical", "Phys"),
                ("logical", "Log"),
                ("component", "Comp"),
                ("components", "Comps"),
                ("assembly", "Assy"),
                ("station", "Stn"),
                ("controller", "Ctrlr"),
                ("document", "Doc"),
                ("documents", "Docs"),
                ("certificate", "Cert"),
                ("material", "Mat"),
                ("article", "Art"),
                ("company", "Co"),
                ("national", "Nat"),
                ("department", "Dept"),
                ("statement", "Stmt"),
                ("further", "Furth"),
                ("general", "Gen"),
                ("economic", "Econ"),
                ("operator", "Oper"),
                ("facility", "Fac"),
                ("unique", "Uniq"),
                ("content", "Cont"),
                ("observable", "Obs"),
                ("annotation", "Annot"),
                ("annotations", "Annots"));

            // Eight lowercase words. The order has no meaning for a membership test, but it is
            // kept for anyone iterating the list.
            StopWords = ListModule.OfArray(new[] { "of", "the", "and", "for", "in", "to", "with", "by" });

            // Built last, from the external word list. A null IecWordList would make the FSharpSet
            // constructor throw inside the static constructor, which causes
            // TypeInitializationException on every later access.
            KnownNames = new FSharpSet<string>(Melronor.Aas.Ds2AasSubmodel1.IecWordList);
        }
    }
}
