/*
 * Holds the fixed tables of export option names, option specs and engine-injected keys, built as
 * immutable F# lists and one F# map so that validation code can read them without copying. The
 * field initializers run in the order they are written, and all but the last field are readonly.
 * Several tables reuse the TitleBlockKeys lists of ExportOptionsValidator by reference instead of
 * repeating their names. The lists differ in both membership and order, so a maintainer adding an
 * option must decide separately which of the lists should carry it. Counter is the only field that
 * can be reassigned.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AddressParsing;
/// <summary>
/// Only static members, so no instance exists. Each table belongs to the type and is built once by
/// the type's static initialization.
/// </summary>
internal static class ExportOptionTables{
   /// <summary>
   /// Hidden from debugger variable windows, like every field here. Cons puts its first argument at
   /// the head, so this list reads sourceHash, sourceSha, sourceSHA, buildCommit. That gives four
   /// keys, two of which differ only by letter case, so any match against this list has to be
   /// case-sensitive to keep them apart.
   /// </summary>
   [DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly FSharpList<string> EngineInjectedKeys = FSharpList<string>.Cons ("sourceHash", FSharpList<string>.Cons ("sourceSha", FSharpList<string>.Cons ("sourceSHA", FSharpList<string>.Cons ("buildCommit", FSharpList<string>.Empty))));
/// <summary>
/// Each (name, description) tuple goes through OptionSpecFactory.Instance, and ListModule.Map keeps
/// the input order. Only three tuples are given: sourceHash, sourceSha and buildCommit. As a
/// result, sourceSHA from the injected-key list has no described spec in this table.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec> DescribedOptionSpecs = Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<string, string>, Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec> (Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpecFactory.Instance, FSharpList<System.Tuple<string, string>>.Cons (new System.Tuple<string, string> ("sourceHash", "Digest of the DSL source the IR was built from; injected by the engine."), FSharpList<System.Tuple<string, string>>.Cons (new System.Tuple<string, string> ("sourceSha", "Repository commit of the DSL source; injected by the engine and empty when unknown."), FSharpList<System.Tuple<string, string>>.Cons (new System.Tuple<string, string> ("buildCommit", "Informational version commit of the loaded engine assembly; injected by the engine."), FSharpList<System.Tuple<string, string>>.Empty))));
/// <summary>
/// Holds a reference to the culture-independent culture. Parsing or formatting with it gives the
/// same text on every machine, whatever the local regional settings are.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly System.Globalization.CultureInfo InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;
/// <summary>
/// Ten specs, each given false as its boolean argument. Passing null to NewKString is how F#
/// represents None, so those string options carry no list of allowed values. By contrast,
/// paper_size is limited to Some [A4; A3; A1] and language to Some [ko; en; de; ja]. issue_date
/// uses KIsoDate instead of a string kind, and its description lists three accepted forms.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec> SharedOptionSpecs = FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("drawing_no", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString (null), false, "Shared ISO 7200 drawing/document number."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("revision", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString (null), false, "Shared ISO 7200 revision index across exported documents."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("owner", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString (null), false, "Shared ISO 7200 legal owner."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("title", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString (null), false, "Shared ISO 7200 drawing/report title."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("drawn_by", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString (null), false, "Shared ISO 7200 creator name."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("checked_by", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString (null), false, "Shared ISO 7200 reviewer name."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("approved_by", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString (null), false, "Shared ISO 7200 approver name."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("issue_date", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.KIsoDate, false, "Shared ISO 7200 issue date (YYYY-MM-DD, DETERMINISTIC, or UNSPECIFIED)."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("paper_size", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString (FSharpOption<FSharpList<string>>.Some (FSharpList<string>.Cons ("A4", FSharpList<string>.Cons ("A3", FSharpList<string>.Cons ("A1", FSharpList<string>.Empty))))), false, "Shared sheet format where supported."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons (new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec ("language", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString (FSharpOption<FSharpList<string>>.Some (FSharpList<string>.Cons ("ko", FSharpList<string>.Cons ("en", FSharpList<string>.Cons ("de", FSharpList<string>.Cons ("ja", FSharpList<string>.Empty)))))), false, "Shared document language (ko, en, de, ja)."), FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Empty))))))))));
/// <summary>
/// Holds the same ten names as SharedOptionSpecs, but with paper_size moved to the front. Code that
/// relies on the order of either list must not assume that the two lists line up position by
/// position.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly FSharpList<string> AllOptionNames = FSharpList<string>.Cons ("paper_size", FSharpList<string>.Cons ("drawing_no", FSharpList<string>.Cons ("revision", FSharpList<string>.Cons ("owner", FSharpList<string>.Cons ("title", FSharpList<string>.Cons ("drawn_by", FSharpList<string>.Cons ("checked_by", FSharpList<string>.Cons ("approved_by", FSharpList<string>.Cons ("issue_date", FSharpList<string>.Cons ("language", FSharpList<string>.Empty))))))))));
/// <summary>
/// Eight names, which leaves out both title and paper_size from the ten above.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly FSharpList<string> SharedOptionNames = FSharpList<string>.Cons ("drawing_no", FSharpList<string>.Cons ("revision", FSharpList<string>.Cons ("owner", FSharpList<string>.Cons ("drawn_by", FSharpList<string>.Cons ("checked_by", FSharpList<string>.Cons ("approved_by", FSharpList<string>.Cons ("issue_date", FSharpList<string>.Cons ("language", FSharpList<string>.Empty))))))));
/// <summary>
/// Cons links paper_size onto the existing TitleBlockKeysTwo list as its tail, without copying it.
/// The tail list must therefore be initialized before this field reads it; if it were not, the
/// reference would still be null.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly FSharpList<string> MediaOptionNames = FSharpList<string>.Cons ("paper_size", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysTwo);
/// <summary>
/// Nine names: every name in AllOptionNames except paper_size, in the same relative order.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly FSharpList<string> TitleBlockOptionNames = FSharpList<string>.Cons ("drawing_no", FSharpList<string>.Cons ("revision", FSharpList<string>.Cons ("owner", FSharpList<string>.Cons ("title", FSharpList<string>.Cons ("drawn_by", FSharpList<string>.Cons ("checked_by", FSharpList<string>.Cons ("approved_by", FSharpList<string>.Cons ("issue_date", FSharpList<string>.Cons ("language", FSharpList<string>.Empty)))))))));
/// <summary>
/// Nine names: paper_size followed by the eight SharedOptionNames in their order, with title left
/// out.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly FSharpList<string> OrderedSharedOptionNames = FSharpList<string>.Cons ("paper_size", FSharpList<string>.Cons ("drawing_no", FSharpList<string>.Cons ("revision", FSharpList<string>.Cons ("owner", FSharpList<string>.Cons ("drawn_by", FSharpList<string>.Cons ("checked_by", FSharpList<string>.Cons ("approved_by", FSharpList<string>.Cons ("issue_date", FSharpList<string>.Cons ("language", FSharpList<string>.Empty)))))))));
/// <summary>
/// Maps twelve profile names to shared key lists. timing, optimizer, safety and shadow point to
/// TitleBlockKeysOne. electrical and io-bom point to Four. cad-twin-media, cad-3d and sop point to
/// Two. hmi-scada and scada point to Three, and grafcet points to Five. All keys are distinct, so
/// MapModule.OfList drops none of them. Looking up a profile not in the map gives None from
/// TryFind, while the indexer throws KeyNotFoundException.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<string>> OptionNamesByProfile = Microsoft.FSharp.Collections.MapModule.OfList (Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("timing", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysOne), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("optimizer", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysOne), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("safety", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysOne), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("shadow", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysOne), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("electrical", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysFour), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("io-bom", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysFour), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("cad-twin-media", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysTwo), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("cad-3d", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysTwo), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("sop", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysTwo), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("hmi-scada", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysThree), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("scada", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysThree), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Cons (new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>> ("grafcet", Melronor.Export.Abstractions.ExportOptionsValidator.TitleBlockKeysFive), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<string>>>.Empty)))))))))))));
        /// <summary>
        /// The only field that is not readonly. As a static int with no initializer it starts at
        /// zero, and nothing in this class changes its value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static int Counter;
}
