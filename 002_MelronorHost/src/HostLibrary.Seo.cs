using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

// Read side of the public equipment pages and the library sitemap (HostSeo): everything comes from
// the verified library bundle; no bundle gives None, which the pages answer with 503/404.
public static partial class HostLibrary
{
    /// <summary>(model ids, line example pages, category counts, manifest hash) of the installed release.</summary>
    internal static FSharpOption<Tuple<FSharpList<string>, FSharpList<string>, FSharpList<Tuple<string, int>>, string>> tryGetSeoCatalog()
    {
        FSharpResult<Bundle, string> current = resolveCurrentBundle();
        if (current.IsError)
            return null;
        Bundle release = current.ResultValue;
        FSharpList<string> modelSlugs = SeqModule.ToList(SeqModule.Choose(CatalogNameReader.Instance, (IEnumerable<JsonNode>)release.catalogItems));
        FSharpList<string> libraryPages = ListModule.Filter(CatalogNameFilter.Instance, ListModule.Map(CatalogPairKeyMapper.Instance, MapModule.ToList(release.aliases)));
        return FSharpOption<Tuple<FSharpList<string>, FSharpList<string>, FSharpList<Tuple<string, int>>, string>>.Some(
            new Tuple<FSharpList<string>, FSharpList<string>, FSharpList<Tuple<string, int>>, string>(modelSlugs, libraryPages, release.categoryCounts, release.manifestSha256));
    }

    /// <summary>(total, one page of (id, label, category, hasThumbnail), category counts, manifest hash).</summary>
    internal static FSharpOption<Tuple<int, FSharpList<Tuple<string, string, string, bool>>, FSharpList<Tuple<string, int>>, string>> listSeoModelSummaries(FSharpOption<string> catFilter, int offset, int count)
    {
        FSharpResult<Bundle, string> current = resolveCurrentBundle();
        if (current.IsError)
            return null;
        Bundle release = current.ResultValue;
        FSharpList<Tuple<string, string, string, bool>> rows = SeqModule.ToList(SeqModule.Choose(new ReleaseEntryMapper(release, catFilter), (IEnumerable<JsonNode>)release.catalogItems));
        int total = rows.Length;
        FSharpList<Tuple<string, string, string, bool>> page = offset >= total ? FSharpList<Tuple<string, string, string, bool>>.Empty : ListModule.Truncate(count, ListModule.Skip(offset, rows));
        return FSharpOption<Tuple<int, FSharpList<Tuple<string, string, string, bool>>, FSharpList<Tuple<string, int>>, string>>.Some(
            new Tuple<int, FSharpList<Tuple<string, string, string, bool>>, FSharpList<Tuple<string, int>>, string>(total, page, release.categoryCounts, release.manifestSha256));
    }

