/*
 * Holds process-wide state for the repository HTTP server: a UTF-8 encoding without a byte order
 * mark, JSON options, field-name lists and sets, a shell cache, and HTTP handlers and clients, all
 * set up once in the static constructor. Several fields are aliases of objects held by
 * AasRepoEngine. The constructor changes AasRepoEngine's serializer options, sockets handler and
 * HTTP client and then stores those same references here, so a setting changed through either name
 * is seen through both. The two comparison helpers order AasRepoConnectionConfig values field by
 * field.
 */
namespace AasRepositoryHelpers;

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Aas;
using Melronor.Core;
using Melronor.Ir;

internal static class RepoSharedState
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly UTF8Encoding Utf8NoBom;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly JsonSerializerOptions JsonOptions;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static JsonSerializerOptions FallbackJsonOptions;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> ProtectedFieldSet;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> ProtectedFieldList;


    /// <summary>
    /// Filled from AasRepoEngine.SealedControlArtifactChildList. ProtectedFieldNames is a separate
    /// list with the same 24 names as ProtectedFieldList.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> ProtectedFieldLookup;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> ProtectedFieldNames;


    /// <summary>
    /// Each field set here is built from an AasRepoEngine list: PreservedPhysicalElementNameList
    /// for plant fields and CompilerAimcHeaderPropertyList for hot-plane fields. Each neighbouring
    /// list is literal text written in this class.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> PlantFieldSet;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> PlantFieldList;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> HotPlaneFieldSet;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> HotPlaneFieldList;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ConcurrentDictionary<string, FSharpMap<string, Tuple<string, string, string>>> ShellCache;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly HttpClient DefaultHttpClient;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly SocketsHttpHandler SharedSocketHandler;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static SocketsHttpHandler SocketHandler;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static HttpClient SharedHttpClient;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int InstanceCounter;

    /// <summary>
    /// Orders configs by aasRepoUrl, then submodelRepoUrl, authHeaderName, authHeaderValue and
    /// finally allowPrivateNetwork, returning at the first nonzero result. Under F# generic
    /// comparison an absent option sorts before a present one.
    /// </summary>
    internal static int CompareConfigs(AasRepoConnectionConfig @this, AasRepoConnectionConfig obj, Unit unitVar)
    {
        int r = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.aasRepoUrl, obj.aasRepoUrl);
        if (r < 0)
        {
            return r;
        }
        else
        {
            if (r > 0)
            {
                return r;
            }
        }
        int r_1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.submodelRepoUrl, obj.submodelRepoUrl);
        if (r_1 < 0)
        {
            return r_1;
        }
        else
        {
            if (r_1 > 0)
            {
                return r_1;
            }
        }
        int r_2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.authHeaderName, obj.authHeaderName);
        if (r_2 < 0)
        {
            return r_2;
        }
        else
        {
            if (r_2 > 0)
            {
                return r_2;
            }
        }
        int r_3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.authHeaderValue, obj.authHeaderValue);
        if (r_3 < 0)
        {
            return r_3;
        }
        else
        {
            if (r_3 > 0)
            {
                return r_3;
            }
        }
        // Turns the booleans into 0 or 1 and subtracts: false against true gives 0 - 1 = -1, true
        // against false gives 1, and equal flags give 0.
        return (@this.allowPrivateNetwork ? 1 : 0) - (obj.allowPrivateNetwork ? 1 : 0);
    }

    /// <summary>
    /// Same field order as CompareConfigs, but each option comparison uses the caller's comparer
    /// instead of the default generic comparer.
    /// </summary>
    internal static int CompareConfigsWithComparer(IComparer comp, AasRepoConnectionConfig @this, AasRepoConnectionConfig objTemp, Unit unitVar)
    {
        int r0 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.aasRepoUrl, objTemp.aasRepoUrl);
        if (r0 < 0)
        {
            return r0;
        }
        else
        {
            if (r0 > 0)
            {
                return r0;
            }
        }
        int r2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.submodelRepoUrl, objTemp.submodelRepoUrl);
        if (r2 < 0)
        {
            return r2;
        }
        else
        {
            if (r2 > 0)
            {
                return r2;
            }
        }
        int r4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.authHeaderName, objTemp.authHeaderName);
        if (r4 < 0)
        {
            return r4;
        }
        else
        {
            if (r4 > 0)
            {
                return r4;
            }
        }
        int r5 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.authHeaderValue, objTemp.authHeaderValue);
        if (r5 < 0)
        {
            return r5;
        }
        else
        {
            if (r5 > 0)
            {
                return r5;
            }
        }
        return (@this.allowPrivateNetwork ? 1 : 0) - (objTemp.allowPrivateNetwork ? 1 : 0);
    }

    /// <summary>
    /// Runs once, before the first use of any member. Each engine object is mutated before its
    /// alias is stored, so the alias fields always see the configured state.
    /// </summary>
    static RepoSharedState()
    {
        Utf8NoBom = new UTF8Encoding(false);
        FallbackJsonOptions = new JsonSerializerOptions();
        AasRepoEngine.SerializerOptions.WriteIndented = false;
        // Relaxed escaping leaves characters such as <, > and & and non-ASCII text unescaped. The
        // JSON is more readable, but it must be escaped again before being embedded in HTML.
        AasRepoEngine.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        JsonOptions = AasRepoEngine.SerializerOptions;
        // Cons puts each name at the head of the rest, so the list keeps the written order of 24
        // names, starting with ArtifactGroupId and ending with TargetPlcProfile.
        ProtectedFieldList = FSharpList<string>.Cons("ArtifactGroupId", FSharpList<string>.Cons("ArtifactState", FSharpList<string>.Cons("AuthoringState", FSharpList<string>.Cons("ProjectName", FSharpList<string>.Cons("ActiveSystems", FSharpList<string>.Cons("LanguageVersion", FSharpList<string>.Cons("DocumentName", FSharpList<string>.Cons("CompileDiagnosticCode", FSharpList<string>.Cons("CompileDiagnosticMessage", FSharpList<string>.Cons("SourceSha256", FSharpList<string>.Cons("CanonicalDs2Sha256", FSharpList<string>.Cons("TwinBindingSha256", FSharpList<string>.Cons("TwinBindingJson", FSharpList<string>.Cons("SealDigest", FSharpList<string>.Cons("CanonicalDslSource", FSharpList<string>.Cons("UiSessionJson", FSharpList<string>.Cons("WorkCount", FSharpList<string>.Cons("TwinInstances", FSharpList<string>.Cons("SourceAndTwinArtifacts", FSharpList<string>.Cons("RuntimeIrAndProofs", FSharpList<string>.Cons("PlcAndHmiDeliverables", FSharpList<string>.Cons("EvidenceStatus", FSharpList<string>.Cons("ActiveSandboxVersion", FSharpList<string>.Cons("TargetPlcProfile", FSharpList<string>.Empty))))))))))))))))))))))));
        ProtectedFieldSet = new FSharpSet<string>(AasRepoEngine.CompilerControlArtifactOrder);
        ProtectedFieldNames = FSharpList<string>.Cons("ArtifactGroupId", FSharpList<string>.Cons("ArtifactState", FSharpList<string>.Cons("AuthoringState", FSharpList<string>.Cons("ProjectName", FSharpList<string>.Cons("ActiveSystems", FSharpList<string>.Cons("LanguageVersion", FSharpList<string>.Cons("DocumentName", FSharpList<string>.Cons("CompileDiagnosticCode", FSharpList<string>.Cons("CompileDiagnosticMessage", FSharpList<string>.Cons("SourceSha256", FSharpList<string>.Cons("CanonicalDs2Sha256", FSharpList<string>.Cons("TwinBindingSha256", FSharpList<string>.Cons("TwinBindingJson", FSharpList<string>.Cons("SealDigest", FSharpList<string>.Cons("CanonicalDslSource", FSharpList<string>.Cons("UiSessionJson", FSharpList<string>.Cons("WorkCount", FSharpList<string>.Cons("TwinInstances", FSharpList<string>.Cons("SourceAndTwinArtifacts", FSharpList<string>.Cons("RuntimeIrAndProofs", FSharpList<string>.Cons("PlcAndHmiDeliverables", FSharpList<string>.Cons("EvidenceStatus", FSharpList<string>.Cons("ActiveSandboxVersion", FSharpList<string>.Cons("TargetPlcProfile", FSharpList<string>.Empty))))))))))))))))))))))));
        ProtectedFieldLookup = new FSharpSet<string>(AasRepoEngine.SealedControlArtifactChildList);
        // Eight plant field names, from PlcHardwareBindings to PlantAdapterTiming, in written
        // order.
        PlantFieldList = FSharpList<string>.Cons("PlcHardwareBindings", FSharpList<string>.Cons("ActuationTopology", FSharpList<string>.Cons("MountFrames", FSharpList<string>.Cons("WorldTranslationM", FSharpList<string>.Cons("WorldRotationXyzw", FSharpList<string>.Cons("VisualScale", FSharpList<string>.Cons("CoordinateProfile", FSharpList<string>.Cons("PlantAdapterTiming", FSharpList<string>.Empty))))))));
        PlantFieldSet = new FSharpSet<string>(AasRepoEngine.PreservedPhysicalElementNameList);
        // Six hot-plane field names, from HotPlaneBuffer to MappingConfigurations.
        HotPlaneFieldList = FSharpList<string>.Cons("HotPlaneBuffer", FSharpList<string>.Cons("HotPlaneLatestScan", FSharpList<string>.Cons("IoBindingCount", FSharpList<string>.Cons("HmiRegionContract", FSharpList<string>.Cons("DirectPhysicalOutputWriteTags", FSharpList<string>.Cons("MappingConfigurations", FSharpList<string>.Empty))))));
        HotPlaneFieldSet = new FSharpSet<string>(AasRepoEngine.CompilerAimcHeaderPropertyList);
        ShellCache = new ConcurrentDictionary<string, FSharpMap<string, Tuple<string, string, string>>>(StringComparer.Ordinal);
        SocketHandler = new SocketsHttpHandler();
        // With redirects off, a 3xx response is returned to the caller instead of being followed
        // to another host.
        AasRepoEngine.ActiveSocketsHandler.AllowAutoRedirect = false;
        // Pooled connections are replaced after two minutes, so a long-lived client picks up DNS
        // changes. A connect attempt gives up after eight seconds, which is shorter than the 15
        // second request timeout set below.
        AasRepoEngine.ActiveSocketsHandler.PooledConnectionLifetime = TimeSpan.FromMinutes(2.0);
        AasRepoEngine.ActiveSocketsHandler.ConnectTimeout = TimeSpan.FromSeconds(8.0);
        SharedSocketHandler = AasRepoEngine.ActiveSocketsHandler;
        SharedHttpClient = new HttpClient(AasRepoEngine.DefaultSocketsHandler);
        AasRepoEngine.ActiveHttpClient.Timeout = TimeSpan.FromSeconds(15.0);
        DefaultHttpClient = AasRepoEngine.ActiveHttpClient;
    }
}
