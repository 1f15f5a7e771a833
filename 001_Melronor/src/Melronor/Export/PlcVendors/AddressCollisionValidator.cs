/*
 * Exposes address-validation rules, naming helpers and report-to-JSON conversions to F# code as
 * module values and to C# code as static properties. Each public property reads its constant or
 * function object from _Rules on every access and holds no copy, so what a property yields is
 * decided entirely by _Rules. The nested sealed classes are stateless function objects whose
 * Invoke passes its arguments unchanged to the matching VendorAddressValidation function, and each
 * is shared through one static Instance. Multi-argument functions derive from OptimizedClosures
 * bases, so a caller who supplies every argument at once reaches the direct Invoke, while a caller
 * who supplies them one at a time still gets working partial functions.
 */
using System;
using System.Collections.Generic;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using _System = global::System;
using _Json = global::System.Text.Json;
using _Codegen = global::Melronor.Codegen;
using _Abstractions = global::Melronor.Export.Abstractions;
using _Rules = global::AddressValidation.ValidationRules;

namespace Melronor.Export.PlcVendors {
  /// <summary>
  /// The Module mapping lets F# code open this class and use its members as module-level bindings,
  /// while C# sees an ordinary static class with static properties.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class AddressCollisionValidator {
    /// <summary>
    /// A Value mapping presents the getter to F# as a let-bound value, so F# code writes
    /// errorSeverity with no call syntax. The expression body re-reads _Rules.SeverityError on each
    /// access.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static string errorSeverity => _Rules.SeverityError;
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static string warningSeverity => _Rules.SeverityWarning;
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static string infoSeverity => _Rules.SeverityInfo;
    /// <summary>
    /// Compare finding codes against this property rather than a copied literal, so the comparison
    /// keeps matching if _Rules changes CollisionDiagnosticCode.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static string collisionCode => _Rules.CollisionDiagnosticCode;
    /// <summary>
    /// The three convention properties are plain strings with no enum behind them, so a misspelled
    /// convention passed to wordBoundaryFindings, validateProgram or validateForVendor still
    /// compiles.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static string conventionIecIndexed => _Rules.IecIndexedFormat;
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static string conventionS7ByteOffset => _Rules.S7ByteOffsetFormat;
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static string conventionMelsecDevice => _Rules.MelsecDeviceFormat;
    /// <summary>
    /// Exposed as an FSharpFunc object rather than a method: C# calls normalizeAddress.Invoke(raw),
    /// and F# applies it directly or passes it as a first-class function to list operations.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, string> normalizeAddress => _Rules.NormalizeAddress;
    /// <summary>
    /// This property is bound to _Rules.DataTypeBits, while DataTypeBitsFunction below forwards
    /// to VendorAddressValidation.dataTypeBits.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, int> dataTypeBits => _Rules.DataTypeBits;
    /// <summary>True for a 32-bit-or-wider type.</summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, bool> is32BitOrWider => _Rules.Is32BitOrWider;
    /// <summary>
    /// Bound to _Rules.FindCollisionsInProgram, so the property name and the rule name differ;
    /// search for both when tracing where collision findings come from.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<_Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>> duplicateFindings => _Rules.FindCollisionsInProgram;
    /// <summary>
    /// Curried: applying the convention first yields a function of the program, which can be reused
    /// across many programs. From C#, write wordBoundaryFindings.Invoke(convention).Invoke(prog),
    /// or FSharpFunc.InvokeFast to pass both arguments in one call.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, FSharpFunc<_Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>>> wordBoundaryFindings => _Rules.WordBoundaryFindings;
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<_Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>> typeCompatibilityFindings => _Rules.TypeCompatibilityFindings;
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<_Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>> melsecZoneFindings => _Rules.MelsecZoneFindings;
    /// <summary>
    /// Bound to _Rules.BuildValidationReport. The convention comes first and the program second,
    /// and the result is a single report rather than a list of findings.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, FSharpFunc<_Codegen.VendorUserFbProgram, VendorAddressValidationReport>> validateProgram => _Rules.BuildValidationReport;
    /// <summary>
    /// Returns the base JsonNode type while reportToJson returns JsonObject. A caller that needs
    /// object members of a finding must call AsObject(), which throws if the node is not an object.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<VendorAddressFinding, _Json.Nodes.JsonNode> findingToJson => _Rules.FindingToJson;
    /// <summary>Convert a <see cref="VendorAddressValidationReport"/> to a JsonObject.</summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<VendorAddressValidationReport, _Json.Nodes.JsonObject> reportToJson => _Rules.ReportToJson;
    /// <summary>
    /// Takes three curried arguments: two strings, then the report. The result is an F# Result
    /// whose Ok case holds a report and whose Error case holds a list of ExportDiagnostic. Callers
    /// therefore branch on IsOk or IsError and read ResultValue or ErrorValue rather than catching
    /// exceptions.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, FSharpFunc<string, FSharpFunc<VendorAddressValidationReport, FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>>>>> rejectIfErrors => _Rules.ValidateReportWithDiagnostics;
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, string> lsXgiIdentifier => _Rules.LsXgiIdentifier;

