/*
 * Holds process-wide JSON serializer settings and host service objects, all set up once by the
 * static constructor before the class is first used. Two of the option sets are objects owned by
 * Program and are configured in place, while two services are wrapped in Lazy so they are built
 * only when first asked for.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using FSharp = Microsoft.FSharp.Core;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Unit = Microsoft.FSharp.Core.Unit;

namespace App.Startup
{
    internal static class AppServices
    {
        /// <summary>
        /// Same object as Program.SerializerOptions, so its camel-case policy also applies wherever
        /// Program uses that instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly JsonSerializerOptions CamelCaseOptions;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static JsonSerializerOptions DefaultJsonOptions;

        /// <summary>
        /// Same object as Program.McpJsonOptions, which gets camel case and a maximum depth of 512
        /// in place.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly JsonSerializerOptions DeepJsonOptions;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static JsonSerializerOptions ScratchJsonOptions;

        /// <summary>
        /// Null is the F# None value, so this starts with no label.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<string> OptionalLabel;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static FSharpOption<Melronor.Host.HostStateModule.HostState> CurrentHostState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Melronor.Host.HostControlIr.Service ControlIrService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Melronor.Host.HostHmi.Service HmiService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Lazy<Melronor.Host.StudioDemoService> DemoService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Lazy<Melronor.Aas.TriPlaneAasRepository> AasRepository;

        /// <summary>
        /// The constructor never assigns this, so it starts at zero.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Revision;

        static AppServices()
        {
            DefaultJsonOptions = new JsonSerializerOptions();
            // The policy is set before the shared object is stored, so readers of CamelCaseOptions
            // get it already configured.
            Program.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
            CamelCaseOptions = Program.SerializerOptions;
            ScratchJsonOptions = new JsonSerializerOptions();
            Program.McpJsonOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
            Program.McpJsonOptions.MaxDepth = 512;
            DeepJsonOptions = Program.McpJsonOptions;
            OptionalLabel = null;
            CurrentHostState = null;
            ControlIrService = new Melronor.Host.HostControlIr.Service();
            HmiService = new Melronor.Host.HostHmi.Service();
            // Each Lazy runs its factory only on the first read of Value, so neither service is
            // built during static setup.
            DemoService = LazyExtensions.Create<Melronor.Host.StudioDemoService>(Program.StudioDemoFactory.Instance);
            AasRepository = LazyExtensions.Create<Melronor.Aas.TriPlaneAasRepository>(Program.AasRepositoryFactory.Instance);
        }
    }
}
