/*
 * Holds small F# function objects for the export registry and a static artifact catalog. The
 * curried wrapper hands back a wrapping function object after its first argument, the pair mappers
 * turn two symbols into their two names, and the prepare closure keeps a source, target and scan
 * period for a later two-argument call into prepareVendorTargetSilsBundle. ArtifactIndex keeps a
 * UTF-8 encoder that writes no byte order mark, a map from artifact keys to a pair of strings, and
 * a static counter.
 */
using System;
using System.Diagnostics;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Codegen;
using Melronor.Runtime;

namespace Melronor.Export.Registry
{
    public static partial class StudioArtifactExport
    {
        /// <summary>
        /// Passes each call straight to Inner and returns its result unchanged, adding no logic of
        /// its own.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringFunc : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            internal IntToStringFunc(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class CurriedIntToStringFunc : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal CurriedIntToStringFunc(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// The first argument goes to Inner, and the partial function that comes back is
            /// wrapped, so callers get an IntToStringFunc. For example, if Inner.Invoke(3) yields
            /// f, then Invoke(3).Invoke(5) returns f.Invoke(5).
            /// </summary>
            public override FSharpFunc<int, string> Invoke(int first)
            {
                FSharpFunc<int, string> partial = Inner.Invoke(first);
                return new IntToStringFunc(partial);
            }
        }

        /// <summary>
        /// Takes a pair of symbols and returns their Name values in the same order, left then
        /// right. SymbolPairNameSelector below does the same projection.
        /// </summary>
        [Serializable]
        internal sealed class SymbolPairNameMapper : FSharpFunc<Tuple<VendorGlobalSym, VendorGlobalSym>, Tuple<string, string>>
        {
            internal SymbolPairNameMapper()
            {
            }

            public override Tuple<string, string> Invoke(Tuple<VendorGlobalSym, VendorGlobalSym> pair)
            {
                VendorGlobalSym left = pair.Item1;
                VendorGlobalSym right = pair.Item2;
                return new Tuple<string, string>(left.Name, right.Name);
            }

            /// <summary>
            /// The mapper keeps no state, so this single shared instance can serve every call.
            /// </summary>
            internal static readonly SymbolPairNameMapper MapperInstance = new SymbolPairNameMapper();
        }

        [Serializable]
        internal sealed class SymbolPairNameSelector : FSharpFunc<Tuple<VendorGlobalSym, VendorGlobalSym>, Tuple<string, string>>
        {
            internal SymbolPairNameSelector()
            {
            }

            public override Tuple<string, string> Invoke(Tuple<VendorGlobalSym, VendorGlobalSym> pair)
            {
                VendorGlobalSym left = pair.Item1;
                VendorGlobalSym right = pair.Item2;
                return new Tuple<string, string>(left.Name, right.Name);
            }

            internal static readonly SymbolPairNameSelector SelectorInstance = new SymbolPairNameSelector();
        }

        [Serializable]
        internal sealed partial class StudioArtifactPrepareClosure : OptimizedClosures.FSharpFunc<DsRtSilsRuntime.CompiledSilsRtBundle, bool, FSharpResult<SilsArtifactExternalIec.PreparedStudioArtifactBundle, Tuple<string, string, string>>>
        {
            /// <summary>
            /// These public fields are set in the constructor and read again on each Invoke, so
            /// changing them after construction changes later results.
            /// </summary>
            public string ds2Source;
            public string vendorTarget;
            public int scanPeriodMs;

            internal StudioArtifactPrepareClosure(string ds2Source, string vendorTarget, int scanPeriodMs)
            {
                this.ds2Source = ds2Source;
                this.vendorTarget = vendorTarget;
                this.scanPeriodMs = scanPeriodMs;
            }

            /// <summary>
            /// Both arguments arrive in one call, as the optimized two-argument F# closure base
            /// allows, so no partial function is built between them.
            /// </summary>
            public override FSharpResult<SilsArtifactExternalIec.PreparedStudioArtifactBundle, Tuple<string, string, string>> Invoke(DsRtSilsRuntime.CompiledSilsRtBundle compiled, bool verifyLdLockstep)
            {
                // The order here differs from the constructor: scanPeriodMs is passed before
                // vendorTarget, and the compiled bundle and lockstep flag come last.
                return prepareVendorTargetSilsBundle(ds2Source, scanPeriodMs, vendorTarget, compiled, verifyLdLockstep);
            }
        }
    }
}

namespace ArtifactCatalog
{
    internal static class ArtifactIndex
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);

        /// <summary>
        /// Each key maps to a pair whose first item is one of safety, optimizer, shadow, timing or
        /// io-bom, and whose second is a file name. For example, "fat-pdf" gives ("safety",
        /// "artifact.fat_checklist.pdf"). F# maps enumerate in key order, not in the order listed
        /// here. TryFind returns None for a key not in the map. The keys are distinct, so none
        /// overwrites another in OfList.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpMap<string, Tuple<string, string>> ArtifactMap = MapModule.OfList(
            ListModule.OfArray(new[]
            {
                new Tuple<string, Tuple<string, string>>("fat-xlsx", Tuple.Create("safety", "artifact.fat_checklist.xlsx")),
                new Tuple<string, Tuple<string, string>>("fat-pdf", Tuple.Create("safety", "artifact.fat_checklist.pdf")),
                new Tuple<string, Tuple<string, string>>("sistema-csv", Tuple.Create("safety", "artifact.sistema_srpcs_draft.csv")),
                new Tuple<string, Tuple<string, string>>("safety-pdf", Tuple.Create("safety", "artifact.safety.pdf")),
                new Tuple<string, Tuple<string, string>>("safety-report-html", Tuple.Create("safety", "safety_engineering_report.html")),
                new Tuple<string, Tuple<string, string>>("optimizer-xlsx", Tuple.Create("optimizer", "artifact.optimizer.xlsx")),
                new Tuple<string, Tuple<string, string>>("optimizer-pdf", Tuple.Create("optimizer", "artifact.optimizer.pdf")),
                new Tuple<string, Tuple<string, string>>("optimizer-report-html", Tuple.Create("optimizer", "optimizer_engineering_report.html")),
                new Tuple<string, Tuple<string, string>>("shadow-xlsx", Tuple.Create("shadow", "artifact.shadow.xlsx")),
                new Tuple<string, Tuple<string, string>>("shadow-pdf", Tuple.Create("shadow", "artifact.shadow.pdf")),
                new Tuple<string, Tuple<string, string>>("shadow-report-html", Tuple.Create("shadow", "shadow_engineering_report.html")),
                new Tuple<string, Tuple<string, string>>("timing-report-html", Tuple.Create("timing", "timing_engineering_report.html")),
                new Tuple<string, Tuple<string, string>>("io-bom-html", Tuple.Create("io-bom", "artifact.iobom.html")),
                new Tuple<string, Tuple<string, string>>("io-bom-xlsx", Tuple.Create("io-bom", "artifact.eplan.devices.xlsx"))
            }));

        /// <summary>
        /// As a static int with no initializer, it starts at zero.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int LoadCount;
    }
}
