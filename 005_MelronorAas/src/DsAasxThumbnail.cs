using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

internal static class DsAasxThumbnail
{
    internal const string EntryPath = "aasx/ds_aasx_thumbnail_icon.png";
    /// <summary>
    /// The entry path with a leading slash, as the package part name.
    /// </summary>
    internal const string ResourcePath = "/aasx/ds_aasx_thumbnail_icon.png";
    internal const string LegacyResourcePath = "file:///aasx/ds_aasx_thumbnail_icon.png";
    internal const string ContentType = "image/png";
    internal const string RelationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail";

    // A shell is owned when its id uses the `urn:melronor:aas:shell:` scheme and it is either a
    // DPP shell (`urn:melronor:aas:shell:dpp:`) or its global asset id uses `urn:melronor:aas:asset:`.
    // Documents extracted from foreign packages carry no such id and keep their own parts.
    internal static bool ownsShell(AasShellDoc shell)
    {
        // A null shell id means not owned. A DPP shell needs no asset id, and any other shell
        // needs a non-null asset id in the asset scheme.
        return shell.idValue is not null
            && shell.idValue.StartsWith("urn:melronor:aas:shell:", StringComparison.Ordinal)
            && (shell.idValue.StartsWith("urn:melronor:aas:shell:dpp:", StringComparison.Ordinal)
                || (shell.globalAssetIdValue is not null
                    && shell.globalAssetIdValue.StartsWith("urn:melronor:aas:asset:", StringComparison.Ordinal)));
    }

    /// <summary>
    /// The lazy value is created once and shared; read it only through bytes() when the array may
    /// be modified.
    /// </summary>
    internal static Lazy<byte[]> payload => AasRepositoryHelpers.AasSharedData.DefaultThumbnail;

    /// <summary>
    /// Each call returns a new copy of the cached bytes, so a caller that writes into its array
    /// leaves the shared thumbnail and other callers unchanged.
    /// </summary>
    internal static byte[] bytes() =>
        Microsoft.FSharp.Collections.ArrayModule.Copy(payload.Value);

    internal sealed partial class ThumbnailBytesProvider : FSharpFunc<Unit, byte[]>
    {
        internal ThumbnailBytesProvider()
        {
        }

        /// <summary>
        /// The built-in package thumbnail: a minimal 1x1 PNG, since the product's own icon image
        /// is not part of this source.
        /// </summary>
        public override byte[] Invoke(Unit unitVar) =>
            Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        internal static readonly ThumbnailBytesProvider Instance = new ThumbnailBytesProvider();
    }
}
