/*
 * Builds localized text for GRAFCET I/O labels and turns bound I/O rows into ordered, numbered
 * groups for layout. Two label formatters turn one I/O row into the row's system name, a middle
 * dot, its short name and a suffix. The suffix is chosen by language and by whether the signal is
 * an input or an output. Korean, German and Japanese have their own suffixes, and English is the
 * fallback. BuildBoundIoGroups filters rows against a two-kind set for the requested direction,
 * groups them by a string key, sorts the groups by a composite key and maps each group with its
 * index to a four-string tuple.
 */
using System;
using System.Linq;
using System.Text.Encodings;
using System.Text.Encodings.Web;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using U = Microsoft.FSharp.Core.Unit;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetLayoutEngine {
  /// <summary>
  /// Produces "&lt;systemNameValue&gt; · &lt;short name&gt; &lt;suffix&gt;", with a
  /// completion-style suffix for inputs and a drive-style suffix for outputs. For example, an
  /// English input row with system name S1, where GetShortIoName returns Clamp, gives "S1 · Clamp
  /// Done". The language is matched with case-sensitive string equality, so "KO" or a null lang
  /// falls through to the English text.
  /// </summary>
  internal static string FormatPassiveIoLabel(string lang, bool isInput, FSharpOption<GrafcetIoRow> passiveOpt, U unitVar) {
    var passive = passiveOpt;
    // passiveOpt must be Some, because F# represents None as null and reading Value on it throws a
    // NullReferenceException rather than yielding a default label.
    GrafcetIoRow row = (passive).Value;
    string shortName = GetShortIoName(row);
    // Each branch builds a curried two-string printf format and applies it to the system name and
    // then the short name through InvokeFast, returning immediately. Only the literal suffix
    // differs between branches.
    FSharpFunc<string, FSharpFunc<string, string>> format;
    if (isInput) {
      if (string.Equals(lang, "ko")) {
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s 완료감지"));
        return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
      }
      if (string.Equals(lang, "de")) {
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s Rückmeldung"));
        return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
      }
      if (string.Equals(lang, "ja")) {
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s 完了検知"));
        return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
      }
      // Fallback for inputs in any language other than ko, de or ja.
      format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s Done"));
      return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
    }
    if (string.Equals(lang, "ko")) {
      format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s 구동출력"));
      return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
    }
    if (string.Equals(lang, "de")) {
      format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s Antrieb"));
      return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
    }
    if (string.Equals(lang, "ja")) {
      format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s 駆動出力"));
      return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
    }
    format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s Drive"));
    return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
  }
  /// <summary>
  /// Follows the same layout and language rules as FormatPassiveIoLabel, but the suffix is a
  /// bracketed direction tag. The tags are (IN) or (OUT) in English, (EING) or (AUSG) in German,
  /// and native-script tags for ko and ja. For example, an English output row for system S1 gives
  /// "S1 · &lt;short name&gt; (OUT)".
  /// </summary>
  internal static string FormatIoDirectionLabel(string lang, bool isInput, FSharpOption<GrafcetIoRow> ownWorkOpt, U unitVar) {
    var ownWork = ownWorkOpt;
    // ownWorkOpt has the same Some precondition as passiveOpt in the passive formatter.
    GrafcetIoRow row = (ownWork).Value;
    string shortName = GetShortIoName(row);
    FSharpFunc<string, FSharpFunc<string, string>> format;
    if (isInput) {
      if (string.Equals(lang, "ko")) {
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s (입력)"));
        return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
      }
      if (string.Equals(lang, "de")) {
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s (EING)"));
        return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
      }
      if (string.Equals(lang, "ja")) {
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s (入力)"));
        return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
      }
      format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s (IN)"));
      return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
    }
    if (string.Equals(lang, "ko")) {
      format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s (출력)"));
      return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
    }
    if (string.Equals(lang, "de")) {
      format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s (AUSG)"));
      return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
    }
    if (string.Equals(lang, "ja")) {
      format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s (出力)"));
      return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
    }
    // English output tag, also returned for an empty, null or unrecognised lang.
    format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, U, string, string, Tuple<string, string>>("%s · %s (OUT)"));
    return FSharpFunc<string, string>.InvokeFast<string>(new StringForwarderFactory(format), row.systemNameValue, shortName);
  }
  /// <summary>
  /// Turns one direction's bound rows into ordered group tuples. The nested call runs from the
  /// inside out: Filter, GroupBy, SortBy, then MapIndexed. An empty list, or one where no row
  /// passes the filter, yields an empty result.
  /// </summary>
  internal static FSharpList<Tuple<string, string, string, string>> BuildBoundIoGroups(string lang, FSharpList<GrafcetIoRow> boundRows, bool isInput) {
    FSharpSet<string> directions;
    FSharpList<string> kinds;
    FSharpSet<string> kindSet;
    // Inputs use the set {DI, AI} and outputs the set {DO, AO}. The list only seeds the set, which
    // is then handed to DirectionSetFilter.
    if (isInput) {
      kinds = FSharpList<string>.Cons("DI", FSharpList<string>.Cons("AI", FSharpList<string>.Empty));
      kindSet = new FSharpSet<string>(kinds);
    } else {
      kinds = FSharpList<string>.Cons("DO", FSharpList<string>.Cons("AO", FSharpList<string>.Empty));
      kindSet = new FSharpSet<string>(kinds);
    }

    directions = kindSet;
    // GroupBy keeps groups in first-appearance order, and SortBy is stable, so groups with equal
    // keys keep that order. The sort key is compared as a tuple element by element: a string, four
    // ints, then a string. MapIndexed hands IoLabelBuilder a zero-based index, so the first sorted
    // group receives 0.
    return ListModule.MapIndexed<Tuple<string, FSharpList<GrafcetIoRow>>, Tuple<string, string, string, string>>(new IoLabelBuilder(lang, isInput), ListModule.SortBy<Tuple<string, FSharpList<GrafcetIoRow>>, Tuple<string, int, int, int, int, string>>(ChartSummaryFunc.Instance, ListModule.GroupBy<GrafcetIoRow, string>(SelectDescription.Instance, ListModule.Filter<GrafcetIoRow>(new DirectionSetFilter(directions), boundRows))));
  }
}
