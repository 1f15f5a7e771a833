/*
 * Builds lifecycle submodels, attaches them to AASX package bytes, and reads identity values from
 * an AAS JSON environment. attachSubmodelsToAasx feeds a list of built submodels to
 * AppendSubmodelsToPackage, which adds them to the package one at a time, passing each step's
 * bytes to the next. It stops at the first error; otherwise it returns the final bytes with a
 * lowercase sha256 digest string. buildPredictiveMaintenanceSubmodel assembles a Predictive
 * Maintenance submodel from JSON nodes: a NOT_RUN placeholder when the options are disabled, and
 * otherwise a shared model-information element handed to a second builder. ReadEnvelopeIdentity
 * takes a system name from the first shell id and an optional value picked from the submodels
 * array, and HandoverDocumentInput carries bilingual document metadata plus file content as an
 * immutable record.
 */
namespace Melronor.Aas {

public static partial class EquipmentLifecycleSubmodels {
  [System.Serializable]
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed partial class HandoverDocumentInput : System.IEquatable<EquipmentLifecycleSubmodels.HandoverDocumentInput>, System.Collections.IStructuralEquatable, System.IComparable<EquipmentLifecycleSubmodels.HandoverDocumentInput>, System.IComparable, System.Collections.IStructuralComparable {
    /// <summary>
    /// Immutable record for one handover document: identifiers, a primary flag, class data, paired
    /// English and Korean texts, status, organization names and the file itself. Every field is set
    /// once by the constructor and is read only through getters. CompareTo orders records ordinally
    /// by DocumentId and then DomainId before handing any further tie-break on.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string documentIdField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string domainIdField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal bool isPrimaryField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string classIdField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string classNameEnField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string classNameKoField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string classificationSystemField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string versionField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Microsoft.FSharp.Collections.FSharpList<string> languagesField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string titleEnField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string titleKoField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string subTitleEnField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string subTitleKoField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string descriptionEnField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string descriptionKoField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string keywordsEnField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string keywordsKoField;
    /// <summary>
    /// Kept as plain text; nothing in this record parses the date or checks its format.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string statusSetDateField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string statusValueField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string organizationShortNameField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string organizationOfficialNameField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string fileNameField;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string contentTypeField;
    /// <summary>
    /// Holds the array reference passed to the constructor, so the Bytes getter returns that same
    /// array and any change made through it is seen by every holder.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal byte[] bytesField;

    /// <summary>
    /// The index in each CompilationMapping attribute is the field's position in the record and
    /// matches the constructor's parameter order, so the two must stay in step when fields are
    /// added or reordered.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string DocumentId {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.documentIdField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string DomainId {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.domainIdField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public bool IsPrimary {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.isPrimaryField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string ClassId {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.classIdField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string ClassNameEn {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.classNameEnField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public string ClassNameKo {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.classNameKoField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public string ClassificationSystem {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.classificationSystemField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public string Version {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.versionField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public Microsoft.FSharp.Collections.FSharpList<string> Languages {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.languagesField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public string TitleEn {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.titleEnField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public string TitleKo {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.titleKoField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
    public string SubTitleEn {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.subTitleEnField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
    public string SubTitleKo {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.subTitleKoField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
    public string DescriptionEn {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.descriptionEnField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
    public string DescriptionKo {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.descriptionKoField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
    public string KeywordsEn {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.keywordsEnField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
    public string KeywordsKo {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.keywordsKoField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
    public string StatusSetDate {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.statusSetDateField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
    public string StatusValue {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.statusValueField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
    public string OrganizationShortName {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.organizationShortNameField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
    public string OrganizationOfficialName {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.organizationOfficialNameField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
    public string FileName {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.fileNameField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
    public string ContentType {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.contentTypeField;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 23)]
    public byte[] Bytes {
      [System.Diagnostics.DebuggerNonUserCode]
      get {
        return this.bytesField;
      }
    }

    /// <summary>
    /// Assigns each argument straight to its field with no checks, so null strings, a null list or
    /// a null array are stored as given. The DynamicDependency attribute keeps all fields and
    /// properties of this type when trimming, which reflection-based printing such as ToString
    /// depends on.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentInput))]
    public HandoverDocumentInput(string documentId, string domainId, bool isPrimary, string classId, string classNameEn, string classNameKo, string classificationSystem, string version, Microsoft.FSharp.Collections.FSharpList<string> languages, string titleEn, string titleKo, string subTitleEn, string subTitleKo, string descriptionEn, string descriptionKo, string keywordsEn, string keywordsKo, string statusSetDate, string statusValue, string organizationShortName, string organizationOfficialName, string fileName, string contentType, byte[] bytes) {
      this.documentIdField = documentId;
      this.domainIdField = domainId;
      this.isPrimaryField = isPrimary;
      this.classIdField = classId;
      this.classNameEnField = classNameEn;
      this.classNameKoField = classNameKo;
      this.classificationSystemField = classificationSystem;
      this.versionField = version;
      this.languagesField = languages;
      this.titleEnField = titleEn;
      this.titleKoField = titleKo;
      this.subTitleEnField = subTitleEn;
      this.subTitleKoField = subTitleKo;
      this.descriptionEnField = descriptionEn;
      this.descriptionKoField = descriptionKo;
      this.keywordsEnField = keywordsEn;
      this.keywordsKoField = keywordsKo;
      this.statusSetDateField = statusSetDate;
      this.statusValueField = statusValue;
      this.organizationShortNameField = organizationShortName;
      this.organizationOfficialNameField = organizationOfficialName;
      this.fileNameField = fileName;
      this.contentTypeField = contentType;
      this.bytesField = bytes;
    }

    public override string ToString() {
      // The "%+A" format prints the record structurally with field names and values, including the
      // Languages list and the Bytes array.
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentInput, string>, Microsoft.FSharp.Core.Unit, string, string, Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentInput>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Ordinal ordering means "Doc10" sorts before "Doc2" ('1' is below '2') and upper-case letters
    /// sort before lower-case ones. A null argument sorts before this instance.
    /// </summary>
    public int CompareTo(Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentInput obj) {
      if (this != null) {
        if (obj != null) {
          int num;
          // CompareOrdinal can return any signed difference, not only -1, 0 or 1, and that raw
          // value is what callers receive; a null id sorts before any non-null id.
          num = string.CompareOrdinal(this.documentIdField, obj.documentIdField);
          if (num < 0) {
            return num;
          }
          if (num > 0) {
            return num;
          }
          int num1 = string.CompareOrdinal(this.domainIdField, obj.domainIdField);
          if (num1 < 0) {
            return num1;
          }
          // Reached only when the DocumentIds are equal and num1 is zero or positive; both records
          // and num1 are passed on, and the returned value becomes the result.
          return Melronor.Aas.EquipmentLifecycleSubmodels.cwg(this, obj, num1, null);
        }
        // A null argument counts as smaller, so this instance sorts after it.
        return 1;
      }
      {
        if (obj == null) {
          return 0;
        }
      }
      return -1;
    }

    public int CompareTo(object obj) {
      // Reuses the typed comparison through a cast: an argument of another type throws
      // InvalidCastException, while null passes the cast and yields 1.
      return this.CompareTo((Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentInput)obj);
    }
  }

  /// <summary>
  /// Returns the system name and an optional picked value from an AAS environment object. The name
  /// defaults to "system:Main" and is replaced only when the first element of
  /// assetAdministrationShells is an object whose id starts with the shell prefix. The unit
  /// argument carries no data.
  /// </summary>
  internal static System.Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>> ReadEnvelopeIdentity(System.Text.Json.Nodes.JsonObject env, Microsoft.FSharp.Core.Unit unitVar) {
    object obj;
    string str = "system:Main";
    // Each step checks the node's type before converting it, because AsArray and AsObject throw on
    // a node of another kind. A missing key, a JSON null, an empty array or a non-object first
    // element all leave the default name in place.
    if (env.ContainsKey("assetAdministrationShells")) {
      obj = ((System.Text.Json.Nodes.JsonNode)env)["assetAdministrationShells"];
      if (obj is System.Text.Json.Nodes.JsonArray) {
        System.Text.Json.Nodes.JsonArray jsonArray = ((System.Text.Json.Nodes.JsonNode)env)["assetAdministrationShells"].AsArray();
        if (jsonArray.Count > 0) {
          obj = ((System.Text.Json.Nodes.JsonNode)jsonArray)[0];
          if (obj is System.Text.Json.Nodes.JsonObject) {
            System.Text.Json.Nodes.JsonObject jsonObject = ((System.Text.Json.Nodes.JsonNode)jsonArray)[0].AsObject();
            // A missing or JSON-null id becomes the empty string, which fails the prefix test
            // below. An id that is present but is not a string makes GetValue throw instead of
            // falling back.
            string value = jsonObject.ContainsKey("id") && ((System.Text.Json.Nodes.JsonNode)jsonObject)["id"] != null ? ((System.Text.Json.Nodes.JsonNode)jsonObject)["id"].GetValue<string>() : "";
            // The match is ordinal and case-sensitive, so an id written in upper case is not
            // stripped and the default name stays.
            if (value.StartsWith("urn:melronor:aas:shell:", System.StringComparison.Ordinal)) {
              // Only the text after the prefix is kept. An id of "urn:melronor:aas:shell:Line1"
              // yields "Line1", and an id equal to the bare prefix yields an empty system name.
              str = value.Substring("urn:melronor:aas:shell:".Length);
            }
          }
        }
      }
    }
    // A null FSharpOption is None. It is returned when submodels is absent, is not an array, or
    // the selector picks nothing.
    Microsoft.FSharp.Core.FSharpOption<string> fSharpOption = null;
    if (env.ContainsKey("submodels")) {
      obj = ((System.Text.Json.Nodes.JsonNode)env)["submodels"];
      if (obj is System.Text.Json.Nodes.JsonArray) {
        // TryPick walks the submodels in array order and stops at the first element for which the
        // selector returns Some, so when several elements match only the earliest one counts.
        fSharpOption = Microsoft.FSharp.Collections.SeqModule.TryPick<System.Text.Json.Nodes.JsonNode, string>(Melronor.Aas.EquipmentLifecycleSubmodels.SequenceControlIdSelector.Instance, (System.Collections.Generic.IEnumerable<System.Text.Json.Nodes.JsonNode>)((System.Text.Json.Nodes.JsonNode)env)["submodels"].AsArray());
      }
    }
    return new System.Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>>(str, fSharpOption);
  }

  /// <summary>
  /// Adds each built submodel to the package in list order, feeding the bytes from one step into
  /// the next. It returns Ok with the final bytes and their digest, or the first Error with its
  /// payload unchanged; bytes built before a failure are dropped, and later submodels are not
  /// tried. An empty list returns the input bytes with their digest.
  /// </summary>
  internal static Microsoft.FSharp.Core.FSharpResult<System.Tuple<byte[], string>, System.Tuple<string, string>> AppendSubmodelsToPackage(byte[] curBytes, Microsoft.FSharp.Collections.FSharpList<Melronor.Aas.EquipmentLifecycleSubmodels.BuiltLifecycleSubmodel> remaining) {
    // On an F# list, TailOrNull is null only at the terminal empty node, so the loop runs once per
    // element.
    while (remaining.TailOrNull != null) {
      Microsoft.FSharp.Collections.FSharpList<Melronor.Aas.EquipmentLifecycleSubmodels.BuiltLifecycleSubmodel> builtLifecycleSubmodels = remaining;
      Melronor.Aas.EquipmentLifecycleSubmodels.BuiltLifecycleSubmodel headOrDefault = builtLifecycleSubmodels.HeadOrDefault;
      Microsoft.FSharp.Collections.FSharpList<Melronor.Aas.EquipmentLifecycleSubmodels.BuiltLifecycleSubmodel> tailOrNull = builtLifecycleSubmodels.TailOrNull;
      // Each call receives the bytes returned by the previous call, so every submodel added
      // earlier is already present when the next is added. The "active" argument and the
      // submodel's supplementary files are passed through unchanged.
      Microsoft.FSharp.Core.FSharpResult<byte[], System.Tuple<string, string>> fSharpResult = Melronor.Aas.AasxPackageEngine.addSubmodelToSystemInAasx(curBytes, "active", headOrDefault.SubmodelJsonValue, headOrDefault.SupplementaryFilesValue);
      // Tag 0 is Ok for FSharpResult and any other tag is Error. The error payload is rewrapped
      // because the success type of this method differs from that of the call.
      if (fSharpResult.Tag != 0) {
        return Microsoft.FSharp.Core.FSharpResult<System.Tuple<byte[], string>, System.Tuple<string, string>>.NewError(fSharpResult.ErrorValue);
      }
      byte[] resultValue = fSharpResult.ResultValue;
      remaining = tailOrNull;
      curBytes = resultValue;
    }
    // The digest string is "sha256:" followed by 64 lowercase hex digits, 71 characters in all,
    // computed over the final bytes only. ToHexString produces upper case, which ToLowerInvariant
    // converts.
    return Microsoft.FSharp.Core.FSharpResult<System.Tuple<byte[], string>, System.Tuple<string, string>>.NewOk(new System.Tuple<byte[], string>(curBytes, "sha256:" + System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(curBytes)).ToLowerInvariant()));
  }

  /// <summary>
  /// Builds the Predictive Maintenance submodel for a control project. Both paths share the
  /// model-information collection built first. When opts.Enabled is false, the method assembles a
  /// NOT_RUN placeholder here; otherwise it passes smId, ir, sourceSha256, opts and that collection
  /// to BuildPredictiveMaintenanceSubmodel and returns that result.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
  public static Melronor.Aas.EquipmentLifecycleSubmodels.BuiltLifecycleSubmodel buildPredictiveMaintenanceSubmodel(string smId, Melronor.Ir.ControlProjectIr ir, string sourceSha256, Melronor.Aas.EquipmentLifecycleSubmodels.PredictiveMaintenanceOptions opts) {
    // Called before any element is built, as attachSubmodelsToAasx also does before appending.
    Melronor.Aas.EquipmentLifecycleSubmodels.ensureConceptSpecsRegistered();
    // Three children in this order: a fixed ModelType text, a ModelDescription with an en entry
    // and then a ko entry, and a ModelVersion taken from opts.Label. The fixed strings and
    // semantic ids are emitted literally, so editing them changes every generated submodel.
    System.Text.Json.Nodes.JsonObject a = Melronor.Aas.EquipmentLifecycleSubmodels.rawSmc("PredictionModelInformation", Microsoft.FSharp.Core.FSharpOption<string>.Some("Prediction Model Information"), "https://admin-shell.io/idta/PredictiveMaintenance/PredictionModelInformation/1/0", Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.rawProp("ModelType", Microsoft.FSharp.Core.FSharpOption<string>.Some("Model Type"), "https://admin-shell.io/idta/PredictiveMaintenance/ModelType/1/0", "xs:string", "MELRONOR-EVDAZA-OMEGA-1 Soft-Omega + OLS Drift & Stratified Causal Screening"), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.rawMlp("ModelDescription", Microsoft.FSharp.Core.FSharpOption<string>.Some("Model Description"), "https://admin-shell.io/idta/PredictiveMaintenance/ModelDescription/1/0", Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("en", "Evaluates per-work actuation timing drift (OLS linear RUC screening to pre-fault watchdog limit) and 4-phase Soft-Omega integrity linked to product quality/SPC outcomes. Never fabricates RUL without supplied observations."), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("ko", "개별 Work의 실측 동작시간 드리프트(워치독 사전고장 임계치 기준 선형 RUC 추정)와 4구간 소프트 오메가 건전성·품질/SPC 인과 상관관계를 산출합니다. 관측 데이터가 없으면 잔여수명을 임의 생성하지 않습니다."), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Empty))), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.arbProp("ModelVersion", "xs:string", opts.Label), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Empty))));
    // Disabled options take the placeholder path, which reads no observation data and reports no
    // remaining life value.
    if (!opts.Enabled) {
      // Alert collection for the placeholder, holding a bilingual NOT_RUN message and
      // MaintenanceRequired set to the xs:boolean text "false".
      System.Text.Json.Nodes.JsonObject jsonObject1 = Melronor.Aas.EquipmentLifecycleSubmodels.rawSmc("AlertAfterExceedingRemainingUsableLife", Microsoft.FSharp.Core.FSharpOption<string>.Some("Alert After Exceeding Remaining Usable Life"), "https://admin-shell.io/idta/PredictiveMaintenance/AlertAfterExceedingRemainingUsableLife/1/0", Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.rawMlp("AlertMessage", Microsoft.FSharp.Core.FSharpOption<string>.Some("Alert Message"), "https://admin-shell.io/idta/PredictiveMaintenance/AlertMessage/1/0", Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("en", "NOT_RUN: No measured cycle observations were supplied; predictive maintenance alert is inactive."), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new System.Tuple<string, string>("ko", "NOT_RUN: 실측 사이클 관측 데이터가 제공되지 않아 예지보전 경보가 비활성 상태입니다."), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Empty))), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.rawProp("MaintenanceRequired", Microsoft.FSharp.Core.FSharpOption<string>.Some("Maintenance Required"), "https://admin-shell.io/idta/PredictiveMaintenance/MaintenanceRequired/1/0", "xs:boolean", "false"), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Empty)));
      // Children appear in the order they are consed: status, evidence class, the unit "cycles",
      // the source model digest, then the shared model information and the alert collection. The
      // alert is therefore nested inside this prediction collection and is not a sibling of it.
      System.Text.Json.Nodes.JsonObject jsonObject2 = Melronor.Aas.EquipmentLifecycleSubmodels.rawSmc("RemainingUsefulLifePrediction", Microsoft.FSharp.Core.FSharpOption<string>.Some("Remaining Useful Life Prediction"), "https://admin-shell.io/idta/PredictiveMaintenance/RemainingUsefulLifePrediction/1/0", Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.rawProp("PredictionStatus", Microsoft.FSharp.Core.FSharpOption<string>.Some("Prediction Status"), "https://admin-shell.io/idta/PredictiveMaintenance/PredictionStatus/1/0", "xs:string", "NOT_RUN_AWAITING_OBSERVATIONS"), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.arbProp("EvidenceClass", "xs:string", "NOT_RUN"), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.rawProp("RemainingUsefulLifeUnit", Microsoft.FSharp.Core.FSharpOption<string>.Some("Remaining Useful Life Unit"), "https://admin-shell.io/idta/PredictiveMaintenance/RemainingUsefulLifeUnit/1/0", "xs:string", "cycles"), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.arbProp("SourceControlModelSha256", "xs:string", sourceSha256), Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(a, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Cons(jsonObject1, Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>.Empty)))))));
      // Only the first 16 entries of ir.Works get a condition indicator, in list order. With 5
      // works all 5 are mapped, with 40 works the last 24 are left out, and with none the list is
      // empty.
      Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject> source = Microsoft.FSharp.Collections.ListModule.Map<Melronor.Ir.IrWork, System.Text.Json.Nodes.JsonObject>(Melronor.Aas.EquipmentLifecycleSubmodels.ConditionIndicatorSubmodelBuilder.Instance, Microsoft.FSharp.Collections.ListModule.Truncate<Melronor.Ir.IrWork>(16, ir.Works));
      // Wraps the indicators in a list whose items are declared as SubmodelElementCollection
      // elements with the per-item semantic id; the null option passes None for that argument.
      System.Text.Json.Nodes.JsonObject jsonObject3 = Melronor.Aas.EquipmentLifecycleSubmodels.rawSml("ConditionIndicators", Microsoft.FSharp.Core.FSharpOption<string>.Some("Condition Indicators"), "https://admin-shell.io/idta/PredictiveMaintenance/ConditionIndicators/1/0", "https://admin-shell.io/idta/PredictiveMaintenance/ConditionIndicator/1/0", "SubmodelElementCollection", (Microsoft.FSharp.Core.FSharpOption<string>)null, source);
      // For a project named "Press1", the description reads "IDTA 02048-1-0 Predictive Maintenance
      // for Press1 (NOT_RUN awaiting observations)". The top-level elements are the prediction
      // collection and then the indicator list, and the empty map supplies no entries.
      Melronor.Aas.AasSubmodelDoc aasSubmodelDoc = new Melronor.Aas.AasSubmodelDoc(smId, "PredictiveMaintenance", Microsoft.FSharp.Core.FSharpOption<string>.Some("Predictive Maintenance"), "https://admin-shell.io/idta/PredictiveMaintenance/1/0", Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("IDTA 02048-1-0 Predictive Maintenance for %s (NOT_RUN awaiting observations)")).Invoke(ir.ProjectName), Microsoft.FSharp.Collections.MapModule.Empty<string, string>(), Microsoft.FSharp.Collections.FSharpList<Melronor.Aas.AasElementNode>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.wrapRaw(jsonObject2), Microsoft.FSharp.Collections.FSharpList<Melronor.Aas.AasElementNode>.Cons(Melronor.Aas.EquipmentLifecycleSubmodels.wrapRaw(jsonObject3), Microsoft.FSharp.Collections.FSharpList<Melronor.Aas.AasElementNode>.Empty)));
      // The placeholder is converted to IDTA JSON here and carries an empty list of supplementary
      // files, so attaching it adds only the JSON.
      return new Melronor.Aas.EquipmentLifecycleSubmodels.BuiltLifecycleSubmodel("PredictiveMaintenance", smId, "https://admin-shell.io/idta/PredictiveMaintenance/1/0", Melronor.Aas.AasType2Model.submodelToIdtaJson(aasSubmodelDoc), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, byte[]>>.Empty);
    }
    // On the enabled path the same information element a is handed on, so both branches describe
    // the model identically; the unit argument carries no data.
    return Melronor.Aas.EquipmentLifecycleSubmodels.BuildPredictiveMaintenanceSubmodel(smId, ir, sourceSha256, opts, a, (Microsoft.FSharp.Core.Unit)null);
  }

  /// <summary>
  /// Public entry for attaching submodels. It returns Ok with the new package bytes and their
  /// "sha256:" digest string, or the first Error raised while adding a submodel.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
  public static Microsoft.FSharp.Core.FSharpResult<System.Tuple<byte[], string>, System.Tuple<string, string>> attachSubmodelsToAasx(byte[] baseAasxBytes, Microsoft.FSharp.Collections.FSharpList<Melronor.Aas.EquipmentLifecycleSubmodels.BuiltLifecycleSubmodel> submodels) {
    Melronor.Aas.EquipmentLifecycleSubmodels.ensureConceptSpecsRegistered();
    // Submodels are added in list order, so the order of the list decides the order in which they
    // enter the package.
    return Melronor.Aas.EquipmentLifecycleSubmodels.AppendSubmodelsToPackage(baseAasxBytes, submodels);
  }
}

}