    /// <summary>(model, same-category siblings (id, label, hasThumbnail), manifest hash) for a catalog id.</summary>
    internal static FSharpOption<Tuple<LibrarySeoModel, FSharpList<Tuple<string, string, bool>>, string>> tryGetSeoModel(string id)
    {
        if (string.IsNullOrWhiteSpace(id))
            return null;
        FSharpResult<Bundle, string> current = resolveCurrentBundle();
        if (current.IsError)
            return null;
        Bundle release = current.ResultValue;
        FSharpOption<JsonObject> itemOpt = release.catalogById.TryFind(id);
        if (itemOpt == null)
            return null;
        JsonObject item = itemOpt.Value;
        string label = GetStringOrEmpty(item, "label");
        if (string.Equals(label, ""))
            label = id;
        string category = GetStringOrEmpty(item, "category");
        string releaseVersion = GetStringOrEmpty(item, "release_version");
        FSharpOption<Asset> glb = release.assetsByPath.TryFind("open-assets/" + id + "/model.glb");
        FSharpOption<Asset> archive = release.assetsByPath.TryFind("open-assets/" + id + "/asset.zip");
        string metadataRel = "open-assets/" + id + "/metadata.json";
        FSharpOption<Asset> metadataAsset = release.assetsByPath.TryFind(metadataRel);
        FSharpOption<Tuple<string, Asset>> ds2 = tryResolveModelDs2Asset(itemOpt, release.assetsByPath, id);
        JsonNode metadata = metadataAsset == null ? null : JsonNode.Parse(Utf8.GetString(metadataAsset.Value.Bytes));
        JsonNode joints = metadata?["joints"];
        JsonNode ports = metadata?["ports"];
        JsonNode size = metadata?["sizeMeters"];
        JsonNode rights = metadata?["rights"];
        var model = new LibrarySeoModel(
            id, label, category, GetStringOrEmpty(item, "description"), releaseVersion,
            release.assetsByRelativePath.ContainsKey(id),
            glb == null ? null : FSharpOption<string>.Some(glb.Value.relativePath),
            glb == null ? null : FSharpOption<string>.Some(glb.Value.sha256),
            glb == null ? null : FSharpOption<long>.Some(glb.Value.length),
            archive == null ? null : FSharpOption<string>.Some(archive.Value.relativePath),
            archive == null ? null : FSharpOption<string>.Some(archive.Value.sha256),
            archive == null ? null : FSharpOption<long>.Some(archive.Value.length),
            ds2 == null ? null : FSharpOption<string>.Some(ds2.Value.Item1),
            metadataAsset == null ? null : FSharpOption<string>.Some(metadataRel),
            IsTripleArray(size) ? FSharpOption<double[]>.Some(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(size.AsArray(), n => n.GetValue<double>()))) : null,
            joints is JsonArray jointArray ? SeqModule.ToList(SeqModule.Choose(JointNameReader.Instance, (IEnumerable<JsonNode>)jointArray)) : FSharpList<string>.Empty,
            ports is JsonObject portObject ? SeqModule.ToList(SeqModule.Map(KeyValueKeySelector.Instance, (IEnumerable<KeyValuePair<string, JsonNode>>)portObject)) : FSharpList<string>.Empty,
            GetStringOrEmpty(rights, "dataLicense"),
            GetStringOrEmpty(rights, "codeLicense"));
        FSharpList<Tuple<string, string, bool>> related = ListModule.Truncate(12, SeqModule.ToList(SeqModule.Choose(new CategoryEntryMapper(id, release, category), (IEnumerable<JsonNode>)release.catalogItems)));
        return FSharpOption<Tuple<LibrarySeoModel, FSharpList<Tuple<string, string, bool>>, string>>.Some(
            new Tuple<LibrarySeoModel, FSharpList<Tuple<string, string, bool>>, string>(model, related, release.manifestSha256));
    }

    // Record equality/ordering of LibrarySeoModel: every field, in declaration order.
    static object[] SeoModelFields(LibrarySeoModel m) => new object[] { m.idValue, m.labelValue, m.categoryValue, m.descriptionValue, m.releaseVersionValue, m.hasThumbnailValue, m.glbPathValue, m.glbShaValue, m.glbBytesValue, m.archivePathValue, m.archiveShaValue, m.archiveBytesValue, m.ds2PathValue, m.metadataPathValue, m.sizeMetersValue, m.jointNamesValue, m.portNamesValue, m.dataLicenseValue, m.codeLicenseValue };

    static object[] SeoModelTail(LibrarySeoModel m, int from) => ArrayModule.Skip(from, SeoModelFields(m));

    internal static int CompareGroupFour(LibrarySeoModel @this, LibrarySeoModel obj, int compare1, Unit unitVar) =>
        CompareGroupFourWith(LanguagePrimitives.GenericComparer, @this, obj, compare1, unitVar);

    internal static int CompareGroupFourWith(System.Collections.IComparer comp, LibrarySeoModel @this, LibrarySeoModel obj, int compare1, Unit unitVar) =>
        compare1 > 0 ? compare1 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, SeoModelTail(@this, 1), SeoModelTail(obj, 1));

    internal static int GetModelHashCode(System.Collections.IEqualityComparer comp, LibrarySeoModel @this, Unit unitVar) =>
        LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, SeoModelFields(@this));

    internal static bool EqualsSourceFields(LibrarySeoModel @this, LibrarySeoModel obj, System.Collections.IEqualityComparer comp, Unit unitVar) =>
        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, SeoModelTail(@this, 3), SeoModelTail(obj, 3));

    internal static bool EqualsHeadFields(LibrarySeoModel @this, LibrarySeoModel obj, Unit unitVar) =>
        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(SeoModelFields(@this), SeoModelFields(obj));
}
