/*
 * Performs one-time export registry setup: RegistryStartup, run through the shared lazy value,
 * hands each vendor PLC renderer to the codegen registry through VendorRendererRegistrar and then
 * forces the AASX artifact registration.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Registry;

public static class RegistryInitialization
{
    internal static Lazy<Unit> initialized => ArtifactCatalog.InitializationHolder.InitializedLazy;

    [Serializable]
    internal sealed class VendorRendererRegistrar : OptimizedClosures.FSharpFunc<string, FSharpFunc<Core.SdfDocument, FSharpFunc<Ir.ControlProjectIr, Tuple<string, string>>>, Unit>
    {
        internal static readonly VendorRendererRegistrar Instance = new VendorRendererRegistrar();

        internal VendorRendererRegistrar()
        {
        }

        /// <summary>
        /// Adapts register to the curried F# callback that registerAll expects; null is how F# unit
        /// is represented.
        /// </summary>
        public override Unit Invoke(string format, FSharpFunc<Core.SdfDocument, FSharpFunc<Ir.ControlProjectIr, Tuple<string, string>>> render)
        {
            Codegen.PlcVendorExportRegistry.register(format, render);
            return null;
        }
    }

    [Serializable]
    internal sealed class RegistryStartup : FSharpFunc<Unit, Unit>
    {
        internal static readonly RegistryStartup Instance = new RegistryStartup();

        internal RegistryStartup()
        {
        }

        public override Unit Invoke(Unit unit)
        {
            PlcVendors.PlcVendorProgramExports.registerAll(VendorRendererRegistrar.Instance);
            // Reading Value makes the AASX registration run now, after the vendor renderers are
            // registered.
            _ = AasxBundle.AasxEngineeringArtifacts.registered.Value;
            return null;
        }
    }
}
