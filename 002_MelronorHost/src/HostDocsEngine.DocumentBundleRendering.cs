/*
 * Turns document records into HTML sections. A converter reads each document's asset file,
 * enforces a size cap, decodes it and hashes it. A renderer then turns each resulting six-field
 * tuple, plus a zero-based position, into a section element. The section markup comes from an F#
 * printf format whose eight arguments are fed one at a time through a chain of small wrapper
 * closures; each wrapper passes its argument to the wrapped curried function and wraps what comes
 * back in the next wrapper, until a string results. Two more chains of the same shape, starting at
 * DocumentHeaderFormatter and NavigationHtmlFormatter, take five and three arguments.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.FSharp.Core;
namespace Melronor.Host
{
  public static partial class HostDocsEngine
  {
    [Serializable]
    internal sealed partial class BundleConverter : FSharpFunc<Tuple<string, string, string>, Tuple<string, string, string, byte[], string, string>>
    {
      /// <summary>
      /// Keeps the path resolver, the decoder and the shared reference cell for every Invoke; the
      /// cell is supplied by the caller, and this converter only writes to it.
      /// </summary>
      internal BundleConverter(FSharpFunc<string, string> resolveRepoAssetPath, UTF8Encoding encoding, FSharpRef<string> readingId)
      {
        this.resolveRepoAssetPath = resolveRepoAssetPath;
        this.encoding = encoding;
        this.readingId = readingId;
      }

      public override Tuple<string, string, string, byte[], string, string> Invoke(Tuple<string, string, string> tupledArg)
      {
        string documentId = tupledArg.Item1;
        string title = tupledArg.Item2;
        string assetPath = tupledArg.Item3;
        // Set before the file is read, so if reading or the size check throws, the cell still
        // holds the id of the document that failed.
        readingId.contents = documentId;
        // The injected resolver first maps the asset path to a file path; then the whole file is
        // loaded into memory, so the size limit below cannot stop a large read from happening.
        byte[] bytes = File.ReadAllBytes(resolveRepoAssetPath.Invoke(assetPath));
        // The cap is 1048576 bytes and is checked after the read: a file of exactly 1048576 bytes
        // passes, one of 1048577 bytes throws.
        if (bytes.Length > 1048576)
        {
          throw new InvalidDataException("Public document is too large.");
        }
        // The hash covers the raw bytes, not the decoded text. Convert.ToHexString yields
        // uppercase hex, so it is lowered, giving "sha256:" followed by 64 lowercase hex digits.
        // The bytes travel alongside the text so the renderer can report a byte count rather than
        // a character count.
        return new Tuple<string, string, string, byte[], string, string>(documentId, title, assetPath, bytes, encoding.GetString(bytes), "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant());
      }
    }

    /// <summary>
    /// Last link of the header chain: takes the fifth and final argument and returns the finished
    /// string from the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class StringTransformOne : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;

      internal StringTransformOne(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }

      public override string Invoke(string value)
      {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Fourth link of the header chain: applies the int argument and hands back the final link.
    /// </summary>
    [Serializable]
    internal sealed class IndexedTransform : FSharpFunc<int, FSharpFunc<string, string>>
    {
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;

      internal IndexedTransform(FSharpFunc<int, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(int number)
      {
        FSharpFunc<string, string> fSharpFunc = Inner.Invoke(number);
        return new StringTransformOne(fSharpFunc);
      }
    }

    /// <summary>
    /// Third link of the header chain: applies a string argument and wraps the rest in the
    /// int-taking link.
    /// </summary>
    [Serializable]
    internal sealed class PrefixedIndexedTransform : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

      internal PrefixedIndexedTransform(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string title)
      {
        FSharpFunc<int, FSharpFunc<string, string>> fSharpFunc = Inner.Invoke(title);
        return new IndexedTransform(fSharpFunc);
      }
    }

    /// <summary>
    /// Second link of the header chain: applies a string argument and returns the third link.
    /// </summary>
    [Serializable]
    internal sealed class PairedIndexedTransform : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

      internal PairedIndexedTransform(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string language)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> fSharpFunc = Inner.Invoke(language);
        return new PrefixedIndexedTransform(fSharpFunc);
      }
    }

    /// <summary>
    /// First link of a five-argument curried formatter taking int, string, string, int and string
    /// in that order. Each Invoke applies one argument to the wrapped function and wraps the
    /// partial result in the next link, so a full call is five chained Invoke calls.
    /// </summary>
    [Serializable]
    internal sealed class DocumentHeaderFormatter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>
    {
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner;

      internal DocumentHeaderFormatter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(int number)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> fSharpFunc = Inner.Invoke(number);
        return new PairedIndexedTransform(fSharpFunc);
      }
    }

    /// <summary>
    /// Last link of the section chain; receives the escaped document text, which fills the final %s
    /// inside the pre element.
    /// </summary>
    [Serializable]
    internal sealed class StringTransformTwo : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;

      internal StringTransformTwo(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }

      public override string Invoke(string value)
      {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Seventh link of the section chain; receives the escaped document id for the data-document-id
    /// attribute.
    /// </summary>
    [Serializable]
    internal sealed class StringTransformChain : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal StringTransformChain(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string documentId)
      {
        FSharpFunc<string, string> fSharpFunc = Inner.Invoke(documentId);
        return new StringTransformTwo(fSharpFunc);
      }
    }

    /// <summary>
    /// Sixth link of the section chain; receives the escaped hash shown at the end of the metadata
    /// line.
    /// </summary>
    [Serializable]
    internal sealed class StringPairTransform : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      internal StringPairTransform(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string sha256)
      {
        FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = Inner.Invoke(sha256);
        return new StringTransformChain(fSharpFunc);
      }
    }

    /// <summary>
    /// Fifth link of the section chain; receives the byte length, the only %d in the metadata line.
    /// </summary>
    [Serializable]
    internal sealed class IndexedStringPairTransform : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

      internal IndexedStringPairTransform(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(int byteLength)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> fSharpFunc = Inner.Invoke(byteLength);
        return new StringPairTransform(fSharpFunc);
      }
    }

    /// <summary>
    /// Fourth link of the section chain; receives the escaped "id / language" label that opens the
    /// metadata line.
    /// </summary>
    [Serializable]
    internal sealed class StringIndexedPairTransform : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

      internal StringIndexedPairTransform(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string label)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> fSharpFunc = Inner.Invoke(label);
        return new IndexedStringPairTransform(fSharpFunc);
      }
    }

    /// <summary>
    /// Third link of the section chain; receives the escaped title placed after the number in the
    /// h2.
    /// </summary>
    [Serializable]
    internal sealed class StringIndexedTripleTransform : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

      internal StringIndexedTripleTransform(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string title)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> fSharpFunc = Inner.Invoke(title);
        return new StringIndexedPairTransform(fSharpFunc);
      }
    }

    /// <summary>
    /// Second link of the section chain; receives the number shown in the h2 heading.
    /// </summary>
    [Serializable]
    internal sealed class IndexedTripleTransform : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;

      internal IndexedTripleTransform(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(int number)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> fSharpFunc = Inner.Invoke(number);
        return new StringIndexedTripleTransform(fSharpFunc);
      }
    }

    /// <summary>
    /// First link of the eight-argument section chain, receiving the number used in the section id.
    /// The types of the eight links follow the placeholder sequence of the format in
    /// DocumentSectionRenderer: int, int, string, string, int, string, string, string. Changing
    /// that format means changing this chain to match.
    /// </summary>
    [Serializable]
    internal sealed class IndexedNestedTransform : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>
    {
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Inner;

      internal IndexedNestedTransform(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(int number)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> fSharpFunc = Inner.Invoke(number);
        return new IndexedTripleTransform(fSharpFunc);
      }
    }

    [Serializable]
    internal sealed class DocumentSectionRenderer : OptimizedClosures.FSharpFunc<int, Tuple<string, string, string, byte[], string, string>, string>
    {
      /// <summary>
      /// The renderer holds no state, so one shared instance serves every call.
      /// </summary>
      internal static readonly DocumentSectionRenderer Instance = new DocumentSectionRenderer();

      internal DocumentSectionRenderer()
      {
      }

      /// <summary>
      /// The two-argument Invoke from OptimizedClosures lets F# code pass the position and the
      /// tuple in one call instead of through an intermediate closure; index is zero-based.
      /// </summary>
      public override string Invoke(int index, Tuple<string, string, string, byte[], string, string> tupledArg)
      {
        string documentId = tupledArg.Item1;
        string title = tupledArg.Item2;
        string assetPath = tupledArg.Item3;
        byte[] bytes = tupledArg.Item4;
        string text = tupledArg.Item5;
        string sha256 = tupledArg.Item6;
        // The format is parsed into a curried function expecting eight arguments. Because %s
        // inserts text verbatim, every string argument below is HTML-encoded first.
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> clo = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>, Unit, string, string, Tuple<int, int, string, string, int, string, string, Tuple<string>>>("<section id=\"document-%d\"><h2>%d. %s</h2><p class=\"metadata\">%s · %d bytes · %s</p><pre data-document-id=\"%s\">%s</pre></section>"));
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> fSharpFunc = new IndexedNestedTransform(clo);
        // languageForDocument derives the second half of the label from the asset path, and the
        // combined label is encoded as a whole.
        string arg = WebUtility.HtmlEncode(documentId + " / " + languageForDocument(assetPath));
        // The count comes from the raw file bytes, so a UTF-8 document with multibyte characters
        // reports more bytes than characters.
        int length = bytes.Length;
        string escapedHash = WebUtility.HtmlEncode(sha256);
        string escapedId = WebUtility.HtmlEncode(documentId);
        // Encoding the body keeps markup inside a document from turning into live HTML: a line
        // "<b>x</b>" shows up as "&lt;b&gt;x&lt;/b&gt;" inside the pre element.
        string escapedText = WebUtility.HtmlEncode(text);
        // The position is shifted to one-based and used twice: index 0 with title "Intro" yields
        // id="document-1" and the heading "1. Intro".
        return fSharpFunc.Invoke(index + 1).Invoke(index + 1).Invoke(WebUtility.HtmlEncode(title)).Invoke(arg)
          .Invoke(length).Invoke(escapedHash).Invoke(escapedId)
          .Invoke(escapedText);
      }
    }

    /// <summary>
    /// Last link of the three-argument navigation chain; applies the final string and returns the
    /// result of the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class StringTransformThree : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;

      internal StringTransformThree(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }

      public override string Invoke(string escapedLabel)
      {
        return Inner.Invoke(escapedLabel);
      }
    }

    /// <summary>
    /// Second link of the navigation chain; applies the second string and returns the final link.
    /// </summary>
    [Serializable]
    internal sealed class StringPairChain : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal StringPairChain(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string escapedHash)
      {
        FSharpFunc<string, string> fSharpFunc = Inner.Invoke(escapedHash);
        return new StringTransformThree(fSharpFunc);
      }
    }

    /// <summary>
    /// First link of a curried formatter that takes three strings. Applying them through Invoke in
    /// turn yields the finished string, with each step wrapping the partial result in the next
    /// link.
    /// </summary>
    [Serializable]
    internal sealed class NavigationHtmlFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      internal NavigationHtmlFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string escapedLanguage)
      {
        FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = Inner.Invoke(escapedLanguage);
        return new StringPairChain(fSharpFunc);
      }
    }
  }
}