    /// <summary>
    /// An int read from _Rules on each access. Checks elsewhere should compare against this
    /// property rather than a literal so they follow _Rules.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static int logixMaxLength => _Rules.LogixMaxLength;

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, string> logixTagName => _Rules.LogixTagName;

    /// <summary>
    /// Returns a System.Tuple rather than a ValueTuple, so C# reads the string as Item1 and the
    /// flag as Item2.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, _System.Tuple<string, bool>> logixTagRename => _Rules.LogixTagRename;

    /// <summary>
    /// Takes an F# list of names, not a program. C# callers build the list with ListModule.OfSeq or
    /// FSharpList&lt;string&gt;.Cons, and FSharpList&lt;string&gt;.Empty stands for no names.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<FSharpList<string>, FSharpList<VendorAddressFinding>> logixNameFindings => _Rules.LogixNameFindings;

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, string> tiaQuotedSymbol => _Rules.TiaQuotedSymbol;

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, string> tiaAsciiSymbol => _Rules.TiaAsciiSymbol;

    /// <summary>
    /// lsTextCellCount and lsTextCellNames both take a declared length. A caller that sizes cells
    /// with one and names them with the other should pass the same length to each.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static int lsTextCellPayload => _Rules.LsTextCellPayload;

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<int, int> lsTextCellCount => _Rules.LsTextCellCount;

    /// <summary>
    /// Curried name-then-length. Applying only the name gives a function of the length that can be
    /// reused for several lengths.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, FSharpFunc<int, FSharpList<string>>> lsTextCellNames => _Rules.LsTextCellNames;

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, FSharpList<string>> lsTextCells => _Rules.LsTextCells;

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, bool> lsTextHasNonAscii => _Rules.LsTextHasNonAscii;

    /// <summary>
    /// Takes the vendor key first and the program second. Unlike wordBoundaryFindings, which also
    /// starts with a string, this string selects a vendor rather than a convention.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, FSharpFunc<_Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>>> identifierFindings => _Rules.IdentifierFindings;

    /// <summary>
    /// Takes the binding first and the comment text second, returning a string. Applying only the
    /// binding gives a function that formats any number of comments for that one binding.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<_Codegen.VendorAddressBinding, FSharpFunc<string, string>> formatChannelComment => _Rules.FormatChannelComment;

    /// <summary>
    /// Five curried arguments ending in an int result. The first argument is a mutable Dictionary
    /// passed by reference, so any change the rule makes to it remains in the caller's dictionary.
    /// Reuse one dictionary across calls that must see each other's claims, and keep it off
    /// concurrent writers, because Dictionary does not synchronise writes. The FSharpMap is
    /// immutable and cannot change between calls.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<_System.Collections.Generic.Dictionary<int, string>, FSharpFunc<FSharpMap<string, _System.Tuple<int, int>>, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, int>>>>> allocateEtherCatModuleSlot => _Rules.AllocateEtherCatModuleSlot;

