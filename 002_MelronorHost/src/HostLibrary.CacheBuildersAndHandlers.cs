/*
 * Builds downloadable content on demand from a loaded Bundle's assets, and wires HTTP requests to
 * the library request functions. FactoryBuilder and CatalogItemBuilder each look up source assets
 * by path and pass them to AasxPackageEngine. Each returns either a DynamicCacheEntry or an (HTTP
 * status, error code) pair. The entry holds the output bytes, a bare hex hash, a content type and
 * the list of assets the output was built from. AssetIdBytesMapper is the per-element step
 * FactoryBuilder uses to collect model bytes, and it appends to the same dependency list. The two
 * request handler classes carry one set of rate-limit, download and dynamic-cache state objects
 * into RouteLibraryRequest or HandleLibraryRequest for each HttpContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Melronor.Host
{
  public static partial class HostLibrary
  {
    internal sealed partial class AssetIdBytesMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, byte[]>>>
    {
      /// <summary>
      /// Used as the chooser in Seq.choose over a factory's "equipment" array: returns Some
      /// (assetId, GLB bytes) when the model exists and None otherwise, so missing models are
      /// dropped rather than failing the build.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, byte[]>> Invoke(global::System.Text.Json.Nodes.JsonNode en)
      {
        // Only JSON objects that carry an "assetId" key go on; null elements, arrays and plain
        // values yield None.
        if (((en != null) && en is global::System.Text.Json.Nodes.JsonObject) && ((global::System.Text.Json.Nodes.JsonObject)en).ContainsKey("assetId"))
        {
          global::System.Text.Json.Nodes.JsonNode eAssetIdNode = ((global::System.Text.Json.Nodes.JsonObject)en)["assetId"];
          if (eAssetIdNode != null)
          {
            // GetValue<string> throws when assetId is not a JSON string, for example a number;
            // inside FactoryBuilder that exception is caught and becomes the 503 result.
            string eAssetId = ((global::System.Text.Json.Nodes.JsonObject)en)["assetId"].GetValue<string>();
            // The model path is built from the id, so an assetId of "chair" looks up
            // "open-assets/chair/model.glb" in assetsByPath.
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> fOption = release.assetsByPath.TryFind(((("open-assets/" + eAssetId) + "/") + "model.glb"));
            if (fOption == null)
            {
              return null;
            }
            else
            {
              global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> fOption1 = fOption;
              global::Melronor.Host.HostLibrary.Asset fVal = fOption1.Value;
              // Recording the asset in deps makes the cache entry list this model as an input. The
              // same assetId appearing twice adds the asset twice here, while Map.ofSeq keeps only
              // one key, with the later value winning.
              deps.Add(fVal);
              return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, byte[]>>.Some(new global::System.Tuple<string, byte[]>(eAssetId, fVal.Bytes));
            }
          }
        }
        return null;
      }
    }
    /// <summary>
    /// Produces the AASX package for one factory entry in the bundle's factory-examples script. Its
    /// lookup failures give 404 NOT_FOUND, and engine errors or any exception give 503
    /// BUNDLE_HASH_MISMATCH.
    /// </summary>
    [Serializable]
    internal sealed class FactoryBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>>
    {
      /// <summary>
      /// Source of every asset lookup; also handed to AssetIdBytesMapper so equipment models come
      /// from the same bundle.
      /// </summary>
      public global::Melronor.Host.HostLibrary.Bundle release;
      /// <summary>
      /// Passed to FactoryIdMatcher to select which array element is packaged.
      /// </summary>
      public string factoryId;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FactoryBuilder(global::Melronor.Host.HostLibrary.Bundle release, string factoryId)
      {
        this.release = release;
        this.factoryId = factoryId;
      }

      /// <summary>
      /// Steps in order: read the data script, cut out the JSON after the export marker, pick the
      /// matching factory, gather its equipment models, then call the engine. The first failing
      /// step decides the error.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0)
      {
        global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>> fResult1;
        try
        {
          // Missing data script means no factory can be resolved, so the result is 404 rather than
          // an exception.
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> dataOpt = release.assetsByPath.TryFind("factory-examples-data.mjs");
          if (dataOpt == null)
          {
            fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewError(new global::System.Tuple<int, string>(404, "NOT_FOUND"));
          }
          else
          {
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> fOption = dataOpt;
            global::Melronor.Host.HostLibrary.Asset dataAsset = fOption.Value;
            string fText = global::Melronor.Host.HostLibrary.Utf8.GetString(dataAsset.Bytes);
            string marker = "export const FACTORY_EXAMPLES = ";
            // Ordinal search, so the marker must match byte-for-byte, including spacing and case.
            int markerIdx = fText.IndexOf(marker, global::System.StringComparison.Ordinal);
            if (markerIdx < 0)
            {
              fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewError(new global::System.Tuple<int, string>(404, "NOT_FOUND"));
            }
            else
            {
              // Keeps everything after the marker, trims whitespace, then trailing semicolons. For
              // example "export const FACTORY_EXAMPLES = [ … ];\n" becomes "[ … ]". Any other text
              // left after the array makes JsonNode.Parse throw, which lands in the 503 catch.
              string fInner = fText.Substring(markerIdx + marker.Length).Trim().TrimEnd(';');
              global::System.Text.Json.Nodes.JsonNode parsed = global::System.Text.Json.Nodes.JsonNode.Parse(fInner, null, default(global::System.Text.Json.JsonDocumentOptions));
              // A parsed value that is not a JSON array, such as an object, gives 404.
              global::System.Text.Json.Nodes.JsonArray fFs = parsed as global::System.Text.Json.Nodes.JsonArray;
              if (fFs != null)
              {
                global::System.Text.Json.Nodes.JsonArray arr = fFs;
                global::System.Collections.Generic.IEnumerable<global::System.Text.Json.Nodes.JsonNode> fpFsArg1 = (global::System.Collections.Generic.IEnumerable<global::System.Text.Json.Nodes.JsonNode>)arr;
                global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>> fClosure = new global::Melronor.Host.HostLibrary.FactoryIdMatcher(factoryId);
                // TryPick stops at the first element for which the matcher returns Some; if no
                // element matches, the result is 404.
                global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> fPat2 = global::Microsoft.FSharp.Collections.SeqModule.TryPick<global::System.Text.Json.Nodes.JsonNode, global::System.Text.Json.Nodes.JsonObject>(fClosure, fpFsArg1);
                if (fPat2 == null)
                {
                  fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewError(new global::System.Tuple<int, string>(404, "NOT_FOUND"));
                }
                else
                {
                  global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> fFsOption = fPat2;
                  global::System.Text.Json.Nodes.JsonObject fx = fFsOption.Value;
                  global::System.Collections.Generic.List<global::Melronor.Host.HostLibrary.Asset> deps = new global::System.Collections.Generic.List<global::Melronor.Host.HostLibrary.Asset>();
                  // The data script is the first dependency, so the entry is tied to it even when
                  // the factory lists no equipment.
                  deps.Add(dataAsset);
                  global::System.Text.Json.Nodes.JsonNode fFsNode;
                  object boxedVal;
                  global::System.Text.Json.Nodes.JsonArray fFs1;
                  global::System.Text.Json.Nodes.JsonArray fpFsArg2;
                  // A missing "equipment" key, a null value or a non-array value all fall back to
                  // an empty array, so the factory is still packaged, just with no model bytes.
                  if (fx.ContainsKey("equipment"))
                  {
                    fFsNode = ((global::System.Text.Json.Nodes.JsonObject)fx)["equipment"];
                    if (fFsNode != null)
                    {
                      boxedVal = ((global::System.Text.Json.Nodes.JsonObject)fx)["equipment"];
                      if (boxedVal is global::System.Text.Json.Nodes.JsonArray)
                      {
                        fFs1 = ((global::System.Text.Json.Nodes.JsonObject)fx)["equipment"].AsArray();
                      }
                      else
                      {
                        fFs1 = new global::System.Text.Json.Nodes.JsonArray((global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>)null);
                      }
                    }
                    else
                    {
                      fFs1 = new global::System.Text.Json.Nodes.JsonArray((global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>)null);
                    }
                  }
                  else
                  {
                    fFs1 = new global::System.Text.Json.Nodes.JsonArray((global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>)null);
                  }
                  fpFsArg2 = fFs1;
                  global::System.Collections.Generic.IEnumerable<global::System.Text.Json.Nodes.JsonNode> fpFsArg0 = (global::System.Collections.Generic.IEnumerable<global::System.Text.Json.Nodes.JsonNode>)fpFsArg2;
                  // Map from assetId to GLB bytes for every equipment element AssetIdBytesMapper
                  // accepts. As a side effect, deps gains each resolved model asset before the
                  // engine runs.
                  global::Microsoft.FSharp.Collections.FSharpMap<string, byte[]> fFsMap = global::Microsoft.FSharp.Collections.MapModule.OfSeq<string, byte[]>(global::Microsoft.FSharp.Collections.SeqModule.Choose<global::System.Text.Json.Nodes.JsonNode, global::System.Tuple<string, byte[]>>(new global::Melronor.Host.HostLibrary.AssetIdBytesMapper(release, deps), fpFsArg0));
                  // The factory object goes to the engine as its own JSON text. On success the
                  // engine returns the package bytes in Item1 and a hash string in Item2.
                  global::Microsoft.FSharp.Core.FSharpResult<global::System.Tuple<byte[], string>, global::System.Tuple<string, string>> r2 = global::Melronor.Aas.AasxPackageEngine.buildLib3dFactorySceneAasx(fx.ToJsonString((global::System.Text.Json.JsonSerializerOptions)null), fFsMap);
                  if (r2.Tag == 0)
                  {
                    string fh = r2.ResultValue.Item2;
                    byte[] oBytes = r2.ResultValue.Item1;
                    // Strips a leading "sha256:" (seven characters), so "sha256:ab12…" becomes
                    // "ab12…". A hash without that prefix is kept as is.
                    string hashHex = fh.StartsWith("sha256:", global::System.StringComparison.Ordinal) ? fh.Substring(7) : fh;
                    // deps is copied into an F# list at this point, so the entry holds every asset
                    // added up to now: the data script first, then the resolved models.
                    fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewOk(new global::Melronor.Host.HostLibrary.DynamicCacheEntry(oBytes, hashHex, "application/aas+zip", global::Microsoft.FSharp.Collections.SeqModule.ToList<global::Melronor.Host.HostLibrary.Asset>((global::System.Collections.Generic.IEnumerable<global::Melronor.Host.HostLibrary.Asset>)deps)));
                  }
                  else
                  {
                    // Any Error from the engine is reported with this fixed status and code; the
                    // engine's own error pair is not passed on.
                    fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewError(new global::System.Tuple<int, string>(503, "BUNDLE_HASH_MISMATCH"));
                  }
                }
              }
              else
              {
                fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewError(new global::System.Tuple<int, string>(404, "NOT_FOUND"));
              }
            }
          }
        }
        catch (global::System.Exception)
        {
          // Parse failures, non-string values read with GetValue and any other exception in the
          // steps above all end here as 503.
          fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewError(new global::System.Tuple<int, string>(503, "BUNDLE_HASH_MISMATCH"));
        }
        return fResult1;
      }
    }
    /// <summary>
    /// Last stage of a three-argument curried string function: applies the already partly applied
    /// function to the final string and returns its result.
    /// </summary>
    [Serializable]
    internal sealed class StringApplyLevel3 : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc3;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringApplyLevel3(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc3)
      {
        this.InnerFunc3 = innerFunc3;
      }

      /// <summary>
      /// Plain pass-through; nothing is checked or changed on the way.
      /// </summary>
      public override string Invoke(string arg30)
      {
        return InnerFunc3.Invoke(arg30);
      }
    }
    /// <summary>
    /// Middle stage: applies the second string, then wraps the resulting one-argument function in
    /// StringApplyLevel3.
    /// </summary>
    [Serializable]
    internal sealed class StringApplyLevel2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunc2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringApplyLevel2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunc2)
      {
        this.InnerFunc2 = innerFunc2;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc3 = InnerFunc2.Invoke(arg20);
        return new global::Melronor.Host.HostLibrary.StringApplyLevel3(innerFunc3);
      }
    }
    /// <summary>
    /// Wraps a curried function of three strings so that applying them one at a time (a, then b,
    /// then c) gives InnerFunc1 a b c. Each partial application is wrapped in the next level's
    /// type.
    /// </summary>
    [Serializable]
    internal sealed class ModelCacheKeyFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunc1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ModelCacheKeyFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunc1)
      {
        this.InnerFunc1 = innerFunc1;
      }

      /// <summary>
      /// Applying the first string returns a StringApplyLevel2, which still waits for the remaining
      /// two.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunc2 = InnerFunc1.Invoke(arg10);
        return new global::Melronor.Host.HostLibrary.StringApplyLevel2(innerFunc2);
      }
    }
    /// <summary>
    /// Builds the output for one catalog item: either an AASX package or the engine's text output,
    /// chosen by isAasx. Optional inputs that are missing from the bundle are passed to the engine
    /// as None instead of failing.
    /// </summary>
    [Serializable]
    internal sealed class CatalogItemBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>>
    {
      public global::Melronor.Host.HostLibrary.Bundle release;
      /// <summary>
      /// True gives the "application/aas+zip" package bytes; false gives the engine's third result
      /// as UTF-8 text.
      /// </summary>
      public bool isAasx;
      public string id;
      /// <summary>
      /// The catalog JSON for this item; label and category are read from it, and it is given to
      /// the asset resolvers.
      /// </summary>
      public global::System.Text.Json.Nodes.JsonObject catalogItem;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CatalogItemBuilder(global::Melronor.Host.HostLibrary.Bundle release, bool isAasx, string id, global::System.Text.Json.Nodes.JsonObject catalogItem)
      {
        this.release = release;
        this.isAasx = isAasx;
        this.id = id;
        this.catalogItem = catalogItem;
      }

      /// <summary>
      /// The local deps list collects, in order: the resolved model asset, metadata.json,
      /// model.glb, then the asset at the item's relative path. Only those found are added, and the
      /// list is attached to the entry on success.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0)
      {
        global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>> fResult1;
        try
        {
          global::System.Collections.Generic.List<global::Melronor.Host.HostLibrary.Asset> deps = new global::System.Collections.Generic.List<global::Melronor.Host.HostLibrary.Asset>();
          string label;
          // Label falls back to the item id when "label" is absent or null. A non-string label
          // throws inside this inner try and also falls back to the id, so a bad label never fails
          // the build.
          try
          {
            global::System.Text.Json.Nodes.JsonNode fJsonNode = ((global::System.Text.Json.Nodes.JsonObject)catalogItem)["label"];
            if (fJsonNode != null)
            {
              label = ((global::System.Text.Json.Nodes.JsonObject)catalogItem)["label"].GetValue<string>();
            }
            else
            {
              label = id;
            }
          }
          catch (global::System.Exception)
          {
            label = id;
          }
          string category;
          // Same fallback pattern for category, with "general" as the default.
          try
          {
            global::System.Text.Json.Nodes.JsonNode fJsonNode1 = ((global::System.Text.Json.Nodes.JsonObject)catalogItem)["category"];
            if (fJsonNode1 != null)
            {
              category = ((global::System.Text.Json.Nodes.JsonObject)catalogItem)["category"].GetValue<string>();
            }
            else
            {
              category = "general";
            }
          }
          catch (global::System.Exception)
          {
            category = "general";
          }
          global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> fSV = global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>.Some(catalogItem);
          global::Melronor.Host.HostLibrary.Bundle fSVPar = release;
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> fOption1;
          // tryResolveSewingV2Asset is tried first; tryResolveModelDs2Asset, which also receives
          // the id, runs only when the first returns None. Only the asset half of its tuple result
          // is kept.
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> fOption2 = global::Melronor.Host.HostLibrary.tryResolveSewingV2Asset(fSV, fSVPar.assetsByPath);
          if (fOption2 == null)
          {
            global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> fSV1 = global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>.Some(catalogItem);
            global::Melronor.Host.HostLibrary.Bundle fSVPar1 = release;
            global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> fSV2 = fSV1;
            global::Melronor.Host.HostLibrary.Bundle fSVPar2 = fSVPar1;
            string fEq = id;
            global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Melronor.Host.HostLibrary.Asset>> fOption = global::Melronor.Host.HostLibrary.tryResolveModelDs2Asset(fSV2, fSVPar2.assetsByPath, fEq);
            if (fOption == null)
            {
              fOption1 = null;
            }
            else
            {
              global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Melronor.Host.HostLibrary.Asset>> fOption3 = fOption;
              global::System.Tuple<string, global::Melronor.Host.HostLibrary.Asset> fTuple = fOption3.Value;
              fOption1 = global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset>.Some(fTuple.Item2);
            }
          }
          else
          {
            fOption1 = fOption2;
          }
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> m2Option = fOption1;
          global::Microsoft.FSharp.Core.FSharpOption<string> fm2;
          if (m2Option != null)
          {
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> fOption = m2Option;
            global::Melronor.Host.HostLibrary.Asset m2v = fOption.Value;
            // The resolved asset is recorded as a dependency and decoded as UTF-8 text for the
            // engine.
            deps.Add(m2v);
            fm2 = global::Microsoft.FSharp.Core.FSharpOption<string>.Some(global::Melronor.Host.HostLibrary.Utf8.GetString(m2v.Bytes));
          }
          else
          {
            fm2 = null;
          }
          global::Microsoft.FSharp.Core.FSharpOption<string> m2t = fm2;
          // For example, id "lamp" looks up "open-assets/lamp/metadata.json"; when absent the
          // engine receives None.
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> metaOpt = release.assetsByPath.TryFind(((("open-assets/" + id) + "/") + "metadata.json"));
          global::Microsoft.FSharp.Core.FSharpOption<string> fMetadataJson;
          if (metaOpt != null)
          {
            global::Melronor.Host.HostLibrary.Asset metaAsset = metaOpt.Value;
            deps.Add(metaAsset);
            fMetadataJson = global::Microsoft.FSharp.Core.FSharpOption<string>.Some(global::Melronor.Host.HostLibrary.Utf8.GetString(metaAsset.Bytes));
          }
          else
          {
            fMetadataJson = null;
          }
          global::Microsoft.FSharp.Core.FSharpOption<string> optMetadataJson = fMetadataJson;
          // Same folder convention for the GLB model, whose bytes are passed raw.
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> glbOpt = release.assetsByPath.TryFind(((("open-assets/" + id) + "/") + "model.glb"));
          global::Microsoft.FSharp.Core.FSharpOption<byte[]> fModelGlb;
          if (glbOpt != null)
          {
            global::Melronor.Host.HostLibrary.Asset glbAsset = glbOpt.Value;
            deps.Add(glbAsset);
            fModelGlb = global::Microsoft.FSharp.Core.FSharpOption<byte[]>.Some(glbAsset.Bytes);
          }
          else
          {
            fModelGlb = null;
          }
          global::Microsoft.FSharp.Core.FSharpOption<byte[]> optModelGlb = fModelGlb;
          // Looked up in assetsByRelativePath by the bare id, unlike the prefixed path lookups
          // above.
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Host.HostLibrary.Asset> cw2Opt = release.assetsByRelativePath.TryFind(id);
          global::Microsoft.FSharp.Core.FSharpOption<byte[]> fCatalogW2t;
          if (cw2Opt != null)
          {
            global::Melronor.Host.HostLibrary.Asset cw2Asset = cw2Opt.Value;
            deps.Add(cw2Asset);
            fCatalogW2t = global::Microsoft.FSharp.Core.FSharpOption<byte[]>.Some(cw2Asset.Bytes);
          }
          else
          {
            fCatalogW2t = null;
          }
          global::Microsoft.FSharp.Core.FSharpOption<byte[]> optCatalogW2t = fCatalogW2t;
          // On success Item1 is the package bytes, Item2 the package hash string and Item3 a text
          // output. Which of these is used depends on isAasx.
          global::Microsoft.FSharp.Core.FSharpResult<global::System.Tuple<byte[], string, string>, global::System.Tuple<string, string>> r3 = global::Melronor.Aas.AasxPackageEngine.buildLib3dEquipmentAasxWithThumbnail(id, label, category, m2t, optMetadataJson, optModelGlb, optCatalogW2t);
          if (r3.Tag == 0)
          {
            string f3 = r3.ResultValue.Item3;
            string fh = r3.ResultValue.Item2;
            byte[] oBytes = r3.ResultValue.Item1;
            if (isAasx)
            {
              // Package hash comes from the engine with a "sha256:" prefix removed, matching
              // FactoryBuilder's handling.
              string hashHex = fh.StartsWith("sha256:", global::System.StringComparison.Ordinal) ? fh.Substring(7) : fh;
              fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewOk(new global::Melronor.Host.HostLibrary.DynamicCacheEntry(oBytes, hashHex, "application/aas+zip", global::Microsoft.FSharp.Collections.SeqModule.ToList<global::Melronor.Host.HostLibrary.Asset>((global::System.Collections.Generic.IEnumerable<global::Melronor.Host.HostLibrary.Asset>)deps)));
            }
            else
            {
              // Text output gets its own hash: SHA-256 of the UTF-8 bytes as lowercase hex. Both
              // branches therefore store a bare hex string; ToHexString is uppercase, so
              // ToLowerInvariant is what keeps the case the same.
              byte[] fSVRes = global::System.Text.Encoding.UTF8.GetBytes(f3);
              byte[] o3Txt = fSVRes;
              string hashHex = global::System.Convert.ToHexString(global::System.Security.Cryptography.SHA256.HashData(o3Txt)).ToLowerInvariant();
              fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewOk(new global::Melronor.Host.HostLibrary.DynamicCacheEntry(o3Txt, hashHex, "text/plain; charset=utf-8", global::Microsoft.FSharp.Collections.SeqModule.ToList<global::Melronor.Host.HostLibrary.Asset>((global::System.Collections.Generic.IEnumerable<global::Melronor.Host.HostLibrary.Asset>)deps)));
            }
          }
          else
          {
            // Any engine Error becomes 503 BUNDLE_HASH_MISMATCH; the engine's error details are
            // discarded.
            fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewError(new global::System.Tuple<int, string>(503, "BUNDLE_HASH_MISMATCH"));
          }
        }
        catch (global::System.Exception)
        {
          // Reached for exceptions outside the label and category fallbacks, including failures in
          // asset resolution or the engine call.
          fResult1 = global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>.NewError(new global::System.Tuple<int, string>(503, "BUNDLE_HASH_MISMATCH"));
        }
        return fResult1;
      }
    }
    /// <summary>
    /// Holds one set of request-handling settings and shared state objects, and forwards each
    /// HttpContext to RouteLibraryRequest together with a path prefix.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class HostRequestHandler
    {
      /// <summary>
      /// Lazy, so the bundle result is produced once, on first access to Value. The Result holds
      /// either the Bundle or an error string.
      /// </summary>
      public global::System.Lazy<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.Bundle, string>> bundle;
      public int rateLimitPerMin;
      public int bulkRateLimitPerMin;
      public int maxConcurrentDownloads;
      public bool rateLimitLoopback;
      public object rateGate;
      public global::System.Collections.Generic.Dictionary<string, global::System.Tuple<double, int, int>> rateTable;
      /// <summary>
      /// An FSharpRef is a mutable cell shared by reference: a change made through it by the
      /// routing code is visible to every holder of the same cell.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<int> activeDownloads;
      public object dynamicCacheGate;
      public global::System.Collections.Generic.Dictionary<string, global::Melronor.Host.HostLibrary.DynamicCacheEntry> dynamicCache;
      public global::System.Collections.Generic.Queue<string> dynamicCacheOrder;
      /// <summary>
      /// Same shared-cell arrangement as activeDownloads, holding a long.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<long> dynamicCacheTotalBytes;
      public global::System.Collections.Concurrent.ConcurrentDictionary<string, global::System.Lazy<global::System.Threading.Tasks.Task<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>>>> dynamicInFlight;
      public global::System.Threading.SemaphoreSlim dynamicBuildSem;
      /// <summary>
      /// Only this handler carries a prefix; it is passed as an extra argument to
      /// RouteLibraryRequest.
      /// </summary>
      public string prefix;

      /// <summary>
      /// Stores the given references as they are, so handlers built from the same objects share
      /// their dictionaries, queue, semaphore and counters.
      /// </summary>
      public HostRequestHandler(global::System.Lazy<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.Bundle, string>> bundle, int rateLimitPerMin, int bulkRateLimitPerMin, int maxConcurrentDownloads, bool rateLimitLoopback, object rateGate, global::System.Collections.Generic.Dictionary<string, global::System.Tuple<double, int, int>> rateTable, global::Microsoft.FSharp.Core.FSharpRef<int> activeDownloads, object dynamicCacheGate, global::System.Collections.Generic.Dictionary<string, global::Melronor.Host.HostLibrary.DynamicCacheEntry> dynamicCache, global::System.Collections.Generic.Queue<string> dynamicCacheOrder, global::Microsoft.FSharp.Core.FSharpRef<long> dynamicCacheTotalBytes, global::System.Collections.Concurrent.ConcurrentDictionary<string, global::System.Lazy<global::System.Threading.Tasks.Task<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>>>> dynamicInFlight, global::System.Threading.SemaphoreSlim dynamicBuildSem, string prefix)
      {
        this.bundle = bundle;
        this.rateLimitPerMin = rateLimitPerMin;
        this.bulkRateLimitPerMin = bulkRateLimitPerMin;
        this.maxConcurrentDownloads = maxConcurrentDownloads;
        this.rateLimitLoopback = rateLimitLoopback;
        this.rateGate = rateGate;
        this.rateTable = rateTable;
        this.activeDownloads = activeDownloads;
        this.dynamicCacheGate = dynamicCacheGate;
        this.dynamicCache = dynamicCache;
        this.dynamicCacheOrder = dynamicCacheOrder;
        this.dynamicCacheTotalBytes = dynamicCacheTotalBytes;
        this.dynamicInFlight = dynamicInFlight;
        this.dynamicBuildSem = dynamicBuildSem;
        this.prefix = prefix;
      }

      /// <summary>
      /// The argument order differs from the field order: activeDownloads and
      /// dynamicCacheTotalBytes go after prefix and just before the HttpContext. Any change to
      /// RouteLibraryRequest's parameters must keep this call in step.
      /// </summary>
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
      {
        global::System.Lazy<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.Bundle, string>> fCtorArg = this.bundle;
        int fCtorArg1 = this.rateLimitPerMin;
        int fCtorArg2 = this.bulkRateLimitPerMin;
        int fCtorArg3 = this.maxConcurrentDownloads;
        bool fCtorArg4 = this.rateLimitLoopback;
        object fCtorArg5 = this.rateGate;
        global::System.Collections.Generic.Dictionary<string, global::System.Tuple<double, int, int>> fCtorArg6 = this.rateTable;
        object fCtorArg8 = this.dynamicCacheGate;
        global::System.Collections.Generic.Dictionary<string, global::Melronor.Host.HostLibrary.DynamicCacheEntry> fCtorArg9 = this.dynamicCache;
        global::System.Collections.Generic.Queue<string> fCtorArg10 = this.dynamicCacheOrder;
        global::System.Collections.Concurrent.ConcurrentDictionary<string, global::System.Lazy<global::System.Threading.Tasks.Task<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>>>> fCtorArg11 = this.dynamicInFlight;
        global::System.Threading.SemaphoreSlim fCtorArg12 = this.dynamicBuildSem;
        string fCtorArg13 = this.prefix;
        global::Microsoft.FSharp.Core.FSharpRef<int> fCtorArg14 = this.activeDownloads;
        global::Microsoft.FSharp.Core.FSharpRef<long> fCtorArg15 = this.dynamicCacheTotalBytes;
        return global::Melronor.Host.HostLibrary.RouteLibraryRequest(fCtorArg, fCtorArg1, fCtorArg2, fCtorArg3, fCtorArg4, fCtorArg5, fCtorArg6, fCtorArg8, fCtorArg9, fCtorArg10, fCtorArg11, fCtorArg12, fCtorArg13, fCtorArg14, fCtorArg15, delegateArg0);
      }
    }
    /// <summary>
    /// Same state as HostRequestHandler but without a prefix; each request goes to
    /// HandleLibraryRequest instead.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PlainRequestHandler
    {
      public global::System.Lazy<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.Bundle, string>> bundle;
      public int rateLimitPerMin;
      public int bulkRateLimitPerMin;
      public int maxConcurrentDownloads;
      public bool rateLimitLoopback;
      public object rateGate;
      public global::System.Collections.Generic.Dictionary<string, global::System.Tuple<double, int, int>> rateTable;
      public global::Microsoft.FSharp.Core.FSharpRef<int> activeDownloads;
      public object dynamicCacheGate;
      public global::System.Collections.Generic.Dictionary<string, global::Melronor.Host.HostLibrary.DynamicCacheEntry> dynamicCache;
      public global::System.Collections.Generic.Queue<string> dynamicCacheOrder;
      public global::Microsoft.FSharp.Core.FSharpRef<long> dynamicCacheTotalBytes;
      public global::System.Collections.Concurrent.ConcurrentDictionary<string, global::System.Lazy<global::System.Threading.Tasks.Task<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>>>> dynamicInFlight;
      public global::System.Threading.SemaphoreSlim dynamicBuildSem;

      /// <summary>
      /// Like HostRequestHandler's constructor, it keeps the caller's object references rather than
      /// creating new state.
      /// </summary>
      public PlainRequestHandler(global::System.Lazy<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.Bundle, string>> bundle, int rateLimitPerMin, int bulkRateLimitPerMin, int maxConcurrentDownloads, bool rateLimitLoopback, object rateGate, global::System.Collections.Generic.Dictionary<string, global::System.Tuple<double, int, int>> rateTable, global::Microsoft.FSharp.Core.FSharpRef<int> activeDownloads, object dynamicCacheGate, global::System.Collections.Generic.Dictionary<string, global::Melronor.Host.HostLibrary.DynamicCacheEntry> dynamicCache, global::System.Collections.Generic.Queue<string> dynamicCacheOrder, global::Microsoft.FSharp.Core.FSharpRef<long> dynamicCacheTotalBytes, global::System.Collections.Concurrent.ConcurrentDictionary<string, global::System.Lazy<global::System.Threading.Tasks.Task<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.DynamicCacheEntry, global::System.Tuple<int, string>>>>> dynamicInFlight, global::System.Threading.SemaphoreSlim dynamicBuildSem)
      {
        this.bundle = bundle;
        this.rateLimitPerMin = rateLimitPerMin;
        this.bulkRateLimitPerMin = bulkRateLimitPerMin;
        this.maxConcurrentDownloads = maxConcurrentDownloads;
        this.rateLimitLoopback = rateLimitLoopback;
        this.rateGate = rateGate;
        this.rateTable = rateTable;
        this.activeDownloads = activeDownloads;
        this.dynamicCacheGate = dynamicCacheGate;
        this.dynamicCache = dynamicCache;
        this.dynamicCacheOrder = dynamicCacheOrder;
        this.dynamicCacheTotalBytes = dynamicCacheTotalBytes;
        this.dynamicInFlight = dynamicInFlight;
        this.dynamicBuildSem = dynamicBuildSem;
      }

      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
      {
        // As in the routed handler, activeDownloads and dynamicCacheTotalBytes come last before
        // the HttpContext, after dynamicBuildSem; this order must match HandleLibraryRequest's
        // parameter list.
        return global::Melronor.Host.HostLibrary.HandleLibraryRequest(this.bundle, this.rateLimitPerMin, this.bulkRateLimitPerMin, this.maxConcurrentDownloads, this.rateLimitLoopback, this.rateGate, this.rateTable, this.dynamicCacheGate, this.dynamicCache, this.dynamicCacheOrder, this.dynamicInFlight, this.dynamicBuildSem, this.activeDownloads, this.dynamicCacheTotalBytes, delegateArg0);
      }
    }
  }
}
