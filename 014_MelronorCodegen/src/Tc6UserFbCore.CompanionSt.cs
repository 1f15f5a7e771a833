/*
 * Renders a vendor user-FB program as one Structured Text source with three parts in a fixed
 * order: a VAR_GLOBAL block, one FUNCTION_BLOCK per user FB, and then the main PROGRAM.
 * Tc6RenderConfig supplies the names and the address callback that renderCompanionSt reads. The
 * config's always-on symbol is declared TRUE as a global, again as a local in every function
 * block, and as an external of the main program. Declarations appear in the same order as the
 * program's lists.
 */
using System;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class Tc6UserFbCore {
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class Tc6RenderConfig {
        internal string profileId;
        internal string vendorName;
        internal string productName;
        internal string productVersion;
        internal string plcModel;
        internal string mainProgramName;
        internal string configurationName;
        internal string resourceName;
        internal string taskName;
        internal int scanPeriodMs;
        internal FSharpFunc<VendorGlobalSym, FSharpOption<string>> resolveGlobalAddress;
        internal string alwaysOnSymbol;
        /// <summary>
        /// In F#, None is represented as null, so readers must null-check this field before using
        /// .Value.
        /// </summary>
        internal FSharpOption<string> alwaysOnAddressOpt;

        public string ProfileId => profileId;
        public string VendorName => vendorName;
        public string ProductName => productName;
        public string ProductVersion => productVersion;
        public string PlcModel => plcModel;
        public string MainProgramName => mainProgramName;
        public string ConfigurationName => configurationName;
        public string ResourceName => resourceName;
        public string TaskName => taskName;
        public int ScanPeriodMs => scanPeriodMs;
        public FSharpFunc<VendorGlobalSym, FSharpOption<string>> ResolveGlobalAddress => resolveGlobalAddress;
        public string AlwaysOnSymbol => alwaysOnSymbol;
        public FSharpOption<string> AlwaysOnAddressOpt => alwaysOnAddressOpt;

        public Tc6RenderConfig(
            string profileId,
            string vendorName,
            string productName,
            string productVersion,
            string plcModel,
            string mainProgramName,
            string configurationName,
            string resourceName,
            string taskName,
            int scanPeriodMs,
            FSharpFunc<VendorGlobalSym, FSharpOption<string>> resolveGlobalAddress,
            string alwaysOnSymbol,
            FSharpOption<string> alwaysOnAddressOpt) {
            this.profileId = profileId;
            this.vendorName = vendorName;
            this.productName = productName;
            this.productVersion = productVersion;
            this.plcModel = plcModel;
            this.mainProgramName = mainProgramName;
            this.configurationName = configurationName;
            this.resourceName = resourceName;
            this.taskName = taskName;
            this.scanPeriodMs = scanPeriodMs;
            this.resolveGlobalAddress = resolveGlobalAddress;
            this.alwaysOnSymbol = alwaysOnSymbol;
            this.alwaysOnAddressOpt = alwaysOnAddressOpt;
        }

        /// <summary>
        /// The %+A format prints the record with its field names, using F# structured formatting.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Tc6RenderConfig, string>>(
                new PrintfFormat<FSharpFunc<Tc6RenderConfig, string>, Unit, string, string, Tc6RenderConfig>("%+A")).Invoke(this);
    }

    public static string renderCompanionSt(Tc6RenderConfig cfg, VendorUserFbProgram prog) {
        // Keys each FB spec by specName for renderStLines. If two specs share a name, Map.ofList
        // keeps the later one.
        var fbMap = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc<VendorUserFbSpec, Tuple<string, VendorUserFbSpec>>(spec => Tuple.Create(spec.specName, spec)), prog.userFbs));
        // Passing identity functions leaves names unchanged while the main statements become ST
        // lines. Those lines are written inside PROGRAM at the end.
        var bodyStLines = VendorUserFbIr.renderStLines(fbMap, VendorUserFbIr.IdentityStringFunc.Instance, VendorUserFbIr.IdentityStringFunc.Instance, prog.mainStmts);

        // Only the globals that pass GlobalUsageFilter are listed as externals of the main
        // program. All of them are still declared in VAR_GLOBAL above.
        var globalDecls = ListModule.Filter(new GlobalUsageFilter(prog), prog.globals);

        var sb = new StringBuilder();
        // Of the values in this header, only the project name goes through SanitizeComment; the
        // profile, vendor and PLC model are written verbatim.
        sb.Append($"(* [PLC-VENDOR-SPINE-1] Profile: {cfg.profileId} | Vendor: {cfg.vendorName} | PLC: {cfg.plcModel} | Project: {SanitizeComment(prog.projectName)} *)\n\n");

        sb.Append("VAR_GLOBAL\n");
        // The null check must come before .Value because None is null. For example, Some "A1"
        // gives "Device: A1 | System Always-True Flag", while None or a blank string gives the
        // plain label.
        var tripwireComment = cfg.alwaysOnAddressOpt != null && !string.IsNullOrWhiteSpace(cfg.alwaysOnAddressOpt.Value)
            ? $"Device: {cfg.alwaysOnAddressOpt.Value} | System Always-True Flag"
            : "System Always-True Flag";
        sb.Append($"    {cfg.alwaysOnSymbol} : BOOL := TRUE; (* {SanitizeComment(tripwireComment)} *)\n");

        foreach (var decl in prog.globals) {
            // The type pattern fails for None (null) and falls back to the bare tag comment. A
            // whitespace-only address also falls back.
            var resolvedComment = cfg.resolveGlobalAddress.Invoke(decl) is FSharpOption<string> s && !string.IsNullOrWhiteSpace(s.Value)
                ? $"Device: {s.Value} | {decl.tagComment}"
                : decl.tagComment;

            // Only the comment text passes through SanitizeComment; the name, type and initial
            // value are written exactly as stored.
            sb.Append($"    {decl.tagName} : {decl.tagDataType} := {decl.tagInitValue}; (* {SanitizeComment(resolvedComment)} *)\n");
        }
        sb.Append("END_VAR\n\n");

        foreach (var fb in prog.userFbs) {
            sb.Append($"FUNCTION_BLOCK {fb.specName}\n");

            sb.Append("VAR_INPUT\n");
            foreach (var input in fb.specInputs) {
                sb.Append($"    {input.pinName} : {input.pinDataType} := {input.pinInitValue};\n");
            }
            sb.Append("END_VAR\nVAR_OUTPUT\n");
            foreach (var output in fb.specOutputs) {
                sb.Append($"    {output.pinName} : {output.pinDataType} := {output.pinInitValue};\n");
            }
            sb.Append("END_VAR\nVAR\n");
            // Every FB declares the always-on symbol as its own TRUE local rather than as
            // VAR_EXTERNAL.
            sb.Append($"    {cfg.alwaysOnSymbol} : BOOL := TRUE;\n");
            foreach (var local in fb.specInternals) {
                sb.Append($"    {local.Name} : {local.DataType} := {local.InitValue};\n");
            }
            sb.Append("END_VAR\n");

            // FB body lines are copied from the spec and only indented. Unlike the main
            // statements, they do not pass through renderStLines.
            foreach (var bodyLine in fb.specBodyLines) {
                sb.Append("    ");
                sb.Append(bodyLine);
                sb.Append("\n");
            }
            sb.Append("END_FUNCTION_BLOCK\n\n");
        }

        sb.Append($"PROGRAM {cfg.mainProgramName}\n");
        sb.Append("VAR\n");
        // Instances are declared by label and FB type name, with no initial value.
        foreach (var inst in prog.fbInstances) {
            sb.Append($"    {inst.instanceLabel} : {inst.fbTypeName};\n");
        }
        sb.Append("END_VAR\nVAR_EXTERNAL\n");
        // The always-on symbol is listed as external regardless of GlobalUsageFilter, so the main
        // body can always refer to it.
        sb.Append($"    {cfg.alwaysOnSymbol} : BOOL;\n");
        foreach (var ext in globalDecls) {
            sb.Append($"    {ext.tagName} : {ext.tagDataType};\n");
        }
        sb.Append("END_VAR\n");

        // Each rendered main statement line gets four spaces of indentation and a newline.
        foreach (var line in bodyStLines) {
            sb.Append("    ");
            sb.Append(line);
            sb.Append("\n");
        }
        sb.Append("END_PROGRAM\n");

        return sb.ToString();
    }
}