    /// <summary>
    /// Takes the vendor key, then the convention, then the program. Both leading arguments are
    /// strings, so swapping them compiles without error.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static FSharpFunc<string, FSharpFunc<string, FSharpFunc<_Codegen.VendorUserFbProgram, VendorAddressValidationReport>>> validateForVendor => _Rules.ValidateForVendor;
    /// <summary>
    /// Each nested class from here on has no fields, an empty constructor and an Invoke that
    /// forwards its arguments unchanged. Serializable marks it for runtime serialization, and with
    /// no instance state there is nothing to persist beyond the type.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NormalizeAddressFunction : FSharpFunc<string, string> {
      /// <summary>
      /// DebuggerNonUserCode makes the debugger step over this empty constructor when only user
      /// code is being debugged.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NormalizeAddressFunction() {
      }
      /// <summary>
      /// Performs no null check of its own, so a null raw reaches
      /// VendorAddressValidation.normalizeAddress as it is.
      /// </summary>
      public override string Invoke(string raw) {
        return Melronor.Export.Abstractions.VendorAddressValidation.normalizeAddress(raw);
      }
      /// <summary>
      /// A single shared instance created by the nested type's static initializer before first use.
      /// Because the class holds no state, every caller can share it.
      /// </summary>
      internal static readonly NormalizeAddressFunction Instance = new NormalizeAddressFunction();
    }
    [global::System.Serializable]
    internal sealed class DataTypeBitsFunction : FSharpFunc<string, int> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DataTypeBitsFunction() {
      }
      public override int Invoke(string dataType) {
        return Melronor.Export.Abstractions.VendorAddressValidation.dataTypeBits(dataType);
      }
      internal static readonly DataTypeBitsFunction Instance = new DataTypeBitsFunction();
    }
    [global::System.Serializable]
    internal sealed class Is32BitOrWiderFunction : FSharpFunc<string, bool> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Is32BitOrWiderFunction() {
      }
      /// <summary>
      /// The threshold is inclusive. A type reported as 16 bits gives false, and one reported as 32
      /// or 64 bits gives true. Any value below 32, including 0 or a negative, gives false. The
      /// call goes straight to VendorAddressValidation.dataTypeBits, not through
      /// DataTypeBitsFunction.Instance.
      /// </summary>
      public override bool Invoke(string dataType) {
        return Melronor.Export.Abstractions.VendorAddressValidation.dataTypeBits(dataType) >= 32;
      }
      internal static readonly Is32BitOrWiderFunction Instance = new Is32BitOrWiderFunction();
    }
    [global::System.Serializable]
    internal sealed class DuplicateFindingsFunction : FSharpFunc<_Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DuplicateFindingsFunction() {
      }
      public override FSharpList<VendorAddressFinding> Invoke(_Codegen.VendorUserFbProgram prog) {
        return Melronor.Export.Abstractions.VendorAddressValidation.duplicateFindings(prog);
      }
      internal static readonly DuplicateFindingsFunction Instance = new DuplicateFindingsFunction();
    }
    /// <summary>
    /// Deriving from the two-argument OptimizedClosures base means that applying only the
    /// convention returns a closure holding it. Applying both arguments through InvokeFast lands
    /// directly on the Invoke below without that intermediate closure.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WordBoundaryFindingsFunction : OptimizedClosures.FSharpFunc<string, _Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WordBoundaryFindingsFunction() {
      }
      /// <summary>
      /// The argument order must match VendorAddressValidation.wordBoundaryFindings. Because the
      /// two arguments have different types, a swap would fail to compile.
      /// </summary>
      public override FSharpList<VendorAddressFinding> Invoke(string convention, _Codegen.VendorUserFbProgram prog) {
        return Melronor.Export.Abstractions.VendorAddressValidation.wordBoundaryFindings(convention, prog);
      }
      internal static readonly WordBoundaryFindingsFunction Instance = new WordBoundaryFindingsFunction();
    }
    [global::System.Serializable]
    internal sealed class TypeCompatibilityFindingsFunction : FSharpFunc<_Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TypeCompatibilityFindingsFunction() {
      }
      public override FSharpList<VendorAddressFinding> Invoke(_Codegen.VendorUserFbProgram prog) {
        return Melronor.Export.Abstractions.VendorAddressValidation.typeCompatibilityFindings(prog);
      }
      internal static readonly TypeCompatibilityFindingsFunction Instance = new TypeCompatibilityFindingsFunction();
    }
    [global::System.Serializable]
    internal sealed class MelsecZoneFindingsFunction : FSharpFunc<_Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MelsecZoneFindingsFunction() {
      }
      public override FSharpList<VendorAddressFinding> Invoke(_Codegen.VendorUserFbProgram prog) {
        return Melronor.Export.Abstractions.VendorAddressValidation.melsecZoneFindings(prog);
      }
      internal static readonly MelsecZoneFindingsFunction Instance = new MelsecZoneFindingsFunction();
    }
    /// <summary>
    /// Same two-argument pattern as WordBoundaryFindingsFunction, with a report as the result
    /// instead of a list of findings.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ValidateProgramFunction : OptimizedClosures.FSharpFunc<string, _Codegen.VendorUserFbProgram, VendorAddressValidationReport> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ValidateProgramFunction() {
      }
      public override VendorAddressValidationReport Invoke(string convention, _Codegen.VendorUserFbProgram prog) {
        return Melronor.Export.Abstractions.VendorAddressValidation.validateProgram(convention, prog);
      }
      internal static readonly ValidateProgramFunction Instance = new ValidateProgramFunction();
    }
    [global::System.Serializable]
    internal sealed class FindingToJsonFunction : FSharpFunc<VendorAddressFinding, _Json.Nodes.JsonNode> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FindingToJsonFunction() {
      }
      public override _Json.Nodes.JsonNode Invoke(VendorAddressFinding f) {
        return Melronor.Export.Abstractions.VendorAddressValidation.findingToJson(f);
      }
      internal static readonly FindingToJsonFunction Instance = new FindingToJsonFunction();
    }
    [global::System.Serializable]
    internal sealed class ReportToJsonFunction : FSharpFunc<VendorAddressValidationReport, _Json.Nodes.JsonObject> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ReportToJsonFunction() {
      }
      public override _Json.Nodes.JsonObject Invoke(VendorAddressValidationReport report) {
        return Melronor.Export.Abstractions.VendorAddressValidation.reportToJson(report);
      }
      internal static readonly ReportToJsonFunction Instance = new ReportToJsonFunction();
    }
    /// <summary>
    /// The three-argument OptimizedClosures base lets a caller fix family and target once and then
    /// apply the result to many reports.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RejectIfErrorsFunction : OptimizedClosures.FSharpFunc<string, string, VendorAddressValidationReport, FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RejectIfErrorsFunction() {
      }
      /// <summary>
      /// family and target are both strings, so passing them in the wrong order compiles yet hands
      /// swapped values to VendorAddressValidation.rejectIfErrors.
      /// </summary>
      public override FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> Invoke(string family, string target, VendorAddressValidationReport report) {
        return Melronor.Export.Abstractions.VendorAddressValidation.rejectIfErrors(family, target, report);
      }
      internal static readonly RejectIfErrorsFunction Instance = new RejectIfErrorsFunction();
    }
    [global::System.Serializable]
    internal sealed class LsXgiIdentifierFunction : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LsXgiIdentifierFunction() {
      }
      public override string Invoke(string raw) {
        return Melronor.Export.Abstractions.VendorAddressValidation.lsXgiIdentifier(raw);
      }
      internal static readonly LsXgiIdentifierFunction Instance = new LsXgiIdentifierFunction();
    }
    [global::System.Serializable]
    internal sealed class LogixTagNameFunction : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LogixTagNameFunction() {
      }
      public override string Invoke(string raw) {
        return Melronor.Export.Abstractions.VendorAddressValidation.logixTagName(raw);
      }
      internal static readonly LogixTagNameFunction Instance = new LogixTagNameFunction();
    }
    [global::System.Serializable]
    internal sealed class LogixTagRenameFunction : FSharpFunc<string, _System.Tuple<string, bool>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LogixTagRenameFunction() {
      }
      /// <summary>
      /// The tuple returned by VendorAddressValidation.logixTagRename is passed back as it is, with
      /// no unpacking here.
      /// </summary>
      public override _System.Tuple<string, bool> Invoke(string raw) {
        return Melronor.Export.Abstractions.VendorAddressValidation.logixTagRename(raw);
      }
      internal static readonly LogixTagRenameFunction Instance = new LogixTagRenameFunction();
    }
    [global::System.Serializable]
    internal sealed class LogixNameFindingsFunction : FSharpFunc<FSharpList<string>, FSharpList<VendorAddressFinding>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LogixNameFindingsFunction() {
      }
      /// <summary>
      /// An empty list is passed through like any other, so its outcome depends only on
      /// VendorAddressValidation.logixNameFindings.
      /// </summary>
      public override FSharpList<VendorAddressFinding> Invoke(FSharpList<string> names) {
        return Melronor.Export.Abstractions.VendorAddressValidation.logixNameFindings(names);
      }
      internal static readonly LogixNameFindingsFunction Instance = new LogixNameFindingsFunction();
    }
    [global::System.Serializable]
    internal sealed class TiaQuotedSymbolFunction : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TiaQuotedSymbolFunction() {
      }
      public override string Invoke(string raw) {
        return Melronor.Export.Abstractions.VendorAddressValidation.tiaQuotedSymbol(raw);
      }
      internal static readonly TiaQuotedSymbolFunction Instance = new TiaQuotedSymbolFunction();
    }
    [global::System.Serializable]
    internal sealed class TiaAsciiSymbolFunction : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TiaAsciiSymbolFunction() {
      }
      public override string Invoke(string raw) {
        return Melronor.Export.Abstractions.VendorAddressValidation.tiaAsciiSymbol(raw);
      }
      internal static readonly TiaAsciiSymbolFunction Instance = new TiaAsciiSymbolFunction();
    }
    [global::System.Serializable]
    internal sealed class LsTextCellCountFunction : FSharpFunc<int, int> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LsTextCellCountFunction() {
      }
      /// <summary>
      /// No range check happens here, so a zero or negative declaredLength goes straight to
      /// VendorAddressValidation.lsTextCellCount.
      /// </summary>
      public override int Invoke(int declaredLength) {
        return Melronor.Export.Abstractions.VendorAddressValidation.lsTextCellCount(declaredLength);
      }
      internal static readonly LsTextCellCountFunction Instance = new LsTextCellCountFunction();
    }
    [global::System.Serializable]
    internal sealed class LsTextCellNamesFunction : OptimizedClosures.FSharpFunc<string, int, FSharpList<string>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LsTextCellNamesFunction() {
      }
      /// <summary>
      /// The name comes first and the length second, the same order as the curried lsTextCellNames
      /// property, so the two paths take arguments alike.
      /// </summary>
      public override FSharpList<string> Invoke(string name, int declaredLength) {
        return Melronor.Export.Abstractions.VendorAddressValidation.lsTextCellNames(name, declaredLength);
      }
      internal static readonly LsTextCellNamesFunction Instance = new LsTextCellNamesFunction();
    }
    [global::System.Serializable]
    internal sealed class LsTextCellsFunction : FSharpFunc<string, FSharpList<string>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LsTextCellsFunction() {
      }
      public override FSharpList<string> Invoke(string value) {
        return Melronor.Export.Abstractions.VendorAddressValidation.lsTextCells(value);
      }
      internal static readonly LsTextCellsFunction Instance = new LsTextCellsFunction();
    }
    [global::System.Serializable]
    internal sealed class LsTextHasNonAsciiFunction : FSharpFunc<string, bool> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LsTextHasNonAsciiFunction() {
      }
      /// <summary>
      /// Forwards the string unchanged, so any null handling is whatever
      /// VendorAddressValidation.lsTextHasNonAscii does.
      /// </summary>
      public override bool Invoke(string value) {
        return Melronor.Export.Abstractions.VendorAddressValidation.lsTextHasNonAscii(value);
      }
      internal static readonly LsTextHasNonAsciiFunction Instance = new LsTextHasNonAsciiFunction();
    }
    [global::System.Serializable]
    internal sealed class IdentifierFindingsFunction : OptimizedClosures.FSharpFunc<string, _Codegen.VendorUserFbProgram, FSharpList<VendorAddressFinding>> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IdentifierFindingsFunction() {
      }
      /// <summary>
      /// The vendor key comes first, matching the curried identifierFindings property. A partial
      /// application fixed on one vendor can therefore check several programs.
      /// </summary>
      public override FSharpList<VendorAddressFinding> Invoke(string vendorKey, _Codegen.VendorUserFbProgram prog) {
        return Melronor.Export.Abstractions.VendorAddressValidation.identifierFindings(vendorKey, prog);
      }
      internal static readonly IdentifierFindingsFunction Instance = new IdentifierFindingsFunction();
    }
    [global::System.Serializable]
    internal sealed class FormatChannelCommentFunction : OptimizedClosures.FSharpFunc<_Codegen.VendorAddressBinding, string, string> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FormatChannelCommentFunction() {
      }
      /// <summary>
      /// binding and comment have different types, so a reversed call fails to compile rather than
      /// formatting the wrong text.
      /// </summary>
      public override string Invoke(_Codegen.VendorAddressBinding binding, string comment) {
        return Melronor.Export.Abstractions.VendorAddressValidation.formatChannelComment(binding, comment);
      }
      internal static readonly FormatChannelCommentFunction Instance = new FormatChannelCommentFunction();
    }
    /// <summary>
    /// Uses the five-argument OptimizedClosures base. A full call with all five arguments reaches
    /// Invoke directly, while partial application builds one closure per supplied argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AllocateEtherCatModuleSlotFunction : OptimizedClosures.FSharpFunc<_System.Collections.Generic.Dictionary<int, string>, FSharpMap<string, _System.Tuple<int, int>>, string, int, int, int> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AllocateEtherCatModuleSlotFunction() {
      }
      /// <summary>
      /// claimedSlots is the caller's own dictionary, not a copy, so whatever the callee records in
      /// it persists after the call. groupIdx and overflowStart are both ints, and swapping them
      /// compiles without error.
      /// </summary>
      public override int Invoke(_System.Collections.Generic.Dictionary<int, string> claimedSlots, FSharpMap<string, _System.Tuple<int, int>> kindBounds, string kind, int groupIdx, int overflowStart) {
        return Melronor.Export.Abstractions.VendorAddressValidation.allocateEtherCatModuleSlot(claimedSlots, kindBounds, kind, groupIdx, overflowStart);
      }
      internal static readonly AllocateEtherCatModuleSlotFunction Instance = new AllocateEtherCatModuleSlotFunction();
    }
    [global::System.Serializable]
    internal sealed class ValidateForVendorFunction : OptimizedClosures.FSharpFunc<string, string, _Codegen.VendorUserFbProgram, VendorAddressValidationReport> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ValidateForVendorFunction() {
      }
      /// <summary>
      /// vendorKey and convention are both strings, and this order matches the validateForVendor
      /// property. Keep the two in step if either changes.
      /// </summary>
      public override VendorAddressValidationReport Invoke(string vendorKey, string convention, _Codegen.VendorUserFbProgram prog) {
        return Melronor.Export.Abstractions.VendorAddressValidation.validateForVendor(vendorKey, convention, prog);
      }
      /// <summary>
      /// The last shared instance. Like the others, it is reachable only inside this assembly
      /// because the class and field are internal.
      /// </summary>
      internal static readonly ValidateForVendorFunction Instance = new ValidateForVendorFunction();
    }
  }
}
