/*
 * Closures that check exported vendor symbol bindings and turn what they find into findings,
 * diagnostics and JSON. Most binding checks take a tuple of symbol name, address text, scalar flag
 * and data type text; two take a three-part tuple without the flag. The finding checks normalize
 * the address and trim and uppercase the type, then return a VendorAddressFinding, an optional one
 * where null stands for none, or a bool used as a filter. Findings carry a code, a severity
 * string, the symbol, the address and a message built from a printf format whose curried result is
 * fed one argument at a time through small wrapper classes. Classes with a static Instance hold no
 * fields, while the zone checker keeps its regexes and the diagnostic mapper keeps a family and
 * target.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Melronor.Codegen;

namespace Melronor.Export.Abstractions
{
  public static partial class VendorAddressValidation
  {
    internal sealed partial class BindingTypeMismatchCheck : FSharpFunc<Tuple<string, string, string>, VendorAddressFinding>
    {
      /// <summary>
      /// Always returns a finding and never none, so whoever maps bindings through it decides which
      /// ones get this note. The stored address is normalized, while the message quotes the raw
      /// name, the raw data type text and convention.
      /// </summary>
      public override VendorAddressFinding Invoke(Tuple<string, string, string> tupledArg)
      { 
        string name = tupledArg.Item1;
        string addrx = tupledArg.Item2;
        string dtx = tupledArg.Item3;

        // Code and severity are fixed here; as INFO, these findings never pass the ERROR or
        // WARNING predicates further down.
        string c = "ADDRESS_FORM_UNCHECKED";

        string a = "INFO";

        string nm = name;
        string ax = VendorAddressValidation.normalizeAddress(addrx);
        // The format yields a curried function of three strings; InvokeFast feeds name, type text
        // and convention in that order, so reordering the arguments would move each into a
        // different placeholder.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s (%s) uses an address form that the %s word-boundary check does not model."));
        return new VendorAddressFinding(c, a, nm, ax, FSharpFunc<string, string>.InvokeFast<string, string>(new StringTripleWrapper(formatter), name, dtx, convention));

      }
    }
    [Serializable]
    internal sealed class NonEmptyAddressFilter : FSharpFunc<Tuple<string, string, string>, bool>
    {
      internal static readonly VendorAddressValidation.NonEmptyAddressFilter Instance = new VendorAddressValidation.NonEmptyAddressFilter();
      [DebuggerNonUserCode]
      internal NonEmptyAddressFilter()
      { 
      }
      /// <summary>
      /// Passes a binding only when dataTypeBits reports at least 16 bits for its data type text;
      /// the outcome depends on that type text alone.
      /// </summary>
      public override bool Invoke(Tuple<string, string, string> tupledArg)
      { 
        string name = tupledArg.Item1;
        string addr = tupledArg.Item2;
        string dt = tupledArg.Item3;

        // The threshold is inclusive, so a type reported at exactly 16 bits passes and one
        // reported at 15 fails.
        return VendorAddressValidation.dataTypeBits(dt) >= 16;

      }
    }
    [Serializable]
    internal sealed class StringFunctionAdapter : FSharpFunc<string, string>
    {
      /// <summary>
      /// Holds the function that remains once every earlier argument of a format has been applied.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;
      [DebuggerNonUserCode]
      internal StringFunctionAdapter(FSharpFunc<string, string> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      /// <summary>
      /// Last step of a two-string message: forwards the second string and returns the finished
      /// text.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return innerFunction.Invoke(arg20);
      }
    }
    [Serializable]
    internal sealed class StringPartialApplier : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;
      [DebuggerNonUserCode]
      internal StringPartialApplier(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      /// <summary>
      /// Applies the first string, then wraps the one-argument remainder so InvokeFast can supply
      /// the second string of a two-placeholder format.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = innerFunction.Invoke(arg10);
        return new StringFunctionAdapter(applied);
      }
    }
    [Serializable]
    internal sealed class StringFunctionThunk : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;
      [DebuggerNonUserCode]
      internal StringFunctionThunk(FSharpFunc<string, string> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      /// <summary>
      /// Final step of the four-argument chain: passes the address string to the function left
      /// after name, type and bit count were applied.
      /// </summary>
      public override string Invoke(string arg40)
      {
        return innerFunction.Invoke(arg40);
      }
    }
    [Serializable]
    internal sealed class IntPartialApplier : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> innerFunction;
      [DebuggerNonUserCode]
      internal IntPartialApplier(FSharpFunc<int, FSharpFunc<string, string>> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      /// <summary>
      /// Applies the integer bit count, the third argument, and wraps the rest so the address
      /// string can follow.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(int arg30)
      {
        FSharpFunc<string, string> applied = innerFunction.Invoke(arg30);
        return new StringFunctionThunk(applied);
      }
    }
    [Serializable]
    internal sealed class StringIntPartialApplier : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> innerFunction;
      [DebuggerNonUserCode]
      internal StringIntPartialApplier(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      /// <summary>
      /// Applies the data type text, the second argument, and hands back a wrapper that expects the
      /// bit count next.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg20)
      {
        FSharpFunc<int, FSharpFunc<string, string>> applied = innerFunction.Invoke(arg20);
        return new IntPartialApplier(applied);
      }
    }
    [Serializable]
    internal sealed class StringStringIntPartialApplier : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> innerFunction;
      [DebuggerNonUserCode]
      internal StringStringIntPartialApplier(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      /// <summary>
      /// Entry of the chain for the string, string, int, string format: applies the symbol name
      /// first and returns a wrapper that takes the type.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> applied = innerFunction.Invoke(arg10);
        return new StringIntPartialApplier(applied);
      }
    }
    [Serializable]
    internal sealed class BitMismatchFinder : FSharpFunc<Tuple<string, string, bool, string>, FSharpOption<VendorAddressFinding>>
    {
      internal static readonly VendorAddressValidation.BitMismatchFinder Instance = new VendorAddressValidation.BitMismatchFinder();
      [DebuggerNonUserCode]
      internal BitMismatchFinder()
      { 
      }
      /// <summary>
      /// Reports an ADDRESS_TYPE_MISMATCH error when address width and data type disagree, and
      /// null, read as none, when they agree or cannot be compared.
      /// </summary>
      public override FSharpOption<VendorAddressFinding> Invoke(Tuple<string, string, bool, string> tupledArg)
      { 
        string name = tupledArg.Item1;
        string addrx = tupledArg.Item2;
        bool scalarx = tupledArg.Item3;
        string dtx = tupledArg.Item4;
        string ax = VendorAddressValidation.normalizeAddress(addrx);
        string dx;
        // A null type becomes an empty string so the guard below skips it; otherwise " bool "
        // becomes "BOOL", making the comparisons below ignore case and surrounding spaces.
        if (dtx == null)

          dx = "";

        else

          dx = dtx.Trim().ToUpperInvariant();

        string d = dx;

        // Nothing is checked when the address or the type is empty, and STRING is excluded from
        // both width rules.
        if (string.Equals(ax, "") || string.Equals(d, "") || string.Equals(d, "STRING"))

          return null;

        // A BOOL needs a bit address; a wide one yields an error whose message names the symbol
        // and the normalized address.
        if (string.Equals(d, "BOOL") && VendorAddressValidation.isWideAddr(ax))
        { 
          string code = "ADDRESS_TYPE_MISMATCH";
          string sev = "ERROR";
          string nm = name;
          string a = ax;
          FSharpFunc<string, FSharpFunc<string, string>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s is BOOL but declares wide address %s; BOOL channels require bit addresses."));
          return FSharpOption<VendorAddressFinding>.Some(new VendorAddressFinding(code, sev, nm, a, FSharpFunc<string, string>.InvokeFast<string>(new StringPartialApplier(formatter), name, ax)));
        }

        // Any type other than BOOL, such as "INT", with a bit address is an error; the message
        // also reports dataTypeBits for that type. A BOOL without a wide address and any other
        // type without a bit address both reach the final null.
        if (!string.Equals(d, "BOOL") && VendorAddressValidation.isBitAddr(ax))
        { 
          string code = "ADDRESS_TYPE_MISMATCH";
          string sev = "ERROR";
          string nm = name;
          string a = ax;
          FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, int, string>>("%s is %s (%d bits) but declares 1-bit address %s; word/dword address required."));
          // InvokeFast supplies name, uppercased type, bit count and normalized address in the
          // order of the four placeholders.
          return FSharpOption<VendorAddressFinding>.Some(new VendorAddressFinding(code, sev, nm, a, FSharpFunc<string, string>.InvokeFast<int, string, string>(new StringStringIntPartialApplier(formatter), name, d, VendorAddressValidation.dataTypeBits(d), ax)));
        }

        return null;

      }
    }
    [Serializable]
    internal sealed class StringFunctionCaller : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;
      [DebuggerNonUserCode]
      internal StringFunctionCaller(FSharpFunc<string, string> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      public override string Invoke(string arg40)
      {
        return innerFunction.Invoke(arg40);
      }
    }
    [Serializable]
    internal sealed class IntFunctionCaller : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> innerFunction;
      [DebuggerNonUserCode]
      internal IntFunctionCaller(FSharpFunc<int, FSharpFunc<string, string>> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      public override FSharpFunc<string, string> Invoke(int arg30)
      {
        FSharpFunc<string, string> applied = innerFunction.Invoke(arg30);
        return new StringFunctionCaller(applied);
      }
    }
    [Serializable]
    internal sealed class IntPairPartialApplier : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> innerFunction;
      [DebuggerNonUserCode]
      internal IntPairPartialApplier(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg20)
      {
        FSharpFunc<int, FSharpFunc<string, string>> applied = innerFunction.Invoke(arg20);
        return new IntFunctionCaller(applied);
      }
    }
    [Serializable]
    internal sealed class StringIntPairPartialApplier : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> innerFunction;
      [DebuggerNonUserCode]
      internal StringIntPairPartialApplier(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg10)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> applied = innerFunction.Invoke(arg10);
        return new IntPairPartialApplier(applied);
      }
    }
    [Serializable]
    internal sealed class MelsecZoneChecker : FSharpFunc<Tuple<string, string, bool, string>, FSharpOption<VendorAddressFinding>>
    {
      /// <summary>
      /// The four regexes are not used here; each call passes all of them unchanged to
      /// ZoneOverflowFinding.
      /// </summary>
      public Regex WideRegex3;
      public Regex WideRegex2;
      public Regex WideRegex1;
      public Regex nativeD;
      [DebuggerNonUserCode]
      internal MelsecZoneChecker(Regex wideRegex3, Regex wideRegex2, Regex wideRegex1, Regex nativeD)
      {

        this.WideRegex3 = wideRegex3;
        this.WideRegex2 = wideRegex2;
        this.WideRegex1 = wideRegex1;
        this.nativeD = nativeD;
      }
      /// <summary>
      /// Only filters and delegates: whatever ZoneOverflowFinding returns, including none, becomes
      /// this check's result.
      /// </summary>
      public override FSharpOption<VendorAddressFinding> Invoke(Tuple<string, string, bool, string> tupledArg)
      { 
        string name = tupledArg.Item1;
        string addrx = tupledArg.Item2;
        bool scalarx = tupledArg.Item3;
        string dtx = tupledArg.Item4;
        string ax = VendorAddressValidation.normalizeAddress(addrx);
        string dx;
        if (dtx == null)

          dx = "";

        else

          dx = dtx.Trim().ToUpperInvariant();

        string d = dx;

        // Bindings with an empty address or a BOOL type are skipped; unlike BitMismatchFinder, an
        // empty or STRING type still reaches the zone check. The scalar flag is passed through and
        // the final argument is null.
        if (!string.Equals(ax, "") && !string.Equals(d, "BOOL"))

          return VendorAddressValidation.ZoneOverflowFinding(WideRegex3, WideRegex2, WideRegex1, nativeD, name, scalarx, ax, null);

        return null;

      }
    }
    [Serializable]
    internal sealed class ErrorSeverityPredicate : FSharpFunc<VendorAddressFinding, bool>
    {
      internal static readonly VendorAddressValidation.ErrorSeverityPredicate Instance = new VendorAddressValidation.ErrorSeverityPredicate();
      [DebuggerNonUserCode]
      internal ErrorSeverityPredicate()
      { 
      }
      /// <summary>
      /// string.Equals here is ordinal and case-sensitive, so only the exact text "ERROR" matches
      /// and "error" does not.
      /// </summary>
      public override bool Invoke(VendorAddressFinding f)
      {
        return string.Equals(f.findingSeverity, "ERROR");
      }
    }
    [Serializable]
    internal sealed class IsWarningFinding : FSharpFunc<VendorAddressFinding, bool>
    {
      internal static readonly VendorAddressValidation.IsWarningFinding Instance = new VendorAddressValidation.IsWarningFinding();
      [DebuggerNonUserCode]
      internal IsWarningFinding()
      { 
      }
      /// <summary>
      /// Same exact, case-sensitive test as the error predicate, for the text "WARNING".
      /// </summary>
      public override bool Invoke(VendorAddressFinding f)
      {
        return string.Equals(f.findingSeverity, "WARNING");
      }
    }
    [Serializable]
    internal sealed class FindingRankTupleMapper : FSharpFunc<VendorAddressFinding, Tuple<int, string, string, string>>
    {
      internal static readonly VendorAddressValidation.FindingRankTupleMapper Instance = new VendorAddressValidation.FindingRankTupleMapper();
      [DebuggerNonUserCode]
      internal FindingRankTupleMapper()
      { 
      }
      /// <summary>
      /// Sort key for findings: tuples compare item by item, so ordering by this key goes by
      /// severityRank first, then breaks ties by code, symbol and address, giving a repeatable
      /// order among findings of equal severity.
      /// </summary>
      public override Tuple<int, string, string, string> Invoke(VendorAddressFinding f)
      {
        return new Tuple<int, string, string, string>(VendorAddressValidation.severityRank(f.findingSeverity), f.findingCode, f.findingSymbol, f.findingAddress);
      }
    }
    [Serializable]
    internal sealed class IsInputBinding : FSharpFunc<Tuple<string, string, bool, string>, bool>
    {
      internal static readonly VendorAddressValidation.IsInputBinding Instance = new VendorAddressValidation.IsInputBinding();
      [DebuggerNonUserCode]
      internal IsInputBinding()
      { 
      }
      public override bool Invoke(Tuple<string, string, bool, string> tupledArg)
      { 
        string name = tupledArg.Item1;
        string addr = tupledArg.Item2;
        bool scalarx = tupledArg.Item3;
        string dt = tupledArg.Item4;
        // This check returns the negation of the scalar flag and FlagSelector returns the flag as
        // it is, so the two split any list of bindings into complementary sets that neither
        // overlap nor leave a binding out.
        return !scalarx;

      }
    }
    [Serializable]
    internal sealed class FlagSelector : FSharpFunc<Tuple<string, string, bool, string>, bool>
    {
      internal static readonly VendorAddressValidation.FlagSelector Instance = new VendorAddressValidation.FlagSelector();
      [DebuggerNonUserCode]
      internal FlagSelector()
      { 
      }
      public override bool Invoke(Tuple<string, string, bool, string> tupledArg)
      { 
        string name = tupledArg.Item1;
        string addr = tupledArg.Item2;
        bool scalarx = tupledArg.Item3;
        string dt = tupledArg.Item4;
        return scalarx;

      }
    }
    [Serializable]
    internal sealed class BindingTagPredicate : FSharpFunc<VendorGlobalSym, bool>
    {
      internal static readonly VendorAddressValidation.BindingTagPredicate Instance = new VendorAddressValidation.BindingTagPredicate();
      [DebuggerNonUserCode]
      internal BindingTagPredicate()
      { 
      }
      /// <summary>
      /// Keeps only globals whose Binding union value has tag 2; every other case is rejected
      /// whatever it holds.
      /// </summary>
      public override bool Invoke(VendorGlobalSym g)
      { 
        if (g.Binding.Tag == 2)

          return true;

        return false;

      }
    }
    [Serializable]
    internal sealed class FindingJsonMapper : FSharpFunc<VendorAddressFinding, JsonNode>
    {
      internal static readonly VendorAddressValidation.FindingJsonMapper Instance = new VendorAddressValidation.FindingJsonMapper();
      [DebuggerNonUserCode]
      internal FindingJsonMapper()
      { 
      }
      /// <summary>
      /// Delegates to findingToJson so the conversion can be passed as a function value when
      /// mapping a list of findings.
      /// </summary>
      public override JsonNode Invoke(VendorAddressFinding f)
      {
        return VendorAddressValidation.findingToJson(f);
      }
    }
    [Serializable]
    internal sealed class ErrorFindingFilter : FSharpFunc<VendorAddressFinding, bool>
    {
      internal static readonly VendorAddressValidation.ErrorFindingFilter Instance = new VendorAddressValidation.ErrorFindingFilter();
      [DebuggerNonUserCode]
      internal ErrorFindingFilter()
      { 
      }
      public override bool Invoke(VendorAddressFinding f)
      {
        // Performs the same exact, case-sensitive "ERROR" test as ErrorSeverityPredicate, so both
        // select the same findings.
        return string.Equals(f.findingSeverity, "ERROR");
      }
    }
    [Serializable]
    internal sealed class ExportDiagnosticMapper : FSharpFunc<VendorAddressFinding, ExportDiagnostic>
    {
      /// <summary>
      /// Family and target are captured once at construction and copied into every diagnostic this
      /// mapper produces.
      /// </summary>
      public string family;
      public string target;
      [DebuggerNonUserCode]
      internal ExportDiagnosticMapper(string fam, string tgt)
      {

        this.family = fam;
        this.target = tgt;
      }
      public override ExportDiagnostic Invoke(VendorAddressFinding f)
      {
        // Every finding becomes the same EXPORT-E422_ADDRESS_COLLISION diagnostic with number 422,
        // whatever its own code; that code survives only as a message prefix, so code
        // ADDRESS_TYPE_MISMATCH with message "x" gives "ADDRESS_TYPE_MISMATCH: x".
        return new ExportDiagnostic("EXPORT-E422_ADDRESS_COLLISION", 422, family, target, f.findingCode + ": " + f.findingMessage);
      }
    }
    [Serializable]
    internal sealed class StringFunctionWrapper2 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;
      [DebuggerNonUserCode]
      internal StringFunctionWrapper2(FSharpFunc<string, string> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      public override string Invoke(string arg20)
      {
        return innerFunction.Invoke(arg20);
      }
    }
    [Serializable]
    internal sealed class StringPairApplier : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;
      [DebuggerNonUserCode]
      internal StringPairApplier(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      /// <summary>
      /// Applies the original name and wraps the rest so the sanitized name fills the second
      /// placeholder.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> applied = innerFunction.Invoke(arg10);
        return new StringFunctionWrapper2(applied);
      }
    }
    [Serializable]
    internal sealed class LogixNameFindingMapper : FSharpFunc<string, FSharpOption<VendorAddressFinding>>
    {
      internal static readonly VendorAddressValidation.LogixNameFindingMapper Instance = new VendorAddressValidation.LogixNameFindingMapper();
      [DebuggerNonUserCode]
      internal LogixNameFindingMapper()
      { 
      }
      /// <summary>
      /// Asks logixTagRename for a sanitized name and a changed flag; only a changed name yields a
      /// finding, otherwise the result is null, read as none.
      /// </summary>
      public override FSharpOption<VendorAddressFinding> Invoke(string name)
      { 
        Tuple<string, bool> tup = VendorAddressValidation.logixTagRename(name);
        string sanitized = tup.Item1;
        bool changed = tup.Item2;
        if (changed)
        { 

          string code = "LOGIX_TAG_RENAMED";

          string sev = "INFO";

          string nm = name;

          // The finding concerns a tag name rather than an address, so its address is the empty
          // string.
          string a = "";
          FSharpFunc<string, FSharpFunc<string, string>> formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("'%s' violates the Logix tag rule (40 chars, [A-Za-z0-9_], no '__', no trailing '_'); exported as '%s' with the original kept in Description."));
          // The message quotes the name as given and the name it is exported as, in that order.
          return FSharpOption<VendorAddressFinding>.Some(new VendorAddressFinding(code, sev, nm, a, FSharpFunc<string, string>.InvokeFast<string>(new StringPairApplier(formatter), name, sanitized)));

        }

        return null;

      }
    }
    [Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> innerFunction;
      [DebuggerNonUserCode]
      internal IntToStringWrapper(FSharpFunc<int, string> innerFunction)
      {

        this.innerFunction = innerFunction;
      }
      /// <summary>
      /// Wraps a function from an integer to text and forwards the argument unchanged.
      /// </summary>
      public override string Invoke(int arg20)
      {
        return innerFunction.Invoke(arg20);
      }
    }
  }
}
