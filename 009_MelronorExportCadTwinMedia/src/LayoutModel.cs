/*
 * Defines LayoutModel, an immutable record of seventeen values for one layout export: project,
 * language and paper code, a scene ledger, schedule rows, sheet scale, a clearance, optional
 * envelope and panel vectors, utility pairs, doors, a title block, the SourceHash and SealDigest
 * strings, a flag, sheet primitives and diagnostic messages. The constructor stores each argument
 * once, and read-only properties return the values unchanged. Equality and hashing are structural
 * over every field. Both CompareTo overloads order models field by field in declaration order,
 * return at the first difference, and pass any remaining tie to a CadDrawingUtil helper. Because
 * of this, two models built from equal inputs behave as the same key in hashed and sorted
 * collections.
 */
namespace Melronor.Export.CadTwinMedia {

using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

/// <summary>
/// Serializable lets .NET serialization carry the fields. The RecordType mapping marks the class as
/// an F# record, so F# reflection and %A printing treat it as one and read its fields in the order
/// set by the Field indices on the properties below.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class LayoutModel : IEquatable<LayoutModel>, IStructuralEquatable, IComparable<LayoutModel>, IComparable, IStructuralComparable {
  /// <summary>
  /// Each backing field is hidden from the debugger so the public properties show instead. The
  /// fields are internal, so other code in this assembly can read them directly. Nothing in this
  /// type writes them after the constructor runs.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string ProjectNameStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string LanguageStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string PaperCodeStore;
  /// <summary>
  /// Comparison, hashing and both Equals overloads use the ledger through instance calls, passing
  /// the comparer along.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal SceneLedger LedgerStore;
  /// <summary>
  /// The F# list fields are also used through instance calls such as CompareTo, GetHashCode and
  /// Equals, so they must not be null; an empty F# list is a real object and is the value to pass
  /// for no items.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<LayoutScheduleRow> RowsStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal SheetScale ScaleStore;
  /// <summary>
  /// Ordering checks less, greater and equal in turn. A NaN fails all three tests and falls through
  /// to the generic comparison helper. The two Equals overloads also disagree on NaN, as noted at
  /// them.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal double FenceClearanceStore;
  /// <summary>
  /// An F# option stores None as null, so this field and OpPanelStore are compared, hashed and
  /// equated through the generic helpers, which accept null, rather than through instance calls.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<SceneVector3> EnvelopeMetersStore;
  /// <summary>
  /// Each pair is compared as a tuple, first item then second. For example, ("a","z") sorts before
  /// ("b","a").
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<Tuple<string, string>> UtilitiesStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpOption<SceneVector3> OpPanelStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<SceneVector3> DoorsStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal LayoutTitleBlock TitleStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string SourceHashStore;
  /// <summary>
  /// SourceHashStore and SealDigestStore may be null. GetHashCode maps a null string to 0, and
  /// string.CompareOrdinal sorts null before any non-null string.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal string SealDigestStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal bool ModelSpaceTrueScaleStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<SheetPrimitive> SheetOneStore;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal FSharpList<string> DiagnosticsStore;
  /// <summary>
  /// DynamicDependency keeps the public and non-public fields and properties of LayoutModel when
  /// the app is trimmed, as long as this constructor is kept. Reflection-based printing and
  /// serialization need those members.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
    global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
    global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
    global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
    global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
    typeof(LayoutModel))]
  public LayoutModel(string projectName, string language, string paperCode, SceneLedger ledger, FSharpList<LayoutScheduleRow> rows, SheetScale scale, double fenceClearanceM, FSharpOption<SceneVector3> envelopeMetersOpt, FSharpList<Tuple<string, string>> utilities, FSharpOption<SceneVector3> opPanelOpt, FSharpList<SceneVector3> doors, LayoutTitleBlock title, string sourceHash, string sealDigest, bool modelSpaceTrueScale, FSharpList<SheetPrimitive> sheetOne, FSharpList<string> diagnostics) {
    // The constructor copies each argument as given, with no checks. Reference-typed values are
    // shared with the caller, not cloned.
    this.ProjectNameStore = projectName;
    this.LanguageStore = language;
    this.PaperCodeStore = paperCode;
    this.LedgerStore = ledger;
    this.RowsStore = rows;
    this.ScaleStore = scale;
    this.FenceClearanceStore = fenceClearanceM;
    this.EnvelopeMetersStore = envelopeMetersOpt;
    this.UtilitiesStore = utilities;
    this.OpPanelStore = opPanelOpt;
    this.DoorsStore = doors;
    this.TitleStore = title;
    this.SourceHashStore = sourceHash;
    this.SealDigestStore = sealDigest;
    this.ModelSpaceTrueScaleStore = modelSpaceTrueScale;
    this.SheetOneStore = sheetOne;
    this.DiagnosticsStore = diagnostics;
    }
    /// <summary>
    /// The Field indices 0 to 16 match the constructor's parameter order. F# reflection uses them
    /// to rebuild or print the record, so a new field needs the next index and a matching
    /// constructor parameter.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string ProjectName {
      [DebuggerNonUserCode]
      get {
        return this.ProjectNameStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Language {
      [DebuggerNonUserCode]
      get {
        return this.LanguageStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string PaperCode {
      [DebuggerNonUserCode]
      get {
        return this.PaperCodeStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public SceneLedger Ledger {
      [DebuggerNonUserCode]
      get {
        return this.LedgerStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpList<LayoutScheduleRow> Rows {
      [DebuggerNonUserCode]
      get {
        return this.RowsStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public SheetScale Scale {
      [DebuggerNonUserCode]
      get {
        return this.ScaleStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public double FenceClearanceM {
      [DebuggerNonUserCode]
      get {
        return this.FenceClearanceStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpOption<SceneVector3> EnvelopeMetersOpt {
      [DebuggerNonUserCode]
      get {
        return this.EnvelopeMetersStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpList<Tuple<string, string>> Utilities {
      [DebuggerNonUserCode]
      get {
        return this.UtilitiesStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public FSharpOption<SceneVector3> OpPanelOpt {
      [DebuggerNonUserCode]
      get {
        return this.OpPanelStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public FSharpList<SceneVector3> Doors {
      [DebuggerNonUserCode]
      get {
        return this.DoorsStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public LayoutTitleBlock Title {
      [DebuggerNonUserCode]
      get {
        return this.TitleStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public string SourceHash {
      [DebuggerNonUserCode]
      get {
        return this.SourceHashStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public string SealDigest {
      [DebuggerNonUserCode]
      get {
        return this.SealDigestStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public bool ModelSpaceTrueScale {
      [DebuggerNonUserCode]
      get {
        return this.ModelSpaceTrueScaleStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public FSharpList<SheetPrimitive> SheetOne {
      [DebuggerNonUserCode]
      get {
        return this.SheetOneStore;
      }
    }
    [CompilationMapping(SourceConstructFlags.Field, 16)]
    public FSharpList<string> Diagnostics {
      [DebuggerNonUserCode]
      get {
        return this.DiagnosticsStore;
      }
    }
    /// <summary>
    /// Formats with the %+A pattern, which prints the record's fields by name.
    /// </summary>
    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LayoutModel, string>>(
        new PrintfFormat<FSharpFunc<LayoutModel, string>, Unit, string, string, LayoutModel>(
          "%+A"
        )
      ).Invoke(this);
    }
    /// <summary>
    /// Orders two models lexicographically by their fields. The first nonzero result is returned as
    /// is, so callers should test only its sign; string.CompareOrdinal can return a value such as
    /// -1 or -5, not just -1 and 1.
    /// </summary>
    public int CompareTo(LayoutModel obj) {
        // A null argument sorts after this instance, so the result is 1.
        if (this is null) {
           return obj is null ? 0 : -1;
        }
        else if (obj is null) {
           return 1;
        }
        else {
          int projectNameCmp;
          IComparer comparer = LanguagePrimitives.GenericComparer;
          // Ordinal comparison compares character codes without regard to culture. For example,
          // "B" sorts before "a" because uppercase codes are lower.
          projectNameCmp = string.CompareOrdinal(this.ProjectNameStore, obj.ProjectNameStore);
          if (projectNameCmp < 0) {
            return projectNameCmp;
          }
          else if (projectNameCmp > 0) {
            return projectNameCmp;
          }
          comparer = LanguagePrimitives.GenericComparer;
          int languageCmp;
          languageCmp = string.CompareOrdinal(this.LanguageStore, obj.LanguageStore);
          if (languageCmp < 0) {
            return languageCmp;
          }
          else if (languageCmp > 0) {
            return languageCmp;
          }
          comparer = LanguagePrimitives.GenericComparer;
          int paperCodeCmp;
          paperCodeCmp = string.CompareOrdinal(this.PaperCodeStore, obj.PaperCodeStore);
          if (paperCodeCmp < 0) {
            return paperCodeCmp;
          }
          else if (paperCodeCmp > 0) {
            return paperCodeCmp;
          }
          comparer = LanguagePrimitives.GenericComparer;
          int ledgerCmp;
          SceneLedger thisLedger = this.LedgerStore;
          SceneLedger otherLedger = obj.LedgerStore;
          // Nested values are compared with F#'s GenericComparer, so their own fields are ordered
          // with the same structural rules.
          ledgerCmp = thisLedger.CompareTo(otherLedger, comparer);
          if (ledgerCmp < 0) {
            return ledgerCmp;
          }
          else if (ledgerCmp > 0) {
            return ledgerCmp;
          }
          comparer = LanguagePrimitives.GenericComparer;
          int rowsCmp;
          FSharpList<LayoutScheduleRow> thisRows = this.RowsStore;
          FSharpList<LayoutScheduleRow> otherRows = obj.RowsStore;
          rowsCmp = thisRows.CompareTo(otherRows, comparer);
          if (rowsCmp < 0) {
            return rowsCmp;
          }
          else if (rowsCmp > 0) {
            return rowsCmp;
          }
          comparer = LanguagePrimitives.GenericComparer;
          int scaleCmp;
          SheetScale thisScale = this.ScaleStore;
          SheetScale otherScale = obj.ScaleStore;
          scaleCmp = thisScale.CompareTo(otherScale, comparer);
          if (scaleCmp < 0) {
            return scaleCmp;
          }
          else if (scaleCmp > 0) {
            return scaleCmp;
          }
          // For example, a clearance of 0.5 against 0.75 takes the first branch and returns -1
          // before any later field is examined.
          comparer = LanguagePrimitives.GenericComparer;
          int fenceCmp;
          double thisFence = this.FenceClearanceStore;
          double otherFence = obj.FenceClearanceStore;
          int fenceResult;
          if (thisFence < otherFence) {
            fenceResult = -1;
          }
          else if (thisFence > otherFence) {
            fenceResult = 1;
          }
          else if (thisFence == otherFence) {
            fenceResult = 0;
          }
          else {
            fenceResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, thisFence, otherFence);
          }
          fenceCmp = fenceResult;
          if (fenceCmp < 0) {
            return fenceCmp;
          }
          else if (fenceCmp > 0) {
            return fenceCmp;
          }
          int envelopeCmp;
          FSharpOption<SceneVector3> thisEnvelope = this.EnvelopeMetersStore;
          FSharpOption<SceneVector3> otherEnvelope = obj.EnvelopeMetersStore;
          // The option comparison is called with GenericComparer directly. Under F# rules a None
          // value sorts before any Some value.
          envelopeCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SceneVector3>>(LanguagePrimitives.GenericComparer, thisEnvelope, otherEnvelope);
          if (envelopeCmp < 0) {
            return envelopeCmp;
          }
          else if (envelopeCmp > 0) {
            return envelopeCmp;
          }
          comparer = LanguagePrimitives.GenericComparer;
          int utilitiesCmp;
          FSharpList<Tuple<string, string>> thisUtilities = this.UtilitiesStore;
          FSharpList<Tuple<string, string>> otherUtilities = obj.UtilitiesStore;
          utilitiesCmp = thisUtilities.CompareTo(otherUtilities, comparer);
          if (utilitiesCmp < 0) {
            return utilitiesCmp;
          }
          else if (utilitiesCmp > 0) {
            return utilitiesCmp;
          }
          int opPanelCmp;
          FSharpOption<SceneVector3> thisOpPanel = this.OpPanelStore;
          FSharpOption<SceneVector3> otherOpPanel = obj.OpPanelStore;
          opPanelCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SceneVector3>>(LanguagePrimitives.GenericComparer, thisOpPanel, otherOpPanel);
          if (opPanelCmp < 0) {
            return opPanelCmp;
          }
          else if (opPanelCmp > 0) {
            return opPanelCmp;
          }
          comparer = LanguagePrimitives.GenericComparer;
          int doorsCmp;
          FSharpList<SceneVector3> thisDoors = this.DoorsStore;
          FSharpList<SceneVector3> otherDoors = obj.DoorsStore;
          doorsCmp = thisDoors.CompareTo(otherDoors, comparer);
          if (doorsCmp < 0) {
            return doorsCmp;
          }
          else if (doorsCmp > 0) {
            return doorsCmp;
          }
          comparer = LanguagePrimitives.GenericComparer;
          int titleCmp;
          LayoutTitleBlock thisTitle = this.TitleStore;
          LayoutTitleBlock otherTitle = obj.TitleStore;
          titleCmp = thisTitle.CompareTo(otherTitle, comparer);
          if (titleCmp < 0) {
            return titleCmp;
          }
          else if (titleCmp > 0) {
            return titleCmp;
          }
          // SourceHash is the last field compared here. A negative result returns at once. Zero or
          // positive results, together with this pair of models, go to
          // CadDrawingUtil.CompareLayoutModels, whose return value becomes the result.
          comparer = LanguagePrimitives.GenericComparer;
          int sourceHashCmp;
          sourceHashCmp = string.CompareOrdinal(this.SourceHashStore, obj.SourceHashStore);
          if (sourceHashCmp < 0) {
            return sourceHashCmp;
          }
          else {
            return App.Lookup.CadDrawingUtil.CompareLayoutModels(this, obj, sourceHashCmp, null);
          }
        }
    }
    /// <summary>
    /// Casts and forwards. A null argument becomes a null LayoutModel and yields 1, while an object
    /// of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((LayoutModel)obj);
    }
    /// <summary>
    /// Same field order as CompareTo(LayoutModel), but every nested comparison and the NaN fallback
    /// use the caller's comparer. This is the path that structural comparison in F# collections and
    /// tuples takes. The cast throws if obj is not a LayoutModel.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      LayoutModel tobj = (LayoutModel)obj;
        if (this is null) {
           return tobj is null ? 0 : -1;
        }
        else if (tobj is null) {
           return 1;
        }
        else {
          int projectNameCmp;
          // The three strings are still compared ordinally, whatever comparer is passed.
          projectNameCmp = string.CompareOrdinal(this.ProjectNameStore, tobj.ProjectNameStore);
          if (projectNameCmp < 0) {
            return projectNameCmp;
          }
          else if (projectNameCmp > 0) {
            return projectNameCmp;
          }
          int languageCmp;
          languageCmp = string.CompareOrdinal(this.LanguageStore, tobj.LanguageStore);
          if (languageCmp < 0) {
            return languageCmp;
          }
          else if (languageCmp > 0) {
            return languageCmp;
          }
          int paperCodeCmp;
          paperCodeCmp = string.CompareOrdinal(this.PaperCodeStore, tobj.PaperCodeStore);
          if (paperCodeCmp < 0) {
            return paperCodeCmp;
          }
          else if (paperCodeCmp > 0) {
            return paperCodeCmp;
          }
          int ledgerCmp;
          SceneLedger thisLedger = this.LedgerStore;
          SceneLedger otherLedger = tobj.LedgerStore;
          ledgerCmp = thisLedger.CompareTo(otherLedger, comp);
          if (ledgerCmp < 0) {
            return ledgerCmp;
          }
          else if (ledgerCmp > 0) {
            return ledgerCmp;
          }
          int rowsCmp;
          FSharpList<LayoutScheduleRow> thisRows = this.RowsStore;
          FSharpList<LayoutScheduleRow> otherRows = tobj.RowsStore;
          rowsCmp = thisRows.CompareTo(otherRows, comp);
          if (rowsCmp < 0) {
            return rowsCmp;
          }
          else if (rowsCmp > 0) {
            return rowsCmp;
          }
          int scaleCmp;
          SheetScale thisScale = this.ScaleStore;
          SheetScale otherScale = tobj.ScaleStore;
          scaleCmp = thisScale.CompareTo(otherScale, comp);
          if (scaleCmp < 0) {
            return scaleCmp;
          }
          else if (scaleCmp > 0) {
            return scaleCmp;
          }
          // As in the other overload, a NaN clearance falls through the three tests to the generic
          // helper, here with the supplied comparer.
          int fenceCmp;
          double thisFence = this.FenceClearanceStore;
          double otherFence = tobj.FenceClearanceStore;
          int fenceResult;
          if (thisFence < otherFence) {
            fenceResult = -1;
          }
          else if (thisFence > otherFence) {
            fenceResult = 1;
          }
          else if (thisFence == otherFence) {
            fenceResult = 0;
          }
          else {
            fenceResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisFence, otherFence);
          }
          fenceCmp = fenceResult;
          if (fenceCmp < 0) {
            return fenceCmp;
          }
          else if (fenceCmp > 0) {
            return fenceCmp;
          }
          int envelopeCmp;
          FSharpOption<SceneVector3> thisEnvelope = this.EnvelopeMetersStore;
          FSharpOption<SceneVector3> otherEnvelope = tobj.EnvelopeMetersStore;
          // The supplied comparer reaches the option contents, so SceneVector3 values are ordered
          // with it too.
          envelopeCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SceneVector3>>(comp, thisEnvelope, otherEnvelope);
          if (envelopeCmp < 0) {
            return envelopeCmp;
          }
          else if (envelopeCmp > 0) {
            return envelopeCmp;
          }
          int utilitiesCmp;
          FSharpList<Tuple<string, string>> thisUtilities = this.UtilitiesStore;
          FSharpList<Tuple<string, string>> otherUtilities = tobj.UtilitiesStore;
          utilitiesCmp = thisUtilities.CompareTo(otherUtilities, comp);
          if (utilitiesCmp < 0) {
            return utilitiesCmp;
          }
          else if (utilitiesCmp > 0) {
            return utilitiesCmp;
          }
          int opPanelCmp;
          FSharpOption<SceneVector3> thisOpPanel = this.OpPanelStore;
          FSharpOption<SceneVector3> otherOpPanel = tobj.OpPanelStore;
          opPanelCmp = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SceneVector3>>(comp, thisOpPanel, otherOpPanel);
          if (opPanelCmp < 0) {
            return opPanelCmp;
          }
          else if (opPanelCmp > 0) {
            return opPanelCmp;
          }
          int doorsCmp;
          FSharpList<SceneVector3> thisDoors = this.DoorsStore;
          FSharpList<SceneVector3> otherDoors = tobj.DoorsStore;
          doorsCmp = thisDoors.CompareTo(otherDoors, comp);
          if (doorsCmp < 0) {
            return doorsCmp;
          }
          else if (doorsCmp > 0) {
            return doorsCmp;
          }
          int titleCmp;
          LayoutTitleBlock thisTitle = this.TitleStore;
          LayoutTitleBlock otherTitle = tobj.TitleStore;
          titleCmp = thisTitle.CompareTo(otherTitle, comp);
          if (titleCmp < 0) {
            return titleCmp;
          }
          else if (titleCmp > 0) {
            return titleCmp;
          }
          // After the title block ties, the remaining decision, including SourceHash and any later
          // fields, belongs to CadDrawingUtil.CompareLayoutModelsWithComparer with the same
          // comparer.
          return App.Lookup.CadDrawingUtil.CompareLayoutModelsWithComparer(comp, this, tobj, null);
        }
    }
    /// <summary>
    /// Hashes the model structurally, so models that are equal under the same comparer get the same
    /// hash. Fields are mixed from last to first, so ProjectName is folded in last and has the
    /// strongest effect on the final bits.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
        if (this is null) {
           return 0;
        }
        else {
          // Each step computes acc = C + (fieldHash + (acc << 6) + (acc >> 2)) with the fixed
          // constant C. Starting from 0, the first step is just C plus the Diagnostics hash. In
          // the usual unchecked context the sums wrap on overflow instead of throwing.
          int acc = 0;
          acc = -1640531527 + (this.DiagnosticsStore.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + (this.SheetOneStore.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
          // The flag adds 1 for true and 0 for false, so flipping it alone shifts the hash before
          // the later fields are mixed in.
          acc = -1640531527 + ((this.ModelSpaceTrueScaleStore ? 1 : 0) + ((acc << 6) + (acc >> 2)));
          // Strings use their own GetHashCode, not the comparer, and null counts as 0. The result
          // depends on string content only, not on culture.
          acc = -1640531527 + ((this.SealDigestStore is null ? 0 : this.SealDigestStore.GetHashCode()) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + ((this.SourceHashStore is null ? 0 : this.SourceHashStore.GetHashCode()) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + (this.TitleStore.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + (this.DoorsStore.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<SceneVector3>>(comp, this.OpPanelStore) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + (this.UtilitiesStore.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<SceneVector3>>(comp, this.EnvelopeMetersStore) + ((acc << 6) + (acc >> 2)));
          // The clearance is hashed through the comparer, so its hash follows the same rules the
          // comparer uses for doubles, NaN included.
          acc = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.FenceClearanceStore) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + (this.ScaleStore.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + (this.RowsStore.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + (this.LedgerStore.GetHashCode(comp) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + ((this.PaperCodeStore is null ? 0 : this.PaperCodeStore.GetHashCode()) + ((acc << 6) + (acc >> 2)));
          acc = -1640531527 + ((this.LanguageStore is null ? 0 : this.LanguageStore.GetHashCode()) + ((acc << 6) + (acc >> 2)));
          // ProjectName is the last field mixed in, so changing only the project name still
          // changes the final value.
          acc = -1640531527 + ((this.ProjectNameStore is null ? 0 : this.ProjectNameStore.GetHashCode()) + ((acc << 6) + (acc >> 2)));
        return acc;
        }
    }
    /// <summary>
    /// Uses F#'s GenericEqualityComparer, so this hash agrees with Equals(object) and
    /// Equals(LayoutModel).
    /// </summary>
    public override int GetHashCode() {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Checks the fields in declaration order and stops at the first mismatch. A null argument
    /// gives false. Nested values use the supplied comparer. The clearance uses ==, so under this
    /// overload a NaN clearance never equals another NaN clearance.
    /// </summary>
    public bool Equals(LayoutModel obj, IEqualityComparer comp) {
      return !(obj is null) ? (this is null ? false : (string.Equals(this.ProjectNameStore, obj.ProjectNameStore) ? (string.Equals(this.LanguageStore, obj.LanguageStore) ? (string.Equals(this.PaperCodeStore, obj.PaperCodeStore) ? (this.LedgerStore.Equals(obj.LedgerStore, comp) ? (this.RowsStore.Equals(obj.RowsStore, comp) ? (this.ScaleStore.Equals(obj.ScaleStore, comp) ? (this.FenceClearanceStore == obj.FenceClearanceStore ? (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<SceneVector3>>(comp, this.EnvelopeMetersStore, obj.EnvelopeMetersStore) ? (this.UtilitiesStore.Equals(obj.UtilitiesStore, comp) ? (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<SceneVector3>>(comp, this.OpPanelStore, obj.OpPanelStore) ? (this.DoorsStore.Equals(obj.DoorsStore, comp) ? (this.TitleStore.Equals(obj.TitleStore, comp) ? (string.Equals(this.SourceHashStore, obj.SourceHashStore) ? (string.Equals(this.SealDigestStore, obj.SealDigestStore) ? (this.ModelSpaceTrueScaleStore == obj.ModelSpaceTrueScaleStore ? (this.SheetOneStore.Equals(obj.SheetOneStore, comp) ? this.DiagnosticsStore.Equals(obj.DiagnosticsStore, comp) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false)) : (this is null);
    }
    /// <summary>
    /// A non-LayoutModel or a null argument gives false. A model is never equal to a value of
    /// another type, even one with the same fields.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      if (obj is LayoutModel) {
        LayoutModel tobj = (LayoutModel)obj;
        LayoutModel self = this;
        return self.Equals(tobj, comp);
      }
      else {
        return false;
      }
    }
    public bool Equals(LayoutModel obj) {
      // The clearance test counts two NaN values as equal: x != x is true only for NaN. This keeps
      // a model equal to itself when its clearance is NaN. Lists and options use F#'s
      // equivalence-relation equality, which applies the same NaN rule to the SceneVector3 values
      // inside them.
      return !(obj is null) ? (this is null ? false : (string.Equals(this.ProjectNameStore, obj.ProjectNameStore) ? (string.Equals(this.LanguageStore, obj.LanguageStore) ? (string.Equals(this.PaperCodeStore, obj.PaperCodeStore) ? (this.LedgerStore.Equals(obj.LedgerStore) ? (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<LayoutScheduleRow>>(this.RowsStore, obj.RowsStore) ? (this.ScaleStore.Equals(obj.ScaleStore) ? ((this.FenceClearanceStore == obj.FenceClearanceStore || (this.FenceClearanceStore != this.FenceClearanceStore && obj.FenceClearanceStore != obj.FenceClearanceStore)) ? (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<SceneVector3>>(this.EnvelopeMetersStore, obj.EnvelopeMetersStore) ? (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(this.UtilitiesStore, obj.UtilitiesStore) ? (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<SceneVector3>>(this.OpPanelStore, obj.OpPanelStore) ? (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SceneVector3>>(this.DoorsStore, obj.DoorsStore) ? (this.TitleStore.Equals(obj.TitleStore) ? (string.Equals(this.SourceHashStore, obj.SourceHashStore) ? (string.Equals(this.SealDigestStore, obj.SealDigestStore) ? (this.ModelSpaceTrueScaleStore == obj.ModelSpaceTrueScaleStore ? (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SheetPrimitive>>(this.SheetOneStore, obj.SheetOneStore) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.DiagnosticsStore, obj.DiagnosticsStore) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false) : false)) : (this is null);
    }
    /// <summary>
    /// Routes to the typed Equals, so Dictionary and HashSet use the NaN-tolerant rule. That rule
    /// matches GetHashCode for equal models.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj is LayoutModel) {
        LayoutModel other = (LayoutModel)obj;
        return this.Equals(other);
      }
      else {
        return false;
      }
    }
}

}
