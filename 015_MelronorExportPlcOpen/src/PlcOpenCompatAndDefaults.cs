using System;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Melronor.Export.Abstractions;

namespace Melronor.Export.PlcOpen
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static class PlcOpenCompat {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static string closedProfile { get {
            return @"LS_XG5000_XGI_COMPACT/1";
        } }
        public static FSharpOption<Tuple<string,string,string>> canonicalArtifacts(System.Text.Json.Nodes.JsonObject compiled) {
            var st = PlcOpenStEmitter.canonicalSt(compiled);
            var x = PlcOpenTc6XmlEmitter.canonicalXml(compiled);
            var matchValue = new Tuple<FSharpOption<string>,FSharpOption<string>>(st, x);
            if (matchValue.Item1 != null) {
                if (matchValue.Item2 != null) {
                    var xt_1 = matchValue.Item2.Value;
                    var st_1 = matchValue.Item1.Value;
                    return FSharpOption<Tuple<string,string,string>>.Some(new Tuple<string,string,string>(st_1, xt_1, PlcOpenSymbolTable.sourceMapJson(compiled)));
                } else {
                    return null;
                }
            } else {
                return null;
            }
        }
    }
}

namespace ExportConstants
{
    internal static class PlcOpenDefaults {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly string ProfileId = @"LS_XG5000_XGI_COMPACT/1";
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> TargetModels = FSharpList<string>.Cons(@"SVC-10-PLC", FSharpList<string>.Empty);
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> OutputFileNames = FSharpList<string>.Cons(@"plc", FSharpList<string>.Cons(@"st", FSharpList<string>.Cons(@"plcopen-xml", FSharpList<string>.Cons(@"program_5zone.st", FSharpList<string>.Cons(@"plcopen_tc6.xml", FSharpList<string>.Cons(@"plc_source_map.json", FSharpList<string>.Cons(@"plc-symbols.json", FSharpList<string>.Empty)))))));
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpSet<string> AllowedFormats = new FSharpSet<string>(Melronor.Export.PlcOpen.PlcOpenExportProvider.extraServiceCodes);
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> TextFormats = FSharpList<string>.Cons(@"st", FSharpList<string>.Cons(@"plcopen-xml", FSharpList<string>.Empty));
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpSet<string> AllowedTextFormats = new FSharpSet<string>(Melronor.Export.PlcOpen.PlcOpenExportProvider.singleFormatList);
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<ExportOptionsValidator.OptionSpec> ExportOptionSpecs = FSharpList<ExportOptionsValidator.OptionSpec>.Cons(new ExportOptionsValidator.OptionSpec(@"segmentation", ExportOptionsValidator.OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(FSharpList<string>.Cons(@"auto", FSharpList<string>.Cons(@"off", FSharpList<string>.Empty)))), false, @"auto (default) emits the segmented TC6 document when the POU limits are exceeded; off keeps the plan only."), FSharpList<ExportOptionsValidator.OptionSpec>.Cons(new ExportOptionsValidator.OptionSpec(@"maxRungsPerPou", ExportOptionsValidator.OptionKind.NewKInt(1L, 16384L), false, @"Maximum LD networks per POU before segmentation (default 200)."), FSharpList<ExportOptionsValidator.OptionSpec>.Cons(new ExportOptionsValidator.OptionSpec(@"maxYPerPou", ExportOptionsValidator.OptionKind.NewKInt(1000L, 10000000L), false, @"Maximum accumulated LD Y span per POU before segmentation (default 28000)."), FSharpList<ExportOptionsValidator.OptionSpec>.Cons(new ExportOptionsValidator.OptionSpec(@"strictCanonical", ExportOptionsValidator.OptionKind.KBool, false, @"true rejects a source the canonical PLC program profile does not support instead of using the closed 5-Zone fallback."), FSharpList<ExportOptionsValidator.OptionSpec>.Cons(new ExportOptionsValidator.OptionSpec(@"traceComments", ExportOptionsValidator.OptionKind.KBool, false, @"true (default) also emits program_5zone_ds2map.st with the appended [DS2-MAP] traceability block."), FSharpList<ExportOptionsValidator.OptionSpec>.Empty)))));
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Globalization.CultureInfo Culture = global::System.Globalization.CultureInfo.InvariantCulture;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.UTF8Encoding Utf8NoBom = new global::System.Text.UTF8Encoding(false);
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly IExportProvider Provider = new Melronor.Export.PlcOpen.PlcOpenExportProvider.DefaultProvider();
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Counter;
    }
}
