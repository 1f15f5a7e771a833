/*
 * Holds fixed lookup data about project file formats: the supported format ids, the ordered vendor
 * format specs, and two case-insensitive sets of other project file extensions, plus an integer
 * version field. Every collection is built once by its static field initializer, so no call order
 * or setup step is needed before reading them.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Melronor.PlcReverse.Ingestion;

namespace Patterns
{
    internal static class FormatRegistry
    {
        /// <summary>
        /// A one-element immutable set. F# set comparison on strings is ordinal, so membership
        /// checks are case-sensitive, and the "auto" id from the spec list is not a member.
        /// </summary>
        internal static readonly FSharpSet<string> SupportedFormatIds = new FSharpSet<string>(Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls-xgwx", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
        
        /// <summary>
        /// Cons builds the list front to back, so "auto" comes first and "ls-xgwx" second; both
        /// specs list the single extension ".xgwx".
        /// </summary>
        internal static readonly FSharpList<UnifiedPlcIngestor.VendorFormatSpec> VendorFormatSpecs = Microsoft.FSharp.Collections.FSharpList<UnifiedPlcIngestor.VendorFormatSpec>.Cons(new UnifiedPlcIngestor.VendorFormatSpec("auto", "Auto-Detect", "Auto-Detect (LS ELECTRIC .xgwx)", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".xgwx", Microsoft.FSharp.Collections.FSharpList<string>.Empty), "Automatically detects LS ELECTRIC XG5000 (.xgwx) project files."), Microsoft.FSharp.Collections.FSharpList<UnifiedPlcIngestor.VendorFormatSpec>.Cons(new UnifiedPlcIngestor.VendorFormatSpec("ls-xgwx", "LS ELECTRIC", "LS ELECTRIC XG5000 (.xgwx)", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".xgwx", Microsoft.FSharp.Collections.FSharpList<string>.Empty), "Native cross-platform XG5000 .xgwx parser (XGK/XGI/XGR/XGB, .xgwx extension only)."), Microsoft.FSharp.Collections.FSharpList<UnifiedPlcIngestor.VendorFormatSpec>.Empty));

        /// <summary>
        /// Six extensions; OrdinalIgnoreCase makes a lookup of ".GX3" match ".gx3".
        /// </summary>
        internal static readonly HashSet<string> OtherProjectExtensions = new HashSet<string>(Microsoft.FSharp.Collections.FSharpList<string>.Cons(".gx3", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".zwt", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".smc2", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".csm2", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".slr", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".aasx", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))), StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Fourteen entries, .zap14 through .zap20 and .ap14 through .ap20, matched
        /// case-insensitively, so ".ZAP17" is found.
        /// </summary>
        internal static readonly HashSet<string> ZapProjectExtensions = new HashSet<string>(Microsoft.FSharp.Collections.FSharpList<string>.Cons(".zap14", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".zap15", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".zap16", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".zap17", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".zap18", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".zap19", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".zap20", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".ap14", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".ap15", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".ap16", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".ap17", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".ap18", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".ap19", Microsoft.FSharp.Collections.FSharpList<string>.Cons(".ap20", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))))))), StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Not readonly and not assigned here, so it holds 0 until other code sets it.
        /// </summary>
        internal static int RegistryVersion;
    }
}
